/*
 * Lists the drawing styles of an interim line as fixed integer values from 0 to 6.
 */
namespace ValleLia.Commands.General
{
    /// <summary>
    /// 補助線の作図方法。値は InterimLineCreatePanel.StyleFlag と同じ番号。
    /// </summary>
    public enum StyleFlag
    {
        Oblique = 0,
        Horizon = 1,
        Vertical = 2,
        Cross = 3,
        Parallel = 4,
        Direct = 5,
        Center = 6,
    }
}
