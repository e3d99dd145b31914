using System.Drawing;
using System.Windows.Forms;

using ValleLia.Forms;
using ValleLia.Tools;

namespace ValleLia
{
	/// <summary>
	/// The quick access toolbar in a small window of its own, for work in floating windows away from
	/// the main window's title bar (Main.FloatingQuickAccessToolBar); it holds the same buttons.
	/// </summary>
	public class QuickAccessFloatingBar : Form
	{
		private readonly QuickAccessToolBar toolBar;

		public QuickAccessFloatingBar(MainForm mainForm)
		{
			Text = "クイックアクセスツールバー";
			FormBorderStyle = FormBorderStyle.FixedToolWindow;
			ShowInTaskbar = false;
			StartPosition = FormStartPosition.Manual;
			Owner = mainForm;

			ToolBarInfo toolBarInfo = new ToolBarInfo();
			toolBarInfo.Load(Application.Directories.Files + "QuickAccessToolBarInfoViewer.xml");
			toolBar = new QuickAccessToolBar();
			toolBar.SetToolBarInfo(toolBarInfo);
			toolBar.Parent = this;
			toolBar.Load();
			toolBar.Dock = DockStyle.Fill;

			ClientSize = new Size(System.Math.Max(toolBar.PreferredSize.Width, 120), toolBar.Height);
			Location = new Point(mainForm.Left + 16, mainForm.Top + 16);
		}

		/// <summary>
		/// The buttons' enabled and checked states, as the main toolbar's.
		/// </summary>
		public void UpdateState()
		{
			toolBar.UpdateState();
		}
	}
}
