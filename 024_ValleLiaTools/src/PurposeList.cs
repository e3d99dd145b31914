/*
 * Loads and holds a two-level catalogue of pipe and duct purposes read from an XML file.
 * PurposeList holds PurposeCategory entries, and each category holds PurposeItem entries; lookups
 * go by name, kind or display name. Load walks each Category element and its Item children, gives
 * every item a running OrderIndex across the whole file, and fills defaults for zero pen values
 * and empty display names. Static helpers map joint-mark subset names to list names and back, and
 * PurposeThermalInsulationTable turns an insulation key into default thickness values. Every
 * lookup scans in insertion order and returns the first match, so a duplicate name hides any later
 * entry with the same name.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using ValleLia.Math;

namespace ValleLia.Tools
{
	/// <summary>
	/// One purpose entry: drawing attributes such as pen color, widths and pattern, plus codes and
	/// a design height. All fields are public and can be changed after loading.
	/// </summary>
	public class PurposeItem
	{
		/// <summary>
		/// Load sets this from one counter that runs across all categories, so it follows file
		/// order over the whole list. Items built by the constructors keep 0.
		/// </summary>
		public int OrderIndex;
		public string Code;
		public string JointMarkSubSet;
		public string FlowDirection;
		public string Name;
		public string DisplayName;
		public string SectionMark;
		public string PurposeSymbol;
		public string BeBridgeCode;
		public Int16 PenColor;
		public Int16 SinglePenPattern;
		public Int16 SinglePenWidth;
		public Int16 PenWidth;
		public double DesignHeight;  // 設計目安高さを追加
		public bool IsInnerWeight;
		/// <summary>
		/// The insulation table methods treat any key of 0 or below as no insulation.
		/// </summary>
		public int ThermalInsulationKey;  // 断熱仕様キー

		///////////////////////////////////
		// 配管グループの固定のデータ
		public PurposeItem(bool duct)
		{
			// The duct and pipe fallbacks differ only in JointMarkSubSet, BeBridgeCode and Name.
			// DisplayName copies Name so that display-name lookups also find the fallback.
			if (duct) {
				Code = "";
				JointMarkSubSet = "スパイラル";
				PurposeSymbol = "";
				FlowDirection = "往き";
				SectionMark = "";
				BeBridgeCode = "0";
				PenWidth = 9;
				SinglePenPattern = 1;
				SinglePenWidth = 11;
				Name = "その他のダクト";
				PenColor = 7;
				DesignHeight = 0;
				IsInnerWeight = false;
				ThermalInsulationKey = 0;
				DisplayName = Name;
			} else {
				Code = "";
				JointMarkSubSet = "一般";
				PurposeSymbol = "";
				FlowDirection = "往き";
				SectionMark = "";
				BeBridgeCode = "A00";
				PenWidth = 9;
				SinglePenPattern = 1;
				SinglePenWidth = 11;
				Name = "その他の配管";
				PenColor = 7;
				DesignHeight = 0;
				IsInnerWeight = false;
				ThermalInsulationKey = 0;
				DisplayName = Name;
			}
		}
		/// <summary>
		/// Sets only the pen defaults, which are the same values Load applies again when an
		/// attribute reads as zero. The string fields stay null until something assigns them.
		/// </summary>
		public PurposeItem() // ファイルから読み込み用
		{
			PenWidth = 9;
			SinglePenWidth = 11;
			SinglePenPattern = 1;
		}
		///////////////////////////////////////////////
		// 区画表示の属性
		public int SectionMarkType
		{
			// Maps the section mark text to a code from 1 to 4; for example "排煙" gives 3. Null,
			// empty or unrecognised text gives 0.
			get {
				if (!string.IsNullOrEmpty(SectionMark)) {
					if (SectionMark == "給気") {
						return 1;
					} else if (SectionMark == "還気・排気") {
						return 2;
					} else if (SectionMark == "排煙") {
						return 3;
					} else if (SectionMark == "外気") {
						return 4;
					}
				}
				return 0;
			}
		}
	}
	/// <summary>
	/// 配管用途グループのクラスです
	/// </summary>
	public class PurposeCategory : System.Collections.IEnumerable
	{
		/// <summary>
		/// Keeps insertion order, which the index accessor and enumeration both follow.
		/// </summary>
		private List<PurposeItem> list;

		public string Name;
		public string Kind;
		public bool LookUp;
		public string GroupName;
		public string DisplayGroupName;
		public string DisplayName;

		///////////////////////////////////
		// グループの固定のデータ
		public PurposeCategory(bool duct):this()
		{
			// These category names match the Name of the fallback PurposeItem of the same kind.
			if (duct) {
				Name = "その他のダクト";
				Kind = "ダクト";
				LookUp = true;
				DisplayGroupName = Name;
			} else {
				Name = "その他の配管";
				Kind = "配管";
				LookUp = false;
				DisplayGroupName = Name;
			}
		}
		/// <summary>
		/// The duct constructor chains here, so the list exists before any Add.
		/// </summary>
		public PurposeCategory()
		{
			list = new List<PurposeItem>();
		}
		//アイテムにインデックス指定でアクセスします
		public PurposeItem this[int index]{
			get{
				// An index outside 0..Count-1 throws from List. GC.KeepAlive only keeps this
				// object reachable up to that point and does not change the returned value.
				PurposeItem item = list[index];
				GC.KeepAlive(this);
				return item;
			}
		}
		
		//アイテムに値指定でアクセスします
		public PurposeItem this[string key] {
			get {
				// Linear search that compares Name only, not DisplayName, and returns the first
				// match. It returns null when nothing matches, so callers must check for null.
				foreach (PurposeItem item in list) {
					if (item.Name == key) {
						GC.KeepAlive(this);
						return item;
					}
				}
				return null;
			}
		}
		//
		public int Count {
			get {
				int count = list.Count;
				GC.KeepAlive(this);
				return count;
			}
		}
		
		//アイテム追加です
		public void Add(PurposeItem item){
			list.Add(item);
			GC.KeepAlive(this);
		}
		/// <summary>
		/// Same scan as the string indexer, but against DisplayName and through this class's own
		/// enumerator. Load fills an empty DisplayName with Name, so a loaded item without a
		/// DisplayName attribute is found by its name.
		/// </summary>
		public PurposeItem GetPurposeItemToDisplayName(string displayName) {
			foreach (PurposeItem item in this) {
				if (item.DisplayName == displayName) {
					GC.KeepAlive(this);
					return item;
				}
			}
			GC.KeepAlive(this);
			return null;
		}
		//foreachをサポートする為の関数です
		public virtual System.Collections.IEnumerator GetEnumerator(){
			// Hands out the underlying List enumerator, so calling Add during a foreach makes the
			// next MoveNext throw InvalidOperationException.
			System.Collections.IEnumerator ie = list.GetEnumerator();
			GC.KeepAlive(this);
			return ie;
		}
	}
	/// <summary>
	/// 配管用途のクラスです
	/// </summary>
	public class PurposeList: System.Collections.IEnumerable
	{
		private List<PurposeCategory> list;
		
		public PurposeList(){
			list = new List<PurposeCategory>();
		}
		public PurposeCategory this[int index]{
			get{
				PurposeCategory item = list[index];
				GC.KeepAlive(this);
				return item;
			}
		}
		
		//アイテムに値指定でアクセスします
		public PurposeItem this[string key, string name] {
			// Two-step lookup: find the category by Name, then the item by Name. It returns null
			// if either step fails.
			get {
				PurposeCategory category = this[key];
				if (category != null) {
					PurposeItem item = category[name];
					GC.KeepAlive(this);
					return item;
				}
				GC.KeepAlive(this);
				return null;
			}
		}
		//アイテムに値指定でアクセスします
		public PurposeCategory this[string key] {
			// Matches on category Name only and returns the first hit, or null.
			get {
				foreach (PurposeCategory item in list) {
					if (item.Name == key) {
						GC.KeepAlive(this);
						return item;
					}
				}
				return null;
			}
		}
		//
		public int Count {
			get {
				int count = list.Count;
				GC.KeepAlive(this);
				return count;
			}
		}
		
		//アイテム追加です
		public void Add(PurposeCategory category){
			list.Add(category);
			GC.KeepAlive(this);
		}

		/// <summary>
		/// Returns false only when the document has no root element; errors from XmlDocument.Load
		/// propagate as exceptions. Results are appended to the existing contents, so a second call
		/// adds the categories again and restarts OrderIndex at 0.
		/// </summary>
		public bool Load(string fileName)
		{
			PurposeItem purpose;
			PurposeCategory category;
			XmlNodeList childNodes;
			XmlElement childElement;
			XmlElement element;
			XmlDocument pdoc;
			// Shared by all categories. For example, if the first category has 3 items, the second
			// category's first item gets OrderIndex 3.
			int count = 0;
			
			pdoc = new XmlDocument();
			
			pdoc.Load (fileName);
			
			element = pdoc.DocumentElement;
			
			if( element == null ){
				GC.KeepAlive(this);
				return false;
			}
			
			childNodes = element.ChildNodes;
			foreach( XmlNode childNode in  childNodes){
				// Skips comments, whitespace and text nodes, because only elements pass the cast.
				childElement = childNode as XmlElement;
				if( childElement != null ){
					string name;
					name = "Category";
					if (childElement.Name == name) {
						category = new PurposeCategory();
						category.Name = childElement.GetAttribute("Name");
						category.Kind = childElement.GetAttribute("Kind");
						category.LookUp = ValleLia.Math.StringConvert.ToBoolean(childElement.GetAttribute("LookUp"));
						category.GroupName = childElement.GetAttribute("GroupName");
						category.DisplayGroupName = childElement.GetAttribute("DisplayGroupName");
						category.DisplayName = childElement.GetAttribute("DisplayName");
						// 追加しておく
						Add(category);
						
						foreach( XmlNode childNode2 in  childElement.ChildNodes){
							// Reuses childElement. The outer loop reassigns it from childNode on
							// each pass, so overwriting it here does not disturb the outer
							// iteration.
							childElement = childNode2 as XmlElement;
							if( childElement != null ){
								string name2;
								name2 = "Item";
								if (childElement.Name == name2) {
									purpose = new PurposeItem();
									// Post-increment, so numbering starts at 0.
									purpose.OrderIndex = count++;
									purpose.Code = childElement.GetAttribute("Code");
									purpose.JointMarkSubSet = childElement.GetAttribute("JointMarkSubSet");
									purpose.PurposeSymbol = childElement.GetAttribute("PurposeSymbol");
									purpose.FlowDirection = childElement.GetAttribute("FlowDirection");
									purpose.SectionMark = childElement.GetAttribute("SectionMark");
									purpose.BeBridgeCode = childElement.GetAttribute("BeBridgeCode");
									purpose.PenWidth = ValleLia.Math.StringConvert.ToInt16(childElement.GetAttribute("PenWidth"));
									purpose.SinglePenWidth = ValleLia.Math.StringConvert.ToInt16(childElement.GetAttribute("SinglePenWidth"));
									purpose.SinglePenPattern = ValleLia.Math.StringConvert.ToInt16(childElement.GetAttribute("SinglePenPattern"));
									// The item name comes from the element's inner text, not from
									// an attribute.
									purpose.Name = childElement.InnerText;
									purpose.DisplayName = childElement.GetAttribute("DisplayName");
									purpose.PenColor = ValleLia.Math.StringConvert.ToInt16(childElement.GetAttribute("PenColor"));
									purpose.DesignHeight = ValleLia.Math.StringConvert.ToDouble(childElement.GetAttribute("DesignHeight"));
									purpose.IsInnerWeight = ValleLia.Math.StringConvert.ToBoolean(childElement.GetAttribute("IsInnerWeight"));
									purpose.ThermalInsulationKey = ValleLia.Math.StringConvert.ToInt16(childElement.GetAttribute("ThermalInsulationKey"));
									// 補正
									if (purpose.PenWidth == 0) {
										purpose.PenWidth = 9;
									}
									if (purpose.SinglePenWidth == 0) {
										purpose.SinglePenWidth = 11;
									}
									if (purpose.SinglePenPattern == 0) {
										purpose.SinglePenPattern = 1;
									}
									// With no DisplayName attribute, GetAttribute returns an empty
									// string, and the name is used instead.
									if (string.IsNullOrEmpty(purpose.DisplayName)) {
										purpose.DisplayName = purpose.Name;
									}
									// 追加しておく
									category.Add(purpose);
								}
							}
						}
					}
				}
			}
			GC.KeepAlive(this);
			return true;
		}
		/// <summary>
		/// Returns 0 both for a missing category or item and for the very first item in the file,
		/// so 0 cannot tell these cases apart.
		/// </summary>
		public int GetOrderIndex(string category, string name)
		{
			PurposeItem item = null;
			PurposeCategory item1 = this[category];
			if (item1 != null) {
				item = item1[name];
				GC.KeepAlive(this);
			} else {
				GC.KeepAlive(this);
			}
			if (item != null) {
				return item.OrderIndex;
			}
			return 0;
		}
		//foreachをサポートする為の関数です
		public virtual System.Collections.IEnumerator GetEnumerator(){
			System.Collections.IEnumerator ie = list.GetEnumerator();
			GC.KeepAlive(this);
			return ie;
		}
		/////////////////////////////////////////////////
		// 継ぎ目記号の名称リストを作成するルーチン
		public static string[] GetSymbolSubSetNames()
		{
			// Builds a new array on each call, so a caller may change the result without affecting
			// later calls. The first 17 entries are the plain names and the rest are vertical (竪)
			// variants.
			string[] symbolNames = new string[]{
				"一般",
				"排水",
				"排水2",
				"排水3",
				"汚水",
				"冷媒",
				"スパイラル3",
				"スパイラル1",
				"スパイラル2",
				"スパイラル",
				"弁類",
				"ダンパー類",
				"VAV・CAV",
				"キャンバス",
				"フランジ止め・金網 (間隔)",
				"フランジ止め・金網 (サイズ)",
				"消音エルボ",
				// 配管
				"一般(竪)",
				"排水(竪)",
				"排水2(竪)",
				"排水3(竪)",
				"汚水(竪)",
				"冷媒(竪)",
				"スパイラル3(竪)",
				"スパイラル1(竪)",
				"スパイラル2(竪)",
				"スパイラル(竪)",
				// ダクト判別
				"ダクトW(竪)",
				"ダクトH(竪)",
			};
			return symbolNames;
		}

		/// <summary>
		/// Every listed branch returns the exact string it matched, and the fallback returns text,
		/// so the output always equals the input. The spiral subset names have no branch here.
		/// </summary>
		public static string SymbolKeyNameToLanguageName(string text)
		{
			if (text == "ダクト1") {
				return "ダクト1";                        // saveしたデータ用                               
			} else if (text == "ダクト2") {
				return "ダクト2";                         // saveしたデータ用                               
			} else if (text == "ダクト3") {
				return "ダクト3";                         // saveしたデータ用                               
			} else if (text == "ダクト4") {
				return "ダクト4";                         // saveしたデータ用                               
			} else if (text == "一般") {
				return "一般";
			} else if (text == "排水") {
				return "排水";
			} else if (text == "排水2") {
				return "排水2";
			} else if (text == "排水3") {
				return "排水3";
			} else if (text == "汚水") {
				return "汚水";
			} else if (text == "冷媒") {
				return "冷媒";
												// スパイラル3～スパイラルは判別しない                
			} else if (text == "弁類") {
				return "弁類";
			} else if (text == "ダンパー類") {
				return "ダンパー類";
			} else if (text == "VAV・CAV") {
				return "VAV・CAV";
			} else if (text == "キャンバス") {
				return "キャンバス";
			} else if (text == "フランジ止め・金網 (間隔)") {
				return "フランジ止め・金網 (間隔)";
			} else if (text == "フランジ止め・金網 (サイズ)") {
				return "フランジ止め・金網 (サイズ)";
			} else if (text == "消音エルボ") {
				return "消音エルボ";
			}
			return text;
		}
		/// <summary>
		/// Same as SymbolKeyNameToLanguageName: each branch returns its matched string and anything
		/// else passes through unchanged.
		/// </summary>
		public static string LanguageNameToSymbolKeyName(string text)
		{
			if (text == "ダクト1") {
				return "ダクト1";							// saveされたデータ用                             
			} else if (text == "ダクト2") {
				return "ダクト2";							// saveされたデータ用                             
			} else if (text == "ダクト3") {
				return "ダクト3";							// saveされたデータ用                             
			} else if (text == "ダクト4") {
				return "ダクト4";							// saveされたデータ用                             
			} else if (text == "一般") {
				return "一般";
			} else if (text == "排水") {
				return "排水";
			} else if (text == "排水2") {
				return "排水2";
			} else if (text == "排水3") {
				return "排水3";
			} else if (text == "汚水") {
				return "汚水";
			} else if (text == "冷媒") {
				return "冷媒";
												// スパイラル3～スパイラルは除外                      
			} else if (text == "弁類") {
				return "弁類";
			} else if (text == "ダンパー類") {
				return "ダンパー類";
			} else if (text == "VAV・CAV") {
				return "VAV・CAV";
			} else if (text == "キャンバス") {
				return "キャンバス";
			} else if (text == "フランジ止め・金網 (間隔)") {
				return "フランジ止め・金網 (間隔)";
			} else if (text == "フランジ止め・金網 (サイズ)") {
				return "フランジ止め・金網 (サイズ)";
			} else if (text == "消音エルボ") {
				return "消音エルボ";
			}
			return text;
		}

		/// <summary>
		/// Maps the four spiral subset names to list names; for example, "スパイラル1" becomes "ダクト2".
		/// Any other text passes through unchanged.
		/// </summary>
		public static string SymbolSubSetNameToListName(string text)                                   
		{
			if (text == "スパイラル3") {
				return "ダクト1";                                                                 
			} else if (text == "スパイラル1") {
				return "ダクト2";                                                                 
			} else if (text == "スパイラル2") {
				return "ダクト3";                                                                 
			} else if (text == "スパイラル") {
				return "ダクト4";                                                                 
			}
			return text;
		}
		/// <summary>
		/// Exact inverse of SymbolSubSetNameToListName, so a round trip through the two methods
		/// restores any of the four spiral names.
		/// </summary>
		public static string ListNameToSymbolSubSetName(string text)
		{
			if (text == "ダクト1") {
				return "スパイラル3";                                                                 
			} else if (text == "ダクト2") {
				return "スパイラル1";                                                                 
			} else if (text == "ダクト3") {
				return "スパイラル2";                                                                 
			} else if (text == "ダクト4") {
				return "スパイラル";                                                                 
			}
			return text;
		}

		/// <summary>
		/// Searches only categories whose Kind matches. If the first such category lacks the name,
		/// the search moves on to later categories of the same kind.
		/// </summary>
		public PurposeItem GetPurposeItem(string kind, string name)
		{
			foreach (PurposeCategory item in list) {
				if (item.Kind == kind) {
					PurposeItem item2 = item[name];
					if (item2 != null) {
						GC.KeepAlive(this);
						return item2;
					}
				}
			}
			return null;
		}
		/// <summary>
		/// Returns the first category, in list order, that contains an item with this Name, or
		/// null.
		/// </summary>
		public PurposeCategory GetPurposeCategory(string purposeName)
		{
			foreach (PurposeCategory item in list) {
				PurposeItem item2 = item[purposeName];
				if (item2 != null) {
					GC.KeepAlive(this);
					return item;
				}
			}
			return null;
		}
		/// <summary>
		/// Compares DisplayGroupName, not the category's DisplayName field.
		/// </summary>
		public PurposeCategory GetPurposeCategoryToDisplayName(string displayName)
		{
			foreach (PurposeCategory item in list) {
				if (item.DisplayGroupName == displayName) {
					GC.KeepAlive(this);
					return item;
				}
			}
			return null;
		}
		/// <summary>
		/// Returns the first matching item's DisplayName. If nothing matches, it returns the input,
		/// so the caller always gets a non-null string when given one.
		/// </summary>
		public string GetDisplayNameOfPurposeType(string purposeType)
		{
			foreach (PurposeCategory item in list) {
				PurposeItem purpose = item[purposeType];
				if (purpose != null) {
					GC.KeepAlive(this);
					return purpose.DisplayName;
				}
			}
			GC.KeepAlive(this);
			return purposeType;
		}
	}
	/// <summary>
	/// 用途の断熱仕様
	/// </summary>
	public class PurposeThermalInsulationTable
	{
		// 断熱の初期値
		private const double size1_1 = 80;              // 設定サイズ以下
		private const double thermalT1_1 = 20;          // 断熱材の厚み
		private const double size1_2 = 150;             // 設定サイズ以上
		private const double thermalT1_2 = 25;          // 断熱材の厚み
		private const double oversize1 = 40;            // 140以上の 100角 100省スペース
		private const double size2_1 = 25;              // 設定サイズ以下
		private const double thermalT2_1 = 20;          // 断熱材の厚み
		private const double size2_2 = 50;              // 設定サイズ以上
		private const double thermalT2_2 = 30;          // 断熱材の厚み
		private const double oversize2 = 40;            // 140以上の 100角 100省スペース
		private const double size3_1 = 25;              // 設定サイズ以下
		private const double thermalT3_1 = 30;          // 断熱材の厚み
		private const double size3_2 = 200;             // 設定サイズ以上
		private const double thermalT3_2 = 40;          // 断熱材の厚み
		private const double oversize3 = 50;            // 200以上の 100角 100省スペース
		private const double size4_1 = 20;              // 設定サイズ以下
		private const double thermalT4_1 = 30;          // 断熱材の厚み
		private const double size4_2 = 100;             // 設定サイズ以上
		private const double thermalT4_2 = 40;          // 断熱材の厚み
		private const double oversize4 = 50;            // 190以上の 100角 100省スペース
		private const double size5_1 = 25;              // 設定サイズ以下
		private const double thermalT5_1 = 40;          // 断熱材の厚み
		private const double size5_2 = 80;             // 設定サイズ以上
		private const double thermalT5_2 = 50;          // 断熱材の厚み
		private const double oversize5 = 65;            // 220以上の 100角 100省スペース
		private const double oversize6 = 75;            // 300以上の 100角 100省スペース
		private const double oversize7 = 50;            // なし

		public PurposeThermalInsulationTable()
		{
		}
		/// <summary>
		/// Any positive key means insulation is added by default.
		/// </summary>
		public static bool GetDefalutIsAddInsulation(int key)
		{
			return key > 0;
		}
		/// <summary>
		/// Returns a new dictionary that maps a size threshold to an insulation thickness; for
		/// example, key 1 gives {80: 20, 150: 25}. Keys 5, 6, anything above 6 and anything at or
		/// below 0 all return an empty dictionary.
		/// </summary>
		public static Dictionary<double, double> GetDefalutSizeInsulationDic( int key)
		{
			Dictionary<double, double> dic = new Dictionary<double, double>();
			if (key<= 0) {
				return dic;
			}
			// Shifted by one, so key 1 lands in case 0.
			switch (key - 1) {
				case 0:
					// 一般	大阪 20(80以下-150以上25-100以下非保温)
					dic.Add(size1_1, thermalT1_1);
					dic.Add(size1_2, thermalT1_2);
					break;
				case 1:
					// 給気	大阪 20(25以下-50以上30-100以下非保温)
					dic.Add(size2_1, thermalT2_1);
					dic.Add(size2_2, thermalT2_2);
					break;
				case 2:
					// 給気	30(25以下-200以上40-100以下非保温)
					dic.Add(size3_1, thermalT3_1);
					dic.Add(size3_2, thermalT3_2);
					break;
				case 3:
					// 給気(ダブル)	仕様分類１ 30(20以下-100以上40-100以下非保温)
					dic.Add(size4_1, thermalT4_1);
					dic.Add(size4_2, thermalT4_2);
					break;
				case 4:
					// 給気(ダブル)	仕様分類２ 40(25以下-80以上50-100以下非保温)
					break;
				case 5:
					// 給気(ダブル)	仕様分類３ 50(26-149)
					break;
				default:
					break;
			}
			return dic;
		}
		/// <summary>
		/// Keys 1 to 6 return oversize1 to oversize6; for example, key 5 returns 65. Every other
		/// key returns 0.
		/// </summary>
		public static double GetDefalutOverSizeInsulation( int key)
		{
			if (key<= 0) {
				return 0;
			}
			switch (key - 1) {
				case 0:
					// 一般	大阪 20(80以下-150以上25-100以下非保温)
					return oversize1;
				case 1:
					// 給気	大阪 20(25以下-50以上30-100以下非保温)
					return oversize2;
				case 2:
					// 給気	30(25以下-200以上40-100以下非保温)
					return oversize3;
				case 3:
					// 給気(ダブル)	仕様分類１ 30(20以下-100以上40-100以下非保温)
					return oversize4;
				case 4:
					// 給気(ダブル)	仕様分類２ 40(25以下-80以上50-100以下非保温)
					return oversize5;
				case 5:
					// 給気(ダブル)	仕様分類３ 50(26-149)
					return oversize6;
				default:
					break;
			}
			return 0;
		}
	}
}
