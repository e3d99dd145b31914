/*
 * Abstract base for the straight-family numbering items, that is notches, packings, sockets,
 * user-part valves, valves and wedges. It holds one parent connect-info slot and one branch slot,
 * and the slots are protected so subclasses can reach them directly. ItemKey and EntityKeySet
 * expose only the source entity's key. Subclasses add a Create method and the
 * EnabledBlockFittingName constant, and some of them override name, size or weight.
 */
using ValleLia.Entities.Facility;
using ValleLia.Math;
using ValleLia.Shading;
using ValleLia.Tools;

namespace ValleLia.Commands.Fabricate
{
    /// <summary>
    /// NumberingPipeStraightItemです。
    /// </summary>
    public abstract class NumberingPipeStraightItem : NumberingPipeJointBaseItem, INumberingStraight
    {
        #region メンバ変数

        /// <summary>
        /// 親線とのConnectInfoです。
        /// </summary>
        protected NumberingConnectInfo parentConnectInfo = null;

        /// <summary>
        /// 枝線とのConnectInfoです。
        /// </summary>
        protected NumberingConnectInfo branchConnectInfo = null;

        #endregion メンバ変数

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
                // A new one-key set is built on each read, so a caller that changes it does not
                // affect later reads.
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
            // Stores the value as given, null included. The branch setter below is independent, so
            // the two may be filled in either order.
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
            // The check accepts any straight-family item, not only the same subclass. A valve and
            // a socket with equal PartsID values therefore both go on to the base comparison,
            // while a null argument or a non-straight item gives false.
            NumberingPipeStraightItem item = otherNumberingItem as NumberingPipeStraightItem;
            if (item == null)
            {
                return false;
            }

            FacilityEntity thisEntity = this.sourceEntity;
            FacilityEntity thatEntity = item.sourceEntity;
            // Different parts identifiers mean not a duplicate, whatever the base comparison would
            // say.
            if (thisEntity.PartsID != thatEntity.PartsID)
            {
                return false;
            }

            bool ret = base.IsDuplicateAttributeOnly(numberingClassification, otherNumberingItem);

            return ret;
        }

        #endregion メソッド
    }
}
