/*
 * Contract that gives a zone's inner lines and inner point from argument objects, along with its
 * category name and its name.
 */
using ValleLia.Tools;

namespace ValleLia.Entities
{
    /// <summary>
    /// ゾーン
    /// </summary>
    public interface IZone
    {
        ZoneLines GetInnerLines(ZoneInnerLinesArg arg);
        bool GetInnerPoint(ZoneInnerPointArg arg);
        string GetZoneCategoryName();
        string GetZoneName();
    }
}
