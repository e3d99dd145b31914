namespace ValleLia.Commands.Drawing
{
    partial class LayoutSizeChangeDialog
    {
        private System.ComponentModel.Container components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(LayoutSizeChangeDialog));
            this.cancelButton = new System.Windows.Forms.Button();
            this.okButton = new System.Windows.Forms.Button();
            this.paperComboBox = new ValleLia.Forms.Controls.ComboBoxWithHeadline();
            this.heightTextBox = new ValleLia.Forms.Controls.TextBoxWithHeadline();
            this.widthTextBox = new ValleLia.Forms.Controls.TextBoxWithHeadline();
            this.checkBoxStretchViewScale = new System.Windows.Forms.CheckBox();
            this.helpIcon1 = new ValleLia.Forms.Controls.HelpIcon();
            this.viewScaleComboBox = new ValleLia.Forms.Controls.ComboBoxWithHeadline();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.label3 = new System.Windows.Forms.Label();
            this.labelViewScale = new System.Windows.Forms.Label();
            this.groupBox1.SuspendLayout();
            this.SuspendLayout();
            // 
            // cancelButton
            // 
            resources.ApplyResources(this.cancelButton, "cancelButton");
            this.cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.cancelButton.Name = "cancelButton";
            this.cancelButton.UseVisualStyleBackColor = true;
            // 
            // okButton
            // 
            resources.ApplyResources(this.okButton, "okButton");
            this.okButton.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.okButton.Name = "okButton";
            this.okButton.UseVisualStyleBackColor = true;
            // 
            // paperComboBox
            // 
            resources.ApplyResources(this.paperComboBox, "paperComboBox");
            this.paperComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.paperComboBox.Name = "paperComboBox";
            this.paperComboBox.SelectedIndexChanged += new System.EventHandler(this.paperComboBox_SelectedIndexChanged);
            // 
            // heightTextBox
            // 
            resources.ApplyResources(this.heightTextBox, "heightTextBox");
            this.heightTextBox.Name = "heightTextBox";
            this.heightTextBox.ValueType = ValleLia.Forms.Controls.ValueType.Double;
            this.heightTextBox.TextChanged += new System.EventHandler(this.heightTextBox_TextChanged);
            // 
            // widthTextBox
            // 
            resources.ApplyResources(this.widthTextBox, "widthTextBox");
            this.widthTextBox.Name = "widthTextBox";
            this.widthTextBox.ValueType = ValleLia.Forms.Controls.ValueType.Double;
            this.widthTextBox.TextChanged += new System.EventHandler(this.widthTextBox_TextChanged);
            // 
            // checkBoxStretchViewScale
            // 
            resources.ApplyResources(this.checkBoxStretchViewScale, "checkBoxStretchViewScale");
            this.checkBoxStretchViewScale.Name = "checkBoxStretchViewScale";
            this.checkBoxStretchViewScale.UseVisualStyleBackColor = true;
            this.checkBoxStretchViewScale.CheckedChanged += new System.EventHandler(this.checkBoxStretchViewScale_CheckedChanged);
            // 
            // helpIcon1
            // 
            resources.ApplyResources(this.helpIcon1, "helpIcon1");
            this.helpIcon1.Name = "helpIcon1";
            this.helpIcon1.PageName = "LayoutSizeChangeDialog";
            // 
            // viewScaleComboBox
            // 
            resources.ApplyResources(this.viewScaleComboBox, "viewScaleComboBox");
            this.viewScaleComboBox.Name = "viewScaleComboBox";
            this.viewScaleComboBox.ValueType = ValleLia.Forms.Controls.ValueType.Double;
            // 
            // groupBox1
            // 
            resources.ApplyResources(this.groupBox1, "groupBox1");
            this.groupBox1.Controls.Add(this.label3);
            this.groupBox1.Controls.Add(this.labelViewScale);
            this.groupBox1.Controls.Add(this.checkBoxStretchViewScale);
            this.groupBox1.Controls.Add(this.viewScaleComboBox);
            this.groupBox1.Controls.Add(this.helpIcon1);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.TabStop = false;
            // 
            // label3
            // 
            resources.ApplyResources(this.label3, "label3");
            this.label3.Name = "label3";
            // 
            // labelViewScale
            // 
            resources.ApplyResources(this.labelViewScale, "labelViewScale");
            this.labelViewScale.Name = "labelViewScale";
            // 
            // LayoutSizeChangeDialog
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.CancelButton = this.cancelButton;
            this.Controls.Add(this.groupBox1);
            this.Controls.Add(this.paperComboBox);
            this.Controls.Add(this.heightTextBox);
            this.Controls.Add(this.widthTextBox);
            this.Controls.Add(this.cancelButton);
            this.Controls.Add(this.okButton);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "LayoutSizeChangeDialog";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.Load += new System.EventHandler(this.LayoutSizeChangeDialog_Load);
            this.groupBox1.ResumeLayout(false);
            this.groupBox1.PerformLayout();
            this.ResumeLayout(false);
        }

        private System.Windows.Forms.Button cancelButton;
        private System.Windows.Forms.Button okButton;
        private ValleLia.Forms.Controls.ComboBoxWithHeadline paperComboBox;
        private ValleLia.Forms.Controls.TextBoxWithHeadline heightTextBox;
        private ValleLia.Forms.Controls.TextBoxWithHeadline widthTextBox;
        private System.Windows.Forms.CheckBox checkBoxStretchViewScale;
        private ValleLia.Forms.Controls.HelpIcon helpIcon1;
        private ValleLia.Forms.Controls.ComboBoxWithHeadline viewScaleComboBox;
        private System.Windows.Forms.GroupBox groupBox1;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.Label labelViewScale;
    }
}
