/*
 * Holds one named property-export setting: a name, a comment, a list of entity names, a collection
 * of property infos, a header type, drawing-info settings and several boolean switches. The
 * constructor starts these at empty strings and collections, false switches and the PropertyItem
 * header type. Load and Save persist every member through a SettingsProvider, using keys made of
 * the caller's key plus a dot suffix, so the two methods must keep their suffixes in step. Clone
 * and Copy duplicate an instance. The Convert methods rewrite a loaded setting in place, mostly by
 * appending renamed entries to the entity-name list or by renaming or recategorising property
 * infos.
 */
using System;
using System.Collections.Specialized;
using System.Collections.Generic;

namespace	ValleLia.Tools
{
    /// <summary>
    /// 項目出力設定情報クラスを提供します。
    /// </summary>
    public class PropertyExportSetting
	{
		private string settingName;
		
		private string comment;
		
		/// <summary>
		/// Keeps insertion order and allows duplicates; the EntityNames getter returns this same
		/// object, so callers can change it directly.
		/// </summary>
		private System.Collections.Specialized.StringCollection entityNames;
		
		/// <summary>
		/// Load replaces this with a newly loaded instance, while Copy fills the existing instance
		/// through its own Copy method.
		/// </summary>
		private PropertyExportPropertyInfos propertyInfos;
		
		/// <summary>
		/// PropertyItem is both the constructor default and the fallback value that Load passes to
		/// GetEnum.
		/// </summary>
		private PropertyExportHeaderTypes headerType;
		
		private bool combineByStemCode;
		
		private bool showStemLink;
		
		private bool outputDrawingInfoToHeader;
		
		/// <summary>
		/// Copy replaces this with a clone of the source's instance, while Load fills the existing
		/// instance in place.
		/// </summary>
		private PropertyExportDrawingPropertyInfos drawingPropertyInfos;
		
		private bool isZoneSplit;
		
		private bool isBendSplit;
		
		/// <summary>
		/// Exposed as IsOutputNull but persisted under the ".OutputNull" suffix by both Load and
		/// Save.
		/// </summary>
		private bool outputNull;
		
		public PropertyExportSetting()
			: base()
		{
			// Strings start empty rather than null, matching the empty defaults that Load presets
			// before each GetValue.
			this.settingName = "";
			this.comment = "";
			this.entityNames = new System.Collections.Specialized.StringCollection();
			this.propertyInfos = new PropertyExportPropertyInfos();
			this.headerType = PropertyExportHeaderTypes.PropertyItem;
			this.combineByStemCode = false;
			this.showStemLink = false;
			this.outputDrawingInfoToHeader = false;
			this.drawingPropertyInfos = new PropertyExportDrawingPropertyInfos();
			this.isZoneSplit = false;
			this.isBendSplit = false;
			this.outputNull = false;
		}
		
		/// <summary>
		/// 項目出力設定情報名を取得・設定します。
		/// </summary>
		public string SettingName
		{
			get
			{
				return this.settingName;
			}
			set
			{
				this.settingName = value;
			}
		}
		
		/// <summary>
		/// コメントを取得・設定します。
		/// </summary>
		public string Comment
		{
			get
			{
				return this.comment;
			}
			set
			{
				this.comment = value;
			}
		}
		
		/// <summary>
		/// 機器名を取得します。
		/// </summary>
		public System.Collections.Specialized.StringCollection EntityNames
		{
			get
			{
				// Returns the live collection, not a copy, so adding or removing through it
				// changes this setting.
				return this.entityNames;
			}
		}
		
		/// <summary>
		/// 機器名を取得します。
		/// </summary>
		/// <param name="index">取得するindex</param>
		/// <returns>機器名</returns>
		public string get_EntityNames(int index)
		{
			// The index goes straight to the StringCollection indexer, so anything outside
			// 0..Count-1 throws ArgumentOutOfRangeException.
			string ret = this.entityNames[index];
			// GC.KeepAlive(this) only keeps this instance reachable up to this point and changes
			// no value; the same call follows most member accesses below.
			GC.KeepAlive(this);
			return ret;
		}
		
		/// <summary>
		/// 機器名の個数を取得します。
		/// </summary>
		public int EntityNamesCount
		{
			get
			{
				int ret = this.entityNames.Count;
				GC.KeepAlive(this);
				return ret;
			}
		}
		
		/// <summary>
		/// 項目名情報を取得します。
		/// </summary>
		/// <param name="index">取得するindex</param>
		[System.Runtime.CompilerServices.IndexerName("PropertyInfos")]
		public PropertyExportPropertyInfo this[int index]
		{
			get
			{
				PropertyExportPropertyInfo ret = this.propertyInfos[index];
				GC.KeepAlive(this);
				return ret;
			}
		}
		
		/// <summary>
		/// 項目名情報の個数を取得します。
		/// </summary>
		public int PropertyInfosCount
		{
			get
			{
				int ret = this.propertyInfos.Count;
				GC.KeepAlive(this);
				return ret;
			}
		}
		
		/// <summary>
		/// タイトル行項目を取得・設定します。
		/// </summary>
		public PropertyExportHeaderTypes HeaderType
		{
			get
			{
				return this.headerType;
			}
			set
			{
				this.headerType = value;
			}
		}
		
		/// <summary>
		/// 工事種別でまとめて出力するか否かを取得・設定します。
		/// </summary>
		public bool CombineByStemCode
		{
			// The MarshalAs attributes make the bool cross to unmanaged code as a one-byte value;
			// every bool property below carries the same pair.
			[return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
			get
			{
				return this.combineByStemCode;
			}
			[param: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
			set
			{
				this.combineByStemCode = value;
			}
		}
		
		/// <summary>
		/// 配管ルートリンクを表示するか否かを取得・設定します。
		/// </summary>
		public bool ShowStemLink
		{
			[return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
			get
			{
				return this.showStemLink;
			}
			[param: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
			set
			{
				this.showStemLink = value;
			}
		}
		
		/// <summary>
		/// 作図情報項目を出力するかを取得・設定します。
		/// </summary>
		public bool OutputDrawingInfoToHeader
		{
			[return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
			get
			{
				return this.outputDrawingInfoToHeader;
			}
			[param: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
			set
			{
				this.outputDrawingInfoToHeader = value;
			}
		}
		
		/// <summary>
		/// 作図情報項目出力設定情報を取得します。
		/// </summary>
		public PropertyExportDrawingPropertyInfos DrawingPropertyInfos
		{
			get
			{
				// Copy swaps in a different object, so a reference taken from this getter before a
				// Copy keeps pointing at the old drawing settings.
				return this.drawingPropertyInfos;
			}
		}
		
		/// <summary>
		/// ゾーンで分割するか否かを取得・設定します。
		/// </summary>
		public bool IsZoneSplit
		{
			[return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
			get
			{
				return this.isZoneSplit;
			}
			[param: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
			set
			{
				this.isZoneSplit = value;
			}
		}
		
		/// <summary>
		/// ベンド部と直部で分割するか否を取得・設定します。
		/// </summary>
		public bool IsBendSplit
		{
			[return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
			get
			{
				return this.isBendSplit;
			}
			[param: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
			set
			{
				this.isBendSplit = value;
			}
		}
		
		/// <summary>
		/// 出力対象外も出力するか否かを取得・設定します。
		/// </summary>
		public bool IsOutputNull
		{
			[return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
			get
			{
				return this.outputNull;
			}
			[param: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
			set
			{
				this.outputNull = value;
			}
		}
		
		/// <summary>
		/// 自身のインスタンスと同じ値を持つ複製を作成します。
		/// </summary>
		/// <returns>複製したインスタンス</returns>
		public PropertyExportSetting Clone()
		{
			// The clone starts from constructor defaults and Copy then overwrites every member. It
			// gets its own entity-name collection; how deeply the two info collections are
			// duplicated depends on their own Copy and Clone.
			PropertyExportSetting ret = new PropertyExportSetting();
			ret.Copy(this);
			return ret;
		}
		
		/// <summary>
		/// 指定されたオブジェクトの値で現在のインスタンスを初期化します。
		/// </summary>
		/// <param name="source">初期化に使用するオブジェクト</param>
		public void Copy(PropertyExportSetting source)
		{
			// source must not be null. Strings and flags are assigned directly.
			this.settingName = source.settingName;
			this.comment = source.comment;
			// Entity names are cleared and re-added one by one, so this list ends up equal to the
			// source's, in the same order and with the same duplicates.
			this.entityNames.Clear();
			StringEnumerator enumerator = source.entityNames.GetEnumerator();
			try {
				while (enumerator.MoveNext()) {
					string info = enumerator.Current;
					this.entityNames.Add(info);
				}
			}
			finally {
				System.IDisposable disposable = enumerator as System.IDisposable;
				if ((disposable != null)) {
					disposable.Dispose();
				}
			}
			// The property infos are copied into this instance's existing collection, whereas the
			// drawing infos below are replaced with a clone of the source's.
			this.propertyInfos.Copy(source.propertyInfos);
			this.headerType = source.headerType;
			this.combineByStemCode = source.combineByStemCode;
			this.showStemLink = source.showStemLink;
			this.outputDrawingInfoToHeader = source.outputDrawingInfoToHeader;
			this.drawingPropertyInfos = source.drawingPropertyInfos.Clone();
			this.isZoneSplit = source.isZoneSplit;
			this.isBendSplit = source.isBendSplit;
			this.outputNull = source.outputNull;
		}
		
		/// <summary>
		/// 設定情報を読み込みます。
		/// </summary>
		/// <param name="key">設定情報のキー</param>
		/// <param name="setting">設定情報を読み込むためのインスタンス</param>
		public void Load(string key, SettingsProvider setting)
		{
			// Reads members in the same order and under the same suffixes that Save writes. Each
			// value goes into a local preset to an empty string, zero or false, and is then
			// assigned through the matching property.
			int i;
			string entityName;
			PropertyExportPropertyInfos propertyInfos_loc_1;
			string info = null;
			string pSLoad_key;
			string pSLoad_key_2;
			string pSLoad_key_15;
			string pSLoad_key_16;
			string pSLoad_key_17;
			string pSLoad_key_18;
			string pSLoad_key_19;
			string pSLoad_key_20;
			string pSLoad_key_21;
			string pSLoad_key_22;
			string pSLoad_key_23;
			string pSLoad_key_24;
			string pSLoad_key_25;
			
			string temp_value = "";
			{
				pSLoad_key = key + ".SettingName";
				setting.GetValue(pSLoad_key, ref temp_value);
				this.SettingName = temp_value;
			}
			string temp_value_2 = null;
			temp_value_2 = "";
			{
				pSLoad_key_2 = key + ".Comment";
				setting.GetValue(pSLoad_key_2, ref temp_value_2);
				this.Comment = temp_value_2;
			}
			// Clearing first means that loading into an instance already in use does not append to
			// its old names.
			this.entityNames.Clear();
			int entityNamesSize = 0;
			{
				pSLoad_key_15 = key + ".EntityNamesCount";
				// The count is read before the entries. With key "S" and a stored count of 2, the
				// loop reads "S.EntityNames0" and "S.EntityNames1"; there is no separator before
				// the index. A count of zero or below reads nothing.
				setting.GetValue(pSLoad_key_15, ref entityNamesSize);
				i = 0;
				if ((0 < entityNamesSize)) {
					do {
						// Resetting to empty each round keeps the previous entry's text from being
						// the starting value of the next GetValue.
						info = "";
						{
							pSLoad_key_16 = key + ".EntityNames" + i;
							setting.GetValue(pSLoad_key_16, ref info);
							entityName = info;
						}
						// Each stored name passes through ConvertEntityName before it is added, so
						// some saved names come back in a different form.
						entityName = this.ConvertEntityName(entityName);
						this.AddEntityName(entityName);
						i = (i + 1);
					}
					while ((i < entityNamesSize));
				}
			}
			// A new collection is loaded and then assigned, so references to the previous
			// collection do not see the loaded infos.
			propertyInfos_loc_1 = new PropertyExportPropertyInfos();
			{
				pSLoad_key_17 = key + ".PropertyInfos";
				propertyInfos_loc_1.Load(pSLoad_key_17, setting);
				this.propertyInfos = propertyInfos_loc_1;
			}
			{
				pSLoad_key_18 = key + ".HeaderType";
				this.HeaderType = setting.GetEnum<PropertyExportHeaderTypes>(pSLoad_key_18, PropertyExportHeaderTypes.PropertyItem);
			}
			bool combineByStemCode_loc = false;
			{
				pSLoad_key_19 = key + ".CombineByStemCode";
				setting.GetValue(pSLoad_key_19, ref combineByStemCode_loc);
				this.CombineByStemCode = combineByStemCode_loc;
			}
			bool loc_9 = false;
			{
				pSLoad_key_20 = key + ".ShowStemLink";
				setting.GetValue(pSLoad_key_20, ref loc_9);
				this.ShowStemLink = loc_9;
			}
			bool loc_10 = false;
			{
				pSLoad_key_21 = key + ".OutputDrawingInfoToHeader";
				setting.GetValue(pSLoad_key_21, ref loc_10);
				this.OutputDrawingInfoToHeader = loc_10;
			}
			{
				pSLoad_key_22 = key + ".DrawingPropertyInfos";
				// Unlike the property infos, the drawing infos are loaded into the existing
				// instance.
				this.drawingPropertyInfos.Load(pSLoad_key_22, setting);
			}
			bool loc_12 = false;
			{
				pSLoad_key_23 = key + ".IsZoneSplit";
				setting.GetValue(pSLoad_key_23, ref loc_12);
				this.IsZoneSplit = loc_12;
			}
			bool loc_14 = false;
			{
				pSLoad_key_24 = key + ".IsBendSplit";
				setting.GetValue(pSLoad_key_24, ref loc_14);
				this.IsBendSplit = loc_14;
			}
			bool loc_16 = false;
			{
				// The suffix differs from the property name; Save writes the same suffix, so a
				// change to either method must be made in both.
				pSLoad_key_25 = key + ".OutputNull";
				setting.GetValue(pSLoad_key_25, ref loc_16);
				this.IsOutputNull = loc_16;
			}
			GC.KeepAlive(this);
		}
		
		/// <summary>
		/// 設定情報を保存します。
		/// </summary>
		/// <param name="key">設定情報のキー</param>
		/// <param name="setting">設定情報を保存するためのインスタンス</param>
		public void Save(string key, SettingsProvider setting)
		{
			// Writes each member under the suffix that Load reads. Example: names {"A","B"} under
			// key "S" become S.EntityNamesCount = 2, S.EntityNames0 = "A" and S.EntityNames1 =
			// "B". Load reads only as many entries as the count says, so any higher-numbered
			// entries already stored are never read back.
			StringEnumerator enumerator;
			int i;
			string entityName;
			System.IDisposable disposable;
			string pSSave_key;
			string pSSave_key_2;
			string pSSave_key_3;
			string pSSave_key_16;
			string pSSave_key_17;
			string pSSave_key_18;
			string pSSave_key_19;
			string pSSave_key_20;
			string pSSave_key_21;
			string pSSave_key_22;
			string pSSave_key_23;
			string pSSave_key_24;
			string pSSave_key_25;
			{
				string value = this.SettingName;
				pSSave_key = key + ".SettingName";
				setting.SetValue(pSSave_key, value);
			}
			{
				string value_2 = this.Comment;
				pSSave_key_2 = key + ".Comment";
				setting.SetValue(pSSave_key_2, value_2);
			}
			// The count is written before the indexed entries because Load relies on it to know
			// how many entries to read.
			int entityNamesSize = this.EntityNamesCount;
			{
				pSSave_key_16 = key + ".EntityNamesCount";
				setting.SetValue(pSSave_key_16, entityNamesSize);
			}
			i = 0;
			// i advances once per enumerated name, so each key index matches the name's position
			// in the list.
			enumerator = this.entityNames.GetEnumerator();
			try {
				while (enumerator.MoveNext()) {
					entityName = enumerator.Current;
					{
						pSSave_key_3 = key + ".EntityNames" + i;
						setting.SetValue(pSSave_key_3, entityName);
					}
					i = (i + 1);
				}
			}
			finally {
				disposable = enumerator as System.IDisposable;
				if ((disposable != null)) {
					disposable.Dispose();
				}
			}
			{
				pSSave_key_17 = key + ".PropertyInfos";
				this.propertyInfos.Save(pSSave_key_17, setting);
			}
			{
				pSSave_key_18 = key + ".HeaderType";
				// The enum is written as is, and Load reads it back through GetEnum.
				setting.SetValue(pSSave_key_18, this.HeaderType);
			}
			{
				bool value_18 = this.CombineByStemCode;
				pSSave_key_19 = key + ".CombineByStemCode";
				setting.SetValue(pSSave_key_19, value_18);
			}
			{
				bool value_19 = this.ShowStemLink;
				pSSave_key_20 = key + ".ShowStemLink";
				setting.SetValue(pSSave_key_20, value_19);
			}
			{
				bool value_20 = this.OutputDrawingInfoToHeader;
				pSSave_key_21 = key + ".OutputDrawingInfoToHeader";
				setting.SetValue(pSSave_key_21, value_20);
			}
			{
				pSSave_key_22 = key + ".DrawingPropertyInfos";
				this.drawingPropertyInfos.Save(pSSave_key_22, setting);
			}
			{
				bool value_21 = this.IsZoneSplit;
				pSSave_key_23 = key + ".IsZoneSplit";
				setting.SetValue(pSSave_key_23, value_21);
			}
			{
				bool value_22 = this.IsBendSplit;
				pSSave_key_24 = key + ".IsBendSplit";
				setting.SetValue(pSSave_key_24, value_22);
			}
			{
				bool value_23 = this.IsOutputNull;
				pSSave_key_25 = key + ".OutputNull";
				setting.SetValue(pSSave_key_25, value_23);
			}
			GC.KeepAlive(this);
		}
		
		/// <summary>
		/// バージョン2016への機器名を返します
		/// </summary>
		/// <param name="entityName">機器名</param>
		/// <returns>バージョン2016への機器名</returns>
		public string ConvertEntityName(string entityName)
		{
			// Rules are checked in order and the first match wins. A name that contains the
			// substring has every occurrence replaced, since String.Replace replaces all. Two
			// exact names map to fixed replacements, and any other name is returned unchanged.
			// entityName must not be null, because Contains is called on it.
			if (entityName.Contains("キュービクル")) {
				string retstr = entityName.Replace("キュービクル", "受変電設備");
				GC.KeepAlive(this);
				return retstr;
			}
			if ((entityName == "ゾーン")) {
				GC.KeepAlive(this);
				return "スペース.ゾーン";
			}
			if ((entityName == "配管.排水金具・防虫綱")) {
				GC.KeepAlive(this);
				return "配管.排水金具・防虫網";
			}
			return entityName;
		}
		
		/// <summary>
		/// 項目名情報を追加します。
		/// </summary>
		/// <param name="info">追加する項目名情報</param>
		public void AddPropertyInfo(PropertyExportPropertyInfo info)
		{
			// Appends without a duplicate check; ContainsInfo can be used to test first.
			this.propertyInfos.Add(info);
			GC.KeepAlive(this);
		}
		
		/// <summary>
		/// 機器名を追加します。
		/// </summary>
		/// <param name="names">追加する機器名</param>
		public void AddEntityName(System.Collections.Specialized.StringCollection names)
		{
			// Appends every name in order, with no duplicate check and without passing names
			// through ConvertEntityName.
			StringEnumerator enumerator = names.GetEnumerator();
			try {
				while (enumerator.MoveNext()) {
					string entityName = enumerator.Current;
					this.entityNames.Add(entityName);
				}
			}
			finally {
				System.IDisposable disposable = enumerator as System.IDisposable;
				if ((disposable != null)) {
					disposable.Dispose();
				}
			}
			GC.KeepAlive(this);
		}
		
		/// <summary>
		/// 機器名を追加します。
		/// </summary>
		/// <param name="name">追加する機器名</param>
		public void AddEntityName(string name)
		{
			this.entityNames.Add(name);
			GC.KeepAlive(this);
		}
		
		/// <summary>
		/// 項目名情報を削除します。
		/// </summary>
		/// <param name="index">削除するindex</param>
		public void RemoveAtPropertyInfo(int index)
		{
			int size = this.propertyInfos.Count;
			GC.KeepAlive(this);
			// size >= index + 1 is the same as index < size. Example: with 3 infos, index 2
			// removes the last one, while index 3 or -1 does nothing instead of throwing.
			if (((index >= 0) && (size >= (index + 1)))) {
				this.propertyInfos.RemoveAt(index);
				GC.KeepAlive(this);
			}
		}
		
		/// <summary>
		/// 項目名情報をクリアします。
		/// </summary>
		public void ClearPropertyInfos()
		{
			this.propertyInfos.Clear();
			GC.KeepAlive(this);
		}
		
		/// <summary>
		/// 機器名をクリアします。
		/// </summary>
		public void ClearEntityNames()
		{
			this.entityNames.Clear();
			GC.KeepAlive(this);
		}
		
		/// <summary>
		/// 指定した機器名を含んでいるか否かを返します。
		/// </summary>
		/// <param name="name">含んでいるかを調べる機器名</param>
		/// <returns>含んでいるならtrue、含んでいないならfalse</returns>
		[return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
		public bool ContainsEntityName(string name)
		{
			// StringCollection.Contains is an exact, case-sensitive string comparison.
			bool retb = this.entityNames.Contains(name);
			GC.KeepAlive(this);
			return retb;
		}
		
		/// <summary>
		/// 指定した項目出力設定情報を含んでいるか否かを返します。
		/// </summary>
		/// <param name="sourceInfo">含んでいるかを調べる項目出力設定情報</param>
		/// <returns>含んでいるならtrue、含んでいないならfalse</returns>
		[return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
		public bool ContainsInfo(PropertyExportPropertyInfo sourceInfo)
		{
			bool retb = propertyInfos.ContainsInfo(sourceInfo);
			GC.KeepAlive(this);
			return retb;
		}
		
		/// <summary>
		/// バージョン2016へのプロパティ名を変換します。
		/// </summary>
		public void Convert2016()
		{
			// The add happens before the removal loop, which later removes the bend-pipe curved
			// entry itself. A setting that listed only that entry therefore still ends with the
			// plain curved-pipe entry.
			if ((entityNames.Contains("配管.ベンド配管(曲部)") && !entityNames.Contains("配管.配管(曲部)"))) {
				entityNames.Add("配管.配管(曲部)");
			}
			string[] convertEntity = new string[5];
			convertEntity[0] = "冷媒管(直部)";
			convertEntity[1] = "ベンド配管(直部)";
			convertEntity[2] = "配管(可とう配管)";
			convertEntity[3] = "ベンド配管(曲部)";
			convertEntity[4] = "冷媒管(曲部)";
			int i = 0;
			if ((0 < convertEntity.Length)) {
				do {
					// Each suffix gets the "配管." prefix. StringCollection.Remove drops only the
					// first occurrence, so a name listed twice keeps one copy.
					string entity = convertEntity[i];
					{
						if (entityNames.Contains("配管." + entity)) {
							entityNames.Remove("配管." + entity);
						}
					}
					i = (i + 1);
				}
				while ((i < convertEntity.Length));
			}
			GC.KeepAlive(this);
		}
		
		/// <summary>
		/// 2018SP1_Rev4_2における変更を行う
		/// </summary>
		public void Convert2018SP1Rev4_2()
		{
			List<string> entityNameList = new List<string>();
			// Additions are collected in a separate list first: adding to entityNames inside this
			// foreach would change the collection being enumerated, and the enumerator rejects
			// that with InvalidOperationException.
			foreach (string entityName in entityNames) {
				if ((entityName.IndexOf("その他") != -1)) {
					// Each matching name yields two new names, each with every occurrence of the
					// substring replaced. The original stays in the list, and running the method
					// again adds the same pair again.
					entityNameList.Add(entityName.Replace("その他", "制気口(丸)"));
					entityNameList.Add(entityName.Replace("その他", "制気口(角)"));
				}
			}
			int i = 0;
			if ((0 < entityNameList.Count)) {
				do {
					string entityName = entityNameList[i];
					{
						entityNames.Add(entityName);
						GC.KeepAlive(this);
					}
					i = (i + 1);
				}
				while ((i < entityNameList.Count));
			}
			GC.KeepAlive(this);
		}
		
		/// <summary>
		/// プロパティ名の「布設」を「敷設」に変更する
		/// </summary>
		public void ConvertPropertyNameConstructDivision()
		{
			int i = 0;
			PropertyExportPropertyInfo tempInfo;
			int comparValue_loc;
			int comparValue = this.propertyInfos.Count;
			GC.KeepAlive(this);
			if ((0 < comparValue)) {
				do {
					// Only infos whose category is exactly "配線" have every occurrence of the old
					// word in PropertyName replaced. The count is read again after each step.
					tempInfo = this.propertyInfos[i];
					GC.KeepAlive(this);
					if ((tempInfo.CategoryName == "配線")) {
						tempInfo.PropertyName = tempInfo.PropertyName.Replace("布設", "敷設");
					}
					i = (i + 1);
					comparValue_loc = this.propertyInfos.Count;
					GC.KeepAlive(this);
				}
				while ((i < comparValue_loc));
			}
			GC.KeepAlive(this);
		}
		
		/// <summary>
		/// 電気器具の項目をコンセントとスイッチに変更する
		/// </summary>
		public void ConvertOutletSwitch2020()
		{
			int i;
			List<string> entityNameList = new List<string>();
			// Each name containing the substring produces two additions, one for each replacement
			// word. Originals are kept, and the same two-phase collect-then-add pattern avoids
			// changing entityNames while it is being enumerated.
			foreach (string entityName in entityNames) {
				if ((entityName.IndexOf("電気器具") != -1)) {
					entityNameList.Add(entityName);
				}
			}
			i = 0;
			if ((0 < entityNameList.Count)) {
				do {
					string entityName3;
					string entityName2;
					{
						entityName3 = entityNameList[i].Replace("電気器具", "コンセント");
						entityNames.Add(entityName3);
						GC.KeepAlive(this);
					}
					{
						entityName2 = entityNameList[i].Replace("電気器具", "スイッチ");
						entityNames.Add(entityName2);
						GC.KeepAlive(this);
					}
					i = (i + 1);
				}
				while ((i < entityNameList.Count));
			}
			GC.KeepAlive(this);
		}
		
		/// <summary>
		/// 防振架台の項目を機械基礎に変更する
		/// </summary>
		public void ConvertMachineFoundation2020()
		{
			int i;
			List<string> entityNameList = new List<string>();
			foreach (string entityName in entityNames) {
				// ConvertFrameBase2021 matches the same substring with a different replacement, so
				// if both methods run, each matching name gains two new entries.
				if ((entityName.IndexOf("防振架台") != -1)) {
					entityNameList.Add(entityName);
				}
			}
			i = 0;
			if ((0 < entityNameList.Count)) {
				do {
					string entityName;
					{
						entityName = entityNameList[i].Replace("防振架台", "機械基礎");
						entityNames.Add(entityName);
						GC.KeepAlive(this);
					}
					i = (i + 1);
				}
				while ((i < entityNameList.Count));
			}
			GC.KeepAlive(this);
		}
		
		/// <summary>
		/// 支持新規追加時の変換
		/// </summary>
		/// <param name="entityInfos">機器情報</param>
		public void ConvertSupport2020SP1(EntityInfos entityInfos)
		{
			System.Collections.Generic.IEnumerator<string> enumerator;
			string ID;
			string targetID;
			string viewName;
			// A null entityInfos makes this method do nothing. Otherwise the current names are
			// mapped to IDs, and each of eight known IDs selects a target: three plate IDs lead to
			// the steel-plate ID, four bracket IDs to the support-steel ID, and one machine
			// support ID to the U-bolt ID.
			if ((entityInfos != null)) {
				StringCollection ids = entityInfos.GetIDs(entityNames);
				{
					enumerator = ids.GetEnumerator();
					try {
						while (enumerator.MoveNext()) {
							ID = enumerator.Current;
							targetID = null;
							if ((ID == "General.Plate.GussetPlate")) {
								targetID = "Facility.SteelPlate.SteelPlate";
							}
							else if ((ID == "General.Plate.RibRectanglePlate")) {
								targetID = "Facility.SteelPlate.SteelPlate";
							}
							else if ((ID == "General.Plate.RibTrianglePlate")) {
								targetID = "Facility.SteelPlate.SteelPlate";
							}
							else if ((ID == "General.Bracket.WallHorizonBracket")) {
								targetID = "Facility.Support.SupportSteel";
							}
							else if ((ID == "General.Bracket.WallVerticalBracket")) {
								targetID = "Facility.Support.SupportSteel";
							}
							else if ((ID == "General.Bracket.Counter")) {
								targetID = "Facility.Support.SupportSteel";
							}
							else if ((ID == "General.Bracket.HandingHardware")) {
								targetID = "Facility.Support.SupportSteel";
							}
							else if ((ID == "Facility.Machine.Support")) {
								targetID = "Facility.UBolt.UBolt";
							}
							// The target's display name is added only if entityInfos knows the
							// target and the name is not already listed. Several source IDs that
							// share one target therefore add it once, and a repeat run adds
							// nothing new.
							if (((targetID != null) && entityInfos.Contains(targetID))) {
								viewName = entityInfos[targetID].DisplayFullName;
								if ((ContainsEntityName(viewName) == false)) {
									AddEntityName(viewName);
								}
							}
						}
					}
					finally {
						System.IDisposable disposable = enumerator as System.IDisposable;
						if ((disposable != null)) {
							disposable.Dispose();
						}
					}
					GC.KeepAlive(this);
				}
			}
		}
		
		/// <summary>
		/// 「消音エルボ」を「消音器」に変換
		/// </summary>
		public void ConvertSilencer2021()
		{
			int i;
			List<string> entityNameList = new List<string>();
			foreach (string entityName in entityNames) {
				// Matching uses a substring search, so every name that contains the old word is
				// copied with the new word; the original entries remain.
				if ((entityName.IndexOf("消音エルボ") != -1)) {
					entityNameList.Add(entityName);
				}
			}
			i = 0;
			if ((0 < entityNameList.Count)) {
				do {
					string entityName;
					{
						entityName = entityNameList[i].Replace("消音エルボ", "消音器");
						entityNames.Add(entityName);
						GC.KeepAlive(this);
					}
					i = (i + 1);
				}
				while ((i < entityNameList.Count));
			}
			GC.KeepAlive(this);
		}
		
		/// <summary>
		/// 「防振架台」を「架台」に変換
		/// </summary>
		public void ConvertFrameBase2021()
		{
			int i;
			List<string> entityNameList = new List<string>();
			foreach (string entityName in entityNames) {
				// Same collect-then-add pattern as ConvertMachineFoundation2020, on the same
				// substring with a shorter replacement.
				if ((entityName.IndexOf("防振架台") != -1)) {
					entityNameList.Add(entityName);
				}
			}
			i = 0;
			if ((0 < entityNameList.Count)) {
				do {
					string entityName;
					{
						entityName = entityNameList[i].Replace("防振架台", "架台");
						entityNames.Add(entityName);
						GC.KeepAlive(this);
					}
					i = (i + 1);
				}
				while ((i < entityNameList.Count));
			}
			GC.KeepAlive(this);
		}
		
		/// <summary>
		/// 継手が含まれる場合に配管モジュールの項目を追加する
		/// </summary>
		/// <param name="entityInfos">機器情報</param>
		public void ConvertModule2023(EntityInfos entityInfos)
		{
			// A null entityInfos makes this method do nothing.
			if ((entityInfos != null)) {
				StringCollection ids;
				string viewName;
				System.Collections.Specialized.StringCollection cache_entityNames = entityNames;
				ids = entityInfos.GetIDs(cache_entityNames);
				// The pipe-module display name is added only when the IDs of the current names
				// include the joint ID and do not already include the pipe-module ID.
				if ((ids.Contains("Facility.Joint.Joint") && (ids.Contains("System.Module.Pipe") == false))) {
					viewName = entityInfos["System.Module.Pipe"].DisplayFullName;
					entityNames.Add(viewName);
					GC.KeepAlive(this);
				}
				GC.KeepAlive(this);
			}
		}
		
		/// <summary>
		/// プロパティ名称の置き換えを実施する
		/// </summary>
		public void ConvertPrpertyName2024()
		{
			int i = 0;
			PropertyExportPropertyInfo tempInfo;
			int comparValue_loc;
			char[] splitArray = new char[1];
			splitArray[0] = '|';
			StringCollection relativeHeight = new StringCollection();
			// Splitting on '|' gives one height-related property name per piece. Matching against
			// them is exact, so full-width characters such as the "ｍ" in "[ｍ]" must match as
			// written.
			relativeHeight.AddRange(@"基準フロア|シャフト|高さ|天端高さ|天端高さ(上側)|天端高さ(下側)|下端高さ|天端高さ(保温含む)|下端高さ(保温含む)|下端高さ(耐火被覆含む)|基準フロア(上流側)|高さ(上流側)|天端高さ(上流側)|下端高さ(上流側)|天端高さ(保温含む)(上流側)|下端高さ(保温含む)(上流側)|基準フロア(下流側)|高さ(下流側)|天端高さ(下流側)|下端高さ(下流側)|天端高さ(保温含む)(下流側)|下端高さ(保温含む)(下流側)|梁下の高さ|梁下の高さ(上側)|梁下の高さ(下側)|梁下の最低高さ|梁下の最低高さ(上側)|梁下の最低高さ(下側)|高さ[ｍ]|天端高さ[ｍ]|下端高さ[ｍ]|天端高さ(保温含む)[ｍ]|下端高さ(保温含む)[ｍ]|下端高さ(耐火被覆含む)[ｍ]|ボックス天端高さ|ボックス下端高さ|FL高さ|FL天端高さ|FL下端高さ|FL天端高さ(保温含む)|FL下端高さ(保温含む)|基準フロア高さ|基準フロア天端高さ|基準フロア下端高さ|基準フロア天端高さ(保温含む)|基準フロア下端高さ(保温含む)".Split(splitArray));
			{
				int comparValue = this.propertyInfos.Count;
				GC.KeepAlive(this);
				if ((0 < comparValue)) {
					do {
						tempInfo = this.propertyInfos[i];
						GC.KeepAlive(this);
						// Only infos in the "サイズとルート" category whose name is in the list move to
						// "フロアと高さ". Example: an info named "高さ" in that category is moved, while
						// the same name in any other category is left alone.
						if ((tempInfo.CategoryName == "サイズとルート")) {
							if (relativeHeight.Contains(tempInfo.PropertyName)) {
								tempInfo.CategoryName = "フロアと高さ";
							}
						}
						i = (i + 1);
						comparValue_loc = this.propertyInfos.Count;
						GC.KeepAlive(this);
					}
					while ((i < comparValue_loc));
				}
				GC.KeepAlive(this);
			}
		}
	}
}
