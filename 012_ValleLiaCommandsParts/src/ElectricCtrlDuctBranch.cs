/*
 * Provides the input panel for a branching electrical control duct part. Three radio buttons
 * choose a flat, rising or falling orientation, and combos hold W1 and H1, an optional second size
 * W2 or H2, and a straight length. The shared radio handler decides which second size may be
 * edited, raises ImageChanged and resets the matrix; GetDefaultMatrix and GetImagePath derive
 * their results from the same radio choice. GetSpotPartsParameters and SetSpotPartsParameters map
 * the controls to and from a SettingsProvider, swapping width and height keys when the part is not
 * flat. AcquireParameters and UpdateParameters restore and save last-used values under keys
 * prefixed with prmKey. GetPartsItem and IsValid depend on the Enabled flags the handlers set.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using static ValleLia.Application;
using ValleLia.Entities;
using ValleLia.Commands;
using ValleLia.Databases;
using ValleLia.Drawing;
using ValleLia.Forms;
using ValleLia.Math;
using ValleLia.Primitives;
using ValleLia.Shading;
using ValleLia.Tools;
using Point = ValleLia.Math.Point;

namespace ValleLia.Commands.Parts
{
	/// <summary>
	/// 電気制御ダクトRack 分岐
	/// </summary>
	public partial class ElectricCtrlDuctBranch : SpotPartsControl,IMoveFocusByEnterKey
	{
        /// <summary>
        /// All three orientation radios share this handler. It acts only when the sender is a radio
        /// button that has just become checked, so unchecking the previously selected button does
        /// not run the body a second time.
        /// </summary>
        private void radioButtonHaiti_CheckedChanged(object sender, EventArgs e)
        {
			// 配的側ラジオボタンが動作したかどうか
			RadioButton b = sender as RadioButton;
			if(null != b && b.Checked)
			{
				// 配的簿を選択時、側板サイズを変更不可にする
				//H
				this.checkBoxSizeH.Enabled = (false == radioButtonHaiti.Checked);
				// The second-size combo follows its checkbox only while that checkbox is enabled:
				// flat with checkBoxSizeH checked still leaves comboBoxH2 disabled.
				this.comboBoxH2.Enabled = (this.checkBoxSizeH.Enabled && this.checkBoxSizeH.Checked);
				//W
				this.checkBoxSizeW.Enabled = radioButtonHaiti.Checked;
				this.comboBoxW2.Enabled = (this.checkBoxSizeW.Enabled && this.checkBoxSizeW.Checked);

				// 画像を変更
				base.raise_ImageChanged(this, null);

				// Matrixはリセット
				ResetMatrix();
			}
        }
        private void checkBoxSizeW_CheckedChanged(object sender, System.EventArgs e)
        {
            // Looks only at Checked; the checkbox's own Enabled state is applied in
            // radioButtonHaiti_CheckedChanged.
            this.comboBoxW2.Enabled = this.checkBoxSizeW.Checked;
        }
        private void checkBoxSizeH_CheckedChanged(object sender, System.EventArgs e)
        {
            this.comboBoxH2.Enabled = this.checkBoxSizeH.Checked;
        }

        public override void OnInitializeCtrl()
        {
            // Any exception while filling items is caught and ignored, so lists after the failing
            // step stay unfilled.
            try
            {
                // While an existing part is being edited, the orientation is locked, because
                // SetSpotPartsParameters takes it from the edited entity.
                if (this.Arg.IsEdit)
                {
                    this.radioButtonHaitiUp.Enabled = false;
                    this.radioButtonHaiti.Enabled = false;
                    this.radioButtonHaitiDown.Enabled = false;
                }

                ValueList vl = null;
                // W
                const string valuelistkeyW = "ElDuct_W";
                vl = ValleLia.Application.ValueLists[valuelistkeyW];
                // A missing value list is skipped and leaves these combos without preset items.
                if (null != vl)
                {
                    this.comboBoxW1.Items.AddRange(vl.GetValueArray());
                    this.comboBoxW2.Items.AddRange(vl.GetValueArray());
                }

                // H
                const string valuelistkeyH = "ElDuct_H";
                vl = ValleLia.Application.ValueLists[valuelistkeyH];
                if (null != vl)
                {
                    this.comboBoxH1.Items.AddRange(vl.GetValueArray());
                    this.comboBoxH2.Items.AddRange(vl.GetValueArray());
                }

                // 床ST
                const string valuelistkeySt = "RackStraightLength";
                vl = ValleLia.Application.ValueLists[valuelistkeySt];
                if (null != vl)
                {
                    this.comboBoxSt.Items.AddRange(vl.ToArray());
                }
            }
            catch (Exception)
            {
            }
        }

        public override SettingsProvider GetSpotPartsParameters()
        {
            double dblW2;
            double dblW1 = this.comboBoxW1.ValueDouble;
            double dblH2;
            double dblH1 = this.comboBoxH1.ValueDouble;
            // Without the separate-size checkbox, the second width equals the first, and the same
            // holds for height below; Enabled is not checked here.
            if (this.checkBoxSizeW.Checked)
            {
                dblW2 = this.comboBoxW2.ValueDouble;
            }
            else
            {
                dblW2 = this.comboBoxW1.ValueDouble;
            }

            if (this.checkBoxSizeH.Checked)
            {
                dblH2 = this.comboBoxH2.ValueDouble;
            }
            else
            {
                dblH2 = this.comboBoxH1.ValueDouble;
            }

            SettingsProvider result = new SettingsProvider();

            // Flat writes the sizes as they are; rising or falling swaps the axes, so H gets W1,
            // W1 gets H1 and W2 gets H2. For example, rising with W1=400, H1=200, H2=150 gives
            // H=400, W1=200, W2=150.
            if (this.radioButtonHaiti.Checked)
            {
                // The numbers are written with double.ToString, so they follow the current
                // culture's format.
                result.set_String("H", dblH1.ToString());
                result.set_String("W1", dblW1.ToString());
                result.set_String("W2", dblW2.ToString());
            }
            else
            {
                result.set_String("H", dblW1.ToString());
                result.set_String("W1", dblH1.ToString());
                result.set_String("W2", dblH2.ToString());
            }
            // The straight length is stored as the raw combo text, not as a parsed number.
            result.set_String("直部長さ", this.comboBoxSt.Text);

            return result;
        }

        public override void SetSpotPartsParameters(SettingsProvider @params)
        {
            // The edited entity must be a PartsEntity; otherwise this cast throws.
            Point normal = ((PartsEntity)this.Arg.EditSelectEntityBase).Normal;
            // The orientation is recovered from the edited entity. A normal parallel to Z means
            // flat. Otherwise a Y axis pointing up (positive valvavan with Z) means rising, and
            // anything else means falling.
            if (Point.IsParallel(Point.ZVector, normal))
            {
                // Setting Checked raises CheckedChanged when the value changes, which runs
                // radioButtonHaiti_CheckedChanged with this button as sender.
                this.radioButtonHaiti.Checked = true;
            }
            else
            {
                Point v1 = ((PartsEntity)this.Arg.EditSelectEntityBase).YVector;
                Point v2 = Point.ZVector;
                if (0 < Point.Valvavan(v2, v1))
                {
                    this.radioButtonHaitiUp.Checked = true;
                }
                else
                {
                    this.radioButtonHaitiDown.Checked = true;
                }
            }

            // This reverses the key mapping of GetSpotPartsParameters. When flat, both heights
            // take the single H value; otherwise both widths take H. A missing key keeps the
            // current combo value.
            if (this.radioButtonHaiti.Checked)
            {
                this.comboBoxW1.ValueDouble = @params.GetDouble("W1", this.comboBoxW1.ValueDouble);
                this.comboBoxW2.ValueDouble = @params.GetDouble("W2", this.comboBoxW2.ValueDouble);
                this.comboBoxH1.ValueDouble = @params.GetDouble("H", this.comboBoxH1.ValueDouble);
                this.comboBoxH2.ValueDouble = @params.GetDouble("H", this.comboBoxH2.ValueDouble);
            }
            else
            {
                this.comboBoxW1.ValueDouble = @params.GetDouble("H", this.comboBoxW1.ValueDouble);
                this.comboBoxW2.ValueDouble = @params.GetDouble("H", this.comboBoxW2.ValueDouble);
                this.comboBoxH1.ValueDouble = @params.GetDouble("W1", this.comboBoxH1.ValueDouble);
                this.comboBoxH2.ValueDouble = @params.GetDouble("W2", this.comboBoxH2.ValueDouble);
            }

            double dblW1 = this.comboBoxW1.ValueDouble;
            double dblW2 = this.comboBoxW2.ValueDouble;
            // The separate-size checkboxes are derived by comparing the restored values.
            // Continuing the example above, W1=W2=400 leaves SizeW unchecked, and H1=200 with
            // H2=150 checks SizeH.
            this.checkBoxSizeW.Checked = (dblW1 != dblW2);

            double dblH1 = this.comboBoxH1.ValueDouble;
            double dblH2 = this.comboBoxH2.ValueDouble;
            this.checkBoxSizeH.Checked = (dblH1 != dblH2);

            this.comboBoxSt.ValueDouble = @params.GetDouble("直部長さ", this.comboBoxSt.ValueDouble);

            // These are called directly because assigning an unchanged Checked value raises no
            // event, which would leave the second-size combos with a stale Enabled state.
            this.checkBoxSizeW_CheckedChanged(null, null);
            this.checkBoxSizeH_CheckedChanged(null, null);
            this.radioButtonHaiti_CheckedChanged(null, null);
        }

        /// <summary>
        /// 変換のデフォルトマトリクスを取得する
        /// </summary>
        /// <returns></returns>
        public override Matrix GetDefaultMatrix()
        {
            // Identity is returned when no orientation radio is checked.
            Matrix result = Matrix.Identity;

            // Flat turns the part half a turn about Z; rising and falling tilt it about X in
            // opposite directions.
            if (this.radioButtonHaiti.Checked)
            {
                result = Matrix.RotationZ(180);
            }
            else if (this.radioButtonHaitiUp.Checked)
            {
                result = Matrix.RotationX(90);
            }
            else if (this.radioButtonHaitiDown.Checked)
            {
                result = Matrix.RotationX(-90);
            }

            return result;
        }

        public override PartsItem GetPartsItem()
        {
            double dblH2;
            double dblW2;
            // Values go in the order W1, H1, then H2 and W2 only when their checkbox is both
            // checked and enabled. The orientation handler enables exactly one of those
            // checkboxes, so the array has 2 or 3 entries; for example, flat with SizeW checked
            // gives [W1, H1, W2].
            List<double> values = new List<double>();
            values.Add(this.comboBoxW1.ValueDouble);
            values.Add(this.comboBoxH1.ValueDouble);
            if (this.checkBoxSizeH.Checked && this.checkBoxSizeH.Enabled)
            {
                dblH2 = this.comboBoxH2.ValueDouble;
                values.Add(dblH2);
            }
            if (this.checkBoxSizeW.Checked && this.checkBoxSizeW.Enabled)
            {
                dblW2 = this.comboBoxW2.ValueDouble;
                values.Add(dblW2);
            }

            return this.GetPartsItem(values.ToArray());
        }

        /// <summary>
        /// 前回値を取得する
        /// </summary>
        /// <param name="prmKey"></param>
        public override void AcquireParameters(string prmKey)
        {
            // Each key is prmKey plus the same suffix UpdateParameters writes. The defaults are
            // width 400, height 200, straight length 300 and flat orientation.
            this.comboBoxW1.ValueDouble = Parameters.GetDouble($"{prmKey}W1", 400);
            this.comboBoxH1.ValueDouble = Parameters.GetDouble($"{prmKey}H1", 200);

            this.comboBoxW2.ValueDouble = Parameters.GetDouble($"{prmKey}W2", 400);
            this.comboBoxH2.ValueDouble = Parameters.GetDouble($"{prmKey}H2", 200);

            this.checkBoxSizeH.Checked = Parameters.GetBoolean($"{prmKey}SizeH", false);
            this.checkBoxSizeW.Checked = Parameters.GetBoolean($"{prmKey}SizeW", false);

            // Checking a radio button unchecks its siblings in groupBox1, so if the stored flags
            // conflict, the last button set to true stays checked.
            this.radioButtonHaiti.Checked = Parameters.GetBoolean($"{prmKey}Haiti", true);
            this.radioButtonHaitiUp.Checked = Parameters.GetBoolean($"{prmKey}HaitiUp", false);
            this.radioButtonHaitiDown.Checked = Parameters.GetBoolean($"{prmKey}HaitiDown", false);
            
            this.comboBoxSt.ValueDouble = Parameters.GetDouble($"{prmKey}St", 300);

            // Brings the second-size combos in line with the restored checkbox states, even when
            // no CheckedChanged event fired.
            this.checkBoxSizeW_CheckedChanged(null, null);
            this.checkBoxSizeH_CheckedChanged(null, null);
            this.radioButtonHaiti_CheckedChanged(null, null);
        }
        /// <summary>
        /// 現在値を更新する
        /// </summary>
        /// <param name="prmKey"></param>
        public override void UpdateParameters(string prmKey)
        {
            // All values are saved, including W2 and H2 while their checkbox is off, so they come
            // back if the separate size is turned on again.
            Parameters.set_Double( $"{prmKey}W1", this.comboBoxW1.ValueDouble );
            Parameters.set_Double( $"{prmKey}H1", this.comboBoxH1.ValueDouble );
            Parameters.set_Double( $"{prmKey}W2", this.comboBoxW2.ValueDouble );
            Parameters.set_Double( $"{prmKey}H2", this.comboBoxH2.ValueDouble );
            Parameters.set_Boolean( $"{prmKey}SizeH", this.checkBoxSizeH.Checked );
            Parameters.set_Boolean( $"{prmKey}SizeW", this.checkBoxSizeW.Checked );
            Parameters.set_Boolean( $"{prmKey}Haiti", this.radioButtonHaiti.Checked );
            Parameters.set_Boolean( $"{prmKey}HaitiUp", this.radioButtonHaitiUp.Checked );
            Parameters.set_Boolean( $"{prmKey}HaitiDown", this.radioButtonHaitiDown.Checked );
            Parameters.set_Double( $"{prmKey}St", this.comboBoxSt.ValueDouble );
        }
        /// <summary>
        /// チェックを実施する
        /// </summary>
        /// <returns></returns>
        public override StringCollection IsValid()
        {
            // Each failing field adds its label; an empty collection means all input passed.
            StringCollection result = new StringCollection();
            if(string.IsNullOrEmpty(this.comboBoxW1.Text) || this.comboBoxW1.ValueDouble <= 0)
            {
                result.Add("W1(幅)");
            }
            if(string.IsNullOrEmpty(this.comboBoxH1.Text) || this.comboBoxH1.ValueDouble <= 0)
            {
                result.Add("H1(厚み)");
            }
            // Second sizes are validated only when in use, with the same checked-and-enabled test
            // as GetPartsItem.
            if(this.checkBoxSizeW.Checked && this.checkBoxSizeW.Enabled)
            {
                if(string.IsNullOrEmpty(this.comboBoxW2.Text) || this.comboBoxW2.ValueDouble <= 0)
                {
                    result.Add("W2(幅)");
                }
            }
            if(this.checkBoxSizeH.Checked && this.checkBoxSizeH.Enabled)
            {
                if(string.IsNullOrEmpty(this.comboBoxH2.Text) || this.comboBoxH2.ValueDouble <= 0)
                {
                    result.Add("H2(厚み)");
                }
            }
            // The straight length may be zero but not negative, while the sizes must be above
            // zero; for example, "0" passes here but fails for W1.
            if(string.IsNullOrEmpty(this.comboBoxSt.Text) || this.comboBoxSt.ValueDouble < 0)
            {
                result.Add("S(直部長さ)");
            }
            
            return result;
        }
        /// <summary>
        /// 画像パスを返す
        /// </summary>
        /// <returns></returns>
        public override string GetImagePath()
        {
            // Flat keeps the base path, while rising and falling add a suffix. The image therefore
            // depends on the orientation, which is why radioButtonHaiti_CheckedChanged raises
            // ImageChanged.
            string result = base.GetImagePath();
            if (this.radioButtonHaitiUp.Checked)
            {
                result += ".Upper";
            }
            else if(this.radioButtonHaitiDown.Checked)
            {
                result += ".Lower";
            }
            
            return result;
        }
        /// <summary>
        /// 指示フォーカス移動指示用プロシージャ
        /// </summary>
        /// <param name="list"></param>
        public virtual void MoveFocusByEnterKey(MoveFocusByEnterKeyGroupList list)
        {
            // Registers the five combos in this order, all in group 0; the radio buttons and
            // checkboxes are not added.
            list.Add(this.comboBoxW1, 0);
            list.Add(this.comboBoxW2, 0);
            list.Add(this.comboBoxH1, 0);
            list.Add(this.comboBoxH2, 0);
            list.Add(this.comboBoxSt, 0);
        }
	}
}
