/*
 * Edits a duct piece that joins a rectangular section (W1, H1, end length L1) to a round one
 * (diameter D2, end length L2), plus its overall length, its order, and how the two shapes line up
 * in plan and in section. Values move between the combo boxes and three places: a SettingsProvider
 * (GetSpotPartsParameters and SetSpotPartsParameters), the shared Parameters store under a key
 * prefix (AcquireParameters and UpdateParameters), and connect-mode adjustments made from a picked
 * part or picked points (SelectedEntity and SelectedConnectPoints). UpdateEnabled is the common
 * refresh step, called after every load and from the UI handlers. It reorders the group boxes,
 * swaps the button images, sets which inputs are enabled and raises ImageChanged so the preview,
 * whose key GetImagePath builds from the same state, is redrawn. Edit mode (Arg.IsEdit) and
 * connect mode (the entity radio button) each lock certain choices.
 */
namespace ValleLia.Commands.Parts
{
    using System;
    using static global::ValleLia.Application;
    using global::ValleLia.Databases;
    using global::ValleLia.Entities.Facility;
    using global::ValleLia.Entities.FacilityItems;
    using global::ValleLia.Forms;
    using global::ValleLia.Forms.Controls;
    using global::ValleLia.Math;
    using global::ValleLia.Tools;

    /// <summary>
    /// DuctCtrlCubeCylinderHopper
    /// </summary>
    public partial class DuctCtrlCubeCylinderHopper : SpotPartsControl, IMoveFocusByEnterKey
    {
        /// <summary>
        /// These two flags are read only by IsTypeRect. GetSpotPartsParameters and SelectedEntity
        /// reset them to false and true respectively.
        /// </summary>
        private bool HopperTypeChanged;
        private bool RectCircleHopper;

        #region public method

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public DuctCtrlCubeCylinderHopper()
        {
            // init becomes true only after both setup calls succeed. If either throws, the finally
            // block disposes the half-built control, and the exception still propagates because
            // nothing catches it.
            bool init = false;

            try
            {
                this.InitializeComponent();
                DpiHelper.SetupDefaultFont(this);

                init = true; // 初期化完了
            }
            finally
            {
                if (!init)
                {
                    this.Dispose(true); // 初期化途中のため破棄
                }
            }
        }

        /// <summary>
        /// 制御の初期化時に呼ばれます。
        /// </summary>
        public override void OnInitializeCtrl()
        {
            // Any exception in this setup is swallowed, so a failing step silently skips every
            // step after it.
            try
            {
                // 管仕様よりパラメータを指定した場合
                if (this.Arg.IsEdit)
                {
                    // In edit mode the placement mode, order, alignment panels and offset boxes
                    // are disabled here. UpdateEnabled enforces the same state again each time it
                    // runs.
                    this.radioButtonPoint.Enabled = false;
                    this.radioButtonEntity.Enabled = false;
                    this.panelReverse.Enabled = false;
                    this.panelArrangePlane.Enabled = false;
                    this.panelArrangeSection.Enabled = false;
                    this.comboBoxOffsetY.Enabled = false;
                    this.comboBoxOffsetZ.Enabled = false;
                }

                // ComboBoxに初期値設定
                SetComboBoxItem(this.comboBoxW1, "Duct.Width", 500.0);
                // Only W1 and the two offset boxes pass a third argument (500.0 and 0.0). The
                // other calls pass only the list key.
                SetComboBoxItem(this.comboBoxH1, "Duct.Height");
                SetComboBoxItem(this.comboBoxLength, "Duct.Length");
                SetComboBoxItem(this.comboBoxD2, "Duct.Diameter");
                SetComboBoxItem(this.comboBoxD2, "Duct.Diameter2");
                SetComboBoxItem(this.comboBoxL1, "Duct.StraightLength");
                SetComboBoxItem(this.comboBoxL2, "Duct.StraightLength");
                SetComboBoxItem(this.comboBoxOffsetY, "Duct.Offset", 0.0);
                SetComboBoxItem(this.comboBoxOffsetZ, "Duct.Offset", 0.0);

                // RadioButtonの初期化
                string key = "Cmd.Parts." + this.Name + ".";
                // The keys take the form "Cmd.Parts.<control Name>.ArrangePlaneCenter" and so on.
                // SetChangeArrange later reassigns the same six images, inserting "CylinderCube."
                // into the key when the order is reversed.
                this.radioButtonArrangePlaneCenter.Image = SmallImages[key + "ArrangePlaneCenter"];
                this.radioButtonArrangePlaneLeft.Image = SmallImages[key + "ArrangePlaneLeft"];
                this.radioButtonArrangePlaneRight.Image = SmallImages[key + "ArrangePlaneRight"];
                this.radioButtonArrangeSectionCenter.Image = SmallImages[key + "ArrangeSectionCenter"];
                this.radioButtonArrangeSectionUpper.Image = SmallImages[key + "ArrangeSectionUpper"];
                this.radioButtonArrangeSectionLower.Image = SmallImages[key + "ArrangeSectionLower"];
            }
            catch (Exception)
            {
                // 例外ならそのまま無視
            }
        }

        /// <summary>
        /// デダクトをコントロールから取得
        /// </summary>
        /// <returns>デダクト情報</returns>
        public override SettingsProvider GetSpotPartsParameters()
        {
            // 再描画フラグ
            this.HopperTypeChanged = false;
            // GetSpotPartsParameters never reads these flags after resetting them. With these
            // values, IsTypeRect returns false.
            this.RectCircleHopper = true; // false:丸→角 true:角→丸

            // デダクト情報
            SettingsProvider ductParam = new SettingsProvider();

            // 順序
            if (this.flatButtonCubeCylinder.Checked)
            {
                // Reverse is false for the cube-to-cylinder order and true otherwise. The click
                // handlers and UpdateEnabled keep exactly one of the two flat buttons checked.
                ductParam.set_Boolean("Reverse", false);
            }
            else
            {
                ductParam.set_Boolean("Reverse", true);
            }

            // W1(矩形のW幅)
            string StyleDbWidthKey = "Duct_H";
            // The H1 box is written under Duct_H and the W1 box under Duct_W.
            // SetSpotPartsParameters reads the same keys back into the same boxes, so the mapping
            // round-trips unchanged.
            ductParam.set_String(StyleDbWidthKey, this.comboBoxH1.Text);

            // H1(矩形のH高さ)
            string StyleDbHeightKey = "Duct_W";
            ductParam.set_String(StyleDbHeightKey, this.comboBoxW1.Text);

            // L1(矩形端部長さ)
            string StyleDbL1Key = "StraightLength1";
            ductParam.set_String(StyleDbL1Key, this.comboBoxL1.Text);

            // D2(円の直径)
            string StyleDbDiameterKey = "Duct_Phi";
            ductParam.set_String(StyleDbDiameterKey, this.comboBoxD2.Text);

            // L2(円端部長さ)
            string StyleDbL2Key = "StraightLength2";
            ductParam.set_String(StyleDbL2Key, this.comboBoxL2.Text);

            // 全長
            if (!this.IsConnectMode())
            {
                // Outside connect mode, the length is the raw text of the length box. That box is
                // validated by IsValid to exceed L1 + L2.
                string StyleDbLengthKey = "Length";
                ductParam.set_String(StyleDbLengthKey, this.comboBoxLength.Text);
            }
            else
            {// ダクト接続モード
                // In connect mode, the length box is disabled and the length is computed as
                // DefaultHopperLength + L1 + L2. For example, with L1 = 100 and L2 = 150, the
                // stored Length is the default length plus 250. SelectedConnectPoints writes
                // Length again from the picked points.
                double pitch = DuctJoint.DefaultHopperLength;
                double len1 = this.comboBoxL1.ValueDouble;
                double l1 = pitch + len1;
                double l2 = this.comboBoxL2.ValueDouble + l1;
                string StyleDbL1Length = "Length";
                ductParam.set_String(StyleDbL1Length, l2.ToString());
            }

            // 平面から見た矩形形状の中心軸と円形形状の中心軸との位置関係
            if (!this.IsConnectMode())
            {
                // Plan alignment is written only outside connect mode. When the cylinder-to-cube
                // order is active, left and right are mirrored. For example, Left checked with the
                // reversed order stores the right-edge value.
                if (this.radioButtonArrangePlaneLeft.Checked)
                {
                    if (this.flatButtonCubeCylinder.Checked)
                    {
                        ductParam.set_String("揃え(平面)", "左端");
                    }
                    else
                    {
                        ductParam.set_String("揃え(平面)", "右端");
                    }
                }
                else if (this.radioButtonArrangePlaneRight.Checked)
                {
                    if (this.flatButtonCubeCylinder.Checked)
                    {
                        ductParam.set_String("揃え(平面)", "右端");
                    }
                    else
                    {
                        ductParam.set_String("揃え(平面)", "左端");
                    }
                }
                else
                {
                    ductParam.set_String("揃え(平面)", "中心");
                }

                // 目座標
                if (this.radioButtonArrangePlaneLeft.Checked || this.radioButtonArrangePlaneRight.Checked)
                {
                    // The stored plan offset is the negated box value: entering 30 stores -30.
                    // Center alignment always stores 0, whatever the box holds.
                    double yOffset = -this.comboBoxOffsetY.ValueDouble;
                    ductParam.set_Double("ズレ幅(平面)", yOffset);
                }
                else
                {
                    ductParam.set_Double("ズレ幅(平面)", 0);
                }
            }

            // 断面から見た矩形形状の中心軸と円形形状の中心軸との位置関係
            if (this.radioButtonArrangeSectionLower.Checked)
            {
                // Section alignment is written in both modes. Upper and lower are mirrored for the
                // reversed order, in the same way as the plan alignment.
                if (this.flatButtonCubeCylinder.Checked)
                {
                    ductParam.set_String("揃え(高さ)", "下端");
                }
                else
                {
                    ductParam.set_String("揃え(高さ)", "天端");
                }
            }
            else if (this.radioButtonArrangeSectionUpper.Checked)
            {
                if (this.flatButtonCubeCylinder.Checked)
                {
                    ductParam.set_String("揃え(高さ)", "天端");
                }
                else
                {
                    ductParam.set_String("揃え(高さ)", "下端");
                }
            }
            else
            {
                ductParam.set_String("揃え(高さ)", "中心");
            }

            // 目座標
            if (this.radioButtonArrangeSectionLower.Checked || this.radioButtonArrangeSectionUpper.Checked)
            {
                // The section offset is negated in the same way as the plan offset, and it is 0
                // for center alignment.
                double zOffset = -this.comboBoxOffsetZ.ValueDouble;
                ductParam.set_Double("ズレ幅(高さ)", zOffset);
            }
            else
            {
                ductParam.set_Double("ズレ幅(高さ)", 0);
            }

            // 16mm厚の板を使う
            ductParam.set_Boolean("T16", this.checkBoxT16.Checked);

            // The returned provider is newly created on each call and is filled from the current
            // control state only.
            return ductParam;
        }

        /// <summary>
        /// コントロールにデダクトを設定
        /// </summary>
        /// <param name="params">デダクト情報</param>
        public override void SetSpotPartsParameters(SettingsProvider @params)
        {
            // W1(矩形のW幅)
            string StyleDbWidthKey = "Duct_H";
            // Every read falls back to the box's current value. Missing keys therefore leave the
            // box as it was, and a partial provider updates only the fields it contains.
            this.comboBoxH1.ValueDouble = @params.GetDouble(StyleDbWidthKey, this.comboBoxH1.ValueDouble);

            // H1(矩形のH高さ)
            string StyleDbHeightKey = "Duct_W";
            this.comboBoxW1.ValueDouble = @params.GetDouble(StyleDbHeightKey, this.comboBoxW1.ValueDouble);

            // L1(矩形端部長さ)
            string StyleDbL1Key = "StraightLength1";
            this.comboBoxL1.ValueDouble = @params.GetDouble(StyleDbL1Key, this.comboBoxL1.ValueDouble);

            // D2(円の直径)
            string StyleDbDiameterKey = "Duct_Phi";
            this.comboBoxD2.ValueDouble = @params.GetDouble(StyleDbDiameterKey, this.comboBoxD2.ValueDouble);

            // L2(円端部長さ)
            string StyleDbL2Key = "StraightLength2";
            this.comboBoxL2.ValueDouble = @params.GetDouble(StyleDbL2Key, this.comboBoxL2.ValueDouble);

            // 全長
            string StyleDbLengthKey = "Length";
            // Length is restored even though, in connect mode, GetSpotPartsParameters writes a
            // computed value under this key.
            this.comboBoxLength.ValueDouble = @params.GetDouble(StyleDbLengthKey, this.comboBoxLength.ValueDouble);

            // 管仕様より指定した場合
            if (!this.Arg.IsEdit)
            {
                // 平面から見た矩形形状の中心軸と円形形状の中心軸との位置関係
                string StyleDbAlignY = "Center";
                // The fallback "Center" matches neither edge value, so a missing entry, the center
                // value, or any unrecognized text all select the Center button.
                StyleDbAlignY = @params.GetString("揃え(平面)", StyleDbAlignY);
                if (StyleDbAlignY == "左端")
                {
                    this.SetRadioButtonArrangePlane(ButtonArrangePlane.Left);
                }
                else if (StyleDbAlignY == "右端")
                {
                    this.SetRadioButtonArrangePlane(ButtonArrangePlane.Right);
                }
                else
                {
                    this.SetRadioButtonArrangePlane(ButtonArrangePlane.Center);
                }

                // 断面から見た矩形形状の中心軸と円形形状の中心軸との位置関係
                string StyleDbAlignZ = "Center";
                StyleDbAlignZ = @params.GetString("揃え(高さ)", StyleDbAlignZ);
                // The section alignment uses the same rule: only the exact bottom-edge and
                // top-edge values select Lower or Upper, and anything else selects Center.
                if (StyleDbAlignZ == "下端")
                {
                    this.SetRadioButtonArrangeSection(ButtonArrangeSection.Lower);
                }
                else if (StyleDbAlignZ == "天端")
                {
                    this.SetRadioButtonArrangeSection(ButtonArrangeSection.Upper);
                }
                else
                {
                    this.SetRadioButtonArrangeSection(ButtonArrangeSection.Center);
                }

                // OffsetY
                string StyleDbOffsetYKey = "ズレ幅(平面)";
                // The offsets are copied into the boxes exactly as stored, and the alignments are
                // restored without re-mirroring for the reversed order.
                this.comboBoxOffsetY.ValueDouble = @params.GetDouble(StyleDbOffsetYKey, this.comboBoxOffsetY.ValueDouble);

                // OffsetZ
                string StyleDbOffsetZKey = "ズレ幅(高さ)";
                this.comboBoxOffsetZ.ValueDouble = @params.GetDouble(StyleDbOffsetZKey, this.comboBoxOffsetZ.ValueDouble);
            }

            // 16mm厚の板を使う
            this.checkBoxT16.Checked = @params.GetBoolean("T16", this.checkBoxT16.Checked);

            // This runs after every value is restored, so the enabling, layout, images and preview
            // all reflect the loaded state. In edit mode it also forces center alignment and
            // clears both offset boxes.
            this.UpdateEnabled();
        }

        /// <summary>
        /// 作成部材を取得
        /// </summary>
        /// <returns>部材情報</returns>
        public override PartsItem GetPartsItem()
        {
            // The base class receives the work-area sizes in X, Y, Z order: W1, H1, then D2.
            var workAreaArgs = new System.Collections.Generic.List<double>();
            workAreaArgs.Add(this.comboBoxW1.ValueDouble); //X
            workAreaArgs.Add(this.comboBoxH1.ValueDouble); //Y
            workAreaArgs.Add(this.comboBoxD2.ValueDouble); //Z
            PartsItem pInfo = base.GetPartsItem(workAreaArgs.ToArray());

            return pInfo;
        }

        /// <summary>
        /// パラメータを読み込みます。
        /// </summary>
        /// <param name="prmKey">パラメータ取得のキー</param>
        public override void AcquireParameters(string prmKey)
        {
            // Keys are the caller's prefix plus a short suffix. For example, a prefix "P." reads
            // "P.W1". Each read falls back to the current box value.
            this.comboBoxW1.ValueDouble = Parameters.GetDouble(prmKey + "W1", this.comboBoxW1.ValueDouble);
            this.comboBoxH1.ValueDouble = Parameters.GetDouble(prmKey + "H1", this.comboBoxH1.ValueDouble);
            this.comboBoxL1.ValueDouble = Parameters.GetDouble(prmKey + "L1", this.comboBoxL1.ValueDouble);
            this.comboBoxD2.ValueDouble = Parameters.GetDouble(prmKey + "D2", this.comboBoxD2.ValueDouble);
            this.comboBoxL2.ValueDouble = Parameters.GetDouble(prmKey + "L2", this.comboBoxL2.ValueDouble);
            this.comboBoxLength.ValueDouble = Parameters.GetDouble(prmKey + "Length", this.comboBoxLength.ValueDouble);

            // 管仕様より指定した場合
            if (!this.Arg.IsEdit)
            {
                // 配置モード
                this.radioButtonPoint.Checked = Parameters.GetBoolean("Cmd.Parts.SpotParts.SetPoint", true);
                // The placement-mode key has no prefix, so it is shared with other parts controls.
                // Changing either radio button raises radioButtonEntity_CheckedChanged, which
                // resets the matrix and calls UpdateEnabled.
                this.radioButtonEntity.Checked = !this.radioButtonPoint.Checked;

                // 角丸逆モード
                this.flatButtonCylinderCube.Checked = Parameters.GetBoolean(prmKey + "Reverse", false);
                // Reverse is persisted as the state of the cylinder-to-cube button and defaults to
                // false, which gives the cube-to-cylinder order.
                this.flatButtonCubeCylinder.Checked = !this.flatButtonCylinderCube.Checked;

                // 平面整列のデフォルト値
                this.SetRadioButtonArrangePlane(Parameters.GetEnum(prmKey + "ArrangePlane", ButtonArrangePlane.Center));

                // 断面整列のデフォルト値
                this.SetRadioButtonArrangeSection(Parameters.GetEnum(prmKey + "ArrangeSection", ButtonArrangeSection.Center));

                // 平面目座標ずれ幅のデフォルト値
                this.comboBoxOffsetY.ValueDouble = Parameters.GetDouble(prmKey + "OffY", this.comboBoxOffsetY.ValueDouble);

                // 断面目座標ずれ幅のデフォルト値
                this.comboBoxOffsetZ.ValueDouble = Parameters.GetDouble(prmKey + "OffZ", this.comboBoxOffsetZ.ValueDouble);
            }

            // 16mm厚の板を使う
            this.checkBoxT16.Checked = Parameters.GetBoolean(prmKey + "T16", this.checkBoxT16.Checked);

            // This call is needed because restored order and alignment values change the layout,
            // enabling and preview.
            this.UpdateEnabled();
        }

        /// <summary>
        /// パラメータに制御値を保存する
        /// </summary>
        /// <param name="prmKey">キーのプレフィックス文字列</param>
        public override void UpdateParameters(string prmKey)
        {
            // 角幅(X)
            Parameters.set_Double(prmKey + "W1", this.comboBoxW1.ValueDouble);

            // 角高さ(Y)
            Parameters.set_Double(prmKey + "H1", this.comboBoxH1.ValueDouble);

            // 角端部長さ
            Parameters.set_Double(prmKey + "L1", this.comboBoxL1.ValueDouble);

            // 円直径
            Parameters.set_Double(prmKey + "D2", this.comboBoxD2.ValueDouble);

            // 円端部長さ
            Parameters.set_Double(prmKey + "L2", this.comboBoxL2.ValueDouble);

            // 全長
            Parameters.set_Double(prmKey + "Length", this.comboBoxLength.ValueDouble);

            // 管仕様より指定した場合
            if (!this.Arg.IsEdit)
            {
                // 配置モード
                Parameters.set_Boolean("Cmd.Parts.SpotParts.SetPoint", this.radioButtonPoint.Checked);

                // 角丸逆モード
                Parameters.set_Boolean(prmKey + "Reverse", this.flatButtonCylinderCube.Checked);

                // 平面整列
                ButtonArrangePlane arrange
                    = this.radioButtonArrangePlaneLeft.Checked
                    ? ButtonArrangePlane.Left
                    : this.radioButtonArrangePlaneRight.Checked
                    ? ButtonArrangePlane.Right
                    : ButtonArrangePlane.Center;
                // The enum comes from whichever edge button is checked, and is Center when neither
                // edge button is. AcquireParameters reads it back through
                // SetRadioButtonArrangePlane.
                Parameters.SetValue(prmKey + "ArrangePlane", arrange);

                // 断面整列
                ButtonArrangeSection section
                    = this.radioButtonArrangeSectionLower.Checked
                    ? ButtonArrangeSection.Lower
                    : this.radioButtonArrangeSectionUpper.Checked
                    ? ButtonArrangeSection.Upper
                    : ButtonArrangeSection.Center;
                // The section enum is built the same way as the plane enum, so the saved value
                // matches what AcquireParameters restores.
                Parameters.SetValue(prmKey + "ArrangeSection", section);

                // 平面目座標ずれ幅
                Parameters.set_Double(prmKey + "OffY", this.comboBoxOffsetY.ValueDouble);

                // 断面目座標ずれ幅
                Parameters.set_Double(prmKey + "OffZ", this.comboBoxOffsetZ.ValueDouble);
            }

            // 16mm厚の板を使う
            Parameters.set_Boolean(prmKey + "T16", this.checkBoxT16.Checked);
        }

        /// <summary>
        /// 編集可能か
        /// </summary>
        /// <returns>不正な入力項目名のリスト</returns>
        public override StringCollection IsValid()
        {
            // Returns the display names of the invalid inputs. An empty collection means every
            // checked field passed.
            var lists = new StringCollection();

            // W1, H1 and D2 must be strictly positive. L1 and L2 may be zero but not negative.
            if (string.IsNullOrEmpty(this.comboBoxW1.Text) || this.comboBoxW1.ValueDouble <= 0)
            {
                lists.Add("W1(幅)");
            }

            if (string.IsNullOrEmpty(this.comboBoxH1.Text) || this.comboBoxH1.ValueDouble <= 0)
            {
                lists.Add("H1(厚み)");
            }

            if (string.IsNullOrEmpty(this.comboBoxL1.Text) || this.comboBoxL1.ValueDouble < 0)
            {
                lists.Add("L1(端部長さ)");
            }

            if (string.IsNullOrEmpty(this.comboBoxD2.Text) || this.comboBoxD2.ValueDouble <= 0)
            {
                lists.Add("D2(直径)");
            }

            if (string.IsNullOrEmpty(this.comboBoxL2.Text) || this.comboBoxL2.ValueDouble < 0)
            {
                lists.Add("L2(端部長さ)");
            }

            // ダクト接続以外の場合LengthはL1+L2より大きいと配置可能
            if (!this.IsConnectMode())
            {
                // The length is checked only outside connect mode and must be strictly greater
                // than L1 + L2. For example, with L1 = 100 and L2 = 200, a length of 300 is
                // rejected and 301 is accepted.
                if (string.IsNullOrEmpty(this.comboBoxLength.Text) || this.comboBoxLength.ValueDouble <= 0 || (!this.IsConnectMode() && (this.comboBoxLength.ValueDouble <= (this.comboBoxL1.ValueDouble + this.comboBoxL2.ValueDouble))))
                {
                    lists.Add("L(長さ)");
                }
            }

            // 管仕様よりパラメータを指定した場合
            if (!this.Arg.IsEdit)
            {
                // Offsets are required only when an edge alignment is chosen, and the plan offset
                // only outside connect mode. Only emptiness is checked, so zero or negative values
                // pass.
                if (!this.IsConnectMode())
                {
                    if (this.radioButtonArrangePlaneLeft.Checked || this.radioButtonArrangePlaneRight.Checked)
                    {
                        if (string.IsNullOrEmpty(this.comboBoxOffsetY.Text))
                        {
                            lists.Add("Y(振り幅)");
                        }
                    }
                }

                if (this.radioButtonArrangeSectionLower.Checked || this.radioButtonArrangeSectionUpper.Checked)
                {
                    if (string.IsNullOrEmpty(this.comboBoxOffsetZ.Text))
                    {
                        lists.Add("Z(高さ)");
                    }
                }
            }

            return lists;
        }

        /// <summary>
        /// デダクトのボタンに使う画像のファイルを返します。
        /// </summary>
        /// <returns>デダクトのボタンに使う画像のファイルのパス</returns>
        public override string GetImagePath()
        {
            // The image key is built as the base path, then ".CylinderCube" when reversed, then
            // one ".Arrange.P?S?" suffix, then ".T16" when that box is checked. For example,
            // reversed with Left, Upper and T16 gives base + ".CylinderCube.Arrange.PLSU.T16".
            bool FlagBool = true;

            string imageName = base.GetImagePath();
            if (this.flatButtonCylinderCube.Checked)
            {
                imageName += ".CylinderCube";
            }

            // 平面整列、断面整列
            if (this.radioButtonArrangePlaneRight.Checked == FlagBool)
            {
                if (this.radioButtonArrangeSectionUpper.Checked == FlagBool)
                {
                    imageName += ".Arrange.PRSU";
                }
                else if (this.radioButtonArrangeSectionLower.Checked == FlagBool)
                {
                    imageName += ".Arrange.PRSL";
                }
                else
                {
                    imageName += ".Arrange.PRSC";
                }
            }
            else if (this.radioButtonArrangePlaneLeft.Checked == FlagBool)
            {
                if (this.radioButtonArrangeSectionUpper.Checked == FlagBool)
                {
                    imageName += ".Arrange.PLSU";
                }
                else if (this.radioButtonArrangeSectionLower.Checked == FlagBool)
                {
                    imageName += ".Arrange.PLSL";
                }
                else
                {
                    imageName += ".Arrange.PLSC";
                }
            }
            else
            {
                if (this.radioButtonArrangeSectionUpper.Checked == FlagBool)
                {
                    imageName += ".Arrange.PCSU";
                }
                else if (this.radioButtonArrangeSectionLower.Checked == FlagBool)
                {
                    imageName += ".Arrange.PCSL";
                }
                else
                {
                    imageName += ".Arrange.PCSC";
                }
            }

            if (this.checkBoxT16.Checked)
            {
                imageName += ".T16";
            }

            return imageName;
        }

        /// <summary>
        /// ダクト接続モードか
        /// </summary>
        /// <returns>ダクト接続モードの場合はtrue、それ以外はfalse</returns>
        public override bool IsConnectMode()
        {
            // Connect mode is defined solely by the entity radio button.
            return this.radioButtonEntity.Checked;
        }

        /// <summary>
        /// ダクトの接続モード時に指定された接続点すべてに接続時の回転（正規化Z軸回転）と初期位置を調整する
        /// </summary>
        /// <param name="points">指定した接続点</param>
        /// <param name="baseVector">ダクト中心線のベクトル</param>
        /// <param name="ductParam">ダクトのパラメータ</param>
        public override void SelectedConnectPoints(System.Collections.Generic.List<Point> points, Point baseVector, SettingsProvider ductParam)
        {
            // This method reads points[0] and points[1], so the list must hold at least two
            // points. Only those two are used.
            const bool PARRAY = true;

            // Ｙの軸方向のベクトルを算出
            Point YArray = baseVector;
            // The plan offset axis is baseVector turned 90 about Z.
            YArray.RotateZ(90);

            // 端点か否か
            bool Connected2 = ductParam.GetBoolean("Connected2", false);

            //
            // ダクトの端部位置にあわせる場合は（中心線の）振りと高さが 0 →　座標のみ合わせる
            // ダクトの端部位置にあわせない場合は（中心線の）振りと高さを指定したズレ幅にする
            //
            // Ｙオフセットの値を調整
            double OffY = (points[1] - points[0]).ComponentsOfVector(YArray);
            ductParam.set_Double("ズレ幅(平面)", OffY);

            // Ｌの値を調整
            double len = Math.Abs((points[1] - points[0]).ComponentsOfVector(baseVector));
            // The length is the absolute component along baseVector. When it is 0.001 or less, for
            // example when the points differ only sideways or vertically, DefaultHopperLength is
            // used instead.
            if (len <= 0.001)
            {
                len = DuctJoint.DefaultHopperLength;
            }

            ductParam.set_Double("Length", len);

            // 指定点接続時は下記の項目を不要
            ductParam.Remove("揃え(高さ)");
            // Both section entries are cleared first. The same-height branch writes both again,
            // while the other branch writes only the offset, so the alignment entry stays absent
            // there.
            ductParam.Remove("ズレ幅(高さ)");

            // 端点以外でＺの値が同じ場合は整列方法に合わせる
            if (!Connected2 && Calc.IsNearValue(points[1].Z, points[0].Z))
            {
                // When the two points share a Z value and the end is not the second connection,
                // the section is set from ZFlatDisable: center with offset 0 when the flag is
                // true, otherwise the chosen section alignment.
                if (ductParam.get_Boolean("ZFlatDisable"))
                {
                    ductParam.set_String("揃え(高さ)", "中心");
                    ductParam.set_Double("ズレ幅(高さ)", 0);
                }
                else
                {
                    // 端部整列（下端＆天端選択時の端部を指定点に合わせる）
                    if (this.radioButtonArrangeSectionLower.Checked == PARRAY)
                    {
                        // Unlike GetSpotPartsParameters, these values are not mirrored for the
                        // reversed order. In connect mode, UpdateEnabled keeps the
                        // cube-to-cylinder order in any case.
                        ductParam.set_String("揃え(高さ)", "下端");
                    }
                    else if (this.radioButtonArrangeSectionUpper.Checked == PARRAY)
                    {
                        ductParam.set_String("揃え(高さ)", "天端");
                    }
                    else
                    {
                        ductParam.set_String("揃え(高さ)", "中心");
                    }

                    if (!this.radioButtonArrangeSectionLower.Checked && !this.radioButtonArrangeSectionUpper.Checked)
                    {
                        ductParam.set_Double("ズレ幅(高さ)", 0);
                    }
                    else
                    {
                        // The box value is used here without negation.
                        ductParam.set_Double("ズレ幅(高さ)", this.comboBoxOffsetZ.ValueDouble);
                    }
                }
            }
            else
            {
                // Otherwise the section offset is the raw Z difference. For example, points at Z
                // 1000 and 1250 give an offset of 250.
                double offsetZ = points[1].Z - points[0].Z;
                ductParam.set_Double("ズレ幅(高さ)", offsetZ);
            }
        }

        /// <summary>
        /// ダクトデータを接続部材に合わせて変更する
        /// </summary>
        /// <param name="item">接続された部材（アイテムがなかった場合はnullになる）</param>
        /// <param name="no">接続された部材の番号、0はRectSize1、1はRectSize2</param>
        /// <param name="baseVector">配置ベクトル</param>
        /// <param name="normal">法線ベクトル</param>
        /// <param name="ductParam">ダクトデータ</param>
        /// <returns>ダクトデータが変更された場合はtrue、そうでなければfalse</returns>
        public override bool SelectedEntity(ChainedItem item, int no, Point baseVector, Point normal, SettingsProvider ductParam)
        {
            // 再描画フラグ初期化
            this.HopperTypeChanged = false;

            // false:丸→角 true:角→丸
            this.RectCircleHopper = true;

            // 「順序」パラメータを取得
            bool bRadioPos = ductParam.GetBoolean("Reverse", false);

            // With no picked part, the free end is filled from the boxes according to Reverse. Not
            // reversed, the diameter comes from D2 as a number. Reversed, Duct_H and Duct_W come
            // from the H1 and W1 box text.
            if (item == null)
            {
                if (!bRadioPos)
                {
                    // U1 Phi
                    ductParam.set_Double("Duct_Phi", this.comboBoxD2.ValueDouble);
                }
                else
                {
                    // L1 H
                    ductParam.set_String("Duct_H", this.comboBoxH1.Text);

                    // T1 W
                    ductParam.set_String("Duct_W", this.comboBoxW1.Text);
                }

                ductParam.set_Boolean("Connected2", false);
            }
            else
            {
                // For a round or spiral part, Value1 becomes the diameter, and connecting at index
                // 0 also forces Reverse to true. For a rectangular part, the size nearest the
                // normal supplies W (Value1) and H (Value2). Any other category leaves the sizes
                // unchanged.
                if (item.Size.IsCircleDuctCategory() || item.Size.IsSpiralDuctCategory())
                {
                    // U1 Phi
                    ductParam.set_Double("Duct_Phi", item.Size.Value1);

                    if (no == 0)
                    {// Connected1
                        ductParam.set_Boolean("Reverse", true);
                    }
                }
                else if (item.Size.IsRectDuctCategory())
                {
                    Size size = item.GetNearRectDuctSize(normal);

                    // T1 W
                    ductParam.set_Double("Duct_W", size.Value1);

                    // L1 H
                    ductParam.set_Double("Duct_H", size.Value2);
                }

                // Connected2 is true only for index 1. SelectedConnectPoints reads this flag to
                // choose how to set the section alignment.
                if (no == 1)
                {// Connected2
                    ductParam.set_Boolean("Connected2", true);
                }
                else
                {
                    ductParam.set_Boolean("Connected2", false);
                }
            }

            // Returns true on every path, including when no part was picked.
            return true;
        }

        /// <summary>
        /// Enterキー押下時のフォーカス移動を登録する
        /// </summary>
        /// <param name="list">フォーカス移動リスト</param>
        public virtual void MoveFocusByEnterKey(MoveFocusByEnterKeyGroupList list)
        {
            // The Enter-key order follows the on-screen order of the two group boxes, which
            // SetChangeArrange swaps. The cube fields come first for the cube-to-cylinder order.
            if (this.flatButtonCubeCylinder.Checked)
            {
                list.Add(this.comboBoxW1, 0);
                list.Add(this.comboBoxH1, 0);
                list.Add(this.comboBoxL1, 0);
                list.Add(this.comboBoxD2, 0);
                list.Add(this.comboBoxL2, 0);
            }
            else
            {
                list.Add(this.comboBoxD2, 0);
                list.Add(this.comboBoxL2, 0);
                list.Add(this.comboBoxW1, 0);
                list.Add(this.comboBoxH1, 0);
                list.Add(this.comboBoxL1, 0);
            }

            // The length and both offsets are always added last, in group 0, whatever the order.
            list.Add(this.comboBoxLength, 0);
            list.Add(this.comboBoxOffsetY, 0);
            list.Add(this.comboBoxOffsetZ, 0);
        }
        #endregion

        #region private method
        /// <summary>
        /// Returns the inverse of RectCircleHopper only when HopperTypeChanged is true, and false
        /// otherwise. With the values GetSpotPartsParameters and SelectedEntity set, it returns
        /// false.
        /// </summary>
        private bool IsTypeRect()
        {
            if (this.HopperTypeChanged)
            {
                return !this.RectCircleHopper;
            }
            else
            {// 未選択もしくは矩形からの変更以外
                return false;
            }
        }
        #endregion

        /// <summary>
        /// コントロールの状態を更新します。
        /// </summary>
        private void UpdateEnabled()
        {
            // The layout and images are refreshed first, from the current flat-button state,
            // before the mode blocks below may force that state.
            this.SetChangeArrange();

            // An offset box is editable only when the matching alignment is an edge rather than
            // center.
            this.comboBoxOffsetY.Enabled = !this.radioButtonArrangePlaneCenter.Checked;
            this.comboBoxOffsetZ.Enabled = !this.radioButtonArrangeSectionCenter.Checked;

            if (this.IsConnectMode())
            {
                // 接続モード時は角→丸を選択不可
                this.flatButtonCubeCylinder.Checked = true;
                // In connect mode the order is forced to cube-to-cylinder and locked, and the
                // length box and plan panel are disabled.
                this.flatButtonCylinderCube.Checked = false;
                this.flatButtonCubeCylinder.Enabled = false;
                this.flatButtonCylinderCube.Enabled = false;

                this.comboBoxLength.Enabled = false;

                // 整列方法は中心で固定にする
                this.panelArrangePlane.Enabled = false;
            }
            else
            {
                // 全長,整列方法は入力
                this.flatButtonCubeCylinder.Enabled = true;
                // Leaving connect mode re-enables these controls. The edit-mode block below can
                // disable the plan panel again.
                this.flatButtonCylinderCube.Enabled = true;
                this.comboBoxLength.Enabled = true;
                this.panelArrangePlane.Enabled = true;
            }

            if (this.Arg.IsEdit)
            {
                // The edit block runs after the connect block, so its settings override it. The
                // order is forced, and both alignments are set to center.
                this.flatButtonCubeCylinder.Checked = true;
                this.flatButtonCylinderCube.Checked = false;
                this.panelReverse.Enabled = false;

                // 管仕様で指定は中心で固定
                this.radioButtonArrangePlaneCenter.Checked = true;
                // Checking a center button that was not already checked raises
                // radioButtonArrange_CheckedChanged, which re-enters UpdateEnabled. In that nested
                // call these buttons are already checked, so setting them raises no event and the
                // recursion stops.
                this.radioButtonArrangeSectionCenter.Checked = true;

                // 管仕様で指定はズレ幅なし
                this.comboBoxOffsetY.Text = string.Empty;
                // Clearing the offsets means GetSpotPartsParameters still writes 0, because the
                // alignments are center.
                this.comboBoxOffsetZ.Text = string.Empty;

                // 全長,整列方法は非適用
                this.panelArrangePlane.Enabled = false;
                // Both alignment panels are locked in edit mode, and that holds even outside
                // connect mode.
                this.panelArrangeSection.Enabled = false;
            }

            // プレビュー更新
            this.raise_ImageChanged(this, null);
        }

        /// <summary>
        /// 整列のイメージ設定
        /// </summary>
        private void SetChangeArrange()
        {
            // ボタンの画像
            string EntityKey = "Cmd.Parts." + this.Name + ".";
            // The reversed order places the cylinder box above the cube box. The swap runs only
            // when the boxes are in the other order, so repeated calls leave the layout unchanged.
            if (this.flatButtonCylinderCube.Checked)
            {
                // 四角→丸の位置に変更する
                System.Drawing.Point CubeLocation = this.groupBoxCylinder.Location;
                System.Drawing.Point CylinderLocation = this.groupBoxCube.Location;
                // Here CubeLocation holds the cylinder box position and CylinderLocation holds the
                // cube box position.
                if (CubeLocation.Y > CylinderLocation.Y)
                {
                    // The vertical gap between the boxes is kept. For example, with the cube at Y
                    // = 100, the cylinder at Y = 190 and a cube height of 80, the margin is 10.
                    // The cylinder moves to 100, and the cube moves to 100 + cylinder height + 10.
                    int Margin = this.groupBoxCylinder.Location.Y - (this.groupBoxCube.Location.Y + this.groupBoxCube.Size.Height);

                    // 円部分に四角部分の位置を合わせる
                    this.groupBoxCylinder.Location = this.groupBoxCube.Location;

                    // 四角部分を円部分の位置に合わせる
                    this.groupBoxCube.Location = new System.Drawing.Point(this.groupBoxCube.Location.X, this.groupBoxCylinder.Size.Height + this.groupBoxCylinder.Location.Y + Margin);

                    // タブキーでの順番を逆にする
                    int tabIndex = this.groupBoxCylinder.TabIndex;
                    // TabIndex values are swapped so that Tab order follows the new visual order.
                    this.groupBoxCylinder.TabIndex = this.groupBoxCube.TabIndex;
                    this.groupBoxCube.TabIndex = tabIndex;
                }

                // The reversed order takes its radio images from a separate key set with a
                // "CylinderCube." infix.
                EntityKey = EntityKey + "CylinderCube" + ".";
            }
            else
            {
                // This branch restores the cube box above the cylinder box with the same
                // gap-preserving swap, and runs only when the cube box is currently below.
                if (this.groupBoxCube.Location.Y > this.groupBoxCylinder.Location.Y)
                {
                    int Margin = this.groupBoxCube.Location.Y - (this.groupBoxCylinder.Location.Y + this.groupBoxCylinder.Size.Height);

                    // 四角部分に丸部分の位置を合わせる
                    this.groupBoxCube.Location = this.groupBoxCylinder.Location;

                    // 丸部分を四角部分の位置に合わせる
                    this.groupBoxCylinder.Location = new System.Drawing.Point(this.groupBoxCylinder.Location.X, this.groupBoxCube.Size.Height + this.groupBoxCube.Location.Y + Margin);

                    // タブキーでの順番を逆にする
                    int tabIndex = this.groupBoxCylinder.TabIndex;
                    this.groupBoxCylinder.TabIndex = this.groupBoxCube.TabIndex;
                    this.groupBoxCube.TabIndex = tabIndex;
                }
            }

            // These assignments run on every call, so they override the images set in
            // OnInitializeCtrl.
            this.radioButtonArrangePlaneCenter.Image = SmallImages[EntityKey + "ArrangePlaneCenter"];
            this.radioButtonArrangePlaneLeft.Image = SmallImages[EntityKey + "ArrangePlaneLeft"];
            this.radioButtonArrangePlaneRight.Image = SmallImages[EntityKey + "ArrangePlaneRight"];
            this.radioButtonArrangeSectionCenter.Image = SmallImages[EntityKey + "ArrangeSectionCenter"];
            this.radioButtonArrangeSectionUpper.Image = SmallImages[EntityKey + "ArrangeSectionUpper"];
            this.radioButtonArrangeSectionLower.Image = SmallImages[EntityKey + "ArrangeSectionLower"];
        }

        /// <summary>
        /// 平面整列のラジオボタンを設定する
        /// </summary>
        /// <param name="selectButton">ボタンの種別</param>
        private void SetRadioButtonArrangePlane(ButtonArrangePlane selectButton)
        {
            // Any value other than Left or Right selects Center. Checking one radio button
            // unchecks the others in its panel, and the resulting CheckedChanged events call
            // UpdateEnabled.
            if (selectButton == ButtonArrangePlane.Left)
            {
                this.radioButtonArrangePlaneLeft.Checked = true;
            }
            else if (selectButton == ButtonArrangePlane.Right)
            {
                this.radioButtonArrangePlaneRight.Checked = true;
            }
            else
            {
                this.radioButtonArrangePlaneCenter.Checked = true;
            }
        }

        /// <summary>
        /// 断面整列のラジオボタンを設定する
        /// </summary>
        /// <param name="selectButton">ボタンの種別</param>
        private void SetRadioButtonArrangeSection(ButtonArrangeSection selectButton)
        {
            // Any value other than Lower or Upper selects Center, in the same way as the plane
            // selection.
            if (selectButton == ButtonArrangeSection.Lower)
            {
                this.radioButtonArrangeSectionLower.Checked = true;
            }
            else if (selectButton == ButtonArrangeSection.Upper)
            {
                this.radioButtonArrangeSectionUpper.Checked = true;
            }
            else
            {
                this.radioButtonArrangeSectionCenter.Checked = true;
            }
        }

        /// <summary>
        /// 配置方法変更イベント処理
        /// </summary>
        private void radioButtonEntity_CheckedChanged(object sender, EventArgs e)
        {
            // This handler is wired to both the point and the entity radio buttons, so one mode
            // switch runs it twice: once for the button that is unchecked and once for the one
            // that is checked.
            this.ResetMatrix();
            this.UpdateEnabled();
        }

        /// <summary>
        /// 現場合わせ時の整列が変更された時のイベント処理
        /// </summary>
        private void radioButtonArrange_CheckedChanged(object sender, EventArgs e)
        {
            // This handler is wired to all six alignment radio buttons, so changing a selection
            // runs UpdateEnabled for both the old and the new button.
            this.UpdateEnabled();
        }

        // 四角→丸にする
        private void flatButtonCubeCylinder_Click(object sender, EventArgs e)
        {
            // The two flat buttons are not grouped, so each click handler sets both explicitly to
            // keep exactly one checked before refreshing.
            this.flatButtonCubeCylinder.Checked = true;
            this.flatButtonCylinderCube.Checked = false;
            this.UpdateEnabled();
        }

        // 丸→四角にする
        private void flatButtonCylinderCube_Click(object sender, EventArgs e)
        {
            // Reversing the order makes UpdateEnabled swap the group boxes and images. In connect
            // or edit mode, UpdateEnabled forces the order back to cube-to-cylinder.
            this.flatButtonCubeCylinder.Checked = false;
            this.flatButtonCylinderCube.Checked = true;
            this.UpdateEnabled();
        }

        // 16mm厚の板を使う
        private void CheckBoxT16_CheckedChanged(object sender, EventArgs e)
        {
            // Only the preview is refreshed, because the T16 state affects just the ".T16" suffix
            // appended in GetImagePath and no enabling or layout.
            this.raise_ImageChanged(null, null);
        }
    }
}
