/*
 * Builds a joint's default joint-type tree from the parts sheets. The joint's Path selects a joint
 * group for the language, and each group item is resolved to a parts folder. Folders with a
 * "形状タイプ" value and "デフォルト" equal to "TRUE" become nodes grouped under that shape type.
 * GetJointData gives each node a first junction table, then UpdateFromParts refreshes the node's
 * record from the same folder.
 */
using System;
using System.Collections.Generic;
using ValleLia.Tools;
using ValleLia.Databases;

namespace ValleLia.Commands
{
	/// <summary>
	/// 継手詳細情報管理クラス
	/// </summary>
	public class PartsSubSetJointFunctions
	{
		public static PartsJointGroup GetJointGroup(PartsSubSetJointInfo joint, PartsSheets partsSheets, SpotPartsTreeLanguage language)
		{
			PartsJointGroups jointGroups = PartsSheets.GetPartsJointGroups(language);
			// Returns null when there is no table for the language or no group for this Path.
			if (jointGroups != null && jointGroups.ContainsKey(joint.Path))
			{
				return jointGroups[joint.Path];
			}

			return null;
		}

		public static List<PartsFolder> GetPartsFolders(PartsSubSetJointInfo joint, PartsSheets partsSheets, SpotPartsTreeLanguage language)
		{
			PartsJointGroup group = GetJointGroup(joint, partsSheets, language);
			if (group == null)
				return null;

			PartsFolder folder;
			List<PartsFolder> folders = new List<PartsFolder>();
			// Group items whose folder cannot be found are dropped, so the list can be empty but
			// is not null when the group exists.
			foreach (PartsJointGroupItem item in group)
			{
				folder = partsSheets.GetPartsFolder(item.SheetID, item.FolderID);
				if (folder != null)
					folders.Add(folder);
			}

			return folders;
		}

		public static bool SetNodesDefault(PartsSubSetJointInfo joint, PartsSheets partsSheets, bool rectAngleDuct)
		{
			Dictionary<string, List<PartsSubSetJointTypeNodeInfo>> nodes = joint.Nodes;
			// Existing nodes are cleared first, so repeated calls do not append duplicates.
			if (nodes != null)
				nodes.Clear();

			List<PartsFolder> folders = GetPartsFolders(joint, partsSheets, joint.Language);
			// True as soon as the group yields any folder, even if none passes the filters below
			// and no node is added; false when there is no group or no resolvable folder.
			if (folders != null && folders.Count != 0)
			{
				string jointType = null;
				PartsSubSetJointTypeNodeInfo jointNode;
				PartsSubSetJointDataInfo jointData;
				Dictionary<short, JunctionConditionInfo> junctionConditions = null;
				foreach (PartsFolder folder in folders)
				{
					if (string.IsNullOrEmpty(folder.GetPropertyValue("形状タイプ", "")))
						continue;

					String value = "TRUE";
					if (folder.GetPropertyValue("デフォルト", "") != value)
						continue;

					// Reset each pass because GetJointData only writes through its ref parameters.
					jointType = null;
					junctionConditions = null;
					GetJointData(folder, ref jointType, ref junctionConditions);

					if (string.IsNullOrEmpty(jointType))
						continue;

					jointNode = new PartsSubSetJointTypeNodeInfo();
					jointData = new PartsSubSetJointDataInfo();
					jointData.JointName = folder.GetPropertyValue("名称");
					jointData.SheetID = folder.SheetID;
					jointData.FolderID = folder.FolderID;
					jointData.JunctionConditions = junctionConditions;
					// Resolves the folder again from the IDs just copied; when it is found,
					// UpdateFromParts replaces the table set above with one that also holds
					// "接続口種類" and the shared entry 0.
					PartsSubSetJointDataFunctions.UpdateFromParts(jointData, PartsSubSetJointDataFunctions.GetPartsFolder(jointData, partsSheets));
					jointNode.JointData = jointData;
					// Nodes with the same shape type share one list, in folder order.
					AddNode(joint, jointType, jointNode);
				}
				return true;
			}

			return false;
		}

		public static bool IsBendJoint(PartsSubSetJointInfo joint)
		{
			// The comparison is exact, so any other path, including other bend-like names, returns
			// false.
			return joint.Path == "ベンド_ベンド" || joint.Path == "フレキベンド_フレキベンド";
		}

		public static bool GetJointData(PartsFolder folder, ref string jointType, ref Dictionary<short, JunctionConditionInfo> junctionConditions)
		{
			// A null folder leaves both ref values unchanged and returns false.
			if (folder != null)
			{
				jointType = folder.GetPropertyValue("形状タイプ", "");
				junctionConditions = new Dictionary<short, JunctionConditionInfo>();
				JunctionConditionInfo junction;
				short junctionNo;
				String jointName;
				int last;

				foreach (string key in folder.GetPropertyKeys())
				{
					jointName = key;
					last = jointName.Length - 1;
					// A key ending in ② gives 2; other keys give 0 and are skipped, so unlike
					// UpdateFromParts no entry 0 is made.
					junctionNo = (short)("①②③④⑤⑥⑦⑧⑨⑩⑪⑫⑬⑭⑮⑯⑰⑱⑲⑳".IndexOf(jointName[last]) + 1);
					if (junctionNo > 0)
					{
						// Any key ending in a circled digit creates an entry, even when its prefix
						// matches none of the three below, leaving that entry's names unset.
						if (junctionConditions.ContainsKey(junctionNo))
							junction = junctionConditions[junctionNo];
						else
						{
							junction = new JunctionConditionInfo();
							junctionConditions.Add(junctionNo, junction);
						}

						if (jointName.StartsWith("接合工法タイプ"))
							junction.ConnectTypeName = folder.GetPropertyValue(key);
						else if (jointName.StartsWith("接合凹凸タイプ"))
							junction.InsertTypeName = folder.GetPropertyValue(key);
						else if (jointName.StartsWith("接合材料タイプ"))
							junction.PipeTypeName = folder.GetPropertyValue(key);
					}
				}

				return true;
			}

			return false;
		}

		public static void AddNode(PartsSubSetJointInfo joint, string jointType, PartsSubSetJointTypeNodeInfo node)
		{
			// Creates the list on the first use of a shape type and appends after that;
			// joint.Nodes must not be null.
			if (!joint.Nodes.ContainsKey(jointType))
			{
				List<PartsSubSetJointTypeNodeInfo> nodeList = new List<PartsSubSetJointTypeNodeInfo>();
				nodeList.Add(node);
				joint.Nodes.Add(jointType, nodeList);
			}
			else
				joint.Nodes[jointType].Add(node);
		}
	}
}
