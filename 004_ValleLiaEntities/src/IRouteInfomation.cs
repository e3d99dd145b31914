/*
 * Contract that gives a base Point, with or without connecting to the center, and a bounding Box
 * measured on a given drawing surface.
 */
using ValleLia.Math;
using ValleLia.Drawing;

namespace ValleLia.Entities
{
    /// <summary>
    /// ルート情報を表示できるエンティティ
    /// </summary>
    public interface IRouteInfomation
    {
        /// <summary>
        /// ルート情報クリック時の基点を返す
        /// </summary>
        Point GetRouteInfomationBasePoint(bool connectCenter);
        Box GetBoundingBox(IDrawingSurface drawingSurface);
    }
}
