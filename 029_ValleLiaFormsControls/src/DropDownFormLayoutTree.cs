/*
 * Drop-down form that shows layouts in a tree, grouped into folders by tab group. The layoutMode
 * flag given to the constructor decides whether layouts are the selectable leaves or whether each
 * layout's viewports sit beneath it as the leaves. The constructor builds the tree, and a caller
 * can then use ExpandAll, SetSelectedNode and CalcBounds to preselect an item and place the form
 * under a cell. A left click on a leaf, or Return on a selected leaf, closes the form, and
 * OnClosed then raises Selected with that leaf's ID unless Escape has set DialogResult to Cancel.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using static ValleLia.Tools.DocumentInformation;
using static ValleLia.Application;

namespace ValleLia.Forms.Controls
{
	public class DropDownFormLayoutTree : Form
	{
		private TreeView treeView;
		private System.ComponentModel.Container components;

		/// <summary>
		/// Fixed at construction; every method below uses it to choose which tree level holds the
		/// selectable items.
		/// </summary>
		private bool layoutMode;
		private Layout[] layouts;

		public DropDownFormLayoutTree(bool layoutMode, Layout[] layouts)
		{
			InitializeComponent();
			FormBorderStyle = FormBorderStyle.FixedToolWindow;

			Application.DpiHelper.SetupDefaultFont(this);

			this.layoutMode = layoutMode;
			this.layouts = layouts;
			// Folder and Viewport nodes use keys from this list, and layout icons are added to it
			// later, one per tab colour.
			treeView.ImageList = Application.SmallImages.CreateImageList(16, 16, new string[] { "Folder", "Layout", "Viewport" });

			if (layoutMode == true)
			{
				SetLayoutTree();
			}
			else
			{
				SetViewportTree();
			}
		}

		protected override void Dispose(bool disposing)
		{
			try
			{
				if (disposing == true)
				{
					if (components != null)
					{
						components.Dispose();
					}
				}
			}
			finally
			{
				base.Dispose(disposing);
			}
		}

		private void InitializeComponent()
		{
			this.treeView = new TreeView();
			this.SuspendLayout();
			// 
			// treeView
			// 
			this.treeView.BorderStyle = System.Windows.Forms.BorderStyle.None;
			this.treeView.Dock = System.Windows.Forms.DockStyle.Fill;
			this.treeView.HideSelection = false;
			this.treeView.Indent = 19;
			this.treeView.Location = new System.Drawing.Point(0, 0);
			this.treeView.Name = "treeView";
			this.treeView.RowsDownButton = null;
			this.treeView.RowsUpButton = null;
			this.treeView.Size = new System.Drawing.Size(284, 284);
			this.treeView.TabIndex = 3;
			this.treeView.NodeMouseClick += new System.Windows.Forms.TreeNodeMouseClickEventHandler(this.TreeView_NodeMouseClick);
			// 
			// DropDownFormLayoutTree
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			this.ClientSize = new System.Drawing.Size(284, 284);
			this.ControlBox = false;
			this.Controls.Add(this.treeView);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "DropDownFormLayoutTree";
			this.ShowIcon = false;
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.Manual;
			this.ResumeLayout(false);
		}

		public event DropDownFormLayoutTreeSelectedEventHandler Selected;

		public void ExpandAll()
		{
			treeView.ExpandAll();
		}

		/// <summary>
		/// Searches only the leaf level for the current mode (second level for layouts, third for
		/// viewports) and selects the node whose tagged ID equals id; if nothing matches, the
		/// selection is left as it was.
		/// </summary>
		public void SetSelectedNode(uint id)
		{
			if (layoutMode == true)
			{
				foreach (TreeNode node in treeView.Nodes)
				{
					foreach (TreeNode child in node.Nodes)
					{
						Layout l = child.Tag as Layout;
						if (l != null)
						{
							if (id == l.ID)
							{
								treeView.SelectedNode = child;
								break;
							}
						}
					}
				}
			}
			else
			{
				foreach (TreeNode node in treeView.Nodes)
				{
					foreach (TreeNode child in node.Nodes)
					{
						foreach (TreeNode grandchild in child.Nodes)
						{
							Viewport v = grandchild.Tag as Viewport;
							if (v != null)
							{
								if (id == v.ID)
								{
									treeView.SelectedNode = grandchild;
									break;
								}
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// Width comes from the rightmost edge of any leaf node, so the tree must already be built
		/// and laid out; the height keeps the form's current height.
		/// </summary>
		public void CalcBounds(System.Drawing.Rectangle cellBounds)
		{
			int maxWidth = 0;
			if (layoutMode == true)
			{
				foreach (TreeNode node in treeView.Nodes)
				{
					foreach (TreeNode child in node.Nodes)
					{
						Rectangle bounds = child.Bounds;
						int width = bounds.Right;
						if (maxWidth < width)
						{
							maxWidth = width;
						}
					}
				}
			}
			else
			{
				foreach (TreeNode node in treeView.Nodes)
				{
					foreach (TreeNode child in node.Nodes)
					{
						foreach (TreeNode grandchild in child.Nodes)
						{
							Rectangle bounds2 = grandchild.Bounds;
							int width = bounds2.Right;
							if (maxWidth < width)
							{
								maxWidth = width;
							}
						}
					}
				}
			}

			Size t = new Size(this.Size.Width, this.Size.Height);
			Size newClientSize = this.ClientSize;
			t.Width -= newClientSize.Width;
			int indentWidth = t.Width + Application.DpiHelper.ToDevice(6);
			// With e.g. a 2-pixel frame, ToDevice(6) giving 6, a 17-pixel scroll bar and a widest
			// leaf ending at 150, the width is 17 + 8 + 150 = 175, which a 200-wide cell then
			// raises to 200.
			t.Width = SystemInformation.VerticalScrollBarWidth + indentWidth + maxWidth;
			if (t.Width < cellBounds.Width)
			{
				t.Width = cellBounds.Width;
			}

			Rectangle bounds3 = ControlPaint.GetDropDownBounds(cellBounds, t);
			Bounds = bounds3;
		}

		private void SetViewportTree()
		{
			// Folders group consecutive layouts that share a TabGroup; a group name that comes
			// back after a different one gets a second folder with the same name.
			TreeNode folder = null;
			foreach (Layout l in layouts)
			{
				if (folder != null)
				{
					string folderName = l.TabGroup;
					if (folder.Name != folderName)
					{
						folder = null;
					}
				}
				if (folder == null)
				{
					folder = new TreeNode();
					folder.Text = l.TabGroup;
					folder.Name = l.TabGroup;
					folder.ImageKey = "Folder";
					folder.SelectedImageKey = "Folder";
					treeView.Nodes.Add(folder);
				}

				TreeNode layout = new TreeNode();
				layout.Text = l.Name;
				layout.Name = l.Name;
				layout.Tag = l;
				// Icons are keyed by tab colour and added to the image list only once, so layouts
				// of the same colour share one image.
				string imageKey = string.Format("LayoutTab({0})", l.TabColor);
				if (!treeView.ImageList.Images.ContainsKey(imageKey))
				{
					treeView.ImageList.Images.Add(imageKey, Application.SmallImages.get_LayoutIcon(l.TabColor));
				}
				layout.ImageKey = imageKey;
				layout.SelectedImageKey = imageKey;
				folder.Nodes.Add(layout);

				// Viewports are added from the last array element to the first, so the tree lists
				// them in reverse order.
				for (int i = l.Viewports.Length - 1; i >= 0; i--)
				{
					TreeNode viewport = new TreeNode();
					viewport.Text = l.Viewports[i].Title;
					viewport.Name = l.Viewports[i].Title;
					viewport.Tag = l.Viewports[i];
					viewport.ImageKey = "Viewport";
					viewport.SelectedImageKey = "Viewport";
					layout.Nodes.Add(viewport);
				}
			}
		}

		private void SetLayoutTree()
		{
			// Builds the same folder and layout nodes as SetViewportTree, but without viewport
			// children.
			TreeNode folder = null;
			foreach (Layout l in layouts)
			{
				if (folder != null)
				{
					string folderName = l.TabGroup;
					if (folder.Name != folderName)
					{
						folder = null;
					}
				}
				if (folder == null)
				{
					folder = new TreeNode();
					folder.Text = l.TabGroup;
					folder.Name = l.TabGroup;
					folder.ImageKey = "Folder";
					folder.SelectedImageKey = "Folder";
					treeView.Nodes.Add(folder);
				}

				TreeNode layout = new TreeNode();
				layout.Text = l.Name;
				layout.Name = l.Name;
				layout.Tag = l;
				string imageKey = string.Format("LayoutTab({0})", l.TabColor);
				if (!treeView.ImageList.Images.ContainsKey(imageKey))
				{
					treeView.ImageList.Images.Add(imageKey, Application.SmallImages.get_LayoutIcon(l.TabColor));
				}
				layout.ImageKey = imageKey;
				layout.SelectedImageKey = imageKey;
				folder.Nodes.Add(layout);
			}
		}

		protected override bool ProcessDialogKey(Keys keyData)
		{
			switch (keyData)
			{
			// Return closes the form only when a leaf for the current mode is selected, and the
			// key is consumed either way, so Return on a folder does nothing.
			case Keys.Return:
				if (treeView.SelectedNode != null)
				{
					if (layoutMode == true)
					{
						if (treeView.SelectedNode.Tag is Layout)
						{
							Close();
						}
					}
					else
					{
						if (treeView.SelectedNode.Tag is Viewport)
						{
							Close();
						}
					}
				}
				return true;
			case Keys.Escape:
				// Setting Cancel before closing is what stops OnClosed from raising Selected.
				DialogResult = DialogResult.Cancel;
				Close();
				return true;
			default:
				return base.ProcessDialogKey(keyData);
			}
		}

		protected override void OnShown(EventArgs e)
		{
			base.OnShown(e);
			Application.FormManager.AddDropDown(this);
		}

		protected override void OnClosed(EventArgs e)
		{
			base.OnClosed(e);
			Application.FormManager.Remove(this);

			// Return and clicks close the form without setting DialogResult, so those closes
			// report the selected leaf's ID through Selected.
			if (DialogResult != DialogResult.Cancel && treeView.SelectedNode != null && treeView.SelectedNode.Tag != null)
			{
				if (layoutMode == true)
				{
					Layout layout = treeView.SelectedNode.Tag as Layout;
					if (layout != null)
					{
						if (Selected != null)
						{
							Selected(this, layout.ID);
						}
					}
				}
				else
				{
					Viewport viewport = treeView.SelectedNode.Tag as Viewport;
					if (viewport != null)
					{
						if (Selected != null)
						{
							Selected(this, viewport.ID);
						}
					}
				}
			}
		}

		private void TreeView_NodeMouseClick(object sender, TreeNodeMouseClickEventArgs e)
		{
			if (e.Button != MouseButtons.Left)
			{
				return;
			}

			TreeNode node = e.Node;
			if (node == null)
			{
				return;
			}

			// Clicks outside the node's bounds rectangle are ignored, so only a click on the node
			// itself selects it.
			Rectangle bounds = node.Bounds;
			if (!bounds.Contains(e.X, e.Y))
			{
				return;
			}

			if (layoutMode == true)
			{
				if (node.Tag is Layout)
				{
					treeView.SelectedNode = e.Node;
					// Close is queued with BeginInvoke, so it runs after this click handler
					// returns rather than inside it.
					BeginInvoke(new InvokeDelegate(Close));
				}
			}
			else
			{
				if (node.Tag is Viewport)
				{
					treeView.SelectedNode = e.Node;
					BeginInvoke(new InvokeDelegate(Close));
				}
			}
		}
	}
}
