/*
 * Keeps a three-level string-keyed table whose leaves are string pairs, plus a separate map from a
 * selection name to a string triple. Callers walk the table level by level: GetKeys1 lists the
 * first keys, GetKeys2 and GetKeys3 list the keys under a chosen path, and GetValue reads a leaf.
 * SetValue is the only writer of the table.
 */
using System;
using System.Collections.Generic;

namespace ValleLia.Drawing
{
	public class SupportSelectionClassList
	{
		private Dictionary<string, Dictionary<string, Dictionary<string, Tuple<string, string>>>> supportClassList;
		private Dictionary<string, Tuple<string, string, string>> comboBoxKeyOfTableNames;

		public SupportSelectionClassList()
		{
			supportClassList = new Dictionary<string, Dictionary<string, Dictionary<string, Tuple<string, string>>>>();
			comboBoxKeyOfTableNames = new Dictionary<string, Tuple<string, string, string>>();
		}

		public List<string> GetKeys1()
		{
			List<string> result = new List<string>(supportClassList.Keys);
			GC.KeepAlive(this);
			return result;
		}

		/// <summary>
		/// Returns a new list, so callers can change it without touching the table; an unknown key
		/// gives an empty list rather than null.
		/// </summary>
		public List<string> GetKeys2(string key1)
		{
			if (!supportClassList.ContainsKey(key1))
			{
				GC.KeepAlive(this);
				return new List<string>();
			}

			List<string> result = new List<string>(supportClassList[key1].Keys);
			GC.KeepAlive(this);
			return result;
		}

		public List<string> GetKeys3(string key1, string key2)
		{
			if (!supportClassList.ContainsKey(key1))
			{
				GC.KeepAlive(this);
				return new List<string>();
			}

			var interKey = supportClassList[key1];
			if (!interKey.ContainsKey(key2))
			{
				GC.KeepAlive(this);
				return new List<string>();
			}

			List<string> result = new List<string>(interKey[key2].Keys);
			GC.KeepAlive(this);
			return result;
		}

		/// <summary>
		/// Returns null as soon as any level is missing, which looks the same as a stored null
		/// pair.
		/// </summary>
		public Tuple<string, string> GetValue(string key1, string key2, string key3)
		{
			if (!supportClassList.ContainsKey(key1))
			{
				GC.KeepAlive(this);
				return null;
			}

			var interKey = supportClassList[key1];
			if (!interKey.ContainsKey(key2))
			{
				GC.KeepAlive(this);
				return null;
			}

			var leafKey = interKey[key2];
			if (!leafKey.ContainsKey(key3))
			{
				GC.KeepAlive(this);
				return null;
			}

			var result = leafKey[key3];
			GC.KeepAlive(this);
			return result;
		}

		/// <summary>
		/// Builds missing levels on the way down: on an empty table, SetValue("a","b","c",p)
		/// creates both inner dictionaries, and a second call with the same keys overwrites p.
		/// </summary>
		public void SetValue(string key1, string key2, string key3, Tuple<string, string> value)
		{
			if (!supportClassList.ContainsKey(key1))
			{
				supportClassList[key1] = new Dictionary<string, Dictionary<string, Tuple<string, string>>>();
			}

			var interKey = supportClassList[key1];
			if (!interKey.ContainsKey(key2))
			{
				interKey[key2] = new Dictionary<string, Tuple<string, string>>();
			}

			interKey[key2][key3] = value;
			GC.KeepAlive(this);
		}

		public Tuple<string, string, string> GetComboBoxKey(string supportSelectionName)
		{
			if (!comboBoxKeyOfTableNames.ContainsKey(supportSelectionName))
			{
				GC.KeepAlive(this);
				return null;
			}
			var result = comboBoxKeyOfTableNames[supportSelectionName];
			GC.KeepAlive(this);
			return result;
		}

		/// <summary>
		/// The indexer assignment replaces an existing entry instead of throwing on a duplicate
		/// name.
		/// </summary>
		public void SetComboBoxKey(string supportSelectionName, Tuple<string, string, string> key)
		{
			comboBoxKeyOfTableNames[supportSelectionName] = key;
			GC.KeepAlive(this);
		}
	}
}
