/*
 * Maps entity IDs to opacity percentages and stores only the entries below 100. An ID with no
 * entry reads as 100, so an empty table means that no entity has a reduced opacity.
 */
using System;
using System.Collections.Generic;
using ValleLia.Tools;

namespace ValleLia.Drawing
{
	[Serializable]
	public partial class Opacities
	{
		private Dictionary<uint, short> dictionary;

		public Opacities()
		{
			this.dictionary = new Dictionary<uint, short>();
		}

		/// <summary>
		/// For example, setting 150 removes the entry and a later get returns 100, while setting -5
		/// stores 0.
		/// </summary>
		public short this[uint id]
		{
			get
			{
				short opacity;
				if (!this.dictionary.TryGetValue(id, out opacity))
				{
					return 100;
				}
				return opacity;
			}
			set
			{
				if (value < 100)
				{
					if (value < 0)
					{
						value = 0;
					}
					this.dictionary[id] = value;
				}
				else
				{
					this.dictionary.Remove(id);
				}
			}
		}

		public bool IsEmpty => this.dictionary.Count == 0;

		public int Count => this.dictionary.Count;

		public Dictionary<uint, short>.KeyCollection IDs => this.dictionary.Keys;

		public Opacities Clone()
		{
			Opacities opacities = new Opacities();
			this.CopyTo(opacities);
			return opacities;
		}

		public void Clear()
		{
			this.dictionary.Clear();
		}

		public void Remove(uint id)
		{
			this.dictionary.Remove(id);
		}

		public bool Contains(uint id)
		{
			return this.dictionary.ContainsKey(id);
		}

		public bool Equals(Opacities opacity)
		{
			return Opacities.Equals(this, opacity);
		}

		/// <summary>
		/// The table is cleared and then each entry is read from key+i+".ID" and key+i+".Opacity".
		/// The values are stored directly without passing through the indexer's clamping.
		/// </summary>
		public void Read(DictionaryReader reader, string key)
		{
			this.dictionary.Clear();
			int count = 0;
			string arg;
			reader.ReadInt32(key + "Count", ref count);
			for (int i = 0; i < count; i++)
			{
				arg = key + i.ToString() + ".";
				uint entityId = 0U;
				short storedOpacity = 0;
				reader.ReadID(arg + "ID", ref entityId);
				reader.ReadInt16(arg + "Opacity", ref storedOpacity);
				this.dictionary[entityId] = storedOpacity;
			}
		}
	}
}
