/*
 * Builds, in code, a fixed-size modal dialog with one labelled NumericUpDown per scale name, plus
 * OK and Cancel buttons set as the accept and cancel buttons. Widths go through the protected
 * Widths property, which copies an array into the boxes on set and reads them back as a new array
 * on get. The subclasses only change the caption and expose Widths under their own property name.
 * Callers set the widths, show the dialog, and read them back after OK.
 */
using System.Drawing;
using System.Windows.Forms;

namespace ValleLia.Entities.Facility
{
	/// <summary>
	/// 単線記号(ひげ)の描線幅を尺度ごとに設定するダイアログ
	/// </summary>
	public class OptionSingleLineWidthDialog : Form
	{
		/// <summary>尺度の並び(SingleLinePurposeSymbolPenWidth の添字順)</summary>
		private static readonly string[] scaleNames = { "1/10", "1/20", "1/30", "1/50", "1/60", "1/100", "1/200", "1/300", "1/400", "1/500", "1/600", "その他" };

		private readonly NumericUpDown[] widthBoxes = new NumericUpDown[scaleNames.Length];

		public OptionSingleLineWidthDialog() : this("ひげの線幅")
		{
		}

		protected OptionSingleLineWidthDialog(string caption)
		{
			Text = caption;
			FormBorderStyle = FormBorderStyle.FixedDialog;
			MaximizeBox = false;
			MinimizeBox = false;
			ShowInTaskbar = false;
			StartPosition = FormStartPosition.CenterParent;
			// Each row takes 26 pixels, so 12 scales take 312 and the 48 extra hold the button
			// row, giving a 360-pixel-high client area.
			ClientSize = new Size(200, scaleNames.Length * 26 + 48);

			for (int i = 0; i < scaleNames.Length; i++)
			{
				Label label = new Label();
				label.Text = scaleNames[i];
				label.Location = new System.Drawing.Point(12, 14 + i * 26);
				label.Size = new Size(70, 20);
				Controls.Add(label);

				NumericUpDown box = new NumericUpDown();
				// The range matches short, so the cast back to short in the Widths getter stays in
				// range.
				box.Minimum = short.MinValue;
				box.Maximum = short.MaxValue;
				box.Location = new System.Drawing.Point(90, 12 + i * 26);
				box.Size = new Size(96, 20);
				Controls.Add(box);
				widthBoxes[i] = box;
			}

			Button buttonOK = new Button();
			buttonOK.Text = "OK";
			buttonOK.DialogResult = DialogResult.OK;
			buttonOK.Location = new System.Drawing.Point(30, scaleNames.Length * 26 + 16);
			Controls.Add(buttonOK);
			Button buttonCancel = new Button();
			buttonCancel.Text = "キャンセル";
			buttonCancel.DialogResult = DialogResult.Cancel;
			buttonCancel.Location = new System.Drawing.Point(112, scaleNames.Length * 26 + 16);
			Controls.Add(buttonCancel);
			AcceptButton = buttonOK;
			CancelButton = buttonCancel;
		}

		/// <summary>
		/// 尺度ごとの描線幅(1/10 ～ 1/600、その他の 12 個)
		/// </summary>
		public short[] HigeWidths
		{
			get { return Widths; }
			set { Widths = value; }
		}

		protected short[] Widths
		{
			get
			{
				short[] widths = new short[widthBoxes.Length];
				for (int i = 0; i < widthBoxes.Length; i++)
				{
					widths[i] = (short)widthBoxes[i].Value;
				}
				return widths;
			}
			set
			{
				for (int i = 0; i < widthBoxes.Length; i++)
				{
					// A null or short array leaves 0 in the remaining boxes, and entries past the
					// twelfth are ignored.
					short width = value != null && i < value.Length ? value[i] : (short)0;
					widthBoxes[i].Value = width;
				}
			}
		}
	}
}
