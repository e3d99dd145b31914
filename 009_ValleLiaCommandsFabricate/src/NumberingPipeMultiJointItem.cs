/*
 * Wraps one facility entity, looked up by key, as a numbering item of the multi-joint kind. It
 * holds one parent-side route connection and a growable list of branch-side connections addressed
 * by index. Create returns null when the key does not resolve to a FacilityEntity. Callers then
 * fill the connections through SetParentConnectInfo and SetBranchConnectInfo and read them back
 * through ParentConnectInfo, the BranchConnectInfos indexer and BranchConnectCount. ItemKey and
 * EntityKeySet both come from the wrapped entity's key alone. A duplicate check requires the same
 * PartsID before it defers to the base comparison.
 */
using System;
using ValleLia.Entities.Facility;
using ValleLia.Tools;
using ValleLia.Databases;
using System.Collections.Generic;
using ValleLia.Entities;

namespace ValleLia.Commands.Fabricate
{
    /// <summary>
    /// 管内部品番号付与品番情報(複数継手型)
    /// </summary>
    public class NumberingPipeMultiJointItem : NumberingPipeJointBaseItem, INumberingMultiJoint
    {
        /// <summary>
        /// 親側のルート接続情報
        /// </summary>
        NumberingConnectInfo parentConnectInfo;

        /// <summary>
        /// 枝側のルート接続情報
        /// </summary>
        List<NumberingConnectInfo> branchConnectInfos = new List<NumberingConnectInfo>();

        /// <summary>
        /// 管内部品番号付与品番情報を生成する
        /// </summary>
        /// <param name="database">データベース</param>
        /// <param name="entityKey">エンティティキー</param>
        /// <returns>生成した管内部品番号付与品番情報</returns>
        public static NumberingPipeMultiJointItem Create(Database database, EntityKey entityKey)
        {
            //物管内エンティティを検索する
            var facilityEntity = database.FindEntity(entityKey) as FacilityEntity;
            // A missing key, or one that resolves to a non-facility entity, gives null instead of
            // an item, so callers must null-check the result.
            if (facilityEntity == null)
            {
                return null;
            }

            //管内部品番号付与品番情報を生成する
            var newItem = new NumberingPipeMultiJointItem();
            // The wrapped entity is the only state set here. The parent connection starts null and
            // the branch list starts with zero slots.
            newItem.sourceEntity = facilityEntity;

            return newItem;
        }

        /// <summary>
        /// 親側のルート接続情報
        /// </summary>
        public virtual NumberingConnectInfo ParentConnectInfo
        {
            get
            {
                return this.parentConnectInfo;
            }
        }

        /// <summary>
        /// 枝側のルート接続情報
        /// </summary>
        /// <param name="index">接続情報のインデックス</param>
        /// <returns>指定したインデックスの枝側のルート接続情報</returns>
        [System.Runtime.CompilerServices.IndexerName("BranchConnectInfos")]
        public virtual NumberingConnectInfo this[int index]
        {
            get
            {
                // Out-of-range indices, including negative ones, return null instead of throwing,
                // so a caller can probe past BranchConnectCount. A slot inside the range can also
                // be null when SetBranchConnectInfo skipped over it.
                if ((index >= 0) && (index < this.branchConnectInfos.Count))
                {
                    var numberingConnectInfo = this.branchConnectInfos[index];
                    GC.KeepAlive(this);
                    return numberingConnectInfo;
                }
                else
                {
                    GC.KeepAlive(this);
                    return null;
                }
            }
        }

        /// <summary>
        /// 枝側のルート接続情報の数
        /// </summary>
        public virtual int BranchConnectCount
        {
            get
            {
                // This counts slots, not filled connections. After only SetBranchConnectInfo(3, x)
                // it returns 4, and slots 0 to 2 hold null.
                var count = this.branchConnectInfos.Count;
                GC.KeepAlive(this);
                return count;
            }
        }

        /// <summary>
        /// 品番情報のキー
        /// </summary>
        public override EntityKey ItemKey
        {
            get
            {
                var entityKey = this.sourceEntity.EntityKey;
                GC.KeepAlive(this);
                return entityKey;
            }
        }

        /// <summary>
        /// 親部品情報に紐付く部品情報のエンティティキーの一覧
        /// </summary>
        public override EntityKeySet EntityKeySet
        {
            get
            {
                // A new set is built on every read and holds only this item's own key, so changing
                // the returned set does not affect the item.
                var entityKeySet = new EntityKeySet();
                var entityKey = this.sourceEntity.EntityKey;
                entityKeySet.Add(entityKey);
                GC.KeepAlive(this);
                return entityKeySet;
            }
        }

        /// <summary>
        /// 親側のルート接続情報を設定する
        /// </summary>
        /// <param name="numberingConnectInfo">接続情報</param>
        public virtual void SetParentConnectInfo(NumberingConnectInfo numberingConnectInfo)
        {
            this.parentConnectInfo = numberingConnectInfo;
        }

        /// <summary>
        /// 枝側のルート接続情報を設定する
        /// </summary>
        /// <param name="branchIndex">接続情報のインデックス</param>
        /// <param name="numberingConnectInfo">接続情報</param>
        public virtual void SetBranchConnectInfo(int branchIndex, NumberingConnectInfo numberingConnectInfo)
        {
            // The list is padded with null slots until the index exists, so branches can be set in
            // any order. Setting index 2 on an empty list adds three nulls (Count 3) and then
            // fills slot 2. A negative index skips the loop, and the list assignment then throws.
            while (branchIndex >= this.branchConnectInfos.Count)
            {
                this.branchConnectInfos.Add(null);
            }

            this.branchConnectInfos[branchIndex] = numberingConnectInfo;

            GC.KeepAlive(this);
        }

        /// <summary>
        /// 属性値のみが重複かどうかを調べる
        /// </summary>
        /// <param name="numberingClassification">集計区分</param>
        /// <param name="otherNumberingItem">他の品番情報</param>
        /// <returns>属性値のみが重複ならtrue</returns>
        public override bool IsDuplicateAttributeOnly(NumberingClassification numberingClassification, NumberingItem otherNumberingItem)
        {
            //他の品番情報が管内部品番号付与品番情報でなければfalse
            var otherItem = otherNumberingItem as NumberingPipeMultiJointItem;
            // An item of any other class never counts as an attribute-only duplicate, even when
            // its attributes match.
            if (otherItem == null)
            {
                return false;
            }

            //部品IDが異なれば重複ではない
            var sourcePipeEntity = this.sourceEntity;
            var otherPipeEntity = otherItem.sourceEntity;
            // Only items with equal PartsID reach the base comparison; a different part always
            // ends the check with false.
            if (sourcePipeEntity.PartsID != otherPipeEntity.PartsID)
            {
                GC.KeepAlive(this);
                return false;
            }

            return base.IsDuplicateAttributeOnly(numberingClassification, otherNumberingItem);
        }

        /// <summary>
        /// 枝側継手部品名の使用を有効にするかを示す値にの取得する
        /// </summary>
        public override bool EnabledBlockFittingName
        {
            get
            {
                // This returns true for every multi-joint item, so the branch-side fitting name is
                // always enabled for this class.
                return true;
            }
        }
    }
}
