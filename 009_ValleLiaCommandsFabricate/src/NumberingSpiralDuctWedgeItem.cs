/*
 * Represents a spiral duct gore pipe as a straight counting item. It adds only a factory; naming,
 * keys, connect info and the duplicate check come from the base classes.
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
    /// スパイラルダクトのゴア管の集計アイテムクラス
    /// </summary>
    public class NumberingSpiralDuctWedgeItem : NumberingSpiralDuctStraightItem
    {
        /// <summary>
        /// インスタンスを作成する
        /// </summary>
        /// <param name="database">データベース</param>
        /// <param name="entityKey">エンティティキー</param>
        /// <returns>作成したインスタンスが返却される</returns>
        public static NumberingSpiralDuctWedgeItem Create(Database database, EntityKey entityKey)
        {
            // Returns null unless the key resolves to a FacilityEntity.
            FacilityEntity entity = database.FindEntity(entityKey) as FacilityEntity;
            if (entity == null)
            {
                return null;
            }
            NumberingSpiralDuctWedgeItem newItem = new NumberingSpiralDuctWedgeItem();
            // The inherited properties all read sourceEntity, so it is assigned before the item is
            // returned.
            newItem.sourceEntity = entity;
            return newItem;
        }
    }
}
