/*
 * Links a joint-detail record to its parts folder through the record's SheetID and FolderID, and
 * fills the record from that folder's named properties. UpdateFromParts rebuilds the
 * junction-condition table, keyed by the circled-digit suffix of each property key, and sets the
 * root number and main-size count. GetJunctionCondition then reads that table and falls back to
 * entry 0. The assembly-path pair turns the two IDs into a backslash path and back.
 */
using System;
using System.Collections.Generic;
using ValleLia.Databases;
using ValleLia.Tools;

namespace ValleLia.Commands
{
	/// <summary>
	/// 継手詳細情報の操作を行うクラス
	/// </summary>
	public class PartsSubSetJointDataFunctions
	{
		public static string GetDisplayName(PartsSubSetJointDataInfo jointData, PartsSheets partsSheets)
		{
			PartsFolder folder = partsSheets.GetPartsFolder(jointData.SheetID, jointData.FolderID);

			// Returns null when no folder matches; a folder without a "名称" property gives the
			// empty default.
			if (folder == null)
				return null;

			return folder.GetPropertyValue("名称", "");
		}

		public static bool UpdateFromParts(PartsSubSetJointDataInfo data, PartsFolder partsFolder)
		{
			bool result = true;
			string jointName;
			JunctionConditionInfo junction;
			short junctionNo;

			// A null folder leaves data as it was, and the method still returns true.
			if (partsFolder != null)
			{
				data.MainSizeCount = 1;
				// The whole table is replaced, so any conditions set on data before this call are
				// dropped.
				data.JunctionConditions = new Dictionary<short, JunctionConditionInfo>();
				bool needsUniqueNo = false;
				int last;
				foreach (string key in partsFolder.GetPropertyKeys())
				{
					jointName = key;
					last = jointName.Length - 1;
					// The last character of the key picks the junction number: a key ending in ③
					// gives index 2 plus 1, so 3, while any other last character gives -1 plus 1,
					// so 0.
					junctionNo = (short)("①②③④⑤⑥⑦⑧⑨⑩⑪⑫⑬⑭⑮⑯⑰⑱⑲⑳".IndexOf(jointName[last]) + 1);
					// Keys outside the four connection prefixes go to entry 0, even if they end in
					// a circled digit.
					if (junctionNo < 0 || needsUniqueNo || (!jointName.StartsWith("接合工法タイプ") && !jointName.StartsWith("接合凹凸タイプ") && !jointName.StartsWith("接合材料タイプ")
						&& !jointName.StartsWith("接続口種類")))
					{
						junctionNo = 0;
					}

					// Every key, including root, shape and main-size keys, creates or reuses an
					// entry, so entry 0 exists whenever the folder has any non-connection
					// property.
					if (data.JunctionConditions.ContainsKey(junctionNo))
						junction = data.JunctionConditions[junctionNo];
					else
					{
						junction = new JunctionConditionInfo();
						data.JunctionConditions.Add(junctionNo, junction);
					}

					if (jointName.StartsWith("接合工法タイプ"))
						junction.ConnectTypeName = partsFolder.GetPropertyValue(key);
					else if (jointName.StartsWith("接合凹凸タイプ"))
						junction.InsertTypeName = partsFolder.GetPropertyValue(key);
					else if (jointName.StartsWith("接合材料タイプ"))
						junction.PipeTypeName = partsFolder.GetPropertyValue(key);
					else if (jointName.StartsWith("接続口種類"))
						junction.SizeCategory = partsFolder.GetPropertyValue(key);
					else if (jointName.StartsWith("ルーツ位置"))
					{
						String value = "不定";
						// "不定" gives -1, "③" gives 3, and a value not in the list gives 0.
						if (partsFolder.GetPropertyValue(key) == value)
							data.RootNo = -1;
						else
						{
							string root = "①②③④⑤⑥⑦⑧⑨⑩⑪⑫⑬⑭⑮⑯⑰⑱⑲⑳";
							data.RootNo = (short)(root.IndexOf(partsFolder.GetPropertyValue(key)) + 1);
						}
					}
					else if (jointName.StartsWith("形状タイプ"))
					{
						// A shape value beginning with "B", such as "B1", marks two main sizes.
						if (partsFolder.GetPropertyValue(key).StartsWith("B"))
							data.MainSizeCount = 2;
					}
					else if (jointName.StartsWith("メインサイズ"))
					{
						String value = "FALSE";
						if (partsFolder.GetPropertyValue(key) == value)
							result = false;
					}
				}
			}

			// Applied after the loop, so a "FALSE" main-size flag wins whatever the key order:
			// shape "B…" plus "FALSE" ends at 1.
			if (data.MainSizeCount == 2 && !result)
			{
				data.MainSizeCount = 1;
			}

			// True on every path; result only steers MainSizeCount.
			return true;
		}

		public static PartsFolder GetPartsFolder(PartsSubSetJointDataInfo jointData, PartsSheets partsSheets)
		{
			if (partsSheets == null)
				return null;

			return partsSheets.GetPartsFolder(jointData.SheetID, jointData.FolderID);
		}

		public static string GetAssemblyPath(PartsSubSetJointDataInfo data)
		{
			string folderId = data.FolderID;
			// Sheet "S1" and folder "F7" give GUID\S1\F7, the form SetAssemblyPath reads back.
			return "GUID\\" + data.SheetID + "\\" + folderId;
		}

		public static void SetAssemblyPath(PartsSubSetJointDataInfo data, string value)
		{
			if (!string.IsNullOrEmpty(value))
			{
				string[] pathArray = value.Split(new char[] { '\\' });
				// Only segments 1 and 2 are read and the first segment is not checked; an empty
				// value or a path with fewer than three segments leaves the IDs unchanged.
				if (pathArray != null && pathArray.Length >= 3)
				{
					data.SheetID = pathArray[1];
					data.FolderID = pathArray[2];
				}
			}
		}

		public static JunctionConditionInfo GetJunctionCondition(PartsSubSetJointDataInfo data, int no)
		{
			short junctionNo;
			Dictionary<short, JunctionConditionInfo> junctionConditions = data.JunctionConditions;
			if (junctionConditions == null)
				return null;

			junctionNo = (short)no;
			// Tries the exact number, then the shared entry 0, else null; a null table also gives
			// null.
			if (junctionConditions.ContainsKey(junctionNo))
				return data.JunctionConditions[junctionNo];
			else if (data.JunctionConditions.ContainsKey(0))
				return data.JunctionConditions[0];

			return null;
		}
	}
}
