/*
 * A small modal form for entering a custom width and height as integers. Both fields start with
 * the values saved earlier, or 640×480 if none are saved. CustomSize reads the two boxes live. The
 * values are written back to the parameters only when the form closes with OK.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using static ValleLia.Application;
using ValleLia.Forms;
using ValleLia.Forms.Controls;

namespace ValleLia.Shading
{
    public class SaveAVICustomSizeDialog : Form, IMoveFocusByEnterKey
    {
        private ValleLia.Forms.Controls.TextBoxWithHeadline widthTextBox;
        private TextBoxWithHeadline heightTextBox;
        private Button cancelButton;
        private Button okButton;
        private Container components;

        public SaveAVICustomSizeDialog()
        {
            try
            {
                this.InitializeComponent();
                // The boxes are filled after InitializeComponent has created them. If either step
                // throws, the catch block disposes the form and rethrows.
                this.widthTextBox.ValueInteger = ValleLia.Application.Parameters.GetInt32("SaveAVICustomSizeDialog.CustomWidth", 640);
                this.heightTextBox.ValueInteger = ValleLia.Application.Parameters.GetInt32("SaveAVICustomSizeDialog.CustomHeight", 480);
                GC.KeepAlive((object)this);
            }
            catch
            {
                this.Dispose(true);
                throw;
            }
        }

        private void InitializeComponent()
        {
            ComponentResourceManager resources = new ComponentResourceManager(typeof(SaveAVICustomSizeDialog));
            this.widthTextBox = new ValleLia.Forms.Controls.TextBoxWithHeadline();
            this.heightTextBox = new TextBoxWithHeadline();
            this.cancelButton = new Button();
            this.okButton = new Button();
            this.SuspendLayout();
            resources.ApplyResources((object)this.widthTextBox, "widthTextBox");
            this.widthTextBox.Name = "widthTextBox";
            this.widthTextBox.ValueType = ValleLia.Forms.Controls.ValueType.Integer;
            resources.ApplyResources((object)this.heightTextBox, "heightTextBox");
            this.heightTextBox.Name = "heightTextBox";
            this.heightTextBox.ValueType = ValleLia.Forms.Controls.ValueType.Integer;
            resources.ApplyResources((object)this.cancelButton, "cancelButton");
            this.cancelButton.DialogResult = DialogResult.Cancel;
            this.cancelButton.Name = "cancelButton";
            this.cancelButton.UseVisualStyleBackColor = true;
            resources.ApplyResources((object)this.okButton, "okButton");
            this.okButton.DialogResult = DialogResult.OK;
            this.okButton.Name = "okButton";
            this.okButton.UseVisualStyleBackColor = true;
            resources.ApplyResources((object)this, "$this");
            this.AutoScaleMode = AutoScaleMode.Dpi;
            this.CancelButton = (IButtonControl)this.cancelButton;
            this.Controls.Add((Control)this.cancelButton);
            this.Controls.Add((Control)this.okButton);
            this.Controls.Add((Control)this.heightTextBox);
            this.Controls.Add((Control)this.widthTextBox);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = nameof(SaveAVICustomSizeDialog);
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.ResumeLayout(false);
        }

        public Size CustomSize
        {
            get
            {
                // Reads the boxes every time it is called, so callers get the values as they stand
                // when the property is read, even after the form has closed.
                Size size = new Size(this.widthTextBox.ValueInteger, this.heightTextBox.ValueInteger);
                GC.KeepAlive((object)this);
                return size;
            }
        }

        public virtual void MoveFocusByEnterKey(MoveFocusByEnterKeyGroupList list)
        {
            // Registers width before height, both with 0 as the second argument, for Enter-key
            // focus movement between the two boxes.
            list.Add((Control)this.widthTextBox, 0);
            list.Add((Control)this.heightTextBox, 0);
            GC.KeepAlive((object)this);
        }

        protected override void OnFormClosed(FormClosedEventArgs e)
        {
            base.OnFormClosed(e);
            // Cancel leaves the saved size unchanged, so the next time the dialog opens it shows
            // the last size that was accepted.
            if (this.DialogResult == DialogResult.OK)
            {
                ValleLia.Application.Parameters.set_Int32("SaveAVICustomSizeDialog.CustomWidth", this.widthTextBox.ValueInteger);
                ValleLia.Application.Parameters.set_Int32("SaveAVICustomSizeDialog.CustomHeight", this.heightTextBox.ValueInteger);
            }
            GC.KeepAlive((object)this);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                try
                {
                    if (this.components != null)
                        this.components.Dispose();
                    GC.KeepAlive((object)this);
                }
                finally
                {
                    base.Dispose(true);
                }
            }
            else
                base.Dispose(false);
        }
    }
}
