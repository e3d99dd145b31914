namespace ValleLia.Commands.Drawing
{
    partial class RoomSpecificationFromBLoopDataTypeSelectDialog
    {
        private System.ComponentModel.IContainer components = null;

        private System.Windows.Forms.Button cancelButton;
        private System.Windows.Forms.Button okButton;
        private System.Windows.Forms.GroupBox groupBox1;
        private System.Windows.Forms.CheckBox airConditionLoadCalculationResultsCheckBox;
        private System.Windows.Forms.CheckBox airConditionSpecificationCheckBox;
        private System.Windows.Forms.CheckBox roomSpecificationCheckBox;
        private System.Windows.Forms.RadioButton referenceRadioButton;
        private System.Windows.Forms.RadioButton loadRadioButton;
        private System.Windows.Forms.GroupBox groupBox2;
        private System.Windows.Forms.CheckBox designOutdoorConditionCheckBox;
        private System.Windows.Forms.GroupBox groupBox3;
        private System.Windows.Forms.GroupBox sameNameGroupBox;
        private System.Windows.Forms.RadioButton aliasRadioButton;
        private System.Windows.Forms.RadioButton overwriteRadioButton;
        private System.Windows.Forms.CheckBox loadRoomCheckBox;
        private ValleLia.Forms.Controls.FlatButton loadRoomSettingButton;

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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(RoomSpecificationFromBLoopDataTypeSelectDialog));
            this.cancelButton = new System.Windows.Forms.Button();
            this.okButton = new System.Windows.Forms.Button();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.groupBox3 = new System.Windows.Forms.GroupBox();
            this.loadRadioButton = new System.Windows.Forms.RadioButton();
            this.referenceRadioButton = new System.Windows.Forms.RadioButton();
            this.sameNameGroupBox = new System.Windows.Forms.GroupBox();
            this.aliasRadioButton = new System.Windows.Forms.RadioButton();
            this.overwriteRadioButton = new System.Windows.Forms.RadioButton();
            this.airConditionLoadCalculationResultsCheckBox = new System.Windows.Forms.CheckBox();
            this.airConditionSpecificationCheckBox = new System.Windows.Forms.CheckBox();
            this.roomSpecificationCheckBox = new System.Windows.Forms.CheckBox();
            this.groupBox2 = new System.Windows.Forms.GroupBox();
            this.designOutdoorConditionCheckBox = new System.Windows.Forms.CheckBox();
            this.loadRoomCheckBox = new System.Windows.Forms.CheckBox();
            this.loadRoomSettingButton = new ValleLia.Forms.Controls.FlatButton();
            this.groupBox1.SuspendLayout();
            this.groupBox3.SuspendLayout();
            this.sameNameGroupBox.SuspendLayout();
            this.groupBox2.SuspendLayout();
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
            // groupBox1
            // 
            resources.ApplyResources(this.groupBox1, "groupBox1");
            this.groupBox1.Controls.Add(this.groupBox3);
            this.groupBox1.Controls.Add(this.sameNameGroupBox);
            this.groupBox1.Controls.Add(this.airConditionLoadCalculationResultsCheckBox);
            this.groupBox1.Controls.Add(this.airConditionSpecificationCheckBox);
            this.groupBox1.Controls.Add(this.roomSpecificationCheckBox);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.TabStop = false;
            // 
            // groupBox3
            // 
            resources.ApplyResources(this.groupBox3, "groupBox3");
            this.groupBox3.Controls.Add(this.loadRadioButton);
            this.groupBox3.Controls.Add(this.referenceRadioButton);
            this.groupBox3.Name = "groupBox3";
            this.groupBox3.TabStop = false;
            // 
            // loadRadioButton
            // 
            this.loadRadioButton.Checked = true;
            resources.ApplyResources(this.loadRadioButton, "loadRadioButton");
            this.loadRadioButton.Name = "loadRadioButton";
            this.loadRadioButton.TabStop = true;
            this.loadRadioButton.UseVisualStyleBackColor = true;
            // 
            // referenceRadioButton
            // 
            resources.ApplyResources(this.referenceRadioButton, "referenceRadioButton");
            this.referenceRadioButton.Name = "referenceRadioButton";
            this.referenceRadioButton.UseVisualStyleBackColor = true;
            // 
            // sameNameGroupBox
            // 
            resources.ApplyResources(this.sameNameGroupBox, "sameNameGroupBox");
            this.sameNameGroupBox.Controls.Add(this.aliasRadioButton);
            this.sameNameGroupBox.Controls.Add(this.overwriteRadioButton);
            this.sameNameGroupBox.Name = "sameNameGroupBox";
            this.sameNameGroupBox.TabStop = false;
            // 
            // aliasRadioButton
            // 
            resources.ApplyResources(this.aliasRadioButton, "aliasRadioButton");
            this.aliasRadioButton.Name = "aliasRadioButton";
            this.aliasRadioButton.UseVisualStyleBackColor = true;
            // 
            // overwriteRadioButton
            // 
            this.overwriteRadioButton.Checked = true;
            resources.ApplyResources(this.overwriteRadioButton, "overwriteRadioButton");
            this.overwriteRadioButton.Name = "overwriteRadioButton";
            this.overwriteRadioButton.TabStop = true;
            this.overwriteRadioButton.UseVisualStyleBackColor = true;
            // 
            // airConditionLoadCalculationResultsCheckBox
            // 
            this.airConditionLoadCalculationResultsCheckBox.Checked = true;
            this.airConditionLoadCalculationResultsCheckBox.CheckState = System.Windows.Forms.CheckState.Checked;
            resources.ApplyResources(this.airConditionLoadCalculationResultsCheckBox, "airConditionLoadCalculationResultsCheckBox");
            this.airConditionLoadCalculationResultsCheckBox.Name = "airConditionLoadCalculationResultsCheckBox";
            this.airConditionLoadCalculationResultsCheckBox.UseVisualStyleBackColor = true;
            this.airConditionLoadCalculationResultsCheckBox.CheckedChanged += new System.EventHandler(this.TypeCheckBox_CheckedChanged);
            // 
            // airConditionSpecificationCheckBox
            // 
            this.airConditionSpecificationCheckBox.Checked = true;
            this.airConditionSpecificationCheckBox.CheckState = System.Windows.Forms.CheckState.Checked;
            resources.ApplyResources(this.airConditionSpecificationCheckBox, "airConditionSpecificationCheckBox");
            this.airConditionSpecificationCheckBox.Name = "airConditionSpecificationCheckBox";
            this.airConditionSpecificationCheckBox.UseVisualStyleBackColor = true;
            this.airConditionSpecificationCheckBox.CheckedChanged += new System.EventHandler(this.TypeCheckBox_CheckedChanged);
            // 
            // roomSpecificationCheckBox
            // 
            this.roomSpecificationCheckBox.Checked = true;
            this.roomSpecificationCheckBox.CheckState = System.Windows.Forms.CheckState.Checked;
            resources.ApplyResources(this.roomSpecificationCheckBox, "roomSpecificationCheckBox");
            this.roomSpecificationCheckBox.Name = "roomSpecificationCheckBox";
            this.roomSpecificationCheckBox.UseVisualStyleBackColor = true;
            this.roomSpecificationCheckBox.CheckedChanged += new System.EventHandler(this.TypeCheckBox_CheckedChanged);
            // 
            // groupBox2
            // 
            resources.ApplyResources(this.groupBox2, "groupBox2");
            this.groupBox2.Controls.Add(this.designOutdoorConditionCheckBox);
            this.groupBox2.Name = "groupBox2";
            this.groupBox2.TabStop = false;
            // 
            // designOutdoorConditionCheckBox
            // 
            this.designOutdoorConditionCheckBox.Checked = true;
            this.designOutdoorConditionCheckBox.CheckState = System.Windows.Forms.CheckState.Checked;
            resources.ApplyResources(this.designOutdoorConditionCheckBox, "designOutdoorConditionCheckBox");
            this.designOutdoorConditionCheckBox.Name = "designOutdoorConditionCheckBox";
            this.designOutdoorConditionCheckBox.UseVisualStyleBackColor = true;
            this.designOutdoorConditionCheckBox.CheckedChanged += new System.EventHandler(this.TypeCheckBox_CheckedChanged);
            // 
            // loadRoomCheckBox
            // 
            resources.ApplyResources(this.loadRoomCheckBox, "loadRoomCheckBox");
            this.loadRoomCheckBox.Name = "loadRoomCheckBox";
            this.loadRoomCheckBox.UseVisualStyleBackColor = true;
            this.loadRoomCheckBox.CheckedChanged += new System.EventHandler(this.LoadRoomCheckBox_CheckedChanged);
            // 
            // loadRoomSettingButton
            // 
            resources.ApplyResources(this.loadRoomSettingButton, "loadRoomSettingButton");
            this.loadRoomSettingButton.BackColor = System.Drawing.SystemColors.Control;
            this.loadRoomSettingButton.CausesValidation = true;
            this.loadRoomSettingButton.FlatStyle = false;
            this.loadRoomSettingButton.Name = "loadRoomSettingButton";
            this.loadRoomSettingButton.TextHorizontalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.Center;
            this.loadRoomSettingButton.ButtonClick += new System.EventHandler(this.LoadRoomSettingButton_ButtonClick);
            // 
            // RoomSpecificationFromBLoopDataTypeSelectDialog
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.CancelButton = this.cancelButton;
            this.Controls.Add(this.loadRoomSettingButton);
            this.Controls.Add(this.loadRoomCheckBox);
            this.Controls.Add(this.groupBox2);
            this.Controls.Add(this.groupBox1);
            this.Controls.Add(this.okButton);
            this.Controls.Add(this.cancelButton);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "RoomSpecificationFromBLoopDataTypeSelectDialog";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.groupBox1.ResumeLayout(false);
            this.groupBox3.ResumeLayout(false);
            this.sameNameGroupBox.ResumeLayout(false);
            this.groupBox2.ResumeLayout(false);
            this.ResumeLayout(false);
        }
    }
}
