using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using ValleLia.Forms.Controls;
using Label = System.Windows.Forms.Label;

namespace ValleLia.Commands.Parts
{
    public partial class SupportCreatePartsDialog : Form
    {
        private FlatButton insertSelectButton;

        private FlatButton settingButton;

        private FlatButton uBoltSettingButton;

        private IContainer components;

        private Button buttonCancel;

        private Button buttonOK;

        private CheckBox useInsulationThicknessCheckBox;

        private CheckBox checkBoxCreateInsert;

        private CheckBox checkBoxCreateUBolt;

        private Label insertSettingLabel;

        private PictureBox SymbolImage;

        private Label SymbolImageNameLabel;

        private TabControl tabControlMain;

        private SupportCreatePartsSelectPanel supportCreatePartsSelectPanel;

        private void InitializeComponent()
        {
            ComponentResourceManager resources = new ComponentResourceManager(typeof(SupportCreatePartsDialog));
            this.buttonCancel = new System.Windows.Forms.Button();
            this.buttonOK = new System.Windows.Forms.Button();
            this.insertSelectButton = new ValleLia.Forms.Controls.FlatButton();
            this.insertSettingLabel = new System.Windows.Forms.Label();
            this.uBoltSettingButton = new ValleLia.Forms.Controls.FlatButton();
            this.settingButton = new ValleLia.Forms.Controls.FlatButton();
            this.tabControlMain = new System.Windows.Forms.TabControl();
            this.useInsulationThicknessCheckBox = new System.Windows.Forms.CheckBox();
            this.checkBoxCreateUBolt = new System.Windows.Forms.CheckBox();
            this.checkBoxCreateInsert = new System.Windows.Forms.CheckBox();
            this.SymbolImage = new System.Windows.Forms.PictureBox();
            this.SymbolImageNameLabel = new System.Windows.Forms.Label();
            ((System.ComponentModel.ISupportInitialize)(this.SymbolImage)).BeginInit();
            this.SuspendLayout();
            // 
            // buttonCancel
            // 
            this.buttonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            resources.ApplyResources(this.buttonCancel, "buttonCancel");
            this.buttonCancel.Name = "buttonCancel";
            this.buttonCancel.UseVisualStyleBackColor = true;
            // 
            // buttonOK
            // 
            this.buttonOK.DialogResult = System.Windows.Forms.DialogResult.OK;
            resources.ApplyResources(this.buttonOK, "buttonOK");
            this.buttonOK.Name = "buttonOK";
            this.buttonOK.UseVisualStyleBackColor = true;
            // 
            // insertSelectButton
            // 
            this.insertSelectButton.FlatStyle = false;
            resources.ApplyResources(this.insertSelectButton, "insertSelectButton");
            this.insertSelectButton.Name = "insertSelectButton";
            this.insertSelectButton.TextHorizontalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.CenterAlignment;
            this.insertSelectButton.TextVerticalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.CenterAlignment;
            this.insertSelectButton.ButtonClick += new System.EventHandler(this.InsertSelectButton_ButtonClick);
            // 
            // insertSettingLabel
            // 
            resources.ApplyResources(this.insertSettingLabel, "insertSettingLabel");
            this.insertSettingLabel.Name = "insertSettingLabel";
            // 
            // uBoltSettingButton
            // 
            this.uBoltSettingButton.FlatStyle = false;
            resources.ApplyResources(this.uBoltSettingButton, "uBoltSettingButton");
            this.uBoltSettingButton.Name = "uBoltSettingButton";
            this.uBoltSettingButton.TextHorizontalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.CenterAlignment;
            this.uBoltSettingButton.TextVerticalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.CenterAlignment;
            this.uBoltSettingButton.ButtonClick += new System.EventHandler(this.UBoltSettingButton_ButtonClick);
            // 
            // settingButton
            // 
            this.settingButton.ButtonImageKey = "Main.LocalSettings";
            this.settingButton.FlatStyle = false;
            resources.ApplyResources(this.settingButton, "settingButton");
            this.settingButton.Name = "settingButton";
            this.settingButton.ShowImage = true;
            this.settingButton.ButtonClick += new System.EventHandler(this.SettingButton_ButtonClick);
            // 
            // tabControlMain
            // 
            resources.ApplyResources(this.tabControlMain, "tabControlMain");
            this.tabControlMain.Name = "tabControlMain";
            this.tabControlMain.SelectedIndex = 0;
            this.tabControlMain.SelectedIndexChanged += new System.EventHandler(this.TabControlMain_SelectedIndexChanged);
            // 
            // useInsulationThicknessCheckBox
            // 
            resources.ApplyResources(this.useInsulationThicknessCheckBox, "useInsulationThicknessCheckBox");
            this.useInsulationThicknessCheckBox.Name = "useInsulationThicknessCheckBox";
            this.useInsulationThicknessCheckBox.UseVisualStyleBackColor = true;
            // 
            // checkBoxCreateUBolt
            // 
            resources.ApplyResources(this.checkBoxCreateUBolt, "checkBoxCreateUBolt");
            this.checkBoxCreateUBolt.Name = "checkBoxCreateUBolt";
            this.checkBoxCreateUBolt.UseVisualStyleBackColor = true;
            this.checkBoxCreateUBolt.CheckedChanged += new System.EventHandler(this.UBoltButton_CheckedChange);
            // 
            // checkBoxCreateInsert
            // 
            resources.ApplyResources(this.checkBoxCreateInsert, "checkBoxCreateInsert");
            this.checkBoxCreateInsert.Name = "checkBoxCreateInsert";
            this.checkBoxCreateInsert.UseVisualStyleBackColor = true;
            // 
            // SymbolImage
            // 
            this.SymbolImage.BackColor = System.Drawing.Color.Transparent;
            resources.ApplyResources(this.SymbolImage, "SymbolImage");
            this.SymbolImage.Name = "SymbolImage";
            this.SymbolImage.TabStop = false;
            // 
            // SymbolImageNameLabel
            // 
            resources.ApplyResources(this.SymbolImageNameLabel, "SymbolImageNameLabel");
            this.SymbolImageNameLabel.Name = "SymbolImageNameLabel";
            // 
            // SupportCreatePartsDialog
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.CancelButton = this.buttonCancel;
            this.Controls.Add(this.SymbolImageNameLabel);
            this.Controls.Add(this.SymbolImage);
            this.Controls.Add(this.checkBoxCreateUBolt);
            this.Controls.Add(this.checkBoxCreateInsert);
            this.Controls.Add(this.useInsulationThicknessCheckBox);
            this.Controls.Add(this.settingButton);
            this.Controls.Add(this.tabControlMain);
            this.Controls.Add(this.uBoltSettingButton);
            this.Controls.Add(this.insertSelectButton);
            this.Controls.Add(this.insertSettingLabel);
            this.Controls.Add(this.buttonCancel);
            this.Controls.Add(this.buttonOK);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "SupportCreatePartsDialog";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            ((System.ComponentModel.ISupportInitialize)(this.SymbolImage)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                try
                {
                    components?.Dispose();
                    return;
                }
                finally
                {
                    base.Dispose(true);
                }
            }
            base.Dispose(false);
        }
    }
}
