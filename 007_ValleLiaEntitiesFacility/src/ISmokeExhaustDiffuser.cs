/*
 * Exposes a smoke exhaust outlet's room key, kind and aperture ratio, and a settable exhaust area
 * ID with a read-only enabled flag.
 */
using ValleLia.Tools;

namespace ValleLia.Entities
{
    /// <summary>
    /// 排煙区画に属する排煙口
    /// </summary>
    public interface ISmokeExhaustDiffuser
    {
        EntityKey BelongRoomEntktyKey { get; }

        bool IsEnabledSmokeExhaustArea { get; }

        uint SmokeExhaustAreaID { get; set; }

        string SmokeExhaustDiffuserKind { get; }

        double SmokeExhaustDiffuserApertureRatio { get; }
    }
}
