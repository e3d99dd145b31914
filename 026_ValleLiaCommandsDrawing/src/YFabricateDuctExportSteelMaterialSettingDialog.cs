/*
 * Shows a small dialog for editing four sheet-material names, one text box per material, each with
 * a drop-down button that offers earlier entries. The constructor only stores the settings it is
 * given. OnShown copies those settings into the text boxes. OnClosed saves each box's current text
 * to its history list, writes the four values back into the stored settings and then raises
 * DialogClosed. Each history button opens a DropDownFormPinList under that field's history key,
 * and a non-empty pick from that list replaces the field's text.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;

using static ValleLia.Application;
using ValleLia.Drawing;
using ValleLia.Forms;
using ValleLia.Forms.Controls;
using ValleLia.Tools;
using Message = System.Windows.Forms.Message;

namespace ValleLia.Commands.Drawing
{
	/// <summary>
	/// 材質名と板圧出力設定ダイアログ
	/// </summary>
	public class YFabricateDuctExportSteelMaterialSettingDialog : Form
	{
		///  <summary>
		/// 亜鉛メッキ鋼板
		/// </summary>
		public string SteelMaterial_GalvanizedIron {
			// Reads the text box directly, so before OnShown runs this returns the box's designer
			// value, not the value from the settings.
			get {
				string material = galvanizedIronTextBox.Value;
				return material;
			}
			// Writes straight into the text box, so a value set before the dialog is shown is
			// overwritten when OnShown loads the settings.
			set {
				galvanizedIronTextBox.Value = value;
			}
		}

		/// <summary>
		/// ステンレス
		/// </summary>
		public string SteelMaterial_StainlessSteel {
			// Like the other material properties, the text box is the only store for this value
			// while the dialog is open.
			get {
				string material = stainlessSteelTextBox.Value;
				return material;
			}
			set {
				stainlessSteelTextBox.Value = value;
			}
		}

		/// <summary>
		/// ガルバリウム鋼板材質名
		/// </summary>
		public string SteelMaterial_GalvalumeSteel {
			get {
				string material = galvalumeSteelTextbox.Value;
				return material;
			}
			set {
				galvalumeSteelTextbox.Value = value;
			}
		}

		/// <summary>
		/// 硬質塩化ビニル材質材名
		/// </summary>
		public string SteelMaterial_PVCLiningSteel {
			get {
				string material = pvcLiningSteelTextbox.Value;
				return material;
			}
			set {
				pvcLiningSteelTextbox.Value = value;
			}
		}

		/// <summary>
		/// ダイアログを放棄した
		/// </summary>
		public event EventHandler DialogClosed;

		/// <summary>
		/// One history key per material field. AddHistory saves under a key, and the matching
		/// drop-down reads the same key, so renaming one string makes that drop-down no longer show
		/// the entries that were saved.
		/// </summary>
		private const string historySteelMaterialGalvanizedIronKey = "FabricateDuctExportSteelMaterialSettingDialog.GalvanizedIron.History";
		private const string historySteelMaterialStainlessSteelKey = "FabricateDuctExportSteelMaterialSettingDialog.StainlessSteel.History";
		private const string historySteelMaterialGalvalumeSteelKey = "FabricateDuctExportSteelMaterialSettingDialog.GalvalumeSteel.History";
		private const string historySteelMaterialPVCLiningSteelKey = "FabricateDuctExportSteelMaterialSettingDialog.PVCLiningSteel.History";
		/// <summary>
		/// Settings passed to the constructor. They supply the initial text in OnShown and receive
		/// the edited text in OnClosed.
		/// </summary>
		private FabricateDuctExportSettings.OutputSteelMaterialSettings steelMaterialSettings;

		private System.Windows.Forms.GroupBox groupBox2;
		private ValleLia.Forms.Controls.HelpIcon helpIcon;
		/// <summary>
		/// Material text boxes, read and written only through the four SteelMaterial_ properties.
		/// </summary>
		private ValleLia.Forms.Controls.ValueBox galvanizedIronTextBox;
		private ValleLia.Forms.Controls.ValueBox stainlessSteelTextBox;
		private ValleLia.Forms.Controls.ValueBox pvcLiningSteelTextbox;
		private ValleLia.Forms.Controls.ValueBox galvalumeSteelTextbox;
		/// <summary>
		/// History buttons. Each is wired in InitializeComponent to its own click handler and is
		/// also used to position the list it opens.
		/// </summary>
		private ValleLia.Forms.Controls.FlatButton dropDownButtonHistoryPVCLiningSteel;
		private ValleLia.Forms.Controls.FlatButton dropDownButtonHistoryGalvalumeSteel;
		private ValleLia.Forms.Controls.FlatButton dropDownButtonHistoryStainlessSteel;
		private ValleLia.Forms.Controls.FlatButton dropDownButtonHistoryGalvanizedIron;

		/// <summary>
		/// 必要なデザイナ変数です。
		/// </summary>
		private System.ComponentModel.Container components = null;

		/// <summary>
		/// コンストラクタ
		/// </summary>
		/// <param name="settings"></param>
		public YFabricateDuctExportSteelMaterialSettingDialog(FabricateDuctExportSettings.OutputSteelMaterialSettings settings)
		{
			//
			// Windows フォーム デザイナ サポートに必要です。
			//
			InitializeComponent();
			// Runs after InitializeComponent so that the controls it adjusts already exist.
			DpiHelper.SetupDefaultFont(this);

			// 設定値の受け取り。
			this.steelMaterialSettings = settings;
		}

		#region Windows フォーム デザイナで生成されたコード

		/// <summary>
		/// デザイナ サポートに必要なメソッドです。
		/// このメソッドの内容を
		/// コード エディタで変更しないでください。
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(YFabricateDuctExportSteelMaterialSettingDialog));
			this.groupBox2 = new System.Windows.Forms.GroupBox();
			this.dropDownButtonHistoryPVCLiningSteel = new ValleLia.Forms.Controls.FlatButton();
			this.dropDownButtonHistoryGalvalumeSteel = new ValleLia.Forms.Controls.FlatButton();
			this.dropDownButtonHistoryStainlessSteel = new ValleLia.Forms.Controls.FlatButton();
			this.dropDownButtonHistoryGalvanizedIron = new ValleLia.Forms.Controls.FlatButton();
			this.pvcLiningSteelTextbox = new ValleLia.Forms.Controls.ValueBox();
			this.galvalumeSteelTextbox = new ValleLia.Forms.Controls.ValueBox();
			this.stainlessSteelTextBox = new ValleLia.Forms.Controls.ValueBox();
			this.galvanizedIronTextBox = new ValleLia.Forms.Controls.ValueBox();
			this.helpIcon = new ValleLia.Forms.Controls.HelpIcon();
			this.groupBox2.SuspendLayout();
			this.SuspendLayout();
			//
			// groupBox2
			//
			resources.ApplyResources(this.groupBox2, "groupBox2");
			this.groupBox2.Controls.Add(this.dropDownButtonHistoryPVCLiningSteel);
			this.groupBox2.Controls.Add(this.dropDownButtonHistoryGalvalumeSteel);
			this.groupBox2.Controls.Add(this.dropDownButtonHistoryStainlessSteel);
			this.groupBox2.Controls.Add(this.dropDownButtonHistoryGalvanizedIron);
			this.groupBox2.Controls.Add(this.pvcLiningSteelTextbox);
			this.groupBox2.Controls.Add(this.galvalumeSteelTextbox);
			this.groupBox2.Controls.Add(this.stainlessSteelTextBox);
			this.groupBox2.Controls.Add(this.galvanizedIronTextBox);
			this.groupBox2.Controls.Add(this.helpIcon);
			this.groupBox2.Name = "groupBox2";
			this.groupBox2.TabStop = false;
			//
			// dropDownButtonHistoryPVCLiningSteel
			//
			resources.ApplyResources(this.dropDownButtonHistoryPVCLiningSteel, "dropDownButtonHistoryPVCLiningSteel");
			this.dropDownButtonHistoryPVCLiningSteel.DropDownButton = true;
			this.dropDownButtonHistoryPVCLiningSteel.FlatStyle = false;
			this.dropDownButtonHistoryPVCLiningSteel.Name = "dropDownButtonHistoryPVCLiningSteel";
			this.dropDownButtonHistoryPVCLiningSteel.ShowText = false;
			this.dropDownButtonHistoryPVCLiningSteel.ButtonClick += new System.EventHandler(this.DropDownButtonHistoryPVCLiningSteel_ButtonClick);
			//
			// dropDownButtonHistoryGalvalumeSteel
			//
			resources.ApplyResources(this.dropDownButtonHistoryGalvalumeSteel, "dropDownButtonHistoryGalvalumeSteel");
			this.dropDownButtonHistoryGalvalumeSteel.DropDownButton = true;
			this.dropDownButtonHistoryGalvalumeSteel.FlatStyle = false;
			this.dropDownButtonHistoryGalvalumeSteel.Name = "dropDownButtonHistoryGalvalumeSteel";
			this.dropDownButtonHistoryGalvalumeSteel.ShowText = false;
			this.dropDownButtonHistoryGalvalumeSteel.ButtonClick += new System.EventHandler(this.DropDownButtonHistoryGalvalumeSteel_ButtonClick);
			//
			// dropDownButtonHistoryStainlessSteel
			//
			resources.ApplyResources(this.dropDownButtonHistoryStainlessSteel, "dropDownButtonHistoryStainlessSteel");
			this.dropDownButtonHistoryStainlessSteel.DropDownButton = true;
			this.dropDownButtonHistoryStainlessSteel.FlatStyle = false;
			this.dropDownButtonHistoryStainlessSteel.Name = "dropDownButtonHistoryStainlessSteel";
			this.dropDownButtonHistoryStainlessSteel.ShowText = false;
			this.dropDownButtonHistoryStainlessSteel.ButtonClick += new System.EventHandler(this.DropDownButtonHistoryStainlessSteel_ButtonClick);
			//
			// dropDownButtonHistoryGalvanizedIron
			//
			resources.ApplyResources(this.dropDownButtonHistoryGalvanizedIron, "dropDownButtonHistoryGalvanizedIron");
			this.dropDownButtonHistoryGalvanizedIron.DropDownButton = true;
			this.dropDownButtonHistoryGalvanizedIron.FlatStyle = false;
			this.dropDownButtonHistoryGalvanizedIron.Name = "dropDownButtonHistoryGalvanizedIron";
			this.dropDownButtonHistoryGalvanizedIron.ShowText = false;
			this.dropDownButtonHistoryGalvanizedIron.ButtonClick += new System.EventHandler(this.DropDownButtonHistoryGalvanizedIron_ButtonClick);
			//
			// pvcLiningSteelTextbox
			//
			resources.ApplyResources(this.pvcLiningSteelTextbox, "pvcLiningSteelTextbox");
			this.pvcLiningSteelTextbox.Name = "pvcLiningSteelTextbox";
			this.pvcLiningSteelTextbox.TitleAlwaysEnabled = true;
			//
			// galvalumeSteelTextbox
			//
			resources.ApplyResources(this.galvalumeSteelTextbox, "galvalumeSteelTextbox");
			this.galvalumeSteelTextbox.Name = "galvalumeSteelTextbox";
			this.galvalumeSteelTextbox.TitleAlwaysEnabled = true;
			//
			// stainlessSteelTextBox
			//
			resources.ApplyResources(this.stainlessSteelTextBox, "stainlessSteelTextBox");
			this.stainlessSteelTextBox.Name = "stainlessSteelTextBox";
			this.stainlessSteelTextBox.TitleAlwaysEnabled = true;
			//
			// galvanizedIronTextBox
			//
			resources.ApplyResources(this.galvanizedIronTextBox, "galvanizedIronTextBox");
			this.galvanizedIronTextBox.Name = "galvanizedIronTextBox";
			this.galvanizedIronTextBox.TitleAlwaysEnabled = true;
			//
			// helpIcon
			//
			resources.ApplyResources(this.helpIcon, "helpIcon");
			this.helpIcon.Name = "helpIcon";
			this.helpIcon.PageName = "FabricateDuctExportSteelMaterialSettingDialog";
			//
			// YFabricateDuctExportSteelMaterialSettingDialog
			//
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			this.ControlBox = false;
			this.Controls.Add(this.groupBox2);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "YFabricateDuctExportSteelMaterialSettingDialog";
			this.ShowIcon = false;
			this.ShowInTaskbar = false;
			this.groupBox2.ResumeLayout(false);
			this.ResumeLayout(false);
		}
		#endregion

		/// <summary>
		/// 使用されているリソースに後処理を実行します。
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			// Components are released only on an explicit Dispose; the base call runs in both
			// cases.
			if (disposing) {
				if (components != null) {
					components.Dispose();
				}
			}
			base.Dispose(disposing);
		}

		//////////////////////////////////////////////////////

		protected override void OnShown(EventArgs e)
		{
			// Base runs first so the Shown event fires before the fields are filled.
			base.OnShown(e);

			// Registers the dialog with FormManager; OnClosed undoes this with FormManager.Remove.
			FormManager.AddDropDown(this);

			// 各パラメータの初期値を渡す。
			SteelMaterial_GalvanizedIron = this.steelMaterialSettings.SteelMaterial_GalvanizedIron;
			// Loading here, not in the constructor, means the settings are read when the dialog
			// appears rather than when it is built.
			SteelMaterial_StainlessSteel = this.steelMaterialSettings.SteelMaterial_StainlessSteel;
			SteelMaterial_GalvalumeSteel = this.steelMaterialSettings.SteelMaterial_GalvalumeSteel;
			SteelMaterial_PVCLiningSteel = this.steelMaterialSettings.SteelMaterial_PVCLiningSteel;
		}

		/// <summary>
		/// Runs however the dialog closes, including by Escape, so edits are always saved; there is
		/// no cancel path in this code.
		/// </summary>
		protected override void OnClosed(EventArgs e)
		{
			base.OnClosed(e);

			// Unregisters the dialog, balancing the AddDropDown call in OnShown.
			FormManager.Remove(this);

			// 履歴に追加する。
			AddHistory();

			// 各パラメータの入力値を保存する。
			this.steelMaterialSettings.SteelMaterial_GalvanizedIron = SteelMaterial_GalvanizedIron;
			// Written back after AddHistory. Both read the text boxes, so the history and the
			// settings receive the same four strings.
			this.steelMaterialSettings.SteelMaterial_StainlessSteel = SteelMaterial_StainlessSteel;
			this.steelMaterialSettings.SteelMaterial_GalvalumeSteel = SteelMaterial_GalvalumeSteel;
			this.steelMaterialSettings.SteelMaterial_PVCLiningSteel = SteelMaterial_PVCLiningSteel;

			// Raised last so that handlers already see the updated settings. The event arguments
			// are passed as null.
			if (DialogClosed != null) {
				DialogClosed(this, null);
			}
		}

		/// <summary>
		/// Escapeで閉じる。
		/// </summary>
		/// <param name="msg"></param>
		/// <param name="keyData"></param>
		/// <returns></returns>
		protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
		{
			// With ControlBox set to false there is no title-bar close button, so Escape is the
			// key that closes the dialog.
			switch (keyData) {
				case Keys.Escape:
					Close();
					// Returning true marks the key as handled so it is not passed on after the
					// form closes.
					return true;

				default:
					// Every key other than Escape keeps its normal handling.
					return base.ProcessCmdKey(ref msg, keyData);
			}
		}

		/// <summary>
		/// 履歴に追加する。
		/// </summary>
		private void AddHistory()
		{
			// Records each field's current text, even if unchanged, under its history key. The
			// list that drop-down opens is then built from what was recorded here.
			DropDownFormPinList.AddParameter(historySteelMaterialGalvanizedIronKey, SteelMaterial_GalvanizedIron);
			DropDownFormPinList.AddParameter(historySteelMaterialStainlessSteelKey, SteelMaterial_StainlessSteel);
			DropDownFormPinList.AddParameter(historySteelMaterialGalvalumeSteelKey, SteelMaterial_GalvalumeSteel);
			DropDownFormPinList.AddParameter(historySteelMaterialPVCLiningSteelKey, SteelMaterial_PVCLiningSteel);
		}

		/// <summary>
		/// 「亜鉛メッキ鋼板」のドロップダウンからテキストを選択する。
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		void DropDownButtonHistoryGalvanizedIron_ButtonClick(object sender, EventArgs e)
		{
			// ピン止めフォームの表示
			DropDownFormPinList form = new DropDownFormPinList(historySteelMaterialGalvanizedIronKey, null);

			// コントロールの座標でフォームの座標を決める。
			form.SetBounds(dropDownButtonHistoryGalvanizedIron, true);

			// イベント設定
			form.Closed += new DropDownFormPinList.TextHistoryCloseEventHandler(DropDownButtonHistoryGalvanizedIronClosed);

			// ダイアログ表示
			form.Show(this);
		}

		/// <summary>
		/// 「亜鉛メッキ鋼板」のドロップダウンを閉じた。
		/// </summary>
		/// <param name="text"></param>
		/// <param name="checkes"></param>
		void DropDownButtonHistoryGalvanizedIronClosed(string text, List<bool> checkes)
		{
			// A null or empty result, for example when the list closes with nothing picked, leaves
			// the field as it was. The checkbox states are ignored.
			if (!String.IsNullOrEmpty(text)) {
				SteelMaterial_GalvanizedIron = text;
			}
		}

		/// <summary>
		/// 「ステンレス鋼板」のドロップダウンからテキストを選択する。
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		void DropDownButtonHistoryStainlessSteel_ButtonClick(object sender, EventArgs e)
		{
			// ピン止めフォームの表示
			DropDownFormPinList form = new DropDownFormPinList(historySteelMaterialStainlessSteelKey, null);

			// コントロールの座標でフォームの座標を決める。
			form.SetBounds(dropDownButtonHistoryStainlessSteel, true);

			// イベント設定
			form.Closed += new DropDownFormPinList.TextHistoryCloseEventHandler(DropDownButtonHistoryStainlessSteelClosed);

			// ダイアログ表示
			form.Show(this);
		}

		/// <summary>
		/// 「ステンレス鋼板」のドロップダウンを閉じた。
		/// </summary>
		/// <param name="text"></param>
		/// <param name="checkes"></param>
		void DropDownButtonHistoryStainlessSteelClosed(string text, List<bool> checkes)
		{
			// Same rule for stainless steel: only a non-empty pick replaces the text.
			if (!String.IsNullOrEmpty(text)) {
				SteelMaterial_StainlessSteel = text;
			}
		}

		/// <summary>
		/// 「ガルバリウム鋼板」のドロップダウンからテキストを選択する。
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		void DropDownButtonHistoryGalvalumeSteel_ButtonClick(object sender, EventArgs e)
		{
			// ピン止めフォームの表示
			DropDownFormPinList form = new DropDownFormPinList(historySteelMaterialGalvalumeSteelKey, null);

			// コントロールの座標でフォームの座標を決める。
			form.SetBounds(dropDownButtonHistoryGalvalumeSteel, true);

			// イベント設定
			form.Closed += new DropDownFormPinList.TextHistoryCloseEventHandler(DropDownButtonHistoryGalvalumeSteelClosed);

			// ダイアログ表示
			form.Show(this);
		}

		/// <summary>
		/// 「ガルバリウム鋼板」のドロップダウンを閉じた。
		/// </summary>
		/// <param name="text"></param>
		/// <param name="checkes"></param>
		void DropDownButtonHistoryGalvalumeSteelClosed(string text, List<bool> checkes)
		{
			// Same rule for galvalume steel: only a non-empty pick replaces the text.
			if (!String.IsNullOrEmpty(text)) {
				SteelMaterial_GalvalumeSteel = text;
			}
		}

		/// <summary>
		/// 「硬質塩化ビニル」のドロップダウンからテキストを選択する。
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		void DropDownButtonHistoryPVCLiningSteel_ButtonClick(object sender, EventArgs e)
		{
			// ピン止めフォームの表示
			DropDownFormPinList form = new DropDownFormPinList(historySteelMaterialPVCLiningSteelKey, null);

			// コントロールの座標でフォームの座標を決める。
			form.SetBounds(dropDownButtonHistoryPVCLiningSteel, true);

			// イベント設定
			form.Closed += new DropDownFormPinList.TextHistoryCloseEventHandler(DropDownButtonHistoryPVCLiningSteelClosed);

			// ダイアログ表示
			form.Show(this);
		}

		/// <summary>
		/// 「硬質塩化ビニル」のドロップダウンを閉じた。
		/// </summary>
		/// <param name="text"></param>
		/// <param name="checkes"></param>
		void DropDownButtonHistoryPVCLiningSteelClosed(string text, List<bool> checkes)
		{
			// Same rule for the PVC-lined field: only a non-empty pick replaces the text.
			if (!String.IsNullOrEmpty(text)) {
				SteelMaterial_PVCLiningSteel = text;
			}
		}
	}
}
