/*
 * Keeps a zone's ordered category names, a map from category name to string value, a numeric Sum,
 * a flag and optional wire length data. SetZoneValue adds the name to the list if it is missing
 * and then stores the value, while SetCategory adds a name with no value, so the list and the map
 * can differ in size. Lookups return null instead of throwing. Copy and Clone carry the
 * categories, values and flag but not Sum or ElectricWireInfo.
 */
using System;
using System.Collections.Generic;

namespace ValleLia.Tools
{
	/// <summary>
	/// Three length values hung off a zone; Clear and ClearData drop the whole object by setting it
	/// to null rather than zeroing the fields.
	/// </summary>
	public class AggregateZoneElectricWireInfo
	{
		public double LengthOfPlane;

		public double LengthOfHeight;

		public double LengthOfExtra;
	}
	public class AggregateZone
	{
		/// <summary>
		/// Order of categories; SetCategory does not check for duplicates, so a name can appear
		/// more than once.
		/// </summary>
		private List<string> categoryNameList;

		/// <summary>
		/// Each key appears once, because Dictionary.Add throws on a duplicate key.
		/// </summary>
		private Dictionary<string, string> zoneValueList;

		public double Sum;

		public bool AggregateZoneT16;

		public AggregateZoneElectricWireInfo ElectricWireInfo;

		public List<string> CategoryNameList
		{
			get
			{
				return this.categoryNameList;
			}
		}

		public Dictionary<string, string> ZoneValueList
		{
			get
			{
				return this.zoneValueList;
			}
		}

		/// <summary>
		/// Counts category names, which can exceed ZoneValueList.Count when SetCategory added names
		/// without values.
		/// </summary>
		public int Count
		{
			get
			{
				int count = this.categoryNameList.Count;
				GC.KeepAlive(this);
				return count;
			}
		}

		public string this[string name]
		{
			get
			{
				if (!this.zoneValueList.ContainsKey(name))
				{
					GC.KeepAlive(this);
					return null;
				}
				string text = this.zoneValueList[name];
				GC.KeepAlive(this);
				return text;
			}
		}

		public string this[int index]
		{
			get
			{
				if (index >= 0 && index < this.categoryNameList.Count)
				{
					string text = this.categoryNameList[index];
					GC.KeepAlive(this);
					return text;
				}
				GC.KeepAlive(this);
				return null;
			}
		}

		public AggregateZone()
		{
			this.categoryNameList = new List<string>();
			this.zoneValueList = new Dictionary<string, string>();
			this.Sum = 0.0;
			this.ElectricWireInfo = null;
		}

		public void Copy(AggregateZone sourceZone)
		{
			this.categoryNameList.Clear();
			this.zoneValueList.Clear();
			foreach (string item in sourceZone.categoryNameList)
			{
				this.categoryNameList.Add(item);
			}
			foreach (string text in sourceZone.zoneValueList.Keys)
			{
				// The key comes from the source's own map, so this lookup never takes the
				// null-on-miss branch.
				string zoneValue = sourceZone[text];
				this.zoneValueList.Add(text, zoneValue);
			}
			this.AggregateZoneT16 = sourceZone.AggregateZoneT16;
		}

		/// <summary>
		/// The new zone keeps the constructor's Sum of 0 and null wire info, because Copy does not
		/// transfer them.
		/// </summary>
		public virtual AggregateZone Clone()
		{
			AggregateZone aggregateZone = new AggregateZone();
			aggregateZone.Copy(this);
			return aggregateZone;
		}

		public void SetCategory(string categoryName)
		{
			this.categoryNameList.Add(categoryName);
			GC.KeepAlive(this);
		}

		/// <summary>
		/// The list check keeps the name from being listed twice, but a second call with the same
		/// name throws ArgumentException from Dictionary.Add.
		/// </summary>
		public void SetZoneValue(string categoryName, string zoneValue)
		{
			if (!this.categoryNameList.Contains(categoryName))
			{
				this.categoryNameList.Add(categoryName);
			}
			this.zoneValueList.Add(categoryName, zoneValue);
			GC.KeepAlive(this);
		}

		/// <summary>
		/// Resets everything except AggregateZoneT16, which keeps its value.
		/// </summary>
		public void Clear()
		{
			this.categoryNameList.Clear();
			this.zoneValueList.Clear();
			this.Sum = 0.0;
			this.ElectricWireInfo = null;
		}

		/// <summary>
		/// Keeps categories and values and resets only the computed data; it is virtual, so derived
		/// zones can clear more.
		/// </summary>
		public virtual void ClearData()
		{
			this.Sum = 0.0;
			this.ElectricWireInfo = null;
		}
	}
}
