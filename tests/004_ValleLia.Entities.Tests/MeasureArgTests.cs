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

            Assert.Equal(expected, arg.GetAxisType(new Point(0, 0, 1), new Point(1, 0, 0)));
        }
    }
}
