namespace ValleLia.Drawing
{
    partial class SmokeExhaustAreaGroupChangeDialog
    {
        private System.ComponentModel.Container components = null;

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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SmokeExhaustAreaGroupChangeDialog));
            this.areaGroupValueBox = new ValleLia.Forms.Controls.ValueBox();
            this.okButton = new System.Windows.Forms.Button();
            this.cancelButton = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // areaGroupValueBox
            // 
            resources.ApplyResources(this.areaGroupValueBox, "areaGroupValueBox");
            this.areaGroupValueBox.Name = "areaGroupValueBox";
            this.areaGroupValueBox.Style = ValleLia.Forms.Controls.ValueBoxStyle.DropDownList;
            this.areaGroupValueBox.SelectedIndexChanged += new System.EventHandler(this.AreaGroupValueBox_SelectedIndexChanged);
            // 
            // okButton
            // 
            resources.ApplyResources(this.okButton, "okButton");
            this.okButton.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.okButton.Name = "okButton";
            this.okButton.UseVisualStyleBackColor = true;
            // 
            // cancelButton
            // 
            resources.ApplyResources(this.cancelButton, "cancelButton");
            this.cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.cancelButton.Name = "cancelButton";
            this.cancelButton.UseVisualStyleBackColor = true;
            // 
            // SmokeExhaustAreaGroupChangeDialog
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.CancelButton = this.cancelButton;
            this.Controls.Add(this.okButton);
            this.Controls.Add(this.cancelButton);
            this.Controls.Add(this.areaGroupValueBox);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "SmokeExhaustAreaGroupChangeDialog";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.Load += new System.EventHandler(this.SmokeExhaustAreaGroupChangeDialog_Load);
            this.ResumeLayout(false);
        }

        private ValleLia.Forms.Controls.ValueBox areaGroupValueBox;
        private System.Windows.Forms.Button okButton;
        private System.Windows.Forms.Button cancelButton;
    }
}
