/*
 * Holds one axis's drawing settings as public mutable fields, with no logic or checks of its own.
 */
using System.Drawing;

namespace ValleLia.Drawing
{

    public class GdiAxisItem
    {

        public bool Hide;
        public PointF Point;
        public PointF Vector;
        public float Length;
        public Color Color;
        public char Character;

        public GdiAxisItem() { }
    }
}
