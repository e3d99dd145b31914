using System.IO;
using Xunit;

namespace ValleLia.Entities.General.Tests
{
    // Inside this namespace a bare Point means 010's entity, so the Math point is aliased here.
    using MathPoint = ValleLia.Math.Point;

    /// <summary>
    /// General entity repairs, on entities of a document-less database.
    /// </summary>
    public class GeneralEntityTests
    {
        /// <summary>
        /// A new hatch pitch picks the nearest style of the same style type, so a style that is
        /// the only one of its type stays chosen.
        /// </summary>
        [Fact]
        public void NewHatchPitchKeepsTheStyleOfItsType()
        {
            string file = Path.Combine(Path.GetTempPath(), "h010-hatch-" + Path.GetRandomFileName() + ".xml");
            File.WriteAllText(file, "<HatchStyles>"
                + "<HatchStyle ID=\"801\" Name=\"a\" PenWidth=\"1\" StyleType=\"81\"><Pattern Angle=\"45\" Pitch=\"2\" /></HatchStyle>"
                + "<HatchStyle ID=\"805\" Name=\"b\" PenWidth=\"1\" StyleType=\"82\"><Pattern Angle=\"0\" Pitch=\"2\" /></HatchStyle>"
                + "</HatchStyles>");
            try
            {
                Assert.True(Application.HatchStyles.Load(file));
            }
            finally
            {
                File.Delete(file);
            }
            PaintArea paintArea = TestDatabase.Create<PaintArea>();
            Cube cube = TestDatabase.Create<Cube>();
            Polyline polyline = TestDatabase.Create<Polyline>();
            paintArea.HatchStyle = 805;
            cube.HatchStyle = 805;
            polyline.HatchStyle = 805;

            paintArea.HatchPitch = 3;
            cube.HatchPitch = 3;
            polyline.HatchPitch = 3;

            Assert.Equal(805, paintArea.HatchStyle);
            Assert.Equal(805, cube.HatchStyle);
            Assert.Equal(805, polyline.HatchStyle);
        }

        /// <summary>
        /// A point's default pen values, read out as "-1", are written back as -1, also under a
        /// bracketed name.
        /// </summary>
        [Fact]
        public void PointTakesBackItsNegativePenValues()
        {
            Point point = TestDatabase.Create<Point>();

            Assert.True(point.SetParameter("PenColor", "-1"));
            Assert.True(point.SetParameter("PenWidth(0)", "-1"));

            Assert.Equal(-1, point.PenColor);
            Assert.Equal(-1, point.PenWidth);
        }

        /// <summary>
        /// A test primitive without a shape gives an empty bounding box and primitive list
        /// instead of throwing.
        /// </summary>
        [Fact]
        public void TestPrimitiveWithoutShapeHasNoBoundsOrPrimitives()
        {
            TestPrimitive entity = TestDatabase.Create<TestPrimitive>();
            entity.Item = null;

            Assert.Equal(0, entity.GetBoundingBox().Width);
            Assert.Empty(entity.CreatePrimitiveList());
        }
    }
}
