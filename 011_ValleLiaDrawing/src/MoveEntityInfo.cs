/*
 * Plain data holder pairing a point, a normal and a vector with X, Y and Z enable flags.
 */
using ValleLia.Math;

namespace ValleLia.Drawing
{
    public class MoveEntityInfo
    {
        public Point Point;
        public Point Normal;
        public Point Vector;
        public bool EnabledX;
        public bool EnabledY;
        public bool EnabledZ;
    }
}
