/*
 * A modal Windows Forms dialog for editing an emergency lighting setting as multi-line text.
 * Callers assign EmergencyLightingSettingText, show the dialog, and read the property back when
 * the result is OK. The OK and Cancel buttons set the dialog result, and Escape maps to Cancel.
 * Because the text box accepts Return and Tab, those keys edit the text instead of moving focus.
 */
namespace ValleLia.Commands.Parts
{
    using static ValleLia.Application;
    using ValleLia.Forms.Controls;
    using System;
    using System.ComponentModel;
    using System.Runtime.ExceptionServices;
    using System.Runtime.InteropServices;
    using System.Windows.Forms;

    public class EmergencyLightingSettingTextEditDialog : Form
    {
        private TextBox textBoxEmergencyLightingSetting;
        private Button buttonCancel;
        private Button buttonOK;
        private ValleLia.Forms.Controls.HelpIcon helpIcon1;
        private Container components;

        public EmergencyLightingSettingTextEditDialog()
        {
            // If InitializeComponent or the font setup throws, the partly built form is disposed
            // before the exception leaves the constructor.
            bool constructed = false;
            try
            {
                this.InitializeComponent();
                DpiHelper.SetupDefaultFont(this);
                constructed = true;
            }
            finally
            {
                if (!constructed)
                {
                    base.Dispose(true);
                }
            }
        }

        private void DisposeComponents()
        {
            if (this.components != null)
            {
                ((IDisposable)this.components).Dispose();
            }
            GC.KeepAlive(this);
        }

        private void InitializeComponent()
        {
            ComponentResourceManager resources = new ComponentResourceManager(typeof(EmergencyLightingSettingTextEditDialog));
            this.textBoxEmergencyLightingSetting = new TextBox();
            this.buttonCancel = new Button();
            this.buttonOK = new Button();
            this.helpIcon1 = new ValleLia.Forms.Controls.HelpIcon();
            this.SuspendLayout();
            this.textBoxEmergencyLightingSetting.AcceptsReturn = true;
            this.textBoxEmergencyLightingSetting.AcceptsTab = true;
            resources.ApplyResources(this.textBoxEmergencyLightingSetting, "textBoxEmergencyLightingSetting");
            this.textBoxEmergencyLightingSetting.Name = "textBoxEmergencyLightingSetting";
            resources.ApplyResources(this.buttonCancel, "buttonCancel");
            this.buttonCancel.DialogResult = DialogResult.Cancel;
            this.buttonCancel.Name = "buttonCancel";
            this.buttonCancel.UseVisualStyleBackColor = true;
            resources.ApplyResources(this.buttonOK, "buttonOK");
            this.buttonOK.DialogResult = DialogResult.OK;
            this.buttonOK.Name = "buttonOK";
            this.buttonOK.UseVisualStyleBackColor = true;
            resources.ApplyResources(this.helpIcon1, "helpIcon1");
            this.helpIcon1.Name = "helpIcon1";
            this.helpIcon1.PageName = "EmergencyLightingSettingTextEditDialog";
            base.AcceptButton = this.buttonOK;
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = AutoScaleMode.Dpi;
            base.CancelButton = this.buttonCancel;
            this.Controls.Add(this.helpIcon1);
            this.Controls.Add(this.buttonCancel);
            this.Controls.Add(this.buttonOK);
            this.Controls.Add(this.textBoxEmergencyLightingSetting);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "EmergencyLightingSettingTextEditDialog";
            base.ShowIcon = false;
            base.ShowInTaskbar = false;
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        public string EmergencyLightingSettingText
        {
            get
            {
                string text = this.textBoxEmergencyLightingSetting.Text;
                GC.KeepAlive(this);
                return text;
            }
            set
            {
                this.textBoxEmergencyLightingSetting.Text = value;
                // Select(0, 0) puts the caret at the start with nothing selected.
                this.textBoxEmergencyLightingSetting.Select(0, 0);
                GC.KeepAlive(this);
            }
        }

        [HandleProcessCorruptedStateExceptions]
        protected override void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
        {
            if (disposing)
            {
                // The try/finally makes base.Dispose(true) run even when disposing the components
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
    }
}
