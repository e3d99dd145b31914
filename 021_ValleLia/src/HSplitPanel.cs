using System;
using System.Drawing;
using System.Windows.Forms;

namespace ValleLia
{
	/// <summary>
	/// A panel split into a left and a right part side by side (the child window's bottom: the
	/// layout tabs left, the horizontal scroll bar right). Ratio is the left part's share of the
	/// width; the splitter between them moves it; without the right part the left one takes all.
	/// </summary>
	public class HSplitPanel : Panel
	{
		private const int SplitterWidth = 4;

		private readonly Panel panel1 = new Panel();
		private readonly Panel panel2 = new Panel();
		private readonly Splitter splitter = new Splitter();
		private double ratio = 0.5;
		private bool visibleControls2 = true;
		private bool updating;

		public HSplitPanel()
		{
			panel2.Dock = DockStyle.Right;
			splitter.Dock = DockStyle.Right;
			splitter.Width = SplitterWidth;
			splitter.SplitterMoved += (sender, e) => {
				if (!updating && Width > 0)
					ratio = (double)panel1.Width / Width;
			};
			panel1.Dock = DockStyle.Fill;
			Controls.Add(panel1);
			Controls.Add(splitter);
			Controls.Add(panel2);
		}

		/// <summary>The left part's controls.</summary>
		public Control.ControlCollection Controls1 { get { return panel1.Controls; } }

		/// <summary>The right part's controls.</summary>
		public Control.ControlCollection Controls2 { get { return panel2.Controls; } }

		/// <summary>The left part's share of the width, 0 to 1.</summary>
		public double Ratio
		{
			get { return ratio; }
			set
			{
				ratio = System.Math.Max(0.0, System.Math.Min(1.0, value));
				UpdateControl();
			}
		}

		/// <summary>The right part's width.</summary>
		public int Width2 { get { return panel2.Width; } }

		/// <summary>Whether the right part (and the splitter) is shown.</summary>
		public bool VisibleControls2
		{
			get { return visibleControls2; }
			set
			{
				visibleControls2 = value;
				UpdateControl();
			}
		}

		/// <summary>
		/// Lays the parts out again for the panel's width and the ratio.
		/// </summary>
		public void UpdateControl()
		{
			updating = true;
			try
			{
				panel2.Visible = visibleControls2;
				splitter.Visible = visibleControls2;
				if (visibleControls2)
					panel2.Width = System.Math.Max(0, Width - (int)(Width * ratio) - SplitterWidth);
			}
			finally
			{
				updating = false;
			}
		}

		protected override void OnResize(EventArgs eventargs)
		{
			base.OnResize(eventargs);
			UpdateControl();
		}
	}
}
