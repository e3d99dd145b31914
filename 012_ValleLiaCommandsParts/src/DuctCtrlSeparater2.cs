/*
 * Backs a WinForms panel where the user sizes a rectangular duct fitting with one main duct
 * (W1/H1) and two branches (W2/H2 and W3/H3), then places it by point or by picking existing
 * ducts. Branch bends are entered either as a ratio (R2/R3) that derives the inside radius and leg
 * lengths, or as those values directly. The main size is split between the branches by
 * section-area ratio or by typed sizes. Values move between the boxes and a SettingsProvider in
 * GetSpotPartsParameters and SetSpotPartsParameters, and between the boxes and the prmKey-prefixed
 * Parameters store in AcquireParameters and UpdateParameters. TextChanged and CheckedChanged
 * handlers keep dependent boxes in step through SetRadiusR2, SetRadiusR3 and SetSplitSize, and
 * UpdateEnabled reapplies enabled states and recalculates after bulk loads. In connect mode
 * (radioButtonEntity checked), SelectedEntity and SelectedConnectPoints fill the SettingsProvider
 * from picked entities and points.
 */
#region Using

using System;
using System.Collections.Generic;

using System.Windows.Forms;

using static ValleLia.Application;
using ValleLia.Databases;
using ValleLia.Drawing;
using ValleLia.Entities.FacilityItems;
using ValleLia.Forms;
using ValleLia.Forms.Controls;
using ValleLia.Math;
using ValleLia.Tools;
using HelpIcon = ValleLia.Forms.Controls.HelpIcon;
using Label = System.Windows.Forms.Label;

#endregion Using

namespace ValleLia.Commands.Parts
{
    // ******************************************************************
    // * DuctCtrlSeparater2コントロールクラス
    // ******************************************************************
    public class DuctCtrlSeparater2 : SpotPartsControl, IMoveFocusByEnterKey
    {
    #region Variables

    /// <summary>
    /// R2 and R3 hold bend ratios: SetRadiusR2 multiplies R2 by W2, and SetRadiusR3 multiplies R3
    /// by H3, to derive the inside radius and both leg lengths of each branch.
    /// </summary>
    private ComboBoxWithHeadline comboBoxR2;
    private ComboBoxWithHeadline comboBoxH2;
    private ComboBoxWithHeadline comboBoxW2;
    private ComboBoxWithHeadline comboBoxW3;
    private ComboBoxWithHeadline comboBoxH3;
    private ComboBoxWithHeadline comboBoxR3;
    private GroupBox groupBox2;
    private GroupBox groupBox4;
    private GroupBox groupBox6;
    /// <summary>
    /// Index 0 is area-ratio distribution and index 1 is actual-size distribution; the items are
    /// added in that order in OnInitializeCtrl, and several methods compare SelectedIndex against
    /// these positions.
    /// </summary>
    private ComboBoxWithHeadline comboBoxSplitType;
    private ComboBoxWithHeadline comboBoxLengthX2;
    private ComboBoxWithHeadline comboBoxSideZ2;
    private ComboBoxWithHeadline comboBoxLengthX3;
    private ComboBoxWithHeadline comboBoxSideY3;
    private GroupBox groupBox1;
    private ComboBoxWithHeadline comboBoxW1;
    private ComboBoxWithHeadline comboBoxH1;
    /// <summary>
    /// The two radio buttons of each branch share a group box, so checking one unchecks the other;
    /// only the R radios have handlers, and those run on both check and uncheck.
    /// </summary>
    private RadioButton radioButtonRadius2;
    private RadioButton radioButtonR2;
    private ComboBoxWithHeadline comboBoxRadius2;
    private RadioButton radioButtonRadius3;
    private RadioButton radioButtonR3;
    private ComboBoxWithHeadline comboBoxRadius3;
    private GroupBox groupBox;
    private Panel panel1;
    /// <summary>
    /// SetFlatButton keeps exactly one of the four corner buttons checked; every reader tests them
    /// in the order TR, TL, BR and falls back to BL.
    /// </summary>
    private FlatButton flatButtonTR;
    private Label label1;
    /// <summary>
    /// When checked, IsConnectMode returns true and placement parameters come from picked entities
    /// and points rather than from the corner buttons and offset boxes.
    /// </summary>
    private RadioButton radioButtonEntity;
    private RadioButton radioButtonPoint;
    private FlatButton flatButtonBL;
    private FlatButton flatButtonBR;
    private FlatButton flatButtonTL;
    private ComboBoxWithHeadline comboBoxLengthY2;
    private ComboBoxWithHeadline comboBoxLengthZ3;
    /// <summary>
    /// Split2 and Split3 share the main duct's width (or its height when widthDistribution is set);
    /// most paths keep Split3 equal to that total minus Split2.
    /// </summary>
    private ComboBoxWithHeadline comboBoxSplit2;
    private ComboBoxWithHeadline comboBoxSplit3;
    private System.ComponentModel.IContainer components;
    private CheckBox checkBoxT16;
    private HelpIcon helpIconUseThicknessMoreThan15;
    /// <summary>
    /// When true, SetSplitSize and SetSpotPartsParameters divide H1 instead of W1; it starts false,
    /// is read from incoming parameters and is passed on only for new parts.
    /// </summary>
    private bool widthDistribution;
    /// <summary>
    /// Stays false until OnInitializeCtrl finishes; the split-box handlers return while it is false
    /// and clear it while they run, so a value one handler writes into the other split box does not
    /// trigger the opposite recalculation.
    /// </summary>
    private bool aVailable;

    #endregion Variables
    #region 初期化

    /// <summary>
    /// 初期化
    /// </summary>
    public DuctCtrlSeparater2()
    {
        // If InitializeComponent or the font setup throws, success stays false and the finally
        // block disposes the half-built control before the exception propagates.
        bool success = false;
        try
        {
            InitializeComponent();
            DpiHelper.SetupDefaultFont(this);
            // Distribution divides the main width by default until SetSpotPartsParameters reads a
            // stored flag.
            widthDistribution = false;
            success = true;
        }
        finally
        {
            if (!success)
            {
                Dispose();
            }
        }
    }

    /// <summary>
    /// 使用中のリソースを解放する。
    /// </summary>
    /// <param name="disposing">マネージリソースを解放する場合は true</param>
    protected override void Dispose(bool disposing)
    {
        // On explicit disposal, the designer container is released first; on the finalizer path
        // only the base class is told to clean up.
        if (disposing)
        {
            try
            {
                if (components != null)
                {
                    components.Dispose();
                }
            }
            finally
            {
                // Base disposal sits in finally so that it still runs if releasing the designer
                // components throws.
                base.Dispose(true);
            }
        }
        else
        {
            base.Dispose(false);
        }
    }

    #endregion 初期化
    #region Windows フォーム デザイナで生成されたコード

    /// <summary> 
    /// デザイナ サポートに必要なメソッドです。このメソッドの内容を
    /// コード エディタで変更しないでください。
    /// </summary>
    private void InitializeComponent()
    {
        System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(DuctCtrlSeparater2));
        this.comboBoxR3 = new ValleLia.Forms.Controls.ComboBoxWithHeadline();
        this.comboBoxR2 = new ValleLia.Forms.Controls.ComboBoxWithHeadline();
        this.comboBoxH2 = new ValleLia.Forms.Controls.ComboBoxWithHeadline();
        this.comboBoxW2 = new ValleLia.Forms.Controls.ComboBoxWithHeadline();
        this.comboBoxW3 = new ValleLia.Forms.Controls.ComboBoxWithHeadline();
        this.comboBoxH3 = new ValleLia.Forms.Controls.ComboBoxWithHeadline();
        this.groupBox2 = new System.Windows.Forms.GroupBox();
        this.comboBoxLengthY2 = new ValleLia.Forms.Controls.ComboBoxWithHeadline();
        this.radioButtonRadius2 = new System.Windows.Forms.RadioButton();
        this.comboBoxLengthX2 = new ValleLia.Forms.Controls.ComboBoxWithHeadline();
        this.radioButtonR2 = new System.Windows.Forms.RadioButton();
        this.comboBoxSideZ2 = new ValleLia.Forms.Controls.ComboBoxWithHeadline();
        this.comboBoxRadius2 = new ValleLia.Forms.Controls.ComboBoxWithHeadline();
        this.comboBoxLengthX3 = new ValleLia.Forms.Controls.ComboBoxWithHeadline();
        this.comboBoxSideY3 = new ValleLia.Forms.Controls.ComboBoxWithHeadline();
        this.radioButtonRadius3 = new System.Windows.Forms.RadioButton();
        this.radioButtonR3 = new System.Windows.Forms.RadioButton();
        this.comboBoxRadius3 = new ValleLia.Forms.Controls.ComboBoxWithHeadline();
        this.comboBoxLengthZ3 = new ValleLia.Forms.Controls.ComboBoxWithHeadline();
        this.groupBox4 = new System.Windows.Forms.GroupBox();
        this.groupBox6 = new System.Windows.Forms.GroupBox();
        this.comboBoxSplit3 = new ValleLia.Forms.Controls.ComboBoxWithHeadline();
        this.comboBoxSplit2 = new ValleLia.Forms.Controls.ComboBoxWithHeadline();
        this.comboBoxSplitType = new ValleLia.Forms.Controls.ComboBoxWithHeadline();
        this.groupBox1 = new System.Windows.Forms.GroupBox();
        this.comboBoxH1 = new ValleLia.Forms.Controls.ComboBoxWithHeadline();
        this.comboBoxW1 = new ValleLia.Forms.Controls.ComboBoxWithHeadline();
        this.groupBox = new System.Windows.Forms.GroupBox();
        this.panel1 = new System.Windows.Forms.Panel();
        this.flatButtonBL = new ValleLia.Forms.Controls.FlatButton();
        this.flatButtonBR = new ValleLia.Forms.Controls.FlatButton();
        this.flatButtonTL = new ValleLia.Forms.Controls.FlatButton();
        this.flatButtonTR = new ValleLia.Forms.Controls.FlatButton();
        this.label1 = new System.Windows.Forms.Label();
        this.radioButtonEntity = new System.Windows.Forms.RadioButton();
        this.radioButtonPoint = new System.Windows.Forms.RadioButton();
        this.checkBoxT16 = new System.Windows.Forms.CheckBox();
        this.helpIconUseThicknessMoreThan15 = new ValleLia.Forms.Controls.HelpIcon();
        this.groupBox2.SuspendLayout();
        this.groupBox4.SuspendLayout();
        this.groupBox6.SuspendLayout();
        this.groupBox1.SuspendLayout();
        this.groupBox.SuspendLayout();
        this.panel1.SuspendLayout();
        this.SuspendLayout();
        // 
        // comboBoxR3
        // 
        resources.ApplyResources(this.comboBoxR3, "comboBoxR3");
        this.comboBoxR3.MaxLength = 23;
        this.comboBoxR3.Name = "comboBoxR3";
        this.comboBoxR3.Style = ValleLia.Forms.Controls.ValueBoxStyle.DropDown;
        this.comboBoxR3.ValueType = ValleLia.Forms.Controls.ValueType.Double;
        this.comboBoxR3.TextChanged += new System.EventHandler(this.comboBoxR3_TextChanged);
        // 
        // comboBoxR2
        // 
        resources.ApplyResources(this.comboBoxR2, "comboBoxR2");
        this.comboBoxR2.MaxLength = 23;
        this.comboBoxR2.Name = "comboBoxR2";
        this.comboBoxR2.Style = ValleLia.Forms.Controls.ValueBoxStyle.DropDown;
        this.comboBoxR2.ValueType = ValleLia.Forms.Controls.ValueType.Double;
        this.comboBoxR2.TextChanged += new System.EventHandler(this.comboBoxR2_TextChanged);
        // 
        // comboBoxH2
        // 
        resources.ApplyResources(this.comboBoxH2, "comboBoxH2");
        this.comboBoxH2.MaxLength = 23;
        this.comboBoxH2.Name = "comboBoxH2";
        this.comboBoxH2.Style = ValleLia.Forms.Controls.ValueBoxStyle.DropDown;
        this.comboBoxH2.ValueType = ValleLia.Forms.Controls.ValueType.Double;
        this.comboBoxH2.TextChanged += new System.EventHandler(this.comboBoxH2W3_TextChanged);
        // 
        // comboBoxW2
        // 
        resources.ApplyResources(this.comboBoxW2, "comboBoxW2");
        this.comboBoxW2.MaxLength = 23;
        this.comboBoxW2.Name = "comboBoxW2";
        this.comboBoxW2.Style = ValleLia.Forms.Controls.ValueBoxStyle.DropDown;
        this.comboBoxW2.ValueType = ValleLia.Forms.Controls.ValueType.Double;
        this.comboBoxW2.TextChanged += new System.EventHandler(this.comboBoxW2_TextChanged);
        // 
        // comboBoxW3
        // 
        resources.ApplyResources(this.comboBoxW3, "comboBoxW3");
        this.comboBoxW3.MaxLength = 23;
        this.comboBoxW3.Name = "comboBoxW3";
        this.comboBoxW3.Style = ValleLia.Forms.Controls.ValueBoxStyle.DropDown;
        this.comboBoxW3.ValueType = ValleLia.Forms.Controls.ValueType.Double;
        this.comboBoxW3.TextChanged += new System.EventHandler(this.comboBoxH2W3_TextChanged);
        // 
        // comboBoxH3
        // 
        resources.ApplyResources(this.comboBoxH3, "comboBoxH3");
        this.comboBoxH3.MaxLength = 23;
        this.comboBoxH3.Name = "comboBoxH3";
        this.comboBoxH3.Style = ValleLia.Forms.Controls.ValueBoxStyle.DropDown;
        this.comboBoxH3.ValueType = ValleLia.Forms.Controls.ValueType.Double;
        this.comboBoxH3.TextChanged += new System.EventHandler(this.comboBoxH3_TextChanged);
        // 
        // groupBox2
        // 
        resources.ApplyResources(this.groupBox2, "groupBox2");
        this.groupBox2.Controls.Add(this.comboBoxLengthY2);
        this.groupBox2.Controls.Add(this.radioButtonRadius2);
        this.groupBox2.Controls.Add(this.comboBoxH2);
        this.groupBox2.Controls.Add(this.comboBoxLengthX2);
        this.groupBox2.Controls.Add(this.comboBoxW2);
        this.groupBox2.Controls.Add(this.radioButtonR2);
        this.groupBox2.Controls.Add(this.comboBoxR2);
        this.groupBox2.Controls.Add(this.comboBoxSideZ2);
        this.groupBox2.Controls.Add(this.comboBoxRadius2);
        this.groupBox2.Name = "groupBox2";
        this.groupBox2.TabStop = false;
        // 
        // comboBoxLengthY2
        // 
        resources.ApplyResources(this.comboBoxLengthY2, "comboBoxLengthY2");
        this.comboBoxLengthY2.MaxLength = 23;
        this.comboBoxLengthY2.Name = "comboBoxLengthY2";
        this.comboBoxLengthY2.Style = ValleLia.Forms.Controls.ValueBoxStyle.DropDown;
        this.comboBoxLengthY2.ValueType = ValleLia.Forms.Controls.ValueType.Double;
        // 
        // radioButtonRadius2
        // 
        resources.ApplyResources(this.radioButtonRadius2, "radioButtonRadius2");
        this.radioButtonRadius2.Checked = true;
        this.radioButtonRadius2.Name = "radioButtonRadius2";
        this.radioButtonRadius2.TabStop = true;
        this.radioButtonRadius2.UseVisualStyleBackColor = true;
        // 
        // comboBoxLengthX2
        // 
        resources.ApplyResources(this.comboBoxLengthX2, "comboBoxLengthX2");
        this.comboBoxLengthX2.MaxLength = 23;
        this.comboBoxLengthX2.Name = "comboBoxLengthX2";
        this.comboBoxLengthX2.Style = ValleLia.Forms.Controls.ValueBoxStyle.DropDown;
        this.comboBoxLengthX2.ValueType = ValleLia.Forms.Controls.ValueType.Double;
        // 
        // radioButtonR2
        // 
        resources.ApplyResources(this.radioButtonR2, "radioButtonR2");
        this.radioButtonR2.Name = "radioButtonR2";
        this.radioButtonR2.UseVisualStyleBackColor = true;
        this.radioButtonR2.CheckedChanged += new System.EventHandler(this.radioButtonR2_CheckedChanged);
        // 
        // comboBoxSideZ2
        // 
        resources.ApplyResources(this.comboBoxSideZ2, "comboBoxSideZ2");
        this.comboBoxSideZ2.MaxLength = 23;
        this.comboBoxSideZ2.Name = "comboBoxSideZ2";
        this.comboBoxSideZ2.Style = ValleLia.Forms.Controls.ValueBoxStyle.DropDown;
        this.comboBoxSideZ2.ValueType = ValleLia.Forms.Controls.ValueType.Double;
        // 
        // comboBoxRadius2
        // 
        resources.ApplyResources(this.comboBoxRadius2, "comboBoxRadius2");
        this.comboBoxRadius2.MaxLength = 23;
        this.comboBoxRadius2.Name = "comboBoxRadius2";
        this.comboBoxRadius2.Style = ValleLia.Forms.Controls.ValueBoxStyle.DropDown;
        this.comboBoxRadius2.ValueType = ValleLia.Forms.Controls.ValueType.Double;
        this.comboBoxRadius2.TextChanged += new System.EventHandler(this.comboBoxRadius2_TextChanged);
        // 
        // comboBoxLengthX3
        // 
        resources.ApplyResources(this.comboBoxLengthX3, "comboBoxLengthX3");
        this.comboBoxLengthX3.MaxLength = 23;
        this.comboBoxLengthX3.Name = "comboBoxLengthX3";
        this.comboBoxLengthX3.Style = ValleLia.Forms.Controls.ValueBoxStyle.DropDown;
        this.comboBoxLengthX3.ValueType = ValleLia.Forms.Controls.ValueType.Double;
        // 
        // comboBoxSideY3
        // 
        resources.ApplyResources(this.comboBoxSideY3, "comboBoxSideY3");
        this.comboBoxSideY3.MaxLength = 23;
        this.comboBoxSideY3.Name = "comboBoxSideY3";
        this.comboBoxSideY3.Style = ValleLia.Forms.Controls.ValueBoxStyle.DropDown;
        this.comboBoxSideY3.ValueType = ValleLia.Forms.Controls.ValueType.Double;
        // 
        // radioButtonRadius3
        // 
        resources.ApplyResources(this.radioButtonRadius3, "radioButtonRadius3");
        this.radioButtonRadius3.Checked = true;
        this.radioButtonRadius3.Name = "radioButtonRadius3";
        this.radioButtonRadius3.TabStop = true;
        this.radioButtonRadius3.UseVisualStyleBackColor = true;
        // 
        // radioButtonR3
        // 
        resources.ApplyResources(this.radioButtonR3, "radioButtonR3");
        this.radioButtonR3.Name = "radioButtonR3";
        this.radioButtonR3.UseVisualStyleBackColor = true;
        this.radioButtonR3.CheckedChanged += new System.EventHandler(this.radioButtonR3_CheckedChanged);
        // 
        // comboBoxRadius3
        // 
        resources.ApplyResources(this.comboBoxRadius3, "comboBoxRadius3");
        this.comboBoxRadius3.MaxLength = 23;
        this.comboBoxRadius3.Name = "comboBoxRadius3";
        this.comboBoxRadius3.Style = ValleLia.Forms.Controls.ValueBoxStyle.DropDown;
        this.comboBoxRadius3.ValueType = ValleLia.Forms.Controls.ValueType.Double;
        this.comboBoxRadius3.TextChanged += new System.EventHandler(this.comboBoxRadius3_TextChanged);
        // 
        // comboBoxLengthZ3
        // 
        resources.ApplyResources(this.comboBoxLengthZ3, "comboBoxLengthZ3");
        this.comboBoxLengthZ3.MaxLength = 23;
        this.comboBoxLengthZ3.Name = "comboBoxLengthZ3";
        this.comboBoxLengthZ3.Style = ValleLia.Forms.Controls.ValueBoxStyle.DropDown;
        this.comboBoxLengthZ3.ValueType = ValleLia.Forms.Controls.ValueType.Double;
        // 
        // groupBox4
        // 
        resources.ApplyResources(this.groupBox4, "groupBox4");
        this.groupBox4.Controls.Add(this.comboBoxLengthZ3);
        this.groupBox4.Controls.Add(this.radioButtonRadius3);
        this.groupBox4.Controls.Add(this.comboBoxH3);
        this.groupBox4.Controls.Add(this.comboBoxLengthX3);
        this.groupBox4.Controls.Add(this.comboBoxW3);
        this.groupBox4.Controls.Add(this.radioButtonR3);
        this.groupBox4.Controls.Add(this.comboBoxR3);
        this.groupBox4.Controls.Add(this.comboBoxRadius3);
        this.groupBox4.Controls.Add(this.comboBoxSideY3);
        this.groupBox4.Name = "groupBox4";
        this.groupBox4.TabStop = false;
        // 
        // groupBox6
        // 
        resources.ApplyResources(this.groupBox6, "groupBox6");
        this.groupBox6.Controls.Add(this.comboBoxSplit3);
        this.groupBox6.Controls.Add(this.comboBoxSplit2);
        this.groupBox6.Controls.Add(this.comboBoxSplitType);
        this.groupBox6.Name = "groupBox6";
        this.groupBox6.TabStop = false;
        // 
        // comboBoxSplit3
        // 
        resources.ApplyResources(this.comboBoxSplit3, "comboBoxSplit3");
        this.comboBoxSplit3.MaxLength = 23;
        this.comboBoxSplit3.Name = "comboBoxSplit3";
        this.comboBoxSplit3.Style = ValleLia.Forms.Controls.ValueBoxStyle.DropDown;
        this.comboBoxSplit3.ValueType = ValleLia.Forms.Controls.ValueType.Double;
        this.comboBoxSplit3.TextChanged += new System.EventHandler(this.comboBoxSplit3_TextChanged);
        // 
        // comboBoxSplit2
        // 
        resources.ApplyResources(this.comboBoxSplit2, "comboBoxSplit2");
        this.comboBoxSplit2.MaxLength = 23;
        this.comboBoxSplit2.Name = "comboBoxSplit2";
        this.comboBoxSplit2.Style = ValleLia.Forms.Controls.ValueBoxStyle.DropDown;
        this.comboBoxSplit2.ValueType = ValleLia.Forms.Controls.ValueType.Double;
        this.comboBoxSplit2.TextChanged += new System.EventHandler(this.comboBoxSplit2_TextChanged);
        // 
        // comboBoxSplitType
        // 
        resources.ApplyResources(this.comboBoxSplitType, "comboBoxSplitType");
        this.comboBoxSplitType.MaxLength = 32766;
        this.comboBoxSplitType.Name = "comboBoxSplitType";
        this.comboBoxSplitType.Style = ValleLia.Forms.Controls.ValueBoxStyle.DropDownList;
        this.comboBoxSplitType.SelectedIndexChanged += new System.EventHandler(this.comboBoxSplitType_SelectedIndexChanged);
        // 
        // groupBox1
        // 
        resources.ApplyResources(this.groupBox1, "groupBox1");
        this.groupBox1.Controls.Add(this.comboBoxH1);
        this.groupBox1.Controls.Add(this.comboBoxW1);
        this.groupBox1.Name = "groupBox1";
        this.groupBox1.TabStop = false;
        // 
        // comboBoxH1
        // 
        resources.ApplyResources(this.comboBoxH1, "comboBoxH1");
        this.comboBoxH1.MaxLength = 23;
        this.comboBoxH1.Name = "comboBoxH1";
        this.comboBoxH1.Style = ValleLia.Forms.Controls.ValueBoxStyle.DropDown;
        this.comboBoxH1.ValueType = ValleLia.Forms.Controls.ValueType.Double;
        // 
        // comboBoxW1
        // 
        resources.ApplyResources(this.comboBoxW1, "comboBoxW1");
        this.comboBoxW1.MaxLength = 23;
        this.comboBoxW1.Name = "comboBoxW1";
        this.comboBoxW1.Style = ValleLia.Forms.Controls.ValueBoxStyle.DropDown;
        this.comboBoxW1.ValueType = ValleLia.Forms.Controls.ValueType.Double;
        this.comboBoxW1.TextChanged += new System.EventHandler(this.comboBoxW1_TextChanged);
        // 
        // groupBox
        // 
        resources.ApplyResources(this.groupBox, "groupBox");
        this.groupBox.Controls.Add(this.panel1);
        this.groupBox.Controls.Add(this.radioButtonEntity);
        this.groupBox.Controls.Add(this.radioButtonPoint);
        this.groupBox.Name = "groupBox";
        this.groupBox.TabStop = false;
        // 
        // panel1
        // 
        resources.ApplyResources(this.panel1, "panel1");
        this.panel1.Controls.Add(this.flatButtonBL);
        this.panel1.Controls.Add(this.flatButtonBR);
        this.panel1.Controls.Add(this.flatButtonTL);
        this.panel1.Controls.Add(this.flatButtonTR);
        this.panel1.Controls.Add(this.label1);
        this.panel1.Name = "panel1";
        // 
        // flatButtonBL
        // 
        resources.ApplyResources(this.flatButtonBL, "flatButtonBL");
        this.flatButtonBL.ButtonImageKey = "Cmd.Parts.DuctCtrlSeparater2.BL";
        this.flatButtonBL.Checked = true;
        this.flatButtonBL.LargeImage = true;
        this.flatButtonBL.Name = "flatButtonBL";
        this.flatButtonBL.ShowDisableChecked = true;
        this.flatButtonBL.ShowImage = true;
        this.flatButtonBL.ButtonClick += new System.EventHandler(this.flatButtonBL_Click);
        // 
        // flatButtonBR
        // 
        resources.ApplyResources(this.flatButtonBR, "flatButtonBR");
        this.flatButtonBR.ButtonImageKey = "Cmd.Parts.DuctCtrlSeparater2.BR";
        this.flatButtonBR.Checked = true;
        this.flatButtonBR.LargeImage = true;
        this.flatButtonBR.Name = "flatButtonBR";
        this.flatButtonBR.ShowDisableChecked = true;
        this.flatButtonBR.ShowImage = true;
        this.flatButtonBR.ButtonClick += new System.EventHandler(this.flatButtonBR_Click);
        // 
        // flatButtonTL
        // 
        resources.ApplyResources(this.flatButtonTL, "flatButtonTL");
        this.flatButtonTL.ButtonImageKey = "Cmd.Parts.DuctCtrlSeparater2.TL";
        this.flatButtonTL.Checked = true;
        this.flatButtonTL.LargeImage = true;
        this.flatButtonTL.Name = "flatButtonTL";
        this.flatButtonTL.ShowDisableChecked = true;
        this.flatButtonTL.ShowImage = true;
        this.flatButtonTL.ButtonClick += new System.EventHandler(this.flatButtonTL_Click);
        // 
        // flatButtonTR
        // 
        resources.ApplyResources(this.flatButtonTR, "flatButtonTR");
        this.flatButtonTR.ButtonImageKey = "Cmd.Parts.DuctCtrlSeparater2.TR";
        this.flatButtonTR.Checked = true;
        this.flatButtonTR.LargeImage = true;
        this.flatButtonTR.Name = "flatButtonTR";
        this.flatButtonTR.ShowDisableChecked = true;
        this.flatButtonTR.ShowImage = true;
        this.flatButtonTR.ButtonClick += new System.EventHandler(this.flatButtonTR_Click);
        // 
        // label1
        // 
        resources.ApplyResources(this.label1, "label1");
        this.label1.Name = "label1";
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
        this.checkBoxT16.CheckedChanged += new System.EventHandler(this.CheckBoxT16_CheckedChanged);
        // 
        // helpIconUseThicknessMoreThan15
        // 
        resources.ApplyResources(this.helpIconUseThicknessMoreThan15, "helpIconUseThicknessMoreThan15");
        this.helpIconUseThicknessMoreThan15.Name = "helpIconUseThicknessMoreThan15";
        this.helpIconUseThicknessMoreThan15.PageName = "DuctCtrlUseThicknessMoreThan15";
        // 
        // DuctCtrlSeparater2
        // 
        resources.ApplyResources(this, "$this");
        this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
        this.Controls.Add(this.helpIconUseThicknessMoreThan15);
        this.Controls.Add(this.checkBoxT16);
        this.Controls.Add(this.groupBox);
        this.Controls.Add(this.groupBox1);
        this.Controls.Add(this.groupBox6);
        this.Controls.Add(this.groupBox4);
        this.Controls.Add(this.groupBox2);
        this.Name = "DuctCtrlSeparater2";
        this.groupBox2.ResumeLayout(false);
        this.groupBox2.PerformLayout();
        this.groupBox4.ResumeLayout(false);
        this.groupBox4.PerformLayout();
        this.groupBox6.ResumeLayout(false);
        this.groupBox1.ResumeLayout(false);
        this.groupBox.ResumeLayout(false);
        this.groupBox.PerformLayout();
        this.panel1.ResumeLayout(false);
        this.panel1.PerformLayout();
        this.ResumeLayout(false);
        this.PerformLayout();
    }

    #endregion Windows フォーム デザイナで生成されたコード
    #region SpotPartsControlの継承メンバの再定義

    /// <summary>
    /// コントロールの初期化
    /// </summary>
    public override void OnInitializeCtrl()
    {
        // An exception anywhere in this block is swallowed, which leaves aVailable false, so the
        // split-box TextChanged handlers stay inactive.
        try
        {
            // When Arg.IsEdit is set, the placement method, the corner buttons and both offset
            // boxes are locked, because an existing part keeps its position.
            if (Arg.IsEdit)
            {
                this.radioButtonPoint.Enabled = false;
                this.radioButtonEntity.Enabled = false;
                this.label1.Enabled = false;
                flatButtonTL.Enabled = false;
                this.flatButtonTR.Enabled = false;
                flatButtonBL.Enabled = false;
                flatButtonBR.Enabled = false;
                this.comboBoxSideZ2.Enabled = false;
                this.comboBoxSideY3.Enabled = false;
            }

            // Both legs of a branch share one list key, and both branches' widths share another;
            // W1 and the two offset boxes are the only ones given an explicit third argument.
            SetComboBoxItem(this.comboBoxW1, "Duct.Width", 800);
            SetComboBoxItem(this.comboBoxH1, "Duct.Height");
            SetComboBoxItem(this.comboBoxW2, "Duct.Width");
            SetComboBoxItem(this.comboBoxH2, "Duct.Height");
            SetComboBoxItem(this.comboBoxR2, "Duct.R");
            SetComboBoxItem(this.comboBoxRadius2, "Duct.Length");
            SetComboBoxItem(this.comboBoxLengthX2, "Duct.Length2");
            SetComboBoxItem(this.comboBoxLengthY2, "Duct.Length2");
            SetComboBoxItem(this.comboBoxSideZ2, "Duct.Offset", 0);
            SetComboBoxItem(this.comboBoxW3, "Duct.Width");
            SetComboBoxItem(this.comboBoxH3, "Duct.Height");
            SetComboBoxItem(this.comboBoxR3, "Duct.R");
            SetComboBoxItem(this.comboBoxRadius3, "Duct.Length");
            SetComboBoxItem(this.comboBoxLengthX3, "Duct.Length2");
            SetComboBoxItem(this.comboBoxLengthZ3, "Duct.Length2");
            SetComboBoxItem(this.comboBoxSideY3, "Duct.Offset",100);
            // Order matters: area ratio must stay at index 0 and actual size at index 1 for
            // GetSpotPartsParameters, SetSpotPartsParameters, IsValid, UpdateEnabled and
            // SetSplitSize to read the mode correctly.
            const string string12 =  "断面積比"; this.comboBoxSplitType.Items.Add(string12);            
            const string string29 =  "実寸"; this.comboBoxSplitType.Items.Add(string29);
            // The split boxes are populated before aVailable becomes true, so filling them cannot
            // run the split handlers.
            SetComboBoxItem(this.comboBoxSplit2, "Duct.Length2");
            SetComboBoxItem(this.comboBoxSplit3, "Duct.Length2");

            //イベント初期化終了
            this.aVailable = true;
        }
        catch (Exception)
        {
        }
    }

    /// <summary>
    /// コントロールからパラメータ全体を取得する。
    /// </summary>
    public override SettingsProvider GetSpotPartsParameters()
    {
        // Connect mode always produces the TL layout with branch 3 in radius mode, so these are
        // forced before anything is read; the entity radio handler applies the same state.
        if (IsConnectMode())
        {
            SetFlatButton(ButtonSeparater2.ButtonTL);
            this.radioButtonR3.Checked = false;
            this.radioButtonRadius3.Checked = true;
        }

        SettingsProvider setting = new SettingsProvider();
        
        #region 分岐位置
        // The branch corner is read in the priority TR, TL, BR, then BL; UpdateParameters uses the
        // same order, so both agree even if more than one button were checked.
        ButtonSeparater2 bs;
        if (this.flatButtonTR.Checked)
        {
            bs = ButtonSeparater2.ButtonTR;
        }
        else if (this.flatButtonTL.Checked)
        {
            bs = ButtonSeparater2.ButtonTL;
        }
        else
        {
            bs = (this.flatButtonBR.Checked) ? ButtonSeparater2.ButtonBR : ButtonSeparater2.ButtonBL;
        }
        #endregion 分岐位置

        #region 幅・厚

        // For an edited duct whose width and height are swapped, each width box goes to the Duct_H
        // key and each height box to Duct_W; SetSpotPartsParameters reverses the same swap, so a
        // round trip leaves the boxes unchanged.
        if (this.Arg.IsEdit && this.IsDuctSwapWH())
        {
            setting.set_String("Duct_W1", this.comboBoxH1.Text);
            setting.set_String("Duct_H1", this.comboBoxW1.Text);
            setting.set_String("Duct_W2", this.comboBoxH2.Text);
            setting.set_String("Duct_H2", this.comboBoxW2.Text);
            setting.set_String("Duct_W3", this.comboBoxH3.Text);
            setting.set_String("Duct_H3", this.comboBoxW3.Text);
        }
        else
        {
            setting.set_String("Duct_W1", this.comboBoxW1.Text);
            setting.set_String("Duct_H1", this.comboBoxH1.Text);
            setting.set_String("Duct_W2", this.comboBoxW2.Text);
            setting.set_String("Duct_H2", this.comboBoxH2.Text);
            setting.set_String("Duct_W3", this.comboBoxW3.Text);
            setting.set_String("Duct_H3", this.comboBoxH3.Text);

        }

        #endregion 幅・厚
        #region R2パラメータ
        // Only the inside radius and leg lengths are written; the ratio boxes are not, and
        // SetSpotPartsParameters rebuilds a ratio when the radius equals both legs.
        setting.set_String("CurveRadiusOfInside1", this.comboBoxRadius2.Text);
        setting.set_String("LengthX1", this.comboBoxLengthX2.Text);
        setting.set_String("LengthY1", this.comboBoxLengthY2.Text);
        #endregion R2パラメータ

        #region R3パラメータ
        setting.set_String("CurveRadiusOfInside2", this.comboBoxRadius3.Text);
        setting.set_String("LengthX2", this.comboBoxLengthX3.Text);
        setting.set_String("LengthZ2", this.comboBoxLengthZ3.Text);
        #endregion R3パラメータ

        #region 割付パラメータ

        // SelectedIndex 0 maps to code 0 (area ratio); any other index, including -1 when nothing
        // is selected, maps to 2, which SetSpotPartsParameters reads back as index 1.
        const int areaRatioCode = 0;
        int value = this.comboBoxSplitType.SelectedIndex != 0 ? 2 : areaRatioCode;
        setting.set_Int32("Distribution", value);
        // Only Split2 is stored, and it is stored in both modes; Split3 is always rebuilt on load
        // as the total minus this value.
        const string string50 =  "DistributeSize"; setting.set_Double(string50, this.comboBoxSplit2.ValueDouble);

        #endregion 割付パラメータ

        #region Z2ずれ, Y3ずれ
        // Offsets, angle, alignment and the distribution flag are written only for new parts; an
        // edited part keeps the values already stored with it.
        if (!Arg.IsEdit)
        {
            const string string57 =  "Z2(ずれ)"; setting.set_String(string57, this.comboBoxSideZ2.Text);
            switch (bs)
            {
                // TR and BL get angle 270 and a converted Y3 offset of W3 − W1 − SideY3; for
                // example W3 = 300, W1 = 800 and SideY3 = 100 give −600. The other corners get
                // angle 90 and SideY3 as typed.
                case ButtonSeparater2.ButtonTR:
                case ButtonSeparater2.ButtonBL:
                {
            setting.set_String("角度", "270.0");
                        double valueDouble = this.comboBoxW3.ValueDouble;
                        double widthDifference = valueDouble - this.comboBoxW1.ValueDouble;
                        double value2 = widthDifference - this.comboBoxSideY3.ValueDouble;
            setting.set_Double("Y3(ずれ)", value2);
                }
                break;
                default:
                    {
            setting.set_String("角度", "90.0");
            const string string58 =  "Y3(ずれ)"; setting.set_Double(string58, this.comboBoxSideY3.ValueDouble);
                }
                break;
            }
        }
        #endregion Z2ずれ, Y3ずれ

        #region 揃え
        if (!Arg.IsEdit)
        {
            switch (bs)
            {
                // Top-corner layouts (TR, TL) align the branch cross-section on its bottom edge
                // (下端), and bottom-corner layouts align it on its top edge (天端).
                case ButtonSeparater2.ButtonTR:
                case ButtonSeparater2.ButtonTL:
                    setting.set_String("揃え(断面)2", "下端");
                    break;
                default:
                    setting.set_String("揃え(断面)2", "天端");
                    break;
            }
        }

        #endregion 揃え

        #region WidthDistribution
        if (!Arg.IsEdit)
        {
        // Echoes the flag received by SetSpotPartsParameters, so a new part keeps the same
        // distribution axis.
        setting.set_Boolean("WidthDistribution", this.widthDistribution);
        }

        #endregion

        #region その他

            // T16 is written in every mode; it also selects the ".T16" preview image in
            // GetImagePath.
            const string string63 =  "T16"; setting.set_Boolean(string63, this.checkBoxT16.Checked);

        #endregion その他

        // GC.KeepAlive keeps this control reachable until the settings are fully built; the same
        // call closes most methods below.
        GC.KeepAlive(this);
        return setting;
    }

    /// <summary>
    /// コントロールにパラメータ全体を設定する。
    /// </summary>
    /// <param name="params">設定するパラメータ</param>
    public override void SetSpotPartsParameters(SettingsProvider @params)
    {
        // branchAngle 0 together with the sign of the entity normal's Z picks the corner: Z > 0
        // gives TL for 0 and TR otherwise, and Z ≤ 0 gives BR for 0 and BL otherwise.
        int branchAngle = @params.GetInt32("枝角度", 0);
        this.widthDistribution = @params.GetBoolean("WidthDistribution", false);

        #region 挿入点
        // The selected entity must be a PartsEntity; this cast runs in every call, so a call
        // without one would throw.
        Point normal = ((ValleLia.Entities.PartsEntity)this.Arg.EditSelectEntityBase).Normal;
        if (normal.Z > 0.0)
        {
            if (branchAngle == 0)
            {
                SetFlatButton(ButtonSeparater2.ButtonTL);
            }
            else
            {
                SetFlatButton(ButtonSeparater2.ButtonTR);
            }
        }
        else if (branchAngle == 0)
        {
            SetFlatButton(ButtonSeparater2.ButtonBR);
        }
        else
        {
            SetFlatButton(ButtonSeparater2.ButtonBL);
        }

        #endregion 挿入点

        #region 幅・厚

        // This mirrors the swap in GetSpotPartsParameters. Each GetDouble falls back to the box's
        // current value, so missing keys leave a box untouched.
        if (Arg.IsEdit && IsDuctSwapWH())
        {
            this.comboBoxW1.ValueDouble = @params.GetDouble("Duct_H1", this.comboBoxW1.ValueDouble);
            this.comboBoxH1.ValueDouble = @params.GetDouble("Duct_W1", this.comboBoxH1.ValueDouble);
            this.comboBoxW2.ValueDouble = @params.GetDouble("Duct_H2", this.comboBoxW2.ValueDouble);
            this.comboBoxH2.ValueDouble = @params.GetDouble("Duct_W2", this.comboBoxH2.ValueDouble);
            this.comboBoxW3.ValueDouble = @params.GetDouble("Duct_H3", this.comboBoxW3.ValueDouble);
            this.comboBoxH3.ValueDouble = @params.GetDouble("Duct_W3", this.comboBoxH3.ValueDouble);
        }
        else
        {
            this.comboBoxW1.ValueDouble = @params.GetDouble("Duct_W1", this.comboBoxW1.ValueDouble);
            this.comboBoxH1.ValueDouble = @params.GetDouble("Duct_H1", this.comboBoxH1.ValueDouble);
            this.comboBoxW2.ValueDouble = @params.GetDouble("Duct_W2", this.comboBoxW2.ValueDouble);
            this.comboBoxH2.ValueDouble = @params.GetDouble("Duct_H2", this.comboBoxH2.ValueDouble);
            this.comboBoxW3.ValueDouble = @params.GetDouble("Duct_W3", this.comboBoxW3.ValueDouble);
            this.comboBoxH3.ValueDouble = @params.GetDouble("Duct_H3", this.comboBoxH3.ValueDouble);
        }

        #endregion 幅・厚
        
        #region R2パラメータ
        // The ratio box is filled from Duct_R1 first and may then be replaced by the value
        // recomputed below.
        this.comboBoxR2.ValueDouble = @params.GetDouble("Duct_R1", this.comboBoxR2.ValueDouble);
        this.comboBoxRadius2.ValueDouble = @params.GetDouble("CurveRadiusOfInside1", this.comboBoxRadius2.ValueDouble);
        this.comboBoxLengthX2.ValueDouble = @params.GetDouble("LengthX1", this.comboBoxLengthX2.ValueDouble);
        this.comboBoxLengthY2.ValueDouble = @params.GetDouble("LengthY1", this.comboBoxLengthY2.ValueDouble);
        // When the inside radius equals both legs, the shape matches what ratio mode produces, so
        // the ratio is inverted as (X2 + W2/2) / W2: W2 = 400 and X2 = Y2 = Radius2 = 200 give
        // (200 + 200) / 400 = 1.0. The values must be exactly equal for this branch to run.
        if (comboBoxRadius2.ValueDouble == comboBoxLengthX2.ValueDouble 
            && comboBoxRadius2.ValueDouble == comboBoxLengthY2.ValueDouble)
        {
            double halfWidth2 = this.comboBoxW2.ValueDouble * 0.5;
            double centreRadius2 = this.comboBoxLengthX2.ValueDouble + halfWidth2;
            double radiusRatio2 = centreRadius2 / ((ValleLia.Forms.Controls.ValueBox)comboBoxW2).ValueDouble;
            ((ValleLia.Forms.Controls.ValueBox)comboBoxR2).ValueDouble = ValleLia.Math.Calc.Round(radiusRatio2);
            // Checking R2 here switches the branch to ratio mode; if the check state changes,
            // radioButtonR2_CheckedChanged runs SetRadiusR2(0) and rewrites the radius and legs
            // from the rounded ratio.
            radioButtonR2.Checked = true;
        }
        else
        {
            this.radioButtonRadius2.Checked = true;
        }

        // In edit mode the offset boxes are blanked; this passes validation because IsValid checks
        // Z2 only for new parts and checks Y3 only while its box is enabled, which UpdateEnabled
        // turns off in edit mode.
        if (!Arg.IsEdit)
        {
            this.comboBoxSideZ2.ValueDouble = @params.GetDouble("Z2(ずれ)", this.comboBoxSideZ2.ValueDouble);
        }
        else
        {
            this.comboBoxSideZ2.Text = "";
        }

        #endregion R2パラメータ

        #region R3パラメータ
        this.comboBoxR3.ValueDouble = @params.GetDouble("Duct_R2", this.comboBoxR3.ValueDouble);
        this.comboBoxRadius3.ValueDouble = @params.GetDouble("CurveRadiusOfInside2", this.comboBoxRadius3.ValueDouble);
        this.comboBoxLengthX3.ValueDouble = @params.GetDouble("LengthX2", this.comboBoxLengthX3.ValueDouble);
        this.comboBoxLengthZ3.ValueDouble = @params.GetDouble("LengthZ2", this.comboBoxLengthZ3.ValueDouble);
        // Branch 3 uses the same inversion with H3 as its base: (X3 + H3/2) / H3, matching
        // SetRadiusR3.
        if (comboBoxRadius3.ValueDouble == comboBoxLengthX3.ValueDouble 
            && comboBoxRadius3.ValueDouble == comboBoxLengthZ3.ValueDouble)
        {
            double halfHeight3 = this.comboBoxH3.ValueDouble * 0.5;
            double centreRadius3 = this.comboBoxLengthX3.ValueDouble + halfHeight3;
            double radiusRatio3 = centreRadius3 / this.comboBoxH3.ValueDouble;
            ((ValleLia.Forms.Controls.ValueBox)comboBoxR3).ValueDouble = ValleLia.Math.Calc.Round(radiusRatio3);
            radioButtonR3.Checked = true;
        }
        else
        {
            this.radioButtonRadius3.Checked = true;
        }

        if (!Arg.IsEdit)
        {
            this.comboBoxSideY3.ValueDouble = @params.GetDouble("Y3(ずれ)", this.comboBoxSideY3.ValueDouble);
        }
        else
        {
            this.comboBoxSideY3.Text = "";
        }



        #endregion R3パラメータ

        #region 割付パラメータ
        // Any nonzero stored Distribution selects index 1 (actual size), and 0 selects index 0, so
        // the code 2 written by GetSpotPartsParameters returns as index 1.
        this.comboBoxSplitType.SelectedIndex = ((@params.GetInt32("Distribution", this.comboBoxSplitType.SelectedIndex) != 0) ? 1 : 0);
        // In actual-size mode Split2 is restored and Split3 becomes the remainder of H1 or W1: W1
        // = 800 and Split2 = 300 give Split3 = 500.
        if (this.comboBoxSplitType.SelectedIndex == 1)
        {
            comboBoxSplit2.ValueDouble = @params.GetDouble("DistributeSize", this.comboBoxSplit2.ValueDouble);
            if (widthDistribution)
            {
                double valueDouble = this.comboBoxH1.ValueDouble;
                double remainderH = valueDouble - this.comboBoxSplit2.ValueDouble;
                this.comboBoxSplit3.ValueDouble = remainderH;
            }
            else
            {
                double valueDouble2 = this.comboBoxW1.ValueDouble;
                double remainderW = valueDouble2 - this.comboBoxSplit2.ValueDouble;
                this.comboBoxSplit3.ValueDouble = remainderW;
            }
        }
        else
        {
            // In area-ratio mode both split sizes are recomputed from the branch areas rather than
            // read.
            SetSplitSize(0);
        }

        #endregion 割付パラメータ

        #region その他
            this.checkBoxT16.Checked = @params.GetBoolean("T16", this.checkBoxT16.Checked);

        #endregion その他

        // UpdateEnabled reapplies enabled states and runs SetRadiusR2(2), SetRadiusR3(2) and
        // SetSplitSize(0), so ratio-mode branches and area-ratio splits are recomputed from the
        // loaded values.
        this.UpdateEnabled();
        }

    /// <summary>
    /// 枝付し線を表示するためのマトリックスを作成する。
    /// </summary>
    public override Matrix GetDefaultMatrix()
    {
        // Connect mode and the two top corners use the identity; the bottom corners (BR and the BL
        // fallback) flip the preview with a 180 rotation about X.
        if (IsConnectMode())
        {
            Matrix ret = Matrix.Identity;
            GC.KeepAlive(this);
            return ret;
        }
        else if (this.flatButtonTR.Checked)
        {
            Matrix ret =Matrix.Identity;
            GC.KeepAlive(this);
            return ret;
        }
        else if (this.flatButtonTL.Checked)
        {
            Matrix ret = Matrix.Identity;
            GC.KeepAlive(this);
            return ret;
        }
        else if (this.flatButtonBR.Checked)
        {
            Matrix ret = Matrix.RotationX(180);
            GC.KeepAlive(this);
            return ret;
        }
        else
        {
            Matrix ret = Matrix.RotationX(180);
            GC.KeepAlive(this);
            return ret;
        }
    }

    /// <summary>
    /// コントロールから部品作成情報を取得する。
    /// </summary>
    public override PartsItem GetPartsItem()
    {
        // The six sizes are passed in the fixed order W1, H1, W2, H2, W3, H3 with no width/height
        // swap, unlike GetSpotPartsParameters.
        List<double> val = new List<double>();
        val.Add(((ValleLia.Forms.Controls.ValueBox)comboBoxW1).ValueDouble);
        val.Add(((ValleLia.Forms.Controls.ValueBox)comboBoxH1).ValueDouble);
        val.Add(((ValleLia.Forms.Controls.ValueBox)comboBoxW2).ValueDouble);
        val.Add(((ValleLia.Forms.Controls.ValueBox)comboBoxH2).ValueDouble);
        val.Add(((ValleLia.Forms.Controls.ValueBox)comboBoxW3).ValueDouble);
        val.Add(((ValleLia.Forms.Controls.ValueBox)comboBoxH3).ValueDouble);
        PartsItem ret = GetPartsItem(val.ToArray());
        GC.KeepAlive(this);
        return ret;
    }

    /// <summary>
    /// 指示コントロールの初期化
    /// </summary>
    /// <param name="prmKey">prmKey</param>
    public override void AcquireParameters(string prmKey)
    {
        // Restores the last-used values from Parameters under keys made from prmKey plus a suffix
        // (for example prmKey + "W1"); placement choices are restored only for new parts.
        if (!Arg.IsEdit)
        {
            // The point/entity choice uses one global key without the prmKey prefix, so it is
            // shared by every caller; the entity radio is set to its opposite.
            const string string0 =  "Cmd.Parts.SpotParts.SetPoint"; radioButtonPoint.Checked = Parameters.GetBoolean(string0, true);
            this.radioButtonEntity.Checked = !this.radioButtonPoint.Checked;
            // With no stored corner, TL is used.
            const string string1 =  "FlatIndex"; Entities.FacilityItems.ButtonSeparater2 button = Parameters.GetEnum<Entities.FacilityItems.ButtonSeparater2>(prmKey + string1, Entities.FacilityItems.ButtonSeparater2.ButtonTL);
            SetFlatButton(button);
            const string string39 =  "SideZ2"; this.comboBoxSideZ2.ValueDouble = Parameters.GetDouble(prmKey + string39, this.comboBoxSideZ2.ValueDouble);
            const string string41 =  "SideY3"; this.comboBoxSideY3.ValueDouble = Parameters.GetDouble(prmKey + string41, this.comboBoxSideY3.ValueDouble);
        }
        const string string5 =  "W1"; this.comboBoxW1.ValueDouble = Parameters.GetDouble(prmKey + string5, this.comboBoxW1.ValueDouble);
        const string string6 =  "H1"; this.comboBoxH1.ValueDouble = Parameters.GetDouble(prmKey + string6, this.comboBoxH1.ValueDouble);
        const string string7 =  "W2"; this.comboBoxW2.ValueDouble = Parameters.GetDouble(prmKey + string7, this.comboBoxW2.ValueDouble);
        const string string8 =  "H2"; this.comboBoxH2.ValueDouble = Parameters.GetDouble(prmKey + string8, this.comboBoxH2.ValueDouble);

        //R
        const string string9 =  "SelR2"; this.radioButtonR2.Checked = Parameters.GetBoolean(prmKey + string9, true);
        // A stored SelR2 defaults to true, so branch 2 starts in ratio mode and the radius radio
        // is set to the opposite.
        this.radioButtonRadius2.Checked = !this.radioButtonR2.Checked;
        // With no stored value, the ratio defaults to 1, and the radius and both legs default to
        // half of H2: H2 = 300 gives 150.
        const string string13 =  "R2"; this.comboBoxR2.ValueDouble = Parameters.GetDouble(prmKey + string13, 1);
        double val = this.comboBoxH2.ValueDouble * 0.5;
        const string string17 =  "RadiusIn2"; this.comboBoxRadius2.ValueDouble = Parameters.GetDouble(prmKey + string17, val);
        double val2 = this.comboBoxH2.ValueDouble * 0.5;
        const string string18 =  "LengthX2"; this.comboBoxLengthX2.ValueDouble = Parameters.GetDouble(prmKey + string18, val2);
        double val3 = this.comboBoxH2.ValueDouble * 0.5;
        const string string19 =  "LengthY2"; this.comboBoxLengthY2.ValueDouble = Parameters.GetDouble(prmKey + string19, val3);

        const string string20 =  "W3"; this.comboBoxW3.ValueDouble = Parameters.GetDouble(prmKey + string20, this.comboBoxW3.ValueDouble);
        const string string21 =  "H3"; this.comboBoxH3.ValueDouble = Parameters.GetDouble(prmKey + string21, this.comboBoxH3.ValueDouble);

        //R
        const string string22 =  "SelR3"; this.radioButtonR3.Checked = Parameters.GetBoolean(prmKey + string22, true);
        // Branch 3 follows the same pattern: ratio mode and R3 = 1 by default.
        this.radioButtonRadius3.Checked = !this.radioButtonR3.Checked;
        const string string26 =  "R3"; this.comboBoxR3.ValueDouble = Parameters.GetDouble(prmKey + string26, 1);
        // Branch 3's radius and legs default to half of W3: W3 = 300 gives 150.
        double val4 = this.comboBoxW3.ValueDouble * 0.5;
        const string string30 =  "RadiusIn3"; this.comboBoxRadius3.ValueDouble = Parameters.GetDouble(prmKey + string30, val4);
        double val5 = this.comboBoxW3.ValueDouble * 0.5;
        const string string31 =  "LengthX3"; this.comboBoxLengthX3.ValueDouble = Parameters.GetDouble(prmKey + string31, val5);
        double val6 = this.comboBoxW3.ValueDouble * 0.5;
        const string string32 =  "LengthZ3"; this.comboBoxLengthZ3.ValueDouble = Parameters.GetDouble(prmKey + string32, val6);

        // The stored SplitType is an index into comboBoxSplitType and defaults to area ratio.
        const string string34 =  "SplitType"; this.comboBoxSplitType.SelectedIndex = Parameters.GetInt32(prmKey + string34, 0);
        double val7 = this.comboBoxW1.ValueDouble * 0.5;
        // Split2 defaults to half of W1 rounded to a whole number: W1 = 800 gives 400.
        const string string35 =  "Split2"; this.comboBoxSplit2.ValueDouble = Parameters.GetDouble(prmKey + string35, Calc.Round(val7, 0));

        // Split3 is not persisted; it is always rebuilt here as W1 − Split2.
        double valueDouble = this.comboBoxW1.ValueDouble;
        double remainder = valueDouble - this.comboBoxSplit2.ValueDouble;
        this.comboBoxSplit3.ValueDouble = remainder;

        const string string43 =  "T16"; checkBoxT16.Checked = Parameters.GetBoolean(prmKey + string43, checkBoxT16.Checked);

        // In ratio mode the restored radius and leg values are overwritten from the ratio here,
        // and in area-ratio mode the split sizes are recomputed, because UpdateEnabled runs both
        // recalculations.
        this.UpdateEnabled();
    }

    /// <summary>
    /// 指示コントロールのパラメータを更新する。
    /// </summary>
    /// <param name="prmKey">prmKey</param>
    public override void UpdateParameters(string prmKey)
    {
        // Stores the current values under the same prmKey-prefixed keys that AcquireParameters
        // reads; placement choices are saved only for new parts.
        if (!Arg.IsEdit)
        {
            // This key is global, matching AcquireParameters, so the point/entity choice carries
            // over between prmKey values.
            const string string0 =  "Cmd.Parts.SpotParts.SetPoint"; Parameters.set_Boolean(string0, this.radioButtonPoint.Checked);

            // Same corner priority as GetSpotPartsParameters.
            Entities.FacilityItems.ButtonSeparater2 val;
            if (this.flatButtonTR.Checked)
            {
                val = Entities.FacilityItems.ButtonSeparater2.ButtonTR;
            }
            else if (this.flatButtonTL.Checked)
            {
                val = Entities.FacilityItems.ButtonSeparater2.ButtonTL;
            }
            else
            {
                val = (this.flatButtonBR.Checked) ? Entities.FacilityItems.ButtonSeparater2.ButtonBR : Entities.FacilityItems.ButtonSeparater2.ButtonBL;
            }
            const string string1 =  "FlatIndex"; Parameters.SetValue<Entities.FacilityItems.ButtonSeparater2>(prmKey + string1, val);
            const string string41 =  "SideY3"; Parameters.set_Double(prmKey + string41, this.comboBoxSideY3.ValueDouble);
        }

        const string string5 =  "W1"; Parameters.set_Double(prmKey + string5, this.comboBoxW1.ValueDouble);
        const string string6 =  "H1"; Parameters.set_Double(prmKey + string6, this.comboBoxH1.ValueDouble);
        const string string7 =  "W2"; Parameters.set_Double(prmKey + string7, this.comboBoxW2.ValueDouble);
        const string string8 =  "H2"; Parameters.set_Double(prmKey + string8, this.comboBoxH2.ValueDouble);

        //R
        const string string9 =  "SelR2"; Parameters.set_Boolean(prmKey + string9, this.radioButtonR2.Checked);
        const string string13 =  "R2"; Parameters.set_Double(prmKey + string13, this.comboBoxR2.ValueDouble);
        const string string17 =  "RadiusIn2"; Parameters.set_Double(prmKey + string17, this.comboBoxRadius2.ValueDouble);
        const string string18 =  "LengthX2"; Parameters.set_Double(prmKey + string18, this.comboBoxLengthX2.ValueDouble);
        const string string19 =  "LengthY2"; Parameters.set_Double(prmKey + string19, this.comboBoxLengthY2.ValueDouble);

        // The Z2 offset is saved only for new parts, because in edit mode its box is blanked by
        // SetSpotPartsParameters.
        if (!Arg.IsEdit)
        {
            const string string39 =  "SideZ2"; Parameters.set_Double(prmKey + string39, this.comboBoxSideZ2.ValueDouble);
        }
        const string string20 =  "W3"; Parameters.set_Double(prmKey + string20, this.comboBoxW3.ValueDouble);
        const string string21 =  "H3"; Parameters.set_Double(prmKey + string21, this.comboBoxH3.ValueDouble);

        //R
        const string string22 =  "SelR3"; Parameters.set_Boolean(prmKey + string22, this.radioButtonR3.Checked);
        const string string26 =  "R3"; Parameters.set_Double(prmKey + string26, this.comboBoxR3.ValueDouble);
        const string string30 =  "RadiusIn3"; Parameters.set_Double(prmKey + string30, this.comboBoxRadius3.ValueDouble);
        const string string31 =  "LengthX3"; Parameters.set_Double(prmKey + string31, this.comboBoxLengthX3.ValueDouble);
        const string string32 =  "LengthZ3"; Parameters.set_Double(prmKey + string32, this.comboBoxLengthZ3.ValueDouble);

        const string string34 =  "SplitType"; Parameters.set_Int32(prmKey + string34, this.comboBoxSplitType.SelectedIndex);
        // Split3 is not saved; AcquireParameters rebuilds it from W1 and Split2.
        const string string35 =  "Split2"; Parameters.set_Double(prmKey + string35, this.comboBoxSplit2.ValueDouble);

        const string string43 =  "T16"; Parameters.set_Boolean(prmKey + string43, this.checkBoxT16.Checked);
        GC.KeepAlive(this);
    }

    /// <summary>
    /// すべての入力値が有効かを判定する。
    /// </summary>
    /// <returns>無効な入力項目名の一覧を返す</returns>
    public override StringCollection IsValid()
    {
        // Collects a label for each invalid input; an empty collection means every checked field
        // passed.
        StringCollection collection = new StringCollection();

        // A size fails if its text is empty or its value is zero or negative.
        if (string.IsNullOrEmpty(comboBoxW1.Text) || comboBoxW1.ValueDouble <= 0)
        {
            collection.Add("W1(幅)");
        }
        if (string.IsNullOrEmpty(comboBoxH1.Text) || comboBoxH1.ValueDouble <= 0)
        {
            collection.Add("H1(厚み)");
        }
        if (string.IsNullOrEmpty(comboBoxW2.Text) || comboBoxW2.ValueDouble <= 0)
        {
            collection.Add("W2(幅)");
        }
        if (string.IsNullOrEmpty(comboBoxH2.Text) || comboBoxH2.ValueDouble <= 0)
        {
            collection.Add("H2(厚み)");
        }

        //R2
        if (this.radioButtonR2.Checked)
        {
            // In ratio mode only the ratio is checked, because the radius and legs are derived
            // from it.
            if (string.IsNullOrEmpty(comboBoxR2.Text) || comboBoxR2.ValueDouble <= 0)
            {
                collection.Add("R2(曲率)");
            }
        }
        else
        {
            // In radius mode the inside radius must be positive and no larger than the shorter
            // leg: Radius2 = 250 with X2 = 300 and Y2 = 200 fails, since the minimum is 200.
            if (string.IsNullOrEmpty(comboBoxRadius2.Text) || comboBoxRadius2.ValueDouble <= 0
                || comboBoxRadius2.ValueDouble > System.Math.Min(comboBoxLengthX2.ValueDouble, comboBoxLengthY2.ValueDouble))
            {
                collection.Add("RI2(内半径)");
            }

            // Legs are checked only while enabled; connect mode disables them because
            // SelectedConnectPoints computes them.
            if (comboBoxLengthX2.Enabled)
            {
                if (string.IsNullOrEmpty(comboBoxLengthX2.Text) || comboBoxLengthX2.ValueDouble <= 0)
                {
                    collection.Add("X2(長さ)");
                }
            }
            if (comboBoxLengthY2.Enabled)
            {
                if (string.IsNullOrEmpty(comboBoxLengthY2.Text) || comboBoxLengthY2.ValueDouble <= 0)
                {
                    collection.Add("Y2(長さ)");
                }
            }
        }

        // Z2 is an offset, so only empty text fails; zero and negative values are accepted.
        if (!Arg.IsEdit)
        {
            //Z2
            if (string.IsNullOrEmpty(comboBoxSideZ2.Text))
            {
                collection.Add("Z2(高さ)");
            }
        }

        if (string.IsNullOrEmpty(comboBoxW3.Text) || comboBoxW3.ValueDouble <= 0)
        {
            collection.Add("W3(幅)");
        }
        if (string.IsNullOrEmpty(comboBoxH3.Text) || comboBoxH3.ValueDouble <= 0)
        {
            collection.Add("H3(厚み)");
        }

        //R3
        if (this.radioButtonR3.Checked)
        {
            if (string.IsNullOrEmpty(comboBoxR3.Text) || comboBoxR3.ValueDouble <= 0)
            {
                collection.Add("R3(曲率)");
            }
        }
        else
        {
            if (string.IsNullOrEmpty(comboBoxRadius3.Text) || comboBoxRadius3.ValueDouble <= 0
                || comboBoxRadius3.ValueDouble > System.Math.Min(comboBoxLengthX3.ValueDouble, comboBoxLengthZ3.ValueDouble))
            {
                collection.Add("RI3(内半径)");
            }
            if (comboBoxLengthX3.Enabled)
            {
                if (string.IsNullOrEmpty(comboBoxLengthX3.Text) || comboBoxLengthX3.ValueDouble <= 0)
                {
                    collection.Add("X3(長さ)");
                }
            }
            // Z3 is checked whether or not its box is enabled; in connect mode it stays enabled as
            // an input.
            if (string.IsNullOrEmpty(comboBoxLengthZ3.Text) || comboBoxLengthZ3.ValueDouble <= 0)
            {
                collection.Add("Z3(長さ)");
            }
        }
        //Y3
        if (comboBoxSideY3.Enabled)
        {
            // Y3 is skipped whenever its box is disabled, which is the case in edit mode and in
            // connect mode.
            if (string.IsNullOrEmpty(comboBoxSideY3.Text))
            {
                collection.Add("Y3(振り幅)");
            }
        }

        // Split sizes are checked only in actual-size mode; in area-ratio mode they are computed,
        // not entered.
        if (this.comboBoxSplitType.SelectedIndex == 1)
        {
            if (string.IsNullOrEmpty(comboBoxSplit2.Text) || comboBoxSplit2.ValueDouble <= 0)
            {
                collection.Add("S2(割付幅)");
            }
            if (string.IsNullOrEmpty(comboBoxSplit3.Text) || comboBoxSplit3.ValueDouble <= 0)
            {
                collection.Add("S3(割付幅)");
            }
        }

        GC.KeepAlive(this);
        return collection;
    }

    /// <summary>
    /// プレビューグラフィック用の画像を表示するパスを得る。
    /// </summary>
    public override string GetImagePath()
    {
        // Appends the corner suffix and then ".T16" when that box is checked; TR with T16 gives
        // base + ".TR.T16".
        string imagePath = base.GetImagePath();
        if (this.flatButtonTR.Checked)
        {
            imagePath = imagePath + ".TR";
        }
        else if (this.flatButtonTL.Checked)
        {
            imagePath = imagePath + ".TL";
        }
        else if (this.flatButtonBR.Checked)
        {
            imagePath = imagePath + ".BR";
        }
        else
        {
            imagePath = imagePath + ".BL";
        }
        if (this.checkBoxT16.Checked)
        {
            imagePath = imagePath + ".T16";
        }
        GC.KeepAlive(this);
        return imagePath;
    }


    #endregion SpotPartsControlの継承メンバの再定義
    #region IMoveFocusByEnterKeyメンバ

    /// <summary>
    /// Enter moves focus through the boxes in this order, all in group 0, from the main sizes
    /// through branch 2, branch 3 and the split boxes.
    /// </summary>
    public virtual void MoveFocusByEnterKey(MoveFocusByEnterKeyGroupList list)
    {
        list.Add(this.comboBoxW1, 0);

        list.Add(this.comboBoxH1, 0);

        list.Add(this.comboBoxW2, 0);

        list.Add(this.comboBoxH2, 0);

        list.Add(this.comboBoxR2, 0);

        list.Add(this.comboBoxRadius2, 0);

        list.Add(this.comboBoxLengthX2, 0);

        list.Add(comboBoxLengthY2, 0);

        list.Add(this.comboBoxSideZ2, 0);

        list.Add(this.comboBoxW3, 0);

        list.Add(this.comboBoxH3, 0);

        list.Add(this.comboBoxR3, 0);

        list.Add(this.comboBoxRadius3, 0);

        list.Add(this.comboBoxLengthX3, 0);

        list.Add(this.comboBoxLengthZ3, 0);

        list.Add(this.comboBoxSideY3, 0);

        list.Add(this.comboBoxSplitType, 0);

        list.Add(this.comboBoxSplit2, 0);

        list.Add(this.comboBoxSplit3, 0);
        GC.KeepAlive(this);
    }

    #endregion IMoveFocusByEnterKeyメンバ
    #region IPartsControlメンバ

    /// <summary>
    /// コネクトモードか
    /// </summary>
    public override  bool IsConnectMode()
    {
        // Connect mode is simply the state of the entity radio button.
        bool ret = radioButtonEntity.Checked;
        GC.KeepAlive(this);
        return ret;
    }

    /// <summary>
    /// 位置決め点の数を返す。
    /// </summary>
    public override int GetConnectItemCount()
    {
        // Three picks: the main duct (no 0), branch 2 (no 1) and branch 3 (no 2), matching the
        // indices handled in SelectedEntity.
        return 3;
    }

    /// <summary>
    /// コネクトモードでの毎回の位置決めの対応関係を返す。
    /// </summary>
    public override int GetConnectAlignmentIndex()
    {
        return 1;
    }

    /// <summary>
    /// 選択した線分の位置決め点から各パラメータを決める
    /// </summary>
    public override void SelectedConnectPoints(List<Point> points, Point baseVector, SettingsProvider ductParam)
    {
        // points[0] is the main point, points[1] branch 2 and points[2] branch 3; each size falls
        // back to a box value when ductParam lacks it, and the Connected flags come from
        // SelectedEntity.
        double width1 = ductParam.GetDouble("Duct_W1", comboBoxW1.ValueDouble);
        double height1 = ductParam.GetDouble("Duct_H1", comboBoxH1.ValueDouble);
        double height2 = ductParam.GetDouble("Duct_H2", comboBoxH2.ValueDouble);
        bool connected2 = ductParam.GetBoolean("Connected2", false);
        bool connected3 = ductParam.GetBoolean("Connected3", false);
        double sideAngle = 90.0;
        bool flipped = false;
        // right is the horizontal perpendicular to the main axis: for baseVector along +X, Z × X =
        // +Y, so right = −Y.
        Point right = -Point.Cross(Point.ZVector, baseVector);
        if (points.Count > 1)
        {
            Point vector = points[0];
            Point a = points[1] - vector;
            // If branch 2 lies on the opposite side, right is reversed and the default side angle
            // becomes 270 instead of 90.
            if (a.ComponentsOfVector(-right) < 0.0)
            {
                flipped = true;
                right *= -1.0;
                sideAngle = 270.0;
            }
        }
        // A 角度 value already set by SelectedEntity for branch 2 is kept; otherwise the
        // side-derived angle is stored.
        if (!ductParam.ContainsKey("角度"))
        {
            ductParam.set_Double("角度", sideAngle);
        }
        // Branch 2's direction is baseVector rotated about Z by 角度; branch 3's direction is
        // baseVector tilted about right by 角度2, which defaults to 90.
        double angle = ductParam.GetDouble("角度", sideAngle);
        double @double = ductParam.GetDouble("角度2", 90.0);
        Matrix val = Matrix.RotationZ(angle);
        Point val2 = baseVector * val;
        Matrix val3 = Matrix.RotationV(right, @double);
        Point val4 = (Point)(baseVector * val3);
        if (points.Count > 1)
        {
            Point face = new Point();
            Point item = new Point();
            if (points.Count > 2)
            {
                Point p = points[0];
                Point a2 = points[2] - p;
                // Branch 3 geometry is worked out in the vertical plane spanned by right and
                // baseVector: points are mapped into that plane, and val5 maps results back.
                Matrix context = Matrix.ToPlane(right, baseVector);
                Matrix val5 = Matrix.FromPlane(right, baseVector);
                Point p2 = ((Point)(points[2] + val4)) * context;
                Point p3 = points[2] * context;
                Point p4 = ((Point)(points[0] + baseVector)) * context;
                // item receives the crossing, in plane coordinates, of the main axis line and the
                // branch 3 line.
                Line.GetCrossPointXY(points[0] * context, p4, p3, p2, ref item);
                // A zero offset between the main and branch 3 points is replaced with the Y unit
                // vector, so the component calculations below have a direction to use.
                if (a2.IsEmpty())
                {
                    a2 = Point.YVector;
                }
                double height3 = ductParam.GetDouble("Duct_H3", comboBoxW3.ValueDouble);
                double width3 = ductParam.GetDouble("Duct_W3", comboBoxH3.ValueDouble);
                // When the main and branch 3 points are level, LengthX2 is the axial distance
                // minus half of H3, minus the height difference divided by tan(角度2); a tangent of
                // exactly zero drops that term to avoid dividing by zero.
                if (Calc.IsNearValue(points[0].Z, points[2].Z))
                {
                    double p5 = System.Math.Tan(Angle.ToRadian(@double));
                    if (p5 != 0.0)
                    {
                        double value = a2.ComponentsOfVector(baseVector) - height3 * 0.5 - (points[2].Z - points[0].Z) / p5;
                        ductParam.set_Double("LengthX2", value);
                    }
                    else
                    {
                        double value2 = a2.ComponentsOfVector(baseVector) - height3 * 0.5;
                        ductParam.set_Double("LengthX2", value2);
                    }
                }
                else
                {
                    // When they are not level, LengthX2 is the in-plane distance from the main
                    // point to the crossing, minus half of H3.
                    Point point = points[0] * context;
                    double value3 = item.DistanceXY(point) - height3 * 0.5;
                    ductParam.set_Double("LengthX2", value3);
                }
                // Y3 is the lateral offset minus half of W1 plus half of W3, measured along −right
                // when flipped: a lateral offset of 500 with W1 = 800 and W3 = 300 gives 500 − 400
                // + 150 = 250.
                if (flipped)
                {
                    Point point2 = -right;
                    double value4 = a2.ComponentsOfVector(point2) - width1 * 0.5 + width3 * 0.5;
                    ductParam.set_Double("Y3(ずれ)", value4);
                }
                else
                {
                    double value5 = a2.ComponentsOfVector(right) - width1 * 0.5 + width3 * 0.5;
                    ductParam.set_Double("Y3(ずれ)", value5);
                }
                // An unconnected, level branch 3 takes LengthZ2 from the Z3 box; otherwise it is
                // the in-plane distance from the crossing to the branch point minus half of H1,
                // negated when the branch point is below the main point.
                if (!connected3 && Calc.IsNearValue(points[2].Z, points[0].Z))
                {
                    ductParam.set_Double("LengthZ2", comboBoxLengthZ3.ValueDouble);
                }
                else
                {
                    Point p6 = points[2] * context;
                    double lengthZ2 = item.DistanceXY(p6) - height1 * 0.5;
                    if (points[2].Z < points[0].Z)
                    {
                        lengthZ2 *= -1.0;
                    }
                    ductParam.set_Double("LengthZ2", lengthZ2);
                }
                // The crossing is mapped back to world coordinates so it can be compared with face
                // for Distance.
                item *= val5;
            }
            // face is the XY crossing of the main axis and the branch 2 line. LengthX1 is the main
            // point's distance to it minus W2/2, and LengthY1 is the branch 2 point's distance
            // minus W1/2.
            Point p7 = points[0];
            Point a3 = points[1] - p7;
            Point destination = points[1] + val2;
            Point origin = points[1];
            Point p8 = points[0] + baseVector;
            Line.GetCrossPointXY(points[0], p8, origin, destination, ref face);
            double width2 = ductParam.GetDouble("Duct_W2", comboBoxW3.ValueDouble);
            Point p9 = points[0];
            double value6 = face.DistanceXY(p9) - width2 * 0.5;
            ductParam.set_Double("LengthX1", value6);
            Point p10 = points[1];
            double value7 = face.DistanceXY(p10) - width1 * 0.5;
            ductParam.set_Double("LengthY1", value7);
            // Z2 takes the box value for an unconnected, level branch 2; otherwise it is the rise
            // plus (H1 − H2)/2: a rise of 100 with H1 = 400 and H2 = 300 gives 150.
            if (!connected2 && Calc.IsNearValue(points[1].Z, points[0].Z))
            {
                ductParam.set_Double("Z2(ずれ)", comboBoxSideZ2.ValueDouble);
            }
            else
            {
                double value8 = a3.ComponentsOfVector(Point.ZVector) + (height1 - height2) * 0.5;
                ductParam.set_Double("Z2(ずれ)", value8);
            }
            // Distance is the spacing along the main axis between the branch 2 crossing and the
            // branch 3 crossing.
            if (points.Count > 2)
            {
                Point p11 = face - item;
                ductParam.set_Double("Distance", p11.ComponentsOfVector(baseVector));
            }
        }
        GC.KeepAlive(this);
    }

    /// <summary>
    /// セットされた要素から各パラメータを決める
    /// </summary>
    public override bool SelectedEntity(ChainedItem item, int no, Point baseVector, Point normal, SettingsProvider ductParam)
    {
        #region 角度取得

        // no is the pick index (0 main, 1 branch 2, 2 branch 3). The matrix and projected vectors
        // are built only for a branch pick with an entity, and only those cases use them below.
        Matrix mat = new Matrix();
        Point item1 = new Point();
        Point item2 = new Point();

        if (no > 0 && item != null)
        {
            // The base and picked vectors are projected into the plane of normal and a vertical to
            // it, so their angle can be measured in XY.
            Point point = normal.Vertical();
            mat = Matrix.ToPlane(normal, point);
            item1 = baseVector * mat;
            item2 = item.Vector * mat;
        }

        #endregion 角度取得

        // A rectangular duct supplies its own sizes and marks the branch as connected; branch 3
        // looks up its size against −baseVector, and the others against normal.
        if (item != null && item.Size.IsRectDuctType())
        {
            ValleLia.Entities.FacilityItems.Size size;
            switch (no)
            {
                case 0:
            {
                size = item.GetNearRectDuctSize(normal);
                    ductParam.set_Double("Duct_W1", size.W);
                    ductParam.set_Double("Duct_H1", size.H);
                }
                break;
                case 1:
            {
                size = item.GetNearRectDuctSize(normal);
                    ductParam.set_Double("Duct_W2", size.W);
                    ductParam.set_Double("Duct_H2", size.H);
                ductParam.set_Boolean("Connected2", true);
                }
                break;
                case 2:
                Point p = -baseVector;
                size = item.GetNearRectDuctSize(p);
                    ductParam.set_Double("Duct_W3", size.W);
                    ductParam.set_Double("Duct_H3", size.H);
                    ductParam.set_Boolean("Connected3", true);
                    break;
            }
        }
        else
        {
            // Without a rectangular duct, the box texts are copied and the branch is marked
            // unconnected; the main pick (no 0) leaves both Connected flags alone.
            switch (no)
                {
                    case 0:
                    const string string0 =  "Duct_W1"; ductParam.set_String(string0, this.comboBoxW1.Text);
                    const string string1 =  "Duct_H1"; ductParam.set_String(string1, this.comboBoxH1.Text);
                        break;
                    case 1:
                    const string string2 =  "Duct_W2"; ductParam.set_String(string2, this.comboBoxW2.Text);
                    const string string3 =  "Duct_H2"; ductParam.set_String(string3, this.comboBoxH2.Text);
                ductParam.set_Boolean("Connected2", false);
                        break;
                    case 2:
                    const string string4 =  "Duct_W3"; ductParam.set_String(string4, this.comboBoxH3.Text);
                    const string string5 =  "Duct_H3"; ductParam.set_String(string5, this.comboBoxW3.Text);
                ductParam.set_Boolean("Connected3", false);
                        break;
                }
            }

        #region 角度設定
        // 角度2 is always cleared, and 角度 is cleared for the main and branch 2 picks, so stale
        // angles never survive; they are recomputed below when a branch entity exists, and
        // otherwise SelectedConnectPoints uses its defaults.
        ductParam.Remove("角度2");

        if (no < 2)
        {
            ductParam.Remove("角度");
        }

        //角度を計算
        if (item != null && no > 0)
        {
            // The deflection is 180 minus the measured angle: if AngleXY returns 120, the
            // deflection is 60.
            double deflection = 180 - item1.AngleXY(item2);
            if (no == 1)
            {
                // Branch 2's sign follows the side: positive when the picked vector is to the
                // right of the base, negative otherwise.
                if (item1.IsRightVectorXY(item2))
                {
                    ductParam.set_Double("角度", deflection);
                }
                else
                {
                    ductParam.set_Double("角度", -deflection);
                }
            }
            else if (no == 2)
            {
                // Branch 3's tilt is measured in the vertical plane through the main axis and
                // stored as 角度2 for SelectedConnectPoints.
                Point p = -Point.Cross(normal, baseVector);

                mat = Matrix.ToPlane(p, baseVector);
                item1 = baseVector * mat;
                item2 = item.Vector * mat;
                deflection = 180 - item1.AngleXY(item2);
                ductParam.set_Double("角度2", deflection);
            }
        }
        #endregion 角度設定

        GC.KeepAlive(this);
        // Always reports success; unhandled no values simply store nothing.
        return true;
    }

    #endregion IPartsControlメンバ

    #region ボタン操作

    /// <summary>
    /// ボタンの状態を設定する。
    /// </summary>
    /// <param name="direction">選択する分岐位置</param>
    private void SetFlatButton(ButtonSeparater2 direction)
    {
        // All four are cleared first so exactly one ends up checked; any value other than TR, TL
        // or BR selects BL.
        this.flatButtonTR.Checked = false;
        this.flatButtonTL.Checked = false;
        this.flatButtonBR.Checked = false;
        this.flatButtonBL.Checked = false;

        switch (direction)
        {
            case Entities.FacilityItems.ButtonSeparater2.ButtonTR:
                this.flatButtonTR.Checked = true;
                break;
            case Entities.FacilityItems.ButtonSeparater2.ButtonTL:
                this.flatButtonTL.Checked = true;
                break;
            case Entities.FacilityItems.ButtonSeparater2.ButtonBR:
                this.flatButtonBR.Checked = true;
                break;
            default:
                this.flatButtonBL.Checked = true;
                break;
        }
        // The preview path and matrix depend on the corner, so the image is refreshed on every
        // change.
        raise_ImageChanged(null, null);
    }

    #endregion ボタン操作

    #region パラメータの再設定

    /// <summary>
    /// 右枝のパラメータを再設定する
    /// </summary>
    /// <param name="no">更新の種類</param>
    private void SetRadiusR2( int no)
    {
        double length;
        double size;
        double rightLength;
        double radius;
        double length2;
        double pr;
        double length3;

        // no 0 runs when the ratio or its radio changes, no 1 when the radius is typed, and no 2
        // recomputes in either mode.
        if (no == 0)
        {
            if (this.radioButtonR2.Checked)
            {
                // Ratio mode sets the radius and both legs to round(W2 × R2 − W2/2): W2 = 400 and
                // R2 = 1 give 200.
                double rDist = this.comboBoxR2.ValueDouble;
                double rLength = this.comboBoxW2.ValueDouble * rDist;
                size = Calc.Round(rLength - this.comboBoxW2.ValueDouble * 0.5, 0);
                this.comboBoxRadius2.ValueDouble = size;
                this.comboBoxLengthX2.ValueDouble = size;
                this.comboBoxLengthY2.ValueDouble = size;
            }
        }
        else if (no == 1)
        {
            // A typed radius only raises legs that are shorter than it and never lowers them:
            // Radius2 = 250 with X2 = 200 makes X2 = 250.
            if (this.radioButtonRadius2.Checked)
            {
                radius = this.comboBoxRadius2.ValueDouble;
                if (radius > this.comboBoxLengthX2.ValueDouble)
                {
                    this.comboBoxLengthX2.ValueDouble = this.comboBoxRadius2.ValueDouble;
                }
                length2 = this.comboBoxRadius2.ValueDouble;
                if (length2 > this.comboBoxLengthY2.ValueDouble)
                {
                    this.comboBoxLengthY2.ValueDouble = this.comboBoxRadius2.ValueDouble;
                }
            }
        }
        else if (no == 2)
        {
            // no 2 applies the ratio formula in ratio mode and the leg-raising rule otherwise.
            if (this.radioButtonR2.Checked)
            {
                pr = this.comboBoxR2.ValueDouble;
                rightLength = this.comboBoxW2.ValueDouble * pr;
                length = Calc.Round(rightLength - this.comboBoxW2.ValueDouble * 0.5, 0);
                this.comboBoxRadius2.ValueDouble = length;
                this.comboBoxLengthX2.ValueDouble = length;
                this.comboBoxLengthY2.ValueDouble = length;
            }
            else
            {
                length3 = this.comboBoxRadius2.ValueDouble;
                if (length3 > this.comboBoxLengthX2.ValueDouble)
                {
                    this.comboBoxLengthX2.ValueDouble = this.comboBoxRadius2.ValueDouble;
                }
                double wllen = this.comboBoxRadius2.ValueDouble;
                if (wllen > this.comboBoxLengthY2.ValueDouble)
                {
                    this.comboBoxLengthY2.ValueDouble = this.comboBoxRadius2.ValueDouble;
                }
            }
        }

        GC.KeepAlive(this);
    }

    /// <summary>
    /// 左枝のパラメータを再設定する
    /// </summary>
    /// <param name="no">更新の種類</param>
    private void SetRadiusR3(int no)
    {
        double length;
        double size;
        double rightLength;
        double radius;
        double length2;
        double pr;
        double length3;

        // Same scheme as SetRadiusR2, but based on H3 and with LengthZ3 as the second leg.
        if (no == 0)
        {
            if (this.radioButtonR3.Checked)
            {
                // H3 = 300 and R3 = 1.5 give round(450 − 150) = 300 for the radius and both legs.
                double rDist = this.comboBoxR3.ValueDouble;
                double rLength = this.comboBoxH3.ValueDouble * rDist;
                size = Calc.Round(rLength - this.comboBoxH3.ValueDouble * 0.5, 0);
                this.comboBoxRadius3.ValueDouble = size;
                this.comboBoxLengthX3.ValueDouble = size;
                this.comboBoxLengthZ3.ValueDouble = size;
            }
        }
        else if (no == 1)
        {
            // In radius mode the legs are raised to at least the radius.
            if (this.radioButtonRadius3.Checked)
            {
                radius = this.comboBoxRadius3.ValueDouble;
                if (radius > this.comboBoxLengthX3.ValueDouble)
                {
                    this.comboBoxLengthX3.ValueDouble = this.comboBoxRadius3.ValueDouble;
                }
                length2 = this.comboBoxRadius3.ValueDouble;
                if (length2 > this.comboBoxLengthZ3.ValueDouble)
                {
                    this.comboBoxLengthZ3.ValueDouble = this.comboBoxRadius3.ValueDouble;
                }
            }
        }
        else if (no == 2)
        {
            // no 2 recomputes from the ratio or applies the leg-raising rule, depending on the
            // mode.
            if (this.radioButtonR3.Checked)
            {
                pr = this.comboBoxR3.ValueDouble;
                rightLength = this.comboBoxH3.ValueDouble * pr;
                length = Calc.Round(rightLength - this.comboBoxH3.ValueDouble * 0.5, 0);
                this.comboBoxRadius3.ValueDouble = length;
                this.comboBoxLengthX3.ValueDouble = length;
                this.comboBoxLengthZ3.ValueDouble = length;
            }
            else
            {
                length3 = this.comboBoxRadius3.ValueDouble;
                if (length3 > this.comboBoxLengthX3.ValueDouble)
                {
                    this.comboBoxLengthX3.ValueDouble = this.comboBoxRadius3.ValueDouble;
                }
                double wllen = this.comboBoxRadius3.ValueDouble;
                if (wllen > this.comboBoxLengthZ3.ValueDouble)
                {
                    this.comboBoxLengthZ3.ValueDouble = this.comboBoxRadius3.ValueDouble;
                }
            }
        }
        GC.KeepAlive(this);
    }

    /// <summary>
    /// 本管幅分配のパラメータを再設定する
    /// </summary>
    /// <param name="no">更新の種類</param>
    private void SetSplitSize(int no)
    {
        double totalmal;
        double mlen;
        double dlen;
        // The branch section areas are W2 × H2 and W3 × H3.
        double wlen = this.comboBoxW2.ValueDouble * this.comboBoxH2.ValueDouble;
        double slen = this.comboBoxW3.ValueDouble * this.comboBoxH3.ValueDouble;
        // If either branch area is zero, both split sizes are cleared and the method returns
        // before dividing.
        if (wlen * slen == 0)
        {
            this.comboBoxSplit2.ValueDouble = 0;
            this.comboBoxSplit3.ValueDouble = 0;
            GC.KeepAlive(this);
            return;
        }
        // The total being divided is W1, or H1 when widthDistribution is set.
        double len = this.comboBoxW1.ValueDouble;
        if (this.widthDistribution)
        {
            len = this.comboBoxH1.ValueDouble;
        }

        // no 0 acts only in area-ratio mode: Split2 = round(total × A2 / (A2 + A3)). With a total
        // of 800, A2 = 120000 and A3 = 90000, this gives 457, and Split3 = 343.
        if (no == 0 && this.comboBoxSplitType.SelectedIndex == 0)
        {
            this.comboBoxSplit2.ValueDouble = Calc.Round((len * wlen) / (slen + wlen), 0);
            this.comboBoxSplit3.ValueDouble = len - this.comboBoxSplit2.ValueDouble;
        }
        else if (no == 1)
        {
            // no 1 (Split2 typed) makes Split3 the remainder.
            totalmal = len - this.comboBoxSplit2.ValueDouble;
            this.comboBoxSplit3.ValueDouble = totalmal;
        }
        else if (no == 2)
        {
            // no 2 (Split3 typed) makes Split2 the remainder.
            mlen = len - this.comboBoxSplit3.ValueDouble;
            this.comboBoxSplit2.ValueDouble = mlen;
        }
        else if (no == 3)
        {
            // no 3 recomputes the area ratio whatever the split type is, so a change to W1
            // overwrites typed split sizes.
            this.comboBoxSplit2.ValueDouble = Calc.Round((len * wlen) / (slen + wlen), 0);
            dlen = len - this.comboBoxSplit2.ValueDouble;
            this.comboBoxSplit3.ValueDouble = dlen;
        }

        GC.KeepAlive(this);
    }
    #endregion パラメータの再設定

    #region パラメータの表示状態を更新する

    /// <summary>
    /// パラメータの表示状態を更新する。
    /// </summary>
    private void UpdateEnabled()
    {
        bool ratioMode;

        // Ratio mode enables only the ratio box, and radius mode enables the radius and legs.
        ratioMode = radioButtonR2.Checked;
        comboBoxR2.Enabled = ratioMode;
        comboBoxRadius2.Enabled = !ratioMode;
        this.comboBoxLengthX2.Enabled = !ratioMode;
        this.comboBoxLengthY2.Enabled = !ratioMode;

        ratioMode = radioButtonR3.Checked;
        comboBoxR3.Enabled = ratioMode;
        comboBoxRadius3.Enabled = !ratioMode;
        this.comboBoxLengthX3.Enabled = !ratioMode;
        this.comboBoxLengthZ3.Enabled = !ratioMode;

        // Split boxes are editable only in actual-size mode.
        if (this.comboBoxSplitType.SelectedIndex == 0)
        {
            comboBoxSplit2.Enabled = false;
            comboBoxSplit3.Enabled = false;
        }
        else
        {
            comboBoxSplit2.Enabled = true;
            comboBoxSplit3.Enabled = true;
        }

        // Connect mode locks the corner buttons and the branch 3 radios and disables the legs that
        // SelectedConnectPoints computes; Z3 stays enabled because its value is used as LengthZ2
        // for an unconnected, level branch 3.
        if (this.IsConnectMode())
        {
            flatButtonTL.Enabled = false;
            this.flatButtonTR.Enabled = false;
            flatButtonBL.Enabled = false;
            flatButtonBR.Enabled = false;

            comboBoxLengthX2.Enabled = false;
            comboBoxLengthY2.Enabled = false;
            comboBoxRadius3.Enabled = false;
            comboBoxLengthX3.Enabled = false;
            comboBoxLengthZ3.Enabled = true;
            comboBoxSideY3.Enabled = false;
            this.radioButtonR3.Enabled = false;
            this.radioButtonRadius3.Enabled = false;
        }
        else
        {
            // Outside connect mode, the corner buttons are enabled only for new parts.
            flatButtonTL.Enabled = !Arg.IsEdit;
            this.flatButtonTR.Enabled = (!Arg.IsEdit);
            flatButtonBL.Enabled = !Arg.IsEdit;
            flatButtonBR.Enabled = (!Arg.IsEdit);
            comboBoxSideY3.Enabled = true;
            this.radioButtonR3.Enabled = true;
            this.radioButtonRadius3.Enabled = true;
        }

        // Edit mode locks placement last, overriding the enables set above.
        if (this.Arg.IsEdit)
        {
            this.radioButtonEntity.Enabled = false;
            this.radioButtonPoint.Enabled = false;
            this.flatButtonTR.Enabled = false;
            this.flatButtonTL.Enabled = false;
            this.flatButtonBR.Enabled = false;
            this.flatButtonBL.Enabled = false;
            comboBoxSideZ2.Enabled = false;
            comboBoxSideY3.Enabled = false;
        }

        raise_ImageChanged(null, null);


        // These recalculations run after the enables are set, so the derived values match the
        // current modes.
        SetRadiusR2(2);
        SetRadiusR3(2);
        SetSplitSize(0);
    }

    #endregion パラメータの表示状態を更新する

    #region flatButtonイベント関連

    /// <summary>
    /// flatButtonクリック時の処理
    /// </summary>
    private void flatButtonTR_Click(object sender, EventArgs e)
    {
        SetFlatButton(ButtonSeparater2.ButtonTR);
    }

    /// <summary>
    /// flatButtonクリック時の処理
    /// </summary>
    private void flatButtonTL_Click(object sender, EventArgs e)
    {
        SetFlatButton(ButtonSeparater2.ButtonTL);
    }

    /// <summary>
    /// flatButtonクリック時の処理
    /// </summary>
    private void flatButtonBR_Click(object sender, EventArgs e)
    {
        SetFlatButton(ButtonSeparater2.ButtonBR);
    }

    /// <summary>
    /// flatButtonクリック時の処理
    /// </summary>
    private void flatButtonBL_Click(object sender, EventArgs e)
    {
        SetFlatButton(ButtonSeparater2.ButtonBL);
    }

    #endregion flatButtonイベント関連

    #region イベント

    /// <summary>
    /// TextChanged時の処理
    /// </summary>
    private void comboBoxW1_TextChanged(object sender, EventArgs e)
    {
        // A change to W1 always recomputes the split by area ratio, even in actual-size mode.
        SetSplitSize(3);
    }

    /// <summary>
    /// TextChanged時の処理
    /// </summary>
    private void comboBoxH3_TextChanged(object sender, EventArgs e)
    {
        // H3 changes branch 3's area and is the base of its ratio, so both the split and branch 3
        // are recomputed.
        SetSplitSize(0);
        SetRadiusR3(2);
    }

    /// <summary>
    /// TextChanged時の処理
    /// </summary>
    private void comboBoxW2_TextChanged(object sender, EventArgs e)
    {
        // W2 changes branch 2's area and is the base of its ratio, so both the split and branch 2
        // are recomputed.
        SetSplitSize(0);
        SetRadiusR2(2);
    }

    /// <summary>
    /// TextChanged時の処理
    /// </summary>
    private void comboBoxH2W3_TextChanged(object sender, EventArgs e)
    {
        // H2 and W3 change only the areas and are not ratio bases, so only the split is
        // recomputed.
        SetSplitSize(0);
    }

     /// <summary>
    /// CheckedChanged時の処理
    /// </summary>
    private void radioButtonR2_CheckedChanged(object sender, EventArgs e)
    {

        // This runs on both check and uncheck, which covers the radius radio as well, since the
        // two are exclusive.
        bool ratioMode = radioButtonR2.Checked;

        comboBoxR2.Enabled = ratioMode;
        comboBoxRadius2.Enabled = !ratioMode;
        comboBoxLengthX2.Enabled = !ratioMode;
        comboBoxLengthY2.Enabled = !ratioMode;
        // In connect mode the legs stay disabled whatever the mode, as in UpdateEnabled.
        if (IsConnectMode())
        {
            comboBoxLengthX2.Enabled = false;
            comboBoxLengthY2.Enabled = false;
        }

        // SetRadiusR2(0) recomputes only when ratio mode has just been entered.
        SetRadiusR2(0);
    }

    /// <summary>
    /// CheckedChanged時の処理
    /// </summary>
    private void radioButtonR3_CheckedChanged(object sender, EventArgs e)
    {
        bool ratioMode = radioButtonR3.Checked;

        comboBoxR3.Enabled = ratioMode;
        comboBoxRadius3.Enabled = !ratioMode;
        comboBoxLengthX3.Enabled = !ratioMode;
        comboBoxLengthZ3.Enabled = !ratioMode;
        // In connect mode X3 stays disabled whatever the mode.
        if ( IsConnectMode())
        {
            comboBoxLengthX3.Enabled = false;
        }

        SetRadiusR3(0);
    }

    /// <summary>
    /// TextChanged時の処理
    /// </summary>
    private void comboBoxR2_TextChanged(object sender, EventArgs e)
    {
        // A new ratio recomputes the radius and legs only in ratio mode.
        SetRadiusR2(0);
    }

    /// <summary>
    /// TextChanged時の処理
    /// </summary>
    private void comboBoxRadius2_TextChanged(object sender, EventArgs e)
    {
        // A new radius raises the legs only in radius mode.
        SetRadiusR2(1);
    }

    /// <summary>
    /// TextChanged時の処理
    /// </summary>
    private void comboBoxR3_TextChanged(object sender, EventArgs e)
    {
        SetRadiusR3(0);
    }

    /// <summary>
    /// TextChanged時の処理
    /// </summary>
    private void comboBoxRadius3_TextChanged(object sender, EventArgs e)
    {
        SetRadiusR3(1);
    }



    /// <summary>
    /// Enables the split boxes only for actual size; SetSplitSize(0) then recomputes only if area
    /// ratio was chosen, so switching to actual size keeps the current values as a starting point.
    /// </summary>
    private void comboBoxSplitType_SelectedIndexChanged(object sender, EventArgs e)
    {
        if (this.comboBoxSplitType.SelectedIndex == 0)
        {
            this.comboBoxSplit2.Enabled = false;
            this.comboBoxSplit3.Enabled = false;
        }
        else
        {
            this.comboBoxSplit2.Enabled = true;
            this.comboBoxSplit3.Enabled = true;
        }
        SetSplitSize(0);
    }

    private void comboBoxSplit2_TextChanged(object sender, EventArgs e)
    {
        // Returns before initialization finishes or while the opposite handler runs; for example,
        // typing Split2 = 300 with W1 = 800 writes 500 into Split3, and any TextChanged that write
        // raises returns here without rewriting Split2.
        if (!this.aVailable) return;
        bool old = this.aVailable; this.aVailable = false;
        SetSplitSize(1);
        this.aVailable = old;
    }

    private void comboBoxSplit3_TextChanged(object sender, EventArgs e)
    {
        // Same guard as the Split2 handler, in the opposite direction.
        if (!this.aVailable) return;
        bool old = this.aVailable; this.aVailable = false;
        SetSplitSize(2);
        this.aVailable = old;
    }

    private void radioButtonPoint_CheckedChanged(object sender, EventArgs e)
    {
        // Toggling between the two radios raises both handlers, so UpdateEnabled runs once for
        // each.
        ResetMatrix();
        UpdateEnabled();
    }

    private void radioButtonEntity_CheckedChanged(object sender, EventArgs e)
    {
        // Entering connect mode forces TL and radius mode for branch 3, matching
        // GetSpotPartsParameters.
        if (IsConnectMode())
        {
            SetFlatButton(ButtonSeparater2.ButtonTL);
            this.radioButtonR3.Checked = false;
            this.radioButtonRadius3.Checked = true;

        }
        UpdateEnabled();
    }

    /// <summary>
    /// Tの厚さのパラメータ変更時の処理
    /// </summary>
    private void CheckBoxT16_CheckedChanged(object sender, EventArgs e)
    {
        // T16 affects the preview image path, so only a refresh is needed.
        raise_ImageChanged(null, null);
    }

    #endregion イベント
}

}
