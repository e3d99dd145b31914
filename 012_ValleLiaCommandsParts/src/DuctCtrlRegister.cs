/*
 * Provides a Windows Forms panel for placing a diffuser part. The user picks a part from the
 * selected folder, sets opening and frame sizes, and chooses single or double. They can also add a
 * box with its size, neck length, material and insulation, and set air volume and aperture ratio
 * values. The host drives the panel through overrides: OnInitializeCtrl fills the lists,
 * AcquireParameters restores remembered settings under a key prefix, Get/SetSpotPartsParameters
 * move values through a SettingsProvider, IsValid reports bad fields, and UpdateParameters stores
 * settings again. AcquireParameters has to run before any per-item setting is read or written,
 * because it sets previousKey, which PreviousKeyEachItem builds on. Event handlers keep the box
 * size in step with the opening size, keep the enable states consistent, and keep a per-item map
 * of sub-set codes so edits survive a change of list selection.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using static ValleLia.Application;
using ValleLia.Databases;
using ValleLia.Forms;
using ValleLia.Forms.Controls;
using ValleLia.Math;
using ValleLia.Tools;
using Label = System.Windows.Forms.Label;

namespace ValleLia.Commands.Parts
{
    /// <summary>
    /// Acts as the parts control for this part type and also supplies the Enter-key focus order
    /// through IMoveFocusByEnterKey.
    /// </summary>
    public class DuctCtrlRegister : SpotPartsControl, IMoveFocusByEnterKey
    {
        /// <summary>
        /// Opening height: its text is written under the vertical-size key, it is validated as H,
        /// the "h" script parameter sets it, and its changes resize comboBoxHeight.
        /// </summary>
        private ValueBox comboBoxWithHeadline1;
        /// <summary>
        /// Opening width: its text is written under the horizontal-size key, it is validated as W,
        /// the "w" script parameter sets it, and its changes resize comboBoxWidth.
        /// </summary>
        private ValueBox comboBoxWithHeadline2;
        private ValleLia.Forms.Controls.ListBox listBox1;
        private GroupBox groupBox3;
        private GroupBox groupBox1;
        private ValueBox comboBoxPithType;
        private RadioButton radioButtonDouble;
        private RadioButton radioButtonSingle;
        private GroupBox groupBox2;
        /// <summary>
        /// Neck length list (loaded from "Register.NeckLength"); GetDiffuserBoxOffset uses its
        /// value as the box offset on the third axis.
        /// </summary>
        private ValueBox comboBoxWithHeadlineBoxHeight;
        private CheckBox checkBoxBox;
        private ValueBox comboBoxWidth;
        private CheckBox checkBoxInsulation;
        private ValueBox comboBoxInsulationThickness;
        private ValueBox comboBoxDepth;
        private ValueBox comboBoxHeight;
        private ValueBox comboBoxInsulationType;
        private TextBoxWithHeadline textBoxPartsSubSetCode;
        private Label label1;
        private PictureBox pictureBox1;
        private ValueBox comboBoxWithHeadlineMaterial;
        /// <summary>
        /// Moved onto the box checkbox's position in the constructor and shown in its place while
        /// single is selected, when the box can't be turned off.
        /// </summary>
        private Label labelBox;
        /// <summary>
        /// Frame depth; it is validated and stored but no handler reacts to its changes.
        /// </summary>
        private ValueBox comboBoxWithHeadline5;
        private ValueBox comboBoxWithHeadline4;
        private ValueBox comboBoxWithHeadline3;
        private GroupBox groupBox4;
        private ValueBox valueBoxApertureRatio;
        private CheckBox checkBoxAirVolume;
        private ValueBox valueBoxAirVolume;
        private Label label;
        private Label labelSurfaceArea;
        private System.ComponentModel.IContainer components;

        /// <summary>
        /// Sub-set code per parts ItemID, so text typed for one list item is kept when another item
        /// is selected and is written out by UpdateParameters.
        /// </summary>
        private Dictionary<string, string> subSetCodeDictionary;
        /// <summary>
        /// ItemID of the list item whose sub-set code is shown in the text box; null until the
        /// first selection change.
        /// </summary>
        private string selectItemId;

        /// <summary>
        /// Margin added to the opening width when comboBoxWidth is recomputed;
        /// ComboBoxWidth_ValueChanged keeps it as a multiple of 50, and it starts at 0.
        /// </summary>
        private double plusBoxWidthByDiffuserWidth;
        /// <summary>
        /// Margin added to the opening height when comboBoxHeight is recomputed; kept by
        /// ComboBoxHeight_ValueChanged, and it starts at 0.
        /// </summary>
        private double plusBoxWidthByDiffuserHeight;

        /// <summary>
        /// Key prefix given to AcquireParameters; PreviousKeyEachItem combines it with the selected
        /// item, so it stays null until AcquireParameters runs.
        /// </summary>
        private string previousKey;

        public DuctCtrlRegister()
        {
            InitializeComponent();

            DpiHelper.SetupDefaultFont(this);

            this.subSetCodeDictionary = new Dictionary<string, string>();
            this.selectItemId = null;

            // labelBox and checkBoxBox share one spot; checkBoxBox_CheckedChanged shows exactly
            // one of them depending on the single/double choice.
            System.Drawing.Point labelP = this.checkBoxBox.Location;
            this.labelBox.Location = labelP;

            {
                // Material choices come from a named value list; if that list is missing the
                // material box stays empty, and the SelectedIndex values used elsewhere then point
                // at nothing.
                string EachKey = "DiffuserWithBox.Material";
                ValueList   valueList = Application.ValueLists[EachKey];
                if (valueList != null)
                {
                    this.comboBoxWithHeadlineMaterial.Items.AddRange(valueList.GetNameArray());
                }
            }
        }

        /// <summary>
        /// Builds the control tree and wires events. Single starts checked. The opening boxes react
        /// through TextChanged and the frame boxes through ValueChanged. The frame depth, box
        /// depth, neck length and insulation boxes get no change handler.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(DuctCtrlRegister));
            this.comboBoxWithHeadline1 = new ValueBox();
            this.comboBoxWithHeadline2 = new ValueBox();
            this.listBox1 = new ValleLia.Forms.Controls.ListBox();
            this.groupBox3 = new GroupBox();
            this.comboBoxWithHeadline5 = new ValueBox();
            this.comboBoxWithHeadline4 = new ValueBox();
            this.comboBoxWithHeadline3 = new ValueBox();
            this.textBoxPartsSubSetCode = new TextBoxWithHeadline();
            this.groupBox1 = new GroupBox();
            this.label1 = new Label();
            this.pictureBox1 = new PictureBox();
            this.comboBoxPithType = new ValueBox();
            this.radioButtonDouble = new RadioButton();
            this.radioButtonSingle = new RadioButton();
            this.groupBox2 = new GroupBox();
            this.comboBoxWithHeadlineMaterial = new ValueBox();
            this.checkBoxInsulation = new CheckBox();
            this.comboBoxInsulationType = new ValueBox();
            this.comboBoxWithHeadlineBoxHeight = new ValueBox();
            this.comboBoxWidth = new ValueBox();
            this.comboBoxInsulationThickness = new ValueBox();
            this.comboBoxDepth = new ValueBox();
            this.comboBoxHeight = new ValueBox();
            this.groupBox4 = new GroupBox();
            this.labelSurfaceArea = new Label();
            this.label = new Label();
            this.valueBoxApertureRatio = new ValueBox();
            this.checkBoxAirVolume = new CheckBox();
            this.valueBoxAirVolume = new ValueBox();
            this.labelBox = new Label();
            this.checkBoxBox = new CheckBox();
            this.groupBox3.SuspendLayout();
            this.groupBox1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).BeginInit();
            this.groupBox2.SuspendLayout();
            this.groupBox4.SuspendLayout();
            this.SuspendLayout();

            resources.ApplyResources(this.comboBoxWithHeadline1, "comboBoxWithHeadline1");
            this.comboBoxWithHeadline1.Name = "comboBoxWithHeadline1";
            this.comboBoxWithHeadline1.Style = ValueBoxStyle.ComboBox;
            this.comboBoxWithHeadline1.TitleAlwaysEnabled = true;
            this.comboBoxWithHeadline1.ValueType = ValleLia.Forms.Controls.ValueType.Double;
            this.comboBoxWithHeadline1.TextChanged += new EventHandler(this.comboBoxWithHeadline1_TextChanged);

            resources.ApplyResources(this.comboBoxWithHeadline2, "comboBoxWithHeadline2");
            this.comboBoxWithHeadline2.Name = "comboBoxWithHeadline2";
            this.comboBoxWithHeadline2.Style = ValueBoxStyle.ComboBox;
            this.comboBoxWithHeadline2.TitleAlwaysEnabled = true;
            this.comboBoxWithHeadline2.ValueType = ValleLia.Forms.Controls.ValueType.Double;
            this.comboBoxWithHeadline2.TextChanged += new EventHandler(this.comboBoxWithHeadline2_TextChanged);

            resources.ApplyResources(this.listBox1, "listBox1");
            this.listBox1.Name = "listBox1";
            this.listBox1.SelectedIndexChanged += new EventHandler(this.ListBox1_SelectedIndexChanged);
            this.listBox1.ItemDoubleClick += new EventHandler(this.listBox1_ItemDoubleClick);

            resources.ApplyResources(this.groupBox3, "groupBox3");
            this.groupBox3.Controls.Add(this.comboBoxWithHeadline5);
            this.groupBox3.Controls.Add(this.comboBoxWithHeadline4);
            this.groupBox3.Controls.Add(this.comboBoxWithHeadline3);
            this.groupBox3.Controls.Add(this.textBoxPartsSubSetCode);
            this.groupBox3.Controls.Add(this.listBox1);
            this.groupBox3.Controls.Add(this.comboBoxWithHeadline1);
            this.groupBox3.Controls.Add(this.comboBoxWithHeadline2);
            this.groupBox3.Name = "groupBox3";
            this.groupBox3.TabStop = false;

            resources.ApplyResources(this.comboBoxWithHeadline5, "comboBoxWithHeadline5");
            this.comboBoxWithHeadline5.Name = "comboBoxWithHeadline5";
            this.comboBoxWithHeadline5.Style = ValueBoxStyle.ComboBox;
            this.comboBoxWithHeadline5.TitleAlwaysEnabled = true;
            this.comboBoxWithHeadline5.ValueType = ValleLia.Forms.Controls.ValueType.Double;

            resources.ApplyResources(this.comboBoxWithHeadline4, "comboBoxWithHeadline4");
            this.comboBoxWithHeadline4.Name = "comboBoxWithHeadline4";
            this.comboBoxWithHeadline4.Style = ValueBoxStyle.ComboBox;
            this.comboBoxWithHeadline4.TitleAlwaysEnabled = true;
            this.comboBoxWithHeadline4.ValueType = ValleLia.Forms.Controls.ValueType.Double;
            this.comboBoxWithHeadline4.ValueChanged += new EventHandler(this.comboBoxWithHeadline4_ValueChanged);

            resources.ApplyResources(this.comboBoxWithHeadline3, "comboBoxWithHeadline3");
            this.comboBoxWithHeadline3.Name = "comboBoxWithHeadline3";
            this.comboBoxWithHeadline3.Style = ValueBoxStyle.ComboBox;
            this.comboBoxWithHeadline3.TitleAlwaysEnabled = true;
            this.comboBoxWithHeadline3.ValueType = ValleLia.Forms.Controls.ValueType.Double;
            this.comboBoxWithHeadline3.ValueChanged += new EventHandler(this.comboBoxWithHeadline3_ValueChanged);

            resources.ApplyResources(this.textBoxPartsSubSetCode, "textBoxPartsSubSetCode");
            this.textBoxPartsSubSetCode.MaxLength = 32766;
            this.textBoxPartsSubSetCode.Name = "textBoxPartsSubSetCode";

            resources.ApplyResources(this.groupBox1, "groupBox1");
            this.groupBox1.Controls.Add(this.label1);
            this.groupBox1.Controls.Add(this.pictureBox1);
            this.groupBox1.Controls.Add(this.comboBoxPithType);
            this.groupBox1.Controls.Add(this.radioButtonDouble);
            this.groupBox1.Controls.Add(this.radioButtonSingle);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.TabStop = false;

            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";

            resources.ApplyResources(this.pictureBox1, "pictureBox1");
            this.pictureBox1.Name = "pictureBox1";
            this.pictureBox1.TabStop = false;

            resources.ApplyResources(this.comboBoxPithType, "comboBoxPithType");
            this.comboBoxPithType.Name = "comboBoxPithType";
            this.comboBoxPithType.Style = ValueBoxStyle.DropDownList;
            this.comboBoxPithType.TitleAlwaysEnabled = true;
            this.comboBoxPithType.SelectedIndexChanged += new EventHandler(this.comboBoxPithType_SelectedIndexChanged);

            resources.ApplyResources(this.radioButtonDouble, "radioButtonDouble");
            this.radioButtonDouble.Name = "radioButtonDouble";
            this.radioButtonDouble.UseVisualStyleBackColor = true;
            this.radioButtonDouble.CheckedChanged += new EventHandler(this.RadioButtonDouble_CheckedChanged);

            resources.ApplyResources(this.radioButtonSingle, "radioButtonSingle");
            this.radioButtonSingle.Checked = true;
            this.radioButtonSingle.Name = "radioButtonSingle";
            this.radioButtonSingle.TabStop = true;
            this.radioButtonSingle.UseVisualStyleBackColor = true;
            this.radioButtonSingle.CheckedChanged += new EventHandler(this.RadioButtonSingle_CheckedChanged);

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

            resources.ApplyResources(this.comboBoxWithHeadlineMaterial, "comboBoxWithHeadlineMaterial");
            this.comboBoxWithHeadlineMaterial.Name = "comboBoxWithHeadlineMaterial";
            this.comboBoxWithHeadlineMaterial.Style = ValueBoxStyle.DropDownList;
            this.comboBoxWithHeadlineMaterial.TitleAlwaysEnabled = true;
            this.comboBoxWithHeadlineMaterial.ValueType = ValleLia.Forms.Controls.ValueType.Double;
            this.comboBoxWithHeadlineMaterial.SelectedIndexChanged += new EventHandler(this.ComboBoxWithHeadlineMaterial_SelectedIndexChanged);

            resources.ApplyResources(this.checkBoxInsulation, "checkBoxInsulation");
            this.checkBoxInsulation.Name = "checkBoxInsulation";
            this.checkBoxInsulation.UseVisualStyleBackColor = true;
            this.checkBoxInsulation.CheckedChanged += new EventHandler(this.checkBoxInsulation_CheckedChanged);

            resources.ApplyResources(this.comboBoxInsulationType, "comboBoxInsulationType");
            this.comboBoxInsulationType.Name = "comboBoxInsulationType";
            this.comboBoxInsulationType.Style = ValueBoxStyle.DropDownList;

            resources.ApplyResources(this.comboBoxWithHeadlineBoxHeight, "comboBoxWithHeadlineBoxHeight");
            this.comboBoxWithHeadlineBoxHeight.Name = "comboBoxWithHeadlineBoxHeight";
            this.comboBoxWithHeadlineBoxHeight.Style = ValueBoxStyle.ComboBox;
            this.comboBoxWithHeadlineBoxHeight.TitleAlwaysEnabled = true;
            this.comboBoxWithHeadlineBoxHeight.ValueType = ValleLia.Forms.Controls.ValueType.Double;

            resources.ApplyResources(this.comboBoxWidth, "comboBoxWidth");
            this.comboBoxWidth.Name = "comboBoxWidth";
            this.comboBoxWidth.Style = ValueBoxStyle.ComboBox;
            this.comboBoxWidth.TitleAlwaysEnabled = true;
            this.comboBoxWidth.ValueType = ValleLia.Forms.Controls.ValueType.Double;
            this.comboBoxWidth.ValueChanged += new EventHandler(this.ComboBoxWidth_ValueChanged);

            resources.ApplyResources(this.comboBoxInsulationThickness, "comboBoxInsulationThickness");
            this.comboBoxInsulationThickness.Name = "comboBoxInsulationThickness";
            this.comboBoxInsulationThickness.Style = ValueBoxStyle.ComboBox;
            this.comboBoxInsulationThickness.ValueType = ValleLia.Forms.Controls.ValueType.Double;

            resources.ApplyResources(this.comboBoxDepth, "comboBoxDepth");
            this.comboBoxDepth.Name = "comboBoxDepth";
            this.comboBoxDepth.Style = ValueBoxStyle.ComboBox;
            this.comboBoxDepth.TitleAlwaysEnabled = true;
            this.comboBoxDepth.ValueType = ValleLia.Forms.Controls.ValueType.Double;

            resources.ApplyResources(this.comboBoxHeight, "comboBoxHeight");
            this.comboBoxHeight.Name = "comboBoxHeight";
            this.comboBoxHeight.Style = ValueBoxStyle.ComboBox;
            this.comboBoxHeight.TitleAlwaysEnabled = true;
            this.comboBoxHeight.ValueType = ValleLia.Forms.Controls.ValueType.Double;
            this.comboBoxHeight.ValueChanged += new EventHandler(this.ComboBoxHeight_ValueChanged);

            resources.ApplyResources(this.groupBox4, "groupBox4");
            this.groupBox4.Controls.Add(this.labelSurfaceArea);
            this.groupBox4.Controls.Add(this.label);
            this.groupBox4.Controls.Add(this.valueBoxApertureRatio);
            this.groupBox4.Controls.Add(this.checkBoxAirVolume);
            this.groupBox4.Controls.Add(this.valueBoxAirVolume);
            this.groupBox4.Name = "groupBox4";
            this.groupBox4.TabStop = false;

            resources.ApplyResources(this.labelSurfaceArea, "labelSurfaceArea");
            this.labelSurfaceArea.Name = "labelSurfaceArea";

            resources.ApplyResources(this.label, "label");
            this.label.Name = "label";

            resources.ApplyResources(this.valueBoxApertureRatio, "valueBoxApertureRatio");
            this.valueBoxApertureRatio.Name = "valueBoxApertureRatio";
            this.valueBoxApertureRatio.ValueType = ValleLia.Forms.Controls.ValueType.Double;
            this.valueBoxApertureRatio.ValueChanged += new EventHandler(this.ValueBoxApertureRatio_ValueChanged);

            resources.ApplyResources(this.checkBoxAirVolume, "checkBoxAirVolume");
            this.checkBoxAirVolume.Name = "checkBoxAirVolume";
            this.checkBoxAirVolume.UseVisualStyleBackColor = true;
            this.checkBoxAirVolume.CheckedChanged += new EventHandler(this.CheckBoxAirVolume_CheckedChanged);

            resources.ApplyResources(this.valueBoxAirVolume, "valueBoxAirVolume");
            this.valueBoxAirVolume.Name = "valueBoxAirVolume";
            this.valueBoxAirVolume.ValueType = ValleLia.Forms.Controls.ValueType.Double;
            this.valueBoxAirVolume.ValueChanged += new EventHandler(this.ValueBoxAirVolume_ValueChanged);

            resources.ApplyResources(this.labelBox, "labelBox");
            this.labelBox.Name = "labelBox";

            resources.ApplyResources(this.checkBoxBox, "checkBoxBox");
            this.checkBoxBox.Name = "checkBoxBox";
            this.checkBoxBox.UseVisualStyleBackColor = true;
            this.checkBoxBox.CheckedChanged += new EventHandler(this.checkBoxBox_CheckedChanged);

            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = AutoScaleMode.Dpi;
            this.Controls.Add(this.groupBox4);
            this.Controls.Add(this.labelBox);
            this.Controls.Add(this.checkBoxBox);
            this.Controls.Add(this.groupBox2);
            this.Controls.Add(this.groupBox3);
            this.Controls.Add(this.groupBox1);
            this.Name = "DuctCtrlRegister";
            this.groupBox3.ResumeLayout(false);
            this.groupBox1.ResumeLayout(false);
            this.groupBox1.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).EndInit();
            this.groupBox2.ResumeLayout(false);
            this.groupBox4.ResumeLayout(false);
            this.ResumeLayout(false);
        }

        /// <summary>
        /// Key prefix for values kept per parts item (air volume, aperture ratio, surface area),
        /// built from previousKey and the current selection, so each list item remembers its own
        /// simulation values.
        /// </summary>
        private string PreviousKeyEachItem
        {
            get { return SpotPartsCreateArg.GetParametersKeyWidthPartsItem(this.previousKey, this.GetPartsItem()); }
        }

        #region プロパティ
        /// <summary>
        /// Docking スタイルを Fill にすべきか？を得ます
        /// </summary>
        public override bool IsDockStyleFill
        {
            // Always asks the host to fill the available area with this panel.
            get { return true; }
        }

        #endregion

        #region 構築・破棄
        /// <summary>
        /// Designer components are released only on an explicit Dispose; the base class then
        /// releases the rest.
        /// </summary>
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
        #endregion

        #region オーバーライド メソッド
        /// <summary>
        /// ハンドラー経由で呼び出される初期化ルーチン。
        /// </summary>
        public override void OnInitializeCtrl()
        {
            // Any exception stops the set-up at the step where it occurred and is swallowed, so
            // later lists may be left unfilled.
            try
            {
                // リストボックス初期化
                this.listBox1.Items.Clear();
                // 配管部材フォルダ
                PartsFolder folder = this.Arg.SelectPartsFolder;
                // With no selected folder the part list stays empty and no selection is made.
                if (folder != null)
                {
                    // フォルダに含まれる配管部材ID
                    foreach (string partsID in folder.ItemIDs)
                    {
                        // 配管部材項目
                        PartsItem item = folder.GetPartsItem(partsID);
                        // IDs that resolve to no item are skipped, so the list holds only real
                        // PartsItem objects.
                        if (item == null)
                        {
                            continue;
                        }
                        // リストボックスに加える
                        this.listBox1.Items.Add(item);
                    }
                    // 配管部材が存在
                    if (this.listBox1.Items.Count > 0)
                    {
                        // Selecting the first item loads its sub-set code and simulation values
                        // through ListBox1_SelectedIndexChanged.
                        this.listBox1.SelectedIndex = 0;
                    }
                }

                ValueList   valueList;

                // Supply/exhaust kinds come from the "DiffuserKind" value list; their index also
                // picks the mark image in comboBoxPithType_SelectedIndexChanged.
                valueList = Application.ValueLists["DiffuserKind"];
                if (valueList != null)
                {
                    comboBoxPithType.Items.AddRange(((List<ValueListItem>)valueList).ToArray());
                }

                // The order of these two entries matters: index 0 is written as InsulationType
                // false and index 1 as true, and SetSpotPartsParameters maps the boolean back to
                // these indices.
                string EachItem1 = "内貼り";
                this.comboBoxInsulationType.Items.Add(EachItem1);

                string EachItem = "外貼り";
                this.comboBoxInsulationType.Items.Add(EachItem);

                // Each size box gets its preset values from its own named value list; the boxes
                // are ComboBox style, so other values can still be typed.
                SetComboBoxItem(this.comboBoxWithHeadline1, "Register.Width");
                SetComboBoxItem(this.comboBoxWithHeadline2, "Register.Height");
                SetComboBoxItem(this.comboBoxWithHeadline3, "Register.FrameWidth");
                SetComboBoxItem(this.comboBoxWithHeadline4, "Register.FrameHeight");
                SetComboBoxItem(this.comboBoxWithHeadline5, "Register.FrameDepth");
                SetComboBoxItem(this.comboBoxWidth, "Register.BoxWidth");
                SetComboBoxItem(this.comboBoxHeight, "Register.BoxHeight");
                SetComboBoxItem(this.comboBoxDepth, "Register.BoxDepth");
                SetComboBoxItem(this.comboBoxInsulationThickness, "Register.BoxInsulation");
                SetComboBoxItem(this.comboBoxWithHeadlineBoxHeight, "Register.NeckLength");

                // When an existing part is edited the box and simulation sections are hidden and
                // the box is forced off, matching the early returns in checkBoxBox_CheckedChanged,
                // UpdateParameters and GetImagePath.
                if (this.Arg.IsEdit)
                {
                    this.checkBoxBox.Checked = false;
                    this.checkBoxBox.Visible = false;
                    this.groupBox2.Visible = false;
                    this.groupBox4.Visible = false;
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// 配管ファミリに対応するパラメータをハンドラーから得ます。
        /// </summary>
        public override SettingsProvider GetSpotPartsParameters()
        {
            SettingsProvider paramaters = new SettingsProvider();

            const string ITEM_WidthSub = "略号";
            // The size and frame values go out as the raw box text, while the box sizes below go
            // out as parsed doubles.
            paramaters.set_String(ITEM_WidthSub, this.textBoxPartsSubSetCode.Text);

            const string ITEM_Height = "縦サイズ";
            // The vertical-size key takes comboBoxWithHeadline1 and the horizontal-size key takes
            // comboBoxWithHeadline2.
            paramaters.set_String(ITEM_Height, this.comboBoxWithHeadline1.Text);

            const string ITEM_Width = "横サイズ";
            paramaters.set_String(ITEM_Width, this.comboBoxWithHeadline2.Text);

            const string ITEM_FW = "FW(外枠の横)";
            paramaters.set_String(ITEM_FW, this.comboBoxWithHeadline3.Text);

            const string ITEM_FH = "FH(外枠の縦)";
            paramaters.set_String(ITEM_FH, this.comboBoxWithHeadline4.Text);

            const string ITEM_FD = "FD(外枠の厚み)";
            paramaters.set_String(ITEM_FD, this.comboBoxWithHeadline5.Text);

            const string ITEM_WidthSize = "WidthSize";
            paramaters.set_Double(ITEM_WidthSize, this.comboBoxWidth.ValueDouble);

            const string ITEM_HeightSize = "HeightSize";
            paramaters.set_Double(ITEM_HeightSize, this.comboBoxHeight.ValueDouble);

            const string ITEM_DepthSize = "DepthSize";
            paramaters.set_Double(ITEM_DepthSize, this.comboBoxDepth.ValueDouble);

            // Any index but 0, including -1 for no selection, is written as true.
            byte insulationType = (this.comboBoxInsulationType.SelectedIndex == 0 ? (byte)0 : (byte)1);
            const string ITEM_InsulationType = "InsulationType";
            paramaters.set_Boolean(ITEM_InsulationType, insulationType != 0);

            const string ITEM_BoxInsulationThickness = "InsulationThickness";

            // With the insulation checkbox off, a thickness of 0 is written whatever the box
            // holds; SetSpotPartsParameters reads a thickness of 0 back as unchecked.
            double insulationThickness = 0.0;
            if (this.checkBoxInsulation.Checked)
            {
                insulationThickness = this.comboBoxInsulationThickness.ValueDouble;
            }
            paramaters.set_Double(ITEM_BoxInsulationThickness, insulationThickness);
            // The flag is written only for single; for double the key is left out rather than set
            // to false.
            if (this.radioButtonSingle.Checked)
            {
                //板1枚
                const string ITEM_HidePlaneSingle = "HidePlaneSingle";
                paramaters.set_Boolean(ITEM_HidePlaneSingle, true);
            }

            const string ITEM_PithType = "給排の区別";
            paramaters.set_String(ITEM_PithType, this.comboBoxPithType.Value);

            return paramaters;
        }

        /// <summary>
        /// ハンドラーに対して配管ファミリに対応するパラメータを適用します。
        /// </summary>
        public override void SetSpotPartsParameters(SettingsProvider prms)
        {
            {
                // The list item matching the default part ID is selected before any field is
                // filled, so that the values read from prms afterwards override whatever the
                // selection change put into the boxes.
                PartsID partsID = Arg.DefaultPartsID;
                if (partsID != null)
                {
                    for (int i = 0; i < this.listBox1.Items.Count; ++i)
                    {
                        if (partsID.IsEqual(((PartsItem)this.listBox1.Items[i]).PartsID))
                        {
                            this.listBox1.SelectedIndex = i;
                            break;
                        }
                    }
                }
            }

            // The return value is ignored.
            this.GetPartsItem();

            {
                const string ITEM_WidthSub = "略号";
                // Each read uses the box's current value as the default, so a key missing from
                // prms leaves that box as it is.
                this.textBoxPartsSubSetCode.Text = prms.GetString(ITEM_WidthSub, this.textBoxPartsSubSetCode.Text);
            }
            {
                const string ITEM_Height = "縦サイズ";
                this.comboBoxWithHeadline1.ValueDouble = prms.GetDouble(ITEM_Height, this.comboBoxWithHeadline1.ValueDouble);
            }
            {
                const string ITEM_Width = "横サイズ";
                this.comboBoxWithHeadline2.ValueDouble = prms.GetDouble(ITEM_Width, this.comboBoxWithHeadline2.ValueDouble);
            }
            {
                const string ITEM_FW = "FW(外枠の横)";
                this.comboBoxWithHeadline3.ValueDouble = prms.GetDouble(ITEM_FW, this.comboBoxWithHeadline3.ValueDouble);
            }
            {
                const string ITEM_FH = "FH(外枠の縦)";
                this.comboBoxWithHeadline4.ValueDouble = prms.GetDouble(ITEM_FH, this.comboBoxWithHeadline4.ValueDouble);
            }
            {
                const string ITEM_FD = "FD(外枠の厚み)";
                this.comboBoxWithHeadline5.ValueDouble = prms.GetDouble(ITEM_FD, this.comboBoxWithHeadline5.ValueDouble);
            }
            {
                // Single/double comes from the command argument, not from prms; double is then set
                // to the opposite, so exactly one radio button ends up checked.
                byte single = this.Arg.SingleType == SpotPartsCommandArg.SingleTypes.Single ? (byte)1 : (byte)0;
                this.radioButtonSingle.Checked = (single != 0);
            }
            {
                byte single = !this.radioButtonSingle.Checked ? (byte)1 : (byte)0;
                this.radioButtonDouble.Checked = (single != 0);
            }
            {
                const string ITEM_PithType = "給排の区別";
                // A missing pith-type key falls back to a fixed default value rather than to the
                // current selection.
                this.comboBoxPithType.Value = prms.GetString(ITEM_PithType, "吹出口");
            }
            {
                const string ITEM_WidthSize = "WidthSize";
                this.comboBoxWidth.ValueDouble = prms.GetDouble(ITEM_WidthSize, this.comboBoxWidth.ValueDouble);
            }
            {
                const string ITEM_HeightSize = "HeightSize";
                this.comboBoxHeight.ValueDouble = prms.GetDouble(ITEM_HeightSize, this.comboBoxHeight.ValueDouble);
            }
            {
                const string ITEM_DepthSize = "DepthSize";
                this.comboBoxDepth.ValueDouble = prms.GetDouble(ITEM_DepthSize, this.comboBoxDepth.ValueDouble);
            }
            {
                const string ITEM_InsulationType = "InsulationType";
                // Maps the boolean back to the insulation type entries: true (the default) selects
                // index 1, false selects index 0.
                int value = prms.GetBoolean(ITEM_InsulationType, true) ? 1 : 0;
                this.comboBoxInsulationType.SelectedIndex = value;
            }
            {
                const string ITEM_InsulationThickness = "InsulationThickness";
                this.comboBoxInsulationThickness.ValueDouble = prms.GetDouble(ITEM_InsulationThickness, this.comboBoxInsulationThickness.ValueDouble);
                // The checkbox follows the thickness: for example, 25 checks it and 0 clears it,
                // which mirrors GetSpotPartsParameters writing 0 when unchecked.
                byte check = (this.comboBoxInsulationThickness.ValueDouble > 0.0D) ? (byte)1 : (byte)0;
                this.checkBoxInsulation.Checked = (check != 0);
            }
        }

        /// <summary>
        /// URLスクリプトパラメータのハンドラー関連処理。
        /// </summary>
        public override bool SetRebroScriptParameter(string paramID, string value)
        {
            int index;

            // Each branch returns true when it handled the value and false when the value was
            // rejected; unknown IDs go to the base class.
            if (paramID == "partsid")
            {
                PartsID partsID = new PartsID(value);

                // A usable ID returns true even when no list item matches it; in that case the
                // selection is left unchanged.
                if (!partsID.IsEmpty() && !partsID.IsEmptyItemID())
                {
                    for (index = 0; index < this.listBox1.Items.Count; ++index)
                    {
                        if (partsID.IsEqual(((PartsItem)this.listBox1.Items[index]).PartsID))
                        {
                            this.listBox1.SelectedIndex = index;
                            break;
                        }
                    }
                    return true;
                }
                else
                {
                    return false;
                }
            }
            else if (paramID == "sd")
            {
                // Only the exact strings "Double" and "Single" are accepted, with that case.
                if (value == "Double")
                {
                    this.radioButtonDouble.Checked = true;
                    return true;
                }
                else if (value == "Single")
                {
                    this.radioButtonSingle.Checked = true;
                    return true;
                }
                return false;
            }
            else if (paramID == "se")
            {
                // The value must match one of the pith-type entries; otherwise the selection is
                // kept and false is returned.
                index = this.comboBoxPithType.IndexOfValue(value);
                if (index < 0)
                {
                    return false;
                }
                this.comboBoxPithType.SelectedIndex = index;
                return true;
            }
            else if (paramID == "w")
            {
                // The value is rounded to whole units first; a result below 0.001, such as 0, a
                // negative number or 0.0004, is rejected and the box is left alone. For example
                // "299.6" becomes 300.
                double dblW = Calc.Round(StringConvert.ToDouble(value), 0);
                if (dblW < 0.001)
                {
                    return false;
                }
                this.comboBoxWithHeadline2.ValueDouble = dblW;
                return true;
            }
            else if (paramID == "h")
            {
                double dblH = Calc.Round(StringConvert.ToDouble(value), 0);
                if (dblH < 0.001)
                {
                    return false;
                }
                this.comboBoxWithHeadline1.ValueDouble = dblH;
                return true;
            }
            else if (paramID == "box")
            {
                // Only the exact strings "True" and "False" are accepted.
                if (value == "True")
                {
                    this.checkBoxBox.Checked = true;
                }
                else if (value == "False")
                {
                    this.checkBoxBox.Checked = false;
                }
                else
                {
                    return false;
                }
                return true;
            }
            else
            {
                return base.SetRebroScriptParameter(paramID, value);
            }
        }

        /// <summary>
        /// 配管部材項目を得ます。
        /// </summary>
        public override PartsItem GetPartsItem()
        {
            // The result is null if nothing is selected or the selection is not a PartsItem.
            if (this.listBox1.SelectedItems.Count == 0)
            {
                return null;
            }

            return this.listBox1.SelectedItems[0] as PartsItem;
        }

        /// <summary>
        /// 設定値の前回値を取得。
        /// </summary>
        public override void AcquireParameters(string prmKey)
        {
            int n;
            string paramValue = null;
            // Stored first because PreviousKeyEachItem, used by SetSimulationDiffuser at the end,
            // is built from it.
            this.previousKey = prmKey;

            {
                string paramKey = "list";
                // A stored index outside the current list (for example after the folder has fewer
                // items) is ignored and the existing selection is kept.
                n = Parameters.GetInt32(prmKey + paramKey, 0);
                if (0 <= n && n < this.listBox1.Items.Count)
                {
                    this.listBox1.SelectedIndex = n;
                }
            }

            {
                string     paramKey = "Single";
                // A missing key gives false, which selects double; double is then set to the
                // opposite of single, so only one stays checked.
                this.radioButtonSingle.Checked = Parameters.GetBoolean(prmKey + paramKey, false);
            }
            {
                byte single = 1;
                single = !this.radioButtonSingle.Checked ? (byte)1 : (byte)0;
                this.radioButtonDouble.Checked = (single != 0);
            }
            {
                string   paramKey = "PithType";
                n = Parameters.GetInt32(prmKey + paramKey, 0);
                if (0 <= n && n < this.comboBoxPithType.Items.Count)
                {
                    this.comboBoxPithType.SelectedIndex = n;
                }
            }
            {
                string     paramKey = "comboBoxWithHeadline1";
                this.comboBoxWithHeadline1.ValueDouble = Parameters.GetDouble(prmKey + paramKey, this.comboBoxWithHeadline1.ValueDouble);
            }
            {
                string     paramKey = "comboBoxWithHeadline2";
                this.comboBoxWithHeadline2.ValueDouble = Parameters.GetDouble(prmKey + paramKey, this.comboBoxWithHeadline2.ValueDouble);
            }
            {
                string     paramKey = "comboBoxWithHeadline3";
                this.comboBoxWithHeadline3.ValueDouble = Parameters.GetDouble(prmKey + paramKey, this.comboBoxWithHeadline3.ValueDouble);
            }
            {
                string     paramKey = "comboBoxWithHeadline4";
                this.comboBoxWithHeadline4.ValueDouble = Parameters.GetDouble(prmKey + paramKey, this.comboBoxWithHeadline4.ValueDouble);
            }
            {
                string     paramKey = "comboBoxWithHeadline5";
                this.comboBoxWithHeadline5.ValueDouble = Parameters.GetDouble(prmKey + paramKey, this.comboBoxWithHeadline5.ValueDouble);
            }
            {
                string     paramKey = "Height";
                this.comboBoxHeight.ValueDouble = Parameters.GetDouble(prmKey + paramKey, this.comboBoxHeight.ValueDouble);
            }
            {
                string     paramKey = "Width";
                this.comboBoxWidth.ValueDouble = Parameters.GetDouble(prmKey + paramKey, this.comboBoxWidth.ValueDouble);
            }
            {
                string     paramKey = "Depth";
                this.comboBoxDepth.ValueDouble = Parameters.GetDouble(prmKey + paramKey, this.comboBoxDepth.ValueDouble);
            }
            {
                string     paramKey = "Insulation";
                // Insulation defaults to on when nothing has been stored under this prefix.
                this.checkBoxInsulation.Checked = Parameters.GetBoolean(prmKey + paramKey, true);
            }
            {
                string     paramKey = "InsulationThickness";
                this.comboBoxInsulationThickness.ValueDouble = Parameters.GetDouble(prmKey + paramKey, this.comboBoxInsulationThickness.ValueDouble);
            }
            {
                string     paramKey = "BoxElevation";
                this.comboBoxWithHeadlineBoxHeight.ValueDouble = Parameters.GetDouble(prmKey + paramKey, this.comboBoxWithHeadlineBoxHeight.ValueDouble);
            }
            {
                string  paramKey = "InsulationType";
                this.comboBoxInsulationType.SelectedIndex = Parameters.GetInt32(prmKey + paramKey, 0);
            }
            {
                string     paramKey = "Box";
                this.checkBoxBox.Checked = Parameters.GetBoolean(prmKey + paramKey, false);
            }
            {
                string   paramKey = "BoxCardboard";
                this.comboBoxWithHeadlineMaterial.SelectedIndex = Parameters.GetInt32(prmKey + paramKey, 0);
            }

            // Called directly because setting Checked to its current value raises no
            // CheckedChanged, and the enable and visibility states still have to match the
            // restored values.
            this.checkBoxBox_CheckedChanged(this, null);

            // Loads each item's stored sub-set code under prefix + "SubSetCode." + ItemID into the
            // map; only the selected item's code is copied into the text box.
            for (n = 0; n < this.listBox1.Items.Count; ++n)
            {
                PartsItem partsItem = this.listBox1.Items[n] as PartsItem;

                paramValue = null;

                string id = partsItem.ItemID;

                {
                    string paramKey = "SubSetCode.";
                    if (Parameters.GetValue(prmKey + paramKey + id, ref paramValue))
                    {
                        this.subSetCodeDictionary[partsItem.ItemID] = paramValue;

                        if (n == this.listBox1.SelectedIndex)
                        {
                            this.textBoxPartsSubSetCode.Text = paramValue;
                        }
                    }
                }
            }

            // Runs last, after the list selection is restored, so the per-item values are read for
            // the item that ends up selected.
            SetSimulationDiffuser();
        }
        /// <summary>
        /// 設定値を記憶。
        /// </summary>
        public override void UpdateParameters(string prmKey)
        {
            // Nothing is remembered while an existing part is edited.
            if (this.Arg.IsEdit)
            {
                return;
            }

            {
                string   paramKey = "list";
                // The keys written here are the same ones AcquireParameters reads, so a stored
                // selection index of -1 is skipped there by its range check.
                Parameters.set_Int32(prmKey + paramKey, this.listBox1.SelectedIndex);
            }

            {
                string     paramKey = "Single";
                Parameters.set_Boolean(prmKey + paramKey, this.radioButtonSingle.Checked);
            }
            {
                string   paramKey = "PithType";
                Parameters.set_Int32(prmKey + paramKey, this.comboBoxPithType.SelectedIndex);
            }
            {
                string     paramKey = "comboBoxWithHeadline1";
                Parameters.set_Double(prmKey + paramKey, this.comboBoxWithHeadline1.ValueDouble);
            }
            {
                string     paramKey = "comboBoxWithHeadline2";
                Parameters.set_Double(prmKey + paramKey, this.comboBoxWithHeadline2.ValueDouble);
            }
            {
                string     paramKey = "comboBoxWithHeadline3";
                Parameters.set_Double(prmKey + paramKey, this.comboBoxWithHeadline3.ValueDouble);
            }
            {
                string     paramKey = "comboBoxWithHeadline4";
                Parameters.set_Double(prmKey + paramKey, this.comboBoxWithHeadline4.ValueDouble);
            }
            {
                string     paramKey = "comboBoxWithHeadline5";
                Parameters.set_Double(prmKey + paramKey, this.comboBoxWithHeadline5.ValueDouble);
            }
            {
                string     paramKey = "Height";
                Parameters.set_Double(prmKey + paramKey, this.comboBoxHeight.ValueDouble);
            }
            {
                string     paramKey = "Width";
                Parameters.set_Double(prmKey + paramKey, this.comboBoxWidth.ValueDouble);
            }
            {
                string     paramKey = "Depth";
                Parameters.set_Double(prmKey + paramKey, this.comboBoxDepth.ValueDouble);
            }
            {
                string     paramKey = "Insulation";
                Parameters.set_Boolean(prmKey + paramKey, this.checkBoxInsulation.Checked);
            }
            {
                string     paramKey = "InsulationThickness";
                Parameters.set_Double(prmKey + paramKey, this.comboBoxInsulationThickness.ValueDouble);
            }
            {
                string  paramKey = "InsulationType";
                Parameters.set_Int32(prmKey + paramKey, this.comboBoxInsulationType.SelectedIndex);
            }
            {
                string     paramKey = "Box";
                Parameters.set_Boolean(prmKey + paramKey, this.checkBoxBox.Checked);
            }
            {
                string   paramKey = "BoxCardboard";
                Parameters.set_Int32(prmKey + paramKey, this.comboBoxWithHeadlineMaterial.SelectedIndex);

            }
            {
                string     paramKey = "BoxElevation";
                Parameters.set_Double(prmKey + paramKey, this.comboBoxWithHeadlineBoxHeight.ValueDouble);
            }

            string id;

            // The text box holds unsaved edits for the current item only, so they go into the map
            // before the map is written out.
            if (selectItemId != null)
            {
                id = selectItemId;
                subSetCodeDictionary[id] = this.textBoxPartsSubSetCode.Text;
            }
            foreach (string key in subSetCodeDictionary.Keys)
            {
                string value = subSetCodeDictionary[key];

                // Null codes are skipped, so no key is written for them.
                if (value == null)
                {
                    continue;
                }

                {
                    string paramKey = "SubSetCode.";
                    Parameters.set_String(prmKey + paramKey + key, value);
                }
            }

            {
                string  paramKey = "IsAirVolume";
                // These four values go under the per-item prefix, so they are remembered
                // separately for each selected part.
                Parameters.set_Boolean(this.PreviousKeyEachItem + paramKey, checkBoxAirVolume.Checked);
            }
            {
                string  paramKey = "AirVolume";
                Parameters.set_Double(this.PreviousKeyEachItem + paramKey, StringConvert.ToDouble(this.valueBoxAirVolume.Value));
            }
            {
                string  paramKey = "SurfaceArea";
                Parameters.set_String(this.PreviousKeyEachItem + paramKey, this.labelSurfaceArea.Text);
            }
            {
                string  paramKey = "ApertureRatio";
                Parameters.set_String(this.PreviousKeyEachItem + paramKey, this.valueBoxApertureRatio.Value);
            }
        }

        /// <summary>
        /// 配管ファミリの断の種類を得ます。
        /// </summary>
        public override SpotPartsCommandArg.SingleTypes GetSingleType()
        {
            // Single only when its radio button is checked; anything else counts as double.
            if (this.radioButtonSingle.Checked)
            {
                return SpotPartsCommandArg.SingleTypes.Single;
            }
            return SpotPartsCommandArg.SingleTypes.Double;
        }

        /// <summary>
        /// 作図ダイアログで入力された要素が妥当であるか判定します。
        /// </summary>
        public override StringCollection IsValid()
        {
            // 必ず定義されるもの
            StringCollection invalids = new StringCollection();

            // Returns the names of the bad fields; an empty collection means every check passed. A
            // size fails when its text is empty or its value is 0 or less.
            if (String.IsNullOrEmpty(this.comboBoxWithHeadline2.Text) || this.comboBoxWithHeadline2.ValueDouble <= 0.0)
            {
                invalids.Add("W(横)");
            }
            if (String.IsNullOrEmpty(this.comboBoxWithHeadline1.Text) || this.comboBoxWithHeadline1.ValueDouble <= 0.0)
            {
                invalids.Add("H(縦)");
            }
            if (String.IsNullOrEmpty(this.comboBoxWithHeadline3.Text) || this.comboBoxWithHeadline3.ValueDouble <= 0.0)
            {
                invalids.Add("FW(外枠の横)");
            }
            if (String.IsNullOrEmpty(this.comboBoxWithHeadline4.Text) || this.comboBoxWithHeadline4.ValueDouble <= 0.0)
            {
                invalids.Add("FH(外枠の縦)");
            }
            if (String.IsNullOrEmpty(this.comboBoxWithHeadline5.Text) || this.comboBoxWithHeadline5.ValueDouble <= 0.0)
            {
                invalids.Add("FD(外枠の厚み)");
            }
            // Air volume is checked only while its checkbox is on; the aperture ratio is checked
            // every time.
            if (this.checkBoxAirVolume.Checked && !this.IsValidSimulationDiffuser(this.valueBoxAirVolume.Value))
            {
                invalids.Add("風量");
            }
            if (!this.IsValidSimulationDiffuser(this.valueBoxApertureRatio.Value))
            {
                invalids.Add("開口比");
            }
            // The box fields matter only with a box: its three sizes must be at least 1.0, while
            // the neck length only has to be above 0.
            if (this.checkBoxBox.Checked)
            {
                if (String.IsNullOrEmpty(this.comboBoxHeight.Text) || this.comboBoxHeight.ValueDouble < 1.0)
                {
                    invalids.Add("BW(幅)");
                }
                if (String.IsNullOrEmpty(this.comboBoxWidth.Text) || this.comboBoxWidth.ValueDouble < 1.0)
                {
                    invalids.Add("BL(長さ)");
                }
                if (String.IsNullOrEmpty(this.comboBoxDepth.Text) || this.comboBoxDepth.ValueDouble < 1.0)
                {
                    invalids.Add("BH(厚み)");
                }
                if (String.IsNullOrEmpty(this.comboBoxWithHeadlineBoxHeight.Text) || this.comboBoxWithHeadlineBoxHeight.ValueDouble <= 0.0)
                {
                    invalids.Add("LH(高さ)");
                }

                // Thickness is required only when insulation is both enabled (box on and material
                // index 0) and checked.
                if (this.checkBoxInsulation.Enabled && this.checkBoxInsulation.Checked)
                {
                    if (String.IsNullOrEmpty(this.comboBoxInsulationThickness.Text) || this.comboBoxInsulationThickness.ValueDouble <= 0.0)
                    {
                        invalids.Add("保温");
                    }
                }
            }

            return invalids;
        }

        /// <summary>
        /// 配管部材コントロールに対応するイメージパスを得ます。
        /// </summary>
        public override string GetImagePath()
        {
            string path = base.GetImagePath();

            // Adds the suffix to the base path, for example "X" becomes "XWithBox", so the preview
            // shows the box variant; in edit mode the plain image is kept.
            if (this.checkBoxBox.Checked && !this.Arg.IsEdit)
            {
                path = path + "WithBox";
            }

            return path;
        }

        #endregion

        #region Valvavan CADのEnterキーで次の項目に移行するイベント実装
        public virtual void MoveFocusByEnterKey(MoveFocusByEnterKeyGroupList list)
        {
            // Enter moves focus through these controls in the order they are added here, from the
            // pith type through the opening and frame sizes to the box fields.
            list.Add(this.comboBoxPithType, 0);

            list.Add(this.textBoxPartsSubSetCode, 0);

            list.Add(this.comboBoxWithHeadline2, 0);
            list.Add(this.comboBoxWithHeadline1, 0);
            list.Add(this.comboBoxWithHeadline3, 0);
            list.Add(this.comboBoxWithHeadline4, 0);
            list.Add(this.comboBoxWithHeadline5, 0);

            list.Add(this.valueBoxAirVolume, 0);
            list.Add(this.valueBoxApertureRatio, 0);

            list.Add(this.comboBoxWidth, 0);
            list.Add(this.comboBoxHeight, 0);
            list.Add(this.comboBoxDepth, 0);
            list.Add(this.comboBoxWithHeadlineBoxHeight, 0);
            list.Add(this.comboBoxInsulationType, 0);
            list.Add(this.comboBoxInsulationThickness, 0);
            list.Add(this.comboBoxWithHeadlineMaterial, 0);
        }
        #endregion




        public override bool GetDiffuserBoxChecked()
        {
            return this.checkBoxBox.Checked;
        }
        public override PartsItem GetDiffuserBoxPartsItem()
        {
            // The box size goes out as width, height, depth, in that order.
            List <double>  list = new List<double>();
            list.Add(this.comboBoxWidth.ValueDouble);
            list.Add(this.comboBoxHeight.ValueDouble);
            list.Add(this.comboBoxDepth.ValueDouble);

            // Only material index 1 is passed as true; index 0 or no selection gives false.
            byte material = (this.comboBoxWithHeadlineMaterial.SelectedIndex == 1) ? (byte)1 : (byte)0;
            return GetDiffuserBoxPartsItem(material != 0, list.ToArray());
        }
        public override Point GetDiffuserBoxOffset()
        {
            // The box sits at the neck length along the third axis and at zero on the other two.
            Point offset = new Point(0, 0, this.comboBoxWithHeadlineBoxHeight.ValueDouble);
            return offset;
        }

        public override void SetSimulationDiffuser()
        {
            {
                string paramKey = "IsAirVolume";
                // Each value is read under the per-item prefix; setting these controls can raise
                // their change handlers, which write the same value back under the same key.
                this.checkBoxAirVolume.Checked = Parameters.GetBoolean(this.PreviousKeyEachItem + paramKey, false);
            }
            {
                string paramKey = "AirVolume";
                // Without a stored air volume the default comes from the selected part item.
                double def = this.GetDefDiffuserAirVolume(this.GetPartsItem());
                this.valueBoxAirVolume.Value = Parameters.GetDouble(this.PreviousKeyEachItem + paramKey, def).ToString();
            }
            {
                string paramKey = "ApertureRatio";
                this.valueBoxApertureRatio.Value = Parameters.GetString(this.PreviousKeyEachItem + paramKey, this.GetDefDiffuserApertureRatio(this.GetPartsItem()));
            }

            // The surface area label and the air volume enable state are refreshed after loading,
            // because they depend on the values just set.
            this.SetSurfaceArea();
            this.SetSimulationEnabled();
        }

        private void SetSimulationEnabled()
        {
            // Air volume can be edited only while its checkbox is on.
            this.valueBoxAirVolume.Enabled = this.checkBoxAirVolume.Checked;
        }

        private void SetSurfaceArea()
        {
            // 20 is taken off each opening size before the area text is built; for example 300 and
            // 200 become 280 and 180.
            double w = this.comboBoxWithHeadline1.ValueDouble - 20.0;
            double h = this.comboBoxWithHeadline2.ValueDouble - 20.0;

            // The value from comboBoxWithHeadline2 is passed first and the value from
            // comboBoxWithHeadline1 second.
            this.labelSurfaceArea.Text = GetDiffuserSurfaceAreaText(h, w);
        }


        private void ListBox1_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Saves the text typed for the item being left under its ID before the selection moves
            // on.
            if (this.selectItemId != null)
            {
                subSetCodeDictionary[this.selectItemId] = this.textBoxPartsSubSetCode.Text;
            }
            {
                PartsItem partsItem = this.GetPartsItem();
                string id = partsItem.ItemID;
                this.selectItemId = id;
                // On the first visit to an item its map entry is seeded from its own sub-set code
                // property, if it has one.
                if (!subSetCodeDictionary.ContainsKey(id))
                {
                    string s = partsItem.GetPropertyValue("略号");
                    if (s != null)
                    {
                        subSetCodeDictionary[this.selectItemId] = s;
                    }
                }
                // With no map entry, for example when the item has no such property, the text box
                // keeps its previous text.
                if (subSetCodeDictionary.ContainsKey(this.selectItemId))
                {
                    this.textBoxPartsSubSetCode.Text = subSetCodeDictionary[this.selectItemId];
                }
            }

            // Loads the newly selected item's own air volume, aperture ratio and surface area.
            this.SetSimulationDiffuser();
        }

        private void checkBoxBox_CheckedChanged(object sender, EventArgs e)
        {
            // In edit mode the box controls are hidden by OnInitializeCtrl, so their states are
            // not touched.
            if (this.Arg.IsEdit)
            {
                return;
            }
            // Single forces the box on. If it was off, setting it raises this handler again; that
            // second run finds it already checked and makes no further change.
            if (this.radioButtonSingle.Checked)
            {
                this.checkBoxBox.Checked = true;
            }
            {
                byte b = (byte)(!this.radioButtonSingle.Checked ? 1 : 0);
                // The box checkbox is shown only for double; for single, labelBox takes its place.
                this.checkBoxBox.Visible = (b != 0);
            }
            this.labelBox.Visible = this.radioButtonSingle.Checked;

            bool b2        = this.checkBoxBox.Checked;
            this.comboBoxWithHeadlineBoxHeight.Enabled     = b2;
            this.comboBoxWidth.Enabled         = b2;
            // Insulation is offered only for material index 0, and its type and thickness also
            // need the insulation checkbox to be on.
            this.checkBoxInsulation.Enabled    = b2 && (this.comboBoxWithHeadlineMaterial.SelectedIndex == 0);
            this.comboBoxInsulationType.Enabled = b2 && this.checkBoxInsulation.Checked && (this.comboBoxWithHeadlineMaterial.SelectedIndex == 0);
            this.comboBoxInsulationThickness.Enabled = b2 && this.checkBoxInsulation.Checked && (this.comboBoxWithHeadlineMaterial.SelectedIndex == 0);
            this.comboBoxDepth.Enabled         = b2;
            this.comboBoxHeight.Enabled        = b2;
            this.comboBoxWithHeadlineMaterial.Enabled = b2;

            // Raised because GetImagePath depends on the box state.
            raise_ImageChanged(this, null);
        }

        private void checkBoxInsulation_CheckedChanged(object sender, EventArgs e)
        {
            {
                // Type and thickness can be edited only while both insulation and the box are
                // checked; the material is not looked at here.
                bool b = this.checkBoxInsulation.Checked && this.checkBoxBox.Checked;
                this.comboBoxInsulationThickness.Enabled = b;
            }
            {
                bool b = this.checkBoxInsulation.Checked && this.checkBoxBox.Checked;
                this.comboBoxInsulationType.Enabled = b;
            }
        }

        private void comboBoxWithHeadline1_TextChanged(object sender, EventArgs e)
        {
            // Box height = opening height + kept margin, rounded up to the next multiple of 50.
            // For example 230 + 0 gives 230; 230 / 50 * 50 = 200, the remainder is 30, so the box
            // height becomes 250. An exact multiple such as 300 stays 300.
            int value = (int)(this.comboBoxWithHeadline1.ValueDouble + this.plusBoxWidthByDiffuserHeight);
            int value1 = value / 50 * 50;
            if ((value - value1) != 0)
            {
                value = value1 + 50;
            }
            this.comboBoxHeight.ValueDouble = value;

            this.SetSurfaceArea();
        }



        private void comboBoxWithHeadline2_TextChanged(object sender, EventArgs e)
        {
            // Same rule for the width: for example opening 420 with margin 50 gives 470, which
            // rounds up to 500.
            int value = (int)(this.comboBoxWithHeadline2.ValueDouble + this.plusBoxWidthByDiffuserWidth);
            int value1 = value / 50 * 50;
            if ((value - value1) != 0)
            {
                value = value1 + 50;
            }
            this.comboBoxWidth.ValueDouble = value;

            this.SetSurfaceArea();
        }

        private void comboBoxWithHeadline3_ValueChanged(object sender, EventArgs e)
        {
            // The frame width and height also refresh the area label; SetSurfaceArea itself reads
            // only the two opening boxes.
            this.SetSurfaceArea();
        }

        private void comboBoxWithHeadline4_ValueChanged(object sender, EventArgs e)
        {
            this.SetSurfaceArea();
        }



        private void comboBoxPithType_SelectedIndexChanged(object sender, EventArgs e)
        {
            string pathImagePath = "DiffuserMark";
            // The image key is "DiffuserMark" followed by the selected index, for example
            // "DiffuserMark1" for index 1.
            this.pictureBox1.Image = Application.OtherImages[pathImagePath + comboBoxPithType.SelectedIndex];


        }


        private void RadioButtonSingle_CheckedChanged(object sender, EventArgs e)
        {
            // Both radio buttons share the box handler, because single/double decides whether the
            // box can be turned off.
            this.checkBoxBox_CheckedChanged(sender, e);
        }

        private void RadioButtonDouble_CheckedChanged(object sender, EventArgs e)
        {
            this.checkBoxBox_CheckedChanged(sender, e);
        }

        private void ComboBoxWithHeadlineMaterial_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Same insulation rule as in checkBoxBox_CheckedChanged: usable only with a box and
            // material index 0.
            bool b = (this.checkBoxBox.Checked && (this.comboBoxWithHeadlineMaterial.SelectedIndex == 0));
            this.checkBoxInsulation.Enabled = b;
            this.comboBoxInsulationType.Enabled = this.checkBoxInsulation.Checked && b;
            this.comboBoxInsulationThickness.Enabled = this.checkBoxInsulation.Checked && b;
        }

        private void ComboBoxWidth_ValueChanged(object sender, EventArgs e)
        {
            // Keeps the margin between box width and opening width, cut down to a multiple of 50
            // (integer division rounds toward zero): for example 500 - 420 = 80 gives 50, and 250
            // - 230 = 20 gives 0.
            int value = (int)((this.comboBoxWidth.ValueDouble - this.comboBoxWithHeadline2.ValueDouble));
            int value1 = value / 50 * 50;
            if ((value - value1) != 0)
            {
                value = value1;
            }
            this.plusBoxWidthByDiffuserWidth = value;
        }

        private void ComboBoxHeight_ValueChanged(object sender, EventArgs e)
        {
            // Same rule for the height margin: for example a box of 300 over an opening of 230
            // gives 70, which is kept as 50.
            int value = (int)((this.comboBoxHeight.ValueDouble - this.comboBoxWithHeadline1.ValueDouble));
            int value1 = value / 50 * 50;
            if ((value - value1) != 0)
            {
                value = value1;
            }
            this.plusBoxWidthByDiffuserHeight = value;
        }

        private void listBox1_ItemDoubleClick(object sender, EventArgs e)
        {
            DuctCtrlRegister signal = this;
            // A double click accepts the dialog only when an item is selected; setting
            // DialogResult on a form shown modally closes it.
            if (signal.GetPartsItem() != null)
            {
                Form form = signal.ParentForm;
                if (form != null)
                {
                    form.DialogResult = System.Windows.Forms.DialogResult.OK;
                }
            }
        }

        private void ValueBoxAirVolume_ValueChanged(object sender, EventArgs e)
        {
            string paramKey = "AirVolume";
            // Stored at once under the per-item key, so the value is kept even if UpdateParameters
            // never runs.
            Parameters.set_Double(this.PreviousKeyEachItem + paramKey, StringConvert.ToDouble(this.valueBoxAirVolume.Value));
        }

        private void ValueBoxApertureRatio_ValueChanged(object sender, EventArgs e)
        {
            string paramKey = "ApertureRatio";
            // The aperture ratio is stored as the raw text, not parsed.
            Parameters.set_String(this.PreviousKeyEachItem + paramKey, this.valueBoxApertureRatio.Value);
        }

        private void CheckBoxAirVolume_CheckedChanged(object sender, EventArgs e)
        {
            {
                string paramKey = "IsAirVolume";
                // Stores the checkbox state for the current item and then updates whether the air
                // volume box can be edited.
                Parameters.set_Boolean(this.PreviousKeyEachItem + paramKey, this.checkBoxAirVolume.Checked);
            }
            this.SetSimulationEnabled();
        }

    }
}
