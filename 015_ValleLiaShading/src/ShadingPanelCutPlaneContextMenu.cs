namespace ValleLia.Shading
{
	using System;
	using System.Drawing;
	using System.Windows.Forms;
	using ToolStripMenuItem = System.Windows.Forms.ToolStripMenuItem;

	/// <summary>
	/// The pop-up menu over the icon of the cut plane being edited: its layers, deleting it, and
	/// deleting every cut plane.
	/// </summary>
	public class ShadingPanelCutPlaneContextMenu : ContextMenuStrip
	{
		public event EventHandler LayerButtonClick;
		public event EventHandler DeleteButtonClick;
		public event EventHandler DeleteAllButtonClick;

		/// <summary>The menu closed (whatever was chosen).</summary>
		public new event EventHandler Closed;

		public ShadingPanelCutPlaneContextMenu()
		{
			this.Items.Add(this.CreateItem("レイヤの設定", () => this.LayerButtonClick));
			this.Items.Add(this.CreateItem("削除", () => this.DeleteButtonClick));
			this.Items.Add(new ToolStripSeparator());
			this.Items.Add(this.CreateItem("すべての断面カットを削除", () => this.DeleteAllButtonClick));
			base.Closed += (sender, e) =>
			{
				EventHandler handler = this.Closed;
				if (handler != null)
				{
					handler(this, EventArgs.Empty);
				}
			};
		}

		private ToolStripMenuItem CreateItem(string text, Func<EventHandler> handler)
		{
			var item = new ToolStripMenuItem(text);
			item.Click += (sender, e) =>
			{
				EventHandler h = handler();
				if (h != null)
				{
					h(this, EventArgs.Empty);
				}
			};
			return item;
		}

		/// <summary>Shows the menu at its Bounds (screen coordinates).</summary>
		public void Show(Control owner)
		{
			base.Show(owner, owner.PointToClient(this.Bounds.Location));
		}
	}
}
