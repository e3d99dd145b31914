/*
 * Keeps a set of entity IDs split by external ID. IDs with external ID 0 go in a flat collection,
 * and all others go in a dictionary keyed by external ID. Add and Contains route on the same zero
 * test, so a lookup must pass the external ID used when adding. Count sums both stores.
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
	public class SearchEntityIDs
	{
		UInt32Collection ids;
		UInt32CollectionDictionary externalIDs;

		public SearchEntityIDs()
		{
			this.ids = new UInt32Collection();
			externalIDs = new UInt32CollectionDictionary();
		}

		public UInt32Collection IDs
		{
			get {return this.ids;}
		}
		public UInt32CollectionDictionary ExternalIDs
		{
			get
			{
				return externalIDs;
			}
		}
		/// <summary>
		/// Walks every collection in the dictionary, so the cost grows with the number of external
		/// IDs.
		/// </summary>
		public int Count
		{
			get
			{
				int n = this.ids.Count;
				foreach (UInt32Collection ids in externalIDs.Values)
				{
					n += ids.Count;
				}
				GC.KeepAlive(this);
				return n;
			}
		}
		/// <summary>
		/// The Contains check here keeps the flat collection free of duplicates. The dictionary
		/// path relies on UInt32CollectionDictionary.Add for any such rule.
		/// </summary>
		public void Add(UInt32 externalID, UInt32 id)
		{
			if (externalID == 0)
			{
				if (!this.ids.Contains(id))
				{
					this.ids.Add(id);
				}
			}
			else
			{
				externalIDs.Add(externalID, id);
			}
			GC.KeepAlive(this);
		}
		[return: MarshalAsAttribute(UnmanagedType.U1)]
		public bool Contains(UInt32 externalID, UInt32 id)
		{
			if (externalID == 0)
			{
				if (this.ids.Contains(id))
				{
					GC.KeepAlive(this);
					return true;
				}
			}
			else
			{
				if (externalIDs.Contains(externalID, id))
				{
					GC.KeepAlive(this);
					return true;
				}
			}
			return false;
		}
		public void Clear()
		{
			this.ids.Clear();
			externalIDs.Clear();
			GC.KeepAlive(this);
		}
		/// <summary>
		/// Clears this instance first, so the result holds the other instance's IDs, not a union
		/// with the IDs already here.
		/// </summary>
		public void Copy(SearchEntityIDs searchEntityIDs)
		{
			this.Clear();
			this.ids.AddRange(searchEntityIDs.ids);
			externalIDs.AddRange(searchEntityIDs.externalIDs);
			GC.KeepAlive(this);
		}
		public SearchEntityIDs Clone()
		{
			SearchEntityIDs searchEntityIDs = new SearchEntityIDs();
			searchEntityIDs.Copy(this);
			return searchEntityIDs;
		}
	}
}
