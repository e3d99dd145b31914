/*
 * Alignment height choices for spot creation, numbered 0 to 19 without gaps.
 */
using System.Windows.Forms;

namespace ValleLia.Entities
{
    public enum SpotCreateAlignmentHeights
    {
        None,
        TopHeight,
        BottomHeight,
        Height,
        // 作成の画面、各エンティティの合わせ位置
        Unspecified,
        Top,
        Bottom,
        Center,
        Upper,
        Lower,
        _Upper,
        _Lower,
        Floor,
        Root,
        CeilHeight,
        FloorHeight,
        CenterHeight,
        CenterMediam,
        HeaderAndConnectAndInside,
        /// <summary>
        /// The explicit 19 equals the implicit value that would follow HeaderAndConnectAndInside
        /// (18), so no number is skipped or shared.
        /// </summary>
        Boottom = 19,
    }
}
