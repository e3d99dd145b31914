using System.Collections;
using System.Collections.Specialized;
using System.Windows.Forms;

namespace ValleLia.Forms.Controls
{
	/// <summary>
	/// 「\」で区切った名前をツリーにして選ぶドロップダウン。ノードの Name はその完全な名前で、
	/// 項目は元の名前、フォルダは区切りまでの名前の末尾に「\」を付けたもの、ルートは「\」です。
	/// </summary>
	public class DropDownFormPartsTree : DropDownFormTreeView
	{
		/// <summary>
		/// 項目が選ばれて閉じた時に、項目の完全な名前を知らせます。
		/// </summary>
		public new event DropDownFormPartsTreeSelectedEventHandler Selected;

		/// <summary>
		/// ルートの下に names のノードを作ります。folderOnly の時はフォルダだけを作ります。
		/// </summary>
		public void SetNodes(StringCollection names, string rootText, bool folderOnly)
		{
			treeView.Nodes.Clear();
			TreeNode root = new TreeNode(rootText);
			root.Name = "\\";
			root.ImageKey = root.SelectedImageKey = FolderKey;
			treeView.Nodes.Add(root);
			foreach (string name in names)
			{
				if (string.IsNullOrEmpty(name)) continue;
				string[] parts = name.Split('\\');
				TreeNode current = root;
				string path = "\\";
				for (int i = 0; i < parts.Length - 1; i++)
				{
					if (parts[i].Length == 0) continue;
					path += parts[i] + "\\";
					TreeNode folder = null;
					foreach (TreeNode node in current.Nodes)
					{
						if (node.Name == path) { folder = node; break; }
					}
					if (folder == null)
					{
						folder = new TreeNode(parts[i]);
						folder.Name = path;
						folder.ImageKey = folder.SelectedImageKey = FolderKey;
						current.Nodes.Add(folder);
					}
					current = folder;
				}
				string last = parts[parts.Length - 1];
				if (!folderOnly && last.Length > 0 && current.Nodes.Find(name, false).Length == 0)
				{
					AddFile(current.Nodes, name, last, null);
				}
			}
			root.Expand();
		}

		/// <summary>
		/// 完全な名前のノードを返します。なければ null を返します。
		/// </summary>
		public TreeNode GetNode(string name)
		{
			return string.IsNullOrEmpty(name) ? null : NodeFind(name);
		}

		/// <summary>
		/// ノードの完全な名前を返します。
		/// </summary>
		public string NodeFullName(TreeNode node)
		{
			return node.Name;
		}

		/// <summary>
		/// 全部を開いた時の表示順で、次のノードを返します。最後なら null を返します。
		/// </summary>
		public TreeNode NextNode(TreeNode node)
		{
			if (node == null) return null;
			if (node.Nodes.Count > 0) return node.Nodes[0];
			while (node != null)
			{
				if (node.NextNode != null) return node.NextNode;
				node = node.Parent;
			}
			return null;
		}

		/// <summary>
		/// 全部を開いた時の表示順で、前のノードを返します。ルートなら null を返します。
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
		/// 完全な名前のノードを選択します。
		/// </summary>
		public void SetSelectedNode(string name)
		{
			TreeNode node = GetNode(name);
			if (node != null) treeView.SelectedNode = node;
		}

		/// <summary>
		/// 選択するノードの完全な名前を設定します。
		/// </summary>
		public string SelectedNode
		{
			set { SetSelectedNode(value); }
		}

		/// <summary>
		/// 閉じているフォルダの完全な名前。設定するとそのフォルダを閉じます。
		/// </summary>
		public StringCollection CollapseNames
		{
			get
			{
				StringCollection names = new StringCollection();
				AddCollapseNames(treeView.Nodes, names);
				return names;
			}
			set
			{
				if (value == null) return;
				foreach (string name in value)
				{
					TreeNode node = GetNode(name);
					if (node != null) node.Collapse();
				}
			}
		}

		private static void AddCollapseNames(TreeNodeCollection nodes, StringCollection names)
		{
			foreach (TreeNode node in nodes)
			{
				if (node.Nodes.Count == 0) continue;
				if (!node.IsExpanded) names.Add(node.Name);
				AddCollapseNames(node.Nodes, names);
			}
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
			Selected?.Invoke(this, node.Name);
		}
	}
}
