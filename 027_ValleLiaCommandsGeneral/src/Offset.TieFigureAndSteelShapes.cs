/*
 * Models the figures an offset works on and turns steel section entities into outlines for them.
 * TrimmingInfo and its polyline subclass hold how a figure's ends are cut. TieFigure gives
 * do-nothing virtual defaults, and TiePolyline overrides them on a private copy of its points,
 * which it offsets, transforms and locates picks on as a 0-to-1 position. Each Clone builds its
 * own type and calls the virtual Copy, which deep-copies points, trimming data and section items.
 * The steel methods build a shape's section and return it, a circle for a cylinder, a side
 * rectangle or an empty array, by which axis faces the view.
 */
using ValleLia;
using static ValleLia.Application;
using ValleLia.Drawing;
using ValleLia.Entities;
using ValleLia.Entities.General;
using ValleLia.Math;
using System;
using System.Collections.Generic;
using System.Linq;
using Circle = ValleLia.Entities.General.Circle;
using Line = ValleLia.Entities.General.Line;
using Point = ValleLia.Math.Point;

namespace ValleLia.Commands.General
{
    public partial class Offset : Command
    {
        /// <summary>
        /// Holds the end-cutting choice for a figure; Copy and Clone are virtual so a subclass can
        /// carry extra data through TieFigure.Copy, which clones it through this base reference.
        /// </summary>
        public class TrimmingInfo
        {
            /// <summary>
            /// 図形の端の切り方：交点で切る、延長線として無限に伸ばす、図形のまま残す
            /// </summary>
            public enum TrimmingMode
            {
                Intersection,
                Infinite,
                NatureFigure,
            }
            /// <summary>
            /// Defaults to Intersection, the first enum member, when nothing sets it.
            /// </summary>
            public TrimmingMode Mode;
            public TrimmingInfo()
            {
            }
            /// <summary>
            /// Copies only Mode; subclasses add their own fields on top of this.
            /// </summary>
            public virtual void Copy(TrimmingInfo source)
            {
                this.Mode = source.Mode;
            }

            /// <summary>
            /// Creates a plain TrimmingInfo, so a subclass must override this to keep its own type
            /// and data in the clone.
            /// </summary>
            public virtual TrimmingInfo Clone()
            {
                TrimmingInfo ret = new TrimmingInfo();
                ret.Copy(this);
                return ret;
            }
        }

        /// <summary>
        /// Adds a list of section items to the trimming choice; the list is created once and the
        /// property only hands out that same instance, so callers fill and clear it in place.
        /// </summary>
        public class TrimmingPolylineInfo : TrimmingInfo
        {
            private List<SectionItem> sectionItems = new List<SectionItem>();
            public List<SectionItem> SectionItems { get { return sectionItems; } }

            /// <summary>
            /// Mode is taken from any source, but the items are replaced only when the source is
            /// also a TrimmingPolylineInfo; from a plain TrimmingInfo the existing items stay as
            /// they were. Each item is cloned, so the two lists never share SectionItem objects.
            /// </summary>
            public override void Copy(TrimmingInfo source)
            {
                this.Mode = source.Mode;
                TrimmingPolylineInfo trimmingPolylineInfo = source as TrimmingPolylineInfo;
                if (trimmingPolylineInfo != null)
                {
                    this.sectionItems.Clear();
                    foreach (SectionItem item in trimmingPolylineInfo.sectionItems)
                    {
                        this.sectionItems.Add(item.Clone());
                    }
                }

            }

            /// <summary>
            /// Overridden so that TieFigure.Copy, which clones through the base type, keeps the
            /// section items and the subclass type.
            /// </summary>
            public override TrimmingInfo Clone()
            {
                TrimmingPolylineInfo ret = new TrimmingPolylineInfo();
                ret.Copy(this);
                return ret;
            }

            /// <summary>
            /// A pair of an entity type and a point number; Clone copies both fields into a new
            /// instance.
            /// </summary>
            public class SectionItem
            {
                public Type EntityType;
                public int PointNo;
                public SectionItem Clone()
                {
                    SectionItem ret = new SectionItem();
                    ret.EntityType = this.EntityType;
                    ret.PointNo = this.PointNo;
                    return ret;
                }
            }
        }


        /// <summary>
        /// Base of the figures the offset works on; each virtual member here returns a neutral
        /// value (Point.Empty, 0.5 or null) or does nothing, so a figure type behaves only as far
        /// as its subclass overrides.
        /// </summary>
        public class TieFigure
        {
            protected Type entityType;
            /// <summary>
            /// Position of the user's pick along the figure as a 0-to-1 interpolator; both
            /// constructors start it at 0.5, the midpoint.
            /// </summary>
            protected internal double inpSelectPoint;
            protected internal bool closed;
            /// <summary>
            /// Flips which side MoveOffset treats as right; TiePolyline sets it in Rotate from the
            /// winding of the transformed points.
            /// </summary>
            protected bool reversed;
            public bool Extension;
            public TrimmingInfo TrimmingInfo;

            public TieFigure(Type entityType, bool closed)
            {
                this.inpSelectPoint = 0.5;
                this.entityType = entityType;
                this.closed = closed;
            }
            /// <summary>
            /// Used by Clone, which fills entityType, closed and the rest through Copy afterwards;
            /// until then entityType is null and closed is false.
            /// </summary>
            public TieFigure()
            {
                this.inpSelectPoint = 0.5;
            }

            public Type EntityType { get { return entityType; } }
            public double InterpolatorOfSelectPoint { get { return inpSelectPoint; } }
            public bool Closed { get { return closed; } }
            public virtual Point StartPoint
            {
                get
                {
                    return Point.Empty;
                }
            }
            public virtual Point EndPoint
            {
                get
                {
                    return Point.Empty;
                }
            }
            /// <summary>
            /// IndexerName exposes the indexer under the name VectorXY instead of Item to
            /// reflection and other .NET languages; the base returns Point.Empty for every
            /// interpolator.
            /// </summary>
            [System.Runtime.CompilerServices.IndexerName("VectorXY")]
            public virtual Point this[double inp]
            {
                get
                {
                    return Point.Empty;
                }
            }

            public virtual void MoveOffset(bool right, double interval)
            {

            }
            public virtual void Rotate(Matrix mat)
            {

            }
            /// <summary>
            /// Copies every base field; TrimmingInfo goes through its virtual Clone, so a
            /// TrimmingPolylineInfo stays one with its own item list, and a null source value
            /// clears this figure's value instead of leaving the old one in place.
            /// </summary>
            public virtual void Copy(TieFigure source)
            {
                this.inpSelectPoint = source.inpSelectPoint;
                this.entityType = source.entityType;
                this.closed = source.closed;
                this.reversed = source.reversed;
                this.Extension = source.Extension;

                TrimmingInfo trimmingInfo = source.TrimmingInfo;
                if (trimmingInfo != null)
                {
                    this.TrimmingInfo = trimmingInfo.Clone();
                }
                else
                {
                    this.TrimmingInfo = null;
                }
            }

            /// <summary>
            /// Builds a plain TieFigure; subclasses override this to create their own type, so the
            /// cast in their Copy override finds matching data.
            /// </summary>
            public virtual TieFigure Clone()
            {
                TieFigure ret = new TieFigure();
                ret.Copy(this);
                return ret;
            }

            public virtual void SetInterpolatorOfSelectPoint(Point selectPoint, Viewport viewport)
            {

            }
            /// <summary>
            /// Base fallback returns the midpoint for any point.
            /// </summary>
            public virtual double GetProjectInterpolatorXY(Point point, bool isTrimmed)
            {
                return 0.5;
            }
            public virtual Point LerpXY(double interpolator)
            {
                return Point.Empty;
            }
            /// <summary>
            /// Empty in the base, so the lists and both flags come back untouched unless a subclass
            /// fills them.
            /// </summary>
            public virtual void GetCrossProjectInterpolatorXY(TieFigure figure, List<double> inpOnList, List<double> inpExList, ref bool isNearParallelS, ref bool isNearParallelE, Viewport viewport, bool isExtensionEnd)
            {

            }
            /// <summary>
            /// Returns null in the base, so a figure type that does not override this yields no
            /// trimmed figure.
            /// </summary>
            public virtual TieFigure Trimming(double inpTrimStart, double inpTrimEnd, bool isReverse)
            {
                return null;
            }
        }

        public partial class TiePolyline : TieFigure
        {
            /// <summary>
            /// The figure's own copy of the vertices; MoveOffset replaces and Rotate transforms
            /// this array, never the entity's points.
            /// </summary>
            private PointArray points;
            public PointArray Points { get { return points; } }
            public TiePolyline()
            {
            }
            /// <summary>
            /// The figure works on its own copy of the points, so offsetting it leaves the source
            /// entity's points as they are.
            /// </summary>
            public TiePolyline(Type entityType, PointArray points, bool closed)
                : base(entityType, closed)
            {
                this.points = points.Clone();
            }
            public override Point StartPoint
            {
                get
                {
                    // An empty point list yields Point.Empty for both ends rather than an index
                    // error.
                    if (points.Count > 0)
                    {
                        return points[0];
                    }
                    return Point.Empty;
                }
            }
            public override Point EndPoint
            {
                get
                {
                    int c;
                    if (points.Count > 0)
                    {
                        c = points.Count - 1;
                        return points[c];
                    }
                    return Point.Empty;
                }
            }
            /// <summary>
            /// Returns the unit direction of the segment holding the interpolator, not a point. For
            /// a closed polyline the last vertex pairs with the first, so with four vertices and
            /// index 3 the result points from vertex 3 back to vertex 0. For an open polyline an
            /// index on the last vertex has no following segment and falls through to Point.Empty,
            /// as does any index outside the list.
            /// </summary>
            public override Point this[double inp]
            {
                get
                {
                    Point p0;
                    int index;
                    bool ccw;
                    // The closed flag goes to LineIndexOfXY so the closing segment counts when
                    // locating the index.
                    ccw = this.closed;
                    index = points.LineIndexOfXY(ccw, inp);
                    if(index >= 0 && index < points.Count)
                    {
                        if (closed)
                        {
                            int indexOfNext;
                            if (index == points.Count - 1)
                            {
                                indexOfNext = 0;
                            }
                            else
                            {
                                indexOfNext = index + 1;
                            }
                            p0 = points[index];
                            return (points[indexOfNext] - p0).UnitVectorXY();
                        }
                        else
                        {
                            if (index < points.Count - 1)
                            {
                                p0 = points[index];
                                return (points[index + 1] - p0).UnitVectorXY();
                            }
                        }
                    }
                    return Point.Empty;
                }
            }
            /// <summary>
            /// The sign of the interval picks the side: right true with reversed false, or right
            /// false with reversed true, passes +interval to ExpendXY, and the other two
            /// combinations pass -interval. The Closed flag is passed on as ExpendXY's first
            /// argument, and the result replaces the figure's points.
            /// </summary>
            public override void MoveOffset(bool right, double interval)
            {
                if (reversed ^ right)
                {
                    bool direction = Closed;
                    points = points.ExpendXY(direction, interval);
                }
                else
                {
                    bool direction = Closed;
                    points = points.ExpendXY(direction, -interval);
                }
            }

            /// <summary>
            /// Transforms the points in place, then recomputes reversed from scratch: only a closed
            /// polyline that is clockwise after the transform gets true, so an open one always ends
            /// false whatever the earlier value.
            /// </summary>
            public override void Rotate(Matrix mat)
            {
                points *= mat;
                if (closed && points.IsClockwiseXY())
                {
                    reversed = true;
                }
                else
                {
                    reversed = false;
                }
            }

            /// <summary>
            /// Base fields first, then a cloned point array when the source is a TiePolyline, so
            /// the copy never shares points; from a plain TieFigure the points stay as they were.
            /// </summary>
            public override void Copy(TieFigure source)
            {
                base.Copy(source);
                TiePolyline tiePolyline = source as TiePolyline;
                if (tiePolyline != null)
                {
                    this.points = tiePolyline.points.Clone();
                }

            }

            public override TieFigure Clone()
            {
                TiePolyline ret = new TiePolyline();
                ret.Copy(this);
                return ret;
            }

            /// <summary>
            /// Sets inpSelectPoint from a picked point. Without a viewport the pick is projected
            /// onto the world points. With one, vertices and pick go to paper space and the pick is
            /// projected there; when the viewport enables paper revision but has it switched off,
            /// that value is recomputed as a share of length measured on the points laid into the
            /// viewport's base plane. Out-of-range results are then pulled just inside 0 and 1.
            /// </summary>
            public override void SetInterpolatorOfSelectPoint(Point selectPoint, Viewport viewport)
            {
                // Cloning keeps the paper-space conversion below from touching the figure's own
                // points.
                PointArray workPoints = this.points.Clone(), workPoints2;
                int workIndex = 0;
                int i;
                int indexOfNext;
                Point prev2DPoint;
                Point pr;
                if (viewport != null)
                {
                    Point next2DPoint;
                    // Each vertex is replaced by its paper-space position, so workPoints now holds
                    // the polyline as drawn on the sheet.
                    while (workIndex < workPoints.Count)
                    {
                        Point p = workPoints[workIndex];
                        pr = viewport.PointToPaper(p);
                        workPoints[workIndex] = pr;
                        workIndex++;
                    }

                    Point point;
                    point = viewport.PointToPaper(selectPoint);

                    // First estimate, measured along the paper-space polyline; it stands unless
                    // the revision branch below replaces it.
                    inpSelectPoint = workPoints.GetProjectInterpolaterXY(this.closed, point);
                    if (
                        viewport.EnabledPointReviseOnPaper &&
                        !viewport.PointReviseOnPaper)
                    {
                        // A second copy of the world points, laid into the viewport's base plane
                        // by the matrix built from its normal and vector, gives the lengths the
                        // interpolator is rescaled to.
                        workPoints2 = points.Clone();


                        Matrix matWork = Matrix.ToPlane(viewport.BasePlaneNormal, viewport.BasePlaneVector);
                        workPoints2 *= matWork;

                        // The segment is chosen on the paper polyline and the same index is used
                        // on the plane polyline, which has the same vertex count; the last index
                        // wraps to vertex 0.
                        i = workPoints.LineIndexOfXY(this.closed, point);
                        if (i >= 0)
                        {
                            if (i == workPoints.Count - 1)
                            {
                                indexOfNext = 0;
                            }
                            else
                            {
                                indexOfNext = i + 1;
                            }
                            Point pe;
                            pe = workPoints[indexOfNext];

                            // Fraction of the way along that paper segment; the same fraction is
                            // applied to the matching plane segment.
                            double inpOn = Math.Line.GetProjectInterpolaterXY(workPoints[i], pe, point);

                            // Total plane length over count segments, one per vertex when closed
                            // and one fewer when open; the closed case wraps the last segment back
                            // to vertex 0. Example: an open polyline of 3 vertices gives count 2
                            // and sums segments 0-1 and 1-2.
                            double len = 0;
                            int count;
                            count = workPoints2.Count;
                            if (!closed)
                            {
                                count--;
                            }
                            for (int wi = 1; wi <= count; wi++)
                            {
                                int windexOfNext;
                                windexOfNext = wi;
                                if (wi >= workPoints2.Count)
                                {
                                    windexOfNext = wi - workPoints2.Count;
                                }
                                Point next2DPoint1;
                                next2DPoint1 = workPoints2[windexOfNext];
                                Point prev2DPoint1;
                                prev2DPoint1 = workPoints2[wi - 1];
                                len += prev2DPoint1.DistanceXY(next2DPoint1);
                            }
                            double len0;
                            len0 = 0;
                            int segmentIndex = 0;
                            // Sum of the plane lengths of the segments before the selected one.
                            while (segmentIndex < i)
                            {
                                next2DPoint = workPoints2[segmentIndex + 1];
                                prev2DPoint = workPoints2[segmentIndex];
                                len0 += prev2DPoint.DistanceXY(next2DPoint);

                                segmentIndex++;
                            }

                            Point toPoint;
                            toPoint = workPoints2[indexOfNext];
                            Point linePoint;
                            // Distance from the selected segment's start to the point at the paper
                            // fraction gives the partial length inside that segment.
                            linePoint = Math.Line.Lerp(workPoints2[i], toPoint, inpOn);
                            Point prevPoint;
                            prevPoint = workPoints2[i];
                            double lenp = prevPoint.DistanceXY(linePoint);

                            // Share of total length reached at the pick. Example: open plane
                            // segments of lengths 3 and 4, pick on segment 1 with inpOn 0.5: len0
                            // is 3, lenp is 2 and len is 7, so the result is 5/7, about 0.714.
                            inpSelectPoint = (lenp + len0) / len;
                        }



                    }
                }
                else
                {
                    // Without a viewport the world points are used as they are.
                    inpSelectPoint = workPoints.GetProjectInterpolaterXY(this.closed, selectPoint);
                }

                // Results below 0 or above 1 become 0.01 or 0.99, not 0 or 1; exactly 0 or 1 is
                // left as it is.
                if (inpSelectPoint < 0.0)
                {
                    inpSelectPoint = 0.01;
                }
                else if (inpSelectPoint > 1.0)
                {
                    inpSelectPoint = 0.99;
                }

            }


            /// <summary>
            /// Projects onto the current points, which MoveOffset or Rotate may already have
            /// changed, with the closed flag passed on.
            /// </summary>
            public override double GetProjectInterpolatorXY(Point point, bool isTrimmed)
            {
                return points.GetProjectInterpolaterXY(this.closed, point);
            }

            /// <summary>
            /// Point at the given interpolator along the current points, with the closed flag
            /// passed on.
            /// </summary>
            public override Point LerpXY(double interpolator)
            {
                return points.LerpXY(closed, interpolator);
            }


        }

        /// <summary>
        /// Builds the outline of an L section. vec and ydir are the entity's Vector and YVector
        /// negated, and xdir is their cross product. The section sits half the depth from BasePoint
        /// along -vec, so the side rectangles, which reach one full Depth along vec from it, are
        /// centred on BasePoint. Example, with xdir as +X, ydir as +Y and that start as origin:
        /// HeightA 100, HeightB 50, ThicknessA 6, ThicknessB 8 give (0,50), (0,0), (-100,0),
        /// (-100,6), (-8,6), (-8,50).
        /// </summary>
        private PointArray GetPointsSteelOfLType(SteelOfLType steelOfLType, SelectedPoint sp)
        {
            PointArray ret;
            Point vec;
            Point ydir;
            Point xdir, base0;
            Point pt0, pt1, pt2;
            Point ps0;
            Point ys;
            ret = new PointArray();
            vec = steelOfLType.Vector * (-1);
            ydir = steelOfLType.YVector * (-1);
            xdir = Point.Cross(vec, ydir);
            double len = steelOfLType.Depth * 0.5;
            Point vecD = vec * len;
            base0 = steelOfLType.BasePoint - vecD;
            Point vy, vx;
            vy = ydir * steelOfLType.HeightB;
            vx = xdir * steelOfLType.HeightA;
            pt0 = base0 + vy;
            pt1 = base0;
            pt2 = base0 - vx;
            ret.Add(pt0);
            ret.Add(pt1);
            ret.Add(pt2);
            ys = ydir * steelOfLType.ThicknessA;
            ps0 = xdir * steelOfLType.ThicknessB;
            ret.Add(pt2 + ys);
            ret.Add(pt1 + ys - ps0);
            ret.Add(pt0 - ps0);
            // The first axis whose angle to the viewport normal, taken through Angle.ReviseHalf,
            // is near zero picks the result: along vec the six-point section; along ydir the
            // rectangle over the HeightA edge pt1-pt2 stretched by Depth; along xdir the one over
            // the HeightB edge pt0-pt1. Any other view returns an empty array.
            if (Calc.IsNearZero(Angle.ReviseHalf(vec.Angle(sp.Viewport.Normal))))
            {
                PointArray retR = new PointArray();
                retR.Add(ret);
                return retR;
            }
            else if (Calc.IsNearZero(Angle.ReviseHalf(ydir.Angle(sp.Viewport.Normal))))
            {
                // Corner order pt1, pt1 plus depth, pt2 plus depth, pt2 runs round the rectangle
                // without crossing itself.
                PointArray retR = new PointArray();
                retR.Add(pt1);
                Point pt3;
                pt3 = pt1 + (vec * steelOfLType.Depth);
                retR.Add(pt3);
                pt3 = pt2 + (vec * steelOfLType.Depth);
                retR.Add(pt3);
                retR.Add(pt2);

                return retR;
            }
            else if (Calc.IsNearZero(Angle.ReviseHalf(xdir.Angle(sp.Viewport.Normal))))
            {
                PointArray retR = new PointArray();
                retR.Add(pt0);
                Point pt3;
                pt3 = pt0 + (vec * steelOfLType.Depth);
                retR.Add(pt3);
                pt3 = pt1 + (vec * steelOfLType.Depth);
                retR.Add(pt3);
                retR.Add(pt1);

                return retR;
            }
            return new PointArray();
        }
        /// <summary>
        /// Builds a T section: the part along ydir spans HeightB, centred on BasePoint, and is
        /// ThicknessB thick; the part along -xdir reaches HeightA from the base line and is
        /// ThicknessA wide. Example with HeightA 80, HeightB 100, ThicknessA 10, ThicknessB 12:
        /// (0,50), (0,-50), (-12,-50), (-12,-5), (-80,-5), (-80,5), (-12,5), (-12,50).
        /// </summary>
        private PointArray GetPointsSteelOfTType(SteelOfTType steelOfTType, SelectedPoint sp)
        {
            PointArray ret;
            Point vec;
            Point ydir;
            Point xdir, base0;
            Point pt0, pt1, pt2, pt3;

            ret = new PointArray();
            vec = steelOfTType.Vector * (-1);
            ydir = steelOfTType.YVector * (-1);
            xdir = Point.Cross(vec, ydir);


            Point vy, vx;
            double len;
            len = steelOfTType.HeightB * 0.5;
            vy = ydir * len;
            vx = xdir * steelOfTType.HeightA;
            len = steelOfTType.Depth * 0.5;
            Point vecD = vec * len;
            base0 = steelOfTType.BasePoint - vecD;
            pt0 = base0 + vy;
            pt1 = base0 - vy;
            pt2 = base0 - vy - vx;
            pt3 = base0 + vy - vx;
            double len1;
            // Half of what is left of HeightB beside the ThicknessA-wide part, so that part stays
            // centred: (100 - 10) / 2 = 45 in the example.
            len1 = (steelOfTType.HeightB - steelOfTType.ThicknessA) * 0.5;
            Point vy2, vx2;
            vy2 = ydir * len1;
            vx2 = xdir * steelOfTType.ThicknessB;
            ret.Add(pt0);
            ret.Add(pt1);
            ret.Add(pt1 - vx2);
            ret.Add((pt1 - vx2) + vy2);
            ret.Add(pt2 + vy2);
            ret.Add(pt3 - vy2);
            ret.Add((pt0 - vx2) - vy2);
            ret.Add(pt0 - vx2);

            // Same view choice as the L section: the section along vec, the rectangle over pt1-pt2
            // along ydir, over pt0-pt1 along xdir, otherwise empty.
            if (Calc.IsNearZero(Angle.ReviseHalf(vec.Angle(sp.Viewport.Normal))))
            {
                PointArray retR = new PointArray();
                retR.Add(ret);
                return retR;
            }
            else if (Calc.IsNearZero(Angle.ReviseHalf(ydir.Angle(sp.Viewport.Normal))))
            {
                PointArray retR = new PointArray();
                retR.Add(pt1);
                Point pt4, pt5;
                pt4 = pt1 + (vec * steelOfTType.Depth);
                retR.Add(pt4);
                pt5 = pt2 + (vec * steelOfTType.Depth);
                retR.Add(pt5);
                retR.Add(pt2);

                return retR;
            }
            else if (Calc.IsNearZero(Angle.ReviseHalf(xdir.Angle(sp.Viewport.Normal))))
            {
                PointArray retR = new PointArray();
                retR.Add(pt0);
                Point pt4, pt5;
                pt4 = pt0 + (vec * steelOfTType.Depth);
                retR.Add(pt4);
                pt5 = pt1 + (vec * steelOfTType.Depth);
                retR.Add(pt5);
                retR.Add(pt1);

                return retR;
            }
            return new PointArray();
        }
        /// <summary>
        /// Builds a SizeA by SizeB rectangle, centred on BasePoint along ydir because base0 drops
        /// half of vy, and reaching SizeB from it towards -xdir, at half the depth along -vec.
        /// Example SizeA 40, SizeB 20: (0,20), (0,-20), (-20,-20), (-20,20).
        /// </summary>
        private PointArray GetPointsSteelOfOType(SteelOfOType steelOfOType, SelectedPoint sp)
        {
            PointArray ret;
            Point vec;
            Point ydir;
            Point xdir, base0;
            Point pt0, pt1, pt2, pt3;

            ret = new PointArray();
            vec = steelOfOType.Vector * (-1);
            ydir = steelOfOType.YVector * (-1);
            xdir = Point.Cross(vec, ydir);


            Point vy, vx;
            double len;
            vy = ydir * steelOfOType.SizeA;
            vx = xdir * steelOfOType.SizeB;
            Point vecDep;
            len = steelOfOType.Depth * 0.5;
            vecDep = vec * len;
            base0 = steelOfOType.BasePoint - vecDep - (vy * 0.5);
            pt0 = base0 + vy;
            pt1 = base0;
            pt2 = base0 - vx;
            pt3 = base0 - vx + vy;

            ret.Add(pt0);
            ret.Add(pt1);
            ret.Add(pt2);
            ret.Add(pt3);

            // Same view choice; the side rectangles use the SizeB edge pt1-pt2 or the SizeA edge
            // pt0-pt1.
            if (Calc.IsNearZero(Angle.ReviseHalf(vec.Angle(sp.Viewport.Normal))))
            {
                PointArray retR = new PointArray();
                retR.Add(ret);
                return retR;
            }
            else if (Calc.IsNearZero(Angle.ReviseHalf(ydir.Angle(sp.Viewport.Normal))))
            {
                PointArray retR = new PointArray();
                retR.Add(pt1);
                Point pt4, pt5;
                pt4 = pt1 + (vec * steelOfOType.Depth);
                retR.Add(pt4);
                pt5 = pt2 + (vec * steelOfOType.Depth);
                retR.Add(pt5);
                retR.Add(pt2);

                return retR;
            }
            else if (Calc.IsNearZero(Angle.ReviseHalf(xdir.Angle(sp.Viewport.Normal))))
            {
                PointArray retR = new PointArray();
                retR.Add(pt0);
                Point pt4, pt5;
                pt4 = pt0 + (vec * steelOfOType.Depth);
                retR.Add(pt4);
                pt5 = pt1 + (vec * steelOfOType.Depth);
                retR.Add(pt5);
                retR.Add(pt1);

                return retR;
            }
            return new PointArray();
        }

        /// <summary>
        /// Unlike the sections above, the depth axis is the entity's Normal as it stands and the
        /// width axis its Vector; height runs along their cross product. base0 starts half a width
        /// back and half a height up from BasePoint, so the points form a Width by Height rectangle
        /// centred on it. Example Width 60, Height 40: (30,20), (-30,20), (-30,-20), (30,-20).
        /// </summary>
        private PointArray GetPointsSteelOfCubeType(SteelOfCubeType steelOfCubeType, SelectedPoint sp)
        {
            PointArray ret;
            Point vec;
            Point dirOfW;
            Point dirOfH, base0;
            Point pt0, pt1, pt2, pt3;

            ret = new PointArray();
            vec = steelOfCubeType.Normal;
            dirOfW = steelOfCubeType.Vector;
            dirOfH = Point.Cross(vec, dirOfW);


            Point vy, vx;
            double len;

            vx = dirOfW * steelOfCubeType.Width;
            vy = dirOfH * steelOfCubeType.Height;

            vy = vy * 0.5;
            vx = vx * 0.5;
            len = steelOfCubeType.Depth * 0.5;
            Point vecD = vec * len;
            base0 = steelOfCubeType.BasePoint - vecD - vx + vy;

            pt0 = base0 + (vx * 2.0);
            pt1 = base0;
            pt2 = base0 - (vy * 2.0);
            pt3 = base0 + (vx * 2.0) - (vy * 2.0);

            ret.Add(pt0);
            ret.Add(pt1);
            ret.Add(pt2);
            ret.Add(pt3);

            // Along Normal the rectangle is returned; along Vector the height edge pt1-pt2
            // stretched by Depth; along the height axis the width edge pt0-pt1; otherwise an empty
            // array.
            if (Calc.IsNearZero(Angle.ReviseHalf(vec.Angle(sp.Viewport.Normal))))
            {
                PointArray retR = new PointArray();
                retR.Add(ret);
                return retR;
            }
            else if (Calc.IsNearZero(Angle.ReviseHalf(dirOfW.Angle(sp.Viewport.Normal))))
            {
                PointArray retR = new PointArray();
                retR.Add(pt1);
                Point pt4, pt5;
                pt4 = pt1 + (vec * steelOfCubeType.Depth);
                retR.Add(pt4);
                pt5 = pt2 + (vec * steelOfCubeType.Depth);
                retR.Add(pt5);
                retR.Add(pt2);

                return retR;
            }
            else if (Calc.IsNearZero(Angle.ReviseHalf(dirOfH.Angle(sp.Viewport.Normal))))
            {
                PointArray retR = new PointArray();
                retR.Add(pt0);
                Point pt4, pt5;
                pt4 = pt0 + (vec * steelOfCubeType.Depth);
                retR.Add(pt4);
                pt5 = pt1 + (vec * steelOfCubeType.Depth);
                retR.Add(pt5);
                retR.Add(pt1);

                return retR;
            }
            return new PointArray();
        }

        /// <summary>
        /// A Size square centred on BasePoint serves the side views, but when the view looks along
        /// Normal the method sets circleMode, fills circle and returns null, so callers must check
        /// circleMode before using the array. circleMode is reset to false first, so it is true
        /// only for that view.
        /// </summary>
        private PointArray GetPointsSteelOfCylinderType(SteelOfCylinderType steelOfCylinderType, SelectedPoint sp, ref bool circleMode, ref ValleLia.Math.Circle circle)
        {
            PointArray ret;
            Point vec;
            Point dirOfW;
            Point dirOfH, base0;
            Point pt0, pt1, pt2, pt3;

            ret = new PointArray();
            vec = steelOfCylinderType.Normal;
            dirOfW = steelOfCylinderType.Vector;
            dirOfH = Point.Cross(vec, dirOfW);

            // Scaling changes only length, so the angle checks against the viewport normal below
            // are unaffected.
            dirOfW *= steelOfCylinderType.Size;
            dirOfH *= steelOfCylinderType.Size;

            Point vecH;
            Point vecW;

            vecH = dirOfH * 0.5;
            vecW = dirOfW * 0.5;
            double len;
            len = steelOfCylinderType.Depth * 0.5;
            Point vecD = vec * len;
            base0 = steelOfCylinderType.BasePoint - vecD - vecW + vecH;

            pt0 = base0 + dirOfW;
            pt1 = base0;
            pt2 = base0 - dirOfH;
            pt3 = base0 - dirOfH + dirOfW;

            ret.Add(pt0);
            ret.Add(pt1);
            ret.Add(pt2);
            ret.Add(pt3);

            circleMode = false;
            if (Calc.IsNearZero(Angle.ReviseHalf(vec.Angle(sp.Viewport.Normal))))
            {
                circleMode = true;
                // The circle is centred on BasePoint itself, not on the half-depth plane the
                // square uses, with radius Size / 2; Size 50 gives 25.
                circle.Center = steelOfCylinderType.BasePoint;
                circle.Normal = vec;
                circle.Vector = steelOfCylinderType.Vector;
                circle.Radius = steelOfCylinderType.Size * 0.5;
                return null;
            }
            else
            if (Calc.IsNearZero(Angle.ReviseHalf(dirOfW.Angle(sp.Viewport.Normal))))
            {
                PointArray retR = new PointArray();
                retR.Add(pt1);
                Point pt4, pt5;
                pt4 = pt1 + (vec * steelOfCylinderType.Depth);
                retR.Add(pt4);
                pt5 = pt2 + (vec * steelOfCylinderType.Depth);
                retR.Add(pt5);
                retR.Add(pt2);

                return retR;
            }
            else if (Calc.IsNearZero(Angle.ReviseHalf(dirOfH.Angle(sp.Viewport.Normal))))
            {
                PointArray retR = new PointArray();
                retR.Add(pt0);
                Point pt4, pt5;
                pt4 = pt0 + (vec * steelOfCylinderType.Depth);
                retR.Add(pt4);
                pt5 = pt1 + (vec * steelOfCylinderType.Depth);
                retR.Add(pt5);
                retR.Add(pt1);

                return retR;
            }
            return new PointArray();
        }
        /// <summary>
        /// vec and the width axis are Vector and YVector negated; the Width edge is centred on
        /// BasePoint and the Thickness runs from it towards -dirOfH. Example Width 50, Thickness 9,
        /// with the width axis as +X and dirOfH as +Y: (25,0), (-25,0), (-25,-9), (25,-9).
        /// </summary>
        private PointArray GetPointsSteelOfFlatType(SteelOfFlatType steelOfFlatType, SelectedPoint sp)
        {
            PointArray ret;
            Point vec;
            Point dirOfW;
            Point dirOfH, base0;
            Point pt0, pt1, pt2, pt3;

            ret = new PointArray();
            vec = steelOfFlatType.Vector * (-1);
            dirOfW = steelOfFlatType.YVector * (-1);
            dirOfH = Point.Cross(vec, dirOfW);
            dirOfW *= steelOfFlatType.Width;
            dirOfH *= steelOfFlatType.Thickness;

            Point vecW;
            vecW = dirOfW * 0.5;
            double len;
            len = steelOfFlatType.Depth * 0.5;
            Point vecD = vec * len;
            base0 = steelOfFlatType.BasePoint - vecD - vecW;

            pt0 = base0 + dirOfW;
            pt1 = base0;
            pt2 = base0 - dirOfH;
            pt3 = base0 - dirOfH + dirOfW;

            ret.Add(pt0);
            ret.Add(pt1);
            ret.Add(pt2);
            ret.Add(pt3);

            // Along vec the section is returned; along the width axis the thickness edge pt1-pt2
            // stretched by Depth; along the thickness axis the width edge pt0-pt1; otherwise an
            // empty array.
            if (Calc.IsNearZero(Angle.ReviseHalf(vec.Angle(sp.Viewport.Normal))))
            {
                PointArray retR = new PointArray();
                retR.Add(ret);
                return retR;
            }
            else if (Calc.IsNearZero(Angle.ReviseHalf(dirOfW.Angle(sp.Viewport.Normal))))
            {
                PointArray retR = new PointArray();
                retR.Add(pt1);
                Point pt4, pt5;
                pt4 = pt1 + (vec * steelOfFlatType.Depth);
                retR.Add(pt4);
                pt5 = pt2 + (vec * steelOfFlatType.Depth);
                retR.Add(pt5);
                retR.Add(pt2);

                return retR;
            }
            else if (Calc.IsNearZero(Angle.ReviseHalf(dirOfH.Angle(sp.Viewport.Normal))))
            {
                PointArray retR = new PointArray();
                retR.Add(pt0);
                Point pt4, pt5;
                pt4 = pt0 + (vec * steelOfFlatType.Depth);
                retR.Add(pt4);
                pt5 = pt1 + (vec * steelOfFlatType.Depth);
                retR.Add(pt5);
                retR.Add(pt1);

                return retR;
            }
            return new PointArray();
        }
    }
}
