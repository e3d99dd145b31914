/*
 * Modal confirmation form that shows one count in brackets with two buttons; Enter activates the
 * OK button and Escape the Cancel button.
 */
namespace ValleLia
{
    using System.ComponentModel;
    using System.Runtime.ExceptionServices;
    using System.Windows.Forms;

    public class ExportMultipleProcessingStartDialog : Form
    {
        private Button buttonOK;
        private Button buttonCancel;
        private Label label4;
        private Label labelPrintNum;
        private Container components;

        public ExportMultipleProcessingStartDialog(int printNum)
        {
            this.InitializeComponent();
            ValleLia.Application.DpiHelper.SetupDefaultFont(this);
            // Replaces the resource text once InitializeComponent has created the label; printNum
            // = 5 shows "[5" followed by a fixed suffix character and "]".
            this.labelPrintNum.Text = "[" + printNum.ToString() + "\x679a]";
        }

        [HandleProcessCorruptedStateExceptions]
        protected override void Dispose(bool disposing)
        {
            if (!disposing)
            {
                base.Dispose(false);
            }
            else
            {
                try
                {
                    if (this.components != null)
                    {
                        this.components.Dispose();
                    }
                }
                finally
                {
                    base.Dispose(true);
                }
            }
        }
        private void InitializeComponent()
        {
            ComponentResourceManager resources = new ComponentResourceManager(typeof(ExportMultipleProcessingStartDialog));
            this.buttonOK = new Button();
            this.buttonCancel = new Button();
            this.label4 = new Label();
            this.labelPrintNum = new Label();
            this.SuspendLayout();
            this.buttonOK.DialogResult = DialogResult.Retry;
            resources.ApplyResources(this.buttonOK, "buttonOK");
            this.buttonOK.Name = "buttonOK";
            this.buttonOK.UseVisualStyleBackColor = true;
            this.buttonCancel.DialogResult = DialogResult.Cancel;
            resources.ApplyResources(this.buttonCancel, "buttonCancel");
            this.buttonCancel.Name = "buttonCancel";
            this.buttonCancel.UseVisualStyleBackColor = true;
            resources.ApplyResources(this.label4, "label4");
            this.label4.Name = "label4";
            resources.ApplyResources(this.labelPrintNum, "labelPrintNum");
            this.labelPrintNum.Name = "labelPrintNum";
            base.AcceptButton = this.buttonOK;
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = AutoScaleMode.Dpi;
            base.CancelButton = this.buttonCancel;
            base.Controls.Add(this.labelPrintNum);
            base.Controls.Add(this.label4);
            base.Controls.Add(this.buttonOK);
            base.Controls.Add(this.buttonCancel);
            base.MaximizeBox = false;
            base.MinimizeBox = false;
            base.Name = "ExportMultipleProcessingStartDialog";
            base.ShowIcon = false;
            base.ShowInTaskbar = false;
            this.ResumeLayout(false);
            base.PerformLayout();
        }
    }
}
