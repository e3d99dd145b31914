/*
 * Builds and compares blocks of numbering items that form one connected run of facility entities,
 * traced through the container node tree of a database. Create is the entry point.
 * Create_GetFirstConnectInfo climbs parent nodes to find the head connection, and Create_AddNext
 * walks down branches through a queue of TagSearchNextInfo steps, adding items and recording
 * parent, branch, separate and turn-back connections; for the Unit classification, extra blocks
 * started at turn-back entities are merged in by CreateMergeBlock. Each built or merged block goes
 * through CheckValidInstance and then FlushCacheAttributes, which rebuilds lastConnectInfos in the
 * item order given by GetSortedNumberingItems. The IsDuplicate family compares two blocks by
 * walking both from their first items in step, first collecting candidate rotation matrices and
 * then retesting with each matrix fixed.
 */
using ValleLia.Databases;
using ValleLia.Entities;
using ValleLia.Entities.Facility;
using ValleLia.Entities.FacilityItems;
using ValleLia.Math;
using ValleLia.Tools;
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace ValleLia.Commands.Fabricate
{
    /// <summary>
    /// 一筆書きブロック区切り
    /// </summary>
    public class NumberingBlock
    {
        #region メンバ変数
        /// <summary>
        /// 番号順のアイテム格納リスト
        /// </summary>
        Dictionary<EntityKey, NumberingItem> numberingItems = new Dictionary<EntityKey, NumberingItem>();

        /// <summary>
        /// 先端アイテムの要素キー情報
        /// </summary>
        EntityKey firstItemKey;

        /// <summary>
        /// 最初の経路
        /// </summary>
        NumberingConnectInfo firstConnectInfo = null;

        /// <summary>
        /// 最後の経路リスト（分岐時に根本と枝先を所有）
        /// </summary>
        List<NumberingConnectInfo> lastConnectInfos = new List<NumberingConnectInfo>();

        /// <summary>
        /// 先端の支線の最初に続く経路情報
        /// </summary>
        List<NumberingConnectInfo> subFirstConnectInfos = new List<NumberingConnectInfo>();
        #endregion

        #region ブロック関連関数
        /// <summary>
        /// ブロック情報取得
        /// </summary>
        public NumberingBlock(NumberingItem numberingItem)
            : this()
        {
            // Builds a one-item block: the item becomes the first item, its parent connection
            // (when it has one) becomes firstConnectInfo, and each branch connection it returns
            // becomes an end in lastConnectInfos. subFirstConnectInfos stays empty.
            int addedCount;
            NumberingConnectInfo useConnectInfo;

            useConnectInfo = null;
            EntityKey itemKey = numberingItem.ItemKey;
            numberingItems[itemKey] = numberingItem;

            itemKey = numberingItem.ItemKey;
            this.firstItemKey = itemKey;

            NumberingConnectInfo connectInfo = null;

            // When TryGetParentConnectInfo fails, firstConnectInfo stays null, and
            // EdgeConnectInfos will then start with a null entry.
            if (numberingItem.TryGetParentConnectInfo(ref connectInfo))
            {
                firstConnectInfo = connectInfo;
            }

            // The test is true when BranchConnectCount is 1 or more. With 0 branches
            // lastConnectInfos stays empty, and the do-while below never runs on an item without
            // branches.
            if (-1 < numberingItem.BranchConnectCount - 1)
            {
                addedCount = 0;

                do
                {
                    useConnectInfo = null;
                    // Indices whose TryGetBranchConnectInfo fails are skipped. Example: with 3
                    // branches where index 1 fails, lastConnectInfos holds the infos for indices 0
                    // and 2 in that order.
                    if (numberingItem.TryGetBranchConnectInfo(addedCount, ref useConnectInfo))
                    {
                        lastConnectInfos.Add(useConnectInfo);
                    }

                    addedCount = addedCount + 1;
                }
                while (addedCount < numberingItem.BranchConnectCount);
            }
            GC.KeepAlive(this);
        }

        /// <summary>
        /// ブロック情報取得
        /// </summary>
        public NumberingBlock()
        {
        }

        /// <summary>
        /// グループブロックキー
        /// </summary>
        public EntityKey BlockKey
        {
            get
            {
                // The block key is the first item's key. After RemoveItem takes out the first
                // item, this key no longer names a stored item.
                return firstItemKey;
            }
        }

        /// <summary>
        /// 先端に続くアイテム情報
        /// </summary>
        public NumberingItem FirstItem
        {
            get
            {
                bool isGetFinded;
                EntityKey firstItemKey1;
                NumberingItem numberingItem = null;

                firstItemKey1 = firstItemKey;
                // Returns null when firstItemKey has no entry, as after RemoveItem took out the
                // first item. GetSortedNumberingItems and the duplicate checks start from this
                // value.
                isGetFinded = numberingItems.TryGetValue(firstItemKey1, out numberingItem);
                GC.KeepAlive(this);
                if (isGetFinded == false)
                {
                    return null;
                }
                return numberingItem;
            }
        }

        /// <summary>
        /// ルートアイテム情報
        /// </summary>
        public NumberingItem RouteItem
        {
            get
            {
                EntityKey entityKey;

                // Returns the first item the dictionary enumerates that implements
                // INumberingRoute. With several route items, the one returned depends on that
                // enumeration order; null means the block has none.
                foreach (EntityKey itemEntityKey in numberingItems.Keys)
                {
                    if (numberingItems[itemEntityKey] is INumberingRoute)
                    {
                        entityKey = itemEntityKey;
                        {
                            NumberingItem r = numberingItems[entityKey];
                            GC.KeepAlive(this);
                            return r;
                        }
                    }
                }
                GC.KeepAlive(this);
                return null;
            }
        }

        /// <summary>
        /// 接続情報取得
        /// </summary>
        public NumberingConnectInfo FirstConnectInfo
        {
            get
            {
                return firstConnectInfo;
            }
        }

        /// <summary>
        /// 先端の支線の最初に続く経路情報取得
        /// </summary>
        /// <param name="index"></param>
        /// <returns></returns>
        public NumberingConnectInfo get_SubFirstConnectInfo(int index)
        {
            int lastIndex;

            // Out-of-range indices, negative or not below the count, give null instead of
            // throwing.
            lastIndex = subFirstConnectInfos.Count;

            if (index >= 0)
            {
                if (index < lastIndex)
                {
                    var connectInfo = subFirstConnectInfos[index];
                    GC.KeepAlive(this);
                    return connectInfo;
                }
            }
            GC.KeepAlive(this);
            return null;
        }

        /// <summary>
        /// 先端の支線の最初に続く経路情報の数
        /// </summary>
        public int SubFirstConnectInfoCount
        {
            get
            {
                int r = subFirstConnectInfos.Count;
                GC.KeepAlive(this);
                return r;
            }
        }

        /// <summary>
        /// 先端の支線の最初に続く経路情報のリスト
        /// </summary>
        public IList<NumberingConnectInfo> SubFirstConnectInfos
        {
            get
            {
                // Returns the block's own list, not a copy, so adding or removing through it
                // changes what IsFirstConnectInfo, EdgeConnectInfos and GetSortedNumberingItems
                // see.
                return subFirstConnectInfos;
            }
        }

        /// <summary>
        ///  最後の経路から分岐した離れ先の経路情報取得
        /// </summary>
        public NumberingConnectInfo get_LastConnectInfo(int index)
        {
            int lastIndex;

            // Same bounds rule as get_SubFirstConnectInfo: any index outside 0 to count minus 1
            // gives null.
            lastIndex = lastConnectInfos.Count;

            if (index >= 0)
            {
                if (index < lastIndex)
                {
                    var connectInfo = lastConnectInfos[index];
                    GC.KeepAlive(this);
                    return connectInfo;
                }
            }
            GC.KeepAlive(this);
            return null;
        }

        /// <summary>
        /// 最後の経路から分岐した離れ先の経路情報のリスト
        /// </summary>
        public IList<NumberingConnectInfo> LastConnectInfos
        {
            get
            {
                // Also the live list. FlushCacheAttributes clears and refills this same object, so
                // a reference taken earlier sees those changes.
                return lastConnectInfos;
            }
        }

        /// <summary>
        /// 最後の経路から分岐した離れ先の経路情報の数
        /// </summary>
        public int LastConnectInfoCount
        {
            get
            {
                int r = lastConnectInfos.Count;
                GC.KeepAlive(this);
                return r;
            }
        }

        /// <summary>
        /// 最後の経路は複数か取得
        /// </summary>
        public bool IsLastItemMultiple
        {
            [return: MarshalAs(UnmanagedType.U1)]
            get
            {
                // Two or more recorded ends give true; zero or one give false.
                if (lastConnectInfos.Count < 2)
                {
                    GC.KeepAlive(this);
                    return false;
                }
                GC.KeepAlive(this);
                return true;
            }
        }

        /// <summary>
        /// 先端の支線の最初に続く経路情報のリスト
        /// </summary>
        public IList<NumberingConnectInfo> EdgeConnectInfos
        {
            get
            {
                // Builds a fresh list on each call in a fixed order: firstConnectInfo at index 0
                // even when it is null, then the sub-first infos, then the last infos.
                // IsFirstConnectInfo tells the first two groups apart from the third, which is how
                // GenerateExpandBlockForUnitDuplicate splits them.
                List<NumberingConnectInfo> r = new List<NumberingConnectInfo>();
                r.Add(firstConnectInfo);
                r.AddRange(subFirstConnectInfos);
                r.AddRange(lastConnectInfos);
                GC.KeepAlive(this);
                return r;
            }
        }

        #region アイテム情報準備関数

        /// <summary>
        /// 登録済みアイテム情報を検索(要素キー指定)
        /// </summary>
        /// <param name="itemKey">要素キー</param>
        /// <returns>アイテム情報を返す</returns>
        public NumberingItem this[EntityKey itemKey]
        {
            get
            {
                bool isGetFinded;
                NumberingItem numberingItem = null;

                // Looks only at item keys. An entity that an item covers without being its key
                // gives null here, unlike TryGetNumberingItemAtEntityKey.
                isGetFinded = numberingItems.TryGetValue(itemKey, out numberingItem);
                GC.KeepAlive(this);
                if (isGetFinded == false)
                {
                    return null;
                }
                return numberingItem;
            }
        }

        /// <summary>
        /// 対象管要素キー集合取得
        /// </summary>
        public EntityKeys ItemKeys
        {
            get
            {
                // Copies the item keys into a new EntityKeys, so the caller can change it without
                // touching the block. The order follows dictionary enumeration.
                EntityKeys itemKeys = new EntityKeys();

                foreach (EntityKey itemKey in numberingItems.Keys)
                {
                    itemKeys.Add(itemKey);
                }

                GC.KeepAlive(this);
                return itemKeys;
            }
        }

        /// <summary>
        /// 管単体の要素キーリスト
        /// </summary>
        public EntityKeySet EntityKeySet
        {
            get
            {
                // Unions the EntityKeySet of every item, so the result can hold more keys than the
                // block has items when an item covers several entities. Membership in this set
                // decides, in FlushCacheAttributes and CreateMergeBlock, whether a connection
                // leads inside or outside the block.
                EntityKeySet entityKeySet = new EntityKeySet();

                foreach (NumberingItem numberingItem in numberingItems.Values)
                {
                    entityKeySet.AddRange(numberingItem.EntityKeySet);
                }

                GC.KeepAlive(this);
                return entityKeySet;
            }
        }

        /// <summary>
        /// 一筆書きブロック情報の探索
        /// </summary>
        /// <param name="entityKey">要素キー</param>
        /// <param name="numberingItem">見つかった場合に一筆書きブロック情報が返る</param>
        /// <returns>見つからなかった場合にfalseが返る</returns>
        [return: MarshalAs(UnmanagedType.U1)]
        public bool TryGetNumberingItemAtEntityKey(EntityKey entityKey, ref NumberingItem numberingItem)
        {
            bool isFinded;

            // Tries the direct item key first. On a miss TryGetValue leaves numberingItem null,
            // and the loop then scans each item's EntityKeySet, returning the first item that
            // covers the key.
            isFinded = numberingItems.TryGetValue(entityKey, out numberingItem);
            GC.KeepAlive(this);
            if (isFinded == true)
            {
                return true;
            }

            foreach (NumberingItem tempNumberingItem in numberingItems.Values)
            {
                if (tempNumberingItem.EntityKeySet.Contains(entityKey))
                {
                    numberingItem = tempNumberingItem;
                    GC.KeepAlive(this);
                    return true;
                }
            }
            // numberingItem is null here, since the failed TryGetValue reset it and no covering
            // item was found.
            return false;
        }

        /// <summary>
        /// 一筆書きアイテム情報の探索
        /// </summary>
        /// <param name="EntityKey">要素キー</param>
        /// <param name="numberingItem">見つかった場合に一筆書きブロック情報が返る</param>
        /// <returns>見つからなかった場合にfalseが返る</returns>
        [return: MarshalAs(UnmanagedType.U1)]
        public bool TryGetNumberingItem(EntityKey entityKey, ref NumberingItem numberingItem)
        {
            // Unlike TryGetNumberingItemAtEntityKey, this does not look into items' EntityKeySet.
            // A miss sets numberingItem to null.
            return numberingItems.TryGetValue(entityKey, out numberingItem);
        }

        /// <summary>
        /// 対象の要素キーを所有しているかチェック
        /// </summary>
        /// <param name="EntityKey">要素キー</param>
        [return: MarshalAs(UnmanagedType.U1)]
        public bool ContainsItem(EntityKey entityKey)
        {
            // Matches item keys only, not the other entity keys an item covers.
            return numberingItems.ContainsKey(entityKey);
        }

        /// <summary>
        /// 新しいアイテムを追加
        /// </summary>
        private void AddItem(NumberingItem numberingItem)
        {
            // Overwrites any item already stored under the same key, so adding twice keeps the
            // later item.
            EntityKey itemEntityKey = numberingItem.ItemKey;
            numberingItems[itemEntityKey] = numberingItem;
        }

        /// <summary>
        /// アイテムを削除
        /// </summary>
        private void RemoveItem(EntityKey entityKey)
        {
            // Dictionary.Remove on a missing key does nothing. When the removed key was the first
            // item's, firstItemKey is reset so FirstItem stops returning the removed item.
            numberingItems.Remove(entityKey);

            if (firstItemKey == entityKey)
            {
                firstItemKey = EntityKey.Empty;
            }
        }

        /// <summary>
        /// 先端アイテムキーを設定する
        /// </summary>
        /// <param name="firstItemKey">保存する先端アイテム要素キー</param>
        private void SetFirstItemKey(EntityKey firstItemKey)
        {
            // Only the key changes; firstConnectInfo is not updated to match.
            this.firstItemKey = firstItemKey;
        }

        /// <summary>
        /// 指定された経路情報が1番目の経路置きと等しいかチェック
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        public bool IsFirstConnectInfo(NumberingConnectInfo connectInfo)
        {
            // firstConnectInfo is compared by reference, while the sub-first list is searched with
            // List.Contains, which compares with Equals. A match in either place counts as a start
            // edge.
            if ((object)firstConnectInfo == (object)connectInfo || subFirstConnectInfos.Contains(connectInfo))
            {
                GC.KeepAlive(this);
                return true;
            }

            GC.KeepAlive(this);
            return false;
        }

        /// <summary>
        /// 指定された経路情報が最後の経路置きと等しいかチェック
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        public bool IsLastConnectInfo(NumberingConnectInfo connectInfo)
        {
            // A connection counts as an end only when it is in lastConnectInfos as it stands now;
            // FlushCacheAttributes and CreateMergeBlock change this list.
            bool r = lastConnectInfos.Contains(connectInfo);
            GC.KeepAlive(this);
            return r;
        }
        #endregion

        #region ブロック合流アイテム

        /// <summary>
        /// Collects the edge connections of numberingBlock1 that lead into numberingBlock2. An edge
        /// is taken when its NextEntityKey is among block 2's entity keys and its owner entity
        /// resolves to an item of block 1. Each taken edge maps to a flag that is true unless its
        /// owner is a wedge route item reached through a NumberingWedgeConnectInfo, or a tee, cross
        /// or multi-joint item reached through a chained connection with ChainedNo 3 or more. An
        /// empty result means block 1 has no edge into block 2.
        /// </summary>
        private static Dictionary<NumberingConnectInfo, bool> CreateMergeBlock_GetNotEdgeConnectInfos(NumberingBlock numberingBlock1, NumberingBlock numberingBlock2)
        {
            NumberingItem numberingItem = null;

            EntityKeySet block2EntityKeySet = numberingBlock2.EntityKeySet;
            Dictionary<NumberingConnectInfo, bool> mergeEdgeConnectInfos = new Dictionary<NumberingConnectInfo, bool>();

            foreach (NumberingConnectInfo connectInfo in numberingBlock1.EdgeConnectInfos)
            {
                EntityKey nextEntityKey = connectInfo.NextEntityKey;

                // Edges that leave toward entities outside block 2 are not part of the join and
                // are skipped.
                if (block2EntityKeySet.Contains(nextEntityKey) == false)
                {
                    continue;
                }
                numberingItem = null;
                EntityKey blockEntityKey = connectInfo.OwnerEntityKey;

                // The owner is looked up through covered entity keys too; an owner not in block 1
                // drops the edge.
                if (numberingBlock1.TryGetNumberingItemAtEntityKey(blockEntityKey, ref numberingItem) == false)
                {
                    continue;
                }
                bool result = true;

                // Items that are not tee, cross or multi-joint reach this branch; among them only
                // wedge route items can get false.
                if (typeof(INumberingTee).IsInstanceOfType(numberingItem) == false
                    && typeof(INumberingCross).IsInstanceOfType(numberingItem) == false
                    && typeof(INumberingMultiJoint).IsInstanceOfType(numberingItem) == false)
                {
                    if (typeof(INumberingRouteWithWedge).IsInstanceOfType(numberingItem))
                    {
                        if (connectInfo is NumberingWedgeConnectInfo)
                        {
                            result = false;
                        }
                    }
                }
                else
                {
                    NumberingChainedConnectInfo chainedConnectInfo = connectInfo as NumberingChainedConnectInfo;

                    if (chainedConnectInfo != null)
                    {
                        // Example: ChainedNo 2 keeps true, and ChainedNo 3 gives false;
                        // connections that are not chained keep true.
                        result = result && chainedConnectInfo.ChainedNo < 3;
                    }
                }
                mergeEdgeConnectInfos[connectInfo] = result;
            }
            return mergeEdgeConnectInfos;
        }

        /// <summary>
        /// Joins two touching blocks into a new block, returning null when block 1 has no edge into
        /// block 2. It removes the joining edges from both inputs' last and sub-first lists, which
        /// changes the input blocks themselves, copies all items of both into the result, picks
        /// which block supplies the head, and lists the other block's head connection among the
        /// sub-first infos. The result's lastConnectInfos start empty and are rebuilt by
        /// FlushCacheAttributes after CheckValidInstance.
        /// </summary>
        private static NumberingBlock CreateMergeBlock(NumberingBlock numberingBlock1, NumberingBlock numberingBlock2)
        {
            NumberingBlock result;
            int leftSubInfoVisibleCount, index, rightSubInfoVisibleCount;
            int leftIndex;

            Dictionary<NumberingConnectInfo, bool> block1NotEdgeConnectInfos = CreateMergeBlock_GetNotEdgeConnectInfos(numberingBlock1, numberingBlock2);

            if (block1NotEdgeConnectInfos.Count == 0)
            {
                // No edge of block 1 leads into block 2, so the caller keeps its own block.
                return null;
            }

            // Computed in the other direction too, since block 2's own edges into block 1 must be
            // dropped from block 2's lists.
            Dictionary<NumberingConnectInfo, bool> block2NotEdgeConnectInfos = CreateMergeBlock_GetNotEdgeConnectInfos(numberingBlock2, numberingBlock1);

            rightSubInfoVisibleCount = 0;
            index = 0;

            if (0 < numberingBlock1.LastConnectInfoCount)
            {
                do
                {
                    bool rightBlockNotEdgeConnectInfo = false;

                    if (block1NotEdgeConnectInfos.TryGetValue(numberingBlock1.LastConnectInfos[index], out rightBlockNotEdgeConnectInfo) == true)
                    {
                        // After RemoveAt, the next element shifts into this slot, so the index
                        // steps back and the increment below revisits the same position; the loop
                        // bound rereads the shrinking count. Example: [a,b,c] with a and b joining
                        // checks index 0 three times and leaves [c].
                        numberingBlock1.lastConnectInfos.RemoveAt(index);
                        index = index - 1;
                    }
                    index = index + 1;
                }
                while (index < numberingBlock1.LastConnectInfoCount);
            }
            leftIndex = 0;

            if (0 < numberingBlock1.SubFirstConnectInfoCount)
            {
                do
                {
                    bool rightBlockNotEdgeConnectInfo = false;

                    if (block1NotEdgeConnectInfos.TryGetValue(numberingBlock1.SubFirstConnectInfos[leftIndex], out rightBlockNotEdgeConnectInfo) == true)
                    {
                        // rightSubInfoVisibleCount counts block 1's sub-first edges that lead into
                        // block 2; it feeds the head choice below.
                        rightSubInfoVisibleCount = rightSubInfoVisibleCount + 1;
                        numberingBlock1.subFirstConnectInfos.RemoveAt(leftIndex);
                        leftIndex = leftIndex - 1;
                    }
                    leftIndex = leftIndex + 1;
                }
                while (leftIndex < numberingBlock1.SubFirstConnectInfoCount);
            }
            leftSubInfoVisibleCount = 0;
            index = 0;

            if (0 < numberingBlock2.LastConnectInfoCount)
            {
                do
                {
                    bool rightBlockNotEdgeConnectInfo = false;

                    if (block2NotEdgeConnectInfos.TryGetValue(numberingBlock2.LastConnectInfos[index], out rightBlockNotEdgeConnectInfo) == true)
                    {
                        // Same removal pattern for block 2's ends that lead into block 1.
                        numberingBlock2.lastConnectInfos.RemoveAt(index);
                        index = index - 1;
                    }
                    index = index + 1;
                }
                while (index < numberingBlock2.LastConnectInfoCount);
            }
            leftIndex = 0;

            if (0 < numberingBlock2.SubFirstConnectInfoCount)
            {
                do
                {
                    bool rightBlockNotEdgeConnectInfo = false;

                    if (block2NotEdgeConnectInfos.TryGetValue(numberingBlock2.SubFirstConnectInfos[leftIndex], out rightBlockNotEdgeConnectInfo) == true)
                    {
                        // leftSubInfoVisibleCount counts block 2's sub-first edges that lead into
                        // block 1.
                        leftSubInfoVisibleCount = leftSubInfoVisibleCount + 1;
                        numberingBlock2.subFirstConnectInfos.RemoveAt(leftIndex);
                        leftIndex = leftIndex - 1;
                    }
                    leftIndex = leftIndex + 1;
                }
                while (leftIndex < numberingBlock2.SubFirstConnectInfoCount);
            }

            result = new NumberingBlock();

            foreach (EntityKey key1 in numberingBlock1.numberingItems.Keys)
            {
                // Items are shared, not cloned. When both blocks hold the same key, the block 2
                // entry written next replaces block 1's.
                result.numberingItems[key1] = numberingBlock1.numberingItems[key1];
            }

            foreach (EntityKey key2 in numberingBlock2.numberingItems.Keys)
            {
                result.numberingItems[key2] = numberingBlock2.numberingItems[key2];
            }

            bool isBlock1First;

            // With equal counts, the block whose first item has the smaller EntityID leads, and
            // ties go to block 1. Otherwise, block 2 leads when block 1 had more sub-first edges
            // into it. Example: rightSubInfoVisibleCount 2 and leftSubInfoVisibleCount 0 make
            // block 2 the head; counts 0 and 0 with first IDs 15 and 9 also make block 2 the head.
            if (leftSubInfoVisibleCount == rightSubInfoVisibleCount)
            {
                isBlock1First = numberingBlock1.firstItemKey.EntityID <= numberingBlock2.firstItemKey.EntityID;
            }
            else if (rightSubInfoVisibleCount > leftSubInfoVisibleCount)
            {
                isBlock1First = false;
            }
            else
            {
                // Reached only when leftSubInfoVisibleCount exceeds rightSubInfoVisibleCount,
                // which is at least 0, so this is always true and block 1 leads.
                isBlock1First = 0 < leftSubInfoVisibleCount;
            }

            if (isBlock1First)
            {
                result.firstItemKey = numberingBlock1.firstItemKey;
                result.firstConnectInfo = numberingBlock1.firstConnectInfo;
                result.subFirstConnectInfos.AddRange(numberingBlock1.subFirstConnectInfos);
                // The non-head block's first connection becomes one more start edge, placed
                // between the head's own sub-first infos and the other block's.
                result.subFirstConnectInfos.Add(numberingBlock2.firstConnectInfo);
                result.subFirstConnectInfos.AddRange(numberingBlock2.subFirstConnectInfos);
            }
            else
            {
                result.firstItemKey = numberingBlock2.firstItemKey;
                result.firstConnectInfo = numberingBlock2.firstConnectInfo;
                result.subFirstConnectInfos.AddRange(numberingBlock2.subFirstConnectInfos);
                result.subFirstConnectInfos.Add(numberingBlock1.firstConnectInfo);
                result.subFirstConnectInfos.AddRange(numberingBlock1.subFirstConnectInfos);
            }
            // CheckValidInstance throws when an item reports a null connection, before
            // FlushCacheAttributes reads NextEntityKey from each connection.
            result.CheckValidInstance();
            result.FlushCacheAttributes();
            return result;
        }
        #endregion

        /// <summary>
        /// ブロック内の経路情報を更新
        /// </summary>
        private void FlushCacheAttributes()
        {
            // Rebuilds lastConnectInfos from scratch while walking items in
            // GetSortedNumberingItems order. A branch connection becomes an end when it is not a
            // start edge and its NextEntityKey is outside the block's entity set. Branch 0 ends
            // come first in item order, then every other branch end, collected in
            // tempConnectInfos. When nothing qualifies, two fallback passes each take at most one
            // outgoing branch connection, even a start edge, and move it from subFirstConnectInfos
            // to lastConnectInfos.
            int index;
            NumberingConnectInfo nextTempConnectInfo = null, releaseConnectInfo;
            NumberingConnectInfo leftovedConnectInfo;
            NumberingConnectInfo useConnectInfo;

            releaseConnectInfo = null;
            leftovedConnectInfo = null;
            useConnectInfo = null;
            nextTempConnectInfo = null;

            lastConnectInfos.Clear();
            // Read once before the loops. A connection whose NextEntityKey is in this set stays
            // inside the block and never becomes an end.
            EntityKeySet entityKeySet = this.EntityKeySet;

            // Items that are not reachable from the first item or a sub-first owner are missing
            // from this list, so their connections are not considered.
            List<NumberingItem> sortedItems = this.GetSortedNumberingItems();
            List<NumberingConnectInfo> tempConnectInfos = new List<NumberingConnectInfo>();

            foreach (var item in sortedItems)
            {
                nextTempConnectInfo = null;

                if (item.TryGetBranchConnectInfo(0, ref nextTempConnectInfo))
                {
                    if (IsFirstConnectInfo(nextTempConnectInfo) == false)
                    {
                        if (entityKeySet.Contains(nextTempConnectInfo.NextEntityKey) == false)
                        {
                            lastConnectInfos.Add(nextTempConnectInfo);
                        }
                    }
                }

                // Branches from index 1 up are gathered separately so they land after every branch
                // 0 end.
                index = 1;

                if (1 < item.BranchConnectCount)
                {
                    do
                    {
                        releaseConnectInfo = null;

                        if (item.TryGetBranchConnectInfo(index, ref releaseConnectInfo))
                        {
                            if (this.IsFirstConnectInfo(releaseConnectInfo) == false)
                            {
                                if (entityKeySet.Contains(releaseConnectInfo.NextEntityKey) == false)
                                {
                                    tempConnectInfos.Add(releaseConnectInfo);
                                }
                            }
                        }
                        index = index + 1;
                    }
                    while (index < item.BranchConnectCount);
                }
            }

            // Example: items A then B, where A has ends on branches 0 and 1 and B has an end on
            // branch 0, give [A0, B0, A1].
            lastConnectInfos.AddRange(tempConnectInfos);

            // Fallback for when every outgoing branch was also a start edge. The block still gets
            // an end, and the chosen connection leaves the start list so it is not both.
            if (lastConnectInfos.Count == 0)
            {
                // First fallback: branch 0 of the earliest sorted item whose branch 0 leaves the
                // block.
                foreach (NumberingItem item in sortedItems)
                {
                    leftovedConnectInfo = null;

                    if (item.TryGetBranchConnectInfo(0, ref leftovedConnectInfo) == true)
                    {
                        if (entityKeySet.Contains(leftovedConnectInfo.NextEntityKey) == false)
                        {
                            lastConnectInfos.Add(leftovedConnectInfo);
                            subFirstConnectInfos.Remove(leftovedConnectInfo);
                            break;
                        }
                    }
                }

                // Second fallback scans branches from index 1 up and stops after the first item
                // once lastConnectInfos is non-empty. If the first fallback already found an end,
                // at most one more can be added here, from the first sorted item.
                foreach (NumberingItem item in sortedItems)
                {
                    index = 1;

                    if (1 < item.BranchConnectCount)
                    {
                        do
                        {
                            useConnectInfo = null;

                            if (item.TryGetBranchConnectInfo(index, ref useConnectInfo) == true)
                            {
                                if (entityKeySet.Contains(useConnectInfo.NextEntityKey) == false)
                                {
                                    lastConnectInfos.Add(useConnectInfo);
                                    subFirstConnectInfos.Remove(useConnectInfo);
                                    break;
                                }
                            }
                            index = index + 1;
                        }
                        while (index < item.BranchConnectCount);
                    }

                    if (lastConnectInfos.Count > 0)
                    {
                        break;
                    }
                }
            }
            GC.KeepAlive(this);
        }

        /// <summary>
        /// 親に連続する１番目アイテム取得
        /// </summary>
        /// <param name="itemKey">指定アイテム</param>
        /// <returns>１番目アイテムを返す</returns>
        private NumberingItem GetNextParentNumberingItem(EntityKey itemKey)
        {
            // Follows the item's parent connection to its NextEntityKey and resolves that to an
            // item of this block, also through covered entity keys. Null means the item is not
            // here, has no parent connection, or its parent side leads outside the block.
            NumberingItem result;
            NumberingConnectInfo parentConnectInfo = null;

            result = null;

            bool isItemFinded;
            NumberingItem numberingItem = null;

            isItemFinded = numberingItems.TryGetValue(itemKey, out numberingItem);
            GC.KeepAlive(this);

            if (isItemFinded == false)
            {
                return null;
            }

            parentConnectInfo = null;

            if (numberingItem.TryGetParentConnectInfo(ref parentConnectInfo) == false)
            {
                GC.KeepAlive(this);
                return null;
            }
            result = null;
            EntityKey useEntityKey = parentConnectInfo.NextEntityKey;

            if (TryGetNumberingItemAtEntityKey(useEntityKey, ref result) == false)
            {
                GC.KeepAlive(this);
                return null;
            }
            return result;
        }

        /// <summary>
        /// 支線に連続するアイテム取得
        /// </summary>
        /// <param name="itemKey">指定アイテム</param>
        /// <returns>支線に連続するアイテムを返す</returns>
        private List<NumberingItem> GetNextBranchNumberingItems(EntityKey itemKey)
        {
            // Resolves each branch connection of the item, in branch index order, to the item of
            // this block at its NextEntityKey. Connections leading outside are dropped, so the
            // list can be shorter than BranchConnectCount. Two branches reaching the same item
            // list it twice, and an unknown item key gives an empty list.
            int index;
            NumberingItem numberingItem = null;
            List<NumberingItem> result;
            NumberingItem tempNumberingItem;
            NumberingConnectInfo branchConnectInfo = null;

            tempNumberingItem = null;
            result = new List<NumberingItem>();
            numberingItem = null;
            bool isItemFinded = numberingItems.TryGetValue(itemKey, out numberingItem);

            GC.KeepAlive(this);

            if (isItemFinded == false)
            {
                return result;
            }
            index = 0;

            if (0 < numberingItem.BranchConnectCount)
            {
                do
                {
                    branchConnectInfo = null;
                    if (numberingItem.TryGetBranchConnectInfo(index, ref branchConnectInfo))
                    {
                        tempNumberingItem = null;

                        if (TryGetNumberingItemAtEntityKey(branchConnectInfo.NextEntityKey, ref tempNumberingItem))
                        {
                            result.Add(tempNumberingItem);
                        }
                    }
                    index = index + 1;
                }
                while (index < numberingItem.BranchConnectCount);
            }
            GC.KeepAlive(this);
            return result;
        }

        /// <summary>
        /// 番号順に並べて取得
        /// </summary>
        public List<NumberingItem> GetSortedNumberingItems()
        {
            // Orders items for numbering. Starting from FirstItem, each step appends an item and
            // continues at once with its first forward neighbour, queueing the others to resume
            // after the current chain ends. After that region, the same walk restarts from the
            // owner item of each sub-first connection in list order. passedItemKeys is shared by
            // all walks, so each item appears once, and items reached from no start are left out.
            Queue<NumberingItem> nextNumberingItemQueue;
            NumberingItem numberingItem, nextShowItem;
            List<NumberingItem> addedItemList;
            EntityKeySet passedItemKeys;

            passedItemKeys = new EntityKeySet();
            addedItemList = new List<NumberingItem>();
            nextNumberingItemQueue = new Queue<NumberingItem>();

            // The queue starts with one entry, so the outer do-while runs at least once.
            nextNumberingItemQueue.Enqueue(this.FirstItem);

            if (nextNumberingItemQueue.Count > 0)
            {
                do
                {
                    nextShowItem = nextNumberingItemQueue.Dequeue();

                    do
                    {
                        // Follows one chain: AddItemList returns the next item to take, or null
                        // when the chain reaches an item already listed or has no forward
                        // neighbour.
                        nextShowItem = GetSortedNumberingItems_AddItemList(nextShowItem, passedItemKeys, addedItemList, nextNumberingItemQueue);
                    }
                    while (nextShowItem != null);
                }
                while (nextNumberingItemQueue.Count > 0);
            }
            NumberingItem numberingItem1 = null;

            foreach (NumberingConnectInfo subConnectInfo in subFirstConnectInfos)
            {
                numberingItem1 = null;
                EntityKey ownerEntityKey = subConnectInfo.OwnerEntityKey;

                // Sub-first owners are found through covered entity keys too. An owner that is
                // already listed is dropped by the passed check on its first step.
                if (TryGetNumberingItemAtEntityKey(ownerEntityKey, ref numberingItem1))
                {
                    nextNumberingItemQueue.Enqueue(numberingItem1);

                    if (nextNumberingItemQueue.Count > 0)
                    {
                        do
                        {
                            numberingItem = nextNumberingItemQueue.Dequeue();

                            do
                            {
                                numberingItem = GetSortedNumberingItems_AddItemList(numberingItem, passedItemKeys, addedItemList, nextNumberingItemQueue);
                            }
                            while (numberingItem != null);
                        }
                        while (nextNumberingItemQueue.Count > 0);
                    }
                }
            }
            return addedItemList;
        }

        /// <summary>
        /// Appends numberingItem unless it is already listed, marks it passed and picks the next
        /// step among its branch neighbours inside the block. The first neighbour kept is returned
        /// to continue the chain, and later ones are queued. When the item has two or more branch
        /// connections, a neighbour whose own branch connections point back at this item is
        /// skipped.
        /// </summary>
        private NumberingItem GetSortedNumberingItems_AddItemList(NumberingItem numberingItem, EntityKeySet passedItemKeys, List<NumberingItem> addedItemList, Queue<NumberingItem> nextNumberingItemQueue)
        {
            NumberingItem result;
            int index;

            NumberingConnectInfo connectInfo = null;

            result = null;
            EntityKey entityKey = numberingItem.ItemKey;

            // Returning null ends the current chain; this is how repeat visits, and queued items
            // that were listed meanwhile, are dropped.
            if (passedItemKeys.Contains(entityKey))
            {
                GC.KeepAlive(this);
                return null;
            }

            addedItemList.Add(numberingItem);
            EntityKey itemEntityKey = numberingItem.ItemKey;
            passedItemKeys.Add(itemEntityKey);

            foreach (NumberingItem numberingItem1 in this.GetNextBranchNumberingItems(numberingItem.ItemKey))
            {
                bool isBackConnect = false;

                // The back-connection test runs only on items with two or more branches; on
                // single-branch items every neighbour is kept.
                if (numberingItem.BranchConnectCount >= 2)
                {
                    index = 0;

                    if (0 < numberingItem1.BranchConnectCount)
                    {
                        do
                        {
                            connectInfo = null;

                            if (numberingItem1.TryGetBranchConnectInfo(index, ref connectInfo))
                            {
                                EntityKey itemKey = numberingItem.ItemKey;

                                // A branch of the neighbour that leads to this item's key marks
                                // the neighbour as connecting back, so it is not walked from here.
                                if (connectInfo.NextEntityKey == itemKey)
                                {
                                    isBackConnect = true;
                                    break;
                                }
                            }
                            index = index + 1;
                        }
                        while (index < numberingItem1.BranchConnectCount);
                    }
                }

                if (isBackConnect)
                {
                    continue;
                }

                // Example: A with neighbours B and C, neither connecting back, adds A, returns B
                // and queues C; C is taken after B's chain ends.
                if (result == null)
                {
                    result = numberingItem1;
                }
                else
                {
                    nextNumberingItemQueue.Enqueue(numberingItem1);
                }
            }
            GC.KeepAlive(this);
            return result;
        }

        #region ブロックを展開生成する機能

        /// <summary>
        /// ルートアイテムに記号化対象アイテムを追加生成する
        /// </summary>
        /// <param name="database">データベース</param>
        /// <returns>作業情報ブロック</returns>
        public NumberingBlock GenerateExpandBlockForRouteDuplicate(Database database)
        {
            // Returns a copy of this block extended around its route item. Items found by
            // NumberingItem.GetNextJoint beyond the route item's parent connection are added, and
            // the last new one becomes the head; items found beyond its branch connection are
            // added, and the last new one supplies the single end. This block is not changed.
            // Without a route item, or when the route item lacks a parent or branch connection,
            // the copy is returned with whatever extension was done up to that point.
            NumberingBlock numberingBlock;

            NumberingItem routeItem;
            EntityKey key;
            NumberingConnectInfo connectInfo;
            List<NumberingItem> leftItems, rightItems;
            NumberingConnectInfo parentConnectInfo, branchConnectInfo;

            parentConnectInfo = null;
            rightItems = null;
            branchConnectInfo = null;

            leftItems = null;
            connectInfo = null;

            // The copy shares the item objects with this block; only its dictionary and lists are
            // new.
            numberingBlock = new NumberingBlock();

            foreach (EntityKey childKey in numberingItems.Keys)
            {
                numberingBlock.numberingItems[childKey] = numberingItems[childKey];
            }
            numberingBlock.firstItemKey = firstItemKey;
            numberingBlock.firstConnectInfo = firstConnectInfo;
            // The lists are copied into the new block's own lists, so later changes to the copy's
            // edges do not touch this block.
            numberingBlock.lastConnectInfos.AddRange(lastConnectInfos);
            numberingBlock.subFirstConnectInfos.AddRange(subFirstConnectInfos);
            routeItem = this.RouteItem;

            if (routeItem == null)
            {
                return numberingBlock;
            }
            parentConnectInfo = null;

            if (routeItem.TryGetParentConnectInfo(ref parentConnectInfo) == false)
            {
                GC.KeepAlive(this);
                return numberingBlock;
            }
            rightItems = null;
            // Called with false for the parent side here and with true for the branch side below.
            NumberingItem.GetNextJoint(false, database, parentConnectInfo, ref rightItems);

            foreach (NumberingItem childItem in rightItems)
            {
                key = childItem.ItemKey;
                bool exist = numberingBlock.numberingItems.ContainsKey(key);

                GC.KeepAlive(numberingBlock);
                // Only new items count. Each one becomes the head and overwrites firstItemKey, so
                // with several new items the last one in rightItems wins; firstConnectInfo changes
                // only when that item has a parent connection.
                if (exist == false)
                {
                    key = childItem.ItemKey;
                    numberingBlock.numberingItems[key] = childItem;
                    key = childItem.ItemKey;
                    numberingBlock.firstItemKey = key;
                    branchConnectInfo = null;

                    if (childItem.TryGetParentConnectInfo(ref branchConnectInfo))
                    {
                        numberingBlock.firstConnectInfo = branchConnectInfo;
                    }
                }
            }
            connectInfo = null;

            // This overload takes no index; the branch connection it yields is the side that is
            // extended next.
            if (routeItem.TryGetBranchConnectInfo(ref connectInfo) == false)
            {
                GC.KeepAlive(this);
                return numberingBlock;
            }
            leftItems = null;
            NumberingItem.GetNextJoint(true, database, connectInfo, ref leftItems);

            foreach (NumberingItem childItem in leftItems)
            {
                key = childItem.ItemKey;
                bool exist = numberingBlock.numberingItems.ContainsKey(key);
                GC.KeepAlive(numberingBlock);

                // Each new item clears the ends and records its own branch connection, so the ends
                // become the branch connection of the last new item, or empty if that item has
                // none.
                if (exist == false)
                {
                    key = childItem.ItemKey;
                    numberingBlock.numberingItems[key] = childItem;
                    numberingBlock.lastConnectInfos.Clear();
                    branchConnectInfo = null;

                    if (childItem.TryGetBranchConnectInfo(ref branchConnectInfo))
                    {
                        numberingBlock.lastConnectInfos.Add(branchConnectInfo);
                    }
                }
            }
            GC.KeepAlive(this);
            return numberingBlock;
        }

        /// <summary>
        /// 単体アイテムに記号化対象アイテムを追加生成する
        /// </summary>
        /// <param name="database">データベース</param>
        /// <returns>作業情報ブロック</returns>
        public NumberingBlock GenerateExpandBlockForUnitDuplicate(Database database)
        {
            // Returns a copy of this block grown by one step past every edge. For each edge in
            // EdgeConnectInfos, NumberingItem.GetNextJoint finds the neighbouring items, which are
            // added, and the edge lists are rebuilt from them. Start edges are replaced by the
            // parent connections of the new items beyond them, and end edges by all branch
            // connections of the new items beyond them. Edges with nothing beyond stay as they
            // were, and the head item becomes the owner of the resulting firstConnectInfo.
            NumberingBlock numberingBlock;
            NumberingConnectInfo edgeConnectInfo;
            NumberingItem useUnitItem;
            int index;
            List<NumberingConnectInfo> newLeftSubInfos, newRightLastInfos;
            NumberingConnectInfo firstParentInfo, tempConnectInfo;
            List<NumberingItem> nextUnitItems = null;
            EntityKey key;
            NumberingConnectInfo firstConnectInfoTemp = null;

            tempConnectInfo = null;

            numberingBlock = new NumberingBlock();

            foreach (EntityKey childKey in numberingItems.Keys)
            {
                numberingBlock.numberingItems[childKey] = numberingItems[childKey];
            }
            numberingBlock.firstItemKey = firstItemKey;
            numberingBlock.firstConnectInfo = firstConnectInfo;
            numberingBlock.lastConnectInfos.AddRange(lastConnectInfos);
            numberingBlock.subFirstConnectInfos.AddRange(subFirstConnectInfos);
            firstParentInfo = numberingBlock.firstConnectInfo;
            newLeftSubInfos = new List<NumberingConnectInfo>();
            newRightLastInfos = new List<NumberingConnectInfo>();

            // EdgeConnectInfos is evaluated once into a fresh list, so adding items inside the
            // loop does not change which edges are visited.
            foreach (NumberingConnectInfo numberingBlockEdgeInfo in numberingBlock.EdgeConnectInfos)
            {
                edgeConnectInfo = numberingBlockEdgeInfo;
                bool isFirstEdge = numberingBlock.IsFirstConnectInfo(edgeConnectInfo);
                nextUnitItems = null;
                // The flag passed is true for end edges and false for start edges.
                NumberingItem.GetNextJoint(isFirstEdge == false, database, edgeConnectInfo, ref nextUnitItems);

                if (nextUnitItems.Count == 0)
                {
                    // An edge with nothing beyond stays. A sub-first edge goes to the new
                    // sub-first list, the head edge is kept through firstParentInfo's starting
                    // value, and an end edge goes to the new ends.
                    if (isFirstEdge)
                    {
                        if (edgeConnectInfo != numberingBlock.firstConnectInfo)
                        {
                            newLeftSubInfos.Add(edgeConnectInfo);
                            continue;
                        }
                        else
                        {
                            continue;
                        }
                    }
                    else
                    {
                        newRightLastInfos.Add(edgeConnectInfo);
                        continue;
                    }
                }

                foreach (NumberingItem numberingItem1 in nextUnitItems)
                {
                    useUnitItem = numberingItem1;
                    key = useUnitItem.ItemKey;
                    // Items are stored even when the key is already present, replacing the stored
                    // object for that key.
                    numberingBlock.numberingItems[key] = useUnitItem;

                    if (isFirstEdge)
                    {
                        firstConnectInfoTemp = null;

                        if (useUnitItem.TryGetParentConnectInfo(ref firstConnectInfoTemp))
                        {
                            // Beyond the head edge, the new item's parent connection becomes the
                            // head; with several items, the last one that has a parent connection
                            // wins. Beyond a sub-first edge, each new item's parent connection
                            // becomes a sub-first edge.
                            if (edgeConnectInfo == numberingBlock.firstConnectInfo)
                            {
                                firstParentInfo = firstConnectInfoTemp;
                            }
                            else
                            {
                                newLeftSubInfos.Add(firstConnectInfoTemp);
                            }
                        }
                    }
                    else
                    {
                        tempConnectInfo = null;
                        index = 0;

                        if (0 < useUnitItem.BranchConnectCount)
                        {
                            do
                            {
                                // Every branch connection of an item beyond an end edge becomes an
                                // end, without checking whether it leads outside the block.
                                if (useUnitItem.TryGetBranchConnectInfo(index, ref tempConnectInfo))
                                {
                                    newRightLastInfos.Add(tempConnectInfo);
                                }
                                index = index + 1;
                            }
                            while (index < useUnitItem.BranchConnectCount);
                        }
                    }
                }
            }
            // firstParentInfo is the old head connection unless a new head was found; its owner
            // becomes firstItemKey so FirstItem matches the head connection.
            numberingBlock.firstConnectInfo = firstParentInfo;
            key = firstParentInfo.OwnerEntityKey;

            numberingBlock.firstItemKey = key;
            // The rebuilt lists replace the copy's lists wholesale, and FlushCacheAttributes is
            // not run on the copy.
            numberingBlock.subFirstConnectInfos = newLeftSubInfos;
            numberingBlock.lastConnectInfos = newRightLastInfos;
            GC.KeepAlive(this);
            return numberingBlock;
        }

        #endregion

        #region 重複チェック機能

        /// <summary>
        /// 対象のブロック情報が属性以外重複しているかチェックを行う
        /// </summary>
        /// <param name="otherNumberingBlock">比較対象のブロック</param>
        /// <returns>同じ物があれば真を返す</returns>
        [return: MarshalAs(UnmanagedType.U1)]
        public bool IsDuplicateAttributeOnly(NumberingClassification numberingClassification, NumberingBlock otherNumberingBlock)
        {
            // Only the item counts are compared, and numberingClassification is not read: equal
            // counts return true, differing counts false. Every other duplicate check calls this
            // first as a quick rejection.
            int otherItemsCount;

            otherItemsCount = otherNumberingBlock.numberingItems.Count;

            if (numberingItems.Count != otherItemsCount)
            {
                GC.KeepAlive(this);
                return false;
            }
            return true;
        }

        /// <summary>
        /// 対象のブロック情報が重複しているかチェックを行う(ログ出力エラー)
        /// </summary>
        /// <param name="otherNumberingBlock">比較対象のブロック</param>
        /// <returns>同じ物があれば真を返す</returns>
        [return: MarshalAs(UnmanagedType.U1)]
        public bool IsDuplicate(NumberingClassification numberingClassification, NumberingBlock otherNumberingBlock, NumberingDebugNotDuplicateDetailInfos debugNotDuplicateDetailInfos)
        {
            // Decides duplication in three stages: the count check, a walk with
            // IsDuplicateFreeAdjustAngle that may collect candidate rotation matrices, and a
            // retest with each candidate fixed through IsDuplicateLockAdjustAngle. Both blocks
            // need a FirstItem whose base offset and plane matrix can be computed; otherwise the
            // answer is false.
            if (IsDuplicateAttributeOnly(numberingClassification, otherNumberingBlock) == false)
            {
                return false;
            }

            Point selfToBaseOffset = new Point();
            Matrix selfToPlaneMatrix = new Matrix();
            List<Matrix> resultAdjustRotateMatrixList;
            Point otherToBaseOffset = new Point();
            Matrix otherToPlaneMatrix = new Matrix();
            Matrix adjustRotateMatrix;

            // Each block's first item supplies the base offset and plane matrix used to place
            // every item of that block during the comparison.
            if (this.FirstItem.TryGetToBaseOffsetAndToPlaneMatrixForDuplicate(ref selfToBaseOffset, ref selfToPlaneMatrix) == false)
            {
                GC.KeepAlive(this);
                return false;
            }

            if (otherNumberingBlock.FirstItem.TryGetToBaseOffsetAndToPlaneMatrixForDuplicate(ref otherToBaseOffset, ref otherToPlaneMatrix) == false)
            {
                GC.KeepAlive(this);
                return false;
            }
            resultAdjustRotateMatrixList = new List<Matrix>();

            if (this.IsDuplicateFreeAdjustAngle(numberingClassification, selfToBaseOffset, selfToPlaneMatrix, otherNumberingBlock, otherToBaseOffset, otherToPlaneMatrix, resultAdjustRotateMatrixList, debugNotDuplicateDetailInfos) == false)
            {
                return false;
            }

            // The first candidate matrix under which the whole locked walk succeeds decides true;
            // later candidates are not tried.
            foreach (Matrix tempAdjustRotateMatrix in resultAdjustRotateMatrixList)
            {
                adjustRotateMatrix = tempAdjustRotateMatrix;

                if (this.IsDuplicateLockAdjustAngle(numberingClassification, selfToBaseOffset, selfToPlaneMatrix, otherNumberingBlock, otherToBaseOffset, otherToPlaneMatrix, adjustRotateMatrix, debugNotDuplicateDetailInfos) == true)
                {
                    GC.KeepAlive(this);
                    return true;
                }
            }

            // No candidate passed. The answer is true only when the free walk succeeded without
            // collecting any matrix. Example: two candidates that both fail give false, while an
            // empty list after a successful free walk gives true.
            bool result = resultAdjustRotateMatrixList.Count == 0;

            GC.KeepAlive(this);
            return result;
        }

        /// <summary>
        /// 対象のブロック情報が重複しているかチェックを行う
        /// </summary>
        /// <param name="otherNumberingBlock">比較対象のブロック</param>
        /// <returns>同じ物があれば真を返す</returns>
        [return: MarshalAs(UnmanagedType.U1)]
        public bool IsDuplicate(NumberingClassification numberingClassification, NumberingBlock otherNumberingBlock)
        {
            // Same check without collecting debug details; null is passed on as
            // debugNotDuplicateDetailInfos.
            return IsDuplicate(numberingClassification, otherNumberingBlock, null);
        }

        /// <summary>
        /// 対象のブロック情報が回転アゴルリズムを一部を使って重複しているかチェックを行う
        /// </summary>
        /// <param name="otherNumberingBlock">比較対象のブロック</param>
        /// <returns>同じ物があれば真を返す</returns>
        [return: MarshalAs(UnmanagedType.U1)]
        public bool IsDuplicateFreeAdjustAngle(NumberingClassification numberingClassification, Point selfToBaseOffset, Matrix selfToPlaneMatrix, NumberingBlock otherNumberingBlock, Point otherToBaseOffset, Matrix otherToPlaneMatrix, List<Matrix> resultAdjustRotateMatrixList, NumberingDebugNotDuplicateDetailInfos debugNotDuplicateDetailInfos)
        {
            // Walks both blocks pairwise from their first items through
            // IsDuplicate_ItemCompareFreeAdjustAngle, recording compared item keys in skipItemKeys
            // and skipOtherItemKeys. Items that walk did not reach are then paired in
            // GetSortedNumberingItems order, each remaining self item with the next remaining
            // other item, and each pair starts a new walk. As soon as an item comparison adds a
            // rotation matrix to resultAdjustRotateMatrixList, the method returns true, leaving
            // the full check to IsDuplicateLockAdjustAngle.
            List<NumberingItem> sortedNumberingItems;
            EntityKeySet skipItemKeys, skipOtherItemKeys;
            int itemsCount;
            int index, otherIndex;
            bool result;
            EntityKey itemKey;
            bool isItemFinded, isOtherItemFinded;
            EntityKey otherItemKey;
            NumberingItem childItem = null, otherChildItem = null;

            if (this.IsDuplicateAttributeOnly(numberingClassification, otherNumberingBlock) == false)
            {
                return false;
            }
            skipItemKeys = new EntityKeySet();
            skipOtherItemKeys = new EntityKeySet();

            result = this.IsDuplicate_ItemCompareFreeAdjustAngle(numberingClassification, null, this.FirstItem, selfToBaseOffset, selfToPlaneMatrix, skipItemKeys, otherNumberingBlock, null, otherNumberingBlock.FirstItem, otherToBaseOffset, otherToPlaneMatrix, skipOtherItemKeys, resultAdjustRotateMatrixList, debugNotDuplicateDetailInfos);

            if (result == false)
            {
                GC.KeepAlive(this);
                return false;
            }

            itemsCount = this.numberingItems.Count;

            // Every item of this block was reached from the first items, so no second pass is
            // needed.
            if (skipItemKeys.Count == itemsCount)
            {
                GC.KeepAlive(this);
                return result;
            }

            sortedNumberingItems = this.GetSortedNumberingItems();
            List<NumberingItem> otherSortedNumberingItems = otherNumberingBlock.GetSortedNumberingItems();
            otherIndex = 0;
            index = 0;

            // When the first walk already produced candidate matrices, the pass is skipped and
            // result, which is true here, is returned.
            if (resultAdjustRotateMatrixList.Count == 0)
            {
                while (skipItemKeys.Count != this.numberingItems.Count)
                {
                    itemKey = sortedNumberingItems[index].ItemKey;

                    // Skips items already compared. index is never reset, so the sorted list is
                    // consumed forward; after a successful walk the same index is revisited and
                    // then skipped, because that item is now in skipItemKeys.
                    if (skipItemKeys.Contains(itemKey))
                    {
                        do
                        {
                            index = index + 1;
                            itemKey = sortedNumberingItems[index].ItemKey;
                        }
                        while (skipItemKeys.Contains(itemKey));
                    }

                    childItem = null;
                    isItemFinded = numberingItems.TryGetValue(itemKey, out childItem);

                    GC.KeepAlive(this);
                    if (isItemFinded == false)
                    {
                        return false;
                    }

                    // The other block is consumed in parallel from its own sorted order, so pairs
                    // are formed by position among the remaining items, not by key.
                    otherItemKey = otherSortedNumberingItems[otherIndex].ItemKey;

                    if (skipOtherItemKeys.Contains(otherItemKey))
                    {
                        do
                        {
                            otherIndex = otherIndex + 1;
                            otherItemKey = otherSortedNumberingItems[otherIndex].ItemKey;
                        }
                        while (skipOtherItemKeys.Contains(otherItemKey));
                    }

                    otherChildItem = null;
                    isOtherItemFinded = otherNumberingBlock.numberingItems.TryGetValue(otherItemKey, out otherChildItem);

                    GC.KeepAlive(this);

                    if (isOtherItemFinded == false)
                    {
                        return false;
                    }

                    // Each leftover pair starts a fresh recursive walk with no previous items,
                    // sharing the same skip sets and matrix list.
                    result = this.IsDuplicate_ItemCompareFreeAdjustAngle(numberingClassification, null, childItem, selfToBaseOffset, selfToPlaneMatrix, skipItemKeys, otherNumberingBlock, null, otherChildItem, otherToBaseOffset, otherToPlaneMatrix, skipOtherItemKeys, resultAdjustRotateMatrixList, debugNotDuplicateDetailInfos);

                    if (result == false)
                    {
                        return false;
                    }

                    // A candidate matrix appeared during this walk, so the remaining items are
                    // left to the locked retest.
                    if (resultAdjustRotateMatrixList.Count != 0)
                    {
                        return result;
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// 対象のブロック情報が回転アゴルリズムを一部を使って重複しているかチェックを行う
        /// </summary>
        /// <param name="otherNumberingBlock">比較対象のブロック</param>
        /// <returns>同じ物があれば真を返す</returns>
        [return: MarshalAs(UnmanagedType.U1)]
        public bool IsDuplicateLockAdjustAngle(NumberingClassification numberingClassification, Point selfToBaseOffset, Matrix selfToPlaneMatrix, NumberingBlock otherNumberingBlock, Point otherToBaseOffset, Matrix otherToPlaneMatrix, Matrix adjustRotateMatrix, NumberingDebugNotDuplicateDetailInfos debugNotDuplicateDetailInfos)
        {
            // Same two-stage walk as IsDuplicateFreeAdjustAngle, but every item comparison uses
            // the given adjustRotateMatrix and no matrices are collected. The second pass
            // therefore runs until every item of this block is in skipItemKeys or a pair fails.
            List<NumberingItem> sortedNumberingItems;
            EntityKeySet skipItemKeys, skipOtherItemKeys;
            int itemsCount;
            int index, otherIndex;
            bool result;
            EntityKey itemKey;
            bool isItemFinded, isOtherItemFinded;
            EntityKey otherItemKey;
            NumberingItem childItem = null, otherChildItem = null;

            if (this.IsDuplicateAttributeOnly(numberingClassification, otherNumberingBlock) == false)
            {
                return false;
            }
            skipItemKeys = new EntityKeySet();
            skipOtherItemKeys = new EntityKeySet();
            result = this.IsDuplicate_ItemCompareLockAdjustAngle(numberingClassification, null, this.FirstItem, selfToBaseOffset, selfToPlaneMatrix, skipItemKeys, otherNumberingBlock, null, otherNumberingBlock.FirstItem, otherToBaseOffset, otherToPlaneMatrix, skipOtherItemKeys, adjustRotateMatrix, debugNotDuplicateDetailInfos);

            if (result == false)
            {
                GC.KeepAlive(this);
                return false;
            }

            itemsCount = this.numberingItems.Count;

            if (skipItemKeys.Count == itemsCount)
            {
                GC.KeepAlive(this);
                return result;
            }

            sortedNumberingItems = this.GetSortedNumberingItems();
            List<NumberingItem> otherSortedNumberingItems = otherNumberingBlock.GetSortedNumberingItems();
            otherIndex = 0;
            index = 0;

            // Each iteration pairs the next uncompared item of each block in sorted order.
            while (skipItemKeys.Count != this.numberingItems.Count)
            {
                itemKey = sortedNumberingItems[index].ItemKey;

                if (skipItemKeys.Contains(itemKey))
                {
                    do
                    {
                        index = index + 1;
                        itemKey = sortedNumberingItems[index].ItemKey;
                    }
                    while (skipItemKeys.Contains(itemKey));
                }
                childItem = null;
                isItemFinded = numberingItems.TryGetValue(itemKey, out childItem);

                GC.KeepAlive(this);

                if (isItemFinded == false)
                {
                    return false;
                }
                // Pairs are formed by position among the remaining sorted items of each block, as
                // in the free walk.
                otherItemKey = otherSortedNumberingItems[otherIndex].ItemKey;

                if (skipOtherItemKeys.Contains(otherItemKey))
                {
                    do
                    {
                        otherIndex = otherIndex + 1;
                        otherItemKey = otherSortedNumberingItems[otherIndex].ItemKey;
                    }
                    while (skipOtherItemKeys.Contains(otherItemKey));
                }
                otherChildItem = null;
                isOtherItemFinded = otherNumberingBlock.numberingItems.TryGetValue(otherItemKey, out otherChildItem);

                GC.KeepAlive(this);
                if (isOtherItemFinded == false)
                {
                    return false;
                }
                // A failing pair makes the whole locked check fail for this matrix.
                result = this.IsDuplicate_ItemCompareLockAdjustAngle(numberingClassification, null, childItem, selfToBaseOffset, selfToPlaneMatrix, skipItemKeys, otherNumberingBlock, null, otherChildItem, otherToBaseOffset, otherToPlaneMatrix, skipOtherItemKeys, adjustRotateMatrix, debugNotDuplicateDetailInfos);

                if (result == false)
                {
                    return false;
                }
            }
            return result;
        }

        /// <summary>
        /// 対象のブロック情報が重複しているかチェックを行う(ItemCompare)
        /// </summary>
        /// <param name="selfPassedItemKeys">比較済み要素キー</param>
        /// <param name="otherNumberingBlock">比較対象のブロック</param>
        /// <param name="otherPassedItemKeys">比較対象の比較済み要素キー</param>
        /// <param name="otherToPlaneMatrix">比較対象の平面変換行列</param>
        /// <returns>同じ物があれば真を返す</returns>
        [return: MarshalAs(UnmanagedType.U1)]
        private bool IsDuplicate_ItemCompareFreeAdjustAngle(NumberingClassification numberingClassification, NumberingItem prevSelfNumberingItem, NumberingItem selfNumberingItem, Point selfToBaseOffset, Matrix selfToPlaneMatrix, EntityKeySet selfPassedItemKeys, NumberingBlock otherNumberingBlock, NumberingItem prevOtherNumberingItem, NumberingItem otherNumberingItem, Point otherToBaseOffset, Matrix otherToPlaneMatrix, EntityKeySet otherPassedItemKeys, List<Matrix> resultAdjustRotateMatrixList, NumberingDebugNotDuplicateDetailInfos debugNotDuplicateDetailInfos)
        {
            // Recursively compares a pair of items and everything reachable from them through
            // branches. A pair where both items were already compared counts as a match, and one
            // where only one side was compared as a mismatch. Otherwise the items themselves must
            // match and have the same number of branch neighbours inside their blocks. Items are
            // marked compared only after their neighbours are matched, or when a matrix was
            // collected, or when they are leaves.
            int index;
            List<NumberingItem> nextSelfItemList;
            NumberingItem nextSelfItem;
            List<NumberingItem> nextOtherItemList;
            NumberingItem nextOtherItem;
            bool isSelfPassed, isOtherPassed;

            isSelfPassed = selfPassedItemKeys.Contains(selfNumberingItem.ItemKey);
            isOtherPassed = otherPassedItemKeys.Contains(otherNumberingItem.ItemKey);

            // Both sides must be at the same stage; already compared on one side but not the other
            // means the shapes differ.
            if (isSelfPassed)
            {
                if (isOtherPassed)
                {
                    GC.KeepAlive(this);
                    return true;
                }
                return false;
            }

            if (isOtherPassed)
            {
                return false;
            }

            // The item-level comparison may add candidate matrices to
            // resultAdjustRotateMatrixList.
            if (selfNumberingItem.IsDuplicateFreeAdjustAngle(numberingClassification, selfToBaseOffset, selfToPlaneMatrix, otherNumberingItem, otherToBaseOffset, otherToPlaneMatrix, resultAdjustRotateMatrixList, debugNotDuplicateDetailInfos) == false)
            {
                GC.KeepAlive(this);
                return false;
            }
            nextSelfItemList = GetNextBranchNumberingItems(selfNumberingItem.ItemKey);
            nextOtherItemList = otherNumberingBlock.GetNextBranchNumberingItems(otherNumberingItem.ItemKey);

            if (nextSelfItemList.Count != nextOtherItemList.Count)
            {
                GC.KeepAlive(this);
                return false;
            }

            // Leaf pair: nothing further to match.
            if (nextSelfItemList.Count == 0)
            {
                selfPassedItemKeys.Add(selfNumberingItem.ItemKey);
                otherPassedItemKeys.Add(otherNumberingItem.ItemKey);
                GC.KeepAlive(this);
                return true;
            }

            // Once any candidate matrix exists, neighbours are not descended here; the pair is
            // marked compared and the rest waits for the locked retest.
            if (resultAdjustRotateMatrixList.Count != 0)
            {
                selfPassedItemKeys.Add(selfNumberingItem.ItemKey);
                otherPassedItemKeys.Add(otherNumberingItem.ItemKey);
                GC.KeepAlive(this);
                return true;
            }

            // Working copies, so matched neighbours can be removed without touching the lists from
            // GetNextBranchNumberingItems.
            List<NumberingItem> selfNextNumberingItems = new List<NumberingItem>();
            selfNextNumberingItems.AddRange(nextSelfItemList);

            List<NumberingItem> otherNextNumberingItems = new List<NumberingItem>();
            otherNextNumberingItems.AddRange(nextOtherItemList);
            index = 0;

            while (index < selfNextNumberingItems.Count)
            {
                nextSelfItem = selfNextNumberingItems[index];
                int index2 = 0;

                while (index2 < otherNextNumberingItems.Count)
                {
                    nextOtherItem = otherNextNumberingItems[index2];
                    bool isPrevItem = false;

                    // The neighbour pair that leads back to the items this call came from counts
                    // as matched without recursing, so the walk does not turn straight back along
                    // the edge it arrived by.
                    if (prevSelfNumberingItem != null)
                    {
                        if (prevSelfNumberingItem.ItemKey == nextSelfItem.ItemKey && prevOtherNumberingItem != null)
                        {
                            if (prevOtherNumberingItem.ItemKey == nextOtherItem.ItemKey)
                            {
                                isPrevItem = true;
                            }
                        }
                    }

                    if (isPrevItem || IsDuplicate_ItemCompareFreeAdjustAngle(numberingClassification, selfNumberingItem, nextSelfItem, selfToBaseOffset, selfToPlaneMatrix, selfPassedItemKeys, otherNumberingBlock, otherNumberingItem, nextOtherItem, otherToBaseOffset, otherToPlaneMatrix, otherPassedItemKeys, resultAdjustRotateMatrixList, debugNotDuplicateDetailInfos))
                    {
                        // Matching is greedy. A self neighbour pairs with the first other
                        // neighbour that matches, both are removed, and index steps back so the
                        // neighbour now at that position is tried next. Example: self [S1,S2] and
                        // other [O1,O2], where S1 fails against O1 but matches O2, leave [S2] and
                        // [O1] and then try S2 against O1.
                        selfNextNumberingItems.RemoveAt(index);
                        otherNextNumberingItems.RemoveAt(index2);
                        index = index - 1;
                        break;
                    }
                    index2 = index2 + 1;
                }
                index = index + 1;
            }

            // Every neighbour found a partner. A leftover self neighbour means no full pairing,
            // and the pair is not marked.
            if (selfNextNumberingItems.Count == 0)
            {
                selfPassedItemKeys.Add(selfNumberingItem.ItemKey);
                otherPassedItemKeys.Add(otherNumberingItem.ItemKey);
                GC.KeepAlive(this);
                return true;
            }
            return false;
        }

        /// <summary>
        /// 対象のブロック情報が重複しているかチェックを行う(ItemCompare)
        /// </summary>
        /// <param name="selfPassedItemKeys">比較済み要素キー</param>
        /// <param name="otherNumberingBlock">比較対象のブロック</param>
        /// <param name="otherPassedItemKeys">比較対象の比較済み要素キー</param>
        /// <param name="otherToPlaneMatrix">比較対象の平面変換行列</param>
        /// <returns>同じ物があれば真を返す</returns>
        [return: MarshalAs(UnmanagedType.U1)]
        private bool IsDuplicate_ItemCompareLockAdjustAngle(NumberingClassification numberingClassification, NumberingItem prevSelfNumberingItem, NumberingItem selfNumberingItem, Point selfToBaseOffset, Matrix selfToPlaneMatrix, EntityKeySet selfPassedItemKeys, NumberingBlock otherNumberingBlock, NumberingItem prevOtherNumberingItem, NumberingItem otherNumberingItem, Point otherToBaseOffset, Matrix otherToPlaneMatrix, EntityKeySet otherPassedItemKeys, Matrix adjustRotateMatrix, NumberingDebugNotDuplicateDetailInfos debugNotDuplicateDetailInfos)
        {
            // Same recursive pairing as IsDuplicate_ItemCompareFreeAdjustAngle, but each item
            // comparison uses the fixed adjustRotateMatrix and there is no early stop on collected
            // matrices, so the whole reachable structure is compared.
            int index;
            List<NumberingItem> nextSelfItemList;
            NumberingItem nextSelfItem;
            List<NumberingItem> nextOtherItemList;
            NumberingItem nextOtherItem;
            bool isSelfPassed, isOtherPassed;

            isSelfPassed = selfPassedItemKeys.Contains(selfNumberingItem.ItemKey);
            isOtherPassed = otherPassedItemKeys.Contains(otherNumberingItem.ItemKey);

            if (isSelfPassed)
            {
                if (isOtherPassed)
                {
                    GC.KeepAlive(this);
                    return true;
                }
                return false;
            }

            if (isOtherPassed)
            {
                return false;
            }

            if (selfNumberingItem.IsDuplicateLockAdjustAngle(numberingClassification, selfToBaseOffset, selfToPlaneMatrix, otherNumberingItem, otherToBaseOffset, otherToPlaneMatrix, adjustRotateMatrix, debugNotDuplicateDetailInfos) == false)
            {
                GC.KeepAlive(this);
                return false;
            }
            nextSelfItemList = GetNextBranchNumberingItems(selfNumberingItem.ItemKey);
            nextOtherItemList = otherNumberingBlock.GetNextBranchNumberingItems(otherNumberingItem.ItemKey);

            if (nextSelfItemList.Count != nextOtherItemList.Count)
            {
                GC.KeepAlive(this);
                return false;
            }

            if (nextSelfItemList.Count == 0)
            {
                selfPassedItemKeys.Add(selfNumberingItem.ItemKey);
                otherPassedItemKeys.Add(otherNumberingItem.ItemKey);
                GC.KeepAlive(this);
                return true;
            }

            List<NumberingItem> selfNextNumberingItems = new List<NumberingItem>();
            selfNextNumberingItems.AddRange(nextSelfItemList);

            List<NumberingItem> otherNextNumberingItems = new List<NumberingItem>();
            otherNextNumberingItems.AddRange(nextOtherItemList);
            index = 0;

            while (index < selfNextNumberingItems.Count)
            {
                nextSelfItem = selfNextNumberingItems[index];
                int index2 = 0;

                while (index2 < otherNextNumberingItems.Count)
                {
                    nextOtherItem = otherNextNumberingItems[index2];
                    bool isPrevItem = false;

                    if (prevSelfNumberingItem != null)
                    {
                        if (prevSelfNumberingItem.ItemKey == nextSelfItem.ItemKey && prevOtherNumberingItem != null)
                        {
                            if (prevOtherNumberingItem.ItemKey == nextOtherItem.ItemKey)
                            {
                                isPrevItem = true;
                            }
                        }
                    }

                    // The previous-pair shortcut and the greedy removal work as in the free
                    // version.
                    if (isPrevItem || IsDuplicate_ItemCompareLockAdjustAngle(numberingClassification, selfNumberingItem, nextSelfItem, selfToBaseOffset, selfToPlaneMatrix, selfPassedItemKeys, otherNumberingBlock, otherNumberingItem, nextOtherItem, otherToBaseOffset, otherToPlaneMatrix, otherPassedItemKeys, adjustRotateMatrix, debugNotDuplicateDetailInfos))
                    {
                        selfNextNumberingItems.RemoveAt(index);
                        otherNextNumberingItems.RemoveAt(index2);
                        index = index - 1;
                        break;
                    }
                    index2 = index2 + 1;
                }
                index = index + 1;
            }

            if (selfNextNumberingItems.Count == 0)
            {
                selfPassedItemKeys.Add(selfNumberingItem.ItemKey);
                otherPassedItemKeys.Add(otherNumberingItem.ItemKey);
                GC.KeepAlive(this);
                return true;
            }
            return false;
        }
        #endregion
        #endregion

        #region コマンドの最初にしておく補助チェック機能

        /// <summary>
        /// 経路情報の整合を調べる
        /// </summary>
        private void CheckValidInstance()
        {
            // Throws an Exception naming the item's EntityID when any item's
            // TryGetParentConnectInfo or TryGetBranchConnectInfo reports success but leaves the
            // info null. It runs before FlushCacheAttributes, which reads NextEntityKey from those
            // infos.
            NumberingConnectInfo tempConnectInfo = null;
            int index;

            EntityKey errorItemKey;

            foreach (NumberingItem errorItem in this.numberingItems.Values)
            {
                tempConnectInfo = null;

                if (errorItem.TryGetParentConnectInfo(ref tempConnectInfo) == true && tempConnectInfo == null)
                {
                    errorItemKey = errorItem.ItemKey;
                    throw new Exception("要素ID #" + errorItemKey.EntityID.ToString() + " のParent-ConnectInfoがnullptrになっています！");
                }

                index = 0;

                // Every branch index from 0 to BranchConnectCount minus 1 is checked, and the
                // message also gives the failing index.
                while (index < errorItem.BranchConnectCount)
                {
                    if (errorItem.TryGetBranchConnectInfo(index, ref tempConnectInfo) == true && tempConnectInfo == null)
                    {
                        errorItemKey = errorItem.ItemKey;
                        throw new Exception("要素ID #" + errorItemKey.EntityID.ToString() + " の" + "Branch[" + index.ToString() + "]-ConnectInfoがnullptrになっています！");
                    }
                    index = index + 1;
                }
            }
            GC.KeepAlive(this);
        }

        #endregion

        #region ブロック生成関数
        /// <summary>
        /// 一筆書きグループ生成
        /// </summary>
        /// <param name="database">インスタンス</param>
        /// <param name="baseEntityKey">選択アイテム</param>
        /// <returns></returns>
        public static NumberingBlock Create(Database database, EntityKey baseEntityKey, NumberingClassification numberingClassification, [MarshalAs(UnmanagedType.U1)] bool isSeparateByNumber)
        {
            // Builds the block containing baseEntityKey. It returns null when the key is not a
            // FacilityEntity, a junction yields no item, the entity is not enabled for
            // numberingClassification, or a FlexibleRoute entity has no bend route nodes.
            // Create_GetFirstConnectInfo finds the head connection, whose owner becomes the first
            // item, and Create_AddNext walks forward from it adding items. For the Unit
            // classification, entities where the walk turned back seed further blocks, and each
            // one that touches the result is merged into it.
            NumberingBlock result;

            FacilityEntity baseEntity;
            NumberingConnectInfo firstConnectInfo = null;
            NumberingConnectInfo tempConnectInfo = null;
            NumberingBlock tempBlock;
            EntityKey connectEntityKey;
            EntityKeySet skipEntityKeys, tempSkipEntityKeys;
            EntityKeys tempEntityKeys;
            int index;
            EntityKey useEntityKey;
            EntityKey tempEntityKey;

            baseEntity = database.FindEntity(baseEntityKey) as FacilityEntity;

            if (baseEntity == null)
            {
                return null;
            }

            // For junctions, an item is created only as a test; it is not added, and a null item
            // stops the build.
            if (baseEntity.IsJunction())
            {
                EntityKey junctionEntityKey = new EntityKey(baseEntity.ID);
                NumberingItem junctionItem = NumberingItem.CreateItem(baseEntity.Database, junctionEntityKey, numberingClassification, false);

                if (junctionItem == null)
                {
                    return null;
                }
            }

            if (NumberingUtility.EnabledNumberingEntity(baseEntity, numberingClassification) == false)
            {
                return null;
            }

            // FlexibleRoute blocks need the entity to lie in a container and to have at least one
            // bend route node.
            if (numberingClassification == NumberingClassification.FlexibleRoute)
            {
                Container container = baseEntity.GetContainer();
                if (container == null)
                {
                    return null;
                }
                List<ContainerNode> bendRouteNodes = container.GetBendRouteNodes(baseEntity);
                if (bendRouteNodes == null || bendRouteNodes.Count == 0)
                {
                    return null;
                }
            }
            result = new NumberingBlock();

            // Besides returning the head connection, this call adds the head item to result.
            firstConnectInfo = result.Create_GetFirstConnectInfo(database, baseEntityKey, numberingClassification, isSeparateByNumber);

            // No head connection could be made, so there is no block.
            if (firstConnectInfo == null)
            {
                return null;
            }
            result.firstConnectInfo = firstConnectInfo;
            connectEntityKey = firstConnectInfo.OwnerEntityKey;
            useEntityKey = connectEntityKey;
            result.firstItemKey = useEntityKey;

            skipEntityKeys = new EntityKeySet();
            tempSkipEntityKeys = new EntityKeySet();
            tempEntityKeys = new EntityKeys();
            // skipEntityKeys is still empty here, so this first walk is not cut short by other
            // blocks; entities where it turned back are collected into tempSkipEntityKeys.
            result.Create_AddNext(database, connectEntityKey, numberingClassification, isSeparateByNumber, skipEntityKeys, tempSkipEntityKeys);

            if (numberingClassification == NumberingClassification.Unit)
            {
                if (tempSkipEntityKeys.Count != 0)
                {
                    // Everything already in the block is marked so the extra walks below stop when
                    // they reach it.
                    skipEntityKeys.AddRange(result.EntityKeySet);
                    tempEntityKeys.AddRange(tempSkipEntityKeys);
                    index = 0;

                    if (0 < tempEntityKeys.Count)
                    {
                        // tempEntityKeys can grow inside the loop, since each extra walk appends
                        // its own turn-back keys, and the while condition rereads the count, so
                        // new keys are handled in the same loop.
                        do
                        {
                            tempBlock = new NumberingBlock();
                            tempEntityKey = tempEntityKeys[index];
                            tempConnectInfo = tempBlock.Create_GetFirstConnectInfo(database, tempEntityKey, NumberingClassification.Unit, isSeparateByNumber);

                            if (tempConnectInfo != null)
                            {
                                // The extra block gets its head the same way the main block did.
                                tempBlock.firstConnectInfo = tempConnectInfo;
                                connectEntityKey = tempConnectInfo.OwnerEntityKey;
                                tempEntityKey = connectEntityKey;
                                tempBlock.firstItemKey = tempEntityKey;
                                tempSkipEntityKeys = new EntityKeySet();
                                // Each extra walk uses a fresh turn-back set but shares
                                // skipEntityKeys, which grows with each block's entities.
                                tempBlock.Create_AddNext(database, connectEntityKey, NumberingClassification.Unit, isSeparateByNumber, skipEntityKeys, tempSkipEntityKeys);
                                skipEntityKeys.AddRange(tempBlock.EntityKeySet);
                                tempEntityKeys.AddRange(tempSkipEntityKeys);
                                // A block that does not touch the current result gives null and is
                                // not merged, though its entities stay in skipEntityKeys. A merge
                                // also edits the edge lists of result and tempBlock.
                                NumberingBlock mergedBlock = CreateMergeBlock(result, tempBlock);

                                if (mergedBlock != null)
                                {
                                    result = mergedBlock;
                                }
                            }
                            index = index + 1;
                        }
                        while (index < tempEntityKeys.Count);
                    }
                }
            }
            // Validation runs before FlushCacheAttributes, which rebuilds lastConnectInfos from
            // the final item set.
            result.CheckValidInstance();
            result.FlushCacheAttributes();
            return result;
        }

        /// <summary>
        /// 支線の先に基本要素があるかチェック
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        private bool Create_ContainsBranchToBranch(ContainerNode branchNode, FacilityEntity baseEntity)
        {
            // Returns true when some branch of branchNode leads to baseEntity. Nodes whose ID is 0
            // are followed down their branch 0 until a node with a nonzero ID, or one with no
            // branches, is reached. Create_AddNextCore treats a true result as a turn-back.
            ContainerNode parentNode;
            int index;

            index = 0;

            while (index < branchNode.BranchNodeCount)
            {
                parentNode = branchNode.get_Branch(index);

                // Only branch 0 of each such node is followed.
                while (parentNode.ID == 0 && parentNode.BranchNodeCount != 0)
                {
                    parentNode = parentNode.get_Branch(0);
                }

                if (parentNode.ID != 0 && parentNode.ID == baseEntity.ID)
                {
                    return true;
                }

                index = index + 1;
            }
            GC.KeepAlive(this);
            return false;
        }

        /// <summary>
        /// ウェッジ接続かチェック
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        private bool Create_IsWedgeConnect(ContainerNode baseNode, ContainerNode branchNode)
        {
            // True only when branchNode moves as a wedge and baseNode reports port number 0 for
            // it; a wedge on any other port gives false.
            bool isVisibleWireRoute;

            isVisibleWireRoute = branchNode.Movement.IsWedge();
            if (isVisibleWireRoute)
            {
                bool condition;

                if (baseNode.GetPortNo(branchNode) == 0)
                {
                    condition = isVisibleWireRoute;
                }
                else
                {
                    condition = false;
                }
                isVisibleWireRoute = condition;
            }
            GC.KeepAlive(this);
            return isVisibleWireRoute;
        }

        /// <summary>
        /// ポート番号順に並べた支線インデックスリスト
        /// </summary>
        private List<int> Create_GetSortedBranchIndexList(ContainerNode baseNode)
        {
            int index;
            ContainerNode tempNextNode;
            List<int> result;

            // Returns baseNode's branch indices sorted by the tuple (port number, offset, index).
            // Tuple comparison goes element by element, so branches sort by port, and equal ports
            // with equal offsets keep index order.
            List<Tuple<short, double, int>> sortedBranchIndexList = new List<Tuple<short, double, int>>();

            index = 0;

            if (0 < baseNode.BranchNodeCount)
            {
                do
                {
                    tempNextNode = baseNode.get_Branch(index);
                    if (tempNextNode != null)
                    {
                        bool isVisibleWireRoute;
                        short portNo;
                        double offset = 0;

                        isVisibleWireRoute = Create_IsWedgeConnect(baseNode, tempNextNode);
                        portNo = (short)baseNode.GetPortNo(tempNextNode);
                        // Wedge branches on port 0 of a route node get port 10000, so they sort
                        // after branches with smaller port numbers and are ordered among
                        // themselves by offset along the route. Example: index 0 on port 2, index
                        // 1 a wedge at offset 5.0 and index 2 a wedge at offset 1.5 give tuples
                        // (2,0,0), (10000,5,1), (10000,1.5,2) and the result [0,2,1].
                        if (portNo == 0 && baseNode.Movement.IsRoute() && isVisibleWireRoute)
                        {
                            portNo = 10000;
                            Point direction = baseNode.Movement.Vector;
                            Line line = baseNode.Movement.GetLine();
                            // The valvavan product of the branch origin minus the route start with the
                            // route vector. This is the distance along the route when the vector
                            // has unit length.
                            offset = Point.Valvavan(tempNextNode.Movement.OrignPoint - line.S, direction);
                        }
                        // Null branches are left out, so the result can be shorter than
                        // BranchNodeCount; callers subtract its length when counting ports not
                        // reached by branches.
                        sortedBranchIndexList.Add(new Tuple<short, double, int>(portNo, offset, index));
                    }
                    index = index + 1;
                }
                while (index < baseNode.BranchNodeCount);
            }
            sortedBranchIndexList.Sort();
            result = new List<int>();

            foreach (Tuple<short, double, int> item in sortedBranchIndexList)
            {
                result.Add(item.Item3);
            }
            GC.KeepAlive(this);
            return result;
        }

        /// <summary>
        /// 対象の次にアイテムに対する処理を区切る関数ヘルパー関数
        /// </summary>
        /// <returns>次に処理する探索情報</returns>
        private TagSearchNextInfo Create_AddNextCore(Database database, TagSearchNextInfo baseSearchNextInfo, NumberingClassification numberingClassification, [MarshalAs(UnmanagedType.U1)] bool isSeparateByNumber, EntityKeySet separateEntityKeySet, EntityKeySet passedEntityKeySet, EntityKeySet turnBackEntityKeySet, Queue<TagSearchNextInfo> searchNextQueue)
        {
            // Handles one step of the forward walk and returns the next step to take at once, or
            // null when this path ends; other continuations go into searchNextQueue. A node with
            // ID 0 is passed through, or ends the path with separate connections when it has no
            // branches. For an entity node, the base item records a branch connection to it. The
            // entity then either stops the path, joins the block as a new item that continues the
            // walk, or is passed through with the same base item.
            FacilityEntity nextFacilityEntity;
            ContainerNode baseNode;
            ContainerNode parentNode;
            NumberingItem nextNumberingItem;
            TagSearchNextInfo branchSearchNextInfo;
            TagSearchNextInfo result;
            int index;
            List<int> sortedBranchIndexList;
            FacilityEntity numberingBaseFacilityEntity;
            ContainerNode branchNode;
            NumberingConnectInfo turnBackConnectInfo = null;
            int tempBranchIndex;
            bool isBranchWedge;
            bool isGetJointsConnect, isPassThroughEntity;
            FacilityEntity parentFacilityEntity;
            bool hasBranchPrimaryNeeded;

            result = null;

            if (baseSearchNextInfo.BranchNode.ID == 0)
            {
                parentNode = baseSearchNextInfo.BranchNode;

                if (parentNode.BranchNodeCount != 0)
                {
                    // A wedge node reached other than through a wedge branch is left through its
                    // parent instead of its branches, keeping the same base item and branch slot;
                    // with no parent the path ends.
                    if (parentNode.IsWedgeNode() && baseSearchNextInfo.IsBranchWedge == false)
                    {
                        if (parentNode.Parent != null)
                        {
                            result = new TagSearchNextInfo(baseSearchNextInfo.BaseNumberingItem, baseSearchNextInfo.BaseEntity, baseSearchNextInfo.NumberingBranchIndex, baseSearchNextInfo.IsBranchWedge, parentNode.Parent);
                        }
                    }
                    else
                    {
                        index = 0;

                        if (0 < parentNode.BranchNodeCount)
                        {
                            do
                            {
                                // Each branch of the ID-0 node continues with unchanged base
                                // information; the first is returned and the rest are queued.
                                branchSearchNextInfo = new TagSearchNextInfo(baseSearchNextInfo.BaseNumberingItem, baseSearchNextInfo.BaseEntity, baseSearchNextInfo.NumberingBranchIndex, baseSearchNextInfo.IsBranchWedge, parentNode.get_Branch(index));

                                if (result == null)
                                {
                                    result = branchSearchNextInfo;
                                }
                                else
                                {
                                    searchNextQueue.Enqueue(branchSearchNextInfo);
                                }
                                index = index + 1;
                            }
                            while (index < parentNode.BranchNodeCount);
                        }
                    }
                }
                else
                {
                    // A dead end: the base item's remaining ports are recorded as separate
                    // connections.
                    Create_SetSeparateConnectInfos(database, true, parentNode, baseSearchNextInfo.BaseNumberingItem, baseSearchNextInfo.NumberingBranchIndex);
                }
            }
            else
            {
                nextNumberingItem = null;
                baseNode = baseSearchNextInfo.BranchNode;

                nextFacilityEntity = (FacilityEntity)baseSearchNextInfo.BaseEntity.Database.FindEntity(baseNode.ID);

                hasBranchPrimaryNeeded = false;
                // hasBranchPrimaryNeeded may be set by EnabledNumberingEntity; isGetJointsConnect
                // tells whether the entity takes part in numbering.
                isGetJointsConnect = NumberingUtility.EnabledNumberingEntity(nextFacilityEntity, numberingClassification, ref hasBranchPrimaryNeeded);

                // A route entity that is not numbered and whose first branch node has ID 0 is also
                // treated as needing a branch connection, so it ends the path.
                if (nextFacilityEntity.IsRoute())
                {
                    if (isGetJointsConnect == false)
                    {
                        if (hasBranchPrimaryNeeded == false)
                        {
                            if (baseNode.BranchNodeCount != 0)
                            {
                                if (baseNode.get_Branch(0).ID == 0)
                                {
                                    hasBranchPrimaryNeeded = true;
                                }
                            }
                        }
                    }
                }
                isPassThroughEntity = false;

                // Stop case: the base item records a branch connection to this entity, but no item
                // is created, so nextNumberingItem stays null and the path ends here; the entity
                // is still marked passed in the shared set.
                if (hasBranchPrimaryNeeded)
                {
                    Create_SetBranchConnectInfo(database, baseSearchNextInfo.IsBranchWedge, baseSearchNextInfo.NumberingBranchIndex, nextFacilityEntity, baseSearchNextInfo.BaseNumberingItem);

                    if (passedEntityKeySet.Contains(nextFacilityEntity.EntityKey))
                    {
                        GC.KeepAlive(this);
                        return null;
                    }
                    passedEntityKeySet.Add(nextFacilityEntity.EntityKey);
                }
                else
                {
                    if (isGetJointsConnect)
                    {
                        // The branch connection is recorded before the passed check, so a second
                        // arrival still registers its connection; only the first arrival
                        // continues.
                        turnBackConnectInfo = Create_SetBranchConnectInfo(database, baseSearchNextInfo.IsBranchWedge, baseSearchNextInfo.NumberingBranchIndex, nextFacilityEntity, baseSearchNextInfo.BaseNumberingItem);

                        if (passedEntityKeySet.Contains(nextFacilityEntity.EntityKey))
                        {
                            GC.KeepAlive(this);
                            return null;
                        }
                        passedEntityKeySet.Add(nextFacilityEntity.EntityKey);

                        EntityKey baseEntityKey = baseSearchNextInfo.BaseNumberingItem.ItemKey;
                        // The entity of the item being extended is used as the numbering base for
                        // the same-block test; when that lookup fails, the entity the walk came
                        // from is used.
                        numberingBaseFacilityEntity = database.FindEntity(baseEntityKey) as FacilityEntity;
                        if (numberingBaseFacilityEntity == null)
                        {
                            numberingBaseFacilityEntity = baseSearchNextInfo.BaseEntity;
                        }

                        // True when some branch of this node leads back, through ID-0 nodes, to
                        // the entity the walk came from.
                        bool containsBranchToBranch = Create_ContainsBranchToBranch(baseNode, baseSearchNextInfo.BaseEntity);

                        if (IsSameBlockEntity(true, numberingBaseFacilityEntity, baseSearchNextInfo.BaseEntity, nextFacilityEntity, numberingClassification, isSeparateByNumber, separateEntityKeySet))
                        {
                            // Same block but looping back: the entity is recorded as a turn-back,
                            // which Create uses to start extra blocks for the Unit classification,
                            // and the connection becomes a start edge instead of adding the
                            // entity.
                            if (containsBranchToBranch)
                            {
                                turnBackEntityKeySet.Add(nextFacilityEntity.EntityKey);
                                if (turnBackConnectInfo != null)
                                {
                                    subFirstConnectInfos.Add(turnBackConnectInfo);
                                }
                            }
                            else
                            {
                                // Same block, not looping: the entity gets an item whose parent
                                // connection points at the numbering base entity, and the walk
                                // continues from it.
                                EntityKey nextEntityKey = nextFacilityEntity.EntityKey;
                                nextNumberingItem = AddOrGetNumberingItem(database, nextEntityKey, numberingClassification);
                                Create_SetParentConnectInfo(database, numberingBaseFacilityEntity, nextNumberingItem);
                            }
                        }
                        else
                        {
                            // Different block: the connection stays as a boundary; only a looping
                            // one is also kept as a start edge.
                            if (turnBackConnectInfo != null)
                            {
                                if (containsBranchToBranch)
                                {
                                    subFirstConnectInfos.Add(turnBackConnectInfo);
                                }
                            }
                        }
                    }
                    else
                    {
                        // The entity is not numbered, so the walk passes through it and keeps
                        // extending the same base item.
                        nextNumberingItem = baseSearchNextInfo.BaseNumberingItem;
                        isPassThroughEntity = true;
                    }
                }

                if (nextNumberingItem != null)
                {
                    bool hasParentNodeRepeat = false;
                    sortedBranchIndexList = Create_GetSortedBranchIndexList(baseNode);
                    index = 0;

                    if (0 < sortedBranchIndexList.Count)
                    {
                        do
                        {
                            tempBranchIndex = sortedBranchIndexList[index];
                            branchNode = baseNode.get_Branch(tempBranchIndex);
                            if (branchNode != null)
                            {
                                // When passing through, a branch leading back to the base entity
                                // is not followed; it is only noted, so that a connection to this
                                // node's parent can be recorded below.
                                if (isPassThroughEntity && baseSearchNextInfo.BaseEntity.ID == branchNode.ID)
                                {
                                    hasParentNodeRepeat = true;
                                }
                                else
                                {
                                    isBranchWedge = Create_IsWedgeConnect(baseNode, branchNode);
                                    // A pass-through keeps the base item's branch slot; otherwise
                                    // the slot is the position in the sorted list. Example: a new
                                    // item with sorted branches [3,1] gives slot 0 to branch node
                                    // 3 and slot 1 to branch node 1.
                                    if (isPassThroughEntity)
                                    {
                                        tempBranchIndex = baseSearchNextInfo.NumberingBranchIndex;
                                    }
                                    else
                                    {
                                        tempBranchIndex = index;
                                    }
                                    branchSearchNextInfo = new TagSearchNextInfo(nextNumberingItem, nextFacilityEntity, tempBranchIndex, isBranchWedge, branchNode);

                                    if (result == null)
                                    {
                                        result = branchSearchNextInfo;
                                    }
                                    else
                                    {
                                        searchNextQueue.Enqueue(branchSearchNextInfo);
                                    }
                                }
                            }
                            index = index + 1;
                        }
                        while (index < sortedBranchIndexList.Count);

                        if (hasParentNodeRepeat)
                        {
                            if (baseNode.Parent != null)
                            {
                                if (baseNode.Parent.ID != 0)
                                {
                                    parentFacilityEntity = baseSearchNextInfo.BaseEntity.Database.FindEntity(baseNode.Parent.ID) as FacilityEntity;

                                    if (parentFacilityEntity != null)
                                    {
                                        // The base item gets a branch connection to the parent
                                        // entity of the pass-through node.
                                        Create_SetBranchConnectInfo(database, baseSearchNextInfo.IsBranchWedge, baseSearchNextInfo.NumberingBranchIndex, parentFacilityEntity, baseSearchNextInfo.BaseNumberingItem);
                                    }
                                }
                            }
                        }
                    }
                    // Ports not covered by sorted branches become separate connections, numbered
                    // from the next slot. Example: 4 chained items and 2 sorted branches give
                    // residueCount 1, so separate connections start at branch index 2.
                    int residueCount = nextFacilityEntity.ChainedItems.Count - 1 - sortedBranchIndexList.Count;

                    if (residueCount >= 1)
                    {
                        Create_SetSeparateConnectInfos(database, true, baseNode, nextNumberingItem, sortedBranchIndexList.Count);
                    }
                }
            }
            GC.KeepAlive(this);
            return result;
        }

        /// <summary>
        /// 対象の次にアイテムに対する処理を区切る関数
        /// </summary>
        private void Create_AddNext(Database database, EntityKey firstEntityKey, NumberingClassification numberingClassification, [MarshalAs(UnmanagedType.U1)] bool isSeparateByNumber, EntityKeySet separateEntityKeySet, EntityKeySet turnBackEntityKeySet)
        {
            FacilityEntity baseFacilityEntity;
            Queue<TagSearchNextInfo> searchNextQueue;
            TagSearchNextInfo baseSearchNextInfo;
            TagSearchNextInfo nextSearchNextInfo;
            List<int> sortedIndexList;
            ContainerNode baseNode;
            NumberingItem baseNumberingItem;
            EntityKeySet passedEntityKeySet;
            int index;
            ContainerNode branchNode;
            int branchIndex;

            // Starts the forward walk at firstEntityKey. Its item is added or fetched, one search
            // step is queued per branch in sorted order with the sorted position as branch slot,
            // and ports beyond those branches become separate connections. The queue is then
            // drained, each dequeued step being followed through Create_AddNextCore until it
            // returns null.
            searchNextQueue = new Queue<TagSearchNextInfo>();
            baseFacilityEntity = database.FindEntity(firstEntityKey) as FacilityEntity;

            if (baseFacilityEntity == null)
            {
                GC.KeepAlive(this);
                return;
            }
            // The start item is fetched if Create_GetFirstConnectInfo already added it, so it is
            // not created twice.
            baseNumberingItem = AddOrGetNumberingItem(database, firstEntityKey, numberingClassification);
            baseNode = baseFacilityEntity.GetContainerNode();

            // No container node: every connect-end port is recorded as a separate branch
            // connection from slot 0, and nothing is walked.
            if (baseNode == null)
            {
                Create_SetSeparateConnectInfos(database, true, null, baseNumberingItem, 0);
                return;
            }
            sortedIndexList = Create_GetSortedBranchIndexList(baseNode);
            index = 0;

            if (0 < sortedIndexList.Count)
            {
                do
                {
                    branchIndex = sortedIndexList[index];
                    branchNode = baseNode.get_Branch(branchIndex);
                    bool isWedgeConnect;

                    isWedgeConnect = Create_IsWedgeConnect(baseNode, branchNode);
                    // The slot is the branch's position in sorted order, not its raw index in
                    // baseNode. Example: a sorted list [2,0] gives slot 0 to branch 2 and slot 1
                    // to branch 0.
                    nextSearchNextInfo = new TagSearchNextInfo(baseNumberingItem, baseFacilityEntity, index, isWedgeConnect, branchNode);
                    searchNextQueue.Enqueue(nextSearchNextInfo);
                    index = index + 1;
                }
                while (index < sortedIndexList.Count);
            }
            // Example: 3 chained items and 1 sorted branch give residueCount 1, so separate
            // connections start at slot 1.
            int residueCount = baseFacilityEntity.ChainedItems.Count - 1 - sortedIndexList.Count;

            if (residueCount >= 1)
            {
                Create_SetSeparateConnectInfos(database, true, baseNode, baseNumberingItem, sortedIndexList.Count);
            }
            // passedEntityKeySet is local to this walk, so separate calls from Create do not share
            // it; separateEntityKeySet is the set they share.
            passedEntityKeySet = new EntityKeySet();

            if (searchNextQueue.Count == 0)
            {
                return;
            }
            // Each dequeued step is followed until it ends. Create_AddNextCore may enqueue more
            // steps meanwhile, and the outer loop runs until none are left.
            do
            {
                baseSearchNextInfo = searchNextQueue.Dequeue();

                do
                {
                    baseSearchNextInfo = Create_AddNextCore(database, baseSearchNextInfo, numberingClassification, isSeparateByNumber, separateEntityKeySet, passedEntityKeySet, turnBackEntityKeySet, searchNextQueue);
                }
                while (baseSearchNextInfo != null);
            }
            while (searchNextQueue.Count != 0);
        }

        /// <summary>
        /// 最初の経路を探す
        /// </summary>
        private NumberingConnectInfo Create_GetFirstConnectInfo(Database database, EntityKey baseEntityKey, NumberingClassification numberingClassification, [MarshalAs(UnmanagedType.U1)] bool isSeparateByNumber)
        {
            FacilityEntity baseFacilityEntity;
            ContainerNode baseNode;

            // Looks up the entity and hands its container node, which may be null, to
            // Create_GetFirstConnectInfoCore; a key that is not a FacilityEntity gives null.
            baseFacilityEntity = database.FindEntity(baseEntityKey) as FacilityEntity;

            if (baseFacilityEntity == null)
            {
                GC.KeepAlive(this);
                return null;
            }
            baseNode = baseFacilityEntity.GetContainerNode();
            GC.KeepAlive(this);
            return Create_GetFirstConnectInfoCore(database, baseEntityKey, baseNode, numberingClassification, isSeparateByNumber);
        }

        /// <summary>
        /// 最初の経路を探す関数
        /// </summary>
        private NumberingConnectInfo Create_GetFirstConnectInfoCore(Database database, EntityKey baseEntityKey, ContainerNode searchBaseNode, NumberingClassification numberingClassification, [MarshalAs(UnmanagedType.U1)] bool isSeparateByNumber)
        {
            ContainerNode parentNode;
            FacilityEntity numberingBaseFacilityEntity;
            FacilityEntity parentFacilityEntity;
            NumberingConnectInfo virtualConnectInfo;
            NumberingItem firstNumberingItem;
            bool isFabricateNumbering;
            List<NumberingConnectInfo> returnSeparateConnectInfos;
            bool hasBranchPrimaryNeeded;

            // Climbs parent nodes from searchBaseNode to find the block's head, returns its
            // parent-side connection and adds the head item to the block. ID-0 parents and
            // unnumbered parents are climbed through with the same base key, and a numbered parent
            // in the same block moves the head up to that parent. A numbered parent in another
            // block, or one needing a branch connection, makes the current base the head, with a
            // parent connection to that parent.
            numberingBaseFacilityEntity = database.FindEntity(baseEntityKey) as FacilityEntity;

            if (numberingBaseFacilityEntity == null)
            {
                GC.KeepAlive(this);
                return null;
            }
            parentNode = null;

            if (searchBaseNode != null)
            {
                parentNode = searchBaseNode.Parent;
            }

            // Top of the tree: the head's own ports are tried as a parent-side separate
            // connection, and only the first one found is used. With none, a virtual connection is
            // created and set as its parent.
            if (parentNode == null)
            {
                firstNumberingItem = AddOrGetNumberingItem(database, baseEntityKey, numberingClassification);

                returnSeparateConnectInfos = Create_SetSeparateConnectInfos(database, false, searchBaseNode, firstNumberingItem, 0);

                if (returnSeparateConnectInfos.Count != 0)
                {
                    NumberingConnectInfo r = returnSeparateConnectInfos[0];
                    GC.KeepAlive(this);
                    return r;
                }
                virtualConnectInfo = new NumberingVirtualConnectInfo(database, baseEntityKey);
                firstNumberingItem.TrySetParentConnectInfo(virtualConnectInfo);

                GC.KeepAlive(this);
                return virtualConnectInfo;
            }

            // ID-0 nodes are passed through with the same base entity.
            if (parentNode.ID == 0)
            {
                GC.KeepAlive(this);
                return Create_GetFirstConnectInfoCore(database, baseEntityKey, parentNode, numberingClassification, isSeparateByNumber);
            }

            parentFacilityEntity = numberingBaseFacilityEntity.Database.FindEntity(parentNode.ID) as FacilityEntity;
            hasBranchPrimaryNeeded = false;
            isFabricateNumbering = NumberingUtility.EnabledNumberingEntity(parentFacilityEntity, numberingClassification, ref hasBranchPrimaryNeeded);

            // An unnumbered route parent whose own parent has ID 0 also ends the climb here, as in
            // Create_AddNextCore.
            if (parentNode.IsRoute() && isFabricateNumbering == false)
            {
                if (hasBranchPrimaryNeeded == false)
                {
                    if (parentNode.Parent != null && parentNode.Parent.ID == 0)
                    {
                        hasBranchPrimaryNeeded = true;
                    }
                }
            }

            if (hasBranchPrimaryNeeded)
            {
                NumberingItem numberingItem = AddOrGetNumberingItem(database, baseEntityKey, numberingClassification);

                // The result can be null when NumberingConnectInfo.Create makes no connection, and
                // Create then returns null.
                return Create_SetParentConnectInfo(database, parentFacilityEntity, numberingItem);
            }
            if (isFabricateNumbering)
            {
                // Called with isToBranch false and no separate set; the base entity serves as both
                // the numbering base and the entity compared against.
                if (IsSameBlockEntity(false, numberingBaseFacilityEntity, numberingBaseFacilityEntity, parentFacilityEntity, numberingClassification, isSeparateByNumber, null) == false)
                {
                    NumberingItem numberingItem = AddOrGetNumberingItem(database, baseEntityKey, numberingClassification);

                    return Create_SetParentConnectInfo(database, parentFacilityEntity, numberingItem);
                }
                EntityKey parentEntityKey = parentFacilityEntity.EntityKey;
                // Same block: the parent becomes the candidate head, and the climb continues from
                // its node.
                NumberingConnectInfo r = Create_GetFirstConnectInfoCore(database, parentEntityKey, parentNode, numberingClassification, isSeparateByNumber);
                GC.KeepAlive(this);
                return r;
            }

            GC.KeepAlive(this);
            // Unnumbered parent: the climb goes past it while keeping the same base entity.
            return Create_GetFirstConnectInfoCore(database, baseEntityKey, parentNode, numberingClassification, isSeparateByNumber);
        }

        /// <summary>
        /// 区切りとなる経路情報を設定してリストを取得
        /// </summary>
        private List<NumberingConnectInfo> Create_SetSeparateConnectInfos(Database database, [MarshalAs(UnmanagedType.U1)] bool isToBranch, ContainerNode nextNode, NumberingItem numberingItem, int offsetNumberingBranchIndex)
        {
            FacilityEntity nextFacilityEntity;
            NumberingConnectInfo returnConnectInfo, newConnectInfo;
            List<NumberingConnectInfo> returnConnectInfos;
            ChainedItem chainedItem;
            int branchIndex;
            short chainedNo;
            NumberingChainedConnectInfo numberingChainedConnectInfo;

            EntityKey tempEntityKey;
            ContainerNode containerNode;
            bool isChainedSearch = true;

            // Creates boundary connections for numberingItem and stores each on the item, as
            // branch connections when isToBranch is true or as its parent connection otherwise,
            // returning them in creation order. When nextNode is given and the item's node has a
            // nonzero port to it, only that port is used, and a route on port 0 gets nothing.
            // Otherwise every connect-end chained item is tried, with branch slots counted up from
            // offsetNumberingBranchIndex.
            NumberingConnectInfo connectInfo1 = null;
            returnConnectInfos = new List<NumberingConnectInfo>();

            tempEntityKey = numberingItem.ItemKey;
            nextFacilityEntity = (FacilityEntity)database.FindEntity(tempEntityKey);

            if (nextNode != null)
            {
                containerNode = nextFacilityEntity.GetContainerNode();

                if (containerNode != null)
                {
                    chainedNo = (short)containerNode.GetPortNo(nextNode);

                    // A route entity that reaches nextNode through port 0 gets no boundary
                    // connection.
                    if (nextFacilityEntity.IsRoute() && chainedNo == 0)
                    {
                        GC.KeepAlive(this);
                        return returnConnectInfos;
                    }

                    if (chainedNo != 0)
                    {
                        isChainedSearch = false;
                        // Made for that single port; a null result adds nothing, and the chained
                        // search is still skipped.
                        returnConnectInfo = NumberingConnectInfo.Create(database, nextFacilityEntity, chainedNo);

                        if (returnConnectInfo != null)
                        {
                            if (isToBranch)
                            {
                                // This overload takes no slot index, unlike the one used in the
                                // chained search.
                                numberingItem.TrySetBranchConnectInfo(returnConnectInfo);
                            }
                            else
                            {
                                numberingItem.TrySetParentConnectInfo(returnConnectInfo);
                            }
                            returnConnectInfos.Add(returnConnectInfo);
                        }
                    }
                }
            }

            if (isChainedSearch)
            {
                branchIndex = offsetNumberingBranchIndex;

                foreach (ChainedItem tempChainedItem in nextFacilityEntity.ChainedItems.Values)
                {
                    chainedItem = tempChainedItem;
                    if (chainedItem.ConnectEnd)
                    {
                        if (isToBranch)
                        {
                            connectInfo1 = null;
                            // Skips the port that the item's parent connection already uses,
                            // compared by ChainedNo, so the parent side is not listed again as a
                            // branch; the skipped port does not use up a slot.
                            if (numberingItem.TryGetParentConnectInfo(ref connectInfo1))
                            {
                                numberingChainedConnectInfo = connectInfo1 as NumberingChainedConnectInfo;

                                if (numberingChainedConnectInfo != null)
                                {
                                    chainedNo = chainedItem.No;

                                    if (numberingChainedConnectInfo.ChainedNo == chainedNo)
                                    {
                                        continue;
                                    }
                                }
                            }
                        }
                        newConnectInfo = NumberingConnectInfo.Create(database, nextFacilityEntity, chainedItem.No);

                        if (newConnectInfo != null)
                        {
                            if (isToBranch)
                            {
                                numberingItem.TrySetBranchConnectInfo(branchIndex, newConnectInfo);
                            }
                            else
                            {
                                numberingItem.TrySetParentConnectInfo(newConnectInfo);
                            }
                            returnConnectInfos.Add(newConnectInfo);

                            // In parent mode, only the first created connection is stored and
                            // returned.
                            if (isToBranch == false)
                            {
                                break;
                            }
                        }
                        // The slot advances for every connect-end port examined, even when
                        // NumberingConnectInfo.Create returned null. Example: offset 1 and
                        // connect-end ports 1, 2 and 3, with the parent on port 1, give slots 1
                        // and 2 to ports 2 and 3.
                        branchIndex = branchIndex + 1;
                    }
                }
            }
            GC.KeepAlive(this);
            return returnConnectInfos;
        }

        /// <summary>
        /// 親経路情報取得
        /// </summary>
        private NumberingConnectInfo Create_SetParentConnectInfo(Database database, FacilityEntity facilityEntity, NumberingItem numberingItem)
        {
            NumberingConnectInfo connectInfo;
            FacilityEntity tempFacilityEntity;
            EntityKey tempEntityKey;

            // Makes the connection from numberingItem's entity to facilityEntity and stores it as
            // the item's parent connection; it returns null, storing nothing, when
            // NumberingConnectInfo.Create gives none.
            tempEntityKey = numberingItem.ItemKey;
            tempFacilityEntity = (FacilityEntity)database.FindEntity(tempEntityKey);

            connectInfo = NumberingConnectInfo.Create(database, tempFacilityEntity, facilityEntity);

            if (connectInfo == null)
            {
                GC.KeepAlive(this);
                return null;
            }
            numberingItem.TrySetParentConnectInfo(connectInfo);
            GC.KeepAlive(this);
            return connectInfo;
        }

        /// <summary>
        /// 支線経路情報取得
        /// </summary>
        private NumberingConnectInfo Create_SetBranchConnectInfo(Database database, [MarshalAs(UnmanagedType.U1)] bool isWedgeConnect, int numberingBranchIndex, FacilityEntity facilityEntity, NumberingItem numberingItem)
        {
            NumberingConnectInfo connectInfo;
            FacilityEntity tempFacilityEntity;
            EntityKey tempEntityKey;

            // Same as Create_SetParentConnectInfo, but stores the connection as a branch of the
            // item at numberingBranchIndex with the wedge flag.
            tempEntityKey = numberingItem.ItemKey;
            tempFacilityEntity = (FacilityEntity)database.FindEntity(tempEntityKey);

            connectInfo = NumberingConnectInfo.Create(database, tempFacilityEntity, facilityEntity);

            if (connectInfo == null)
            {
                GC.KeepAlive(this);
                return null;
            }
            numberingItem.TrySetBranchConnectInfo(isWedgeConnect, numberingBranchIndex, connectInfo);
            GC.KeepAlive(this);
            return connectInfo;
        }

        /// <summary>
        /// フランジからフランジに繋がる経路上でも重複記号化対象要素取得
        /// </summary>
        private static FacilityEntity GetOwnerEntityByFlange(FacilityEntity flangeEntity)
        {
            ContainerNode containerNode;
            bool isParentDivide;
            int parentConnectMethodLevel;
            bool isBranchDivide;
            int branchConnectMethodLevel;
            bool isToParent;

            // Finds the owner of flangeEntity for IsSameBlockEntity. A route is its own owner;
            // otherwise the parent side or the branch 0 side is chosen and followed to a route or
            // a dividing connection. The side that does not divide is chosen. When both divide,
            // the side with the lower divide level is taken, and equal levels return flangeEntity
            // itself. When neither divides, the side whose adjacent node is a route is taken.
            containerNode = flangeEntity.GetContainerNode();

            if (containerNode.IsRoute())
            {
                return flangeEntity;
            }
            isParentDivide = false;
            parentConnectMethodLevel = 0;
            ContainerNode useNode;

            // A missing parent, port 0 or missing chained item leaves isParentDivide true with
            // level 0; the branch side is read the same way.
            useNode = GetOwnerEntityByFlange_IsDivideParent(flangeEntity, ref isParentDivide, ref parentConnectMethodLevel);
            isBranchDivide = false;
            branchConnectMethodLevel = 0;
            ContainerNode useBranchContainerNode;

            useBranchContainerNode = GetOwnerEntityByFlange_IsDivideBranch(flangeEntity, ref isBranchDivide, ref branchConnectMethodLevel);

            if (isParentDivide)
            {
                if (isBranchDivide == false)
                {
                    isToParent = false;
                }
                else if (parentConnectMethodLevel == branchConnectMethodLevel)
                {
                    return flangeEntity;
                }
                else
                {
                    // Example: parent level 2 and branch level 5 go to the parent side; levels 5
                    // and 2 go to the branch side.
                    isToParent = parentConnectMethodLevel < branchConnectMethodLevel;
                }
            }
            else if (isBranchDivide)
            {
                isToParent = true;
            }
            else if (containerNode.Parent != null && containerNode.Parent.IsRoute())
            {
                isToParent = true;
            }
            else if (containerNode.BranchNodeCount != 0 && containerNode.get_Branch(0).IsRoute())
            {
                isToParent = false;
            }
            else
            {
                return flangeEntity;
            }

            if (isToParent)
            {
                // No node on the chosen side, so the entity is its own owner.
                if (useNode == null)
                {
                    return flangeEntity;
                }
                return GetOwnerEntityByFlange_ToParent(flangeEntity, useNode);
            }

            // Same rule on the branch side: no branch node means the entity is its own owner.
            if (useBranchContainerNode == null)
            {
                return flangeEntity;
            }
            return GetOwnerEntityByFlange_ToBranch(flangeEntity, useBranchContainerNode);
        }

        /// <summary>
        /// 親経路上に分離可能な要素があるか調べる
        /// </summary>
        private static ContainerNode GetOwnerEntityByFlange_IsDivideParent(FacilityEntity checkEntity, ref bool isParentDivide, ref int parentConnectMethodLevel)
        {
            ContainerNode containerNode;
            ContainerNode parentNode;

            int divideConnectMethodLevel;
            ChainedItem chainedItem;
            short portNo;

            // Reports whether the connection to the parent node divides, with the divide level
            // taken from the chained item's connect type name, and returns the parent node, which
            // can be null. isParentDivide starts true and is changed only when a chained item for
            // the parent port is found.
            containerNode = checkEntity.GetContainerNode();
            parentNode = containerNode.Parent;
            parentConnectMethodLevel = 0;
            isParentDivide = true;

            if (parentNode != null)
            {
                portNo = (short)containerNode.GetPortNo(parentNode);

                if (portNo != 0)
                {
                    chainedItem = checkEntity.get_ChainedItem(portNo);

                    if (chainedItem != null)
                    {
                        divideConnectMethodLevel = NumberingConnectInfo.GetDivideConnectMethodLevel(chainedItem.ConnectTypeName);
                        parentConnectMethodLevel = divideConnectMethodLevel;
                        isParentDivide = NumberingConnectInfo.IsDivideConnectMethodLevel(divideConnectMethodLevel);
                    }
                }
            }
            return parentNode;
        }

        /// <summary>
        /// 支線経路上に分離可能な要素があるか調べる
        /// </summary>
        private static ContainerNode GetOwnerEntityByFlange_IsDivideBranch(FacilityEntity checkEntity, ref bool isBranchDivide, ref int branchConnectMethodLevel)
        {
            ContainerNode containerNode;
            ContainerNode branchNode;
            int divideConnectMethodLevel;
            ChainedItem chainedItem;
            short portNo;

            // Branch-side counterpart of GetOwnerEntityByFlange_IsDivideParent, looking only at
            // branch 0.
            containerNode = checkEntity.GetContainerNode();
            branchNode = null;

            if (containerNode.BranchNodeCount >= 1)
            {
                branchNode = containerNode.get_Branch(0);
            }
            branchConnectMethodLevel = 0;
            isBranchDivide = true;

            if (branchNode != null)
            {
                portNo = (short)containerNode.GetPortNo(branchNode);

                if (portNo != 0)
                {
                    chainedItem = checkEntity.get_ChainedItem(portNo);

                    if (chainedItem != null)
                    {
                        divideConnectMethodLevel = NumberingConnectInfo.GetDivideConnectMethodLevel(chainedItem.ConnectTypeName);
                        branchConnectMethodLevel = divideConnectMethodLevel;
                        isBranchDivide = NumberingConnectInfo.IsDivideConnectMethodLevel(divideConnectMethodLevel);
                    }
                }
            }
            return branchNode;
        }

        /// <summary>
        /// 親経路上にある最上位のスパンを求める
        /// </summary>
        private static FacilityEntity GetOwnerEntityByFlange_ToParent(FacilityEntity checkEntity, ContainerNode parentNode)
        {
            FacilityEntity parentEntity;

            // Climbs from parentNode toward the root. ID-0 nodes are skipped, and a route entity
            // is returned. A non-route entity is returned when its own parent connection divides
            // or it has no parent; otherwise the climb continues from its parent. Reaching an ID-0
            // node with no parent ends the climb, and checkEntity is returned.
            parentEntity = null;

            while (true)
            {
                if (parentNode.ID == 0)
                {
                    if (parentNode.Parent == null)
                    {
                        break;
                    }
                    parentNode = parentNode.Parent;
                    continue;
                }

                // A route node ends the climb and is the owner.
                parentEntity = (FacilityEntity)checkEntity.Database.FindEntity(parentNode.ID);

                if (parentNode.IsRoute() == true)
                {
                    return parentEntity;
                }

                bool parentDivide = false;
                int level = 0;
                ContainerNode validParentNode;

                // A non-route entity is climbed past only when its own parent connection does not
                // divide.
                validParentNode = GetOwnerEntityByFlange_IsDivideParent(parentEntity, ref parentDivide, ref level);

                if (validParentNode == null || parentDivide == true)
                {
                    return parentEntity;
                }
                parentNode = validParentNode;
            }

            if (parentNode.ID != 0)
            {
                return (FacilityEntity)checkEntity.Database.FindEntity(parentNode.ID);
            }
            return checkEntity;
        }

        /// <summary>
        /// 支線経路上にある最上位のスパンを求める
        /// </summary>
        private static FacilityEntity GetOwnerEntityByFlange_ToBranch(FacilityEntity checkEntity, ContainerNode branchNode)
        {
            // Walks along branch 0 from branchNode. A route entity is returned; a non-route entity
            // is returned when its branch 0 connection divides or it has none; ID-0 nodes are
            // stepped through; otherwise the walk moves on. entityNodeHash records visited nodes
            // so that a cycle stops the walk.
            HashSet<ContainerNode> entityNodeHash;
            FacilityEntity branchEntity;
            branchEntity = null;
            entityNodeHash = new HashSet<ContainerNode>();

            entityNodeHash.Add(checkEntity.GetContainerNode());

            if (entityNodeHash.Contains(branchNode) == false)
            {
                while (true)
                {
                    entityNodeHash.Add(branchNode);
                    if (branchNode.ID != 0)
                    {
                        branchEntity = (FacilityEntity)checkEntity.Database.FindEntity(branchNode.ID);

                        if (branchNode.IsRoute() == true)
                        {
                            return branchEntity;
                        }

                        bool branchDivide = false;
                        int level = 0;
                        ContainerNode validBranchNode;

                        // As on the parent side, a non-route entity is walked past only when its
                        // branch 0 connection does not divide.
                        validBranchNode = GetOwnerEntityByFlange_IsDivideBranch(branchEntity, ref branchDivide, ref level);

                        if (validBranchNode == null || branchDivide == true)
                        {
                            return branchEntity;
                        }
                        branchNode = validBranchNode;
                    }
                    else
                    {
                        if (branchNode.BranchNodeCount < 1)
                        {
                            break;
                        }
                        branchNode = branchNode.get_Branch(0);
                    }

                    // On a revisit the loop stops, and the node reached then decides the result
                    // below.
                    if (entityNodeHash.Contains(branchNode) == true)
                    {
                        break;
                    }
                }
            }

            // After the loop, a node with a nonzero ID gives its entity, and an ID-0 node gives
            // checkEntity.
            if (branchNode.ID != 0)
            {
                return (FacilityEntity)checkEntity.Database.FindEntity(branchNode.ID);
            }
            return checkEntity;
        }

        /// <summary>
        /// 重複判定する経路上のアイテムだけに絞ろうとする判定
        /// </summary>
        /// <param name="isToBranch">親経路に繋げていくときは分岐接続方法を調べられない</param>
        /// <param name="numberingBaseFacilityEntity">記号化基本管</param>
        /// <param name="baseEntity">比較対象の基本管</param>
        /// <param name="nextEntity">比較対象の次に経路上にある管</param>
        /// <param name="numberingClassification">記号化分類</param>
        [return: MarshalAs(UnmanagedType.U1)]
        private static bool IsSameBlockEntity([MarshalAs(UnmanagedType.U1)] bool isToBranch, FacilityEntity numberingBaseFacilityEntity, FacilityEntity baseEntity, FacilityEntity nextEntity, NumberingClassification numberingClassification, [MarshalAs(UnmanagedType.U1)] bool isSeparateByNumber, EntityKeySet separateEntityKeySet)
        {
            List<ContainerNode> bendRouteNodes;
            FacilityEntity useEntity;
            FacilityEntity ownerNextEntity;
            ContainerNode bendRouteNode;
            Container container;
            EntityKey key;
            short portNo;
            bool isWedgeNeedConnect;
            short portNo2;
            bool isWedgeBaseConnect;
            bool isSeparateByNumberSame;

            // Decides whether nextEntity joins the block being built by checking, in order, the
            // separate set, the container's bend route nodes, the classification, the numbering
            // kinds, the number rule, the Unit wedge and module rules, and finally the flange
            // owners. The first rule that decides returns; if none does, the answer is true.
            if (separateEntityKeySet != null)
            {
                if (separateEntityKeySet.Contains(nextEntity.EntityKey))
                {
                    return false;
                }
            }

            // Without a container no comparison is possible, so the entity is kept out.
            container = baseEntity.GetContainer();

            if (container == null)
            {
                return false;
            }
            bendRouteNodes = container.GetBendRouteNodes(baseEntity);

            if (bendRouteNodes != null)
            {
                // With two or more bend route nodes, nextEntity being one of them joins it
                // whatever the later rules say; a single bend route node is not enough.
                if (bendRouteNodes.Count >= 2)
                {
                    foreach (ContainerNode tempBendRouteNode in bendRouteNodes)
                    {
                        bendRouteNode = tempBendRouteNode;
                        if (bendRouteNode.ID != 0)
                        {
                            if (bendRouteNode.ID == nextEntity.ID)
                            {
                                return true;
                            }
                        }
                    }
                }
            }

            // FlexibleRoute and Individual blocks grow only through bend route nodes, since every
            // other case returns false here.
            if (numberingClassification == NumberingClassification.FlexibleRoute)
            {
                return false;
            }

            if (numberingClassification == NumberingClassification.Individual)
            {
                return false;
            }

            if (numberingClassification == NumberingClassification.Fabricate)
            {
                // For Fabricate, a NumberingKind.RectDuct entity on either side keeps the two
                // apart.
                if (NumberingUtility.GetNumberingKind(numberingBaseFacilityEntity) == NumberingKind.RectDuct || NumberingUtility.GetNumberingKind(nextEntity) == NumberingKind.RectDuct)
                {
                    return false;
                }
            }

            // Entities of different numbering kinds never share a block; the kind of the numbering
            // base is used here, not that of baseEntity.
            if (NumberingUtility.GetNumberingKind(numberingBaseFacilityEntity) != NumberingUtility.GetNumberingKind(nextEntity))
            {
                return false;
            }

            // When the number check is decisive, its verdict is final; otherwise the remaining
            // rules apply.
            if (isSeparateByNumber)
            {
                isSeparateByNumberSame = false;

                if (IsSameBlockEntity_CheckSeparateByNumber(numberingBaseFacilityEntity, nextEntity, numberingClassification, ref isSeparateByNumberSame))
                {
                    return isSeparateByNumberSame;
                }
            }

            if (numberingClassification == NumberingClassification.Unit)
            {
                // For Unit, two non-module entities are split when one of them has the Wedge
                // 動作タイプ, reaches the other on port 2 without needing a wedge connection, and is
                // not a Burring. If either entity is a module, they join only when their ModuleIDs
                // are equal.
                if (numberingBaseFacilityEntity.IsModule == false && nextEntity.IsModule == false)
                {
                    if ((baseEntity.GetPropertyValue("動作タイプ") == "Wedge"))
                    {
                        isWedgeNeedConnect = false;
                        portNo2 = NumberingConnectInfo.GetConnectChaindNo(baseEntity, nextEntity, ref isWedgeNeedConnect);

                        if (isWedgeNeedConnect == false)
                        {
                            if (portNo2 == 2)
                            {
                                if (typeof(Burring).IsInstanceOfType(baseEntity) == false)
                                {
                                    return false;
                                }
                            }
                        }
                    }

                    if ((nextEntity.GetPropertyValue("動作タイプ") == "Wedge"))
                    {
                        isWedgeBaseConnect = false;
                        portNo = NumberingConnectInfo.GetConnectChaindNo(nextEntity, baseEntity, ref isWedgeBaseConnect);

                        if (isWedgeBaseConnect == false)
                        {
                            if (portNo == 2)
                            {
                                if (typeof(Burring).IsInstanceOfType(nextEntity) == false)
                                {
                                    return false;
                                }
                            }
                        }
                    }
                }
                else
                {
                    return numberingBaseFacilityEntity.ModuleID == nextEntity.ModuleID;
                }
            }
            // ownerNextEntity holds the owner of baseEntity, and useEntity that of nextEntity;
            // sharing an owner keeps them together.
            ownerNextEntity = GetOwnerEntityByFlange(baseEntity);
            useEntity = GetOwnerEntityByFlange(nextEntity);

            key = useEntity.EntityKey;

            if (ownerNextEntity.EntityKey != key)
            {
                // Going toward branches, the owner of nextEntity is checked, and going toward the
                // parent, the owner of baseEntity. When that owner is a key route entity, other
                // classifications always split.
                if (isToBranch)
                {
                    if (NumberingUtility.IsKeyRouteEntity(useEntity, numberingClassification))
                    {
                        if (numberingClassification == NumberingClassification.Unit)
                        {
                            // Unit keeps the two together unless the connect method between
                            // baseEntity and nextEntity divides.
                            if (NumberingConnectInfo.IsDivideConnectMethod(baseEntity, nextEntity))
                            {
                                return false;
                            }
                            else
                            {
                                return true;
                            }
                        }
                        return false;
                    }
                }
                else if (NumberingUtility.IsKeyRouteEntity(ownerNextEntity, numberingClassification))
                {
                    if (numberingClassification == NumberingClassification.Unit)
                    {
                        if (NumberingConnectInfo.IsDivideConnectMethod(baseEntity, nextEntity))
                        {
                            return false;
                        }
                        else
                        {
                            return true;
                        }
                    }
                    return false;
                }
            }
            // A shared owner, or different owners that are not key route entities on the checked
            // side, still join.
            return true;
        }

        /// <summary>
        /// 番号でブロックを区切るかチェック
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        private static bool IsSameBlockEntity_CheckSeparateByNumber(FacilityEntity baseEntity, FacilityEntity nextEntity, NumberingClassification numberingClassification, ref bool isSameBlock)
        {
            IFabricateNumbering baseFabricateNumbering;
            IFabricateNumbering nextFabricateNumbering;
            FabricateNumberingInfo nextNumberingInfo;
            FabricateNumberingInfo numberingInfo;

            // Returns true when the numbering numbers decide the question, with the verdict in
            // isSameBlock, and false when other rules must decide. Entities without
            // IFabricateNumbering compare as a new FabricateNumberingInfo.
            baseFabricateNumbering = baseEntity as IFabricateNumbering;
            if (baseFabricateNumbering != null)
            {
                numberingInfo = baseFabricateNumbering.FabricateNumbering;
            }
            else
            {
                numberingInfo = new FabricateNumberingInfo();
            }
            nextFabricateNumbering = nextEntity as IFabricateNumbering;
            if (nextFabricateNumbering != null)
            {
                nextNumberingInfo = nextFabricateNumbering.FabricateNumbering;
            }
            else
            {
                nextNumberingInfo = new FabricateNumberingInfo();
            }

            // Only Unit and Fabricate have a number rule; every other classification is undecided.
            if (numberingClassification != NumberingClassification.Fabricate)
            {
                if (numberingClassification != NumberingClassification.Unit)
                {
                    return false;
                }

                // Unit: equal unit numbers join. Otherwise a unit number on either side splits,
                // and no number on either side leaves it undecided.
                if (numberingInfo.EqualsUnitNumbering(nextNumberingInfo))
                {
                    isSameBlock = true;
                    return true;
                }

                if (numberingInfo.ExistUnitNumbering() || nextNumberingInfo.ExistUnitNumbering())
                {
                    isSameBlock = false;
                    return true;
                }
                return false;
            }

            // Fabricate: equal fabricate numbers do not force a join and leave the decision to
            // later rules, while unequal values with a number present on either side split.
            if (numberingInfo.EqualsFabricateNumbering(nextNumberingInfo))
            {
                return false;
            }

            if (numberingInfo.ExistFabricateNumbering() || nextNumberingInfo.ExistFabricateNumbering())
            {
                isSameBlock = false;
                return true;
            }
            return false;
        }

        /// <summary>
        /// 要素を追加する新規アイテム情報作成(ブロック単位)
        /// </summary>
        /// <param name="database">データベース</param>
        /// <param name="baseEntityKey">要素キー</param>
        private NumberingItem AddOrGetNumberingItem(Database database, EntityKey baseEntityKey, NumberingClassification numberingClassification)
        {
            NumberingItem numberingItem;

            // Returns the block's item for baseEntityKey, also through covered entity keys, so a
            // covered entity never gets a second item. Otherwise it creates one, marks a cap item
            // as the first cap when its entity's node has branches, and adds it.
            numberingItem = null;

            if (TryGetNumberingItemAtEntityKey(baseEntityKey, ref numberingItem))
            {
                return numberingItem;
            }
            numberingItem = NumberingItem.CreateItem(database, baseEntityKey, numberingClassification);

            if (typeof(INumberingCap).IsInstanceOfType(numberingItem))
            {
                FacilityEntity baseFacilityEntity = database.FindEntity(baseEntityKey) as FacilityEntity;
                if (baseFacilityEntity != null)
                {
                    ContainerNode useNode = baseFacilityEntity.GetContainerNode();
                    if (useNode != null)
                    {
                        if (useNode.BranchNodeCount != 0)
                        {
                            (numberingItem as INumberingCap).SetFirstCap();
                        }
                    }
                }
            }
            // The new item is stored under its own ItemKey, which later lookups and
            // AddOrGetNumberingItem calls find directly.
            AddItem(numberingItem);
            return numberingItem;
        }
        #endregion

        /// <summary>
        /// 次にたどるコンテナ情報(関数生成用ヘルパー)
        /// </summary>
        private class TagSearchNextInfo
        {
            /// <summary>
            /// 基本アイテム
            /// </summary>
            NumberingItem baseNumberingItem;

            /// <summary>
            /// 基本の親要素
            /// </summary>
            FacilityEntity baseEntity;

            /// <summary>
            /// Branch slot on baseNumberingItem under which a connection found at branchNode is
            /// stored.
            /// </summary>
            int numberingBranchIndex;
            /// <summary>
            /// Whether the walk arrived at branchNode through a wedge connection, as decided by
            /// Create_IsWedgeConnect.
            /// </summary>
            bool isBranchWedge;
            /// <summary>
            /// The container node the next step visits.
            /// </summary>
            ContainerNode branchNode;
            /// <summary>
            /// インスタンス
            /// </summary>
            public TagSearchNextInfo(NumberingItem baseNumberingItem, FacilityEntity baseEntity, int numberingBranchIndex, [MarshalAs(UnmanagedType.U1)] bool isBranchWedge, ContainerNode branchNode)
            {
                // Fields are set only here and exposed through read-only properties, so a queued
                // step keeps the state it was created with.
                this.baseNumberingItem = baseNumberingItem;
                this.baseEntity = baseEntity;
                this.numberingBranchIndex = numberingBranchIndex;
                this.isBranchWedge = isBranchWedge;
                this.branchNode = branchNode;
            }

            /// <summary>
            /// 基本アイテム
            /// </summary>
            public NumberingItem BaseNumberingItem
            {
                get
                {
                    return baseNumberingItem;
                }
            }

            /// <summary>
            /// 基本
            /// </summary>
            public FacilityEntity BaseEntity
            {
                get
                {
                    return baseEntity;
                }
            }

            /// <summary>
            /// 支線の番号
            /// </summary>
            public int NumberingBranchIndex
            {
                get
                {
                    return numberingBranchIndex;
                }
            }

            /// <summary>
            /// 支線がウェッジ接続か
            /// </summary>
            public bool IsBranchWedge
            {
                [return: MarshalAs(UnmanagedType.U1)]
                get
                {
                    return isBranchWedge;
                }
            }

            /// <summary>
            /// 支線部
            /// </summary>
            public ContainerNode BranchNode
            {
                get
                {
                    return branchNode;
                }
            }
        }

        /// <summary>
        /// Orders entity keys by their position in sortedItemKeys; a key missing from the list gets
        /// IndexOf -1 and sorts before every listed key.
        /// </summary>
        private class LastItemSorter : IComparer<EntityKey>
        {
            private List<EntityKey> sortedItemKeys;

            public LastItemSorter(List<EntityKey> sortedItemKeys)
            {
                this.sortedItemKeys = sortedItemKeys;
            }

            public virtual int Compare(EntityKey x, EntityKey y)
            {
                int xIndex, yIndex;

                // IndexOf scans the list, so each comparison takes time linear in its length.
                xIndex = sortedItemKeys.IndexOf(x);
                yIndex = sortedItemKeys.IndexOf(y);
                GC.KeepAlive(this);
                return xIndex - yIndex;
            }
        }

    }

}
