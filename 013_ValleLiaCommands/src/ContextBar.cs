using System;
using System.Drawing;
using System.Windows.Forms;
using ValleLia.Tools;

namespace ValleLia.Commands
{
	/// <summary>
	/// The context bar: a small bar of the selection's operations (the whole route, a straight
	/// route, the route between two picks, the same parts, the same circuit number) shown just
	/// above a context menu or context form while something is selected. Only the operations the
	/// selection allows get a button; a button runs its operation on the selection and closes the
	/// bar. The bar closes with the menu or form it stands by.
	/// </summary>
	public class ContextBar : Form
	{
		// The operations of SelectEntity the bar offers, with their captions.
		private static readonly string[,] operations =
		{
			{ "RouteAll", "ルート全体" },
			{ "RouteStraight", "直線ルート" },
			{ "RouteBetween", "2点間ルート" },
			{ "SameParts", "同じ部材" },
			{ "SameCircuitNumber", "同じ回路番号" },
		};

		private readonly ToolStrip toolStrip = new ToolStrip();
		private Control parentControl;
		private SelectEntity selectEntity;

		public ContextBar()
		{
			this.FormBorderStyle = FormBorderStyle.None;
			this.ShowInTaskbar = false;
			this.StartPosition = FormStartPosition.Manual;
			this.AutoSize = true;
			this.AutoSizeMode = AutoSizeMode.GrowAndShrink;
			this.toolStrip.GripStyle = ToolStripGripStyle.Hidden;
			this.toolStrip.Dock = DockStyle.Fill;
			this.toolStrip.MouseLeave += ToolStrip_MouseLeave;
			this.Controls.Add(this.toolStrip);
		}

		/// <summary>The bar is not activated when it shows, so the menu keeps the focus.</summary>
		protected override bool ShowWithoutActivation { get { return true; } }

		/// <summary>The menu or form the bar stands by; when it closes or hides, so does the bar.</summary>
		public void SetParent(Control parent)
		{
			this.parentControl = parent;
			if (parent == null)
			{
				return;
			}
			parent.VisibleChanged += Parent_VisibleChanged;
			parent.Disposed += Parent_Closed;
			Form form = parent as Form;
			if (form != null)
			{
				form.FormClosed += Parent_Closed;
			}
			ToolStripDropDown dropDown = parent as ToolStripDropDown;
			if (dropDown != null)
			{
				dropDown.Closed += Parent_Closed;
			}
		}

		/// <summary>One button for each operation the selection allows now.</summary>
		public void SetupButton(SelectEntity selectEntity)
		{
			this.selectEntity = selectEntity;
			this.toolStrip.Items.Clear();
			if (selectEntity == null)
			{
				return;
			}
			for (int i = 0; i < operations.GetLength(0); i++)
			{
				CommandStatus status = new CommandStatus();
				selectEntity.OperationStatus(operations[i, 0], status);
				if (!status.Enabled || status.Hide)
				{
					continue;
				}
				ToolStripButton button = new ToolStripButton(operations[i, 1]);
				button.Tag = operations[i, 0];
				button.Click += Button_Click;
				this.toolStrip.Items.Add(button);
			}
		}

		/// <summary>Shows the bar just above the menu or form it stands by, when it has a button.</summary>
		public new void Show(IWin32Window owner)
		{
			if (this.toolStrip.Items.Count == 0)
			{
				this.Dispose();
				return;
			}
			Size size = this.toolStrip.PreferredSize;
			this.ClientSize = size;
			if (this.parentControl != null)
			{
				Rectangle bounds = this.parentControl.RectangleToScreen(this.parentControl.ClientRectangle);
				this.Location = new Point(bounds.Left, bounds.Top - size.Height);
			}
			else
			{
				this.Location = Control.MousePosition;
			}
			if (owner != null)
			{
				base.Show(owner);
			}
			else
			{
				base.Show();
			}
		}

		private void Button_Click(object sender, EventArgs e)
		{
			ToolStripItem item = sender as ToolStripItem;
			if (item != null && this.selectEntity != null)
			{
				this.selectEntity.Operation((string)item.Tag, null);
			}
			this.Close();
		}

		private void Parent_VisibleChanged(object sender, EventArgs e)
		{
			Control parent = sender as Control;
			if (parent != null && !parent.Visible)
			{
				Parent_Closed(sender, e);
			}
		}

		private void Parent_Closed(object sender, EventArgs e)
		{
			if (this.parentControl != null)
			{
				this.parentControl.VisibleChanged -= Parent_VisibleChanged;
				this.parentControl.Disposed -= Parent_Closed;
				this.parentControl = null;
			}
			// A menu also closes when the bar itself is clicked: the bar then stays for the click,
			// and goes once the pointer leaves it.
			if (!this.IsDisposed && !this.Bounds.Contains(Control.MousePosition))
			{
				this.Close();
			}
		}

		private void ToolStrip_MouseLeave(object sender, EventArgs e)
		{
			if (this.parentControl == null && !this.IsDisposed)
			{
				this.Close();
			}
		}
	}
}
