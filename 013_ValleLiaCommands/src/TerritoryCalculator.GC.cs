namespace ValleLia.Commands
{
    using System;
    using System.Collections.Generic;
    using System.Runtime.InteropServices;
    using ValleLia.Math;
    using Point = ValleLia.Math.Point;
    using Line = ValleLia.Math.Line;
    using Arc = ValleLia.Math.Arc;

    /// <summary>
    /// The tracing step of the territory outline: finding the frame elements that go on from the
    /// end of the outline traced so far, and the shapes they become.
    /// </summary>
    public partial class TerritoryCalculator
    {
        private partial class TagResultNextObjectComparer
        {
            /// <summary>
            /// Orders the candidates by how far they turn from the direction the outline has at
            /// its open end: tracing forward, the sharpest right turn comes first; tracing back
            /// from the start, the sharpest left turn. Keeping to one side this way follows the
            /// inner face of the frames round the territory.
            /// </summary>
            public int Compare(TagResultNextObject x, TagResultNextObject y)
            {
                double ax = GetTurn(x.NextObject);
                double ay = GetTurn(y.NextObject);
                int result = ax.CompareTo(ay);
                return this.reverse ? -result : result;
            }

            /// <summary>The signed turn (degrees, -180..180) from the outline's end to the candidate.</summary>
            private double GetTurn(TerritoryShape next)
            {
                Point from = this.reverse ? -TerritoryShape.GetStartDirection(this.shape) : TerritoryShape.GetEndDirection(this.shape);
                Point to = this.reverse ? -TerritoryShape.GetEndDirection(next) : TerritoryShape.GetStartDirection(next);
                double turn = to.AngleXY() - from.AngleXY();
                while (turn > 180.0)
                {
                    turn -= 360.0;
                }
                while (turn <= -180.0)
                {
                    turn += 360.0;
                }
                return turn;
            }
        }

        /// <summary>
        /// The territory outline round the picked point: the frame element nearest the point
        /// starts the trace, and when it leads to no outline the next nearest is tried. A closed
        /// outline is preferred; failing that the first open one found is returned. Null when the
        /// territory infos have not been made or no element leads anywhere.
        /// </summary>
        /// <param name="selectPoint">The picked point, in the space of the territory infos.</param>
        /// <param name="notTurnWall">True to leave out wall end caps of open outlines.</param>
        public TerritoryShapes GetTerritoryShapes(Point selectPoint, [MarshalAs(UnmanagedType.U1)] bool notTurnWall)
        {
            if (this.territoryInfos == null || this.territoryInfos.Count == 0)
            {
                return null;
            }
            List<TagStartArchiFrameSettings> tried = new List<TagStartArchiFrameSettings>();
            TerritoryShapes firstOpen = null;
            // Each round tries one more element, so the rounds end when the elements run out;
            // the bound only guards against a start element that is offered again.
            for (int round = 0; round < 100000; round++)
            {
                TagStartArchiFrameSettings start = CreateObjectList_GetFirstArchiFrameSettings(this.territoryInfos, selectPoint, tried);
                if (start == null)
                {
                    break;
                }
                tried.Add(start);
                TerritoryShapes shapes = CreateObjectList(this.territoryInfos, start, notTurnWall);
                if (shapes == null)
                {
                    continue;
                }
                if (shapes.Closed)
                {
                    return shapes;
                }
                if (firstOpen == null)
                {
                    firstOpen = shapes;
                }
            }
            return firstOpen;
        }

        public partial class TerritoryShape
        {
            /// <summary>The line of a line shape (boxed); null for other shapes.</summary>
            public ValueType Line
            {
                get { return this.shape is Line ? (ValueType)this.shape : null; }
            }

            /// <summary>Turns the shape, its end points and its fixture outlines by mat.</summary>
            public void Rotate(Matrix mat)
            {
                if (this.shape is Line line)
                {
                    line.Rotate(mat);
                    this.shape = line;
                }
                else if (this.shape is Arc arc)
                {
                    arc.Rotate(mat);
                    this.shape = arc;
                }
                else if (this.shape is PointArray points)
                {
                    points.Rotate(mat);
                }
                this.startPoint *= mat;
                this.endPoint *= mat;
                if (this.fixturePointsList != null)
                {
                    foreach (PointArray fixture in this.fixturePointsList)
                    {
                        fixture.Rotate(mat);
                    }
                }
            }

            /// <summary>Scales the shape, its end points and its fixture outlines about the origin.</summary>
            public void Scale(double scale)
            {
                if (this.shape is Line line)
                {
                    line.Scale(scale);
                    this.shape = line;
                }
                else if (this.shape is Arc arc)
                {
                    arc.Scale(scale);
                    this.shape = arc;
                }
                else if (this.shape is PointArray points)
                {
                    points.Scale(scale);
                }
                this.startPoint *= scale;
                this.endPoint *= scale;
                if (this.fixturePointsList != null)
                {
                    foreach (PointArray fixture in this.fixturePointsList)
                    {
                        fixture.Scale(scale);
                    }
                }
            }

            /// <summary>
            /// Splits a line shape where fixture outlines sit on it: the parts of the line outside
            /// the fixtures stay, and across each fixture the outline goes round the fixture's
            /// edge (the shorter way from where the line enters it to where it leaves). A piece
            /// that ends at a fixture has IsFixtureOffsetE set, one that starts at a fixture
            /// IsFixtureOffsetS. The pieces carry no fixture outlines of their own, so they are
            /// not divided again. Shapes that are not lines, or touch no fixture, come back whole.
            /// </summary>
            public List<TerritoryShape> DivideByFixture()
            {
                List<TerritoryShape> result = new List<TerritoryShape>();
                if (!(this.shape is Line line) || this.fixturePointsList == null)
                {
                    result.Add(this);
                    return result;
                }
                Point s = line.S;
                Point e = line.E;

                // Where along the line (0..1) each fixture covers it, with the edge indexes the
                // line crosses on the way in and out.
                List<double[]> spans = new List<double[]>();
                for (int f = 0; f < this.fixturePointsList.Count; f++)
                {
                    PointArray fixture = this.fixturePointsList[f];
                    if (fixture == null || fixture.Count < 3)
                    {
                        continue;
                    }
                    double tin = double.MaxValue, tout = double.MinValue;
                    int edgeIn = -1, edgeOut = -1;
                    for (int i = 0; i < fixture.Count; i++)
                    {
                        Point a = fixture[i];
                        Point b = fixture[(i + 1) % fixture.Count];
                        double t;
                        if (!CrossXY(s, e, a, b, out t))
                        {
                            continue;
                        }
                        if (t < tin) { tin = t; edgeIn = i; }
                        if (t > tout) { tout = t; edgeOut = i; }
                    }
                    if (edgeIn < 0 || tout - tin < epsilonDivision || tout <= 0.0 || tin >= 1.0)
                    {
                        continue;
                    }
                    spans.Add(new double[] { System.Math.Max(tin, 0.0), System.Math.Min(tout, 1.0), f, edgeIn, edgeOut });
                }
                if (spans.Count == 0)
                {
                    result.Add(this);
                    return result;
                }
                spans.Sort((x, y) => x[0].CompareTo(y[0]));

                double from = 0.0;
                bool fromFixture = false;
                foreach (double[] span in spans)
                {
                    if (span[0] < from)
                    {
                        continue;       // overlaps the fixture before it
                    }
                    Point p0 = PointAt(s, e, from);
                    Point p1 = PointAt(s, e, span[0]);
                    if ((p1 - p0).Length() > epsilonDivision)
                    {
                        TerritoryShape piece = NewPiece(new Line(p0, p1));
                        piece.IsFixtureOffsetS = fromFixture;
                        piece.IsFixtureOffsetE = true;
                        result.Add(piece);
                    }
                    AddRoundFixture(result, this.fixturePointsList[(int)span[2]], p1, PointAt(s, e, span[1]), (int)span[3], (int)span[4]);
                    from = span[1];
                    fromFixture = true;
                }
                if (from < 1.0)
                {
                    Point p0 = PointAt(s, e, from);
                    if ((e - p0).Length() > epsilonDivision)
                    {
                        TerritoryShape piece = NewPiece(new Line(p0, e));
                        piece.IsFixtureOffsetS = fromFixture;
                        piece.IsFixtureOffsetE = this.IsFixtureOffsetE;
                        result.Add(piece);
                    }
                }
                if (result.Count > 0)
                {
                    result[0].IsFixtureOffsetS |= this.IsFixtureOffsetS;
                }
                return result;
            }

            /// <summary>The lines round a fixture from entry (on edge edgeIn) to exit (on edge edgeOut), the shorter way.</summary>
            private void AddRoundFixture(List<TerritoryShape> result, PointArray fixture, Point entry, Point exit, int edgeIn, int edgeOut)
            {
                int n = fixture.Count;
                // Forward: entry, corners edgeIn+1 .. edgeOut, exit. Backward: entry, corners edgeIn .. edgeOut+1, exit.
                List<Point> forward = new List<Point> { entry };
                for (int i = (edgeIn + 1) % n; ; i = (i + 1) % n)
                {
                    if (edgeIn == edgeOut) break;
                    forward.Add(fixture[i]);
                    if (i == edgeOut) break;
                }
                forward.Add(exit);
                List<Point> backward = new List<Point> { entry };
                for (int i = edgeIn; ; i = (i - 1 + n) % n)
                {
                    if (edgeIn == edgeOut) break;
                    backward.Add(fixture[i]);
                    if ((i - 1 + n) % n == edgeOut) break;
                }
                backward.Add(exit);
                List<Point> route = PathLength(forward) <= PathLength(backward) ? forward : backward;
                for (int i = 0; i + 1 < route.Count; i++)
                {
                    if ((route[i + 1] - route[i]).Length() > epsilonDivision)
                    {
                        result.Add(NewPiece(new Line(route[i], route[i + 1])));
                    }
                }
            }

            private TerritoryShape NewPiece(Line line)
            {
                TerritoryShape piece = new TerritoryShape(line, null);
                piece.IsWallEdge = this.IsWallEdge;
                piece.ListPage = this.ListPage;
                if (this.sourceEntityIDs != null)
                {
                    piece.sourceEntityIDs = new List<uint>(this.sourceEntityIDs);
                }
                return piece;
            }

            private static double PathLength(List<Point> points)
            {
                double length = 0.0;
                for (int i = 0; i + 1 < points.Count; i++)
                {
                    length += (points[i + 1] - points[i]).Length();
                }
                return length;
            }

            private static Point PointAt(Point s, Point e, double t)
            {
                return s + (e - s) * t;
            }

            /// <summary>Where (as a fraction of s-e) the line s-e, taken as endless, crosses the segment a-b in plan.</summary>
            private static bool CrossXY(Point s, Point e, Point a, Point b, out double t)
            {
                t = 0.0;
                double dx = e.X - s.X, dy = e.Y - s.Y;
                double ex = b.X - a.X, ey = b.Y - a.Y;
                double den = dx * ey - dy * ex;
                if (System.Math.Abs(den) < 1e-12)
                {
                    return false;
                }
                double ax = a.X - s.X, ay = a.Y - s.Y;
                t = (ax * ey - ay * ex) / den;
                double u = (ax * dy - ay * dx) / den;
                return u >= 0.0 && u <= 1.0;
            }

            /// <summary>A shape of one line, taking the fixture data and flags of baseObject.</summary>
            public TerritoryShape(Line line, TerritoryShape baseObject)
            {
                this.shape = line;
                this.startPoint = line.S;
                this.endPoint = line.E;
                CopyBase(baseObject);
            }

            /// <summary>A shape of one arc, taking the fixture data and flags of baseObject.</summary>
            public TerritoryShape(Arc arc, TerritoryShape baseObject)
            {
                this.shape = arc;
                this.startPoint = arc.S;
                this.endPoint = arc.E;
                CopyBase(baseObject);
            }

            private void CopyBase(TerritoryShape baseObject)
            {
                if (baseObject != null)
                {
                    if (baseObject.fixturePointsList != null)
                    {
                        this.fixturePointsList = new List<PointArray>(baseObject.fixturePointsList);
                    }
                    this.IsFixtureOffsetS = baseObject.IsFixtureOffsetS;
                    this.IsFixtureOffsetE = baseObject.IsFixtureOffsetE;
                    this.IsWallEdge = baseObject.IsWallEdge;
                    this.ListPage = baseObject.ListPage;
                }
            }

            /// <summary>Whether the shape is a line.</summary>
            public bool IsLine
            {
                [return: MarshalAs(UnmanagedType.U1)]
                get { return this.shape is Line; }
            }

            /// <summary>Whether the shape is an arc.</summary>
            public bool IsArc
            {
                [return: MarshalAs(UnmanagedType.U1)]
                get { return this.shape is Arc; }
            }

            /// <summary>The arc of an arc shape (boxed); null for other shapes.</summary>
            public ValueType Arc
            {
                get { return this.shape is Arc ? (ValueType)this.shape : null; }
            }

            /// <summary>The direction the shape leaves its start point in.</summary>
            internal static Point GetStartDirection(TerritoryShape shape)
            {
                if (shape.shape is Arc arc)
                {
                    return arc.GetStartTangentLineVector();
                }
                PointArray points = shape.Points;
                Point next = points != null && points.Count > 1 ? points[1] : shape.E;
                return (next - shape.S).UnitVector();
            }

            /// <summary>The direction the shape arrives at its end point in.</summary>
            internal static Point GetEndDirection(TerritoryShape shape)
            {
                if (shape.shape is Arc arc)
                {
                    return -arc.GetEndTangentLineVector();
                }
                PointArray points = shape.Points;
                Point previous = points != null && points.Count > 1 ? points[points.Count - 2] : shape.S;
                return (shape.E - previous).UnitVector();
            }
        }

        public partial class TerritoryInfo
        {
            /// <summary>
            /// True when this wall has already been passed along the direction of the shape: the
            /// shape runs along the other face of the same wall, and taking it would turn the
            /// outline round the wall.
            /// </summary>
            [return: MarshalAs(UnmanagedType.U1)]
            public bool IsPassed(TerritoryShape shape)
            {
                if (!this.isPassed || shape == null)
                {
                    return false;
                }
                if (shape.IsArc)
                {
                    Arc arc = (Arc)shape.Arc;
                    return arc.Normal.IsParallel(this.passedVector);
                }
                Point vector = shape.E - shape.S;
                return !vector.IsNearXY() && vector.IsParallelXY(this.passedVector);
            }
        }

        /// <summary>
        /// The elements of the frame that meet the outline at point: tracing forward they start
        /// there, tracing back (reverse) they end there; an element that meets it at the wrong
        /// end is turned round. The element the outline ends with is skipped. With
        /// nullIfNone, no element gives null instead of an empty list.
        /// </summary>
        private List<TagResultNextObject> CreateObjectList_GetNext([MarshalAs(UnmanagedType.U1)] bool reverse, TerritoryShapes shapes, TerritoryInfo archiFrame, Point point, TerritoryShape shapePart, [MarshalAs(UnmanagedType.U1)] bool nullIfNone)
        {
            List<TagResultNextObject> result = new List<TagResultNextObject>();
            for (int page = 0; page < 2; page++)
            {
                List<Line> lines = page == 0 ? archiFrame.LineList1 : archiFrame.LineList2;
                for (int index = 0; index < lines.Count; index++)
                {
                    Line line = lines[index];
                    bool atStart = line.S.IsNearXY(point, epsilonDivision);
                    bool atEnd = line.E.IsNearXY(point, epsilonDivision);
                    if (!atStart && !atEnd || IsSameShape(shapePart, line.S, line.E))
                    {
                        continue;
                    }
                    // Forward the new shape must start at the point, backward end there.
                    if (reverse ? atStart && !atEnd : atEnd && !atStart)
                    {
                        line = new Line(line.E, line.S);
                    }
                    TerritoryShape next = new TerritoryShape(line, null);
                    next.ListPage = page;
                    next.IsWallEdge = archiFrame.IsEdgeLine(page, index);
                    next.AddBaseArchiFrame(archiFrame);
                    result.Add(new TagResultNextObject { NextObject = next, ArchiFrame = archiFrame, IsArc = false, ListPage = page, FigureIndex = index });
                }
                List<Arc> arcs = page == 0 ? archiFrame.ArcList1 : archiFrame.ArcList2;
                for (int index = 0; index < arcs.Count; index++)
                {
                    Arc arc = arcs[index];
                    bool atStart = arc.S.IsNearXY(point, epsilonDivision);
                    bool atEnd = arc.E.IsNearXY(point, epsilonDivision);
                    if (!atStart && !atEnd || IsSameShape(shapePart, arc.S, arc.E))
                    {
                        continue;
                    }
                    if (reverse ? atStart && !atEnd : atEnd && !atStart)
                    {
                        // The same arc run the other way.
                        arc.StartAngle += arc.SweepAngle;
                        arc.SweepAngle = -arc.SweepAngle;
                    }
                    TerritoryShape next = new TerritoryShape(arc, null);
                    next.ListPage = page;
                    next.AddBaseArchiFrame(archiFrame);
                    result.Add(new TagResultNextObject { NextObject = next, ArchiFrame = archiFrame, IsArc = true, ListPage = page, FigureIndex = index });
                }
            }
            if (nullIfNone && result.Count == 0)
            {
                return null;
            }
            return result;
        }

        /// <summary>Whether the shape runs between the two points, either way.</summary>
        private static bool IsSameShape(TerritoryShape shape, Point s, Point e)
        {
            if (shape == null)
            {
                return false;
            }
            return shape.S.IsNearXY(s, epsilonDivision) && shape.E.IsNearXY(e, epsilonDivision)
                || shape.S.IsNearXY(e, epsilonDivision) && shape.E.IsNearXY(s, epsilonDivision);
        }
    }
}
