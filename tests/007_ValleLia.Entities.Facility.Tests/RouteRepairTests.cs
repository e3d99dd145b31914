using ValleLia.Databases;
using ValleLia.Entities.FacilityItems;
using Xunit;
using Point = ValleLia.Math.Point;

namespace ValleLia.Entities.Facility.Tests
{
    /// <summary>
    /// Container repairs of stored routes, on a document-less database.
    /// </summary>
    public class RouteRepairTests
    {
        /// <summary>
        /// The 07.01.00.00 route repair: a route whose two end nodes both hold it as a branch, one
        /// end without an entity and the other a joint that has no item for that port yet, is left
        /// as it is and reported as not fixed.
        /// </summary>
        [Fact]
        public void RouteRepairLeavesARouteWhoseJointHasNoItemForThePort()
        {
            Container container = RouteWithTwoChildEnds(new ChainedItems(), out ContainerNode route, out ContainerNode start, out ContainerNode end);

            Assert.False(container.FixingErrRouteNode07010000());
            Assert.Null(route.Parent);
            Assert.True(start.IsParent(route) && end.IsParent(route));
        }

        /// <summary>
        /// The same repair where the end joint's port faces back along the route: the start end
        /// becomes the route's parent, and the repair reports the route as fixed.
        /// </summary>
        [Fact]
        public void RouteRepairTakesTheStartAsParentAndReportsTheFix()
        {
            ChainedItems items = new ChainedItems();
            ChainedItem item = new ChainedItem();
            item.No = 1;
            item.Point = new Point(1000, 0, 0);
            item.Vector = -Point.XVector;
            items.Add(item);
            Container container = RouteWithTwoChildEnds(items, out ContainerNode route, out ContainerNode start, out ContainerNode end);

            Assert.True(container.FixingErrRouteNode07010000());
            Assert.Same(start, route.Parent);
            Assert.True(end.IsParent(route));
        }

        // A route from (0,0,0) to (1000,0,0) with no parent; both end nodes hold it as a branch.
        // The start has no entity; the end is a duct joint with the given items, joined by port 1.
        private static Container RouteWithTwoChildEnds(ChainedItems items, out ContainerNode route, out ContainerNode start, out ContainerNode end)
        {
            Database database = new Database((Document)null);
            database.BeginBackup("Test");
            Container container = (Container)database.CreateEntity(typeof(Container));
            DuctJoint joint = (DuctJoint)database.CreateEntity(typeof(DuctJoint));
            joint.ChainedItems = items;

            route = new ContainerNode(0, 0, new MvRoute());
            route.Movement.Set(new Point(0, 0, 0), new Point(1000, 0, 0), Point.ZVector);
            start = new ContainerNode(0, 0, new MvNode());
            start.Movement.Set(new Point(0, 0, 0));
            start.PortNo.Parent = 1;
            end = new ContainerNode(0, 0, new MvNode());
            end.Movement.Set(new Point(1000, 0, 0));
            end.ID = joint.ID;
            end.PortNo.Parent = 1;
            route.AddBranch(start);
            route.AddBranch(end);
            container.Nodes = route;
            return container;
        }
    }
}
