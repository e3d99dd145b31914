/*
 * Adjusts a network of container nodes when a selection is moved, mirrored or rotated. Routes are
 * nodes for which IsRoute is true; the other nodes are parts, and those whose
 * Movement.CanChangeParts is false are looked up as facility entities with chained items per port.
 * The selection helpers reshuffle which nodes are selected and exchange their IDs around a
 * boundary node, and the delete helpers remove remake-flagged parts. For a mirror,
 * RotateJunction_PreparationConectRouteRecoverMove runs before the transform and
 * RotateJunction_ConectRouteRecoverMove after it, to pull back and move the routes that stay
 * attached to those parts. Junction_AddVerticalRoute reads a node's WorkChainedItems by port
 * number (the preparation step stores such items with SetWorkChainedItems) and re-levels routes
 * whose port height no longer matches.
 */
namespace ValleLia.Entities.Facility
{
    using ValleLia.Databases;
    using ValleLia.Drawing;
    using ValleLia.Entities.FacilityItems;
    using ValleLia.Forms;
    using ValleLia.Math;
    using ValleLia.Primitives;
    using ValleLia.Shading;
    using ValleLia.Tools;
    using System;
    using System.Collections.Generic;
    using System.Runtime.CompilerServices;
    using Point = ValleLia.Math.Point;


    public partial class Container : SystemEntity, IMove, IFireCompartmentRoute
    {

        /// <summary>
        /// Forwards to the full overload, filling in the current Application.PlanMode and true as
        /// its last argument, and returns the point that overload yields.
        /// </summary>
        private Point ReplaceSelectionGroups(SelectionNodes group, Point adjust_vector, Viewport viewport, bool reversionFlag, bool slopeFlag, bool separateFlag, double angle, bool lockedFlange)
        {
            Point point = this.ReplaceSelectionGroups(group, adjust_vector, viewport, reversionFlag, slopeFlag, separateFlag, angle, lockedFlange, Application.PlanMode, true);
            // GC.KeepAlive(this) keeps this instance reachable until the forwarded call has
            // returned; the same call closes most methods below.
            GC.KeepAlive(this);
            return point;
        }


        /// <summary>
        /// Walks only the non-route nodes of list. Parts that can change and are marked
        /// remake-unconditional are queued in deleteNodeList for
        /// ReplaceSelectionGroups_DeleteNodes. Other nodes that are not None get their origin point
        /// replaced and their routes recovered toward the junction about Point.ZVector, with 180.0
        /// passed as the angle. Changeable parts that are not remake-unconditional are left
        /// untouched.
        /// </summary>
        private void ReplaceSelectionGroups_AddVerticalRoute(ContainerNodeCollection list, Point moveVector, Viewport viewport, ContainerNodeCollection deleteNodeList)
        {
            foreach (ContainerNode node in list)
            {
                if (!node.IsRoute())
                {
                    if (node.Movement.CanChangeParts())
                    {
                        if (node.IsOnRemakeUnconditional())
                        {
                            // The Contains check keeps deleteNodeList free of duplicates, so a
                            // part reached twice is queued once.
                            if (!deleteNodeList.Contains(node))
                            {
                                deleteNodeList.Add(node);
                            }
                        }
                    }
                    else if (!node.IsNone())
                    {
                        // Collecting pipes go to the overload that also takes moveVector; every
                        // other fixed part uses the overload without it.
                        if (this.IsCollectingPipe(node))
                        {
                            this.ReplaceOrignPointAndRecoverRouteToJunction(node, Point.ZVector, moveVector, viewport, 180.0);
                        }
                        else
                        {
                            this.ReplaceOrignPointAndRecoverRouteToJunction(node, Point.ZVector, viewport, 180.0);
                        }
                    }
                }
            }
            GC.KeepAlive(this);
        }


        /// <summary>
        /// For each queued node that passes every test below, tries DeleteNode against its route
        /// nodes in index order and stops at the first success, so each queued node loses at most
        /// one route.
        /// </summary>
        private void ReplaceSelectionGroups_DeleteNodes(ContainerNodeCollection deleteNodeList, bool modeZero, bool addRoute, bool tempPlanMode, Viewport viewport, bool lockedFlange)
        {
            // modeZero ... 上下移動などのように要素間の高さを保持したい場合は「true」とする
            foreach (ContainerNode node in deleteNodeList)
            {
                // The && chain short-circuits: CreateRemakeFlag is only called on nodes with
                // NodeCount > 0, and the reallocate, main-node, change-parts and turn checks run
                // only after it returns true.
                if ((node.NodeCount > 0) && (node.CreateRemakeFlag() && (!node.IsRemakeReallocate() && (node.IsMainNode() && node.Movement.CanChangeParts()))) && node.Movement.CanTurn())
                {
                    // deleteDistance is false whenever modeZero is set. Otherwise it equals
                    // addRoute and is also raised to true when addRoute is false, tempPlanMode is
                    // true and IsSingleDisp holds. Example: modeZero false, addRoute false,
                    // tempPlanMode true, IsSingleDisp true gives true.
                    bool deleteDistance = false;
                    if (!modeZero)
                    {
                        deleteDistance = addRoute;
                        if (!addRoute && tempPlanMode)
                        {
                            deleteDistance = this.IsSingleDisp(node, viewport) ? true : deleteDistance;
                        }
                    }
                    for (int index = 0; index < node.NodeCount; index++)
                    {
                        ContainerNode item = node.GetRouteNode(index);
                        if ((item != null) && this.DeleteNode(node, item, deleteDistance))
                        {
                            // LockedFlangeMove runs only after a successful delete, once per
                            // queued node, because the loop breaks right after it.
                            if (lockedFlange)
                            {
                                this.LockedFlangeMove(node);
                            }
                            break;
                        }
                    }
                }
            }
            GC.KeepAlive(this);
        }




        /// <summary>
        /// 複線頭線エラー回避
        /// </summary>
        /// <param name="selectionNodes"></param>
        /// <param name="newnodes"></param>
        /// <param name="boundary"></param>
        /// <param name="addBoundaryNoReversionList"></param>
        private void AddSelectionsNode(SelectionNodes selectionNodes, List<ContainerNode> newnodes, ContainerNode boundary, ref bool addBoundaryNoReversionList)
        {
            // The flag is reset first, so callers see false unless a bend with several routes
            // behind it sets it in the module branch below.
            addBoundaryNoReversionList = false;
            if ((selectionNodes != null) && (newnodes != null))
            {
                // The module branch is chosen when the boundary qualifies or any new node is a
                // module route node. If the boundary already qualifies, the loop breaks on its
                // first pass; an empty newnodes leaves only the boundary test.
                bool hasModuleRoute = this.IsModuleNodeAndRouteNode(boundary);
                for (int index = 0; index < newnodes.Count; index++)
                {
                    if (hasModuleRoute || this.IsModuleRouteNode(newnodes[index]))
                    {
                        hasModuleRoute = true;
                        break;
                    }
                }
                if (hasModuleRoute)
                {
                    // Moves every route node out of newnodes into list. The caller's list is
                    // changed. i-- after RemoveAt makes the element that slid into slot i get
                    // checked too. Example: newnodes [R1, P, R2] ends as [P], with list [R1, R2].
                    List<ContainerNode> list = new List<ContainerNode>();
                    for (int i = 0; i < newnodes.Count; i++)
                    {
                        if (newnodes[i].Movement.IsRoute())
                        {
                            list.Add(newnodes[i]);
                            newnodes.RemoveAt(i);
                            i--;
                        }
                    }
                    // Visits each parent and branch connection of the boundary. It skips a
                    // connection when the path to its route node is missing, has fewer than two
                    // nodes, or ends in a module route node.
                    for (int j = 0; j < (boundary.ParentNodeCount + boundary.BranchNodeCount); j++)
                    {
                        List<ContainerNode> nodesToRouteNode = boundary.GetNodesToRouteNode(j);
                        if ((nodesToRouteNode == null) || ((nodesToRouteNode.Count <= 1) || this.IsModuleRouteNode(nodesToRouteNode[nodesToRouteNode.Count - 1])))
                        {
                            continue;
                        }
                        List<ContainerNode> routesBehindBend = new List<ContainerNode>();
                        // bentnessNodes holds the nodes on the far side of the route end as seen
                        // from the second-to-last node on the path.
                        int index = nodesToRouteNode.Count - 2;
                        List<ContainerNode> bentnessNodes = nodesToRouteNode[nodesToRouteNode.Count - 1].GetNodes_BentnessNodeOfOtherNodeSide(nodesToRouteNode[index]);
                        for (int k = 0; k < list.Count; k++)
                        {
                            // Routes on the far side of this bend are moved from list into routesBehindBend.
                            // Each route is claimed by at most one boundary route.
                            if (bentnessNodes.Contains(list[k]))
                            {
                                routesBehindBend.Add(list[k]);
                                list.RemoveAt(k);
                                k--;
                            }
                        }
                        // When the route end is remake-move and is not itself behind the bend, the
                        // selection moves from the route end to a route behind the bend. If no
                        // such route is found, the route end is still deselected.
                        if (nodesToRouteNode[nodesToRouteNode.Count - 1].IsOnRemakeMove())
                        {
                            if (!routesBehindBend.Contains(nodesToRouteNode[nodesToRouteNode.Count - 1]))
                            {
                                // bentnessNodes is reversed so the search picks the matching route that
                                // came last in the original order. It is selected in place of the
                                // route end, which is then deselected.
                                bentnessNodes.Reverse();
                                for (int m = 0; m < bentnessNodes.Count; m++)
                                {
                                    if (routesBehindBend.Contains(bentnessNodes[m]))
                                    {
                                        selectionNodes.AddSelection(bentnessNodes[m]);
                                        break;
                                    }
                                }
                                selectionNodes.RemoveSelection(nodesToRouteNode[nodesToRouteNode.Count - 1]);
                            }
                        }
                        else if ((routesBehindBend.Count > 1) && boundary.IsShapeS())
                        {
                            selectionNodes.AddSelection(nodesToRouteNode[nodesToRouteNode.Count - 1]);
                        }
                        // The flag is never cleared inside this loop, so one connection with more
                        // than one route behind its bend is enough to return true.
                        if (routesBehindBend.Count > 1)
                        {
                            addBoundaryNoReversionList = true;
                        }
                    }
                    GC.KeepAlive(this);
                }
                else if ((newnodes.Count >= 1) && (newnodes.Count <= 3))
                {
                    ContainerNode node3;
                    ContainerNode node2;
                    if (newnodes.Count == 1)
                    {
                        // The single-node case runs when the boundary is unselected or can change
                        // parts. It needs the new node to have exactly two connections with a
                        // route on each.
                        if (!selectionNodes.ContainsSelection(boundary) || boundary.Movement.CanChangeParts())
                        {
                            ContainerNode node = newnodes[0];
                            if ((node.ParentNodeCount + node.BranchNodeCount) == 2)
                            {
                                node2 = newnodes[0].GetRouteNode(0);
                                node3 = newnodes[0].GetRouteNode(1);
                                if ((node2 != null) && (node3 != null))
                                {
                                    bool node2Selected = selectionNodes.ContainsSelection(node2);
                                    // XOR: acts only when exactly one of the two routes is
                                    // selected; both selected or neither leaves things as they
                                    // are.
                                    if ((selectionNodes.ContainsSelection(node3) ^ node2Selected))
                                    {
                                        if (node2Selected)
                                        {
                                            // The selection and the IDs move to the other route
                                            // only if the selected route's main node on its parent
                                            // or branch side is the boundary. Example: node2
                                            // selected with ID 5 and node3 with ID 0 ends with
                                            // node3 selected holding 5, node2 holding 0, and
                                            // node2.WorkID set to 5.
                                            if (object.ReferenceEquals(node2.GetMainNodeOfParentSide(), boundary) || object.ReferenceEquals(node2.GetMainNodeOfBranchSide(), boundary))
                                            {
                                                selectionNodes.RemoveSelection(node2);
                                                selectionNodes.AddSelection(node3);
                                                uint iD = node2.ID;
                                                node2.ID = node3.ID;
                                                node3.ID = iD;
                                                // When the deselected route is left with ID 0, its
                                                // former ID is kept in WorkID.
                                                if (node2.ID == 0)
                                                {
                                                    node2.WorkID = iD;
                                                }
                                            }
                                        }
                                        else if (object.ReferenceEquals(node3.GetMainNodeOfParentSide(), boundary) || object.ReferenceEquals(node3.GetMainNodeOfBranchSide(), boundary))
                                        {
                                            selectionNodes.RemoveSelection(node3);
                                            selectionNodes.AddSelection(node2);
                                            uint node3ID = node3.ID;
                                            node3.ID = node2.ID;
                                            node2.ID = node3ID;
                                            if (node3.ID == 0)
                                            {
                                                node3.WorkID = node3ID;
                                            }
                                        }
                                    }
                                }
                            }
                        }
                        GC.KeepAlive(this);
                    }
                    else
                    {
                        // Takes only the first route node out of newnodes; any later routes stay
                        // in the list. Because two or three nodes came in and at most one is
                        // removed, newnodes[0] still exists further down.
                        ContainerNode item = null;
                        for (int i = 0; i < newnodes.Count; i++)
                        {
                            if (newnodes[i].Movement.IsRoute())
                            {
                                item = newnodes[i];
                                newnodes.RemoveAt(i);
                                break;
                            }
                        }
                        if (boundary != null)
                        {
                            // Swapping needs a route to be found. If the boundary is selected, the
                            // swap happens only when the boundary can change parts, connects to
                            // junction nodes, and the last of those junction nodes is not
                            // selected; if IsConnectJunctionNode fails, no swap is made.
                            bool flagSwap = false;
                            if (item != null)
                            {
                                flagSwap = true;
                                if (selectionNodes.ContainsSelection(boundary))
                                {
                                    flagSwap = false;
                                    List<ContainerNode> junctionNodes = null;
                                    if (boundary.Movement.CanChangeParts() && this.IsConnectJunctionNode(boundary, ref junctionNodes))
                                    {
                                        int count = junctionNodes.Count - 1;
                                        flagSwap = !selectionNodes.ContainsSelection(junctionNodes[count]);
                                    }
                                }
                            }
                            if (flagSwap)
                            {
                                // Each selected route of the boundary hands its selection and ID
                                // to item. The loop does not stop at the first match, so IDs pass
                                // along a chain. Example: a route with ID 3 and item with ID 7
                                // leave the route with 7 and item with 3; a second route with ID 4
                                // then gets 3 and item ends with 4.
                                for (int i = 0; i < (boundary.ParentNodeCount + boundary.BranchNodeCount); i++)
                                {
                                    node2 = boundary.GetRouteNode(i);
                                    if ((node2 != null) && selectionNodes.ContainsSelection(node2))
                                    {
                                        selectionNodes.RemoveSelection(node2);
                                        selectionNodes.AddSelection(item);
                                        uint iD = node2.ID;
                                        node2.ID = item.ID;
                                        if (node2.ID == 0)
                                        {
                                            node2.WorkID = iD;
                                        }
                                        item.ID = iD;
                                    }
                                }
                            }
                            else
                            {
                                // When no swap is made, item is added to the selection only if it
                                // is not yet selected, lies on newnodes[0]'s branch or parent
                                // side, is one of the boundary's routes, and at least one other
                                // boundary route is already selected.
                                bool flagsel = false;
                                List<ContainerNode> parallelList = new List<ContainerNode>();
                                for (int j = 0; j < (boundary.ParentNodeCount + boundary.BranchNodeCount); j++)
                                {
                                    node2 = boundary.GetRouteNode(j);
                                    if (node2 != null)
                                    {
                                        if (selectionNodes.ContainsSelection(node2))
                                        {
                                            flagsel = true;
                                        }
                                        else if (newnodes[0].IsBranchOrParentSide(node2) && object.ReferenceEquals(node2, item))
                                        {
                                            parallelList.Add(node2);
                                        }
                                    }
                                }
                                if (flagsel)
                                {
                                    foreach (ContainerNode nd in parallelList)
                                    {
                                        selectionNodes.AddSelection(nd);
                                    }
                                }
                            }
                        }
                        GC.KeepAlive(this);
                    }
                }
                else
                {
                    GC.KeepAlive(this);
                }
            }
        }

        /// <summary>
        /// Convenience overload that runs the full version and discards the flag it reports.
        /// </summary>
        private void AddSelectionsNode(SelectionNodes selectionNodes, List<ContainerNode> newnodes, ContainerNode boundary)
        {
            bool noList = false; //簡易追加処理
            this.AddSelectionsNode(selectionNodes, newnodes, boundary, ref noList);

        }

        /// <summary>
        /// 接合部を鏡像させるために事前準備
        /// </summary>
        /// <param name="group">全反転対象</param>
        /// <param name="mat">変換マトリックス</param>
        private bool RotateJunction_PreparationConectRouteRecoverMove(Matrix mat, SelectionNodes group, Viewport viewport)
        {
            // If the matrix keeps both the X and the Z direction, there is nothing to prepare. A
            // matrix that maps X to -X, for example, fails the test and the preparation runs. The
            // method returns true on every path.
            if (Point.XVector.IsSameDirection(Point.XVector * mat) && Point.ZVector.IsSameDirection(Point.ZVector * mat))
            {
                GC.KeepAlive(this);
                return true;
            }
            foreach (ContainerNode node in group.Selection)
            {
                // Only fixed parts are prepared: they must not be routes, must not be able to
                // change parts, must have a facility entity, and must have no cell entity.
                if (!node.IsRoute() && !node.Movement.CanChangeParts())
                {
                    // 管継手の場合は配管
                    FacilityEntity ent = this.FindFacilityEntity(node);
                    if (ent == null)
                    {
                        continue;
                    }
                    if (this.GetCellEntity(node) != null)
                    {
                        continue;
                    }
                    // noPipe is worked out from IsPolyHeaderAndParts but is not read again in this
                    // loop.
                    bool noPipe = true;
                    FacilityEntity pipe = null;
                    if (this.IsPolyHeaderAndParts(node, ref pipe))
                    {
                        noPipe = (pipe == null);
                    }
                    ChainedItems items = new ChainedItems();
                    ChainedItem item = null;
                    // Handles each connection whose path to its route node has more than one node
                    // and ends on a route outside the group, that is, a route that is not
                    // transformed with the part.
                    for (int i = 0; i < node.NodeCount; i++)
                    {
                        List<ContainerNode> nodes = node.GetNodesToRouteNode(i);
                        if ((nodes != null) && ((nodes.Count > 1) && !group.ContainsSelection(nodes[nodes.Count - 1])))
                        {
                            // The chained item of the entity's port facing nodes[1] is given the
                            // route end's point on the part side and the direction from the
                            // second-to-last path node toward the route end, then collected.
                            item = ent.GetChainedItem((short)node.GetPortNo(nodes[1]));
                            if (item != null)
                            {
                                Point point = nodes[nodes.Count - 1].GetRoutePointOfNodeSide(node);
                                item.Point = point;
                                int index = nodes.Count - 1;
                                int secondLastIndex = nodes.Count - 2;
                                Point vectorOfRouteNodeSide = nodes[secondLastIndex].GetVectorOfRouteNodeSide(nodes[index]);
                                item.Vector = vectorOfRouteNodeSide;
                                items.Add(item);
                            }
                            // The container's own chained item for this node ID and port, found
                            // from the first two path nodes, is passed to
                            // RemoveNodesforMaximumMainRoute with the path and the viewport.
                            short portNo = (short)nodes[0].GetPortNo(nodes[1]);
                            ChainedItem item3 = this.GetChainedItem(node.ID, portNo);
                            if (item3 != null)
                            {
                                this.RemoveNodesforMaximumMainRoute(nodes, item3, viewport, true);
                            }
                        }
                    }
                    // Stored even when it is empty, so each prepared part gets a fresh set of work
                    // chained items.
                    node.SetWorkChainedItems(items);
                }
            }
            GC.KeepAlive(this);
            return true;
        }

        /// <summary>
        /// 接合部を鏡像・さらに配管を復帰
        /// </summary>
        /// <param name="groups">全反転対象リスト</param>
        /// <param name="viewport">描画ビューポート情報</param>
        /// <returns>接合部配管結合とトリムに成功した場合はtrue</returns>
        private bool RotateJunction_ConectRouteRecoverMove(List<SelectionNodes> groups, Viewport viewport)
        {
            // A null list fails at once; moveSucceeded then reports the outcome of the last
            // MoveEntities call made and stays false if none is made.
            if (groups == null)
            {
                return false;
            }
            bool moveSucceeded = false;
            foreach (SelectionNodes nodes in groups)
            {
                foreach (ContainerNode node4 in nodes.Selection)
                {
                    // Applies the same filter as the preparation step: a non-route part that
                    // cannot change parts, has a facility entity and has no cell entity.
                    if (!node4.IsRoute() && !node4.Movement.CanChangeParts())
                    {
                        // 管継手の場合は配管
                        FacilityEntity ent = this.FindFacilityEntity(node4);
                        if (ent == null)
                        {
                            continue;
                        }
                        if (this.GetCellEntity(node4) != null)
                        {
                            continue;
                        }
                        for (int i = 0; i < node4.NodeCount; i++)
                        {
                            List<ContainerNode> nodes3 = node4.GetNodesToRouteNode(i);
                            if ((nodes3 == null) || (nodes3.Count <= 1))
                            {
                                continue;
                            }
                            // Only route ends that are neither shape-flexible nor remake-move are
                            // adjusted.
                            if (!nodes3[nodes3.Count - 1].Movement.IsShapeFlexible() && !nodes3[nodes3.Count - 1].IsOnRemakeMove())
                            {
                                // 反転では引戻しが伸びてしまう逆方向に最大配管長を調整
                                ChainedItem chainedItem = this.GetChainedItem(nodes3[0], nodes3[1], ent);
                                ContainerNode node7 = null;
                                ContainerNode skipNode = null;
                                ContainerNode node9 = null;
                                // The path to the cut-length node is reversed if it starts at
                                // node4, so node7 is the far-end node and skipNode is the first
                                // route after it. Paths of two nodes or fewer leave node7 or
                                // skipNode null, and the connection is skipped.
                                List<ContainerNode> nodes5 = this.GetNodes_ToCutLengthNode(nodes3[nodes3.Count - 1]);
                                if ((nodes5 != null) && (nodes5.Count > 2))
                                {
                                    if (object.ReferenceEquals(nodes5[0], node4))
                                    {
                                        nodes5.Reverse();
                                    }
                                    node7 = nodes5[0];
                                    int nodes5Index = 1;
                                    while ((nodes5Index < nodes5.Count) && (skipNode == null))
                                    {
                                        if (nodes5[nodes5Index].IsRoute())
                                        {
                                            skipNode = nodes5[nodes5Index];
                                        }
                                        nodes5Index++;
                                    }
                                }
                                if ((node7 == null) || (skipNode == null))
                                {
                                    continue;
                                }
                                // Nothing more is done for this connection unless the far-end node
                                // can change parts.
                                if (node7.Movement.CanChangeParts())
                                {
                                    ContainerNode routeNodeOfOtherNode = this.GetRouteNode_OtherRouteNode(node7, skipNode);
                                    // The bend at node7 is the angle between skipNode and the
                                    // other route there, with tilt removed and normalized by
                                    // Angle.ReviseHalf180. With no other route the angle stays
                                    // 0.0.
                                    double degree = 0.0;
                                    if (routeNodeOfOtherNode != null)
                                    {
                                        Point routeNodeRemoveTiltDirection = skipNode.GetRemoveTiltVector(node7);
                                        Point routeNodeRemoveTiltPoint = routeNodeOfOtherNode.GetRemoveTiltVector(node7);
                                        degree = Angle.ReviseHalf180(routeNodeRemoveTiltDirection.Angle(routeNodeRemoveTiltPoint));
                                    }
                                    // A straight or missing bend moves the work to the route end
                                    // itself and to the main node on its far side from node4. A
                                    // null main node skips the connection.
                                    if (Angle.IsNear(degree, 0.0))
                                    {
                                        skipNode = nodes3[nodes3.Count - 1];
                                        node7 = skipNode.GetMainNodeOfOtherMainNodeSide(node4);
                                        if (node7 == null)
                                        {
                                            continue;
                                        }
                                        if (skipNode != null)
                                        {
                                            // The route direction is negated, and flipped back for
                                            // an inverted route, before it is compared with the
                                            // port vector. A negative component means they oppose.
                                            // Example: direction (1,0,0) against port vector
                                            // (-1,0,0) gives -1, so the route is divided.
                                            Point vector = -skipNode.GetVector(node7);
                                            if (skipNode.Movement.IsInversion())
                                            {
                                                vector = -vector;
                                            }
                                            if ((chainedItem != null) && ((vector.ComponentsOfVector(chainedItem.Vector) < 0.0) && !node7.IsOnRemakeMove()))
                                            {
                                                Point routePointOfMainNode = skipNode.GetRoutePointOfOtherNodeSide(node7);
                                                // Splits the route at its point on the far main
                                                // node's side. node9 becomes the new node's route on
                                                // node4's side and routeNodeOfOtherNode the route on
                                                // the other side; they are swapped if node4 is not
                                                // on node9's side.
                                                node7 = this.DivideNode(skipNode, routePointOfMainNode);
                                                node9 = node7.GetRouteNodeOfBranchSide(0);
                                                routeNodeOfOtherNode = node7.GetRouteNodeOfParentSide();
                                                if (!node4.IsBranchOrParentSide(node9))
                                                {
                                                    node9 = node7.GetRouteNodeOfParentSide();
                                                    routeNodeOfOtherNode = node7.GetRouteNodeOfBranchSide(0);
                                                }
                                                // If the acute corner is turned into an obtuse one,
                                                // the route on node4's side of the new corner is
                                                // marked moved and a joint is created. The corner is
                                                // pulled back, and the other route is moved by the
                                                // minimum move vector before the corner's origin is
                                                // reset and trimmed.
                                                ContainerNode node12 = this.AcuteCornerToObtuseCorner(node7, node9, routeNodeOfOtherNode, true, viewport);
                                                if (node12 != null)
                                                {
                                                    ContainerNode node13 = node12.GetRouteNodeOfBranchSide(0);
                                                    routeNodeOfOtherNode = node12.GetRouteNodeOfParentSide();
                                                    if (!node4.IsBranchOrParentSide(node13))
                                                    {
                                                        node13 = node12.GetRouteNodeOfParentSide();
                                                        routeNodeOfOtherNode = node12.GetRouteNodeOfBranchSide(0);
                                                    }
                                                    node13.Movement.Set(true);
                                                    this.CreateJointAndNotch(node12, null, 0, null);
                                                    ContainerNode next = null;
                                                    Point remainingOldOne = this.SetBackNode(node13, node12, ref next, true, false, true, viewport);
                                                    Point point5 = remainingOldOne;
                                                    Point minimumMoveVetor = this.GetMinimumMoveVetor(remainingOldOne, node12, viewport);
                                                    point5 = minimumMoveVetor;
                                                    this.MoveNode(routeNodeOfOtherNode, minimumMoveVetor);
                                                    this.SetOrignPoint(node12);
                                                    this.TrimNode(node12);
                                                }
                                                this.SetOrignPoint(node7);
                                                this.TrimNode(node7);
                                                // After the split, the set-back at the end works
                                                // from the far-side route and from whatever route
                                                // GetRouteNode_OtherRouteNode finds at node7 for it.
                                                skipNode = routeNodeOfOtherNode;
                                                routeNodeOfOtherNode = this.GetRouteNode_OtherRouteNode(node7, routeNodeOfOtherNode);
                                            }
                                        }
                                    }
                                    else
                                    {
                                        routeNodeOfOtherNode = null;
                                        // For a bent joint, an opposite route is taken only when
                                        // node7 is not node4, is not a route, and has exactly two
                                        // connections.
                                        if (!object.ReferenceEquals(node7, node4) && (!node7.IsRoute() && (node7.NodeCount == 2)))
                                        {
                                            routeNodeOfOtherNode = this.GetRouteNode_OtherRouteNode(node7, skipNode);
                                        }
                                        if (routeNodeOfOtherNode != null)
                                        {
                                            Point direction = -skipNode.GetVector(node7);
                                            if (skipNode.Movement.IsInversion())
                                            {
                                                direction = -direction;
                                            }
                                            // When the route opposes the port vector, every
                                            // non-inverted route on the cut-length path is marked
                                            // moved and flagged RemakeUnconditional. node7 and the
                                            // other route stay as they were for the set-back
                                            // below.
                                            if (((chainedItem != null) && (direction.ComponentsOfVector(chainedItem.Vector) < 0.0)) && (node7.NodeCount == 2))
                                            {
                                                if ((nodes5 != null) && (nodes5.Count > 0))
                                                {
                                                    for (int j = 0; j < nodes5.Count; j++)
                                                    {
                                                        if (nodes5[j].IsRoute() && !nodes5[j].Movement.IsInversion())
                                                        {
                                                            nodes5[j].Movement.Set(true);
                                                            nodes5[j].FlagOr = ContainerNode.WorkFlag.RemakeUnconditional;
                                                        }
                                                    }
                                                }
                                            }
                                            else
                                            {
                                                ContainerNode node15 = null;
                                                ContainerNode node16 = null;
                                                // Otherwise the code looks one fitting further along
                                                // the other route. The path is oriented so node15 is
                                                // the far fitting and node17 the first route after
                                                // it. node15 must be a two-connection non-route node
                                                // other than node7.
                                                List<ContainerNode> nodes6 = this.GetNodes_ToCutLengthNode(routeNodeOfOtherNode);
                                                if ((nodes6 != null) && (nodes6.Count > 2))
                                                {
                                                    if (object.ReferenceEquals(nodes6[0], node7))
                                                    {
                                                        nodes6.Reverse();
                                                    }
                                                    node15 = nodes6[0];
                                                    ContainerNode node17 = null;
                                                    int nodes6Index = 1;
                                                    while ((nodes6Index < nodes6.Count) && (node17 == null))
                                                    {
                                                        if (nodes6[nodes6Index].IsRoute())
                                                        {
                                                            node17 = nodes6[nodes6Index];
                                                        }
                                                        nodes6Index++;
                                                    }
                                                    if ((node15 != null) && ((node17 != null) && (!object.ReferenceEquals(node15, node7) && (!node15.IsRoute() && (node15.NodeCount == 2)))))
                                                    {
                                                        node16 = this.GetRouteNode_OtherRouteNode(node15, node17);
                                                        if (node16 != null)
                                                        {
                                                            Point vector4 = node17.GetRemoveTiltVector(node15);
                                                            if (node17.Movement.IsInversion())
                                                            {
                                                                vector4 = -vector4;
                                                            }
                                                            Point removeTiltVector = node16.GetRemoveTiltVector(node15);
                                                            double bendAngle = Angle.ReviseHalf180(vector4.Angle(removeTiltVector));
                                                            // Only bends strictly between 0 and 90 degrees
                                                            // continue. Near 0, near 90 or over 90 clears nodes6
                                                            // and stops. Example: a bend of 45 continues and one
                                                            // of 120 stops.
                                                            if (Angle.IsNear(bendAngle, 90.0) || (Angle.IsNear(bendAngle, 0.0) || (bendAngle > 90.0)))
                                                            {
                                                                nodes6 = null;
                                                            }
                                                        }
                                                        else
                                                        {
                                                            nodes6 = null;
                                                        }
                                                        if ((nodes6 != null) && (nodes6.Count > 2))
                                                        {
                                                            for (int j = 0; j < nodes6.Count; j++)
                                                            {
                                                                if (nodes6[j].IsRoute() && !nodes6[j].Movement.IsInversion())
                                                                {
                                                                    nodes6[j].Movement.Set(true);
                                                                    nodes6[j].FlagOr = ContainerNode.WorkFlag.RemakeUnconditional;
                                                                }
                                                            }
                                                            // Once the further path is flagged, node7 is made
                                                            // remake-unconditional and given a joint, and the
                                                            // set-back below acts on node15 and its routes
                                                            // instead.
                                                            node7.FlagOr = ContainerNode.WorkFlag.RemakeUnconditional;
                                                            this.CreateJointAndNotch(node7, null, 0, null);
                                                            node7 = node15;
                                                            skipNode = node17;
                                                            routeNodeOfOtherNode = node16;
                                                        }
                                                    }
                                                }
                                            }
                                        }
                                    }
                                    // point stays zero unless a set-back is computed, so the
                                    // branch without an opposite route moves the skip route's own
                                    // entity by a zero vector.
                                    if ((node7 != null) && (skipNode != null))
                                    {
                                        Point point = new Point(0.0, 0.0, 0.0);
                                        DbEntities gripEntities = new DbEntities();
                                        if (routeNodeOfOtherNode != null)
                                        {
                                            node7.FlagOr = ContainerNode.WorkFlag.RemakeUnconditional;
                                            this.CreateJointAndNotch(node7, null, 0, null);
                                            ContainerNode next = null;
                                            // The pull-back amount from SetBackNode is reduced to
                                            // the minimum move vector; an empty result moves
                                            // nothing.
                                            Point remainingOldOne = this.SetBackNode(skipNode, node7, ref next, false, false, true, viewport);
                                            point = remainingOldOne;
                                            point = this.GetMinimumMoveVetor(remainingOldOne, node7, viewport);
                                            if (!point.IsEmpty())
                                            {
                                                DbEntities ent2;
                                                // When Movement.CanTilt accepts the vector, its Z
                                                // part is dropped and only the horizontal move is
                                                // kept.
                                                if (Movement.CanTilt(point))
                                                {
                                                    point.Z = 0.0;
                                                }
                                                Point vector = routeNodeOfOtherNode.Movement.Vector;
                                                Point point2 = skipNode.Movement.Vector;
                                                // The move is applied only when the two routes are
                                                // not parallel; with parallel routes gripEntities
                                                // stays empty and MoveEntities is not called.
                                                if (!(point2.IsParallel(vector)))
                                                {
                                                    Point point4 = routeNodeOfOtherNode.GetRemoveTiltVector();
                                                    if (!(point4.IsParallel(point)))
                                                    {
                                                        // Keeps only the part of point perpendicular to the
                                                        // other route, within the plane they share. Example:
                                                        // route (1,0,0) and point (3,4,0): the first cross
                                                        // product unitizes to (0,0,1) and the second gives
                                                        // (0,-1,0). The component along it is -4, so point
                                                        // becomes (0,4,0).
                                                        Point point5 = point.UnitVector();
                                                        Point point6 = Point.Cross(point4, point5);
                                                        Point point7 = point6.UnitVector();
                                                        Point point8 = point7;
                                                        Point point9 = Point.Cross(point4, point7);
                                                        Point point11 = point9.UnitVector();
                                                        point8 = point11;
                                                        double projectedLength = point.ComponentsOfVector(point11);
                                                        point = point11 * projectedLength;
                                                    }
                                                    ent2 = new DbEntities();
                                                    // The nodes that move in parallel with the other
                                                    // route are gathered, and their entities are added
                                                    // to the grip set moved by MoveEntities.
                                                    List<ContainerNode> parallelMoveNodes = this.GetParallelMoveNodes(routeNodeOfOtherNode, viewport, point, false, true, false, false, true, true, ent2);
                                                    this.GetNodesEntities(parallelMoveNodes, ref gripEntities);
                                                }
                                            }
                                        }
                                        else
                                        {
                                            FacilityEntity ent3 = this.FindFacilityEntity(skipNode);
                                            gripEntities.Add(ent3);
                                        }
                                        if (gripEntities.Count > 0)
                                        {
                                            moveSucceeded = this.MoveEntities(gripEntities, null, null, point, viewport, false, false) != null;
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
            GC.KeepAlive(this);
            return moveSucceeded;
        }


        /// <summary>
        /// 機器の接続口 portNo と、そこへ来ているルート（nodes の末尾）が上下に離れているか。
        /// 離れているとき、つなぐための高さの差（接続口の高さ − ルート端の高さ）を value に返す。
        /// vertical が true のときは value に記録してある元の接続口の高さとの差を返す。
        /// </summary>
        private bool IsJunctionSeparate(List<ContainerNode> nodes, FacilityEntity entity, int portNo, bool vertical, ref double value)
        {
            if (nodes == null || nodes.Count < 2 || entity == null)
            {
                return false;
            }
            ChainedItem item = entity.get_ChainedItem((short)portNo);
            ContainerNode routeNode = nodes[nodes.Count - 1];
            if (item == null || routeNode == null || !routeNode.IsRoute())
            {
                return false;
            }
            double height;
            if (vertical)
            {
                // In vertical mode value comes in as the recorded port Z, and height is the
                // current Z minus it. Example: recorded 1200, now 1000 gives -200.
                height = item.Point.Z - value;
            }
            else
            {
                // Otherwise the route line end nearer to the port in XY is used. Example: port at
                // (0,0,500), S at (10,0,300) and E at (1000,0,300) picks S, so height is 200.
                ValleLia.Math.Line line = routeNode.Movement.GetLine();
                Point end = line.S.DistanceXY(item.Point) <= line.E.DistanceXY(item.Point) ? line.S : line.E;
                height = item.Point.Z - end.Z;
            }
            if (Calc.IsNearZero(height))
            {
                GC.KeepAlive(this);
                return false;
            }
            // value is written only when true is returned; on every false path it keeps what the
            // caller passed in.
            value = height;
            GC.KeepAlive(this);
            return true;
        }

        /// <summary>
        /// 機器の接続口 portNo が、そこへ来ているルート（nodes の末尾）の軸から外れているか。
        /// 間にフランジなどがあっても、つながっていれば接続口はルートの軸上にある。
        /// </summary>
        private bool IsJunctionSeparate(List<ContainerNode> nodes, FacilityEntity entity, int portNo)
        {
            if (nodes == null || nodes.Count < 2 || entity == null)
            {
                return false;
            }
            ChainedItem item = entity.get_ChainedItem((short)portNo);
            ContainerNode routeNode = nodes[nodes.Count - 1];
            if (item == null || routeNode == null || !routeNode.IsRoute())
            {
                return false;
            }
            // Off the axis by more than 1 (mm): rounding in the route and port points stays well
            // below that, a moved equipment port does not.
            Point onLine = routeNode.Movement.GetOnLinePoint(item.Point);
            bool separate = onLine.Distance(item.Point) > 1.0;
            GC.KeepAlive(this);
            return separate;
        }

        /// <summary>
        ///  連結線が垂直配管経路で引き回しが異なる場合は経路を新設
        /// </summary>
        private bool Junction_AddVerticalRoute()
        {
            bool changed = false;
            // Scans every node in the container, not only the selection, and keeps fixed parts
            // that have a facility entity.
            foreach (ContainerNode nd in this.GetAllNodes())
            {
                if (nd.IsRoute() || nd.Movement.CanChangeParts())
                    continue;

                FacilityEntity fe = FindFacilityEntity(nd);
                if (fe == null)
                    continue;

                for (int i = 0; i < nd.NodeCount; i++)
                {
                    short portNo = (short)nd.GetPortNo(nd.get_Node(i));
                    // lNd runs from the part's side out to the first route node. The part's route
                    // is skipped when that route is a module route or a neck.
                    List<ContainerNode> lNd = nd.get_Node(i).GetNodesToRouteNodeOfOtherNodeSide(nd);
                    if (lNd.Count < 2)
                        continue;

                    if (IsModuleRouteNode(lNd[lNd.Count - 1]))
                        continue;

                    if (IsNeck(lNd[lNd.Count - 1]))
                        continue;

                    double value = 0.0;
                    bool verticalPort = false;
                    // A port whose recorded work chained item has a vertical vector switches
                    // IsJunctionSeparate into vertical mode, seeded with the recorded port Z.
                    if (nd.WorkChainedItems != null && nd.WorkChainedItems.ContainsKey(portNo))
                    {
                        ChainedItem ci = nd.WorkChainedItems[portNo];
                        if (ci.Vector.IsVertical(Point.ZVector))
                        {
                            verticalPort = true;
                            value = ci.Point.Z;
                        }
                    }

                    if (!IsJunctionSeparate(lNd, fe, portNo, verticalPort, ref value))
                        continue;

                    // The correction is purely vertical. Example: a height difference of 200 gives
                    // (0,0,200).
                    Point dp = new Point(0.0, 0.0, value);

                    List<ContainerNode> lNd2 = GetNodes_ToCutLengthNode(lNd[lNd.Count - 1]);
                    if (lNd2 == null || lNd2.Count <= 2)
                        continue;

                    // The cut-length path is oriented so lNd2[0] is its far end from the part;
                    // paths of two nodes or fewer are skipped.
                    if (object.ReferenceEquals(lNd2[0], nd))
                        lNd2.Reverse();

                    ContainerNode nd2 = lNd2[0];

                    int n = nd2.ParentNodeCount + nd2.BranchNodeCount;
                    // A far end with one connection or three or more, a far end that is not a
                    // joint, or a refrigerant route gets a new node between the part and the
                    // route. Only a two-connection joint is moved instead.
                    if (n == 1 || lNd2[0].NodeCount >= 3 || !lNd2[0].IsJoint() || IsRefrigerantRouteNode(lNd[lNd.Count - 1], null))
                    {
                        ChainedItem ci = fe.GetChainedItem(portNo);
                        if (ci != null)
                        {
                            // The insertion point is the route end's point on the part side,
                            // shifted along the port vector by 0.002 times that vector.
                            Point ap0 = ci.Vector * 0.002;
                            int i0 = lNd.Count - 2;
                            int i1 = lNd.Count - 1;
                            Point p0 = lNd[i1].GetRoutePointOfNodeSide(lNd[i0]) + ap0;
                            BetweenNode(lNd, p0, dp, ci, 0.0, true);
                            changed = true;
                        }
                    }
                    else
                    {
                        // The part itself is taken out of the path, so only the far joint and the
                        // routes between are shifted by dp. Both ends are then trimmed, and any
                        // route left without an origin is rejoined through BetweenNode.
                        lNd2.Remove(nd);
                        foreach (ContainerNode nd3 in lNd2)
                        {
                            MoveNode(nd3, dp);
                        }
                        SetOrignPoint(lNd2[0]);
                        TrimNode(lNd2[0]);
                        TrimNode(nd);

                        List<ContainerNode> lNd4 = FindNoOrignRoute(lNd2[0]);
                        if (lNd4 != null && lNd4.Count > 1)
                            BetweenNode(lNd2[0], lNd4, null);

                        changed = true;
                    }
                }
            }

            // true means at least one port was re-levelled, either by a new node or by a shifted
            // run.
            GC.KeepAlive(this);
            return changed;
        }
    }
}
