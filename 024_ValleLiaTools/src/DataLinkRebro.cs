/*
 * Holds one data link search definition: the target direction filter, parts and marker search
 * settings, the ordered list of pairing property IDs, the search type and keyword, and the
 * recently applied property items. The constructor fills every field with data-link defaults, and
 * Clone and IsEquals build on that to copy and compare field by field. Each Read/Write pair stores
 * the same layout under a caller-supplied key prefix, with nested objects under sub-prefixes such
 * as "Target." and "PartsSearch.". Convert is meant to run after reading older data, because it
 * rewrites stored property IDs and item categories to the current naming.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;

namespace ValleLia.Tools
{
    /// <summary>
    /// データリンク定義クラス
    /// - データリンクリクエストメッセージのペイロード定義クラスです。
    /// </summary>
    [System.Serializable]
    public class DataLinkRebro
    {
        /// <summary>
        /// データリンクの検索種類
        /// </summary>
        public enum SearchTypes
        {
            /// <summary>
            /// Declaration order gives ForwardMatch, ExactMatch and PartialMatch the values 0, 1
            /// and 2, and SearchTypeIndex and the settings-provider Write depend on that order.
            /// </summary>
            ForwardMatch, 	/// <summary>前方一致</summary>
            ExactMatch, 	/// <summary>完全一致</summary>
            PartialMatch,   /// <summary>部分一致</summary>
        }

        // ----------------------------------------------------------------------------
        #region プロパティ

        DataLinkTarget	dataLinkTarget;				/// <summary>仕上りデータリンク方向定義フィルター</summary>
        PartsSearchSettings	partsSearchSettings;	/// <summary>部品検索設定（データリンク用）</summary>
        MarkerFilterSetting	markerTarget;			/// <summary>マーカーフィルター</summary>
        MarkerSearchSettings markerSearchSettings;	/// <summary>マーカー検索設定</summary>
        /// <summary>
        /// The constructor and SetDefaultKeyPropertyID leave one entry here, and KeyPropertyID
        /// reads index 0. That makes an empty list a failure case for that accessor.
        /// </summary>
        List<string>		keyPropertyIDs;			/// <summary>ペアリング用属性ID配列</summary>
        /// <summary>
        /// This is a field rather than a property so that the dictionary Read can pass it by ref to
        /// ReadEnum.
        /// </summary>
        SearchTypes	SearchType;						/// <summary>検索種類で定義</summary>
        public string	SearchKeyWord;				/// <summary>検索キーワード（検索で使用するキーワード）</summary>
        public bool     IsPartsInfoOnly;            /// <summary>ペアリング用属性IDを物件情報に限る</summary>
        /// <summary>
        /// Entries are compared by position in IsEquals, so the order of this list matters for
        /// equality.
        /// </summary>
        public List<PropertyItem>	PrevPropertyItems;	/// <summary>直近で適用した属性のリスト</summary>

        /// <summary>仕上りデータリンク方向定義フィルター</summary>
        public DataLinkTarget Target {
            get{ return dataLinkTarget; }
            set{ dataLinkTarget = value; }
        }

        /// <summary>マッチさせる型</summary>
        /// <remarks>今回は書き換えたい方の仕上りを変えたいので、逆の型を設定する</remarks>
        public SearchTypes MatchType {
            get {
                // ExactMatch and PartialMatch are swapped and ForwardMatch passes through, so a
                // stored ExactMatch reads back here as PartialMatch.
                var a = GetCorrectType (SearchType);
                // GC.KeepAlive only keeps this instance reachable until this point and does not
                // change the returned value. The same call appears throughout the class.
                System.GC.KeepAlive(this);
                return a;
            }
        }

        /// <summary>部品検索設定</summary>
        public PartsSearchSettings SearchProperty { get{ return partsSearchSettings; } }

        /// <summary>マーカーフィルター</summary>
        public MarkerFilterSetting MarkerTarget {
            get{ return markerTarget; }
            set{ markerTarget = value; }
        }

        /// <summary>マーカー検索設定</summary>
        public MarkerSearchSettings MarkerSearchingSettings {
            get{ return markerSearchSettings; }
        }

        /// <summary>ペアリング用属性ID配列</summary>
        public List<string> KeyPropertyIDs { 
            get{ return keyPropertyIDs; }
        }

        /// <summary>KeyPropertyIDs[0]のアクセサ</summary>
        /// <remarks>複数指定になったので、Getterを残しているのはBackCompatibleのためだけです。
        /// （最近は、keyPropertyIDsという複数指定できるListを使うようになるので、
        ///   検索で選択されている属性を見つけるなら、KeyPropertyIDs[0]で大丈夫です。）</remarks>
        public string KeyPropertyID
        { 
            get{ 
                // The list must hold at least one ID, because index 0 on an empty List throws
                // ArgumentOutOfRangeException.
                var a = keyPropertyIDs[0];
                System.GC.KeepAlive(this);
                return a;
            }
            set{ 
                // The setter replaces the first ID in place. It never adds one, so an empty list
                // throws here as well.
                keyPropertyIDs[0] = value; 
                System.GC.KeepAlive(this);
            }
        }

        /// <summary>データリンクのコンボボックスのインデックスプロパティ</summary>
        /// <remarks>現在の検索種類に対応したインデックスを表すプロパティ。</remarks>
        public uint SearchTypeIndex { 
            get{
                // The getter maps the enum back to the combo box position 0, 1 or 2.
                if (SearchType == SearchTypes.ForwardMatch) { return 0; }
                return (SearchType == SearchTypes.ExactMatch) ? 1u : 2u;
            }
            set{
                // Any value of 2 or more becomes PartialMatch, so setting 7 yields PartialMatch
                // and reading it back gives 2.
                if (value == 0)			{ SearchType = SearchTypes.ForwardMatch; }
                else if (value == 1)	{ SearchType = SearchTypes.ExactMatch; }
                else					{ SearchType = SearchTypes.PartialMatch; }
            }
        }

        #endregion
        // ----------------------------------------------------------------------------

        #region 関数群

        // ----------------------------
        #region New、Clone、IsEquals、Serialize/Deserialize

        /// <summary>
        /// コンストラクタ
        /// - データメンバの初期化
        /// </summary>
        public DataLinkRebro()
        {
            dataLinkTarget	= new DataLinkTarget();
            partsSearchSettings = PartsSearchSettings.CreateDefaultPartsSearchSettingsOfDataLink();
            markerTarget = new MarkerFilterSetting();
            markerSearchSettings = MarkerSearchSettings.DefaultMarkerSearchSettingsOfDataLink();
            
            keyPropertyIDs = new List<string>();
            // After this call a new instance starts with exactly one key ID, "Parts.PartsCode".
            SetDefaultKeyPropertyID();

            SearchKeyWord	= "";
            SearchType		= SearchTypes.ForwardMatch;
            IsPartsInfoOnly	= true;
            PrevPropertyItems	= new List<PropertyItem>();
        }

        /// <summary>
        /// 自己複製
        /// </summary>
        /// <returns>データリンク検索設定クラス</returns>
        public DataLinkRebro Clone()
        {
            // The copy begins with constructor defaults, and every field is then overwritten from
            // this instance.
            DataLinkRebro obj = new DataLinkRebro();
            
            obj.SearchKeyWord = SearchKeyWord;
            // The constructor already added the default ID, so without this Clear the copy would
            // hold that ID in front of the copied ones.
            obj.keyPropertyIDs.Clear();
            obj.keyPropertyIDs.AddRange (keyPropertyIDs);
            
            // Nested settings are cloned, so later edits to the copy do not reach the original.
            obj.dataLinkTarget = dataLinkTarget.Clone();
            obj.partsSearchSettings = partsSearchSettings.Clone();
            obj.markerTarget = markerTarget.Clone();
            obj.markerSearchSettings = markerSearchSettings.Clone();

            obj.SearchType = SearchType;
            obj.IsPartsInfoOnly = IsPartsInfoOnly;
            
            // Fresh PropertyItem objects are built here, so the two lists never share item
            // instances.
            foreach (var x in PrevPropertyItems) {
                PropertyItem a = new PropertyItem();
                a.Category = x.Category;
                a.Name = x.Name;
                obj.PrevPropertyItems.Add (a);
            }
            
            System.GC.KeepAlive(this);
            return obj;
        }

        /// <summary>等価判定</summary>
        /// <param name="searchSetting">比較対象</param>
        /// <returns>true:等価</returns>
        public bool IsEquals (DataLinkRebro searchSetting)
        {
            // A null argument is treated as not equal rather than throwing.
            if (searchSetting == null) {
                return false;	// 無効なハンドル
            }

            // Comparison stops at the first difference, checking nested settings first and plain
            // fields after.
            if (!this.dataLinkTarget.IsEquals (searchSetting.dataLinkTarget)) {
                System.GC.KeepAlive(this);
                return false;
            }

            if (!this.partsSearchSettings.IsEquals (searchSetting.partsSearchSettings)) {
                System.GC.KeepAlive(this);
                return false;
            }

            if (!this.markerTarget.IsEquals (searchSetting.markerTarget)) {
                System.GC.KeepAlive(this);
                return false;
            }

            if (!this.markerSearchSettings.IsEquals (searchSetting.markerSearchSettings)) {
                System.GC.KeepAlive(this);
                return false;
            }

            if (this.keyPropertyIDs.Count != searchSetting.keyPropertyIDs.Count) {
                System.GC.KeepAlive(this);
                return false;
            }
            
            // IDs are compared position by position, so ["A","B"] and ["B","A"] are unequal even
            // though they hold the same IDs.
            for (int i = 0; i < this.keyPropertyIDs.Count; i++) {
                if (this.keyPropertyIDs[i] != searchSetting.keyPropertyIDs[i]) {
                    return false;
                }
            }

            if (this.SearchType != searchSetting.SearchType) {
                return false;
            }

            if (this.SearchKeyWord != searchSetting.SearchKeyWord) {
                System.GC.KeepAlive(this);
                return false;
            }

            if (this.IsPartsInfoOnly != searchSetting.IsPartsInfoOnly) {
                return false;
            }

            if (this.PrevPropertyItems.Count != searchSetting.PrevPropertyItems.Count) {
                System.GC.KeepAlive(this);
                return false;
            }
            
            for (int i = 0; i < this.PrevPropertyItems.Count; i++) {
                // Items compare by Category and Name at the same index, so the lists must match in
                // both order and content.
                if (!this.PrevPropertyItems[i].IsEquals (searchSetting.PrevPropertyItems[i])) {
                    return false;
                }
            }

            System.GC.KeepAlive(this);
            return true;
        }

        /// <summary>データの読込み（シリアライズ用）</summary>
        /// <param name="settingsProvider">辞書オブジェクト</param>
        /// <param name="key">辞書オブジェクトから値を取得する際のキー文字列</param>
        public void Read (SettingsProvider settingsProvider, string key)
        {
            // Nested objects read under extended prefixes. With key "DL.", the target reads keys
            // starting "DL.Target." and the parts settings read "DL.PartsSearch.".
            dataLinkTarget.Read (settingsProvider, key + "Target" + ".");
            partsSearchSettings.ReadOfDataLink (settingsProvider, key + "PartsSearch" + ".");
            markerTarget.Read (settingsProvider, key + "MarkerTarget" + ".");
            markerSearchSettings.Read (settingsProvider, key + "MarkerSearch" + ".");

            string a = "";
            settingsProvider.GetValue (key + "SearchKeyWord", ref a);
            this.SearchKeyWord = a;

            keyPropertyIDs.Clear();
            int count = 0;
            settingsProvider.GetValue (key + "KeyPropertyIDsCount", ref count);
            // A missing or zero count restores the default "Parts.PartsCode" entry, so this path
            // never leaves the ID list empty.
            if (count == 0) {
                SetDefaultKeyPropertyID();
            } else {
                string s = null;
                for (int i = 0; i < count; i++) {
                    s = "";
                    // IDs are stored as key+"KeyPropertyIDs.0", key+"KeyPropertyIDs.1" and so on.
                    // Each one is added whatever value comes back, including an empty string.
                    settingsProvider.GetValue (key + "KeyPropertyIDs." + i, ref s);
                    keyPropertyIDs.Add (s);
                }
            }
            // ForwardMatch is passed as the fallback value for this read.
            this.SearchType = settingsProvider.GetEnum<SearchTypes> (key + "SearchType", SearchTypes.ForwardMatch);
            var c = false;
            settingsProvider.GetValue (key + "IsPartsInfoOnly", ref c);
            this.IsPartsInfoOnly = c;

            this.PrevPropertyItems.Clear();

            var prefix = key + "PrevPropertyItems" + ".";
            
            int itemCount = 0;
            // The stored Count sets how many indexed entries are visited. Entries missing from the
            // store are not detected separately.
            settingsProvider.GetValue (prefix + "Count", ref itemCount);
            
            for (int i = 0; i < itemCount; i++) {
                string s2 = null;
                var prefix2 = prefix + i + ".";
                
                var item = new PropertyItem();
                s2 = "";
                settingsProvider.GetValue (prefix2 + "Category", ref s2);
                item.Category = s2;
                // An item is kept only when both Category and Name are non-empty, and Name is not
                // read at all when Category is empty. Skipped entries leave no gap, because later
                // items are appended in order.
                if (!string.IsNullOrEmpty (s2)) {
                    string s3 = "";
                    settingsProvider.GetValue (prefix2 + "Name", ref s3);
                    item.Name = s3;
                    if (!string.IsNullOrEmpty (s3)) {
                        PrevPropertyItems.Add (item);
                    }
                }
            }
            System.GC.KeepAlive(this);
        }

        /// <summary>データの読込み（辞書用）</summary>
        /// <param name="key">辞書オブジェクトから値を取得する際のキー文字列</param>
        /// <param name="reader">読み込みを行うための辞書オブジェクト</param>
        public void Read (string key, DictionaryReader reader)
        {
            // This uses the same key layout as the settings-provider Read, but goes through
            // DictionaryReader calls that report success.
            dataLinkTarget.Read (key + "Target" + ".", reader);
            partsSearchSettings.ReadOfDataLink (key + "PartsSearch" + ".", reader);
            markerTarget.Read (key + "MarkerTarget" + ".", reader);
            markerSearchSettings.Read (key + "MarkerSearch" + ".", reader);
            
            SearchKeyWord = "";
            reader.ReadString (key + "SearchKeyWord", ref SearchKeyWord);

            // Unlike the other Read, a count of zero leaves the list empty here, and KeyPropertyID
            // would then throw.
            keyPropertyIDs.Clear();
            int cnt = 0;
            reader.ReadInt32 (key + "KeyPropertyIDsCount", ref cnt);
            {
                string s = null;
                for (var i = 0; i < cnt; i++) {
                    s = "";
                    // An ID is added only when ReadString reports success, so a missing index
                    // shortens the list instead of inserting an empty entry.
                    if (reader.ReadString (key + "KeyPropertyIDs" + "." + i, ref s)) {
                        keyPropertyIDs.Add (s);
                    }
                }
            }

            // The enum is read directly into the private field by ref.
            reader.ReadEnum (key + "SearchType", ref SearchType);
            reader.ReadBoolean (key + "IsPartsInfoOnly", ref IsPartsInfoOnly);

            PrevPropertyItems.Clear();
            
            int itemCount = 0;
            var prefix = key + "PrevPropertyItems" + ".";
            reader.ReadInt32 (prefix + "Count", ref itemCount);
            {
                for (int i = 0; i < itemCount; i++) {
                    var prefix2 = prefix + i + ".";
                    var item = new PropertyItem();
                    item.Category = "";
                    // Category and Name are read straight into the item's public fields by ref.
                    // The item is kept only if both reads succeed, and unlike the other Read,
                    // empty strings are accepted.
                    if (reader.ReadString (prefix2 + "Category", ref item.Category)) {
                        item.Name = "";
                        if (reader.ReadString (prefix2 + "Name", ref item.Name)) {
                            PrevPropertyItems.Add (item);
                        }
                    }
                }
            }
            System.GC.KeepAlive(this);
        }

        /// <summary>データの書込み（シリアライズ用）</summary>
        /// <param name="settingsProvider">辞書オブジェクト</param>
        /// <param name="key">辞書オブジェクトに値を格納する際のキー文字列</param>
        public void Write (SettingsProvider settingsProvider, string key)
        {
            // Keys mirror the settings-provider Read exactly, so a Write followed by a Read with
            // the same key restores the same layout.
            dataLinkTarget.Write (settingsProvider, key + "Target" + ".");
            partsSearchSettings.WriteOfDataLink (settingsProvider, key + "PartsSearch" + ".");
            markerTarget.Write (settingsProvider, key + "MarkerTarget" + ".");
            markerSearchSettings.Write (settingsProvider, key + "MarkerSearch" + ".");

            var searchKeyWord = this.SearchKeyWord;
            settingsProvider.SetValue<string> (key + "SearchKeyWord", searchKeyWord);
            
            int count = this.keyPropertyIDs.Count;
            // The count is stored before the items so that Read knows how many indexed keys to
            // visit.
            settingsProvider.SetValue<int> (key + "KeyPropertyIDsCount", count);
            {
                string keyPropertyIDsItem = null;
                for (int i = 0; i < this.keyPropertyIDs.Count; i++) {
                    keyPropertyIDsItem = this.keyPropertyIDs[i];
                    
                    settingsProvider.SetValue (key + "KeyPropertyIDs" + "." + i, keyPropertyIDsItem);
                }
            }

            // The search type is stored as its combo index 0, 1 or 2 through SearchTypeIndex,
            // which matches the enum's underlying values.
            var searchType = this.SearchTypeIndex;
            settingsProvider.SetValue<int> (key + "SearchType", (int)searchType);
            
            var isPartsInfoOnly = this.IsPartsInfoOnly;
            settingsProvider.SetValue<bool> (key + "IsPartsInfoOnly", isPartsInfoOnly);

            string prefix = key + "PrevPropertyItems" + ".";
            
            int count2 = this.PrevPropertyItems.Count;
            // Count is written first, and each item then goes under prefix+"{i}.Category" and
            // prefix+"{i}.Name".
            settingsProvider.SetValue<int> (prefix + "Count", count2);

            for (int i = 0; i < count2; i++) {
                string p = prefix + i + ".";
                PropertyItem item = this.PrevPropertyItems[i];
                
                var category = item.Category;
                settingsProvider.SetValue (p + "Category", category);

                var name = item.Name;
                settingsProvider.SetValue (p + "Name", name);
            }
            System.GC.KeepAlive(this);
        }

        /// <summary>データの書込み（辞書用）</summary>
        /// <param name="key">辞書オブジェクトに値を格納する際のキー文字列</param>
        /// <param name="writer">書き込みを行うための辞書オブジェクト</param>
        public void Write (string key, DictionaryWriter writer)
        {
            // This is the dictionary counterpart of the settings-provider Write and pairs with
            // Read(string, DictionaryReader).
            dataLinkTarget.Write (key + "Target" + ".", writer);
            partsSearchSettings.WriteOfDataLink (key + "PartsSearch" + ".", writer);
            markerTarget.Write (key + "MarkerTarget" + ".", writer);
            markerSearchSettings.Write (key + "MarkerSearch" + ".", writer);

            writer.WriteString (key + "SearchKeyWord", SearchKeyWord);

            writer.WriteInt32 (key + "KeyPropertyIDsCount", this.keyPropertyIDs.Count);
            for (int i = 0; i < this.keyPropertyIDs.Count; i++) {
                writer.WriteString (key + "KeyPropertyIDs" + "." + i, this.keyPropertyIDs[i]);
            }
            // Here the enum goes through WriteEnum instead of being converted to its index first.
            writer.WriteEnum (key + "SearchType", SearchType);
            writer.WriteBoolean (key + "IsPartsInfoOnly", IsPartsInfoOnly);

            string p = key + "PrevPropertyItems" + ".";
            int count2 = this.PrevPropertyItems.Count;
            writer.WriteInt32 (p + "Count", count2);
            for (int i = 0; i < count2; i++) {
                var c = p + i + ".";
                var item = this.PrevPropertyItems[i];
                writer.WriteString (c + "Category", item.Category);
                writer.WriteString (c + "Name", item.Name);
            }
            System.GC.KeepAlive(this);
        }

        /// <summary>型のインデックスから型（列挙型）を取得する</summary>
        /// <param name="index">型のインデックス</param>
        /// <returns>型（列挙型）</returns>
        public static SearchTypes GetTypeFromIndexExactly (int index)
        {
            SearchTypes t = SearchTypes.ForwardMatch;
            // Enum.TryParse accepts any integer string, so index 0 gives ForwardMatch, 1 gives
            // ExactMatch and 2 gives PartialMatch before the swap below. A value such as 5 parses
            // to an undefined member and is returned unchanged.
            if (!Enum.TryParse (index.ToString(), out t)) {
                t = SearchTypes.ForwardMatch;
            } else {
                // This applies the same ExactMatch/PartialMatch swap as GetCorrectType, so index 1
                // returns PartialMatch and index 2 returns ExactMatch.
                if (t == SearchTypes.ExactMatch)	{ return SearchTypes.PartialMatch; }
                if (t == SearchTypes.PartialMatch)	{ return SearchTypes.ExactMatch; }
            }
            return t;
        }

        #endregion
        // ----------------------------

        // ----------------------------
        #region 検索設定

        /// <summary>部品検索設定</summary>
        /// <param name="settings">部品検索設定</param>
        public void SetSearchProperty (PartsSearchSettings settings)
        {
            if (settings != null) {
                // A null argument leaves the current settings in place. Otherwise a copy is
                // stored, so the caller's object stays independent.
                partsSearchSettings = settings.Clone();
                System.GC.KeepAlive(this);
            }
        }

        /// <summary>属性メイン情報以外をクリアする</summary>
        public void PropertyIDsSubKeyClear()
        {
            // Only the first ID is kept. With three IDs, RemoveRange(1, 2) leaves one, and empty
            // or single-entry lists are unchanged.
            int count = keyPropertyIDs.Count;
            if (count > 1) {
                keyPropertyIDs.RemoveRange (1, count - 1);
            }
            System.GC.KeepAlive(this);
        }

        /// <summary>検索定義をデフォルトに戻す</summary>
        public void SetDefaultKeyPropertyID()
        {
            keyPropertyIDs.Clear();
            keyPropertyIDs.Add ("Parts.PartsCode");
            System.GC.KeepAlive(this);
        }

        /// <summary>中間図面用マーカのキープロパティIDを取得する</summary>
        public static StringCollection GetDrawingMarkerKeyPropertyIDs()
        {
            // A new collection is built on each call, holding the three marker IDs in a fixed
            // order.
            var strList = new StringCollection();
            strList.Add ("Marker.Classification");	// 分類
            strList.Add ("Marker.Tab");				// 呼称
            strList.Add ("Marker.MarkerGUID");		// マーカID
            return strList;
        }
        /// <summary>中間図面用マーカのキープロパティIDを設定する</summary>
        public void SetDrawingMarkerKeyPropertyIDs()
        {
            // The whole list is replaced, so KeyPropertyID afterwards returns
            // "Marker.Classification".
            keyPropertyIDs.Clear();
            foreach (var x in GetDrawingMarkerKeyPropertyIDs()) {
                keyPropertyIDs.Add (x);
            }
            System.GC.KeepAlive(this);
        }
        #endregion 検索設定
        // ----------------------------				   

        // ----------------------------
        #region シリアライズの退避
        /// <summary>データリンクの検索設定のコンバート</summary>
        public void Convert (float version)
        {
            // The target is converted for every version. The ID steps run in order and add up, so
            // version 4 runs both, version 6 runs only the second, and 7 or above runs neither.
            dataLinkTarget.Convert (version);
            if (version < 5) {
                ConvertPropertyIDsTo2024();
            }

            if (version < 7) {
                ConvertPropertyIDsTo2026();
            }
        }

        // 　・プロパティIDの変更への対応
        // 　　定数変更前で保存されているプロパティIDを新しい定数のものに変換
        // 　　サイズとルート/深さ→フロアと高さ/フロア高さ
        public void ConvertPropertyIDsTo2024()
        {
            // The single literal is split on '|' into the set of item names whose category moves.
            StringCollection replaceList = new StringCollection();
            replaceList.AddRange (
                ("基準フロア|シャフト|高さ|天端高さ|天端高さ(上側)|天端高さ(下側)|下端高さ|天端高さ(保温含む)|下端高さ(保温含む)|下端高さ(耐火被覆含む)|" +
                "基準フロア(上流側)|高さ(上流側)|天端高さ(上流側)|下端高さ(上流側)|天端高さ(保温含む)(上流側)|下端高さ(保温含む)(上流側)|" +
                "基準フロア(下流側)|高さ(下流側)|天端高さ(下流側)|下端高さ(下流側)|天端高さ(保温含む)(下流側)|下端高さ(保温含む)(下流側)|" +
                "梁下の高さ|梁下の高さ(上側)|梁下の高さ(下側)|梁下の最低高さ|梁下の最低高さ(上側)|梁下の最低高さ(下側)|" +
                "高さ[ｍ]|天端高さ[ｍ]|下端高さ[ｍ]|天端高さ(保温含む)[ｍ]|下端高さ(保温含む)[ｍ]|下端高さ(耐火被覆含む)[ｍ]|" +
                "ボックス天端高さ|ボックス下端高さ|" +
                "FL高さ|FL天端高さ|FL下端高さ|FL天端高さ(保温含む)|FL下端高さ(保温含む)|" +
                "基準フロア高さ|基準フロア天端高さ|基準フロア下端高さ|基準フロア天端高さ(保温含む)|基準フロア下端高さ(保温含む)").Split ('|')
            );
            
            foreach (PropertyItem prev in PrevPropertyItems) {
                // Only the Category changes, and only when it matches exactly and the Name is
                // found in the list by exact string match.
                if (prev.Category == "サイズとルート" && replaceList.Contains (prev.Name)) {
                    prev.Category = "フロアと高さ";
                }
            }
            // Only the exact ID "Route.Depth" is rewritten, and every other ID is left as it is.
            for (int i = 0; i < KeyPropertyIDs.Count; i++) {
                if (KeyPropertyIDs[i] == "Route.Depth") {
                    KeyPropertyIDs[i] = "FloorAndHeight.FloorHeight";
                }
            }
            
            System.GC.KeepAlive(this);
        }

        // カスタムプロパティIDへの分類キーの付加と、
        // "IfcInformation."で始まるプロパティIDの変換
        public void ConvertPropertyIDsTo2026()
        {
            const string customLeader = "Custom.CustomProperty_";
            const string ifcLeader = "IfcInformation.";
            for (int i = 0; i < KeyPropertyIDs.Count; i++) {
                // カスタムプロパティ
                if (KeyPropertyIDs[i].StartsWith (customLeader)) {
                    // j is the length of the part after the prefix. For
                    // "Custom.CustomProperty_Foo", j is 3 and the result is
                    // "Custom.CustomProperty_UnCategorizedKey__Foo".
                    int j = KeyPropertyIDs[i].Length - customLeader.Length;
                    KeyPropertyIDs[i] = customLeader + "UnCategorizedKey" + "__" + KeyPropertyIDs[i].Substring ((customLeader.Length), j);
                }

                // This check runs after the custom rewrite, but a rewritten custom ID still starts
                // with "Custom.", so at most one of the two conversions applies to each ID.
                if (KeyPropertyIDs[i].StartsWith (ifcLeader)) {
                    KeyPropertyIDs[i] = DataLinkAttrItem.ConvertPropertyForIfcInformation (keyPropertyIDs[i]);
                }
            }

            // 属性リストの古い情報を書き換える
            var infos = new PropertyInfos();
            foreach (PropertyItem item in this.PrevPropertyItems) {
                // An item is affected when any ID returned for its Category and Name starts with
                // the IFC prefix.
                foreach (var id in infos.GetIDs (item.Category, item.Name)) {
                    if (id.StartsWith (ifcLeader)) {
                        string f = "Ifc|";
                        // Every leading "Ifc|" is stripped, so "Ifc|Ifc|Width" becomes "Width".
                        // Later matching IDs for the same item then find nothing left to strip.
                        while (item.Name.StartsWith (f)) { 
                            item.Name = item.Name.Substring (f.Length);
                        }
                    }
                }
            }
            System.GC.KeepAlive(this);
        }

        /// <summary>カスタムプロパティを含んでいるかどうか</summary>
        public bool IsContainCustomProperty()
        {
            // This returns true at the first ID with the custom prefix, and an empty list returns
            // false.
            for (int i = 0; i < KeyPropertyIDs.Count; i++) {
                if (KeyPropertyIDs[i].StartsWith ("Custom.CustomProperty_")) { 
                    return true;
                }
            }
            System.GC.KeepAlive(this);
            return false;
        }
        #endregion シリアライズの退避
        // ----------------------------

        #region プライベートメソッド

        /// <summary>マッチさせる型</summary>
        /// <param name="type">型（列挙型）</param>
        /// <returns>元の型を補正した型</returns>
        /// <remarks>今回は書き換えたい方の仕上りを変えたいので、逆の型にします</remarks>
        static SearchTypes GetCorrectType (SearchTypes type)
        {
            // ForwardMatch and any other value come back unchanged. Only ExactMatch and
            // PartialMatch are swapped.
            if (type == SearchTypes.ExactMatch)	{ return SearchTypes.PartialMatch; }
            if (type == SearchTypes.PartialMatch)	{ return SearchTypes.ExactMatch; }
            return type;
        }

        #endregion プライベートメソッド

        #endregion 関数群

        // ----------------------------------------------------------------------------

        // ============================================================================


        /// <summary>
        /// 属性リストBoxで選択されたアイテムの情報
        /// </summary>
        public class PropertyItem
        {
            /// <summary>
            /// Category and Name are public fields, so the dictionary Read can pass them by ref.
            /// </summary>
            public string Category;
            public string Name;

            public bool IsEquals (PropertyItem item)
            {
                // A null argument compares unequal. The strings use ordinal == comparison, so two
                // null Names count as equal.
                var r = ((item != null) && (Category == item.Category) && (Name == item.Name)) ? 1 : 0;
                return (r != 0);
            }
        }
    } // class DataLinkRebro
} // namespace
