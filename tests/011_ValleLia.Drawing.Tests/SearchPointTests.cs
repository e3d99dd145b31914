/*
 * Checks the search points used for snapping. SearchOnLinePoint snaps a cursor onto a line on the
 * view surface, carries the ratio along that line to the model line, finds crossings, judges
 * parallel lines and follows a move. SearchCrossPoint takes its parallel test from the point it
 * was built from. Viewport builds the corner and edge points of a hollow outline. The lines are
 * set up by hand so every ratio can be traced.
 */
using ValleLia.Drawing;
using ValleLia.Math;
using Xunit;

namespace ValleLia.Drawing.Tests
{
    /// <summary>
    /// Snapping to a line: the point under the cursor is taken on the line as seen on the
    /// surface (LineForSearch) and carried by the same ratio onto the model line.
    /// </summary>
    public class SearchPointTests
    {
        /// <summary>
        /// LineForSearch runs from 0 to 10 and Line from 0 to 100 along X, so a ratio t lies at 10t
        /// on the surface and at 100t in the model.
        /// </summary>
        private static SearchOnLinePoint CreateOnLinePoint()
        {
            // The surface shows the model line at a tenth of its size.
            return new SearchOnLinePoint
            {
                Name = "Edge",
                PropertyNamePrefix = "Edge",
                LineForSearch = new Line(new Point(0, 0, 0), new Point(10, 0, 0)),
                Line = new Line(new Point(0, 0, 0), new Point(100, 0, 0)),
            };
        }

        [Fact]
        public void CursorNearTheLineSnapsOntoItAndCarriesTheRatioToTheModel()
        {
            SearchOnLinePoint point = CreateOnLinePoint();

            // The cursor (2.5, 4) projects to (2.5, 0), which is ratio 2.5 / 10 = 0.25, so the
            // model point is 0.25 × 100 = 25. Being 4 off the line does not stop the snap.
            point.UpdatePoint(new Point(2.5, 4, 0));

            Assert.True(point.PointForSearch.IsNear(new Point(2.5, 0, 0)));
            Assert.True(point.Point.IsNear(new Point(25, 0, 0)));
            // The expected name is built by the same string concatenation, so the decimal
            // separator of 0.25 matches the current culture.
            Assert.Equal("Edge[" + 0.25 + "]", point.PropertyName);
        }

        [Fact]
        public void CursorPastTheEndsStaysOnTheSegment()
        {
            SearchOnLinePoint point = CreateOnLinePoint();

            // x 13 gives ratio 1.3 and x -4 gives -0.4. These are held to 1 and 0, the model ends
            // at 100 and 0.
            point.UpdatePoint(new Point(13, 1, 0));
            Assert.True(point.Point.IsNear(new Point(100, 0, 0)));

            point.UpdatePoint(new Point(-4, -1, 0));
            Assert.True(point.Point.IsNear(new Point(0, 0, 0)));
        }

        [Fact]
        public void CrossingWithAnotherLineIsFoundOnTheSurfaceAndCarriedToTheModel()
        {
            SearchOnLinePoint point = CreateOnLinePoint();
            Point pointForSearch = Point.Empty, modelPoint = Point.Empty;

            // The line x = 4 crosses the surface line at ratio 0.4, so the model crossing is at
            // 40.
            Assert.True(point.GetCross(new Line(new Point(4, -3, 0), new Point(4, 3, 0)), ref pointForSearch, ref modelPoint));
            Assert.True(pointForSearch.IsNear(new Point(4, 0, 0)));
            Assert.True(modelPoint.IsNear(new Point(40, 0, 0)));

            // A parallel line never crosses.
            Assert.False(point.GetCross(new Line(new Point(0, 2, 0), new Point(10, 2, 0)), ref pointForSearch, ref modelPoint));
        }

        [Fact]
        public void ParallelIsJudgedInPlanAndNeverForALineWithoutLength()
        {
            SearchOnLinePoint point = CreateOnLinePoint();

            // Only the plan direction counts. This line runs (-3, 0) in X and Y, parallel to the
            // base line, so its Z rise of 7 is ignored.
            Assert.True(point.IsParallel(new Line(new Point(0, 5, 0), new Point(-3, 5, 7))));
            Assert.False(point.IsParallel(new Line(new Point(0, 0, 0), new Point(1, 1, 0))));
            // A vertical line has no length in plan, so it is never taken as parallel.
            Assert.False(point.IsParallel(new Line(new Point(3, 3, 0), new Point(3, 3, 9))));
        }

        [Fact]
        public void MovingKeepsLaterSnapsOnTheMovedLine()
        {
            SearchOnLinePoint point = CreateOnLinePoint();

            // The model offset (0, 50) and the surface offset (0, 5) are given together and keep
            // the tenth scale between them.
            point.Move(new Point(0, 50, 0), new Point(0, 5, 0));
            // The cursor (5, 0) projects onto the moved surface line y = 5 at ratio 0.5, which
            // gives the model point (50, 50).
            point.UpdatePoint(new Point(5, 0, 0));

            Assert.True(point.PointForSearch.IsNear(new Point(5, 5, 0)));
            Assert.True(point.Point.IsNear(new Point(50, 50, 0)));
        }

        [Fact]
        public void CrossPointIsParallelOnlyThroughThePointItWasBuiltFrom()
        {
            var line = new Line(new Point(0, 0, 0), new Point(0, 10, 0));
            var cross = new SearchCrossPoint();
            Assert.False(cross.EnableIsParallel);
            // Without a base point, EnableIsParallel is false and IsParallel returns false for any
            // line.
            Assert.False(cross.IsParallel(line));

            cross.BaseSearchPoint = new SearchOnLinePoint { LineForSearch = new Line(new Point(1, 0, 0), new Point(1, 4, 0)) };
            Assert.True(cross.EnableIsParallel);
            // The base point's line x = 1 and the passed line x = 0 both run along Y, so they are
            // parallel.
            Assert.True(cross.IsParallel(line));
        }

        [Fact]
        public void HollowEdgeGivesACornerPointAndAClosedRingOfSnapLinesInModelCoordinates()
        {
            // A 2 x 1 opening seen at scale 10 with the view's origin at (100, 50) on the window.
            var outline = new Point2DArray();
            // These window corners, less the origin (100, 50) and divided by the scale 10, become
            // the model corners (0, 0), (2, 0) and (2, 1).
            outline.Add(new Point2D(100, 50), new Point2D(120, 50), new Point2D(120, 60));
            var outlines = new Point2DArrayArray();
            outlines.Add(outline);

            SearchPoints points = Viewport.CreateSearchPointsForHollowEdge(null, outlines, new Point(100, 50, 0), 10.0, Matrix.Identity, "Hollow", "HollowEdge", true);

            // Three corners and three edges, the closing edge included, make six points. Each edge
            // comes right after the corner that ends it, and the closing edge comes last.
            Assert.Equal(6, points.Count);
            Assert.Equal(new[] { "Hollow[0]", "Hollow[1]", "HollowEdge[0]", "Hollow[2]", "HollowEdge[1]", "HollowEdge[2]" },
                points.List.ConvertAll(p => p.Name).ToArray());
            Assert.True(points.List[3].Point.IsNear(new Point(2, 1, 0)));

            // The closing edge runs from the last corner back to the first.
            var closing = (SearchOnLinePoint)points.List[5];
            Assert.True(closing.GetLine().S.IsNear(new Point(2, 1, 0)));
            Assert.True(closing.GetLine().E.IsNear(new Point(0, 0, 0)));

            // A pick box at the middle of that edge finds it, and only it, among the lines.
            var found = points.FindLine(new System.Drawing.RectangleF(0.9f, 0.4f, 0.2f, 0.2f));
            Assert.Single(found);
            Assert.Same(closing, found[0]);
            // After FindLine, the edge's Point is (1, 0.5), the centre of the pick box on that
            // edge.
            Assert.True(closing.Point.IsNear(new Point(1, 0.5, 0)));
        }
    }
}
