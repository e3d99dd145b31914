/*
 * Shared base for spiral duct joints that sit in line on a route. Each item stands for exactly one
 * FacilityEntity. It stores parent and branch connect info that callers set. Two items match on
 * attributes only when both are straight items with the same PartsID and the inherited check also
 * agrees.
 */
using ValleLia.Databases;
using ValleLia.Drawing;
using ValleLia.Entities;
using ValleLia.Entities.Facility;
using ValleLia.Math;
using ValleLia.Primitives;
using ValleLia.Shading;
using ValleLia.Tools;
namespace ValleLia.Commands.Fabricate
{
    /// <summary>
    /// スパイラルダクトの直線継手集計アイテムクラスの基底クラス
    /// </summary>
    public abstract class NumberingSpiralDuctStraightItem : NumberingSpiralDuctJointBaseItem, INumberingStraight
    {
        /// <summary>
        /// 親方向の継手情報
        /// </summary>
        protected NumberingConnectInfo parentConnectInfo;
        /// <summary>
        /// 分岐の継手情報
        /// </summary>
        protected NumberingConnectInfo branchConnectInfo;
        /// <summary>
        /// 親方向の継手情報
        /// </summary>
        public virtual NumberingConnectInfo ParentConnectInfo
        {
            get
            {
                // Null until SetParentConnectInfo is called.
                return this.parentConnectInfo;
            }
        }
        /// <summary>
        /// 分岐の継手情報
        /// </summary>
        public virtual NumberingConnectInfo BranchConnectInfo
        {
            get
            {
                // Null until SetBranchConnectInfo is called.
                return this.branchConnectInfo;
            }
        }
        /// <summary>
        /// 配管ルートの集計対象エンティティのエンティティキー
        /// </summary>
        public override EntityKey ItemKey
        {
            get
            {
                // The item is keyed by its single source entity.
                return sourceEntity.EntityKey;
            }
        }
        /// <summary>
        /// 配管ルートを構成するエンティティのエンティティキーのリスト
        /// </summary>
        public override EntityKeySet EntityKeySet
        {
            get
            {
                // A new one-element set is built on each read.
                EntityKeySet entityKeySet = new EntityKeySet();
                entityKeySet.Add(sourceEntity.EntityKey);
                return entityKeySet;
            }
        }
        /// <summary>
        /// 親方向の継手情報を設定する
        /// </summary>
        /// <param name="numberingConnectInfo">親方向の継手情報</param>
        public virtual void SetParentConnectInfo(NumberingConnectInfo numberingConnectInfo)
        {
            // Overwrites any earlier value.
            parentConnectInfo = numberingConnectInfo;
        }
        /// <summary>
        /// 分岐の継手情報を設定する
        /// </summary>
        /// <param name="numberingConnectInfo">分岐の継手情報</param>
        public virtual void SetBranchConnectInfo(NumberingConnectInfo numberingConnectInfo)
        {
            // Overwrites any earlier value.
            branchConnectInfo = numberingConnectInfo;
        }
        /// <summary>
        /// 判定属性値のみをチェックして重複判定を判定する
        /// </summary>
        /// <param name="numberingClassification">集計分類</param>
        /// <param name="otherNumberingItem">比較対象とする集計アイテム</param>
        /// <returns>重複している場合にはtrueが返却される</returns>
        public override bool IsDuplicateAttributeOnly(NumberingClassification numberingClassification, NumberingItem otherNumberingItem)
        {
            // Any straight subclass can match another straight subclass here. The type test
            // accepts the shared base, not only the exact class.
            NumberingSpiralDuctStraightItem otherItem = otherNumberingItem as NumberingSpiralDuctStraightItem;
            if (otherItem == null)
            {
                return false;
            }
            // A different PartsID always means not a duplicate.
            if (this.sourceEntity.PartsID != otherItem.sourceEntity.PartsID)
            {
                return false;
            }
            // With equal PartsID, the inherited comparison gives the final answer.
            return base.IsDuplicateAttributeOnly(numberingClassification, otherNumberingItem);
        }
    }
}
