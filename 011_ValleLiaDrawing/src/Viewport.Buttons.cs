using System;
using System.Windows.Forms;

namespace ValleLia.Drawing
{
	public partial class Viewport
	{
		/// <summary>
		/// The tool tip of the viewport button under the mouse (HotButton), or null when the mouse is on
		/// no button.
		/// </summary>
		public string GetToolTipText()
		{
			switch (HotButton)
			{
				case HotButtonFlags.Menu: return "メニュー";
				case HotButtonFlags.Resize: return "ビューポートのサイズ変更";
				case HotButtonFlags.Lock: return Lock ? "ビューポートのロック解除" : "ビューポートのロック";
				case HotButtonFlags.PopDrawRange: return "前の表示範囲に戻す";
				case HotButtonFlags.RotateRight: return "右に回転";
				case HotButtonFlags.RotateLeft: return "左に回転";
				case HotButtonFlags.Up: return "上から見る";
				case HotButtonFlags.Down: return "下から見る";
				case HotButtonFlags.Right: return "右から見る";
				case HotButtonFlags.Left: return "左から見る";
				case HotButtonFlags.Front: return "表から見る";
				case HotButtonFlags.Back: return "裏から見る";
				case HotButtonFlags.Spuit: return "ビューのスポイト";
				case HotButtonFlags.Distance: return "位置と距離";
				case HotButtonFlags.SHOW_ALL: return "断面ビューマークの表示";
				case HotButtonFlags.ReductionM:
				case HotButtonFlags.ReductionLc:
				case HotButtonFlags.ReductionLr:
				case HotButtonFlags.ReductionS:
					return "余白を縮める";
				case HotButtonFlags.EnlargementL:
				case HotButtonFlags.EnlargementM:
				case HotButtonFlags.EnlargementS:
				case HotButtonFlags.EnlargementSs:
					return "余白を広げる";
				default: return null;
			}
		}

		/// <summary>
		/// The viewport's menu (its Menu button) at the mouse on the drawing panel: the viewport's own
		/// commands, as its buttons run them.
		/// </summary>
		public void ShowContextMenu(DrawingPanel drawingPanel)
		{
			ContextMenuStrip menu = new ContextMenuStrip();
			AddMenuItem(menu, "ビューポートのサイズ変更", "Cmd.Drawing.ViewportResize|" + ID);
			AddMenuItem(menu, Lock ? "ビューポートのロック解除" : "ビューポートのロック", (Lock ? "Cmd.Drawing.ViewportLock.Reset" : "Cmd.Drawing.ViewportLock") + "|" + ID);
			AddMenuItem(menu, "前の表示範囲に戻す", "Child.PopDrawRange");
			// The menu is thrown away once it has closed.
			menu.Closed += (sender, e) => menu.BeginInvoke(new Action(menu.Dispose));
			Application.ContextMenu.Show(menu, drawingPanel, drawingPanel.PointToClient(System.Windows.Forms.Cursor.Position));
		}

		private static void AddMenuItem(ContextMenuStrip menu, string text, string command)
		{
			ToolStripMenuItem item = new ToolStripMenuItem(text);
			item.Click += (sender, e) => Application.MainForm.OnCommand(command);
			menu.Items.Add(item);
		}
	}
}
