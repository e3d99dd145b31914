/*
 * Holds a position and a vector, each as a PointF.
 */
using ValleLia.Math;
namespace ValleLia.Tools
{
    public class ShadingViewPoint
    {
        public PointF Position;
        public PointF Vector;
    }
}
