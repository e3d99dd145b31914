namespace ValleLia.Commands.Facility
{
    partial class ElBeamDispTypePanel
    {
        private System.ComponentModel.Container components;
        private ValleLia.Forms.Controls.FlatButton buttonDisplayNormal;
        private ValleLia.Forms.Controls.FlatButton buttonDisplayMoreSimple;
        private ValleLia.Forms.Controls.FlatButton buttonDisplaySimple;
        private System.Windows.Forms.RadioButton radioButtonOnly;
        private System.Windows.Forms.RadioButton radioButtonAll;
        private System.Windows.Forms.GroupBox groupBox2;

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ElBeamDispTypePanel));
            this.buttonDisplayNormal = new ValleLia.Forms.Controls.FlatButton();
            this.buttonDisplayMoreSimple = new ValleLia.Forms.Controls.FlatButton();
            this.buttonDisplaySimple = new ValleLia.Forms.Controls.FlatButton();
            this.radioButtonOnly = new System.Windows.Forms.RadioButton();
            this.radioButtonAll = new System.Windows.Forms.RadioButton();
            this.groupBox2 = new System.Windows.Forms.GroupBox();
            this.groupBox2.SuspendLayout();
            this.SuspendLayout();
            // 
            // buttonDisplayNormal
            // 
            resources.ApplyResources(this.buttonDisplayNormal, "buttonDisplayNormal");
            this.buttonDisplayNormal.ButtonImageKey = "ElBeamNormal";
            this.buttonDisplayNormal.LargeImage = true;
            this.buttonDisplayNormal.Name = "buttonDisplayNormal";
            this.buttonDisplayNormal.ShowImage = true;
            this.buttonDisplayNormal.Vertical = true;
            this.buttonDisplayNormal.Click += new System.EventHandler(this.ButtonDisplayNormal_Click);
            // 
            // buttonDisplayMoreSimple
            // 
            resources.ApplyResources(this.buttonDisplayMoreSimple, "buttonDisplayMoreSimple");
            this.buttonDisplayMoreSimple.ButtonImageKey = "ElBeamMoreSimple";
            this.buttonDisplayMoreSimple.LargeImage = true;
            this.buttonDisplayMoreSimple.Name = "buttonDisplayMoreSimple";
            this.buttonDisplayMoreSimple.ShowImage = true;
            this.buttonDisplayMoreSimple.Vertical = true;
            this.buttonDisplayMoreSimple.Click += new System.EventHandler(this.ButtomDisplayMoreSimple_Click);
            // 
            // buttonDisplaySimple
            // 
            resources.ApplyResources(this.buttonDisplaySimple, "buttonDisplaySimple");
            this.buttonDisplaySimple.ButtonImageKey = "ElBeamSimple";
            this.buttonDisplaySimple.LargeImage = true;
            this.buttonDisplaySimple.Name = "buttonDisplaySimple";
            this.buttonDisplaySimple.ShowImage = true;
            this.buttonDisplaySimple.Vertical = true;
            this.buttonDisplaySimple.Click += new System.EventHandler(this.ButtonDisplaySimple_Click);
            // 
            // radioButtonOnly
            // 
            resources.ApplyResources(this.radioButtonOnly, "radioButtonOnly");
            this.radioButtonOnly.Name = "radioButtonOnly";
            this.radioButtonOnly.UseVisualStyleBackColor = true;
            // 
            // radioButtonAll
            // 
            resources.ApplyResources(this.radioButtonAll, "radioButtonAll");
            this.radioButtonAll.Checked = true;
            this.radioButtonAll.Name = "radioButtonAll";
            this.radioButtonAll.TabStop = true;
            this.radioButtonAll.UseVisualStyleBackColor = true;
            // 
            // groupBox2
            // 
            resources.ApplyResources(this.groupBox2, "groupBox2");
            this.groupBox2.Controls.Add(this.radioButtonAll);
            this.groupBox2.Controls.Add(this.radioButtonOnly);
            this.groupBox2.Name = "groupBox2";
            this.groupBox2.TabStop = false;
            // 
            // ElBeamDispTypePanel
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.Controls.Add(this.buttonDisplayNormal);
            this.Controls.Add(this.buttonDisplaySimple);
            this.Controls.Add(this.buttonDisplayMoreSimple);
            this.Controls.Add(this.groupBox2);
            this.Name = "ElBeamDispTypePanel";
            this.groupBox2.ResumeLayout(false);
            this.groupBox2.PerformLayout();
            this.ResumeLayout(false);
        }
    }
}
