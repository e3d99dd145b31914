namespace ValleLia.Drawing; public static partial class EdgeMark {

public enum Direction : short
{

    Auto = 0,

    Normal = 1,

    Reverse = 2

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

    HalfTriangle = 11
}
}
