/*
 * Each test creates one entity in a test database and, where a measure is involved, builds its
 * MeasureArg through Measure. It then checks the size the measure edit leaves, or, for
 * FireCompartmentParts, which export types give data.
 */
using ValleLia.Entities;
using ValleLia.Entities.Architecture;
using ValleLia.Math;
using Xunit;
using Point = ValleLia.Math.Point;

namespace ValleLia.Entities.Architecture.Tests
{
    /// <summary>
    /// Measure edits: a measure between two named points of an entity, scaled by AfterRate, sets
    /// the size the measure runs along (MeasureArg.GetAxisType tells which).
    /// </summary>
    public class MeasureTests
    {
        private static MeasureArg Measure(Point vector, Point normal, string from, string to, double rate)
        {
            MeasureArg arg = new MeasureArg();
            arg.Vector = vector;
            arg.Normal = normal;
            arg.BasePointName = from;
            arg.MovePointName = to;
            arg.AfterRate = rate;
            return arg;
        }

        [Fact]
        public void CylinderSleeveMeasuredAlongItsAxisTakesTheNewLength()
        {
            SleeveCylinder sleeve = (SleeveCylinder)TestDatabase.Create().CreateEntity(typeof(SleeveCylinder));
            sleeve.Normal = Point.XVector;
            sleeve.Vector = Point.YVector;
            sleeve.DiameterOutSide = 100;
            sleeve.Length = 200;
            sleeve.BasePoint = new Point(0, 0, 1000);

            // The measure runs along X, which is the sleeve's Normal, so AfterRate 1.5 scales the
            // length to 200 × 1.5 = 300, while the lower centre stays at the base point (0, 0,
            // 1000).
            Assert.True(sleeve.MeasureMove(Measure(Point.XVector, Point.ZVector, "CenterPointOfLower", "CenterPointOfUpper", 1.5)));

            Assert.Equal(300, sleeve.Length, 3);
            Assert.True(sleeve.CenterPointOfLower.IsNear(new Point(0, 0, 1000)));
        }

        [Fact]
        public void WallMeasuredAlongItsNormalTakesTheNewDepth()
        {
            AWall wall = (AWall)TestDatabase.Create().CreateEntity(typeof(AWall));
            wall.Vector = Point.XVector;
            wall.Normal = Point.ZVector;
            wall.BreadthOfWall = 4000;
            wall.ThicknessOfWall = 150;
            wall.Depth = 2800;
            MeasureArg arg = Measure(Point.ZVector, Point.XVector, "CenterPointOfLower", "CenterPointOfUpper", 0.5);

            // The arg's vector Z equals the wall's Normal and its normal X equals the wall's
            // Vector, which GetAxisType reports as AXIS_Z. Rate 0.5 then gives a depth of 2800 ×
            // 0.5 = 1400.
            Assert.Equal(MeasureArg.AxisTypes.AXIS_Z, arg.GetAxisType(wall.Normal, wall.Vector));
            Assert.True(wall.MeasureMove(arg));

            Assert.Equal(1400, wall.Depth, 3);
        }

        [Fact]
        public void FireCompartmentPartsAnswerTheFirePenetrationExportOnly()
        {
            FireCompartmentParts parts = (FireCompartmentParts)TestDatabase.Create().CreateEntity(typeof(FireCompartmentParts));

            // Null is passed for both further arguments. FirePenetration gives an array of 10
            // entries, while SleeveCheck gives null rather than an empty array.
            Assert.Equal(10, parts.GetDordeNoData(IDordeNoExport.DordeNoExportType.FirePenetration, null, null).Length);
            Assert.Null(parts.GetDordeNoData(IDordeNoExport.DordeNoExportType.SleeveCheck, null, null));
        }
    }
}
