/*
 * Keeps two ordered name lists that are persisted through a SettingsProvider: parts subset names,
 * mirrored by a name-to-position dictionary, and group names, which are searched linearly. The
 * dictionary works as a cache. Mutators that shift positions call UpdateDictionary, and Contains
 * and IndexOf rebuild it whenever its count differs from the list's. Load clears both lists, then
 * reads counts and indexed names under keys that gain an Item{index} prefix for a nonzero index,
 * and normally merges in fixed defaults afterwards; Save writes the same keys back.
 * ReplacementPipeGroup and ReplacementDuctGroup copy the ordering of one default group block from
 * another instance.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;

namespace ValleLia.Tools
{
	public class PartsSubSetOrder
	{
		/// <summary>
		/// Parts subset names in display order; a name's position here is what IndexOf reports.
		/// </summary>
		private List<string> list;
		/// <summary>
		/// Maps each name to its index in list and is rebuilt from list, so with duplicate names
		/// the later position wins. For example, [A,B,A] gives A→2 and B→1, and the resulting count
		/// mismatch makes Contains rebuild on every call.
		/// </summary>
		private Dictionary<string, int> dictionary;
		private List<string> groupList;

		public PartsSubSetOrder()
		{
			list = new List<string>();
			dictionary = new Dictionary<string, int>();
			groupList = new List<string>();
		}

		public int Count
		{
			get
			{
				int result = this.list.Count;
				GC.KeepAlive(this);
				return result;
			}
		}

		/// <summary>
		/// Reaches the subset names, while this[int] below reaches groupList.
		/// </summary>
		public string get_Item(int no)
		{
			string result = this.list[no];
			GC.KeepAlive(this);
			return result;
		}

		public int GroupCount
		{
			get
			{
				int result = this.groupList.Count;
				GC.KeepAlive(this);
				return result;
			}
		}

		/// <summary>
		/// In C#, this[int] returns group names, not subset names; IndexerName makes other .NET
		/// languages see it as Group.
		/// </summary>
		[IndexerName("Group")]
		public string this[int no]
		{
			get
			{
				string result = this.groupList[no];
				GC.KeepAlive(this);
				return result;
			}
		}

		/// <summary>
		/// Builds a new list on each call, so callers may modify the result. The Replacement
		/// methods treat its first entry as the anchor of the block.
		/// </summary>
		private List<string> GetDefaultPipeGroups()
		{
			List<string> result = new List<string> {
				"配管材料",
				"鋼管",
				"硬質塩化ビニル管",
				"ステンレス鋼管",
				"銅管",
				"冷媒用銅管",
				"鉛管",
				"鋳鉄管",
				"架橋ポリエチレン管",
				"ポリブテン管",
				"ポリエチレン管",
				"サニタリー管",
				"フレキシブル管・ホース類"
			};

			GC.KeepAlive(this);
			return result;
		}

		private List<string> GetDefaultDuctGroups()
		{
			List<string> result = new List<string> {
				"ダクト材料",
				"矩形ダクト",
				"スパイラルダクト",
				"円形ダクト",
				"フレキシブルダクト",
				"配管ダクト"
			};

			GC.KeepAlive(this);
			return result;
		}

		private List<string> GetDefaultElectricGroups()
		{
			List<string> result = new List<string> {
				"電気材料",
				"電気(3D)",
				"電気ラック",
				"ケーブルラック",
				"共同カイテック",
				"E-BD型絶縁バスダクト(屋内型・アルミ導体)",
				"E-BD型絶縁バスダクト(屋外型・アルミ導体)",
				"SS-T型シャフトスター(屋内型・アルミ導体)",
				"シュナイダー",
				"その他",
				"電線管"
			};

			GC.KeepAlive(this);
			return result;
		}

		/// <summary>
		/// Index 0 uses the bare PartsSubSetOrder.* keys and any other index adds the Item{index}.
		/// prefix. For example, index 2 with Count 3 reads Item2.PartsSubSetOrder.Name0 through
		/// Name2. A count left at 0 reads nothing. Returns false only for a null provider, and only
		/// after emptying the lists.
		/// </summary>
		public bool Load(SettingsProvider setting, int index, bool loadDefaultOrder)
		{
			this.list.Clear();
			// Clearing list first makes UpdateDictionary empty the cache. Names read below are not
			// indexed until Contains or IndexOf notices the count mismatch.
			this.UpdateDictionary();
			this.groupList.Clear();
			if (setting == null)
			{
				GC.KeepAlive(this);
				return false;
			}
			int count = 0;
			string key;
			if (index == 0)
			{
				setting.GetValue("PartsSubSetOrder.Count", ref count);
			}
			else
			{
				key = $"Item{index}.PartsSubSetOrder.Count";
				setting.GetValue(key, ref count);
			}
			int nameIndex = 0;
			if (0 < count)
			{
				while (true)
				{
					string name = "";
					if (index == 0)
					{
						key = $"PartsSubSetOrder.Name{nameIndex}";
					}
					else
					{
						key = $"Item{index}.PartsSubSetOrder.Name{nameIndex}";
					}
					// name starts as "" and is appended with whatever GetValue leaves in it.
					setting.GetValue(key, ref name);
					// Appended directly rather than through Add, so empty and duplicate names from
					// the settings are kept.
					this.list.Add(name);
					nameIndex = checked(nameIndex + 1);
					if (nameIndex >= count)
					{
						break;
					}
				}
			}
			int groupCount = 0;
			if (index == 0)
			{
				setting.GetValue("PartsSubSetOrder.GroupCount", ref groupCount);
			}
			else
			{
				key = $"Item{index}.PartsSubSetOrder.GroupCount";
				setting.GetValue(key, ref groupCount);
			}
			int groupIndex = 0;
			if (0 < groupCount)
			{
				while (true)
				{
					string groupName = "";
					if (index == 0)
					{
						key = $"PartsSubSetOrder.GroupName{groupIndex}";
					}
					else
					{
						key = $"Item{index}.PartsSubSetOrder.GroupName{groupIndex}";
					}
					setting.GetValue(key, ref groupName);
					this.groupList.Add(groupName);
					groupIndex = checked(groupIndex + 1);
					if (groupIndex >= groupCount)
					{
						break;
					}
				}
			}
			// Defaults are merged after the stored values. AddGroup and Add skip existing entries,
			// so the stored order stays and any missing defaults go to the end.
			if (loadDefaultOrder)
			{
				this.SetDefaultGroups();
				this.AddElOrder();
			}
			return true;
		}

		/// <summary>
		/// Same as passing true, so defaults are merged.
		/// </summary>
		public bool Load(SettingsProvider setting, int index)
		{
			return this.Load(setting, index, true);
		}

		/// <summary>
		/// Reads the same unprefixed keys as Load(setting, 0) and also merges the defaults.
		/// </summary>
		public bool Load(SettingsProvider setting)
		{
			this.list.Clear();
			this.UpdateDictionary();
			this.groupList.Clear();
			if (setting == null)
			{
				GC.KeepAlive(this);
				return false;
			}
			int count = 0;
			setting.GetValue("PartsSubSetOrder.Count", ref count);
			int nameIndex = 0;
			if (0 < count)
			{
				while (true)
				{
					string name = "";
					string key = $"PartsSubSetOrder.Name{nameIndex}";
					setting.GetValue(key, ref name);
					this.list.Add(name);
					nameIndex = checked(nameIndex + 1);
					if (nameIndex >= count)
					{
						break;
					}
				}
			}
			int groupCount = 0;
			setting.GetValue("PartsSubSetOrder.GroupCount", ref groupCount);
			int groupIndex = 0;
			if (0 < groupCount)
			{
				while (true)
				{
					string groupName = "";
					string key2 = $"PartsSubSetOrder.GroupName{groupIndex}";
					setting.GetValue(key2, ref groupName);
					this.groupList.Add(groupName);
					groupIndex = checked(groupIndex + 1);
					if (groupIndex >= groupCount)
					{
						break;
					}
				}
			}
			this.SetDefaultGroups();
			this.AddElOrder();
			return true;
		}

		/// <summary>
		/// Writes exactly the keys Load reads for the same index. No key is written past the
		/// counts, so Load never reaches any higher-numbered keys.
		/// </summary>
		public bool Save(SettingsProvider setting, int index)
		{
			if (setting == null)
			{
				return false;
			}
			string key;
			if (index == 0)
			{
				setting.SetValue<int>("PartsSubSetOrder.Count", this.list.Count);
			}
			else
			{
				key = $"Item{index}.PartsSubSetOrder.Count";
				setting.SetValue<int>(key, this.list.Count);
			}
			int nameIndex = 0;
			if (0 < this.list.Count)
			{
				while (true)
				{
					string name = this.list[nameIndex];
					if (index == 0)
					{
						key = $"PartsSubSetOrder.Name{nameIndex}";
					}
					else
					{
						key = $"Item{index}.PartsSubSetOrder.Name{nameIndex}";
					}
					setting.SetValue(key, name);
					nameIndex = checked(nameIndex + 1);
					if (nameIndex >= this.list.Count)
					{
						break;
					}
				}
			}
			if (index == 0)
			{
				setting.SetValue<int>("PartsSubSetOrder.GroupCount", this.groupList.Count);
			}
			else
			{
				key = $"Item{index}.PartsSubSetOrder.GroupCount";
				setting.SetValue<int>(key, this.groupList.Count);
			}
			int groupIndex = 0;
			if (0 < this.groupList.Count)
			{
				while (true)
				{
					string groupName = this.groupList[groupIndex];
					if (index == 0)
					{
						key = $"PartsSubSetOrder.GroupName{groupIndex}";
					}
					else
					{
						key = $"Item{index}.PartsSubSetOrder.GroupName{groupIndex}";
					}
					setting.SetValue(key, groupName);
					groupIndex = checked(groupIndex + 1);
					if (groupIndex >= this.groupList.Count)
					{
						break;
					}
				}
			}
			GC.KeepAlive(this);
			return true;
		}

		/// <summary>
		/// Writes the unprefixed keys, as Save(setting, 0) does.
		/// </summary>
		public bool Save(SettingsProvider setting)
		{
			if (setting == null)
			{
				return false;
			}
			setting.SetValue<int>("PartsSubSetOrder.Count", this.list.Count);
			int nameIndex = 0;
			if (0 < this.list.Count)
			{
				while (true)
				{
					string name = this.list[nameIndex];
					string key = $"PartsSubSetOrder.Name{nameIndex}";
					setting.SetValue(key, name);
					nameIndex = checked(nameIndex + 1);
					if (nameIndex >= this.list.Count)
					{
						break;
					}
				}
			}
			setting.SetValue<int>("PartsSubSetOrder.GroupCount", this.groupList.Count);
			int groupIndex = 0;
			if (0 < this.groupList.Count)
			{
				while (true)
				{
					string groupName = this.groupList[groupIndex];
					string key = $"PartsSubSetOrder.GroupName{groupIndex}";
					setting.SetValue(key, groupName);
					groupIndex = checked(groupIndex + 1);
					if (groupIndex >= this.groupList.Count)
					{
						break;
					}
				}
			}
			GC.KeepAlive(this);
			return true;
		}

		/// <summary>
		/// Stops at the first empty or already present name and returns, so the rest of the
		/// sequence is skipped. Each accepted name is appended and indexed at Count - 1.
		/// </summary>
		public void Add(IEnumerable<string> partsSubSetNames)
		{
			if (dictionary == null)
			{
				dictionary = new Dictionary<string, int>();
			}
			foreach (string current in partsSubSetNames)
			{
				if (string.IsNullOrEmpty(current))
				{
					GC.KeepAlive(this);
					return;
				}
				if (this.Contains(current))
				{
					GC.KeepAlive(this);
					return;
				}
				this.list.Add(current);
				int value = checked(this.list.Count - 1);
				this.dictionary[current] = value;
			}
			if (this.list.Count != this.dictionary.Count)
			{
				this.UpdateDictionary();
			}
		}

		/// <summary>
		/// Appends only a non-empty name that is not yet present. Contains refreshes the cache
		/// first, so existing positions are current before the new entry is recorded.
		/// </summary>
		public void Add(string partsSubSetName)
		{
			if (string.IsNullOrEmpty(partsSubSetName))
			{
				GC.KeepAlive(this);
				return;
			}
			if (this.Contains(partsSubSetName))
			{
				return;
			}
			this.list.Add(partsSubSetName);
			if (this.dictionary == null)
			{
				this.dictionary = new Dictionary<string, int>();
			}
			int lastIndex = this.list.Count - 1;
			this.dictionary[partsSubSetName] = lastIndex;
			int count = this.dictionary.Count;
			if (this.list.Count != count)
			{
				this.UpdateDictionary();
			}
		}

		/// <summary>
		/// Empty and duplicate group names are ignored; duplicates are found by ordinal string
		/// comparison.
		/// </summary>
		public void AddGroup(string groupName)
		{
			if (string.IsNullOrEmpty(groupName))
			{
				GC.KeepAlive(this);
			}
			else
			{
				if (this.ContainsGroup(groupName))
				{
					return;
				}
				this.groupList.Add(groupName);
				GC.KeepAlive(this);
			}
		}

		/// <summary>
		/// A negative index is ignored. An index past the end appends instead of throwing, so index
		/// 5 on 3 groups appends at position 3.
		/// </summary>
		public void InsertGroup(int index, string groupName)
		{
			if (string.IsNullOrEmpty(groupName) || index < 0)
			{
				GC.KeepAlive(this);
				return;
			}
			if (this.ContainsGroup(groupName))
			{
				return;
			}
			if (index > this.groupList.Count - 1)
			{
				this.groupList.Add(groupName);
			}
			else
			{
				this.groupList.Insert(index, groupName);
			}
			GC.KeepAlive(this);
		}

		public void RemoveGroupName(string groupName)
		{
			if (string.IsNullOrEmpty(groupName))
			{
				GC.KeepAlive(this);
				return;
			}
			if (!this.ContainsGroup(groupName))
			{
				return;
			}
			this.groupList.Remove(groupName);
			GC.KeepAlive(this);
		}

		/// <summary>
		/// Appends these fixed subset names in this order. Each goes through Add, so a name already
		/// present keeps its current position.
		/// </summary>
		public void AddElOrder()
		{
			this.Add("塗装仕上げ(ZM)");
			this.Add("溶融亜鉛メッキ(Z35)");
			this.Add("高耐食性メッキ鋼板(ZA)");
			this.Add("アルミニウム製(AL)");
			this.Add("ステンレス製(SUS)");
			this.Add("その他");
			this.Add("ケーブルラック");
			this.Add("ケーブルダクト");
			this.Add("レースウェイ");
			this.Add("薄鋼電線管");
			this.Add("厚鋼電線管");
			this.Add("電気可とう管");
			this.Add("配線");
			this.Add("器具");
			this.Add("三相・3線式");
			this.Add("単相・3線式");
			this.Add("三相・4線式");
			this.Add("直流・2線式");
			this.Add("直流・4線式");
			this.Add("バスダクト");
		}

		/// <summary>
		/// Unlike InsertGroup, an index above Count is passed on, and List.Insert throws
		/// ArgumentOutOfRangeException. The full rebuild afterwards renumbers every name after the
		/// insertion point.
		/// </summary>
		public void Insert(int index, string partsSubSetName)
		{
			if (string.IsNullOrEmpty(partsSubSetName))
			{
				GC.KeepAlive(this);
				return;
			}
			if (this.Contains(partsSubSetName))
			{
				return;
			}
			if (index < 0)
			{
				return;
			}
			this.list.Insert(index, partsSubSetName);
			this.UpdateDictionary();
		}

		/// <summary>
		/// Only negative indices are screened here; an index at or past Count throws from
		/// List.RemoveAt.
		/// </summary>
		public void RemoveAt(int index)
		{
			if (index < 0)
			{
				return;
			}
			this.list.RemoveAt(index);
			this.UpdateDictionary();
		}

		/// <summary>
		/// Removes the first occurrence of each name. An empty name ends the loop and skips the
		/// rebuild here, so the count check in Contains and IndexOf rebuilds the cache later.
		/// </summary>
		public void RemoveName(IEnumerable<string> partsSubSetNames)
		{
			foreach (string current in partsSubSetNames)
			{
				if (string.IsNullOrEmpty(current))
				{
					GC.KeepAlive(this);
					return;
				}
				this.list.Remove(current);
			}
			this.UpdateDictionary();
		}

		public void RemoveName(string partsSubSetName)
		{
			if (string.IsNullOrEmpty(partsSubSetName))
			{
				GC.KeepAlive(this);
				return;
			}
			this.list.Remove(partsSubSetName);
			this.UpdateDictionary();
		}

		/// <summary>
		/// Consults only the cache, so a null name throws ArgumentNullException from
		/// Dictionary.ContainsKey.
		/// </summary>
		public bool Contains(string partsSubSetName)
		{
			if (this.dictionary == null || this.list.Count != this.dictionary.Count)
			{
				this.UpdateDictionary();
			}
			bool result = this.dictionary.ContainsKey(partsSubSetName);
			GC.KeepAlive(this);
			return result;
		}

		public bool ContainsGroup(string groupName)
		{
			int i = 0;
			if (0 < this.groupList.Count)
			{
				do
				{
					if (groupName == this.groupList[i])
					{
						return true;
					}
					i = checked(i + 1);
				}
				while (i < this.groupList.Count);
			}
			GC.KeepAlive(this);
			return false;
		}

		/// <summary>
		/// An empty or null name returns -1 before the lookup. Otherwise the cached position is
		/// returned, so B in [A,B] gives 1.
		/// </summary>
		public int IndexOf(string partsSubSetName)
		{
			if (this.dictionary == null || this.list.Count != this.dictionary.Count)
			{
				this.UpdateDictionary();
			}
			if (string.IsNullOrEmpty(partsSubSetName))
			{
				GC.KeepAlive(this);
				return -1;
			}
			if (this.dictionary.ContainsKey(partsSubSetName))
			{
				int result = this.dictionary[partsSubSetName];
				GC.KeepAlive(this);
				return result;
			}
			GC.KeepAlive(this);
			return -1;
		}

		public int IndexOfGroup(string groupName)
		{
			int i = 0;
			if (0 < this.groupList.Count)
			{
				do
				{
					if (groupName == this.groupList[i])
					{
						return i;
					}
					i = checked(i + 1);
				}
				while (i < this.groupList.Count);
			}
			GC.KeepAlive(this);
			return -1;
		}

		/// <summary>
		/// Rebuilds the cache from scratch in list order, so a later duplicate overwrites an
		/// earlier one.
		/// </summary>
		public void UpdateDictionary()
		{
			if (this.dictionary == null)
			{
				this.dictionary = new Dictionary<string, int>();
			}
			else this.dictionary.Clear();
			int i = 0;
			checked
			{
				if (0 < this.list.Count)
				{
					do
					{
						this.dictionary[this.list[i]] = i;
						i = checked(i + 1);
					}
					while (i < this.list.Count);
				}
				GC.KeepAlive(this);
			}
		}

		/// <summary>
		/// Concatenates the pipe, duct and electric defaults and appends each one that is missing,
		/// so a second call changes nothing.
		/// </summary>
		public void SetDefaultGroups()
		{
			List<string> list = new List<string>();
			list.AddRange(this.GetDefaultPipeGroups());
			list.AddRange(this.GetDefaultDuctGroups());
			list.AddRange(this.GetDefaultElectricGroups());
			int i = 0;
			checked
			{
				if (0 < list.Count)
				{
					do
					{
						this.AddGroup(list[i]);
						i = checked(i + 1);
					}
					while (i < list.Count);
				}
				GC.KeepAlive(this);
			}
		}

		/// <summary>
		/// Moves the default pipe groups into the order that another instance uses. They are first
		/// removed here, then collected in order's sequence, keeping only default pipe names. If
		/// order starts with the first pipe default, they go to the front. Otherwise they are
		/// inserted before the first electric default, or appended if that group is absent. For
		/// example, with the electric default at index 6 after removal, three pipe groups land at
		/// 6, 7 and 8.
		/// </summary>
		public void ReplacementPipeGroup(PartsSubSetOrder order)
		{
			List<string> list = this.GetDefaultPipeGroups();
			int removeIndex = 0;
			checked
			{
				if (0 < list.Count)
				{
					do
					{
						this.RemoveGroupName(list[removeIndex]);
						removeIndex = checked(removeIndex + 1);
					}
					while (removeIndex < list.Count);
				}
				List<string> orderedGroups = new List<string>();
				int orderIndex = 0;
				if (0 < order.GroupCount)
				{
					do
					{
						string item = order.groupList[orderIndex];
						GC.KeepAlive(order);
						if (list.Contains(item))
						{
							item = order.groupList[orderIndex];
							GC.KeepAlive(order);
							orderedGroups.Add(item);
						}
						orderIndex = checked(orderIndex + 1);
					}
					while (orderIndex < order.GroupCount);
				}
				int insertIndex = 0;
				// Position 0 means order lists this block first, so insertIndex stays 0. A missing
				// group gives -1, which takes the other path.
				if (order.IndexOfGroup(list[0]) != 0)
				{
					insertIndex = this.IndexOfGroup(this.GetDefaultElectricGroups()[0]);
					if (insertIndex < 0)
					{
						int addIndex = 0;
						if (0 < orderedGroups.Count)
						{
							do
							{
								this.AddGroup(orderedGroups[addIndex]);
								addIndex = checked(addIndex + 1);
							}
							while (addIndex < orderedGroups.Count);
						}
						GC.KeepAlive(this);
						return;
					}
				}
				int groupIndex = 0;
				if (0 < orderedGroups.Count)
				{
					do
					{
						this.InsertGroup(insertIndex, orderedGroups[groupIndex]);
						// Advancing the insertion point keeps the copied groups in order's
						// sequence.
						insertIndex = checked(insertIndex + 1);
						groupIndex = checked(groupIndex + 1);
					}
					while (groupIndex < orderedGroups.Count);
				}
				GC.KeepAlive(this);
			}
		}

		/// <summary>
		/// Same steps as ReplacementPipeGroup, applied to the default duct groups. The block is
		/// likewise placed before the first electric default unless order starts with the first
		/// duct default.
		/// </summary>
		public void ReplacementDuctGroup(PartsSubSetOrder order)
		{
			List<string> list = this.GetDefaultDuctGroups();
			int removeIndex = 0;
			checked
			{
				if (0 < list.Count)
				{
					do
					{
						this.RemoveGroupName(list[removeIndex]);
						removeIndex = checked(removeIndex + 1);
					}
					while (removeIndex < list.Count);
				}
				List<string> orderedGroups = new List<string>();
				int orderIndex = 0;
				if (0 < order.GroupCount)
				{
					do
					{
						string item = order.groupList[orderIndex];
						GC.KeepAlive(order);
						if (list.Contains(item))
						{
							item = order.groupList[orderIndex];
							GC.KeepAlive(order);
							orderedGroups.Add(item);
						}
						orderIndex = checked(orderIndex + 1);
					}
					while (orderIndex < order.GroupCount);
				}
				int insertIndex = 0;
				if (order.IndexOfGroup(list[0]) != 0)
				{
					insertIndex = this.IndexOfGroup(this.GetDefaultElectricGroups()[0]);
					if (insertIndex < 0)
					{
						int addIndex = 0;
						if (0 < orderedGroups.Count)
						{
							do
							{
								this.AddGroup(orderedGroups[addIndex]);
								addIndex = checked(addIndex + 1);
							}
							while (addIndex < orderedGroups.Count);
						}
						GC.KeepAlive(this);
						return;
					}
				}
				int groupIndex = 0;
				if (0 < orderedGroups.Count)
				{
					do
					{
						this.InsertGroup(insertIndex, orderedGroups[groupIndex]);
						insertIndex = checked(insertIndex + 1);
						groupIndex = checked(groupIndex + 1);
					}
					while (groupIndex < orderedGroups.Count);
				}
				GC.KeepAlive(this);
			}
		}

		/// <summary>
		/// Builds a new instance with its own lists and dictionary, while the string values are
		/// shared. Dictionary entries are copied as they are, not rebuilt from list.
		/// </summary>
		public PartsSubSetOrder Clone()
		{
			PartsSubSetOrder partsSubSetOrder = new PartsSubSetOrder();
			partsSubSetOrder.list.AddRange(this.list);
			checked
			{
				using (Dictionary<string, int>.KeyCollection.Enumerator enumerator = this.dictionary.Keys.GetEnumerator())
				{
					if (enumerator.MoveNext())
					{
						do
						{
							string text = enumerator.Current;
							partsSubSetOrder.dictionary.Add(text, this.dictionary[text]);
						}
						while (enumerator.MoveNext());
					}
				}
				partsSubSetOrder.groupList.AddRange(this.groupList);
				GC.KeepAlive(this);
				return partsSubSetOrder;
			}
		}

		/// <summary>
		/// Replaces each space-plus-space sequence in the subset names with a full-width plus. The
		/// cache is then rebuilt because the keys changed; group names are left untouched.
		/// </summary>
		public void DebugConvertPlusToWideChar()
		{
			int i = 0;
			if (0 < this.list.Count)
			{
				do
				{
					string newValue = "＋";
					string oldValue = " + ";
					this.list[i] = this.list[i].Replace(oldValue, newValue);
					i = checked(i + 1);
				}
				while (i < this.list.Count);
			}
			this.UpdateDictionary();
		}
	}
}
