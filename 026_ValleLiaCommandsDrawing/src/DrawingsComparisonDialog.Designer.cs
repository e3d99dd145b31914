namespace ValleLia.Commands.Drawing
{
    using ValleLia.Forms.Controls;
    using System;
    using System.ComponentModel;
    using System.Resources;
    using System.Runtime.ExceptionServices;

    partial class DrawingsComparisonDialog
    {
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Button cancelButton;
        private System.Windows.Forms.Button okButton;
        private ValleLia.Forms.Controls.ImageComboBox beforeComboBox;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.Label label3;
        private ValleLia.Forms.Controls.ImageComboBox afterComboBox;
        private System.Windows.Forms.PictureBox afterColorBox;
        private System.Windows.Forms.PictureBox beforeColorBox;
        private ValleLia.Forms.Controls.FlatButton flatButtonTerget;

        [HandleProcessCorruptedStateExceptions]
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                try
                {
                    this.DisposeComponents();
                }
                finally
                {
                    base.Dispose(disposing);
                }
            }
            else
            {
                base.Dispose(disposing);
            }
        }

        private void InitializeComponent()
        {
            ComponentResourceManager resources = new ComponentResourceManager(typeof(DrawingsComparisonDialog));
            this.label1 = new System.Windows.Forms.Label();
            this.cancelButton = new System.Windows.Forms.Button();
            this.okButton = new System.Windows.Forms.Button();
            this.label2 = new System.Windows.Forms.Label();
            this.label3 = new System.Windows.Forms.Label();
            this.afterColorBox = new System.Windows.Forms.PictureBox();
            this.beforeColorBox = new System.Windows.Forms.PictureBox();
            this.afterComboBox = new ValleLia.Forms.Controls.ImageComboBox();
            this.beforeComboBox = new ValleLia.Forms.Controls.ImageComboBox();
            this.flatButtonTerget = new ValleLia.Forms.Controls.FlatButton();
            ((ISupportInitialize)this.afterColorBox).BeginInit();
            ((ISupportInitialize)this.beforeColorBox).BeginInit();
            base.SuspendLayout();
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
            resources.ApplyResources(this.cancelButton, "cancelButton");
            this.cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.cancelButton.Name = "cancelButton";
            this.cancelButton.UseVisualStyleBackColor = true;
            resources.ApplyResources(this.okButton, "okButton");
            this.okButton.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.okButton.Name = "okButton";
            this.okButton.UseVisualStyleBackColor = true;
            resources.ApplyResources(this.label2, "label2");
            this.label2.Name = "label2";
            resources.ApplyResources(this.label3, "label3");
            this.label3.Name = "label3";
            resources.ApplyResources(this.afterColorBox, "afterColorBox");
            this.afterColorBox.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.afterColorBox.Name = "afterColorBox";
            this.afterColorBox.TabStop = false;
            resources.ApplyResources(this.beforeColorBox, "beforeColorBox");
            this.beforeColorBox.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.beforeColorBox.Name = "beforeColorBox";
            this.beforeColorBox.TabStop = false;
            resources.ApplyResources(this.afterComboBox, "afterComboBox");
            this.afterComboBox.BoxOnly = true;
            this.afterComboBox.ImageList = null;
            this.afterComboBox.Name = "afterComboBox";
            this.afterComboBox.Style = ValleLia.Forms.Controls.ValueBoxStyle.DropDownList;
            resources.ApplyResources(this.beforeComboBox, "beforeComboBox");
            this.beforeComboBox.BoxOnly = true;
            this.beforeComboBox.ImageList = null;
            this.beforeComboBox.Name = "beforeComboBox";
            this.beforeComboBox.Style = ValleLia.Forms.Controls.ValueBoxStyle.DropDownList;
            resources.ApplyResources(this.flatButtonTerget, "flatButtonTerget");
            this.flatButtonTerget.DropDownButton = true;
            this.flatButtonTerget.FlatStyle = false;
            this.flatButtonTerget.Name = "flatButtonTerget";
            this.flatButtonTerget.TextHorizontalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.Center;
            this.flatButtonTerget.ButtonClick += new System.EventHandler(this.flatButtonTerget_ButtonClick);
            resources.ApplyResources(this, "$this");
            base.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.CancelButton = this.cancelButton;
            base.Controls.Add(this.flatButtonTerget);
            base.Controls.Add(this.beforeColorBox);
            base.Controls.Add(this.afterColorBox);
            base.Controls.Add(this.label3);
            base.Controls.Add(this.afterComboBox);
            base.Controls.Add(this.label2);
            base.Controls.Add(this.beforeComboBox);
            base.Controls.Add(this.cancelButton);
            base.Controls.Add(this.okButton);
            base.Controls.Add(this.label1);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            base.Name = "DrawingsComparisonDialog";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            ((ISupportInitialize)this.afterColorBox).EndInit();
            ((ISupportInitialize)this.beforeColorBox).EndInit();
            base.ResumeLayout(false);
            base.PerformLayout();
        }
    }
}
