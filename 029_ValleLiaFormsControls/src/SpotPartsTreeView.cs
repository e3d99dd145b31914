using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using ValleLia.Tools;

namespace ValleLia.Forms.Controls
{
	/// <summary>
	/// 部品ツリー(SpotPartsTree)のフォルダを表示するツリービュー。渡したツリー自身はノードにならず、
	/// その下のフォルダが一番上に並びます。ノードの Name はフォルダ名、Tag はそのフォルダです。
	/// </summary>
	public class SpotPartsTreeView : TreeView
	{
		/// <summary>
		/// 表示しないフォルダの名前。
		/// </summary>
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public List<string> DelFolders { get; set; }

		/// <summary>
		/// tree の下のフォルダをすべての深さまで表示します。
		/// </summary>
		public void InitTreeFolder(SpotPartsTree tree)
		{
			InitTreeFolder(tree, int.MaxValue);
		}

		/// <summary>
		/// tree の下のフォルダを depth 段まで表示します。tree が null なら空になります。
		/// </summary>
		public void InitTreeFolder(SpotPartsTree tree, int depth)
		{
			BeginUpdate();
			Nodes.Clear();
			if (tree != null) AddFolders(Nodes, tree, depth);
			EndUpdate();
		}

		private void AddFolders(TreeNodeCollection nodes, SpotPartsTree tree, int depth)
		{
			if (depth <= 0) return;
			foreach (SpotPartsTree folder in tree)
			{
				if (DelFolders != null && DelFolders.Contains(folder.Name)) continue;
				TreeNode node = nodes.Add(folder.Name, folder.Name, "Folder", "Folder");
				node.Tag = folder;
				AddFolders(node.Nodes, folder, depth - 1);
			}
		}

		/// <summary>
		/// 選択されているフォルダを返します。選択がなければ null を返します。
		/// </summary>
		public SpotPartsTree GetSetectionPartsTree()
		{
			return SelectedNode == null ? null : SelectedNode.Tag as SpotPartsTree;
		}

		/// <summary>
		/// 選択されているフォルダの最初の部品の PartsID を返します。部品がなければ null を返します。
		/// </summary>
		public PartsID GetSetectionPartsID()
		{
			SpotPartsTree tree = GetSetectionPartsTree();
			return tree != null && tree.TreeItemCount > 0 ? tree.get_TreeItem(0).PartsID : null;
		}

		/// <summary>
		/// ノードを開きます。
		/// </summary>
		public void Expand(TreeNode node)
		{
			if (node != null) node.Expand();
		}
	}
}
