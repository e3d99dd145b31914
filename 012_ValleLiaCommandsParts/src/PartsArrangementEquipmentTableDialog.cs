/*
 * Modal dialog that shows a spreadsheet file in an embedded, sheet-protected view and offers a
 * drop-down of sheet names taken from a shortcut panel. OK and Cancel close it through their
 * DialogResult values, and Cancel is also the form's cancel button.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using ValleLia.Forms.Controls;
using ValleLia.Entities;

namespace ValleLia.Commands.Parts
{
    public class PartsArrangementEquipmentTableDialog : Form
    {
        private System.ComponentModel.Container components = null;

        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Button cancelButton;
        private System.Windows.Forms.Button okButton;
        private Forms.Controls.ComboBoxWithHeadline librarySheetComboBox;
        private Forms.Controls.FlatButton settingFlatButton;
        private Forms.Controls.FlatButton flatButton1;
        private Forms.Controls.FlatButton flatButton2;
        private Forms.Controls.FlatButton flatButton3;
        /// <summary>
        /// Spreadsheet control bound to the file passed to the constructor. The designer gives it
        /// protection, no formula bar and 100% zoom.
        /// </summary>
        private DataLinkSpreadsheetGearView spreadsheetGearView;

        public PartsArrangementEquipmentTableDialog(Tools.ShortcutPanelInfo shortcutPanelInfo, string fileName)
        {
            // Windows フォーム デザイナでは、この呼び出しが必要です。
            InitializeComponent();
            ValleLia.Application.DpiHelper.SetupDefaultFont(this);
            // The view gets the file name right after the designer setup, before the sheet list is
            // filled.
            this.spreadsheetGearView.ExcelFileName = fileName;

            var shts = shortcutPanelInfo.GetSheetNames();
            librarySheetComboBox.Items.AddRange(shts.GetNameArray());
            // GetSheetNames must return at least one name, since index 0 is selected right away.
            this.librarySheetComboBox.SelectedIndex = 0;
        }
        /// <summary>
        /// 後処理
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing) {
                if (this.components != null) {
                    this.components.Dispose();
                }
            }
            base.Dispose(disposing);
        }
        #region フォーム デザイナの自動生成コード
        /// <summary>
        /// デザイナ サポートに必要なメソッドです。このメソッドの内容を
        /// コード エディタで変更しないでください。
        /// </summary>
        private void InitializeComponent()
        {
            var resources = new System.ComponentModel.ComponentResourceManager(typeof(PartsArrangementEquipmentTableDialog));
            this.label1 = new System.Windows.Forms.Label();
            this.cancelButton = new System.Windows.Forms.Button();
            this.okButton = new System.Windows.Forms.Button();
            this.librarySheetComboBox = new ValleLia.Forms.Controls.ComboBoxWithHeadline();
            this.settingFlatButton = new Forms.Controls.FlatButton();
            this.flatButton1 = new Forms.Controls.FlatButton();
            this.flatButton2 = new Forms.Controls.FlatButton();
            this.flatButton3 = new Forms.Controls.FlatButton();
            this.spreadsheetGearView = new DataLinkSpreadsheetGearView();
            this.SuspendLayout();
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
            // 
            // cancelButton
            // 
            resources.ApplyResources(this.cancelButton, "cancelButton");
            this.cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.cancelButton.Name = "cancelButton";
            this.cancelButton.UseVisualStyleBackColor = true;
            // 
            // okButton
            // 
            resources.ApplyResources(this.okButton, "okButton");
            this.okButton.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.okButton.Name = "okButton";
            this.okButton.UseVisualStyleBackColor = true;
            // 
            // librarySheetComboBox
            // 
            resources.ApplyResources(this.librarySheetComboBox, "librarySheetComboBox");
            this.librarySheetComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.librarySheetComboBox.Name = "librarySheetComboBox";
            // 
            // settingFlatButton
            // 
            this.settingFlatButton.ButtonImageKey = "Main.LocalSettings";
            resources.ApplyResources(this.settingFlatButton, "settingFlatButton");
            this.settingFlatButton.FlatStyle = false;
            this.settingFlatButton.Name = "settingFlatButton";
            this.settingFlatButton.ShowImage = true;
            this.settingFlatButton.ButtonClick += new System.EventHandler(this.settingFlatButton_ButtonClick);
            // 
            // flatButton1
            // 
            this.flatButton1.ButtonImageKey = "Main.LocalSettings";
            resources.ApplyResources(this.flatButton1, "flatButton1");
            this.flatButton1.FlatStyle = false;
            this.flatButton1.Name = "flatButton1";
            this.flatButton1.ShowImage = true;
            this.flatButton1.ButtonClick += new System.EventHandler(this.flatButton1_ButtonClick);
            // 
            // flatButton2
            // 
            this.flatButton2.ButtonImageKey = "Main.LocalSettings";
            resources.ApplyResources(this.flatButton2, "flatButton2");
            this.flatButton2.FlatStyle = false;
            this.flatButton2.Name = "flatButton2";
            this.flatButton2.ShowImage = true;
            // 
            // flatButton3
            // 
            this.flatButton3.ButtonImageKey = "Main.LocalSettings";
            resources.ApplyResources(this.flatButton3, "flatButton3");
            this.flatButton3.FlatStyle = false;
            this.flatButton3.Name = "flatButton3";
            this.flatButton3.ShowImage = true;
            // 
            // spreadsheetGearView
            // 
            resources.ApplyResources(this.spreadsheetGearView, "spreadsheetGearView");
            this.spreadsheetGearView.FormulaBar = null;
            this.spreadsheetGearView.Name = "spreadsheetGearView";
            this.spreadsheetGearView.SheetProtect = true;
            this.spreadsheetGearView.WorkbookSetState = resources.GetString("spreadsheetGearView.WorkbookSetState");
            this.spreadsheetGearView.Zoom = 100;
            // 
            // PartsArrangementEquipmentTableDialog
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.CancelButton = this.cancelButton;
            this.Controls.Add(this.spreadsheetGearView);
            this.Controls.Add(this.flatButton3);
            this.Controls.Add(this.flatButton2);
            this.Controls.Add(this.flatButton1);
            this.Controls.Add(this.settingFlatButton);
            this.Controls.Add(this.librarySheetComboBox);
            this.Controls.Add(this.cancelButton);
            this.Controls.Add(this.okButton);
            this.Controls.Add(this.label1);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "PartsArrangementEquipmentTableDialog";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.ResumeLayout(false);
            this.PerformLayout();
        }
        #endregion

        private void settingFlatButton_ButtonClick(object sender, EventArgs e)
        {
        }

        private void flatButton1_ButtonClick(object sender, EventArgs e)
        {

        }
    }
}
