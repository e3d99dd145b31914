/*
 * Holds one line's settings as public fields. Unlike GdiPointItem, Point and Vector here are
 * System.Drawing.PointF.
 */
using System.Drawing;

namespace ValleLia.Drawing
{

    public class GdiXlineItem
    {
        public bool Hide;
        public PointF Point;
        public PointF Vector;
        public bool IsBoth;
        public short PenColor;
        public short PenWidth;
        public short PenPattern;
        public GdiXlineItem() { }

    }
}
