namespace ValleLia.Shading {
    using System;
    using System.ComponentModel;
    using System.Windows.Forms;
    public partial class ShadingMarkupSubCloudPanel {
        private ValleLia.Forms.Controls.ComboBoxWithHeadline cloudSizeComboBox;
        private ValleLia.Forms.Controls.ComboBoxWithHeadline penWidthComboBox;
        private ValleLia.Forms.Controls.RGBColorButton penBackColorButton;
        private ValleLia.Forms.Controls.RGBColorButton penColorButton;
        private System.Windows.Forms.CheckBox fillCheckBox;
        private System.Windows.Forms.ToolTip toolTip1;
        private System.ComponentModel.IContainer components;

        protected override void Dispose(bool disposing) {
            if (disposing && (components != null)) {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent() {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ShadingMarkupSubCloudPanel));
            this.cloudSizeComboBox = new ValleLia.Forms.Controls.ComboBoxWithHeadline();
            this.penWidthComboBox = new ValleLia.Forms.Controls.ComboBoxWithHeadline();
            this.penBackColorButton = new ValleLia.Forms.Controls.RGBColorButton();
            this.penColorButton = new ValleLia.Forms.Controls.RGBColorButton();
            this.fillCheckBox = new System.Windows.Forms.CheckBox();
            this.toolTip1 = new System.Windows.Forms.ToolTip(this.components);
            this.SuspendLayout();
            // 
            // cloudSizeComboBox
            // 
            resources.ApplyResources(this.cloudSizeComboBox, "cloudSizeComboBox");
            this.cloudSizeComboBox.Name = "cloudSizeComboBox";
            this.toolTip1.SetToolTip(this.cloudSizeComboBox, resources.GetString("cloudSizeComboBox.ToolTip"));
            this.cloudSizeComboBox.ValueType = ValleLia.Forms.Controls.ValueType.Single;
            this.cloudSizeComboBox.TextChanged += new System.EventHandler(this.CloudSizeComboBox_TextChanged);
            // 
            // penWidthComboBox
            // 
            resources.ApplyResources(this.penWidthComboBox, "penWidthComboBox");
            this.penWidthComboBox.Name = "penWidthComboBox";
            this.toolTip1.SetToolTip(this.penWidthComboBox, resources.GetString("penWidthComboBox.ToolTip"));
            this.penWidthComboBox.ValueType = ValleLia.Forms.Controls.ValueType.Single;
            this.penWidthComboBox.TextChanged += new System.EventHandler(this.PenWidthComboBox_TextChanged);
            // 
            // penBackColorButton
            // 
            resources.ApplyResources(this.penBackColorButton, "penBackColorButton");
            this.penBackColorButton.Name = "penBackColorButton";
            this.penBackColorButton.RecentKey = "ShadingMarkup";
            this.penBackColorButton.SelectedColor = 0u;
            this.toolTip1.SetToolTip(this.penBackColorButton, resources.GetString("penBackColorButton.ToolTip"));
            this.penBackColorButton.SelectedColorChanged += new System.EventHandler(this.PenBackColorButton_SelectedColorChanged);
            // 
            // penColorButton
            // 
            resources.ApplyResources(this.penColorButton, "penColorButton");
            this.penColorButton.EnabledZeroColor = false;
            this.penColorButton.Name = "penColorButton";
            this.penColorButton.RecentKey = "ShadingMarkup";
            this.penColorButton.SelectedColor = 0u;
            this.toolTip1.SetToolTip(this.penColorButton, resources.GetString("penColorButton.ToolTip"));
            this.penColorButton.SelectedColorChanged += new System.EventHandler(this.PenColorButton_SelectedColorChanged);
            // 
            // fillCheckBox
            // 
            resources.ApplyResources(this.fillCheckBox, "fillCheckBox");
            this.fillCheckBox.Name = "fillCheckBox";
            this.toolTip1.SetToolTip(this.fillCheckBox, resources.GetString("fillCheckBox.ToolTip"));
            this.fillCheckBox.UseVisualStyleBackColor = true;
            this.fillCheckBox.CheckedChanged += new System.EventHandler(this.FillCheckBox_CheckedChanged);
            // 
            // ShadingMarkupSubCloudPanel
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.Controls.Add(this.cloudSizeComboBox);
            this.Controls.Add(this.penWidthComboBox);
            this.Controls.Add(this.penBackColorButton);
            this.Controls.Add(this.penColorButton);
            this.Controls.Add(this.fillCheckBox);
            this.Name = "ShadingMarkupSubCloudPanel";
            this.toolTip1.SetToolTip(this, resources.GetString("$this.ToolTip"));
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
