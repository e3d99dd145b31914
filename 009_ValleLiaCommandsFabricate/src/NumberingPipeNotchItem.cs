/*
 * Represents a facility entity as a notch item and inherits the connect-info slots, keys and
 * duplicate check of the straight base.
 */
using ValleLia.Databases;
using ValleLia.Entities.Facility;
using ValleLia.Math;
using ValleLia.Shading;
using ValleLia.Tools;

namespace ValleLia.Commands.Fabricate
{
    /// <summary>
    /// NumberingPipeNotchItemです。
    /// </summary>
    public class NumberingPipeNotchItem : NumberingPipeStraightItem, INumberingNotch
    {
        #region 静的メソッド

        /// <summary>
        /// インスタンスを生成します。
        /// </summary>
        /// <param name="database">データベースです。</param>
        /// <param name="entityKey">アイテムの形状KEYです。</param>
        /// <returns>インスタンスです。</returns>
        public static NumberingPipeNotchItem Create(Database database, EntityKey entityKey)
        {
            // A key that does not resolve to a FacilityEntity gives null through the as-cast, and
            // the method returns null.
            FacilityEntity source = database.FindEntity(entityKey) as FacilityEntity;
            if (source == null)
            {
                return null;
            }

            NumberingPipeNotchItem ret = new NumberingPipeNotchItem();
            ret.sourceEntity = source;

            return ret;
        }

        #endregion 静的メソッド

        #region プロパティ

        /// <summary>
        /// 部品ブロック／部品製作リストの図番を取得する設定が有効かどうかを取得します。
        /// </summary>
        public override bool EnabledBlockFittingName
        {
            // Fixed at false for notches.
            get { return false; }
        }

        #endregion プロパティ
    }
}
