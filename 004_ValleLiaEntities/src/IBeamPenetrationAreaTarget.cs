/*
 * Holds two contracts. The first reports whether an entity takes part and supplies a base Box for
 * it. The second carries a settable code string and a read-only enable flag.
 */
using ValleLia.Math;

namespace ValleLia.Entities
{
    /// <summary>
    /// 梁貫通範囲の対象になるエンティティ
    /// </summary>
    public interface IBeamPenetrationAreaTarget
    {
        bool IsBeamPenetrationAreaTarget { get; }
        Box GetBeamPenetrationAreaBaseBox();
    }

    /// <summary>
    /// 梁番号を持つエンティティ
    /// </summary>
    public interface IBeamNumber
    {
        string BeamNumberCode { get; set; }
        bool EnableBeamNumber { get; }
    }
}
