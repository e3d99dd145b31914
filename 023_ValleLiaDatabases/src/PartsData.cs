/*
 * Holds one part attribute (key, access type, value, unit and STEM link data) and converts it to
 * the forms used elsewhere: a key-less PartsDataBase copy for serialization, a display key with
 * its unit in brackets, and text codes for the PartsDataTypes values. Two parallel 46-entry key
 * tables give a large and a small symbol for each table position. PartsDataComparer orders
 * attributes by the rank that a PropertyPartsOrder gives their keys.
 */
using System;
using System.Collections.Generic;
using ValleLia.Tools;
using ValleLia.Math;
namespace ValleLia.Databases {
    /// <summary>
    /// 部品属性の基本情報
    /// </summary>
    [Serializable]
    public class PartsDataBase {
        /// <summary>
        /// 属性タイプ
        /// </summary>
        public PartsDataTypes Type;
        /// <summary>
        /// 属性値
        /// </summary>
        public string Value;
        /// <summary>
        /// 属性単位
        /// </summary>
        public string Unit;
        /// <summary>
        /// STEM資材情報コード
        /// </summary>
        public string StemInfoCode;
        /// <summary>
        /// STEM資材情報連携属性か
        /// </summary>
        public bool IsStemLinkProperties;
    }

    /// <summary>
    /// 部品属性
    /// </summary>
    public class PartsData {
        /// <summary>
        /// 属性キー
        /// </summary>
        public string Key;
        /// <summary>
        /// 属性タイプ
        /// </summary>
        public PartsDataTypes Type;
        /// <summary>
        /// 属性値
        /// </summary>
        public string Value;
        /// <summary>
        /// 属性単位
        /// </summary>
        public string Unit;
        /// <summary>
        /// STEM資材情報コード
        /// </summary>
        public string StemInfoCode;
        /// <summary>
        /// STEM資材情報連携属性か
        /// </summary>
        public bool IsStemLinkProperties;

        /// <summary>
        /// シリアライズする基本情報を取得する
        /// </summary>
        internal PartsDataBase Base {
            // Builds a new PartsDataBase on every read and copies every field except Key into it,
            // so changing the returned object leaves this attribute unchanged.
            get {
                PartsDataBase ret = new PartsDataBase();
                ret.Type=Type;
                ret.Value = Value;
                ret.Unit = Unit;
                ret.StemInfoCode = StemInfoCode;
                ret.IsStemLinkProperties = IsStemLinkProperties;
                return ret;
            }
            // Copies the five shared fields from the given base and keeps the current Key as it
            // is; a null value throws NullReferenceException at the first field read.
            set {
                Type = value.Type;
                Value = value.Value;
                Unit = value.Unit;
                StemInfoCode= value.StemInfoCode;
                IsStemLinkProperties =value.IsStemLinkProperties ;
            }
        }

        /// <summary>
        /// キーと単位を取得する
        /// </summary>
        internal string KeyUnit {
            // Appends the unit in square brackets only when it is non-empty: Key "L" with Unit
            // "mm" gives "L[mm]", while a null or empty Unit gives just "L".
            get {
                string keyUnit = this.Key;
                if (!string.IsNullOrEmpty(this.Unit)) {
                    keyUnit += "[" + this.Unit + "]";
                }
                GC.KeepAlive(this);
                return (keyUnit);
            }
        }

        /// <summary>
        /// タイプから文字列への変換
        /// </summary>
        /// <returns></returns>
        public static string ToTypeStr(PartsDataTypes type) {
            // Any value outside the five named cases keeps the initial "None". ToTypeEnum maps
            // each string returned here back to the same enum value, so the two methods
            // round-trip.
            string ret = "None";
            switch (type) {
                case PartsDataTypes.None:
                    ret = "None";
                    break;
                case PartsDataTypes.SystemOnly:
                    ret = "System";
                    break;
                case PartsDataTypes.ReadOnly:
                    ret = "R";
                    break;
                case PartsDataTypes.ReadWrite:
                    ret = "R/W";
                    break;
                case PartsDataTypes.ImportOnly:
                    ret = "Import";
                    break;
            }
            return ret;
        }

        /// <summary>
        /// 文字列からタイプへの変換
        /// </summary>
        /// <returns></returns>
        public static PartsDataTypes ToTypeEnum(string typeStr) {
            PartsDataTypes type = PartsDataTypes.None;
            if (typeStr == "R") {
                type = PartsDataTypes.ReadOnly;
            }
            else if (typeStr == "R/W") {
                type = PartsDataTypes.ReadWrite;
            }
            else if (typeStr == "Import") {
                type = PartsDataTypes.ImportOnly;
            }
            else if (typeStr == "System") {
                type = PartsDataTypes.SystemOnly;
            }
            else if (typeStr == "") {
                // An empty string is read as SystemOnly, the same as "System". Any other unmatched
                // text, including "None" and null, falls through to None.
                type = PartsDataTypes.SystemOnly;
            }
            return type;
        }

        /// <summary>
        /// 表で使用するパーツ属性キーの配列（大き目記号）
        /// </summary>
        public static string[] ParametricKeysLarge {
            // Returns a fresh array on each read, so a caller can change it without affecting
            // others. Entries 0 to 19 are the circled numbers 1 to 20, and entries 20 to 45 are
            // the full-width letters A to Z.
            get {
                return new string[46] {
                "①", "②", "③", "④", "⑤",
                "⑥", "⑦", "⑧", "⑨", "⑩",
                "⑪", "⑫", "⑬", "⑭", "⑮",
                "⑯", "⑰", "⑱", "⑲", "⑳",
                "Ａ", "Ｂ", "Ｃ", "Ｄ", "Ｅ",
                "Ｆ", "Ｇ", "Ｈ", "Ｉ", "Ｊ",
                "Ｋ", "Ｌ", "Ｍ", "Ｎ", "Ｏ",
                "Ｐ", "Ｑ", "Ｒ", "Ｓ", "Ｔ",
                "Ｕ", "Ｖ", "Ｗ", "Ｘ", "Ｙ",
                "Ｚ"};
            }
        }

        /// <summary>
        /// 表で使用するパーツ属性キーの配列（小さい記号）
        /// </summary>
        public static string[] ParametricKeysSmall {
            // Uses the same positions as ParametricKeysLarge, with plain digits and ASCII letters,
            // so index i gives the small form of the same key in both tables; it also returns a
            // new array per read.
            get {
                return new string[46] {
                    "1", "2", "3", "4", "5",
                    "6", "7", "8", "9", "10",
                    "11", "12", "13", "14", "15",
                    "16", "17", "18", "19", "20",
                    "A", "B", "C", "D", "E",
                    "F", "G", "H", "I", "J",
                    "K", "L", "M", "N", "O",
                    "P", "Q", "R", "S", "T",
                    "U", "V", "W", "X", "Y",
                    "Z"};
            }
        }
    }

    /// <summary>
    /// Sorts PartsData in ascending order of the integer rank that the given PropertyPartsOrder
    /// returns for each Key.
    /// </summary>
    internal class PartsDataComparer : IComparer<PartsData> {
        PropertyPartsOrder order;
        public PartsDataComparer(PropertyPartsOrder order) {
            this.order = order;
        }
        public virtual int Compare(PartsData x, PartsData y) {
            // Nulls sort before any attribute and two nulls compare as equal, so a list that
            // contains nulls can still be sorted.
            if (x == null) {
                if (y == null) {
                    return 0;
                }
                return -1;
            }
            if (y == null) {
                return 1;
            }
            // Only the ranks of the two keys are compared, so two attributes whose keys get the
            // same rank are equal here, and an unstable sort may swap them.
            int xOrder = order[x.Key];
            int ret = xOrder.CompareTo(order[y.Key]);
            GC.KeepAlive(this);
            return ret;
        }
    }
}
