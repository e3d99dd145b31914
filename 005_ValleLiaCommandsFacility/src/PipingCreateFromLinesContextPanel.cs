/*
 * Provides a compact context panel for creating piping from lines, kept in step with a size panel,
 * a height-setting panel, an expansion panel and a layer panel, all passed to the constructor. The
 * constructor copies each panel's state into the local controls through the Setup* methods, then
 * sets eventStarted so the handlers begin reacting. Most handlers write the user's change back to
 * the owning panel, raise the matching public event for the parent, and often rebuild their local
 * controls from that panel again. Re-entry is controlled by clearing eventStarted or raising a
 * noEvent* flag around those rebuilds, so programmatic updates are not written back to the panels
 * as user edits.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using static ValleLia.Application;
using ValleLia.Drawing;
using ValleLia.Forms;
using ValleLia.Forms.Controls;
using ValleLia.Math;
using ValleLia.Tools;
using CheckBox = System.Windows.Forms.CheckBox;
using HelpIcon = ValleLia.Forms.Controls.HelpIcon;
using Label = System.Windows.Forms.Label;
using RadioButton = System.Windows.Forms.RadioButton;
using Rectangle = System.Drawing.Rectangle;

namespace ValleLia.Commands.Facility
{
    /// <summary>
    /// Holds no settings of its own: every value shown here is read from, and written back to, one
    /// of the four panels, and the fields below are controls plus re-entry flags.
    /// IMoveFocusByEnterKey lets the size boxes join the host's Enter-key focus chain.
    /// </summary>
    public class PipingCreateFromLinesContextPanel : UserControl, IMoveFocusByEnterKey
    {
        #region Controls

        private ValueBox size1ComboBox;
        private Label size2Label;
        private ValueBox size2ComboBox;
        private Label size1Label;
        private FlatComboBox baseFloorComboBox;
        private HeightComboBox heightComboBox;
        private LayerComboBox layerComboBox;
        private Label layerLabel;
        private ValueBox divisionComboBox;
        private Label partsSubSetLabel;
        private ObjectTreeComboBox partsSubSetComboBox;
        private Label size3Label;
        private ValueBox size3ComboBox;
        private FlatComboBox comboBoxKubun;
        private Panel panel1;
        private FlatButton refrigerantPipeSizeflatButton;
        private ValueBox sizeRefrigerantPipeComboBox;
        private PipingCreatePanel sizePanel;
        private PipingCreateSettingPanel heightPanel;
        private PipingCreateFromLinesExpansionPanel expansionPanel;
        private LayerPanel layerPanel;
        private ValueBox intervalComboBox;
        private FlatButton flatButtonDown;
        private FlatButton flatButtonUpper;
        private FlatButton whChangeButton;
        private RadioButton paperRadioButton;
        private RadioButton realRdioButton;
        private ValueBox minLangthValueBox;
        private ValueBox expandedLntervalVaiueBox;
        private CheckBox expansionCheckBox;
        private Label maskLabel;
        private CheckBox maskPenColorCheckBox;
        private CheckBox maskLayerCheckBox;
        private FlatButton buttonAlignmentRight;
        private FlatButton buttonAlignmentCenter;
        private FlatButton buttonAlignmentLeft;
        private CheckBox getSizeFromdrawingCheckBox;
        private Label alignmentLabel;
        private HelpIcon helpIcon2;
        private CheckBox getLayerFromdrawingCheckBox;
        private HelpIcon helpIcon1;
        private Label label1;
        private System.ComponentModel.IContainer components = null;
        #endregion

        #region Member Varlables

        private string backupSelectedType = null;
        private string selectedTypePath = null;
        private string verticalRouteShapeType = null;
        /// <summary>
        /// False during construction and while a handler rebuilds controls from a panel. Most
        /// handlers check it, so a control value set while it is false writes nothing back and
        /// raises no public event.
        /// </summary>
        private bool eventStarted = false;
        private bool noEventTypeSelected = false;
        private bool noEventDestinationSelectedChanged = false;
        /// <summary>
        /// Raised only in the constructor while comboBoxKubun's initial selection is set, so
        /// comboBoxKubun_SelectedChanged does not write that value straight back to the layer
        /// panel.
        /// </summary>
        private bool noEventKubunSelectedChanged = false;
        /// <summary>
        /// Raised while layerComboBox is refilled from the layer panel, because
        /// LayerComboBox_SelectedChanged checks only this flag and not eventStarted.
        /// </summary>
        private bool noEventLayerSelectedChanged = false;
        private bool noEventHeightTextChanged = false;
        /// <summary>
        /// Guards Size1ComboBox_TextChanged against itself, since that handler may write new values
        /// into size1ComboBox while it is still running.
        /// </summary>
        private bool noEventSizeTextChanged = false;
        private bool noEventTabControlSelected = false;
        private bool noEventBaseFloorNameOnDesignSelectedChanged = false;
        private int destinationAcquireTopIndex = 0;
        private int pipekind;
        #endregion

        #region PublicEvent

        public event EventHandler TypeHilightChanged;
        public event EventHandler TypeSelectedChanged;
        public event EventHandler ButtonClicked;
        public event EventHandler DestinationHilightChanged;
        public event EventHandler DestinationSelectedChanged;
        public event EventHandler ReverseCheckedChanged;
        public event EventHandler NoConnectCheckedChanged;
        /// <summary>
        /// Raised after size1, size2 or size3 text changes and after a refrigerant size is picked,
        /// each time after the size panel has already been updated.
        /// </summary>
        public event EventHandler SizeTextChanged;
        public event EventHandler BendTextChanged;
        /// <summary>
        /// Shared by three sources: height text, vertical alignment and base floor changes all
        /// raise this one event.
        /// </summary>
        public event EventHandler HeightTextChanged;
        public event EventHandler PartsSubSetSelectedChanged;
        public event EventHandler SameHeightButtonClicked;
        public event EventHandler UpDownChanged;
        public event EventHandler BaseFloorChanged;
        public event EventHandler VerticalRouteButtonClicked;
        /// <summary>
        /// Raised with null sender and null args, and only after the parent form has been closed.
        /// </summary>
        public event EventHandler RefrigerantPipeSizeflatButtonClick;


        /// <summary>
        /// Both interval events are raised with null sender and null args. The panel itself does
        /// not change the interval; it expects a listener to change the height panel and then
        /// refreshes from it.
        /// </summary>
        public event EventHandler IntervalButtonUpper;
        public event EventHandler IntervalButtonDown;


        #endregion

        #region  Property

        /// <summary>
        /// Reads and writes intervalComboBox directly rather than the height panel. The setter
        /// passes the value through Calc.Round before storing it, so a read may return a different
        /// number from the one just assigned.
        /// </summary>
        public double Interval
        {
            get
            {
                double value = this.intervalComboBox.ValueDouble;
                GC.KeepAlive(this);
                return value;
            }
            set
            {
                this.intervalComboBox.ValueDouble = ValleLia.Math.Calc.Round(value);
                GC.KeepAlive(this);
            }
        }
        #endregion

        #region IMoveFocusByEnterKey メンバ

        /// <summary>
        /// Registers only the three size boxes, all in group 0, in the order size1, size2, size3.
        /// The refrigerant list and the height and expansion boxes are not added to the Enter-key
        /// chain.
        /// </summary>
        public virtual void MoveFocusByEnterKey(MoveFocusByEnterKeyGroupList list)
        {
            list.Add(this.size1ComboBox, 0);
            list.Add(this.size2ComboBox, 0);
            list.Add(this.size3ComboBox, 0);
            GC.KeepAlive(this);
        }

        #endregion

        #region 初期化
        /// <summary>
        /// The order of steps matters. InitializeComponent creates the controls and wires their
        /// handlers, the Setup* calls copy panel state in while eventStarted is still false, and
        /// eventStarted becomes true only on the last line. layerPanel is dereferenced without a
        /// null check, so it is required; the other three panels may be null, and their controls
        /// then keep the designer state.
        /// </summary>
        public PipingCreateFromLinesContextPanel(PipingCreatePanel panel1,
                                 PipingCreateSettingPanel panel2,
                                 PipingCreateFromLinesExpansionPanel panel3,
                                 LayerPanel layerPanel,
                                 int ctrtype)
        {
          
            this.InitializeComponent();

            // Applies the application's DPI-aware default font after the designer layout has been
            // applied.
            ValleLia.Application.DpiHelper.SetupDefaultFont(this);

            // Fills the Kubun combo from the application's LayerKubun value list. If that list is
            // absent, the combo stays empty.
            string layerkubunVL = "LayerKubun";
            ValleLia.Tools.ValueList valueList = ValleLia.Application.ValueLists[layerkubunVL];
            if (valueList != null)
            {
                this.comboBoxKubun.Items.AddRange(valueList.GetNameArray());
            }


            // Sets the tooltip title and description for the refrigerant size button. The trailing
            // 0 is passed through as given.
            ValleLia.Application.ToolTip.Set(this.refrigerantPipeSizeflatButton, "冷媒サイズの設定", "冷媒サイズの追加、変更及び表示方法の設定を行います。", 0);
            this.sizePanel = panel1;
            this.heightPanel = panel2;
            this.expansionPanel = panel3;
            this.layerPanel = layerPanel;
            this.pipekind = ctrtype;

            // Each of these returns without touching anything when its own panel is null. Size
            // setup runs first so the size boxes are positioned before the whChangeButton
            // placement at the end of the constructor.
            this.SetupSizeControls();
            this.SetupPartsSubSetComboBox();
            this.SetupHeightControls();
            this.SetupExpansionPanel();

            // LayerKubun true maps to item 0 and false to item 1, so false gives kubunno 1. The
            // suppression flag is cleared before SetupLayerControls so that later user picks are
            // handled normally.
            this.noEventKubunSelectedChanged = true;
            int kubunno = (layerPanel.LayerKubun) ? 0 : 1;
            this.comboBoxKubun.Selected = kubunno;
            this.noEventKubunSelectedChanged = false;
            // Passing true subscribes the layer panel's MaskStateChanged to layerComboBox. This is
            // the only call with true; comboBoxKubun_SelectedChanged passes false so the handler
            // is not subscribed a second time.
            this.SetupLayerControls(true);


            // Places whChangeButton DpiHelper.ToDevice(1) to the right of size2ComboBox and keeps
            // its vertical position. This must come after SetupSizeControls, which may have moved
            // size2ComboBox.
            System.Drawing.Point loc = this.whChangeButton.Location;
            int right = this.size2ComboBox.Right;
            int left = right + ValleLia.Application.DpiHelper.ToDevice(1);
            System.Drawing.Point point = new System.Drawing.Point(left, loc.Y);
            this.whChangeButton.Location = point;
          

            this.eventStarted = true;
        }

        /// <summary>
        /// Creates every control, applies its localized layout from the resource file and wires its
        /// event handlers. Because handlers are attached here, the values the Setup* methods copy
        /// in later can fire them, which is why eventStarted starts false. The Kubun, division,
        /// layer and parts subset controls are added directly to this control; everything else is
        /// added to panel1.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(PipingCreateFromLinesContextPanel));
            this.size1ComboBox = new ValleLia.Forms.Controls.ValueBox();
            this.size2Label = new System.Windows.Forms.Label();
            this.size2ComboBox = new ValleLia.Forms.Controls.ValueBox();
            this.size1Label = new System.Windows.Forms.Label();
            this.baseFloorComboBox = new ValleLia.Forms.Controls.FlatComboBox();
            this.heightComboBox = new ValleLia.Forms.Controls.HeightComboBox();
            this.layerComboBox = new LayerComboBox();
            this.layerLabel = new System.Windows.Forms.Label();
            this.divisionComboBox = new ValleLia.Forms.Controls.ValueBox();
            this.partsSubSetLabel = new System.Windows.Forms.Label();
            this.partsSubSetComboBox = new ValleLia.Forms.Controls.ObjectTreeComboBox();
            this.size3Label = new System.Windows.Forms.Label();
            this.size3ComboBox = new ValleLia.Forms.Controls.ValueBox();
            this.comboBoxKubun = new ValleLia.Forms.Controls.FlatComboBox();
            this.panel1 = new System.Windows.Forms.Panel();
            this.label1 = new System.Windows.Forms.Label();
            this.buttonAlignmentRight = new ValleLia.Forms.Controls.FlatButton();
            this.buttonAlignmentCenter = new ValleLia.Forms.Controls.FlatButton();
            this.buttonAlignmentLeft = new ValleLia.Forms.Controls.FlatButton();
            this.getSizeFromdrawingCheckBox = new System.Windows.Forms.CheckBox();
            this.alignmentLabel = new System.Windows.Forms.Label();
            this.helpIcon2 = new ValleLia.Forms.Controls.HelpIcon();
            this.getLayerFromdrawingCheckBox = new System.Windows.Forms.CheckBox();
            this.helpIcon1 = new ValleLia.Forms.Controls.HelpIcon();
            this.maskLabel = new System.Windows.Forms.Label();
            this.maskPenColorCheckBox = new System.Windows.Forms.CheckBox();
            this.maskLayerCheckBox = new System.Windows.Forms.CheckBox();
            this.paperRadioButton = new System.Windows.Forms.RadioButton();
            this.realRdioButton = new System.Windows.Forms.RadioButton();
            this.minLangthValueBox = new ValleLia.Forms.Controls.ValueBox();
            this.expandedLntervalVaiueBox = new ValleLia.Forms.Controls.ValueBox();
            this.expansionCheckBox = new System.Windows.Forms.CheckBox();
            this.whChangeButton = new ValleLia.Forms.Controls.FlatButton();
            this.intervalComboBox = new ValleLia.Forms.Controls.ValueBox();
            this.flatButtonDown = new ValleLia.Forms.Controls.FlatButton();
            this.flatButtonUpper = new ValleLia.Forms.Controls.FlatButton();
            this.sizeRefrigerantPipeComboBox = new ValleLia.Forms.Controls.ValueBox();
            this.refrigerantPipeSizeflatButton = new ValleLia.Forms.Controls.FlatButton();
            this.panel1.SuspendLayout();
            this.SuspendLayout();

            resources.ApplyResources(this.size1ComboBox, "size1ComboBox");
            this.size1ComboBox.BoxOnly = true;
            this.size1ComboBox.DropDownMaximumHeight = 400;
            this.size1ComboBox.Name = "size1ComboBox";
            this.size1ComboBox.Style = ValleLia.Forms.Controls.ValueBoxStyle.DropDown;
            this.size1ComboBox.ValueType = ValleLia.Forms.Controls.ValueType.Double;
            this.size1ComboBox.TextChanged += new System.EventHandler(this.Size1ComboBox_TextChanged);

            resources.ApplyResources(this.size2Label, "size2Label");
            this.size2Label.Name = "size2Label";

            resources.ApplyResources(this.size2ComboBox, "size2ComboBox");
            this.size2ComboBox.BoxOnly = true;
            this.size2ComboBox.DropDownMaximumHeight = 400;
            this.size2ComboBox.Name = "size2ComboBox";
            this.size2ComboBox.Style = ValleLia.Forms.Controls.ValueBoxStyle.DropDown;
            this.size2ComboBox.ValueType = ValleLia.Forms.Controls.ValueType.Double;
            this.size2ComboBox.TextChanged += new System.EventHandler(this.Size2ComboBox_TextChanged);

            resources.ApplyResources(this.size1Label, "size1Label");
            this.size1Label.Name = "size1Label";

            resources.ApplyResources(this.baseFloorComboBox, "baseFloorComboBox");
            this.baseFloorComboBox.ItemImageKeyArray = new string[0];
            this.baseFloorComboBox.ItemWidth = 60;
            this.baseFloorComboBox.Name = "baseFloorComboBox";
            this.baseFloorComboBox.SelectedChanged += new System.EventHandler(this.BaseFloorComboBox_SelectedChanged);

            resources.ApplyResources(this.heightComboBox, "heightComboBox");
            this.heightComboBox.Name = "heightComboBox";
            this.heightComboBox.UseConnectHeight = true;
            this.heightComboBox.VerticalAlignmentChanged += new System.EventHandler(this.HeightComboBox_VerticalAlignmentChanged);
            this.heightComboBox.TextChanged += new System.EventHandler(this.HeightComboBox_TextChanged);

            resources.ApplyResources(this.layerComboBox, "layerComboBox");
            this.layerComboBox.Name = "layerComboBox";
            this.layerComboBox.SelectedChanged += new System.EventHandler(this.LayerComboBox_SelectedChanged);

            resources.ApplyResources(this.layerLabel, "layerLabel");
            this.layerLabel.Name = "layerLabel";

            resources.ApplyResources(this.divisionComboBox, "divisionComboBox");
            this.divisionComboBox.Name = "divisionComboBox";
            this.divisionComboBox.Style = ValleLia.Forms.Controls.ValueBoxStyle.DropDownList;
            this.divisionComboBox.SelectedIndexChanged += new System.EventHandler(this.DivisionComboBox_SelectedIndexChanged);

            resources.ApplyResources(this.partsSubSetLabel, "partsSubSetLabel");
            this.partsSubSetLabel.Name = "partsSubSetLabel";

            resources.ApplyResources(this.partsSubSetComboBox, "partsSubSetComboBox");
            this.partsSubSetComboBox.Expand = true;
            this.partsSubSetComboBox.Name = "partsSubSetComboBox";
            this.partsSubSetComboBox.SelectedChanged += new System.EventHandler(this.PartsSubSetComboBox_SelectedChanged);

            resources.ApplyResources(this.size3Label, "size3Label");
            this.size3Label.Name = "size3Label";

            resources.ApplyResources(this.size3ComboBox, "size3ComboBox");
            this.size3ComboBox.BoxOnly = true;
            this.size3ComboBox.DropDownMaximumHeight = 400;
            this.size3ComboBox.Name = "size3ComboBox";
            this.size3ComboBox.Style = ValleLia.Forms.Controls.ValueBoxStyle.DropDown;
            this.size3ComboBox.ValueType = ValleLia.Forms.Controls.ValueType.Double;
            this.size3ComboBox.TextChanged += new System.EventHandler(this.Size3ComboBox_TextChanged);

            resources.ApplyResources(this.comboBoxKubun, "comboBoxKubun");
            this.comboBoxKubun.ItemImageKeyArray = new string[0];
            this.comboBoxKubun.ItemWidth = 60;
            this.comboBoxKubun.Name = "comboBoxKubun";
            this.comboBoxKubun.SelectedChanged += new System.EventHandler(this.comboBoxKubun_SelectedChanged);

            resources.ApplyResources(this.panel1, "panel1");
            this.panel1.Controls.Add(this.label1);
            this.panel1.Controls.Add(this.buttonAlignmentRight);
            this.panel1.Controls.Add(this.buttonAlignmentCenter);
            this.panel1.Controls.Add(this.buttonAlignmentLeft);
            this.panel1.Controls.Add(this.getSizeFromdrawingCheckBox);
            this.panel1.Controls.Add(this.alignmentLabel);
            this.panel1.Controls.Add(this.helpIcon2);
            this.panel1.Controls.Add(this.getLayerFromdrawingCheckBox);
            this.panel1.Controls.Add(this.helpIcon1);
            this.panel1.Controls.Add(this.maskLabel);
            this.panel1.Controls.Add(this.maskPenColorCheckBox);
            this.panel1.Controls.Add(this.maskLayerCheckBox);
            this.panel1.Controls.Add(this.paperRadioButton);
            this.panel1.Controls.Add(this.realRdioButton);
            this.panel1.Controls.Add(this.minLangthValueBox);
            this.panel1.Controls.Add(this.expandedLntervalVaiueBox);
            this.panel1.Controls.Add(this.expansionCheckBox);
            this.panel1.Controls.Add(this.whChangeButton);
            this.panel1.Controls.Add(this.intervalComboBox);
            this.panel1.Controls.Add(this.flatButtonDown);
            this.panel1.Controls.Add(this.flatButtonUpper);
            this.panel1.Controls.Add(this.sizeRefrigerantPipeComboBox);
            this.panel1.Controls.Add(this.refrigerantPipeSizeflatButton);
            this.panel1.Controls.Add(this.heightComboBox);
            this.panel1.Controls.Add(this.size1Label);
            this.panel1.Controls.Add(this.size2ComboBox);
            this.panel1.Controls.Add(this.size2Label);
            this.panel1.Controls.Add(this.size3Label);
            this.panel1.Controls.Add(this.size1ComboBox);
            this.panel1.Controls.Add(this.size3ComboBox);
            this.panel1.Controls.Add(this.baseFloorComboBox);
            this.panel1.Name = "panel1";

            resources.ApplyResources(this.label1, "label1");
            this.label1.BackColor = System.Drawing.SystemColors.ControlDark;
            this.label1.Name = "label1";

            resources.ApplyResources(this.buttonAlignmentRight, "buttonAlignmentRight");
            this.buttonAlignmentRight.ButtonImageKey = "SteelAlignRight";
            this.buttonAlignmentRight.Name = "buttonAlignmentRight";
            this.buttonAlignmentRight.ShowImage = true;
            this.buttonAlignmentRight.ShowText = false;
            this.buttonAlignmentRight.ButtonClick += new System.EventHandler(this.ButtonAlignmentRight_ButtonClick);

            resources.ApplyResources(this.buttonAlignmentCenter, "buttonAlignmentCenter");
            this.buttonAlignmentCenter.ButtonImageKey = "SteelAlignCenter";
            this.buttonAlignmentCenter.Name = "buttonAlignmentCenter";
            this.buttonAlignmentCenter.ShowImage = true;
            this.buttonAlignmentCenter.ShowText = false;
            this.buttonAlignmentCenter.ButtonClick += new System.EventHandler(this.ButtonAlignmentCenter_ButtonClick);

            resources.ApplyResources(this.buttonAlignmentLeft, "buttonAlignmentLeft");
            this.buttonAlignmentLeft.ButtonImageKey = "SteelAlignLeft";
            this.buttonAlignmentLeft.Name = "buttonAlignmentLeft";
            this.buttonAlignmentLeft.ShowImage = true;
            this.buttonAlignmentLeft.ShowText = false;
            this.buttonAlignmentLeft.ButtonClick += new System.EventHandler(this.ButtonAlignmentLeft_ButtonClick);

            resources.ApplyResources(this.getSizeFromdrawingCheckBox, "getSizeFromdrawingCheckBox");
            this.getSizeFromdrawingCheckBox.Name = "getSizeFromdrawingCheckBox";
            this.getSizeFromdrawingCheckBox.UseVisualStyleBackColor = true;
            this.getSizeFromdrawingCheckBox.CheckedChanged += new System.EventHandler(this.GetSizeFromdrawingCheckBox_CheckedChanged);

            resources.ApplyResources(this.alignmentLabel, "alignmentLabel");
            this.alignmentLabel.Name = "alignmentLabel";

            resources.ApplyResources(this.helpIcon2, "helpIcon2");
            this.helpIcon2.Name = "helpIcon2";
            this.helpIcon2.PageName = "PipingCreateFromLinesExpansionPanel_GetSize";

            resources.ApplyResources(this.getLayerFromdrawingCheckBox, "getLayerFromdrawingCheckBox");
            this.getLayerFromdrawingCheckBox.Name = "getLayerFromdrawingCheckBox";
            this.getLayerFromdrawingCheckBox.UseVisualStyleBackColor = true;
            this.getLayerFromdrawingCheckBox.CheckedChanged += new System.EventHandler(this.GetLayerFromdrawingCheckBox_CheckedChanged);

            resources.ApplyResources(this.helpIcon1, "helpIcon1");
            this.helpIcon1.Name = "helpIcon1";
            this.helpIcon1.PageName = "PipingCreateFromLinesExpansionPanel_GetLayer";

            resources.ApplyResources(this.maskLabel, "maskLabel");
            this.maskLabel.Name = "maskLabel";

            resources.ApplyResources(this.maskPenColorCheckBox, "maskPenColorCheckBox");
            this.maskPenColorCheckBox.Name = "maskPenColorCheckBox";
            this.maskPenColorCheckBox.UseVisualStyleBackColor = true;
            this.maskPenColorCheckBox.CheckedChanged += new System.EventHandler(this.MaskPenColorCheckBox_CheckedChanged);

            resources.ApplyResources(this.maskLayerCheckBox, "maskLayerCheckBox");
            this.maskLayerCheckBox.Name = "maskLayerCheckBox";
            this.maskLayerCheckBox.UseVisualStyleBackColor = true;
            this.maskLayerCheckBox.CheckedChanged += new System.EventHandler(this.MaskLayerCheckBox_CheckedChanged);

            resources.ApplyResources(this.paperRadioButton, "paperRadioButton");
            this.paperRadioButton.Name = "paperRadioButton";
            this.paperRadioButton.UseVisualStyleBackColor = true;
            this.paperRadioButton.CheckedChanged += new System.EventHandler(this.PaperRadioButton_CheckedChanged);

            resources.ApplyResources(this.realRdioButton, "realRdioButton");
            this.realRdioButton.Checked = true;
            this.realRdioButton.Name = "realRdioButton";
            this.realRdioButton.TabStop = true;
            this.realRdioButton.UseVisualStyleBackColor = true;
            this.realRdioButton.CheckedChanged += new System.EventHandler(this.RealRdioButton_CheckedChanged);

            resources.ApplyResources(this.minLangthValueBox, "minLangthValueBox");
            this.minLangthValueBox.DropDownMaximumHeight = 350;
            this.minLangthValueBox.Name = "minLangthValueBox";
            this.minLangthValueBox.ValueType = ValleLia.Forms.Controls.ValueType.Double;
            this.minLangthValueBox.ValueEditEnd += new System.EventHandler(this.MinLangthValueBox_ValueEditEnd);
            this.minLangthValueBox.ValueChanged += new System.EventHandler(this.MinLangthValueBox_ValueChanged);

            resources.ApplyResources(this.expandedLntervalVaiueBox, "expandedLntervalVaiueBox");
            this.expandedLntervalVaiueBox.DropDownMaximumHeight = 350;
            this.expandedLntervalVaiueBox.Name = "expandedLntervalVaiueBox";
            this.expandedLntervalVaiueBox.ValueType = ValleLia.Forms.Controls.ValueType.Double;
            this.expandedLntervalVaiueBox.ValueEditEnd += new System.EventHandler(this.ExpandedLntervalVaiueBox_ValueEditEnd);
            this.expandedLntervalVaiueBox.ValueChanged += new System.EventHandler(this.ExpandedLntervalVaiueBox_ValueChanged);

            resources.ApplyResources(this.expansionCheckBox, "expansionCheckBox");
            this.expansionCheckBox.Name = "expansionCheckBox";
            this.expansionCheckBox.UseVisualStyleBackColor = true;
            this.expansionCheckBox.CheckedChanged += new System.EventHandler(this.ExpansionCheckBox_CheckedChanged);

            resources.ApplyResources(this.whChangeButton, "whChangeButton");
            this.whChangeButton.ButtonImageKey = "WHChange";
            this.whChangeButton.FlatStyle = false;
            this.whChangeButton.Name = "whChangeButton";
            this.whChangeButton.ShowImage = true;
            this.whChangeButton.ShowText = false;
            this.whChangeButton.ButtonClick += new System.EventHandler(this.WhChangeButton_ButtonClick);

            resources.ApplyResources(this.intervalComboBox, "intervalComboBox");
            this.intervalComboBox.Name = "intervalComboBox";
            this.intervalComboBox.Style = ValleLia.Forms.Controls.ValueBoxStyle.DropDown;
            this.intervalComboBox.ValueType = ValleLia.Forms.Controls.ValueType.Double;
            this.intervalComboBox.ValueChanged += new System.EventHandler(this.IntervalComboBox_ValueChanged);

            resources.ApplyResources(this.flatButtonDown, "flatButtonDown");
            this.flatButtonDown.ButtonImageKey = "HeightDn";
            this.flatButtonDown.FlatStyle = false;
            this.flatButtonDown.Name = "flatButtonDown";
            this.flatButtonDown.ShowImage = true;
            this.flatButtonDown.ShowText = false;
            this.flatButtonDown.ButtonClick += new System.EventHandler(this.FlatButtonDown_ButtonClick);

            resources.ApplyResources(this.flatButtonUpper, "flatButtonUpper");
            this.flatButtonUpper.ButtonImageKey = "HeightUp";
            this.flatButtonUpper.FlatStyle = false;
            this.flatButtonUpper.Name = "flatButtonUpper";
            this.flatButtonUpper.ShowImage = true;
            this.flatButtonUpper.ShowText = false;
            this.flatButtonUpper.ButtonClick += new System.EventHandler(this.FlatButtonUpper_ButtonClick);

            resources.ApplyResources(this.sizeRefrigerantPipeComboBox, "sizeRefrigerantPipeComboBox");
            this.sizeRefrigerantPipeComboBox.DropDownMaximumHeight = 400;
            this.sizeRefrigerantPipeComboBox.Name = "sizeRefrigerantPipeComboBox";
            this.sizeRefrigerantPipeComboBox.OwnerDrawItem = true;
            this.sizeRefrigerantPipeComboBox.Style = ValleLia.Forms.Controls.ValueBoxStyle.DropDownList;
            this.sizeRefrigerantPipeComboBox.ValueType = ValleLia.Forms.Controls.ValueType.Double;
            this.sizeRefrigerantPipeComboBox.DrawItem += new System.Windows.Forms.DrawItemEventHandler(this.sizeRefrigerantPipeComboBox_DrawItem);
            this.sizeRefrigerantPipeComboBox.SelectedIndexChanged += new System.EventHandler(this.sizeRefrigerantPipeComboBox_SelectedIndexChanged);

            resources.ApplyResources(this.refrigerantPipeSizeflatButton, "refrigerantPipeSizeflatButton");
            this.refrigerantPipeSizeflatButton.FlatStyle = false;
            this.refrigerantPipeSizeflatButton.Name = "refrigerantPipeSizeflatButton";
            this.refrigerantPipeSizeflatButton.TextHorizontalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.Center;
            this.refrigerantPipeSizeflatButton.ButtonClick += new System.EventHandler(this.refrigerantPipeSizeflatButton_ButtonClick);

            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.Controls.Add(this.panel1);
            this.Controls.Add(this.comboBoxKubun);
            this.Controls.Add(this.partsSubSetLabel);
            this.Controls.Add(this.partsSubSetComboBox);
            this.Controls.Add(this.divisionComboBox);
            this.Controls.Add(this.layerLabel);
            this.Controls.Add(this.layerComboBox);
            this.Name = "PipingCreateFromLinesContextPanel";
            this.Load += new System.EventHandler(this.PipingCreateFromLinesContextPanel_Load);
            this.panel1.ResumeLayout(false);
            this.ResumeLayout(false);
        }

        /// <summary>
        /// レイヤのコントロールを初期化
        /// </summary>
        private void SetupLayerControls(bool addMsg)
        {
            // The division list and its current value come from the layer panel first, so
            // CopyLayerComboBoxData then fills layerComboBox for that division.
            this.divisionComboBox.Items.Clear();
            this.divisionComboBox.Items.AddRange(this.layerPanel.LayerDivisionItems);
            this.divisionComboBox.Value = this.layerPanel.LayerDivision;
            this.layerPanel.CopyLayerComboBoxData(this.layerComboBox);
            // Only the constructor passes true. Re-running with true would add a second
            // MaskStateChanged subscription to the same combo.
            if (addMsg)
            {
                this.layerComboBox.MaskStateChanged
                    += new LayerComboBoxMaskStateChangedEventHandler(this.layerPanel.MaskStateChanged);
            }
            GC.KeepAlive(this);
        }

        /// <summary>
        /// 径のコントロールを初期化
        /// </summary>
        private void SetupSizeControls()
        {
            // With no size panel, none of the size controls are touched and they keep their
            // designer positions.
            if (this.sizePanel != null)
            {
                // Resets the labeled layout, with each box directly right of its label and labels
                // shown, before the size panel decides what is visible.
                this.size1ComboBox.Left = this.size1Label.Right;
                this.size2ComboBox.Left = this.size2Label.Right;
                this.size3ComboBox.Left = this.size3Label.Right;
                this.size2Label.Visible = true;
                this.size3Label.Visible = true;

                // The size panel fills each box's items, value and visibility and configures the
                // refrigerant list, its button and whChangeButton. Label visibility is then
                // matched to the visibility of its box.
                this.sizePanel.CopyToSize1ComboBox(this.size1ComboBox);
                this.sizePanel.CopyToSize2ComboBox(this.size2ComboBox);
                this.sizePanel.CopyToSize3ComboBox(this.size3ComboBox);
                this.sizePanel.CopyToSizeRefrigerantPipeComboBox(this.sizeRefrigerantPipeComboBox, this.refrigerantPipeSizeflatButton);

                this.sizePanel.CopyToWhChangeButton(this.whChangeButton);

                this.size2Label.Visible = this.size2ComboBox.Visible;
                this.size3Label.Visible = this.size3ComboBox.Visible;
                // When the refrigerant list is shown, the labels are hidden and the boxes are
                // packed in one row to the right of the refrigerant button. The list takes the tab
                // position right after size1ComboBox.
                if (this.sizeRefrigerantPipeComboBox.Visible)
                {
                    int ti = this.size1ComboBox.TabIndex + 1;
                    this.sizeRefrigerantPipeComboBox.TabIndex = ti;

                    this.refrigerantPipeSizeflatButton.Left = this.sizeRefrigerantPipeComboBox.Right;
                    // Each Left is set to the previous control's Right, so the row has no gaps.
                    // With IsReplaceSizeControl and size3 visible, the order is size3, size1,
                    // size2; without size3 it is size2, size1. Otherwise the order is size1,
                    // size2, size3.
                    if (this.sizePanel.IsReplaceSizeControl())
                    {
                        if (this.size3ComboBox.Visible)
                        {
                            this.size3ComboBox.Left = this.refrigerantPipeSizeflatButton.Right;
                            this.size1ComboBox.Left = this.size3ComboBox.Right;
                            this.size2ComboBox.Left = this.size1ComboBox.Right;
                        }
                        else
                        {
                            this.size2ComboBox.Left = this.refrigerantPipeSizeflatButton.Right;
                            this.size1ComboBox.Left = this.size2ComboBox.Right;
                          
                        }
                    }
                    else
                    {
                        this.size1ComboBox.Left = this.refrigerantPipeSizeflatButton.Right;
                        this.size2ComboBox.Left = this.size1ComboBox.Right;
                        this.size3ComboBox.Left = this.size2ComboBox.Right;
                    }
                    this.size2Label.Visible = false;
                    this.size3Label.Visible = false;
                }
                GC.KeepAlive(this);
            }
        }

        /// <summary>
        /// 高さのコントロールを初期化
        /// </summary>
        private void SetupHeightControls()
        {
            // Also queued by the interval up/down buttons through BeginInvoke. Unlike
            // ResetHeightControls, it leaves eventStarted as it is, so change handlers on these
            // combos may run for the copied values.
            PipingCreateSettingPanel panel = this.heightPanel;
            if (panel != null)
            {
                // 配管高さの設定
                this.heightPanel.CopyToHeightComboBox(this.heightComboBox);
                
                // 基準レベルの設定
                this.heightPanel.CopyToBaseFloorComboBox(this.baseFloorComboBox);

                // If copying the interval raises IntervalComboBox_ValueChanged, that handler
                // compares the box against the height panel's value, finds them equal or near, and
                // writes nothing.
                this.heightPanel.CopyToIntervalComboBox(this.intervalComboBox);

             
                GC.KeepAlive(this);
            }
        }

        /// <summary>
        /// パーツ種別のコンボボックスを初期化
        /// </summary>
        private void SetupPartsSubSetComboBox()
        {
            // The parts subset tree and its selection come entirely from the size panel.
            if (this.sizePanel != null)
            {
                this.sizePanel.CopyToPartsSubSetComboBox(this.partsSubSetComboBox);
                GC.KeepAlive(this);
            }
        }
     
    
        /// <summary>
        /// Pushes every expansion setting from the panel into the controls, then enables the
        /// dependent controls. Handlers call it with eventStarted false, so the CheckedChanged and
        /// ValueChanged events raised by these assignments do not write back.
        /// </summary>
        private void SetupExpansionPanel()
        {
            if (this.expansionPanel != null)
            {
                this.expansionCheckBox.Checked = this.expansionPanel.IsExpansion;
                this.paperRadioButton.Checked = this.expansionPanel.IsPaperValue;
                // realRdioButton is set to the inverse of paperRadioButton instead of being read
                // from the panel. For example, paper true gives flg 0 and real false, so after
                // this call the two radios always disagree.
                byte flg = (byte)((!this.paperRadioButton.Checked) ? 1 : 0);
                this.realRdioButton.Checked = flg!=0;
                this.expandedLntervalVaiueBox.ValueDouble = this.expansionPanel.ExpandedLnterval;
                this.minLangthValueBox.ValueDouble = this.expansionPanel.MinLangth;
                this.maskLayerCheckBox.Checked = this.expansionPanel.MaskLayer;
                this.maskPenColorCheckBox.Checked = this.expansionPanel.MaskPenColor;
                // The three alignment buttons are set from three separate panel flags. This code
                // does not force exactly one of them to be checked.
                this.buttonAlignmentCenter.Checked = this.expansionPanel.IsAlignmentCenter;
                this.buttonAlignmentRight.Checked = this.expansionPanel.IsAlignmentRight;
                this.buttonAlignmentLeft.Checked = this.expansionPanel.IsAlignmentLeft;
                this.getLayerFromdrawingCheckBox.Checked = this.expansionPanel.IsDrawingLayer;
                this.getSizeFromdrawingCheckBox.Checked = this.expansionPanel.IsDrawingPenColor;

                // The interval, minimum length, real/paper and mask controls are enabled only
                // while expansion is checked. The alignment and get-from-drawing controls are not
                // tied to that checkbox.
                this.expandedLntervalVaiueBox.Enabled = this.expansionCheckBox.Checked;
                this.minLangthValueBox.Enabled = this.expansionCheckBox.Checked;
                this.realRdioButton.Enabled = this.expansionCheckBox.Checked;
                this.paperRadioButton.Enabled = this.expansionCheckBox.Checked;
                this.maskLabel.Enabled = this.expansionCheckBox.Checked;
                this.maskLayerCheckBox.Enabled = this.expansionCheckBox.Checked;
                this.maskPenColorCheckBox.Enabled = this.expansionCheckBox.Checked;
                GC.KeepAlive(this);
            }
        }

        #endregion

        #region コントロールのイベント

      
        /// <summary>
        /// 高さのコントロールを再セットアップ
        /// </summary>
        private void ResetHeightControls()
        {
            // Queued with BeginInvoke by the height handlers, so it runs after the current change
            // event returns. eventStarted is cleared while the panel refills the two combos so
            // their change handlers do not write the refill back.
            PipingCreateSettingPanel panel = this.heightPanel;
            if (panel != null)
            {
                this.eventStarted = false;

                // 配管高さの再セットアップ
                this.heightPanel.ResetToHeightComboBox(this.heightComboBox);

                // 基準レベルの再セットアップ
                this.heightPanel.ResetToBaseFloorComboBox(this.baseFloorComboBox);

                this.eventStarted = true;
            }
        }

        #region レイヤコンボボックス関係

        /// <summary>
        /// コンボボックスの項目選択変更イベント
        /// ・レイヤ区分
        /// </summary>
        private void DivisionComboBox_SelectedIndexChanged(object sender, EventArgs e)
        {
            // レイヤ区分を変更
            this.layerPanel.LayerDivision = this.divisionComboBox.Value;

            // レイヤコンボボックスを変更
            this.noEventLayerSelectedChanged = true;
            // The division is stored in the layer panel before this copy, so layerComboBox is
            // refilled for the new division. The flag keeps LayerComboBox_SelectedChanged from
            // treating the refill as a user pick. This handler has no eventStarted check.
            this.layerPanel.CopyLayerComboBoxData(this.layerComboBox);
            this.noEventLayerSelectedChanged = false;

            // 配管径のコンボボックスをセットアップする(タイプによって、レイヤを設定するのであれば)
            // ・レイヤによって、Iカット本数が異なる
            this.partsSubSetComboBox.SelectedPath = this.sizePanel.PartsSubSetComboBox.SelectedPath;
            GC.KeepAlive(this);
        }

        /// <summary>
        /// コンボボックスの項目選択変更イベント
        /// ・入力レイヤ
        /// </summary>
        private void LayerComboBox_SelectedChanged(object sender, EventArgs e)
        {
            // An empty or null layer name clears the panel's SelectedLayer; any other name is
            // stored as LayerName. The local parts subset box is then resynced from the size
            // panel's selected path.
            if (!this.noEventLayerSelectedChanged)
            {
                // レイヤ名のセット
                if (string.IsNullOrEmpty(this.layerComboBox.SelectedLayerName))
                {
                    this.layerPanel.SelectedLayer = null;
                }
                else
                {
                    this.layerPanel.LayerName = this.layerComboBox.SelectedLayerName;
                }
                // 配管径のコンボボックスをセットアップする(タイプによって、レイヤを設定するのであれば)
                // ・レイヤによって、Iカット本数が異なる
                this.partsSubSetComboBox.SelectedPath = this.sizePanel.PartsSubSetComboBox.SelectedPath;
                GC.KeepAlive(this);
            }
        }

        #endregion

        #region パーツ関係

        /// <summary>
        /// コンボボックスの項目選択変更イベント
        /// ・パーツ種別
        /// </summary>
        private void PartsSubSetComboBox_SelectedChanged(object sender, System.EventArgs e)
        {
            // The new path is pushed to the size panel before the parent is notified.
            // SetupSizeControls then runs with eventStarted false, so the size boxes show the size
            // panel's updated state without their TextChanged handlers writing it back.
            if (this.eventStarted)
            {
                // サイズ設定コントロールへパーツ種別選択変更を通知
                ObjectTreeComboBox cb = this.partsSubSetComboBox;
                this.sizePanel.PartsSubSetComboBox.SelectedPath = cb.SelectedPath;

                // Pass event to parent
                this.PartsSubSetSelectedChanged?.Invoke(this, e);

                // コントロール再セットアップ
                this.eventStarted = false;
                this.SetupSizeControls();
                this.eventStarted = true;
            }
        }

        /// <summary>
        /// テキストボックスの文字列変更イベント
        /// ・配管径１
        /// </summary>
        private void Size1ComboBox_TextChanged(object sender, EventArgs e)
        {
            // eventStarted blocks calls during setup and rebuilds. noEventSizeTextChanged blocks
            // the re-entry caused when this handler writes size1ComboBox itself.
            if (this.eventStarted && !this.noEventSizeTextChanged)
            {
                // サイズ設定コントロールへサイズ変更を通知
                if (this.sizePanel != null)
                {
                    this.noEventSizeTextChanged = true;
                    this.sizePanel.Size1Text = this.size1ComboBox.Text;

                    // リセットによりテキストが変更されないように虚偽させる
                    string size1NokubunText;

                    // When the typed text equals the fixed item text in metasamekubun, but the
                    // size panel reports a different Size1Text after accepting it, the panel's
                    // numeric Size1, Size2 and Size3 are written into all three boxes. Size2 and
                    // Size3 TextChanged check only eventStarted, so those writes still reach the
                    // size panel.
                    string metasamekubun = "メイン管と同じ";
                    {
                        if (this.size1ComboBox.Text == metasamekubun)
                        {
                            size1NokubunText = "メイン管と同じ";
                            if (this.sizePanel.Size1Text != size1NokubunText)
                            {
                                this.size1ComboBox.ValueDouble = this.sizePanel.Size1;
                                this.size2ComboBox.ValueDouble = this.sizePanel.Size2;
                                this.size3ComboBox.ValueDouble = this.sizePanel.Size3;
                            }
                        }
                    }
                    // 配管径２，３の使用可能状態を再設定する
                    this.size2ComboBox.Enabled = this.sizePanel.IsEnabledSize2ComboBox();
                    // The size panel recomputes whether size2 and size3 and their labels are
                    // enabled after every size1 edit.
                    this.size2Label.Enabled = this.sizePanel.IsEnabledSize2ComboBox();
                    this.size3ComboBox.Enabled = this.sizePanel.IsEnabledSize3ComboBox();
                    this.size3Label.Enabled = this.sizePanel.IsEnabledSize3ComboBox();

                    // notChangeRefrigerantPipeCategory is raised only while the refrigerant list
                    // is recopied. The same bracket appears in the size2 and size3 handlers.
                    this.sizePanel.notChangeRefrigerantPipeCategory = true;
                    this.sizePanel.CopyToSizeRefrigerantPipeComboBox(this.sizeRefrigerantPipeComboBox, this.refrigerantPipeSizeflatButton);
                    this.sizePanel.notChangeRefrigerantPipeCategory = false;
                    this.noEventSizeTextChanged = false;
                }
                // 親へテキスト変更イベントを通知
                this.SizeTextChanged?.Invoke(this, e);
            }
        }

        /// <summary>
        /// テキストボックスの文字列変更イベント
        /// ・配管径２
        /// </summary>
        private void Size2ComboBox_TextChanged(object sender, EventArgs e)
        {
            // Simpler than the size1 handler: there is no re-entry flag and no enabled-state
            // refresh. The text goes to the size panel and the refrigerant list is recopied.
            if (this.eventStarted)
            {
                // サイズ設定コントロールへサイズ変更を通知
                if (this.sizePanel != null)
                {
                    this.sizePanel.Size2Text = this.size2ComboBox.Text;
                    this.sizePanel.notChangeRefrigerantPipeCategory = true;
                    this.sizePanel.CopyToSizeRefrigerantPipeComboBox(this.sizeRefrigerantPipeComboBox, this.refrigerantPipeSizeflatButton);
                    this.sizePanel.notChangeRefrigerantPipeCategory = false;
                }
                // 親へテキスト変更イベントを通知
                this.SizeTextChanged?.Invoke(this, e);
            }
        }

        /// <summary>
        /// テキストボックスの文字列変更イベント
        /// ・配管径３
        /// </summary>
        private void Size3ComboBox_TextChanged(object sender, EventArgs e)
        {
            // Same path as size2, writing Size3Text instead.
            if (this.eventStarted)
            {
                // サイズ設定コントロールへサイズ変更を通知
                if (this.sizePanel != null)
                {
                    this.sizePanel.Size3Text = this.size3ComboBox.Text;
                    this.sizePanel.notChangeRefrigerantPipeCategory = true;
                    this.sizePanel.CopyToSizeRefrigerantPipeComboBox(this.sizeRefrigerantPipeComboBox, this.refrigerantPipeSizeflatButton);
                    this.sizePanel.notChangeRefrigerantPipeCategory = false;
                }
                // 親へテキスト変更イベントを通知
                this.SizeTextChanged?.Invoke(this, e);
            }
        }

        #endregion

        #region 高さ関係

        /// <summary>
        /// テキストボックスの文字列変更イベント
        /// ・配管高さ
        /// </summary>
        private void HeightComboBox_TextChanged(object sender, EventArgs e)
        {
            // The route height text is stored in the height panel and the parent is notified.
            // ResetHeightControls is then posted with BeginInvoke, so the combos are refilled only
            // after this TextChanged event has finished.
            if (this.eventStarted)
            {
                // 高さ設定コントロールへサイズ変更を通知
                if (this.heightPanel != null)
                {
                    this.heightPanel.RouteHeightText = this.heightComboBox.RouteHeightText;
                }
                // 親へテキスト変更イベントを通知
                this.HeightTextChanged?.Invoke(this, e);
                this.BeginInvoke(new ValleLia.Forms.InvokeDelegate(this.ResetHeightControls));
            }
        }

        /// <summary>
        /// Follows the same path as a height text change: the alignment is stored,
        /// HeightTextChanged is raised, and the height controls are reset later through
        /// BeginInvoke.
        /// </summary>
        private void HeightComboBox_VerticalAlignmentChanged(object sender, EventArgs e)
        {
            if (this.eventStarted)
            {
                // 高さ設定コントロールへサイズ変更を通知
                if (this.heightPanel != null)
                {
                    this.heightPanel.VerticalAlignment = this.heightComboBox.VerticalAlignment;
                }
                // 親へテキスト変更イベントを通知
                this.HeightTextChanged?.Invoke(this, e);
                this.BeginInvoke(new ValleLia.Forms.InvokeDelegate(this.ResetHeightControls));
            }
        }

        /// <summary>
        /// コンボボックスの文字列変更イベント
        /// ・基準レベル
        /// </summary>
        private void BaseFloorComboBox_SelectedChanged(object sender, EventArgs e)
        {
            // Stores the selected floor's text as BaseFloorName. Unlike the height handlers, it
            // queues no reset of the height controls.
            if (this.eventStarted)
            {
                // 高さ設定コントロールへサイズ変更を通知
                if (this.heightPanel != null)
                {
                    this.heightPanel.BaseFloorName = this.baseFloorComboBox.SelectedText;
                }
                // 親へテキスト変更イベントを通知
                this.HeightTextChanged?.Invoke(this, e);
            }
        }

        #endregion

        #region 配管属性BOXのイベントハンドラ

        private void comboBoxKubun_SelectedChanged(object sender, System.EventArgs e)
        {
            // Item 0 means LayerKubun true and any other index means false; for example, Selected
            // 1 gives flg 0 and LayerKubun false. The layer controls are then rebuilt without
            // re-subscribing MaskStateChanged, and layer selection events are suppressed.
            if (!this.noEventKubunSelectedChanged)
            {
                byte flg = (byte)((this.comboBoxKubun.Selected == 0) ? 1 : 0);
                // レイヤ区分を変更
                this.layerPanel.LayerKubun = flg!=0;

                // レイヤコンボボックスを変更
                this.noEventLayerSelectedChanged = true;
                this.SetupLayerControls(false);
                this.noEventLayerSelectedChanged = false;
            }
        }
        #endregion

        #region 冷媒サイズ情報BOXのイベントハンドラ


        private void sizeRefrigerantPipeComboBox_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Stores the list text in the size panel, then forwards this same event to the size
            // panel's own handler so it can apply its logic. The parts subset path is resynced
            // while eventStarted is still true; the size boxes are then rebuilt with eventStarted
            // false.
            if (this.eventStarted)
            {
                this.sizePanel.SizeRefrigerantPipe = this.sizeRefrigerantPipeComboBox.Text;
                this.sizePanel.sizeRefrigerantPipeComboBox_SelectedIndexChanged(sender, e);
                this.partsSubSetComboBox.SelectedPath = this.sizePanel.PartsSubSetComboBox.SelectedPath;


                this.eventStarted = false;
                this.SetupSizeControls();
                this.eventStarted = true;
                // 親へテキスト変更イベントを通知
                this.SizeTextChanged?.Invoke(this, e);
            }
        }

        #endregion
        #endregion
        private void PipingCreateFromLinesContextPanel_Load(object sender, EventArgs e)
        {

        }

        /// <summary>
        /// Raises IntervalButtonUpper, then posts SetupHeightControls so the height, base floor and
        /// interval boxes are reread from the height panel after the listeners have changed it.
        /// </summary>
        private void FlatButtonUpper_ButtonClick(object sender, EventArgs e)
        {
            this.IntervalButtonUpper?.Invoke(null, null);
            this.BeginInvoke(new ValleLia.Forms.InvokeDelegate(this.SetupHeightControls));
        }

        /// <summary>
        /// Mirror of the upper button, raising IntervalButtonDown.
        /// </summary>
        private void FlatButtonDown_ButtonClick(object sender, EventArgs e)
        {
            this.IntervalButtonDown?.Invoke(null, null);
            this.BeginInvoke(new ValleLia.Forms.InvokeDelegate(this.SetupHeightControls));
        }

        private void IntervalComboBox_ValueChanged(object sender, EventArgs e)
        {
            PipingCreateSettingPanel panel = this.heightPanel;
            if (panel != null)
            {
                // 段差ComboBoxの値が、タイプを変更しないままComboBoxを操作したとき変化しないため
                double intervalValue = panel.Interval;
                // Has no eventStarted check, so it runs for programmatic copies too. It writes
                // back only when the two values differ and Calc.IsNearValue does not treat them as
                // near, so a copy that brings in the panel's own value changes nothing.
                if (intervalValue != this.Interval && !ValleLia.Math.Calc.IsNearValue(this.heightPanel.Interval, this.Interval))
                {
                    // 高さ設定コントロールへ値変更を通知
                    this.heightPanel.Interval = this.Interval;
                }
            }
            GC.KeepAlive(this);
        }
  
        #region IDisposable

        /// <summary>
        /// When disposing, the component container is disposed first, and base.Dispose(true) runs
        /// in finally so base cleanup still happens if that throws. The finalizer path skips the
        /// managed components.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                try
                {
                    this.DisposeComponents();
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

        private void DisposeComponents()
        {
            System.ComponentModel.IContainer container = this.components;
            if (container != null)
            {
                container.Dispose();
            }
            GC.KeepAlive(this);
        }
        #endregion

        /// <summary>
        /// Closes the parent form before raising the event with null sender and args. This requires
        /// the panel to be hosted in a form, because ParentForm is dereferenced directly.
        /// </summary>
        private void refrigerantPipeSizeflatButton_ButtonClick(object sender, EventArgs e)
        {
            this.ParentForm.Close();
            this.RefrigerantPipeSizeflatButtonClick?.Invoke(null, null);
        }

        /// <summary>
        /// Custom drawing for the refrigerant list. Indexes below 0 or at or beyond Items.Count
        /// draw nothing. In the edit area, the control's current Text is drawn only up to its first
        /// space when it contains one, so "A B" draws "A"; drop-down rows draw the item's full
        /// ToString.
        /// </summary>
        private void sizeRefrigerantPipeComboBox_DrawItem(object sender, DrawItemEventArgs e)
        {
            if (e.Index >= 0)
            {
                ValueBox valueBox4= this.sizeRefrigerantPipeComboBox;
                if (e.Index < valueBox4.Items.Count)
                {

                    string text = this.sizeRefrigerantPipeComboBox.Items[e.Index].ToString();
                    //テキストボックス部描画
                    if ((e.State & DrawItemState.ComboBoxEdit) != 0)
                    {
                        string[] names = this.sizeRefrigerantPipeComboBox.Text.Split(' ');
                        if( names != null && names.Length > 1 )
                        {
                            text = names[0];
                        }
                    }

                    // The background is filled with e.BackColor and the text drawn in e.ForeColor,
                    // so selected and normal rows take their colors from the event's state.
                    Color bk = e.BackColor;
                    Rectangle bounds = e.Bounds;
                    ValleLia.Forms.ControlPaint.FillRectangle(e.Graphics, bounds, bk);

                    bounds = e.Bounds;
                    Color fore = e.ForeColor;
                    ValleLia.Forms.ControlPaint.DrawTextItem(e.Graphics, text, e.Font, bounds, fore);
                    GC.KeepAlive(this);
                    return;
                }
            }
            GC.KeepAlive(this);
        }

        /// <summary>
        /// The size panel acts on the click, size1 and size2 are recopied from it, and then their
        /// Text is set explicitly. eventStarted stays true, so when the text changes the size
        /// TextChanged handlers run, write it back and raise SizeTextChanged. size3 is not touched.
        /// </summary>
        private void WhChangeButton_ButtonClick(object sender, EventArgs e)
        {
            this.sizePanel.WHChangeButtonButtonClick();
            this.sizePanel.CopyToSize1ComboBox(this.size1ComboBox);
            this.sizePanel.CopyToSize2ComboBox(this.size2ComboBox);
            this.size1ComboBox.Text = this.sizePanel.Size1Text;
            this.size2ComboBox.Text = this.sizePanel.Size2Text;

            GC.KeepAlive(this);

        }

        /// <summary>
        /// Stores the check state and then rebuilds every expansion control from the panel. That
        /// rebuild is what enables or disables the dependent controls.
        /// </summary>
        private void ExpansionCheckBox_CheckedChanged(object sender, EventArgs e)
        {
            if (this.eventStarted)
            {
                // パーツ拡張設定
                if (this.expansionPanel != null)
                {
                    this.expansionPanel.IsExpansion = this.expansionCheckBox.Checked;
                }

                // コントロール再セットアップ
                this.eventStarted = false;
                this.SetupExpansionPanel();
                this.eventStarted = true;
            }
        }

        /// <summary>
        /// Writes IsPaperValue and its inverse IsRealValue together; for example, paper checked
        /// gives flg 0, so IsRealValue is false. The real radio handler writes the same pair from
        /// the opposite side.
        /// </summary>
        private void PaperRadioButton_CheckedChanged(object sender, EventArgs e)
        {
            if (this.eventStarted)
            {

                if (this.expansionPanel != null)
                {
                    this.expansionPanel.IsPaperValue = this.paperRadioButton.Checked;
                    byte flg = (byte)((!this.paperRadioButton.Checked) ? 1 : 0);
                    this.expansionPanel.IsRealValue = flg!=0;
                }
                // コントロール再セットアップ
                this.eventStarted = false;
                this.SetupExpansionPanel();
                this.eventStarted = true;
            }
        }

        /// <summary>
        /// Mirror of the paper handler. Real checked gives flg 0, so IsPaperValue becomes false.
        /// </summary>
        private void RealRdioButton_CheckedChanged(object sender, EventArgs e)
        {
            if (this.eventStarted)
            {
                if (this.expansionPanel != null)
                {
                    this.expansionPanel.IsRealValue = this.realRdioButton.Checked;
                    byte flg = (byte)((!this.realRdioButton.Checked) ? 1 : 0);
                    this.expansionPanel.IsPaperValue = flg!=0;
                }
                // コントロール再セットアップ
                this.eventStarted = false;
                this.SetupExpansionPanel();
                this.eventStarted = true;
            }
        }

        /// <summary>
        /// Same write-then-rebuild pattern as the expansion checkbox, applied to the mask layer
        /// flag.
        /// </summary>
        private void MaskLayerCheckBox_CheckedChanged(object sender, EventArgs e)
        {
            if (this.eventStarted)
            {
                if (this.expansionPanel != null)
                {
                    this.expansionPanel.MaskLayer = this.maskLayerCheckBox.Checked;
                }
                // コントロール再セットアップ
                this.eventStarted = false;
                this.SetupExpansionPanel();
                this.eventStarted = true;
            }
        }

        /// <summary>
        /// Same pattern, applied to the mask pen color flag.
        /// </summary>
        private void MaskPenColorCheckBox_CheckedChanged(object sender, EventArgs e)
        {
            if (this.eventStarted)
            {
                if (this.expansionPanel != null)
                {
                    this.expansionPanel.MaskPenColor = this.maskPenColorCheckBox.Checked;
                }
                // コントロール再セットアップ
                this.eventStarted = false;
                this.SetupExpansionPanel();
                this.eventStarted = true;
            }
        }

        /// <summary>
        /// The get-layer checkbox maps to IsDrawingLayer, and the get-size checkbox below maps to
        /// IsDrawingPenColor.
        /// </summary>
        private void GetLayerFromdrawingCheckBox_CheckedChanged(object sender, EventArgs e)
        {
            if (this.eventStarted)
            {
                if (this.expansionPanel != null)
                {
                    this.expansionPanel.IsDrawingLayer = this.getLayerFromdrawingCheckBox.Checked;
                }
                // コントロール再セットアップ
                this.eventStarted = false;
                this.SetupExpansionPanel();
                this.eventStarted = true;
            }
        }

        private void GetSizeFromdrawingCheckBox_CheckedChanged(object sender, EventArgs e)
        {
            if (this.eventStarted)
            {
                if (this.expansionPanel != null)
                {
                    this.expansionPanel.IsDrawingPenColor = this.getSizeFromdrawingCheckBox.Checked;
                }
                // コントロール再セットアップ
                this.eventStarted = false;
                this.SetupExpansionPanel();
                this.eventStarted = true;
            }
        }

        /// <summary>
        /// Stores each value change at once. The rebuild then sets this box's ValueDouble back from
        /// the panel, so the box shows whatever the panel kept.
        /// </summary>
        private void ExpandedLntervalVaiueBox_ValueChanged(object sender, EventArgs e)
        {
            if (this.eventStarted)
            {
                if (this.expansionPanel != null)
                {
                    this.expansionPanel.ExpandedLnterval = this.expandedLntervalVaiueBox.ValueDouble;
                }
                // コントロール再セットアップ
                this.eventStarted = false;
                this.SetupExpansionPanel();
                this.eventStarted = true;
            }
        }

        /// <summary>
        /// Only tells the panel that editing has ended; the value itself was already stored by the
        /// ValueChanged handler.
        /// </summary>
        private void ExpandedLntervalVaiueBox_ValueEditEnd(object sender, EventArgs e)
        {
            if (this.eventStarted)
            {
                if (this.expansionPanel != null)
                     this.expansionPanel.ValueEditEndExpandedLntervalVaiueBoxFromContextPanel();
                GC.KeepAlive(this);
            }
        }

        /// <summary>
        /// Same immediate store and rebuild as the interval box, applied to MinLangth.
        /// </summary>
        private void MinLangthValueBox_ValueChanged(object sender, EventArgs e)
        {
            if (this.eventStarted)
            {
                if (this.expansionPanel != null)
                {
                    this.expansionPanel.MinLangth = this.minLangthValueBox.ValueDouble;
                }
                // コントロール再セットアップ
                this.eventStarted = false;
                this.SetupExpansionPanel();
                this.eventStarted = true;
            }
        }

        /// <summary>
        /// Signals the end of editing for the minimum length box; the value was already stored on
        /// each change.
        /// </summary>
        private void MinLangthValueBox_ValueEditEnd(object sender, EventArgs e)
        {
            if (this.eventStarted)
            {
                if (this.expansionPanel != null)
                    this.expansionPanel.ValueEditEndMinLangthValueBoxFromContextPanel();
                GC.KeepAlive(this);
            }
        }

        /// <summary>
        /// Clicking an already-checked alignment button returns early and sends nothing to the
        /// panel. Otherwise the panel handles the click and all three buttons are reread from its
        /// IsAlignment* flags.
        /// </summary>
        private void ButtonAlignmentCenter_ButtonClick(object sender, EventArgs e)
        {
            if (this.eventStarted)
            {
                if (this.buttonAlignmentCenter.Checked)
                {
                    GC.KeepAlive(this);
                    return;
                }
                if (this.expansionPanel != null)
                    this.expansionPanel.ClickAlignmentCenterFromContextPanel ();

                // コントロール再セットアップ
                this.eventStarted = false;
                this.SetupExpansionPanel();
                this.eventStarted = true;
            }
        }

        /// <summary>
        /// Same as the center button, routed to the panel's left-alignment handler.
        /// </summary>
        private void ButtonAlignmentLeft_ButtonClick(object sender, EventArgs e)
        {
            if (this.eventStarted)
            {
                if (this.buttonAlignmentLeft.Checked)
                {
                    GC.KeepAlive(this);
                    return;
                }
                if (this.expansionPanel != null)
                    this.expansionPanel.ClickAlignmentLeftFromContextPanel();

                // コントロール再セットアップ
                this.eventStarted = false;
                this.SetupExpansionPanel();
                this.eventStarted = true;
            }
        }

        /// <summary>
        /// Same as the center button, routed to the panel's right-alignment handler.
        /// </summary>
        private void ButtonAlignmentRight_ButtonClick(object sender, EventArgs e)
        {
            if (this.eventStarted)
            {
                if (this.buttonAlignmentRight.Checked)
                {
                    GC.KeepAlive(this);
                    return;
                }
                if (this.expansionPanel != null)
                    this.expansionPanel.ClickAlignmentRightFromContextPanel();

                // コントロール再セットアップ
                this.eventStarted = false;
                this.SetupExpansionPanel();
                this.eventStarted = true;
            }
        }
    }

   
}
