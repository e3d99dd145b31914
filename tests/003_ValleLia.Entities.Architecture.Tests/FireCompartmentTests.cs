/*
 * Checks that inserting a vertex lower than a fire compartment line brings its height down to that
 * vertex, while its depth grows so that the top stays where it was.
 */
using ValleLia.Entities.Architecture;
using Xunit;
using Point = ValleLia.Math.Point;

namespace ValleLia.Entities.Architecture.Tests
{
    /// <summary>A fire compartment line at height 1000, 3000 high, so its top is at 4000.</summary>
    public class FireCompartmentTests
    {
        [Fact]
        public void PointInsertedBelowLowersTheLineAndKeepsTheTop()
        {
            FireCompartment compartment = (FireCompartment)TestDatabase.Create().CreateEntity(typeof(FireCompartment));
            compartment.AddPoint(new Point(0, 0, 0));
            compartment.AddPoint(new Point(4000, 0, 0));
            compartment.Height = 1000;
            compartment.Depth = 3000;

            Assert.True(compartment.InsertPoint(1, new Point(2000, 0, 500)));

            // 500 + 3500 = 4000, the same top as 1000 + 3000 before the vertex at z = 500 was
            // inserted.
            Assert.Equal(500, compartment.Height, 3);
            Assert.Equal(3500, compartment.Depth, 3);
        }
    }
}
