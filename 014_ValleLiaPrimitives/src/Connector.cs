/*
 * Holds a connector as an ordered list of 3D points, together with pen settings, a route type, a
 * bend radius and a mark type and size for each end, and turns it into drawable geometry. Each
 * point added after the first goes through Plane.Project with the first point and Normal, and
 * replacing or inserting a first point can re-project the rest. CreateConnectorDrawingObjects is
 * the shared generator. It maps the points to view space and lets
 * CreateConnectorDrawingObjectsAddMark draw both end marks and return how far to trim the path. It
 * then emits either one cubic Bezier from the first four points or straight segments whose corners
 * are rounded by GetLineAndBend. Its mode number sends the output to a PrimitiveList, a GdiItem, a
 * HiddenLine or a flat PointArray, and the drawing, hidden-line, shading, explode and sub-division
 * members reach it through that number. GetArticleMarkPrimitives is a separate static builder for
 * a row of slanted ticks or an ellipse, with an optional subscript text.
 */
using ValleLia.Drawing;
using ValleLia.Math;
using ValleLia.Shading;
using ValleLia.Tools;
using System;
using System.Runtime.InteropServices;

namespace ValleLia.Primitives
{
    /// <summary>
    /// Serializable connector primitive. Its shape lives in pointArray, and its public fields are
    /// read directly by the drawing code. Copy copies those fields one by one and Read loads each
    /// one by key, so a new field must be handled in both places to survive cloning and reading.
    /// </summary>
    [Serializable]
    public class Connector : Primitive
    {
        // Fields ////////////////////////////////////////////////
        private PointArray pointArray;
        /// <summary>
        /// Pen settings copied onto each path primitive built in mode 0 and onto the path GdiItem
        /// and HiddenLine. Mark primitives take PenColor, PenWidth and CGColor from here, but take
        /// their pattern from the penPattern argument of the mark method.
        /// </summary>
        public short PenColor;
        public short PenWidth;
        public short PenPattern;
        /// <summary>
        /// Colour value copied to mode 0 primitives and used as the colour of the shading items.
        /// When the stored key is missing, Read derives it from the PenColor index in
        /// Application.Colors, or sets it to 0 when that index is not enabled.
        /// </summary>
        public uint CGColor;
        /// <summary>
        /// Mark type and size for the start (S) and the end (E) of the connector. The size's
        /// Length, Width and Diameter are multiplied by the view scale, and also by StandardScale
        /// when that is non-zero, before any mark is built.
        /// </summary>
        public ConnectorMark.Type MarkTypeS;
        public ConnectorMark.Size MarkSizeS;
        public ConnectorMark.Type MarkTypeE;
        public ConnectorMark.Size MarkSizeE;
        /// <summary>
        /// Reference direction of the connector's plane. It is passed to Plane.Project with the
        /// first point whenever points are set. It is also crossed with each end direction to get a
        /// mark's side axis and used as the box normal in GetBoundingBox. Rotate and Reverse
        /// transform it together with the points, while Move and Scale leave it unchanged.
        /// </summary>
        public Math.Point Normal;
        /// <summary>
        /// Chooses how the points are drawn. Bezier makes the generator and the mark code read the
        /// first four points as one cubic curve. Any other value is drawn as straight segments with
        /// rounded corners.
        /// </summary>
        public Connector.RouteType TypeOfRoute;
        /// <summary>
        /// In the shown drawing code, Curve and Line take the same straight-segment path as
        /// Polyline. Only Polyline and Bezier produce gap faces in AddHiddenItemsToHiddenEntity.
        /// </summary>
        public enum RouteType { Polyline = 0, Bezier = 1,
 Curve = 2,
 Line = 3,
 }
        /// <summary>
        /// Corner rounding radius in model units; Scale multiplies it. The generator multiplies it
        /// by transformScale and, when non-zero, by StandardScale. A radius near zero turns off
        /// rounding in GetLineAndBend.
        /// </summary>
        public double BendRadius;
        /// <summary>
        /// Zero means mark sizes follow the view scale alone. Any other value also multiplies mark
        /// sizes and the bend radius, and stops shading and Explode3D from dividing mark sizes by
        /// the output scale.
        /// </summary>
        public double StandardScale;                // 基準尺
        
        // Properties ////////////////////////////////////////////
        public PointArray Points
        {
            // Returns the field itself, not a copy made here. Changes made through it skip the
            // Plane.Project step that Add, Insert and the indexer apply; GetPoints returns
            // pointArray.Clone() instead.
            get
            {
                return this.pointArray;
            }
        }

        // Indexers //////////////////////////////////////////////
        [System.Runtime.CompilerServices.SpecialName]
        public ValleLia.Math.Line get_Line(int index)
        {
            // Segment index runs from 0 to LineCount - 1. Point index + 1 is read straight from
            // pointArray, without the clamping that the Point indexer applies.
            Math.Point e = this.pointArray[index + 1];
            Math.Point s = this.pointArray[index];
            ValleLia.Math.Line line = new ValleLia.Math.Line(s, e);

            // GC.KeepAlive keeps this instance reachable until after the array reads; many members
            // of the class end with the same call.
            GC.KeepAlive(this);
            return line;
        }
        public ValleLia.Math.Bezier Bezier
        {
            get
            {
                // Built through the Point indexer, which clamps reads past the end. With three
                // points, this[3] returns point 2, so E equals C2. Points beyond index 3 are
                // ignored.
                ValleLia.Math.Bezier bezier = new ValleLia.Math.Bezier();
                Math.Point xP1, xP2, xP3, xP4;

                xP1 = this[0];
                bezier.S = xP1;

                xP2 = this[1];
                bezier.C1 = xP2;

                xP3 = this[2];
                bezier.C2 = xP3;

                xP4 = this[3];
                bezier.E = xP4;
                return bezier;
            }
        }
        public int Count
        {
            get
            {
                // Number of stored points, including a first point that was never projected.
                var count = this.pointArray.Count;
                GC.KeepAlive(this);
                return count;
            }
        }
        public int LineCount
        {
            get
            {
                // One less than the point count: four points give three segments. An empty array
                // gives -1, so a for loop bounded by it with i < LineCount runs zero times.
                var count = this.pointArray.Count - 1;
                GC.KeepAlive(this);
                return count;
            }
        }

        /// <summary>
        /// Exposed under the indexer name Point for callers that look the indexer up by name.
        /// </summary>
        [System.Runtime.CompilerServices.IndexerName("Point")]
        public Math.Point this[int index]
        {
            get
            {
                // Reads past the end return the last point instead of failing; with four points,
                // this[9] gives point 3. Bezier relies on this when fewer than four points exist.
                // Negative indices are passed to pointArray unchanged.
                if (this.pointArray.Count <= index)
                {
                    int x = this.pointArray.Count - 1;
                    var point = this.pointArray[x];
                    GC.KeepAlive(this);
                    return point;
                }
                else
                {
                    var result = this.pointArray[index];
                    GC.KeepAlive(this);
                    return result;
                }
            }
            // Index 0 replaces the reference point and an index past the end appends. Any other
            // index replaces a point after passing it through Plane.Project with the first point
            // and Normal.
            set
            {
                if (index == 0)
                {
                    // On an empty connector the value becomes the first point as given, with
                    // nothing to project against.
                    if (this.pointArray.Count == 0)
                    {
                        this.pointArray.Add(value);
                    }
                    else
                    {
                        Math.Point s = this.pointArray[0];

                        Math.Point xP = value - s;
                        // Re-projection runs only when Point.Valvavan of the offset from the old
                        // first point and Normal is not near zero; otherwise the other points stay
                        // where they are. The loop starts at 1 because point 0 is overwritten just
                        // below.
                        if (!ValleLia.Math.Calc.IsNearZero(Math.Point.Valvavan(xP, this.Normal)))
                        {
                            for (int i = 1; i < this.pointArray.Count; i++)
                            {
                                Math.Point xP2 = this.pointArray[i];
                                s = Plane.Project(value, this.Normal, xP2);
                                this.pointArray[i] = s;
                            }
                        }

                        // The new first point itself is stored as given and never projected.
                        this.pointArray[0] = value;
                    }
                }
                else if (this.pointArray.Count <= index)
                {
                    // Appending adds index - (Count - 1) copies of the projected value, so any gap
                    // is filled with the same point. With three points and index 5, three copies
                    // are added, and points 3, 4 and 5 are equal.
                    int i = this.pointArray.Count - 1;
                    if (i < index)
                    {
                        int j = index - i;
                        do
                        {
                            Math.Point xP = Plane.Project(this.pointArray[0], this.Normal,value);
                            this.pointArray.Add(xP);
                            j--;
                        } while (j > 0);
                    }
                }
                else
                {
                    // In-range index above 0: the value passes through Plane.Project with the
                    // current first point before it replaces the stored point.
                    Math.Point xP = Plane.Project(this.pointArray[0], this.Normal, value);
                    this.pointArray[index] = xP;
                }

                GC.KeepAlive(this);
            }
        }
        public PointArray GetPoints()
        {
            // Returns pointArray.Clone() rather than the field, unlike Points.
            var result = this.pointArray.Clone();
            GC.KeepAlive(this);
            return result;
        }
        public void Add(Math.Point point)
        {
            // The first point is stored as given. Every later one goes through Plane.Project with
            // the first point and Normal, as in the indexer setter.
            if (this.pointArray.Count == 0)
            {
                this.pointArray.Add(point);
            }
            else
            {
                Math.Point xP = Plane.Project(this.pointArray[0], this.Normal, point);
                this.pointArray.Add(xP);
            }

            GC.KeepAlive(this);
        }
        public void Insert(int index, Math.Point point)
        {
            // Inserting at 0 makes the new point the reference. Unlike the setter, this loop
            // starts at 0, because the old first point stays in the list and is projected along
            // with the rest. That happens only when Point.Valvavan of the offset and Normal is not
            // near zero.
            if (index == 0)
            {
                if (this.pointArray.Count != 0)
                {
                    Math.Point s = this.pointArray[0];

                    Math.Point xP = point - s;
                    if (!ValleLia.Math.Calc.IsNearZero(Math.Point.Valvavan(xP, this.Normal)))
                    {
                        for (int i = 0; i < this.pointArray.Count; i++)
                        {
                            Math.Point xP2 = this.pointArray[i];
                            s = Plane.Project(point, this.Normal, xP2);
                            this.pointArray[i] = s;
                        }
                    }
                }

                // The new point goes in unprojected, after the existing points have been adjusted
                // against it.
                this.pointArray.Insert(0, point);
            }
            else
            {
                // Any other position: the point is projected with the current first point before
                // insertion.
                Math.Point xP = Plane.Project(this.pointArray[0], this.Normal, point);
                this.pointArray.Insert(index, xP);
            }

            GC.KeepAlive(this);
        }
        public void RemoveAt(int index)
        {
            // No re-projection happens here. Removing point 0 makes the old second point the
            // reference without moving the others.
            this.pointArray.RemoveAt(index);
            GC.KeepAlive(this);
        }
        public void Clear()
        {
            // After clearing, the next Add or setter call stores its point unprojected as the new
            // reference.
            this.pointArray.Clear();
            GC.KeepAlive(this);
        }
        // Methods ///////////////////////////////////////////////
        public static void GetLineAndBend(Matrix transformMatrix, double transformScale, Math.Point transformOffset, double bendRadius, PointArray pointArray, PointArray sourceViewPoints, int index, ref ValleLia.Math.Line resultLine, ref ValleLia.Math.Arc resultArcOfBendNext, ref ValleLia.Math.Bezier resultBezierOfBendNext, ref int bendModeNext)
        {
            // Produces, for segment index of the route, the straight part left after corner
            // rounding and the rounding at its end vertex, index + 1. resultLine runs from the end
            // of the bend at vertex index (or from point 0 when index is 0) to the start of the
            // bend at vertex index + 1. bendModeNext is 0 for no bend, 1 for an arc in
            // resultArcOfBendNext with its Bezier approximation, and 2 for a Bezier only. Points
            // up to index + 3 are read because the next corner can also limit the bend at index +
            // 1.
            PointArray viewPoints;

            // The window starts one point back so the bend at vertex index can be computed. Its
            // far tangent point becomes the start of this segment's line.
            int startIndex = index > 0 ? index - 1 : index;

            // End of the window: index + 3, clamped to the last point. With five points, index 0
            // gives 3, index 2 gives 4 and index 3 gives 4. An index beyond Count - 2 fails the
            // test and nothing is written, not even bendModeNext.
            int i = index + 3;
            if (i <= pointArray.Count + 1)
            {
                if(i == pointArray.Count + 1)
                {
                    i -= 2;
                }
                else if (i == pointArray.Count)
                {
                    i -= 1;
                }

                // Without view points, only the window is transformed, and the indices are rebased
                // so startIndex is 0 and i is the window's last index.
                // CreateConnectorDrawingObjects passes its own view points, so the original
                // indices are used there.
                if (sourceViewPoints is null)
                {
                    viewPoints = new PointArray();
                    for (int k = startIndex; k <= i; k++)
                    {
                        Math.Point xP = ((pointArray[k] * transformMatrix) * transformScale) + transformOffset;
                        viewPoints.Add(xP);
                    }

                    startIndex = 0;
                    i = viewPoints.Count - 1;
                }
                else
                {
                    viewPoints = sourceViewPoints;
                }

                // Start of the line being built. After each vertex it moves to that vertex's far
                // tangent point.
                Math.Point xVectorXZ2 = viewPoints[startIndex];

                // Controls whether a computed bend is written to the outputs. It is true at once
                // for index 0. For later segments it becomes true only after vertex index has been
                // handled, so that vertex only trims the start of the line.
                bool xIsFisrst = false;
                if (index == 0)
                {
                    xIsFisrst = true;
                }
                // Reset so that a segment without an emitted bend reports 0, even though the
                // caller reuses the same ref variable on every pass.
                bendModeNext = 0;
                if (startIndex < i)
                {
                    int j = startIndex + 1;

                    do
                    {
                        double bendAngle, t, tX;
                        Math.Point xBendPoint1, xBendPoint2, vX;
                        bool xIsBend = false;

                        xBendPoint1 = new Math.Point(); //0,0,0
                        xBendPoint2 = new Math.Point();//0,0,0

                        // A vertex is rounded only when all of these hold: the radius is non-zero,
                        // the vertex is not the last view point, neither neighbour coincides with
                        // it, and its two edges are not parallel. Otherwise both tangent points
                        // collapse onto the vertex further down.
                        if (!ValleLia.Math.Calc.IsNearZero(bendRadius) && j < viewPoints.Count - 1)
                        {
                            Math.Point xVectorXZ1 = viewPoints[j];
                            Math.Point xP2 = viewPoints[j - 1];
                            if (!xP2.IsNear(xVectorXZ1))
                            {
                                Math.Point xP3 = viewPoints[j];
                                vX = viewPoints[j + 1];
                                if (!vX.IsNear(xP3))
                                {
                                    Math.Point xP4 = viewPoints[j];
                                    Math.Point xP5 = viewPoints[j + 1] - xP4;
                                    Math.Point xP6 = viewPoints[j];
                                    Math.Point xP7 = viewPoints[j - 1] - xP6;
                                    if (!xP7.IsParallel(xP5))
                                    {
                                        xIsBend = true;

                                        Math.Point xP8 = viewPoints[j];
                                        Math.Point xP9 = viewPoints[j - 1] - xP8;
                                        Math.Point xP10 = viewPoints[j];
                                        Math.Point xP11 = viewPoints[j + 1] - xP10;
                                        // xCrossZ is the unit normal of the corner's plane, later
                                        // used as the arc normal.
                                        Math.Point xPoint = Math.Point.Cross(xP11, xP9);
                                        Math.Point xCrossZ = xPoint.UnitVector();
                                        // Turning angle of the corner, and tangent length t =
                                        // tan(bendAngle / 2) * bendRadius. For a right-angle
                                        // corner the edges meet at 90 degrees, so bendAngle is 90
                                        // and t equals the radius. A turn of 120 gives t = tan(60)
                                        // * r, about 1.73 r.
                                        bendAngle = 180D - xP9.Angle(xP11);
                                        double xAngle = ValleLia.Math.Angle.ToRadian(bendAngle * 0.5D);
                                        t = System.Math.Tan(xAngle) * bendRadius;
                                        bool xMove1 = false;
                                        Math.Point xP13 = viewPoints[j];
                                        // When the line's start is closer to the vertex than t,
                                        // the first tangent point is pulled back to that start,
                                        // and xMove1 marks the bend as shortened.
                                        if (xVectorXZ2.Distance(xP13) < t)
                                        {
                                            xMove1 = true;
                                            xBendPoint1 = xVectorXZ2;
                                        }
                                        else
                                        {
                                            Math.Point xP14 = viewPoints[j];
                                            Math.Point xP15 = xVectorXZ2 - xP14;
                                            Math.Point xP16 = xP15.UnitVector();
                                            Math.Point xP17 = xP16 * t;
                                            xBendPoint1 = viewPoints[j] + xP17;
                                        }

                                        Math.Point xP18 = viewPoints[j];
                                        Math.Point xP19 = viewPoints[j + 1];
                                        // Far tangent point. If the next point is the last view
                                        // point and closer than t, it is used as is. If the next
                                        // point is itself a corner, both corners share the edge:
                                        // when the edge is shorter than t + q, the point is placed
                                        // at fraction t / (t + q). With t = 3, q = 1 and an edge
                                        // of 2, it lands 1.5 from this vertex. Otherwise it lies t
                                        // along the edge.
                                        if (j + 1 == viewPoints.Count - 1 && xP19.Distance(xP18) < t)
                                        {
                                            xMove1 = true;
                                            xBendPoint2 = viewPoints[j + 1];
                                        }
                                        else if (j + 1 < viewPoints.Count - 1)
                                        {
                                            Math.Point xP20 = viewPoints[j + 1];
                                            Math.Point xP21 = viewPoints[j] - xP20;
                                            Math.Point xP22 = viewPoints[j + 1];
                                            Math.Point xP23 = viewPoints[j + 1 + 1] - xP22;
                                            Math.Point xPoint3 = Math.Point.Cross(xP23, xP21);
                                            Math.Point xCrossZ2 = xPoint3.UnitVector();
                                            double xAngle2 = 180D - xP21.Angle(xP23);
                                            double xRadian = ValleLia.Math.Angle.ToRadian(xAngle2 * 0.5D);
                                            double q = System.Math.Tan(xRadian) * bendRadius;
                                            Math.Point xP25 = viewPoints[j];
                                            Math.Point xP26 = viewPoints[j + 1];
                                            tX = q + t;
                                            if (xP26.Distance(xP25) < tX)
                                            {
                                                xMove1 = true;
                                                Math.Point xP27 = viewPoints[j];
                                                Math.Point xP28 = (viewPoints[j + 1] - xP27) * (t / tX);
                                                xBendPoint2 = viewPoints[j] + xP28;
                                            }
                                            else
                                            {
                                                Math.Point xP29 = viewPoints[j];
                                                Math.Point xP30 = viewPoints[j + 1] - xP29;
                                                Math.Point xP31 = xP30.UnitVector();
                                                Math.Point xP32 = xP31 * t;
                                                xBendPoint2 = viewPoints[j] + xP32;
                                            }
                                        }
                                        else
                                        {
                                            Math.Point xP33 = viewPoints[j];
                                            Math.Point xP34 = viewPoints[j + 1] - xP33;
                                            Math.Point xP35 = xP34.UnitVector();
                                            Math.Point xP36 = xP35 * t;
                                            xBendPoint2 = viewPoints[j] + xP36;
                                        }

                                        // Only an emitted bend builds geometry. The bend at vertex
                                        // index of a later segment just sets xIsFisrst, so the
                                        // following vertex gets emitted.
                                        if (xIsFisrst)
                                        {
                                            // A shortened bend is built as a cubic Bezier from
                                            // tangent point to tangent point instead of a
                                            // full-radius arc (mode 2).
                                            if (xMove1)
                                            {
                                                // Handle length is 4/3 * tan(bendAngle / 4) *
                                                // bendRadius, the usual cubic approximation of a
                                                // circular arc of that sweep; a 90 degree bend with
                                                // radius 10 gives about 5.52. Each handle is scaled
                                                // by its tangent point's distance to the vertex
                                                // divided by t, capped at 1, so a point pulled to
                                                // half of t gets half the handle.
                                                double tan2 = System.Math.Tan(xAngle * 0.5D) * (bendRadius * 4D / 3D);
                                                Math.Point xP38 = viewPoints[j];
                                                double xVectorDistance1 = xP38.Distance(xBendPoint1) / t;
                                                Math.Point xP39 = viewPoints[j];
                                                double xVectorDistance2 = xP39.Distance(xBendPoint2) / t;
                                                if (xVectorDistance1 > 1)
                                                {
                                                    xVectorDistance1 = 1;
                                                }
                                                if (xVectorDistance2 > 1)
                                                {
                                                    xVectorDistance2 = 1;
                                                }
                                                
                                                PointArray xBezierPV = new PointArray();

                                                xBezierPV.Add(xBendPoint1);

                                                // Both handles point from their tangent point toward
                                                // the corner vertex.
                                                Math.Point xP41 = viewPoints[j] - xBendPoint1;
                                                Math.Point xP42 = xP41.UnitVector();
                                                Math.Point xP43 = xP42 * tan2 * xVectorDistance1;
                                                Math.Point xP44 = xBendPoint1 + xP43;
                                                xBezierPV.Add(xP44);

                                                Math.Point xP45 = viewPoints[j] - xBendPoint2;
                                                Math.Point xP46 = xP45.UnitVector();
                                                Math.Point xP47 = xP46 * tan2 * xVectorDistance2;
                                                Math.Point xP48 = xBendPoint2 + xP47;
                                                xBezierPV.Add(xP48);

                                                xBezierPV.Add(xBendPoint2);

                                                Math.Point xP49 = xBezierPV[0];
                                                resultBezierOfBendNext.S = xP49;

                                                Math.Point xP50 = xBezierPV[1];
                                                resultBezierOfBendNext.C1 = xP50;

                                                Math.Point xP51 = xBezierPV[2];
                                                resultBezierOfBendNext.C2 = xP51;

                                                Math.Point xP52 = xBezierPV[3];
                                                resultBezierOfBendNext.E = xP52;

                                                bendModeNext = 2;
                                            }
                                            else
                                            {
                                                // Full-radius bend (mode 1): an arc with the corner
                                                // normal. Its centre lies bendRadius from the first
                                                // tangent point, against unit(Cross(xCrossZ, edge
                                                // back to the previous point)). It starts at angle 0
                                                // and sweeps bendAngle, and its Bezier approximation
                                                // is returned as well.
                                                ValleLia.Math.Arc xArc = new ValleLia.Math.Arc();

                                                Math.Point xP53 = Math.Point.Cross(xCrossZ, xP9);
                                                Math.Point xUnitVector = xP53.UnitVector();
                                                xArc.Vector = xUnitVector;
                                                xArc.Normal = xCrossZ;
                                                Math.Point xP54 = xArc.Vector * bendRadius;
                                                Math.Point xP55 = xBendPoint1 - xP54;
                                                xArc.Center = xP55;
                                                xArc.Radius = bendRadius;
                                                xArc.StartAngle = 0;
                                                xArc.SweepAngle = bendAngle;
                                                ValleLia.Math.Bezier xApproximateBezier = ValleLia.Math.Bezier.GetApproximateBezier(xArc);
                                                resultBezierOfBendNext = xApproximateBezier;

                                                resultArcOfBendNext = xArc;

                                                bendModeNext = 1;
                                            }
                                        }
                                        else
                                        {
                                            xIsFisrst = true;
                                        }
                                    }
                                }
                            }
                        }

                        // No bend: the line runs straight into the vertex, and the next line
                        // starts there.
                        if (!xIsBend)
                        {
                            xBendPoint1 = viewPoints[j];
                            xBendPoint2 = viewPoints[j];
                        }

                        resultLine.S = xVectorXZ2;
                        resultLine.E = xBendPoint1;

                        // Index 0 stops after vertex 1. Other indices stop after vertex index + 1,
                        // the first pass having only trimmed the line's start. The last segment
                        // never reaches a rounded vertex, so its line ends at the final point with
                        // bendModeNext 0.
                        if (index == 0)
                        {
                            if (j - 1 == startIndex)
                            {
                                break;
                            }
                        }
                        else if (j - 1 == startIndex + 1) 
                        {
                            break;
                        }

                        // The far tangent point of this vertex becomes the start of the next line.
                        xVectorXZ2 = xBendPoint2;
                        j++;
                    } while (j - 1 < i);
                }
            }
        }


        /// <summary>
        /// コネクター要素作成
        /// </summary>
        /// <param name="mode">
        /// 0: Primitives
        /// 1: DrawItems
        /// 2: HiddenLines
        /// 3: PointArray
        /// </param>
        /// <param name="transformMatrix"></param>
        /// <param name="transformScale"></param>
        /// <param name="transformOffset"></param>
        /// <param name="object1">
        /// mode 0: Divide
        /// mode 1: GdiItem
        /// mode 2: HiddenLine
        /// mode 3: Divide
        /// </param>
        /// <param name="object2">
        /// mode 0: PrimitiveList
        /// mode 1: GdiItem
        /// mode 2: HiddenLine
        /// mode 3: PointArray
        /// </param>
        protected void CreateConnectorDrawingObjects(int mode, Matrix transformMatrix, double transformScale, Math.Point transformOffset, object object1, object object2)
        {
            Line xLine3;
            Polyline xPolyline2;
            PointArray xPA1;
            Polyline xPolyline3;
            Polyline xPolyline4;
            Arc xArcDrawItem2;
            PrimitiveList xPrimList;
            Arc xArc;
            PointArray xPA2;
            PointArray xDividePoints;
            int xBendMode = 0;
            DivideSetting xDivideSetting = null;
            xPrimList = null;
            GdiItem xGdiItem = null;
            HiddenLine xHiddenLine1 = null;
            xPA2 = null;

            // Mode 0 sends path and marks to the same PrimitiveList. Modes 1 and 2 draw the path
            // into object1, while the marks go to object2 inside
            // CreateConnectorDrawingObjectsAddMark; object2 is only cast here, which fails at once
            // on a non-null object of the wrong type. Mode 3 appends to the PointArray in object2
            // and draws no marks.
            switch (mode)
            {
                case 0:
                    xDivideSetting = (DivideSetting)object1;
                    xPrimList = (PrimitiveList)object2;
                    break;

                case 1:
                    xGdiItem = (GdiItem)object1;
                    _ = (GdiItem)object2;
                    break;

                case 2:
                    xHiddenLine1 = (HiddenLine)object1;
                    _ = (HiddenLine)object2;
                    break;

                case 3:
                    xDivideSetting = (DivideSetting)object1;
                    xPA2 = (PointArray)object2;
                    break;
            }

            // View-space copy: each point is multiplied by the matrix, then scaled and offset.
            // Later trimming and bending work on this copy, never on pointArray.
            xPA1 = new PointArray(pointArray.Count);
            foreach (Math.Point xP in pointArray)
            {
                Math.Point xP1 = ((xP * transformMatrix) * transformScale) + transformOffset;
                xPA1.Add(xP1);
            }
            Math.Point xP2 = pointArray[1];
            Math.Point vZX = pointArray[0] - xP2;
            vZX.UnitVector();
            int index2 = pointArray.Count - 2;
            Math.Point xP3 = pointArray[index2];
            int index3 = pointArray.Count - 1;
            Math.Point vEX = pointArray[index3] - xP3;
            vEX.UnitVector();
            // Marks are drawn before the path because their return values decide where the path
            // starts and ends. Values of 0 and 1 leave the ends unchanged. Arrow marks return the
            // fraction of the first or last segment, or of the curve, where the arrow base sits,
            // so the line stops at the base instead of the tip.
            double xDMStart = this.CreateConnectorDrawingObjectsAddMark(mode, transformMatrix, transformScale, transformOffset, this.MarkTypeS, ConnectorMark.Direction.Continue, this.MarkSizeS, false, 1, object1, object2);
            double xDMEnd = this.CreateConnectorDrawingObjectsAddMark(mode, transformMatrix, transformScale, transformOffset, this.MarkTypeE, ConnectorMark.Direction.Continue, this.MarkSizeE, true, 1, object1, object2);

            // Bezier route: the first four view points form one cubic, and any further points are
            // not drawn.
            if (TypeOfRoute == RouteType.Bezier)
            {
                ValleLia.Math.Bezier xBezier = new ValleLia.Math.Bezier();

                Math.Point xP4 = xPA1[0];
                xBezier.S = xP4;

                Math.Point xP5 = xPA1[1];
                xBezier.C1 = xP5;

                Math.Point xP6 = xPA1[2];
                xBezier.C2 = xP6;

                Math.Point xP7 = xPA1[3];
                xBezier.E = xP7;

                // Trim runs only when a mark moved an end: xDMStart above 0 cuts the start and
                // xDMEnd below 1 cuts the end.
                if (xDMStart > 0)
                {
                    xBezier = xBezier.Trim(xDMStart, true);
                }
                if (xDMEnd < 1)
                {
                    xBezier = xBezier.Trim(xDMEnd, false);
                }

                ValleLia.Math.Arc xArc1 = new ValleLia.Math.Arc();
                // TryGetArc reports whether the trimmed curve is a circular arc and fills xArc1.
                // The trimmed control points are written back into xPA1 for the GdiItem and
                // HiddenLine calls below.
                bool xBezierIsArc = xBezier.TryGetArc(ref xArc1);

                xPA1[0] = xBezier.S;
                xPA1[1] = xBezier.C1;
                xPA1[2] = xBezier.C2;
                xPA1[3] = xBezier.E;

                xPolyline2 = new Polyline();

                switch (mode)
                {
                    case 0:
                        // The curve stays an Arc primitive when it is an arc and either no
                        // DivideSetting is given or its normal is near XY. Otherwise it is stored
                        // as an open polyline from Divide(24).
                        if (xBezierIsArc && (xDivideSetting is null || xArc1.Normal.IsNearXY()))
                        {
                            xArc = new Arc();

                            xArc.PenColor = PenColor;
                            xArc.PenWidth = PenWidth;
                            xArc.PenPattern = PenPattern;
                            xArc.CGColor = CGColor;

                            xArc.Shape = xArc1;

                            xPrimList.Add(xArc);

                        }
                        else
                        {
                            // Approximate Polyline

                            xPolyline2.PenColor = PenColor;
                            xPolyline2.PenWidth = PenWidth;
                            xPolyline2.PenPattern = PenPattern;
                            xPolyline2.CGColor = CGColor;

                            xPolyline2.Closed = false;
                            xPolyline2.Points.Add(xBezier.Divide(24));

                            xPrimList.Add(xPolyline2);

                        }

                        break;

                    case 1:
                        xGdiItem.AddBezier(xPA1, false);
                        break;

                    case 2:
                        xHiddenLine1.AddBezier(xPA1, false);
                        break;

                    default:
                        {
                            if (mode == 3)
                            {
                                PointArray xDivide = xBezier.Divide(24);
                                // When the list already has points, the first divided point is
                                // dropped so the joint is not stored twice.
                                if(xPA2.Count > 0)
                                {
                                    xDivide.RemoveAt(0);
                                }
                                xPA2.Add(xDivide);
                            }
                        }
                        break;
                }
            }
            else
            {
                Math.Point xP8 = xPA1[1];
                Math.Point xP9 = xPA1[0];
                Math.Point xP11 = ValleLia.Math.Line.Lerp(xP9, xP8, xDMStart);
                xPA1[0] = xP11;

                int index4 = xPA1.Count - 1;
                Math.Point xP12 = xPA1[index4];
                int index5 = xPA1.Count - 2;
                Math.Point xP13 = xPA1[index5];
                Math.Point xP14 = ValleLia.Math.Line.Lerp(xP13, xP12, xDMEnd);
                int index6 = xPA1.Count - 1;
                xPA1[index6] = xP14;
                // From here on the radius is in view units. BendRadius 5 at transformScale 0.5
                // gives 2.5, which becomes 50 when StandardScale is 20.
                double xBendRadius = this.BendRadius * transformScale;
                double stdScale = StandardScale;
                if (stdScale != 0D)
                {
                    xBendRadius = stdScale * xBendRadius;
                }

                // One pass per segment, from 0 to Count - 2. Each call returns the segment's
                // trimmed line and the bend at its end vertex. The ref outputs are new on each
                // pass, and xBendMode is reset inside the call.
                int i1 = 0;
                int index7 = pointArray.Count - 2;
                if (i1 <= index7)
                {
                    do
                    {
                        ValleLia.Math.Line xLine1 = new ValleLia.Math.Line();
                        ValleLia.Math.Arc xBendArc = new ValleLia.Math.Arc();
                        ValleLia.Math.Bezier xBezier2 = new ValleLia.Math.Bezier();

                        // Passing xPA1 as the view points makes GetLineAndBend use the trimmed end
                        // points and the original indices.
                        GetLineAndBend(transformMatrix, transformScale, transformOffset, xBendRadius, pointArray, xPA1, i1, ref xLine1, ref xBendArc, ref xBezier2, ref xBendMode);

                        xDividePoints = null;

                        // Shortened bend (Bezier). Mode 0 stores it as an open polyline from
                        // Divide(4), and modes 1 and 2 hand over the four control points. Mode 3
                        // keeps Divide(24) to append after the line.
                        if (xBendMode == 2)
                        {
                            PointArray xApproximateBezier = new PointArray();
                            xApproximateBezier.Add(xBezier2.S);
                            xApproximateBezier.Add(xBezier2.C1);
                            xApproximateBezier.Add(xBezier2.C2);
                            xApproximateBezier.Add(xBezier2.E);

                            xPolyline3 = new Polyline();

                            switch (mode)
                            {
                                case 0:
                                    xPolyline3.PenColor = PenColor;
                                    xPolyline3.PenWidth = PenWidth;
                                    xPolyline3.PenPattern = PenPattern;
                                    xPolyline3.CGColor = CGColor;

                                    xPolyline3.Closed = false;
                                    xPolyline3.Points.Add(xBezier2.Divide(4));

                                    xPrimList.Add(xPolyline3);

                                    break;

                                case 1:
                                    xGdiItem.AddBezier(xApproximateBezier, false);
                                    break;

                                case 2:
                                    xHiddenLine1.AddBezier(xApproximateBezier, false);
                                    break;

                                default:
                                    if (mode == 3)
                                    {
                                        xDividePoints = xBezier2.Divide(24);
                                    }
                                    break;
                            }
                        }
                        else if (xBendMode == 1)
                        {
                            // Full-radius bend (arc). Mode 0 keeps an Arc primitive under the same
                            // condition as the Bezier route and otherwise divides it with the
                            // DivideSetting. Mode 3 keeps the divided points for appending.
                            switch (mode)
                            {
                                case 0:
                                    if (xDivideSetting is null || xBendArc.Normal.IsNearXY())
                                    {
                                        xArcDrawItem2 = new Arc();

                                        xArcDrawItem2.PenColor = PenColor;
                                        xArcDrawItem2.PenWidth = PenWidth;
                                        xArcDrawItem2.PenPattern = PenPattern;
                                        xArcDrawItem2.CGColor = CGColor;

                                        xArcDrawItem2.Shape = xBendArc;

                                        xPrimList.Add(xArcDrawItem2);
                                    }
                                    else
                                    {
                                        xPolyline4 = new Polyline();

                                        xPolyline4.PenColor = PenColor;
                                        xPolyline4.PenWidth = PenWidth;
                                        xPolyline4.PenPattern = PenPattern;
                                        xPolyline4.CGColor = CGColor;
                                        xPolyline4.Points.Add(xBendArc.Divide(xDivideSetting));

                                        xPrimList.Add(xPolyline4);
                                    }

                                    break;

                                case 1:
                                    xGdiItem.AddArc(xBendArc);
                                    break;

                                case 2:
                                    xHiddenLine1.AddArc(xBendArc);
                                    break;

                                default:
                                    if (mode == 3)
                                    {
                                        xDividePoints = xBendArc.Divide(xDivideSetting);
                                    }
                                    break;
                            }
                        }

                        // The straight part is emitted after its bend. In mode 3 the line end is
                        // still appended before the bend points, so the flat list follows the
                        // route.
                        xLine3 = new Line();

                        switch (mode)
                        {
                            case 0:
                                xLine3.PenColor = PenColor;
                                xLine3.PenWidth = PenWidth;
                                xLine3.PenPattern = PenPattern;
                                xLine3.CGColor = CGColor;

                                xLine3.Shape.S = xLine1.S;
                                xLine3.Shape.E = xLine1.E;

                                xPrimList.Add(xLine3);

                                break;

                            case 1:
                                xGdiItem.AddLine(xLine1.S, xLine1.E);
                                break;

                            case 2:
                                xHiddenLine1.AddLine(xLine1.S, xLine1.E);
                                break;

                            default:
                                if (mode == 3)
                                {
                                    // The first segment seeds the list with its start point. Later
                                    // segments add only their end, because their start is where
                                    // the previous bend finished.
                                    if (xPA2.Count == 0)
                                    {
                                        xPA2.Add(xLine1.S);
                                    }
                                    xPA2.Add(xLine1.E);

                                    if (!(xDividePoints is null))
                                    {
                                        // The divided bend is turned around when its last point
                                        // matches the current end of the list, so that it starts
                                        // at the line's end. That first point is then dropped as a
                                        // duplicate.
                                        Math.Point xP = xDividePoints[xDividePoints.Count - 1];
                                        Math.Point xP0 = xPA2[xPA2.Count - 1];
                                        if (xP0.IsNear(xP))
                                        {
                                            xDividePoints.Reverse();
                                        }

                                        xDividePoints.RemoveAt(0);
                                        xPA2.Add(xDividePoints);
                                    }
                                }
                                break;
                        }

                        i1++;
                    }
                    while (i1 <= index7);
                }
            }

            GC.KeepAlive(this);
        }

        /// <summary>
        /// Draws one mark and returns a trim value for the generator: 0 for the start and 1 for the
        /// end, unless an OpenArrow or FillArrow returns its base position instead. The geometry is
        /// built in view space around the transformed end point, using a unit direction that points
        /// out of the connector at that end. Callers in this class pass Direction.Continue and
        /// penPattern 1.
        /// </summary>
        protected double CreateConnectorDrawingObjectsAddMark(int mode, Matrix transformMatrix, double transformScale, Math.Point transformOffset, ConnectorMark.Type markType, ConnectorMark.Direction direction, ConnectorMark.Size size, [MarshalAs(UnmanagedType.U1)] bool isEnd, short penPattern, object object1, object object2)
        {
            Math.Point xDM2, xDFW;
            PrimitiveList xPrimList;
            HiddenLine xHiddenLine;
            GdiItem xGdiItem;
            DivideSetting xDivideSetting = null;
            xPrimList = null;
            xGdiItem = null;
            xHiddenLine = null;

            // Marks go to object2 in every mode that draws them. object1 supplies the
            // DivideSetting in mode 0 and is only cast in modes 1 and 2. Any other mode leaves
            // every target null, so nothing is drawn, but the trim value is still computed.
            switch (mode)
            {
                case 0:
                    xDivideSetting = (DivideSetting)object1;
                    xPrimList = (PrimitiveList)object2;
                    break;

                case 1:

                    _ = (GdiItem)object1;
                    xGdiItem = (GdiItem)object2;
                    break;

                case 2:

                    _ = (HiddenLine)object1;
                    xHiddenLine = (HiddenLine)object2;
                    break;

            }

            // This view copy of the points supplies the mark's anchor and, for arrows, the segment
            // or curve the base is measured on.
            PointArray xViewOfConnector = new PointArray(this.pointArray.Count);
            foreach (Math.Point xP in pointArray)
            {
                Math.Point xP1 = ((xP * transformMatrix) * transformScale) + transformOffset;
                xViewOfConnector.Add(xP1);
            }

            xDM2 = new Math.Point();

            // On a Bezier route, except for ExtendMark, the direction follows the curve near the
            // end instead of the control polygon. The curve length is estimated in model units
            // from a Divide(24) polyline, and Bezier.Lerp finds the point one mark length in from
            // the end.
            if (TypeOfRoute == RouteType.Bezier && markType != ConnectorMark.Type.ExtendMark)
            {
                ValleLia.Math.Bezier xBezier = new ValleLia.Math.Bezier();

                Math.Point xP4 = pointArray[0];
                xBezier.S = xP4;

                Math.Point xP5 = pointArray[1];
                xBezier.C1 = xP5;

                Math.Point xP6 = pointArray[2];
                xBezier.C2 = xP6;

                Math.Point xP7 = pointArray[3];
                xBezier.E = xP7;

                PointArray xDMP = xBezier.Divide(24);

                double xApproximateBezierLength = 0;
                for (int i = 1; i < xDMP.Count; i++)
                {
                    Math.Point xP8 = xDMP[i];
                    Math.Point xP9 = xDMP[i - 1];

                    xApproximateBezierLength = xP9.Distance(xP8) + xApproximateBezierLength;
                }

                double xRatio, xMarkWidth2;
                double markScale = StandardScale;

                // Converts the mark length to model units: 1 / transformScale when StandardScale
                // is 0, otherwise StandardScale. Length 10 at transformScale 0.5 gives 20; on a
                // curve 200 long the start ratio is 0.1 and the end ratio 0.9. Ratios are clamped
                // to 0..1.
                if (markScale == 0D)
                {
                    xMarkWidth2 = 1D / transformScale;
                }
                else
                {
                    xMarkWidth2 = markScale;
                }

                if (isEnd)
                {
                    xRatio = 1D - (size.Length * xMarkWidth2 / xApproximateBezierLength);
                    if (xRatio < 0)
                    {
                        xRatio = 0;
                    }
                    else if (xRatio > 1)
                    {
                        xRatio = 1;
                    }

                    Math.Point xLinearInterpolatedPoint = xBezier.Lerp(xRatio);
                    int x2 = pointArray.Count - 1;
                    Math.Point xP = pointArray[x2];
                    // If that curve point coincides with the end point, the direction of the last
                    // control leg is used instead.
                    if (xLinearInterpolatedPoint.IsNear(xP))
                    {
                        int x3 = pointArray.Count - 2;
                        Math.Point xP0 = pointArray[x3];
                        int x4 = pointArray.Count - 1;
                        Math.Point xP1 = pointArray[x4] - xP0;
                        xDM2 = xP1.UnitVector();
                    }
                    else
                    {
                        int x5 = pointArray.Count - 1;
                        Math.Point xP1 = pointArray[x5] - xLinearInterpolatedPoint;
                        xDM2 = xP1.UnitVector();
                    }
                }
                else
                {
                    xRatio = size.Length * xMarkWidth2 / xApproximateBezierLength;
                    if (xRatio < 0)
                    {
                        xRatio = 0;
                    }
                    else if (xRatio > 1)
                    {
                        xRatio = 1;
                    }

                    Math.Point xLinearInterpolatedPoint = xBezier.Lerp(xRatio);
                    Math.Point xP = pointArray[0];
                    // The same fallback at the start uses the first control leg, still pointing
                    // outward.
                    if (xLinearInterpolatedPoint.IsNear(xP))
                    {
                        Math.Point xP0 = pointArray[1];
                        Math.Point xP1 = pointArray[0] - xP0;
                        xDM2 = xP1.UnitVector();
                    }
                    else
                    {
                        Math.Point xP0 = pointArray[0] - xLinearInterpolatedPoint;
                        xDM2 = xP0.UnitVector();
                    }
                }
            }
            else
            {
                // Straight routes use the first or last segment, pointing away from the connector:
                // p0 - p1 at the start and last - previous at the end.
                if (isEnd)
                {
                    int x2 = pointArray.Count - 2;
                    Math.Point xP0 = pointArray[x2];
                    int x3 = pointArray.Count - 1;
                    Math.Point xP1 = pointArray[x3] - xP0;
                    xDM2 = xP1.UnitVector();
                }
                else
                {
                    Math.Point xP = pointArray[1];
                    Math.Point xP0 = pointArray[0] - xP;
                    xDM2 = xP0.UnitVector();
                }
            }

            // Local frame of the mark: xDY = unit(Normal x direction) is the side axis and xDZ =
            // unit(direction x xDY) is the up axis. Only the matrix is applied to these
            // directions, not the scale or offset, giving view axes xZX (outward), xZY (side) and
            // xZZ (normal).
            Math.Point xSide = Math.Point.Cross(Normal, xDM2);
            Math.Point xDY = xSide.UnitVector();
            Math.Point xUp = Math.Point.Cross(xDM2, xDY);
            Math.Point xDZ = xUp.UnitVector();
            Math.Point xZX = xDM2 * transformMatrix;
            Math.Point xZZ = xDZ * transformMatrix;
            Math.Point xZY = xDY * transformMatrix;

            // The anchor is the untrimmed end point in view space; arrow tips sit here.
            if (isEnd)
            {
                xDFW = xViewOfConnector[xViewOfConnector.Count - 1];
            }
            else
            {
                xDFW = xViewOfConnector[0];
            }

            // Mark sizes in view units. Length 3 and Width 2 at transformScale 1 with
            // StandardScale 50 give 150 and 100; with StandardScale 0 they stay 3 and 2.
            double xMarkLength2 = size.Length * transformScale;
            double xMarkWidth = size.Width * transformScale;
            double xMarkDiameter = size.Diameter * transformScale;
            double stdScale = StandardScale;
            if (stdScale != 0D)
            {
                xMarkLength2 = stdScale * xMarkLength2;
                xMarkWidth = stdScale * xMarkWidth;
                xMarkDiameter = stdScale * xMarkDiameter;
            }
            // Default return: no trim at either end.
            double xMarkLength = isEnd ? 1D : 0D;

            // Types not listed below draw nothing and return the default value.
            switch (markType)
            {
                // Open V with its point on the end point. Its arms reach xMarkLength2 back along
                // the route and end Width apart. It keeps the default return value, so the path
                // still runs to the end point.
                case ConnectorMark.Type.ReversArrow:
                    {
                        PointArray xP2PArrow = new PointArray();
                        double j1 = xMarkWidth * 0.5D;
                        xP2PArrow.Add(xZX * (-xMarkLength2) + xZY * j1 + xDFW);
                        xP2PArrow.Add(xDFW);
                        xP2PArrow.Add(xZX * (-xMarkLength2) + xZY * (-j1) + xDFW);

                        Polyline xPolyline3 = new Polyline();

                        switch (mode)
                        {
                            case 0:
                                xPolyline3.PenColor = PenColor;
                                xPolyline3.PenWidth = PenWidth;
                                xPolyline3.PenPattern = penPattern;
                                xPolyline3.CGColor = CGColor;

                                xPolyline3.Closed = false;
                                xPolyline3.Points.Add(xP2PArrow);

                                xPrimList.Add(xPolyline3);

                                break;

                            case 1:
                                xGdiItem.AddPolyline(xP2PArrow, false);
                                break;

                            default:
                                if (mode == 2)
                                {
                                    xHiddenLine.AddPolyline(xP2PArrow, false);
                                }
                                break;
                        }
                    }
                    break;

                // Triangle with its tip at the end point and its base xMarkLength2 back and Width
                // wide. OpenArrow is a closed outline. FillArrow is painted in mode 0 and filled
                // in GDI, while hidden lines get only its outline.
                case ConnectorMark.Type.OpenArrow:
                case ConnectorMark.Type.FillArrow:
                    {
                        PointArray xP2PArrow2 = new PointArray();

                        xP2PArrow2.Add(xDFW);
                        double j2 = xMarkWidth * 0.5D;
                        xP2PArrow2.Add(xZX * (-xMarkLength2) + xZY * j2 + xDFW);
                        xP2PArrow2.Add(xZX * (-xMarkLength2) + xZY * (-j2) + xDFW);

                        if (markType == ConnectorMark.Type.OpenArrow)
                        {
                            Polyline xPolyline2 = new Polyline();

                            switch (mode)
                            {
                                case 0:
                                    xPolyline2.PenColor = PenColor;
                                    xPolyline2.PenWidth = PenWidth;
                                    xPolyline2.PenPattern = penPattern;
                                    xPolyline2.CGColor = CGColor;

                                    xPolyline2.Closed = true;
                                    xPolyline2.Points.Add(xP2PArrow2);

                                    xPrimList.Add(xPolyline2);
                                    break;

                                case 1:
                                    xGdiItem.AddPolyline(xP2PArrow2, true);
                                    break;

                                default:
                                    if (mode == 2)
                                    {
                                        xHiddenLine.AddPolyline(xP2PArrow2, true);
                                    }
                                    break;
                            }
                        }
                        else if (markType == ConnectorMark.Type.FillArrow)
                        {
                            Polyline xPolygon = new Polyline();

                            switch (mode)
                            {
                                case 0:
                                    xPolygon.PenColor = PenColor;
                                    xPolygon.PenWidth = PenWidth;
                                    xPolygon.PenPattern = penPattern;
                                    xPolygon.CGColor = CGColor;

                                    xPolygon.Closed = true;
                                    xPolygon.ShowPaint = true;
                                    xPolygon.AlphaPaint = false;
                                    xPolygon.AlwaysPaint = true;

                                    xPolygon.Points.Add(xP2PArrow2);

                                    xPrimList.Add(xPolygon);

                                    break;

                                case 1:
                                    xGdiItem.AddFillPolygon(xP2PArrow2);
                                    break;

                                default:
                                    if (mode == 2)
                                    {
                                        xHiddenLine.AddPolyline(xP2PArrow2, true);
                                    }
                                    break;
                            }
                        }

                        // Centre of the arrow base. Its position along the route is returned so
                        // the path is cut there. The view-space curve is used for Bezier routes,
                        // otherwise the last or first view segment.
                        Math.Point xX = xZX * (-xMarkLength2);
                        Math.Point xMarkCenterX = xDFW + xX;

                        if(TypeOfRoute == RouteType.Bezier)
                        {
                            ValleLia.Math.Bezier xBezier = new ValleLia.Math.Bezier();

                            Math.Point xP4 = xViewOfConnector[0];
                            xBezier.S = xP4;

                            Math.Point xP5 = xViewOfConnector[1];
                            xBezier.C1 = xP5;

                            Math.Point xP6 = xViewOfConnector[2];
                            xBezier.C2 = xP6;

                            Math.Point xP7 = xViewOfConnector[3];
                            xBezier.E = xP7;

                            xMarkLength = xBezier.GetProjectInterpolaterXY(xMarkCenterX);
                        }
                        else if (isEnd)
                        {
                            int x3 = xViewOfConnector.Count - 1;
                            xMarkLength = ValleLia.Math.Line.GetProjectInterpolater(xViewOfConnector[xViewOfConnector.Count - 2], xViewOfConnector[x3], xMarkCenterX);
                        }
                        else
                        {
                            xMarkLength = ValleLia.Math.Line.GetProjectInterpolater(xViewOfConnector[0], xViewOfConnector[1], xMarkCenterX);
                        }
                    }
                    break;

                case ConnectorMark.Type.SlashMark:
                case ConnectorMark.Type.ReversSlashMark:
                    {
                        // The side axis flips once for the Revers type and once more for
                        // Direction.Reverse. With Direction.Continue it flips when
                        // Text.Calc.IsReverse reports the outward direction. Two flips cancel, so
                        // a ReversSlashMark with IsReverse true ends on the unflipped side.
                        if (markType == ConnectorMark.Type.ReversSlashMark)
                        {
                            xZY.Reverse();
                        }

                        if (direction == ConnectorMark.Direction.Continue)
                        {
                            if (ValleLia.Drawing.Text.Calc.IsReverse(xZX))
                            {
                                xZY.Reverse();
                            }
                        }
                        else if (direction == ConnectorMark.Direction.Reverse)
                        {
                            xZY.Reverse();
                        }

                        // A single stroke from the end point to a point xMarkLength2 back and a
                        // full Width to the side, rather than the half width the arrows use.
                        PointArray xP2PSlashMark = new PointArray();

                        xP2PSlashMark.Add(xDFW);
                        xP2PSlashMark.Add(xZX * (-xMarkLength2) + xZY * xMarkWidth + xDFW);

                        Polyline xPolyline2 = new Polyline();

                        switch (mode)
                        {
                            case 0:
                                xPolyline2.PenColor = PenColor;
                                xPolyline2.PenWidth = PenWidth;
                                xPolyline2.PenPattern = penPattern;
                                xPolyline2.CGColor = CGColor;

                                xPolyline2.Closed = false;
                                xPolyline2.Points.Add(xP2PSlashMark);

                                xPrimList.Add(xPolyline2);

                                break;

                            case 1:
                                xGdiItem.AddPolyline(xP2PSlashMark, false);
                                break;

                            default:
                                if (mode == 2)
                                {
                                    xHiddenLine.AddPolyline(xP2PSlashMark, false);
                                }
                                break;
                        }
                    }
                    break;

                case ConnectorMark.Type.DashMark:
                case ConnectorMark.Type.ReversDashMark:
                    {
                        // The side is chosen by the same flip rules as the slash mark.
                        if (markType == ConnectorMark.Type.ReversDashMark)
                        {
                            xZY.Reverse();
                        }

                        if (direction == ConnectorMark.Direction.Continue)
                        {
                            if (ValleLia.Drawing.Text.Calc.IsReverse(xZX))
                            {
                                xZY.Reverse();
                            }
                        }
                        else if (direction == ConnectorMark.Direction.Reverse)
                        {
                            xZY.Reverse();
                        }

                        // Three points: the end point, the slash's side point, and then back onto
                        // the route axis xMarkLength2 behind the end.
                        PointArray xP2PDash = new PointArray();

                        xP2PDash.Add(xDFW);
                        xP2PDash.Add(xZX * (-xMarkLength2) + xZY * xMarkWidth + xDFW);

                        Math.Point xMarkCenterDash = xZX * (-xMarkLength2) + xDFW;

                        xP2PDash.Add(xMarkCenterDash);

                        Polyline xPolyline3 = new Polyline();

                        switch (mode)
                        {
                            case 0:
                                xPolyline3.PenColor = PenColor;
                                xPolyline3.PenWidth = PenWidth;
                                xPolyline3.PenPattern = penPattern;
                                xPolyline3.CGColor = CGColor;

                                xPolyline3.Closed = false;
                                xPolyline3.Points.Add(xP2PDash);

                                xPrimList.Add(xPolyline3);

                                break;

                            case 1:
                                xGdiItem.AddPolyline(xP2PDash, false);
                                break;

                            default:
                                if (mode == 2)
                                {
                                    xHiddenLine.AddPolyline(xP2PDash, false);
                                }
                                break;
                        }
                    }
                    break;

                case ConnectorMark.Type.ExtendMark:
                    {
                        // Near-zero length: a straight bar across the end point, Width long and
                        // centred on it.
                        if (ValleLia.Math.Calc.IsNearZero(xMarkLength2))
                        {
                            Math.Point xAP2 = -xZY * xMarkWidth / 2D + xDFW;
                            Math.Point xEP2 = xZY * xMarkWidth / 2D + xDFW;

                            Line xLine = new Line();

                            switch (mode)
                            {
                                case 0:
                                    xLine.PenColor = PenColor;
                                    xLine.PenWidth = PenWidth;
                                    xLine.PenPattern = penPattern;
                                    xLine.CGColor = CGColor;

                                    xLine.Shape.S = xAP2;
                                    xLine.Shape.E = xEP2;

                                    xPrimList.Add(xLine);

                                    break;

                                case 1:
                                    xGdiItem.AddLine(xAP2, xEP2);
                                    break;

                                default:
                                    if (mode == 2)
                                    {
                                        xHiddenLine.AddLine(xAP2,xEP2);
                                    }
                                    break;
                            }
                        }
                        else
                        {
                            // Otherwise two mirrored arcs are drawn. The depth is the length
                            // capped at half the width: Length 5 with Width 6 gives 3.
                            double arcDepth = xMarkLength2;
                            double xHalfMarkWidth = xMarkWidth * 0.5D;
                            if (xMarkLength2 > xHalfMarkWidth)
                            {
                                arcDepth = xHalfMarkWidth;
                            }

                            // Opening angle of the arc
                            Math.Point xD2 = xDM2 * arcDepth / 2D;
                            // In model space, xSP lies half a width to one side of the end, and
                            // xDP lies a quarter width to that side and half the depth outward.
                            // The centre is the middle of the line that GetCrossPoint fills from
                            // the perpendicular through the chord's midpoint and the line through
                            // xDP along the direction. xAngle is the angle the two points subtend
                            // there.
                            Math.Point xDP = -xDY * xMarkWidth / 4D + xD2 + xDFW;
                            Math.Point xSP = -xDY * xMarkWidth / 2D + xDFW;
                            Math.Point xCenterOfChord = (xDP + xSP) / 2D;
                            Math.Point xPerpendicular = Math.Point.Cross(xDZ, xSP - xDP);

                            ValleLia.Math.Line xCenterLine = new ValleLia.Math.Line();
                            Math.Point xChordEnd = xDP - xDM2;
                            Math.Point xPerpendicularEnd = xCenterOfChord + xPerpendicular;
                            ValleLia.Math.Line.GetCrossPoint(xCenterOfChord, xPerpendicularEnd, xDP, xChordEnd, ref xCenterLine);

                            Math.Point xMiddlePoint = xCenterLine.Middle;
                            Math.Point xP5 = xSP - xMiddlePoint;
                            Math.Point xP6 = xDP - xMiddlePoint;

                            double xAngle = System.Math.Abs(xP6.Angle(xP5));

                            // Arc in view coordinates
                            Math.Point xP8 = xZX * arcDepth / 2D;
                            // The same construction is repeated with the view axes to get the
                            // centre and radius in view space. The arc then spans -xAngle to
                            // +xAngle around xZX.
                            Math.Point xWP1 = -xZY * xMarkWidth / 4D + xP8 + xDFW;
                            Math.Point xWP2 = -xZY * xMarkWidth / 2D + xDFW;
                            Math.Point xP9 = (xWP1 + xWP2) / 2D;
                            Math.Point xViewPerpendicular = xPerpendicular * transformMatrix;

                            ValleLia.Math.Line xViewCenterLine = new ValleLia.Math.Line();
                            Math.Point xViewChordEnd = xWP1 - xZX;
                            Math.Point xViewPerpendicularEnd = xP9 + xViewPerpendicular;
                            ValleLia.Math.Line.GetCrossPoint(xP9, xViewPerpendicularEnd, xWP1, xViewChordEnd, ref xViewCenterLine);

                            ValleLia.Math.Arc xMarkArc = new ValleLia.Math.Arc();
                            xMarkArc.Center = xViewCenterLine.Middle;
                            xMarkArc.Vector = xZX;
                            xMarkArc.Normal = xZZ;
                            xMarkArc.Radius = xWP1.Distance(xViewCenterLine.Middle);
                            xMarkArc.StartAngle = -xAngle;
                            xMarkArc.SweepAngle = xAngle * 2D;

                            switch (mode)
                            {
                                case 0:
                                    // With a DivideSetting and a normal away from XY, mode 0
                                    // stores the arc as a divided polyline; otherwise it stores an
                                    // Arc primitive. GetMarkPrimitiveList passes no DivideSetting,
                                    // so it gets Arc primitives.
                                    if (!(xDivideSetting is null) && !xMarkArc.Normal.IsNearXY())
                                    {
                                        Polyline xPolyline10 = new Polyline();

                                        xPolyline10.PenColor = PenColor;
                                        xPolyline10.PenWidth = PenWidth;
                                        xPolyline10.PenPattern = penPattern;
                                        xPolyline10.CGColor = CGColor;
                                        xPolyline10.Points.Add(xMarkArc.Divide(xDivideSetting));

                                        xPrimList.Add(xPolyline10);
                                    }
                                    else
                                    {
                                        Arc xArc = new Arc();

                                        xArc.PenColor = PenColor;
                                        xArc.PenWidth = PenWidth;
                                        xArc.PenPattern = penPattern;
                                        xArc.CGColor = CGColor;
                                        xArc.Shape = xMarkArc;

                                        xPrimList.Add(xArc);
                                    }
                                    break;

                                case 1:
                                    xGdiItem.AddArc(xMarkArc);
                                    break;

                                default:
                                    if (mode == 2)
                                    {
                                        xHiddenLine.AddArc(xMarkArc);
                                    }
                                    break;
                            }

                            // Mirrored arc on the other side of the end point
                            Math.Point xShift = (xDFW - xMarkArc.Center) * 2D;
                            // xShift is twice the vector from the centre to the end point, so
                            // adding it moves the centre to its mirror image through the end
                            // point. Vector and Normal are negated for the second arc.
                            xMarkArc.Center.op_AdditionAssignment(xShift);
                            xMarkArc.Vector = -xZX;
                            xMarkArc.Normal = -xZZ;

                            switch (mode)
                            {
                                case 0:
                                    if (!(xDivideSetting is null) && !xMarkArc.Normal.IsNearXY())
                                    {
                                        Polyline xPolyline11 = new Polyline();

                                        xPolyline11.PenColor = PenColor;
                                        xPolyline11.PenWidth = PenWidth;
                                        xPolyline11.PenPattern = penPattern;
                                        xPolyline11.CGColor = CGColor;
                                        xPolyline11.Points.Add(xMarkArc.Divide(xDivideSetting));

                                        xPrimList.Add(xPolyline11);
                                    }
                                    else
                                    {
                                        Arc xArc3 = new Arc();

                                        xArc3.PenColor = PenColor;
                                        xArc3.PenWidth = PenWidth;
                                        xArc3.PenPattern = penPattern;
                                        xArc3.CGColor = CGColor;
                                        xArc3.Shape = xMarkArc;

                                        xPrimList.Add(xArc3);
                                    }
                                    break;

                                case 1:
                                    xGdiItem.AddArc(xMarkArc);
                                    break;

                                default:
                                    if (mode == 2)
                                    {
                                        xHiddenLine.AddArc(xMarkArc);
                                    }
                                    break;
                            }
                        }
                    }
                    break;

                // Two side lines at plus and minus Width/2, running from xMarkLength2 back to
                // Width/2 back. A half circle of radius Width/2 is centred Width/2 back and spans
                // -90 to +90 around xZX, so its middle touches the end point. Width 4 and length 6
                // give lines from 6 back to 2 back and a half circle centred 2 back.
                case ConnectorMark.Type.SocketMark:
                    {
                        double xNegativeWidth = -xMarkWidth;
                        double xHalfNegativeWidth = xNegativeWidth * 0.5D;
                        double xHalfWidth = xMarkWidth * 0.5D;

                        Math.Point xLP1 = xZX * xNegativeWidth / 2D + xZY * xHalfNegativeWidth + xDFW;
                        Math.Point xLP2 = xZX * (-xMarkLength2) + xZY * xHalfNegativeWidth + xDFW;
                        ValleLia.Math.Line xSideLine1 = new ValleLia.Math.Line(xLP2, xLP1);

                        Math.Point xLP3 = xZX * (-xMarkLength2) + xZY * xHalfWidth + xDFW;
                        Math.Point xLP4 = xZX * xNegativeWidth / 2D + xZY * xHalfWidth + xDFW;
                        ValleLia.Math.Line xSideLine2 = new ValleLia.Math.Line(xLP4, xLP3);

                        Line xLine1 = new Line();
                        Line xLine2 = new Line();

                        switch (mode)
                        {
                            case 0:
                                xLine1.PenColor = PenColor;
                                xLine1.PenWidth = PenWidth;
                                xLine1.PenPattern = penPattern;
                                xLine1.CGColor = CGColor;
                                xLine1.Shape = xSideLine1;

                                xPrimList.Add(xLine1);

                                xLine2.PenColor = PenColor;
                                xLine2.PenWidth = PenWidth;
                                xLine2.PenPattern = penPattern;
                                xLine2.CGColor = CGColor;
                                xLine2.Shape = xSideLine2;

                                xPrimList.Add(xLine2);
                                break;

                            case 1:
                                xGdiItem.AddLine(xSideLine1);
                                xGdiItem.AddLine(xSideLine2);
                                break;

                            default:
                                if (mode == 2)
                                {
                                    xHiddenLine.AddLine(xSideLine1);
                                    xHiddenLine.AddLine(xSideLine2);
                                }
                                break;
                        }

                        ValleLia.Math.Arc xHalfArc = new ValleLia.Math.Arc();
                        xHalfArc.Center = xZX * xNegativeWidth / 2D + xDFW;
                        xHalfArc.Vector = xZX;
                        xHalfArc.Normal = xZZ;
                        xHalfArc.Radius = xHalfWidth;
                        xHalfArc.StartAngle = -90D;
                        xHalfArc.SweepAngle = 180D;

                        switch (mode)
                        {
                            case 0:
                                if (!(xDivideSetting is null) && !xHalfArc.Normal.IsNearXY())
                                {
                                    Polyline xPolyline4 = new Polyline();

                                    xPolyline4.PenColor = PenColor;
                                    xPolyline4.PenWidth = PenWidth;
                                    xPolyline4.PenPattern = penPattern;
                                    xPolyline4.CGColor = CGColor;
                                    xPolyline4.Points.Add(xHalfArc.Divide(xDivideSetting));

                                    xPrimList.Add(xPolyline4);
                                }
                                else
                                {
                                    Arc drawItemArc = new Arc();

                                    drawItemArc.PenColor = PenColor;
                                    drawItemArc.PenWidth = PenWidth;
                                    drawItemArc.PenPattern = penPattern;
                                    drawItemArc.CGColor = CGColor;
                                    drawItemArc.Shape = xHalfArc;

                                    xPrimList.Add(drawItemArc);
                                }
                                break;

                            case 1:
                                xGdiItem.AddArc(xHalfArc);
                                break;

                            default:
                                if (mode == 2)
                                {
                                    xHiddenLine.AddArc(xHalfArc);
                                }
                                break;
                        }
                    }
                    break;

                // Open bracket: a bar Width long across the end point, with two legs reaching
                // xMarkLength2 back along the route.
                case ConnectorMark.Type.LengthMark:
                    {
                        PointArray xMarkPointArray = new PointArray();

                        double xHalfNegativeWidth = -xMarkWidth * 0.5D;
                        xMarkPointArray.Add(xZX * (-xMarkLength2) + xZY * xHalfNegativeWidth + xDFW);
                        xMarkPointArray.Add(xZY * xHalfNegativeWidth + xDFW);
                        double xHalfWidth = xMarkWidth * 0.5D;
                        xMarkPointArray.Add(xZY * xHalfWidth + xDFW);
                        xMarkPointArray.Add(xZX * (-xMarkLength2) + xZY * xHalfWidth + xDFW);

                        Polyline xPolyline4 = new Polyline();

                        switch (mode)
                        {
                            case 0:
                                xPolyline4.PenColor = PenColor;
                                xPolyline4.PenWidth = PenWidth;
                                xPolyline4.PenPattern = penPattern;
                                xPolyline4.CGColor = CGColor;

                                xPolyline4.Closed = false;
                                xPolyline4.Points.Add(xMarkPointArray);

                                xPrimList.Add(xPolyline4);

                                break;

                            case 1:
                                xGdiItem.AddPolyline(xMarkPointArray, false);
                                break;

                            default:
                                if (mode == 2)
                                {
                                    xHiddenLine.AddPolyline(xMarkPointArray, false);
                                }
                                break;
                        }
                    }
                    break;

                // Circle of half the Diameter centred on the end point and painted. Divide() is
                // computed before the switch because modes 1 and 2 and the divided mode 0 case all
                // use those points.
                case ConnectorMark.Type.CircleMark:
                    {
                        ValleLia.Math.Circle xCircle = new ValleLia.Math.Circle();
                        xCircle.Center = xDFW;
                        xCircle.Normal = xZZ;
                        xCircle.Vector = xZX;
                        xCircle.Radius = xMarkDiameter * 0.5D;

                        //Divide
                        PointArray xCP = xCircle.Divide();

                        switch (mode)
                        {
                            case 0:

                                if (!(xDivideSetting is null) && !xCircle.Normal.IsNearXY())
                                {

                                    Polyline xPolyline5 = new Polyline();

                                    xPolyline5.PenColor = PenColor;
                                    xPolyline5.PenWidth = PenWidth;
                                    xPolyline5.PenPattern = penPattern;
                                    xPolyline5.CGColor = CGColor;

                                    xPolyline5.Closed = true;
                                    xPolyline5.ShowPaint = true;
                                    xPolyline5.AlphaPaint = false;
                                    xPolyline5.AlwaysPaint = true;

                                    xPolyline5.Points.Add(xCP);

                                    xPrimList.Add(xPolyline5);
                                }
                                else
                                {
                                    Circle xCircleDrawItem2 = new Circle();

                                    xCircleDrawItem2.PenColor = PenColor;
                                    xCircleDrawItem2.PenWidth = PenWidth;
                                    xCircleDrawItem2.PenPattern = penPattern;
                                    xCircleDrawItem2.CGColor = CGColor;

                                    xCircleDrawItem2.Shape = xCircle;
                                    xCircleDrawItem2.ShowPaint = true;
                                    xCircleDrawItem2.AlphaPaint = false;
                                    xCircleDrawItem2.AlwaysPaint = true;

                                    xPrimList.Add(xCircleDrawItem2);
                                }

                                break;

                            case 1:
                                xGdiItem.AddFillPolygon(xCP);
                                break;

                            default:
                                if (mode == 2)
                                {
                                    xHiddenLine.AddPolyline(xCP, true);
                                }
                                break;
                        }
                    }
                    break;
            }

            GC.KeepAlive(this);
            return xMarkLength;
        }


        /// <summary>
        /// The four wrappers each fix the mode number. Mode 0 maps divideSetting to object1 and
        /// primList to object2, so path and marks share the list.
        /// </summary>
        protected void CreateConnectorPrimitives(Matrix transformMatrix, double transformScale, Math.Point transformOffset, DivideSetting divideSetting, PrimitiveList primList)
        {
            CreateConnectorDrawingObjects(0, transformMatrix, transformScale, transformOffset, divideSetting, primList);
        }
        /// <summary>
        /// Mode 1: the path goes to gdiItem and the marks go to gdiMarkItem.
        /// </summary>
        protected void CreateConnectorDrawItems(Matrix transformMatrix, double transformScale, Math.Point transformOffset, GdiItem gdiItem, GdiItem gdiMarkItem)
        {
            CreateConnectorDrawingObjects(1, transformMatrix, transformScale, transformOffset, gdiItem, gdiMarkItem);
        }
        /// <summary>
        /// Mode 2: the path goes to hiddenLine and the marks go to hiddenMarkLine.
        /// </summary>
        protected void CreateConnectorHiddenLines(Matrix transformMatrix, double transformScale, Math.Point transformOffset, HiddenLine hiddenLine, HiddenLine hiddenMarkLine)
        {
            CreateConnectorDrawingObjects(2, transformMatrix, transformScale, transformOffset, hiddenLine, hiddenMarkLine);
        }
        /// <summary>
        /// Mode 3: marks add nothing, and only the flattened route, trimmed by any arrows, is
        /// appended to pointArray.
        /// </summary>
        protected void CreateConnectorPointArray(Matrix transformMatrix, double transformScale, Math.Point transformOffset, DivideSetting divideSetting, PointArray pointArray)
        {
            CreateConnectorDrawingObjects(3, transformMatrix, transformScale, transformOffset, divideSetting, pointArray);
        }
        /// <summary>
        /// Same as the full overload with mark width, height and interval set to 0, so for
        /// empty-plumbing info no ellipse is drawn.
        /// </summary>
        public static PrimitiveList GetArticleMarkPrimitives([MarshalAs(UnmanagedType.U1)] bool enableHiddenLine, double denominator, ArticleMarkInfo info, Math.Point basePoint, Math.Point vector, Math.Point normal, double markLength, double markAngle, double markPitchA, double markPitchB, double markPitchC, string subscriptFontName, double subscriptFontSize, double subscriptFontRatio, ValleLia.Drawing.Text.Alignment subscriptAlignment, Point2D subscriptMargin, double subscriptSpace, double subscriptLineSpace, [MarshalAs(UnmanagedType.U1)] bool subscriptBold, [MarshalAs(UnmanagedType.U1)] bool subscriptItalic, short penColor, short penWidth, short penPattern, uint cgColor)
        {
            return GetArticleMarkPrimitives(enableHiddenLine, denominator, info, basePoint, vector, normal, markLength, markAngle, markPitchA, markPitchB, markPitchC, 0D, 0D, 0D, subscriptFontName, subscriptFontSize, subscriptFontRatio, subscriptAlignment, subscriptMargin, subscriptSpace, subscriptLineSpace, subscriptBold, subscriptItalic, penColor, penWidth, penPattern, cgColor);
        }
        /// <summary>
        /// Builds a mark at basePoint in the plane given by vector and normal. With plumbing info
        /// it draws one slanted tick per counted line: power groups first, then earth groups
        /// slanted the other way. With empty plumbing it draws an ellipse, optionally opened by
        /// markInterval. All lengths are multiplied by denominator, and a Subscript adds a Text
        /// primitive placed from the mark's extent.
        /// </summary>
        public static PrimitiveList GetArticleMarkPrimitives([MarshalAs(UnmanagedType.U1)] bool enableHiddenLine, double denominator, ArticleMarkInfo info, Math.Point basePoint, Math.Point vector, Math.Point normal, double markLength, double markAngle, double markPitchA, double markPitchB, double markPitchC, double markWidth, double markHeight, double markInterval, string subscriptFontName, double subscriptFontSize, double subscriptFontRatio, ValleLia.Drawing.Text.Alignment subscriptAlignment, Point2D subscriptMargin, double subscriptSpace, double subscriptLineSpace, [MarshalAs(UnmanagedType.U1)] bool subscriptBold, [MarshalAs(UnmanagedType.U1)] bool subscriptItalic, short penColor, short penWidth, short penPattern, uint cgColor)
        {
            Text subscriptText;
            EllipseArc xEllipseArc;
            Line xHiddenLine;
            LineOffset offsetDashLine;
            Line xHiddenLine2;
            LineOffset offsetDashLine2;
            PrimitiveList xPrimList = new PrimitiveList();
            bool xIsCircleMark = true;

            double xMarkLength2 = 0D;
            double xMarkHeight2 = 0D;

            // Side axis of the mark, unit(Cross(normal, vector)). It is used for tick height, the
            // ellipse gap and subscript placement.
            Math.Point xP1M4 = Math.Point.Cross(normal, vector);
            Math.Point xP1M5 = xP1M4.UnitVector();
            if (!info.EmptyPlumbing)
            {
                markLength = denominator * markLength;
                markPitchA = denominator * markPitchA;
                markPitchB = denominator * markPitchB;
                markPitchC = denominator * markPitchC;

                // Row length: each non-empty power group adds (count - 1) * markPitchA, plus
                // markPitchB unless it is the last group. Earth groups add only markPitchB between
                // groups. Power groups of 2 and 3 with pitchA 1 and pitchB 2 give 1 + 2 + 2 = 5.
                short[] xPowerLines = info.PowerLines;
                for (int i3 = 0; i3 < xPowerLines.Length; i3++)
                {
                    short xCableInfoValue = xPowerLines[i3];
                    if (xCableInfoValue > 0)
                    {
                        xMarkLength2 = (xCableInfoValue - 1) * markPitchA + xMarkLength2;
                        if (i3 != xPowerLines.Length - 1)
                        {
                            xMarkLength2 = xMarkLength2 + markPitchB;
                        }
                    }
                }

                short[] xEarthLines = info.EarthLines;
                for (int v1 = 0; v1 < xEarthLines.Length; v1++)
                {
                    if (xEarthLines[v1] > 0 && v1 != xEarthLines.Length - 1)
                    {
                        xMarkLength2 = xMarkLength2 + markPitchB;
                    }
                }

                // Each tick is markLength long at markAngle: its extent along vector is the cosine
                // times the length, and across it the sine times the length. Length 10 at angle 60
                // gives 5 along and about 8.66 across.
                double xMarkWidth = System.Math.Cos(ValleLia.Math.Angle.ToRadian(markAngle)) * markLength;
                double xMarkDiameter = System.Math.Sin(ValleLia.Math.Angle.ToRadian(markAngle)) * markLength;

                int xPowerLineCount = (int)info.PowerLineCount;
                int xEarthLineCount = (int)info.EarthLineCount;

                // markPitchC separates the power part from the earth part only when both exist.
                // One tick width is then added, so the row spans from the outer edge of the first
                // tick to that of the last.
                if (xPowerLineCount > 0 && xEarthLineCount > 0)
                {
                    xMarkLength2 = xMarkLength2 + markPitchC;
                }

                xMarkLength2 = xMarkWidth + xMarkLength2;

                xMarkHeight2 = xMarkDiameter;


                // xD2 starts at the centre of the first tick: half the row length back from
                // basePoint plus half a tick width.
                Math.Point xM1 = vector * xMarkWidth * 0.5D;
                Math.Point xXP1V3 = vector * xMarkLength2 * 0.5D;
                Math.Point xD2 = basePoint - xXP1V3 + xM1;

                for (int i5 = 0; i5 < xPowerLines.Length; i5++)
                {
                    for (int test = 0; test < xPowerLines[i5]; test++)
                    {
                        // enableHiddenLine picks a plain Line, otherwise a LineOffset is used.
                        // Power ticks run from the back-lower corner to the front-upper corner
                        // along vector and the side axis.
                        if (enableHiddenLine)
                        {
                            xHiddenLine = new Line();

                            xHiddenLine.PenColor = penColor;
                            xHiddenLine.PenWidth = penWidth;
                            xHiddenLine.PenPattern = penPattern;
                            xHiddenLine.CGColor = cgColor;

                            Math.Point xP1M6 = xP1M5 * xMarkDiameter * 0.5D;
                            Math.Point xXP1V4 = vector * xMarkWidth * 0.5D;
                            Math.Point xD3 = xD2 - xXP1V4 - xP1M6;

                            xHiddenLine.Shape.S = xD3;

                            Math.Point xP1M7 = xP1M5 * xMarkDiameter * 0.5D;
                            Math.Point xXP1V5 = vector * xMarkWidth * 0.5D;
                            Math.Point xD4 = xD2 + xXP1V5 + xP1M7;

                            xHiddenLine.Shape.E = xD4;

                            xPrimList.Add(xHiddenLine);
                        }
                        else
                        {
                            offsetDashLine = new LineOffset();

                            offsetDashLine.PenColor = penColor;
                            offsetDashLine.PenWidth = penWidth;
                            offsetDashLine.PenPattern = penPattern;
                            offsetDashLine.CGColor = cgColor;

                            Math.Point xP1M8 = xP1M5 * xMarkDiameter * 0.5D;
                            Math.Point xXP1V6 = vector * xMarkWidth * 0.5D;
                            Math.Point xD5 = xD2 - xXP1V6 - xP1M8;

                            offsetDashLine.Shape.S = xD5;

                            Math.Point xP1M9 = xP1M5 * xMarkDiameter * 0.5D;
                            Math.Point xXP1V7 = vector * xMarkWidth * 0.5D;
                            Math.Point xD6 = xD2 + xXP1V7 + xP1M9;

                            offsetDashLine.Shape.E = xD6;

                            xPrimList.Add(offsetDashLine);
                        }

                        // xD2 steps by markPitchA between ticks of a group and by markPitchB
                        // between groups. It steps by markPitchC between the power and earth
                        // parts.
                        if (test != xPowerLines[i5] - 1)
                        {
                            Math.Point xXP1V8 = vector * markPitchA;
                            xD2.op_AdditionAssignment(xXP1V8);
                        }
                    }

                    if (i5 != xPowerLines.Length - 1)
                    {
                        Math.Point xXP1V9 = vector * markPitchB;
                        xD2.op_AdditionAssignment(xXP1V9);
                    }
                }

                if (xPowerLineCount > 0 && xEarthLineCount > 0)
                {
                    Math.Point xXP1V10 = vector * markPitchC;
                    xD2.op_AdditionAssignment(xXP1V10);
                }

                for (int i6 = 0; i6 < xEarthLines.Length; i6++)
                {
                    for (int test = 0; test < xEarthLines[i6]; test++)
                    {
                        if (enableHiddenLine)
                        {
                            xHiddenLine2 = new Line();

                            xHiddenLine2.PenColor = penColor;
                            xHiddenLine2.PenWidth = penWidth;
                            xHiddenLine2.PenPattern = penPattern;
                            xHiddenLine2.CGColor = cgColor;

                            Math.Point xP1M10 = xP1M5 * xMarkDiameter * 0.5D;
                            Math.Point xXP1V11 = vector * xMarkWidth * 0.5D;
                            // Earth ticks slant the other way: the start is back-upper and the end
                            // is front-lower.
                            Math.Point xD7 = xD2 - xXP1V11 + xP1M10;

                            xHiddenLine2.Shape.S = xD7;

                            Math.Point xP1M11 = xP1M5 * xMarkDiameter * 0.5D;
                            Math.Point xXP1V12 = vector * xMarkWidth * 0.5D;
                            Math.Point xD8 = xD2 + xXP1V12 - xP1M11;

                            xHiddenLine2.Shape.E = xD8;
                            xPrimList.Add(xHiddenLine2);
                        }
                        else
                        {
                            offsetDashLine2 = new LineOffset();

                            offsetDashLine2.PenColor = penColor;
                            offsetDashLine2.PenWidth = penWidth;
                            offsetDashLine2.PenPattern = penPattern;
                            offsetDashLine2.CGColor = cgColor;

                            Math.Point xP1M12 = xP1M5 * xMarkDiameter * 0.5D;
                            Math.Point xXP1V13 = vector * xMarkWidth * 0.5D;
                            Math.Point xD9 = xD2 - xXP1V13 + xP1M12;

                            offsetDashLine2.Shape.S = xD9;

                            Math.Point xP1M13 = xP1M5 * xMarkDiameter * 0.5D;
                            Math.Point xXP1V14 = vector * xMarkWidth * 0.5D;
                            Math.Point xD10 = xD2 + xXP1V14 - xP1M13;

                            offsetDashLine2.Shape.E = xD10;
                            xPrimList.Add(offsetDashLine2);
                        }

                        if (test != xEarthLines[i6] - 1)
                        {
                            Math.Point xXP1V15 = vector * markPitchA;
                            xD2.op_AdditionAssignment(xXP1V15);
                        }
                    }

                    if (i6 != xEarthLines.Length - 1)
                    {
                        Math.Point xXP1V16 = vector * markPitchB;
                        xD2.op_AdditionAssignment(xXP1V16);
                    }
                }

                // No ticks at all marks this as a circle mark, which places the subscript at
                // basePoint.
                xIsCircleMark = xEarthLineCount + xPowerLineCount == 0;
            }
            else
            {
                // Empty plumbing: width, height and interval are scaled by denominator. An ellipse
                // is drawn only when both width and height are non-zero; otherwise nothing is
                // drawn and the subscript sits at basePoint.
                markWidth = denominator * markWidth;
                markHeight = denominator * markHeight;
                markInterval = denominator * markInterval;
                if (!ValleLia.Math.Calc.IsNearZero(markWidth) && !ValleLia.Math.Calc.IsNearZero(markHeight))
                {
                    xMarkLength2 = markWidth;
                    xMarkHeight2 = markHeight;

                    xIsCircleMark = false;

                    xEllipseArc = new EllipseArc();
                    xEllipseArc.PenColor = penColor;
                    xEllipseArc.PenWidth = penWidth;
                    xEllipseArc.PenPattern = penPattern;
                    xEllipseArc.CGColor = cgColor;

                    xEllipseArc.Shape.Center = basePoint;
                    xEllipseArc.Shape.Normal = normal;
                    xEllipseArc.Shape.Vector = vector;
                    xEllipseArc.Shape.XRadius = markWidth * 0.5D;
                    xEllipseArc.Shape.YRadius = markHeight * 0.5D;
                    xEllipseArc.Shape.StartAngle = 0;
                    xEllipseArc.Shape.SweepAngle = 360;

                    // Gap: a line parallel to vector, offset markInterval / 2 to the side and
                    // markWidth long, is intersected with the ellipse in XY. The first
                    // intersection on that line gives a start angle s measured from vector. The
                    // sweep of 360 - 2s leaves an opening from -s to s around the vector
                    // direction.
                    if (!ValleLia.Math.Calc.IsNearZero(markInterval))
                    {
                        Math.Point xP1M18 = vector * markWidth;
                        Math.Point xP1M19 = xP1M5 * markInterval * 0.5D;
                        Math.Point xD13 = basePoint + xP1M19 + xP1M18;

                        Math.Point xP1M20 = xP1M5 * markInterval * 0.5D;
                        Math.Point xD14 = basePoint + xP1M20;

                        ValleLia.Math.Line xCrossLine = new ValleLia.Math.Line(xD14, xD13);
                        PointArray xCrossPointXYList = xEllipseArc.Shape.GetCrossPointXY(xCrossLine.S, xCrossLine.E);

                        if (!(xCrossPointXYList is null) && xCrossPointXYList.Count > 0)
                        {
                            for (int i7 = 0; i7 < xCrossPointXYList.Count; i7++)
                            {
                                Math.Point xCrossPointXYV1 = xCrossPointXYList[i7];
                                if (xCrossLine.IsOnLineXY(xCrossPointXYV1))
                                {
                                    Math.Point xCrossPointXYV2 = xCrossPointXYList[i7] - basePoint;
                                    Math.Point xUV7 = xCrossPointXYV2.UnitVector();

                                    double xStartAngle = Math.Point.AngleXY(vector, xUV7);

                                    xEllipseArc.Shape.StartAngle = xStartAngle;

                                    xEllipseArc.Shape.SweepAngle = 360 - xStartAngle * 2D;

                                    break;
                                }
                            }
                        }
                    }


                    xPrimList.Add(xEllipseArc);
                }
            }

            if (!string.IsNullOrEmpty(info.Subscript))
            {
                // Subscript margins, size and spacing scale by denominator. subscriptFontRatio is
                // a percentage, so 80 becomes 0.8.
                subscriptMargin.op_MultiplicationAssignment(denominator);
                ValleLia.Drawing.Text.Setting xTextSetting = default(ValleLia.Drawing.Text.Setting);
                xTextSetting.FamilyName = subscriptFontName;
                xTextSetting.Size = denominator * subscriptFontSize;
                xTextSetting.Magnification = subscriptFontRatio * 0.01D;
                xTextSetting.LeftRightMargin = subscriptMargin.X;
                xTextSetting.TopBottomMargin = subscriptMargin.Y;
                xTextSetting.Space = denominator * subscriptSpace;
                xTextSetting.LineSpace = denominator * subscriptLineSpace;
                xTextSetting.Bold = subscriptBold;
                xTextSetting.Italic = subscriptItalic;
                xTextSetting.String = info.Subscript;
                // Position gets the opposite of subscriptAlignment (LeftBottom to RightTop, Left
                // to Right and so on; Center stays Center). The point set below lies on the mark's
                // edge on the requested side.
                switch (subscriptAlignment)
                {
                    case ValleLia.Drawing.Text.Alignment.LeftBottom:
                        xTextSetting.Position = ValleLia.Drawing.Text.Alignment.RightTop;
                        break;

                    case ValleLia.Drawing.Text.Alignment.Bottom:
                        xTextSetting.Position = ValleLia.Drawing.Text.Alignment.Top;
                        break;

                    case ValleLia.Drawing.Text.Alignment.RightBottom:
                        xTextSetting.Position = ValleLia.Drawing.Text.Alignment.LeftTop;
                        break;

                    case ValleLia.Drawing.Text.Alignment.Left:
                        xTextSetting.Position = ValleLia.Drawing.Text.Alignment.Right;
                        break;

                    case ValleLia.Drawing.Text.Alignment.Center:
                        xTextSetting.Position = ValleLia.Drawing.Text.Alignment.Center;
                        break;

                    case ValleLia.Drawing.Text.Alignment.Right:
                        xTextSetting.Position = ValleLia.Drawing.Text.Alignment.Left;
                        break;

                    case ValleLia.Drawing.Text.Alignment.LeftTop:
                        xTextSetting.Position = ValleLia.Drawing.Text.Alignment.RightBottom;
                        break;

                    case ValleLia.Drawing.Text.Alignment.Top:
                        xTextSetting.Position = ValleLia.Drawing.Text.Alignment.Bottom;
                        break;

                    case ValleLia.Drawing.Text.Alignment.RightTop:
                        xTextSetting.Position = ValleLia.Drawing.Text.Alignment.LeftBottom;
                        break;
                }


                subscriptText = new Text();

                subscriptText.PenColor = penColor;
                subscriptText.PenWidth = penWidth;
                subscriptText.PenPattern = penPattern;
                subscriptText.CGColor = cgColor;

                subscriptText.TypeOfText = Text.DrawingType.Plane;
                subscriptText.Vector = vector;
                subscriptText.Normal = normal;
                subscriptText.Setting = xTextSetting;

                // With neither ticks nor ellipse the text sits at basePoint. Otherwise left and
                // right alignments move half the row length along vector, and top and bottom
                // alignments move half the height along the side axis.
                if (xIsCircleMark)
                {
                    subscriptText.Point = basePoint;
                }
                else
                {
                    switch (subscriptAlignment)
                    {
                        case ValleLia.Drawing.Text.Alignment.LeftBottom:
                        case ValleLia.Drawing.Text.Alignment.Left:
                        case ValleLia.Drawing.Text.Alignment.LeftTop:
                            {
                                Math.Point xP1M15 = vector * xMarkLength2 * 0.5D;
                                Math.Point xD11 = basePoint - xP1M15;
                                subscriptText.Point = xD11;

                                break;
                            }

                        case ValleLia.Drawing.Text.Alignment.Bottom:
                            {
                                Math.Point xP1M16 = xP1M5 * xMarkHeight2 * 0.5D;
                                Math.Point xD15 = basePoint - xP1M16;
                                subscriptText.Point = xD15;

                                break;
                            }

                        case ValleLia.Drawing.Text.Alignment.Center:
                            subscriptText.Point = basePoint;
                            break;

                        case ValleLia.Drawing.Text.Alignment.Top:
                            {
                                Math.Point xP1M21 = xP1M5 * xMarkHeight2 * 0.5D;
                                Math.Point xD16 = basePoint + xP1M21;
                                subscriptText.Point = xD16;

                                break;
                            }

                        case ValleLia.Drawing.Text.Alignment.RightBottom:
                        case ValleLia.Drawing.Text.Alignment.Right:
                        case ValleLia.Drawing.Text.Alignment.RightTop:
                            {
                                Math.Point xP1M17 = vector * xMarkLength2 * 0.5D;
                                Math.Point xD12 = basePoint + xP1M17;
                                subscriptText.Point = xD12;

                                break;
                            }
                    }


                }

                xPrimList.Add(subscriptText);
            }

            return xPrimList;
        }


        public PointArray GetSubDivisionPointArray()
        {
            // Flattens the route in model coordinates through mode 3, using the identity matrix,
            // scale 1 and no offset. Marks add nothing, but arrow marks still trim the ends.
            var result = new PointArray();
            var matrix = Matrix.Identity;
            CreateConnectorDrawingObjects(3, matrix, 1, Math.Point.Empty, null, result);
            GC.KeepAlive(this);
            return result;
        }
        public PrimitiveList GetMarkPrimitiveList([MarshalAs(UnmanagedType.U1)] bool isEnd)
        {
            // Mark primitives for one end, in model coordinates. No DivideSetting is passed, so
            // arcs and circles stay Arc and Circle primitives, and the trim value is discarded.
            PrimitiveList result = new PrimitiveList();

            if (isEnd)
            {
                var matrix = Matrix.Identity;
                CreateConnectorDrawingObjectsAddMark(0, matrix, 1, Math.Point.Empty, this.MarkTypeE, ConnectorMark.Direction.Continue, this.MarkSizeE, true, 1, null, result);
            }
            else
            {
                var matrix = Matrix.Identity;
                CreateConnectorDrawingObjectsAddMark(0, matrix, 1, Math.Point.Empty, this.MarkTypeS, ConnectorMark.Direction.Continue, this.MarkSizeS, false, 1, null, result);
            }

            return result;
        }
        public override bool Is2D
        {
            [return: MarshalAs(UnmanagedType.U1)]
            get
            {
                return true;
            }
        }
        public override Primitive Clone()
        {
            // Clone builds an empty Connector and lets Copy fill it, so Copy decides what a clone
            // carries.
            Connector result = new Connector();
            result.Copy(this);
            return result;
        }
        public override void Copy(Primitive sourcePrimitive)
        {
            // Base fields come first, then the connector fields when the source is a Connector.
            // The point list is cleared and refilled from the source's array. A non-Connector
            // source updates only the base fields.
            base.Copy(sourcePrimitive);
            if (sourcePrimitive is Connector sourceConnector)
            {
                this.PenColor = sourceConnector.PenColor;
                this.PenWidth = sourceConnector.PenWidth;
                this.PenPattern = sourceConnector.PenPattern;
                this.CGColor = sourceConnector.CGColor;
                this.StandardScale = sourceConnector.StandardScale;
                this.TypeOfRoute = sourceConnector.TypeOfRoute;
                this.BendRadius = sourceConnector.BendRadius;
                this.Normal = sourceConnector.Normal;
                this.MarkTypeS = sourceConnector.MarkTypeS;
                this.MarkSizeS = sourceConnector.MarkSizeS;
                this.MarkTypeE = sourceConnector.MarkTypeE;
                this.MarkSizeE = sourceConnector.MarkSizeE;
                this.pointArray.Clear();
                this.pointArray.Add(sourceConnector.pointArray);
            }

            GC.KeepAlive(this);
        }
        public override void Read(DictionaryReader reader, string key)
        {
            // Fields are read under key plus a fixed name, in the order below. Only the result of
            // the CGColor read is checked.
            base.Read(reader, key);
            reader.ReadInt16(key + "PenColor", ref this.PenColor);
            reader.ReadInt16(key + "PenWidth", ref this.PenWidth);
            reader.ReadInt16(key + "PenPattern", ref this.PenPattern);
            // Missing CGColor: taken from the palette entry for PenColor as ARGB, or 0 when that
            // index is not enabled.
            if (!reader.ReadUInt32(key + "CGColor", ref this.CGColor))
            {
                int xValue = PenColor;
                if (Application.Colors.IsEnableIndex(xValue))
                {
                    int xP = PenColor;
                    CGColor = (uint)Application.Colors[xP].Color.ToArgb();
                }
                else
                {
                    this.CGColor = 0U;
                }
            }
            reader.ReadDouble(key + "StandardScale", ref this.StandardScale);
            reader.ReadEnum(key + "TypeOfRoute", ref this.TypeOfRoute);
            reader.ReadVector(key + "Normal", ref this.Normal);
            reader.ReadDouble(key + "BendRadius", ref this.BendRadius);
            reader.ReadEnum(key + "MarkTypeS", ref this.MarkTypeS);
            reader.ReadSingle(key + "MarkSizeLengthS", ref this.MarkSizeS.Length);
            reader.ReadSingle(key + "MarkSizeWidthS", ref this.MarkSizeS.Width);
            reader.ReadSingle(key + "MarkSizeDiameterS", ref this.MarkSizeS.Diameter);
            reader.ReadEnum(key + "MarkTypeE", ref this.MarkTypeE);
            reader.ReadSingle(key + "MarkSizeLengthE", ref this.MarkSizeE.Length);
            reader.ReadSingle(key + "MarkSizeWidthE", ref this.MarkSizeE.Width);
            reader.ReadSingle(key + "MarkSizeDiameterE", ref this.MarkSizeE.Diameter);
            // Points are stored under key + "Point.Count" and key + "Point." plus the index, so a
            // key of "C." reads "C.Point.0", "C.Point.1" and so on. They are appended to whatever
            // pointArray already holds, and a count of 0 or less reads none.
            int xCount = 0;
            reader.ReadInt32(key + "Point" + ".Count", ref xCount);
            int i1 = 0;

            if (0 < xCount)
            {
                do
                {
                    Math.Point xP = default(Math.Point);

                    reader.ReadPoint(key + "Point" + "." + i1, ref xP);

                    pointArray.Add(xP);

                    i1++;

                }
                while (i1 < xCount);
            }

            GC.KeepAlive(this);
        }
        public override void AddDrawItemsToDrawEntity(DrawEntity drawEntity, IDrawingSurface drawingSurface)
        {
            // Drawn only when the part is shown and at least one of these holds: hidden-line
            // processing has not finished, this connector is exempt from it, or the part is shown
            // hidden. Path and marks go into separate GdiItems, the mark item with PenPattern 1.
            if (!this.NoneShowPart && (!drawEntity.FinishedHiddenLine || this.HL_NoneHiddenLine || this.HideShowPart))
            {
                GdiItem item = new GdiItem
                {
                    Hide = this.HideShowPart,
                    PenColor = this.PenColor,
                    PenWidth = this.PenWidth,
                    PenPattern = this.PenPattern
                };
                GdiItem gdiMarkItem = new GdiItem
                {
                    Hide = this.HideShowPart,
                    PenColor = this.PenColor,
                    PenWidth = this.PenWidth,
                    PenPattern = 1
                };
                var matrix = new Matrix();
                double viewScale;
                // Without a surface, the identity matrix and scale 1 are used; the offset is empty
                // either way.
                if (drawingSurface != null)
                {
                    matrix = drawingSurface.TransformMatrix;
                    viewScale = drawingSurface.TransformScale;
                }
                else
                {
                    matrix = Matrix.Identity;
                    viewScale = 1.0;
                }
                Math.Point transformOffset = Math.Point.Empty;
                this.CreateConnectorDrawingObjects(1, matrix, viewScale, transformOffset, item, gdiMarkItem);
                drawEntity.AddGdiItem(item);
                drawEntity.AddGdiItem(gdiMarkItem);
            }
            GC.KeepAlive(this);
        }
        public override void AddHiddenItemsToHiddenEntity(HiddenEntity hiddenEntity, IDrawingSurface drawingSurface)
        {
            HiddenEntityItem xHiddenEntityItem = new HiddenEntityItem()
            {
                HiddenLineInEntity = !this.HL_NotHiddenInEntity
            };
            xHiddenEntityItem.CrossLinePenColor = this.PenColor;
            xHiddenEntityItem.CrossLinePenWidth = this.PenWidth;
            xHiddenEntityItem.CrossLinePenPattern = this.PenPattern;
            // Hidden lines are built only for a visible part that has not been processed yet. As
            // when drawing, path and marks go into separate HiddenLine objects.
            if (!this.NoneShowPart && !this.HideShowPart && !this.HL_NoneHiddenLine && !hiddenEntity.FinishedHiddenLine)
            {
                HiddenLine item = new HiddenLine
                {
                    PenColor = this.PenColor,
                    PenWidth = this.PenWidth,
                    PenPattern = this.PenPattern
                };
                HiddenLine hiddenMarkLine = new HiddenLine
                {
                    PenColor = this.PenColor,
                    PenWidth = this.PenWidth,
                    PenPattern = 1
                };
                Matrix transformMatrix = new Matrix();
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
                Math.Point transformOffset = Math.Point.Empty;
                this.CreateConnectorDrawingObjects(2, transformMatrix, transformScale, transformOffset, item, hiddenMarkLine);
                xHiddenEntityItem.HiddenLines.Add(item);
                xHiddenEntityItem.HiddenLines.Add(hiddenMarkLine);
            }
            // Gap meshes come from the model points. Each segment of a Polyline route, or of the
            // Bezier converted by BezierToPolyline, is passed to Line.GetGapRange, and when it
            // returns true its four end points become a face. Other route types add an empty mesh.
            if (!this.HL_NoneHideMesh && !this.HL_NoneGapHideMesh && hiddenEntity.Gap > 0f)
            {
                var endPoints = new ValleLia.Math.PointF[4];
                var mesh = new Math.Mesh();
                if (this.TypeOfRoute == Connector.RouteType.Polyline)
                {
                    for (int i = 0; i < this.pointArray.Count; i++)
                    {
                        if (i + 1 >= this.pointArray.Count)
                        {
                            break;
                        }
                        var p1 = (ValleLia.Math.PointF)this.pointArray[i + 1];
                        if (Line.GetGapRange((ValleLia.Math.PointF)this.pointArray[i], p1, hiddenEntity.Gap, endPoints))
                        {
                            mesh.AddVertexAndFace(endPoints);
                        }
                    }
                }
                else if (this.TypeOfRoute == Connector.RouteType.Bezier)
                {
                    var xPolylinePoints = this.pointArray.BezierToPolyline(false);
                    for (int i = 1; i < xPolylinePoints.Count; i++)
                    {
                        var p1 = (ValleLia.Math.PointF)xPolylinePoints[i];
                        if (Line.GetGapRange((ValleLia.Math.PointF)xPolylinePoints[i - 1], p1, hiddenEntity.Gap, endPoints))
                        {
                            mesh.AddVertexAndFace(endPoints);
                        }
                    }
                }
                xHiddenEntityItem.GapHideMeshes.Add(mesh);
            }
            // The item is added even when it holds neither hidden lines nor meshes.
            hiddenEntity.Add(xHiddenEntityItem);
            GC.KeepAlive(this);
        }
        public override void AddShadingItemsToShadingEntity(ShadingEntity shadingEntity, ShadingCreateSettings createSettings)
        {
            ShadingFaceItem xShadingFaceItem = new ShadingFaceItem()
            {
                Color = this.CGColor,
                AlphaType = this.ShadingAlphaType
            };
            ShadingLineItem item = new ShadingLineItem()
            {
                Color = this.CGColor,
                AlphaType = this.ShadingAlphaType
            };
            Connector xConnector = (Connector)this.Clone();
            // With StandardScale 0, mark sizes are divided by the output scale, so marks keep a
            // fixed size relative to the output scale; the bend radius is a model length and is
            // kept. The clone keeps this connector unchanged.
            if (this.StandardScale == 0.0)
            {
                float value = (float)(1.0 / createSettings.Scale);
                xConnector.MarkSizeS.Scale(value);
                xConnector.MarkSizeE.Scale(value);
            }
            PrimitiveList primList = new PrimitiveList();
            // The clone is generated in model coordinates in mode 0 with no DivideSetting. Each
            // primitive is then sorted by its exact type, because GetType comparison does not
            // match subclasses.
            xConnector.CreateConnectorDrawingObjects(0, Matrix.Identity, 1.0, Math.Point.Empty, null, primList);
            foreach (Primitive primitive in primList)
            {
                if (primitive.GetType() == typeof(Line))
                {
                    item.AddPrimitive(((Line)primitive).Shape);
                }
                else if (primitive.GetType() == typeof(Arc))
                {
                    item.AddPrimitive(((Arc)primitive).Shape);
                }
                else if (primitive.GetType() == typeof(EllipseArc))
                {
                    item.AddPrimitive(((EllipseArc)primitive).Shape);
                }
                else if (primitive.GetType() == typeof(ValleLia.Primitives.Bezier))
                {
                    var bezier = new ValleLia.Math.Bezier();
                    ((ValleLia.Primitives.Bezier)primitive).GetBezier(0, ref bezier);
                    item.AddPrimitive(bezier.Divide(24), false);
                }
                else if (primitive.GetType() == typeof(Polyline))
                {
                    Polyline xPolyline = (Polyline)primitive;
                    // Painted three-point polylines (filled arrows) become one triangle. The
                    // indices are taken before the vertices are added, so with 6 vertices already
                    // present the triangle is 6, 7, 8. Other polylines, such as open arrows, go to
                    // the line item.
                    if (xPolyline.ShowPaint && xPolyline.Points.Count == 3)
                    {
                        var index = (short)(xShadingFaceItem.VertexCount + 2);
                        var index2 = (short)(xShadingFaceItem.VertexCount + 1);
                        xShadingFaceItem.AddTriangle((short)xShadingFaceItem.VertexCount, index2, index);
                        xShadingFaceItem.AddVertex(xPolyline.Points);
                    }
                    else
                    {
                        bool closed = xPolyline.Closed;
                        item.AddPrimitive(xPolyline.Points, closed);
                    }
                }
                else if (primitive.GetType() == typeof(Circle))
                {
                    Circle circle = (Circle)primitive;
                    // Painted circles, as built for circle marks, become faces; unpainted ones
                    // stay outlines.
                    if (circle.ShowPaint)
                    {
                        xShadingFaceItem.AddPrimitive(circle.Shape);
                    }
                    else
                    {
                        item.AddPrimitive(circle.Shape);
                    }
                }
            }
            shadingEntity.Add(item);
            shadingEntity.Add(xShadingFaceItem);
            GC.KeepAlive(this);
        }
        public override PrimitiveList Explode2D(Explode2DSettings explode2DSettings, IDrawingSurface drawingSurface, EnvelopeData envelopeData)
        {
            PrimitiveList primList = new PrimitiveList();
            var normal = this.Normal;
            // The normal is mapped into view space, and the connector is exploded only when that
            // normal's Z is not near zero.
            if (drawingSurface != null)
            {
                var matrix = drawingSurface.TransformMatrix;
                normal.op_MultiplicationAssignment(matrix);
            }
            if (!ValleLia.Math.Calc.IsNearZero(normal.Z) && !this.NoneShowPart && !this.HideShowPart && !explode2DSettings.PaintOnly && (!explode2DSettings.FinishedHiddenLine || this.HL_NoneHiddenLine))
            {
                var connector = (Connector)this.Clone();
                var matrix = drawingSurface.TransformMatrix;
                connector.Rotate(matrix);
                connector.Scale(drawingSurface.TransformScale);
                Math.Point transformOffset = drawingSurface.TransformOffset;
                connector.Move(transformOffset);
                PrimitiveList item = new PrimitiveList();
                transformOffset = drawingSurface.TransformOffset;
                matrix = drawingSurface.TransformMatrix;
                double transformScale = drawingSurface.TransformScale;
                // Primitives are generated from this connector with the surface transform. Each is
                // exploded with the connector's HL_NoneHiddenLine setting.
                this.CreateConnectorDrawingObjects(0, matrix, transformScale, transformOffset, null, item);
                foreach (Primitive primitive in item)
                {
                    primitive.HL_NoneHiddenLine = this.HL_NoneHiddenLine;
                    primList.AddRange(primitive.Explode2D(explode2DSettings, (EnvelopeData)null));
                }
            }
            GC.KeepAlive(this);
            return primList;
        }
        public override PrimitiveList Explode3D(Explode3DSettings explode3DSettings)
        {
            if (!this.NoneShowPart && !this.HideShowPart)
            {
                Connector xConnector = (Connector)this.Clone();
                // Same mark-size rule as shading: with StandardScale 0, the clone's mark sizes are
                // divided by the output scale. Null is returned when the part is hidden or not
                // shown.
                if (this.StandardScale == 0.0)
                {
                    float value = (float)(1.0 / explode3DSettings.Scale);
                    xConnector.MarkSizeS.Scale(value);
                    xConnector.MarkSizeE.Scale(value);
                }
                PrimitiveList result = new PrimitiveList();
                var transformMatrix = Matrix.Identity;
                xConnector.CreateConnectorDrawingObjects(0, transformMatrix, 1.0, Math.Point.Empty, null, result);
                GC.KeepAlive(this);
                return result;
            }
            return null;
        }
        public override void AddSearchPoints(SearchPoints searchPoints, IDrawingSurface drawingSurface)
        {
            // Snap data: both end points through the clamping indexer, then either the whole curve
            // or every segment.
            searchPoints.AddPrimitivePoint(this[0], drawingSurface);
            int count = this.pointArray.Count;
            GC.KeepAlive(this);
            searchPoints.AddPrimitivePoint(this[count - 1], drawingSurface);
            if (this.TypeOfRoute == Connector.RouteType.Bezier)
            {
                var bezier = this.Bezier;
                searchPoints.AddPrimitiveLine(bezier, drawingSurface);
            }
            else
            {
                for (int i = 0; i < this.pointArray.Count - 1; i++)
                {
                    var line = this.get_Line(i);
                    searchPoints.AddPrimitiveLine(line, drawingSurface);
                }
            }
            GC.KeepAlive(this);
        }
        public override void Move(Math.Point vector)
        {
            // Only the points move; Normal is not changed.
            for (int i = 0; i < pointArray.Count; i++)
            {
                Math.Point xP = pointArray[i] + vector;
                pointArray[i] = xP;
            }

            GC.KeepAlive(this);
        }
        public override void Rotate(Matrix mat)
        {
            // Points and Normal are both multiplied by the matrix, so later Plane.Project calls
            // use the turned normal.
            for (int i = 0; i < this.pointArray.Count; i++)
            {
                Math.Point xP = this.pointArray[i] * mat;
                this.pointArray[i] = xP;
            }
            this.Normal.op_MultiplicationAssignment(mat);
            GC.KeepAlive(this);
        }
        public override void Scale(double scale)
        {
            // Each point is scaled by the same factor on all three axes, and BendRadius follows.
            // Mark sizes and StandardScale are not changed.
            for (int i = 0; i < pointArray.Count; i++)
            {
                Math.Point xPoint = pointArray[i];
                xPoint.Scale(scale, scale, scale);
                pointArray[i] = xPoint;
            }

            BendRadius *= scale;
        }
        public override void Reverse([MarshalAs(UnmanagedType.U1)] bool x, [MarshalAs(UnmanagedType.U1)] bool y, [MarshalAs(UnmanagedType.U1)] bool z)
        {
            // Mirrors the points and Normal on the chosen axes.
            for (int i = 0; i < pointArray.Count; i++)
            {
                Math.Point xPoint = pointArray[i];
                xPoint.Reverse(x, y, z);
                pointArray[i] = xPoint;
            }
            this.Normal.Reverse(x, y, z);
            GC.KeepAlive(this);
        }
        public override ValleLia.Math.Box GetBoundingBox()
        {
            double xMinX, xMaxX, xMinY, xMaxY;
            Math.Point xVector;
            ValleLia.Math.Box xBox = new ValleLia.Math.Box();

            // Box in the connector's plane: Vector is unit(Y x Normal), or unit(X x Normal) when
            // Normal is parallel to Y. The depth is 0.
            xBox.Normal = Normal;

            xVector = Math.Point.YVector;
            if (!Normal.IsParallel(xVector))
            {
                Math.Point xP1 = Math.Point.Cross(Math.Point.YVector, Normal);
                Math.Point xP2 = xP1.UnitVector();
                xBox.Vector = xP2;
            }
            else
            {
                Math.Point xP1 = Math.Point.Cross(Math.Point.XVector, Normal);
                Math.Point xP2 = xP1.UnitVector();
                xBox.Vector = xP2;
            }

            xBox.Depth = 0;

            Math.Point xCenterPoint = pointArray.CenterPoint;
            xBox.Center = xCenterPoint;

            // Extents start at 0, so the range always includes the centre point. Point.Valvavan of
            // an axis and each offset gives the value compared.
            xMinX = 0;
            xMaxX = 0;
            xMinY = 0;
            xMaxY = 0;

            foreach (Math.Point xP in pointArray)
            {
                Math.Point xP3M8 = xP - xBox.Center;
                double xNum3 = Math.Point.Valvavan(xBox.Vector, xP3M8);
                if (xNum3 < xMinX)
                {
                    xMinX = xNum3;
                }
                else if (xNum3 > xMaxX)
                {
                    xMaxX = xNum3;
                }

                Math.Point xP4 = xP - xBox.Center;
                double xNum4 = Math.Point.Valvavan(xBox.YVector, xP4);
                if (xNum4 < xMinY)
                {
                    xMinY = xNum4;
                }
                else if (xNum4 > xMaxY)
                {
                    xMaxY = xNum4;
                }
            }

            // Width is max - min, and the centre then moves to the middle of the range. Values of
            // -2 and 6 along Vector give width 8 and a shift of 2 along Vector.
            xBox.Width = System.Math.Abs(xMaxX) + System.Math.Abs(xMinX);
            xBox.Height = System.Math.Abs(xMaxY) + System.Math.Abs(xMinY);

            Math.Point xYPoint2Offset = xBox.YVector * (xMaxY + xMinY) * 0.5D;
            Math.Point xXPoint2Offset = xBox.Vector * (xMaxX + xMinX) * 0.5D;

            Math.Point xPoint4Offset = xBox.Center + xXPoint2Offset + xYPoint2Offset;
            xBox.Center = xPoint4Offset;

            GC.KeepAlive(this);
            return xBox;
        }
        /// <summary>
        /// The parameter hooks are empty for connectors.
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
            return this.PenColor;
        }
        public override short GetPenWidth()
        {
            return this.PenWidth;
        }
        public override short GetPenPattern()
        {
            return this.PenPattern;
        }
        /// <summary>
        /// A connector has no hatching: hatch getters return 0 and hatch setters ignore their
        /// value.
        /// </summary>
        public override short GetHatchStyle()
        {
            return 0;
        }
        public override float GetHatchPitch()
        {
            return 0;
        }
        public override short GetHatchWidth()
        {
            return 0;
        }
        public override uint GetCGColor()
        {
            return this.CGColor;
        }
        public override void SetPenColor(short penColor)
        {
            this.PenColor = penColor;
        }
        public override void SetPenWidth(short penWidth)
        {
            this.PenWidth = penWidth;
        }
        public override void SetPenPattern(short penPattern)
        {
            this.PenPattern = penPattern;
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
            this.CGColor = cgColor;
        }
        public override Math.Point GetBasePoint()
        {
            // The base point is pointArray.CenterPoint, the same point GetBoundingBox starts from.
            var result = this.pointArray.CenterPoint;
            GC.KeepAlive(this);
            return result;
        }
    }
}
