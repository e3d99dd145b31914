using System.Collections.Generic;
using System.Reflection;
using ValleLia.Databases;
using ValleLia.Math;
using Xunit;

namespace ValleLia.Tests
{
    public class PartsSearchPanelDatabaseTests
    {
        /// <summary>
        /// The sleeve check cuts a beam's range at the pillars that cross it: a pillar 1000 wide at
        /// 4000 leaves the pieces 0 to 3500 and 4500 to 10000, and with no pillar the whole range is
        /// the one piece.
        /// </summary>
        [Fact]
        public void TheBeamRangeIsCutIntoThePiecesBetweenThePillars()
        {
            Box beam = new Box { Center = new Point(5000, 0, 0), Normal = Point.ZVector, Vector = Point.XVector, Width = 10000, Height = 300, Depth = 800 };
            Box pillar = new Box { Center = new Point(4000, 0, 0), Normal = Point.ZVector, Vector = Point.XVector, Width = 1000, Height = 300, Depth = 800 };
            var database = new PartsSearchPanelDatabase(null, null);
            MethodInfo divide = typeof(PartsSearchPanelDatabase).GetMethod("DivideBaseBox", BindingFlags.NonPublic | BindingFlags.Instance);

            var pieces = (List<Box>)divide.Invoke(database, new object[] { beam, new List<KeyValuePair<Box, DbEntity>> { new KeyValuePair<Box, DbEntity>(pillar, null) } });
            Assert.Equal(2, pieces.Count);
            Assert.True(pieces[0].Center.IsNear(new Point(1750, 0, 0)) && pieces[0].Width == 3500);
            Assert.True(pieces[1].Center.IsNear(new Point(7250, 0, 0)) && pieces[1].Width == 5500);

            var whole = (List<Box>)divide.Invoke(database, new object[] { beam, new List<KeyValuePair<Box, DbEntity>>() });
            Assert.True(whole.Count == 1 && whole[0].IsSameBox(beam));
        }
    }
}
