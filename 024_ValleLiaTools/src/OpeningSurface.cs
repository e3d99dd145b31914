/*
 * Describes the plane an opening lies on by a normal, an in-plane X axis (Vector) and an origin
 * (BasePoint), and converts points between world coordinates and 2D coordinates in that plane. The
 * Y axis, plane and both matrices are recomputed from the three fields on every access, so
 * changing a field changes every later conversion. Equality and hashing are tolerance based, and
 * Read/Write store the three fields under key-prefixed entries.
 */
using ValleLia.Math;
using System;
using System.Collections.Generic;
using System.Linq;

namespace ValleLia.Tools
{
    [Serializable]
    public struct OpeningSurface : IEqualityComparer<OpeningSurface>
    {
        public Point Normal;
        public Point Vector;
        public Point BasePoint;
        /// <summary>
        /// Unit Y axis from the cross product of Normal and Vector; with Normal = Z and Vector = X
        /// this gives the Y axis.
        /// </summary>
        public Point YVector { get => (Point.Cross(Normal, Vector)).UnitVector(); }
        public Plane Plane { get => new Plane(BasePoint, Normal); }
        public Matrix ToPlane { get => Matrix.ToPlane(Normal, Vector); }
        public Matrix FromPlane { get => Matrix.FromPlane(Normal, Vector); }

        public Point2D ToRelativePointXY(Point point)
        {
            Point2D pointXY;
            // Shifts the point so BasePoint becomes the origin, maps it into the plane's axes with
            // ToPlane, then reduces the result to 2D.
            var temp = (point - BasePoint) * ToPlane;
            pointXY = temp.ToPoint2D();

            return pointXY;
        }

        public Point2DArray ToRelativePointXYs(PointArray points)
        {
            var pointXYs = new Point2DArray();
            foreach (Point point in points)
            {
                var pointXY = ToRelativePointXY(point);
                pointXYs.Add(pointXY);
            }
            return pointXYs;
        }

        public Point ToAbsolutePoint(Point2D pointXY)
        {
            // Inverse of ToRelativePointXY: lifts the 2D point to 3D, maps it back to world axes
            // with FromPlane, then adds BasePoint.
            var temp = (Point)pointXY * FromPlane;
            return BasePoint + temp;
        }
        public PointArray ToAbsolutePoints(Point2DArray pointXYs)
        {
            var points = new PointArray();
            foreach (Point2D pointXY in pointXYs)
            {
                var point = ToAbsolutePoint(pointXY);
                points.Add(point);
            }
            return points;
        }
        public bool IsSamePlane(Plane plane)
        {
            // True only when the normals are parallel and Plane.Contains accepts the other plane.
            return (Plane.Normal.IsParallel(plane.Normal) && Plane.Contains(plane, true)) ? true : false;
        }
        public bool Equals(OpeningSurface x, OpeningSurface y)
        {
            return x.Equals(y);
        }
        public new bool Equals(OpeningSurface others)
        {
            return this.Normal.IsNear(others.Normal) && this.Vector.IsNear(others.Vector) && this.BasePoint.IsNear(
                           others.BasePoint);
        }

        public int GetHashCode(OpeningSurface obj)
        {
            Point p = obj.Normal;
            p.Round(2);
            Point p1 = obj.Vector;
            p1.Round(2);
            Point p2 = obj.BasePoint;
            p2.Round(2);
            return ((p.X, p.Y, p.Z).GetHashCode(),   // 해시 함수에서도 소수점 자리수를 고려해서 비교
                (p1.X, p1.Y, p1.Z).GetHashCode(),  // 해시 함수에서도 소수점 자리수를 고려해서 비교
                (p2.X, p2.Y, p2.Z).GetHashCode()).GetHashCode();
        }

        public void Read(DictionaryReader reader, string key)
        {
            // Each field is set to a default before its ReadPoint call, which pairs with Write
            // omitting values near those defaults.
            Normal = Point.ZVector;
            reader.ReadPoint(key + ".Normal", ref Normal);
            Vector = Point.XVector;
            reader.ReadPoint(key + ".Vector", ref Vector);
            BasePoint = Point.Empty;
            reader.ReadPoint(key + ".PlaneBasePoint", ref BasePoint);
        }

        public void Write(DictionaryWriter writer, string key)
        {
            // Normal and Vector are written only when they differ from the Z and X axes that Read
            // starts from.
            if (!Normal.IsNear(Point.ZVector))
                writer.WritePoint(key + ".Normal", Normal);
            if (!Vector.IsNear(Point.XVector))
                writer.WritePoint(key + ".Vector", Vector);
            if (!BasePoint.IsNear())
                writer.WritePoint(key + ".PlaneBasePoint", BasePoint);
        }
    }
}
