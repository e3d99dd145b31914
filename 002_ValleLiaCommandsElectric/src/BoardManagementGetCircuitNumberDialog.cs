/*
 * Shows the board/main-line hierarchy of an ElectricBoardManagementInfo as a tree of check boxes
 * and converts check state to and from a set of uint IDs. Starting from the root board's child
 * main lines, SetNodeChildBoard and SetNodeChildMainLine call each other, so tree levels alternate
 * between main-line nodes and board nodes. Each node's Name holds its item ID as decimal text,
 * which the get and set methods parse back with StringConvert.ToUInt32. The constructor builds the
 * tree with every box checked. A caller may then apply a saved selection with SetCheckBoardIDs and
 * read the result with GetCheckBoardIDs.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using static ValleLia.Application;
using ValleLia.Drawing;
using ValleLia.Forms.Controls;
using ValleLia.Math;
using ValleLia.Tools;

namespace ValleLia.Commands.Electric
{
	public class BoardManagementGetCircuitNumberDialog : Form
	{
		public BoardManagementGetCircuitNumberDialog(ElectricBoardManagementInfo boardManagementInfo)
		{
			this.InitializeComponent();
			// Must be assigned before InitializeTreeView, which reads it to build the nodes.
			this.boardManagementInfo = boardManagementInfo;
			this.InitializeTreeView();
		}

		/// <summary>
		/// With disposing true, the designer container is released before the base form; the
		/// finalizer path only calls the base.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (!disposing)
			{
				base.Dispose(false);
				return;
			}
			try
			{
				this.DisposeComponents();
			}
			finally
			{
				base.Dispose(true);
			}
		}

		private void DisposeComponents()
		{
			IContainer container = this.components;
			if (container != null)
			{
				container.Dispose();
			}
			GC.KeepAlive(this);
		}

		/// <summary>
		/// The four flat buttons are handed to the tree view as its check-all, uncheck-all,
		/// expand-all and collapse-all buttons. OK and Cancel close the dialog with their
		/// DialogResult.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new Container();
			ComponentResourceManager resources = new ComponentResourceManager(typeof(BoardManagementGetCircuitNumberDialog));
			this.allSelectFlatButton = new FlatButton();
			this.collapseAllFlatButton = new FlatButton();
			this.expandAllFlatButton = new FlatButton();
			this.allDeleteFlatButton = new FlatButton();
			this.cancelButton = new Button();
			this.okButton = new Button();
			this.threeStateCheckTreeView = new ThreeStateCheckTreeView();
			this.SuspendLayout();
			resources.ApplyResources(this.allSelectFlatButton, "allSelectFlatButton");
			this.allSelectFlatButton.FlatStyle = false;
			this.allSelectFlatButton.Name = "allSelectFlatButton";
			this.allSelectFlatButton.TextHorizontalAlignment = FlatButton.TextAlignment.Center;
			this.allSelectFlatButton.TextVerticalAlignment = FlatButton.TextAlignment.Center;
			resources.ApplyResources(this.collapseAllFlatButton, "collapseAllFlatButton");
			this.collapseAllFlatButton.ButtonImageKey = "FolderMinus";
			this.collapseAllFlatButton.FlatStyle = false;
			this.collapseAllFlatButton.Name = "collapseAllFlatButton";
			this.collapseAllFlatButton.ShowImage = true;
			this.collapseAllFlatButton.TextHorizontalAlignment = FlatButton.TextAlignment.Center;
			this.collapseAllFlatButton.TextVerticalAlignment = FlatButton.TextAlignment.Center;
			resources.ApplyResources(this.expandAllFlatButton, "expandAllFlatButton");
			this.expandAllFlatButton.ButtonImageKey = "FolderPlus";
			this.expandAllFlatButton.FlatStyle = false;
			this.expandAllFlatButton.Name = "expandAllFlatButton";
			this.expandAllFlatButton.ShowImage = true;
			this.expandAllFlatButton.TextHorizontalAlignment = FlatButton.TextAlignment.Center;
			this.expandAllFlatButton.TextVerticalAlignment = FlatButton.TextAlignment.Center;
			resources.ApplyResources(this.allDeleteFlatButton, "allDeleteFlatButton");
			this.allDeleteFlatButton.FlatStyle = false;
			this.allDeleteFlatButton.Name = "allDeleteFlatButton";
			this.allDeleteFlatButton.TextHorizontalAlignment = FlatButton.TextAlignment.Center;
			this.allDeleteFlatButton.TextVerticalAlignment = FlatButton.TextAlignment.Center;
			resources.ApplyResources(this.cancelButton, "cancelButton");
			this.cancelButton.DialogResult = DialogResult.Cancel;
			this.cancelButton.Name = "cancelButton";
			this.cancelButton.UseVisualStyleBackColor = true;
			resources.ApplyResources(this.okButton, "okButton");
			this.okButton.DialogResult = DialogResult.OK;
			this.okButton.Name = "okButton";
			this.okButton.UseVisualStyleBackColor = true;
			resources.ApplyResources(this.threeStateCheckTreeView, "threeStateCheckTreeView");
			this.threeStateCheckTreeView.CheckAllButton = this.allSelectFlatButton;
			this.threeStateCheckTreeView.CollapseAllButton = this.collapseAllFlatButton;
			this.threeStateCheckTreeView.ExpandAllButton = this.expandAllFlatButton;
			this.threeStateCheckTreeView.KeepSelectAfterCollapseAll = false;
			this.threeStateCheckTreeView.Name = "threeStateCheckTreeView";
			this.threeStateCheckTreeView.UncheckAllButton = this.allDeleteFlatButton;
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = AutoScaleMode.Dpi;
			this.CancelButton = this.cancelButton;
			Control[] controls = new Control[]
			{
				this.cancelButton,
				this.okButton,
				this.threeStateCheckTreeView,
				this.allSelectFlatButton,
				this.allDeleteFlatButton,
				this.collapseAllFlatButton,
				this.expandAllFlatButton
			};
			base.Controls.AddRange(controls);
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			base.Name = "BoardManagementGetCircuitNumberDialog";
			this.ShowIcon = false;
			this.ShowInTaskbar = false;
			base.ResumeLayout(false);
		}

		private void InitializeTreeView()
		{
			// Nodes are built under a detached root, and only that root's children are added to
			// the view, so no extra top-level node appears.
			TreeNode treeNodeRoot = new TreeNode();
			using (IEnumerator<uint> enumerator = this.boardManagementInfo.RootBoardItem.GetChildMainLineIDs().GetEnumerator())
			{
				while (enumerator.MoveNext())
				{
					ElectricBoardManagementInfoMainLineItem electricBoardManagementInfoMainLineItem = null;
					// Main-line IDs that cannot be resolved are skipped, together with their whole
					// subtree.
					if (this.boardManagementInfo.TryGetMainLineItem(enumerator.Current, ref electricBoardManagementInfoMainLineItem))
					{
						this.SetNodeChildBoard(treeNodeRoot, electricBoardManagementInfoMainLineItem);
					}
				}
			}
			IEnumerator enumerator2 = treeNodeRoot.Nodes.GetEnumerator();
			try
			{
				while (enumerator2.MoveNext())
				{
					TreeNode treeNode = (TreeNode)enumerator2.Current;
					this.threeStateCheckTreeView.Nodes.Add(treeNode);
				}
			}
			finally
			{
				IDisposable disposable = enumerator2 as IDisposable;
				if (disposable != null)
				{
					disposable.Dispose();
				}
			}
			// A new dialog starts with everything checked and expanded.
			this.threeStateCheckTreeView.SetCheckBoxOfAll(true);
			this.threeStateCheckTreeView.ExpandAll();
			GC.KeepAlive(this);
		}

		/// <summary>
		/// Adds a board node named by its ID and recurses into each child main line that resolves
		/// to a non-null item.
		/// </summary>
		private void SetNodeChildMainLine(TreeNode node, ElectricBoardManagementInfoBoardItem boardItem)
		{
			string name = boardItem.Name;
			TreeNode treeNode = node.Nodes.Add(boardItem.ID.ToString(), name);
			using (IEnumerator<uint> enumerator = boardItem.GetChildMainLineIDs().GetEnumerator())
			{
				while (enumerator.MoveNext())
				{
					ElectricBoardManagementInfoMainLineItem electricBoardManagementInfoMainLineItem = null;
					if (this.boardManagementInfo.TryGetMainLineItem(enumerator.Current, ref electricBoardManagementInfoMainLineItem) && electricBoardManagementInfoMainLineItem != null)
					{
						this.SetNodeChildBoard(treeNode, electricBoardManagementInfoMainLineItem);
					}
				}
			}
			GC.KeepAlive(this);
		}

		/// <summary>
		/// Adds a main-line node named by its ID and recurses into each child board, which closes
		/// the alternation with SetNodeChildMainLine.
		/// </summary>
		private void SetNodeChildBoard(TreeNode node, ElectricBoardManagementInfoMainLineItem mainLineItem)
		{
			string name = mainLineItem.Name;
			TreeNode treeNode = node.Nodes.Add(mainLineItem.ID.ToString(), name);
			using (IEnumerator<uint> enumerator = mainLineItem.GetChildBoardIDs().GetEnumerator())
			{
				while (enumerator.MoveNext())
				{
					ElectricBoardManagementInfoBoardItem electricBoardManagementInfoBoardItem = null;
					if (this.boardManagementInfo.TryGetBoardItem(enumerator.Current, ref electricBoardManagementInfoBoardItem) && electricBoardManagementInfoBoardItem != null)
					{
						this.SetNodeChildMainLine(treeNode, electricBoardManagementInfoBoardItem);
					}
				}
			}
			GC.KeepAlive(this);
		}

		/// <summary>
		/// Recursive helper for SetCheckBoardIDs that handles every level below the top.
		/// </summary>
		private void SetCheckBoardIDsForNodes(UInt32Collection ids, TreeNodeCollection nodes)
		{
			if (nodes != null)
			{
				IEnumerator enumerator = nodes.GetEnumerator();
				try
				{
					while (enumerator.MoveNext())
					{
						TreeNode treeNode = (TreeNode)enumerator.Current;
						// A match checks the node and then lets the tree view update its
						// descendants and ancestors, so parents can show the mixed state.
						if (ids.Contains(StringConvert.ToUInt32(treeNode.Name)))
						{
							this.threeStateCheckTreeView.SetCheckBox(treeNode, true);
							this.threeStateCheckTreeView.UpdateCheckBoxOfChildNode(treeNode);
							this.threeStateCheckTreeView.UpdateCheckBoxOfParentNode(treeNode);
						}
						if (treeNode.Nodes != null || treeNode.Nodes.Count > 0)
						{
							this.SetCheckBoardIDsForNodes(ids, treeNode.Nodes);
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
				GC.KeepAlive(this);
			}
		}

		/// <summary>
		/// Only leaf nodes contribute IDs. A node with children is represented by its checked
		/// descendants, so its own ID is never returned. Example: main line "3" with one leaf board
		/// "10" checked yields {10}, not {3, 10}.
		/// </summary>
		private UInt32Collection GetCheckBoardIDsForNodes(TreeNodeCollection nodes)
		{
			UInt32Collection ids = new UInt32Collection();
			IEnumerator enumerator = nodes.GetEnumerator();
			try
			{
				while (enumerator.MoveNext())
				{
					TreeNode treeNode = (TreeNode)enumerator.Current;
					if (treeNode.Nodes != null && treeNode.Nodes.Count != 0)
					{
						ids.AddRange(this.GetCheckBoardIDsForNodes(treeNode.Nodes));
					}
					else if (this.threeStateCheckTreeView.IsCheckBoxChecked(treeNode))
					{
						ids.Add(StringConvert.ToUInt32(treeNode.Name));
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
			GC.KeepAlive(this);
			return ids;
		}

		/// <summary>
		/// Applies a saved selection on top of the tree that the constructor built.
		/// </summary>
		public void SetCheckBoardIDs(UInt32Collection ids)
		{
			// When this value is present the method returns at once, and the current check state
			// stays as it is (all checked right after construction).
			if (ids.Contains(2147483648u))
			{
				GC.KeepAlive(this);
				return;
			}
			// Unchecking everything first means any ID missing from ids ends up unchecked.
			this.threeStateCheckTreeView.SetCheckBoxOfAll(false);
			IEnumerator enumerator = this.threeStateCheckTreeView.Nodes.GetEnumerator();
			try
			{
				while (enumerator.MoveNext())
				{
					TreeNode treeNode = (TreeNode)enumerator.Current;
					if (ids.Contains(StringConvert.ToUInt32(treeNode.Name)))
					{
						this.threeStateCheckTreeView.SetCheckBox(treeNode, true);
						this.threeStateCheckTreeView.UpdateCheckBoxOfChildNode(treeNode);
						this.threeStateCheckTreeView.UpdateCheckBoxOfParentNode(treeNode);
					}
					if (treeNode.Nodes != null || treeNode.Nodes.Count > 0)
					{
						this.SetCheckBoardIDsForNodes(ids, treeNode.Nodes);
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
			GC.KeepAlive(this);
		}

		/// <summary>
		/// Same leaf-only rule as GetCheckBoardIDsForNodes, applied from the top level. An empty
		/// tree or one with no checked leaves gives an empty collection.
		/// </summary>
		public UInt32Collection GetCheckBoardIDs()
		{
			UInt32Collection ids = new UInt32Collection();
			IEnumerator enumerator = this.threeStateCheckTreeView.Nodes.GetEnumerator();
			try
			{
				while (enumerator.MoveNext())
				{
					TreeNode treeNode = (TreeNode)enumerator.Current;
					if (treeNode.Nodes != null && treeNode.Nodes.Count != 0)
					{
						ids.AddRange(this.GetCheckBoardIDsForNodes(treeNode.Nodes));
					}
					else if (this.threeStateCheckTreeView.IsCheckBoxChecked(treeNode))
					{
						ids.Add(StringConvert.ToUInt32(treeNode.Name));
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
			GC.KeepAlive(this);
			return ids;
		}

		private FlatButton allSelectFlatButton;

		private FlatButton collapseAllFlatButton;

		private FlatButton expandAllFlatButton;

		private FlatButton allDeleteFlatButton;

		private Button cancelButton;

		private Button okButton;

		private IContainer components;

		private ThreeStateCheckTreeView threeStateCheckTreeView;

		/// <summary>
		/// Lookup source for main-line and board items while the tree is built.
		/// </summary>
		private ElectricBoardManagementInfo boardManagementInfo;
	}
}
