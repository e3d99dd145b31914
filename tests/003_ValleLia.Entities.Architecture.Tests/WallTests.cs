/*
 * Tests an AWall lying on the X axis with Z as its normal. The tests cover resizing its height
 * about the middle, writing a round opening to a CEQ record, changing the hatch pitch after
 * loading a hatch style list, and building polyface solids with and without openings; one more
 * test sets the vector of an older Wall by name. Each test gets a fresh wall from Wall(), whose
 * database has a backup open. Square() draws an opening in the wall's XZ plane, and FacePoints()
 * reduces a list of solids to one vertex count so two builds can be compared.
 */
using System.Collections.Generic;
using System.IO;
using ValleLia.Entities.Architecture;
using ValleLia.Math;
using ValleLia.Primitives;
using Xunit;
using Point = ValleLia.Math.Point;

namespace ValleLia.Entities.Architecture.Tests
{
    /// <summary>
    /// A straight wall 4000 long, 150 thick and 2800 high on the X axis, and the openings and
    /// hatching it carries.
    /// </summary>
    public class WallTests
    {
        private static AWall Wall()
        {
            AWall wall = (AWall)TestDatabase.Create().CreateEntity(typeof(AWall));
            wall.Vector = Point.XVector;
            wall.Normal = Point.ZVector;
            wall.BreadthOfWall = 4000;
            wall.ThicknessOfWall = 150;
            wall.Depth = 2800;
            return wall;
        }

        /// <summary>
        /// Corners run round the square in the XZ plane at y 0; Square(-500, 1000, 400) spans x
        /// -500..-100 and z 1000..1400, the same outline as the 2D hole in the solids test.
        /// </summary>
        private static PointArray Square(double x, double z, double size)
        {
            PointArray points = new PointArray();
            points.Add(new Point(x, 0, z));
            points.Add(new Point(x + size, 0, z));
            points.Add(new Point(x + size, 0, z + size));
            points.Add(new Point(x, 0, z + size));
            return points;
        }

        [Fact]
        public void HeightResizedAboutTheMiddleLeavesTheOpeningsWhereTheyStand()
        {
            AWall wall = Wall();
            wall.AddOpening(Square(-500, 1000, 400));
            // The lowest corner is taken before the resize, so the test can check that the opening
            // has not moved in the drawing.
            Point corner = wall.GetOpeningPoints(0).Minimum();

            // With the base at the centre, a Value of 200 on the upper handle takes Depth from
            // 2800 to 3200, as the next assertions check.
            ModifyOnAxisArg arg = new ModifyOnAxisArg();
            arg.Name = "CenterPointOfUpper";
            arg.Value = 200;
            arg.basePointIsCenter = true;
            wall.ModifyOnAxis(arg);

            Assert.Equal(3200, wall.Depth, 3);
            Assert.True(wall.GetOpeningPoints(0).Minimum().IsNear(corner));
        }

        [Fact]
        public void RoundOpeningIsWrittenToCeqWithItsKindAsANumber()
        {
            Point2DArray circle = new Point2DArray();
            for (int i = 0; i < 16; i++)
            {
                double angle = System.Math.PI * 2 * i / 16;
                circle.Add(new Point2D(100 * System.Math.Cos(angle), 100 * System.Math.Sin(angle)));
            }

            // A 16-point circle of radius 100 given as a Window; the record's fourth field must
            // hold the kind as the number "2" and its sixth field the flag FG=1.
            string[] record = ArchitectureEntity.GetOpeningCEQFormat(7.0, circle, ArchitectureEntity.CEQOpeningType.Window,
                Point.Empty, Point.XVector, Point.ZVector, Point.YVector, 150);

            Assert.Equal("2", record[3]);
            Assert.Equal("FG=1", record[5]);
        }

        [Fact]
        public void NewHatchPitchKeepsTheStyleType()
        {
            // A random name under the temp folder gives each run its own file; the file is deleted
            // right after Load returns, so the styles must already be read by then.
            string file = Path.Combine(Path.GetTempPath(), "h003-hatch-" + Path.GetRandomFileName() + ".xml");
            File.WriteAllText(file, "<HatchStyles>"
                + "<HatchStyle ID=\"901\" Name=\"a\" PenWidth=\"1\" StyleType=\"91\"><Pattern Angle=\"45\" Pitch=\"2\" /></HatchStyle>"
                + "<HatchStyle ID=\"905\" Name=\"b\" PenWidth=\"1\" StyleType=\"92\"><Pattern Angle=\"0\" Pitch=\"2\" /></HatchStyle>"
                + "</HatchStyles>");
            try
            {
                Assert.True(Application.HatchStyles.Load(file));
            }
            finally
            {
                File.Delete(file);
            }
            AWall wall = Wall();
            wall.HatchStyle = 905;

            // Changing the pitch must not move the wall to another style: it keeps ID 905 and the
            // StyleType 92 that the loaded list gives that ID.
            wall.HatchPitch = 2;

            Assert.Equal(905, wall.HatchStyle);
            Assert.Equal(92, wall.HatchStyleType);
        }

        [Fact]
        public void SolidsFollowTheOpeningFlagAndListTheyAreGiven()
        {
            AWall wall = Wall();
            wall.AddOpening(Square(-500, 1000, 400));
            AWall plain = Wall();
            Point2DArray hole = new Point2DArray();
            hole.Add(new Point2D(-500, 1000));
            hole.Add(new Point2D(-100, 1000));
            hole.Add(new Point2D(-100, 1400));
            hole.Add(new Point2D(-500, 1400));

            // With the opening flag (third argument) off, the wall with an opening must match the
            // plain wall; and the plain wall, given the same square as an extra hole, must match
            // the wall that carries it.
            Assert.Equal(FacePoints(plain.GetPolyfaceSolids(null, false, true, new List<Point2DArray>(), null)),
                FacePoints(wall.GetPolyfaceSolids(null, false, false, new List<Point2DArray>(), null)));
            Assert.Equal(FacePoints(wall.GetPolyfaceSolids(null, false, true, new List<Point2DArray>(), null)),
                FacePoints(plain.GetPolyfaceSolids(null, false, true, new List<Point2DArray> { hole }, null)));
        }

        /// <summary>
        /// Comparing only total vertex counts is coarse: two lists with equal totals pass even if
        /// their faces differ.
        /// </summary>
        private static int FacePoints(List<PolyfaceSolid> solids)
        {
            int count = 0;
            foreach (PolyfaceSolid solid in solids)
            {
                count += solid.GetPolyface().GetPoints().Count;
            }
            return count;
        }

        [Fact]
        public void OldWallTakesItsVectorByName()
        {
            Wall wall = (Wall)TestDatabase.Create().CreateEntity(typeof(Wall));

            // SetParameter must parse the vector from Point's ToString text and report success.
            Assert.True(wall.SetParameter("Vector", Point.YVector.ToString()));
            Assert.True(wall.Vector.IsNear(Point.YVector));
        }
    }
}
