/*
 * Defines the Type enumeration of point mark shapes. Some members are aliases that reuse another
 * member's number, so converting such a value back to a name cannot tell the alias from its
 * original.
 */
namespace ValleLia.Drawing; public static partial class PointMark {

public enum Type
{

    Valvavan = 0,

    Rectangle = 1,

    Circle = 2,

    Plus = 3,

    Cross = 4,

    Mark = 5,
    None = 6,
    /// <summary>
    /// Square, X, CIRCLE, CROSS and NONE reuse existing numbers, so a switch over Type cannot have
    /// separate cases for an alias and its original, because duplicate case labels do not compile.
    /// </summary>
    Square = Rectangle,
    X = Cross,
    Aster = 7,
    SmallCircle = 8,
    Asterisk = 9,
    Block = 10,
    CIRCLE = Circle,
    CIRCLE_OBLIQUE = 11,
    CIRCLE_STRAIGHT_LEG = 12,
    CROSS = Cross,
    Center = 13,
    CirclePlus = 14,
    Create = 15,
    CrossWithCircle = 16,
    DIAMOND = 17,
    Default = 18,
    Dots = 19,
    Double = 20,
    InternalCross = 21,
    Line = 22,
    Mark01 = 23,
    MultiLine = 24,
    NONE = None,
    PlusX = 25,
    Point = 26,
    PointOnly = 27,
    Rect = 28,
    Round = 29,
    STRAIGHT_LEG = 30,
    Sphere = 31,
    SquarePlus = 32,
    Star = 33,
    Star1 = 34,
    Triangle = 35,
    Vertex = 36,
    おおきい破線バツ = 37,
}
}
