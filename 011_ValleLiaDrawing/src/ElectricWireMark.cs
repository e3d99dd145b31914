/*
 * Declares ElectricWireMark.Type, a short-based enumeration whose values run from 0 to 44 without
 * gaps.
 */
namespace ValleLia.Drawing; public static partial class ElectricWireMark {

public enum Type : short
{

    None = 0,

    Arrow = 1,

    Triangle = 2,

    FillTriangle = 3,

    HalfArrow = 4,

    ReverseHalfArrow = 5,

    HalfTriangle = 6,

    ReverseHalfTriangle = 7,

    Line = 8,

    Wave = 9,

    Cap = 10,

    SquareCap = 11,

    FillCircle = 12,

    Nothing = 13,
    Arc0 = 14,
    Arc1 = 15,
    Arc2 = 16,
    Arc6 = 17,
    FullArc = 18,
    HalfArc = 19,
    NoUse2 = 20,
    Tmp3 = 21,
    Tmp4 = 22,
    Tmp5 = 23,
    Tmp6 = 24,
    Tmp10 = 25,
    AddCircle = 26,
    Arc = 27,
    Auto = 28,
    Cross = 29,
    Edge = 30,
    FlatLine = 31,
    HLMark = 32,
    Hidden = 33,
    HiddenLineMark = 34,
    Hide = 35,
    /// <summary>
    /// NONE is an alias of None, both 0. ToString may give either name, and a switch cannot list
    /// both.
    /// </summary>
    NONE = None,
    NW = 36,
    Non = 37,
    Normal = 38,
    PolylineNW = 39,
    PolylineSE = 40,
    PseudoEdge = 41,
    SE = 42,
    Solid = 43,
    Valvavan = 44,
}
}
