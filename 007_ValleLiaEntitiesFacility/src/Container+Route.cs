/*
 * Joins two route ends in this container. RutCnt_Connect backs up both entities' containers and
 * orders the two ends into a from side and a to side, using up to four swaps. It then checks that
 * the edge nodes can be joined and dispatches on shape and depth to a shape-specific connector.
 * Finally it rebuilds parts and, in check mode, compares part names and duplicate lists taken
 * before and after to reject the result. The two RutCnt_GetRevBase overloads decide when the ends
 * swap, and RutCnt_DeleteRouteAdjust re-picks a route node whose ID is zero.
 */
using System;
using System.Collections.Generic;
using System.Drawing.Drawing2D;
using System.Runtime.InteropServices;
using ValleLia.Databases;
using ValleLia.Drawing;
using ValleLia.Entities;
using ValleLia.Entities.FacilityItems;
using ValleLia.Math;
using ValleLia.Shading;
using ValleLia.Tools;
using ValleLia.Forms;

namespace ValleLia.Entities.Facility
{
    partial class Container : IMove, IFireCompartmentRoute
    {
        /// <summary>
        /// Returns true only when a connector built a route and, in check mode, no error flag
        /// arose. Any exception, failed guard or unmatched shape/depth key yields false. The U1
        /// attributes marshal each bool as a single byte when crossing to unmanaged code.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        public bool RutCnt_Connect(
            [MarshalAs(UnmanagedType.U1)] bool isCheck,
            [MarshalAs(UnmanagedType.U1)] bool isTargetExternal,
            Plane plane,
            RouteConnectInfo info,
            Point point1,
            Point point2,
            FacilityEntity fEntity1,
            FacilityEntity fEntity2)
        {
            bool result = false;
            try
            {
                // Each parameter bundles one side's entity, pick point, route node, line, edge
                // node and node list. Every swap moves whole bundles between these two variables,
                // so later steps must read the roles through the variables, not through the
                // original arguments.
                RutCntParameter fromParam;
                RutCntParameter toParam;
                Container oldContainer = null;
                // Both containers are backed up before anything is changed. If both entities share
                // one container, Backup runs on it twice.
                oldContainer = base.FindEntity(fEntity1.ContainerID) as Container;
                if (oldContainer != null)
                {
                    oldContainer.Backup();
                }
                oldContainer = base.FindEntity(fEntity2.ContainerID) as Container;
                if (oldContainer != null)
                {
                    oldContainer.Backup();
                }
                fromParam = new RutCntParameter();
                fromParam.fEntity = fEntity1;
                fromParam.point = point1;
                toParam = new RutCntParameter();
                toParam.fEntity = fEntity2;
                toParam.point = point2;
                // connSideContainer is set only when the to entity lives in another container.
                // This check runs before any swap, so it always refers to fEntity2's container.
                // That container is merged by UnionPurpose and is deleted only after every guard
                // below has passed.
                Container connSideContainer = null;
                if (this.ID != toParam.fEntity.ContainerID)
                {
                    connSideContainer = base.FindEntity(toParam.fEntity.ContainerID) as Container;
                }
                // rebase tracks the net parity of the swaps. For example, a Duct paired with a
                // different class swaps once (true); a later node-level swap toggles it back to
                // false.
                bool rebase = false;
                // Entity-level swap. When the class names differ and fEntity1 is "Duct", the Duct
                // entity becomes the to side.
                if (RutCnt_GetRevBase(fromParam.fEntity, toParam.fEntity))
                {
                    RutCntParameter swap = fromParam;
                    fromParam = toParam;
                    toParam = swap;
                    rebase = true;
                }
                fromParam.routeNode = fromParam.fEntity.ContainerNode;
                toParam.routeNode = toParam.fEntity.ContainerNode;
                // Node-level swap on the container nodes. It toggles rebase rather than setting
                // it, so two swaps cancel out.
                if (RutCnt_GetRevBase(fromParam.routeNode, toParam.routeNode))
                {
                    RutCntParameter swap = fromParam;
                    fromParam = toParam;
                    toParam = swap;
                    rebase = !rebase;
                }
                // A fresh SettingsProvider is filled from whichever entity is currently the from
                // side. That entity's bend settings then travel on its route node into the
                // connectors.
                fromParam.routeNode.WorkBendRouteParameter = new SettingsProvider();
                fromParam.fEntity.GetBendRouteParameter(fromParam.routeNode.WorkBendRouteParameter);
                if (connSideContainer != null)
                {
                    UnionPurpose(connSideContainer, fromParam.routeNode, toParam.routeNode);
                    FacilityEntity chkEntity = FindFacilityEntity(fromParam.routeNode);
                    FacilityEntity setEntity = FindFacilityEntity(toParam.routeNode);
                    // Layers are reconciled in one of two cases. If the to entity reports a layer
                    // change for the from node's subset and the from entity does not, the other
                    // container takes the from entity's layer. Otherwise, if the from entity
                    // reports a change for the to node's subset and the to entity does not, this
                    // container takes the to entity's layer.
                    if (IsChangeElectricLayer(setEntity, fromParam.routeNode.PartsSubSetID))
                    {
                        if (chkEntity != null && !IsChangeElectricLayer(chkEntity, fromParam.routeNode.PartsSubSetID))
                        {
                            ContainerNode checknode = fromParam.routeNode;
                            connSideContainer.SetElectricLayer(chkEntity.LayerID, checknode.PartsSubSetID);
                        }
                    }
                    else
                    {
                        if (IsChangeElectricLayer(chkEntity, toParam.routeNode.PartsSubSetID) && setEntity != null)
                        {
                            if (!IsChangeElectricLayer(setEntity, toParam.routeNode.PartsSubSetID))
                            {
                                ContainerNode checknode = toParam.routeNode;
                                SetElectricLayer(setEntity.LayerID, checknode.PartsSubSetID);
                            }
                        }
                    }
                }
                // The expanded straight-route lines give each side's S and E endpoints. These are
                // used to find its end nodes and are later passed to the zero-length guards.
                Line fromLine = fromParam.routeNode.GetLineByExpandStraightRoutes();
                fromParam.line = fromLine;
                Line toLine = toParam.routeNode.GetLineByExpandStraightRoutes();
                toParam.line = toLine;
                // These are the nodes nearest the from line's two ends. When both ends resolve to
                // the same node, the second node is taken from the branching node on that node's
                // other side.
                ContainerNode eNode2_1 = RutCnt_FindNearNode(fromParam.routeNode, fromParam.line.S);
                ContainerNode eNode2_2 = RutCnt_FindNearNode(fromParam.routeNode, fromParam.line.E);
                if (object.ReferenceEquals(eNode2_1, eNode2_2))
                {
                    eNode2_2 = fromParam.routeNode.GetNodeToBranchingNodeOfOtherNodeSide(eNode2_1);
                }
                // When both end nodes of the from line have two or more connections, the sides
                // swap again and rebase toggles.
                if (eNode2_1 != null && eNode2_1.NodeCount >= 2 && eNode2_2 != null && eNode2_2.NodeCount >= 2)
                {
                    RutCntParameter swap = fromParam;
                    fromParam = toParam;
                    toParam = swap;
                    rebase = !rebase;
                }
                // RutCnt_GetConnectPoint may set rectSmallDuct. Below, destPoints[0] is read for
                // the from side and destPoints[1] for the to side.
                bool rectSmallDuct = false;
                Point[] destPoints = RutCnt_GetConnectPoint(plane, info, fromParam, toParam, ref rectSmallDuct);
                if (destPoints != null && destPoints.Length != 0)
                {
                    // rRebase is separate from rebase. It is set only by this rectSmallDuct swap,
                    // from the class check on the new order, and only the shape connectors receive
                    // it; rebase is left untouched here.
                    bool rRebase = false;
                    if (rectSmallDuct)
                    {
                        RutCntParameter swap = fromParam;
                        fromParam = toParam;
                        toParam = swap;
                        rRebase = RutCnt_GetRevBase(fromParam.fEntity, swap.fEntity);
                    }
                    // Each side's edge node is the node nearest its connect point. Its route node
                    // is then re-resolved from that edge node, so the earlier route nodes are
                    // replaced.
                    ContainerNode enNode = RutCnt_FindNearNode(fromParam.routeNode, destPoints[0]);
                    fromParam.edgeNode = enNode;
                    fromParam.routeNode = RutCnt_FindNearRouteNode(enNode, fromParam.routeNode);
                    ContainerNode enNode2 = RutCnt_FindNearNode(toParam.routeNode, destPoints[1]);
                    toParam.edgeNode = enNode2;
                    ContainerNode enNode3 = RutCnt_FindNearRouteNode(enNode2, toParam.routeNode);
                    toParam.routeNode = enNode3;
                    ContainerNode edgeNode = fromParam.edgeNode;
                    // Fails if any of the four nodes is missing, or if a non-route edge node has
                    // fewer than two connections.
                    if (edgeNode == null || fromParam.routeNode == null || toParam.edgeNode == null || enNode3 == null || (!edgeNode.Movement.IsRoute() && 2 > fromParam.edgeNode.NodeCount || !toParam.edgeNode.Movement.IsRoute() && 2 > toParam.edgeNode.NodeCount))
                        return false;
                    // A non-route edge node must also allow both a parts change and a turn, or the
                    // connection fails.
                    if (!fromParam.edgeNode.Movement.IsRoute())
                    {
                        if (!fromParam.edgeNode.Movement.CanChangeParts() || !fromParam.edgeNode.Movement.CanTurn())
                            return false;
                    }
                    if (!toParam.edgeNode.Movement.IsRoute())
                    {
                        if (!toParam.edgeNode.Movement.CanChangeParts() || !toParam.edgeNode.Movement.CanTurn())
                            return false;
                    }
                    // When one edge is a route and the other is not, the route side's line must
                    // have nonzero length.
                    if (fromParam.edgeNode.Movement.IsRoute() && !toParam.edgeNode.Movement.IsRoute() && fromParam.line.IsZeroLength())
                        return false;
                    if (toParam.edgeNode.Movement.IsRoute() && !fromParam.edgeNode.Movement.IsRoute() && toParam.line.IsZeroLength())
                        return false;
                    // Each side needs at least three nodes up to its cut-length node. The lists
                    // are kept for the flow-direction step after parts are built.
                    List<ContainerNode> routeNodes1 = GetNodes_ToCutLengthNode(fromParam.routeNode);
                    fromParam.routeNodes = routeNodes1;
                    if (routeNodes1 == null || routeNodes1.Count < 3)
                        return false;
                    List<ContainerNode> routeNodes2 = GetNodes_ToCutLengthNode(toParam.routeNode);
                    toParam.routeNodes = routeNodes2;
                    if (routeNodes2 == null || routeNodes2.Count < 3)
                        return false;
                    // Only past every guard is the other container deleted. An earlier false
                    // return therefore never deletes it.
                    if (connSideContainer != null)
                    {
                        DeleteContainer(connSideContainer);
                    }
                    // These flags record whether each edge node was a route before connecting.
                    // They later choose which side is adjusted and has its flow direction revised.
                    bool addFromEdge = false;
                    if (fromParam.edgeNode.Movement.IsRoute())
                    {
                        addFromEdge = true;
                    }
                    bool addToEdge = false;
                    if (toParam.edgeNode.Movement.IsRoute())
                    {
                        addToEdge = true;
                    }
                    RecoverSubSetIDByEdgeNode(fromParam.edgeNode);
                    RecoverSubSetIDByEdgeNode(toParam.edgeNode);
                    // extEdgeNode stays null unless the target is external. It is taken from the
                    // to side when rebase is false and from the from side otherwise, then handed
                    // to CorrectionToExternalEdgeNode.
                    ContainerNode extEdgeNode = null;
                    if (isTargetExternal)
                    {
                        if (!rebase)
                        {
                            extEdgeNode = toParam.routeNode.GetMainNodeOfOtherMainNodeSide(toParam.edgeNode);
                        }
                        else
                        {
                            extEdgeNode = fromParam.routeNode.GetMainNodeOfOtherMainNodeSide(fromParam.edgeNode);
                        }
                    }
                    ContainerNode route = null;
                    string connType;
                    string str = info.Shape;
                    string str2 = ".";
                    connType = info.Depth;
                    // The key is Shape + "." + Depth. For example, "S" and "Height" give
                    // "S.Height", which shares a connector with "P.Plane". Any other key leaves
                    // route null, so result is false and no parts are built.
                    switch (str + str2 + connType)
                    {
                        case "S.Plane":
                            {
                                route = RutCnt_ConnectSPlane(plane,info, fromParam, toParam,
                                     destPoints, rRebase);
                                break;
                            }
                        case "S.Height":
                        case "P.Plane":
                            {
                                route = RutCnt_ConnectSHeightPPlane(plane,info, fromParam,
                                    toParam, destPoints, rRebase);
                                break;
                            }
                        case "P.Height":
                            {
                                route = RutCnt_ConnectPHeight(plane, info, fromParam, toParam,
                                    destPoints, rRebase);
                                break;
                            }
                        case "O.Plane":
                            {
                                route = RutCnt_ConnectOPlane(plane,info, fromParam, toParam,
                                    destPoints, rRebase);
                                break;
                            }
                        case "O.Height":
                            {
                                route = RutCnt_ConnectOHeight(plane, info, fromParam, toParam,
                                     destPoints, rRebase);
                                break;
                            }
                        case "L.Plane":
                            {
                                route = RutCnt_ConnectLPlane(plane, info, fromParam, toParam,
                                     destPoints, rRebase);
                                break;
                            }
                        case "L.Height":
                            {
                                route = RutCnt_ConnectLHeight(plane, info, fromParam, toParam,
                                     destPoints, rRebase);
                                break;
                            }
                        case "T.Plane":
                            {
                                route = RutCnt_ConnectTPlane(plane,info, fromParam, toParam,
                                    destPoints, rRebase);
                                break;
                            }
                        case "T.Height":
                            {
                                route = RutCnt_ConnectTHeight(plane, info, fromParam, toParam,
                                     destPoints, rRebase);
                                break;
                            }
                        case "V.Plane":
                            {
                                route = RutCnt_ConnectVPlane(plane,info, fromParam, toParam,
                                    destPoints, rRebase);
                                break;
                            }
                        case "V.Height":
                            {
                                route = RutCnt_ConnectVHeight(plane,info, fromParam, toParam,
                                    destPoints, rRebase);
                                break;
                            }
                    }
                    // On success both route nodes get RemakeUnconditional OR-ed into their flags,
                    // so the part builds below remake them.
                    result = (route != null);
                    if (result)
                    {
                        ContainerNode containerNode1 = fromParam.routeNode;
                        if (containerNode1 != null)
                        {
                            containerNode1.FlagOr = ContainerNode.WorkFlag.RemakeUnconditional;
                        }
                        ContainerNode containerNode2 = toParam.routeNode;
                        if (containerNode2 != null)
                        {
                            containerNode2.FlagOr = ContainerNode.WorkFlag.RemakeUnconditional;
                        }
                        // && binds tighter than ||, so the test reads: GroupId is Duct.Duct or
                        // CircleDuct.CircleDuct with shape "S", or shape "P" with hopper type HB
                        // or HA. In that case the first to-side route node on route's parent side
                        // sets route's movement and flags it for remake.
                        if ((info.GroupId == "Duct.Duct" || info.GroupId == "CircleDuct.CircleDuct") && info.Shape == "S" || (info.Shape == "P" && (info.HopperType == "HB" || info.HopperType == "HA")))
                        {
                            if (route != null)
                            {
                                List<ContainerNode> toroutenodes = GetNodes_ToCutLengthNode(toParam.routeNode);
                                if (toroutenodes != null && toroutenodes.Count > 2)
                                {
                                    foreach (ContainerNode n in toroutenodes)
                                    {
                                        if (n.IsRoute() && route.IsParentSide(n))
                                        {
                                            route.Movement.Set(true);
                                            route.FlagOr = ContainerNode.WorkFlag.RemakeUnconditional;
                                            break;
                                        }

                                    }
                                }
                            }
                        }

                        // The before_ collections are filled by the first PartsCheck and the
                        // after_ ones by the second. Both calls receive before_RdupNode_FEntity,
                        // and the second call passes false for two of its flags.
                        ErrorCode errors = ErrorCode.None;

                        Dictionary<uint, string> before_Names = new Dictionary<uint, string>();
                        List<ContainerNode> before_RsetNodes = new List<ContainerNode>();
                        List<ContainerNode> before_RdupNode_FEntity = new List<ContainerNode>();
                        List<ContainerNode> before_RdupNode_PartsLine = new List<ContainerNode>();
                        List<ContainerNode> before_RdupNode_Route = new List<ContainerNode>();
                        Dictionary<uint, string> after_Names = new Dictionary<uint, string>();
                        List<ContainerNode> after_RsetNodes = new List<ContainerNode>();
                        List<ContainerNode> after_RdupNode_PartsLine = new List<ContainerNode>();
                        List<ContainerNode> after_RdupNode_Route = new List<ContainerNode>();
                        if (isCheck)
                        {
                            errors = PartsCheck(true, before_Names, true, before_RsetNodes,
                                true, before_RdupNode_FEntity, before_RdupNode_PartsLine,
                                before_RdupNode_Route);
                        }

                        // CreateParts gets !isCheck as its third argument on each of its up to
                        // three calls here.
                        bool crept = !isCheck;
                        bool created = CreateParts(0, null, crept);
                        bool overlap = false;

                        // If CorrectionToExternalEdgeNode reports a correction, the parts are
                        // rebuilt. Any overlap it reports becomes OverLapRoute in check mode.
                        if (CorrectionToExternalEdgeNode(extEdgeNode,
                            rebase, ref overlap))
                        {
                            bool crept2 = !isCheck;
                            created = CreateParts(0, null, crept2);
                        }
                        if (isCheck)
                        {
                            errors = PartsCheck(true, after_Names, false, after_RsetNodes,
                                false, before_RdupNode_FEntity,
                                after_RdupNode_PartsLine, after_RdupNode_Route);
                            if (overlap)
                            {
                                errors |= ErrorCode.OverLapRoute;
                            }
                        }
                        // For L shapes of the listed Type values with a matching depth, the from
                        // edge is handled as a route. Its node list is re-read after the parts
                        // were built.
                        if (((info.Type == "Type7" || info.Type == "Type8")
                         && info.Shape == "L" && connType == "Plane")
                         || ((info.Type == "Type11" || info.Type == "Type12" || info.Type == "Type14" ||
                       info.Type == "Type15" || info.Type == "Type17" || info.Type == "Type18")
                         && info.Shape == "L" && connType == "Height"))
                        {
                            addFromEdge = true;
                            fromParam.routeNodes = GetNodes_ToCutLengthNode(fromParam.routeNode);
                        }

                        ContainerNode frNode1 = fromParam.routeNode;
                        List<ContainerNode> frNodes1 = fromParam.routeNodes;
                        ContainerNode frNode2 = toParam.routeNode;
                        List<ContainerNode> frNodes2 = toParam.routeNodes;
                        // When the from edge is adjusted, the roles flip for this step. frNode1
                        // becomes the to side, addFromEdge takes addToEdge, and addToEdge becomes
                        // true. For example, if only the from edge was a route, addFromEdge ends
                        // up false and no adjustment runs.
                        if (addFromEdge)
                        {
                            frNode1 = toParam.routeNode;
                            frNodes1 = toParam.routeNodes;
                            frNode2 = fromParam.routeNode;
                            frNodes2 = fromParam.routeNodes;
                            addFromEdge = addToEdge;
                            addToEdge = true;
                        }

                        if (addFromEdge)
                        {
                            // frNode1 may be replaced if its ID is zero. When its bent and
                            // unit-cap list has more than two nodes, starts with a non-wedge node
                            // of two connections, and fEntity1 is now the to entity, the other
                            // side is adjusted too. That other side then has its flow direction
                            // revised instead.
                            RutCnt_DeleteRouteAdjust(ref frNode1, ref frNodes1, frNode2);
                            ContainerNode checkNode = frNode1;
                            List<ContainerNode> checkNodes = frNodes1;
                            List<ContainerNode> bresults = GetNodes_BentAndUnitCapRouteNodes(checkNode,checkNodes);
                            if (bresults != null && bresults.Count > 2 && addToEdge)
                            {
                                if (bresults[0].NodeCount == 2 && !bresults[0].IsWedgeNode())
                                {
                                    if (fEntity1.ID == toParam.fEntity.ID)
                                    {
                                        RutCnt_DeleteRouteAdjust(ref frNode2,
                                            ref frNodes2, frNode1);
                                        checkNode = frNode2;
                                        checkNodes = frNodes2;
                                    }
                                }
                            }
                            // checkNode can be null here when RutCnt_DeleteRouteAdjust found no
                            // replacement, and flow revision is then skipped.
                            if (checkNode != null)
                            {
                                ReviseFlowDirection(checkNode, checkNodes);
                            }
                        }

                        // This is the final build after the adjustment and flow revision.
                        bool lpt = !isCheck;
                        created = CreateParts(0, null, lpt);
                        if (isCheck)
                        {

                            // Names of nodes that exist only after connecting and have a nonzero
                            // ID are dropped, so new parts never count as renamed.
                            foreach (ContainerNode r in after_RsetNodes)
                            {
                                if (!before_RsetNodes.Contains(r) && r.ID != 0u)
                                {
                                    after_Names.Remove(r.ID);
                                }
                            }
                            ClearWorkData();

                            // Names that are equal before and after are removed, and any name left
                            // marks an existing part that changed. For example, before {5:A, 7:B}
                            // and after {5:A, 7:C, 9:D} with node 9 new leaves {7:C}, so
                            // ErrorParts is set.
                            foreach (uint i in before_Names.Keys)
                            {
                                if (after_Names.ContainsKey(i))
                                {
                                    if (after_Names[i] == before_Names[i])
                                    {
                                        after_Names.Remove(i);
                                    }
                                }
                            }
                            if (after_Names.Count > 0)
                            {
                                errors |= ErrorCode.ErrorParts;
                            }

                            // Duplicates that were already present before are discounted. New
                            // parts-line duplicates add OverLapRoute, and new route duplicates add
                            // InversionRoute.
                            foreach (ContainerNode pc in before_RdupNode_PartsLine)
                            {
                                if (after_RdupNode_PartsLine.Contains(pc))
                                {
                                    after_RdupNode_PartsLine.Remove(pc);
                                }
                            }
                            if (after_RdupNode_PartsLine.Count > 0)
                            {
                                errors |= ErrorCode.OverLapRoute;
                            }

                            foreach (ContainerNode pc in before_RdupNode_Route)
                            {
                                if (after_RdupNode_Route.Contains(pc))
                                {
                                    after_RdupNode_Route.Remove(pc);
                                }
                            }
                            if (after_RdupNode_Route.Count > 0)
                            {
                                errors |= ErrorCode.InversionRoute;
                            }

                            // Any of the three errors makes the result false. In debug mode each
                            // error is also logged with the button text and the text.
                            if ((errors & (ErrorCode.InversionRoute |
                                ErrorCode.OverLapRoute | ErrorCode.ErrorParts)) != 0)
                            {
                                if (Application.Debug)
                                {
                                    if ((errors & ErrorCode.ErrorParts) != 0)
                                    {
                                        Application.Message.Debug("ErrorParts" + info.BtnText + "→" + info.Text);
                                    }
                                    if ((errors & ErrorCode.InversionRoute) != 0)
                                    {
                                        Application.Message.Debug("InversionRoute" + info.BtnText + "→" + info.Text);
                                    }
                                    if ((errors & ErrorCode.OverLapRoute) != 0)
                                    {
                                        Application.Message.Debug("OverLapRoute" + info.BtnText + "→" + info.Text);
                                    }
                                }
                                result = false;
                            }
                        }
                        else
                        {
                            // Outside check mode, bend route nodes are split. If route is not a
                            // route node and has exactly one connection, its only neighbour (index
                            // 0) is split instead of route itself.
                            if (!route.IsRoute())
                            {
                                int x = route.ParentNodeCount
                                    + route.BranchNodeCount;
                                if (x == 1)
                                {
                                    DivideBendRouteNodes(route.GetRouteNode(0));
                                }
                                else
                                {
                                    DivideBendRouteNodes(route);
                                }
                            }
                            else
                            {
                                DivideBendRouteNodes(route);
                            }
                        }
                    }
                }
                else
                {
                    result = false;
                }
            }
            catch (Exception ex)
            {
                // The exception text is shown only in debug mode. Every exception still makes the
                // method return false.
                if (Application.Debug)
                {
                    Application.MessageBox.ShowError(
                    "アプリケーションエラー" +
                    "\n" +
                    ex.Message);
                }
                result = false;
            }
            // GC.KeepAlive keeps this object reachable until this point, even while the calls
            // above run.
            GC.KeepAlive(this);
            return result;
        }

        /// <summary>
        /// Acts only when routenode has ID zero. It clears routenode, then scans routes for the
        /// first node with two or more connections and a nonzero ID. A route node found this way is
        /// taken as is, and routes is kept. A non-route node with exactly two connections instead
        /// offers the first neighbour whose cut-length list contains otherRouteNode, which replaces
        /// both routenode and routes. If nothing matches, routenode stays null.
        /// </summary>
        void RutCnt_DeleteRouteAdjust(ref ContainerNode routenode,
            ref List<ContainerNode> routes, ContainerNode otherRouteNode)
        {
            if (routenode.ID == 0)
            {
                routenode = null;
                foreach (ContainerNode rn in routes)
                {
                    if (rn.ParentNodeCount + rn.BranchNodeCount <= 1 || rn.ID == 0u)
                        continue;
                    if (rn.IsRoute())
                    {
                        routenode = rn;
                        break;
                    }
                    else if (rn.ParentNodeCount + rn.BranchNodeCount == 2)
                    {
                        // Neighbours with one connection or ID zero are skipped. Finding a match
                        // returns at once, ending the outer scan.
                        for (int i = 0; i < rn.ParentNodeCount + rn.BranchNodeCount; i++)
                        {
                            ContainerNode subRn = rn.GetRouteNode(i);
                            if (subRn == null
                                || subRn.ParentNodeCount + subRn.BranchNodeCount <= 1
                                || subRn.ID == 0u) continue;
                            List<ContainerNode> sRoutes = GetNodes_ToCutLengthNode(subRn);
                            if (!sRoutes.Contains(otherRouteNode)) continue;
                            routenode = subRn;
                            routes = sRoutes;
                            GC.KeepAlive(this);
                            return;
                        }
                    }
                }
            }
            GC.KeepAlive(this);
        }

        /// <summary>
        /// True only when the two shape types differ and at least one of them is not flexible. For
        /// example, flexible versus rigid gives true, two flexible shapes give false, and equal
        /// types give false.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        bool RutCnt_GetRevBase(ContainerNode routeNode1Rms,
            ContainerNode routeNode2Pams)
        {
            bool result = false;
            if (routeNode1Rms.Movement.ShapeType != routeNode2Pams.Movement.ShapeType)
            {
                if (!routeNode1Rms.Movement.IsShapeFlexible()
                    || !routeNode2Pams.Movement.IsShapeFlexible())
                {
                    result = true;
                }
            }
            GC.KeepAlive(this);

            return result;
        }
        /// <summary>
        /// True only when the class names differ and the first one is "Duct". "Duct" with "Duct"
        /// gives false, and a non-Duct first entity with a Duct second gives false, so the swap
        /// always leaves the Duct entity on the to side.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        bool RutCnt_GetRevBase(FacilityEntity fEntity1, FacilityEntity fEntity2)
        {
            bool result = false;
            if (fEntity1.ClassName != fEntity2.ClassName)
            {
                if (fEntity1.ClassName == "Duct")
                {
                    result = true;
                }
            }
            GC.KeepAlive(this);

            return result;
        }
    }
}
