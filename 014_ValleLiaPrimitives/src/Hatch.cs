/*
 * Models a flat hatch: a closed boundary of 2D vertices with optional corner radii and holes,
 * stored relative to an origin Point and a frame given by Normal and Vector, and filled with
 * families of parallel, optionally dashed lines. Public queries convert local data to world space
 * through ToAbsolutePoint or ToAbsolutePoints and back through ToRelativePoint or
 * ToRelativePoints, so moving or rotating only touches the frame. GetRevisedRadiuses first shrinks
 * corner radii so neighbouring fillets fit their edges, and GetPoints expands the result into a
 * rounded world polygon. GetHatchPoints then lays each pattern's lines across that polygon with
 * GetCrossLines and GetHatchLinePoints and cuts them by the openings. Drawing, hidden-line and
 * shading code consume the resulting flat list of point pairs, while Explode2D instead splits and
 * clips the boundary into new flat Hatch, paint and frame primitives.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Runtime.Serialization;
using ValleLia.Drawing;
using ValleLia.Math;
using ValleLia.Shading;
using ValleLia.Tools;

namespace ValleLia.Primitives
{
    [Serializable]
    public class Hatch : Primitive
    {
        private static int DrawLimit = 50000;

        /// <summary>
        /// Upper bound on the number of hatch points. Line generation stops adding once a list
        /// passes it, and GetHatchPoints then returns null for the whole hatch, so callers skip the
        /// hatch lines instead of drawing a partial pattern.
        /// </summary>
        private static int HatchPointLimit = 100000;

        public short PenColor;

        public short PenWidth;

        public short PenPattern;

        public uint CGColor;

        /// <summary>
        /// Origin of the local frame in world space. Local vertices, the pattern anchor and the
        /// openings are all offsets from it, so changing it carries the whole hatch along.
        /// </summary>
        public Math.Point Point;

        /// <summary>
        /// Plane normal; together with Vector it feeds Matrix.FromPlane and Matrix.ToPlane in every
        /// local-to-world and world-to-local conversion in this class.
        /// </summary>
        public Math.Point Normal;

        /// <summary>
        /// In-plane X axis of the local frame; YVector is derived from it and Normal, and
        /// RotateWithoutPattern compares its old and new values to find the turn angle.
        /// </summary>
        public Math.Point Vector;

        /// <summary>
        /// Boundary vertices in local 2D coordinates, index-aligned with radiuses. Every method
        /// that changes the vertex count changes radiuses the same way, so the two lists keep equal
        /// counts.
        /// </summary>
        private Point2DArray vertices;

        /// <summary>
        /// Requested fillet radius per vertex, where 0 means a sharp corner. The setters clamp
        /// negatives to 0, and geometry code never uses these directly but goes through
        /// GetRevisedRadiuses, which may lower them.
        /// </summary>
        private List<double> radiuses;

        /// <summary>
        /// Line families drawn inside the boundary. GetHatchPoints lays out each one in turn; with
        /// DoublePattern it works on a temporary list holding these plus a rotated copy of each,
        /// without storing the copies here.
        /// </summary>
        private List<Pattern> patterns;

        /// <summary>
        /// Anchor shared by all pattern origins, kept in local 2D coordinates like the vertices.
        /// Move therefore carries it along, while the WithoutPattern variants capture its world
        /// position first and re-express it afterwards.
        /// </summary>
        private Point2D patternBasePoint;

        /// <summary>
        /// Extra rotation in degrees applied on top of every pattern's own angle, and to each
        /// pattern's offset and base point, in GetHatchPoints.
        /// </summary>
        public double PatternAngle;

        /// <summary>
        /// Multiplier applied to pattern base points, offsets and dash lengths in GetHatchPoints.
        /// Scale(double) multiplies it by the scale factor; ScaleWithoutPattern and the per-axis
        /// Scale leave it unchanged.
        /// </summary>
        public double PatternScale;

        public bool DoublePattern;

        private List<double> patternParameters;

        /// <summary>
        /// Holes cut from the hatch, stored in local coordinates. Being an OptionalField, it stays
        /// null when absent from a serialized stream, so all code here reaches it only through the
        /// lazy OpeningList property.
        /// </summary>
        [OptionalField]
        private OpeningList openingList;

        /// <summary>
        /// When set, outlines of the boundary and openings are emitted with FrameColor, FrameWidth
        /// and FramePattern by the border-line, drawing, shading and explode paths.
        /// </summary>
        public bool FrameDisplay;

        public short FrameColor;

        public short FrameWidth;

        public short FramePattern;

        public string PatternCode;

        public string HatchName;

        public override bool Is2D
        {
            [return: MarshalAs(UnmanagedType.U1)]
            get { return true; }
        }

        /// <summary>
        /// Local Y axis as the cross product of Normal and Vector. The two Reverse methods compare
        /// its mirrored old value against the recomputed one to decide whether the local data must
        /// be reversed too.
        /// </summary>
        public Math.Point YVector
        {
            get
            {
                Math.Point result = Math.Point.Cross(Normal, Vector);
                GC.KeepAlive(this);
                return result;
            }
        }

        /// <summary>
        /// Creates the list on first access, so callers always get a usable list, including after
        /// deserializing data that did not carry the field.
        /// </summary>
        private OpeningList OpeningList
        {
            get
            {
                if (openingList == null)
                {
                    openingList = new OpeningList();
                }

                return openingList;
            }
        }

        public int VertexCount
        {
            get
            {
                int result = vertices.Count;
                GC.KeepAlive(this);
                return result;
            }
        }

        /// <summary>
        /// Converts the stored local vertex to world space with the current origin and frame, so
        /// the result tracks any later Move or Rotate.
        /// </summary>
        public Math.Point get_Vertex(int index)
        {
            Point2D point = vertices[index];
            Math.Point result = ToAbsolutePoint(point);
            GC.KeepAlive(this);
            return result;
        }

        /// <summary>
        /// Per-vertex radius exposed under the indexer name Radius. The setter clamps negatives, so
        /// assigning -2 stores 0, which GetPoints treats as a sharp corner.
        /// </summary>
        [IndexerName("Radius")]
        public double this[int index]
        {
            get
            {
                double result = radiuses[index];
                GC.KeepAlive(this);
                return result;
            }
            set
            {
                if (value < 0.0)
                {
                    value = 0.0;
                }

                radiuses[index] = value;
                GC.KeepAlive(this);
            }
        }

        /// <summary>
        /// World-space view of the pattern anchor. The setter goes through ToRelativePoint, so a
        /// point off the hatch plane is projected onto it by dropping the local Z.
        /// </summary>
        public Math.Point PatternBasePoint
        {
            get { return ToAbsolutePoint(patternBasePoint); }
            set
            {
                Point2D point = ToRelativePoint(value);
                patternBasePoint = point;
            }
        }

        /// <summary>
        /// Returns the live list rather than a copy, so callers that add or edit patterns change
        /// this hatch directly.
        /// </summary>
        public List<Pattern> Patterns
        {
            get { return patterns; }
        }

        public List<double> PatternParameters
        {
            get { return patternParameters; }
        }

        public void SetFrameColor(short frameColor)
        {
            FrameColor = frameColor;
        }

        public void SetFrameWidth(short frameWidth)
        {
            FrameWidth = frameWidth;
        }

        public void SetFramePattern(short framePattern)
        {
            FramePattern = framePattern;
        }

        /// <summary>
        /// Replaces the position and radius at an existing index together. The world vertex is
        /// projected onto the hatch plane, and a negative radius is stored as 0.
        /// </summary>
        public void SetVertex(int index, Math.Point vertex, double radius)
        {
            double revisedRadius = radius;
            Point2D point = ToRelativePoint(vertex);
            vertices[index] = point;
            GC.KeepAlive(this);
            revisedRadius = radius;
            if (radius < 0.0)
            {
                revisedRadius = 0.0;
            }

            radiuses[index] = revisedRadius;
            GC.KeepAlive(this);
        }

        /// <summary>
        /// Moves an existing vertex but keeps its radius, so a rounded corner stays rounded at the
        /// new position.
        /// </summary>
        public void SetVertex(int index, Math.Point vertex)
        {
            Point2D point = ToRelativePoint(vertex);
            vertices[index] = point;
            GC.KeepAlive(this);
        }

        /// <summary>
        /// Appends to both parallel lists at once so their counts stay equal. A world point off the
        /// plane is flattened into it by ToRelativePoint, and a negative radius becomes 0.
        /// </summary>
        public void AddVertex(Math.Point vertex, double radius)
        {
            if (radius < 0.0)
            {
                radius = 0.0;
            }

            Point2D point = ToRelativePoint(vertex);
            vertices.Add(point);
            radiuses.Add(radius);
            GC.KeepAlive(this);
        }

        public void AddVertex(Math.Point vertex)
        {
            AddVertex(vertex, 0.0);
        }

        /// <summary>
        /// Inserts into both lists at the same index, shifting later vertices and their radii
        /// together so they stay paired.
        /// </summary>
        public void InsertVertex(int index, Math.Point vertex, double radius)
        {
            if (radius < 0.0)
            {
                radius = 0.0;
            }

            Point2D point = ToRelativePoint(vertex);
            vertices.Insert(index, point);
            radiuses.Insert(index, radius);
            GC.KeepAlive(this);
        }

        public void InsertVertex(int index, Math.Point vertex)
        {
            InsertVertex(index, vertex, 0.0);
        }

        /// <summary>
        /// Removes from both lists so the remaining radii still belong to the remaining vertices.
        /// </summary>
        public void RemoveVertexAt(int index)
        {
            vertices.RemoveAt(index);
            radiuses.RemoveAt(index);
            GC.KeepAlive(this);
        }

        public void ClearVertices()
        {
            vertices.Clear();
            radiuses.Clear();
            GC.KeepAlive(this);
        }

        public PointArray GetVertices()
        {
            return ToAbsolutePoints(vertices);
        }

        /// <summary>
        /// Replaces the whole boundary and resets every radius to 0, so any corner rounding is
        /// lost; four input points give radiuses {0, 0, 0, 0}. The fill loop runs only when points
        /// is non-empty.
        /// </summary>
        public void SetVertices(PointArray points)
        {
            int i = 0;
            vertices = ToRelativePoints(points);
            radiuses.Clear();
            radiuses.Capacity = points.Count;
            if (0 < points.Count)
            {
                do
                {
                    radiuses.Add(0.0);
                    i++;
                } while (i < points.Count);
            }

            GC.KeepAlive(this);
        }

        /// <summary>
        /// Replaces the stored values with a copy of the given list; null or an empty list simply
        /// leaves the parameters cleared.
        /// </summary>
        public void SetPatternParameters(List<double> @params)
        {
            patternParameters.Clear();
            if (@params != null && @params.Count >= 1)
            {
                patternParameters.AddRange(@params);
            }

            GC.KeepAlive(this);
        }

        /// <summary>
        /// Normalizes the angle with Angle.Revise360 before storing it; base point, offset and
        /// style entries are kept as given and interpreted later by GetHatchPoints and
        /// GetHatchLinePoints.
        /// </summary>
        public void AddPattern(double angle, Point2D p, Point2D offset, params double[] lineStyle)
        {
            Pattern pattern = new Pattern();
            pattern.Angle = Angle.Revise360(angle);
            pattern.BasePoint = p;
            pattern.Offset = offset;
            pattern.LineStyle.AddRange(lineStyle);
            patterns.Add(pattern);
            GC.KeepAlive(this);
        }

        /// <summary>
        /// Convenience overload that packs the separate coordinates into Point2D values and
        /// forwards them.
        /// </summary>
        public void AddPattern(double angle, double x, double y, double offsetX, double offsetY,
            params double[] lineStyle)
        {
            Point2D basePoint = new Point2D(x, y);
            Point2D offset = new Point2D(offsetX, offsetY);
            AddPattern(angle, basePoint, offset, lineStyle);
        }

        /// <summary>
        /// Returns the world boundary with each rounded corner replaced by the midpoint of its
        /// fillet arc, one point per vertex, so indices still match the vertices. Corners whose
        /// revised radius is zero or negative, and corners with collinear neighbours, keep their
        /// original point.
        /// </summary>
        public PointArray GetCornerRoundedVertices()
        {
            int i = 0;
            int nextIndex = 0;
            int prevIndex = 0;
            PointArray absolutePoints = ToAbsolutePoints(vertices);
            double[] revisedRadiuses = GetRevisedRadiuses();
            Math.Point bisector = default(Math.Point);
            Math.Point toNext = default(Math.Point);
            Math.Point toPrev = default(Math.Point);
            PointArray result = absolutePoints.Clone();
            i = 0;
            if (0 >= absolutePoints.Count)
            {
                GC.KeepAlive(this);
                return result;
            }

            double radius;
            do
            {
                radius = revisedRadiuses[i];
                if (!(radius < 0.0) && !Calc.IsNearZero(radius))
                {
                    if (i == 0)
                    {
                        prevIndex = absolutePoints.Count - 1;
                    }
                    else
                    {
                        prevIndex = i - 1;
                    }

                    if (i == absolutePoints.Count - 1)
                    {
                        nextIndex = 0;
                    }
                    else
                    {
                        nextIndex = i + 1;
                    }

                    // Both edge vectors point away from the corner toward its neighbours; indices
                    // wrap at both ends because the boundary is closed.
                    toPrev = absolutePoints[prevIndex] - absolutePoints[i];
                    toNext = absolutePoints[nextIndex] - absolutePoints[i];
                    if (!Math.Point.IsParallel(toPrev, toNext))
                    {
                        Math.Point nextUnit = toNext.UnitVector();
                        Math.Point prevUnit = toPrev.UnitVector();
                        // The sum of the two unit edge vectors points along the bisector of the
                        // corner's inner angle, which is where the fillet centre lies.
                        Math.Point bisectorSum = prevUnit + nextUnit;
                        bisector = bisectorSum.UnitVector();
                        double cornerAngle = Math.Point.Angle(toPrev, toNext);
                        // The fillet centre sits r / sin(half angle) from the corner along the
                        // bisector, and the arc midpoint lies r short of the centre. For a 90
                        // degree corner with r = 1, the centre is about 1.414 away and the arc
                        // midpoint about 0.414 away from the corner.
                        Math.Point toCenter = bisector * revisedRadiuses[i] / System.Math.Sin(Angle.ToRadian(cornerAngle * 0.5));
                        Math.Point center = absolutePoints[i] + toCenter;
                        Math.Point toArc = bisector * revisedRadiuses[i];
                        Math.Point arcMiddle = center - toArc;
                        result[i] = arcMiddle;
                    }
                }

                i++;
            } while (i < absolutePoints.Count);

            GC.KeepAlive(this);
            return result;
        }

        /// <summary>
        /// Builds the boundary in world space with fillets expanded into divided arc points. Both
        /// the points and the revised radii are multiplied by scale, and a scale of zero or less
        /// yields an empty array. A corner whose arc cannot be set up by SetArc falls back to its
        /// sharp point.
        /// </summary>
        private PointArray GetPoints(double scale, DivideSetting setting)
        {
            int i = 0;
            PointArray pointArray = new PointArray();
            if (scale <= 0.0)
            {
                return pointArray;
            }

            PointArray absolutePoints = ToAbsolutePoints(vertices);
            absolutePoints.Scale(scale);
            double[] revisedRadiuses = GetRevisedRadiuses();
            int radiusIndex = 0;
            if (0 < revisedRadiuses.Length)
            {
                do
                {
                    revisedRadiuses[radiusIndex] = revisedRadiuses[radiusIndex] * scale;
                    radiusIndex++;
                } while (radiusIndex < revisedRadiuses.Length);
            }

            i = 0;
            if (0 < absolutePoints.Count)
            {
                do
                {
                    // Only corners with a positive revised radius are expanded; SetArc receives
                    // both neighbours and the radius, and on success the arc's divided points
                    // replace the corner.
                    if (revisedRadiuses[i] > 0.0)
                    {
                        int prevIndex;
                        int nextIndex;
                        if (i == 0)
                        {
                            prevIndex = absolutePoints.Count - 1;
                        }
                        else
                        {
                            prevIndex = i - 1;
                        }

                        if (i == absolutePoints.Count - 1)
                        {
                            nextIndex = 0;
                        }
                        else
                        {
                            nextIndex = i + 1;
                        }

                        ValleLia.Math.Arc arc = default(ValleLia.Math.Arc);
                        if (arc.SetArc(absolutePoints[prevIndex], absolutePoints[i],
                                absolutePoints[nextIndex], revisedRadiuses[i]))
                        {
                            PointArray arcPoints = arc.Divide(setting);
                            pointArray.Add(arcPoints);
                        }
                        else
                        {
                            Math.Point corner = absolutePoints[i];
                            pointArray.Add(corner);
                        }
                    }
                    else
                    {
                        Math.Point corner = absolutePoints[i];
                        pointArray.Add(corner);
                    }

                    i++;
                } while (i < absolutePoints.Count);
            }

            pointArray.RemoveNearPoint(true);
            pointArray.RemoveOnLinePoint(true);
            GC.KeepAlive(this);
            return pointArray;
        }

        private PointArray GetPoints(double scale)
        {
            return GetPoints(scale, null);
        }

        /// <summary>
        /// The public overloads always work at scale 1; a null setting is passed through to
        /// Arc.Divide unchanged.
        /// </summary>
        public PointArray GetPoints(DivideSetting setting)
        {
            return GetPoints(1.0, setting);
        }

        public PointArray GetPoints()
        {
            return GetPoints(1.0, null);
        }

        /// <summary>
        /// Splits the flat hatch pair list into Line segments and single points: a pair whose ends
        /// coincide in XY is a valvavan and goes to points. Both lists are cleared first, so a null
        /// result at the point limit leaves them empty, and a trailing unpaired point is never
        /// read.
        /// </summary>
        public void GetHatchLinesAndPoints(List<ValleLia.Math.Line> lines, List<Math.Point> points)
        {
            lines.Clear();
            points.Clear();
            int i = 0;
            PointArray hatchPoints = GetHatchPoints(1.0, null);
            if (hatchPoints != null)
            {
                i = 0;
                if (0 < hatchPoints.Count - 1)
                {
                    do
                    {
                        Math.Point end = hatchPoints[i + 1];
                        Math.Point start = hatchPoints[i];
                        if (start.IsNearXY(end))
                        {
                            Math.Point item = hatchPoints[i];
                            points.Add(item);
                        }
                        else
                        {
                            Math.Point e = hatchPoints[i + 1];
                            Math.Point s = hatchPoints[i];
                            ValleLia.Math.Line line = new ValleLia.Math.Line(s, e);
                            lines.Add(line);
                        }

                        i += 2;
                    } while (i < hatchPoints.Count - 1);
                }

                GC.KeepAlive(this);
            }
        }

        /// <summary>
        /// Fills three caller lists: outerlines with the sharp boundary edges, outerRoundedlines
        /// with arcs and trimmed straight edges when at least one corner is rounded, and
        /// openinglines with one entry per opening. outerlines and openinglines are appended to,
        /// while outerRoundedlines is cleared when no arc was built.
        /// </summary>
        public void GetBorderLines(List<ValleLia.Math.Line> outerlines, List<ValueType> outerRoundedlines,
            List<ValueType[]> openinglines)
        {
            int vertexIndex = 0;
            int vertexCount = vertices.Count;
            GC.KeepAlive(this);
            if (0 < vertexCount)
            {
                // Each vertex yields an edge to the following one, and the last vertex closes back
                // to vertex 0; the count is reread on each pass.
                do
                {
                    int currentCount = vertices.Count;
                    GC.KeepAlive(this);
                    if (vertexIndex == currentCount - 1)
                    {
                        Math.Point end = get_Vertex(0);
                        Math.Point start = get_Vertex(vertexIndex);
                        outerlines.Add(new ValleLia.Math.Line(start, end));
                    }
                    else
                    {
                        Math.Point end = get_Vertex(vertexIndex + 1);
                        Math.Point start = get_Vertex(vertexIndex);
                        outerlines.Add(new ValleLia.Math.Line(start, end));
                    }

                    vertexIndex++;
                    vertexCount = vertices.Count;
                    GC.KeepAlive(this);
                } while (vertexIndex < vertexCount);
            }

            // One EdgeInfo per vertex records where the outline enters and leaves that corner:
            // both arc ends for a fillet, or the corner point twice for a sharp vertex, so the
            // later loop can treat both kinds alike.
            List<EdgeInfo> edgeInfos = new List<EdgeInfo>();
            int i = 0;
            PointArray absolutePoints = ToAbsolutePoints(vertices);
            double[] revisedRadiuses = GetRevisedRadiuses();
            bool hasArc = false;
            i = 0;
            if (0 < absolutePoints.Count)
            {
                do
                {
                    bool added = false;
                    if (revisedRadiuses[i] > 0.0)
                    {
                        int prevIndex;
                        int nextIndex;
                        if (i == 0)
                        {
                            prevIndex = absolutePoints.Count - 1;
                        }
                        else
                        {
                            prevIndex = i - 1;
                        }

                        if (i == absolutePoints.Count - 1)
                        {
                            nextIndex = 0;
                        }
                        else
                        {
                            nextIndex = i + 1;
                        }

                        ValleLia.Math.Arc arc = default(ValleLia.Math.Arc);
                        Math.Point nextPoint = absolutePoints[nextIndex];
                        Math.Point currentPoint = absolutePoints[i];
                        Math.Point prevPoint = absolutePoints[prevIndex];
                        if (arc.SetArc(prevPoint, currentPoint, nextPoint, revisedRadiuses[i]))
                        {
                            hasArc = true;
                            EdgeInfo edgeInfo = new EdgeInfo();
                            edgeInfo.Arc = arc;
                            Math.Point[] arcEdges = new Math.Point[2];
                            arcEdges[0] = arc.S;
                            arcEdges[1] = arc.E;
                            edgeInfo.Edges.Add(arcEdges);
                            Math.Point direction = absolutePoints[nextIndex] - absolutePoints[i];
                            // Sorting along the direction to the next vertex puts the arc end that
                            // the following straight edge starts from into Edges[1].
                            edgeInfo.Edges.Sort(direction);
                            edgeInfos.Add(edgeInfo);
                            added = true;
                        }
                    }

                    if (!added)
                    {
                        EdgeInfo cornerInfo = new EdgeInfo();
                        Math.Point[] cornerEdges = new Math.Point[2];
                        cornerEdges[0] = absolutePoints[i];
                        cornerEdges[1] = absolutePoints[i];
                        cornerInfo.Edges.Add(cornerEdges);
                        edgeInfos.Add(cornerInfo);
                    }

                    i++;
                } while (i < absolutePoints.Count);
            }

            // Straight pieces run from each corner's Edges[1] to the next corner's Edges[0]; a
            // zero-length piece, as when two fillets meet, is skipped. A square of side 10 with r
            // = 2 at every corner gives four arcs and four lines of length 6.
            if (hasArc)
            {
                i = 0;
                if (0 < edgeInfos.Count)
                {
                    do
                    {
                        int nextIndex;
                        if (i == absolutePoints.Count - 1)
                        {
                            nextIndex = 0;
                        }
                        else
                        {
                            nextIndex = i + 1;
                        }

                        if (edgeInfos[i].Arc.HasValue)
                        {
                            ValleLia.Math.Arc arc = edgeInfos[i].Arc.Value;
                            outerRoundedlines.Add(arc);
                        }

                        Math.Point end = edgeInfos[nextIndex].Edges[0];
                        Math.Point start = edgeInfos[i].Edges[1];
                        ValleLia.Math.Line line = new ValleLia.Math.Line(start, end);
                        if (!line.S.IsNear(line.E))
                        {
                            outerRoundedlines.Add(line);
                        }

                        i++;
                    } while (i < edgeInfos.Count);
                }
            }
            else
            {
                // Without any arc the trimmed edges would match outerlines, so this list is
                // emptied instead, including anything the caller had put there.
                outerRoundedlines.Clear();
            }

            // Circle openings come back as a single Circle item; polygon openings as a closed loop
            // of lines whose last line returns to the first point.
            i = 0;
            if (0 < OpeningList.Count())
            {
                do
                {
                    if (OpeningList.IsCircle(i))
                    {
                        // OpeningList returns the circle centre in local plane coordinates, so it
                        // is converted through Point2D into world space before being stored back.
                        ValleLia.Math.Circle openingCircle = OpeningList.GetOpeningCircle(i, Vector, Normal);
                        Point2D center2D = openingCircle.Center.ToPoint2D();
                        Math.Point center = ToAbsolutePoint(center2D);
                        openingCircle.Center = center;
                        ValueType[] circleItems = new ValueType[1] { openingCircle };
                        openinglines.Add(circleItems);
                    }
                    else
                    {
                        List<ValueType> openingItems = new List<ValueType>();
                        Point2DArray openingPoints2D = OpeningList.GetOpeningPoints2D(i);
                        int pointIndex = 0;
                        if (0 < openingPoints2D.Count)
                        {
                            do
                            {
                                if (pointIndex == openingPoints2D.Count - 1)
                                {
                                    Math.Point end = ToAbsolutePoint(openingPoints2D[0]);
                                    Math.Point start = ToAbsolutePoint(openingPoints2D[pointIndex]);
                                    ValleLia.Math.Line line = new ValleLia.Math.Line(start, end);
                                    openingItems.Add(line);
                                }
                                else
                                {
                                    Math.Point end = ToAbsolutePoint(openingPoints2D[pointIndex + 1]);
                                    Math.Point start = ToAbsolutePoint(openingPoints2D[pointIndex]);
                                    ValleLia.Math.Line line = new ValleLia.Math.Line(start, end);
                                    openingItems.Add(line);
                                }

                                pointIndex++;
                            } while (pointIndex < openingPoints2D.Count);
                        }

                        openinglines.Add(openingItems.ToArray());
                    }

                    i++;
                } while (i < OpeningList.Count());
            }

            GC.KeepAlive(this);
        }

        /// <summary>
        /// Returns frame Line primitives styled with the frame pen, and an empty list when
        /// FrameDisplay is off. Without openings each boundary edge becomes one line between sharp
        /// vertices; with openings the outlines come from GetCombinedOpeningPoints, which follow
        /// the rounded boundary merged with the holes.
        /// </summary>
        public List<Line> GetBorderLines(DivideSetting divideSetting)
        {
            int i = 0;
            Line line = null;
            List<Line> list = new List<Line>();
            if (FrameDisplay)
            {
                if (OpeningList.Count() == 0)
                {
                    i = 0;
                    int vertexCount = vertices.Count;
                    GC.KeepAlive(this);
                    if (0 < vertexCount)
                    {
                        do
                        {
                            line = new Line();
                            line.PenColor = FrameColor;
                            line.PenWidth = FrameWidth;
                            line.PenPattern = FramePattern;
                            int currentCount = vertices.Count;
                            GC.KeepAlive(this);
                            if (i == currentCount - 1)
                            {
                                Math.Point end = get_Vertex(0);
                                Math.Point start = get_Vertex(i);
                                ValleLia.Math.Line shape = new ValleLia.Math.Line(start, end);
                                line.Shape = shape;
                            }
                            else
                            {
                                Math.Point end = get_Vertex(i + 1);
                                Math.Point start = get_Vertex(i);
                                ValleLia.Math.Line shape = new ValleLia.Math.Line(start, end);
                                line.Shape = shape;
                            }

                            list.Add(line);
                            i++;
                            vertexCount = vertices.Count;
                            GC.KeepAlive(this);
                        } while (i < vertexCount);
                    }
                }
                else
                {
                    PointArray[] combinedOpeningPoints = GetCombinedOpeningPoints(divideSetting);
                    int arrayIndex = 0;
                    if (0 < combinedOpeningPoints.Length)
                    {
                        do
                        {
                            ValleLia.Math.Line[] array = combinedOpeningPoints[arrayIndex].ToLines(true);
                            i = 0;
                            if (0 < array.Length)
                            {
                                do
                                {
                                    ValleLia.Math.Line shape = array[i];
                                    line = new Line();
                                    line.PenColor = FrameColor;
                                    line.PenWidth = FrameWidth;
                                    line.PenPattern = FramePattern;
                                    line.Shape = shape;
                                    list.Add(line);
                                    i++;
                                } while (i < array.Length);
                            }

                            arrayIndex++;
                        } while (arrayIndex < combinedOpeningPoints.Length);
                    }
                }
            }

            GC.KeepAlive(this);
            return list;
        }

        /// <summary>
        /// True unless GetHatchPoints gives null at the point limit. A boundary with fewer than
        /// three points yields an empty, non-null array and still counts as drawable.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        public bool CanDraw()
        {
            int result;
            if (GetHatchPoints(1.0, null) == null)
            {
                result = 0;
            }
            else
            {
                result = 1;
            }

            return (byte)result != 0;
        }

        /// <summary>
        /// Moves the boundary while keeping the hatch lines fixed in world space: the anchor's
        /// world position is captured before the origin moves and re-expressed afterwards. With
        /// Vector along world X, an anchor at world (10, 0, 0) and a move of (5, 0, 0), the
        /// relative anchor's x drops by 5.
        /// </summary>
        public void MoveWithoutPattern(Math.Point vector)
        {
            Math.Point absoluteBasePoint = ToAbsolutePoint(patternBasePoint);
            Math.Point point = this.Point;
            Math.Point moved = point + vector;
            this.Point = moved;
            Point2D relativeBasePoint = ToRelativePoint(absoluteBasePoint);
            patternBasePoint = relativeBasePoint;
        }

        /// <summary>
        /// Rotates the origin and frame. When the normal is unchanged, the turn lies within the
        /// plane, so the anchor is restored to its world position and PatternAngle is reduced by
        /// the turn to keep the lines' world direction; otherwise the pattern turns with the hatch.
        /// </summary>
        public void RotateWithoutPattern(Matrix mat)
        {
            Math.Point absoluteBasePoint = ToAbsolutePoint(patternBasePoint);
            Math.Point oldNormal = Normal;
            Math.Point oldVector = Vector;
            this.Point = this.Point * mat;
            Normal = Normal * mat;
            Vector = Vector * mat;
            if (Normal.IsNear(oldNormal))
            {
                double rotateAngle = ValleLia.Math.Plane.GetRotateAngle(Normal, oldVector, Vector);
                Point2D relativeBasePoint = ToRelativePoint(absoluteBasePoint);
                patternBasePoint = relativeBasePoint;
                // PatternAngle 45 with a 30 degree turn becomes 15; Angle.Revise360 wraps results
                // such as 10 - 30 back into its range.
                PatternAngle = Angle.Revise360(PatternAngle - rotateAngle);
            }

            GC.KeepAlive(this);
        }

        /// <summary>
        /// Scales origin, local vertices, radii and openings but leaves PatternScale and the stored
        /// relative anchor untouched, so line spacing and dash lengths keep their size while the
        /// shape grows or shrinks.
        /// </summary>
        public void ScaleWithoutPattern(double scale)
        {
            this.Point = this.Point * scale;
            vertices.Scale(scale);
            int i = 0;
            if (0 < radiuses.Count)
            {
                do
                {
                    radiuses[i] = radiuses[i] * scale;
                    i++;
                } while (i < radiuses.Count);
            }

            OpeningList.Scale(scale);
            GC.KeepAlive(this);
        }

        /// <summary>
        /// Mirrors the frame and local data exactly like Reverse, but also restores the pattern
        /// anchor to its world position afterwards.
        /// </summary>
        public void ReverseWithoutPattern([MarshalAs(UnmanagedType.U1)] bool x, [MarshalAs(UnmanagedType.U1)] bool y,
            [MarshalAs(UnmanagedType.U1)] bool z)
        {
            Math.Point absoluteBasePoint = ToAbsolutePoint(patternBasePoint);
            Math.Point oldYVector = YVector;
            Math.Point point = this.Point;
            point.Reverse(x, y, z);
            this.Point = point;
            Math.Point normal = Normal;
            normal.Reverse(x, y, z);
            Normal = normal;
            Math.Point vector = Vector;
            vector.Reverse(x, y, z);
            Vector = vector;
            oldYVector.Reverse(x, y, z);
            Math.Point newYVector = YVector;
            // Mirroring Normal and Vector can leave the recomputed Y axis pointing against the
            // mirrored old one; in that case the local vertices and openings are reversed as well
            // to match the new frame.
            if (Math.Point.Valvavan(oldYVector, newYVector) < 0.0)
            {
                vertices.Reverse(false, true);
                OpeningList.Reverse(false, true, false);
            }

            Point2D relativeBasePoint = ToRelativePoint(absoluteBasePoint);
            patternBasePoint = relativeBasePoint;
        }

        public int GetOpeningCount()
        {
            int result = OpeningList.Count();
            GC.KeepAlive(this);
            return result;
        }

        /// <summary>
        /// Returns one array per opening in list order. A circle gives its divided outline when
        /// includeCircleBounds is set and nothing otherwise, with the world centre appended last in
        /// both cases; a polygon gives its vertices in world coordinates.
        /// </summary>
        public PointArray[] GetOpeningPoints(DivideSetting divideSetting, [MarshalAs(UnmanagedType.U1)] bool includeCircleBounds)
        {
            PointArray pointArray = null;
            List<PointArray> list = new List<PointArray>();
            int i = 0;
            if (0 < OpeningList.Count())
            {
                do
                {
                    if (OpeningList.IsCircle(i))
                    {
                        ValleLia.Math.Circle openingCircle = OpeningList.GetOpeningCircle(i, Vector, Normal);
                        Point2D center2D = openingCircle.Center.ToPoint2D();
                        Math.Point center = ToAbsolutePoint(center2D);
                        openingCircle.Center = center;
                        if (includeCircleBounds)
                        {
                            pointArray = openingCircle.Divide(divideSetting);
                        }
                        else
                        {
                            pointArray = new PointArray();
                        }

                        pointArray.Add(openingCircle.Center);
                        list.Add(pointArray);
                    }
                    else
                    {
                        Point2DArray points = OpeningList.GetOpeningPoints2D(i);
                        list.Add(ToAbsolutePoints(points));
                    }

                    i++;
                } while (i < OpeningList.Count());
            }

            PointArray[] result = list.ToArray();
            GC.KeepAlive(this);
            return result;
        }

        /// <summary>
        /// World vertices of one opening; an out-of-range index returns an empty array instead of
        /// failing.
        /// </summary>
        public PointArray GetOpeningPoints(int index)
        {
            int isValid;
            if (index >= 0 && index < OpeningList.Count())
            {
                isValid = 1;
            }
            else
            {
                isValid = 0;
            }

            GC.KeepAlive(this);
            if ((byte)isValid != 0)
            {
                PointArray result = ToAbsolutePoints(OpeningList.GetOpeningPoints2D(index));
                GC.KeepAlive(this);
                return result;
            }

            GC.KeepAlive(this);
            return new PointArray();
        }

        /// <summary>
        /// Merges the rounded outer boundary with the openings through OpeningList in local
        /// coordinates and returns every resulting boundary loop in world space. With no openings
        /// it returns an empty array, not the outer boundary.
        /// </summary>
        public PointArray[] GetCombinedOpeningPoints(DivideSetting divideSetting)
        {
            if (OpeningList.Count() > 0)
            {
                PointArray pointArray = null;
                PointArray points = GetPoints(1.0, null);
                Point2DArrayArray openedBoundaryArray =
                    OpeningList.GetOpenedPoints2DArrayArray(ToRelativePoints(points), divideSetting, null);
                List<PointArray> list = new List<PointArray>();
                foreach (Point2DArray item in openedBoundaryArray.GetOpeningBoundaryData())
                {
                    pointArray = ToAbsolutePoints(item);
                    list.Add(pointArray);
                }

                PointArray[] result = list.ToArray();
                GC.KeepAlive(this);
                return result;
            }

            GC.KeepAlive(this);
            return new PointArray[0];
        }

        /// <summary>
        /// Works like GetCombinedOpeningPoints, but each loop is reduced to its GetEdgePoint(160.0)
        /// points plus the outer-boundary points that lie on that loop, with duplicates removed.
        /// </summary>
        public PointArray[] GetCombinedOpeningEdgePoints(DivideSetting divideSetting)
        {
            if (OpeningList.Count() > 0)
            {
                PointArray boundaryPoints = null;
                PointArray edgePoints = null;
                PointArray points = GetPoints(1.0, null);
                Point2DArray relativePoints = ToRelativePoints(points);
                Point2DArrayArray openedBoundaryArray =
                    OpeningList.GetOpenedPoints2DArrayArray(relativePoints, divideSetting, null);
                List<PointArray> list = new List<PointArray>();
                foreach (Point2DArray item in openedBoundaryArray.GetOpeningBoundaryData())
                {
                    boundaryPoints = ToAbsolutePoints(item);
                    edgePoints = boundaryPoints.GetEdgePoint(160.0);
                    PointArray onLinePoint = points.GetOnLinePoint(boundaryPoints, true);
                    edgePoints.Add(onLinePoint);
                    edgePoints.RemoveSamePoint();
                    list.Add(edgePoints);
                }

                PointArray[] result = list.ToArray();
                GC.KeepAlive(this);
                return result;
            }

            GC.KeepAlive(this);
            return new PointArray[0];
        }

        /// <summary>
        /// Collects the edge points from GetCombinedOpeningEdgePoints that are not points of the
        /// outer rounded boundary, each once. The boundary goes through local coordinates and back
        /// first, so it is compared in the same plane-projected form as the loops.
        /// </summary>
        public PointArray GetOpeningCrossedPoints(DivideSetting divideSetting)
        {
            int i = 0;
            PointArray pointArray = GetPoints(1.0, null);
            Point2DArray relativePoints = ToRelativePoints(pointArray);
            PointArray crossedPoints = new PointArray();
            PointArray outerPoints = ToAbsolutePoints(relativePoints);
            PointArray[] combinedOpeningEdgePoints = GetCombinedOpeningEdgePoints(divideSetting);
            i = 0;
            while (i < combinedOpeningEdgePoints.Length)
            {
                foreach (Math.Point item in combinedOpeningEdgePoints[i])
                {
                    if (!crossedPoints.Contains(item) && !outerPoints.Contains(item))
                    {
                        crossedPoints.Add(item);
                    }
                }

                i++;
            }

            GC.KeepAlive(this);
            return crossedPoints;
        }

        /// <summary>
        /// World-space circle for an opening index. An invalid index yields a zero-radius circle at
        /// the hatch origin with the hatch frame, so callers always receive a value.
        /// </summary>
        public ValleLia.Math.Circle GetOpeningCircle(int index)
        {
            int isValid;
            ValleLia.Math.Circle circle = default(ValleLia.Math.Circle);
            if (index >= 0 && index < OpeningList.Count())
            {
                isValid = 1;
            }
            else
            {
                isValid = 0;
            }

            GC.KeepAlive(this);
            if ((byte)isValid != 0)
            {
                circle = OpeningList.GetOpeningCircle(index, Vector, Normal);
                Point2D center2D = circle.Center.ToPoint2D();
                Math.Point center = ToAbsolutePoint(center2D);
                circle.Center = center;
            }
            else
            {
                circle.Center = this.Point;
                circle.Normal = Normal;
                circle.Vector = Vector;
                circle.Radius = 0.0;
            }

            return circle;
        }

        /// <summary>
        /// Adds a circular opening only when the radius exceeds 0.001; smaller radii are dropped
        /// without notice. The centre is stored in local coordinates.
        /// </summary>
        public void AddOpening(Math.Point center, double radius)
        {
            int isValid;
            if (radius > 0.001)
            {
                isValid = 1;
            }
            else
            {
                isValid = 0;
            }

            if ((byte)isValid != 0)
            {
                Point2D relativeCenter = ToRelativePoint(center);
                OpeningList.Add(relativeCenter, radius);
            }

            GC.KeepAlive(this);
        }

        /// <summary>
        /// Adds a polygon opening only when IsValidOpeningPointArray accepts the points; rejected
        /// input is dropped without notice.
        /// </summary>
        public void AddOpening(PointArray points)
        {
            if (IsValidOpeningPointArray(points))
            {
                OpeningList.Add(ToRelativePoints(points));
            }

            GC.KeepAlive(this);
        }

        /// <summary>
        /// Replaces an opening's points only when both the index and the new points pass
        /// validation; otherwise nothing changes.
        /// </summary>
        public void SetOpeningPoints(int index, PointArray points)
        {
            int isValid;
            if (index >= 0 && index < OpeningList.Count())
            {
                isValid = 1;
            }
            else
            {
                isValid = 0;
            }

            GC.KeepAlive(this);
            if ((byte)isValid != 0 && IsValidOpeningPointArray(points))
            {
                OpeningList.SetOpeningPoints(index, ToRelativePoints(points));
            }

            GC.KeepAlive(this);
        }

        /// <summary>
        /// Turns the opening at index into a circle only for a valid index and a radius above
        /// 0.001; otherwise nothing changes.
        /// </summary>
        public void SetOpeningCircle(int index, Math.Point center, double radius)
        {
            int isValid;
            if (index >= 0 && index < OpeningList.Count())
            {
                isValid = 1;
            }
            else
            {
                isValid = 0;
            }

            GC.KeepAlive(this);
            if ((byte)isValid != 0)
            {
                int isValidRadius;
                if (radius > 0.001)
                {
                    isValidRadius = 1;
                }
                else
                {
                    isValidRadius = 0;
                }

                if ((byte)isValidRadius != 0)
                {
                    Point2D relativeCenter = ToRelativePoint(center);
                    OpeningList.SetOpeningPoints(index, relativeCenter, radius);
                }
            }

            GC.KeepAlive(this);
        }

        public void UpdateOpeningCircleToRect(DivideSetting divideSetting)
        {
            OpeningList.UpdateCircleToRect(divideSetting);
            GC.KeepAlive(this);
        }

        /// <summary>
        /// Indices outside the opening list are ignored rather than raising an error.
        /// </summary>
        public void RemoveOpeningAt(int index)
        {
            int isValid;
            if (index >= 0 && index < OpeningList.Count())
            {
                isValid = 1;
            }
            else
            {
                isValid = 0;
            }

            GC.KeepAlive(this);
            if ((byte)isValid != 0)
            {
                OpeningList.RemoveAt(index);
            }

            GC.KeepAlive(this);
        }

        /// <summary>
        /// Drops openings for which IntersectWith against the local rounded boundary is false. The
        /// loop runs from the last index down, so a RemoveAt never shifts an opening that is still
        /// to be checked; removing index 3 leaves 0 to 2 in place.
        /// </summary>
        public void RemoveOutsideOpenings()
        {
            int i = 0;
            PointArray points = GetPoints(1.0, null);
            Point2DArray relativePoints = ToRelativePoints(points);
            i = OpeningList.Count() - 1;
            if (i >= 0)
            {
                do
                {
                    if (!OpeningList[i].IntersectWith(relativePoints))
                    {
                        OpeningList.RemoveAt(i);
                    }

                    i--;
                } while (i >= 0);
            }

            GC.KeepAlive(this);
        }

        /// <summary>
        /// Returns true at the first circle opening found; no openings, or only polygon openings,
        /// give false.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        public bool ExistsOpeningCircle()
        {
            int i = 0;
            if (0 < OpeningList.Count())
            {
                while (true)
                {
                    if (OpeningList.IsCircle(i))
                    {
                        break;
                    }

                    i++;
                    if (i >= OpeningList.Count())
                    {
                        GC.KeepAlive(this);
                        return false;
                    }
                }

                return true;
            }

            GC.KeepAlive(this);
            return false;
        }

        /// <summary>
        /// Out-of-range indices report false rather than failing.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        public bool IsOpeningCircle(int index)
        {
            int isValid;
            if (index >= 0 && index < OpeningList.Count())
            {
                isValid = 1;
            }
            else
            {
                isValid = 0;
            }

            GC.KeepAlive(this);
            if ((byte)isValid != 0)
            {
                bool result = OpeningList.IsCircle(index);
                GC.KeepAlive(this);
                return result;
            }

            GC.KeepAlive(this);
            return false;
        }

        /// <summary>
        /// Returns true at the first opening for which the boundary's Spatial result against that
        /// opening lacks the Inside flag; no openings means no error.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        public bool IsOpeningError()
        {
            int i = 0;
            if (0 < OpeningList.Count())
            {
                while (true)
                {
                    Point2DArray openingPoints;
                    if (OpeningList.IsCircle(i))
                    {
                        ValleLia.Math.Circle circle = OpeningList.GetOpeningCircle(i, Vector, Normal);
                        Point2D center2D = circle.Center.ToPoint2D();
                        Math.Point center = ToAbsolutePoint(center2D);
                        circle.Center = center;
                        // Circle openings are divided with Calc.DefaultDivideSetting so they can
                        // be tested as polygons in local coordinates like the other openings.
                        openingPoints = ToRelativePoints(circle.Divide(Calc.DefaultDivideSetting));
                    }
                    else
                    {
                        openingPoints = OpeningList.GetOpeningPoints2D(i);
                    }

                    PointArray points = GetPoints(1.0, null);
                    SpatialResult spatialResult = ToRelativePoints(points).Spatial(openingPoints);
                    if (!spatialResult.HasFlag(SpatialResult.Inside))
                    {
                        break;
                    }

                    i++;
                    if (i >= OpeningList.Count())
                    {
                        GC.KeepAlive(this);
                        return false;
                    }
                }

                return true;
            }

            GC.KeepAlive(this);
            return false;
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public bool IsValidOpeningIndex(int index)
        {
            int isValid;
            if (index >= 0 && index < OpeningList.Count())
            {
                isValid = 1;
            }
            else
            {
                isValid = 0;
            }

            GC.KeepAlive(this);
            return (byte)isValid != 0;
        }

        /// <summary>
        /// Requires at least three points and a local area above 0.001; null gives false. The area
        /// is measured after the points are projected onto the hatch plane.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        public bool IsValidOpeningPointArray(PointArray points)
        {
            if (points != null && points.Count >= 3)
            {
                Point2DArray relativePoints = ToRelativePoints(points);
                if (relativePoints.GetArea() - 0.001 > 0.0)
                {
                    GC.KeepAlive(this);
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Uses the same 0.001 threshold that AddOpening and SetOpeningCircle apply to circle
        /// radii.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        public bool IsValidOpeningRadius(double radius)
        {
            int isValid;
            if (radius > 0.001)
            {
                isValid = 1;
            }
            else
            {
                isValid = 0;
            }

            return (byte)isValid != 0;
        }

        /// <summary>
        /// Local to world: the 2D point is lifted to 3D, rotated by the frame matrix and offset by
        /// the origin. For points on the plane it undoes ToRelativePoint.
        /// </summary>
        private Math.Point ToAbsolutePoint(Point2D point)
        {
            Matrix mat = Matrix.FromPlane(Normal, Vector);
            Math.Point point3D = point.op_Implicit();
            Math.Point transformed = point3D * mat;
            Math.Point result = this.Point + transformed;
            GC.KeepAlive(this);
            return result;
        }

        /// <summary>
        /// Array form of ToAbsolutePoint that builds the frame matrix once and reuses it for every
        /// point.
        /// </summary>
        private PointArray ToAbsolutePoints(Point2DArray points)
        {
            PointArray pointArray = null;
            Matrix mat = Matrix.FromPlane(Normal, Vector);
            pointArray = new PointArray(points.Count);
            foreach (Point2D item in points)
            {
                Math.Point point = item.op_Implicit();
                Math.Point transformed = point * mat;
                Math.Point absolute = this.Point + transformed;
                pointArray.Add(absolute);
            }

            GC.KeepAlive(this);
            return pointArray;
        }

        /// <summary>
        /// World to local: subtracts the origin, rotates into plane axes and drops Z, so a point
        /// off the plane is projected onto it.
        /// </summary>
        private Point2D ToRelativePoint(Math.Point point)
        {
            Point2D point2D = default(Point2D);
            Math.Point relative = default(Math.Point);
            Matrix mat = Matrix.ToPlane(Normal, Vector);
            relative = (point - this.Point) * mat;
            point2D = new Point2D(relative.X, relative.Y);
            Point2D result = point2D;
            GC.KeepAlive(this);
            return result;
        }

        /// <summary>
        /// Array form of ToRelativePoint with one shared matrix; every point is projected onto the
        /// plane in the same way.
        /// </summary>
        private Point2DArray ToRelativePoints(PointArray points)
        {
            Point2DArray point2DArray = null;
            Point2D point2D = default(Point2D);
            Matrix mat = Matrix.ToPlane(Normal, Vector);
            point2DArray = new Point2DArray(points.Count);
            foreach (Math.Point item in points)
            {
                Math.Point point = (item - this.Point) * mat;
                point2D = new Point2D(point.X, point.Y);
                point2DArray.Add(point2D);
            }

            GC.KeepAlive(this);
            return point2DArray;
        }

        /// <summary>
        /// Returns the radius actually usable at each vertex so fillets never overlap along an
        /// edge. The first pass finds each rounded corner's tangent length, r / tan(half angle),
        /// which is how far its fillet runs into both adjacent edges. The second pass lowers radii
        /// on edges too short for both tangents; values are only ever reduced.
        /// </summary>
        private double[] GetRevisedRadiuses()
        {
            int i = 0;
            int nextIndex = 0;
            int prevIndex = 0;
            double[] result = new double[vertices.Count];
            double[] angles = new double[vertices.Count];
            double[] tangentLengths = new double[vertices.Count];
            i = 0;
            if (0 < vertices.Count)
            {
                do
                {
                    result[i] = radiuses[i];
                    angles[i] = 0.0;
                    tangentLengths[i] = 0.0;
                    if (!Calc.IsNearZero(radiuses[i]))
                    {
                        if (i == 0)
                        {
                            prevIndex = vertices.Count - 1;
                        }
                        else
                        {
                            prevIndex = i - 1;
                        }

                        if (i == vertices.Count - 1)
                        {
                            nextIndex = 0;
                        }
                        else
                        {
                            nextIndex = i + 1;
                        }

                        Point2D current = vertices[i];
                        Point2D toPrev2D = vertices[prevIndex] - current;
                        Math.Point toPrev = toPrev2D.op_Implicit();
                        Point2D current2 = vertices[i];
                        Point2D toNext2D = vertices[nextIndex] - current2;
                        Math.Point toNext = toNext2D.op_Implicit();
                        // Collinear neighbours form no corner, so angle and tangent length stay 0
                        // and the requested radius passes through unchanged.
                        if (!Math.Point.IsParallel(toPrev, toNext))
                        {
                            angles[i] = Math.Point.Angle(toPrev, toNext);
                            double radius = radiuses[i];
                            // A 90 degree corner with r = 2 has tan 45 = 1, so its fillet uses 2
                            // units of each adjacent edge.
                            double tangentLength = radius / System.Math.Tan(Angle.ToRadian(angles[i] * 0.5));
                            tangentLengths[i] = tangentLength;
                        }
                    }

                    i++;
                } while (i < vertices.Count);
            }

            // The second pass walks every edge from vertex i to the next, wrapping the last vertex
            // back to 0.
            i = 0;
            if (0 < vertices.Count)
            {
                do
                {
                    int next;
                    if (i == vertices.Count - 1)
                    {
                        next = 0;
                    }
                    else
                    {
                        next = i + 1;
                    }

                    Point2D nextVertex = vertices[next];
                    Point2D edge = vertices[i] - nextVertex;
                    double edgeLength = edge.Length();
                    double nextTangent = tangentLengths[next];
                    double currentTangent = tangentLengths[i];
                    // Edges long enough for both tangents are left alone. Otherwise at least one
                    // tangent exceeds half the edge, since two halves would fit, and one of three
                    // cases applies.
                    if (!(edgeLength >= nextTangent + currentTangent))
                    {
                        double halfLength = edgeLength * 0.5;
                        // Both fillets want more than half the edge, so each is cut to use exactly
                        // half. With edge 3 between two 90 degree corners of r = 2, half is 1.5
                        // and both radii become 1.5.
                        if (currentTangent > halfLength && nextTangent > halfLength)
                        {
                            double currentRadius = System.Math.Tan(Angle.ToRadian(angles[i] * 0.5)) * halfLength;
                            double nextRadius = System.Math.Tan(Angle.ToRadian(angles[next] * 0.5)) * halfLength;
                            if (currentRadius < result[i])
                            {
                                result[i] = currentRadius;
                            }

                            if (nextRadius < result[next])
                            {
                                result[next] = nextRadius;
                            }
                        }
                        else if (currentTangent > halfLength && nextTangent <= halfLength)
                        {
                            // Only this corner is too large, so it gets what the next corner
                            // leaves. With edge 2.5 and tangents 2 and 1, 2.5 - 1 = 1.5 remains,
                            // so a 90 degree corner drops to r = 1.5.
                            double remainingLength = edgeLength - tangentLengths[next];
                            double currentRadius = System.Math.Tan(Angle.ToRadian(angles[i] * 0.5)) * remainingLength;
                            if (currentRadius < 0.0)
                            {
                                currentRadius = 0.0;
                            }

                            if (currentRadius < result[i])
                            {
                                result[i] = currentRadius;
                            }
                        }
                        else if (currentTangent <= halfLength && nextTangent > halfLength)
                        {
                            // Mirror case for the next corner; a negative leftover is clamped to 0
                            // before the minimum is taken.
                            double remainingLength = edgeLength - tangentLengths[i];
                            double nextRadius = System.Math.Tan(Angle.ToRadian(angles[next] * 0.5)) * remainingLength;
                            if (nextRadius < 0.0)
                            {
                                nextRadius = 0.0;
                            }

                            if (nextRadius < result[next])
                            {
                                result[next] = nextRadius;
                            }
                        }
                    }

                    i++;
                } while (i < vertices.Count);
            }

            GC.KeepAlive(this);
            return result;
        }

        /// <summary>
        /// Builds the hatch as a flat list of point pairs: entries 2k and 2k+1 are one dash, and a
        /// pair with equal ends is a valvavan. Work is done in the hatch plane, then moved back to world
        /// space. Returns null when the point limit is exceeded so callers can skip drawing, and an
        /// empty list when the boundary has fewer than three points.
        /// </summary>
        private PointArray GetHatchPoints(double scale, DivideSetting setting)
        {
            PointArray hatchPoints = new PointArray();
            // The boundary is built at scale 1 and the requested scale is applied only to the
            // finished points. A boundary with fewer than three points returns the empty array.
            PointArray boundary = GetPoints(1.0, setting);
            if (boundary != null && boundary.Count > 2)
            {
                Matrix toPlane = Matrix.ToPlane(Normal, Vector);
                Matrix fromPlane = Matrix.FromPlane(Normal, Vector);
                // The boundary is turned into plane-aligned axes with the same matrix
                // ToRelativePoint uses, but the origin is not subtracted, so only X and Y matter
                // until the Z is reset.
                boundary.Rotate(toPlane);
                Math.Point minimum = boundary.Minimum();
                Math.Point maximum = boundary.Maximum();
                // The boundary's bounding rectangle; IsCross against it decides when stepping to
                // further lines can stop.
                PointArray range = new PointArray();
                Math.Point corner1 = new Math.Point(minimum.X, minimum.Y, 0.0);
                range.Add(corner1);
                Math.Point corner2 = new Math.Point(minimum.X, maximum.Y, 0.0);
                range.Add(corner2);
                Math.Point corner3 = new Math.Point(maximum.X, maximum.Y, 0.0);
                range.Add(corner3);
                Math.Point corner4 = new Math.Point(maximum.X, minimum.Y, 0.0);
                range.Add(corner4);
                List<Pattern> list;
                // A temporary list holds the stored patterns plus a copy of each turned 90
                // degrees, with base point and offset turned too; the stored list is not modified.
                if (DoublePattern)
                {
                    list = new List<Pattern>(patterns.Count * 2);
                    list.AddRange(patterns);
                    int i = 0;
                    if (0 < patterns.Count)
                    {
                        do
                        {
                            Pattern rotatedPattern = patterns[i].Clone();
                            rotatedPattern.Angle = Angle.Revise360(rotatedPattern.Angle + 90.0);
                            rotatedPattern.BasePoint.Rotate(90.0);
                            rotatedPattern.Offset.Rotate(90.0);
                            list.Add(rotatedPattern);
                            i++;
                        } while (i < patterns.Count);
                    }
                }
                else
                {
                    list = patterns;
                }

                using (List<Pattern>.Enumerator enumerator = list.GetEnumerator())
                {
                    while (enumerator.MoveNext())
                    {
                        Pattern current = enumerator.Current;
                        // The line direction is the X unit vector turned by the pattern angle and
                        // then by PatternAngle. The offset to the next line gets only PatternAngle
                        // and PatternScale.
                        Math.Point direction = Math.Point.XVector;
                        direction.RotateZ(current.Angle);
                        direction.RotateZ(PatternAngle);
                        Math.Point offset = current.Offset.op_Implicit();
                        offset.RotateZ(PatternAngle);
                        offset = offset * PatternScale;
                        // A zero offset, or one parallel to the lines, would never reach a new
                        // line, so such patterns are skipped.
                        if (!offset.IsNear() && !direction.IsParallel(offset))
                        {
                            Math.Point origin = current.BasePoint.op_Implicit();
                            origin.RotateZ(PatternAngle);
                            origin = origin * PatternScale;
                            // The hatch's anchor is brought into the same plane axes and added, so
                            // all patterns are positioned relative to one shared point.
                            Math.Point patternOrigin = ToAbsolutePoint(patternBasePoint) * toPlane;
                            origin = origin + patternOrigin;
                            Math.Point center = new Math.Point((maximum.X + minimum.X) * 0.5,
                                (maximum.Y + minimum.Y) * 0.5, 0.0);
                            Math.Point crossPoint = default(Math.Point);
                            Math.Point offsetEnd = origin + offset;
                            Math.Point directionEnd = center + direction;
                            // The origin moves by a whole number of offsets toward the line
                            // through the box centre, so stepping outward starts near the middle
                            // yet stays on the same grid of lines. With offset length 2 and the
                            // cross point 7 away, 7 / 2 = 3.5 truncates to 3, and the origin moves
                            // by 6.
                            if (ValleLia.Math.Line.GetCrossPointXY(center, directionEnd, origin, offsetEnd, ref crossPoint))
                            {
                                Math.Point toCross = crossPoint - origin;
                                // The sign of the valvavan product picks whether the cross point lies
                                // behind or ahead of the origin along the offset.
                                if (Math.Point.Valvavan(offset, toCross) < 0.0)
                                {
                                    double count = toCross.LengthXY() / offset.LengthXY();
                                    Math.Point shift = offset * System.Math.Truncate(count);
                                    origin = origin - shift;
                                }
                                else
                                {
                                    double count = toCross.LengthXY() / offset.LengthXY();
                                    Math.Point shift = offset * System.Math.Truncate(count);
                                    origin = origin + shift;
                                }
                            }

                            // Dash and gap lengths are scaled with the pattern while keeping their
                            // signs.
                            double[] lineStyle = new double[current.LineStyle.Count];
                            int styleIndex = 0;
                            if (0 < current.LineStyle.Count)
                            {
                                do
                                {
                                    double patternScale = PatternScale;
                                    double scaledStyle = current.LineStyle[styleIndex] * patternScale;
                                    lineStyle[styleIndex] = scaledStyle;
                                    styleIndex++;
                                } while (styleIndex < current.LineStyle.Count);
                            }

                            // crossPoints is reused for every line because GetCrossLines clears it
                            // before filling it.
                            PointArray crossPoints = new PointArray();
                            Math.Point linePoint = origin;
                            // The line through the origin is laid first, but only if it crosses
                            // the bounding rectangle.
                            if (IsCross(range, linePoint, direction))
                            {
                                GetCrossLines(boundary, linePoint, direction, crossPoints);
                                GetHatchLinePoints(crossPoints, linePoint, direction, lineStyle, hatchPoints);
                            }

                            // Lines then step by +offset until one misses the rectangle or the
                            // point limit is passed, after which the same is done with -offset.
                            linePoint = origin + offset;
                            if (IsCross(range, linePoint, direction))
                            {
                                while (hatchPoints.Count <= HatchPointLimit)
                                {
                                    GetCrossLines(boundary, linePoint, direction, crossPoints);
                                    GetHatchLinePoints(crossPoints, linePoint, direction, lineStyle,
                                        hatchPoints);
                                    linePoint = linePoint + offset;
                                    if (!IsCross(range, linePoint, direction))
                                    {
                                        break;
                                    }
                                }
                            }

                            linePoint = origin - offset;
                            if (IsCross(range, linePoint, direction))
                            {
                                while (hatchPoints.Count <= HatchPointLimit)
                                {
                                    GetCrossLines(boundary, linePoint, direction, crossPoints);
                                    GetHatchLinePoints(crossPoints, linePoint, direction, lineStyle,
                                        hatchPoints);
                                    linePoint = linePoint - offset;
                                    if (!IsCross(range, linePoint, direction))
                                    {
                                        break;
                                    }
                                }
                            }

                            // Passing the limit after any pattern discards the whole result.
                            if (hatchPoints.Count > HatchPointLimit)
                            {
                                GC.KeepAlive(this);
                                return null;
                            }
                        }
                    }
                }

                // Every point gets the origin's Z in plane axes, which puts it back on the hatch
                // plane before it is rotated into world space.
                Math.Point planeOrigin = this.Point * toPlane;
                hatchPoints.ZClear(planeOrigin.Z);
                hatchPoints.Rotate(fromPlane);
                // Openings cut the pairs after the conversion to world space, because
                // OpeningHatchPoints expects world pairs.
                if (OpeningList.Count() > 0)
                {
                    hatchPoints = OpeningHatchPoints(hatchPoints);
                }

                // The requested scale is applied last, to the finished world points.
                hatchPoints.Scale(scale);
                GC.KeepAlive(this);
                return hatchPoints;
            }

            GC.KeepAlive(this);
            return hatchPoints;
        }

        private PointArray GetHatchPoints(DivideSetting setting)
        {
            return GetHatchPoints(1.0, setting);
        }

        private PointArray GetHatchPoints(double scale)
        {
            return GetHatchPoints(scale, null);
        }

        private PointArray GetHatchPoints()
        {
            return GetHatchPoints(1.0, null);
        }

        /// <summary>
        /// Lays one style period along a single span from sp to ep. Positive entries are dashes,
        /// negative entries are gaps, and an entry near zero becomes a valvavan (a repeated point). The
        /// offset is the span start's distance from the line's base point, so dashes stay in step
        /// across spans and across openings.
        /// </summary>
        private void GetHatchLinePoints(Math.Point sp, Math.Point ep, Math.Point v, double[] lineStyle, double offset,
            PointArray results)
        {
            int styleIndex = 0;
            if (lineStyle != null)
            {
                int styleCount = lineStyle.Length;
                if (styleCount > 0)
                {
                    double period = 0.0;
                    int i = 0;
                    if (0 < styleCount)
                    {
                        do
                        {
                            // The period is the sum of the absolute entries; a style of {3, -1}
                            // gives 4.
                            period = System.Math.Abs(lineStyle[i]) + period;
                            i++;
                        } while (i < lineStyle.Length);
                    }

                    // Reduce the offset into the range 0 up to the period. Offset 10 with period 4
                    // gives 10 - 2 * 4 = 2. Offset -5 gives -5 + 4 = -1 after truncation toward
                    // zero, and the loop below adds 4 to reach 3.
                    double position = offset - (int)(offset / period) * period;
                    if (position >= period)
                    {
                        do
                        {
                            position -= period;
                        } while (position >= period);
                    }

                    if (position < 0.0)
                    {
                        do
                        {
                            position += period;
                        } while (position < 0.0);
                    }

                    styleIndex = 0;
                    // Walk through the entries until the position falls inside one. With {3, -1},
                    // position 3 subtracts 3 and moves to the gap entry, where 0 < 1 stops,
                    // leaving 1 unit of gap. Position 2 stays in the first dash with 1 unit left.
                    if (position >= System.Math.Abs(lineStyle[0]))
                    {
                        do
                        {
                            position -= System.Math.Abs(lineStyle[styleIndex]);
                            styleIndex++;
                            styleIndex = styleIndex < lineStyle.Length ? styleIndex : 0;
                        } while (position >= System.Math.Abs(lineStyle[styleIndex]));
                    }

                    Math.Point point = sp;
                    double remaining = System.Math.Abs(lineStyle[styleIndex]) - position;
                    bool isGap = lineStyle[styleIndex] < 0.0;
                    // Emit pieces until ep is reached or the point limit is passed. Each dash adds
                    // a pair; gaps add nothing but still advance the point.
                    if (results.Count <= HatchPointLimit)
                    {
                        do
                        {
                            if (Calc.IsNearZero(remaining))
                            {
                                results.Add(point);
                                results.Add(point);
                            }
                            else
                            {
                                // The span ends inside the current entry, so a dash is cut at ep
                                // and the span is finished.
                                if (point.Distance(ep) <= remaining)
                                {
                                    if (!isGap)
                                    {
                                        results.Add(point);
                                        results.Add(ep);
                                    }

                                    GC.KeepAlive(this);
                                    return;
                                }

                                // v is a unit direction here, built by rotating the X unit vector,
                                // so multiplying it by remaining advances by exactly that length.
                                Math.Point step = v * remaining;
                                Math.Point nextPoint = point + step;
                                if (!isGap)
                                {
                                    results.Add(point);
                                    results.Add(nextPoint);
                                }

                                point = nextPoint;
                            }

                            // Move to the next entry cyclically, wrapping back to 0 after the last
                            // one.
                            styleIndex++;
                            styleIndex = styleIndex < lineStyle.Length ? styleIndex : 0;
                            double style = lineStyle[styleIndex];
                            if (style >= 0.0)
                            {
                                remaining = style;
                                isGap = false;
                            }
                            else
                            {
                                remaining = System.Math.Abs(style);
                                isGap = true;
                            }
                        } while (results.Count <= HatchPointLimit);

                        GC.KeepAlive(this);
                        return;
                    }

                    GC.KeepAlive(this);
                    return;
                }
            }

            // Without a style the whole span becomes one solid dash.
            results.Add(sp);
            results.Add(ep);
            GC.KeepAlive(this);
        }

        /// <summary>
        /// Feeds each pair of sorted cross points to the span routine as one inside span. The start
        /// offset is the signed distance of the span's start from the line's base point, negative
        /// when it lies behind along v, so the dash phase stays continuous along the whole line. An
        /// odd last point is ignored.
        /// </summary>
        private void GetHatchLinePoints(PointArray crossPoints, Math.Point p, Math.Point v, double[] lineStyle,
            PointArray results)
        {
            int i = 0;
            double startOffset = 0.0;
            if (0 < crossPoints.Count - 1)
            {
                do
                {
                    bool isReverse = false;
                    Math.Point toCross = crossPoints[i] - p;
                    v.IsParallelXY(toCross, ref isReverse);
                    if (isReverse)
                    {
                        Math.Point point = crossPoints[i];
                        startOffset = -p.DistanceXY(point);
                    }
                    else
                    {
                        Math.Point point = crossPoints[i];
                        startOffset = p.DistanceXY(point);
                    }

                    Math.Point ep = crossPoints[i + 1];
                    Math.Point sp = crossPoints[i];
                    GetHatchLinePoints(sp, ep, v, lineStyle, startOffset, results);
                    i += 2;
                } while (i < crossPoints.Count - 1);
            }

            GC.KeepAlive(this);
        }

        /// <summary>
        /// Finds where the infinite line through basePoint along vector meets the closed boundary
        /// and returns the hits sorted along vector, so entries 0-1, 2-3 and so on bound inside
        /// spans. A hit on a vertex is met twice, as the end of one edge and the start of the next,
        /// and must add either an odd or an even number of points.
        /// </summary>
        private void GetCrossLines(PointArray pointArray, Math.Point basePoint, Math.Point vector,
            PointArray linePoints)
        {
            double startSide = 0.0;
            linePoints.Clear();
            Math.Point sideVector = vector;
            sideVector.RotateZ(90.0);
            bool onVertex = false;
            Math.Point vertexPoint = default(Math.Point);
            Math.Point crossPoint = default(Math.Point);
            int prevIndex = pointArray.Count - 1;
            int index = 0;
            if (0 < pointArray.Count)
            {
                do
                {
                    Math.Point current = pointArray[index];
                    if (ValleLia.Math.Line.GetProjectPointOnSegmentInXY(pointArray[prevIndex], current, basePoint,
                            vector, ref crossPoint))
                    {
                        Math.Point currentPoint = pointArray[index];
                        // Hit at the end of this edge: remember the vertex and the sign of
                        // Valvavan between the side vector and this edge, and let the following
                        // edge decide what to add.
                        if (crossPoint.IsNearXY(currentPoint))
                        {
                            onVertex = true;
                            vertexPoint = crossPoint;
                            Math.Point prevPoint = pointArray[prevIndex];
                            Math.Point edge = pointArray[index] - prevPoint;
                            startSide = Math.Point.Valvavan(sideVector, edge);
                        }
                        else
                        {
                            Math.Point prevPoint = pointArray[prevIndex];
                            // Hit at the start of this edge: it only matters after a recorded
                            // vertex; without one it belongs to the last vertex, which the
                            // wrap-around pass below resolves.
                            if (crossPoint.IsNearXY(prevPoint))
                            {
                                if (onVertex)
                                {
                                    Math.Point edge = pointArray[index] - prevPoint;
                                    double endSide = Math.Point.Valvavan(sideVector, edge);
                                    if (crossPoint.IsNearXY(vertexPoint))
                                    {
                                        // At a single vertex, matching signs add one point, which
                                        // flips inside and outside in the later pairing; differing
                                        // signs add none, so a line that only touches the corner
                                        // leaves the pairing unchanged.
                                        if (endSide > 0.0 && startSide > 0.0 || endSide < 0.0 && startSide < 0.0)
                                        {
                                            linePoints.Add(crossPoint);
                                        }
                                    }
                                    else if (endSide > 0.0 && startSide > 0.0 || endSide < 0.0 && startSide < 0.0)
                                    {
                                        // The hit has moved from the recorded vertex to another,
                                        // as when a boundary edge lies along the line. Matching
                                        // signs keep one of the two points, chosen by the sign of
                                        // Valvavan between vector and their difference; differing
                                        // signs keep both.
                                        Math.Point between = crossPoint - vertexPoint;
                                        if (Math.Point.Valvavan(vector, between) < 0.0)
                                        {
                                            linePoints.Add(vertexPoint);
                                        }
                                        else
                                        {
                                            linePoints.Add(crossPoint);
                                        }
                                    }
                                    else
                                    {
                                        linePoints.Add(vertexPoint);
                                        linePoints.Add(crossPoint);
                                    }

                                    onVertex = false;
                                }
                            }
                            else
                            {
                                // An ordinary crossing inside an edge adds its point and cancels
                                // any pending vertex.
                                linePoints.Add(crossPoint);
                                onVertex = false;
                            }
                        }
                    }

                    prevIndex = index;
                    index++;
                } while (index < pointArray.Count);

                // A vertex recorded on the last edge has its following edge at the start of the
                // array, so the first edge the line meets from the closing edge onward is resolved
                // by the same rules.
                if (onVertex)
                {
                    int prev = pointArray.Count - 1;
                    int next = 0;
                    bool found = false;
                    while (next < pointArray.Count)
                    {
                        Math.Point lineEnd = basePoint + vector;
                        Math.Point nextPoint = pointArray[next];
                        if (ValleLia.Math.Line.GetCrossPointXY(pointArray[prev], nextPoint, basePoint, lineEnd,
                                ref crossPoint))
                        {
                            if (ValleLia.Math.Line.IsOnLineXY(pointArray[prev], nextPoint, crossPoint))
                            {
                                found = true;
                                break;
                            }
                        }

                        prev = next;
                        next++;
                    }

                    if (found)
                    {
                        Math.Point nextPoint = pointArray[next];
                        if (!crossPoint.IsNearXY(nextPoint))
                        {
                            Math.Point prevPoint = pointArray[prev];
                            if (crossPoint.IsNearXY(prevPoint))
                            {
                                Math.Point edge = pointArray[next] - prevPoint;
                                double endSide = Math.Point.Valvavan(sideVector, edge);
                                if (crossPoint.IsNearXY(vertexPoint))
                                {
                                    if (endSide > 0.0 && startSide > 0.0 || endSide < 0.0 && startSide < 0.0)
                                    {
                                        linePoints.Add(crossPoint);
                                    }
                                }
                                else if (endSide > 0.0 && startSide > 0.0 || endSide < 0.0 && startSide < 0.0)
                                {
                                    Math.Point between = crossPoint - vertexPoint;
                                    if (Math.Point.Valvavan(vector, between) < 0.0)
                                    {
                                        linePoints.Add(vertexPoint);
                                    }
                                    else
                                    {
                                        linePoints.Add(crossPoint);
                                    }
                                }
                                else
                                {
                                    linePoints.Add(vertexPoint);
                                    linePoints.Add(crossPoint);
                                }
                            }
                        }
                    }
                }
            }

            // Sorting along vector makes consecutive points bound spans, and the callers pair them
            // in this order.
            linePoints.Sort(vector);
            GC.KeepAlive(this);
        }

        /// <summary>
        /// True when the infinite line through p along v meets any edge of the closed polygon,
        /// including the closing edge from the last point to the first. points must not be empty,
        /// since points[0] is read.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        private bool IsCross(PointArray points, Math.Point p, Math.Point v)
        {
            Math.Point p2 = p + v;
            Math.Point crossPoint = default(Math.Point);
            int lastIndex = points.Count - 1;
            int i = 0;
            if (0 < lastIndex)
            {
                do
                {
                    Math.Point next = points[i + 1];
                    if (ValleLia.Math.Line.GetCrossPointXY(points[i], next, p, p2, ref crossPoint))
                    {
                        if (ValleLia.Math.Line.IsOnLineXY(points[i], next, crossPoint))
                        {
                            GC.KeepAlive(this);
                            return true;
                        }
                    }

                    i++;
                } while (i < lastIndex);
            }

            Math.Point first = points[0];
            if (ValleLia.Math.Line.GetCrossPointXY(points[lastIndex], first, p, p2, ref crossPoint))
            {
                if (ValleLia.Math.Line.IsOnLineXY(points[lastIndex], first, crossPoint))
                {
                    GC.KeepAlive(this);
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Cuts each world pair by the openings: the pair is taken into local coordinates,
        /// OpeningList.Cut returns the pieces that survive, and those are appended back in world
        /// space. An unpaired last point is dropped.
        /// </summary>
        private PointArray OpeningHatchPoints(PointArray points)
        {
            int i = 0;
            PointArray pointArray = new PointArray();
            while (i < points.Count - 1)
            {
                Math.Point start = points[i];
                Point2D relativeStart = ToRelativePoint(start);
                Math.Point end = points[i + 1];
                Point2D relativeEnd = ToRelativePoint(end);
                foreach (Point2DArray item in OpeningList.Cut(relativeStart, relativeEnd))
                {
                    pointArray.Add(ToAbsolutePoints(item));
                }

                i += 2;
            }

            GC.KeepAlive(this);
            return pointArray;
        }

        /// <summary>
        /// Sends the hatch to two sinks: real segments to lineItem and valvavan pairs to pointItem.
        /// Points are produced at the surface's TransformScale and then passed through its
        /// TransformMatrix; without a surface, scale 1 and no matrix are used. A null result at the
        /// point limit draws nothing.
        /// </summary>
        private void AddDrawItemsTo(IAddDrawItem lineItem, IAddDrawItem pointItem, IDrawingSurface drawingSurface)
        {
            PointArray hatchPoints = GetHatchPoints(drawingSurface?.TransformScale ?? 1.0);
            if (hatchPoints == null)
            {
                return;
            }

            PointArray pointArray = hatchPoints;
            if (drawingSurface != null)
            {
                int i = 0;
                if (0 < pointArray.Count)
                {
                    do
                    {
                        Matrix transformMatrix = drawingSurface.TransformMatrix;
                        Math.Point source = pointArray[i];
                        Math.Point item = source * transformMatrix;
                        pointArray[i] = item;
                        i++;
                    } while (i < pointArray.Count);
                }
            }

            int index = 0;
            if (0 < pointArray.Count - 1)
            {
                do
                {
                    Math.Point end = pointArray[index + 1];
                    Math.Point start = pointArray[index];
                    if (start.IsNearXY(end))
                    {
                        Math.Point p = pointArray[index];
                        Math.Point p2 = pointArray[index];
                        // The point sink receives the same point as both ends of a zero-length
                        // line.
                        pointItem.AddLine(p2, p);
                    }
                    else
                    {
                        Math.Point lineEnd = pointArray[index + 1];
                        Math.Point lineStart = pointArray[index];
                        lineItem.AddLine(lineStart, lineEnd);
                    }

                    index += 2;
                } while (index < pointArray.Count - 1);
            }

            GC.KeepAlive(this);
        }

        /// <summary>
        /// Builds a new Hatch and fills it through Copy, so pattern objects are duplicated rather
        /// than shared with this one.
        /// </summary>
        public override Primitive Clone()
        {
            Hatch hatch = new Hatch();
            hatch.Copy(this);
            return hatch;
        }

        /// <summary>
        /// Copies the base data first, then every Hatch field only when the source is a Hatch.
        /// Patterns are cloned one by one and the lists are refilled in place, so this hatch keeps
        /// its own list objects.
        /// </summary>
        public override void Copy(Primitive sourcePrimitive)
        {
            base.Copy(sourcePrimitive);
            if (sourcePrimitive is Hatch hatch)
            {
                PenColor = hatch.PenColor;
                PenWidth = hatch.PenWidth;
                PenPattern = hatch.PenPattern;
                CGColor = hatch.CGColor;
                this.Point = hatch.Point;
                Normal = hatch.Normal;
                Vector = hatch.Vector;
                patternBasePoint = hatch.patternBasePoint;
                PatternAngle = hatch.PatternAngle;
                PatternScale = hatch.PatternScale;
                DoublePattern = hatch.DoublePattern;
                FrameDisplay = hatch.FrameDisplay;
                FrameColor = hatch.FrameColor;
                FrameWidth = hatch.FrameWidth;
                FramePattern = hatch.FramePattern;
                PatternCode = hatch.PatternCode;
                HatchName = hatch.HatchName;
                vertices.Clear();
                vertices.Add(hatch.vertices);
                radiuses.Clear();
                radiuses.AddRange(hatch.radiuses);
                patterns.Clear();
                int i = 0;
                if (0 < hatch.patterns.Count)
                {
                    do
                    {
                        patterns.Add(hatch.patterns[i].Clone());
                        i++;
                    } while (i < hatch.patterns.Count);
                }

                patternParameters.Clear();
                patternParameters.AddRange(hatch.patternParameters);
                OpeningList.Clear();
                OpeningList.Copy(hatch.OpeningList);
            }

            GC.KeepAlive(this);
        }

        /// <summary>
        /// Reads fields in the order and under the names that Write stores them: the scalar fields,
        /// then VertexCount with X.i, Y.i and R.i per vertex, then PatternCount with each pattern's
        /// angle, base point, offset and style list, then the parameters, and finally the openings.
        /// </summary>
        public override void Read(DictionaryReader reader, string key)
        {
            base.Read(reader, key);
            int index = 0;
            int vertexCount = 0;
            reader.ReadInt16(key + "PenColor", ref PenColor);
            reader.ReadInt16(key + "PenWidth", ref PenWidth);
            reader.ReadInt16(key + "PenPattern", ref PenPattern);
            reader.ReadUInt32(key + "CGColor", ref CGColor);
            reader.ReadPoint(key + "Point", ref this.Point);
            reader.ReadPoint(key + "Normal", ref Normal);
            reader.ReadPoint(key + "Vector", ref Vector);
            // The anchor is read into a local value first, because its two coordinates are read
            // separately by reference.
            Point2D basePoint = default(Point2D);
            reader.ReadDouble(key + "PatternBasePoint.X", ref basePoint.X);
            reader.ReadDouble(key + "PatternBasePoint.Y", ref basePoint.Y);
            patternBasePoint = basePoint;
            reader.ReadDouble(key + "PatternAngle", ref PatternAngle);
            reader.ReadDouble(key + "PatternScale", ref PatternScale);
            reader.ReadBoolean(key + "DoublePattern", ref DoublePattern);
            reader.ReadBoolean(key + "FrameDisplay", ref FrameDisplay);
            reader.ReadInt16(key + "FrameColor", ref FrameColor);
            reader.ReadInt16(key + "FrameWidth", ref FrameWidth);
            reader.ReadInt16(key + "FramePattern", ref FramePattern);
            reader.ReadString("PatternCode", ref PatternCode);
            reader.ReadString("HatchName", ref HatchName);
            vertexCount = 0;
            reader.ReadInt32(key + "VertexCount", ref vertexCount);
            vertices.Clear();
            // Capacities are preset from the stored count before the per-item keys are read, and
            // both parallel lists are refilled together.
            vertices.Capacity = vertexCount;
            radiuses.Clear();
            radiuses.Capacity = vertexCount;
            index = 0;
            if (0 < vertexCount)
            {
                do
                {
                    Point2D point2D = default(Point2D);
                    reader.ReadDouble(key + "X." + index, ref point2D.X);
                    reader.ReadDouble(key + "Y." + index, ref point2D.Y);
                    vertices.Add(point2D);
                    double radius = 0.0;
                    reader.ReadDouble(key + "R." + index, ref radius);
                    radiuses.Add(radius);
                    index++;
                } while (index < vertexCount);
            }

            int patternCount = 0;
            reader.ReadInt32(key + "PatternCount", ref patternCount);
            patterns.Clear();
            patterns.Capacity = patternCount;
            int patternIndex = 0;
            if (0 < patternCount)
            {
                do
                {
                    Pattern pattern = new Pattern();
                    reader.ReadDouble(key + "Pattern." + patternIndex + ".Angle", ref pattern.Angle);
                    reader.ReadDouble(key + "Pattern." + patternIndex + ".BasePoint.X", ref pattern.BasePoint.X);
                    reader.ReadDouble(key + "Pattern." + patternIndex + ".BasePoint.Y", ref pattern.BasePoint.Y);
                    reader.ReadDouble(key + "Pattern." + patternIndex + ".Offset.X", ref pattern.Offset.X);
                    reader.ReadDouble(key + "Pattern." + patternIndex + ".Offset.Y", ref pattern.Offset.Y);
                    int lineStyleCount = 0;
                    reader.ReadInt32(key + "Pattern." + patternIndex + ".LineStyleCount", ref lineStyleCount);
                    index = 0;
                    if (0 < lineStyleCount)
                    {
                        do
                        {
                            double style = 0.0;
                            reader.ReadDouble(key + "Pattern." + patternIndex + ".LineStyle." + index, ref style);
                            pattern.LineStyle.Add(style);
                            index++;
                        } while (index < lineStyleCount);
                    }

                    patterns.Add(pattern);
                    patternIndex++;
                } while (patternIndex < patternCount);
            }

            int parameterCount = 0;
            reader.ReadInt32(key + "PatternParameterCount", ref parameterCount);
            patternParameters.Clear();
            patternParameters.Capacity = parameterCount;
            int parameterIndex = 0;
            if (0 < parameterCount)
            {
                do
                {
                    double parameterValue = 0.0;
                    reader.ReadDouble(key + "PatternParameter." + parameterIndex, ref parameterValue);
                    patternParameters.Add(parameterValue);
                    parameterIndex++;
                } while (parameterIndex < parameterCount);
            }

            OpeningList.Read(reader, key);
            GC.KeepAlive(this);
        }

        /// <summary>
        /// Writes the keys that Read expects: vertex i as X.i, Y.i and R.i, and pattern j as
        /// Pattern.j with its angle, base point, offset and style entries under
        /// Pattern.j.LineStyle.k.
        /// </summary>
        public override void Write(DictionaryWriter writer, string key)
        {
            base.Write(writer, key);
            int index = 0;
            int patternIndex = 0;
            int styleIndex = 0;
            writer.WriteInt16(key + "PenColor", PenColor);
            writer.WriteInt16(key + "PenWidth", PenWidth);
            writer.WriteInt16(key + "PenPattern", PenPattern);
            writer.WriteUInt32(key + "CGColor", CGColor);
            writer.WritePoint(key + "Point", this.Point);
            writer.WritePoint(key + "Normal", Normal);
            writer.WritePoint(key + "Vector", Vector);
            double x = patternBasePoint.X;
            writer.WriteDouble(key + "PatternBasePoint.X", x);
            double y = patternBasePoint.Y;
            writer.WriteDouble(key + "PatternBasePoint.Y", y);
            double patternAngle = PatternAngle;
            writer.WriteDouble(key + "PatternAngle", patternAngle);
            double patternScale = PatternScale;
            writer.WriteDouble(key + "PatternScale", patternScale);
            bool doublePattern = DoublePattern;
            writer.WriteBoolean(key + "DoublePattern", doublePattern);

            bool frameDisplay = FrameDisplay;
            writer.WriteBoolean(key + "FrameDisplay", frameDisplay);
            short frameColor = FrameColor;
            writer.WriteInt16(key + "FrameColor", frameColor);
            short frameWidth = FrameWidth;
            writer.WriteInt16(key + "FrameWidth", frameWidth);
            short framePattern = FramePattern;
            writer.WriteInt16(key + "FramePattern", framePattern);
            writer.WriteString("PatternCode", PatternCode);
            writer.WriteString("HatchName", HatchName);

            // Each count is written before its items, so Read can size its loop from it.
            writer.WriteInt32(key + "VertexCount", vertices.Count);
            index = 0;
            if (0 < vertices.Count)
            {
                do
                {
                    Point2D point2D = vertices[index];
                    writer.WriteDouble(key + "X." + index, point2D.X);
                    point2D = vertices[index];
                    writer.WriteDouble(key + "Y." + index, point2D.Y);
                    writer.WriteDouble(key + "R." + index, radiuses[index]);
                    index++;
                } while (index < vertices.Count);
            }

            writer.WriteInt32(key + "PatternCount", patterns.Count);
            patternIndex = 0;
            if (0 < patterns.Count)
            {
                do
                {
                    Pattern pattern = patterns[patternIndex];
                    double angle = pattern.Angle;
                    writer.WriteDouble(key + "Pattern." + patternIndex + ".Angle", angle);
                    double baseX = pattern.BasePoint.X;
                    writer.WriteDouble(key + "Pattern." + patternIndex + ".BasePoint.X", baseX);
                    double baseY = pattern.BasePoint.Y;
                    writer.WriteDouble(key + "Pattern." + patternIndex + ".BasePoint.Y", baseY);
                    double offsetX = pattern.Offset.X;
                    writer.WriteDouble(key + "Pattern." + patternIndex + ".Offset.X", offsetX);
                    double offsetY = pattern.Offset.Y;
                    writer.WriteDouble(key + "Pattern." + patternIndex + ".Offset.Y", offsetY);
                    writer.WriteInt32(key + "Pattern." + patternIndex + ".LineStyleCount", pattern.LineStyle.Count);
                    styleIndex = 0;
                    if (0 < pattern.LineStyle.Count)
                    {
                        do
                        {
                            writer.WriteDouble(key + "Pattern." + patternIndex + ".LineStyle." + styleIndex,
                                pattern.LineStyle[styleIndex]);
                            styleIndex++;
                        } while (styleIndex < pattern.LineStyle.Count);
                    }

                    patternIndex++;
                } while (patternIndex < patterns.Count);
            }

            writer.WriteInt32(key + "PatternParameterCount", patternParameters.Count);
            index = 0;
            if (0 < patternParameters.Count)
            {
                do
                {
                    writer.WriteDouble(key + "PatternParameter." + index, patternParameters[index]);
                    index++;
                } while (index < patternParameters.Count);
            }

            // Openings are written last, after the pattern parameters, matching Read.
            OpeningList.Write(writer, key);
            GC.KeepAlive(this);
        }

        /// <summary>
        /// Fills a DrawEntity with up to five items: hatch lines, valvavan points, hidden outlines,
        /// fill and frame. The outlines come from the rounded boundary merged with the openings,
        /// divided to suit the surface scale, and then scaled and transformed like the hatch
        /// points.
        /// </summary>
        public override void AddDrawItemsToDrawEntity(DrawEntity drawEntity, IDrawingSurface drawingSurface)
        {
            // Hatch lines are skipped for a part that is not shown, and after hidden-line
            // processing has finished unless HL_NoneHiddenLine or HideShowPart is set.
            if (!base.NoneShowPart && (!drawEntity.FinishedHiddenLine || base.HL_NoneHiddenLine ||
                                       base.HideShowPart))
            {
                GdiItem lineItem = new GdiItem();
                lineItem.Hide = HideShowPart;
                lineItem.PenColor = PenColor;
                lineItem.PenWidth = PenWidth;
                lineItem.PenPattern = PenPattern;
                GdiItem pointItem = new GdiItem();
                pointItem.Hide = HideShowPart;
                pointItem.PenColor = PenColor;
                pointItem.PenWidth = PenWidth;
                pointItem.PenPattern = PenPattern;
                pointItem.EndCapRoundPen = true;
                AddDrawItemsTo(lineItem, pointItem, drawingSurface);
                drawEntity.AddGdiItem(lineItem);
                drawEntity.AddGdiItem(pointItem);
            }

            // Arc and circle division follows the surface's TransformScale when a surface is
            // given, and the shading settings otherwise.
            DivideSetting divideSetting = ((drawingSurface != null)
                ? Calc.GetModelDivideSetting(drawingSurface.TransformScale)
                : Application.ShadingSettings.DivideSetting);
            PointArray points = GetPoints();
            Point2DArrayArray openedPoints2DArrayArray =
                OpeningList.GetOpenedPoints2DArrayArray(ToRelativePoints(points), divideSetting, null);
            double transformScale = 1.0;
            if (drawingSurface != null)
            {
                transformScale = drawingSurface.TransformScale;
            }

            Matrix transformMatrix = Matrix.Identity;
            if (drawingSurface != null)
            {
                transformMatrix = drawingSurface.TransformMatrix;
            }

            List<PointArray> list = new List<PointArray>();
            foreach (Point2DArray boundary in openedPoints2DArrayArray.GetOpeningBoundaryData())
            {
                PointArray pointArray = ToAbsolutePoints(boundary);
                pointArray.Scale(transformScale);
                pointArray.Rotate(transformMatrix);
                list.Add(pointArray);
            }

            List<PointArray>.Enumerator enumerator;
            if (!base.NoneHidePart)
            {
                GdiItem hiddenItem = new GdiItem();
                hiddenItem.Hide = true;
                hiddenItem.PenColor = PenColor;
                hiddenItem.PenWidth = PenWidth;
                hiddenItem.PenPattern = PenPattern;
                using (enumerator = list.GetEnumerator())
                {
                    if (enumerator.MoveNext())
                    {
                        PointArray polyline;
                        do
                        {
                            polyline = enumerator.Current;
                            hiddenItem.AddPolyline(polyline, true);
                        } while (enumerator.MoveNext());
                    }
                }

                drawEntity.AddGdiItem(hiddenItem);
            }

            if (base.ShowPaint && !drawEntity.NonePaint)
            {
                FillItem fillItem = new FillItem();
                fillItem.PenColor = PenColor;
                fillItem.Alpha = AlphaPaint;
                fillItem.Always = AlwaysPaint;
                // The fill uses every loop of the opened result directly, while the hidden and
                // frame outlines use the loops from GetOpeningBoundaryData.
                foreach (Point2DArray item in openedPoints2DArrayArray)
                {
                    PointArray fillPoints = ToAbsolutePoints(item);
                    fillPoints.Scale(transformScale);
                    fillPoints.Rotate(transformMatrix);
                    fillItem.AddPolyline(fillPoints);
                }
                drawEntity.AddFillItem(fillItem);
            }

            if (FrameDisplay)
            {
                GdiItem frameItem = new GdiItem();
                frameItem.PenColor = FrameColor;
                frameItem.PenWidth = FrameWidth;
                frameItem.PenPattern = FramePattern;
                using (enumerator = list.GetEnumerator())
                {
                    if (enumerator.MoveNext())
                    {
                        PointArray polyline;
                        do
                        {
                            polyline = enumerator.Current;
                            frameItem.AddPolyline(polyline, true);
                        } while (enumerator.MoveNext());
                    }
                }

                drawEntity.AddGdiItem(frameItem);
            }

            GC.KeepAlive(this);
        }

        /// <summary>
        /// Adds one HiddenEntityItem per call carrying the hatch pen as its cross-line pen; its
        /// line and point lists are filled only when the part is shown, not hidden, and hidden-line
        /// processing has not finished.
        /// </summary>
        public override void AddHiddenItemsToHiddenEntity(HiddenEntity hiddenEntity,
            IDrawingSurface drawingSurface)
        {
            HiddenEntityItem hiddenEntityItem = new HiddenEntityItem();
            hiddenEntityItem.HiddenLineInEntity = !HL_NotHiddenInEntity;
            hiddenEntityItem.Insulation = InsulationMesh;
            hiddenEntityItem.CrossLinePenColor = PenColor;
            hiddenEntityItem.CrossLinePenWidth = PenWidth;
            hiddenEntityItem.CrossLinePenPattern = PenPattern;
            if (!NoneShowPart && !HideShowPart && !HL_NoneHiddenLine && !hiddenEntity.FinishedHiddenLine)
            {
                HiddenLine hiddenLine = new HiddenLine();
                hiddenLine.PenColor = PenColor;
                hiddenLine.PenWidth = PenWidth;
                hiddenLine.PenPattern = PenPattern;
                HiddenLine hiddenPoint = new HiddenLine();
                hiddenPoint.PenColor = PenColor;
                hiddenPoint.PenWidth = PenWidth;
                hiddenPoint.PenPattern = PenPattern;
                hiddenPoint.EndCapRound = true;
                AddDrawItemsTo(hiddenLine, hiddenPoint, drawingSurface);
                hiddenEntityItem.HiddenLines.Add(hiddenLine);
                hiddenEntityItem.HiddenLines.Add(hiddenPoint);
            }

            hiddenEntity.Add(hiddenEntityItem);
            GC.KeepAlive(this);
        }

        /// <summary>
        /// Hatch pairs become shading line segments with short vertex indices. A valvavan becomes a
        /// short segment of 0.1 in each axis, so it still shows.
        /// </summary>
        public override void AddShadingItemsToShadingEntity(ShadingEntity shadingEntity,
            ShadingCreateSettings createSettings)
        {
            int i = 0;
            if (!base.NoneShowPart && !HideShowPart)
            {
                ShadingLineItem shadingLineItem = new ShadingLineItem();
                shadingLineItem.Color = CGColor;
                shadingLineItem.AlphaType = ShadingAlphaType;
                DivideSetting divideSetting = Application.ShadingSettings.DivideSetting;
                PointArray hatchPoints = GetHatchPoints(1.0, divideSetting);
                if (hatchPoints != null)
                {
                    i = 0;
                    if (0 < hatchPoints.Count - 1)
                    {
                        do
                        {
                            Math.Point end = hatchPoints[i + 1];
                            Math.Point start = hatchPoints[i];
                            // Shading tests coincidence in 3D with IsNear, while the drawing path
                            // tests it only in XY with IsNearXY.
                            if (start.IsNear(end))
                            {
                                int vertexIndex = shadingLineItem.VertexCount;
                                Math.Point valvavanStart = hatchPoints[i];
                                shadingLineItem.AddVertex(valvavanStart);
                                Math.Point valvavanSize = new Math.Point(0.10000000149011612, 0.10000000149011612,
                                    0.10000000149011612);
                                Math.Point valvavanEnd = hatchPoints[i] + valvavanSize;
                                shadingLineItem.AddVertex(valvavanEnd);
                                // Each pair gets two new vertices, so the line joins the vertex
                                // count read before the first add and the one after it.
                                shadingLineItem.AddLine((short)vertexIndex, (short)(vertexIndex + 1));
                            }
                            else
                            {
                                int vertexIndex = shadingLineItem.VertexCount;
                                Math.Point lineStart = hatchPoints[i];
                                shadingLineItem.AddVertex(lineStart);
                                Math.Point lineEnd = hatchPoints[i + 1];
                                shadingLineItem.AddVertex(lineEnd);
                                shadingLineItem.AddLine((short)vertexIndex, (short)(vertexIndex + 1));
                            }

                            i += 2;
                        } while (i < hatchPoints.Count - 1);
                    }

                    shadingEntity.Add(shadingLineItem);
                }

                // Each outline loop of the rounded boundary merged with the openings becomes its
                // own closed shading line item.
                if (FrameDisplay)
                {
                    PointArray points = GetPoints(1.0, null);
                    Point2DArrayArray openedPoints2DArrayArray =
                        OpeningList.GetOpenedPoints2DArrayArray(ToRelativePoints(points),
                            Application.ShadingSettings.DivideSetting, null);
                    foreach (Point2DArray item in openedPoints2DArrayArray.GetOpeningBoundaryData())
                    {
                        PointArray pointArray = ToAbsolutePoints(item);
                        ShadingLineItem frameItem = new ShadingLineItem();
                        frameItem.Color = CGColor;
                        frameItem.AlphaType = ShadingAlphaType;
                        frameItem.AddPrimitive(pointArray, true);
                        shadingEntity.Add(frameItem);
                    }
                }

                GC.KeepAlive(this);
            }
        }

        /// <summary>
        /// Turns the hatch into flat primitives for a view range: the rounded boundary is split by
        /// DivideTwist, each face is clipped to the range and has the openings subtracted, and each
        /// resulting face becomes a Hatch in the XY plane, plus paint and closed frame polylines
        /// when enabled. Two or fewer vertices, or a normal for which IsVertical(ZVector) holds,
        /// give an empty list.
        /// </summary>
        public override PrimitiveList Explode2D(Explode2DSettings explode2DSettings, EnvelopeData envelopeData)
        {
            PrimitiveList primitiveList = new PrimitiveList();
            if (vertices.Count <= 2)
            {
                GC.KeepAlive(this);
                return primitiveList;
            }

            if (Normal.IsVertical(Math.Point.ZVector))
            {
                GC.KeepAlive(this);
                return primitiveList;
            }

            ValleLia.Math.Box boundingBox = GetBoundingBox();
            // Contains3D reporting Outside is double-checked on XY extents, and only a box with no
            // XY overlap at all ends with null.
            if (explode2DSettings.Range.Contains3D(boundingBox) == ValleLia.Math.Rectangle.ContainsRes.Outside)
            {
                System.Drawing.RectangleF boxRange = boundingBox.GetRangeOnXY();
                System.Drawing.RectangleF settingsRange = explode2DSettings.Range.GetRangeOnXY();
                if (!settingsRange.IntersectsWith(boxRange))
                {
                    GC.KeepAlive(this);
                    return null;
                }
            }

            PointArray points = GetPoints(1.0, null);
            ValleLia.Math.Polyface polyface = new ValleLia.Math.Polyface();
            polyface.Point = this.Point;
            polyface.Normal = Math.Point.ZVector;
            polyface.Vector = Math.Point.XVector;
            polyface.SetPoints(points);
            // DivideTwist may report openings per face index; below they are combined with the
            // hatch's own openings.
            Dictionary<int, Point2DArrayArray> twistOpenings = new Dictionary<int, Point2DArrayArray>();
            List<ValleLia.Math.Polyface> dividedFaces = polyface.DivideTwist(twistOpenings);
            for (int faceIndex = 0; faceIndex < dividedFaces.Count; faceIndex++)
            {
                ValleLia.Math.Polyface face = dividedFaces[faceIndex];
                // Each face works on a clone carrying this face's boundary and no openings, so the
                // later assignments never touch this instance.
                Hatch faceHatch = (Hatch)Clone();
                faceHatch.SetVertices(face.GetPoints());
                faceHatch.OpeningList.Clear();
                ValleLia.Math.Box faceBox = faceHatch.GetBoundingBox();
                ValleLia.Math.Rectangle.ContainsRes contains = explode2DSettings.Range.Contains3D(faceBox);
                if (contains == ValleLia.Math.Rectangle.ContainsRes.Outside)
                {
                    System.Drawing.RectangleF faceRange = faceBox.GetRangeOnXY();
                    System.Drawing.RectangleF settingsRange = explode2DSettings.Range.GetRangeOnXY();
                    if (!settingsRange.IntersectsWith(faceRange))
                    {
                        continue;
                    }
                }

                Point2DArrayArray openings = null;
                // Faces without an entry in twistOpenings start with no openings.
                if (!twistOpenings.TryGetValue(faceIndex, out openings))
                {
                    openings = null;
                }

                List<ValleLia.Math.Polyface> clippedFaces = new List<ValleLia.Math.Polyface>();
                // Inside keeps the face; Cross or Outside clips it to the range edge. When
                // clipping fails, a crossing face is kept whole and an outside face is dropped.
                if (contains == ValleLia.Math.Rectangle.ContainsRes.Inside)
                {
                    clippedFaces.Add(face);
                }
                else if (contains == ValleLia.Math.Rectangle.ContainsRes.Cross ||
                         contains == ValleLia.Math.Rectangle.ContainsRes.Outside)
                {
                    List<ValleLia.Math.Polyface> clipResults = new List<ValleLia.Math.Polyface>();
                    if (face.Cliping(explode2DSettings.Range.GetEdgePointArray(), clipResults))
                    {
                        foreach (ValleLia.Math.Polyface clipResult in clipResults)
                        {
                            clippedFaces.Add(clipResult);
                        }
                    }
                    else if (contains == ValleLia.Math.Rectangle.ContainsRes.Cross)
                    {
                        clippedFaces.Add(face);
                    }
                }

                List<ValleLia.Math.Polyface> resultFaces = new List<ValleLia.Math.Polyface>();
                List<ValleLia.Math.Polyface> openingFaces = new List<ValleLia.Math.Polyface>();
                // Hatch openings are merged in local form. innerOpenings comes back with loops
                // that are clipped against the kept faces and added as extra faces, or, when
                // clipping fails, added whole using the original face's frame.
                if (OpeningList.Count() > 0)
                {
                    TransformHatchOpening transform = new TransformHatchOpening();
                    transform.Matrix = Matrix.FromPlane(Normal, Vector);
                    Dictionary<int, Point2DArrayArray> innerOpenings = new Dictionary<int, Point2DArrayArray>();
                    Point2DArrayArray combinedOpenings =
                        OpeningList.GetCombinedOpeningData(Calc.DefaultDivideSetting, innerOpenings, transform);
                    if (openings == null)
                    {
                        openings = combinedOpenings;
                    }
                    else
                    {
                        openings.Add(combinedOpenings);
                    }

                    foreach (Point2DArrayArray innerArray in innerOpenings.Values)
                    {
                        foreach (Point2DArray inner in innerArray)
                        {
                            foreach (ValleLia.Math.Polyface clippedFace in clippedFaces)
                            {
                                List<ValleLia.Math.Polyface> pieces = new List<ValleLia.Math.Polyface>();
                                if (clippedFace.Cliping(inner, pieces))
                                {
                                    openingFaces.AddRange(pieces);
                                }
                                else
                                {
                                    ValleLia.Math.Polyface innerFace = face.Clone();
                                    innerFace.Vertexs.Clear();
                                    innerFace.SetPoints(ToAbsolutePoints(inner));
                                    openingFaces.Add(innerFace);
                                }
                            }
                        }
                    }
                }

                if (openings == null)
                {
                    resultFaces.AddRange(clippedFaces);
                }
                else
                {
                    int clippedIndex = 0;
                    if (0 < clippedFaces.Count)
                    {
                        do
                        {
                            // Each kept face has all openings subtracted, and every resulting
                            // piece becomes a separate result face.
                            resultFaces.AddRange(clippedFaces[clippedIndex].Opening(openings, null));
                            clippedIndex++;
                        } while (clippedIndex < clippedFaces.Count);
                    }
                }

                resultFaces.AddRange(openingFaces);
                if (!NoneShowPart && !HideShowPart && !explode2DSettings.PaintOnly &&
                    (!explode2DSettings.FinishedHiddenLine || HL_NoneHiddenLine))
                {
                    // With the normal already Z, the faces only need new vertices. The first
                    // result reuses faceHatch, and later ones clone it.
                    if (Normal.IsNear(Math.Point.ZVector))
                    {
                        int i = 0;
                        if (0 < resultFaces.Count)
                        {
                            do
                            {
                                Hatch hatch;
                                if (i == 0)
                                {
                                    hatch = faceHatch;
                                }
                                else
                                {
                                    hatch = (Hatch)faceHatch.Clone();
                                }

                                hatch.Normal = Math.Point.ZVector;
                                hatch.SetVertices(resultFaces[i].GetPoints());
                                primitiveList.Add(hatch);
                                i++;
                            } while (i < resultFaces.Count);
                        }
                    }
                    else
                    {
                        // A tilted plane is flattened: each pattern is mapped to world through the
                        // pattern frame, Vector turned by PatternAngle about Normal. The
                        // direction's XY angle becomes the new angle, base point and offset keep
                        // their world XY, and dash lengths shrink by the XY length of the unit
                        // direction. Lines along a 60 degree slope give XY length 0.5, so a dash
                        // of 4 becomes 2.
                        Matrix rotation = Matrix.RotationV(Normal, PatternAngle);
                        Math.Point patternXVector = Vector * rotation;
                        Matrix patternMatrix = Matrix.FromPlane(Normal, patternXVector);
                        List<Pattern> projectedPatterns = new List<Pattern>(patterns.Count);
                        foreach (Pattern pattern in patterns)
                        {
                            Matrix angleMatrix = Matrix.RotationZ(pattern.Angle);
                            Math.Point direction = Math.Point.XVector * angleMatrix * patternMatrix;
                            Math.Point basePoint = new Math.Point(pattern.BasePoint.X, pattern.BasePoint.Y, 0.0);
                            Math.Point projectedBasePoint = basePoint * patternMatrix;
                            Math.Point offset = new Math.Point(pattern.Offset.X, pattern.Offset.Y, 0.0);
                            Math.Point projectedOffset = offset * patternMatrix;
                            Pattern projectedPattern = new Pattern();
                            projectedPattern.Angle = direction.AngleXY();
                            projectedPattern.BasePoint = new Point2D(projectedBasePoint);
                            projectedPattern.Offset = new Point2D(projectedOffset);
                            double lengthScale = direction.LengthXY();
                            int styleIndex = 0;
                            if (0 < pattern.LineStyle.Count)
                            {
                                do
                                {
                                    double style = pattern.LineStyle[styleIndex] * lengthScale;
                                    projectedPattern.LineStyle.Add(style);
                                    styleIndex++;
                                } while (styleIndex < pattern.LineStyle.Count);
                            }

                            projectedPatterns.Add(projectedPattern);
                        }

                        int i = 0;
                        if (0 < resultFaces.Count)
                        {
                            do
                            {
                                Hatch hatch;
                                if (i == 0)
                                {
                                    hatch = faceHatch;
                                }
                                else
                                {
                                    hatch = (Hatch)faceHatch.Clone();
                                }

                                // The frame is switched to XY before the anchor and vertices are
                                // converted, so hatch.ToRelativePoint and SetVertices work in the
                                // new frame while ToAbsolutePoint on this hatch still uses the
                                // original one.
                                hatch.Normal = Math.Point.ZVector;
                                hatch.Vector = Math.Point.XVector;
                                hatch.PatternAngle = 0.0;
                                Math.Point absoluteBasePoint = ToAbsolutePoint(patternBasePoint);
                                hatch.patternBasePoint = hatch.ToRelativePoint(absoluteBasePoint);
                                hatch.SetVertices(resultFaces[i].GetPoints());
                                hatch.patterns.Clear();
                                int patternIndex = 0;
                                if (0 < projectedPatterns.Count)
                                {
                                    do
                                    {
                                        hatch.patterns.Add(projectedPatterns[patternIndex].Clone());
                                        patternIndex++;
                                    } while (patternIndex < projectedPatterns.Count);
                                }

                                primitiveList.Add(hatch);
                                i++;
                            } while (i < resultFaces.Count);
                        }
                    }
                }

                // Paint primitives come from a separate PrimitiveCreator for each result face,
                // using the hatch pen colour and paint flags.
                if (ShowPaint && (!explode2DSettings.NonePaint || AlwaysPaint) &&
                    (!explode2DSettings.PaintOnly || !AlwaysPaint))
                {
                    int i = 0;
                    if (0 < resultFaces.Count)
                    {
                        do
                        {
                            PrimitiveCreator creator = new PrimitiveCreator();
                            creator.PenColor = PenColor;
                            creator.AlphaPaint = AlphaPaint;
                            creator.AlwaysPaint = AlwaysPaint;
                            creator.AddPaint(resultFaces[i].GetPoints());
                            primitiveList.AddRange(creator.List);
                            i++;
                        } while (i < resultFaces.Count);
                    }
                }

                // Frame polylines are built from each face's local vertex loops and mapped to
                // world through a clone of the divided face, then closed and styled with the frame
                // pen.
                if (FrameDisplay && !NoneShowPart && !HideShowPart && !explode2DSettings.PaintOnly)
                {
                    Point2DArrayArray faceVertices = new Point2DArrayArray();
                    int i = 0;
                    if (0 < resultFaces.Count)
                    {
                        do
                        {
                            faceVertices.Add(resultFaces[i].Vertexs);
                            i++;
                        } while (i < resultFaces.Count);
                    }

                    foreach (Point2DArray faceVertex in faceVertices)
                    {
                        foreach (Point2DArray boundary in faceVertex.GetOpeningBoundaries())
                        {
                            ValleLia.Math.Polyface boundaryFace = face.Clone();
                            boundaryFace.Vertexs.Copy(boundary);
                            Polyline polyline = new Polyline();
                            polyline.PenColor = FrameColor;
                            polyline.PenWidth = FrameWidth;
                            polyline.PenPattern = FramePattern;
                            polyline.Points.Add(boundaryFace.GetPoints());
                            polyline.Closed = true;
                            primitiveList.Add(polyline);
                        }
                    }
                }
            }

            GC.KeepAlive(this);
            return primitiveList;
        }

        /// <summary>
        /// Splits the hatch by a cutting outline: the rounded boundary becomes a polyface anchored
        /// at its first point, the cutting points are opened out of it, and each remaining piece
        /// becomes a Hatch. The first piece is written into this instance, so the caller's hatch
        /// itself changes; later pieces are clones. Two or fewer vertices give an empty list.
        /// </summary>
        public override PrimitiveList CuttingForExplode2D(Explode2DSettings explode2DSettings,
            PointArray cuttingPoints)
        {
            PrimitiveList primitiveList = new PrimitiveList();
            if (vertices.Count <= 2)
            {
                GC.KeepAlive(this);
                return primitiveList;
            }

            PointArray pointArray = GetPoints(1.0, null);
            ValleLia.Math.Polyface polyface = new ValleLia.Math.Polyface();
            polyface.Point = pointArray[0];
            polyface.Normal = Math.Point.ZVector;
            polyface.Vector = Math.Point.XVector;
            polyface.SetPoints(pointArray);
            Point2DArrayArray point2DArrayArray = new Point2DArrayArray();
            point2DArrayArray.Add(polyface.CreateOpeningPoints(cuttingPoints));
            List<ValleLia.Math.Polyface> list = polyface.Opening(point2DArrayArray, null);
            int i = 0;
            if (0 < list.Count)
            {
                do
                {
                    Hatch hatch;
                    if (i == 0)
                    {
                        hatch = this;
                    }
                    else
                    {
                        hatch = (Hatch)Clone();
                    }

                    hatch.SetVertices(list[i].GetPoints());
                    primitiveList.Add(hatch);
                    i++;
                } while (i < list.Count);
            }

            GC.KeepAlive(this);
            return primitiveList;
        }

        public override void AddSearchPoints(SearchPoints searchPoints, IDrawingSurface drawingSurface)
        {
            int i = 0;
            if (0 < vertices.Count)
            {
                do
                {
                    Point2D point2D = vertices[i];
                    Math.Point point = point2D.op_Implicit();
                    searchPoints.AddPrimitivePoint(point, drawingSurface);
                    i++;
                } while (i < vertices.Count);
            }

            GC.KeepAlive(this);
        }

        /// <summary>
        /// Only the origin moves; vertices, anchor and openings are relative to it and follow it.
        /// </summary>
        public override void Move(Math.Point vector)
        {
            Math.Point point = this.Point;
            Math.Point moved = point + vector;
            this.Point = moved;
            GC.KeepAlive(this);
        }

        /// <summary>
        /// Rotates the origin and frame while the local data stays as it is, so the boundary and
        /// pattern turn as one, PatternAngle included.
        /// </summary>
        public override void Rotate(Matrix mat)
        {
            this.Point = this.Point * mat;
            Normal = Normal * mat;
            Vector = Vector * mat;
            GC.KeepAlive(this);
        }

        /// <summary>
        /// Non-uniform scale: each local vertex is turned into plane-aligned world axes, scaled per
        /// axis, turned back, and its local Z dropped. Openings are scaled with the same factors
        /// and frame, while radii, the anchor and PatternScale stay unchanged.
        /// </summary>
        public override void Scale(double scaleX, double scaleY, double scaleZ)
        {
            Math.Point point = this.Point;
            point.Scale(scaleX, scaleY, scaleZ);
            this.Point = point;
            int i = 0;
            Matrix fromPlane = Matrix.FromPlane(Normal, Vector);
            Matrix toPlane = Matrix.ToPlane(Normal, Vector);
            i = 0;
            if (0 < vertices.Count)
            {
                do
                {
                    Point2D vertex = vertices[i];
                    Math.Point relative = vertex.op_Implicit();
                    relative = relative * fromPlane;
                    relative.Scale(scaleX, scaleY, scaleZ);
                    relative = relative * toPlane;
                    vertices[i] = new Point2D(relative.X, relative.Y);
                    i++;
                } while (i < vertices.Count);
            }

            OpeningList.Scale(scaleX, scaleY, scaleZ, Normal, Vector);
            GC.KeepAlive(this);
        }

        /// <summary>
        /// Uniform scale of geometry and pattern together. The anchor's world position is scaled as
        /// a point and re-expressed against the scaled origin, and PatternScale grows by the same
        /// factor, so scale 2 doubles both the boundary and the line spacing.
        /// </summary>
        public override void Scale(double scale)
        {
            int i = 0;
            Math.Point absoluteBasePoint = ToAbsolutePoint(patternBasePoint);
            this.Point = this.Point * scale;
            vertices.Scale(scale);
            i = 0;
            if (0 < radiuses.Count)
            {
                do
                {
                    radiuses[i] = radiuses[i] * scale;
                    i++;
                } while (i < radiuses.Count);
            }

            Math.Point scaledBasePoint = absoluteBasePoint * scale;
            Point2D relativeBasePoint = ToRelativePoint(scaledBasePoint);
            patternBasePoint = relativeBasePoint;
            PatternScale = PatternScale * scale;
            OpeningList.Scale(scale);
            GC.KeepAlive(this);
        }

        public override void Reverse([MarshalAs(UnmanagedType.U1)] bool x, [MarshalAs(UnmanagedType.U1)] bool y,
            [MarshalAs(UnmanagedType.U1)] bool z)
        {
            Math.Point newYVector = default(Math.Point);
            Math.Point oldYVector = YVector;
            Math.Point point = this.Point;
            point.Reverse(x, y, z);
            this.Point = point;
            Math.Point normal = Normal;
            normal.Reverse(x, y, z);
            Normal = normal;
            Math.Point vector = Vector;
            vector.Reverse(x, y, z);
            Vector = vector;
            oldYVector.Reverse(x, y, z);
            newYVector = YVector;
            if (Math.Point.Valvavan(oldYVector, newYVector) < 0.0)
            {
                vertices.Reverse(false, true);
                OpeningList.Reverse(false, true, false);
            }

            GC.KeepAlive(this);
        }

        /// <summary>
        /// A plane-aligned box built from the local vertex extremes and centred at their world
        /// midpoint, with width and height measured along local X and Y. Fillets and openings do
        /// not affect it.
        /// </summary>
        public override ValleLia.Math.Box GetBoundingBox()
        {
            Point2D minimum = vertices.Minimum();
            Point2D maximum = vertices.Maximum();
            ValleLia.Math.Box result = default(ValleLia.Math.Box);
            Point2D center2D = (minimum + maximum) / 2.0;
            Math.Point center = ToAbsolutePoint(center2D);
            result.Center = center;
            result.Normal = Normal;
            result.Vector = Vector;
            result.Width = maximum.X - minimum.X;
            result.Height = maximum.Y - minimum.Y;
            return result;
        }

        /// <summary>
        /// Publishes the scalar settings and every vertex as X.i, Y.i and R.i under targetName.
        /// </summary>
        public override void GetParameter(string targetName, SettingsProvider parameter)
        {
            int i = 0;
            short penColor = PenColor;
            parameter.SetValue(targetName + "PenColor", penColor);
            short penWidth = PenWidth;
            parameter.SetValue(targetName + "PenWidth", penWidth);
            short penPattern = PenPattern;
            parameter.SetValue(targetName + "PenPattern", penPattern);
            uint cgColor = CGColor;
            parameter.SetValue(targetName + "CGColor", cgColor);
            parameter.SetValue(targetName + "Point", this.Point);
            parameter.SetValue(targetName + "Normal", Normal);
            parameter.SetValue(targetName + "Vector", Vector);
            double baseX = patternBasePoint.X;
            parameter.SetValue(targetName + "PatternBasePoint.X", baseX);
            double baseY = patternBasePoint.Y;
            parameter.SetValue(targetName + "PatternBasePoint.Y", baseY);
            double patternAngle = PatternAngle;
            parameter.SetValue(targetName + "PatternAngle", patternAngle);
            double patternScale = PatternScale;
            parameter.SetValue(targetName + "PatternScale", patternScale);
            bool doublePattern = DoublePattern;
            parameter.SetValue(targetName + "DoublePattern", doublePattern);
            string hatchName = HatchName;
            parameter.SetValue(targetName + "HatchName", hatchName);
            i = 0;
            if (0 < vertices.Count)
            {
                do
                {
                    Point2D point2D = vertices[i];
                    parameter.SetValue(targetName + "X." + i, point2D.X);
                    point2D = vertices[i];
                    parameter.SetValue(targetName + "Y." + i, point2D.Y);
                    parameter.SetValue(targetName + "R." + i, radiuses[i]);
                    i++;
                } while (i < vertices.Count);
            }

            GC.KeepAlive(this);
        }

        /// <summary>
        /// Reads back the same names. Vertices are overwritten only up to the current count, which
        /// this method never changes.
        /// </summary>
        public override void SetParameter(string targetName, SettingsProvider parameter)
        {
            parameter.GetValue(targetName + "PenColor", ref PenColor);
            parameter.GetValue(targetName + "PenWidth", ref PenWidth);
            parameter.GetValue(targetName + "PenPattern", ref PenPattern);
            parameter.GetValue(targetName + "CGColor", ref CGColor);
            parameter.GetValue(targetName + "Point", ref this.Point);
            parameter.GetValue(targetName + "Normal", ref Normal);
            parameter.GetValue(targetName + "Vector", ref Vector);
            parameter.GetValue(targetName + "PatternBasePoint.X", ref patternBasePoint.X);
            parameter.GetValue(targetName + "PatternBasePoint.Y", ref patternBasePoint.Y);
            parameter.GetValue(targetName + "PatternAngle", ref PatternAngle);
            parameter.GetValue(targetName + "PatternScale", ref PatternScale);
            parameter.GetValue(targetName + "DoublePattern", ref DoublePattern);
            parameter.GetValue(targetName + "HatchName", ref HatchName);
            int i = 0;
            if (0 < vertices.Count)
            {
                do
                {
                    Point2D item = default(Point2D);
                    parameter.GetValue(targetName + "X." + i, ref item.X);
                    parameter.GetValue(targetName + "Y." + i, ref item.Y);
                    vertices[i] = item;
                    double radius = 0.0;
                    parameter.GetValue(targetName + "R." + i, ref radius);
                    radiuses[i] = radius;
                    i++;
                } while (i < vertices.Count);
            }

            GC.KeepAlive(this);
        }

        public override void GetParametricPointParameter(string targetName, SettingsProvider parameter)
        {
        }

        public override void GetParametricAxisParameter(Math.Point[] vectorBaseAxis, ParameterAxis axis,
            string targetName, SettingsProvider parameter)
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
        /// The hatch-style getters report zero, and the matching setters below do nothing.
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
        /// World position of the local vertices' CenterPoint.
        /// </summary>
        public override Math.Point GetBasePoint()
        {
            Point2D point2D = vertices.CenterPoint;
            Math.Point result = ToAbsolutePoint(point2D);
            GC.KeepAlive(this);
            return result;
        }

        /// <summary>
        /// True only for another Hatch that matches exactly on HatchName and PatternCode and,
        /// within tolerance, on every numeric field, vertex, radius, pattern, anchor, parameter and
        /// opening. The first mismatch returns false.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        public override bool IsNearPrimitiveForOverlapEntity(Primitive prim)
        {
            if (!(prim is Hatch hatch))
            {
                return false;
            }

            if (HatchName != hatch.HatchName)
            {
                GC.KeepAlive(this);
                return false;
            }

            if (PatternCode != hatch.PatternCode)
            {
                GC.KeepAlive(this);
                return false;
            }

            if (DoublePattern != hatch.DoublePattern)
            {
                return false;
            }

            if (!Calc.IsNearValue(PatternAngle, hatch.PatternAngle))
            {
                GC.KeepAlive(this);
                return false;
            }

            if (!Calc.IsNearValue(PatternScale, hatch.PatternScale))
            {
                GC.KeepAlive(this);
                return false;
            }

            if (!this.Point.IsNear(hatch.Point))
            {
                GC.KeepAlive(this);
                return false;
            }

            if (!Normal.IsNear(hatch.Normal))
            {
                GC.KeepAlive(this);
                return false;
            }

            if (!Vector.IsNear(hatch.Vector))
            {
                GC.KeepAlive(this);
                return false;
            }

            if (!vertices.IsNear(hatch.vertices))
            {
                GC.KeepAlive(this);
                return false;
            }

            int radiusCount = hatch.radiuses.Count;
            if (radiuses.Count != radiusCount)
            {
                GC.KeepAlive(this);
                return false;
            }

            int i = 0;
            if (0 < radiuses.Count)
            {
                do
                {
                    if (!Calc.IsNearValue(radiuses[i], hatch.radiuses[i]))
                    {
                        return false;
                    }

                    i++;
                } while (i < radiuses.Count);
            }

            int patternCount = hatch.patterns.Count;
            if (patterns.Count != patternCount)
            {
                GC.KeepAlive(this);
                return false;
            }

            i = 0;
            if (0 < patterns.Count)
            {
                do
                {
                    if (!patterns[i].IsNearShape(hatch.patterns[i]))
                    {
                        return false;
                    }

                    i++;
                } while (i < patterns.Count);
            }

            if (!patternBasePoint.IsNear(hatch.patternBasePoint))
            {
                GC.KeepAlive(this);
                return false;
            }

            int parameterCount = hatch.patternParameters.Count;
            if (patternParameters.Count != parameterCount)
            {
                GC.KeepAlive(this);
                return false;
            }

            i = 0;
            if (0 < patternParameters.Count)
            {
                do
                {
                    if (!Calc.IsNearValue(patternParameters[i], hatch.patternParameters[i]))
                    {
                        return false;
                    }

                    i++;
                } while (i < patternParameters.Count);
            }

            if (!OpeningList.IsNearShape(OpeningList, hatch.OpeningList))
            {
                GC.KeepAlive(this);
                return false;
            }

            return true;
        }

        /// <summary>
        /// One family of parallel lines: Angle in degrees, BasePoint through which one line passes,
        /// Offset from one line to the next, and LineStyle entries read by GetHatchLinePoints.
        /// </summary>
        [Serializable]
        public class Pattern
        {
            public double Angle;

            public Point2D BasePoint;

            public Point2D Offset;

            private List<double> lineStyle;

            public List<double> LineStyle
            {
                get { return lineStyle; }
            }

            public Pattern()
            {
                lineStyle = new List<double>();
            }

            /// <summary>
            /// Copies the value fields and builds a new style list, so editing the clone's
            /// LineStyle leaves the source unchanged.
            /// </summary>
            public Pattern Clone()
            {
                Pattern result = new Pattern();
                result.Angle = Angle;
                result.BasePoint = BasePoint;
                result.Offset = Offset;
                result.lineStyle = new List<double>(lineStyle);
                return result;
            }

            /// <summary>
            /// Compares angle, base point, offset and every style entry within tolerance; different
            /// style counts never match.
            /// </summary>
            [return: MarshalAs(UnmanagedType.U1)]
            public bool IsNearShape(Pattern pattern)
            {
                if (!Calc.IsNearValue(Angle, pattern.Angle))
                {
                    GC.KeepAlive(this);
                    return false;
                }

                if (!BasePoint.IsNear(pattern.BasePoint))
                {
                    GC.KeepAlive(this);
                    return false;
                }

                if (!Offset.IsNear(pattern.Offset))
                {
                    GC.KeepAlive(this);
                    return false;
                }

                int i = 0;
                int count = pattern.lineStyle.Count;
                if (lineStyle.Count != count)
                {
                    GC.KeepAlive(this);
                    return false;
                }

                i = 0;
                if (0 < lineStyle.Count)
                {
                    do
                    {
                        if (!Calc.IsNearValue(lineStyle[i], pattern.lineStyle[i]))
                        {
                            return false;
                        }

                        i++;
                    } while (i < lineStyle.Count);
                }

                GC.KeepAlive(this);
                return true;
            }
        }

        /// <summary>
        /// Per-vertex data for GetBorderLines: the fillet arc when one was built, and the two
        /// points where the outline enters and leaves the corner.
        /// </summary>
        private class EdgeInfo
        {
            public ValleLia.Math.Arc? Arc;

            public PointArray Edges;

            public EdgeInfo()
            {
                Edges = new PointArray();
            }
        }
    }
}
