/*
 * Describes a viewport name tied to an external ID, with a count and a sort number. Entries sort
 * by SortNo, then by name, and each is classified as common, common top plane or private.
 */
using System;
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
	public class ViewportNameInfo : IComparable<ViewportNameInfo>
	{
		public string Name;
		public UInt32 ExternalID;
		public int Count;
		public int SortNo;

		/// <summary>
		/// When SortNo values are equal, the result comes from StringConvert.CompareDivideNumber on
		/// the names.
		/// </summary>
		public virtual int CompareTo(ViewportNameInfo obj)
		{
			int n0 = SortNo;
			int n1 = obj.SortNo;
			if (n0 > n1)
			{
				return 1;
			}
			if (n0 < n1)
			{
				return -1;
			}
			int ret = StringConvert.CompareDivideNumber(Name, obj.Name);
			GC.KeepAlive(this);
			return ret;
		}

		/// <summary>
		/// True only for the empty string. A null Name is not common, and since it does not match
		/// the top-plane marker either, it counts as private.
		/// </summary>
		[return: MarshalAsAttribute(UnmanagedType.U1)]
		public bool IsCommon()
		{
			bool f = this.Name == "";
			GC.KeepAlive(this);
			return f;
		}
		[return: MarshalAsAttribute(UnmanagedType.U1)]
		public bool IsCommonTopPlane()
		{
			bool f = this.Name == "#####_CommonTopPlane_$$$$$";
			GC.KeepAlive(this);
			return f;
		}
		[return: MarshalAsAttribute(UnmanagedType.U1)]
		public bool IsPrivate()
		{
			return !IsCommon() && !IsCommonTopPlane();
		}
	}
}
