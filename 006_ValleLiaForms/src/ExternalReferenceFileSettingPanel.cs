/*
 * A settings page that lets the user choose one of three ways to handle external reference files,
 * shown as radio buttons grouped in one inner panel. The LoadMethod property maps between the
 * checked button and an ExternalReferenceLoadMethod value. ImportSettings and ExportSettings move
 * that value to and from the local settings under a single key.
 */
using System.ComponentModel;
using System.Windows.Forms;
using ValleLia.Tools;
using static ValleLia.Application;

namespace ValleLia.Forms
{
    public class ExternalReferenceFileSettingPanel : UserControl, ILocalSettingsPanel
    {
        private Panel panel1;
        private RadioButton skipRadioButton;
        private RadioButton selectFileRadioButton;
        private RadioButton loadRadioButton;
        private Label label1;
        private Container components;

        public ExternalReferenceFileSettingPanel()
        {
            InitializeComponent();
            // Called after InitializeComponent, once the child controls have been created and
            // added.
            DpiHelper.SetupDefaultFont(this);
        }

        /// <summary>
        /// Text, positions and sizes come from the resource file through ApplyResources, so the
        /// code itself sets only names, tab stops and visual style.
        /// </summary>
        private void InitializeComponent()
        {
            ComponentResourceManager resources = new ComponentResourceManager(typeof(ExternalReferenceFileSettingPanel));
            this.panel1 = new Panel();
            this.label1 = new Label();
            this.skipRadioButton = new RadioButton();
            this.selectFileRadioButton = new RadioButton();
            this.loadRadioButton = new RadioButton();
            this.panel1.SuspendLayout();
            this.SuspendLayout();
            //
            // panel1
            //
            resources.ApplyResources(this.panel1, "panel1");
            this.panel1.Controls.Add(this.label1);
            this.panel1.Controls.Add(this.skipRadioButton);
            this.panel1.Controls.Add(this.selectFileRadioButton);
            this.panel1.Controls.Add(this.loadRadioButton);
            this.panel1.Name = "panel1";
            //
            // label1
            //
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
            //
            // skipRadioButton
            //
            resources.ApplyResources(this.skipRadioButton, "skipRadioButton");
            this.skipRadioButton.Name = "skipRadioButton";
            this.skipRadioButton.TabStop = true;
            this.skipRadioButton.UseVisualStyleBackColor = true;
            //
            // selectFileRadioButton
            //
            resources.ApplyResources(this.selectFileRadioButton, "selectFileRadioButton");
            this.selectFileRadioButton.Name = "selectFileRadioButton";
            this.selectFileRadioButton.TabStop = true;
            this.selectFileRadioButton.UseVisualStyleBackColor = true;
            //
            // loadRadioButton
            //
            resources.ApplyResources(this.loadRadioButton, "loadRadioButton");
            this.loadRadioButton.Name = "loadRadioButton";
            this.loadRadioButton.TabStop = true;
            this.loadRadioButton.UseVisualStyleBackColor = true;
            //
            // ExternalReferenceFileSettingPanel
            //
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = AutoScaleMode.Font;
            this.Controls.Add(this.panel1);
            this.Name = "ExternalReferenceFileSettingPanel";
            this.panel1.ResumeLayout(false);
            this.panel1.PerformLayout();
            this.ResumeLayout(false);
        }

        /// <summary>
        /// The getter checks Load, then Skip, then SelectFile, and returns Load if no button is
        /// checked. The setter maps any unrecognised value to Load; checking one button clears the
        /// others because all three share panel1.
        /// </summary>
        public ExternalReferenceLoadMethod LoadMethod
        {
            get
            {
                if (this.loadRadioButton.Checked)
                    return ExternalReferenceLoadMethod.Load;
                else if (this.skipRadioButton.Checked)
                    return ExternalReferenceLoadMethod.Skip;
                else if (this.selectFileRadioButton.Checked)
                    return ExternalReferenceLoadMethod.SelectFile;
                return ExternalReferenceLoadMethod.Load;
            }
            set
            {
                if (value == ExternalReferenceLoadMethod.Load)
                    this.loadRadioButton.Checked = true;
                else if (value == ExternalReferenceLoadMethod.Skip)
                    this.skipRadioButton.Checked = true;
                else if (value == ExternalReferenceLoadMethod.SelectFile)
                    this.selectFileRadioButton.Checked = true;
                else
                    this.loadRadioButton.Checked = true;
            }
        }

        public virtual void ImportSettings(LocalSettingsData data)
        {
            // Falls back to Load when the setting is absent.
            this.LoadMethod = data.LocalSettings.GetEnum(
                "ExternalReferenceFileSetting.LoadMethod", ExternalReferenceLoadMethod.Load);
        }

        public virtual void ExportSettings(LocalSettingsData data, LocalSettingsStatus status)
        {
            // This is the same key ImportSettings reads, so an export followed by an import
            // restores the choice.
            var key = "ExternalReferenceFileSetting.LoadMethod";
            data.LocalSettings.SetValue(key, this.LoadMethod);
        }

        public virtual void UpdatePanel(ILocalSettingsDialog dialog) { }

        public virtual void OnActionMessage(LocalSettingsPanelActionMessageArgs args) { }

        protected override void Dispose(bool disposing)
        {
            if (disposing && this.components != null)
                this.components.Dispose();
            base.Dispose(disposing);
        }
    }
}
