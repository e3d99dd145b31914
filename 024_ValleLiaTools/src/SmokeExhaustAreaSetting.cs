/*
 * Keeps a set of smoke exhaust areas and area groups. Each kind is stored in a dictionary keyed by
 * uint ID, plus a parallel ID list that fixes its order; lookups use the dictionary, while ordered
 * listings, enumeration and Write walk the list. New IDs come from per-kind counters that start at
 * a uint.MaxValue sentinel, so the first generated ID is 1001; inserting raises a counter to any
 * larger ID it sees, and Read sets it to the largest ID read. Group ID 0 stands for a default
 * group that is never looked up in storage but built on request through CreateDefaultGroup, and
 * removing a group moves its areas to 0. Read and Write share one prefixed key layout, so order
 * survives a round trip.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace ValleLia.Tools
{
	public class SmokeExhaustAreaSetting : IEnumerable
	{
		/// <summary>
		/// Both counters start at uint.MaxValue, the marker for "no ID handed out yet";
		/// fanCodeOfDefaultGroup stays null until it is set, read or copied.
		/// </summary>
		public SmokeExhaustAreaSetting()
		{
			this.areas = new Dictionary<uint, SmokeExhaustArea>();
			this.areaOrder = new List<uint>();
			this.lastAreaId = uint.MaxValue;
			this.areaGroups = new Dictionary<uint, SmokeExhaustAreaGroup>();
			this.areaGroupOrder = new List<uint>();
			this.lastAreaGroupId = uint.MaxValue;
		}

		public int AreaCount
		{
			get
			{
				int count = this.areas.Count;
				// GC.KeepAlive only keeps this instance reachable up to this call and does not
				// change the returned count; the same holds for the other KeepAlive calls here.
				GC.KeepAlive(this);
				return count;
			}
		}

		public SmokeExhaustArea get_Area(uint id)
		{
			SmokeExhaustArea result = null;
			// An unknown ID gives null rather than an exception, unlike the loops below that read
			// areas[key] directly.
			if (this.areas.TryGetValue(id, out result))
			{
				GC.KeepAlive(this);
				return result;
			}
			GC.KeepAlive(this);
			return null;
		}

		public int AreaGroupCount
		{
			get
			{
				int count = this.areaGroups.Count;
				GC.KeepAlive(this);
				return count;
			}
		}

		public SmokeExhaustAreaGroup get_AreaGroup(uint id) { return this[id]; }

		public SmokeExhaustAreaGroup this[uint id]
		{
			get
			{
				// ID 0 is the default group, which is not looked up in areaGroups; the result
				// comes from CreateDefaultGroup for this setting instead.
				if (id == 0U)
				{
					return SmokeExhaustAreaGroup.CreateDefaultGroup(this);
				}
				SmokeExhaustAreaGroup result = null;
				if (this.areaGroups.TryGetValue(id, out result))
				{
					GC.KeepAlive(this);
					return result;
				}
				GC.KeepAlive(this);
				return null;
			}
		}

		public string FanCodeOfDefaultGroup
		{
			get
			{
				return this.fanCodeOfDefaultGroup;
			}
		}

		public virtual IEnumerator GetEnumerator()
		{
			// The enumerator walks a list built by GetSortedAreas, so adding or removing areas
			// while iterating does not disturb it.
			IEnumerator result = this.GetSortedAreas().GetEnumerator();
			GC.KeepAlive(this);
			return result;
		}

		public void SetFanCodeOfDefaultGroup(string value)
		{
			this.fanCodeOfDefaultGroup = value;
		}

		public List<SmokeExhaustArea> GetSortedAreas()
		{
			List<SmokeExhaustArea> list = new List<SmokeExhaustArea>();
			// Every ID in areaOrder must be a key of areas, or this indexer throws
			// KeyNotFoundException; the add, remove, reorder, read and copy paths update the list
			// and the dictionary together.
			foreach (uint key in this.areaOrder)
			{
				list.Add(this.areas[key]);
			}
			GC.KeepAlive(this);
			return list;
		}

		public List<SmokeExhaustAreaGroup> GetSortedAreaGroups(bool includeDefaultGroup)
		{
			List<SmokeExhaustAreaGroup> list = new List<SmokeExhaustAreaGroup>();
			foreach (uint key in this.areaGroupOrder)
			{
				list.Add(this.areaGroups[key]);
			}
			// The default group is appended after the stored groups, so areaGroupOrder never
			// places it.
			if (includeDefaultGroup)
			{
				list.Add(SmokeExhaustAreaGroup.CreateDefaultGroup(this));
			}
			GC.KeepAlive(this);
			return list;
		}

		public List<SmokeExhaustArea> GetAreasInGroup(uint groupId)
		{
			List<SmokeExhaustArea> list = new List<SmokeExhaustArea>();
			foreach (uint key in this.areaOrder)
			{
				SmokeExhaustArea smokeExhaustArea = this.areas[key];
				// Passing 0 selects the areas of the default group, including those moved there by
				// RemoveAreaGroup.
				if (smokeExhaustArea.GroupID == groupId)
				{
					list.Add(smokeExhaustArea);
				}
			}
			GC.KeepAlive(this);
			return list;
		}

		public List<SmokeExhaustArea> GetAreasByBaseFloorName(string baseFloorName)
		{
			List<SmokeExhaustArea> list = new List<SmokeExhaustArea>();
			foreach (uint key in this.areaOrder)
			{
				SmokeExhaustArea smokeExhaustArea = this.areas[key];
				if (smokeExhaustArea.BaseFloorName == baseFloorName)
				{
					list.Add(smokeExhaustArea);
				}
			}
			GC.KeepAlive(this);
			return list;
		}

		public bool ContainsArea(uint smokeExhaustAreaId)
		{
			bool result = this.areas.ContainsKey(smokeExhaustAreaId);
			GC.KeepAlive(this);
			return result;
		}

		public bool ContainsAreaGroup(string name)
		{
			foreach (SmokeExhaustAreaGroup smokeExhaustAreaGroup in this.areaGroups.Values)
			{
				if (smokeExhaustAreaGroup.Name == name)
				{
					GC.KeepAlive(this);
					return true;
				}
			}
			return false;
		}

		public bool ContainsAreaGroup(uint smokeExhaustAreaGroupId)
		{
			bool result = this.areaGroups.ContainsKey(smokeExhaustAreaGroupId);
			GC.KeepAlive(this);
			return result;
		}

		public bool TryGetAreaGroup(string name, ref SmokeExhaustAreaGroup getAreaGroup)
		{
			// Null, empty or the fixed literal name resolve to the default group and report
			// success. Any other name must match a stored group exactly. On a miss, getAreaGroup
			// keeps whatever the caller passed in.
			if (!string.IsNullOrEmpty(name) && !(name == "グループ未設定"))
			{
				foreach (SmokeExhaustAreaGroup smokeExhaustAreaGroup in this.areaGroups.Values)
				{
					if (smokeExhaustAreaGroup.Name == name)
					{
						getAreaGroup = smokeExhaustAreaGroup;
						GC.KeepAlive(this);
						return true;
					}
				}
				return false;
			}
			getAreaGroup = SmokeExhaustAreaGroup.CreateDefaultGroup(this);
			return true;
		}

		public string GetEnabledNewAreaGroupName(string name)
		{
			string text = name;
			int suffix = 2;
			// The bare name is tried first, then a counter from 2 is appended: with "Zone" and
			// "Zone (2)" taken, the result is "Zone (3)". The string argument selects the
			// name-matching overload of ContainsAreaGroup.
			while (this.ContainsAreaGroup(text))
			{
				text = name + " (" + suffix + ")";
				suffix++;
			}
			GC.KeepAlive(this);
			return text;
		}

		/// <summary>
		/// The same for an area name on a base floor: a name no area of that floor shows yet.
		/// </summary>
		public string GetEnabledNewAreaName(string baseFloorName, string name)
		{
			List<SmokeExhaustArea> areasOfFloor = this.GetAreasByBaseFloorName(baseFloorName);
			string text = name;
			int suffix = 2;
			// The lambda captures text, so each pass tests the current candidate. Only areas of
			// the given floor are checked, so another floor may already use the returned name.
			while (areasOfFloor.Exists(area => area.Name == text))
			{
				text = name + " (" + suffix + ")";
				suffix++;
			}
			GC.KeepAlive(this);
			return text;
		}

		/// <summary>
		/// A new area of the base floor with the name (made unique on the floor as SetName does).
		/// </summary>
		public SmokeExhaustArea AddArea(string baseFloorName, string name)
		{
			SmokeExhaustArea smokeExhaustArea = this.AddArea(baseFloorName);
			smokeExhaustArea.SetName(name);
			return smokeExhaustArea;
		}

		public void AddArea(SmokeExhaustArea smokeExhaustArea)
		{
			// AreaCount is used as the insert index, which equals the order list length while list
			// and dictionary stay in step, so the area goes to the end.
			this.InsertArea(this.AreaCount, smokeExhaustArea);
		}

		public SmokeExhaustArea AddArea(string baseFloorName)
		{
			return this.InsertArea(this.AreaCount, baseFloorName);
		}

		private void InsertArea(int index, SmokeExhaustArea smokeExhaustArea)
		{
			// An area whose ID is already stored is neither added again nor allowed to replace the
			// stored one, but its ID still feeds the counter below.
			if (!this.areas.ContainsKey(smokeExhaustArea.ID))
			{
				this.areas[smokeExhaustArea.ID] = smokeExhaustArea;
				this.areaOrder.Insert(index, smokeExhaustArea.ID);
			}
			// The counter rises to the largest ID seen: with lastAreaId 1002, adding an area with
			// ID 1500 sets it to 1500, and the next generated ID is 1501. The explicit MaxValue
			// test is needed because the sentinel is never less than any ID.
			if (this.lastAreaId == uint.MaxValue || this.lastAreaId < smokeExhaustArea.ID)
			{
				this.lastAreaId = smokeExhaustArea.ID;
			}
			GC.KeepAlive(this);
		}

		private SmokeExhaustArea InsertArea(int index, string baseFloorName)
		{
			// First generated ID: the sentinel becomes 1000 and the ID below becomes 1001; later
			// calls give 1002, 1003 and so on.
			if (this.lastAreaId == uint.MaxValue)
			{
				this.lastAreaId = 1000U;
			}
			uint id = this.lastAreaId + 1U;
			this.lastAreaId = id;
			// The new area is owned by this setting and goes through the insert above, which
			// records it and rechecks the counter.
			SmokeExhaustArea smokeExhaustArea = new SmokeExhaustArea(this, id, baseFloorName);
			this.InsertArea(index, smokeExhaustArea);
			return smokeExhaustArea;
		}

		public void RemoveArea(uint smokeExhaustAreaId)
		{
			// An unknown ID causes no error, since both Remove calls just return false. The loop
			// then drops the ID from every remaining area's adjacent and synchronous lists, so no
			// area keeps a link to it.
			this.areas.Remove(smokeExhaustAreaId);
			this.areaOrder.Remove(smokeExhaustAreaId);
			foreach (SmokeExhaustArea smokeExhaustArea in this.areas.Values)
			{
				if (smokeExhaustArea.AdjacentAreaIDs.Contains(smokeExhaustAreaId))
				{
					smokeExhaustArea.RemoveAdjacentArea(smokeExhaustAreaId);
				}
				if (smokeExhaustArea.SynchronousAreaIDs.Contains(smokeExhaustAreaId))
				{
					smokeExhaustArea.RemoveSynchronousArea(smokeExhaustAreaId);
				}
			}
			GC.KeepAlive(this);
		}

		public void ReOrderAreas(List<uint> smokeAreaIds)
		{
			// Listed IDs come first in the given order and unknown ones are skipped; stored areas
			// left out are appended in the dictionary's key order. Example: areas 1001, 1002 and
			// 1003 with input [1003, 9999] give 1003 first, then the other two.
			this.areaOrder.Clear();
			foreach (uint item in smokeAreaIds)
			{
				if (this.areas.ContainsKey(item))
				{
					this.areaOrder.Add(item);
				}
			}
			foreach (uint item2 in this.areas.Keys)
			{
				if (!this.areaOrder.Contains(item2))
				{
					this.areaOrder.Add(item2);
				}
			}
			GC.KeepAlive(this);
		}

		public void AddAreaGroup(SmokeExhaustAreaGroup smokeExhaustAreaGroup)
		{
			// Uses the same append-by-count pattern as AddArea, applied to the group order list.
			this.InsertAreaGroup(this.AreaGroupCount, smokeExhaustAreaGroup);
		}

		public SmokeExhaustAreaGroup AddAreaGroup(string name)
		{
			return this.InsertAreaGroup(this.AreaGroupCount, name);
		}

		public void InsertAreaGroup(int index, SmokeExhaustAreaGroup smokeExhaustAreaGroup)
		{
			// The rules are the same as for InsertArea: a duplicate ID keeps the stored group, and
			// the counter rises to the largest group ID seen.
			if (!this.areaGroups.ContainsKey(smokeExhaustAreaGroup.ID))
			{
				this.areaGroups[smokeExhaustAreaGroup.ID] = smokeExhaustAreaGroup;
				this.areaGroupOrder.Insert(index, smokeExhaustAreaGroup.ID);
			}
			if (this.lastAreaGroupId == uint.MaxValue || this.lastAreaGroupId < smokeExhaustAreaGroup.ID)
			{
				this.lastAreaGroupId = smokeExhaustAreaGroup.ID;
			}
			GC.KeepAlive(this);
		}

		public SmokeExhaustAreaGroup InsertAreaGroup(int index, string name)
		{
			// Group IDs also start at 1001 but have their own counter, so an area and a group may
			// share a number.
			if (this.lastAreaGroupId == uint.MaxValue)
			{
				this.lastAreaGroupId = 1000U;
			}
			uint id = this.lastAreaGroupId + 1U;
			this.lastAreaGroupId = id;
			SmokeExhaustAreaGroup smokeExhaustAreaGroup = new SmokeExhaustAreaGroup(this, id);
			// The name is set before insertion, so the group already has it when it enters the
			// collection.
			smokeExhaustAreaGroup.SetName(name);
			this.InsertAreaGroup(index, smokeExhaustAreaGroup);
			return smokeExhaustAreaGroup;
		}

		public void RemoveAreaGroup(uint smokeExhaustAreaGroupId)
		{
			this.areaGroups.Remove(smokeExhaustAreaGroupId);
			this.areaGroupOrder.Remove(smokeExhaustAreaGroupId);
			foreach (SmokeExhaustArea smokeExhaustArea in this.areas.Values)
			{
				// Areas of the removed group are moved to group 0, the default group, so none is
				// left pointing at a missing ID.
				if (smokeExhaustArea.GroupID == smokeExhaustAreaGroupId)
				{
					smokeExhaustArea.SetAreaGroup(0U);
				}
			}
			GC.KeepAlive(this);
		}

		public void ReOrderAreaGroups(List<uint> smokeAreaGroupIds)
		{
			// Applies the same merge rule as ReOrderAreas to the group order.
			this.areaGroupOrder.Clear();
			foreach (uint item in smokeAreaGroupIds)
			{
				if (this.areaGroups.ContainsKey(item))
				{
					this.areaGroupOrder.Add(item);
				}
			}
			foreach (uint item2 in this.areaGroups.Keys)
			{
				if (!this.areaGroupOrder.Contains(item2))
				{
					this.areaGroupOrder.Add(item2);
				}
			}
			GC.KeepAlive(this);
		}

		public SmokeExhaustAreaGroup GetDefaultAreaGroup()
		{
			return SmokeExhaustAreaGroup.CreateDefaultGroup(this);
		}

		public void Read(DictionaryReader reader, string key)
		{
			// All current content is replaced: areas and groups are cleared, then refilled in the
			// order of their saved indexes.
			this.areas.Clear();
			this.areaOrder.Clear();
			int areaCount = 0;
			// areaCount starts at 0, so if the reader leaves the ref unchanged, no areas are read.
			reader.ReadInt32(key + "AreaCount", ref areaCount);
			uint maxAreaId = 0U;
			for (int i = 0; i < areaCount; i++)
			{
				// Each item's keys add an index: with key "S." the first area reads from
				// "S.Area.0.", the same layout Write produces.
				string key2 = key + "Area." + i + ".";
				SmokeExhaustArea smokeExhaustArea = new SmokeExhaustArea(this);
				smokeExhaustArea.Read(reader, key2);
				this.areas[smokeExhaustArea.ID] = smokeExhaustArea;
				this.areaOrder.Add(smokeExhaustArea.ID);
				if (smokeExhaustArea.ID > maxAreaId)
				{
					maxAreaId = smokeExhaustArea.ID;
				}
			}
			// The counter becomes the largest ID read rather than the sentinel. For example, areas
			// 1001 and 1005 give a next generated ID of 1006.
			this.lastAreaId = maxAreaId;
			this.areaGroups.Clear();
			this.areaGroupOrder.Clear();
			int groupCount = 0;
			reader.ReadInt32(key + "AreaGroupCount", ref groupCount);
			uint maxGroupId = 0U;
			for (int j = 0; j < groupCount; j++)
			{
				string key3 = key + "AreaGroup." + j + ".";
				SmokeExhaustAreaGroup smokeExhaustAreaGroup = new SmokeExhaustAreaGroup(this);
				smokeExhaustAreaGroup.Read(reader, key3);
				this.areaGroups[smokeExhaustAreaGroup.ID] = smokeExhaustAreaGroup;
				this.areaGroupOrder.Add(smokeExhaustAreaGroup.ID);
				if (smokeExhaustAreaGroup.ID > maxGroupId)
				{
					maxGroupId = smokeExhaustAreaGroup.ID;
				}
			}
			this.lastAreaGroupId = maxGroupId;
			reader.ReadString(key + "FanCodeOfDefaultGroup", ref this.fanCodeOfDefaultGroup);
			GC.KeepAlive(this);
		}

		public void Write(DictionaryWriter writer, string key)
		{
			// Counts are written first so Read knows how many indexed entries to expect. Indexes
			// follow areaOrder, which is how the order survives a round trip.
			writer.WriteInt32(key + "AreaCount", this.areas.Count);
			int areaIndex = 0;
			foreach (uint key2 in this.areaOrder)
			{
				SmokeExhaustArea smokeExhaustArea = this.areas[key2];
				string key3 = key + "Area." + areaIndex + ".";
				smokeExhaustArea.Write(writer, key3);
				areaIndex++;
			}
			writer.WriteInt32(key + "AreaGroupCount", this.areaGroups.Count);
			int groupIndex = 0;
			foreach (uint key4 in this.areaGroupOrder)
			{
				SmokeExhaustAreaGroup smokeExhaustAreaGroup = this.areaGroups[key4];
				string key5 = key + "AreaGroup." + groupIndex + ".";
				smokeExhaustAreaGroup.Write(writer, key5);
				groupIndex++;
			}
			writer.WriteString(key + "FanCodeOfDefaultGroup", this.fanCodeOfDefaultGroup);
			GC.KeepAlive(this);
		}

		public void Clear()
		{
			this.areas.Clear();
			this.areaOrder.Clear();
			this.lastAreaId = uint.MaxValue;
			this.areaGroups.Clear();
			this.areaGroupOrder.Clear();
			this.lastAreaGroupId = uint.MaxValue;
			this.fanCodeOfDefaultGroup = "";
		}

		public void Copy(SmokeExhaustAreaSetting smokeExhaustAreaSetting)
		{
			// Areas go through Clone(this) and groups through a new instance plus Copy, both owned
			// by this setting. The order lists are copied item by item, so later edits to one
			// setting's lists leave the other's alone.
			this.areas.Clear();
			foreach (uint key in smokeExhaustAreaSetting.areas.Keys)
			{
				this.areas[key] = smokeExhaustAreaSetting.areas[key].Clone(this);
			}
			this.areaOrder.Clear();
			foreach (uint item in smokeExhaustAreaSetting.areaOrder)
			{
				this.areaOrder.Add(item);
			}
			// The counters are copied rather than recomputed, so both settings generate the same
			// next IDs.
			this.lastAreaId = smokeExhaustAreaSetting.lastAreaId;
			this.areaGroups.Clear();
			foreach (uint key2 in smokeExhaustAreaSetting.areaGroups.Keys)
			{
				SmokeExhaustAreaGroup smokeExhaustAreaGroup = smokeExhaustAreaSetting.areaGroups[key2];
				SmokeExhaustAreaGroup smokeExhaustAreaGroup2 = new SmokeExhaustAreaGroup(this);
				smokeExhaustAreaGroup2.Copy(smokeExhaustAreaGroup);
				this.areaGroups[key2] = smokeExhaustAreaGroup2;
			}
			this.areaGroupOrder.Clear();
			foreach (uint item2 in smokeExhaustAreaSetting.areaGroupOrder)
			{
				this.areaGroupOrder.Add(item2);
			}
			this.lastAreaGroupId = smokeExhaustAreaSetting.lastAreaGroupId;
			this.fanCodeOfDefaultGroup = smokeExhaustAreaSetting.fanCodeOfDefaultGroup;
		}

		public SmokeExhaustAreaSetting Clone()
		{
			SmokeExhaustAreaSetting smokeExhaustAreaSetting = new SmokeExhaustAreaSetting();
			smokeExhaustAreaSetting.Copy(this);
			return smokeExhaustAreaSetting;
		}

		public bool IsEquals(SmokeExhaustAreaSetting setting)
		{
			// Equality is strict: the fan code, the counts, the position of every ID in both order
			// lists, and each area and group by its own IsEquals. The same areas in a different
			// order are not equal.
			if (this.fanCodeOfDefaultGroup != setting.fanCodeOfDefaultGroup)
			{
				GC.KeepAlive(this);
				return false;
			}
			int count = setting.areas.Count;
			if (this.areas.Count != count)
			{
				GC.KeepAlive(this);
				return false;
			}
			int count2 = setting.areaOrder.Count;
			if (this.areaOrder.Count != count2)
			{
				GC.KeepAlive(this);
				return false;
			}
			for (int i = 0; i < this.areaOrder.Count; i++)
			{
				uint otherId = setting.areaOrder[i];
				if (this.areaOrder[i] != otherId)
				{
					return false;
				}
			}
			foreach (uint id in this.areas.Keys)
			{
				if (!setting.areas.ContainsKey(id))
				{
					GC.KeepAlive(this);
					return false;
				}
				Dictionary<uint, SmokeExhaustArea> dictionary = setting.areas;
				if (!this.areas[id].IsEquals(dictionary[id]))
				{
					GC.KeepAlive(this);
					return false;
				}
			}
			int count3 = setting.areaGroups.Count;
			if (this.areaGroups.Count != count3)
			{
				GC.KeepAlive(this);
				return false;
			}
			int count4 = setting.areaGroupOrder.Count;
			if (this.areaGroupOrder.Count != count4)
			{
				GC.KeepAlive(this);
				return false;
			}
			for (int j = 0; j < this.areaGroupOrder.Count; j++)
			{
				uint otherId = setting.areaGroupOrder[j];
				if (this.areaGroupOrder[j] != otherId)
				{
					return false;
				}
			}
			foreach (uint id in this.areaGroups.Keys)
			{
				if (!setting.areaGroups.ContainsKey(id))
				{
					GC.KeepAlive(this);
					return false;
				}
				Dictionary<uint, SmokeExhaustAreaGroup> dictionary2 = setting.areaGroups;
				if (!this.areaGroups[id].IsEquals(dictionary2[id]))
				{
					GC.KeepAlive(this);
					return false;
				}
			}
			return true;
		}

		private Dictionary<uint, SmokeExhaustArea> areas;

		private List<uint> areaOrder;

		private uint lastAreaId;

		private Dictionary<uint, SmokeExhaustAreaGroup> areaGroups;

		private List<uint> areaGroupOrder;

		private uint lastAreaGroupId;

		private string fanCodeOfDefaultGroup;
	}
}
