/*
 * Shows and edits the settings for a hood part: a list of parts items, a base width, height and
 * depth, a single or double choice, and an optional taper. The taper adds a second width and
 * height, two lengths, and horizontal and vertical alignment with offsets. OnInitializeCtrl fills
 * the list, and choosing a list item copies that item's dimensions into the base boxes. Values
 * move in both directions through a SettingsProvider (GetSpotPartsParameters,
 * SetSpotPartsParameters) and through the application-wide Parameters store under a
 * caller-supplied key prefix (AcquireParameters, UpdateParameters). The taper checkbox and
 * alignment radios call UpdateEnabled, which sets which boxes are enabled and raises ImageChanged
 * so the preview path from GetImagePath is read again.
 */
using Label = System.Windows.Forms.Label;
using ListBox = ValleLia.Forms.Controls.ListBox;
namespace ValleLia.Commands.Parts;

using System;
using System.Windows.Forms;

using ValleLia.Databases;
using ValleLia.Forms;
using ValleLia.Forms.Controls;
using ValleLia.Math;
using ValleLia.Tools;
using CheckBox = System.Windows.Forms.CheckBox;
using Label = System.Windows.Forms.Label;
using ListBox = ValleLia.Forms.Controls.ListBox;
using RadioButton = System.Windows.Forms.RadioButton;


/// <summary>
/// Also implements IMoveFocusByEnterKey, so the host can move focus through the input boxes with
/// the Enter key.
/// </summary>
public class DuctCtrlHood : SpotPartsControl, IMoveFocusByEnterKey {
    /// <summary>
    /// The three base dimension boxes take Double values. They map to the keys 横 (width), 縦
    /// (height) and 高さ (depth) in both the SettingsProvider and the part properties.
    /// </summary>
    private ValueBox comboBoxDepth;
    private ValueBox comboBoxWidth;
    private ValueBox comboBoxHeight;
    /// <summary>
    /// Holds PartsItem objects from the selected parts folder. Changing the selection copies that
    /// item's dimensions into the base boxes.
    /// </summary>
    private ListBox listBox1;
    private GroupBox groupBox3;
    private GroupBox groupBox1;
    /// <summary>
    /// Single starts checked in InitializeComponent, and GetSingleType reads only
    /// radioButtonSingle.
    /// </summary>
    private RadioButton radioButtonDouble;
    private RadioButton radioButtonSingle;
    private GroupBox groupBoxTaper;
    /// <summary>
    /// Controls the whole taper group. When it is unchecked, groupBoxTaper is disabled and no taper
    /// value is written, read or validated.
    /// </summary>
    private CheckBox checkBoxTaper;
    /// <summary>
    /// W2 and H2 must not exceed the base width and height, and L1 plus L2 must not exceed the
    /// depth (see IsValid).
    /// </summary>
    private ValueBox comboBoxW2;
    private ValueBox comboBoxL1;
    private ValueBox comboBoxH2;
    private ValueBox comboBoxL2;
    /// <summary>
    /// Each alignment panel holds a Left/Center/Right radio trio and its offset box, so checking
    /// one radio in a panel unchecks its siblings.
    /// </summary>
    private Panel panelArrangeVertical;
    private RadioButton radioButtonArrangeVerticalLeft;
    private RadioButton radioButtonArrangeVerticalCenter;
    private Label labelArrangeHeight;
    private RadioButton radioButtonArrangeVerticalRight;
    private Panel panelArrangeHorizon;
    private Label labelArrangeWidth;
    private RadioButton radioButtonArrangeHorizonRight;
    private RadioButton radioButtonArrangeHorizonCenter;
    private RadioButton radioButtonArrangeHorizonLeft;
    /// <summary>
    /// An offset is used only when its alignment is Left or Right. UpdateEnabled disables the box
    /// for Center.
    /// </summary>
    private ValueBox comboBoxOffsetX;
    private ValueBox comboBoxOffsetY;
    private TextBoxWithHeadline textBoxPartsSubSetCode;
    /// <summary>
    /// Disposed together with the control in Dispose, but only when it is non-null.
    /// </summary>
    private System.ComponentModel.IContainer components = null;

    /// <summary>
    /// If building the children or setting the DPI font throws, the partly built control is
    /// disposed and the exception is rethrown, so the caller never gets a half-initialised
    /// instance.
    /// </summary>
    public DuctCtrlHood() {
        try {
            InitializeComponent();
            global::ValleLia.Application.DpiHelper.SetupDefaultFont(this);
        } catch (Exception) {
            Dispose(disposing: true);
            throw;
        }
    }

    /// <summary>
    /// Disposes the component container only on an explicit dispose, then lets the base class
    /// release the rest.
    /// </summary>
    protected override void Dispose(bool disposing) {
        if (disposing && components != null) {
            components.Dispose();
        }
        base.Dispose(disposing);
    }

    /// <summary>
    /// Creates every child, applies localized layout and text from the resource file by control
    /// name, and wires the handlers. Layout is suspended on each container while children are
    /// added. The Center radios and Single are checked before their CheckedChanged handlers are
    /// attached, so UpdateEnabled does not run during construction.
    /// </summary>
    private void InitializeComponent() {
        System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(DuctCtrlHood));
        comboBoxDepth = new ValueBox();
        comboBoxWidth = new ValueBox();
        comboBoxHeight = new ValueBox();
        listBox1 = new ListBox();
        groupBox3 = new GroupBox();
        textBoxPartsSubSetCode = new TextBoxWithHeadline();
        groupBox1 = new GroupBox();
        radioButtonDouble = new RadioButton();
        radioButtonSingle = new RadioButton();
        groupBoxTaper = new GroupBox();
        panelArrangeVertical = new Panel();
        comboBoxOffsetY = new ValueBox();
        radioButtonArrangeVerticalLeft = new RadioButton();
        radioButtonArrangeVerticalCenter = new RadioButton();
        labelArrangeHeight = new Label();
        radioButtonArrangeVerticalRight = new RadioButton();
        panelArrangeHorizon = new Panel();
        comboBoxOffsetX = new ValueBox();
        labelArrangeWidth = new Label();
        radioButtonArrangeHorizonRight = new RadioButton();
        radioButtonArrangeHorizonCenter = new RadioButton();
        radioButtonArrangeHorizonLeft = new RadioButton();
        comboBoxW2 = new ValueBox();
        comboBoxL2 = new ValueBox();
        comboBoxL1 = new ValueBox();
        comboBoxH2 = new ValueBox();
        checkBoxTaper = new CheckBox();
        groupBox3.SuspendLayout();
        groupBox1.SuspendLayout();
        groupBoxTaper.SuspendLayout();
        panelArrangeVertical.SuspendLayout();
        panelArrangeHorizon.SuspendLayout();
        SuspendLayout();
        // 
        // comboBoxDepth
        // 
        resources.ApplyResources(comboBoxDepth, "comboBoxDepth");
        comboBoxDepth.Name = "comboBoxDepth";
        comboBoxDepth.Style = ValueBoxStyle.DropDown;
        comboBoxDepth.ValueType = global::ValleLia.Forms.Controls.ValueType.Double;
        // 
        // comboBoxWidth
        // 
        resources.ApplyResources(comboBoxWidth, "comboBoxWidth");
        comboBoxWidth.Name = "comboBoxWidth";
        comboBoxWidth.Style = ValueBoxStyle.DropDown;
        comboBoxWidth.ValueType = global::ValleLia.Forms.Controls.ValueType.Double;
        // 
        // comboBoxHeight
        // 
        resources.ApplyResources(comboBoxHeight, "comboBoxHeight");
        comboBoxHeight.Name = "comboBoxHeight";
        comboBoxHeight.Style = ValueBoxStyle.DropDown;
        comboBoxHeight.ValueType = global::ValleLia.Forms.Controls.ValueType.Double;
        // 
        // listBox1
        // 
        resources.ApplyResources(listBox1, "listBox1");
        listBox1.FormattingEnabled = true;
        listBox1.Name = "listBox1";
        listBox1.SelectedIndexChanged += new EventHandler(listBox1_SelectedIndexChanged);
        // 
        // groupBox3
        // 
        resources.ApplyResources(groupBox3, "groupBox3");
        groupBox3.Controls.Add(textBoxPartsSubSetCode);
        groupBox3.Controls.Add(comboBoxWidth);
        groupBox3.Controls.Add(comboBoxDepth);
        groupBox3.Controls.Add(comboBoxHeight);
        groupBox3.Name = "groupBox3";
        groupBox3.TabStop = false;
        // 
        // textBoxPartsSubSetCode
        // 
        resources.ApplyResources(textBoxPartsSubSetCode, "textBoxPartsSubSetCode");
        textBoxPartsSubSetCode.Name = "textBoxPartsSubSetCode";
        // 
        // groupBox1
        // 
        resources.ApplyResources(groupBox1, "groupBox1");
        groupBox1.Controls.Add(radioButtonDouble);
        groupBox1.Controls.Add(radioButtonSingle);
        groupBox1.Name = "groupBox1";
        groupBox1.TabStop = false;
        // 
        // radioButtonDouble
        // 
        resources.ApplyResources(radioButtonDouble, "radioButtonDouble");
        radioButtonDouble.Name = "radioButtonDouble";
        radioButtonDouble.UseVisualStyleBackColor = true;
        // 
        // radioButtonSingle
        // 
        resources.ApplyResources(radioButtonSingle, "radioButtonSingle");
        radioButtonSingle.Checked = true;
        radioButtonSingle.Name = "radioButtonSingle";
        radioButtonSingle.TabStop = true;
        radioButtonSingle.UseVisualStyleBackColor = true;
        // 
        // groupBoxTaper
        // 
        resources.ApplyResources(groupBoxTaper, "groupBoxTaper");
        groupBoxTaper.Controls.Add(panelArrangeVertical);
        groupBoxTaper.Controls.Add(panelArrangeHorizon);
        groupBoxTaper.Controls.Add(comboBoxW2);
        groupBoxTaper.Controls.Add(comboBoxL2);
        groupBoxTaper.Controls.Add(comboBoxL1);
        groupBoxTaper.Controls.Add(comboBoxH2);
        groupBoxTaper.Name = "groupBoxTaper";
        groupBoxTaper.TabStop = false;
        // 
        // panelArrangeVertical
        // 
        resources.ApplyResources(panelArrangeVertical, "panelArrangeVertical");
        panelArrangeVertical.Controls.Add(comboBoxOffsetY);
        panelArrangeVertical.Controls.Add(radioButtonArrangeVerticalLeft);
        panelArrangeVertical.Controls.Add(radioButtonArrangeVerticalCenter);
        panelArrangeVertical.Controls.Add(labelArrangeHeight);
        panelArrangeVertical.Controls.Add(radioButtonArrangeVerticalRight);
        panelArrangeVertical.Name = "panelArrangeVertical";
        // 
        // comboBoxOffsetY
        // 
        resources.ApplyResources(comboBoxOffsetY, "comboBoxOffsetY");
        comboBoxOffsetY.Name = "comboBoxOffsetY";
        comboBoxOffsetY.Style = ValueBoxStyle.DropDown;
        comboBoxOffsetY.ValueType = global::ValleLia.Forms.Controls.ValueType.Double;
        // 
        // radioButtonArrangeVerticalLeft
        // 
        resources.ApplyResources(radioButtonArrangeVerticalLeft, "radioButtonArrangeVerticalLeft");
        radioButtonArrangeVerticalLeft.Name = "radioButtonArrangeVerticalLeft";
        radioButtonArrangeVerticalLeft.UseVisualStyleBackColor = true;
        radioButtonArrangeVerticalLeft.CheckedChanged += new EventHandler(radioButtonArrange_CheckedChanged);
        // 
        // radioButtonArrangeVerticalCenter
        // 
        resources.ApplyResources(radioButtonArrangeVerticalCenter, "radioButtonArrangeVerticalCenter");
        radioButtonArrangeVerticalCenter.Checked = true;
        radioButtonArrangeVerticalCenter.Name = "radioButtonArrangeVerticalCenter";
        radioButtonArrangeVerticalCenter.TabStop = true;
        radioButtonArrangeVerticalCenter.UseVisualStyleBackColor = true;
        radioButtonArrangeVerticalCenter.CheckedChanged += new EventHandler(radioButtonArrange_CheckedChanged);
        // 
        // labelArrangeHeight
        // 
        resources.ApplyResources(labelArrangeHeight, "labelArrangeHeight");
        labelArrangeHeight.Name = "labelArrangeHeight";
        // 
        // radioButtonArrangeVerticalRight
        // 
        resources.ApplyResources(radioButtonArrangeVerticalRight, "radioButtonArrangeVerticalRight");
        radioButtonArrangeVerticalRight.Name = "radioButtonArrangeVerticalRight";
        radioButtonArrangeVerticalRight.UseVisualStyleBackColor = true;
        radioButtonArrangeVerticalRight.CheckedChanged += new EventHandler(radioButtonArrange_CheckedChanged);
        // 
        // panelArrangeHorizon
        // 
        resources.ApplyResources(panelArrangeHorizon, "panelArrangeHorizon");
        panelArrangeHorizon.Controls.Add(comboBoxOffsetX);
        panelArrangeHorizon.Controls.Add(labelArrangeWidth);
        panelArrangeHorizon.Controls.Add(radioButtonArrangeHorizonRight);
        panelArrangeHorizon.Controls.Add(radioButtonArrangeHorizonCenter);
        panelArrangeHorizon.Controls.Add(radioButtonArrangeHorizonLeft);
        panelArrangeHorizon.Name = "panelArrangeHorizon";
        // 
        // comboBoxOffsetX
        // 
        resources.ApplyResources(comboBoxOffsetX, "comboBoxOffsetX");
        comboBoxOffsetX.Name = "comboBoxOffsetX";
        comboBoxOffsetX.Style = ValueBoxStyle.DropDown;
        comboBoxOffsetX.ValueType = global::ValleLia.Forms.Controls.ValueType.Double;
        // 
        // labelArrangeWidth
        // 
        resources.ApplyResources(labelArrangeWidth, "labelArrangeWidth");
        labelArrangeWidth.Name = "labelArrangeWidth";
        // 
        // radioButtonArrangeHorizonRight
        // 
        resources.ApplyResources(radioButtonArrangeHorizonRight, "radioButtonArrangeHorizonRight");
        radioButtonArrangeHorizonRight.Name = "radioButtonArrangeHorizonRight";
        radioButtonArrangeHorizonRight.UseVisualStyleBackColor = true;
        radioButtonArrangeHorizonRight.CheckedChanged += new EventHandler(radioButtonArrange_CheckedChanged);
        // 
        // radioButtonArrangeHorizonCenter
        // 
        resources.ApplyResources(radioButtonArrangeHorizonCenter, "radioButtonArrangeHorizonCenter");
        radioButtonArrangeHorizonCenter.Checked = true;
        radioButtonArrangeHorizonCenter.Name = "radioButtonArrangeHorizonCenter";
        radioButtonArrangeHorizonCenter.TabStop = true;
        radioButtonArrangeHorizonCenter.UseVisualStyleBackColor = true;
        radioButtonArrangeHorizonCenter.CheckedChanged += new EventHandler(radioButtonArrange_CheckedChanged);
        // 
        // radioButtonArrangeHorizonLeft
        // 
        resources.ApplyResources(radioButtonArrangeHorizonLeft, "radioButtonArrangeHorizonLeft");
        radioButtonArrangeHorizonLeft.Name = "radioButtonArrangeHorizonLeft";
        radioButtonArrangeHorizonLeft.UseVisualStyleBackColor = true;
        radioButtonArrangeHorizonLeft.CheckedChanged += new EventHandler(radioButtonArrange_CheckedChanged);
        // 
        // comboBoxW2
        // 
        resources.ApplyResources(comboBoxW2, "comboBoxW2");
        comboBoxW2.Name = "comboBoxW2";
        comboBoxW2.Style = ValueBoxStyle.DropDown;
        comboBoxW2.ValueType = global::ValleLia.Forms.Controls.ValueType.Double;
        // 
        // comboBoxL2
        // 
        resources.ApplyResources(comboBoxL2, "comboBoxL2");
        comboBoxL2.Name = "comboBoxL2";
        comboBoxL2.Style = ValueBoxStyle.DropDown;
        comboBoxL2.ValueType = global::ValleLia.Forms.Controls.ValueType.Double;
        // 
        // comboBoxL1
        // 
        resources.ApplyResources(comboBoxL1, "comboBoxL1");
        comboBoxL1.Name = "comboBoxL1";
        comboBoxL1.Style = ValueBoxStyle.DropDown;
        comboBoxL1.ValueType = global::ValleLia.Forms.Controls.ValueType.Double;
        // 
        // comboBoxH2
        // 
        resources.ApplyResources(comboBoxH2, "comboBoxH2");
        comboBoxH2.Name = "comboBoxH2";
        comboBoxH2.Style = ValueBoxStyle.DropDown;
        comboBoxH2.ValueType = global::ValleLia.Forms.Controls.ValueType.Double;
        // 
        // checkBoxTaper
        // 
        resources.ApplyResources(checkBoxTaper, "checkBoxTaper");
        checkBoxTaper.Name = "checkBoxTaper";
        checkBoxTaper.UseVisualStyleBackColor = true;
        checkBoxTaper.CheckedChanged += new EventHandler(checkBoxTaper_CheckedChanged);
        // 
        // DuctCtrlHood
        // 
        resources.ApplyResources(this, "$this");
        AutoScaleMode = AutoScaleMode.Dpi;
        Controls.Add(checkBoxTaper);
        Controls.Add(groupBox3);
        Controls.Add(listBox1);
        Controls.Add(groupBox1);
        Controls.Add(groupBoxTaper);
        Name = "DuctCtrlHood";
        groupBox3.ResumeLayout(false);
        groupBox1.ResumeLayout(false);
        groupBoxTaper.ResumeLayout(false);
        panelArrangeVertical.ResumeLayout(false);
        panelArrangeHorizon.ResumeLayout(false);
        ResumeLayout(false);
        PerformLayout();
    }

    /// <summary>
    /// Rebuilds the list from Arg.SelectPartsFolder, skipping IDs that return no item, then sets
    /// defaults for each box and loads the alignment images.
    /// </summary>
    public override void OnInitializeCtrl() {
        // Any exception is caught and the method simply returns, so every step after the failing
        // one is skipped without notice.
        try {
            listBox1.Items.Clear();
            PartsFolder partsFolder = Arg.SelectPartsFolder;
            if (partsFolder != null) {
                foreach (string itemID in partsFolder.ItemIDs) {
                    PartsItem partsItem = partsFolder.GetPartsItem(itemID);
                    if (partsItem != null) {
                        listBox1.Items.Add(partsItem);
                    }
                }
                if (listBox1.Items.Count > 0) {
                    // Setting SelectedIndex raises listBox1_SelectedIndexChanged, so the first
                    // item's dimensions are loaded before the SetComboBoxItem calls below.
                    listBox1.SelectedIndex = 0;
                }
            }

            // Width and W2 share the key "Hood.Width", height and H2 share "Hood.Height", and L1
            // and L2 share "Hood.L". Each call passes its own number, for example 1500 for the
            // base width and 750 for W2.
            SetComboBoxItem(comboBoxWidth, "Hood.Width", 1500);
            SetComboBoxItem(comboBoxHeight, "Hood.Height", 800);
            SetComboBoxItem(comboBoxDepth, "Hood.Depth");
            SetComboBoxItem(comboBoxW2, "Hood.Width", 750);
            SetComboBoxItem(comboBoxH2, "Hood.Height", 400);
            SetComboBoxItem(comboBoxL1, "Hood.L", 200);
            SetComboBoxItem(comboBoxL2, "Hood.L", 50);
            SetComboBoxItem(comboBoxOffsetX, "Hood.Offset");
            SetComboBoxItem(comboBoxOffsetY, "Hood.Offset");

            // Image keys are built from the control's Name. With Name "DuctCtrlHood" the first key
            // is "Cmd.Parts.DuctCtrlHood.ArrangeHorizonLeft".
            string text = "Cmd.Parts." + Name + ".";
            string horizonLeftImage = "ArrangeHorizonLeft";
            radioButtonArrangeHorizonLeft.Image = global::ValleLia.Application.SmallImages[text + horizonLeftImage];
            string horizonCenterImage = "ArrangeHorizonCenter";
            radioButtonArrangeHorizonCenter.Image = global::ValleLia.Application.SmallImages[text + horizonCenterImage];
            string horizonRightImage = "ArrangeHorizonRight";
            radioButtonArrangeHorizonRight.Image = global::ValleLia.Application.SmallImages[text + horizonRightImage];
            string verticalLeftImage = "ArrangeVerticalLeft";
            radioButtonArrangeVerticalLeft.Image = global::ValleLia.Application.SmallImages[text + verticalLeftImage];
            string verticalCenterImage = "ArrangeVerticalCenter";
            radioButtonArrangeVerticalCenter.Image = global::ValleLia.Application.SmallImages[text + verticalCenterImage];
            string verticalRightImage = "ArrangeVerticalRight";
            radioButtonArrangeVerticalRight.Image = global::ValleLia.Application.SmallImages[text + verticalRightImage];
            return;
        } catch (Exception) {
            return;
        }
    }

    /// <summary>
    /// Builds a new SettingsProvider from each box's Text (the typed text, not the parsed value).
    /// Taper keys are added only when taper is checked. For example, taper on with horizontal Left
    /// and vertical Center gives 揃え(横)=左端 with OffsetX, and 揃え(縦)=中心 with no OffsetY.
    /// </summary>
    public override SettingsProvider GetSpotPartsParameters() {
        SettingsProvider settingsProvider = new SettingsProvider();
        settingsProvider.set_String("略号", textBoxPartsSubSetCode.Text);
        settingsProvider.set_String("横", comboBoxWidth.Text);
        settingsProvider.set_String("縦", comboBoxHeight.Text);
        settingsProvider.set_String("高さ", comboBoxDepth.Text);
        settingsProvider.set_Boolean("Taper", checkBoxTaper.Checked);
        if (checkBoxTaper.Checked) {
            settingsProvider.set_String("W2", comboBoxW2.Text);
            settingsProvider.set_String("H2", comboBoxH2.Text);
            settingsProvider.set_String("L1", comboBoxL1.Text);
            settingsProvider.set_String("L2", comboBoxL2.Text);
            // Left is tested before Right, and anything else counts as Center. The strings 左端, 右端
            // and 中心 must match the ones SetSpotPartsParameters compares against.
            if (radioButtonArrangeHorizonLeft.Checked) {
                settingsProvider.set_String("揃え(横)", "左端");
                settingsProvider.set_String("OffsetX", comboBoxOffsetX.Text);
            } else if (radioButtonArrangeHorizonRight.Checked) {
                settingsProvider.set_String("揃え(横)", "右端");
                settingsProvider.set_String("OffsetX", comboBoxOffsetX.Text);
            } else {
                settingsProvider.set_String("揃え(横)", "中心");
            }
            if (radioButtonArrangeVerticalLeft.Checked) {
                settingsProvider.set_String("揃え(縦)", "左端");
                settingsProvider.set_String("OffsetY", comboBoxOffsetY.Text);
            } else if (radioButtonArrangeVerticalRight.Checked) {
                settingsProvider.set_String("揃え(縦)", "右端");
                settingsProvider.set_String("OffsetY", comboBoxOffsetY.Text);
            } else {
                settingsProvider.set_String("揃え(縦)", "中心");
            }
        }
        // The 給排の区別 entry is added only for a new placement, never when Arg.IsEdit is true.
        if (!Arg.IsEdit) {
            settingsProvider.set_String("給排の区別", "吸込口");
        }
        return settingsProvider;
    }

    public override void SetSpotPartsParameters(SettingsProvider @params) {
        string text = null;
        string verticalAlignment = null;
        radioButtonSingle.Checked = (Arg.SingleType == SpotPartsCommandArg.SingleTypes.Single);
        radioButtonDouble.Checked = !radioButtonSingle.Checked;
        textBoxPartsSubSetCode.Text = @params.GetString("略号", textBoxPartsSubSetCode.Text);
        comboBoxWidth.ValueDouble = @params.GetDouble("横", comboBoxWidth.ValueDouble);
        comboBoxHeight.ValueDouble = @params.GetDouble("縦", comboBoxHeight.ValueDouble);
        comboBoxDepth.ValueDouble = @params.GetDouble("高さ", comboBoxDepth.ValueDouble);
        // Taper is restored before the taper keys, so those keys are read only when taper ends up
        // checked. If Checked changes, the handler also runs UpdateEnabled.
        checkBoxTaper.Checked = @params.GetBoolean("Taper", checkBoxTaper.Checked);
        if (checkBoxTaper.Checked) {
            comboBoxW2.ValueDouble = @params.GetDouble("W2", comboBoxW2.ValueDouble);
            comboBoxH2.ValueDouble = @params.GetDouble("H2", comboBoxH2.ValueDouble);
            comboBoxL1.ValueDouble = @params.GetDouble("L1", comboBoxL1.ValueDouble);
            comboBoxL2.ValueDouble = @params.GetDouble("L2", comboBoxL2.ValueDouble);
            // text starts as null, so a missing key yields null and falls through to Center. Any
            // string other than 左端 or 右端 also gives Center.
            text = @params.GetString("揃え(横)", text);
            ButtonArrangeHorizon selectButton = ((text == "左端") ? ButtonArrangeHorizon.Left : ((!(text == "右端")) ? ButtonArrangeHorizon.Center : ButtonArrangeHorizon.Right));
            SetRadioButtonArrangeHorizon(selectButton);
            verticalAlignment = @params.GetString("揃え(縦)", verticalAlignment);
            ButtonArrangeVertical selectButton2 = ((verticalAlignment == "左端") ? ButtonArrangeVertical.Left : ((!(verticalAlignment == "右端")) ? ButtonArrangeVertical.Center : ButtonArrangeVertical.Right));
            SetRadioButtonArrangeVertical(selectButton2);
            // Offsets are read whatever the alignment. A Center entry normally has no OffsetX or
            // OffsetY, so the box keeps its previous value.
            comboBoxOffsetX.ValueDouble = @params.GetDouble("OffsetX", comboBoxOffsetX.ValueDouble);
            comboBoxOffsetY.ValueDouble = @params.GetDouble("OffsetY", comboBoxOffsetY.ValueDouble);
        }
        // Runs last so the enabled states and the preview image match the restored values, even if
        // no CheckedChanged event fired.
        UpdateEnabled();
    }

    /// <summary>
    /// Accepts four script IDs. "sd" must be exactly "Double" or "Single". "w", "h" and "d" are
    /// converted, passed through Calc.Round with 0, and rejected below 0.001. Returning false
    /// leaves the box unchanged, and any other ID goes to the base class.
    /// </summary>
    public override bool SetRebroScriptParameter(string paramID, string value) {
        if (paramID == "sd") {
            switch (value) {
            case "Double":
                radioButtonDouble.Checked = true;
                return true;
            case "Single":
                radioButtonSingle.Checked = true;
                return true;
            }
            return false;
        }
        if (paramID == "w") {
            double width = Calc.Round(StringConvert.ToDouble(value), 0);
            if (width < 0.001) {
                return false;
            }
            comboBoxWidth.ValueDouble = width;
            return true;
        }
        if (paramID == "h") {
            double height = Calc.Round(StringConvert.ToDouble(value), 0);
            if (height < 0.001) {
                return false;
            }
            comboBoxHeight.ValueDouble = height;
            return true;
        }
        if (paramID == "d") {
            double depth = Calc.Round(StringConvert.ToDouble(value), 0);
            if (depth < 0.001) {
                return false;
            }
            comboBoxDepth.ValueDouble = depth;
            return true;
        }
        return base.SetRebroScriptParameter(paramID, value);
    }

    /// <summary>
    /// Returns the first selected entry as a PartsItem, or null when nothing is selected or the
    /// entry is not a PartsItem.
    /// </summary>
    public override PartsItem GetPartsItem() {
        PartsItem result = null;
        if (listBox1.SelectedItems.Count > 0) {
            result = listBox1.SelectedItems[0] as PartsItem;
        }
        return result;
    }

    /// <summary>
    /// Restores last-used values from the application-wide Parameters store. Each key is prmKey
    /// plus a suffix, so prmKey "Hood." reads "Hood.Width". Fallbacks are the controls' current
    /// values, except that Single defaults to false (meaning Double) and both alignments default to
    /// Center.
    /// </summary>
    public override void AcquireParameters(string prmKey) {
        radioButtonSingle.Checked = global::ValleLia.Application.Parameters.GetBoolean(prmKey + "Single", false);
        radioButtonDouble.Checked = !radioButtonSingle.Checked;
        PartsItem partsItem = GetPartsItem();
        // The sub-set code falls back to the selected item's 略号 property, which depends on the
        // list selection made in OnInitializeCtrl. With no selection it falls back to the box's
        // own text.
        textBoxPartsSubSetCode.Text = global::ValleLia.Application.Parameters.GetString(prmKey + "SubSetCode"
                                        , partsItem != null ? partsItem.GetPropertyValue("略号") : textBoxPartsSubSetCode.Text);
        comboBoxWidth.ValueDouble = global::ValleLia.Application.Parameters.GetDouble(prmKey + "Width"
                                        , comboBoxWidth.ValueDouble);
        comboBoxHeight.ValueDouble = global::ValleLia.Application.Parameters.GetDouble(prmKey + "Height"
                                        , comboBoxHeight.ValueDouble);
        comboBoxDepth.ValueDouble = global::ValleLia.Application.Parameters.GetDouble(prmKey + "Depth"
                                        , comboBoxDepth.ValueDouble);
        checkBoxTaper.Checked = global::ValleLia.Application.Parameters.GetBoolean(prmKey + "Taper"
                                        , checkBoxTaper.Checked);
        // Taper values are restored only when the stored or current taper flag is true.
        if (checkBoxTaper.Checked) {
            comboBoxW2.ValueDouble = global::ValleLia.Application.Parameters.GetDouble(prmKey + "W2"
                                        , comboBoxW2.ValueDouble);
            comboBoxH2.ValueDouble = global::ValleLia.Application.Parameters.GetDouble(prmKey + "H2"
                                        , comboBoxH2.ValueDouble);
            comboBoxL1.ValueDouble = global::ValleLia.Application.Parameters.GetDouble(prmKey + "L1"
                                        , comboBoxL1.ValueDouble);
            comboBoxL2.ValueDouble = global::ValleLia.Application.Parameters.GetDouble(prmKey + "L2"
                                        , comboBoxL2.ValueDouble);
            SetRadioButtonArrangeHorizon(global::ValleLia.Application.Parameters.GetEnum(prmKey + "ArrangeHorizon"
                                        , ButtonArrangeHorizon.Center));
            SetRadioButtonArrangeVertical(global::ValleLia.Application.Parameters.GetEnum(prmKey + "ArrangeVertical"
                                        , ButtonArrangeVertical.Center));
            // The store uses the suffixes OffX and OffY, unlike the OffsetX and OffsetY keys in
            // the SettingsProvider. UpdateParameters writes the same OffX and OffY.
            comboBoxOffsetX.ValueDouble = global::ValleLia.Application.Parameters.GetDouble(prmKey + "OffX"
                                        , comboBoxOffsetX.ValueDouble);
            comboBoxOffsetY.ValueDouble = global::ValleLia.Application.Parameters.GetDouble(prmKey + "OffY"
                                        , comboBoxOffsetY.ValueDouble);
        }
        UpdateEnabled();
    }

    /// <summary>
    /// Writes the same suffixes that AcquireParameters reads. Taper values are written only while
    /// taper is checked, so saving with taper off keeps any taper values stored earlier.
    /// </summary>
    public override void UpdateParameters(string prmKey) {
        global::ValleLia.Application.Parameters.set_Boolean(prmKey + "Single", radioButtonSingle.Checked);
        global::ValleLia.Application.Parameters.set_String(prmKey + "SubSetCode", textBoxPartsSubSetCode.Text);
        global::ValleLia.Application.Parameters.set_Double(prmKey + "Width", comboBoxWidth.ValueDouble);
        global::ValleLia.Application.Parameters.set_Double(prmKey + "Height", comboBoxHeight.ValueDouble);
        global::ValleLia.Application.Parameters.set_Double(prmKey + "Depth", comboBoxDepth.ValueDouble);
        global::ValleLia.Application.Parameters.set_Boolean(prmKey + "Taper", checkBoxTaper.Checked);
        if (checkBoxTaper.Checked) {
            global::ValleLia.Application.Parameters.set_Double(prmKey + "W2", comboBoxW2.ValueDouble);
            global::ValleLia.Application.Parameters.set_Double(prmKey + "H2", comboBoxH2.ValueDouble);
            global::ValleLia.Application.Parameters.set_Double(prmKey + "L1", comboBoxL1.ValueDouble);
            global::ValleLia.Application.Parameters.set_Double(prmKey + "L2", comboBoxL2.ValueDouble);
            // Same priority as GetSpotPartsParameters: Left first, then Right, otherwise Center.
            // Each value is stored as its enum so GetEnum can read it back.
            ButtonArrangeHorizon value = ((!radioButtonArrangeHorizonLeft.Checked) 
                                            ? (radioButtonArrangeHorizonRight.Checked ? ButtonArrangeHorizon.Right : ButtonArrangeHorizon.Center) : ButtonArrangeHorizon.Left);
            global::ValleLia.Application.Parameters.SetValue(prmKey + "ArrangeHorizon", value);
            ButtonArrangeVertical value2 = ((!radioButtonArrangeVerticalLeft.Checked) 
                                            ? (radioButtonArrangeVerticalRight.Checked ? ButtonArrangeVertical.Right : ButtonArrangeVertical.Center) : ButtonArrangeVertical.Left);
            global::ValleLia.Application.Parameters.SetValue(prmKey + "ArrangeVertical", value2);
            global::ValleLia.Application.Parameters.set_Double(prmKey + "OffX", comboBoxOffsetX.ValueDouble);
            global::ValleLia.Application.Parameters.set_Double(prmKey + "OffY", comboBoxOffsetY.ValueDouble);
        }
        return;
    }

    /// <summary>
    /// Anything other than Single being checked is reported as Double.
    /// </summary>
    public override SpotPartsCommandArg.SingleTypes GetSingleType() {
        if (radioButtonSingle.Checked) {
            return SpotPartsCommandArg.SingleTypes.Single;
        }
        return SpotPartsCommandArg.SingleTypes.Double;
    }

    /// <summary>
    /// Returns the labels of invalid fields, and an empty collection means valid. The first pass
    /// checks each field on its own: W, H, D, W2 and H2 must be above 0, while L1, L2 and the
    /// offsets must be 0 or more. Offsets are checked only for Left or Right alignment.
    /// </summary>
    public override StringCollection IsValid() {
        StringCollection stringCollection = new StringCollection();
        if (string.IsNullOrEmpty(comboBoxWidth.Text) || comboBoxWidth.ValueDouble <= 0.0) {
            stringCollection.Add("W(幅)");
        }
        if (string.IsNullOrEmpty(comboBoxHeight.Text) || comboBoxHeight.ValueDouble <= 0.0) {
            stringCollection.Add("H(縦)");
        }
        if (string.IsNullOrEmpty(comboBoxDepth.Text) || comboBoxDepth.ValueDouble <= 0.0) {
            stringCollection.Add("D(厚み)");
        }
        if (checkBoxTaper.Checked) {
            if (string.IsNullOrEmpty(comboBoxW2.Text) || comboBoxW2.ValueDouble <= 0.0) {
                stringCollection.Add("W2(横)");
            }
            if (string.IsNullOrEmpty(comboBoxH2.Text) || comboBoxH2.ValueDouble <= 0.0) {
                stringCollection.Add("H2(縦)");
            }
            // L1 and L2 may be zero, unlike the widths and heights.
            if (string.IsNullOrEmpty(comboBoxL1.Text) || comboBoxL1.ValueDouble < 0.0) {
                stringCollection.Add("L1(長さ)");
            }
            if (string.IsNullOrEmpty(comboBoxL2.Text) || comboBoxL2.ValueDouble < 0.0) {
                stringCollection.Add("L2(長さ)");
            }
            if (radioButtonArrangeHorizonLeft.Checked || radioButtonArrangeHorizonRight.Checked) {
                if (string.IsNullOrEmpty(comboBoxOffsetX.Text) || comboBoxOffsetX.ValueDouble < 0.0) {
                    stringCollection.Add("X(振り幅)");
                }
            }
            if (radioButtonArrangeVerticalLeft.Checked || radioButtonArrangeVerticalRight.Checked) {
                if (string.IsNullOrEmpty(comboBoxOffsetY.Text) || comboBoxOffsetY.ValueDouble < 0.0) {
                    stringCollection.Add("Y(振り幅)");
                }
            }
        }
        // Stops early so the cross-field checks below never compare empty or out-of-range values.
        if (stringCollection.Count > 0) {
            return stringCollection;
        }
        // Second pass, reached only when every field passed alone: the tapered end must fit inside
        // the base.
        if (checkBoxTaper.Checked) {
            double valueDouble = comboBoxW2.ValueDouble;
            if (valueDouble > comboBoxWidth.ValueDouble) {
                stringCollection.Add("W2(横)");
            }
            double valueDouble2 = comboBoxH2.ValueDouble;
            if (valueDouble2 > comboBoxHeight.ValueDouble) {
                stringCollection.Add("H2(縦)");
            }
            // For Left or Right alignment, W2 plus the offset must not exceed the base width. With
            // width 1500 and W2 750, an OffsetX of 750 passes, but 800 gives 1550, which is more
            // than 1500, and fails.
            if (radioButtonArrangeHorizonLeft.Checked || radioButtonArrangeHorizonRight.Checked) {
                double valueDouble3 = comboBoxWidth.ValueDouble;
                double valueDouble4 = comboBoxOffsetX.ValueDouble;
                if (valueDouble3 < comboBoxW2.ValueDouble + valueDouble4) {
                    stringCollection.Add("X(振り幅)");
                }
            }
            if (radioButtonArrangeVerticalLeft.Checked || radioButtonArrangeVerticalRight.Checked) {
                double valueDouble5 = comboBoxHeight.ValueDouble;
                double valueDouble6 = comboBoxOffsetY.ValueDouble;
                if (valueDouble5 < comboBoxH2.ValueDouble + valueDouble6) {
                    stringCollection.Add("Y(振り幅)");
                }
            }
            // Depth must cover L1 plus L2. L1 200 and L2 50 need a depth of at least 250, and a
            // shortfall reports both lengths.
            double valueDouble7 = comboBoxDepth.ValueDouble;
            double valueDouble8 = comboBoxL2.ValueDouble;
            if (valueDouble7 < comboBoxL1.ValueDouble + valueDouble8) {
                stringCollection.Add("L1(長さ)");
                stringCollection.Add("L2(長さ)");
            }
        }
        return stringCollection;
    }

    /// <summary>
    /// Sets the Enter-key order, all in group 0: code, base sizes, taper sizes, then offsets. Boxes
    /// are listed whether or not they are enabled.
    /// </summary>
    public virtual void MoveFocusByEnterKey(MoveFocusByEnterKeyGroupList list) {
        list.Add(textBoxPartsSubSetCode, 0);
        list.Add(comboBoxWidth, 0);
        list.Add(comboBoxHeight, 0);
        list.Add(comboBoxDepth, 0);
        list.Add(comboBoxW2, 0);
        list.Add(comboBoxH2, 0);
        list.Add(comboBoxL1, 0);
        list.Add(comboBoxL2, 0);
        list.Add(comboBoxOffsetX, 0);
        list.Add(comboBoxOffsetY, 0);
    }

    /// <summary>
    /// Appends a suffix only for a tapered hood. H is followed by L, R or C for the horizontal
    /// choice, then V is followed by L, R or C for the vertical choice, so horizontal Right with
    /// vertical Center gives ".Arrange.HRVC". Without taper the base path is returned unchanged.
    /// </summary>
    public override string GetImagePath() {
        string text = base.GetImagePath();
        if (checkBoxTaper.Checked) {
            if (radioButtonArrangeHorizonLeft.Checked) {
                if (radioButtonArrangeVerticalRight.Checked) {
                    text += ".Arrange.HLVR";
                } else if (radioButtonArrangeVerticalLeft.Checked) {
                    text += ".Arrange.HLVL";
                } else {
                    text += ".Arrange.HLVC";
                }
            } else if (radioButtonArrangeHorizonRight.Checked) {
                if (radioButtonArrangeVerticalRight.Checked) {
                    text += ".Arrange.HRVR";
                } else if (radioButtonArrangeVerticalLeft.Checked) {
                    text += ".Arrange.HRVL";
                } else {
                    text += ".Arrange.HRVC";
                }
            } else if (radioButtonArrangeVerticalRight.Checked) {
                text += ".Arrange.HCVR";
            } else if (radioButtonArrangeVerticalLeft.Checked) {
                text += ".Arrange.HCVL";
            } else {
                text += ".Arrange.HCVC";
            }
        }
        return text;
    }

    /// <summary>
    /// Enables the taper group and each offset only where it applies, then raises ImageChanged so
    /// the preview reads GetImagePath again. Offsets are toggled even while the group is disabled,
    /// and the disabled group still greys out its children.
    /// </summary>
    private void UpdateEnabled() {
        groupBoxTaper.Enabled = checkBoxTaper.Checked;
        comboBoxOffsetX.Enabled = !radioButtonArrangeHorizonCenter.Checked;
        comboBoxOffsetY.Enabled = !radioButtonArrangeVerticalCenter.Checked;
        raise_ImageChanged(this, null);
    }

    /// <summary>
    /// Any value other than Left or Right selects Center. Checking one radio unchecks its siblings
    /// and raises CheckedChanged on each, so UpdateEnabled may run more than once.
    /// </summary>
    private void SetRadioButtonArrangeHorizon(ButtonArrangeHorizon selectButton) {
        if (selectButton == ButtonArrangeHorizon.Left) {
            radioButtonArrangeHorizonLeft.Checked = true;
        } else if (selectButton == ButtonArrangeHorizon.Right) {
            radioButtonArrangeHorizonRight.Checked = true;
        } else {
            radioButtonArrangeHorizonCenter.Checked = true;
        }
    }

    private void SetRadioButtonArrangeVertical(ButtonArrangeVertical selectButton) {
        if (selectButton == ButtonArrangeVertical.Left) {
            radioButtonArrangeVerticalLeft.Checked = true;
        } else if (selectButton == ButtonArrangeVertical.Right) {
            radioButtonArrangeVerticalRight.Checked = true;
        } else {
            radioButtonArrangeVerticalCenter.Checked = true;
        }
    }

    /// <summary>
    /// Ignores deselection (index -1). Each property lookup passes the box's current text as the
    /// second argument before the result is converted to a double.
    /// </summary>
    private void listBox1_SelectedIndexChanged(object sender, EventArgs e) {
        if (listBox1.SelectedIndex == -1) {
            return;
        }
        PartsItem partsItem = listBox1.SelectedItems[0] as PartsItem;
        if (partsItem != null) {
            comboBoxWidth.ValueDouble = StringConvert.ToDouble(partsItem.GetPropertyValue("横", comboBoxWidth.Text));
            comboBoxHeight.ValueDouble = StringConvert.ToDouble(partsItem.GetPropertyValue("縦", comboBoxHeight.Text));
            comboBoxDepth.ValueDouble = StringConvert.ToDouble(partsItem.GetPropertyValue("高さ", comboBoxDepth.Text));
        }
    }

    /// <summary>
    /// Shared by all six alignment radios, including the events raised when a sibling is unchecked.
    /// </summary>
    private void radioButtonArrange_CheckedChanged(object sender, EventArgs e) {
        UpdateEnabled();
    }

    /// <summary>
    /// Toggling taper changes the group's enabled state and the image suffix, so both are
    /// refreshed.
    /// </summary>
    private void checkBoxTaper_CheckedChanged(object sender, EventArgs e) {
        UpdateEnabled();
    }
}
