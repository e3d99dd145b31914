/*
 * Keeps an ordered list of float rectangles for each uint object ID, and stores the whole set in a
 * SettingsProvider under a key prefix. Add creates an ID's list on first use. Lookups by ID and
 * index return false, null or RectangleF.Empty instead of throwing when either is missing. Load
 * replaces all content with what Save wrote, so Save followed by Load brings back every ID that
 * has at least one rectangle.
 */
using System;
using System.Collections.Generic;
using ValleLia.Math;
using System.Drawing;

namespace ValleLia.Tools
{
	public class RangeCollection
	{
		// Key:ObjectID, Value1:RectangleList
		private Dictionary<uint, List<RectangleF>> ranges;




		public RangeCollection()
		{
			ranges = new Dictionary<uint, List<RectangleF>>();
		}

		/// <summary>
		/// True only when the ID exists and index lies in 0..Count-1, the same check that GetRange
		/// and Remove use.
		/// </summary>
		public bool Contains(uint id, int index)
		{
			if(!ranges.ContainsKey(id))
			{
				GC.KeepAlive(this);
				return false;
			}
			if(index < 0 || index >= ranges[id].Count)
			{
				GC.KeepAlive(this);
				return false;
			}

			return true;
		}
		public bool Contains(uint id)
		{
			bool result = ranges.ContainsKey(id);

			GC.KeepAlive(this);
			return result;
		}

		public RectangleF[] GetRanges(uint id)
		{
			if(!ranges.ContainsKey(id))
			{
				GC.KeepAlive(this);
				return null;
			}

			RectangleF[] result = ranges[id].ToArray();

			GC.KeepAlive(this);
			return result;
		}
		/// <summary>
		/// A missing ID or index returns RectangleF.Empty, which looks the same as a stored empty
		/// rectangle; use Contains(id, index) to tell them apart.
		/// </summary>
		public RectangleF GetRange(uint id, int index)
		{
			if(!ranges.ContainsKey(id))
			{
				GC.KeepAlive(this);
				return RectangleF.Empty;
			}
			if(index < 0 || index >= ranges[id].Count)
			{
				GC.KeepAlive(this);
				return RectangleF.Empty;
			}

			var result = ranges[id][index];

			GC.KeepAlive(this);
			return result;
		}

		public uint[] GetIDs()
		{
			uint[] result = new uint[ranges.Count];
			int resultIndex = 0;

			foreach(uint key in ranges.Keys)
			{
				result[resultIndex] = key;
				resultIndex++;
			}

			GC.KeepAlive(this);
			return result;
		}

		public void Add(uint id, RectangleF range)
		{
			if(!ranges.ContainsKey(id))
			{
				ranges[id] = new List<RectangleF>();
			}
			ranges[id].Add(range);

			GC.KeepAlive(this);
		}

		/// <summary>
		/// Removing the last rectangle leaves an empty list, so Contains(id) stays true until
		/// Clear(id) drops the key.
		/// </summary>
		public void Remove(uint id, int index)
		{
			if(!ranges.ContainsKey(id))
			{
				GC.KeepAlive(this);
				return;
			}
			if(index < 0 || index >= ranges[id].Count)
			{
				GC.KeepAlive(this);
				return;
			}

			ranges[id].RemoveAt(index);

			GC.KeepAlive(this);
		}

		public void Clear(uint id)
		{
			ranges.Remove(id);

			GC.KeepAlive(this);
		}

		public void Clear()
		{
			ranges.Clear();

			GC.KeepAlive(this);
		}

		public void Load(SettingsProvider settingsProvider, string key)
		{
			float[] rectangeValues = null;

			// Existing content is cleared before anything is read, so a key with no stored Count
			// yields an empty collection.
			ranges.Clear();
			GC.KeepAlive(this);

			int count = 0;
			settingsProvider.GetValue(key + ".Count", ref count);

			for(int i = 0; i < count; i++)
			{
				string itemKey = key + "." + i;

				string idKey = itemKey + ".ID";
				uint id = 0;
				settingsProvider.GetValue(idKey, ref id);

				string rectanglesKey = itemKey + ".Range";
				rectangeValues = null;
				settingsProvider.GetValue(rectanglesKey, ref rectangeValues);

				if(rectangeValues == null) continue;

				// Values are read in groups of four as x, y, width, height, and index points at
				// the third value of each group. With 8 values the loop runs at index 2 and 6.
				// With 7 values the second group is incomplete and is skipped.
				for(int index = 2; index + 1 < rectangeValues.Length; index += 4)
				{
					var range = new RectangleF(rectangeValues[index - 2], rectangeValues[index - 1], rectangeValues[index - 0], rectangeValues[index + 1]);
					this.Add(id, range);
				}
			}

			GC.KeepAlive(this);
		}

		/// <summary>
		/// Writes what Load reads: key.Count, and for each id key.i.ID and key.i.Range (x, y, width,
		/// height of each rectangle in a row). Ids without rectangles are left out.
		/// </summary>
		public void Save(SettingsProvider settingsProvider, string key)
		{
			// Old entries under the prefix are removed first, so item keys beyond the new Count
			// left by a larger earlier save do not remain.
			settingsProvider.RemoveStartsWith(key + ".");
			int count = 0;
			foreach(KeyValuePair<uint, List<RectangleF>> pair in ranges)
			{
				if(pair.Value.Count == 0) continue;
				float[] rectangeValues = new float[pair.Value.Count * 4];
				for(int index = 0; index < pair.Value.Count; index++)
				{
					RectangleF range = pair.Value[index];
					rectangeValues[index * 4] = range.X;
					rectangeValues[index * 4 + 1] = range.Y;
					rectangeValues[index * 4 + 2] = range.Width;
					rectangeValues[index * 4 + 3] = range.Height;
				}
				string itemKey = key + "." + count;
				settingsProvider.SetValue(itemKey + ".ID", pair.Key);
				settingsProvider.SetValue(itemKey + ".Range", rectangeValues);
				count++;
			}
			settingsProvider.SetValue(key + ".Count", count);

			GC.KeepAlive(this);
		}
	}
}
