/*
 * Keeps aggregation item values for one element as string pairs in a private dictionary, where a
 * missing key reads as null and writing null deletes the entry. Every typed property, the parts,
 * custom and zone accessors, and the GroupKey classification checks read and write through GetData
 * and SetData, so that dictionary is the only state they share. The static key lists sort a group
 * key into a trade (pipe, duct, electric, machine, steel, sleeve, architecture, light gauge
 * steel), and GetAssortSortIndex turns the key's position in its trade list into a sort number.
 * AggregateDataPipeDuct starts each instance with BunruiKey set to "PipeOrDuct" and makes a set of
 * the protected properties publicly writable.
 */
using ValleLia.Math;
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace ValleLia.Tools
{
    /// <summary>
    /// 集計項目データを保持する基底クラスです。
    /// </summary>
    public abstract class AggregateData
    {
        // 集計項目データのキー（GetData / SetData に渡す名前）
        public const string Key_ArticleMark = "ArticleMark";
        public const string Key_AssortGroup = "AssortGroup";
        public const string Key_BlinkPartition = "BlinkPartition";
        public const string Key_BoardName = "BoardName";
        public const string Key_BunruiKey = "BunruiKey";
        public const string Key_CircuitNumber = "CircuitNumber";
        public const string Key_ConstructDivision = "ConstructDivision";
        public const string Key_Construction = "Construction";
        /// <summary>
        /// Unlike most of these keys, this value is a prefix. get_CustomProperty and
        /// set_CustomProperty put it in front of the caller's key, so the key "Color" is stored
        /// under "CustomProperty_Color".
        /// </summary>
        public const string Key_CustomProperty = "CustomProperty_";
        public const string Key_DuctSize = "DuctSize";
        public const string Key_ElectricMaterial = "ElectricMaterial";
        public const string Key_Floor = "Floor";
        public const string Key_FullID = "FullID";
        public const string Key_Group1 = "Group1";
        public const string Key_Group2 = "Group2";
        public const string Key_Group3 = "Group3";
        public const string Key_GroupKey = "GroupKey";
        public const string Key_Item = "Item";
        public const string Key_ItemCategory = "ItemCategory";
        /// <summary>
        /// The Length property and the Specification property both read this one entry. A write
        /// through either one replaces what the other returns.
        /// </summary>
        public const string Key_Length = "Length";
        public const string Key_LengthCategorize = "LengthCategorize";
        public const string Key_Note = "Note";
        public const string Key_PartsCode = "PartsCode";
        public const string Key_PipeMaterial = "PipeMaterial";
        public const string Key_Purpose = "Purpose";
        public const string Key_PurposeKey = "PurposeKey";
        public const string Key_PurposeOrder = "PurposeOrder";
        public const string Key_Size = "Size";
        public const string Key_SystemPurpose = "SystemPurpose";
        public const string Key_Thickness = "Thickness";
        public const string Key_UnitWeight = "UnitWeight";
        public const string Key_WiringMaterial = "WiringMaterial";
        /// <summary>
        /// This is also a prefix, and it ends with a dot rather than an underscore. The
        /// ZonePropertyValue indexer and get_/set_ZoneProperty store a key "A" under
        /// "ZoneProperty.A".
        /// </summary>
        public const string Key_ZoneProperty = "ZoneProperty.";

        /// <summary>
        /// 集計項目データのディクショナリ。
        /// KeyはPropertyの名称とする。
        /// </summary>
        private Dictionary<string, string> Data;

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public AggregateData()
        {
            // The dictionary is created here and never replaced, so GetData and SetData can always
            // use it. It uses the default string comparer, which is ordinal and case-sensitive, so
            // "groupkey" and "GroupKey" are separate entries.
            Data = new Dictionary<string, string>();
        }

        #region プロパティー判定プロパティ

        /// <summary>
        /// パイプ判定。
        /// </summary>
        public bool IsPipe
        {
            get
            {
                // The classification reads the "GroupKey" entry, not BunruiKey. When no group key
                // is set, GetData returns null, which matches no list entry, so the result is
                // false.
                bool ret = IsPipeKey(GetData("GroupKey"));
                // GC.KeepAlive keeps this instance reachable until the lookup has finished. It
                // does not change the value returned, and the same call recurs in many accessors
                // below.
                GC.KeepAlive(this);
                return ret;
            }
        }

        /// <summary>
        /// ダクト判定。
        /// </summary>
        public bool IsDuct
        {
            get
            {
                bool ret = IsDuctKey(GetData("GroupKey"));
                GC.KeepAlive(this);
                return ret;
            }
        }

        /// <summary>
        /// 電気判定。
        /// </summary>
        public bool IsElectric
        {
            get
            {
                bool ret = IsElectricKey(GetData("GroupKey"));
                GC.KeepAlive(this);
                return ret;
            }
        }

        /// <summary>
        /// 機械判定。
        /// </summary>
        public bool IsMachine
        {
            get
            {
                bool ret = IsMachineKey(GetData("GroupKey"));
                GC.KeepAlive(this);
                return ret;
            }
        }

        /// <summary>
        /// 鉄骨（意匠部材含む）判定。
        /// </summary>
        public bool IsSteel
        {
            get
            {
                bool ret = IsSteelKey(GetData("GroupKey"));
                GC.KeepAlive(this);
                return ret;
            }
        }

        /// <summary>
        /// GH用スリーブ判定。
        /// </summary>
        public bool IsSleeve
        {
            get
            {
                bool ret = IsSleeveKey(GetData("GroupKey"));
                GC.KeepAlive(this);
                return ret;
            }
        }

        /// <summary>
        /// 建築判定。
        /// </summary>
        public bool IsArchitecture
        {
            get
            {
                bool ret = IsArchitectureKey(GetData("GroupKey"));
                GC.KeepAlive(this);
                return ret;
            }
        }

        /// <summary>
        /// 軽量鉄骨判定。
        /// </summary>
        public bool IsLightGaugeSteel
        {
            get
            {
                bool ret = IsLightGaugeSteelKey(GetData("GroupKey"));
                GC.KeepAlive(this);
                return ret;
            }
        }

        /// <summary>
        /// 電気ルート判定。
        /// </summary>
        public bool IsRouteElectric
        {
            get
            {
                // The group key goes in as the first argument of IsRouteElectricKey. A route kind
                // such as "ElRack" therefore has to be stored as the group key, and ItemCategory
                // must equal one of that method's labels exactly.
                bool ret = IsRouteElectricKey(GetData("GroupKey"), GetData("ItemCategory"));
                GC.KeepAlive(this);
                return ret;
            }
        }

        #endregion

        #region プロパティー共通項目

        /// <summary>
        /// 分類キー
        /// </summary>
        protected string BunruiKey
        {
            // No check in this class reads this value. AggregateDataPipeDuct writes "PipeOrDuct"
            // here when it is constructed.
            get { return GetData("BunruiKey"); }
            set { SetData("BunruiKey", value); }
        }

        /// <summary>
        /// グループキー
        /// </summary>
        protected string GroupKey
        {
            get { return GetData("GroupKey"); }
            set { SetData("GroupKey", value); }
        }

        /// <summary>
        /// 集計グループ名
        /// </summary>
        protected string AssortGroup
        {
            get { return GetData("AssortGroup"); }
            set { SetData("AssortGroup", value); }
        }

        /// <summary>
        /// レイヤー名
        /// </summary>
        protected string Layer
        {
            get { return GetData("Layer"); }
            set { SetData("Layer", value); }
        }

        /// <summary>
        /// レイヤー分類名
        /// </summary>
        protected string LayerCategory
        {
            get { return GetData("LayerCategory"); }
            set { SetData("LayerCategory", value); }
        }

        /// <summary>
        /// レイヤーグループ名
        /// </summary>
        protected string LayerGroups
        {
            get { return GetData("LayerGroups"); }
            set { SetData("LayerGroups", value); }
        }

        /// <summary>
        /// フロア名
        /// </summary>
        protected string Floor
        {
            get { return GetData("Floor"); }
            set { SetData("Floor", value); }
        }

        /// <summary>
        /// 用途種別
        /// </summary>
        protected string PurposeKind
        {
            get { return GetData("PurposeKind"); }
            set { SetData("PurposeKind", value); }
        }

        /// <summary>
        /// 用途グループ
        /// </summary>
        protected string PurposeGroup
        {
            get { return GetData("PurposeGroup"); }
            set { SetData("PurposeGroup", value); }
        }

        /// <summary>
        /// 経路系統
        /// </summary>
        protected string SystemPurpose
        {
            get { return GetData("SystemPurpose"); }
            set { SetData("SystemPurpose", value); }
        }

        /// <summary>
        /// 経路用途
        /// </summary>
        protected string Purpose
        {
            get { return GetData("Purpose"); }
            set { SetData("Purpose", value); }
        }

        /// <summary>
        /// 経路用途キー
        /// </summary>
        protected string PurposeKey
        {
            get { return GetData("PurposeKey"); }
            set { SetData("PurposeKey", value); }
        }

        /// <summary>
        /// 経路用途並び順
        /// </summary>
        protected int PurposeOrder
        {
            // The order is stored as a decimal string, so 12 is written as "12". Reading it
            // converts that text back through StringConvert.ToInt32.
            get { return ValleLia.Math.StringConvert.ToInt32(GetData("PurposeOrder")); }
            set { SetData("PurposeOrder", value.ToString()); }
        }

        /// <summary>
        /// サイズ
        /// </summary>
        protected string Size
        {
            get { return GetData("Size"); }
            set { SetData("Size", value); }
        }

        /// <summary>
        /// 板厚
        /// </summary>
        protected string Thickness
        {
            get { return GetData("Thickness"); }
            set { SetData("Thickness", value); }
        }

        /// <summary>
        /// サイズ(電気サイズ)
        /// </summary>
        protected string SizeElectric
        {
            get { return GetData("SizeElectric"); }
            set { SetData("SizeElectric", value); }
        }

        /// <summary>
        /// 盤名称
        /// </summary>
        protected string BoardName
        {
            get { return GetData("BoardName"); }
            set { SetData("BoardName", value); }
        }

        /// <summary>
        /// コード
        /// </summary>
        protected string PartsCode
        {
            get { return GetData("PartsCode"); }
            set { SetData("PartsCode", value); }
        }

        /// <summary>
        /// 回路番号
        /// </summary>
        protected string CircuitNumber
        {
            get { return GetData("CircuitNumber"); }
            set { SetData("CircuitNumber", value); }
        }

        /// <summary>
        /// ブリンク割
        /// </summary>
        protected string BlinkPartition
        {
            get { return GetData("BlinkPartition"); }
            set { SetData("BlinkPartition", value); }
        }

        /// <summary>
        /// 物品記号
        /// </summary>
        protected string ArticleMark
        {
            get { return GetData("ArticleMark"); }
            set { SetData("ArticleMark", value); }
        }

        /// <summary>
        /// 長さ判定
        /// </summary>
        protected string LengthCategorize
        {
            get { return GetData("LengthCategorize"); }
            set { SetData("LengthCategorize", value); }
        }

        /// <summary>
        /// 仕様区分
        /// </summary>
        protected string ConstructDivision
        {
            get { return GetData("ConstructDivision"); }
            set { SetData("ConstructDivision", value); }
        }

        /// <summary>
        /// 幹線種別
        /// </summary>
        protected string WiringMaterial
        {
            get { return GetData("WiringMaterial"); }
            set { SetData("WiringMaterial", value); }
        }

        /// <summary>
        /// 仕様
        /// </summary>
        protected string Specification
        {
            // The getter reads the "Length" entry, so it returns whichever text the Length or
            // Specification setter wrote last. The setter writes the same text under both "Length"
            // and "Specification", and only GetData("Specification") reads the second copy back.
            get { return GetData("Length"); }
            set
            {
                // まちがって長さでデータ設定していた場合があったため、
                // 暫定的に"Length"の場合は"Specification"にも同様にデータ設定する。
                SetData("Length", value);
                SetData("Specification", value);
            }
        }

        /// <summary>
        /// 支持材限定サポート名称
        /// </summary>
        protected string Support
        {
            get { return GetData("Support"); }
            set { SetData("Support", value); }
        }

        /// <summary>
        /// 数量（拾い数量）
        /// </summary>
        protected double Value
        {
            // double.Parse throws ArgumentNullException when no value has been set, and
            // FormatException when the stored text is not a number, so Value must be written
            // before it is read. The getter and the setter both use the current culture, so a
            // value written and read back under the same culture agrees.
            get { double ret = double.Parse(GetData("Value")); GC.KeepAlive(this); return ret; }
            set { SetData("Value", value.ToString()); GC.KeepAlive(this); }
        }

        /// <summary>
        /// 拾い単位
        /// </summary>
        protected string Unit
        {
            get { return GetData("Unit"); }
            set { SetData("Unit", value); }
        }

        /// <summary>
        /// 部材名
        /// </summary>
        protected string ItemCategory
        {
            get { return GetData("ItemCategory"); }
            set { SetData("ItemCategory", value); }
        }

        /// <summary>
        /// 品番
        /// </summary>
        protected string Item
        {
            get { return GetData("Item"); }
            set { SetData("Item", value); }
        }

        /// <summary>
        /// サイズ
        /// </summary>
        protected string DuctSize
        {
            get { return GetData("DuctSize"); }
            set { SetData("DuctSize", value); }
        }

        /// <summary>
        /// 工法
        /// </summary>
        protected string Construction
        {
            get { return GetData("Construction"); }
            set { SetData("Construction", value); }
        }

        /// <summary>
        /// 材質
        /// </summary>
        protected string PipeMaterial
        {
            get { return GetData("PipeMaterial"); }
            set { SetData("PipeMaterial", value); }
        }

        /// <summary>
        /// 材質
        /// </summary>
        protected string ElectricMaterial
        {
            get { return GetData("ElectricMaterial"); }
            set { SetData("ElectricMaterial", value); }
        }

        /// <summary>
        /// 集計グループ1
        /// </summary>
        protected string Group1
        {
            get { return GetData("Group1"); }
            set { SetData("Group1", value); }
        }

        /// <summary>
        /// 集計グループ2
        /// </summary>
        protected string Group2
        {
            get { return GetData("Group2"); }
            set { SetData("Group2", value); }
        }

        /// <summary>
        /// 集計グループ3
        /// </summary>
        protected string Group3
        {
            get { return GetData("Group3"); }
            set { SetData("Group3", value); }
        }

        /// <summary>
        /// 機器名
        /// </summary>
        protected string MachineName
        {
            get { return GetData("MachineName"); }
            set { SetData("MachineName", value); }
        }

        /// <summary>
        /// 型番
        /// </summary>
        protected string ModelNumber
        {
            get { return GetData("ModelNumber"); }
            set { SetData("ModelNumber", value); }
        }

        /// <summary>
        /// 長さ
        /// </summary>
        protected double Length
        {
            get { double ret = StringConvert.ToDouble(GetData("Length")); GC.KeepAlive(this); return ret; }
            set { SetData("Length", value.ToString()); GC.KeepAlive(this); }
        }

        /// <summary>
        /// 系統送り先
        /// </summary>
        protected string Destination
        {
            get { return GetData("Destination"); }
            set { SetData("Destination", value); }
        }

        /// <summary>
        /// レベルフルIDとカテゴリIDを繋げた文字列
        /// </summary>
        protected string FullID
        {
            get { return GetData("FullID"); }
            set { SetData("FullID", value); }
        }

        /// <summary>
        /// 単価比較用重量
        /// </summary>
        protected string UnitWeight
        {
            get { return GetData("UnitWeight"); }
            set { SetData("UnitWeight", value); }
        }

        /// <summary>
        /// 断熱
        /// </summary>
        protected string Insulation
        {
            get { return GetData("Insulation"); }
            set { SetData("Insulation", value); }
        }

        /// <summary>
        /// パーツ情報を取得します。
        /// </summary>
        /// <param name="key">キー</param>
        /// <returns>パーツ情報</returns>
        protected string get_PartsInformation(string key)
        {
            // The stored key is "Parts", a dot and the caller's key, so "Maker" becomes
            // "Parts.Maker". No Key_ constant exists for this prefix.
            string ret = GetData(string.Join(".", new string[] { "Parts", key })); GC.KeepAlive(this); return ret;
        }

        /// <summary>
        /// パーツ情報を設定します。
        /// </summary>
        /// <param name="key">キー</param>
        /// <param name="value">パーツ情報</param>
        protected void set_PartsInformation(string key, string value)
        {
            SetData(string.Join(".", new string[] { "Parts", key }), value); GC.KeepAlive(this);
        }

        /// <summary>
        /// 備考
        /// </summary>
        protected string Note
        {
            get { return GetData("Note"); }
            set { SetData("Note", value); }
        }

        /// <summary>
        /// カスタムプロパティ
        /// </summary>
        /// <param name="key">キー</param>
        /// <returns>プロパティ</returns>
        public string get_CustomProperty(string key)
        {
            // This returns null when nothing is stored under the prefixed key, just as GetData
            // does.
            string ret = GetData("CustomProperty_" + key); GC.KeepAlive(this); return ret;

        }

        /// <summary>
        /// カスタムプロパティをセットします。
        /// </summary>
        /// <param name="key">キー</param>
        /// <param name="value">プロパティー</param>
        public void set_CustomProperty(string key, string value)
        {
            SetData("CustomProperty_" + key, value); GC.KeepAlive(this);

        }

        /// <summary>
        /// ゾーンプロパティ取得・設定用プロパティ。
        /// </summary>
        /// <param name="key">キー文字列</param>
        /// <returns>プロパティプロパティ</returns>
        public string get_ZoneProperty(string key) { return this[key]; }
        /// <summary>
        /// Both methods forward to the indexer below, so the two forms share one storage key and
        /// one null rule. Setting null removes the zone value.
        /// </summary>
        public void set_ZoneProperty(string key, string value) { this[key] = value; }

        // Named apart from the Item property and from the get_/set_ZoneProperty forms callers write.
        [IndexerName("ZonePropertyValue")]
        public string this[string key]
        {
            // Zone values are stored under "ZoneProperty." plus the key.
            get { string ret = GetData("ZoneProperty." + key); GC.KeepAlive(this); return ret; }
            // Because this goes through SetData, assigning null deletes the "ZoneProperty."+key
            // entry instead of storing null.
            set { SetData("ZoneProperty." + key, value); GC.KeepAlive(this); }
        }

        #endregion

        #region メソッド

        /// <summary>
        /// 指定のキーのデータを取得します。
        /// </summary>
        /// <param name="key">キー文字列</param>
        /// <returns>データ文字列</returns>
        public string GetData(string key)
        {
            // 指定のキーのデータがない場合は null を返す。
            if (Data.ContainsKey(key))
            {
                // A key that is present returns its stored text, which may be an empty string. A
                // null key makes ContainsKey throw ArgumentNullException.
                string ret = Data[key]; GC.KeepAlive(this); return ret;
            }

            // An absent key reads as null. Callers such as IsNullOrEmpty and the Is* checks rely
            // on that rather than on an exception.
            GC.KeepAlive(this); return null;
        }

        /// <summary>
        /// 指定のデータを設定します。
        /// すでに指定のキーのデータがあれば、データを更新し、
        /// 無い場合はデータを追加します。
        /// データに null を設定すると、指定のキーのデータが削除されます。
        /// </summary>
        /// <param name="key">キー文字列</param>
        /// <param name="value">データ文字列</param>
        public void SetData(string key, string value)
        {
            // The dictionary never holds a null value, so an entry that exists always holds a
            // string, which may be empty. Setting null on a key that is absent does nothing.
            if (value == null)
            {
                // 値に null が設定されていた場合。

                // 指定のキーのデータが存在していたら削除する。
                if (Data.ContainsKey(key)) Data.Remove(key);
            }
            else
            {
                // 以下、値に null でない場合の処理です。
                if (Data.ContainsKey(key))
                {
                    // 既に指定のキーのデータが存在していたら、
                    // データの値を更新する。
                    Data[key] = value;
                }
                else
                {
                    // 指定のキーのデータが存在していなかったら、データを追加する。
                    Data.Add(key, value);
                }
            }
        }

        /// <summary>
        /// 指定のキーのデータに値が無い判定。
        /// </summary>
        /// <param name="key">キー文字列</param>
        /// <returns>結果</returns>
        public bool IsNullOrEmpty(string key)
        {
            // The result is true both when the key was never set, or was cleared by setting null,
            // and when it holds "". The method cannot tell those cases apart.
            bool ret = string.IsNullOrEmpty(GetData(key)); GC.KeepAlive(this); return ret;

        }

        /// <summary>
        /// 設備判定
        /// </summary>
        /// <param name="bunrui">キー文字列</param>
        /// <returns>結果</returns>
        public static bool IsPipeKey(string bunrui)
        {
            // Each call builds a new list and scans it in order with ordinal ==. A null argument
            // never matches, so every one of these Is*Key checks returns false for null or for a
            // key outside the list.
            foreach (string kind in GetPipeKeyList())
            {
                if (bunrui == kind) return true;
            }

            return false;
        }

        /// <summary>
        /// ダクト判定
        /// </summary>
        /// <param name="bunrui">キー文字列</param>
        /// <returns>結果</returns>
        public static bool IsDuctKey(string bunrui)
        {
            // Matching is exact and case-sensitive. "Diffuser.Anemo" matches, but "diffuser.anemo"
            // or "Diffuser.Anemo " with a trailing space does not.
            foreach (string kind in GetDuctKeyList())
            {
                if (bunrui == kind) return true;
            }

            return false;
        }

        /// <summary>
        /// 電気判定
        /// </summary>
        /// <param name="bunrui">キー文字列</param>
        /// <returns>結果</returns>
        public static bool IsElectricKey(string bunrui)
        {
            // The electric list includes plain "ElPipe" and "ElBox", so these count as electric
            // even though IsRouteElectricKey does not treat them as routes.
            foreach (string kind in GetElectricKeyList())
            {
                if (bunrui == kind) return true;
            }

            return false;
        }

        /// <summary>
        /// 機械判定
        /// </summary>
        /// <param name="bunrui">キー文字列</param>
        /// <returns>結果</returns>
        public static bool IsMachineKey(string bunrui)
        {
            foreach (string kind in GetMachineKeyList())
            {
                if (bunrui == kind) return true;
            }

            return false;
        }

        /// <summary>
        /// 鉄骨（意匠部材含む）判定
        /// </summary>
        /// <param name="bunrui">キー文字列</param>
        /// <returns>結果</returns>
        public static bool IsSteelKey(string bunrui)
        {
            foreach (string kind in GetSteelKeyList())
            {
                if (bunrui == kind) return true;
            }

            return false;
        }

        /// <summary>
        /// GH用スリーブ判定
        /// </summary>
        /// <param name="bunrui">キー文字列</param>
        /// <returns>結果</returns>
        public static bool IsSleeveKey(string bunrui)
        {
            foreach (string kind in GetSleeveKeyList())
            {
                if (bunrui == kind) return true;
            }

            return false;
        }

        /// <summary>
        /// 建築判定
        /// </summary>
        /// <param name="bunrui">キー文字列</param>
        /// <returns>結果</returns>
        public static bool IsArchitectureKey(string bunrui)
        {
            foreach (string kind in GetArchitectureKeyList())
            {
                if (bunrui == kind) return true;
            }

            return false;
        }

        /// <summary>
        /// 軽量鉄骨判定
        /// </summary>
        /// <param name="bunrui">キー文字列</param>
        /// <returns>結果</returns>
        public static bool IsLightGaugeSteelKey(string bunrui)
        {
            foreach (string kind in GetLightGaugeSteelKeyList())
            {
                if (bunrui == kind) return true;
            }

            return false;
        }

        /// <summary>
        /// 配電盤判定
        /// </summary>
        /// <param name="groupKey">グループキー文字列</param>
        /// <returns>結果</returns>
        public static bool IsElBoardKey(string groupKey)
        {
            // All three keys are also in GetMachineKeyList, so an element that passes this check
            // also makes IsMachine true.
            return (groupKey == "Switchboard" || groupKey == "Transformer" || groupKey == "ElectricGenerator");
        }

        /// <summary>
        /// 集合管判定
        /// </summary>
        /// <param name="groupKey">グループキー文字列</param>
        /// <returns>結果</returns>
        public static bool IsCollectingPipeKey(string groupKey)
        {
            // "CollectingPipe" is in the machine list, not the pipe list, so IsPipe is false for
            // such an element even though this check is true.
            return (groupKey == "CollectingPipe");
        }

        /// <summary>
        /// 電気ルート判定
        /// </summary>
        /// <param name="bunrui">分類キー</param>
        /// <param name="itemCategory">部材名</param>
        /// <returns>結果</returns>
        public static bool IsRouteElectricKey(string bunrui, string itemCategory)
        {
            // The first argument selects a branch, and inside it the item category must equal one
            // of that branch's labels, given in Japanese, Chinese or English. For example,
            // ("ElDuct", "Straight line duct") returns true, while ("ElDuct", "Elbow") falls
            // through to false. Keys handled as unconditional routes return true whatever the
            // category is, including null.
            if (bunrui == "ElRack")
            {
                // 電気ラック。
                if (itemCategory == "直線ラック"
                    || itemCategory == "直线梯架"
                    || itemCategory == "Straight line rack"
                    || itemCategory == "直線ラック(両面)"
                    || itemCategory == "直线梯架( 两面 )"
                    || itemCategory == "Straight line rack(both sides)"
                    || itemCategory == "直線ラック(平蓋カバー付き)"
                    || itemCategory == "直线梯架(带平盖)"
                    || itemCategory == "Straight line rack(with flat lid cover)"
                    || itemCategory == "直線ラック(山形カバー付き)"
                    || itemCategory == "直线梯架(带山形盖)"
                    || itemCategory == "Straight line rack(with mountain shape cover)"
                    )
                    return true;
            }
            else if (bunrui == "ElDuct")
            {
                // 電気ダクト。
                if (itemCategory == "立上りダクト"
                    || itemCategory == "上升线桥架"
                    || itemCategory == "Height of up duct"
                    || itemCategory == "直線ダクト"
                    || itemCategory == "直线桥架"
                    || itemCategory == "Straight line duct"
                    )
                    return true;
            }
            else if (bunrui == "ElLaceway")
            {
                // 電気レースウェイ。
                if (itemCategory == "直線レースウェイ"
                    || itemCategory == "直导轨线槽"
                    || itemCategory == "Straight line raceway"
                    )
                    return true;
            }
            else if (bunrui == "ElBusduct")
            {
                // 電気バスダクト。
                if (itemCategory == "直線"
                    || itemCategory == "直线"
                    || itemCategory == "Straight line"
                    || itemCategory == "直線(端末フランジ付き)"
                    || itemCategory == "直线(带端子法兰)"
                    || itemCategory == "Straight line (with terminal flange)"
                    )
                    return true;
            }
            else if (bunrui == "ElCablePipe")
            {
                // 構内線路立上げ管では無条件にルートを返す。
                return true;
            }
            else if (bunrui == "ElPipe.ElThin"
                || bunrui == "ElPipe.ElThick"
                || bunrui == "ElPipe.ElThick2"
                || bunrui == "ElPipe.ElPipe1"
                || bunrui == "ElPipe.ElPipe2"
                || bunrui == "ElPipe.ElPipe3"
                || bunrui == "ElPipe.ElPipe4"
                || bunrui == "ElPipe.ElPipe5"
                || bunrui == "ElPipe.ElPipe6"
                || bunrui == "ElPipe.ElPipe7"
                || bunrui == "ElPipe.ElPipe8"
                || bunrui == "ElPipe.ElPipe9"
                || bunrui == "ElPipe.ElPipe10"
                || bunrui == "ElPipe.ElPipe11"
                || bunrui == "ElPipe.ElPipe12"
                || bunrui == "ElPipe.ElPipe13"
                || bunrui == "ElPipe.ElPipe14"
                ||bunrui == "ElPipe.ElFlexible")
            {
                // 部材名が電線管の場合
                if (itemCategory == "電線管" || itemCategory == "电线管" || itemCategory == "Conduit pipe")
                    return true;
            }
            else if (bunrui == "ElWire")
            {
                // 電線では無条件にルートを返す。
                return true;
            }
            else if (bunrui == "VirtualMainLine")
            {
                // 仮想幹線では無条件にルートを返す。
                return true;
            }
            else if (bunrui == "VirtualWire")
            {
                // 仮想線では無条件にルートを返す。
                return true;
            }

            // This is reached for a route kind whose category did not match, and for any other
            // key, such as plain "ElPipe", "ElBox", "ElBusductJoint" or null.
            return false;
        }

        /// <summary>
        /// 集計グループのソート番号返却。
        /// </summary>
        /// <returns>番号</returns>
        public int GetAssortSortIndex()
        {
            // Stays empty when the group key is in no trade list, such as a null group key or a key
            // matched by none of the checks; the method then returns 0,
            // so any new trade needs a branch here as well as a key list.
            List<string> kindList = new List<string>();
            // This counts list positions and becomes the returned sort number when the group key
            // is found at that position.
            int ret = 0;

            // 種類取得。
            if (!IsPipe && !IsDuct)
            {
                // The branches are tested in order and the first trade that matches supplies the
                // list. The sort number is therefore a position within that trade's list only, and
                // numbers from different trades can be equal.
                if (IsElectric)
                {
                    kindList = GetElectricKeyList();
                }
                else if (IsMachine)
                {
                    kindList = GetMachineKeyList();
                }
                else if (IsSteel)
                {
                    kindList = GetSteelKeyList();
                }
                else if (IsSleeve)
                {
                    kindList = GetSleeveKeyList();
                }
                else if (IsArchitecture)
                {
                    kindList = GetArchitectureKeyList();
                }
                else if (IsLightGaugeSteel)
                {
                    kindList = GetLightGaugeSteelKeyList();
                }
            }
            else
            {
                // Pipe and duct keys share one sequence, with the 23 pipe keys first and the duct
                // keys after them. "Valve" gives 3 and "Duct" gives 23. AddRange is only possible
                // here because GetPipeKeyList returns a list that no other caller holds.
                kindList = GetPipeKeyList();
                kindList.AddRange(GetDuctKeyList());
            }

            // インデックス取得。
            foreach (string bunrui in kindList)
            {
                // The group key is looked up again on every pass and compared with ordinal ==. The
                // loop stops at the first equal entry.
                if (bunrui == GetData("GroupKey"))
                {
                    GC.KeepAlive(this);
                    return ret;
                }

                // With "Joint" as the group key, the loop passes "Pipe" and "FlexiblePipe", so ret
                // goes 0, 1, 2 and 2 is returned.
                ret++;
            }

            // This is reached only when no entry equals the group key. The result is then the list
            // length, or 0 for the empty list.
            return ret;
        }

        /// <summary>
        /// 設備系キーリスト取得
        /// </summary>
        /// <returns>リスト</returns>
        public static List<string> GetPipeKeyList()
        {
            // Each call returns a new list, so callers may add to it without changing later
            // results. The order of the Add calls sets the sort numbers from GetAssortSortIndex,
            // so inserting a key in the middle shifts every number after it.
            List<string> ret = new List<string>();

            // 給排水設備キーリスト。
            ret.Add("Pipe");
            ret.Add("FlexiblePipe");
            ret.Add("Joint");
            ret.Add("Valve");
            ret.Add("SpecialJoint");
            ret.Add("PipeModule");
            ret.Add("Gauge");
            ret.Add("MetalFitting");
            ret.Add("WaterMeter");
            ret.Add("GasMeter2");
            ret.Add("MeetingJoint");
            ret.Add("GullySump");
            ret.Add("Sprinkler");
            ret.Add("Packing");
            ret.Add("Weld");
            ret.Add("Separator");
            ret.Add("Cell");
            ret.Add("RefrigerantUnit");

            // ChangePipeID用キー。
            ret.Add("PipeOption"); 
            ret.Add("JointOption");
            ret.Add("ValveOption");

            // パイプ加工用キー。
            ret.Add("Burring");
            ret.Add("PipeBend");

            return ret;
        }

        /// <summary>
        /// ダクト系キーリスト取得
        /// </summary>
        /// <returns>リスト</returns>
        public static List<string> GetDuctKeyList()
        {
            // In GetAssortSortIndex these keys are numbered after the pipe list, so "CircleDuct"
            // gives 24. Adding a pipe key also shifts every duct number.
            List<string> ret = new List<string>();

            // ダクトキーリスト。
            ret.Add("Duct");
            ret.Add("CircleDuct");
            ret.Add("SpiralDuct");
            ret.Add("FlexibleDuct");
            ret.Add("PipeDuct");
            ret.Add("Chamber");
            ret.Add("SilentElbow");
            ret.Add("Silencer");
            ret.Add("Damper");
            ret.Add("VAV");
            ret.Add("CAV");
            ret.Add("Canvas");
            ret.Add("t16");
            ret.Add("Gasket");
            ret.Add("EdgeFlange");
            ret.Add("EdgeWovenWire");
            ret.Add("AirVolumeMeasurementPort");
            ret.Add("SpiralDuctJoint");
            ret.Add("CircleDuctJoint");
            ret.Add("PipeDuctJoint");
            ret.Add("PipeDuctDamper");
            ret.Add("Diffuser");
            // The dotted subtypes are separate exact entries, so each "Diffuser." form must be
            // listed on its own to count as duct. The IsDuct check does no prefix matching.
            ret.Add("Diffuser.Anemo");
            ret.Add("Diffuser.Pan");
            ret.Add("Diffuser.Register");
            ret.Add("Diffuser.Linear");
            ret.Add("Diffuser.Nozzle");
            ret.Add("Diffuser.Panker");
            ret.Add("Diffuser.Bendcap");
            ret.Add("Diffuser.WeatherCover");
            ret.Add("Neck");
            ret.Add("Diffuser.Box");
            ret.Add("Smoke");
            ret.Add("Smoke.Box");
            ret.Add("Gallery");
            ret.Add("Gallery.Chamber");
            ret.Add("Hood");
            ret.Add("CardboardDuct");
            ret.Add("CardboardDuctJoint");

            return ret;
        }

        /// <summary>
        /// 電気系キーリスト取得
        /// </summary>
        /// <returns>リスト</returns>
        public static List<string> GetElectricKeyList()
        {
            // Plain "ElPipe" and each dotted "ElPipe." subtype are listed on their own because
            // matching is exact. The subtypes are the keys that IsRouteElectricKey checks against
            // the conduit category.
            List<string> ret = new List<string>();

            // 電気キーリスト。
            ret.Add("ElRack");
            ret.Add("ElDuct");
            ret.Add("ElLaceway");
            ret.Add("ElBusduct");
            ret.Add("ElCablePipe");
            ret.Add("ElPipe");
            ret.Add("ElPipe.ElThin");
            ret.Add("ElPipe.ElThick");
            ret.Add("ElPipe.ElThick2");
            ret.Add("ElPipe.ElPipe1");
            ret.Add("ElPipe.ElPipe2");
            ret.Add("ElPipe.ElPipe3");
            ret.Add("ElPipe.ElPipe4");
            ret.Add("ElPipe.ElPipe5");
            ret.Add("ElPipe.ElPipe6");
            ret.Add("ElPipe.ElPipe7");
            ret.Add("ElPipe.ElPipe8");
            ret.Add("ElPipe.ElPipe9");
            ret.Add("ElPipe.ElPipe10");
            ret.Add("ElPipe.ElPipe11");
            ret.Add("ElPipe.ElPipe12");
            ret.Add("ElPipe.ElPipe13");
            ret.Add("ElPipe.ElPipe14");
            ret.Add("ElPipe.ElFlexible");
            ret.Add("ElBox");
            ret.Add("ElWire");
            ret.Add("VirtualMainLine");
            ret.Add("VirtualWire");
            ret.Add("ElBusductJoint");

            return ret;
        }

        /// <summary>
        /// 機械設備キーリスト取得
        /// </summary>
        /// <returns>リスト</returns>
        public static List<string> GetMachineKeyList()
        {
            // Equipment and fixture keys from several trades are gathered here. Because the
            // machine branch in GetAssortSortIndex comes after the electric one, these keys are
            // numbered by their position in this list alone.
            List<string> ret = new List<string>();

            // 機械設備キー。
            ret.Add("Generator");
            ret.Add("CoolingTower");
            ret.Add("Fan");
            ret.Add("Pump");
            ret.Add("Mount");
            ret.Add("AHU");
            ret.Add("FCU");
            ret.Add("PAC");
            ret.Add("Tank");
            ret.Add("Sanitary");
            ret.Add("CollectingPipe");

            ret.Add("WaterParts");
            ret.Add("HotWaterHeater");
            ret.Add("DrainParts");
            ret.Add("GasParts");
            ret.Add("GasMeter");
            ret.Add("FireParts");
            ret.Add("Filtration");
            ret.Add("Header");

            // 電気設備キー。
            ret.Add("Luminaire");
            ret.Add("Outlet");
            ret.Add("Switch");
            ret.Add("ElectricalAppliances");
            // These three entries are the keys that IsElBoardKey tests, so they keep the machine
            // classification.
            ret.Add("Switchboard");
            ret.Add("Transformer");
            ret.Add("ElectricGenerator");
            ret.Add("MachineFoundation");
            ret.Add("Support");
            ret.Add("HangerBolt");
            ret.Add("MeterUnit");
            ret.Add("FireAlarmSystem");
            ret.Add("Speaker");
            ret.Add("EndOfUse");

            // その他。
            ret.Add("RefrigerantPipeRack");
            ret.Add("PipeCover");
            ret.Add("PipeTrap");
            ret.Add("DiffuserCircle");
            ret.Add("DiffuserSquare");
            ret.Add("MaintenanceSpace");
            ret.Add("Etc");

            return ret;
        }

        /// <summary>
        /// 鉄骨・意匠キーリスト取得
        /// </summary>
        /// <returns>リスト</returns>
        public static List<string> GetSteelKeyList()
        {
            // Plain "Steel" and each dotted shape key are separate exact entries. "Hole" and
            // "Plate" also count as steel here.
            List<string> ret = new List<string>();

            // 鉄骨・意匠キー。
            ret.Add("Steel");
            ret.Add("Steel.LType");
            ret.Add("Steel.CType");
            ret.Add("Steel.HType");
            ret.Add("Steel.TType");
            ret.Add("Steel.IType");
            ret.Add("Steel.OType");
            ret.Add("Steel.CubeType");
            ret.Add("Steel.CylinderType");
            ret.Add("Steel.FlatType");
            ret.Add("Steel.LipType");
            ret.Add("Steel.DactorType");
            ret.Add("Hole");
            ret.Add("Plate");

            return ret;
        }

        /// <summary>
        /// スリーブキーリスト取得
        /// </summary>
        /// <returns>リスト</returns>
        public static List<string> GetSleeveKeyList()
        {
            // With three entries, the sleeve sort numbers run from 0 to 2.
            List<string> ret = new List<string>();

            // スリーブキー。
            ret.Add("Sleeve");
            ret.Add("SleeveBox");
            ret.Add("Insert");
            
            return ret;
        }

        /// <summary>
        /// 建築キーリスト取得
        /// </summary>
        /// <returns>リスト</returns>
        public static List<string> GetArchitectureKeyList()
        {
            // Only these two keys make IsArchitecture true, giving sort numbers 0 and 1.
            List<string> ret = new List<string>();

            // 建築キー。
            ret.Add("Accessdoor");
            ret.Add("FireCompartmentParts");

            return ret;
        }

        /// <summary>
        /// 軽量鉄骨キーリスト取得
        /// </summary>
        /// <returns>リスト</returns>
        public static List<string> GetLightGaugeSteelKeyList()
        {
            // Ceiling keys come first, numbered 0 to 3, and wall keys follow, numbered 4 to 8,
            // because the list is in this order.
            List<string> ret = new List<string>();

            // スタッドボルトキー。
            ret.Add("LightGaugeSteel_Ceiling");
            ret.Add("LightGaugeSteel_Ceiling.SBarType");
            ret.Add("LightGaugeSteel_Ceiling.WBarType");
            ret.Add("LightGaugeSteel_Ceiling.CChannelType");

            // Cチャンネルキー。
            ret.Add("LightGaugeSteel_Wall");
            ret.Add("LightGaugeSteel_Wall.RunnerType");
            ret.Add("LightGaugeSteel_Wall.StudType");
            ret.Add("LightGaugeSteel_Wall.SStudType");
            ret.Add("LightGaugeSteel_Wall.AntiVibrarionType");
            return ret;
        }

        /// <summary>
        /// 項目データをコピーします。
        /// </summary>
        /// <param name="source">ソース</param>
        public void Copy(AggregateData source)
        {
            // 現在のディクショナリをクリアする。
            Data.Clear();

            // The clear happens before this check, so copying from null leaves this instance empty
            // rather than unchanged.
            if (source == null) return;
            // The dictionary has already been cleared, so an empty source also ends with an empty
            // copy.
            if (source.Data.Count == 0) return;

            // 項目データをディクショナリに追加していく。
            foreach (string key in source.Data.Keys)
            {
                // Entries are set through the indexer, so assigning a key twice cannot throw. Only
                // the string references are copied, and since strings are immutable the two
                // instances stay independent afterwards.
                Data[key] = source.Data[key];
            }
        } 
        #endregion
    }

    /// <summary>
    /// 集計項目データを保持するクラスです。
    /// 給排水設備用集計項目が指定してあります。
    /// </summary>
    public class AggregateDataPipeDuct : AggregateData
    {
        #region プロパティー

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public AggregateDataPipeDuct()
            : base()
        {
            // 分類キーを設定しておく。
            SetData("BunruiKey", "PipeOrDuct");
        }

        /// <summary>
        /// グループキー
        /// </summary>
        public new string GroupKey { set { SetData("GroupKey", value); } }

        /// <summary>
        /// 集計グループ名
        /// </summary>
        public new string AssortGroup { set { SetData("AssortGroup", value); } }

        /// <summary>
        /// レイヤー名
        /// </summary>
        public new string Layer { set { SetData("Layer", value); } }

        /// <summary>
        /// レイヤー分類名称(RS, EX, EXなど)
        /// </summary>
        public new string LayerCategory { set { SetData("LayerCategory", value); } }

        /// <summary>
        /// レイヤーグループ名(様式で使用)
        /// </summary>
        public new string LayerGroups { set { SetData("LayerGroups", value); } }

        /// <summary>
        /// フロア名
        /// </summary>
        public new string Floor { set { SetData("Floor", value); } }

        /// <summary>
        /// 経路系統
        /// </summary>
        public new string SystemPurpose { set { SetData("SystemPurpose", value); } }

        /// <summary>
        /// 経路用途
        /// </summary>
        public new string Purpose { set { SetData("Purpose", value); } }

        /// <summary>
        /// 経路用途キー
        /// </summary>
        public new string PurposeKey { set { SetData("PurposeKey", value); } }

        /// <summary>
        /// 経路用途並び順
        /// </summary>
        public new int PurposeOrder { set { base.PurposeOrder = value; } }

        /// <summary>
        /// 品目
        /// </summary>
        public new string Item { set { SetData("Item", value); } }

        /// <summary>
        /// 型番
        /// </summary>
        public new string ModelNumber { set { SetData("ModelNumber", value); } }

        /// <summary>
        /// サイズ
        /// </summary>
        public new string DuctSize { set { SetData("DuctSize", value); } }

        /// <summary>
        /// 工法
        /// </summary>
        public new string Construction { set { SetData("Construction", value); } }

        /// <summary>
        /// 管材
        /// </summary>
        public new string PipeMaterial { set { SetData("PipeMaterial", value); } }

        /// <summary>
        /// サイズ
        /// </summary>
        public new string Size { set { SetData("Size", value); } }

        /// <summary>
        /// 板厚記号
        /// </summary>
        public new double Thickness { set { string val = value.ToString(); SetData("Thickness", val); GC.KeepAlive(this); } }

        /// <summary>
        /// 数量（拾い数量）
        /// </summary>
        public new double Value { get { return base.Value; } set { base.Value = value; } }

        /// <summary>
        /// 拾い単位
        /// </summary>
        public new string Unit { set { SetData("Unit", value); } }

        /// <summary>
        /// 系統送り先
        /// </summary>
        public new string Destination { set { SetData("Destination", value); } }

        /// <summary>
        /// レベルフルIDとカテゴリIDを繋げた文字列
        /// </summary>
        public new string FullID { set { SetData("FullID", value); } }

        /// <summary>
        /// 単価比較用重量
        /// </summary>
        public new string UnitWeight { set { SetData("UnitWeight", value); } }

        /// <summary>
        /// 断熱
        /// </summary>
        public new string Insulation { set { SetData("Insulation", value); } }

        /// <summary>
        /// 備考
        /// </summary>
        public new string Note { set { SetData("Note", value); } }

        #endregion
    }
}
