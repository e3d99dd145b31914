namespace ValleLia.Commands.Electric
{
    partial class WiringCreateConstructDivisionPanel
    {
        /// Required designer variable.
        private System.Windows.Forms.CheckBox constructDivisionCheckBox;
        private ValleLia.Forms.Controls.ConstructDivisionComboBox constructDivisionComboBox;
        private System.ComponentModel.Container components = null;   // required designer variable

        /// Clean up any resources being used.
        /// true if managed resources should be disposed; otherwise, false.
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose( disposing );
        }

        #region Component Designer generated code
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(WiringCreateConstructDivisionPanel));
            this.constructDivisionCheckBox = new System.Windows.Forms.CheckBox();
            this.constructDivisionComboBox = new ValleLia.Forms.Controls.ConstructDivisionComboBox();
            this.SuspendLayout();
            // 
            // constructDivisionCheckBox
            // 
            resources.ApplyResources(this.constructDivisionCheckBox, "constructDivisionCheckBox");
            this.constructDivisionCheckBox.Name = "constructDivisionCheckBox";
            this.constructDivisionCheckBox.UseVisualStyleBackColor = true;
            this.constructDivisionCheckBox.CheckedChanged += new System.EventHandler(this.ConstructDivisionCheckBox_CheckedChanged);
            // 
            // constructDivisionComboBox
            // 
            resources.ApplyResources(this.constructDivisionComboBox, "constructDivisionComboBox");
            this.constructDivisionComboBox.Name = "constructDivisionComboBox";
            this.constructDivisionComboBox.SelectedIndexChanged += new System.EventHandler(this.ConstructDivisionComboBox_SelectedIndexChanged);
            // 
            // WiringCreateConstructDivisionPanel
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.Controls.Add(this.constructDivisionComboBox);
            this.Controls.Add(this.constructDivisionCheckBox);
            this.Name = "WiringCreateConstructDivisionPanel";
            this.ResumeLayout(false);

        }
        #endregion
    }
}
