/*
 * Holds the settings for one point marker as plain public fields.
 */
using static ValleLia.Application;
using ValleLia.Math;
using System.Drawing;
using PointF = ValleLia.Math.PointF;

namespace ValleLia.Drawing
{

    public class GdiPointItem
    {
        public PointF Point;
        public PointMark.Type Type;
        public bool Hide;
        public short PenColor;

        public GdiPointItem() { }


    }
}
