/*
 * Represents a spiral duct variable air volume unit as a straight counting item. Its name and
 * abbreviation are both the entity's PartsItemName. Keys, connect info and the PartsID-based
 * duplicate check are inherited from the straight and joint base classes.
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
    /// スパイラルダクトの可変風量ユニットの集計アイテムクラス
    /// </summary>
    public class NumberingSpiralDuctVAVCAVItem : NumberingSpiralDuctStraightItem
    {
        /// <summary>
        /// インスタンスを作成する
        /// </summary>
        /// <param name="database">データベース</param>
        /// <param name="entityKey">エンティティキー</param>
        /// <returns>作成したインスタンスが返却される</returns>
        public static NumberingSpiralDuctVAVCAVItem Create(Database database, EntityKey entityKey)
        {
            // A key that does not resolve to a FacilityEntity gives null.
            FacilityEntity entity = database.FindEntity(entityKey) as FacilityEntity;
            if (entity == null)
            {
                return null;
            }
            NumberingSpiralDuctVAVCAVItem newItem = new NumberingSpiralDuctVAVCAVItem();
            // All properties, inherited and overridden, read this entity.
            newItem.sourceEntity = entity;
            return newItem;
        }

        /// <summary>
        /// 名称
        /// </summary>
        public override string Name
        {
            get
            {
                // The name is the abbreviation.
                return Abbreviation;
            }
        }

        /// <summary>
        /// 略号
        /// </summary>
        public override string Abbreviation
        {
            get
            {
                // PartsItemName replaces the base class's PartsSubSetCode lookup.
                return sourceEntity.PartsItemName;
            }
        }
    }
}
