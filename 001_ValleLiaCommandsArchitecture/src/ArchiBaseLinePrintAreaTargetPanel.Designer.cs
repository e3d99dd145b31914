namespace ValleLia.Commands.Architecture
{
    partial class ArchiBaseLinePrintAreaTargetPanel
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
            {
                try
                {
                    if (components != null)
                        components.Dispose();
                }
                finally
                {
                    // enssure call of dispose of base class
                    base.Dispose(true);
                }
            }
            else
                base.Dispose(false);
        }

        #region Component Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ArchiBaseLinePrintAreaTargetPanel));
            this.includeExternalCheckBox = new System.Windows.Forms.CheckBox();
            this.SuspendLayout();
            // 
            // includeExternalCheckBox
            // 
            resources.ApplyResources(this.includeExternalCheckBox, "includeExternalCheckBox");
            this.includeExternalCheckBox.Checked = true;
            this.includeExternalCheckBox.CheckState = System.Windows.Forms.CheckState.Checked;
            this.includeExternalCheckBox.Name = "includeExternalCheckBox";
            this.includeExternalCheckBox.UseVisualStyleBackColor = true;
            this.includeExternalCheckBox.CheckedChanged += new System.EventHandler(this.IncludeExternalCheckBox_CheckedChanged);
            // 
            // ArchiBaseLinePrintAreaTargetPanel
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.Controls.Add(this.includeExternalCheckBox);
            this.Name = "ArchiBaseLinePrintAreaTargetPanel";
            this.ResumeLayout(false);

        }

        #endregion
    }
}
