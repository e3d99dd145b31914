/*
 * Counts zones by type-and-name pair and orders them by a type sort number, then a name sort
 * number. ZoneInfos.Add tallies single occurrences, while AddInfo and AddRange merge counts from
 * another list into this one.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Windows.Forms;

using ValleLia.Entities;
using ValleLia.Entities.Drawing;
using ValleLia.Entities.Facility;
using ValleLia.Entities.Architecture;
using ValleLia.Databases;
using ValleLia.Web;
using static ValleLia.Application;
using ValleLia.Math;
using ValleLia.Tools;
using ValleLia.Primitives;
using ValleLia.Shading;
using ValleLia.Forms;
using ValleLia.Forms.Controls;

namespace ValleLia.Commands
{
	public class ZoneInfo : IComparable<ZoneInfo>
	{
		public string Type;
		public string Name;
		public int TypeSortNo;
		public int NameSortNo;
		public int Count;

		[return: MarshalAsAttribute(UnmanagedType.U1)]
		public bool EqualsTypeAndName(string type, string name)
		{
			if (this.Type == type && this.Name == name)
			{
				GC.KeepAlive(this);
				return true;
			}
			return false;
		}

		/// <summary>
		/// The strings themselves are never compared, so entries with equal TypeSortNo and
		/// NameSortNo give 0 even when their names differ. In the last step, ~(-1) yields 0 when
		/// the numbers are equal.
		/// </summary>
		public virtual int CompareTo(ZoneInfo obj)
		{
			int n0, n1;
			n0 = TypeSortNo;
			n1 = obj.TypeSortNo;
			if (n0 > n1)
			{
				return 1;
			}
			if (n0 < n1)
			{
				return -1;
			}
			n0 = NameSortNo;
			n1 = obj.NameSortNo;
			if (n0 > n1)
			{
				return 1;
			}
			int ret = -1;
			if (n0 >= n1)
			{
				ret = ~ret;
			}
			return ret;
		}
	}

	public class ZoneInfos : List<ZoneInfo>
	{
		public ZoneInfos() : base()
		{
		}
		/// <summary>
		/// A matching type and name only raises Count; the sort numbers from the first add stay.
		/// </summary>
		public void Add(string type, string name, int typeSortNo, int nameSortNo)
		{
			foreach (ZoneInfo info in this)
			{
				if (info.EqualsTypeAndName(type, name))
				{
					info.Count++;
					return;
				}
			}
			ZoneInfo zoneInfo = new ZoneInfo();
			zoneInfo.Type = type;
			zoneInfo.Name = name;
			zoneInfo.TypeSortNo = typeSortNo;
			zoneInfo.NameSortNo = nameSortNo;
			zoneInfo.Count = 1;
			this.Insert(this.Count, zoneInfo);
		}
		/// <summary>
		/// Merges by summing counts: an existing entry with Count 2 plus an incoming one with Count
		/// 3 gives 5. A new entry is a fresh ZoneInfo with copied fields, so later changes here do
		/// not alter the source list's object.
		/// </summary>
		public void AddInfo(ZoneInfo info)
		{
			foreach (ZoneInfo info0 in this)
			{
				if (info0.EqualsTypeAndName(info.Type, info.Name))
				{
					info0.Count += info.Count;
					return;
				}
			}
			ZoneInfo zoneInfo = new ZoneInfo();
			zoneInfo.Type = info.Type;
			zoneInfo.Name = info.Name;
			zoneInfo.TypeSortNo = info.TypeSortNo;
			zoneInfo.NameSortNo = info.NameSortNo;
			zoneInfo.Count = info.Count;
			this.Insert(this.Count, zoneInfo);
		}
		public void AddRange(ZoneInfos infos)
		{
			foreach (ZoneInfo info in infos)
			{
				AddInfo(info);
			}
		}
	}
}
