/*
 * Records which size-table index belongs to each name and target pair, keeping them in one
 * dictionary under keys of the form "name|target". Load and Save persist the map under a prefix.
 * GetIndex and SetIndex read and write single entries, and ChenageIndex and DecrementIndex rewrite
 * stored index values in bulk.
 */
using System;
using System.Collections.Generic;

namespace ValleLia.Tools
{
	public class SleeveSizeListAllocation
	{
		private Dictionary<string, int> dictionary;

		public SleeveSizeListAllocation()
		{
			dictionary = new Dictionary<string, int>();
		}

		/// <summary>
		/// Clears the map before reading; if two stored items carry the same key, the later one
		/// wins.
		/// </summary>
		public void Load(SettingsProvider settingsProvider, string key)
		{
			dictionary.Clear();
			int value = 0;
			string key2 = key + ".ItemCount";
			settingsProvider.GetValue(key2, ref value);
			int i = 0;
			if (i < value)
			{
				do
				{
					int itemIndex = i;
					string text = key + ".Item" + itemIndex;
					string value2 = "";
					string key3 = text + ".Key";
					settingsProvider.GetValue(key3, ref value2);
					string key4 = value2;
					int value3 = 0;
					string key5 = text + ".Index";
					settingsProvider.GetValue(key5, ref value3);
					dictionary[key4] = value3;
					i++;
				}
				while (i < value);
			}
			GC.KeepAlive(this);
		}

		/// <summary>Load と同じキーで書き込む</summary>
		public void Save(SettingsProvider settingsProvider, string key)
		{
			settingsProvider.SetValue(key + ".ItemCount", dictionary.Count);
			int i = 0;
			foreach (KeyValuePair<string, int> pair in dictionary)
			{
				// Items are numbered from 0 in dictionary enumeration order, so the numbering
				// after a save can differ from the numbering that was loaded.
				string text = key + ".Item" + i;
				settingsProvider.SetValue(text + ".Key", pair.Key);
				settingsProvider.SetValue(text + ".Index", pair.Value);
				i++;
			}
			GC.KeepAlive(this);
		}

		/// <summary>
		/// Returns -1 when the pair has no entry.
		/// </summary>
		public int GetIndex(string name, SleeveSizeListTarget target)
		{
			string key = name + "|" + target;
			if (dictionary.ContainsKey(key))
			{
				int result = dictionary[key];
				GC.KeepAlive(this);
				return result;
			}
			GC.KeepAlive(this);
			return -1;
		}

		public void SetIndex(string name, SleeveSizeListTarget target, int index)
		{
			string key = name + "|" + target;
			dictionary[key] = index;
			GC.KeepAlive(this);
		}

		/// <summary>
		/// Replaces each stored index that appears as a key in chenageIndexDic with its mapped
		/// value; unmapped indices stay as they are. The keys are copied to a list first, so the
		/// loop doesn't enumerate the dictionary while writing to it.
		/// </summary>
		public void ChenageIndex(Dictionary<int, int> chenageIndexDic)
		{
			if (chenageIndexDic != null && chenageIndexDic.Count != 0)
			{
				foreach (string item in new List<string>(dictionary.Keys))
				{
					int oldIndex = dictionary[item];
					if (chenageIndexDic.ContainsKey(oldIndex))
					{
						dictionary[item] = chenageIndexDic[oldIndex];
					}
				}
				GC.KeepAlive(this);
			}
			else
			{
				GC.KeepAlive(this);
			}
		}

		public void Clear()
		{
			dictionary.Clear();
			GC.KeepAlive(this);
		}

		public bool ContainsIndex(int index)
		{
			bool result = dictionary.ContainsValue(index);
			GC.KeepAlive(this);
			return result;
		}

		/// <summary>Whether one of the names (of any target) is given the table of that index.</summary>
		public bool ContainsIndex(List<string> names, int index)
		{
			foreach (KeyValuePair<string, int> pair in dictionary)
			{
				// Splitting at the last bar recovers a name that itself contains '|', as long as
				// the target text has none.
				int bar = pair.Key.LastIndexOf('|');
				if (pair.Value == index && bar >= 0 && names.Contains(pair.Key.Substring(0, bar)))
				{
					GC.KeepAlive(this);
					return true;
				}
			}
			GC.KeepAlive(this);
			return false;
		}

		/// <summary>
		/// Lowers every index at or above index by one, including index itself. For
		/// DecrementIndex(2), stored values 1, 2, 3 become 1, 1, 2.
		/// </summary>
		public void DecrementIndex(int index)
		{
			foreach (string item in new List<string>(dictionary.Keys))
			{
				if (dictionary[item] >= index)
				{
					int value = dictionary[item] - 1;
					dictionary[item] = value;
				}
			}
			GC.KeepAlive(this);
		}
	}
}
