/*
 * Classifies a container node from the shape of its links and walks the chain of nodes beside it.
 * A node's neighbors are its parent, if any, plus its first BranchNodeCount branches; the
 * predicates test that count together with movement flags, id, port numbers and shape type. Most
 * lookups start at one neighbor and keep stepping through GetNodeToBranchingNodeOfOtherNodeSide,
 * passing the node just left so the walk moves away from it. Those walks stop at the first node
 * whose movement can trim and return it, or the path to it, and most of them give null on a
 * repeated node. GetMainNode fills the caller's list with every node it visits.
 */
using ValleLia.Entities.FacilityItems;
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Security;
using System.Security.Permissions;

namespace ValleLia.Entities.Facility
{
    public partial class ContainerNode
    {
        /// <summary>
        /// True only for a node whose own movement is not a route and that has exactly two
        /// neighbors, where the walks from neighbor indexes 0 and 1 both reach a trimmable end
        /// node. The end reached through index 0 then decides, through IsStraightRouteNode, against
        /// the end reached through index 1. A missing end on either side gives false.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        public bool IsStraightNode()
        {
            if (movement.IsRoute())
            {
                GC.KeepAlive(this);
                return false;
            }
            // The parent counts as one neighbor when present, so a parent plus one branch, or no
            // parent and two branches, both pass the next check.
            int parentCount = (parent == null) ? 0 : 1;
            if (BranchNodeCount + parentCount != 2)
            {
                return false;
            }
            ContainerNode branchNodeOfIndexNo;
            ContainerNode branchNodeOfIndexNo2;
            // The second lookup runs only after the first has found an end node, because &&
            // short-circuits.
            if ((branchNodeOfIndexNo = GetRouteNode(0)) != null && (branchNodeOfIndexNo2 = GetRouteNode(1)) != null)
            {
                bool result = branchNodeOfIndexNo.IsStraightRouteNode(branchNodeOfIndexNo2);
                GC.KeepAlive(this);
                return result;
            }
            GC.KeepAlive(this);
            return false;
        }
        /// <summary>
        /// Same neighbor and end-node tests as IsStraightNode, but the two ends are judged with
        /// IsParallelRouteNode, again asking the index 0 end about the index 1 end.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        public bool IsParallelNode()
        {
            if (movement.IsRoute())
            {
                GC.KeepAlive(this);
                return false;
            }
            int parentCount = (parent == null) ? 0 : 1;
            if (BranchNodeCount + parentCount != 2)
            {
                return false;
            }
            ContainerNode branchNodeOfIndexNo;
            ContainerNode branchNodeOfIndexNo2;
            if ((branchNodeOfIndexNo = GetRouteNode(0)) != null && (branchNodeOfIndexNo2 = GetRouteNode(1)) != null)
            {
                bool result = branchNodeOfIndexNo.IsParallelRouteNode(branchNodeOfIndexNo2);
                GC.KeepAlive(this);
                return result;
            }
            GC.KeepAlive(this);
            return false;
        }
        /// <summary>
        /// True unless some neighbor's walk ends at a node that cannot tilt. Neighbors whose walk
        /// gives null, from a repeat or from no trimmable end, are skipped, and a node with no
        /// neighbors returns true because the loop never runs.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        public bool CanTilt_AroundRouteNode()
        {
            int nodeIndex = 0;
            while (true)
            {
                // The bound is rebuilt on each pass from the parent field and BranchNodeCount, so
                // the index covers every combined neighbor slot that get_Node and GetRouteNode
                // accept.
                int parentCount = (parent == null) ? 0 : 1;
                if (nodeIndex >= BranchNodeCount + parentCount)
                {
                    break;
                }
                ContainerNode branchNodeOfIndexNo;
                if ((branchNodeOfIndexNo = GetRouteNode(nodeIndex)) != null && !branchNodeOfIndexNo.CanTilt())
                {
                    return false;
                }
                nodeIndex++;
            }
            GC.KeepAlive(this);
            return true;
        }
        /// <summary>
        /// A node that is itself a route answers from its own flags: it must be able to tilt and
        /// must not be flat. Any other node returns true at the first neighbor whose walk ends at a
        /// node that can tilt and is not flat; no neighbors or no reachable ends gives false.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        public bool IsTilt_AroundRouteNode()
        {
            if (IsRoute())
            {
                if (CanTilt() && !IsFlatVector())
                {
                    return true;
                }
                GC.KeepAlive(this);
                return false;
            }
            int nodeIndex = 0;
            while (true)
            {
                int parentCount = (parent == null) ? 0 : 1;
                if (nodeIndex >= BranchNodeCount + parentCount)
                {
                    break;
                }
                ContainerNode branchNodeOfIndexNo;
                if ((branchNodeOfIndexNo = GetRouteNode(nodeIndex)) != null && branchNodeOfIndexNo.CanTilt() && !branchNodeOfIndexNo.IsFlatVector())
                {
                    return true;
                }
                nodeIndex++;
            }
            GC.KeepAlive(this);
            return false;
        }
        /// <summary>
        /// Requires proxy movement, an id of zero and exactly two neighbors, then checks that both
        /// immediate neighbors, taken directly with get_Node rather than by walking, have route
        /// movement. Example: a proxy with id 0 whose parent and single branch are both routes is
        /// separate; if that branch is not a route the result is false.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        public bool IsSeparate()
        {
            if (!movement.IsProxy())
            {
                GC.KeepAlive(this);
                return false;
            }
            if (id != 0)
            {
                return false;
            }
            int parentCount = (parent == null) ? 0 : 1;
            if (BranchNodeCount + parentCount != 2)
            {
                return false;
            }
            int nodeIndex = 0;
            while (true)
            {
                int loopParentCount = (parent == null) ? 0 : 1;
                if (nodeIndex >= BranchNodeCount + loopParentCount)
                {
                    break;
                }
                if (!get_Node(nodeIndex).movement.IsRoute())
                {
                    return false;
                }
                nodeIndex++;
            }
            GC.KeepAlive(this);
            return true;
        }
        /// <summary>
        /// Scans the immediate neighbors for one whose movement is a route and which, through
        /// IsWedgeParentRouteNode, holds this node in one of its branch slots from index 1 upward.
        /// The first such neighbor gives true; none gives false.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        public bool IsWedgeNode()
        {
            int nodeIndex = 0;
            while (true)
            {
                int parentCount = (parent == null) ? 0 : 1;
                if (nodeIndex >= BranchNodeCount + parentCount)
                {
                    break;
                }
                if (get_Node(nodeIndex).movement.IsRoute() && get_Node(nodeIndex).IsWedgeParentRouteNode(this))
                {
                    return true;
                }
                nodeIndex++;
            }
            return false;
        }
        /// <summary>
        /// True when any port number, the parent one or any branch one, is negative. The loop stops
        /// at the first negative value, and with no branch ports only the parent port is tested.
        /// Example: parent port 2 and branch ports 3 and -1 give true after the second branch.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        public bool IsBoxNode()
        {
            bool isBox = false;
            // isBox starts false, so this line tests the parent port alone.
            isBox = (isBox || portNo.Parent < 0);
            int branchIndex = 0;
            if (0 < portNo.Branches.Count)
            {
                do
                {
                    isBox = (isBox || portNo[branchIndex] < 0);
                    branchIndex++;
                }
                while (!isBox && branchIndex < portNo.Branches.Count);
            }
            GC.KeepAlive(this);
            return isBox;
        }
        /// <summary>
        /// Exactly one neighbor in total: a node with only a parent, or with no parent and a single
        /// branch.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        public bool IsEdgeNode()
        {
            int parentCount = (parent == null) ? 0 : 1;
            return BranchNodeCount + parentCount == 1;
        }
        /// <summary>
        /// Compares references with what GetMainNode returns, so a distinct node that merely
        /// compares equal never counts as the main node.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        public bool IsMainNode()
        {
            int result;
            if (!object.ReferenceEquals(GetMainNode(), this))
            {
                result = 0;
            }
            else
            {
                result = 1;
            }
            return (byte)result != 0;
        }
        /// <summary>
        /// Only a node with notch movement qualifies. Its main node must exist, have proxy movement
        /// and have a single neighbor; then the result is true when this node is that main node or
        /// when the main node has id zero, and false otherwise.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        public bool IsHalfFlangeNode()
        {
            if (!movement.IsNotch())
            {
                GC.KeepAlive(this);
                return false;
            }
            ContainerNode mainNode = GetMainNode();
            if (mainNode != null && mainNode.movement.IsProxy())
            {
                if (mainNode.IsEdgeNode())
                {
                    if (object.ReferenceEquals(mainNode, this))
                    {
                        return true;
                    }
                    if (mainNode.id == 0)
                    {
                        GC.KeepAlive(this);
                        return true;
                    }
                }
                return false;
            }
            GC.KeepAlive(this);
            return false;
        }
        /// <summary>
        /// A bend is a non-route node with two neighbors and flexible movement whose ShapeType is
        /// none of the three excluded strings. String == compares ordinally and case-sensitively,
        /// so any other text, including null, passes this last test.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        public bool IsBendNode()
        {
            if (movement.IsRoute())
            {
                GC.KeepAlive(this);
                return false;
            }
            int parentCount = (parent == null) ? 0 : 1;
            if (BranchNodeCount + parentCount != 2)
            {
                return false;
            }
            if (!movement.IsFlexible())
            {
                GC.KeepAlive(this);
                return false;
            }
            if (ShapeType == "S")
            {
                return false;
            }
            if (ShapeType == "S(H)")
            {
                return false;
            }
            if (ShapeType == "S(S)")
            {
                return false;
            }
            GC.KeepAlive(this);
            return true;
        }
        /// <summary>
        /// Adds to IsBendNode that every neighbor walk that finds an end reaches a node with
        /// shape-flexible movement. Walks that give null are ignored, so a bend with no reachable
        /// end nodes still returns true.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        public bool IsShapeFlexibleBendNode()
        {
            if (!IsBendNode())
            {
                return false;
            }
            int nodeIndex = 0;
            while (true)
            {
                int parentCount = (parent == null) ? 0 : 1;
                if (nodeIndex >= BranchNodeCount + parentCount)
                {
                    break;
                }
                ContainerNode branchNodeOfIndexNo;
                if ((branchNodeOfIndexNo = GetRouteNode(nodeIndex)) != null && !branchNodeOfIndexNo.movement.IsShapeFlexible())
                {
                    return false;
                }
                nodeIndex++;
            }
            GC.KeepAlive(this);
            return true;
        }
        /// <summary>
        /// Returns true at the first neighbor whose end node has shape-flexible movement, and false
        /// when none do or none are found. Unlike IsShapeFlexibleBendNode it sets no conditions on
        /// this node itself.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        public bool HaveShapeFlexibleRoute()
        {
            int nodeIndex = 0;
            while (true)
            {
                int parentCount = (parent == null) ? 0 : 1;
                if (nodeIndex >= BranchNodeCount + parentCount)
                {
                    break;
                }
                ContainerNode branchNodeOfIndexNo;
                if ((branchNodeOfIndexNo = GetRouteNode(nodeIndex)) != null && branchNodeOfIndexNo.movement.IsShapeFlexible())
                {
                    return true;
                }
                nodeIndex++;
            }
            GC.KeepAlive(this);
            return false;
        }
        /// <summary>
        /// Checks, in order, that this node is not a route, is shape S by IsShapeS and has flexible
        /// movement, then returns whether id is non-zero, so a node with id zero never counts.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        public bool IsFlexibleNodeShapeS()
        {
            if (IsRoute())
            {
                return false;
            }
            if (!IsShapeS())
            {
                return false;
            }
            if (!movement.IsFlexible())
            {
                GC.KeepAlive(this);
                return false;
            }
            int result;
            if (id != 0)
            {
                result = 1;
            }
            else
            {
                result = 0;
            }
            return (byte)result != 0;
        }
        /// <summary>
        /// Narrows the value to short before delegating. In an unchecked context values outside the
        /// short range wrap, for example 65537 becomes 1, so callers should pass port numbers that
        /// already fit.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        public bool IsMatchPortNoForShapeType(int portNo)
        {
            return IsMatchPortNoForShapeType((short)portNo);
        }

        /// <summary>
        /// Only a node that cannot turn, has a non-zero id and is not a route has the port number
        /// checked against its movement's shape type. Every other node reports a match, so
        /// turnable, id-zero and route nodes never fail this test.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        public bool IsMatchPortNoForShapeType(short portNo)
        {
            if (!movement.CanTurn() && id != 0 && !movement.IsRoute())
            {
                bool result = movement.IsMatchPortNoForShapeType(portNo);
                GC.KeepAlive(this);
                return result;
            }
            GC.KeepAlive(this);
            return true;
        }
        /// <summary>
        /// Unlike the overloads above, applies the movement's check without the turn, id or route
        /// filters, using the highest port number on this node, or zero when the port record is
        /// null.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        public bool IsMatchPortNoForShapeType()
        {
            short portNo = 0;
            ConnectingPortNo connectingPortNo = this.portNo;
            if (connectingPortNo != null)
            {
                portNo = connectingPortNo.GetMaxPortNo();
            }
            bool result = movement.IsMatchPortNoForShapeType(portNo);
            GC.KeepAlive(this);
            return result;
        }
        /// <summary>
        /// Under the same filters as IsMatchPortNoForShapeType(short), reports a mismatch when any
        /// connected port does not fit the shape type. The parent port counts only when a parent
        /// exists, each branch port only when its branch slot holds a node, and a port number of
        /// zero is skipped in both cases.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        public bool UnMatchPortNoForShapeType()
        {
            if (!movement.CanTurn() && this.id != 0 && !movement.IsRoute())
            {
                if (parent != null && portNo.Parent != 0 && !movement.IsMatchPortNoForShapeType(portNo.Parent))
                {
                    GC.KeepAlive(this);
                    return true;
                }
                // a2 runs over the branch port list rather than BranchNodeCount, and get_Branch is
                // tested for each slot so that a port entry without a branch node is passed over.
                int a2 = 0;
                while (a2 < portNo.Branches.Count)
                {
                    if (get_Branch(a2) != null && portNo[a2] != 0 && !movement.IsMatchPortNoForShapeType(portNo[a2]))
                    {
                        return true;
                    }
                    a2 = a2 + 1;
                }
                GC.KeepAlive(this);
                return false;
            }
            GC.KeepAlive(this);
            return false;
        }
        /// <summary>
        /// True for a two-neighbor node whose movement can move on the route, can turn and is not a
        /// proxy; any other neighbor count or flag gives false.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        public bool IsAvailableCutLengthNode()
        {
            int parentCount = (parent == null) ? 0 : 1;
            int result;
            if (BranchNodeCount + parentCount == 2 && movement.CanMoveOnRouteM() && movement.CanTurn() && !movement.IsProxy())
            {
                result = 1;
            }
            else
            {
                result = 0;
            }
            GC.KeepAlive(this);
            return (byte)result != 0;
        }
        /// <summary>
        /// At least one of the two shape types must pass IsShapeMatchStep; then both must have four
        /// or more characters and share the same first four. Example: "ABCD-1" and "ABCD-2" combine
        /// when either is a step type, while "ABC" never combines because its length check fails
        /// first.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        public static bool IsMatchStepCombine(string oldShapeType, string newShapeType)
        {
            if (!IsShapeMatchStep(oldShapeType) && !IsShapeMatchStep(newShapeType))
            {
                return false;
            }
            // The length tests run before Substring, so a string shorter than four characters
            // gives false instead of throwing.
            if (oldShapeType.Length > 3 && newShapeType.Length > 3 && oldShapeType.Substring(0, 4) == newShapeType.Substring(0, 4))
            {
                return true;
            }
            return false;
        }
        /// <summary>
        /// Applies the static rule with this node's movement ShapeType as the old value and the
        /// argument as the new one.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        public bool IsMatchStepCombine(string shapeType)
        {
            bool result = IsMatchStepCombine(movement.ShapeType, shapeType);
            GC.KeepAlive(this);
            return result;
        }
        /// <summary>
        /// True when node is the parent, by reference, or one of the branches. When there is no
        /// parent, a null argument matches the null parent field and the result is true.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        public bool IsBranchOrParent(ContainerNode node)
        {
            bool result = object.ReferenceEquals(parent, node);
            GC.KeepAlive(this);
            if (!result && !IsBranch(node))
            {
                return false;
            }
            return true;
        }
        /// <summary>
        /// Linear reference scan over the first BranchNodeCount entries of the branches array; it
        /// returns at the first hit, so a node listed twice is simply found once.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        public bool IsBranch(ContainerNode node)
        {
            int branchIndex = 0;
            if (0 < BranchNodeCount)
            {
                do
                {
                    if (object.ReferenceEquals(node, branches[branchIndex]))
                    {
                        return true;
                    }
                    branchIndex++;
                }
                while (branchIndex < BranchNodeCount);
            }
            GC.KeepAlive(this);
            return false;
        }
        /// <summary>
        /// Reference comparison only; a null argument matches when there is no parent.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        public bool IsParent(ContainerNode node)
        {
            bool result = object.ReferenceEquals(parent, node);
            GC.KeepAlive(this);
            return result;
        }
        /// <summary>
        /// True when node lies along the parent-side walk or along any branch-side walk, as decided
        /// by IsNodeSide; with no parent the parent-side test is simply false.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        public bool IsBranchOrParentSide(ContainerNode node)
        {
            if (!IsNodeSide(node, parent) && !IsBranchSide(node))
            {
                return false;
            }
            return true;
        }
        /// <summary>
        /// Runs IsNodeSide for each branch in index order and stops at the first side that contains
        /// node.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        public bool IsBranchSide(ContainerNode node)
        {
            int branchIndex = 0;
            if (0 < BranchNodeCount)
            {
                do
                {
                    if (IsNodeSide(node, branches[branchIndex]))
                    {
                        return true;
                    }
                    branchIndex++;
                }
                while (branchIndex < BranchNodeCount);
            }
            GC.KeepAlive(this);
            return false;
        }
        /// <summary>
        /// Walks the parent side only; with no parent IsNodeSide gets a null start and returns
        /// false.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        public bool IsParentSide(ContainerNode node)
        {
            return IsNodeSide(node, parent);
        }
        /// <summary>
        /// Walks from sidenode away from this, one step at a time, and returns true once node is
        /// met. Each visited node is compared with node before the stop tests, so a node that can
        /// trim or cannot follow still counts as on this side while ending the walk. Coming back to
        /// this node, or a null next step, ends the walk with false; node equal to this is
        /// therefore never found.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        public bool IsNodeSide(ContainerNode node, ContainerNode sidenode)
        {
            // containerNode is always the node just left, which tells the next step which
            // direction to avoid.
            ContainerNode containerNode = this;
            ContainerNode containerNode2 = sidenode;
            if (sidenode != null)
            {
                do
                {
                    // Tested before the match so that a walk looping back to this node ends
                    // instead of circling.
                    if (object.ReferenceEquals(this, containerNode2))
                    {
                        break;
                    }
                    if (object.ReferenceEquals(node, containerNode2))
                    {
                        return true;
                    }
                    if (containerNode2.movement.CanTrim() || !containerNode2.movement.CanFollow())
                    {
                        containerNode2 = null;
                        continue;
                    }
                    ContainerNode nodeToBranchingNodeOfOtherNodeSide = containerNode2.GetNodeToBranchingNodeOfOtherNodeSide(containerNode);
                    containerNode = containerNode2;
                    containerNode2 = nodeToBranchingNodeOfOtherNodeSide;
                }
                while (containerNode2 != null);
            }
            GC.KeepAlive(this);
            return false;
        }
        /// <summary>
        /// Tests membership in the nodes from GetNodesToMainNodeOfBranchSide with List.Contains; a
        /// null node, a null list or an empty list gives false.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        public bool IsRouteBranchSide(ContainerNode node)
        {
            if (node != null)
            {
                List<ContainerNode> nodesToMainNodeOfBranchSide = GetNodesToMainNodeOfBranchSide();
                if (nodesToMainNodeOfBranchSide != null && nodesToMainNodeOfBranchSide.Count > 0)
                {
                    bool result = nodesToMainNodeOfBranchSide.Contains(node);
                    GC.KeepAlive(this);
                    return result;
                }
            }
            GC.KeepAlive(this);
            return false;
        }
        /// <summary>
        /// Same test against the list from GetNodesToMainNodeOfParentSide.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        public bool IsRouteParentSide(ContainerNode node)
        {
            if (node != null)
            {
                List<ContainerNode> nodesToMainNodeOfParentSide = GetNodesToMainNodeOfParentSide();
                if (nodesToMainNodeOfParentSide != null && nodesToMainNodeOfParentSide.Count > 0)
                {
                    bool result = nodesToMainNodeOfParentSide.Contains(node);
                    GC.KeepAlive(this);
                    return result;
                }
            }
            GC.KeepAlive(this);
            return false;
        }
        /// <summary>
        /// Applies only when this node's movement can trim. Branch slot 0 is skipped and slots 1
        /// upward are compared by reference with wedgeNode, so a node with fewer than two branches
        /// always gives false.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        public bool IsWedgeParentRouteNode(ContainerNode wedgeNode)
        {
            if (movement.CanTrim())
            {
                int branchIndex = 1;
                if (1 < BranchNodeCount)
                {
                    do
                    {
                        if (object.ReferenceEquals(get_Branch(branchIndex), wedgeNode))
                        {
                            GC.KeepAlive(this);
                            return true;
                        }
                        branchIndex++;
                    }
                    while (branchIndex < BranchNodeCount);
                }
            }
            return false;
        }
        /// <summary>
        /// Requires a mutual branch link: node is among this node's branches and this node is among
        /// node's branches. A parent link on either side does not count, and null gives false.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        public bool IsBranchesConnect(ContainerNode node)
        {
            if (node == null)
            {
                return false;
            }
            if (IsBranch(node) && node.IsBranch(this))
            {
                return true;
            }
            return false;
        }
        /// <summary>
        /// Checks each immediate neighbor for a mutual branch link and returns at the first one;
        /// null neighbor slots are skipped.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        public bool IsBranchesConnect()
        {
            int nodeIndex = 0;
            while (true)
            {
                int parentCount = (parent == null) ? 0 : 1;
                if (nodeIndex >= BranchNodeCount + parentCount)
                {
                    break;
                }
                ContainerNode node;
                if ((node = get_Node(nodeIndex)) != null && IsBranch(node) && node.IsBranch(this))
                {
                    return true;
                }
                nodeIndex++;
            }
            return false;
        }
        /// <summary>
        /// Walks the parent side and returns the first node whose movement can trim. The visited
        /// list ends a cycle: meeting a node a second time gives null, as do having no parent and
        /// running out of nodes before a trimmable one.
        /// </summary>
        public ContainerNode GetRouteNodeOfParentSide()
        {
            List<ContainerNode> list = new List<ContainerNode>();
            ContainerNode containerNode = this;
            ContainerNode containerNode2 = this.parent;
            while (containerNode2 != null)
            {
                if (list.Contains(containerNode2))
                {
                    return null;
                }
                list.Add(containerNode2);
                if (containerNode2.movement.CanTrim())
                {
                    return containerNode2;
                }
                ContainerNode nodeToBranchingNodeOfOtherNodeSide = containerNode2.GetNodeToBranchingNodeOfOtherNodeSide(containerNode);
                containerNode = containerNode2;
                containerNode2 = nodeToBranchingNodeOfOtherNodeSide;
            }
            GC.KeepAlive(this);
            return null;
        }
        /// <summary>
        /// Same walk as GetRouteNodeOfParentSide but returns the path: this node first, then each
        /// node stepped onto, ending with the trimmable node. Example: this, one intermediate node,
        /// then the end node gives a three-item list. Because this node is preloaded, a walk that
        /// comes back to it counts as a repeat, and any repeat or unfinished walk gives null, never
        /// a partial list.
        /// </summary>
        public List<ContainerNode> GetNodesToRouteNodeOfParentSide()
        {
            List<ContainerNode> list = new List<ContainerNode>();
            ContainerNode containerNode = this;
            list.Add(this);
            ContainerNode node = this.parent;
            while (node != null)
            {
                if (list.Contains(node))
                {
                    GC.KeepAlive(this);
                    return null;
                }
                list.Add(node);
                if (node.movement.CanTrim())
                {
                    GC.KeepAlive(this);
                    return list;
                }
                ContainerNode nodeToBranchingNodeOfOtherNodeSide = node.GetNodeToBranchingNodeOfOtherNodeSide(containerNode);
                containerNode = node;
                node = nodeToBranchingNodeOfOtherNodeSide;
            }
            GC.KeepAlive(this);
            return null;
        }
        /// <summary>
        /// Branch-side counterpart of GetRouteNodeOfParentSide, starting from
        /// get_Branch(branchIndex); a null branch gives null. This node is not preloaded into the
        /// visited list here, so a walk that passes back through it is only stopped by a later
        /// repeat.
        /// </summary>
        public ContainerNode GetRouteNodeOfBranchSide(int branchIndex)
        {
            List<ContainerNode> list = new List<ContainerNode>();
            ContainerNode containerNode = this;
            ContainerNode branch = get_Branch(branchIndex);
            while (branch != null)
            {
                if (list.Contains(branch))
                {
                    GC.KeepAlive(this);
                    return null;
                }
                list.Add(branch);
                if (branch.movement.CanTrim())
                {
                    GC.KeepAlive(this);
                    return branch;
                }
                ContainerNode nodeToBranchingNodeOfOtherNodeSide = branch.GetNodeToBranchingNodeOfOtherNodeSide(containerNode);
                containerNode = branch;
                branch = nodeToBranchingNodeOfOtherNodeSide;
            }
            GC.KeepAlive(this);
            return null;
        }
        /// <summary>
        /// Path form for one branch: this node, then each step, ending with the trimmable node;
        /// null for a missing branch, a repeat or a walk without a trimmable end.
        /// </summary>
        public List<ContainerNode> GetNodesToRouteNodeOfBranchSide(int branchIndex)
        {
            List<ContainerNode> list = new List<ContainerNode>();
            ContainerNode containerNode = this;
            list.Add(this);
            ContainerNode branch = get_Branch(branchIndex);
            while (branch != null)
            {
                if (list.Contains(branch))
                {
                    GC.KeepAlive(this);
                    return null;
                }
                list.Add(branch);
                if (branch.movement.CanTrim())
                {
                    GC.KeepAlive(this);
                    return list;
                }
                ContainerNode nodeToBranchingNodeOfOtherNodeSide = branch.GetNodeToBranchingNodeOfOtherNodeSide(containerNode);
                containerNode = branch;
                branch = nodeToBranchingNodeOfOtherNodeSide;
            }
            GC.KeepAlive(this);
            return null;
        }
        /// <summary>
        /// Same walk starting from get_Node(nodeIndexNo), so one combined index range covers both
        /// parent and branches; returns the trimmable end or null. This is the end-node lookup used
        /// by the classification predicates above.
        /// </summary>
        public ContainerNode GetRouteNode(int nodeIndexNo)
        {
            List<ContainerNode> list = new List<ContainerNode>();
            ContainerNode containerNode = this;
            ContainerNode node = get_Node(nodeIndexNo);
            while (node != null)
            {
                if (list.Contains(node))
                {
                    GC.KeepAlive(this);
                    return null;
                }
                list.Add(node);
                if (node.movement.CanTrim())
                {
                    GC.KeepAlive(this);
                    return node;
                }
                ContainerNode nodeToBranchingNodeOfOtherNodeSide = node.GetNodeToBranchingNodeOfOtherNodeSide(containerNode);
                containerNode = node;
                node = nodeToBranchingNodeOfOtherNodeSide;
            }
            GC.KeepAlive(this);
            return null;
        }
        /// <summary>
        /// Path form of GetRouteNode, beginning with this node. On a repeat, or when the walk ends
        /// without a trimmable node, it raises a debug assertion if the application's debug flag
        /// and the named debug switch are both set, then returns null.
        /// </summary>
        public List<ContainerNode> GetNodesToRouteNode(int nodeIndexNo)
        {
            List<ContainerNode> list = new List<ContainerNode>();
            ContainerNode containerNode = this;
            list.Add(this);
            ContainerNode node = get_Node(nodeIndexNo);
            while (node != null)
            {
                if (list.Contains(node))
                {
                    if (ValleLia.Application.Debug && ValleLia.Application.get_Debug("Assert確認"))
                    {
                        System.Diagnostics.Debug.Assert(false);
                    }
                    GC.KeepAlive(this);
                    return null;
                }
                list.Add(node);
                if (node.movement.CanTrim())
                {
                    GC.KeepAlive(this);
                    return list;
                }
                ContainerNode nodeToBranchingNodeOfOtherNodeSide = node.GetNodeToBranchingNodeOfOtherNodeSide(containerNode);
                containerNode = node;
                node = nodeToBranchingNodeOfOtherNodeSide;
            }
            if (ValleLia.Application.Debug && ValleLia.Application.get_Debug("Assert確認"))
            {
                System.Diagnostics.Debug.Assert(false);
            }
            GC.KeepAlive(this);
            return null;
        }
        /// <summary>
        /// For a two-neighbor node, returns the first neighbor path whose last node is not
        /// beforeroutenode, which is the path toward the other end. Example: if index 0 ends at
        /// beforeroutenode and index 1 ends at another end node, the index 1 path is returned. A
        /// null argument, any other neighbor count or no such path gives null.
        /// </summary>
        public List<ContainerNode> GetNodesToRouteNodeOfOtherRouteNodeSide(ContainerNode beforeroutenode)
        {
            if (beforeroutenode != null)
            {
                int parentCount = (parent == null) ? 0 : 1;
                if (BranchNodeCount + parentCount == 2)
                {
                    int nodeIndex = 0;
                    while (true)
                    {
                        int loopParentCount = (parent == null) ? 0 : 1;
                        if (nodeIndex >= BranchNodeCount + loopParentCount)
                        {
                            break;
                        }
                        List<ContainerNode> nodesToRouteNode;
                        // A count above one means the path holds more than this node alone; its
                        // last entry is the end node the walk reached.
                        if ((nodesToRouteNode = GetNodesToRouteNode(nodeIndex)) != null && nodesToRouteNode.Count > 1 && !object.ReferenceEquals(nodesToRouteNode[nodesToRouteNode.Count - 1], beforeroutenode))
                        {
                            return nodesToRouteNode;
                        }
                        nodeIndex++;
                    }
                    GC.KeepAlive(this);
                    return null;
                }
            }
            return null;
        }
        /// <summary>
        /// Returns the list of nodes on the same stretch as node. A route node tries its parent
        /// side and then branch slot 0 through GetNodesToMainNodeOfOtherNodeSide. Any other node
        /// starts from its main node and builds, for each of that node's neighbors, a list of the
        /// main node plus the nodes up to the next route; the first list containing node wins,
        /// otherwise null.
        /// </summary>
        public List<ContainerNode> GetNodesToRouteOrMainNodeOfNodeSide(ContainerNode node)
        {
            List<ContainerNode> result = null;
            List<ContainerNode> list = null;
            List<ContainerNode> sideNodes = null;
            if (node == null)
            {
                return null;
            }
            if (this.movement.IsRoute())
            {
                ContainerNode nodeOfParentSide = this.parent;
                result = new List<ContainerNode>();
                GetNodesToMainNodeOfOtherNodeSide(nodeOfParentSide, ref result);
                if (result != null && result.Count > 0 && result.Contains(node))
                {
                    return result;
                }
                ContainerNode nodeOfBranchSide = this.get_Branch(0);
                list = new List<ContainerNode>();
                GetNodesToMainNodeOfOtherNodeSide(nodeOfBranchSide, ref list);
                if (list != null && list.Count > 0 && list.Contains(node))
                {
                    return list;
                }
            }
            else
            {
                ContainerNode mainNode = GetMainNode();
                int nodeIndex = 0;
                while (true)
                {
                    // Neighbors are counted on the main node, not on this node, since the search
                    // fans out from there.
                    int mainParentCount = (mainNode.parent == null) ? 0 : 1;
                    if (nodeIndex >= mainNode.BranchNodeCount + mainParentCount)
                    {
                        break;
                    }
                    ContainerNode node2 = mainNode.get_Node(nodeIndex);
                    sideNodes = new List<ContainerNode>();
                    sideNodes.Add(mainNode);
                    node2.GetNodesToRouteNodeOfOtherNodeSide(mainNode, ref sideNodes);
                    if (sideNodes != null && sideNodes.Count > 0 && sideNodes.Contains(node))
                    {
                        return sideNodes;
                    }
                    nodeIndex++;
                }
            }
            return null;
        }
        /// <summary>
        /// Walks from node away from this and returns the first trimmable node, or null on a repeat
        /// or when the walk runs out. node itself is tested first, so a trimmable argument is
        /// returned as is.
        /// </summary>
        public ContainerNode GetRouteNodeOfNodeSide(ContainerNode node)
        {
            List<ContainerNode> list = new List<ContainerNode>();
            ContainerNode containerNode = this;
            ContainerNode containerNode2 = node;
            while (containerNode2 != null)
            {
                if (list.Contains(containerNode2))
                {
                    return null;
                }
                list.Add(containerNode2);
                if (containerNode2.movement.CanTrim())
                {
                    return containerNode2;
                }
                ContainerNode nodeToBranchingNodeOfOtherNodeSide = containerNode2.GetNodeToBranchingNodeOfOtherNodeSide(containerNode);
                containerNode = containerNode2;
                containerNode2 = nodeToBranchingNodeOfOtherNodeSide;
            }
            GC.KeepAlive(this);
            return null;
        }
        /// <summary>
        /// Returns the immediate neighbor whose side contains node, trying the parent first and
        /// then the branches in index order; null when node lies on no side.
        /// </summary>
        public ContainerNode GetNodeOfNodeSide(ContainerNode node)
        {
            if (parent != null && IsNodeSide(node, parent))
            {
                return parent;
            }
            int branchIndex = 0;
            if (0 < BranchNodeCount)
            {
                while (!IsNodeSide(node, get_Branch(branchIndex)))
                {
                    branchIndex++;
                    if (branchIndex >= BranchNodeCount)
                    {
                        return null;
                    }
                }
                return get_Branch(branchIndex);
            }
            return null;
        }
        /// <summary>
        /// Appends this node and recurses away from beforenode until a route node has been
        /// appended. A node that is neither a route nor able to follow is not appended and ends the
        /// walk, as does a null next step. Unlike the walks above, this one keeps no visited list.
        /// </summary>
        public void GetNodesToRouteNodeOfOtherNodeSide(ContainerNode beforenode, ref List<ContainerNode> nodes)
        {
            if (!movement.IsRoute() && !movement.CanFollow())
            {
                GC.KeepAlive(this);
                return;
            }
            nodes.Add(this);
            if (movement.IsRoute())
            {
                GC.KeepAlive(this);
                return;
            }
            ContainerNode nodeToBranchingNodeOfOtherNodeSide = GetNodeToBranchingNodeOfOtherNodeSide(beforenode);
            nodeToBranchingNodeOfOtherNodeSide?.GetNodesToRouteNodeOfOtherNodeSide(this, ref nodes);
        }
        /// <summary>
        /// Seeds the list with beforenode, so the result reads beforenode, this node, then onward
        /// to the route node.
        /// </summary>
        public List<ContainerNode> GetNodesToRouteNodeOfOtherNodeSide(ContainerNode beforenode)
        {
            List<ContainerNode> list = null;
            list = new List<ContainerNode>();
            list.Add(beforenode);
            GetNodesToRouteNodeOfOtherNodeSide(beforenode, ref list);
            return list;
        }
        /// <summary>
        /// Collects nodes from sideNode away from this into the caller's list, stopping before the
        /// first node that can trim, so that node is never added. The walk also stops at a node
        /// already in the list or when the next step is null; a null sideNode leaves the list
        /// unchanged.
        /// </summary>
        public void GetNodesToNotchNodeOfNodeSide(ContainerNode sideNode, List<ContainerNode> nodes)
        {
            if (sideNode != null)
            {
                ContainerNode containerNode = this;
                ContainerNode containerNode2 = sideNode;
                // The caller's own list is checked, so any nodes passed in already act as a
                // barrier the walk will not cross.
                while (!nodes.Contains(containerNode2) && !containerNode2.movement.CanTrim())
                {
                    nodes.Add(containerNode2);
                    ContainerNode nodeToBranchingNodeOfOtherNodeSide = containerNode2.GetNodeToBranchingNodeOfOtherNodeSide(containerNode);
                    containerNode = containerNode2;
                    containerNode2 = nodeToBranchingNodeOfOtherNodeSide;
                    if (nodeToBranchingNodeOfOtherNodeSide == null)
                    {
                        break;
                    }
                }
                GC.KeepAlive(this);
            }
        }
        /// <summary>
        /// Starts from an empty list and returns it, empty when sideNode is null or itself
        /// trimmable.
        /// </summary>
        public List<ContainerNode> GetNodesToNotchNodeOfNodeSide(ContainerNode sideNode)
        {
            List<ContainerNode> list = new List<ContainerNode>();
            GetNodesToNotchNodeOfNodeSide(sideNode, list);
            return list;
        }
        /// <summary>
        /// Replaces nodes with a fresh list holding this node, then looks for a main node: the
        /// first node met that can neither trim nor follow. This node is its own main node when it
        /// cannot follow. Otherwise the parent side is walked, then each branch side in turn; a
        /// trimmable node ends a side without a result. If no candidate is found, or any node
        /// repeats, this node is returned, and nodes holds every node visited.
        /// </summary>
        public ContainerNode GetMainNode(ref List<ContainerNode> nodes)
        {
            List<ContainerNode> list = new List<ContainerNode>();
            nodes = list;
            list.Add(this);
            if (!movement.CanFollow())
            {
                GC.KeepAlive(this);
                return this;
            }
            ContainerNode containerNode = this;
            ContainerNode containerNode2 = this.parent;
            while (containerNode2 != null)
            {
                if (nodes.Contains(containerNode2))
                {
                    return this;
                }
                nodes.Add(containerNode2);
                // A trimmable node ends this side's search; it stays in nodes but is never
                // returned as the main node.
                if (!containerNode2.movement.CanTrim())
                {
                    if (!containerNode2.movement.CanFollow())
                    {
                        return containerNode2;
                    }
                    ContainerNode nodeToBranchingNodeOfOtherNodeSide = containerNode2.GetNodeToBranchingNodeOfOtherNodeSide(containerNode);
                    containerNode = containerNode2;
                    containerNode2 = nodeToBranchingNodeOfOtherNodeSide;
                }
                else
                {
                    containerNode2 = null;
                }
            }
            // Reached only when the parent side found no candidate; each branch side restarts from
            // this node with its own previous-node tracker.
            int branchIndex = 0;
            if (0 < BranchNodeCount)
            {
                ContainerNode containerNode5;
                ContainerNode containerNode4;
                do
                {
                    containerNode4 = this;
                    containerNode5 = get_Branch(branchIndex);
                    if (containerNode5 != null)
                    {
                        do
                        {
                            // The repeat check uses the shared nodes list, so meeting any node
                            // already seen on the parent side or an earlier branch returns this
                            // node.
                            if (nodes.Contains(containerNode5))
                            {
                                GC.KeepAlive(this);
                                return this;
                            }
                            nodes.Add(containerNode5);
                            if (!containerNode5.movement.CanTrim())
                            {
                                if (!containerNode5.movement.CanFollow())
                                {
                                    GC.KeepAlive(this);
                                    return containerNode5;
                                }
                                ContainerNode nodeToBranchingNodeOfOtherNodeSide2 = containerNode5.GetNodeToBranchingNodeOfOtherNodeSide(containerNode4);
                                containerNode4 = containerNode5;
                                containerNode5 = nodeToBranchingNodeOfOtherNodeSide2;
                            }
                            else
                            {
                                containerNode5 = null;
                            }
                        }
                        while (containerNode5 != null);
                    }
                    branchIndex++;
                }
                while (branchIndex < BranchNodeCount);
            }
            GC.KeepAlive(this);
            // This node stands as its own main node when no side holds one.
            return this;
        }
    }
}
