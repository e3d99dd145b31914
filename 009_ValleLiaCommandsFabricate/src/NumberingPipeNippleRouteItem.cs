/*
 * Represents one facility entity as a nipple on a route for fabrication numbering. It has one
 * parent connect-info slot and one branch slot, each filled separately by its own setter. Create
 * resolves the entity by key, and ItemKey and EntityKeySet expose only that entity's key.
 * Duplicate detection requires another nipple route item with the same PartsID before it defers to
 * the base comparison. Unlike caps, crosses, elbows and tees, this item returns false for
 * EnabledBlockFittingName.
 */
using ValleLia.Databases;
using ValleLia.Entities.Facility;
using ValleLia.Math;
using ValleLia.Shading;
using ValleLia.Tools;

namespace ValleLia.Commands.Fabricate
{
    /// <summary>
    /// NumberingPipeNippleRouteItemです。
    /// </summary>
    public class NumberingPipeNippleRouteItem : NumberingPipeJointBaseItem, INumberingRoute
    {
        #region メンバ変数

        /// <summary>
        /// 親線とのConnectInfoです。
        /// </summary>
        private NumberingConnectInfo parentConnectInfo = null;

        /// <summary>
        /// 枝線とのConnectInfoです。
        /// </summary>
        private NumberingConnectInfo branchConnectInfo = null;
        #endregion メンバ変数

        #region 静的メソッド

        /// <summary>
        /// インスタンスを生成します。
        /// </summary>
        /// <param name="database">データベースです。</param>
        /// <param name="entityKey">アイテムの形状KEYです。</param>
        /// <returns>インスタンスです。</returns>
        public static NumberingPipeNippleRouteItem Create(Database database, EntityKey entityKey)
        {
            // The as-cast turns both a missing entity and one that is not a FacilityEntity into
            // null, so either case returns null.
            FacilityEntity source = database.FindEntity(entityKey) as FacilityEntity;
            if (source == null)
            {
                return null;
            }

            // sourceEntity must be set here, because the key, name, size and weight members all
            // read it without a null check.
            NumberingPipeNippleRouteItem ret = new NumberingPipeNippleRouteItem();
            ret.sourceEntity = source;

            return ret;
        }

        #endregion 静的メソッド

        #region プロパティ

        /// <summary>
        /// 親線とのConnectInfoを取得します。
        /// </summary>
        public virtual NumberingConnectInfo ParentConnectInfo
        {
            get { return this.parentConnectInfo; }
        }

        /// <summary>
        /// 枝線とのConnectInfoを取得します。
        /// </summary>
        public virtual NumberingConnectInfo BranchConnectInfo
        {
            get { return this.branchConnectInfo; }
        }

        #endregion プロパティ

        #region ItemKey

        /// <summary>
        /// ItemKeyを取得します。
        /// </summary>
        public override EntityKey ItemKey
        {
            get
            {
                EntityKey ret = this.sourceEntity.EntityKey;

                return ret;
            }
        }

        #endregion ItemKey

        #region EntityKeySet

        /// <summary>
        /// EntityKeySetを取得します。
        /// </summary>
        public override EntityKeySet EntityKeySet
        {
            get
            {
                // A new one-element set is built on every read, so no two callers share the same
                // set.
                EntityKeySet ret = new EntityKeySet();

                EntityKey entityKey = this.sourceEntity.EntityKey;
                ret.Add(entityKey);

                return ret;
            }
        }

        #endregion EntityKeySet

        #region メソッド
        /// <summary>
        /// 親線とのConnectInfoを設定します。
        /// </summary>
        /// <param name="numberingConnectInfo">NumberingConnectInfoです。</param>
        public virtual void SetParentConnectInfo(NumberingConnectInfo numberingConnectInfo)
        {
            // The value is stored as given, null included, and replaces any earlier one. The
            // branch slot is independent, so the order of the two setters does not matter.
            this.parentConnectInfo = numberingConnectInfo;
        }

        /// <summary>
        /// 枝線とのConnectInfoを設定します。
        /// </summary>
        /// <param name="numberingConnectInfo">NumberingConnectInfoです。</param>
        public virtual void SetBranchConnectInfo(NumberingConnectInfo numberingConnectInfo)
        {
            this.branchConnectInfo = numberingConnectInfo;
        }

        /// <summary>
        /// 同じ部品かを判定します。
        /// </summary>
        /// <param name="numberingClassification">NumberingClassificationです。</param>
        /// <param name="otherNumberingItem">比較対象のNumberingItemです。</param>
        /// <returns>true:同じ部品 false:同じ部品でない</returns>
        public override bool IsDuplicateAttributeOnly(NumberingClassification numberingClassification, NumberingItem otherNumberingItem)
        {
            // A null argument, or an item that is not a NumberingPipeNippleRouteItem or a subclass
            // of it, gives false.
            NumberingPipeNippleRouteItem item = otherNumberingItem as NumberingPipeNippleRouteItem;
            if (item == null)
            {
                return false;
            }

            FacilityEntity thisEntity = this.sourceEntity;
            FacilityEntity thatEntity = item.sourceEntity;
            // Nipples of different parts are never duplicates. The base comparison runs only once
            // the PartsID values match, and its result is returned unchanged.
            if (thisEntity.PartsID != thatEntity.PartsID)
            {
                return false;
            }

            bool ret = base.IsDuplicateAttributeOnly(numberingClassification, otherNumberingItem);

            return ret;
        }

        #endregion メソッド

        /// <summary>
        /// 部品ブロック／部品製作リストの図番を取得する設定が有効かどうかを取得します。
        /// </summary>
        public override bool EnabledBlockFittingName
        {
            // Fixed at false for nipples.
            get { return false; }
        }
    }
}
