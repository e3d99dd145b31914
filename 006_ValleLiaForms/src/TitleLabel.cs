/*
 * Draws the normal label first, then a one-pixel line across the full width on its last pixel row.
 */
using System.Drawing;
using System.Windows.Forms;

namespace ValleLia.Forms.Controls
{
	/// <summary>
	/// 設定画面の見出しラベル。文字の下に区切り線を引く。
	/// </summary>
	public class TitleLabel : Label
	{
		protected override void OnPaint(PaintEventArgs e)
		{
			base.OnPaint(e);
			// 区切り線は下端に、文字色で 1 本引く
			using (Pen pen = new Pen(ForeColor))
			{
				int y = ClientSize.Height - 1;
				e.Graphics.DrawLine(pen, 0, y, ClientSize.Width, y);
			}
		}
	}
}
