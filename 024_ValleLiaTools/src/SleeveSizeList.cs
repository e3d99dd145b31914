using System;
using System.Collections.Generic;
using ValleLia.Math;

namespace ValleLia.Tools
{
	/// <summary>
	/// A named sleeve size table. Items are kept sorted by Size and then by Size2, and each pair
	/// appears only once.
	/// </summary>
	public class SleeveSizeList
	{
		public class Item
		{
			public double Size;

			public double Size2;

			public double SleevSize;
		}

		private List<Item> items;

		public string Name;

		public string Remarks;

		public double OffsetSize;

		public List<Item> Items => items;

		public SleeveSizeList()
		{
			items = new List<Item>();
		}

		/// <summary>
		/// Existing items are always discarded. The number of items read comes from ItemCount, so a
		/// missing or zero count leaves the list empty. Item keys take the form key.ItemN.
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
					int num = i;
					string text = key + ".Item" + num;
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

		/// <summary>
		/// Writes ItemCount first, then the items as key.Item0 onward, which is the layout that
		/// Load reads back.
		/// </summary>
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
					int num = i;
					string text = key + ".Item" + num;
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
		/// Inserts the new item in sorted position. If an item with the same Size and Size2 already
		/// exists, only its SleevSize is overwritten, so the list never holds two entries for the
		/// same pair.
		/// </summary>
		public void Add(double size, double size2, double sleevSize)
		{
			Item item = new Item();
			item.Size = size;
			item.Size2 = size2;
			item.SleevSize = sleevSize;
			int num = 0;
			if (num < items.Count)
			{
				while (true)
				{
					if (items[num].Size > item.Size || (items[num].Size == item.Size && items[num].Size2 > item.Size2))
					{
						items.Insert(num, item);
						break;
					}
					if (items[num].Size == item.Size && items[num].Size2 == item.Size2)
					{
						items[num].SleevSize = item.SleevSize;
						break;
					}
					num++;
					if (num >= items.Count)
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
		/// First looks for a table entry: the lowest Size that is at least size1, then within that
		/// same Size group the first Size2 that is at least size2.
		/// </summary>
		public double GetSleeveSize(double size1, double size2, double outSize, double pitch)
		{
			double num = 0.0;
			foreach (Item item in items)
			{
				if (num == 0.0)
				{
					double size3 = item.Size;
					if (size3 >= size1)
					{
						num = size3;
						if (item.Size2 >= size2)
						{
							GC.KeepAlive(this);
							return item.SleevSize;
						}
					}
				}
				else
				{
					// Once the Size group has been chosen, entries with the next Size are not
					// checked. If no Size2 in the group is large enough, the method falls through
					// to the computed size.
					if (num != item.Size)
					{
						break;
					}
					if (item.Size2 >= size2)
					{
						GC.KeepAlive(this);
						return item.SleevSize;
					}
				}
			}
			double num2;
			// When no entry fits, the sleeve size is computed. If outSize is nonzero, the result
			// is OffsetSize + outSize. Otherwise it is OffsetSize plus the larger of size1 and
			// size2.
			if (outSize != 0.0)
			{
				num2 = OffsetSize + outSize;
			}
			else
			{
				double num3 = OffsetSize;
				num2 = num3 + size1;
				double num4 = num3 + size2;
				if (num2 < num4)
				{
					num2 = num4;
				}
			}
			if (pitch != 0.0)
			{
				// Rounds up to a multiple of pitch. For example, 112 with a pitch of 25 rounds to
				// 100, which is below 112, so 25 is added to give 125. A pitch of 0 leaves the
				// value unrounded.
				double num5 = Calc.Round(num2 / pitch, 0) * pitch;
				if (num5 < num2)
				{
					num5 += pitch;
				}
				GC.KeepAlive(this);
				num2 = num5;
			}
			return num2;
		}

		public override string ToString()
		{
			return Name;
		}

		private double Round(double sleevSize, double pitch)
		{
			double num = Calc.Round(sleevSize / pitch, 0) * pitch;
			if (num < sleevSize)
			{
				num += pitch;
			}
			GC.KeepAlive(this);
			return num;
		}
	}
}
