/*
 * Implements Opening twice: OpeningRect for an outline held as a Point2DArray, and OpeningCircle
 * for a center and radius. Moving and scaling change an instance in place, and Clone builds a new
 * instance with the same data. IsNear matches only the same concrete class: OpeningRect compares
 * point arrays through Point2DArray.IsNear, and OpeningCircle compares centers through
 * Point2D.IsNear and radii through Calc.IsNearValue.
 */
using ValleLia.Math;
using ValleLia.Primitives;
using System;

namespace ValleLia.Entities
{
    public class OpeningRect : Opening
    {
        private Point2DArray points;

        public OpeningRect(Point2DArray point2DArray)
        {
            new Point2DArray();
            points = point2DArray;
        }

        public virtual void ModifyOpeningPoints(double xMove, double yMove)
        {
            int i = 0;
            if (0 < points.Count)
            {
                do
                {
                    // Each point is read, shifted and written back at its index; (2,3) moved by 1
                    // and -1 becomes (3,2).
                    Point2D point2D = this.points[i];
                    point2D.X += xMove;
                    point2D.Y += yMove;
                    this.points[i] = point2D;
                    i++;
                }
                while (i < this.points.Count);
            }
            GC.KeepAlive(this);
        }

        /// <summary>
        /// Copies every point, in order, into a new Point2DArray and wraps that array in a new
        /// OpeningRect.
        /// </summary>
        public virtual Opening Clone()
        {
            Point2DArray clonedPoints = new Point2DArray();
            int i = 0;
            if (0 < points.Count)
            {
                do
                {
                    Point2D point = points[i];
                    clonedPoints.Add(point);
                    i++;
                } while (i < points.Count);
            }
            OpeningRect result = new OpeningRect(clonedPoints);
            GC.KeepAlive(this);
            return result;
        }

        public virtual void Scale(double scale)
        {
            int i = 0;
            if (0 < points.Count)
            {
                do
                {
                    Point2D point = points[i];
                    // The factor is applied through Point2D's multiplication operator, and the
                    // result is stored back at the same index.
                    point *= scale;
                    points[i] = point;
                    i++;
                }
                while (i < points.Count);
            }
            GC.KeepAlive(this);
        }

        /// <summary>
        /// Circles and other Opening types always give false here; only the point arrays of two
        /// rectangles are compared.
        /// </summary>
        public virtual bool IsNear(Opening opening)
        {
            bool result = false;
            if (opening as OpeningRect != null)
            {
                result = points.IsNear((opening as OpeningRect).points);
            }
            return result;
        }

        public Point2DArray GetPoints()
        {
            return this.points;
        }

        public Point2D GetPoint(int index)
        {
            return points[index];
        }
    }

    public class OpeningCircle : Opening
    {
        private Point2D center;
        private double radius;

        public OpeningCircle(Point2D point, double rad)
        {
            center = point;
            radius = rad;
        }

        /// <summary>
        /// Only the center moves; the radius stays the same.
        /// </summary>
        public virtual void ModifyOpeningPoints(double xMove, double yMove)
        {
            center.X += xMove;
            center.Y += yMove;
        }

        public virtual Opening Clone()
        {
            return new OpeningCircle(center, radius);
        }

        /// <summary>
        /// Center and radius take the same factor, so a radius of 3 scaled by 2 becomes 6.
        /// </summary>
        public virtual void Scale(double scale)
        {
            center *= scale;
            radius *= scale;
        }

        /// <summary>
        /// Both tests must pass: Point2D.IsNear on the centers and Calc.IsNearValue on the radii.
        /// </summary>
        public virtual bool IsNear(Opening opening)
        {
            bool result = false;
            if (opening is OpeningCircle openingCircle)
            {
                if (center.IsNear(openingCircle.center) && Calc.IsNearValue(radius, openingCircle.radius))
                {
                    result = true;
                }
            }
            return result;
        }

        public Point2D GetCenter()
        {
            return center;
        }

        public double GetRadius()
        {
            return radius;
        }
    }
}
