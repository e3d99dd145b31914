using ValleLia.Entities;
using ValleLia.Math;
using Xunit;

namespace ValleLia.Entities.General.Tests
{
    // Inside this namespace a bare Point means 010's entity, so the Math point is aliased here.
    using Point = ValleLia.Math.Point;

    /// <summary>
    /// Arc edits through IRotate and IReverse: the centre goes where the base point puts it
    /// and the arc keeps its radius and sweep.
    /// </summary>
    public class ArcTests
    {
        // A quarter arc of radius 50 about (100, 0, 0), from angle 0 to 90.
        private static Arc CreateArc()
        {
            Arc arc = TestDatabase.Create<Arc>();
            arc.Normal = Point.ZVector;
            arc.Vector = Point.XVector;
            arc.CenterPoint = new Point(100, 0, 0);
            arc.Radius = 50;
            arc.StartAngle = 0;
            arc.EndAngle = 90;
            return arc;
        }

        private static bool EndsAre(Arc arc, Point a, Point b)
        {
            return (arc.StartPoint.IsNear(a) && arc.EndPoint.IsNear(b))
                || (arc.StartPoint.IsNear(b) && arc.EndPoint.IsNear(a));
        }

        [Fact]
        public void RotateAboutTheCentreTurnsTheEndsOnly()
        {
            Arc arc = CreateArc();

            ((IRotate)arc).Rotate(new RotateArg { BasePoint = new Point(100, 0, 0), RotateMatrix = Matrix.RotationZ(180) });

            Assert.True(arc.CenterPoint.IsNear(new Point(100, 0, 0)));
            Assert.Equal(50, arc.Radius, 6);
            Assert.Equal(90, arc.SweepAngle, 6);
            Assert.True(EndsAre(arc, new Point(50, 0, 0), new Point(100, -50, 0)));
        }

        [Fact]
        public void ReverseInXMirrorsTheArcAboutTheBasePoint()
        {
            Arc arc = CreateArc();

            ((IReverse)arc).Reverse(new ReverseArg { BasePoint = new Point(20, 0, 0), ReverseX = true });

            Assert.True(arc.CenterPoint.IsNear(new Point(-60, 0, 0)));
            Assert.Equal(50, arc.Radius, 6);
            Assert.Equal(90, arc.SweepAngle, 6);
            Assert.True(EndsAre(arc, new Point(-110, 0, 0), new Point(-60, 50, 0)));
        }
    }
}
