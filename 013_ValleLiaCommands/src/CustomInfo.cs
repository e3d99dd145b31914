/*
 * Tallies how often each distinct value of a named parameter occurs and keeps a checked flag per
 * value. CustomInfos holds one CustomInfo per parameter, and its Add overloads set only Parameter.
 * Increment then fills each CustomInfo with CustomValue entries, and IsCheckedValue reads their
 * flags back. CustomValue ordering puts non-empty strings first, then empty strings, then nulls.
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
	public class CustomValue : IComparable<CustomValue>
	{
		public string Value;
		public int Count;
		public bool Checked;

		/// <summary>
		/// Equal values give 0, including two nulls or two empty strings. A null sorts after any
		/// non-null value, and an empty string sorts after any non-empty one. So sorting { "b",
		/// null, "", "a" } ends with "" and then null, and "a" and "b" are ordered by
		/// StringConvert.CompareDivideNumber. A null argument throws.
		/// </summary>
		public virtual int CompareTo(CustomValue customValue)
		{
			if (this.Value == customValue.Value)
			{
				GC.KeepAlive(this);
				return 0;
			}
			if (this.Value == null && customValue.Value != null)
			{
				GC.KeepAlive(this);
				return 1;
			}
			if (this.Value != null && customValue.Value == null)
			{
				GC.KeepAlive(this);
				return -1;
			}
			if (this.Value == "" && customValue.Value != "")
			{
				GC.KeepAlive(this);
				return 1;
			}
			if (this.Value != "" && customValue.Value == "")
			{
				GC.KeepAlive(this);
				return -1;
			}
			int ret = StringConvert.CompareDivideNumber(this.Value, customValue.Value);
			GC.KeepAlive(this);
			return ret;
		}
	}

	public class CustomInfo : List<CustomValue>
	{
		public string Parameter;

		/// <summary>
		/// Searches the list in order using == string equality. A value not found is added with
		/// Count 1 and Checked true.
		/// </summary>
		public void Increment(string value)
		{
			foreach (CustomValue customValue in this)
			{
				if (customValue.Value == value)
				{
					customValue.Count++;
					return;
				}
			}
			CustomValue customValue0 = new CustomValue();
			customValue0.Value = value;
			customValue0.Count = 1;
			customValue0.Checked = true;
			this.Add(customValue0);
		}
		/// <summary>
		/// A value that was never added reports true, so anything not yet tallied counts as
		/// checked.
		/// </summary>
		[return: MarshalAsAttribute(UnmanagedType.U1)]
		public bool IsCheckedValue(string value)
		{
			foreach (CustomValue customValue in this)
			{
				if (customValue.Value == value)
				{
					return customValue.Checked;
				}
			}
			GC.KeepAlive(this);
			return true;
		}
	}

	public class CustomInfos : List<CustomInfo>
	{
		/// <summary>
		/// A null list adds nothing. Names are not checked for duplicates, so a repeated name gives
		/// two entries.
		/// </summary>
		public void Add(List<string> customPropertyNames)
		{
			if (customPropertyNames != null)
			{
				foreach (string customPropertyName in customPropertyNames)
				{
					CustomInfo customInfo = new CustomInfo();
					customInfo.Parameter = "CustomProperty_" + customPropertyName;
					this.Add(customInfo);
				}
			}
		}

		/// <summary>
		/// Adds one entry per linked (external) property that has been loaded, named by its
		/// external-property parameter; a null set adds nothing.
		/// </summary>
		public void Add(LoadedExternalPropertyNames loadedExternalPropertyNames)
		{
			if (loadedExternalPropertyNames != null)
			{
				foreach (var category in loadedExternalPropertyNames)
				{
					foreach (string name in category.Value)
					{
						CustomInfo customInfo = new CustomInfo();
						customInfo.Parameter = ExternalProperties.ToParameter(category.Key, name);
						this.Add(customInfo);
					}
				}
			}
		}
	}
}
