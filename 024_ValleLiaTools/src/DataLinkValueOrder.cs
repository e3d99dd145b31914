/*
 * Keeps an ordered list of attribute property IDs together with a map from each ID to how its
 * values are ordered, used when DataLink data is brought in. Add and Remove change both
 * collections, while the indexer setter touches only the map, so the map can hold IDs that the
 * list lacks. The Read and Write pairs store both collections as counted, indexed entries under a
 * caller-given key prefix. Convert rewrites property IDs loaded from older settings according to a
 * version number. Copy and Clone build new collections, so a clone can be edited without touching
 * the source.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace ValleLia.Tools
{
    /// <summary>
    /// DataLink取り込み時の属性評価順序
    /// </summary>
    [Serializable]
    public class DataLinkValueOrder
    {
        /// <summary>
        /// DataLink取り込み時の属性評価順序パターン
        /// </summary>
        public enum Type
        {
            /// <summary>
            /// Ascending is value 0 and is the fallback preset before each stored order value is
            /// read.
            /// </summary>
            Ascending,         // 昇順
            Desending,         // 降順
            SettingDefined,    // 設定ファイル定義
            // 呼び出し側が使う項目
            Asending = 3,
            /// <summary>
            /// The explicit values 3 to 6 continue the numbering after SettingDefined (2), so no
            /// two members share a value.
            /// </summary>
            Decimal = 4,
            Same = 5,
            SettingOrder = 6,
        }

        // カスタムプロパティの属性名接頭辞
        const string CustomPropertyPrefix = "Custom.CustomProperty_";
        // IfcInformationの属性名接頭辞
        const string IfcInformationPrefix = "IfcInformation.";
        // 変更前属性名
        const string RouteDepth = "Route.Depth";
        // 変更後属性名
        const string FloorHeight = "FloorAndHeight.FloorHeight";

        // 属性値の順序リスト
        List<string> priorityList;

        // 属性値の順序 KEY:属性プロパティ VALUE:順序
        Dictionary<string, Type> orderDict;

        /// <summary>
        /// 属性値順序 コンストラクタ
        /// </summary>
        public DataLinkValueOrder()
        {
            priorityList = new List<string>();
            orderDict = new Dictionary<string, Type>();
        }

        /// <summary>
        /// 属性値順序の数
        /// </summary>
        public int Count
        {
            get
            {
                // Counts only the priority list; map entries added through the indexer setter are
                // not included.
                int count = priorityList.Count;
                GC.KeepAlive(this);
                return count;
            }
        }

        /// <summary>
        /// 属性値の優先リスト
        /// </summary>
        public IReadOnlyList<string> PriorityList { get { return priorityList; } }

        /// <summary>
        /// 属性順序定義
        /// 
        /// Get： 属性の評価順序を返す
        /// Set： 属性の評価順序を設定する (優先リストには追加しない)
        /// </summary>
        public Type this[string propertyID]
        {
            get
            {
                // This is a Dictionary lookup, so an ID with no order set throws
                // KeyNotFoundException instead of returning a default.
                Type ret = orderDict[propertyID];
                GC.KeepAlive(this);
                return ret;
            }

            set
            {
                orderDict[propertyID] = value;
                GC.KeepAlive(this);
            }
        }

        /// <summary>
        /// 属性値優先リストからの順序の全削除
        /// </summary>
        public void Clear()
        {
            priorityList.Clear();
            orderDict.Clear();
            GC.KeepAlive(this);
        }

        /// <summary>
        /// 属性値の順序を優先テーブルに登録
        /// 順序が登録されている場合は最後に移動する
        /// </summary>
        public void Add(string propertyID, Type orderType)
        {
            // Removing first moves an existing ID to the end instead of listing it twice; for list
            // [A, B], adding A gives [B, A] with A's order replaced.
            Remove(propertyID);
            priorityList.Add(propertyID);
            orderDict[propertyID] = orderType;
            GC.KeepAlive(this);
        }

        /// <summary>
        /// 属性値優先リストから属性値順序を削除する
        /// </summary>
        public void Remove(string propertyID)
        {
            // The list entry is dropped only when the map has the ID, and List.Remove takes out
            // only its first occurrence.
            if (orderDict.ContainsKey(propertyID))
            {
                priorityList.Remove(propertyID);
                orderDict.Remove(propertyID);
            }
            GC.KeepAlive(this);
        }

        /// <summary>
        /// データコピー
        /// </summary>
        public void Copy(DataLinkValueOrder source)
        {
            // New collections are built from the source's, so a later Add or Remove on either
            // object does not affect the other; strings and enum values need no deeper copy.
            priorityList = new List<string>(source.priorityList);
            orderDict = new Dictionary<string, Type>(source.orderDict);
        }

        /// <summary>
        /// データクローン
        /// </summary>
        public DataLinkValueOrder Clone()
        {
            DataLinkValueOrder newData = new DataLinkValueOrder();
            newData.Copy(this);
            return newData;
        }

        /// <summary>
        /// 設定ファイル読み込み
        /// </summary>
        public void Read(SettingsProvider settings, string key)
        {
            int i, j;
            int priorityCount = 0, orderCount = 0;
            string xKey = null;
            string propertyID = null;

            // The list is emptied before loading; a count of zero or below leaves it empty, and
            // every index below the count adds an entry, each preset to "".
            priorityList.Clear();
            settings.GetValue($"{key}PriorityList.Count", ref priorityCount);
            if (0 < priorityCount)
            {
                for (i = 0; i < priorityCount; i++)
                {
                    xKey = "";
                    settings.GetValue($"{key}PriorityList.{i}", ref xKey);
                    priorityList.Add(xKey);
                }
            }

            // Map entries are stored as parallel Key.j and Value.j entries; assigning through the
            // indexer means a repeated key keeps the last value read.
            orderDict.Clear();
            settings.GetValue($"{key}orderDict.Count", ref orderCount);
            if (0 < orderCount)
            {
                for (j = 0; j < orderCount; j++)
                {
                    propertyID = "";
                    settings.GetValue($"{key}orderDict.Key.{j}", ref propertyID);
                    string addPropertyID = propertyID;
                    Type addOrderDict = Type.Ascending;
                    settings.GetValue($"{key}orderDict.Value.{j}", ref addOrderDict);
                    orderDict[addPropertyID] = addOrderDict;
                }
            }

            GC.KeepAlive(this);
        }

        /// <summary>
        /// 設定ファイル読み込み
        /// </summary>
        public void Read(string key, DictionaryReader reader)
        {
            int i, j;
            int priorityCount = 0, orderCount = 0;
            string xKey = null;
            string propertyID = null;

            priorityList.Clear();
            reader.ReadInt32($"{key}PriorityList.Count", ref priorityCount);
            if (0 < priorityCount)
            {
                for (i = 0; i < priorityCount; i++)
                {
                    xKey = "";
                    // Unlike the SettingsProvider version, an index whose string the reader
                    // reports as not read is skipped, so the list can come out shorter than the
                    // stored count.
                    if (reader.ReadString($"{key}PriorityList.{i}", ref xKey))
                    {
                        priorityList.Add(xKey);
                    }
                }
            }

            orderDict.Clear();
            reader.ReadInt32($"{key}orderDict.Count", ref orderCount);
            if (0 < orderCount)
            {
                for (j = 0; j < orderCount; j++)
                {
                    propertyID = "";
                    // A map entry is added only when both its key and its value are read;
                    // otherwise that index is skipped.
                    if (reader.ReadString($"{key}orderDict.Key.{j}", ref propertyID))
                    {
                        Type addOrderDict = Type.Ascending;
                        if (reader.ReadEnum<Type>($"{key}orderDict.Value.{j}", ref addOrderDict))
                        {
                            orderDict[propertyID] = addOrderDict;
                        }
                    }
                }
            }

            GC.KeepAlive(this);
        }

        /// <summary>
        /// 設定ファイル書き込み（Read(SettingsProvider, string) と同じキー）
        /// </summary>
        public void Write(SettingsProvider settings, string key)
        {
            // Written under the names Read uses: with key "V." and list [A, B], this writes
            // V.PriorityList.Count = 2, V.PriorityList.0 = A and V.PriorityList.1 = B.
            settings.SetValue($"{key}PriorityList.Count", priorityList.Count);
            for (int i = 0; i < priorityList.Count; i++)
            {
                settings.SetValue($"{key}PriorityList.{i}", priorityList[i]);
            }
            settings.SetValue($"{key}orderDict.Count", orderDict.Count);
            int j = 0;
            // j numbers the map entries in enumeration order, pairing Key.j with Value.j; Read
            // only needs each pair kept together, not a set order.
            foreach (KeyValuePair<string, Type> pair in orderDict)
            {
                settings.SetValue($"{key}orderDict.Key.{j}", pair.Key);
                settings.SetValue($"{key}orderDict.Value.{j}", pair.Value);
                j++;
            }
        }

        /// <summary>
        /// 書き込み（Read(string, DictionaryReader) と同じキー）
        /// </summary>
        public void Write(string key, DictionaryWriter writer)
        {
            writer.WriteInt32($"{key}PriorityList.Count", priorityList.Count);
            for (int i = 0; i < priorityList.Count; i++)
            {
                writer.WriteString($"{key}PriorityList.{i}", priorityList[i]);
            }
            // Same layout as the SettingsProvider writer, matching the names Read(string,
            // DictionaryReader) looks up.
            writer.WriteInt32($"{key}orderDict.Count", orderDict.Count);
            int j = 0;
            foreach (KeyValuePair<string, Type> pair in orderDict)
            {
                writer.WriteString($"{key}orderDict.Key.{j}", pair.Key);
                writer.WriteEnum<Type>($"{key}orderDict.Value.{j}", pair.Value);
                j++;
            }
        }

        /// <summary>
        /// データ変換
        /// </summary>
        public void Convert(float version)
        {
            // Checks run from oldest to newest, so data older than 5.0 gets both conversions in
            // that order; for version 6.0 only the second runs, and 7.0 or above changes nothing.
            if (version < 5.0f)
            {
                ConvertPropertyIDsTo2024();
            }

            if (version < 7.0f)
            {
                ConvertPropertyIDsTo2026();
            }
        }

        /// <summary>
        /// DataLink属性名変換 (Route.Depth → FloorAndHeight.FloorHeight)
        /// </summary>
        public void ConvertPropertyIDsTo2024()
        {
            int i;

            // Route.Depth->FloorAndHeight.FloorHeightの変換
            for (i = 0; i < priorityList.Count; i++)
            {
                // 名称変更がされたのでFloorHeightに置き換える
                if (priorityList[i] == RouteDepth)
                {
                    // Every matching list entry is renamed, not only the first.
                    priorityList[i] = FloorHeight;
                }
            }

            // 変更前属性名
            if (orderDict.ContainsKey(RouteDepth))
            {
                // The map key is moved only when FloorHeight is not already a key; otherwise the
                // Route.Depth entry stays as it is, since Dictionary.Add would throw on a
                // duplicate.
                if (!orderDict.ContainsKey(FloorHeight))
                {
                    // 存在しないなら
                    string newKey = FloorHeight;
                    orderDict.Add(newKey, orderDict[RouteDepth]);
                    // 変更前属性名を削除
                    orderDict.Remove(RouteDepth);
                }
            }

            GC.KeepAlive(this);
        }

        /// <summary>
        /// カスタムプロパティ名に未分類カテゴリ名を付け、IfcInformation属性名を変換する
        /// </summary>
        public void ConvertPropertyIDsTo2026()
        {
            int i, priorityIndex;
            int length = CustomPropertyPrefix.Length;
            string keyName;

            // 未分類カテゴリ名
            keyName = CustomPropertyPrefix + "UnCategorizedKey" + "__";

            priorityIndex = 0;
            if (0 < priorityList.Count)
            {
                for (priorityIndex = 0; priorityIndex < priorityList.Count; priorityIndex++ )
                {
                    // "Custom.CustomProperty_XXX" -> "Custom.CustomProperty_UnCategorizedKey__XXX"
                    if (priorityList[priorityIndex].StartsWith(CustomPropertyPrefix))
                    {
                        // For entry "Custom.CustomProperty_Width", length is 5 and the entry
                        // becomes "Custom.CustomProperty_UnCategorizedKey__Width"; everything
                        // after the prefix is kept.
                        length = priorityList[priorityIndex].Length - CustomPropertyPrefix.Length;
                        priorityList[priorityIndex] = keyName + priorityList[priorityIndex].Substring(CustomPropertyPrefix.Length, length);
                    }

                    // "IfcInformation.XXX" の変換
                    if (priorityList[priorityIndex].StartsWith(IfcInformationPrefix))
                    {
                        // This check runs on the possibly rewritten entry; a rewritten custom
                        // entry still starts with the custom prefix, so only entries that began
                        // with "IfcInformation." reach this call.
                        priorityList[priorityIndex] = DataLinkAttrItem.ConvertPropertyForIfcInformation(priorityList[priorityIndex]);
                    }

                }
            }

            // 矛盾が出るのでdictionaryは先に登録数を登録してから変更する
            List<Tuple<string, Type>> converList = new List<Tuple<string, Type>>();
            // Keys are copied to a list and matches are gathered before any change, because
            // changing a Dictionary while enumerating it throws InvalidOperationException.
            List<string> classIDs = orderDict.Keys.ToList();
            foreach (string classID in classIDs)
            {
                if(classID.StartsWith(CustomPropertyPrefix) || classID.StartsWith(IfcInformationPrefix))
                {
                    converList.Add(new Tuple<string, Type>(classID, orderDict[classID]));
                }
            }

            for (i = 0; i < converList.Count; i++)
            {
                // The old key is removed before the new one is added, so a null or empty converted
                // name leaves the entry removed; Add throws if the new name is already a key.
                orderDict.Remove(converList[i].Item1);
                string newKey = null;
                if (converList[i].Item1.StartsWith(CustomPropertyPrefix))
                {
                    length = converList[i].Item1.Length - CustomPropertyPrefix.Length;
                    newKey = keyName + converList[i].Item1.Substring(CustomPropertyPrefix.Length, length);

                }
                else if (converList[i].Item1.StartsWith(IfcInformationPrefix))
                {
                    newKey = DataLinkAttrItem.ConvertPropertyForIfcInformation(converList[i].Item1);

                }
                if (!string.IsNullOrEmpty(newKey))
                {
                    orderDict.Add(newKey, converList[i].Item2);
                }
            }

            GC.KeepAlive(this);
        }

        public bool IsContainCustomProperty()
        {
            // Looks only in the priority list, so an ID set only through the indexer is not found;
            // returns true at the first match.
            string CateName = CustomPropertyPrefix;
            for (int i = 0; i < priorityList.Count; i++)
            {
                if (priorityList[i].StartsWith(CateName)) return true;
            }
            GC.KeepAlive(this);
            return false;
        }
    }
}
