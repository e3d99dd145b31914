/*
 * Holds an ordered list of AggregateZone objects and applies bulk resets across it. Enumeration
 * hands out the list's own enumerator, so adding zones during a foreach throws. SumClear sets each
 * zone's fields directly, while ClearData calls each zone's virtual ClearData so derived zones can
 * reset more.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace ValleLia.Tools
{
	public class AggregateZones : IEnumerable
	{
		private List<AggregateZone> zoneList;

		public List<AggregateZone> ZoneList
		{
			get
			{
				return this.zoneList;
			}
		}

		public int Count
		{
			get
			{
				int count = this.zoneList.Count;
				GC.KeepAlive(this);
				return count;
			}
		}

		public AggregateZones()
		{
			this.zoneList = new List<AggregateZone>();
		}

		public virtual IEnumerator GetEnumerator()
		{
			IEnumerator enumerator = this.zoneList.GetEnumerator();
			GC.KeepAlive(this);
			return enumerator;
		}

		public void Add(AggregateZone zone)
		{
			this.zoneList.Add(zone);
			GC.KeepAlive(this);
		}

		public void Clear()
		{
			this.zoneList.Clear();
			GC.KeepAlive(this);
		}

		public void SumClear()
		{
			foreach (AggregateZone aggregateZone in this.zoneList)
			{
				aggregateZone.Sum = 0.0;
				aggregateZone.ElectricWireInfo = null;
			}
			GC.KeepAlive(this);
		}

		public void ClearData()
		{
			foreach (AggregateZone aggregateZone in this.zoneList)
			{
				aggregateZone.ClearData();
			}
			GC.KeepAlive(this);
		}
	}
}
