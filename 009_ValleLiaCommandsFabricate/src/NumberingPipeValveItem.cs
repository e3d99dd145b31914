/*
 * Represents a facility entity as a valve item in the straight family. Its weight resolves like
 * the joint weight, except that the fallback comes from the valve weight settings.
 */
using static ValleLia.Application;
using ValleLia.Databases;
using ValleLia.Entities.Facility;
using ValleLia.Math;
using ValleLia.Shading;
using ValleLia.Tools;

namespace ValleLia.Commands.Fabricate
{
    /// <summary>
    /// NumberingPipeValveItemです。
    /// </summary>
    public class NumberingPipeValveItem : NumberingPipeStraightItem
    {
        #region 静的メソッド

        /// <summary>
        /// インスタンスを生成します。
        /// </summary>
        /// <param name="database">データベースです。</param>
        /// <param name="entityKey">アイテムの形状KEYです。</param>
        /// <returns>インスタンスです。</returns>
        public static NumberingPipeValveItem Create(Database database, EntityKey entityKey)
        {
            // If the key does not resolve to a FacilityEntity, the as-cast gives null and the
            // method returns null.
            FacilityEntity source = database.FindEntity(entityKey) as FacilityEntity;
            if (source == null)
            {
                return null;
            }

            NumberingPipeValveItem ret = new NumberingPipeValveItem();
            ret.sourceEntity = source;

            return ret;
        }

        #endregion 静的メソッド

        #region プロパティ

        /// <summary>
        /// 重量を取得します。
        /// </summary>
        public override double Weight
        {
            get
            {
                double ret = 0.0;

                string parameter = null;
                // 重量(入力値)が取得できた時は重量設定ファイルより優先して使用する
                if (this.sourceEntity.GetParameter("重量", ref parameter))
                {
                    // Any parsed entered value, 0 included, is returned here, and the settings
                    // lookup below is skipped.
                    ret = StringConvert.ToDouble(parameter);

                    return ret;
                }

                FacilityEntity entity = this.sourceEntity;

                // Calls GetValveWeight rather than GetJointWeight, with ret still 0.0 as the
                // second argument.
                ret = Application.WeightSettings.GetValveWeight(entity.PartsID.FullID, ret);

                return ret;
            }
        }

        /// <summary>
        /// 部品ブロック／部品製作リストの図番を取得する設定が有効かどうかを取得します。
        /// </summary>
        public override bool EnabledBlockFittingName
        {
            // Fixed at false for valves.
            get { return false; }
        }

        #endregion プロパティ
    }
}
