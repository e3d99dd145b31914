/*
 * Keeps an ordered list of wiring material entries, each with a numeric ID, a kind, a group and a
 * material name, sizes and a unit weight. Callers find entries by ID, by name, or by kind, group
 * and name, and every lookup scans the list and returns the first match. New IDs are one more than
 * the largest ID present, and an ID of 0 means unassigned or not found. Save and Write store a
 * count under key plus "InfoCount" and then each entry by its index. Load and Read clear the list
 * and rebuild it from that count, so both sides must use the same key prefix.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace ValleLia.Tools
{
	/// <summary>
	/// List order matters: Equals compares entries position by position, Insert places entries at a
	/// chosen position, and persistence writes entries in this order.
	/// </summary>
	[Serializable]
	public class WiringMaterialInfos
	{
		/// <summary>
		/// The getter returns this list itself, so entries added through it skip ID assignment.
		/// </summary>
		private List<WiringMaterialInfo> materialInfos;

		public List<WiringMaterialInfo> MaterialInfos => materialInfos;

		public int Count => materialInfos.Count;

		public WiringMaterialInfos()
		{
			materialInfos = new List<WiringMaterialInfo>();
		}

		/// <summary>
		/// Updates the kind and both names of the first entry with this ID and returns true. Sizes
		/// and unit weight are left unchanged, and false is returned when no entry has the ID.
		/// </summary>
		internal bool Set(uint id, WiringMaterialInfo.KindFlags materialKindID, string groupName, string materialName)
		{
			bool result = false;
			foreach (WiringMaterialInfo materialInfo in materialInfos)
			{
				if (materialInfo.ID == id)
				{
					materialInfo.KindID = materialKindID;
					materialInfo.GroupName = groupName;
					materialInfo.MaterialName = materialName;
					result = true;
					break;
				}
			}
			return result;
		}

		/// <summary>
		/// GetWiringMaterialInfo returns a copy, so the list element is found through List.IndexOf,
		/// which compares with WiringMaterialInfo's Equals. When IndexOf gives -1, nothing is
		/// removed.
		/// </summary>
		internal void Remove(uint id)
		{
			WiringMaterialInfo wiringMaterialInfo = GetWiringMaterialInfo(id);
			int index = materialInfos.IndexOf(wiringMaterialInfo);
			if (index >= 0)
			{
				materialInfos.RemoveAt(index);
			}
		}

		/// <summary>
		/// Shortcut that adds a Cable entry whose size, area, conductor size and unit weight are
		/// all 0.
		/// </summary>
		public uint Add(string groupName, string materialName)
		{
			return Add(WiringMaterialInfo.KindFlags.Cable, groupName, materialName, 0.0, 0.0, 0.0, 0.0);
		}

		/// <summary>
		/// Always gives the new entry a fresh ID before Add, so Add keeps that ID instead of
		/// assigning another.
		/// </summary>
		public uint Add(WiringMaterialInfo.KindFlags materialKindID, string groupName, string materialName, double size, double area, double conductorSize, double unitWeight)
		{
			WiringMaterialInfo wiringMaterialInfo = new WiringMaterialInfo(materialKindID, groupName, materialName, size, area, conductorSize, unitWeight);
			wiringMaterialInfo.ID = GetMaterialNewID();
			Add(wiringMaterialInfo);
			return wiringMaterialInfo.ID;
		}

		/// <summary>
		/// An ID of 0 is treated as unassigned and gets the next free ID. A non-zero ID is kept as
		/// given and is not checked against the IDs already present.
		/// </summary>
		public uint Add(WiringMaterialInfo info)
		{
			if (info.ID == 0)
			{
				info.ID = GetMaterialNewID();
			}
			materialInfos.Add(info);
			return info.ID;
		}

		/// <summary>
		/// Same defaults as the short Add, but the entry is placed at a chosen position.
		/// </summary>
		public uint Insert(int index, string groupName, string materialName)
		{
			return Insert(index, WiringMaterialInfo.KindFlags.Cable, groupName, materialName, 0.0, 0.0, 0.0, 0.0);
		}

		/// <summary>
		/// An index at or past Count appends. For example, with 3 entries, index 5 puts the new
		/// entry at position 3. A negative index makes List.Insert throw
		/// ArgumentOutOfRangeException.
		/// </summary>
		public uint Insert(int index, WiringMaterialInfo.KindFlags materialKindID, string groupName, string materialName, double size, double area, double conductorSize, double unitWeight)
		{
			WiringMaterialInfo wiringMaterialInfo = new WiringMaterialInfo(materialKindID, groupName, materialName, size, area, conductorSize, unitWeight);
			wiringMaterialInfo.ID = GetMaterialNewID();
			// List.Insert accepts an index equal to Count but not above it, so the larger indexes
			// are routed to Add here.
			if (index < materialInfos.Count)
			{
				materialInfos.Insert(index, wiringMaterialInfo);
			}
			else
			{
				materialInfos.Add(wiringMaterialInfo);
			}
			return wiringMaterialInfo.ID;
		}

		public bool Contains(WiringMaterialInfo.KindFlags materialKindID, string groupName, string materialName)
		{
			return FindInfo(materialKindID, groupName, materialName) != null;
		}

		public bool Contains(uint id)
		{
			return FindInfo(id) != null;
		}

		/// <summary>
		/// Matches on the material name alone, so the first entry with that name is returned
		/// whatever its kind or group.
		/// </summary>
		public WiringMaterialInfo FindInfo(string materialName)
		{
			foreach (WiringMaterialInfo materialInfo in materialInfos)
			{
				if (materialInfo.MaterialName == materialName)
				{
					return materialInfo;
				}
			}
			return null;
		}

		/// <summary>
		/// Kind, group and name must all match, and the names are compared with ordinal,
		/// case-sensitive string equality.
		/// </summary>
		public WiringMaterialInfo FindInfo(WiringMaterialInfo.KindFlags materialKindID, string groupName, string materialName)
		{
			foreach (WiringMaterialInfo materialInfo in materialInfos)
			{
				if (materialInfo.KindID == materialKindID && materialInfo.GroupName == groupName && materialInfo.MaterialName == materialName)
				{
					return materialInfo;
				}
			}
			return null;
		}

		public WiringMaterialInfo FindInfo(uint id)
		{
			foreach (WiringMaterialInfo materialInfo in materialInfos)
			{
				if (materialInfo.ID == id)
				{
					return materialInfo;
				}
			}
			return null;
		}

		/// <summary>
		/// Returns 0 when nothing matches. IDs handed out by GetMaterialNewID start at 1, so a
		/// result of 0 cannot be mistaken for a real entry of that origin.
		/// </summary>
		public uint FindID(string materialName)
		{
			return FindInfo(materialName)?.ID ?? 0;
		}

		public uint FindID(WiringMaterialInfo.KindFlags materialKindID, string groupName, string materialName)
		{
			return FindInfo(materialKindID, groupName, materialName)?.ID ?? 0;
		}

		/// <summary>
		/// Expects a combined "group\name" string. For example, "EM-FPD\EM-FPD14" searches Cable
		/// entries for group "EM-FPD" and name "EM-FPD14".
		/// </summary>
		public uint FindCableID(string groupNameAndmaterialName)
		{
			if (string.IsNullOrEmpty(groupNameAndmaterialName))
			{
				return 0u;
			}
			// With "A\B\C", only A and B are used. A string with no backslash yields one part, and
			// the method returns 0.
			string[] array = groupNameAndmaterialName.Split('\\');
			if (array != null && array.Length > 1)
			{
				return FindInfo(WiringMaterialInfo.KindFlags.Cable, array[0], array[1])?.ID ?? 0;
			}
			return 0u;
		}

		/// <summary>
		/// Returns 0.0 when no entry matches, which looks the same as a stored size of 0.
		/// </summary>
		public double FindOutSize(WiringMaterialInfo.KindFlags materialKindID, string groupName, string materialName)
		{
			return FindInfo(materialKindID, groupName, materialName)?.OutSize ?? 0.0;
		}

		/// <summary>
		/// Replaces the contents with new entry objects filled through WiringMaterialInfo.Copy, so
		/// later edits to this list's entries do not reach the source's entries.
		/// </summary>
		public void Copy(WiringMaterialInfos source)
		{
			materialInfos.Clear();
			foreach (WiringMaterialInfo materialInfo in source.materialInfos)
			{
				WiringMaterialInfo wiringMaterialInfo = new WiringMaterialInfo();
				wiringMaterialInfo.Copy(materialInfo);
				materialInfos.Add(wiringMaterialInfo);
			}
		}

		public WiringMaterialInfos Clone()
		{
			WiringMaterialInfos wiringMaterialInfos = new WiringMaterialInfos();
			wiringMaterialInfos.Copy(this);
			return wiringMaterialInfos;
		}

		public void Clear()
		{
			materialInfos.Clear();
		}

		/// <summary>
		/// Equal only when both lists have the same length and the entries at each position are
		/// equal, so the same entries in another order compare unequal.
		/// </summary>
		public override bool Equals(object obj)
		{
			if (!(obj is WiringMaterialInfos { } wiringMaterialInfos))
			{
				return false;
			}
			if (Count != wiringMaterialInfos.Count)
			{
				return false;
			}
			for (int i = 0; i < Count; i++)
			{
				List<WiringMaterialInfo> list = wiringMaterialInfos.materialInfos;
				if (!materialInfos[i].Equals(list[i]))
				{
					return false;
				}
			}
			return true;
		}

		/// <summary>
		/// Reports entries that changed between two versions of the list. It looks only at IDs in
		/// materialUsingIDs that also exist here, and only where the other list holds the same ID
		/// with unequal content.
		/// </summary>
		public WiringMaterialInfos GetDifferentInfos(object obj, UInt32Collection materialUsingIDs)
		{
			WiringMaterialInfos wiringMaterialInfos = new WiringMaterialInfos();
			// When obj is not a WiringMaterialInfos, the result is an empty collection rather than
			// null.
			if (!(obj is WiringMaterialInfos { } wiringMaterialInfos2))
			{
				return wiringMaterialInfos;
			}
			for (int i = 0; i < Count; i++)
			{
				if (materialUsingIDs.Contains(materialInfos[i].ID))
				{
					// Entries present only in obj, or missing from obj, are not reported. The
					// result holds obj's entry objects themselves, not copies.
					WiringMaterialInfo wiringMaterialInfo = wiringMaterialInfos2.FindInfo(materialInfos[i].ID);
					if (wiringMaterialInfo != null && !materialInfos[i].Equals(wiringMaterialInfo))
					{
						wiringMaterialInfos.Add(wiringMaterialInfo);
					}
				}
			}
			return wiringMaterialInfos;
		}

		/// <summary>
		/// Returns the largest ID plus one. An empty list gives 1, and IDs {3, 7, 5} give 8. IDs
		/// freed by Remove are not reused unless they were the largest.
		/// </summary>
		public uint GetMaterialNewID()
		{
			uint maxID = 0u;
			foreach (WiringMaterialInfo materialInfo in materialInfos)
			{
				// While maxID is 0, any entry's ID replaces it, so this loop is a plain maximum
				// search.
				if (maxID == 0 || maxID < materialInfo.ID)
				{
					maxID = materialInfo.ID;
				}
			}
			return maxID + 1;
		}

		public int IndexOf(string groupName, string materialName)
		{
			return IndexOf(WiringMaterialInfo.KindFlags.Cable, groupName, materialName);
		}

		public int IndexOf(uint id)
		{
			for (int i = 0; i < materialInfos.Count; i++)
			{
				if (materialInfos[i].ID == id)
				{
					return i;
				}
			}
			return -1;
		}

		public int IndexOf(WiringMaterialInfo.KindFlags materialKindID, string groupName, string materialName)
		{
			for (int i = 0; i < materialInfos.Count; i++)
			{
				WiringMaterialInfo wiringMaterialInfo = materialInfos[i];
				if (wiringMaterialInfo.KindID == materialKindID && wiringMaterialInfo.GroupName == groupName && wiringMaterialInfo.MaterialName == materialName)
				{
					return i;
				}
			}
			return -1;
		}

		/// <summary>
		/// Returns a copy, so changes to the result do not affect the stored entry. A missing ID
		/// yields a new default instance instead of null.
		/// </summary>
		public WiringMaterialInfo GetWiringMaterialInfo(uint id)
		{
			WiringMaterialInfo wiringMaterialInfo = FindInfo(id);
			if (wiringMaterialInfo != null)
			{
				WiringMaterialInfo wiringMaterialInfo2 = new WiringMaterialInfo();
				wiringMaterialInfo2.Copy(wiringMaterialInfo);
				return wiringMaterialInfo2;
			}
			return new WiringMaterialInfo();
		}

		/// <summary>
		/// Reorders the requested IDs into this list's order and consumes sourceMaterialIDs as it
		/// goes. With stored IDs [2, 5, 9] and a source of [9, 2, 9, 7], the result is [2, 9, 9]
		/// and the source is left holding [7].
		/// </summary>
		public List<uint> GetSortedMaterialIDs(List<uint> sourceMaterialIDs)
		{
			List<uint> list = new List<uint>();
			foreach (WiringMaterialInfo materialInfo in materialInfos)
			{
				if (!sourceMaterialIDs.Contains(materialInfo.ID))
				{
					continue;
				}
				// List.Remove drops one occurrence per pass, so this loop moves every duplicate of
				// the ID into the result, next to each other.
				do
				{
					sourceMaterialIDs.Remove(materialInfo.ID);
					list.Add(materialInfo.ID);
				}
				while (sourceMaterialIDs.Contains(materialInfo.ID));
			}
			return list;
		}

		public uint Find(string groupName, string materialName)
		{
			return FindID(WiringMaterialInfo.KindFlags.Cable, groupName, materialName);
		}

		/// <summary>
		/// The count starts at 0, so the list ends up empty if GetValue leaves it unset. Each entry
		/// loads itself from the same key and its index, and the method returns true in all cases.
		/// </summary>
		public bool Load(SettingsProvider setting, string key)
		{
			int value = 0;
			string key2 = key + "InfoCount";
			setting.GetValue(key2, ref value);
			materialInfos.Clear();
			for (int i = 0; i < value; i++)
			{
				WiringMaterialInfo wiringMaterialInfo = new WiringMaterialInfo();
				wiringMaterialInfo.Load(setting, key, i);
				materialInfos.Add(wiringMaterialInfo);
			}
			return true;
		}

		/// <summary>
		/// Writes the count first, then each entry with indexes 0 to Count-1, which are the indexes
		/// Load reads back.
		/// </summary>
		public bool Save(SettingsProvider setting, string key)
		{
			int count = Count;
			string key2 = key + "InfoCount";
			setting.SetValue(key2, count);
			int index = 0;
			foreach (WiringMaterialInfo materialInfo in materialInfos)
			{
				materialInfo.Save(setting, key, index);
				index++;
			}
			return true;
		}

		/// <summary>
		/// Mirror of Load for DictionaryReader, and it clears the current entries in the same way.
		/// </summary>
		public void Read(DictionaryReader reader, string key)
		{
			int value = 0;
			reader.ReadInt32(key + "InfoCount", ref value);
			materialInfos.Clear();
			for (int i = 0; i < value; i++)
			{
				WiringMaterialInfo wiringMaterialInfo = new WiringMaterialInfo();
				wiringMaterialInfo.Read(reader, key, i);
				materialInfos.Add(wiringMaterialInfo);
			}
		}

		/// <summary>
		/// Mirror of Save for DictionaryWriter, using the same key plus "InfoCount" layout.
		/// </summary>
		public void Write(DictionaryWriter writer, string key)
		{
			string str = "InfoCount";
			writer.WriteInt32(key + str, Count);
			int index = 0;
			foreach (WiringMaterialInfo materialInfo in materialInfos)
			{
				materialInfo.Write(writer, key, index);
				index++;
			}
		}

		/// <summary>
		/// Merges addInfos into this list. The lookup always uses the Cable kind, whatever the
		/// incoming entry's kind is.
		/// </summary>
		public void AddWiringMaterial05010000(WiringMaterialInfos addInfos)
		{
			foreach (WiringMaterialInfo materialInfo in addInfos.materialInfos)
			{
				WiringMaterialInfo wiringMaterialInfo = FindInfo(WiringMaterialInfo.KindFlags.Cable, materialInfo.GroupName, materialInfo.MaterialName);
				if (wiringMaterialInfo == null)
				{
					// A missing entry is added with the incoming kind and all its values under a
					// fresh ID, so IDs from addInfos are not carried over.
					WiringMaterialInfo info = new WiringMaterialInfo(materialInfo.KindID, materialInfo.GroupName, materialInfo.MaterialName, materialInfo.OutSize, materialInfo.ConductorArea, materialInfo.ConductorOutSize, materialInfo.UnitWeight)
					{
						ID = GetMaterialNewID()
					};
					Add(info);
				}
				else
				{
					// For an existing entry, the kind and three size values are overwritten, while
					// the names and the unit weight stay as they are.
					wiringMaterialInfo.KindID = materialInfo.KindID;
					wiringMaterialInfo.OutSize = materialInfo.OutSize;
					wiringMaterialInfo.ConductorArea = materialInfo.ConductorArea;
					wiringMaterialInfo.ConductorOutSize = materialInfo.ConductorOutSize;
				}
			}
		}

		/// <summary>
		/// Copies only the unit weight onto matching Cable entries. Incoming entries with no match
		/// are ignored, and nothing is added.
		/// </summary>
		public void AddWiringUnitWeight06000100(WiringMaterialInfos addInfos)
		{
			foreach (WiringMaterialInfo materialInfo in addInfos.materialInfos)
			{
				if (FindInfo(WiringMaterialInfo.KindFlags.Cable, materialInfo.GroupName, materialInfo.MaterialName) is WiringMaterialInfo wiringMaterialInfo)
				{
					wiringMaterialInfo.UnitWeight = materialInfo.UnitWeight;
				}
			}
		}

		/// <summary>
		/// Like AddWiringUnitWeight06000100, but each match uses the incoming entry's own kind
		/// instead of Cable.
		/// </summary>
		public void ConvertUnitWeight2020SP1(WiringMaterialInfos infos)
		{
			foreach (WiringMaterialInfo materialInfo in infos.materialInfos)
			{
				if (FindInfo(materialInfo.KindID, materialInfo.GroupName, materialInfo.MaterialName) is WiringMaterialInfo wiringMaterialInfo)
				{
					wiringMaterialInfo.UnitWeight = materialInfo.UnitWeight;
				}
			}
		}

		public void ConvertWiringMaterialProperty2020(WiringMaterialInfos infos)
		{
			foreach (WiringMaterialInfo materialInfo in infos.materialInfos)
			{
				// The property pattern matches only when OutSize, ConductorArea and
				// ConductorOutSize are all exactly 0.0. Entries with any non-zero value keep their
				// values, and unit weight is never touched.
				if (FindInfo(materialInfo.KindID, materialInfo.GroupName, materialInfo.MaterialName) is { OutSize: 0.0, ConductorArea: 0.0, ConductorOutSize: 0.0 } wiringMaterialInfo)
				{
					wiringMaterialInfo.OutSize = materialInfo.OutSize;
					wiringMaterialInfo.ConductorArea = materialInfo.ConductorArea;
					wiringMaterialInfo.ConductorOutSize = materialInfo.ConductorOutSize;
				}
			}
		}

		/// <summary>
		/// Renames the listed Cable entries within the listed groups by removing the trailing
		/// "-2C", "-3C" or "-4C" from their names. Running it again changes nothing, because the
		/// old names no longer match.
		/// </summary>
		public void ConvertWiringMaterialProperty2021()
		{
			ConvertMaterialName(WiringMaterialInfo.KindFlags.Cable, "EM-FPD", "EM-FPD14-2C", "EM-FPD14");
			ConvertMaterialName(WiringMaterialInfo.KindFlags.Cable, "EM-FPD", "EM-FPD22-2C", "EM-FPD22");
			ConvertMaterialName(WiringMaterialInfo.KindFlags.Cable, "EM-FPD", "EM-FPD38-2C", "EM-FPD38");
			ConvertMaterialName(WiringMaterialInfo.KindFlags.Cable, "EM-FPD", "EM-FPD60-2C", "EM-FPD60");
			ConvertMaterialName(WiringMaterialInfo.KindFlags.Cable, "EM-FPD", "EM-FPD100-2C", "EM-FPD100");
			ConvertMaterialName(WiringMaterialInfo.KindFlags.Cable, "EM-FPD", "EM-FPD150-2C", "EM-FPD150");
			ConvertMaterialName(WiringMaterialInfo.KindFlags.Cable, "EM-FPD", "EM-FPD200-2C", "EM-FPD200");
			ConvertMaterialName(WiringMaterialInfo.KindFlags.Cable, "EM-FPD", "EM-FPD250-2C", "EM-FPD250");
			ConvertMaterialName(WiringMaterialInfo.KindFlags.Cable, "EM-FPD", "EM-FPD325-2C", "EM-FPD325");
			ConvertMaterialName(WiringMaterialInfo.KindFlags.Cable, "NH-FPD", "NH-FPD14-2C", "NH-FPD14");
			ConvertMaterialName(WiringMaterialInfo.KindFlags.Cable, "NH-FPD", "NH-FPD22-2C", "NH-FPD22");
			ConvertMaterialName(WiringMaterialInfo.KindFlags.Cable, "NH-FPD", "NH-FPD38-2C", "NH-FPD38");
			ConvertMaterialName(WiringMaterialInfo.KindFlags.Cable, "NH-FPD", "NH-FPD60-2C", "NH-FPD60");
			ConvertMaterialName(WiringMaterialInfo.KindFlags.Cable, "NH-FPD", "NH-FPD100-2C", "NH-FPD100");
			ConvertMaterialName(WiringMaterialInfo.KindFlags.Cable, "NH-FPD", "NH-FPD150-2C", "NH-FPD150");
			ConvertMaterialName(WiringMaterialInfo.KindFlags.Cable, "NH-FPD", "NH-FPD200-2C", "NH-FPD200");
			ConvertMaterialName(WiringMaterialInfo.KindFlags.Cable, "NH-FPD", "NH-FPD250-2C", "NH-FPD250");
			ConvertMaterialName(WiringMaterialInfo.KindFlags.Cable, "NH-FPD", "NH-FPD325-2C", "NH-FPD325");
			ConvertMaterialName(WiringMaterialInfo.KindFlags.Cable, "EM-FPT", "EM-FPT14-3C", "EM-FPT14");
			ConvertMaterialName(WiringMaterialInfo.KindFlags.Cable, "EM-FPT", "EM-FPT22-3C", "EM-FPT22");
			ConvertMaterialName(WiringMaterialInfo.KindFlags.Cable, "EM-FPT", "EM-FPT38-3C", "EM-FPT38");
			ConvertMaterialName(WiringMaterialInfo.KindFlags.Cable, "EM-FPT", "EM-FPT60-3C", "EM-FPT60");
			ConvertMaterialName(WiringMaterialInfo.KindFlags.Cable, "EM-FPT", "EM-FPT100-3C", "EM-FPT100");
			ConvertMaterialName(WiringMaterialInfo.KindFlags.Cable, "EM-FPT", "EM-FPT150-3C", "EM-FPT150");
			ConvertMaterialName(WiringMaterialInfo.KindFlags.Cable, "EM-FPT", "EM-FPT200-3C", "EM-FPT200");
			ConvertMaterialName(WiringMaterialInfo.KindFlags.Cable, "EM-FPT", "EM-FPT250-3C", "EM-FPT250");
			ConvertMaterialName(WiringMaterialInfo.KindFlags.Cable, "EM-FPT", "EM-FPT325-3C", "EM-FPT325");
			ConvertMaterialName(WiringMaterialInfo.KindFlags.Cable, "NH-FPT", "NH-FPT14-3C", "NH-FPT14");
			ConvertMaterialName(WiringMaterialInfo.KindFlags.Cable, "NH-FPT", "NH-FPT22-3C", "NH-FPT22");
			ConvertMaterialName(WiringMaterialInfo.KindFlags.Cable, "NH-FPT", "NH-FPT38-3C", "NH-FPT38");
			ConvertMaterialName(WiringMaterialInfo.KindFlags.Cable, "NH-FPT", "NH-FPT60-3C", "NH-FPT60");
			ConvertMaterialName(WiringMaterialInfo.KindFlags.Cable, "NH-FPT", "NH-FPT100-3C", "NH-FPT100");
			ConvertMaterialName(WiringMaterialInfo.KindFlags.Cable, "NH-FPT", "NH-FPT150-3C", "NH-FPT150");
			ConvertMaterialName(WiringMaterialInfo.KindFlags.Cable, "NH-FPT", "NH-FPT200-3C", "NH-FPT200");
			ConvertMaterialName(WiringMaterialInfo.KindFlags.Cable, "NH-FPT", "NH-FPT250-3C", "NH-FPT250");
			ConvertMaterialName(WiringMaterialInfo.KindFlags.Cable, "NH-FPT", "NH-FPT325-3C", "NH-FPT325");
			ConvertMaterialName(WiringMaterialInfo.KindFlags.Cable, "EM-FPQ", "EM-FPQ14-4C", "EM-FPQ14");
			ConvertMaterialName(WiringMaterialInfo.KindFlags.Cable, "EM-FPQ", "EM-FPQ22-4C", "EM-FPQ22");
			ConvertMaterialName(WiringMaterialInfo.KindFlags.Cable, "EM-FPQ", "EM-FPQ38-4C", "EM-FPQ38");
			ConvertMaterialName(WiringMaterialInfo.KindFlags.Cable, "EM-FPQ", "EM-FPQ60-4C", "EM-FPQ60");
			ConvertMaterialName(WiringMaterialInfo.KindFlags.Cable, "EM-FPQ", "EM-FPQ100-4C", "EM-FPQ100");
			ConvertMaterialName(WiringMaterialInfo.KindFlags.Cable, "EM-FPQ", "EM-FPQ150-4C", "EM-FPQ150");
			ConvertMaterialName(WiringMaterialInfo.KindFlags.Cable, "EM-FPQ", "EM-FPQ200-4C", "EM-FPQ200");
			ConvertMaterialName(WiringMaterialInfo.KindFlags.Cable, "EM-FPQ", "EM-FPQ250-4C", "EM-FPQ250");
			ConvertMaterialName(WiringMaterialInfo.KindFlags.Cable, "EM-FPQ", "EM-FPQ325-4C", "EM-FPQ325");
			ConvertMaterialName(WiringMaterialInfo.KindFlags.Cable, "NH-FPQ", "NH-FPQ14-4C", "NH-FPQ14");
			ConvertMaterialName(WiringMaterialInfo.KindFlags.Cable, "NH-FPQ", "NH-FPQ22-4C", "NH-FPQ22");
			ConvertMaterialName(WiringMaterialInfo.KindFlags.Cable, "NH-FPQ", "NH-FPQ38-4C", "NH-FPQ38");
			ConvertMaterialName(WiringMaterialInfo.KindFlags.Cable, "NH-FPQ", "NH-FPQ60-4C", "NH-FPQ60");
			ConvertMaterialName(WiringMaterialInfo.KindFlags.Cable, "NH-FPQ", "NH-FPQ100-4C", "NH-FPQ100");
			ConvertMaterialName(WiringMaterialInfo.KindFlags.Cable, "NH-FPQ", "NH-FPQ150-4C", "NH-FPQ150");
			ConvertMaterialName(WiringMaterialInfo.KindFlags.Cable, "NH-FPQ", "NH-FPQ200-4C", "NH-FPQ200");
			ConvertMaterialName(WiringMaterialInfo.KindFlags.Cable, "NH-FPQ", "NH-FPQ250-4C", "NH-FPQ250");
			ConvertMaterialName(WiringMaterialInfo.KindFlags.Cable, "NH-FPQ", "NH-FPQ325-4C", "NH-FPQ325");
			ConvertMaterialName(WiringMaterialInfo.KindFlags.Cable, "高圧ケーブル", "6.6kV EM-FPT38-3C", "6.6kV EM-FPT38");
			ConvertMaterialName(WiringMaterialInfo.KindFlags.Cable, "高圧ケーブル", "6.6kV EM-FPT60-3C", "6.6kV EM-FPT60");
			ConvertMaterialName(WiringMaterialInfo.KindFlags.Cable, "高圧ケーブル", "6.6kV EM-FPT100-3C", "6.6kV EM-FPT100");
			ConvertMaterialName(WiringMaterialInfo.KindFlags.Cable, "高圧ケーブル", "6.6kV EM-FPT150-3C", "6.6kV EM-FPT150");
			ConvertMaterialName(WiringMaterialInfo.KindFlags.Cable, "高圧ケーブル", "6.6kV EM-FPT200-3C", "6.6kV EM-FPT200");
			ConvertMaterialName(WiringMaterialInfo.KindFlags.Cable, "高圧ケーブル", "6.6kV EM-FPT250-3C", "6.6kV EM-FPT250");
			ConvertMaterialName(WiringMaterialInfo.KindFlags.Cable, "高圧ケーブル", "6.6kV EM-FPT325-3C", "6.6kV EM-FPT325");
		}

		/// <summary>
		/// Renames only the first matching entry. It does not check whether newMaterialName is
		/// already used in that group.
		/// </summary>
		public void ConvertMaterialName(WiringMaterialInfo.KindFlags materialKindID, string groupName, string oldMaterialName, string newMaterialName)
		{
			foreach (WiringMaterialInfo materialInfo in materialInfos)
			{
				if (materialInfo.KindID == materialKindID && materialInfo.GroupName == groupName && materialInfo.MaterialName == oldMaterialName)
				{
					materialInfo.MaterialName = newMaterialName;
					break;
				}
			}
		}

		/// <summary>
		/// Fills a two-level tree of group folders holding material leaves, for either cable or
		/// non-cable entries. It returns the leaf whose ID equals SelectedID, or null.
		/// </summary>
		public TreeNode SetTreeViewNodes(bool isKindCable, TreeNodeCollection treeNodes, uint SelectedID)
		{
			TreeNode treeNode = null;
			foreach (WiringMaterialInfo materialInfo in materialInfos)
			{
				if (materialInfo.IsKindCable() != isKindCable)
				{
					continue;
				}
				TreeNodeCollection treeNodeCollection = null;
				// Existing folders are reused when their ImageKey is "Folder" and their text
				// equals the group name, so nodes the caller has already added are merged rather
				// than duplicated.
				foreach (TreeNode treeNode2 in treeNodes)
				{
					string imageKey = treeNode2.ImageKey;
					if (!(imageKey == "Folder") || !(treeNode2.Text == materialInfo.GroupName))
					{
						continue;
					}
					treeNodeCollection = treeNode2.Nodes;
					break;
				}
				if (treeNodeCollection == null)
				{
					TreeNode treeNode3 = new TreeNode();
					treeNode3.Text = materialInfo.GroupName;
					uint iD = materialInfo.ID;
					// A new folder is named after the ID of the first entry seen in that group.
					treeNode3.Name = iD.ToString();
					treeNode3.ImageKey = "Folder";
					treeNode3.SelectedImageKey = treeNode3.ImageKey;
					treeNodes.Add(treeNode3);
					treeNodeCollection = treeNode3.Nodes;
					if (treeNodeCollection == null)
					{
						continue;
					}
				}
				bool isNewName = true;
				// An entry whose name is already shown in the folder is skipped. The earlier node
				// wins, so a skipped entry is never returned as the selected node even if its ID
				// matches.
				foreach (TreeNode item in treeNodeCollection)
				{
					if (item.Text == materialInfo.MaterialName)
					{
						isNewName = false;
						break;
					}
				}
				if (!isNewName)
				{
					continue;
				}
				TreeNode treeNode4 = new TreeNode();
				uint iD2 = materialInfo.ID;
				treeNode4.Name = iD2.ToString();
				treeNode4.Text = materialInfo.MaterialName;
				treeNode4.ImageKey = "File";
				treeNode4.SelectedImageKey = treeNode4.ImageKey;
				// The tag holds the stored entry itself, not a copy, so edits made through the
				// tree change this collection.
				treeNode4.Tag = materialInfo;
				treeNodeCollection.Add(treeNode4);
				if (materialInfo.ID == SelectedID)
				{
					treeNode = treeNode4;
				}
			}
			return treeNode;
		}

		/// <summary>
		/// Returns copies of the cable entries as plain objects, so editing the returned items
		/// leaves the stored entries unchanged.
		/// </summary>
		public List<object> GetCableItems()
		{
			List<object> list = new List<object>();
			foreach (WiringMaterialInfo materialInfo in materialInfos)
			{
				if (materialInfo.IsKindCable())
				{
					WiringMaterialInfo item = new WiringMaterialInfo();
					item.Copy(materialInfo);
					list.Add(item);
				}
			}
			return list;
		}
	}
}
