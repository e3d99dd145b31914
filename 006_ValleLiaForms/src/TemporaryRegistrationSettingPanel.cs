/*
 * Settings panel that edits two local settings: whether temporary saving is on, through a
 * checkbox, and a file count, through an integer text box. ImportSettings loads both values from
 * the settings data, passing true and 10 as fallbacks. ExportSettings clamps the count to 0..30
 * before storing it and writes the flag as false whenever the clamped count is zero. The checkbox
 * enables or disables the count box through its CheckedChanged handler.
 */
using System;
using System.Windows.Forms;
using static ValleLia.Application;
using ValleLia.Forms.Controls;

namespace ValleLia.Forms
{
    /// <summary>
    /// çÏã∆íÜÉfÅ[É^ï€ë∂ê›íË
    /// </summary>
    public class TemporaryRegistrationSettingPanel : UserControl, ILocalSettingsPanel
    {
        private System.Windows.Forms.CheckBox checkBoxRecord;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Label label2;
        private ValleLia.Forms.Controls.TextBoxWithUnit fileCountTextBox;

        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components;

        #region ÉvÉçÉpÉeÉB

        /// <summary>
        /// çÏã∆íÜÉfÅ[É^ÇÃì±àoÉIÉvÉVÉáÉì
        /// </summary>
        public bool TemporarySave
        {
            get { return this.checkBoxRecord.Checked; }
            set { this.checkBoxRecord.Checked = value; }
        }

        /// <summary>
        /// çÏã∆íÜÉfÅ[É^ë–î≠Ç∑ÇÈÉtÉ@ÉCÉãêî
        /// </summary>
        public int TemporaryFileCount
        {
            // Reads and writes ValueInteger of the text box, which InitializeComponent configures
            // with ValueType.Integer.
            get { return this.fileCountTextBox.ValueInteger; }
            set { this.fileCountTextBox.ValueInteger = value; }
        }
        #endregion

        #region ê∂ê¨
        /// <summary>
        /// <see cref="TemporaryRegistrationSettingPanel"/>ÇÃêVÇµÇ¢ÉCÉìÉXÉ^ÉìÉXÇèâä˙âªÇ∑ÇÈ
        /// </summary>
        public TemporaryRegistrationSettingPanel()
        {
            try
            {
                // If building the controls fails, the partly built control is disposed and the
                // exception is rethrown.
                this.InitializeComponent();
                DpiHelper.SetupDefaultFont(this);
            }
            catch
            {
                this.Dispose(true);
                throw;
            }
        }
        #endregion

        #region ÉfÉXÉgÉâÉNÉ^
        /// <summary>
        /// ï€åÏÇ≥ÇÍÇΩÉJÉXÉ^ÉÄèÛë‘ÇÃîjä¸Ç∆ÉAÉì É}ÉlÅ[ÉW ÉtÉ@ÉCÉã É nÉìÉhÉãÇÃâï˙Ç çséÇ§
        /// </summary>
        /// <param name="disposing">
        /// É}ÉlÅ[ÉW É Éäÿ\Å[ÉXÇ∆ÉAÉì É}ÉlÅ[ÉW Éäÿ\Å[ÉXÇÃó‡ï˚Çâï˙Ç∑ÇÈèÍçá truÅB<br />
        /// É}ÉlÅ[ÉW Éäÿ\Å[ÉXÇæÇØÇâï˙Ç∑ÇÈèÍçá falseÅB<br />
        /// </param>
        [System.Runtime.ExceptionServices.HandleProcessCorruptedStateExceptions]
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Component disposal is wrapped in try so that base.Dispose(true) runs even if it
                // throws.
                try
                {
                    this.DisposeComponents();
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
        #endregion

        private void DisposeComponents()
        {
            System.ComponentModel.IContainer container = this.components;
            if ((container != null))
            {
                container.Dispose();
            }

            GC.KeepAlive(this);
        }

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(TemporaryRegistrationSettingPanel));
            this.checkBoxRecord = new System.Windows.Forms.CheckBox();
            this.label1 = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            this.fileCountTextBox = new ValleLia.Forms.Controls.TextBoxWithUnit();
            this.SuspendLayout();
            // 
            // checkBoxRecord
            // 
            resources.ApplyResources(this.checkBoxRecord, "checkBoxRecord");
            this.checkBoxRecord.Checked = true;
            this.checkBoxRecord.CheckState = System.Windows.Forms.CheckState.Checked;
            this.checkBoxRecord.Name = "checkBoxRecord";
            this.checkBoxRecord.UseVisualStyleBackColor = true;
            this.checkBoxRecord.CheckedChanged += new System.EventHandler(this.CheckBoxRecord_CheckedChanged);
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
            // 
            // label2
            // 
            resources.ApplyResources(this.label2, "label2");
            this.label2.Name = "label2";
            // 
            // fileCountTextBox
            // 
            resources.ApplyResources(this.fileCountTextBox, "fileCountTextBox");
            this.fileCountTextBox.Name = "fileCountTextBox";
            this.fileCountTextBox.ValueType = ValleLia.Forms.Controls.ValueType.Integer;
            // 
            // TemporaryRegistrationSettingPanel
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.Controls.Add(this.fileCountTextBox);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.checkBoxRecord);
            this.Name = "TemporaryRegistrationSettingPanel";
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #region ILocalSettingsPanel ÉÅÉìÉo


        public virtual void ImportSettings(ValleLia.Application.LocalSettingsData data)
        {
            // Assigning TemporarySave fires CheckedChanged when the value differs, which enables
            // or disables the count box to match.
            this.TemporarySave = data.LocalSettings.GetBoolean("StaticSettings.TemporarySave", true);
            this.TemporaryFileCount = data.LocalSettings.GetInt32("StaticSettings.TemporaryFileCount", 10);
        }

        public virtual void ExportSettings(ValleLia.Application.LocalSettingsData data, LocalSettingsStatus status)
        {
            int fileCount = this.TemporaryFileCount;
            // The stored count is clamped to 0..30, so 45 becomes 30 and -3 becomes 0; the value
            // shown in the text box is not changed.
            if (fileCount > 30)
            {
                fileCount = 30;
            }
            else if (fileCount < 0)
            {
                fileCount = 0;
            }
            data.LocalSettings.set_Int32("StaticSettings.TemporaryFileCount", fileCount);

            //     êîÇä‘íiÇËÇπÇà¨ë‘ãKë•ÇÃÉtÉ@ÉCÉãÇÕë–î≠ÇµÇ»Ç¢
            bool save = this.TemporarySave;
            // The flag is derived from the clamped count, so a count of 0, or a negative count
            // clamped to 0, exports false even when the box is checked.
            save = fileCount != 0 ? save : false;
            data.LocalSettings.set_Boolean("StaticSettings.TemporarySave", save);
        }

        /// <summary>
        /// This panel handles no dialog-driven updates and no action messages.
        /// </summary>
        public virtual void UpdatePanel(ILocalSettingsDialog dialog)
        {
        }

        public virtual void OnActionMessage(LocalSettingsPanelActionMessageArgs args)
        {
        }

        #endregion

        private void CheckBoxRecord_CheckedChanged(object sender, EventArgs e)
        {
            // The designer starts the checkbox checked, so the count box is enabled until the user
            // clears it.
            this.fileCountTextBox.Enabled = this.checkBoxRecord.Checked;
        }
    }
}
