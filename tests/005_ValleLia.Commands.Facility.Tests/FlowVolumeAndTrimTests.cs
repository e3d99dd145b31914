using System.Reflection;
using ValleLia.Math;
using ValleLia.Tests;
using Xunit;
using Point = ValleLia.Math.Point;

namespace ValleLia.Commands.Facility.Tests
{
    /// <summary>
    /// The flow volume panel's choice kept for the user, and the end that the trim command cuts.
    /// </summary>
    public class FlowVolumeAndTrimTests
    {
        /// <summary>
        /// The flow volume command left on "show" opens its context panel on "show" and keeps it.
        /// </summary>
        [Fact]
        public void FlowVolumeContextPanelKeepsTheShowChoice()
        {
            TheProgram.NewDrawing();
            var panel = new SetFlowVolumePanel("Duct", false);
            panel.RadioButtonNo = 3;
            using (new SetFlowVolumeContextPanel(panel, true))
            {
                Assert.Equal(3, panel.RadioButtonNo);
            }
        }

        /// <summary>
        /// A run of two segments picked on its second segment is trimmed at its back end.
        /// </summary>
        [Fact]
        public void TrimPickOnTheSecondOfTwoSegmentsIsTheBackEnd()
        {
            var command = new TrimRouteEdge();
            var points = new PointArray();
            points.Add(new Point(0, 0, 0));
            points.Add(new Point(1000, 0, 0));
            points.Add(new Point(1000, 1000, 0));
            MethodInfo method = typeof(TrimRouteEdge).GetMethod("GetNearCount", BindingFlags.NonPublic | BindingFlags.Instance);

            Assert.Equal(2, (int)method.Invoke(command, new object[] { points, new Point(1000, 800, 0) }));
            Assert.Equal(1, (int)method.Invoke(command, new object[] { points, new Point(200, 0, 0) }));
        }
    }
}
