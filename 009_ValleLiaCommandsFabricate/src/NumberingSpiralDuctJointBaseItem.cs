/*
 * Shared base for single-entity spiral duct joint items. It holds the FacilityEntity that each
 * subclass's Create assigns. Name, abbreviation, size and thickness are read from that entity,
 * with fallbacks. Each of the six fabrication numbering properties casts the entity to
 * IFabricateNumbering, checks the matching Exist method, and returns the value, or an empty string
 * or 0.
 */
using ValleLia.Databases;
using ValleLia.Drawing;
using ValleLia.Entities;
using ValleLia.Entities.Architecture;
using ValleLia.Entities.Facility;
using ValleLia.Math;
using ValleLia.Primitives;
using ValleLia.Shading;
using ValleLia.Tools;
namespace ValleLia.Commands.Fabricate
{
    /// <summary>
    /// スパイラルダクトの継手集計アイテムクラスの基底クラス
    /// </summary>
    public abstract class NumberingSpiralDuctJointBaseItem : NumberingSpiralDuctItem
    {
        /// <summary>
        /// 機器エンティティ
        /// </summary>
        protected FacilityEntity sourceEntity;
        /// <summary>
        /// パーツ名称
        /// </summary>
        public override string PartName
        {
            get
            {
                // The "通称" property is preferred as the part name.
                string result = sourceEntity.GetPropertyValue("通称");
                if (string.IsNullOrEmpty(result))
                {
                    // Used when that property is null or empty.
                    result = sourceEntity.PartsName;
                }
                return result;
            }
        }
        /// <summary>
        /// 略号
        /// </summary>
        public override string Abbreviation
        {
            get
            {
                string result = null;
                // When the PartsSubSetCode parameter is found, its value is returned. If that
                // value is empty, the empty value is still returned.
                if (sourceEntity.GetParameter("PartsSubSetCode", ref result))
                {
                    return result;
                }
                // Fallback when the entity has no PartsSubSetCode parameter.
                return sourceEntity.AggregateItem;
            }
        }
        /// <summary>
        /// サイズ
        /// </summary>
        public override string Size
        {
            get
            {
                // Size without unit comes from the entity's aggregate size.
                return sourceEntity.AggregateSize;
            }
        }
        /// <summary>
        /// サイズ 単位付き
        /// </summary>
        public override string SizeWithUnit
        {
            get
            {
                // Size with unit is the entity's fabrication size text.
                return sourceEntity.GetFabricateSizeText();
            }
        }
        /// <summary>
        /// 板厚
        /// </summary>
        public override double Thickness
        {
            get
            {
                // Thickness is the duct thickness reported by the entity.
                return sourceEntity.GetDuctThickness();
            }
        }
        /// <summary>
        /// 製缶番号：個体名称
        /// </summary>
        public override string IndividualName
        {
            get
            {
                IFabricateNumbering fn = sourceEntity as IFabricateNumbering;
                // The individual name and number are read only when the entity supports
                // fabrication numbering and has individual numbering.
                if (fn != null && fn.FabricateNumbering.ExistIndividualNumbering())
                {
                    return fn.FabricateNumbering.IndividualName;
                }
                // Entities without individual numbering give an empty string.
                return string.Empty;
            }
        }
        /// <summary>
        /// 製缶番号：個体C/NO
        /// </summary>
        public override int IndividualNumber
        {
            get
            {
                // Uses the same check as IndividualName, so both values are present together or
                // fall back together.
                IFabricateNumbering fn = sourceEntity as IFabricateNumbering;
                if (fn != null && fn.FabricateNumbering.ExistIndividualNumbering())
                {
                    return fn.FabricateNumbering.IndividualNumber;
                }
                return 0;
            }
        }
        /// <summary>
        /// 製缶番号：単品名称
        /// </summary>
        public override string FabricateName
        {
            get
            {
                // The fabricate name and number depend on ExistFabricateNumbering, separately from
                // the individual and unit checks.
                IFabricateNumbering fn = sourceEntity as IFabricateNumbering;
                if (fn != null && fn.FabricateNumbering.ExistFabricateNumbering())
                {
                    return fn.FabricateNumbering.FabricateName;
                }
                return string.Empty;
            }
        }
        /// <summary>
        /// 製缶番号：単品C/NO
        /// </summary>
        public override int FabricateNumber
        {
            get
            {
                // Returns 0 when there is no fabricate numbering; 0 therefore means unnumbered.
                IFabricateNumbering fn = sourceEntity as IFabricateNumbering;
                if (fn != null && fn.FabricateNumbering.ExistFabricateNumbering())
                {
                    return fn.FabricateNumbering.FabricateNumber;
                }
                return 0;
            }
        }
        /// <summary>
        /// 製缶番号：ユニット名称
        /// </summary>
        public override string UnitName
        {
            get
            {
                // The unit name and number depend on ExistUnitNumbering.
                IFabricateNumbering fn = sourceEntity as IFabricateNumbering;
                if (fn != null && fn.FabricateNumbering.ExistUnitNumbering())
                {
                    return fn.FabricateNumbering.UnitName;
                }
                return string.Empty;
            }
        }
        /// <summary>
        /// 製缶番号：ユニットC/NO
        /// </summary>
        public override int UnitNumber
        {
            get
            {
                // Returns 0 when the entity has no unit numbering.
                IFabricateNumbering fn = sourceEntity as IFabricateNumbering;
                if (fn != null && fn.FabricateNumbering.ExistUnitNumbering())
                {
                    return fn.FabricateNumbering.UnitNumber;
                }
                return 0;
            }
        }
    }
}
