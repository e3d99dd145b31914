/*
 * Checks facility entities made in a fresh in-memory database: a dodge beam's Z1 height and Length
 * parameter, a duct's input slope, a duct's edge symbol when its route neighbour is absent, and
 * where a diffuser puts its connect point on a narrow face. Each test builds its own Database with
 * no document and calls BeginBackup before CreateEntity, so no state passes between tests.
 */
using System.Collections.Generic;
using System.Reflection;
using ValleLia.Databases;
using ValleLia.Entities.FacilityItems;
using Xunit;
using Point = ValleLia.Math.Point;

namespace ValleLia.Entities.Facility.Tests
{
    public class DodgeBeamAndDuctTests
    {
        /// <summary>
        /// Builds a beam 2000 long whose two ends both have Normal -Z and a 400 by 300 size. The
        /// Data list is positional; the Length test reads index 0 back as the length, so the
        /// leading 2000.0 is the length.
        /// </summary>
        private static DodgeBeam DodgeBeamWithDownwardEnd1()
        {
            Database db = new Database((ValleLia.Databases.Document)null);
            db.BeginBackup("Test");
            DodgeBeam beam = (DodgeBeam)db.CreateEntity(typeof(DodgeBeam));
            beam.Data = new List<object> { 2000.0, 500.0, 0.0, 0.0, false, 0.0, 200.0, false, 100.0, 0.0, 0.0 };
            // End 1 sits at the origin pointing along -X and end 2 at x 2000 pointing along +X, so
            // the two ends face away from each other along the beam.
            ChainedItem item1 = new ChainedItem { No = 1, Point = new Point(0, 0, 0), Vector = -Point.XVector, Normal = -Point.ZVector };
            item1.Size.Value1 = 400.0;
            item1.Size.Value2 = 300.0;
            ChainedItem item2 = new ChainedItem { No = 2, Point = new Point(2000, 0, 0), Vector = Point.XVector, Normal = -Point.ZVector };
            item2.Size.Value1 = 400.0;
            item2.Size.Value2 = 300.0;
            beam.ChainedItems.Add(item1);
            beam.ChainedItems.Add(item2);
            return beam;
        }

        /// <summary>
        /// With end 1 facing down (end height 300, H3 200), a Z1 of 100 that is set reads back as
        /// 100.
        /// </summary>
        [Fact]
        public void DodgeBeamZ1ReadsBackAsSetWhenEnd1FacesDown()
        {
            DodgeBeam beam = DodgeBeamWithDownwardEnd1();

            // A height that reads back unchanged shows that setting and getting Z1 agree for an
            // end that faces down.
            beam.HightZ1 = 100.0;

            Assert.Equal(100.0, beam.HightZ1, 3);
        }

        /// <summary>
        /// Setting the Length parameter changes the stored length.
        /// </summary>
        [Fact]
        public void DodgeBeamTakesTheLengthParameter()
        {
            DodgeBeam beam = DodgeBeamWithDownwardEnd1();

            // SetParameter takes the value as text and returns true when it accepts the name, so a
            // rejected name fails here and not at the length check.
            Assert.True(beam.SetParameter("Length", "1500"));
            Assert.Equal(1500.0, (double)beam.get_Data(0), 3);
        }

        /// <summary>
        /// A duct slope of 1/100 is kept as the input slope.
        /// </summary>
        [Fact]
        public void DuctKeepsAnInputSlopeOfOneInAHundred()
        {
            Database db = new Database((ValleLia.Databases.Document)null);
            db.BeginBackup("Test");
            Duct duct = (Duct)db.CreateEntity(typeof(Duct));

            // The slope goes in as the text 1/100 and must come back as that same text, not as a
            // number such as 0.01.
            duct.SetInputSlope("1/100");

            Assert.Equal("1/100", duct.GetInputSlope());
        }

        /// <summary>
        /// A duct whose route neighbour no longer exists gets the hidden single-line edge symbol
        /// instead of failing.
        /// </summary>
        [Fact]
        public void DuctEdgeSymbolWithAMissingRouteNeighbourIsHidden()
        {
            Database db = new Database((ValleLia.Databases.Document)null);
            db.BeginBackup("Test");
            Duct duct = (Duct)db.CreateEntity(typeof(Duct));
            duct.ChainedItems.Add(new ChainedItem { No = 1, Point = new Point(0, 0, 0), Vector = -Point.XVector, Normal = Point.ZVector });
            duct.ChainedItems.Add(new ChainedItem { No = 2, Point = new Point(1000, 0, 0), Vector = Point.XVector, Normal = Point.ZVector });
            ContainerNode routeNode = new ContainerNode(0, 0, new MvRoute());
            // No entity made in this fresh database has this ID, so looking up the route neighbour
            // finds nothing.
            routeNode.ID = duct.ID + 1000;
            bool hide = false;

            // Both the result and the hide flag passed by ref must come back true: the single edge
            // symbol is still chosen, but hidden.
            Assert.True(duct.IsSingleEdgeSymbol(null, routeNode, null, ref hide));
            Assert.True(hide);
        }

        /// <summary>
        /// On an outlet face only 16 wide, the connect point is put on the face's centre line.
        /// </summary>
        [Fact]
        public void DiffuserConnectPointOnANarrowFaceIsCentred()
        {
            Database db = new Database((ValleLia.Databases.Document)null);
            db.BeginBackup("Test");
            Diffuser diffuser = (Diffuser)db.CreateEntity(typeof(Diffuser));
            ValleLia.Math.Rectangle face = new ValleLia.Math.Rectangle();
            face.Center = new Point(0, 0, 0);
            face.Normal = Point.ZVector;
            face.Vector = Point.XVector;
            face.Width = 16.0;
            face.Height = 100.0;
            // The connect point starts 3 off the face centre along X, the face's Vector, so
            // centring it must move it to X 0.
            ChainedItem item = new ChainedItem { No = 1, Point = new Point(3, 0, 0), Vector = Point.ZVector, Normal = Point.XVector };
            // ReviceChainedItemCube is non-public and is reached by reflection; if it is renamed,
            // GetMethod returns null and the Invoke call fails.
            MethodInfo revise = typeof(Diffuser).GetMethod("ReviceChainedItemCube", BindingFlags.NonPublic | BindingFlags.Instance);

            revise.Invoke(diffuser, new object[] { item, face });

            Assert.Equal(0.0, item.Point.X, 3);
        }
    }
}
