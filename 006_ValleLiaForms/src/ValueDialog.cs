/*
 * Shows a resizable prompt for a single value whose ValueBox callers configure directly, with an
 * option to keep OK disabled while the value is empty.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace ValleLia.Forms
{
    public class ValueDialog : Form
    {
        private Button cancelButton;
        private Button okButton;
        private Forms.Controls.ValueBox valueBox;
        private System.ComponentModel.Container components = null;
        private bool disableWhenEmpty;

        public ValueDialog()
        {
            InitializeComponent();
            ValleLia.Application.DpiHelper.SetupDefaultFont(this);
            FormBorderStyle = FormBorderStyle.Sizable;

            // The size after font setup becomes the minimum. The maximum keeps that height but
            // allows a width of ToDevice(1280), so the dialog can only stretch horizontally.
            Size minSize = this.Size;
            this.MinimumSize = minSize;

            Size maxSize = new Size(ValleLia.Application.DpiHelper.ToDevice(1280), this.Height);
            this.MaximumSize = maxSize;
        }

        public Forms.Controls.ValueBox ValueBox { get { return (this.valueBox); } }

        public bool DisableWhenEmpty
        {
            get
            {
                return (this.disableWhenEmpty);
            }
            // The setter updates OK at once: turning the flag on with an empty value disables OK,
            // and turning it off enables OK again.
            set
            {
                this.disableWhenEmpty = value;
                if (value == true)
                {
                    this.okButton.Enabled = !string.IsNullOrEmpty(this.valueBox.Value);
                }
                else
                {
                    this.okButton.Enabled = true;
                }
            }
        }

        /// <summary>
        /// Does nothing while the flag is off, leaving OK as the setter last set it.
        /// </summary>
        void ValueBox_ValueChanged(object sender, EventArgs e)
        {
            if (disableWhenEmpty == true)
            {
                okButton.Enabled = !string.IsNullOrEmpty(this.valueBox.Value);
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                try
                {
                    if (components != null)
                        components.Dispose();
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

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ValueDialog));
            this.cancelButton = new Button();
            this.okButton = new Button();
            this.valueBox = new Forms.Controls.ValueBox();
            this.SuspendLayout();
            // 
            // cancelButton
            // 
            resources.ApplyResources(this.cancelButton, "cancelButton");
            this.cancelButton.DialogResult = DialogResult.Cancel;
            this.cancelButton.Name = "cancelButton";
            this.cancelButton.UseVisualStyleBackColor = true;
            // 
            // okButton
            // 
            resources.ApplyResources(this.okButton, "okButton");
            this.okButton.DialogResult = DialogResult.OK;
            this.okButton.Name = "okButton";
            this.okButton.UseVisualStyleBackColor = true;
            // 
            // valueBox
            // 
            resources.ApplyResources(this.valueBox, "valueBox");
            this.valueBox.Name = "valueBox";
            this.valueBox.ValueChanged += new EventHandler(this.ValueBox_ValueChanged);
            // 
            // ValueDialog
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = AutoScaleMode.Dpi;
            this.CancelButton = this.cancelButton;
            this.Controls.Add(this.cancelButton);
            this.Controls.Add(this.okButton);
            this.Controls.Add(this.valueBox);
            this.FormBorderStyle = FormBorderStyle.None;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "ValueDialog";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.ResumeLayout(false);
        }
    }
}
