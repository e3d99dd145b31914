/*
 * Represents one facility entity as an elbow for fabrication numbering, with one parent
 * connect-info slot and one branch slot that are filled separately. Create finds the entity by key
 * and attaches it, and ItemKey and EntityKeySet report only that entity's key. Each slot stays
 * null until its setter is called and then holds the last value passed. The duplicate check
 * requires another elbow with the same PartsID before it defers to the base comparison.
 */
using ValleLia.Databases;
using ValleLia.Entities.Facility;
using ValleLia.Math;
using ValleLia.Shading;
using ValleLia.Tools;

namespace ValleLia.Commands.Fabricate
{
    /// <summary>
    /// NumberingPipeElbowItemです。
    /// </summary>
    public class NumberingPipeElbowItem : NumberingPipeJointBaseItem, INumberingElbow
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
        public static NumberingPipeElbowItem Create(Database database, EntityKey entityKey)
        {
            // A lookup that finds nothing, or finds an entity that is not a FacilityEntity, turns
            // into null through the as-cast, and the method then returns null.
            FacilityEntity source = database.FindEntity(entityKey) as FacilityEntity;
            if (source == null)
            {
                return null;
            }

            // sourceEntity is set right after construction because every other member reads it
            // without a null check.
            NumberingPipeElbowItem ret = new NumberingPipeElbowItem();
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
                // A new set with exactly one key is built on every read, so changes a caller makes
                // to it do not carry over.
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
            // Overwrites any earlier value, including with null. Neither setter reads the other
            // slot, so the two may be filled in either order.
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
            // A null argument or an item of another type gives false. For example, an elbow
            // compared with a cap is rejected before either PartsID is read.
            NumberingPipeElbowItem item = otherNumberingItem as NumberingPipeElbowItem;
            if (item == null)
            {
                return false;
            }

            FacilityEntity thisEntity = this.sourceEntity;
            FacilityEntity thatEntity = item.sourceEntity;
            // Elbows of different parts are never duplicates. The base comparison is reached only
            // when the identifiers are equal, and its result is returned as is.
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
            // Fixed at true for elbows.
            get { return true; }
        }

    }
}
