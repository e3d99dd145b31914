/*
 * A modal dialog that lets the user pick which numberable duct entity types are targeted, using a
 * three-state check tree grouped by display category. The constructor builds the tree. A caller
 * then passes entity IDs to SetChecked, shows the dialog, and reads the chosen IDs back from
 * GetChecked. A leaf node's Name holds one ID, or several joined by '|' when types share a display
 * name. A category node's Name holds its dotted category path. The static expanded list survives
 * between instances. It is refilled with the expanded category paths on close and used by
 * InitTreeView to collapse the other categories next time.
 */
namespace ValleLia.Commands.Drawing
{
	using static ValleLia.Application;
	using ValleLia.Drawing;
	using ValleLia.Entities;
	using ValleLia.Forms.Controls;
	using ValleLia.Tools;
	using System;
	using System.Collections;
	using System.ComponentModel;
	using System.Runtime.ExceptionServices;
	using System.Runtime.InteropServices;
	using System.Windows.Forms;

	public partial class FabricateNumberingDuctMaskDialog : Form
	{
		private ThreeStateCheckTreeView treeView;

		private Button cancelButton;

		private Button okButton;

		private FlatButton checkallButton;

		private FlatButton uncheckallButton;

		private FlatButton minusButton;

		private FlatButton plusButton;

		private IContainer components;

		/// <summary>
		/// Shared by all instances; stays null until the first dialog closes.
		/// </summary>
		private static StringCollection expanded;

		public FabricateNumberingDuctMaskDialog()
		{
			bool initialized = false;
			try
			{
				this.InitializeComponent();
				DpiHelper.SetupDefaultFont(this);
				this.InitTreeView();
				initialized = true;
			}
			finally
			{
				if (!initialized)
				{
					base.Dispose(true);
				}
			}
		}

		private void DisposeComponents()
		{
			IContainer container = this.components;
			if (container != null)
			{
				container.Dispose();
			}
		}

		private void InitializeComponent()
		{
			this.components = new Container();
			ComponentResourceManager componentResourceManager = new ComponentResourceManager(typeof(FabricateNumberingDuctMaskDialog));
			this.treeView = new ThreeStateCheckTreeView();
			this.checkallButton = new FlatButton();
			this.minusButton = new FlatButton();
			this.plusButton = new FlatButton();
			this.uncheckallButton = new FlatButton();
			this.cancelButton = new Button();
			this.okButton = new Button();
			this.SuspendLayout();
			componentResourceManager.ApplyResources(this.treeView, "treeView");
			this.treeView.CheckAllButton = this.checkallButton;
			this.treeView.CollapseAllButton = this.minusButton;
			this.treeView.ExpandAllButton = this.plusButton;
			this.treeView.Name = "treeView";
			this.treeView.UncheckAllButton = this.uncheckallButton;
			componentResourceManager.ApplyResources(this.checkallButton, "checkallButton");
			this.checkallButton.FlatStyle = false;
			this.checkallButton.Name = "checkallButton";
			this.checkallButton.TextHorizontalAlignment = FlatButton.TextAlignment.End;
			this.checkallButton.TextVerticalAlignment = FlatButton.TextAlignment.End;
			componentResourceManager.ApplyResources(this.minusButton, "minusButton");
			this.minusButton.ButtonImageKey = "FolderMinus";
			this.minusButton.FlatStyle = false;
			this.minusButton.Name = "minusButton";
			this.minusButton.ShowImage = true;
			this.minusButton.ShowText = false;
			this.minusButton.TextHorizontalAlignment = FlatButton.TextAlignment.End;
			this.minusButton.TextVerticalAlignment = FlatButton.TextAlignment.End;
			componentResourceManager.ApplyResources(this.plusButton, "plusButton");
			this.plusButton.ButtonImageKey = "FolderPlus";
			this.plusButton.FlatStyle = false;
			this.plusButton.Name = "plusButton";
			this.plusButton.ShowImage = true;
			this.plusButton.ShowText = false;
			this.plusButton.TextHorizontalAlignment = FlatButton.TextAlignment.End;
			this.plusButton.TextVerticalAlignment = FlatButton.TextAlignment.End;
			componentResourceManager.ApplyResources(this.uncheckallButton, "uncheckallButton");
			this.uncheckallButton.FlatStyle = false;
			this.uncheckallButton.Name = "uncheckallButton";
			this.uncheckallButton.TextHorizontalAlignment = FlatButton.TextAlignment.End;
			this.uncheckallButton.TextVerticalAlignment = FlatButton.TextAlignment.End;
			componentResourceManager.ApplyResources(this.cancelButton, "cancelButton");
			this.cancelButton.DialogResult = DialogResult.Cancel;
			this.cancelButton.Name = "cancelButton";
			this.cancelButton.UseVisualStyleBackColor = true;
			componentResourceManager.ApplyResources(this.okButton, "okButton");
			this.okButton.DialogResult = DialogResult.OK;
			this.okButton.Name = "okButton";
			this.okButton.UseVisualStyleBackColor = true;
			componentResourceManager.ApplyResources(this, "$this");
			this.AutoScaleMode = AutoScaleMode.Dpi;
			base.CancelButton = this.cancelButton;
			this.Controls.Add(this.checkallButton);
			this.Controls.Add(this.uncheckallButton);
			this.Controls.Add(this.minusButton);
			this.Controls.Add(this.plusButton);
			this.Controls.Add(this.cancelButton);
			this.Controls.Add(this.okButton);
			this.Controls.Add(this.treeView);
			base.MaximizeBox = false;
			base.MinimizeBox = false;
			this.Name = "FabricateNumberingDuctMaskDialog";
			base.ShowIcon = false;
			base.ShowInTaskbar = false;
			this.ResumeLayout(false);
		}

		[return: MarshalAs(UnmanagedType.U1)]
		private bool SetChecked(TreeNodeCollection nodes, StringCollection names)
		{
			// Reports whether any node at this level ends up checked or indeterminate; the public
			// wrapper ignores the result.
			bool anyChecked = false;
			IEnumerator enumerator = nodes.GetEnumerator();
			using (enumerator as IDisposable)
			{
				while (enumerator.MoveNext())
				{
					TreeNode treeNode = (TreeNode) enumerator.Current;
					if (treeNode.ImageKey == "EntityCategory")
					{
						// Children are set first, so the category's own state can then be derived
						// from them.
						this.SetChecked(treeNode.Nodes, names);
						this.treeView.UpdateCheckBoxByChildNode(treeNode);
					}
					else if (names == null)
					{
						// A null name list clears every leaf.
						this.treeView.SetCheckBox(treeNode, false);
					}
					else
					{
						this.treeView.SetCheckBox(treeNode, true);
						// A leaf is checked only if every ID in its Name is in names. For example,
						// "A|B" with names {A} stays unchecked.
						string[] array = treeNode.Name.Split(new char[]
						{
							'|'
						});
						for (int i = 0; i < array.Length; i = checked(i + 1))
						{
							string text = array[i];
							if (!names.Contains(text))
							{
								this.treeView.SetCheckBox(treeNode, false);
								break;
							}
						}
					}
					anyChecked = (this.treeView.IsCheckBoxCheckedOrIndeterminate(treeNode) || anyChecked);
				}
			}
			return anyChecked;
		}
		/// <summary>
		/// Lists the duct types that can be numbered under their display categories; types with one
		/// display name in one category share a node ("X|Y"). Categories that were collapsed when
		/// the dialog last closed start collapsed again.
		/// </summary>
		private void InitTreeView()
		{
			this.treeView.ImageList = ValleLia.Application.SmallImages.CreateImageList(16, 16, new string[] { "EntityCategory", "EntityType" });
			System.Collections.Generic.List<string> types = ValleLia.Application.EntityInfos.GetNumberingDuctTypes();
			foreach (var info in ValleLia.Application.EntityInfos.Values)
			{
				// Skips types that are not in the numbering list and types flagged NotUse.
				if (!types.Contains(info.ID) || info.NotUse)
				{
					continue;
				}
				TreeNodeCollection nodes = this.GetCategoryNodes(info.DisplayCategory);
				// Looks up the display name among the nodes directly under this category.
				TreeNode node = this.GetTreeNodeByText(nodes, info.Name);
				if (node == null)
				{
					node = new TreeNode();
					node.Name = info.ID;
					node.Text = info.Name;
					node.ImageKey = "EntityType";
					node.SelectedImageKey = node.ImageKey;
					nodes.Add(node);
					this.treeView.SetCheckBox(node, false);
				}
				else
				{
					// A second type with the same display name in this category is folded into the
					// existing node.
					node.Name = node.Name + "|" + info.ID;
				}
			}
			if (FabricateNumberingDuctMaskDialog.expanded != null)
			{
				this.RestoreExpand(this.treeView.Nodes);
			}
			GC.KeepAlive(this);
		}

		/// <summary>
		/// Collapses each category not recorded as expanded when the dialog last closed.
		/// </summary>
		private void RestoreExpand(TreeNodeCollection nodes)
		{
			foreach (TreeNode node in nodes)
			{
				// Only category nodes are visited; leaves have no children to restore.
				if (node.ImageKey == "EntityCategory")
				{
					if (!FabricateNumberingDuctMaskDialog.expanded.Contains(node.Name))
					{
						node.Collapse();
					}
					this.RestoreExpand(node.Nodes);
				}
			}
		}


		public void SetChecked(StringCollection names)
		{
			this.SetChecked(this.treeView.Nodes, names);
		}

		private void GetChecked(TreeNodeCollection nodes, StringCollection names)
		{
			IEnumerator enumerator = nodes.GetEnumerator();
			try
			{
				while (enumerator.MoveNext())
				{
					TreeNode treeNode = (TreeNode) enumerator.Current;
					if (treeNode.ImageKey == "EntityCategory")
					{
						// Categories are never collected themselves; only leaves contribute IDs.
						this.GetChecked(treeNode.Nodes, names);
					}
					else if (this.treeView.IsCheckBoxCheckedOrIndeterminate(treeNode))
					{
						string[] collection = treeNode.Name.Split(new char[]
						{
							'|'
						});
						// A joined leaf adds each of its IDs separately, so the caller gets every
						// type behind that display name.
						names.AddRange(collection);
					}
				}
			}
			finally
			{
				IDisposable disposable = enumerator as IDisposable;
				if (disposable != null)
				{
					disposable.Dispose();
				}
			}
		}

		public StringCollection GetChecked()
		{
			StringCollection stringCollection = new StringCollection();
			this.GetChecked(this.treeView.Nodes, stringCollection);
			return stringCollection;
		}

		/// <summary>
		/// Walks or builds the category path for a dotted name such as "A.B.C" and returns the
		/// child collection of its last level. The nodes created are named "A", "A.B" and "A.B.C".
		/// </summary>
		private TreeNodeCollection GetCategoryNodes(string category)
		{
			checked
			{
				TreeNodeCollection treeNodeCollection = this.treeView.Nodes;
				string[] array = category.Split(new char[]
				{
					'.'
				});
				bool levelMissing = false;
				string text = string.Empty;
				int i = 0;
				while (i < array.Length)
				{
					text += array[i];
					// Once a level is missing, levelMissing stays true, so every deeper level is
					// created without searching.
					if (!levelMissing)
					{
						levelMissing = true;
						IEnumerator enumerator = treeNodeCollection.GetEnumerator();
						try
						{
							while (enumerator.MoveNext())
							{
								TreeNode treeNode = (TreeNode) enumerator.Current;
								if (treeNode.ImageKey == "EntityCategory" && treeNode.Text == array[i])
								{
									treeNodeCollection = treeNode.Nodes;
									levelMissing = false;
									break;
								}
							}
						}
						finally
						{
							IDisposable disposable = enumerator as IDisposable;
							if (disposable != null)
							{
								disposable.Dispose();
							}
						}
					}
					if (levelMissing)
					{
						TreeNode treeNode2 = new TreeNode();
						treeNode2.Text = array[i];
						treeNode2.Name = text;
						treeNode2.ImageKey = "EntityCategory";
						treeNode2.SelectedImageKey = treeNode2.ImageKey;
						treeNodeCollection.Add(treeNode2);
						this.treeView.SetCheckBox(treeNode2, false);
						treeNodeCollection = treeNode2.Nodes;
						// New categories start expanded; RestoreExpand later collapses any that
						// were not expanded when a dialog last closed.
						treeNode2.Expand();
					}
					text += ".";
					i++;
				}
				return treeNodeCollection;
			}
		}

		private void GetExpand(TreeNodeCollection nodes, StringCollection names)
		{
			IEnumerator enumerator = nodes.GetEnumerator();
			try
			{
				while (enumerator.MoveNext())
				{
					TreeNode treeNode = (TreeNode) enumerator.Current;
					if (treeNode.ImageKey == "EntityCategory")
					{
						// Records the dotted path rather than the display text, matching what
						// RestoreExpand looks up. It still recurses into collapsed categories to
						// find expanded sub-categories.
						if (treeNode.IsExpanded)
						{
							names.Add(treeNode.Name);
						}
						this.GetExpand(treeNode.Nodes, names);
					}
				}
			}
			finally
			{
				IDisposable disposable = enumerator as IDisposable;
				if (disposable != null)
				{
					disposable.Dispose();
				}
			}
		}

		private TreeNode GetTreeNodeByText(TreeNodeCollection nodes, string text)
		{
			TreeNode result;
			// Returns the first node at this level whose Text matches, or null for a null or empty
			// collection.
			if (nodes == null || nodes.Count == 0)
			{
				result = null;
			}
			else
			{
				IEnumerator enumerator = nodes.GetEnumerator();
				try
				{
					while (enumerator.MoveNext())
					{
						TreeNode treeNode = (TreeNode) enumerator.Current;
						if (treeNode.Text == text)
						{
							result = treeNode;
							return result;
						}
					}
				}
				finally
				{
					IDisposable disposable = enumerator as IDisposable;
					if (disposable != null)
					{
						disposable.Dispose();
					}
				}
				result = null;
			}
			return result;
		}

		protected override void OnFormClosed(FormClosedEventArgs e)
		{
			// The shared list is created on the first close and cleared on later ones, so it holds
			// only the latest dialog's expanded state.
			if (FabricateNumberingDuctMaskDialog.expanded == null)
			{
				FabricateNumberingDuctMaskDialog.expanded = new StringCollection();
			}
			else
			{
				FabricateNumberingDuctMaskDialog.expanded.Clear();
			}
			this.GetExpand(this.treeView.Nodes, FabricateNumberingDuctMaskDialog.expanded);
			base.OnFormClosed(e);
		}

		[HandleProcessCorruptedStateExceptions]
		protected override void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
		{
			// Same disposal pattern as the context panel: components are released first, then
			// base.Dispose(true) runs from the finally block.
			if (disposing)
			{
				try
				{
					this.DisposeComponents();
					return;
				}
				finally
				{
					base.Dispose(true);
				}
			}
			base.Dispose(false);
		}

		static FabricateNumberingDuctMaskDialog()
		{
		}
	}
}
