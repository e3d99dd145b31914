/*
 * Removes from the area given by the wrapped CalcArea the segments between boundary edges and
 * circular openings in OpeningList. Only entries of type OpeningCircle are used. If there are
 * none, GetArea returns the wrapped area without touching the point arrays. Otherwise each
 * boundary from GetOpeningBoundaries is closed if needed, and GetOpeningCirclesGap groups its
 * point indices by the circle they lie on. CirclePointsInfo.GetGap builds an XY arc from each
 * circle and sums the chord segments between successive on-circle points.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ValleLia.Math;

namespace ValleLia.Tools
{
    public class CalcAreaReviseExceptOpening : CalcArea
    {
        /// <summary>
        /// Only a default; the constructor replaces it with the calculator passed in.
        /// </summary>
        private CalcArea calcArea = new CalcTriangulationArea();
        /// <summary>
        /// Filled by callers through OpeningList; only its OpeningCircle entries take part.
        /// </summary>
        private OpeningList openingList = new OpeningList();

        /// <summary>The area that the correction starts from comes from calcArea (decorators chain).</summary>
        public CalcAreaReviseExceptOpening(CalcArea calcArea)
        {
            this.calcArea = calcArea;
        }

        public OpeningList OpeningList
        {
            get
            {
                return openingList;
            }
        }

        public override double GetArea(Point2DArrayArray pointXYsArray)
        {
            double area = calcArea.GetArea(pointXYsArray);
            OpeningCircle[] openingCircles = GetOpeningCircles();
            // With no circular openings, the loop, including RemoveContinueNearPoint, is skipped
            // entirely.
            if (openingCircles.Length > 0)
            {
                foreach (Point2DArray pointXYs in pointXYsArray)
                {
                    pointXYs.RemoveContinueNearPoint(true);
                    foreach (Point2DArray item in pointXYs.GetOpeningBoundaries())
                    {
                        if (item.Count > 0)
                        {
                          // Closes the ring by appending the first point when the last is not near
                          // it, so the closing edge can pair with an on-circle start point.
                          Point2D point2D = item[0];
                          Point2D point2D2 = item[item.Count - 1];
                          if (!point2D2.IsNear(point2D))
                          {
                            Point2D point2D3 = item[0];
                            item.Add(point2D3);
                          }
                        }
                        // The circle gaps are subtracted, unlike the edge-arc correction, which
                        // adds its gaps.
                        area -= GetOpeningCirclesGap(openingCircles, item);
                    }
                }
            }
            return area;
        }

        private OpeningCircle[] GetOpeningCircles()
        {
            List<OpeningCircle> list = new List<OpeningCircle>();
            for (int i = 0; i < openingList.Count(); i++)
            {
                // IsInstanceOfType also accepts types derived from OpeningCircle; other opening
                // kinds are dropped here.
                if (typeof(OpeningCircle).IsInstanceOfType(openingList[i]))
                {
                    OpeningCircle openingCircle = (OpeningCircle)openingList[i];
                    list.Add(openingCircle);
                }
            }
            return list.ToArray();
        }

        /// <summary>
        /// Visits points in order. Each point first extends every entry whose circle passes through
        /// it. A new entry is started for each circle through the point, unless an entry for a near
        /// circle already took this index. This leaves one entry per distinct circle with rising
        /// indices. For example, points 2, 3 and 4 on circle K give [2,3,4], which GetGap reads as
        /// the pairs (2,3) and (3,4).
        /// </summary>
        private double GetOpeningCirclesGap(OpeningCircle[] openingCircles, Point2DArray boundary)
        {
            List<CirclePointsInfo> list = new List<CirclePointsInfo>();
            for (int i = 0; i < boundary.Count; i++)
            {
                Point2D pt = boundary[i];
                foreach (CirclePointsInfo item in list)
                {
                    if (item.Circle.IsOnLine(pt))
                    {
                        item.IndexList.TryAdd(i);
                    }
                }
                for (int j = 0; j < openingCircles.Length; j++)
                {
                    OpeningCircle openingCircle = openingCircles[j];
                    if (!openingCircle.IsOnLine(pt))
                        continue;
                    bool exists = false;
                    foreach (var item2 in list)
                    {
                        if (item2.Circle.IsNear(openingCircle) && item2.IndexList.Contains(i))
                        {
                            exists = true;
                            break;
                        }
                    }
                    if (exists)
                        continue;
                    CirclePointsInfo circlePointsInfo = new CirclePointsInfo(openingCircle);
                    circlePointsInfo.IndexList.TryAdd(i);
                    list.Add(circlePointsInfo);
                }
            }
            double total = 0.0;
            foreach (CirclePointsInfo item3 in list)
            {
                total = item3.GetGap(boundary) + total;
            }
            return total;
        }

        private class CirclePointsInfo
        {
            private OpeningCircle circle;

            private Int32SeriesList indexList;

            public OpeningCircle Circle
            {
                get
                {
                    return circle;
                }
            }

            public Int32SeriesList IndexList
            {
                get
                {
                    return indexList;
                }
            }

            public CirclePointsInfo(OpeningCircle circle)
            {
                this.circle = circle;
                indexList = new Int32SeriesList();
            }

            /// <summary>
            /// The arc lies in the XY plane: the circle's center with Z set to 0, the Z axis as
            /// normal, the X axis as the reference for start angles, and the circle's radius. Only
            /// the start and sweep change from pair to pair.
            /// </summary>
            public double GetGap(Point2DArray boundary)
            {
                double total = 0;
                Arc arc = default(Arc);
                Point center = (Point)circle.GetCenter();
                arc.Center = center;
                arc.Center.Z = 0.0;
                Point zVector = Point.ZVector;
                arc.Normal = zVector;
                Point xVector = Point.XVector;
                arc.Vector = xVector;
                arc.Radius = circle.GetRadius();
                int index = 0;
                int next;
                double sweep;
                Point point;
                Point point2;
                Point2D point2D;
                Point2D point2D2;
                // Needs two or more indices; a circle touched at a single point adds nothing.
                if (0 < indexList.Count - 1)
                {
                    do
                    {
                        point2D = boundary[indexList[index]];
                        next = index + 1;
                        point2D2 = boundary[indexList[next]];
                        point2 = (Point)point2D;
                        // The start angle of the first point is measured about the normal from the
                        // X reference vector.
                        arc.StartAngle = Plane.GetAngle(arc.Center, arc.Normal, arc.Vector, point2);
                        point = (Point)point2D2 - arc.Center;
                        sweep = Point.Angle((Point)point2D - arc.Center, point);
                        arc.SweepAngle = sweep;
                        // A near-zero sweep between two points is skipped. Otherwise the absolute
                        // segment area is added, so direction does not change the sign.
                        if (!Calc.IsNearZero(sweep))
                        {
                            total = System.Math.Abs(arc.AreaOfChord()) + total;
                        }
                        index = next;
                    }
                    while (index < indexList.Count - 1);
                }
                return total;
            }
        }
    }
}
