using ValleLia.Databases;
using ValleLia.Entities;
using ValleLia.Primitives;
using Xunit;
using Point = ValleLia.Math.Point;

namespace ValleLia.Entities.Tests
{
    public class InterferenceItemTests
    {
        private sealed class Member : Entity
        {
            public override Point BasePoint { get; set; }
            public override DbEntity Clone() => new Member();
            public override string EntityType => "Test.Member";
        }

        private static InterferenceItem Item(Point p0, Point p1, Point p2, Point p3)
        {
            return new InterferenceItem(new Member(), new Face { Point0 = p0, Point1 = p1, Point2 = p2, Point3 = p3 });
        }

        // A flat part 100 square on the floor that needs 10 clear all round (up to y 110, z -10..10), and a
        // sloping plate y - z = offset from below the part up to well above it: at 130 it passes the zone's
        // top edge 20 away, at 100 it cuts into the zone.
        [Theory]
        [InlineData(130, true)]
        [InlineData(100, false)]
        public void ASlopingPlateBreaksTheClearanceOnlyWhereItEntersIt(double offset, bool kept)
        {
            InterferenceItem part = Item(new Point(0, 0, 0), new Point(100, 0, 0), new Point(100, 100, 0), new Point(0, 100, 0));
            Point top = new Point(50, 100 + offset, 100);
            InterferenceItem plate = Item(new Point(0, offset - 50, -50), new Point(100, offset - 50, -50), top, top);
            Point crossPoint = new Point();

            Assert.Equal(kept, InterferenceItem.ValidateClearance(part, plate, 10, ref crossPoint));
        }
    }
}
