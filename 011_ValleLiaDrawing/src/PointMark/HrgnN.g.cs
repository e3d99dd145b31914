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
    Square = Rectangle,
    X = Cross,
    Aster = 7,
    SmallCircle = 8,
}
}
