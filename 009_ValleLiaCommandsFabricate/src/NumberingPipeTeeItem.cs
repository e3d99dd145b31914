/*
 * Represents one facility entity as a tee for fabrication numbering. It holds one parent
 * connect-info slot and two numbered branch slots, each filled separately by its own setter.
 * Create resolves the entity by key and attaches it, and ItemKey and EntityKeySet report only that
 * entity's key. Each slot is null until set and then holds the last value passed, and nothing
 * forces the branches to be filled in order. The duplicate check requires another tee with the
 * same PartsID before it defers to the base comparison.
 */
using ValleLia.Databases;
using ValleLia.Entities.Facility;
using ValleLia.Math;
using ValleLia.Shading;
using ValleLia.Tools;

namespace ValleLia.Commands.Fabricate
{
    /// <summary>
    /// NumberingPipeTeeItemです。
    /// </summary>
    public class NumberingPipeTeeItem : NumberingPipeJointBaseItem, INumberingTee
    {
        #region メンバ変数

        /// <summary>
        /// 親線とのConnectInfoです。
        /// </summary>
        private NumberingConnectInfo parentConnectInfo = null;

        /// <summary>
        /// 枝線とのConnectInfoです。
        /// </summary>
        private NumberingConnectInfo branchConnectInfo1 = null;

        /// <summary>
        /// 枝線とのConnectInfoです。
        /// </summary>
        private NumberingConnectInfo branchConnectInfo2 = null;
        #endregion メンバ変数

        #region 静的メソッド

        /// <summary>
        /// インスタンスを生成します。
        /// </summary>
        /// <param name="database">データベースです。</param>
        /// <param name="entityKey">アイテムの形状KEYです。</param>
        /// <returns>インスタンスです。</returns>
        public static NumberingPipeTeeItem Create(Database database, EntityKey entityKey)
        {
            // The as-cast gives null for a missing entity or for one that is not a FacilityEntity,
            // and either case returns null.
            FacilityEntity source = database.FindEntity(entityKey) as FacilityEntity;
            if (source == null)
            {
                return null;
            }

            // sourceEntity is assigned right away because the other members read it without
            // checking for null.
            NumberingPipeTeeItem ret = new NumberingPipeTeeItem();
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
            // Returns null until SetParentConnectInfo is called. The two branch getters below
            // follow the same rule with their own setters.
            get { return this.parentConnectInfo; }
        }

        /// <summary>
        /// 枝線とのConnectInfoを取得します。
        /// </summary>
        public virtual NumberingConnectInfo BranchConnectInfo1
        {
            get { return this.branchConnectInfo1; }
        }

        /// <summary>
        /// 枝線とのConnectInfoを取得します。
        /// </summary>
        public virtual NumberingConnectInfo BranchConnectInfo2
        {
            get { return this.branchConnectInfo2; }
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
                // Built fresh on every read with exactly one key, so the set is never shared.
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
            this.parentConnectInfo = numberingConnectInfo;
        }

        /// <summary>
        /// 枝線とのConnectInfoを設定します。
        /// </summary>
        /// <param name="numberingConnectInfo">NumberingConnectInfoです。</param>
        public virtual void SetBranchConnectInfo1(NumberingConnectInfo numberingConnectInfo)
        {
            // The branch setters write separate fields, so branch 2 can be set while branch 1 is
            // still null, and calling a setter again replaces the earlier value.
            this.branchConnectInfo1 = numberingConnectInfo;
        }

        /// <summary>
        /// 枝線とのConnectInfoを設定します。
        /// </summary>
        /// <param name="numberingConnectInfo">NumberingConnectInfoです。</param>
        public virtual void SetBranchConnectInfo2(NumberingConnectInfo numberingConnectInfo)
        {
            this.branchConnectInfo2 = numberingConnectInfo;
        }

        /// <summary>
        /// 同じ部品かを判定します。
        /// </summary>
        /// <param name="numberingClassification">NumberingClassificationです。</param>
        /// <param name="otherNumberingItem">比較対象のNumberingItemです。</param>
        /// <returns>true:同じ部品 false:同じ部品でない</returns>
        public override bool IsDuplicateAttributeOnly(NumberingClassification numberingClassification, NumberingItem otherNumberingItem)
        {
            // A null argument, or an item that is not a NumberingPipeTeeItem or a subclass of it,
            // gives false. For example, a tee compared with a cross of the same part still returns
            // false.
            NumberingPipeTeeItem item = otherNumberingItem as NumberingPipeTeeItem;
            if (item == null)
            {
                return false;
            }

            FacilityEntity thisEntity = this.sourceEntity;
            FacilityEntity thatEntity = item.sourceEntity;
            // Tees of different parts are never duplicates. The base comparison is reached only
            // when the identifiers match, and its result is returned unchanged.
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
            // Fixed at true for tees.
            get { return true; }
        }

    }
}
