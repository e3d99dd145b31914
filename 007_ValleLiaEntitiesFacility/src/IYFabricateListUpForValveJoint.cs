/*
 * Holds a settable system name and short system number for valve and joint takeoff, with a check
 * for whether values exist.
 */
namespace ValleLia.Entities
{
    /// <summary>
    /// 弁・継手の系統名と系統番号を拾い出しに出すエンティティ
    /// </summary>
    public interface IYFabricateListUpForValveJoint
    {
        string YSystematicNameForValveJoint { get; set; }

        short YSystematicNumberForValveJoint { get; set; }

        bool IsExistSystematicValue();
    }
}
