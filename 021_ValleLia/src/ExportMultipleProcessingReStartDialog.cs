/*
 * Modal confirmation form whose layout and texts come from its resources; the caller passes two
 * counts and reads the button choice back as OK, Retry or Cancel through DialogResult.
 */
namespace ValleLia
{
    using System.ComponentModel;
    using System.Drawing;
    using System.Runtime.ExceptionServices;
    using System.Windows.Forms;

    public class ExportMultipleProcessingReStartDialog : Form
    {
        private Button buttonCancel;
        private Button buttonRetry;
        private Label label3;
        private Label label2;
        private Button buttonOK;
        private Label label1;
        private Label label4;
        private Label labelPrintNum1;
        private Label labelPrintNum2;
        private Container components;

        public ExportMultipleProcessingReStartDialog(int printNum1, int printNum2)
        {
            this.InitializeComponent();
            ValleLia.Application.DpiHelper.SetupDefaultFont(this);
            // Runs after InitializeComponent, which creates the labels, and replaces their
            // resource text; for example printNum1 = 3 shows "[3" followed by a fixed suffix
            // character and "]".
            this.labelPrintNum1.Text = "[" + printNum1.ToString() + "\x679a]";
            this.labelPrintNum2.Text = "[" + printNum2.ToString() + "\x679a]";
            // Set after the default font setup so this 9 pt bold font is the last one applied to
            // label2.
            this.label2.Font = new Font(this.label2.Font.FontFamily, 9f, FontStyle.Bold);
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
                // The finally block still disposes the base form if disposing the components
                // throws.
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
            ComponentResourceManager resources = new ComponentResourceManager(typeof(ExportMultipleProcessingReStartDialog));
            this.buttonCancel = new Button();
            this.buttonRetry = new Button();
            this.label3 = new Label();
            this.label2 = new Label();
            this.buttonOK = new Button();
            this.label1 = new Label();
            this.label4 = new Label();
            this.labelPrintNum1 = new Label();
            this.labelPrintNum2 = new Label();
            this.SuspendLayout();
            resources.ApplyResources(this.buttonCancel, "buttonCancel");
            this.buttonCancel.DialogResult = DialogResult.Cancel;
            this.buttonCancel.Name = "buttonCancel";
            this.buttonCancel.UseVisualStyleBackColor = true;
            resources.ApplyResources(this.buttonRetry, "buttonRetry");
            this.buttonRetry.DialogResult = DialogResult.Retry;
            this.buttonRetry.Name = "buttonRetry";
            this.buttonRetry.UseVisualStyleBackColor = true;
            resources.ApplyResources(this.label3, "label3");
            this.label3.Name = "label3";
            resources.ApplyResources(this.label2, "label2");
            this.label2.ForeColor = Color.Red;
            this.label2.Name = "label2";
            resources.ApplyResources(this.buttonOK, "buttonOK");
            this.buttonOK.DialogResult = DialogResult.OK;
            this.buttonOK.Name = "buttonOK";
            this.buttonOK.UseVisualStyleBackColor = true;
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
            resources.ApplyResources(this.label4, "label4");
            this.label4.Name = "label4";
            resources.ApplyResources(this.labelPrintNum1, "labelPrintNum1");
            this.labelPrintNum1.Name = "labelPrintNum1";
            resources.ApplyResources(this.labelPrintNum2, "labelPrintNum2");
            this.labelPrintNum2.Name = "labelPrintNum2";
            base.AcceptButton = this.buttonOK;
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = AutoScaleMode.Dpi;
            base.CancelButton = this.buttonCancel;
            base.Controls.Add(this.labelPrintNum2);
            base.Controls.Add(this.labelPrintNum1);
            base.Controls.Add(this.label4);
            base.Controls.Add(this.buttonRetry);
            base.Controls.Add(this.label3);
            base.Controls.Add(this.label2);
            base.Controls.Add(this.buttonOK);
            base.Controls.Add(this.label1);
            base.Controls.Add(this.buttonCancel);
            base.MaximizeBox = false;
            base.MinimizeBox = false;
            base.Name = "ExportMultipleProcessingReStartDialog";
            base.ShowIcon = false;
            base.ShowInTaskbar = false;
            this.ResumeLayout(false);
            base.PerformLayout();
        }
    }
}
