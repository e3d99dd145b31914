using System.Drawing;
using ValleLia.Drawing;
using Xunit;

namespace ValleLia.Drawing.Tests
{
    /// <summary>
    /// The items a view keeps for drawing and export hold the drawing's points with Y negated
    /// (device Y runs down), as the loose points do, so a line's extent is where the view's clip
    /// (also Y negated) looks for it.
    /// </summary>
    public class GdiItemsTests
    {
        [Fact]
        public void LineExtentIsFlippedLikeTheLoosePoints()
        {
            var line = new GdiItem();
            line.AddLine(new ValleLia.Math.Point(10, 10, 0), new ValleLia.Math.Point(200, 100, 0));

            RectangleF lineRange = new GdiItems().Add(line);

            // A plan-view line (10,10)-(200,100) lies on an A3 layout's clip {0,-297,420,297}.
            Assert.Equal(new RectangleF(10, -100, 190, 90), lineRange);
            Assert.True(lineRange.IntersectsWith(new RectangleF(0, -297, 420, 297)));
        }
    }
}
