/*
 * Represents a spiral duct canvas as a straight counting item. Its name and abbreviation come from
 * either the design symbol or the parts item name, depending on whether the entity is a design
 * symbol. Keys, connect info and the PartsID-based duplicate check are inherited.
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
    /// スパイラルダクトのキャンバスの集計アイテムクラス
    /// </summary>
    public class NumberingSpiralDuctCanvasItem : NumberingSpiralDuctStraightItem
    {
        /// <summary>
        /// インスタンスを作成する
        /// </summary>
        /// <param name="database">データベース</param>
        /// <param name="entityKey">エンティティキー</param>
        /// <returns>作成したインスタンスが返却される</returns>
        public static NumberingSpiralDuctCanvasItem Create(Database database, EntityKey entityKey)
        {
            // Returns null unless the key resolves to a FacilityEntity.
            FacilityEntity entity = database.FindEntity(entityKey) as FacilityEntity;
            if (entity == null)
            {
                return null;
            }
            NumberingSpiralDuctCanvasItem newItem = new NumberingSpiralDuctCanvasItem();
            // The inherited properties and this class's Abbreviation both read this entity.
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
                // The name is the abbreviation, so both change together.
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
                // Design symbol entities show their DesignSymbolName. All others use
                // PartsItemName.
                if (sourceEntity.IsDesignSymbol())
                {
                    return sourceEntity.DesignSymbolName;
                }
                else
                {
                    return sourceEntity.PartsItemName;
                }
            }
        }
    }
}
