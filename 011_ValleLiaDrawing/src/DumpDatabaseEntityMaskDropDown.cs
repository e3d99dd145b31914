/*
 * Shows a drop-down form with a checkbox tree of entity types, grouped under category nodes built
 * from each entity's dotted category path. The constructor seeds the leaf check states from a
 * dictionary keyed by entity ID, and each category ends up checked when any child is checked. A
 * user check spreads down to all descendants and up through the ancestors. The buttons and the
 * menu item set many nodes at once. When the form closes, MaskChanged is raised before the form
 * leaves the form manager, so handlers can read CheckedEntityTypes, which walks the tree and
 * returns each leaf's state by ID.
 */
using ValleLia.Forms.Controls;
using ValleLia.Tools;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using ContextMenuStrip = System.Windows.Forms.ContextMenuStrip;
using ToolStripMenuItem = System.Windows.Forms.ToolStripMenuItem;

namespace ValleLia.Drawing
{
	public class DumpDatabaseEntityMaskDropDown : Form
	{
		private ValleLia.Forms.Controls.TreeView entityMaskTreeView;

		private Button allOffButton;

		private Button allButton;

		private FlatButton selectCategoryButton;

		private ContextMenuStrip contextMenuStrip;

		private ToolStripMenuItem questionFittingToolStripMenuItem;

		private IContainer components;

		public event EventHandler MaskChanged;

		public Dictionary<string, bool> CheckedEntityTypes
		{
			get
			{
				Dictionary<string, bool> dictionary = new Dictionary<string, bool>();
				// Every read builds a new dictionary. Only nodes whose ImageKey is "EntityType"
				// are collected, so category nodes never appear in the result.
				GetCheckedEntityTypes(entityMaskTreeView.Nodes, dictionary);
				return dictionary;
			}
		}

		public DumpDatabaseEntityMaskDropDown(Dictionary<string, bool> checkedEntityTypes)
		{
			InitializeComponent();
			entityMaskTreeView.ImageList = Application.SmallImages.CreateImageList(16, 16, "EntityCategory", "EntityType");
			foreach (EntityInfo value in Application.EntityInfos.Values)
			{
				// Entities with the default category type, or marked NotUse, get no node at all,
				// so their IDs never appear in CheckedEntityTypes.
				if (value.CategoryType != default(EntityInfo.CategoryTypes) && !value.NotUse)
				{
					// Category is a valvavan-separated path, so "A.B" nests category B under A. Find
					// searches only the current level, so a category that already exists there is
					// reused rather than added twice.
					string[] array = value.Category.Split('.');
					TreeNodeCollection nodes = entityMaskTreeView.Nodes;
					TreeNode treeNode = null;
					int partIndex = 0;
					while (partIndex < array.Length)
					{
						string text = array[partIndex];
						TreeNode[] found = nodes.Find(text, false);
						if (found.Length != 0)
						{
							treeNode = found[0];
						}
						else
						{
							treeNode = nodes.Add(text, text);
							treeNode.ImageKey = "EntityCategory";
							treeNode.SelectedImageKey = treeNode.ImageKey;
						}
						nodes = treeNode.Nodes;
						partIndex++;
					}
					if (treeNode != null)
					{
						string name = value.Name;
						string iD = value.ID;
						// The node key and Name are both the entity ID, while the display text is
						// its Name; GetCheckedEntityTypes and the Find by ID rely on the ID being
						// stored here.
						TreeNode treeNode2 = treeNode.Nodes.Add(iD, name);
						treeNode2.Name = value.ID;
						treeNode2.ImageKey = "EntityType";
						treeNode2.SelectedImageKey = treeNode2.ImageKey;
						bool value2;
						// An ID missing from the dictionary leaves the leaf unchecked.
						if (checkedEntityTypes.TryGetValue(treeNode2.Name, out value2))
						{
							treeNode2.Checked = value2;
						}
						// Called after each leaf so the categories above it reflect the seeded
						// states from the start.
						SetParentNodeCheck(treeNode2);
					}
				}
			}
		}

		private void InitializeComponent()
		{
			components = new Container();
			entityMaskTreeView = new ValleLia.Forms.Controls.TreeView();
			allOffButton = new Button();
			allButton = new Button();
			selectCategoryButton = new FlatButton();
			contextMenuStrip = new ContextMenuStrip(components);
			questionFittingToolStripMenuItem = new ToolStripMenuItem();
			contextMenuStrip.SuspendLayout();
			SuspendLayout();
			// 
			// entityMaskTreeView
			// 
			entityMaskTreeView.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
			entityMaskTreeView.CheckBoxes = true;
			entityMaskTreeView.ItemHeight = 16;
			entityMaskTreeView.Location = new Point(0, 0);
			entityMaskTreeView.Name = "entityMaskTreeView";
			entityMaskTreeView.RowsDownButton = null;
			entityMaskTreeView.RowsUpButton = null;
			entityMaskTreeView.Size = new Size(287, 318);
			entityMaskTreeView.TabIndex = 2;
			entityMaskTreeView.AfterCheck += EntityMaskTreeView_AfterCheck;
			// 
			// allOffButton
			// 
			allOffButton.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
			allOffButton.ImeMode = ImeMode.NoControl;
			allOffButton.Location = new Point(79, 320);
			allOffButton.Name = "allOffButton";
			allOffButton.Size = new Size(75, 23);
			allOffButton.Text = "すべて解除";
			allOffButton.UseVisualStyleBackColor = true;
			allOffButton.Click += AllOffButton_Click;
			// 
			// allButton
			// 
			allButton.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
			allButton.ImeMode = ImeMode.NoControl;
			allButton.Location = new Point(2, 320);
			allButton.Name = "allButton";
			allButton.Size = new Size(75, 23);
			allButton.Text = "すべて選択";
			allButton.UseVisualStyleBackColor = true;
			allButton.Click += AllButton_Click;
			// 
			// selectCategoryButton
			// 
			selectCategoryButton.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
			selectCategoryButton.ButtonText = "属性で選択";
			selectCategoryButton.DropDownButton = true;
			selectCategoryButton.FlatStyle = false;
			selectCategoryButton.ImeMode = ImeMode.NoControl;
			selectCategoryButton.Location = new Point(156, 320);
			selectCategoryButton.Name = "selectCategoryButton";
			selectCategoryButton.Size = new Size(90, 23);
			selectCategoryButton.TextHorizontalAlignment = FlatButton.TextAlignment.Center;
			selectCategoryButton.ButtonClick += SelectCategoryButton_ButtonClick;
			// 
			// contextMenuStrip
			// 
			contextMenuStrip.Items.AddRange(new ToolStripItem[] { questionFittingToolStripMenuItem });
			contextMenuStrip.Name = "contextMenuStrip";
			contextMenuStrip.Size = new Size(153, 48);
			// 
			// questionFittingToolStripMenuItem
			// 
			questionFittingToolStripMenuItem.Name = "questionFittingToolStripMenuItem";
			questionFittingToolStripMenuItem.Size = new Size(152, 22);
			questionFittingToolStripMenuItem.Text = "未設定継手";
			questionFittingToolStripMenuItem.Click += QuestionFittingToolStripMenuItem_Click;
			// 
			// DumpDatabaseEntityMaskDropDown
			// 
			AutoScaleDimensions = new SizeF(96f, 96f);
			AutoScaleMode = AutoScaleMode.Dpi;
			ClientSize = new Size(287, 344);
			ControlBox = false;
			Controls.Add(selectCategoryButton);
			Controls.Add(allOffButton);
			Controls.Add(allButton);
			Controls.Add(entityMaskTreeView);
			FormBorderStyle = FormBorderStyle.SizableToolWindow;
			MaximizeBox = false;
			MinimizeBox = false;
			Name = "DumpDatabaseEntityMaskDropDown";
			ShowIcon = false;
			ShowInTaskbar = false;
			StartPosition = FormStartPosition.Manual;
			contextMenuStrip.ResumeLayout(false);
			ResumeLayout(false);
		}

		/// <summary>
		/// The form's current Width and Height are kept, and only its position is chosen, below the
		/// cell or above it when dropup is true.
		/// </summary>
		public void CalcBounds(Rectangle cellBounds, bool dropup)
		{
			Size preferredSize = default(Size);
			preferredSize.Width = Width;
			preferredSize.Height = Height;
			if (dropup)
			{
				Rectangle dropUpBounds = ValleLia.Forms.ControlPaint.GetDropUpBounds(cellBounds, preferredSize);
				base.Bounds = dropUpBounds;
				return;
			}
			Rectangle dropDownBounds = ValleLia.Forms.ControlPaint.GetDropDownBounds(cellBounds, preferredSize);
			base.Bounds = dropDownBounds;
		}

		public void CalcBounds(Rectangle cellBounds)
		{
			CalcBounds(cellBounds, dropup: false);
		}

		protected override bool ProcessDialogKey(Keys keyData)
		{
			switch (keyData)
			{
			// Enter and Escape both close the form, and either way OnClosed raises MaskChanged, so
			// Escape does not undo the checks made.
			case Keys.Return:
				Close();
				return true;
			case Keys.Escape:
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
			// Copying the delegate to a local before the null test means a handler removed at the
			// same moment cannot cause a null call.
			EventHandler handler = MaskChanged;
			if (handler != null)
			{
				handler(this, e);
			}
			base.OnClosed(e);
			Application.FormManager.Remove(this);
		}

		private void GetCheckedEntityTypes(TreeNodeCollection nodes, Dictionary<string, bool> checkedEntityTypes)
		{
			foreach (TreeNode node in nodes)
			{
				if (node.ImageKey == "EntityType")
				{
					checkedEntityTypes[node.Name] = node.Checked;
				}
				GetCheckedEntityTypes(node.Nodes, checkedEntityTypes);
			}
		}

		private void SetChildNodeCheck(TreeNode node, bool @checked)
		{
			foreach (TreeNode node2 in node.Nodes)
			{
				node2.Checked = @checked;
				SetChildNodeCheck(node2, @checked);
			}
		}

		/// <summary>
		/// A parent is checked when at least one child is checked, and the rule is applied up to
		/// the root. For example, with leaves A and B under one category, unchecking A while B
		/// stays checked leaves the category checked.
		/// </summary>
		private void SetParentNodeCheck(TreeNode node)
		{
			if (node.Parent == null)
			{
				return;
			}
			bool @checked = false;
			foreach (TreeNode node2 in node.Parent.Nodes)
			{
				if (node2.Checked)
				{
					@checked = true;
					break;
				}
			}
			node.Parent.Checked = @checked;
			SetParentNodeCheck(node.Parent);
		}

		private void EntityMaskTreeView_AfterCheck(object sender, TreeViewEventArgs e)
		{
			// In WinForms, setting Checked from code reports TreeViewAction.Unknown. This guard
			// stops the cascades below, and the button handlers, from re-entering this handler for
			// every node they change.
			if (e.Action == TreeViewAction.Unknown)
			{
				return;
			}
			SetChildNodeCheck(e.Node, e.Node.Checked);
			SetParentNodeCheck(e.Node);
		}

		private void AllButton_Click(object sender, EventArgs e)
		{
			foreach (TreeNode node in entityMaskTreeView.Nodes)
			{
				node.Checked = true;
				SetChildNodeCheck(node, @checked: true);
			}
		}

		private void AllOffButton_Click(object sender, EventArgs e)
		{
			foreach (TreeNode node in entityMaskTreeView.Nodes)
			{
				node.Checked = false;
				SetChildNodeCheck(node, @checked: false);
			}
		}

		private void SelectCategoryButton_ButtonClick(object sender, EventArgs e)
		{
			FlatButton control = selectCategoryButton;
			contextMenuStrip.Show(control, 0, selectCategoryButton.Height);
		}

		/// <summary>
		/// Clears every check, then checks each node whose ID belongs to an entity with that Key.
		/// Find searches the whole tree because type leaves sit under category nodes.
		/// </summary>
		private void QuestionFittingToolStripMenuItem_Click(object sender, EventArgs e)
		{
			AllOffButton_Click(sender, e);
			foreach (EntityInfo value in Application.EntityInfos.Values)
			{
				if (!(value.Key != "未設定継手"))
				{
					string iD = value.ID;
					TreeNode[] array = entityMaskTreeView.Nodes.Find(iD, searchAllChildren: true);
					if (array == null)
					{
						continue;
					}
					int nodeCount = array.Length;
					if (nodeCount != 0)
					{
						for (int i = 0; i < array.Length; i++)
						{
							array[i].Checked = true;
						}
					}
				}
			}
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				try
				{
					if (components != null)
					{
						components.Dispose();
					}
				}
				finally
				{
					base.Dispose(true);
				}
			}
			else
			{
				base.Dispose(false);
			}
		}
	}
}
