/*
 * Shows the registered colours in a palette and opens the system colour dialog for any other
 * colour. The result is kept in one uint field, color. Both the palette selection and the RGB
 * button write this field, and ShowColor redraws the label from it. ColorLabel_Paint draws a
 * swatch in the blank space at the start of the label. OK is enabled only once a colour is chosen.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using ValleLia.Forms.Controls;
using Label = System.Windows.Forms.Label;

namespace ValleLia.Forms
{
	/// <summary>
	/// 色の選択ダイアログ: a registered colour (number 1 to 255 of Application.Colors) from the palette,
	/// or any colour through the RGB button. Color holds the number, or 0xFFrrggbb for an RGB colour
	/// (the print pen colour table's form); 0 means none chosen.
	/// </summary>
	public class ColorDialog : Form
	{
		private ColorPalette colorPalette;
		private Label colorLabel;
		private Button rgbButton;
		private Button okButton;
		private Button cancelButton;
		private uint color;

		public ColorDialog()
		{
			try
			{
				colorPalette = new ColorPalette();
				colorLabel = new Label();
				rgbButton = new Button();
				okButton = new Button();
				cancelButton = new Button();
				SuspendLayout();
				colorPalette.Colors = ValleLia.Application.Colors;
				colorPalette.SelectByClick = true;
				colorPalette.SetBounds(12, 12, 369, 223);
				colorPalette.SelectedColorChanged += ColorPalette_SelectedColorChanged;
				colorPalette.DoubleClick += ColorPalette_DoubleClick;
				colorLabel.AutoEllipsis = true;
				colorLabel.BorderStyle = BorderStyle.Fixed3D;
				colorLabel.TextAlign = ContentAlignment.MiddleLeft;
				colorLabel.SetBounds(12, 243, 288, 24);
				colorLabel.Paint += ColorLabel_Paint;
				rgbButton.Text = "RGB...";
				rgbButton.SetBounds(306, 243, 75, 24);
				rgbButton.Click += RgbButton_Click;
				okButton.Text = "OK";
				okButton.DialogResult = DialogResult.OK;
				okButton.SetBounds(225, 279, 75, 24);
				cancelButton.Text = "キャンセル";
				cancelButton.DialogResult = DialogResult.Cancel;
				cancelButton.SetBounds(306, 279, 75, 24);
				AutoScaleMode = AutoScaleMode.Dpi;
				ClientSize = new Size(393, 315);
				FormBorderStyle = FormBorderStyle.FixedDialog;
				MaximizeBox = false;
				MinimizeBox = false;
				ShowInTaskbar = false;
				StartPosition = FormStartPosition.CenterParent;
				AcceptButton = okButton;
				CancelButton = cancelButton;
				Controls.Add(colorPalette);
				Controls.Add(colorLabel);
				Controls.Add(rgbButton);
				Controls.Add(okButton);
				Controls.Add(cancelButton);
				ResumeLayout(false);
				// At this point color is 0, so the label is empty and OK starts disabled.
				ShowColor();
			}
			catch
			{
				// If building the form fails, it is disposed and the exception is rethrown, so no
				// half-built form is left open.
				Dispose(true);
				throw;
			}
		}

		/// <summary>
		/// 選ばれている色: 1 to 255 a registered colour, 0xFFrrggbb an RGB colour, 0 none
		/// </summary>
		public uint Color
		{
			get { return color; }
			set
			{
				color = value;
				// The palette marks a registered colour only; an RGB colour stands in the label alone.
				colorPalette.SelectedColor = IsRgb(value) || value == 0 ? -1 : (int)value;
				ShowColor();
			}
		}

		private static bool IsRgb(uint value)
		{
			// A colour is RGB when its top byte is all ones. Numbers 1 to 255 never have this, so
			// the two forms cannot be confused.
			return (value & 0xff000000) == 0xff000000;
		}

		private System.Drawing.Color DrawnColor
		{
			get
			{
				if (IsRgb(color))
					return System.Drawing.Color.FromArgb((int)color);
				// A number that is not a valid palette index gives Empty. With Empty, ShowColor
				// writes no text and ColorLabel_Paint draws no swatch.
				if (colorPalette.Colors != null && colorPalette.Colors.IsEnableIndex((int)color))
					return colorPalette.Colors[(int)color].Color;
				return System.Drawing.Color.Empty;
			}
		}

		private void ShowColor()
		{
			System.Drawing.Color c = DrawnColor;
			string text = string.Empty;
			if (IsRgb(color))
				text = string.Format("RGB( {0} , {1} , {2} )", c.R, c.G, c.B);
			else if (!c.IsEmpty)
				text = string.Format("{0}: {1} RGB( {2} , {3} , {4} )", color, colorPalette.Colors[(int)color].Name, c.R, c.G, c.B);
			// The swatch is drawn left of the text (see ColorLabel_Paint).
			colorLabel.Text = "       " + text;
			colorLabel.Invalidate();
			okButton.Enabled = color != 0;
		}

		private void ColorLabel_Paint(object sender, PaintEventArgs e)
		{
			System.Drawing.Color c = DrawnColor;
			if (c.IsEmpty)
				return;
			// The swatch is twice as wide as it is high, with a 3-pixel margin. For example, a
			// label whose inside is 20 pixels high gets a 28 by 14 swatch at (3, 3).
			int h = colorLabel.ClientSize.Height - 6;
			var rect = new System.Drawing.Rectangle(3, 3, h * 2, h);
			// Alpha is forced to 255, so a palette entry with a lower alpha is still painted
			// solid.
			using (var brush = new SolidBrush(System.Drawing.Color.FromArgb(255, c)))
				e.Graphics.FillRectangle(brush, rect);
			e.Graphics.DrawRectangle(SystemPens.ControlText, rect);
		}

		private void ColorPalette_SelectedColorChanged(object sender, EventArgs e)
		{
			int no = colorPalette.SelectedColor;
			// Indexes outside 1 to 255 are ignored, such as the -1 that the Color setter gives for
			// an RGB colour, so the RGB choice stays in place.
			if (no >= 1 && no <= 255)
			{
				color = (uint)no;
				ShowColor();
			}
		}

		private void ColorPalette_DoubleClick(object sender, EventArgs e)
		{
			if (colorPalette.SelectedColor >= 1 && colorPalette.SelectedColor <= 255)
				DialogResult = DialogResult.OK;
		}

		private void RgbButton_Click(object sender, EventArgs e)
		{
			using (var diag = new System.Windows.Forms.ColorDialog())
			{
				System.Drawing.Color c = DrawnColor;
				if (!c.IsEmpty)
					diag.Color = c;
				diag.FullOpen = true;
				// The user's custom colours are loaded here and saved back only when the dialog is
				// closed with OK.
				diag.CustomColors = RGBColorPalette.LoadCustomColor();
				if (ValleLia.Application.ModalDialog.Show(diag, this) == DialogResult.OK)
				{
					RGBColorPalette.SaveCustomColor(diag.CustomColors);
					// The RGB part is kept and the top byte is set to 0xFF so that IsRgb
					// recognises it. Going through the Color setter also clears the palette
					// selection.
					Color = 0xff000000 | ((uint)diag.Color.ToArgb() & 0x00ffffff);
				}
			}
		}
	}
}
