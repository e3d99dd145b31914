/*
 * Exports group membership as a CSV file. Each configured tree-info item whose kind name matches a
 * setting name yields an entity tree node. That node is pruned to exportable entity types and
 * flattened into leaf branches with dash-joined group names. Each leaf then adds one row per
 * entity: process name, group name, external ID, entity ID and a composite ID string.
 * guidUniqueDict persists across SetCSVLines calls, so a composite ID is written at most once per
 * process name. Any failure while saving sets BatchError -109.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows.Forms;

using ValleLia.Shading;
using ValleLia.Forms;

namespace ValleLia.Commands.Drawing
{
	public class RebroToGoGroupInfo : Command
	{
		/// <summary>
		/// Maps each process name to the composite IDs already written for it. It is filled for the
		/// whole command run and never cleared, so duplicates are suppressed across every branch
		/// and tree node of the same process.
		/// </summary>
		Dictionary<string, Tools.StringCollection> guidUniqueDict;
		public RebroToGoGroupInfo()
		{
			guidUniqueDict = new Dictionary<string, Tools.StringCollection>();
		}
		public override bool OnInitialize(string[] cmd, string[] args, SelectEntity selectEntity)
		{
			// OnStart dereferences both objects, so initialization fails when either is missing.
			bool ret = EntityTreePanel != null && Document != null;
			GC.KeepAlive(this);
			return ret;
		}

		public override void OnStart()
		{
			//DWG_LSでの標準格納ディレクトリは"エクスポートファイル\グループ情報.csv"

			Tools.EntityTreeSettings settings = EntityTreePanel.Settings;
			string fileName = "グループ情報.csv";
			// Path.Combine inserts a separator when GroupInfoDir lacks one, unlike the
			// concatenation used by the floor and layer exports.
			string path = System.IO.Path.Combine(((ValleLia.Drawing.Document)Document).ToRebroToGoInfo.GroupInfoDir,fileName);

			SaveCSVFile(path,settings);
		}
		public override void OnEnd()
		{
		}
		private void SaveCSVFile(string filename, Tools.EntityTreeSettings entityTreeSettings)
		{
			

			Tools.CSVDocument csvDoc = new Tools.CSVDocument();

			csvDoc.AddLine(new string[]{
				"工程名",
				"グループ名",
				"外部参照ID",
				"要素ID",
				"GUID"});

			string[] names = entityTreeSettings.GetSettingNamesWithExternalArray();
			// With no setting names, only the column row is added, but the file is still written
			// with its header lines.
			if(names.Length > 0) {
				List<Tuple<Tools.EntityTreeNode, string, string>> entityTreeNodes = new List<Tuple<Tools.EntityTreeNode, string, string>>();
				Tools.ToRebroToGoInfo tri = ((ValleLia.Drawing.Document)Document).ToRebroToGoInfo;
				var itemList = tri.OutputEntityTreeInfos;
				ValleLia.Tools.StringCollection outputIdList = PropertyExport.GetRebroToGoPropertyExportEntityTypeIDs();
				foreach(Tools.ToRebroToGoInfo.EntityTreeInfo info in itemList) {
					// Items whose kind name is not a setting name are skipped. The index that is
					// found also selects that setting's value list.
					int index = Array.IndexOf(names, info.KindName);
					if(index < 0) {
						continue;
					}
					var valueList = entityTreeSettings.get_ValueList(index);
					//系統情報を取得
					Tools.EntityTreeNode	node = EntityTreePanel.GetEntityTreeNode(valueList);
					// Returns null when nothing in the tree passes the type filter.
					// GetBranchNodeList then yields no branches for that entry.
					node = GetFilteredEntityTreeNode(node, outputIdList);
					entityTreeNodes.Add(new Tuple<Tools.EntityTreeNode, string, string>(node, info.ProcessName, info.HierarchyPath));
				}

				// Fallback used when no item matched: the first setting is exported with its own
				// name as the process name and an empty hierarchy path, which puts every leaf in
				// stock mode.
				if(entityTreeNodes.Count == 0) {
					var valueList = entityTreeSettings.get_ValueList(0);
					Tools.EntityTreeNode node = EntityTreePanel.GetEntityTreeNode(valueList);
					node = GetFilteredEntityTreeNode(node,outputIdList);
					entityTreeNodes.Add(new Tuple<Tools.EntityTreeNode, string, string>(node, names[0], ""));
				}

				foreach(Tuple<Tools.EntityTreeNode, string, string> tuple in entityTreeNodes) {
					Tools.EntityTreeNode node = tuple.Item1;
					string processName = tuple.Item2;
					string nodeName = tuple.Item3;
					// An empty hierarchy path exports every leaf. Otherwise only leaves under a
					// child whose Name equals the path are taken.
					bool isStock = string.IsNullOrEmpty(nodeName) ? true : false;
					var branchNodeList = GetBranchNodeList(nodeName, null, node, isStock);
					foreach(Tuple<string, Tools.EntityTreeNode> branch in branchNodeList) {
						string groupName = branch.Item1;
						Tools.EntityTreeNode braNode = branch.Item2;

						SetCSVLines(csvDoc, processName, groupName, braNode);
					}
				}
			}

			System.IO.StreamWriter writer = null;

			try {
				writer = new System.IO.StreamWriter(filename, false, System.Text.Encoding.UTF8);
				writer.WriteLine("\"FileType\"=\"GroupInfo\"");
				writer.WriteLine("\"FileVersion\"=\"1.00\"");
				if(!csvDoc.Save(writer)) {
					BatchError = -109;
				}
			} catch(Exception) {
				BatchError = -109;
			} finally {
				if(writer != null) {
					writer.Close();
					writer = null;
				}
			}

			GC.KeepAlive(this);
		}

		/// <summary>
		/// Recursive depth-first walk that returns (group name, leaf node) pairs. isStock is a
		/// by-value copy. When a child's Name equals nodeName, the flag is set for that child's
		/// subtree and then forced to false for the following siblings.
		/// </summary>
		private List<Tuple<string, Tools.EntityTreeNode>> GetBranchNodeList(string nodeName, List<string> nodeTextList, Tools.EntityTreeNode node, bool isStock)
		{
			List<Tuple<string, Tools.EntityTreeNode>> branchNodeList = new List<Tuple<string, Tools.EntityTreeNode>>();
			if(node == null) {
				return branchNodeList;
			}

			List<string> textList = new List<string>();
			// The top-level call passes null, so textList stays empty and the root's text is left
			// out of group names. Each deeper call appends its own node's text. Example: root,
			// then a child "A", then a leaf "B" gives the group name "A-B".
			if(nodeTextList != null) {
				textList.AddRange(nodeTextList);
				textList.Add(node.Text);
			}

			if(node.Nodes.Count > 0) {
				foreach(Tools.EntityTreeNode childNode in node.Nodes) {
					isStock = (childNode.Name == nodeName) ? true : isStock;// ストック部分以下はすべて取得

					// 子ノードのグループ情報を再帰的に取得
					List<Tuple<string, Tools.EntityTreeNode>> childNodeList = GetBranchNodeList(nodeName, textList, childNode, isStock);
					branchNodeList.AddRange(childNodeList);
					
					isStock = (childNode.Name == nodeName) ? false : isStock;
				}
			} else if (isStock || node.Name == nodeName){
				Tuple<string, Tools.EntityTreeNode> branch = new Tuple<string, Tools.EntityTreeNode>(string.Join("-", textList), node);
				branchNodeList.Add(branch);
			}
			GC.KeepAlive(this);
			return branchNodeList;
		}

		private void SetCSVLines(Tools.CSVDocument csvDoc, string processName, string groupName, Tools.EntityTreeNode node)
		{
			foreach(KeyValuePair<uint, List<uint>> pair in node.Ids) {
				int externalID = (int)pair.Key;

				foreach(uint entityID in pair.Value) {
					string guid = CreateRebroToGoGUID((uint)externalID, entityID);

					//通り芯だけデータストリームのキャンバスに重複してguidがあるので、
					//Rebroへの情報取込み時に例外出るのでoutputのcsvから排除してやります
					if(guidUniqueDict.ContainsKey(processName) && guidUniqueDict[processName].Contains(guid)) {
						continue;
					}

					List<string> list = new List<string>();

					list.Add(processName);
					list.Add(groupName);
					list.Add(externalID.ToString());
					list.Add(entityID.ToString());
					list.Add(guid);

					csvDoc.AddLine(list);

					// The set is created lazily on the first row written for a process name.
					if(!guidUniqueDict.ContainsKey(processName)) {
						guidUniqueDict[processName] = new Tools.StringCollection();
					}
					guidUniqueDict[processName].Add(guid);
				}
			}

			GC.KeepAlive(this);
		}

		private string CreateRebroToGoGUID(uint externalID, uint entityID)
		{
			// Example: external ID 5 and entity ID 42 give "005" followed by 42 padded to 19
			// digits, 22 characters in all. Nineteen digits hold any uint, so only an external ID
			// above 999 widens the string.
			string guid = string.Format("{0:000}{1:0000000000000000000}", externalID, entityID);
			GC.KeepAlive(this);
			return guid;
		}

		/// <summary>
		/// Returns a pruned copy. The copy's Name is set from its Text, which is the value
		/// GetBranchNodeList compares with the hierarchy path. Each direct child of the copy then
		/// has SetHierarchyName called with null.
		/// </summary>
		private Tools.EntityTreeNode GetFilteredEntityTreeNode(Tools.EntityTreeNode node,Tools.StringCollection entityTypeIDs)
		{
			Tools.EntityTreeNode clone = FilterEntityTreeNode(node,entityTypeIDs);
			if(clone != null) {
				clone.Name = clone.Text;
				foreach(Tools.EntityTreeNode childClone in clone.Nodes) {
					childClone.SetHierarchyName(null);
				}
			}

			GC.KeepAlive(this);
			return clone;
		}
		/// <summary>
		/// Builds a pruned copy of the tree. For each external ID it keeps the entity IDs whose
		/// entity is found and whose type is in entityTypeIDs, after RemoveSameBendRouteEntities
		/// has thinned the list. A node with no surviving IDs returns null, and its whole subtree
		/// is dropped, even children that would keep entities.
		/// </summary>
		private Tools.EntityTreeNode FilterEntityTreeNode(Tools.EntityTreeNode node, Tools.StringCollection entityTypeIDs)
		{
			//保持
			Dictionary<uint, List<uint>> dic = new Dictionary<uint, List<uint>>();

			foreach(uint externalID in node.Ids.Keys) {
				Databases.DbEntities entities = new Databases.DbEntities();
				Tools.UInt32Collection idList = new Tools.UInt32Collection();
				foreach(uint id in node.Ids[externalID]) {
					Databases.DbEntity entity = FindEntity(externalID, id);
					if(entity != null && entityTypeIDs.Contains(entity.EntityType)) {
						entities.Add(entity);
						if(!idList.Contains(id)) {
							idList.Add(id);
						}
					}
				}

				List<uint> externalIDs = new List<uint>();
				RemoveSameBendRouteEntities(externalID, entities);
				foreach(Databases.DbEntity entity in entities) {
					// 保持
					if(idList.Contains(entity.ID)) {
						externalIDs.Add(entity.ID);
					}
				}

				if(externalIDs.Count > 0) {
					dic.Add(externalID, externalIDs);
				}
			}

			if(dic.Count > 0) {
				Tools.EntityTreeNode clone = new Tools.EntityTreeNode();
				clone.Text = node.Text;
				clone.Ids = dic;

				foreach(Tools.EntityTreeNode childNode in node.Nodes) {
					Tools.EntityTreeNode childClone = FilterEntityTreeNode(childNode, entityTypeIDs);
					if(childClone != null) {
						clone.Nodes.Add(childClone);
					}
				}

				GC.KeepAlive(this);
				return clone;
			}

			return null;
		}
	}

}
