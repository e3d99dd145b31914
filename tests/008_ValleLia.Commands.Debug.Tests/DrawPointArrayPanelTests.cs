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
        /// <summary>
        /// Each shape picked in the drop-down gives the point mark that is drawn as that shape:
        /// 矩形 a rectangle, 丸 a circle, 十字 a plus and 丸・十字 the plus with a ring.
        /// </summary>
        [Fact]
        public void PickingAShapeGivesTheMarkDrawnAsThatShape()
        {
            using (var panel = new DrawPointArrayPanel())
            {
                var shape = (ValueBox)panel.Controls.Find("valueBoxShape", true)[0];

                shape.SelectedItem = "矩形";
                Assert.Equal(PointMark.Type.Rectangle, panel.PointType);
                shape.SelectedItem = "丸";
                Assert.Equal(PointMark.Type.Circle, panel.PointType);
                shape.SelectedItem = "十字";
                Assert.Equal(PointMark.Type.Plus, panel.PointType);
                shape.SelectedItem = "丸・十字";
                Assert.Equal(PointMark.Type.Mark, panel.PointType);
            }
        }
    }
}
