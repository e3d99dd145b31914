/*
 * A WinForms panel that edits named sets of duct fabrication-method rules and the ordered rows
 * inside the set currently chosen in the combo box. ImportSettings loads a fresh settings object
 * and fills the combo box, and choosing a name there makes that set current and rebuilds the grid
 * from its items, with each row keeping its item in Tag. Row commands (add, edit, delete, move up
 * or down, drag and drop) change the grid first, and UpdateCurrentSet then rewrites the current
 * set's item list from the grid, so the grid's row order becomes the stored order. Rows whose item
 * reports IsDefaultTarget cannot be deleted or moved, and no other row may swap places with them.
 * The set commands in the split button's drop-down index fabricateDuctMethodSettings.List by combo
 * box position, so they depend on the two staying in the same order, and ExportSettings saves
 * whatever the settings object holds at that moment.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Collections.Specialized;

using static ValleLia.Application;
using ValleLia.Forms;
using ValleLia.Forms.Controls;
using ValleLia.Tools;
using System.ComponentModel;
using HelpIcon = ValleLia.Forms.Controls.HelpIcon;
using StringCollection = System.Collections.Specialized.StringCollection;

namespace ValleLia.Commands.Drawing
{
	/// <summary>
	/// ダクトの加工方法パネルクラスです。
	/// </summary>
	public class OptionFabricateDuctMethodPanel : UserControl, ILocalSettingsPanel
	{
		public OptionFabricateDuctMethodPanel()
		{
			//
			// Windows フォーム デザイナ サポートに必要です。
			//
			InitializeComponent();
			// Runs after InitializeComponent so that it acts on the fully built control tree
			// rather than on an empty panel.
			DpiHelper.SetupDefaultFont(this);
			Text = "加工方法";
		}

		/// <summary> 
		/// 使用されているリソースに後処理を実行します。
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			// components is the designer container, and the context menu strip was created with
			// it, so disposing the container also releases the menu; this only happens on explicit
			// disposal.
			if( disposing && (components != null) )
			{
				components.Dispose();
			}
			base.Dispose( disposing );
		}

		#region コンポーネント デザイナで生成されたコード
		/// <summary>
		/// デザイナ サポートに必要なメソッドです。このメソッドの内容を
		/// コード エディタで変更しないでください。
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(OptionFabricateDuctMethodPanel));
			this.dataGridView = new ValleLia.Forms.Controls.DataGridView();
			this.Column1 = new System.Windows.Forms.DataGridViewTextBoxColumn();
			this.Column2 = new System.Windows.Forms.DataGridViewTextBoxColumn();
			this.Column3 = new System.Windows.Forms.DataGridViewTextBoxColumn();
			this.Column4 = new System.Windows.Forms.DataGridViewTextBoxColumn();
			this.Column5 = new System.Windows.Forms.DataGridViewTextBoxColumn();
			this.Column6 = new System.Windows.Forms.DataGridViewTextBoxColumn();
			this.Column7 = new System.Windows.Forms.DataGridViewTextBoxColumn();
			this.Column8 = new System.Windows.Forms.DataGridViewTextBoxColumn();
			this.Column10 = new System.Windows.Forms.DataGridViewTextBoxColumn();
			this.Column11 = new System.Windows.Forms.DataGridViewTextBoxColumn();
			this.Column12 = new System.Windows.Forms.DataGridViewTextBoxColumn();
			this.Column13 = new System.Windows.Forms.DataGridViewTextBoxColumn();
			this.Column14 = new System.Windows.Forms.DataGridViewTextBoxColumn();
			this.downButton = new ValleLia.Forms.Controls.FlatButton();
			this.upButton = new ValleLia.Forms.Controls.FlatButton();
			this.groupBox1 = new System.Windows.Forms.GroupBox();
			this.helpIconType = new ValleLia.Forms.Controls.HelpIcon();
			this.deleteButton = new ValleLia.Forms.Controls.FlatButton();
			this.editButton = new ValleLia.Forms.Controls.FlatButton();
			this.addButton = new ValleLia.Forms.Controls.FlatButton();
			this.panel1 = new System.Windows.Forms.Panel();
			this.addSetButton = new ValleLia.Forms.Controls.SplitFlatButton();
			this.comboBox = new ValleLia.Forms.Controls.ValueBox();
			this.destSetContextMenuStrip = new System.Windows.Forms.ContextMenuStrip(this.components);
			this.copySetToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.editSetToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.deleteSetToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.sortSetToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			((System.ComponentModel.ISupportInitialize)(this.dataGridView)).BeginInit();
			this.groupBox1.SuspendLayout();
			this.panel1.SuspendLayout();
			this.destSetContextMenuStrip.SuspendLayout();
			this.SuspendLayout();
			// 
			// dataGridView
			// 
			resources.ApplyResources(this.dataGridView, "dataGridView");
			this.dataGridView.AllowDrop = true;
			this.dataGridView.AllowUserToAddRows = false;
			this.dataGridView.AllowUserToDeleteRows = false;
			this.dataGridView.AllowUserToResizeRows = false;
			this.dataGridView.BackgroundColor = System.Drawing.SystemColors.Window;
			this.dataGridView.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
			this.dataGridView.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.Column1,
            this.Column2,
            this.Column3,
            this.Column4,
            this.Column5,
            this.Column6,
            this.Column7,
            this.Column8,
            this.Column10,
            this.Column11,
            this.Column12,
            this.Column13,
            this.Column14});
			this.dataGridView.EnabledRowsMoveInsertByDragDrop = true;
			this.dataGridView.MultiSelect = false;
			this.dataGridView.Name = "dataGridView";
			this.dataGridView.ReadOnly = true;
			this.dataGridView.RowHeadersVisible = false;
			this.dataGridView.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
			this.dataGridView.RowsMoveInserted += new ValleLia.Forms.Controls.DataGridViewRowsMoveInsertEventHandler(this.DataGridView_RowsMoveInserted);
			this.dataGridView.RowsMove += new ValleLia.Forms.Controls.DataGridViewRowsMoveEventHandler(this.DataGridView_RowsMove);
			this.dataGridView.CellDoubleClick += new System.Windows.Forms.DataGridViewCellEventHandler(this.DataGridView_CellDoubleClick);
			this.dataGridView.SelectionChanged += new System.EventHandler(this.DataGridView_SelectionChanged);
			// 
			// Column1
			// 
			resources.ApplyResources(this.Column1, "Column1");
			this.Column1.Name = "Column1";
			this.Column1.ReadOnly = true;
			this.Column1.Resizable = System.Windows.Forms.DataGridViewTriState.True;
			this.Column1.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
			// 
			// Column2
			// 
			resources.ApplyResources(this.Column2, "Column2");
			this.Column2.Name = "Column2";
			this.Column2.ReadOnly = true;
			this.Column2.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
			// 
			// Column3
			// 
			resources.ApplyResources(this.Column3, "Column3");
			this.Column3.Name = "Column3";
			this.Column3.ReadOnly = true;
			this.Column3.Resizable = System.Windows.Forms.DataGridViewTriState.True;
			this.Column3.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
			// 
			// Column4
			// 
			resources.ApplyResources(this.Column4, "Column4");
			this.Column4.Name = "Column4";
			this.Column4.ReadOnly = true;
			this.Column4.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
			// 
			// Column5
			// 
			resources.ApplyResources(this.Column5, "Column5");
			this.Column5.Name = "Column5";
			this.Column5.ReadOnly = true;
			this.Column5.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
			// 
			// Column6
			// 
			resources.ApplyResources(this.Column6, "Column6");
			this.Column6.Name = "Column6";
			this.Column6.ReadOnly = true;
			this.Column6.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
			// 
			// Column7
			// 
			resources.ApplyResources(this.Column7, "Column7");
			this.Column7.Name = "Column7";
			this.Column7.ReadOnly = true;
			this.Column7.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
			// 
			// Column8
			// 
			resources.ApplyResources(this.Column8, "Column8");
			this.Column8.Name = "Column8";
			this.Column8.ReadOnly = true;
			this.Column8.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
			// 
			// Column10
			// 
			resources.ApplyResources(this.Column10, "Column10");
			this.Column10.Name = "Column10";
			this.Column10.ReadOnly = true;
			this.Column10.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
			// 
			// Column11
			// 
			resources.ApplyResources(this.Column11, "Column11");
			this.Column11.Name = "Column11";
			this.Column11.ReadOnly = true;
			this.Column11.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
			// 
			// Column12
			// 
			resources.ApplyResources(this.Column12, "Column12");
			this.Column12.Name = "Column12";
			this.Column12.ReadOnly = true;
			this.Column12.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
			// 
			// Column13
			// 
			resources.ApplyResources(this.Column13, "Column13");
			this.Column13.Name = "Column13";
			this.Column13.ReadOnly = true;
			this.Column13.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
			// 
			// Column14
			// 
			resources.ApplyResources(this.Column14, "Column14");
			this.Column14.Name = "Column14";
			this.Column14.ReadOnly = true;
			this.Column14.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
			// 
			// downButton
			// 
			resources.ApplyResources(this.downButton, "downButton");
			this.downButton.BackColor = System.Drawing.SystemColors.Control;
			this.downButton.ButtonImageKey = "ArrowDown";
			this.downButton.FlatStyle = false;
			this.downButton.Name = "downButton";
			this.downButton.ShowImage = true;
			this.downButton.ShowText = false;
			this.downButton.TextHorizontalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.Center;
			this.downButton.ButtonClick += new System.EventHandler(this.DownButton_Click);
			// 
			// upButton
			// 
			resources.ApplyResources(this.upButton, "upButton");
			this.upButton.BackColor = System.Drawing.SystemColors.Control;
			this.upButton.ButtonImageKey = "ArrowUp";
			this.upButton.FlatStyle = false;
			this.upButton.Name = "upButton";
			this.upButton.ShowImage = true;
			this.upButton.ShowText = false;
			this.upButton.TextHorizontalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.Center;
			this.upButton.ButtonClick += new System.EventHandler(this.UpButton_Click);
			// 
			// groupBox1
			// 
			resources.ApplyResources(this.groupBox1, "groupBox1");
			this.groupBox1.Controls.Add(this.helpIconType);
			this.groupBox1.Controls.Add(this.downButton);
			this.groupBox1.Controls.Add(this.upButton);
			this.groupBox1.Controls.Add(this.deleteButton);
			this.groupBox1.Controls.Add(this.editButton);
			this.groupBox1.Controls.Add(this.addButton);
			this.groupBox1.Controls.Add(this.dataGridView);
			this.groupBox1.Name = "groupBox1";
			this.groupBox1.TabStop = false;
			// 
			// helpIconType
			// 
			resources.ApplyResources(this.helpIconType, "helpIconType");
			this.helpIconType.Name = "helpIconType";
			this.helpIconType.PageName = "OptionFabricateDuctMethodPanel";
			// 
			// deleteButton
			// 
			resources.ApplyResources(this.deleteButton, "deleteButton");
			this.deleteButton.BackColor = System.Drawing.SystemColors.Control;
			this.deleteButton.FlatStyle = false;
			this.deleteButton.Name = "deleteButton";
			this.deleteButton.TextHorizontalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.Center;
			this.deleteButton.ButtonClick += new System.EventHandler(this.DeleteButton_ButtonClick);
			// 
			// editButton
			// 
			resources.ApplyResources(this.editButton, "editButton");
			this.editButton.BackColor = System.Drawing.SystemColors.Control;
			this.editButton.FlatStyle = false;
			this.editButton.Name = "editButton";
			this.editButton.TextHorizontalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.Center;
			this.editButton.ButtonClick += new System.EventHandler(this.EditButton_ButtonClick);
			// 
			// addButton
			// 
			resources.ApplyResources(this.addButton, "addButton");
			this.addButton.BackColor = System.Drawing.SystemColors.Control;
			this.addButton.FlatStyle = false;
			this.addButton.Name = "addButton";
			this.addButton.TextHorizontalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.Center;
			this.addButton.ButtonClick += new System.EventHandler(this.AddButton_ButtonClick);
			// 
			// panel1
			// 
			resources.ApplyResources(this.panel1, "panel1");
			this.panel1.Controls.Add(this.addSetButton);
			this.panel1.Controls.Add(this.comboBox);
			this.panel1.Name = "panel1";
			// 
			// addSetButton
			// 
			resources.ApplyResources(this.addSetButton, "addSetButton");
			this.addSetButton.FlatStyle = false;
			this.addSetButton.HelpTopic = null;
			this.addSetButton.Name = "addSetButton";
			this.addSetButton.TextHorizontalAlignment = ValleLia.Forms.Controls.SplitFlatButton.TextAlignment.Center;
			this.addSetButton.DropDownButtonClick += new System.EventHandler(this.AddSetButton_DropDownButtonClick);
			this.addSetButton.ButtonClick += new System.EventHandler(this.AddSetButton_ButtonClick);
			// 
			// comboBox
			// 
			resources.ApplyResources(this.comboBox, "comboBox");
			this.comboBox.Name = "comboBox";
			this.comboBox.Style = ValleLia.Forms.Controls.ValueBoxStyle.ComboBoxDropDownList;
			this.comboBox.TitleAlwaysEnabled = true;
			this.comboBox.SelectedIndexChanged += new System.EventHandler(this.ComboBox_SelectedIndexChanged);
			// 
			// destSetContextMenuStrip
			// 
			resources.ApplyResources(this.destSetContextMenuStrip, "destSetContextMenuStrip");
			this.destSetContextMenuStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.copySetToolStripMenuItem,
            this.editSetToolStripMenuItem,
            this.deleteSetToolStripMenuItem,
            this.sortSetToolStripMenuItem});
			this.destSetContextMenuStrip.Name = "contextMenuStripSetting";
			// 
			// copySetToolStripMenuItem
			// 
			resources.ApplyResources(this.copySetToolStripMenuItem, "copySetToolStripMenuItem");
			this.copySetToolStripMenuItem.Name = "copySetToolStripMenuItem";
			this.copySetToolStripMenuItem.Click += new System.EventHandler(this.CopySetToolStripMenuItem_Click);
			// 
			// editSetToolStripMenuItem
			// 
			resources.ApplyResources(this.editSetToolStripMenuItem, "editSetToolStripMenuItem");
			this.editSetToolStripMenuItem.Name = "editSetToolStripMenuItem";
			this.editSetToolStripMenuItem.Click += new System.EventHandler(this.EditSetToolStripMenuItem_Click);
			// 
			// deleteSetToolStripMenuItem
			// 
			resources.ApplyResources(this.deleteSetToolStripMenuItem, "deleteSetToolStripMenuItem");
			this.deleteSetToolStripMenuItem.Name = "deleteSetToolStripMenuItem";
			this.deleteSetToolStripMenuItem.Click += new System.EventHandler(this.DeleteSetToolStripMenuItem_Click);
			// 
			// sortSetToolStripMenuItem
			// 
			resources.ApplyResources(this.sortSetToolStripMenuItem, "sortSetToolStripMenuItem");
			this.sortSetToolStripMenuItem.Name = "sortSetToolStripMenuItem";
			this.sortSetToolStripMenuItem.Click += new System.EventHandler(this.SortSetToolStripMenuItem_Click);
			// 
			// OptionFabricateDuctMethodPanel
			// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			this.Controls.Add(this.panel1);
			this.Controls.Add(this.groupBox1);
			this.Name = "OptionFabricateDuctMethodPanel";
			((System.ComponentModel.ISupportInitialize)(this.dataGridView)).EndInit();
			this.groupBox1.ResumeLayout(false);
			this.panel1.ResumeLayout(false);
			this.destSetContextMenuStrip.ResumeLayout(false);
			this.ResumeLayout(false);

		}
		#endregion

		#region データ
		/// <summary>
		/// データコントロールにデータをセットします。
		/// </summary>
		private void SetData()
		{
			// Clearing first keeps a repeated import from leaving the names of an earlier settings
			// object in the list.
			this.comboBox.Items.Clear();
			//使用しているセットの名称を取得し、リストボックスに設定します
			foreach (string name in this.fabricateDuctMethodSettings.GetUsedNameList())
			{
				this.comboBox.Items.Add(name);
			}
			// The current set is selected by name; when this changes the index, the
			// SelectedIndexChanged handler stores the name and loads the grid, which is why
			// ImportSettings needs no separate grid call.
			this.comboBox.SelectedIndex = this.comboBox.IndexOf(this.fabricateDuctMethodSettings.CurrentSetName);
		}

		/// <summary>
		/// データグリッドにデータをセットします
		/// </summary>
		private void SetDataGridView()
		{
			// The grid is always rebuilt from scratch from the current set, so any row state not
			// yet written back by UpdateCurrentSet is discarded.
			FabricateDuctMethodSet FabricateDuctMethodSet = this.fabricateDuctMethodSettings.GetCurrentSet();

			this.dataGridView.Rows.Clear();
			foreach (FabricateDuctMethodItem item in FabricateDuctMethodSet.Items)
			{
				// Rows.Add returns the index of the new empty row, and SetRow fills it, so grid
				// row i shows Items[i].
				int rowIndex = this.dataGridView.Rows.Add();
				this.SetRow(rowIndex, item);
			}
		}

		/// <summary>
		/// データグリッドにデータをセットします
		/// </summary>
		/// <param name="rowIndex">データをセットする行インデックス</param>
		/// <param name="item">データをセットする値</param>
		private void SetRow(int rowIndex,FabricateDuctMethodItem item)
		{
			// Columns are addressed by position: the thirteen columns added in InitializeComponent
			// take indexes 0 to 12, and Column10 sits at index 8.
			this.dataGridView[0, rowIndex].Value = GetTargetPurposeName(item);
			this.dataGridView[1, rowIndex].Value = GetTargetMaterialName(item);
			this.dataGridView[2, rowIndex].Value = GetTargetPressureName(item);
			this.dataGridView[3, rowIndex].Value = GetTargetMethodName(item);
			this.dataGridView[4, rowIndex].Value = GetTargetT16Name(item);

			// Size and length both get the same label text followed by the number; for example, a
			// TargetSize of 450 is displayed as that label with "450 mm". ToString uses the
			// current culture.
			double size = item.Target.TargetSize;
            this.dataGridView[5, rowIndex].Value = string.Format("尺寸大于{0} mm", size.ToString());
			double length = item.Target.TargetLength;
            this.dataGridView[6, rowIndex].Value = string.Format("尺寸大于{0} mm", length.ToString());

			// In auto mode the thickness column shows the value-list name for the flag's string
			// form rather than a number; otherwise it shows the thickness with "mm" appended, so
			// 0.8 is displayed as "0.8mm".
			if (item.Output.OutputThicknessAutoMode)
			{
				ValueList valueList = Application.ValueLists["FabricateDuctMethodOutputThicknessAutoMode"];
				this.dataGridView[7, rowIndex].Value = valueList.NameOfValue(item.Output.OutputThicknessAutoMode.ToString());
			}
			else
			{
				double thickness = item.Output.OutputThickness;
				this.dataGridView[7, rowIndex].Value = thickness.ToString() + "mm";
			}

			this.dataGridView[8, rowIndex].Value = GetOutputSeamName(item);
			this.dataGridView[9, rowIndex].Value = GetOutputReinforcingRibName(item);
			this.dataGridView[10, rowIndex].Value = GetOutputSealName(item);
			this.dataGridView[11, rowIndex].Value = GetOutputReinforcingHorizontalName(item);
			this.dataGridView[12, rowIndex].Value = GetOutputReinforcingVerticalName(item);
			// The item itself is kept in Tag; SetButtonEnable, UpdateCurrentSet and every row
			// handler read it back from there, so each row must carry its item.
			this.dataGridView.Rows[rowIndex].Tag = item;
		}

		/// <summary>
		/// ボタンの有効状態を設定します
		/// </summary>
		private void SetButtonEnable()
		{
			// Adding a row is allowed with or without a selection, which is why only the other
			// buttons depend on the selected item.
			this.addButton.Enabled = true;
			int rowIndex = -1;
			FabricateDuctMethodItem item = null;
			if (this.dataGridView.SelectedRows.Count > 0)
			{
				rowIndex = this.dataGridView.SelectedRows[0].Index;
				item = this.dataGridView.Rows[rowIndex].Tag as FabricateDuctMethodItem;
			}

			if (item != null)
			{
				this.editButton.Enabled = true;
				// A row whose item is a default target can be edited but not deleted.
				this.deleteButton.Enabled = (!item.IsDefaultTarget());

				FabricateDuctMethodItem upItem = null;
				// On row 0 there is no row above, so upItem stays null and the up button ends up
				// disabled.
				if (rowIndex > 0)
				{
					upItem = this.dataGridView.Rows[rowIndex - 1].Tag as FabricateDuctMethodItem;
				}
				// Example: with rows A, B and D, where D is the default target, selecting B
				// enables up because A is not a default target, and disables down because D is.
				this.upButton.Enabled = (!item.IsDefaultTarget() && upItem != null && !upItem.IsDefaultTarget());

				FabricateDuctMethodItem downItem = null;
				// The upper bound RowCount - 1 keeps the last row from looking past the end of the
				// grid, so down stays disabled there.
				if (rowIndex >= 0 && rowIndex < this.dataGridView.RowCount - 1)
				{
					downItem = this.dataGridView.Rows[rowIndex + 1].Tag as FabricateDuctMethodItem;
				}
				this.downButton.Enabled = (!item.IsDefaultTarget() && downItem != null && !downItem.IsDefaultTarget());
			}
			else
			{
				this.editButton.Enabled = false;
				this.deleteButton.Enabled = false;
				this.upButton.Enabled = false;
				this.downButton.Enabled = false;
			}
		}

		/// <summary>
		/// 現在のセットを更新します。
		/// </summary>
		/// <remarks>データグリッドビューの操作時に呼び出し、現在の設定データの同期を取ります。</remarks>
		private void UpdateCurrentSet()
		{
			FabricateDuctMethodSet FabricateDuctMethodSet = this.fabricateDuctMethodSettings.GetCurrentSet();
			// The current set's items are cleared and refilled from the rows' Tag values in grid
			// order, so the grid is the only source of the order that gets saved.
			FabricateDuctMethodSet.Items.Clear();
			for (int i = 0; i < this.dataGridView.Rows.Count; i++)
			{
				FabricateDuctMethodItem item = this.dataGridView.Rows[i].Tag as FabricateDuctMethodItem;
				FabricateDuctMethodSet.Items.Add(item);
			}
		}

		/// <summary>
		/// 対象データの用途名を取得します。
		/// </summary>
		/// <param name="item">対象加工方法データ</param>
		private static string GetTargetPurposeName(FabricateDuctMethodItem item)
		{
			//すべてはその旨を返します
			if (item.Target.TargetPurpose == "すべて")
			{
				// The literal all-purposes value has no entry in the purpose list, so it gets its
				// own display text.
				return "全部";
			}

			// Categories are searched in order and the first category that knows the purpose
			// supplies its display name; when none matches, an empty cell is shown.
			foreach (PurposeCategory category in Application.PurposeList)
			{
				PurposeItem purposeItem = category[item.Target.TargetPurpose];
				if (purposeItem != null)
					return purposeItem.DisplayName;
			}
			return "";
		}

		/// <summary>
		/// 対象データの材質名を取得します。
		/// </summary>
		/// <param name="item">対象加工方法データ</param>
		private static string GetTargetMaterialName(FabricateDuctMethodItem item)
		{
			// Like each lookup helper below, this fetches a named ValueList, maps the value's
			// ToString form to its display name, and returns an empty string when the list is not
			// registered.
			ValueList valueList = Application.ValueLists["FabricateDuctMethodTargetMaterials"];
			if (valueList != null)
				return valueList.NameOfValue(item.Target.TargetMaterial.ToString());
			return "";
		}

		/// <summary>
		/// 対象データの圧力名を取得します。
		/// </summary>
		/// <param name="item">対象加工方法データ</param>
		private static string GetTargetPressureName(FabricateDuctMethodItem item)
		{
			ValueList valueList = Application.ValueLists["FabricateDuctMethodTargetPressures"];
			if (valueList != null)
				return valueList.NameOfValue(item.Target.TargetPressure.ToString());
			return "";
		}

		/// <summary>
		/// 対象データの工法名を取得します。
		/// </summary>
		/// <param name="item">対象加工方法データ</param>
		private static string GetTargetMethodName(FabricateDuctMethodItem item)
		{
			ValueList valueList = Application.ValueLists["FabricateDuctMethodTargetMethods"];
			if (valueList != null)
				return valueList.NameOfValue(item.Target.TargetMethod.ToString());
			return "";
		}

		/// <summary>
		/// 対象データの厚さ16の有無名を取得します。
		/// </summary>
		/// <param name="item">対象加工方法データ</param>
		private static string GetTargetT16Name(FabricateDuctMethodItem item)
		{
			ValueList valueList = Application.ValueLists["FabricateDuctMethodTargetT16s"];
			if (valueList != null)
				return valueList.NameOfValue(item.Target.TargetT16.ToString());
			return "";
		}

		/// <summary>
		/// 出力データの厚さ自動計算名を取得します
		/// </summary>
		/// <param name="item">対象加工方法データ</param>
		private static string GetOutputThicknessAutoModeName(FabricateDuctMethodItem item)
		{
			ValueList valueList = Application.ValueLists["FabricateDuctMethodOutputThicknessAutoMode"];
			if (valueList != null)
				return valueList.NameOfValue(item.Output.OutputThicknessAutoMode.ToString());
			return "";
		}

		/// <summary>
		/// 出力データの継ぎ目名を取得します
		/// </summary>
		/// <param name="item">対象加工方法データ</param>
		private static string GetOutputSeamName(FabricateDuctMethodItem item)
		{
			ValueList valueList = Application.ValueLists["FabricateDuctMethodOutputSeams"];
			if (valueList != null)
				return valueList.NameOfValue(item.Output.OutputSeam.ToString());
			return "";
		}

		/// <summary>
		/// 出力データの補強リブ名を取得します。
		/// </summary>
		/// <param name="item">対象加工方法データ</param>
		private static string GetOutputReinforcingRibName(FabricateDuctMethodItem item)
		{
			ValueList valueList = Application.ValueLists["FabricateDuctMethodOutputReinforcingRibs"];
			if (valueList != null)
				return valueList.NameOfValue(item.Output.OutputReinforcingRib.ToString());
			return "";
		}

		/// <summary>
		/// 出力データのシール名を取得します
		/// </summary>
		/// <param name="item">対象加工方法データ</param>
		private static string GetOutputSealName(FabricateDuctMethodItem item)
		{
			ValueList valueList = Application.ValueLists["FabricateDuctMethodOutputSeals"];
			if (valueList != null)
				return valueList.NameOfValue(item.Output.OutputSeal.ToString());
			return "";
		}

		/// <summary>
		/// 出力データの水平補強名を取得します。
		/// </summary>
		/// <param name="item">対象加工方法データ</param>
		private static string GetOutputReinforcingHorizontalName(FabricateDuctMethodItem item)
		{
			// The horizontal and vertical reinforcement columns share the same value list, so both
			// map their values through identical display names.
			ValueList valueList = Application.ValueLists["BooleanFewOrNo2"];
			if (valueList != null)
				return valueList.NameOfValue(item.Output.OutputReinforcingHorizontal.ToString());
			return "";
		}

		/// <summary>
		/// 出力データの垂直補強名を取得します。
		/// </summary>
		/// <param name="item">対象加工方法データ</param>
		private static string GetOutputReinforcingVerticalName(FabricateDuctMethodItem item)
		{
			ValueList valueList = Application.ValueLists["BooleanFewOrNo2"];
			if (valueList != null)
				return valueList.NameOfValue(item.Output.OutputReinforcingVertical.ToString());
			return "";
		}
		#endregion

		#region ILocalSettingsPanel メンバ

		/// <summary>
		/// 設定データをインポートしながら、データコントロールにデータをセットします
		/// </summary>
		/// <param name="data">インポートする設定データ</param>
		public virtual void ImportSettings(LocalSettingsData data)
		{
			// Each import replaces the previous settings object with a new one, and it must be
			// loaded before SetData, which reads the set names and the current set name from it.
			FabricateDuctMethodSettings fabricateDuctMethodSettings = new FabricateDuctMethodSettings();
			this.fabricateDuctMethodSettings = fabricateDuctMethodSettings;
			fabricateDuctMethodSettings.Load(data.LocalSettings);
			SetData();
		}

		/// <summary>
		/// 設定データをエクスポートします。
		/// </summary>
		/// <param name="data">エクスポートする設定データ</param>
		/// <param name="status">設定データがホームフォルダのデータをベースにしているかどうか</param>
		public virtual void ExportSettings(LocalSettingsData data, LocalSettingsStatus status)
		{
			//データコントロールからデータを取得設定データに書き込みます
			this.fabricateDuctMethodSettings.Save(data.LocalSettings);
		}

		/// <summary>
		/// 設定データコントロールを更新します。
		/// </summary>
		/// <param name="dialog">設定ダイアログ</param>
		public virtual void UpdatePanel(ILocalSettingsDialog dialog)
		{
		}

		/// <summary>
		/// 設定ダイアログから伝えられるデーターを処理します。
		/// </summary>
		/// <param name="args">アクションのパラメータを含む引数オブジェクトです。</param>
		public virtual void OnActionMessage(LocalSettingsPanelActionMessageArgs args)
		{
		}

		#endregion

		#region イベントハンドラ

		/// <summary>
		/// 設定セットを追加するイベントです。
		/// </summary>
		/// <param name="sender">イベント発生元</param>
		/// <param name="e">イベントデータ</param>
		private void AddSetButton_ButtonClick(object sender, EventArgs e)
		{
			// The current combo box names are copied into a StringCollection and handed to the
			// name dialog together with an empty starting name.
			string name = null;
			StringCollection stringCollection = new StringCollection();
			foreach (string itemName in this.comboBox.Items)
			{
				stringCollection.Add(itemName);
			}
			name = null;
			// On OK a new empty set is appended to the end of both List and the combo box, keeping
			// their positions aligned; selecting it switches the grid to that empty set.
			if (NameInputDialog.Show("设置追加", "名称", "", stringCollection, ref name) == DialogResult.OK)
			{
				FabricateDuctMethodSet FabricateDuctMethodSet = new FabricateDuctMethodSet();
				FabricateDuctMethodSet.Name = name;
				this.fabricateDuctMethodSettings.List.Add(FabricateDuctMethodSet);
				this.comboBox.Items.Add(name);
				this.comboBox.SelectedIndex = this.comboBox.Items.IndexOf(name);
			}
		}

		/// <summary>
		/// 設定リスト横のドロップダウンボタンが押されたイベントです。
		/// </summary>
		/// <param name="sender">イベント発生元</param>
		/// <param name="e">イベントデータ</param>
		private void AddSetButton_DropDownButtonClick(object sender, EventArgs e)
		{
			// Copy and edit need at least one set, while sort and delete need at least two, so the
			// delete item can never remove the only remaining set. With one set, only copy and
			// edit are enabled.
			this.copySetToolStripMenuItem.Enabled = (this.comboBox.Items.Count > 0);
			this.editSetToolStripMenuItem.Enabled = (this.comboBox.Items.Count > 0);
			this.sortSetToolStripMenuItem.Enabled = (this.comboBox.Items.Count > 1);
			this.deleteSetToolStripMenuItem.Enabled = (this.comboBox.Items.Count > 1);
			// The menu opens directly below the split button, offset by the button's height.
			this.destSetContextMenuStrip.Show(this.addSetButton, 0, addSetButton.Height);
		}

		/// <summary>
		/// 設定セットのコピーの設定コンテキストメニュがクリックされた時の動作です。
		/// </summary>
		/// <param name="sender">イベント発生元</param>
		/// <param name="e">イベントデータ</param>
		private void CopySetToolStripMenuItem_Click(object sender, EventArgs e)
		{
			string name;
			StringCollection stringCollection = new StringCollection();
			foreach (string itemName in this.comboBox.Items)
			{
				stringCollection.Add(itemName);
			}

			// The suggested name is the current name, or failing that the current name with "(2)",
			// "(3)" and so on until it is unused; with sets "A" and "A(2)" and "A" selected, the
			// suggestion is "A(3)".
			string defaultName = "";
			int i = 2;
			name = this.comboBox.Value;
			if (stringCollection.Contains(name))
			{
				do
				{
					name = this.comboBox.Value + "(" + i.ToString() + ")";
					i++;
				}
				while (stringCollection.Contains(name));
			}

			defaultName = "";
			// The suggestion goes in as the dialog's starting text, and the name the user confirms
			// comes back through defaultName.
			if (NameInputDialog.Show("设置复制", "名称", name, stringCollection, ref defaultName) == DialogResult.OK)
			{
				// The copy comes from the current set's Clone and is inserted right after the
				// current entry in both List and the combo box; copying the set at index 1 puts
				// the copy at index 2 and then selects it.
				FabricateDuctMethodSet FabricateDuctMethodSet = this.fabricateDuctMethodSettings.GetCurrentSet().Clone();
				FabricateDuctMethodSet.Name = defaultName;
				int index = comboBox.Items.IndexOf(comboBox.Value) + 1;
				this.fabricateDuctMethodSettings.List.Insert(index, FabricateDuctMethodSet);
				this.comboBox.Items.Insert(index, defaultName);
				this.comboBox.SelectedIndex = index;
			}
		}

		/// <summary>
		/// 設定セットの編集設定コンテキストメニュがクリックされた時の動作です。
		/// </summary>
		/// <param name="sender">イベント発生元</param>
		/// <param name="e">イベントデータ</param>
		private void EditSetToolStripMenuItem_Click(object sender, EventArgs e)
		{
			string name;
			// The combo box position is used directly as the index into List, which relies on the
			// two staying in the same order.
			int index = this.comboBox.Items.IndexOf(this.comboBox.Value);
			StringCollection stringCollection = new StringCollection();
			foreach (string itemName in this.comboBox.Items)
			{
				stringCollection.Add(itemName);
			}
			name = this.comboBox.Value;
			// The set's own name is dropped from the collection, so it is not among the names
			// passed in as existing ones.
			stringCollection.Remove(name);

			string value = null;
			if (NameInputDialog.Show("设置编辑", "名称", name, stringCollection, ref value) == DialogResult.OK)
			{
				this.fabricateDuctMethodSettings.List[index].Name = value;
				// The combo entry is replaced by removing it and inserting the new name at the
				// same position, while List keeps its object and only the Name changes.
				this.comboBox.Items.RemoveAt(index);
				this.comboBox.Items.Insert(index, value);
				// If the selection already sits at index, assigning it again raises no change
				// event, so the handler is called directly to store the new name as CurrentSetName
				// and reload the grid.
				bool changed = (this.comboBox.SelectedIndex == index);
				this.comboBox.SelectedIndex = index;

				//以下のものを更新するためイベントを呼び出します
				if (changed) ComboBox_SelectedIndexChanged(null, EventArgs.Empty);
			}
		}

		/// <summary>
		/// 設定セットの削除設定コンテキストメニュがクリックされた時の動作です。
		/// </summary>
		/// <param name="sender">イベント発生元</param>
		/// <param name="e">イベントデータ</param>
		private void DeleteSetToolStripMenuItem_Click(object sender, EventArgs e)
		{
			// Nothing is removed unless the user answers Yes in the confirmation box.
			if (ValleLia.Application.MessageBox.Show(string.Format("是否删除“{0}”的设置？", comboBox.Value), "设置删除",
				MessageBoxButtons.YesNo, MessageBoxIcon.Asterisk, MessageBoxDefaultButton.Button1) == DialogResult.Yes)
			{
				string name = this.comboBox.Value;
				int index = this.comboBox.Items.IndexOf(name);
				// The set is removed at the same position from both List and the combo box,
				// keeping them aligned.
				this.fabricateDuctMethodSettings.List.RemoveAt(index);
				this.comboBox.Items.RemoveAt(index);
				// Deleting the last entry moves the selection back by one: with three sets,
				// deleting index 2 leaves two and selects index 1. The menu rule of at least two
				// sets keeps this index at zero or above.
				if (index >= comboBox.Items.Count) index = comboBox.Items.Count - 1;
				// As in the rename handler, an unchanged index raises no event, so the handler is
				// called by hand to switch the grid to the newly selected set.
				bool changed = (this.comboBox.SelectedIndex == index);
				this.comboBox.SelectedIndex = index;

				//以下のものを更新するためイベントを呼び出します
				if (changed) ComboBox_SelectedIndexChanged(null, EventArgs.Empty);
			}
		}

		/// <summary>
		/// 設定セットの並び替えの設定コンテキストメニュがクリックされた時の動作です。
		/// </summary>
		/// <param name="sender">イベント発生元</param>
		/// <param name="e">イベントデータ</param>
		private void SortSetToolStripMenuItem_Click(object sender, EventArgs e)
		{
			// The selected name is remembered so the same set can be selected again after the list
			// is rebuilt in its new order.
			string selectedName = comboBox.Value;

			List<object> list = new List<object>();
			foreach (string name in this.fabricateDuctMethodSettings.GetUsedNameList())
			{
				list.Add(name);
			}
			OptionSortSetNameDialog optionSortSetNameDialog = new OptionSortSetNameDialog();
			optionSortSetNameDialog.SetItems(list);
			if (ModalDialog.Show(optionSortSetNameDialog) == DialogResult.OK)
			{
				List<string> names = new List<string>();
				foreach (object item in optionSortSetNameDialog.GetItems())
				{
					names.Add((string)item);
				}

				// A clone of the old settings is used to look up each set by name while List is
				// cleared and refilled. Names that TryGetSet cannot find are skipped in both List
				// and the combo box, so the two stay aligned.
				FabricateDuctMethodSettings oldFabricateDuctMethodSettings = this.fabricateDuctMethodSettings.Clone();
				this.fabricateDuctMethodSettings.List.Clear();
				comboBox.Items.Clear();
				for (int i = 0; i < names.Count; i++)
				{
					FabricateDuctMethodSet FabricateDuctMethodSet = null;
					if (oldFabricateDuctMethodSettings.TryGetSet(names[i], ref FabricateDuctMethodSet))
					{
						this.fabricateDuctMethodSettings.List.Add(FabricateDuctMethodSet);
						this.comboBox.Items.Add(FabricateDuctMethodSet.Name);
					}
				}
			}

			// This runs even when the dialog is cancelled, and reselects the remembered set by
			// name in its new position.
			comboBox.SelectedIndex = comboBox.Items.IndexOf(selectedName);
		}

		/// <summary>
		/// 設定変更時の動作です。
		/// </summary>
		/// <param name="sender">イベント発生元</param>
		/// <param name="e">イベントデータ</param>
		private void ComboBox_SelectedIndexChanged(object sender, EventArgs e)
		{
			// CurrentSetName has to be set before SetDataGridView, because that method reads the
			// set through GetCurrentSet.
			this.fabricateDuctMethodSettings.CurrentSetName = this.comboBox.Value;

			this.SetDataGridView();
			// Button states depend on the rows just loaded, so they are refreshed after the
			// rebuild.
			this.SetButtonEnable();
		}

		/// <summary>
		/// 加工方法の追加ボタンをクリックした時の動作です
		/// </summary>
		/// <param name="sender">イベント発生元</param>
		/// <param name="e">イベントデータ</param>
		private void AddButton_ButtonClick(object sender, EventArgs e)
		{
			// The selected row, if any, decides where the new row goes, and its item is also used
			// to initialise the dialog.
			int rowIndex = -1;
			FabricateDuctMethodItem item = null;
			if (this.dataGridView.SelectedRows.Count > 0)
			{
				rowIndex = this.dataGridView.SelectedRows[0].Index;
				item = this.dataGridView.Rows[rowIndex].Tag as FabricateDuctMethodItem;
			}

			// The dialog gets a Clone of the current set and null as its second argument, and is
			// initialised from the selected item, which is null when nothing is selected.
			OptionFabricateDuctMethodAddDialog optionFabricateDuctMethodAddPanel = new OptionFabricateDuctMethodAddDialog(this.fabricateDuctMethodSettings.GetCurrentSet().Clone(), null);
			optionFabricateDuctMethodAddPanel.Initialize(item);

			if (ModalDialog.Show(optionFabricateDuctMethodAddPanel, "OptionFabricateDuctMethodAddDialog.DialogSize") == DialogResult.OK)
			{
				FabricateDuctMethodItem newItem = optionFabricateDuctMethodAddPanel.GetItem();

				int targetRowIndex;
				// A new row goes after the selected row; with no selection, or with the last row
				// selected, it goes at RowCount - 1, in front of the last row. With five rows,
				// selecting row 2 inserts at 3, while selecting row 4 or nothing inserts at 4 and
				// pushes the old last row down.
				if (rowIndex != -1 && rowIndex != this.dataGridView.RowCount - 1)
				{
					targetRowIndex = rowIndex + 1;
				}
				else
				{
					targetRowIndex = this.dataGridView.RowCount - 1;
				}
				object[] objs = new object[] {};
				// A blank row is inserted and then filled by SetRow, which also stores newItem in
				// its Tag; selecting it makes the button states follow the new row.
				this.dataGridView.Rows.Insert(targetRowIndex, objs);
				this.SetRow(targetRowIndex, newItem);
				this.dataGridView.Rows[targetRowIndex].Selected = true;
				// The current set is only updated after the grid holds the new row, because
				// UpdateCurrentSet copies its items from the grid.
				this.UpdateCurrentSet();
			}
		}

		/// <summary>
		/// 加工方法の編集ボタンをクリックした時の動作です
		/// </summary>
		/// <param name="sender">イベント発生元</param>
		/// <param name="e">イベントデータ</param>
		private void EditButton_ButtonClick(object sender, EventArgs e)
		{
			// Editing works on the selected row, which is why the double-click handler can reuse
			// this method.
			if (this.dataGridView.SelectedRows.Count > 0)
			{
				int rowIndex = this.dataGridView.SelectedRows[0].Index;
				if (rowIndex >= 0)
				{
					FabricateDuctMethodItem item = this.dataGridView.Rows[rowIndex].Tag as FabricateDuctMethodItem;

					// The dialog receives a Clone of the current set together with the row's own
					// item, and is initialised from that item.
					OptionFabricateDuctMethodAddDialog optionFabricateDuctMethodAddPanel = new OptionFabricateDuctMethodAddDialog(this.fabricateDuctMethodSettings.GetCurrentSet().Clone(), item);
					optionFabricateDuctMethodAddPanel.Initialize(item);

					if (ModalDialog.Show(optionFabricateDuctMethodAddPanel, "OptionFabricateDuctMethodAddDialog.DialogSize") == DialogResult.OK)
					{
						FabricateDuctMethodItem editItem = optionFabricateDuctMethodAddPanel.GetItem();

						// SetRow rewrites the cells and replaces the Tag with the edited item,
						// then the set is rebuilt from the grid.
						this.SetRow(rowIndex, editItem);
						this.UpdateCurrentSet();
					}
				}
			}
		}

		/// <summary>
		/// 加工方法の削除ボタンをクリックした時の動作です
		/// </summary>
		/// <param name="sender">イベント発生元</param>
		/// <param name="e">イベントデータ</param>
		private void DeleteButton_ButtonClick(object sender, EventArgs e)
		{
			if (this.dataGridView.SelectedRows.Count > 0)
			{
				int rowIndex = this.dataGridView.SelectedRows[0].Index;
				// A row is deleted only when it is not the last row and its item is not a default
				// target; otherwise this handler ignores the click, whatever the button state
				// shows.
				if (rowIndex >= 0 && rowIndex != this.dataGridView.RowCount - 1 && !(this.dataGridView.Rows[rowIndex].Tag as FabricateDuctMethodItem).IsDefaultTarget())
				{
					this.dataGridView.Rows.RemoveAt(rowIndex);

					// The buttons are recomputed for the selection the grid holds after the
					// removal, and then the current set is rebuilt from the remaining rows.
					this.SetButtonEnable();
					this.UpdateCurrentSet();
				}
			}
		}

		/// <summary>
		/// 加工方法の上移動ボタンをクリックした時の動作です
		/// </summary>
		/// <param name="sender">イベント発生元</param>
		/// <param name="e">イベントデータ</param>
		private void UpButton_Click(object sender, EventArgs e)
		{
			if (this.dataGridView.SelectedRows.Count > 0)
			{
				int rowIndex = this.dataGridView.SelectedRows[0].Index;
				// Row 0 has nothing above it, so it cannot move up.
				if (rowIndex > 0)
				{
					DataGridViewRow currentRow = this.dataGridView.Rows[rowIndex];
					DataGridViewRow upRow = this.dataGridView.Rows[rowIndex - 1];

					FabricateDuctMethodItem currentItem = currentRow.Tag as FabricateDuctMethodItem;
					FabricateDuctMethodItem upItem = upRow.Tag as FabricateDuctMethodItem;

					// The swap is refused when either row is a default target, matching the rule
					// SetButtonEnable uses for the button.
					if (!currentItem.IsDefaultTarget() && !upItem.IsDefaultTarget())
					{
						// The same DataGridViewRow object is removed and reinserted, so its Tag
						// and cell values travel with it. Moving C in A, B, C removes it to leave
						// A, B, then inserts it at 1 to give A, C, B.
						this.dataGridView.Rows.RemoveAt(rowIndex);
						this.dataGridView.Rows.Insert(rowIndex - 1, currentRow);
						this.dataGridView.Rows[rowIndex - 1].Selected = true;

						this.UpdateCurrentSet();
					}
				}
			}
		}

		/// <summary>
		/// 加工方法の下移動ボタンをクリックした時の動作です
		/// </summary>
		/// <param name="sender">イベント発生元</param>
		/// <param name="e">イベントデータ</param>
		private void DownButton_Click(object sender, EventArgs e)
		{
			if (this.dataGridView.SelectedRows.Count > 0)
			{
				int rowIndex = this.dataGridView.SelectedRows[0].Index;
				// The last row has nothing below it, so it cannot move down.
				if (rowIndex < this.dataGridView.Rows.Count - 1)
				{
					DataGridViewRow currentRow = this.dataGridView.Rows[rowIndex];
					DataGridViewRow downRow = this.dataGridView.Rows[rowIndex + 1];

					FabricateDuctMethodItem currentItem = currentRow.Tag as FabricateDuctMethodItem;
					FabricateDuctMethodItem downItem = downRow.Tag as FabricateDuctMethodItem;

					if (!currentItem.IsDefaultTarget() && !downItem.IsDefaultTarget())
					{
						this.dataGridView.Rows.RemoveAt(rowIndex);
						// After RemoveAt the following rows shift up by one, so inserting at
						// rowIndex + 1 places the row after its former neighbour: moving A in A,
						// B, C leaves B, C, then inserts at 1 to give B, A, C.
						this.dataGridView.Rows.Insert(rowIndex + 1, currentRow);
						this.dataGridView.Rows[rowIndex + 1].Selected = true;

						this.UpdateCurrentSet();
					}
				}
			}
		}

		/// <summary>
		/// 選択行が変更されたときの動作です。
		/// </summary>
		/// <param name="sender">イベント発生元</param>
		/// <param name="e">イベントデータ</param>
		private void DataGridView_SelectionChanged(object sender, EventArgs e)
		{
			// Button states are recomputed each time the selected row changes.
			this.SetButtonEnable();
		}

		/// <summary>
		/// 選択行のセルをダブルクリックしたときの動作です。
		/// </summary>
		/// <param name="sender">イベント発生元</param>
		/// <param name="e">イベントデータ</param>
		private void DataGridView_CellDoubleClick(object sender, DataGridViewCellEventArgs e)
		{
			// A RowIndex of -1 means the column header was double-clicked; any data row goes to
			// the edit handler, which works on the selected row.
			if (e.RowIndex >= 0)
			{
				this.EditButton_ButtonClick(sender, e);
			}
		}

		/// <summary>
		/// 行を移動するかどうか
		/// </summary>
		/// <param name="sender">イベント発生元</param>
		/// <param name="e">イベントデータ</param>
		private void DataGridView_RowsMove(object sender, DataGridViewRowsMoveEventArgs e)
		{
			// Only the first dragged row is checked; MultiSelect is false, so a single row is
			// dragged.
			int rowIndex = e.RowIndexes[0];
			int targetRowIndex = e.TargetRowIndex;

			// When the row is dragged downward the index is reduced by one before the check, so
			// dragging row 1 onto target 4 checks row 3.
			if (rowIndex < targetRowIndex)
			{
				targetRowIndex--;
			}

			// The drag is cancelled when the dragged row or the checked row holds a default
			// target, so default rows keep their positions.
			if ((this.dataGridView.Rows[rowIndex].Tag as FabricateDuctMethodItem).IsDefaultTarget() ||
				 (this.dataGridView.Rows[targetRowIndex].Tag as FabricateDuctMethodItem).IsDefaultTarget())
			{
				e.RowsMove = false;
			}
		}

		/// <summary>
		/// 行を移動しきった後の動作です。
		/// </summary>
		/// <param name="sender">イベント発生元</param>
		/// <param name="e">イベントデータ</param>
		private void DataGridView_RowsMoveInserted(object sender, DataGridViewRowsMoveInsertEventArgs e)
		{
			// After a completed drag the grid's new order is written back to the current set.
			this.UpdateCurrentSet();
		}

		#endregion

		#region フィールド
		private ValleLia.Forms.Controls.DataGridView dataGridView;
		private System.Windows.Forms.GroupBox groupBox1;
		private ValleLia.Forms.Controls.FlatButton deleteButton;
		private ValleLia.Forms.Controls.FlatButton editButton;
		private ValleLia.Forms.Controls.FlatButton addButton;
		private System.Windows.Forms.Panel panel1;
		private ValleLia.Forms.Controls.SplitFlatButton addSetButton;
		private ValleLia.Forms.Controls.ValueBox comboBox;
		private System.Windows.Forms.ContextMenuStrip destSetContextMenuStrip;
		private System.Windows.Forms.ToolStripMenuItem copySetToolStripMenuItem;
		private System.Windows.Forms.ToolStripMenuItem editSetToolStripMenuItem;
		private System.Windows.Forms.ToolStripMenuItem sortSetToolStripMenuItem;
		private System.Windows.Forms.ToolStripMenuItem deleteSetToolStripMenuItem;
		private FlatButton downButton;
		private FlatButton upButton;
		private HelpIcon helpIconType;
		private DataGridViewTextBoxColumn Column1;
		private DataGridViewTextBoxColumn Column2;
		private DataGridViewTextBoxColumn Column3;
		private DataGridViewTextBoxColumn Column4;
		private DataGridViewTextBoxColumn Column5;
		private DataGridViewTextBoxColumn Column6;
		private DataGridViewTextBoxColumn Column7;
		private DataGridViewTextBoxColumn Column8;
		private DataGridViewTextBoxColumn Column10;
		private DataGridViewTextBoxColumn Column11;
		private DataGridViewTextBoxColumn Column12;
		private DataGridViewTextBoxColumn Column13;
		private DataGridViewTextBoxColumn Column14;

		/// <summary>
		/// Stays null until ImportSettings runs, and every data method and handler dereferences it,
		/// so ImportSettings must run before the panel is used or exported.
		/// </summary>
		private FabricateDuctMethodSettings fabricateDuctMethodSettings = null;
        
        /// <summary> 
        /// 必要なデザイナ変数です。
        /// </summary>
        private System.ComponentModel.IContainer components = null;
		#endregion
	}
}
