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

        public partial class TerritoryShape
        {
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
            public object Arc
            {
                get { return this.shape is Arc ? this.shape : null; }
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
