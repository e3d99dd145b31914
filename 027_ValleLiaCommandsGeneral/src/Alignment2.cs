/*
 * Lists nine anchor positions after Non, ordered from the bottom row to the top row and left to
 * right within each row.
 */
namespace ValleLia.Commands.General
{
    /// <summary>
    /// 表の書式設定ダイアログで選ぶ九方向の基準位置。Non はどのボタンも押されていない状態。
    /// </summary>
    public enum Alignment2
    {
        Non,
        LeftBottom,
        Bottom,
        RightBottom,
        Left,
        Center,
        Right,
        LeftTop,
        Top,
        RightTop,
    }
}
