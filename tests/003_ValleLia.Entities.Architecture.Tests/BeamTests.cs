/*
 * Builds one H-type beam in a test database and checks four things: points read back by snap name
 * through GetParameter, how a fire-resistant cover moves the side and underside corners, the
 * primitives the covered beam yields, and the depth left after CenterPointOfLower is dragged on a
 * sloped beam. Every test takes a fresh beam from Beam(), so settings changed in one test never
 * reach another.
 */
using ValleLia.Entities.Architecture;
using ValleLia.Math;
using ValleLia.Primitives;
using Xunit;
using Point = ValleLia.Math.Point;

namespace ValleLia.Entities.Architecture.Tests
{
    /// <summary>
    /// A beam 6000 long, 300 broad and 600 deep, its base point at the middle of its top face:
    /// the snap names its GetParameter reads back, on its edges and on its fire-resistant cover.
    /// </summary>
    public class BeamTests
    {
        private static ABeam Beam()
        {
            // Vector X and Normal Z lay the length along X and the depth below the base point.
            // With breadth 300, the side faces sit at y = ±150, and the underside sits at z = 3000
            // − 600 = 2400.
            ABeam beam = (ABeam)TestDatabase.Create().CreateEntity(typeof(ABeam));
            beam.Type = ABeam.BeamType.HType;
            beam.Vector = Point.XVector;
            beam.Normal = Point.ZVector;
            beam.Length = 6000;
            beam.BreadthOfBeam = 300;
            beam.BackOfBeam = 600;
            beam.BasePoint = new Point(0, 0, 3000);
            return beam;
        }

        private static Point Parameter(ABeam beam, string name)
        {
            string value = null;
            // The result tells whether GetParameter knows the name, and the point comes back as
            // text through value; an unknown name fails here before Point.Parse runs.
            Assert.True(beam.GetParameter(name, ref value));
            return Point.Parse(value);
        }

        [Fact]
        public void EdgeLineNameGivesThePointAtItsRatio()
        {
            ABeam beam = Beam();

            Assert.True(Parameter(beam, "OnLineTopOfUpper[0.25]").IsNear(new Point(1500, 150, 3000)));
            Assert.True(Parameter(beam, "OnLineTopOfUpper[0.25]").IsNear(beam.get_OnLineTopOfUpperPoint(0.25)));
        }

        [Fact]
        public void CoverCornerWrapsTheSideAndTheUnderside()
        {
            ABeam beam = Beam();
            // Without a cover, the corner is the plain beam corner: x = 3000 at the end, y = 150
            // at the side, z = 2400 at the underside.
            Assert.True(Parameter(beam, "CoverRightTopPointOfLower").IsNear(new Point(3000, 150, 2400)));

            beam.IsResistCover = true;
            beam.ResistCoverThickness = 25;

            // A cover of 25 pushes the side out to 150 + 25 = 175 and the underside down to 2400 −
            // 25 = 2375, while the upper corner keeps z = 3000.
            Assert.True(Parameter(beam, "CoverRightTopPointOfLower").IsNear(new Point(3000, 175, 2375)));
            Assert.True(Parameter(beam, "CoverRightTopPointOfUpper").IsNear(new Point(3000, 175, 3000)));
        }

        [Fact]
        public void CoverMeshWrapsTheSidesAndTheUndersideButNotTheTop()
        {
            ABeam beam = Beam();
            beam.WebThickness = 9;
            beam.FlangeThickness = 16;
            beam.IsResistCover = true;
            beam.ResistCoverThickness = 25;

            PrimitiveList primitives = beam.CreatePrimitiveList();

            // The steel section comes first and the cover mesh second. The mesh's bounding corners
            // show that it spans the full length from −3000 to 3000, reaches ±175 at the sides and
            // 2375 underneath, and stops at the top face at 3000.
            Assert.Equal(2, primitives.Count);
            Assert.IsType<SteelOfHType>(primitives[0]);
            PointArray cover = ((ValleLia.Primitives.Mesh)primitives[1]).Shape.GetVertexPoints();
            Assert.True(cover.Maximum().IsNear(new Point(3000, 175, 3000)));
            Assert.True(cover.Minimum().IsNear(new Point(-3000, -175, 2375)));
        }

        [Fact]
        public void SlopedBeamDraggedFlatKeepsRoomForBothFlanges()
        {
            ABeam beam = Beam();
            beam.WebThickness = 9;
            beam.FlangeThickness = 16;
            beam.OffsetOfBack = -8000;

            ModifyOnAxisArg arg = new ModifyOnAxisArg();
            arg.Name = "CenterPointOfLower";
            arg.Value = -590;
            // Worked value for the check below: 2 × 16 / 0.6 = 53.333, plus 0.01 gives 53.343,
            // compared to three decimal places.
            beam.ModifyOnAxis(arg);

            // Two flanges of 16 measured across a slope whose sine is 0.6, plus the 0.01 margin.
            Assert.Equal(53.343, beam.BackOfBeam, 3);
        }
    }
}
