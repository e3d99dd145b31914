/*
 * Defines data holders for a database layer. ExpandSelectInfos collects selection criteria and
 * checks by value whether an equal set of criteria is already stored. ExportList gathers entities
 * with a Z order and an order index, merges lists, and sorts by depth. ReplacedInformation maps
 * old external IDs to new ones and looks them up in both directions. The remaining classes are
 * plain records, argument bags and a list wrapper for measure links. Most members call
 * GC.KeepAlive(this) after using the inner list, which keeps the instance reachable until that
 * point in the method.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ValleLia.Tools;
using ValleLia.Primitives;
using ValleLia.Drawing;
using ValleLia.Math;

namespace ValleLia.Databases
{
    /// <summary>
    /// パネル展開機能で使う選択情報です。
    /// </summary>
    public class ExpandSelectInfos
    {
        /// <summary>
        /// Backing list for the criteria. It is filled only through Add and Clone, so neither path
        /// ever stores a null entry.
        /// </summary>
        private List<ExpandSelectInfo> items;

        /// <summary>
        /// 全データベースを対象にする場合は true を返します。未使用。
        /// </summary>
        public bool AllDatabase;

        /// <summary>
        /// コンストラクタ。
        /// </summary>
        public ExpandSelectInfos()
        {
            this.items = new List<ExpandSelectInfo>();
        }

        /// <summary>
        /// 選択情報の数を返します。
        /// </summary>
        public int Count
        {
            // Reads the count first and then keeps the instance alive, so the value returned is
            // the one taken while the object was still reachable.
            get
            {
                int result = this.items.Count;
                GC.KeepAlive(this);
                return result;
            }
        }

        /// <summary>
        /// 選択情報を返します。
        /// </summary>
        /// <param name="index">選択情報のインデックス。</param>
        /// <returns>選択情報。</returns>
        public ExpandSelectInfo this[int index]
        {
            get
            {
                // Out-of-range indexes are not checked here, so List<T> throws
                // ArgumentOutOfRangeException, unlike RemoveAt, which ignores them.
                ExpandSelectInfo result = this.items[index];
                GC.KeepAlive(this);
                return result;
            }
        }

        /// <summary>
        /// 選択情報を追加します。
        /// </summary>
        /// <param name="info">選択情報。</param>
        public void Add(ExpandSelectInfo info)
        {
            // A null argument is silently ignored, so Count does not grow and no exception is
            // raised.
            if (info != null)
            {
                this.items.Add(info);
            }
            GC.KeepAlive(this);
        }

        /// <summary>
        /// 指定した位置の選択情報を削除します。
        /// </summary>
        /// <param name="index">選択情報のインデックス。</param>
        public void RemoveAt(int index)
        {
            // An index outside 0..Count-1 does nothing instead of throwing; for example,
            // RemoveAt(3) on a two-item list leaves both items.
            if (index >= 0 && index < this.items.Count)
            {
                this.items.RemoveAt(index);
            }
            GC.KeepAlive(this);
        }

        /// <summary>
        /// すべての選択情報を削除します。
        /// </summary>
        public void Clear()
        {
            this.items.Clear();
            GC.KeepAlive(this);
        }

        /// <summary>
        /// オブジェクトのコピー。
        /// </summary>
        /// <returns>オブジェクトのコピー。</returns>
        public ExpandSelectInfos Clone()
        {
            // Builds a new collection of per-item clones rather than sharing entries. AllDatabase
            // is not copied, so the clone starts with false.
            var result = new ExpandSelectInfos();
            foreach (var item in this.items)
            {
                // If an item's Clone returns null, that entry is dropped, so the clone can have a
                // smaller Count than the source.
                var clone = item.Clone();
                if (clone != null)
                {
                    result.items.Add(clone);
                }
                GC.KeepAlive(result);
            }
            GC.KeepAlive(this);
            return result;
        }

        /// <summary>
        /// 指定された選択情報が格納されていない場合は false を返します。
        /// </summary>
        /// <param name="info">格納を確認する選択情報。</param>
        /// <returns>格納ステータス。</returns>
        public bool Contains(ExpandSelectInfo info)
        {
            // Linear search that compares every enable flag, key value and list in a stored item
            // with the same members of info, and returns true on the first full match. An empty
            // collection returns false without reading info; otherwise info is dereferenced and
            // must not be null. The room, zone and entity-tree name lists are compared with
            // EqualsList, which ignores order. Circuit-number and article-mark keys go through
            // their static Equals helpers.
            foreach (var item in this.items)
            {
                // ビューポート・ポリゴンシートは同名を含めて判定に含める
                if (item.EnableViewportName == info.EnableViewportName &&
                    item.EnableSharedViewportNames == info.EnableSharedViewportNames &&
                    item.EnableLayer == info.EnableLayer &&
                    item.EnableColor == info.EnableColor &&
                    item.EnableCGColor == info.EnableCGColor &&
                    item.EnablePattern == info.EnablePattern &&
                    item.EnableWidth == info.EnableWidth &&
                    item.EnableEntityType == info.EnableEntityType &&
                    item.EnableNearColor == info.EnableNearColor &&
                    item.EnableNearCGColor == info.EnableNearCGColor &&
                    item.EnableFloor == info.EnableFloor &&
                    item.EnableHeight == info.EnableHeight &&
                    item.IsDistinctionByLayer == info.IsDistinctionByLayer &&
                    item.EnableRoom == info.EnableRoom &&
                    item.EnableZone == info.EnableZone &&
                    item.EnableEntityTree == info.EnableEntityTree &&
                    item.EnableCustomProperty == info.EnableCustomProperty &&
                    item.EnableTextSize == info.EnableTextSize &&
                    item.EnableTextSizeUp == info.EnableTextSizeUp &&
                    item.EnableTextSizeDown == info.EnableTextSizeDown &&
                    item.EnableGroup == info.EnableGroup &&
                    item.EnableItem == info.EnableItem &&
                    item.EnableCircuitNumInfo == info.EnableCircuitNumInfo &&
                    item.EnableCircuitNumSubscript == info.EnableCircuitNumSubscript &&
                    item.EnableCircuitNumSubscript2 == info.EnableCircuitNumSubscript2 &&
                    item.EnableCircuitNumSubscript3 == info.EnableCircuitNumSubscript3 &&
                    item.EnableBlinkPartition == info.EnableBlinkPartition &&
                    item.EnableSubscript == info.EnableSubscript &&
                    item.EnableItemThickness == info.EnableItemThickness &&
                    item.EnableItemPurposeKind == info.EnableItemPurposeKind &&
                    item.EnableItemPurposeGroupName == info.EnableItemPurposeGroupName &&
                    item.EnableItemPurposeName == info.EnableItemPurposeName &&
                    item.EnableArticleMarkMaterial == info.EnableArticleMarkMaterial &&
                    item.EnableArticleMark == info.EnableArticleMark &&
                    item.EnableConstruct == info.EnableConstruct &&
                    item.EnableFireCompartmentPartsType == info.EnableFireCompartmentPartsType &&
                    item.EnableFireCompartmentPartsShape == info.EnableFireCompartmentPartsShape &&
                    item.EnableFireCompartmentPartsCertificationNumber == info.EnableFireCompartmentPartsCertificationNumber &&
                    item.ViewportName == info.ViewportName &&
                    item.ExternalID == info.ExternalID &&
                    item.LayerID == info.LayerID &&
                    item.Color == info.Color &&
                    item.CGColor == info.CGColor &&
                    item.Pattern == info.Pattern &&
                    item.Width == info.Width &&
                    item.EntityType == info.EntityType &&
                    this.EqualsList(item.RoomNameList, info.RoomNameList) &&
                    item.ZoneType == info.ZoneType &&
                    this.EqualsList(item.ZoneValueList, info.ZoneValueList) &&
                    this.EqualsList(item.EntityTreeNameList, info.EntityTreeNameList) &&
                    item.CustomPropertyParameter == info.CustomPropertyParameter &&
                    item.CustomPropertyValue == info.CustomPropertyValue &&
                    item.NearBaseCGColor_L == info.NearBaseCGColor_L &&
                    item.NearBaseCGColor_a == info.NearBaseCGColor_a &&
                    item.NearBaseCGColor_b == info.NearBaseCGColor_b &&
                    item.KeyTextScale == info.KeyTextScale &&
                    item.KeyTextSize == info.KeyTextSize &&
                    item.KeyFloor == info.KeyFloor &&
                    item.KeyHeight == info.KeyHeight &&
                    item.KeyItem == info.KeyItem &&
                    ElectricCircuitNumberInfo.Equals(item.KeyCircuitNumInfo, info.KeyCircuitNumInfo) &&
                    item.KeyBlinkPartition == info.KeyBlinkPartition &&
                    item.KeySubscript == info.KeySubscript &&
                    item.KeyItemThickness == info.KeyItemThickness &&
                    item.KeyItemPurposeKind == info.KeyItemPurposeKind &&
                    item.KeyItemPurposeGroupName == info.KeyItemPurposeGroupName &&
                    item.KeyItemPurposeName == info.KeyItemPurposeName &&
                    item.KeyItemSize == info.KeyItemSize &&
                    item.KeyArticleMarkMaterial == info.KeyArticleMarkMaterial &&
                    ArticleMarkDetail.Equals(item.KeyArticleMarkDetail, info.KeyArticleMarkDetail) &&
                    item.KeyConstruct == info.KeyConstruct &&
                    item.KeyFireCompartmentPartsType == info.KeyFireCompartmentPartsType &&
                    item.KeyFireCompartmentPartsShape == info.KeyFireCompartmentPartsShape &&
                    item.KeyFireCompartmentPartsCertificationNumber == info.KeyFireCompartmentPartsCertificationNumber &&
                    item.KeyFireProof == info.KeyFireProof &&
                    item.KeyArchitectureInfoMaterialName == info.KeyArchitectureInfoMaterialName &&
                    (item.IsDistinctionByLayer == false || //レイヤー色・レイヤー線種・レイヤー線幅・レイヤー・周囲色レイヤーが使われている場合は、値の比較を行わない。
                    ((item.EnableColor || item.EnableCGColor) ? item.IsByLayerColor == info.IsByLayerColor :
                    item.EnablePattern ? item.IsByLayerPattern == info.IsByLayerPattern :
                    item.EnableWidth ? item.IsByLayerWidth == info.IsByLayerWidth :
                    (item.EnableNearCGColor == false || item.IsByLayerCGColor == info.IsByLayerCGColor))) &&
                    ((item.NearColors == info.NearColors) || ((item.NearColors != null && info.NearColors != null) && item.NearColors.Count == info.NearColors.Count && item.NearColors.ContainsRange(info.NearColors))))
                {
                    GC.KeepAlive(this);
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// 列挙子を返します。
        /// </summary>
        /// <returns>列挙子。</returns>
        public virtual System.Collections.IEnumerator GetEnumerator()
        {
            // Returns the inner list's enumerator, so adding or removing items while enumerating
            // makes the enumerator throw. The public GetEnumerator method is enough for foreach to
            // work on this type.
            System.Collections.IEnumerator result = this.items.GetEnumerator();
            GC.KeepAlive(this);
            return result;
        }

        #region Private Methods

        /// <summary>
        /// 文字列のリストの一致ステータスを返します。
        /// 順番に関係なく、要素数と要素が同じであれば一致とします。
        /// </summary>
        /// <param name="list1">リスト 1。</param>
        /// <param name="list2">リスト 2。</param>
        /// <returns>文字列のリストの一致ステータス。</returns>
        private bool EqualsList(List<string> list1, List<string> list2)
        {
            // Two string lists are treated as equal when their counts match and each list contains
            // every element of the other, regardless of order. Duplicates are not counted, so
            // ["a","a","b"] and ["a","b","b"] also compare as equal. Neither list may be null.
            if (list1.Count != list2.Count)
            {
                GC.KeepAlive(this);
                return false;
            }

            foreach (string item in list1)
            {
                if (!list2.Contains(item))
                {
                    GC.KeepAlive(this);
                    return false;
                }
            }
            foreach (string item in list2)
            {
                if (!list1.Contains(item))
                {
                    GC.KeepAlive(this);
                    return false;
                }
            }
            return true;
        }

        #endregion
    }

    /// <summary>
    /// エクスポートリストを表します。
    /// </summary>
    public class ExportList
    {
        /// <summary>
        /// Stored per entry to control painting; None is pinned explicitly to 3.
        /// </summary>
        public enum PaintFlag
        {
            Normal,
            NonePaint,
            PaintOnly,
            None = 3,
        }

        /// <summary>
        /// One export entry. ZOrder is the primary sort key and OrderIndex breaks ties between
        /// equal ZOrder values.
        /// </summary>
        public class Item
        {
            public DbEntity Entity;
            public double ZOrder;
            /// <summary>
            /// Zソート用のインデックス。
            /// 万が一Zオーダーが同じ場合は、インデックスでソートする用。
            /// </summary>
            public int OrderIndex;
            /// <summary>
            /// ペイント読み飛ばしフラグ
            /// </summary>
            public PaintFlag Paint;
        }
        /// <summary>
        /// Holds entries in insertion order until SortByPointOnViewZ reorders them in place.
        /// </summary>
        private List<Item> items;
        /// <summary>
        /// コンストラクタ。
        /// </summary>
        public ExportList()
        {
            this.items = new List<Item>();
        }
        /// <summary>
        /// 要素数を返します。
        /// </summary>
        public int Count
        {
            get
            {
                int result = this.items.Count;
                GC.KeepAlive(this);
                return result;
            }
        }

        /// <summary>
        /// 要素を返します。
        /// </summary>
        /// <param name="index">要素のインデックス。</param>
        /// <returns>要素。</returns>
        [System.Runtime.CompilerServices.IndexerName("Entry")]
        public Item this[int index]
        {
            get
            {
                Item result = this.items[index];
                GC.KeepAlive(this);
                return result;
            }
        }

        /// <summary>
        /// 要素のリストを返します。　※GUI系が参照するので変更しないこと!
        /// </summary>
        public List<Item> Items
        {
            // Returns the live inner list, not a copy, so any change made through it also changes
            // this ExportList and the order that Sort produces.
            get { return this.items; }
        }


        /// <summary>
        /// エントリーを追加します。
        /// </summary>
        /// <param name="entity">追加する図形。</param>
        public void Add(DbEntity entity, double z, int orderIndex, PaintFlag paint)
        {
            // Wraps the entity and its sort keys in a new Item. A null entity is not rejected.
            Item entry = new Item();
            entry.Entity = entity;
            entry.ZOrder = z;
            entry.OrderIndex = orderIndex;
            entry.Paint = paint;
            this.items.Add(entry);
            GC.KeepAlive(this);
        }

        /// <summary>
        /// 預けたエクスポートリストを合体させます。
        /// </summary>
        /// <param name="exportList">合体するエクスポートリスト。</param>
        public void AddRange(ExportList exportList)
        {
            // The entries are shared, not copied: both lists hold the same Item objects after this
            // call, so changing an entry through one list changes it in the other.
            this.items.AddRange(exportList.items);
            GC.KeepAlive(this);
        }

        /// <summary>
        /// エントリーを任意の座標系における見掛けの深さでソートします。
        /// </summary>
        public void SortByPointOnViewZ()
        {
            //Ｚは昇順にする。他の部分でＺ座標の向きと逆にしているので、ここはＺの昇順でＯＫ。
            this.items.Sort(CompareByPointOnViewZ);
            GC.KeepAlive(this);
        }

        /// <summary>
        /// 第１引数が第２引数より代表点が小さいところにある場合、負の値を返します。両者の代表点が等しい場合、0 を返します。
        /// それ以外の場合は、正の値を返します。
        /// </summary>
        /// <param name="arg1">比較対象１。</param>
        /// <param name="arg2">比較対象２。</param>
        /// <returns>比較した結果の符号。</returns>
        public static int CompareByPointOnViewZ(Item arg1, Item arg2)
        {
            int result = 0;

            // Sorts ascending by ZOrder, then by OrderIndex, and returns 0 only when both are
            // equal. For example, (Z 1.0, index 5) against (Z 1.0, index 2) gives 1, so index 2
            // comes first. List<T>.Sort is not stable, so OrderIndex is what fixes the relative
            // order of equal depths.
            if (arg1.ZOrder > arg2.ZOrder)
            {
                result = 1;
            }
            else if (arg1.ZOrder < arg2.ZOrder)
            {
                result = -1;
            }
            else 
            {
                // Reached only when neither ZOrder compares greater or less than the other.
                if (arg1.OrderIndex > arg2.OrderIndex)
                {
                    result = 1;
                }
                else if (arg1.OrderIndex < arg2.OrderIndex)
                {
                    result = -1;
                }
            }
            return result;
        }

        /// <summary>
        /// エクスポートリストの配列を順番に合体します。
        /// </summary>
        /// <param name="exportList">合体するエクスポートリストの配列。</param>
        public void IntegrateExportList(ExportList[] exportList)
        {
            // Appends each list in array order through AddRange, so entries are shared with the
            // source lists, and the final order follows the array until sorted.
            for (int i = 0; i < exportList.Length; i++)
            {
                this.AddRange(exportList[i]);
            }
        }

    }

    /// <summary>
    /// Argument bag naming which entities to collect, plus an optional selected entity and
    /// viewport.
    /// </summary>
    public class GetRootEntitiesArg
    {
        public enum TargetFlags
        {
            None,
            All,//親を持つものは出力オプションに関係なく、出力する。
            AllUpper,//親を持つものも含める issue:108314
            Straight,
            StraightAll,
        }

        public TargetFlags Target;
        public DbEntity SelectedEntity;
        public Viewport SelectedViewport;
    }

    /// <summary>
    /// 置き換え情報。
    /// </summary>
    public class ReplacedInformation
    {
        /// <summary>
        /// Maps each old external ID to its new one. Each old ID has at most one entry, but several
        /// old IDs may share the same new ID.
        /// </summary>
        private Dictionary<uint, uint> dictionary;
        /// <summary>
        /// Created empty in the constructor and exposed through ViewportSameNameIDs for callers to
        /// fill.
        /// </summary>
        private UInt32Collection viewportSameNameIDs;

        public bool ReplaceLayer;
        public bool ReplaceGroup;
        public bool ReplaceLayout;
        public bool ReplaceDocumentSettings;
        public bool ReplacePrivateViewport;
        public bool MoveHiddenLines;
        public bool CopyHiddenLines;
        public uint DefaultLayer;
        public uint DefaultGroup;
        public uint DefaultLayout;
        public uint DefaultDocumentSettings;
        public string PrivateViewportName;
        public uint CopyViewportID;

        /// <summary>
        /// コンストラクタ。
        /// </summary>
        public ReplacedInformation()
        {
            this.dictionary = new Dictionary<uint, uint>();
            this.viewportSameNameIDs = new UInt32Collection();
        }

        /// <summary>
        /// 辞書を返します。
        /// </summary>
        public Dictionary<uint, uint> Dictionary
        {
            get { return this.dictionary; }
        }

        /// <summary>
        /// 同一オブジェクトを配置するビューポートの外部 ID を集めたコレクションを返します。
        /// </summary>
        public UInt32Collection ViewportSameNameIDs
        {
            get { return this.viewportSameNameIDs; }
        }

        /// <summary>
        /// 旧外部 ID から新外部 ID を取得します。
        /// </summary>
        /// <param name="oldID">旧外部 ID。</param>
        /// <returns>新外部 ID。</returns>
        public uint GetNewID(uint oldID)
        {
            uint result;
            // A missing key yields 0, so callers cannot tell an unmapped ID from one explicitly
            // mapped to 0.
            if (!this.dictionary.TryGetValue(oldID, out result))
            {
                result = 0;
            }
            GC.KeepAlive(this);
            return result;
        }

        /// <summary>
        /// 旧外部 ID に対応する新外部 ID を設定します。
        /// </summary>
        /// <param name="oldID">旧外部 ID。</param>
        /// <param name="newID">新外部 ID。</param>
        public void SetNewID(uint oldID, uint newID)
        {
            // The indexer assignment adds the key or overwrites an earlier mapping, so calling
            // again with the same oldID replaces the previous newID.
            this.dictionary[oldID] = newID;
            GC.KeepAlive(this);
        }

        /// <summary>
        /// 新外部 ID に対応する旧外部 ID を返します。
        /// </summary>
        /// <param name="newID">新外部 ID。</param>
        /// <returns>旧外部 ID。</returns>
        public uint GetOldID(uint newID)
        {
            // Reverse lookup by scanning every key, which is linear in the map size. It returns
            // the first old ID whose value equals newID, in the dictionary's enumeration order, or
            // 0 when none matches.
            foreach (uint key in this.dictionary.Keys)
            {
                if (this.dictionary[key] == newID)
                {
                    GC.KeepAlive(this);
                    return key;
                }
            }
            return 0;
        }
    }

    /// <summary>
    /// Marked Serializable so instances can be serialized with the runtime's serializers; it
    /// carries a name, an ID and two text parameters.
    /// </summary>
    [Serializable]
    /// <summary>
    /// 連携情報の項目。
    /// </summary>
    public class LinkageItem
    {
        public string Name;
        public uint ID;
        public string Parameter1;
        public string Parameter2;

        /// <summary>
        /// Copy constructor that copies all four fields from item, which must not be null. The
        /// strings are shared, which is harmless because strings are immutable.
        /// </summary>
        public LinkageItem(LinkageItem item)
        {
            this.Name = item.Name;
            this.ID = item.ID;
            this.Parameter1 = item.Parameter1;
            this.Parameter2 = item.Parameter2;
        }
        public LinkageItem()
        {
        }
    }


    /**
     * 寸法連携情報
     **/
    public class MeasureLinkItem
    {
        /// <summary>
        /// 紐付く寸法の外部ID
        /// </summary>
        public uint MeasureID;

        /// <summary>
        /// 連携対象の外部ID、3次元見たとき
        /// Point1をもつ、ファインダの外部IDとなる。
        /// </summary>
        public uint TargetID;
        /// <summary>
        /// Name and the two parameters mirror the fields of LinkageItem, and Point holds the linked
        /// coordinate.
        /// </summary>
        public string Name;
        public string Parameter1;
        public string Parameter2;
        public Math.Point Point;
    }

    /// <summary>
    /// Thin wrapper over a list of measure links, with count, indexed read and write, append, and
    /// enumeration.
    /// </summary>
    public class MeasureLinkItems
    {
        private List<MeasureLinkItem> items;

        public MeasureLinkItems() 
        {
            this.items = new List<MeasureLinkItem>();
        }

        public int Count
        {
            get
            {
                int result = this.items.Count;
                GC.KeepAlive(this);
                return result;
            }
        }

        public MeasureLinkItem this[int index]
        {
            get
            {
                // Out-of-range indexes throw from the underlying List<T>.
                MeasureLinkItem result = items[index];
                GC.KeepAlive(this);
                return result;
            }
            set
            {
                // Replaces the entry at an existing index. It cannot append, so use Add for that.
                items[index] = value;
                GC.KeepAlive(this);
            }
        }

        /// <summary>
        /// Unlike ExpandSelectInfos.Add, null is accepted and stored.
        /// </summary>
        public void Add(MeasureLinkItem item)
        {
            this.items.Add(item);
            GC.KeepAlive(this);
        }

        public virtual System.Collections.IEnumerator GetEnumerator()
        {
            // Exposes the inner list's enumerator so foreach works on this wrapper. Changing the
            // list during enumeration throws.
            System.Collections.IEnumerator result = this.items.GetEnumerator();
            GC.KeepAlive(this);
            return result;
        }
    }

    /// <summary>
    /// Options for collecting property IDs. IgnoreNonAggregate defaults to false.
    /// </summary>
    public class GetPropertyIDsArg
    {
        /// <summary>
        /// 集合図形を除外するかどうかのフラグ
        /// </summary>
        public bool IgnoreNonAggregate = false;
    }

    /// <summary>
    /// Carries the drawing surface that the measure-ID lookup works against.
    /// </summary>
    public class GetMeasureIDsArg 
    {
        public IDrawingSurface DrawingSurface;
    }
}
