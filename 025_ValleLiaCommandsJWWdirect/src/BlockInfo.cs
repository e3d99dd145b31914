using Point = ValleLia.Math.Point;

namespace ValleLia.Commands.JWWdirect
{
    /// <summary>
    /// The placement of the block whose entities Import is creating: a point (x, y) of the block goes
    /// to (M11*x + M12*y + OffsetX, M21*x + M22*y + OffsetY). Blocks inside blocks multiply their
    /// placements; outside any block the pointer is null.
    /// </summary>
    public struct BlockInfo
    {
        public double M11, M12, M21, M22;
        public double OffsetX, OffsetY;

        /// <summary>The placement of a block at dataPoint, scaled by scaleX, scaleY and turned by angle (radians), inside parent.</summary>
        public static unsafe BlockInfo Create(Point dataPoint, double scaleX, double scaleY, double angle, BlockInfo* parent)
        {
            double c = System.Math.Cos(angle), s = System.Math.Sin(angle);
            BlockInfo b;
            b.M11 = c * scaleX; b.M12 = -s * scaleY; b.M21 = s * scaleX; b.M22 = c * scaleY;
            b.OffsetX = dataPoint.X; b.OffsetY = dataPoint.Y;
            if (parent == null)
                return b;
            BlockInfo r;
            r.M11 = parent->M11 * b.M11 + parent->M12 * b.M21;
            r.M12 = parent->M11 * b.M12 + parent->M12 * b.M22;
            r.M21 = parent->M21 * b.M11 + parent->M22 * b.M21;
            r.M22 = parent->M21 * b.M12 + parent->M22 * b.M22;
            r.OffsetX = parent->M11 * b.OffsetX + parent->M12 * b.OffsetY + parent->OffsetX;
            r.OffsetY = parent->M21 * b.OffsetX + parent->M22 * b.OffsetY + parent->OffsetY;
            return r;
        }

        public Point Transform(Point p)
        {
            return new Point(M11 * p.X + M12 * p.Y + OffsetX, M21 * p.X + M22 * p.Y + OffsetY, p.Z);
        }

        /// <summary>How lengths grow (the square root of the area ratio).</summary>
        public double Scale
        {
            get { return System.Math.Sqrt(System.Math.Abs(M11 * M22 - M12 * M21)); }
        }

        /// <summary>How far directions turn, in radians.</summary>
        public double Angle
        {
            get { return System.Math.Atan2(M21, M11); }
        }
    }
}
