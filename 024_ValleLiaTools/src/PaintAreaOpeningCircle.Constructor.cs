/*
 * Passes the center and radius to the base constructor and keeps the given opening surface.
 */
using ValleLia.Math;

namespace ValleLia.Tools
{
    public partial class PaintAreaOpeningCircle
    {
        public PaintAreaOpeningCircle(OpeningSurface surface, Point2D center, double radius)
            : base(center, radius)
        {
            this.surface = surface;
        }
    }
}
