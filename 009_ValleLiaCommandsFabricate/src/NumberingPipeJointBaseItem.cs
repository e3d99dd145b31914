/*
 * Supplies the entity-backed fields that every pipe joint and straight numbering item shares. Each
 * value is read from the protected sourceEntity each time it is asked for, and nothing is cached.
 * The part name falls back from the property keyed "通称" to PartsName, and weight takes an entered
 * parameter over the joint weight settings. The individual, fabricate and unit name and number
 * pairs are each gated by their own Exist check, giving an empty string or 0 when it fails. Each
 * concrete subclass must fix EnabledBlockFittingName.
 */
using static ValleLia.Application;
using ValleLia.Entities;
using ValleLia.Entities.Facility;
using ValleLia.Math;
using ValleLia.Tools;

namespace ValleLia.Commands.Fabricate
{
    /// <summary>
    /// NumberingPipeJointBaseItemです。
    /// </summary>
    public abstract class NumberingPipeJointBaseItem : NumberingPipeItem
    {
        #region メンバ変数

        /// <summary>
        /// 元となるFacilityです。
        /// </summary>
        protected FacilityEntity sourceEntity = null;

        #endregion メンバ変数

        #region プロパティ

        /// <summary>
        /// 部品ブロック／部品製作リストの図番を取得する設定が有効かどうかを取得します。
        /// </summary>
        public abstract bool EnabledBlockFittingName
        {
            // Abstract with no stored value, so each subclass returns its own constant: true for
            // caps, crosses, elbows, sockets and tees, and false for nipples, notches, packings,
            // user-part valves, valves and wedges.
            get;
        }

        /// <summary>
        /// 部品名称を取得します。
        /// </summary>
        public override string PartName
        {
            get
            {
                // The direct cast requires the runtime entity to be a PartsEntity, and any other
                // FacilityEntity makes it throw InvalidCastException.
                string partName = ((PartsEntity)this.sourceEntity).GetPropertyValue("通称");
                // A null or empty value for "通称" falls back to PartsName. For example, an entity
                // with no "通称" value reports its PartsName as the part name.
                if (string.IsNullOrEmpty(partName))
                {
                    partName = this.sourceEntity.PartsName;
                }

                return partName;
            }
        }

        /// <summary>
        /// 略号を取得します。
        /// </summary>
        public override string Abbreviation
        {
            get
            {
                string ret = ((PartsEntity)this.sourceEntity).GetPropertyValue("略号");

                return ret;
            }
        }

        /// <summary>
        /// 規格（サイズ名称）を取得します。
        /// </summary>
        public override string Size
        {
            get
            {
                string ret = this.sourceEntity.GetFabricatePartsName();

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
                string ret = this.sourceEntity.GetFabricateSizeText();

                return ret;
            }
        }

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
                    // Returning here means a parsed entered value, even 0, is used and the
                    // settings lookup below is skipped.
                    ret = StringConvert.ToDouble(parameter);

                    return ret;
                }

                FacilityEntity entity = this.sourceEntity;

                // ret is still 0.0 at this point, so 0.0 is what is passed as the second argument
                // next to the part's full ID.
                ret = Application.WeightSettings.GetJointWeight(entity.PartsID.FullID, ret);

                return ret;
            }
        }

        /// <summary>
        /// 個別部品名称を取得します。
        /// </summary>
        public override string IndividualName
        {
            get
            {
                string ret = string.Empty;

                IFabricateNumbering fabricateNumbering = this.sourceEntity as IFabricateNumbering;
                // The && stops evaluation when the cast fails, so FabricateNumbering is never read
                // on an entity without IFabricateNumbering. In that case, or when
                // ExistIndividualNumbering is false, the result stays the empty string.
                if (fabricateNumbering != null && fabricateNumbering.FabricateNumbering.ExistIndividualNumbering())
                {
                    ret = fabricateNumbering.FabricateNumbering.IndividualName;
                }

                return ret;
            }
        }

        /// <summary>
        /// 個別部品番号を取得します。
        /// </summary>
        public override int IndividualNumber
        {
            get
            {
                int ret = 0;

                IFabricateNumbering fabricateNumbering = this.sourceEntity as IFabricateNumbering;
                // Uses the same gate as IndividualName, so the name and number appear or disappear
                // together, and 0 is returned when there is no individual numbering.
                if (fabricateNumbering != null && fabricateNumbering.FabricateNumbering.ExistIndividualNumbering())
                {
                    ret = fabricateNumbering.FabricateNumbering.IndividualNumber;
                }

                return ret;
            }
        }

        /// <summary>
        /// Fabricate名を取得します。
        /// </summary>
        public override string FabricateName
        {
            get
            {
                string ret = string.Empty;

                IFabricateNumbering fabricateNumbering = this.sourceEntity as IFabricateNumbering;
                // Gated by ExistFabricateNumbering rather than the individual check, so an entity
                // can have a fabricate name without an individual one, or the reverse.
                if (fabricateNumbering != null && fabricateNumbering.FabricateNumbering.ExistFabricateNumbering())
                {
                    ret = fabricateNumbering.FabricateNumbering.FabricateName;
                }

                return ret;
            }
        }

        /// <summary>
        /// Fabricate番号を取得します。
        /// </summary>
        public override int FabricateNumber
        {
            get
            {
                int ret = 0;

                IFabricateNumbering fabricateNumbering = this.sourceEntity as IFabricateNumbering;
                if (fabricateNumbering != null && fabricateNumbering.FabricateNumbering.ExistFabricateNumbering())
                {
                    ret = fabricateNumbering.FabricateNumbering.FabricateNumber;
                }

                return ret;
            }
        }

        /// <summary>
        /// ユニット名を取得します。
        /// </summary>
        public override string UnitName
        {
            get
            {
                string ret = string.Empty;

                IFabricateNumbering fabricateNumbering = this.sourceEntity as IFabricateNumbering;
                // Unit values are gated separately by ExistUnitNumbering. When it fails, UnitName
                // is empty and UnitNumber below is 0.
                if (fabricateNumbering != null && fabricateNumbering.FabricateNumbering.ExistUnitNumbering())
                {
                    ret = fabricateNumbering.FabricateNumbering.UnitName;
                }

                return ret;
            }
        }

        /// <summary>
        /// ユニット番号を取得します。
        /// </summary>
        public override int UnitNumber
        {
            get
            {
                int ret = 0;

                IFabricateNumbering fabricateNumbering = this.sourceEntity as IFabricateNumbering;
                if (fabricateNumbering != null && fabricateNumbering.FabricateNumbering.ExistUnitNumbering())
                {
                    ret = fabricateNumbering.FabricateNumbering.UnitNumber;
                }

                return ret;
            }
        }

        #endregion プロパティ
    }
}
