/*
 * Describes one entity type entry: display and internal names, an external ID, sort order, indent
 * and count. It can test whether the entry covers a given type string.
 */
using System;
using System.ComponentModel;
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
	public class EntityTypeInfo
	{
		public bool IsCategory;
		public string DisplayCategory;
		public string DisplayName;
		public string Category;
		public string Name;
		public string Type;
		public UInt32 ExternalID;
		public int SortNo;
		public int Indent;
		public int Count;

		/// <summary>
		/// A comma in Type makes it a list. "a,b" matches "b" but not " b", because the parts are
		/// not trimmed. Without a comma, only exact equality counts. Type must not be null, or
		/// Contains throws.
		/// </summary>
		[return: MarshalAsAttribute(UnmanagedType.U1)]
		public bool ContainsType(string type)
		{
			if (Type.Contains(","))
			{
				char[] chars = new char[] { ',' };
				string[] types = Type.Split(chars);
				for (int n = 0; n < types.Length; n++)
				{
					if (types[n] == type)
					{
						GC.KeepAlive(this);
						return true;
					}
				}
			}
			else
			{
				bool b = Type == type;
				GC.KeepAlive(this);
				return b;
			}
			return false;
		}
	}
}
