/*
 * Builds one O-type pillar through the test database and checks the single SteelOfOType primitive
 * it becomes. Steel fixes every size, so OffsetOfWidth is the only input that changes: 0 gives a
 * straight member and 500 a leaning one.
 */
using ValleLia.Entities.Architecture;
using ValleLia.Math;
using ValleLia.Primitives;
using Xunit;
using Point = ValleLia.Math.Point;

namespace ValleLia.Entities.Architecture.Tests
{
    /// <summary>
    /// A box-steel pillar 300 square, 3000 high: straight, and leaning 500 along its width, where
    /// its section is cut so that both ends stay level on the floor and under the top.
    /// </summary>
    public class PillarTests
    {
        /// <summary>
        /// Asserts that the list holds exactly one primitive and that it is a SteelOfOType, so
        /// every caller gets that steel or fails here.
        /// </summary>
        private static SteelOfOType Steel(double offsetOfWidth)
        {
            APillar pillar = (APillar)TestDatabase.Create().CreateEntity(typeof(APillar));
            pillar.Type = APillar.PillarType.OType;
            pillar.Normal = Point.ZVector;
            pillar.Vector = Point.XVector;
            pillar.Width = 300;
            pillar.Height = 300;
            pillar.Thickness = 9;
            pillar.Depth = 3000;
            pillar.BasePoint = new Point(0, 0, 0);
            pillar.OffsetOfWidth = offsetOfWidth;

            PrimitiveList primitives = pillar.CreatePrimitiveList();

            Assert.Single(primitives);
            return Assert.IsType<SteelOfOType>(primitives[0]);
        }

        [Fact]
        public void StraightBoxSteelStandsOnItsBasePoint()
        {
            SteelOfOType steel = Steel(0);

            Assert.Equal(300, steel.SizeA, 3);
            Assert.Equal(300, steel.SizeB, 3);
            Assert.Equal(3000, steel.Depth, 3);
            // A width of 300 from a base point at the origin puts the section centre at y = 150. A
            // depth of 3000 puts the member's middle at z = 1500.
            Assert.True(steel.BasePoint.IsNear(new Point(0, 150, 1500)));
        }

        [Fact]
        public void LeaningBoxSteelIsCutLevelAtBothEnds()
        {
            SteelOfOType steel = Steel(500);

            PointArray edges = steel.Edges;
            for (int i = 0; i < edges.Count; i++)
            {
                // The first half of the edge points is the lower end at the floor (z 0) and the
                // second half is the upper end at 3000. A lean of 500 must tilt neither end.
                Assert.Equal(i < edges.Count / 2 ? 0.0 : 3000.0, edges[i].Z, 3);
            }
            // The test expects the two level cuts to share one angle while their cut types differ.
            Assert.Equal(steel.CutAngleOfLower, steel.CutAngleOfUpper, 6);
            Assert.NotEqual(steel.CutTypeOfLower, steel.CutTypeOfUpper);
        }
    }
}
