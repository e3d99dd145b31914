/*
 * Checks FireCompartmentPenetrationArgs.Find against one wall compartment registered through a
 * stub IFireCompartment. Find should give the division name and entity key only for a point on the
 * compartment's plane and on its floor. Any other point should give an empty name and a different
 * key.
 */
using ValleLia.Entities;
using ValleLia.Math;
using ValleLia.Tools;
using Xunit;
using Point = ValleLia.Math.Point;
using Rectangle = ValleLia.Math.Rectangle;

namespace ValleLia.Entities.Tests
{
    public class FireCompartmentTests
    {
        /// <summary>
        /// Hands Find whatever array Items holds and does no work of its own.
        /// </summary>
        private sealed class Compartment : IFireCompartment
        {
            public FireCompartmentPenetrationArgs.FireCompartmentItem[] Items;

            public FireCompartmentPenetrationArgs.FireCompartmentItem[] GetFireCompartmentItems() => Items;
        }

        // A wall compartment on floor 1F: the plane x = 0, 4000 wide along Y, 3000 high.
        private static FireCompartmentPenetrationArgs CreateArgs()
        {
            // The rectangle is centred at z 1500 with height 3000, so it spans z 0 to 3000. Its
            // width of 4000 along Y spans y -2000 to 2000, which matches MinimumPoint and
            // MaximumPoint.
            var item = new FireCompartmentPenetrationArgs.FireCompartmentPlaneItem
            {
                Plane = new Rectangle
                {
                    Center = new Point(0, 0, 1500),
                    Normal = new Point(1, 0, 0),
                    Vector = new Point(0, 1, 0),
                    Width = 4000,
                    Height = 3000,
                },
                EntityKey = new EntityKey(0, 7),
                DivisionTypeName = "面積区画",
                DivisionName = "1-A",
                ArchitectureType = FireCompartmentArchitectureType.None,
                FloorName = "1F",
                MinimumPoint = new Point(0, -2000, 0),
                MaximumPoint = new Point(0, 2000, 3000),
            };
            var args = new FireCompartmentPenetrationArgs();
            args.Add(new Compartment { Items = new FireCompartmentPenetrationArgs.FireCompartmentItem[] { item } });
            return args;
        }

        /// <summary>
        /// The rows are, in order: a point on the plane and the floor; the same point on floor 2F;
        /// a point 300 off the plane along its normal; and a point at y 2500, past the edge at
        /// 2000.
        /// </summary>
        [Theory]
        [InlineData(0, 500, 1000, "1F", "1-A")]
        [InlineData(0, 500, 1000, "2F", "")]
        [InlineData(300, 500, 1000, "1F", "")]
        [InlineData(0, 2500, 1000, "1F", "")]
        public void FindGivesTheCompartmentOnlyOnItsPlaneAndFloor(double x, double y, double z, string floor, string division)
        {
            FireCompartmentPenetrationInfo info = CreateArgs().Find(new Point(x, y, z), floor);

            Assert.Equal(division, info.FireCompartmentDivisionName);
            // The key must equal (0, 7) exactly when a division name is found.
            Assert.Equal(division != "", info.FireCompartmentEntityKey.Equals(new EntityKey(0, 7)));
        }
    }
}
