using ValleLia.Entities;
using ValleLia.Math;
using Xunit;

namespace ValleLia.Entities.General.Tests
{
    // Inside this namespace a bare Point means 010's entity, so the Math point is aliased here.
    using Point = ValleLia.Math.Point;

    /// <summary>
    /// Line edits through IMove, IRotate, IReverse and IMeasure: rotation and mirroring pivot
    /// about the argument's base point, and a measure moves only the named end.
    /// </summary>
    public class LineTests
    {
        private static Line CreateLine(Point start, Point end)
        {
            Line line = TestDatabase.Create<Line>();
            line.StartPoint = start;
            line.EndPoint = end;
            return line;
        }

        [Fact]
        public void MoveRotateAndReverseKeepTheBasePointFixed()
        {
            Line line = CreateLine(new Point(1000, 0, 0), new Point(2000, 0, 0));

            ((IMove)line).Move(new MoveArg { MoveVector = new Point(0, 0, 500) });
            Assert.True(line.StartPoint.IsNear(new Point(1000, 0, 500)));
            Assert.True(line.EndPoint.IsNear(new Point(2000, 0, 500)));

            // A quarter turn about the start point swings the end to the Y side of the start.
            RotateArg rotate = new RotateArg { BasePoint = new Point(1000, 0, 500), RotateMatrix = Matrix.RotationZ(90) };
            ((IRotate)line).Rotate(rotate);
            Assert.True(line.StartPoint.IsNear(new Point(1000, 0, 500)));
            Assert.Equal(1000, System.Math.Abs(line.EndPoint.Y), 6);
            Assert.True(new Point(1000, line.EndPoint.Y, 500).IsNear(line.EndPoint));

            // Mirroring in Y about y = 0 flips the end to the other side; the start stays on the mirror.
            double endY = line.EndPoint.Y;
            ((IReverse)line).Reverse(new ReverseArg { BasePoint = new Point(0, 0, 0), ReverseY = true });
            Assert.True(line.StartPoint.IsNear(new Point(1000, 0, 500)));
            Assert.True(line.EndPoint.IsNear(new Point(1000, -endY, 500)));
        }

        [Theory]
        [InlineData("StartPoint", "EndPoint", 1.5, 0, 15)]
        [InlineData("EndPoint", "StartPoint", 1.5, -5, 10)]
        [InlineData("StartPoint", "EndPoint", 0, 0, 0.01)]
        public void MeasureMovesOnlyTheNamedEndAndNeverCollapses(string basePoint, string movePoint, double rate, double startX, double endX)
        {
            Line line = CreateLine(new Point(0, 0, 0), new Point(10, 0, 0));
            MeasureArg arg = new MeasureArg { BasePointName = basePoint, MovePointName = movePoint, AfterRate = rate };

            Assert.True(((IMeasure)line).MeasureMove(arg));

            Assert.True(line.StartPoint.IsNear(new Point(startX, 0, 0)));
            Assert.True(line.EndPoint.IsNear(new Point(endX, 0, 0)));
        }

        [Fact]
        public void MeasureBetweenOneEndAndItselfChangesNothing()
        {
            Line line = CreateLine(new Point(0, 0, 0), new Point(10, 0, 0));

            Assert.False(((IMeasure)line).MeasureMove(new MeasureArg { BasePointName = "EndPoint", MovePointName = "EndPoint", AfterRate = 2 }));
            Assert.True(line.EndPoint.IsNear(new Point(10, 0, 0)));
        }
    }
}
