using System;
using System.Collections.Generic;
using System.Drawing;
using System.Text;
using System.Windows.Forms;
using ValleLia.Forms.Controls;
using static ValleLia.Application;
using ValleLia.Tools;
using System.ComponentModel;

namespace ValleLia.Commands.Drawing {
    public partial class PropertyExportSettingPanel : System.Windows.Forms.UserControl, ICommandChildPanel {
        #region Dispose

        /// <summary>
        /// コンポーネント リソースが破棄される前にクリーンアップをします。
        /// </summary>
        protected override void Dispose(bool disposing) {
            if (disposing == true) {
                try {
                    this.DisposeComponents();
                } finally { base.Dispose(true); }
            } else {
                base.Dispose(false);
            }
        }

        private void DisposeComponents() {
            if( this.components != null ) {
                this.components.Dispose();
            }
        }

        #endregion
        #region InitializeComponent

        private ValleLia.Forms.Controls.FlatButton buttonEdit;
        private ValleLia.Forms.Controls.FlatComboBox flatComboBoxSetting;
        private System.Windows.Forms.Label labelMsg;
        private System.Windows.Forms.ComboBox comboBoxText;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.ComboBox comboBoxDivideChar;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.PictureBox pictureBox1;
        private System.ComponentModel.Container components = null;

        /// <summary>
        /// デザイナ サポートに必要なメソッドです。
        /// このメソッドの内容をコード エディタで変更しないでください。
        /// </summary>
        private void InitializeComponent() {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(PropertyExportSettingPanel));
            this.buttonEdit = new ValleLia.Forms.Controls.FlatButton();
            this.flatComboBoxSetting = new ValleLia.Forms.Controls.FlatComboBox();
            this.labelMsg = new System.Windows.Forms.Label();
            this.comboBoxText = new System.Windows.Forms.ComboBox();
            this.label1 = new System.Windows.Forms.Label();
            this.comboBoxDivideChar = new System.Windows.Forms.ComboBox();
            this.label2 = new System.Windows.Forms.Label();
            this.pictureBox1 = new System.Windows.Forms.PictureBox();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).BeginInit();
            this.SuspendLayout();
            // 
            // buttonEdit
            // 
            resources.ApplyResources(this.buttonEdit, "buttonEdit");
            this.buttonEdit.FlatStyle = false;
            this.buttonEdit.Name = "buttonEdit";
            this.buttonEdit.TextHorizontalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.Center;
            this.buttonEdit.TextVerticalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.Center;
            this.buttonEdit.ButtonClick += new System.EventHandler(this.ButtonEdit_Click);
            // 
            // flatComboBoxSetting
            // 
            this.flatComboBoxSetting.DropDownStyle = ValleLia.Forms.Controls.FlatComboBox.DropDownStyleFlags.FixedSingle;
            this.flatComboBoxSetting.FlatStyle = false;
            resources.ApplyResources(this.flatComboBoxSetting, "flatComboBoxSetting");
            this.flatComboBoxSetting.ItemImageKeyArray = new string[0];
            this.flatComboBoxSetting.ItemWidth = 220;
            this.flatComboBoxSetting.Name = "flatComboBoxSetting";
            this.flatComboBoxSetting.SelectedChanged += new System.EventHandler(this.FlatComboBoxSetting_SelectedChanged);
            // 
            // labelMsg
            // 
            resources.ApplyResources(this.labelMsg, "labelMsg");
            this.labelMsg.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(206)))), ((int)(((byte)(206)))), ((int)(((byte)(206)))));
            this.labelMsg.Name = "labelMsg";
            // 
            // comboBoxText
            // 
            this.comboBoxText.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBoxText.FormattingEnabled = true;
            this.comboBoxText.Items.AddRange(new object[] {
            resources.GetString("comboBoxText.Items"),
            resources.GetString("comboBoxText.Items1")});
            resources.ApplyResources(this.comboBoxText, "comboBoxText");
            this.comboBoxText.Name = "comboBoxText";
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
            // 
            // comboBoxDivideChar
            // 
            this.comboBoxDivideChar.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBoxDivideChar.FormattingEnabled = true;
            this.comboBoxDivideChar.Items.AddRange(new object[] {
            resources.GetString("comboBoxDivideChar.Items"),
            resources.GetString("comboBoxDivideChar.Items1")});
            resources.ApplyResources(this.comboBoxDivideChar, "comboBoxDivideChar");
            this.comboBoxDivideChar.Name = "comboBoxDivideChar";
            // 
            // label2
            // 
            resources.ApplyResources(this.label2, "label2");
            this.label2.Name = "label2";
            // 
            // pictureBox1
            // 
            this.pictureBox1.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            resources.ApplyResources(this.pictureBox1, "pictureBox1");
            this.pictureBox1.Name = "pictureBox1";
            this.pictureBox1.TabStop = false;
            // 
            // PropertyExportSettingPanel
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.Controls.Add(this.pictureBox1);
            this.Controls.Add(this.comboBoxDivideChar);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.comboBoxText);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.labelMsg);
            this.Controls.Add(this.flatComboBoxSetting);
            this.Controls.Add(this.buttonEdit);
            this.Name = "PropertyExportSettingPanel";
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion InitializeComponent
    }
}
