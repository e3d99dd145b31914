/*
 * Checks how floors and ceilings turn a 2000 by 1000 rectangular outline into solids. Outline
 * makes the rectangle at a given height. Floor wraps it in an AFloor whose upper face is at 3000
 * and whose slab is 200 thick. The tests then read back the base point, the upper and lower
 * planes, the vertices, the area left after an opening is cut, and a thickness change made about
 * the middle.
 */
using ValleLia.Databases;
using ValleLia.Entities.Architecture;
using ValleLia.Math;
using ValleLia.Primitives;
using Xunit;
using Point = ValleLia.Math.Point;

namespace ValleLia.Entities.Architecture.Tests
{
    /// <summary>
    /// Floors and ceilings are an outline in their upper face and a thickness below it; the drawn
    /// solids are cut by their openings.
    /// </summary>
    public class SlabTests
    {
        /// <summary>
        /// Corners run counter-clockwise from the origin, all at height z, enclosing 2000 × 1000 =
        /// 2,000,000.
        /// </summary>
        private static PointArray Outline(double z)
        {
            PointArray points = new PointArray();
            points.Add(new Point(0, 0, z));
            points.Add(new Point(2000, 0, z));
            points.Add(new Point(2000, 1000, z));
            points.Add(new Point(0, 1000, z));
            return points;
        }

        /// <summary>
        /// SetPoints comes after the normals and the base point, and the tests expect it to move
        /// BasePoint from the origin to the outline's centre.
        /// </summary>
        private static AFloor Floor(Database db)
        {
            AFloor floor = (AFloor)db.CreateEntity(typeof(AFloor));
            floor.Normal = Point.ZVector;
            floor.Vector = Point.XVector;
            floor.NormalOfUpper = Point.ZVector;
            floor.BasePoint = new Point(0, 0, 3000);
            floor.ThicknessOfSlab = 200;
            floor.SetPoints(Outline(3000));
            return floor;
        }

        [Fact]
        public void FloorSolidRunsFromTheOutlineDownByTheSlabThickness()
        {
            AFloor floor = Floor(TestDatabase.Create());

            PolyfaceSolid solid = floor.GetPolyfaceSolid();

            // BasePoint is now (1000, 500), the middle of the outline, not the origin it was set
            // to.
            Assert.True(floor.BasePoint.IsNear(new Point(1000, 500, 3000)));
            Assert.True(solid.PlaneOfUpper.Point.IsNear(new Point(1000, 500, 3000)));
            // The lower plane sits one slab thickness below the upper one, 3000 - 200 = 2800, with
            // the same centre in XY.
            Assert.True(solid.PlaneOfLower.Point.IsNear(new Point(1000, 500, 2800)));
            Assert.True(solid.GetPointsOfUpper()[0].IsNear(new Point(0, 0, 3000)));
            Assert.True(solid.GetPointsOfLower()[0].IsNear(new Point(0, 0, 2800)));
        }

        [Fact]
        public void FloorOpeningIsCutOutOfTheDrawnSolidOnly()
        {
            AFloor floor = Floor(TestDatabase.Create());
            // A 200 × 200 square in the middle of the floor, at the height of the upper face.
            PointArray hole = new PointArray();
            hole.Add(new Point(900, 400, 3000));
            hole.Add(new Point(1100, 400, 3000));
            hole.Add(new Point(1100, 600, 3000));
            hole.Add(new Point(900, 600, 3000));
            floor.AddOpening(hole);
            bool clipped = false;

            // The two calls differ only in the second argument. The test expects true to give the
            // solid with the opening cut out and false to give the whole one.
            PrimitiveList cut = floor.GetPolyfaceSolids(null, true, false, ref clipped, null);
            PrimitiveList whole = floor.GetPolyfaceSolids(null, false, false, ref clipped, null);

            Assert.Single(cut);
            // 2,000,000 - 200 × 200 = 1,960,000.
            Assert.Equal(1960000, ((PolyfaceSolid)cut[0]).GetPolyface().GetPoints().AreaXY(), 3);
            Assert.Single(whole);
            Assert.Equal(2000000, ((PolyfaceSolid)whole[0]).GetPolyface().GetPoints().AreaXY(), 3);
        }

        [Fact]
        public void CeilingOutlineRecentresItsBasePointAndKeepsTheVertices()
        {
            ACeiling ceiling = (ACeiling)TestDatabase.Create().CreateEntity(typeof(ACeiling));
            ceiling.Normal = Point.ZVector;
            ceiling.Vector = Point.XVector;
            ceiling.NormalOfUpper = Point.ZVector;
            ceiling.BasePoint = new Point(0, 0, 2500);

            ceiling.SetPoints(Outline(2500));

            // As with the floor, setting the outline moves the base point to its centre while the
            // first vertex stays at the origin.
            Assert.True(ceiling.BasePoint.IsNear(new Point(1000, 500, 2500)));
            Assert.True(ceiling.GetPolyfaceSolid().GetPoints()[0].IsNear(new Point(0, 0, 2500)));
        }

        [Fact]
        public void SlabThicknessResizedAboutTheMiddleGrowsBothWays()
        {
            // Architecture.Floor is sized by Width and Height rather than by an outline.
            Architecture.Floor floor = (Architecture.Floor)TestDatabase.Create().CreateEntity(typeof(Architecture.Floor));
            floor.Normal = Point.ZVector;
            floor.Vector = Point.XVector;
            floor.Width = 2000;
            floor.Height = 1000;
            floor.ThicknessOfSlab = 200;
            floor.BasePoint = new Point(0, 0, 3000);

            ModifyOnAxisArg arg = new ModifyOnAxisArg();
            arg.Name = "CenterPointOfUpper";
            arg.Value = 50;
            // With the base point taken as the centre, the change of 50 applies to both faces. The
            // slab grows by 2 × 50, from 200 to 300, and the base point rises by 50, from 3000 to
            // 3050.
            arg.basePointIsCenter = true;
            floor.ModifyOnAxis(arg);

            Assert.Equal(300, floor.ThicknessOfSlab, 3);
            Assert.True(floor.BasePoint.IsNear(new Point(0, 0, 3050)));
        }
    }
}
