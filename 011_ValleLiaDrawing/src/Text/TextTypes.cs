namespace ValleLia.Drawing.Text;

public enum Alignment
{

    LeftBottom = 0,

    Bottom = 1,

    RightBottom = 2,

    Left = 3,

    Center = 4,

    Right = 5,

    LeftTop = 6,

    Top = 7,

    RightTop = 8,

    // Vertical text: the same nine places, in the same order (Setting.Plain).
    VLeftBottom = 9,

    VBottom = 10,

    VRightBottom = 11,

    VLeft = 12,

    VCenter = 13,

    VRight = 14,

    VLeftTop = 15,

    VTop = 16,

    VRightTop = 17,
}
public enum DecorationType
{

    None = 0,

    Underline = 1,

    Box = 2,

    Cloud = 3,

    Circle = 4,

    Capsule = 5,

    Triangle = 6,

    Diamond = 7,

    SizedCircle = 8,

    // A filled background round the text, as wide as the decoration size (planimetry's text format).
    Background = 9

}
public struct LineWidth
{

    public float Width;

    public int StartIndex;

    public int Count;

}
