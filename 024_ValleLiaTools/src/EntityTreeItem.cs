/*
 * Holds one tree node: its display path, its parameter key, an optional filter expression, three
 * display flags and a map from external IDs to entity ID lists. The visible label and its
 * comma-separated values come from the last '|' segment of the tree text, and the parameter keys
 * come from splitting the key on '|'. The Enabled properties report which flags apply, and each is
 * false once a filter is set or the key is empty. The ID map must be seeded with external IDs
 * before AddIDs can append to it. Clone copies the ID lists but shares the filter object.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ValleLia.Tools.MatchingExpressions;

namespace ValleLia.Tools
{
    public class EntityTreeItem
    {
        /// <summary>
        /// ツリー表示テキスト
        /// </summary>
        private string treeText;

        /// <summary>
        /// パラメータキー
        /// </summary>
        private string paramKey;

        /// <summary>
        /// 式
        /// </summary>
        private MatchingExpression filter;

        /// <summary>
        /// 全てを対象とする
        /// </summary>
        private bool showAll;

        /// <summary>
        /// 未設定を除く
        /// </summary>
        private bool hideUnset;

        /// <summary>
        /// 未サポートを除く
        /// </summary>
        private bool hideUnsupported;

        /// <summary>
        /// IDs
        /// </summary>
        private Dictionary<uint, List<uint>> ids;

        /// <summary>
        /// A node built with a text and a key starts with hideUnsupported set to true, while the
        /// parameterless constructor leaves it false.
        /// </summary>
        public EntityTreeItem(string treeText, string paramKey) 
        {
            this.treeText = treeText;
            this.paramKey = paramKey;
            this.filter = null;
            this.showAll = false;
            this.hideUnset = false;
            this.hideUnsupported = true;
            this.ids = new Dictionary<uint, List<uint>>();
        }

        /// <summary>
        /// Clone builds its copy from this constructor, then overwrites every field.
        /// </summary>
        public EntityTreeItem()
        {
            this.treeText = "";
            this.paramKey = "";
            this.filter = null;
            this.showAll = false;
            this.hideUnset = false;
            this.hideUnsupported = false;
            this.ids = new Dictionary<uint, List<uint>>();
        }

        /// <summary>
        /// Returns the last '|' segment of the tree text, so "Floor|Room|A,B" gives "A,B", and text
        /// with no '|' is returned whole.
        /// </summary>
        public string Text
        {
            get
            {
                var items = this.treeText.Split('|');
                if (items != null && 0 < items.Length)
                {
                    return items[items.Length - 1];
                }

                return "";
            }
        }

        public string TreeText
        {
            get { return this.treeText; }
            set { this.treeText = value; }
        }

        /// <summary>
        /// パラメータキー
        /// </summary>
        public string ParamKey
        {
            get { return this.paramKey; }
            set { this.paramKey = value; }
        }

        /// <summary>
        /// 式フィルタ
        /// </summary>
        public MatchingExpression Filter
        {
            get { return this.filter; }
            set { this.filter = value; }
        }

        /// <summary>
        /// 値が設定されていない項目を含める
        /// </summary>
        public bool ShowAll
        {
            get
            {
                return this.showAll;
            }
            set
            {
                this.showAll = value;
            }
        }

        /// <summary>
        /// 値が設定されていない項目を除外する
        /// </summary>
        public bool HideUnset
        {
            get
            {
                return this.hideUnset;
            }
            set
            {
                this.hideUnset = value;
            }
        }

        /// <summary>
        /// 未サポートを除外する
        /// </summary>
        public bool HideUnsupported
        {
            get
            {
                return this.hideUnsupported;
            }
            set
            {
                this.hideUnsupported = value;
            }
        }

        /// <summary>
        /// IDs
        /// </summary>
        public Dictionary<uint, List<uint>> IDs
        {
            get { return this.ids; }
            set { this.ids = value; }
        }

        /// <summary>
        /// ShowAllの有効、無効
        /// </summary>
        public bool EnabledShowAll
        {
            // Returns true only when no filter is set and the key is BaseFloorName, LayerName,
            // Purpose, or starts with "ZoneProperty_". Any other key, such as "CircuitType", gives
            // false.
            get
            {
                if(this.filter != null)
                {
                    return false;
                }

                if(string.IsNullOrEmpty(this.paramKey))
                {
                    return false;
                  }

                if(this.paramKey == "BaseFloorName")
                {
                    return true; 
                } 
                else if(this.paramKey == "LayerName") 
                {
                    return true;
                }
                else if(this.paramKey == "Purpose")
                {
                    return true; 
                }
                else if (this.paramKey.StartsWith("ZoneProperty_"))
                {
                    return true;
                }
                
                return false;
            }
        }

        /// <summary>
        /// HideUnsetの有効、無効
        /// </summary>
        public bool EnabledHideUnset
        {
            // A filter takes precedence here, so the flag is offered only for a plain, non-empty
            // parameter key.
            get
            {
                if (this.filter != null)
                {
                    return false;
                }

                if (string.IsNullOrEmpty(this.paramKey))
                {
                    return false;
                }

                return true;
            }
        }

        /// <summary>
        /// HideUnsupportedの有効、無効
        /// </summary>
        public bool EnabledHideUnsupported
        {
            // Uses the same rule as EnabledHideUnset: no filter and a non-empty key.
            get
            {
                if (this.filter != null)
                {
                    return false;
                }

                if (string.IsNullOrEmpty(this.paramKey))
                {
                    return false;
                }

                return true;
            }
        }

        /// <summary>
        /// 対象とするIDが含まれているか？
        /// </summary>
        /// <param name="idList"></param>
        /// <returns></returns>
        public bool ContainsID(List<EntityKey> idList)
        {
            // Stops at the first key whose external ID is in the map and whose entity ID is in
            // that ID's list. An empty idList gives false.
            foreach(var id in idList)
            {
                if(this.ids.ContainsKey(id.ExternalID) && this.ids[id.ExternalID].Contains(id.EntityID))
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// 対象（ハイライト）とするIDを追加
        /// </summary>
        /// <param name="idList"></param>
        public void AddIDs(List<EntityKey> idList)
        {
            // Only external IDs already present as map keys receive entity IDs, and keys in idList
            // with an unknown external ID are ignored. Duplicates are skipped. The loop changes
            // only the lists, never the dictionary's key set, so enumerating Keys stays valid.
            foreach(var externalId in this.ids.Keys)
            {
                foreach( var id in idList )
                {
                    if(externalId == id.ExternalID && !this.ids[externalId].Contains(id.EntityID))
                    {
                        this.ids[externalId].Add(id.EntityID);
                    }
                }
            }
        }

        /// <summary>
        /// 対象となる文字列一覧を取得
        /// </summary>
        /// <returns></returns>
        public string[] GetTexts()
        {
            // Splits the label on ',', so "A,B" gives ["A", "B"]. An empty label gives a single
            // empty string.
            return this.Text.Split(',');
        }

        /// <summary>
        /// 対象であるパラメータキー一覧を取得
        /// </summary>
        /// <returns></returns>
        public string[] GetParamKeys()
        {
            // A segment equal to "IfcInformation.Ifc" is joined with the three segments after it
            // into one key. For example, "Purpose|IfcInformation.Ifc|a|b|c|LayerName" gives
            // ["Purpose", "IfcInformation.Ifc|a|b|c", "LayerName"].
            var keysArray = this.paramKey.Split('|');
            var keys = new List<string>();

            for(var n = 0; n < keysArray.Length; n++)
            {
                if(keysArray[n] == "IfcInformation.Ifc")
                {
                    // string.Join with a count of 4 needs at least three more segments after the
                    // marker, or it throws ArgumentOutOfRangeException.
                    keys.Add(string.Join("|", keysArray, n, 4));
                    // Together with the loop's own n++, this skips the three segments just joined.
                    n += 3;
                }
                else
                {
                    keys.Add(keysArray[n]);
                }
            }

            return keys.ToArray();
        }

        /// <summary>
        /// クローンを作成する
        /// </summary>
        /// <returns></returns>
        public EntityTreeItem Clone()
        {
            var item = new EntityTreeItem();
            item.treeText = this.treeText;
            item.paramKey = this.paramKey;
            // The filter reference is shared between original and copy, while the ID lists below
            // are copied per external ID so that AddIDs on the clone leaves the original
            // unchanged.
            item.filter = this.filter;
            item.showAll = this.showAll;
            item.hideUnset = this.hideUnset;
            item.hideUnsupported = this.hideUnsupported;
            foreach (var externalID in this.ids.Keys)
            {
                item.ids[externalID] = new List<uint>(this.ids[externalID]);
            }

            return item;
        }

        /// <summary>
        /// 回路タイプのパラメータキーかどうかのチェック処理
        /// </summary>
        /// <param name="key"></param>
        /// <returns></returns>
        public static bool IsCircuitTypeParamKey(string key)
        {
            return key == "CircuitType";
        }

        /// <summary>
        /// Compares the whole key, so a combined key such as "CircuitType|LayerName" does not
        /// match.
        /// </summary>
        public bool IsCircuitTypeParamKey()
        {
            return this.paramKey == "CircuitType";
        }

       
    }
}
