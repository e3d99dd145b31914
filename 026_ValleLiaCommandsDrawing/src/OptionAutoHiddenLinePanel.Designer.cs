namespace ValleLia.Commands.Drawing {
    partial class OptionAutoHiddenLinePanel {
        private System.Windows.Forms.CheckBox autoHiddenCheckBox;
        private System.Windows.Forms.Button settingButton;
        private global::ValleLia.Forms.Controls.TextBoxWithHeadline timeTextBox;
        private System.Windows.Forms.Button aroundViewSettingButton;
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing) {
            if(disposing && (components != null)) {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent() {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(OptionAutoHiddenLinePanel));
            this.autoHiddenCheckBox = new System.Windows.Forms.CheckBox();
            this.settingButton = new System.Windows.Forms.Button();
            this.timeTextBox = new global::ValleLia.Forms.Controls.TextBoxWithHeadline();
            this.aroundViewSettingButton = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // autoHiddenCheckBox
            // 
            resources.ApplyResources(this.autoHiddenCheckBox, "autoHiddenCheckBox");
            this.autoHiddenCheckBox.Name = "autoHiddenCheckBox";
            this.autoHiddenCheckBox.UseVisualStyleBackColor = true;
            // 
            // settingButton
            // 
            resources.ApplyResources(this.settingButton, "settingButton");
            this.settingButton.Name = "settingButton";
            this.settingButton.UseVisualStyleBackColor = true;
            this.settingButton.Click += new System.EventHandler(this.SettingButton_Click);
            // 
            // timeTextBox
            // 
            resources.ApplyResources(this.timeTextBox, "timeTextBox");
            this.timeTextBox.Name = "timeTextBox";
            this.timeTextBox.ValueType = global::ValleLia.Forms.Controls.ValueType.Double;
            // 
            // aroundViewSettingButton
            // 
            resources.ApplyResources(this.aroundViewSettingButton, "aroundViewSettingButton");
            this.aroundViewSettingButton.Name = "aroundViewSettingButton";
            this.aroundViewSettingButton.UseVisualStyleBackColor = true;
            this.aroundViewSettingButton.Click += new System.EventHandler(this.AroundViewSettingButton_Click);
            // 
            // OptionAutoHiddenLinePanel
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.Controls.Add(this.timeTextBox);
            this.Controls.Add(this.aroundViewSettingButton);
            this.Controls.Add(this.settingButton);
            this.Controls.Add(this.autoHiddenCheckBox);
            this.Name = "OptionAutoHiddenLinePanel";
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
