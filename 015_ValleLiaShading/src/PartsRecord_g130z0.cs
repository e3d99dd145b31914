/*
 * Builds a four-level parts outline: PartsOutlineGroup1 holds PartsOutlineGroup2 entries, which
 * hold PartsOutlineCode entries, which hold PartsOutlineItem leaves. Every level sorts with
 * StringConvert.CompareDivideNumber on its name, or on Path for items, and puts empty names after
 * non-empty ones. Sort cascades down from a group to its children. At the code level, Sort then
 * numbers the items, and that numbering feeds ItemNumberShowName. Count at each group level sums
 * the leaf items beneath it.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using ValleLia.Math;

namespace ValleLia.Shading
{
	public class PartsOutlineItem : IComparable
	{
		public uint ExternalID;
		public uint EntityID;
		public string PartsSubCode;
		public string Path;
		public string Name;
		public string BaseFloorName;
		public string HeightFromBaseFloor;
		public string RoomName;
		public string ItemNumberName;
		public int ItemIndex;
		public bool IsEmpty;

		/// <summary>
		/// Prefers PartsSubCode, then the bracketed number that PartsOutlineCode.Sort assigns, and
		/// falls back to "_".
		/// </summary>
		public string ItemNumberShowName
		{
			get
			{
				if (!string.IsNullOrEmpty(PartsSubCode))
				{
					return PartsSubCode;
				}
				if (!string.IsNullOrEmpty(ItemNumberName))
				{
					return ItemNumberName;
				}
				return "_";
			}
		}

		public string GetFloorRoomText()
		{
			// Base floor and height are joined with no gap, and the room follows after a space:
			// "A", "B", "C" gives "AB C".
			return $"{BaseFloorName}{HeightFromBaseFloor} {RoomName}";
		}
		/// <summary>
		/// Empty or null Path sorts last. Empty against non-empty gives 1, non-empty against empty
		/// gives -1, and two empties give 0. A non-item argument is treated like an empty path.
		/// </summary>
		public virtual int CompareTo(object x)
		{
			var item = x as PartsOutlineItem;
			if (item != null && !string.IsNullOrEmpty(item.Path))
			{
				if (string.IsNullOrEmpty(Path))
				{
					return 1;
				}
				return StringConvert.CompareDivideNumber(Path, item.Path);
			}
			if (string.IsNullOrEmpty(Path))
			{
				return 0;
			}
			return -1;
		}
	}

	public class PartsOutlineCode : IComparable
	{
		public string Name;
		private List<PartsOutlineItem> partsOutlineItems;
		public List<PartsOutlineItem> PartsOutlineItems
		{
			get => partsOutlineItems;
		}

		public PartsOutlineCode()
		{
			partsOutlineItems = new List<PartsOutlineItem>();
		}
		public int Count
		{
			get => partsOutlineItems.Count;
		}
		public void Add(PartsOutlineItem item)
		{
			partsOutlineItems.Add(item);
		}
		public void Sort()
		{
			// After sorting, ItemIndex runs 1..Count over all items. Items without PartsSubCode
			// get their own run "[1]", "[2]", and so on. For sorted [X with sub code, Y, Z],
			// ItemIndex is 1, 2, 3, Y becomes "[1]" and Z becomes "[2]"; X keeps its earlier
			// ItemNumberName.
			partsOutlineItems.Sort();
			int n = 1;
			int p = 1;
			foreach (var item in partsOutlineItems)
			{
				if (string.IsNullOrEmpty(item.PartsSubCode))
				{
					item.ItemNumberName = "[" + p + "]";
					p++;
				}
				item.ItemIndex = n;
				n++;
			}
		}

		public string GetFloorRoomText()
		{
			// Each of base floor, height and room is kept only if every item agrees on it and is
			// blanked otherwise. The loop stops once all three differ. An empty list yields a
			// single space.
			var baseFloor = "";
			var height = "";
			var room = "";
			var bBaseFloor = false;
			var bHeight = false;
			var bRoom = false;
			var l = partsOutlineItems.Count;
			for (var i = 0; i < l; i++)
			{
				var item = partsOutlineItems[i];
				if (i == 0)
				{
					baseFloor = item.BaseFloorName;
					height = item.HeightFromBaseFloor;
					room = item.RoomName;
				}
				else
				{
					if (!bBaseFloor && baseFloor != item.BaseFloorName)
					{
						baseFloor = "";
						bBaseFloor = true;
					}

					if (!bHeight && height != item.HeightFromBaseFloor)
					{
						height = "";
						bHeight = true;
					}

					if (!bRoom && room != item.RoomName)
					{
						room = "";
						bRoom = true;
					}

					if (bBaseFloor && bHeight && bRoom)
					{
						break;
					}
				}
			}
			// Reuses the item's formatting so the combined text matches a single item's layout.
			var p = new PartsOutlineItem();
			p.BaseFloorName = baseFloor;
			p.HeightFromBaseFloor = height;
			p.RoomName = room;
			return p.GetFloorRoomText();
		}
		/// <summary>
		/// Same ordering rule as for items, applied to Name.
		/// </summary>
		public virtual int CompareTo(object x)
		{
			var item = x as PartsOutlineCode;
			if (item != null && !string.IsNullOrEmpty(item.Name))
			{
				if (string.IsNullOrEmpty(Name))
				{
					return 1;
				}
				return StringConvert.CompareDivideNumber(Name, item.Name);
			}
			if (string.IsNullOrEmpty(Name))
			{
				return 0;
			}
			return -1;
		}
	}

	public class PartsOutlineGroup2 : IComparable
	{
		public string Name;
		private List<PartsOutlineCode> partsOutlineCodes;
		public List<PartsOutlineCode> PartsOutlineCodes
		{
			get => partsOutlineCodes;
		}

		/// <summary>名前のコード（無ければ null）。添え字と同じです。</summary>
		public PartsOutlineCode get_PartsOutlineCode(string key) { return this[key]; }

		/// <summary>
		/// First code whose Name matches, or null. There is no setter.
		/// </summary>
		public PartsOutlineCode this[string key]
		{
			get
			{
				foreach (var item in partsOutlineCodes)
				{
					if (item.Name == key)
					{
						return item;
					}
				}
				return null;
			}
		}
		public PartsOutlineGroup2()
		{
			partsOutlineCodes = new List<PartsOutlineCode>();
		}
		/// <summary>
		/// Counts leaf items across all codes, not the number of codes.
		/// </summary>
		public int Count
		{
			get
			{
				var n = 0;
				foreach (var item in partsOutlineCodes)
				{
					n += item.Count;
				}
				return n;
			}
		}
		public bool Contains(string name)
		{
			foreach (var item in partsOutlineCodes)
			{
				if (item.Name == name)
				{
					return true;
				}
			}
			return false;
		}
		/// <summary>
		/// Does not check for duplicates; the indexer and Contains find only the first entry with a
		/// name.
		/// </summary>
		public PartsOutlineCode Add(string name)
		{
			var item = new PartsOutlineCode();
			item.Name = name;
			partsOutlineCodes.Add(item);
			return item;
		}
		/// <summary>
		/// Sorts the codes, then each code's items, so item numbering restarts at 1 inside every
		/// code.
		/// </summary>
		public void Sort()
		{
			partsOutlineCodes.Sort();
			foreach (var item in partsOutlineCodes)
			{
				item.Sort();
			}
		}
		/// <summary>
		/// Same empty-last ordering on Name as the other levels.
		/// </summary>
		public virtual int CompareTo(object x)
		{
			var item = x as PartsOutlineGroup2;
			
			if (item != null && !string.IsNullOrEmpty(item.Name))
			{
				if (string.IsNullOrEmpty(Name))
				{
					return 1;
				}
				return StringConvert.CompareDivideNumber(Name, item.Name);
			}
			if (string.IsNullOrEmpty(Name))
			{
				return 0;
			}
			return -1;
		}

	}

	public class PartsOutlineGroup1 : IComparable
	{
		public string Name;
		private List<PartsOutlineGroup2> partsOutlineGroups;
		public List<PartsOutlineGroup2> PartsOutlineGroups
		{
			get => partsOutlineGroups;
		}

		/// <summary>名前のグループ（無ければ null）。添え字と同じです。</summary>
		public PartsOutlineGroup2 get_PartsOutlineGroup2(string key) { return this[key]; }

		public PartsOutlineGroup2 this[string key]
		{
			get
			{
				foreach (var item in partsOutlineGroups)
				{
					if (item.Name == key)
					{
						return item;
					}
				}
				return null;
			}
		}
		public PartsOutlineGroup1()
		{
			partsOutlineGroups = new List<PartsOutlineGroup2>();
		}
		/// <summary>
		/// Sums leaf items through two levels below this group.
		/// </summary>
		public int Count
		{
			get
			{
				var n = 0;
				foreach (var item in partsOutlineGroups)
				{
					n += item.Count;
				}
				return n;
			}
		}
		public bool Contains(string name)
		{
			foreach (var item in partsOutlineGroups)
			{
				if (item.Name == name)
				{
					return true;
				}
			}
			return false;
		}		
		/// <summary>
		/// Appends without checking names, as PartsOutlineGroup2.Add does.
		/// </summary>
		public PartsOutlineGroup2 Add(string name)
		{
			var item = new PartsOutlineGroup2();
			item.Name = name;
			partsOutlineGroups.Add(item);
			return item;
		}
		/// <summary>
		/// Sorting here reorders and renumbers the whole subtree.
		/// </summary>
		public void Sort()
		{
			partsOutlineGroups.Sort();
			foreach (var item in partsOutlineGroups)
			{
				item.Sort();
			}
		}
		/// <summary>
		/// Same empty-last ordering on Name as the other levels.
		/// </summary>
		public virtual int CompareTo(object x)
		{
			var item = x as PartsOutlineGroup1;
			if (item != null && !string.IsNullOrEmpty(item.Name))
			{
				if (string.IsNullOrEmpty(Name))
				{
					return 1;
				}
				return StringConvert.CompareDivideNumber(Name, item.Name);
			}
			if (string.IsNullOrEmpty(Name))
			{
				return 0;
			}
			return -1;
		}
	}
}
