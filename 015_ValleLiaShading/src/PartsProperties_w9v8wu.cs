/*
 * Holds a list of key, name and value properties, a set of hyperlinks, and a dictionary from
 * strings to lists of uint IDs. Lookups by key are linear and use the first match. The string
 * indexer reads and writes only existing entries, so it never adds a property. The readOnly flag
 * is fixed at construction and exposed through ReadOnly.
 */
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using ValleLia.Tools;

namespace ValleLia.Shading
{
	public class PartsProperty
	{		 
		public string Key;
		public string Name;
		public string Value;
		public string ParameterName;
	}

	public class PartsProperties
	{
		private List<PartsProperty> properties;
		public List<PartsProperty> Properties
		{
			get => properties;
		}
		private Dictionary<string, List<uint>> entitiesOfFloor;
		private HyperLinks hyperLinks;
		public HyperLinks HyperLinks
		{
			get => hyperLinks;
			// The HyperLinks instance is never swapped out: null clears it, and any other value is
			// copied into it. Holders of the getter's object therefore keep seeing the current
			// links.
			set
			{
				if (value == null)
				{
					hyperLinks.Clear();
				}
				else
				{
					hyperLinks.Copy(value);
				}			 
			}
		}

		/// <summary>
		/// Returns the first property whose Key matches, or null.
		/// </summary>
		public PartsProperty get_Item(string key)
		{
			foreach (var item in properties)
			{
				if (item.Key == key)
				{
					return item;
				}
			}
			return null;
		}

		private bool readOnly;

		public PartsProperties(bool readOnly)
		{
			properties = new List<PartsProperty>();
			hyperLinks = new HyperLinks();
			entitiesOfFloor = new Dictionary<string, List<uint>>();
			this.readOnly = readOnly;
		}

	
		/// <summary>キーの値（無いキーは null）。添え字と同じです。</summary>
		public string get_Value(string key) { return this[key]; }
		/// <summary>キーの値を設定します（無いキーには何もしません）。添え字と同じです。</summary>
		public void set_Value(string key, string value) { this[key] = value; }

		/// <summary>
		/// アイテムを取得または設定します。
		/// </summary>
		[IndexerName("PropertyValue")]
		public string this[string key]
		{
			get
			{
				var p = get_Item(key);
				if (p != null)
				{
					return p.Value;
				}
				return null;
			}
			// Setting a key that does not exist is silently ignored.
			set
			{
				var p = get_Item(key);
				if (p != null)
				{
					p.Value = value;
				}
			}
		}

		/// <summary>
		/// 登録されているプロパティの数を取得します。
		/// </summary>
		public int Count
		{
			get => properties.Count;
		}

		/// <summary>
		/// 読み取り専用かどうかを示す値を取得します。
		/// </summary>
		public bool ReadOnly
		{
			get => readOnly;
		}

		/// <summary>
		/// 指定したキーのプロパティが含まれているかどうかを判断します。
		/// </summary>
		public bool ContainsKey(string key)
		{
			return (get_Item(key) != null) ? true : false;
		}

		/// <summary>
		/// 指定したキーのプロパティを削除します。
		/// </summary>
		public void Remove(string key)
		{
			// The list changes inside the foreach, but the method returns at once, so the
			// enumerator is never advanced after the change.
			foreach (var item in properties)
			{
				if (item.Key == key)
				{
					properties.Remove(item);
					return;
				}
			}
		}
		/// <summary>
		/// Exposes the dictionary itself; callers add and read entries directly.
		/// </summary>
		public Dictionary<string, List<uint>> EntitiesOfFloor
		{
			get => entitiesOfFloor;
		}		
	}
}
