/*
 * Sizes HVAC ducts and pipes from flow conditions and lists nearby candidate sizes in two grids,
 * one per tab. Each input change, tab switch or command-size call goes through CalcSize or
 * CalcPipeSize. These compute an ideal diameter from the calculation tables, pick neighbouring
 * standard sizes, rebuild the grid and then save the inputs to application parameters. Selecting a
 * parts category loads that category's roughness, size lists and, for pipes, the flow coefficient
 * into fields the calculations read. The initializing flag blocks all calculation until
 * construction ends, and clicking a grid row sends the selected size to the document as a command
 * string.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;

using System.Windows.Forms;

using System.Data;
using ValleLia.Drawing;
using ValleLia.Tools;
using ValleLia.Forms.Controls;
using ValleLia.Math;
using ValleLia.Databases;
using ValleLia.Entities.FacilityItems;

namespace ValleLia
{
    /// <summary>
    /// HVAC寸法計算ユーザーコントロールクラス
    /// </summary>
    public class HvacMeasurePanel : ValleLia.Drawing.HvacMeasurePanel
    {
        /// <summary>
        /// Designer-created controls. The duct tab (tabPage1) holds the air volume, loss or
        /// velocity target, roughness, pitch, aspect and fixed-size inputs above dataGridView. The
        /// pipe tab (tabPage2) holds flow, loss or velocity target, roughness, water temperature
        /// and the flow coefficient display above dataGridViewFlow.
        /// </summary>
        private System.Windows.Forms.TabControl tabControl;
        private System.Windows.Forms.TabPage tabPage1;
        private System.Windows.Forms.TabPage tabPage2;
        private ValleLia.Forms.Controls.ValueBox textBoxWithHeadlineMaxAspect;
        private ValleLia.Forms.Controls.ValueBox comboBoxWithHeadlinePitch;
        private ValleLia.Forms.Controls.FlatComboBox flatComboBoxWH;
        private ValleLia.Forms.Controls.ValueBox comboBoxWithUnitFixedSize;
        private System.Windows.Forms.Label labelArrow;
        private System.Windows.Forms.CheckBox checkBoxFixed;
        private ValleLia.Forms.Controls.DataGridView dataGridView;
        private ValleLia.Forms.Controls.FlatButton flatButtonDiagram;
        private System.Windows.Forms.GroupBox groupBox1;
        private System.Windows.Forms.Label label1;
        private ValleLia.Forms.Controls.ValueBox textBoxWithUnitVelocity;
        private ValleLia.Forms.Controls.ValueBox textBoxWithUnitLoss;
        private System.Windows.Forms.RadioButton radioButtonVelocity;
        private System.Windows.Forms.RadioButton radioButtonLoss;
        private ValleLia.Forms.Controls.ValueBox textBoxWithHeadlineRoughnessDegree;
        private ValleLia.Forms.Controls.ValueBox comboBoxWithHeadlineVolume;
        private ValleLia.Forms.Controls.ObjectTreeComboBox objectTreeComboBoxDuct;
        private System.Windows.Forms.Label labelDuctName;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.Label labelArrowPipe;
        private ValleLia.Forms.Controls.DataGridView dataGridViewFlow;
        private ValleLia.Forms.Controls.FlatButton flatButtonDiagramFlow;
        private System.Windows.Forms.GroupBox groupBox2;
        private System.Windows.Forms.Label labelValueC;
        private System.Windows.Forms.Label labelIndexC;
        private System.Windows.Forms.Label labelWater;
        private System.Windows.Forms.Label label5;
        private ValleLia.Forms.Controls.ValueBox comboBoxWithHeadlineWater;
        private ValleLia.Forms.Controls.TextBoxWithUnit textBoxWithUnitV;
        private ValleLia.Forms.Controls.ValueBox textBoxWithHeadlineRoughnessDegreePipe;
        private System.Windows.Forms.RadioButton radioButtonFlowV;
        private System.Windows.Forms.RadioButton radioButtonLossFlow;
        private ValleLia.Forms.Controls.ValueBox textBoxWithHeadlineFlowLoss;
        private ValleLia.Forms.Controls.ValueBox comboBoxWithHeadlineFlowVolume;
        private ValleLia.Forms.Controls.ObjectTreeComboBox objectTreeComboBoxPipe;
        private System.Windows.Forms.Label labelPipeName;
        private System.Windows.Forms.Label label7;
        /// <summary>
        /// Columns of dataGridViewFlow in order: nominal size, velocity text with a " m/s" suffix,
        /// and loss text with a " Pa/m" suffix; dataGridViewFlow_SortCompare and the red-cell
        /// indexes depend on this order.
        /// </summary>
        private System.Windows.Forms.DataGridViewTextBoxColumn dataGridViewTextBoxColumn1;
        private System.Windows.Forms.DataGridViewTextBoxColumn dataGridViewTextBoxColumn2;
        private System.Windows.Forms.DataGridViewTextBoxColumn dataGridViewTextBoxColumn3;
        /// <summary>
        /// Columns of dataGridView in order: width (or nominal diameter in round mode), height,
        /// aspect ratio, velocity with " m/s" and loss with " Pa/m"; indexes 3 and 4 are the cells
        /// coloured red and the ones whose suffix the sort handler strips.
        /// </summary>
        private System.Windows.Forms.DataGridViewTextBoxColumn Column1;
        private System.Windows.Forms.DataGridViewTextBoxColumn Column2;
        private System.Windows.Forms.DataGridViewTextBoxColumn Column3;
        private System.Windows.Forms.DataGridViewTextBoxColumn Column4;
        private System.Windows.Forms.DataGridViewTextBoxColumn Column5;

        /// <summary>
        /// コンポーネントコンテナ
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// 初期化中か判定する
        /// </summary>
        private bool initializing;

        /// <summary>
        /// 図面オブジェクト
        /// </summary>
        private ValleLia.Drawing.Document document;

        /// <summary>
        /// データベースオブジェクト
        /// </summary>
        private Database database;

        /// <summary>
        /// 丸ダクトモードか判定する
        /// </summary>
        private bool circleDuctMode;

        /// <summary>
        /// 丸ダクトサイズシート番号
        /// </summary>
        private int pipeDuctSizeNo;

        /// <summary>
        /// ダクトサイズ外径リスト
        /// </summary>
        private List<double> outSizies;

        /// <summary>
        /// 丸ダクトサイズ
        /// </summary>
        private double circleDuctSize;

        /// <summary>
        /// 配管サイズシート番号
        /// </summary>
        private int pipeSizeNo;

        /// <summary>
        /// 計算値配管サイズ
        /// </summary>
        private double noRevSize;

        /// <summary>
        /// 統一使用ダルシー・ワイスバッハの式
        /// </summary>
        private bool useDW;

        /// <summary>
        /// 制水計数
        /// </summary>
        private double c;


        /// <summary>
        /// 配管サイズ外径リスト
        /// </summary>
        private List<double> pipeOutSizies;

        /// <summary>
        /// 配管サイズ内径リスト
        /// </summary>
        private List<double> pipeInSizies;

        /// <summary>
        /// 指示された配管サイズ
        /// </summary>
        private double commandPipeSize;

        /// <summary>
        /// 指示されたダクトサイズ
        /// </summary>
        private double commandDuctSize1;

        /// <summary>
        /// 指示されたダクトサイズ
        /// </summary>
        private double commandDuctSize2;

        /// <summary>
        /// 絶対粗度が変更されたが判定する
        /// </summary>
        private bool roughnessDegreeSelectedChanged;

        /// <summary>
        /// 絶対粗度を保存するメソッドを有効にするか判定する
        /// </summary>
        private bool enabledSaveRoughnessDegree;

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="document">図面オブジェクト</param>
        /// <param name="database">データベースオブジェクト</param>
        public HvacMeasurePanel(ValleLia.Drawing.Document document, Database database)
            : base()
        {
            // Set only after every step below succeeds; if anything throws, the finally block
            // releases the partly built control before the exception leaves the constructor.
            bool succeeded = false;
            try
            {
                InitializeComponent();
                Application.DpiHelper.SetupDefaultFont(this);

                // Raised before any value is assigned, because setting the properties below
                // changes control text and can raise the TextChanged handlers. CalcSize and
                // CalcPipeSize do nothing while this flag is true, so no grid is built and no
                // parameter is saved from half-loaded inputs.
                initializing = true;

                // Fixed choices for the duct air volume dropdown; the box uses DropDown style, so
                // other values can still be typed.
                comboBoxWithHeadlineVolume.Items.AddRange(new object[] { 
                    100,
                    120,
                    140,
                    160,
                    180,
                    200,
                    300,
                    400,
                    500,
                    600,
                    700,
                    800,
                    900,
                    1000,
                    1200,
                    1400,
                    1600,
                    1800,
                    2000,
                    3000,
                    4000,
                    5000,
                    6000,
                    7000,
                    8000,
                    9000,
                    10000,
                    12000,
                    14000,
                    16000,
                    18000,
                    20000,
                    30000,
                    40000,
                    50000,
                    60000,
                    70000,
                    80000,
                    90000,
                    100000,
                    120000,
                    140000,
                    160000,
                    180000,
                    200000,
                    300000,
                    400000,
                    500000,
                    600000,
                    700000,
                    800000,
                    900000,
                    1000000
                });

                // The pitch list offers only these two steps. Pitch is the increment used for
                // rounding widths, stepping widths down and stepping heights in the rectangular
                // grid.
                comboBoxWithHeadlinePitch.Items.Add(25.0);
                comboBoxWithHeadlinePitch.Items.Add(50.0);

                // Fixed-size choices come from the shared Duct_WH value list.
                comboBoxWithUnitFixedSize.Items.AddRange(Application.ValueLists["Duct_WH"].ToArray());

                labelArrow.Image = Application.LargeImages["DownArrow"];

                // Fixed choices for the pipe flow dropdown, which also accepts typed values.
                comboBoxWithHeadlineFlowVolume.Items.AddRange(new object[] { 
                    3,
                    4,
                    5,
                    6,
                    7,
                    8,
                    9,
                    10,
                    20,
                    30,
                    40,
                    50,
                    60,
                    70,
                    80,
                    90,
                    100,
                    200, 
                    300,
                    400,
                    500,
                    600,
                    700,
                    800,
                    900,
                    1000,
                    2000,
                    3000,
                    4000,
                    5000,
                    6000,
                    7000,
                    8000,
                    9000,
                    10000
                });

                // The water temperature list is optional: when the value list is absent or not a
                // ValueList, the dropdown starts empty.
                ValueList valueList = Application.ValueLists["WaterTemperature"] as ValueList;
                if (valueList != null)
                    comboBoxWithHeadlineWater.Items.AddRange(valueList.GetValueArray());

                labelArrowPipe.Image = Application.LargeImages["DownArrow"];

                // The document receives size commands and holds per-document settings such as
                // saved roughness; the database supplies the parts folders behind the category
                // selections.
                this.document = document;
                this.database = database;

                // Size lists start empty and are filled by the category selection handlers; until
                // then the round-duct and pipe index searches find nothing.
                outSizies = new List<double>();

                pipeOutSizies = new List<double>();
                pipeInSizies = new List<double>();

                // Initial choice between the Darcy-Weisbach and Hazen-Williams paths. CalcPipeSize
                // and SetDataGrid_Pipe read the setting again each time, so a later settings
                // change takes effect on the next calculation.
                useDW = Application.Settings.GetBoolean("StaticSettings.Facility.Calculation.Sizing.UseDW", true);

                // Starting coefficient for the Hazen-Williams path;
                // objectTreeComboBoxPipe_SelectedChanged replaces it with the selected folder's
                // 流量係数 property.
                c = 100.0;

                // The category combos are filled while initializing is still true. If their first
                // selection raises the selection handlers, those handlers load roughness and size
                // lists, but their CalcSize and CalcPipeSize calls return at once.
                SetDuctComboBox();
                SetPipeComboBox();

                // Restores the last saved inputs, each with a default when no parameter is stored;
                // the keys are the ones SaveDuct and SavePipe write.
                PressureLossUnit = Application.Parameters.GetDouble("StaticSettings.Facility.Ductulator2Dialog.PressureLossUnit", 1.0);
                Velocity = Application.Parameters.GetDouble("StaticSettings.Facility.Ductulator2Dialog.Velocity", 6.5);
                radioButtonLoss.Checked = Application.Parameters.GetBoolean("StaticSettings.Facility.Ductulator2Dialog.PressureLossUnitChecked", true);
                // The two radio buttons are set as complements so that exactly one mode is on
                // after restoring, whatever the designer default was.
                radioButtonVelocity.Checked = (radioButtonLoss.Checked == false);
                Pitch = Application.Parameters.GetDouble("StaticSettings.Facility.Ductulator2Dialog.Pitch", 50.0);
                MaxAspect = Application.Parameters.GetDouble("StaticSettings.Facility.Ductulator2Dialog.MaxAspect", 4.0);
                PipeVolume = Application.Parameters.GetDouble("StaticSettings.Facility.FlowMeasure2Dialog.Volume", 1000.0);
                PipePressureLossUnit = Application.Parameters.GetDouble("StaticSettings.Facility.FlowMeasure2Dialog.PressureLossUnit", 1000.0);
                Temperature = Application.Parameters.GetDouble("StaticSettings.Facility.FlowMeasure2Dialog.Temperature", 20.0);
                PipeVelocity = Application.Parameters.GetDouble("StaticSettings.Facility.FlowMeasure2Dialog.Velocity", 1.2);
                radioButtonLossFlow.Checked = Application.Parameters.GetBoolean("StaticSettings.Facility.FlowMeasure2Dialog.PressureLossUnitChecked", true);
                radioButtonFlowV.Checked = (radioButtonLossFlow.Checked == false);

                // Calculation is enabled only at the end; the first real grids are built by
                // HvacMeasurePanel_Load.
                initializing = false;
                succeeded = true;
            }
            finally
            {
                // Runs only when an exception skipped the succeeded assignment; the exception
                // itself still propagates to the caller.
                if (succeeded == false)
                    base.Dispose(true);
            }
        }

        /// <summary>
        /// コントロールを初期化する
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(HvacMeasurePanel));
            this.tabControl = new System.Windows.Forms.TabControl();
            this.tabPage1 = new System.Windows.Forms.TabPage();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.labelDuctName = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            this.objectTreeComboBoxDuct = new ValleLia.Forms.Controls.ObjectTreeComboBox();
            this.label1 = new System.Windows.Forms.Label();
            this.textBoxWithUnitVelocity = new ValleLia.Forms.Controls.ValueBox();
            this.textBoxWithUnitLoss = new ValleLia.Forms.Controls.ValueBox();
            this.radioButtonVelocity = new System.Windows.Forms.RadioButton();
            this.radioButtonLoss = new System.Windows.Forms.RadioButton();
            this.textBoxWithHeadlineRoughnessDegree = new ValleLia.Forms.Controls.ValueBox();
            this.comboBoxWithHeadlineVolume = new ValleLia.Forms.Controls.ValueBox();
            this.flatButtonDiagram = new ValleLia.Forms.Controls.FlatButton();
            this.textBoxWithHeadlineMaxAspect = new ValleLia.Forms.Controls.ValueBox();
            this.comboBoxWithHeadlinePitch = new ValleLia.Forms.Controls.ValueBox();
            this.flatComboBoxWH = new ValleLia.Forms.Controls.FlatComboBox();
            this.comboBoxWithUnitFixedSize = new ValleLia.Forms.Controls.ValueBox();
            this.labelArrow = new System.Windows.Forms.Label();
            this.checkBoxFixed = new System.Windows.Forms.CheckBox();
            this.dataGridView = new ValleLia.Forms.Controls.DataGridView();
            this.Column1 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.Column2 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.Column3 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.Column4 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.Column5 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.tabPage2 = new System.Windows.Forms.TabPage();
            this.comboBoxWithHeadlineFlowVolume = new ValleLia.Forms.Controls.ValueBox();
            this.groupBox2 = new System.Windows.Forms.GroupBox();
            this.labelPipeName = new System.Windows.Forms.Label();
            this.label7 = new System.Windows.Forms.Label();
            this.objectTreeComboBoxPipe = new ValleLia.Forms.Controls.ObjectTreeComboBox();
            this.labelValueC = new System.Windows.Forms.Label();
            this.labelIndexC = new System.Windows.Forms.Label();
            this.labelWater = new System.Windows.Forms.Label();
            this.label5 = new System.Windows.Forms.Label();
            this.comboBoxWithHeadlineWater = new ValleLia.Forms.Controls.ValueBox();
            this.textBoxWithUnitV = new ValleLia.Forms.Controls.TextBoxWithUnit();
            this.textBoxWithHeadlineRoughnessDegreePipe = new ValleLia.Forms.Controls.ValueBox();
            this.radioButtonFlowV = new System.Windows.Forms.RadioButton();
            this.radioButtonLossFlow = new System.Windows.Forms.RadioButton();
            this.textBoxWithHeadlineFlowLoss = new ValleLia.Forms.Controls.ValueBox();
            this.flatButtonDiagramFlow = new ValleLia.Forms.Controls.FlatButton();
            this.labelArrowPipe = new System.Windows.Forms.Label();
            this.dataGridViewFlow = new ValleLia.Forms.Controls.DataGridView();
            this.dataGridViewTextBoxColumn1 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.dataGridViewTextBoxColumn2 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.dataGridViewTextBoxColumn3 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.tabControl.SuspendLayout();
            this.tabPage1.SuspendLayout();
            this.groupBox1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.dataGridView)).BeginInit();
            this.tabPage2.SuspendLayout();
            this.groupBox2.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.dataGridViewFlow)).BeginInit();
            this.SuspendLayout();
            // 
            // tabControl
            // 
            this.tabControl.Controls.Add(this.tabPage1);
            this.tabControl.Controls.Add(this.tabPage2);
            resources.ApplyResources(this.tabControl, "tabControl");
            this.tabControl.Name = "tabControl";
            this.tabControl.SelectedIndex = 0;
            this.tabControl.SelectedIndexChanged += new System.EventHandler(this.tabControl_SelectedIndexChanged);
            // 
            // tabPage1
            // 
            this.tabPage1.Controls.Add(this.groupBox1);
            this.tabPage1.Controls.Add(this.comboBoxWithHeadlineVolume);
            this.tabPage1.Controls.Add(this.flatButtonDiagram);
            this.tabPage1.Controls.Add(this.textBoxWithHeadlineMaxAspect);
            this.tabPage1.Controls.Add(this.comboBoxWithHeadlinePitch);
            this.tabPage1.Controls.Add(this.flatComboBoxWH);
            this.tabPage1.Controls.Add(this.comboBoxWithUnitFixedSize);
            this.tabPage1.Controls.Add(this.labelArrow);
            this.tabPage1.Controls.Add(this.checkBoxFixed);
            this.tabPage1.Controls.Add(this.dataGridView);
            resources.ApplyResources(this.tabPage1, "tabPage1");
            this.tabPage1.Name = "tabPage1";
            this.tabPage1.UseVisualStyleBackColor = true;
            // 
            // groupBox1
            // 
            resources.ApplyResources(this.groupBox1, "groupBox1");
            this.groupBox1.Controls.Add(this.labelDuctName);
            this.groupBox1.Controls.Add(this.label2);
            this.groupBox1.Controls.Add(this.objectTreeComboBoxDuct);
            this.groupBox1.Controls.Add(this.label1);
            this.groupBox1.Controls.Add(this.textBoxWithUnitVelocity);
            this.groupBox1.Controls.Add(this.textBoxWithUnitLoss);
            this.groupBox1.Controls.Add(this.radioButtonVelocity);
            this.groupBox1.Controls.Add(this.radioButtonLoss);
            this.groupBox1.Controls.Add(this.textBoxWithHeadlineRoughnessDegree);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.TabStop = false;
            // 
            // labelDuctName
            // 
            resources.ApplyResources(this.labelDuctName, "labelDuctName");
            this.labelDuctName.Name = "labelDuctName";
            // 
            // label2
            // 
            resources.ApplyResources(this.label2, "label2");
            this.label2.Name = "label2";
            // 
            // objectTreeComboBoxDuct
            // 
            resources.ApplyResources(this.objectTreeComboBoxDuct, "objectTreeComboBoxDuct");
            this.objectTreeComboBoxDuct.Name = "objectTreeComboBoxDuct";
            this.objectTreeComboBoxDuct.SelectedChanged += new System.EventHandler(this.objectTreeComboBoxDuct_SelectedChanged);
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
            // 
            // textBoxWithUnitVelocity
            // 
            resources.ApplyResources(this.textBoxWithUnitVelocity, "textBoxWithUnitVelocity");
            this.textBoxWithUnitVelocity.Name = "textBoxWithUnitVelocity";
            this.textBoxWithUnitVelocity.ValueType = ValleLia.Forms.Controls.ValueType.Double;
            this.textBoxWithUnitVelocity.TextChanged += new System.EventHandler(this.textBoxWithUnitVelocity_TextChanged);
            // 
            // textBoxWithUnitLoss
            // 
            resources.ApplyResources(this.textBoxWithUnitLoss, "textBoxWithUnitLoss");
            this.textBoxWithUnitLoss.Name = "textBoxWithUnitLoss";
            this.textBoxWithUnitLoss.ValueType = ValleLia.Forms.Controls.ValueType.Double;
            this.textBoxWithUnitLoss.TextChanged += new System.EventHandler(this.textBoxWithUnitLoss_TextChanged);
            // 
            // radioButtonVelocity
            // 
            resources.ApplyResources(this.radioButtonVelocity, "radioButtonVelocity");
            this.radioButtonVelocity.Name = "radioButtonVelocity";
            this.radioButtonVelocity.UseVisualStyleBackColor = true;
            // 
            // radioButtonLoss
            // 
            this.radioButtonLoss.Checked = true;
            resources.ApplyResources(this.radioButtonLoss, "radioButtonLoss");
            this.radioButtonLoss.Name = "radioButtonLoss";
            this.radioButtonLoss.TabStop = true;
            this.radioButtonLoss.UseVisualStyleBackColor = true;
            this.radioButtonLoss.CheckedChanged += new System.EventHandler(this.radioButtonLoss_CheckedChanged);
            // 
            // textBoxWithHeadlineRoughnessDegree
            // 
            resources.ApplyResources(this.textBoxWithHeadlineRoughnessDegree, "textBoxWithHeadlineRoughnessDegree");
            this.textBoxWithHeadlineRoughnessDegree.Name = "textBoxWithHeadlineRoughnessDegree";
            this.textBoxWithHeadlineRoughnessDegree.ValueType = ValleLia.Forms.Controls.ValueType.Double;
            this.textBoxWithHeadlineRoughnessDegree.TextChanged += new System.EventHandler(this.textBoxWithHeadlineRoughnessDegree_TextChanged);
            // 
            // comboBoxWithHeadlineVolume
            // 
            resources.ApplyResources(this.comboBoxWithHeadlineVolume, "comboBoxWithHeadlineVolume");
            this.comboBoxWithHeadlineVolume.Name = "comboBoxWithHeadlineVolume";
            this.comboBoxWithHeadlineVolume.Style = ValleLia.Forms.Controls.ValueBoxStyle.DropDown;
            this.comboBoxWithHeadlineVolume.ValueType = ValleLia.Forms.Controls.ValueType.Double;
            this.comboBoxWithHeadlineVolume.TextChanged += new System.EventHandler(this.comboBoxWithHeadlineVolume_TextChanged);
            // 
            // flatButtonDiagram
            // 
            resources.ApplyResources(this.flatButtonDiagram, "flatButtonDiagram");
            this.flatButtonDiagram.FlatStyle = false;
            this.flatButtonDiagram.Name = "flatButtonDiagram";
            this.flatButtonDiagram.TextHorizontalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.Center;
            this.flatButtonDiagram.ButtonClick += new System.EventHandler(this.flatButtonDiagram_ButtonClick);
            // 
            // textBoxWithHeadlineMaxAspect
            // 
            resources.ApplyResources(this.textBoxWithHeadlineMaxAspect, "textBoxWithHeadlineMaxAspect");
            this.textBoxWithHeadlineMaxAspect.Name = "textBoxWithHeadlineMaxAspect";
            this.textBoxWithHeadlineMaxAspect.ValueType = ValleLia.Forms.Controls.ValueType.Double;
            this.textBoxWithHeadlineMaxAspect.TextChanged += new System.EventHandler(this.textBoxWithHeadlineMaxAspect_TextChanged);
            // 
            // comboBoxWithHeadlinePitch
            // 
            resources.ApplyResources(this.comboBoxWithHeadlinePitch, "comboBoxWithHeadlinePitch");
            this.comboBoxWithHeadlinePitch.Name = "comboBoxWithHeadlinePitch";
            this.comboBoxWithHeadlinePitch.Style = ValleLia.Forms.Controls.ValueBoxStyle.DropDownList;
            this.comboBoxWithHeadlinePitch.ValueType = ValleLia.Forms.Controls.ValueType.Double;
            this.comboBoxWithHeadlinePitch.SelectedIndexChanged += new System.EventHandler(this.comboBoxWithHeadlinePitch_SelectedIndexChanged);
            // 
            // flatComboBoxWH
            // 
            resources.ApplyResources(this.flatComboBoxWH, "flatComboBoxWH");
            this.flatComboBoxWH.ItemImageKeyArray = new string[0];
            this.flatComboBoxWH.ItemWidth = 60;
            this.flatComboBoxWH.Name = "flatComboBoxWH";
            this.flatComboBoxWH.Selected = 0;
            this.flatComboBoxWH.SelectedChanged += new System.EventHandler(this.flatComboBoxWH_SelectedChanged);
            // 
            // comboBoxWithUnitFixedSize
            // 
            resources.ApplyResources(this.comboBoxWithUnitFixedSize, "comboBoxWithUnitFixedSize");
            this.comboBoxWithUnitFixedSize.Name = "comboBoxWithUnitFixedSize";
            this.comboBoxWithUnitFixedSize.Style = ValleLia.Forms.Controls.ValueBoxStyle.DropDown;
            this.comboBoxWithUnitFixedSize.ValueType = ValleLia.Forms.Controls.ValueType.Double;
            this.comboBoxWithUnitFixedSize.TextChanged += new System.EventHandler(this.comboBoxWithUnitFixedSize_TextChanged);
            // 
            // labelArrow
            // 
            resources.ApplyResources(this.labelArrow, "labelArrow");
            this.labelArrow.Name = "labelArrow";
            // 
            // checkBoxFixed
            // 
            resources.ApplyResources(this.checkBoxFixed, "checkBoxFixed");
            this.checkBoxFixed.Name = "checkBoxFixed";
            this.checkBoxFixed.UseVisualStyleBackColor = true;
            this.checkBoxFixed.CheckedChanged += new System.EventHandler(this.checkBoxFixed_CheckedChanged);
            // 
            // dataGridView
            // 
            this.dataGridView.AllowUserToAddRows = false;
            this.dataGridView.AllowUserToDeleteRows = false;
            this.dataGridView.AllowUserToResizeRows = false;
            resources.ApplyResources(this.dataGridView, "dataGridView");
            this.dataGridView.BackgroundColor = System.Drawing.SystemColors.Window;
            this.dataGridView.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.Column1,
            this.Column2,
            this.Column3,
            this.Column4,
            this.Column5});
            this.dataGridView.DisplayDisabled = false;
            this.dataGridView.MultiSelect = false;
            this.dataGridView.Name = "dataGridView";
            this.dataGridView.ReadOnly = true;
            this.dataGridView.RowHeadersVisible = false;
            this.dataGridView.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
            this.dataGridView.ShowCellErrors = false;
            this.dataGridView.ShowEditingIcon = false;
            this.dataGridView.ShowRowErrors = false;
            this.dataGridView.CellClick += new System.Windows.Forms.DataGridViewCellEventHandler(this.dataGridView_CellClick);
            this.dataGridView.SelectionChanged += new System.EventHandler(this.dataGridView_SelectionChanged);
            this.dataGridView.SortCompare += new System.Windows.Forms.DataGridViewSortCompareEventHandler(this.dataGridView_SortCompare);
            // 
            // Column1
            // 
            resources.ApplyResources(this.Column1, "Column1");
            this.Column1.Name = "Column1";
            this.Column1.ReadOnly = true;
            // 
            // Column2
            // 
            resources.ApplyResources(this.Column2, "Column2");
            this.Column2.Name = "Column2";
            this.Column2.ReadOnly = true;
            // 
            // Column3
            // 
            resources.ApplyResources(this.Column3, "Column3");
            this.Column3.Name = "Column3";
            this.Column3.ReadOnly = true;
            // 
            // Column4
            // 
            resources.ApplyResources(this.Column4, "Column4");
            this.Column4.Name = "Column4";
            this.Column4.ReadOnly = true;
            // 
            // Column5
            // 
            this.Column5.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
            resources.ApplyResources(this.Column5, "Column5");
            this.Column5.Name = "Column5";
            this.Column5.ReadOnly = true;
            // 
            // tabPage2
            // 
            this.tabPage2.Controls.Add(this.comboBoxWithHeadlineFlowVolume);
            this.tabPage2.Controls.Add(this.groupBox2);
            this.tabPage2.Controls.Add(this.flatButtonDiagramFlow);
            this.tabPage2.Controls.Add(this.labelArrowPipe);
            this.tabPage2.Controls.Add(this.dataGridViewFlow);
            resources.ApplyResources(this.tabPage2, "tabPage2");
            this.tabPage2.Name = "tabPage2";
            this.tabPage2.UseVisualStyleBackColor = true;
            // 
            // comboBoxWithHeadlineFlowVolume
            // 
            resources.ApplyResources(this.comboBoxWithHeadlineFlowVolume, "comboBoxWithHeadlineFlowVolume");
            this.comboBoxWithHeadlineFlowVolume.Name = "comboBoxWithHeadlineFlowVolume";
            this.comboBoxWithHeadlineFlowVolume.Style = ValleLia.Forms.Controls.ValueBoxStyle.DropDown;
            this.comboBoxWithHeadlineFlowVolume.ValueType = ValleLia.Forms.Controls.ValueType.Double;
            this.comboBoxWithHeadlineFlowVolume.TextChanged += new System.EventHandler(this.comboBoxWithHeadlineFlowVolume_TextChanged);
            // 
            // groupBox2
            // 
            resources.ApplyResources(this.groupBox2, "groupBox2");
            this.groupBox2.Controls.Add(this.labelPipeName);
            this.groupBox2.Controls.Add(this.label7);
            this.groupBox2.Controls.Add(this.objectTreeComboBoxPipe);
            this.groupBox2.Controls.Add(this.labelValueC);
            this.groupBox2.Controls.Add(this.labelIndexC);
            this.groupBox2.Controls.Add(this.labelWater);
            this.groupBox2.Controls.Add(this.label5);
            this.groupBox2.Controls.Add(this.comboBoxWithHeadlineWater);
            this.groupBox2.Controls.Add(this.textBoxWithUnitV);
            this.groupBox2.Controls.Add(this.textBoxWithHeadlineRoughnessDegreePipe);
            this.groupBox2.Controls.Add(this.radioButtonFlowV);
            this.groupBox2.Controls.Add(this.radioButtonLossFlow);
            this.groupBox2.Controls.Add(this.textBoxWithHeadlineFlowLoss);
            this.groupBox2.Name = "groupBox2";
            this.groupBox2.TabStop = false;
            // 
            // labelPipeName
            // 
            resources.ApplyResources(this.labelPipeName, "labelPipeName");
            this.labelPipeName.Name = "labelPipeName";
            // 
            // label7
            // 
            resources.ApplyResources(this.label7, "label7");
            this.label7.Name = "label7";
            // 
            // objectTreeComboBoxPipe
            // 
            resources.ApplyResources(this.objectTreeComboBoxPipe, "objectTreeComboBoxPipe");
            this.objectTreeComboBoxPipe.Name = "objectTreeComboBoxPipe";
            this.objectTreeComboBoxPipe.SelectedChanged += new System.EventHandler(this.objectTreeComboBoxPipe_SelectedChanged);
            // 
            // labelValueC
            // 
            resources.ApplyResources(this.labelValueC, "labelValueC");
            this.labelValueC.Name = "labelValueC";
            // 
            // labelIndexC
            // 
            resources.ApplyResources(this.labelIndexC, "labelIndexC");
            this.labelIndexC.Name = "labelIndexC";
            // 
            // labelWater
            // 
            resources.ApplyResources(this.labelWater, "labelWater");
            this.labelWater.Name = "labelWater";
            // 
            // label5
            // 
            resources.ApplyResources(this.label5, "label5");
            this.label5.Name = "label5";
            // 
            // comboBoxWithHeadlineWater
            // 
            resources.ApplyResources(this.comboBoxWithHeadlineWater, "comboBoxWithHeadlineWater");
            this.comboBoxWithHeadlineWater.Name = "comboBoxWithHeadlineWater";
            this.comboBoxWithHeadlineWater.Style = ValleLia.Forms.Controls.ValueBoxStyle.DropDown;
            this.comboBoxWithHeadlineWater.ValueType = ValleLia.Forms.Controls.ValueType.Double;
            this.comboBoxWithHeadlineWater.TextChanged += new System.EventHandler(this.comboBoxWithHeadlineWater_TextChanged);
            // 
            // textBoxWithUnitV
            // 
            this.textBoxWithUnitV.BoxOnly = true;
            resources.ApplyResources(this.textBoxWithUnitV, "textBoxWithUnitV");
            this.textBoxWithUnitV.MaxLength = 23;
            this.textBoxWithUnitV.Name = "textBoxWithUnitV";
            this.textBoxWithUnitV.ValueType = ValleLia.Forms.Controls.ValueType.Double;
            this.textBoxWithUnitV.TextChanged += new System.EventHandler(this.textBoxWithUnitV_TextChanged);
            // 
            // textBoxWithHeadlineRoughnessDegreePipe
            // 
            resources.ApplyResources(this.textBoxWithHeadlineRoughnessDegreePipe, "textBoxWithHeadlineRoughnessDegreePipe");
            this.textBoxWithHeadlineRoughnessDegreePipe.Name = "textBoxWithHeadlineRoughnessDegreePipe";
            this.textBoxWithHeadlineRoughnessDegreePipe.ValueType = ValleLia.Forms.Controls.ValueType.Double;
            this.textBoxWithHeadlineRoughnessDegreePipe.TextChanged += new System.EventHandler(this.textBoxWithHeadlineRoughnessDegreePipe_TextChanged);
            // 
            // radioButtonFlowV
            // 
            resources.ApplyResources(this.radioButtonFlowV, "radioButtonFlowV");
            this.radioButtonFlowV.Name = "radioButtonFlowV";
            this.radioButtonFlowV.UseVisualStyleBackColor = true;
            // 
            // radioButtonLossFlow
            // 
            this.radioButtonLossFlow.Checked = true;
            resources.ApplyResources(this.radioButtonLossFlow, "radioButtonLossFlow");
            this.radioButtonLossFlow.Name = "radioButtonLossFlow";
            this.radioButtonLossFlow.TabStop = true;
            this.radioButtonLossFlow.UseVisualStyleBackColor = true;
            this.radioButtonLossFlow.CheckedChanged += new System.EventHandler(this.radioButtonLossFlow_CheckedChanged);
            // 
            // textBoxWithHeadlineFlowLoss
            // 
            resources.ApplyResources(this.textBoxWithHeadlineFlowLoss, "textBoxWithHeadlineFlowLoss");
            this.textBoxWithHeadlineFlowLoss.Name = "textBoxWithHeadlineFlowLoss";
            this.textBoxWithHeadlineFlowLoss.ValueType = ValleLia.Forms.Controls.ValueType.Double;
            this.textBoxWithHeadlineFlowLoss.TextChanged += new System.EventHandler(this.textBoxWithHeadlineFlowLoss_TextChanged);
            // 
            // flatButtonDiagramFlow
            // 
            resources.ApplyResources(this.flatButtonDiagramFlow, "flatButtonDiagramFlow");
            this.flatButtonDiagramFlow.FlatStyle = false;
            this.flatButtonDiagramFlow.Name = "flatButtonDiagramFlow";
            this.flatButtonDiagramFlow.TextHorizontalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.Center;
            this.flatButtonDiagramFlow.ButtonClick += new System.EventHandler(this.flatButtonDiagramFlow_ButtonClick);
            // 
            // labelArrowPipe
            // 
            resources.ApplyResources(this.labelArrowPipe, "labelArrowPipe");
            this.labelArrowPipe.Name = "labelArrowPipe";
            // 
            // dataGridViewFlow
            // 
            this.dataGridViewFlow.AllowUserToAddRows = false;
            this.dataGridViewFlow.AllowUserToDeleteRows = false;
            this.dataGridViewFlow.AllowUserToResizeRows = false;
            resources.ApplyResources(this.dataGridViewFlow, "dataGridViewFlow");
            this.dataGridViewFlow.BackgroundColor = System.Drawing.SystemColors.Window;
            this.dataGridViewFlow.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.dataGridViewTextBoxColumn1,
            this.dataGridViewTextBoxColumn2,
            this.dataGridViewTextBoxColumn3});
            this.dataGridViewFlow.DisplayDisabled = false;
            this.dataGridViewFlow.MultiSelect = false;
            this.dataGridViewFlow.Name = "dataGridViewFlow";
            this.dataGridViewFlow.ReadOnly = true;
            this.dataGridViewFlow.RowHeadersVisible = false;
            this.dataGridViewFlow.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
            this.dataGridViewFlow.ShowCellErrors = false;
            this.dataGridViewFlow.ShowEditingIcon = false;
            this.dataGridViewFlow.ShowRowErrors = false;
            this.dataGridViewFlow.CellClick += new System.Windows.Forms.DataGridViewCellEventHandler(this.dataGridViewFlow_CellClick);
            this.dataGridViewFlow.SortCompare += new System.Windows.Forms.DataGridViewSortCompareEventHandler(this.dataGridViewFlow_SortCompare);
            // 
            // dataGridViewTextBoxColumn1
            // 
            resources.ApplyResources(this.dataGridViewTextBoxColumn1, "dataGridViewTextBoxColumn1");
            this.dataGridViewTextBoxColumn1.Name = "dataGridViewTextBoxColumn1";
            this.dataGridViewTextBoxColumn1.ReadOnly = true;
            // 
            // dataGridViewTextBoxColumn2
            // 
            resources.ApplyResources(this.dataGridViewTextBoxColumn2, "dataGridViewTextBoxColumn2");
            this.dataGridViewTextBoxColumn2.Name = "dataGridViewTextBoxColumn2";
            this.dataGridViewTextBoxColumn2.ReadOnly = true;
            // 
            // dataGridViewTextBoxColumn3
            // 
            this.dataGridViewTextBoxColumn3.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
            resources.ApplyResources(this.dataGridViewTextBoxColumn3, "dataGridViewTextBoxColumn3");
            this.dataGridViewTextBoxColumn3.Name = "dataGridViewTextBoxColumn3";
            this.dataGridViewTextBoxColumn3.ReadOnly = true;
            // 
            // HvacMeasurePanel
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.Controls.Add(this.tabControl);
            this.Name = "HvacMeasurePanel";
            this.Load += new System.EventHandler(this.HvacMeasurePanel_Load);
            this.tabControl.ResumeLayout(false);
            this.tabPage1.ResumeLayout(false);
            this.groupBox1.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.dataGridView)).EndInit();
            this.tabPage2.ResumeLayout(false);
            this.groupBox2.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.dataGridViewFlow)).EndInit();
            this.ResumeLayout(false);
        }

        /// <summary>
        /// 使用中のリソースを解放する
        /// </summary>
        /// <param name="disposing">マネージリソースを解放するか</param>
        protected override void Dispose(bool disposing)
        {
            // When disposing, designer components are released first, and base disposal sits in
            // finally so it runs even if components.Dispose throws. On the finalizer path only
            // base.Dispose(false) runs, and no managed objects are touched.
            if (disposing)
            {
                try
                {
                    if (components != null)
                        components.Dispose();
                }
                finally
                {
                    base.Dispose(true);
                }
            }
            else
            {
                base.Dispose(false);
            }
        }

        /// <summary>
        /// 絶対粗度を取得または設定する
        /// </summary>
        public double RoughnessDegree
        {
            get
            {
                // Reads the duct roughness box. GC.KeepAlive(this), here and throughout, keeps the
                // panel reachable until the control access has finished.
                double result = textBoxWithHeadlineRoughnessDegree.ValueDouble;
                GC.KeepAlive(this);
                return result;
            }
            set
            {
                // Setting the value updates the box text, which can raise
                // textBoxWithHeadlineRoughnessDegree_TextChanged and recalculate the duct grid.
                textBoxWithHeadlineRoughnessDegree.ValueDouble = value;
                GC.KeepAlive(this);
            }
        }

        /// <summary>
        /// 幅を取得する
        /// </summary>
        public double W
        {
            get 
            {
                // The width is parsed back from the text of the selected row's first cell, so it
                // reflects what the grid shows. With no selection the result is 0.
                if (dataGridView.SelectedRows.Count > 0)
                {
                    double result = StringConvert.ToDouble(dataGridView.SelectedRows[0].Cells[0].Value.ToString());
                    GC.KeepAlive(this);
                    return result;
                }

                GC.KeepAlive(this);
                return 0;
            }
        }

        /// <summary>
        /// 高さを取得する
        /// </summary>
        public double H
        {
            get
            {
                if (dataGridView.SelectedRows.Count > 0)
                {
                    // The height comes from the second cell of the selected row;
                    // dataGridView_CellClick sends it only in rectangular mode.
                    double result = StringConvert.ToDouble(dataGridView.SelectedRows[0].Cells[1].Value.ToString());
                    GC.KeepAlive(this);
                    return result;
                }

                GC.KeepAlive(this);
                return 0;
            }
        }

        /// <summary>
        /// ダクトの風量を取得または設定する
        /// </summary>
        public double Volume
        {
            get
            {
                double result = comboBoxWithHeadlineVolume.ValueDouble;
                GC.KeepAlive(this);
                return result;
            }
            set
            {
                comboBoxWithHeadlineVolume.ValueDouble = value;
                GC.KeepAlive(this);
            }
        }

        /// <summary>
        /// 控除風速を取得または設定する
        /// </summary>
        public double Velocity
        {
            get
            {
                // Target velocity, used as the sizing input when radioButtonVelocity is chosen and
                // as the threshold for red velocity cells.
                double result = textBoxWithUnitVelocity.ValueDouble;
                GC.KeepAlive(this);
                return result;
            }
            set
            {
                textBoxWithUnitVelocity.ValueDouble = value;
                GC.KeepAlive(this);
            }
        }

        /// <summary>
        /// 最大アスペクト比を取得または設定する
        /// </summary>
        public double MaxAspect
        {
            get
            {
                // Max aspect only limits the first rectangle estimate in UpdateDataGrid_RectDuct,
                // and only when the fixed-size option is off.
                double result = textBoxWithHeadlineMaxAspect.ValueDouble;
                GC.KeepAlive(this);
                return result;
            }
            set
            {
                textBoxWithHeadlineMaxAspect.ValueDouble = value;
                GC.KeepAlive(this);
            }
        }

        /// <summary>
        /// 交点ピッチを取得または設定する
        /// </summary>
        public double Pitch
        {
            get
            {
                // Step used to round widths up, step widths down and, in fixed-size mode, space
                // the heights.
                double result = comboBoxWithHeadlinePitch.ValueDouble;
                GC.KeepAlive(this);
                return result;
            }
            set
            {
                comboBoxWithHeadlinePitch.ValueDouble = value;
                GC.KeepAlive(this);
            }
        }

        /// <summary>
        /// 流量單位摩擦損失を取得または設定する
        /// </summary>
        public double PressureLossUnit
        {
            get
            {
                // Target loss per metre: the sizing input in loss mode and the threshold above
                // which loss cells turn red.
                double result = textBoxWithUnitLoss.ValueDouble;
                GC.KeepAlive(this);
                return result;
            }
            set
            {
                textBoxWithUnitLoss.ValueDouble = value;
                GC.KeepAlive(this);
            }
        }

        /// <summary>
        /// 配管の絶対粗度を取得または設定する
        /// </summary>
        public double PipeRoughnessDegree
        {
            get
            {
                // Pipe roughness is read only on the Darcy-Weisbach path; UpdateControlPipe
                // disables the box in Hazen-Williams mode.
                double result = textBoxWithHeadlineRoughnessDegreePipe.ValueDouble;
                GC.KeepAlive(this);
                return result;
            }
            set
            {
                textBoxWithHeadlineRoughnessDegreePipe.ValueDouble = value;
                GC.KeepAlive(this);
            }
        }


        /// <summary>
        /// 配管サイズ（呼び径）を取得する
        /// </summary>
        public double PipeSize
        {
            get
            {
                // The selected row's first cell holds a nominal size from pipeOutSizies or an
                // inserted command size, not the inner diameter used for the calculation.
                if (dataGridViewFlow.SelectedRows.Count > 0)
                {
                    double result = StringConvert.ToDouble(dataGridViewFlow.SelectedRows[0].Cells[0].Value.ToString());
                    GC.KeepAlive(this);
                    return result;
                }

                GC.KeepAlive(this);
                return 0;
            }
        }

        /// <summary>
        /// 流量を取得または設定する
        /// </summary>
        public double PipeVolume
        {
            get
            {
                // Same box as FlowVolume; both read and write the pipe flow.
                double result = comboBoxWithHeadlineFlowVolume.ValueDouble;
                GC.KeepAlive(this);
                return result;
            }
            set
            {
                comboBoxWithHeadlineFlowVolume.ValueDouble = value;
                GC.KeepAlive(this);
            }
        }

        /// <summary>
        /// 単位当たり摩擦損失を取得または設定する
        /// </summary>
        public double PipePressureLossUnit
        {
            get
            {
                // Target pipe loss per metre: the sizing input in loss mode and the threshold for
                // red loss cells.
                double result = textBoxWithHeadlineFlowLoss.ValueDouble;
                GC.KeepAlive(this);
                return result;
            }
            set
            {
                textBoxWithHeadlineFlowLoss.ValueDouble = value;
                GC.KeepAlive(this);
            }
        }

        /// <summary>
        /// 水温度を取得または設定する
        /// </summary>
        public double Temperature
        {
            get
            {
                // Water temperature feeds Darcy-Weisbach sizing and the density and viscosity
                // shown in labelWater.
                double result = comboBoxWithHeadlineWater.ValueDouble;
                GC.KeepAlive(this);
                return result;
            }
            set
            {
                comboBoxWithHeadlineWater.ValueDouble = value;
                GC.KeepAlive(this);
            }
        }

        /// <summary>
        /// 控除速度を取得または設定する
        /// </summary>
        public double PipeVelocity
        {
            get
            {
                // Target pipe velocity for velocity mode and the threshold for red velocity cells.
                double result = textBoxWithUnitV.ValueDouble;
                GC.KeepAlive(this);
                return result;
            }
            set
            {
                textBoxWithUnitV.ValueDouble = value;
                GC.KeepAlive(this);
            }
        }

        /// <summary>
        /// 配管サイズ計算タブを表示か判定する
        /// </summary>
        public override bool IsShowFlowMeasureTab
        {
            get
            {
                // The pipe tab is index 1 and the duct tab is index 0.
                bool result = (this.tabControl.SelectedIndex == 1);
                GC.KeepAlive(this);
                return result;
            }
            set
            {
                // Does nothing when the shown tab already matches, so callers can set it freely
                // without moving focus.
                if(IsShowFlowMeasureTab != value)
                {
                    bool lastFocus;
                    // Focus is sampled before the tab switch. If the drawing panel had focus and
                    // this panel did not, focus is given back to the drawing panel afterwards, so
                    // a tab switch made from code leaves the user's focus where it was.
                    lastFocus = this.Focused;
                    bool activeDrawingFocus = false;
                    if(document.ActiveDrawingPanel != null)
                        activeDrawingFocus = document.ActiveDrawingPanel.Focused;
                    int activeIndex;
                    if(value != false)
                        activeIndex = 1;
                    else
                        activeIndex = 0;
                    // Changing SelectedIndex raises tabControl_SelectedIndexChanged, which
                    // recalculates the grid of the tab now shown.
                    tabControl.SelectedIndex = activeIndex;
                    if(activeDrawingFocus && !lastFocus && document.ActiveDrawingPanel != null)
                        document.ActiveDrawingPanel.Focus();
                }
                GC.KeepAlive(this);
            }
        }

        /// <summary>
        /// 配管の選択した部品分類名パスを取得または設定する
        /// </summary>
        public override string PartsSubsetPathPipe
        {
            get
            {
                string result = objectTreeComboBoxPipe.SelectedPath;
                GC.KeepAlive(this);
                return result;
            }
            set
            {
                // The pipe tab is shown first. The path is then selected only when the combo holds
                // that key, so an unknown path keeps the current selection.
                IsShowFlowMeasureTab = true;
                if(objectTreeComboBoxPipe.Items.ContainsKey(value))
                    objectTreeComboBoxPipe.SelectedPath = value;
                GC.KeepAlive(this);
            }
        }

        /// <summary>
        /// ダクトの選択した部品分類名パスを取得または設定する
        /// </summary>
        public override string PartsSubsetPathDuct
        {
            get
            {
                string result = objectTreeComboBoxDuct.SelectedPath;
                GC.KeepAlive(this);
                return result;
            }
            set
            {
                // Unlike the pipe setter, the duct path is assigned without checking the combo's
                // keys.
                IsShowFlowMeasureTab = false;
                objectTreeComboBoxDuct.SelectedPath = value;
                GC.KeepAlive(this);
            }
        }

        /// <summary>
        /// 配管用の単位時間あたりの空気（気体）の容積を取得または設定する
        /// </summary>
        public override double FlowVolume
        {
            get 
            {
                double result = comboBoxWithHeadlineFlowVolume.ValueDouble;
                GC.KeepAlive(this);
                return result;
            }
            set 
            {
                comboBoxWithHeadlineFlowVolume.ValueDouble = value;
                GC.KeepAlive(this);
            }
        }

        /// <summary>
        /// ダクト用のの単位時間あたりの空気（気体）の容積を取得または設定する
        /// </summary>
        public override double AirVolume
        {
            get 
            {
                // Same box as Volume; AirVolume is the base-class entry point to it.
                double result = comboBoxWithHeadlineVolume.ValueDouble;
                GC.KeepAlive(this);
                return result;
            }
            set 
            {
                comboBoxWithHeadlineVolume.ValueDouble = value;
                GC.KeepAlive(this);
            }
        }

        /// <summary>
        /// 配管サイズを設定する
        /// </summary>
        /// <param name="size">サイズ</param>
        public override void SetCommandPipeSize(double size)
        {
            // A near-equal size counts as unchanged and skips the rebuild, so repeating the same
            // command does not reset the grid selection.
            if (Calc.IsNearValue(commandPipeSize, size))
            {
                GC.KeepAlive(this);
                return;
            }

            commandPipeSize = size;

            // A tab switch may already recalculate through tabControl_SelectedIndexChanged; the
            // explicit call below still rebuilds when the pipe tab was already showing.
            IsShowFlowMeasureTab = true;

            CalcPipeSize();
        }

        /// <summary>
        /// ダクトサイズ（幅と高さ）を設定する
        /// </summary>
        /// <param name="size1">幅</param>
        /// <param name="size2">高さ</param>
        public override void SetCommandDuctSize(double size1, double size2)
        {
            // A change in either dimension triggers the rebuild; the stored pair is what
            // UpdateDataGrid_RectDuct inserts and highlights.
            if (Calc.IsNearValue(commandDuctSize1, size1) && Calc.IsNearValue(commandDuctSize2, size2))
            {
                GC.KeepAlive(this);
                return;
            }

            commandDuctSize1 = size1;
            commandDuctSize2 = size2;

            IsShowFlowMeasureTab = false;

            CalcSize();
        }

        /// <summary>
        /// ダクトサイズを設定する
        /// </summary>
        /// <param name="size">サイズ</param>
        public override void SetCommandDuctSize(double size)
        {
            // Round-duct form. Only commandDuctSize1 changes and commandDuctSize2 keeps its
            // earlier value; UpdateDataGrid_CircleDuct reads only the first size.
            if (Calc.IsNearValue(commandDuctSize1, size))
            {
                GC.KeepAlive(this);
                return;
            }

            commandDuctSize1 = size;

            IsShowFlowMeasureTab = false;

            CalcSize();
        }

        /// <summary>
        /// 配管サイズとダクトをクリアする
        /// </summary>
        public override void ClearCommandSize()
        {
            // Nothing to clear when all three command sizes are already zero.
            if (Calc.IsNearZero(commandPipeSize) && Calc.IsNearZero(commandDuctSize1) && Calc.IsNearZero(commandDuctSize2))
            {
                GC.KeepAlive(this);
                return;
            }

            // The grids insert command rows only for values above 0, so after zeroing them both
            // grids are rebuilt without the pink command rows.
            commandPipeSize = 0;
            commandDuctSize1 = 0;
            commandDuctSize2 = 0;

            CalcSize();

            CalcPipeSize();
        }

        /// <summary>
        /// 配管用の選択したの単位時間あたりの空気（気体）の容積が指定したサイズと等しいか判定する
        /// </summary>
        /// <param name="size">サイズ</param>
        public override bool IsSameSelectedFlowVolumeSize(double size)
        {
            // Without a selected row no size can match.
            if (dataGridViewFlow.SelectedRows.Count == 0)
            {
                GC.KeepAlive(this);
                return false;
            }

            // Compares, within Calc.IsNearValue tolerance, against the first cell, which is the
            // nominal pipe size shown.
            bool result = Calc.IsNearValue(size, StringConvert.ToDouble(dataGridViewFlow.SelectedRows[0].Cells[0].Value.ToString()));
            GC.KeepAlive(this);
            return result;

        }

        /// <summary>
        /// ダクト用の選択したの単位時間あたりの空気（気体）の容積が指定したサイズと等しいか判定する
        /// </summary>
        /// <param name="size">サイズ</param>
        public override bool IsSameSelectedAirVolumeSize(double size)
        {
            if (dataGridView.SelectedRows.Count == 0)
            {
                GC.KeepAlive(this);
                return false;
            }

            // The first cell is the width in rectangular mode or the nominal diameter in round
            // mode.
            bool result = Calc.IsNearValue(size, StringConvert.ToDouble(dataGridView.SelectedRows[0].Cells[0].Value.ToString()));
            GC.KeepAlive(this);
            return result;
        }

        /// <summary>
        /// ダクト用の選択した行のサイズが指定した幅と高さと等しいか判定する
        /// </summary>
        /// <param name="w">幅</param>
        /// <param name="h">高さ</param>
        public override bool IsSameSelectedAirVolumeSize(double w, double h)
        {
            if (this.dataGridView.SelectedRows.Count == 0)
            {
                GC.KeepAlive(this);
                return false;
            }

            bool result;
            // Both the width and the height of the selected row must match within tolerance.
            if
            (
                Calc.IsNearValue(w, StringConvert.ToDouble(dataGridView.SelectedRows[0].Cells[0].Value.ToString())) &&
                Calc.IsNearValue(h, StringConvert.ToDouble(dataGridView.SelectedRows[0].Cells[1].Value.ToString()))
            )
                result = true;
            else
                result = false;

            GC.KeepAlive(this);
            return result;
        }

        /// <summary>
        /// ダクトと配管サイズのデータグリットを更新する
        /// </summary>
        public void UpdateHvacMeasurePanel()
        {
            // Rebuilds both grids from the current inputs; each call does nothing while
            // initializing is true.
            CalcSize();

            CalcPipeSize();
        }

        /// <summary>
        /// ダクトの計算条件のコントロールの状態を更新する
        /// </summary>
        private void UpdateControl()
        {
            // Loss mode enables the loss target and the roughness, while velocity mode enables
            // only the velocity target; roughness enters the initial diameter only in loss mode.
            textBoxWithUnitLoss.Enabled = radioButtonLoss.Checked;
            textBoxWithUnitVelocity.Enabled = (radioButtonLoss.Checked == false);
            textBoxWithHeadlineRoughnessDegree.Enabled = radioButtonLoss.Checked;

            // Round ducts have no width/height choice, so the fixed-size, W/H, aspect and pitch
            // controls are all disabled. In rectangular mode, checkBoxFixed switches between the
            // fixed-size pair and max aspect.
            checkBoxFixed.Enabled = (circleDuctMode == false);
            flatComboBoxWH.Enabled = (circleDuctMode == false && checkBoxFixed.Checked == true);
            comboBoxWithUnitFixedSize.Enabled = flatComboBoxWH.Enabled;
            textBoxWithHeadlineMaxAspect.Enabled = (circleDuctMode == false && checkBoxFixed.Checked == false);
            comboBoxWithHeadlinePitch.Enabled = (circleDuctMode == false);
            
            GC.KeepAlive(this);
        }

        /// <summary>
        /// ダクトのサイズを計算する
        /// </summary>
        private void CalcSize()
        {
            // Skipped entirely during construction; see the initializing flag.
            if(initializing == false)
            {
                UpdateControl();

                if (circleDuctMode == false)
                {

                    // The conversions show the unit contract: GetCircleDuctSize is treated as
                    // returning metres and GetCircleDuctSizeByVelocity as returning millimetres.
                    // The velocity result is therefore scaled by 0.001, and circleDuctSize ends up
                    // in metres either way.
                    if (radioButtonLoss.Checked == true)
                        circleDuctSize = Application.CalculationTables.GetCircleDuctSize(Volume, PressureLossUnit, RoughnessDegree);
                    else
                        circleDuctSize = Application.CalculationTables.GetCircleDuctSizeByVelocity(Volume, Velocity) * 0.001;

                    UpdateDataGrid_RectDuct();
                }
                else
                {
                    // Round mode works in millimetres first so that the result can be compared
                    // with outSizies, then converts to metres below.
                    if (radioButtonLoss.Checked == true)
                        circleDuctSize = Application.CalculationTables.GetCircleDuctSize(Volume, PressureLossUnit, RoughnessDegree) * 1000;
                    else
                        circleDuctSize = Application.CalculationTables.GetCircleDuctSizeByVelocity(Volume, Velocity);

                    // Picks the first standard size strictly larger than the computed diameter, or
                    // else the largest. Example: outSizies {100, 125, 150} with 112 mm gives index
                    // 1 (125), and 160 mm gives index 2. With no sizes loaded the index is -1 and
                    // the grid stays empty.
                    pipeDuctSizeNo = outSizies.Count - 1;
                    for (int i = 0; i < outSizies.Count; i++)
                    {
                        if (circleDuctSize < outSizies[i])
                        {
                            pipeDuctSizeNo = i;
                            break;
                        }
                    }

                    // Stored in metres like the rectangular branch, although the round grid is
                    // built from outSizies rather than this value.
                    circleDuctSize *= 0.001;

                    UpdateDataGrid_CircleDuct();
                }

                // Every recalculation also writes the inputs to application parameters.
                SaveDuct();
            }
        }

        /// <summary>
        /// ダクトの絶対粗度が変更されたときサイズを計算する
        /// </summary>
        private void CalcSizeForRoughnessDegree()
        {
            // Only a user edit of the roughness box enables saving the roughness into the document
            // settings for this category. A value loaded by
            // objectTreeComboBoxDuct_SelectedChanged, which sets roughnessDegreeSelectedChanged,
            // does not.
            if(this.roughnessDegreeSelectedChanged == false)
                this.enabledSaveRoughnessDegree = true;

            CalcSize();

            // Reset right away so that recalculations from other inputs do not save the roughness
            // again.
            this.enabledSaveRoughnessDegree = false;

        }

        /// <summary>
        /// ダクトのデータグリットを更新する（角ダクト）
        /// </summary>
        private void UpdateDataGrid_RectDuct()
        {
            double width = 0;
            double height = 0;

            // The grid is cleared first, so any early return below leaves it empty with nothing
            // selected.
            dataGridView.Rows.Clear();

            int rowIndex = -1;

            // Unchecked, a range of width/height pairs is derived from the equivalent diameter;
            // checked, one side is held fixed and the other is varied.
            if (checkBoxFixed.Checked == false)
            {
                List<Row> list = new List<Row>();

                // First estimate: a rectangle equivalent to circleDuctSize within MaxAspect. If
                // this fails, the grid stays empty.
                if(ValleLia.Tools.CalculationTables.GetRectDuctSize(circleDuctSize, MaxAspect, false, ref width, ref height) == false)
                {
                    GC.KeepAlive(this);
                    return;
                }

                // Rounds the width up to a whole number of pitches. Example: width 430 with Pitch
                // 50 gives 8.6, rounded up to 9, so the width becomes 450.
                double r = Calc.RoundUp(width / Pitch, 0);
                width = Pitch * r;

                // The height is recomputed for the rounded width, with the pitch passed along.
                if(ValleLia.Tools.CalculationTables.GetRectDuctSizeWithWidth(circleDuctSize, width, true, Pitch, ref height) == false)
                {
                    GC.KeepAlive(this);
                    return;
                }

                if (height > 0)
                {
                    // Walks the width down one pitch at a time while the rectangle, with its ratio
                    // rounded to one decimal, is at least as wide as tall, so the list runs from
                    // widest to about square. Example: ratio 0.96 rounds to 1.0 and is kept, while
                    // 0.94 rounds to 0.9 and ends the loop. A non-positive height also ends it.
                    while (Calc.Round(width / height, 1) >= 1)
                    {
                        Row row = new Row(width, height, GetPressureLossUnit(width, height), GetVelocity(width, height));
                        list.Add(row);

                        width -= Pitch;

                        ValleLia.Tools.CalculationTables.GetRectDuctSizeWithWidth(circleDuctSize, width, true, Pitch, ref height);
                        if (height <= 0)
                            break;
                    }
                }
                // Neighbouring candidates with the same height differ only in width, so only one
                // of each such pair is kept.
                if (radioButtonLoss.Checked == true)
                {
                    double pressureLossUnit = PressureLossUnit;
                    for (int j = 1; j < list.Count; j++)
                    {
                        int prev = j - 1;
                        if (Calc.IsNearValue(list[j].H, list[prev].H) == false)
                            continue;

                        // d1 is not an absolute difference, so the row with the larger loss per
                        // metre wins. Example: with target 1.0, previous 0.8 and current 0.9, 0.1
                        // < 0.2 and the previous row is removed. On a tie the current row is
                        // removed.
                        double d1 = pressureLossUnit - list[j].PressureLossUnit;
                        if (d1 < (pressureLossUnit - list[prev].PressureLossUnit))
                            list.RemoveAt(prev);
                        else
                            list.RemoveAt(j);

                        // Steps back so that the kept row, now at the lower index, is compared
                        // with the following row.
                        j--;
                    }
                }
                else
                {
                    double velocity = Velocity;
                    for (int k = 1; k < list.Count; k++)
                    {
                        int prev = k - 1;
                        if (Calc.IsNearValue(list[k].H, list[prev].H) == false)
                            continue;

                        // Velocity mode keeps whichever row is closer to the target in absolute
                        // terms; a tie keeps the earlier row.
                        double d1 = System.Math.Abs(velocity - list[k].Velocity);
                        if (d1 < System.Math.Abs(velocity - list[prev].Velocity))
                            list.RemoveAt(prev);
                        else
                            list.RemoveAt(k);

                        k--;
                    }
                }

                for (int itemIndex = 0; itemIndex < list.Count; itemIndex++)
                    AddDataGrid(list[itemIndex]);

                // Preselects the first row with aspect 1.5 or less. As the list runs from wide to
                // square, this is the widest such row; if none qualifies, rowIndex stays -1.
                for (int sn = 0; sn < list.Count; sn++)
                {
                    if (list[sn].AspectRatio <= 1.5)
                    {
                        rowIndex = sn;
                        break;
                    }
                }
            }
            else
            {
                // Fixed-size mode: the typed or chosen size is one side, and the matching other
                // side is computed for it with the pitch.
                double fixedSize = StringConvert.ToDouble(comboBoxWithUnitFixedSize.Text);
                height = 0;
                if(ValleLia.Tools.CalculationTables.GetRectDuctSizeWithWidth(circleDuctSize, fixedSize, true, Pitch, ref height) == false)
                {
                    GC.KeepAlive(this);
                    return;
                }
                // Starts two pitches below the computed side and adds five rows one pitch apart,
                // skipping non-positive values. Example: computed 300 with Pitch 50 gives 200,
                // 250, 300, 350, 400.
                height -= (Pitch * 2);

                for (int count = 0; count < 5; count++)
                {
                    if (height > 0)
                    {
                        Row row;
                        // "W" in flatComboBoxWH means the fixed size is the width; otherwise it is
                        // the height and the computed side goes in the width column.
                        if (flatComboBoxWH.SelectedText == "W")
                            row = new Row(fixedSize, height, GetPressureLossUnit(fixedSize, height), GetVelocity(fixedSize, height));
                        else
                            row = new Row(height, fixedSize, GetPressureLossUnit(height, fixedSize), GetVelocity(height, fixedSize));

                        AddDataGrid(row);
                    }
                    height = (Pitch + height);
                }
                // Row 2 is the computed side only when all five rows exist; with fewer than three
                // rows the first row is selected.
                if (dataGridView.RowCount > 2)
                    rowIndex = 2;
                else if (dataGridView.RowCount > 0)
                    rowIndex = 0;
            }

            // A command size from SetCommandDuctSize is shown even when it is not among the
            // candidates, and both dimensions must be positive. A matching row is reused;
            // otherwise a row is inserted or appended. That row is then coloured pink and
            // selected.
            if (commandDuctSize1 > 0)
            {
                if (commandDuctSize2 > 0)
                {
                    Row row = new Row(commandDuctSize1, commandDuctSize2, GetPressureLossUnit(commandDuctSize1, commandDuctSize2), GetVelocity(commandDuctSize1, commandDuctSize2));

                    for (int cn = 0; cn < dataGridView.RowCount; cn++)
                    {
                        double rowWidth = StringConvert.ToDouble(dataGridView[0, cn].Value.ToString());
                        double rowHeight = StringConvert.ToDouble(dataGridView[1, cn].Value.ToString());
                        // An exact width and height match reuses the existing row.
                        if (Calc.IsNearValue(commandDuctSize1, rowWidth) == true && Calc.IsNearValue(commandDuctSize2, rowHeight) == true)
                        {
                            rowIndex = cn;
                        }
                        else if
                            (
                            commandDuctSize1 > rowWidth ||
                            Calc.IsNearValue(commandDuctSize1, rowWidth) == true ||
                            cn == dataGridView.RowCount - 1
                            )
                        {
                            // Rows are scanned until the command width is at least this row's
                            // width or the last row is reached. On equal width, insert before the
                            // row if the command height is larger, otherwise append at the end. On
                            // a larger width, insert before this row; on the last row with a
                            // narrower width, append.
                            rowIndex = cn;
                            if (Calc.IsNearValue(commandDuctSize1, rowWidth))
                            {
                                if (commandDuctSize2 > rowHeight)
                                    InsertDataGrid(cn, row);
                                else
                                    rowIndex = AddDataGrid(row);
                            }
                            else if (commandDuctSize1 > rowWidth)
                                InsertDataGrid(cn, row);
                            else
                                rowIndex = AddDataGrid(row);
                        }
                        else
                        {
                            continue;
                        }

                        // rowIndex is now the matched, inserted or appended row; only the first
                        // qualifying row is handled, and then the loop ends.
                        if (rowIndex >= 0)
                        {
                            for (int column = 0; column < dataGridView.ColumnCount; column++)
                            {
                                Color lightPink = Color.LightPink;
                                dataGridView.Rows[rowIndex].Cells[column].Style.BackColor = lightPink;
                            }
                        }
                        break;
                    }
                }
            }
            // Selects the chosen row, whether preselected or set by the command size.
            if (rowIndex >= 0 && dataGridView.RowCount > 0)
                dataGridView.Rows[rowIndex].Selected = true;

            GC.KeepAlive(this);
        }

        /// <summary>
        /// ダクトのデータグリットを更新する（丸ダクト）
        /// </summary>
        private void UpdateDataGrid_CircleDuct()
        {
            // Round grid: up to five standard sizes around pipeDuctSizeNo, each with a velocity
            // and loss computed from its diameter in metres.
            dataGridView.Rows.Clear();

            double pressureLossUnit = PressureLossUnit;
            double velocity1 = Velocity;

            int centerSizeNo = pipeDuctSizeNo;
            // n runs from centre-2 to centre+2, and indexes outside outSizies are skipped.
            // Example: centre 1 in a list of ten gives indexes 0 to 3, so four rows.
            for(int n = centerSizeNo - 2; n < centerSizeNo + 3; n++)
            {
                if (n < 0 || n >= outSizies.Count)
                    continue;

                double d = outSizies[n] * 0.001;
                double v = ValleLia.Tools.CalculationTables.GetDuctVelocity(Volume, d);
                double pressureLossUnitDuct2 = Application.CalculationTables.GetPressureLossUnitDuct2(d, v, RoughnessDegree);
                // The height and aspect cells stay empty; Column2 and Column3 are hidden in round
                // mode.
                int rowIndex = dataGridView.Rows.Add(new object[]
                {
                    outSizies[n].ToString(),
                    "",
                    "",
                    v.ToString("0.00") + " m/s",
                    pressureLossUnitDuct2.ToString("0.00") + " Pa/m"
                });

                // Red marks a size whose loss exceeds the loss target in loss mode, or whose
                // velocity exceeds the velocity target in velocity mode.
                if (this.radioButtonLoss.Checked == true)
                {
                    if (pressureLossUnitDuct2 > pressureLossUnit)
                    {
                        Color red2 = Color.Red;
                        this.dataGridView.Rows[rowIndex].Cells[4].Style.ForeColor = red2;
                        Color red = Color.Red;
                        this.dataGridView.Rows[rowIndex].Cells[4].Style.SelectionForeColor = red;
                    }
                }
                else if (v > velocity1)
                {
                    Color red2 = Color.Red;
                    this.dataGridView.Rows[rowIndex].Cells[3].Style.ForeColor = red2;
                    Color red = Color.Red;
                    this.dataGridView.Rows[rowIndex].Cells[3].Style.SelectionForeColor = red;
                }
            }

            // Row 2 is the centre size only when two smaller sizes exist; otherwise it is a larger
            // one.
            if (dataGridView.RowCount > 2)
                dataGridView.Rows[2].Selected = true;
            else if (dataGridView.RowCount > 0)
                dataGridView.Rows[0].Selected = true;

            // Rows are ascending, so the scan runs until a row is at least the command diameter or
            // the last row is reached. An equal size reuses that row, a larger row gets the
            // command size inserted before it, and reaching the end appends it. The row is then
            // coloured, highlighted pink and selected.
            if (commandDuctSize1 > 0)
            {
                for (int rowIndex = 0; rowIndex < dataGridView.RowCount; rowIndex++)
                {
                    double size = StringConvert.ToDouble(dataGridView[0, rowIndex].Value.ToString());
                    int rowIndex1;
                    if (Calc.IsNearValue(commandDuctSize1, size) == true)
                    {
                        rowIndex1 = rowIndex;
                    }
                    else if (commandDuctSize1 < size || rowIndex == dataGridView.RowCount - 1)
                    {
                        double d = commandDuctSize1 * 0.001;
                        double v = ValleLia.Tools.CalculationTables.GetDuctVelocity(Volume, d);
                        double pressureLossUnitDuct2 = Application.CalculationTables.GetPressureLossUnitDuct2(d, v, RoughnessDegree);
                        rowIndex1 = rowIndex;
                        double commandSize = commandDuctSize1;
                        // Inserts before the first larger size; Rows.Insert returns nothing, so
                        // rowIndex1 keeps the position that was used.
                        if (commandSize < size)
                        {
                            dataGridView.Rows.Insert(rowIndex, new object[]
                            {
                                commandSize.ToString(),
                                "",
                                "",
                                v.ToString("0.00") + " m/s",
                                pressureLossUnitDuct2.ToString("0.00") + " Pa/m"
                            });
                        }
                        else
                        {
                            rowIndex1 = dataGridView.Rows.Add(new object[]
                            {
                                commandSize.ToString(),
                                "",
                                "",
                                v.ToString("0.00") + " m/s",
                                pressureLossUnitDuct2.ToString("0.00") + " Pa/m"
                            });
                        }

                        if (this.radioButtonLoss.Checked == true)
                        {
                            if (pressureLossUnitDuct2 > pressureLossUnit)
                            {
                                Color red2 = Color.Red;
                                this.dataGridView.Rows[rowIndex1].Cells[4].Style.ForeColor = red2;
                                Color red = Color.Red;
                                this.dataGridView.Rows[rowIndex1].Cells[4].Style.SelectionForeColor = red;
                            }
                        }
                        else if (v > velocity1)
                        {
                            Color red2 = Color.Red;
                            this.dataGridView.Rows[rowIndex1].Cells[3].Style.ForeColor = red2;
                            Color red = Color.Red;
                            this.dataGridView.Rows[rowIndex1].Cells[3].Style.SelectionForeColor = red;
                        }
                    }
                    else
                    {
                        continue;
                    }

                    if (rowIndex1 >= 0)
                    {
                        for (int columnIndex = 0; columnIndex < dataGridView.ColumnCount; columnIndex++)
                        {
                            Color lightPink = Color.LightPink;
                            dataGridView.Rows[rowIndex1].Cells[columnIndex].Style.BackColor = lightPink;
                        }

                        // Selecting here replaces the default row 2 or row 0 selection made above.
                        dataGridView.Rows[rowIndex1].Selected = true;
                    }
                    // Only the first qualifying row is handled.
                    break;
                }
            }
            GC.KeepAlive(this);
        }

        /// <summary>
        /// 行を追加する
        /// </summary>
        /// <param name="row">行</param>
        /// <returns>追加した行の位置</returns>
        private int AddDataGrid(Row row)
        {
            // A null row is ignored and returns -1, which callers treat as no row.
            if (row == null)
                return -1;

            // Widths and heights are shown without decimals; W, H and the sort handler parse these
            // texts back.
            int rowIndex = this.dataGridView.Rows.Add(new object[]
            {
                row.W.ToString("0"),
                row.H.ToString("0"),
                row.AspectRatio.ToString("0.00"),
                row.Velocity.ToString("0.00") + " m/s",
                row.PressureLossUnit.ToString("0.00") + " Pa/m"
            });

            // Same red rule as the round grid, using the current targets: the loss cell in loss
            // mode, the velocity cell otherwise.
            if (this.radioButtonLoss.Checked == true)
            {
                if (row.PressureLossUnit > this.PressureLossUnit)
                {
                    Color red2 = Color.Red;
                    this.dataGridView.Rows[rowIndex].Cells[4].Style.ForeColor = red2;
                    Color red = Color.Red;
                    this.dataGridView.Rows[rowIndex].Cells[4].Style.SelectionForeColor = red;
                }
            }
            else
            {
                if (row.Velocity > this.Velocity)
                {
                    Color red2 = Color.Red;
                    this.dataGridView.Rows[rowIndex].Cells[3].Style.ForeColor = red2;
                    Color red = Color.Red;
                    this.dataGridView.Rows[rowIndex].Cells[3].Style.SelectionForeColor = red;
                }
            }
            GC.KeepAlive(this);
            return rowIndex;
        }

        /// <summary>
        /// 行を挿入する
        /// </summary>
        /// <param name="index">行の位置</param>
        /// <param name="row">行</param>
        /// <returns>挿入したか</returns>
        private bool InsertDataGrid(int index, Row row)
        {
            if (row == null)
                return false;

            // Rows.Insert keeps the given index, so the caller's index already points at the new
            // row.
            this.dataGridView.Rows.Insert(index, new object[]
            {
                row.W.ToString(),
                row.H.ToString(),
                row.AspectRatio.ToString("0.00"),
                row.Velocity.ToString("0.00") + " m/s",
                row.PressureLossUnit.ToString("0.00") + " Pa/m"
            });

            if (radioButtonLoss.Checked == true)
            {
                if (row.PressureLossUnit > this.PressureLossUnit)
                {
                    Color red = Color.Red;
                    dataGridView.Rows[index].Cells[4].Style.ForeColor = red;
                    Color color = Color.Red;
                    dataGridView.Rows[index].Cells[4].Style.SelectionForeColor = color;
                }
            }
            else
            {
                if (row.Velocity > Velocity)
                {
                    Color red = Color.Red;
                    dataGridView.Rows[index].Cells[3].Style.ForeColor = red;
                    Color color = Color.Red;
                    dataGridView.Rows[index].Cells[3].Style.SelectionForeColor = color;
                }
            }
            GC.KeepAlive(this);
            return true;
        }

        /// <summary>
        /// 流量単位摩擦損失を取得する
        /// </summary>
        /// <param name="w">幅</param>
        /// <param name="h">高さ</param>
        /// <returns>単位当たり摩擦損失</returns>
        private double GetPressureLossUnit(double w, double h)
        {
            // Loss always uses the equivalent round diameter converted to metres, together with
            // the velocity from GetVelocity and the current duct roughness.
            double result = Application.CalculationTables.GetPressureLossUnitDuct2(ValleLia.Tools.CalculationTables.GetCircleDuctSize(w, h) * 0.001, GetVelocity(w, h), RoughnessDegree);
            GC.KeepAlive(this);
            return result;
        }

        /// <summary>
        /// 控除風速を取得する
        /// </summary>
        /// <param name="w">幅</param>
        /// <param name="h">高さ</param>
        /// <returns>風速</returns>
        private double GetVelocity(double w, double h)
        {
            // The UseCircleSize setting chooses velocity from the equivalent circle diameter or
            // from the rectangle's own width and height; both take millimetre inputs converted to
            // metres.
            if (Application.Settings.GetBoolean("StaticSettings.Facility.Calculation.UseCircleSize", true) == true)
            {
                double size = ValleLia.Tools.CalculationTables.GetCircleDuctSize(w, h) * 0.001;
                double velocity = ValleLia.Tools.CalculationTables.GetDuctVelocity(Volume, size);
                GC.KeepAlive(this);
                return velocity;
            }
            else
            {
                double velocity = ValleLia.Tools.CalculationTables.GetDuctVelocity(Volume, w * 0.001, h * 0.001);
                GC.KeepAlive(this);
                return velocity;
            }
        }

        /// <summary>
        /// 配管の計算条件のコントロールの状態を更新する
        /// </summary>
        private void UpdateControlPipe()
        {
            // Loss mode enables the loss target, roughness and temperature, while velocity mode
            // enables only the velocity target.
            textBoxWithHeadlineFlowLoss.Enabled = radioButtonLossFlow.Checked;
            textBoxWithUnitV.Enabled = (radioButtonLossFlow.Checked == false);
            textBoxWithHeadlineRoughnessDegreePipe.Enabled = radioButtonLossFlow.Checked;
            comboBoxWithHeadlineWater.Enabled = radioButtonLossFlow.Checked;

            // Water properties are shown for the current temperature even when the temperature box
            // is disabled.
            double kineticViscosity = Application.CalculationTables.Water.GetKineticViscosity(Temperature);
            double density = Application.CalculationTables.Water.GetDensity(Temperature);
            labelWater.Text = string.Format("密度 {0}kg/m³\n動粘度 {1:f10}m²/s", density, kineticViscosity);

            // Hazen-Williams mode hides the water properties, shows the flow coefficient and
            // disables roughness and temperature whatever the radio choice.
            if (this.useDW == true)
            {
                labelWater.Visible = true;
                labelIndexC.Visible = false;
                labelValueC.Visible = false;
            }
            else
            {
                labelWater.Visible = false;
                textBoxWithHeadlineRoughnessDegreePipe.Enabled = false;
                comboBoxWithHeadlineWater.Enabled = false;
                labelIndexC.Visible = true;
                labelValueC.Visible = true;
            }

            GC.KeepAlive(this);
        }

        /// <summary>
        /// 配管の配管のサイズを計算する
        /// </summary>
        private void CalcPipeSize()
        {
            if(initializing == false)
            {
                // The setting is reread on every calculation, so the formula and the group caption
                // follow the current setting.
                useDW = Application.Settings.GetBoolean("StaticSettings.Facility.Calculation.Sizing.UseDW", true);

                if (useDW == true)
                    groupBox2.Text = "計算条件(ダルシー・ワイスバッハの式)";
                else
                    groupBox2.Text = "計算条件(へーゼン・ウィリアムスの式)";

                UpdateControlPipe();

                // Loss mode uses Darcy-Weisbach (roughness and temperature) or Hazen-Williams
                // (coefficient c), while velocity mode uses only the flow and the target velocity.
                // Each result is treated as metres and converted to millimetres below.
                if (radioButtonLossFlow.Checked == true)
                {
                    if (useDW == true)
                        noRevSize = Application.CalculationTables.GetPipeSize(PipeVolume, PipePressureLossUnit, PipeRoughnessDegree, Temperature);
                    else
                        noRevSize = Application.CalculationTables.GetPipeSizeHW(PipeVolume, PipePressureLossUnit, c);
                }
                else
                {
                    noRevSize = Application.CalculationTables.GetPipeSize(PipeVolume, PipeVelocity);
                }

                noRevSize *= 1000;
                // Index of the first inner diameter strictly larger than the computed size, or
                // else the last. Example: inner diameters {16, 22, 28} and a computed 0.02 m, that
                // is 20 mm, give index 1. An empty list gives -1.
                pipeSizeNo = pipeInSizies.Count - 1;
                for (int i = 0; i < pipeInSizies.Count; i++)
                {
                    if (noRevSize < pipeInSizies[i])
                    {
                        pipeSizeNo = i;
                        break;
                    }
                }

                SetDataGrid_Pipe();

                SavePipe();
            }
        }

        /// <summary>
        /// 配管の絶対粗度が変更されたときサイズを計算する
        /// </summary>
        private void CalcPipeSizeForRoughnessDegree()
        {
            // As with ducts, only a user edit saves the pipe roughness into the document settings.
            if(this.roughnessDegreeSelectedChanged == false)
                this.enabledSaveRoughnessDegree = true;

            CalcPipeSize();

            this.enabledSaveRoughnessDegree = false;

        }

        /// <summary>
        /// 配管のデータグリットを更新する
        /// </summary>
        private void SetDataGrid_Pipe()
        {
            // Rows show nominal sizes from pipeOutSizies, but velocity and loss use the inner
            // diameter at the same index; both lists are filled together, so their indexes match.
            dataGridViewFlow.Rows.Clear();

            this.useDW = Application.Settings.GetBoolean("StaticSettings.Facility.Calculation.Sizing.UseDW", true);
            double pressureLossUnit = this.PipePressureLossUnit;
            double pipeVelocity = this.PipeVelocity;
            int centerSizeNo = this.pipeSizeNo;
            for (int n = centerSizeNo - 2; n < centerSizeNo + 3; n++)
            {
                // Bounds are checked against pipeOutSizies; pipeInSizies has the same count.
                if (n < 0 || n >= this.pipeOutSizies.Count)
                    continue;

                double size = this.pipeInSizies[n] * 0.001;
                double v = ValleLia.Tools.CalculationTables.GetPipeVelocity(PipeVolume, size);
                double unit;
                // The loss formula follows useDW: roughness and temperature for Darcy-Weisbach, or
                // coefficient c and the flow for Hazen-Williams.
                if (this.useDW == true)
                    unit = Application.CalculationTables.GetPressureLossUnitPipe2(size, v, PipeRoughnessDegree, this.Temperature);
                else
                    unit = Application.CalculationTables.GetPressureLossUnitPipeHW(this.c, size, PipeVolume);

                int rowIndex = dataGridViewFlow.Rows.Add(new object[]
                {
                    this.pipeOutSizies[n].ToString(),
                    v.ToString("0.00") + " m/s",
                    unit.ToString("0.00") + " Pa/m"
                });

                // Red goes on column 2 when the loss exceeds the target in loss mode, and on
                // column 1 when the velocity exceeds the target otherwise.
                if (radioButtonLossFlow.Checked == true)
                {
                    if (unit > pressureLossUnit)
                    {
                        Color red2 = Color.Red;
                        dataGridViewFlow.Rows[rowIndex].Cells[2].Style.ForeColor = red2;
                        Color red = Color.Red;
                        dataGridViewFlow.Rows[rowIndex].Cells[2].Style.SelectionForeColor = red;
                    }
                }
                else if (v > pipeVelocity)
                {
                    Color red2 = Color.Red;
                    dataGridViewFlow.Rows[rowIndex].Cells[1].Style.ForeColor = red2;
                    Color red = Color.Red;
                    dataGridViewFlow.Rows[rowIndex].Cells[1].Style.SelectionForeColor = red;
                }
            }

            // Row 2 is the centre size only when two smaller sizes exist; with fewer than three
            // rows the first row is selected.
            if (dataGridViewFlow.RowCount > 2)
                dataGridViewFlow.Rows[2].Selected = true;
            else if (dataGridViewFlow.RowCount > 0)
                dataGridViewFlow.Rows[0].Selected = true;

            // A command pipe size is matched against the nominal sizes in column 0. When it is
            // added, the command value itself serves as the diameter for its velocity and loss.
            if (commandPipeSize > 0)
            {
                for (int rowIndex = 0; rowIndex < dataGridViewFlow.RowCount; rowIndex++)
                {
                    double d = StringConvert.ToDouble(dataGridViewFlow[0, rowIndex].Value.ToString());
                    int rowIndex1;
                    if (Calc.IsNearValue(commandPipeSize, d) == true)
                    {
                        rowIndex1 = rowIndex;
                    }
                    else if (commandPipeSize < d || rowIndex == dataGridViewFlow.RowCount - 1)
                    {
                        double size = commandPipeSize * 0.001;
                        double v = ValleLia.Tools.CalculationTables.GetPipeVelocity(PipeVolume, size);
                        double unit;
                        if (this.useDW == true)
                            unit = Application.CalculationTables.GetPressureLossUnitPipe2(size, v, PipeRoughnessDegree, Temperature);
                        else
                            unit = Application.CalculationTables.GetPressureLossUnitPipeHW(this.c, size, PipeVolume);

                        rowIndex1 = rowIndex;
                        double commandSize = commandPipeSize;
                        // Inserts before the first larger nominal size, or otherwise appends after
                        // the last row.
                        if (commandSize < d)
                        {
                            dataGridViewFlow.Rows.Insert(rowIndex, new object[]
                            {
                                commandSize.ToString(),
                                v.ToString("0.00") + " m/s",
                                unit.ToString("0.00") + " Pa/m"
                            });
                        }
                        else
                        {
                            rowIndex1 = dataGridViewFlow.Rows.Add(new object[]
                            {
                                commandSize.ToString(),
                                v.ToString("0.00") + " m/s",
                                unit.ToString("0.00") + " Pa/m"
                            });
                        }

                        if (radioButtonLossFlow.Checked == true)
                        {
                            if (unit > pressureLossUnit)
                            {
                                Color red2 = Color.Red;
                                dataGridViewFlow.Rows[rowIndex1].Cells[2].Style.ForeColor = red2;
                                Color red = Color.Red;
                                dataGridViewFlow.Rows[rowIndex1].Cells[2].Style.SelectionForeColor = red;
                            }
                        }
                        else if (v > pipeVelocity)
                        {
                            Color red2 = Color.Red;
                            dataGridViewFlow.Rows[rowIndex1].Cells[1].Style.ForeColor = red2;
                            Color red = Color.Red;
                            dataGridViewFlow.Rows[rowIndex1].Cells[1].Style.SelectionForeColor = red;
                        }
                    }
                    else
                    {
                        continue;
                    }

                    if (rowIndex1 >= 0)
                    {
                        for (int columnIndex = 0; columnIndex < dataGridViewFlow.ColumnCount; columnIndex++)
                        {
                            Color lightPink = Color.LightPink;
                            dataGridViewFlow.Rows[rowIndex1].Cells[columnIndex].Style.BackColor = lightPink;
                        }

                        dataGridViewFlow.Rows[rowIndex1].Selected = true;
                    }
                    break;
                }
            }
            GC.KeepAlive(this);

        }


        /// <summary>
        /// ダクトの計算条件の保存する
        /// </summary>
        private void SaveDuct()
        {
            // The keys match those restored in the constructor.
            Application.Parameters.set_Double("StaticSettings.Facility.Ductulator2Dialog.Volume", Volume);
            Application.Parameters.set_Double("StaticSettings.Facility.Ductulator2Dialog.PressureLossUnit", PressureLossUnit);
            Application.Parameters.set_Double("StaticSettings.Facility.Ductulator2Dialog.Velocity", Velocity);
            Application.Parameters.set_Boolean("StaticSettings.Facility.Ductulator2Dialog.PressureLossUnitChecked", this.radioButtonLoss.Checked);
            Application.Parameters.set_Double("StaticSettings.Facility.Ductulator2Dialog.Pitch", Pitch);
            Application.Parameters.set_Double("StaticSettings.Facility.Ductulator2Dialog.MaxAspect", MaxAspect);
            Application.Parameters.set_Double("StaticSettings.Facility.Ductulator2Dialog.MaxAspect", MaxAspect);

            // Roughness is stored per document and per category folder only when a user edit
            // enabled it; with no selected category it is not stored.
            if (this.enabledSaveRoughnessDegree == true)
            {
                var selectedObj = this.objectTreeComboBoxDuct.SelectedObject as SpotPartsTree;
                if (selectedObj == null)
                {
                    GC.KeepAlive(this);
                    return;
                }
                // When no shown folder ID is found, nothing is stored.
                string folderFullID = GetFolderFullID(selectedObj);
                if (!string.IsNullOrEmpty(folderFullID))
                    ((ValleLia.Tools.Document)document).Settings.set_String("HvacMeasurePanel." + folderFullID + ".絶対粗度", RoughnessDegree.ToString());
            }
            GC.KeepAlive(this);
        }

        /// <summary>
        /// 配管の計算条件を保存する
        /// </summary>
        private void SavePipe()
        {
            // Same pattern as SaveDuct for the pipe inputs. The roughness key prefix is shared
            // with ducts, and only the folder ID tells them apart.
            Application.Parameters.set_Double("StaticSettings.Facility.FlowMeasure2Dialog.Volume", PipeVolume);
            Application.Parameters.set_Double("StaticSettings.Facility.FlowMeasure2Dialog.PressureLossUnit", PipePressureLossUnit);
            Application.Parameters.set_Double("StaticSettings.Facility.FlowMeasure2Dialog.Temperature", Temperature);
            Application.Parameters.set_Double("StaticSettings.Facility.FlowMeasure2Dialog.Velocity", PipeVelocity);
            Application.Parameters.set_Boolean("StaticSettings.Facility.FlowMeasure2Dialog.PressureLossUnitChecked", this.radioButtonLossFlow.Checked);

            if (this.enabledSaveRoughnessDegree == true)
            {
                var selectedObj = objectTreeComboBoxPipe.SelectedObject as SpotPartsTree;
                if (selectedObj == null)
                {
                    GC.KeepAlive(this);
                    return;
                }
                string folderFullID = GetFolderFullID(selectedObj);
                if (!string.IsNullOrEmpty(folderFullID))
                    ((ValleLia.Tools.Document)document).Settings.set_String("HvacMeasurePanel." + folderFullID + ".絶対粗度", this.PipeRoughnessDegree.ToString());
            }
            GC.KeepAlive(this);
        }

        /// <summary>
        /// ダクトのコンボボックスを初期化する
        /// </summary>
        private void SetDuctComboBox()
        {
            // Rebuilds the duct categories from the parts tree under 材料 and the category name
            // mapped to DuctMaterial.
            objectTreeComboBoxDuct.Items.Clear();

            string ductClassification = Application.ValueLists["PartsSubSetTreeCategory"].get_NameOfValue("DuctMaterial");

            var items = new Dictionary<string, object>();
            foreach(SpotPartsTree tree in Application.SpotPartsTreeSystem.FindTreeByFullName(@"材料\" + ductClassification))
            {
                AddComboBoxTreeNode(tree, items);
            }

            // Insertion order is kept, and the tree is shown expanded.
            this.objectTreeComboBoxDuct.Sort = false;
            this.objectTreeComboBoxDuct.Expand = true;

            objectTreeComboBoxDuct.Items = items;
            // Selects the first category path, so a category is chosen from the start.
            objectTreeComboBoxDuct.SelectFirstPath();

            GC.KeepAlive(this);
        }

        /// <summary>
        /// 配管のコンボボックスを初期化する
        /// </summary>
        private void SetPipeComboBox()
        {
            objectTreeComboBoxPipe.Items.Clear();

            string pipeClassification = Application.ValueLists["PartsSubSetTreeCategory"].get_NameOfValue("PipeMaterial");

            // Trees whose name matches either of the two names looked up in
            // ChainedPipeTypeName.Pipe are left out of the pipe list. Only the direct search
            // results are checked, not their children.
            ValueList valueList = Application.ValueLists["ChainedPipeTypeName.Pipe"];
            string nm = valueList.get_NameOfValue("冷媒用銅管");
            string nm2 = valueList.get_NameOfValue("冷媒用アルミ管");
            var items = new Dictionary<string, object>();

            foreach (SpotPartsTree tree in Application.SpotPartsTreeSystem.FindTreeByFullName(@"材料\" + pipeClassification))
            {
                if (tree.Name == nm || tree.Name == nm2)
                    continue;

                AddComboBoxTreeNode(tree, items);
            }

            this.objectTreeComboBoxPipe.Sort = false;
            this.objectTreeComboBoxPipe.Expand = true;

            objectTreeComboBoxPipe.Items = items;
            objectTreeComboBoxPipe.SelectFirstPath();

            GC.KeepAlive(this);
        }

        /// <summary>
        /// 部品分類ツリーの子要素をすべて選択する
        /// </summary>
        /// <param name="tree">部品分類ツリー</param>
        /// <param name="items">子要素</param>
        private void AddComboBoxTreeNode(SpotPartsTree tree, Dictionary<string, object> items)
        {
            // A node that holds items becomes one entry keyed by its full path with 材料 removed,
            // and its children are not searched. A node without items is not listed, and its
            // children are searched instead.
            if (tree.TreeItemCount > 0)
                items[tree.FullPath.Replace(@"材料", "")] = tree;
            else
            {
                foreach (SpotPartsTree childTree in tree)
                {
                    AddComboBoxTreeNode(childTree, items);
                }
            }

            GC.KeepAlive(this);
        }

        /// <summary>
        /// 選択した部品分類のフォルダーIDリストを取得する
        /// </summary>
        /// <param name="tree">部品分類ツリー</param>
        /// <returns>フォルダーIDリスト</returns>
        private List<string> GetSelectedFolderFullIDs(SpotPartsTree tree)
        {
            // Collects the folder IDs of the tree's items in item order, without duplicates.
            List<string> result = new List<string>();
            for(int i = 0; i < tree.TreeItemCount; i ++)
            {
                if(result.Contains(tree.get_TreeItem(i).FolderFullID) == false)
                    result.Add(tree.get_TreeItem(i).FolderFullID);
            }

            GC.KeepAlive(this);
            return result;
        }

        /// <summary>
        /// 部品分類リストの部品サイズパネルに表示されるフォルダIDを取得する
        /// </summary>
        /// <param name="tree">部品分類</param>
        /// <returns>フォルダID</returns>
        private string GetFolderFullID(SpotPartsTree tree)
        {
            // An empty list returns "", and a list with no shown folder returns null; callers test
            // both with IsNullOrEmpty.
            List<string> result = GetSelectedFolderFullIDs(tree);
            if(result == null || result.Count == 0)
            {
                GC.KeepAlive(this);
                return "";
            }

            string folderFullId = null;
            for(int i =0; i < result.Count; i ++)
            {
                PartsFolder partsFolder = this.database.CachePartsSheets.GetPartsFolder(result[i]);
                // A folder counts as shown when 部材配置の非表示 equals FALSE. An absent property yields
                // the default FALSE and so also counts as shown.
                string defaultValue = "FALSE";
                if(partsFolder.GetPropertyValue("部材配置の非表示", defaultValue) == defaultValue)
                {
                    folderFullId = result[i];
                    break;
                }
            }

            GC.KeepAlive(this);
            return folderFullId;
        }

        /// <summary>
        /// 風量を変更したイベントハンドラ
        /// </summary>
        /// <param name="sender">イベント発信元</param>
        /// <param name="e">イベント引数</param>
        private void comboBoxWithHeadlineVolume_TextChanged(object sender, EventArgs e)
        {
            // Each duct input change rebuilds the duct grid; during construction CalcSize returns
            // at once.
            CalcSize();
        }

        /// <summary>
        /// 圧力損失(Pa/m)のラジオボタンを選択したイベントハンドラ
        /// </summary>
        /// <param name="sender">イベント発信元</param>
        /// <param name="e">イベント引数</param>
        private void radioButtonLoss_CheckedChanged(object sender, EventArgs e)
        {
            CalcSize();
        }

        /// <summary>
        /// 圧力損失(Pa/m)を変更したイベントハンドラ
        /// </summary>
        /// <param name="sender">イベント発信元</param>
        /// <param name="e">イベント引数</param>
        private void textBoxWithUnitLoss_TextChanged(object sender, EventArgs e)
        {
            CalcSize();
        }

        /// <summary>
        /// 風速(m/s)を変更したイベントハンドラ
        /// </summary>
        /// <param name="sender">イベント発信元</param>
        /// <param name="e">イベント引数</param>
        private void textBoxWithUnitVelocity_TextChanged(object sender, EventArgs e)
        {
            CalcSize();
        }

        /// <summary>
        /// 絶対粗度を変更したイベントハンドラ
        /// </summary>
        /// <param name="sender">イベント発信元</param>
        /// <param name="e">イベント引数</param>
        private void textBoxWithHeadlineRoughnessDegree_TextChanged(object sender, EventArgs e)
        {
            // Goes through CalcSizeForRoughnessDegree so that a user edit can be saved for the
            // selected category.
            CalcSizeForRoughnessDegree();
        }

        /// <summary>
        /// ダイヤグラムの表示のボタンを鉢したイベントハンドラ
        /// </summary>
        /// <param name="sender">イベント発信元</param>
        /// <param name="e">イベント引数</param>
        private void flatButtonDiagram_ButtonClick(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// データグリットの行を変更したイベントハンドラ
        /// </summary>
        /// <param name="sender">イベント発信元</param>
        /// <param name="e">イベント引数</param>
        private void dataGridView_SelectionChanged(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// 丸ダクトを四角に指定のチェックボックスを変更したイベントハンドラ
        /// </summary>
        /// <param name="sender">イベント発信元</param>
        /// <param name="e">イベント引数</param>
        private void checkBoxFixed_CheckedChanged(object sender, EventArgs e)
        {
            // Toggling fixed-size mode changes both the enabled controls and the way the grid rows
            // are produced.
            CalcSize();
        }

        /// <summary>
        /// フォーカスメンバー（W or H)を変更したイベントハンドラ
        /// </summary>
        /// <param name="sender">イベント発信元</param>
        /// <param name="e">イベント引数</param>
        private void flatComboBoxWH_SelectedChanged(object sender, EventArgs e)
        {
            CalcSize();
        }

        /// <summary>
        /// ダクトの交点ピッチを変更したイベントハンドラ
        /// </summary>
        /// <param name="sender">イベント発信元</param>
        /// <param name="e">イベント引数</param>
        private void comboBoxWithHeadlinePitch_SelectedIndexChanged(object sender, EventArgs e)
        {
            CalcSize();
        }

        /// <summary>
        /// ダクトの最大アスペクト比を変更したイベントハンドラ
        /// </summary>
        /// <param name="sender">イベント発信元</param>
        /// <param name="e">イベント引数</param>
        private void textBoxWithHeadlineMaxAspect_TextChanged(object sender, EventArgs e)
        {
            CalcSize();
        }

        /// <summary>
        /// ダクトの選択した部品分類を変更したイベントハンドラ
        /// </summary>
        /// <param name="sender">イベント発信元</param>
        /// <param name="e">イベント引数</param>
        private void objectTreeComboBoxDuct_SelectedChanged(object sender, EventArgs e)
        {
            // Loads the category's display name, roughness, size kind and round size list, then
            // recalculates.
            SpotPartsTree spotPartsTree = this.objectTreeComboBoxDuct.SelectedObject as SpotPartsTree;
            if (spotPartsTree == null)
            {
                GC.KeepAlive(this);
                return;
            }

            // Marks the roughness change below as a load rather than a user edit, so
            // CalcSizeForRoughnessDegree does not save it back.
            this.roughnessDegreeSelectedChanged = true;

            string folderFullID = GetFolderFullID(spotPartsTree);
            if(string.IsNullOrEmpty(folderFullID) == false)
            {
                PartsFolder partsFolder = database.CachePartsSheets.GetPartsFolder(folderFullID);
                if (partsFolder != null)
                {
                    // The name comes from the document's SubSetSettings override first, then from
                    // the folder's 名称 property.
                    this.labelDuctName.Text = ((ValleLia.Tools.Document)this.document).Settings.GetString("SubSetSettings." + folderFullID + ".名称", partsFolder.GetPropertyValue("名称", ""));

                    string defaultValue = "";
                    // Roughness lookup order: the value this panel saved for the document, then
                    // the application-level SubSetSettings value, then the folder's 絶対粗度 property.
                    string str2 = ((ValleLia.Tools.Document)document).Settings.GetString("HvacMeasurePanel." + folderFullID + ".絶対粗度", defaultValue);
                    if (string.IsNullOrEmpty(str2))
                        str2 = Application.Settings.GetString("SubSetSettings." + folderFullID + ".絶対粗度", partsFolder.GetPropertyValue("絶対粗度", ""));

                    // Assigning RoughnessDegree can trigger a recalculation with the previous duct
                    // mode; the CalcSize at the end runs again with the new mode and sizes.
                    RoughnessDegree = StringConvert.ToDouble(str2);

                    string propertyValue = partsFolder.GetPropertyValue("サイズ種類", "");
                    // Anything that is not a rectangular duct category is handled as round, which
                    // changes the grid columns and the sizing branch in CalcSize.
                    this.circleDuctMode = (ValleLia.Entities.FacilityItems.Size.IsRectDuctCategory(propertyValue) == false);
                    if (this.circleDuctMode == true)
                    {
                        this.Column1.HeaderText = "呼び径";
                        this.Column2.Visible = false;
                        this.Column3.Visible = false;
                    }
                    else
                    {
                        this.Column1.HeaderText = "W";
                        this.Column2.Visible = true;
                        this.Column3.Visible = true;
                    }

                    // The size list is filled only in round mode: from Duct_Phi for round duct
                    // categories, or otherwise from the folder's item IDs parsed as numbers. In
                    // rectangular mode it stays empty.
                    outSizies.Clear();
                    if (this.circleDuctMode == true)
                    {
                        if (ValleLia.Entities.FacilityItems.Size.IsCircleDuctCategory(propertyValue) == true)
                        {
                            ValueList valueList = Application.ValueLists["Duct_Phi"];
                            if (valueList != null)
                            {
                                for (int i = 0; i < valueList.Count; i ++)
                                    outSizies.Add(StringConvert.ToDouble(valueList.get_ValueOfIndex(i)));
                            }
                        }
                        else
                        {
                            foreach (string itemId in partsFolder.ItemIDs)
                            {
                                outSizies.Add(StringConvert.ToDouble(itemId));
                            }
                        }
                    }
                }
            }

            // Runs even when no folder could be resolved, in which case the previous mode and
            // sizes are kept.
            CalcSize();

            // Reset after loading so that later roughness edits count as user edits.
            this.roughnessDegreeSelectedChanged = false;
        }

        /// <summary>
        /// 配管の流量を変更したイベントハンドラ
        /// </summary>
        /// <param name="sender">イベント発信元</param>
        /// <param name="e">イベント引数</param>
        private void comboBoxWithHeadlineFlowVolume_TextChanged(object sender, EventArgs e)
        {
            // Each pipe input change rebuilds the pipe grid; during construction CalcPipeSize
            // returns at once.
            CalcPipeSize();
        }

        /// <summary>
        /// 配管の単位当たり摩擦損失を変更したイベントハンドラ
        /// </summary>
        /// <param name="sender">イベント発信元</param>
        /// <param name="e">イベント引数</param>
        private void textBoxWithHeadlineFlowLoss_TextChanged(object sender, EventArgs e)
        {
            CalcPipeSize();
        }

        /// <summary>
        /// 配管の控除速度を変更したイベントハンドラ
        /// </summary>
        /// <param name="sender">イベント発信元</param>
        /// <param name="e">イベント引数</param>
        private void textBoxWithUnitV_TextChanged(object sender, EventArgs e)
        {
            CalcPipeSize();
        }

        /// <summary>
        /// 配管の圧力損失(Pa/m)のラジオボタンを選択したイベントハンドラ
        /// </summary>
        /// <param name="sender">イベント発信元</param>
        /// <param name="e">イベント引数</param>
        private void radioButtonLossFlow_CheckedChanged(object sender, EventArgs e)
        {
            // Controls are updated before the calculation; CalcPipeSize updates them again when it
            // runs.
            UpdateControlPipe();

            CalcPipeSize();

        }

        /// <summary>
        /// 配管の絶対粗度を変更したイベントハンドラ
        /// </summary>
        /// <param name="sender">イベント発信元</param>
        /// <param name="e">イベント引数</param>
        private void textBoxWithHeadlineRoughnessDegreePipe_TextChanged(object sender, EventArgs e)
        {
            // Goes through CalcPipeSizeForRoughnessDegree so that a user edit can be saved for the
            // selected category.
            CalcPipeSizeForRoughnessDegree();
        }

        /// <summary>
        /// 配管の温度を変更したイベントハンドラ
        /// </summary>
        /// <param name="sender">イベント発信元</param>
        /// <param name="e">イベント引数</param>
        private void comboBoxWithHeadlineWater_TextChanged(object sender, EventArgs e)
        {
            CalcPipeSize();
        }

        /// <summary>
        /// 配管のダイヤグラムの表示のボタンを鉢したイベントハンドラ
        /// </summary>
        /// <param name="sender">イベント発信元</param>
        /// <param name="e">イベント引数</param>
        private void flatButtonDiagramFlow_ButtonClick(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// 配管の選択した部品分類を変更したイベントハンドラ
        /// </summary>
        /// <param name="sender">イベント発信元</param>
        /// <param name="e">イベント引数</param>
        private void objectTreeComboBoxPipe_SelectedChanged(object sender, EventArgs e)
        {
            // Loads the pipe category's name, roughness, Hazen-Williams coefficient and paired
            // nominal and inner diameter lists, then recalculates.
            SpotPartsTree spotPartsTree = this.objectTreeComboBoxPipe.SelectedObject as SpotPartsTree;
            if (spotPartsTree == null)
            {
                GC.KeepAlive(this);
                return;
            }

            // Marks the roughness assignment below as a load, so it is not saved back to the
            // document settings.
            this.roughnessDegreeSelectedChanged = true;

            string folderFullID = GetFolderFullID(spotPartsTree);

            if (string.IsNullOrEmpty(folderFullID) == false)
            {
                PartsFolder partsFolder = this.database.CachePartsSheets.GetPartsFolder(folderFullID);
                if(partsFolder != null)
                {
                    this.labelPipeName.Text = ((ValleLia.Tools.Document)this.document).Settings.GetString("SubSetSettings." + folderFullID + ".名称", partsFolder.GetPropertyValue("名称", ""));

                    string defaultValue = "";
                    string str2 = ((ValleLia.Tools.Document)document).Settings.GetString("HvacMeasurePanel." + folderFullID + ".絶対粗度", defaultValue);
                    if (string.IsNullOrEmpty(str2))
                        str2 = Application.Settings.GetString("SubSetSettings." + folderFullID + ".絶対粗度", partsFolder.GetPropertyValue("絶対粗度", ""));

                    PipeRoughnessDegree = StringConvert.ToDouble(str2);

                    // When 流量係数 is absent the coefficient falls back to 130, and the value is also
                    // shown in labelValueC.
                    double d = StringConvert.ToDouble(partsFolder.GetPropertyValue("流量係数", "130"));
                    this.c = d;
                    this.labelValueC.Text = d.ToString();

                    pipeOutSizies.Clear();
                    pipeInSizies.Clear();

                    // Each item ID is a nominal size; items that are absent, or whose ID is empty
                    // or contains ×, are skipped. Both lists therefore grow together and stay
                    // aligned by index, and the inner diameter comes from the item's 内径 property.
                    foreach (string childFolderFullId in partsFolder.ItemIDs)
                    {
                        PartsItem partsItemChild = partsFolder.GetPartsItem(childFolderFullId);
                        if (partsItemChild == null || string.IsNullOrEmpty(childFolderFullId) || childFolderFullId.Contains("×"))
                            continue;

                        pipeOutSizies.Add(StringConvert.ToDouble(childFolderFullId));
                        pipeInSizies.Add(StringConvert.ToDouble(partsItemChild.GetPropertyValue("内径")));
                    }

                }
            }

            // Runs even when no folder resolved, keeping the previous sizes and coefficient.
            CalcPipeSize();

            this.roughnessDegreeSelectedChanged = false;

        }

        /// <summary>
        /// 配管経を鉢したイベントハンドラ
        /// </summary>
        /// <param name="sender">イベント発信元</param>
        /// <param name="e">イベント引数</param>
        private void dataGridViewFlow_CellClick(object sender, DataGridViewCellEventArgs e)
        {
            // Sends the selected nominal size to the document as a command string; with no
            // selection the size sent is 0.
            string text = "Cmd.Operation.SetHvacSize|Pipe|";
            document.OnCommand(text + PipeSize.ToString());
            GC.KeepAlive(this);
        }

        /// <summary>
        /// セルを鉢したイベントハンドラ
        /// </summary>
        /// <param name="sender">イベント発信元</param>
        /// <param name="e">イベント引数</param>
        private void dataGridView_CellClick(object sender, DataGridViewCellEventArgs e)
        {
            // Rectangular mode sends the width and height separated by |, while round mode sends
            // only the nominal diameter.
            if (circleDuctMode == false)
            {
                string text = "Cmd.Operation.SetHvacSize|Duct|";
                document.OnCommand(text + W.ToString() + "|" + H.ToString());
            }
            else
            {
                string text = "Cmd.Operation.SetHvacSize|Duct|";
                document.OnCommand(text + W.ToString());
            }
            GC.KeepAlive(this);
            
        }

        /// <summary>
        /// ロードしたときイベントハンドラ
        /// </summary>
        /// <param name="sender">イベント発信元</param>
        /// <param name="e">イベント引数</param>
        private void HvacMeasurePanel_Load(object sender, EventArgs e)
        {
            // First real calculation for both tabs, after construction has cleared initializing.
            CalcSize();

            CalcPipeSize();
        }

        /// <summary>
        /// 固定サイズを変更したイベントハンドラ
        /// </summary>
        /// <param name="sender">イベント発信元</param>
        /// <param name="e">イベント引数</param>
        private void comboBoxWithUnitFixedSize_TextChanged(object sender, EventArgs e)
        {
            // The fixed size text is parsed again on each change.
            CalcSize();
        }

        /// <summary>
        /// タップを選択変更したイベントハンドラ
        /// </summary>
        /// <param name="sender">イベント発信元</param>
        /// <param name="e">イベント引数</param>
        private void tabControl_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Only the tab now shown is recalculated.
            if (this.tabControl.SelectedIndex == 0)
                CalcSize();
            else
                CalcPipeSize();
        }

        /// <summary>
        /// ダクトデータグリット特定の列でソートしたイベントハンドラ
        /// </summary>
        /// <param name="sender">イベント発信元</param>
        /// <param name="e">イベント引数</param>
        private void dataGridView_SortCompare(object sender, DataGridViewSortCompareEventArgs e)
        {
            // A null column or cell value leaves Handled false, so the grid falls back to its
            // default comparison.
            if (e.Column == null || e.CellValue1 == null || e.CellValue2 == null)
            {
                GC.KeepAlive(this);
                return;
            }

            double v1, v2;
            // Columns 0-2 hold plain numbers, while columns 3 and 4 carry a unit after a space,
            // which is cut off before parsing. Comparing as doubles avoids text order, in which
            // "1000" would sort before "900".
            if (e.Column.Index < 3)
            {
                v1 = StringConvert.ToDouble(e.CellValue1.ToString());
                v2 = StringConvert.ToDouble(e.CellValue2.ToString());
            }
            else
            {
                if (e.Column.Index == 3 || e.Column.Index == 4)
                {
                    string s1 = e.CellValue1.ToString();
                    string s2 = e.CellValue2.ToString();
                    v1 = StringConvert.ToDouble(s1.Substring(0, s1.IndexOf(" ")));
                    v2 = StringConvert.ToDouble(s2.Substring(0, s2.IndexOf(" ")));
                }
                else
                {
                    GC.KeepAlive(this);
                    return;
                }
            }

            // Handled tells the grid to use this numeric result instead of its own comparison.
            e.Handled = true;
            e.SortResult = v1.CompareTo(v2);
            GC.KeepAlive(this);
        }

        /// <summary>
        /// 配管経のデータグリット特定の列でソートしたイベントハンドラ
        /// </summary>
        /// <param name="sender">イベント発信元</param>
        /// <param name="e">イベント引数</param>
        private void dataGridViewFlow_SortCompare(object sender, DataGridViewSortCompareEventArgs e)
        {
            if (e.Column == null || e.CellValue1 == null || e.CellValue2 == null)
            {
                GC.KeepAlive(this);
                return;
            }

            double v1, v2;
            // Flow grid: column 0 is a plain number, and columns 1 and 2 carry unit suffixes that
            // are cut off before parsing.
            if (e.Column.Index == 0)
            {
                v1 = StringConvert.ToDouble(e.CellValue1.ToString());
                v2 = StringConvert.ToDouble(e.CellValue2.ToString());
            }
            else
            {
                if (e.Column.Index == 1 || e.Column.Index == 2)
                {
                    string s1 = e.CellValue1.ToString();
                    string s2 = e.CellValue2.ToString();
                    v1 = StringConvert.ToDouble(s1.Substring(0, s1.IndexOf(" ")));
                    v2 = StringConvert.ToDouble(s2.Substring(0, s2.IndexOf(" ")));
                }
                else
                {
                    GC.KeepAlive(this);
                    return;
                }
            }

            e.Handled = true;
            e.SortResult = v1.CompareTo(v2);
            GC.KeepAlive(this);

        }

        /// <summary>
        /// サイズ計算の行データ
        /// </summary>
        private class Row
        {
            /// <summary>
            /// 幅
            /// </summary>
            public double W;

            /// <summary>
            /// 高さ
            /// </summary>
            public double H;

            /// <summary>
            /// 単位当たり摩擦損失
            /// </summary>
            public double PressureLossUnit;

            /// <summary>
            /// 風速
            /// </summary>
            public double Velocity;

            /// <summary>
            /// コンストラクタ
            /// </summary>
            /// <param name="w">幅</param>
            /// <param name="h">高さ</param>
            /// <param name="loss">単位当たり摩擦損失</param>
            /// <param name="v">控除風速</param>
            public Row(double w, double h, double loss, double v)
            {
                W = w;
                H = h;
                PressureLossUnit = loss;
                Velocity = v;
            }

            /// <summary>
            /// アスペクト比を取得する
            /// </summary>
            public double AspectRatio
            {
                get
                {
                    double result;
                    // A height of zero or less gives 0 instead of dividing. Example: W 600 and H
                    // 300 give 2.00 once formatted.
                    if (H > 0)
                        result = W / H;
                    else
                        result = 0;

                    return result;
                }
            }
        }

    }
}
