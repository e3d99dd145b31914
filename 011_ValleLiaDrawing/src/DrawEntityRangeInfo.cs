/*
 * Plain data holder with two ID numbers, a layout, a viewport, a range rectangle and a fit flag.
 */
using System;
using System.Drawing;
using ValleLia.Math;

namespace ValleLia.Drawing
{
    public class DrawEntityRangeInfo
    {
        public uint ExternalID;
        public uint EntityID;
        public Layout Layout;
        public Viewport Viewport;
        public RectangleF Range;
        public bool Fit;
    }
}
