/*
 * Reshapes a facility route around one node after it is moved or a route is added. It tests
 * whether the fittings at the node overlap, inserts intermediate nodes, shifts nodes by
 * locked-flange or set-back vectors, and re-intersects branch routes with height adjustment. Most
 * paths rebuild a node's joint and notch through FindPartsSubSet and CreateJointAndNotch, then
 * mark the node with a ContainerNode.WorkFlag value so later remake passes can find it. The
 * LockedFlangeMove overloads either reach the four-argument form or move a node directly. The
 * SlideNode overloads funnel into the list form, which gathers each affected node once before
 * moving any of them.
 */
using System;
using System.Collections.Generic;
using ValleLia.Drawing;
using ValleLia.Entities.FacilityItems;
using ValleLia.Math;

namespace ValleLia.Entities.Facility
{
    public partial class Container : SystemEntity, IMove, IFireCompartmentRoute
    {
        /// <summary>
        /// Inserts nodes between node and the end of the branch route when the fittings on the two
        /// routes neither keep their shape nor overlap, and returns them in route order. An empty
        /// list means nothing was inserted; this also happens when either route has fewer than two
        /// nodes or a chained item is null. With an El kink the result is the El node, its route
        /// node when found, then the between node; otherwise it holds only the between node.
        /// </summary>
        private List<ContainerNode> BetweenNodeWithElectricAndCreateJointAndNotch(ContainerNode node, List<ContainerNode> branchroutenode, List<ContainerNode> parentroutenode, bool addRoute, double addRouteAngle)
        {
            List<ContainerNode> routenodeContainerNode;
            ContainerNode betweenNodeBetweenNodeContainerNode;
            ContainerNode routenodeBetweenNodeContainerNode;
            var betweenNode = new List<ContainerNode>();
            if (branchroutenode is object && branchroutenode.Count > 1 && parentroutenode is object && parentroutenode.Count > 1)
            {
                // Both routes are read from their last node, the one next to node; a null chained
                // item on either side ends the method with an empty list.
                var parentRouteChainedItem = GetChainedItem(parentroutenode[parentroutenode.Count - 1]);
                var branchRouteChainedItem = GetChainedItem(branchroutenode[branchroutenode.Count - 1]);
                if (parentRouteChainedItem is object && branchRouteChainedItem is object)
                {
                    // When a route's end node lies on node's branch side, its chained item's point
                    // is moved to the end of that node's upper line, so the shape and overlap
                    // tests below use that point.
                    if (parentroutenode[parentroutenode.Count - 1].IsBranchSide(node))
                    {
                        parentRouteChainedItem.Point = parentroutenode[parentroutenode.Count - 1].Movement.GetUpperLine().E;
                    }

                    if (branchroutenode[branchroutenode.Count - 1].IsBranchSide(node))
                    {
                        branchRouteChainedItem.Point = branchroutenode[branchroutenode.Count - 1].Movement.GetUpperLine().E;
                    }

                    node.FlagOr = ContainerNode.WorkFlag.RemakePoint;
                    // b45 is true only for a 180-degree added route and is passed as the rotation
                    // flag of IsShapeKeepNode.
                    var b45 = addRouteAngle == 180d;
                    if (!IsShapeKeepNode(node, parentRouteChainedItem, branchRouteChainedItem, b45))
                    {
                        // tf is true when no route is being added or the added route is at 180
                        // degrees; for example, addRoute true with 90 degrees gives false.
                        var tf = !addRoute || addRouteAngle == 180d;
                        if (!IsLapOver(parentRouteChainedItem, branchRouteChainedItem, tf))
                        {
                            var betweenNodeContainerNode = BetweenNode(node, branchroutenode, new List<ContainerNode>());
                            if (betweenNodeContainerNode is object)
                            {
                                betweenNode.Add(betweenNodeContainerNode);
                                // RemakeShape is set only once a between node exists; RemakePoint
                                // was set earlier for every call that got past the chained-item
                                // check.
                                node.FlagOr = ContainerNode.WorkFlag.RemakeShape;
                                ContainerNode routenodeBetweenNodeContainerNode0;
                                // This is the route node joining node to the new between node;
                                // when none is found, the El and rotation steps are skipped but
                                // both joints are still rebuilt below.
                                routenodeBetweenNodeContainerNode0 = GetBetweenRouteNode(node, betweenNodeContainerNode);
                                if (routenodeBetweenNodeContainerNode0 is object)
                                {
                                    var betweenRouteChainedItem = GetChainedItem(routenodeBetweenNodeContainerNode0);
                                    betweenNodeBetweenNodeContainerNode = null;
                                    // If the parent fitting and the new route form an El kink, an
                                    // El node sized by the parent's size category is placed
                                    // between node and the branch end, and it and its route node
                                    // go ahead of the between node in the result.
                                    if (parentRouteChainedItem.IsElKink(betweenRouteChainedItem))
                                    {
                                        var size = parentRouteChainedItem.Size;
                                        int argn0 = branchroutenode.Count - 1;
                                        betweenNodeBetweenNodeContainerNode = ElBetweenNode(node, betweenNodeContainerNode, branchroutenode[argn0], size.Category);
                                        if (betweenNodeBetweenNodeContainerNode is object)
                                        {
                                            routenodeBetweenNodeContainerNode = GetBetweenRouteNode(betweenNodeBetweenNodeContainerNode, node);
                                            if (routenodeBetweenNodeContainerNode is object)
                                            {
                                                betweenNode.Insert(0, routenodeBetweenNodeContainerNode);
                                            }

                                            betweenNode.Insert(0, betweenNodeBetweenNodeContainerNode);
                                        }
                                    }

                                    // Rotation happens only for an added route whose angle is
                                    // above zero and at most 80 degrees; for example, 45 proceeds,
                                    // while 90, 180 or a near-zero angle skip it.
                                    if (!(addRoute == false || addRouteAngle > 80d || Calc.IsNearZero(addRouteAngle)))
                                    {
                                        // The rotation path starts from the El node when one was
                                        // created, otherwise from node itself, and runs through
                                        // their route node to the between node.
                                        routenodeBetweenNodeContainerNode0 = betweenNodeBetweenNodeContainerNode;
                                        if (betweenNodeBetweenNodeContainerNode == null)
                                        {
                                            routenodeBetweenNodeContainerNode0 = node;
                                        }

                                        var routeNodeContainerNode = GetBetweenRouteNode(betweenNodeContainerNode, routenodeBetweenNodeContainerNode0);
                                        if (routeNodeContainerNode is object)
                                        {
                                            routenodeContainerNode = new List<ContainerNode>();
                                            routenodeContainerNode.Add(routenodeBetweenNodeContainerNode0);
                                            routenodeContainerNode.Add(routeNodeContainerNode);
                                            routenodeContainerNode.Add(betweenNodeContainerNode);
                                            // The node given first to Rotate45Node is chosen like
                                            // this: a junction with more than two connections is
                                            // preferred over a plain two-connection node.
                                            // Otherwise node comes first when an El was inserted
                                            // or the branch end is on a remake move, and the
                                            // between node comes first in the remaining case.
                                            if (betweenNodeContainerNode.ParentNodeCount + betweenNodeContainerNode.BranchNodeCount > 2 && node.ParentNodeCount + node.BranchNodeCount == 2)
                                            {
                                                Rotate45Node(betweenNodeContainerNode, routenodeContainerNode, node, addRouteAngle, false);
                                            }
                                            else if (node.ParentNodeCount + node.BranchNodeCount > 2 && betweenNodeContainerNode.ParentNodeCount + betweenNodeContainerNode.BranchNodeCount == 2)
                                            {
                                                Rotate45Node(node, routenodeContainerNode, betweenNodeContainerNode, addRouteAngle, false);
                                            }
                                            else if (betweenNodeBetweenNodeContainerNode is object)
                                            {
                                                Rotate45Node(node, routenodeContainerNode, betweenNodeContainerNode, addRouteAngle, false);
                                            }
                                            else if (branchroutenode[branchroutenode.Count - 1].IsOnRemakeMove())
                                            {
                                                Rotate45Node(node, routenodeContainerNode, betweenNodeContainerNode, addRouteAngle, false);
                                            }
                                            else
                                            {
                                                Rotate45Node(betweenNodeContainerNode, routenodeContainerNode, node, addRouteAngle, false);
                                            }
                                        }
                                    }
                                }

                                // The parts subset found for node is passed into the second
                                // FindPartsSubSet call; each node is flagged Remake only after its
                                // joint and notch are rebuilt.
                                PartsSubSet partsSubSet = null;
                                partsSubSet = FindPartsSubSet(node, partsSubSet);
                                CreateJointAndNotch(node, partsSubSet, 0, null);
                                node.Flag = ContainerNode.WorkFlag.Remake;
                                partsSubSet = FindPartsSubSet(betweenNodeContainerNode, partsSubSet);
                                CreateJointAndNotch(betweenNodeContainerNode, partsSubSet, 0, null);
                                betweenNodeContainerNode.Flag = ContainerNode.WorkFlag.Remake;
                            }
                        }
                    }
                }
            }

            // GC.KeepAlive(this) only keeps this instance reachable up to this point; it does not
            // affect the returned list.
            GC.KeepAlive(this);
            return betweenNode;
        }

        /// <summary>
        /// Decides whether the fittings at node overlap when a rectangular duct or an electric
        /// busduct is involved, and rebuilds the node's joint and notch on the paths that test or
        /// accept an overlap. Once a facility parameter is found, the geometric tests are skipped
        /// and the parameter settles the rect duct result; only the busduct S(H) check can still
        /// override it.
        /// </summary>
        private bool IsLapOverRectDuct(ContainerNode node, ChainedItem item0, ChainedItem item1, bool addRoute, double addRouteAngle, bool useDefkey)
        {
            var isLapOver = false;
            PartsSubSet partsSubSet;
            string psParameter = null;
            var isRote = false;
            // Only a two-connection node that is not a chip takes the parameter path; its joint is
            // rebuilt before the facility entity is looked up.
            if (node.ParentNodeCount + node.BranchNodeCount == 2 && !node.Movement.IsChip())
            {
                if (item0.Size.IsRectDuctCategory() || item1.Size.IsRectDuctCategory())
                {
                    partsSubSet = null;
                    partsSubSet = FindPartsSubSet(node, partsSubSet);
                    CreateJointAndNotch(node, partsSubSet, 0, null);
                    node.Flag = ContainerNode.WorkFlag.Remake;
                    FacilityEntity facilityEntity = FindFacilityEntity(node);
                    if (facilityEntity is object)
                    {
                        // The default key is used unless useDefkey is false and an angle is given;
                        // for example, useDefkey false with 90 degrees reads NGParts, while
                        // useDefkey true or an angle of 0 reads NGParts_Default.
                        var parameterKey = "NGParts_Default";
                        if (useDefkey == false && addRouteAngle != 0d)
                        {
                            parameterKey = "NGParts";
                        }

                        psParameter = null;
                        if (facilityEntity.GetParameter(parameterKey, ref psParameter))
                        {
                            // Finding the parameter sets isRote, which stops the geometric checks
                            // below from running even when isLapOver stays false.
                            isRote = true;
                            // When no route is added or the added route is at 180 degrees, overlap
                            // is assumed unless the parameter converts to true. A value
                            // StringConvert reads as true gives false; one it reads as false gives
                            // true.
                            if (addRoute == false || addRouteAngle == 180d)
                            {
                                isLapOver = true;
                                if (StringConvert.ToBoolean(psParameter))
                                {
                                    isLapOver = false;
                                }
                            }
                        }
                    }
                }
            }

            // A two-connection node between electric busduct items, with a matching chained item
            // and shape S(H), is reported as overlapping at once, whatever the parameter path
            // decided.
            if (node.ParentNodeCount + node.BranchNodeCount == 2)
            {
                if (item0.Size.IsElBusductCategory() || item1.Size.IsElBusductCategory())
                {
                    if (IsMatchChainedItem(node, null))
                    {
                        var shapeType = "S(H)";
                        if (node.ShapeType == shapeType)
                        {
                            isLapOver = true;
                            GC.KeepAlive(this);
                            return isLapOver;
                        }
                    }
                }
            }

            // This block runs only when neither the parameter nor the busduct check decided; a
            // kept shape returns true without rebuilding the joint.
            if (!(isLapOver | isRote))
            {
                var addRotationAngle = addRouteAngle == 180d;
                if (IsShapeKeepNode(node, item0, item1, addRotationAngle))
                {
                    return true;
                }

                // Plan mode uses the plan overlap test unless item0 is electric. Otherwise the
                // part test runs with tf1 of 1 for a rect duct with no added route or a 180-degree
                // one, and 0 in every other case.
                if (Application.PlanMode && !item0.Size.IsElCategory())
                {
                    isLapOver = item0.IsLapOver_Plan(item1);
                }
                else
                {
                    var tf1 = 0d;
                    if (item0.Size.IsRectDuctCategory() || item1.Size.IsRectDuctCategory())
                    {
                        if (addRoute == false || addRouteAngle == 180d)
                        {
                            tf1 = 1d;
                        }
                    }

                    isLapOver = item0.IsLapOver_Part(item1, tf1);
                }

                // Only a positive geometric result rebuilds the joint and notch and flags the node
                // Remake.
                if (isLapOver)
                {
                    partsSubSet = null;
                    partsSubSet = FindPartsSubSet(node, partsSubSet);
                    CreateJointAndNotch(node, partsSubSet, 0, null);
                    node.Flag = ContainerNode.WorkFlag.Remake;
                }
            }

            GC.KeepAlive(this);
            return isLapOver;
        }

        /// <summary>
        /// Overlap test for items that are not rectangular ducts. It defaults to true, and only a
        /// two-connection node with a matching chained item of shape S(H) keeps that default
        /// without a geometric test; every other node uses IsLapOver_Part with tf1 of 0.
        /// </summary>
        private bool IsLapOverUnRectDuct(ContainerNode node, ChainedItem item0, ChainedItem item1)
        {
            bool IsLapOverRet = true;
            PartsSubSet partsSubSet;
            if (node.ParentNodeCount + node.BranchNodeCount == 2)
            {
                partsSubSet = null;
                partsSubSet = FindPartsSubSet(node, partsSubSet);
                // The origin point is saved before CreateJoint and written back after it, so the
                // node ends where it started. Unlike the rect duct path, no notch is created here
                // and no work flag is set.
                Point point1 = node.Movement.OrignPoint;
                CreateJoint(node, partsSubSet, 0, null);
                node.Movement.Set(point1);
                var text1 = "S(H)";
                if (!(IsMatchChainedItem(node, null) && node.ShapeType == text1))
                {
                    IsLapOverRet = item0.IsLapOver_Part(item1, 0d);
                }
            }
            else
            {
                IsLapOverRet = item0.IsLapOver_Part(item1, 0d);
            }

            GC.KeepAlive(this);
            return IsLapOverRet;
        }

        /// <summary>
        /// Moves node0 through node1 by the locked-flange vector taken from whichever of routenode0
        /// and routenode1 is not on a remake move, provided exactly one of them is. Returns true
        /// once something moves. Returns false when both or neither are on a remake move, when the
        /// vector is near zero, or when no route node joins two distinct nodes.
        /// </summary>
        private bool LockedFlangeMove(ContainerNode node0, ContainerNode routenode0, ContainerNode node1, ContainerNode routenode1)
        {
            List<ContainerNode> nodecontainerNode0;
            List<ContainerNode> nodecontainerNode1;
            int argi1;
            var vector = new Point(0d, 0d, 0d);
            ContainerNode pBtoSConNode;
            if (routenode0.IsOnRemakeMove() && !routenode1.IsOnRemakeMove())
            {
                // The vector is measured against the node just before routenode1 on one of node1's
                // routes: each route is scanned, and a route with more than two nodes that ends at
                // routenode1 supplies its second-to-last node. node1 itself is used when none
                // matches, and the last match wins if several do.
                ContainerNode containerNode1 = node1;
                int argi2 = 0;
                if (0 < node1.ParentNodeCount + node1.BranchNodeCount)
                {
                    do
                    {
                        nodecontainerNode1 = node1.GetNodesToRouteNode(argi2);
                        if (nodecontainerNode1 is object && nodecontainerNode1.Count > 2 && ReferenceEquals(nodecontainerNode1[nodecontainerNode1.Count - 1], routenode1))
                        {
                            containerNode1 = nodecontainerNode1[nodecontainerNode1.Count - 2];
                        }

                        argi2 = argi2 + 1;
                    }
                    while (argi2 < node1.ParentNodeCount + node1.BranchNodeCount);
                }

                vector = GetLockedFlangeVector(routenode1, containerNode1);
            }
            else if (routenode0.IsOnRemakeMove() == false && routenode1.IsOnRemakeMove())
            {
                // This is the same search mirrored for node0, used when only routenode1 is on a
                // remake move.
                ContainerNode containerNode0 = node0;
                argi1 = 0;
                if (0 < node0.ParentNodeCount + node0.BranchNodeCount)
                {
                    do
                    {
                        nodecontainerNode0 = node0.GetNodesToRouteNode(argi1);
                        if (nodecontainerNode0 is object && nodecontainerNode0.Count > 2 && ReferenceEquals(nodecontainerNode0[nodecontainerNode0.Count - 1], routenode0))
                        {
                            containerNode0 = nodecontainerNode0[nodecontainerNode0.Count - 2];
                        }

                        argi1 = argi1 + 1;
                    }
                    while (argi1 < node0.ParentNodeCount + node0.BranchNodeCount);
                }

                vector = GetLockedFlangeVector(routenode0, containerNode0);
            }

            if (!vector.IsNear())
            {
                // A single node is moved and trimmed directly; two distinct nodes slide together
                // with the route node between them.
                if (ReferenceEquals(node0, node1))
                {
                    MoveNode(node0, vector);
                    TrimNode(node0);
                    return true;
                }
                else
                {
                    pBtoSConNode = GetBetweenRouteNode(node0, node1);
                    if (pBtoSConNode is object)
                    {
                        SlideNode(pBtoSConNode, node0, node1, vector);
                        return true;
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Applies the locked-flange move to a two-connection node whose two route nodes run
        /// parallel, passing the node as both ends. Its joint and notch are rebuilt with no parts
        /// subset and it is flagged Remake before the move; any other node returns false untouched.
        /// </summary>
        private bool LockedFlangeMove(ContainerNode node)
        {
            if (node is object && node.ParentNodeCount + node.BranchNodeCount == 2)
            {
                ContainerNode p0, p1;
                p0 = node.GetRouteNode(0);
                p1 = node.GetRouteNode(1);
                if (p0 is object && p1 is object)
                {
                    Point p10;
                    Point p00;
                    p10 = p1.Movement.Vector;
                    p00 = p0.Movement.Vector;
                    if (p00.IsParallel(p10))
                    {
                        CreateJointAndNotch(node, null, 0, null);
                        node.Flag = ContainerNode.WorkFlag.Remake;
                        GC.KeepAlive(this);
                        return LockedFlangeMove(node, p0, node, p1);
                    }
                }

                return false;
            }

            GC.KeepAlive(this);
            return false;
        }

        /// <summary>
        /// Moves an S-shaped node by the locked-flange vector of the route node on its other side
        /// from routenode, then trims it. Returns false for other shapes, for null arguments, when
        /// there is no other route node, or when the vector is near zero.
        /// </summary>
        private bool LockedFlangeMove(ContainerNode node, ContainerNode routenode)
        {
            if (node is object && routenode is object)
            {
                if (node.IsShapeS())
                {
                    var routenode_OtherRouteNode = GetRouteNode_OtherRouteNode(node, routenode);
                    if (routenode_OtherRouteNode is object)
                    {
                        Point vectorLocked = GetLockedFlangeVector(routenode_OtherRouteNode, node);
                        if (!vectorLocked.IsNear())
                        {
                            MoveNode(node, vectorLocked);
                            TrimNode(node);
                            return true;
                        }
                    }
                }

                return false;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Picks from routenodes the entry that is a branch or parent of node, the last such entry
        /// if several are, and applies the single-route move; with no match the base node stays
        /// null and the result is false.
        /// </summary>
        private bool LockedFlangeMove(ContainerNode node, List<ContainerNode> routenodes)
        {
            if (node is object && routenodes is object && routenodes.Count != 0)
            {
                ContainerNode pBaseNode = null;
                int i;
                i = 0;
                if (0 < routenodes.Count)
                {
                    do
                    {
                        if (routenodes[i].IsBranchOrParent(node))
                        {
                            pBaseNode = routenodes[i];
                        }

                        i = i + 1;
                    }
                    while (i < routenodes.Count);
                }

                GC.KeepAlive(this);
                return LockedFlangeMove(node, pBaseNode);
            }
            else
            {
                GC.KeepAlive(this);
                return false;
            }
        }

        /// <summary>
        /// Moves by a set-back vector only when exactly one side has one. vector is kept when only
        /// it is non-zero and replaced by vector1 when only that is non-zero; when both or neither
        /// are non-zero it is set to Point.Empty.
        /// </summary>
        private void SetBackNodeAndMove(ContainerNode node0, ContainerNode routenode0, ContainerNode node1, ContainerNode routenode1)
        {
            Point vector = SetBackNode(routenode0, node0, true, null);
            Point vector1 = SetBackNode(routenode1, node1, true, null);
            if (vector.IsNear() && !vector1.IsNear())
            {
                vector = vector1;
            }
            else if (vector.IsNear() || !vector1.IsNear())
            {
                vector = Point.Empty;
            }

            // As in the locked-flange move, a single node is moved and trimmed, while two distinct
            // nodes slide with the route node between them; nothing moves when no route node joins
            // them.
            if (vector.IsNear() == false)
            {
                if (node0 == node1)
                {
                    MoveNode(node0, vector);
                    TrimNode(node0);
                }
                else
                {
                    var routenode = GetBetweenRouteNode(node0, node1);
                    if (routenode is object)
                    {
                        SlideNode(routenode, node0, node1, vector);
                    }
                }
            }
        }

        /// <summary>
        /// Moves the route nodes, both end nodes and the notch nodes around each end by moveVector,
        /// then trims the two ends. A near-zero vector, a null or empty route list, or a null end
        /// node leaves everything as it was.
        /// </summary>
        private void SlideNode(List<ContainerNode> routenodes, ContainerNode lowerNode, ContainerNode upperNode, Point moveVector)
        {
            if (moveVector.IsNear() == true)
            {
                GC.KeepAlive(this);
            }
            else if (routenodes is object && routenodes.Count != 0 && lowerNode is object && upperNode is object)
            {
                // A copy is built so the caller's list is not changed. Each node is added once, so
                // a node that is both a route node and a notch neighbour moves by the vector once,
                // not twice.
                var routenodeName = new List<ContainerNode>();
                routenodeName.AddRange(routenodes);
                if (routenodeName.Contains(lowerNode) == false)
                {
                    routenodeName.Add(lowerNode);
                }

                if (routenodeName.Contains(upperNode) == false)
                {
                    routenodeName.Add(upperNode);
                }

                List<ContainerNode> routenodesUpperNode;
                List<ContainerNode> routenodesLowerNode = lowerNode.GetAroundNotchNodes();
                if (routenodesLowerNode is object && routenodesLowerNode.Count > 0)
                {
                    foreach (var routenodeWithType in routenodesLowerNode)
                    {
                        if (routenodeName.Contains(routenodeWithType) == false)
                        {
                            routenodeName.Add(routenodeWithType);
                        }
                    }
                }

                routenodesUpperNode = upperNode.GetAroundNotchNodes();
                if (routenodesUpperNode is object && routenodesUpperNode.Count > 0)
                {
                    foreach (var routenodeWithType in routenodesUpperNode)
                    {
                        if (routenodeName.Contains(routenodeWithType) == false)
                        {
                            routenodeName.Add(routenodeWithType);
                        }
                    }
                }

                // Every collected node is moved before either end is trimmed, so the trims run on
                // the moved positions.
                foreach (ContainerNode routenodeWithType in routenodeName)
                    MoveNode(routenodeWithType, moveVector);
                TrimNode(lowerNode);
                TrimNode(upperNode);
            }
            else
            {
                GC.KeepAlive(this);
            }
        }

        private void SlideNode(ContainerNode routenode, ContainerNode lowerNode, ContainerNode upperNode, Point moveVector)
        {
            if (routenode is object)
            {
                var routenodeName = new List<ContainerNode>();
                routenodeName.Add(routenode);
                SlideNode(routenodeName, lowerNode, upperNode, moveVector);
            }
        }

        /// <summary>
        /// Slides one route node together with the main nodes on its parent and branch sides, which
        /// serve as the lower and upper ends.
        /// </summary>
        private void SlideNode(ContainerNode routenode, Point moveVector)
        {
            if (routenode is object)
            {
                SlideNode(routenode, routenode.GetMainNodeOfParentSide(), routenode.GetMainNodeOfBranchSide(), moveVector);
                GC.KeepAlive(this);
            }
        }

        /// <summary>
        /// Picks a base route at node and snaps node onto it, then intersects each later branch
        /// route with the base, trims both to the crossing and adjusts heights where drop asks for
        /// it. On return, routenode0 holds the base route and straightroutenode the last branch
        /// that did not cross. maxroutenode holds the branch whose crossing set the base end, and
        /// minroutenode the branch crossing farthest behind that end or the max it displaced.
        /// Returns false, after only trimming node, when no route of two or more nodes is found.
        /// </summary>
        private bool GetRouteAndHeightAdjust(ContainerNode node, PointArray points, Point drop, Viewport viewport,
                                            ref List<ContainerNode> routenode0, ref List<ContainerNode> straightroutenode, ref List<ContainerNode> maxroutenode,
                                            ref List<ContainerNode> minroutenode)
        {
            double routeLength = default;
            int indexstraight = default;
            // All four lists are replaced with new empty ones first, so even the early false
            // return gives the caller no stale results.
            routenode0 = new List<ContainerNode>();
            straightroutenode = new List<ContainerNode>();
            maxroutenode = new List<ContainerNode>();
            minroutenode = new List<ContainerNode>();
            if (node is null)
            {
                return false;
            }

            // The parent route is tried first, then branches in order until one yields two or more
            // nodes. branchNo ends just past that branch, or at 0 when the parent route was used,
            // so the later loop only visits branches after the base.
            if (node.Parent is object)
            {
                routenode0 = GetRouteListForShapeTypeMatchNo(node, node.Parent, node.PortNo.Parent);
            }

            var branchNo = 0;
            while (branchNo < node.BranchNodeCount)
            {
                if (routenode0 is object && routenode0.Count >= 2)
                {
                    break;
                }

                routenode0 = GetRouteListForShapeTypeMatchNo(node, node.get_Branch(branchNo), node.PortNo[branchNo]);
                branchNo = branchNo + 1;
            }

            if (routenode0 is null || routenode0.Count < 2)
            {
                TrimNode(node);
                return false;
            }

            var baseLine = default(Line);
            var baseVector = default(Point);
            GetLineAndVectorForRoute(routenode0, true, ref baseLine, ref baseVector);
            // node is projected onto the base line as seen in viewport, and the base route's last
            // segment is trimmed to end there.
            node.Movement.Set(GetOnLinePointForViewport(node.Movement.OrignPoint, baseLine, viewport));
            TrimNode(routenode0[routenode0.Count - 1], routenode0[routenode0.Count - 2], node.Movement.OrignPoint);

            // isTilt is false for a step-matched node whose surroundings cannot tilt. For a node
            // on a remake move, the base route's end node and drop decide; otherwise it stays
            // true.
            var isTilt = true;
            if (node.IsShapeMatchStep() && node.CanTilt_AroundRouteNode() == false)
            {
                isTilt = false;
            }
            else if (node.IsOnRemakeMove_AroundRouteNode())
            {
                isTilt = IsTiltCheckRoute(routenode0[routenode0.Count - 1], drop);
            }

            // The original base direction is kept here because baseLine.E is moved onto crossing
            // points later in the loop.
            Point baseLineVector = baseLine.Vector;
            var pointIndex = 0;
            // The loop stops at the first null branch. pointIndex advances only for branches whose
            // end node is a route, and a branch with no matching entry in points gets the zero
            // point.
            while (node.get_Branch(branchNo) is object)
            {
                var branchroutenode = GetRouteListForShapeTypeMatchNo(node, node.get_Branch(branchNo), node.PortNo[branchNo]);
                if (branchroutenode is object && branchroutenode.Count > 1)
                {
                    var branchLine = default(Line);
                    var branchVector = default(Point);
                    GetLineAndVectorForRoute(branchroutenode, true, ref branchLine, ref branchVector);
                    var isBranchTilt = true;
                    if (node.IsShapeMatchStep() && node.CanTilt_AroundRouteNode() == false)
                    {
                        isBranchTilt = false;
                    }
                    else if (node.IsOnRemakeMove_AroundRouteNode())
                    {
                        isBranchTilt = IsTiltCheckRoute(branchroutenode[branchroutenode.Count - 1], drop);
                    }

                    var crossLine = default(Line);
                    // Both rays are extended 100 units from the line ends before intersecting.
                    // crossLine.S lies on the base side and crossLine.E on the branch side; a
                    // failed intersection marks the branch as straight.
                    if (GetRouteCrossPoint(baseLine.E, baseLine.E + baseVector * 100d, isTilt, branchLine.S, branchLine.S + branchVector * 100d, isBranchTilt, ref crossLine))
                    {
                        var isZeroLength = false;
                        var isInversion = false;
                        // These trims are provisional: they let the inversion and zero-length
                        // checks read the segments at the crossing, and both ends are restored to
                        // branchLine.S and baseLine.E right after.
                        TrimNode(branchroutenode[branchroutenode.Count - 1], branchroutenode[branchroutenode.Count - 2], crossLine.E);
                        TrimNode(routenode0[routenode0.Count - 1], routenode0[routenode0.Count - 2], crossLine.S);
                        // When the crossing is a single point, the directions from it to each
                        // original line end are compared. Within 2 degrees, both ends lie on the
                        // same side of the crossing, and an end node whose movement reports
                        // inversion marks the branch as inverted, which skips all trimming and
                        // height work for it.
                        if (crossLine.E.IsNear(crossLine.S))
                        {
                            // If a line end coincides with the crossing, its route vector is used,
                            // since a zero-length difference has no direction.
                            Point baseDirection = baseVector;
                            if (!baseLine.E.IsNear(crossLine.E))
                            {
                                baseDirection = (baseLine.E - crossLine.E).UnitVector();
                            }

                            Point branchDirection = branchVector;
                            if (!branchLine.S.IsNear(crossLine.S))
                            {
                                branchDirection = (branchLine.S - crossLine.S).UnitVector();
                            }

                            var angle = Point.Angle(baseDirection, branchDirection);
                            if (Angle.IsNear(angle, 0d, 2d))
                            {
                                if (branchroutenode[branchroutenode.Count - 1].Movement.IsInversion())
                                {
                                    isInversion = true;
                                }
                                else if (routenode0[routenode0.Count - 1].Movement.IsInversion())
                                {
                                    isInversion = true;
                                }
                            }
                        }

                        // A route end on a remake move that the provisional trim shrank to
                        // near-zero length turns off height adjustment for this branch.
                        if (branchroutenode[branchroutenode.Count - 1].IsOnRemakeMove() && Calc.IsNearZero(branchroutenode[branchroutenode.Count - 1].Movement.GetLine().Length()))
                        {
                            isZeroLength = true;
                        }
                        else if (routenode0[routenode0.Count - 1].IsOnRemakeMove() && Calc.IsNearZero(routenode0[routenode0.Count - 1].Movement.GetLine().Length()))
                        {
                            isZeroLength = true;
                        }

                        TrimNode(branchroutenode[branchroutenode.Count - 1], branchroutenode[branchroutenode.Count - 2], branchLine.S);
                        TrimNode(routenode0[routenode0.Count - 1], routenode0[routenode0.Count - 2], baseLine.E);
                        if (!isInversion)
                        {
                            TrimNode(branchroutenode[branchroutenode.Count - 1], branchroutenode[branchroutenode.Count - 2], crossLine.E);
                            var point = new Point(0d, 0d, 0d);
                            if (points is object && pointIndex < points.Count)
                            {
                                point = points[pointIndex];
                            }

                            // Height is adjusted only when drop calls for it, no segment collapsed
                            // and the base end is not vertical. When the crossing is a single
                            // point, the branch's point entry must also need no height adjust of
                            // its own.
                            if (IsHeightAdjust(drop) && !isZeroLength)
                            {
                                if (!crossLine.E.IsNear(crossLine.S) || !IsHeightAdjust(point))
                                {
                                    if (!routenode0[routenode0.Count - 1].Movement.IsVertical())
                                    {
                                        // hsub is the base-side height minus the branch-side
                                        // height at the crossing; for example, S.Z 3000 and E.Z
                                        // 2800 give 200, applied as +200 to the branch or -200 to
                                        // the base.
                                        var hsub = crossLine.S.Z - crossLine.E.Z;
                                        var isBranchAdjust = false;
                                        // The branch is the side that moves when the base end can
                                        // tilt, or when the branch starts at a junction with more
                                        // than two connections or at a node whose shape type
                                        // starts with B; otherwise the base moves.
                                        if (CanTilt(routenode0[routenode0.Count - 1]))
                                        {
                                            isBranchAdjust = true;
                                        }
                                        else
                                        {
                                            var firstNode = branchroutenode[0];
                                            if (firstNode.ParentNodeCount + firstNode.BranchNodeCount > 2 || branchroutenode[0].ShapeType.StartsWith("B"))
                                            {
                                                isBranchAdjust = true;
                                            }
                                        }

                                        var straightCrossLine = default(Line);
                                        // The crossing is recomputed with tilt off on both sides.
                                        // When that succeeds, it replaces the tilted crossing, the
                                        // branch is retrimmed and hsub is recomputed.
                                        if (GetRouteCrossPoint(baseLine.E, baseLine.E + baseVector * 100d, false, branchLine.S, branchLine.S + branchVector * 100d, false, ref straightCrossLine))
                                        {
                                            crossLine.S = straightCrossLine.S;
                                            crossLine.E = straightCrossLine.E;
                                            TrimNode(branchroutenode[branchroutenode.Count - 1], branchroutenode[branchroutenode.Count - 2], crossLine.E);
                                            hsub = crossLine.S.Z - crossLine.E.Z;
                                        }

                                        if (isBranchAdjust)
                                        {
                                            // The branch's first node is set to the crossing point
                                            // of the side that stays, and the other side's end
                                            // segment is shifted by the height difference.
                                            branchroutenode[0].Movement.Set(crossLine.S);
                                            HeightAdjust(point, hsub, branchroutenode[branchroutenode.Count - 1], branchroutenode[branchroutenode.Count - 2]);
                                        }
                                        else
                                        {
                                            branchroutenode[0].Movement.Set(crossLine.E);
                                            HeightAdjust(point, -hsub, routenode0[routenode0.Count - 1], routenode0[routenode0.Count - 2]);
                                        }
                                    }
                                }
                            }

                            // The first crossing branch becomes maxroutenode; if the base end
                            // still runs along baseVector, that end is moved to the crossing.
                            if (maxroutenode.Count == 0)
                            {
                                if (baseVector.IsParallel(routenode0[routenode0.Count - 1].Movement.Vector))
                                {
                                    baseLine.E = crossLine.S;
                                    TrimNode(routenode0[routenode0.Count - 1], routenode0[routenode0.Count - 2], crossLine.S);
                                }

                                maxroutenode = branchroutenode;
                            }
                            else if (!baseLine.E.IsNear(crossLine.S))
                            {
                                // crossDirection points from the crossing toward the current base
                                // end. When it is not the original base direction, the crossing is
                                // not behind that end: the base is extended to it, the previous
                                // max becomes min, and this branch becomes max.
                                var crossDirection = (baseLine.E - crossLine.S).UnitVector();
                                if (!baseLineVector.IsNear(crossDirection))
                                {
                                    routeLength = (baseLine.E - crossLine.S).Length();
                                    minroutenode = maxroutenode;
                                    baseLine.E = crossLine.S;
                                    TrimNode(routenode0[routenode0.Count - 1], routenode0[routenode0.Count - 2], crossLine.S);
                                    maxroutenode = branchroutenode;
                                }
                                else if (minroutenode.Count == 0)
                                {
                                    routeLength = (baseLine.E - crossLine.S).Length();
                                    minroutenode = branchroutenode;
                                }
                                else
                                {
                                    var lenbr = (baseLine.E - crossLine.S).Length();
                                    if (routeLength < lenbr && !Calc.IsNearZero(routeLength - lenbr))
                                    {
                                        routeLength = lenbr;
                                        minroutenode = branchroutenode;
                                    }
                                }
                            }
                        }
                        else if (maxroutenode.Count == 0)
                        {
                            maxroutenode = branchroutenode;
                        }
                    }
                    else
                    {
                        // A branch with no crossing is the straight continuation; only the last
                        // such branch and its point index are kept.
                        straightroutenode = branchroutenode;
                        indexstraight = pointIndex;
                    }

                    if (branchroutenode[branchroutenode.Count - 1].Movement.IsRoute())
                    {
                        pointIndex = pointIndex + 1;
                    }
                }

                branchNo = branchNo + 1;
            }

            // After all branches, node is placed at the point between the base route's last two
            // nodes, and the straight route is trimmed to end at node.
            node.Movement.Set(GetRouteNodePoint(routenode0[routenode0.Count - 2], routenode0[routenode0.Count - 1]));
            if (straightroutenode is object && straightroutenode.Count > 1)
            {
                TrimNode(straightroutenode[straightroutenode.Count - 1], straightroutenode[straightroutenode.Count - 2], node.Movement.OrignPoint);
                if (IsHeightAdjust(drop))
                {
                    // Straight-route height is adjusted only when no viewport is given or it looks
                    // along Z. node is projected onto the upper vector line of the straight
                    // route's end node, and the Z gap (for example 3000 minus 2850, giving 150)
                    // goes to HeightAdjust with that branch's point entry.
                    if (viewport is null || viewport.BaseAxis == ValleLia.Math.View.Axis.Z)
                    {
                        Line linep = straightroutenode[straightroutenode.Count - 1].Movement.GetUpperVectorLine();
                        Point pPointupperPositon = GetOnLinePointForViewport(node.Movement.OrignPoint, linep, viewport);
                        var z = node.Movement.OrignPoint.Z - pPointupperPositon.Z;
                        var pPointvectorpoints = new Point(0d, 0d, 0d);
                        if (points is object && indexstraight < points.Count)
                        {
                            pPointvectorpoints = points[indexstraight];
                        }

                        HeightAdjust(pPointvectorpoints, z, straightroutenode[straightroutenode.Count - 1], straightroutenode[straightroutenode.Count - 2]);
                    }
                }
            }

            GC.KeepAlive(this);
            return true;
        }

        /// <summary>
        /// Marks nodes on the far side of node's wedge parent route for reallocation, when that
        /// parent is a route with a first branch. In the straight-to-joint list, the last node is
        /// flagged unless it is itself a route, and the node before it is flagged whenever it is
        /// present; a list with fewer than two nodes marks nothing.
        /// </summary>
        private void SetWorkFlagToRemakeReallocate(ContainerNode node)
        {
            if (node is object)
            {
                List<ContainerNode> nodes_StraightNodeToJointSSNodeOfOtherNodeSide;
                ContainerNode wedgeParentRouteNode = node.GetWedgeParentRouteNode();
                if (wedgeParentRouteNode is object)
                {
                    ContainerNode branch0 = wedgeParentRouteNode.get_Branch(0);
                    if (wedgeParentRouteNode.Movement.IsRoute() && branch0 is object)
                    {
                        nodes_StraightNodeToJointSSNodeOfOtherNodeSide = wedgeParentRouteNode.GetNodes_StraightNodeToJointSSNodeOfOtherNodeSide(branch0);
                        if (nodes_StraightNodeToJointSSNodeOfOtherNodeSide is object && nodes_StraightNodeToJointSSNodeOfOtherNodeSide.Count > 1)
                        {
                            ContainerNode containerNode1 = nodes_StraightNodeToJointSSNodeOfOtherNodeSide[nodes_StraightNodeToJointSSNodeOfOtherNodeSide.Count - 1];
                            if (containerNode1 is object && containerNode1.Movement.IsRoute() == false)
                            {
                                containerNode1.FlagOr = ContainerNode.WorkFlag.RemakeReallocate;
                            }

                            ContainerNode containerNode0 = nodes_StraightNodeToJointSSNodeOfOtherNodeSide[nodes_StraightNodeToJointSSNodeOfOtherNodeSide.Count - 2];
                            if (containerNode0 is object)
                            {
                                containerNode0.FlagOr = ContainerNode.WorkFlag.RemakeReallocate;
                            }
                        }
                    }
                }

                GC.KeepAlive(this);
            }
        }
    }
}
