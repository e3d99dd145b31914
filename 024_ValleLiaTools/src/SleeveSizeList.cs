/*
 * Stores a named table that maps a pair of sizes to a sleeve size, and computes a sleeve size from
 * it with a formula fallback. Add keeps the rows ordered by Size and then Size2, and replaces the
 * sleeve size of a pair that already exists. Load keeps rows in stored order without re-sorting.
 * GetSleeveSize walks the rows front to back, so it expects the order Add produces. Load and Save
 * share one key layout under the given prefix.
 */
using System;
using System.Collections.Generic;
using ValleLia.Math;

namespace ValleLia.Tools
{
	public class SleeveSizeList
	{
		/// <summary>
		/// One table row: Size and Size2 are the lookup keys and SleevSize is the result.
		/// </summary>
		public class Item
		{
			public double Size;

			public double Size2;

			public double SleevSize;
		}

		private List<Item> items;

		public string Name;

		public string Remarks;

		/// <summary>
		/// Added to the input size in GetSleeveSize when no row matches.
		/// </summary>
		public double OffsetSize;

		public List<Item> Items => items;

		public SleeveSizeList()
		{
			items = new List<Item>();
		}

		/// <summary>
		/// Clears the items first, then reads each row's Size, Size2 and SleevSize under the prefix
		/// plus ".Item" and the index, for indexes from 0 up to ItemCount. A zero or negative count
		/// leaves the list empty.
		/// </summary>
		public void Load(SettingsProvider settingsProvider, string key)
		{
			string value = null;
			string lpszValue = null;
			items.Clear();
			value = "";
			string key2 = key + ".Name";
			settingsProvider.GetValue(key2, ref value);
			Name = value;
			lpszValue = "";
			string key3 = key + ".Remarks";
			settingsProvider.GetValue(key3, ref lpszValue);
			Remarks = lpszValue;
			double lpValue = 0.0;
			string key4 = key + ".OffsetSize";
			settingsProvider.GetValue(key4, ref lpValue);
			OffsetSize = lpValue;
			int lpValue2 = 0;
			string key5 = key + ".ItemCount";
			settingsProvider.GetValue(key5, ref lpValue2);
			int i = 0;
			if (i < lpValue2)
			{
				do
				{
					int itemIndex = i;
					string text = key + ".Item" + itemIndex;
					Item item = new Item();
					double lpValue3 = 0.0;
					string key6 = text + ".Size";
					settingsProvider.GetValue(key6, ref lpValue3);
					item.Size = lpValue3;
					double lpValue4 = 0.0;
					string key7 = text + ".Size2";
					settingsProvider.GetValue(key7, ref lpValue4);
					item.Size2 = lpValue4;
					double lpValue5 = 0.0;
					string key8 = text + ".SleevSize";
					settingsProvider.GetValue(key8, ref lpValue5);
					item.SleevSize = lpValue5;
					items.Add(item);
					i++;
				}
				while (i < lpValue2);
			}
			GC.KeepAlive(this);
		}

		public void Save(SettingsProvider settingsProvider, string key)
		{
			string lpszName = Name;
			string key2 = key + ".Name";
			settingsProvider.SetValue(key2, lpszName);
			string lpszName2 = Remarks;
			string key3 = key + ".Remarks";
			settingsProvider.SetValue(key3, lpszName2);
			double lpValue = OffsetSize;
			string key4 = key + ".OffsetSize";
			settingsProvider.SetValue(key4, lpValue);
			int lpValue2 = items.Count;
			string key5 = key + ".ItemCount";
			settingsProvider.SetValue(key5, lpValue2);
			int i = 0;
			if (i < items.Count)
			{
				do
				{
					int itemIndex = i;
					string text = key + ".Item" + itemIndex;
					double size = items[i].Size;
					string key6 = text + ".Size";
					settingsProvider.SetValue(key6, size);
					double size2 = items[i].Size2;
					string key7 = text + ".Size2";
					settingsProvider.SetValue(key7, size2);
					double sleevSize = items[i].SleevSize;
					string key8 = text + ".SleevSize";
					settingsProvider.SetValue(key8, sleevSize);
					i++;
				}
				while (i < items.Count);
			}
			GC.KeepAlive(this);
		}

		/// <summary>
		/// Inserts before the first row that is larger in Size, or equal in Size and larger in
		/// Size2; an equal pair only has its SleevSize updated. With rows (10,5), (10,8), (20,5),
		/// Add(10,6,x) lands at index 1, and Add(10,8,y) changes the second row's sleeve size.
		/// </summary>
		public void Add(double size, double size2, double sleevSize)
		{
			Item item = new Item();
			item.Size = size;
			item.Size2 = size2;
			item.SleevSize = sleevSize;
			int index = 0;
			if (index < items.Count)
			{
				while (true)
				{
					if (items[index].Size > item.Size || (items[index].Size == item.Size && items[index].Size2 > item.Size2))
					{
						items.Insert(index, item);
						break;
					}
					if (items[index].Size == item.Size && items[index].Size2 == item.Size2)
					{
						items[index].SleevSize = item.SleevSize;
						break;
					}
					index++;
					if (index >= items.Count)
					{
						items.Add(item);
						break;
					}
				}
				GC.KeepAlive(this);
			}
			else
			{
				items.Add(item);
				GC.KeepAlive(this);
			}
		}

		public void Clear()
		{
			items.Clear();
			GC.KeepAlive(this);
		}

		/// <summary>
		/// Finds the first row whose Size is at least size1, then scans only the rows sharing that
		/// Size for one whose Size2 is at least size2, and returns its SleevSize. With rows
		/// (100,50,150), (100,80,180), (150,50,200), asking for 90 and 60 gives 180. Asking for 90
		/// and 90 reaches the 150 row, breaks out and falls back to the formula.
		/// </summary>
		public double GetSleeveSize(double size1, double size2, double outSize, double pitch)
		{
			double chosenSize = 0.0;
			foreach (Item item in items)
			{
				if (chosenSize == 0.0)
				{
					double size3 = item.Size;
					if (size3 >= size1)
					{
						chosenSize = size3;
						if (item.Size2 >= size2)
						{
							GC.KeepAlive(this);
							return item.SleevSize;
						}
					}
				}
				else
				{
					if (chosenSize != item.Size)
					{
						// A row with a different Size ends the group, so larger Size groups are
						// never tried.
						break;
					}
					if (item.Size2 >= size2)
					{
						GC.KeepAlive(this);
						return item.SleevSize;
					}
				}
			}
			double sleeveSize;
			// A nonzero outSize is used instead of both sizes; otherwise OffsetSize is added to
			// the larger of size1 and size2.
			if (outSize != 0.0)
			{
				sleeveSize = OffsetSize + outSize;
			}
			else
			{
				double offsetSize = OffsetSize;
				sleeveSize = offsetSize + size1;
				double bySize2 = offsetSize + size2;
				if (sleeveSize < bySize2)
				{
					sleeveSize = bySize2;
				}
			}
			// Rounds up to a multiple of pitch. For a result of 110 with pitch 25, if Calc.Round
			// gives 4, then 100 is below 110 and one pitch is added, giving 125. A zero pitch
			// skips rounding.
			if (pitch != 0.0)
			{
				double rounded = Calc.Round(sleeveSize / pitch, 0) * pitch;
				if (rounded < sleeveSize)
				{
					rounded += pitch;
				}
				GC.KeepAlive(this);
				sleeveSize = rounded;
			}
			return sleeveSize;
		}

		public override string ToString()
		{
			return Name;
		}

		/// <summary>
		/// Same round-up-to-pitch step as the end of GetSleeveSize.
		/// </summary>
		private double Round(double sleevSize, double pitch)
		{
			double rounded = Calc.Round(sleevSize / pitch, 0) * pitch;
			if (rounded < sleevSize)
			{
				rounded += pitch;
			}
			GC.KeepAlive(this);
			return rounded;
		}
	}
}
