namespace ValleLia.Commands.Architecture
{
    partial class ConvertToBeamPenetrationAreaSettingPanel
    {
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ConvertToBeamPenetrationAreaSettingPanel));
            this.generalRadioButton = new ValleLia.Forms.Controls.RadioButton();
            this.smallRadioButton = new ValleLia.Forms.Controls.RadioButton();
            this.deleteCheckBox = new ValleLia.Forms.Controls.CheckBox();
            this.autoDecisionCheckBox = new ValleLia.Forms.Controls.CheckBox();
            this.SuspendLayout();
            // 
            // generalRadioButton
            // 
            resources.ApplyResources(this.generalRadioButton, "generalRadioButton");
            this.generalRadioButton.Name = "generalRadioButton";
            this.generalRadioButton.CheckedChanged += new System.EventHandler(this.GeneralRadioButton_CheckedChanged);
            // 
            // smallRadioButton
            // 
            resources.ApplyResources(this.smallRadioButton, "smallRadioButton");
            this.smallRadioButton.Name = "smallRadioButton";
            // 
            // deleteCheckBox
            // 
            resources.ApplyResources(this.deleteCheckBox, "deleteCheckBox");
            this.deleteCheckBox.Name = "deleteCheckBox";
            this.deleteCheckBox.CheckedChanged += new System.EventHandler(this.DeleteCheckBox_CheckedChanged);
            // 
            // autoDecisionCheckBox
            // 
            resources.ApplyResources(this.autoDecisionCheckBox, "autoDecisionCheckBox");
            this.autoDecisionCheckBox.Name = "autoDecisionCheckBox";
            this.autoDecisionCheckBox.CheckedChanged += new System.EventHandler(this.AutoDecisionCheckBox_CheckedChanged);
            // 
            // ConvertToBeamPenetrationAreaSettingPanel
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.Controls.Add(this.autoDecisionCheckBox);
            this.Controls.Add(this.deleteCheckBox);
            this.Controls.Add(this.smallRadioButton);
            this.Controls.Add(this.generalRadioButton);
            this.Name = "ConvertToBeamPenetrationAreaSettingPanel";
            this.ResumeLayout(false);
        }
    }
}
