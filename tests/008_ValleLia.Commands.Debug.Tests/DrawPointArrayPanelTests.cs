using ValleLia.Drawing;
using ValleLia.Forms.Controls;
using Xunit;

namespace ValleLia.Commands.Debug.Tests
{
    /// <summary>
    /// The shape drop-down of the point array panel (command Cmd.Debug.DrawPointArray).
    /// </summary>
    public class DrawPointArrayPanelTests
    {
        [Fact]
        public void PickingTheRectangleEntryGivesTheRectangleMark()
        {
            using (var panel = new DrawPointArrayPanel())
            {
                var shape = (ValueBox)panel.Controls.Find("valueBoxShape", true)[0];
                shape.SelectedItem = "矩形";

                Assert.Equal(PointMark.Type.Rectangle, panel.PointType);
            }
        }

        [Fact]
        public void PickingTheCircleEntryGivesTheCircleMark()
        {
            using (var panel = new DrawPointArrayPanel())
            {
                var shape = (ValueBox)panel.Controls.Find("valueBoxShape", true)[0];
                shape.SelectedItem = "丸";

                Assert.Equal(PointMark.Type.Circle, panel.PointType);
            }
        }
    }
}
