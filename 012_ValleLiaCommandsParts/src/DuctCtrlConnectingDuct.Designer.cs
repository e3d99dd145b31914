namespace ValleLia.Commands.Parts
{
    partial class DuctCtrlConnectingDuct
    {
        private System.ComponentModel.IContainer components = null;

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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(DuctCtrlConnectingDuct));
            this.comboBoxH1 = new ValleLia.Forms.Controls.ValueBox();
            this.comboBoxW1 = new ValleLia.Forms.Controls.ValueBox();
            this.groupBox3 = new System.Windows.Forms.GroupBox();
            this.comboBoxOffsetZ = new ValleLia.Forms.Controls.ValueBox();
            this.comboBoxOffsetY = new ValleLia.Forms.Controls.ValueBox();
            this.groupBox2 = new System.Windows.Forms.GroupBox();
            this.comboBoxW2 = new ValleLia.Forms.Controls.ValueBox();
            this.comboBoxH2 = new ValleLia.Forms.Controls.ValueBox();
            this.comboBoxLength2 = new ValleLia.Forms.Controls.ValueBox();
            this.groupBox4 = new System.Windows.Forms.GroupBox();
            this.radioButtonR = new System.Windows.Forms.RadioButton();
            this.comboBoxInsulationType = new ValleLia.Forms.Controls.ValueBox();
            this.comboBoxLength = new ValleLia.Forms.Controls.ValueBox();
            this.radioButtonL = new System.Windows.Forms.RadioButton();
            this.checkBoxInsulation = new System.Windows.Forms.CheckBox();
            this.label1 = new System.Windows.Forms.Label();
            this.comboBoxInsulationThickness = new ValleLia.Forms.Controls.ValueBox();
            this.radioButtonC = new System.Windows.Forms.RadioButton();
            this.groupBox = new System.Windows.Forms.GroupBox();
            this.radioButtonEntity = new System.Windows.Forms.RadioButton();
            this.radioButtonPoint = new System.Windows.Forms.RadioButton();
            this.checkBoxT16 = new System.Windows.Forms.CheckBox();
            this.helpIconUseThicknessMoreThan15 = new ValleLia.Forms.Controls.HelpIcon();
            this.groupBox3.SuspendLayout();
            this.groupBox2.SuspendLayout();
            this.groupBox4.SuspendLayout();
            this.groupBox.SuspendLayout();
            this.SuspendLayout();
            // 
            // comboBoxH1
            // 
            resources.ApplyResources(this.comboBoxH1, "comboBoxH1");
            this.comboBoxH1.Name = "comboBoxH1";
            this.comboBoxH1.Style = ValleLia.Forms.Controls.ValueBoxStyle.DropDown;
            this.comboBoxH1.ValueType = ValleLia.Forms.Controls.ValueType.Double;
            // 
            // comboBoxW1
            // 
            resources.ApplyResources(this.comboBoxW1, "comboBoxW1");
            this.comboBoxW1.Name = "comboBoxW1";
            this.comboBoxW1.Style = ValleLia.Forms.Controls.ValueBoxStyle.DropDown;
            this.comboBoxW1.ValueType = ValleLia.Forms.Controls.ValueType.Double;
            // 
            // groupBox3
            // 
            resources.ApplyResources(this.groupBox3, "groupBox3");
            this.groupBox3.Controls.Add(this.comboBoxW1);
            this.groupBox3.Controls.Add(this.comboBoxH1);
            this.groupBox3.Name = "groupBox3";
            this.groupBox3.TabStop = false;
            // 
            // comboBoxOffsetZ
            // 
            resources.ApplyResources(this.comboBoxOffsetZ, "comboBoxOffsetZ");
            this.comboBoxOffsetZ.Name = "comboBoxOffsetZ";
            this.comboBoxOffsetZ.Style = ValleLia.Forms.Controls.ValueBoxStyle.DropDown;
            this.comboBoxOffsetZ.ValueType = ValleLia.Forms.Controls.ValueType.Double;
            // 
            // comboBoxOffsetY
            // 
            resources.ApplyResources(this.comboBoxOffsetY, "comboBoxOffsetY");
            this.comboBoxOffsetY.Name = "comboBoxOffsetY";
            this.comboBoxOffsetY.Style = ValleLia.Forms.Controls.ValueBoxStyle.DropDown;
            this.comboBoxOffsetY.ValueType = ValleLia.Forms.Controls.ValueType.Double;
            // 
            // groupBox2
            // 
            resources.ApplyResources(this.groupBox2, "groupBox2");
            this.groupBox2.Controls.Add(this.comboBoxW2);
            this.groupBox2.Controls.Add(this.comboBoxH2);
            this.groupBox2.Controls.Add(this.comboBoxLength2);
            this.groupBox2.Name = "groupBox2";
            this.groupBox2.TabStop = false;
            // 
            // comboBoxW2
            // 
            resources.ApplyResources(this.comboBoxW2, "comboBoxW2");
            this.comboBoxW2.Name = "comboBoxW2";
            this.comboBoxW2.Style = ValleLia.Forms.Controls.ValueBoxStyle.DropDown;
            this.comboBoxW2.ValueType = ValleLia.Forms.Controls.ValueType.Double;
            // 
            // comboBoxH2
            // 
            resources.ApplyResources(this.comboBoxH2, "comboBoxH2");
            this.comboBoxH2.Name = "comboBoxH2";
            this.comboBoxH2.Style = ValleLia.Forms.Controls.ValueBoxStyle.DropDown;
            this.comboBoxH2.ValueType = ValleLia.Forms.Controls.ValueType.Double;
            // 
            // comboBoxLength2
            // 
            resources.ApplyResources(this.comboBoxLength2, "comboBoxLength2");
            this.comboBoxLength2.Name = "comboBoxLength2";
            this.comboBoxLength2.Style = ValleLia.Forms.Controls.ValueBoxStyle.DropDown;
            this.comboBoxLength2.ValueType = ValleLia.Forms.Controls.ValueType.Double;
            this.comboBoxLength2.TextChanged += new System.EventHandler(this.comboBoxLength2_TextChanged);
            // 
            // groupBox4
            // 
            resources.ApplyResources(this.groupBox4, "groupBox4");
            this.groupBox4.Controls.Add(this.radioButtonR);
            this.groupBox4.Controls.Add(this.comboBoxInsulationType);
            this.groupBox4.Controls.Add(this.comboBoxLength);
            this.groupBox4.Controls.Add(this.radioButtonL);
            this.groupBox4.Controls.Add(this.checkBoxInsulation);
            this.groupBox4.Controls.Add(this.label1);
            this.groupBox4.Controls.Add(this.comboBoxInsulationThickness);
            this.groupBox4.Controls.Add(this.radioButtonC);
            this.groupBox4.Controls.Add(this.comboBoxOffsetY);
            this.groupBox4.Controls.Add(this.comboBoxOffsetZ);
            this.groupBox4.Name = "groupBox4";
            this.groupBox4.TabStop = false;
            // 
            // radioButtonR
            // 
            resources.ApplyResources(this.radioButtonR, "radioButtonR");
            this.radioButtonR.Checked = true;
            this.radioButtonR.Name = "radioButtonR";
            this.radioButtonR.TabStop = true;
            this.radioButtonR.UseVisualStyleBackColor = true;
            this.radioButtonR.CheckedChanged += new System.EventHandler(this.radioButtonR_CheckedChanged);
            // 
            // comboBoxInsulationType
            // 
            resources.ApplyResources(this.comboBoxInsulationType, "comboBoxInsulationType");
            this.comboBoxInsulationType.Name = "comboBoxInsulationType";
            this.comboBoxInsulationType.Style = ValleLia.Forms.Controls.ValueBoxStyle.DropDownList;
            // 
            // comboBoxLength
            // 
            resources.ApplyResources(this.comboBoxLength, "comboBoxLength");
            this.comboBoxLength.Name = "comboBoxLength";
            this.comboBoxLength.Style = ValleLia.Forms.Controls.ValueBoxStyle.DropDown;
            this.comboBoxLength.ValueType = ValleLia.Forms.Controls.ValueType.Double;
            // 
            // radioButtonL
            // 
            resources.ApplyResources(this.radioButtonL, "radioButtonL");
            this.radioButtonL.Name = "radioButtonL";
            this.radioButtonL.UseVisualStyleBackColor = true;
            this.radioButtonL.CheckedChanged += new System.EventHandler(this.radioButtonL_CheckedChanged);
            // 
            // checkBoxInsulation
            // 
            resources.ApplyResources(this.checkBoxInsulation, "checkBoxInsulation");
            this.checkBoxInsulation.Name = "checkBoxInsulation";
            this.checkBoxInsulation.UseVisualStyleBackColor = true;
            this.checkBoxInsulation.CheckedChanged += new System.EventHandler(this.checkBoxInsulation_CheckedChanged);
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
            // 
            // comboBoxInsulationThickness
            // 
            resources.ApplyResources(this.comboBoxInsulationThickness, "comboBoxInsulationThickness");
            this.comboBoxInsulationThickness.Name = "comboBoxInsulationThickness";
            this.comboBoxInsulationThickness.Style = ValleLia.Forms.Controls.ValueBoxStyle.DropDown;
            this.comboBoxInsulationThickness.ValueType = ValleLia.Forms.Controls.ValueType.Double;
            // 
            // radioButtonC
            // 
            resources.ApplyResources(this.radioButtonC, "radioButtonC");
            this.radioButtonC.Name = "radioButtonC";
            this.radioButtonC.UseVisualStyleBackColor = true;
            this.radioButtonC.CheckedChanged += new System.EventHandler(this.radioButtonC_CheckedChanged);
            // 
            // groupBox
            // 
            resources.ApplyResources(this.groupBox, "groupBox");
            this.groupBox.Controls.Add(this.radioButtonEntity);
            this.groupBox.Controls.Add(this.radioButtonPoint);
            this.groupBox.Name = "groupBox";
            this.groupBox.TabStop = false;
            // 
            // radioButtonEntity
            // 
            resources.ApplyResources(this.radioButtonEntity, "radioButtonEntity");
            this.radioButtonEntity.Name = "radioButtonEntity";
            this.radioButtonEntity.UseVisualStyleBackColor = true;
            this.radioButtonEntity.CheckedChanged += new System.EventHandler(this.radioButtonEntity_CheckedChanged);
            // 
            // radioButtonPoint
            // 
            resources.ApplyResources(this.radioButtonPoint, "radioButtonPoint");
            this.radioButtonPoint.Checked = true;
            this.radioButtonPoint.Name = "radioButtonPoint";
            this.radioButtonPoint.TabStop = true;
            this.radioButtonPoint.UseVisualStyleBackColor = true;
            this.radioButtonPoint.CheckedChanged += new System.EventHandler(this.radioButtonPoint_CheckedChanged);
            // 
            // checkBoxT16
            // 
            resources.ApplyResources(this.checkBoxT16, "checkBoxT16");
            this.checkBoxT16.Name = "checkBoxT16";
            this.checkBoxT16.UseVisualStyleBackColor = true;
            this.checkBoxT16.CheckedChanged += new System.EventHandler(this.checkBoxT16_CheckedChanged);
            // 
            // helpIconUseThicknessMoreThan15
            // 
            resources.ApplyResources(this.helpIconUseThicknessMoreThan15, "helpIconUseThicknessMoreThan15");
            this.helpIconUseThicknessMoreThan15.Name = "helpIconUseThicknessMoreThan15";
            this.helpIconUseThicknessMoreThan15.PageName = "DuctCtrlUseThicknessMoreThan15";
            // 
            // DuctCtrlConnectingDuct
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.Controls.Add(this.helpIconUseThicknessMoreThan15);
            this.Controls.Add(this.checkBoxT16);
            this.Controls.Add(this.groupBox);
            this.Controls.Add(this.groupBox4);
            this.Controls.Add(this.groupBox2);
            this.Controls.Add(this.groupBox3);
            this.Name = "DuctCtrlConnectingDuct";
            this.groupBox3.ResumeLayout(false);
            this.groupBox2.ResumeLayout(false);
            this.groupBox4.ResumeLayout(false);
            this.groupBox.ResumeLayout(false);
            this.ResumeLayout(false);
        }

        private ValleLia.Forms.Controls.ValueBox comboBoxH1;
        private ValleLia.Forms.Controls.ValueBox comboBoxW1;
        private System.Windows.Forms.GroupBox groupBox1;
        private System.Windows.Forms.GroupBox groupBox3;
        private System.Windows.Forms.GroupBox groupBox2;
        private ValleLia.Forms.Controls.ValueBox comboBoxW2;
        private ValleLia.Forms.Controls.ValueBox comboBoxH2;
        private System.Windows.Forms.GroupBox groupBox4;
        private ValleLia.Forms.Controls.ValueBox comboBoxLength2;
        private ValleLia.Forms.Controls.ValueBox comboBoxOffsetY;
        private ValleLia.Forms.Controls.ValueBox comboBoxOffsetZ;
        private ValleLia.Forms.Controls.ValueBox comboBoxLength;
        private ValleLia.Forms.Controls.ValueBox comboBoxInsulationType;
        private System.Windows.Forms.CheckBox checkBoxInsulation;
        private ValleLia.Forms.Controls.ValueBox comboBoxInsulationThickness;
        private System.Windows.Forms.RadioButton radioButtonR;
        private System.Windows.Forms.RadioButton radioButtonL;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.RadioButton radioButtonC;
        private System.Windows.Forms.GroupBox groupBox;
        private System.Windows.Forms.RadioButton radioButtonEntity;
        private System.Windows.Forms.RadioButton radioButtonPoint;
        private System.Windows.Forms.CheckBox checkBoxT16;
        private ValleLia.Forms.Controls.HelpIcon helpIconUseThicknessMoreThan15;
    }
}
