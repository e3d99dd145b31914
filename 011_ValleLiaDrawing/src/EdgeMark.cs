/*
 * Declares the two short-based enumerations of EdgeMark, Direction and Type. Outside has the same
 * value as OUTSIDE (4), and CIRCLE the same as Circle (3). Each pair is therefore one value, so a
 * switch cannot list both names of a pair.
 */
namespace ValleLia.Drawing; public static partial class EdgeMark {

public enum Direction : short
{

    Auto = 0,

    Normal = 1,

    Reverse = 2,
    AlongVector = 3,
    OUTSIDE = 4,
    Text = 5,
    ToEnd = 6,
    ToStart = 7,
    Upper = 8,
    VertVectorNormal = 9,
    Inside = 10,
    Outside = OUTSIDE,
}
public enum Type : short
{

    None = 0,

    Arrow = 1,

    OutsideArrow = 2,

    Circle = 3,

    FillCircle = 4,

    Triangle = 5,

    FillTriangle = 6,

    Slash = 7,

    ReverseSlash = 8,

    Cross = 9,

    HalfArrow = 10,

    HalfTriangle = 11,
    CIRCLE = Circle,
    Cross45 = 12,
    Cumul = 13,
    CumulMark = 14,
    FillSquare = 15,
    Hatch = 16,
    Mix = 17,
    DoubleTriangle = 18,
    ArrowIso = 19,
}
}
