using System;
using System.Drawing;
using System.Windows.Forms;

namespace ValleLia.Shading
{
	/// <summary>
	/// The drop-down of the parts panel that lists the parts of a floor cell that did not fit in
	/// it, as links; a click on one raises LinkClicked with the link as sender (its Tag is the
	/// part, its Name the row) and closes the drop-down.
	/// </summary>
	public class ShadingPartsPanelDropDown : Form
	{
		private const int RowHeight = 18;
		private const int ColumnWidth = 120;

		public event EventHandler LinkClicked;

		public ShadingPartsPanelDropDown()
		{
			this.FormBorderStyle = FormBorderStyle.FixedToolWindow;
			this.ControlBox = false;
			this.ShowInTaskbar = false;
			this.StartPosition = FormStartPosition.Manual;
			this.AutoScroll = true;
			this.ClientSize = new Size(ColumnWidth + 8, RowHeight + 8);
			Application.DpiHelper.SetupDefaultFont(this);
		}

		/// <summary>Adds a link at a row and column of the list; the drop-down grows to hold it.</summary>
		public void AddLinkLabel(object tag, string text, int row, int column)
		{
			LinkLabel linkLabel = new LinkLabel();
			linkLabel.Text = text;
			linkLabel.Tag = tag;
			linkLabel.Name = row.ToString();
			linkLabel.AutoSize = true;
			linkLabel.Location = new Point(4 + column * ColumnWidth, 4 + row * RowHeight);
			linkLabel.LinkClicked += (sender, e) =>
			{
				this.LinkClicked?.Invoke(sender, EventArgs.Empty);
				this.Close();
			};
			this.Controls.Add(linkLabel);
			int width = System.Math.Max(this.ClientSize.Width, 4 + (column + 1) * ColumnWidth + 4);
			int height = System.Math.Min(System.Math.Max(this.ClientSize.Height, 4 + (row + 1) * RowHeight + 4), 400);
			this.ClientSize = new Size(width, height);
		}

		protected override void OnDeactivate(EventArgs e)
		{
			base.OnDeactivate(e);
			this.Close();
		}

		protected override void OnClosed(EventArgs e)
		{
			base.OnClosed(e);
			this.Dispose();
		}
	}
}
