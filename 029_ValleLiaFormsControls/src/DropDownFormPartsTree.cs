/*
 * Turns backslash-separated paths into a tree of folders and items inside the base drop-down, and
 * reports the chosen item by its full path rather than by its node Name. SetNodes creates folders
 * as each path needs them. NextNode and PrevNode walk the tree in fully expanded display order.
 * The remaining members pass straight through to the inner TreeView.
 */
using System.Collections;
using System.Collections.Specialized;
using System.Windows.Forms;

namespace ValleLia.Forms.Controls
{
	/// <summary>
	/// 「\」で区切った名前をツリーにして選ぶドロップダウン。名前の形は TreeView.GetNode と同じで、
	/// フォルダは「\A\B\」、項目は「\A\f」です。選んで閉じると項目の名前を Selected で知らせます。
	/// </summary>
	public class DropDownFormPartsTree : DropDownFormTreeView
	{
		/// <summary>
		/// 項目が選ばれて閉じた時に、項目の名前を知らせます。
		/// </summary>
		public new event DropDownFormPartsTreeSelectedEventHandler Selected;

		/// <summary>
		/// names のノードを作ります。先頭の「\」はあってもなくても同じです。folderOnly の時はフォルダだけを作ります。
		/// rootText はフォームの Text にします。
		/// </summary>
		public void SetNodes(StringCollection names, string rootText, bool folderOnly)
		{
			treeView.Nodes.Clear();
			Text = rootText;
			foreach (string name in names)
			{
				if (string.IsNullOrEmpty(name)) continue;
				// "\A\B\" splits into A, B and an empty string, so A and B become folders and no
				// item is added. "\A\f" makes A a folder and f an item.
				string[] parts = name.TrimStart('\\').Split('\\');
				TreeNodeCollection nodes = treeView.Nodes;
				for (int i = 0; i < parts.Length - 1; i++)
				{
					TreeNode folder = null;
					foreach (TreeNode node in nodes)
					{
						// A match also needs the folder image key, so an item with the same name
						// as a folder does not take in the path.
						if (node.Name == parts[i] && node.ImageKey == FolderKey) { folder = node; break; }
					}
					if (folder == null)
					{
						folder = nodes.Add(parts[i], parts[i], FolderKey, FolderKey);
					}
					nodes = folder.Nodes;
				}
				string last = parts[parts.Length - 1];
				// Items are keyed by their last segment only, which is why OnSelected reports
				// NodeFullName instead of Name.
				if (!folderOnly && last.Length > 0) AddFile(nodes, last, last, null);
			}
		}

		/// <summary>
		/// 名前のノードを返します。なければ null を返します。
		/// </summary>
		public TreeNode GetNode(string name)
		{
			return treeView.GetNode(name);
		}

		/// <summary>
		/// ノードの名前を返します。
		/// </summary>
		public string NodeFullName(TreeNode node)
		{
			return treeView.NodeFullName(node);
		}

		/// <summary>
		/// 全部を開いた時の表示順で、次のノードを返します。最後なら null を返します。
		/// </summary>
		public TreeNode NextNode(TreeNode node)
		{
			if (node == null) return null;
			// Pre-order walk: a node with children steps into its first child; otherwise the loop
			// climbs until some ancestor has a next sibling.
			if (node.Nodes.Count > 0) return node.Nodes[0];
			while (node != null)
			{
				if (node.NextNode != null) return node.NextNode;
				node = node.Parent;
			}
			return null;
		}

		/// <summary>
		/// 全部を開いた時の表示順で、前のノードを返します。最初なら null を返します。
		/// </summary>
		public TreeNode PrevNode(TreeNode node)
		{
			if (node == null) return null;
			TreeNode prev = node.PrevNode;
			if (prev == null) return node.Parent;
			while (prev.Nodes.Count > 0) prev = prev.Nodes[prev.Nodes.Count - 1];
			return prev;
		}

		/// <summary>
		/// 名前のノードを選択します。
		/// </summary>
		public void SetSelectedNode(string name)
		{
			TreeNode node = GetNode(name);
			if (node != null) treeView.SelectedNode = node;
		}

		/// <summary>
		/// 選択するノードの名前を設定します。
		/// </summary>
		public string SelectedNode
		{
			set { SetSelectedNode(value); }
		}

		/// <summary>
		/// 閉じているフォルダの名前。設定するとそのフォルダを閉じます。
		/// </summary>
		public StringCollection CollapseNames
		{
			get { return treeView.GetCollapseNames(); }
			set { treeView.SetCollapseNames(value); }
		}

		public bool Sorted
		{
			get { return treeView.Sorted; }
			set { treeView.Sorted = value; }
		}

		public IComparer TreeViewNodeSorter
		{
			get { return treeView.TreeViewNodeSorter; }
			set { treeView.TreeViewNodeSorter = value; }
		}

		public void Sort()
		{
			treeView.Sort();
		}

		protected override void OnSelected(TreeNode node)
		{
			Selected?.Invoke(this, NodeFullName(node));
		}
	}
}
