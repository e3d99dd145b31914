using ValleLia.Databases;
using ValleLia.Entities.FacilityItems;
using ValleLia.Math;
using Xunit;
using Point = ValleLia.Math.Point;

namespace ValleLia.Entities.Facility.Tests
{
    public class RackAndWireTests
    {
        /// <summary>
        /// A vertical rack run from 1000 up to 3000 has its top at the upper end, 3000.
        /// </summary>
        [Fact]
        public void VerticalRackStraightTopIsTheUpperEnd()
        {
            Database db = new Database((ValleLia.Databases.Document)null);
            db.BeginBackup("Test");
            ElRackStraight rack = (ElRackStraight)db.CreateEntity(typeof(ElRackStraight));
            ChainedItems items = new ChainedItems();
            items.Add(new ChainedItem { No = 1, Point = new Point(0, 0, 1000), Vector = -Point.ZVector, Normal = Point.XVector, Size = RectDuct() });
            items.Add(new ChainedItem { No = 2, Point = new Point(0, 0, 3000), Vector = Point.ZVector, Normal = Point.XVector, Size = RectDuct() });
            rack.ChainedItems = items;

            Assert.Equal(3000.0, rack.TopHeight, 3);
            Assert.Equal(1000.0, rack.BottomHeight, 3);
        }

        /// <summary>
        /// Moving a free-type wire by its base point moves every point by the same offset, so the
        /// wire keeps its shape.
        /// </summary>
        [Fact]
        public void FreeTypeWireMovedByBasePointKeepsItsShape()
        {
            Database db = new Database((ValleLia.Databases.Document)null);
            db.BeginBackup("Test");
            ElWireOfFreeType wire = (ElWireOfFreeType)db.CreateEntity(typeof(ElWireOfFreeType));
            PointArray points = new PointArray();
            points.Add(new Point(0, 0, 0));
            points.Add(new Point(300, 0, 0));
            points.Add(new Point(300, 300, 0));
            wire.Points = points;

            wire.BasePoint = wire.BasePoint + new Point(1000, 0, 0);

            Assert.True(wire.Points[0].IsNear(new Point(1000, 0, 0)));
            Assert.True(wire.Points[1].IsNear(new Point(1300, 0, 0)));
            Assert.True(wire.Points[2].IsNear(new Point(1300, 300, 0)));
        }

        /// <summary>
        /// A curved wire through three points has two segments between its search points, so a
        /// point on its fourth linked line does not exist.
        /// </summary>
        [Fact]
        public void CurvedWireHasNoLinkedLineBeyondItsSearchPoints()
        {
            Database db = new Database((ValleLia.Databases.Document)null);
            db.BeginBackup("Test");
            ElectricWire wire = (ElectricWire)db.CreateEntity(typeof(ElectricWire));
            PointArray points = new PointArray();
            points.Add(new Point(0, 0, 0));
            points.Add(new Point(1000, 0, 0));
            points.Add(new Point(1000, 1000, 0));
            wire.Points = points;
            wire.IsCurve = true;

            string value = null;
            Assert.True(wire.GetParameter("OnLinkedLine(1)[0.5]", ref value));
            Assert.True(Point.Parse(value).IsNear(new Point(1000, 500, 0)));
            Assert.False(wire.GetParameter("OnLinkedLine(3)[0.5]", ref value));
        }

        private static Size RectDuct()
        {
            Size size = new Size();
            size.Category = Size.sizeRectDuctCategory;
            size.SetPlanSize("500|400");
            return size;
        }
    }
}
