namespace ValleLia.Commands.Parts
{
    using global::ValleLia.Forms;

    public partial class DuctCtrlCubeCylinderHopper : SpotPartsControl, IMoveFocusByEnterKey
    {
        private System.Windows.Forms.Panel panelArrangePlane;
        private System.Windows.Forms.Label labelArrangePlane;
        private System.Windows.Forms.RadioButton radioButtonArrangePlaneRight;
        private System.Windows.Forms.RadioButton radioButtonArrangePlaneLeft;
        private System.Windows.Forms.RadioButton radioButtonArrangePlaneCenter;
        private global::ValleLia.Forms.Controls.ComboBoxWithHeadline comboBoxOffsetY;
        private global::ValleLia.Forms.Controls.ComboBoxWithHeadline comboBoxLength;
        private System.Windows.Forms.GroupBox groupBox3;
        private System.Windows.Forms.Panel panelArrangeSection;
        private System.Windows.Forms.RadioButton radioButtonArrangeSectionLower;
        private System.Windows.Forms.RadioButton radioButtonArrangeSectionUpper;
        private System.Windows.Forms.Label labelArrangeSection;
        private System.Windows.Forms.RadioButton radioButtonArrangeSectionCenter;
        private global::ValleLia.Forms.Controls.ComboBoxWithHeadline comboBoxOffsetZ;
        private global::ValleLia.Forms.Controls.ComboBoxWithHeadline comboBoxH1;
        private global::ValleLia.Forms.Controls.ComboBoxWithHeadline comboBoxL1;
        private System.Windows.Forms.GroupBox groupBoxCube;
        private global::ValleLia.Forms.Controls.ComboBoxWithHeadline comboBoxW1;
        private global::ValleLia.Forms.Controls.ComboBoxWithHeadline comboBoxD2;
        private global::ValleLia.Forms.Controls.ComboBoxWithHeadline comboBoxL2;
        private System.Windows.Forms.GroupBox groupBoxCylinder;
        private System.Windows.Forms.RadioButton radioButtonEntity;
        private System.Windows.Forms.GroupBox groupBox;
        private System.Windows.Forms.RadioButton radioButtonPoint;
        private System.Windows.Forms.Panel panelReverse;
        private global::ValleLia.Forms.Controls.FlatButton flatButtonCubeCylinder;
        private global::ValleLia.Forms.Controls.FlatButton flatButtonCylinderCube;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.CheckBox checkBoxT16;
        private global::ValleLia.Forms.Controls.HelpIcon helpIconUseThicknessMoreThan15;

        /// <summary>
        /// 必要なデザイナー変数です。
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// 使用中のリソースをすべてクリーンアップします。
        /// </summary>
        /// <param name="disposing">マネージド リソースを破棄する場合は true を指定し、その他の場合は false を指定します。</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (this.components != null))
            {
                this.components.Dispose();
            }

            base.Dispose(disposing);
        }

        /// <summary>
        /// デザイナー サポートに必要なメソッドです。
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(DuctCtrlCubeCylinderHopper));
            this.panelArrangePlane = new System.Windows.Forms.Panel();
            this.labelArrangePlane = new System.Windows.Forms.Label();
            this.radioButtonArrangePlaneRight = new System.Windows.Forms.RadioButton();
            this.radioButtonArrangePlaneLeft = new System.Windows.Forms.RadioButton();
            this.radioButtonArrangePlaneCenter = new System.Windows.Forms.RadioButton();
            this.comboBoxOffsetY = new global::ValleLia.Forms.Controls.ComboBoxWithHeadline();
            this.comboBoxLength = new global::ValleLia.Forms.Controls.ComboBoxWithHeadline();
            this.groupBox3 = new System.Windows.Forms.GroupBox();
            this.panelArrangeSection = new System.Windows.Forms.Panel();
            this.radioButtonArrangeSectionLower = new System.Windows.Forms.RadioButton();
            this.radioButtonArrangeSectionUpper = new System.Windows.Forms.RadioButton();
            this.labelArrangeSection = new System.Windows.Forms.Label();
            this.radioButtonArrangeSectionCenter = new System.Windows.Forms.RadioButton();
            this.comboBoxOffsetZ = new global::ValleLia.Forms.Controls.ComboBoxWithHeadline();
            this.comboBoxH1 = new global::ValleLia.Forms.Controls.ComboBoxWithHeadline();
            this.comboBoxL1 = new global::ValleLia.Forms.Controls.ComboBoxWithHeadline();
            this.groupBoxCube = new System.Windows.Forms.GroupBox();
            this.comboBoxW1 = new global::ValleLia.Forms.Controls.ComboBoxWithHeadline();
            this.comboBoxD2 = new global::ValleLia.Forms.Controls.ComboBoxWithHeadline();
            this.comboBoxL2 = new global::ValleLia.Forms.Controls.ComboBoxWithHeadline();
            this.groupBoxCylinder = new System.Windows.Forms.GroupBox();
            this.radioButtonEntity = new System.Windows.Forms.RadioButton();
            this.groupBox = new System.Windows.Forms.GroupBox();
            this.panelReverse = new System.Windows.Forms.Panel();
            this.flatButtonCubeCylinder = new global::ValleLia.Forms.Controls.FlatButton();
            this.flatButtonCylinderCube = new global::ValleLia.Forms.Controls.FlatButton();
            this.label1 = new System.Windows.Forms.Label();
            this.radioButtonPoint = new System.Windows.Forms.RadioButton();
            this.checkBoxT16 = new System.Windows.Forms.CheckBox();
            this.helpIconUseThicknessMoreThan15 = new global::ValleLia.Forms.Controls.HelpIcon();
            this.panelArrangePlane.SuspendLayout();
            this.groupBox3.SuspendLayout();
            this.panelArrangeSection.SuspendLayout();
            this.groupBoxCube.SuspendLayout();
            this.groupBoxCylinder.SuspendLayout();
            this.groupBox.SuspendLayout();
            this.panelReverse.SuspendLayout();
            this.SuspendLayout();
            // 
            // panelArrangePlane
            // 
            resources.ApplyResources(this.panelArrangePlane, "panelArrangePlane");
            this.panelArrangePlane.Controls.Add(this.labelArrangePlane);
            this.panelArrangePlane.Controls.Add(this.radioButtonArrangePlaneRight);
            this.panelArrangePlane.Controls.Add(this.radioButtonArrangePlaneLeft);
            this.panelArrangePlane.Controls.Add(this.radioButtonArrangePlaneCenter);
            this.panelArrangePlane.Controls.Add(this.comboBoxOffsetY);
            this.panelArrangePlane.Name = "panelArrangePlane";
            // 
            // labelArrangePlane
            // 
            resources.ApplyResources(this.labelArrangePlane, "labelArrangePlane");
            this.labelArrangePlane.Name = "labelArrangePlane";
            // 
            // radioButtonArrangePlaneRight
            // 
            resources.ApplyResources(this.radioButtonArrangePlaneRight, "radioButtonArrangePlaneRight");
            this.radioButtonArrangePlaneRight.Name = "radioButtonArrangePlaneRight";
            this.radioButtonArrangePlaneRight.UseVisualStyleBackColor = true;
            this.radioButtonArrangePlaneRight.CheckedChanged += new System.EventHandler(this.radioButtonArrange_CheckedChanged);
            // 
            // radioButtonArrangePlaneLeft
            // 
            resources.ApplyResources(this.radioButtonArrangePlaneLeft, "radioButtonArrangePlaneLeft");
            this.radioButtonArrangePlaneLeft.Name = "radioButtonArrangePlaneLeft";
            this.radioButtonArrangePlaneLeft.UseVisualStyleBackColor = true;
            this.radioButtonArrangePlaneLeft.CheckedChanged += new System.EventHandler(this.radioButtonArrange_CheckedChanged);
            // 
            // radioButtonArrangePlaneCenter
            // 
            resources.ApplyResources(this.radioButtonArrangePlaneCenter, "radioButtonArrangePlaneCenter");
            this.radioButtonArrangePlaneCenter.Checked = true;
            this.radioButtonArrangePlaneCenter.Name = "radioButtonArrangePlaneCenter";
            this.radioButtonArrangePlaneCenter.TabStop = true;
            this.radioButtonArrangePlaneCenter.UseVisualStyleBackColor = true;
            this.radioButtonArrangePlaneCenter.CheckedChanged += new System.EventHandler(this.radioButtonArrange_CheckedChanged);
            // 
            // comboBoxOffsetY
            // 
            resources.ApplyResources(this.comboBoxOffsetY, "comboBoxOffsetY");
            this.comboBoxOffsetY.MaxLength = 23;
            this.comboBoxOffsetY.Name = "comboBoxOffsetY";
            this.comboBoxOffsetY.Style = global::ValleLia.Forms.Controls.ValueBoxStyle.DropDown;
            this.comboBoxOffsetY.ValueType = global::ValleLia.Forms.Controls.ValueType.Double;
            // 
            // comboBoxLength
            // 
            resources.ApplyResources(this.comboBoxLength, "comboBoxLength");
            this.comboBoxLength.MaxLength = 23;
            this.comboBoxLength.Name = "comboBoxLength";
            this.comboBoxLength.Style = global::ValleLia.Forms.Controls.ValueBoxStyle.DropDown;
            this.comboBoxLength.ValueType = global::ValleLia.Forms.Controls.ValueType.Double;
            // 
            // groupBox3
            // 
            resources.ApplyResources(this.groupBox3, "groupBox3");
            this.groupBox3.Controls.Add(this.panelArrangeSection);
            this.groupBox3.Controls.Add(this.panelArrangePlane);
            this.groupBox3.Controls.Add(this.comboBoxLength);
            this.groupBox3.Name = "groupBox3";
            this.groupBox3.TabStop = false;
            // 
            // panelArrangeSection
            // 
            resources.ApplyResources(this.panelArrangeSection, "panelArrangeSection");
            this.panelArrangeSection.Controls.Add(this.radioButtonArrangeSectionLower);
            this.panelArrangeSection.Controls.Add(this.radioButtonArrangeSectionUpper);
            this.panelArrangeSection.Controls.Add(this.labelArrangeSection);
            this.panelArrangeSection.Controls.Add(this.radioButtonArrangeSectionCenter);
            this.panelArrangeSection.Controls.Add(this.comboBoxOffsetZ);
            this.panelArrangeSection.Name = "panelArrangeSection";
            // 
            // radioButtonArrangeSectionLower
            // 
            resources.ApplyResources(this.radioButtonArrangeSectionLower, "radioButtonArrangeSectionLower");
            this.radioButtonArrangeSectionLower.Name = "radioButtonArrangeSectionLower";
            this.radioButtonArrangeSectionLower.UseVisualStyleBackColor = true;
            this.radioButtonArrangeSectionLower.CheckedChanged += new System.EventHandler(this.radioButtonArrange_CheckedChanged);
            // 
            // radioButtonArrangeSectionUpper
            // 
            resources.ApplyResources(this.radioButtonArrangeSectionUpper, "radioButtonArrangeSectionUpper");
            this.radioButtonArrangeSectionUpper.Name = "radioButtonArrangeSectionUpper";
            this.radioButtonArrangeSectionUpper.UseVisualStyleBackColor = true;
            this.radioButtonArrangeSectionUpper.CheckedChanged += new System.EventHandler(this.radioButtonArrange_CheckedChanged);
            // 
            // labelArrangeSection
            // 
            resources.ApplyResources(this.labelArrangeSection, "labelArrangeSection");
            this.labelArrangeSection.Name = "labelArrangeSection";
            // 
            // radioButtonArrangeSectionCenter
            // 
            resources.ApplyResources(this.radioButtonArrangeSectionCenter, "radioButtonArrangeSectionCenter");
            this.radioButtonArrangeSectionCenter.Checked = true;
            this.radioButtonArrangeSectionCenter.Name = "radioButtonArrangeSectionCenter";
            this.radioButtonArrangeSectionCenter.TabStop = true;
            this.radioButtonArrangeSectionCenter.UseVisualStyleBackColor = true;
            this.radioButtonArrangeSectionCenter.CheckedChanged += new System.EventHandler(this.radioButtonArrange_CheckedChanged);
            // 
            // comboBoxOffsetZ
            // 
            resources.ApplyResources(this.comboBoxOffsetZ, "comboBoxOffsetZ");
            this.comboBoxOffsetZ.MaxLength = 23;
            this.comboBoxOffsetZ.Name = "comboBoxOffsetZ";
            this.comboBoxOffsetZ.Style = global::ValleLia.Forms.Controls.ValueBoxStyle.DropDown;
            this.comboBoxOffsetZ.ValueType = global::ValleLia.Forms.Controls.ValueType.Double;
            // 
            // comboBoxH1
            // 
            resources.ApplyResources(this.comboBoxH1, "comboBoxH1");
            this.comboBoxH1.MaxLength = 23;
            this.comboBoxH1.Name = "comboBoxH1";
            this.comboBoxH1.Style = global::ValleLia.Forms.Controls.ValueBoxStyle.DropDown;
            this.comboBoxH1.ValueType = global::ValleLia.Forms.Controls.ValueType.Double;
            // 
            // comboBoxL1
            // 
            resources.ApplyResources(this.comboBoxL1, "comboBoxL1");
            this.comboBoxL1.MaxLength = 23;
            this.comboBoxL1.Name = "comboBoxL1";
            this.comboBoxL1.Style = global::ValleLia.Forms.Controls.ValueBoxStyle.DropDown;
            this.comboBoxL1.ValueType = global::ValleLia.Forms.Controls.ValueType.Double;
            // 
            // groupBoxCube
            // 
            resources.ApplyResources(this.groupBoxCube, "groupBoxCube");
            this.groupBoxCube.Controls.Add(this.comboBoxL1);
            this.groupBoxCube.Controls.Add(this.comboBoxW1);
            this.groupBoxCube.Controls.Add(this.comboBoxH1);
            this.groupBoxCube.Name = "groupBoxCube";
            this.groupBoxCube.TabStop = false;
            // 
            // comboBoxW1
            // 
            resources.ApplyResources(this.comboBoxW1, "comboBoxW1");
            this.comboBoxW1.MaxLength = 23;
            this.comboBoxW1.Name = "comboBoxW1";
            this.comboBoxW1.Style = global::ValleLia.Forms.Controls.ValueBoxStyle.DropDown;
            this.comboBoxW1.ValueType = global::ValleLia.Forms.Controls.ValueType.Double;
            // 
            // comboBoxD2
            // 
            resources.ApplyResources(this.comboBoxD2, "comboBoxD2");
            this.comboBoxD2.MaxLength = 23;
            this.comboBoxD2.Name = "comboBoxD2";
            this.comboBoxD2.Style = global::ValleLia.Forms.Controls.ValueBoxStyle.DropDown;
            this.comboBoxD2.ValueType = global::ValleLia.Forms.Controls.ValueType.Double;
            // 
            // comboBoxL2
            // 
            resources.ApplyResources(this.comboBoxL2, "comboBoxL2");
            this.comboBoxL2.MaxLength = 23;
            this.comboBoxL2.Name = "comboBoxL2";
            this.comboBoxL2.Style = global::ValleLia.Forms.Controls.ValueBoxStyle.DropDown;
            this.comboBoxL2.ValueType = global::ValleLia.Forms.Controls.ValueType.Double;
            // 
            // groupBoxCylinder
            // 
            resources.ApplyResources(this.groupBoxCylinder, "groupBoxCylinder");
            this.groupBoxCylinder.Controls.Add(this.comboBoxD2);
            this.groupBoxCylinder.Controls.Add(this.comboBoxL2);
            this.groupBoxCylinder.Name = "groupBoxCylinder";
            this.groupBoxCylinder.TabStop = false;
            // 
            // radioButtonEntity
            // 
            resources.ApplyResources(this.radioButtonEntity, "radioButtonEntity");
            this.radioButtonEntity.Name = "radioButtonEntity";
            this.radioButtonEntity.UseVisualStyleBackColor = true;
            this.radioButtonEntity.CheckedChanged += new System.EventHandler(this.radioButtonEntity_CheckedChanged);
            // 
            // groupBox
            // 
            resources.ApplyResources(this.groupBox, "groupBox");
            this.groupBox.Controls.Add(this.panelReverse);
            this.groupBox.Controls.Add(this.radioButtonEntity);
            this.groupBox.Controls.Add(this.radioButtonPoint);
            this.groupBox.Name = "groupBox";
            this.groupBox.TabStop = false;
            // 
            // panelReverse
            // 
            resources.ApplyResources(this.panelReverse, "panelReverse");
            this.panelReverse.Controls.Add(this.flatButtonCubeCylinder);
            this.panelReverse.Controls.Add(this.flatButtonCylinderCube);
            this.panelReverse.Controls.Add(this.label1);
            this.panelReverse.Name = "panelReverse";
            // 
            // flatButtonCubeCylinder
            // 
            resources.ApplyResources(this.flatButtonCubeCylinder, "flatButtonCubeCylinder");
            this.flatButtonCubeCylinder.ButtonImageKey = "Cmd.Parts.DuctCtrlCubeCylinderHopper.CubeCylinder";
            this.flatButtonCubeCylinder.Checked = true;
            this.flatButtonCubeCylinder.LargeImage = true;
            this.flatButtonCubeCylinder.Name = "flatButtonCubeCylinder";
            this.flatButtonCubeCylinder.ShowDisableChecked = true;
            this.flatButtonCubeCylinder.ShowImage = true;
            this.flatButtonCubeCylinder.ButtonClick += new System.EventHandler(this.flatButtonCubeCylinder_Click);
            // 
            // flatButtonCylinderCube
            // 
            resources.ApplyResources(this.flatButtonCylinderCube, "flatButtonCylinderCube");
            this.flatButtonCylinderCube.ButtonImageKey = "Cmd.Parts.DuctCtrlCubeCylinderHopper.CylinderCube";
            this.flatButtonCylinderCube.LargeImage = true;
            this.flatButtonCylinderCube.Name = "flatButtonCylinderCube";
            this.flatButtonCylinderCube.ShowDisableChecked = true;
            this.flatButtonCylinderCube.ShowImage = true;
            this.flatButtonCylinderCube.ButtonClick += new System.EventHandler(this.flatButtonCylinderCube_Click);
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
            // 
            // radioButtonPoint
            // 
            resources.ApplyResources(this.radioButtonPoint, "radioButtonPoint");
            this.radioButtonPoint.Checked = true;
            this.radioButtonPoint.Name = "radioButtonPoint";
            this.radioButtonPoint.TabStop = true;
            this.radioButtonPoint.UseVisualStyleBackColor = true;
            this.radioButtonPoint.CheckedChanged += new System.EventHandler(this.radioButtonEntity_CheckedChanged);
            // 
            // checkBoxT16
            // 
            resources.ApplyResources(this.checkBoxT16, "checkBoxT16");
            this.checkBoxT16.Name = "checkBoxT16";
            this.checkBoxT16.UseVisualStyleBackColor = true;
            this.checkBoxT16.CheckedChanged += new System.EventHandler(this.CheckBoxT16_CheckedChanged);
            // 
            // helpIconUseThicknessMoreThan15
            // 
            resources.ApplyResources(this.helpIconUseThicknessMoreThan15, "helpIconUseThicknessMoreThan15");
            this.helpIconUseThicknessMoreThan15.Name = "helpIconUseThicknessMoreThan15";
            this.helpIconUseThicknessMoreThan15.PageName = "DuctCtrlUseThicknessMoreThan15";
            // 
            // DuctCtrlCubeCylinderHopper
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.Controls.Add(this.helpIconUseThicknessMoreThan15);
            this.Controls.Add(this.checkBoxT16);
            this.Controls.Add(this.groupBox3);
            this.Controls.Add(this.groupBoxCube);
            this.Controls.Add(this.groupBoxCylinder);
            this.Controls.Add(this.groupBox);
            this.Name = "DuctCtrlCubeCylinderHopper";
            this.panelArrangePlane.ResumeLayout(false);
            this.panelArrangePlane.PerformLayout();
            this.groupBox3.ResumeLayout(false);
            this.panelArrangeSection.ResumeLayout(false);
            this.panelArrangeSection.PerformLayout();
            this.groupBoxCube.ResumeLayout(false);
            this.groupBoxCylinder.ResumeLayout(false);
            this.groupBox.ResumeLayout(false);
            this.groupBox.PerformLayout();
            this.panelReverse.ResumeLayout(false);
            this.panelReverse.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
