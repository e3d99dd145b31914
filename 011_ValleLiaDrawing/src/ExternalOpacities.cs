/*
 * Keeps a list of per-ID opacity sets, where each ID owns one Opacities table. Callers add or
 * overwrite a set by ID with Add, fetch or create one with GetOpacities, and prune items by ID or
 * by the IDs that an ExternalReferenceSetting contains. Equality ignores items whose table is
 * empty, so a null collection and one holding only empty tables compare equal. Read and Write
 * store the list as a count followed by indexed entries under a caller-supplied key prefix.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using ValleLia.Tools;

namespace ValleLia.Drawing
{
	[Serializable]
	public class ExternalOpacities : IEnumerable
	{
		/// <summary>
		/// Each Item builds its own Opacities in the constructor, so Opacities is never null and is
		/// not shared with the caller's objects.
		/// </summary>
		[Serializable]
		public class Item
		{
			private Opacities opacities;

			public uint ID;

			public Item()
			{
				this.opacities = new Opacities();
			}

			public Opacities Opacities => this.opacities;
		}

		private List<ExternalOpacities.Item> items;

		public ExternalOpacities()
		{
			this.items = new List<ExternalOpacities.Item>();
		}

		/// <summary>
		/// True when there are no items or every item's table is empty, so an item that exists but
		/// holds no entries does not make the collection non-empty.
		/// </summary>
		public bool IsEmpty
		{
			get
			{
				bool result = true;
				foreach (ExternalOpacities.Item opacity in this.items)
				{
					if (!opacity.Opacities.IsEmpty)
					{
						result = false;
						break;
					}
				}
				return result;
			}
		}

		public int NotEmptyCount
		{
			get
			{
				int nonEmptyCount = 0;
				foreach (ExternalOpacities.Item opacity in this.items)
				{
					if (!opacity.Opacities.IsEmpty)
					{
						nonEmptyCount++;
					}
				}
				return nonEmptyCount;
			}
		}

		public int Count => this.items.Count;

		[System.Runtime.CompilerServices.IndexerName("Items")]
		public ExternalOpacities.Item this[int index] => this.items[index];

		public ExternalOpacities Clone()
		{
			ExternalOpacities externalOpacities = new ExternalOpacities();
			this.CopyTo(externalOpacities);
			return externalOpacities;
		}

		/// <summary>
		/// The target is cleared first, so afterwards it holds the same IDs as this collection.
		/// Going through Add copies each table into the target's own Item objects instead of
		/// sharing this collection's tables.
		/// </summary>
		public void CopyTo(ExternalOpacities opacities)
		{
			opacities.items.Clear();
			foreach (ExternalOpacities.Item opacity in this.items)
			{
				uint id = opacity.ID;
				opacities.Add(id, opacity.Opacities);
			}
		}

		/// <summary>
		/// Keeps each ID unique. A matching ID has its existing table overwritten through CopyTo,
		/// and otherwise a new item is appended. The passed Opacities object itself is never
		/// stored.
		/// </summary>
		public void Add(uint id, Opacities opacities)
		{
			using (List<ExternalOpacities.Item>.Enumerator enumerator = this.items.GetEnumerator())
			{
				while (enumerator.MoveNext())
				{
					ExternalOpacities.Item opacity = enumerator.Current;
					if (opacity.ID == id)
					{
						opacities.CopyTo(opacity.Opacities);
						return;
					}
				}
			}
			ExternalOpacities.Item opacity2 = new ExternalOpacities.Item();
			opacity2.ID = id;
			opacities.CopyTo(opacity2.Opacities);
			this.items.Add(opacity2);
		}

		public void Remove(uint id)
		{
			for (int i = 0; i < this.items.Count; i++)
			{
				if (this.items[i].ID == id)
				{
					this.items.RemoveAt(i);
					// RemoveAt shifts the next element into slot i, so stepping back makes sure it
					// is checked too. Every match is removed, for example [5, 7, 5] with id 5
					// leaves [7].
					i--;
				}
			}
		}

		/// <summary>
		/// An index outside the list is ignored without an error.
		/// </summary>
		public void RemoveAt(int index)
		{
			if (index >= 0 && index < this.items.Count)
			{
				this.items.RemoveAt(index);
			}
		}

		/// <summary>
		/// Keeps only the items whose ID settings.ContainsID reports as present, using the same
		/// step-back removal as Remove.
		/// </summary>
		public void RemoveNoSettings(ExternalReferenceSetting settings)
		{
			for (int i = 0; i < this.items.Count; i++)
			{
				if (!settings.ContainsID(this.items[i].ID))
				{
					this.items.RemoveAt(i);
					i--;
				}
			}
		}

		public void Clear()
		{
			this.items.Clear();
		}

		public bool Contains(uint id)
		{
			using (List<ExternalOpacities.Item>.Enumerator enumerator = this.items.GetEnumerator())
			{
				while (enumerator.MoveNext())
				{
					if (enumerator.Current.ID == id)
					{
						return true;
					}
				}
			}
			return false;
		}

		/// <summary>
		/// Returns null when the ID is absent. GetOpacities below instead appends an empty item, so
		/// looking up through it can raise Count.
		/// </summary>
		public Opacities FindOpacities(uint id)
		{
			foreach (ExternalOpacities.Item opacity in this.items)
			{
				if (opacity.ID == id)
				{
					return opacity.Opacities;
				}
			}
			return null;
		}

		public Opacities GetOpacities(uint id)
		{
			using (List<ExternalOpacities.Item>.Enumerator enumerator = this.items.GetEnumerator())
			{
				while (enumerator.MoveNext())
				{
					ExternalOpacities.Item opacity = enumerator.Current;
					if (opacity.ID == id)
					{
						return opacity.Opacities;
					}
				}
			}
			ExternalOpacities.Item opacity2 = new ExternalOpacities.Item();
			opacity2.ID = id;
			this.items.Add(opacity2);
			return opacity2.Opacities;
		}

		/// <summary>
		/// Only non-empty items take part. The non-empty counts must match, and then each non-empty
		/// table in the first collection must find a table with the same ID in the second that
		/// Opacities.Equals accepts.
		/// </summary>
		public static bool Equals(ExternalOpacities externalOpacities1, ExternalOpacities externalOpacities2)
		{
			if (externalOpacities1 == null)
			{
				return externalOpacities2 == null || externalOpacities2.IsEmpty;
			}
			if (externalOpacities2 == null)
			{
				return externalOpacities1.IsEmpty;
			}
			if (externalOpacities1.NotEmptyCount != externalOpacities2.NotEmptyCount)
			{
				return false;
			}
			foreach (object obj in externalOpacities1)
			{
				ExternalOpacities.Item opacity = (ExternalOpacities.Item)obj;
				if (!opacity.Opacities.IsEmpty)
				{
					Opacities opacities = externalOpacities2.FindOpacities(opacity.ID);
					if (opacities == null || !Opacities.Equals(opacity.Opacities, opacities))
					{
						return false;
					}
				}
			}
			return true;
		}

		public bool Equals(ExternalOpacities externalOpacities)
		{
			return ExternalOpacities.Equals(this, externalOpacities);
		}

		public virtual IEnumerator GetEnumerator()
		{
			return this.items.GetEnumerator();
		}

		/// <summary>
		/// The contents are replaced. With key "Ext", the count is read from "ExtCount" and item 0
		/// from "Ext0.ID", with its table under the prefix "Ext0.". Write uses the same layout.
		/// </summary>
		public void Read(DictionaryReader reader, string key)
		{
			this.items.Clear();
			int itemCount = 0;
			string arg;
			reader.ReadInt32(key + "Count", ref itemCount);
			for (int i = 0; i < itemCount; i++)
			{
				arg = key + i.ToString() + ".";
				ExternalOpacities.Item opacity = new ExternalOpacities.Item();
				reader.ReadID(arg + "ID", ref opacity.ID);
				opacity.Opacities.Read(reader, arg);
				this.items.Add(opacity);
			}
		}

		public void Write(DictionaryWriter writer, string key)
		{
			writer.WriteInt32(key + "Count", this.items.Count);
			for (int i = 0; i < this.items.Count; i++)
			{
				string arg = key + i.ToString() + ".";
				ExternalOpacities.Item opacity = this.items[i];
				uint iD = opacity.ID;
				writer.WriteID(arg + "ID", iD);
				opacity.Opacities.Write(writer, arg);
			}
		}
	}
}
