/*
 * Holds two contracts. The first gives a text alignment, normal and direction vectors as Points,
 * and the shape's height and width. The second adds a single offset value for arcs.
 */
using ValleLia.Math;

namespace ValleLia.Entities
{
    /// <summary>
    /// フレームのルート(梁、壁、鋼材など)。ルート情報の表示に使う
    /// </summary>
    public interface IFrameRoute
    {
        ValleLia.Drawing.Text.Alignment GetFrameRouteInfomationTextAlignment();
        Point GetFrameRouteNormal();
        Point GetFrameRouteVector();
        double GetFrameShapeHeight();
        double GetFrameShapeWidth();
    }

    /// <summary>
    /// 円弧のフレームのルート
    /// </summary>
    public interface IFrameArcRoute
    {
        double GetFrameRouteOffsetOfArc();
    }
}
