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

    Nothing = 13
}
}
