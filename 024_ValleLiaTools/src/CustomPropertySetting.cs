/*
 * Holds the settings for one user-defined property: a category key, a property name, a list of
 * target types and a list of target tables derived from those types. Four subclasses add their own
 * data: input candidates, a calculation definition, per-target expressions, or a dictionary of
 * format strings. Save writes each setting to a SettingsProvider under keys made by appending
 * fixed suffixes to a caller-supplied key, and Load reads the same layout back; every override
 * calls the base method first. The static helpers build and take apart ids of the form
 * Custom.CustomProperty_<category>__<name>, map UnCategorizedKey to and from the display text
 * "未設定", and build display titles. The table list is neither saved nor loaded, so UpdateTargetPath
 * must be called after Load, Copy from an unrelated source, or any change to the target list.
 */
using System;
using System.Collections.Specialized;

namespace ValleLia.Tools
{
    /// <summary>
    /// ユーザー定義プロパティ取得に対する設定用のクラス
    /// </summary>
    [Serializable()]
    abstract public class CustomPropertySetting
    {
        /// <summary>
        /// コンストラクタ
        /// </summary>
        protected CustomPropertySetting()
        {
            // New settings start uncategorized, with an empty name and empty lists. The two
            // collections are created only here, and later code only clears and refills them, so a
            // reference obtained from TargetList or TargetPathList stays attached to this object.
            categoryKey = UnCategorizedKey;
            this.propertyName = string.Empty;
            this.targetList = new StringCollection();
            this.targetPathList = new StringCollection();
        }

        /// <summary>
        /// クローンの作成
        /// </summary>
        /// <returns></returns>
        public abstract CustomPropertySetting Clone();

        /// <summary>
        /// ユーザー定義プロパティのグループ名(閲覧用)
        /// </summary>
        public string CategoryKey
        {
            // Returns the stored key as is, which may be the literal UnCategorizedKey;
            // CategoryName turns that value into display text.
            get { return this.categoryKey; }
        }
        /// <summary>
        /// ユーザー定義プロパティのグループ名
        /// </summary>
        public string CategoryName
        {
            // Display form of the category: the internal UnCategorizedKey is shown as "未設定", and
            // any other key is returned unchanged.
            get
            {
                // 決められたデフォルト名("未設定")の場合はエイリアス処理を適用しない
                if (this.UnCategorized)
                {
                    return "未設定";
                }
                return this.categoryKey;
            }
            // Values that CheckNGCategory rejects, and the display text "未設定" itself, are stored
            // as UnCategorizedKey. For example, assigning "A__B" or "Pipe_" leaves the setting
            // uncategorized. A null value is passed straight to CheckNGCategory, which calls
            // Contains on it and throws.
            set
            {
                // 登録NGな値であれば"未設定"に変更
                if (CheckNGCategory(value) || value == "未設定")
                {
                    value = UnCategorizedKey;
                }
                // Assigning the current key is a no-op.
                if (this.categoryKey == value)
                {
                    return;
                }
                this.categoryKey = value;
            }
        }
        /// <summary>
        /// ユーザー定義プロパティの名称
        /// </summary>
        public string PropertyName
        {
            get { return this.propertyName; }
        }
        /// <summary>
        /// ユーザー定義プロパティを一意に識別するキー
        /// </summary>
        public string UniqueKey
        {
            // Category key and property name joined by Separator. For example, category "Pipe" and
            // name "Length" give "Pipe__Length", and an uncategorized "Length" gives
            // "UnCategorizedKey__Length". The static parsers split at the first "__", which is why
            // CheckNGCategory rejects categories that contain the separator.
            get
            {
                string name = this.propertyName;
                string key = this.categoryKey + Separator + name;
                return key;
            }
        }
        /// <summary>
        /// ユーザー定義プロパティの名称をIDに変換した名称
        /// </summary>
        public string Parameter
        {
            get
            {
                // Continuing the example, this gives "CustomProperty_Pipe__Length".
                return Prefix + this.UniqueKey;
            }
        }
        /// <summary>
        /// ユーザー定義プロパティのフィールド名
        /// </summary>
        public string PropertyID
        {
            get
            {
                // For example, this gives "Custom.CustomProperty_Pipe__Length". CategoryPrefix +
                // "." + Prefix is exactly SystemCategoryPrefix, so ToUniqueKey turns this id back
                // into UniqueKey.
                return CategoryPrefix + "." + Parameter;
            }
        }
        /// <summary>
        /// ユーザー定義プロパティの対象図形タイプのリスト
        /// </summary>
        public StringCollection TargetList
        {
            // This is the live collection, not a copy. Adding or removing types here does not
            // touch TargetPathList until UpdateTargetPath runs.
            get { return this.targetList; }
        }
        /// <summary>
        /// ユーザー定義プロパティの対象となるテーブルのリスト
        /// </summary>
        public StringCollection TargetPathList
        {
            // Filled only by UpdateTargetPath (and by Copy). Load and Save skip it, so after a
            // Load it is empty until it is rebuilt.
            get { return this.targetPathList; }
        }

        /// <summary>
        /// 未設定を表すかどうか
        /// </summary>
        public bool UnCategorized
        {
            // Compares against the internal key, not against the display text "未設定".
            get { return this.categoryKey == UnCategorizedKey; }
        }

        /// <summary>
        /// コピー
        /// </summary>
        /// <param name="source"></param>
        public virtual void Copy(CustomPropertySetting source)
        {
            // The lists are copied element by element into this object's own collections, so the
            // two settings never share a list. The table list is copied too, which means a copy
            // can be used with ContainsEntityType without calling UpdateTargetPath again.
            this.categoryKey = source.categoryKey;
            this.propertyName = source.propertyName;
            this.targetList.Clear();
            foreach (string type in source.targetList)
            {
                this.targetList.Add(type);
            }
            this.targetPathList.Clear();
            foreach (string type in source.targetPathList)
            {
                this.targetPathList.Add(type);
            }
        }

        /// <summary>
        /// カテゴリ名およびプロパティ名を設定する
        /// </summary>
        /// <param name="categoryName">カテゴリ名</param>
        /// <param name="propertyName">プロパティ名</param>
        public void SetPropertyName(string categoryName, string propertyName)
        {
            // Unlike the CategoryName setter, this does not run CheckNGCategory: any category
            // other than "未設定" is stored verbatim, including ones containing "__". The equality
            // test uses the raw argument, so passing "未設定" while already uncategorized still
            // stores UnCategorizedKey, which leaves the value unchanged.
            if (this.categoryKey != categoryName)
            {
                if (categoryName == "未設定")
                {
                    this.categoryKey = UnCategorizedKey;
                }
                else
                {
                    this.categoryKey = categoryName;
                }
            }
            if (this.propertyName != propertyName)
            {
                this.propertyName = propertyName;
            }
        }

        /// <summary>
        /// 対象となる図形タイプからテーブルを更新する
        /// システム側で書き換えたときのために
        /// </summary>
        /// <param name="infos"></param>
        public void UpdateTargetPath(EntityInfos infos)
        {
            // Rebuilds the table list from scratch. Each target type in order is looked up through
            // infos.GetIDsOfKey and all returned ids are appended. Because it only reads
            // targetList, it has to run again after Load, Convert2020SP1, or any direct edit of
            // TargetList.
            this.targetPathList.Clear();
            int index = 0;
            while (index < this.targetList.Count)
            {
                this.targetPathList.AddRange(infos.GetIDsOfKey(this.targetList[index]));
                index++;
            }
        }

        /// <summary>
        /// 指定した図形のテーブルがこのプロパティのターゲットに含まれているか
        /// </summary>
        /// <param name="entityType"></param>
        /// <returns></returns>
        public bool ContainsEntityType(string entityType)
        {
            // Exact string match against the table list only, so it returns false for every table
            // until UpdateTargetPath has filled that list.
            return this.targetPathList.Contains(entityType);
        }


        /// <summary>
        /// 指定された内容からオブジェクトの状態を復元する
        /// </summary>
        /// <param name="key">ユーザー定義プロパティを特定するキー(CategoryKey__PropertyName)</param>
        /// <param name="settings">設定データ</param>
        /// <returns>正常に読み込みが完了すればtrue</returns>
        public virtual bool Load(string key, SettingsProvider settings)
        {
            // Each value starts from a default (uncategorized, empty name, zero targets) before
            // GetValue is asked to fill it. With key "Pipe__Length", the entries read are
            // "Pipe__LengthCategoryKey", "Pipe__LengthName", "Pipe__LengthTargetListCount" and
            // "Pipe__LengthTarget0" onward. The loaded category is stored without CheckNGCategory.
            string categorykey = UnCategorizedKey;
            string categoryKeyKey = key + "CategoryKey";
            settings.GetValue(categoryKeyKey, ref categorykey);
            this.categoryKey = categorykey;

            string propertyName = "";
            string propertyNameKey = key + "Name";
            settings.GetValue(propertyNameKey, ref propertyName);
            this.propertyName = propertyName;

            int targetCount = 0;
            string targetCountKey = key + "TargetListCount";
            settings.GetValue(targetCountKey, ref targetCount);
            this.targetList.Clear();
            int index = 0;
            // Reads exactly the saved count of targets. A count of zero or less leaves the target
            // list empty.
            while (index < targetCount)
            {
                string temp = "";
                string targetKey = key + "Target" + index;
                settings.GetValue(targetKey, ref temp);
                this.targetList.Add(temp);
                index++;
            }
            // Returns true unconditionally. Subclass overrides ignore this result and likewise
            // return true.
            return true;
        }

        /// <summary>
        /// オブジェクトの状態を指定されたインスタンスに設定する
        /// </summary>
        /// <param name="key">ユーザー定義プロパティを特定するキー(CategoryKey__PropertyName)</param>
        /// <param name="settings">設定データ</param>
        public virtual void Save(string key, SettingsProvider settings)
        {
            // Writes the same key layout that Load reads: category key, name, target count, then
            // one entry per target with a zero-based index. TargetPathList is not written.
            string categoryKey = this.categoryKey;
            settings.SetValue(key + "CategoryKey", categoryKey);

            string propertyName = this.propertyName;
            settings.SetValue(key + "Name", propertyName);

            int targetCount = this.targetList.Count;
            string targetCountKey = key + "TargetListCount";
            settings.SetValue(targetCountKey, targetCount);
            int index = 0;
            while (index < this.targetList.Count)
            {
                string temp = this.targetList[index];
                string targetKey = key + "Target" + index;
                settings.SetValue(targetKey, temp);
                index++;
            }
        }

        /// <summary>
        /// 内部の設定が一致するかどうか
        /// </summary>
        /// <param name="setting"></param>
        /// <returns></returns>
        public virtual bool Equals(CustomPropertySetting setting)
        {
            // カテゴリキー、プロパティ名が違ったら即false
            string catakey = setting.categoryKey;
            // This is an overload taking CustomPropertySetting, not an override of object.Equals,
            // so collections that compare through object.Equals or GetHashCode do not use it. A
            // null argument throws when its fields are read.
            if (this.categoryKey != catakey)
            {
                return false;
            }
            string propertyName = setting.propertyName;
            if (this.propertyName != propertyName)
            {
                return false;
            }

            // 数が違ったらfalse
            int targetCount = setting.targetList.Count;
            // The target lists are compared by count plus one-way membership, so order is ignored.
            // For example, ["a","b"] equals ["b","a"], and ["a","a"] also equals ["a","b"],
            // because only this list's items are looked up in the other list.
            if (this.targetList.Count != targetCount)
            {
                return false;
            }
            // 含まれているかを検索して一つでもなかったらfalse
            foreach (string target in this.targetList)
            {
                if (!setting.targetList.Contains(target))
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// 旧図形タイプの指定を2020SP1の図形タイプへ変換する
        /// </summary>
        public void Convert2020SP1()
        {
            // 機器・器具.支持金物⇒機器・器具.Uボルト
            if (this.targetList.Contains("機器・器具.支持金物"))
            {
                // Each rule adds the replacement type once, when any listed old type is present;
                // the old entries stay in the list. Running the method twice changes nothing more.
                // The table list is not refreshed here.
                string new型 = "機器・器具.Uボルト";
                if (!this.targetList.Contains(new型))
                {
                    this.targetList.Add(new型);
                }
            }

            // 鋼材.ガセットプレート、鋼材.リブプレート(四角)、鋼材.リブプレート(三角)
            // ・・・鋼材.プレート
            if (this.targetList.Contains("鋼材.ガセットプレート")
                || this.targetList.Contains("鋼材.リブプレート(四角)")
                || this.targetList.Contains("鋼材.リブプレート(三角)"))
            {
                string new型 = "鋼材.プレート";
                if (!this.targetList.Contains(new型))
                {
                    this.targetList.Add(new型);
                }
            }

            // 鋼材.ブラケット、鋼材.支持金具、鋼材.吊り金具、鋼材.竪管支持金具・・・鋼材.支持鋼材
            if (this.targetList.Contains("鋼材.ブラケット")
                || this.targetList.Contains("鋼材.支持金具")
                || this.targetList.Contains("鋼材.吊り金具")
                || this.targetList.Contains("鋼材.竪管支持金具"))
            {
                string new型 = "鋼材.支持鋼材";
                if (!this.targetList.Contains(new型))
                {
                    this.targetList.Add(new型);
                }
            }
        }

        #region [ 変換・チェック用のStatic関数 ]

        /// <summary>
        /// SystemCategoryPrefix is exactly CategoryPrefix + "." + Prefix. The two prefixes differ
        /// at their seventh character, so at most one of them can match the start of an id in
        /// ToUniqueKey.
        /// </summary>
        public const string SystemCategoryPrefix = "Custom.CustomProperty_";
        public const string CategoryPrefix = "Custom";
        public const string Prefix = "CustomProperty_";
        public const string Separator = "__";
        /// <summary>
        /// Internal category value meaning "no category". The display text for it is "未設定", and
        /// CheckNGCategory refuses any category that contains this text.
        /// </summary>
        public const string UnCategorizedKey = "UnCategorizedKey";

        /// <summary>
        /// カテゴリ登録が許容できないものならtrue
        /// </summary>
        /// <param name="category"></param>
        /// <returns></returns>
        static public bool CheckNGCategory(string category)
        {
            // カテゴリ名に特殊文字を使っているとだめだめ
            if (category.Contains(Separator) || category.Contains(UnCategorizedKey))
            {
                // Both substrings would make parsing ambiguous. A category containing "__" would
                // be cut at the wrong separator, and one containing UnCategorizedKey could be
                // confused with the uncategorized marker.
                return true;
            }
            // 末尾が_ならDelimiterと重複だめだめ
            if (category.EndsWith("_"))
            {
                // A trailing underscore merges with the separator. For example, category "A_" and
                // name "B" make "A___B", where the first "__" starts at index 1, so ToCategoryKey
                // returns "A" and ToPropertyName returns "_B".
                return true;
            }
            // The reserved names are matched exactly and case-sensitively against the whole
            // category string, so "CustomPropertyX" is still allowed.
            StringCollection shoudnotBe = new StringCollection();
            shoudnotBe.Add("未设置");
            shoudnotBe.Add("Unset");
            shoudnotBe.Add("Custom.CustomProperty");    // ↓で"CustomProperty"を使うのでかぶり禁止
            shoudnotBe.Add("CustomProperty");
            return shoudnotBe.Contains(category);
        }

        /// <summary>
        /// パラメータID
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        static public string ToPropertyID(string id)
        {
            // Normalises any id form into a full property id. For example,
            // "CustomProperty_Pipe__Length" becomes "Custom.CustomProperty_Pipe__Length". An id
            // without "__", such as "Foo", becomes "Custom.CustomProperty_UnCategorizedKey__Foo".
            return ToPropertyID(CustomPropertySetting.ToCategoryKey(id), CustomPropertySetting.ToPropertyName(id));
        }
        /// <summary>
        /// パラメータID
        /// [CategoryPrefix].[Prefix][CategoryKey]__[PropertyName]
        /// </summary>
        /// <param name="category"></param>
        /// <param name="name"></param>
        /// <returns></returns>
        static public string ToPropertyID(string category, string name)
        {
            // ConvertCategoryKey runs here and again inside ToParameter. It is idempotent, because
            // its result is never "未設定", so the second call changes nothing.
            string convertedCategory = CustomPropertySetting.ConvertCategoryKey(category);
            return CategoryPrefix + "." + ToParameter(convertedCategory, name);
        }
        /// <summary>
        /// パラメータ名称
        /// </summary>
        /// <param name="category"></param>
        /// <param name="name"></param>
        /// <returns></returns>
        static public string ToParameter(string category, string name)
        {
            string convertedCategory = CustomPropertySetting.ConvertCategoryKey(category);
            // Same layout as the instance property Parameter, so a display category "未設定" and an
            // uncategorized instance produce the same string.
            return Prefix + convertedCategory + Separator + name;
        }
        /// <summary>
        /// ユニークキー
        /// 
        /// IDからカスタムプロパティ用IDを除外したもの
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        static public string ToUniqueKey(string id)
        {
            // A null or empty id yields an empty key, and the callers below return early on that.
            if (string.IsNullOrEmpty(id))
            {
                return string.Empty;
            }

            string rest;
            // Only one prefix is removed. An id that carries neither prefix is treated as an
            // already bare key and returned unchanged.
            if (id.StartsWith(SystemCategoryPrefix))
            {
                rest = id.Substring(SystemCategoryPrefix.Length, id.Length - SystemCategoryPrefix.Length);
            }
            else if (id.StartsWith(Prefix))
            {
                rest = id.Substring(Prefix.Length, id.Length - Prefix.Length);
            }
            else
            {
                rest = id;
            }
            return rest;
        }
        /// <summary>
        /// ユニークキー
        /// 
        /// 区切り文字をまたがる必要があったので追加
        /// </summary>
        /// <param name="category"></param>
        /// <param name="name"></param>
        /// <returns></returns>
        static public string ToUniqueKey(string category, string name)
        {
            // Same format as the instance UniqueKey, with the display text "未設定" mapped to
            // UnCategorizedKey first.
            return ConvertCategoryKey(category) + Separator + name;
        }

        /// <summary>
        /// 属性名
        /// 
        /// 複数キー有り
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        static public string ToPropertyName(string id)
        {
            // Everything after the first separator is the name, so a name may itself contain "__".
            // For example, "Custom.CustomProperty_Pipe__Len__X" gives "Len__X". A key without a
            // separator is returned whole as the name.
            string key = ToUniqueKey(id);
            if (string.IsNullOrEmpty(key))
            {
                return string.Empty;
            }

            if (!key.Contains(CustomPropertySetting.Separator))
            {
                return key;
            }
            return key.Substring(key.IndexOf(CustomPropertySetting.Separator) + CustomPropertySetting.Separator.Length);
        }
        /// <summary>
        /// カテゴリキー
        /// 
        /// 複数キー有り
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        static public string ToCategoryKey(string id)
        {
            // Everything before the first separator. A key without a separator is treated as
            // uncategorized, and an empty id gives an empty string rather than UnCategorizedKey.
            string key = ToUniqueKey(id);
            if (string.IsNullOrEmpty(key))
            {
                return string.Empty;
            }

            if (!key.Contains(CustomPropertySetting.Separator))
            {
                return CustomPropertySetting.UnCategorizedKey;
            }
            return key.Substring(0, key.IndexOf(CustomPropertySetting.Separator));
        }

        /// <summary>
        /// カテゴリ名
        /// 
        /// 複数キー無し、未設定文字列を適用
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        static public string ToCategoryName(string id)
        {
            // Both the empty result for an empty id and UnCategorizedKey come out as the display
            // text "未設定". For example, "CustomProperty_Pipe__Length" gives "Pipe".
            string key = ConvertCategoryKey(ToCategoryKey(id));
            if (string.IsNullOrEmpty(key) || key == UnCategorizedKey)
            {
                return "未設定";
            }
            return key;
        }
        /// <summary>
        /// アプリケーション処理用カテゴリキーへの変換
        /// UnCategorizedKey 未設定を意味するキー
        /// </summary>
        /// <param name="category"></param>
        /// <returns></returns>
        static public string ConvertCategoryKey(string category)
        {
            // ConvertCategoryKey and ConvertCategoryName are inverses that swap only the display
            // text and the internal key. Every other value passes through unchanged.
            if (category == "未設定")
            {
                return UnCategorizedKey;
            }
            return category;
        }
        /// <summary>
        /// カテゴリキー側から見たカテゴリ名への変換
        /// 未設定ってのはUnCategorizedKeyを意味している
        /// </summary>
        /// <param name="category"></param>
        /// <returns></returns>
        static public string ConvertCategoryName(string category)
        {
            if (category == UnCategorizedKey)
            {
                return "未設定";
            }
            return category;
        }


        /// <summary>
        /// プロパティ欄用タイトル
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        static public string ToPropertyTitle(string id)
        {
            // Builds the display title from an id. For example,
            // "CustomProperty_UnCategorizedKey__Len" gives category "未設定" and name "Len", so the
            // title is "Len[未設定]".
            return ToPropertyTitle(ToCategoryName(id), ToPropertyName(id));
        }
        /// <summary>
        /// プロパティ欄用タイトル
        /// </summary>
        /// <param name="category"></param>
        /// <param name="name"></param>
        /// <returns></returns>
        static public string ToPropertyTitle(string category, string name)
        {
            // Accepts either the internal key or the display text for category, since
            // ConvertCategoryName maps only UnCategorizedKey and leaves "未設定" as it is.
            return name + "[" + ConvertCategoryName(category) + "]";
        }
        /// <summary>
        /// フォーマット文字列欄用タイトル
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        static public string ToCategoryTitle(string id)
        {
            // For example, "Custom.CustomProperty_Pipe__Length" gives "カスタム[Pipe]", while an
            // uncategorized id gives just "カスタム".
            return ToCategoryTitleFromCategory(ToCategoryName(id));
        }

        /// <summary>
        /// カテゴリ名とユーザー定義プロパティ名を抽出する
        /// </summary>
        /// <param name="id">プロパティID</param>
        /// <returns>Item1：カテゴリ名、Item2：ユーザー定義プロパティ名</returns>
        static public Tuple<string, string> ToCategoryTitleAndPropertyName(string id)
        {
            // A null or empty id becomes an empty key here, which has no separator, so the result
            // is ("カスタム", "").
            string key = ToUniqueKey(id);
            // "__"が無いということはカスタムプロパティそのものではない
            if (!key.Contains(CustomPropertySetting.Separator))
            {
                // Ids without a separator keep the whole key as the second item, under the plain
                // "カスタム" title.
                return new Tuple<string, string>("カスタム", key);
            }

            // 区切り文字前後のカテゴリ・プロパティ名を取得
            int index = key.IndexOf(CustomPropertySetting.Separator);
            string cateogryName = key.Substring(0, index);
            index = key.IndexOf(CustomPropertySetting.Separator) + CustomPropertySetting.Separator.Length;
            string propertyName = key.Substring(index);
            // Handles the key "__" alone: both parts are empty, and the separator itself is
            // returned as the name.
            if (string.IsNullOrEmpty(cateogryName) && string.IsNullOrEmpty(propertyName))
            {
                return new Tuple<string, string>("カスタム", CustomPropertySetting.Separator);
            }

            // カテゴリ名がブランクならそもそも識別が出来ない、識別子ごと置いておく
            if (string.IsNullOrEmpty(cateogryName))
            {
                return new Tuple<string, string>("カスタム", key);
            }

            // プロパティ名がブランクなら・・・どっちにしろ識別が出来ない部品ごと置いておく
            if (string.IsNullOrEmpty(propertyName))
            {
                return new Tuple<string, string>("カスタム", key);
            }

            // 末尾に["カテゴリ名"]をつけて"カスタム"の後ろに繋げる
            string categoryTitle = ToCategoryTitleFromCategory(ConvertCategoryKey(cateogryName));

            // プロパティ名は外すだけ
            string rest = ToPropertyName(key);

            // For example, "Custom.CustomProperty_Pipe__Len" gives ("カスタム[Pipe]", "Len"), and
            // "UnCategorizedKey__Len" gives ("カスタム", "Len") because ToCategoryTitleFromCategory
            // drops the uncategorized marker.
            return new Tuple<string, string>(categoryTitle, rest);
        }

        /// <summary>
        /// カテゴリ名タイトルから中の"カテゴリ名"を抽出する
        /// 名前が入っていなかった場合は"未設定"を返す
        /// なお他のところで使ってるためCategoryKeyでやると怒られるため、基本的にはDisplayからのIDで使ってね；p；
        /// </summary>
        /// <param name="titleText"></param>
        /// <returns></returns>
        static public string ToCategoryNameFromCategoryTitle(string titleText)
        {
            // A null or empty title is returned unchanged rather than as "未設定".
            if (string.IsNullOrEmpty(titleText))
            {
                return titleText;
            }

            // Takes the text between the first "[" and the last "]". "カスタム[Pipe]" gives "Pipe",
            // and "a[b]c]" gives "b]c". When no "[" exists, start is 0, so the check fails.
            // "カスタム[]" has end equal to start and also falls through to "未設定".
            int start = titleText.IndexOf("[") + 1;
            int end = titleText.LastIndexOf("]");
            if (start > 0 && end > start)
            {
                return titleText.Substring(start, end - start);
            }

            return "未設定";
        }

        /// <summary>
        /// カテゴリ名からカテゴリ名タイトルに変換
        /// </summary>
        /// <param name="category"></param>
        /// <returns></returns>
        static public string ToCategoryTitleFromCategory(string category)
        {
            // Empty, internal uncategorized and display uncategorized values all produce the bare
            // title. ToCategoryNameFromCategoryTitle then reads that bare title back as "未設定".
            if (string.IsNullOrEmpty(category) || category == UnCategorizedKey || category == "未設定")
            {
                return "カスタム";
            }
            return "カスタム" + "[" + category + "]";
        }

        #endregion [ 変換・チェック用のStatic関数 ]

        #region [ メンバー変数 ]

        /// <summary>
        /// Private, so subclasses reach these values only through the properties, Copy, Load and
        /// SetPropertyName.
        /// </summary>
        private string categoryKey;
        private string propertyName;

        /// <summary>
        /// The two lists must be rebuilt together: targetPathList is a cache derived from
        /// targetList through UpdateTargetPath.
        /// </summary>
        private StringCollection targetList;
        private StringCollection targetPathList;
        #endregion [ メンバー変数 ]
    }

    /// <summary>
    /// 入力型のユーザー定義プロパティ取得に対する設定用のクラス
    /// </summary>
    [Serializable()]
    public class CustomTextPropertySetting : CustomPropertySetting
    {
        /// <summary>
        /// コンストラクタ
        /// </summary>
        public CustomTextPropertySetting()
        {
            // InitKey starts empty rather than null, so Save always has a string to write.
            this.valueList = new System.Collections.Generic.List<string>();
            this.InitKey = string.Empty;
        }

        /// <summary>
        /// 入力プロパティの場合の入力候補の配列
        /// </summary>
        public System.Collections.Generic.List<string> ValueList
        {
            // Live list: edits made through this property change what Save writes and what Equals
            // compares.
            get { return this.valueList; }
        }

        /// <summary>
        /// クローンの作成
        /// </summary>
        /// <returns></returns>
        public override CustomPropertySetting Clone()
        {
            // Clone builds an empty instance and lets Copy fill it, so data added to Copy is
            // cloned automatically.
            CustomTextPropertySetting clone = new CustomTextPropertySetting();
            clone.Copy(this);
            return clone;
        }

        public override void Copy(CustomPropertySetting source)
        {
            // When the source is another kind of setting, only the base part is copied, and this
            // object keeps its current InitKey and candidates.
            base.Copy(source);

            CustomTextPropertySetting expressionSource = source as CustomTextPropertySetting;
            if (expressionSource == null)
            {
                return;
            }
            // The candidates are copied into this object's own list, so the clone and the source
            // can be edited separately.
            this.InitKey = expressionSource.InitKey;

            this.valueList.Clear();
            int index = 0;
            while (index < expressionSource.valueList.Count)
            {
                this.valueList.Add(expressionSource.valueList[index]);
                index++;
            }
        }

        /// <summary>
        /// 指定された内容からオブジェクトの状態を復元する
        /// </summary>
        /// <param name="key">ユーザー定義プロパティを特定するキー(CategoryKey__PropertyName)</param>
        /// <param name="settings">設定データ</param>
        /// <returns>正常に読み込みが完了すればtrue</returns>
        public override bool Load(string key, SettingsProvider settings)
        {
            // The base part is read first. The extra entries use the same key with the suffixes
            // "InitKey", "ValueListCount" and "Value" plus a zero-based index.
            base.Load(key, settings);

            string initKey = "";
            string initKeyKey = key + "InitKey";
            settings.GetValue(initKeyKey, ref initKey);
            this.InitKey = initKey;

            int valueCount = 0;
            string valueCountKey = key + "ValueListCount";
            settings.GetValue(valueCountKey, ref valueCount);
            this.valueList.Clear();
            int index = 0;
            while (index < valueCount)
            {
                string temp = "";
                string valueKey = key + "Value" + index;
                settings.GetValue(valueKey, ref temp);
                this.valueList.Add(temp);
                index++;
            }
            return true;
        }

        /// <summary>
        /// オブジェクトの状態を指定されたインスタンスに設定する
        /// </summary>
        /// <param name="key">ユーザー定義プロパティを特定するキー(CategoryKey__PropertyName)</param>
        /// <param name="settings">設定データ</param>
        public override void Save(string key, SettingsProvider settings)
        {
            // Writes the base entries, then InitKey, the candidate count and one entry per
            // candidate, matching Load.
            base.Save(key, settings);

            string initKey = this.InitKey;
            settings.SetValue(key + "InitKey", initKey);

            int valueListCount = this.valueList.Count;
            string valueListCountKey = key + "ValueListCount";
            settings.SetValue(valueListCountKey, valueListCount);
            int index = 0;
            while (index < this.valueList.Count)
            {
                string temp = this.valueList[index];
                string targetKey = key + "Value" + index;
                settings.SetValue(targetKey, temp);
                index++;
            }
        }
        /// <summary>
        /// 内部の設定が一致するかどうか
        /// </summary>
        /// <param name="setting"></param>
        /// <returns></returns>
        public override bool Equals(CustomPropertySetting setting)
        {
            // キャストして同じ型なら続行
            CustomTextPropertySetting expressionSource = setting as CustomTextPropertySetting;
            // Settings of any other type never compare equal, even when their base parts match.
            if (expressionSource == null)
            {
                return false;
            }
            // ベースが違ったらfalse
            if (!base.Equals(expressionSource))
            {
                return false;
            }
            // InitKeyが違ったら即False
            if (this.InitKey != expressionSource.InitKey)
            {
                return false;
            }

            // 数が違ったらfalse
            int valueCount = expressionSource.valueList.Count;
            // Unlike the base target list, candidates are compared in order, so ["x","y"] and
            // ["y","x"] are not equal.
            if (this.valueList.Count != valueCount)
            {
                return false;
            }
            // 中身を１つづつ比較して違ったらfalse
            {
                int index = 0;
                while (index < this.valueList.Count)
                {
                    var object1 = expressionSource.valueList;
                    if (this.valueList[index] != object1[index])
                    {
                        return false;
                    }
                    index++;
                }
            }

            return true;
        }

        #region [ メンバー変数 ]

        /// <summary>
        /// Public field rather than a property, so it is copied, saved and compared directly by the
        /// code above.
        /// </summary>
        public string InitKey;
        private System.Collections.Generic.List<string> valueList;

        #endregion [ メンバー変数 ]
    }

    /// <summary>
    /// 計算プロパティの取得に対する設定用のクラス
    /// </summary>
    [Serializable()]
    public class CustomCalculationPropertySetting : CustomPropertySetting
    {
        /// <summary>
        /// コンストラクタ
        /// </summary>
        public CustomCalculationPropertySetting()
        {
        }

        /// <summary>
        /// 定義書式
        /// </summary>
        public string RawValue
        {
            // rawValue starts out null because the constructor does not set it. Load then replaces
            // it with whatever the provider supplies for the string it is given.
            get { return this.rawValue; }
            set { this.rawValue = value; }
        }

        /// <summary>
        /// クローンの作成
        /// </summary>
        /// <returns></returns>
        public override CustomPropertySetting Clone()
        {
            // Same pattern as the other subclasses: create an empty instance, then Copy does the
            // work.
            CustomCalculationPropertySetting clone = new CustomCalculationPropertySetting();
            clone.Copy(this);
            return clone;
        }

        public override void Copy(CustomPropertySetting source)
        {
            base.Copy(source);
            CustomCalculationPropertySetting expressionSource = source as CustomCalculationPropertySetting;
            if (expressionSource == null)
            {
                return;
            }
            // Copied only when the source is also a calculation setting; otherwise the current
            // definition stays.
            this.rawValue = expressionSource.rawValue;
        }

        /// <summary>
        /// 指定された内容からオブジェクトの状態を復元する
        /// </summary>
        /// <param name="key">ユーザー定義プロパティを特定するキー(CategoryKey__PropertyName)</param>
        /// <param name="settings">設定データ</param>
        /// <returns>正常に読み込みが完了すればtrue</returns>
        public override bool Load(string key, SettingsProvider settings)
        {
            base.Load(key, settings);

            string rawValue = "";
            // Stored under key + "Calculation.rawValue"; Save below writes the same name.
            string rawValueKey = key + "Calculation.rawValue";
            settings.GetValue(rawValueKey, ref rawValue);
            this.rawValue = rawValue;
            return true;
        }

        /// <summary>
        /// オブジェクトの状態を指定されたインスタンスに設定する
        /// </summary>
        /// <param name="key">ユーザー定義プロパティを特定するキー(CategoryKey__PropertyName)</param>
        /// <param name="settings">設定データ</param>
        public override void Save(string key, SettingsProvider settings)
        {
            base.Save(key, settings);

            string rawValue = this.rawValue;
            string rawValueKey = key + "Calculation.rawValue";
            settings.SetValue(rawValueKey, rawValue);
        }

        /// <summary>
        /// 内部の設定が一致するかどうか
        /// </summary>
        /// <param name="setting"></param>
        /// <returns></returns>
        public override bool Equals(CustomPropertySetting setting)
        {
            // キャストして同じ型なら続行
            CustomCalculationPropertySetting expressionSource = setting as CustomCalculationPropertySetting;
            // Two calculation settings are equal only when the base part and the definition string
            // both match exactly.
            if (expressionSource == null)
            {
                return false;
            }
            // ベースが違ったらfalse
            if (!base.Equals(expressionSource))
            {
                return false;
            }
            // 定義書式が違ったら即False
            if (this.rawValue != expressionSource.rawValue)
            {
                return false;
            }
            return true;
        }

        #region [ メンバー変数 ]

        private string rawValue;

        #endregion [ メンバー変数 ]
    }

    /// <summary>
    /// 反映先ごとの数式プロパティの取得に対する設定用のクラス
    /// </summary>
    [Serializable()]
    public class CustomExpressionsPropertySetting : CustomPropertySetting
    {
        /// <summary>
        /// コンストラクタ
        /// </summary>
        public CustomExpressionsPropertySetting()
        {
            // The list is created once and only cleared and refilled afterwards, like the base
            // collections.
            this.expressions = new System.Collections.Generic.List<CustomPropertyExpression>();
        }

        /// <summary>
        /// 反映先ごとの数式
        /// </summary>
        public System.Collections.Generic.List<CustomPropertyExpression> Expressions
        {
            get { return this.expressions; }
        }

        /// <summary>
        /// クローンの作成
        /// </summary>
        /// <returns></returns>
        public override CustomPropertySetting Clone()
        {
            CustomExpressionsPropertySetting clone = new CustomExpressionsPropertySetting();
            clone.Copy(this);
            return clone;
        }

        public override void Copy(CustomPropertySetting source)
        {
            base.Copy(source);
            CustomExpressionsPropertySetting expressionSource = source as CustomExpressionsPropertySetting;
            if (expressionSource == null)
            {
                return;
            }
            // Each element is added through its own Clone rather than by sharing the source's
            // reference.
            this.expressions.Clear();
            int index = 0;
            while (index < expressionSource.expressions.Count)
            {
                this.expressions.Add(expressionSource.expressions[index].Clone());
                index++;
            }
        }

        /// <summary>
        /// 指定された内容からオブジェクトの状態を復元する
        /// </summary>
        /// <param name="key">ユーザー定義プロパティを特定するキー(CategoryKey__PropertyName)</param>
        /// <param name="settings">設定データ</param>
        /// <returns>正常に読み込みが完了すればtrue</returns>
        public override bool Load(string key, SettingsProvider settings)
        {
            base.Load(key, settings);

            this.expressions.Clear();

            // 数を取得
            int expressionCount = 0;
            // The count lives at key + "Expression.Count". Each expression then loads from its own
            // prefix, such as "Pipe__LengthExpression.0.", and appends its own suffixes to that
            // prefix.
            string expressionCountKey = key + "Expression.Count";
            settings.GetValue(expressionCountKey, ref expressionCount);

            // 以後、数の数だけ回る
            int index = 0;
            while (index < expressionCount)
            {
                CustomPropertyExpression expression = new CustomPropertyExpression();
                // A fresh expression is created for every index, so entries loaded earlier are
                // never reused.
                expression.Load(key + "Expression." + index + ".", settings);
                this.expressions.Add(expression);
                index++;
            }
            return true;
        }

        /// <summary>
        /// オブジェクトの状態を指定されたインスタンスに設定する
        /// </summary>
        /// <param name="key">ユーザー定義プロパティを特定するキー(CategoryKey__PropertyName)</param>
        /// <param name="settings">設定データ</param>
        public override void Save(string key, SettingsProvider settings)
        {
            base.Save(key, settings);

            // 数を保存
            int expressionCount = this.expressions.Count;
            // Writes the count, then each expression under the same per-index prefix that Load
            // reads.
            string expressionCountKey = key + "Expression.Count";
            settings.SetValue(expressionCountKey, expressionCount);

            // 以後、リストで次数の数だけ回る
            int index = 0;
            while (index < this.expressions.Count)
            {
                CustomPropertyExpression expension = this.expressions[index];
                expension.Save(key + "Expression." + index + ".", settings);
                index++;
            }
        }

        /// <summary>
        /// 内部の設定が一致するかどうか
        /// </summary>
        /// <param name="setting"></param>
        /// <returns></returns>
        public override bool Equals(CustomPropertySetting setting)
        {
            // キャストして同じ型なら続行
            CustomExpressionsPropertySetting expressionSource = setting as CustomExpressionsPropertySetting;
            if (expressionSource == null)
            {
                return false;
            }
            // ベースが違ったらfalse
            if (!base.Equals(expressionSource))
            {
                return false;
            }

            // 数が違ったらfalse
            int expressionCount = expressionSource.expressions.Count;
            if (this.expressions.Count != expressionCount)
            {
                return false;
            }
            // 中身を１つづつ比較して違ったらfalse
            {
                int index = 0;
                while (index < this.expressions.Count)
                {
                    var object1 = expressionSource.expressions;
                    // Compared in list order through each CustomPropertyExpression's own Equals.
                    if (!this.expressions[index].Equals(object1[index]))
                    {
                        return false;
                    }
                    index++;
                }
            }

            return true;
        }

        #region [ メンバー変数 ]

        private System.Collections.Generic.List<CustomPropertyExpression> expressions;

        #endregion [ メンバー変数 ]
    }

    /// <summary>
    /// 組み合わせフォーマットの取得に対する設定用のクラス
    /// </summary>
    [Serializable()]
    public class CustomCombinationPropertySetting : CustomPropertySetting
    {
        /// <summary>
        /// コンストラクタ
        /// </summary>
        public CustomCombinationPropertySetting()
        {
            // This type has no Equals override, so the inherited Equals compares only category,
            // name and targets, and ignores the format dictionary entirely.
            this.formatedStringDictionary = new System.Collections.Generic.Dictionary<string, StringCollection>();
        }

        /// <summary>
        /// フォーマット済み文字列の一覧
        /// </summary>
        public System.Collections.Generic.Dictionary<string, StringCollection> FormatedStringDictionary
        {
            // Each key is a format identifier that GetFormatedString returns, mapped to the
            // strings it matches against a full key or a shape marker.
            get { return this.formatedStringDictionary; }
        }

        /// <summary>
        /// クローンの作成
        /// </summary>
        /// <returns></returns>
        public override CustomPropertySetting Clone()
        {
            CustomCombinationPropertySetting clone = new CustomCombinationPropertySetting();
            clone.Copy(this);
            return clone;
        }

        public override void Copy(CustomPropertySetting source)
        {
            base.Copy(source);

            CustomCombinationPropertySetting expressionSource = source as CustomCombinationPropertySetting;
            if (expressionSource == null)
            {
                return;
            }
            // Replaces every entry. The source's key strings are reused, but each collection is
            // new.
            this.formatedStringDictionary.Clear();
            foreach (string formatKey in expressionSource.formatedStringDictionary.Keys)
            {
                // Each StringCollection is copied item by item, so editing a format list on the
                // clone does not change the source.
                StringCollection copiedCollection = new StringCollection();
                foreach (string value in expressionSource.formatedStringDictionary[formatKey])
                {
                    copiedCollection.Add(value);
                }
                this.formatedStringDictionary.Add(formatKey, copiedCollection);
            }
        }

        /// <summary>
        /// 指定された内容からオブジェクトの状態を復元する
        /// </summary>
        /// <param name="key">ユーザー定義プロパティを特定するキー(CategoryKey__PropertyName)</param>
        /// <param name="settings">設定データ</param>
        /// <returns>正常に読み込みが完了すればtrue</returns>
        public override bool Load(string key, SettingsProvider settings)
        {
            base.Load(key, settings);

            this.formatedStringDictionary.Clear();

            // 数を取得
            int dictionaryCount = 0;
            string dictionaryCountKey = key + "Combination.Count";
            // Layout: "Combination.Count", then for each index i "DictionaryKey.i",
            // "DictionaryValueCount.i" and "DictionaryValue.i.j". A saved key that appears twice
            // makes Dictionary.Add throw.
            settings.GetValue(dictionaryCountKey, ref dictionaryCount);

            // 以後、数の数だけ回る
            int index = 0;
            while (index < dictionaryCount)
            {
                // キー名を持ってくる
                string dictionaryKey = "";
                string dictionaryKeyKey = key + "DictionaryKey." + index;
                settings.GetValue(dictionaryKeyKey, ref dictionaryKey);
                string formatKey = dictionaryKey;

                // 値の数を持ってくる
                int dictionaryValueCount = 0;
                string dictionaryValueCountKey = key + "DictionaryValueCount." + index;
                settings.GetValue(dictionaryValueCountKey, ref dictionaryValueCount);
                StringCollection formatedString = new StringCollection();

                // 保存された数だけまわして書式の文字列を取得
                int valueIndex = 0;
                while (valueIndex < dictionaryValueCount)
                {
                    string temp = "";
                    string targetKey = key + "DictionaryValue." + index + "." + valueIndex;
                    settings.GetValue(targetKey, ref temp);
                    formatedString.Add(temp);
                    valueIndex++;
                }
                // Entries are added in stored index order, so the order Save enumerated is
                // restored.
                this.formatedStringDictionary.Add(formatKey, formatedString);
                index++;
            }
            return true;
        }

        /// <summary>
        /// オブジェクトの状態を指定されたインスタンスに設定する
        /// </summary>
        /// <param name="key">ユーザー定義プロパティを特定するキー(CategoryKey__PropertyName)</param>
        /// <param name="settings">設定データ</param>
        public override void Save(string key, SettingsProvider settings)
        {
            base.Save(key, settings);

            // 数を保存
            int dictionaryCount = this.formatedStringDictionary.Count;
            string dictionaryCountKey = key + "Combination.Count";
            settings.SetValue(dictionaryCountKey, dictionaryCount);

            // 以後、リストで次数の数だけ回る
            int index = 0;
            // The index follows the dictionary's enumeration order and is what ties each key to
            // its count and values.
            foreach (string formatKey in this.formatedStringDictionary.Keys)
            {
                // キー名を保存
                string dictionaryKeyKey = key + "DictionaryKey." + index;
                settings.SetValue(dictionaryKeyKey, formatKey);

                // 書式の数を保存
                StringCollection formatedStringCollection = this.formatedStringDictionary[formatKey];
                int dictionaryValueCount = formatedStringCollection.Count;
                string dictionaryValueCountKey = key + "DictionaryValueCount." + index;
                settings.SetValue(dictionaryValueCountKey, dictionaryValueCount);

                // 保存された数だけまわして書式の文字列を保存
                int valueIndex = 0;
                while (valueIndex < formatedStringCollection.Count)
                {
                    string temp = formatedStringCollection[valueIndex];
                    string targetKey = key + "DictionaryValue." + index + "." + valueIndex;
                    settings.SetValue(targetKey, temp);
                    valueIndex++;
                }
                index++;
            }
        }

        /// <summary>
        /// 設定されている書式のリストから指定されたフルキーに合致する書式を取得する
        /// </summary>
        /// <param name="fullKey"></param>
        /// <returns></returns>
        public string GetFormatedString(string fullKey, string ductShapeType)
        {
            // フルキーをカテゴリキーとプロパティ名に分離
            string[] splittedKey = fullKey.Split('.');
            // The key is split on ".", and its first one or two segments can match a format entry
            // as well as the full key.
            if (splittedKey.Length < 1)
            {
                return "";
            }
            // 全てのフォーマットを検査
            foreach (var dic in this.formatedStringDictionary)
            {
                // ダクト形状を指定したフォーマットなら
                if ((dic.Value.Contains("角") || dic.Value.Contains("丸") || dic.Value.Contains("角丸"))
                    && !string.IsNullOrEmpty(ductShapeType)
                    && !dic.Value.Contains(ductShapeType)
                    )
                {
                    // ダクト種別と違うので除外して次へ
                    continue;
                }

                // このフォーマットの中に含まれているかどうかを見る
                var collection = dic.Value;
                // For each entry, the first segment, the first two segments, and then the whole
                // key are tried. With fullKey "A.B.C", entries "A", "A.B" and "A.B.C" all match.
                // The first matching format in dictionary order wins.
                int index = 0;
                while (index < collection.Count)
                {
                    // 配列が足りないエラーが出てたので対策
                    if (splittedKey.Length > 0)
                    {
                        // 配列一つめで一致しているならＯＫ
                        if (splittedKey[0] == collection[index])
                        {
                            return dic.Key;
                        }
                        // 二つめまでで一致しているならＯＫ
                        if (splittedKey.Length > 1
                            && splittedKey[0] + "." + splittedKey[1] == collection[index]
                            )
                        {
                            return dic.Key;
                        }
                    }
                    // フルキーで見に行って比較結果が一致しているならＯＫ
                    if (fullKey == collection[index])
                    {
                        return dic.Key;
                    }
                    index++;
                }
            }

            // An empty string means no format matched; this method never returns null.
            return "";
        }
        /// <summary>
        /// 指定した図形タイプと継手Factoryのダクト種別のリストの組み合わせが、定義された表示文字列に含まれていれば真
        /// 指定した図形のテーブルがこのプロパティのターゲットに含まれているか
        /// </summary>
        /// <param name="entityType"></param>
        /// <returns></returns>
        public bool ContainsEntityType(string entityType, string ductShapeType)
        {
            // ductTypeが未設定ならなんかエラーが出たときのための保険として継手項目全体を見に行く
            if (string.IsNullOrEmpty(ductShapeType))
            {
                // With no shape type, the check falls back to the base table check alone.
                return ContainsEntityType(entityType);
            }

            // 変数を準備
            var shaprOK = TargetList.Contains(ductShapeType);
            var ktArr = TargetList;
            var entityOK = TargetPathList;
            // 種別がダクト継手向けとして設定されていない、または"すべて"なら形状は問わない
            if (!(ktArr.Contains("角")
                || ktArr.Contains("丸")
                || ktArr.Contains("角丸"))
                || ktArr.Contains("すべて")
                )
            {
                // Targets that name no shape marker, or that include "すべて", accept every shape.
                // For example, targets ["X","角"] with shape "丸" fail here, but ["X","角","すべて"]
                // pass.
                shaprOK = true;
            }

            // 総合チェック
            if (entityOK.Contains(entityType) && shaprOK)
            {
                // The entity must also be in TargetPathList, so this returns false until
                // UpdateTargetPath has run.
                return true;
            }
            return false;
        }

        #region [ メンバー変数 ]

        private System.Collections.Generic.Dictionary<string, StringCollection> formatedStringDictionary;

        #endregion [ メンバー変数 ]
    }
}
