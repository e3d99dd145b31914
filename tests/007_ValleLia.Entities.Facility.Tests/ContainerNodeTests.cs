using System.Collections.Generic;
using ValleLia.Entities.FacilityItems;
using Xunit;
using Point = ValleLia.Math.Point;

namespace ValleLia.Entities.Facility.Tests
{
    /// <summary>
    /// Container node repairs, on nodes built without a database.
    /// </summary>
    public class ContainerNodeTests
    {
        /// <summary>
        /// A Y branch whose ports 2 and 3 run nearly opposite takes port 1 last: the movement is
        /// set as (item1, item2, item0), so the parent slot is port 3 and the branches ports 1, 2.
        /// </summary>
        [Fact]
        public void YBranchPortNumbersFollowTheMovementOrder()
        {
            ContainerNode node = new ContainerNode(0, 0, new MvNode());
            ChainedItem item0 = new ChainedItem { Point = new Point(0, 100, 0), Vector = Point.YVector, Normal = Point.ZVector };
            ChainedItem item1 = new ChainedItem { Point = new Point(100, -20, 0), Vector = new Point(1, -0.2, 0).UnitVector(), Normal = Point.ZVector };
            ChainedItem item2 = new ChainedItem { Point = new Point(-100, -20, 0), Vector = new Point(-1, -0.2, 0).UnitVector(), Normal = Point.ZVector };

            node.SetMovementAndPortNo(item0, item1, item2, false, false, null, null);

            Assert.Equal(3, node.PortNo.Parent);
            Assert.Equal(1, node.PortNo[0]);
            Assert.Equal(2, node.PortNo[1]);
            Assert.Equal(3, item0.No);
            Assert.Equal(1, item1.No);
            Assert.Equal(2, item2.No);
        }

        /// <summary>
        /// Copying a node with its work data keeps the work size stack in the same order: the top
        /// size of the copy is the top size of the source.
        /// </summary>
        [Fact]
        public void NodeCopyKeepsTheWorkSizeOrder()
        {
            ContainerNode source = new ContainerNode(0, 0, new MvNode());
            source.FlagOr = ContainerNode.WorkFlag.CopyWorkData;
            Size bottom = new Size();
            bottom.Category = Size.sizeRectDuctCategory;
            bottom.SetPlanSize("300|200");
            Size top = new Size();
            top.Category = Size.sizeRectDuctCategory;
            top.SetPlanSize("500|400");
            source.WorkSize.Push(bottom);
            source.WorkSize.Push(top);

            ContainerNode copy = new ContainerNode(source);

            Assert.Equal(2, copy.WorkSize.Count);
            Assert.Equal(500, copy.WorkSize.Peek().W);
        }

        /// <summary>
        /// A node whose only neighbour leads to no route has no overlapping route: null is
        /// returned.
        /// </summary>
        [Fact]
        public void OverlapSearchSkipsAPortWithoutARoute()
        {
            ContainerNode node = new ContainerNode(0, 0, new MvNode());
            node.Movement.Set(new Point(0, 0, 0));
            ContainerNode end = new ContainerNode(0, 0, new MvNode());
            end.Movement.Set(new Point(100, 0, 0));
            node.AddBranch(end);

            Assert.Null(node.GetOverLapRouteNode(Point.XVector));
        }

        /// <summary>
        /// The path from a node up to its own parent holds the node and then the parent, the
        /// parent only once.
        /// </summary>
        [Fact]
        public void PathToAnAncestorHoldsTheAncestorOnce()
        {
            ContainerNode root = new ContainerNode(0, 0, new MvNode());
            root.ID = 1;
            ContainerNode middle = new ContainerNode(0, 0, new MvNode());
            middle.ID = 2;
            ContainerNode leaf = new ContainerNode(0, 0, new MvNode());
            leaf.ID = 3;
            root.AddBranch(middle);
            middle.AddBranch(leaf);

            List<ContainerNode> nodes = leaf.GetBetweenNodes_OfParentSide(2);

            Assert.Equal(new[] { leaf, middle }, nodes);
        }
    }
}
