/*
 * Counts occurrences per room name. RoomInfos merges repeated names, and CompareTo sorts entries
 * by SortNo alone.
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
	public class RoomInfo : IComparable<RoomInfo>
	{
		public string Name;
		public int Count;
		public int SortNo;

		[return: MarshalAsAttribute(UnmanagedType.U1)]
		public bool EqualsName(string name)
		{
			if (Name == name)
			{
				GC.KeepAlive(this);
				return true;
			}
			return false;
		}

		/// <summary>
		/// Names are not compared. 2 vs 7 gives -1, 7 vs 2 gives 1, and equal sort numbers give 0
		/// because ~(-1) is 0.
		/// </summary>
		public virtual int CompareTo(RoomInfo obj)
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

	public class RoomInfos : List<RoomInfo>
	{
		public RoomInfos() : base()
		{
		}
		/// <summary>
		/// On a match, only Count rises, and SortNo keeps the value from the first add. A new name
		/// is appended with Count 1.
		/// </summary>
		public void Add(string name, int sortNo)
		{
			foreach (RoomInfo info in this)
			{
				if (info.EqualsName(name))
				{
					info.Count++;
					return;
				}
			}
			RoomInfo roomInfo = new RoomInfo();
			roomInfo.Name = name;
			roomInfo.SortNo = sortNo;
			roomInfo.Count = 1;
			this.Insert(this.Count, roomInfo);
		}
	}
}
