/*
 * Holds the yes/no checks a container runs on its route graph of ContainerNode objects: whether
 * two nodes may be merged, whether a node may be deleted or connected, and whether a run forms a
 * crank, a wedge or a reversed path. The checks read node movements, vectors and connection
 * counts, and look up facility entities and parts subsets through FindFacilityEntity and
 * FindEntity. They change no node; the only values passed back by ref are the subset cache and the
 * crank path. Most return paths call GC.KeepAlive(this), which keeps the container reachable until
 * that point. Defining DEBUG here keeps the Debug.Assert calls in this file active in every build.
 */
#define DEBUG

namespace ValleLia.Entities.Facility
{
    using static ValleLia.Application;
    using ValleLia.Databases;
    using ValleLia.Drawing;
    using ValleLia.Entities.FacilityItems;
    using ValleLia.Math;
    using ValleLia.Primitives;
    using ValleLia.Tools;
    using System;
    using System.Collections.Generic;
    using Line = ValleLia.Math.Line;
    using Point = ValleLia.Math.Point;
    using Rectangle = ValleLia.Math.Rectangle;

    public partial class Container : SystemEntity, IMove, IFireCompartmentRoute
    {
        /// <summary>
        /// Returns true only at the end of a chain of gates: both nodes present and distinct, both
        /// trimmable, neither a module route node, the same parts subset, both shape-flexible,
        /// exactly one link between them, a straight joint, entities found for both, the same
        /// UnfixedSize flag, and sizes equal within the document's size table. Every other path
        /// returns false.
        /// </summary>
        private bool IsConnectRouteNodeBySubsetChange(ContainerNode routenode0, ContainerNode routenode1)
        {
            if ((routenode0 != null) && ((routenode1 != null) && !ReferenceEquals(routenode0, routenode1)))
            {
                if (routenode0.Movement.CanTrim() && routenode1.Movement.CanTrim())
                {
                    // A module route node on either side stops the merge before any subset or size
                    // is compared.
                    if (IsModuleRouteNode(routenode0) || IsModuleRouteNode(routenode1))
                    {
                        return false;
                    }
                    if (routenode0.PartsSubSetID != routenode1.PartsSubSetID)
                    {
                        GC.KeepAlive(this);
                        return false;
                    }
                    // The link count and the size comparison below are reached only when both
                    // movements are shape-flexible.
                    if (routenode0.Movement.IsShapeFlexible() && routenode1.Movement.IsShapeFlexible())
                    {
                        int neighbourIndex;
                        FacilityEntity entity;
                        FacilityEntity entity2;
                        int linkCount = 0;
                        // Walks indices 0 to ParentNodeCount + BranchNodeCount - 1 through
                        // get_Node. It counts the neighbours whose main node lies on a branch or
                        // parent side of routenode1.
                        for (neighbourIndex = 0; neighbourIndex < (routenode0.ParentNodeCount + routenode0.BranchNodeCount); neighbourIndex++)
                        {
                            ContainerNode mainNode = routenode0.get_Node(neighbourIndex).GetMainNode();
                            if ((mainNode != null) && mainNode.IsBranchOrParentSide(routenode1))
                            {
                                linkCount++;
                            }
                        }
                        // Only a single link counts as a plain joint. With zero links the nodes
                        // are not adjacent, and with two or more, for example two neighbours both
                        // reaching routenode1, the merge is refused.
                        if (linkCount == 1)
                        {
                            if (!IsStraight(routenode0, routenode1))
                            {
                                return false;
                            }
                            // The lookup tries the node's ID first and falls back to its WorkID
                            // when nothing is found under the ID.
                            entity = FindFacilityEntity(routenode0.ID);
                            if (entity == null)
                            {
                                entity = FindFacilityEntity(routenode0.WorkID);
                            }
                            entity2 = FindFacilityEntity(routenode1.ID);
                            if (entity2 == null)
                            {
                                entity2 = FindFacilityEntity(routenode1.WorkID);
                            }
                            if ((entity != null) && (entity2 != null))
                            {
                                // The size of the chained item at index 1 is the default. A
                                // non-empty WorkSize on the node replaces it with the value
                                // returned by Peek.
                                Size size = entity.ChainedItems[1].Size;
                                Size size2 = entity2.ChainedItems[1].Size;
                                if ((routenode0.WorkSize != null) && (routenode0.WorkSize.Count > 0))
                                {
                                    size = routenode0.WorkSize.Peek();
                                }
                                if ((routenode1.WorkSize != null) && (routenode1.WorkSize.Count > 0))
                                {
                                    size2 = routenode1.WorkSize.Peek();
                                }
                                // Entities that differ in UnfixedSize are never merged, even when
                                // their sizes match.
                                if (entity.UnfixedSize != entity2.UnfixedSize)
                                {
                                    GC.KeepAlive(this);
                                    return false;
                                }
                                // The comparison uses the document's size table, so the sizes only
                                // have to be equal in the way IsEquals defines for that table, not
                                // field for field.
                                if (!size.IsEquals(size2, Size.GetSizeTable(base.DocumentSettings)))
                                {
                                    GC.KeepAlive(this);
                                    return false;
                                }
                                return true;
                            }
                            GC.KeepAlive(this);
                            return false;
                        }
                        GC.KeepAlive(this);
                        return false;
                    }
                    GC.KeepAlive(this);
                    return false;
                }
                GC.KeepAlive(this);
                return false;
            }
            GC.KeepAlive(this);
            return false;
        }

        /// <summary>
        /// A null node triggers the assert and then returns false. A node with no facility entity
        /// also returns false, otherwise the entity's own IsDisplayPrimitive answer is returned.
        /// </summary>
        private bool IsDisplayPrimitive(ContainerNode node)
        {
            if (node == null)
            {
                System.Diagnostics.Debug.Assert(false);
                GC.KeepAlive(this);
                return false;
            }
            FacilityEntity entity = FindFacilityEntity(node);
            if (entity == null)
            {
                return false;
            }
            bool isDisplayed = entity.IsDisplayPrimitive();
            GC.KeepAlive(this);
            return isDisplayed;
        }

        /// <summary>
        /// Looks for a size in three places and returns at the first one found: the given item's
        /// size, then the size of the entity's chained item 1, then the first pipe of the node's
        /// parts subset. The subset parameter acts as a cache across calls: it is looked up again
        /// only when it is null or its ID differs from the node's PartsSubSetID, and the result is
        /// written back to the caller's variable.
        /// </summary>
        private bool IsFixBendRadiusParts(ChainedItem item, FacilityEntity facilityEntity, ContainerNode routeNode, ref PartsSubSet subset)
        {
            Size size;
            if ((item != null) && ((size = item.Size) != null))
            {
                bool sizeIsFixed = size.IsBendMinRadiusPipeCategory();
                GC.KeepAlive(this);
                return sizeIsFixed;
            }
            FacilityEntity entity = facilityEntity;
            // The entity is looked up from the node only when no entity was passed or the passed
            // one has a different ID. Otherwise the caller's entity is reused.
            if ((routeNode != null) && ((facilityEntity == null) || (routeNode.ID != facilityEntity.ID)))
            {
                entity = FindFacilityEntity(routeNode);
            }
            // The chained-item step is skipped while the node is on its remake attribute, so such
            // a node is judged by its subset's pipe instead.
            if ((entity != null) && !routeNode.IsOnRemakeAttribute())
            {
                ChainedItem chainedItem = entity.get_ChainedItem(1);
                Size size2;
                if ((chainedItem != null) && ((size2 = chainedItem.Size) != null))
                {
                    bool chainedSizeIsFixed = size2.IsBendMinRadiusPipeCategory();
                    GC.KeepAlive(this);
                    return chainedSizeIsFixed;
                }
            }
            if ((routeNode != null) && ((subset == null) || (routeNode.PartsSubSetID != subset.ID)))
            {
                subset = base.FindEntity(routeNode.PartsSubSetID) as PartsSubSet;
            }
            // The subset is used only when it has at least one pipe, and only the first pipe is
            // asked. A subset with no pipes ends in false.
            if (((subset != null) && (subset.Pipes != null)) && (subset.Pipes.Count > 0))
            {
                bool pipeIsFixed = subset.Pipes[0].IsBendMinRadiusPipe();
                GC.KeepAlive(this);
                return pipeIsFixed;
            }
            GC.KeepAlive(this);
            return false;
        }

        /// <summary>
        /// With no entity, node or subset, only the item's size can decide. A null item or an item
        /// without a size falls through every later step and gives false.
        /// </summary>
        private bool IsFixBendRadiusParts(ChainedItem item)
        {
            PartsSubSet subset = null;
            return this.IsFixBendRadiusParts(item, null, null, ref subset);
        }

        /// <summary>
        /// Reports whether the link between node and beforNode runs back against itself, that is,
        /// whether some adjacent pair on the collected path is a branch of each other in both
        /// directions. collectionRule records which collection rule filled the path: 1 means the path runs to
        /// a main node, 2 means it runs to a route node, and 0 means no rule applied and the result
        /// is false.
        /// </summary>
        private bool IsAgainstNode(ContainerNode node, ContainerNode beforNode)
        {
            List<ContainerNode> source = null;
            // The two nodes must be directly linked as branch or parent. Otherwise no path is
            // built and the result is false.
            if ((node == null) || ((beforNode == null) || !node.IsBranchOrParent(beforNode)))
            {
                GC.KeepAlive(this);
                return false;
            }
            source = new List<ContainerNode>();
            int collectionRule = 0;
            // When exactly one of the two nodes is a route node, the path starts at that node and
            // is extended to the main node on the far side of the other one.
            if (node.Movement.IsRoute() && !beforNode.Movement.IsRoute())
            {
                source.Add(node);
                beforNode.GetNodesToMainNodeOfOtherNodeSide(node, ref source);
                collectionRule = 1;
            }
            else if (!node.Movement.IsRoute() && beforNode.Movement.IsRoute())
            {
                source.Add(beforNode);
                node.GetNodesToMainNodeOfOtherNodeSide(beforNode, ref source);
                collectionRule = 1;
            }
            else
            {
                // When both nodes are route nodes, or neither is, the path depends on which node
                // is its own main node.
                ContainerNode mainNode = node.GetMainNode();
                if (ReferenceEquals(mainNode, node))
                {
                    // node is its own main node, so the path runs from beforNode to the route node
                    // on node's far side.
                    source = beforNode.GetNodesToRouteNodeOfOtherNodeSide(node);
                    collectionRule = 2;
                }
                else
                {
                    // From here on mainNode holds beforNode's main node. The search below looks
                    // for it inside the path built from node.
                    mainNode = beforNode.GetMainNode();
                    if (ReferenceEquals(mainNode, beforNode))
                    {
                        source = node.GetNodesToRouteNodeOfOtherNodeSide(beforNode);
                        collectionRule = 2;
                    }
                    else
                    {
                        // When neither node is its own main node, the path from node away from
                        // beforNode is built first. It is only used when it has at least three
                        // entries.
                        List<ContainerNode> pathNodes = node.GetNodesToRouteNodeOfOtherNodeSide(beforNode);
                        if ((pathNodes != null) && (pathNodes.Count > 2))
                        {
                            int index = 0;
                            while (index < (pathNodes.Count - 1))
                            {
                                // A match at index 0 or 1 is ignored. The last entry is never
                                // examined because the loop stops at Count - 2. On a match, the
                                // path is rebuilt from the entry just before the match.
                                if (ReferenceEquals(mainNode, pathNodes[index]) && (index > 1))
                                {
                                    source = pathNodes[index - 1].GetNodesToRouteNodeOfOtherNodeSide(pathNodes[index]);
                                    collectionRule = 2;
                                    break;
                                }
                                index++;
                            }
                            // This branch runs only when source was produced earlier as an empty
                            // list; it then falls back to the last two entries of pathNodes. When
                            // source is still null, this branch is skipped.
                            if ((source != null) && (source.Count == 0))
                            {
                                int lastIndex;
                                int secondLastIndex;
                                source.Add(pathNodes[pathNodes.Count - 1]);
                                secondLastIndex = pathNodes.Count - 2;
                                lastIndex = pathNodes.Count - 1;
                                pathNodes[secondLastIndex].GetNodesToMainNodeOfOtherNodeSide(pathNodes[lastIndex], ref source);
                                collectionRule = 1;
                            }
                        }
                    }
                }
            }
            // At least two nodes and a chosen rule are needed to form a pair. Otherwise the result
            // stays false.
            if (((source != null) && (source.Count > 1)) && (collectionRule != 0))
            {
                int nextIndex;
                int pairIndex = 0;
                while (pairIndex < (source.Count - 1))
                {
                    // Each adjacent pair is tested in both directions. For source [A, B, C], the
                    // pairs (A, B) and (B, C) are checked, and the first pair where each node is a
                    // branch of the other returns true.
                    if (source[pairIndex].IsBranch(source[nextIndex = pairIndex + 1]) && source[nextIndex].IsBranch(source[pairIndex]))
                    {
                        GC.KeepAlive(this);
                        return true;
                    }
                    pairIndex++;
                }
            }
            return false;
        }

        /// <summary>
        /// Route nodes are never reported. For any other node, each branch is tested with the
        /// two-node overload, and the first branch that runs back against the node returns true.
        /// </summary>
        private bool IsAgainstNode(ContainerNode node)
        {
            if ((node == null) || node.Movement.IsRoute())
            {
                GC.KeepAlive(this);
                return false;
            }
            int index = 0;
            while (index < node.BranchNodeCount)
            {
                if (this.IsAgainstNode(node, node.get_Branch(index)))
                {
                    return true;
                }
                index++;
            }
            GC.KeepAlive(this);
            return false;
        }

        /// <summary>
        /// Null-tolerant wrapper: a null node is not a wedge.
        /// </summary>
        private bool IsWedgeNode(ContainerNode node)
        {
            if (node == null)
            {
                return false;
            }
            bool isWedge = node.IsWedgeNode();
            GC.KeepAlive(this);
            return isWedge;
        }

        /// <summary>
        /// node must not be null, because it is dereferenced without a check.
        /// </summary>
        private bool IsSeparateNode(ContainerNode node)
        {
            bool isSeparate = node.IsSeparate();
            GC.KeepAlive(this);
            return isSeparate;
        }

        /// <summary>
        /// Returns true for the exact shape type "S(H)". It also returns true for a flexible
        /// movement whose shape type starts with "T" or "X". For example, a flexible "T2" passes,
        /// while the same shape on a non-flexible movement does not.
        /// </summary>
        private bool IsPossibleSideOffNode(ContainerNode node)
        {
            if (node != null)
            {
                string str;
                // The IsNullOrEmpty test comes before Substring, so Substring(0, 1) always has at
                // least one character to read.
                if ((node.Movement.ShapeType == "S(H)") ? true : (node.Movement.IsFlexible() && !string.IsNullOrEmpty(node.Movement.ShapeType) && (((str = node.Movement.ShapeType.Substring(0, 1)) == "T") || (str == "X"))))
                {
                    GC.KeepAlive(this);
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Only non-route nodes that can change parts are checked, and every other node passes. The
        /// port number is taken toward the parent, or toward the first branch when there is no
        /// parent. A node with neither returns true.
        /// </summary>
        private bool IsSameReverseFlagForPortNo(ContainerNode node)
        {
            if (((node != null) && !node.Movement.IsRoute()) && node.Movement.CanChangeParts())
            {
                short portNo;
                if (node.Parent != null)
                {
                    portNo = (short)node.GetPortNo(node.Parent);
                }
                else if (node.get_Branch(0) != null)
                {
                    portNo = (short)node.GetPortNo(node.get_Branch(0));
                }
                else
                {
                    return true;
                }
                // Port 2 requires ReverseFlag to be set, and port 1 requires it to be clear. For
                // example, port 2 with ReverseFlag false fails. Any other port number passes.
                if ((portNo == 2) && !node.Movement.ReverseFlag)
                {
                    GC.KeepAlive(this);
                    return false;
                }
                if ((portNo == 1) && node.Movement.ReverseFlag)
                {
                    GC.KeepAlive(this);
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Exactly one of node1 and node2 must be a wedge, and the other must be able to change
        /// parts and turn. The two tests exclude each other, so at most one assigns: node ends up
        /// as the wedge and node4 as the other node, or node stays null and the result is false.
        /// </summary>
        private bool CanDeleteWedgeNode(ContainerNode node1, ContainerNode node2, ContainerNode route)
        {
            ContainerNode node = null;
            ContainerNode node4 = null;
            if ((node1.IsWedgeNode() && !node2.IsWedgeNode()) && (node2.Movement.CanChangeParts() && node2.Movement.CanTurn()))
            {
                node = node1;
                node4 = node2;
            }
            if ((node2.IsWedgeNode() && !node1.IsWedgeNode()) && (node1.Movement.CanChangeParts() && node1.Movement.CanTurn()))
            {
                node = node2;
                node4 = node1;
            }
            if (node == null)
            {
                GC.KeepAlive(this);
                return false;
            }
            ContainerNode wedgeParentRouteNode = node.GetWedgeParentRouteNode();
            // node6 is the route node on the far side of node4, seen from route. It is compared
            // against the wedge's parent route node, which must exist and must differ from route.
            ContainerNode node6 = this.GetRouteNode_OtherRouteNode(node4, route);
            if (((wedgeParentRouteNode != null) && !ReferenceEquals(route, wedgeParentRouteNode)) && (node6 != null))
            {
                Point vector = node6.Movement.Vector;
                Point that = wedgeParentRouteNode.Movement.Vector;
                // Parallel vectors are refused, whether node6 is parallel to the wedge's parent
                // route or route is parallel to node6. Both route nodes also need chained items.
                if ((!that.IsParallel(vector) && !route.Movement.Vector.IsParallel(node6.Movement.Vector)) && ((this.GetChainedItem(wedgeParentRouteNode) != null) && (this.GetChainedItem(node6) != null)))
                {
                    Point forwardPoint;
                    Point point3;
                    // Rectangular ducts need the two items to overlap with zero tolerance. They
                    // also need the wedge parent's rectangle to be crossed by a line from node4's
                    // origin along that item's vector. The crossing point is computed but only its
                    // existence is used.
                    if (this.GetChainedItem(wedgeParentRouteNode).Size.IsRectDuctType())
                    {
                        if (this.GetChainedItem(wedgeParentRouteNode).IsLapOver_Part(this.GetChainedItem(node6), 0.0, false))
                        {
                            Point point = new Point();
                            Rectangle rect = this.GetChainedItem(wedgeParentRouteNode).GetRectangle();
                            if (rect.GetCrossPoint(node4.Movement.OrignPoint, this.GetChainedItem(wedgeParentRouteNode).Vector, ref point))
                            {
                                GC.KeepAlive(this);
                                return true;
                            }
                        }
                        return false;
                    }
                    // For other sections, node6's item point is projected onto the wedge parent's
                    // item, and that result is projected back onto node6's item. The check passes
                    // only when the two projected points are near each other.
                    if (!(forwardPoint = this.GetChainedItem(wedgeParentRouteNode).Project(this.GetChainedItem(node6).Point)).IsNear(point3 = this.GetChainedItem(node6).Project(forwardPoint)))
                    {
                        return false;
                    }
                    GC.KeepAlive(this);
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// The last entry of each list forms the candidate pair, and the first start entry serves
        /// as the route. Each list needs at least two entries.
        /// </summary>
        private bool CanDeleteWedgeNode(List<ContainerNode> stargetNodes, List<ContainerNode> etargetNodes)
        {
            if ((((stargetNodes != null) && (stargetNodes.Count >= 2)) && (etargetNodes != null)) && (etargetNodes.Count >= 2))
            {
                bool canDelete = this.CanDeleteWedgeNode(stargetNodes[stargetNodes.Count - 1], etargetNodes[etargetNodes.Count - 1], stargetNodes[0]);
                GC.KeepAlive(this);
                return canDelete;
            }
            GC.KeepAlive(this);
            return false;
        }

        /// <summary>
        /// A null node counts as flat. Any connected route node whose vector has a Z component that
        /// is not near zero, for example (1, 0, 0.5), makes the node not flat.
        /// </summary>
        private bool IsFlatNode(ContainerNode node)
        {
            if (node == null)
            {
                return true;
            }
            int index;
            for (index = 0; index < (node.ParentNodeCount + node.BranchNodeCount); index++)
            {
                ContainerNode node2 = node.GetRouteNode(index);
                if ((node2 != null) && !Calc.IsNearZero(node2.Movement.Vector.Z))
                {
                    return false;
                }
            }
            GC.KeepAlive(this);
            return true;
        }

        /// <summary>
        /// A crank angle of 0 accepts any crank shape, whatever its angle.
        /// </summary>
        private bool IsCrankRoute(ContainerNode targetNode, ContainerNode routeNode, ref List<ContainerNode> nodes)
        {
            return IsCrankRoute(targetNode, routeNode, ref nodes, 0d);
        }

        /// <summary>
        /// Both nodes must have exactly two connections. nodes is assigned only when the result is
        /// true, so on false the caller's list is left as it was.
        /// </summary>
        private bool IsCrankRoute(ContainerNode targetNode, ContainerNode routeNode, ref List<ContainerNode> nodes, double crankAngle)
        {
            if (((targetNode != null) && (routeNode != null)) && (((targetNode.ParentNodeCount + targetNode.BranchNodeCount) == 2) && ((routeNode.ParentNodeCount + routeNode.BranchNodeCount) == 2)))
            {
                List<ContainerNode> nodesToCutLengthNode = null;
                if ((nodesToCutLengthNode == null) || (nodesToCutLengthNode.Count == 0))
                {
                    // The path is built from routeNode to its cut-length node. It needs at least
                    // three nodes, and every node on it must also have exactly two connections.
                    nodesToCutLengthNode = this.GetNodes_ToCutLengthNode(routeNode);
                }
                if ((nodesToCutLengthNode == null) || (nodesToCutLengthNode.Count < 3))
                {
                    GC.KeepAlive(this);
                    return false;
                }
                for (int i = 0; i < nodesToCutLengthNode.Count; i++)
                {
                    ContainerNode cutnode = nodesToCutLengthNode[i];
                    if ((cutnode.ParentNodeCount + cutnode.BranchNodeCount) != 2)
                    {
                        return false;
                    }
                }
                // From each end of the path, the route nodes on the side away from routeNode are
                // collected. The last entry of each list is the outer route node at that end.
                List<ContainerNode> routeNodes_OtherRouteNode = this.GetRouteNodes_OtherRouteNode(nodesToCutLengthNode[0], routeNode);
                List<ContainerNode> second = this.GetRouteNodes_OtherRouteNode(nodesToCutLengthNode[nodesToCutLengthNode.Count - 1], routeNode);
                if (((routeNodes_OtherRouteNode != null) && (second != null)) && ((routeNodes_OtherRouteNode.Count > 1) && (second.Count > 1)))
                {
                    ContainerNode node2 = routeNodes_OtherRouteNode[routeNodes_OtherRouteNode.Count - 1];
                    ContainerNode node3 = second[second.Count - 1];
                    Point xYVector = node2.Movement.XYVector;
                    Point that = node3.Movement.XYVector;
                    Point that3 = routeNode.Movement.XYVector;
                    Point vector = routeNode.Movement.Vector;
                    // When an outer vector is not parallel to routeNode's, yet their cross product
                    // has a unit Z near zero, the two vectors span a vertical plane. In that case
                    // routeNode's full vector replaces its plan projection in the angle test.
                    if ((!node2.Movement.Vector.IsParallel(vector) && Calc.IsNearZero(Point.Cross(node2.Movement.Vector, routeNode.Movement.Vector).UnitVector().Z))
                        || (!node3.Movement.Vector.IsParallel(routeNode.Movement.Vector) && Calc.IsNearZero(Point.Cross(node3.Movement.Vector, routeNode.Movement.Vector).UnitVector().Z)))
                    {
                        that3 = routeNode.Movement.Vector;
                    }
                    // Each end's direction runs from its second-to-last node to its last node.
                    // These two directions feed the opposing test below.
                    Point that4 = routeNodes_OtherRouteNode[routeNodes_OtherRouteNode.Count - 1].GetVector(routeNodes_OtherRouteNode[routeNodes_OtherRouteNode.Count - 2]);
                    Point p = second[second.Count - 1].GetVector(second[second.Count - 2]);
                    // Checks for a crank: the two outer runs are parallel in plan, the middle run
                    // is not parallel to them, and the two end directions give a negative
                    // ComponentsOfVector result.
                    if ((((node2 != null) && (node3 != null)) && (xYVector.IsParallel(that) && !xYVector.IsParallel(that3))) && (that4.ComponentsOfVector(p) < 0.0))
                    {
                        if (Angle.IsNear(0.0, crankAngle))
                        {
                            nodes = nodesToCutLengthNode;
                            GC.KeepAlive(this);
                            return true;
                        }
                        double turnAngle = xYVector.Angle(that3);
                        // The folded angle only has to exceed crankAngle by more than minus 0.001.
                        // For example, with crankAngle 45, a folded angle of 44.9995 passes while
                        // 44.99 fails.
                        if (Angle.ReviseHalf180(turnAngle) > (crankAngle - 0.001))
                        {
                            nodes = nodesToCutLengthNode;
                            GC.KeepAlive(this);
                            return true;
                        }
                    }
                }
                return false;
            }
            GC.KeepAlive(this);
            return false;
        }

        /// <summary>
        /// wedgeNode must be a wedge, and deleteNode must not be one and must have exactly two
        /// connections. A delete node with shape type "S" is accepted straight away.
        /// </summary>
        private bool CanDeleteNode(ContainerNode wedgeNode, ContainerNode deleteNode, List<ContainerNode> routenode)
        {
            if (((wedgeNode != null) && (deleteNode != null)) && ((routenode != null) && (routenode.Count != 0)))
            {
                if (!wedgeNode.IsWedgeNode())
                {
                    GC.KeepAlive(this);
                    return false;
                }
                if (deleteNode.IsWedgeNode())
                {
                    GC.KeepAlive(this);
                    return false;
                }
                if ((deleteNode.ParentNodeCount + deleteNode.BranchNodeCount) != 2)
                {
                    GC.KeepAlive(this);
                    return false;
                }
                if (deleteNode.Movement.ShapeType == "S")
                {
                    GC.KeepAlive(this);
                    return true;
                }
                ContainerNode wedgeParentRouteNode = wedgeNode.GetWedgeParentRouteNode();
                int index = 0;
                // The first connected route node of deleteNode that is not in routenode decides
                // the result. It fails if it is parallel to the wedge's parent route and passes
                // otherwise. If every connected route node is already listed, the result is false.
                while (index < (deleteNode.ParentNodeCount + deleteNode.BranchNodeCount))
                {
                    ContainerNode item = deleteNode.GetRouteNode(index);
                    if (!routenode.Contains(item))
                    {
                        Point vector = wedgeParentRouteNode.Movement.Vector;
                        if (item.Movement.Vector.IsParallel(vector))
                        {
                            GC.KeepAlive(this);
                            return false;
                        }
                        GC.KeepAlive(this);
                        return true;
                    }
                    index++;
                }
                return false;
            }
            GC.KeepAlive(this);
            return false;
        }

        /// <summary>
        /// Compares neighbours in adjacent index pairs (i, i + 1) for i below BranchNodeCount +
        /// ParentNodeCount - 1. For one parent and two branches, the pairs checked are (0, 1) and
        /// (1, 2); the pair (0, 2) is never compared.
        /// </summary>
        private bool CanConnectNode(ContainerNode node)
        {
            if (node != null)
            {
                int i;
                int lastParentIndex;
                bool canConnect = true;
                Point point = new Point();
                Point point2 = new Point();
                i = 0;
                lastParentIndex = node.ParentNodeCount - 1;
                while (canConnect && (i < (node.BranchNodeCount + lastParentIndex)))
                {
                    List<ContainerNode> nodesToRouteNodeOfOtherNodeSide = node.get_Node(i).GetNodesToRouteNodeOfOtherNodeSide(node);
                    // If the route node at the end of neighbour i's path has a line of near-zero
                    // length, connecting is refused at once.
                    if (!Calc.IsNearZero(nodesToRouteNodeOfOtherNodeSide[nodesToRouteNodeOfOtherNodeSide.Count - 1].Movement.GetLine().Length()))
                    {
                        if (this.GetRouteNodeVector(nodesToRouteNodeOfOtherNodeSide, ref point))
                        {
                            List<ContainerNode> nextRouteNodes = node.get_Node(i + 1).GetNodesToRouteNodeOfOtherNodeSide(node);
                            // Two neighbours whose route vectors are near each other already lead
                            // the same way, so connecting is refused.
                            if (this.GetRouteNodeVector(nextRouteNodes, ref point2) && point.IsNear(point2))
                            {
                                canConnect = false;
                            }
                        }
                    }
                    else
                    {
                        canConnect = false;
                    }
                    i++;
                    lastParentIndex = node.ParentNodeCount - 1;
                    if (i >= (node.BranchNodeCount + lastParentIndex))
                    {
                        break;
                    }
                }
                GC.KeepAlive(this);
                return canConnect;
            }
            return false;
        }

        /// <summary>
        /// Refuses when any neighbour's route vector is near the given vector. Neighbours whose
        /// route vector cannot be computed are ignored.
        /// </summary>
        private bool CanConnectNode(ContainerNode node, Point vector)
        {
            if (node != null)
            {
                int index = 0;
                bool canConnect = true;
                for (index = 0; canConnect && (index < (node.ParentNodeCount + node.BranchNodeCount)); index++)
                {
                    Point point2 = new Point();
                    List<ContainerNode> nodesToRouteNodeOfOtherNodeSide = node.get_Node(index).GetNodesToRouteNodeOfOtherNodeSide(node);
                    if (this.GetRouteNodeVector(nodesToRouteNodeOfOtherNodeSide, ref point2))
                    {
                        canConnect = vector.IsNear(point2) ? false : canConnect;
                    }
                }
                GC.KeepAlive(this);
                return canConnect;
            }
            return false;
        }

        /// <summary>
        /// Neither node may be a wedge. A zero ID on either node accepts at once, before the turn
        /// and shape tests. Both nodes must be able to turn, and shape types "S" and "S(S)" are
        /// refused on either side.
        /// </summary>
        private bool CanConnectNode(ContainerNode node0, Point vector0, ContainerNode node1, Point vector1)
        {
            if (((node0 != null) && (node1 != null)) && (!node0.IsWedgeNode() && !node1.IsWedgeNode()))
            {
                if ((node0.ID == 0) || (node1.ID == 0))
                {
                    GC.KeepAlive(this);
                    return true;
                }
                if (!(node0.Movement.CanTurn() && node1.Movement.CanTurn()))
                {
                    GC.KeepAlive(this);
                    return false;
                }
                if ((node0.Movement.ShapeType == "S") || (node0.Movement.ShapeType == "S(S)"))
                {
                    GC.KeepAlive(this);
                    return false;
                }
                if ((node1.Movement.ShapeType == "S") || (node1.Movement.ShapeType == "S(S)"))
                {
                    GC.KeepAlive(this);
                    return false;
                }
                bool canConnect = true;
                // Each route vector of node0 that is neither parallel to vector0 nor near vector1
                // would arrive at node1. node1 must not already have a neighbour with that vector,
                // and the loop stops at the first conflict.
                for (int index = 0; canConnect && (index < (node0.ParentNodeCount + node0.BranchNodeCount)); index++)
                {
                    Point point = new Point();
                    List<ContainerNode> nodesToRouteNodeOfOtherNodeSide = node0.get_Node(index).GetNodesToRouteNodeOfOtherNodeSide(node0);
                    if (this.GetRouteNodeVector(nodesToRouteNodeOfOtherNodeSide, ref point) && (!point.IsParallel(vector0) && !point.IsNear(vector1)))
                    {
                        canConnect = this.CanConnectNode(node1, point);
                    }
                }
                return canConnect;
            }
            return false;
        }

        private bool CanConnectNode(ContainerNode node, ContainerNode deletenode, ContainerNode deleteroutenode)
        {
            if (((node != null) && (deletenode != null)) && (deleteroutenode != null))
            {
                Point point;
                // Both vectors are measured from the same deleted route node, one toward node and
                // one toward deletenode.
                Point point2 = this.GetRouteNodeVector(node, deleteroutenode);
                point = this.GetRouteNodeVector(deletenode, deleteroutenode);
                return this.CanConnectNode(node, point2, deletenode, point);
            }
            return false;
        }

        private bool CanConnectNode(List<ContainerNode> nodelist, List<ContainerNode> deletenodelist)
        {
            if (((nodelist != null) && (deletenodelist != null)) && ((nodelist.Count >= 2) && (deletenodelist.Count >= 2)))
            {
                int nodeIndex = 0;
                int deleteNodeIndex = 0;
                // When the first entry of nodelist is a route node, the last entry of both lists
                // is used as the node. Otherwise the first entry of both lists is used. Only
                // nodelist's first entry decides this choice.
                if (nodelist[0].Movement.IsRoute())
                {
                    nodeIndex = nodelist.Count - 1;
                    deleteNodeIndex = deletenodelist.Count - 1;
                }
                Point point = new Point();
                Point point2 = new Point();
                if (this.GetRouteNodeVector(nodelist, ref point) && this.GetRouteNodeVector(deletenodelist, ref point2))
                {
                    bool canConnect = this.CanConnectNode(nodelist[nodeIndex], point, deletenodelist[deleteNodeIndex], point2);
                    GC.KeepAlive(this);
                    return canConnect;
                }
                return false;
            }
            GC.KeepAlive(this);
            return false;
        }

        /// <summary>
        /// Measures how far the first node's origin lies from the end of the last node's vector
        /// line. The start of the lower line is used when the last node IsParent of the
        /// second-to-last, and the end of the upper line otherwise. A gap above 0.02 returns true:
        /// for example, 0.03 gives true and 0.01 gives false.
        /// </summary>
        private bool IsNoOrignRoute(List<ContainerNode> nodelist)
        {
            if ((nodelist != null) && (nodelist.Count > 1))
            {
                Point point = Point.Empty;
                if (nodelist[nodelist.Count - 1].IsParent(nodelist[nodelist.Count - 2]))
                {
                    Line lowerVectorLine = nodelist[nodelist.Count - 1].Movement.GetLowerVectorLine();
                    point = nodelist[0].Movement.OrignPoint - lowerVectorLine.S;
                }
                else
                {
                    Line upperVectorLine = nodelist[nodelist.Count - 1].Movement.GetUpperVectorLine();
                    point = nodelist[0].Movement.OrignPoint - upperVectorLine.E;
                }
                if (!Calc.IsNearZero(point.Length(), 0.02))
                {
                    GC.KeepAlive(this);
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// The purpose is read from the root node held in this.nodes. With no root node, or no
        /// Purpose found for its PurposeID, the result defaults to true.
        /// </summary>
        private bool IsElPurpose()
        {
            ContainerNode node;
            if ((node = this.nodes) == null)
            {
                return true;
            }
            Purpose purpose = base.FindEntity(node.PurposeID) as Purpose;
            if (purpose == null)
            {
                GC.KeepAlive(this);
                return true;
            }
            bool isElectric = purpose.IsElectric();
            GC.KeepAlive(this);
            return isElectric;
        }

        /// <summary>
        /// Same lookup as IsElPurpose, and a missing root node or purpose also defaults to true.
        /// </summary>
        private bool IsDuctPurpose()
        {
            ContainerNode node;
            if ((node = this.nodes) == null)
            {
                return true;
            }
            Purpose purpose = base.FindEntity(node.PurposeID) as Purpose;
            if (purpose == null)
            {
                GC.KeepAlive(this);
                return true;
            }
            bool isDuct = purpose.IsDuct();
            GC.KeepAlive(this);
            return isDuct;
        }

        /// <summary>
        /// Equal subset IDs return true without any lookup. The given subset is reused for
        /// whichever node it matches. The result is false only when both subsets are found, both
        /// have pipes, and their first pipes' AssemblyPath values differ.
        /// </summary>
        private bool IsSamePipeMaterial(ContainerNode node0, ContainerNode node1, PartsSubSet subset)
        {
            if (node0.PartsSubSetID != node1.PartsSubSetID)
            {
                PartsSubSet set = subset;
                PartsSubSet set2 = subset;
                if ((subset == null) || (subset.ID != node0.PartsSubSetID))
                {
                    set = base.FindEntity(node0.PartsSubSetID) as PartsSubSet;
                }
                if ((subset == null) || (subset.ID != node1.PartsSubSetID))
                {
                    set2 = base.FindEntity(node1.PartsSubSetID) as PartsSubSet;
                }
                if (((set != null) && (set2 != null)) && (((set.Pipes.Count > 0) && (set2.Pipes.Count > 0)) && (set.Pipes[0].AssemblyPath != set2.Pipes[0].AssemblyPath)))
                {
                    GC.KeepAlive(this);
                    return false;
                }
            }
            return true;
        }
    }
}
