/*
 * Checks how MeasureArg classifies a measure direction against an entity's axes. It also checks
 * how MeasureArg resizes a circle or a rectangle from two measured points and AfterRate, including
 * the lower limits on the result.
 */
using ValleLia.Entities;
using ValleLia.Math;
using Xunit;
using Point = ValleLia.Math.Point;

namespace ValleLia.Entities.Tests
{
    public class MeasureArgTests
    {
        // The entity lies along X with its normal up, so its cross vector is Y.
        [Theory]
        [InlineData(1, 0, 0, 0, 0, 1, MeasureArg.AxisTypes.AXIS_X)]
        [InlineData(0, -1, 0, 0, 0, 1, MeasureArg.AxisTypes.AXIS_Y)]
        [InlineData(0, 0, 2, 1, 0, 0, MeasureArg.AxisTypes.AXIS_Z)]
        [InlineData(1, 1, 0, 0, 0, 1, MeasureArg.AxisTypes.AXIS_XY)]
        [InlineData(1, 1, 1, 1, -1, 0, MeasureArg.AxisTypes.AXIS_3D)]
        public void AxisTypeFollowsTheMeasureDirectionAgainstTheEntityAxes(double vx, double vy, double vz, double nx, double ny, double nz, MeasureArg.AxisTypes expected)
        {
            var arg = new MeasureArg { Vector = new Point(vx, vy, vz), Normal = new Point(nx, ny, nz) };

            // GetAxisType receives the entity's normal (0, 0, 1) and vector (1, 0, 0). A measure
            // along X, Y or Z gives that axis, a direction lying in the XY plane gives AXIS_XY,
            // and any other gives AXIS_3D. The rows (0, -1, 0) and (0, 0, 2) show that sign and
            // length do not matter.
            Assert.Equal(expected, arg.GetAxisType(new Point(0, 0, 1), new Point(1, 0, 0)));
        }

        // A circle of radius 10 at the origin, resized by a measure whose after/before rate is 2.
        [Theory]
        [InlineData("CenterPoint", 20, 0)]
        [InlineData("EdgePoint", 20, -10)]
        public void CircleScalesAboutTheMeasuredBasePoint(string basePointName, double radius, double centerX)
        {
            // With CenterPoint the centre stays put and the radius becomes 10 × 2 = 20. With
            // EdgePoint the measured edge at x 10 stays put, so the centre moves to 10 - 20 = -10.
            var arg = new MeasureArg { AfterRate = 2, BasePointName = basePointName };
            var circle = new Circle { Center = new Point(0, 0, 0), Normal = new Point(0, 0, 1), Vector = new Point(1, 0, 0), Radius = 10 };

            Assert.True(arg.MeasureMoveCircle(ref circle, new Point(10, 0, 0), new Point(20, 0, 0)));
            Assert.Equal(radius, circle.Radius, 6);
            Assert.True(circle.Center.IsNear(new Point(centerX, 0, 0)));
        }

        [Theory]
        [InlineData(1.2, 15)]
        [InlineData(0, 0.01)]
        public void CircleRadiusKeepsTheOptionsLowerLimit(double rate, double radius)
        {
            var arg = new MeasureArg { AfterRate = rate, BasePointName = "CenterPoint" };
            var circle = new Circle { Center = new Point(0, 0, 0), Normal = new Point(0, 0, 1), Vector = new Point(1, 0, 0), Radius = 10 };
            // Rate 1.2 gives 10 × 1.2 = 12, which is raised to the option's MinRadius of 15. Rate
            // 0 with no option falls to the 0.01 floor.
            var option = rate > 0 ? new MeasureMoveOption { MinRadius = 15 } : null;

            arg.MeasureMoveCircle(ref circle, new Point(0, 0, 0), new Point(0, 0, 0), option);

            Assert.Equal(radius, circle.Radius, 6);
        }

        // A rectangle 10 wide measured from its center to its edge and set to 0 shrinks to the 0.01 floor.
        [Fact]
        public void RectangleMeasuredFromItsCenterToZeroKeepsTheLowerLimit()
        {
            var arg = new MeasureArg { Vector = new Point(1, 0, 0), AfterRate = 0, MoveLength = 0 };
            var rectangle = new Rectangle { Center = new Point(0, 0, 0), Normal = new Point(0, 0, 1), Vector = new Point(1, 0, 0), Width = 10, Height = 4 };

            // Width 10 × rate 0 would be 0, but the measure stops it at 0.01.
            Assert.True(arg.MeasureMoveRectangle(ref rectangle, new Point(0, 0, 0), new Point(5, 0, 0)));
            Assert.Equal(0.01, rectangle.Width, 6);
        }
    }
}
