/*
 * Represents a facility entity as a packing item in the straight family. It builds its part name
 * from PartsName and the Packing width, and uses that same text as its abbreviation.
 */
using ValleLia.Databases;
using ValleLia.Entities.Facility;
using ValleLia.Math;
using ValleLia.Shading;
using ValleLia.Tools;

namespace ValleLia.Commands.Fabricate
{
    /// <summary>
    /// NumberingPipePackingItemです。
    /// </summary>
    public class NumberingPipePackingItem : NumberingPipeStraightItem, INumberingPacking
    {
        #region 静的メソッド

        /// <summary>
        /// インスタンスを生成します。
        /// </summary>
        /// <param name="database">データベースです。</param>
        /// <param name="entityKey">アイテムの形状KEYです。</param>
        /// <returns>インスタンスです。</returns>
        public static NumberingPipePackingItem Create(Database database, EntityKey entityKey)
        {
            // Accepts any FacilityEntity. The Packing casts in the properties below rely on the
            // entity really being a Packing.
            FacilityEntity source = database.FindEntity(entityKey) as FacilityEntity;
            if (source == null)
            {
                return null;
            }

            NumberingPipePackingItem ret = new NumberingPipePackingItem();
            ret.sourceEntity = source;

            return ret;
        }

        #endregion 静的メソッド

        #region プロパティ

        /// <summary>
        /// 部品名称を取得します
        /// </summary>
        public override string PartName
        {
            get
            {
                string unit = "mm";

                // The direct cast throws InvalidCastException if the entity is not a Packing.
                Packing packing = (Packing)this.sourceEntity;
                string blank = " ";
                // Joins PartsName, a space, the width and "mm". For example, PartsName "P" with
                // Width 15 gives "P 15mm".
                string ret = this.sourceEntity.PartsName + blank + packing.Width + unit;

                return ret;
            }
        }

        /// <summary>
        /// 略号を取得します。
        /// （ガスケットの略号は、部品名称と同じにするため）
        /// </summary>
        public override string Abbreviation
        {
            get
            {
                // Reuses PartName, so the abbreviation is recomputed and always equals the part
                // name.
                string ret = this.PartName;

                return ret;
            }
        }

        /// <summary>
        /// RBC・値溶接代を追加するかどうかを表すプロパティを取得します。
        /// </summary>
        public bool IsWeldAllowance
        {
            get
            {
                // The answer comes from the Packing entity's IsWeld on each read and is not
                // stored.
                bool ret = ((Packing)this.sourceEntity).IsWeld();

                return ret;
            }
        }

        /// <summary>
        /// 部品ブロック／部品製作リストの図番を取得する設定が有効かどうかを取得します。
        /// </summary>
        public override bool EnabledBlockFittingName
        {
            // Fixed at false for packings.
            get { return false; }
        }

        #endregion プロパティ
    }
}
