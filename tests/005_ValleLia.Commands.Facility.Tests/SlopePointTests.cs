using System.Reflection;
using Xunit;
using Point = ValleLia.Math.Point;

namespace ValleLia.Commands.Facility.Tests
{
    /// <summary>
    /// The route command's slope point, on the program's state.
    /// </summary>
    public class SlopePointTests
    {
        /// <summary>
        /// On a sloped run the slope point is measured in plan: from a base point 50 above the
        /// start of a 45 degree run, a slope of 0.5 aims 25 along in plan, which meets the run at
        /// 16.67 along and 16.67 up.
        /// </summary>
        [Fact]
        public void SlopePointOnASlopedRunIsMeasuredInPlan()
        {
            object command = Command.CreateInstance("Cmd.Facility.PipingCreate".Split('.'));
            MethodInfo method = typeof(PipingCreate).GetMethod("GetSlopePoint", BindingFlags.NonPublic | BindingFlags.Instance);
            object[] args = { new Point(0, 0, 50), new Point(0, 0, 0), new Point(100, 0, 100), 0.5, Point.Empty };
            Assert.True((bool)method.Invoke(command, args));
            Point slopePoint = (Point)args[4];
            Assert.True(slopePoint.IsNear(new Point(50.0 / 3, 0, 50.0 / 3)), slopePoint.ToString());
        }
    }
}
