/*
 * Represents a UserPart entity as a valve item in the straight family. Its part name comes from
 * PartsName and its sized name from PartsItemName.
 */
using ValleLia.Databases;
using ValleLia.Entities.Facility;
using ValleLia.Math;
using ValleLia.Shading;
using ValleLia.Tools;

namespace ValleLia.Commands.Fabricate
{
    /// <summary>
    /// NumberingPipeUserPartValveItemです。
    /// </summary>
    public class NumberingPipeUserPartValveItem : NumberingPipeStraightItem
    {
        #region 静的メソッド

        /// <summary>
        /// インスタンスを生成します。
        /// </summary>
        /// <param name="database">データベースです。</param>
        /// <param name="entityKey">アイテムの形状KEYです。</param>
        /// <returns>インスタンスです。</returns>
        public static NumberingPipeUserPartValveItem Create(Database database, EntityKey entityKey)
        {
            // Unlike the other Create methods, this one requires a UserPart. Any other entity, or
            // no entity, makes it return null.
            UserPart source = database.FindEntity(entityKey) as UserPart;
            if (source == null)
            {
                return null;
            }

            NumberingPipeUserPartValveItem ret = new NumberingPipeUserPartValveItem();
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
                // Because Create stores only a UserPart, this as-cast yields a UserPart for an
                // instance built through Create.
                UserPart fnp = this.sourceEntity as UserPart;
                string ret = fnp.PartsName;

                return ret;
            }
        }

        /// <summary>
        /// 規格（サイズ名称）＋単位を取得します。
        /// </summary>
        public override string SizeWithUnit
        {
            get
            {
                UserPart fnp = this.sourceEntity as UserPart;
                // Returns PartsItemName in place of the base's formatted size text.
                string ret = fnp.PartsItemName;

                return ret;
            }
        }

        /// <summary>
        /// 部品ブロック／部品製作リストの図番を取得する設定が有効かどうかを取得します。
        /// </summary>
        public override bool EnabledBlockFittingName
        {
            // Fixed at false for user-part valves.
            get { return false; }
        }

        #endregion プロパティ
    }
}
