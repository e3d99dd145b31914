/*
 * Shows two checkboxes that load and save two boolean settings, using a key prefix supplied by the
 * caller. AcquireParameters reads both values and then updates which box is enabled.
 * UpdateParameters writes the values back under the same keys. The log checkbox can only be
 * changed while the serial checkbox is checked.
 */
using System;
using System.Windows.Forms;
using static ValleLia.Application;
using ValleLia.Tools;

namespace ValleLia.Commands.RebroLink
{
    public class BimRvExportSettingExDebugPanel : UserControl, IRevitExportSettingsExDebugPanel
    {
        private GroupBox groupBox1;
        private CheckBox serialTaskCheckBox;
        private CheckBox outpuLogCheckBox;
        private System.ComponentModel.Container components;

        public BimRvExportSettingExDebugPanel()
        {
            InitializeComponent();
            DpiHelper.SetupDefaultFont(this);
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
            this.groupBox1 = new GroupBox();
            this.outpuLogCheckBox = new CheckBox();
            this.serialTaskCheckBox = new CheckBox();
            this.groupBox1.SuspendLayout();
            SuspendLayout();
            //
            // groupBox1
            //
            this.groupBox1.Controls.Add(this.outpuLogCheckBox);
            this.groupBox1.Controls.Add(this.serialTaskCheckBox);
            this.groupBox1.Location = new System.Drawing.Point(6, 6);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Size = new System.Drawing.Size(216, 66);
            this.groupBox1.TabIndex = 3;
            this.groupBox1.TabStop = false;
            this.groupBox1.Text = "デバッグ設定";
            //
            // outpuLogCheckBox
            //
            this.outpuLogCheckBox.ImeMode = ImeMode.NoControl;
            this.outpuLogCheckBox.Location = new System.Drawing.Point(22, 40);
            this.outpuLogCheckBox.Name = "outpuLogCheckBox";
            this.outpuLogCheckBox.Size = new System.Drawing.Size(200, 22);
            this.outpuLogCheckBox.TabIndex = 2;
            this.outpuLogCheckBox.Text = "処理の内容をログに書き出す";
            this.outpuLogCheckBox.UseVisualStyleBackColor = true;
            //
            // serialTaskCheckBox
            //
            this.serialTaskCheckBox.ImeMode = ImeMode.NoControl;
            this.serialTaskCheckBox.Location = new System.Drawing.Point(6, 18);
            this.serialTaskCheckBox.Name = "serialTaskCheckBox";
            this.serialTaskCheckBox.Size = new System.Drawing.Size(200, 22);
            this.serialTaskCheckBox.TabIndex = 1;
            this.serialTaskCheckBox.Text = "直列で出力処理を行う";
            this.serialTaskCheckBox.UseVisualStyleBackColor = true;
            this.serialTaskCheckBox.CheckedChanged += this.SerialTaskCheckBox_CheckedChanged;
            //
            // BimRvExportSettingExDebugPanel
            //
            this.AutoScaleDimensions = new System.Drawing.SizeF(96f, 96f);
            this.AutoScaleMode = AutoScaleMode.Dpi;
            Controls.Add(this.groupBox1);
            Name = "BimRvExportSettingExDebugPanel";
            Size = new System.Drawing.Size(228, 78);
            this.groupBox1.ResumeLayout(false);
            ResumeLayout(false);
        }

        #region Settings

        public virtual void AcquireParameters(string key, SettingsProvider settings)
        {
            // Each key is the prefix plus a fixed suffix. For example, key "Export" reads
            // "ExportSerialTask".
            this.serialTaskCheckBox.Checked = settings.GetBoolean(key + "SerialTask", false);
            this.outpuLogCheckBox.Checked = settings.GetBoolean(key + "OutputLog", false);
            // Setting Checked in code raises CheckedChanged only when the value changes. So the
            // handler is called directly to set the enabled state even when the loaded value
            // matches the current one.
            SerialTaskCheckBox_CheckedChanged(this, null);
        }

        public virtual void UpdateParameters(string key, SettingsProvider settings)
        {
            // Both values are written even when the log box is disabled.
            settings.set_Boolean(key + "SerialTask", this.serialTaskCheckBox.Checked);
            settings.set_Boolean(key + "OutputLog", this.outpuLogCheckBox.Checked);
        }

        private void SerialTaskCheckBox_CheckedChanged(object sender, EventArgs e)
        {
            this.outpuLogCheckBox.Enabled = this.serialTaskCheckBox.Checked;
        }


        #endregion
    }
}
