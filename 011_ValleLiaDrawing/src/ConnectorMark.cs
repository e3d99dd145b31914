/*
 * Holds the two short-valued enums for connector marks: the direction a mark takes and the shape
 * that is drawn.
 */
namespace ValleLia.Drawing; public static partial class ConnectorMark {

public enum Direction : short
{

    Auto = 0,

    Normal = 1,

    Reverse = 2,
    /// <summary>
    /// Continue is 6, so 3 to 5 are unused.
    /// </summary>
    Continue = 6,
}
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

    Wave = 8,

    Cap = 9,

    SquareCap = 10,

    FillCircle = 11,
    CircleMark = 12,
    DashMark = 13,
    ExtendMark = 14,
    FillArrow = 15,
    LengthMark = 16,
    OpenArrow = 17,
    ReversArrow = 18,
    ReversDashMark = 19,
    ReversSlashMark = 20,
    SlashMark = 21,
    SocketMark = 22,
}
}
