using System;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using static ValleLia.Application;
using ValleLia.Forms;
using ValleLia.Math;
using ValleLia.Primitives;
using ValleLia.Drawing;

namespace ValleLia.Entities.Facility
{
	public partial class OptionSingleLinePanel : System.Windows.Forms.UserControl, ILocalSettingsPanel, IMoveFocusByEnterKey
	{
#region 固定ダクト

		/// <summary>
		/// 梯子幅選択ボタンのClickハンドラ．
		/// </summary>
		/// <param name="sender">The source of the event.</param>
		/// <param name="e">A <see cref="EventArgs">EventArgs</see> that contains the event data.</param>
		void buttonWidthR_Click(object sender, System.EventArgs e)
		{
			OptionSingleLineWidthRDialog dialog = new OptionSingleLineWidthRDialog();
			// Pending control values are written to the fields first, so the dialog and the later
			// save work from the values on screen, not from stale data.
			UpdateControlToData();

			// The dialog gets a copy, so edits made before Cancel never reach higeRWidths; only an
			// OK result replaces the field with the dialog's array.
			dialog.HigeRWidths = (short[])this.higeRWidths.Clone();

			if(ModalDialog.Show(dialog, this) == DialogResult.OK) {
				// The field now holds the dialog's array reference rather than a copy, so later
				// changes made through that dialog object would show up here.
				this.higeRWidths = dialog.HigeRWidths;
			}
		}

		/// <summary>
		/// 接続口梯子比表示文字列を更新する
		/// </summary>
		/// <param name="sender">The source of the event.</param>
		/// <param name="e">A <see cref="EventArgs">EventArgs</see> that contains the event data.</param>
		private void comboBoxWithUnitSize10_TextChanged(object sender, System.EventArgs e)
		{
			// The connection point size is shown as a multiple of the base width 1.4, rounded to
			// two places; for example 2.1 / 1.4 = 1.50, shown as "1.50倍". The same divisor is
			// repeated in each connection point handler, so a change to the base width has to be
			// made in all of them.
			double d = Calc.Round(comboBoxWithUnitSize10.ValueDouble / 1.4, 2);
			string t = "倍";
			// The "F2" format always shows two decimals, so a ratio of 2 is shown as "2.00倍".
			labelJointRatio10.Text = d.ToString("F2") + t;
		}

		/// <summary>
		/// 接続口梯子比表示文字列を更新する
		/// </summary>
		/// <param name="sender">The source of the event.</param>
		/// <param name="e">A <see cref="EventArgs">EventArgs</see> that contains the event data.</param>
		private void comboBoxWithUnitSize20_TextChanged(object sender, System.EventArgs e)
		{
			// The base width here is 1.4, the same as in the other connection point handlers.
			double d = Calc.Round(comboBoxWithUnitSize20.ValueDouble / 1.4, 2);
			string t = "倍";
			this.labelJointRatio20.Text = d.ToString("F2") + t;
		}

		/// <summary>
		/// 接続口梯子比表示文字列を更新する
		/// </summary>
		/// <param name="sender">The source of the event.</param>
		/// <param name="e">A <see cref="EventArgs">EventArgs</see> that contains the event data.</param>
		private void comboBoxWithUnitSize30_TextChanged(object sender, System.EventArgs e)
		{
			double d = Calc.Round(comboBoxWithUnitSize30.ValueDouble / 1.4, 2);
			string t = "倍";
			this.labelJointRatio30.Text = d.ToString("F2") + t;
		}

		/// <summary>
		/// 接続口梯子比表示文字列を更新する
		/// </summary>
		/// <param name="sender">The source of the event.</param>
		/// <param name="e">A <see cref="EventArgs">EventArgs</see> that contains the event data.</param>
		private void comboBoxWithUnitSize50_TextChanged(object sender, System.EventArgs e)
		{
			double d = Calc.Round(comboBoxWithUnitSize50.ValueDouble / 1.4, 2);
			string t = "倍";
			this.labelJointRatio50.Text = d.ToString("F2") + t;
		}

		/// <summary>
		/// 接続口梯子比表示文字列を更新する
		/// </summary>
		/// <param name="sender">The source of the event.</param>
		/// <param name="e">A <see cref="EventArgs">EventArgs</see> that contains the event data.</param>
		private void comboBoxWithUnitSize60_TextChanged(object sender, System.EventArgs e)
		{
			double d = Calc.Round(comboBoxWithUnitSize60.ValueDouble / 1.4, 2);
			string t = "倍";
			this.labelJointRatio60.Text = d.ToString("F2") + t;
		}

		/// <summary>
		/// 接続口梯子比表示文字列を更新する
		/// </summary>
		/// <param name="sender">The source of the event.</param>
		/// <param name="e">A <see cref="EventArgs">EventArgs</see> that contains the event data.</param>
		private void comboBoxWithUnitSize100_TextChanged(object sender, System.EventArgs e)
		{
			double d = Calc.Round(comboBoxWithUnitSize100.ValueDouble / 1.4, 2);
			string t = "倍";
			this.labelJointRatio100.Text = d.ToString("F2") + t;
		}

		/// <summary>
		/// 接続口梯子比表示文字列を更新する
		/// </summary>
		/// <param name="sender">The source of the event.</param>
		/// <param name="e">A <see cref="EventArgs">EventArgs</see> that contains the event data.</param>
		private void comboBoxWithUnitSize200_TextChanged(object sender, System.EventArgs e)
		{
			double d = Calc.Round(comboBoxWithUnitSize200.ValueDouble / 1.4, 2);
			string t = "倍";
			this.labelJointRatio200.Text = d.ToString("F2") + t;
		}

		/// <summary>
		/// 接続口梯子比表示文字列を更新する
		/// </summary>
		/// <param name="sender">The source of the event.</param>
		/// <param name="e">A <see cref="EventArgs">EventArgs</see> that contains the event data.</param>
		private void comboBoxWithUnitSize300_TextChanged(object sender, System.EventArgs e)
		{
			double d = Calc.Round(comboBoxWithUnitSize300.ValueDouble / 1.4, 2);
			string t = "倍";
			this.labelJointRatio300.Text = d.ToString("F2") + t;
		}

		/// <summary>
		/// 接続口梯子比表示文字列を更新する
		/// </summary>
		/// <param name="sender">The source of the event.</param>
		/// <param name="e">A <see cref="EventArgs">EventArgs</see> that contains the event data.</param>
		private void comboBoxWithUnitSize400_TextChanged(object sender, System.EventArgs e)
		{
			double d = Calc.Round(comboBoxWithUnitSize400.ValueDouble / 1.4, 2);
			string t = "倍";
			this.labelJointRatio400.Text = d.ToString("F2") + t;
		}

		/// <summary>
		/// 接続口梯子比表示文字列を更新する
		/// </summary>
		/// <param name="sender">The source of the event.</param>
		/// <param name="e">A <see cref="EventArgs">EventArgs</see> that contains the event data.</param>
		private void comboBoxWithUnitSize500_TextChanged(object sender, System.EventArgs e)
		{
			double d = Calc.Round(comboBoxWithUnitSize500.ValueDouble / 1.4, 2);
			string t = "倍";
			this.labelJointRatio500.Text = d.ToString("F2") + t;
		}

		/// <summary>
		/// 接続口梯子比表示文字列を更新する
		/// </summary>
		/// <param name="sender">The source of the event.</param>
		/// <param name="e">A <see cref="EventArgs">EventArgs</see> that contains the event data.</param>
		private void comboBoxWithUnitSize600_TextChanged(object sender, System.EventArgs e)
		{
			double d = Calc.Round(comboBoxWithUnitSize600.ValueDouble / 1.4, 2);
			string t = "倍";
			this.labelJointRatio600.Text = d.ToString("F2") + t;
		}

		/// <summary>
		/// 接続口梯子比表示文字列を更新する
		/// </summary>
		/// <param name="sender">The source of the event.</param>
		/// <param name="e">A <see cref="EventArgs">EventArgs</see> that contains the event data.</param>
		private void comboBoxWithUnitSize601_TextChanged(object sender, System.EventArgs e)
		{
			// Scale 601 has its own combo box and label pair and uses the same base width of 1.4
			// as the other scales.
			double d = Calc.Round(comboBoxWithUnitSize601.ValueDouble / 1.4, 2);
			string t = "倍";
			this.labelJointRatio601.Text = d.ToString("F2") + t;
		}

		/// <summary>
		/// 弁倍率表示文字列を更新する
		/// </summary>
		/// <param name="sender">The source of the event.</param>
		/// <param name="e">A <see cref="EventArgs">EventArgs</see> that contains the event data.</param>
		private void comboBoxWithUnitSizeV10_TextChanged(object sender, System.EventArgs e)
		{
			// The valve size is shown as a multiple of the base width 2.6, rounded to two places;
			// for example 3.9 / 2.6 = 1.50, shown as "1.50倍". Every valve handler repeats this
			// divisor.
			double d = Calc.Round(comboBoxWithUnitSizeV10.ValueDouble / 2.6, 2);
			string t = "倍";
			this.labelValveRatio10.Text = d.ToString("F2") + t;
		}

		/// <summary>
		/// 弁倍率表示文字列を更新する
		/// </summary>
		/// <param name="sender">The source of the event.</param>
		/// <param name="e">A <see cref="EventArgs">EventArgs</see> that contains the event data.</param>
		private void comboBoxWithUnitSizeV20_TextChanged(object sender, System.EventArgs e)
		{
			double d = Calc.Round(comboBoxWithUnitSizeV20.ValueDouble / 2.6, 2);
			string t = "倍";
			this.labelValveRatio20.Text = d.ToString("F2") + t;
		}

		/// <summary>
		/// 弁倍率表示文字列を更新する
		/// </summary>
		/// <param name="sender">The source of the event.</param>
		/// <param name="e">A <see cref="EventArgs">EventArgs</see> that contains the event data.</param>
		private void comboBoxWithUnitSizeV30_TextChanged(object sender, System.EventArgs e)
		{
			double d = Calc.Round(comboBoxWithUnitSizeV30.ValueDouble / 2.6, 2);
			string t = "倍";
			this.labelValveRatio30.Text = d.ToString("F2") + t;
		}

		/// <summary>
		/// 弁倍率表示文字列を更新する
		/// </summary>
		/// <param name="sender">The source of the event.</param>
		/// <param name="e">A <see cref="EventArgs">EventArgs</see> that contains the event data.</param>
		private void comboBoxWithUnitSizeV50_TextChanged(object sender, System.EventArgs e)
		{
			double d = Calc.Round(comboBoxWithUnitSizeV50.ValueDouble / 2.6, 2);
			string t = "倍";
			this.labelValveRatio50.Text = d.ToString("F2") + t;
		}

		/// <summary>
		/// 弁倍率表示文字列を更新する
		/// </summary>
		/// <param name="sender">The source of the event.</param>
		/// <param name="e">A <see cref="EventArgs">EventArgs</see> that contains the event data.</param>
		private void comboBoxWithUnitSizeV60_TextChanged(object sender, System.EventArgs e)
		{
			double d = Calc.Round(comboBoxWithUnitSizeV60.ValueDouble / 2.6, 2);
			string t = "倍";
			this.labelValveRatio60.Text = d.ToString("F2") + t;
		}

		/// <summary>
		/// 弁倍率表示文字列を更新する
		/// </summary>
		/// <param name="sender">The source of the event.</param>
		/// <param name="e">A <see cref="EventArgs">EventArgs</see> that contains the event data.</param>
		private void comboBoxWithUnitSizeV100_TextChanged(object sender, System.EventArgs e)
		{
			double d = Calc.Round(comboBoxWithUnitSizeV100.ValueDouble / 2.6, 2);
			string t = "倍";
			this.labelValveRatio100.Text = d.ToString("F2") + t;
		}

		/// <summary>
		/// 弁倍率表示文字列を更新する
		/// </summary>
		/// <param name="sender">The source of the event.</param>
		/// <param name="e">A <see cref="EventArgs">EventArgs</see> that contains the event data.</param>
		private void comboBoxWithUnitSizeV200_TextChanged(object sender, System.EventArgs e)
		{
			double d = Calc.Round(comboBoxWithUnitSizeV200.ValueDouble / 2.6, 2);
			string t = "倍";
			this.labelValveRatio200.Text = d.ToString("F2") + t;
		}

		/// <summary>
		/// 弁倍率表示文字列を更新する
		/// </summary>
		/// <param name="sender">The source of the event.</param>
		/// <param name="e">A <see cref="EventArgs">EventArgs</see> that contains the event data.</param>
		private void comboBoxWithUnitSizeV300_TextChanged(object sender, System.EventArgs e)
		{
			double d = Calc.Round(comboBoxWithUnitSizeV300.ValueDouble / 2.6, 2);
			string t = "倍";
			this.labelValveRatio300.Text = d.ToString("F2") + t;
		}

		/// <summary>
		/// 弁倍率表示文字列を更新する
		/// </summary>
		/// <param name="sender">The source of the event.</param>
		/// <param name="e">A <see cref="EventArgs">EventArgs</see> that contains the event data.</param>
		private void comboBoxWithUnitSizeV400_TextChanged(object sender, System.EventArgs e)
		{
			double d = Calc.Round(comboBoxWithUnitSizeV400.ValueDouble / 2.6, 2);
			string t = "倍";
			this.labelValveRatio400.Text = d.ToString("F2") + t;
		}

		/// <summary>
		/// 弁倍率表示文字列を更新する
		/// </summary>
		/// <param name="sender">The source of the event.</param>
		/// <param name="e">A <see cref="EventArgs">EventArgs</see> that contains the event data.</param>
		private void comboBoxWithUnitSizeV500_TextChanged(object sender, System.EventArgs e)
		{
			double d = Calc.Round(comboBoxWithUnitSizeV500.ValueDouble / 2.6, 2);
			string t = "倍";
			this.labelValveRatio500.Text = d.ToString("F2") + t;
		}

		/// <summary>
		/// 弁倍率表示文字列を更新する
		/// </summary>
		/// <param name="sender">The source of the event.</param>
		/// <param name="e">A <see cref="EventArgs">EventArgs</see> that contains the event data.</param>
		private void comboBoxWithUnitSizeV600_TextChanged(object sender, System.EventArgs e)
		{
			double d = Calc.Round(comboBoxWithUnitSizeV600.ValueDouble / 2.6, 2);
			string t = "倍";
			this.labelValveRatio600.Text = d.ToString("F2") + t;
		}

		/// <summary>
		/// 弁倍率表示文字列を更新する
		/// </summary>
		/// <param name="sender">The source of the event.</param>
		/// <param name="e">A <see cref="EventArgs">EventArgs</see> that contains the event data.</param>
		private void comboBoxWithUnitSizeV601_TextChanged(object sender, System.EventArgs e)
		{
			// Scale 601 uses the same valve base width of 2.6 as the other scales.
			double d = Calc.Round(comboBoxWithUnitSizeV601.ValueDouble / 2.6, 2);
			string t = "倍";
			this.labelValveRatio601.Text = d.ToString("F2") + t;
		}

		/// <summary>
		/// チェックボックスのチェック状態に従って比率指定のUIを更新する
		/// </summary>
		/// <param name="sender">The source of the event.</param>
		/// <param name="e">A <see cref="EventArgs">EventArgs</see> that contains the event data.</param>
		private void checkBoxValveScaleFlag_CheckedChanged(object sender, System.EventArgs e)
		{
			// The valve scale entry can only be edited while its flag is checked; the stored value
			// is kept while the box is unchecked.
			this.comboBoxWithHeadlineValveScale.Enabled = this.checkBoxValveScaleFlag.Checked;
		}

		/// <summary>
		/// チェックボックスのチェック状態に従って線幅ボタンの enable を更新する
		/// </summary>
		/// <param name="sender">The source of the event.</param>
		/// <param name="e">A <see cref="EventArgs">EventArgs</see> that contains the event data.</param>
		void CheckBoxLayerLineWidth_CheckedChanged(object sender, System.EventArgs e)
		{
			// The line width button is enabled only while the valve layer line width option is
			// checked, so valve widths cannot be edited while the option is off.
			this.buttonLayerLineWidth.Enabled = this.checkBoxValveLayerLineWidth.Checked;
		}

		/// <summary>
		/// 線幅選択ボタンのClickハンドラ．
		/// </summary>
		/// <param name="sender">The source of the event.</param>
		/// <param name="e">A <see cref="EventArgs">EventArgs</see> that contains the event data.</param>
		void ButtonLayerLineWidth_Click(object sender, System.EventArgs e)
		{
			OptionSingleLineWidthVDialog dialog = new OptionSingleLineWidthVDialog();
			// Control values are flushed to the fields before the dialog opens, in the same order
			// as the width button, so unsaved edits in the panel are not lost or overwritten.
			UpdateControlToData();

			// The dialog gets a clone so that a cancelled edit leaves valveWidths unchanged; only
			// an OK result replaces the array.
			dialog.ValveWidths = (short[])this.valveWidths.Clone();

			if(ModalDialog.Show(dialog, this) == DialogResult.OK) {
				// The panel takes over the array the dialog holds, not a copy of it.
				this.valveWidths = dialog.ValveWidths;
			}
		}
#endregion

#region 矩形ダクト
		/// <summary>
		/// チェックボックスのチェック状態に従って真上から見た矩形ダクトの線幅用 UI を更新する
		/// </summary>
		/// <param name="sender">The source of the event.</param>
		/// <param name="e">A <see cref="EventArgs">EventArgs</see> that contains the event data.</param>
		void checkBoxRectDuctPaper_CheckedChanged(object sender, System.EventArgs e)
		{
			// The whole vertical duct panel follows the checkbox, so all of its size controls are
			// disabled together when it is unchecked.
			this.panelVerticalDuct.Enabled = this.checkBoxRectDuctPaper.Checked;
		}

		/// <summary>
		/// VP感知梯子比表示文字列を更新する
		/// </summary>
		/// <param name="sender">The source of the event.</param>
		/// <param name="e">A <see cref="EventArgs">EventArgs</see> that contains the event data.</param>
		private void comboBoxWithUnitSizeVP10_TextChanged(object sender, System.EventArgs e)
		{
			// The vertical duct ratio is built by GetRatioString with a base width of 1.6; for
			// example 2.4 against 1.6 is a ratio of 1.5. The same base is passed in every vertical
			// duct handler.
			this.labelVPRatio10.Text = GetRatioString(this.comboBoxWithUnitSizeVP10.ValueDouble, 1.6);
		}

		/// <summary>
		/// VP感知梯子比表示文字列を更新する
		/// </summary>
		/// <param name="sender">The source of the event.</param>
		/// <param name="e">A <see cref="EventArgs">EventArgs</see> that contains the event data.</param>
		private void comboBoxWithUnitSizeVP20_TextChanged(object sender, System.EventArgs e)
		{
			this.labelVPRatio20.Text = GetRatioString(this.comboBoxWithUnitSizeVP20.ValueDouble, 1.6);
		}

		/// <summary>
		/// VP感知梯子比表示文字列を更新する
		/// </summary>
		/// <param name="sender">The source of the event.</param>
		/// <param name="e">A <see cref="EventArgs">EventArgs</see> that contains the event data.</param>
		private void comboBoxWithUnitSizeVP30_TextChanged(object sender, System.EventArgs e)
		{
			this.labelVPRatio30.Text = GetRatioString(this.comboBoxWithUnitSizeVP30.ValueDouble, 1.6);
		}

		/// <summary>
		/// VP感知梯子比表示文字列を更新する
		/// </summary>
		/// <param name="sender">The source of the event.</param>
		/// <param name="e">A <see cref="EventArgs">EventArgs</see> that contains the event data.</param>
		private void comboBoxWithUnitSizeVP50_TextChanged(object sender, System.EventArgs e)
		{
			this.labelVPRatio50.Text = GetRatioString(this.comboBoxWithUnitSizeVP50.ValueDouble, 1.6);
		}

		/// <summary>
		/// VP感知梯子比表示文字列を更新する
		/// </summary>
		/// <param name="sender">The source of the event.</param>
		/// <param name="e">A <see cref="EventArgs">EventArgs</see> that contains the event data.</param>
		private void comboBoxWithUnitSizeVP60_TextChanged(object sender, System.EventArgs e)
		{
			this.labelVPRatio60.Text = GetRatioString(this.comboBoxWithUnitSizeVP60.ValueDouble, 1.6);
		}

		/// <summary>
		/// VP感知梯子比表示文字列を更新する
		/// </summary>
		/// <param name="sender">The source of the event.</param>
		/// <param name="e">A <see cref="EventArgs">EventArgs</see> that contains the event data.</param>
		private void comboBoxWithUnitSizeVP100_TextChanged(object sender, System.EventArgs e)
		{
			this.labelVPRatio100.Text = GetRatioString(this.comboBoxWithUnitSizeVP100.ValueDouble, 1.6);
		}

		/// <summary>
		/// VP感知梯子比表示文字列を更新する
		/// </summary>
		/// <param name="sender">The source of the event.</param>
		/// <param name="e">A <see cref="EventArgs">EventArgs</see> that contains the event data.</param>
		private void comboBoxWithUnitSizeVP200_TextChanged(object sender, System.EventArgs e)
		{
			this.labelVPRatio200.Text = GetRatioString(this.comboBoxWithUnitSizeVP200.ValueDouble, 1.6);
		}

		/// <summary>
		/// VP感知梯子比表示文字列を更新する
		/// </summary>
		/// <param name="sender">The source of the event.</param>
		/// <param name="e">A <see cref="EventArgs">EventArgs</see> that contains the event data.</param>
		private void comboBoxWithUnitSizeVP300_TextChanged(object sender, System.EventArgs e)
		{
			this.labelVPRatio300.Text = GetRatioString(this.comboBoxWithUnitSizeVP300.ValueDouble, 1.6);
		}

		/// <summary>
		/// VP感知梯子比表示文字列を更新する
		/// </summary>
		/// <param name="sender">The source of the event.</param>
		/// <param name="e">A <see cref="EventArgs">EventArgs</see> that contains the event data.</param>
		private void comboBoxWithUnitSizeVP400_TextChanged(object sender, System.EventArgs e)
		{
			this.labelVPRatio400.Text = GetRatioString(this.comboBoxWithUnitSizeVP400.ValueDouble, 1.6);
		}

		/// <summary>
		/// VP感知梯子比表示文字列を更新する
		/// </summary>
		/// <param name="sender">The source of the event.</param>
		/// <param name="e">A <see cref="EventArgs">EventArgs</see> that contains the event data.</param>
		private void comboBoxWithUnitSizeVP500_TextChanged(object sender, System.EventArgs e)
		{
			this.labelVPRatio500.Text = GetRatioString(this.comboBoxWithUnitSizeVP500.ValueDouble, 1.6);
		}

		/// <summary>
		/// VP感知梯子比表示文字列を更新する
		/// </summary>
		/// <param name="sender">The source of the event.</param>
		/// <param name="e">A <see cref="EventArgs">EventArgs</see> that contains the event data.</param>
		private void comboBoxWithUnitSizeVP600_TextChanged(object sender, System.EventArgs e)
		{
			this.labelVPRatio600.Text = GetRatioString(this.comboBoxWithUnitSizeVP600.ValueDouble, 1.6);
		}

		/// <summary>
		/// VP感知梯子比表示文字列を更新する
		/// </summary>
		/// <param name="sender">The source of the event.</param>
		/// <param name="e">A <see cref="EventArgs">EventArgs</see> that contains the event data.</param>
		private void comboBoxWithUnitSizeVP601_TextChanged(object sender, System.EventArgs e)
		{
			// Scale 601 uses the same vertical duct base width of 1.6 as the other scales.
			this.labelVPRatio601.Text = GetRatioString(this.comboBoxWithUnitSizeVP601.ValueDouble, 1.6);
		}
#endregion
	}
}
