namespace ValleLia.Commands.Drawing {
    partial class BeamPenetrationViewportCreateSettingPanel {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing) {
            if (disposing && (components != null)) {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent() {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(BeamPenetrationViewportCreateSettingPanel));
            this.settingValueBox = new ValleLia.Forms.Controls.ValueBox();
            this.settingButton = new ValleLia.Forms.Controls.FlatButton();
            this.SuspendLayout();
            // 
            // settingValueBox
            // 
            resources.ApplyResources(this.settingValueBox, "settingValueBox");
            this.settingValueBox.Name = "settingValueBox";
            this.settingValueBox.Style = ValleLia.Forms.Controls.ValueBoxStyle.DropDownList;
            // 
            // settingButton
            // 
            resources.ApplyResources(this.settingButton, "settingButton");
            this.settingButton.ButtonImageKey = "Main.LocalSettings";
            this.settingButton.FlatStyle = false;
            this.settingButton.Name = "settingButton";
            this.settingButton.ShowImage = true;
            this.settingButton.ButtonClick += new System.EventHandler(this.SettingButtonClick);
            // 
            // BeamPenetrationViewportCreateSettingPanel
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.Controls.Add(this.settingValueBox);
            this.Controls.Add(this.settingButton);
            this.Name = "BeamPenetrationViewportCreateSettingPanel";
            this.ResumeLayout(false);
        }

        #endregion

        private ValleLia.Forms.Controls.ValueBox settingValueBox;
        private ValleLia.Forms.Controls.FlatButton settingButton;
    }
}
