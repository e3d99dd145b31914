/*
 * Represents a spiral duct silencer as a straight counting item. Its abbreviation, and therefore
 * its name, is the entity's PartsItemName. Keys, connect info and the PartsID-based duplicate
 * check are inherited from the straight and joint base classes.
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
    /// スパイラルダクトの消音器の集計アイテムクラス
    /// </summary>
    public class NumberingSpiralDuctSilencerItem : NumberingSpiralDuctStraightItem
    {
        /// <summary>
        /// インスタンスを作成する
        /// </summary>
        /// <param name="database">データベース</param>
        /// <param name="entityKey">エンティティキー</param>
        /// <returns>作成したインスタンスが返却される</returns>
        public static NumberingSpiralDuctSilencerItem Create(Database database, EntityKey entityKey)
        {
            // A key without a FacilityEntity yields null.
            FacilityEntity entity = database.FindEntity(entityKey) as FacilityEntity;
            if (entity == null)
            {
                return null;
            }
            NumberingSpiralDuctSilencerItem newItem = new NumberingSpiralDuctSilencerItem();
            // This entity backs the abbreviation and all inherited properties.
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
                // The name mirrors the abbreviation.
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
                // PartsItemName is used directly, with no design symbol or parameter fallback.
                return sourceEntity.PartsItemName;
            }
        }
    }
}
