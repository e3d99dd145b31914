/*
 * Represents a spiral duct branch joint as a counting item. It adds only a factory. Keys, texts,
 * connect info and the duplicate check all come from NumberingSpiralDuctStraightItem and its joint
 * base class.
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
    /// スパイラルダクトの分岐部（ワイツ等）の集計アイテムクラス
    /// </summary>
    public class NumberingSpiralDuctBranchJointItem : NumberingSpiralDuctStraightItem
    {
        /// <summary>
        /// インスタンスを作成する
        /// </summary>
        /// <param name="database">データベース</param>
        /// <param name="entityKey">エンティティキー</param>
        /// <returns>作成したインスタンスが返却される</returns>
        public static NumberingSpiralDuctBranchJointItem Create(Database database, EntityKey entityKey)
        {
            // A key that does not resolve to a FacilityEntity yields null.
            FacilityEntity entity = database.FindEntity(entityKey) as FacilityEntity;
            if (entity == null)
            {
                return null;
            }
            NumberingSpiralDuctBranchJointItem newItem = new NumberingSpiralDuctBranchJointItem();
            // Every inherited property reads sourceEntity, so it must be set here before the item
            // is used.
            newItem.sourceEntity = entity;
            return newItem;
        }
    }
}
