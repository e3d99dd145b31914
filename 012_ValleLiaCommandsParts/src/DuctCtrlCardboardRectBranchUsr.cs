/*
 * Edits a rectangular cardboard duct branch: two widths (W1, W2), two offsets (Y, X), one
 * thickness (H), and a right/left choice held by two flat buttons. Values move between the combo
 * boxes and three stores: the host's SettingsProvider (GetSpotPartsParameters and
 * SetSpotPartsParameters), the application parameter store under a caller-given prefix
 * (AcquireParameters and UpdateParameters), and a numeric parts item (GetPartsItem). The
 * right/left state is read only from flatButtonR.Checked, and every code path that sets it also
 * sets flatButtonL to its negation. That state decides the drawing matrix and the image key, and
 * each path that changes it raises ImageChanged so the picture follows. When an existing entity is
 * edited and IsDuctSwapWH reports true, width and height are exchanged both on the way in and on
 * the way out.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

using ValleLia.Forms;

namespace ValleLia.Commands.Parts
{
    /// <summary>
    /// 段ボールダクト分岐のスポットパーツ コントロールです。
    /// </summary>
    public partial class DuctCtrlCardboardRectBranch : SpotPartsControl, IMoveFocusByEnterKey
    {
        /// <summary>
        /// FlatButtonClick tests the literal 1, not this constant, so FLAT_BUTTON_R must stay 1;
        /// any other value, including FLAT_BUTTON_L, selects the left side.
        /// </summary>
        private const int FLAT_BUTTON_R = 1;
        private const int FLAT_BUTTON_L = 2;

        // --------------------------------------------------
        // コンストラクタ
        // --------------------------------------------------

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public DuctCtrlCardboardRectBranch()
        {
            // The controls must exist before the default font can be applied to them, so
            // InitializeComponent has to run first.
            InitializeComponent();

            Application.DpiHelper.SetupDefaultFont(this);
        }

        // --------------------------------------------------
        // 画面初期化時のイベント
        // --------------------------------------------------

        /// <summary>
        /// このコントロールの初期化処理を行うとき発生します。
        /// </summary>
        public override void OnInitializeCtrl()
        {
            // Any exception ends the block silently, so the combo boxes after the failing call are
            // left without their items.
            try
            {
                // Each pair of inputs shares an item key: W1 and W2 both use Cardboard.Width, and
                // Y and X both use CardboardRectBranch.Offset.
                SetComboBoxItem(this.comboBoxW1, "Cardboard.Width", 500.0);
                SetComboBoxItem(this.comboBoxY, "CardboardRectBranch.Offset", 250.0);

                SetComboBoxItem(this.comboBoxW2, "Cardboard.Width", 500.0);
                SetComboBoxItem(this.comboBoxX, "CardboardRectBranch.Offset", 250.0);

                SetComboBoxItem(this.comboBoxH, "CardboardRectBranch.Height", 250.0);
            }
            catch (Exception)
            {
            }
        }


        // --------------------------------------------------
        // VBAのユーザーフォームとやりとりするメソッド
        // --------------------------------------------------

        /// <summary>
        /// 画面からVBAへ戻す値を返します。
        /// </summary>
        /// <returns></returns>
        public override Tools.SettingsProvider GetSpotPartsParameters()
        {
            Tools.SettingsProvider param = new Tools.SettingsProvider();

            // ●重要 -------------------------------------------------
            // 同じDLL内に複数のSpotPartsControlがある場合は、
            // 必ずキー情報の数は重複しないようにしてください。
            // --------------------------------------------------------

            if (Arg.IsEdit && IsDuctSwapWH())
            {
                // In swapped edit mode H becomes both widths and W1/W2 become the heights; for
                // W1=500, W2=400, H=250 this sends Duct_W1=250, Duct_W2=250, Duct_H1=500,
                // Duct_H2=400. SetSpotPartsParameters undoes the same mapping.
                param.set_String("Duct_W1", this.comboBoxH.Text);
                param.set_String("Duct_W2", this.comboBoxH.Text);
                param.set_String("Duct_H1", this.comboBoxW1.Text);
                param.set_String("Duct_H2", this.comboBoxW2.Text);
            }
            else
            {
                // The branch has a single thickness, so H is written to both Duct_H1 and Duct_H2.
                param.set_String("Duct_W1", this.comboBoxW1.Text);
                param.set_String("Duct_W2", this.comboBoxW2.Text);
                param.set_String("Duct_H1", this.comboBoxH.Text);
                param.set_String("Duct_H2", this.comboBoxH.Text);
            }
            // Values are sent as the raw combo text, not parsed numbers, so the text exactly as
            // typed reaches the host.
            param.set_String("LengthX", this.comboBoxX.Text);
            param.set_String("LengthY", this.comboBoxY.Text);

            return param;
        }


        /// <summary>
        /// 編集時にパラメータを設定します。
        /// </summary>
        /// <param name="params"></param>
        public override void SetSpotPartsParameters(Tools.SettingsProvider @params)
        {
            // Orientation comes from the selected entity's normal: a positive Z selects left, and
            // zero or negative Z selects right. The right side is the one GetDefaultMatrix draws
            // with a 180° X rotation.
            Math.Point normal = ((Entities.PartsEntity)Arg.EditSelectEntityBase).Normal;
            if (normal.Z > 0)
            {
                this.flatButtonR.Checked = false;
                this.flatButtonL.Checked = !this.flatButtonR.Checked;
            }
            else
            {
                this.flatButtonR.Checked = true;
                this.flatButtonL.Checked = !this.flatButtonR.Checked;
            }
            // This reverses the swap made in GetSpotPartsParameters; Duct_W2 is not read because
            // both widths were written from H. Every missing key keeps the combo's current value.
            if (Arg.IsEdit && IsDuctSwapWH())
            {
                this.comboBoxW1.ValueDouble = @params.GetDouble("Duct_H1", this.comboBoxW1.ValueDouble);
                this.comboBoxW2.ValueDouble = @params.GetDouble("Duct_H2", this.comboBoxW2.ValueDouble);
                this.comboBoxH.ValueDouble = @params.GetDouble("Duct_W1", this.comboBoxH.ValueDouble);
            }
            else
            {
                this.comboBoxW1.ValueDouble = @params.GetDouble("Duct_W1", this.comboBoxW1.ValueDouble);
                this.comboBoxW2.ValueDouble = @params.GetDouble("Duct_W2", this.comboBoxW2.ValueDouble);
                this.comboBoxH.ValueDouble = @params.GetDouble("Duct_H1", this.comboBoxH.ValueDouble);
            }
            this.comboBoxX.ValueDouble = @params.GetDouble("LengthX", this.comboBoxX.ValueDouble);
            this.comboBoxY.ValueDouble = @params.GetDouble("LengthY", this.comboBoxY.ValueDouble);

            // While editing, the right/left buttons are disabled, so the side stays as derived
            // from the entity normal above.
            if (Arg.IsEdit)
            {
                this.panel1.Enabled = false;
            }

            // 画像を変更
            raise_ImageChanged(null, null);
        }


        // --------------------------------------------------
        // スポットパーツの置き方と画像に関するメソッド、プロパティ
        // --------------------------------------------------

        /// <summary>
        /// スポットパーツを作図するときの初期の座標変換値を返します。
        /// </summary>
        /// <returns></returns>
        public override Math.Matrix GetDefaultMatrix()
        {
            // Right is drawn rotated 180° about the X axis; left uses no transformation.
            if (this.flatButtonR.Checked)
            {
                return Math.Matrix.RotationX(180.0);
            }
            else
            {
                return Math.Matrix.Identity;
            }
        }


        // --------------------------------------------------
        // スポットパーツメニューでアイテムにドロップするとき
        // --------------------------------------------------

        public override Databases.PartsItem GetPartsItem()
        {
            // ValleLia.Databases.PartsItemのパラメータを数値配列で指定
            List<double> param = new List<double>();
            // Only W1 and W2, in that order, go into the parts item; Y, X and H are not stored
            // there.
            param.Add(this.comboBoxW1.ValueDouble);
            param.Add(this.comboBoxW2.ValueDouble);

            return GetPartsItem(param.ToArray());
        }


        // --------------------------------------------------
        // スポットパーツメニューで保存されている値を取得／設定する処理
        // --------------------------------------------------

        /// <summary>
        /// スポットパーツ情報を取得します。
        /// </summary>
        /// <param name="prmKey">スポットパーツ情報を書き込む際Key情報に付与する文字列</param>
        public override void AcquireParameters(string prmKey)
        {
            // The saved side is restored only outside edit mode, so during an edit it cannot
            // override the side taken from the entity; when no value is saved it defaults to
            // right.
            if (!Arg.IsEdit)
            {
                // 左右
                this.flatButtonR.Checked = Application.Parameters.GetBoolean(prmKey + "SelR", true);
                this.flatButtonL.Checked = !this.flatButtonR.Checked;
            }
            // The keys are the prefix plus W1, Y, W2, X or H. A missing key keeps the current
            // value, which leaves what OnInitializeCtrl set.
            this.comboBoxW1.ValueDouble = Application.Parameters.GetDouble(prmKey + "W1", this.comboBoxW1.ValueDouble);
            this.comboBoxY.ValueDouble = Application.Parameters.GetDouble(prmKey + "Y", this.comboBoxY.ValueDouble);
            this.comboBoxW2.ValueDouble = Application.Parameters.GetDouble(prmKey + "W2", this.comboBoxW2.ValueDouble);
            this.comboBoxX.ValueDouble = Application.Parameters.GetDouble(prmKey + "X", this.comboBoxX.ValueDouble);
            this.comboBoxH.ValueDouble = Application.Parameters.GetDouble(prmKey + "H", this.comboBoxH.ValueDouble);

            // 画像を変更
            raise_ImageChanged(null, null);
        }


        /// <summary>
        /// スポットパーツ情報を更新します。
        /// </summary>
        /// <param name="prmKey">スポットパーツ情報を書き込む際Key情報に付与する文字列</param>
        public override void UpdateParameters(string prmKey)
        {
            // SelR is written only outside edit mode, matching AcquireParameters, so editing an
            // entity does not change the saved side.
            if (!Arg.IsEdit)
            {
                // 左右
                Application.Parameters.set_Boolean(prmKey + "SelR", this.flatButtonR.Checked);
            }
            // These suffixes must match AcquireParameters exactly, or saved values will not be
            // read back.
            Application.Parameters.set_Double(prmKey + "W1", this.comboBoxW1.ValueDouble);
            Application.Parameters.set_Double(prmKey + "Y", this.comboBoxY.ValueDouble);
            Application.Parameters.set_Double(prmKey + "W2", this.comboBoxW2.ValueDouble);
            Application.Parameters.set_Double(prmKey + "X", this.comboBoxX.ValueDouble);
            Application.Parameters.set_Double(prmKey + "H", this.comboBoxH.ValueDouble);
        }


        // --------------------------------------------------
        // 作図前に入力チェックを行う
        // --------------------------------------------------

        /// <summary>
        /// 入力値を検査し、結果を返します。
        /// </summary>
        /// <returns></returns>
        public override Tools.StringCollection IsValid()
        {
            Tools.StringCollection chk = new ValleLia.Tools.StringCollection();
            // A field fails when its text is empty or its value is zero or negative. All failing
            // labels are collected, so the caller gets every error at once, and a fully valid form
            // returns an empty collection.
            if (string.IsNullOrEmpty(this.comboBoxW1.Text) || this.comboBoxW1.ValueDouble <= 0.0)
            {
                chk.Add("W1(幅)");
            }
            if (string.IsNullOrEmpty(this.comboBoxY.Text) || this.comboBoxY.ValueDouble <= 0.0)
            {
                chk.Add("Y(長さ)");
            }
            if (string.IsNullOrEmpty(this.comboBoxW2.Text) || this.comboBoxW2.ValueDouble <= 0.0)
            {
                chk.Add("W2(幅)");
            }
            if (string.IsNullOrEmpty(this.comboBoxX.Text) || this.comboBoxX.ValueDouble <= 0.0)
            {
                chk.Add("X(長さ)");
            }
            if (string.IsNullOrEmpty(this.comboBoxH.Text) || this.comboBoxH.ValueDouble <= 0.0)
            {
                chk.Add("H(厚み)");
            }

            return chk;
        }

        /// <summary>
        /// インスタンス化されたフォームが、デフォルトで表現している画像の文字を返します。
        /// </summary>
        public override string GetImagePath()
        {
            // The side is appended to the base key, so a base key K becomes K.R or K.L. The button
            // image keys in InitializeComponent end the same way.
            string imageKey = base.GetImagePath();

            if (flatButtonR.Checked)
            {
                imageKey = imageKey + ".R";
            }
            else
            {
                imageKey = imageKey + ".L";
            }

            return imageKey;
        }

        // --------------------------------------------------
        // Enterキーでフォーカスを移動させる
        // --------------------------------------------------
        #region フォーカスを移動

        public virtual void MoveFocusByEnterKey(Forms.MoveFocusByEnterKeyGroupList list)
        {
            // Enter moves through W1, Y, W2, X and then H, all in group 0, which pairs each width
            // with its offset.
            list.Add(this.comboBoxW1, 0);
            list.Add(this.comboBoxY, 0);

            list.Add(this.comboBoxW2, 0);
            list.Add(this.comboBoxX, 0);

            list.Add(this.comboBoxH, 0);
            
        }

        #endregion


        private void FlatButtonClick(int no)
        {
            // Setting R first and deriving L from it keeps the two buttons exclusive, and the
            // image is raised afterwards so the preview shows the new side.
            if (no == 1)
            {
                //グループボタンのチェックを調整
                flatButtonR.Checked = true;
                flatButtonL.Checked = !flatButtonR.Checked;
            }
            else
            {
                //グループボタンのチェックを調整
                flatButtonR.Checked = false;
                flatButtonL.Checked = !flatButtonR.Checked;
            }

            //画像を更新
            base.raise_ImageChanged(null, null);
        }

        /// <summary>
        /// ボタンイベント
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void FlatButtonR_Click(object sender, EventArgs e)
        {
            // Both handlers route through FlatButtonClick, so the exclusivity and the image
            // refresh live in one place.
            FlatButtonClick(FLAT_BUTTON_R);
        }

        /// <summary>
        /// ボタンイベント
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void FlatButtonL_Click(object sender, EventArgs e)
        {
            FlatButtonClick(FLAT_BUTTON_L);
        }
    }
}
