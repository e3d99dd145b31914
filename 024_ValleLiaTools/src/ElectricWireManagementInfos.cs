/*
 * Keeps an ordered list of ElectricWireManagementInfo entries and adds lookup, merging, numbering,
 * copying, comparison and dictionary storage on top of it. AddRouteID is the main merge path. It
 * reuses entries that share layer, material, base floor name and circuit number, and it creates
 * new entries until the requested count is reached. Read and Write use the same key scheme, a
 * Count entry followed by one indexed sub-key per item, so data written by Write is read back by
 * Read in the same order. Copy and Clone make deep copies through each item's own Copy, and Equals
 * compares items pairwise in list order.
 */
using System;
using System.Collections.Generic;

namespace ValleLia.Tools
{
    /// <summary>
    /// 電線管理情報のコレクションです。
    /// </summary>
    [Serializable]
    public sealed class ElectricWireManagementInfos : System.Collections.Generic.IEnumerable<ElectricWireManagementInfo>, System.IEquatable<ElectricWireManagementInfos>
    {
        #region フィールド

        /// <summary>
        /// 電線管理情報
        /// </summary>
        private List<ElectricWireManagementInfo> items;

        #endregion

        #region コンストラクタ

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public ElectricWireManagementInfos()
        {
            // The list is created here and afterwards only cleared or refilled, never replaced, so
            // every member can use it without a null check.
            this.items = new List<ElectricWireManagementInfo>();
        }

        #endregion

        #region プロパティ

        /// <summary>
        /// インデックス
        /// </summary>
        /// <param name="index">インデックス</param>
        /// <returns>電線管理情報</returns>
        public ElectricWireManagementInfo this[int index]
        {
            get
            {
                // This uses List indexing, so an index below zero, or at or past Count, throws
                // ArgumentOutOfRangeException.
                ElectricWireManagementInfo info = this.items[index];
                GC.KeepAlive(this);
                return info;
            }
        }

        /// <summary>
        /// 電線管理情報数
        /// </summary>
        public int Count
        {
            get
            {
                int count = this.items.Count;
                GC.KeepAlive(this);
                return count;
            }
        }

        #endregion

        #region メソッド

        /// <summary>
        /// 電線管理情報を追加します。
        /// </summary>
        /// <param name="info">電線管理情報</param>
        public void Add(ElectricWireManagementInfo info)
        {
            this.items.Add(info);
            GC.KeepAlive(this);
        }

        /// <summary>
        /// 電線管理情報を挿入します。
        /// </summary>
        /// <param name="index">インデックス</param>
        /// <param name="info">電線管理情報</param>
        public void Insert(int index, ElectricWireManagementInfo info)
        {
            this.items.Insert(index, info);
            GC.KeepAlive(this);
        }

        /// <summary>
        /// 電線管理情報を破棄します。
        /// </summary>
        /// <param name="info">電線管理情報</param>
        public void Remove(ElectricWireManagementInfo info)
        {
            // Only the first entry that the item's Equals matches is removed; when none matches,
            // the list is left unchanged.
            this.items.Remove(info);
            GC.KeepAlive(this);
        }

        /// <summary>
        /// 電線管理情報を破棄します。
        /// </summary>
        /// <param name="index">インデックス</param>
        public void Remove(int index)
        {
            // Every later entry shifts down by one, so index values that callers hold beyond this
            // point no longer point at the same entries.
            this.items.RemoveAt(index);
            GC.KeepAlive(this);
        }

        /// <summary>
        /// 全電線管理情報を破棄します。
        /// </summary>
        public void Clear()
        {
            this.items.Clear();
            GC.KeepAlive(this);
        }

        /// <summary>
        /// 指定した管路単位系配管経路情報を含む全電線管理情報を取得します。
        /// </summary>
        /// <param name="routeID">管路単位系配管経路情報</param>
        /// <returns>指定した配管経路情報を含む電線管理情報</returns>
        public List<ElectricWireManagementInfo> FindByRouteID(UInt32 routeID)
        {
            // A new list is returned on every call, and it is empty when no entry matches, so
            // callers may change it without touching this collection.
            List<ElectricWireManagementInfo> list = new List<ElectricWireManagementInfo>();
            int index = 0;
            if (0 < this.items.Count)
            {
                do
                {
                    // An entry is taken when IndexOfRoute, called with 0 as its first argument,
                    // returns a non-negative position for routeID.
                    if (this.items[index].IndexOfRoute(0, routeID) >= 0)
                    {
                        list.Add(this.items[index]);
                    }
                    index = index + 1;
                }
                while (index < this.items.Count);
            }
            GC.KeepAlive(this);
            return list;
        }

        /// <summary>
        /// このインスタンスの全ての配管経路キーを取得します。
        /// </summary>
        /// <returns>全ての配管経路キー</returns>
        public EntityKeySet GetAllRouteKeys()
        {
            // Each entry's keys are merged in with UnionWith, so a key used by several entries
            // appears once in the result; an empty collection gives an empty set.
            EntityKeySet keySet = new EntityKeySet();
            List<ElectricWireManagementInfo>.Enumerator enumerator = this.items.GetEnumerator();
            if (enumerator.MoveNext())
            {
                do
                {
                    keySet.UnionWith(enumerator.Current.GetAllRouteKeys());
                }
                while (enumerator.MoveNext());
            }
            GC.KeepAlive(this);
            return keySet;
        }

        /// <summary>
        /// 電線管理情報を追加します。
        /// </summary>
        /// <param name="baseFloorName">配管階の基階名</param>
        /// <param name="layerID">レイヤID</param>
        /// <param name="circuitNumber">回路番号</param>
        /// <param name="materialID">材料ID</param>
        /// <param name="routeID">管路単位系配管経路情報</param>
        /// <param name="count">配管本数</param>
        public void AddRouteID(string baseFloorName, UInt32 layerID, string circuitNumber, UInt32 materialID, UInt32 routeID, int count)
        {
            ElectricWireManagementInfo electricWireManagementInfo;
            int matched = 0;
            int index = 0;
            if (0 < this.items.Count)
            {
                do
                {
                    ElectricWireManagementInfo electricWireManagementInfo1 = this.items[index];
                    // Matching needs all four of layer ID, material ID, base floor name and
                    // circuit number to agree. The strings are compared by value with !=, so a
                    // null name only matches another null.
                    if (electricWireManagementInfo1.LayerID == layerID && electricWireManagementInfo1.MaterialID == materialID && !(electricWireManagementInfo1.BaseFloorName != baseFloorName) && !(electricWireManagementInfo1.CircuitNumber != circuitNumber))
                    {
                        // An entry that already holds routeID is not changed, but it still counts
                        // toward count.
                        if (electricWireManagementInfo1.IndexOfRoute(0, routeID) < 0)
                        {
                            // An existing entry gets the route through AddRoute(0, 0, routeID),
                            // followed by one parameterless AddRoute.
                            electricWireManagementInfo1.AddRoute(0, 0, routeID);
                            electricWireManagementInfo1.AddRoute();
                        }
                        matched = matched + 1;
                        // The loop stops at the first count matches, so any further matching
                        // entries are left alone. With count 0 or less, the first matching entry
                        // is still updated before this returns, and no new entries are made.
                        if (matched >= count)
                        {
                            return;
                        }
                    }
                    index = index + 1;
                }
                while (index < this.items.Count);
            }
            // New entries make up the shortfall. For example, count 3 with two matching entries
            // creates one new entry.
            if (matched < count)
            {
                int remaining = count - matched;
                do
                {
                    electricWireManagementInfo = new ElectricWireManagementInfo()
                    {
                        BaseFloorName = baseFloorName,
                        LayerID = layerID,
                        CircuitNumber = circuitNumber,
                        MaterialID = materialID
                    };
                    // A new entry receives a parameterless AddRoute, then the route, then another
                    // parameterless AddRoute, which differs from the existing-entry path above.
                    electricWireManagementInfo.AddRoute();
                    electricWireManagementInfo.AddRoute(0, 0, routeID);
                    electricWireManagementInfo.AddRoute();
                    this.items.Add(electricWireManagementInfo);
                    remaining = remaining - 1;
                }
                while (remaining > 0);
            }
            GC.KeepAlive(this);
        }

        /// <summary>
        /// 使用されている回路番号を取得します。
        /// </summary>
        /// <returns>使用されている回路番号</returns>
        public HashSet<string> GetUsedCircuitNumbers()
        {
            int index = 0;
            // Equal circuit numbers from several entries collapse into one element of the set.
            HashSet<string> strs = new HashSet<string>();
            if (0 < this.items.Count)
            {
                do
                {
                    strs.Add(this.items[index].CircuitNumber);
                    index = index + 1;
                }
                while (index < this.items.Count);
            }
            GC.KeepAlive(this);
            return strs;
        }

        /// <summary>
        /// 使われていない回路番号を取得します。
        /// </summary>
        /// <returns>回路番号</returns>
        public string GetNewNotSetCircuitNumber()
        {
            int number;
            string str;
            HashSet<string> usedCircuitNumbers = this.GetUsedCircuitNumbers();
            // Candidates run from 1 to 9999, and the 0000 format pads each to four digits, so 1
            // gives 未0001. The first candidate not in use is returned; for example, with 未0001 and
            // 未0002 taken, the result is 未0003.
            number = 1;
            do
            {
                str = string.Format("未{0:0000}", number);
                if (!usedCircuitNumbers.Contains(str))
                {
                    return str;
                }
                number = number + 1;
            }
            while (number < 10000);
            // This is reached only when all 9999 candidates are in use, and an empty string is
            // returned.
            GC.KeepAlive(this);
            return "";
        }

        /// <summary>
        /// 引数と同じ内容を複製します。
        /// </summary>
        /// <param name="source">複製する電線管理情報</param>
        public void Copy(ElectricWireManagementInfos source)
        {
            // Existing entries are dropped before copying, so the result holds exactly the
            // source's entries, in the source's order.
            this.items.Clear();
            List<ElectricWireManagementInfo> list = this.items;
            // Capacity is raised to the source count up front and never lowered, so the Add calls
            // below do not need to grow the list.
            this.items.Capacity = System.Math.Max(source.Count, list.Capacity);
            int index = 0;
            if (0 < source.Count)
            {
                do
                {
                    ElectricWireManagementInfo electricWireManagementInfo = source.items[index];
                    GC.KeepAlive(source);
                    // Each entry is copied into a fresh ElectricWireManagementInfo, so the two
                    // collections do not share entry objects.
                    ElectricWireManagementInfo electricWireManagementInfo1 = new ElectricWireManagementInfo();
                    electricWireManagementInfo1.Copy(electricWireManagementInfo);
                    this.items.Add(electricWireManagementInfo1);
                    index = index + 1;
                }
                while (index < source.Count);
            }
            GC.KeepAlive(this);
        }

        /// <summary>
        /// このインスタンスの複製を取得します。
        /// </summary>
        /// <returns>複製した電線管理情報</returns>
        public ElectricWireManagementInfos Clone()
        {
            ElectricWireManagementInfos electricWireManagementInfo = new ElectricWireManagementInfos();
            // The clone is built through Copy, so it holds its own entry objects rather than the
            // same references.
            electricWireManagementInfo.Copy(this);
            return electricWireManagementInfo;
        }

        /// <summary>
        ///  指定したオブジェクトが、現在のオブジェクトと等しいかどうかを示す値を返します。
        /// </summary>
        /// <param name="other">比較対象のオブジェクト</param>
        /// <returns>指定したオブジェクトが現在のオブジェクトと等しい場合はtrue、等しくない場合はfalse</returns>
        public bool Equals(ElectricWireManagementInfos other)
        {
            int index;
            if (other == null)
            {
                return false;
            }
            // When the counts differ, the result is false without comparing any items. Otherwise
            // items are compared pairwise by position, so the same items in a different order are
            // not equal.
            if (this.Count != other.Count)
            {
                GC.KeepAlive(this);
                return false;
            }
            index = 0;
            if (0 < this.Count)
            {
                do
                {
                    ElectricWireManagementInfo electricWireManagementInfo = other.items[index];
                    GC.KeepAlive(other);
                    ElectricWireManagementInfo electricWireManagementInfo1 = this.items[index];
                    GC.KeepAlive(this);
                    // The first unequal pair ends the comparison with false.
                    if (!electricWireManagementInfo1.Equals(electricWireManagementInfo))
                    {
                        return false;
                    }
                    index = index + 1;
                }
                while (index < this.Count);
            }
            GC.KeepAlive(this);
            return true;
        }

        /// <summary>
        ///  指定したオブジェクトが、現在のオブジェクトと等しいかどうかを示す値を返します。
        /// </summary>
        /// <param name="obj">比較対象のオブジェクト</param>
        /// <returns>指定したオブジェクトが現在のオブジェクトと等しい場合はtrue、等しくない場合はfalse</returns>
        public sealed override bool Equals(object obj)
        {
            // Any object that is not an ElectricWireManagementInfos, including null, becomes null
            // through the as cast and so compares as false.
            bool equal = this.Equals(obj as ElectricWireManagementInfos);
            GC.KeepAlive(this);
            return equal;
        }

        /// <summary>
        /// 辞書から電線管理情報を読み込みます。
        /// </summary>
        /// <param name="reader">辞書</param>
        /// <param name="key">辞書のキー</param>
        public void Read(DictionaryReader reader, string key)
        {
            int index;
            // The collection is cleared first, so any entries held before are replaced rather than
            // appended to.
            this.items.Clear();
            int count = 0;
            // If ReadInt32 leaves count unchanged, the count stays 0 and nothing is read.
            reader.ReadInt32(key + "Count", ref count);
            this.items.Capacity = System.Math.Max(count, this.items.Capacity);
            index = 0;
            if (0 < count)
            {
                do
                {
                    ElectricWireManagementInfo electricWireManagementInfo = new ElectricWireManagementInfo();
                    string str = ".";
                    // Each item reads under key plus its index plus a dot. For key Wire, the items
                    // use Wire0., Wire1. and so on, which matches what Write produces.
                    electricWireManagementInfo.Read(reader, key + index + str);
                    this.items.Add(electricWireManagementInfo);
                    index = index + 1;
                }
                while (index < count);
            }
            GC.KeepAlive(this);
        }

        /// <summary>
        /// 辞書に電線管理情報を書き込みます。
        /// </summary>
        /// <param name="writer">辞書</param>
        /// <param name="key">辞書のキー</param>
        public void Write(DictionaryWriter writer, string key)
        {
            int index;
            string str;
            List<ElectricWireManagementInfo> list = this.items;
            string str1 = "Count";
            // The count is written under key plus Count before the items, so Read knows how many
            // indexed sub-keys to read back.
            writer.WriteInt32(key + str1, list.Count);
            index = 0;
            if (0 < this.items.Count)
            {
                do
                {
                    str = ".";
                    this.items[index].Write(writer, key + index + str);
                    index = index + 1;
                }
                while (index < this.items.Count);
            }
            GC.KeepAlive(this);
        }

        /// <summary>
        /// 繰り返し処理できる列挙子を返します。
        /// </summary>
        /// <returns> 繰り返し処理できる列挙子</returns>
        public IEnumerator<ElectricWireManagementInfo> GetEnumerator()
        {
            // The list's own enumerator is returned, so adding or removing entries while
            // enumerating makes it throw InvalidOperationException.
            IEnumerator<ElectricWireManagementInfo> enumerator = this.items.GetEnumerator();
            GC.KeepAlive(this);
            return enumerator;
        }

        /// <summary>
        /// 繰り返し処理できる列挙子を返します。
        /// </summary>
        /// <returns> 繰り返し処理できる列挙子</returns>
        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return this.GetEnumerator();
        }

        #endregion
    }
}
