/*
 * Checks the math types: Matrix parsing, rotation and inverse, Point parsing with per-field flags,
 * line crossing in XY and a Bezier's crossing with a line.
 */
using ValleLia.Math;
using Xunit;

namespace ValleLia.Math.Tests
{
    public class GeometryTests
    {
        [Fact]
        public void MatrixTryParseReadsNineValuesAndLeavesTheMatrixOnFailure()
        {
            Matrix mat = Matrix.RotationZ(90);
            Assert.False(Matrix.TryParse("1,0,0", ref mat));
            Point y = Matrix.RotationZ(90).MultiplyTo(Point.XVector);
            // Three values are too few, so TryParse fails and mat is still the 90 degree rotation.
            Assert.True(mat.MultiplyTo(Point.XVector).IsNear(y));

            Assert.True(Matrix.TryParse("2,0,0,0,x,0,0,0,1", ref mat));
            // The non-number "x" is read as 0, so the diagonal 2, 0, 1 maps (1, 1, 1) to (2, 0,
            // 1).
            Assert.True(mat.MultiplyTo(new Point(1, 1, 1)).IsNear(new Point(2, 0, 1)));
        }

        [Fact]
        public void RotationAndItsInverseGiveThePointBack()
        {
            Matrix mat = Matrix.RotationZ(90) * Matrix.RotationX(-30);
            Point p = new Point(1, 2, 3);
            Assert.True(Matrix.RotationZ(90).MultiplyTo(Point.XVector).IsNear(Point.YVector));
            Assert.True(mat.Inverse().MultiplyTo(mat.MultiplyTo(p)).IsNear(p));
        }

        [Fact]
        public void PointParseMarksFieldsThatAreNotNumbers()
        {
            bool x = false, y = false, z = false;
            Point p = Point.Parse("1.5,2,x", ref x, ref y, ref z);
            // Each flag is true when its field is a number; the "x" in z leaves its flag false and
            // z at 0.
            Assert.True(x && y && !z);
            Assert.True(p.IsNear(new Point(1.5, 2, 0)));
        }

        [Theory]
        [InlineData(0, 0, 10, 10, 0, 10, 10, 0, true, 5, 5)]
        [InlineData(0, 0, 10, 0, 0, 5, 10, 5, false, 0, 0)]
        public void LinesCrossInXY(double x1, double y1, double x2, double y2, double x3, double y3, double x4, double y4, bool crosses, double cx, double cy)
        {
            Point cross = new Point();
            Assert.Equal(crosses, Line.GetCrossPointXY(new Point(x1, y1, 0), new Point(x2, y2, 0), new Point(x3, y3, 0), new Point(x4, y4, 0), ref cross));
            if (crosses)
            {
                Assert.True(cross.IsNearXY(new Point(cx, cy, 0)));
            }
        }

        [Fact]
        public void BezierCrossesALineAtItsParameter()
        {
            // Evenly spaced control points on the x axis make the curve the segment from 0 to 30
            // with x = 30t, so x = 15 is met at t = 0.5.
            Bezier bezier = new Bezier { S = new Point(0, 0, 0), C1 = new Point(10, 0, 0), C2 = new Point(20, 0, 0), E = new Point(30, 0, 0) };
            var hits = bezier.GetCrossPointProjectInterpolaterXY(new Point(15, -5, 0), new Point(15, 5, 0));
            Assert.Single(hits);
            // The hits are curve parameters, turned back into a point with Lerp.
            Assert.True(bezier.Lerp(hits[0]).IsNearXY(new Point(15, 0, 0), 0.01));
        }
    }
}
