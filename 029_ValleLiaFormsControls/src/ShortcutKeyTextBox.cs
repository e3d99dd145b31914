/*
 * A text box that shows the key combination last pressed instead of typed text, clears itself for
 * keys the application marks as disabled, and swallows right-button-up messages outside its client
 * area after releasing mouse capture.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

using ValleLia.Tools;

namespace ValleLia.Forms.Controls
{
	public class ShortcutKeyTextBox : TextBox
	{

		protected override void OnKeyDown(KeyEventArgs e)
		{

			e.Handled = true;

			if (!ValleLia.Application.ShortcutKeys.IsDisableKey(e.KeyCode))
			{

				string s = ValleLia.Tools.ShortcutKeys.KeyToString(e.Control, e.Shift, e.Alt, e.KeyCode);

				this.Text = s;

			}
			else
			{
				this.Text = "";
			}

		}

		protected override void OnKeyPress(KeyPressEventArgs e)
		{

			e.Handled = true;

		}

		protected override void WndProc(ref Message m)
		{

			if (m.Msg == (int)ValleLia.Application.WM.RBUTTONUP)
			{

				long p = m.LParam.ToInt64();

				// The low and high 16 bits of lParam hold the x and y client coordinates.
				int x = (int)p & 0xFFFF;

				int y = (int)(p >> 16) & 0xFFFF;

				Point pt = new Point(x, y);

				if (!this.ClientRectangle.Contains(pt))
				{
					this.Capture = false;

					return;
				}
			}

			base.WndProc(ref m);

		}

	}
}
