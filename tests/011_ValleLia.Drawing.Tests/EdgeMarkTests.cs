/*
 * Drives GdiItem.AddEdgeMark through a subclass that records each polyline instead of drawing it,
 * then compares the recorded points with positions worked out by hand. Every case uses the same
 * tip, normal and size, so the expected points follow from Length 4 and Width 2 and the direction
 * vector alone. Each test makes a fresh recorder, so the polyline indexes it checks count only the
 * marks that test added.
 */
using System.Collections.Generic;
using ValleLia.Drawing;
using ValleLia.Math;
using Xunit;

namespace ValleLia.Drawing.Tests
{
    /// <summary>
    /// Placement of the edge marks a GdiItem builds at the end of a line: the tip at the point,
    /// Length taken back along the vector, Width split to both sides of it in the plane.
    /// </summary>
    public class EdgeMarkTests
    {
        /// <summary>
        /// Keeps the polylines the mark is built from instead of drawing them.
        /// </summary>
        private class RecordingItem : GdiItem
        {
            public readonly List<Point[]> Polylines = new List<Point[]>();
            public readonly List<bool> Closed = new List<bool>();

            /// <summary>
            /// Called once per polyline of a mark; each call appends to both lists, so Polylines[i]
            /// and Closed[i] always describe the same polyline.
            /// </summary>
            public override void AddPolyline(PointArray points, bool closed)
            {
                // Copies the points into a new array so each record keeps the values as they were
                // at the call.
                var copy = new Point[points.Count];
                for (int i = 0; i < copy.Length; i++)
                {
                    copy[i] = points[i];
                }
                Polylines.Add(copy);
                Closed.Add(closed);
            }
        }

        private static readonly Point Tip = new Point(10, 0, 0);
        private static readonly Point Normal = new Point(0, 0, 1);
        /// <summary>
        /// With the tip at x = 10 and vector +X, Length 4 puts the back of a mark at x = 10 - 4 =
        /// 6, and Width 2 puts its corners 1 to each side, at y = +1 and y = -1.
        /// </summary>
        private static readonly EdgeMark.Size Size = new EdgeMark.Size { Length = 4, Width = 2, Diameter = 3 };

        private static void AssertPoints(Point[] expected, Point[] actual)
        {
            Assert.Equal(expected.Length, actual.Length);
            for (int i = 0; i < expected.Length; i++)
            {
                Assert.True(expected[i].IsNear(actual[i]), $"point {i}: expected {expected[i]}, got {actual[i]}");
            }
        }

        [Fact]
        public void ArrowOpensBackFromTheTipAndTriangleClosesIt()
        {
            var item = new RecordingItem();

            item.AddEdgeMark(EdgeMark.Type.Arrow, EdgeMark.Direction.Auto, Size, Tip, new Point(1, 0, 0), Normal);
            item.AddEdgeMark(EdgeMark.Type.Triangle, EdgeMark.Direction.Auto, Size, Tip, new Point(1, 0, 0), Normal);

            Assert.Equal(2, item.Polylines.Count);
            // The open arrow runs corner, tip, other corner; the triangle starts at the tip and is
            // closed back to it.
            AssertPoints(new[] { new Point(6, 1, 0), Tip, new Point(6, -1, 0) }, item.Polylines[0]);
            Assert.False(item.Closed[0]);
            AssertPoints(new[] { Tip, new Point(6, 1, 0), new Point(6, -1, 0) }, item.Polylines[1]);
            Assert.True(item.Closed[1]);
        }

        [Fact]
        public void HalfArrowBarbKeepsToTheReadingSideUnlessReversed()
        {
            var right = new RecordingItem();
            right.AddEdgeMark(EdgeMark.Type.HalfArrow, EdgeMark.Direction.Auto, Size, Tip, new Point(1, 0, 0), Normal);
            AssertPoints(new[] { Tip, new Point(6, 1, 0) }, right.Polylines[0]);

            // A line read right to left would put the barb below; Auto turns it back up.
            var left = new RecordingItem();
            left.AddEdgeMark(EdgeMark.Type.HalfArrow, EdgeMark.Direction.Auto, Size, Tip, new Point(-1, 0, 0), Normal);
            // With vector -X the back point is at x = 10 + 4 = 14, and the barb still keeps y =
            // +1, as it did for +X.
            AssertPoints(new[] { Tip, new Point(14, 1, 0) }, left.Polylines[0]);

            var reversed = new RecordingItem();
            reversed.AddEdgeMark(EdgeMark.Type.HalfArrow, EdgeMark.Direction.Reverse, Size, Tip, new Point(1, 0, 0), Normal);
            // Reverse with vector +X turns the barb to y = -1.
            AssertPoints(new[] { Tip, new Point(6, -1, 0) }, reversed.Polylines[0]);
        }

        [Fact]
        public void NoMarkAndUnknownMarksDrawNothing()
        {
            var item = new RecordingItem();

            item.AddEdgeMark(EdgeMark.Type.None, EdgeMark.Direction.Auto, Size, Tip, new Point(1, 0, 0), Normal);
            // A number cast straight to the enum type, for which the mark builder adds nothing.
            item.AddEdgeMark((EdgeMark.Type)99, EdgeMark.Direction.Auto, Size, Tip, new Point(1, 0, 0), Normal);

            Assert.Empty(item.Polylines);
            // Checks the item itself as well as the recorded polylines.
            Assert.True(item.Empty);
        }
    }
}
