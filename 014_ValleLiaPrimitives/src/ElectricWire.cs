/*
 * Keeps a wire as a list of points in one plane, which passes through the first point and is
 * perpendicular to Normal. The wire is drawn as straight segments with rounded bends of BendRadius
 * or, when IsCurve is set, as one cubic Bezier through the first four points. The indexer setter,
 * Add and Insert project incoming points onto that plane. CreateWireDrawingObjects does the wire
 * drawing for every output kind. It first calls CreateWireDrawingObjectsAddMark for the start and
 * end marks, which draw the marks and return how far to trim the wire. It then sends the segments
 * and bends from GetLineAndBend to a primitive list, GDI item, hidden-line item or point array,
 * chosen by an integer mode. The static GetArticleMarkPrimitives overloads build slash-stroke or
 * ellipse marks with optional subscript text, apart from any wire instance.
 */
using System;
using System.Collections.Generic;
using static ValleLia.Application;
using ValleLia.Drawing;
using ValleLia.Math;
using ValleLia.Shading;
using ValleLia.Tools;
using Alignment = ValleLia.Drawing.Text.Alignment;
using ArcShape = ValleLia.Math.Arc;
using Bez = ValleLia.Math.Bezier;
using CircleShape = ValleLia.Math.Circle;
using Pts = ValleLia.Math.PointArray;
using Seg = ValleLia.Math.Line;
using Setting = ValleLia.Drawing.Text.Setting;

namespace ValleLia.Primitives
{
    /// <summary>
    /// Marked [Serializable], so its instance fields, including the private pointArray, take part
    /// in runtime serialization; the key-based Read method below is a separate loading path.
    /// </summary>
    [Serializable]
    public class ElectricWire : Primitive
    {
        /// <summary>
        /// Wire vertices in model coordinates. Index 0 is the plane origin: points added later
        /// through the indexer, Add or Insert are projected onto the plane through it with normal
        /// Normal. When IsCurve is true, entries 0 to 3 are read as Bezier start, first control,
        /// second control and end.
        /// </summary>
        private Pts pointArray = new Pts();

        /// <summary>
        /// Returns the live list itself. Changes made through it skip the plane projection that the
        /// indexer, Add and Insert apply. GetPoints returns a clone instead.
        /// </summary>
        public Pts Points
        {
            get { return pointArray; }
        }

        /// <summary>
        /// Builds the segment from point index to point index + 1, so valid indices run from 0 to
        /// LineCount - 1; AddSearchPoints walks them in that order.
        /// </summary>
        public Seg get_Line(int index)
        {
            Seg result = new Seg(pointArray[index], pointArray[index + 1]);
            // GC.KeepAlive(this) keeps this instance reachable until after the field read; the
            // same call closes many members below and has no other effect.
            GC.KeepAlive(this);
            return result;
        }

        /// <summary>
        /// Reads through the clamping indexer, so any of the four slots past the end repeat the
        /// last point. For example, with two points p0 and p1 the result is S=p0, C1=p1, C2=p1,
        /// E=p1, which is a straight curve.
        /// </summary>
        public Bez Bezier
        {
            get
            {
                Bez result = new Bez();
                result.S = this[0];
                result.C1 = this[1];
                result.C2 = this[2];
                result.E = this[3];
                return result;
            }
        }

        /// <summary>
        /// Pen index, width and pattern for the wire geometry. Marks take their pattern from the
        /// penPattern argument of CreateWireDrawingObjectsAddMark instead, and every caller here
        /// passes 1.
        /// </summary>
        public short PenColor;
        public short PenWidth;
        public short PenPattern;
        /// <summary>
        /// Colour value copied onto each primitive built, and used for shading; Read derives it
        /// from the PenColor palette entry when the stored key is missing.
        /// </summary>
        public uint CGColor;
        /// <summary>
        /// Start-mark settings. The type chooses the shape drawn by
        /// CreateWireDrawingObjectsAddMark, and the size supplies its length, width and diameter.
        /// When the vector is not empty, it replaces the mark direction, but only for Arc0 and
        /// Arc1. The E fields below do the same job at the last point. Reverse() swaps the two
        /// sets.
        /// </summary>
        public ElectricWireMark.Type MarkTypeS;
        public ElectricWireMark.Size MarkSizeS;
        public Math.Point MarkVectorS;

        public ElectricWireMark.Type MarkTypeE;
        public ElectricWireMark.Size MarkSizeE;
        public Math.Point MarkVectorE;

        /// <summary>
        /// Plane normal. It is used when projecting points, when building the side and up
        /// directions of marks, and as the bounding box normal. Rotate transforms it together with
        /// the points.
        /// </summary>
        public Math.Point Normal;
        /// <summary>
        /// When true, drawing, marks, search points and hidden-line gaps treat the first four
        /// points as one cubic Bezier. Otherwise the points form a polyline with optional rounded
        /// bends.
        /// </summary>
        public bool IsCurve;
        /// <summary>
        /// Bend radius in model units. CreateWireDrawingObjects multiplies it by transformScale
        /// before calling GetLineAndBend. A value near zero gives sharp corners. Scale multiplies
        /// it along with the points.
        /// </summary>
        public double BendRadius;

        public int Count
        {
            get
            {
                int count = pointArray.Count;
                GC.KeepAlive(this);
                return count;
            }
        }

        /// <summary>
        /// Number of segments, Count - 1; an empty list yields -1, so loops over it run zero times.
        /// </summary>
        public int LineCount
        {
            get
            {
                int count = pointArray.Count - 1;
                GC.KeepAlive(this);
                return count;
            }
        }

        /// <summary>
        /// IndexerName sets the metadata name of this indexer to Point, which is the name other
        /// .NET languages see instead of Item.
        /// </summary>
        [System.Runtime.CompilerServices.IndexerName("Point")]
        public Math.Point this[int index]
        {
            // Any index at or past Count is clamped to the last point: with three points, this[7]
            // returns pointArray[2]. Bezier and AddSearchPoints rely on this clamping.
            get
            {
                if (pointArray.Count <= index)
                {
                    int i = pointArray.Count - 1;
                    Math.Point result = pointArray[i];
                    GC.KeepAlive(this);
                    return result;
                }
                else
                {
                    Math.Point result = pointArray[index];
                    GC.KeepAlive(this);
                    return result;
                }
            }
            // Writes keep the wire planar. Index 0 may move the plane. Any other index is first
            // projected onto the current plane through pointArray[0] with Normal.
            set
            {
                // An empty list takes value as is. Otherwise, if Point.Valvavan of the offset from
                // the old first point and Normal is not near zero, every other point is
                // re-projected onto the plane through value. Only after that is value stored, so
                // the whole wire moves into the new plane.
                if (index == 0)
                {
                    if (pointArray.Count == 0) pointArray.Add(value);
                    else
                    {
                        Math.Point p0 = pointArray[0];
                        if (!Calc.IsNearZero(Math.Point.Valvavan(value - p0, Normal)))
                        {
                            Math.Point project;
                            Math.Point spt;
                            for (int i = 1; i < pointArray.Count; i++)
                            {
                                spt = pointArray[i];
                                project = Plane.Project(value, Normal, spt);
                                pointArray[i] = project;
                            }
                        }
                        pointArray[0] = value;
                    }
                }
                else if (pointArray.Count <= index)
                {
                    // Writing past the end appends index - Count + 1 points, and each one is the
                    // projection of value. With Count 3 and index 5, c is 2 and n is 3, so three
                    // equal points are appended and Count becomes 6. The filler slots at 3 and 4
                    // hold the same point as slot 5.
                    int c = pointArray.Count - 1;
                    if (c < index)
                    {
                        int n = index - c;
                        do
                        {
                            Math.Point v = Plane.Project(pointArray[0], Normal, value);
                            pointArray.Add(v);
                        }
                        while (--n > 0);
                    }
                }
                else
                {
                    // Writing inside the list replaces the entry with value projected onto the
                    // plane through the first point.
                    Math.Point project = Plane.Project(pointArray[0], Normal, value);
                    pointArray[index] = project;
                }
                GC.KeepAlive(this);
            }
        }

        /// <summary>
        /// Returns a clone, so changing the result leaves the wire unchanged, unlike the Points
        /// property.
        /// </summary>
        public Pts GetPoints()
        {
            Pts clone = pointArray.Clone();
            GC.KeepAlive(this);
            return clone;
        }

        /// <summary>
        /// The first point added is stored as given and so defines the plane. Every later point is
        /// projected onto the plane through it with Normal.
        /// </summary>
        public void Add(Math.Point point)
        {
            if (pointArray.Count == 0)
                pointArray.Add(point);
            else
            {
                Math.Point project = Plane.Project(this.pointArray[0], this.Normal, point);
                pointArray.Add(project);
            }
            GC.KeepAlive(this);
        }

        /// <summary>
        /// Insert at 0 mirrors the index-0 setter, with one difference: this loop starts at 0, so
        /// the old first point is re-projected too. After that, the new point goes to the front
        /// unprojected. Any other index stores the projection onto the current plane.
        /// </summary>
        public void Insert(int index, Math.Point point)
        {
            if (index == 0)
            {
                if (pointArray.Count != 0)
                {
                    Math.Point p = pointArray[0];
                    if (!Calc.IsNearZero(Math.Point.Valvavan(point - p, Normal)))
                    {
                        Math.Point project;
                        Math.Point spt;
                        for (int i = 0; i < pointArray.Count; i++)
                        {
                            spt = pointArray[i];
                            project = Plane.Project(point, Normal, spt);
                            pointArray[i] = project;
                        }
                    }
                }
                pointArray.Insert(0, point);
            }
            else
            {
                Math.Point project = Plane.Project(this.pointArray[0], this.Normal, point);
                pointArray.Insert(index, project);
            }
            GC.KeepAlive(this);
        }

        /// <summary>
        /// No projection happens when removing. Removing index 0 makes the next point the plane
        /// origin for later edits.
        /// </summary>
        public void RemoveAt(int index)
        {
            pointArray.RemoveAt(index);
            GC.KeepAlive(this);
        }

        public void Clear()
        {
            pointArray.Clear();
            GC.KeepAlive(this);
        }

        /// <summary>
        /// Mirrors each point and Normal on the axes flagged true, using Point.Reverse, so the wire
        /// and its plane stay consistent.
        /// </summary>
        public override void Reverse(bool x, bool y, bool z)
        {
            for (int i = 0; i < pointArray.Count; i++)
            {
                Math.Point p = pointArray[i];
                p.Reverse(x, y, z);
                pointArray[i] = p;
            }
            this.Normal.Reverse(x, y, z);
            GC.KeepAlive(this);
        }

        /// <summary>
        /// Reverses point order and swaps the start and end mark type, size and vector. Each mark
        /// stays attached to the same physical end, which is now at the opposite index.
        /// </summary>
        public void Reverse()
        {
            pointArray.Reverse();

            ElectricWireMark.Type type = MarkTypeS;
            MarkTypeS = MarkTypeE;
            MarkTypeE = type;

            ElectricWireMark.Size size = MarkSizeS;
            MarkSizeS = MarkSizeE;
            MarkSizeE = size;

            Math.Point vector = this.MarkVectorS;
            MarkVectorS = MarkVectorE;
            MarkVectorE = vector;
        }

        /// <summary>
        /// Builds one cubic Bezier for segment lineNo and its neighbour. The curve starts where the
        /// previous call ended on the shared segment. It ends on the next segment at a fraction
        /// computed here and passed back through beforIntr. The list holds one curve, or is empty
        /// when lineNo is not below the segment count.
        /// </summary>
        public static List<Bez> GetBeziers(Pts points, int lineNo, ref double beforIntr)
        {
            List<Bez> result = new List<Bez>();
            // c is the number of segments; isL is true for the last two of them, where no new
            // split fraction is computed.
            int c = points.Count - 1;
            if (lineNo < c)
            {
                bool isF = (lineNo == 0);
                bool isL = (lineNo >= (c - 2));

                Seg eLine;
                Math.Point p1 = points[lineNo];
                Math.Point p2 = points[lineNo + 1];
                Seg mLine = new Seg(p1, p2);
                // For the final segment, the pair shifts back one segment: the previous segment
                // becomes mLine and the final one becomes eLine, and isF is re-tested for that
                // previous segment.
                if (lineNo == c - 1)
                {
                    eLine = mLine;

                    int i2 = lineNo - 1;
                    Math.Point p3 = points[i2];
                    Math.Point p4 = points[i2 + 1];
                    Seg l5 = new Seg(p3, p4);// 1つ手前
                    mLine = l5;
                    isF = ((lineNo - 1) == 0);
                }
                else
                {
                    int i2 = lineNo + 1;
                    Math.Point p3 = points[i2];
                    Math.Point p4 = points[i2 + 1];
                    Seg l5 = new Seg(p3, p4);// 1つ後
                    eLine = l5;
                }

                // mLine2 keeps the untrimmed segment, because the split fraction below uses its
                // full length and direction.
                Seg mLine2 = mLine;
                // Except on the first segment, the curve start moves to the point at beforIntr
                // along mLine. The previous call put its curve end at that same fraction of the
                // same segment, so consecutive curves meet.
                if (!isF)
                {
                    Math.Point middle = mLine.Lerp(beforIntr);
                    mLine.S = middle;
                }

                if (!isL)
                {
                    // The split fraction defaults to the midpoint. It is only weighted by lengths
                    // when a segment exists two ahead.
                    beforIntr = 0.5;
                    if (lineNo + 2 < c)
                    {
                        int i2 = lineNo + 2;
                        Math.Point p3 = points[i2];
                        Math.Point p4 = points[i2 + 1];
                        Seg l5 = new Seg(p3, p4);// 2つ後
                        Seg after2Line = l5;

                        double l4 = mLine2.Length();
                        double l3 = after2Line.Length();

                        Math.Point v = -after2Line.Vector;
                        Math.Point v2 = mLine2.Vector;

                        // Weighting uses l4 / (l3 + l4), the share of this segment's length
                        // against the one two ahead. When ComponentsOfVector is positive, that
                        // share is pulled halfway back toward 0.5. For example, 0.75 becomes 0.625
                        // and 0.25 becomes 0.375. Otherwise the raw share is used.
                        if (v2.ComponentsOfVector(v) > 0)
                        {
                            double l2 = l4 / (l3 + l4);
                            beforIntr = l2;
                            if (l2 < 0.5)
                            {
                                beforIntr = (0.5 - l2) * 0.5 + l2;
                            }
                            else
                            {
                                beforIntr = l2 - (l2 - 0.5) * 0.5;
                            }
                        }
                        else
                        {
                            beforIntr = l4 / (l3 + l4);
                        }


                    }

                    // The curve end sits on eLine at the new fraction, and that fraction is left
                    // in beforIntr so the next call can start from it.
                    Math.Point middle = eLine.Lerp(beforIntr);
                    eLine.E = middle;
                }

                // Control points sit 0.5 along each trimmed leg by default. The longer leg's
                // handle is shortened in proportion to the shorter leg. For example, with mLine 2
                // long and eLine 4 long, fraction1 becomes 0.25, so C1 is at the middle of mLine
                // and C2 is a quarter of the way along eLine.
                double fraction2 = 0.5;
                double fraction1 = 0.5;
                double l0s = mLine.Length();
                double l0e = eLine.Length();
                if (l0s < l0e)
                {
                    fraction1 = (l0s / l0e) * 0.5;
                }
                else
                {
                    fraction2 = 1.0 - (l0e / l0s) * 0.5;
                }
                Bez data1 = new Bez();
                data1.S = mLine.S;
                Math.Point v3 = mLine.Lerp(fraction2);
                data1.C1 = v3;
                Math.Point v4 = eLine.Lerp(fraction1);
                data1.C2 = v4;
                data1.E = eLine.E;
                result.Add(data1);
            }
            return result;

        }

        /// <summary>
        /// Chains GetBeziers over the point list, starting the split fraction at 0.5 and carrying
        /// it by ref between calls. Five points give calls for segments 0 to 2 and three curves;
        /// fewer than three points give an empty list.
        /// </summary>
        public static List<Bez> GetBeziers(Pts points)
        {
            List<Bez> pl = new List<Bez>();

            double prev = 0.5;
            for (int i = 0; i < points.Count - 2; i++)
            {
                List<Bez> lb = GetBeziers(points, i, ref prev);
                pl.AddRange(lb);
            }
            return pl;
        }

        /// <summary>
        /// Static counterpart of get_Line that works on any point list.
        /// </summary>
        public static Seg GetLine(Pts points, int lineNo)
        {
            Seg l = new Seg(points[lineNo], points[lineNo + 1]);
            return l;
        }

        /// <summary>
        /// For segment index, computes the straight part that remains after bends are cut off at
        /// both of its vertices, and returns it in resultLine. It also computes the bend at the
        /// segment's end vertex. bendModeNext reports that bend: 0 means none, 1 means an arc
        /// (resultArcOfBendNext, with its Bezier approximation) and 2 means a Bezier only, used
        /// when the legs are too short for the full radius.
        /// </summary>
        public static void GetLineAndBend(Matrix transformMatrix, double transformScale, Math.Point transformOffset, double bendRadius, Pts pointArray, Pts sourceViewPoints, int index, ref Seg resultLine, ref ArcShape resultArcOfBendNext, ref Bez resultBezierOfBendNext, ref int bendModeNext)
        {
            Pts points;
            int end;
            double radian;
            bool isTangent;
            Math.Point nextPoint;
            Math.Point afterPoint;
            // For index > 0, the window starts one point earlier, so the bend at the segment's
            // start vertex can be recomputed and its exit point used as the line start.
            int start = (index > 0) ? (index - 1) : index;

            // The window end is clamped to the last point. With five points: index 0 gives end 3;
            // index 2 gives 5, which equals Count, so end becomes 4; index 3 gives 6, which equals
            // Count + 1, so end becomes 4. Index 4 gives 7, so nothing is computed and the ref
            // outputs stay as passed in.
            end = index + 1 + 2;
            if (end <= pointArray.Count + 1)
            {
                if (end == pointArray.Count + 1) end -= 2;
                else if (end == pointArray.Count) end--;

                // Without precomputed view points, the window is transformed into a new local list
                // and the indices are renumbered to start at 0. With view points, the original
                // indices address that list directly.
                if (sourceViewPoints == null)
                {
                    int j = start;
                    points = new Pts();
                    if (j <= end)
                    {
                        do
                        {
                            Math.Point v2 = pointArray[j];
                            Math.Point v3 = v2 * transformMatrix;
                            Math.Point v4 = v3 * transformScale + transformOffset;
                            points.Add(v4);
                        }
                        while (++j <= end);
                    }
                    start = 0;
                    end = points.Count - 1;
                }
                else points = sourceViewPoints;

                // 最初の始点。
                Math.Point startPoint = points[start];
                // フラグで処理分けのやり方。
                isTangent = false;
                // isTangent decides whether a bend is emitted. For index 0, the first vertex met
                // is already the end vertex. For later segments, the first vertex met is the start
                // vertex: its bend is only measured, and isTangent turns true for the next one.
                if (index == 0)
                {
                    isTangent = true;
                }
                bendModeNext = 0;

                if (start < end)
                {
                    int i = start + 1;
                    do
                    {
                        // A vertex is bent only if the radius is non-zero, the vertex is interior,
                        // neither neighbour coincides with it, and the two legs are not parallel.
                        // Otherwise it stays a sharp corner.
                        if ((!Calc.IsNearZero(bendRadius)) &&
                           (i < (points.Count - 1)) &&
                           (!points[i - 1].IsNear(points[i])) &&
                           (!points[i + 1].IsNear(points[i])) &&
                           (!(points[i - 1] - points[i]).IsParallel(points[i + 1] - points[i])))
                        {
                            // mAngle is the turning angle and bendLength is the tangent distance
                            // from the corner to where the arc touches each leg. For a right-angle
                            // corner, the legs are 90 degrees apart, so mAngle is 90, half of it
                            // is 45 degrees, and bendLength equals bendRadius.
                            Math.Point v = points[i - 1] - points[i];
                            Math.Point v5 = points[i + 1] - points[i];
                            Math.Point normal = Math.Point.Cross(v5, v);
                            Math.Point refPlane3Normal = normal.UnitVector();
                            double mAngle = 180.0 - v.Angle(v5);
                            radian = Angle.ToRadian(mAngle * 0.5);
                            double bendLength = System.Math.Tan(radian) * bendRadius;
                            bool isOver = false;
                            // If the leg toward startPoint is shorter than bendLength, the bend
                            // starts at startPoint and is flagged isOver. Otherwise the entry
                            // point is bendLength back along that leg.
                            if (startPoint.Distance(points[i]) < bendLength)
                            {
                                isOver = true;
                                nextPoint = startPoint;
                            }
                            else
                            {
                                Math.Point v6 = startPoint - points[i];
                                nextPoint = points[i] + v6.UnitVector() * bendLength;
                            }

                            // The exit point is found in one of three ways. If the next point is
                            // the wire end and too close, the exit is clamped to it. If another
                            // bend follows, the two tangent lengths share the leg: a leg 6 long
                            // with two lengths of 4 puts the exit 6*4/8 = 3 from the corner.
                            // Otherwise the exit is bendLength along the leg.
                            if (i + 1 == points.Count - 1 && points[i + 1].Distance(points[i]) < bendLength)
                            {
                                isOver = true;
                                afterPoint = points[i + 1];
                            }
                            else if (i + 1 < points.Count - 1)
                            {
                                Math.Point v7 = points[i] - points[i + 1];
                                Math.Point v8 = points[i + 1 + 1] - points[i + 1];
                                double mAngle2 = 180.0 - v7.Angle(v8);
                                double radian2 = Angle.ToRadian(mAngle2 * 0.5);
                                double secBendLength = System.Math.Tan(radian2) * bendRadius;
                                double totalLength = secBendLength + bendLength;

                                if (points[i + 1].Distance(points[i]) < totalLength)
                                {
                                    isOver = true;
                                    Math.Point v9 = (points[i + 1] - points[i]) * (bendLength / totalLength);
                                    afterPoint = points[i] + v9;
                                }
                                else
                                {
                                    Math.Point v9 = points[i + 1] - points[i];
                                    afterPoint = points[i] + v9.UnitVector() * bendLength;
                                }
                            }
                            else
                            {
                                Math.Point v9 = points[i + 1] - points[i];
                                afterPoint = points[i] + v9.UnitVector() * bendLength;
                            }

                            if (isTangent)
                            {
                                if (isOver)
                                {
                                    // A shortened bend becomes a cubic with handle length
                                    // 4/3*tan(θ/4)*r, the usual circular-arc approximation, where
                                    // radian*0.5 is a quarter of the turn. Each handle is scaled
                                    // by how much its leg was cut, capped at 1.
                                    double length0 = System.Math.Tan(radian * 0.5) * (bendRadius * (4.0 / 3.0));

                                    double f1 = points[i].Distance(nextPoint) / bendLength;
                                    double f2 = points[i].Distance(afterPoint) / bendLength;
                                    if (f1 > 1.0) f1 = 1.0;
                                    if (f2 > 1.0) f2 = 1.0;

                                    Pts pts0 = new Pts();
                                    pts0.Add(nextPoint);

                                    Math.Point v10 = points[i] - nextPoint;
                                    Math.Point p31 = v10.UnitVector() * length0 * f1;
                                    pts0.Add(nextPoint + p31);

                                    Math.Point v11 = points[i] - afterPoint;
                                    Math.Point p32 = v11.UnitVector() * length0 * f2;
                                    pts0.Add(afterPoint + p32);

                                    pts0.Add(afterPoint);

                                    resultBezierOfBendNext.S = pts0[0];
                                    resultBezierOfBendNext.C1 = pts0[1];
                                    resultBezierOfBendNext.C2 = pts0[2];
                                    resultBezierOfBendNext.E = pts0[3];

                                    bendModeNext = 2;
                                }
                                else
                                {
                                    // A full bend becomes a true arc of bendRadius. Its centre
                                    // lies bendRadius from the entry point, at right angles to the
                                    // incoming leg within the bend plane. It starts at angle 0 and
                                    // sweeps the turning angle.
                                    ArcShape arc = default(ArcShape);
                                    Math.Point v12 = Math.Point.Cross(refPlane3Normal, v);
                                    arc.Vector = v12.UnitVector();
                                    arc.Normal = refPlane3Normal;
                                    Math.Point v13 = arc.Vector * bendRadius;
                                    arc.Center = nextPoint - v13;
                                    arc.Radius = bendRadius;
                                    arc.StartAngle = 0.0;
                                    arc.SweepAngle = mAngle;
                                    Bez bezier = Bez.GetApproximateBezier(arc);
                                    resultBezierOfBendNext = bezier;
                                    resultArcOfBendNext = arc;
                                    bendModeNext = 1;
                                }
                            }
                            else isTangent = true;
                        }
                        else
                        {
                            // A vertex that is not bent collapses entry and exit to the vertex
                            // itself, so the lines meet there.
                            afterPoint = points[i];
                            nextPoint = points[i];
                        }

                        // The line runs from the previous exit, or the window start, to this
                        // vertex's entry point, and the loop keeps the value set on its last pass.
                        resultLine.S = startPoint;
                        resultLine.E = nextPoint;

                        // For index 0, the loop stops after the first vertex. For other indices it
                        // stops after the second vertex, once the bend at the start vertex has
                        // given the line start.
                        if (index == 0)
                        {
                            if ((i - 1) == start)
                                break;
                        }
                        else
                        {
                            if ((i - 1) == (start + 1))
                                break;
                        }
                        // This vertex's exit point becomes the start of the next piece.
                        startPoint = afterPoint;
                    }
                    while ((++i - 1) < end);
                }
            }
        }

        /// <summary>
        /// Builds the whole wire, marks first, for one of four outputs chosen by mode. Mode 0
        /// writes to a PrimitiveList using a DivideSetting. Mode 1 writes to the GDI items for wire
        /// and mark. Mode 2 writes to the hidden-line items. Mode 3 appends points to a Pts array.
        /// The two object arguments are cast according to mode, so they must match it.
        /// </summary>
        protected void CreateWireDrawingObjects(int mode, Matrix transformMatrix, double transformScale, Math.Point transformOffset, object object1, object object2)
        {
            DivideSetting divideSetting = null;
            PrimitiveList primList = null;
            GdiItem gdiItem = null;
            GdiItem gdiMarkItem = null;
            HiddenLine hiddenLine = null;
            HiddenLine hiddenMarkLine = null;
            Pts outPoints = null;
            switch (mode)
            {
                case 0:
                    divideSetting = (DivideSetting)object1;
                    primList = (PrimitiveList)object2;
                    break;
                case 1:
                    gdiItem = (GdiItem)object1;
                    gdiMarkItem = (GdiItem)object2;
                    break;
                case 2:
                    hiddenLine = (HiddenLine)object1;
                    hiddenMarkLine = (HiddenLine)object2;
                    break;
                case 3:
                    divideSetting = (DivideSetting)object1;
                    outPoints = (Pts)object2;
                    break;
            }

            // mpoints holds each vertex multiplied by transformMatrix, then scaled and offset. The
            // wire geometry below is built from these points.
            Pts mpoints = new Pts(this.pointArray.Count);

            foreach (Math.Point point in this.pointArray)
            {
                Math.Point v = point;
                Math.Point v2 = v * transformMatrix;
                Math.Point v3 = v2 * transformScale + transformOffset;
                mpoints.Add(v3);
            }
            Math.Point v4 = pointArray[1];
            Math.Point v5 = this.pointArray[0] - v4;
            v5.UnitVector();
            int index = this.pointArray.Count - 2;
            Math.Point endLastVector = this.pointArray[index];
            int lastIndex = this.pointArray.Count - 1;
            v5 = this.pointArray[lastIndex] - endLastVector;
            v5.UnitVector();
            // Marks are drawn first, and each call returns the curve or segment parameter where
            // the wire should stop. It is 0 at the start and 1 at the end unless a triangular mark
            // moves it. In mode 3 nothing is drawn, but the trim values are still computed.
            double startInterpolater = this.CreateWireDrawingObjectsAddMark(mode, transformMatrix, transformScale, transformOffset, MarkTypeS, MarkSizeS, MarkVectorS, false, 1, object1, object2);
            double endInterpolater = CreateWireDrawingObjectsAddMark(mode, transformMatrix, transformScale, transformOffset, MarkTypeE, MarkSizeE, MarkVectorE, true, 1, object1, object2);
            // Curve wires use only mpoints 0 to 3 as one Bezier. It is trimmed at the start when
            // startInterpolater is above 0, and at the end when endInterpolater is below 1.
            if (this.IsCurve)
            {
                Bez item = default(Bez);
                item.S = mpoints[0];
                item.C1 = mpoints[1];
                item.C2 = mpoints[2];
                item.E = mpoints[3];

                if (startInterpolater > 0.0) item = item.Trim(startInterpolater, true);
                if (endInterpolater < 1.0) item = item.Trim(endInterpolater, false);

                ArcShape arc = default(ArcShape);
                // When TryGetArc reports that the trimmed curve matches an arc, the arc is used in
                // mode 0. Its centre Z is taken from the curve middle.
                bool actualArcFlag = item.TryGetArc(ref arc);

                Math.Point v = item.Middle;
                arc.Center.Z = v.Z;

                mpoints[0] = item.S;
                mpoints[1] = item.C1;
                mpoints[2] = item.C2;
                mpoints[3] = item.E;

                Polyline p = new Polyline();
                Arc a = new Arc();
                switch (mode)
                {
                    case 0:
                        // In mode 0, a matching arc becomes an Arc primitive when no DivideSetting
                        // is given or the arc lies near the XY plane. In all other cases the curve
                        // is divided into a polyline, with the count taken from GetDivideCount.
                        if (actualArcFlag)
                        {
                            if (divideSetting == null || arc.Normal.IsNearXY())
                            {
                                Arc arc2 = new Arc();
                                arc2.PenColor = PenColor;
                                arc2.PenWidth = PenWidth;
                                arc2.PenPattern = PenPattern;
                                arc2.CGColor = CGColor;
                                arc2.Shape = arc;
                                primList.Add(arc2);
                                break;
                            }
                        }
                        p.PenColor = PenColor;
                        p.PenWidth = PenWidth;
                        p.PenPattern = PenPattern;
                        p.CGColor = CGColor;
                        p.Closed = false;
                        Bez b = item;
                        int count = b.GetDivideCount(divideSetting);
                        Pts pts = item.Divide(count);
                        p.Points.Add(pts);
                        primList.Add(p);
                        break;
                    case 1:
                        gdiItem.AddBezier(mpoints, false);
                        break;
                    case 2:
                        hiddenLine.AddBezier(mpoints, false);
                        break;
                    default:
                        // In mode 3, the curve gives 24 divisions. The first point is dropped when
                        // outPoints already has content, so the joint is not stored twice.
                        if (mode == 3)
                        {
                            Pts pts2 = item.Divide(24);
                            if (outPoints.Count > 0) pts2.RemoveAt(0);
                            outPoints.Add(pts2);
                        }

                        break;
                }
            }
            else
            {
                // For straight wires, the end vertices move along their end segments by the mark
                // trim values; 0 and 1 leave them in place.
                Math.Point v = mpoints[1];
                Math.Point v7 = v;
                Math.Point v8 = mpoints[0];
                v7 = Seg.Lerp(v8, v7, startInterpolater);
                mpoints[0] = v7;

                int index2 = mpoints.Count - 1;
                Math.Point v9 = mpoints[index2];
                Math.Point v10 = v9;
                Math.Point v11 = mpoints[mpoints.Count - 2];
                v10 = Seg.Lerp(v11, v10, endInterpolater);
                mpoints[mpoints.Count - 1] = v10;

                // The bend radius is converted to the same scaled space as mpoints.
                double bendRadiusTrans = this.BendRadius * transformScale;

                int bendModeNext = 0;
                int lineIndex = 0;
                if (lineIndex < this.pointArray.Count - 1)
                {
                    // For each segment, GetLineAndBend is given mpoints as view points, so its
                    // transform arguments are not applied again. The bend at the segment's end
                    // vertex is emitted, then the straight part.
                    do
                    {
                        Seg resultLine = default(Seg);
                        ArcShape resultArcOfBendNext = default(ArcShape);
                        Bez resultBezierOfBendNext = default(Bez);
                        GetLineAndBend(transformMatrix, transformScale, transformOffset, bendRadiusTrans, this.pointArray, mpoints, lineIndex, ref resultLine, ref resultArcOfBendNext, ref resultBezierOfBendNext, ref bendModeNext);
                        Pts subDivdePts = null;
                        // In mode 0, a Bezier bend becomes a polyline of 4 divisions. In mode 3,
                        // it gives 24 divisions, which are held until the line is written.
                        if (bendModeNext == 2)
                        {
                            Pts pointArray2 = new Pts();
                            pointArray2.Add(resultBezierOfBendNext.S);
                            pointArray2.Add(resultBezierOfBendNext.C1);
                            pointArray2.Add(resultBezierOfBendNext.C2);
                            pointArray2.Add(resultBezierOfBendNext.E);
                            Polyline polyline = new Polyline();
                            switch (mode)
                            {
                                case 0:
                                    polyline.PenColor = PenColor;
                                    polyline.PenWidth = PenWidth;
                                    polyline.PenPattern = PenPattern;
                                    polyline.CGColor = CGColor;
                                    polyline.Closed = false;
                                    polyline.Points.Add(resultBezierOfBendNext.Divide(4));
                                    primList.Add(polyline);
                                    break;
                                case 1:
                                    gdiItem.AddBezier(pointArray2, false);
                                    break;
                                case 2:
                                    hiddenLine.AddBezier(pointArray2, false);
                                    break;
                                default:
                                    if (mode == 3) subDivdePts = resultBezierOfBendNext.Divide(24);
                                    break;
                            }
                        }
                        else if (bendModeNext == 1)
                        {
                            switch (mode)
                            {
                                case 0:
                                    // Arc bends follow the curve rule: they are polylines when a
                                    // DivideSetting is given and the arc normal is not near XY,
                                    // and true Arc primitives otherwise.
                                    if (divideSetting != null && !resultArcOfBendNext.Normal.IsNearXY())
                                    {
                                        Polyline polyline2 = new Polyline();
                                        polyline2.PenColor = PenColor;
                                        polyline2.PenWidth = PenWidth;
                                        polyline2.PenPattern = PenPattern;
                                        polyline2.CGColor = CGColor;
                                        polyline2.Points.Add(resultArcOfBendNext.Divide(divideSetting));
                                        primList.Add(polyline2);
                                    }
                                    else
                                    {
                                        Arc arc2 = new Arc();
                                        arc2.PenColor = PenColor;
                                        arc2.PenWidth = PenWidth;
                                        arc2.PenPattern = PenPattern;
                                        arc2.CGColor = CGColor;
                                        arc2.Shape = resultArcOfBendNext;
                                        primList.Add(arc2);
                                    }

                                    break;
                                case 1:
                                    gdiItem.AddArc(resultArcOfBendNext);
                                    break;
                                case 2:
                                    hiddenLine.AddArc(resultArcOfBendNext);
                                    break;
                                default:
                                    if (mode == 3) subDivdePts = resultArcOfBendNext.Divide(divideSetting);
                                    break;
                            }
                        }
                        Line l = new Line();
                        switch (mode)
                        {
                            case 0:
                                l.PenColor = PenColor;
                                l.PenWidth = PenWidth;
                                l.PenPattern = PenPattern;
                                l.CGColor = CGColor;
                                Math.Point v15 = resultLine.S;
                                l.Shape.S = v15;
                                v15 = resultLine.E;
                                l.Shape.E = v15;
                                primList.Add(l);
                                break;
                            case 1:
                                gdiItem.AddLine(resultLine.S, resultLine.E);
                                break;
                            case 2:
                                hiddenLine.AddLine(resultLine.S, resultLine.E);
                                break;
                            default:
                                if (mode == 3)
                                {
                                    // In mode 3, the first line start seeds the array and each
                                    // line end is appended. The held bend points follow. They are
                                    // reversed when their last point matches the line end, so they
                                    // run forward from it, and their first point is dropped
                                    // because it repeats that end.
                                    if (outPoints.Count == 0) outPoints.Add(resultLine.S);
                                    outPoints.Add(resultLine.E);
                                    if (subDivdePts != null)
                                    {
                                        Math.Point v16 = subDivdePts[subDivdePts.Count - 1];
                                        Math.Point p7 = outPoints[outPoints.Count - 1];
                                        if (p7.IsNear(v16)) subDivdePts.Reverse();
                                        subDivdePts.RemoveAt(0);
                                        outPoints.Add(subDivdePts);
                                    }
                                }

                                break;
                        }

                        ++lineIndex;
                    } while (lineIndex < this.pointArray.Count - 1);
                }
            }
            GC.KeepAlive(this);
        }

        /// <summary>
        /// Draws one end mark and returns the parameter where the wire should stop at that end.
        /// isEnd selects the last point and direction (default 1) or the first (default 0). The
        /// mark is laid out in a frame: tV points outward along the wire, eV points sideways in the
        /// wire plane, and p5 is the frame normal. Types without a case below draw nothing and
        /// return the default.
        /// </summary>
        protected double CreateWireDrawingObjectsAddMark(int mode, Matrix transformMatrix, double transformScale, Math.Point transformOffset, ElectricWireMark.Type markType, ElectricWireMark.Size size, Math.Point markVector, bool isEnd, short penPattern, object object1, object object2)
        {
            DivideSetting divideSetting = null;
            PrimitiveList primList = null;
            GdiItem gdiItem = null;
            GdiItem gdiMarkItem = null;
            HiddenLine hiddenLine = null;
            HiddenLine hiddenMarkLine = null;
            switch (mode)
            {
                case 0:
                    divideSetting = (DivideSetting)object1;
                    primList = (PrimitiveList)object2;
                    break;
                case 1:
                    gdiItem = (GdiItem)object1;
                    gdiMarkItem = (GdiItem)object2;
                    break;
                default:
                    if (mode == 2)
                    {
                        hiddenLine = (HiddenLine)object1;
                        hiddenMarkLine = (HiddenLine)object2;
                    }

                    break;
            }

            Pts mpoints = new Pts(pointArray.Count);
            foreach (Math.Point current in this.pointArray)
            {
                Math.Point mv = current;
                Math.Point v = mv * transformMatrix;
                Math.Point pnt = v * transformScale + transformOffset;
                mpoints.Add(pnt);
            }

            Math.Point markUnitVector = default(Math.Point);
            Math.Point v2;
            Math.Point spt;
            Math.Point v4;
            // For curves, the curve length is estimated as the sum of 24 chords of the
            // untransformed Bezier. The mark length is then turned into a parameter clamped to [0,
            // 1]. For example, a curve of length 100 with a mark 5 long gives 0.05 at the start
            // and 0.95 at the end.
            if (IsCurve)
            {
                Bez myBezier = default(Bez);
                myBezier.S = pointArray[0];
                myBezier.C1 = pointArray[1];
                myBezier.C2 = pointArray[2];
                myBezier.E = pointArray[3];
                Pts divideArroj = myBezier.Divide(24);
                double sum = 0.0;
                int j = 1;
                if (j < divideArroj.Count)
                {
                    do
                    {
                        v2 = divideArroj[j];
                        spt = divideArroj[j - 1];
                        v4 = spt;
                        double d = v4.Distance(v2);
                        sum += d;
                    }
                    while (++j < divideArroj.Count);
                }

                if (isEnd)
                {
                    double interpolater = 1.0 - size.Length / sum;
                    if (interpolater < 0.0) interpolater = 0.0;
                    else if (interpolater > 1.0) interpolater = 1.0;

                    // The direction points from the curve point at that parameter toward the wire
                    // end. If the two coincide, the control polygon's end leg is used instead, so
                    // the unit vector is never taken from a zero offset.
                    Math.Point se = myBezier.Lerp(interpolater);
                    spt = this.pointArray[pointArray.Count - 1];
                    if (se.IsNear(spt))
                    {
                        v2 = pointArray[pointArray.Count - 2];
                        v4 = pointArray[pointArray.Count - 1] - v2;
                        markUnitVector = v4.UnitVector();
                    }
                    else
                    {
                        Math.Point p2 = pointArray[pointArray.Count - 1] - se;
                        markUnitVector = p2.UnitVector();
                    }
                }
                else
                {
                    double interpolater = size.Length / sum;
                    if (interpolater < 0.0) interpolater = 0.0;
                    else if (interpolater > 1.0) interpolater = 1.0;

                    Math.Point se = myBezier.Lerp(interpolater);
                    spt = pointArray[0];
                    if (se.IsNear(spt))
                    {
                        v2 = pointArray[1];
                        Math.Point v3 = pointArray[0] - v2;
                        markUnitVector = v3.UnitVector();
                    }
                    else
                    {
                        Math.Point p2 = pointArray[0] - se;
                        markUnitVector = p2.UnitVector();
                    }
                }
            }
            else if (isEnd)
            {
                spt = pointArray[pointArray.Count - 2];
                v2 = pointArray[pointArray.Count - 1] - spt;
                markUnitVector = v2.UnitVector();
            }
            else
            {
                v2 = pointArray[1];
                spt = pointArray[0] - v2;
                markUnitVector = spt.UnitVector();
            }

            // A non-empty mark vector overrides the direction, but only for Arc0 and Arc1.
            // Cross(Normal, markVector) is used, reversed if Point.Valvavan with the old direction
            // is negative, so it keeps the wire's outward sense.
            if (!markVector.IsEmpty())
            {
                if (markType == ElectricWireMark.Type.Arc1 || markType == ElectricWireMark.Type.Arc0)
                {
                    Math.Point p4 = markUnitVector;
                    Math.Point v5 = Math.Point.Cross(Normal, markVector);
                    markUnitVector = v5.UnitVector();
                    if (Math.Point.Valvavan(markUnitVector, p4) < 0.0) markUnitVector.Reverse();
                }
            }

            // spt2 is the in-plane side direction and v8 completes the frame. Both are computed in
            // model space, and then the three directions are multiplied by transformMatrix only,
            // without scale, to give tV, p5 and eV.
            Math.Point v6 = Math.Point.Cross(Normal, markUnitVector);
            Math.Point spt2 = v6.UnitVector();
            Math.Point v7 = Math.Point.Cross(markUnitVector, spt2);
            Math.Point v8 = v7.UnitVector();

            Math.Point tV = markUnitVector * transformMatrix;
            Math.Point p5 = v8 * transformMatrix;
            Math.Point eV = spt2 * transformMatrix;

            Math.Point sPt = default(Math.Point);
            if (isEnd) sPt = mpoints[mpoints.Count - 1];
            else sPt = mpoints[0];

            double markLength = size.Length;
            double markWidth = size.Width;
            double diameter = (double)size.Diameter;

            // Without a triangular mark, the wire keeps its full length: the return value stays 0
            // at the start and 1 at the end.
            double interpolater2 = isEnd ? 1.0 : 0.0;

            Math.Point pP;
            switch (markType)
            {
                // NoUse2 draws an open chevron: two points markLength back from the tip at plus
                // and minus half the width, joined through the tip at sPt.
                case ElectricWireMark.Type.NoUse2:
                    {
                        Pts subPoints = new Pts();
                        markWidth *= 0.5;
                        Math.Point v10 = eV * markWidth;
                        markLength = -markLength;

                        pP = tV * markLength + v10 + sPt;
                        subPoints.Add(pP);
                        subPoints.Add(sPt);

                        Math.Point v11 = eV * -markWidth;
                        pP = tV * markLength + v11 + sPt;
                        subPoints.Add(pP);

                        Polyline polyline = new Polyline();
                        switch (mode)
                        {
                            case 0:
                                polyline.PenColor = PenColor;
                                polyline.PenWidth = PenWidth;
                                polyline.PenPattern = penPattern;
                                polyline.CGColor = CGColor;
                                polyline.Closed = false;
                                polyline.Points.Add(subPoints);
                                primList.Add(polyline);
                                break;
                            case 1:
                                gdiMarkItem.AddPolyline(subPoints, false);
                                break;
                            default:
                                if (mode == 2) hiddenMarkLine.AddPolyline(subPoints, false);
                                break;
                        }
                    }
                    break;
                // HalfArc and FullArc draw a triangle with its tip at the end point and its base
                // markLength back, full markWidth across. HalfArc is outlined. FullArc is filled:
                // painted in mode 0, a fill polygon in mode 1, and a closed outline in mode 2.
                case ElectricWireMark.Type.HalfArc:
                case ElectricWireMark.Type.FullArc:
                    {
                        Pts subPoints = new Pts();
                        subPoints.Add(sPt);
                        markWidth *= 0.5;
                        Math.Point v10 = eV * markWidth;
                        markLength = -markLength;

                        pP = tV * markLength + v10 + sPt;
                        subPoints.Add(pP);

                        Math.Point v11 = eV * -markWidth;
                        pP = tV * markLength + v11 + sPt;
                        subPoints.Add(pP);

                        if (markType == ElectricWireMark.Type.HalfArc)
                        {
                            Polyline polyline = new Polyline();
                            switch (mode)
                            {
                                case 0:
                                    polyline.PenColor = PenColor;
                                    polyline.PenWidth = PenWidth;
                                    polyline.PenPattern = penPattern;
                                    polyline.CGColor = CGColor;
                                    polyline.Closed = true;
                                    polyline.Points.Add(subPoints);
                                    primList.Add(polyline);
                                    break;
                                case 1:
                                    gdiMarkItem.AddPolyline(subPoints, true);
                                    break;
                                default:
                                    if (mode == 2) hiddenMarkLine.AddPolyline(subPoints, true);
                                    break;
                            }
                        }
                        else if (markType == ElectricWireMark.Type.FullArc)
                        {
                            Polyline polyline = new Polyline();
                            switch (mode)
                            {
                                case 0:
                                    polyline.PenColor = PenColor;
                                    polyline.PenWidth = PenWidth;
                                    polyline.PenPattern = penPattern;
                                    polyline.CGColor = CGColor;
                                    polyline.Closed = true;
                                    polyline.ShowPaint = true;
                                    polyline.AlphaPaint = false;
                                    polyline.AlwaysPaint = true;
                                    polyline.Points.Add(subPoints);
                                    primList.Add(polyline);
                                    break;
                                case 1:
                                    gdiMarkItem.AddFillPolygon(subPoints);
                                    break;
                                default:
                                    if (mode == 2) hiddenMarkLine.AddPolyline(subPoints, true);
                                    break;
                            }
                        }

                        // The base centre is projected onto the wire, either onto the curve in XY
                        // or onto the end segment. That parameter is returned, so the wire stops
                        // at the triangle base instead of running to its tip.
                        Math.Point v12 = tV * markLength;
                        pP = sPt + v12;

                        if (IsCurve)
                        {
                            interpolater2 = new Bez()
                            {
                                S = mpoints[0],
                                C1 = mpoints[1],
                                C2 = mpoints[2],
                                E = mpoints[3]
                            }.GetProjectInterpolaterXY(pP);
                        }
                        else if (isEnd)
                        {
                            spt = mpoints[mpoints.Count - 1];
                            interpolater2 = Seg.GetProjectInterpolater(mpoints[mpoints.Count - 2], spt, pP);
                        }
                        else
                        {
                            spt = mpoints[1];
                            interpolater2 = Seg.GetProjectInterpolater(mpoints[0], spt, pP);
                        }
                    }
                    break;
                // Tmp3 and Tmp4 draw one stroke from the tip to a point markLength back and
                // markWidth to one side. Tmp4 flips the side, and the side flips again when
                // Text.Calc.IsReverse reports true for tV.
                case ElectricWireMark.Type.Tmp3:
                case ElectricWireMark.Type.Tmp4:
                    if (markType == ElectricWireMark.Type.Tmp4) eV.Reverse();
                    if (ValleLia.Drawing.Text.Calc.IsReverse(tV)) eV.Reverse();
                    {
                        Pts subPoints = new Pts();
                        subPoints.Add(sPt);
                        Math.Point v13 = eV * markWidth;

                        pP = tV * -markLength + v13 + sPt;
                        subPoints.Add(pP);
                        Polyline polyline = new Polyline();
                        switch (mode)
                        {
                            case 0:
                                polyline.PenColor = PenColor;
                                polyline.PenWidth = PenWidth;
                                polyline.PenPattern = penPattern;
                                polyline.CGColor = CGColor;
                                polyline.Closed = false;
                                polyline.Points.Add(subPoints);
                                primList.Add(polyline);
                                break;
                            case 1:
                                gdiMarkItem.AddPolyline(subPoints, false);
                                break;
                            default:
                                if (mode == 2) hiddenMarkLine.AddPolyline(subPoints, false);
                                break;
                        }
                    }
                    break;

                // Tmp5 and Tmp6 use the same side rule, but add a third point markLength back on
                // the wire axis, so the stroke folds back to the axis.
                case ElectricWireMark.Type.Tmp5:
                case ElectricWireMark.Type.Tmp6:
                    if (markType == ElectricWireMark.Type.Tmp6) eV.Reverse();
                    if (ValleLia.Drawing.Text.Calc.IsReverse(tV)) eV.Reverse();
                    {
                        Pts subPoints = new Pts();
                        subPoints.Add(sPt);
                        Math.Point v14 = eV * markWidth;
                        markLength = -markLength;
                        Math.Point v15 = tV * markLength + v14 + sPt;
                        subPoints.Add(v15);

                        Math.Point v16 = tV * markLength + sPt;
                        subPoints.Add(v16);

                        Polyline polyline = new Polyline();
                        switch (mode)
                        {
                            case 0:
                                polyline.PenColor = PenColor;
                                polyline.PenWidth = PenWidth;
                                polyline.PenPattern = penPattern;
                                polyline.CGColor = CGColor;
                                polyline.Closed = false;
                                polyline.Points.Add(subPoints);
                                primList.Add(polyline);
                                break;
                            case 1:
                                gdiMarkItem.AddPolyline(subPoints, false);
                                break;
                            default:
                                if (mode == 2) hiddenMarkLine.AddPolyline(subPoints, false);
                                break;
                        }
                    }
                    break;

                // For Arc1 with zero length, a single cross stroke of markWidth is drawn, centred
                // on the end point along eV.
                case ElectricWireMark.Type.Arc1:
                    if (Calc.IsNearZero(size.Length))
                    {
                        Math.Point v17 = -eV * markWidth / 2.0 + sPt;
                        Math.Point v18 = eV * markWidth / 2.0 + sPt;

                        Line l = new Line();
                        switch (mode)
                        {
                            case 0:
                                l.PenColor = PenColor;
                                l.PenWidth = PenWidth;
                                l.PenPattern = penPattern;
                                l.CGColor = CGColor;
                                l.Shape.S = v17;
                                l.Shape.E = v18;
                                primList.Add(l);
                                break;
                            case 1:
                                gdiMarkItem.AddLine(v17, v18);
                                break;
                            default:
                                if (mode == 2) hiddenMarkLine.AddLine(v17, v18);
                                break;
                        }
                    }
                    else
                    {
                        // Otherwise Arc1 draws two arcs that mirror each other through the end
                        // point. The arc depth is half the length, which is first capped at half
                        // the width. The centre is where the perpendicular bisector of two chosen
                        // points meets the line through one of them along the wire. The middle of
                        // the segment returned by GetCrossPoint is taken as that crossing. mvAngle
                        // is the half-sweep found there in model space.
                        double arcLength = size.Length;
                        double halfWidth = markWidth * 0.5;
                        if (size.Length > halfWidth) arcLength = halfWidth;

                        Math.Point v19 = markUnitVector * arcLength / 2.0;
                        Math.Point v20 = -spt2 * markWidth / 4.0 + v19 + sPt;
                        Math.Point v21 = -spt2 * markWidth / 2.0 + sPt;
                        Math.Point v22 = (v20 + v21) / 2.0;
                        Math.Point p28 = v21 - v20;
                        Math.Point p29 = Math.Point.Cross(v8, p28);

                        Seg mySegment2 = default(Seg);
                        Math.Point v23 = v20 - markUnitVector;
                        Math.Point v24 = v22 + p29;

                        Seg.GetCrossPoint(v22, v24, v20, v23, ref mySegment2);
                        Math.Point v25 = mySegment2.Middle;
                        Math.Point v26 = v21 - v25;
                        Math.Point v27 = mySegment2.Middle;
                        Math.Point mvFrom = v20 - v27;
                        double mvAngle = System.Math.Abs(mvFrom.Angle(v26));

                        // The same construction is repeated with the transformed tV and eV, so the
                        // arc drawn lies in view space. It spans from -mvAngle to +mvAngle around
                        // tV.
                        Math.Point v28 = tV * arcLength / 2.0;
                        Math.Point v29 = -eV * markWidth / 4.0 + v28 + sPt;
                        Math.Point v30 = -eV * markWidth / 2.0 + sPt;
                        Math.Point v31 = (v29 + v30) / 2.0;
                        Math.Point p36 = p29 * transformMatrix;
                        Seg reSegment2 = default(Seg);
                        Math.Point v32 = v29 - tV;
                        Math.Point v33 = v31 + p36;

                        Seg.GetCrossPoint(v31, v33, v29, v32, ref reSegment2);

                        ArcShape arc2 = default(ArcShape);
                        Math.Point v34 = reSegment2.Middle;
                        arc2.Center = v34;
                        arc2.Vector = tV;
                        arc2.Normal = p5;
                        Math.Point se = reSegment2.Middle;
                        arc2.Radius = v29.Distance(se);
                        arc2.StartAngle = -mvAngle;
                        arc2.SweepAngle = mvAngle * 2.0;

                        switch (mode)
                        {
                            case 0:
                                if (divideSetting != null && !arc2.Normal.IsNearXY())
                                {
                                    Polyline polyline = new Polyline();
                                    polyline.PenColor = PenColor;
                                    polyline.PenWidth = PenWidth;
                                    polyline.PenPattern = penPattern;
                                    polyline.CGColor = CGColor;
                                    polyline.Points.Add(arc2.Divide(divideSetting));
                                    primList.Add(polyline);
                                }
                                else
                                {
                                    Arc arc3 = new Arc();
                                    arc3.PenColor = PenColor;
                                    arc3.PenWidth = PenWidth;
                                    arc3.PenPattern = penPattern;
                                    arc3.CGColor = CGColor;
                                    arc3.Shape = arc2;
                                    primList.Add(arc3);
                                }

                                break;
                            case 1:
                                gdiMarkItem.AddArc(arc2);
                                break;
                            default:
                                if (mode == 2) hiddenMarkLine.AddArc(arc2);
                                break;
                        }

                        // The second arc reflects the centre through sPt (centre + 2*(sPt -
                        // centre)) and negates the arc's vector and normal, which gives the mirror
                        // image on the other side of the end point.
                        Math.Point v35 = (sPt - arc2.Center) * 2.0;
                        arc2.Center = arc2.Center + v35;
                        Math.Point v36 = -tV;
                        arc2.Vector = v36;
                        Math.Point v37 = -p5;
                        arc2.Normal = v37;

                        switch (mode)
                        {
                            case 0:
                                if (divideSetting != null && !arc2.Normal.IsNearXY())
                                {
                                    Polyline polyline2 = new Polyline();
                                    polyline2.PenColor = PenColor;
                                    polyline2.PenWidth = PenWidth;
                                    polyline2.PenPattern = penPattern;
                                    polyline2.CGColor = CGColor;
                                    polyline2.Points.Add(arc2.Divide(divideSetting));
                                    primList.Add(polyline2);
                                }
                                else
                                {
                                    Arc arc4 = new Arc();
                                    arc4.PenColor = PenColor;
                                    arc4.PenWidth = PenWidth;
                                    arc4.PenPattern = penPattern;
                                    arc4.CGColor = CGColor;
                                    arc4.Shape = arc2;
                                    primList.Add(arc4);
                                }
                                break;
                            case 1:
                                gdiMarkItem.AddArc(arc2);
                                break;
                            default:
                                if (mode == 2) hiddenMarkLine.AddArc(arc2);
                                break;
                        }
                    }
                    break;

                // Arc2 draws two side lines half the width apart, running from markLength back to
                // half the width back. They are capped by a 180-degree arc of radius half the
                // width, centred half the width back from the tip, so the arc reaches the end
                // point.
                case ElectricWireMark.Type.Arc2:
                    {
                        double subLength = -markWidth;
                        double wpos = subLength * 0.5;
                        Math.Point v38 = eV * wpos;

                        Math.Point v39 = tV * subLength / 2.0 + v38 + sPt;
                        Math.Point v40 = eV * wpos;

                        double negLength = -markLength;
                        Math.Point v41 = tV * negLength + v40 + sPt;
                        Seg left = new Seg(v41, v39);

                        markWidth *= 0.5;
                        Math.Point v42 = eV * markWidth;
                        pP = tV * negLength + v42 + sPt;
                        Math.Point v43 = eV * markWidth;
                        Math.Point v44 = tV * subLength / 2.0 + v43 + sPt;
                        Seg right = new Seg(v44, pP);

                        Line mySegment3 = new Line();
                        Line reSegment3 = new Line();
                        switch (mode)
                        {
                            case 0:
                                mySegment3.PenColor = PenColor;
                                mySegment3.PenWidth = PenWidth;
                                mySegment3.PenPattern = penPattern;
                                mySegment3.CGColor = CGColor;
                                mySegment3.Shape = left;
                                primList.Add(mySegment3);
                                reSegment3.PenColor = PenColor;
                                reSegment3.PenWidth = PenWidth;
                                reSegment3.PenPattern = penPattern;
                                reSegment3.CGColor = CGColor;
                                reSegment3.Shape = right;
                                primList.Add(reSegment3);
                                break;
                            case 1:
                                gdiMarkItem.AddLine(left);
                                gdiMarkItem.AddLine(right);
                                break;
                            default:
                                if (mode == 2)
                                {
                                    hiddenMarkLine.AddLine(left);
                                    hiddenMarkLine.AddLine(right);
                                }

                                break;
                        }

                        ArcShape arc = default(ArcShape);
                        Math.Point v45 = tV * subLength / 2.0 + sPt;
                        arc.Center = v45;
                        arc.Vector = tV;
                        arc.Normal = p5;
                        arc.Radius = markWidth;
                        arc.StartAngle = -90.0;
                        arc.SweepAngle = 180.0;

                        switch (mode)
                        {
                            case 0:
                                if (divideSetting != null && !arc.Normal.IsNearXY())
                                {
                                    Polyline polyline = new Polyline();
                                    polyline.PenColor = PenColor;
                                    polyline.PenWidth = PenWidth;
                                    polyline.PenPattern = penPattern;
                                    polyline.CGColor = CGColor;
                                    polyline.Points.Add(arc.Divide(divideSetting));
                                    primList.Add(polyline);
                                }
                                else
                                {
                                    Arc arc2 = new Arc();
                                    arc2.PenColor = PenColor;
                                    arc2.PenWidth = PenWidth;
                                    arc2.PenPattern = penPattern;
                                    arc2.CGColor = CGColor;
                                    arc2.Shape = arc;
                                    primList.Add(arc2);
                                }

                                break;
                            case 1:
                                gdiMarkItem.AddArc(arc);
                                break;
                            default:
                                if (mode == 2) hiddenMarkLine.AddArc(arc);
                                break;
                        }
                    }
                    break;

                // Tmp10 draws an open four-point bracket: back at one side, across the end point
                // to the other side, and back again, leaving the far side open.
                case ElectricWireMark.Type.Tmp10:
                    {
                        Pts subPoints = new Pts();
                        double wpos = -markWidth * 0.5;
                        Math.Point v46 = eV * wpos;

                        double negLength = -markLength;
                        markLength = negLength;
                        Math.Point v47 = tV * negLength + v46 + sPt;
                        subPoints.Add(v47);
                        Math.Point v48 = eV * wpos + sPt;
                        subPoints.Add(v48);
                        markWidth *= 0.5;
                        Math.Point v49 = eV * markWidth + sPt;
                        subPoints.Add(v49);
                        Math.Point v50 = eV * markWidth;

                        Math.Point v51 = tV * negLength + v50 + sPt;
                        subPoints.Add(v51);
                        Polyline polyline = new Polyline();
                        switch (mode)
                        {
                            case 0:
                                polyline.PenColor = PenColor;
                                polyline.PenWidth = PenWidth;
                                polyline.PenPattern = penPattern;
                                polyline.CGColor = CGColor;
                                polyline.Closed = false;
                                polyline.Points.Add(subPoints);
                                primList.Add(polyline);
                                break;
                            case 1:
                                gdiMarkItem.AddPolyline(subPoints, false);
                                break;
                            default:
                                if (mode == 2) hiddenMarkLine.AddPolyline(subPoints, false);
                                break;
                        }
                    }
                    break;

                // Arc6 draws a circle of half the size's diameter, centred on the end point.
                case ElectricWireMark.Type.Arc6:
                    {
                        CircleShape c = default(CircleShape);
                        c.Center = sPt;
                        c.Normal = p5;
                        c.Vector = tV;
                        c.Radius = diameter * 0.5;

                        // The valvavan is filled. In mode 2 it is added to the hidden-line item as a
                        // closed outline.
                        Pts divArray = c.Divide();
                        switch (mode)
                        {
                            case 0:
                                {
                                    if (divideSetting != null && !c.Normal.IsNearXY())
                                    {
                                        Polyline polyline = new Polyline();
                                        polyline.PenColor = PenColor;
                                        polyline.PenWidth = PenWidth;
                                        polyline.PenPattern = penPattern;
                                        polyline.CGColor = CGColor;
                                        polyline.Closed = true;
                                        polyline.ShowPaint = true;
                                        polyline.AlphaPaint = false;
                                        polyline.AlwaysPaint = true;
                                        polyline.Points.Add(divArray);
                                        primList.Add(polyline);
                                    }
                                    else
                                    {
                                        Circle circle = new Circle();
                                        circle.PenColor = PenColor;
                                        circle.PenWidth = PenWidth;
                                        circle.PenPattern = penPattern;
                                        circle.CGColor = CGColor;
                                        circle.Shape = c;
                                        circle.ShowPaint = true;
                                        circle.AlphaPaint = false;
                                        circle.AlwaysPaint = true;
                                        primList.Add(circle);
                                    }

                                    break;
                                }
                            case 1:
                                gdiMarkItem.AddFillPolygon(divArray);
                                break;
                            default:
                                if (mode == 2) hiddenMarkLine.AddPolyline(divArray, true);
                                break;
                        }
                    }
                    break;
            }
            GC.KeepAlive(this);

            return interpolater2;
        }


        /// <summary>
        /// Mode 0 wrapper: wire and marks as primitives into primList.
        /// </summary>
        protected void CreateWirePrimitives(Matrix transformMatrix, double transformScale, Math.Point transformOffset, DivideSetting divideSetting, PrimitiveList primList)
        {
            CreateWireDrawingObjects(0, transformMatrix, transformScale, transformOffset, divideSetting, primList);
        }

        /// <summary>
        /// Mode 1 wrapper: wire geometry goes to gdiItem and marks go to gdiMarkItem.
        /// </summary>
        protected void CreateWireDrawItems(Matrix transformMatrix, double transformScale, Math.Point transformOffset, GdiItem gdiItem, GdiItem gdiMarkItem)
        {
            CreateWireDrawingObjects(1, transformMatrix, transformScale, transformOffset, gdiItem, gdiMarkItem);
        }

        /// <summary>
        /// Mode 2 wrapper: wire goes to hiddenLine and marks go to hiddenMarkLine.
        /// </summary>
        protected void CreateWireHiddenLines(Matrix transformMatrix, double transformScale, Math.Point transformOffset, HiddenLine hiddenLine, HiddenLine hiddenMarkLine)
        {
            CreateWireDrawingObjects(2, transformMatrix, transformScale, transformOffset, hiddenLine, hiddenMarkLine);
        }

        /// <summary>
        /// Mode 3 wrapper: appends polyline points of the wire, including bends, to pointArray;
        /// marks are not drawn.
        /// </summary>
        protected void CreateWirePointArray(Matrix transformMatrix, double transformScale, Math.Point transformOffset, DivideSetting divideSetting, Pts pointArray)
        {
            CreateWireDrawingObjects(3, transformMatrix, transformScale, transformOffset, divideSetting, pointArray);
        }

        /// <summary>
        /// Shorter overload. It uses vector for the subscript direction without reversal, sets
        /// ellipse width, height and interval to 0, and passes viewport as null.
        /// </summary>
        public static PrimitiveList GetArticleMarkPrimitives(bool enableHiddenLine, double denominator, ArticleMarkInfo info, Math.Point basePoint, Math.Point vector, Math.Point normal, double markLength, double markLengthB, double markAngle, double markAngleB, double markPitchA, double markPitchB, double markPitchC, string subscriptFontName, double subscriptFontSize, double subscriptFontRatio, Alignment subscriptAlignment, Point2D subscriptMargin, double subscriptSpace, double subscriptLineSpace, bool subscriptBold, bool subscriptItalic, short penColor, short penWidth, short penPattern, uint cgColor, Viewport viewport)
        {
            return GetArticleMarkPrimitives(enableHiddenLine, denominator, info, basePoint, vector, normal, vector, false, markLength, markLengthB, markAngle, markAngleB, markPitchA, markPitchB, markPitchC, 0.0, 0.0, 0.0, subscriptFontName, subscriptFontSize, subscriptFontRatio, subscriptAlignment, subscriptMargin, subscriptSpace, subscriptLineSpace, subscriptBold, subscriptItalic, penColor, penWidth, penPattern, cgColor, null);
        }
        /// <summary>
        /// Builds an article mark at basePoint along vector in the plane of normal. When
        /// info.EmptyPlumbing is false, it draws one slanted stroke per power line and per earth
        /// line, in groups separated by pitches. Otherwise it draws an ellipse, possibly with a
        /// gap. A subscript Text is added if info.Subscript is not empty. Lengths, pitches and text
        /// sizes are multiplied by denominator.
        /// </summary>
        public static PrimitiveList GetArticleMarkPrimitives(bool enableHiddenLine, double denominator, ArticleMarkInfo info, Math.Point basePoint, Math.Point vector, Math.Point normal, Math.Point subscriptVector, bool subscriptReverse, double markLength, double markLengthB, double markAngle, double markAngleB, double markPitchA, double markPitchB, double markPitchC, double markWidth, double markHeight, double markInterval, string subscriptFontName, double subscriptFontSize, double subscriptFontRatio, Alignment subscriptAlignment, Point2D subscriptMargin, double subscriptSpace, double subscriptLineSpace, bool subscriptBold, bool subscriptItalic, short penColor, short penWidth, short penPattern, uint cgColor, Viewport viewport)
        {
            PrimitiveList primList = new PrimitiveList();
            Math.Point v = Math.Point.Cross(normal, vector);
            Math.Point v2 = v.UnitVector();

            int powerLineCount = (int)info.PowerLineCount;
            int earthLineCount = (int)info.EarthLineCount;

            double markBasicWidth = 0.0;
            double markBasicHeight = 0.0;
            bool isOpcupied = true;
            // Stroke mode: the total width is measured first so the strokes can be centred on
            // basePoint.
            if (!info.EmptyPlumbing)
            {
                markLength = denominator * markLength;
                markLengthB = denominator * markLengthB;
                markPitchA = denominator * markPitchA;
                markPitchB = denominator * markPitchB;
                markPitchC = denominator * markPitchC;

                short[] powerLines = info.PowerLines;
                int j = 0;

                // Each group of n lines adds (n-1)*markPitchA, plus markPitchB unless it is the
                // last group; empty groups add nothing. Take power {3,2}, earth {1}, with pitches
                // A=1, B=2, C=3. Power gives 2+2+1 = 5, earth adds 0, and markPitchC below brings
                // the total to 8 before the stroke's own span is added.
                int count = powerLines.Length;
                if (0 < count)
                {
                    do
                    {
                        short item = powerLines[j];
                        if (item > 0)
                        {
                            markBasicWidth = (double)(item - 1) * markPitchA + markBasicWidth;
                            if (j != count - 1) markBasicWidth += markPitchB;
                        }
                    }
                    while (++j < count);
                }

                short[] earthLines = info.EarthLines;
                int i = 0;

                int count2 = earthLines.Length;
                if (0 < count2)
                {
                    do
                    {
                        short item2 = earthLines[i];
                        if (item2 > 0)
                        {
                            markBasicWidth = (double)(item2 - 1) * markPitchA + markBasicWidth;
                            if (i != count2 - 1) markBasicWidth += markPitchB;
                        }
                    }
                    while (++i < count2);
                }

                // Each stroke of length L at angle a spans cos(a)*L along vector and sin(a)*L
                // across. For example, 10 at 60 degrees spans 5 along and about 8.66 across.
                double markLengthTrans = System.Math.Cos(Angle.ToRadian(markAngle)) * markLength;
                double markHeightTrans = System.Math.Sin(Angle.ToRadian(markAngle)) * markLength;

                double markLengthBTrans = System.Math.Cos(Angle.ToRadian(markAngleB)) * markLengthB;
                double markHeightBTrans = System.Math.Sin(Angle.ToRadian(markAngleB)) * markLengthB;

                if (powerLineCount > 0 && earthLineCount > 0) markBasicWidth += markPitchC;

                markBasicWidth = markLengthTrans + markBasicWidth;
                markBasicHeight = markHeightTrans;

                Math.Point v5 = vector * markLengthTrans * 0.5;

                Math.Point v6 = vector * markBasicWidth * 0.5;

                // v7 is the centre of the current stroke. It starts half the total width left of
                // basePoint plus half a stroke span, so the first stroke begins at the left edge.
                Math.Point v7 = basePoint - v6 + v5;

                int powerIndex = 0;
                if (0 < powerLines.Length)
                {
                    do
                    {
                        int lineIndex = 0;
                        if (0 < powerLines[powerIndex])
                        {
                            do
                            {
                                // With enableHiddenLine, plain Line primitives are made; otherwise
                                // LineOffset primitives are made. Power strokes rise from the
                                // lower side to the upper side, in the direction of Cross(normal,
                                // vector).
                                if (enableHiddenLine)
                                {
                                    Line line = new Line();
                                    line.PenColor = penColor;
                                    line.PenWidth = penWidth;
                                    line.PenPattern = penPattern;
                                    line.CGColor = cgColor;
                                    Math.Point v8 = v2 * markHeightTrans * 0.5;
                                    Math.Point v9 = vector * markLengthTrans * 0.5;
                                    Math.Point v10 = v7 - v9 - v8;
                                    line.Shape.S = v10;
                                    Math.Point v11 = v2 * markHeightTrans * 0.5;
                                    Math.Point v12 = vector * markLengthTrans * 0.5;

                                    Math.Point v13 = v7 + v12 + v11;
                                    line.Shape.E = v13;
                                    primList.Add(line);
                                }
                                else
                                {
                                    LineOffset lineOffset = new LineOffset();
                                    lineOffset.PenColor = penColor;
                                    lineOffset.PenWidth = penWidth;
                                    lineOffset.PenPattern = penPattern;
                                    lineOffset.CGColor = cgColor;
                                    Math.Point v14 = v2 * markHeightTrans * 0.5;
                                    Math.Point v15 = vector * markLengthTrans * 0.5;

                                    Math.Point v16 = v7 - v15 - v14;
                                    lineOffset.Shape.S = v16;
                                    Math.Point v17 = v2 * markHeightTrans * 0.5;
                                    Math.Point v18 = vector * markLengthTrans * 0.5;

                                    Math.Point v19 = v7 + v18 + v17;
                                    lineOffset.Shape.E = v19;
                                    primList.Add(lineOffset);
                                }

                                // The centre advances by markPitchA between lines of a group and
                                // by markPitchB between groups, matching the width sum above.
                                if (lineIndex != powerLines[powerIndex] - 1)
                                {
                                    Math.Point v20 = vector * markPitchA;
                                    v7 = v7 + v20;
                                }
                            }
                            while (++lineIndex < powerLines[powerIndex]);
                        }

                        if (powerIndex != powerLines.Length - 1)
                        {
                            Math.Point v21 = vector * markPitchB;
                            v7 = v7 + v21;
                        }
                    }
                    while (++powerIndex < powerLines.Length);
                }

                if (powerLineCount > 0 && earthLineCount > 0)
                {
                    Math.Point v22 = vector * markPitchC;
                    v7 = v7 + v22;
                }

                int earthIndex = 0;
                if (0 < earthLines.Length)
                {
                    do
                    {
                        int lineIndex = 0;
                        if (0 < earthLines[earthIndex])
                        {
                            do
                            {
                                if (enableHiddenLine)
                                {
                                    Line line = new Line();
                                    line.PenColor = penColor;
                                    line.PenWidth = penWidth;
                                    line.PenPattern = penPattern;
                                    line.CGColor = cgColor;
                                    // Earth strokes use the B length and angle and slope the
                                    // opposite way, from the upper side down.
                                    Math.Point v23 = v2 * markHeightBTrans * 0.5;
                                    Math.Point v24 = vector * markLengthBTrans * 0.5;
                                    Math.Point v25 = v7 - v24 + v23;
                                    line.Shape.S = v25;
                                    Math.Point v26 = v2 * markHeightBTrans * 0.5;
                                    Math.Point v27 = vector * markLengthBTrans * 0.5;

                                    Math.Point v28 = v7 + v27 - v26;
                                    line.Shape.E = v28;
                                    primList.Add(line);
                                }
                                else
                                {
                                    LineOffset lineOffset = new LineOffset();
                                    lineOffset.PenColor = penColor;
                                    lineOffset.PenWidth = penWidth;
                                    lineOffset.PenPattern = penPattern;
                                    lineOffset.CGColor = cgColor;
                                    Math.Point v29 = v2 * markHeightBTrans * 0.5;
                                    Math.Point v30 = vector * markLengthBTrans * 0.5;
                                    Math.Point v31 = v7 - v30 + v29;
                                    lineOffset.Shape.S = v31;
                                    Math.Point v32 = v2 * markHeightBTrans * 0.5;
                                    Math.Point v33 = vector * markLengthBTrans * 0.5;
                                    Math.Point v34 = v7 + v33 - v32;
                                    lineOffset.Shape.E = v34;
                                    primList.Add(lineOffset);
                                }

                                if (lineIndex != earthLines[earthIndex] - 1)
                                {
                                    Math.Point v35 = vector * markPitchA;
                                    v7 = v7 + v35;
                                }
                            }
                            while (++lineIndex < earthLines[earthIndex]);
                        }

                        if (earthIndex != earthLines.Length - 1)
                        {
                            Math.Point v36 = vector * markPitchB;
                            v7 = v7 + v36;
                        }
                    }
                    while (++earthIndex < earthLines.Length);
                }

                // isOpcupied is true only when there are no lines at all. The subscript then sits
                // on basePoint instead of beside the mark.
                isOpcupied = (earthLineCount + powerLineCount == 0);
            }
            else
            {
                // Ellipse mode draws only when both the scaled width and height are non-zero. The
                // radii are half of each.
                markWidth = denominator * markWidth;
                markHeight = denominator * markHeight;
                markInterval = denominator * markInterval;
                if (!Calc.IsNearZero(markWidth) && !Calc.IsNearZero(markHeight))
                {
                    markBasicWidth = markWidth;
                    markBasicHeight = markHeight;
                    isOpcupied = false;

                    // The gap is worked out in view space: vector is transformed by the viewport
                    // matrix when one is given, flattened to Z = 0 and normalized. up is
                    // perpendicular to it in XY.
                    Math.Point p2 = vector;
                    if (viewport != null)
                    {
                        Matrix transformMatrix = viewport.TransformMatrix;
                        p2 = p2 * transformMatrix;
                    }
                    p2.Z = 0.0;
                    p2.Normalize();

                    Math.Point v37 = Math.Point.ZVector;
                    Math.Point v38 = Math.Point.Cross(v37, p2);
                    Math.Point up = v38.UnitVectorXY();

                    EllipseArc ellipseArc = new EllipseArc();
                    ellipseArc.PenColor = penColor;
                    ellipseArc.PenWidth = penWidth;
                    ellipseArc.PenPattern = penPattern;
                    ellipseArc.CGColor = cgColor;
                    ellipseArc.Shape.Center = basePoint;
                    ellipseArc.Shape.Normal = v37;
                    ellipseArc.Shape.Vector = p2;
                    ellipseArc.Shape.XRadius = markWidth * 0.5;
                    ellipseArc.Shape.YRadius = markHeight * 0.5;
                    ellipseArc.Shape.StartAngle = 0.0;
                    ellipseArc.Shape.SweepAngle = 360.0;

                    // A non-zero interval cuts a gap. A chord parallel to the direction, offset
                    // interval/2 toward up, is intersected with the ellipse. The first
                    // intersection on the chord sets the start angle, and the sweep becomes 360
                    // minus twice that angle.
                    if (!Calc.IsNearZero(markInterval))
                    {
                        Math.Point v39 = p2 * markWidth;
                        Math.Point v40 = up * markInterval * 0.5;
                        Math.Point v41 = basePoint + v40 + v39;
                        Math.Point v42 = up * markInterval * 0.5;
                        Math.Point v43 = basePoint + v42;
                        Seg myLine = new Seg(v43, v41);

                        Pts intersections = ellipseArc.Shape.GetCrossPointXY(myLine.S, myLine.E);
                        if (intersections != null && intersections.Count > 0)
                        {
                            int j = 0;
                            if (0 < intersections.Count)
                            {
                                do
                                {
                                    Math.Point v44 = intersections[j];
                                    if (myLine.IsOnLineXY(v44))
                                    {
                                        Math.Point v46 = intersections[j] - basePoint;
                                        Math.Point newVector = v46.UnitVector();
                                        double angle = Math.Point.AngleXY(p2, newVector);
                                        ellipseArc.Shape.StartAngle = angle;
                                        ellipseArc.Shape.SweepAngle = 360.0 - angle * 2.0;
                                        break;
                                    }
                                }
                                while (++j < intersections.Count);
                            }
                        }
                    }

                    // The angles found in view space are kept, but the ellipse orientation is set
                    // back to the model normal and vector.
                    ellipseArc.Shape.Normal = normal;
                    ellipseArc.Shape.Vector = vector;
                    primList.Add(ellipseArc);
                }
            }

            // Subscript text. Its reading direction is vector, or -vector when subscriptReverse is
            // set, and up is perpendicular to it within the plane. Margin, spacing and font size
            // are multiplied by denominator. The font ratio is a percentage, so 80 becomes a
            // magnification of 0.8.
            if (!string.IsNullOrEmpty(info.Subscript))
            {
                Math.Point v47;
                if (subscriptReverse) v47 = -vector;
                else v47 = vector;

                Math.Point v48 = Math.Point.Cross(normal, v47);
                Math.Point up = v48.UnitVector();

                subscriptMargin = subscriptMargin * denominator;
                subscriptSpace = denominator * subscriptSpace;
                subscriptLineSpace = denominator * subscriptLineSpace;
                Setting setting = default(Setting);
                setting.FamilyName = subscriptFontName;
                setting.Size = denominator * subscriptFontSize;
                setting.Magnification = subscriptFontRatio * 0.01;
                setting.LeftRightMargin = subscriptMargin.X;
                setting.TopBottomMargin = subscriptMargin.Y;
                // The left-right margin is cleared for certain corners, depending on which line
                // groups exist. With both power and earth it is cleared for LeftBottom and
                // RightBottom; with power only, for LeftBottom and RightTop; with no power lines,
                // for RightBottom and LeftTop.
                if (powerLineCount > 0)
                {
                    if (earthLineCount > 0)
                    {
                        switch (subscriptAlignment)
                        {
                            case Alignment.LeftBottom:
                            case Alignment.RightBottom:
                                setting.LeftRightMargin = 0.0;
                                break;
                        }
                    }
                    else
                    {
                        switch (subscriptAlignment)
                        {
                            case Alignment.LeftBottom:
                            case Alignment.RightTop:
                                setting.LeftRightMargin = 0.0;
                                break;
                        }
                    }
                }
                else
                {
                    switch (subscriptAlignment)
                    {
                        case Alignment.RightBottom:
                        case Alignment.LeftTop:
                            setting.LeftRightMargin = 0.0;
                            break;
                    }
                }

                setting.Space = subscriptSpace;
                setting.LineSpace = subscriptLineSpace;
                setting.Bold = subscriptBold;
                setting.Italic = subscriptItalic;
                setting.String = info.Subscript;
                // The text anchor is the opposite of the requested alignment. For example, LeftTop
                // anchors at the text's RightBottom, so the text lies on the requested side of its
                // point.
                switch (subscriptAlignment)
                {
                    case Alignment.LeftTop:
                        setting.Position = Alignment.RightBottom;
                        break;
                    case Alignment.Top:
                        setting.Position = Alignment.Bottom;
                        break;
                    case Alignment.RightTop:
                        setting.Position = Alignment.LeftBottom;
                        break;
                    case Alignment.Left:
                        setting.Position = Alignment.Right;
                        break;
                    case Alignment.Center:
                        setting.Position = Alignment.Center;
                        break;
                    case Alignment.Right:
                        setting.Position = Alignment.Left;
                        break;
                    case Alignment.LeftBottom:
                        setting.Position = Alignment.RightTop;
                        break;
                    case Alignment.Bottom:
                        setting.Position = Alignment.Top;
                        break;
                    case Alignment.RightBottom:
                        setting.Position = Alignment.LeftTop;
                        break;
                }

                Text primitive = new Text();
                primitive.PenColor = penColor;
                primitive.PenWidth = penWidth;
                primitive.PenPattern = penPattern;
                primitive.CGColor = cgColor;
                primitive.TypeOfText = Text.DrawingType.Plane;
                primitive.Vector = subscriptVector;
                primitive.Normal = normal;
                primitive.Setting = setting;
                // When a mark is present, the text point is offset from basePoint by half the mark
                // width for left and right alignments, or by half the mark height for top and
                // bottom. Center stays on basePoint.
                if (isOpcupied)
                {
                    primitive.Point = basePoint;
                }
                else
                {
                    switch (subscriptAlignment)
                    {
                        case Alignment.LeftTop:
                        case Alignment.Left:
                        case Alignment.LeftBottom:
                            {
                                Math.Point v49 = v47 * markBasicWidth * 0.5;
                                Math.Point v50 = basePoint - v49;
                                primitive.Point = v50;
                                break;
                            }
                        case Alignment.Top:
                            {
                                Math.Point v51 = up * markBasicHeight * 0.5;
                                Math.Point v52 = basePoint - v51;
                                primitive.Point = v52;
                                break;
                            }
                        case Alignment.Center:
                            primitive.Point = basePoint;
                            break;
                        case Alignment.Bottom:
                            {
                                Math.Point v53 = up * markBasicHeight * 0.5;
                                Math.Point v54 = basePoint + v53;
                                primitive.Point = v54;
                                break;
                            }
                        case Alignment.RightTop:
                        case Alignment.Right:
                        case Alignment.RightBottom:
                            {
                                Math.Point v55 = v47 * markBasicWidth * 0.5;
                                Math.Point v56 = basePoint + v55;
                                primitive.Point = v56;
                                break;
                            }
                    }
                }

                primList.Add(primitive);
            }

            return primList;
        }

        /// <summary>
        /// Reads every mark dimension and subscript setting from wiringMarkSetting through its
        /// denominator-aware getters, then calls the full overload with subscript direction equal
        /// to vector.
        /// </summary>
        public static PrimitiveList GetArticleMarkPrimitives(bool enableHiddenLine, double denominator, ArticleMarkInfo info, Math.Point basePoint, Math.Point vector, Math.Point normal, WiringMarkSetting wiringMarkSetting, Alignment subscriptAlignment, short penColor, short penWidth, short penPattern, uint cgColor, Viewport viewport)
        {
            double markAngle = wiringMarkSetting.GetArticleMarkAngle();
            float markLength = wiringMarkSetting.GetArticleMarkLength(denominator);
            double markAngleB = wiringMarkSetting.GetArticleMarkAngleB();
            float markLengthB = wiringMarkSetting.GetArticleMarkLengthB(denominator);
            float markPitchA = wiringMarkSetting.GetArticleMarkPitch1(denominator);
            float markPitchB = wiringMarkSetting.GetArticleMarkPitch2(denominator);
            float markPitchC = wiringMarkSetting.GetArticleMarkPitch3(denominator);
            float markWidth = wiringMarkSetting.GetArticleMarkEpWidth(denominator);
            float markHeight = wiringMarkSetting.GetArticleMarkEpHeight(denominator);
            float markInterval = wiringMarkSetting.GetArticleMarkEpInterval(denominator);
            string subscriptFontName = wiringMarkSetting.GetArticleMarkSubscriptFontName();
            double subscriptFontSize = wiringMarkSetting.GetArticleMarkSubscriptFontSize(denominator);
            // The magnification is multiplied by 100 here because the full overload multiplies the
            // ratio by 0.01.
            double subscriptFontRatio = wiringMarkSetting.GetArticleMarkSubscriptFontMagnification() * 100.0;
            Point2D subscriptMargin = default(Point2D);
            // Both subscript margins are half of the ArticleMarkSubscript ratio from GetMarkRatio.
            double margin = wiringMarkSetting.GetMarkRatio("ArticleMarkSubscript", denominator);
            double subscriptValue = margin * 0.5;
            subscriptMargin.X = subscriptValue;
            subscriptMargin.Y = subscriptValue;
            double subscriptSpace = wiringMarkSetting.GetArticleMarkSubscriptSpace(denominator);
            double subscriptLineSpace = wiringMarkSetting.GetArticleMarkSubscriptLineSpace(denominator);
            bool subscriptBold = wiringMarkSetting.IsArticleMarkSubscriptBold();
            bool subscriptItalic = wiringMarkSetting.IsArticleMarkSubscriptItalic();
            return GetArticleMarkPrimitives(enableHiddenLine, denominator, info, basePoint, vector, normal, vector, false, markLength, markLengthB, markAngle, markAngleB, markPitchA, markPitchB, markPitchC, markWidth, markHeight, markInterval, subscriptFontName, subscriptFontSize, subscriptFontRatio, subscriptAlignment, subscriptMargin, subscriptSpace, subscriptLineSpace, subscriptBold, subscriptItalic, penColor, penWidth, penPattern, cgColor, viewport);
        }


        /// <summary>
        /// Returns the wire as a polyline in model coordinates, with bends and curve divided, by
        /// running mode 3 with an identity transform and no DivideSetting.
        /// </summary>
        public Pts GetSubDivisionPointArray()
        {
            Pts subDivPts = new Pts();
            CreateWireDrawingObjects(3, Matrix.Identity, 1.0, Math.Point.Empty, null, subDivPts);
            GC.KeepAlive(this);
            return subDivPts;
        }

        /// <summary>
        /// Builds only the start or end mark as primitives in model space. The mark size is first
        /// scaled by 1/transformScale, so a size given for the screen matches the model scale.
        /// </summary>
        public PrimitiveList GetMarkPrimitiveList(bool isEnd, double transformScale)
        {
            PrimitiveList pl = new PrimitiveList();
            if (isEnd)
            {
                ElectricWireMark.Size s = this.MarkSizeE;
                s.Scale((float)(1.0 / (float)transformScale));
                this.CreateWireDrawingObjectsAddMark(0, Matrix.Identity, 1.0, Math.Point.Empty, this.MarkTypeE, s, this.MarkVectorE, true, 1, null, pl);
            }
            else
            {
                ElectricWireMark.Size s = this.MarkSizeS;
                s.Scale((float)(1.0 / (float)transformScale));
                this.CreateWireDrawingObjectsAddMark(0, Matrix.Identity, 1.0, Math.Point.Empty, this.MarkTypeS, s, this.MarkVectorS, false, 1, null, pl);
            }
            return pl;
        }

        public override bool Is2D
        {
            get { return true; }
        }

        /// <summary>
        /// Creates an empty wire and fills it through Copy.
        /// </summary>
        public override Primitive Clone()
        {
            ElectricWire clone = new ElectricWire();
            clone.Copy(this);
            return clone;
        }

        /// <summary>
        /// Copies base state, then every wire field, when the source is an ElectricWire. Points are
        /// cleared and appended from the source, so no point list is shared.
        /// </summary>
        public override void Copy(Primitive sourcePrimitive)
        {
            base.Copy(sourcePrimitive);

            ElectricWire ew = sourcePrimitive as ElectricWire;
            if (ew != null)
            {
                PenColor = ew.PenColor;
                PenWidth = ew.PenWidth;
                PenPattern = ew.PenPattern;
                CGColor = ew.CGColor;
                IsCurve = ew.IsCurve;
                BendRadius = ew.BendRadius;
                Normal = ew.Normal;
                MarkTypeS = ew.MarkTypeS;
                MarkSizeS = ew.MarkSizeS;
                MarkVectorS = ew.MarkVectorS;
                MarkTypeE = ew.MarkTypeE;
                MarkSizeE = ew.MarkSizeE;
                MarkVectorE = ew.MarkVectorE;
                pointArray.Clear();
                pointArray.Add(ew.pointArray);
            }
            GC.KeepAlive(this);
        }

        /// <summary>
        /// Reads each field from keys made of key plus the field name. The points are read from key
        /// + "Point.Count" and then key + "Point." plus the index, and appended.
        /// </summary>
        public override void Read(DictionaryReader reader, string key)
        {
            int i;

            base.Read(reader, key);

            reader.ReadInt16(key + "PenColor", ref PenColor);
            reader.ReadInt16(key + "PenWidth", ref PenWidth);
            reader.ReadInt16(key + "PenPattern", ref PenPattern);

            // When no CGColor key is stored, the colour comes from the palette entry at PenColor
            // if that index is valid, and 0 otherwise.
            if (!reader.ReadUInt32(key + "CGColor", ref CGColor))
            {
                int i2 = PenColor;
                if (Application.Colors.IsEnableIndex(i2))
                {
                    i2 = PenColor;
                    CGColor = (uint)Application.Colors[i2].Color.ToArgb();
                }
                else
                {
                    CGColor = 0u;
                }
            }

            reader.ReadBoolean(key + "IsCurve", ref IsCurve);
            reader.ReadVector(key + "Normal", ref Normal);
            reader.ReadDouble(key + "BendRadius", ref BendRadius);
            reader.ReadEnum(key + "MarkTypeS", ref MarkTypeS);
            reader.ReadSingle(key + "MarkSizeLengthS", ref MarkSizeS.Length);
            reader.ReadSingle(key + "MarkSizeWidthS", ref MarkSizeS.Width);
            reader.ReadSingle(key + "MarkSizeDiameterS", ref MarkSizeS.Diameter);
            reader.ReadVector(key + "MarkVectorS", ref MarkVectorS);
            reader.ReadEnum(key + "MarkTypeE", ref MarkTypeE);
            reader.ReadSingle(key + "MarkSizeLengthE", ref MarkSizeE.Length);
            reader.ReadSingle(key + "MarkSizeWidthE", ref MarkSizeE.Width);
            reader.ReadSingle(key + "MarkSizeDiameterE", ref MarkSizeE.Diameter);
            reader.ReadVector(key + "MarkVectorE", ref MarkVectorE);

            int pcnt = 0;
            reader.ReadInt32(key + "Point.Count", ref pcnt);
            i = 0;
            if (0 < pcnt)
            {
                do
                {
                    Math.Point pt = new Math.Point();

                    reader.ReadPoint(key + "Point" + "." + i.ToString(), ref pt);
                    pointArray.Add(pt);
                } while (++i < pcnt);
            }
            GC.KeepAlive(this);
        }

        /// <summary>
        /// Draws the wire through mode 1 into two GDI items, wire and marks, with no offset, and
        /// only when the part is shown. The mark item always uses pen pattern 1, so marks stay
        /// solid whatever the wire pattern.
        /// </summary>
        public override void AddDrawItemsToDrawEntity(DrawEntity drawEntity, IDrawingSurface drawingSurface)
        {
            if (!NoneShowPart)
            {
                // GDI items are made if hidden-line removal has not finished, or the part is
                // exempt from it, or the part is in hide-show state. In that last case the items
                // are flagged Hide.
                if ((!drawEntity.FinishedHiddenLine || HL_NoneHiddenLine) || HideShowPart)
                {
                    GdiItem gdiItem = new GdiItem();
                    gdiItem.Hide = HideShowPart;
                    gdiItem.EraseBackground = EraseBackground;
                    gdiItem.PenColor = PenColor;
                    gdiItem.PenWidth = PenWidth;
                    gdiItem.PenPattern = PenPattern;
                    GdiItem gdiMarkItem = new GdiItem();
                    gdiMarkItem.Hide = HideShowPart;
                    gdiMarkItem.PenColor = PenColor;
                    gdiMarkItem.PenWidth = PenWidth;
                    gdiMarkItem.PenPattern = 1;

                    Matrix transformMatrix = new Matrix();
                    double transformScale;
                    // Without a drawing surface, the identity matrix and scale 1 are used.
                    if (drawingSurface != null)
                    {
                        transformMatrix = drawingSurface.TransformMatrix;
                        transformScale = drawingSurface.TransformScale;
                    }
                    else
                    {
                        transformMatrix = Matrix.Identity;
                        transformScale = 1.0;
                    }

                    Math.Point zero = Math.Point.Empty;
                    CreateWireDrawingObjects(1, transformMatrix, transformScale, zero, gdiItem, gdiMarkItem);

                    drawEntity.AddGdiItem(gdiItem);
                    drawEntity.AddGdiItem(gdiMarkItem);
                }
            }

            GC.KeepAlive(this);
        }

        /// <summary>
        /// Builds the hidden-line entry: wire and mark outlines via mode 2 when the part is visible
        /// and hidden-line processing is still pending, plus gap meshes. The entry is always added,
        /// even when empty.
        /// </summary>
        public override void AddHiddenItemsToHiddenEntity(HiddenEntity hiddenEntity, IDrawingSurface drawingSurface)
        {
            HiddenEntityItem hiddenEntityItem = new HiddenEntityItem();
            hiddenEntityItem.HiddenLineInEntity = !this.HL_NotHiddenInEntity;
            hiddenEntityItem.CrossLinePenColor = PenColor;
            hiddenEntityItem.CrossLinePenWidth = PenWidth;
            hiddenEntityItem.CrossLinePenPattern = PenPattern;

            if ((!NoneShowPart && !HideShowPart && !HL_NoneHiddenLine) && !hiddenEntity.FinishedHiddenLine)
            {
                HiddenLine hiddenLine;
                hiddenLine = new HiddenLine();
                hiddenLine.PenColor = PenColor;
                hiddenLine.PenWidth = this.PenWidth;
                hiddenLine.PenPattern = this.PenPattern;
                HiddenLine hiddenMarkLine = new HiddenLine();
                hiddenMarkLine.PenColor = PenColor;
                hiddenMarkLine.PenWidth = PenWidth;
                hiddenMarkLine.PenPattern = 1;

                Matrix transformMatrix;
                transformMatrix = new Matrix();
                double transformScale;

                if (drawingSurface != null)
                {
                    transformMatrix = drawingSurface.TransformMatrix;
                    transformScale = drawingSurface.TransformScale;
                }
                else
                {
                    transformMatrix = Matrix.Identity;
                    transformScale = 1.0;
                }

                Math.Point zero = Math.Point.Empty;
                CreateWireDrawingObjects(2, transformMatrix, transformScale, zero, hiddenLine, hiddenMarkLine);
                hiddenEntityItem.HiddenLines.Add(hiddenLine);
                hiddenEntityItem.HiddenLines.Add(hiddenMarkLine);
            }

            // With a positive gap and gap meshes enabled, each segment, or each piece of the curve
            // after BezierToPolyline, becomes a four-corner strip from Line.GetGapRange. Segments
            // for which it returns false are skipped.
            if (!HL_NoneHideMesh && !HL_NoneGapHideMesh && hiddenEntity.Gap > 0f)
            {
                PointF[] array = new PointF[4];

                Math.Mesh mesh = new Math.Mesh();
                if (!this.IsCurve)
                {
                    int i = 0;

                    if (0 < pointArray.Count)
                    {
                        do
                        {
                            if (i + 1 >= pointArray.Count)
                                break;

                            if (Line.GetGapRange((PointF)pointArray[i], (PointF)pointArray[i + 1], hiddenEntity.Gap, array))
                            {
                                mesh.AddVertexAndFace(array);
                            }
                        } while (++i < pointArray.Count);
                    }
                }
                else
                {
                    Pts pts = pointArray.BezierToPolyline(false);
                    {
                        int i = 1;
                        if (1 < pts.Count)
                        {
                            do
                            {
                                if (Line.GetGapRange((PointF)pts[i - 1], (PointF)pts[i], hiddenEntity.Gap, array))
                                {
                                    mesh.AddVertexAndFace(array);
                                }
                            } while (++i < pts.Count);
                        }
                    }
                }
                hiddenEntityItem.GapHideMeshes.Add(mesh);
            }

            hiddenEntity.Add(hiddenEntityItem);
            GC.KeepAlive(this);
        }

        /// <summary>
        /// Builds shading items from a clone of the wire, so this instance's mark sizes stay as
        /// they are. The mode 0 primitives are then sorted into line geometry and filled faces.
        /// </summary>
        public override void AddShadingItemsToShadingEntity(ShadingEntity shadingEntity, ShadingCreateSettings createSettings)
        {
            ShadingFaceItem shadingFaceItem = new ShadingFaceItem();
            shadingFaceItem.Color = CGColor;
            shadingFaceItem.AlphaType = ShadingAlphaType;
            ShadingLineItem shadingLineItem = new ShadingLineItem();
            shadingLineItem.Color = CGColor;
            shadingLineItem.AlphaType = ShadingAlphaType;

            ElectricWire ew = (ElectricWire)Clone();


            // Mark sizes are screen-sized, so they are divided by the shading scale before being
            // built in model space. The bend radius is already in model units.
            float scale = (float)(1.0 / createSettings.Scale);
            ew.MarkSizeS.Scale(scale);
            ew.MarkSizeE.Scale(scale);

            PrimitiveList pl = new PrimitiveList();
            ew.CreateWireDrawingObjects(0, Matrix.Identity, 1.0, Math.Point.Empty, null, pl);
            bool closeFlag;
            short vertex1, vertex2;
            // Lines, arcs and ellipse arcs go to the line item, and Bezier primitives are added as
            // 24 divisions. The type is compared exactly, so subclasses fall through to the later
            // branches.
            foreach (Primitive primitive in pl)
            {
                if (primitive.GetType() == typeof(Line))
                {
                    shadingLineItem.AddPrimitive(((Line)primitive).Shape);
                }
                else if (primitive.GetType() == typeof(Arc))
                {
                    shadingLineItem.AddPrimitive(((Arc)primitive).Shape);
                }
                else if (primitive.GetType() == typeof(EllipseArc))
                {
                    shadingLineItem.AddPrimitive(((EllipseArc)primitive).Shape);
                }
                else if (primitive.GetType() == typeof(Bezier))
                {
                    Bez shape = new Bez();
                    ((Bezier)primitive).GetBezier(0, ref shape);
                    shadingLineItem.AddPrimitive(shape.Divide(24), false);
                }
                else
                {
                    if (primitive.GetType() == typeof(Polyline))
                    {
                        Polyline polyline = (Polyline)primitive;
                        // A painted three-point polyline, the filled triangle mark, becomes one
                        // face. Its indices are the current vertex count and the next two, taken
                        // before its vertices are appended.
                        if (polyline.ShowPaint && polyline.Points.Count == 3)
                        {
                            vertex2 = (short)((int)shadingFaceItem.VertexCount + 2);
                            vertex1 = (short)((int)shadingFaceItem.VertexCount + 1);
                            shadingFaceItem.AddTriangle((short)shadingFaceItem.VertexCount, vertex1, vertex2);
                            shadingFaceItem.AddVertex(polyline.Points);
                            continue;
                        }
                        closeFlag = polyline.Closed;
                        shadingLineItem.AddPrimitive(polyline.Points, closeFlag);
                        continue;
                    }
                    // Painted circles become faces; unpainted circles are added as lines.
                    if (primitive.GetType() == typeof(Circle))
                    {
                        Circle circle = (Circle)primitive;
                        if (circle.ShowPaint)
                        {
                            shadingFaceItem.AddPrimitive(circle.Shape);
                        }
                        else
                        {
                            shadingLineItem.AddPrimitive(circle.Shape);
                        }
                    }
                }
            }

            shadingEntity.Add(shadingLineItem);
            shadingEntity.Add(shadingFaceItem);
            GC.KeepAlive(this);
        }

        /// <summary>
        /// When the part is shown and not limited to paint only, it builds primitives with the
        /// surface's transform, scale, offset and the default divide setting. Each one is then
        /// exploded in turn, carrying over this wire's HL_NoneHiddenLine flag.
        /// </summary>
        public override PrimitiveList Explode2D(Explode2DSettings explode2DSettings, IDrawingSurface drawingSurface, EnvelopeData envelopeData)
        {
            PrimitiveList result = new PrimitiveList();
            Math.Point normalPoint = Normal;

            if (drawingSurface != null)
            {
                Matrix matrix = drawingSurface.TransformMatrix;
                normalPoint = normalPoint * matrix;
            }

            if (!NoneShowPart && !HideShowPart && !explode2DSettings.PaintOnly)
            {
                if ((!explode2DSettings.FinishedHiddenLine || HL_NoneHiddenLine))
                {
                    ElectricWire clone = (ElectricWire)Clone();
                    Matrix matrix2 = drawingSurface.TransformMatrix;
                    clone.Rotate(matrix2);
                    clone.Scale(drawingSurface.TransformScale);
                    Math.Point point3 = drawingSurface.TransformOffset;
                    clone.Move(point3);

                    PrimitiveList tempPrimList = new PrimitiveList();
                    Math.Point transformOffset = drawingSurface.TransformOffset;
                    Matrix transformMatrix = drawingSurface.TransformMatrix;
                    DivideSetting calcDefaultDivideSetting = Calc.DefaultDivideSetting;
                    double transformScale = drawingSurface.TransformScale;
                    CreateWireDrawingObjects(0, transformMatrix, transformScale, transformOffset, calcDefaultDivideSetting, tempPrimList);

                    foreach (Primitive prim in tempPrimList)
                    {
                        prim.HL_NoneHiddenLine = this.HL_NoneHiddenLine;
                        result.AddRange(prim.Explode2D(explode2DSettings, null));
                    }
                }
            }

            GC.KeepAlive(this);

            return result;
        }

        /// <summary>
        /// Builds model-space primitives from a clone with marks scaled by 1/Scale. It returns
        /// null, not an empty list, when the part is not shown.
        /// </summary>
        public override PrimitiveList Explode3D(Explode3DSettings explode3DSettings)
        {
            if (!NoneShowPart && !HideShowPart)
            {
                ElectricWire ew = (ElectricWire)Clone();
                float scale = (float)(1.0 / explode3DSettings.Scale);
                ew.MarkSizeS.Scale(scale);
                ew.MarkSizeE.Scale(scale);
                PrimitiveList pl = new PrimitiveList();
                ew.CreateWireDrawingObjects(0, Matrix.Identity, 1.0, Math.Point.Empty, null, pl);
                GC.KeepAlive(this);
                return pl;
            }
            return null;
        }

        /// <summary>
        /// Registers both end points, then the curve or each segment, as snap targets. The end
        /// points are read through the clamping indexer.
        /// </summary>
        public override void AddSearchPoints(SearchPoints searchPoints, IDrawingSurface drawingSurface)
        {
            Math.Point p;
            p = this[0];
            searchPoints.AddPrimitivePoint(p, drawingSurface);

            GC.KeepAlive(this);
            int c = pointArray.Count;

            p = this[c - 1];
            searchPoints.AddPrimitivePoint(p, drawingSurface);

            if (IsCurve)
            {
                Bez myBezier = Bezier;
                searchPoints.AddPrimitiveLine(myBezier, drawingSurface);
            }
            else
            {
                int i = 0;
                int lastLine = pointArray.Count - 1;
                GC.KeepAlive(this);
                if (0 < lastLine)
                {
                    do
                    {
                        Seg l = get_Line(i);
                        searchPoints.AddPrimitiveLine(l, drawingSurface);
                    }
                    while (++i < pointArray.Count - 1);
                }
            }
            GC.KeepAlive(this);
        }

        /// <summary>
        /// Shifts every point by vector. Normal and BendRadius are direction and size, so they do
        /// not change.
        /// </summary>
        public override void Move(Math.Point vector)
        {
            int i;
            Math.Point v;

            i = 0;
            if (0 < this.pointArray.Count)
            {
                do
                {
                    v = pointArray[i] + vector;
                    pointArray[i] = v;
                }
                while (++i < pointArray.Count);
            }
            GC.KeepAlive(this);
        }

        /// <summary>
        /// Applies the matrix to every point and to Normal, which keeps the plane consistent for
        /// later projections.
        /// </summary>
        public override void Rotate(Matrix mat)
        {
            int i;
            Math.Point v;

            i = 0;
            if (0 < this.pointArray.Count)
            {
                do
                {
                    v = pointArray[i] * mat;
                    pointArray[i] = v;
                }
                while (++i < pointArray.Count);
            }

            Normal = Normal * mat;
            GC.KeepAlive(this);
        }

        /// <summary>
        /// Scales points uniformly and scales BendRadius to match; mark sizes keep their values.
        /// </summary>
        public override void Scale(double scale)
        {
            int i;
            Math.Point v;

            i = 0;
            if (0 < this.pointArray.Count)
            {
                do
                {
                    v = pointArray[i];
                    v.Scale(scale, scale, scale);
                    pointArray[i] = v;
                }
                while (++i < pointArray.Count);
            }
            BendRadius = BendRadius * scale;
        }

        /// <summary>
        /// Returns a flat box in the wire plane. Depth is 0, and the box is aligned to the
        /// direction Cross(Y, Normal), or Cross(X, Normal) when Normal is parallel to Y.
        /// </summary>
        public override Box GetBoundingBox()
        {
            Box mybox = default(Box);
            mybox.Normal = Normal;

            Math.Point myYvector = Math.Point.YVector;
            if (!Normal.IsParallel(myYvector))
            {
                Math.Point v = Math.Point.Cross(Math.Point.YVector, Normal);
                Math.Point v2 = v.UnitVector();
                mybox.Vector = v2;
            }
            else
            {
                Math.Point v = Math.Point.Cross(Math.Point.XVector, Normal);
                Math.Point v2 = v.UnitVector();
                mybox.Vector = v2;
            }

            mybox.Depth = 0.0;

            Math.Point pt2 = pointArray.CenterPoint;
            mybox.Center = pt2;


            double maxx, minx, maxy, miny;
            Math.Point mypt, mypt2;
            double al;

            // The extents start at 0, measured from the point-list centre, so the centre always
            // lies inside the range.
            maxx = 0;
            minx = 0;
            maxy = 0;
            miny = 0;

            // Each point is projected onto the box's two in-plane axes with Point.Valvavan,
            // updating the lowest and highest value on each axis.
            foreach (Math.Point pt in pointArray)
            {
                mypt = pt - mybox.Center;
                al = Math.Point.Valvavan(mybox.Vector, mypt);
                if (al < minx)
                {
                    minx = al;
                }
                else if (al > maxx)
                {
                    maxx = al;
                }
                mypt2 = pt - mybox.Center;
                al = Math.Point.Valvavan(mybox.YVector, mypt2);
                if (al < miny)
                {
                    miny = al;
                }
                else if (al > maxy)
                {
                    maxy = al;
                }
            }
            // Size is the distance between the extremes, and the centre moves to their midpoint.
            // For example, a range from -2 to 6 gives width 8 and a shift of +2 along that axis.
            mybox.Width = System.Math.Abs(maxx) + System.Math.Abs(minx);
            mybox.Height = System.Math.Abs(maxy) + System.Math.Abs(miny);

            Math.Point v3 = mybox.YVector * (maxy + miny) * 0.5;
            Math.Point pt12 = mybox.Vector * (maxx + minx) * 0.5;
            Math.Point v4 = mybox.Center + pt12 + v3;
            mybox.Center = v4;

            GC.KeepAlive(this);
            return mybox;
        }

        /// <summary>
        /// The wire offers no parameters, so these parameter overrides are left empty.
        /// </summary>
        public override void GetParameter(string targetName, SettingsProvider parameter)
        {
        }

        public override void SetParameter(string targetName, SettingsProvider parameter)
        {
        }

        public override void GetParametricPointParameter(string targetName, SettingsProvider parameter)
        {
        }

        public override void GetParametricAxisParameter(Math.Point[] vectorBaseAxis, Primitive.ParameterAxis axis, string targetName, SettingsProvider parameter)
        {
        }

        public override short GetPenColor()
        {
            return PenColor;
        }

        public override short GetPenWidth()
        {
            return PenWidth;
        }

        public override short GetPenPattern()
        {
            return PenPattern;
        }

        /// <summary>
        /// Wires have no hatch: the hatch getters return zero and the hatch setters ignore their
        /// values.
        /// </summary>
        public override short GetHatchStyle()
        {
            return 0;
        }

        public override float GetHatchPitch()
        {
            return 0f;
        }

        public override short GetHatchWidth()
        {
            return 0;
        }

        public override uint GetCGColor()
        {
            return CGColor;
        }

        public override void SetPenColor(short penColor)
        {
            PenColor = penColor;
        }

        public override void SetPenWidth(short penWidth)
        {
            PenWidth = penWidth;
        }

        public override void SetPenPattern(short penPattern)
        {
            PenPattern = penPattern;
        }

        public override void SetHatchStyle(short hatchStyle)
        {
        }

        public override void SetHatchPitch(float hatchPitch)
        {
        }

        public override void SetHatchWidth(short hatchWidth)
        {
        }

        public override void SetCGColor(uint cgColor)
        {
            CGColor = cgColor;
        }

        /// <summary>
        /// The base point is the centre point of the vertex list, the same starting centre
        /// GetBoundingBox uses.
        /// </summary>
        public override Math.Point GetBasePoint()
        {
            Math.Point point = pointArray.CenterPoint;
            GC.KeepAlive(this);
            return point;
        }
    }
}
