/*
 * Represents a spiral duct joint that is not covered by a more specific item class, as a straight
 * counting item. It overrides the abbreviation with a PartsSubSetCode lookup that falls back to
 * the entity's aggregate item. Keys, connect info and the PartsID-based duplicate check are
 * inherited.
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
    /// スパイラルダクトのその他の継手の集計アイテムクラス
    /// </summary>
    public class NumberingSpiralDuctOtherJointItem : NumberingSpiralDuctStraightItem
    {
        /// <summary>
        /// インスタンスを作成する
        /// </summary>
        /// <param name="database">データベース</param>
        /// <param name="entityKey">エンティティキー</param>
        /// <returns>作成したインスタンスが返却される</returns>
        public static NumberingSpiralDuctOtherJointItem Create(Database database, EntityKey entityKey)
        {
            // A key without a FacilityEntity behind it yields null.
            FacilityEntity entity = database.FindEntity(entityKey) as FacilityEntity;
            if (entity == null)
            {
                return null;
            }
            NumberingSpiralDuctOtherJointItem newItem = new NumberingSpiralDuctOtherJointItem();
            // All inherited properties read this entity.
            newItem.sourceEntity = entity;
            return newItem;
        }

        /// <summary>
        /// 略号
        /// </summary>
        public override string Abbreviation
        {
            get
            {
                string result = null;
                // A found PartsSubSetCode parameter wins, even when its value is empty.
                if (sourceEntity.GetParameter("PartsSubSetCode", ref result))
                {
                    return result;
                }
                // Used only when the entity lacks a PartsSubSetCode parameter.
                return sourceEntity.AggregateItem;
            }
        }
    }
}
