/*
** プログラム名 : LayoutTabSettingGroupAddDialog.cs
** システム名   : 基本
** 概    要     : グループ追加のダイアログ。
*/

using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using System.Data;
using ValleLia.Math;
using static ValleLia.Application;
using ValleLia.Forms.Controls;
using ValleLia.Tools;

namespace ValleLia.Commands.Drawing
{
	/// <summary>
	/// LayoutTabSettingGroupAddDialog の概要の説明です。
	/// </summary>
	public class LayoutTabSettingGroupAddDialog : System.Windows.Forms.Form
	{
		private System.Windows.Forms.Button cancelButton;
		private System.Windows.Forms.Button okButton;
		private ValueBox groupNameValueBox;
		private ValueBox framePrintValueBox;
        private ValueBox viewportNamePrintValueBox;
        private FlatButton framePrintButton;
        private FlatButton viewportNamePrintButton;
        /// <summary> 必要なデザイナ変数です。 </summary>
        private System.ComponentModel.Container components = null;
        private ValueList booleanDoCancelValueList;
        private SettingsProvider printSetting;
		public List<string> UsedNames;

		public LayoutTabSettingGroupAddDialog()
		{
			//
			// Windows フォーム デザイナ サポートに必要です。
			//
			InitializeComponent();
            // InitializeComponent sets the border style to None, so it is replaced here, after the
            // designer code has run, with a fixed dialog frame.
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;   // ダイアログ外枠は常に固定とする。
            DpiHelper.SetupDefaultFont(this);
            // Both drop-downs get the same names from this list. If the list is missing, the boxes
            // stay empty, GetBoolean returns null, SetBoolean does nothing and the detail buttons
            // keep their designer state.
            booleanDoCancelValueList = Application.ValueLists["BooleanDoCancel"];
            if(booleanDoCancelValueList != null) {
                this.framePrintValueBox.Items.AddRange(booleanDoCancelValueList.GetNameArray());
                this.viewportNamePrintValueBox.Items.AddRange(booleanDoCancelValueList.GetNameArray());
            }
			// Each dialog instance owns a new provider. Callers fill it through the PrintSetting
			// getter before showing the dialog and read it back afterwards.
			printSetting = new SettingsProvider(DpiHelper.DeviceDpi);
		}

        /// <summary> 使用されているリソースに後処理を実行します。 </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }

		#region Windows フォーム デザイナで生成されたコード
		/// <summary>
        /// デザイナ サポートに必要なメソッドです。
        /// このメソッドの内容を
        /// コード エディタで変更しないでください。
        /// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(LayoutTabSettingGroupAddDialog));
            this.okButton = new System.Windows.Forms.Button();
            this.cancelButton = new System.Windows.Forms.Button();
            this.groupNameValueBox = new ValleLia.Forms.Controls.ValueBox();
            this.framePrintValueBox = new ValleLia.Forms.Controls.ValueBox();
            this.viewportNamePrintValueBox = new ValleLia.Forms.Controls.ValueBox();
            this.framePrintButton = new ValleLia.Forms.Controls.FlatButton();
            this.viewportNamePrintButton = new ValleLia.Forms.Controls.FlatButton();
            this.SuspendLayout();
            // 
            // okButton
            // 
            resources.ApplyResources(this.okButton, "okButton");
            this.okButton.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.okButton.Name = "okButton";
            this.okButton.UseVisualStyleBackColor = true;
            // 
            // cancelButton
            // 
            resources.ApplyResources(this.cancelButton, "cancelButton");
            this.cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.cancelButton.Name = "cancelButton";
            this.cancelButton.UseVisualStyleBackColor = true;
            // 
            // groupNameValueBox
            // 
            resources.ApplyResources(this.groupNameValueBox, "groupNameValueBox");
            this.groupNameValueBox.Name = "groupNameValueBox";
            // 
            // framePrintValueBox
            // 
            resources.ApplyResources(this.framePrintValueBox, "framePrintValueBox");
            this.framePrintValueBox.Name = "framePrintValueBox";
            this.framePrintValueBox.Style = ValleLia.Forms.Controls.ValueBoxStyle.DropDownList;
            this.framePrintValueBox.ValueChanged += new System.EventHandler(this.FramePrintValueBox_ValueChanged);
            // 
            // viewportNamePrintValueBox
            // 
            resources.ApplyResources(this.viewportNamePrintValueBox, "viewportNamePrintValueBox");
            this.viewportNamePrintValueBox.Name = "viewportNamePrintValueBox";
            this.viewportNamePrintValueBox.Style = ValleLia.Forms.Controls.ValueBoxStyle.DropDownList;
            this.viewportNamePrintValueBox.ValueChanged += new System.EventHandler(this.ViewportNamePrintValueBox_ValueChanged);
            // 
            // framePrintButton
            // 
            resources.ApplyResources(this.framePrintButton, "framePrintButton");
            this.framePrintButton.FlatStyle = false;
            this.framePrintButton.Name = "framePrintButton";
            this.framePrintButton.TextHorizontalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.Center;
            this.framePrintButton.ButtonClick += new System.EventHandler(this.FramePrintButton_ButtonClick);
            // 
            // viewportNamePrintButton
            // 
            resources.ApplyResources(this.viewportNamePrintButton, "viewportNamePrintButton");
            this.viewportNamePrintButton.FlatStyle = false;
            this.viewportNamePrintButton.Name = "viewportNamePrintButton";
            this.viewportNamePrintButton.TextHorizontalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.Center;
            this.viewportNamePrintButton.ButtonClick += new System.EventHandler(this.ViewportNamePrintButton_ButtonClick);
            // 
            // LayoutTabSettingGroupAddDialog
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.CancelButton = this.cancelButton;
            this.Controls.Add(this.viewportNamePrintButton);
            this.Controls.Add(this.framePrintButton);
            this.Controls.Add(this.viewportNamePrintValueBox);
            this.Controls.Add(this.framePrintValueBox);
            this.Controls.Add(this.groupNameValueBox);
            this.Controls.Add(this.cancelButton);
            this.Controls.Add(this.okButton);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "LayoutTabSettingGroupAddDialog";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.ResumeLayout(false);

		}
		#endregion

		/// <summary>
		/// グループ名
		/// </summary>
		public string GroupName
		{
			get
			{
				return this.groupNameValueBox.Value;
			}
			set
			{
				this.groupNameValueBox.Value = value;
			}
		}
		/// <summary>
		/// 図枠印刷
		/// </summary>
		public bool? FramePrint
		{
			get
			{
				// Returns null when the value list is missing or the selected name maps to an
				// empty value, for example a blank selection.
				return GetBoolean(this.framePrintValueBox);
			}
			set
			{
				SetBoolean(this.framePrintValueBox, value);
			}
		}
        /// <summary>
        /// ビューポート名有効
        /// </summary>
        public bool? EnableViewportNamePrint
        {
            get
            {
                return GetBoolean(this.viewportNamePrintValueBox);
            }
            set
            {
                SetBoolean(this.viewportNamePrintValueBox, value);
            }
        }

		/// <summary>
		/// レイアウトセット印刷設定
		/// </summary>
		public SettingsProvider PrintSetting
		{
			get
			{
				// Only a getter exists, so callers change the settings in place rather than
				// replacing the provider.
				return printSetting;
			}
		}

		/// <summary>
		/// コントロール表示を初期化します。
		/// </summary>
		/// <param name="isEdit"></param>
		public void InitializeControls(bool isEdit)
		{
            // 新規登録時には非表示にする
			this.framePrintValueBox.Visible = isEdit;
			this.framePrintButton.Visible = isEdit;
            this.viewportNamePrintValueBox.Visible = isEdit;
            this.viewportNamePrintButton.Visible = isEdit;
			// When adding a new group, both hidden drop-downs' heights are removed from the form.
			// For example, Height 200 with two 24-pixel boxes gives 200 - 24 - 24 = 152.
			if(isEdit == false) {
				int viewportNamePrintDelta = this.Height - this.framePrintValueBox.Height;
				this.Height = viewportNamePrintDelta - this.viewportNamePrintValueBox.Height;
			}
		}

		/// <summary>
		/// 印刷指定に従い編集コントロールを更新します。
		/// </summary>
		private void UpdatePrintControls()
		{
			// 図枠印刷の有効・無効
			if(PrintSetting.ContainsKey("PrintSettingViewPort.EnablePrint")) {
				// The drop-down is enabled only when the key exists; otherwise it keeps its
				// designer state.
				this.framePrintValueBox.Enabled = true;
                if (PrintSetting.IsExistsEmptyValue("PrintSettingViewPort.EnablePrint")) {
					// Setting null selects the blank entry. The handler is then called directly so
					// EnableDetailButton sees an empty value and enables the detail button.
					this.FramePrint = null;
					this.FramePrintValueBox_ValueChanged(this, EventArgs.Empty);
				}
				else {
                    // Falls back to false if the stored value cannot be read as a boolean.
                    this.FramePrint = PrintSetting.GetBoolean("PrintSettingViewPort.EnablePrint", false);
				}
			}
			// ビューポート名表示の有効・無効
			if(PrintSetting.ContainsKey("PrintSettingViewPort.EnableViewportNamePrint")) {
                this.viewportNamePrintValueBox.Enabled = true;
                if (PrintSetting.IsExistsEmptyValue("PrintSettingViewPort.EnableViewportNamePrint")) {
                    this.EnableViewportNamePrint = null;
                    this.ViewportNamePrintValueBox_ValueChanged(this, EventArgs.Empty);
				}
				else {
                    this.EnableViewportNamePrint = PrintSetting.GetBoolean("PrintSettingViewPort.EnableViewportNamePrint", false);
				}
			}
		}

		/// <summary>
		/// Maps the displayed name back to its value. A non-empty value is parsed and becomes the
		/// button's enabled state, an empty value enables the button, and with no value list the
		/// button is left unchanged.
		/// </summary>
		private void EnableDetailButton(ValueBox valueBox, FlatButton button)
		{
			if(booleanDoCancelValueList != null) {
				string valueString = booleanDoCancelValueList.get_ValueOfName(valueBox.Value);
				if(string.IsNullOrEmpty(valueString) == false) {
					button.Enabled = StringConvert.ToBoolean(valueString);
				}
				else {
					button.Enabled = true;
				}
			}
		}

		private bool? GetBoolean(ValueBox valueBox)
		{
			if(booleanDoCancelValueList != null) {
				string valueString = booleanDoCancelValueList.get_ValueOfName(valueBox.Value);
				if(string.IsNullOrEmpty(valueString) == false) {
					return StringConvert.ToBoolean(valueString);
				}
			}
			return null;
		}

		private void SetBoolean(ValueBox valueBox, bool? value)
		{
			if(booleanDoCancelValueList != null) {
				if(value.HasValue) {
					// bool.ToString gives "True" or "False", which is looked up as a value to find
					// the name to display.
					valueBox.Value = booleanDoCancelValueList.get_NameOfValue(value.Value.ToString());
				}
				else {
					// The empty string represents the undecided (null) state.
					valueBox.Value = "";
				}
			}
		}

		protected override void OnShown(EventArgs e)
		{
			base.OnShown (e);
			// Runs after the dialog is shown, so anything the caller put into PrintSetting
			// beforehand is reflected in the drop-downs.
			UpdatePrintControls();
		}

		protected override void OnFormClosing(FormClosingEventArgs e)
		{
			base.OnFormClosing (e);
			// Checks run only for OK: an empty name first, then a duplicate. Setting e.Cancel
			// keeps the dialog open so the user can correct the name.
			if(this.DialogResult == DialogResult.OK) {
				if(string.IsNullOrEmpty(this.GroupName)) {
					Application.MessageBox.ShowWarning("グループ名を入力してください。");
					e.Cancel = true;
					return;
				}
				// A null UsedNames skips the duplicate check. Contains compares with exact,
				// case-sensitive string equality.
				if(this.UsedNames != null && this.UsedNames.Contains(this.GroupName)) {
					Application.MessageBox.ShowWarning("このグループ名は既に使用されています。");
					e.Cancel = true;
					return;
				}
			}
		}

		protected override void OnFormClosed(FormClosedEventArgs e)
		{
			// Runs on every close, Cancel included. Only non-null flags are written, so a blank
			// selection leaves the stored key as it was.
			base.OnFormClosed (e);
            bool? framePrint = this.FramePrint;
            if (framePrint.HasValue)
            {
                PrintSetting.set_Boolean("PrintSettingViewPort.EnablePrint", framePrint.Value);
            }
            bool? enableViewportNamePrint = this.EnableViewportNamePrint;
            if (enableViewportNamePrint.HasValue)
            {
                PrintSetting.set_Boolean("PrintSettingViewPort.EnableViewportNamePrint", enableViewportNamePrint.Value);
            }
		}

		private void FramePrintButton_ButtonClick(object sender, EventArgs e)
		{
			// The detail dialog edits a copy loaded from PrintSetting, and changes are saved back
			// only when it returns OK.
			FlamePrintDetailDialog dialog = new FlamePrintDetailDialog();
			dialog.Load(this.PrintSetting);
			if(ModalDialog.Show(dialog) == DialogResult.OK) {
				dialog.Save(this.PrintSetting);
			}
		}
		private void ViewportNamePrintButton_ButtonClick(object sender, EventArgs e)
		{
			ViewportNamePrintDetailDialog dialog = new ViewportNamePrintDetailDialog();
            dialog.Load(this.PrintSetting);
            if (ModalDialog.Show(dialog) == DialogResult.OK)
            {
                dialog.Save(this.PrintSetting);
			}
		}

		private void FramePrintValueBox_ValueChanged(object sender, EventArgs e)
		{
			EnableDetailButton(this.framePrintValueBox, this.framePrintButton);
		}

        private void ViewportNamePrintValueBox_ValueChanged(object sender, EventArgs e)
		{
            EnableDetailButton(this.viewportNamePrintValueBox, this.viewportNamePrintButton);
		}
    }
}
