/*
 * A fixed tool-window form with three checkboxes, each tied to a boolean setting, plus an optional
 * extra panel added below them. AddExDebugSettingPanel makes the form taller and keeps a reference
 * to the panel. AcquireParameters and UpdateParameters read or write the form's three keys, then
 * pass the same prefix on to that panel. The form registers with FormManager when shown and
 * unregisters when closed, and Enter or Escape closes it.
 */
using System;
using System.Windows.Forms;
using static ValleLia.Application;
using ValleLia.Tools;

namespace ValleLia.Commands.RebroLink
{
    public class RevitExportSettingsDebugDialog : Form
    {
        private CheckBox enable3DGeneralCheckBox;
        private CheckBox createFaceEdgeLinesCheckBox;
        private CheckBox enableSaveMicroFaceCheckBox;
        private GroupBox groupBox3;
        private System.ComponentModel.Container components;

        private IRevitExportSettingsExDebugPanel exPanel;

        public RevitExportSettingsDebugDialog()
        {
            InitializeComponent();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                components?.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.enable3DGeneralCheckBox = new CheckBox();
            this.createFaceEdgeLinesCheckBox = new CheckBox();
            this.enableSaveMicroFaceCheckBox = new CheckBox();
            this.groupBox3 = new GroupBox();
            groupBox3.SuspendLayout();
            SuspendLayout();
            //
            // enable3DGeneralCheckBox
            //
            this.enable3DGeneralCheckBox.ImeMode = ImeMode.NoControl;
            this.enable3DGeneralCheckBox.Location = new System.Drawing.Point(6, 18);
            this.enable3DGeneralCheckBox.Name = "enable3DGeneralCheckBox";
            this.enable3DGeneralCheckBox.Size = new System.Drawing.Size(114, 22);
            this.enable3DGeneralCheckBox.TabIndex = 1;
            this.enable3DGeneralCheckBox.Text = "3D図形を出力する";
            this.enable3DGeneralCheckBox.UseVisualStyleBackColor = true;
            //
            // createFaceEdgeLinesCheckBox
            //
            this.createFaceEdgeLinesCheckBox.ImeMode = ImeMode.NoControl;
            this.createFaceEdgeLinesCheckBox.Location = new System.Drawing.Point(6, 40);
            this.createFaceEdgeLinesCheckBox.Name = "createFaceEdgeLinesCheckBox";
            this.createFaceEdgeLinesCheckBox.Size = new System.Drawing.Size(230, 22);
            this.createFaceEdgeLinesCheckBox.TabIndex = 2;
            this.createFaceEdgeLinesCheckBox.Text = "ポリメッシュの面外形を汎用図形で作成する";
            this.createFaceEdgeLinesCheckBox.UseVisualStyleBackColor = true;
            //
            // enableSaveMicroFaceCheckBox
            //
            this.enableSaveMicroFaceCheckBox.ImeMode = ImeMode.NoControl;
            this.enableSaveMicroFaceCheckBox.Location = new System.Drawing.Point(6, 62);
            this.enableSaveMicroFaceCheckBox.Name = "enableSaveMicroFaceCheckBox";
            this.enableSaveMicroFaceCheckBox.Size = new System.Drawing.Size(118, 22);
            this.enableSaveMicroFaceCheckBox.TabIndex = 3;
            this.enableSaveMicroFaceCheckBox.Text = "小さな面も出力する";
            this.enableSaveMicroFaceCheckBox.UseVisualStyleBackColor = true;
            //
            // groupBox3
            //
            this.groupBox3.Controls.Add(this.enable3DGeneralCheckBox);
            this.groupBox3.Controls.Add(this.enableSaveMicroFaceCheckBox);
            this.groupBox3.Controls.Add(this.createFaceEdgeLinesCheckBox);
            this.groupBox3.Location = new System.Drawing.Point(10, 10);
            this.groupBox3.Name = "groupBox3";
            this.groupBox3.Size = new System.Drawing.Size(280, 90);
            this.groupBox3.TabIndex = 4;
            this.groupBox3.TabStop = false;
            this.groupBox3.Text = "基本デバッグ";
            //
            // RevitExportSettingsDebugDialog
            //
            this.AutoScaleDimensions = new System.Drawing.SizeF(96f, 96f);
            this.AutoScaleMode = AutoScaleMode.Dpi;
            this.ClientSize = new System.Drawing.Size(298, 108);
            this.ControlBox = false;
            this.Controls.Add(this.groupBox3);
            this.FormBorderStyle = FormBorderStyle.FixedToolWindow;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "RevitExportSettingsDebugDialog";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.StartPosition = FormStartPosition.Manual;
            groupBox3.ResumeLayout(false);
            ResumeLayout(false);
        }

        protected override void OnShown(EventArgs e)
        {
            base.OnShown(e);
            // Paired with FormManager.Remove in OnClosed.
            FormManager.AddDropDown(this);
        }

        protected override void OnClosed(EventArgs e)
        {
            // Removing the added panel from Controls means disposing this form will not also
            // dispose that panel.
            var userControl = (UserControl) this.exPanel;
            this.Controls.Remove(userControl);
            base.OnClosed(e);
            FormManager.Remove(this);
        }

        protected override bool ProcessDialogKey(Keys keyData)
        {
            // Enter and Escape both just close the form. Neither one writes settings, which only
            // happens through UpdateParameters.
            if (keyData == Keys.Return)
            {
                Close();
                return true;
            }
            if (keyData == Keys.Escape)
            {
                Close();
                return true;
            }

            return base.ProcessDialogKey(keyData);
        }

        #region Settings

        public void AcquireParameters(string key, SettingsProvider settings)
        {
            this.enable3DGeneralCheckBox.Checked = settings.GetBoolean(key + "Enable3DGeneral", false);
            this.createFaceEdgeLinesCheckBox.Checked = settings.GetBoolean(key + "CreateFaceEdgeLines", false);
            this.enableSaveMicroFaceCheckBox.Checked = settings.GetBoolean(key + "EnableSaveMicroFace", false);

            // Does nothing when no panel has been added. The panel uses the same key prefix, so
            // its suffixes must differ from the three used here.
            this.exPanel?.AcquireParameters(key, settings);
        }

        public void UpdateParameters(string key, SettingsProvider settings)
        {
            settings.set_Boolean(key + "Enable3DGeneral", this.enable3DGeneralCheckBox.Checked);
            settings.set_Boolean(key + "CreateFaceEdgeLines", this.createFaceEdgeLinesCheckBox.Checked);
            settings.set_Boolean(key + "EnableSaveMicroFace", this.enableSaveMicroFaceCheckBox.Checked);

            this.exPanel?.UpdateParameters(key, settings);
        }

        public void AddExDebugSettingPanel(IRevitExportSettingsExDebugPanel panel)
        {
            // The panel's top is the form's outer Height, not its client height, and the form then
            // grows by the panel's height. For example, Height 130 and panel height 78 put the
            // panel at y=130, and Height becomes 208.
            var panelControl = (UserControl) panel;
            panelControl.Location = new System.Drawing.Point(0, Height);
            Height += panelControl.Height;
            panelControl.Size = new System.Drawing.Size(ClientSize.Width, panelControl.Height);
            this.Controls.Add(panelControl);
            // Only one panel reference is kept. A second call adds another control but replaces
            // this reference.
            this.exPanel = panel;
        }

        #endregion
    }
}
