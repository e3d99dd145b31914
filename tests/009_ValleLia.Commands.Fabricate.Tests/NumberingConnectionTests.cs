using ValleLia.Databases;
using ValleLia.Entities.Facility;
using Xunit;

namespace ValleLia.Commands.Fabricate.Tests
{
    /// <summary>
    /// Numbering item repairs, on parts of a database built without a document.
    /// </summary>
    public class NumberingConnectionTests
    {
        private static FacilityEntity NewPart(Database database, System.Type type, string entityType)
        {
            FacilityEntity part = (FacilityEntity)database.CreateEntity(type);
            part.EntityTypeName = entityType;
            return part;
        }

        /// <summary>
        /// A pipe route and a rectangular duct route take a wedge connection: the route counts its
        /// own branch and the wedge, and hands the wedge back as branch 1.
        /// </summary>
        [Fact]
        public void RoutesKeepTheirWedgeConnections()
        {
            Database database = new Database((Document)null);
            database.BeginBackup("Test");
            NumberingItem[] routes =
            {
                NumberingPipeRouteItem.Create(database, NewPart(database, typeof(Pipe), "Facility.Pipe.Pipe").EntityKey),
                NumberingRectDuctRouteItem.Create(database, NewPart(database, typeof(Duct), "Facility.Duct.Duct").EntityKey),
            };
            foreach (NumberingItem route in routes)
            {
                var wedge = new NumberingVirtualConnectInfo(database, route.ItemKey);
                Assert.Equal(1, route.BranchConnectCount);
                Assert.True(route.TrySetBranchConnectInfo(true, 0, wedge));
                Assert.Equal(2, route.BranchConnectCount);
                NumberingConnectInfo read = null;
                Assert.True(route.TryGetBranchConnectInfo(1, ref read));
                Assert.Same(wedge, read);
            }
        }

        /// <summary>
        /// A duct chamber takes a branch connection at any index: the set reports success, the
        /// chamber counts branches up to that index and hands the connection back there.
        /// </summary>
        [Fact]
        public void ChamberKeepsItsBranchConnections()
        {
            Database database = new Database((Document)null);
            database.BeginBackup("Test");
            NumberingItem chamber = NumberingRectDuctChamberItem.Create(database, NewPart(database, typeof(Duct), "Facility.Duct.Duct").EntityKey);
            var branch = new NumberingVirtualConnectInfo(database, chamber.ItemKey);

            Assert.Equal(0, chamber.BranchConnectCount);
            Assert.True(chamber.TrySetBranchConnectInfo(2, branch));
            Assert.Equal(3, chamber.BranchConnectCount);
            NumberingConnectInfo read = null;
            Assert.True(chamber.TryGetBranchConnectInfo(2, ref read));
            Assert.Same(branch, read);
        }
    }
}
