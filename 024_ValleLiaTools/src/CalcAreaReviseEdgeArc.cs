/*
 * Adds to the area from the wrapped CalcArea the thin regions between straight boundary edges and
 * the arcs in ArcList. GetArea first takes the wrapped result, then cleans each point array and
 * walks every boundary that GetOpeningBoundaries returns. Each boundary is closed if needed, and
 * GetArcEdgeGap groups its point indices by the arc they lie on. ArcEdgeInfo.GetGap then sums the
 * chord segment between each pair of successive on-arc points. Callers must fill ArcList before
 * GetArea; with an empty list the wrapped area comes back unchanged.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ValleLia.Math;

namespace ValleLia.Tools
{
    public class CalcAreaReviseEdgeArc : CalcArea
    {
        /// <summary>
        /// Only a default; the constructor replaces it with the calculator passed in.
        /// </summary>
        private CalcArea calcArea = new CalcTriangulationArea();
        /// <summary>
        /// Exposed through ArcList so callers can add arcs; GetArea reads it on every call.
        /// </summary>
        private List<Arc> arcList = new List<Arc>();

        /// <summary>The area that the correction starts from comes from calcArea (decorators chain).</summary>
        public CalcAreaReviseEdgeArc(CalcArea calcArea)
        {
            this.calcArea = calcArea;
        }

        public List<Arc> ArcList
        {
            get
            {
                return arcList;
            }
        }

        public override double GetArea(Point2DArrayArray pointXYsArray)
        {
            // The base area is taken before RemoveContinueNearPoint is run on the arrays below.
            double area = calcArea.GetArea(pointXYsArray);
            foreach (Point2DArray pointXYs in pointXYsArray)
            {
                pointXYs.RemoveContinueNearPoint(true);
                foreach (Point2DArray item in pointXYs.GetOpeningBoundaries())
                {
                    // If the last point is not near the first, the first is appended to close the
                    // ring, so the closing edge can pair with an on-arc start point. For example,
                    // boundary A,B,C with C and A on one arc becomes A,B,C,A, giving on-arc
                    // indices 2 and 3. An empty boundary skips this and yields a gap of 0.
                    if (item.Count > 0)
                    {
                        Point2D point2D = item[0];
                        Point2D point2D2 = item[item.Count - 1];
                        if (!point2D2.IsNear(point2D))
                        {
                            Point2D point2D3 = item[0];
                            item.Add(point2D3);
                        }
                    }
                    // Arc gaps are added here, whereas the opening-circle correction subtracts its
                    // gaps.
                    area = GetArcEdgeGap(item) + area;
                }
            }
            return area;
        }

        /// <summary>
        /// Walks the boundary in order. Each point first extends every entry whose arc holds it
        /// within 0.001 in XY. A new entry is then started for each arc that holds it, unless a
        /// near arc's entry already took this index. So one arc gets one entry with rising indices,
        /// e.g. points 1, 2 and 3 on arc A give [1,2,3].
        /// </summary>
        private double GetArcEdgeGap(Point2DArray pointXYs)
        {
            List<ArcEdgeInfo> list = new List<ArcEdgeInfo>();
            for (int i = 0; i < pointXYs.Count; i++)
            {
                Point2D pt = pointXYs[i];
                foreach (ArcEdgeInfo item in list)
                {
                    Point point = (Point)pt;
                    Arc arc = item.Arc;
                    if (arc.IsOnLineXY(point, 0.001, true))
                    {
                        item.IndexList.TryAdd(i);
                    }
                }
                foreach (Arc arc in arcList)
                {
                    Point point = (Point)pt;
                    if (arc.IsOnLineXY(point, 0.001, true))
                    {
                        bool exists = false;
                        foreach (ArcEdgeInfo item2 in list)
                        {
                            Arc arc2 = item2.Arc;
                            if (arc2.IsNear(arc) && item2.IndexList.Contains(i))
                            {
                                exists = true;
                                break;
                            }
                        }
                        if (exists)
                        {
                            continue;
                        }
                        ArcEdgeInfo arcEdgeInfo = new ArcEdgeInfo(arc);
                        arcEdgeInfo.IndexList.TryAdd(i);
                        list.Add(arcEdgeInfo);
                    }
                }
            }
            double total = 0.0;
            foreach (ArcEdgeInfo item3 in list)
            {
                total = item3.GetGap(pointXYs) + total;
            }
            return total;
        }

        private class ArcEdgeInfo
        {
            private Arc arc;

            private Int32SeriesList indexList;

            public Arc Arc
            {
                get
                {
                    return arc;
                }
            }

            public Int32SeriesList IndexList
            {
                get
                {
                    return indexList;
                }
            }

            public ArcEdgeInfo(Arc arc)
            {
                this.arc = arc;
                indexList = new Int32SeriesList();
            }

            public double GetGap(Point2DArray pointXYs)
            {
                double total = 0;
                // Zeroes the center's Z so the angles below are taken in the XY plane of the
                // boundary points.
                arc.Center.Z = 0.0;
                int index = 0;
                int next;
                double sweep;
                Point point;
                Arc edgeArc;
                Point2D point2D;
                Point2D point2D2;
              // Needs at least two indices. Each successive pair, e.g. (1,2) then (2,3), forms one
              // arc piece, even when the indices are not adjacent on the boundary.
              if (0 < indexList.Count - 1)
              {
                do
                {
                  point2D = pointXYs[indexList[index]];
                  next = index + 1;
                  point2D2 = pointXYs[indexList[next]];
                  edgeArc = this.arc;
                  point = (Point)point2D;
                  edgeArc.StartAngle = this.arc.GetAngle(point);
                  point = (Point)point2D2 - this.arc.Center;
                  // The sweep is the angle between the two center-to-point vectors. A near-zero
                  // sweep, from coinciding points, adds nothing.
                  sweep = Point.Angle((Point)point2D - this.arc.Center, point);
                  edgeArc.SweepAngle = sweep;
                  if (!Calc.IsNearZero(sweep))
                  {
                    // The absolute value keeps each piece's contribution non-negative whatever the
                    // sweep direction.
                    total = System.Math.Abs(edgeArc.AreaOfChord()) + total;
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
