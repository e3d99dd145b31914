namespace ValleLia.Commands.Drawing {
    using System;
    
    public partial class ViewportClipSetContextPanel {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing) {
            if (disposing && (components != null)) {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
        
        private void InitializeComponent() {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ViewportClipSetContextPanel));
            this.flatComboBox1 = new ValleLia.Forms.Controls.FlatComboBox();
            this.textBoxWithUnitHeight2 = new ValleLia.Forms.Controls.TextBoxWithUnit();
            this.textBoxWithUnitHeight1 = new ValleLia.Forms.Controls.TextBoxWithUnit();
            this.label4 = new System.Windows.Forms.Label();
            this.label1 = new System.Windows.Forms.Label();
            this.flatComboBox2 = new ValleLia.Forms.Controls.FlatComboBox();
            this.showHideAreaMarkCheckBox = new System.Windows.Forms.CheckBox();
            this.targetExternalCheckBox = new System.Windows.Forms.CheckBox();
            this.borderPicture = new System.Windows.Forms.PictureBox();
            this.panelHeight = new System.Windows.Forms.Panel();
            this.panelTarget = new System.Windows.Forms.Panel();
            this.detailButton = new ValleLia.Forms.Controls.FlatButton();
            this.targetCheckBox = new System.Windows.Forms.CheckBox();
            this.borderPicture2 = new System.Windows.Forms.PictureBox();
            this.panelDisp = new System.Windows.Forms.Panel();
            this.includeBottomCheckBox = new System.Windows.Forms.CheckBox();
            this.includeTopCheckBox = new System.Windows.Forms.CheckBox();
            ((System.ComponentModel.ISupportInitialize)(this.borderPicture)).BeginInit();
            this.panelHeight.SuspendLayout();
            this.panelTarget.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.borderPicture2)).BeginInit();
            this.panelDisp.SuspendLayout();
            this.SuspendLayout();
            // 
            // flatComboBox1
            // 
            resources.ApplyResources(this.flatComboBox1, "flatComboBox1");
            this.flatComboBox1.ItemImageKeyArray = new string[0];
            this.flatComboBox1.ItemWidth = 60;
            this.flatComboBox1.Name = "flatComboBox1";
            this.flatComboBox1.NoSelectedImageKey = null;
            this.flatComboBox1.SelectedChanged += new System.EventHandler(this.FlatComboBox1_SelectedChanged);
            // 
            // textBoxWithUnitHeight2
            // 
            resources.ApplyResources(this.textBoxWithUnitHeight2, "textBoxWithUnitHeight2");
            this.textBoxWithUnitHeight2.BoxOnly = true;
            this.textBoxWithUnitHeight2.Name = "textBoxWithUnitHeight2";
            this.textBoxWithUnitHeight2.ValueType = ValleLia.Forms.Controls.ValueType.Number;
            this.textBoxWithUnitHeight2.TextChanged += new System.EventHandler(this.TextBoxWithUnitHeight2_TextChanged);
            this.textBoxWithUnitHeight2.Validated += new System.EventHandler(this.TextBoxWithUnitHeight2_Validated);
            // 
            // textBoxWithUnitHeight1
            // 
            resources.ApplyResources(this.textBoxWithUnitHeight1, "textBoxWithUnitHeight1");
            this.textBoxWithUnitHeight1.BoxOnly = true;
            this.textBoxWithUnitHeight1.Name = "textBoxWithUnitHeight1";
            this.textBoxWithUnitHeight1.ValueType = ValleLia.Forms.Controls.ValueType.Number;
            this.textBoxWithUnitHeight1.TextChanged += new System.EventHandler(this.TextBoxWithUnitHeight1_TextChanged);
            this.textBoxWithUnitHeight1.Validated += new System.EventHandler(this.TextBoxWithUnitHeight1_Validated);
            // 
            // label4
            // 
            resources.ApplyResources(this.label4, "label4");
            this.label4.Name = "label4";
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
            // 
            // flatComboBox2
            // 
            resources.ApplyResources(this.flatComboBox2, "flatComboBox2");
            this.flatComboBox2.ItemImageKeyArray = new string[0];
            this.flatComboBox2.ItemWidth = 60;
            this.flatComboBox2.Name = "flatComboBox2";
            this.flatComboBox2.NoSelectedImageKey = null;
            this.flatComboBox2.SelectedChanged += new System.EventHandler(this.FlatComboBox2_SelectedChanged);
            // 
            // showHideAreaMarkCheckBox
            // 
            resources.ApplyResources(this.showHideAreaMarkCheckBox, "showHideAreaMarkCheckBox");
            this.showHideAreaMarkCheckBox.Name = "showHideAreaMarkCheckBox";
            this.showHideAreaMarkCheckBox.UseVisualStyleBackColor = true;
            this.showHideAreaMarkCheckBox.CheckedChanged += new System.EventHandler(this.ShowHideAreaMarkCheckBox_CheckedChanged);
            // 
            // targetExternalCheckBox
            // 
            resources.ApplyResources(this.targetExternalCheckBox, "targetExternalCheckBox");
            this.targetExternalCheckBox.Name = "targetExternalCheckBox";
            this.targetExternalCheckBox.UseVisualStyleBackColor = true;
            this.targetExternalCheckBox.CheckedChanged += new System.EventHandler(this.TargetExternalCheckBox_CheckedChanged);
            // 
            // borderPicture
            // 
            resources.ApplyResources(this.borderPicture, "borderPicture");
            this.borderPicture.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.borderPicture.Name = "borderPicture";
            this.borderPicture.TabStop = false;
            // 
            // panelHeight
            // 
            resources.ApplyResources(this.panelHeight, "panelHeight");
            this.panelHeight.Controls.Add(this.label1);
            this.panelHeight.Controls.Add(this.flatComboBox1);
            this.panelHeight.Controls.Add(this.label4);
            this.panelHeight.Controls.Add(this.textBoxWithUnitHeight1);
            this.panelHeight.Controls.Add(this.textBoxWithUnitHeight2);
            this.panelHeight.Controls.Add(this.flatComboBox2);
            this.panelHeight.Name = "panelHeight";
            // 
            // panelTarget
            // 
            resources.ApplyResources(this.panelTarget, "panelTarget");
            this.panelTarget.Controls.Add(this.detailButton);
            this.panelTarget.Controls.Add(this.targetCheckBox);
            this.panelTarget.Controls.Add(this.targetExternalCheckBox);
            this.panelTarget.Name = "panelTarget";
            // 
            // detailButton
            // 
            resources.ApplyResources(this.detailButton, "detailButton");
            this.detailButton.DropDownButton = true;
            this.detailButton.FlatStyle = false;
            this.detailButton.Name = "detailButton";
            this.detailButton.TextHorizontalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.Left;
            this.detailButton.ButtonClick += new System.EventHandler(this.DetailButton_ButtonClick);
            // 
            // targetCheckBox
            // 
            resources.ApplyResources(this.targetCheckBox, "targetCheckBox");
            this.targetCheckBox.Name = "targetCheckBox";
            this.targetCheckBox.UseVisualStyleBackColor = true;
            this.targetCheckBox.CheckedChanged += new System.EventHandler(this.TargetCheckBox_CheckedChanged);
            // 
            // borderPicture2
            // 
            resources.ApplyResources(this.borderPicture2, "borderPicture2");
            this.borderPicture2.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.borderPicture2.Name = "borderPicture2";
            this.borderPicture2.TabStop = false;
            // 
            // panelDisp
            // 
            resources.ApplyResources(this.panelDisp, "panelDisp");
            this.panelDisp.Controls.Add(this.includeBottomCheckBox);
            this.panelDisp.Controls.Add(this.showHideAreaMarkCheckBox);
            this.panelDisp.Controls.Add(this.includeTopCheckBox);
            this.panelDisp.Name = "panelDisp";
            // 
            // includeBottomCheckBox
            // 
            resources.ApplyResources(this.includeBottomCheckBox, "includeBottomCheckBox");
            this.includeBottomCheckBox.Name = "includeBottomCheckBox";
            this.includeBottomCheckBox.UseVisualStyleBackColor = true;
            this.includeBottomCheckBox.CheckedChanged += new System.EventHandler(this.IncludeBottomCheckBox_CheckedChanged);
            // 
            // includeTopCheckBox
            // 
            resources.ApplyResources(this.includeTopCheckBox, "includeTopCheckBox");
            this.includeTopCheckBox.Name = "includeTopCheckBox";
            this.includeTopCheckBox.UseVisualStyleBackColor = true;
            this.includeTopCheckBox.CheckedChanged += new System.EventHandler(this.IncludeTopCheckBox_CheckedChanged);
            // 
            // ViewportClipSetContextPanel
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.Controls.Add(this.panelDisp);
            this.Controls.Add(this.borderPicture2);
            this.Controls.Add(this.panelTarget);
            this.Controls.Add(this.panelHeight);
            this.Controls.Add(this.borderPicture);
            this.Name = "ViewportClipSetContextPanel";
            ((System.ComponentModel.ISupportInitialize)(this.borderPicture)).EndInit();
            this.panelHeight.ResumeLayout(false);
            this.panelTarget.ResumeLayout(false);
            this.panelTarget.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.borderPicture2)).EndInit();
            this.panelDisp.ResumeLayout(false);
            this.panelDisp.PerformLayout();
            this.ResumeLayout(false);
        }

        private ValleLia.Forms.Controls.TextBoxWithUnit textBoxWithUnitHeight2;

        private ValleLia.Forms.Controls.TextBoxWithUnit textBoxWithUnitHeight1;

        private System.Windows.Forms.Label label4;

        private System.Windows.Forms.Label label1;

        private ValleLia.Forms.Controls.FlatComboBox flatComboBox1;

        private ValleLia.Forms.Controls.FlatComboBox flatComboBox2;
        
        private System.Windows.Forms.CheckBox showHideAreaMarkCheckBox;

        private System.Windows.Forms.CheckBox targetExternalCheckBox;

        private System.Windows.Forms.PictureBox borderPicture;
        
        private System.Windows.Forms.Panel panelHeight;
        
        private System.Windows.Forms.Panel panelTarget;
       
        private System.Windows.Forms.PictureBox borderPicture2;

        private System.Windows.Forms.Panel panelDisp;
        
        private System.Windows.Forms.CheckBox includeBottomCheckBox;
        
        private System.Windows.Forms.CheckBox includeTopCheckBox;

        private System.Windows.Forms.CheckBox targetCheckBox;

        private ValleLia.Forms.Controls.FlatButton detailButton;
    }
}
