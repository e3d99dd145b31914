/*
 * Pairs a center point with a primitive, and the alias pins Point to the ValleLia.Math type.
 */
using ValleLia.Math;
using ValleLia.Primitives;

using Point = ValleLia.Math.Point;
namespace ValleLia.Databases
{
    /// <summary>
    /// Drill Processing Information
    /// </summary>
    public class DrillInfo
    {
        public Point CenterPoint;
        public Primitive Primitive;
    }
}
