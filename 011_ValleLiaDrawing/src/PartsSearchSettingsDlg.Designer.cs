namespace ValleLia.Drawing
{
    partial class PartsSearchSettingsDlg
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.Container components = null;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
                if (this.components != null)
                    this.components.Dispose();
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// This method is required for Windows Forms designer support.
        /// Do not change the method contents inside the source code editor. The Forms designer might
        /// not be able to load this method if it was changed manually.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(PartsSearchSettingsDlg));
            this.buttonSettingsDebug = new ValleLia.Forms.Controls.FlatButton();
            this.checkBoxMoveCenter = new System.Windows.Forms.CheckBox();
            this.checkBoxOnViewport = new System.Windows.Forms.CheckBox();
            this.checkBoxOnCG = new System.Windows.Forms.CheckBox();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.groupBox1.SuspendLayout();
            this.SuspendLayout();
            // 
            // buttonSettingsDebug
            // 
            resources.ApplyResources(this.buttonSettingsDebug, "buttonSettingsDebug");
            this.buttonSettingsDebug.ButtonImageKey = "CommandPanel";
            this.buttonSettingsDebug.Name = "buttonSettingsDebug";
            this.buttonSettingsDebug.ShowImage = true;
            this.buttonSettingsDebug.TextHorizontalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.Center;
            this.buttonSettingsDebug.ButtonClick += new System.EventHandler(this.buttonSettingsDebug_Click);
            // 
            // checkBoxMoveCenter
            // 
            resources.ApplyResources(this.checkBoxMoveCenter, "checkBoxMoveCenter");
            this.checkBoxMoveCenter.Name = "checkBoxMoveCenter";
            this.checkBoxMoveCenter.UseVisualStyleBackColor = true;
            // 
            // checkBoxOnViewport
            // 
            resources.ApplyResources(this.checkBoxOnViewport, "checkBoxOnViewport");
            this.checkBoxOnViewport.Name = "checkBoxOnViewport";
            this.checkBoxOnViewport.UseVisualStyleBackColor = true;
            // 
            // checkBoxOnCG
            // 
            resources.ApplyResources(this.checkBoxOnCG, "checkBoxOnCG");
            this.checkBoxOnCG.Name = "checkBoxOnCG";
            this.checkBoxOnCG.UseVisualStyleBackColor = true;
            // 
            // groupBox1
            // 
            resources.ApplyResources(this.groupBox1, "groupBox1");
            this.groupBox1.Controls.Add(this.buttonSettingsDebug);
            this.groupBox1.Controls.Add(this.checkBoxMoveCenter);
            this.groupBox1.Controls.Add(this.checkBoxOnCG);
            this.groupBox1.Controls.Add(this.checkBoxOnViewport);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.TabStop = false;
            // 
            // PartsSearchSettingsDlg
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.ControlBox = false;
            this.Controls.Add(this.groupBox1);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "PartsSearchSettingsDlg";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.groupBox1.ResumeLayout(false);
            this.groupBox1.PerformLayout();
            this.ResumeLayout(false);

        }

        #endregion

        private ValleLia.Forms.Controls.FlatButton buttonSettingsDebug;
        private System.Windows.Forms.CheckBox checkBoxMoveCenter;
        private System.Windows.Forms.CheckBox checkBoxOnViewport;
        private System.Windows.Forms.CheckBox checkBoxOnCG;
        private System.Windows.Forms.GroupBox groupBox1;
    }
}
