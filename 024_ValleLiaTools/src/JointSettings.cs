/*
 * Keeps a joint description as flat dotted keys in a SettingsProvider, and also deep-copies it,
 * compares it field by field and rewrites its part identifiers. PartsSubSetJointInfo holds named
 * lists of PartsSubSetJointTypeNodeInfo. Each node pairs conditions with a
 * PartsSubSetJointDataInfo, which in turn holds a short-keyed map of JunctionConditionInfo. Load,
 * Save, Copy and the compare methods walk down this tree, and each level adds its own suffix to
 * baseKey. Save writes counts plus index-numbered keys, and Load reads them back by the same
 * scheme, so the two must change together.
 */
using System;
using System.Collections.Generic;

namespace ValleLia.Tools
{
	/// <summary>
	/// One junction condition, made of four type and category strings stored under a
	/// caller-supplied key prefix.
	/// </summary>
	public class JunctionConditionInfo
	{
		public string ConnectTypeName;
		public string InsertTypeName;
		public string PipeTypeName;
		public string SizeCategory;

		/// <summary>
		/// A field is overwritten only when its key is found, so a missing key leaves the current
		/// value, which is null on a new instance. The method always returns true, so the result
		/// check in PartsSubSetJointDataInfo.Load never drops an entry.
		/// </summary>
		public bool Load(string baseKey, SettingsProvider settings)
		{
			string value15 = "";
			if (settings.GetValue(baseKey + ".ConnectTypeName", ref value15))
			{
				this.ConnectTypeName = value15;
			}
			string value16 = "";
			if (settings.GetValue(baseKey + ".InsertTypeName", ref value16))
			{
				this.InsertTypeName = value16;
			}
			string value17 = "";
			if (settings.GetValue(baseKey + ".PipeTypeName", ref value17))
			{
				this.PipeTypeName = value17;
			}
			string value18 = "";
			if (settings.GetValue(baseKey + ".SizeCategory", ref value18))
			{
				this.SizeCategory = value18;
			}
			// GC.KeepAlive only extends this object's lifetime to this point; it does not affect
			// the values read.
			GC.KeepAlive(this);
			return true;
		}

		/// <summary>
		/// Writes all four keys on every call, whatever their values, under baseKey plus the field
		/// suffix, e.g. "X.Condition0.PipeTypeName".
		/// </summary>
		public void Save(string baseKey, SettingsProvider settings)
		{
			string value3 = this.ConnectTypeName;
			settings.SetValue(baseKey + ".ConnectTypeName", value3);
			string value4 = this.InsertTypeName;
			settings.SetValue(baseKey + ".InsertTypeName", value4);
			string value5 = this.PipeTypeName;
			settings.SetValue(baseKey + ".PipeTypeName", value5);
			string value6 = this.SizeCategory;
			settings.SetValue(baseKey + ".SizeCategory", value6);
			GC.KeepAlive(this);
		}

		/// <summary>
		/// Copies the four strings by reference, which is enough because strings are immutable; a
		/// null source throws.
		/// </summary>
		public void Copy(JunctionConditionInfo source)
		{
			this.ConnectTypeName = source.ConnectTypeName;
			this.InsertTypeName = source.InsertTypeName;
			this.PipeTypeName = source.PipeTypeName;
			this.SizeCategory = source.SizeCategory;
		}

		public JunctionConditionInfo Clone()
		{
			JunctionConditionInfo junctionConditionInfo = new JunctionConditionInfo();
			junctionConditionInfo.Copy(this);
			return junctionConditionInfo;
		}

		/// <summary>
		/// String != compares by value, so two nulls match, but null and "" do not. A null
		/// argument, or one of another type, gives false.
		/// </summary>
		public bool IsEqualsForObjectCompare(object @object)
		{
			JunctionConditionInfo junctionConditionInfo = @object as JunctionConditionInfo;
			if (junctionConditionInfo == null)
			{
				return false;
			}
			if (this.ConnectTypeName != junctionConditionInfo.ConnectTypeName)
			{
				GC.KeepAlive(this);
				return false;
			}
			if (this.InsertTypeName != junctionConditionInfo.InsertTypeName)
			{
				GC.KeepAlive(this);
				return false;
			}
			if (this.PipeTypeName != junctionConditionInfo.PipeTypeName)
			{
				GC.KeepAlive(this);
				return false;
			}
			if (this.SizeCategory != junctionConditionInfo.SizeCategory)
			{
				GC.KeepAlive(this);
				return false;
			}
			return true;
		}
		public JunctionConditionInfo()
		{
		}
	}

	/// <summary>
	/// One joint entry: a name, junction conditions keyed by a short, a root number, a main size
	/// count, and a part located by SheetID plus FolderID.
	/// </summary>
	public class PartsSubSetJointDataInfo
	{
		public string JointName;
		public Dictionary<short, JunctionConditionInfo> JunctionConditions;
		public short RootNo;
		public short MainSizeCount;
		public string SheetID;
		public string FolderID;

		/// <summary>
		/// Creates the dictionary up front so that Save, Copy and compare can use it on a fresh
		/// instance.
		/// </summary>
		public PartsSubSetJointDataInfo()
		{
			this.JunctionConditions = new Dictionary<short, JunctionConditionInfo>();
		}

		/// <summary>
		/// Conditions are read as index-matched pairs. For example, with ConditionsCount 2, the
		/// keys ConditionKey0 and Condition0.*, then ConditionKey1 and Condition1.*, are read. If a
		/// ConditionKey is missing, its local stays 0, and because the dictionary indexer
		/// overwrites, a later index with the same key replaces an earlier one.
		/// </summary>
		public bool Load(string baseKey, SettingsProvider settings)
		{
			JunctionConditionInfo junctionConditionInfo = null;
			string value5 = "";
			if (settings.GetValue(baseKey + ".JointName", ref value5))
			{
				this.JointName = value5;
			}
			int value7 = 0;
			// If the count key is missing, the count stays 0 and the freshly created dictionary
			// stays empty.
			settings.GetValue(baseKey + ".ConditionsCount", ref value7);
			this.JunctionConditions = new Dictionary<short, JunctionConditionInfo>();
			int index = 0;
			if (0 < value7)
			{
				do
				{
					junctionConditionInfo = new JunctionConditionInfo();
					short value8 = 0;
					string argName = baseKey + ".ConditionKey" + index;
					settings.GetValue(argName, ref value8);
					if (junctionConditionInfo.Load(baseKey + ".Condition" + index, settings))
					{
						this.JunctionConditions[value8] = junctionConditionInfo;
					}
					index++;
				}
				while (index < value7);
			}
			// RootNo is assigned only when the key is found; otherwise it keeps its current value,
			// not the 1 held in the local. The same holds for MainSizeCount below.
			short value9 = 1;
			if (settings.GetValue(baseKey + ".RootNo", ref value9))
			{
				this.RootNo = value9;
			}
			int value10 = 0;
			settings.GetValue(baseKey + ".SiziesCount", ref value10);
			short value11 = 1;
			if (settings.GetValue(baseKey + ".MainSizeCount", ref value11))
			{
				this.MainSizeCount = value11;
			}
			string value13 = "";
			if (settings.GetValue(baseKey + ".SheetID", ref value13))
			{
				this.SheetID = value13;
			}
			string value15 = "";
			if (settings.GetValue(baseKey + ".FolderID", ref value15))
			{
				this.FolderID = value15;
			}
			GC.KeepAlive(this);
			return true;
		}

		/// <summary>
		/// Conditions are written in dictionary enumeration order with consecutive indexes. Each
		/// key and its value share one index, so Load pairs them again. For example, {5: A, 9: B}
		/// becomes ConditionsCount 2, ConditionKey0 = 5, Condition0.*, ConditionKey1 = 9 and
		/// Condition1.*.
		/// </summary>
		public void Save(string baseKey, SettingsProvider settings)
		{
			string value = this.JointName;
			settings.SetValue(baseKey + ".JointName", value);
			Dictionary<short, JunctionConditionInfo> junctionConditions = this.JunctionConditions;
			if (junctionConditions != null && junctionConditions.Count > 0)
			{
				int count = this.JunctionConditions.Count;
				string key = baseKey + ".ConditionsCount";
				settings.SetValue<int>(key, count);
				int index = 0;
				Dictionary<short, JunctionConditionInfo>.KeyCollection.Enumerator enumerator = this.JunctionConditions.Keys.GetEnumerator();
				if (enumerator.MoveNext())
				{
					do
					{
						KeyValuePair<short, JunctionConditionInfo> current = new KeyValuePair<short, JunctionConditionInfo>(enumerator.Current, JunctionConditions[enumerator.Current]);
						short key2 = current.Key;
						string baseKey2 = baseKey + ".ConditionKey" + index;
						settings.SetValue<short>(baseKey2, key2);
						string str = ".Condition";
						string localBaseKey = baseKey + str + index;
						JunctionConditionInfo value2 = current.Value;
						// A null condition still gets its key written but no Condition keys, so
						// Load rebuilds it as a condition with unset fields.
						if (value2 != null)
						{
							value2.Save(localBaseKey, settings);
						}
						index++;
					}
					while (enumerator.MoveNext());
				}
			}
			else
			{
				// A null or empty map is saved as count 0, so Load rebuilds an empty dictionary.
				string key3 = baseKey + ".ConditionsCount";
				settings.SetValue<int>(key3, 0);
			}
			short rootNo = this.RootNo;
			string key4 = baseKey + ".RootNo";
			settings.SetValue<short>(key4, rootNo);
			short mainSizeCount = this.MainSizeCount;
			string key5 = baseKey + ".MainSizeCount";
			settings.SetValue<short>(key5, mainSizeCount);
			string sheetID = this.SheetID;
			string key6 = baseKey + ".SheetID";
			settings.SetValue(key6, sheetID);
			string folderID = this.FolderID;
			string key7 = baseKey + ".FolderID";
			settings.SetValue(key7, folderID);
			GC.KeepAlive(this);
		}

		/// <summary>
		/// Deep copy: the dictionary and every condition are new objects. A null condition in the
		/// source becomes an empty JunctionConditionInfo rather than null, and a null source map
		/// becomes an empty one.
		/// </summary>
		public void Copy(PartsSubSetJointDataInfo source)
		{
			this.JointName = source.JointName;
			this.JunctionConditions = new Dictionary<short, JunctionConditionInfo>();
			Dictionary<short, JunctionConditionInfo> junctionConditions = source.JunctionConditions;
			if (junctionConditions != null && junctionConditions.Count > 0)
			{
				Dictionary<short, JunctionConditionInfo>.KeyCollection.Enumerator enumerator = source.JunctionConditions.Keys.GetEnumerator();
				if (enumerator.MoveNext())
				{
					do
					{
						short current = enumerator.Current;
						JunctionConditionInfo junctionConditionInfo = source.JunctionConditions[current];
						JunctionConditionInfo junctionConditionInfo2 = new JunctionConditionInfo();
						if (junctionConditionInfo != null)
						{
							junctionConditionInfo2.Copy(junctionConditionInfo);
						}
						this.JunctionConditions[current] = junctionConditionInfo2;
					}
					while (enumerator.MoveNext());
				}
			}
			this.RootNo = source.RootNo;
			this.MainSizeCount = source.MainSizeCount;
			this.SheetID = source.SheetID;
			this.FolderID = source.FolderID;
		}

		public PartsSubSetJointDataInfo Clone()
		{
			PartsSubSetJointDataInfo partsSubSetJointDataInfo = new PartsSubSetJointDataInfo();
			partsSubSetJointDataInfo.Copy(this);
			return partsSubSetJointDataInfo;
		}

		/// <summary>
		/// Builds a PartsID from SheetID and FolderID and passes its FolderFullID through
		/// convertInfos. Both fields are replaced only when the converted text differs and parses
		/// to a non-empty id; otherwise they stay unchanged.
		/// </summary>
		public void ConvertJointPartsID(PathConvertInfos convertInfos)
		{
			PartsID id = new PartsID(this.SheetID, this.FolderID);
			if (id != (PartsID)null && !id.IsEmpty())
			{
				string str = convertInfos.Convert(id.FolderFullID);
				if (str != id.FolderFullID)
				{
					PartsID id2 = new PartsID(str);
					if (id2 != (PartsID)null && !id2.IsEmpty())
					{
						this.SheetID = id2.SheetID;
						this.FolderID = id2.FolderID;
					}
				}
			}
		}

		/// <summary>
		/// Replaces SheetID with the value PartsID.GetSheetIDByLanguage derives from it.
		/// </summary>
		public void SheetIDByLanguage()
		{
			this.SheetID = PartsID.GetSheetIDByLanguage(this.SheetID);
			GC.KeepAlive(this);
		}

		/// <summary>
		/// Compares the scalar fields first, then the condition maps. The counts must match, and
		/// every key here must exist in the other map with an equal condition. Together these make
		/// the two key sets identical, whatever their enumeration order.
		/// </summary>
		public bool IsEqualsForObjectCompare(object @object)
		{
			PartsSubSetJointDataInfo partsSubSetJointDataInfo = @object as PartsSubSetJointDataInfo;
			if (partsSubSetJointDataInfo == null)
			{
				return false;
			}
			if (this.JointName != partsSubSetJointDataInfo.JointName)
			{
				GC.KeepAlive(this);
				return false;
			}
			if (this.RootNo != partsSubSetJointDataInfo.RootNo)
			{
				return false;
			}
			if (this.MainSizeCount != partsSubSetJointDataInfo.MainSizeCount)
			{
				return false;
			}
			if (this.SheetID != partsSubSetJointDataInfo.SheetID)
			{
				GC.KeepAlive(this);
				return false;
			}
			if (this.FolderID != partsSubSetJointDataInfo.FolderID)
			{
				GC.KeepAlive(this);
				return false;
			}
			int count = partsSubSetJointDataInfo.JunctionConditions.Count;
			if (this.JunctionConditions.Count != count)
			{
				GC.KeepAlive(this);
				return false;
			}
			Dictionary<short, JunctionConditionInfo>.KeyCollection.Enumerator enumerator = this.JunctionConditions.Keys.GetEnumerator();
			while (enumerator.MoveNext())
			{
				short current = enumerator.Current;
				if (!partsSubSetJointDataInfo.JunctionConditions.ContainsKey(current))
				{
					GC.KeepAlive(this);
					return false;
				}
				Dictionary<short, JunctionConditionInfo> junctionConditions = partsSubSetJointDataInfo.JunctionConditions;
				if (!this.JunctionConditions[current].IsEqualsForObjectCompare(junctionConditions[current]))
				{
					GC.KeepAlive(this);
					return false;
				}
			}
			return true;
		}
	}

	/// <summary>
	/// One node of a joint list, holding its own conditions and a joint data entry.
	/// </summary>
	public class PartsSubSetJointTypeNodeInfo
	{
		public PartsSubSetJointConditionsInfo Conditions;
		public PartsSubSetJointDataInfo JointData;

		/// <summary>
		/// Only JointData is created here, and Conditions stays null until Load or Copy runs.
		/// </summary>
		public PartsSubSetJointTypeNodeInfo()
		{
			this.JointData = new PartsSubSetJointDataInfo();
		}

		/// <summary>
		/// Always replaces both parts with newly loaded ones, under ".Conditions" and ".JointData",
		/// and ignores their Load results.
		/// </summary>
		public bool Load(string baseKey, SettingsProvider settings)
		{
			this.Conditions = new PartsSubSetJointConditionsInfo();
			this.Conditions.Load(baseKey + ".Conditions", settings);
			this.JointData = new PartsSubSetJointDataInfo();
			this.JointData.Load(baseKey + ".JointData", settings);
			GC.KeepAlive(this);
			return true;
		}

		/// <summary>
		/// A null part is skipped. A later Load still creates that part, reading it from absent
		/// keys.
		/// </summary>
		public void Save(string baseKey, SettingsProvider settings)
		{
			PartsSubSetJointConditionsInfo conditions = this.Conditions;
			if (conditions != null)
			{
				conditions.Save(baseKey + ".Conditions", settings);
			}
			PartsSubSetJointDataInfo jointData = this.JointData;
			if (jointData != null)
			{
				jointData.Save(baseKey + ".JointData", settings);
			}
			GC.KeepAlive(this);
		}

		/// <summary>
		/// When a source part is null, this keeps its current one rather than clearing it. A node
		/// made by Clone therefore keeps the JointData from its constructor and a null Conditions.
		/// </summary>
		public void Copy(PartsSubSetJointTypeNodeInfo source)
		{
			PartsSubSetJointDataInfo partsSubSetJointDataInfo = source.JointData;
			if (partsSubSetJointDataInfo != null)
			{
				PartsSubSetJointDataInfo source2 = partsSubSetJointDataInfo;
				PartsSubSetJointDataInfo partsSubSetJointDataInfo2 = new PartsSubSetJointDataInfo();
				partsSubSetJointDataInfo2.Copy(source2);
				this.JointData = partsSubSetJointDataInfo2;
			}
			PartsSubSetJointConditionsInfo conditions = source.Conditions;
			if (conditions != null)
			{
				PartsSubSetJointConditionsInfo source3 = conditions;
				PartsSubSetJointConditionsInfo partsSubSetJointConditionsInfo = new PartsSubSetJointConditionsInfo();
				partsSubSetJointConditionsInfo.Copy(source3);
				this.Conditions = partsSubSetJointConditionsInfo;
			}
			GC.KeepAlive(this);
		}

		public PartsSubSetJointTypeNodeInfo Clone()
		{
			PartsSubSetJointTypeNodeInfo partsSubSetJointTypeNodeInfo = new PartsSubSetJointTypeNodeInfo();
			partsSubSetJointTypeNodeInfo.Copy(this);
			return partsSubSetJointTypeNodeInfo;
		}

		/// <summary>
		/// Only JointData carries part identifiers, so the conversion goes only to it.
		/// </summary>
		public void ConvertJointPartsID(PathConvertInfos convertInfos)
		{
			PartsSubSetJointDataInfo jointData = this.JointData;
			if (jointData != null)
			{
				jointData.ConvertJointPartsID(convertInfos);
			}
			GC.KeepAlive(this);
		}

		/// <summary>
		/// Goes only to JointData, the one part holding a SheetID.
		/// </summary>
		public void SheetIDByLanguage()
		{
			PartsSubSetJointDataInfo jointData = this.JointData;
			if (jointData != null)
			{
				jointData.SheetIDByLanguage();
			}
			GC.KeepAlive(this);
		}

		public bool IsEqualsForObjectCompare(object @object)
		{
			PartsSubSetJointTypeNodeInfo partsSubSetJointTypeNodeInfo = @object as PartsSubSetJointTypeNodeInfo;
			if (partsSubSetJointTypeNodeInfo == null)
			{
				return false;
			}
			// Two null Conditions count as equal, but null and non-null do not.
			if (this.Conditions == null)
			{
				if (partsSubSetJointTypeNodeInfo.Conditions != null)
				{
					GC.KeepAlive(this);
					return false;
				}
			}
			else if (!this.Conditions.IsEqualsForObjectCompare(partsSubSetJointTypeNodeInfo.Conditions))
			{
				GC.KeepAlive(this);
				return false;
			}
			// The JointData comparison returns false when the other node's JointData is null,
			// because the cast inside it fails.
			if (!this.JointData.IsEqualsForObjectCompare(partsSubSetJointTypeNodeInfo.JointData))
			{
				GC.KeepAlive(this);
				return false;
			}
			return true;
		}
	}

	/// <summary>
	/// Top-level joint: a name, conditions, a path, node lists keyed by string, optional custom
	/// settings and a language.
	/// </summary>
	public class PartsSubSetJointInfo
	{
		public string Name;
		public PartsSubSetJointConditionsInfo Conditions;
		public string Path;
		public Dictionary<string, List<PartsSubSetJointTypeNodeInfo>> Nodes;
		public SettingsProvider CustomData;
		/// <summary>
		/// Starts as JP and is worked out again on every Load.
		/// </summary>
		public SpotPartsTreeLanguage language;

		/// <summary>
		/// Conditions and Nodes start non-null and the language starts as JP; CustomData stays null
		/// until Load or Copy sets it.
		/// </summary>
		public PartsSubSetJointInfo()
		{
			this.Conditions = new PartsSubSetJointConditionsInfo();
			this.Nodes = new Dictionary<string, List<PartsSubSetJointTypeNodeInfo>>();
			this.language = SpotPartsTreeLanguage.JP;
		}

		public SpotPartsTreeLanguage Language
		{
			get
			{
				return this.language;
			}
			set
			{
				this.language = value;
			}
		}

		/// <summary>
		/// The language is settled in stages. It is reset to JP, then taken from the first node's
		/// SheetID; if no such node exists, it comes from "&lt;first segment of
		/// baseKey&gt;.Pipe0.SheetID"; finally, a stored ".Language" key is read with the value
		/// found so far as its fallback.
		/// </summary>
		public bool Load(string baseKey, SettingsProvider settings)
		{
			string[] array = null;
			this.language = SpotPartsTreeLanguage.JP;
			string value23 = "";
			if (settings.GetValue(baseKey + ".Name", ref value23))
			{
				this.Name = value23;
			}
			this.Conditions = new PartsSubSetJointConditionsInfo();
			this.Conditions.Load(baseKey + ".Conditions", settings);
			string value26 = "";
			if (settings.GetValue(baseKey + ".Path", ref value26))
			{
				this.Path = value26;
			}
			int value27 = 0;
			// If the count key is missing, the count is 0 and no node lists are loaded.
			settings.GetValue(baseKey + ".NodesCount", ref value27);
			this.Nodes = new Dictionary<string, List<PartsSubSetJointTypeNodeInfo>>();
			bool languageSet = false;
			int nodeIndex = 0;
			if (0 < value27)
			{
				do
				{
					string value28 = "";
					string argName = baseKey + ".NodeKey" + nodeIndex;
					// A missing NodeKey leaves "". Lists that share a key overwrite earlier ones
					// in the dictionary.
					settings.GetValue(argName, ref value28);
					string key = value28;
					List<PartsSubSetJointTypeNodeInfo> list = new List<PartsSubSetJointTypeNodeInfo>();
					int value29 = 0;
					string argName1 = baseKey + ".NodeCount" + nodeIndex;
					settings.GetValue(argName1, ref value29);
					int entryIndex = 0;
					if (0 < value29)
					{
						do
						{
							PartsSubSetJointTypeNodeInfo partsSubSetJointTypeNodeInfo = new PartsSubSetJointTypeNodeInfo();
							string str = ".";
							// Entries are addressed by list index and position, e.g. nodeIndex 1
							// and entryIndex 2 give baseKey + ".Node1.2".
							string localBaseKey = baseKey + ".Node" + nodeIndex + str + entryIndex;
							// The node's Load always returns true, so every entry is added to the
							// list.
							if (partsSubSetJointTypeNodeInfo.Load(localBaseKey, settings))
							{
								PartsSubSetJointDataInfo jointData = partsSubSetJointTypeNodeInfo.JointData;
								// entryIndex + nodeIndex is zero only for the first entry of the first list,
								// so only that node sets the language.
								if (jointData != null && entryIndex + nodeIndex == 0)
								{
									this.language = PartsID.GetPartsLanguage(jointData.SheetID);
									languageSet = true;
								}
								list.Add(partsSubSetJointTypeNodeInfo);
							}
							entryIndex++;
						}
						while (entryIndex < value29);
					}
					this.Nodes[key] = list;
					nodeIndex++;
				}
				while (nodeIndex < value27);
			}
			// Used only when no first node supplied a language. For example, baseKey "Set.Joint3"
			// reads "Set.Pipe0.SheetID".
			if (!languageSet)
			{
				char[] separator = new char[]
				{
					'.'
				};
				// Split always returns at least one element for a non-null string, so array[0] is
				// the whole baseKey when it contains no dot.
				array = baseKey.Split(separator);
				if (array != null && array.Length > 0)
				{
					string text = "";
					string argName2 = array[0] + ".Pipe0.SheetID";
					settings.GetValue(argName2, ref text);
					string sheetID = text;
					// An empty or missing sheet id leaves the language as it stands, JP at this
					// point.
					if (!string.IsNullOrEmpty(sheetID))
					{
						this.language = PartsID.GetPartsLanguage(sheetID);
					}
				}
			}
			// Custom data comes back from the keys Save writes, and is null when none are stored.
			SettingsProvider customData = new SettingsProvider();
			this.CustomData = PartsSubSetInfos.LoadSettingsProvider(customData, baseKey + ".CustomData", settings) ? customData : null;
			// The derived language is passed as the fallback to GetEnum, so a stored ".Language"
			// key decides the final value.
			SpotPartsTreeLanguage value30 = this.language;
			this.language = settings.GetEnum<SpotPartsTreeLanguage>(baseKey + ".Language", value30);
			GC.KeepAlive(this);
			return true;
		}

		/// <summary>
		/// Node lists are written in dictionary enumeration order, and one index ties together
		/// NodeKey, NodeCount and the Node entries. For example, {"A": [n0, n1]} becomes NodesCount
		/// 1, NodeKey0 = "A", NodeCount0 = 2, Node0.0.* and Node0.1.*.
		/// </summary>
		public void Save(string baseKey, SettingsProvider settings)
		{
			string value = this.Name;
			settings.SetValue(baseKey + ".Name", value);
			PartsSubSetJointConditionsInfo conditions = this.Conditions;
			if (conditions != null)
			{
				// A null Conditions writes nothing, and Load then builds one from absent keys.
				conditions.Save(baseKey + ".Conditions", settings);
			}
			string path = this.Path;
			settings.SetValue(baseKey + ".Path", path);
			Dictionary<string, List<PartsSubSetJointTypeNodeInfo>> nodes = this.Nodes;
			if (nodes != null && nodes.Count > 0)
			{
				int count = this.Nodes.Count;
				string key = baseKey + ".NodesCount";
				settings.SetValue<int>(key, count);
				int nodeIndex = 0;
				Dictionary<string, List<PartsSubSetJointTypeNodeInfo>>.KeyCollection.Enumerator enumerator = this.Nodes.Keys.GetEnumerator();
				if (enumerator.MoveNext())
				{
					do
					{
						string current = enumerator.Current;
						string baseKey2 = baseKey + ".NodeKey" + nodeIndex;
						settings.SetValue(baseKey2, current);
						int count2 = this.Nodes[current].Count;
						string key2 = baseKey + ".NodeCount" + nodeIndex;
						settings.SetValue<int>(key2, count2);
						int entryIndex = 0;
						if (0 < this.Nodes[current].Count)
						{
							do
							{
								string str = ".";
								string str2 = ".Node";
								string localBaseKey = baseKey + str2 + nodeIndex + str + entryIndex;
								this.Nodes[current][entryIndex].Save(localBaseKey, settings);
								entryIndex++;
							}
							while (entryIndex < this.Nodes[current].Count);
						}
						nodeIndex++;
					}
					while (enumerator.MoveNext());
				}
			}
			else
			{
				// A null or empty Nodes is saved as count 0, so Load builds an empty dictionary.
				string key3 = baseKey + ".NodesCount";
				settings.SetValue<int>(key3, 0);
			}
			// CustomData is written under ".CustomData", where Load reads it back.
			PartsSubSetInfos.SaveSettingsProvider(this.CustomData, baseKey + ".CustomData", settings);
			SpotPartsTreeLanguage language = this.language;
			string key4 = baseKey + ".Language";
			// The language is always written, so the next Load reads this exact value through its
			// final ".Language" step.
			settings.SetValue<SpotPartsTreeLanguage>(key4, language);
			GC.KeepAlive(this);
		}

		/// <summary>
		/// Nodes is always rebuilt as a deep copy, and a null entry becomes a fresh node.
		/// Conditions and CustomData are replaced only when the source has them; otherwise this
		/// keeps its own.
		/// </summary>
		public void Copy(PartsSubSetJointInfo source)
		{
			this.Name = source.Name;
			PartsSubSetJointConditionsInfo conditions = source.Conditions;
			if (conditions != null)
			{
				PartsSubSetJointConditionsInfo source2 = conditions;
				PartsSubSetJointConditionsInfo partsSubSetJointConditionsInfo = new PartsSubSetJointConditionsInfo();
				partsSubSetJointConditionsInfo.Copy(source2);
				this.Conditions = partsSubSetJointConditionsInfo;
			}
			this.Path = source.Path;
			this.Nodes = new Dictionary<string, List<PartsSubSetJointTypeNodeInfo>>();
			Dictionary<string, List<PartsSubSetJointTypeNodeInfo>> nodes = source.Nodes;
			if (nodes != null && nodes.Count > 0)
			{
				Dictionary<string, List<PartsSubSetJointTypeNodeInfo>>.KeyCollection.Enumerator enumerator = source.Nodes.Keys.GetEnumerator();
				if (enumerator.MoveNext())
				{
					do
					{
						string current = enumerator.Current;
						List<PartsSubSetJointTypeNodeInfo> list = new List<PartsSubSetJointTypeNodeInfo>();
						int index = 0;
						if (0 < source.Nodes[current].Count)
						{
							do
							{
								PartsSubSetJointTypeNodeInfo partsSubSetJointTypeNodeInfo = source.Nodes[current][index];
								PartsSubSetJointTypeNodeInfo partsSubSetJointTypeNodeInfo2 = new PartsSubSetJointTypeNodeInfo();
								if (partsSubSetJointTypeNodeInfo != null)
								{
									PartsSubSetJointTypeNodeInfo source2 = partsSubSetJointTypeNodeInfo;
									partsSubSetJointTypeNodeInfo2.Copy(source2);
								}
								list.Add(partsSubSetJointTypeNodeInfo2);
								index++;
							}
							while (index < source.Nodes[current].Count);
						}
						this.Nodes[current] = list;
					}
					while (enumerator.MoveNext());
				}
			}
			SettingsProvider customData = source.CustomData;
			if (customData != null)
			{
				// CustomData gets a clone, so later edits to the source's custom data do not reach
				// this copy.
				this.CustomData = customData.Clone();
			}
			this.language = source.language;
		}

		public PartsSubSetJointInfo Clone()
		{
			PartsSubSetJointInfo partsSubSetJointInfo = new PartsSubSetJointInfo();
			partsSubSetJointInfo.Copy(this);
			return partsSubSetJointInfo;
		}

		/// <summary>
		/// The path is converted with the language name put in front, e.g. JP and path P give "JP"
		/// + P. Path takes Convert's result only when it differs from that prefixed input.
		/// </summary>
		public void ConvertJointPartsID(PathConvertInfos convertInfos)
		{
			SpotPartsTreeLanguage spotPartsTreeLanguage = this.language;
			string path = this.Path;
			string text = spotPartsTreeLanguage.ToString() + path;
			string converted = convertInfos.Convert(text);
			if (converted != text)
			{
				this.Path = converted;
			}
			// Every node in every list then converts its own joint part id.
			Dictionary<string, List<PartsSubSetJointTypeNodeInfo>> nodes = this.Nodes;
			if (nodes != null && nodes.Count > 0)
			{
				Dictionary<string, List<PartsSubSetJointTypeNodeInfo>>.KeyCollection.Enumerator enumerator = this.Nodes.Keys.GetEnumerator();
				if (enumerator.MoveNext())
				{
					do
					{
						string current = enumerator.Current;
						int index = 0;
						if (0 < this.Nodes[current].Count)
						{
							do
							{
								this.Nodes[current][index].ConvertJointPartsID(convertInfos);
								index++;
							}
							while (index < this.Nodes[current].Count);
						}
					}
					while (enumerator.MoveNext());
				}
			}
			GC.KeepAlive(this);
		}

		/// <summary>
		/// Walks every list and node and rewrites each joint's SheetID by language.
		/// </summary>
		public void SheetIDByLanguage()
		{
			Dictionary<string, List<PartsSubSetJointTypeNodeInfo>> nodes = this.Nodes;
			if (nodes != null && nodes.Count > 0)
			{
				Dictionary<string, List<PartsSubSetJointTypeNodeInfo>>.KeyCollection.Enumerator enumerator = this.Nodes.Keys.GetEnumerator();
				if (enumerator.MoveNext())
				{
					do
					{
						string current = enumerator.Current;
						int index = 0;
						if (0 < this.Nodes[current].Count)
						{
							do
							{
								this.Nodes[current][index].SheetIDByLanguage();
								index++;
							}
							while (index < this.Nodes[current].Count);
						}
					}
					while (enumerator.MoveNext());
				}
			}
			GC.KeepAlive(this);
		}

		/// <summary>
		/// Returns true for any argument, null included.
		/// </summary>
		public bool IsNearForObjectCompare(object @object)
		{
			return true;
		}

		/// <summary>
		/// Checks run in this order: Name, Path, language, list count, Conditions, then each list,
		/// then CustomData. Lists are compared position by position, so order inside a list
		/// matters, but the order of keys does not. Two null CustomData values count as equal.
		/// </summary>
		public bool IsEqualsForObjectCompare(object @object)
		{
			PartsSubSetJointInfo partsSubSetJointInfo = @object as PartsSubSetJointInfo;
			if (partsSubSetJointInfo == null)
			{
				return false;
			}
			if (this.Name != partsSubSetJointInfo.Name)
			{
				GC.KeepAlive(this);
				return false;
			}
			if (this.Path != partsSubSetJointInfo.Path)
			{
				GC.KeepAlive(this);
				return false;
			}
			if (this.language != partsSubSetJointInfo.language)
			{
				return false;
			}
			int count = partsSubSetJointInfo.Nodes.Count;
			if (this.Nodes.Count != count)
			{
				GC.KeepAlive(this);
				return false;
			}
			if (!this.Conditions.IsEqualsForObjectCompare(partsSubSetJointInfo.Conditions))
			{
				GC.KeepAlive(this);
				return false;
			}
			Dictionary<string, List<PartsSubSetJointTypeNodeInfo>>.KeyCollection.Enumerator enumerator = this.Nodes.Keys.GetEnumerator();
			while (enumerator.MoveNext())
			{
				string current = enumerator.Current;
				if (!partsSubSetJointInfo.Nodes.ContainsKey(current))
				{
					GC.KeepAlive(this);
					return false;
				}
				Dictionary<string, List<PartsSubSetJointTypeNodeInfo>> nodes = partsSubSetJointInfo.Nodes;
				if (this.Nodes[current].Count != nodes[current].Count)
				{
					GC.KeepAlive(this);
					return false;
				}
				List<PartsSubSetJointTypeNodeInfo> list = this.Nodes[current];
				List<PartsSubSetJointTypeNodeInfo> otherList = partsSubSetJointInfo.Nodes[current];
				int index = 0;
				if (0 < list.Count)
				{
					do
					{
						if (!list[index].IsEqualsForObjectCompare(otherList[index]))
						{
							GC.KeepAlive(this);
							return false;
						}
						index++;
					}
					while (index < list.Count);
				}
			}
			if (this.CustomData == null)
			{
				return partsSubSetJointInfo.CustomData == null;
			}
			return this.CustomData.IsEqualsForObjectCompare(partsSubSetJointInfo.CustomData);
		}
	}
}
