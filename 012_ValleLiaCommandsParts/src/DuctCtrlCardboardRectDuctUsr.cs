/*
 * Edits a straight rectangular cardboard duct given as width, height (thickness) and length, using
 * three combo boxes. OnInitializeCtrl fills the boxes' items. AcquireParameters and
 * UpdateParameters load and save the values under a caller-given prefix plus Width, Height or
 * Length. GetSpotPartsParameters and SetSpotPartsParameters exchange them with the host as Duct_W,
 * Duct_H and LengthRealLines, and GetPartsItem packs them into a numeric array. Unlike the branch
 * control, it has no orientation state and never raises ImageChanged.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;

using ValleLia.Forms;

namespace ValleLia.Commands.Parts
{
    /// <summary>
    /// 段ボールダクトのスポットパーツ コントロールです。
    /// </summary>
    public partial class DuctCtrlCardboardRectDuct : SpotPartsControl, IMoveFocusByEnterKey
    {
        //--------------------------------------------------
        //コンストラクタ
        //--------------------------------------------------
        public DuctCtrlCardboardRectDuct()
        {
            // InitializeComponent creates the controls, so it must run before the font is applied
            // to them.
            InitializeComponent();
            Application.DpiHelper.SetupDefaultFont(this);
        }


        //--------------------------------------------------
        //画面初期化時のイベント
        //--------------------------------------------------
        #region 初期化

        /// <summary>
        /// このコントロールの初期化処理を行うとき発生します。
        /// </summary>
        public override void OnInitializeCtrl()
        {
            // An exception ends the block silently, so the boxes after the failing call get no
            // items; no default value is passed here.
            try
            {
                SetComboBoxItem(this.comboBoxWidth, "CardboardRectDuct.Width");
                SetComboBoxItem(this.comboBoxHeight, "CardboardRectDuct.Height");
                SetComboBoxItem(this.comboBoxLength, "CardboardRectDuct.Length");
            }
            catch (Exception)
            {
            }
        }

        #endregion


        //--------------------------------------------------
        //VBAのユーザーフォームとやりとりするメソッド
        //--------------------------------------------------
        #region パラメータのやり取り

        /// <summary>
        /// 画面からVBAへ戻す値を返します。
        /// </summary>
        /// <returns></returns>
        public override Tools.SettingsProvider GetSpotPartsParameters()
        {
            // Values are sent as parsed doubles from ValueDouble, not as text. The key names must
            // match those read in SetSpotPartsParameters.
            Tools.SettingsProvider param = new Tools.SettingsProvider();

            // ●重要 -------------------------------------------------
            // 同じDLL内に複数のSpotPartsControlがある場合は、
            // 必ずキー情報の数は重複しないようにしてください。
            // --------------------------------------------------------
            param.set_Double("Duct_W", this.comboBoxWidth.ValueDouble);
            param.set_Double("Duct_H", this.comboBoxHeight.ValueDouble);
            param.set_Double("LengthRealLines", this.comboBoxLength.ValueDouble);
            return param;
        }


        /// <summary>
        /// 編集時にパラメータを設定します。
        /// </summary>
        /// <param name="params"></param>
        public override void SetSpotPartsParameters(Tools.SettingsProvider @params)
        {
            // Each missing key keeps the combo's current value, so a partial parameter set changes
            // only the fields it contains.
            this.comboBoxWidth.ValueDouble = @params.GetDouble("Duct_W", this.comboBoxWidth.ValueDouble);
            this.comboBoxHeight.ValueDouble = @params.GetDouble("Duct_H", this.comboBoxHeight.ValueDouble);
            this.comboBoxLength.ValueDouble = @params.GetDouble("LengthRealLines", this.comboBoxLength.ValueDouble);
        }


        #endregion


        //--------------------------------------------------
        //スポットパーツメニューでアイテムにドロップするとき
        //--------------------------------------------------
        #region スポットパーツアイテム用の情報

        /// <summary>
        /// スポットパーツメニューのスポットパーツアイテムに保存する情報を作成します。
        /// </summary>
        /// <returns></returns>
        public override Databases.PartsItem GetPartsItem()
        {
            // ValleLia.Databases.PartsItemのパラメータを数値配列で指定
            List<double> param = new List<double>();
            // The array is positional: index 0 is width, 1 is height and 2 is length, so
            // reordering these lines changes what a stored item means.
            param.Add(this.comboBoxWidth.ValueDouble);
            param.Add(this.comboBoxHeight.ValueDouble);
            param.Add(this.comboBoxLength.ValueDouble);

            return GetPartsItem(param.ToArray());
        }

        #endregion


        //--------------------------------------------------
        //スポットパーツメニューで保存されている値を取得／設定する処理
        //--------------------------------------------------
        #region スポットパーツ情報の保存と取得

        /// <summary>
        /// スポットパーツ情報を取得します。
        /// </summary>
        /// <param name="prmKey">スポットパーツ情報を書き込む際Key情報に付与する文字列</param>
        public override void AcquireParameters(string prmKey)
        {
            // A missing key keeps the current value; these suffixes must match UpdateParameters.
            this.comboBoxWidth.ValueDouble = Application.Parameters.GetDouble(prmKey + "Width", this.comboBoxWidth.ValueDouble);
            this.comboBoxHeight.ValueDouble = Application.Parameters.GetDouble(prmKey + "Height", this.comboBoxHeight.ValueDouble);
            this.comboBoxLength.ValueDouble = Application.Parameters.GetDouble(prmKey + "Length", this.comboBoxLength.ValueDouble);
        }


        /// <summary>
        /// スポットパーツ情報を更新します。
        /// </summary>
        /// <param name="prmKey">スポットパーツ情報を書き込む際Key情報に付与する文字列</param>
        public override void UpdateParameters(string prmKey)
        {
            // The same three suffixes as AcquireParameters, so that a save followed by a load
            // restores every field.
            Application.Parameters.set_Double(prmKey + "Width", this.comboBoxWidth.ValueDouble);
            Application.Parameters.set_Double(prmKey + "Height", this.comboBoxHeight.ValueDouble);
            Application.Parameters.set_Double(prmKey + "Length", this.comboBoxLength.ValueDouble);
        }


        #endregion


        //--------------------------------------------------
        //作図前に入力チェックを行う
        //--------------------------------------------------
        #region 入力値検査

        /// <summary>
        /// 入力値を検査し、結果を返します。
        /// </summary>
        /// <returns></returns>
        public override Tools.StringCollection IsValid()
        {
            Tools.StringCollection chk = new ValleLia.Tools.StringCollection();
            // A field fails on empty text or a value of zero or below; all failures are gathered,
            // and an empty result means every field passed.
            if (string.IsNullOrEmpty(this.comboBoxWidth.Text) || this.comboBoxWidth.ValueDouble <= 0.0)
            {
                chk.Add("W(幅)");
            }
            if (string.IsNullOrEmpty(this.comboBoxHeight.Text) || this.comboBoxHeight.ValueDouble <= 0.0)
            {
                chk.Add("H(厚み)");
            }
            if (string.IsNullOrEmpty(this.comboBoxLength.Text) || this.comboBoxLength.ValueDouble <= 0.0)
            {
                chk.Add("L(長さ)");
            }

            return chk;
        }

        #endregion

        // --------------------------------------------------
        // Enterキーでフォーカスを移動させる
        // --------------------------------------------------
        #region フォーカスを移動

        public virtual void MoveFocusByEnterKey(MoveFocusByEnterKeyGroupList list)
        {
            // Enter moves through width, height and then length, all in group 0.
            list.Add(this.comboBoxWidth, 0);
            list.Add(this.comboBoxHeight, 0);
            list.Add(this.comboBoxLength, 0);
        }

        #endregion

    }
}
