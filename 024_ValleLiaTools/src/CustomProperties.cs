/*
 * Stores string values keyed by a category and property name pair, and saves and loads them
 * through a flat key-value reader and writer. The indexers, Add, Contains, Remove, GetValue and
 * SetValue each build a CustomPropertiesKey. Either that key's constructor or the method itself
 * maps the literal category shown to UnCategorizedKey, so callers may use either spelling. Read
 * and Write share one key scheme: a Count entry plus CategoryName, PropertyName and PropertyValue
 * entries for each index. DownConvertTo2025 rewrites every key so that property names are unique
 * across all categories.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace ValleLia.Tools
{
	[Serializable]
	public class CustomProperties : IEnumerable
	{
		// Fields
		public Dictionary<CustomPropertiesKey, string> propertiesDic;

		// Methods
		public CustomProperties()
		{
			this.propertiesDic = new Dictionary<CustomPropertiesKey, string>();
		}

		public Dictionary<CustomPropertiesKey, string>.KeyCollection Keys
		{
			get
			{
				Dictionary<CustomPropertiesKey, string>.KeyCollection result = this.propertiesDic.Keys;
				GC.KeepAlive(this);
				return result;
			}
		}

		public Dictionary<CustomPropertiesKey, string>.ValueCollection Values
		{
			get
			{
				Dictionary<CustomPropertiesKey, string>.ValueCollection result = this.propertiesDic.Values;
				GC.KeepAlive(this);
				return result;
			}
		}

		public int Count
		{
			get
			{
				int count = this.propertiesDic.Count;
				GC.KeepAlive(this);
				return count;
			}
		}

		/// <summary>
		/// Returns an empty string, not null, when the pair is absent. The category goes through
		/// the same mapping as the other lookups because the CustomPropertiesKey constructor
		/// applies it.
		/// </summary>
		public string this[string categoryName, string propertyName]
		{
			get
			{
				string value = null;
				CustomPropertiesKey key = new CustomPropertiesKey(categoryName, propertyName);
				if (this.propertiesDic.TryGetValue(key, out value))
				{
					GC.KeepAlive(this);
					return value;
				}
				return "";
			}
		}

		public string this[CustomPropertiesKey customPropertiesKey]
		{
			get
			{
				string value = null;
				if (this.propertiesDic.TryGetValue(customPropertiesKey, out value))
				{
					GC.KeepAlive(this);
					return value;
				}
				return "";
			}
		}

		/// <summary>
		/// Replaces all entries with the source's pairs and reuses the source's key objects rather
		/// than cloning them. When source has a null dictionary, nothing here changes and the
		/// current entries are not cleared.
		/// </summary>
		public void Copy(CustomProperties source)
		{
			if (source.propertiesDic != null)
			{
				this.propertiesDic.Clear();
				CustomPropertiesKey customPropertiesKey;
				Dictionary<CustomPropertiesKey, string>.KeyCollection.Enumerator enumerator = source.propertiesDic.Keys.GetEnumerator();
				if (enumerator.MoveNext())
				{
					do
					{
						customPropertiesKey = enumerator.Current;
						this.propertiesDic.Add(customPropertiesKey, source[customPropertiesKey]);
					}
					while (enumerator.MoveNext());
				}
				GC.KeepAlive(this);
			}
		}

		public CustomProperties Clone()
		{
			CustomProperties customProperties = new CustomProperties();
			customProperties.Copy(this);
			return customProperties;
		}

		public void Read(DictionaryReader reader, string key)
		{
			string categoryName = null;
			string propertyName = null;
			string propertyValue = null;
			this.propertiesDic.Clear();
			int count = 0;
			// The Count entry is read first and drives the loop, so if the reader leaves it at 0
			// the dictionary stays empty. For key "P.", entry 0 uses "P.CategoryName.0",
			// "P.PropertyName.0" and "P.PropertyValue.0".
			reader.ReadInt32(key + "Count", ref count);
			for (int index = 0; index < count; index++)
			{
				// Each index starts from UnCategorizedKey, so an entry with no stored category
				// falls into the uncategorized group. A pair that repeats in the data makes
				// Dictionary.Add throw.
				categoryName = "UnCategorizedKey";
				propertyName = null;
				propertyValue = null;
				reader.ReadString(key + "CategoryName." + index, ref categoryName);
				reader.ReadString(key + "PropertyName." + index, ref propertyName);
				reader.ReadString(key + "PropertyValue." + index, ref propertyValue);
				CustomPropertiesKey customPropertiesKey = new CustomPropertiesKey(categoryName, propertyName);
				this.propertiesDic.Add(customPropertiesKey, propertyValue);
			}
			GC.KeepAlive(this);
		}

		public void Write(DictionaryWriter writer, string key)
		{
			int index = 0;
			CustomPropertiesKey customPropertiesKey;
			Dictionary<CustomPropertiesKey, string>.KeyCollection.Enumerator enumerator = this.propertiesDic.Keys.GetEnumerator();
			if (enumerator.MoveNext())
			{
				do
				{
					customPropertiesKey = enumerator.Current;
					writer.WriteString(key + "CategoryName." + index, customPropertiesKey.CategoryName);
					writer.WriteString(key + "PropertyName." + index, customPropertiesKey.PropertyName);
					writer.WriteString(key + "PropertyValue." + index, this.propertiesDic[customPropertiesKey]);
					index++;
				}
				while (enumerator.MoveNext());
			}
			// Count is written last, after the loop has counted the entries, so it equals the
			// number of index triples written.
			writer.WriteInt32(key + "Count", index);
			GC.KeepAlive(this);
		}

		public void Add(string categoryName, string propertyName, string valueName)
		{
			if (categoryName == "未設定")
			{
				categoryName = "UnCategorizedKey";
			}
			CustomPropertiesKey key = new CustomPropertiesKey(categoryName, propertyName);
			// Dictionary.Add throws if the same category and property pair already exists; use
			// SetValue to change an existing value.
			this.propertiesDic.Add(key, valueName);
			GC.KeepAlive(this);
		}

		public bool Contains(string categoryName, string propertyName)
		{
			if (categoryName == "未設定")
			{
				categoryName = "UnCategorizedKey";
			}
			bool result = this.propertiesDic.ContainsKey(new CustomPropertiesKey(categoryName, propertyName));
			GC.KeepAlive(this);
			return result;
		}

		public void Remove(string categoryName, string propertyName)
		{
			if (categoryName == "未設定")
			{
				categoryName = "UnCategorizedKey";
			}
			if (this.Contains(categoryName, propertyName))
			{
				CustomPropertiesKey key = new CustomPropertiesKey(categoryName, propertyName);
				this.propertiesDic.Remove(key);
				GC.KeepAlive(this);
			}
		}

		public string GetValue(string categoryName, string propertyName)
		{
			string value = null;
			if (categoryName == "未設定")
			{
				categoryName = "UnCategorizedKey";
			}
			CustomPropertiesKey key = new CustomPropertiesKey(categoryName, propertyName);
			if (this.propertiesDic.ContainsKey(key))
			{
				value = null;
				if (this.propertiesDic.TryGetValue(key, out value))
				{
					GC.KeepAlive(this);
					return value;
				}
			}
			return "";
		}

		/// <summary>
		/// Only overwrites a pair that already exists; an unknown pair is silently ignored rather
		/// than added.
		/// </summary>
		public void SetValue(string categoryName, string propertyName, string propertyValue)
		{
			if (categoryName == "未設定")
			{
				categoryName = "UnCategorizedKey";
			}
			CustomPropertiesKey customPropertiesKey = new CustomPropertiesKey(categoryName, propertyName);
			if (this.propertiesDic.ContainsKey(customPropertiesKey))
			{
				this.propertiesDic[customPropertiesKey] = propertyValue;
			}
			GC.KeepAlive(this);
		}

		/// <summary>
		/// Builds a new dictionary in which every property name is unique. Uncategorized entries
		/// keep their own name, while other entries take their name from
		/// CustomPropertySetting.ToUniqueKey, and a single list of used names covers both kinds. A
		/// clash appends "(2)", then "(3)" and so on, so if "Size" and "Size(2)" are taken the next
		/// "Size" becomes "Size(3)". Categories and values carry over unchanged.
		/// </summary>
		public void DownConvertTo2025()
		{
			List<string> list = new List<string>();
			Dictionary<CustomPropertiesKey, string> dictionary = new Dictionary<CustomPropertiesKey, string>();
			CustomPropertiesKey customPropertiesKey;
			Dictionary<CustomPropertiesKey, string>.KeyCollection.Enumerator enumerator = this.propertiesDic.Keys.GetEnumerator();
			if (enumerator.MoveNext())
			{
				do
				{
					customPropertiesKey = enumerator.Current;
					if (customPropertiesKey.CategoryName == "UnCategorizedKey")
					{
						int suffix = 2;
						string text = customPropertiesKey.PropertyName;
						if (list.Contains(text))
						{
							do
							{
								string closeParen = ")";
								string propertyName = customPropertiesKey.PropertyName;
								text = propertyName + "(" + suffix + closeParen;
								suffix++;
							}
							while (list.Contains(text));
						}
						list.Add(text);
						CustomPropertiesKey key = new CustomPropertiesKey(customPropertiesKey.CategoryName, text);
						dictionary.Add(key, this.propertiesDic[customPropertiesKey]);
					}
					else
					{
						string uniqueKey = CustomPropertySetting.ToUniqueKey(customPropertiesKey.CategoryName, customPropertiesKey.PropertyName);
						int suffix = 2;
						if (list.Contains(uniqueKey))
						{
							do
							{
								string closeParen = ")";
								string openParen = "(";
								uniqueKey = CustomPropertySetting.ToUniqueKey(customPropertiesKey.CategoryName, customPropertiesKey.PropertyName) + openParen + suffix + closeParen;
								suffix++;
							}
							while (list.Contains(uniqueKey));
						}
						list.Add(uniqueKey);
						CustomPropertiesKey key2 = new CustomPropertiesKey(customPropertiesKey.CategoryName, uniqueKey);
						dictionary.Add(key2, this.propertiesDic[customPropertiesKey]);
					}
				}
				while (enumerator.MoveNext());
			}
			// The new dictionary is swapped in only after the loop, so the collection is not
			// changed while its key enumerator is running.
			this.propertiesDic = dictionary;
		}

		/// <summary>
		/// Enumerates values only; callers that need the category and name must use Keys.
		/// </summary>
		public virtual IEnumerator GetEnumerator()
		{
			IEnumerator enumerator = this.propertiesDic.Values.GetEnumerator();
			GC.KeepAlive(this);
			return enumerator;
		}
	}
}
