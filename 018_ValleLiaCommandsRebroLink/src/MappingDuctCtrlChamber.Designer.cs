namespace ValleLia.Commands.RebroLink
{
    using ValleLia.Forms.Controls;
    partial class MappingDuctCtrlChamber
    {
        private System.Windows.Forms.GroupBox groupBox3;
        private ComboBoxWithHeadline insulationTypeComboBox;

        private System.Windows.Forms.GroupBox groupBox1;
        private ComboBoxWithHeadline widthComboBox;
        private ComboBoxWithHeadline heightComboBox;
        private ComboBoxWithHeadline depthComboBox;
        private System.Windows.Forms.CheckBox sizeCheckBox;
        
        private System.Windows.Forms.CheckBox insulationCheckBox;
        private ComboBoxWithUnit insulationThicknessComboBox;
        private System.ComponentModel.IContainer components = null;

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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(MappingDuctCtrlChamber));
            this.groupBox3 = new System.Windows.Forms.GroupBox();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.sizeCheckBox = new System.Windows.Forms.CheckBox();
            this.heightComboBox = new ValleLia.Forms.Controls.ComboBoxWithHeadline();
            this.depthComboBox = new ValleLia.Forms.Controls.ComboBoxWithHeadline();
            this.widthComboBox = new ValleLia.Forms.Controls.ComboBoxWithHeadline();
            this.insulationTypeComboBox = new ValleLia.Forms.Controls.ComboBoxWithHeadline();
            this.insulationCheckBox = new System.Windows.Forms.CheckBox();
            this.insulationThicknessComboBox = new ValleLia.Forms.Controls.ComboBoxWithUnit();
            this.groupBox3.SuspendLayout();
            this.groupBox1.SuspendLayout();
            this.SuspendLayout();

            this.groupBox3.Controls.Add(this.groupBox1);
            this.groupBox3.Controls.Add(this.insulationTypeComboBox);
            this.groupBox3.Controls.Add(this.insulationCheckBox);
            this.groupBox3.Controls.Add(this.insulationThicknessComboBox);
            resources.ApplyResources(this.groupBox3, "groupBox3");
            this.groupBox3.Name = "groupBox3";
            this.groupBox3.TabStop = false;
            this.groupBox1.Controls.Add(this.sizeCheckBox);
            this.groupBox1.Controls.Add(this.heightComboBox);
            this.groupBox1.Controls.Add(this.depthComboBox);
            this.groupBox1.Controls.Add(this.widthComboBox);
            resources.ApplyResources(this.groupBox1, "groupBox1");
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.TabStop = false;
            resources.ApplyResources(this.sizeCheckBox, "sizeCheckBox");
            this.sizeCheckBox.Name = "sizeCheckBox";
            this.sizeCheckBox.UseVisualStyleBackColor = true;
            this.sizeCheckBox.CheckedChanged += new System.EventHandler(this.checkBoxSize_CheckedChanged);
            resources.ApplyResources(this.heightComboBox, "heightComboBox");
            this.heightComboBox.Name = "heightComboBox";
            this.heightComboBox.Style = ValleLia.Forms.Controls.ValueBoxStyle.ComboBoxStyle;
            this.heightComboBox.ValueType = ValleLia.Forms.Controls.ValueType.LENGTH;
            resources.ApplyResources(this.depthComboBox, "depthComboBox");
            this.depthComboBox.Name = "depthComboBox";
            this.depthComboBox.Style = ValleLia.Forms.Controls.ValueBoxStyle.ComboBoxStyle;
            this.depthComboBox.ValueType = ValleLia.Forms.Controls.ValueType.LENGTH;
            resources.ApplyResources(this.widthComboBox, "widthComboBox");
            this.widthComboBox.Name = "widthComboBox";
            this.widthComboBox.Style = ValleLia.Forms.Controls.ValueBoxStyle.ComboBoxStyle;
            this.widthComboBox.ValueType = ValleLia.Forms.Controls.ValueType.LENGTH;
            resources.ApplyResources(this.insulationTypeComboBox, "insulationTypeComboBox");
            this.insulationTypeComboBox.Name = "insulationTypeComboBox";
            this.insulationTypeComboBox.Style = ValleLia.Forms.Controls.ValueBoxStyle.ListStyle;
            resources.ApplyResources(this.insulationCheckBox, "insulationCheckBox");
            this.insulationCheckBox.Name = "insulationCheckBox";
            this.insulationCheckBox.UseVisualStyleBackColor = true;
            this.insulationCheckBox.CheckedChanged += new System.EventHandler(this.checkBoxInsulation_CheckedChanged);
            resources.ApplyResources(this.insulationThicknessComboBox, "insulationThicknessComboBox");
            this.insulationThicknessComboBox.BoxOnly = true;
            this.insulationThicknessComboBox.Name = "insulationThicknessComboBox";
            this.insulationThicknessComboBox.Style = ValleLia.Forms.Controls.ValueBoxStyle.ComboBoxStyle;
            this.insulationThicknessComboBox.ValueType = ValleLia.Forms.Controls.ValueType.LENGTH;
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.Controls.Add(this.groupBox3);
            this.Name = "MappingDuctCtrlChamber";
            this.groupBox3.ResumeLayout(false);
            this.groupBox3.PerformLayout();
            this.groupBox1.ResumeLayout(false);
            this.groupBox1.PerformLayout();
            this.ResumeLayout(false);

        }
    }
}
