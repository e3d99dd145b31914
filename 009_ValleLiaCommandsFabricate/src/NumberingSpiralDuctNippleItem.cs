/*
 * Represents a spiral duct nipple as a straight counting item. Its abbreviation is the entity's
 * aggregate model number instead of the joint base's PartsSubSetCode lookup. Keys, connect info
 * and the PartsID-based duplicate check are inherited.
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
    /// スパイラルダクトのニップルの集計アイテムクラス
    /// </summary>
    public class NumberingSpiralDuctNippleItem : NumberingSpiralDuctStraightItem
    {
        /// <summary>
        /// インスタンスを作成する
        /// </summary>
        /// <param name="database">データベース</param>
        /// <param name="entityKey">エンティティキー</param>
        /// <returns>作成したインスタンスが返却される</returns>
        public static NumberingSpiralDuctNippleItem Create(Database database, EntityKey entityKey)
        {
            // Returns null unless the key resolves to a FacilityEntity.
            FacilityEntity entity = database.FindEntity(entityKey) as FacilityEntity;
            if (entity == null)
            {
                return null;
            }
            NumberingSpiralDuctNippleItem newItem = new NumberingSpiralDuctNippleItem();
            // This entity backs all inherited properties and the abbreviation below.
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
                // The model number replaces the base class's parameter lookup for nipples.
                return sourceEntity.AggregateModelNumber;
            }
        }
    }
}
