namespace ValleLia.Commands.Parts
{
    partial class DuctCtrlBox
    {
        /// <summary> 
        /// 必要なデザイナー変数です。
        /// </summary>
        private System.ComponentModel.IContainer components = null;        

        private ValleLia.Forms.Controls.ValueBox comboBoxInsulationThickness;
        private ValleLia.Forms.Controls.ValueBox comboBoxWidth;
        private ValleLia.Forms.Controls.ValueBox comboBoxHeight;
        private ValleLia.Forms.Controls.ValueBox comboBoxDepth;
        private System.Windows.Forms.CheckBox checkBoxInsulation;
        private System.Windows.Forms.GroupBox groupBox3;
        private ValleLia.Forms.Controls.ValueBox comboBoxInsulationType;
        private System.Windows.Forms.CheckBox checkBoxT16;
        private System.Windows.Forms.CheckBox checkBoxNotch;
        private System.Windows.Forms.GroupBox groupBox2;
        private ValleLia.Forms.Controls.ValueBox comboBoxS2;
        private ValleLia.Forms.Controls.ValueBox comboBoxS1;
        private ValleLia.Forms.Controls.ValueBox comboBoxFaceOrientation;
        private ValleLia.Forms.Controls.HelpIcon helpIconUseThicknessMoreThan15;

        #region コンポーネント デザイナーで生成されたコード

        /// <summary> 
        /// デザイナー サポートに必要なメソッドです。このメソッドの内容を 
        /// コード エディターで変更しないでください。
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(DuctCtrlBox));
            this.comboBoxInsulationThickness = new ValleLia.Forms.Controls.ValueBox();
            this.comboBoxWidth = new ValleLia.Forms.Controls.ValueBox();
            this.comboBoxHeight = new ValleLia.Forms.Controls.ValueBox();
            this.comboBoxDepth = new ValleLia.Forms.Controls.ValueBox();
            this.checkBoxInsulation = new System.Windows.Forms.CheckBox();
            this.groupBox3 = new System.Windows.Forms.GroupBox();
            this.comboBoxInsulationType = new ValleLia.Forms.Controls.ValueBox();
            this.checkBoxT16 = new System.Windows.Forms.CheckBox();
            this.checkBoxNotch = new System.Windows.Forms.CheckBox();
            this.groupBox2 = new System.Windows.Forms.GroupBox();
            this.comboBoxS2 = new ValleLia.Forms.Controls.ValueBox();
            this.comboBoxS1 = new ValleLia.Forms.Controls.ValueBox();
            this.comboBoxFaceOrientation = new ValleLia.Forms.Controls.ValueBox();
            this.helpIconUseThicknessMoreThan15 = new ValleLia.Forms.Controls.HelpIcon();
            this.groupBox3.SuspendLayout();
            this.groupBox2.SuspendLayout();
            this.SuspendLayout();
            // 
            // comboBoxInsulationThickness
            // 
            resources.ApplyResources(this.comboBoxInsulationThickness, "comboBoxInsulationThickness");
            this.comboBoxInsulationThickness.Name = "comboBoxInsulationThickness";
            this.comboBoxInsulationThickness.Style = ValleLia.Forms.Controls.ValueBoxStyle.DropDownList;
            this.comboBoxInsulationThickness.ValueType = ValleLia.Forms.Controls.ValueType.NaturalInteger;
            // 
            // comboBoxWidth
            // 
            resources.ApplyResources(this.comboBoxWidth, "comboBoxWidth");
            this.comboBoxWidth.Name = "comboBoxWidth";
            this.comboBoxWidth.Style = ValleLia.Forms.Controls.ValueBoxStyle.DropDownList;
            this.comboBoxWidth.ValueType = ValleLia.Forms.Controls.ValueType.NaturalInteger;
            // 
            // comboBoxHeight
            // 
            resources.ApplyResources(this.comboBoxHeight, "comboBoxHeight");
            this.comboBoxHeight.Name = "comboBoxHeight";
            this.comboBoxHeight.Style = ValleLia.Forms.Controls.ValueBoxStyle.DropDownList;
            this.comboBoxHeight.ValueType = ValleLia.Forms.Controls.ValueType.NaturalInteger;
            // 
            // comboBoxDepth
            // 
            resources.ApplyResources(this.comboBoxDepth, "comboBoxDepth");
            this.comboBoxDepth.Name = "comboBoxDepth";
            this.comboBoxDepth.Style = ValleLia.Forms.Controls.ValueBoxStyle.DropDownList;
            this.comboBoxDepth.ValueType = ValleLia.Forms.Controls.ValueType.NaturalInteger;
            // 
            // checkBoxInsulation
            // 
            resources.ApplyResources(this.checkBoxInsulation, "checkBoxInsulation");
            this.checkBoxInsulation.Name = "checkBoxInsulation";
            this.checkBoxInsulation.UseVisualStyleBackColor = true;
            this.checkBoxInsulation.CheckedChanged += new System.EventHandler(this.CheckBoxInsulation_CheckedChanged);
            // 
            // groupBox3
            // 
            resources.ApplyResources(this.groupBox3, "groupBox3");
            this.groupBox3.Controls.Add(this.comboBoxInsulationType);
            this.groupBox3.Controls.Add(this.comboBoxWidth);
            this.groupBox3.Controls.Add(this.checkBoxInsulation);
            this.groupBox3.Controls.Add(this.comboBoxInsulationThickness);
            this.groupBox3.Controls.Add(this.comboBoxDepth);
            this.groupBox3.Controls.Add(this.comboBoxHeight);
            this.groupBox3.Name = "groupBox3";
            this.groupBox3.TabStop = false;
            // 
            // comboBoxInsulationType
            // 
            resources.ApplyResources(this.comboBoxInsulationType, "comboBoxInsulationType");
            this.comboBoxInsulationType.Name = "comboBoxInsulationType";
            this.comboBoxInsulationType.Style = ValleLia.Forms.Controls.ValueBoxStyle.StaticList;
            // 
            // checkBoxT16
            // 
            resources.ApplyResources(this.checkBoxT16, "checkBoxT16");
            this.checkBoxT16.Name = "checkBoxT16";
            this.checkBoxT16.UseVisualStyleBackColor = true;
            this.checkBoxT16.CheckedChanged += new System.EventHandler(this.CheckBoxT16_CheckedChanged);
            // 
            // checkBoxNotch
            // 
            resources.ApplyResources(this.checkBoxNotch, "checkBoxNotch");
            this.checkBoxNotch.Name = "checkBoxNotch";
            this.checkBoxNotch.UseVisualStyleBackColor = true;
            this.checkBoxNotch.CheckedChanged += new System.EventHandler(this.CheckBoxNotch_CheckedChanged);
            // 
            // groupBox2
            // 
            resources.ApplyResources(this.groupBox2, "groupBox2");
            this.groupBox2.Controls.Add(this.comboBoxS2);
            this.groupBox2.Controls.Add(this.comboBoxS1);
            this.groupBox2.Controls.Add(this.comboBoxFaceOrientation);
            this.groupBox2.Controls.Add(this.checkBoxNotch);
            this.groupBox2.Name = "groupBox2";
            this.groupBox2.TabStop = false;
            // 
            // comboBoxS2
            // 
            resources.ApplyResources(this.comboBoxS2, "comboBoxS2");
            this.comboBoxS2.Name = "comboBoxS2";
            this.comboBoxS2.Style = ValleLia.Forms.Controls.ValueBoxStyle.DropDownList;
            this.comboBoxS2.ValueType = ValleLia.Forms.Controls.ValueType.NaturalInteger;
            // 
            // comboBoxS1
            // 
            resources.ApplyResources(this.comboBoxS1, "comboBoxS1");
            this.comboBoxS1.Name = "comboBoxS1";
            this.comboBoxS1.Style = ValleLia.Forms.Controls.ValueBoxStyle.DropDownList;
            this.comboBoxS1.ValueType = ValleLia.Forms.Controls.ValueType.NaturalInteger;
            // 
            // comboBoxFaceOrientation
            // 
            resources.ApplyResources(this.comboBoxFaceOrientation, "comboBoxFaceOrientation");
            this.comboBoxFaceOrientation.Name = "comboBoxFaceOrientation";
            this.comboBoxFaceOrientation.Style = ValleLia.Forms.Controls.ValueBoxStyle.StaticList;
            this.comboBoxFaceOrientation.SelectedIndexChanged += new System.EventHandler(this.ComboBoxFaceOrientation_SelectedIndexChanged);
            // 
            // helpIconUseThicknessMoreThan15
            // 
            resources.ApplyResources(this.helpIconUseThicknessMoreThan15, "helpIconUseThicknessMoreThan15");
            this.helpIconUseThicknessMoreThan15.Name = "helpIconUseThicknessMoreThan15";
            this.helpIconUseThicknessMoreThan15.PageName = "DuctCtrlUseThicknessMoreThan15";
            // 
            // DuctCtrlBox
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.Controls.Add(this.helpIconUseThicknessMoreThan15);
            this.Controls.Add(this.groupBox2);
            this.Controls.Add(this.checkBoxT16);
            this.Controls.Add(this.groupBox3);
            this.Name = "DuctCtrlBox";
            this.groupBox3.ResumeLayout(false);
            this.groupBox2.ResumeLayout(false);
            this.ResumeLayout(false);

        }
        #endregion コンポーネント デザイナーで生成されたコード
    }
}
