/*
 * Hosts a borderless tree of folders and items that opens under a cell and closes on a click or on
 * Return. Callers fill it with one of the SetTreeViewNodes overloads, place it with CalcBounds,
 * and then show it. OnClosed raises Selected with the selected node, unless Escape cancelled or
 * the node is not selectable. Folders and items are told apart only by ImageKey, and IsSelectable,
 * GetFolder, Collapse and GetCollapseNames all depend on that. Derived forms change what is
 * reported by overriding OnSelected.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Drawing;
using System.Windows.Forms;
using ValleLia.Tools;
using static ValleLia.Application;
using StringCollection = System.Collections.Specialized.StringCollection;

namespace ValleLia.Forms.Controls
{
	/// <summary>
	/// フォルダと項目をツリーで選ぶドロップダウン。選んで閉じると、項目のノードの Name を Selected で知らせます。
	/// </summary>
	public class DropDownFormTreeView : Form
	{
		/// <summary>
		/// フォルダのノードの ImageKey。
		/// </summary>
		protected const string FolderKey = "Folder";

		/// <summary>
		/// 項目のノードの ImageKey。
		/// </summary>
		protected const string FileKey = "File";

		protected TreeView treeView;

		public DropDownFormTreeView()
		{
			treeView = new TreeView();
			treeView.BorderStyle = BorderStyle.None;
			treeView.Dock = DockStyle.Fill;
			treeView.HideSelection = false;
			treeView.NodeMouseClick += TreeView_NodeMouseClick;
			treeView.ImageList = Application.SmallImages.CreateImageList(16, 16, FolderKey, FileKey);
			ClientSize = new Size(284, 284);
			ControlBox = false;
			Controls.Add(treeView);
			FormBorderStyle = FormBorderStyle.None;
			MaximizeBox = false;
			MinimizeBox = false;
			ShowIcon = false;
			ShowInTaskbar = false;
			StartPosition = FormStartPosition.Manual;
			// Folders can be selected unless a caller turns this off.
			EnabledSelectFolder = true;
		}

		/// <summary>
		/// 項目が選ばれて閉じた時に発生します。
		/// </summary>
		public event DropDownFormTreeViewSelectedEventHandler Selected;

		/// <summary>
		/// フォルダも選べるかどうか。
		/// </summary>
		public bool EnabledSelectFolder { get; set; }

		#region ノードの設定
		/// <summary>
		/// キーをフォルダ、値を項目としてノードを作ります。項目の Name は「キー\値」です。value と同じ値の項目を選択します。
		/// </summary>
		public void SetTreeViewNodes(StringPairList items, string value)
		{
			treeView.Nodes.Clear();
			foreach (StringPairList.Item item in items.List)
			{
				// The pair (Cable, A) gives an item with Name "Cable\A" and text A under the
				// folder Cable. When several items equal value, the last one stays selected.
				TreeNode node = AddFile(GetFolder(item.Key).Nodes, item.Key + "\\" + item.Value, item.Value, null);
				if (item.Value == value) treeView.SelectedNode = node;
			}
		}

		/// <summary>
		/// 配線材料の候補を、ケーブル、それ以外の順にグループごとのフォルダに並べます。項目の Name は材料の ID です。
		/// </summary>
		public void SetTreeViewNodes(WiringMaterialInfos infos, int selectedID)
		{
			treeView.Nodes.Clear();
			TreeNode cable = infos.SetTreeViewNodes(true, treeView.Nodes, (uint)selectedID);
			TreeNode other = infos.SetTreeViewNodes(false, treeView.Nodes, (uint)selectedID);
			// A selection found among the cables wins over one found among the others.
			treeView.SelectedNode = cable ?? other;
		}

		/// <summary>
		/// キーをフォルダ、リストの要素を項目としてノードを作ります。項目の Tag は要素、Name は「キー\要素の文字列」です。
		/// selected と等しい要素の項目を選択します。
		/// </summary>
		public void SetTreeViewNodes(Dictionary<string, List<object>> items, object selected)
		{
			treeView.Nodes.Clear();
			foreach (KeyValuePair<string, List<object>> pair in items)
			{
				TreeNode folder = GetFolder(pair.Key);
				foreach (object item in pair.Value)
				{
					// A null element shows as empty text and is never selected, because Equals is
					// called on the element itself.
					string text = item == null ? string.Empty : item.ToString();
					TreeNode node = AddFile(folder.Nodes, pair.Key + "\\" + text, text, item);
					if (item != null && item.Equals(selected)) treeView.SelectedNode = node;
				}
			}
		}

		private TreeNode GetFolder(string text)
		{
			// Only top-level nodes are searched, so folders here are never nested.
			foreach (TreeNode node in treeView.Nodes)
			{
				if (node.ImageKey == FolderKey && node.Text == text) return node;
			}
			TreeNode folder = new TreeNode(text);
			folder.Name = text;
			folder.ImageKey = folder.SelectedImageKey = FolderKey;
			treeView.Nodes.Add(folder);
			return folder;
		}

		protected static TreeNode AddFile(TreeNodeCollection nodes, string name, string text, object tag)
		{
			TreeNode node = new TreeNode(text);
			node.Name = name;
			node.Tag = tag;
			node.ImageKey = node.SelectedImageKey = FileKey;
			nodes.Add(node);
			return node;
		}

		/// <summary>
		/// Name が name のノードを探します。なければ null を返します。
		/// </summary>
		public TreeNode NodeFind(string name)
		{
			// Find with true searches all descendants by Name, and the first match is returned.
			TreeNode[] found = treeView.Nodes.Find(name, true);
			return found.Length > 0 ? found[0] : null;
		}
		#endregion

		#region 展開
		public void ExpandAll()
		{
			treeView.ExpandAll();
		}

		/// <summary>
		/// 文字列が name のフォルダを閉じます。
		/// </summary>
		public void Collapse(string name)
		{
			foreach (TreeNode node in treeView.Nodes)
			{
				// Every top-level folder with that text is collapsed, not only the first.
				if (node.ImageKey == FolderKey && node.Text == name) node.Collapse();
			}
		}

		/// <summary>
		/// 閉じているフォルダの文字列を返します。
		/// </summary>
		public StringCollection GetCollapseNames()
		{
			StringCollection names = new StringCollection();
			foreach (TreeNode node in treeView.Nodes)
			{
				if (node.ImageKey == FolderKey && !node.IsExpanded) names.Add(node.Text);
			}
			return names;
		}
		#endregion

		#region 位置
		/// <summary>
		/// cellBounds(画面座標)の下に、その幅以上で開きます。
		/// </summary>
		public void CalcBounds(Rectangle cellBounds)
		{
			CalcBounds(cellBounds, Size);
		}

		/// <summary>
		/// cellBounds(画面座標)の下に size の大きさで開きます。幅は cellBounds より狭くしません。
		/// </summary>
		public void CalcBounds(Rectangle cellBounds, Size size)
		{
			// A size 100 wide under a cell 200 wide becomes 200 wide before GetDropDownBounds
			// places the form.
			if (size.Width < cellBounds.Width) size.Width = cellBounds.Width;
			Bounds = ControlPaint.GetDropDownBounds(cellBounds, size);
		}
		#endregion

		#region 選択
		/// <summary>
		/// ノードを選べるかどうか。フォルダは EnabledSelectFolder の時だけ選べます。
		/// </summary>
		protected bool IsSelectable(TreeNode node)
		{
			return node != null && (EnabledSelectFolder || node.ImageKey != FolderKey);
		}

		/// <summary>
		/// 選ばれたノードの名前を知らせます。
		/// </summary>
		protected virtual void OnSelected(TreeNode node)
		{
			Selected?.Invoke(this, node.Name);
		}

		protected override bool ProcessDialogKey(Keys keyData)
		{
			switch (keyData)
			{
			case Keys.Return:
				// Return is consumed even when the node cannot be chosen, so the form stays open
				// and the key is not passed on.
				if (IsSelectable(treeView.SelectedNode)) Close();
				return true;
			case Keys.Escape:
				// Cancel tells OnClosed not to report the selection.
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
			// A click that closes the form leaves DialogResult unset, so the node selected in the
			// click handler is reported here.
			if (DialogResult != DialogResult.Cancel && IsSelectable(treeView.SelectedNode))
			{
				OnSelected(treeView.SelectedNode);
			}
		}

		private void TreeView_NodeMouseClick(object sender, TreeNodeMouseClickEventArgs e)
		{
			// Clicks outside the node's label bounds, such as on the expand glyph or on the empty
			// part of the row, are ignored, and so are clicks with any button other than the left.
			if (e.Button != MouseButtons.Left || e.Node == null || !e.Node.Bounds.Contains(e.X, e.Y)) return;
			if (!IsSelectable(e.Node)) return;
			treeView.SelectedNode = e.Node;
			// Close is posted with BeginInvoke, so the form closes only after the click handling
			// has finished.
			BeginInvoke(new InvokeDelegate(Close));
		}
		#endregion
	}
}
