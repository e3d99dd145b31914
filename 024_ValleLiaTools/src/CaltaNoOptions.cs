/*
 * Two groups of settings data. ExternalProperties keeps string values under keys made of
 * "ExternalProperty_", a category, a dot and a name, persists them as numbered Name/Value pairs
 * through a dictionary reader and writer, and has static helpers that build and split those keys,
 * property IDs and titles. CheckProgressManagementColorSetting says how one date-valued property
 * is colored against a basis date and saves itself under a key prefix;
 * CheckProgressManagementColorSettings keeps one per property name, stores them under numbered
 * prefixes and picks a color for a property value.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.Drawing;
using ValleLia.Math;

namespace ValleLia.Tools
{
    /// <summary>
    /// 外部プロパティのクラスです。
    /// </summary>
    [Serializable]
    public partial class ExternalProperties : IEnumerable
    {
        /// <summary>
        /// 外部プロパティのカテゴリーの接頭辞です。
        /// </summary>
        public const string CategoryPrefix = "ExternalProperty";

        /// <summary>
        /// 外部プロパティのパラメーターの接頭辞です。
        /// </summary>
        public const string Prefix = "ExternalProperty_";

        /// <summary>
        /// 外部プロパティのパラメーターのセパレーターの値です。
        /// </summary>
        public const string Separator = ".";

        //外部プロパティ値のディクショナリー
        private Dictionary<string, string> properties;

        /// <summary>
        /// 外部プロパティのコンストラクターです。
        /// </summary>
        public ExternalProperties()
        {
            properties = new Dictionary<string, string>();

        }

        /// <summary>
        /// 指定したカテゴリーと名称の外部プロパティ値にアクセスします。
        /// </summary>
        public string this[string category, string name]
        {
            // Absent keys return an empty string instead of null, so a stored empty value and a
            // missing entry look alike here; Contains tells them apart.
            get
            {
                string value = null;
                // The key is built exactly as ToParameter does, e.g. ("Wall", "Height") looks up
                // "ExternalProperty_Wall.Height".
                if (properties.TryGetValue(ToParameter(category, name), out value))
                {
                    GC.KeepAlive(this);
                    return value;
                }

                return "";
            }
        }

        /// <summary>
        /// 外部プロパティパラメーターから外部プロパティ値にアクセスします。
        /// </summary>
        public string this[string parameter]
        {
            get
            {
                string value = null;
                // The argument must already be the full composite key; no prefix is added here.
                if (properties.TryGetValue(parameter, out value))
                {
                    GC.KeepAlive(this);
                    return value;
                }

                return "";
            }
        }

        /// <summary>
        /// 外部プロパティの個数です。
        /// </summary>
        public int Count
        {
            get
            {
                int result = properties.Count;
                GC.KeepAlive(this);
                return result;
            }
        }

        /// <summary>
        /// 外部プロパティを追加します。
        /// </summary>
        /// <param name="category">カテゴリーです。</param>
        /// <param name="name">名称です。</param>
        /// <param name="value">値です。</param>
        public void Add(string category, string name, string value)
        {
            // Assigning through the indexer overwrites an earlier value for the same category and
            // name instead of throwing, so the last Add wins.
            string parameter = ToParameter(category, name);

            properties[parameter] = value;
            GC.KeepAlive(this);
        }

        /// <summary>
        /// 外部プロパティをクリアします。
        /// </summary>
        public void Clear()
        {
            properties.Clear();
            GC.KeepAlive(this);
        }

        /// <summary>
        /// 指定したカテゴリーと名称の外部プロパティがあるかどうかを取得します。
        /// </summary>
        /// <param name="category">カテゴリーです。</param>
        /// <param name="name">名称です。</param>
        /// <returns>外部プロパティがある場合は True です。</returns>
        public bool Contains(string category, string name)
        {
            // Unlike the indexers, this separates a missing key from one stored with an empty
            // value.
            bool result = properties.ContainsKey(ToParameter(category, name));
            GC.KeepAlive(this);
            return result;
        }

        /// <summary>
        /// 外部プロパティパラメーターを指定して、外部プロパティがあるかどうかを取得します。
        /// </summary>
        /// <returns>外部プロパティがある場合は True です。</returns>
        public bool Contains(string parameter)
        {
            bool result = properties.ContainsKey(parameter);
            GC.KeepAlive(this);
            return result;
        }

        /// <summary>
        /// 外部プロパティのクローンを作成します。
        /// </summary>
        /// <returns>作成した外部プロパティです。</returns>
        /// <summary>二つの外部プロパティが同じ値を持つかどうか（null と空は同じ）</summary>
        public static bool IsEqual(ExternalProperties properties1, ExternalProperties properties2)
        {
            // A null argument counts as an empty set, so IsEqual(null, new ExternalProperties())
            // is true. Because the counts match, finding every key of the first in the second with
            // an equal value also proves the key sets are the same; values are compared as ordinal
            // strings.
            int count1 = properties1 == null ? 0 : properties1.properties.Count;
            int count2 = properties2 == null ? 0 : properties2.properties.Count;
            if (count1 != count2) return false;
            // Zero here means both are empty or null; returning before the loop keeps a null
            // argument from being dereferenced.
            if (count1 == 0) return true;
            foreach (KeyValuePair<string, string> pair in properties1.properties)
            {
                string value;
                if (!properties2.properties.TryGetValue(pair.Key, out value) || value != pair.Value) return false;
            }
            return true;
        }

        public ExternalProperties Clone()
        {
            // The new instance is filled by Copy from this one, so it holds whatever Copy
            // transfers.
            ExternalProperties result = new ExternalProperties();
            result.Copy(this);
            return result;
        }

        /// <summary>
        /// 指定した接頭辞を使用して、外部プロパティをリーダーから読み込みます。
        /// </summary>
        /// <param name="reader">リーダーです。</param>
        /// <param name="key">外部プロパティのキーです。</param>
        public void Read(DictionaryReader reader, string key)
        {

            int i;
            string propertyName = null;
            string propertyValue = null;

            // Existing entries are discarded first, so Read replaces the set rather than merging
            // into it.
            properties.Clear();

            int count = 0;
            // The layout matches Write: "{key}Count", then "{key}Name.{i}" and "{key}Value.{i}"
            // for i from 0 to Count-1. If the count is left at 0, nothing else is read.
            reader.ReadInt32($"{key}Count", ref count);

            for (i = 0; i < count; i++)
            {

                propertyName = "";
                propertyValue = null;
                reader.ReadString($"{key}Name.{i}", ref propertyName);
                reader.ReadString($"{key}Value.{i}", ref propertyValue);

                // Names are stored as read, i.e. the full composite keys Write emitted; a repeated
                // name overwrites the earlier value.
                properties[propertyName] = propertyValue;

            }

            GC.KeepAlive(this);
        }

        /// <summary>
        /// 指定した接頭辞を使用して、外部プロパティをライターに書き込みます。
        /// </summary>
        /// <param name="writer">ライターです。</param>
        /// <param name="key">外部プロパティのキーです。</param>
        public void Write(DictionaryWriter writer, string key)
        {

            int count = 0;
            // Entries are numbered from 0 in dictionary enumeration order; Read does not depend on
            // that order because each name travels with its value under the same index.
            foreach (string propertyName in properties.Keys)
            {
                writer.WriteString($"{key}Name.{count}", propertyName);

                string propertyValue = properties[propertyName];
                writer.WriteString($"{key}Value.{count}", propertyValue);

                count++;
            }

            // The count is written last because it is known only after the loop; Read uses it to
            // decide how many pairs to fetch.
            writer.WriteInt32($"{key}Count", count);
            GC.KeepAlive(this);
        }

        // IEnumerable インターフェース
        public virtual IEnumerator GetEnumerator()
        {
            IEnumerator result = properties.GetEnumerator();
            GC.KeepAlive(this);
            return result;
        }

        // カテゴリー、名称からプロパティ ID を求めます。
        public static string ToPropertyID(string parameter)
        {
            // The parameter is split and rebuilt, so a key lacking the "ExternalProperty_" prefix
            // still yields a full ID.
            return ToPropertyID(ToCategory(parameter), ToName(parameter));
        }

        // カテゴリー、名称からプロパティ ID を求めます。
        public static string ToPropertyID(string category, string name)
        {
            // Example: ("Wall", "Height") gives
            // "ExternalPropertyWall.ExternalProperty_Wall.Height". ToParameterFromPropertyID
            // reverses this by dropping everything up to the first dot, which only matches while
            // the category has no dot.
            return CategoryPrefix + category + "." + ToParameter(category, name);
        }

        // カテゴリーと名称からパラメータを求めます。
        public static string ToParameter(string category, string name)
        {
            return Prefix + category + Separator + name;
        }

        // カテゴリーから接頭辞を求めます。
        public static string ToParameterPrefix(string category)
        {
            return Prefix + category + Separator;
        }

        //パラメーターからカテゴリーを求めます。
        public static string ToCategory(string parameter)
        {
            // NOTE: パラメーターにキーの接頭辞が付加されていない場合の考慮
            string result = parameter;
            // Only a leading prefix is removed; the category is the text before the first dot,
            // e.g. "ExternalProperty_Wall.Height" gives "Wall", and text with no dot is returned
            // whole.
            if (parameter.StartsWith(Prefix)) result = parameter.Substring(Prefix.Length);

            int index = result.IndexOf(Separator);
            if (0 <= index) result = result.Substring(0, index);

            return result;
        }

        // パラメーターから名称を求めます。
        public static string ToName(string parameter)
        {
            // NOTE: パラメーターにキーの接頭辞が付加されていない場合の考慮
            string result = parameter;
            if (parameter.StartsWith(Prefix)) result = parameter.Substring(Prefix.Length);

            int index = result.IndexOf(Separator);
            // The name is everything after the first dot, so names may contain dots:
            // "ExternalProperty_Wall.Top.Height" gives "Top.Height". With no dot, the whole text
            // after the prefix serves as both category and name.
            if (0 <= index) result = result.Substring(index + 1);

            return result;
        }

        // パラメーターからタイトルを求めます。
        public static string ToTitle(string parameter)
        {
            return ToTitle(ToCategory(parameter), ToName(parameter));
        }

        // 外部プロパティのカテゴリーと名称からタイトルを求めます。
        public static string ToTitle(string category, string name)
        {
            // Example: ("Wall", "Height") gives "Height(Wall)".
            return name + "(" + category + ")";
        }

        // パラメーターからカテゴリーのタイトルを求めます。
        public static string ToCategoryTitle(string parameter)
        {
            // A null parameter gives the bare title without parentheses; any other parameter, even
            // one without the prefix, gets its category in parentheses.
            if (parameter == null) return "カスタムプロパティ";
            string category = ToCategory(parameter);
            return "カスタムプロパティ" + "(" + category + ")";
        }

        // パラメーターからカテゴリーの短いタイトルを求めます。
        public static string ToCategoryShortTitle(string parameter)
        {
            // A null parameter reaches ToShortTitleFromCategory as a null category and so gives
            // the bare "カスタム".
            if (parameter == null) return ToShortTitleFromCategory(null);
            string category = ToCategory(parameter);

            return ToShortTitleFromCategory(category);
        }

        // 短いカテゴリータイトルからカテゴリー名を求めます。
        public static string ToCategoryFromShortTitle(string categoryShortTitle)
        {
            // Reverses ToShortTitleFromCategory: "カスタム(Wall)" gives "Wall", using the first "("
            // and the last ")" so a category such as "A(B)" stays whole. Without such a pair, left
            // is 0 or not before right and the input comes back unchanged, so the bare title made
            // for a null category returns as that title, not as null.
            int left = categoryShortTitle.IndexOf("(") + 1;
            int right = categoryShortTitle.LastIndexOf(")");

            if (0 < left && left < right)
            {
                return categoryShortTitle.Substring(left, right - left);
            }
            else
            {
                return categoryShortTitle;
            }
        }

        // カテゴリーから短いカテゴリータイトルを求めます。
        public static string ToShortTitleFromCategory(string category)
        {
            if (category == null) return "カスタム";
            return "カスタム" + "(" + category + ")";
        }

        // プロパティ ID からパラメーターを求めます。
        public static string ToParameterFromPropertyID(string propertyID)
        {
            string result = propertyID;

            // Everything after the first dot is the parameter, matching the layout ToPropertyID
            // builds; an ID without a dot is returned as is.
            int index = propertyID.IndexOf(".");
            if (0 <= index) result = propertyID.Substring(index + 1);

            return result;
        }

        // プロパティ ID から名称を求めます。
        public static string ToNameFromPropertyID(string propertyID)
        {
            return ToName(ToParameterFromPropertyID(propertyID));
        }

        // プロパティ ID からカテゴリーを求めます。
        public static string ToCategoryFromPropertyID(string propertyID)
        {
            return ToCategory(ToParameterFromPropertyID(propertyID));
        }
    }

    /// <summary>
    /// 施工管理設定のクラスです。
    /// </summary>
    public class CheckProgressManagementColorSetting
    {
        /// <summary>
        /// 施工管理用チェック状態取得用のプロパティー名です。
        /// </summary>
        private string checkPropertyName;
        /// <summary>
        /// 施工管理用日付計算用の基本日です。
        /// </summary>
        private DateTime basisDate;
        /// <summary>
        /// 今日を基本日に設定しているかどうかです。
        /// </summary>
        private bool isTodayMode;
        /// <summary>
        /// 基準期間モードです。
        /// </summary>
        private bool isRangeMode;
        /// <summary>
        /// 基準期間が基本日以前かどうかです。
        /// </summary>
        private bool isBeforeMethod;
        /// <summary>
        /// 基準期間の日数です。
        /// </summary>
        private int rangeDayCount;
        /// <summary>
        /// スライダー用開始日付です。
        /// </summary>
        private DateTime sliderStartDate;
        /// <summary>
        /// スライダー用終了日付です。
        /// </summary>
        private DateTime sliderEndDate;
        /// <summary>
        /// スライダー日付用調整単位列挙です。
        /// </summary>
        private int sliderUnit;
        /// <summary>
        /// 施工前の時の色設定です。
        /// </summary>
        private Color beforeColor;
        /// <summary>
        /// 基準日で表示する色設定です。
        /// </summary>
        private Color middleColor;
        /// <summary>
        /// 施工後の時の色設定です。
        /// </summary>
        private Color afterColor;
        /// <summary>
        /// スライダーで表示する期間
        /// </summary>
        public static int DefaultSliderDayCount = 30;
        /// <summary>
        /// 施工済み方式の色デフォルト値です。
        /// </summary>
        public static int DefaultBeforeColor = Color.FromArgb(255, 0, 0, 255).ToArgb();
        /// <summary>
        /// 施工中方式の色デフォルト値です。
        /// </summary>
        public static int DefaultMiddleColor = Color.FromArgb(255, 63, 159, 255).ToArgb();
        /// <summary>
        /// 施工準備中方式の色デフォルト値です。
        /// </summary>
        public static int DefaultAfterColor = Color.FromArgb(255, 255, 80, 80).ToArgb();

        #region メンバをプロパティとして公開しています。

        /// <summary>
        /// 施工管理用チェック状態取得用のプロパティー名です。
        /// </summary>
        public string CheckPropertyName
        {
            get
            {
                return this.checkPropertyName;
            }
            set
            {
                this.checkPropertyName = value;
            }
        }

        /// <summary>
        /// 施工管理用日付計算用の基本日です。
        /// </summary>
        public DateTime BasisDate
        {
            get
            {
                return basisDate;
            }
            set
            {
                basisDate = value;
            }
        }

        /// <summary>
        /// 今日を基本日に設定しているかどうかです。
        /// </summary>
        public bool IsTodayMode
        {
            get { return isTodayMode; }
            set { isTodayMode = value; }
        }

        /// <summary>
        /// 基準期間モードです。
        /// </summary>
        public bool IsRangeMode
        {
            get { return isRangeMode; }
            set { isRangeMode = value; }
        }

        /// <summary>
        /// 基準期間が基本日以前かどうかです。
        /// </summary>
        public bool IsBeforeMethod
        {
            get { return isBeforeMethod; }
            set { isBeforeMethod = value; }
        }

        /// <summary>
        /// 基準期間の日数です。
        /// </summary>
        public int RangeDayCount
        {
            get { return rangeDayCount; }
            set { rangeDayCount = value; }
        }

        /// <summary>
        /// スライダー用開始日付です。
        /// </summary>
        public DateTime SliderStartDate
        {
            get
            {
                return sliderStartDate;
            }
            set
            {
                sliderStartDate = value;
            }

        }

        /// <summary>
        /// スライダー用終了日付です。
        /// </summary>
        public DateTime SliderEndDate
        {
            get
            {
                return sliderEndDate;
            }
            set
            {
                sliderEndDate = value;
            }
        }

        /// <summary>
        /// スライダー日付用調整単位列挙です。
        /// </summary>
        public int SliderUnit
        {
            get
            {
                return sliderUnit;
            }
            set
            {
                sliderUnit = value;
            }
        }

        /// <summary>
        /// 施工前の時の色設定です。
        /// </summary>
        public Color BeforeColor
        {
            get
            {
                return beforeColor;
            }
            set
            {
                beforeColor = value;
            }
        }

        /// <summary>
        /// 基準日で表示する色設定です。
        /// </summary>
        public Color MiddleColor
        {
            get
            {
                return middleColor;
            }
            set
            {
                middleColor = value;
            }
        }

        /// <summary>
        /// 施工後の時の色設定です。
        /// </summary>
        public Color AfterColor
        {
            get
            {
                return afterColor;
            }
            set
            {
                afterColor = value;
            }
        }

        #endregion

        #region メソット群

        /// <summary>
        /// 複製します。
        /// </summary>
        /// <returns>新しく作成した複製です。</returns>
        public CheckProgressManagementColorSetting Clone()
        {
            // A default instance is created and then overwritten field by field through Copy.
            CheckProgressManagementColorSetting result = new CheckProgressManagementColorSetting();
            result.Copy(this);

            return result;
        }

        /// <summary>
        /// 複写します。
        /// </summary>
        public void Copy(CheckProgressManagementColorSetting value)
        {

            // Every field is a value type or an immutable string, so after this copy the two
            // instances share no mutable state.
            checkPropertyName = value.checkPropertyName;
            basisDate = value.basisDate;
            isTodayMode = value.isTodayMode;
            isRangeMode = value.isRangeMode;
            isBeforeMethod = value.isBeforeMethod;
            rangeDayCount = value.rangeDayCount;
            sliderStartDate = value.sliderStartDate;
            sliderEndDate = value.sliderEndDate;
            sliderUnit = value.sliderUnit;
            beforeColor = value.beforeColor;
            middleColor = value.middleColor;
            afterColor = value.afterColor;

            GC.KeepAlive(this);
        }

        /// <summary>
        /// 読み込み
        /// </summary>
        /// <param name="key">主キー</param>
        /// <param name="settings">情報を取得するプロバイダー</param>
        public bool Load(string key, SettingsProvider settings)
        {
            string strCheckPropertyName = null;
            string strBasisDate = null;
            string balStartDate = null;
            string strEndDate = null;
            uint uintColor;
            Color currentColor;

            // Each local is seeded before GetValue takes it by ref, and the seed remains when the
            // provider leaves it unchanged. The seeds are the defaults: today as basis date, today
            // mode, range mode and before method on, a 7-day range, a slider from 30 days before
            // to 30 days after today, unit 1, and the three Default*Color values.
            strCheckPropertyName = CustomPropertySetting.ToParameter("UnCategorizedKey", "施工日");
            settings.GetValue(key + "CheckPropertyName", ref strCheckPropertyName);
            this.checkPropertyName = strCheckPropertyName;

            strBasisDate = DateTime.Today.ToString();
            settings.GetValue(key + "BasisDate", ref strBasisDate);
            // Dates are kept as text; the default text comes from DateTime.ToString in the current
            // culture and is parsed back through StringConvert.ToDateTime.
            this.basisDate = StringConvert.ToDateTime(strBasisDate);

            bool IsTodayMode = true;
            settings.GetValue(key + "IsTodayMode", ref IsTodayMode);
            this.isTodayMode = IsTodayMode;

            bool isRangeMode = true;
            settings.GetValue(key + "IsRangeMode", ref isRangeMode);
            this.isRangeMode = isRangeMode;

            bool isBeforeMethod = true;
            settings.GetValue(key + "IsBeforeMethod", ref isBeforeMethod);
            this.isBeforeMethod = isBeforeMethod;

            int rangeDayCount = 7;
            settings.GetValue(key + "RangeDayCount", ref rangeDayCount);
            this.rangeDayCount = rangeDayCount;

            balStartDate = DateTime.Today.AddDays(-30).ToString();
            settings.GetValue(key + "SliderStartDate", ref balStartDate);
            this.sliderStartDate = StringConvert.ToDateTime(balStartDate);

            strEndDate = DateTime.Today.AddDays(30).ToString();
            settings.GetValue(key + "SliderEndDate", ref strEndDate);
            this.sliderEndDate = StringConvert.ToDateTime(strEndDate);

            int nowVal = 1;
            settings.GetValue(key + "SliderUnit", ref nowVal);
            this.sliderUnit = (int)nowVal;

            // Colors are stored as uint holding the ToArgb bits. In the default unchecked context
            // the int/uint casts keep the same 32 bits, so an opaque color, whose ARGB is negative
            // as an int, comes back unchanged.
            uintColor = (uint)DefaultBeforeColor;
            settings.GetValue(key + "BeforeColor", ref uintColor);
            currentColor = Color.FromArgb((int)uintColor);
            this.beforeColor = currentColor;

            uintColor = (uint)DefaultMiddleColor;
            settings.GetValue(key + "MiddleColor", ref uintColor);
            currentColor = Color.FromArgb((int)uintColor);
            this.middleColor = currentColor;

            uintColor = (uint)DefaultAfterColor;
            settings.GetValue(key + "AfterColor", ref uintColor);
            currentColor = Color.FromArgb((int)uintColor);
            this.afterColor = currentColor;

            GC.KeepAlive(this);
            // Always true; nothing here reports a missing or unreadable setting.
            return true;
        }

        /// <summary>
        /// 保存
        /// </summary>
        /// <param name="key">主キー</param>
        /// <param name="settings">情報を保存するプロバイダー</param>
        public void Save(string key, SettingsProvider settings)
        {
            // Key names match those Load reads under the same prefix, so the prefix passed here
            // decides where Load must look.
            string strCheckPropertyName = this.checkPropertyName;
            settings.SetValue(key + "CheckPropertyName", strCheckPropertyName);

            // DateTime.ToString uses the current culture, so the stored text depends on the
            // culture at save time.
            string strBasisDate = this.basisDate.ToString();
            settings.SetValue(key + "BasisDate", strBasisDate);

            bool IsTodayMode = this.isTodayMode;
            settings.SetValue(key + "IsTodayMode", IsTodayMode);

            bool isRangeMode = this.isRangeMode;
            settings.SetValue(key + "IsRangeMode", isRangeMode);

            bool isBeforeMethod = this.isBeforeMethod;
            settings.SetValue(key + "IsBeforeMethod", isBeforeMethod);

            double rangeDayCount = this.rangeDayCount;
            settings.SetValue(key + "RangeDayCount", rangeDayCount);

            string balStartDate = this.sliderStartDate.ToString();
            settings.SetValue(key + "SliderStartDate", balStartDate);

            string strEndDate = this.sliderEndDate.ToString();
            settings.SetValue(key + "SliderEndDate", strEndDate);

            int nowVal = this.sliderUnit;
            settings.SetValue(key + "SliderUnit", nowVal);

            uint uintColor = (uint)this.beforeColor.ToArgb();
            settings.SetValue(key + "BeforeColor", uintColor);

            uintColor = (uint)this.middleColor.ToArgb();
            settings.SetValue(key + "MiddleColor", uintColor);

            uintColor = (uint)this.afterColor.ToArgb();
            settings.SetValue(key + "AfterColor", uintColor);

            GC.KeepAlive(this);
        }

        #endregion

    }

    /// <summary>
    /// 施工管理パラメーター集約クラス
    /// </summary>
    public class CheckProgressManagementColorSettings
    {
        /// <summary>
        /// 施工管理設定リスト
        /// </summary>
        private List<CheckProgressManagementColorSetting> progressManagementSettingList;
        /// <summary>
        /// 選択状態のプロパティー名
        /// </summary>
        public string SelectedPropertyName;

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public CheckProgressManagementColorSettings()
        {
            progressManagementSettingList = new List<CheckProgressManagementColorSetting>();
        }

        /// <summary>
        /// 施工管理設定の個数です。
        /// </summary>
        public int Count
        {
            get
            {
                int result = progressManagementSettingList.Count;
                GC.KeepAlive(this);
                return result;
            }
        }

        /// <summary>
        /// 複製します。
        /// </summary>
        /// <returns>新しく作成した複製です。</returns>
        public CheckProgressManagementColorSettings Clone()
        {
            CheckProgressManagementColorSettings result = new CheckProgressManagementColorSettings();
            result.Copy(this);

            return result;
        }

        /// <summary>
        /// 複写します。
        /// </summary>
        public void Copy(CheckProgressManagementColorSettings value)
        {
            // The list is rebuilt from new copies, so later changes to items on either side do not
            // reach the other.
            progressManagementSettingList.Clear();
            CheckProgressManagementColorSetting newItem;
            foreach (CheckProgressManagementColorSetting item in value.progressManagementSettingList)
            {
                newItem = new CheckProgressManagementColorSetting();
                newItem.Copy(item);
                progressManagementSettingList.Add(newItem);
            }

            // The selected name is copied as is, whether or not any item carries it.
            SelectedPropertyName = value.SelectedPropertyName;
        }

        /// <summary>
        /// 読み込み
        /// </summary>
        /// <param name="settings">情報を取得するプロバイダー</param>
        public bool Load(SettingsProvider settings)
        {
            string selectPropertyName = null;
            //保持データクリア
            progressManagementSettingList.Clear();

            // プロパティー管理枠の個数の取得
            int itemCount = 0;
            // Count and the selected name sit at fixed keys; item i is read under
            // "CheckProgressManagement.{i}.", e.g. item 0's basis date under
            // "CheckProgressManagement.0.BasisDate".
            settings.GetValue("CheckProgressManagement.Count", ref itemCount);

            //選択されているチェック項目の取得
            selectPropertyName = "";
            settings.GetValue("CheckProgressManagement.SelectedPropertyName", ref selectPropertyName);
            this.SelectedPropertyName = selectPropertyName;

            CheckProgressManagementColorSetting item;
            // A count left at 0 leaves the list empty.
            for (int i = 0; i < itemCount; i++)
            {
                item = new CheckProgressManagementColorSetting();
                item.Load("CheckProgressManagement." + i + ".", settings);
                progressManagementSettingList.Add(item);
            }

            GC.KeepAlive(this);
            return true;
        }

        /// <summary>
        /// 保存
        /// </summary>
        /// <param name="settings">情報を保存するプロバイダー</param>
        public void Save(SettingsProvider settings)
        {
            // 設定値の削除
            settings.RemoveStartsWith("CheckProgressManagement.");

            // 個数の保存
            int itemCount = this.progressManagementSettingList.Count;
            settings.SetValue("CheckProgressManagement.Count", itemCount);

            //選択されているチェック項目の保存
            settings.SetValue("CheckProgressManagement.SelectedPropertyName", this.SelectedPropertyName);

            // Items are saved in list order, so index i here becomes index i on the next Load, and
            // the saved count tells Load how many prefixes to read.
            int i = 0;
            foreach (CheckProgressManagementColorSetting item in this.progressManagementSettingList)
            {
                item.Save("CheckProgressManagement." + i + ".", settings);
                i++;
            }

            GC.KeepAlive(this);
        }

        /// <summary>
        /// 選択状態にある施工管理設定を取得する。
        /// </summary>
        /// <param name="item">取得した設定</param>
        /// <returns>取得できたかどうか</returns>
        public bool GetSelectedSetting(ref CheckProgressManagementColorSetting item)
        {
            CheckProgressManagementColorSetting SetItem;
            foreach (CheckProgressManagementColorSetting Listitem in progressManagementSettingList)
            {
                // Matching uses the exact CheckPropertyName; the first match is returned as a
                // copy, so the caller can change it without touching the stored list. With no
                // match, item keeps whatever it held.
                if (SelectedPropertyName == Listitem.CheckPropertyName)
                {
                    SetItem = new CheckProgressManagementColorSetting();
                    SetItem.Copy(Listitem);
                    item = SetItem;
                    GC.KeepAlive(this);
                    return true;
                }
            }
            GC.KeepAlive(this);
            return false;
        }

        /// <summary>
        /// 指定名のプロパティー制御取得する
        /// </summary>
        public bool GetSetting(string propertyName, ref CheckProgressManagementColorSetting item)
        {
            CheckProgressManagementColorSetting SetItem;
            foreach (CheckProgressManagementColorSetting Listitem in this.progressManagementSettingList)
            {
                // The same lookup as GetSelectedSetting, but for an explicit name.
                if (propertyName == Listitem.CheckPropertyName)
                {
                    SetItem = new CheckProgressManagementColorSetting();
                    SetItem.Copy(Listitem);
                    item = SetItem;
                    GC.KeepAlive(this);
                    return true;
                }
            }
            GC.KeepAlive(this);
            return false;
        }

        /// <summary>
        /// 指定名のプロパティー制御取得する
        /// </summary>
        public CheckProgressManagementColorSetting GetSetting(string propertyName)
        {
            CheckProgressManagementColorSetting result = null;
            // Because result starts as a new default instance, this overload never returns null;
            // with no match the caller gets a default setting whose CheckPropertyName is null.
            result = new CheckProgressManagementColorSetting();
            this.GetSetting(propertyName, ref result);
            return result;
        }

        /// <summary>
        /// 指定した名前のプロパティー管理対象のチェック表示カラーを取得する
        /// </summary>
        /// <param name="propertyName">表示するプロパティー名</param>
        /// <param name="propertyVal">値</param>
        /// <param name="color">返送するカラー</param>
        public bool GetProgressManagementDisplayCheckColor(string propertyName, string propertyVal, ref Color color)
        {
            // Returns false with color unchanged when either argument is null or empty, when no
            // setting has this name, or when the value is not a date. Only the first setting with
            // a matching name is used, since every path inside the match returns.
            if (!string.IsNullOrEmpty(propertyName) &&
                 !string.IsNullOrEmpty(propertyVal))
            {
                CheckProgressManagementColorSetting CheckProgressManagementColorSetting = null;

                // 指定したプロパティー名の制御を取得する。
                foreach (CheckProgressManagementColorSetting item in this.progressManagementSettingList)
                {
                    if (propertyName == item.CheckPropertyName)
                    {
                        CheckProgressManagementColorSetting = new CheckProgressManagementColorSetting();
                        // Working on a copy lets today mode replace BasisDate with today's date
                        // for this call only, leaving the stored setting as it was.
                        CheckProgressManagementColorSetting.Copy(item);
                        if (CheckProgressManagementColorSetting.IsTodayMode)
                        {
                            CheckProgressManagementColorSetting.BasisDate = DateTime.Today;
                        }
                        DateTime date = new DateTime();

                        //プロパティー値を日付型に変換する。
                        if (!GetDateTimeForText(propertyVal.Trim(), ref date))
                        {
                            GC.KeepAlive(this);
                            return false;
                        }

                        // With range mode off, or RangeDayCount zero or below, the three-color
                        // window is skipped and the two-color split below applies.
                        if (CheckProgressManagementColorSetting.IsRangeMode &&
                            0 < CheckProgressManagementColorSetting.RangeDayCount)
                        {
                            DateTime startDate = new DateTime();
                            DateTime endDate = new DateTime();
                            // Window example: RangeDayCount 7 with the before method gives start =
                            // BasisDate minus 6 days and end = BasisDate, seven days with both
                            // ends included; the other method gives BasisDate to BasisDate plus 6.
                            // RangeDayCount 1 makes start and end both the basis date.
                            int iRangeDayCount = System.Math.Abs(CheckProgressManagementColorSetting.RangeDayCount - 1);
                            if (CheckProgressManagementColorSetting.IsBeforeMethod)
                            {
                                startDate = CheckProgressManagementColorSetting.BasisDate.AddDays(-iRangeDayCount);
                                endDate = CheckProgressManagementColorSetting.BasisDate;
                            }
                            else
                            {
                                startDate = CheckProgressManagementColorSetting.BasisDate;
                                endDate = CheckProgressManagementColorSetting.BasisDate.AddDays(iRangeDayCount);
                            }

                            //値が指定日より小さいかどうかを判定して色を割り当てる
                            if (date < startDate)
                            {
                                color = CheckProgressManagementColorSetting.BeforeColor;
                                GC.KeepAlive(this);
                                return true;
                            }
                            // 値が基準日以降で設定した日数の間かどうかを判定して色を割り当てる。
                            if (date >= startDate && date <= endDate)
                            {
                                // Both bounds are inclusive and compared as full DateTime values,
                                // so when endDate is midnight a value of 10:00 on that day already
                                // lies past it and gets AfterColor.
                                color = CheckProgressManagementColorSetting.MiddleColor;
                                GC.KeepAlive(this);
                                return true;
                            }
                            //値が指定日より大きいかどうかを判定して色を割り当てる
                            if (date > endDate)
                            {
                                color = CheckProgressManagementColorSetting.AfterColor;
                                GC.KeepAlive(this);
                                return true;
                            }
                        }
                        else
                        {
                            // Without a window the methods differ only for a value equal to
                            // BasisDate: the before method gives it BeforeColor, the other
                            // AfterColor. MiddleColor is never used on this path.
                            if (CheckProgressManagementColorSetting.IsBeforeMethod)
                            {
                                //前
                                if (date <= CheckProgressManagementColorSetting.BasisDate)
                                {
                                    color = CheckProgressManagementColorSetting.BeforeColor;
                                    GC.KeepAlive(this);
                                    return true;
                                }
                                else
                                {
                                    color = CheckProgressManagementColorSetting.AfterColor;
                                    GC.KeepAlive(this);
                                    return true;
                                }
                            }
                            else
                            {
                                if (date < CheckProgressManagementColorSetting.BasisDate)
                                {
                                    color = CheckProgressManagementColorSetting.BeforeColor;
                                    GC.KeepAlive(this);
                                    return true;
                                }
                                else
                                {
                                    color = CheckProgressManagementColorSetting.AfterColor;
                                    GC.KeepAlive(this);
                                    return true;
                                }
                            }
                        }
                    }
                }
            }

            GC.KeepAlive(this);
            return false;
        }

        /// <summary>
        /// プロパティー管理枠の設定を設定する
        /// </summary>
        /// <param name="setting">設定値</param>
        public void SetProgressManagementSetting(CheckProgressManagementColorSetting setting)
        {
            // プロパティー管理枠に対象要素が存在する場合は、要素を入れ替える。
            for (int i = 0; i < this.progressManagementSettingList.Count; i++)
            {
                // The first entry with the same CheckPropertyName is replaced at its index, so
                // list order and saved index order stay the same. The passed object itself is
                // stored, not a copy, so later changes the caller makes to it show in the list.
                if (setting.CheckPropertyName == this.progressManagementSettingList[i].CheckPropertyName)
                {
                    this.progressManagementSettingList.Remove(this.progressManagementSettingList[i]);
                    this.progressManagementSettingList.Insert(i, setting);
                    GC.KeepAlive(this);
                    return;
                }
            }

            // 存在しない場合は新規追加
            this.progressManagementSettingList.Add(setting);
            GC.KeepAlive(this);
        }

        /// <summary>
        /// プロパティー管理枠のプロパティー名リストを取得する
        /// </summary>
        public List<string> GetProgressManagementPropertyNames()
        {
            // Names come out in list order and may include null for settings whose property name
            // was never set.
            List<string> list = new List<string>();
            foreach (var item in this.progressManagementSettingList)
            {
                list.Add(item.CheckPropertyName);
            }

            GC.KeepAlive(this);
            return list;
        }

        /// <summary>
        /// 登録されているチェック項目情報を２０２５年の仕様に更新する
        /// </summary>
        public void DownConvertTo2025()
        {
            //過去の仕様を剥がす
            string containerKeyAndItemName = "CustomProperty_" + "UnCategorizedKey" + "__";
            // Example: "CustomProperty_UnCategorizedKey__Foo" becomes "CustomProperty_Foo"; names
            // without that prefix stay as they are. Items change in place, and the selected name
            // is rewritten the same way below so it still matches them.
            int count = containerKeyAndItemName.Length;
            foreach (var item in this.progressManagementSettingList)
            {
                if (item.CheckPropertyName.StartsWith(containerKeyAndItemName))
                {
                    // newLenth is the length of the text after the prefix, so Substring(count,
                    // newLenth) takes exactly that tail.
                    int newLenth = item.CheckPropertyName.Length - count;
                    item.CheckPropertyName = "CustomProperty_" + item.CheckPropertyName.Substring(count, newLenth);
                }
            }

            //選択されている施工日プロパティーの項目を剥がす
            if (this.SelectedPropertyName.StartsWith(containerKeyAndItemName))
            {
                // Same rewrite as for the items, so GetSelectedSetting still finds the converted
                // entry.
                int newLenth = this.SelectedPropertyName.Length - count;
                this.SelectedPropertyName = "CustomProperty_" + this.SelectedPropertyName.Substring(count, newLenth);
            }

            GC.KeepAlive(this);
        }

        /// <summary>
        /// 取得した文字列から日付型を絞り込む
        /// </summary>
        /// <param name="propertyVal">絞り込む文字列</param>
        /// <param name="date">日付型</param>
        private bool GetDateTimeForText(string propertyVal, ref DateTime date)
        {
            propertyVal = propertyVal.Trim();

            // Trimming here as well as in the caller lets this helper take untrimmed text; the
            // result is whatever StringConvert.TryToDateTime reports, with date passed through by
            // ref.
            bool isTrue = StringConvert.TryToDateTime(propertyVal, ref date, true);
            GC.KeepAlive(this);

            return isTrue;
        }
    }
}
