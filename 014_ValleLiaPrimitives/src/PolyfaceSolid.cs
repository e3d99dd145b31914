/*
 * Models a solid made by sweeping a flat 2D outline between a lower and an upper plane. The
 * outline has its own frame (base point, normal, in-plane vector), each of its vertices is typed
 * Edge or Arc, and openings may be cut through it. Most geometry goes through
 * CreateArcAndOpeningDividedPolyfaces, which turns arc vertices into runs of points and cuts out
 * the openings, giving flat pieces. The mesh, drawing, hatch, paint, shading and explode paths
 * then project those pieces onto both planes. vertexTypeList must stay index-paired with the
 * outline's vertices, so every edit, normalize and serialization path updates both together.
 */
namespace ValleLia.Primitives
{
    using ValleLia.Drawing;
    using ValleLia.Forms;
    using ValleLia.Math;
    using ValleLia.Shading;
    using ValleLia.Tools;
    using System;
    using System.Collections.Generic;
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;
    using System.Runtime.Serialization;

    /// <summary>
    /// Copy, Read, Write, GetParameter and SetParameter each list the public pen, hatch, colour and
    /// plane fields by hand. A new field has to be added to every one of them to survive cloning,
    /// saving and parameter round-trips. IsNear compares only the geometry, so pen and hatch values
    /// never affect it.
    /// </summary>
    [Serializable]
    public class PolyfaceSolid : Primitive
    {
        /// <summary>
        /// The outline, kept as 2D vertices in the frame given by its Point, Normal and Vector.
        /// GetPoints and GetPoint lift these vertices into 3D. Most methods clone this object
        /// before changing it, so drawing never alters the stored shape.
        /// </summary>
        private Polyface polyface;
        /// <summary>
        /// One type per outline vertex, at the same index. Every vertex starts as Edge. A vertex
        /// typed Arc between two Edge vertices stands for an arc through its neighbours; see
        /// TryGetArc. [OptionalField] lets serialized data that lacks this field still deserialize.
        /// </summary>
        [OptionalField]
        private List<PolyfaceSolidVertexType> vertexTypeList;
        /// <summary>
        /// Holes cut through the solid, in the outline's 2D space. It can be null after
        /// deserialization, so the rest of the class reaches it only through the OpeningList
        /// property, which creates it on first use.
        /// </summary>
        [OptionalField]
        private OpeningList openingList;
        /// <summary>
        /// These pen values are copied onto every GdiItem, HiddenLine and PrimitiveCreator this
        /// class makes. A HatchStyle of 0 turns hatching off in the drawing, hidden-line and
        /// explode paths alike.
        /// </summary>
        public short PenColor;
        public short PenWidth;
        public short PenPattern;
        public short HatchStyle;
        public float HatchPitch;
        public short HatchWidth;
        /// <summary>
        /// Colour used for shading items. When Read finds no stored value, it derives one from
        /// PenColor through Application.Colors, or sets 0 when that colour index is not enabled.
        /// </summary>
        public uint CGColor;
        /// <summary>
        /// The two caps. Outline points are projected onto each plane along the outline normal, so
        /// the caps can be tilted against the outline. When both plane normals are parallel to the
        /// outline normal, IsIfcSweptShape is true and AddDrawItemToByMesh may use its fast path.
        /// </summary>
        public Plane PlaneOfLower;
        public Plane PlaneOfUpper;
        /// <summary>
        /// HideRidgeline lets GetRidgelineParameter hide side edges at gentle corners (angle up to
        /// 30.001). NotHideConnection is passed to Polyface.GetEndIndexOfLine, which decides which
        /// vertices get a following edge and so which side faces exist.
        /// </summary>
        public bool HideRidgeline;
        public bool NotHideConnection;

        /// <summary>
        /// A new solid starts with an empty outline and vertex type list, which Copy, SetPolyface
        /// and Read then fill.
        /// </summary>
        public PolyfaceSolid()
        {
            this.polyface = new Polyface();
            this.vertexTypeList = new List<PolyfaceSolidVertexType>();
        }

        /// <summary>
        /// Point, Vector and Normal read and write the outline's frame directly. Setting them moves
        /// or turns the outline but leaves PlaneOfLower and PlaneOfUpper where they are, which
        /// changes where the caps cut the sides.
        /// </summary>
        public ValleLia.Math.Point Point
        {
            get
            {
                return this.polyface.Point;
            }
            set
            {
                this.polyface.Point = value;
            }
        }

        public ValleLia.Math.Point Vector
        {
            get
            {
                return this.polyface.Vector;
            }
            set
            {
                this.polyface.Vector = value;
            }
        }

        public ValleLia.Math.Point Normal
        {
            get
            {
                return this.polyface.Normal;
            }
            set
            {
                this.polyface.Normal = value;
            }
        }

        /// <summary>
        /// Computed on every read as Cross(Normal, Vector), the outline's second in-plane axis.
        /// Nothing stores it, so it always follows the current Normal and Vector.
        /// </summary>
        public ValleLia.Math.Point YVector
        {
            get
            {
                Polyface face = this.polyface;
                ValleLia.Math.Point vector = face.Vector;
                ValleLia.Math.Point yVector = ValleLia.Math.Point.Cross(face.Normal, vector);
                // GC.KeepAlive(this), used throughout the class, only keeps this instance
                // reachable up to that call. It has no effect on any value returned.
                GC.KeepAlive(this);
                return yVector;
            }
        }

        /// <summary>
        /// Counts the outline's vertices. When the class keeps its pairing rule, this also equals
        /// the length of the vertex type list.
        /// </summary>
        public int VertexCount
        {
            get
            {
                int count = this.polyface.Vertexs.Count;
                GC.KeepAlive(this);
                return count;
            }
        }

        /// <summary>
        /// Creates an empty list on first access, so callers and internal paths never see null.
        /// Because the returned list is the stored one, changes made through it become part of the
        /// solid.
        /// </summary>
        public OpeningList OpeningList
        {
            get
            {
                if (this.openingList == null)
                {
                    this.openingList = new OpeningList();
                }
                return this.openingList;
            }
        }

        /// <summary>
        /// Width of the range rectangle that Polyface.GetRange reports for the outline, measured
        /// along the outline's own axes.
        /// </summary>
        public double Width
        {
            get
            {
                ValleLia.Math.Rectangle range = this.polyface.GetRange();
                GC.KeepAlive(this);
                return range.Width;
            }
            set
            {
                // Scales every vertex's X by the ratio of the new width to the current width. For
                // a width of 200 set to 100, scale is 0.5 and a vertex at X=40 moves to X=20.
                // Scaling is about X=0 of the outline frame, so the range edge stays put only if
                // it lies on that axis. Arc-typed vertices are scaled like any other, and their
                // arcs are recomputed from the moved points.
                double scale = value / this.Width;
                int count = this.polyface.Vertexs.Count;
                int index = 0;
                if (0 < count)
                {
                    do
                    {
                        Point2D vertex = this.polyface.Vertexs[index];
                        vertex.X *= scale;
                        this.polyface.Vertexs[index] = vertex;
                        index++;
                    }
                    while (index < count);
                }
                GC.KeepAlive(this);
            }
        }

        /// <summary>
        /// Height of the outline's range rectangle from Polyface.GetRange, in the outline's own
        /// axes.
        /// </summary>
        public double Height
        {
            get
            {
                ValleLia.Math.Rectangle range = this.polyface.GetRange();
                GC.KeepAlive(this);
                return range.Height;
            }
            set
            {
                // Same scaling as Width, applied to Y. A height of 50 set to 150 gives scale 3, so
                // a vertex at Y=10 moves to Y=30; vertices on Y=0 stay fixed.
                double scale = value / this.Height;
                int count = this.polyface.Vertexs.Count;
                int index = 0;
                if (0 < count)
                {
                    do
                    {
                        Point2D vertex = this.polyface.Vertexs[index];
                        vertex.Y *= scale;
                        this.polyface.Vertexs[index] = vertex;
                        index++;
                    }
                    while (index < count);
                }
                GC.KeepAlive(this);
            }
        }

        /// <summary>
        /// Thickness, taken as Point.Valvavan of the vector from PlaneOfLower.Point to
        /// PlaneOfUpper.Point and the outline normal. Only the two planes' base points enter, so
        /// tilted caps still yield one value. GetVolumeSize and IsIfcSurfaceModelShape depend on
        /// this value.
        /// </summary>
        public double Depth
        {
            get
            {
                double depth;
                ValleLia.Math.Point normal = this.polyface.Normal;
                depth = ValleLia.Math.Point.Valvavan(this.PlaneOfUpper.Point - this.PlaneOfLower.Point, normal);
                GC.KeepAlive(this);
                return depth;
            }
            set
            {
                // Moves only PlaneOfUpper.Point, to PlaneOfLower.Point plus the outline normal
                // times the given value. Both plane normals and the lower plane stay unchanged.
                ValleLia.Math.Point right = this.polyface.Normal * value;
                ValleLia.Math.Point left = this.PlaneOfLower.Point + right;
                this.PlaneOfUpper.Point = left;
                GC.KeepAlive(this);
            }
        }

        /// <summary>
        /// Always false: the solid is treated as 3D geometry by callers that branch on Is2D.
        /// </summary>
        public override bool Is2D
        {
            [return: MarshalAs(UnmanagedType.U1)]
            get
            {
                return false;
            }
        }

        /// <summary>
        /// Reads and writes vertex types by index. An out-of-range index reads as Edge, and writing
        /// to one is ignored without an error. Setting an equal value changes nothing.
        /// </summary>
        [IndexerName("VertexType")]
        public PolyfaceSolidVertexType this[int index]
        {
            get
            {
                if ((index >= 0) && (index < this.vertexTypeList.Count))
                {
                    PolyfaceSolidVertexType type = this.vertexTypeList[index];
                    GC.KeepAlive(this);
                    return type;
                }
                GC.KeepAlive(this);
                return PolyfaceSolidVertexType.Edge;
            }
            set
            {
                if ((index >= 0) && (index < this.vertexTypeList.Count))
                {
                    if (this.vertexTypeList[index] == value)
                    {
                        GC.KeepAlive(this);
                    }
                    else
                    {
                        this.vertexTypeList[index] = value;
                        GC.KeepAlive(this);
                    }
                }
                else
                {
                    GC.KeepAlive(this);
                }
            }
        }

        /// <summary>
        /// Turns the outline into flat pieces for meshing, area and drawing. It copies and
        /// normalizes the outline, re-pairs the vertex types, replaces arcs with point runs, then
        /// cuts out any openings that overlap the outline. isArcEdgeFlags receives one flag per
        /// point of the arc-divided outline, but is set to null once openings are cut, because
        /// piece indices no longer match those flags. The inputs are not changed. The result holds
        /// one piece when there are no openings, or every piece the cut produces.
        /// </summary>
        private static Polyface[] CreateArcAndOpeningDividedPolyfaces(DivideSetting divideSetting, Polyface polyface, List<PolyfaceSolidVertexType> vtxTypeList, OpeningList openingList, ref List<bool> isArcEdgeFlags)
        {
            // A null setting falls back to the global shading DivideSetting, so callers without a
            // view scale still get arcs and circles divided.
            DivideSetting divideSetting2 = divideSetting;
            if (divideSetting == null)
            {
                divideSetting2 = Application.ShadingSettings.DivideSetting;
            }
            // Types are keyed by vertex position before Normalize, because Normalize may drop or
            // reorder points. After it runs, each remaining vertex gets back the type stored for
            // its position, or Edge if it has none. Two vertices at the same position share
            // whichever type was written last.
            Polyface normalized = polyface.Clone();
            Dictionary<Point2D, PolyfaceSolidVertexType> dictionary = new Dictionary<Point2D, PolyfaceSolidVertexType>();
            int vtxIndex = 0;
            if (0 < normalized.Vertexs.Count)
            {
                do
                {
                    Point2D vertex = normalized.Vertexs[vtxIndex];
                    dictionary[vertex] = vtxTypeList[vtxIndex];
                    vtxIndex++;
                }
                while (vtxIndex < normalized.Vertexs.Count);
            }
            normalized.Normalize();
            List<PolyfaceSolidVertexType> list = new List<PolyfaceSolidVertexType>();
            foreach (Point2D vertex in normalized.Vertexs)
            {
                PolyfaceSolidVertexType edge = PolyfaceSolidVertexType.Edge;
                if (dictionary.TryGetValue(vertex, out edge))
                {
                    list.Add(edge);
                }
                else
                {
                    list.Add(PolyfaceSolidVertexType.Edge);
                }
            }
            // Arc division runs on the normalized copy with its rebuilt type list. When there are
            // no openings, its output is the only piece and its flags are handed back as they are.
            Polyface item = PolyfaceSolid.CreateArcDividedPolyface(divideSetting2, normalized, list, ref isArcEdgeFlags);
            List<Polyface> result = new List<Polyface>();
            if (openingList.Count() == 0)
            {
                result.Add(item);
            }
            else
            {
                // Opening cuts change vertex indices, so the per-point arc flags are cleared.
                // Callers then treat every side edge as a plain edge when hiding ridgelines.
                isArcEdgeFlags = null;
                Polyface polyface5 = item.Clone();
                List<Polyface> collection = new List<Polyface>();
                Point2DArrayArray openings = new Point2DArrayArray();
                int openingIndex = 0;
                if (0 < openingList.Count())
                {
                    do
                    {
                        // Circular openings are divided into points using the same divide setting
                        // as arcs, with XVector and ZVector passed as the direction arguments.
                        // Polygon openings are taken as given, and a null polygon is skipped.
                        if (openingList.IsCircle(openingIndex))
                        {
                            ValleLia.Math.Point y = ValleLia.Math.Point.ZVector;
                            ValleLia.Math.Point x = ValleLia.Math.Point.XVector;
                            ValleLia.Math.Circle circle = openingList.GetOpeningCircle(openingIndex, x, y);
                            openings.Add(new Point2DArray(circle.Divide(divideSetting2)));
                        }
                        else
                        {
                            Point2DArray openingPoints2D = openingList.GetOpeningPoints2D(openingIndex);
                            if (openingPoints2D != null)
                            {
                                openings.Add(openingPoints2D);
                            }
                        }
                        openingIndex++;
                    }
                    while (openingIndex < openingList.Count());
                }
                List<System.Drawing.RectangleF> ranges = new List<System.Drawing.RectangleF>();
                foreach (Point2DArray opening in openings)
                {
                    ranges.Add(opening.GetRange());
                }
                Point2DArrayArray dest = new Point2DArrayArray();
                // Only openings whose bounding rectangle meets the outline's rectangle are kept.
                // An opening lying entirely beside the outline is dropped before any cutting is
                // attempted.
                System.Drawing.RectangleF offsetRange = polyface5.Vertexs.GetRange();
                int i = 0;
                if (0 < ranges.Count)
                {
                    do
                    {
                        System.Drawing.RectangleF right = ranges[i];
                        if (System.Drawing.RectangleF.Intersect(offsetRange, right) != System.Drawing.RectangleF.Empty)
                        {
                            dest.Add(openings[i]);
                        }
                        i++;
                    }
                    while (i < ranges.Count);
                }
                // Each opening is grown by 0.1 before Point2DArray.Combine merges overlapping
                // ones, then shrunk back by 0.1. So openings that come within about 0.2 of each
                // other are cut as one hole, and RemoveContinueNearPoint then strips runs of
                // points closer than 0.1.
                Point2DArrayArray dest2 = new Point2DArrayArray();
                foreach (Point2DArray opening in dest)
                {
                    dest2.Add(opening.Expend(0.1));
                }
                Dictionary<int, Point2DArrayArray> pointArrayIndexesAndOffsetResult = new Dictionary<int, Point2DArrayArray>();
                // Combine both returns the merged arrays and fills this dictionary, keyed by
                // index, with further arrays. Those arrays are turned into pieces of their own
                // after the cut.
                dest2 = Point2DArray.Combine(dest2, pointArrayIndexesAndOffsetResult);
                Point2DArrayArray pointesssList = new Point2DArrayArray();
                foreach (Point2DArray combined in dest2)
                {
                    Point2DArray shrunk = combined.Expend(-0.1);
                    shrunk.RemoveContinueNearPoint(true, 0.1);
                    pointesssList.Add(shrunk);
                }
                // Polyface.Opening cuts the merged holes out of the arc-divided outline. It may
                // return several polyfaces, all of which become pieces.
                var collection2 = polyface5.Opening(pointesssList, null);
                collection.AddRange(collection2);
                // Each array Combine put in the dictionary is grown back by 0.1 and reversed if
                // clockwise, so it runs counterclockwise like the outline. It is then added as a
                // separate piece that shares the outline's frame.
                foreach (int key in pointArrayIndexesAndOffsetResult.Keys)
                {
                    foreach (Point2DArray offsetResult in pointArrayIndexesAndOffsetResult[key])
                    {
                        Point2DArray current = offsetResult.Expend(0.1);
                        if (current.IsClockwise())
                        {
                            current.Reverse();
                        }
                        collection.Add(new Polyface(polyface5, current));
                    }
                }
                result.AddRange(collection);
            }
            return result.ToArray();
        }

        /// <summary>
        /// Builds a new outline where each valid arc vertex is replaced by the points of its
        /// divided arc. isArcEdgeFlags marks which output points lie strictly inside an arc. When
        /// there is no type list or it is empty, the input outline is returned unchanged and the
        /// flags are left as they were. The new outline keeps the input's Point, Normal and Vector,
        /// so its points stay in the same 2D frame.
        /// </summary>
        private static Polyface CreateArcDividedPolyface(DivideSetting divideSetting, Polyface polyface, List<PolyfaceSolidVertexType> vtxTypeList, ref List<bool> isArcEdgeFlags)
        {
            if ((vtxTypeList != null) && (vtxTypeList.Count != 0))
            {
                isArcEdgeFlags = new List<bool>();
                Point2DArray array = new Point2DArray();
                int index = 0;
                if (0 < polyface.Vertexs.Count)
                {
                    do
                    {
                        int vtxIndex = index;
                        if (vtxIndex == polyface.Vertexs.Count)
                        {
                            vtxIndex = 0;
                        }
                        ValleLia.Math.Arc arc = default(ValleLia.Math.Arc);
                        // An arc runs from the previous vertex to the next one. The previous
                        // vertex was already appended as a plain point, so it and its flag are
                        // removed first. The arc's own division then supplies both endpoints.
                        if (TryGetArc(polyface, vtxTypeList, vtxIndex, ref arc))
                        {
                            if (isArcEdgeFlags.Count >= 1)
                            {
                                isArcEdgeFlags.RemoveAt(isArcEdgeFlags.Count - 1);
                                array.RemoveAt(array.Count - 1);
                            }
                            PointArray arcPoints = arc.Divide(divideSetting);
                            int j = 0;
                            if (0 < arcPoints.Count)
                            {
                                do
                                {
                                    ValleLia.Math.Point point = arcPoints[j];
                                    Point2D item = new Point2D(point);
                                    array.Add(item);
                                    // Only interior arc points are flagged true. Endpoints are
                                    // flagged false, so the corner where an arc meets a straight
                                    // edge is not treated as smooth.
                                    if ((j != 0) && (j != (arcPoints.Count - 1)))
                                    {
                                        isArcEdgeFlags.Add(true);
                                    }
                                    else
                                    {
                                        isArcEdgeFlags.Add(false);
                                    }
                                    j++;
                                }
                                while (j < arcPoints.Count);
                            }
                        }
                        else
                        {
                            // A non-arc vertex is appended only when its predecessor is typed
                            // Edge. If the predecessor is an Arc, this vertex was already emitted
                            // as that arc's last point.
                            int previousIndex = vtxIndex - 1;
                            if (previousIndex < 0)
                            {
                                previousIndex = polyface.Vertexs.Count - 1;
                            }
                            if (vtxTypeList[previousIndex] == PolyfaceSolidVertexType.Edge)
                            {
                                Point2D rPoint = polyface.Vertexs[vtxIndex];
                                array.Add(rPoint);
                                isArcEdgeFlags.Add(false);
                            }
                        }
                        index++;
                    }
                    while (index < polyface.Vertexs.Count);
                }
                // Catches the wrap where the arc sits on vertex 0. Its arc starts at the last
                // vertex, which is appended again at the end of the loop. With four vertices typed
                // Arc, Edge, Edge, Edge, the output starts with the arc points from vertex 3 to
                // vertex 1 and ends with vertex 3, so that duplicate is dropped.
                Point2D last = array[array.Count - 1];
                Point2D first = array[0];
                if (first.IsNear(last))
                {
                    isArcEdgeFlags.RemoveAt(isArcEdgeFlags.Count - 1);
                    array.RemoveAt(array.Count - 1);
                }
                Polyface polyface2 = new Polyface();
                polyface2.Point = polyface.Point;
                polyface2.Normal = polyface.Normal;
                polyface2.Vector = polyface.Vector;
                polyface2.Vertexs.Add(array);
                return polyface2;
            }
            return polyface;
        }

        /// <summary>
        /// Gets the arc a vertex stands for, in world coordinates. The static overload works in the
        /// outline's 2D frame, and this one turns that arc by the outline's plane matrix, then
        /// moves it by the base point. It returns false, leaving arc as the static overload left
        /// it, when the vertex does not form an arc.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        public bool TryGetArc(int vtxIndex, ref ValleLia.Math.Arc arc)
        {
            if (!PolyfaceSolid.TryGetArc(this.polyface, this.vertexTypeList, vtxIndex, ref arc))
            {
                GC.KeepAlive(this);
                return false;
            }
            Polyface polyface = this.polyface;
            Matrix tmat = Matrix.FromPlane(polyface.Normal, polyface.Vector);
            arc *= tmat;
            arc += this.polyface.Point;
            GC.KeepAlive(this);
            return true;
        }

        /// <summary>
        /// Works in the outline's 2D frame, with Z set to 0. An arc exists only when the vertex is
        /// typed Arc, both neighbours (wrapping at either end) are typed Edge, and the three points
        /// are not collinear. The arc runs from the previous vertex to the next one through this
        /// vertex. The index is checked against the type list but wrapped against the vertex count,
        /// so the two lists must have the same length.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        private static bool TryGetArc(Polyface polyface, List<PolyfaceSolidVertexType> vtxTypeList, int vtxIndex, ref ValleLia.Math.Arc arc)
        {
            if ((vtxIndex >= 0) && (vtxIndex < vtxTypeList.Count))
            {
                int index = vtxIndex - 1;
                if (index < 0)
                {
                    index = polyface.Vertexs.Count - 1;
                }
                int nextIndex = vtxIndex + 1;
                if (nextIndex >= polyface.Vertexs.Count)
                {
                    nextIndex = 0;
                }
                // With types Edge, Arc, Arc, Edge, neither Arc vertex qualifies, because each has
                // an Arc neighbour. Both are then drawn and meshed as plain corners.
                if (((vtxTypeList[index] == PolyfaceSolidVertexType.Edge) && (vtxTypeList[vtxIndex] == PolyfaceSolidVertexType.Arc)) && (vtxTypeList[nextIndex] == PolyfaceSolidVertexType.Edge))
                {
                    Point2D previousVertex = polyface.Vertexs[index];
                    ValleLia.Math.Point from = new ValleLia.Math.Point(previousVertex.X, previousVertex.Y, 0.0);
                    Point2D nextVertex = polyface.Vertexs[nextIndex];
                    ValleLia.Math.Point to = new ValleLia.Math.Point(nextVertex.X, nextVertex.Y, 0.0);
                    Point2D arcVertex = polyface.Vertexs[vtxIndex];
                    ValleLia.Math.Point through = new ValleLia.Math.Point(arcVertex.X, arcVertex.Y, 0.0);
                    // Three collinear points give no circle, so such a vertex falls back to a
                    // plain corner everywhere TryGetArc is used.
                    if (!ValleLia.Math.Line.IsOnLineXY(from, to, through))
                    {
                        arc = ValleLia.Math.Arc.GetArc(from, to, through);
                        return true;
                    }
                    return false;
                }
                return false;
            }
            return false;
        }

        /// <summary>
        /// Returns the stored outline itself, not a copy. Changes the caller makes to it bypass the
        /// vertex type list.
        /// </summary>
        public Polyface GetPolyface()
        {
            return this.polyface;
        }

        /// <summary>
        /// The outline itself, as GetPolyface gives it, for callers that fill it in place.
        /// </summary>
        public Polyface Polyface
        {
            get { return this.polyface; }
        }

        /// <summary>
        /// Copies the given outline into the stored one. All vertex types are reset to Edge, so any
        /// arcs are lost.
        /// </summary>
        public void SetPolyface(Polyface polyface)
        {
            this.polyface.Copy(polyface);
            this.vertexTypeList.Clear();
            int addedCount = 0;
            if (0 < polyface.Vertexs.Count)
            {
                do
                {
                    this.vertexTypeList.Add(PolyfaceSolidVertexType.Edge);
                    addedCount++;
                }
                while (addedCount < polyface.Vertexs.Count);
            }
            GC.KeepAlive(this);
        }

        /// <summary>
        /// Replaces the outline's points. When the point count changes, all vertex types are reset
        /// to Edge. Otherwise the types are kept and each valid arc vertex is moved to its arc's
        /// Middle point. Only Arc-typed vertices move, and each reads only its Edge-typed
        /// neighbours, so the order of the loop does not change the result.
        /// </summary>
        public void SetPoints(PointArray points, [MarshalAs(UnmanagedType.U1)] bool needsNormalize)
        {
            // The count is compared before the points are replaced, because Polyface.SetPoints
            // (possibly normalizing) may change it.
            bool countChanged = this.polyface.Vertexs.Count != points.Count;
            this.polyface.SetPoints(points, needsNormalize);
            if (countChanged)
            {
                this.vertexTypeList.Clear();
                int addedCount = 0;
                if (0 < points.Count)
                {
                    do
                    {
                        this.vertexTypeList.Add(PolyfaceSolidVertexType.Edge);
                        addedCount++;
                    }
                    while (addedCount < points.Count);
                }
            }
            else
            {
                int index = 0;
                if (0 < this.polyface.Vertexs.Count)
                {
                    do
                    {
                        ValleLia.Math.Arc arc = default(ValleLia.Math.Arc);
                        if (PolyfaceSolid.TryGetArc(this.polyface, this.vertexTypeList, index, ref arc))
                        {
                            ValleLia.Math.Point middle = arc.Middle;
                            Point2D vertex = new Point2D(middle);
                            this.polyface.Vertexs[index] = vertex;
                        }
                        index++;
                    }
                    while (index < this.polyface.Vertexs.Count);
                }
            }
            GC.KeepAlive(this);
        }

        /// <summary>
        /// Normalizes by default.
        /// </summary>
        public void SetPoints(PointArray points)
        {
            this.SetPoints(points, true);
        }

        /// <summary>
        /// Lifts the outline into 3D at its own plane. The Lower and Upper variants give the same
        /// vertices projected onto the matching cap plane.
        /// </summary>
        public PointArray GetPoints()
        {
            PointArray points = this.polyface.GetPoints();
            GC.KeepAlive(this);
            return points;
        }

        public PointArray GetPointsOfLower()
        {
            PointArray points = this.polyface.GetPoints(this.PlaneOfLower);
            GC.KeepAlive(this);
            return points;
        }

        public PointArray GetPointsOfUpper()
        {
            PointArray points = this.polyface.GetPoints(this.PlaneOfUpper);
            GC.KeepAlive(this);
            return points;
        }

        public ValleLia.Math.Point GetPoint(int index)
        {
            ValleLia.Math.Point point = this.polyface.GetPoint(index);
            GC.KeepAlive(this);
            return point;
        }

        /// <summary>
        /// Lifts one vertex into 3D, then projects it onto the cap along the outline normal, not
        /// along the plane's own normal. So a tilted cap shifts points only in the sweep direction.
        /// </summary>
        public ValleLia.Math.Point GetPointOfLower(int index)
        {
            ValleLia.Math.Point from = this.polyface.GetPoint(index);
            GC.KeepAlive(this);
            ValleLia.Math.Point to = this.PlaneOfLower.Project(from, this.polyface.Normal);
            GC.KeepAlive(this);
            return to;
        }

        public ValleLia.Math.Point GetPointOfUpper(int index)
        {
            ValleLia.Math.Point from = this.polyface.GetPoint(index);
            GC.KeepAlive(this);
            ValleLia.Math.Point to = this.PlaneOfUpper.Project(from, this.polyface.Normal);
            GC.KeepAlive(this);
            return to;
        }

        /// <summary>
        /// Returns the stored vertex array itself. Adding or removing items through it leaves the
        /// vertex type list out of step.
        /// </summary>
        public Point2DArray GetVertexs()
        {
            Point2DArray vertexs = this.polyface.Vertexs;
            GC.KeepAlive(this);
            return vertexs;
        }

        /// <summary>
        /// Moves one vertex without changing its type. An Arc-typed vertex that ends up collinear
        /// with its neighbours becomes a plain corner until it is moved again.
        /// </summary>
        public void SetPoint(int index, ValleLia.Math.Point point)
        {
            this.polyface.SetPoint(index, point);
            GC.KeepAlive(this);
        }

        /// <summary>
        /// Every added point is typed Edge, so the type list stays the same length as the vertices.
        /// </summary>
        public void AddPoint(PointArray points)
        {
            this.polyface.AddPoint(points);
            int addedCount = 0;
            if (0 < points.Count)
            {
                do
                {
                    this.vertexTypeList.Add(PolyfaceSolidVertexType.Edge);
                    addedCount++;
                }
                while (addedCount < points.Count);
            }
            GC.KeepAlive(this);
        }

        public void AddPoint(ValleLia.Math.Point point)
        {
            this.polyface.AddPoint(point);
            this.vertexTypeList.Add(PolyfaceSolidVertexType.Edge);
            GC.KeepAlive(this);
        }

        /// <summary>
        /// All inserted types are the same value (Edge), so inserting each one at the same index
        /// gives the same list as inserting them in order.
        /// </summary>
        public void InsertPoint(int index, PointArray points)
        {
            this.polyface.InsertPoint(index, points);
            int addedCount = 0;
            if (0 < points.Count)
            {
                do
                {
                    this.vertexTypeList.Insert(index, PolyfaceSolidVertexType.Edge);
                    addedCount++;
                }
                while (addedCount < points.Count);
            }
            GC.KeepAlive(this);
        }

        public void InsertPoint(int index, ValleLia.Math.Point point)
        {
            this.polyface.InsertPoint(index, point);
            this.vertexTypeList.Insert(index, PolyfaceSolidVertexType.Edge);
            GC.KeepAlive(this);
        }

        /// <summary>
        /// Appends raw 2D vertices in the outline's frame, without lifting or projecting them. Each
        /// one gets an Edge type.
        /// </summary>
        public void AddVertex(Point2DArray vertexs)
        {
            this.polyface.Vertexs.Add(vertexs);
            int addedCount = 0;
            if (0 < vertexs.Count)
            {
                do
                {
                    this.vertexTypeList.Add(PolyfaceSolidVertexType.Edge);
                    addedCount++;
                }
                while (addedCount < vertexs.Count);
            }
            GC.KeepAlive(this);
        }

        public void AddVertex(Point2D vertex)
        {
            this.polyface.Vertexs.Add(vertex);
            this.vertexTypeList.Add(PolyfaceSolidVertexType.Edge);
            GC.KeepAlive(this);
        }

        public void InsertVertex(int index, Point2D vertex)
        {
            this.polyface.Vertexs.Insert(index, vertex);
            this.vertexTypeList.Insert(index, PolyfaceSolidVertexType.Edge);
            GC.KeepAlive(this);
        }

        /// <summary>
        /// Clears vertices and types together, so an empty solid still keeps the pairing rule.
        /// </summary>
        public void ClearVertexs()
        {
            this.polyface.Vertexs.Clear();
            this.vertexTypeList.Clear();
            GC.KeepAlive(this);
        }

        /// <summary>
        /// Removes a vertex and its type. The type entries on either side (wrapping at the ends)
        /// are first reset to Edge, so an arc that relied on the removed vertex as an endpoint
        /// turns into a plain corner.
        /// </summary>
        public void RemoveAtPoint(int index)
        {
            this.polyface.RemoveAtPoint(index);
            int previousIndex = index - 1;
            if (previousIndex < 0)
            {
                previousIndex = this.polyface.Vertexs.Count - 1;
            }
            if (this.vertexTypeList[previousIndex] != PolyfaceSolidVertexType.Edge)
            {
                this.vertexTypeList[previousIndex] = PolyfaceSolidVertexType.Edge;
            }
            int nextIndex = index + 1;
            if (nextIndex >= this.polyface.Vertexs.Count)
            {
                nextIndex = 0;
            }
            if (this.vertexTypeList[nextIndex] != PolyfaceSolidVertexType.Edge)
            {
                this.vertexTypeList[nextIndex] = PolyfaceSolidVertexType.Edge;
            }
            this.vertexTypeList.RemoveAt(index);
            GC.KeepAlive(this);
        }

        /// <summary>
        /// Moves only the listed vertices and leaves their types alone. An arc stays an arc as long
        /// as its three points remain non-collinear.
        /// </summary>
        public void MovePoint(List<int> moveIndex, ValleLia.Math.Point moveVector)
        {
            this.polyface.MovePoint(moveIndex, moveVector);
            GC.KeepAlive(this);
        }

        public void AdjustBasePoint()
        {
            this.polyface.AdjustBasePoint();
            GC.KeepAlive(this);
        }

        /// <summary>
        /// Normalizes the outline and keeps each vertex paired with its type. Arc vertices are
        /// first moved to their arc Middle, so the keys recorded next match those points. Types are
        /// then keyed by position, the outline is normalized, and each remaining vertex is given
        /// back its type. Vertices Polyface.Normalize creates or moves become Edge. Returns the
        /// result of Polyface.Normalize.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        public bool Normalize([MarshalAs(UnmanagedType.U1)] bool isRemovePricklePoint)
        {
            int arcIndex = 0;
            if (0 < this.polyface.Vertexs.Count)
            {
                do
                {
                    ValleLia.Math.Arc arc = default(ValleLia.Math.Arc);
                    if (PolyfaceSolid.TryGetArc(this.polyface, this.vertexTypeList, arcIndex, ref arc))
                    {
                        ValleLia.Math.Point middle = arc.Middle;
                        Point2D vertex = new Point2D(middle);
                        this.polyface.Vertexs[arcIndex] = vertex;
                    }
                    arcIndex++;
                }
                while (arcIndex < this.polyface.Vertexs.Count);
            }
            Dictionary<Point2D, PolyfaceSolidVertexType> dictionary = new Dictionary<Point2D, PolyfaceSolidVertexType>();
            int index = 0;
            if (0 < this.polyface.Vertexs.Count)
            {
                do
                {
                    Point2D item = this.polyface.Vertexs[index];
                    dictionary[item] = this.vertexTypeList[index];
                    index++;
                }
                while (index < this.polyface.Vertexs.Count);
            }
            bool reversed = this.polyface.Normalize(isRemovePricklePoint);
            List<PolyfaceSolidVertexType> list = new List<PolyfaceSolidVertexType>();
            foreach (Point2D vertex in this.polyface.Vertexs)
            {
                PolyfaceSolidVertexType edge = PolyfaceSolidVertexType.Edge;
                if (dictionary.TryGetValue(vertex, out edge))
                {
                    list.Add(edge);
                }
                else
                {
                    list.Add(PolyfaceSolidVertexType.Edge);
                }
            }
            this.vertexTypeList = list;
            return reversed;
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public bool Normalize()
        {
            return this.Normalize(false);
        }

        /// <summary>
        /// Area of the outline with arcs divided and openings removed. The outline is first checked
        /// for self-crossing after close points are merged in XY; a crossing outline reports 0.
        /// Otherwise each piece is split into triangles and their XY areas are summed. For a 10 by
        /// 10 square, DivideTriangle gives six indices, that is two triangles of area 50 each, so
        /// the result is 100.
        /// </summary>
        public double GetAreaSize(DivideSetting divideSetting)
        {
            List<bool> isArcEdgeFlags = null;
            PointArray vertexs = this.polyface.Vertexs.GetPointArray();
            vertexs.RemoveNearPointXY(true);
            if (vertexs.IsCrossAreaXY())
            {
                GC.KeepAlive(this);
                return 0.0;
            }
            isArcEdgeFlags = null;
            double area = 0.0;
            Polyface[] polyfaces = PolyfaceSolid.CreateArcAndOpeningDividedPolyfaces(divideSetting, this.polyface, this.vertexTypeList, this.OpeningList, ref isArcEdgeFlags);
            int index = 0;
            if (0 < polyfaces.Length)
            {
                do
                {
                    Polyface dividedPolyface = polyfaces[index];
                    // DivideTriangle returns three indices per triangle. The loop takes indices i,
                    // i+1 and i+2 and steps by 3, so trailing indices that do not make a full
                    // triple are ignored.
                    List<short> faceIndices = dividedPolyface.DivideTriangle();
                    int i = 0;
                    if (0 < (faceIndices.Count - 2))
                    {
                        do
                        {
                            PointArray triangle = new PointArray();
                            ValleLia.Math.Point point1 = dividedPolyface.Vertexs[faceIndices[i]];
                            triangle.Add(point1);
                            ValleLia.Math.Point point2 = dividedPolyface.Vertexs[faceIndices[i + 1]];
                            triangle.Add(point2);
                            ValleLia.Math.Point point3 = dividedPolyface.Vertexs[faceIndices[i + 2]];
                            triangle.Add(point3);
                            area += triangle.AreaXY();
                            i += 3;
                        }
                        while (i < (faceIndices.Count - 2));
                    }
                    index++;
                }
                while (index < polyfaces.Length);
            }
            GC.KeepAlive(this);
            return area;
        }

        /// <summary>
        /// Area of the outline times Depth. An area of 100 and a Depth of 5 give 500. The caps are
        /// not included, so tilted caps are ignored in the volume.
        /// </summary>
        public double GetVolumeSize(DivideSetting divideSetting)
        {
            double areaSize = this.GetAreaSize(divideSetting);
            return (this.Depth * areaSize);
        }

        /// <summary>
        /// Splits this solid into one solid per piece from CreateArcAndOpeningDividedPolyfaces.
        /// Each copy keeps the pen, hatch and plane settings, has no openings, and has only Edge
        /// vertices, because arcs are already points and openings are already cut.
        /// </summary>
        public PolyfaceSolid[] GetArcAndOpeningDividedPolyfaceSolids(DivideSetting divideSetting)
        {
            List<PolyfaceSolid> list = new List<PolyfaceSolid>();
            List<bool> isArcEdgeFlags = null;
            Polyface[] polyfaces = PolyfaceSolid.CreateArcAndOpeningDividedPolyfaces(divideSetting, this.polyface, this.vertexTypeList, this.OpeningList, ref isArcEdgeFlags);
            int index = 0;
            if (0 < polyfaces.Length)
            {
                do
                {
                    Polyface dividedPolyface = polyfaces[index];
                    // Clone copies the outline, openings and types first. The outline is then
                    // replaced by the piece itself, not a copy, and the openings and types are
                    // cleared and rebuilt to match that piece.
                    PolyfaceSolid polyfaceSolid = (PolyfaceSolid)this.Clone();
                    polyfaceSolid.polyface = dividedPolyface;
                    polyfaceSolid.OpeningList.Clear();
                    polyfaceSolid.vertexTypeList.Clear();
                    int vertexIndex = 0;
                    if (0 < dividedPolyface.Vertexs.Count)
                    {
                        do
                        {
                            polyfaceSolid.vertexTypeList.Add(PolyfaceSolidVertexType.Edge);
                            vertexIndex++;
                        }
                        while (vertexIndex < dividedPolyface.Vertexs.Count);
                    }
                    list.Add(polyfaceSolid);
                    index++;
                }
                while (index < polyfaces.Length);
            }
            PolyfaceSolid[] solidArray = list.ToArray();
            GC.KeepAlive(this);
            return solidArray;
        }

        /// <summary>
        /// Sends outline lines for one solid to a show target and a hide target. It also returns
        /// the divided pieces and the side-face mesh, which callers reuse for hatching and paint.
        /// There are three paths: a fast path with true arcs for a simple Z-aligned prism, closed
        /// outlines on both caps for a solid with almost no thickness, and otherwise the lines of
        /// the side-face mesh. It returns false only on the thin path when showItem is null.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        private static bool AddDrawItemToByMesh(DivideSetting divideSetting, IAddDrawItem showItem, IAddDrawItem hideItem, Polyface polyface, List<PolyfaceSolidVertexType> vtxTypeList, OpeningList openingList, Plane planeOfLower, Plane planeOfUpper, double scale, ValleLia.Math.Point offset, EnvelopeData envelopeData, [MarshalAs(UnmanagedType.U1)] bool hideRidgeline, [MarshalAs(UnmanagedType.U1)] bool notHideConnection, ref Polyface[] dividedPolyfaces, ref ValleLia.Math.Mesh sideFaceMesh)
        {
            // sideFaceMesh refers to the same mesh that is scaled and moved next. Callers
            // therefore get it already in output scale, which is why their hatch and paint code
            // scales cap points to match.
            ValleLia.Math.Mesh mesh = PolyfaceSolid.CreateMeshSideFace(divideSetting, polyface, vtxTypeList, openingList, planeOfLower, planeOfUpper, hideRidgeline, notHideConnection, ref dividedPolyfaces);
            sideFaceMesh = mesh;
            mesh.Scale(scale);
            mesh.Move((PointF)offset);
            // The fast path needs no openings, exactly one piece, and no opening-gate edges. Any
            // pair of edges that run back over each other rules it out.
            bool canUseFastPath = openingList.Count() == 0;
            if (canUseFastPath)
            {
                canUseFastPath = dividedPolyfaces.Length == 1;
                if (canUseFastPath)
                {
                    PointArray points = dividedPolyfaces[0].GetPoints();
                    HashSet<int> isOpeningGateIndexesOfLower = new HashSet<int>();
                    HashSet<int> isOpeningGateIndexesOfUpper = new HashSet<int>();
                    canUseFastPath = !PolyfaceSolid.CreateMesh_CreateIsOpeningGateIndexes(points, isOpeningGateIndexesOfLower, isOpeningGateIndexesOfUpper);
                }
            }
            bool isSameDirection = false;
            // The outline normal must also be parallel to both cap normals and to the Z axis. Then
            // the outline is drawn once, at a cap: the lower cap when the normal points along +Z,
            // otherwise the upper cap. planeBasePoint is the normal times Point.Valvavan of the
            // offset from the outline base to that cap's point.
            if (canUseFastPath && ValleLia.Math.Point.IsParallel(polyface.Normal, planeOfLower.Normal) && ValleLia.Math.Point.IsParallel(polyface.Normal, planeOfUpper.Normal))
            {
                ValleLia.Math.Point z = ValleLia.Math.Point.ZVector;
                if (z.IsParallel(polyface.Normal, ref isSameDirection))
                {
                    ValleLia.Math.Point planeBasePoint;
                    if (isSameDirection)
                    {
                        ValleLia.Math.Point left = planeOfLower.Point - polyface.Point;
                        planeBasePoint = polyface.Normal * ValleLia.Math.Point.Valvavan(left, polyface.Normal);
                    }
                    else
                    {
                        ValleLia.Math.Point right = planeOfUpper.Point - polyface.Point;
                        planeBasePoint = polyface.Normal * ValleLia.Math.Point.Valvavan(right, polyface.Normal);
                    }
                    List<PointArray> lines = new List<PointArray>();
                    List<ValleLia.Math.Arc> arcs = new List<ValleLia.Math.Arc>();
                    PointArray bedPoints = null;
                    int index = 0;
                    // The loop runs one step past the last vertex and wraps back to vertex 0. Open
                    // polylines therefore close on the first point, and an arc found again at that
                    // extra step is skipped so it is not emitted twice.
                    if (0 <= polyface.Vertexs.Count)
                    {
                        do
                        {
                            int vtxIndex = index;
                            if (index == polyface.Vertexs.Count)
                            {
                                vtxIndex = 0;
                            }
                            ValleLia.Math.Arc arc = default(ValleLia.Math.Arc);
                            if (PolyfaceSolid.TryGetArc(polyface, vtxTypeList, vtxIndex, ref arc))
                            {
                                if (index != polyface.Vertexs.Count)
                                {
                                    // A run of straight points is closed off before each arc, so
                                    // the output alternates polylines and arcs. The arc's start
                                    // vertex already ends the preceding run.
                                    if (bedPoints != null)
                                    {
                                        lines.Add(bedPoints);
                                        bedPoints = null;
                                    }
                                    Matrix tmat = Matrix.FromPlane(polyface.Normal, polyface.Vector);
                                    arc *= tmat;
                                    arc += polyface.Point;
                                    arc += planeBasePoint;
                                    arcs.Add(arc);
                                }
                            }
                            else
                            {
                                if (bedPoints == null)
                                {
                                    bedPoints = new PointArray();
                                }
                                ValleLia.Math.Point bedPoint = polyface.GetPoint(vtxIndex);
                                bedPoint += planeBasePoint;
                                bedPoints.Add(bedPoint);
                            }
                            index++;
                        }
                        while (index <= polyface.Vertexs.Count);
                    }
                    if (bedPoints != null)
                    {
                        lines.Add(bedPoints);
                    }
                    // Show and hide targets get the same lines, each scaled and moved separately.
                    // Only the show target is given envelopeData.
                    if (showItem != null)
                    {
                        foreach (PointArray linePoints in lines)
                        {
                            PointArray showPoints = linePoints.Clone();
                            showPoints.Scale(scale);
                            showPoints.Move(offset);
                            PointFArray line = new PointFArray();
                            foreach (ValleLia.Math.Point showPoint in showPoints)
                            {
                                line.Add((PointF)showPoint);
                            }
                            showItem.AddPolyline(line, false, envelopeData);
                        }
                        foreach (ValleLia.Math.Arc item in arcs)
                        {
                            ValleLia.Math.Arc showArc = item;
                            showArc.Scale(scale);
                            showArc.Move(offset);
                            showItem.AddArc(showArc, envelopeData);
                        }
                    }
                    if (hideItem != null)
                    {
                        foreach (PointArray linePoints in lines)
                        {
                            PointArray hidePoints = linePoints.Clone();
                            hidePoints.Scale(scale);
                            hidePoints.Move(offset);
                            PointFArray line = new PointFArray();
                            foreach (ValleLia.Math.Point hidePoint in hidePoints)
                            {
                                line.Add((PointF)hidePoint);
                            }
                            hideItem.AddPolyline(line, false);
                        }
                        foreach (ValleLia.Math.Arc item in arcs)
                        {
                            ValleLia.Math.Arc hideArc = item;
                            hideArc.Scale(scale);
                            hideArc.Move(offset);
                            hideItem.AddArc(hideArc);
                        }
                    }
                    return true;
                }
            }
            // Applies when both caps are parallel to the outline and lie within 0.002 of each
            // other along its normal. No side faces are drawn; each piece is outlined, closed, on
            // both caps. There is no hide output on this path.
            if (ValleLia.Math.Point.IsParallel(polyface.Normal, planeOfLower.Normal) && ValleLia.Math.Point.IsParallel(polyface.Normal, planeOfUpper.Normal) && Calc.IsNearZero(ValleLia.Math.Point.Valvavan(planeOfLower.Point - planeOfUpper.Point, polyface.Normal), 0.002))
            {
                if (showItem != null)
                {
                    int index = 0;
                    while (index < dividedPolyfaces.Length)
                    {
                        Polyface dividedPolyface = dividedPolyfaces[index];
                        PointArray lowerPoints = dividedPolyface.GetPoints(planeOfLower);
                        lowerPoints.Scale(scale);
                        lowerPoints.Move(offset);
                        PointFArray lowerLine = new PointFArray();
                        foreach (ValleLia.Math.Point lowerPoint in lowerPoints)
                        {
                            lowerLine.Add((PointF)lowerPoint);
                        }
                        showItem.AddPolyline(lowerLine, true, envelopeData);
                        PointArray upperPoints = dividedPolyface.GetPoints(planeOfUpper);
                        upperPoints.Scale(scale);
                        upperPoints.Move(offset);
                        PointFArray upperLine = new PointFArray();
                        foreach (ValleLia.Math.Point upperPoint in upperPoints)
                        {
                            upperLine.Add((PointF)upperPoint);
                        }
                        showItem.AddPolyline(upperLine, true, envelopeData);
                        index++;
                    }
                    return true;
                }
                return false;
            }
            // The general path: the mesh works out its own visible and hidden lines. A list is
            // created only when the matching target exists, so GetDrawLine gets null for an absent
            // target.
            List<PointFArray> showLines = null;
            List<PointFArray> hideLines = null;
            if (showItem != null)
            {
                showLines = new List<PointFArray>();
            }
            if (hideItem != null)
            {
                hideLines = new List<PointFArray>();
            }
            mesh.GetDrawLine(showLines, hideLines);
            if (showItem != null)
            {
                showItem.AddPolyline(showLines, envelopeData);
            }
            if (hideItem != null)
            {
                hideItem.AddPolyline(hideLines);
            }
            return true;
        }

        /// <summary>
        /// Builds the full closed mesh of the solid. It works on copies, reversed together with the
        /// type list when the outline is clockwise, because the face winding in the mesh builders
        /// depends on that direction. gap 0 leaves the cap planes where they are.
        /// </summary>
        public override ValleLia.Math.Mesh CreateMesh(DivideSetting divideSetting)
        {
            List<PolyfaceSolidVertexType> vtxTypeList;
            Polyface polyface = this.polyface.Clone();
            vtxTypeList = new List<PolyfaceSolidVertexType>();
            vtxTypeList.AddRange(this.vertexTypeList);
            if (polyface.Vertexs.IsClockwise())
            {
                polyface.Vertexs.Reverse();
                vtxTypeList.Reverse();
            }
            ValleLia.Math.Mesh mesh = PolyfaceSolid.CreateMesh(divideSetting, polyface, vtxTypeList, this.OpeningList, this.PlaneOfLower, this.PlaneOfUpper, this.HideRidgeline, this.NotHideConnection, 0.0);
            GC.KeepAlive(this);
            return mesh;
        }

        /// <summary>
        /// Builds one piece's closed mesh. Lower cap vertices are stored first and upper cap
        /// vertices after them, so upper index = lower index + lowerCount. Cap triangles are added
        /// as quads whose fourth corner repeats a third one, with that extra edge flagged NONE.
        /// Lower triangles are added in reverse order, so they wind opposite to the upper ones.
        /// Returns an empty mesh if either point array is null.
        /// </summary>
        private static ValleLia.Math.Mesh CreateMesh(ValleLia.Math.Point normalOfLower, PointArray pointsOfLower, ValleLia.Math.Point normalOfUpper, PointArray pointsOfUpper, List<short> faceIndices, List<short> endIndices, bool[] hideRidgelines)
        {
            ValleLia.Math.Mesh mesh = new ValleLia.Math.Mesh();
            if ((pointsOfLower != null) && (pointsOfUpper != null))
            {
                mesh.AddVertex(pointsOfLower);
                mesh.AddVertex(pointsOfUpper);
                short lowerCount = (short)pointsOfLower.Count;
                HashSet<int> isOpeningGateIndexesOfLower = new HashSet<int>();
                HashSet<int> isOpeningGateIndexesOfUpper = new HashSet<int>();
                // Only the lower outline is scanned for gates. The lower set is used for lower cap
                // edges and the upper set for upper cap edges. Boundary edges that begin at a gate
                // index are flagged NONE, so the cut running into an opening draws no line.
                PolyfaceSolid.CreateMesh_CreateIsOpeningGateIndexes(pointsOfLower, isOpeningGateIndexesOfLower, isOpeningGateIndexesOfUpper);
                // The loop starts at i=2 and steps by 3, reading indices i-2, i-1 and i. With six
                // indices, it runs for i=2 and i=5, that is two triangles.
                if (0 < (faceIndices.Count - 2))
                {
                    int i = 2;
                    do
                    {
                        ValleLia.Math.Mesh.FaceEdgeFlags fefA = CreateMesh_GetEdgeFlag(isOpeningGateIndexesOfLower, pointsOfLower.Count, faceIndices[i], faceIndices[i - 1]);
                        ValleLia.Math.Mesh.FaceEdgeFlags fefB = CreateMesh_GetEdgeFlag(isOpeningGateIndexesOfLower, pointsOfLower.Count, faceIndices[i - 1], faceIndices[i - 2]);
                        ValleLia.Math.Mesh.FaceEdgeFlags fefC = CreateMesh_GetEdgeFlag(isOpeningGateIndexesOfLower, pointsOfLower.Count, faceIndices[i - 2], faceIndices[i]);
                        mesh.AddFace(faceIndices[i], faceIndices[i - 1], faceIndices[i - 2], faceIndices[i - 2], fefA, fefB, ValleLia.Math.Mesh.FaceEdgeFlags.NONE, fefC);
                        i += 3;
                    }
                    while ((i - 2) < (faceIndices.Count - 2));
                }
                if (0 < (faceIndices.Count - 2))
                {
                    int i = 2;
                    do
                    {
                        ValleLia.Math.Mesh.FaceEdgeFlags fefD = CreateMesh_GetEdgeFlag(isOpeningGateIndexesOfUpper, pointsOfLower.Count, faceIndices[i - 2], faceIndices[i - 1]);
                        ValleLia.Math.Mesh.FaceEdgeFlags fefE = CreateMesh_GetEdgeFlag(isOpeningGateIndexesOfUpper, pointsOfLower.Count, faceIndices[i - 1], faceIndices[i]);
                        ValleLia.Math.Mesh.FaceEdgeFlags fefF = CreateMesh_GetEdgeFlag(isOpeningGateIndexesOfUpper, pointsOfLower.Count, faceIndices[i], faceIndices[i - 2]);
                        short index3 = (short)(faceIndices[i] + lowerCount);
                        short index2 = (short)(faceIndices[i] + lowerCount);
                        short index1 = (short)(faceIndices[i - 1] + lowerCount);
                        mesh.AddFace((short)(faceIndices[i - 2] + lowerCount), index1, index2, index3, fefD, fefE, ValleLia.Math.Mesh.FaceEdgeFlags.NONE, fefF);
                        i += 3;
                    }
                    while ((i - 2) < (faceIndices.Count - 2));
                }
                // Adds one side quad per vertex that has a following vertex (endIndex ≥ 0),
                // running lower, lower next, upper next, upper. The bottom and top edges are
                // always drawn (EF). Each vertical edge is hidden when its vertex's ridgeline is
                // marked hidden.
                short index = 0;
                if (0 < lowerCount)
                {
                    do
                    {
                        short endIndex = endIndices[index];
                        if (endIndex >= 0)
                        {
                            ValleLia.Math.Mesh.FaceEdgeFlags fefH = hideRidgelines[index] ? ValleLia.Math.Mesh.FaceEdgeFlags.NONE : ValleLia.Math.Mesh.FaceEdgeFlags.EF;
                            ValleLia.Math.Mesh.FaceEdgeFlags fefG = hideRidgelines[endIndex] ? ValleLia.Math.Mesh.FaceEdgeFlags.NONE : ValleLia.Math.Mesh.FaceEdgeFlags.EF;
                            mesh.AddFace(index, endIndex, (short)(endIndex + lowerCount), (short)(index + lowerCount), ValleLia.Math.Mesh.FaceEdgeFlags.EF, fefG, ValleLia.Math.Mesh.FaceEdgeFlags.EF, fefH);
                        }
                        index = (short)(index + 1);
                    }
                    while (index < lowerCount);
                }
                return mesh;
            }
            return mesh;
        }

        /// <summary>
        /// Builds the closed mesh from all pieces and merges it into one mesh. A nonzero gap first
        /// pushes the lower plane back along its normal and the upper plane forward along its own.
        /// The hidden-line pass uses this to build a slightly larger solid.
        /// </summary>
        private static ValleLia.Math.Mesh CreateMesh(DivideSetting divideSetting, Polyface polyface, List<PolyfaceSolidVertexType> vtxTypeList, OpeningList openingList, Plane planeOfLower, Plane planeOfUpper, [MarshalAs(UnmanagedType.U1)] bool hideRidgeline, [MarshalAs(UnmanagedType.U1)] bool notHideConnection, double gap)
        {
            Polyface[] dividedPolyfaces;
            List<bool> isArcEdgeFlags = null;
            ValleLia.Math.Mesh mesh2 = null;
            if (gap != 0.0)
            {
                planeOfLower.Point -= planeOfLower.Normal * gap;
                planeOfUpper.Point += planeOfUpper.Normal * gap;
            }
            dividedPolyfaces = PolyfaceSolid.CreateArcAndOpeningDividedPolyfaces(divideSetting, polyface, vtxTypeList, openingList, ref isArcEdgeFlags);
            int index = 0;
            if (0 < dividedPolyfaces.Length)
            {
                do
                {
                    Polyface f = dividedPolyfaces[index];
                    PointArray pointsOfLower = f.GetPoints(planeOfLower);
                    PointArray pointsOfUpper = f.GetPoints(planeOfUpper);
                    List<short> faceIndices = f.DivideTriangle();
                    List<short> endIndices = f.GetEndIndexOfLine(notHideConnection);
                    bool[] hideRidgelines = new bool[f.Vertexs.Count];
                    PolyfaceSolid.GetRidgelineParameter(f.GetPoints(), null, null, endIndices, isArcEdgeFlags, hideRidgeline, hideRidgelines, null);
                    ValleLia.Math.Mesh mesh = PolyfaceSolid.CreateMesh(planeOfLower.Normal, pointsOfLower, planeOfUpper.Normal, pointsOfUpper, faceIndices, endIndices, hideRidgelines);
                    // Later pieces are appended to the first mesh. SetupVertexIndex numbers their
                    // vertices, and every face index is shifted by the merged mesh's vertex count
                    // so far. Indices are passed as short, so the merged vertex count has to stay
                    // within that range.
                    if (mesh2 != null)
                    {
                        mesh.SetupVertexIndex();
                        int vertexOffset = mesh2.Vertexs.Count;
                        foreach (ValleLia.Math.Mesh.Vertex item in mesh.Vertexs)
                        {
                            mesh2.AddVertex(item.Point);
                        }
                        foreach (ValleLia.Math.Mesh.Face face in mesh.Faces)
                        {
                            ValleLia.Math.Mesh.Vertex[] vertexs = face.Vertexs;
                            int index3 = vertexs[3].index + vertexOffset;
                            int index2 = vertexs[2].index + vertexOffset;
                            int index1 = vertexs[1].index + vertexOffset;
                            int index0 = vertexs[0].index + vertexOffset;
                            mesh2.AddFace((short)index0, (short)index1, (short)index2, (short)index3, face.get_FaceEdgeFlag(0), face.get_FaceEdgeFlag(1), face.get_FaceEdgeFlag(2), face.get_FaceEdgeFlag(3));
                        }
                    }
                    else
                    {
                        mesh2 = mesh;
                    }
                    index++;
                }
                while (index < dividedPolyfaces.Length);
            }
            // An empty piece list still yields an empty mesh, not null, so callers can call mesh
            // methods on the result.
            if (mesh2 == null)
            {
                return new ValleLia.Math.Mesh();
            }
            return mesh2;
        }

        /// <summary>
        /// Flags a triangle edge only if it lies on the outline, meaning its two indices are
        /// neighbours, including the wrap from the last vertex to 0. With five vertices, edges
        /// (4,0) and (2,3) are boundary edges and get EF unless index1 is a gate, while (1,3) is an
        /// inner diagonal and gets NONE.
        /// </summary>
        private static ValleLia.Math.Mesh.FaceEdgeFlags CreateMesh_GetEdgeFlag(HashSet<int> isOpeningGateIndexes, int vertexCount, int index1, int index2)
        {
            if (((index1 == 0) && (index2 == (vertexCount - 1))) || (((index1 == (vertexCount - 1)) && (index2 == 0)) || (System.Math.Abs(index1 - index2) == 1)))
            {
                return isOpeningGateIndexes.Contains(index1) ? ValleLia.Math.Mesh.FaceEdgeFlags.NONE : ValleLia.Math.Mesh.FaceEdgeFlags.EF;
            }
            return ValleLia.Math.Mesh.FaceEdgeFlags.NONE;
        }

        /// <summary>
        /// Finds opening gates: edges that run back over an earlier edge, with each start near the
        /// other's end. This happens where a cut joins an opening to the outer loop. The end index
        /// of each edge in such a pair goes to the lower set and the start index to the upper set.
        /// Returns true when any pair is found.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        private static bool CreateMesh_CreateIsOpeningGateIndexes(PointArray points, HashSet<int> isOpeningGateIndexesOfLower, HashSet<int> isOpeningGateIndexesOfUpper)
        {
            List<Tuple<int, int, ValleLia.Math.Line>> list = new List<Tuple<int, int, ValleLia.Math.Line>>();
            int index = 0;
            if (0 < points.Count)
            {
                do
                {
                    int nextIndex = index + 1;
                    if (nextIndex == points.Count)
                    {
                        nextIndex = 0;
                    }
                    ValleLia.Math.Point endPoint = points[nextIndex];
                    ValleLia.Math.Point startPoint = points[index];
                    ValleLia.Math.Line line = new ValleLia.Math.Line(startPoint, endPoint);
                    Tuple<int, int, ValleLia.Math.Line> item = new Tuple<int, int, ValleLia.Math.Line>(index, nextIndex, line);
                    foreach (Tuple<int, int, ValleLia.Math.Line> current in list)
                    {
                        ValleLia.Math.Line currentLine = current.Item3;
                        ValleLia.Math.Line itemLine = item.Item3;
                        // Each new edge is tested against every earlier edge, so the scan costs
                        // time proportional to the square of the point count.
                        if (itemLine.S.IsNear(currentLine.E))
                        {
                            if (itemLine.E.IsNear(currentLine.S))
                            {
                                isOpeningGateIndexesOfLower.Add(current.Item2);
                                isOpeningGateIndexesOfLower.Add(item.Item2);
                                isOpeningGateIndexesOfUpper.Add(current.Item1);
                                isOpeningGateIndexesOfUpper.Add(item.Item1);
                            }
                        }
                    }
                    list.Add(item);
                    index++;
                }
                while (index < points.Count);
            }
            if ((isOpeningGateIndexesOfLower.Count == 0) && (isOpeningGateIndexesOfUpper.Count == 0))
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Only asks whether any gate exists; the index sets are thrown away.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        private static bool CreateMesh_CreateIsOpeningGateIndexes(PointArray points)
        {
            HashSet<int> isOpeningGateIndexesOfLower = new HashSet<int>();
            HashSet<int> isOpeningGateIndexesOfUpper = new HashSet<int>();
            return PolyfaceSolid.CreateMesh_CreateIsOpeningGateIndexes(points, isOpeningGateIndexesOfLower, isOpeningGateIndexesOfUpper);
        }

        /// <summary>
        /// Builds only the side quads of one piece, with no caps. A cap's edge gets ND instead of
        /// EF when that cap faces the Z axis: the lower cap when its normal Z is at most -0.001,
        /// the upper cap when its normal Z is at least 0.001. Vertical edges follow the
        /// hidden-ridgeline flags, as in CreateMesh.
        /// </summary>
        private static ValleLia.Math.Mesh CreateMeshSideFace(ValleLia.Math.Point normalOfLower, PointArray pointsOfLower, ValleLia.Math.Point normalOfUpper, PointArray pointsOfUpper, List<short> endIndices, bool[] hideRidglines)
        {
            short index;
            ValleLia.Math.Mesh mesh = new ValleLia.Math.Mesh();
            if ((pointsOfLower != null) && (pointsOfUpper != null))
            {
                mesh.AddVertex(pointsOfLower);
                mesh.AddVertex(pointsOfUpper);
                ValleLia.Math.Mesh.FaceEdgeFlags fefLower = ValleLia.Math.Mesh.FaceEdgeFlags.EF;
                if (normalOfLower.Z <= -0.001)
                {
                    fefLower = ValleLia.Math.Mesh.FaceEdgeFlags.ND;
                }
                ValleLia.Math.Mesh.FaceEdgeFlags fefUpper = ValleLia.Math.Mesh.FaceEdgeFlags.EF;
                if (normalOfUpper.Z >= 0.001)
                {
                    fefUpper = ValleLia.Math.Mesh.FaceEdgeFlags.ND;
                }
                short lowerCount = (short)pointsOfLower.Count;
                index = 0;
                if (0 < lowerCount)
                {
                    do
                    {
                        short endIndex = endIndices[index];
                        if (endIndex >= 0)
                        {
                            ValleLia.Math.Mesh.FaceEdgeFlags fefSrc = hideRidglines[index] ? ValleLia.Math.Mesh.FaceEdgeFlags.NONE : ValleLia.Math.Mesh.FaceEdgeFlags.EF;
                            ValleLia.Math.Mesh.FaceEdgeFlags fefTarget = hideRidglines[endIndex] ? ValleLia.Math.Mesh.FaceEdgeFlags.NONE : ValleLia.Math.Mesh.FaceEdgeFlags.EF;
                            mesh.AddFace(index, endIndex, (short)(endIndex + lowerCount), (short)(index + lowerCount), fefLower, fefTarget, fefUpper, fefSrc);
                        }
                        index = (short)(index + 1);
                    }
                    while (index < lowerCount);
                }
                return mesh;
            }
            return mesh;
        }

        /// <summary>
        /// Side-face counterpart of the divide-based CreateMesh. It also hands the divided pieces
        /// back so callers can hatch and paint the caps from the same pieces. Per-piece meshes are
        /// merged with the same index shifting.
        /// </summary>
        private static ValleLia.Math.Mesh CreateMeshSideFace(DivideSetting divideSetting, Polyface polyface, List<PolyfaceSolidVertexType> vtxTypeList, OpeningList openingList, Plane planeOfLower, Plane planeOfUpper, [MarshalAs(UnmanagedType.U1)] bool hideRidgeLine, [MarshalAs(UnmanagedType.U1)] bool notHideConnection, ref Polyface[] dividedPolyfaces)
        {
            List<bool> list = null;
            dividedPolyfaces = PolyfaceSolid.CreateArcAndOpeningDividedPolyfaces(divideSetting, polyface, vtxTypeList, openingList, ref list);
            ValleLia.Math.Mesh mesh2 = null;
            Polyface[] polyfaceArray = dividedPolyfaces;
            int index = 0;
            if (0 < polyfaceArray.Length)
            {
                do
                {
                    Polyface f = polyfaceArray[index];
                    PointArray pointsOfLower = f.GetPoints(planeOfLower);
                    PointArray pointsOfUpper = f.GetPoints(planeOfUpper);
                    List<short> endIndices = f.GetEndIndexOfLine(notHideConnection);
                    bool[] hideRidglines = new bool[f.Vertexs.Count];
                    PolyfaceSolid.GetRidgelineParameter(f.GetPoints(), null, null, endIndices, list, hideRidgeLine, hideRidglines, null);
                    ValleLia.Math.Mesh mesh = PolyfaceSolid.CreateMeshSideFace(planeOfLower.Normal, pointsOfLower, planeOfUpper.Normal, pointsOfUpper, endIndices, hideRidglines);
                    if (mesh2 != null)
                    {
                        mesh.SetupVertexIndex();
                        int vertexOffset = mesh2.Vertexs.Count;
                        foreach (ValleLia.Math.Mesh.Vertex item in mesh.Vertexs)
                        {
                            mesh2.AddVertex(item.Point);
                        }
                        foreach (ValleLia.Math.Mesh.Face face in mesh.Faces)
                        {
                            ValleLia.Math.Mesh.Vertex[] vertexs = face.Vertexs;
                            int index7 = vertexs[3].index + vertexOffset;
                            int index6 = vertexs[2].index + vertexOffset;
                            int index5 = vertexs[1].index + vertexOffset;
                            int index4 = vertexs[0].index + vertexOffset;
                            mesh2.AddFace((short)index4, (short)index5, (short)index6, (short)index7, face.get_FaceEdgeFlag(0), face.get_FaceEdgeFlag(1), face.get_FaceEdgeFlag(2), face.get_FaceEdgeFlag(3));
                        }
                    }
                    else
                    {
                        mesh2 = mesh;
                    }
                    index++;
                }
                while (index < polyfaceArray.Length);
            }
            if (mesh2 == null)
            {
                mesh2 = new ValleLia.Math.Mesh();
            }
            return mesh2;
        }

        /// <summary>
        /// Angle between the edge leaving vertex index and the edge after it, both followed through
        /// endIndices, in the units Point.Angle uses. If either step has no following vertex, it
        /// returns 180, which is above both hiding thresholds, so that ridgeline stays visible.
        /// </summary>
        private static double GetRidgelineAngle(PointArray pointsOfLower, List<short> endIndices, int index)
        {
            short index2 = endIndices[index];
            if (index2 < 0)
            {
                return 180.0;
            }
            short index3 = endIndices[index2];
            if (index3 < 0)
            {
                return 180.0;
            }
            ValleLia.Math.Point nextEdge = pointsOfLower[index3] - pointsOfLower[index2];
            ValleLia.Math.Point edge = pointsOfLower[index2] - pointsOfLower[index];
            return edge.Angle(nextEdge);
        }

        /// <summary>
        /// Normal for the shared vertical edge at endIndices[index]. It blends the normals of the
        /// two side faces meeting there, each weighted by its base edge length. With edges of
        /// length 3 and 1, the unit normals are weighted 0.75 and 0.25, then summed and normalized.
        /// Returns Point.Empty when either step has no following vertex.
        /// </summary>
        private static ValleLia.Math.Point GetLightSourceNormal(PointArray pointsOfLower, PointArray pointsOfUpper, List<short> endIndices, int index)
        {
            ValleLia.Math.Point empty = ValleLia.Math.Point.Empty;
            short index2 = endIndices[index];
            if (index2 < 0)
            {
                return empty;
            }
            short index3 = endIndices[index2];
            if (index3 < 0)
            {
                return empty;
            }
            ValleLia.Math.Point edge = pointsOfLower[index2] - pointsOfLower[index];
            ValleLia.Math.Point height = pointsOfUpper[index] - pointsOfLower[index];
            ValleLia.Math.Point normal = ValleLia.Math.Point.Cross(edge, height);
            ValleLia.Math.Point nextEdge = pointsOfLower[index3] - pointsOfLower[index2];
            ValleLia.Math.Point nextHeight = pointsOfUpper[index2] - pointsOfLower[index2];
            ValleLia.Math.Point nextNormal = ValleLia.Math.Point.Cross(nextEdge, nextHeight);
            double edgeLength = edge.Length();
            double nextEdgeLength = nextEdge.Length();
            double totalLength = nextEdgeLength + edgeLength;
            normal = normal.UnitVector() * (edgeLength / totalLength);
            nextNormal = nextNormal.UnitVector() * (nextEdgeLength / totalLength);
            empty = normal + nextNormal;
            return empty.UnitVector();
        }

        /// <summary>
        /// Marks the vertical edge at each vertex's following vertex as hidden when the corner is
        /// almost flat (angle near 0 within 0.001). It also marks it hidden when HideRidgeline is
        /// set and the angle is at most 30.001, or when the arc flags mark that point as inside an
        /// arc. Only the last two cases also store a blended normal when normalArray is given,
        /// which smooths shading across divided arcs.
        /// </summary>
        internal static void GetRidgelineParameter(PointArray pointsOfBase, PointArray pointsOfLower, PointArray pointsOfUpper, List<short> endIndices, List<bool> isArcEdgeFlags, [MarshalAs(UnmanagedType.U1)] bool hideRidgeLine, bool[] hideRidgelines, ValleLia.Math.Point[] normalArray)
        {
            int count = pointsOfBase.Count;
            int index = 0;
            if (0 < count)
            {
                do
                {
                    short endIndex = endIndices[index];
                    if ((endIndex >= 0) && (endIndices[endIndex] >= 0))
                    {
                        double ridgelineAngle = PolyfaceSolid.GetRidgelineAngle(pointsOfBase, endIndices, index);
                        if (Calc.IsNearZero(ridgelineAngle, 0.001))
                        {
                            hideRidgelines[endIndex] = true;
                        }
                        else if ((hideRidgeLine && (ridgelineAngle <= 30.001)) || ((isArcEdgeFlags != null) && isArcEdgeFlags[endIndex]))
                        {
                            hideRidgelines[endIndex] = true;
                            if (normalArray != null)
                            {
                                ValleLia.Math.Point lightSourceNormal = PolyfaceSolid.GetLightSourceNormal(pointsOfLower, pointsOfUpper, endIndices, index);
                                normalArray[endIndex] = lightSourceNormal;
                            }
                        }
                    }
                    index++;
                }
                while (index < count);
            }
        }

        /// <summary>
        /// Copies through Copy, so a clone carries its own outline, types and openings, not the
        /// source's lists.
        /// </summary>
        public override Primitive Clone()
        {
            PolyfaceSolid solid = new PolyfaceSolid();
            solid.Copy(this);
            return solid;
        }

        /// <summary>
        /// Copies pen, hatch, colour and ridgeline settings and both planes. It then copies the
        /// outline and refills the type list and openings from the source. Only base-class fields
        /// are copied when the source is not a PolyfaceSolid.
        /// </summary>
        public override void Copy(Primitive sourcePrimitive)
        {
            base.Copy(sourcePrimitive);
            PolyfaceSolid solid = sourcePrimitive as PolyfaceSolid;
            if (solid != null)
            {
                this.PenColor = solid.PenColor;
                this.PenWidth = solid.PenWidth;
                this.PenPattern = solid.PenPattern;
                this.HatchStyle = solid.HatchStyle;
                this.HatchPitch = solid.HatchPitch;
                this.HatchWidth = solid.HatchWidth;
                this.CGColor = solid.CGColor;
                this.HideRidgeline = solid.HideRidgeline;
                this.NotHideConnection = solid.NotHideConnection;
                this.PlaneOfLower = solid.PlaneOfLower;
                this.PlaneOfUpper = solid.PlaneOfUpper;
                this.polyface.Copy(solid.polyface);
                this.vertexTypeList.Clear();
                this.vertexTypeList.AddRange(solid.vertexTypeList);
                this.OpeningList.Clear();
                this.OpeningList.Copy(solid.OpeningList);
            }
            GC.KeepAlive(this);
        }

        /// <summary>
        /// Reads values stored under key-prefixed names, in the same scheme Write uses. The vertex
        /// count comes first, then X.i and Y.i pairs. A type is read for each loaded vertex, so the
        /// type list always ends up the same length as the outline.
        /// </summary>
        public override void Read(DictionaryReader reader, string key)
        {
            base.Read(reader, key);
            reader.ReadInt16(key + "PenColor", ref this.PenColor);
            reader.ReadInt16(key + "PenWidth", ref this.PenWidth);
            reader.ReadInt16(key + "PenPattern", ref this.PenPattern);
            reader.ReadInt16(key + "HatchStyle", ref this.HatchStyle);
            reader.ReadSingle(key + "HatchPitch", ref this.HatchPitch);
            reader.ReadInt16(key + "HatchWidth", ref this.HatchWidth);
            // The colour key is optional. Without it the colour comes from the pen's palette
            // entry, or 0 when PenColor is not an enabled index.
            if (!reader.ReadUInt32(key + "CGColor", ref this.CGColor))
            {
                int penColor = this.PenColor;
                if (Application.Colors.IsEnableIndex(penColor))
                {
                    this.CGColor = (uint)Application.Colors[penColor].Color.ToArgb();
                }
                else
                {
                    this.CGColor = 0;
                }
            }
            reader.ReadBoolean(key + "HideRidgeline", ref this.HideRidgeline);
            reader.ReadBoolean(key + "NotHideConnection", ref this.NotHideConnection);
            reader.ReadVector(key + "NormalOfLower", ref this.PlaneOfLower.Normal);
            reader.ReadPoint(key + "PointOfLower", ref this.PlaneOfLower.Point);
            reader.ReadVector(key + "NormalOfUpper", ref this.PlaneOfUpper.Normal);
            reader.ReadPoint(key + "PointOfUpper", ref this.PlaneOfUpper.Point);
            reader.ReadPoint(key + "Point", ref this.polyface.Point);
            reader.ReadVector(key + "Normal", ref this.polyface.Normal);
            reader.ReadVector(key + "Vector", ref this.polyface.Vector);
            string xKey = key + "X.";
            string yKey = key + "Y.";
            this.polyface.Vertexs.Clear();
            int count = 0;
            reader.ReadInt32(key + "Count", ref count);
            this.polyface.Vertexs.Capacity = count;
            Point2D vertex = new Point2D();
            int vertexIndex = 0;
            if (0 < count)
            {
                do
                {
                    reader.ReadDouble(xKey + vertexIndex, ref vertex.X);
                    reader.ReadDouble(yKey + vertexIndex, ref vertex.Y);
                    this.polyface.Vertexs.Add(vertex);
                    vertexIndex++;
                }
                while (vertexIndex < count);
            }
            this.vertexTypeList.Clear();
            int typeIndex = 0;
            if (0 < this.polyface.Vertexs.Count)
            {
                do
                {
                    PolyfaceSolidVertexType type = PolyfaceSolidVertexType.Edge;
                    // An absent or unreadable VertexType.i entry gives Edge, so data saved without
                    // types loads as a plain polygon.
                    if (!reader.ReadEnum<PolyfaceSolidVertexType>(key + "VertexType." + typeIndex, ref type))
                    {
                        type = PolyfaceSolidVertexType.Edge;
                    }
                    this.vertexTypeList.Add(type);
                    typeIndex++;
                }
                while (typeIndex < this.polyface.Vertexs.Count);
            }
            int openingCount = 0;
            reader.ReadInt32(key + "OpeningCount", ref openingCount);
            this.OpeningList.Clear();
            if (openingCount != 0)
            {
                this.OpeningList.SetCapacity(openingCount);
                int openingVertexCount = 0;
                int openingIndex = 0;
                if (0 < openingCount)
                {
                    do
                    {
                        string openingKey = key + "Opening." + openingIndex;
                        reader.ReadInt32(openingKey + ".VertexCount", ref openingVertexCount);
                        // A VertexCount of 1 marks a circular opening stored as a center and
                        // radius. Any other count is read as that many polygon points.
                        if (openingVertexCount == 1)
                        {
                            Point2D center = new Point2D();
                            double radius = 0.0;
                            reader.ReadDouble(openingKey + ".X.Center", ref center.X);
                            reader.ReadDouble(openingKey + ".Y.Center", ref center.Y);
                            reader.ReadDouble(openingKey + ".Radius", ref radius);
                            this.OpeningList.Add(center, radius);
                        }
                        else
                        {
                            Point2DArray array = new Point2DArray();
                            array.Capacity = openingVertexCount;
                            int pointIndex = 0;
                            if (0 < openingVertexCount)
                            {
                                do
                                {
                                    Point2D point = new Point2D();
                                    reader.ReadDouble(openingKey + ".X." + pointIndex, ref point.X);
                                    reader.ReadDouble(openingKey + ".Y." + pointIndex, ref point.Y);
                                    array.Add(point);
                                    pointIndex++;
                                }
                                while (pointIndex < openingVertexCount);
                            }
                            this.OpeningList.Add(array);
                        }
                        openingIndex++;
                    }
                    while (openingIndex < openingCount);
                }
            }
            GC.KeepAlive(this);
        }

        /// <summary>
        /// Writes every field under key-prefixed names that Read understands. Openings whose
        /// GetOpeningPoints2D is null are removed from this solid's list before the count is
        /// written, so Write changes the object it saves.
        /// </summary>
        public override void Write(DictionaryWriter writer, string key)
        {
            base.Write(writer, key);
            writer.WriteInt16(key + "PenColor", this.PenColor);
            writer.WriteInt16(key + "PenWidth", this.PenWidth);
            writer.WriteInt16(key + "PenPattern", this.PenPattern);
            writer.WriteInt16(key + "HatchStyle", this.HatchStyle);
            writer.WriteSingle(key + "HatchPitch", this.HatchPitch);
            writer.WriteInt16(key + "HatchWidth", this.HatchWidth);
            writer.WriteUInt32(key + "CGColor", this.CGColor);
            writer.WriteBoolean(key + "HideRidgeline", this.HideRidgeline);
            writer.WriteBoolean(key + "NotHideConnection", this.NotHideConnection);
            writer.WriteVector(key + "NormalOfLower", this.PlaneOfLower.Normal);
            writer.WritePoint(key + "PointOfLower", this.PlaneOfLower.Point);
            writer.WriteVector(key + "NormalOfUpper", this.PlaneOfUpper.Normal);
            writer.WritePoint(key + "PointOfUpper", this.PlaneOfUpper.Point);
            writer.WritePoint(key + "Point", this.polyface.Point);
            writer.WriteVector(key + "Normal", this.polyface.Normal);
            writer.WriteVector(key + "Vector", this.polyface.Vector);
            string xKey = key + "X.";
            string yKey = key + "Y.";
            writer.WriteInt32(key + "Count", this.polyface.Vertexs.Count);
            int vertexIndex = 0;
            if (0 < this.polyface.Vertexs.Count)
            {
                do
                {
                    Point2D vertex = this.polyface.Vertexs[vertexIndex];
                    writer.WriteDouble(xKey + vertexIndex, vertex.X);
                    vertex = this.polyface.Vertexs[vertexIndex];
                    writer.WriteDouble(yKey + vertexIndex, vertex.Y);
                    vertexIndex++;
                }
                while (vertexIndex < this.polyface.Vertexs.Count);
            }
            int typeIndex = 0;
            if (0 < this.vertexTypeList.Count)
            {
                do
                {
                    writer.WriteEnum<PolyfaceSolidVertexType>(key + "VertexType." + typeIndex, this.vertexTypeList[typeIndex]);
                    typeIndex++;
                }
                while (typeIndex < this.vertexTypeList.Count);
            }
            int count = this.OpeningList.Count();
            int index = 0;
            if (0 < count)
            {
                do
                {
                    // After a removal, index is stepped back and count reduced, so the opening
                    // that moved into this slot is checked on the next pass.
                    if (this.OpeningList.GetOpeningPoints2D(index) == null)
                    {
                        this.OpeningList.RemoveAt(index);
                        count--;
                        index--;
                    }
                    index++;
                }
                while (index < count);
            }
            int openingCount = this.OpeningList.Count();
            writer.WriteInt32(key + "OpeningCount", openingCount);
            int openingIndex = 0;
            if (0 < openingCount)
            {
                do
                {
                    string openingKey = key + "Opening." + openingIndex;
                    // Circles are written as center and radius from GetOpeningCircle with the
                    // outline's Vector and Normal, under VertexCount 1. Read uses that count to
                    // tell circles from polygons.
                    if (this.OpeningList.IsCircle(openingIndex))
                    {
                        Polyface polyface = this.polyface;
                        ValleLia.Math.Point normal = polyface.Normal;
                        ValleLia.Math.Point vector = polyface.Vector;
                        ValleLia.Math.Circle circle = this.OpeningList.GetOpeningCircle(openingIndex, vector, normal);
                        writer.WriteInt32(openingKey + ".VertexCount", 1);
                        writer.WriteDouble(openingKey + ".X.Center", circle.Center.X);
                        writer.WriteDouble(openingKey + ".Y.Center", circle.Center.Y);
                        writer.WriteDouble(openingKey + ".Radius", circle.Radius);
                    }
                    else
                    {
                        int openingVertexCount = this.OpeningList.GetOpeningPoints2D(openingIndex).Count;
                        writer.WriteInt32(openingKey + ".VertexCount", openingVertexCount);
                        int pointIndex = 0;
                        if (0 < openingVertexCount)
                        {
                            do
                            {
                                Point2D pointX = this.OpeningList.GetOpeningPoints2D(openingIndex)[pointIndex];
                                writer.WriteDouble(openingKey + ".X." + pointIndex, pointX.X);
                                Point2D pointY = this.OpeningList.GetOpeningPoints2D(openingIndex)[pointIndex];
                                writer.WriteDouble(openingKey + ".Y." + pointIndex, pointY.Y);
                                pointIndex++;
                            }
                            while (pointIndex < openingVertexCount);
                        }
                    }
                    openingIndex++;
                }
                while (openingIndex < openingCount);
            }
            GC.KeepAlive(this);
        }

        /// <summary>
        /// Adds the solid's lines, hatching and paint to a draw entity. It works on copies of the
        /// outline, types and planes, turned into the drawing surface's frame, with the outline
        /// made counterclockwise. AddDrawItemToByMesh must run first: the hatch and paint steps
        /// reuse the pieces and side-face mesh it returns.
        /// </summary>
        public override void AddDrawItemsToDrawEntity(DrawEntity drawEntity, IDrawingSurface drawingSurface, EnvelopeData envelopeData)
        {
            ValleLia.Math.Mesh mesh = null;
            Polyface[] dividedPolyfaces = null;
            Plane planeOfLower = this.PlaneOfLower;
            Plane planeOfUpper = this.PlaneOfUpper;
            Polyface rotatedPolyface = this.polyface.Clone();
            List<PolyfaceSolidVertexType> vtxTypeList = new List<PolyfaceSolidVertexType>();
            vtxTypeList.AddRange(this.vertexTypeList);
            if (rotatedPolyface.Vertexs.IsClockwise())
            {
                rotatedPolyface.Vertexs.Reverse();
                vtxTypeList.Reverse();
            }
            if (drawingSurface != null)
            {
                Matrix tmat = drawingSurface.TransformMatrix;
                planeOfLower.Rotate(tmat);
                tmat = drawingSurface.TransformMatrix;
                planeOfUpper.Rotate(tmat);
                tmat = drawingSurface.TransformMatrix;
                rotatedPolyface.Rotate(tmat);
            }
            GdiItem showItem = null;
            GdiItem hideItem = null;
            // The visible item is made only when the show part is not turned off, and either the
            // hidden-line pass is not finished, this solid is excluded from hidden lines, or its
            // show part is drawn hidden. The hidden item needs only NoneHidePart to be false.
            if (!this.NoneShowPart)
            {
                if (!drawEntity.FinishedHiddenLine || this.HL_NoneHiddenLine || this.HideShowPart)
                {
                    showItem = new GdiItem();
                    showItem.Hide = this.HideShowPart;
                    showItem.PenColor = this.PenColor;
                    showItem.PenWidth = this.PenWidth;
                    showItem.PenPattern = this.PenPattern;
                }
            }
            if (!this.NoneHidePart)
            {
                hideItem = new GdiItem();
                hideItem.Hide = true;
                hideItem.PenColor = this.PenColor;
                hideItem.PenWidth = this.PenWidth;
                hideItem.PenPattern = this.PenPattern;
            }
            DivideSetting modelDivideSetting = Calc.GetModelDivideSetting(drawingSurface.TransformScale);
            ValleLia.Math.Point offset = ValleLia.Math.Point.Empty;
            bool notHideConnection = this.NotHideConnection;
            bool hideRidgeline = this.HideRidgeline;
            AddDrawItemToByMesh(modelDivideSetting, showItem, hideItem, rotatedPolyface, vtxTypeList, this.OpeningList, planeOfLower, planeOfUpper, drawingSurface.TransformScale, offset, envelopeData, hideRidgeline, notHideConnection, ref dividedPolyfaces, ref mesh);
            if (showItem != null)
            {
                drawEntity.AddGdiItem(showItem);
            }
            if (hideItem != null)
            {
                drawEntity.AddGdiItem(hideItem);
            }
            // Hatch applies only to caps that face the Z axis (lower normal Z ≤ -0.001, upper
            // normal Z ≥ 0.001), plus the side mesh. Cap triangles are scaled by TransformScale to
            // match the side mesh, which AddDrawItemToByMesh has already scaled.
            if (!this.NoneShowPart && (this.HatchStyle != 0))
            {
                if (!drawEntity.FinishedHiddenLine || this.HL_NoneHiddenLine || this.HideShowPart)
                {
                    float hatchPitch = this.HatchPitch;
                    short hatchStyleIndex = this.HatchStyle;
                    HatchStyle hatchStyle = Application.HatchStyles.GetHatchStyle(hatchStyleIndex, hatchPitch);
                    if (hatchStyle != null)
                    {
                        GdiItem hatchItem = new GdiItem();
                        hatchItem.Hide = this.HideShowPart;
                        hatchItem.PenColor = this.PenColor;
                        hatchItem.PenWidth = (short)Primitive.GetDrawingHatchPenWidth(hatchStyle, this.HatchWidth);
                        hatchItem.PenPattern = 1;
                        if (planeOfLower.Normal.Z <= -0.001)
                        {
                            foreach (Polyface dividedPolyface in dividedPolyfaces)
                            {
                                PointArray points = dividedPolyface.GetPoints(planeOfLower);
                                List<short> faceIndices = dividedPolyface.DivideTriangle();
                                if (0 < (faceIndices.Count - 2))
                                {
                                    int i = 2;
                                    do
                                    {
                                        ValleLia.Math.Point point1 = points[faceIndices[i - 2]] * drawingSurface.TransformScale;
                                        ValleLia.Math.Point point2 = points[faceIndices[i - 1]] * drawingSurface.TransformScale;
                                        ValleLia.Math.Point point3 = points[faceIndices[i]] * drawingSurface.TransformScale;
                                        hatchItem.AddHatch(point1, point2, point3, point3, hatchStyle);
                                        i += 3;
                                    }
                                    while ((i - 2) < (faceIndices.Count - 2));
                                }
                            }
                        }
                        if (planeOfUpper.Normal.Z >= 0.001)
                        {
                            foreach (Polyface dividedPolyface in dividedPolyfaces)
                            {
                                PointArray points = dividedPolyface.GetPoints(planeOfUpper);
                                List<short> faceIndices = dividedPolyface.DivideTriangle();
                                if (0 < (faceIndices.Count - 2))
                                {
                                    int i = 2;
                                    do
                                    {
                                        ValleLia.Math.Point point1 = points[faceIndices[i - 2]] * drawingSurface.TransformScale;
                                        ValleLia.Math.Point point2 = points[faceIndices[i - 1]] * drawingSurface.TransformScale;
                                        ValleLia.Math.Point point3 = points[faceIndices[i]] * drawingSurface.TransformScale;
                                        hatchItem.AddHatch(point1, point2, point3, point3, hatchStyle);
                                        i += 3;
                                    }
                                    while ((i - 2) < (faceIndices.Count - 2));
                                }
                            }
                        }
                        hatchItem.AddHatch(mesh, hatchStyle);
                        drawEntity.AddGdiItem(hatchItem);
                    }
                }
            }
            // Paint uses the same cap facing test. Lower cap points are reversed first, so that
            // cap is wound the other way from the upper one.
            if (this.ShowPaint && !drawEntity.NonePaint)
            {
                FillItem fillItem = new FillItem();
                fillItem.PenColor = this.PenColor;
                fillItem.Alpha = this.AlphaPaint;
                fillItem.Always = this.AlwaysPaint;
                if (planeOfLower.Normal.Z <= -0.001)
                {
                    foreach (Polyface dividedPolyface in dividedPolyfaces)
                    {
                        PointArray points = dividedPolyface.GetPoints(planeOfLower);
                        points.Reverse();
                        points.Scale(drawingSurface.TransformScale);
                        fillItem.AddPolyline(points);
                    }
                }
                if (planeOfUpper.Normal.Z >= 0.001)
                {
                    foreach (Polyface dividedPolyface in dividedPolyfaces)
                    {
                        PointArray points = dividedPolyface.GetPoints(planeOfUpper);
                        points.Scale(drawingSurface.TransformScale);
                        fillItem.AddPolyline(points);
                    }
                }
                fillItem.AddMesh(mesh);
                drawEntity.AddFillItem(fillItem);
            }
            GC.KeepAlive(this);
        }

        public override void AddDrawItemsToDrawEntity(DrawEntity drawEntity, IDrawingSurface drawingSurface)
        {
            this.AddDrawItemsToDrawEntity(drawEntity, drawingSurface, null);
        }

        /// <summary>
        /// Adds a hidden-line item with the solid's visible lines, hatch lines and hide meshes. The
        /// lines are built by AddDrawItemToByMesh with a HiddenLine as the show target. The meshes
        /// come from the full closed mesh, with back faces deleted, unused vertices purged, and
        /// scaling to the surface.
        /// </summary>
        public override void AddHiddenItemsToHiddenEntity(HiddenEntity hiddenEntity, IDrawingSurface drawingSurface, EnvelopeData envelopeData)
        {
            ValleLia.Math.Mesh sideFaceMesh = null;
            Plane planeOfLower = this.PlaneOfLower;
            Plane planeOfUpper = this.PlaneOfUpper;
            Polyface rotatedPolyface = this.polyface.Clone();
            List<PolyfaceSolidVertexType> vtxTypeList = new List<PolyfaceSolidVertexType>();
            vtxTypeList.AddRange(this.vertexTypeList);
            if (rotatedPolyface.Vertexs.IsClockwise())
            {
                rotatedPolyface.Vertexs.Reverse();
                vtxTypeList.Reverse();
            }
            if (drawingSurface != null)
            {
                Matrix tmat = drawingSurface.TransformMatrix;
                planeOfLower.Rotate(tmat);
                tmat = drawingSurface.TransformMatrix;
                planeOfUpper.Rotate(tmat);
                tmat = drawingSurface.TransformMatrix;
                rotatedPolyface.Rotate(tmat);
            }
            HiddenEntityItem item = new HiddenEntityItem();
            item.HiddenLineInEntity = !this.HL_NotHiddenInEntity;
            item.HiddenLineInItem = true;
            item.Insulation = this.InsulationMesh;
            item.CrossLinePenColor = this.PenColor;
            item.CrossLinePenWidth = this.PenWidth;
            item.CrossLinePenPattern = this.PenPattern;
            DivideSetting modelDivideSetting = null;
            if (drawingSurface != null)
            {
                modelDivideSetting = Calc.GetModelDivideSetting(drawingSurface.TransformScale);
            }
            if (!this.NoneShowPart && !this.HideShowPart && !this.HL_NoneHiddenLine && !hiddenEntity.FinishedHiddenLine)
            {
                HiddenLine line = new HiddenLine();
                line.PenColor = this.PenColor;
                line.PenWidth = this.PenWidth;
                line.PenPattern = this.PenPattern;
                Polyface[] dividedPolyfaces = null;
                sideFaceMesh = null;
                ValleLia.Math.Point offset = ValleLia.Math.Point.Empty;
                bool notHideConnection = this.NotHideConnection;
                bool hideRidgeline = this.HideRidgeline;
                OpeningList openingList = this.OpeningList;
                // A HiddenLine is always passed as the show target here, and AddDrawItemToByMesh
                // returns false only when that target is null. So this always sets
                // HiddenLineInItem to true.
                item.HiddenLineInItem = PolyfaceSolid.AddDrawItemToByMesh(modelDivideSetting, line, null, rotatedPolyface, vtxTypeList, openingList, planeOfLower, planeOfUpper, drawingSurface.TransformScale, offset, envelopeData, hideRidgeline, notHideConnection, ref dividedPolyfaces, ref sideFaceMesh);
                item.HiddenLines.Add(line);
                short hatchStyleIndex = this.HatchStyle;
                if (hatchStyleIndex != 0)
                {
                    float hatchPitch = this.HatchPitch;
                    HatchStyle hatchStyle = Application.HatchStyles.GetHatchStyle(hatchStyleIndex, hatchPitch);
                    if (hatchStyle != null)
                    {
                        HiddenLine hatchLine = new HiddenLine();
                        hatchLine.PenColor = this.PenColor;
                        hatchLine.PenWidth = (short)Primitive.GetDrawingHatchPenWidth(hatchStyle, this.HatchWidth);
                        hatchLine.PenPattern = 1;
                        if (planeOfLower.Normal.Z <= -0.001)
                        {
                            foreach (Polyface dividedPolyface in dividedPolyfaces)
                            {
                                PointArray points = dividedPolyface.GetPoints(planeOfLower);
                                List<short> faceIndices = dividedPolyface.DivideTriangle();
                                if (0 < (faceIndices.Count - 2))
                                {
                                    int i = 2;
                                    do
                                    {
                                        ValleLia.Math.Point point1 = points[faceIndices[i - 2]] * drawingSurface.TransformScale;
                                        ValleLia.Math.Point point2 = points[faceIndices[i - 1]] * drawingSurface.TransformScale;
                                        ValleLia.Math.Point point3 = points[faceIndices[i]] * drawingSurface.TransformScale;
                                        hatchLine.AddHatch(point1, point2, point3, point3, hatchStyle);
                                        i += 3;
                                    }
                                    while ((i - 2) < (faceIndices.Count - 2));
                                }
                            }
                        }
                        if (planeOfUpper.Normal.Z >= 0.001)
                        {
                            foreach (Polyface dividedPolyface in dividedPolyfaces)
                            {
                                PointArray points = dividedPolyface.GetPoints(planeOfUpper);
                                List<short> faceIndices = dividedPolyface.DivideTriangle();
                                if (0 < (faceIndices.Count - 2))
                                {
                                    int i = 2;
                                    do
                                    {
                                        ValleLia.Math.Point point1 = points[faceIndices[i - 2]] * drawingSurface.TransformScale;
                                        ValleLia.Math.Point point2 = points[faceIndices[i - 1]] * drawingSurface.TransformScale;
                                        ValleLia.Math.Point point3 = points[faceIndices[i]] * drawingSurface.TransformScale;
                                        hatchLine.AddHatch(point1, point2, point3, point3, hatchStyle);
                                        i += 3;
                                    }
                                    while ((i - 2) < (faceIndices.Count - 2));
                                }
                            }
                        }
                        hatchLine.AddHatch(sideFaceMesh, hatchStyle);
                        item.HiddenLines.Add(hatchLine);
                    }
                }
            }
            // This closed mesh is built independently of any line output, so hide and cross-line
            // meshes exist even when the visible-line block above is skipped.
            ValleLia.Math.Mesh mesh = PolyfaceSolid.CreateMesh(modelDivideSetting, rotatedPolyface, vtxTypeList, this.OpeningList, planeOfLower, planeOfUpper, this.HideRidgeline, this.NotHideConnection, 0.0);
            mesh.DeleteBackFace();
            mesh.PurgeVertex();
            mesh.Scale(drawingSurface.TransformScale);
            if (!this.HL_NoneHideMesh)
            {
                item.HideMeshes.Add(mesh);
                if (!this.HL_NoneGapHideMesh)
                {
                    // With a positive entity gap, a second mesh is built with both caps pushed
                    // outward by that gap. It is added only to GapHideMeshes.
                    float gap = hiddenEntity.Gap;
                    if (gap > 0f)
                    {
                        ValleLia.Math.Mesh gapMesh = PolyfaceSolid.CreateMesh(modelDivideSetting, rotatedPolyface, vtxTypeList, this.OpeningList, planeOfLower, planeOfUpper, this.HideRidgeline, this.NotHideConnection, gap);
                        gapMesh.DeleteBackFace();
                        gapMesh.PurgeVertex();
                        gapMesh.Scale(drawingSurface.TransformScale);
                        item.GapHideMeshes.Add(gapMesh);
                    }
                }
            }
            // The same mesh object goes into every list its flag allows. A change made through one
            // list is seen in all of them.
            if (!this.HL_NoneCrossLineMesh)
            {
                item.CrossLineMeshes.Add(mesh);
            }
            if (!this.HL_NoneHideMeshInEntity)
            {
                item.HideMeshesInEntity.Add(mesh);
            }
            if (!this.HL_NoneCrossLineMeshInEntity)
            {
                item.CrossLineMeshesInEntity.Add(mesh);
            }
            hiddenEntity.Add(item);
            GC.KeepAlive(this);
        }

        public override void AddHiddenItemsToHiddenEntity(HiddenEntity hiddenEntity, IDrawingSurface drawingSurface)
        {
            this.AddHiddenItemsToHiddenEntity(hiddenEntity, drawingSurface, null);
        }

        public override void AddShadingItemsToShadingEntity(ShadingEntity shadingEntity, ShadingCreateSettings createSettings)
        {
            List<bool> isArcEdgeFlags = null;
            if (!this.NoneShowPart && !this.HideShowPart)
            {
                Polyface clonedPolyface = this.polyface.Clone();
                List<PolyfaceSolidVertexType> vtxTypeList = new List<PolyfaceSolidVertexType>();
                vtxTypeList.AddRange(this.vertexTypeList);
                if (clonedPolyface.Vertexs.IsClockwise())
                {
                    clonedPolyface.Vertexs.Reverse();
                    vtxTypeList.Reverse();
                }
                // Builds shading items for the solid using the global shading divide setting. Each
                // item holds both caps as triangles, side quads as two triangles each, and
                // optional edge lines. Nothing is added when the show part is turned off or
                // hidden.
                DivideSetting divideSetting = Application.ShadingSettings.DivideSetting;
                isArcEdgeFlags = null;
                Polyface[] polyfaces = PolyfaceSolid.CreateArcAndOpeningDividedPolyfaces(divideSetting, clonedPolyface, vtxTypeList, this.OpeningList, ref isArcEdgeFlags);
                // With openings, one shading item is made per piece, and no arc flags are passed,
                // because they were cleared when openings were cut. Without openings, the single
                // piece is used with its arc flags, so divided arcs shade smoothly.
                if (this.OpeningList.Count() != 0)
                {
                    foreach (Polyface dividedPolyface in polyfaces)
                    {
                        PointArray lowerPoints = dividedPolyface.GetPoints(this.PlaneOfLower);
                        PointArray upperPoints = dividedPolyface.GetPoints(this.PlaneOfUpper);
                        List<short> faceIndices = dividedPolyface.DivideTriangle();
                        ShadingItem item = new ShadingItem();
                        item.Color = this.CGColor;
                        item.AlphaType = this.ShadingAlphaType;
                        // The lower cap's normal is reversed so it points outward, away from the
                        // upper cap, when the plane normals point the same way.
                        ValleLia.Math.Point lowerNormal = this.PlaneOfLower.Normal;
                        lowerNormal.Reverse();
                        item.AddVertex(lowerPoints, lowerNormal);
                        item.AddVertex(upperPoints, this.PlaneOfUpper.Normal);
                        short vertexCount = (short)lowerPoints.Count;
                        int i = 0;
                        if (0 < (faceIndices.Count - 2))
                        {
                            do
                            {
                                item.AddTriangle(faceIndices[i + 2], faceIndices[i + 1], faceIndices[i]);
                                i += 3;
                            }
                            while (i < (faceIndices.Count - 2));
                        }
                        i = 0;
                        if (0 < (faceIndices.Count - 2))
                        {
                            do
                            {
                                short index3 = (short)(faceIndices[i + 2] + vertexCount);
                                short index2 = (short)(faceIndices[i + 1] + vertexCount);
                                item.AddTriangle((short)(faceIndices[i] + vertexCount), index2, index3);
                                i += 3;
                            }
                            while (i < (faceIndices.Count - 2));
                        }
                        List<short> endIndices = dividedPolyface.GetEndIndexOfLine(this.NotHideConnection);
                        bool[] hideRidgelines = new bool[vertexCount];
                        ValleLia.Math.Point[] normals = new ValleLia.Math.Point[vertexCount];
                        GetRidgelineParameter(dividedPolyface.GetPoints(), lowerPoints, upperPoints, endIndices, null, this.HideRidgeline, hideRidgelines, normals);
                        short sideIndex = (short)(vertexCount * 2);
                        int index = 0;
                        if (0 < vertexCount)
                        {
                            do
                            {
                                short endIndex = endIndices[index];
                                if (endIndex >= 0)
                                {
                                    item.AddVertex(lowerPoints[index], normals[index]);
                                    item.AddVertex(lowerPoints[endIndex], normals[endIndex]);
                                    item.AddVertex(upperPoints[endIndex], normals[endIndex]);
                                    item.AddVertex(upperPoints[index], normals[index]);
                                    short thirdIndex = (short)(sideIndex + 2);
                                    item.AddTriangle(sideIndex, (short)(sideIndex + 1), thirdIndex);
                                    short fourthIndex = (short)(sideIndex + 3);
                                    item.AddTriangle(thirdIndex, fourthIndex, sideIndex);
                                    // A vertical edge line is added only when edge lines are
                                    // wanted for this material and its ridgeline is not hidden.
                                    // Smoothed arcs and gentle corners therefore show no vertical
                                    // seams.
                                    if (createSettings.get_CreateEdgeLine(shadingEntity.MaterialType) && !hideRidgelines[index])
                                    {
                                        item.AddLine(sideIndex, fourthIndex);
                                    }
                                    sideIndex = (short)(sideIndex + 4);
                                }
                                index++;
                            }
                            while (index < vertexCount);
                        }
                        // Cap outline lines join each vertex to its following one, on the lower
                        // cap and again offset by n on the upper cap.
                        if (createSettings.get_CreateEdgeLine(shadingEntity.MaterialType))
                        {
                            index = 0;
                            if (0 < vertexCount)
                            {
                                do
                                {
                                    short endIndex = endIndices[index];
                                    if (endIndex >= 0)
                                    {
                                        item.AddLine((short)index, endIndex);
                                        item.AddLine((short)(vertexCount + index), (short)(vertexCount + endIndex));
                                    }
                                    index++;
                                }
                                while (index < vertexCount);
                            }
                        }
                        item.ReCalcNormal(true);
                        shadingEntity.Add(item);
                    }
                }
                else
                {
                    Polyface dividedPolyface = polyfaces[0];
                    PointArray lowerPoints = dividedPolyface.GetPoints(this.PlaneOfLower);
                    PointArray upperPoints = dividedPolyface.GetPoints(this.PlaneOfUpper);
                    List<short> faceIndices = dividedPolyface.DivideTriangle();
                    ShadingItem item = new ShadingItem();
                    item.Color = this.CGColor;
                    item.AlphaType = this.ShadingAlphaType;
                    ValleLia.Math.Point lowerNormal = this.PlaneOfLower.Normal;
                    lowerNormal.Reverse();
                    item.AddVertex(lowerPoints, lowerNormal);
                    item.AddVertex(upperPoints, this.PlaneOfUpper.Normal);
                    short vertexCount = (short)lowerPoints.Count;
                    int i = 0;
                    if (0 < (faceIndices.Count - 2))
                    {
                        do
                        {
                            item.AddTriangle(faceIndices[i + 2], faceIndices[i + 1], faceIndices[i]);
                            i += 3;
                        }
                        while (i < (faceIndices.Count - 2));
                    }
                    i = 0;
                    if (0 < (faceIndices.Count - 2))
                    {
                        do
                        {
                            short index3 = (short)(faceIndices[i + 2] + vertexCount);
                            short index2 = (short)(faceIndices[i + 1] + vertexCount);
                            item.AddTriangle((short)(faceIndices[i] + vertexCount), index2, index3);
                            i += 3;
                        }
                        while (i < (faceIndices.Count - 2));
                    }
                    List<short> endIndices = dividedPolyface.GetEndIndexOfLine(this.NotHideConnection);
                    bool[] hideRidgelines = new bool[vertexCount];
                    ValleLia.Math.Point[] normals = new ValleLia.Math.Point[vertexCount];
                    bool hideRidgeline = this.HideRidgeline;
                    GetRidgelineParameter(dividedPolyface.GetPoints(), lowerPoints, upperPoints, endIndices, isArcEdgeFlags, hideRidgeline, hideRidgelines, normals);
                    short sideIndex = (short)(vertexCount * 2);
                    int index = 0;
                    if (0 < vertexCount)
                    {
                        do
                        {
                            short endIndex = endIndices[index];
                            if (endIndex >= 0)
                            {
                                item.AddVertex(lowerPoints[index], normals[index]);
                                item.AddVertex(lowerPoints[endIndex], normals[endIndex]);
                                item.AddVertex(upperPoints[endIndex], normals[endIndex]);
                                item.AddVertex(upperPoints[index], normals[index]);
                                short thirdIndex = (short)(sideIndex + 2);
                                item.AddTriangle(sideIndex, (short)(sideIndex + 1), thirdIndex);
                                short fourthIndex = (short)(sideIndex + 3);
                                item.AddTriangle(thirdIndex, fourthIndex, sideIndex);
                                if (createSettings.get_CreateEdgeLine(shadingEntity.MaterialType) && !hideRidgelines[index])
                                {
                                    item.AddLine(sideIndex, fourthIndex);
                                }
                                sideIndex = (short)(sideIndex + 4);
                            }
                            index++;
                        }
                        while (index < vertexCount);
                    }
                    if (createSettings.get_CreateEdgeLine(shadingEntity.MaterialType))
                    {
                        index = 0;
                        if (0 < vertexCount)
                        {
                            do
                            {
                                short endIndex = endIndices[index];
                                if (endIndex >= 0)
                                {
                                    item.AddLine((short)index, endIndex);
                                    item.AddLine((short)(index + vertexCount), (short)(endIndex + vertexCount));
                                }
                                index++;
                            }
                            while (index < vertexCount);
                        }
                    }
                    item.ReCalcNormal(true);
                    shadingEntity.Add(item);
                }
                GC.KeepAlive(this);
            }
        }

        /// <summary>
        /// Turns this solid into 2D primitives at the given scale and offset. A scaled and moved
        /// copy is first tested against the settings' range, and a solid wholly outside it yields
        /// an empty list. Lines and hatch come from PrimitiveCreator targets filled the same way as
        /// on screen. Each primitive is then exploded again.
        /// </summary>
        public PrimitiveList Explode2D(Explode2DSettings explode2DSettings, DivideSetting divideSetting, EnvelopeData envelopeData, double scale, ValleLia.Math.Point offset)
        {
            PrimitiveList list = new PrimitiveList();
            Polyface[] dividedPolyfaces = null;
            ValleLia.Math.Mesh mesh = null;
            PolyfaceSolid solid = (PolyfaceSolid)this.Clone();
            solid.Scale(scale);
            solid.Move(offset);
            Box box = solid.GetBoundingBox();
            if (explode2DSettings.Range.Contains3D(box) != ValleLia.Math.Rectangle.ContainsRes.OUT)
            {
                dividedPolyfaces = null;
                mesh = null;
                if (!this.NoneShowPart && !this.HideShowPart && !explode2DSettings.PaintOnly)
                {
                    if (!explode2DSettings.FinishedHiddenLine || this.HL_NoneHiddenLine)
                    {
                        PrimitiveCreator creator = new PrimitiveCreator();
                        creator.PenColor = this.PenColor;
                        creator.PenWidth = this.PenWidth;
                        creator.PenPattern = this.PenPattern;
                        // The unscaled outline and planes are passed with scale and offset, and
                        // AddDrawItemToByMesh applies them to lines and to the side mesh. That is
                        // why the hatch triangles below are scaled and moved by hand.
                        PolyfaceSolid.AddDrawItemToByMesh(divideSetting, creator, null, this.polyface, this.vertexTypeList, this.OpeningList, this.PlaneOfLower, this.PlaneOfUpper, scale, offset, envelopeData, this.HideRidgeline, this.NotHideConnection, ref dividedPolyfaces, ref mesh);
                        foreach (Primitive primitive in creator.List)
                        {
                            primitive.HL_NoneHiddenLine = this.HL_NoneHiddenLine;
                            list.AddRange(primitive.Explode2D(explode2DSettings, (EnvelopeData)null));
                        }
                        short hatchStyleIndex = this.HatchStyle;
                        if (hatchStyleIndex != 0)
                        {
                            float hatchPitch = this.HatchPitch;
                            HatchStyle hatchStyle = Application.HatchStyles.GetHatchStyle(hatchStyleIndex, hatchPitch);
                            if (hatchStyle != null)
                            {
                                PrimitiveCreator hatchCreator = new PrimitiveCreator();
                                hatchCreator.PenColor = this.PenColor;
                                hatchCreator.PenWidth = (short)Primitive.GetDrawingHatchPenWidth(hatchStyle, this.HatchWidth);
                                hatchCreator.PenPattern = 1;
                                if (this.PlaneOfLower.Normal.Z <= -0.001)
                                {
                                    foreach (Polyface dividedPolyface in dividedPolyfaces)
                                    {
                                        PointArray points = dividedPolyface.GetPoints(this.PlaneOfLower);
                                        List<short> faceIndices = dividedPolyface.DivideTriangle();
                                        if (0 < (faceIndices.Count - 2))
                                        {
                                            int i = 2;
                                            do
                                            {
                                                ValleLia.Math.Point point1 = (points[faceIndices[i - 2]] * scale) + offset;
                                                ValleLia.Math.Point point2 = (points[faceIndices[i - 1]] * scale) + offset;
                                                ValleLia.Math.Point point3 = (points[faceIndices[i]] * scale) + offset;
                                                hatchCreator.AddHatch(point1, point2, point3, point3, hatchStyle);
                                                i += 3;
                                            }
                                            while ((i - 2) < (faceIndices.Count - 2));
                                        }
                                    }
                                }
                                if (this.PlaneOfUpper.Normal.Z >= 0.001)
                                {
                                    foreach (Polyface dividedPolyface in dividedPolyfaces)
                                    {
                                        PointArray points = dividedPolyface.GetPoints(this.PlaneOfUpper);
                                        List<short> faceIndices = dividedPolyface.DivideTriangle();
                                        if (0 < (faceIndices.Count - 2))
                                        {
                                            int i = 2;
                                            do
                                            {
                                                ValleLia.Math.Point point1 = (points[faceIndices[i - 2]] * scale) + offset;
                                                ValleLia.Math.Point point2 = (points[faceIndices[i - 1]] * scale) + offset;
                                                ValleLia.Math.Point point3 = (points[faceIndices[i]] * scale) + offset;
                                                hatchCreator.AddHatch(point1, point2, point3, point3, hatchStyle);
                                                i += 3;
                                            }
                                            while ((i - 2) < (faceIndices.Count - 2));
                                        }
                                    }
                                }
                                hatchCreator.AddHatch(mesh, hatchStyle);
                                foreach (Primitive hatchPrimitive in hatchCreator.List)
                                {
                                    hatchPrimitive.HL_NoneHiddenLine = this.HL_NoneHiddenLine;
                                    list.AddRange(hatchPrimitive.Explode2D(explode2DSettings, (EnvelopeData)null));
                                }
                            }
                        }
                    }
                }
                // Paint is produced when the solid shows paint and either paint is not turned off
                // or it always paints. Paint-only settings still skip a solid that always paints;
                // for example PaintOnly with AlwaysPaint yields no paint here.
                if (this.ShowPaint)
                {
                    if (!explode2DSettings.NonePaint || this.AlwaysPaint)
                    {
                        if (!explode2DSettings.PaintOnly || !this.AlwaysPaint)
                        {
                            PrimitiveCreator paintCreator = new PrimitiveCreator();
                            paintCreator.PenColor = this.PenColor;
                            paintCreator.AlphaPaint = this.AlphaPaint;
                            paintCreator.AlwaysPaint = this.AlwaysPaint;
                            // The pieces and side mesh are built here only if the line step did
                            // not already build them.
                            if ((dividedPolyfaces == null) || (mesh == null))
                            {
                                PolyfaceSolid.AddDrawItemToByMesh(divideSetting, paintCreator, null, this.polyface, this.vertexTypeList, this.OpeningList, this.PlaneOfLower, this.PlaneOfUpper, scale, offset, envelopeData, this.HideRidgeline, this.NotHideConnection, ref dividedPolyfaces, ref mesh);
                            }
                            if (this.PlaneOfLower.Normal.Z <= -0.001)
                            {
                                foreach (Polyface dividedPolyface in dividedPolyfaces)
                                {
                                    PointArray points = dividedPolyface.GetPoints(this.PlaneOfLower);
                                    points.Reverse();
                                    points.Scale(scale);
                                    points.Move(offset);
                                    paintCreator.AddPaint(points);
                                }
                            }
                            if (this.PlaneOfUpper.Normal.Z >= 0.001)
                            {
                                foreach (Polyface dividedPolyface in dividedPolyfaces)
                                {
                                    PointArray points = dividedPolyface.GetPoints(this.PlaneOfUpper);
                                    points.Scale(scale);
                                    points.Move(offset);
                                    paintCreator.AddPaint(points);
                                }
                            }
                            paintCreator.AddPaint(mesh);
                            foreach (Primitive paintPrimitive in paintCreator.List)
                            {
                                list.AddRange(paintPrimitive.Explode2D(explode2DSettings, (EnvelopeData)null));
                            }
                        }
                    }
                }
            }
            GC.KeepAlive(this);
            return list;
        }

        /// <summary>
        /// Turns a copy into the surface's frame, then explodes it with the surface's scale, offset
        /// and a divide setting derived from that scale. This solid is not changed.
        /// </summary>
        public override PrimitiveList Explode2D(Explode2DSettings explode2DSettings, IDrawingSurface drawingSurface, EnvelopeData envelopeData)
        {
            PolyfaceSolid solid = (PolyfaceSolid)this.Clone();
            Matrix tmat = drawingSurface.TransformMatrix;
            solid.Rotate(tmat);
            DivideSetting modelDivideSetting = Calc.GetModelDivideSetting(drawingSurface.TransformScale);
            ValleLia.Math.Point offset = drawingSurface.TransformOffset;
            PrimitiveList list = solid.Explode2D(explode2DSettings, modelDivideSetting, envelopeData, drawingSurface.TransformScale, offset);
            GC.KeepAlive(this);
            return list;
        }

        /// <summary>
        /// Adds snap points and lines. The outline base point and every vertex are projected onto
        /// both caps, and the two base projections get a midpoint. Each valid arc is added on both
        /// caps, with only its center projected. Straight sides add their lower and upper edges and
        /// the vertical edge at the current vertex.
        /// </summary>
        public override void AddSearchPoints(SearchPoints searchPoints, IDrawingSurface drawingSurface)
        {
            ValleLia.Math.Point lowerBasePoint = this.PlaneOfLower.Project(this.polyface.Point);
            ValleLia.Math.Point upperBasePoint = this.PlaneOfUpper.Project(this.polyface.Point);
            searchPoints.AddPrimitivePoint(lowerBasePoint, drawingSurface);
            searchPoints.AddPrimitivePoint(upperBasePoint, drawingSurface);
            ValleLia.Math.Point middlePoint = (lowerBasePoint + upperBasePoint) * 0.5;
            searchPoints.AddPrimitivePoint(middlePoint, drawingSurface);
            int index = 0;
            if (0 < this.polyface.Vertexs.Count)
            {
                do
                {
                    ValleLia.Math.Point vertexPoint = this.polyface.GetPoint(index);
                    ValleLia.Math.Point lowerPoint = this.PlaneOfLower.Project(vertexPoint);
                    searchPoints.AddPrimitivePoint(lowerPoint, drawingSurface);
                    ValleLia.Math.Point upperPoint = this.PlaneOfUpper.Project(vertexPoint);
                    searchPoints.AddPrimitivePoint(upperPoint, drawingSurface);
                    index++;
                }
                while (index < this.polyface.Vertexs.Count);
            }
            index = 0;
            if (0 < this.polyface.Vertexs.Count)
            {
                do
                {
                    ValleLia.Math.Arc arc = default(ValleLia.Math.Arc);
                    if (PolyfaceSolid.TryGetArc(this.polyface, this.vertexTypeList, index, ref arc))
                    {
                        Polyface polyface = this.polyface;
                        Matrix tmat = Matrix.FromPlane(polyface.Normal, polyface.Vector);
                        arc *= tmat;
                        arc += this.polyface.Point;
                        ValleLia.Math.Arc lowerArc = arc;
                        ValleLia.Math.Point lowerCenter = this.PlaneOfLower.Project(arc.Center);
                        lowerArc.Center = lowerCenter;
                        searchPoints.AddPrimitiveLine(lowerArc, drawingSurface);
                        ValleLia.Math.Arc upperArc = arc;
                        ValleLia.Math.Point upperCenter = this.PlaneOfUpper.Project(arc.Center);
                        upperArc.Center = upperCenter;
                        searchPoints.AddPrimitiveLine(upperArc, drawingSurface);
                    }
                    else
                    {
                        // A straight edge is added only when the previous vertex is not a valid
                        // arc. Otherwise that edge is already covered by the arc, which ends at
                        // this vertex.
                        int previousIndex = index - 1;
                        if (previousIndex < 0)
                        {
                            previousIndex = this.polyface.Vertexs.Count - 1;
                        }
                        ValleLia.Math.Arc previousArc = default(ValleLia.Math.Arc);
                        if (!PolyfaceSolid.TryGetArc(this.polyface, this.vertexTypeList, previousIndex, ref previousArc))
                        {
                            ValleLia.Math.Point currentPoint = this.polyface.GetPoint(index);
                            ValleLia.Math.Point currentLower = this.PlaneOfLower.Project(currentPoint);
                            ValleLia.Math.Point currentUpper = this.PlaneOfUpper.Project(currentPoint);
                            ValleLia.Math.Point previousPoint = this.polyface.GetPoint(previousIndex);
                            ValleLia.Math.Point previousLower = this.PlaneOfLower.Project(previousPoint);
                            ValleLia.Math.Point previousUpper = this.PlaneOfUpper.Project(previousPoint);
                            searchPoints.AddPrimitiveLine(previousLower, currentLower, drawingSurface);
                            searchPoints.AddPrimitiveLine(previousUpper, currentUpper, drawingSurface);
                            searchPoints.AddPrimitiveLine(currentLower, currentUpper, drawingSurface);
                        }
                    }
                    index++;
                }
                while (index < this.polyface.Vertexs.Count);
            }
            GC.KeepAlive(this);
        }

        /// <summary>
        /// Runs the full drawing path into a throwaway GdiItem. Its only use is the envelopeData
        /// that AddDrawItemToByMesh fills; the lines themselves are discarded.
        /// </summary>
        public override void CheckEnvelopeData(IDrawingSurface drawingSurface, EnvelopeData envelopeData)
        {
            ValleLia.Math.Point offset = ValleLia.Math.Point.Empty;
            Polyface[] dividedPolyfaces = null;
            ValleLia.Math.Mesh mesh = null;
            Plane planeOfLower = this.PlaneOfLower;
            Plane planeOfUpper = this.PlaneOfUpper;
            Polyface polyface = this.polyface.Clone();
            List<PolyfaceSolidVertexType> list = new List<PolyfaceSolidVertexType>();
            list.AddRange(this.vertexTypeList);
            if (polyface.Vertexs.IsClockwise())
            {
                polyface.Vertexs.Reverse();
                list.Reverse();
            }
            if (drawingSurface != null)
            {
                Matrix tmat = drawingSurface.TransformMatrix;
                planeOfLower.Rotate(tmat);
                tmat = drawingSurface.TransformMatrix;
                planeOfUpper.Rotate(tmat);
                tmat = drawingSurface.TransformMatrix;
                polyface.Rotate(tmat);
            }
            GdiItem item = new GdiItem();
            item.Hide = this.HideShowPart;
            item.PenColor = this.PenColor;
            item.PenWidth = this.PenWidth;
            item.PenPattern = this.PenPattern;
            DivideSetting modelDivideSetting = Calc.GetModelDivideSetting(drawingSurface.TransformScale);
            bool notHideConnection = this.NotHideConnection;
            bool hideRidgeline = this.HideRidgeline;
            OpeningList openingList = this.OpeningList;
            PolyfaceSolid.AddDrawItemToByMesh(modelDivideSetting, item, null, polyface, list, openingList, planeOfLower, planeOfUpper, drawingSurface.TransformScale, offset, envelopeData, hideRidgeline, notHideConnection, ref dividedPolyfaces, ref mesh);
            GC.KeepAlive(this);
        }

        /// <summary>
        /// Move, Rotate and Scale apply to the outline and both cap planes together, so the caps
        /// keep the same place relative to the outline.
        /// </summary>
        public override void Move(ValleLia.Math.Point vector)
        {
            this.polyface.Move(vector);
            this.PlaneOfLower.Move(vector);
            this.PlaneOfUpper.Move(vector);
            GC.KeepAlive(this);
        }

        public override void Rotate(Matrix mat)
        {
            this.polyface.Rotate(mat);
            this.PlaneOfLower.Rotate(mat);
            this.PlaneOfUpper.Rotate(mat);
            GC.KeepAlive(this);
        }

        public override void Scale(double scale)
        {
            this.polyface.Scale(scale);
            this.PlaneOfLower.Scale(scale);
            this.PlaneOfUpper.Scale(scale);
            GC.KeepAlive(this);
        }

        /// <summary>
        /// Mirrors the outline and both planes. The type list is reversed as well, because it must
        /// stay index-paired with Vertexs for arcs to stay on the right vertices.
        /// </summary>
        public override void Reverse([MarshalAs(UnmanagedType.U1)] bool x, [MarshalAs(UnmanagedType.U1)] bool y, [MarshalAs(UnmanagedType.U1)] bool z)
        {
            this.polyface.Reverse(x, y, z);
            this.PlaneOfLower.Reverse(x, y, z);
            this.PlaneOfUpper.Reverse(x, y, z);
            this.vertexTypeList.Reverse();
            GC.KeepAlive(this);
        }

        /// <summary>
        /// Builds a Box aligned with the outline's range rectangle. The four rectangle corners are
        /// projected along the range normal onto each cap and moved into the plane's frame, where Z
        /// runs along the normal. AddZSort keeps them sorted by Z, so the first and last give the
        /// depth. The center is then moved along the normal to the first point's Z.
        /// </summary>
        public override Box GetBoundingBox()
        {
            ValleLia.Math.Rectangle range = this.polyface.GetRange();
            Box box = new Box();
            box.Normal = range.Normal;
            box.Vector = range.Vector;
            box.Width = range.Width;
            box.Height = range.Height;
            box.Center = range.Center;
            Matrix matrix = Matrix.ToPlane(box.Normal, box.Vector);
            PointArray array = new PointArray();
            int edgeIndex = 0;
            do
            {
                ValleLia.Math.Point edge = range.get_Edge(edgeIndex);
                ValleLia.Math.Point lowerPoint = this.PlaneOfLower.Project(edge, range.Normal) * matrix;
                array.AddZSort(lowerPoint);
                ValleLia.Math.Point upperPoint = this.PlaneOfUpper.Project(edge, range.Normal) * matrix;
                array.AddZSort(upperPoint);
                edgeIndex++;
            }
            while (edgeIndex < 4);
            ValleLia.Math.Point center = box.Center * matrix;
            ValleLia.Math.Point first = array[0];
            ValleLia.Math.Point last = array[array.Count - 1];
            box.Depth = System.Math.Abs(first.Z - last.Z);
            ValleLia.Math.Point shift = box.Normal * (first.Z - center.Z);
            box.Center += shift;
            GC.KeepAlive(this);
            return box;
        }

        /// <summary>
        /// The bounding box rebuilt by GetSameBoxforBeamCase with the world Z axis.
        /// </summary>
        public Box GetBeamBox()
        {
            ValleLia.Math.Point zVector;
            Box range = this.GetBoundingBox();
            zVector = ValleLia.Math.Point.ZVector;
            Box box2 = range.GetSameBoxforBeamCase(zVector);
            GC.KeepAlive(this);
            return box2;
        }

        /// <summary>
        /// Exposes settings, planes, frame and vertex coordinates under key-prefixed names. The
        /// vertex count, vertex types and openings are not included.
        /// </summary>
        public override void GetParameter(string targetName, SettingsProvider parameter)
        {
            parameter.SetValue<short>(targetName + "PenColor", this.PenColor);
            parameter.SetValue<short>(targetName + "PenWidth", this.PenWidth);
            parameter.SetValue<short>(targetName + "PenPattern", this.PenPattern);
            parameter.SetValue<short>(targetName + "HatchStyle", this.HatchStyle);
            parameter.SetValue<float>(targetName + "HatchPitch", this.HatchPitch);
            parameter.SetValue<short>(targetName + "HatchWidth", this.HatchWidth);
            parameter.SetValue<uint>(targetName + "CGColor", this.CGColor);
            parameter.SetValue<bool>(targetName + "HideRidgeline", this.HideRidgeline);
            parameter.SetValue<bool>(targetName + "NotHideConnection", this.NotHideConnection);
            parameter.SetValue<ValleLia.Math.Point>(targetName + "NormalOfLower", this.PlaneOfLower.Normal);
            parameter.SetValue<ValleLia.Math.Point>(targetName + "PointOfLower", this.PlaneOfLower.Point);
            parameter.SetValue<ValleLia.Math.Point>(targetName + "NormalOfUpper", this.PlaneOfUpper.Normal);
            parameter.SetValue<ValleLia.Math.Point>(targetName + "PointOfUpper", this.PlaneOfUpper.Point);
            parameter.SetValue<ValleLia.Math.Point>(targetName + "Point", this.polyface.Point);
            parameter.SetValue<ValleLia.Math.Point>(targetName + "Normal", this.polyface.Normal);
            parameter.SetValue<ValleLia.Math.Point>(targetName + "Vector", this.polyface.Vector);
            string xKey = targetName + "X.";
            string yKey = targetName + "Y.";
            int index = 0;
            if (0 < this.polyface.Vertexs.Count)
            {
                do
                {
                    Point2D vertex = this.polyface.Vertexs[index];
                    parameter.SetValue<double>(xKey + index, vertex.X);
                    vertex = this.polyface.Vertexs[index];
                    parameter.SetValue<double>(yKey + index, vertex.Y);
                    index++;
                }
                while (index < this.polyface.Vertexs.Count);
            }
            GC.KeepAlive(this);
        }

        /// <summary>
        /// Reads the same keys back. Only existing vertices are updated, so the vertex count and
        /// the type list never change here. A key the provider lacks leaves that value as it was
        /// only if GetValue does not write on a miss.
        /// </summary>
        public override void SetParameter(string targetName, SettingsProvider parameter)
        {
            parameter.GetValue(targetName + "PenColor", ref this.PenColor);
            parameter.GetValue(targetName + "PenWidth", ref this.PenWidth);
            parameter.GetValue(targetName + "PenPattern", ref this.PenPattern);
            parameter.GetValue(targetName + "HatchStyle", ref this.HatchStyle);
            parameter.GetValue(targetName + "HatchPitch", ref this.HatchPitch);
            parameter.GetValue(targetName + "HatchWidth", ref this.HatchWidth);
            parameter.GetValue(targetName + "CGColor", ref this.CGColor);
            parameter.GetValue(targetName + "HideRidgeline", ref this.HideRidgeline);
            parameter.GetValue(targetName + "NotHideConnection", ref this.NotHideConnection);
            parameter.GetValue(targetName + "NormalOfLower", ref this.PlaneOfLower.Normal);
            parameter.GetValue(targetName + "PointOfLower", ref this.PlaneOfLower.Point);
            parameter.GetValue(targetName + "NormalOfUpper", ref this.PlaneOfUpper.Normal);
            parameter.GetValue(targetName + "PointOfUpper", ref this.PlaneOfUpper.Point);
            parameter.GetValue(targetName + "Point", ref this.polyface.Point);
            parameter.GetValue(targetName + "Normal", ref this.polyface.Normal);
            parameter.GetValue(targetName + "Vector", ref this.polyface.Vector);
            string xKey = targetName + "X.";
            string yKey = targetName + "Y.";
            Point2D vertex = new Point2D();
            int index = 0;
            if (0 < this.polyface.Vertexs.Count)
            {
                do
                {
                    vertex = this.polyface.Vertexs[index];
                    parameter.GetValue(xKey + index, ref vertex.X);
                    parameter.GetValue(yKey + index, ref vertex.Y);
                    this.polyface.Vertexs[index] = vertex;
                    index++;
                }
                while (index < this.polyface.Vertexs.Count);
            }
            GC.KeepAlive(this);
        }

        /// <summary>
        /// Both parametric hooks do nothing for this primitive.
        /// </summary>
        public override void GetParametricPointParameter(string targetName, SettingsProvider parameter)
        {
        }

        public override void GetParametricAxisParameter(ValleLia.Math.Point[] vectorBaseAxis, Primitive.ParameterAxis axis, string targetName, SettingsProvider parameter)
        {
        }

        /// <summary>
        /// The getters and setters below read and write the public pen, hatch and colour fields
        /// directly, with no checks.
        /// </summary>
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

        public override short GetHatchStyle()
        {
            return this.HatchStyle;
        }

        public override float GetHatchPitch()
        {
            return this.HatchPitch;
        }

        public override short GetHatchWidth()
        {
            return this.HatchWidth;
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
            this.HatchStyle = hatchStyle;
        }

        public override void SetHatchPitch(float hatchPitch)
        {
            this.HatchPitch = hatchPitch;
        }

        public override void SetHatchWidth(short hatchWidth)
        {
            this.HatchWidth = hatchWidth;
        }

        public override void SetCGColor(uint cgColor)
        {
            this.CGColor = cgColor;
        }

        /// <summary>
        /// True when both cap normals are parallel to the outline normal, that is, the solid is a
        /// straight sweep of its outline.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        public override bool IsIfcSweptShape()
        {
            bool isSweptShape = this.polyface.Normal.IsParallel(this.PlaneOfLower.Normal) && this.polyface.Normal.IsParallel(this.PlaneOfUpper.Normal);
            GC.KeepAlive(this);
            return isSweptShape;
        }

        /// <summary>
        /// True when the outline's range is narrower than 0.1 in width or height, or the
        /// Point.Valvavan thickness between the cap points is under 0.1. For example, a 5 by 0.05
        /// outline qualifies whatever its depth.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        public override bool IsIfcSurfaceModelShape()
        {
            ValleLia.Math.Rectangle range = this.polyface.GetRange();
            if (!(range.Width < 0.1))
            {
                if (!(range.Height < 0.1))
                {
                    if (!(ValleLia.Math.Point.Valvavan(this.PlaneOfUpper.Point - this.PlaneOfLower.Point, this.polyface.Normal) < 0.1))
                    {
                        return false;
                    }
                }
            }
            GC.KeepAlive(this);
            return true;
        }

        public override ValleLia.Math.Point GetBasePoint()
        {
            return this.polyface.Point;
        }

        /// <summary>
        /// Geometric comparison only: the frame, vertices, both planes and vertex types must match
        /// within epsilon or exactly. Openings, pen, hatch and colour are not compared, so solids
        /// that differ only in those count as near.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        public override bool IsNear(Primitive primitive, double epsilon)
        {
            PolyfaceSolid solid = primitive as PolyfaceSolid;
            if (solid == null)
            {
                return false;
            }
            if (!this.polyface.Point.IsNear(solid.polyface.Point, epsilon))
            {
                GC.KeepAlive(this);
                return false;
            }
            if (!this.polyface.Normal.IsNear(solid.polyface.Normal, epsilon))
            {
                GC.KeepAlive(this);
                return false;
            }
            if (!this.polyface.Vector.IsNear(solid.polyface.Vector, epsilon))
            {
                GC.KeepAlive(this);
                return false;
            }
            Polyface polyface = solid.polyface;
            if (!this.polyface.Vertexs.IsNear(polyface.Vertexs, epsilon))
            {
                GC.KeepAlive(this);
                return false;
            }
            if (!this.PlaneOfLower.Point.IsNear(solid.PlaneOfLower.Point, epsilon))
            {
                GC.KeepAlive(this);
                return false;
            }
            if (!this.PlaneOfLower.Normal.IsNear(solid.PlaneOfLower.Normal, epsilon))
            {
                GC.KeepAlive(this);
                return false;
            }
            if (!this.PlaneOfUpper.Point.IsNear(solid.PlaneOfUpper.Point, epsilon))
            {
                GC.KeepAlive(this);
                return false;
            }
            if (!this.PlaneOfUpper.Normal.IsNear(solid.PlaneOfUpper.Normal, epsilon))
            {
                GC.KeepAlive(this);
                return false;
            }
            // Types are compared only after the lengths match, and each index must hold the same
            // type.
            int count = solid.vertexTypeList.Count;
            if (this.vertexTypeList.Count != count)
            {
                GC.KeepAlive(this);
                return false;
            }
            int index = 0;
            if (0 < this.vertexTypeList.Count)
            {
                do
                {
                    PolyfaceSolidVertexType type = solid.vertexTypeList[index];
                    if (this.vertexTypeList[index] != type)
                    {
                        return false;
                    }
                    index++;
                }
                while (index < this.vertexTypeList.Count);
            }
            GC.KeepAlive(this);
            return true;
        }

    }
}
