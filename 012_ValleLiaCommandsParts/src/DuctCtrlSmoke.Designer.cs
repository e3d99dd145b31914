namespace ValleLia.Commands.Parts
{
    using System.ComponentModel;
    using System.Windows.Forms;

    partial class DuctCtrlSmoke
    {
        private ValleLia.Forms.Controls.ValueBox comboBoxWithHeadline1;
        private ValleLia.Forms.Controls.ValueBox comboBoxWithHeadline2;
        private System.Windows.Forms.GroupBox groupBox3;
        private System.Windows.Forms.GroupBox groupBox1;
        private ValleLia.Forms.Controls.ValueBox comboBoxPithType;
        private System.Windows.Forms.RadioButton radioButtonDouble;
        private System.Windows.Forms.RadioButton radioButtonSingle;
        private System.Windows.Forms.ListBox listBox1;
        private System.Windows.Forms.PictureBox pictureBox1;
        private ValleLia.Forms.Controls.ValueBox textBoxPartsSubSetCode;
        private System.Windows.Forms.Label label1;
        private Label labelBox;
        private CheckBox checkBoxBox;
        private GroupBox groupBox2;
        private ValleLia.Forms.Controls.ValueBox comboBoxWithHeadlineMaterial;
        private CheckBox checkBoxInsulation;
        private ValleLia.Forms.Controls.ValueBox comboBoxInsulationType;
        private ValleLia.Forms.Controls.ValueBox comboBoxWithHeadlineBoxHeight;
        private ValleLia.Forms.Controls.ValueBox comboBoxWidth;
        private ValleLia.Forms.Controls.ValueBox comboBoxInsulationThickness;
        private ValleLia.Forms.Controls.ValueBox comboBoxDepth;
        private ValleLia.Forms.Controls.ValueBox comboBoxHeight;
        private ValleLia.Forms.Controls.ValueBox comboBoxWithHeadline5;
        private ValleLia.Forms.Controls.ValueBox comboBoxWithHeadline4;
        private ValleLia.Forms.Controls.ValueBox comboBoxWithHeadline3;
        private GroupBox groupBox4;
        private ValleLia.Forms.Controls.ValueBox valueBoxApertureRatio;
        private CheckBox checkBoxAirVolume;
        private ValleLia.Forms.Controls.ValueBox valueBoxAirVolume;
        private Label label;
        private Label labelSurfaceArea;

        /// <summary>
        /// 必要なデザイナー変数です。
        /// </summary>
        private IContainer components;

        /// <summary>
        /// 使用中のリソースをすべてクリーンアップします。
        /// </summary>
        /// <param name="disposing">マネージ リソースが破棄される場合 true、破棄されない場合は false です。</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (this.components != null)
                {
                    this.components.Dispose();
                }
            }

            base.Dispose(disposing);
        }

        #region コンポーネント デザイナーで生成されたコード

        /// <summary>
        /// デザイナー サポートに必要なメソッドです。このメソッドの内容を
        /// コード エディターで変更しないでください。
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(DuctCtrlSmoke));
            this.comboBoxWithHeadline1 = new ValleLia.Forms.Controls.ValueBox();
            this.comboBoxWithHeadline2 = new ValleLia.Forms.Controls.ValueBox();
            this.groupBox3 = new System.Windows.Forms.GroupBox();
            this.comboBoxWithHeadline5 = new ValleLia.Forms.Controls.ValueBox();
            this.comboBoxWithHeadline4 = new ValleLia.Forms.Controls.ValueBox();
            this.comboBoxWithHeadline3 = new ValleLia.Forms.Controls.ValueBox();
            this.textBoxPartsSubSetCode = new ValleLia.Forms.Controls.ValueBox();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.label1 = new System.Windows.Forms.Label();
            this.pictureBox1 = new System.Windows.Forms.PictureBox();
            this.comboBoxPithType = new ValleLia.Forms.Controls.ValueBox();
            this.radioButtonDouble = new System.Windows.Forms.RadioButton();
            this.radioButtonSingle = new System.Windows.Forms.RadioButton();
            this.listBox1 = new System.Windows.Forms.ListBox();
            this.labelBox = new System.Windows.Forms.Label();
            this.checkBoxBox = new System.Windows.Forms.CheckBox();
            this.groupBox2 = new System.Windows.Forms.GroupBox();
            this.comboBoxWithHeadlineMaterial = new ValleLia.Forms.Controls.ValueBox();
            this.checkBoxInsulation = new System.Windows.Forms.CheckBox();
            this.comboBoxInsulationType = new ValleLia.Forms.Controls.ValueBox();
            this.comboBoxWithHeadlineBoxHeight = new ValleLia.Forms.Controls.ValueBox();
            this.comboBoxWidth = new ValleLia.Forms.Controls.ValueBox();
            this.comboBoxInsulationThickness = new ValleLia.Forms.Controls.ValueBox();
            this.comboBoxDepth = new ValleLia.Forms.Controls.ValueBox();
            this.comboBoxHeight = new ValleLia.Forms.Controls.ValueBox();
            this.groupBox4 = new System.Windows.Forms.GroupBox();
            this.labelSurfaceArea = new System.Windows.Forms.Label();
            this.label = new System.Windows.Forms.Label();
            this.valueBoxApertureRatio = new ValleLia.Forms.Controls.ValueBox();
            this.checkBoxAirVolume = new System.Windows.Forms.CheckBox();
            this.valueBoxAirVolume = new ValleLia.Forms.Controls.ValueBox();
            this.groupBox3.SuspendLayout();
            this.groupBox1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).BeginInit();
            this.groupBox2.SuspendLayout();
            this.groupBox4.SuspendLayout();
            this.SuspendLayout();
            // 
            // comboBoxWithHeadline1
            // 
            resources.ApplyResources(this.comboBoxWithHeadline1, "comboBoxWithHeadline1");
            this.comboBoxWithHeadline1.Name = "comboBoxWithHeadline1";
            this.comboBoxWithHeadline1.Style = ValleLia.Forms.Controls.ValueBoxStyle.Text;
            this.comboBoxWithHeadline1.ValueType = ValleLia.Forms.Controls.ValueType.Number;
            this.comboBoxWithHeadline1.ValueChanged += new System.EventHandler(this.comboBoxWithHeadline1_ValueChanged);
            // 
            // comboBoxWithHeadline2
            // 
            resources.ApplyResources(this.comboBoxWithHeadline2, "comboBoxWithHeadline2");
            this.comboBoxWithHeadline2.Name = "comboBoxWithHeadline2";
            this.comboBoxWithHeadline2.Style = ValleLia.Forms.Controls.ValueBoxStyle.Text;
            this.comboBoxWithHeadline2.ValueType = ValleLia.Forms.Controls.ValueType.Number;
            this.comboBoxWithHeadline2.ValueChanged += new System.EventHandler(this.comboBoxWithHeadline2_ValueChanged);
            // 
            // groupBox3
            // 
            resources.ApplyResources(this.groupBox3, "groupBox3");
            this.groupBox3.Controls.Add(this.comboBoxWithHeadline5);
            this.groupBox3.Controls.Add(this.comboBoxWithHeadline4);
            this.groupBox3.Controls.Add(this.comboBoxWithHeadline3);
            this.groupBox3.Controls.Add(this.textBoxPartsSubSetCode);
            this.groupBox3.Controls.Add(this.comboBoxWithHeadline2);
            this.groupBox3.Controls.Add(this.comboBoxWithHeadline1);
            this.groupBox3.Name = "groupBox3";
            this.groupBox3.TabStop = false;
            // 
            // comboBoxWithHeadline5
            // 
            resources.ApplyResources(this.comboBoxWithHeadline5, "comboBoxWithHeadline5");
            this.comboBoxWithHeadline5.Name = "comboBoxWithHeadline5";
            this.comboBoxWithHeadline5.Style = ValleLia.Forms.Controls.ValueBoxStyle.Text;
            this.comboBoxWithHeadline5.ValueType = ValleLia.Forms.Controls.ValueType.Number;
            // 
            // comboBoxWithHeadline4
            // 
            resources.ApplyResources(this.comboBoxWithHeadline4, "comboBoxWithHeadline4");
            this.comboBoxWithHeadline4.Name = "comboBoxWithHeadline4";
            this.comboBoxWithHeadline4.Style = ValleLia.Forms.Controls.ValueBoxStyle.Text;
            this.comboBoxWithHeadline4.ValueType = ValleLia.Forms.Controls.ValueType.Number;
            this.comboBoxWithHeadline4.ValueChanged += new System.EventHandler(this.ComboBoxWithHeadline4_ValueChanged);
            // 
            // comboBoxWithHeadline3
            // 
            resources.ApplyResources(this.comboBoxWithHeadline3, "comboBoxWithHeadline3");
            this.comboBoxWithHeadline3.Name = "comboBoxWithHeadline3";
            this.comboBoxWithHeadline3.Style = ValleLia.Forms.Controls.ValueBoxStyle.Text;
            this.comboBoxWithHeadline3.ValueType = ValleLia.Forms.Controls.ValueType.Number;
            this.comboBoxWithHeadline3.ValueChanged += new System.EventHandler(this.ComboBoxWithHeadline3_ValueChanged);
            // 
            // textBoxPartsSubSetCode
            // 
            resources.ApplyResources(this.textBoxPartsSubSetCode, "textBoxPartsSubSetCode");
            this.textBoxPartsSubSetCode.Name = "textBoxPartsSubSetCode";
            // 
            // groupBox1
            // 
            resources.ApplyResources(this.groupBox1, "groupBox1");
            this.groupBox1.Controls.Add(this.label1);
            this.groupBox1.Controls.Add(this.pictureBox1);
            this.groupBox1.Controls.Add(this.comboBoxPithType);
            this.groupBox1.Controls.Add(this.radioButtonDouble);
            this.groupBox1.Controls.Add(this.radioButtonSingle);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.TabStop = false;
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
            // 
            // pictureBox1
            // 
            resources.ApplyResources(this.pictureBox1, "pictureBox1");
            this.pictureBox1.Name = "pictureBox1";
            this.pictureBox1.TabStop = false;
            // 
            // comboBoxPithType
            // 
            resources.ApplyResources(this.comboBoxPithType, "comboBoxPithType");
            this.comboBoxPithType.Name = "comboBoxPithType";
            this.comboBoxPithType.Style = ValleLia.Forms.Controls.ValueBoxStyle.AutoComplete;
            this.comboBoxPithType.SelectedIndexChanged += new System.EventHandler(this.comboBoxPithType_SelectedIndexChanged);
            // 
            // radioButtonDouble
            // 
            resources.ApplyResources(this.radioButtonDouble, "radioButtonDouble");
            this.radioButtonDouble.Name = "radioButtonDouble";
            this.radioButtonDouble.UseVisualStyleBackColor = true;
            this.radioButtonDouble.CheckedChanged += new System.EventHandler(this.RadioButtonSingle_CheckedChanged);
            // 
            // radioButtonSingle
            // 
            resources.ApplyResources(this.radioButtonSingle, "radioButtonSingle");
            this.radioButtonSingle.Name = "radioButtonSingle";
            this.radioButtonSingle.UseVisualStyleBackColor = true;
            this.radioButtonSingle.CheckedChanged += new System.EventHandler(this.RadioButtonSingle_CheckedChanged);
            // 
            // listBox1
            // 
            resources.ApplyResources(this.listBox1, "listBox1");
            this.listBox1.FormattingEnabled = true;
            this.listBox1.Name = "listBox1";
            this.listBox1.SelectedIndexChanged += new System.EventHandler(this.listBox1_SelectedIndexChanged);
            // 
            // labelBox
            // 
            resources.ApplyResources(this.labelBox, "labelBox");
            this.labelBox.Name = "labelBox";
            // 
            // checkBoxBox
            // 
            resources.ApplyResources(this.checkBoxBox, "checkBoxBox");
            this.checkBoxBox.Name = "checkBoxBox";
            this.checkBoxBox.UseVisualStyleBackColor = true;
            this.checkBoxBox.CheckedChanged += new System.EventHandler(this.checkBoxBox_CheckedChanged);
            // 
            // groupBox2
            // 
            resources.ApplyResources(this.groupBox2, "groupBox2");
            this.groupBox2.Controls.Add(this.comboBoxWithHeadlineMaterial);
            this.groupBox2.Controls.Add(this.checkBoxInsulation);
            this.groupBox2.Controls.Add(this.comboBoxInsulationType);
            this.groupBox2.Controls.Add(this.comboBoxWithHeadlineBoxHeight);
            this.groupBox2.Controls.Add(this.comboBoxWidth);
            this.groupBox2.Controls.Add(this.comboBoxInsulationThickness);
            this.groupBox2.Controls.Add(this.comboBoxDepth);
            this.groupBox2.Controls.Add(this.comboBoxHeight);
            this.groupBox2.Name = "groupBox2";
            this.groupBox2.TabStop = false;
            // 
            // comboBoxWithHeadlineMaterial
            // 
            resources.ApplyResources(this.comboBoxWithHeadlineMaterial, "comboBoxWithHeadlineMaterial");
            this.comboBoxWithHeadlineMaterial.Name = "comboBoxWithHeadlineMaterial";
            this.comboBoxWithHeadlineMaterial.Style = ValleLia.Forms.Controls.ValueBoxStyle.AutoComplete;
            this.comboBoxWithHeadlineMaterial.TitleAlwaysEnabled = true;
            this.comboBoxWithHeadlineMaterial.ValueType = ValleLia.Forms.Controls.ValueType.Number;
            this.comboBoxWithHeadlineMaterial.SelectedIndexChanged += new System.EventHandler(this.ComboBoxWithHeadlineMaterial_SelectedIndexChanged);
            // 
            // checkBoxInsulation
            // 
            resources.ApplyResources(this.checkBoxInsulation, "checkBoxInsulation");
            this.checkBoxInsulation.Name = "checkBoxInsulation";
            this.checkBoxInsulation.UseVisualStyleBackColor = true;
            this.checkBoxInsulation.CheckedChanged += new System.EventHandler(this.checkBoxInsulation_CheckedChanged);
            // 
            // comboBoxInsulationType
            // 
            resources.ApplyResources(this.comboBoxInsulationType, "comboBoxInsulationType");
            this.comboBoxInsulationType.Name = "comboBoxInsulationType";
            this.comboBoxInsulationType.Style = ValleLia.Forms.Controls.ValueBoxStyle.AutoComplete;
            // 
            // comboBoxWithHeadlineBoxHeight
            // 
            resources.ApplyResources(this.comboBoxWithHeadlineBoxHeight, "comboBoxWithHeadlineBoxHeight");
            this.comboBoxWithHeadlineBoxHeight.Name = "comboBoxWithHeadlineBoxHeight";
            this.comboBoxWithHeadlineBoxHeight.Style = ValleLia.Forms.Controls.ValueBoxStyle.Text;
            this.comboBoxWithHeadlineBoxHeight.TitleAlwaysEnabled = true;
            this.comboBoxWithHeadlineBoxHeight.ValueType = ValleLia.Forms.Controls.ValueType.Number;
            // 
            // comboBoxWidth
            // 
            resources.ApplyResources(this.comboBoxWidth, "comboBoxWidth");
            this.comboBoxWidth.Name = "comboBoxWidth";
            this.comboBoxWidth.Style = ValleLia.Forms.Controls.ValueBoxStyle.Text;
            this.comboBoxWidth.TitleAlwaysEnabled = true;
            this.comboBoxWidth.ValueType = ValleLia.Forms.Controls.ValueType.Number;
            this.comboBoxWidth.ValueChanged += new System.EventHandler(this.ComboBoxWidth_ValueChanged);
            // 
            // comboBoxInsulationThickness
            // 
            resources.ApplyResources(this.comboBoxInsulationThickness, "comboBoxInsulationThickness");
            this.comboBoxInsulationThickness.Name = "comboBoxInsulationThickness";
            this.comboBoxInsulationThickness.Style = ValleLia.Forms.Controls.ValueBoxStyle.Text;
            this.comboBoxInsulationThickness.ValueType = ValleLia.Forms.Controls.ValueType.Number;
            // 
            // comboBoxDepth
            // 
            resources.ApplyResources(this.comboBoxDepth, "comboBoxDepth");
            this.comboBoxDepth.Name = "comboBoxDepth";
            this.comboBoxDepth.Style = ValleLia.Forms.Controls.ValueBoxStyle.Text;
            this.comboBoxDepth.TitleAlwaysEnabled = true;
            this.comboBoxDepth.ValueType = ValleLia.Forms.Controls.ValueType.Number;
            // 
            // comboBoxHeight
            // 
            resources.ApplyResources(this.comboBoxHeight, "comboBoxHeight");
            this.comboBoxHeight.Name = "comboBoxHeight";
            this.comboBoxHeight.Style = ValleLia.Forms.Controls.ValueBoxStyle.Text;
            this.comboBoxHeight.TitleAlwaysEnabled = true;
            this.comboBoxHeight.ValueType = ValleLia.Forms.Controls.ValueType.Number;
            this.comboBoxHeight.ValueChanged += new System.EventHandler(this.ComboBoxHeight_ValueChanged);
            // 
            // groupBox4
            // 
            resources.ApplyResources(this.groupBox4, "groupBox4");
            this.groupBox4.Controls.Add(this.labelSurfaceArea);
            this.groupBox4.Controls.Add(this.label);
            this.groupBox4.Controls.Add(this.valueBoxApertureRatio);
            this.groupBox4.Controls.Add(this.checkBoxAirVolume);
            this.groupBox4.Controls.Add(this.valueBoxAirVolume);
            this.groupBox4.Name = "groupBox4";
            this.groupBox4.TabStop = false;
            // 
            // labelSurfaceArea
            // 
            resources.ApplyResources(this.labelSurfaceArea, "labelSurfaceArea");
            this.labelSurfaceArea.Name = "labelSurfaceArea";
            // 
            // label
            // 
            resources.ApplyResources(this.label, "label");
            this.label.Name = "label";
            // 
            // valueBoxApertureRatio
            // 
            resources.ApplyResources(this.valueBoxApertureRatio, "valueBoxApertureRatio");
            this.valueBoxApertureRatio.Name = "valueBoxApertureRatio";
            this.valueBoxApertureRatio.ValueType = ValleLia.Forms.Controls.ValueType.Number;
            this.valueBoxApertureRatio.ValueChanged += new System.EventHandler(this.ValueBoxApertureRatio_ValueChanged);
            // 
            // checkBoxAirVolume
            // 
            resources.ApplyResources(this.checkBoxAirVolume, "checkBoxAirVolume");
            this.checkBoxAirVolume.Name = "checkBoxAirVolume";
            this.checkBoxAirVolume.UseVisualStyleBackColor = true;
            this.checkBoxAirVolume.CheckedChanged += new System.EventHandler(this.CheckBoxAirVolume_CheckedChanged);
            // 
            // valueBoxAirVolume
            // 
            resources.ApplyResources(this.valueBoxAirVolume, "valueBoxAirVolume");
            this.valueBoxAirVolume.Name = "valueBoxAirVolume";
            this.valueBoxAirVolume.ValueType = ValleLia.Forms.Controls.ValueType.Number;
            this.valueBoxAirVolume.ValueChanged += new System.EventHandler(this.ValueBoxAirVolume_ValueChanged);
            // 
            // DuctCtrlSmoke
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.Controls.Add(this.groupBox4);
            this.Controls.Add(this.labelBox);
            this.Controls.Add(this.groupBox3);
            this.Controls.Add(this.checkBoxBox);
            this.Controls.Add(this.groupBox1);
            this.Controls.Add(this.groupBox2);
            this.Controls.Add(this.listBox1);
            this.Name = "DuctCtrlSmoke";
            this.groupBox3.ResumeLayout(false);
            this.groupBox1.ResumeLayout(false);
            this.groupBox1.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).EndInit();
            this.groupBox2.ResumeLayout(false);
            this.groupBox4.ResumeLayout(false);
            this.ResumeLayout(false);

        }

        #endregion
    }
}
