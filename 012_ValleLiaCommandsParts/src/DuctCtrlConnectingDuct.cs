/*
 * Provides the settings panel for a connecting duct part that joins a first section W1×H1 to a
 * second section W2×H2, with lengths L and L2, plane alignment, Y/Z offsets, insulation and a T16
 * option. The host drives it through the SpotPartsControl overrides. OnInitializeCtrl fills the
 * value boxes. AcquireParameters and UpdateParameters load and save stored defaults under a
 * caller-given key prefix. GetSpotPartsParameters and SetSpotPartsParameters move values between
 * the controls and a SettingsProvider, and IsValid lists the fields that fail their ranges.
 * Arg.IsEdit marks editing an existing shape: placement controls are locked and alignment and
 * offsets are left out of the written parameters.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Windows.Forms;

using static ValleLia.Application;
using ValleLia.Commands;
using ValleLia.Databases;
using ValleLia.Entities.FacilityItems;
using ValleLia.Forms;
using ValleLia.Math;
using ValleLia.Primitives;
using ValleLia.Tools;

using Calc = ValleLia.Math.Calc;
using Point = ValleLia.Math.Point;



namespace ValleLia.Commands.Parts
{
    public partial class DuctCtrlConnectingDuct : SpotPartsControl, IMoveFocusByEnterKey
    {
        #region 作成

        /// <summary>
        /// Builds the designer layout first, so the controls exist before DpiHelper applies the
        /// default font to them.
        /// </summary>
        public DuctCtrlConnectingDuct()
        {
            InitializeComponent();
            DpiHelper.SetupDefaultFont(this);
        }

        #endregion

        #region OnInitializeCtrl

        /// <summary>
        /// Fills each value box with its choices and a default, adds the two insulation types, then
        /// loads the alignment button images. Any exception during these steps is caught and
        /// ignored, so setup stops at the failing step with no message.
        /// </summary>
        public override void OnInitializeCtrl()
        {
            try
            {
                if (Arg.IsEdit)
                {
                    this.radioButtonPoint.Enabled = false;
                    this.radioButtonEntity.Enabled = false;
                }

                // The defaults are W1 400 × H1 200, W2 600 × H2 200, L 1000 and L2 600, which pass
                // IsValid because L − L2 = 400 is at least 1.
                SetComboBoxItem(this.comboBoxW1, "Duct.Width", 400.0);
                SetComboBoxItem(this.comboBoxH1, "Duct.Height", 200.0);

                SetComboBoxItem(this.comboBoxW2, "Duct.Width", 600.0);
                SetComboBoxItem(this.comboBoxH2, "Duct.Height", 200.0);

                SetComboBoxItem(this.comboBoxLength, "Duct.Length", 1000.0);
                SetComboBoxItem(this.comboBoxLength2, "Duct.Length", 600.0);
                SetComboBoxItem(this.comboBoxOffsetY, "Duct.Offset", 0.0);
                SetComboBoxItem(this.comboBoxOffsetZ, "Duct.Offset", 0.0);

                {
                    // Item order matters: index 0 is written as InsulationType false and index 1
                    // as true, and SetSpotPartsParameters maps them back the same way.
                    string s = "内貼り";
                    this.comboBoxInsulationType.Items.Add(s);

                    s = "外貼り";
                    this.comboBoxInsulationType.Items.Add(s);
                }
                SetComboBoxItem(this.comboBoxInsulationThickness, "Insulation");

                // When editing, GetSpotPartsParameters writes no alignment or offsets, so the
                // placement buttons and both offset boxes are disabled to match.
                if (Arg.IsEdit)
                {
                    this.radioButtonEntity.Enabled = false;
                    this.radioButtonPoint.Enabled = false;
                    this.radioButtonC.Enabled = false;
                    this.radioButtonL.Enabled = false;
                    this.radioButtonR.Enabled = false;
                    this.comboBoxOffsetY.Enabled = false;
                    this.comboBoxOffsetZ.Enabled = false;
                }

                // Image keys are built from the control's Name, so Name "DuctCtrlConnectingDuct"
                // gives "Cmd.Parts.DuctCtrlConnectingDuct.C". Renaming the control changes which
                // images are looked up.
                string head = string.Concat("Cmd.Parts.", this.Name, ".");

                this.radioButtonC.Image = Application.SmallImages[string.Concat(head, "C")];
                this.radioButtonL.Image = Application.SmallImages[string.Concat(head, "L")];
                this.radioButtonR.Image = Application.SmallImages[string.Concat(head, "R")];
            }
            catch (Exception)
            {
            }
        }


        #endregion

        #region 部材作成の設定

        /// <summary>
        /// Writes the part's parameters from the controls. Sizes and lengths are passed as the raw
        /// box text, while offsets and insulation go as numbers or flags.
        /// </summary>
        public override SettingsProvider GetSpotPartsParameters()
        {
            var P = new SettingsProvider();

            // These key names are read back by SetSpotPartsParameters: W2 is stored as HeightSize,
            // H2 as DepthSize, L as WidthSize and L2 as WidthSize2.
            P.set_String("Duct_W", this.comboBoxW1.Text);
            P.set_String("Duct_H", this.comboBoxH1.Text);
            P.set_String("HeightSize", this.comboBoxW2.Text);
            P.set_String("DepthSize", this.comboBoxH2.Text);
            P.set_String("WidthSize", this.comboBoxLength.Text);
            P.set_String("WidthSize2", this.comboBoxLength2.Text);

            // Alignment and offsets are written only for a new part; when editing, these keys are
            // left out.
            if (Arg.IsEdit == false)
            {
                // Centre alignment forces OffsetY to 0 whatever the box holds. Left and right send
                // the box value negated, so a Y entry of 50 is stored as −50.
                if (this.radioButtonC.Checked == true)
                {
                    P.set_String("揃え(平面)", "中心");
                    P.set_Double("OffsetY", 0.0);
                }
                else if (this.radioButtonL.Checked == true)
                {
                    P.set_String("揃え(平面)", "左端");
                    P.set_Double("OffsetY", comboBoxOffsetY.ValueDouble * -1);
                }
                else
                {
                    P.set_String("揃え(平面)", "右端");
                    P.set_Double("OffsetY", comboBoxOffsetY.ValueDouble * -1);
                }
                // Within this branch the section alignment is always the bottom edge, and OffsetZ
                // is passed as text unchanged.
                P.set_String("揃え(断面)", "下端");
                P.set_String("OffsetZ", this.comboBoxOffsetZ.Text);
            }

            P.set_Boolean("T16", this.checkBoxT16.Checked);

            // Index 0 gives false; any other index, including −1 when nothing is selected, gives
            // true.
            byte insulationType = (comboBoxInsulationType.SelectedIndex == 0) ? (byte)0 : (byte)1;
            P.set_Boolean("InsulationType", (insulationType != 0));

            // An unchecked insulation box sends thickness 0, which SetSpotPartsParameters reads
            // back as no insulation.
            double insulationThickness;
            if (this.checkBoxInsulation.Checked == true)
            {
                insulationThickness = this.comboBoxInsulationThickness.ValueDouble;
            }
            else
            {
                insulationThickness = 0.0;
            }
            P.set_Double("InsulationThickness", insulationThickness);

            return P;
        }

        #endregion

        #region 部材作成所得の再現

        /// <summary>
        /// Loads a part's parameters into the controls. For any missing key, the control's current
        /// value is kept as the default.
        /// </summary>
        public override void SetSpotPartsParameters(SettingsProvider @params)
        {
            {//金属ダクト
                // W2 and H2 are read before W1 and H1 because the W1 and H1 defaults are half of
                // the just-loaded W2 and H2, rounded to whole numbers. For example, W2 600 gives
                // W1 300 if Duct_W is missing.
                var key = "HeightSize";
                this.comboBoxW2.ValueDouble = @params.GetDouble(key, this.comboBoxW2.ValueDouble);

                key = "DepthSize";
                this.comboBoxH2.ValueDouble = @params.GetDouble(key, this.comboBoxH2.ValueDouble);

                double d = this.comboBoxW2.ValueDouble * 0.5;
                key = "Duct_W";
                this.comboBoxW1.ValueDouble = @params.GetDouble(key, Calc.Round(d, 0));

                d = this.comboBoxH2.ValueDouble * 0.5;
                key = "Duct_H";
                this.comboBoxH1.ValueDouble = @params.GetDouble(key, Calc.Round(d, 0));


                key = "WidthSize";
                this.comboBoxLength.ValueDouble = @params.GetDouble(key, this.comboBoxLength.ValueDouble);

                key = "WidthSize2";
                this.comboBoxLength2.ValueDouble = @params.GetDouble(key, this.comboBoxLength2.ValueDouble);

            }

            // A missing InsulationType key selects index 1.
            int insulationType = (@params.GetBoolean("InsulationType", true)) ? (byte)1 : (byte)0;

            this.comboBoxInsulationType.SelectedIndex = insulationType;

            string title = "T16";
            this.checkBoxT16.Checked = @params.GetBoolean(title, this.checkBoxT16.Checked);

            // Thickness 0 means no insulation: the box is unchecked and the previous thickness
            // stays in the value box. Any other value is shown and the box is checked.
            title = "InsulationThickness";
            double num2 = @params.GetDouble(title, this.comboBoxInsulationThickness.ValueDouble);
            if (num2 != 0.0)
            {
                this.comboBoxInsulationThickness.ValueDouble = num2;
                this.checkBoxInsulation.Checked = true;
            }
            else
            {
                this.checkBoxInsulation.Checked = false;
            }
            // Called directly because CheckedChanged is raised only when Checked actually changes.
            // This keeps the thickness and type boxes' enabled state in step even when the
            // checkbox already had the loaded value.
            checkBoxInsulation_CheckedChanged(this, null);

            // New parts restore the stored offsets. In edit mode the alignment is set to centre
            // and both offsets are blanked, matching the disabled controls.
            if (Arg.IsEdit == false)
            {
                title = "OffsetY";
                this.comboBoxOffsetY.ValueDouble = @params.GetDouble(title, this.comboBoxOffsetY.ValueDouble);

                title = "OffsetZ";
                this.comboBoxOffsetZ.ValueDouble = @params.GetDouble(title, this.comboBoxOffsetZ.ValueDouble);
            }
            else // 図形変更
            {
                SetRadioButton(ButtonConnectingDuct.ButtonC);

                comboBoxOffsetY.Text = "";
                comboBoxOffsetZ.Text = "";
            }
        }

        #endregion

        #region 図形の取得

        /// <summary>
        /// Passes the first section size, W1 then H1, to the base class overload.
        /// </summary>
        public override PartsItem GetPartsItem()
        {
            return GetPartsItem(new List<double>() { this.comboBoxW1.ValueDouble, this.comboBoxH1.ValueDouble }.ToArray());
        }

        #endregion

        #region パラメータの取得

        /// <summary>
        /// Restores the values saved by UpdateParameters under prmKey. The point/entity choice uses
        /// one fixed key outside that prefix.
        /// </summary>
        public override void AcquireParameters(string prmKey)
        {
            if (Arg.IsEdit == false)
            {
                // The two radio buttons are set explicitly in turn, so exactly one ends up checked
                // whatever the stored value.
                this.radioButtonPoint.Checked = Parameters.GetBoolean("Cmd.Parts.SpotParts.SetPoint", true);
                this.radioButtonEntity.Checked = !this.radioButtonPoint.Checked;

                double od = this.comboBoxOffsetY.ValueDouble;
                this.comboBoxOffsetY.ValueDouble = Parameters.GetDouble(prmKey + "OffsetY", od);

                double zd = this.comboBoxOffsetZ.ValueDouble;
                this.comboBoxOffsetZ.ValueDouble = Parameters.GetDouble(prmKey + "OffsetZ", zd);
            }

            {//金属ダクト
                // As in SetSpotPartsParameters, W2 and H2 are read first so the W1 and H1 defaults
                // are half of them, rounded. For example, H2 200 gives H1 100.
                double w2d = this.comboBoxW2.ValueDouble;
                this.comboBoxW2.ValueDouble = Parameters.GetDouble(prmKey + "W2", w2d);

                double h2d = this.comboBoxH2.ValueDouble;
                this.comboBoxH2.ValueDouble = Parameters.GetDouble(prmKey + "H2", h2d);

                double L2d = this.comboBoxLength2.ValueDouble;
                this.comboBoxLength2.ValueDouble = Parameters.GetDouble(prmKey + "L2", L2d);


                double d = this.comboBoxW2.ValueDouble * 0.5;
                this.comboBoxW1.ValueDouble = Parameters.GetDouble(prmKey + "W1", Calc.Round(d, 0));

                d = this.comboBoxH2.ValueDouble * 0.5;
                this.comboBoxH1.ValueDouble = Parameters.GetDouble(prmKey + "H1", Calc.Round(d, 0));

                double Ld = this.comboBoxLength.ValueDouble;
                this.comboBoxLength.ValueDouble = Parameters.GetDouble(prmKey + "L", Ld);
            }

            // A missing SelArrange key selects centre alignment.
            this.SetRadioButton(Parameters.GetEnum<ButtonConnectingDuct>(prmKey + "SelArrange",
                ButtonConnectingDuct.ButtonC));

            // Insulation defaults to on when no value is stored.
            this.checkBoxInsulation.Checked = Parameters.GetBoolean(prmKey + "Insulation", true);
            this.comboBoxInsulationType.SelectedIndex = Parameters.GetInt32(prmKey + "InsulationType", 0);
            double d1 = this.comboBoxInsulationThickness.ValueDouble;
            this.comboBoxInsulationThickness.ValueDouble = Parameters.GetDouble(prmKey + "InsulationThickness", d1);

            bool t161 = this.checkBoxT16.Checked;
            this.checkBoxT16.Checked = Parameters.GetBoolean(prmKey + "T16", t161);

            // Runs last so the enabled states reflect the restored radio buttons and edit mode.
            UpdateEnabled();
        }

        #endregion

        #region パラメータの更新

        /// <summary>
        /// Saves the current entries under prmKey so AcquireParameters can restore them. Offsets
        /// and the point/entity choice are saved only for new parts.
        /// </summary>
        public override void UpdateParameters(string prmKey)
        {
            if (Arg.IsEdit == false)
            {
                Parameters.set_Boolean("Cmd.Parts.SpotParts.SetPoint", this.radioButtonPoint.Checked);
                Parameters.set_Double(prmKey + "OffsetY", this.comboBoxOffsetY.ValueDouble);
                Parameters.set_Double(prmKey + "OffsetZ", this.comboBoxOffsetZ.ValueDouble);
            }

            Parameters.set_Boolean(prmKey + "SelPoi", this.radioButtonPoint.Checked);
            Parameters.set_Double(prmKey + "W1", this.comboBoxW1.ValueDouble);
            Parameters.set_Double(prmKey + "H1", this.comboBoxH1.ValueDouble);
            Parameters.set_Double(prmKey + "W2", this.comboBoxW2.ValueDouble);
            Parameters.set_Double(prmKey + "H2", this.comboBoxH2.ValueDouble);
            Parameters.set_Double(prmKey + "L", this.comboBoxLength.ValueDouble);
            Parameters.set_Double(prmKey + "L2", this.comboBoxLength2.ValueDouble);

            // C is also the value written if no alignment button is checked.
            ButtonConnectingDuct oType = ButtonConnectingDuct.ButtonC;
            if (this.radioButtonC.Checked == true)
            {
                oType = ButtonConnectingDuct.ButtonC;
            }
            else if (this.radioButtonL.Checked == true)
            {
                oType = ButtonConnectingDuct.ButtonL;
            }
            else if (this.radioButtonR.Checked == true)
            {
                oType = ButtonConnectingDuct.ButtonR;
            }
            Parameters.SetValue(prmKey + "SelArrange", oType);

            Parameters.set_Boolean(prmKey + "Insulation", this.checkBoxInsulation.Checked);
            Parameters.set_Double(prmKey + "InsulationThickness", this.comboBoxInsulationThickness.ValueDouble);
            Parameters.set_Int32(prmKey + "InsulationType", this.comboBoxInsulationType.SelectedIndex);

            Parameters.set_Boolean(prmKey + "T16", this.checkBoxT16.Checked);
        }

        #endregion

        #region VaildCheck

        /// <summary>
        /// Returns the label of every invalid field; an empty collection means all checks passed.
        /// Every size must have text, W1 and H1 must be above 0, and W2 and H2 must be at least 1.
        /// </summary>
        public override StringCollection IsValid()
        {
            StringCollection list = new StringCollection();

            if (string.IsNullOrEmpty(this.comboBoxW1.Text) || this.comboBoxW1.ValueDouble <= 0.0)
            {
                list.Add("W1(幅)");
            }
            if (string.IsNullOrEmpty(this.comboBoxH1.Text) || this.comboBoxH1.ValueDouble <= 0.0)
            {
                list.Add("H1(厚み)");
            }

            if (string.IsNullOrEmpty(this.comboBoxW2.Text) || this.comboBoxW2.ValueDouble < 1.0)
            {
                list.Add("W2(幅)");
            }
            if (string.IsNullOrEmpty(this.comboBoxH2.Text) || this.comboBoxH2.ValueDouble < 1.0)
            {
                list.Add("H2(厚み)");
            }

            // L2 is checked only when placing by point. It must be at least 1 and leave at least 1
            // of L: L 1000 with L2 600 passes, while L2 1000 fails.
            if (this.IsConnectMode() == false)
            {
                if (string.IsNullOrEmpty(this.comboBoxLength2.Text) || this.comboBoxLength2.ValueDouble < 1.0 ||
                    comboBoxLength.ValueDouble - comboBoxLength2.ValueDouble < 1.0)
                {
                    list.Add("L2(長さ)");
                }
            }

            // L is checked only while its box is enabled, and UpdateEnabled disables it in entity
            // mode. The minimum of 2 is the smallest L that allows both L2 ≥ 1 and L − L2 ≥ 1.
            if (this.comboBoxLength.Enabled == true)
            {
                if (string.IsNullOrEmpty(this.comboBoxLength.Text) || this.comboBoxLength.ValueDouble < 2.0)
                {
                    list.Add("L(長さ)");
                }
            }

            if (Arg.IsEdit == false)
            {
                // Y must lie between −W1/2 and W1/2 + (W2 − W1). With W1 400 and W2 600, that is
                // −200 to 400.
                if (this.comboBoxOffsetY.Enabled == true)
                {
                    if (string.IsNullOrEmpty(this.comboBoxOffsetY.Text) ||
                        this.comboBoxOffsetY.ValueDouble < (this.comboBoxW1.ValueDouble * -0.5) ||
                        this.comboBoxOffsetY.ValueDouble >
                        (0.5 * this.comboBoxW1.ValueDouble + (this.comboBoxW2.ValueDouble - comboBoxW1.ValueDouble)))
                    {
                        list.Add("Y(振り幅)");
                    }
                }

                // Z must lie between −H1/2 and H2 − H1/2. With H1 and H2 both 200, that is −100 to
                // 100.
                if (this.comboBoxOffsetZ.Enabled == true)
                {
                    if (string.IsNullOrEmpty(this.comboBoxOffsetZ.Text) ||
                        this.comboBoxOffsetZ.ValueDouble < (this.comboBoxH1.ValueDouble * -0.5) ||
                        this.comboBoxOffsetZ.ValueDouble > (this.comboBoxH2.ValueDouble - this.comboBoxH1.ValueDouble * 0.5))
                    {
                        list.Add("Z(高さ)");
                    }
                }
            }

            // Thickness is checked only when insulation is on, since an unchecked box sends 0
            // anyway.
            if (this.checkBoxInsulation.Checked)
            {
                if (string.IsNullOrEmpty(this.comboBoxInsulationThickness.Text) ||
                    this.comboBoxInsulationThickness.ValueDouble <= 0.0)
                {
                    list.Add("保温");
                }
            }

            return list;
        }

        #endregion

        #region 始終点のEntity指定

        /// <summary>
        /// True when the entity radio button is on. IsValid uses this to skip the L2 check, and
        /// UpdateEnabled uses it to disable the length and alignment controls.
        /// </summary>
        public override bool IsConnectMode()
        {
            return this.radioButtonEntity.Checked;
        }

        #endregion

        #region 配置点指定取得

        public override int GetConnectAlignmentIndex()
        {
            return 9;
        }

        #endregion

        #region 接続点の取得

        /// <summary>
        /// Fills the duct placement from picked points. With two or more points, only the first two
        /// are used; otherwise the length and alignment boxes supply the values.
        /// </summary>
        public override void SelectedConnectPoints(List<Point> points, Point baseVector, SettingsProvider ductParam)
        {
            if (1 < points.Count)
            {
                // pt is the vector from the first point to the second. Its ComponentsOfVector
                // value against baseVector becomes WidthSize, rounded to whole units. Against
                // baseVector turned 90 degrees about Z, it becomes OffsetY, rounded to 2 decimals,
                // with centre alignment.
                Point pt = (points[1] - points[0]);

                string title = "WidthSize";
                ductParam.set_Double(title, Calc.Round(pt.ComponentsOfVector(baseVector), 0));
                ductParam.set_String("揃え(平面)", "中心");

                var v = baseVector;
                v.RotateZ(90);

                title = "OffsetY";
                ductParam.set_Double(title, Calc.Round(pt.ComponentsOfVector(v), 2));
            }
            else
            {
                {
                    //金属ダクト
                    string title = "WidthSize";
                    // L is passed as text. Centre alignment passes the Y box value as is, while
                    // left and right negate it as GetSpotPartsParameters does.
                    ductParam.set_String(title, this.comboBoxLength.Text);

                    if (this.radioButtonC.Checked == true)
                    {
                        ductParam.set_String("揃え(平面)", "中心");
                        title = "OffsetY";
                        ductParam.set_Double(title, this.comboBoxOffsetY.ValueDouble);
                    }
                    else if (this.radioButtonL.Checked == true)
                    {
                        ductParam.set_String("揃え(平面)", "左端");

                        double od = this.comboBoxOffsetY.ValueDouble * -1.0;
                        ductParam.set_Double("OffsetY", od);
                    }
                    else
                    {
                        ductParam.set_String("揃え(平面)", "右端");

                        double od = this.comboBoxOffsetY.ValueDouble * -1.0;
                        ductParam.set_Double("OffsetY", od);
                    }
                }
            }
        }

        #region 選択

        /// <summary>
        /// Only the first picked entity (no 0) supplies the section; any later one returns false
        /// and leaves ductParam unchanged.
        /// </summary>
        public override bool SelectedEntity(ChainedItem item, int no, Point baseVector, Point normal,
            SettingsProvider ductParam)
        {
            if (0 < no)
            {
                return false;
            }

            // A rectangular duct's own size sets Duct_W and Duct_H, and W and H are exchanged when
            // IsSizeSwap is true for normal and hvector (normal × baseVector). Any other item, or
            // none, falls back to the W1 and H1 text.
            if (item != null && item.Size != null && item.Size.IsRectDuctCategory() == true)
            {
                Point hvector = Point.Cross(normal, baseVector);
                if (ChainedItem.IsSizeSwap(normal, hvector) == true)
                {
                    string title = "Duct_W";
                    ductParam[title] = item.Size.H.ToString();
                    title = "Duct_H";
                    ductParam[title] = item.Size.W.ToString();
                }
                else
                {
                    string title = "Duct_W";
                    ductParam[title] = item.Size.W.ToString();
                    title = "Duct_H";
                    ductParam[title] = item.Size.H.ToString();
                }
            }
            else
            {
                string title = "Duct_W";
                ductParam.set_String(title, this.comboBoxW1.Text);
                title = "Duct_H";
                ductParam.set_String(title, this.comboBoxH1.Text);
            }

            return true;
        }

        #endregion

        #endregion

        #region フォーカスの遷移

        /// <summary>
        /// Enter moves focus through the boxes in this order, all in group 0: W1, H1, W2, H2, L2,
        /// L, the offsets, then insulation type and thickness.
        /// </summary>
        public virtual void MoveFocusByEnterKey(MoveFocusByEnterKeyGroupList list)
        {
            list.Add(this.comboBoxW1, 0);
            list.Add(this.comboBoxH1, 0);

            list.Add(this.comboBoxW2, 0);
            list.Add(this.comboBoxH2, 0);
            list.Add(this.comboBoxLength2, 0);
            list.Add(this.comboBoxLength, 0);
            list.Add(this.comboBoxOffsetY, 0);
            list.Add(this.comboBoxOffsetZ, 0);
            list.Add(this.comboBoxInsulationType, 0);
            list.Add(this.comboBoxInsulationThickness, 0);
        }

        #endregion

        #region Image

        /// <summary>
        /// Appends the alignment letter and, if checked, ".T16" to the base path. For example,
        /// right alignment with T16 gives the base path plus ".R.T16".
        /// </summary>
        public override string GetImagePath()
        {
            string r = base.GetImagePath();

            if (this.radioButtonC.Checked)
            {
                r += ".C";
            }
            else if (this.radioButtonL.Checked)
            {
                r += ".L";
            }
            else
            {
                r += ".R";
            }

            if (this.checkBoxT16.Checked)
            {
                r += ".T16";
            }

            return r;
        }

        #endregion

        #region メソッド

        /// <summary>
        /// 有効制御
        /// </summary>
        void UpdateEnabled()
        {
            // Order matters. The centre check runs first, then entity mode disables offset Y
            // whatever the alignment, and edit mode runs last so it overrides both.
            if (this.radioButtonC.Checked == true)
            {
                this.comboBoxOffsetY.Enabled = false;
            }
            else
            {
                this.comboBoxOffsetY.Enabled = true;
            }

            if (IsConnectMode())
            {
                this.comboBoxLength.Enabled = false;
                this.label1.Enabled = false;
                this.radioButtonR.Enabled = false;
                this.radioButtonC.Enabled = false;
                this.radioButtonL.Enabled = false;
                this.comboBoxOffsetY.Enabled = false;
            }
            else
            {
                this.comboBoxLength.Enabled = true;
                this.label1.Enabled = true;
                this.radioButtonR.Enabled = true;
                this.radioButtonC.Enabled = true;
                this.radioButtonL.Enabled = true;
            }

            if (Arg.IsEdit == true) // 図形変更
            {
                this.radioButtonEntity.Enabled = false;
                this.radioButtonPoint.Enabled = false;
                this.radioButtonC.Enabled = false;
                this.radioButtonL.Enabled = false;
                this.radioButtonR.Enabled = false;
                this.comboBoxOffsetY.Enabled = false;
                this.comboBoxOffsetZ.Enabled = false;
            }
        }

        /// <summary>
        /// Checking one button unchecks the others in its group, and the CheckedChanged handlers
        /// then refresh the image and the Y box. Any value other than C or L selects R.
        /// </summary>
        private void SetRadioButton(ButtonConnectingDuct selectButton)
        {
            if (selectButton == ButtonConnectingDuct.ButtonC)
            {
                this.radioButtonC.Checked = true;
            }
            else if (selectButton == ButtonConnectingDuct.ButtonL)
            {
                this.radioButtonL.Checked = true;
            }
            else
            {
                this.radioButtonR.Checked = true;
            }
        }

        #endregion

        #region イベントハンドラ

        public void comboBoxLength2_TextChanged(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// ImageChanged is raised only for the button being checked, because the button being
        /// unchecked also fires CheckedChanged; the L and R handlers follow the same rule. Centre
        /// alignment disables the Y offset.
        /// </summary>
        public void radioButtonC_CheckedChanged(object sender, EventArgs e)
        {
            if (this.radioButtonC.Checked)
            {
                this.raise_ImageChanged(this, null);

                this.comboBoxOffsetY.Enabled = false;
            }
            else
            {
                this.comboBoxOffsetY.Enabled = true;
            }
        }

        public void radioButtonL_CheckedChanged(object sender, EventArgs e)
        {
            if (this.radioButtonL.Checked)
            {
                this.raise_ImageChanged(this, null);
            }
        }

        public void radioButtonR_CheckedChanged(object sender, EventArgs e)
        {
            if (this.radioButtonR.Checked)
            {
                this.raise_ImageChanged(this, null);
            }
        }

        /// <summary>
        /// Thickness and type are editable only while insulation is on. SetSpotPartsParameters also
        /// calls this directly.
        /// </summary>
        public void checkBoxInsulation_CheckedChanged(object sender, EventArgs e)
        {
            this.comboBoxInsulationThickness.Enabled = this.checkBoxInsulation.Checked;
            this.comboBoxInsulationType.Enabled = this.checkBoxInsulation.Checked;
        }

        /// <summary>
        /// ResetMatrix runs whether the point button is checked or unchecked, then enabled states
        /// follow the new mode. The entity handler also fires on the same switch.
        /// </summary>
        public void radioButtonPoint_CheckedChanged(object sender, EventArgs e)
        {
            ResetMatrix();
            this.UpdateEnabled();
        }

        public void radioButtonEntity_CheckedChanged(object sender, EventArgs e)
        {
            this.UpdateEnabled();
        }

        /// <summary>
        /// Any T16 change alters the image path, so the image is refreshed whether the box is
        /// checked or cleared.
        /// </summary>
        private void checkBoxT16_CheckedChanged(object sender, EventArgs e)
        {
            this.raise_ImageChanged(null, null);
        }

        #endregion
    }

    #region ボタンの取得

    /// <summary>
    /// 部材制御ボタン
    /// </summary>
    enum ButtonConnectingDuct
    {
        /// <summary>
        /// 中心
        /// </summary>
        ButtonC,

        /// <summary>
        /// 左
        /// </summary>
        ButtonL,

        /// <summary>
        /// 右
        /// </summary>
        ButtonR
    }

    #endregion
}
