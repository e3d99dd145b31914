using ValleLia.Entities.FacilityItems;
using Xunit;
using Point = ValleLia.Math.Point;

namespace ValleLia.Entities.Facility.Tests
{
    /// <summary>
    /// Facility item repairs, on items built without a database.
    /// </summary>
    public class FacilityItemTests
    {
        /// <summary>
        /// The edge point of a round duct of diameter 200 lies one radius along each of the two
        /// directions, not two radii along the first.
        /// </summary>
        [Fact]
        public void RoundEdgePointUsesBothDirections()
        {
            ChainedItem item = new ChainedItem { Point = new Point(0, 0, 0), Vector = Point.ZVector, Normal = Point.YVector };
            item.Size = new Size();
            item.Size.Category = Size.sizeSpiralDuctCategory;
            item.Size.Value1 = 200;

            Point edge = item.GetEdgePoint(Point.XVector, Point.YVector);

            Assert.True(edge.IsNear(new Point(100, 100, 0)), edge.ToString());
        }

        /// <summary>
        /// A hide-area list that never held a stretch can be cut and refitted without throwing.
        /// </summary>
        [Fact]
        public void EmptyHideAreaListCanBeCutAndRefitted()
        {
            HideAreaList list = new HideAreaList();

            list.Delete(new Point(0, 0, 0), new Point(100, 0, 0));
            list.ReviceAreas(new ValleLia.Math.PointArray());

            Assert.Equal(0, list.Count);
        }

        /// <summary>
        /// A flexible route without pass points still describes itself as text.
        /// </summary>
        [Fact]
        public void FlexibleRouteWithoutPointsHasText()
        {
            Assert.StartsWith("MvFlexibleRoute (", new MvFlexibleRoute().ToString());
        }

        /// <summary>
        /// Editing an entry of a cloned joint set leaves the original entry as it was.
        /// </summary>
        [Fact]
        public void ClonedJointSetDoesNotShareEntries()
        {
            DifferentConnections original = new DifferentConnections();
            original.Add(new DifferentConnection { JointType = "A" });

            DifferentConnections clone = original.Clone();
            clone[0].JointType = "B";

            Assert.Equal("A", original[0].JointType);
        }
    }
}
