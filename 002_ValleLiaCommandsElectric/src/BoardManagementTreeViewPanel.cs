using System;
using System.Collections.Generic;
using System.Windows.Forms;
using ValleLia.Forms.Controls;
using ValleLia.Tools;

namespace ValleLia.Commands.Electric
{
	/// <summary>
	/// 盤の管理のツリーパネル: the main lines, boards and circuits of the board management info in
	/// 029's ElectricBoardManagementTreeView. A pick in the tree raises SelectionChanged unless it was
	/// made by code without force.
	/// </summary>
	public class BoardManagementTreeViewPanel : UserControl
	{
		private ElectricBoardManagementTreeView treeView;
		private ElectricBoardManagementInfo boardManagementInfo;
		private bool skipEvent;

		public event EventHandler SelectionChanged;

		public BoardManagementTreeViewPanel(bool viewerMode, ElectricBoardManagementInfo boardManagementInfo)
		{
			this.treeView = new ElectricBoardManagementTreeView();
			this.treeView.ViewerMode = viewerMode;
			this.treeView.Dock = DockStyle.Fill;
			this.treeView.HideSelection = false;
			this.treeView.AfterSelect += delegate
			{
				if (!this.skipEvent && this.SelectionChanged != null)
				{
					this.SelectionChanged(this, EventArgs.Empty);
				}
			};
			this.Controls.Add(this.treeView);
			this.boardManagementInfo = boardManagementInfo;
			this.treeView.BoardManagementInfo = boardManagementInfo;
		}

		public ElectricBoardManagementInfoBoardItem SelectedBoardItem { get { return this.treeView.SelectedBoardItem; } }
		public uint SelectedBoardID { get { return this.treeView.SelectedBoardID; } }
		public uint SelectedMainLineID { get { return this.treeView.SelectedMainLineID; } }
		public uint SelectedCircuitID { get { return this.treeView.SelectedCircuitID; } }

		/// <summary>Builds the tree again from the info; the selected node stays selected, and with keepExpanded the opened nodes stay open.</summary>
		public void UpdateTreeView(bool keepExpanded)
		{
			List<string> expanded = new List<string>();
			if (keepExpanded)
			{
				this.CollectExpanded(this.treeView.Nodes, expanded);
			}
			string selectedKey = this.treeView.SelectedNode != null ? this.treeView.SelectedNode.Name : null;
			this.skipEvent = true;
			this.treeView.BeginUpdate();
			this.treeView.BoardManagementInfo = this.boardManagementInfo;
			foreach (string key in expanded)
			{
				foreach (TreeNode node in this.treeView.Nodes.Find(key, true))
				{
					node.Expand();
				}
			}
			if (selectedKey != null)
			{
				TreeNode[] nodes = this.treeView.Nodes.Find(selectedKey, true);
				if (nodes.Length > 0)
				{
					this.treeView.SelectedNode = nodes[0];
				}
			}
			this.treeView.EndUpdate();
			this.skipEvent = false;
		}

		private void CollectExpanded(TreeNodeCollection nodes, List<string> expanded)
		{
			foreach (TreeNode node in nodes)
			{
				if (node.IsExpanded)
				{
					expanded.Add(node.Name);
					this.CollectExpanded(node.Nodes, expanded);
				}
			}
		}

		public void UpdateBoardNode(uint boardID) { this.treeView.UpdateBoardNode(boardID); }
		public void UpdateMainLineNode(uint mainLineID) { this.treeView.UpdateMainLineNode(mainLineID); }
		public void UpdateCircuitNode(uint circuitID) { this.treeView.UpdateCircuitNode(circuitID); }

		/// <summary>Opens the node and the nodes above it, so it can be seen.</summary>
		public void ExpandBoard(uint boardID) { this.ExpandPath(this.treeView.FindBoardNode(boardID)); }
		public void ExpandMainLine(uint mainLineID) { this.ExpandPath(this.treeView.FindMainLineNode(mainLineID)); }
		public void ExpandCircuit(uint circuitID) { this.ExpandPath(this.treeView.FindCircuitNode(circuitID)); }

		private void ExpandPath(TreeNode node)
		{
			for (; node != null; node = node.Parent)
			{
				node.Expand();
			}
		}

		/// <summary>Selects the node; force raises SelectionChanged as a pick does, else the tables are left as they are.</summary>
		public void SetSelectedBoardID(uint boardID, bool force = false)
		{
			this.Select(() => this.treeView.SelectedBoardID = boardID, force);
		}

		public void SetSelectedMainLineID(uint mainLineID, bool force = false)
		{
			this.Select(() => this.treeView.SelectedMainLineID = mainLineID, force);
		}

		public void SetSelectedCircuitID(uint circuitID, bool force = false)
		{
			this.Select(() => this.treeView.SelectedCircuitID = circuitID, force);
		}

		private void Select(Action select, bool force)
		{
			this.skipEvent = true;
			select();
			this.skipEvent = false;
			if (force && this.SelectionChanged != null)
			{
				this.SelectionChanged(this, EventArgs.Empty);
			}
		}
	}
}
