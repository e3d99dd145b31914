/*
 * Edits a table of size-to-outer-diameter pairs for each sleeve type inside a local settings
 * dialog, with a tree of sleeve types on one side and a two-column grid on the other.
 * ImportSettings loads a SleeveOuterDiameterSettings object, and each tree selection refills the
 * grid from it. Each add, edit or delete changes the grid first and then rewrites the whole list
 * for the selected type back into that object, which ExportSettings saves. The tree node text is
 * the only link between a node and its enum value, so the same literal names recur in the tree
 * builder, the selection handler, the write-back and the cylinder test. Rectangle types carry one
 * extra last row, "Over, more than", whose second cell holds the upper size as text prefixed with
 * "+".
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using static ValleLia.Application;
using ValleLia.Forms;
using ValleLia.Forms.Controls;
using ValleLia.Math;
using ValleLia.Tools;
using System.ComponentModel;
using System.Runtime.InteropServices;
using System.Runtime.ExceptionServices;
using SystemColors = System.Drawing.SystemColors;

namespace ValleLia.Commands.Architecture
{
	/// <summary>
	/// Implements ILocalSettingsPanel so the hosting dialog drives it through ImportSettings and
	/// ExportSettings; the three buttons and double-click are the only editing path, since both
	/// grid columns are read-only.
	/// </summary>
	public class OptionSleeveOuterDiameterSettingsPanel : UserControl, ILocalSettingsPanel
	{
		#region フィールド・プロパティ

		//======================================================================
		//	フィールド・プロパティ
		//======================================================================

		#region private TreeView treeView
		/// <summary>
		/// 三次元ソリッド主記のオプション設定(スリーブ-外装作成) パネル用ツリービュー
		/// </summary>
		private TreeView treeView;
		#endregion

		#region private DataGridView dataGridView
		/// <summary>
		/// 三次元ソリッド主記のオプション設定(スリーブ-外装作成) パネル用データグリッドビュー
		/// </summary>
		private ValleLia.Forms.Controls.DataGridView dataGridView;
		#endregion


		#region private FlatButton buttonAdd
		/// <summary>
		/// Opens the edit dialog in add mode; UpdateButtonState leaves it untouched, so it stays
		/// enabled whatever the selection.
		/// </summary>
		private FlatButton buttonAdd;
		#endregion

		#region  private FlatButton buttonDelete
		/// <summary>
		/// Enabled only while a regular data row is selected; it is disabled for the "Over, more
		/// than" row, so that row cannot be deleted.
		/// </summary>
		private FlatButton buttonDelete;
		#endregion

		#region private FlatButton buttonEdit
		/// <summary>
		/// Enabled whenever any row is selected, including the "Over, more than" row, which
		/// ButtonEdit_Click routes to the upper-size dialog.
		/// </summary>
		private FlatButton buttonEdit;
		#endregion


		#region private DataGridViewTextBoxColumn ColumnNominalDiameter
		/// <summary>
		/// First grid column; its header switches between "Size" and "Long side" by sleeve type,
		/// and its value is parsed as a double by every reader of the grid.
		/// </summary>
		private DataGridViewTextBoxColumn ColumnNominalDiameter;
		#endregion

		#region private DataGridViewTextBoxColumn ColumnOuterDiameter
		/// <summary>
		/// Second grid column: outer diameter for round types, thickness for rectangular ones, or
		/// the "+"-prefixed upper size in the last rectangle row.
		/// </summary>
		private DataGridViewTextBoxColumn ColumnOuterDiameter;
		#endregion




		
		#region private Container components
		/// <summary>
		/// 必要なデザイナ変数です。
		/// </summary>
		private Container components;
		#endregion

		#region private SleeveOuterDiameterSettings settings
		/// <summary>
		/// Created anew on each ImportSettings call; ExportSettings and the grid handlers use it
		/// without a null check, so import must come first.
		/// </summary>
		private SleeveOuterDiameterSettings settings;
		#endregion


		#endregion



		/// <summary>
		/// Builds the designer controls and then fills the tree; InitializeTreeView must follow
		/// InitializeComponent because the tree view is created there.
		/// </summary>
		public OptionSleeveOuterDiameterSettingsPanel() : base()
		{
			// If any step throws, the partly built control is disposed before the exception is
			// rethrown, so its handles and components are released.
			try
			{
				// この呼び出しは、ウィンドウ フォーム デザイン で必要です。
				InitializeComponent();

				DpiHelper.SetupDefaultFont(this);
				InitializeTreeView();
			}
			catch
			{
				base.Dispose(true);
				throw;
			}
		}

		/// <summary>
		/// A disposing call releases the designer components and then the base control; a finalizer
		/// call goes straight to the base with false, since managed members must not be touched
		/// then.
		/// </summary>
		[HandleProcessCorruptedStateExceptions]
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				this.DisposeHandleException();
			}
			else
			{
				base.Dispose(false);
			}
		}

		/// <summary>
		/// The finally block runs base.Dispose(true) even if disposing the components throws, and
		/// GC.KeepAlive keeps this instance reachable until that point.
		/// </summary>
		private void DisposeHandleException()
		{
			try
			{
				if (components != null)
				{
					components.Dispose();
				}
			}
			finally
			{
				GC.KeepAlive(this);
				base.Dispose(true);
			}
		}




		#region 3. ILocalSettingsPanelのメンバ
		//==========================================================================================
		//
		//	3. ILocalSettingsPanelのメンバ
		//
		//==========================================================================================

		#region 3.1 ILocalSettingsPanel.ImportSettings
		//==========================================================================
		//	3.1 ILocalSettingsPanel.ImportSettings
		//==========================================================================
		public virtual void ImportSettings( LocalSettingsData data )
		{
			// A fresh settings object replaces any earlier one, so changes not exported before a
			// re-import are dropped.
			settings = new SleeveOuterDiameterSettings();
			SleeveOuterDiameterSettings spacerSettings = settings;
			// spacerSettings refers to the same object as settings, so loading through it fills
			// the field.
			spacerSettings.Load(data.LocalSettings);

			// The handler ignores its arguments, so passing nulls just refills the grid for
			// whatever node is selected; with no selection the grid keeps its current rows.
			TreeView_AfterSelect(null,null);

			// Sets Edit and Delete to match the grid's selection after the refill.
			UpdateButtonState();
		}
		#endregion 3.1

		#region 3.2 ILocalSettingsPanel.ExportSettings
		//==========================================================================
		//	3.2 ILocalSettingsPanel.ExportSettings
		//==========================================================================
		public virtual void ExportSettings( LocalSettingsData data, LocalSettingsStatus status )
		{
			// Saves every type's list from the working copy, including lists the user never
			// opened; the grid is not read here, because each edit has already copied it into
			// settings.
			settings.Save(data.LocalSettings);
		}
		#endregion 3.2

		#region 3.3 ILocalSettingsPanel.UpdatePanel
		//==========================================================================
		//	3.3 ILocalSettingsPanel.UpdatePanel
		//==========================================================================
		public virtual void UpdatePanel( ILocalSettingsDialog dialog )
		{
		}
		#endregion 3.3


		#region 3.4 ILocalSettingsPanel.OnActionMessage
		//==========================================================================
		//	3.4 ILocalSettingsPanel.OnActionMessage
		//==========================================================================
		public virtual void OnActionMessage( LocalSettingsPanelActionMessageArgs list )
		{
		}

		#endregion 3.4


		#endregion




		#region 8. プライベートメソッド

		//==========================================================================================
		//
		//	8. プライベートメソッド
		//
		//==========================================================================================

		#region 8.1 UpdateButtonState
		//==========================================================================
		//	8.1 UpdateButtonState
		//==========================================================================
		/// <summary>
		/// ボタンステータス取得
		/// </summary>
		private void UpdateButtonState()
		{
			// The value -1 means no row is selected; it stays -1 when SelectedRows is empty, and
			// the final branch then disables both buttons.
			int index = -1;
			if ( dataGridView.SelectedRows.Count > 0 )
			{
				index = dataGridView.SelectedRows[0].Index;
				if ( 0 <= index )
				{
					// This text must match the row written by AddDataGridViewUpperSize; that row
					// may be edited but not deleted, so the method returns before the general
					// case.
					string UpperString = "Over, more than";
					if ( dataGridView.SelectedRows[0].Cells[0].Value.ToString() == UpperString )
					{
						buttonEdit.Enabled		= true;
						buttonDelete.Enabled	= false;
						return;
					}
				}
			}

			// Example: selecting row 2 of a round list gives index 2, so Edit and Delete are both
			// enabled.
			if ( index < 0 )
			{
				buttonEdit.Enabled		= false;
				buttonDelete.Enabled	= false;
			}
			else
			{
				buttonEdit.Enabled		= true;
				buttonDelete.Enabled	= true;
			}
		}
		#endregion

		#region 8.2 InitializeTreeView
		//==========================================================================
		//	8.2 InitializeTreeView
		//==========================================================================
		/// <summary>
		/// ツリービュー初期化
		/// </summary>
		private void InitializeTreeView()
		{
			//----------------------------------------------------------------------
			// ツリービューにiconを追加
			//	Folder:
			//	File  :
			//----------------------------------------------------------------------
			if ( ValleLia.Application.SmallImages != null )
			{
				// The two icon keys created here are the ones CreateTreeNode assigns as ImageKey;
				// without the image list the nodes show no icons.
				treeView.ImageList = ValleLia.Application.SmallImages
				             .CreateImageList(16, 16 , new string[] {"Folder","File"});
			}

			// Nodes[0] and Nodes[1] below rely on the two folder nodes being added in this order,
			// circle first.
			TreeNodeCollection Nodes = treeView.Nodes;

			//--------------------------------------------------------------
			// Shape
			//--------------------------------------------------------------
			Nodes.Add(CreateTreeNode("Circle shape", "Folder"));

			//--------------------------------------------------------------
			// Shape: Void, Dummy, Normal
			//--------------------------------------------------------------
			string Name = null;
			// Adds one child per SleeveTypeCylinder value, in enum order; the display names set
			// here are the keys that the rest of the class compares against.
			foreach ( SleeveTypeCylinder type in Enum.GetValues(typeof(SleeveTypeCylinder)))
			{
				// Name is reset on each pass, so an enum value without a name here yields a node
				// with null text, which no handler matches.
				Name = null;
				if ( type == SleeveTypeCylinder.Void )
				{
					Name = "Void";
				}
				else if ( type == SleeveTypeCylinder.RealPipe )
				{
					Name = "Real pipe";
				}
				else if ( type == SleeveTypeCylinder.ActualPipeWithBrim )
				{
					Name = "Actual pipe with brim";
				}
				else if ( type == SleeveTypeCylinder.VUPipe )
				{
					Name = "VU pipe";
				}
				else if ( type == SleeveTypeCylinder.SteelFrameSleeve )
				{
					Name = "Steel frame sleeve";
				}

				Nodes[0].Nodes.Add(CreateTreeNode(Name, "File"));
			}

			Nodes.Add(CreateTreeNode("Rectangle", "Folder"));

			//--------------------------------------------------------------
			// Shape: Void, Dummy, Normal
			//--------------------------------------------------------------
			string Name2 	= null;
			// Follows the same pattern for SleeveTypeCube under the "Rectangle" folder, which is
			// Nodes[1].
			foreach ( SleeveTypeCube type2 in Enum.GetValues(typeof(SleeveTypeCube)))
			{
				Name2 	= null;
				if ( type2 == SleeveTypeCube.Boxing )
				{
					Name2 = "Boxing";
				}
				else if ( type2 == SleeveTypeCube.RealPipeForDuct )
				{
					Name2 = "Real pipe (for duct)";
				}

				Nodes[1].Nodes.Add( CreateTreeNode(Name2, "File") );
			}

			// 全部展開する。
			treeView.ExpandAll();
		}

		/// <summary>
		/// Name and Text both carry the display string, and the same key serves as the normal and
		/// the selected image, so the icon does not change on selection.
		/// </summary>
		private static TreeNode CreateTreeNode(string Name2, string imageKey)
		{
			return new TreeNode {
				Name = Name2,
				Text = Name2,
				ImageKey = imageKey,
				SelectedImageKey = imageKey
				};
		}
		#endregion

		#region 8.3 UpdateSleeveOuterDiameterSetting
		//==========================================================================
		//	8.3 UpdateSleeveOuterDiameterSetting
		//==========================================================================
		/// <summary>
		/// DataGridViewからスリーブ外径設定更新
		/// </summary>
		private void UpdateSleeveOuterDiameterSetting()
		{
			// With no selected node there is no type to write to, so settings stay unchanged.
			if ( treeView.SelectedNode == null )
			{
				return ;
			}

			// The selected node's text picks the target type; each branch clears that type's
			// stored list and refills it from all grid rows, so the grid becomes the complete new
			// list. Folder nodes match no branch and write nothing.
			string Name = treeView.SelectedNode.Text;
			if ( Name == "Void" )
			{
				settings.Clear(SleeveTypeCylinder.Void);
				settings.AddRangeSleeveOuterDiameterSettings(SleeveTypeCylinder.Void,
				                                             GetDateGridViewSleeveTypeCylinder(SleeveTypeCylinder.Void));
			}
			else if ( Name == "Real pipe" )
			{
				settings.Clear(SleeveTypeCylinder.RealPipe);
				settings.AddRangeSleeveOuterDiameterSettings(SleeveTypeCylinder.RealPipe,
				                                             GetDateGridViewSleeveTypeCylinder(SleeveTypeCylinder.RealPipe));
			}
			else if ( Name == "Actual pipe with brim" )
			{
				settings.Clear(SleeveTypeCylinder.ActualPipeWithBrim);
				settings.AddRangeSleeveOuterDiameterSettings(SleeveTypeCylinder.ActualPipeWithBrim,
				                                             GetDateGridViewSleeveTypeCylinder(SleeveTypeCylinder.ActualPipeWithBrim));
			}
			else if ( Name == "VU pipe" )
			{
				settings.Clear(SleeveTypeCylinder.VUPipe);
				settings.AddRangeSleeveOuterDiameterSettings(SleeveTypeCylinder.VUPipe,
				                                             GetDateGridViewSleeveTypeCylinder(SleeveTypeCylinder.VUPipe));
			}
			else if ( Name == "Steel frame sleeve" )
			{
				settings.Clear(SleeveTypeCylinder.SteelFrameSleeve);
				settings.AddRangeSleeveOuterDiameterSettings(SleeveTypeCylinder.SteelFrameSleeve,
				                                             GetDateGridViewSleeveTypeCylinder(SleeveTypeCylinder.SteelFrameSleeve));
			}
			else if ( Name == "Boxing" )
			{
				// Rectangle types go through the cube reader, which also takes the upper size from
				// the "Over, more than" row.
				settings.Clear(SleeveTypeCube.Boxing);
				settings.AddRangeSleeveOuterDiameterSettings(SleeveTypeCube.Boxing,
				                                             GetDateGridViewSleeveTypeCube(SleeveTypeCube.Boxing));
			}
			else if ( Name == "Real pipe (for duct)" )
			{
				settings.Clear(SleeveTypeCube.RealPipeForDuct);
				settings.AddRangeSleeveOuterDiameterSettings(SleeveTypeCube.RealPipeForDuct,
				                                             GetDateGridViewSleeveTypeCube(SleeveTypeCube.RealPipeForDuct));
			}
		}
		#endregion

		#region 8.4 GetUsedNominalDiameter
		//==========================================================================
		//	8.4 GetUsedNominalDiameter
		//==========================================================================
		/// <summary>
		/// 登録済みのSIZEのリスト
		/// </summary>
		private List<double> GetUsedNominalDiameter()
		{
			// Collects the first-column value of every row for the edit dialog; an empty grid
			// yields an empty list.
			List<double> NominalDiameterList = new List<double>();

			if( 0 == this.dataGridView.Rows.Count )
			{
				return NominalDiameterList;
			}

			for (int i = 0; i < dataGridView.Rows.Count; i++)
			{
				double nominalDiameter = ValleLia.Math.StringConvert.ToDouble(this.dataGridView.Rows[i].Cells[0].Value.ToString());
				NominalDiameterList.Add(nominalDiameter);
			}

			return NominalDiameterList;
		}
		#endregion

		#region 8.5 GetDateGridViewSleeveTypeCylinder
		//==========================================================================
		//	8.5 GetDateGridViewSleeveTypeCylinder
		//==========================================================================
		/// <summary>
		/// スリーブタイプ(円型)からスリーブ外径情報を取得
		/// </summary>
		private SleeveOuterDiameterCylinderSettingList GetDateGridViewSleeveTypeCylinder(SleeveTypeCylinder type)
		{
			// Builds a new list for one round type; each grid row becomes one setting, with column
			// 0 as the nominal diameter and column 1 as the outer diameter.
			SleeveOuterDiameterCylinderSettingList settingList = new SleeveOuterDiameterCylinderSettingList();

			// RowCount covers data rows only, because the designer sets AllowUserToAddRows to
			// false, so no blank new-row is read here.
			for (int i = 0; i < dataGridView.RowCount; i++)
			{
				SleeveOuterDiameterCylinderSetting setting = new SleeveOuterDiameterCylinderSetting();

				setting.SleeveType				= type;
				setting.SleeveNominalDiameter	= ValleLia.Math.StringConvert.ToDouble(dataGridView.Rows[i].Cells[0].Value.ToString());
				setting.SleeveOuterDiameter		= ValleLia.Math.StringConvert.ToDouble(dataGridView.Rows[i].Cells[1].Value.ToString());

				settingList.Add(setting);
			}

			return settingList;
		}
		#endregion

		#region 8.6 GetDateGridViewSleeveTypeCube
		//==========================================================================
		//	8.6 GetDateGridViewSleeveTypeCube
		//==========================================================================
		/// <summary>
		/// スリーブタイプ(四角系)からスリーブ外径情報を取得
		/// </summary>
		private SleeveOuterDiameterCubeSettingList GetDateGridViewSleeveTypeCube(SleeveTypeCube type)
		{
			// Rectangle rows become settings with long side and thickness, except the "Over, more
			// than" row, which sets UpperSize instead of adding an entry.
			SleeveOuterDiameterCubeSettingList settingList = new SleeveOuterDiameterCubeSettingList();

			for (int i = 0; i < dataGridView.RowCount; i++)
			{
				string value = dataGridView.Rows[i].Cells[0].Value.ToString();
				string UpperString = "Over, more than";
				if ( value == UpperString )
				{
					// Drops the leading "+" that AddDataGridViewUpperSize and the upper-size
					// dialog write; for the text "+300" this parses "300", and UpperSize becomes
					// 300.
					value = dataGridView.Rows[i].Cells[1].Value.ToString().Remove(0, 1);
					settingList.UpperSize = ValleLia.Math.StringConvert.ToDouble(value);
				}
				else
				{
					SleeveOuterDiameterCubeSetting setting 	= new SleeveOuterDiameterCubeSetting();

					setting.SleeveType 					= type;
					setting.SleeveLongSideLength 		= ValleLia.Math.StringConvert.ToDouble(dataGridView.Rows[i].Cells[0].Value.ToString());
					setting.SleeveThickness 			= ValleLia.Math.StringConvert.ToDouble(dataGridView.Rows[i].Cells[1].Value.ToString());

					settingList.Add(setting);
				}
			}

			return settingList;

		}
		#endregion

		#region 8.7 ShowOptionSleeveOuterDiameterSettingsEditDialog
		//==========================================================================
		//	8.7 ShowOptionSleeveOuterDiameterSettingsEditDialog
		//==========================================================================
		/// <summary>
		/// 編集ダイアログ表示
		/// </summary>
		private void ShowOptionSleeveOuterDiameterSettingsEditDialog( bool IsEdit )
		{
			// Add and edit both need a selected type to choose the dialog mode.
			if( treeView.SelectedNode == null )
			{
				return ;
			}

			OptionSleeveOuterDiameterSettingsEditDialog.EditMode mode;
			// Any node that is not one of the five round names, including a folder node, opens in
			// SleeveCube mode.
			if ( IsSelectedTreeviewSleeveCylinderType() )
			{
				mode = OptionSleeveOuterDiameterSettingsEditDialog.EditMode.SleeveCylinder;
			}
			else
			{
				mode = OptionSleeveOuterDiameterSettingsEditDialog.EditMode.SleeveCube;
			}

			// Passes the sizes already in the grid to the dialog; for an edit, the row's own size
			// is removed first, so its current value is not listed among the others.
			List<double> UseNominalDiameter = GetUsedNominalDiameter();

			int index;

			if ( 0 < this.dataGridView.SelectedRows.Count )
			{
				index = this.dataGridView.SelectedRows[0].Index;
			}
			else
			{
				// With no selected row, index is Rows.Count, one past the last row; the add path
				// never reads it.
				index = this.dataGridView.Rows.Count;
			}


			OptionSleeveOuterDiameterSettingsEditDialog dialog;

			if ( IsEdit )
			{
				double nominalDiameter = ValleLia.Math.StringConvert.ToDouble(this.dataGridView.Rows[index].Cells[0].Value.ToString());
				// List.Remove drops only the first exactly equal value, unlike the near-value
				// comparison in GetRowsIndex.
				UseNominalDiameter.Remove(nominalDiameter);
				dialog = new OptionSleeveOuterDiameterSettingsEditDialog(mode, UseNominalDiameter);

				dialog.NominalDiameter	= nominalDiameter;
				dialog.OuterDiameter= ValleLia.Math.StringConvert.ToDouble(this.dataGridView.Rows[index].Cells[1].Value.ToString());
			}
			else
			{
				dialog = new OptionSleeveOuterDiameterSettingsEditDialog(mode, UseNominalDiameter);
			}


			// Cancel leaves both the grid and settings untouched.
			if ( ModalDialog.Show(dialog) == DialogResult.OK )
			{
				double NominalDiameter 	= dialog.NominalDiameter;
				double OuterDiameter	= dialog.OuterDiameter;

				if ( IsEdit )
				{
					// Edit overwrites the selected row's cells in place; add appends, which for a
					// rectangle list briefly puts the new row after "Over, more than".
					this.dataGridView.Rows[index].Cells[0].Value = NominalDiameter;
					this.dataGridView.Rows[index].Cells[1].Value = OuterDiameter ;
				}
				else
				{
					this.dataGridView.Rows.Add(new object[] {NominalDiameter ,OuterDiameter});
				}


				// 設定情報再確立。
				UpdateSleeveOuterDiameterSetting();
				// Refills the grid from settings, so rows come back in stored order and a
				// rectangle list gets its "Over, more than" row last again; the edited row must
				// then be found again by value.
				TreeView_AfterSelect(null,null);

				// Example: after adding size 50 to rows 25, 40 and 65, the row is found wherever
				// the reload places it by matching 50 in column 0, and it is selected.
				int index2 = GetRowsIndex(NominalDiameter);
				this.dataGridView.Rows[index2].Selected = true;
			}
		}
		#endregion

		#region 8.8 ShowOptionSleeveOuterDiameterSettingsEditDialogUpperSizeEditMode
		//==========================================================================
		//	8.8 ShowOptionSleeveOuterDiameterSettingsEditDialogUpperSizeEditMode
		//==========================================================================
		/// <summary>
		/// 編集ダイアログ表示(SleeveUpperEdit)
		/// </summary>
		private void ShowOptionSleeveOuterDiameterSettingsEditDialogUpperSizeEditMode()
		{
			// The upper-size row is the last row because SetDataGridView appends it after the
			// list; an empty grid has nothing to edit.
			int index = this.dataGridView.Rows.Count - 1;

			if ( index < 0 )
			{
				return;
			}

			// SleeveUpper mode gets no list of used sizes; only the outer-diameter value is
			// preset.
			OptionSleeveOuterDiameterSettingsEditDialog dialog = new OptionSleeveOuterDiameterSettingsEditDialog(
							  OptionSleeveOuterDiameterSettingsEditDialog.EditMode.SleeveUpper
							, null);

			dialog.OuterDiameter = ValleLia.Math.StringConvert.ToDouble(this.dataGridView.Rows[index].Cells[1].Value.ToString());

			if ( ModalDialog.Show(dialog) == DialogResult.OK )
			{
				double OuterDiameter	= dialog.OuterDiameter;

				// Writes the value back with the "+" prefix that the cube reader strips, so 300
				// becomes "+300". Only settings are updated, and the grid is not reloaded.
				this.dataGridView.Rows[index].Cells[1].Value = "+" + OuterDiameter.ToString();
				this.dataGridView.Rows[index].Selected = true;

				// 設定情報再確立。
				UpdateSleeveOuterDiameterSetting();
			}
		}
		#endregion

		#region 8.9 SetDataGridView
		//==========================================================================
		//	8.9 SetDataGridView
		//==========================================================================
		private void SetDataGridView( SleeveTypeCube type )
		{
			// Rectangle lists reuse the same two columns under different headers.
			dataGridView.Columns[0].HeaderText = "Long side";
			dataGridView.Columns[1].HeaderText = "Thickness";

			// Clearing first means the grid shows exactly one type's list at a time.
			dataGridView.Rows.Clear();

			SleeveOuterDiameterCubeSettingList settingList = settings.GetSleeveOuterDiameterSettingList(type);

			foreach ( SleeveOuterDiameterCubeSetting setting in settingList.List )
			{
				dataGridView.Rows.Add(setting.SleeveLongSideLength, setting.SleeveThickness);
			}

			// The upper-size row goes last, after the regular entries; the upper-size edit relies
			// on that position, and the button logic relies on its fixed text.
			AddDataGridViewUpperSize(settingList.UpperSize);
		}

		//==========================================================================
		//	8.10 SetDataGridView
		//==========================================================================
		private void SetDataGridView( SleeveTypeCylinder type )
		{
			// Round lists get no upper-size row, so each row here holds two numbers.
			dataGridView.Columns[0].HeaderText = "Size";
			dataGridView.Columns[1].HeaderText = "Outer diameter";

			dataGridView.Rows.Clear();

			SleeveOuterDiameterCylinderSettingList list = settings.GetSleeveOuterDiameterSettingList(type);
			foreach( SleeveOuterDiameterCylinderSetting setting in list.List )
			{
				dataGridView.Rows.Add(setting.SleeveNominalDiameter, setting.SleeveOuterDiameter );
			}

		}
		#endregion

		#region 8.11 AddDataGridViewUpperSize
		//==========================================================================
		//	8.11 AddDataGridViewUpperSize
		//==========================================================================
		/// <summary>
		/// Over, more than 行の追加。
		/// </summary>
		private void AddDataGridViewUpperSize(double upperSize)
		{
			// The readers check for the fixed first-cell text and the "+" prefix; an UpperSize of
			// 0 shows as "+0".
			dataGridView.Rows.Add("Over, more than", "+"+ upperSize.ToString());
		}
		#endregion

		#region 8.12 IsSelectedTreeviewSleeveCylinderType
		//==========================================================================
		//	8.12 IsSelectedTreeviewSleeveCylinderType
		//==========================================================================
		/// <summary>
		/// TreeViewで円型スリーブが選択されているか否か
		/// </summary>
		private bool IsSelectedTreeviewSleeveCylinderType()
		{
			// Reads SelectedNode without a null check; its only caller returns earlier when
			// nothing is selected.
			string selName = treeView.SelectedNode.Text;

			if ( selName == "Void" ||
				selName == "Real pipe" ||
				selName == "Actual pipe with brim" ||
				selName == "VU pipe" ||
				selName == "Steel frame sleeve" )
			{
				return true;
			}
			return false;
		}
		#endregion

		#region 8.13 GetRowsIndex
		//==========================================================================
		//	8.13 GetRowsIndex
		//==========================================================================
		/// <summary>
		/// スリーブ外径増加量のデータがマッチしているindexを取得
		/// </summary>
		private int GetRowsIndex(double nominalDiameter)
		{
			// Returns the first row whose first cell is near the given value by Calc.IsNearValue;
			// with no match it falls back to the last row, or to -1 when the grid is empty.
			int maxIndex = this.dataGridView.RowCount - 1;
			for (int i = 0; i < this.dataGridView.RowCount; i++)
			{
				double nd = ValleLia.Math.StringConvert.ToDouble(this.dataGridView.Rows[i].Cells[0].Value.ToString());
				if( ValleLia.Math.Calc.IsNearValue(nominalDiameter, nd ) )
				{
					return i;
				}
			}
			return maxIndex;
		}
		#endregion



		#endregion



		#region 9.2  イベントリスナー

		#region 9.2.1 ButtonAdd_Click
		//==========================================================================
		//	9.2.1 ButtonAdd_Click
		//==========================================================================
		/// <summary>
		/// 追加ボタンクリックイベント
		/// </summary>
		private void ButtonAdd_Click(object sender, EventArgs e)
		{
			// Add opens the dialog with no preset values, and the new row is appended only on OK.
			ShowOptionSleeveOuterDiameterSettingsEditDialog(false);
		}
		#endregion

		#region 9.2.2 ButtonEdit_Click
		//==========================================================================
		//	9.2.2 ButtonEdit_Click
		//==========================================================================
		/// <summary>
		/// 編集ボタンクリックイベント
		/// </summary>
		private void ButtonEdit_Click(object sender, EventArgs e)
		{
			// Reads SelectedRows[0] directly; the Edit button is enabled only while a row is
			// selected, and MultiSelect is off, so this is the single selected row.
			string selectString = this.dataGridView.SelectedRows[0].Cells[0].Value.ToString();

			string UpperString = "Over, more than";
			// The upper-size row opens its own dialog mode, and any other row opens the regular
			// edit.
			if ( selectString == UpperString )
			{
				ShowOptionSleeveOuterDiameterSettingsEditDialogUpperSizeEditMode();
			}
			else
			{
				ShowOptionSleeveOuterDiameterSettingsEditDialog(true);
			}
		}
		#endregion

		#region 9.2.3 ButtonDelete_Click
		//==========================================================================
		//	9.2.3 ButtonDelete_Click
		//==========================================================================
		/// <summary>
		/// 削除ボタンクリックイベント
		/// </summary>
		private void ButtonDelete_Click(object sender, EventArgs e)
		{
			if ( this.dataGridView.SelectedRows.Count > 0 )
			{
				var index = dataGridView.SelectedRows[0].Index;
				if( index >= 0 ) 
				{
					// Removes the row from the grid first and then rebuilds the selected type's
					// list from the rows that remain; no reload follows, so the grid keeps its
					// order.
					dataGridView.Rows.RemoveAt(index);
				} else {
					return;
				}
			} else {
				return;
			}
			UpdateSleeveOuterDiameterSetting();
		}
		#endregion

		#region 9.2.4 DataGridView_SelectionChanged
		//==========================================================================
		//	9.2.4 DataGridView_SelectionChanged
		//==========================================================================
		private void DataGridView_SelectionChanged(object sender, EventArgs e)
		{
			// Keeps Edit and Delete in step with each new selection, including selections changed
			// by refills.
			UpdateButtonState();
		}
		#endregion

		#region 9.2.5 DataGridView_CellDoubleClick
		//==========================================================================
		//	9.2.5 DataGridView_CellDoubleClick
		//==========================================================================
		private void DataGridView_CellDoubleClick(object sender, DataGridViewCellEventArgs e)
		{
			// RowIndex is -1 for a double-click on a column header, which does not start an edit.
			if ( e.RowIndex < 0 )
			{
				return ;
			}

			ButtonEdit_Click(sender, e);
		}
		#endregion

		#region 9.2.6 TreeView_AfterSelect
		//==========================================================================
		//	9.2.6 TreeView_AfterSelect
		//==========================================================================
		/// <summary>
		/// ツリービュー選択変更イベント
		/// </summary>
		private void TreeView_AfterSelect(object sender, TreeViewEventArgs e)
		{
			// TreeViewはラベルが無いところもクリック判定があるため
			if( treeView.SelectedNode == null )
			{
				return ;
			}

			// Each leaf name selects one enum value and the matching SetDataGridView overload;
			// folder nodes match none and leave the grid as it was.
			string name = treeView.SelectedNode.Text;
			if ( name == "Void" )
			{
				SetDataGridView( SleeveTypeCylinder.Void );
			}
			else if ( name == "Real pipe" )
			{
				SetDataGridView( SleeveTypeCylinder.RealPipe );
			}
			else if ( name == "Actual pipe with brim" )
			{
				SetDataGridView( SleeveTypeCylinder.ActualPipeWithBrim );
			}
			else if ( name == "VU pipe" )
			{
				SetDataGridView( SleeveTypeCylinder.VUPipe );
			}
			else if ( name == "Steel frame sleeve" )
			{
				SetDataGridView( SleeveTypeCylinder.SteelFrameSleeve );
			}
			else if ( name == "Boxing" )
			{
				SetDataGridView( SleeveTypeCube.Boxing );
			}
			else if ( name == "Real pipe (for duct)" )
			{
				SetDataGridView( SleeveTypeCube.RealPipeForDuct );
			}
		}
		#endregion





		#endregion




		#region Windows フォーム デザイナで生成されたコード
		//==========================================================================================
		//
		//	Windows フォーム デザイナで生成されたコード
		//
		//==========================================================================================
		private void InitializeComponent()
		{
			//--------------------------------------------------------------
			//	リソース
			//--------------------------------------------------------------
			System.ComponentModel.ComponentResourceManager RESOURCES =
				new System.ComponentModel.ComponentResourceManager(typeof(OptionSleeveOuterDiameterSettingsPanel));

			//--------------------------------------------------------------
			//	コンポーネント
			//--------------------------------------------------------------
			this.treeView = new System.Windows.Forms.TreeView();
			this.dataGridView = new ValleLia.Forms.Controls.DataGridView();
			this.buttonAdd	 = new ValleLia.Forms.Controls.FlatButton();
			this.buttonDelete	 = new ValleLia.Forms.Controls.FlatButton();
			this.buttonEdit	 = new ValleLia.Forms.Controls.FlatButton();
			this.ColumnNominalDiameter = new System.Windows.Forms.DataGridViewTextBoxColumn();
			this.ColumnOuterDiameter = new System.Windows.Forms.DataGridViewTextBoxColumn();
			((System.ComponentModel.ISupportInitialize)(this.dataGridView)).BeginInit();
			this.SuspendLayout();

			// 
			// treeView
			// 
			RESOURCES.ApplyResources(this.treeView, "treeView");
			this.treeView.Name = "treeView";
			this.treeView.AfterSelect += new System.Windows.Forms.TreeViewEventHandler(this.TreeView_AfterSelect);


			// 
			// dataGridView
			// 
			RESOURCES.ApplyResources(this.dataGridView, "dataGridView");
			this.dataGridView.AllowUserToAddRows = false;
			this.dataGridView.AllowUserToResizeRows = false;
			this.dataGridView.BackgroundColor = SystemColors.Window;
			this.dataGridView.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
			this.dataGridView.Columns.AddRange(new DataGridViewColumn[] {
			this.ColumnNominalDiameter,
			this.ColumnOuterDiameter});
			this.dataGridView.MultiSelect = false;
			this.dataGridView.Name = "dataGridView";
			this.dataGridView.RowHeadersVisible = false;
			this.dataGridView.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
			this.dataGridView.CellDoubleClick	+= new DataGridViewCellEventHandler(DataGridView_CellDoubleClick);
			this.dataGridView.SelectionChanged 	+= new EventHandler(DataGridView_SelectionChanged);

			// 
			// buttonAdd
			// 
			RESOURCES.ApplyResources(this.buttonAdd, "buttonAdd");
			this.buttonAdd.BackColor = SystemColors.Control;
			this.buttonAdd.FlatStyle = false;
			this.buttonAdd.Name = "buttonAdd";
			this.buttonAdd.TextHorizontalAlignment = FlatButton.TextAlignment.Middle;
			this.buttonAdd.ButtonClick	+= new EventHandler(this.ButtonAdd_Click);

			// 
			// buttonDelete
			// 
			RESOURCES.ApplyResources(this.buttonDelete, "buttonDelete");
			this.buttonDelete.BackColor = SystemColors.Control;
			this.buttonDelete.FlatStyle = false;
			this.buttonDelete.Name = "buttonDelete";
			this.buttonDelete.TextHorizontalAlignment = FlatButton.TextAlignment.Middle;
			this.buttonDelete.ButtonClick	+= new EventHandler(this.ButtonDelete_Click);

			// 
			// buttonEdit
			// 
			RESOURCES.ApplyResources(this.buttonEdit, "buttonEdit");
			this.buttonEdit.BackColor = SystemColors.Control;
			this.buttonEdit.FlatStyle = false;
			this.buttonEdit.Name = "buttonEdit";
			this.buttonEdit.TextHorizontalAlignment = FlatButton.TextAlignment.Middle;
			this.buttonEdit.ButtonClick	+= new EventHandler(this.ButtonEdit_Click);


			// 
			// ColumnNominalDiameter
			// 
			this.ColumnNominalDiameter.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
			RESOURCES.ApplyResources(this.ColumnNominalDiameter, "ColumnNominalDiameter");
			this.ColumnNominalDiameter.Name = "ColumnNominalDiameter";
			this.ColumnNominalDiameter.ReadOnly = true;
			this.ColumnNominalDiameter.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;

			// 
			// ColumnOuterDiameter
			// 
			this.ColumnOuterDiameter.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
			RESOURCES.ApplyResources(this.ColumnOuterDiameter, "ColumnOuterDiameter");
			this.ColumnOuterDiameter.Name = "ColumnOuterDiameter";
			this.ColumnOuterDiameter.ReadOnly = true;
			this.ColumnOuterDiameter.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;



			// 
			// OptionSleeveOuterDiameterSettingsPanel
			// 
			RESOURCES.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add(this.buttonEdit);
			this.Controls.Add(this.buttonAdd);
			this.Controls.Add(this.buttonDelete);
			this.Controls.Add(this.treeView);
			this.Controls.Add(this.dataGridView);
			this.Name = "OptionSleeveOuterDiameterSettingsPanel";
			((System.ComponentModel.ISupportInitialize)(this.dataGridView)).EndInit();
			this.ResumeLayout(false);
		}
		#endregion

	}
}
