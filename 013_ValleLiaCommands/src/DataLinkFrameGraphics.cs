using System.Drawing;
using ValleLia.Math;

namespace ValleLia.Commands
{
    /// <summary>The frames draw their dividers between sheet locations kept as Point2D.</summary>
    public static class DataLinkFrameGraphics
    {
        public static void DrawLine(this Graphics graphics, Pen pen, Point2D point1, Point2D point2)
        {
            graphics.DrawLine(pen, (System.Drawing.PointF)point1, (System.Drawing.PointF)point2);
        }
    }
}
