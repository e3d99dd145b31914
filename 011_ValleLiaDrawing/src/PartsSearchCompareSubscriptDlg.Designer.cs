namespace ValleLia.Drawing
{
    partial class PartsSearchCompareSubscriptDlg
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(PartsSearchCompareSubscriptDlg));
            this.checkBoxSubscript2 = new System.Windows.Forms.CheckBox();
            this.checkBoxSubscript3 = new System.Windows.Forms.CheckBox();
            this.checkBoxSubscript1 = new System.Windows.Forms.CheckBox();
            this.SuspendLayout();
            // 
            // checkBoxSubscript2
            // 
            resources.ApplyResources(this.checkBoxSubscript2, "checkBoxSubscript2");
            this.checkBoxSubscript2.Name = "checkBoxSubscript2";
            this.checkBoxSubscript2.UseVisualStyleBackColor = true;
            this.checkBoxSubscript2.CheckedChanged += new System.EventHandler(this.CheckBoxSubscript2_CheckedChanged);
            // 
            // checkBoxSubscript3
            // 
            resources.ApplyResources(this.checkBoxSubscript3, "checkBoxSubscript3");
            this.checkBoxSubscript3.Name = "checkBoxSubscript3";
            this.checkBoxSubscript3.UseVisualStyleBackColor = true;
            this.checkBoxSubscript3.CheckedChanged += new System.EventHandler(this.CheckBoxSubscript3_CheckedChanged);
            // 
            // checkBoxSubscript1
            // 
            resources.ApplyResources(this.checkBoxSubscript1, "checkBoxSubscript1");
            this.checkBoxSubscript1.Name = "checkBoxSubscript1";
            this.checkBoxSubscript1.UseVisualStyleBackColor = true;
            this.checkBoxSubscript1.CheckedChanged += new System.EventHandler(this.CheckBoxSubscript1_CheckedChanged);
            // 
            // PartsSearchCompareSubscriptDlg
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.ControlBox = false;
            this.Controls.Add(this.checkBoxSubscript2);
            this.Controls.Add(this.checkBoxSubscript3);
            this.Controls.Add(this.checkBoxSubscript1);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "PartsSearchCompareSubscriptDlg";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.CheckBox checkBoxSubscript2;
        private System.Windows.Forms.CheckBox checkBoxSubscript3;
        private System.Windows.Forms.CheckBox checkBoxSubscript1;
    }
}
