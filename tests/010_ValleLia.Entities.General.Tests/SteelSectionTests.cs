using ValleLia.Entities;
using ValleLia.Math;
using Xunit;

namespace ValleLia.Entities.General.Tests
{
    using Point = ValleLia.Math.Point;

    /// <summary>
    /// The section steels that SteelCreate places: the outline follows the sizes about the base
    /// point the command sets (half of HeightA along Normal from the centre line, at mid-length),
    /// and a copy keeps them.
    /// </summary>
    public class SteelSectionTests
    {
        [Fact]
        public void HTypeOutlineHangsFromItsBasePointAlongTheMember()
        {
            SteelOfHType steel = TestDatabase.Create<SteelOfHType>();
            steel.Vector = new Point(1, 0, 0);
            steel.YVector = new Point(0, 1, 0);
            steel.HeightA = 200; steel.HeightB = 100; steel.ThicknessA = 5.5; steel.ThicknessB = 8;
            steel.Depth = 1000;
            // The command's placement: centre line on z = 0, base point half of HeightA up Normal.
            Assert.True(steel.Normal.IsNear(new Point(0, 0, 1)));
            steel.BasePoint = steel.Normal * (steel.HeightA * 0.5);

            Point[] extent = Extent(steel.GetBoundingBox());
            Assert.True(extent[0].IsNear(new Point(-500, -50, -100)), extent[0].ToString());
            Assert.True(extent[1].IsNear(new Point(500, 50, 100)), extent[1].ToString());

            SteelOfHType copy = (SteelOfHType)steel.Clone();
            Assert.True(Extent(copy.GetBoundingBox())[1].IsNear(extent[1]));
        }

        private static Point[] Extent(Box box)
        {
            Point min = box.GetEdge(0), max = box.GetEdge(0);
            for (int i = 1; i < 8; i++)
            {
                Point p = box.GetEdge(i);
                min = new Point(System.Math.Min(min.X, p.X), System.Math.Min(min.Y, p.Y), System.Math.Min(min.Z, p.Z));
                max = new Point(System.Math.Max(max.X, p.X), System.Math.Max(max.Y, p.Y), System.Math.Max(max.Z, p.Z));
            }
            return new[] { min, max };
        }
    }
}
