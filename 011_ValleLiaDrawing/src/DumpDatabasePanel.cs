/*
 * A development panel that shows entity dictionaries in a tree with two roots, one for the current
 * change and one for the last update. UpdateDatabase and SetLastUpdateDatabase each rebuild one
 * root through Fill. Fill gives that root four group nodes, and each entity node under a group
 * stores its uint key in Tag. SelectEntities then walks exactly three levels (root, group, entity)
 * and recolours the entity nodes whose key is in the given set.
 */
using System.Collections.Generic;
using System.Windows.Forms;
using ValleLia.Tools;

namespace ValleLia.Drawing
{
	/// <summary>
	/// 開発用: the entities of the latest database change (added, removed, backed up, redrawn),
	/// and those of the last undo step kept apart; the selected entities are highlighted.
	/// </summary>
	public class DumpDatabasePanel : UserControl
	{
		private readonly TreeView treeView;
		private readonly TreeNode currentNode;
		private readonly TreeNode lastUpdateNode;

		public DumpDatabasePanel()
		{
			treeView = new TreeView { Dock = DockStyle.Fill, HideSelection = false };
			currentNode = treeView.Nodes.Add("更新");
			lastUpdateNode = treeView.Nodes.Add("最終更新");
			Controls.Add(treeView);
		}

		public void UpdateDatabase(Dictionary<uint, object> addEntities, Dictionary<uint, object> removeEntities, Dictionary<uint, object> backupEntities, Dictionary<uint, object> updateEntities)
		{
			Fill(currentNode, addEntities, removeEntities, backupEntities, updateEntities);
		}

		public void SetLastUpdateDatabase(Dictionary<uint, object> addEntities, Dictionary<uint, object> removeEntities, Dictionary<uint, object> backupEntities, Dictionary<uint, object> updateEntities)
		{
			Fill(lastUpdateNode, addEntities, removeEntities, backupEntities, updateEntities);
		}

		private void Fill(TreeNode node, Dictionary<uint, object> add, Dictionary<uint, object> remove, Dictionary<uint, object> backup, Dictionary<uint, object> update)
		{
			treeView.BeginUpdate();
			// Fill clears the root first, so a repeated call replaces the old groups instead of
			// appending to them. BeginUpdate and EndUpdate hold off repainting until every node
			// has been added.
			node.Nodes.Clear();
			AddGroup(node, "追加", add);
			AddGroup(node, "削除", remove);
			AddGroup(node, "バックアップ", backup);
			AddGroup(node, "再描画", update);
			node.Expand();
			treeView.EndUpdate();
		}

		private static void AddGroup(TreeNode node, string text, Dictionary<uint, object> entities)
		{
			// The group text carries the entry count, for example "追加 (3)". Reading Count means a
			// null dictionary throws here.
			TreeNode group = node.Nodes.Add(text + " (" + entities.Count + ")");
			foreach (KeyValuePair<uint, object> item in entities)
			{
				TreeNode entityNode = group.Nodes.Add(item.Key + ": " + (item.Value != null ? item.Value.ToString() : "(null)"));
				// SelectEntities matches nodes through this key, so it never parses the node text.
				entityNode.Tag = item.Key;
			}
		}

		/// <summary>
		/// Highlights the nodes of the entities; first: also brings the first one into view.
		/// </summary>
		public void SelectEntities(UInt32Collection ids, bool first)
		{
			TreeNode firstNode = null;
			foreach (TreeNode root in treeView.Nodes)
			{
				foreach (TreeNode group in root.Nodes)
				{
					foreach (TreeNode entityNode in group.Nodes)
					{
						// Nodes that do not match are reset to Color.Empty, which clears the
						// highlight left by an earlier call.
						bool selected = entityNode.Tag is uint id && ids.Contains(id);
						entityNode.BackColor = selected ? System.Drawing.SystemColors.Highlight : System.Drawing.Color.Empty;
						entityNode.ForeColor = selected ? System.Drawing.SystemColors.HighlightText : System.Drawing.Color.Empty;
						// The first match follows tree order: the current root before the
						// last-update root, and within a root the groups in add, remove, backup,
						// redraw order.
						if (selected && firstNode == null)
						{
							firstNode = entityNode;
						}
					}
				}
			}
			if (first && firstNode != null)
			{
				firstNode.EnsureVisible();
			}
		}
	}
}
