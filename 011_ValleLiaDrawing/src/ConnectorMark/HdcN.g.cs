namespace ValleLia.Drawing; public static partial class ConnectorMark {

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

    Triangle = 2,

    FillTriangle = 3,

    HalfArrow = 4,

    ReverseHalfArrow = 5,

    HalfTriangle = 6,

    ReverseHalfTriangle = 7,

    Wave = 8,

    Cap = 9,

    SquareCap = 10,

    FillCircle = 11

}
}
