/*
 * Edits the dimensions of a duct bump hopper part: W1/H1, W2/H2, L1, L2 (bulge) and L3 (short
 * pipe), plus one-side or both-side layout, right or left alignment and a T16 option. Values are
 * loaded from the parameter file by AcquireParameters or from an existing part by
 * SetSpotPartsParameters, and written back by UpdateParameters and GetSpotPartsParameters. W2 and
 * L2 are kept linked: editing W1 or L2 recomputes W2, and editing W2 recomputes L2. The aVailable
 * flag starts false and is first set true at the end of AcquireParameters, so this linking stays
 * off until defaults are loaded. Most state changes end in UpdateEnabled, which refreshes the
 * preview.
 */
using System;

using ValleLia.Forms;
using ValleLia.Forms.Controls;
using ValleLia.Tools;
using static ValleLia.Application;
using ValleLia.Databases;

namespace ValleLia.Commands.Parts
{
    /// <summary>
    /// ダクトのバンプホッパパーツのコントロール
    /// </summary>
	public partial class DuctCtrlBumpHopper : SpotPartsControl, IMoveFocusByEnterKey
	{
        #region フィールド

        /// <summary>
        /// 寸法の連動処理が有効かどうか
        /// </summary>
        private bool aVailable;

        #endregion

        #region コンストラクタ

        /// <summary>
        /// 既定のコンストラクタ
        /// </summary>
        public DuctCtrlBumpHopper()
        {
            // Stays false unless both setup steps finish, so the finally block can tell a failed
            // construction from a good one.
            bool success = false;

            try
            {
                InitializeComponent();

                DpiHelper.SetupDefaultFont(this);

                success = true;
            }
            finally
            {
                // If InitializeComponent or the font setup throws, the partly built control is
                // disposed here while the exception still propagates to the caller.
                if (!success)
                    base.Dispose(true);
            }
        }

        #endregion

        #region パブリック メソッド

        /// <summary>
        /// コントロールの初期化処理
        /// </summary>
        public override void OnInitializeCtrl()
        {
            // Any exception is swallowed, so a failure part way through leaves the later lists
            // unfilled and the edit-mode lock below not applied.
            try
            {
                SetComboBoxItem(comboBoxW1, "Duct.Width");
                SetComboBoxItem(comboBoxH1, "Duct.Height");
                SetComboBoxItem(comboBoxW2, "Duct.Width", 700.0);
                SetComboBoxItem(comboBoxH2, "Duct.Height");
                SetComboBoxItem(comboBoxLength, "BumpHopper.Length1");
                SetComboBoxItem(comboBoxLength2, "BumpHopper.Length2");
                SetComboBoxItem(comboBoxLength3, "BumpHopper.Length3");

                // When editing an existing part, alignment is fixed to right and its buttons are
                // disabled; UpdateEnabled enforces the same rule again later.
                if(Arg.IsEdit)
                {
                    panelArrange.Enabled = false;
                    flatButtonR.Checked = true;
                    flatButtonL.Checked = false;
                }
            }
            catch(Exception)
            {
            }
        }

        /// <summary>
        /// スポットパーツのパラメータを取得する
        /// </summary>
        /// <returns>同上</returns>
        public override SettingsProvider GetSpotPartsParameters()
        {
            // Key names here must match those read back in SetSpotPartsParameters; combo text is
            // stored as-is, not as parsed numbers.
            SettingsProvider settings = new SettingsProvider();
            const string prmW1 = "Duct_W1";
            settings.set_String(prmW1, comboBoxW1.Text);

            const string prmH1 = "Duct_H1";
            settings.set_String(prmH1, comboBoxH1.Text);

            const string prmW2 = "Duct_W2";
            settings.set_String(prmW2, comboBoxW2.Text);

            const string prmH2 = "Duct_H2";
            settings.set_String(prmH2, comboBoxH2.Text);

            const string prmLength = "Length";
            settings.set_String(prmLength, comboBoxLength.Text);

            const string prmLength2 = "Tumor";
            settings.set_String(prmLength2, comboBoxLength2.Text);

            const string prmLength3 = "ShortPipeLength";
            settings.set_String(prmLength3, comboBoxLength3.Text);

            const string prmBumpHopperType = "BumpHopperType";
            // Stored as the text form of the one-side flag, so both-side layout is saved as the
            // false value and read back with GetBoolean.
            settings.set_String(prmBumpHopperType, flatButtonOneSide.Checked.ToString());

            // The alignment entry is written only for a new part; SetSpotPartsParameters does not
            // read it back.
            if(!Arg.IsEdit)
            {
                if(flatButtonR.Checked)
                    settings.set_String("揃え(平面)", "右端");
                else
                    settings.set_String("揃え(平面)", "左端");
            }

            const string prmT16 = "T16";
            settings.set_Boolean(prmT16, checkBoxT16.Checked);

            return settings;
        }

        /// <summary>
        /// スポットパーツのパラメータを設定する
        /// </summary>
        /// <param name="params">パラメータ</param>
        public override void SetSpotPartsParameters(SettingsProvider @params)
        {
            // Linking is suspended while values are loaded, so setting W2 or L2 does not recompute
            // the other from half-loaded values; the previous flag is restored rather than forced
            // true, so linking stays off if AcquireParameters has not run yet.
            bool available_orig = aVailable;
            aVailable = false;
            const string prmH1 = "Duct_H1";
            // Each GetDouble falls back to the control's current value, so a missing key leaves
            // that field unchanged.
            comboBoxH1.ValueDouble = @params.GetDouble(prmH1, comboBoxH1.ValueDouble);

            const string prmW1 = "Duct_W1";
            comboBoxW1.ValueDouble = @params.GetDouble(prmW1, comboBoxW1.ValueDouble);

            const string prmH2 = "Duct_H2";
            comboBoxH2.ValueDouble = @params.GetDouble(prmH2, comboBoxH2.ValueDouble);

            const string prmW2 = "Duct_W2";
            comboBoxW2.ValueDouble = @params.GetDouble(prmW2, comboBoxW2.ValueDouble);

            const string prmLength = "Length";
            comboBoxLength.ValueDouble = @params.GetDouble(prmLength, comboBoxLength.ValueDouble);

            const string prmLength2 = "Tumor";
            comboBoxLength2.ValueDouble = @params.GetDouble(prmLength2, comboBoxLength2.ValueDouble);

            const string prmLength3 = "ShortPipeLength";
            comboBoxLength3.ValueDouble = @params.GetDouble(prmLength3, comboBoxLength3.ValueDouble);

            const string prmBumpHopperType = "BumpHopperType";
            flatButtonOneSide.Checked = @params.GetBoolean(prmBumpHopperType, flatButtonOneSide.Checked);
            // The two layout buttons are kept mutually exclusive by deriving Both from OneSide.
            flatButtonBoth.Checked = !flatButtonOneSide.Checked;

            const string prmT16 = "T16";
            checkBoxT16.Checked = @params.GetBoolean(prmT16, checkBoxT16.Checked);

            aVailable = available_orig;

            // Reapplies the edit-mode alignment lock and the panel's enabled state to match the
            // loaded layout, then refreshes the preview.
            UpdateEnabled();
        }

        /// <summary>
        /// コントロールの部品情報を取得する
        /// </summary>
        /// <returns>コントロールの部品情報</returns>
        public override PartsItem GetPartsItem()
        {
            // Only W1 and H1 are passed to build the parts item; the other dimensions do not take
            // part in it.
            var parameter = new System.Collections.Generic.List<double>();
            parameter.Add(comboBoxW1.ValueDouble);
            parameter.Add(comboBoxH1.ValueDouble);
            return GetPartsItem(parameter.ToArray());
        }

        /// <summary>
        /// パラメータファイルからコントロールのデフォルト値を取得する
        /// </summary>
        /// <param name="prmKey">取得するデータの名前</param>
        public override void AcquireParameters(string prmKey)
        {
            // Keys are prmKey followed by a fixed suffix, the same suffixes UpdateParameters
            // writes, so the two must stay in step.
            const string prmSel = "SelSide";
            flatButtonOneSide.Checked = Parameters.GetBoolean(prmKey + prmSel, flatButtonOneSide.Checked);
            flatButtonBoth.Checked = !flatButtonOneSide.Checked;

            if(!Arg.IsEdit)
            {
                const string prmSelR = "SelR";
                flatButtonR.Checked = Parameters.GetBoolean(prmKey + prmSelR, flatButtonR.Checked);
                flatButtonL.Checked = !flatButtonR.Checked;
            }

            // Alignment only applies to a one-side bulge, so its panel is disabled for both-side
            // layout.
            panelArrange.Enabled = flatButtonOneSide.Checked;

            const string prmW1 = "W1";
            comboBoxW1.ValueDouble = Parameters.GetDouble(prmKey + prmW1, comboBoxW1.ValueDouble);

            const string prmH1 = "H1";
            comboBoxH1.ValueDouble = Parameters.GetDouble(prmKey + prmH1, comboBoxH1.ValueDouble);

            const string prmW2 = "W2";
            comboBoxW2.ValueDouble = Parameters.GetDouble(prmKey + prmW2, comboBoxW2.ValueDouble);

            const string prmH2 = "H2";
            comboBoxH2.ValueDouble = Parameters.GetDouble(prmKey + prmH2, comboBoxH2.ValueDouble);

            const string prmLength = "Length";
            comboBoxLength.ValueDouble = Parameters.GetDouble(prmKey + prmLength, comboBoxLength.ValueDouble);

            const string prmLength2 = "Tumor";
            comboBoxLength2.ValueDouble = Parameters.GetDouble(prmKey + prmLength2, comboBoxLength2.ValueDouble);

            const string prmLength3 = "ShortPipeLength";
            comboBoxLength3.ValueDouble = Parameters.GetDouble(prmKey + prmLength3, comboBoxLength3.ValueDouble);

            const string prmT16 = "T16";
            checkBoxT16.Checked = Parameters.GetBoolean(prmKey + prmT16, checkBoxT16.Checked);

            // Linking is switched on only after every field has been loaded, so loading itself
            // triggers no W2/L2 recalculation.
            aVailable = true;

            // A zero L2 is derived from W1 and W2 first; e.g. W1 = 500, W2 = 700, both-side gives
            // L2 = (700 − 500) × 0.5 = 100.
            if(comboBoxLength2.ValueDouble == 0.0)
                SetL2();
            // A zero W2 is then derived from W1 and L2; if both were zero, SetL2 has already set
            // one-side L2 to −W1, so W2 comes back as W1 + (−W1) = 0.
            if(comboBoxW2.ValueDouble == 0.0)
                SetW2();

            UpdateEnabled();
        }

        /// <summary>
        /// パラメータファイルにコントロールの値を保存する
        /// </summary>
        /// <param name="prmKey">保存する際の名前</param>
        public override void UpdateParameters(string prmKey)
        {
            // The layout flag is saved in every mode, while the alignment flag below is saved only
            // for a new part, so editing never overwrites the stored alignment.
            const string prmSel = "SelSide";
            Parameters.set_Boolean(prmKey + prmSel, flatButtonOneSide.Checked);

            if(!Arg.IsEdit)
            {
                const string prmSelR = "SelR";
                Parameters.set_Boolean(prmKey + prmSelR, flatButtonR.Checked);
            }

            const string prmW1 = "W1";
            Parameters.set_Double(prmKey + prmW1, comboBoxW1.ValueDouble);

            const string prmH1 = "H1";
            Parameters.set_Double(prmKey + prmH1, comboBoxH1.ValueDouble);

            const string prmW2 = "W2";
            Parameters.set_Double(prmKey + prmW2, comboBoxW2.ValueDouble);

            const string prmH2 = "H2";
            Parameters.set_Double(prmKey + prmH2, comboBoxH2.ValueDouble);

            const string prmLength = "Length";
            Parameters.set_Double(prmKey + prmLength, comboBoxLength.ValueDouble);

            const string prmLength2 = "Tumor";
            Parameters.set_Double(prmKey + prmLength2, comboBoxLength2.ValueDouble);

            const string prmLength3 = "ShortPipeLength";
            Parameters.set_Double(prmKey + prmLength3, comboBoxLength3.ValueDouble);

            const string prmT16 = "T16";
            Parameters.set_Boolean(prmKey + prmT16, checkBoxT16.Checked);
        }

        /// <summary>
        /// コントロールの値が正しいかチェックする
        /// </summary>
        /// <returns>エラーリスト</returns>
        public override StringCollection IsValid()
        {
            // Collects the label of each bad field; an empty collection means every field passed.
            var col = new StringCollection();

            // W1, H1, W2, H2 and L1 must be strictly positive, and an empty text fails even if
            // ValueDouble would read as valid.
            if(string.IsNullOrEmpty(comboBoxW1.Text) || comboBoxW1.ValueDouble <= 0.0)
                col.Add("W1(幅)");
            if(string.IsNullOrEmpty(comboBoxH1.Text) || comboBoxH1.ValueDouble <= 0.0)
                col.Add("H1(厚み)");
            if(string.IsNullOrEmpty(comboBoxW2.Text) || comboBoxW2.ValueDouble <= 0.0)
                col.Add("W2(幅)");
            if(string.IsNullOrEmpty(comboBoxH2.Text) || comboBoxH2.ValueDouble <= 0.0)
                col.Add("H2(厚み)");
            if(string.IsNullOrEmpty(comboBoxLength.Text) || comboBoxLength.ValueDouble <= 0.0)
                col.Add("L1(長さ)");
            // L2 and L3 may be zero but not negative; L2 turns negative when W2 is smaller than
            // W1, e.g. one-side W1 = 500, W2 = 400 gives L2 = −100.
            if(string.IsNullOrEmpty(comboBoxLength2.Text) || comboBoxLength2.ValueDouble < 0.0)
                col.Add("L2(膨らみ)");
            if(string.IsNullOrEmpty(comboBoxLength3.Text) || comboBoxLength3.ValueDouble < 0.0)
                col.Add("L3(短管長さ)");

            return col;
        }

        /// <summary>
        /// 形状のイメージパスを取得する
        /// </summary>
        /// <returns>同上</returns>
        public override string GetImagePath()
        {
            // Suffixes are appended in fixed order: layout or alignment first, then the thickness
            // option, e.g. base + ".R.T16".
            string imageName = base.GetImagePath();

            // Both-side layout ignores the alignment buttons, since the alignment panel is
            // disabled then.
            if(flatButtonBoth.Checked)
                imageName += ".Both";
            else if(flatButtonR.Checked)
                imageName += ".R";
            else
                imageName += ".L";

            if(checkBoxT16.Checked)
                imageName += ".T16";

            return imageName;
        }

        /// <summary>
        /// ENTERキーでフォーカスを移動するさせる物の登録
        /// </summary>
        /// <param name="list">ENTERキーでフォーカスを移動するさせる物のリスト</param>
        public virtual void MoveFocusByEnterKey(MoveFocusByEnterKeyGroupList list)
        {
            // Enter moves focus through the dimension fields in this order, all in group 0; the
            // buttons and check box are not included.
            list.Add(comboBoxW1, 0);
            list.Add(comboBoxH1, 0);
            list.Add(comboBoxW2, 0);
            list.Add(comboBoxH2, 0);
            list.Add(comboBoxLength, 0);
            list.Add(comboBoxLength2, 0);
            list.Add(comboBoxLength3, 0);
        }

        /// <summary>
        /// 平面図の場合、左右反転の必要あり
        /// </summary>
        /// <returns>同上</returns>
        public override bool IsReverseLeftSide()
        {
            // Returns true for right alignment, so UpdateEnabled's edit-mode lock to right makes
            // this true whenever an existing part is edited.
            return flatButtonR.Checked;
        }

        #endregion


        #region プライベート メソッド

        /// <summary>
        /// W2の値をセットする
        /// </summary>
        private void SetW2()
        {
            // In both-side layout the bulge L2 is added on each side, so it counts twice; e.g. W1
            // = 500, L2 = 100 gives W2 = 700 for both sides and 600 for one side.
            double l2 = comboBoxLength2.ValueDouble;

            if(flatButtonBoth.Checked)
                l2 *= 2.0;

            double w1 = comboBoxW1.ValueDouble;

            comboBoxW2.ValueDouble = w1 + l2;
        }

        /// <summary>
        /// L2の値をセットする
        /// </summary>
        private void SetL2()
        {
            // Inverse of SetW2: one side gives L2 = W2 − W1, both sides halve that difference; no
            // check is made against a negative result.
            double w2 = comboBoxW2.ValueDouble;
            double w1 = comboBoxW1.ValueDouble;

            if(flatButtonBoth.Checked)
                comboBoxLength2.ValueDouble = (w2 - w1) * 0.5;
            else
                comboBoxLength2.ValueDouble = w2 - w1;
        }

        /// <summary>
        /// コントロールの値を更新する
        /// </summary>
        private void UpdateEnabled()
        {
            // Edit mode always forces right alignment, whatever was loaded or clicked.
            if(Arg.IsEdit)
            {
                flatButtonR.Checked = true;
                flatButtonL.Checked = false;
            }

            // The alignment panel is enabled only in one-side layout, overriding the disable done
            // in OnInitializeCtrl when editing with one-side layout.
            panelArrange.Enabled = flatButtonOneSide.Checked;

            // プレビューを更新する
            raise_ImageChanged(this, null);
        }

        /// <summary>
        /// コントロールで値が変更されると縦寸法の連動
        /// </summary>
        /// <param name="sender">イベントを発生させたオブジェクト</param>
        /// <param name="e">イベントを発生させたデータ</param>
        private void comboBoxW2_TextChanged(object sender, EventArgs e)
        {
            // Clearing the flag during SetL2 keeps the L2 handlers from recomputing W2 in turn,
            // which would otherwise bounce between the two fields.
            if(aVailable)
            {
                bool available_orig = aVailable;
                aVailable = false;
                SetL2();
                aVailable = available_orig;
            }
        }

        /// <summary>
        /// コントロールで値が変更されると縦寸法の連動
        /// </summary>
        /// <param name="sender">イベントを発生させたオブジェクト</param>
        /// <param name="e">イベントを発生させたデータ</param>
        private void comboBoxW2_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Same guarded recalculation as the W2 text handler, for picks from the drop-down
            // list.
            if(aVailable)
            {
                bool available_orig = aVailable;
                aVailable = false;
                SetL2();
                aVailable = available_orig;
            }
        }

        /// <summary>
        /// コントロールで値が変更されると縦寸法の連動
        /// </summary>
        /// <param name="sender">イベントを発生させたオブジェクト</param>
        /// <param name="e">イベントを発生させたデータ</param>
        private void comboBoxLength2_TextChanged(object sender, EventArgs e)
        {
            // Editing L2 recomputes W2 from W1 and the new L2, with linking suspended so the W2
            // handlers do not recompute L2.
            if(aVailable)
            {
                bool available_orig = aVailable;
                aVailable = false;
                SetW2();
                aVailable = available_orig;
            }
        }

        /// <summary>
        /// コントロールで値が変更されると縦寸法の連動
        /// </summary>
        /// <param name="sender">イベントを発生させたオブジェクト</param>
        /// <param name="e">イベントを発生させたデータ</param>
        private void comboBoxLength2_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Same guarded recalculation as the L2 text handler, for picks from the drop-down
            // list.
            if(aVailable)
            {
                bool available_orig = aVailable;
                aVailable = false;
                SetW2();
                aVailable = available_orig;
            }
        }

        /// <summary>
        /// コントロールで値が変更されると縦寸法の連動
        /// </summary>
        /// <param name="sender">イベントを発生させたオブジェクト</param>
        /// <param name="e">イベントを発生させたデータ</param>
        private void comboBoxW1_TextChanged(object sender, EventArgs e)
        {
            // A new W1 keeps L2 fixed and moves W2, e.g. W1 from 500 to 600 with one-side L2 = 100
            // gives W2 = 700.
            if(aVailable)
            {
                bool available_orig = aVailable;
                aVailable = false;
                SetW2();
                aVailable = available_orig;
            }
        }

        /// <summary>
        /// コントロールで値が変更されると縦寸法の連動
        /// </summary>
        /// <param name="sender">イベントを発生させたオブジェクト</param>
        /// <param name="e">イベントを発生させたデータ</param>
        private void comboBoxW1_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Recomputes W2 on every selection change, whatever the flag was; the flag is cleared
            // for the duration so the W2 handlers do not recompute L2.
            bool available_orig = aVailable;
            aVailable = false;
            SetW2();
            aVailable = available_orig;
        }

        /// <summary>
        /// コントロールの値が更新された
        /// </summary>
        /// <param name="sender">イベントを発生させたオブジェクト</param>
        /// <param name="e">イベントを発生させたデータ</param>
        private void flatButtonR_Click(object sender, EventArgs e)
        {
            // The two alignment buttons are kept mutually exclusive here; in edit mode
            // UpdateEnabled sets right again.
            flatButtonR.Checked = true;
            flatButtonL.Checked = false;
            UpdateEnabled();
        }

        /// <summary>
        /// コントロールの値が更新された
        /// </summary>
        /// <param name="sender">イベントを発生させたオブジェクト</param>
        /// <param name="e">イベントを発生させたデータ</param>
        private void flatButtonL_Click(object sender, EventArgs e)
        {
            // Switches to left alignment, but UpdateEnabled puts it back to right when an existing
            // part is edited.
            flatButtonR.Checked = false;
            flatButtonL.Checked = true;
            UpdateEnabled();
        }

        /// <summary>
        /// コントロールの値が更新された
        /// </summary>
        /// <param name="sender">イベントを発生させたオブジェクト</param>
        /// <param name="e">イベントを発生させたデータ</param>
        private void flatButtonOneSide_Click(object sender, EventArgs e)
        {
            // Switching layout keeps L2 and recomputes W2; e.g. W1 = 500, L2 = 100 goes from W2 =
            // 700 to 600 when leaving both-side layout.
            flatButtonBoth.Checked = false;
            flatButtonOneSide.Checked = true;
            SetW2();
            UpdateEnabled();
        }

        /// <summary>
        /// コントロールの値が更新された
        /// </summary>
        /// <param name="sender">イベントを発生させたオブジェクト</param>
        /// <param name="e">イベントを発生させたデータ</param>
        private void flatButtonBoth_Click(object sender, EventArgs e)
        {
            // Switching to both-side layout doubles L2's share of W2, e.g. W1 = 500, L2 = 100 goes
            // from W2 = 600 to 700.
            flatButtonBoth.Checked = true;
            flatButtonOneSide.Checked = false;
            SetW2();
            UpdateEnabled();
        }

        /// <summary>
        /// 厚さ16mmのチャックボックスが更新された
        /// </summary>
        /// <param name="sender">イベントを発生させたオブジェクト</param>
        /// <param name="e">イベントを発生させたデータ</param>
        private void CheckBoxT16_CheckedChanged(object sender, EventArgs e)
        {
            // プレビューを更新する
            raise_ImageChanged(null, null);
        }

        #endregion
    }

}
