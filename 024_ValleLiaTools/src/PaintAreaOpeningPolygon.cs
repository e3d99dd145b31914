/*
 * A polygonal paint-area opening whose vertices are kept in 2D coordinates of its own
 * OpeningSurface. Like the circle variant, each transform lifts the points to world coordinates,
 * changes them and projects them back through the surface.
 */
using ValleLia.Math;
using System;
using System.Linq;

namespace ValleLia.Tools
{
    [Serializable]
    public class PaintAreaOpeningPolygon : OpeningRect, PaintAreaOpening
    {
        OpeningSurface surface;

        internal PaintAreaOpeningPolygon(OpeningSurface surface, Point2DArray point2DArray) : base(point2DArray)
        {
            this.surface = surface;
        }

        internal PaintAreaOpeningPolygon(Point normal, Point vector, Point planePoint, Point2DArray point2DArray) : base(point2DArray)
        {
            // This overload fills the surface fields one by one instead of taking a built
            // OpeningSurface.
            surface.Normal = normal;
            surface.Vector = vector;
            surface.BasePoint = planePoint;
        }

        public virtual OpeningSurface Surface => surface;

        public virtual bool IsCircle => false;

        public Point2DArray Points => points;

        public virtual void ModifyOpeningPoints(Point vector)
        {
            var x = Point.Valvavan(vector, surface.Vector);
            var y = Point.Valvavan(vector, surface.YVector);

            ModifyOpeningPoints(x, y);
        }

        public virtual void MoveByBasePoint(Point vector)
        {
            surface.BasePoint += vector;
            GC.KeepAlive(this);
        }

        public virtual void UpdateBasePoint(Point basePoint)
        {
            // World positions are taken before the base point moves, then re-projected, so the
            // polygon stays put in world space while its 2D points change.
            var absPoints = surface.ToAbsolutePoints(points);
            var vector = basePoint - surface.BasePoint;
            MoveByBasePoint(vector);
            points = surface.ToRelativePointXYs(absPoints);
            GC.KeepAlive(this);
        }

        public override Opening Clone()
        {
            var newPts = new Point2DArray();
            // The clone gets a new array filled by Copy instead of this opening's points array;
            // the OpeningSurface struct is passed by value.
            newPts.Copy(points);
            return new PaintAreaOpeningPolygon(surface, newPts);
        }

        public override void Scale(double scale)
        {
            var temp = surface.ToAbsolutePoints(points);
            // Scales the world vertices, then re-projects them; the surface is unchanged.
            temp *= scale;
            points = surface.ToRelativePointXYs(temp);
            GC.KeepAlive(this);
        }

        public override void Reverse(bool x, bool y, bool z)
        {
            var temp = surface.ToAbsolutePoints(points);
            temp.Reverse(x, y, z);
            points = surface.ToRelativePointXYs(temp);
            GC.KeepAlive(this);
        }

        public virtual void Rotate(Matrix mat)
        {
            // Absolute points come from the old axes before Normal and Vector are rotated;
            // BasePoint is not rotated.
            var temp = surface.ToAbsolutePoints(points);
            surface.Normal *= mat;
            surface.Vector *= mat;
            temp *= mat;
            points = surface.ToRelativePointXYs(temp);
            GC.KeepAlive(this);
        }
    }
}
