/*
 * A settings panel for a two-duct branch part. It collects the widths and heights of both ducts,
 * the X2/Y2/L lengths, an elbow type that selects either a radius (index 0) or LX/LY lengths
 * (index 1), an R/L alignment side and a Z offset. AcquireParameters loads stored options under a
 * key prefix, and UpdateParameters writes them back. GetSpotPartsParameters and
 * SetSpotPartsParameters move the same values through a SettingsProvider. In connect mode (the
 * entity radio button), SelectedEntity and then SelectedConnectPoints fill that provider from
 * picked geometry, and UpdateEnabled keeps visibility and enabled state in step with mode and
 * elbow type.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Windows.Forms;
using ValleLia.Entities.FacilityItems;
using ValleLia.Databases;
using ValleLia.Entities;
using ValleLia.Math;
using ValleLia.Tools;
using ValleLia.Forms.Controls;
using ValleLia.Forms;
using static ValleLia.Application;
using ValleLia.Entities.Facility;
using Label = System.Windows.Forms.Label;

namespace ValleLia.Commands.Parts
{
    /// <summary>
    /// ダクト分岐
    /// </summary>
    public class DuctCtrlBranch2 : SpotPartsControl, IMoveFocusByEnterKey
    {
        /// <summary>
        /// Radius used only when elbow type index 0 is selected; its TextChanged handler raises X2
        /// and Y2 so neither stays below it.
        /// </summary>
        private ComboBoxWithHeadline comboBoxRadius2;
        private ComboBoxWithHeadline comboBoxW2;
        private ComboBoxWithHeadline comboBoxH2;
        private GroupBox groupBox3;
        private GroupBox groupBox2;
        private GroupBox groupBox4;
        private GroupBox groupBox5;
        /// <summary>
        /// Overall length L; IsValid requires it to be at least W2 plus X2 when enabled.
        /// </summary>
        private ComboBoxWithHeadline comboBoxLength;
        private ComboBoxWithHeadline comboBoxLengthX2;
        private ComboBoxWithHeadline comboBoxLengthY2;
        private GroupBox groupBox;
        private RadioButton radioButtonEntity;
        private RadioButton radioButtonPoint;
        /// <summary>
        /// Drop-down list whose items are ValueListItem objects; the item Value, not the display
        /// text, is what gets written as ElbowType.
        /// </summary>
        private ComboBoxWithHeadline comboBoxElbowType;
        /// <summary>
        /// LX length, visible only for elbow type index 1; its TextChanged handler raises X2 so X2
        /// is never below it.
        /// </summary>
        private ComboBoxWithHeadline comboBoxLengthLX;
        private ComboBoxWithHeadline comboBoxLengthLY;
        private GroupBox groupBox1;
        private ComboBoxWithHeadline comboBoxW1;
        private ComboBoxWithHeadline comboBoxH1;
        private Panel panel1;
        private FlatButton flatButtonR;
        private Label label1;
        private FlatButton flatButtonL;
        /// <summary>
        /// Z offset box; it is cleared and disabled while editing, and only written or validated
        /// for new placement.
        /// </summary>
        private ComboBoxWithHeadline comboBoxSideZ2;
        private CheckBox checkBoxT16;
        private ValleLia.Forms.Controls.HelpIcon helpIconUseThicknessMoreThan15;
        private System.ComponentModel.IContainer components = null;
        /// <summary>
        /// True only while AcquireParameters loads stored values, so the LX, LY and radius
        /// TextChanged handlers do not raise X2 or Y2 in the middle of a load; it is reset before
        /// UpdateEnabled runs.
        /// </summary>
        private bool manual = false;

        /// <summary>
        /// コンストラクター
        /// </summary>
        public DuctCtrlBranch2()
        {
            InitializeComponent();
            DpiHelper.SetupDefaultFont(this);
        }

        /// <summary>
        /// Builds the layout from resources and wires the events: TextChanged on radius, LX and LY,
        /// SelectedIndexChanged on elbow type, ButtonClick on R and L, CheckedChanged on both radio
        /// buttons and T16. The R button and the point radio button start checked, so a fresh
        /// control is in point mode with R alignment.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(DuctCtrlBranch2));
            this.comboBoxRadius2 = new ValleLia.Forms.Controls.ComboBoxWithHeadline();
            this.comboBoxW2 = new ValleLia.Forms.Controls.ComboBoxWithHeadline();
            this.comboBoxH2 = new ValleLia.Forms.Controls.ComboBoxWithHeadline();
            this.comboBoxLength = new ValleLia.Forms.Controls.ComboBoxWithHeadline();
            this.groupBox4 = new System.Windows.Forms.GroupBox();
            this.comboBoxLengthLY = new ValleLia.Forms.Controls.ComboBoxWithHeadline();
            this.comboBoxSideZ2 = new ValleLia.Forms.Controls.ComboBoxWithHeadline();
            this.comboBoxLengthY2 = new ValleLia.Forms.Controls.ComboBoxWithHeadline();
            this.comboBoxElbowType = new ValleLia.Forms.Controls.ComboBoxWithHeadline();
            this.comboBoxLengthX2 = new ValleLia.Forms.Controls.ComboBoxWithHeadline();
            this.comboBoxLengthLX = new ValleLia.Forms.Controls.ComboBoxWithHeadline();
            this.groupBox = new System.Windows.Forms.GroupBox();
            this.panel1 = new System.Windows.Forms.Panel();
            this.flatButtonL = new ValleLia.Forms.Controls.FlatButton();
            this.flatButtonR = new ValleLia.Forms.Controls.FlatButton();
            this.label1 = new System.Windows.Forms.Label();
            this.radioButtonEntity = new System.Windows.Forms.RadioButton();
            this.radioButtonPoint = new System.Windows.Forms.RadioButton();
            this.groupBox2 = new System.Windows.Forms.GroupBox();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.comboBoxH1 = new ValleLia.Forms.Controls.ComboBoxWithHeadline();
            this.comboBoxW1 = new ValleLia.Forms.Controls.ComboBoxWithHeadline();
            this.checkBoxT16 = new System.Windows.Forms.CheckBox();
            this.helpIconUseThicknessMoreThan15 = new ValleLia.Forms.Controls.HelpIcon();
            this.groupBox4.SuspendLayout();
            this.groupBox.SuspendLayout();
            this.panel1.SuspendLayout();
            this.groupBox2.SuspendLayout();
            this.groupBox1.SuspendLayout();
            this.SuspendLayout();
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
            // comboBoxW2
            // 
            resources.ApplyResources(this.comboBoxW2, "comboBoxW2");
            this.comboBoxW2.MaxLength = 23;
            this.comboBoxW2.Name = "comboBoxW2";
            this.comboBoxW2.Style = ValleLia.Forms.Controls.ValueBoxStyle.DropDown;
            this.comboBoxW2.ValueType = ValleLia.Forms.Controls.ValueType.Double;
            // 
            // comboBoxH2
            // 
            resources.ApplyResources(this.comboBoxH2, "comboBoxH2");
            this.comboBoxH2.MaxLength = 23;
            this.comboBoxH2.Name = "comboBoxH2";
            this.comboBoxH2.Style = ValleLia.Forms.Controls.ValueBoxStyle.DropDown;
            this.comboBoxH2.ValueType = ValleLia.Forms.Controls.ValueType.Double;
            // 
            // comboBoxLength
            // 
            resources.ApplyResources(this.comboBoxLength, "comboBoxLength");
            this.comboBoxLength.MaxLength = 23;
            this.comboBoxLength.Name = "comboBoxLength";
            this.comboBoxLength.Style = ValleLia.Forms.Controls.ValueBoxStyle.DropDown;
            this.comboBoxLength.ValueType = ValleLia.Forms.Controls.ValueType.Double;
            // 
            // groupBox4
            // 
            resources.ApplyResources(this.groupBox4, "groupBox4");
            this.groupBox4.Controls.Add(this.comboBoxLengthLY);
            this.groupBox4.Controls.Add(this.comboBoxSideZ2);
            this.groupBox4.Controls.Add(this.comboBoxLengthY2);
            this.groupBox4.Controls.Add(this.comboBoxW2);
            this.groupBox4.Controls.Add(this.comboBoxElbowType);
            this.groupBox4.Controls.Add(this.comboBoxRadius2);
            this.groupBox4.Controls.Add(this.comboBoxLengthX2);
            this.groupBox4.Controls.Add(this.comboBoxH2);
            this.groupBox4.Controls.Add(this.comboBoxLengthLX);
            this.groupBox4.Name = "groupBox4";
            this.groupBox4.TabStop = false;
            // 
            // comboBoxLengthLY
            // 
            resources.ApplyResources(this.comboBoxLengthLY, "comboBoxLengthLY");
            this.comboBoxLengthLY.MaxLength = 23;
            this.comboBoxLengthLY.Name = "comboBoxLengthLY";
            this.comboBoxLengthLY.Style = ValleLia.Forms.Controls.ValueBoxStyle.DropDown;
            this.comboBoxLengthLY.ValueType = ValleLia.Forms.Controls.ValueType.Double;
            this.comboBoxLengthLY.TextChanged += new System.EventHandler(this.comboBoxLengthLY_TextChanged);
            // 
            // comboBoxSideZ2
            // 
            resources.ApplyResources(this.comboBoxSideZ2, "comboBoxSideZ2");
            this.comboBoxSideZ2.MaxLength = 23;
            this.comboBoxSideZ2.Name = "comboBoxSideZ2";
            this.comboBoxSideZ2.Style = ValleLia.Forms.Controls.ValueBoxStyle.DropDown;
            this.comboBoxSideZ2.ValueType = ValleLia.Forms.Controls.ValueType.Double;
            // 
            // comboBoxLengthY2
            // 
            resources.ApplyResources(this.comboBoxLengthY2, "comboBoxLengthY2");
            this.comboBoxLengthY2.MaxLength = 23;
            this.comboBoxLengthY2.Name = "comboBoxLengthY2";
            this.comboBoxLengthY2.Style = ValleLia.Forms.Controls.ValueBoxStyle.DropDown;
            this.comboBoxLengthY2.ValueType = ValleLia.Forms.Controls.ValueType.Double;
            //
            // comboBoxElbowType
            //
            resources.ApplyResources(this.comboBoxElbowType, "comboBoxElbowType");
            this.comboBoxElbowType.MaxLength = 32766;
            this.comboBoxElbowType.Name = "comboBoxElbowType";
            this.comboBoxElbowType.Style = ValleLia.Forms.Controls.ValueBoxStyle.DropDownList;
            this.comboBoxElbowType.SelectedIndexChanged += new System.EventHandler(this.comboBoxElbowType_SelectedIndexChanged);
            //
            // comboBoxLengthX2
            //
            resources.ApplyResources(this.comboBoxLengthX2, "comboBoxLengthX2");
            this.comboBoxLengthX2.MaxLength = 23;
            this.comboBoxLengthX2.Name = "comboBoxLengthX2";
            this.comboBoxLengthX2.Style = ValleLia.Forms.Controls.ValueBoxStyle.DropDown;
            this.comboBoxLengthX2.ValueType = ValleLia.Forms.Controls.ValueType.Double;
            // 
            // comboBoxLengthLX
            // 
            resources.ApplyResources(this.comboBoxLengthLX, "comboBoxLengthLX");
            this.comboBoxLengthLX.MaxLength = 23;
            this.comboBoxLengthLX.Name = "comboBoxLengthLX";
            this.comboBoxLengthLX.Style = ValleLia.Forms.Controls.ValueBoxStyle.DropDown;
            this.comboBoxLengthLX.ValueType = ValleLia.Forms.Controls.ValueType.Double;
            this.comboBoxLengthLX.TextChanged += new System.EventHandler(this.comboBoxLengthLX_TextChanged);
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
            this.panel1.Controls.Add(this.flatButtonL);
            this.panel1.Controls.Add(this.flatButtonR);
            this.panel1.Controls.Add(this.label1);
            this.panel1.Name = "panel1";
            // 
            // flatButtonL
            // 
            resources.ApplyResources(this.flatButtonL, "flatButtonL");
            this.flatButtonL.ButtonImageKey = "Cmd.Parts.DuctCtrlBranch2.L";
            this.flatButtonL.LargeImage = true;
            this.flatButtonL.Name = "flatButtonL";
            this.flatButtonL.ShowDisableChecked = true;
            this.flatButtonL.ShowImage = true;
            this.flatButtonL.ButtonClick += new System.EventHandler(this.flatButtonL_Click);
            // 
            // flatButtonR
            // 
            resources.ApplyResources(this.flatButtonR, "flatButtonR");
            this.flatButtonR.ButtonImageKey = "Cmd.Parts.DuctCtrlBranch2.R";
            this.flatButtonR.Checked = true;
            this.flatButtonR.LargeImage = true;
            this.flatButtonR.Name = "flatButtonR";
            this.flatButtonR.ShowDisableChecked = true;
            this.flatButtonR.ShowImage = true;
            this.flatButtonR.ButtonClick += new System.EventHandler(this.flatButtonR_Click);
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
            // groupBox2
            // 
            resources.ApplyResources(this.groupBox2, "groupBox2");
            this.groupBox2.Controls.Add(this.comboBoxLength);
            this.groupBox2.Name = "groupBox2";
            this.groupBox2.TabStop = false;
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
            // DuctCtrlBranch2
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.Controls.Add(this.helpIconUseThicknessMoreThan15);
            this.Controls.Add(this.checkBoxT16);
            this.Controls.Add(this.groupBox1);
            this.Controls.Add(this.groupBox2);
            this.Controls.Add(this.groupBox);
            this.Controls.Add(this.groupBox4);
            this.Name = "DuctCtrlBranch2";
            this.groupBox4.ResumeLayout(false);
            this.groupBox.ResumeLayout(false);
            this.groupBox.PerformLayout();
            this.panel1.ResumeLayout(false);
            this.panel1.PerformLayout();
            this.groupBox2.ResumeLayout(false);
            this.groupBox1.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        /// <summary>
        /// コントロールが表示される前の初期化処理を行います。
        /// </summary>
        public override void OnInitializeCtrl()
        {
            // If any lookup below throws, the remaining boxes stay unfilled and the exception goes
            // no further, so the control still appears.
            try
            {
                // Edit mode locks the placement radio buttons, the R/L buttons and Z2;
                // UpdateEnabled applies the same lock again after every refresh, so both blocks
                // must be changed together.
                if (this.Arg.IsEdit)
                {
                    radioButtonPoint.Enabled = false;
                    radioButtonEntity.Enabled = false;
                    label1.Enabled = false;
                    flatButtonR.Enabled = false;
                    flatButtonL.Enabled = false;
                    comboBoxSideZ2.Enabled = false;
                }
                SetComboBoxItem(comboBoxW1, "Duct.Width", 800);
                SetComboBoxItem(comboBoxH1, "Duct.Height");
                SetComboBoxItem(comboBoxW2, "Duct.Width");
                SetComboBoxItem(comboBoxH2, "Duct.Height");
                // X2, Y2, LX, LY and the radius all draw their choices from the same Duct.Length2
                // list.
                SetComboBoxItem(comboBoxLengthX2, "Duct.Length2");
                SetComboBoxItem(comboBoxLengthY2, "Duct.Length2");
                SetComboBoxItem(comboBoxLengthLX, "Duct.Length2", 250);
                SetComboBoxItem(comboBoxLengthLY, "Duct.Length2", 250);
                SetComboBoxItem(comboBoxRadius2, "Duct.Length2");
                SetComboBoxItem(comboBoxSideZ2, "Duct.Offset");
                { string key = "ElbowType2"; ValueList valueList = Application.ValueLists[key]; if (valueList != null) comboBoxElbowType.Items.AddRange(valueList.ToArray()); }
                SetComboBoxItem(comboBoxLength, "Duct.Length", 900);
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// コマンド実行に使用されるパラメータを取得します。
        /// </summary>
        /// <returns>取得結果。</returns>
        public override SettingsProvider GetSpotPartsParameters()
        {
            // Builds the provider fresh on each call from the current box texts, so it reflects
            // exactly what is on screen.
            SettingsProvider param = new SettingsProvider();
            if (IsConnectMode() == true)
            {
                // Connect mode forces the R side before anything is written; FlatButtonClick(1)
                // also raises ImageChanged, so the preview matches the rotation GetDefaultMatrix
                // returns in that mode.
                flatButtonR.Checked = true;
                flatButtonL.Checked = !flatButtonR.Checked;
                FlatButtonClick(1);
            }
            // When editing a duct for which IsDuctSwapWH is true, each width box is written under
            // the height key and vice versa. For example, W1 = 400 and H1 = 200 give Duct_W1 =
            // "200" and Duct_H1 = "400". SetSpotPartsParameters applies the same swap when
            // reading, so a round trip restores the boxes.
            if (Arg.IsEdit == true && IsDuctSwapWH() == true)
            {
                param.set_String("Duct_W1", comboBoxH1.Text);
                param.set_String("Duct_H1", comboBoxW1.Text);
                param.set_String("Duct_W2", comboBoxH2.Text);
                param.set_String("Duct_H2", comboBoxW2.Text);
            }
            else
            {
                param.set_String("Duct_W1", comboBoxW1.Text);
                param.set_String("Duct_H1", comboBoxH1.Text);
                param.set_String("Duct_W2", comboBoxW2.Text);
                param.set_String("Duct_H2", comboBoxH2.Text);
            }
            // Index 0 writes the radius and zeroes LengthCX/LengthCY; index 1 zeroes the radius
            // and writes LX/LY; any other index writes none of these three keys.
            if (this.comboBoxElbowType.SelectedIndex == 0)
            {
                param.set_String("CurveRadiusOfInside", comboBoxRadius2.Text);
                param.set_String("LengthCX", "0");
                param.set_String("LengthCY", "0");
            }
            else if (this.comboBoxElbowType.SelectedIndex == 1)
            {
                param.set_String("CurveRadiusOfInside", "0");
                param.set_String("LengthCX", comboBoxLengthLX.Text);
                param.set_String("LengthCY", comboBoxLengthLY.Text);
            }
            // Alignment and Z offset are sent only for new placement: R writes "天端", L writes
            // "下端".
            if (Arg.IsEdit == false)
            {
                if (flatButtonR.Checked == true)
                {
                    param.set_String("揃え(断面)", "天端");
                }
                else
                {
                    param.set_String("揃え(断面)", "下端");
                }
                param.set_Double("Z(ずれ)", this.comboBoxSideZ2.ValueDouble);
            }
            // Requires a selected elbow type, because the item is looked up by SelectedIndex;
            // SetSpotPartsParameters finds the item again by comparing this Value.
            ValueListItem item = this.comboBoxElbowType.Items[this.comboBoxElbowType.SelectedIndex] as ValueListItem;
            param.set_String("ElbowType", item.Value);
            param.set_String("Length", comboBoxLength.Text);
            param.set_String("LengthX", comboBoxLengthX2.Text);
            param.set_String("LengthY", comboBoxLengthY2.Text);
            param.set_Boolean("T16", checkBoxT16.Checked);
            return param;
        }

        /// <summary>
        /// コマンド実行に使用されるパラメータを設定します。
        /// </summary>
        /// <param name="params">設定値。</param>
        public override void SetSpotPartsParameters(SettingsProvider @params)
        {
            // The edited entity must be a PartsEntity. A normal with positive Z selects L; zero or
            // negative Z selects R, which matches GetDefaultMatrix returning a 180° X rotation for
            // R.
            Point normal = (Arg.EditSelectEntityBase as PartsEntity).Normal;
            if (normal.Z > 0)
            {
                flatButtonR.Checked = false;
                flatButtonL.Checked = !flatButtonR.Checked;
            }
            else
            {
                flatButtonR.Checked = true;
                flatButtonL.Checked = !flatButtonR.Checked;
            }
            // Inverse of the swap in GetSpotPartsParameters, so edited swapped ducts show their
            // widths in the W boxes again.
            if (Arg.IsEdit == true && IsDuctSwapWH() == true)
            {
                comboBoxW1.ValueDouble = @params.GetDouble("Duct_H1", comboBoxW1.ValueDouble);
                comboBoxH1.ValueDouble = @params.GetDouble("Duct_W1", comboBoxH1.ValueDouble);
                comboBoxW2.ValueDouble = @params.GetDouble("Duct_H2", comboBoxW2.ValueDouble);
                comboBoxH2.ValueDouble = @params.GetDouble("Duct_W2", comboBoxH2.ValueDouble);
            }
            else
            {
                comboBoxW1.ValueDouble = @params.GetDouble("Duct_W1", comboBoxW1.ValueDouble);
                comboBoxH1.ValueDouble = @params.GetDouble("Duct_H1", comboBoxH1.ValueDouble);
                comboBoxW2.ValueDouble = @params.GetDouble("Duct_W2", comboBoxW2.ValueDouble);
                comboBoxH2.ValueDouble = @params.GetDouble("Duct_H2", comboBoxH2.ValueDouble);
            }
            // Defaults when the keys are missing: X2 = round(W2 / 2) and Y2 = round(W1 / 2), using
            // the widths just loaded above, so this order matters. For example, W2 = 300 gives X2
            // = 150.
            comboBoxLengthX2.ValueDouble = @params.GetDouble("LengthX", Math.Calc.Round(comboBoxW2.ValueDouble * 0.5, 0));
            comboBoxLengthY2.ValueDouble = @params.GetDouble("LengthY", Math.Calc.Round(comboBoxW1.ValueDouble * 0.5, 0));

            // The radius default is round(Y2 / 2) and is computed after Y2 is set; for example, Y2
            // = 200 gives a radius of 100.
            comboBoxRadius2.ValueDouble = @params.GetDouble("CurveRadiusOfInside", Math.Calc.Round(comboBoxLengthY2.ValueDouble * 0.5, 0));
            // Selects the first item whose Value equals the stored ElbowType; if none matches, or
            // the key is missing, the current selection is kept.
            for (int i = 0; i < this.comboBoxElbowType.Items.Count; i++)
            {
                ValueListItem item = this.comboBoxElbowType.Items[i] as ValueListItem;
                if (item.Value == @params.GetString("ElbowType", ""))
                {
                    this.comboBoxElbowType.SelectedIndex = i;
                    break;
                }
            }
            // Editing clears Z2, which is consistent with IsValid and GetSpotPartsParameters
            // skipping Z2 in edit mode.
            if (Arg.IsEdit == true)
            {
                comboBoxSideZ2.Text = "";
            }
            comboBoxLength.ValueDouble = @params.GetDouble("Length", comboBoxLength.ValueDouble);
            // LX and LY come back from LengthCX/LengthCY, the same keys GetSpotPartsParameters
            // writes them under.
            comboBoxLengthLX.ValueDouble = @params.GetDouble("LengthCX", comboBoxLengthLX.ValueDouble);
            comboBoxLengthLY.ValueDouble = @params.GetDouble("LengthCY", comboBoxLengthLY.ValueDouble);
            checkBoxT16.Checked = @params.GetBoolean("T16", checkBoxT16.Checked);
            // Refreshes the preview once, after all values are in place.
            this.raise_ImageChanged(null, null);
        }

        /// <summary>
        /// 表示すべき配管形状の初期回転行列を取得します。
        /// </summary>
        /// <returns>回転行列。</returns>
        public override Matrix GetDefaultMatrix()
        {
            // Connect mode and the R side both flip the part 180° about X; only L in point mode
            // keeps the identity.
            if (IsConnectMode() == true)
            {
                return Matrix.RotationX(180);
            }
            if (flatButtonR.Checked == true)
            {
                return Matrix.RotationX(180);
            }
            return Matrix.Identity;
        }

        /// <summary>
        /// 表示すべき配管形状に使用されるバリエーション情報を取得します。
        /// </summary>
        /// <returns>バリエーション情報。</returns>
        public override PartsItem GetPartsItem()
        {
            // The variation lookup uses only the four section sizes, in the order W1, H1, W2, H2;
            // lengths and elbow type do not affect it.
            List<double> values = new List<double>();
            values.Add(comboBoxW1.ValueDouble);
            values.Add(comboBoxH1.ValueDouble);
            values.Add(comboBoxW2.ValueDouble);
            values.Add(comboBoxH2.ValueDouble);
            return base.GetPartsItem(values.ToArray());
        }

        /// <summary>
        /// 設定されたキー情報に応じて、パラメータを取得します。
        /// </summary>
        /// <param name="prmKey">取得するアプリケーションのオプション情報のキー。</param>
        public override void AcquireParameters(string prmKey)
        {
            // Suppresses the TextChanged adjustments while stored values are loaded, so a stored
            // LX larger than the stored X2 does not rewrite X2.
            manual = true;
            if (Arg.IsEdit == false)
            {
                // This key has no prmKey prefix, so the point/entity choice is shared with any
                // other code that uses the same key.
                radioButtonPoint.Checked = Parameters.GetBoolean("Cmd.Parts.SpotParts.SetPoint", true);
                radioButtonEntity.Checked = !radioButtonPoint.Checked;

                // R is the default side when nothing has been stored.
                flatButtonR.Checked = Parameters.GetBoolean(prmKey + "SelR", true);
                flatButtonL.Checked = !flatButtonR.Checked;
                this.comboBoxSideZ2.ValueDouble = Parameters.GetDouble(prmKey + "SideZ2", 0);
            }
            else
            {
                comboBoxSideZ2.Text = "";
            }
            comboBoxW1.ValueDouble = Parameters.GetDouble(prmKey + "W1", comboBoxW1.ValueDouble);
            comboBoxH1.ValueDouble = Parameters.GetDouble(prmKey + "H1", comboBoxH1.ValueDouble);
            comboBoxW2.ValueDouble = Parameters.GetDouble(prmKey + "W2", comboBoxW2.ValueDouble);
            comboBoxH2.ValueDouble = Parameters.GetDouble(prmKey + "H2", comboBoxH2.ValueDouble);
            // X2 and Y2 are loaded before LX, LY and the radius because those defaults derive from
            // them: LX = round(X2 / 2), LY = round(Y2 / 2) and radius = round(X2 / 2). For
            // example, X2 = 400 gives LX = 200 and a radius of 200.
            comboBoxLengthX2.ValueDouble = Parameters.GetDouble(prmKey + "LengthX", comboBoxLengthX2.ValueDouble);
            comboBoxLengthY2.ValueDouble = Parameters.GetDouble(prmKey + "LengthY", comboBoxLengthY2.ValueDouble);

            comboBoxLengthLX.ValueDouble = Parameters.GetDouble(prmKey + "LengthCX", Math.Calc.Round(comboBoxLengthX2.ValueDouble * 0.5, 0));
            comboBoxLengthLY.ValueDouble = Parameters.GetDouble(prmKey + "LengthCY", Math.Calc.Round(comboBoxLengthY2.ValueDouble * 0.5, 0));
            comboBoxRadius2.ValueDouble = Parameters.GetDouble(prmKey + "RadiusIn2", Math.Calc.Round(comboBoxLengthX2.ValueDouble * 0.5, 0));

            // The elbow type is stored here as an index (default 0), unlike the SettingsProvider
            // path, which uses the item Value. Setting it raises SelectedIndexChanged, which runs
            // UpdateEnabled while manual is still true.
            comboBoxElbowType.SelectedIndex = Parameters.GetInt32(prmKey + "ElbowType", 0);
            comboBoxLength.ValueDouble = Parameters.GetDouble(prmKey + "Length", comboBoxLength.ValueDouble);
            checkBoxT16.Checked = Parameters.GetBoolean(prmKey + "T16", checkBoxT16.Checked);

            manual = false;
            // Runs after manual is cleared, so visibility, enabled state and any fill-in of a
            // radius, LX or LY at or below 0 use the loaded values.
            this.UpdateEnabled();
        }

        /// <summary>
        /// 設定されたキー情報に応じて、パラメータを設定します。
        /// </summary>
        /// <param name="prmKey">設定するアプリケーションのオプション情報のキー。</param>
        public override void UpdateParameters(string prmKey)
        {
            // Mirrors AcquireParameters key by key. The point/entity choice, side and Z2 are saved
            // only for new placement, so editing a part leaves the stored placement defaults
            // alone.
            if (Arg.IsEdit == false)
            {
                Parameters.set_Boolean("Cmd.Parts.SpotParts.SetPoint", radioButtonPoint.Checked);
                Parameters.set_Boolean(prmKey + "SelR", flatButtonR.Checked);
                Parameters.set_Double(prmKey + "SideZ2", this.comboBoxSideZ2.ValueDouble);
            }
            Parameters.set_Double(prmKey + "W1", comboBoxW1.ValueDouble);
            Parameters.set_Double(prmKey + "H1", comboBoxH1.ValueDouble);
            Parameters.set_Double(prmKey + "W2", comboBoxW2.ValueDouble);
            Parameters.set_Double(prmKey + "H2", comboBoxH2.ValueDouble);
            Parameters.set_Double(prmKey + "LengthX", comboBoxLengthX2.ValueDouble);
            Parameters.set_Double(prmKey + "LengthY", comboBoxLengthY2.ValueDouble);

            Parameters.set_Double(prmKey + "LengthCX", comboBoxLengthLX.ValueDouble);
            Parameters.set_Double(prmKey + "LengthCY", comboBoxLengthLY.ValueDouble);
            Parameters.set_Double(prmKey + "RadiusIn2", comboBoxRadius2.ValueDouble);
            Parameters.set_Int32(prmKey + "ElbowType", comboBoxElbowType.SelectedIndex);
            Parameters.set_Double(prmKey + "Length", comboBoxLength.ValueDouble);
            Parameters.set_Boolean(prmKey + "T16", checkBoxT16.Checked);
        }

        /// <summary>
        /// 形状を生成可能な状態かを確認します。
        /// </summary>
        /// <returns>未入力の項目一覧。</returns>
        public override StringCollection IsValid()
        {
            // Returns the display names of the bad fields; an empty collection means the shape can
            // be generated. Each size must be non-empty and greater than 0.
            StringCollection names = new StringCollection();
            if (string.IsNullOrEmpty(comboBoxW1.Text) || comboBoxW1.ValueDouble <= 0)
            {
                names.Add("W1(幅)");
            }
            if (string.IsNullOrEmpty(comboBoxH1.Text) || comboBoxH1.ValueDouble <= 0)
            {
                names.Add("H1(厚み)");
            }
            if (string.IsNullOrEmpty(comboBoxW2.Text) || comboBoxW2.ValueDouble <= 0)
            {
                names.Add("W2(幅)");
            }
            if (string.IsNullOrEmpty(comboBoxH2.Text) || comboBoxH2.ValueDouble <= 0)
            {
                names.Add("H2(厚み)");
            }
            // X2 and Y2 are checked only when enabled; UpdateEnabled disables them in connect
            // mode, where SelectedConnectPoints supplies LengthX and LengthY.
            if (comboBoxLengthX2.Enabled == true)
            {
                if (string.IsNullOrEmpty(comboBoxLengthX2.Text) || comboBoxLengthX2.ValueDouble <= 0)
                {
                    names.Add("X2(長さ)");
                }
            }
            if (comboBoxLengthY2.Enabled == true)
            {
                if (string.IsNullOrEmpty(comboBoxLengthY2.Text) || comboBoxLengthY2.ValueDouble <= 0)
                {
                    names.Add("Y2(長さ)");
                }
            }
            if (this.comboBoxElbowType.SelectedIndex == 0)
            {
                // The radius must lie in (0, min(X2, Y2)]. For example, with X2 = 300 and Y2 =
                // 200, a radius of 200 passes and 250 fails.
                if (string.IsNullOrEmpty(comboBoxRadius2.Text) || comboBoxRadius2.ValueDouble <= 0 || comboBoxRadius2.ValueDouble > System.Math.Min(comboBoxLengthX2.ValueDouble, comboBoxLengthY2.ValueDouble))
                {
                    names.Add("R2(半径)");
                }
            }
            else if (this.comboBoxElbowType.SelectedIndex == 1)
            {
                // For elbow type index 1, LX must lie in (0, X2] and LY in (0, Y2].
                if (string.IsNullOrEmpty(comboBoxLengthLX.Text) || comboBoxLengthLX.ValueDouble <= 0 || comboBoxLengthLX.ValueDouble > comboBoxLengthX2.ValueDouble)
                {
                    names.Add("LX(長さ)");
                }
                if (string.IsNullOrEmpty(comboBoxLengthLY.Text) || comboBoxLengthLY.ValueDouble <= 0 || comboBoxLengthLY.ValueDouble > comboBoxLengthY2.ValueDouble)
                {
                    names.Add("LY(長さ)");
                }
            }
            if (Arg.IsEdit == false)
            {
                // Only emptiness is checked, so zero and negative Z2 values pass.
                if (string.IsNullOrEmpty(comboBoxSideZ2.Text))
                {
                    names.Add("Z2(高さ)");
                }
            }
            if (comboBoxLength.Enabled == true)
            {
                if (string.IsNullOrEmpty(comboBoxLength.Text) || comboBoxLength.ValueDouble <= 0)
                {
                    names.Add("L(長さ)");
                }
                else
                {
                    // L must be at least W2 + X2. For example, W2 = 300 and X2 = 150 give a
                    // minimum of 450, so L = 400 adds "L(長さ):最小 450".
                    double len = comboBoxLength.ValueDouble;
                    double x = comboBoxLengthX2.ValueDouble;
                    if (len < comboBoxW2.ValueDouble + x)
                    {
                        double minx = comboBoxLengthX2.ValueDouble;
                        double minLen = comboBoxW2.ValueDouble + minx;
                        names.Add("L(長さ):最小 " + minLen);
                    }
                }
            }
            return names;
        }

        /// <summary>
        /// イメージファイルパスを取得します。
        /// </summary>
        /// <returns>ファイルパス。</returns>
        public override string GetImagePath()
        {
            // With no elbow type selected, there is no image.
            if (comboBoxElbowType.SelectedIndex == -1)
            {
                return "";
            }
            // The path grows as base + ".R" or ".L" + "." + item Value + optional ".T16". For
            // example, with base P, R side, Value v and T16 checked, the result is "P.R.v.T16".
            string fileName = base.GetImagePath();
            if (this.flatButtonR.Checked == true)
            {
                fileName = fileName + ".R";
            }
            else
            {
                fileName = fileName + ".L";
            }
            ValueListItem item = this.comboBoxElbowType.Items[this.comboBoxElbowType.SelectedIndex] as ValueListItem;
            fileName = fileName + "." + item.Value;
            if (this.checkBoxT16.Checked == true)
            {
                fileName = fileName + ".T16";
            }
            return fileName;
        }

        /// <summary>
        /// エンターキーでフォーカスを移動する動作を定義します。
        /// </summary>
        /// <param name="list">動作定義オブジェクト。</param>
        public virtual void MoveFocusByEnterKey(MoveFocusByEnterKeyGroupList list)
        {
            // Enter moves through the boxes in this listed order, all in group 0. The order
            // differs from the screen layout: LX and the radius come before Z2, and LY comes after
            // Z2.
            list.Add(this.comboBoxW1, 0);
            list.Add(this.comboBoxH1, 0);
            list.Add(this.comboBoxW2, 0);
            list.Add(this.comboBoxH2, 0);
            list.Add(this.comboBoxLengthX2, 0);
            list.Add(this.comboBoxLengthY2, 0);
            list.Add(this.comboBoxElbowType, 0);
            list.Add(this.comboBoxLengthLX, 0);
            list.Add(this.comboBoxRadius2, 0);
            list.Add(this.comboBoxSideZ2, 0);
            list.Add(this.comboBoxLengthLY, 0);
            list.Add(this.comboBoxLength, 0);
        }

        /// <summary>
        /// 配管の設置モードに接続モードかを確認します。
        /// </summary>
        /// <returns>接続モードならtrue。</returns>
        public override bool IsConnectMode()
        {
            // Connect mode is simply the entity radio button being checked; several methods branch
            // on it.
            return radioButtonEntity.Checked;
        }

        /// <summary>
        /// 接続モード時に合わせる接続口数を取得します。
        /// </summary>
        /// <returns>接続口数。</returns>
        public override int GetConnectItemCount()
        {
            // Three connection points are picked, matching the values 0, 1 and 2 that
            // SelectedEntity receives and the point indices read in SelectedConnectPoints.
            return 3;
        }

        /// <summary>
        /// 接続モード時に配管の位置を合わせる基準部を取得します。
        /// </summary>
        /// <returns>接続基準部。</returns>
        public override int GetConnectAlignmentIndex()
        {
            return 0;
        }

        /// <summary>
        /// 接続口が選択されたことを通知します。
        /// </summary>
        /// <param name="points">接続エンティティの点リスト。</param>
        /// <param name="baseVector">補正前の基準ベクトル。</param>
        /// <param name="ductParam">既設設備の情報。</param>
        public override void SelectedConnectPoints(List<Point> points, Point baseVector, SettingsProvider ductParam)
        {
            Point normal = Point.Cross(Point.ZVector, baseVector);
            // Sizes fall back to the current box values when SelectedEntity has not stored them in
            // ductParam.
            double w1 = ductParam.GetDouble("Duct_W1", comboBoxW1.ValueDouble);
            double h1 = ductParam.GetDouble("Duct_H1", comboBoxH1.ValueDouble);
            double h2 = ductParam.GetDouble("Duct_H2", comboBoxH2.ValueDouble);
            // Connected3 is true only when SelectedEntity found a rectangular duct at point 2.
            bool multi = ductParam.GetBoolean("Connected3", false);
            bool leftSide = false;
            // Three points are needed for X, Y and Z; with exactly two, only Length is set; with
            // fewer, ductParam is left unchanged.
            if (points.Count > 2)
            {
                Point p = points[0];
                Point v = points[2] - p;
                // leftSide is true when the branch vector from point 0 to point 2 lies to the left
                // of baseVector in XY.
                if (baseVector.IsLeftVectorXY(v))
                {
                    leftSide = true;
                }
                // Intersects, in XY, the main line (from point 0 along baseVector) with a line
                // through point 2 along baseVector turned 90° about Z. This gives pointCross on
                // the main axis. For example, with point 0 at (0,0), baseVector (1,0) and point 2
                // at (500,800), pointCross is (500,0); W2 = 300 gives LengthX = 350, and W1 = 400
                // gives LengthY = 600.
                Matrix m = Matrix.RotationZ(90);
                Point vct = baseVector * m;
                Point point2 = points[2] + vct;
                Point point1 = points[2];
                Point point0 = points[0] + baseVector;
                Point pointCross = new Point();
                Line.GetCrossPointXY(points[0], point0, point1, point2, ref pointCross);
                double lx = pointCross.DistanceXY(points[0]) - ductParam.GetDouble("Duct_W2", comboBoxW2.ValueDouble) * 0.5;
                ductParam.set_Double("LengthX", lx);
                double ly = pointCross.DistanceXY(points[2]) - w1 * 0.5;
                ductParam.set_Double("LengthY", ly);

                Point ptP1 = points[0];
                Point ptP2 = points[2];
                // With no third duct and both points at the same height, the Z2 box supplies the
                // offset, negated on the left side.
                if (multi == false && Calc.IsNearValue(ptP2.Z, ptP1.Z))
                {
                    if (leftSide == true)
                    {
                        ductParam.set_Double("Z(ずれ)", -comboBoxSideZ2.ValueDouble);
                    }
                    else
                    {
                        ductParam.set_Double("Z(ずれ)", comboBoxSideZ2.ValueDouble);
                    }
                }
                else
                {
                    // Otherwise the offset is v's component along -Z (left) or +Z (right), minus
                    // half the height difference. For example, with v.Z = 100, h2 = 300 and h1 =
                    // 200, the right side gives 100 - 50 = 50 and the left side gives -100 - 50 =
                    // -150.
                    if (leftSide == true)
                    {
                        Point cross = -Point.ZVector;
                        double z = v.ComponentsOfVector(cross) - (h2 - h1) * 0.5;
                        ductParam.set_Double("Z(ずれ)", z);
                    }
                    else
                    {
                        Point cross = Point.ZVector;
                        double z = v.ComponentsOfVector(cross) - (h2 - h1) * 0.5;
                        ductParam.set_Double("Z(ずれ)", z);
                    }
                }
            }

            // Length is taken from the vector from point 0 to point 1, measured against baseVector
            // with ComponentsOfVector.
            if (points.Count > 1)
            {
                Point p2 = points[0];
                Point v2 = points[1] - p2;
                ductParam.set_Double("Length", v2.ComponentsOfVector(baseVector));
            }
        }

        /// <summary>
        /// 選択された範囲内のエンティティを通知します。
        /// </summary>
        /// <param name="item">エンティティ配管項目の情報。</param>
        /// <param name="no">選択口。</param>
        /// <param name="baseVector">補正前の基準ベクトル。</param>
        /// <param name="normal">範囲内のエンティティの法線ベクトル。。</param>
        /// <param name="ductParam">既設配管の情報。</param>
        /// <returns></returns>
        public override bool SelectedEntity(ChainedItem item, int no, Point baseVector, Point normal, SettingsProvider ductParam)
        {
            // For a rectangular duct, the size nearest the given normal is stored. Points 0 and 1
            // both set W1/H1, and point 2 sets W2/H2 and marks Connected3.
            if (item != null && item.Size.IsRectDuctType() == true)
            {
                Size size = item.GetNearRectDuctSize(normal);
                switch (no)
                {
                    case 0:
                        {
                            ductParam.set_Double("Duct_W1", size.W);
                            ductParam.set_Double("Duct_H1", size.H);
                        }
                        break;
                    case 1:
                        {
                            ductParam.set_Double("Duct_W1", size.W);
                            ductParam.set_Double("Duct_H1", size.H);
                        }
                        break;
                    case 2:
                        {
                            ductParam.set_Double("Duct_W2", size.W);
                            ductParam.set_Double("Duct_H2", size.H);
                            ductParam.set_Boolean("Connected3", true);
                        }
                        break;
                }
            }
            else
            {
                // For anything else, the box texts are used instead. Point 1 writes nothing, and
                // point 2 clears Connected3 so SelectedConnectPoints takes the Z offset from the
                // Z2 box when both points share a height.
                switch (no)
                {
                    case 0:
                        {
                            ductParam.set_String("Duct_W1", comboBoxW1.Text);
                            ductParam.set_String("Duct_H1", comboBoxH1.Text);
                        }
                        break;
                    case 2:
                        {
                            ductParam.set_String("Duct_W2", comboBoxW2.Text);
                            ductParam.set_String("Duct_H2", comboBoxH2.Text);
                            ductParam.set_Boolean("Connected3", false);
                        }
                        break;
                }
            }
            // Every pick is accepted, whatever the entity.
            return true;
        }

        /// <summary>
        /// MetroDuctで配管の設置モードが左式の場合はtureにます。
        /// </summary>
        /// <returns>左式の場合はtrue</returns>
        public override bool IsReverseLeftSide()
        {
            // Returns true for this part regardless of the R/L buttons.
            return true;
        }

        /// <summary>
        /// 左右ボタンを切り替えます。
        /// </summary>
        /// <param name="no">1 右ボタン、それ以外 左ボタン。</param>
        private void FlatButtonClick(int no)
        {
            // A value of 1 selects R and any other value selects L; the two buttons are always
            // left in opposite states.
            if (no == 1)
            {
                flatButtonR.Checked = true;
                flatButtonL.Checked = !flatButtonR.Checked;
            }
            else
            {
                flatButtonR.Checked = false;
                flatButtonL.Checked = !flatButtonR.Checked;
            }
            this.raise_ImageChanged(null, null);
        }

        /// <summary>
        /// 入力項目の有効と無効を変更します。
        /// </summary>
        private void UpdateEnabled()
        {
            // Hides all three elbow-dependent boxes, then shows only those for the current index;
            // -1 or any other index leaves all three hidden.
            this.raise_ImageChanged(this, null);
            this.comboBoxRadius2.Visible = false;
            this.comboBoxLengthLX.Visible = false;
            this.comboBoxLengthLY.Visible = false;
            if (this.comboBoxElbowType.SelectedIndex == 0)
            {
                this.comboBoxRadius2.Visible = true;
                // Fills a radius at or below 0 with round(min(X2, Y2) / 2). For example, X2 = 300
                // and Y2 = 200 give a radius of 100.
                if (this.comboBoxRadius2.ValueDouble <= 0)
                {
                    double r = System.Math.Min(comboBoxLengthX2.ValueDouble, comboBoxLengthY2.ValueDouble) * 0.5;
                    this.comboBoxRadius2.ValueDouble = Calc.Round(r, 0);
                }
            }
            else if (this.comboBoxElbowType.SelectedIndex == 1)
            {
                this.comboBoxLengthLX.Visible = true;
                this.comboBoxLengthLY.Visible = true;
                // Fills an LX or LY at or below 0 with half of X2 or Y2, rounded.
                if (this.comboBoxLengthLX.ValueDouble <= 0)
                {
                    double lx = comboBoxLengthX2.ValueDouble * 0.5;
                    this.comboBoxLengthLX.ValueDouble = Calc.Round(lx, 0);
                }
                if (this.comboBoxLengthLY.ValueDouble <= 0)
                {
                    double ly = comboBoxLengthY2.ValueDouble * 0.5;
                    this.comboBoxLengthLY.ValueDouble = Calc.Round(ly, 0);
                }
            }
            // In connect mode the side and the X2, Y2 and L lengths come from picked geometry, so
            // those boxes are disabled; otherwise the R/L buttons are enabled only when not
            // editing.
            if (IsConnectMode() == true)
            {
                flatButtonR.Enabled = false;
                flatButtonL.Enabled = false;
                comboBoxLengthX2.Enabled = false;
                comboBoxLengthY2.Enabled = false;
                comboBoxLength.Enabled = false;
            }
            else
            {
                flatButtonR.Enabled = !Arg.IsEdit;
                flatButtonL.Enabled = !Arg.IsEdit;
                comboBoxLengthX2.Enabled = true;
                comboBoxLengthY2.Enabled = true;
                comboBoxLength.Enabled = true;
            }
            // Runs last so the edit lock overrides any enabling above.
            if (this.Arg.IsEdit == true)
            {
                radioButtonPoint.Enabled = false;
                radioButtonEntity.Enabled = false;
                label1.Enabled = false;
                flatButtonR.Enabled = false;
                flatButtonL.Enabled = false;
                comboBoxSideZ2.Enabled = false;
            }
        }

        private void flatButtonR_Click(object sender, EventArgs e)
        {
            FlatButtonClick(1);
        }

        private void flatButtonL_Click(object sender, EventArgs e)
        {
            FlatButtonClick(2);
        }

        /// <summary>
        /// A change of elbow type swaps the visible boxes and refreshes the preview through
        /// UpdateEnabled.
        /// </summary>
        private void comboBoxElbowType_SelectedIndexChanged(object sender, EventArgs e)
        {
            UpdateEnabled();
        }

        private void comboBoxLengthLX_TextChanged(object sender, EventArgs e)
        {
            // After a user edit, X2 is raised to LX when LX exceeds it, keeping the LX ≤ X2 rule
            // in IsValid. For example, X2 = 200 and LX = 250 set X2 to 250.
            if (this.manual == false)
            {
                double lx = comboBoxLengthX2.ValueDouble;
                if (lx < comboBoxLengthLX.ValueDouble)
                {
                    comboBoxLengthX2.ValueDouble = comboBoxLengthLX.ValueDouble;
                }
            }
        }

        private void comboBoxLengthLY_TextChanged(object sender, EventArgs e)
        {
            // The same rule for Y: Y2 is raised to LY when LY exceeds it.
            if (this.manual == false)
            {
                double ly = comboBoxLengthY2.ValueDouble;
                if (ly < comboBoxLengthLY.ValueDouble)
                {
                    comboBoxLengthY2.ValueDouble = comboBoxLengthLY.ValueDouble;
                }
            }
        }

        private void comboBoxRadius2_TextChanged(object sender, EventArgs e)
        {
            // Raises both X2 and Y2 to at least the radius, matching IsValid's rule that the
            // radius must not exceed min(X2, Y2).
            if (this.manual == false)
            {
                double lx = comboBoxLengthX2.ValueDouble;
                if (lx < comboBoxRadius2.ValueDouble)
                {
                    comboBoxLengthX2.ValueDouble = comboBoxRadius2.ValueDouble;
                }
                double ly = comboBoxLengthY2.ValueDouble;
                if (ly < comboBoxRadius2.ValueDouble)
                {
                    comboBoxLengthY2.ValueDouble = comboBoxRadius2.ValueDouble;
                }
            }
        }

        private void radioButtonPoint_CheckedChanged(object sender, EventArgs e)
        {
            // Resets the base matrix before refreshing, since the default rotation depends on
            // point versus connect mode.
            ResetMatrix();
            UpdateEnabled();
        }

        private void radioButtonEntity_CheckedChanged(object sender, EventArgs e)
        {
            // Switching to connect mode forces the R side, as GetSpotPartsParameters also does.
            if (IsConnectMode() == true)
            {
                flatButtonR.Checked = true;
                flatButtonL.Checked = !flatButtonR.Checked;
                FlatButtonClick(1);
            }
            UpdateEnabled();
        }

        /// <summary>
        /// T16 changes only the image path and the T16 parameter, so a preview refresh is all that
        /// is needed.
        /// </summary>
        private void CheckBoxT16_CheckedChanged(object sender, EventArgs e)
        {
            raise_ImageChanged(null, null);
        }
        #region ファイナライザー

        /// <summary>
        /// ファイナライザーです。
        /// </summary>
#pragma warning disable 1591
        [System.Runtime.ExceptionServices.HandleProcessCorruptedStateExceptions]
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // The finally block makes base.Dispose(true) run even if disposing the components
                // throws.
                try
                {
                    if (components != null)
                    {
                        components.Dispose();
                    }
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
#pragma warning restore
        #endregion
    }
}
