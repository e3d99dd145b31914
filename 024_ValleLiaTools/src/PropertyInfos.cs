/*
 * Keeps the property-palette definitions, keyed by IDs of the form prefix.parameter. Load reads
 * them from an XML file grouped by category into a plain dictionary, and gives each one a sort
 * number from its category's position. A lookup by ID falls back to CreateNonRegistrationInfo,
 * which builds a definition from the ID text alone. Between BeginParallel and EndParallel those
 * built definitions go into a concurrent map, and EndParallel folds them back into the dictionary.
 * The query methods merge both maps to list categories, names and IDs. Translation rewrites texts
 * in place, and Save writes back the tags that Load recorded.
 */
namespace ValleLia.Tools
{
    using System;
    using System.Collections.Generic;
    using System.Collections.Concurrent;
    using System.Collections.Specialized;
    using System.Linq;
    using System.Runtime.InteropServices;
    using System.Xml;
    using ValleLia.Math;
    using System.Text.RegularExpressions;

    /// <summary>
    /// プロパティパレット関係の情報
    /// </summary>
    public class PropertyInfos
    {
        // カテゴリ数
        private int categoryCount;

        // 並び順のオフセット
        private const int categoryOffset = 10000;

        // 静的プロパティ情報
        private Dictionary<string, PropertyInfo> dictionary;

        // 動的プロパティ情報
        private ConcurrentDictionary<string, PropertyInfo> concurrentDictionary;

        // ベースIDのディクショナリ
        private Dictionary<string, StringCollection> baseIDsDictionary;

        // <Custom.〇〇>の関数
        private Func<string, PropertyInfo> nonRegistrationInfoFactory;

        /// <summary>
        /// プロパティパレットXMLの読込時に、指定の項目があるかのリスト
        /// </summary>
        private Dictionary<string, StringCollection> xmlExistFlags;

        /// <summary>
        /// 翻訳
        /// </summary>
        private Dictionary<string, PropertyInfo> transDict;
        #region コンストラクタ、プロパティ

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public PropertyInfos()
        {
            // Only the static map and the base-ID map exist after construction. The concurrent map
            // stays null until BeginParallel, and every reader takes that null to mean
            // single-threaded mode. The tag-presence map stays null until Load runs with
            // getXmlExistFlags set, and Save depends on that.
            this.dictionary = new Dictionary<string, PropertyInfo>();
            this.nonRegistrationInfoFactory = this.CreateNonRegistrationInfo;

            this.baseIDsDictionary = new Dictionary<string, StringCollection>();
        }

        /// <summary>
        /// 全てのキーのコレクションを取得します
        /// </summary>
        public ICollection<string> Keys
        {
            // In parallel mode this returns a new read-only list: static keys first, then the
            // dynamic keys present when it was built. Otherwise it returns the dictionary's own
            // live key collection. Any ID that the indexer later caches also shows up in that
            // collection.
            get
            {
                List<string> keys = null;
                ConcurrentDictionary<string, PropertyInfo> concurrentDictionary = this.concurrentDictionary;
                if (concurrentDictionary != null)
                {
                    var count = concurrentDictionary.Count;
                    keys = new List<string>(this.dictionary.Count + count);
                    keys.AddRange(this.dictionary.Keys);
                    keys.AddRange(concurrentDictionary.Keys);
                    var result = keys.AsReadOnly();
                    GC.KeepAlive(this);
                    return result;
                }
                else
                {
                    var result = this.dictionary.Keys;
                    GC.KeepAlive(this);
                    return result;
                }
            }
        }

        /// <summary>
        /// 全ての値のコレクションを取得します
        /// </summary>
        public ICollection<PropertyInfo> Values
        {
            // Follows the same two paths as Keys. It returns a read-only snapshot of both maps
            // while the concurrent map exists, and otherwise the live value collection of the
            // static dictionary.
            get
            {
                List<PropertyInfo> values = null;
                ConcurrentDictionary<string, PropertyInfo> concurrentDictionary = this.concurrentDictionary;
                if (concurrentDictionary != null)
                {
                    var count = concurrentDictionary.Count;
                    values = new List<PropertyInfo>(this.dictionary.Count + count);
                    values.AddRange(this.dictionary.Values);
                    values.AddRange(concurrentDictionary.Values);
                    var result = values.AsReadOnly();
                    GC.KeepAlive(this);
                    return result;
                }
                else
                {
                    var result = this.dictionary.Values;
                    GC.KeepAlive(this);
                    return result;
                }
            }
        }

        /// <summary>
        /// プロパティ情報にインデクサでアクセスします。静的、動的の順になります。存在しない場合あり
        /// </summary>
        /// <param name="id">ID</param>
        /// <returns></returns>
        public PropertyInfo this[string id]
        {
            // Lookup order is static map, then concurrent map, then building from the ID. Unlike
            // FindInfo, a built definition is stored, so a second lookup of the same unknown ID
            // returns the same object. A null or empty ID returns null without touching either
            // map.
            get
            {
                if (string.IsNullOrEmpty(id))
                {
                    GC.KeepAlive(this);
                    return null;
                }

                PropertyInfo value = null;

                // プロパティ情報の静的情報を読む
                value = null;
                // Definitions from Load and from Translation, together with those cached by
                // earlier non-parallel lookups, are found here first. So a static entry always
                // wins over a dynamic one with the same ID.
                if (this.dictionary.TryGetValue(id, out value))
                {
                    GC.KeepAlive(this);
                    return value;
                }

                // プロパティ情報の動的情報を読む
                ConcurrentDictionary<string, PropertyInfo> concurrentDictionary = this.concurrentDictionary;
                if (concurrentDictionary != null)
                {
                    // While parallel mode is on, unknown IDs are built and stored in the
                    // concurrent map. A definition may be built more than once for one ID, but
                    // only one result is kept. IDs that cannot be built are not stored.
                    PropertyInfo v;
                    if (!concurrentDictionary.TryGetValue(id, out v))
                    {
                        v = this.CreateNonRegistrationInfo(id);
                        if (v != null)
                        {
                            // GetOrAdd returns the instance that ended up in the map, so when two
                            // threads race on one ID both callers get the same object back.
                            v = concurrentDictionary.GetOrAdd(id, v);
                        }
                    }
                    GC.KeepAlive(this);
                    return v;
                }

                // プロパティ情報の静的情報を作成して返す
                value = this.CreateNonRegistrationInfo(id);
                if (value != null)
                {
                    this.dictionary[id] = value;
                    GC.KeepAlive(this);
                    return value;
                }

                // Reached only when CreateNonRegistrationInfo gives null, which happens when the
                // ID has no '.' separator.
                return null;
            }
        }

        /// <summary>
        /// プロパティ情報(IDのインデクサで引く)
        /// </summary>
        public PropertyInfos Infos => this;

        /// <summary>
        /// ベースIDディクショナリのプロパティを取得する
        /// </summary>
        public Dictionary<string, StringCollection> BaseIDsDictionary
        {
            get
            {
                return this.baseIDsDictionary;
            }
        }
        #endregion コンストラクタ、プロパティ

        #region プロパティ情報の検索

        /// <summary>
        /// プロパティ情報を取得する
        /// プロパティ情報の静的情報を取得した場合、返却値の情報を書き換えてもプロパティ情報の静的情報は書き換わらない
        /// </summary>
        /// <param name="id">プロパティ情報のID</param>
        /// <returns></returns>
        public PropertyInfo GetInfo(string id)
        {
            // The indexer may build and cache the entry. The caller then gets a fresh PropertyInfo
            // filled by Copy, so it can edit the result without changing the cached definition.
            PropertyInfo value = this[id];
            if (value != null)
            {
                PropertyInfo copyValue = new PropertyInfo();
                copyValue.Copy(value);
                value = copyValue;
            }
            GC.KeepAlive(this);
            return value;
        }

        /// <summary>
        /// 属性カテゴリ名に対応したプロパティ情報の配列を取得する
        /// プロパティ情報の静的情報を取得した場合、返却値の情報を書き換えてもプロパティ情報の静的情報は書き換わらない
        /// </summary>
        /// <param name="category">カテゴリ名</param>
        /// <param name="textLinkOnly">
        /// 文字列リンクに使用する物のみ抽出するかどうか
        /// true : 文字列リンクに使用する物のみ抽出する
        /// false: 全て抽出する
        /// </param>
        /// <returns>プロパティ情報の配列</returns>
        public PropertyInfo[] GetInfos(string category, bool textLinkOnly)
        {
            // Collects the entries of one category into a list kept in ascending SortNo order.
            // Each entry goes in just before the first entry with a larger SortNo, so entries with
            // equal numbers keep their enumeration order. Static entries are placed first, then
            // dynamic ones.
            List<PropertyInfo> valueList = new List<PropertyInfo>();

            // プロパティ情報の静的情報を読む
            foreach (PropertyInfo path in this.dictionary.Values)
            {
                // カテゴリ名が一致したら抜ける
                if (path.Category == category)
                {
                    // 文字列リンクに使用する物のみ抽出
                    if (textLinkOnly == false || path.TextLink == true)
                    {
                        // Example: if the list holds SortNos 1, 3, 3, 5 and the new entry has 3,
                        // the scan stops at index 3 (the 5), so the new entry lands after both
                        // existing 3s.
                        int insertIndex = 0;
                        while (insertIndex < valueList.Count)
                        {
                            if (valueList[insertIndex].SortNo > path.SortNo)
                            {
                                break;
                            }
                            insertIndex++;
                        }

                        if (insertIndex < valueList.Count)
                        {
                            valueList.Insert(insertIndex, path);
                        }
                        else
                        {
                            valueList.Add(path);
                        }
                    }
                }
            }

            // プロパティ情報の動的情報を読む
            var concurrentDictionary = this.concurrentDictionary;
            // Dynamic entries are merged into the same sorted list by the same rule. A dynamic
            // entry whose SortNo equals a static one's therefore sorts after it.
            if (concurrentDictionary != null)
            {
                foreach (PropertyInfo path in concurrentDictionary.Values)
                {
                    // カテゴリ名が一致したら抜ける
                    if (path.Category == category)
                    {
                        // 文字列リンクに使用する物のみ抽出
                        if (textLinkOnly == false || path.TextLink == true)
                        {
                            int index = -1;
                            for (int i = 0; i < valueList.Count; ++i)
                            {
                                if (valueList[i].SortNo > path.SortNo)
                                {
                                    index = i;
                                    break;
                                }
                            }

                            if (index >= 0)
                            {
                                valueList.Insert(index, path);
                            }
                            else
                            {
                                valueList.Add(path);
                            }
                        }
                    }
                }
            }

            // The array holds the same PropertyInfo objects that the maps hold.
            PropertyInfo[] result = valueList.ToArray();
            GC.KeepAlive(this);
            return result;
        }

        /// <summary>
        /// 属性ID配列で指定されている属性情報の配列を取得する
        /// プロパティ情報の静的情報を取得した場合、返却値の情報を書き換えてもプロパティ情報の静的情報は書き換わらない
        /// </summary>
        /// <param name="ids">属性IDの配列(C#ライブラリはStringCollectionで受け取る)</param>
        /// <param name="textLinkOnly">
        /// 文字列リンクに使用する物のみ抽出するかどうか
        /// true : 文字列リンクに使用する物のみ抽出する
        /// false: 全て抽出する
        /// </param>
        /// <returns>属性情報の配列</returns>
        public PropertyInfo[] GetInfos(StringCollection ids, bool textLinkOnly)
        {
            // Goes through the indexer, so each unknown ID is built and, outside parallel mode,
            // cached. IDs that cannot be resolved are skipped. An ID repeated in the input appears
            // in the result once per occurrence, sorted by SortNo with the same insertion rule as
            // the category overload.
            List<PropertyInfo> valueList = new List<PropertyInfo>();
            foreach (string id in ids)
            {
                // Resolving here can add entries to the static or concurrent map as a side effect.
                PropertyInfo path = this[id];
                if (path != null)
                {
                    // 文字列リンクに使用する物のみ抽出
                    if (textLinkOnly == false || path.TextLink == true)
                    {
                        int index = -1;
                        for (int i = 0; i < valueList.Count; ++i)
                        {
                            if (valueList[i].SortNo > path.SortNo)
                            {
                                index = i;
                                break;
                            }
                        }

                        if (index >= 0)
                        {
                            valueList.Insert(index, path);
                        }
                        else
                        {
                            valueList.Add(path);
                        }
                    }
                }
            }

            PropertyInfo[] result = valueList.ToArray();
            GC.KeepAlive(this);
            return result;
        }

        /// <summary>
        /// 属性IDに対応した属性情報を取得する
        /// プロパティ情報の静的情報を取得した場合、返却値の情報を書き換えてもプロパティ情報の静的情報は書き換わらない
        /// </summary>
        /// <param name="id">属性ID</param>
        /// <returns>属性情報(存在しない場合はnullptr)</returns>
        public PropertyInfo FindInfo(string id)
        {
            // Same lookup order as the indexer, but a definition built from the ID is returned
            // without being stored, so repeated calls for an unknown ID build a new object each
            // time. Stored hits return the map's own instance, not a copy.
            PropertyInfo value = null;

            // 属性IDがempty()か、属性IDに一致する物が無かったら抜ける
            if (string.IsNullOrEmpty(id))
            {
                GC.KeepAlive(this);
                return null;
            }

            // プロパティ情報の静的情報を読む
            value = null;
            if (this.dictionary.TryGetValue(id, out value))
            {
                GC.KeepAlive(this);
                return value;
            }

            // プロパティ情報の動的情報を読む
            ConcurrentDictionary<string, PropertyInfo> concurrentDictionary = this.concurrentDictionary;
            if (concurrentDictionary != null && concurrentDictionary.TryGetValue(id, out value))
            {
                GC.KeepAlive(this);
                return value;
            }

            // プロパティ情報の動的情報を作成して返す
            value = this.CreateNonRegistrationInfo(id);
            // This built object is not kept anywhere. A later Contains for the same ID still
            // returns false unless something else stores it.
            if (value != null)
            {
                return value;
            }

            return null;
        }
        #endregion プロパティ情報の検索

        #region プロパティ情報の存在チェック

        /// <summary>
        /// キーに対応したプロパティ情報が存在確認する
        /// </summary>
        /// <param name="id">キー</param>
        /// <returns>
        /// プロパティ情報が存在する: true
        /// プロパティ情報が存在しない: false
        /// </returns>
        public bool Contains(string id)
        {
            // Checks stored entries only and never builds from the ID. A null id reaches
            // Dictionary.ContainsKey, which throws ArgumentNullException.
            if (this.dictionary.ContainsKey(id))
            {
                GC.KeepAlive(this);
                return true;
            }

            ConcurrentDictionary<string, PropertyInfo> concurrentDictionary = this.concurrentDictionary;
            if (concurrentDictionary != null && concurrentDictionary.ContainsKey(id))
            {
                GC.KeepAlive(this);
                return true;
            }

            return false;
        }

        /// <summary>
        /// 属性カテゴリ名一覧リストを取得する
        /// </summary>
        /// <param name="loadedExternalPropertyNames">[連携属性]のプロパティCSVを読み込んでいるかどうか「nullptrならば読み込んでない」</param>
        /// <param name="customPropertySettings">[カスタム属性]のプロパティのセット</param>
        /// <returns>属性カテゴリ名一覧リスト</returns>
        public StringCollection GetCategoryList(LoadedExternalPropertyNames loadedExternalPropertyNames, CustomPropertySettings customPropertySettings)
        {
            // Gathers every static and dynamic entry, sorts them, and walks them in that order,
            // adding each category title once. The first appearance fixes a title's position.
            // Entries whose IDs start with "ExternalProperty" or "Custom." contribute titles from
            // the arguments rather than their own Category.
            StringCollection valueList = new StringCollection();

            // プロパティ情報パスを取得する
            List<PropertyInfo> pathList = new List<PropertyInfo>();
            foreach (var path in this.dictionary.Values)
            {
                pathList.Add(path);
            }

            var concurrentDictionary = this.concurrentDictionary;
            if (concurrentDictionary != null)
            {
                foreach (var path in concurrentDictionary.Values)
                {
                    pathList.Add(path);
                }
            }

            // Uses PropertyInfo's own comparison. Through it, the sorted order decides the order
            // of the returned titles.
            pathList.Sort();

            foreach (var path in pathList)
            {
                // 属性カテゴリ名にプロパティ情報のカテゴリ名を追加する
                if (path.ID.StartsWith("ExternalProperty"))
                {
                    // Any ExternalProperty.* entry adds the short titles of all loaded external
                    // names, not just its own. With a null argument, or an ID that has the
                    // "ExternalProperty" prefix but no following '.', it adds nothing.
                    if (loadedExternalPropertyNames != null && path.ID.StartsWith("ExternalProperty."))
                    {
                        foreach (string title in loadedExternalPropertyNames.Keys)
                        {
                            string title2 = ExternalProperties.ToCategoryShortTitle(title);
                            if (!valueList.Contains(title2))
                            {
                                valueList.Add(title2);
                            }
                        }
                    }
                }
                else if (path.ID.StartsWith("Custom."))
                {
                    // The first Custom.* entry adds the plain custom title plus one bracketed
                    // title per settings key. Later Custom.* entries find them already present.
                    // Example: keys "A" and "UnCategorizedKey" give "カスタム" and "カスタム[A]".
                    if (!valueList.Contains("カスタム"))
                    {
                        valueList.Add("カスタム");
                    }

                    if (customPropertySettings != null)
                    {
                        foreach (string categoryName in customPropertySettings.Keys)
                        {
                            // The uncategorized key has no bracketed title, because its entries
                            // live under the plain custom title that was added above.
                            if (categoryName == "UnCategorizedKey")
                            {
                                continue;
                            }

                            const string closeString = "]";
                            string categoryTitle = "カスタム[" + categoryName + closeString;
                            if (!valueList.Contains(categoryTitle))
                            {
                                valueList.Add(categoryTitle);
                            }
                        }
                    }
                }
                else
                {
                    // All other entries contribute their own Category as it is stored, which may
                    // be a translated or "++"-wrapped text after Translation.
                    if (!valueList.Contains(path.Category))
                    {
                        valueList.Add(path.Category);
                    }
                }
            }

            GC.KeepAlive(this);
            return valueList;
        }

        /// <summary>
        /// 属性カテゴリ名一覧リストを取得する(連携属性、カスタム属性の分類なし)
        /// </summary>
        public StringCollection GetCategoryList()
        {
            return this.GetCategoryList(null, null);
        }

        /// <summary>
        /// 属性カテゴリ名一覧リストを取得する
        /// </summary>
        /// <param name="customPropertySettings">[カスタム属性]のプロパティのセット</param>
        /// <returns>属性カテゴリ名一覧リスト</returns>
        public StringCollection GetCategoryList(CustomPropertySettings customPropertySettings)
        {
            return this.GetCategoryList(null, customPropertySettings);
        }

        /// <summary>
        /// 属性カテゴリ名一覧リストを取得する
        /// </summary>
        /// <param name="loadedExternalPropertyNames">[連携属性]のプロパティCSVを読み込んでいるかどうか「nullptrならば読み込んでない」</param>
        /// <returns>属性カテゴリ名一覧リスト</returns>
        public StringCollection GetCategoryList(LoadedExternalPropertyNames loadedExternalPropertyNames)
        {
            return this.GetCategoryList(loadedExternalPropertyNames, null);
        }

        /// <summary>
        /// 属性カテゴリ名対応の属性名一覧リストを取得する
        /// </summary>
        /// <param name="category">属性カテゴリ名</param>
        /// <param name="textLinkOnly">文字列リンクに使用する物のみ抽出するかどうか「true:文字列リンクに使用する物のみ抽出する」「false:全て抽出する」</param>
        /// <param name="excludeIDs">IDが存在したら除外される</param>
        /// <returns>属性カテゴリ名対応の属性名一覧リスト。存在しない場合はnullptr</returns>
        public StringCollection GetNameList(string category, bool textLinkOnly, StringCollection excludeIDs)
        {
            // Returns display names, not IDs, for one category. A name is listed once even when
            // several IDs share it, for example a static and a dynamic definition with the same
            // Name. The order is static enumeration order, then dynamic.
            StringCollection nameList = new StringCollection();
            foreach (var path in this.dictionary.Values)
            {
                // 文字列リンクに使用する物のみ抽出
                if (textLinkOnly == false || path.TextLink == true)
                {
                    // 属性カテゴリ名が違ったら継続する
                    if (path.Category == category)
                    {
                        // Exclusion is by ID. Another ID with the same Name can still put that
                        // name into the list.
                        if (excludeIDs != null)
                        {
                            if (excludeIDs.Contains(path.ID))
                            {
                                continue;
                            }
                        }

                        // 同一の属性名が存在しなければ追加する
                        if (!nameList.Contains(path.Name))
                        {
                            nameList.Add(path.Name);
                        }
                    }
                }
            }

            var concurrentDictionary = this.concurrentDictionary;
            if (concurrentDictionary != null)
            {
                foreach (PropertyInfo path in concurrentDictionary.Values)
                {

                    // 文字列リンクに使用する物のみ抽出
                    if (textLinkOnly == false || path.TextLink == true)
                    {
                        // 属性カテゴリ名が違ったら継続する
                        if (path.Category == category)
                        {
                            if (excludeIDs != null)
                            {
                                if (excludeIDs.Contains(path.ID))
                                {
                                    continue;
                                }
                            }

                            // 同一の属性名が存在しなければ追加する
                            if (!nameList.Contains(path.Name))
                            {
                                nameList.Add(path.Name);
                            }
                        }
                    }
                }
            }

            GC.KeepAlive(this);
            return nameList;
        }

        /// <summary>
        /// 属性カテゴリ名対応の属性名一覧リストを取得する
        /// </summary>
        /// <param name="category">属性カテゴリ名</param>
        /// <param name="textLinkOnly">文字列リンクに使用する物のみ抽出するかどうか「true:文字列リンクに使用する物のみ抽出する」「false:全て抽出する」</param>
        /// <returns>属性カテゴリ名対応の属性名一覧リスト。存在しない場合はnullptr</returns>
        public StringCollection GetNameList(string category, bool textLinkOnly)
        {
            return this.GetNameList(category, textLinkOnly, null);
        }

        /// <summary>
        /// 属性カテゴリ名対応の、文字列リンクに使用する属性名一覧リストを取得する
        /// </summary>
        /// <param name="category">属性カテゴリ名</param>
        /// <returns>属性カテゴリ名対応の属性名一覧リスト</returns>
        public StringCollection GetNameList(string category)
        {
            return this.GetNameList(category, true, null);
        }

        /// <summary>
        /// 属性カテゴリ名「たとえば"物件情報"」
        /// 属性名「たとえば"建物用途"」
        /// に対応した属性IDのリストを取得する
        /// </summary>
        /// <param name="category">たとえば"物件情報"</param>
        /// <param name="name">たとえば"建物用途"</param>
        /// <returns>たとえば"DocumentInfo.DocumentInfoProperty_建物用途"リスト</returns>
        public StringCollection GetIDs(string category, string name)
        {
            return this.GetIDs(category, name, false);
        }

        /// <summary>
        /// 属性カテゴリ名「たとえば"物件情報"」
        /// 属性名「たとえば"建物用途"」
        /// に対応した属性IDのリストを取得する
        /// </summary>
        /// <param name="category">たとえば"物件情報"</param>
        /// <param name="name">たとえば"建物用途"</param>
        /// <param name="isIgnoreSpace">スペース無視「true:スペース無視「半角スペース・全角スペースを無視する」 false:スペース認識「同じ単語でもスペースが入っているといったヒットしない」」</param>
        /// <returns>たとえば"DocumentInfo.DocumentInfoProperty_建物用途"リスト</returns>
        public StringCollection GetIDs(string category, string name, bool isIgnoreSpace)
        {
            // First collects stored IDs whose Category and Name match. Then, for known categories,
            // it appends the ID that CreateNonRegistrationInfo would decode back into this
            // category and name, even if no such entry exists yet. Duplicates are removed at every
            // step.
            StringCollection valueList = new StringCollection();

            // 比較用の属性情報をセット
            string cmpName = name;
            // スペース無視の場合
            if (isIgnoreSpace)
            {
                // Trim strips only leading and trailing whitespace, which includes the ideographic
                // space. Spaces inside the name still have to match exactly.
                cmpName = name.Trim();
            }

            // 静的値を検索する
            foreach (PropertyInfo path in this.dictionary.Values)
            {

                // 判定
                string str = path.Name;
                // スペース無視の場合
                if (isIgnoreSpace)
                {
                    str = path.Name.Trim();
                }
                // The category comparison is exact and never trimmed. Only the name side is
                // trimmed.
                if (path.Category == category && str == cmpName && !valueList.Contains(path.ID))
                {
                    // 属性IDを格納する
                    valueList.Add(path.ID);
                }
            }

            var concurrentDictionary = this.concurrentDictionary;
            if (concurrentDictionary != null)
            {
                // 動的値を検索する
                foreach (PropertyInfo path in concurrentDictionary.Values)
                {

                    // 判定
                    string str = path.Name;
                    // スペース無視の場合
                    if (isIgnoreSpace)
                    {
                        str = path.Name.Trim();
                    }
                    if (path.Category == category && str == cmpName && !valueList.Contains(path.ID))
                    {
                        // 属性IDを格納する
                        valueList.Add(path.ID);
                    }
                }
            }

            // 特殊文字列用のプロパティ追加

            // 部材情報
            if (category == "部材情報")
            {
                // Example: name "長さ[mm]" gives "Parts.長さ[mm]" and, because it ends in "]", also
                // "Parts.ParameterWithUnit_長さ[mm]". UpdatePartsPropertyName and
                // SplitPartsParameterWithUnit split that second form back into name and unit.
                string idStr = "Parts." + name;
                if (!valueList.Contains(idStr))
                {
                    valueList.Add(idStr);
                }
                // Only names with a trailing bracket get the unit form. A plain name gets just the
                // "Parts." ID.
                if (name.EndsWith("]"))
                {
                    string idStr2 = "Parts.ParameterWithUnit_" + name;
                    if (!valueList.Contains(idStr2))
                    {
                        valueList.Add(idStr2);
                    }
                }
            }
            // 部材情報(BLCJ標準　仕様属性項目)
            else if (category == "部材情報(BLCJ標準 仕様属性項目)")
            {
                string idStr = "PartsStemValue.StemValue_" + name;
                if (!valueList.Contains(idStr))
                {
                    valueList.Add(idStr);
                }
                if (name.EndsWith("]"))
                {
                    string idStr2 = "PartsStemValue.StemValue_ParameterWithUnit_" + name;
                    if (!valueList.Contains(idStr2))
                    {
                        valueList.Add(idStr2);
                    }
                }
            }
            // 部材情報(BLCJ標準)
            else if (category == "部材情報(BLCJ標準)")
            {
                string idStr = "PartsStemItem.StemItem_" + name;
                if (!valueList.Contains(idStr))
                {
                    valueList.Add(idStr);
                }
            }
            // ハイパーリンク
            else if (category == "ハイパーリンク")
            {
                // This prefix is exactly the 20 characters that CreateNonRegistrationInfo removes
                // with Substring(20), so the synthesized ID decodes back to Name == name.
                string idStr = "HyperLink.HyperLink-" + name;
                if (!valueList.Contains(idStr))
                {
                    valueList.Add(idStr);
                }
            }
            // 部材パラメータ
            else if (category == "部材パラメータ")
            {
                string idStr = "Parametric." + name;
                if (!valueList.Contains(idStr))
                {
                    valueList.Add(idStr);
                }
            }
            // IFC情報
            else if (category == "IFC情報")
            {
                string idStr = "IfcInformation.Ifc|" + name;
                if (!valueList.Contains(idStr))
                {
                    valueList.Add(idStr);
                }
            }
            // カスタム
            else if (category == "カスタム")
            {
                // The plain custom title maps to the uncategorized key. A bracketed title has its
                // category name recovered from the title before the ID is built.
                string idStr = CustomPropertySetting.ToPropertyID("UnCategorizedKey", name);
                if (!valueList.Contains(idStr))
                {
                    valueList.Add(idStr);
                }
            }
            // カスタム[XXX]
            else if (category.StartsWith("カスタム["))
            {
                string idStr = CustomPropertySetting.ToPropertyID(CustomPropertySetting.ToCategoryNameFromCategoryTitle(category), name);
                if (!valueList.Contains(idStr))
                {
                    valueList.Add(idStr);
                }
            }
            // カスタム(XXX)
            else if (category.StartsWith("カスタム("))
            {
                // The parenthesised custom form is routed through ExternalProperties, so the ID it
                // produces belongs to the external-property family rather than Custom.
                string idStr = ExternalProperties.ToPropertyID(ExternalProperties.ToCategoryFromShortTitle(category), name);
                if (!valueList.Contains(idStr))
                {
                    valueList.Add(idStr);
                }
            }
            // 物件情報
            else if (category == "物件情報")
            {
                // Example: "物件情報" with "建物用途" yields "DocumentInfo.DocumentInfoProperty_建物用途".
                // CreateNonRegistrationInfo strips the 21-character "DocumentInfoProperty_" prefix
                // to get "建物用途" again.
                string idStr = "DocumentInfo.DocumentInfoProperty_" + name;
                if (!valueList.Contains(idStr))
                {
                    valueList.Add(idStr);
                }
            }
            // 図面情報
            else if (category == "図面情報")
            {
                // Drawing names get both the frame form and the layout form. When the layout ID is
                // built, its ValueListID points back to the frame form, so both share one value
                // list.
                string idStr1 = "DrawingInfo.DrawingInfoProperty_" + name;
                if (!valueList.Contains(idStr1))
                {
                    valueList.Add(idStr1);
                }

                string idStr2 = "LayoutDrawingInfo.DrawingInfoProperty_" + name;
                if (!valueList.Contains(idStr2))
                {
                    valueList.Add(idStr2);
                }
            }
            // 設計用屋外条件
            else if (category == "設計用屋外条件")
            {
                string idStr = "DesignOutdoorCondition.DesignOutdoorConditionProperty_" + name;
                if (!valueList.Contains(idStr))
                {
                    valueList.Add(idStr);
                }
            }
            // スペース
            else if (category == "スペース")
            {
                string idStr = null;
                // Two display names map to fixed zone tokens instead of the name text. This
                // mirrors CreateNonRegistrationInfo, which turns room and board-territory zone
                // categories back into these names.
                if (name == "部屋")
                {
                    idStr = "Zone.ZoneProperty____ROOM___";
                }
                else if (name == "盤の管理範囲")
                {
                    idStr = "Zone.ZoneProperty_" + "___BOARDTERRITORY___";
                }
                else
                {
                    idStr = "Zone.ZoneProperty_" + name;
                }

                if (!valueList.Contains(idStr))
                {
                    valueList.Add(idStr);
                }
            }
            // 系統管理
            else if (category == "系統管理")
            {
                string idStr = "EntityTree.EntityTreeProperty_" + name;
                if (!valueList.Contains(idStr))
                {
                    valueList.Add(idStr);
                }
            }
            // イメージ
            else if (category == "イメージ")
            {
                // Each image name yields both the linked form and the embedded form.
                // CreateNonRegistrationInfo treats the embedded one as a sub-parameter.
                string idStr = "ImageProperty.ImageProperty-" + name;
                if (!valueList.Contains(idStr))
                {
                    valueList.Add(idStr);
                }

                string idStr2 = "ImageProperty.ImageProperty_Embedded-" + name;
                if (!valueList.Contains(idStr2))
                {
                    valueList.Add(idStr2);
                }
            }
            // 部屋諸元
            else if (category.StartsWith("部屋諸元"))
            {
                // ここからわかるように、部屋諸元の属性名に無名は使えない。xmlに書いてないといけない
                string idStr = RoomSpecificationProperties.ToPropertyID(RoomSpecificationProperties.ToCategoryFromShortTitle(category), RoomSpecificationProperties.ToIndexIDFromIndexedName(name));
                if (!valueList.Contains(idStr))
                {
                    valueList.Add(idStr);
                }
            }

            GC.KeepAlive(this);
            return valueList;
        }

        /// <summary>
        /// 属性ID「たとえば"DocumentInfo.DocumentInfoProperty_建物用途"」
        /// に対応した属性ID「たとえば"Document.DocumentInfoProperty_Plural_A建物の用途"」
        /// を取得する
        /// </summary>
        /// <param name="id">たとえば"DocumentInfo.DocumentInfoProperty_建物用途"</param>
        /// <returns>たとえば"DocumentInfo.DocumentInfoProperty_Plural_A建物の用途"リスト</returns>
        public StringCollection GetSameIDs(string id)
        {
            // IFC IDs are returned alone, without any lookup, so no other ID is ever treated as
            // their equal.
            if (!string.IsNullOrEmpty(id) && id.StartsWith("IfcInformation."))
            {
                StringCollection valueList = new StringCollection();
                valueList.Add(id);
                GC.KeepAlive(this);
                return valueList;
            }

            // 属性情報を取得する
            PropertyInfo info = this.GetInfo(id);
            // GetInfo may build and cache the entry. The answer is every ID, stored or synthesized
            // by GetIDs, that shares this entry's Category and Name, and the input ID itself is
            // normally among them. A null result means the ID could not be resolved, for example
            // because it has no '.'.
            if (info != null)
            {
                // 属性カテゴリ名「たとえば"物件情報"」
                // 属性名「たとえば"建物用途"」
                // に対応した属性IDのリストを取得する
                return this.GetIDs(info.Category, info.Name);
            }

            // 対応なし
            return null;
        }

        /// <summary>
        /// <see cref="GetSameIDs"/>
        /// の静的情報のみを取得する。動的情報を作成しない
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public StringCollection FindSameIDs(string id)
        {
            // 属性情報を取得する
            PropertyInfo info = this.FindInfo(id);
            // FindInfo does not cache, so this variant leaves both maps unchanged even for an
            // unknown ID. The GetIDs step still appends synthesized IDs.
            if (info != null)
            {
                // 属性カテゴリ名「たとえば"物件情報"」
                // 属性名「たとえば"建物用途"」
                // に対応した属性IDのリストを取得する
                return this.GetIDs(info.Category, info.Name);
            }

            // 対応なし
            return null;
        }
        #endregion プロパティ情報の存在チェック

        #region プロパティ情報の読み込み、保存
        /// <summary>
        /// マルチスレッド中にプロパティ情報パスアクセスモードにする
        /// </summary>
        public void BeginParallel()
        {
            // Call before worker threads start using the indexer. From here on, built definitions
            // go to the concurrent map and the plain dictionary is only read by lookups. Calling
            // it twice keeps the existing map.
            if (concurrentDictionary == null)
            {
                concurrentDictionary = new ConcurrentDictionary<string, PropertyInfo>();
            }
        }

        /// <summary>
        /// マルチスレッド中のプロパティ情報パスアクセスモード終わる
        /// </summary>
        public void EndParallel()
        {
            // Call only after every parallel reader has stopped, because this writes the plain
            // Dictionary. Afterwards the indexer caches into the static map again.
            var concurrentDictionary = this.concurrentDictionary;
            if (concurrentDictionary != null)
            {
                foreach (var pair in concurrentDictionary)
                {
                    // A dynamic entry overwrites any static entry under the same key.
                    dictionary[pair.Key] = pair.Value;
                }
                this.concurrentDictionary = null;
            }
        }

        /// <summary>
        /// プロパティ情報の読込み
        /// </summary>
        /// <param name="fileName">CPropertyInfomationParser.cppで作成したプロパティ情報のxmlファイル</param>
        /// <param name="getXmlExistFlags">プロパティ情報のxmlファイルに存在した情報をgetXmlExistFlags()から取得できるようにするかどうか</param>
        /// <returns></returns>
        public bool Load(string fileName, bool getXmlExistFlags)
        {
            // XMLドキュメント
            XmlDocument document = new XmlDocument();

            // ドキュメントを読み込み
            document.Load(fileName);

            // Loading appends to what is already held. Every Category element advances
            // categoryCount, so a second file's categories get sort numbers after the first
            // file's. XmlDocument.Load throws for a missing file or malformed XML instead of
            // returning false.
            XmlElement documentElement = document.DocumentElement;
            if (documentElement == null)
            {
                GC.KeepAlive(this);
                return false;
            }

            // カテゴリの要素
            XmlElement xmlCategoryElement = null;

            // プロパティ情報の要素
            XmlElement xmlPropertyInfoElement = null;

            // ルート要素の子要素を巡回する
            int sortNo = this.categoryCount * categoryOffset;
            // Each category's numbers start at categoryCount * 10000. Example: after an earlier
            // load of 3 categories, the first category of this file starts at 30000 and the next
            // one at 40000.
            foreach (XmlNode xmlRootChildNode in documentElement.ChildNodes)
            {
                // 子要素の要素を取得する
                xmlCategoryElement = xmlRootChildNode as XmlElement;
                if (xmlCategoryElement == null)
                {
                    continue;
                }

                // 要素がCategoryでなければ継続する
                if (xmlCategoryElement.Name != "Category")
                {
                    continue;
                }

                // カテゴリを取得する
                string category = xmlCategoryElement.GetAttribute("Name");
                // A Category with an empty Name contributes no entries, but still uses up a
                // 10000-wide sort block when the loop advances.
                if (string.IsNullOrEmpty(category) == false)
                {
                    // カテゴリの子要素を巡回する
                    foreach (XmlNode xmlCategoryChildNode in xmlCategoryElement.ChildNodes)
                    {
                        // カテゴリの子要素の要素を取得する
                        xmlPropertyInfoElement = xmlCategoryChildNode as XmlElement;
                        if (xmlPropertyInfoElement == null)
                        {
                            continue;
                        }

                        // 要素がPropertyInfoでなければ継続する
                        if (xmlPropertyInfoElement.Name != "PropertyInfo")
                        {
                            continue;
                        }

                        // プロパティ情報を生成する
                        PropertyInfo propertyInfo = this.Create(xmlPropertyInfoElement, category, getXmlExistFlags);

                        // プロパティ情報が生成されなかったら継続する
                        if (propertyInfo == null)
                        {
                            // Create returns null when the element lacks a Name, an ID or a usable
                            // CellType.
                            continue;
                        }

                        // プロパティ情報の静的情報に存在したら継続する
                        if (this.dictionary.ContainsKey(propertyInfo.ID) == true)
                        {
                            // The first definition of an ID wins, whether it comes from this file
                            // or an earlier load. A skipped duplicate does not consume a sort
                            // number.
                            continue;
                        }

                        // リストに追加する
                        propertyInfo.SortNo = sortNo;
                        // The entry takes the current number before any increment, so the first
                        // entry of a category gets exactly the block start.
                        this.dictionary[propertyInfo.ID] = propertyInfo;

                        // カテゴリを取得する
                        string idCategory = "";
                        // The ID prefix up to the first '.', for example "Zone" for
                        // "Zone.ZoneProperty_X". An ID with no '.' gives an empty prefix, which is
                        // not in the list below, so it advances the counter.
                        int index = propertyInfo.ID.IndexOf('.');
                        if (index >= 0)
                        {
                            idCategory = propertyInfo.ID.Substring(0, index);
                        }

                        // 以下のカテゴリ以外は順番をA列非表示より後にずらす
                        // ※Partsのみ別のカテゴリで処理しているので、以下には無い
                        if (idCategory != "Parts" && idCategory != "HyperLink" && idCategory != "Parametric" && idCategory != "IfcInformation" && idCategory != "Custom" && idCategory != "Zone" && idCategory != "ImageProperty" && idCategory != "PartsStemValue" && idCategory != "PartsStemItem")
                        {
                            // Entries whose prefix is in the list share the current number with
                            // whatever follows. Example: with block 20000, a normal entry gets
                            // 20000, then a Parts entry gets 20001, and the next normal entry also
                            // gets 20001.
                            sortNo++;
                        }

                        // ベースIDコレクションにベースID一致の記載が無かったら追加する
                        if (!string.IsNullOrEmpty(propertyInfo.BaseID))
                        {
                            // エントリが無ければ生成
                            if (this.baseIDsDictionary.ContainsKey(propertyInfo.BaseID) == false)
                            {
                                // The base ID maps to every loaded ID that names it, in load order
                                // and without repeats. BaseIDsDictionary exposes this map
                                // directly.
                                this.baseIDsDictionary[propertyInfo.BaseID] = new StringCollection();
                            }

                            var collection = this.baseIDsDictionary[propertyInfo.BaseID];
                            if (!collection.Contains(propertyInfo.ID))
                            {
                                collection.Add(propertyInfo.ID);
                            }
                        }
                    }
                }

                // カテゴリの並び順を進める
                sortNo = (this.categoryCount += 1) * categoryOffset;
            }

            GC.KeepAlive(this);
            return true;

        }

        /// <summary>
        /// プロパティ情報の読込み
        /// </summary>
        /// <param name="fileName">CPropertyInfomationParser.cppで作成したプロパティ情報のxmlファイル</param>
        /// <returns></returns>
        public bool Load(string fileName)
        {
            // Loads without recording which tags were present. This overload alone never enables
            // Save.
            bool result = this.Load(fileName, false);
            return result;
        }

        /// <summary>
        /// プロパティ情報の保存
        /// </summary>
        /// <param name="fileName">CPropertyInfomationParser.cppで解読できるプロパティ情報のxmlファイル</param>
        /// <returns></returns>
        public bool Save(string fileName, Dictionary<string, string> words)
        {
            // Save works only after a Load with getXmlExistFlags set has parsed at least one
            // element with a Name and an ID, because that is what creates the tag map.
            if (this.xmlExistFlags == null)
            {
                return false;
            }

            // XML用doc +
            var document = Xml.CreateXmlDocument();
            if (document == null)
            {
                GC.KeepAlive(this);
                return false;
            }

            var documentElement = document.DocumentElement;
            if (documentElement == null)
            {
                GC.KeepAlive(this);
                return false;
            }

            XmlElement xmlPropertyInfoElement = null;
            XmlElement xmlCategoryElement = null;
            XmlElement xmlTagElement = null;

            // The first PropertyInfo element sits directly under the root with an empty ID. Its
            // Name is the translated notice if words has one, otherwise the notice wrapped in
            // "++", the same marker Translation uses for untranslated text.
            xmlPropertyInfoElement = document.CreateElement("PropertyInfo", documentElement.NamespaceURI);
            if (xmlPropertyInfoElement != null)
            {
                documentElement.AppendChild(xmlPropertyInfoElement);
                string text = "※これは、データグリッド表示でNameとIDを前に持ってくるためにダミーで追加している";
                string value = null;
                if (!words.TryGetValue(text, out value))
                {
                    string heading = "++";
                    value = heading + text + heading;
                }
                xmlPropertyInfoElement.SetAttribute("Name", value);
                xmlPropertyInfoElement.SetAttribute("ID", "");
            }

            // One Category element per ID prefix, created the first time an entry with that prefix
            // comes up in dictionary enumeration order.
            Dictionary<string, XmlElement> categoryDictionary = new Dictionary<string, XmlElement>();

            // プロパティ情報を保存する
            foreach (string id in this.dictionary.Keys)
            {
                // プロパティ情報を取得
                PropertyInfo propertyInfo = this.dictionary[id];

                // カテゴリタグIDを取得
                int separatorIndex = propertyInfo.ID.IndexOf('.');
                // Example: "DocumentInfo.DocumentInfoProperty_X" gives the tag ID "DocumentInfo".
                // All entries with that prefix go under the same Category element.
                string categoryTagID = separatorIndex >= 0 ? propertyInfo.ID.Substring(0, separatorIndex) : "";

                // 対応するカテゴリタグの要素が見つからない場合
                xmlCategoryElement = null;
                if (categoryDictionary.TryGetValue(categoryTagID, out xmlCategoryElement) == false)
                {
                    // 新しいカテゴリタグの要素を作成する
                    xmlCategoryElement = document.CreateElement("Category", documentElement.NamespaceURI);

                    if (xmlCategoryElement == null)
                    {
                        continue;
                    }

                    // 要素のリンクを繋げる
                    documentElement.AppendChild(xmlCategoryElement);

                    // The element's Name comes from the first entry seen with this prefix. Later
                    // entries with the same prefix but a different Category are still written
                    // under it.
                    xmlCategoryElement.SetAttribute("Name", propertyInfo.Category);

                    // 指定の要素キーに、要素を書き込む
                    categoryDictionary[categoryTagID] = xmlCategoryElement;
                }

                if (xmlCategoryElement == null)
                {
                    continue;
                }

                // プロパティ情報の要素を作成する
                xmlPropertyInfoElement = document.CreateElement("PropertyInfo", xmlCategoryElement.NamespaceURI);
                if (xmlPropertyInfoElement == null)
                {
                    continue;
                }

                // 要素のリンクを繋げる
                xmlCategoryElement.AppendChild(xmlPropertyInfoElement);

                xmlPropertyInfoElement.SetAttribute("Name", propertyInfo.Name);
                xmlPropertyInfoElement.SetAttribute("ID", propertyInfo.ID);

                // IDs without an entry in xmlExistFlags are written with no tags. IDs added by
                // Translation get one only when flags exist.
                StringCollection tagNames;
                if (!this.xmlExistFlags.TryGetValue(id, out tagNames))
                {
                    tagNames = new StringCollection();
                }
                // Tags are written in the order Create recorded them, which follows Create's fixed
                // order of checks rather than the order in the source file.
                foreach (string tagName in tagNames)
                {
                    // タグ要素を作成する
                    xmlTagElement = document.CreateElement(tagName, xmlPropertyInfoElement.NamespaceURI);

                    if (xmlTagElement == null)
                    {
                        continue;
                    }

                    // 要素のリンクを繋げる
                    xmlPropertyInfoElement.AppendChild(xmlTagElement);

                    if (tagName == "Explanation")
                    {
                        xmlTagElement.InnerText = propertyInfo.Explanation;
                    }
                    else if (tagName == "SubParameter")
                    {
                        xmlTagElement.InnerText = propertyInfo.SubParameter;
                    }
                    else if (tagName == "CellType")
                    {
                        // The cell type is written as the enum member name.
                        xmlTagElement.InnerText = ((PropertyCellType)propertyInfo.CellType).ToString();
                    }
                    else if (tagName == "FormatID")
                    {
                        xmlTagElement.InnerText = propertyInfo.FormatID;
                    }
                    else if (tagName == "ValueListID")
                    {
                        xmlTagElement.InnerText = propertyInfo.ValueListID;
                    }
                    else if (tagName == "AssemblyName")
                    {
                        xmlTagElement.InnerText = propertyInfo.AssemblyName;
                    }
                    else if (tagName == "TypeName")
                    {
                        xmlTagElement.InnerText = propertyInfo.TypeName;
                    }
                    else if (tagName == "Command")
                    {
                        xmlTagElement.InnerText = propertyInfo.Command;
                    }
                    else if (tagName == "Option")
                    {
                        // Option attributes are written only when true. A false flag leaves the
                        // Option element without that attribute.
                        if (propertyInfo.UpdateAutoEnvelope)
                        {

                            bool updateAutoEnvelope = propertyInfo.UpdateAutoEnvelope;
                            string attribute = "UpdateAutoEnvelope";
                            xmlTagElement.SetAttribute(attribute, "" + updateAutoEnvelope);
                        }

                        if (propertyInfo.UpdateAutoWiringHiddenLine)
                        {

                            bool updateAutoWiringHiddenLine = propertyInfo.UpdateAutoWiringHiddenLine;
                            string attribute = "UpdateAutoWiringHiddenLine";
                            xmlTagElement.SetAttribute(attribute, "" + updateAutoWiringHiddenLine);
                        }
                    }
                    else if (tagName == "TextLink")
                    {
                        // Booleans are written through string concatenation, which gives "True" or
                        // "False".
                        bool textLink = propertyInfo.TextLink;
                        xmlTagElement.InnerText = "" + textLink;
                    }
                    else if (tagName == "DataLink")
                    {
                        bool dataLink = propertyInfo.DataLink;
                        xmlTagElement.InnerText = "" + dataLink;
                    }
                    else if (tagName == "BarItemType")
                    {
                        xmlTagElement.InnerText = ((PropertyBarItemType)propertyInfo.BarItemType).ToString();
                    }
                    else if (tagName == "PartsSearchSize")
                    {
                        bool partsSearchSize = propertyInfo.PartsSearchSize;
                        xmlTagElement.InnerText = "" + partsSearchSize;
                    }
                    else if (tagName == "BaseID")
                    {
                        xmlTagElement.InnerText = propertyInfo.BaseID;
                    }
                }
            }

            // XMLファイルを出力する
            document.Save(fileName);

            GC.KeepAlive(this);
            return true;
        }

        /// <summary>
        /// 翻訳
        /// </summary>
        /// <param name="words">元の文字列(パラメータ名 , 翻訳したパラメータ名)の辞書</param>
        /// <param name="partsWords">元の文字列(部材情報の属性、その表示名称)の辞書</param>
        /// <returns>ワードリスト 翻訳できなかった文字列リスト</returns>
        public StringCollection Translation(Dictionary<string, string> words, Dictionary<string, string> partsWords)
        {
            // Rewrites the static entries in place. Category, Name and any Explanation are each
            // replaced by their translation, or wrapped in "++" when words has none. The originals
            // without a translation are returned once each. A second call works on the already
            // rewritten texts, so "A" with no translation becomes "++A++" and then "++++A++++".
            StringCollection notWords = new StringCollection();

            // プロパティ情報を翻訳する
            foreach (string key in this.dictionary.Keys)
            {
                // プロパティ情報を取得
                PropertyInfo pathValue = this.dictionary[key];

                // カテゴリ名を翻訳する
                string tempPropertyName = null;
                if (words.TryGetValue(pathValue.Category, out tempPropertyName) == false)
                {
                    // なかった文字列を記録する
                    if (!notWords.Contains(pathValue.Category))
                    {
                        notWords.Add(pathValue.Category);
                    }

                    string head = "++";
                    tempPropertyName = head + pathValue.Category + head;
                }
                // Entries held in the concurrent map are not touched. Only the static dictionary
                // is rewritten.
                pathValue.Category = tempPropertyName;

                // 属性名を翻訳する
                tempPropertyName = null;
                if (words.TryGetValue(pathValue.Name, out tempPropertyName) == false)
                {
                    // なかった文字列を記録する
                    if (!notWords.Contains(pathValue.Name))
                    {
                        notWords.Add(pathValue.Name);
                    }

                    string head = "++";
                    tempPropertyName = head + pathValue.Name + head;
                }
                pathValue.Name = tempPropertyName;

                // 説明を翻訳する
                if (!string.IsNullOrEmpty(pathValue.Explanation))
                {
                    tempPropertyName = null;
                    if (words.TryGetValue(pathValue.Explanation, out tempPropertyName) == false)
                    {
                        // なかった文字列を記録する
                        if (!notWords.Contains(pathValue.Explanation))
                        {
                            notWords.Add(pathValue.Explanation);
                        }

                        string head = "++";
                        tempPropertyName = head + pathValue.Explanation + head;
                    }
                    pathValue.Explanation = tempPropertyName;
                }
            }

            // "部材情報"カテゴリを取得
            string tempCategoryName = "部材情報";
            string categoryName = null;
            // Looked up once and shared by every parts entry added below. If it is missing, it is
            // reported once in the returned list.
            if (words.TryGetValue(tempCategoryName, out categoryName) == false)
            {
                // なかった文字列を記録する
                if (!notWords.Contains(tempCategoryName))
                {
                    notWords.Add(tempCategoryName);
                }

                string head = "++";
                categoryName = head + tempCategoryName + head;
            }

            // 部材情報を翻訳する
            foreach (string key in partsWords.Keys)
            {
                string propertyID = "Parts." + key;
                // A parts key that is already loaded keeps its loaded definition. Only missing
                // keys get a new Text entry, whose Name is the translated display name from
                // partsWords.
                if (!this.dictionary.ContainsKey(propertyID))
                {
                    // プロパティ情報を作成する
                    PropertyInfo propertyInfo = new PropertyInfo();
                    propertyInfo.ID = propertyID;
                    propertyInfo.ParameterName = key;

                    // カテゴリを"部材情報"に設定する
                    propertyInfo.Category = categoryName;

                    // 属性名を翻訳する
                    string tempPropertyName = partsWords[key];
                    string propertyName = null;
                    if (words.TryGetValue(tempPropertyName, out propertyName) == false)
                    {
                        // なかった文字列を記録する
                        if (!notWords.Contains(tempPropertyName))
                        {
                            notWords.Add(tempPropertyName);
                        }

                        string head = "++";
                        propertyName = head + tempPropertyName + head;
                    }
                    propertyInfo.Name = propertyName;

                    // セルの型をTextにする
                    propertyInfo.CellType = PropertyCellType.Text;

                    // When tag flags exist, CellType is recorded for the new ID so that Save
                    // writes its Text cell type. Without flags, nothing is recorded.
                    if (this.xmlExistFlags != null)
                    {
                        StringCollection flags = null;
                        if (!this.xmlExistFlags.TryGetValue(propertyInfo.ID, out flags))
                        {
                            flags = new StringCollection();
                            this.xmlExistFlags[propertyInfo.ID] = flags;
                        }
                        flags.Add("CellType");
                    }

                    // プロパティ情報にプロパティ情報を追加する
                    this.dictionary[propertyInfo.ID] = propertyInfo;
                }
            }

            GC.KeepAlive(this);
            return notWords;
        }

        /// <summary>
        /// this の情報と 引数の情報を比較して、比較されなかった「それぞれから」の結果を別な配列で返す。
        /// つまり、引数の情報が無い項目を、引数の情報内に検索する。
        /// なお、属性コロンプレート(Propertyinfos)のIDのみを比較する
        /// </summary>
        /// <param name="infos">比較対象の情報</param>
        /// <param name="noContains">引数の情報内に無かったもの</param>
        /// <param name="extra">引数の情報内に余ってしまったもの</param>
        public void Compair(PropertyInfos infos, List<string> noContains, List<string> extra)
        {
            // this が引数の情報つまりinfoに無いなら貯める
            foreach (string keyStr in this.Keys)
            {
                // Compares by ID only, through Contains on both sides, so entries that only the
                // indexer could build do not count as present. Results are appended to the lists
                // the caller passes in, which are not cleared first.
                if (!infos.Contains(keyStr))
                {
                    noContains.Add(keyStr);
                }
            }

            // つまり、引数の情報が余っているなら貯める
            foreach (string keyStr in infos.Keys)
            {
                if (!this.Contains(keyStr))
                {
                    extra.Add(keyStr);
                }
            }

            GC.KeepAlive(this);
        }

        /// <summary>
        /// 戻り値は、propertyNameに"[の除いた名称]"、unitに"mm"、等々入る
        /// </summary>
        /// <param name="propertyID"><see cref="PropertyInfo.ID"/>参照</param>
        /// <param name="propertyName"><see cref="PropertyInfo.Name"/>参照</param>
        /// <param name="unit"></param>
        /// <returns></returns>
        public static bool SplitPartsParameterWithUnit(string propertyID, ref string propertyName, ref string unit)
        {
            // Example: "Parts.ParameterWithUnit_長さ[mm]" returns true with propertyName "長さ" and
            // unit "mm". Without a final bracket, the whole remainder becomes the name and unit is
            // "". Other IDs return false and leave both refs untouched.
            const string keyword = "Parts.ParameterWithUnit_";

            // 以下の属性IDに対応した属性情報を返す
            if (propertyID.StartsWith(keyword))
            {
                propertyName = propertyID.Substring(keyword.Length);

                unit = "";
                // Matches only a final bracket group with at least one character and no bracket
                // inside. So "長さ[]" keeps its brackets in the name and leaves unit empty.
                Match match = Regex.Match(propertyName, @"\[([^\[\]]+)\]$");
                if (match.Success)
                {
                    var matchGroup = match.Groups[1];
                    unit = matchGroup.Value;
                    var buff = propertyName;
                    propertyName = buff.Substring(0, match.Index);
                }

                return true;
            }

            return false;
        }
        #endregion プロパティ情報の読み込み、保存

        #region プライベートメソッド
        /// <summary>
        /// プロパティ情報を生成する
        /// </summary>
        /// <param name="xmlElement">XMLエレメント</param>
        /// <param name="category">カテゴリ名</param>
        /// <param name="getXmlExistFlags">プロパティ情報のxmlファイルに存在した情報をgetXmlExistFlags()から取得できるようにするかどうか</param>
        /// <returns>プロパティ情報(生成失敗はnullptr) 呼び出し側でdeleteで削除する必要があります</returns>
        private PropertyInfo Create(XmlElement xmlElement, string category, bool getXmlExistFlags)
        {
            PropertyInfo info = null;

            string infoName = xmlElement.GetAttribute("Name");
            string infoID = xmlElement.GetAttribute("ID");

            // The text after the first '.', for example "Size" for "Parts.Size". When the ID has
            // no '.', IndexOf returns -1 and the whole ID is used.
            string parameterName = infoID.Substring(infoID.IndexOf('.') + 1);

            // 属性情報の名称、属性IDが読み込めかどうか
            // 属性情報の属性ID、属性名が読み込めかどうか
            if (!string.IsNullOrEmpty(infoName) && !string.IsNullOrEmpty(infoID) && !string.IsNullOrEmpty(parameterName))
            {
                // 属性情報を新規作成する
                info = new PropertyInfo();
                // The Category comes from the enclosing Category element rather than from the ID,
                // so the same prefix can appear under several categories.
                info.ID = infoID;
                info.ParameterName = parameterName;
                info.Category = category;
                info.Name = infoName;

                if (getXmlExistFlags)
                {
                    // The tag map is created lazily on the first element that passes the Name and
                    // ID checks with flags requested. Each such ID gets a fresh tag list here.
                    if (xmlExistFlags == null)
                    {
                        xmlExistFlags = new Dictionary<string, StringCollection>();
                    }

                    var key = info.ID;
                    xmlExistFlags[key] = new StringCollection();
                }

                // 各要素に値が存在したら記録する
                XmlElement explanationElement = xmlElement["Explanation"];
                // The indexer returns the first child element with that name. Each tag that is
                // present sets its field and, with flags on, adds its name to the list that Save
                // later walks.
                if (explanationElement != null)
                {
                    info.Explanation = explanationElement.InnerText;
                    if (getXmlExistFlags)
                    {
                        string str = "Explanation";
                        xmlExistFlags[info.ID].Add(str);
                    }
                }

                XmlElement subParameterElement = xmlElement["SubParameter"];
                if (subParameterElement != null)
                {
                    info.SubParameter = subParameterElement.InnerText;
                    if (getXmlExistFlags)
                    {
                        string str = "SubParameter";
                        xmlExistFlags[info.ID].Add(str);
                    }
                }


                // 属性情報のセルの型を読み込む
                XmlElement cellTypeElement = xmlElement["CellType"];
                if (cellTypeElement != null)
                {
                    // The element text is parsed into the enum. The validity check below rejects
                    // an entry whose cell type is the enum default, whether the element was
                    // missing or parsed to that default.
                    info.CellType = StringConvert.ToEnum<PropertyCellType>(cellTypeElement.InnerText);
                    if (getXmlExistFlags)
                    {
                        string str = "CellType";
                        xmlExistFlags[info.ID].Add(str);
                    }
                }

                // 属性情報のフォーマットIDを読み込む
                XmlElement formatIDElement = xmlElement["FormatID"];
                if (formatIDElement != null)
                {
                    info.FormatID = formatIDElement.InnerText;
                    if (getXmlExistFlags)
                    {
                        string str = "FormatID";
                        xmlExistFlags[info.ID].Add(str);
                    }
                }

                // 属性情報の値一覧IDを読み込む
                XmlElement valueListIDElement = xmlElement["ValueListID"];
                if (valueListIDElement != null)
                {
                    info.ValueListID = valueListIDElement.InnerText;
                    if (getXmlExistFlags)
                    {
                        string str = "ValueListID";
                        xmlExistFlags[info.ID].Add(str);
                    }
                }

                // 属性情報のアセンブリ名を読み込む
                XmlElement assemblyNameElement = xmlElement["AssemblyName"];
                if (assemblyNameElement != null)
                {
                    info.AssemblyName = assemblyNameElement.InnerText;
                    if (getXmlExistFlags)
                    {
                        string str = "AssemblyName";
                        xmlExistFlags[info.ID].Add(str);
                    }
                }

                // 属性情報の型名を読み込む
                XmlElement typeNameElement = xmlElement["TypeName"];
                if (typeNameElement != null)
                {
                    info.TypeName = typeNameElement.InnerText;
                    if (getXmlExistFlags)
                    {
                        string str = "TypeName";
                        xmlExistFlags[info.ID].Add(str);
                    }
                }

                // 属性情報のコマンドを読み込む
                XmlElement commandElement = xmlElement["Command"];
                if (commandElement != null)
                {
                    info.Command = commandElement.InnerText;
                    if (getXmlExistFlags)
                    {
                        string str = "Command";
                        xmlExistFlags[info.ID].Add(str);
                    }
                }

                // 属性情報のバーアイテムタイプを読み込む
                XmlElement barItemTypeElement = xmlElement["BarItemType"];
                if (barItemTypeElement != null)
                {
                    info.BarItemType = StringConvert.ToEnum<PropertyBarItemType>(barItemTypeElement.InnerText);
                    if (getXmlExistFlags)
                    {
                        string str = "BarItemType";
                        xmlExistFlags[info.ID].Add(str);
                    }
                }

                // 属性情報の文字列リンクに使用するフラグを読み込む
                XmlElement textLinkElement = xmlElement["TextLink"];
                if (textLinkElement != null)
                {
                    info.TextLink = StringConvert.ToBoolean(textLinkElement.InnerText);
                    if (getXmlExistFlags)
                    {
                        string str = "TextLink";
                        xmlExistFlags[info.ID].Add(str);
                    }
                }
                else
                {
                    // Without an explicit TextLink element, the value-like cell types listed here
                    // default to true and every other type to false.
                    switch (info.CellType)
                    {
                        case PropertyCellType.List:
                        case PropertyCellType.Text:
                        case PropertyCellType.Integer:
                        case PropertyCellType.Real:
                        case PropertyCellType.DateTime:
                        case PropertyCellType.Font:
                            info.TextLink = true;
                            break;
                        default:
                            info.TextLink = false;
                            break;
                    }
                }

                // 属性情報のデータリンクに使用するフラグを読み込む
                XmlElement dataLinkElement = xmlElement["DataLink"];
                if (dataLinkElement != null)
                {
                    info.DataLink = StringConvert.ToBoolean(dataLinkElement.InnerText);
                    if (getXmlExistFlags)
                    {
                        string str = "DataLink";
                        xmlExistFlags[info.ID].Add(str);
                    }
                }
                else
                {
                    // DataLink defaults to true when the element is absent.
                    info.DataLink = true;
                }

                // 属性情報のベースIDを読み込む
                XmlElement baseIDElement = xmlElement["BaseID"];
                if (baseIDElement != null)
                {
                    info.BaseID = baseIDElement.InnerText;
                    if (getXmlExistFlags)
                    {
                        string str = "BaseID";
                        xmlExistFlags[info.ID].Add(str);
                    }
                }

                // 属性情報のオプションを読み込む
                XmlElement optionElement = xmlElement["Option"];
                if (optionElement != null)
                {
                    // The three flags are read from attributes of one Option element. An attribute
                    // that is absent is passed to the converter as an empty string.
                    info.UpdateAutoEnvelope = StringConvert.ToBoolean(optionElement.GetAttribute("UpdateAutoEnvelope"));
                    info.UpdateAutoWiringHiddenLine = StringConvert.ToBoolean(optionElement.GetAttribute("UpdateAutoWiringHiddenLine"));
                    info.EnabaleBaseFloor = StringConvert.ToBoolean(optionElement.GetAttribute("EnabaleBaseFloor"));

                    if (getXmlExistFlags)
                    {
                        string str = "Option";
                        xmlExistFlags[info.ID].Add(str);
                    }
                }

                // 属性情報の部材選別用に使用するフラグを読み込む
                XmlElement partsSearchSizeElement = xmlElement["PartsSearchSize"];
                if (partsSearchSizeElement != null)
                {
                    info.PartsSearchSize = StringConvert.ToBoolean(partsSearchSizeElement.InnerText);
                    if (getXmlExistFlags)
                    {
                        string str = "PartsSearchSize";
                        xmlExistFlags[info.ID].Add(str);
                    }
                }

                // 属性情報の変換しないダイアログ用のプロパティ文字列に使用するフラグを読み込む
                XmlElement nonFormatPropertyTextElement = xmlElement["NonFormatPropertyText"];
                if (nonFormatPropertyTextElement != null)
                {
                    info.NonFormatPropertyText = StringConvert.ToBoolean(nonFormatPropertyTextElement.InnerText);
                    if (getXmlExistFlags)
                    {
                        string str = "NonFormatPropertyText";
                        xmlExistFlags[info.ID].Add(str);
                    }
                }

                // 属性ID、カテゴリ名、属性名、セルの型のいずれかが読み込めなかったら失敗とする
                if (!string.IsNullOrEmpty(info.ID) && !string.IsNullOrEmpty(info.Category) && !string.IsNullOrEmpty(info.Name) && info.CellType != default(PropertyCellType))
                {
                    // Returned only when ID, Category, Name and a non-default CellType are all
                    // present.
                    return info;
                }

                // 失敗とする
                GC.KeepAlive(this);
                return null;
            }

            // 失敗とする
            GC.KeepAlive(this);
            return null;
        }

        /// <summary>
        /// プロパティ情報を生成する
        /// </summary>
        /// <param name="xmlElement">XMLエレメント</param>
        /// <param name="category">カテゴリ名</param>
        /// <returns>プロパティ情報(生成失敗はnullptr) 呼び出し側でdeleteで削除する必要があります</returns>
        private PropertyInfo Create(XmlElement xmlElement, string category)
        {
            return Create(xmlElement, category, false);
        }

        private bool IsLangReplaceProperty(XmlElement xmlElement)
        {
            foreach (XmlNode xmlNode in xmlElement.ChildNodes)
            {
                var childElement = xmlNode as XmlElement;
                if (childElement != null)
                {
                    const string langReplace = "LangReplace";
                    if (childElement.Name == langReplace && StringConvert.ToBoolean(childElement.InnerText))
                    {
                        GC.KeepAlive(this);
                        return true;
                    }
                }
            }
            GC.KeepAlive(this);
            return false;
        }

        /// <summary>
        /// プロパティ情報に存在しないプロパティ情報を生成する
        /// </summary>
        /// <param name="id">対象の属性ID</param>
        /// <returns>属性情報(生成失敗 : nullptr) 呼び出し側でdeleteで削除する必要があります</returns>
        private PropertyInfo CreateNonRegistrationInfo(string id)
        {
            PropertyInfo propertyInfo = null;
            string parameterName = null;
            string[] valueStrings;
            string[] rowStrings;
            string[] stringArray;
            string[] vals;
            char[] charArray;

            // Builds a definition from the ID text alone. Defaults are filled in first, and then
            // the branch for the ID's prefix rewrites the name, the cell type and the links. An ID
            // without '.' gives null, and that null is what makes the indexer, FindInfo and
            // GetSameIDs return null.
            int serchIndex = id.IndexOf('.');
            if (serchIndex < 0)
            {
                GC.KeepAlive(this);
                return null;
            }

            // idCategory keeps the trailing '.' (for "Parts.Size" it is "Parts."), so the equality
            // tests below match whole prefixes. category drops the valvavan and is only a fallback name
            // that GetSortNoAndCategory may replace.
            string idCategory = id.Substring(0, serchIndex + 1);
            string category = id.Substring(0, serchIndex);

            // ソート番号とカテゴリの取得
            int sortNo = this.GetSortNoAndCategory(idCategory, ref category);

            // ここからidCategory!=でカテゴリ設定に使ってはならない
            //             既存のInfoをもとに作っていないことを厳密に行う必要がある
            //             既存のInfoをもとに作っていないなら、下記カテゴリとぶつからなければいい

            // 属性情報を作成する
            propertyInfo = new PropertyInfo();
            // Defaults: Name is the parameter part, Text cell, no text link, data link on. The
            // sort number and category come from existing entries with the same prefix family, so
            // the new entry sorts with them.
            propertyInfo.ID = id;
            propertyInfo.ParameterName = parameterName = id.Substring(serchIndex + 1);
            propertyInfo.Category = category;
            propertyInfo.Name = parameterName;
            propertyInfo.TextLink = false;
            propertyInfo.DataLink = true;
            propertyInfo.CellType = PropertyCellType.Text;
            propertyInfo.SortNo = sortNo;

            // 部材情報の場合
            if (idCategory == "Parts.")
            {
                // Only ParameterWithUnit_ names change, becoming a known parts name plus its unit.
                // Every parts entry gets a text link.
                propertyInfo.Name = UpdatePartsPropertyName("Parts.", propertyInfo.Name);
                propertyInfo.TextLink = true;
            }

            // 部材情報(BLCJ標準　仕様属性項目)
            else if (idCategory == "PartsStemValue.")
            {
                propertyInfo.CellType = PropertyCellType.SubParameter;
                const string sub = "StemValue_";
                // Example: "PartsStemValue.StemValue_長さ" gives the Name "長さ". A ParameterWithUnit_
                // remainder is then resolved against "PartsStemValue." entries, not "Parts." ones.
                string buffName = propertyInfo.Name.Substring(sub.Length);
                propertyInfo.Name = UpdatePartsPropertyName("PartsStemValue.", buffName);
                propertyInfo.TextLink = false;
            }

            // 部材情報(BLCJ標準)
            else if (idCategory == "PartsStemItem.")
            {
                propertyInfo.CellType = PropertyCellType.SubParameter;
                const string sub = "StemItem_";
                // Removes "StemItem_". The ID is expected to carry this prefix, because Substring
                // does not check for it.
                propertyInfo.Name = propertyInfo.Name.Substring(sub.Length);
                propertyInfo.TextLink = false;
            }

            // ハイパーリンクの場合
            else if (idCategory == "HyperLink.")
            {
                //文字列ハイパーリンク形式
                //属性IDから"HyperLink.HyperLink-"を取ったものが名称になる
                //属性カテゴリ名はIDに含まれないので、"物件情報"の"図面NO."みたいな属性は登録できない
                propertyInfo.CellType = PropertyCellType.HyperLink;
                // 20 is the length of "HyperLink.HyperLink-", so "HyperLink.HyperLink-図面" gives
                // the Name "図面".
                propertyInfo.Name = id.Substring(20);
                propertyInfo.TextLink = true;
            }

            // イメージの場合
            else if (idCategory == "ImageProperty.")
            {
                if (propertyInfo.Name.StartsWith("ImageProperty_Embedded-"))
                {
                    propertyInfo.CellType = PropertyCellType.SubParameter;
                    // 23 is the length of "ImageProperty_Embedded-" and is cut from the parameter
                    // part. The other branch cuts 28, the length of
                    // "ImageProperty.ImageProperty-", from the full ID.
                    propertyInfo.Name = propertyInfo.Name.Substring(23);
                    propertyInfo.TextLink = false;
                }
                else
                {
                    propertyInfo.CellType = PropertyCellType.ImageProperty;
                    propertyInfo.Name = id.Substring(28);
                    propertyInfo.TextLink = true;
                }
            }

            // 部材パラメータ
            else if (idCategory == "Parametric.")
            {
                // Parametric entries keep the parameter part as their name and are shown as
                // unitless real numbers.
                propertyInfo.CellType = PropertyCellType.Real;
                propertyInfo.FormatID = "NoUnitFormat";
                propertyInfo.TextLink = true;
            }

            // IFC情報
            else if (idCategory == "IfcInformation.")
            {
                if (propertyInfo.ParameterName.StartsWith("Ifc|"))
                {
                    charArray = new char[1];
                    charArray[0] = '|';
                    stringArray = propertyInfo.ParameterName.Split(charArray);
                    if (stringArray.Length == 4)
                    {
                        if (StringConvert.ToInt32(stringArray[3]) == 0)
                        {
                            propertyInfo.Name = stringArray[2] + "　" + "（" + stringArray[1] + "）";
                        }
                        else
                        {
                            propertyInfo.Name = stringArray[2] + "_" + stringArray[3] + "　" + "（" + stringArray[1] + "）";
                        }
                    }
                }
                propertyInfo.TextLink = true;
            }

            // カスタム
            else if (idCategory.StartsWith("Custom"))
            {
                // The custom helper splits the parameter part into category title and name. The
                // full ID doubles as the value-list key.
                Tuple<string, string> tuple = CustomPropertySetting.ToCategoryTitleAndPropertyName(propertyInfo.ParameterName);
                propertyInfo.Category = tuple.Item1;
                propertyInfo.Name = tuple.Item2;
                propertyInfo.ValueListID = id;
                propertyInfo.TextLink = true;
            }

            // 連携属性
            else if (idCategory.StartsWith("ExternalProperty"))
            {
                // External entries take their category title and name from the parameter part, so
                // they can differ from the fallback category found by prefix.
                propertyInfo.Category = ExternalProperties.ToCategoryShortTitle(propertyInfo.ParameterName);
                propertyInfo.Name = ExternalProperties.ToName(propertyInfo.ParameterName);
                propertyInfo.TextLink = true;
            }

            // 部屋諸元
            else if (idCategory.StartsWith("RoomSpecification_"))
            {
                // The category title and indexed name are both decoded from the parameter part.
                // GetIDs reverses this for categories starting with "部屋諸元".
                propertyInfo.Category = RoomSpecificationProperties.ToCategoryShortTitle(propertyInfo.ParameterName);
                propertyInfo.Name = RoomSpecificationProperties.ToIndexedName(propertyInfo.ParameterName);
                propertyInfo.TextLink = true;
            }

            // 部屋諸元(フリー記入) RoomSpecificationText.部屋諸元(フリー記入テキスト)◆1◆建築化照明用途◆使用エネルギー◆燈数◆比エネ区分等

            // 重要：部屋諸元一式で集計表を作る場合、部屋諸元(フリー記入)は対象外なので、ここに書く属性情報の名称を「部屋諸元(フリー記入)」にはしない

            else if (idCategory.StartsWith("RoomSpecificationText."))
            {
                propertyInfo.Category = "部屋諸元";
                propertyInfo.Name = "部屋諸元";
                // The parameter name is assumed to start with "Value_", which is cut off before
                // splitting. The fields are separated by a control character, and blank fields are
                // kept.
                string buff = propertyInfo.ParameterName.Substring("Value_".Length);
                valueStrings = new string[1];
                valueStrings[0] = "\u001f";
                rowStrings = buff.Split(valueStrings, StringSplitOptions.None);
                // With fewer than six fields, the name stays "部屋諸元". Otherwise it
                // becomes field 0 + "-" + field 3.
                if (rowStrings.Length >= 6)
                {
                    // Example: fields a, b, c, d, e, f give the Name "a-d".
                    string entText = rowStrings[3];
                    {
                        propertyInfo.Name = rowStrings[0] + "-" + entText;
                    }
                }
                propertyInfo.TextLink = true;
            }

            // 系統管理
            else if (idCategory == "EntityTree.")
            {
                //EntityTreeProperty_系統名

                if (propertyInfo.Name.StartsWith("EntityTreeProperty_"))
                {
                    // 19 is the length of "EntityTreeProperty_".
                    propertyInfo.Name = propertyInfo.Name.Substring(19);
                }
                propertyInfo.CellType = PropertyCellType.Text;
            }
            // 物件情報
            else if (idCategory == "DocumentInfo.")
            {
                if (propertyInfo.Name.StartsWith("DocumentInfoProperty_"))
                {
                    // 21 is the length of "DocumentInfoProperty_". The full ID serves as the
                    // value-list key.
                    propertyInfo.Name = propertyInfo.Name.Substring(21);
                }
                propertyInfo.ValueListID = id;
                propertyInfo.TextLink = true;
            }
            // 図面情報
            else if (idCategory == "DrawingInfo." || idCategory == "LayoutDrawingInfo.")
            {
                if (propertyInfo.Name.StartsWith("DrawingInfoProperty_"))
                {
                    // 20 is the length of "DrawingInfoProperty_", and both the frame and the
                    // layout prefix carry it in their parameter part.
                    propertyInfo.Name = propertyInfo.Name.Substring(20);
                }

                //図枠が「DrawingInfo.」でレイアウトが「LayoutDrawingInfo.」のままだと、
                //「DrawingInfoProperty_図面番号」か、「DrawingInfoProperty_Plural_A〇〇」のどちらかが属性情報パレットのデータグリッドの新規値に連動できない
                //だから、新たに属性IDを定義して同じ属性情報にする
                string valueListID = id;
                if (idCategory == "LayoutDrawingInfo.")
                {
                    // Example: "LayoutDrawingInfo.DrawingInfoProperty_図面番号" gets the ValueListID
                    // "DrawingInfo.DrawingInfoProperty_図面番号", the same key as the frame entry.
                    valueListID = "DrawingInfo.DrawingInfoProperty_" + propertyInfo.Name;
                }

                propertyInfo.ValueListID = valueListID;
                propertyInfo.TextLink = true;
            }
            // 設計用屋外条件
            else if (idCategory == "DesignOutdoorCondition.")
            {
                if (propertyInfo.Name.StartsWith("DesignOutdoorConditionProperty_"))
                {
                    // 31 is the length of "DesignOutdoorConditionProperty_".
                    propertyInfo.Name = propertyInfo.Name.Substring(31);
                }
                propertyInfo.ValueListID = id;
                propertyInfo.TextLink = true;
            }
            // スペース
            else if (idCategory == "Zone.")
            {
                // A zone property is a linkable ZoneProperty cell named after the zone category.
                // Room and board-territory categories get the fixed display names that GetIDs maps
                // back. Zone IDs matching neither prefix keep the defaults.
                if (propertyInfo.Name.StartsWith("ZoneProperty_"))
                {
                    const string zoneStr = "ZoneProperty_";
                    string zoneCategoryName = propertyInfo.Name.Substring(zoneStr.Length);
                    propertyInfo.Name = zoneCategoryName;
                    if (ZoneCategory.IsRoomCategoryName(zoneCategoryName))
                    {
                        propertyInfo.Name = "部屋";
                    }
                    else if (ZoneCategory.IsBoardTerritoryCategoryName(propertyInfo.Name))
                    {
                        propertyInfo.Name = "盤の管理範囲";
                    }
                    propertyInfo.ValueListID = id;
                    propertyInfo.CellType = PropertyCellType.ZoneProperty;
                    propertyInfo.TextLink = true;
                }
                else if (propertyInfo.Name.StartsWith("DependZoneProperty_"))
                {
                    // The dependent form is treated as a sub-parameter without text link, but it
                    // gets the same name mapping as the main form.
                    const string depZoneStr = "DependZoneProperty_";
                    string zoneCategoryName = propertyInfo.Name.Substring(depZoneStr.Length);
                    propertyInfo.Name = zoneCategoryName;
                    if (ZoneCategory.IsRoomCategoryName(zoneCategoryName))
                    {
                        propertyInfo.Name = "部屋";
                    }
                    else if (ZoneCategory.IsBoardTerritoryCategoryName(propertyInfo.Name))
                    {
                        propertyInfo.Name = "盤の管理範囲";
                    }
                    propertyInfo.ValueListID = id;
                    propertyInfo.CellType = PropertyCellType.SubParameter;
                    propertyInfo.TextLink = false;
                }
            }
            // 盤の管理 1次側
            else if (idCategory == "ElBoardManagementPrimaryTable.")
            {
                // The part after the head holds two leading fields before the item name. Without
                // the head, the entry keeps its defaults.
                const string head = "ElBoardManagementPrimaryTable_";
                if (propertyInfo.Name.StartsWith(head))
                {
                    string buff = propertyInfo.Name.Substring(head.Length);
                    charArray = new char[1];
                    charArray[0] = '_';
                    vals = buff.Split(charArray);
                    // Skips the first two '_'-separated fields and their two separators. Example:
                    // "P1_Q22_電圧" gives 2 + 2 + 3 = 7, and Substring(7) is "電圧". An item name
                    // containing '_' keeps it, so "P_Q_a_b" gives "a_b".
                    int sub = 2 + vals[0].Length + vals[1].Length;
                    propertyInfo.Name = buff.Substring(sub);
                    propertyInfo.CellType = PropertyCellType.Text;
                    propertyInfo.TextLink = true;
                    propertyInfo.Explanation = "[盤の管理]の1次側項目";
                }
            }
            // 盤の管理 2次側親の盤
            else if (idCategory == "ElParentBoardManagementSecondaryTable.")
            {
                const string head = "ElParentBoardManagementSecondaryTable_";
                if (propertyInfo.Name.StartsWith(head))
                {
                    string buff = propertyInfo.Name.Substring(head.Length);
                    charArray = new char[1];
                    charArray[0] = '_';
                    vals = buff.Split(charArray);
                    int sub = 2 + vals[0].Length + vals[1].Length;
                    propertyInfo.Name = buff.Substring(sub);
                    propertyInfo.CellType = PropertyCellType.Text;
                    propertyInfo.TextLink = true;
                    propertyInfo.Explanation = "[盤の管理]の親の盤の2次側項目";
                }
            }

            GC.KeepAlive(this);
            return propertyInfo;
        }

        /// <summary>
        /// "Parts."以下の名称を更新する
        /// </summary>
        /// <param name="categoryID">カテゴリタグID</param>
        /// <param name="propertyName">属性名</param>
        /// <returns>属性名</returns>
        private string UpdatePartsPropertyName(string categoryID, string propertyName)
        {
            // 18 is the length of "ParameterWithUnit_". Example: "ParameterWithUnit_長さ[mm]" splits
            // at the last '[' into "長さ" and "[mm]". If "Parts.長さ" exists with Name "Length", the
            // result is "Length[mm]"; otherwise it stays "長さ[mm]". Without a '[', the remainder is
            // returned as is.
            if (propertyName.StartsWith("ParameterWithUnit_"))
            {
                string namePart = propertyName.Substring(18);
                int pos = namePart.LastIndexOf('[');
                if (pos != -1)
                {
                    string unit = namePart.Substring(pos);
                    string name = namePart.Substring(0, pos);

                    PropertyInfo pathValue = null;
                    // うまく取得出来たなら分かりやすい属性名を返す
                    if (this.dictionary.TryGetValue(categoryID + name, out pathValue))
                    {
                        // A static match wins. The concurrent map is consulted only when no static
                        // entry has that ID.
                        namePart = pathValue.Name + unit;
                    }
                    else if (this.concurrentDictionary != null
                        && this.concurrentDictionary.TryGetValue(categoryID + name, out pathValue))
                    {
                        namePart = pathValue.Name + unit;
                    }
                }

                GC.KeepAlive(this);
                return namePart;
            }

            return propertyName;
        }

        /// <summary>
        /// ソート番号とカテゴリを取得する
        /// </summary>
        /// <param name="categoryID">カテゴリタグID</param>
        /// <param name="category">カテゴリ名</param>
        /// <returns>ソート番号</returns>
        private int GetSortNoAndCategory(string categoryID, ref string category)
        {
            // IDs with the ExternalProperty, RoomSpecification_ and Custom prefixes are grouped
            // into one family each. Then every entry whose ID starts with that family prefix is
            // scanned: the category comes from the last match enumerated and the sort number is
            // the largest SortNo seen. If nothing matches, the caller's fallback category is kept.
            if (categoryID.StartsWith("ExternalProperty"))
            {
                categoryID = "ExternalProperty.";
            }
            else if (categoryID.StartsWith("RoomSpecification_"))
            {
                categoryID = "RoomSpecification.";
            }
            else if (categoryID.StartsWith("Custom"))
            {
                categoryID = "Custom.";
            }

            int sortNo = -1;

            // 静的情報を読む
            foreach (PropertyInfo path in this.dictionary.Values)
            {
                // プロパティ情報のIDから、カテゴリを分割する
                if (path.ID.StartsWith(categoryID) == true)
                {
                    // カテゴリを取得する
                    category = path.Category;

                    // ソート番号を取得する
                    int tmpSortNo = path.SortNo;
                    // Taking the maximum means a built entry ties with the last entry of its
                    // family. Since ties are inserted after existing equals, it lists after that
                    // family.
                    sortNo = (sortNo < tmpSortNo) ? tmpSortNo : sortNo;
                }
            }

            // 動的情報を読む
            var concurrentDictionary = this.concurrentDictionary;
            if (concurrentDictionary != null)
            {
                foreach (PropertyInfo path in concurrentDictionary.Values)
                {
                    // プロパティ情報のIDから、カテゴリを分割する
                    if (path.ID.StartsWith(categoryID) == true)
                    {
                        // カテゴリを取得する
                        category = path.Category;

                        // ソート番号を取得する
                        int tmpSortNo = path.SortNo;
                        sortNo = (sortNo < tmpSortNo) ? tmpSortNo : sortNo;
                    }
                }
            }

            // ソート番号が確定しなかったら、カテゴリ切り替え部の番号で決定する
            if (sortNo < 0)
            {
                // With no existing family member, the number is the start of the block after all
                // loaded categories. Example: after 3 loaded categories it is 30000, so such
                // entries sort after everything loaded.
                sortNo = this.categoryCount * categoryOffset;
            }

            return sortNo;
        }
        #endregion プライベートメソッド
    }
}
