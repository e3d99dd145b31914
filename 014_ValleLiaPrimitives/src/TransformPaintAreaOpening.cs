/*
 * Maps an opening's clockwise outline points into drawing-surface coordinates. Points go from the
 * opening's surface plane into world space, are shifted so the optional BasePoint becomes the
 * origin, then pass through the drawing surface's matrix and scale. Without a drawing surface, the
 * identity matrix and scale 1 are used.
 */
using System;
using ValleLia.Drawing;
using ValleLia.Math;
using ValleLia.Tools;

namespace ValleLia.Primitives
{
    public class TransformPaintAreaOpening : ITransformOpening
    {

        // Implements ITransformOpening.TranslateVertices
        public virtual Point2DArray TranslateVertices(Opening opening, DivideSetting divideSetting)
        {

            Point2DArray points = opening.GetClockwisePoints(divideSetting);
            PointArray pointArray = points.GetPointArray();

            Matrix transformMatrix;
            double transformScale;

            var ds = this.IDrawingSurface;
            if (ds != null)
            {
                transformMatrix = ds.TransformMatrix;
                transformScale = this.IDrawingSurface.TransformScale;
            }
            else
            {
                transformMatrix = Matrix.Identity;
                transformScale = 1;
            }

            // The opening must be a PaintAreaOpening, or this cast throws InvalidCastException.
            pointArray *= (Matrix)((PaintAreaOpening)opening).Surface.FromPlane;
            pointArray += ((PaintAreaOpening)opening).Surface.BasePoint;


            if (this.BasePoint.HasValue)
            {
                // Shifting comes before the matrix, so the transform acts relative to BasePoint;
                // with BasePoint (5,2), the point (5,2) becomes (0,0).
                Math.Point delta = -(Math.Point)this.BasePoint;
                pointArray += delta;
            }
            pointArray *= transformMatrix;
            // scale
            pointArray *= transformScale;

            GC.KeepAlive(this);
            return new Point2DArray(pointArray);
        }
        public virtual double GetExpandThreshold()
        {
            return 0.001;
        }


        public IDrawingSurface IDrawingSurface;
        public Math.Point? BasePoint;

    }
}
