/*
 * Stores the choices for a property export and saves them through a SettingsProvider under dotted
 * keys. The choices are category/property pairs with a sum flag, plus drawing entries that either
 * point to a property ID or carry static text. Each list writes a count key and per-index child
 * keys such as "key.Info0.CategoryName". Its Load clears the list, reads the count, then loads
 * that many children, so Load and Save must use the same key layout. Copy builds new item objects
 * for each entry, and Clone creates an empty instance and calls Copy.
 */
using System;
using System.Collections.Specialized;
using System.Collections.Generic;
using System.Reflection; // It's required for using the attribute DefaultMemberAttribute. Don't remove it.

namespace ValleLia.Tools
{
	/// <summary>
	/// One selected export column, named by a category and property pair, with a flag stored under
	/// ".IsSum".
	/// </summary>
	public class PropertyExportPropertyInfo
	{
		public String CategoryName;
		public String PropertyName;
		public Boolean IsSum;
		//
		public PropertyExportPropertyInfo()
		{
			CategoryName = "";
			PropertyName = "";
			IsSum = false;
		}
		//
		String ConvertCategoryName(String categoryName)
		{
			// Three exact stored category names are mapped to replacements, and any other value is
			// returned unchanged. Load calls this, so the next Save writes the replacement; a
			// category stored as "盤の情報" comes back as "親の盤情報 (2次側)".
			if(categoryName == "ゾーン")
				return "スペース";
			else if(categoryName == "接続先の親の盤")
				return "接続先";
			else if(categoryName == "盤の情報")
				return "親の盤情報 (2次側)";
			//
			return categoryName;
		}
		//
		public void Copy(PropertyExportPropertyInfo source)
		{
			CategoryName = source.CategoryName;
			PropertyName = source.PropertyName;
			IsSum = source.IsSum;
		}
		//
		public PropertyExportPropertyInfo Clone()
		{
			PropertyExportPropertyInfo tmp = new PropertyExportPropertyInfo();
			//
			tmp.Copy(this);
			//
			return tmp;
		}
		//
		public void Load(String key, SettingsProvider setting)
		{
			// Each value starts at its default and is passed by ref, so it stays at that default
			// whenever the provider does not assign it.
			const String defaultValue0 = "";
			const String defaultValue1 = "";
			String tmpValueKey;
			//
			String tmpValue0 = defaultValue0;
			tmpValueKey = key + ".CategoryName";
			setting.GetValue(tmpValueKey, ref tmpValue0);
			CategoryName = ConvertCategoryName(tmpValue0);
			//
			String tmpValue1 = defaultValue1;
			tmpValueKey = key + ".PropertyName";
			setting.GetValue(tmpValueKey, ref tmpValue1);
			PropertyName = tmpValue1;
			//
			Boolean tmpValue2 = false;
			tmpValueKey = key + ".IsSum";
			setting.GetValue(tmpValueKey, ref tmpValue2);
			IsSum = tmpValue2;
			//
			GC.KeepAlive(this);
		}
		//
		public void Save(String key, SettingsProvider setting)
		{
			String tmpValueKey;
			//
			String tmpValue0 = CategoryName;
			tmpValueKey = key + ".CategoryName";
			setting.SetValue(tmpValueKey, tmpValue0);
			//
			String tmpValue1 = PropertyName;
			tmpValueKey = key + ".PropertyName";
			setting.SetValue(tmpValueKey, tmpValue1);
			//
			Boolean tmpValue2 = IsSum;
			tmpValueKey = key + ".IsSum";
			setting.SetValue(tmpValueKey, tmpValue2);
			//
			GC.KeepAlive(this);
		}
		//
		public static StringCollection GetExceptCategoryNames(Boolean isAcademicOption, Boolean isEnableCaltaNoBim)
		{
			// Builds a fresh list of category names on every call: 20 fixed names plus up to two
			// optional ones. For example, isAcademicOption true with isEnableCaltaNoBim false
			// gives 22 names. One fixed name, "親の盤情報 (2次側)", is also a result of
			// ConvertCategoryName.
			StringCollection tmp = new StringCollection();
			tmp.Add("拾い集計(デバッグ)");
			tmp.Add("レイアウト");
			tmp.Add("ビュー");
			tmp.Add("配置");
			tmp.Add("余白");
			tmp.Add("クリップ");
			tmp.Add("デバッグ");
			tmp.Add("IFC出力情報");
			tmp.Add("物件情報");
			tmp.Add("図面情報");
			tmp.Add("設計用屋外条件");
			tmp.Add("枠の印刷");
			tmp.Add("系統管理");
			tmp.Add("システム");
			tmp.Add("親の盤情報 (2次側)");
			tmp.Add("盤情報 (1次側)");
			tmp.Add("DataLink");
			tmp.Add("部材情報(BLCJ標準 仕様属性項目)");
			tmp.Add("部材情報(BLCJ標準)");
			tmp.Add("CGの視点");
			//
			if (isAcademicOption)
				tmp.Add("部屋諸元");
			//
			if (!isEnableCaltaNoBim)
				tmp.Add("S+BIM");
			//
			return tmp;
		}
	}
	//
	public class PropertyExportPropertyInfos
	{
		/// <summary>
		/// Add, Insert and the indexer setter store the caller's object itself, while Copy and Load
		/// create new ones.
		/// </summary>
		List<PropertyExportPropertyInfo> infos;
		//
		public PropertyExportPropertyInfos()
		{
			infos = new List<PropertyExportPropertyInfo>();
		}
		//
		public Int32 Count
		{
			get
			{
				// GC.KeepAlive(this) keeps this instance reachable up to this call; it does not
				// change the value returned.
				Int32 tmp = infos.Count;
				//
				GC.KeepAlive(this);
				//
				return tmp;
			}
		}
		//
		public PropertyExportPropertyInfo this[Int32 index]
		{
			get
			{
				PropertyExportPropertyInfo tmpA = infos[index];
				//
				GC.KeepAlive(this);
				//
				return tmpA;
			}
			set
			{
				infos[index] = value;
                //
				GC.KeepAlive(this);
			}
		}
		//
		public void Copy(PropertyExportPropertyInfos source)
		{
			PropertyExportPropertyInfo tmpB;
			PropertyExportPropertyInfo tmpC;
			//
			infos.Clear();
			//
			foreach (PropertyExportPropertyInfo tmpA in source.infos)
			{
				// Builds a new item for each source entry, so a later edit to the source does not
				// change this list.
				tmpB = tmpA;
				//
				tmpC = new PropertyExportPropertyInfo();
				tmpC.Copy(tmpB);
				//
				infos.Add(tmpC);
			}
			//
			GC.KeepAlive(this);
		}
		//
		public void Add(PropertyExportPropertyInfo info)
		{
			infos.Add(info);
			//
			GC.KeepAlive(this);
		}
		//
		public void Insert(Int32 index, PropertyExportPropertyInfo info)
		{
			infos.Insert(index, info);
			//
			GC.KeepAlive(this);
		}
		//
		public void RemoveAt(Int32 index)
		{
			infos.RemoveAt(index);
			//
			GC.KeepAlive(this);
		}
		//
		public void Clear()
		{
			infos.Clear();
			//
			GC.KeepAlive(this);
		}
		//
		public void Load(String key, SettingsProvider setting)
		{
			PropertyExportPropertyInfo tmpInfo;
			const Int32 defaultValue0 = 0;
			String tmpValueKey;
			//
			infos.Clear();
			//
			Int32 tmpValue0 = defaultValue0;
			tmpValueKey = key + ".InfoCount";
			// If the provider assigns nothing, the count stays 0 and the list ends up empty; a
			// negative count also loads nothing.
			setting.GetValue(tmpValueKey, ref tmpValue0);
			//
			for (Int32 i = 0; i < tmpValue0; i++)
			{
				tmpInfo = new PropertyExportPropertyInfo();
				// With key "Export", item 2 reads "Export.Info2.CategoryName",
				// "Export.Info2.PropertyName" and "Export.Info2.IsSum".
				tmpInfo.Load(key + ".Info" + i, setting);
				infos.Add(tmpInfo);
			}
			//
			GC.KeepAlive(this);
		}
		//
		public void Save(String key, SettingsProvider setting)
		{
			String tmpValueKey;
			//
			Int32 tmpValue0 = infos.Count;
			tmpValueKey = key + ".InfoCount";
			setting.SetValue(tmpValueKey, tmpValue0);
			//
			Int32 tmpValue1 = 0;
			foreach (PropertyExportPropertyInfo info in infos)
			{
				info.Save(key + ".Info" + tmpValue1, setting);
				//
				tmpValue1++;
			}
			//
			GC.KeepAlive(this);
		}
		//
		public Boolean ContainsInfo(PropertyExportPropertyInfo sourceInfo)
		{
			foreach (PropertyExportPropertyInfo info in infos)
			{
				// Only the category and property names are compared, with ordinal string equality;
				// IsSum plays no part, so two entries that differ only in the flag count as a
				// match.
				if (info.CategoryName == sourceInfo.CategoryName &&
					info.PropertyName == sourceInfo.PropertyName)
				{
					GC.KeepAlive(this);
					return true;
				}
			}
			return false;
		}
		//
		public IEnumerator<PropertyExportPropertyInfo> GetEnumerator()
		{
			// Returns the list's own enumerator so foreach works on this class; changing the list
			// during the loop makes the enumerator throw.
			IEnumerator<PropertyExportPropertyInfo> tmp = infos.GetEnumerator();
			//
			GC.KeepAlive(this);
			//
			return tmp;
		}
	}
	//
	public class PropertyExportDrawingPropertyInfo
	{
		/// <summary>
		/// An entry is either a property reference (PropertyID) or literal text (StaticValue), and
		/// DisplayName is saved in both cases.
		/// </summary>
		public String DisplayName;
		public String PropertyID;
		public String StaticValue;
		//
		public Boolean IsStaticText
		{
			get
			{
				// Looks only at PropertyID: a null or empty ID counts as static text whatever
				// StaticValue holds.
				Boolean tmp = String.IsNullOrEmpty(PropertyID);
				//
				GC.KeepAlive(this);
				//
				return tmp;
			}
		}
		//
		public PropertyExportDrawingPropertyInfo Clone()
		{
			PropertyExportDrawingPropertyInfo tmp = new PropertyExportDrawingPropertyInfo();
			//
			tmp.Copy(this);
			//
			return tmp;
		}
		//
		public void Copy(PropertyExportDrawingPropertyInfo source)
		{
			DisplayName = source.DisplayName;
			//
			PropertyID = source.PropertyID;
			//
			StaticValue = source.StaticValue;
		}
		//
		public void Load(String key, SettingsProvider setting)
		{
			const String defaultValue0 = "";
			const String defaultValue2 = "";
			const String defaultValue1 = "";
			String tmpValueKey;
			//
			String tmpValue0 = defaultValue0;
			tmpValueKey = key + ".DisplayName";
			setting.GetValue(tmpValueKey, ref tmpValue0);
			DisplayName = tmpValue0;
			//
			String tmpValue1 = defaultValue1;
			tmpValueKey = key + ".PropertyID";
			setting.GetValue(tmpValueKey, ref tmpValue1);
			PropertyID = tmpValue1;
			//
			String tmpValue2 = defaultValue2;
			tmpValueKey = key + ".StaticValue";
			setting.GetValue(tmpValueKey, ref tmpValue2);
			StaticValue = tmpValue2;
			//
			GC.KeepAlive(this);
		}
		//
		public void Save(String key, SettingsProvider setting)
		{
			String tmpValueKey;
			//
			String tmpValue0 = DisplayName;
			tmpValueKey = key + ".DisplayName";
			setting.SetValue(tmpValueKey, tmpValue0);
			//
			if (!String.IsNullOrEmpty(PropertyID))
			{
				String tmpValue1 = PropertyID;
				tmpValueKey = key + ".PropertyID";
				setting.SetValue(tmpValueKey, tmpValue1);
			}
			//
			if (!String.IsNullOrEmpty(StaticValue))
			{
				String tmpValue2 = StaticValue;
				tmpValueKey = key + ".StaticValue";
				setting.SetValue(tmpValueKey, tmpValue2);
			}
			//
			GC.KeepAlive(this);
		}
	}
	//
	[DefaultMember("Item")]
	public class PropertyExportDrawingPropertyInfos : List<PropertyExportDrawingPropertyInfo>
	{
		/// <summary>
		/// This list derives from List, so items are reached through the inherited indexer; Clone
		/// returns a new list of copied items.
		/// </summary>
		public PropertyExportDrawingPropertyInfos Clone()
		{
			PropertyExportDrawingPropertyInfos tmp = new PropertyExportDrawingPropertyInfos();
			//
			tmp.Copy(this);
			//
			return tmp;
		}
		//
		public void Copy(PropertyExportDrawingPropertyInfos source)
		{
			PropertyExportDrawingPropertyInfo tmpB;
			PropertyExportDrawingPropertyInfo tmpC;
			//
			Clear();
			//
			foreach (PropertyExportDrawingPropertyInfo tmpA in source)
			{
				tmpB = tmpA;
				//
				tmpC = new PropertyExportDrawingPropertyInfo();
				tmpC.Copy(tmpB);
				//
				Add(tmpC);
			}
		}
		//
		public void Load(String key, SettingsProvider setting)
		{
			PropertyExportDrawingPropertyInfo tmpItem;
			const Int32 defaultValue0 = 0;
			String tmpValueKey;
			//
			Clear();
			//
			Int32 tmpValue0 = defaultValue0;
			// Uses ".ItemCount" and ".Item{i}" keys, not the ".InfoCount" and ".Info{i}" keys of
			// PropertyExportPropertyInfos.
			tmpValueKey = key + ".ItemCount";
			setting.GetValue(tmpValueKey, ref tmpValue0);
			//
			for (Int32 i = 0; i < tmpValue0; i++)
			{
				tmpItem = new PropertyExportDrawingPropertyInfo();
				tmpItem.Load(key + ".Item" + i, setting);
				Add(tmpItem);
			}
		}
		//
		public void Save(String key, SettingsProvider setting)
		{
			String tmpValueKey;
			//
			Int32 tmpValue0 = 0;
			// Items are written before the count, the reverse of PropertyExportPropertyInfos.Save,
			// but the stored keys are the same either way.
			foreach (PropertyExportDrawingPropertyInfo item in this)
			{
				item.Save(key + ".Item" + tmpValue0, setting);
				//
				tmpValue0++;
			}
			//
			Int32 tmpValue1 = tmpValue0;
			tmpValueKey = key + ".ItemCount";
			setting.SetValue(tmpValueKey, tmpValue1);
		}
	}
}
