namespace ValleLia.Commands.Drawing
{
    partial class RoomSpecificationFromBLoopLoadRoomSettingDialog
    {
        private System.ComponentModel.IContainer components = null;

        private System.Windows.Forms.Button cancelButton;
        private System.Windows.Forms.Button okButton;
        private System.Windows.Forms.CheckBox addBLoopSuffixCheckBox;
        private ValleLia.Forms.Controls.ValueBox layerNameValueBox;
        private System.Windows.Forms.RadioButton loadToPolyfaceSolidRadioButton;
        private System.Windows.Forms.RadioButton loadToRoomRadioButton;
        private System.Windows.Forms.GroupBox groupBox3;

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(RoomSpecificationFromBLoopLoadRoomSettingDialog));
            this.cancelButton = new System.Windows.Forms.Button();
            this.okButton = new System.Windows.Forms.Button();
            this.addBLoopSuffixCheckBox = new System.Windows.Forms.CheckBox();
            this.layerNameValueBox = new ValleLia.Forms.Controls.ValueBox();
            this.loadToPolyfaceSolidRadioButton = new System.Windows.Forms.RadioButton();
            this.loadToRoomRadioButton = new System.Windows.Forms.RadioButton();
            this.groupBox3 = new System.Windows.Forms.GroupBox();
            this.groupBox3.SuspendLayout();
            this.SuspendLayout();
            // 
            // cancelButton
            // 
            resources.ApplyResources(this.cancelButton, "cancelButton");
            this.cancelButton.CausesValidation = false;
            this.cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.cancelButton.Name = "cancelButton";
            this.cancelButton.UseVisualStyleBackColor = true;
            // 
            // okButton
            // 
            resources.ApplyResources(this.okButton, "okButton");
            this.okButton.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.okButton.Name = "okButton";
            this.okButton.UseVisualStyleBackColor = true;
            // 
            // addBLoopSuffixCheckBox
            // 
            this.addBLoopSuffixCheckBox.Checked = true;
            this.addBLoopSuffixCheckBox.CheckState = System.Windows.Forms.CheckState.Checked;
            resources.ApplyResources(this.addBLoopSuffixCheckBox, "addBLoopSuffixCheckBox");
            this.addBLoopSuffixCheckBox.Name = "addBLoopSuffixCheckBox";
            this.addBLoopSuffixCheckBox.UseVisualStyleBackColor = true;
            // 
            // layerNameValueBox
            // 
            resources.ApplyResources(this.layerNameValueBox, "layerNameValueBox");
            this.layerNameValueBox.Name = "layerNameValueBox";
            // 
            // loadToPolyfaceSolidRadioButton
            // 
            resources.ApplyResources(this.loadToPolyfaceSolidRadioButton, "loadToPolyfaceSolidRadioButton");
            this.loadToPolyfaceSolidRadioButton.Name = "loadToPolyfaceSolidRadioButton";
            this.loadToPolyfaceSolidRadioButton.UseVisualStyleBackColor = true;
            // 
            // loadToRoomRadioButton
            // 
            this.loadToRoomRadioButton.Checked = true;
            resources.ApplyResources(this.loadToRoomRadioButton, "loadToRoomRadioButton");
            this.loadToRoomRadioButton.Name = "loadToRoomRadioButton";
            this.loadToRoomRadioButton.TabStop = true;
            this.loadToRoomRadioButton.UseVisualStyleBackColor = true;
            // 
            // groupBox3
            // 
            resources.ApplyResources(this.groupBox3, "groupBox3");
            this.groupBox3.Controls.Add(this.loadToRoomRadioButton);
            this.groupBox3.Controls.Add(this.loadToPolyfaceSolidRadioButton);
            this.groupBox3.Name = "groupBox3";
            this.groupBox3.TabStop = false;
            // 
            // RoomSpecificationFromBLoopLoadRoomSettingDialog
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.CancelButton = this.cancelButton;
            this.Controls.Add(this.groupBox3);
            this.Controls.Add(this.layerNameValueBox);
            this.Controls.Add(this.addBLoopSuffixCheckBox);
            this.Controls.Add(this.okButton);
            this.Controls.Add(this.cancelButton);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "RoomSpecificationFromBLoopLoadRoomSettingDialog";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.groupBox3.ResumeLayout(false);
            this.ResumeLayout(false);
        }
    }
}
