/*
 * A circular paint-area opening whose center is kept in 2D coordinates of its own OpeningSurface.
 * Each transform converts the center to world coordinates, applies the change and converts back
 * through the surface.
 */
using ValleLia.Math;
using System;
using System.Linq;

namespace ValleLia.Tools
{
    [Serializable]
    public partial class PaintAreaOpeningCircle : OpeningCircle, PaintAreaOpening
    {
        OpeningSurface surface;

        public virtual OpeningSurface Surface => surface;

        public virtual bool IsCircle => true;

        public Point2D Center => center;

        public double Radius => radius;

        public virtual void ModifyOpeningPoints(Point vector)
        {
            // Splits the world-space move into parts along the surface's X and Y axes with
            // Point.Valvavan and applies them through the 2D overload.
            var x = Point.Valvavan(vector, surface.Vector);
            var y = Point.Valvavan(vector, surface.YVector);
            ModifyOpeningPoints(x, y);
        }

        public virtual void MoveByBasePoint(Point vector)
        {
            surface.BasePoint += vector;
        }

        public virtual void UpdateBasePoint(Point basePoint)
        {
            // The world center is captured before the base point moves; re-projecting it
            // afterwards keeps the circle in place while its local center shifts.
            var absCenter = surface.ToAbsolutePoint(center);
            var vector = basePoint - surface.BasePoint;
            MoveByBasePoint(vector);
            center = surface.ToRelativePointXY(absCenter);
        }

        public override Opening Clone()
        {
            return new PaintAreaOpeningCircle(surface, center, radius);
        }

        public override void Scale(double scale)
        {
            var absCenter = surface.ToAbsolutePoint(center);
            absCenter *= scale;
            center = surface.ToRelativePointXY(absCenter);
            // Only the radius scales directly, e.g. radius 2 with scale 3 becomes 6; the surface
            // is left unchanged.
            radius *= scale;  
        }

        public override void Reverse(bool x, bool y, bool z)
        {
            var absCenter = surface.ToAbsolutePoint(center);
            absCenter.Reverse(x, y, z);
            center = surface.ToRelativePointXY(absCenter);
        }

        public virtual void Rotate(Matrix mat)
        {
            var absCenter = surface.ToAbsolutePoint(center);
            // The absolute center comes from the old axes before Normal and Vector are rotated;
            // BasePoint is not rotated.
            surface.Normal *= mat;
            surface.Vector *= mat;
            absCenter *= mat;
            center = surface.ToRelativePointXY(absCenter);
        }
    }
}
