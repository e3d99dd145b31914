namespace ValleLia.Entities.Facility
{
    public partial class OptionSingleLinePanel :
        System.Windows.Forms.UserControl, ValleLia.Forms.ILocalSettingsPanel,
        ValleLia.Forms.IMoveFocusByEnterKey
    {
        /// <summary>
        /// Layout, text and sizes come from resources; edits belong in the designer.
        /// </summary>
        private void InitializeComponent()
        {
            var resources = new System.ComponentModel.ComponentResourceManager(typeof(ValleLia.Entities.Facility.OptionSingleLinePanel));
            this.tabPage3 = new System.Windows.Forms.TabPage();
            this.checkBoxSilentElbowPaperDisplay = new System.Windows.Forms.CheckBox();
            this.label30 = new System.Windows.Forms.Label();
            this.labelValveRatio60 = new System.Windows.Forms.Label();
            this.label32 = new System.Windows.Forms.Label();
            this.comboBoxWithUnitSizeV60 = new ValleLia.Forms.Controls.ComboBoxWithUnit();
            this.hatchingWidthValueBox = new ValleLia.Forms.Controls.ValueBox();
            this.hatchingForT16DuctSingleLineCheckBox = new System.Windows.Forms.CheckBox();
            this.pictureBox2 = new System.Windows.Forms.PictureBox();
            this.checkBoxVAVCAVPaperDisplay = new System.Windows.Forms.CheckBox();
            this.checkBoxCanvasDisplay = new System.Windows.Forms.CheckBox();
            this.buttonLayerLineWidth = new System.Windows.Forms.Button();
            this.checkBoxValveLayerLineWidth = new System.Windows.Forms.CheckBox();
            this.labelValveRatio601 = new System.Windows.Forms.Label();
            this.labelValveRatio600 = new System.Windows.Forms.Label();
            this.labelValveRatio500 = new System.Windows.Forms.Label();
            this.labelValveRatio400 = new System.Windows.Forms.Label();
            this.labelValveRatio300 = new System.Windows.Forms.Label();
            this.labelValveRatio200 = new System.Windows.Forms.Label();
            this.labelValveRatio100 = new System.Windows.Forms.Label();
            this.labelValveRatio50 = new System.Windows.Forms.Label();
            this.labelValveRatio30 = new System.Windows.Forms.Label();
            this.labelValveRatio20 = new System.Windows.Forms.Label();
            this.labelValveRatio10 = new System.Windows.Forms.Label();
            this.label45 = new System.Windows.Forms.Label();
            this.comboBoxWithUnitSizeV600 = new ValleLia.Forms.Controls.ComboBoxWithUnit();
            this.label44 = new System.Windows.Forms.Label();
            this.comboBoxWithUnitSizeV500 = new ValleLia.Forms.Controls.ComboBoxWithUnit();
            this.label43 = new System.Windows.Forms.Label();
            this.comboBoxWithUnitSizeV400 = new ValleLia.Forms.Controls.ComboBoxWithUnit();
            this.label42 = new System.Windows.Forms.Label();
            this.comboBoxWithUnitSizeV300 = new ValleLia.Forms.Controls.ComboBoxWithUnit();
            this.checkBoxValveSolidLine = new System.Windows.Forms.CheckBox();
            this.pictureBoxValve = new System.Windows.Forms.PictureBox();
            this.buttonSetting2 = new System.Windows.Forms.Button();
            this.label1 = new System.Windows.Forms.Label();
            this.label3 = new System.Windows.Forms.Label();
            this.label4 = new System.Windows.Forms.Label();
            this.label5 = new System.Windows.Forms.Label();
            this.label6 = new System.Windows.Forms.Label();
            this.label7 = new System.Windows.Forms.Label();
            this.label8 = new System.Windows.Forms.Label();
            this.label18 = new System.Windows.Forms.Label();
            this.comboBoxWithUnitSizeV601 = new ValleLia.Forms.Controls.ComboBoxWithUnit();
            this.comboBoxWithUnitSizeV200 = new ValleLia.Forms.Controls.ComboBoxWithUnit();
            this.comboBoxWithUnitSizeV100 = new ValleLia.Forms.Controls.ComboBoxWithUnit();
            this.comboBoxWithUnitSizeV50 = new ValleLia.Forms.Controls.ComboBoxWithUnit();
            this.comboBoxWithUnitSizeV30 = new ValleLia.Forms.Controls.ComboBoxWithUnit();
            this.comboBoxWithUnitSizeV20 = new ValleLia.Forms.Controls.ComboBoxWithUnit();
            this.comboBoxWithUnitSizeV10 = new ValleLia.Forms.Controls.ComboBoxWithUnit();
            this.tabPage4 = new System.Windows.Forms.TabPage();
            this.checkBoxFlexUpDnMarkDisplay = new System.Windows.Forms.CheckBox();
            this.imageComboBoxHopper = new ValleLia.Forms.Controls.ImageComboBox();
            this.label51 = new System.Windows.Forms.Label();
            this.checkBoxJointScaleFlag = new System.Windows.Forms.CheckBox();
            this.comboBoxWithHeadlineValveScale = new ValleLia.Forms.Controls.ComboBoxWithHeadline();
            this.checkBoxValveScaleFlag = new System.Windows.Forms.CheckBox();
            this.label50 = new System.Windows.Forms.Label();
            this.comboBoxWithHeadlineBeardScale = new ValleLia.Forms.Controls.ComboBoxWithHeadline();
            this.pictureBox5 = new System.Windows.Forms.PictureBox();
            this.checkBoxFlangeDisplay = new System.Windows.Forms.CheckBox();
            this.checkBoxSocketDisplay = new System.Windows.Forms.CheckBox();
            this.imageComboBox1 = new ValleLia.Forms.Controls.ImageComboBox();
            this.label19 = new System.Windows.Forms.Label();
            this.pictureBox3 = new System.Windows.Forms.PictureBox();
            this.tabPage2 = new System.Windows.Forms.TabPage();
            this.labelJointRatio60 = new System.Windows.Forms.Label();
            this.label31 = new System.Windows.Forms.Label();
            this.comboBoxWithUnitSize60 = new ValleLia.Forms.Controls.ComboBoxWithUnit();
            this.pictureBoxM3 = new System.Windows.Forms.PictureBox();
            this.pictureBoxM2 = new System.Windows.Forms.PictureBox();
            this.pictureBoxM1 = new System.Windows.Forms.PictureBox();
            this.labelJointRatio601 = new System.Windows.Forms.Label();
            this.labelJointRatio600 = new System.Windows.Forms.Label();
            this.labelJointRatio500 = new System.Windows.Forms.Label();
            this.labelJointRatio400 = new System.Windows.Forms.Label();
            this.labelJointRatio300 = new System.Windows.Forms.Label();
            this.labelJointRatio200 = new System.Windows.Forms.Label();
            this.labelJointRatio100 = new System.Windows.Forms.Label();
            this.labelJointRatio50 = new System.Windows.Forms.Label();
            this.labelJointRatio30 = new System.Windows.Forms.Label();
            this.labelJointRatio20 = new System.Windows.Forms.Label();
            this.labelJointRatio10 = new System.Windows.Forms.Label();
            this.label49 = new System.Windows.Forms.Label();
            this.comboBoxWithUnitSize600 = new ValleLia.Forms.Controls.ComboBoxWithUnit();
            this.label48 = new System.Windows.Forms.Label();
            this.comboBoxWithUnitSize500 = new ValleLia.Forms.Controls.ComboBoxWithUnit();
            this.label47 = new System.Windows.Forms.Label();
            this.comboBoxWithUnitSize400 = new ValleLia.Forms.Controls.ComboBoxWithUnit();
            this.label46 = new System.Windows.Forms.Label();
            this.comboBoxWithUnitSize300 = new ValleLia.Forms.Controls.ComboBoxWithUnit();
            this.label29 = new System.Windows.Forms.Label();
            this.label28 = new System.Windows.Forms.Label();
            this.label27 = new System.Windows.Forms.Label();
            this.label26 = new System.Windows.Forms.Label();
            this.checkBoxJointSolidLine = new System.Windows.Forms.CheckBox();
            this.radioButton3 = new System.Windows.Forms.RadioButton();
            this.radioButton2 = new System.Windows.Forms.RadioButton();
            this.label21 = new System.Windows.Forms.Label();
            this.radioButton1 = new System.Windows.Forms.RadioButton();
            this.pictureBoxM0 = new System.Windows.Forms.PictureBox();
            this.label20 = new System.Windows.Forms.Label();
            this.pictureBoxJoint = new System.Windows.Forms.PictureBox();
            this.buttonSetting = new System.Windows.Forms.Button();
            this.buttonWidth = new System.Windows.Forms.Button();
            this.label17 = new System.Windows.Forms.Label();
            this.pictureBox1 = new System.Windows.Forms.PictureBox();
            this.label16 = new System.Windows.Forms.Label();
            this.label15 = new System.Windows.Forms.Label();
            this.label14 = new System.Windows.Forms.Label();
            this.label13 = new System.Windows.Forms.Label();
            this.label12 = new System.Windows.Forms.Label();
            this.label11 = new System.Windows.Forms.Label();
            this.label10 = new System.Windows.Forms.Label();
            this.label9 = new System.Windows.Forms.Label();
            this.comboBoxWithHeadlineBeard = new ValleLia.Forms.Controls.ComboBoxWithHeadline();
            this.comboBoxWithUnitSize601 = new ValleLia.Forms.Controls.ComboBoxWithUnit();
            this.comboBoxWithUnitSize200 = new ValleLia.Forms.Controls.ComboBoxWithUnit();
            this.comboBoxWithUnitSize100 = new ValleLia.Forms.Controls.ComboBoxWithUnit();
            this.comboBoxWithUnitSize50 = new ValleLia.Forms.Controls.ComboBoxWithUnit();
            this.comboBoxWithUnitSize30 = new ValleLia.Forms.Controls.ComboBoxWithUnit();
            this.comboBoxWithUnitSize20 = new ValleLia.Forms.Controls.ComboBoxWithUnit();
            this.comboBoxWithUnitSize10 = new ValleLia.Forms.Controls.ComboBoxWithUnit();
            this.tabPage1 = new System.Windows.Forms.TabPage();
            this.label25 = new System.Windows.Forms.Label();
            this.label24 = new System.Windows.Forms.Label();
            this.imageComboBoxDuctHideMark = new ValleLia.Forms.Controls.ImageComboBox();
            this.imageComboBoxPipeHideMark = new ValleLia.Forms.Controls.ImageComboBox();
            this.label23 = new System.Windows.Forms.Label();
            this.pictureBox4 = new System.Windows.Forms.PictureBox();
            this.comboBoxWithHeadlineRatio = new ValleLia.Forms.Controls.ComboBoxWithHeadline();
            this.button1 = new System.Windows.Forms.Button();
            this.label2 = new System.Windows.Forms.Label();
            this.comboBoxFont = new ValleLia.Forms.Controls.FontComboBox();
            this.textBoxWithHeadlineMinimum = new ValleLia.Forms.Controls.TextBoxWithHeadline();
            this.textBoxWithHeadlineDistance = new ValleLia.Forms.Controls.TextBoxWithHeadline();
            this.tabControlMain = new System.Windows.Forms.TabControl();
            this.tabPage6 = new System.Windows.Forms.TabPage();
            this.labelVPRatio60 = new System.Windows.Forms.Label();
            this.label33 = new System.Windows.Forms.Label();
            this.comboBoxWithUnitSizeVP60 = new ValleLia.Forms.Controls.ComboBoxWithUnit();
            this.panelVerticalDuct = new System.Windows.Forms.Panel();
            this.comboBoxWithUnitSizeVDW60 = new ValleLia.Forms.Controls.ComboBoxWithUnit();
            this.comboBoxWithUnitSizeVDH60 = new ValleLia.Forms.Controls.ComboBoxWithUnit();
            this.labelDCross60 = new System.Windows.Forms.Label();
            this.labelVDW = new System.Windows.Forms.Label();
            this.comboBoxWithUnitSizeVDW10 = new ValleLia.Forms.Controls.ComboBoxWithUnit();
            this.comboBoxWithUnitSizeVDH600 = new ValleLia.Forms.Controls.ComboBoxWithUnit();
            this.comboBoxWithUnitSizeVDW20 = new ValleLia.Forms.Controls.ComboBoxWithUnit();
            this.comboBoxWithUnitSizeVDH500 = new ValleLia.Forms.Controls.ComboBoxWithUnit();
            this.comboBoxWithUnitSizeVDW30 = new ValleLia.Forms.Controls.ComboBoxWithUnit();
            this.comboBoxWithUnitSizeVDH400 = new ValleLia.Forms.Controls.ComboBoxWithUnit();
            this.comboBoxWithUnitSizeVDW50 = new ValleLia.Forms.Controls.ComboBoxWithUnit();
            this.comboBoxWithUnitSizeVDH300 = new ValleLia.Forms.Controls.ComboBoxWithUnit();
            this.comboBoxWithUnitSizeVDW100 = new ValleLia.Forms.Controls.ComboBoxWithUnit();
            this.labelVDH = new System.Windows.Forms.Label();
            this.comboBoxWithUnitSizeVDW200 = new ValleLia.Forms.Controls.ComboBoxWithUnit();
            this.comboBoxWithUnitSizeVDH601 = new ValleLia.Forms.Controls.ComboBoxWithUnit();
            this.comboBoxWithUnitSizeVDW601 = new ValleLia.Forms.Controls.ComboBoxWithUnit();
            this.comboBoxWithUnitSizeVDH200 = new ValleLia.Forms.Controls.ComboBoxWithUnit();
            this.comboBoxWithUnitSizeVDW300 = new ValleLia.Forms.Controls.ComboBoxWithUnit();
            this.comboBoxWithUnitSizeVDH100 = new ValleLia.Forms.Controls.ComboBoxWithUnit();
            this.comboBoxWithUnitSizeVDW400 = new ValleLia.Forms.Controls.ComboBoxWithUnit();
            this.comboBoxWithUnitSizeVDH50 = new ValleLia.Forms.Controls.ComboBoxWithUnit();
            this.comboBoxWithUnitSizeVDW500 = new ValleLia.Forms.Controls.ComboBoxWithUnit();
            this.comboBoxWithUnitSizeVDH30 = new ValleLia.Forms.Controls.ComboBoxWithUnit();
            this.comboBoxWithUnitSizeVDW600 = new ValleLia.Forms.Controls.ComboBoxWithUnit();
            this.comboBoxWithUnitSizeVDH20 = new ValleLia.Forms.Controls.ComboBoxWithUnit();
            this.labelDCross10 = new System.Windows.Forms.Label();
            this.comboBoxWithUnitSizeVDH10 = new ValleLia.Forms.Controls.ComboBoxWithUnit();
            this.labelDCross20 = new System.Windows.Forms.Label();
            this.labelDCross601 = new System.Windows.Forms.Label();
            this.labelDCross30 = new System.Windows.Forms.Label();
            this.labelDCross600 = new System.Windows.Forms.Label();
            this.labelDCross50 = new System.Windows.Forms.Label();
            this.labelDCross500 = new System.Windows.Forms.Label();
            this.labelDCross100 = new System.Windows.Forms.Label();
            this.labelDCross400 = new System.Windows.Forms.Label();
            this.labelDCross200 = new System.Windows.Forms.Label();
            this.labelDCross300 = new System.Windows.Forms.Label();
            this.buttonSettingVertical = new System.Windows.Forms.Button();
            this.labelVPRatio601 = new System.Windows.Forms.Label();
            this.labelVPRatio600 = new System.Windows.Forms.Label();
            this.labelVPRatio500 = new System.Windows.Forms.Label();
            this.labelVPRatio400 = new System.Windows.Forms.Label();
            this.labelVPRatio300 = new System.Windows.Forms.Label();
            this.labelVPRatio200 = new System.Windows.Forms.Label();
            this.labelVPRatio100 = new System.Windows.Forms.Label();
            this.labelVPRatio50 = new System.Windows.Forms.Label();
            this.labelVPRatio30 = new System.Windows.Forms.Label();
            this.labelVPRatio20 = new System.Windows.Forms.Label();
            this.labelVPRatio10 = new System.Windows.Forms.Label();
            this.label63 = new System.Windows.Forms.Label();
            this.comboBoxWithUnitSizeVP600 = new ValleLia.Forms.Controls.ComboBoxWithUnit();
            this.label64 = new System.Windows.Forms.Label();
            this.comboBoxWithUnitSizeVP500 = new ValleLia.Forms.Controls.ComboBoxWithUnit();
            this.label65 = new System.Windows.Forms.Label();
            this.comboBoxWithUnitSizeVP400 = new ValleLia.Forms.Controls.ComboBoxWithUnit();
            this.label66 = new System.Windows.Forms.Label();
            this.comboBoxWithUnitSizeVP300 = new ValleLia.Forms.Controls.ComboBoxWithUnit();
            this.label67 = new System.Windows.Forms.Label();
            this.label68 = new System.Windows.Forms.Label();
            this.label69 = new System.Windows.Forms.Label();
            this.label70 = new System.Windows.Forms.Label();
            this.label71 = new System.Windows.Forms.Label();
            this.label72 = new System.Windows.Forms.Label();
            this.label73 = new System.Windows.Forms.Label();
            this.label74 = new System.Windows.Forms.Label();
            this.comboBoxWithUnitSizeVP601 = new ValleLia.Forms.Controls.ComboBoxWithUnit();
            this.comboBoxWithUnitSizeVP200 = new ValleLia.Forms.Controls.ComboBoxWithUnit();
            this.comboBoxWithUnitSizeVP100 = new ValleLia.Forms.Controls.ComboBoxWithUnit();
            this.comboBoxWithUnitSizeVP50 = new ValleLia.Forms.Controls.ComboBoxWithUnit();
            this.comboBoxWithUnitSizeVP30 = new ValleLia.Forms.Controls.ComboBoxWithUnit();
            this.comboBoxWithUnitSizeVP20 = new ValleLia.Forms.Controls.ComboBoxWithUnit();
            this.comboBoxWithUnitSizeVP10 = new ValleLia.Forms.Controls.ComboBoxWithUnit();
            this.checkBoxRectDuctPaper = new System.Windows.Forms.CheckBox();
            this.buttonWidthR = new System.Windows.Forms.Button();
            this.label22 = new System.Windows.Forms.Label();
            this.tabPage3.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox2)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBoxValve)).BeginInit();
            this.tabPage4.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox5)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox3)).BeginInit();
            this.tabPage2.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBoxM3)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBoxM2)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBoxM1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBoxM0)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBoxJoint)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).BeginInit();
            this.tabPage1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox4)).BeginInit();
            this.tabControlMain.SuspendLayout();
            this.tabPage6.SuspendLayout();
            this.panelVerticalDuct.SuspendLayout();
            this.SuspendLayout();
            // 
            // tabPage3
            // 
            resources.ApplyResources(this.tabPage3, "tabPage3");
            this.tabPage3.Controls.Add(this.checkBoxSilentElbowPaperDisplay);
            this.tabPage3.Controls.Add(this.label30);
            this.tabPage3.Controls.Add(this.labelValveRatio60);
            this.tabPage3.Controls.Add(this.label32);
            this.tabPage3.Controls.Add(this.comboBoxWithUnitSizeV60);
            this.tabPage3.Controls.Add(this.hatchingWidthValueBox);
            this.tabPage3.Controls.Add(this.hatchingForT16DuctSingleLineCheckBox);
            this.tabPage3.Controls.Add(this.pictureBox2);
            this.tabPage3.Controls.Add(this.checkBoxVAVCAVPaperDisplay);
            this.tabPage3.Controls.Add(this.checkBoxCanvasDisplay);
            this.tabPage3.Controls.Add(this.buttonLayerLineWidth);
            this.tabPage3.Controls.Add(this.checkBoxValveLayerLineWidth);
            this.tabPage3.Controls.Add(this.labelValveRatio601);
            this.tabPage3.Controls.Add(this.labelValveRatio600);
            this.tabPage3.Controls.Add(this.labelValveRatio500);
            this.tabPage3.Controls.Add(this.labelValveRatio400);
            this.tabPage3.Controls.Add(this.labelValveRatio300);
            this.tabPage3.Controls.Add(this.labelValveRatio200);
            this.tabPage3.Controls.Add(this.labelValveRatio100);
            this.tabPage3.Controls.Add(this.labelValveRatio50);
            this.tabPage3.Controls.Add(this.labelValveRatio30);
            this.tabPage3.Controls.Add(this.labelValveRatio20);
            this.tabPage3.Controls.Add(this.labelValveRatio10);
            this.tabPage3.Controls.Add(this.label45);
            this.tabPage3.Controls.Add(this.comboBoxWithUnitSizeV600);
            this.tabPage3.Controls.Add(this.label44);
            this.tabPage3.Controls.Add(this.comboBoxWithUnitSizeV500);
            this.tabPage3.Controls.Add(this.label43);
            this.tabPage3.Controls.Add(this.comboBoxWithUnitSizeV400);
            this.tabPage3.Controls.Add(this.label42);
            this.tabPage3.Controls.Add(this.comboBoxWithUnitSizeV300);
            this.tabPage3.Controls.Add(this.checkBoxValveSolidLine);
            this.tabPage3.Controls.Add(this.pictureBoxValve);
            this.tabPage3.Controls.Add(this.buttonSetting2);
            this.tabPage3.Controls.Add(this.label1);
            this.tabPage3.Controls.Add(this.label3);
            this.tabPage3.Controls.Add(this.label4);
            this.tabPage3.Controls.Add(this.label5);
            this.tabPage3.Controls.Add(this.label6);
            this.tabPage3.Controls.Add(this.label7);
            this.tabPage3.Controls.Add(this.label8);
            this.tabPage3.Controls.Add(this.label18);
            this.tabPage3.Controls.Add(this.comboBoxWithUnitSizeV601);
            this.tabPage3.Controls.Add(this.comboBoxWithUnitSizeV200);
            this.tabPage3.Controls.Add(this.comboBoxWithUnitSizeV100);
            this.tabPage3.Controls.Add(this.comboBoxWithUnitSizeV50);
            this.tabPage3.Controls.Add(this.comboBoxWithUnitSizeV30);
            this.tabPage3.Controls.Add(this.comboBoxWithUnitSizeV20);
            this.tabPage3.Controls.Add(this.comboBoxWithUnitSizeV10);
            this.tabPage3.Name = "tabPage3";
            this.tabPage3.UseVisualStyleBackColor = true;
            // 
            // checkBoxSilentElbowPaperDisplay
            // 
            resources.ApplyResources(this.checkBoxSilentElbowPaperDisplay, "checkBoxSilentElbowPaperDisplay");
            this.checkBoxSilentElbowPaperDisplay.Name = "checkBoxSilentElbowPaperDisplay";
            this.checkBoxSilentElbowPaperDisplay.UseVisualStyleBackColor = true;
            // 
            // label30
            // 
            resources.ApplyResources(this.label30, "label30");
            this.label30.Name = "label30";
            // 
            // labelValveRatio60
            // 
            resources.ApplyResources(this.labelValveRatio60, "labelValveRatio60");
            this.labelValveRatio60.Name = "labelValveRatio60";
            // 
            // label32
            // 
            resources.ApplyResources(this.label32, "label32");
            this.label32.Name = "label32";
            // 
            // comboBoxWithUnitSizeV60
            // 
            resources.ApplyResources(this.comboBoxWithUnitSizeV60, "comboBoxWithUnitSizeV60");
            this.comboBoxWithUnitSizeV60.BoxOnly = true;
            this.comboBoxWithUnitSizeV60.MaxLength = 23;
            this.comboBoxWithUnitSizeV60.Name = "comboBoxWithUnitSizeV60";
            this.comboBoxWithUnitSizeV60.Style = ValleLia.Forms.Controls.ValueBoxStyle.DropDown;
            this.comboBoxWithUnitSizeV60.ValueType = ValleLia.Forms.Controls.ValueType.PositiveDouble;
            this.comboBoxWithUnitSizeV60.TextChanged += new System.EventHandler(this.comboBoxWithUnitSizeV60_TextChanged);
            // 
            // hatchingWidthValueBox
            // 
            resources.ApplyResources(this.hatchingWidthValueBox, "hatchingWidthValueBox");
            this.hatchingWidthValueBox.Name = "hatchingWidthValueBox";
            this.hatchingWidthValueBox.ValueType = ValleLia.Forms.Controls.ValueType.PositiveDouble;
            // 
            // hatchingForT16DuctSingleLineCheckBox
            // 
            resources.ApplyResources(this.hatchingForT16DuctSingleLineCheckBox, "hatchingForT16DuctSingleLineCheckBox");
            this.hatchingForT16DuctSingleLineCheckBox.Name = "hatchingForT16DuctSingleLineCheckBox";
            this.hatchingForT16DuctSingleLineCheckBox.UseVisualStyleBackColor = true;
            // 
            // pictureBox2
            // 
            resources.ApplyResources(this.pictureBox2, "pictureBox2");
            this.pictureBox2.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.pictureBox2.Name = "pictureBox2";
            this.pictureBox2.TabStop = false;
            // 
            // checkBoxVAVCAVPaperDisplay
            // 
            resources.ApplyResources(this.checkBoxVAVCAVPaperDisplay, "checkBoxVAVCAVPaperDisplay");
            this.checkBoxVAVCAVPaperDisplay.Name = "checkBoxVAVCAVPaperDisplay";
            this.checkBoxVAVCAVPaperDisplay.UseVisualStyleBackColor = true;
            // 
            // checkBoxCanvasDisplay
            // 
            resources.ApplyResources(this.checkBoxCanvasDisplay, "checkBoxCanvasDisplay");
            this.checkBoxCanvasDisplay.Name = "checkBoxCanvasDisplay";
            this.checkBoxCanvasDisplay.UseVisualStyleBackColor = true;
            // 
            // buttonLayerLineWidth
            // 
            resources.ApplyResources(this.buttonLayerLineWidth, "buttonLayerLineWidth");
            this.buttonLayerLineWidth.Name = "buttonLayerLineWidth";
            this.buttonLayerLineWidth.UseVisualStyleBackColor = true;
            this.buttonLayerLineWidth.Click += new System.EventHandler(this.ButtonLayerLineWidth_Click);
            // 
            // checkBoxValveLayerLineWidth
            // 
            resources.ApplyResources(this.checkBoxValveLayerLineWidth, "checkBoxValveLayerLineWidth");
            this.checkBoxValveLayerLineWidth.Name = "checkBoxValveLayerLineWidth";
            this.checkBoxValveLayerLineWidth.UseVisualStyleBackColor = true;
            this.checkBoxValveLayerLineWidth.CheckedChanged += new System.EventHandler(this.CheckBoxLayerLineWidth_CheckedChanged);
            // 
            // labelValveRatio601
            // 
            resources.ApplyResources(this.labelValveRatio601, "labelValveRatio601");
            this.labelValveRatio601.Name = "labelValveRatio601";
            // 
            // labelValveRatio600
            // 
            resources.ApplyResources(this.labelValveRatio600, "labelValveRatio600");
            this.labelValveRatio600.Name = "labelValveRatio600";
            // 
            // labelValveRatio500
            // 
            resources.ApplyResources(this.labelValveRatio500, "labelValveRatio500");
            this.labelValveRatio500.Name = "labelValveRatio500";
            // 
            // labelValveRatio400
            // 
            resources.ApplyResources(this.labelValveRatio400, "labelValveRatio400");
            this.labelValveRatio400.Name = "labelValveRatio400";
            // 
            // labelValveRatio300
            // 
            resources.ApplyResources(this.labelValveRatio300, "labelValveRatio300");
            this.labelValveRatio300.Name = "labelValveRatio300";
            // 
            // labelValveRatio200
            // 
            resources.ApplyResources(this.labelValveRatio200, "labelValveRatio200");
            this.labelValveRatio200.Name = "labelValveRatio200";
            // 
            // labelValveRatio100
            // 
            resources.ApplyResources(this.labelValveRatio100, "labelValveRatio100");
            this.labelValveRatio100.Name = "labelValveRatio100";
            // 
            // labelValveRatio50
            // 
            resources.ApplyResources(this.labelValveRatio50, "labelValveRatio50");
            this.labelValveRatio50.Name = "labelValveRatio50";
            // 
            // labelValveRatio30
            // 
            resources.ApplyResources(this.labelValveRatio30, "labelValveRatio30");
            this.labelValveRatio30.Name = "labelValveRatio30";
            // 
            // labelValveRatio20
            // 
            resources.ApplyResources(this.labelValveRatio20, "labelValveRatio20");
            this.labelValveRatio20.Name = "labelValveRatio20";
            // 
            // labelValveRatio10
            // 
            resources.ApplyResources(this.labelValveRatio10, "labelValveRatio10");
            this.labelValveRatio10.Name = "labelValveRatio10";
            // 
            // label45
            // 
            resources.ApplyResources(this.label45, "label45");
            this.label45.Name = "label45";
            // 
            // comboBoxWithUnitSizeV600
            // 
            resources.ApplyResources(this.comboBoxWithUnitSizeV600, "comboBoxWithUnitSizeV600");
            this.comboBoxWithUnitSizeV600.BoxOnly = true;
            this.comboBoxWithUnitSizeV600.MaxLength = 23;
            this.comboBoxWithUnitSizeV600.Name = "comboBoxWithUnitSizeV600";
            this.comboBoxWithUnitSizeV600.Style = ValleLia.Forms.Controls.ValueBoxStyle.DropDown;
            this.comboBoxWithUnitSizeV600.ValueType = ValleLia.Forms.Controls.ValueType.PositiveDouble;
            this.comboBoxWithUnitSizeV600.TextChanged += new System.EventHandler(this.comboBoxWithUnitSizeV600_TextChanged);
            // 
            // label44
            // 
            resources.ApplyResources(this.label44, "label44");
            this.label44.Name = "label44";
            // 
            // comboBoxWithUnitSizeV500
            // 
            resources.ApplyResources(this.comboBoxWithUnitSizeV500, "comboBoxWithUnitSizeV500");
            this.comboBoxWithUnitSizeV500.BoxOnly = true;
            this.comboBoxWithUnitSizeV500.MaxLength = 23;
            this.comboBoxWithUnitSizeV500.Name = "comboBoxWithUnitSizeV500";
            this.comboBoxWithUnitSizeV500.Style = ValleLia.Forms.Controls.ValueBoxStyle.DropDown;
            this.comboBoxWithUnitSizeV500.ValueType = ValleLia.Forms.Controls.ValueType.PositiveDouble;
            this.comboBoxWithUnitSizeV500.TextChanged += new System.EventHandler(this.comboBoxWithUnitSizeV500_TextChanged);
            // 
            // label43
            // 
            resources.ApplyResources(this.label43, "label43");
            this.label43.Name = "label43";
            // 
            // comboBoxWithUnitSizeV400
            // 
            resources.ApplyResources(this.comboBoxWithUnitSizeV400, "comboBoxWithUnitSizeV400");
            this.comboBoxWithUnitSizeV400.BoxOnly = true;
            this.comboBoxWithUnitSizeV400.MaxLength = 23;
            this.comboBoxWithUnitSizeV400.Name = "comboBoxWithUnitSizeV400";
            this.comboBoxWithUnitSizeV400.Style = ValleLia.Forms.Controls.ValueBoxStyle.DropDown;
            this.comboBoxWithUnitSizeV400.ValueType = ValleLia.Forms.Controls.ValueType.PositiveDouble;
            this.comboBoxWithUnitSizeV400.TextChanged += new System.EventHandler(this.comboBoxWithUnitSizeV400_TextChanged);
            // 
            // label42
            // 
            resources.ApplyResources(this.label42, "label42");
            this.label42.Name = "label42";
            // 
            // comboBoxWithUnitSizeV300
            // 
            resources.ApplyResources(this.comboBoxWithUnitSizeV300, "comboBoxWithUnitSizeV300");
            this.comboBoxWithUnitSizeV300.BoxOnly = true;
            this.comboBoxWithUnitSizeV300.MaxLength = 23;
            this.comboBoxWithUnitSizeV300.Name = "comboBoxWithUnitSizeV300";
            this.comboBoxWithUnitSizeV300.Style = ValleLia.Forms.Controls.ValueBoxStyle.DropDown;
            this.comboBoxWithUnitSizeV300.ValueType = ValleLia.Forms.Controls.ValueType.PositiveDouble;
            this.comboBoxWithUnitSizeV300.TextChanged += new System.EventHandler(this.comboBoxWithUnitSizeV300_TextChanged);
            // 
            // checkBoxValveSolidLine
            // 
            resources.ApplyResources(this.checkBoxValveSolidLine, "checkBoxValveSolidLine");
            this.checkBoxValveSolidLine.Name = "checkBoxValveSolidLine";
            this.checkBoxValveSolidLine.UseVisualStyleBackColor = true;
            // 
            // pictureBoxValve
            // 
            resources.ApplyResources(this.pictureBoxValve, "pictureBoxValve");
            this.pictureBoxValve.Name = "pictureBoxValve";
            this.pictureBoxValve.TabStop = false;
            // 
            // buttonSetting2
            // 
            resources.ApplyResources(this.buttonSetting2, "buttonSetting2");
            this.buttonSetting2.Name = "buttonSetting2";
            this.buttonSetting2.UseVisualStyleBackColor = true;
            this.buttonSetting2.Click += new System.EventHandler(this.buttonSetting_Click);
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
            // 
            // label3
            // 
            resources.ApplyResources(this.label3, "label3");
            this.label3.Name = "label3";
            // 
            // label4
            // 
            resources.ApplyResources(this.label4, "label4");
            this.label4.Name = "label4";
            // 
            // label5
            // 
            resources.ApplyResources(this.label5, "label5");
            this.label5.Name = "label5";
            // 
            // label6
            // 
            resources.ApplyResources(this.label6, "label6");
            this.label6.Name = "label6";
            // 
            // label7
            // 
            resources.ApplyResources(this.label7, "label7");
            this.label7.Name = "label7";
            // 
            // label8
            // 
            resources.ApplyResources(this.label8, "label8");
            this.label8.Name = "label8";
            // 
            // label18
            // 
            resources.ApplyResources(this.label18, "label18");
            this.label18.Name = "label18";
            // 
            // comboBoxWithUnitSizeV601
            // 
            resources.ApplyResources(this.comboBoxWithUnitSizeV601, "comboBoxWithUnitSizeV601");
            this.comboBoxWithUnitSizeV601.BoxOnly = true;
            this.comboBoxWithUnitSizeV601.MaxLength = 23;
            this.comboBoxWithUnitSizeV601.Name = "comboBoxWithUnitSizeV601";
            this.comboBoxWithUnitSizeV601.Style = ValleLia.Forms.Controls.ValueBoxStyle.DropDown;
            this.comboBoxWithUnitSizeV601.ValueType = ValleLia.Forms.Controls.ValueType.PositiveDouble;
            this.comboBoxWithUnitSizeV601.TextChanged += new System.EventHandler(this.comboBoxWithUnitSizeV601_TextChanged);
            // 
            // comboBoxWithUnitSizeV200
            // 
            resources.ApplyResources(this.comboBoxWithUnitSizeV200, "comboBoxWithUnitSizeV200");
            this.comboBoxWithUnitSizeV200.BoxOnly = true;
            this.comboBoxWithUnitSizeV200.MaxLength = 23;
            this.comboBoxWithUnitSizeV200.Name = "comboBoxWithUnitSizeV200";
            this.comboBoxWithUnitSizeV200.Style = ValleLia.Forms.Controls.ValueBoxStyle.DropDown;
            this.comboBoxWithUnitSizeV200.ValueType = ValleLia.Forms.Controls.ValueType.PositiveDouble;
            this.comboBoxWithUnitSizeV200.TextChanged += new System.EventHandler(this.comboBoxWithUnitSizeV200_TextChanged);
            // 
            // comboBoxWithUnitSizeV100
            // 
            resources.ApplyResources(this.comboBoxWithUnitSizeV100, "comboBoxWithUnitSizeV100");
            this.comboBoxWithUnitSizeV100.BoxOnly = true;
            this.comboBoxWithUnitSizeV100.MaxLength = 23;
            this.comboBoxWithUnitSizeV100.Name = "comboBoxWithUnitSizeV100";
            this.comboBoxWithUnitSizeV100.Style = ValleLia.Forms.Controls.ValueBoxStyle.DropDown;
            this.comboBoxWithUnitSizeV100.ValueType = ValleLia.Forms.Controls.ValueType.PositiveDouble;
            this.comboBoxWithUnitSizeV100.TextChanged += new System.EventHandler(this.comboBoxWithUnitSizeV100_TextChanged);
            // 
            // comboBoxWithUnitSizeV50
            // 
            resources.ApplyResources(this.comboBoxWithUnitSizeV50, "comboBoxWithUnitSizeV50");
            this.comboBoxWithUnitSizeV50.BoxOnly = true;
            this.comboBoxWithUnitSizeV50.MaxLength = 23;
            this.comboBoxWithUnitSizeV50.Name = "comboBoxWithUnitSizeV50";
            this.comboBoxWithUnitSizeV50.Style = ValleLia.Forms.Controls.ValueBoxStyle.DropDown;
            this.comboBoxWithUnitSizeV50.ValueType = ValleLia.Forms.Controls.ValueType.PositiveDouble;
            this.comboBoxWithUnitSizeV50.TextChanged += new System.EventHandler(this.comboBoxWithUnitSizeV50_TextChanged);
            // 
            // comboBoxWithUnitSizeV30
            // 
            resources.ApplyResources(this.comboBoxWithUnitSizeV30, "comboBoxWithUnitSizeV30");
            this.comboBoxWithUnitSizeV30.BoxOnly = true;
            this.comboBoxWithUnitSizeV30.MaxLength = 23;
            this.comboBoxWithUnitSizeV30.Name = "comboBoxWithUnitSizeV30";
            this.comboBoxWithUnitSizeV30.Style = ValleLia.Forms.Controls.ValueBoxStyle.DropDown;
            this.comboBoxWithUnitSizeV30.ValueType = ValleLia.Forms.Controls.ValueType.PositiveDouble;
            this.comboBoxWithUnitSizeV30.TextChanged += new System.EventHandler(this.comboBoxWithUnitSizeV30_TextChanged);
            // 
            // comboBoxWithUnitSizeV20
            // 
            resources.ApplyResources(this.comboBoxWithUnitSizeV20, "comboBoxWithUnitSizeV20");
            this.comboBoxWithUnitSizeV20.BoxOnly = true;
            this.comboBoxWithUnitSizeV20.MaxLength = 23;
            this.comboBoxWithUnitSizeV20.Name = "comboBoxWithUnitSizeV20";
            this.comboBoxWithUnitSizeV20.Style = ValleLia.Forms.Controls.ValueBoxStyle.DropDown;
            this.comboBoxWithUnitSizeV20.ValueType = ValleLia.Forms.Controls.ValueType.PositiveDouble;
            this.comboBoxWithUnitSizeV20.TextChanged += new System.EventHandler(this.comboBoxWithUnitSizeV20_TextChanged);
            // 
            // comboBoxWithUnitSizeV10
            // 
            resources.ApplyResources(this.comboBoxWithUnitSizeV10, "comboBoxWithUnitSizeV10");
            this.comboBoxWithUnitSizeV10.BoxOnly = true;
            this.comboBoxWithUnitSizeV10.MaxLength = 23;
            this.comboBoxWithUnitSizeV10.Name = "comboBoxWithUnitSizeV10";
            this.comboBoxWithUnitSizeV10.Style = ValleLia.Forms.Controls.ValueBoxStyle.DropDown;
            this.comboBoxWithUnitSizeV10.ValueType = ValleLia.Forms.Controls.ValueType.PositiveDouble;
            this.comboBoxWithUnitSizeV10.TextChanged += new System.EventHandler(this.comboBoxWithUnitSizeV10_TextChanged);
            // 
            // tabPage4
            // 
            resources.ApplyResources(this.tabPage4, "tabPage4");
            this.tabPage4.Controls.Add(this.checkBoxFlexUpDnMarkDisplay);
            this.tabPage4.Controls.Add(this.imageComboBoxHopper);
            this.tabPage4.Controls.Add(this.label51);
            this.tabPage4.Controls.Add(this.checkBoxJointScaleFlag);
            this.tabPage4.Controls.Add(this.comboBoxWithHeadlineValveScale);
            this.tabPage4.Controls.Add(this.checkBoxValveScaleFlag);
            this.tabPage4.Controls.Add(this.label50);
            this.tabPage4.Controls.Add(this.comboBoxWithHeadlineBeardScale);
            this.tabPage4.Controls.Add(this.pictureBox5);
            this.tabPage4.Controls.Add(this.checkBoxFlangeDisplay);
            this.tabPage4.Controls.Add(this.checkBoxSocketDisplay);
            this.tabPage4.Controls.Add(this.imageComboBox1);
            this.tabPage4.Controls.Add(this.label19);
            this.tabPage4.Controls.Add(this.pictureBox3);
            this.tabPage4.Name = "tabPage4";
            this.tabPage4.UseVisualStyleBackColor = true;
            // 
            // checkBoxFlexUpDnMarkDisplay
            // 
            resources.ApplyResources(this.checkBoxFlexUpDnMarkDisplay, "checkBoxFlexUpDnMarkDisplay");
            this.checkBoxFlexUpDnMarkDisplay.Name = "checkBoxFlexUpDnMarkDisplay";
            this.checkBoxFlexUpDnMarkDisplay.UseVisualStyleBackColor = true;
            // 
            // imageComboBoxHopper
            // 
            resources.ApplyResources(this.imageComboBoxHopper, "imageComboBoxHopper");
            this.imageComboBoxHopper.BoxOnly = true;
            this.imageComboBoxHopper.ImageList = null;
            this.imageComboBoxHopper.ItemHeight = 18;
            this.imageComboBoxHopper.Name = "imageComboBoxHopper";
            this.imageComboBoxHopper.Style = ValleLia.Forms.Controls.ValueBoxStyle.DropDownList;
            // 
            // label51
            // 
            resources.ApplyResources(this.label51, "label51");
            this.label51.Name = "label51";
            // 
            // checkBoxJointScaleFlag
            // 
            resources.ApplyResources(this.checkBoxJointScaleFlag, "checkBoxJointScaleFlag");
            this.checkBoxJointScaleFlag.Name = "checkBoxJointScaleFlag";
            this.checkBoxJointScaleFlag.UseVisualStyleBackColor = true;
            // 
            // comboBoxWithHeadlineValveScale
            // 
            resources.ApplyResources(this.comboBoxWithHeadlineValveScale, "comboBoxWithHeadlineValveScale");
            this.comboBoxWithHeadlineValveScale.MaxLength = 23;
            this.comboBoxWithHeadlineValveScale.Name = "comboBoxWithHeadlineValveScale";
            this.comboBoxWithHeadlineValveScale.Style = ValleLia.Forms.Controls.ValueBoxStyle.DropDownList;
            this.comboBoxWithHeadlineValveScale.ValueType = ValleLia.Forms.Controls.ValueType.PositiveDouble;
            // 
            // checkBoxValveScaleFlag
            // 
            resources.ApplyResources(this.checkBoxValveScaleFlag, "checkBoxValveScaleFlag");
            this.checkBoxValveScaleFlag.Name = "checkBoxValveScaleFlag";
            this.checkBoxValveScaleFlag.UseVisualStyleBackColor = true;
            this.checkBoxValveScaleFlag.CheckedChanged += new System.EventHandler(this.checkBoxValveScaleFlag_CheckedChanged);
            // 
            // label50
            // 
            resources.ApplyResources(this.label50, "label50");
            this.label50.Name = "label50";
            // 
            // comboBoxWithHeadlineBeardScale
            // 
            resources.ApplyResources(this.comboBoxWithHeadlineBeardScale, "comboBoxWithHeadlineBeardScale");
            this.comboBoxWithHeadlineBeardScale.MaxLength = 23;
            this.comboBoxWithHeadlineBeardScale.Name = "comboBoxWithHeadlineBeardScale";
            this.comboBoxWithHeadlineBeardScale.Style = ValleLia.Forms.Controls.ValueBoxStyle.DropDownList;
            this.comboBoxWithHeadlineBeardScale.ValueType = ValleLia.Forms.Controls.ValueType.PositiveDouble;
            // 
            // pictureBox5
            // 
            resources.ApplyResources(this.pictureBox5, "pictureBox5");
            this.pictureBox5.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.pictureBox5.Name = "pictureBox5";
            this.pictureBox5.TabStop = false;
            // 
            // checkBoxFlangeDisplay
            // 
            resources.ApplyResources(this.checkBoxFlangeDisplay, "checkBoxFlangeDisplay");
            this.checkBoxFlangeDisplay.Name = "checkBoxFlangeDisplay";
            this.checkBoxFlangeDisplay.UseVisualStyleBackColor = true;
            // 
            // checkBoxSocketDisplay
            // 
            resources.ApplyResources(this.checkBoxSocketDisplay, "checkBoxSocketDisplay");
            this.checkBoxSocketDisplay.Name = "checkBoxSocketDisplay";
            this.checkBoxSocketDisplay.UseVisualStyleBackColor = true;
            // 
            // imageComboBox1
            // 
            resources.ApplyResources(this.imageComboBox1, "imageComboBox1");
            this.imageComboBox1.BoxOnly = true;
            this.imageComboBox1.ImageList = null;
            this.imageComboBox1.ItemHeight = 18;
            this.imageComboBox1.Name = "imageComboBox1";
            this.imageComboBox1.Style = ValleLia.Forms.Controls.ValueBoxStyle.DropDownList;
            // 
            // label19
            // 
            resources.ApplyResources(this.label19, "label19");
            this.label19.Name = "label19";
            // 
            // pictureBox3
            // 
            resources.ApplyResources(this.pictureBox3, "pictureBox3");
            this.pictureBox3.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.pictureBox3.Name = "pictureBox3";
            this.pictureBox3.TabStop = false;
            // 
            // tabPage2
            // 
            resources.ApplyResources(this.tabPage2, "tabPage2");
            this.tabPage2.Controls.Add(this.labelJointRatio60);
            this.tabPage2.Controls.Add(this.label31);
            this.tabPage2.Controls.Add(this.comboBoxWithUnitSize60);
            this.tabPage2.Controls.Add(this.pictureBoxM3);
            this.tabPage2.Controls.Add(this.pictureBoxM2);
            this.tabPage2.Controls.Add(this.pictureBoxM1);
            this.tabPage2.Controls.Add(this.labelJointRatio601);
            this.tabPage2.Controls.Add(this.labelJointRatio600);
            this.tabPage2.Controls.Add(this.labelJointRatio500);
            this.tabPage2.Controls.Add(this.labelJointRatio400);
            this.tabPage2.Controls.Add(this.labelJointRatio300);
            this.tabPage2.Controls.Add(this.labelJointRatio200);
            this.tabPage2.Controls.Add(this.labelJointRatio100);
            this.tabPage2.Controls.Add(this.labelJointRatio50);
            this.tabPage2.Controls.Add(this.labelJointRatio30);
            this.tabPage2.Controls.Add(this.labelJointRatio20);
            this.tabPage2.Controls.Add(this.labelJointRatio10);
            this.tabPage2.Controls.Add(this.label49);
            this.tabPage2.Controls.Add(this.comboBoxWithUnitSize600);
            this.tabPage2.Controls.Add(this.label48);
            this.tabPage2.Controls.Add(this.comboBoxWithUnitSize500);
            this.tabPage2.Controls.Add(this.label47);
            this.tabPage2.Controls.Add(this.comboBoxWithUnitSize400);
            this.tabPage2.Controls.Add(this.label46);
            this.tabPage2.Controls.Add(this.comboBoxWithUnitSize300);
            this.tabPage2.Controls.Add(this.label29);
            this.tabPage2.Controls.Add(this.label28);
            this.tabPage2.Controls.Add(this.label27);
            this.tabPage2.Controls.Add(this.label26);
            this.tabPage2.Controls.Add(this.checkBoxJointSolidLine);
            this.tabPage2.Controls.Add(this.radioButton3);
            this.tabPage2.Controls.Add(this.radioButton2);
            this.tabPage2.Controls.Add(this.label21);
            this.tabPage2.Controls.Add(this.radioButton1);
            this.tabPage2.Controls.Add(this.pictureBoxM0);
            this.tabPage2.Controls.Add(this.label20);
            this.tabPage2.Controls.Add(this.pictureBoxJoint);
            this.tabPage2.Controls.Add(this.buttonSetting);
            this.tabPage2.Controls.Add(this.buttonWidth);
            this.tabPage2.Controls.Add(this.label17);
            this.tabPage2.Controls.Add(this.pictureBox1);
            this.tabPage2.Controls.Add(this.label16);
            this.tabPage2.Controls.Add(this.label15);
            this.tabPage2.Controls.Add(this.label14);
            this.tabPage2.Controls.Add(this.label13);
            this.tabPage2.Controls.Add(this.label12);
            this.tabPage2.Controls.Add(this.label11);
            this.tabPage2.Controls.Add(this.label10);
            this.tabPage2.Controls.Add(this.label9);
            this.tabPage2.Controls.Add(this.comboBoxWithHeadlineBeard);
            this.tabPage2.Controls.Add(this.comboBoxWithUnitSize601);
            this.tabPage2.Controls.Add(this.comboBoxWithUnitSize200);
            this.tabPage2.Controls.Add(this.comboBoxWithUnitSize100);
            this.tabPage2.Controls.Add(this.comboBoxWithUnitSize50);
            this.tabPage2.Controls.Add(this.comboBoxWithUnitSize30);
            this.tabPage2.Controls.Add(this.comboBoxWithUnitSize20);
            this.tabPage2.Controls.Add(this.comboBoxWithUnitSize10);
            this.tabPage2.Name = "tabPage2";
            this.tabPage2.UseVisualStyleBackColor = true;
            // 
            // labelJointRatio60
            // 
            resources.ApplyResources(this.labelJointRatio60, "labelJointRatio60");
            this.labelJointRatio60.Name = "labelJointRatio60";
            // 
            // label31
            // 
            resources.ApplyResources(this.label31, "label31");
            this.label31.Name = "label31";
            // 
            // comboBoxWithUnitSize60
            // 
            resources.ApplyResources(this.comboBoxWithUnitSize60, "comboBoxWithUnitSize60");
            this.comboBoxWithUnitSize60.BoxOnly = true;
            this.comboBoxWithUnitSize60.MaxLength = 23;
            this.comboBoxWithUnitSize60.Name = "comboBoxWithUnitSize60";
            this.comboBoxWithUnitSize60.Style = ValleLia.Forms.Controls.ValueBoxStyle.DropDown;
            this.comboBoxWithUnitSize60.ValueType = ValleLia.Forms.Controls.ValueType.PositiveDouble;
            this.comboBoxWithUnitSize60.TextChanged += new System.EventHandler(this.comboBoxWithUnitSize60_TextChanged);
            // 
            // pictureBoxM3
            // 
            resources.ApplyResources(this.pictureBoxM3, "pictureBoxM3");
            this.pictureBoxM3.Name = "pictureBoxM3";
            this.pictureBoxM3.TabStop = false;
            // 
            // pictureBoxM2
            // 
            resources.ApplyResources(this.pictureBoxM2, "pictureBoxM2");
            this.pictureBoxM2.Name = "pictureBoxM2";
            this.pictureBoxM2.TabStop = false;
            // 
            // pictureBoxM1
            // 
            resources.ApplyResources(this.pictureBoxM1, "pictureBoxM1");
            this.pictureBoxM1.Name = "pictureBoxM1";
            this.pictureBoxM1.TabStop = false;
            // 
            // labelJointRatio601
            // 
            resources.ApplyResources(this.labelJointRatio601, "labelJointRatio601");
            this.labelJointRatio601.Name = "labelJointRatio601";
            // 
            // labelJointRatio600
            // 
            resources.ApplyResources(this.labelJointRatio600, "labelJointRatio600");
            this.labelJointRatio600.Name = "labelJointRatio600";
            // 
            // labelJointRatio500
            // 
            resources.ApplyResources(this.labelJointRatio500, "labelJointRatio500");
            this.labelJointRatio500.Name = "labelJointRatio500";
            // 
            // labelJointRatio400
            // 
            resources.ApplyResources(this.labelJointRatio400, "labelJointRatio400");
            this.labelJointRatio400.Name = "labelJointRatio400";
            // 
            // labelJointRatio300
            // 
            resources.ApplyResources(this.labelJointRatio300, "labelJointRatio300");
            this.labelJointRatio300.Name = "labelJointRatio300";
            // 
            // labelJointRatio200
            // 
            resources.ApplyResources(this.labelJointRatio200, "labelJointRatio200");
            this.labelJointRatio200.Name = "labelJointRatio200";
            // 
            // labelJointRatio100
            // 
            resources.ApplyResources(this.labelJointRatio100, "labelJointRatio100");
            this.labelJointRatio100.Name = "labelJointRatio100";
            // 
            // labelJointRatio50
            // 
            resources.ApplyResources(this.labelJointRatio50, "labelJointRatio50");
            this.labelJointRatio50.Name = "labelJointRatio50";
            // 
            // labelJointRatio30
            // 
            resources.ApplyResources(this.labelJointRatio30, "labelJointRatio30");
            this.labelJointRatio30.Name = "labelJointRatio30";
            // 
            // labelJointRatio20
            // 
            resources.ApplyResources(this.labelJointRatio20, "labelJointRatio20");
            this.labelJointRatio20.Name = "labelJointRatio20";
            // 
            // labelJointRatio10
            // 
            resources.ApplyResources(this.labelJointRatio10, "labelJointRatio10");
            this.labelJointRatio10.Name = "labelJointRatio10";
            // 
            // label49
            // 
            resources.ApplyResources(this.label49, "label49");
            this.label49.Name = "label49";
            // 
            // comboBoxWithUnitSize600
            // 
            resources.ApplyResources(this.comboBoxWithUnitSize600, "comboBoxWithUnitSize600");
            this.comboBoxWithUnitSize600.BoxOnly = true;
            this.comboBoxWithUnitSize600.MaxLength = 23;
            this.comboBoxWithUnitSize600.Name = "comboBoxWithUnitSize600";
            this.comboBoxWithUnitSize600.Style = ValleLia.Forms.Controls.ValueBoxStyle.DropDown;
            this.comboBoxWithUnitSize600.ValueType = ValleLia.Forms.Controls.ValueType.PositiveDouble;
            this.comboBoxWithUnitSize600.TextChanged += new System.EventHandler(this.comboBoxWithUnitSize600_TextChanged);
            // 
            // label48
            // 
            resources.ApplyResources(this.label48, "label48");
            this.label48.Name = "label48";
            // 
            // comboBoxWithUnitSize500
            // 
            resources.ApplyResources(this.comboBoxWithUnitSize500, "comboBoxWithUnitSize500");
            this.comboBoxWithUnitSize500.BoxOnly = true;
            this.comboBoxWithUnitSize500.MaxLength = 23;
            this.comboBoxWithUnitSize500.Name = "comboBoxWithUnitSize500";
            this.comboBoxWithUnitSize500.Style = ValleLia.Forms.Controls.ValueBoxStyle.DropDown;
            this.comboBoxWithUnitSize500.ValueType = ValleLia.Forms.Controls.ValueType.PositiveDouble;
            this.comboBoxWithUnitSize500.TextChanged += new System.EventHandler(this.comboBoxWithUnitSize500_TextChanged);
            // 
            // label47
            // 
            resources.ApplyResources(this.label47, "label47");
            this.label47.Name = "label47";
            // 
            // comboBoxWithUnitSize400
            // 
            resources.ApplyResources(this.comboBoxWithUnitSize400, "comboBoxWithUnitSize400");
            this.comboBoxWithUnitSize400.BoxOnly = true;
            this.comboBoxWithUnitSize400.MaxLength = 23;
            this.comboBoxWithUnitSize400.Name = "comboBoxWithUnitSize400";
            this.comboBoxWithUnitSize400.Style = ValleLia.Forms.Controls.ValueBoxStyle.DropDown;
            this.comboBoxWithUnitSize400.ValueType = ValleLia.Forms.Controls.ValueType.PositiveDouble;
            this.comboBoxWithUnitSize400.TextChanged += new System.EventHandler(this.comboBoxWithUnitSize400_TextChanged);
            // 
            // label46
            // 
            resources.ApplyResources(this.label46, "label46");
            this.label46.Name = "label46";
            // 
            // comboBoxWithUnitSize300
            // 
            resources.ApplyResources(this.comboBoxWithUnitSize300, "comboBoxWithUnitSize300");
            this.comboBoxWithUnitSize300.BoxOnly = true;
            this.comboBoxWithUnitSize300.MaxLength = 23;
            this.comboBoxWithUnitSize300.Name = "comboBoxWithUnitSize300";
            this.comboBoxWithUnitSize300.Style = ValleLia.Forms.Controls.ValueBoxStyle.DropDown;
            this.comboBoxWithUnitSize300.ValueType = ValleLia.Forms.Controls.ValueType.PositiveDouble;
            this.comboBoxWithUnitSize300.TextChanged += new System.EventHandler(this.comboBoxWithUnitSize300_TextChanged);
            // 
            // label29
            // 
            resources.ApplyResources(this.label29, "label29");
            this.label29.Name = "label29";
            // 
            // label28
            // 
            resources.ApplyResources(this.label28, "label28");
            this.label28.Name = "label28";
            // 
            // label27
            // 
            resources.ApplyResources(this.label27, "label27");
            this.label27.Name = "label27";
            // 
            // label26
            // 
            resources.ApplyResources(this.label26, "label26");
            this.label26.Name = "label26";
            // 
            // checkBoxJointSolidLine
            // 
            resources.ApplyResources(this.checkBoxJointSolidLine, "checkBoxJointSolidLine");
            this.checkBoxJointSolidLine.Name = "checkBoxJointSolidLine";
            this.checkBoxJointSolidLine.UseVisualStyleBackColor = true;
            // 
            // radioButton3
            // 
            resources.ApplyResources(this.radioButton3, "radioButton3");
            this.radioButton3.Name = "radioButton3";
            this.radioButton3.TabStop = true;
            this.radioButton3.UseVisualStyleBackColor = true;
            // 
            // radioButton2
            // 
            resources.ApplyResources(this.radioButton2, "radioButton2");
            this.radioButton2.Name = "radioButton2";
            this.radioButton2.TabStop = true;
            this.radioButton2.UseVisualStyleBackColor = true;
            // 
            // label21
            // 
            resources.ApplyResources(this.label21, "label21");
            this.label21.Name = "label21";
            // 
            // radioButton1
            // 
            resources.ApplyResources(this.radioButton1, "radioButton1");
            this.radioButton1.Name = "radioButton1";
            this.radioButton1.TabStop = true;
            this.radioButton1.UseVisualStyleBackColor = true;
            // 
            // pictureBoxM0
            // 
            resources.ApplyResources(this.pictureBoxM0, "pictureBoxM0");
            this.pictureBoxM0.Name = "pictureBoxM0";
            this.pictureBoxM0.TabStop = false;
            // 
            // label20
            // 
            resources.ApplyResources(this.label20, "label20");
            this.label20.Name = "label20";
            // 
            // pictureBoxJoint
            // 
            resources.ApplyResources(this.pictureBoxJoint, "pictureBoxJoint");
            this.pictureBoxJoint.Name = "pictureBoxJoint";
            this.pictureBoxJoint.TabStop = false;
            // 
            // buttonSetting
            // 
            resources.ApplyResources(this.buttonSetting, "buttonSetting");
            this.buttonSetting.Name = "buttonSetting";
            this.buttonSetting.UseVisualStyleBackColor = true;
            this.buttonSetting.Click += new System.EventHandler(this.buttonSetting_Click);
            // 
            // buttonWidth
            // 
            resources.ApplyResources(this.buttonWidth, "buttonWidth");
            this.buttonWidth.Name = "buttonWidth";
            this.buttonWidth.UseVisualStyleBackColor = true;
            this.buttonWidth.Click += new System.EventHandler(this.buttonWidth_Click);
            // 
            // label17
            // 
            resources.ApplyResources(this.label17, "label17");
            this.label17.Name = "label17";
            // 
            // pictureBox1
            // 
            resources.ApplyResources(this.pictureBox1, "pictureBox1");
            this.pictureBox1.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.pictureBox1.Name = "pictureBox1";
            this.pictureBox1.TabStop = false;
            // 
            // label16
            // 
            resources.ApplyResources(this.label16, "label16");
            this.label16.Name = "label16";
            // 
            // label15
            // 
            resources.ApplyResources(this.label15, "label15");
            this.label15.Name = "label15";
            // 
            // label14
            // 
            resources.ApplyResources(this.label14, "label14");
            this.label14.Name = "label14";
            // 
            // label13
            // 
            resources.ApplyResources(this.label13, "label13");
            this.label13.Name = "label13";
            // 
            // label12
            // 
            resources.ApplyResources(this.label12, "label12");
            this.label12.Name = "label12";
            // 
            // label11
            // 
            resources.ApplyResources(this.label11, "label11");
            this.label11.Name = "label11";
            // 
            // label10
            // 
            resources.ApplyResources(this.label10, "label10");
            this.label10.Name = "label10";
            // 
            // label9
            // 
            resources.ApplyResources(this.label9, "label9");
            this.label9.Name = "label9";
            // 
            // comboBoxWithHeadlineBeard
            // 
            resources.ApplyResources(this.comboBoxWithHeadlineBeard, "comboBoxWithHeadlineBeard");
            this.comboBoxWithHeadlineBeard.MaxLength = 32766;
            this.comboBoxWithHeadlineBeard.Name = "comboBoxWithHeadlineBeard";
            this.comboBoxWithHeadlineBeard.Style = ValleLia.Forms.Controls.ValueBoxStyle.DropDownList;
            this.comboBoxWithHeadlineBeard.DropDown += new System.EventHandler(this.comboBoxWithHeadlineBeard_DropDown);
            // 
            // comboBoxWithUnitSize601
            // 
            resources.ApplyResources(this.comboBoxWithUnitSize601, "comboBoxWithUnitSize601");
            this.comboBoxWithUnitSize601.BoxOnly = true;
            this.comboBoxWithUnitSize601.MaxLength = 23;
            this.comboBoxWithUnitSize601.Name = "comboBoxWithUnitSize601";
            this.comboBoxWithUnitSize601.Style = ValleLia.Forms.Controls.ValueBoxStyle.DropDown;
            this.comboBoxWithUnitSize601.ValueType = ValleLia.Forms.Controls.ValueType.PositiveDouble;
            this.comboBoxWithUnitSize601.TextChanged += new System.EventHandler(this.comboBoxWithUnitSize601_TextChanged);
            // 
            // comboBoxWithUnitSize200
            // 
            resources.ApplyResources(this.comboBoxWithUnitSize200, "comboBoxWithUnitSize200");
            this.comboBoxWithUnitSize200.BoxOnly = true;
            this.comboBoxWithUnitSize200.MaxLength = 23;
            this.comboBoxWithUnitSize200.Name = "comboBoxWithUnitSize200";
            this.comboBoxWithUnitSize200.Style = ValleLia.Forms.Controls.ValueBoxStyle.DropDown;
            this.comboBoxWithUnitSize200.ValueType = ValleLia.Forms.Controls.ValueType.PositiveDouble;
            this.comboBoxWithUnitSize200.TextChanged += new System.EventHandler(this.comboBoxWithUnitSize200_TextChanged);
            // 
            // comboBoxWithUnitSize100
            // 
            resources.ApplyResources(this.comboBoxWithUnitSize100, "comboBoxWithUnitSize100");
            this.comboBoxWithUnitSize100.BoxOnly = true;
            this.comboBoxWithUnitSize100.MaxLength = 23;
            this.comboBoxWithUnitSize100.Name = "comboBoxWithUnitSize100";
            this.comboBoxWithUnitSize100.Style = ValleLia.Forms.Controls.ValueBoxStyle.DropDown;
            this.comboBoxWithUnitSize100.ValueType = ValleLia.Forms.Controls.ValueType.PositiveDouble;
            this.comboBoxWithUnitSize100.TextChanged += new System.EventHandler(this.comboBoxWithUnitSize100_TextChanged);
            // 
            // comboBoxWithUnitSize50
            // 
            resources.ApplyResources(this.comboBoxWithUnitSize50, "comboBoxWithUnitSize50");
            this.comboBoxWithUnitSize50.BoxOnly = true;
            this.comboBoxWithUnitSize50.MaxLength = 23;
            this.comboBoxWithUnitSize50.Name = "comboBoxWithUnitSize50";
            this.comboBoxWithUnitSize50.Style = ValleLia.Forms.Controls.ValueBoxStyle.DropDown;
            this.comboBoxWithUnitSize50.ValueType = ValleLia.Forms.Controls.ValueType.PositiveDouble;
            this.comboBoxWithUnitSize50.TextChanged += new System.EventHandler(this.comboBoxWithUnitSize50_TextChanged);
            // 
            // comboBoxWithUnitSize30
            // 
            resources.ApplyResources(this.comboBoxWithUnitSize30, "comboBoxWithUnitSize30");
            this.comboBoxWithUnitSize30.BoxOnly = true;
            this.comboBoxWithUnitSize30.MaxLength = 23;
            this.comboBoxWithUnitSize30.Name = "comboBoxWithUnitSize30";
            this.comboBoxWithUnitSize30.Style = ValleLia.Forms.Controls.ValueBoxStyle.DropDown;
            this.comboBoxWithUnitSize30.ValueType = ValleLia.Forms.Controls.ValueType.PositiveDouble;
            this.comboBoxWithUnitSize30.TextChanged += new System.EventHandler(this.comboBoxWithUnitSize30_TextChanged);
            // 
            // comboBoxWithUnitSize20
            // 
            resources.ApplyResources(this.comboBoxWithUnitSize20, "comboBoxWithUnitSize20");
            this.comboBoxWithUnitSize20.BoxOnly = true;
            this.comboBoxWithUnitSize20.MaxLength = 23;
            this.comboBoxWithUnitSize20.Name = "comboBoxWithUnitSize20";
            this.comboBoxWithUnitSize20.Style = ValleLia.Forms.Controls.ValueBoxStyle.DropDown;
            this.comboBoxWithUnitSize20.ValueType = ValleLia.Forms.Controls.ValueType.PositiveDouble;
            this.comboBoxWithUnitSize20.TextChanged += new System.EventHandler(this.comboBoxWithUnitSize20_TextChanged);
            // 
            // comboBoxWithUnitSize10
            // 
            resources.ApplyResources(this.comboBoxWithUnitSize10, "comboBoxWithUnitSize10");
            this.comboBoxWithUnitSize10.BoxOnly = true;
            this.comboBoxWithUnitSize10.MaxLength = 23;
            this.comboBoxWithUnitSize10.Name = "comboBoxWithUnitSize10";
            this.comboBoxWithUnitSize10.Style = ValleLia.Forms.Controls.ValueBoxStyle.DropDown;
            this.comboBoxWithUnitSize10.ValueType = ValleLia.Forms.Controls.ValueType.PositiveDouble;
            this.comboBoxWithUnitSize10.TextChanged += new System.EventHandler(this.comboBoxWithUnitSize10_TextChanged);
            // 
            // tabPage1
            // 
            resources.ApplyResources(this.tabPage1, "tabPage1");
            this.tabPage1.Controls.Add(this.label25);
            this.tabPage1.Controls.Add(this.label24);
            this.tabPage1.Controls.Add(this.imageComboBoxDuctHideMark);
            this.tabPage1.Controls.Add(this.imageComboBoxPipeHideMark);
            this.tabPage1.Controls.Add(this.label23);
            this.tabPage1.Controls.Add(this.pictureBox4);
            this.tabPage1.Controls.Add(this.comboBoxWithHeadlineRatio);
            this.tabPage1.Controls.Add(this.button1);
            this.tabPage1.Controls.Add(this.label2);
            this.tabPage1.Controls.Add(this.comboBoxFont);
            this.tabPage1.Controls.Add(this.textBoxWithHeadlineMinimum);
            this.tabPage1.Controls.Add(this.textBoxWithHeadlineDistance);
            this.tabPage1.Name = "tabPage1";
            this.tabPage1.UseVisualStyleBackColor = true;
            // 
            // label25
            // 
            resources.ApplyResources(this.label25, "label25");
            this.label25.Name = "label25";
            // 
            // label24
            // 
            resources.ApplyResources(this.label24, "label24");
            this.label24.Name = "label24";
            // 
            // imageComboBoxDuctHideMark
            // 
            resources.ApplyResources(this.imageComboBoxDuctHideMark, "imageComboBoxDuctHideMark");
            this.imageComboBoxDuctHideMark.BoxOnly = true;
            this.imageComboBoxDuctHideMark.ImageList = null;
            this.imageComboBoxDuctHideMark.ItemHeight = 18;
            this.imageComboBoxDuctHideMark.Name = "imageComboBoxDuctHideMark";
            this.imageComboBoxDuctHideMark.Style = ValleLia.Forms.Controls.ValueBoxStyle.DropDownList;
            // 
            // imageComboBoxPipeHideMark
            // 
            resources.ApplyResources(this.imageComboBoxPipeHideMark, "imageComboBoxPipeHideMark");
            this.imageComboBoxPipeHideMark.BoxOnly = true;
            this.imageComboBoxPipeHideMark.ImageList = null;
            this.imageComboBoxPipeHideMark.ItemHeight = 18;
            this.imageComboBoxPipeHideMark.Name = "imageComboBoxPipeHideMark";
            this.imageComboBoxPipeHideMark.Style = ValleLia.Forms.Controls.ValueBoxStyle.DropDownList;
            // 
            // label23
            // 
            resources.ApplyResources(this.label23, "label23");
            this.label23.Name = "label23";
            // 
            // pictureBox4
            // 
            resources.ApplyResources(this.pictureBox4, "pictureBox4");
            this.pictureBox4.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.pictureBox4.Name = "pictureBox4";
            this.pictureBox4.TabStop = false;
            // 
            // comboBoxWithHeadlineRatio
            // 
            resources.ApplyResources(this.comboBoxWithHeadlineRatio, "comboBoxWithHeadlineRatio");
            this.comboBoxWithHeadlineRatio.MaxLength = 23;
            this.comboBoxWithHeadlineRatio.Name = "comboBoxWithHeadlineRatio";
            this.comboBoxWithHeadlineRatio.Style = ValleLia.Forms.Controls.ValueBoxStyle.DropDown;
            this.comboBoxWithHeadlineRatio.ValueType = ValleLia.Forms.Controls.ValueType.PositiveDouble;
            // 
            // button1
            // 
            resources.ApplyResources(this.button1, "button1");
            this.button1.Name = "button1";
            this.button1.UseVisualStyleBackColor = true;
            this.button1.Click += new System.EventHandler(this.button1_Click);
            // 
            // label2
            // 
            resources.ApplyResources(this.label2, "label2");
            this.label2.Name = "label2";
            // 
            // comboBoxFont
            // 
            resources.ApplyResources(this.comboBoxFont, "comboBoxFont");
            this.comboBoxFont.BoxOnly = true;
            this.comboBoxFont.Name = "comboBoxFont";
            // 
            // textBoxWithHeadlineMinimum
            // 
            resources.ApplyResources(this.textBoxWithHeadlineMinimum, "textBoxWithHeadlineMinimum");
            this.textBoxWithHeadlineMinimum.MaxLength = 23;
            this.textBoxWithHeadlineMinimum.Name = "textBoxWithHeadlineMinimum";
            this.textBoxWithHeadlineMinimum.ValueType = ValleLia.Forms.Controls.ValueType.PositiveDouble;
            // 
            // textBoxWithHeadlineDistance
            // 
            resources.ApplyResources(this.textBoxWithHeadlineDistance, "textBoxWithHeadlineDistance");
            this.textBoxWithHeadlineDistance.MaxLength = 23;
            this.textBoxWithHeadlineDistance.Name = "textBoxWithHeadlineDistance";
            this.textBoxWithHeadlineDistance.ValueType = ValleLia.Forms.Controls.ValueType.PositiveDouble;
            // 
            // tabControlMain
            // 
            resources.ApplyResources(this.tabControlMain, "tabControlMain");
            this.tabControlMain.Controls.Add(this.tabPage1);
            this.tabControlMain.Controls.Add(this.tabPage2);
            this.tabControlMain.Controls.Add(this.tabPage4);
            this.tabControlMain.Controls.Add(this.tabPage6);
            this.tabControlMain.Controls.Add(this.tabPage3);
            this.tabControlMain.Name = "tabControlMain";
            this.tabControlMain.SelectedIndex = 0;
            // 
            // tabPage6
            // 
            resources.ApplyResources(this.tabPage6, "tabPage6");
            this.tabPage6.Controls.Add(this.labelVPRatio60);
            this.tabPage6.Controls.Add(this.label33);
            this.tabPage6.Controls.Add(this.comboBoxWithUnitSizeVP60);
            this.tabPage6.Controls.Add(this.panelVerticalDuct);
            this.tabPage6.Controls.Add(this.buttonSettingVertical);
            this.tabPage6.Controls.Add(this.labelVPRatio601);
            this.tabPage6.Controls.Add(this.labelVPRatio600);
            this.tabPage6.Controls.Add(this.labelVPRatio500);
            this.tabPage6.Controls.Add(this.labelVPRatio400);
            this.tabPage6.Controls.Add(this.labelVPRatio300);
            this.tabPage6.Controls.Add(this.labelVPRatio200);
            this.tabPage6.Controls.Add(this.labelVPRatio100);
            this.tabPage6.Controls.Add(this.labelVPRatio50);
            this.tabPage6.Controls.Add(this.labelVPRatio30);
            this.tabPage6.Controls.Add(this.labelVPRatio20);
            this.tabPage6.Controls.Add(this.labelVPRatio10);
            this.tabPage6.Controls.Add(this.label63);
            this.tabPage6.Controls.Add(this.comboBoxWithUnitSizeVP600);
            this.tabPage6.Controls.Add(this.label64);
            this.tabPage6.Controls.Add(this.comboBoxWithUnitSizeVP500);
            this.tabPage6.Controls.Add(this.label65);
            this.tabPage6.Controls.Add(this.comboBoxWithUnitSizeVP400);
            this.tabPage6.Controls.Add(this.label66);
            this.tabPage6.Controls.Add(this.comboBoxWithUnitSizeVP300);
            this.tabPage6.Controls.Add(this.label67);
            this.tabPage6.Controls.Add(this.label68);
            this.tabPage6.Controls.Add(this.label69);
            this.tabPage6.Controls.Add(this.label70);
            this.tabPage6.Controls.Add(this.label71);
            this.tabPage6.Controls.Add(this.label72);
            this.tabPage6.Controls.Add(this.label73);
            this.tabPage6.Controls.Add(this.label74);
            this.tabPage6.Controls.Add(this.comboBoxWithUnitSizeVP601);
            this.tabPage6.Controls.Add(this.comboBoxWithUnitSizeVP200);
            this.tabPage6.Controls.Add(this.comboBoxWithUnitSizeVP100);
            this.tabPage6.Controls.Add(this.comboBoxWithUnitSizeVP50);
            this.tabPage6.Controls.Add(this.comboBoxWithUnitSizeVP30);
            this.tabPage6.Controls.Add(this.comboBoxWithUnitSizeVP20);
            this.tabPage6.Controls.Add(this.comboBoxWithUnitSizeVP10);
            this.tabPage6.Controls.Add(this.checkBoxRectDuctPaper);
            this.tabPage6.Controls.Add(this.buttonWidthR);
            this.tabPage6.Controls.Add(this.label22);
            this.tabPage6.Name = "tabPage6";
            this.tabPage6.UseVisualStyleBackColor = true;
            // 
            // labelVPRatio60
            // 
            resources.ApplyResources(this.labelVPRatio60, "labelVPRatio60");
            this.labelVPRatio60.Name = "labelVPRatio60";
            // 
            // label33
            // 
            resources.ApplyResources(this.label33, "label33");
            this.label33.Name = "label33";
            // 
            // comboBoxWithUnitSizeVP60
            // 
            resources.ApplyResources(this.comboBoxWithUnitSizeVP60, "comboBoxWithUnitSizeVP60");
            this.comboBoxWithUnitSizeVP60.BoxOnly = true;
            this.comboBoxWithUnitSizeVP60.MaxLength = 23;
            this.comboBoxWithUnitSizeVP60.Name = "comboBoxWithUnitSizeVP60";
            this.comboBoxWithUnitSizeVP60.Style = ValleLia.Forms.Controls.ValueBoxStyle.DropDown;
            this.comboBoxWithUnitSizeVP60.ValueType = ValleLia.Forms.Controls.ValueType.PositiveDouble;
            this.comboBoxWithUnitSizeVP60.TextChanged += new System.EventHandler(this.comboBoxWithUnitSizeVP60_TextChanged);
            // 
            // panelVerticalDuct
            // 
            resources.ApplyResources(this.panelVerticalDuct, "panelVerticalDuct");
            this.panelVerticalDuct.Controls.Add(this.comboBoxWithUnitSizeVDW60);
            this.panelVerticalDuct.Controls.Add(this.comboBoxWithUnitSizeVDH60);
            this.panelVerticalDuct.Controls.Add(this.labelDCross60);
            this.panelVerticalDuct.Controls.Add(this.labelVDW);
            this.panelVerticalDuct.Controls.Add(this.comboBoxWithUnitSizeVDW10);
            this.panelVerticalDuct.Controls.Add(this.comboBoxWithUnitSizeVDH600);
            this.panelVerticalDuct.Controls.Add(this.comboBoxWithUnitSizeVDW20);
            this.panelVerticalDuct.Controls.Add(this.comboBoxWithUnitSizeVDH500);
            this.panelVerticalDuct.Controls.Add(this.comboBoxWithUnitSizeVDW30);
            this.panelVerticalDuct.Controls.Add(this.comboBoxWithUnitSizeVDH400);
            this.panelVerticalDuct.Controls.Add(this.comboBoxWithUnitSizeVDW50);
            this.panelVerticalDuct.Controls.Add(this.comboBoxWithUnitSizeVDH300);
            this.panelVerticalDuct.Controls.Add(this.comboBoxWithUnitSizeVDW100);
            this.panelVerticalDuct.Controls.Add(this.labelVDH);
            this.panelVerticalDuct.Controls.Add(this.comboBoxWithUnitSizeVDW200);
            this.panelVerticalDuct.Controls.Add(this.comboBoxWithUnitSizeVDH601);
            this.panelVerticalDuct.Controls.Add(this.comboBoxWithUnitSizeVDW601);
            this.panelVerticalDuct.Controls.Add(this.comboBoxWithUnitSizeVDH200);
            this.panelVerticalDuct.Controls.Add(this.comboBoxWithUnitSizeVDW300);
            this.panelVerticalDuct.Controls.Add(this.comboBoxWithUnitSizeVDH100);
            this.panelVerticalDuct.Controls.Add(this.comboBoxWithUnitSizeVDW400);
            this.panelVerticalDuct.Controls.Add(this.comboBoxWithUnitSizeVDH50);
            this.panelVerticalDuct.Controls.Add(this.comboBoxWithUnitSizeVDW500);
            this.panelVerticalDuct.Controls.Add(this.comboBoxWithUnitSizeVDH30);
            this.panelVerticalDuct.Controls.Add(this.comboBoxWithUnitSizeVDW600);
            this.panelVerticalDuct.Controls.Add(this.comboBoxWithUnitSizeVDH20);
            this.panelVerticalDuct.Controls.Add(this.labelDCross10);
            this.panelVerticalDuct.Controls.Add(this.comboBoxWithUnitSizeVDH10);
            this.panelVerticalDuct.Controls.Add(this.labelDCross20);
            this.panelVerticalDuct.Controls.Add(this.labelDCross601);
            this.panelVerticalDuct.Controls.Add(this.labelDCross30);
            this.panelVerticalDuct.Controls.Add(this.labelDCross600);
            this.panelVerticalDuct.Controls.Add(this.labelDCross50);
            this.panelVerticalDuct.Controls.Add(this.labelDCross500);
            this.panelVerticalDuct.Controls.Add(this.labelDCross100);
            this.panelVerticalDuct.Controls.Add(this.labelDCross400);
            this.panelVerticalDuct.Controls.Add(this.labelDCross200);
            this.panelVerticalDuct.Controls.Add(this.labelDCross300);
            this.panelVerticalDuct.Name = "panelVerticalDuct";
            // 
            // comboBoxWithUnitSizeVDW60
            // 
            resources.ApplyResources(this.comboBoxWithUnitSizeVDW60, "comboBoxWithUnitSizeVDW60");
            this.comboBoxWithUnitSizeVDW60.BoxOnly = true;
            this.comboBoxWithUnitSizeVDW60.MaxLength = 23;
            this.comboBoxWithUnitSizeVDW60.Name = "comboBoxWithUnitSizeVDW60";
            this.comboBoxWithUnitSizeVDW60.Style = ValleLia.Forms.Controls.ValueBoxStyle.DropDown;
            this.comboBoxWithUnitSizeVDW60.ValueType = ValleLia.Forms.Controls.ValueType.PositiveDouble;
            // 
            // comboBoxWithUnitSizeVDH60
            // 
            resources.ApplyResources(this.comboBoxWithUnitSizeVDH60, "comboBoxWithUnitSizeVDH60");
            this.comboBoxWithUnitSizeVDH60.BoxOnly = true;
            this.comboBoxWithUnitSizeVDH60.MaxLength = 23;
            this.comboBoxWithUnitSizeVDH60.Name = "comboBoxWithUnitSizeVDH60";
            this.comboBoxWithUnitSizeVDH60.Style = ValleLia.Forms.Controls.ValueBoxStyle.DropDown;
            this.comboBoxWithUnitSizeVDH60.ValueType = ValleLia.Forms.Controls.ValueType.PositiveDouble;
            // 
            // labelDCross60
            // 
            resources.ApplyResources(this.labelDCross60, "labelDCross60");
            this.labelDCross60.Name = "labelDCross60";
            // 
            // labelVDW
            // 
            resources.ApplyResources(this.labelVDW, "labelVDW");
            this.labelVDW.Name = "labelVDW";
            // 
            // comboBoxWithUnitSizeVDW10
            // 
            resources.ApplyResources(this.comboBoxWithUnitSizeVDW10, "comboBoxWithUnitSizeVDW10");
            this.comboBoxWithUnitSizeVDW10.BoxOnly = true;
            this.comboBoxWithUnitSizeVDW10.MaxLength = 23;
            this.comboBoxWithUnitSizeVDW10.Name = "comboBoxWithUnitSizeVDW10";
            this.comboBoxWithUnitSizeVDW10.Style = ValleLia.Forms.Controls.ValueBoxStyle.DropDown;
            this.comboBoxWithUnitSizeVDW10.ValueType = ValleLia.Forms.Controls.ValueType.PositiveDouble;
            // 
            // comboBoxWithUnitSizeVDH600
            // 
            resources.ApplyResources(this.comboBoxWithUnitSizeVDH600, "comboBoxWithUnitSizeVDH600");
            this.comboBoxWithUnitSizeVDH600.BoxOnly = true;
            this.comboBoxWithUnitSizeVDH600.MaxLength = 23;
            this.comboBoxWithUnitSizeVDH600.Name = "comboBoxWithUnitSizeVDH600";
            this.comboBoxWithUnitSizeVDH600.Style = ValleLia.Forms.Controls.ValueBoxStyle.DropDown;
            this.comboBoxWithUnitSizeVDH600.ValueType = ValleLia.Forms.Controls.ValueType.PositiveDouble;
            // 
            // comboBoxWithUnitSizeVDW20
            // 
            resources.ApplyResources(this.comboBoxWithUnitSizeVDW20, "comboBoxWithUnitSizeVDW20");
            this.comboBoxWithUnitSizeVDW20.BoxOnly = true;
            this.comboBoxWithUnitSizeVDW20.MaxLength = 23;
            this.comboBoxWithUnitSizeVDW20.Name = "comboBoxWithUnitSizeVDW20";
            this.comboBoxWithUnitSizeVDW20.Style = ValleLia.Forms.Controls.ValueBoxStyle.DropDown;
            this.comboBoxWithUnitSizeVDW20.ValueType = ValleLia.Forms.Controls.ValueType.PositiveDouble;
            // 
            // comboBoxWithUnitSizeVDH500
            // 
            resources.ApplyResources(this.comboBoxWithUnitSizeVDH500, "comboBoxWithUnitSizeVDH500");
            this.comboBoxWithUnitSizeVDH500.BoxOnly = true;
            this.comboBoxWithUnitSizeVDH500.MaxLength = 23;
            this.comboBoxWithUnitSizeVDH500.Name = "comboBoxWithUnitSizeVDH500";
            this.comboBoxWithUnitSizeVDH500.Style = ValleLia.Forms.Controls.ValueBoxStyle.DropDown;
            this.comboBoxWithUnitSizeVDH500.ValueType = ValleLia.Forms.Controls.ValueType.PositiveDouble;
            // 
            // comboBoxWithUnitSizeVDW30
            // 
            resources.ApplyResources(this.comboBoxWithUnitSizeVDW30, "comboBoxWithUnitSizeVDW30");
            this.comboBoxWithUnitSizeVDW30.BoxOnly = true;
            this.comboBoxWithUnitSizeVDW30.MaxLength = 23;
            this.comboBoxWithUnitSizeVDW30.Name = "comboBoxWithUnitSizeVDW30";
            this.comboBoxWithUnitSizeVDW30.Style = ValleLia.Forms.Controls.ValueBoxStyle.DropDown;
            this.comboBoxWithUnitSizeVDW30.ValueType = ValleLia.Forms.Controls.ValueType.PositiveDouble;
            // 
            // comboBoxWithUnitSizeVDH400
            // 
            resources.ApplyResources(this.comboBoxWithUnitSizeVDH400, "comboBoxWithUnitSizeVDH400");
            this.comboBoxWithUnitSizeVDH400.BoxOnly = true;
            this.comboBoxWithUnitSizeVDH400.MaxLength = 23;
            this.comboBoxWithUnitSizeVDH400.Name = "comboBoxWithUnitSizeVDH400";
            this.comboBoxWithUnitSizeVDH400.Style = ValleLia.Forms.Controls.ValueBoxStyle.DropDown;
            this.comboBoxWithUnitSizeVDH400.ValueType = ValleLia.Forms.Controls.ValueType.PositiveDouble;
            // 
            // comboBoxWithUnitSizeVDW50
            // 
            resources.ApplyResources(this.comboBoxWithUnitSizeVDW50, "comboBoxWithUnitSizeVDW50");
            this.comboBoxWithUnitSizeVDW50.BoxOnly = true;
            this.comboBoxWithUnitSizeVDW50.MaxLength = 23;
            this.comboBoxWithUnitSizeVDW50.Name = "comboBoxWithUnitSizeVDW50";
            this.comboBoxWithUnitSizeVDW50.Style = ValleLia.Forms.Controls.ValueBoxStyle.DropDown;
            this.comboBoxWithUnitSizeVDW50.ValueType = ValleLia.Forms.Controls.ValueType.PositiveDouble;
            // 
            // comboBoxWithUnitSizeVDH300
            // 
            resources.ApplyResources(this.comboBoxWithUnitSizeVDH300, "comboBoxWithUnitSizeVDH300");
            this.comboBoxWithUnitSizeVDH300.BoxOnly = true;
            this.comboBoxWithUnitSizeVDH300.MaxLength = 23;
            this.comboBoxWithUnitSizeVDH300.Name = "comboBoxWithUnitSizeVDH300";
            this.comboBoxWithUnitSizeVDH300.Style = ValleLia.Forms.Controls.ValueBoxStyle.DropDown;
            this.comboBoxWithUnitSizeVDH300.ValueType = ValleLia.Forms.Controls.ValueType.PositiveDouble;
            // 
            // comboBoxWithUnitSizeVDW100
            // 
            resources.ApplyResources(this.comboBoxWithUnitSizeVDW100, "comboBoxWithUnitSizeVDW100");
            this.comboBoxWithUnitSizeVDW100.BoxOnly = true;
            this.comboBoxWithUnitSizeVDW100.MaxLength = 23;
            this.comboBoxWithUnitSizeVDW100.Name = "comboBoxWithUnitSizeVDW100";
            this.comboBoxWithUnitSizeVDW100.Style = ValleLia.Forms.Controls.ValueBoxStyle.DropDown;
            this.comboBoxWithUnitSizeVDW100.ValueType = ValleLia.Forms.Controls.ValueType.PositiveDouble;
            // 
            // labelVDH
            // 
            resources.ApplyResources(this.labelVDH, "labelVDH");
            this.labelVDH.Name = "labelVDH";
            // 
            // comboBoxWithUnitSizeVDW200
            // 
            resources.ApplyResources(this.comboBoxWithUnitSizeVDW200, "comboBoxWithUnitSizeVDW200");
            this.comboBoxWithUnitSizeVDW200.BoxOnly = true;
            this.comboBoxWithUnitSizeVDW200.MaxLength = 23;
            this.comboBoxWithUnitSizeVDW200.Name = "comboBoxWithUnitSizeVDW200";
            this.comboBoxWithUnitSizeVDW200.Style = ValleLia.Forms.Controls.ValueBoxStyle.DropDown;
            this.comboBoxWithUnitSizeVDW200.ValueType = ValleLia.Forms.Controls.ValueType.PositiveDouble;
            // 
            // comboBoxWithUnitSizeVDH601
            // 
            resources.ApplyResources(this.comboBoxWithUnitSizeVDH601, "comboBoxWithUnitSizeVDH601");
            this.comboBoxWithUnitSizeVDH601.BoxOnly = true;
            this.comboBoxWithUnitSizeVDH601.MaxLength = 23;
            this.comboBoxWithUnitSizeVDH601.Name = "comboBoxWithUnitSizeVDH601";
            this.comboBoxWithUnitSizeVDH601.Style = ValleLia.Forms.Controls.ValueBoxStyle.DropDown;
            this.comboBoxWithUnitSizeVDH601.ValueType = ValleLia.Forms.Controls.ValueType.PositiveDouble;
            // 
            // comboBoxWithUnitSizeVDW601
            // 
            resources.ApplyResources(this.comboBoxWithUnitSizeVDW601, "comboBoxWithUnitSizeVDW601");
            this.comboBoxWithUnitSizeVDW601.BoxOnly = true;
            this.comboBoxWithUnitSizeVDW601.MaxLength = 23;
            this.comboBoxWithUnitSizeVDW601.Name = "comboBoxWithUnitSizeVDW601";
            this.comboBoxWithUnitSizeVDW601.Style = ValleLia.Forms.Controls.ValueBoxStyle.DropDown;
            this.comboBoxWithUnitSizeVDW601.ValueType = ValleLia.Forms.Controls.ValueType.PositiveDouble;
            // 
            // comboBoxWithUnitSizeVDH200
            // 
            resources.ApplyResources(this.comboBoxWithUnitSizeVDH200, "comboBoxWithUnitSizeVDH200");
            this.comboBoxWithUnitSizeVDH200.BoxOnly = true;
            this.comboBoxWithUnitSizeVDH200.MaxLength = 23;
            this.comboBoxWithUnitSizeVDH200.Name = "comboBoxWithUnitSizeVDH200";
            this.comboBoxWithUnitSizeVDH200.Style = ValleLia.Forms.Controls.ValueBoxStyle.DropDown;
            this.comboBoxWithUnitSizeVDH200.ValueType = ValleLia.Forms.Controls.ValueType.PositiveDouble;
            // 
            // comboBoxWithUnitSizeVDW300
            // 
            resources.ApplyResources(this.comboBoxWithUnitSizeVDW300, "comboBoxWithUnitSizeVDW300");
            this.comboBoxWithUnitSizeVDW300.BoxOnly = true;
            this.comboBoxWithUnitSizeVDW300.MaxLength = 23;
            this.comboBoxWithUnitSizeVDW300.Name = "comboBoxWithUnitSizeVDW300";
            this.comboBoxWithUnitSizeVDW300.Style = ValleLia.Forms.Controls.ValueBoxStyle.DropDown;
            this.comboBoxWithUnitSizeVDW300.ValueType = ValleLia.Forms.Controls.ValueType.PositiveDouble;
            // 
            // comboBoxWithUnitSizeVDH100
            // 
            resources.ApplyResources(this.comboBoxWithUnitSizeVDH100, "comboBoxWithUnitSizeVDH100");
            this.comboBoxWithUnitSizeVDH100.BoxOnly = true;
            this.comboBoxWithUnitSizeVDH100.MaxLength = 23;
            this.comboBoxWithUnitSizeVDH100.Name = "comboBoxWithUnitSizeVDH100";
            this.comboBoxWithUnitSizeVDH100.Style = ValleLia.Forms.Controls.ValueBoxStyle.DropDown;
            this.comboBoxWithUnitSizeVDH100.ValueType = ValleLia.Forms.Controls.ValueType.PositiveDouble;
            // 
            // comboBoxWithUnitSizeVDW400
            // 
            resources.ApplyResources(this.comboBoxWithUnitSizeVDW400, "comboBoxWithUnitSizeVDW400");
            this.comboBoxWithUnitSizeVDW400.BoxOnly = true;
            this.comboBoxWithUnitSizeVDW400.MaxLength = 23;
            this.comboBoxWithUnitSizeVDW400.Name = "comboBoxWithUnitSizeVDW400";
            this.comboBoxWithUnitSizeVDW400.Style = ValleLia.Forms.Controls.ValueBoxStyle.DropDown;
            this.comboBoxWithUnitSizeVDW400.ValueType = ValleLia.Forms.Controls.ValueType.PositiveDouble;
            // 
            // comboBoxWithUnitSizeVDH50
            // 
            resources.ApplyResources(this.comboBoxWithUnitSizeVDH50, "comboBoxWithUnitSizeVDH50");
            this.comboBoxWithUnitSizeVDH50.BoxOnly = true;
            this.comboBoxWithUnitSizeVDH50.MaxLength = 23;
            this.comboBoxWithUnitSizeVDH50.Name = "comboBoxWithUnitSizeVDH50";
            this.comboBoxWithUnitSizeVDH50.Style = ValleLia.Forms.Controls.ValueBoxStyle.DropDown;
            this.comboBoxWithUnitSizeVDH50.ValueType = ValleLia.Forms.Controls.ValueType.PositiveDouble;
            // 
            // comboBoxWithUnitSizeVDW500
            // 
            resources.ApplyResources(this.comboBoxWithUnitSizeVDW500, "comboBoxWithUnitSizeVDW500");
            this.comboBoxWithUnitSizeVDW500.BoxOnly = true;
            this.comboBoxWithUnitSizeVDW500.MaxLength = 23;
            this.comboBoxWithUnitSizeVDW500.Name = "comboBoxWithUnitSizeVDW500";
            this.comboBoxWithUnitSizeVDW500.Style = ValleLia.Forms.Controls.ValueBoxStyle.DropDown;
            this.comboBoxWithUnitSizeVDW500.ValueType = ValleLia.Forms.Controls.ValueType.PositiveDouble;
            // 
            // comboBoxWithUnitSizeVDH30
            // 
            resources.ApplyResources(this.comboBoxWithUnitSizeVDH30, "comboBoxWithUnitSizeVDH30");
            this.comboBoxWithUnitSizeVDH30.BoxOnly = true;
            this.comboBoxWithUnitSizeVDH30.MaxLength = 23;
            this.comboBoxWithUnitSizeVDH30.Name = "comboBoxWithUnitSizeVDH30";
            this.comboBoxWithUnitSizeVDH30.Style = ValleLia.Forms.Controls.ValueBoxStyle.DropDown;
            this.comboBoxWithUnitSizeVDH30.ValueType = ValleLia.Forms.Controls.ValueType.PositiveDouble;
            // 
            // comboBoxWithUnitSizeVDW600
            // 
            resources.ApplyResources(this.comboBoxWithUnitSizeVDW600, "comboBoxWithUnitSizeVDW600");
            this.comboBoxWithUnitSizeVDW600.BoxOnly = true;
            this.comboBoxWithUnitSizeVDW600.MaxLength = 23;
            this.comboBoxWithUnitSizeVDW600.Name = "comboBoxWithUnitSizeVDW600";
            this.comboBoxWithUnitSizeVDW600.Style = ValleLia.Forms.Controls.ValueBoxStyle.DropDown;
            this.comboBoxWithUnitSizeVDW600.ValueType = ValleLia.Forms.Controls.ValueType.PositiveDouble;
            // 
            // comboBoxWithUnitSizeVDH20
            // 
            resources.ApplyResources(this.comboBoxWithUnitSizeVDH20, "comboBoxWithUnitSizeVDH20");
            this.comboBoxWithUnitSizeVDH20.BoxOnly = true;
            this.comboBoxWithUnitSizeVDH20.MaxLength = 23;
            this.comboBoxWithUnitSizeVDH20.Name = "comboBoxWithUnitSizeVDH20";
            this.comboBoxWithUnitSizeVDH20.Style = ValleLia.Forms.Controls.ValueBoxStyle.DropDown;
            this.comboBoxWithUnitSizeVDH20.ValueType = ValleLia.Forms.Controls.ValueType.PositiveDouble;
            // 
            // labelDCross10
            // 
            resources.ApplyResources(this.labelDCross10, "labelDCross10");
            this.labelDCross10.Name = "labelDCross10";
            // 
            // comboBoxWithUnitSizeVDH10
            // 
            resources.ApplyResources(this.comboBoxWithUnitSizeVDH10, "comboBoxWithUnitSizeVDH10");
            this.comboBoxWithUnitSizeVDH10.BoxOnly = true;
            this.comboBoxWithUnitSizeVDH10.MaxLength = 23;
            this.comboBoxWithUnitSizeVDH10.Name = "comboBoxWithUnitSizeVDH10";
            this.comboBoxWithUnitSizeVDH10.Style = ValleLia.Forms.Controls.ValueBoxStyle.DropDown;
            this.comboBoxWithUnitSizeVDH10.ValueType = ValleLia.Forms.Controls.ValueType.PositiveDouble;
            // 
            // labelDCross20
            // 
            resources.ApplyResources(this.labelDCross20, "labelDCross20");
            this.labelDCross20.Name = "labelDCross20";
            // 
            // labelDCross601
            // 
            resources.ApplyResources(this.labelDCross601, "labelDCross601");
            this.labelDCross601.Name = "labelDCross601";
            // 
            // labelDCross30
            // 
            resources.ApplyResources(this.labelDCross30, "labelDCross30");
            this.labelDCross30.Name = "labelDCross30";
            // 
            // labelDCross600
            // 
            resources.ApplyResources(this.labelDCross600, "labelDCross600");
            this.labelDCross600.Name = "labelDCross600";
            // 
            // labelDCross50
            // 
            resources.ApplyResources(this.labelDCross50, "labelDCross50");
            this.labelDCross50.Name = "labelDCross50";
            // 
            // labelDCross500
            // 
            resources.ApplyResources(this.labelDCross500, "labelDCross500");
            this.labelDCross500.Name = "labelDCross500";
            // 
            // labelDCross100
            // 
            resources.ApplyResources(this.labelDCross100, "labelDCross100");
            this.labelDCross100.Name = "labelDCross100";
            // 
            // labelDCross400
            // 
            resources.ApplyResources(this.labelDCross400, "labelDCross400");
            this.labelDCross400.Name = "labelDCross400";
            // 
            // labelDCross200
            // 
            resources.ApplyResources(this.labelDCross200, "labelDCross200");
            this.labelDCross200.Name = "labelDCross200";
            // 
            // labelDCross300
            // 
            resources.ApplyResources(this.labelDCross300, "labelDCross300");
            this.labelDCross300.Name = "labelDCross300";
            // 
            // buttonSettingVertical
            // 
            resources.ApplyResources(this.buttonSettingVertical, "buttonSettingVertical");
            this.buttonSettingVertical.Name = "buttonSettingVertical";
            this.buttonSettingVertical.UseVisualStyleBackColor = true;
            this.buttonSettingVertical.Click += new System.EventHandler(this.buttonSetting_Click);
            // 
            // labelVPRatio601
            // 
            resources.ApplyResources(this.labelVPRatio601, "labelVPRatio601");
            this.labelVPRatio601.Name = "labelVPRatio601";
            // 
            // labelVPRatio600
            // 
            resources.ApplyResources(this.labelVPRatio600, "labelVPRatio600");
            this.labelVPRatio600.Name = "labelVPRatio600";
            // 
            // labelVPRatio500
            // 
            resources.ApplyResources(this.labelVPRatio500, "labelVPRatio500");
            this.labelVPRatio500.Name = "labelVPRatio500";
            // 
            // labelVPRatio400
            // 
            resources.ApplyResources(this.labelVPRatio400, "labelVPRatio400");
            this.labelVPRatio400.Name = "labelVPRatio400";
            // 
            // labelVPRatio300
            // 
            resources.ApplyResources(this.labelVPRatio300, "labelVPRatio300");
            this.labelVPRatio300.Name = "labelVPRatio300";
            // 
            // labelVPRatio200
            // 
            resources.ApplyResources(this.labelVPRatio200, "labelVPRatio200");
            this.labelVPRatio200.Name = "labelVPRatio200";
            // 
            // labelVPRatio100
            // 
            resources.ApplyResources(this.labelVPRatio100, "labelVPRatio100");
            this.labelVPRatio100.Name = "labelVPRatio100";
            // 
            // labelVPRatio50
            // 
            resources.ApplyResources(this.labelVPRatio50, "labelVPRatio50");
            this.labelVPRatio50.Name = "labelVPRatio50";
            // 
            // labelVPRatio30
            // 
            resources.ApplyResources(this.labelVPRatio30, "labelVPRatio30");
            this.labelVPRatio30.Name = "labelVPRatio30";
            // 
            // labelVPRatio20
            // 
            resources.ApplyResources(this.labelVPRatio20, "labelVPRatio20");
            this.labelVPRatio20.Name = "labelVPRatio20";
            // 
            // labelVPRatio10
            // 
            resources.ApplyResources(this.labelVPRatio10, "labelVPRatio10");
            this.labelVPRatio10.Name = "labelVPRatio10";
            // 
            // label63
            // 
            resources.ApplyResources(this.label63, "label63");
            this.label63.Name = "label63";
            // 
            // comboBoxWithUnitSizeVP600
            // 
            resources.ApplyResources(this.comboBoxWithUnitSizeVP600, "comboBoxWithUnitSizeVP600");
            this.comboBoxWithUnitSizeVP600.BoxOnly = true;
            this.comboBoxWithUnitSizeVP600.MaxLength = 23;
            this.comboBoxWithUnitSizeVP600.Name = "comboBoxWithUnitSizeVP600";
            this.comboBoxWithUnitSizeVP600.Style = ValleLia.Forms.Controls.ValueBoxStyle.DropDown;
            this.comboBoxWithUnitSizeVP600.ValueType = ValleLia.Forms.Controls.ValueType.PositiveDouble;
            this.comboBoxWithUnitSizeVP600.TextChanged += new System.EventHandler(this.comboBoxWithUnitSizeVP600_TextChanged);
            // 
            // label64
            // 
            resources.ApplyResources(this.label64, "label64");
            this.label64.Name = "label64";
            // 
            // comboBoxWithUnitSizeVP500
            // 
            resources.ApplyResources(this.comboBoxWithUnitSizeVP500, "comboBoxWithUnitSizeVP500");
            this.comboBoxWithUnitSizeVP500.BoxOnly = true;
            this.comboBoxWithUnitSizeVP500.MaxLength = 23;
            this.comboBoxWithUnitSizeVP500.Name = "comboBoxWithUnitSizeVP500";
            this.comboBoxWithUnitSizeVP500.Style = ValleLia.Forms.Controls.ValueBoxStyle.DropDown;
            this.comboBoxWithUnitSizeVP500.ValueType = ValleLia.Forms.Controls.ValueType.PositiveDouble;
            this.comboBoxWithUnitSizeVP500.TextChanged += new System.EventHandler(this.comboBoxWithUnitSizeVP500_TextChanged);
            // 
            // label65
            // 
            resources.ApplyResources(this.label65, "label65");
            this.label65.Name = "label65";
            // 
            // comboBoxWithUnitSizeVP400
            // 
            resources.ApplyResources(this.comboBoxWithUnitSizeVP400, "comboBoxWithUnitSizeVP400");
            this.comboBoxWithUnitSizeVP400.BoxOnly = true;
            this.comboBoxWithUnitSizeVP400.MaxLength = 23;
            this.comboBoxWithUnitSizeVP400.Name = "comboBoxWithUnitSizeVP400";
            this.comboBoxWithUnitSizeVP400.Style = ValleLia.Forms.Controls.ValueBoxStyle.DropDown;
            this.comboBoxWithUnitSizeVP400.ValueType = ValleLia.Forms.Controls.ValueType.PositiveDouble;
            this.comboBoxWithUnitSizeVP400.TextChanged += new System.EventHandler(this.comboBoxWithUnitSizeVP400_TextChanged);
            // 
            // label66
            // 
            resources.ApplyResources(this.label66, "label66");
            this.label66.Name = "label66";
            // 
            // comboBoxWithUnitSizeVP300
            // 
            resources.ApplyResources(this.comboBoxWithUnitSizeVP300, "comboBoxWithUnitSizeVP300");
            this.comboBoxWithUnitSizeVP300.BoxOnly = true;
            this.comboBoxWithUnitSizeVP300.MaxLength = 23;
            this.comboBoxWithUnitSizeVP300.Name = "comboBoxWithUnitSizeVP300";
            this.comboBoxWithUnitSizeVP300.Style = ValleLia.Forms.Controls.ValueBoxStyle.DropDown;
            this.comboBoxWithUnitSizeVP300.ValueType = ValleLia.Forms.Controls.ValueType.PositiveDouble;
            this.comboBoxWithUnitSizeVP300.TextChanged += new System.EventHandler(this.comboBoxWithUnitSizeVP300_TextChanged);
            // 
            // label67
            // 
            resources.ApplyResources(this.label67, "label67");
            this.label67.Name = "label67";
            // 
            // label68
            // 
            resources.ApplyResources(this.label68, "label68");
            this.label68.Name = "label68";
            // 
            // label69
            // 
            resources.ApplyResources(this.label69, "label69");
            this.label69.Name = "label69";
            // 
            // label70
            // 
            resources.ApplyResources(this.label70, "label70");
            this.label70.Name = "label70";
            // 
            // label71
            // 
            resources.ApplyResources(this.label71, "label71");
            this.label71.Name = "label71";
            // 
            // label72
            // 
            resources.ApplyResources(this.label72, "label72");
            this.label72.Name = "label72";
            // 
            // label73
            // 
            resources.ApplyResources(this.label73, "label73");
            this.label73.Name = "label73";
            // 
            // label74
            // 
            resources.ApplyResources(this.label74, "label74");
            this.label74.Name = "label74";
            // 
            // comboBoxWithUnitSizeVP601
            // 
            resources.ApplyResources(this.comboBoxWithUnitSizeVP601, "comboBoxWithUnitSizeVP601");
            this.comboBoxWithUnitSizeVP601.BoxOnly = true;
            this.comboBoxWithUnitSizeVP601.MaxLength = 23;
            this.comboBoxWithUnitSizeVP601.Name = "comboBoxWithUnitSizeVP601";
            this.comboBoxWithUnitSizeVP601.Style = ValleLia.Forms.Controls.ValueBoxStyle.DropDown;
            this.comboBoxWithUnitSizeVP601.ValueType = ValleLia.Forms.Controls.ValueType.PositiveDouble;
            this.comboBoxWithUnitSizeVP601.TextChanged += new System.EventHandler(this.comboBoxWithUnitSizeVP601_TextChanged);
            // 
            // comboBoxWithUnitSizeVP200
            // 
            resources.ApplyResources(this.comboBoxWithUnitSizeVP200, "comboBoxWithUnitSizeVP200");
            this.comboBoxWithUnitSizeVP200.BoxOnly = true;
            this.comboBoxWithUnitSizeVP200.MaxLength = 23;
            this.comboBoxWithUnitSizeVP200.Name = "comboBoxWithUnitSizeVP200";
            this.comboBoxWithUnitSizeVP200.Style = ValleLia.Forms.Controls.ValueBoxStyle.DropDown;
            this.comboBoxWithUnitSizeVP200.ValueType = ValleLia.Forms.Controls.ValueType.PositiveDouble;
            this.comboBoxWithUnitSizeVP200.TextChanged += new System.EventHandler(this.comboBoxWithUnitSizeVP200_TextChanged);
            // 
            // comboBoxWithUnitSizeVP100
            // 
            resources.ApplyResources(this.comboBoxWithUnitSizeVP100, "comboBoxWithUnitSizeVP100");
            this.comboBoxWithUnitSizeVP100.BoxOnly = true;
            this.comboBoxWithUnitSizeVP100.MaxLength = 23;
            this.comboBoxWithUnitSizeVP100.Name = "comboBoxWithUnitSizeVP100";
            this.comboBoxWithUnitSizeVP100.Style = ValleLia.Forms.Controls.ValueBoxStyle.DropDown;
            this.comboBoxWithUnitSizeVP100.ValueType = ValleLia.Forms.Controls.ValueType.PositiveDouble;
            this.comboBoxWithUnitSizeVP100.TextChanged += new System.EventHandler(this.comboBoxWithUnitSizeVP100_TextChanged);
            // 
            // comboBoxWithUnitSizeVP50
            // 
            resources.ApplyResources(this.comboBoxWithUnitSizeVP50, "comboBoxWithUnitSizeVP50");
            this.comboBoxWithUnitSizeVP50.BoxOnly = true;
            this.comboBoxWithUnitSizeVP50.MaxLength = 23;
            this.comboBoxWithUnitSizeVP50.Name = "comboBoxWithUnitSizeVP50";
            this.comboBoxWithUnitSizeVP50.Style = ValleLia.Forms.Controls.ValueBoxStyle.DropDown;
            this.comboBoxWithUnitSizeVP50.ValueType = ValleLia.Forms.Controls.ValueType.PositiveDouble;
            this.comboBoxWithUnitSizeVP50.TextChanged += new System.EventHandler(this.comboBoxWithUnitSizeVP50_TextChanged);
            // 
            // comboBoxWithUnitSizeVP30
            // 
            resources.ApplyResources(this.comboBoxWithUnitSizeVP30, "comboBoxWithUnitSizeVP30");
            this.comboBoxWithUnitSizeVP30.BoxOnly = true;
            this.comboBoxWithUnitSizeVP30.MaxLength = 23;
            this.comboBoxWithUnitSizeVP30.Name = "comboBoxWithUnitSizeVP30";
            this.comboBoxWithUnitSizeVP30.Style = ValleLia.Forms.Controls.ValueBoxStyle.DropDown;
            this.comboBoxWithUnitSizeVP30.ValueType = ValleLia.Forms.Controls.ValueType.PositiveDouble;
            this.comboBoxWithUnitSizeVP30.TextChanged += new System.EventHandler(this.comboBoxWithUnitSizeVP30_TextChanged);
            // 
            // comboBoxWithUnitSizeVP20
            // 
            resources.ApplyResources(this.comboBoxWithUnitSizeVP20, "comboBoxWithUnitSizeVP20");
            this.comboBoxWithUnitSizeVP20.BoxOnly = true;
            this.comboBoxWithUnitSizeVP20.MaxLength = 23;
            this.comboBoxWithUnitSizeVP20.Name = "comboBoxWithUnitSizeVP20";
            this.comboBoxWithUnitSizeVP20.Style = ValleLia.Forms.Controls.ValueBoxStyle.DropDown;
            this.comboBoxWithUnitSizeVP20.ValueType = ValleLia.Forms.Controls.ValueType.PositiveDouble;
            this.comboBoxWithUnitSizeVP20.TextChanged += new System.EventHandler(this.comboBoxWithUnitSizeVP20_TextChanged);
            // 
            // comboBoxWithUnitSizeVP10
            // 
            resources.ApplyResources(this.comboBoxWithUnitSizeVP10, "comboBoxWithUnitSizeVP10");
            this.comboBoxWithUnitSizeVP10.BoxOnly = true;
            this.comboBoxWithUnitSizeVP10.MaxLength = 23;
            this.comboBoxWithUnitSizeVP10.Name = "comboBoxWithUnitSizeVP10";
            this.comboBoxWithUnitSizeVP10.Style = ValleLia.Forms.Controls.ValueBoxStyle.DropDown;
            this.comboBoxWithUnitSizeVP10.ValueType = ValleLia.Forms.Controls.ValueType.PositiveDouble;
            this.comboBoxWithUnitSizeVP10.TextChanged += new System.EventHandler(this.comboBoxWithUnitSizeVP10_TextChanged);
            // 
            // checkBoxRectDuctPaper
            // 
            resources.ApplyResources(this.checkBoxRectDuctPaper, "checkBoxRectDuctPaper");
            this.checkBoxRectDuctPaper.Name = "checkBoxRectDuctPaper";
            this.checkBoxRectDuctPaper.UseVisualStyleBackColor = true;
            this.checkBoxRectDuctPaper.CheckedChanged += new System.EventHandler(this.checkBoxRectDuctPaper_CheckedChanged);
            // 
            // buttonWidthR
            // 
            resources.ApplyResources(this.buttonWidthR, "buttonWidthR");
            this.buttonWidthR.Name = "buttonWidthR";
            this.buttonWidthR.UseVisualStyleBackColor = true;
            this.buttonWidthR.Click += new System.EventHandler(this.buttonWidthR_Click);
            // 
            // label22
            // 
            resources.ApplyResources(this.label22, "label22");
            this.label22.Name = "label22";
            // 
            // OptionSingleLinePanel
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.Controls.Add(this.tabControlMain);
            this.Name = "OptionSingleLinePanel";
            this.tabPage3.ResumeLayout(false);
            this.tabPage3.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox2)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBoxValve)).EndInit();
            this.tabPage4.ResumeLayout(false);
            this.tabPage4.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox5)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox3)).EndInit();
            this.tabPage2.ResumeLayout(false);
            this.tabPage2.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBoxM3)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBoxM2)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBoxM1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBoxM0)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBoxJoint)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).EndInit();
            this.tabPage1.ResumeLayout(false);
            this.tabPage1.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox4)).EndInit();
            this.tabControlMain.ResumeLayout(false);
            this.tabPage6.ResumeLayout(false);
            this.tabPage6.PerformLayout();
            this.panelVerticalDuct.ResumeLayout(false);
            this.ResumeLayout(false);

        }
    }
}
