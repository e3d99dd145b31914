/*
 * Shows an ElectricReplaceSymbolPanel, built from the given command, above an OK/Cancel button
 * pair, and exposes that panel through SymbolPanel so the caller can read it after the dialog
 * closes; either button sets DialogResult, which closes the form when it is shown modally.
 */
namespace ValleLia.Commands.Electric
{
    using System;
    using System.ComponentModel;
    using System.Drawing;
    using System.Runtime.ExceptionServices;
    using System.Windows.Forms;

    public class ElectricReplaceDialog : Form
    {
        private Button cancelButton;
        private Button okButton;
        private Container components;
        private ElectricReplaceSymbolPanel symbolPanel;

        public ElectricReplaceDialog(ElectricReplace command)
        {
            // Stays false until every step succeeds, so if any step throws, the finally block
            // disposes the partly built form before the exception propagates.
            bool initialized = false;
            try
            {
                this.InitializeComponent();
                // InitializeComponent sets the border to None, so this must run after it to make
                // the dialog resizable.
                this.FormBorderStyle = FormBorderStyle.Sizable;
                ValleLia.Application.DpiHelper.SetupDefaultFont(this);
                ElectricReplaceSymbolPanel symbolPanel2 = new ElectricReplaceSymbolPanel(command);
                this.symbolPanel = symbolPanel2;
                ElectricReplaceSymbolPanel symbolPanel = this.symbolPanel;
                symbolPanel.Anchor = ((AnchorStyles.Top | AnchorStyles.Bottom) | AnchorStyles.Left) | AnchorStyles.Right;
                symbolPanel.Location = new Point(0, 0);
                // Sized after InitializeComponent has placed the buttons: the panel spans the full
                // client width and reaches down to the OK button's top edge, and its four-side
                // anchor keeps that gap when the form is resized.
                symbolPanel.Size = new Size(this.ClientSize.Width, this.okButton.Top);
                symbolPanel.TabIndex = 0;
                ElectricReplaceSymbolPanel symbolPanel3 = symbolPanel;
                this.Controls.Add(symbolPanel3);
                GC.KeepAlive(this);
                initialized = true;
            }
            finally
            {
                if (!initialized)
                {
                    base.Dispose(true);
                }
            }
        }

        /// <summary>
        /// base.Dispose(true) sits in the finally block, so it still runs after the early return
        /// even if disposing the container throws.
        /// </summary>
        [HandleProcessCorruptedStateExceptions]
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                try
                {
                    Container container = this.components;
                    if (container != null)
                    {
                        container.Dispose();
                    }
                    GC.KeepAlive(this);
                    return;
                }
                finally
                {
                    base.Dispose(true);
                }
            }
            base.Dispose(false);
        }

        private void InitializeComponent()
        {
            ComponentResourceManager resources = new ComponentResourceManager(typeof(ElectricReplaceDialog));
            this.cancelButton = new Button();
            this.okButton = new Button();
            base.SuspendLayout();
            resources.ApplyResources(this.cancelButton, "cancelButton");
            this.cancelButton.DialogResult = DialogResult.Cancel;
            this.cancelButton.Name = "cancelButton";
            this.cancelButton.UseVisualStyleBackColor = true;
            this.cancelButton.Click += this.cancelButton_Click;
            resources.ApplyResources(this.okButton, "okButton");
            this.okButton.Name = "okButton";
            this.okButton.UseVisualStyleBackColor = true;
            this.okButton.Click += this.okButton_Click;
            this.AcceptButton = this.okButton;
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = AutoScaleMode.Dpi;
            this.CancelButton = this.cancelButton;
            Button cancel = this.cancelButton;
            this.Controls.Add(cancel);
            Button ok = this.okButton;
            this.Controls.Add(ok);
            this.FormBorderStyle = FormBorderStyle.None;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "ElectricReplaceDialog";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            base.ResumeLayout(false);
        }

        public ElectricReplaceSymbolPanel SymbolPanel
        {
            get
            {
                return this.symbolPanel;
            }
        }

        protected void okButton_Click(object sender, EventArgs e)
        {
            this.DialogResult = DialogResult.OK;
        }

        protected void cancelButton_Click(object sender, EventArgs e)
        {
            this.DialogResult = DialogResult.Cancel;
        }
    }
}
