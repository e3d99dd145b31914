using System.Windows.Forms;

using ValleLia.Tools;

namespace ValleLia
{
	public partial class MessageFilter
	{
		/// <summary>
		/// The panel under the pointer becomes the main window's MouseEnterPanel, the one that
		/// scroll and wheel messages go to; the message goes on as it is.
		/// </summary>
		private bool MouseMoveFilterMessage(ref Message m)
		{
			this.mainForm.MouseEnterPanel = FindMouseEnterPanel(m.HWnd);
			return false;
		}

		/// <summary>
		/// A click makes the panel under it the wheel's target too; the click goes on as it is.
		/// </summary>
		private bool MouseDownFilterMessage(ref Message m)
		{
			IMouseEnterPanel panel = FindMouseEnterPanel(m.HWnd);
			if (panel != null)
				this.mainForm.MouseEnterPanel = panel;
			return false;
		}

		private static IMouseEnterPanel FindMouseEnterPanel(System.IntPtr handle)
		{
			for (Control control = Control.FromChildHandle(handle); control != null; control = control.Parent)
			{
				if (control is IMouseEnterPanel panel)
					return panel;
			}
			return null;
		}
	}
}
