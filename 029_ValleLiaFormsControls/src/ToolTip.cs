using System;
using System.Drawing;
using System.Windows.Forms;

namespace ValleLia.Forms.Controls
{
	/// <summary>
	/// 特定のコントロールに結び付かず、マウスカーソルの右下に出すツールチップ（図面パネルのマウスホバーの文字）。
	/// </summary>
	public class ToolTip : IDisposable
	{
		private ToolStripDropDown dropDown;
		private ToolStripLabel label;

		/// <summary>text をカーソルの右下に出します。出ている時は文字だけを替えて動かします。</summary>
		public void Show(string text)
		{
			if (this.dropDown == null)
			{
				this.label = new ToolStripLabel();
				// The tip must not take the focus from the drawing or close itself on a click.
				this.dropDown = new ToolStripDropDown { AutoClose = false, BackColor = SystemColors.Info };
				this.dropDown.Items.Add(this.label);
			}
			this.label.Text = text;
			Point point = Cursor.Position;
			point.Offset(SystemInformation.CursorSize.Width / 2, SystemInformation.CursorSize.Height / 2);
			this.dropDown.Show(point);
		}

		public void Hide()
		{
			if (this.dropDown != null)
			{
				this.dropDown.Hide();
			}
		}

		public void Dispose()
		{
			if (this.dropDown != null)
			{
				this.dropDown.Dispose();
				this.dropDown = null;
			}
		}
	}
}
