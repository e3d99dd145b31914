/*
 * Counts occurrences per floor name and orders floors by a sort number. FloorInfos.Add merges a
 * repeated name into its existing entry, and CompareTo lets the list be sorted by SortNo.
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
	public class FloorInfo : IComparable<FloorInfo>
	{
		public string Name;
		public int Count;
		public int SortNo;

		[return: MarshalAsAttribute(UnmanagedType.U1)]
		public bool EqualsName(string name)
		{
			if (this.Name == name)
			{
				GC.KeepAlive(this);
				return true;
			}
			return false;
		}

		/// <summary>
		/// Returns 1 when SortNo is larger. Otherwise ret starts at -1, and ~(-1) turns it into 0
		/// when the numbers are equal. So 3 vs 5 gives -1 and 4 vs 4 gives 0.
		/// </summary>
		public virtual int CompareTo(FloorInfo obj)
		{
			int n0 = SortNo;
			int n1 = obj.SortNo;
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

	public class FloorInfos : List<FloorInfo>
	{
		public FloorInfos() : base()
		{
		}
		/// <summary>
		/// A repeated name only raises Count, so the first call's sortNo is kept and later ones are
		/// ignored. New names are appended.
		/// </summary>
		public void Add(string name, int sortNo)
		{
			foreach (FloorInfo info in this)
			{
				if (info.EqualsName(name))
				{
					info.Count++;
					return;
				}
			}
			FloorInfo floorInfo = new FloorInfo();
			floorInfo.Name = name;
			floorInfo.SortNo = sortNo;
			floorInfo.Count = 1;
			this.Insert(this.Count, floorInfo);
		}
	}
}
