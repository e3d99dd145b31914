/*
 * Lets the user pick one automatic connection setting from a combo box, shows a subset name
 * derived from that choice in a text box, and opens a dialog to edit the whole list.
 * AcquireParameters fills the combo from the settings collection given to the constructor, and
 * CommandAcquireParameters and CommandUpdateParameters restore and store the selection and subset
 * name through a SettingsProvider. Changing the selection rewrites the text box and raises
 * List_IndexChanged for other listeners. The edit button hands the dialog a clone of the
 * collection and, on OK, copies the result back into the same collection instance, saves it and
 * rebuilds the combo.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

using static ValleLia.Application;
using ValleLia.Primitives;
using ValleLia.Tools;
using ValleLia.Forms;
using ValleLia.Forms.Controls;
using AutomaticConnectionData = ValleLia.Tools.AutomaticConnectionRefrigerantOrDrainSetting;

namespace ValleLia.Commands.Facility
{
	/// <summary>
	/// Description of MachineToMachineRouteCreatePanel.
	/// </summary>
	public class MachineToMachineRouteCreatePanel : UserControl, ICommandChildPanel
	{
		#region System variables
		private Container components;
		private FlatButton buttonEdit;
		private FlatComboBox buttonList;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.TextBox partsSubSetNameTextBox;
		#endregion // System variables

		/// <summary>
		/// 配管選択パネルを設定するオブジェクト取得 
		/// </summary>
		private AutomaticConnectionSettings automaticConnectionSettings;

		/// <summary>
		/// 初期化 
		/// </summary>
		public MachineToMachineRouteCreatePanel(AutomaticConnectionSettings settings) : base()
		{
			// If anything during setup throws, the control is disposed before the exception is
			// rethrown, so partly built child controls are released.
			try
			{
				InitializeComponent();
				DpiHelper.SetupDefaultFont(this);

				Text = "设置";

				// 配管選択パネルを設定するオブジェクト取得 
				this.automaticConnectionSettings = settings;
			}
			catch
			{
				Dispose(true);
				throw;
			}
		}
		

		#region System variables, methods

		/// <summary>
		/// 使用されているリソースに後処理を実行します。
		/// </summary>
		private void ReleaseComponents()
		{
			if(components != null)
			{
				components.Dispose();
			}
		}

		/// <summary>
		/// 使用されているリソースを解放します。
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			// When disposing, base disposal runs in a finally block, so it still happens if
			// releasing the components throws; the finalizer path only calls the base.
			if (disposing)
			{
				try
				{
					ReleaseComponents();
				}
				finally
				{
					base.Dispose(true);
				}
			}
			else
			{
				base.Dispose(false);
			}
		}

		#region Designer 生成コード

		/// <summary>
		/// デザイナ サポートに必要なメソッドです。
		/// このメソッドの内容をコード エディタで修正しないでください。
		/// </summary>
		private void InitializeComponent()
		{
System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(MachineToMachineRouteCreatePanel));
this.buttonEdit = new ValleLia.Forms.Controls.FlatButton();
this.buttonList = new ValleLia.Forms.Controls.FlatComboBox();
this.label1 = new System.Windows.Forms.Label();
this.partsSubSetNameTextBox = new System.Windows.Forms.TextBox();
this.SuspendLayout();
//
// buttonEdit
//
resources.ApplyResources(this.buttonEdit, "buttonEdit");
this.buttonEdit.FlatStyle = false;
this.buttonEdit.Name = "buttonEdit";
this.buttonEdit.TextHorizontalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.Center;
this.buttonEdit.TextVerticalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.Center;
this.buttonEdit.ButtonClick += new System.EventHandler(this.buttonEdit_Click);
//
// buttonList
//
resources.ApplyResources(this.buttonList, "buttonList");
this.buttonList.DropDownStyle = ValleLia.Forms.Controls.FlatComboBox.DropDownStyleFlags.List;
this.buttonList.FlatStyle = false;
this.buttonList.ItemImageKeyArray = new string[0];
this.buttonList.ItemWidth = 220;
this.buttonList.Name = "buttonList";
this.buttonList.SelectedChanged += new System.EventHandler(this.buttonList_SelectedChanged);
//
// label1
//
resources.ApplyResources(this.label1, "label1");
this.label1.Name = "label1";
//
// partsSubSetNameTextBox
//
resources.ApplyResources(this.partsSubSetNameTextBox, "partsSubSetNameTextBox");
this.partsSubSetNameTextBox.Name = "partsSubSetNameTextBox";
//
// MachineToMachineRouteCreatePanel
//
resources.ApplyResources(this, "$this");
this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
this.Controls.Add(this.partsSubSetNameTextBox);
this.Controls.Add(this.label1);
this.Controls.Add(this.buttonList);
this.Controls.Add(this.buttonEdit);
this.Name = "MachineToMachineRouteCreatePanel";
this.ResumeLayout(false);
this.PerformLayout();
}

		#endregion  // Designer 生成コード

		/// <summary>
		/// 選択肢のインデックス 
		/// </summary>
		public int SelectIndex
		{
			get
			{
				// ListInit adds one combo item per setting in collection order, so this index is
				// used directly as an index into automaticConnectionSettings too.
				return this.buttonList.Selected;
			}
			set
			{
				this.buttonList.Selected = value;
			}
		}

		/// <summary>
		/// サブセット名 
		/// </summary>
		public string SubSetName
		{
			get
			{
				return this.partsSubSetNameTextBox.Text;
			}
			set
			{
				this.partsSubSetNameTextBox.Text = value;
			}
		}

		#region イベント処理 
		/// <summary>
		/// A private backing event; the public List_IndexChanged accessors only forward
		/// subscriptions to it.
		/// </summary>
		private event EventHandler LIST_INDEX_CHANGED;
		/// <summary>リストボックス選択変更通知 </summary>
		public event EventHandler List_IndexChanged
		{
			add    { this.LIST_INDEX_CHANGED += value; }
			remove { this.LIST_INDEX_CHANGED -= value; }
		}

		/// <summary>リストボックス選択変更通知発行 </summary>
		protected void raise_List_IndexChanged(object sender, EventArgs e)
		{
			// With no subscribers the delegate is null and nothing is raised.
			if (this.LIST_INDEX_CHANGED != null) this.LIST_INDEX_CHANGED(sender, e);
		}
		#endregion // イベント処理 

		#endregion // System variables, methods

		#region ICommand interface methods implements

		/// <summary>パラメータ取得 </summary>
		public virtual void AcquireParameters()
		{
			// リストボックス初期化 
			this.ListInit();
		}

		/// <summary>パラメータ設定 </summary>
		public virtual void UpdateParameters()
		{
		}

		#endregion // ICommand interface methods implements

		#region  Event Handlers

		/// <summary>リストボックス初期化 </summary>
		private void ListInit()
		{
			// コンボボックス初期化 
			this.buttonList.Items.Clear();

			// Each item's text is the setting name, a CRLF and its comment: name "A" with comment
			// "B" gives "A\r\nB".
			for (int i = 0; i < this.automaticConnectionSettings.Count; i++)
			{
				AutomaticConnectionData ACdata = this.automaticConnectionSettings[i] as AutomaticConnectionData;
				// 名称とディスクリプション設定
				this.buttonList.Items.Add(ACdata.SettingName + "\r\n" + ACdata.Comment);
			}

			// リストにデータなし(Count == 0)の場合は設定ボタンのみ使用可能とする
			if (this.buttonList.Items.Count == 0)
			{	// リスト使用不可
				// With no settings only the combo is disabled; the edit button stays usable so
				// settings can be added.
				this.buttonList.Enabled = false;
			}
			else
			{	// リスト使用可能
				this.buttonList.Enabled = true;
			}
		}

		/// <summary>対象物のサブセット名取得 </summary>
		private string GetSubSetName()
		{
			// Refrigerant-purpose settings give a fixed label, other settings give their material
			// name, and a null entry gives an empty string.
			if (this.automaticConnectionSettings[SelectIndex] != null)
			{
				bool isRefrigerant = (this.automaticConnectionSettings[SelectIndex] as AutomaticConnectionData)?.IsRefrigerantPurpose == true;
				if (isRefrigerant)
				{
					return "自动（接口材质）";
				}
				else
				{
					return (this.automaticConnectionSettings[SelectIndex] as AutomaticConnectionData)?.MaterialName;
				}
			}
			else
			{
				return "";
			}
		}

		/// <summary>コマンド パラメータ取得 </summary>
		public void CommandAcquireParameters(SettingsProvider parameters)
		{
			// A missing key gives -1. The fallback subset name is computed from the selection just
			// restored, so that assignment has to come first.
			this.SelectIndex = parameters.GetInt32("CmdPanel.Facility.MachineToMachineRouteCreatePanel.SelectIndex", -1);
			this.SubSetName  = parameters.GetString("CmdPanel.Facility.MachineToMachineRouteCreatePanel.SubSetName", this.GetSubSetName());
		}

		/// <summary>コマンド パラメータ保存 </summary>
		public void CommandUpdateParameters(SettingsProvider parameters)
		{
			// These keys match the ones read in CommandAcquireParameters.
			parameters.set_Int32 ("CmdPanel.Facility.MachineToMachineRouteCreatePanel.SelectIndex", SelectIndex       );
			parameters.set_String("CmdPanel.Facility.MachineToMachineRouteCreatePanel.SubSetName", this.SubSetName    );
		}

		private void buttonEdit_Click(object sender, System.EventArgs e)
		{
			// The layer, purpose and parts-subset data files are read fresh on each click to build
			// the dialog.
			LayerCreateItems lineCreateItems = new ValleLia.Tools.LayerCreateItems();
			lineCreateItems.Load(Directories.LocalDataFiles + "LayerInfos.dat");
			// 用途データ読込 
			PurposeInfos purposeInfos = new ValleLia.Tools.PurposeInfos();
			purposeInfos.Load(Directories.LocalDataFiles + "PurposeInfos.dat");
			// パーツサブセットデータ読込 
			PartsSubSetCreateItem partsSubSetCreate = new ValleLia.Tools.PartsSubSetCreateItem();
			partsSubSetCreate.Load(Directories.LocalDataFiles + "PartsSubSetInfos.dat");

			AutomaticConnectionSettingDlg settingDlg = new AutomaticConnectionSettingDlg(lineCreateItems, purposeInfos, partsSubSetCreate.PartsSubSetInfos, partsSubSetCreate.PartsSubSetOrder);
			// The dialog edits a clone, so cancelling leaves the panel's collection unchanged.
			settingDlg.AutomaticConnectionSettings = this.automaticConnectionSettings.Clone();
			settingDlg.SelectIndex = this.SelectIndex;

			// ダイアログサイズを復元
			Parameters.GetWindowSize("Cmd.Facility.MachineToMachineRouteCreatePanel.Size", settingDlg);

			if (ModalDialog.Show(settingDlg) == DialogResult.OK)
			{
				// The collection is cleared and refilled in place, so any other holder of the
				// object passed to the constructor sees the edited list.
				this.automaticConnectionSettings.Clear();
				this.automaticConnectionSettings.AddRange(settingDlg.AutomaticConnectionSettings);
				automaticConnectionSettings.Save(Directories.LocalDataFiles + "AutomaticConnectionSettings.dat");

				ListInit();

				// 追加に備え
				if (automaticConnectionSettings.Count <= settingDlg.SelectIndex)
				{
					// Clamps the selection to the last item: with 3 settings and index 5 it
					// becomes 2; with none it becomes -1.
					settingDlg.SelectIndex = automaticConnectionSettings.Count - 1;
				}
				this.SelectIndex = settingDlg.SelectIndex;

				// Called directly so the text box is refreshed and List_IndexChanged is raised
				// after the list is rebuilt.
				buttonList_SelectedChanged(null, null);
			}

			// ダイアログサイズを保存
			Parameters.SetWindowSize("Cmd.Facility.MachineToMachineRouteCreatePanel.Size", settingDlg);
		}

		private void buttonList_SelectedChanged(object sender, EventArgs e)
		{
			// The text box is overwritten with the derived name on every selection change,
			// replacing anything the user typed.
			this.partsSubSetNameTextBox.Text = this.GetSubSetName();

			// 他の画面使用設定
			raise_List_IndexChanged(null, null);
		}

		#endregion //  Event Handlers
	}
}
