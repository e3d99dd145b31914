/*
 * Keeps a set of named float patterns keyed by a short ID, and hands out IDs for new entries from
 * a running counter, newID. The constructor, Add and Copy store their own copies of the arrays, so
 * later changes to a caller's array do not reach the set. The set persists in three ways: as
 * key/value pairs through SettingsProvider, through DictionaryReader and DictionaryWriter using
 * the same key layout, and as an XML file. The stream Read and Write pass through a
 * SettingsProvider with an empty key prefix. The Find overloads return 0 when nothing matches.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Xml;
using ValleLia.Math;

namespace ValleLia.Tools
{
	/// <summary>
	/// 拡張パターン予約クラス
	/// </summary>
	[Serializable]
	public class CustomPatterns
	{
		/// <summary>
		/// 拡張パターンを格納したクラス
		/// </summary>
		[Serializable]
		public class Item : Patterns.Item
		{
			/// <summary>
			/// Every insertion into the dictionary uses this value as the key, so the key and the
			/// item's ID agree.
			/// </summary>
			public short ID;
		}

		Dictionary<short, CustomPatterns.Item> dictionary;
		/// <summary>
		/// Next candidate ID for Add. It is 0 after construction or Clear, and it is saved and
		/// restored with the set, so Add after a load continues from the stored counter.
		/// </summary>
		short newID;

		/// <summary>
		/// コンストラクタ
		/// </summary>
		public CustomPatterns(List<CustomPatterns.Item> patternList)
		{
			// If the list holds duplicate IDs, the later item replaces the earlier one; newID
			// stays 0 here, so the first Add restarts at 100.
			dictionary = new Dictionary<short, CustomPatterns.Item>();
			foreach (CustomPatterns.Item l in patternList) {
				CustomPatterns.Item l0 = new CustomPatterns.Item();
				l0.ID = l.ID;
				l0.Name = l.Name;
				if (l.Pattern != null)
					l0.Pattern = (float[])l.Pattern.Clone();
				this.dictionary[l0.ID] = l0;
			}
			GC.KeepAlive(this);
		}

		/// <summary>
		/// コンストラクタ
		/// </summary>
		public CustomPatterns()
		{
			this.dictionary = new Dictionary<short, CustomPatterns.Item>();
		}

		/// <summary>
		/// キー
		/// </summary>
		public Dictionary<short, CustomPatterns.Item>.KeyCollection Keys
		{
			// The key collection is a live view of the dictionary, so later Add or Remove calls
			// show up in it.
			get {
				Dictionary<short, CustomPatterns.Item>.KeyCollection dictionary = this.dictionary.Keys;
				GC.KeepAlive(this);
				return dictionary;
			}
		}

		/// <summary>
		/// 格納情報
		/// </summary>
		public Dictionary<short, CustomPatterns.Item>.ValueCollection Values
		{
			get {
				Dictionary<short, CustomPatterns.Item>.ValueCollection dictionary = this.dictionary.Values;
				GC.KeepAlive(this);
				return dictionary;
			}
		}

		/// <summary>
		/// 辞書
		/// </summary>
		public Dictionary<short, CustomPatterns.Item> Dictionary
		{
			// Exposes the inner dictionary itself; entries added through it do not move newID, and
			// Add skips their IDs only because it probes for taken keys.
			get {
				return this.dictionary;
			}
		}

		/// <summary>
		/// 数
		/// </summary>
		public int Count
		{
			get {
				int cont = this.dictionary.Count;
				GC.KeepAlive(this);
				return cont;
			}
		}

		/// <summary>
		/// インデックサ
		/// </summary>
		/// <summary>インデクサと同じ</summary>
		public CustomPatterns.Item get_Item(short id) { return this[id]; }

		/// <summary>
		/// IndexerName makes the indexer appear as a property named Pattern to other .NET
		/// languages; a missing ID yields null rather than an exception.
		/// </summary>
		[System.Runtime.CompilerServices.IndexerName("Pattern")]
		public CustomPatterns.Item this[short id] {
			get {
				CustomPatterns.Item l = null;
				if (this.dictionary.TryGetValue(id, out l)) {
					GC.KeepAlive(this);
					return l;
				} else
					return null;
			}
		}

		/// <summary>
		/// 拡張パターン判断
		/// </summary>
		[return: MarshalAs(UnmanagedType.U1)]
		public static bool IsCustomPattern(short id)
		{
			// The custom range is 100 through 9999 inclusive: 99 gives false, 100 and 9999 give
			// true, 10000 gives false.
			return id >= 100 && id < 10000;
		}

		/// <summary>
		/// 保持判断
		/// </summary>
		[return: MarshalAs(UnmanagedType.U1)]
		public bool Contains(short id)
		{
			bool cont = this.dictionary.ContainsKey(id);
			GC.KeepAlive(this);
			return cont;
		}

		/// <summary>
		/// 登録
		/// </summary>
		public short Add(string name, float[] pattern)
		{
			// A counter outside the custom range starts over at 100; after Clear, for example,
			// newID is 0 and becomes 100.
			if (this.newID < 100 || this.newID >= 10000)
				this.newID = 100;
			// Probe upward past IDs already taken: with 100 and 101 in use and newID at 100, the
			// entry gets 102.
			if (this.dictionary.ContainsKey(this.newID)) {
				do
					this.newID = (short)(this.newID + 1);
				while (this.dictionary.ContainsKey(this.newID));
			}
			CustomPatterns.Item l = new CustomPatterns.Item();
			l.ID = this.newID;
			l.Name = name;
			// pattern must not be null, since Clone is called on it directly.
			l.Pattern = (float[])pattern.Clone();
			this.dictionary[this.newID] = l;
			// The counter moves past the assigned ID and Remove never lowers it, so a removed ID
			// comes back into use only after the counter returns to 100.
			this.newID = (short)(this.newID + 1);
			return l.ID;
		}

		/// <summary>
		/// 削除
		/// </summary>
		public void Remove(short id)
		{
			if (this.dictionary.ContainsKey(id))
				this.dictionary.Remove(id);
			GC.KeepAlive(this);
		}

		/// <summary>
		/// クリア
		/// </summary>
		public void Clear()
		{
			this.dictionary.Clear();
			// Resetting the counter to 0 makes the next Add restart at 100.
			this.newID = 0;
		}

		/// <summary>
		/// 検索
		/// </summary>
		public short Find(string name, float[] pattern)
		{
			// Returns the first entry, in dictionary enumeration order, whose name and pattern
			// both match; a null pattern matches only an entry with a null pattern.
			foreach (CustomPatterns.Item l in this.dictionary.Values) {
				if (l.Name == name) {
					if (pattern == null) {
						if (l.Pattern == null) {
							GC.KeepAlive(this);
							return l.ID;
						} else
							continue;
					} else {
						float[] data;
						if ((data = l.Pattern) != null) {
							int length;
							if ((length = pattern.Length) == data.Length) {
								bool same = true;
								int i = 0;
								int end;
								// Stops at the first differing value: {1,2} against {1,3} sets
								// same to false at index 1. Two empty arrays match. Widening to
								// double keeps exact float equality, so a NaN value never matches.
								if (0 < (end = length))
									do {
										if (!same)
											break;
										else
											same = (double)pattern[i] == (double)data[i];
										++i;
									} while (i < end);
								if (same) {
									GC.KeepAlive(this);
									return l.ID;
								}
							}
						}
					}
				}
			}
			return 0;
		}

		/// <summary>
		/// 検索
		/// </summary>
		public short Find(float[] pattern)
		{
			// Same matching as the name-and-pattern overload, but names are ignored.
			foreach (CustomPatterns.Item l in this.dictionary.Values) {
				if (pattern == null) {
					if (l.Pattern == null) {
						GC.KeepAlive(this);
						return l.ID;
					} else
						continue;
				} else {
					float[] data;
					if ((data = l.Pattern) != null) {
						int length;
						if ((length = pattern.Length) == data.Length) {
							bool same = true;
							int i = 0;
							int end;
							if (0 < (end = length))
								do {
									if (!same)
										break;
									else
										same = (double)pattern[i] == (double)data[i];
									++i;
								} while (i < end);
							if (same) {
								GC.KeepAlive(this);
								return l.ID;
							}
						}
					}
				}
			}
			return 0;
		}

		/// <summary>
		/// 検索
		/// </summary>
		public short Find(string name)
		{
			// The first name match in enumeration order wins; a null name matches an entry whose
			// name is null.
			foreach (CustomPatterns.Item l in this.dictionary.Values) {
				if (l.Name == name) {
					GC.KeepAlive(this);
					return l.ID;
				}
			}
			return 0;
		}

		/// <summary>
		/// 相当判断
		/// </summary>
		[return: MarshalAs(UnmanagedType.U1)]
		public bool IsEqualPattern(short id, float[] pattern)
		{
			CustomPatterns.Item l = null;
			// An unknown ID gives false. Otherwise null matches only null, and arrays must have
			// the same length and equal elements.
			if (!this.dictionary.TryGetValue(id, out l)) {
				GC.KeepAlive(this);
				return false;
			}
			if (pattern == null)
				return l.Pattern == null;
			float[] pattern2;
			if ((pattern2 = l.Pattern) == null)
				return false;
			int length;
			if ((length = pattern.Length) != pattern2.Length)
				return false;
			bool same = true;
			int i = 0;
			int end;
			if (0 < (end = length)) {
				do {
					if (!same)
						break;
					else
						same = (double)pattern[i] == (double)pattern2[i];
					++i;
				} while (i < end);
			}
			return same;
		}

		/// <summary>
		/// クローン
		/// </summary>
		public CustomPatterns Clone()
		{
			CustomPatterns customPatterns = new CustomPatterns();
			customPatterns.Copy(this);
			return customPatterns;
		}

		/// <summary>
		/// コピー
		/// </summary>
		public void Copy(CustomPatterns source)
		{
			// Clear also zeroes newID, so the source's counter is copied only after the items have
			// been rebuilt.
			Clear();
			foreach (CustomPatterns.Item l2 in source.dictionary.Values) {
				CustomPatterns.Item l = new CustomPatterns.Item();
				l.ID = l2.ID;
				l.Name = l2.Name;
				float[] pattern;
				if ((pattern = l2.Pattern) != null) {
					l.Pattern = (float[])pattern.Clone();
				}
				this.dictionary[l.ID] = l;
			}
			this.newID = source.newID;
		}

		/// <summary>
		/// 保存
		/// </summary>
		public void Save(SettingsProvider settingsProvider, string key)
		{
			// Key layout with key "P": PNewID, PCount, then for each entry P0.ID, P0.Name,
			// P0.Count and the values P0.0, P0.1 and so on. The index follows enumeration order,
			// not the ID.
			short value = this.newID;
			settingsProvider.SetValue(key + "NewID", value);
			int value2 = this.dictionary.Count;
			settingsProvider.SetValue(key + "Count", value2);
			int entryIndex = 0;
			foreach (CustomPatterns.Item l in this.dictionary.Values) {
				string text = key + entryIndex + ".";
				short value3 = l.ID;
				settingsProvider.SetValue(text + "ID", value3);
				string value4 = l.Name;
				settingsProvider.SetValue(text + "Name", value4);
				float[] pattern;
				if ((pattern = l.Pattern) != null) {
					int pitchCount = pattern.Length;
					settingsProvider.SetValue(text + "Count", pitchCount);
					int i = 0;
					if (0 < pitchCount) {
						do {
							float value5 = l.Pattern[i];
							settingsProvider.SetValue(text + i, value5);
						} while (++i < pitchCount);
					}
				} else
					settingsProvider.SetValue(text + "Count", 0);
				++entryIndex;
			}
			GC.KeepAlive(this);
		}

		/// <summary>
		/// 保存
		/// </summary>
		[return: MarshalAs(UnmanagedType.U1)]
		public bool Save(string filename)
		{
			// The XML form writes one CustomPattern element per item, with ID and Name attributes
			// and one Pitch child per value; newID is not written.
			XmlDocument xmlDocument = Xml.CreateXmlDocument();
			if (xmlDocument == null) {
				GC.KeepAlive(this);
				return false;
			}
			XmlElement documentElement;
			if ((documentElement = xmlDocument.DocumentElement) == null) {
				GC.KeepAlive(this);
				return false;
			}
			foreach (CustomPatterns.Item l in this.dictionary.Values) {
				XmlElement xmlElement;
				if ((xmlElement = xmlDocument.CreateElement("CustomPattern", documentElement.NamespaceURI)) != null) {
					documentElement.AppendChild(xmlElement);
					xmlElement.SetAttribute("ID", l.ID.ToString());
					xmlElement.SetAttribute("Name", l.Name);
					float[] pattern;
					if ((pattern = l.Pattern) != null) {
						for (int i = 0; i < pattern.Length; ++i) {
							float pitch = pattern[i];
							XmlElement xmlElement2;
							if ((xmlElement2 = xmlDocument.CreateElement("Pitch", documentElement.NamespaceURI)) != null) {
								xmlElement.AppendChild(xmlElement2);
								float pitchValue = pitch;
								xmlElement2.SetAttribute("Value", pitchValue.ToString());
							}
						}
					}
				}
			}
			// Any exception from writing the file is turned into a false result.
			try {
				xmlDocument.Save(filename);
			} catch (Exception) {
				GC.KeepAlive(this);
				return false;
			}
			return true;
		}

		/// <summary>
		/// 読込
		/// </summary>
		public void Load(SettingsProvider settingsProvider, string key)
		{
			CustomPatterns.Item l = null;
			// The set is replaced, not merged. IDs are taken as stored without a range check, and
			// a later entry with a repeated ID replaces the earlier one.
			this.dictionary.Clear();
			short value = 0;
			settingsProvider.GetValue(key + "NewID", ref value);
			this.newID = value;
			int value2 = 0;
			settingsProvider.GetValue(key + "Count", ref value2);
			int j = 0;
			if (0 < value2) {
				do {
					string text = key + j + ".";
					l = new CustomPatterns.Item();
					short value3 = 0;
					settingsProvider.GetValue(text + "ID", ref value3);
					l.ID = value3;
					string value4 = "";
					settingsProvider.GetValue(text + "Name", ref value4);
					l.Name = value4;
					int value5 = 0;
					settingsProvider.GetValue(text + "Count", ref value5);
					if (value5 > 0) {
						l.Pattern = new float[value5];
						int i = 0;
						if (0 < value5) {
							do {
								float value6 = 0;
								settingsProvider.GetValue(text + i, ref value6);
								l.Pattern[i] = value6;
							} while (++i < value5);
						}
					} else
						l.Pattern = null;
					this.dictionary[l.ID] = l;
				} while (++j < value2);
			}
			GC.KeepAlive(this);
		}

		/// <summary>
		/// 読込
		/// </summary>
		[return: MarshalAs(UnmanagedType.U1)]
		public bool Load(string filename)
		{
			// Unlike the settings form, this load does not clear the set: each loaded ID adds a
			// new entry or replaces an existing one, and newID is left as it was.
			XmlDocument xmlDocument = Xml.OpenXmlDocument(filename);
			if (xmlDocument == null) {
				GC.KeepAlive(this);
				return false;
			}
			XmlElement documentElement;
			if ((documentElement = xmlDocument.DocumentElement) == null) {
				GC.KeepAlive(this);
				return false;
			}
			List<float> list = new List<float>();
			foreach (XmlNode xmlNode in documentElement.ChildNodes) {
				XmlElement xmlElement;
				// Only direct children of the root named CustomPattern are read; any other nodes
				// are skipped.
				if ((xmlElement = xmlNode as XmlElement) != null && xmlElement.Name == "CustomPattern") {
					short id = StringConvert.ToInt16(xmlElement.GetAttribute("ID"));
					// IDs below 100 are skipped.
					if (id >= 100) {
						CustomPatterns.Item l = new CustomPatterns.Item();
						l.ID = id;
						l.Name = xmlElement.GetAttribute("Name");
						// The item is stored before its values are read; it is the same object, so
						// setting Pattern afterwards still takes effect.
						this.dictionary[id] = l;
						list.Clear();
						foreach (XmlNode xmlNode2 in xmlNode.ChildNodes) {
							XmlElement xmlElement2;
							if ((xmlElement2 = xmlNode2 as XmlElement) != null && xmlElement2.Name == "Pitch")
								list.Add(StringConvert.ToSingle(xmlElement2.GetAttribute("Value")));
						}
						// The list is reused for every element and ToArray copies it, so items do
						// not share arrays; no Pitch children gives a null pattern.
						if (list.Count > 0) {
							l.Pattern = list.ToArray();
						} else
							l.Pattern = null;
					}
				}
			}
			GC.KeepAlive(this);
			// Returns true even when no CustomPattern element was found.
			return true;
		}

		/// <summary>
		/// 読込
		/// </summary>
		public void Read(System.IO.Stream stream)
		{
			// Reads the format written by Write(Stream): parse into a fresh SettingsProvider, then
			// load with an empty key prefix.
			SettingsProvider settingsProvider = new SettingsProvider();
			settingsProvider.Read(stream);
			Load(settingsProvider, "");
		}

		/// <summary>
		/// 読込
		/// </summary>
		public void Read(DictionaryReader reader, string key)
		{
			this.dictionary.Clear();
			// Uses the same key layout as Save, reading straight into newID and the item fields by
			// reference.
			reader.ReadInt16(key + "NewID", ref this.newID);
			int value = 0;
			reader.ReadInt32(key + "Count", ref value);
			int j = 0;
			if (0 < value) {
				do {
					string text = key + j + ".";
					CustomPatterns.Item l = new CustomPatterns.Item();
					reader.ReadInt16(text + "ID", ref l.ID);
					reader.ReadString(text + "Name", ref l.Name);
					int value2 = 0;
					reader.ReadInt32(text + "Count", ref value2);
					if (value2 > 0) {
						l.Pattern = new float[value2];
						int i = 0;
						if (0 < value2) {
							do {
								float value3 = 0;
								reader.ReadSingle(text + i, ref value3);
								l.Pattern[i] = value3;
							} while (++i < value2);
						}
					} else
						l.Pattern = null;
					this.dictionary[l.ID] = l;
				} while (++j < value);
			}
			GC.KeepAlive(this);
		}

		/// <summary>
		/// 書込
		/// </summary>
		public void Write(System.IO.Stream stream)
		{
			SettingsProvider settingsProvider = new SettingsProvider();
			// Fills a fresh provider with an empty key prefix and then serializes it, matching
			// Read(Stream).
			Save(settingsProvider, "");
			settingsProvider.Write(stream);
			GC.KeepAlive(this);
		}

		/// <summary>
		/// 書込
		/// </summary>
		public void Write(DictionaryWriter writer, string key)
		{
			// Mirrors Read(DictionaryReader, string), writing the same keys in the same order.
			short value = this.newID;
			writer.WriteInt16(key + "NewID", value);
			writer.WriteInt32(key + "Count", this.dictionary.Count);
			int entryIndex = 0;
			foreach (CustomPatterns.Item l in this.dictionary.Values) {
				string text = key + entryIndex + ".";
				short value2 = l.ID;
				writer.WriteInt16(text + "ID", value2);
				string value3 = l.Name;
				writer.WriteString(text + "Name", value3);
				float[] pattern;
				if ((pattern = l.Pattern) != null) {
					int pitchCount = pattern.Length;
					writer.WriteInt32(text + "Count", pitchCount);
					int i = 0;
					if (0 < pitchCount) {
						do {
							float value4 = l.Pattern[i];
							writer.WriteSingle(text + i, value4);
						} while (++i < pitchCount);
					}
				} else
					writer.WriteInt32(text + "Count", 0);
				++entryIndex;
			}
			GC.KeepAlive(this);
		}

		/// <summary>
		/// =
		/// </summary>
		[return: MarshalAs(UnmanagedType.U1)]
		public override bool Equals(object obj)
		{
			CustomPatterns customPatterns;
			if ((customPatterns = (obj as CustomPatterns)) == null)
				return false;
			// With equal counts and every key found in the other set, the key sets are identical.
			// Each shared ID must then have an equal pattern and name; newID is not compared.
			if (Count != customPatterns.Count) {
				GC.KeepAlive(this);
				return false;
			}
			Dictionary<short, CustomPatterns.Item>.KeyCollection keys = this.dictionary.Keys;
			GC.KeepAlive(this);
			foreach (short id in keys) {
				CustomPatterns.Item l = this[id];
				bool found = customPatterns.dictionary.ContainsKey(id);
				GC.KeepAlive(customPatterns);
				if (!found) {
					GC.KeepAlive(this);
					return false;
				}
				CustomPatterns.Item l2 = customPatterns[id];
				// IsEqualPattern looks up this set's item by the ID and compares it with the other
				// set's pattern.
				if (!IsEqualPattern(id, l2.Pattern)) {
					GC.KeepAlive(this);
					return false;
				}
				if (l.Name != l2.Name) {
					GC.KeepAlive(this);
					return false;
				}
			}
			return true;
		}
	}
}
