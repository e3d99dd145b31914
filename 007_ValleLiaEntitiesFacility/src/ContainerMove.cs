/*
 * Moves, corner-splits and separates the nodes of a Container's node graph. MoveEntities groups
 * the given entities into selection groups, copies the caller's boundaries into each group so it
 * is not split, asks IMove entities to move and then rebuilds routes through MoveSelectionGroups.
 * AcuteCornerToObtuseCorner splits a route beside a corner and turns the piece between them by 90
 * degrees. The SeparateNodes overloads walk GetAllNodes and cut route paths away from fixed or
 * module nodes through SeparateNode, DivideNode and RemoveNotch. They return the remaining node
 * set with new nodes added, which SeparateCreateParts passes to SeparateContainer. In the larger
 * overloads, nodes to delete and nodes created are gathered in separate collections and merged
 * into the result only after the walk ends.
 */
using System;
using System.Collections.Generic;

using ValleLia.Math;
using ValleLia.Drawing;
using ValleLia.Databases;

namespace ValleLia.Entities.Facility
{
    public partial class Container
    {
        #region Move

        /// <summary>
        /// Returns the selection groups built from entities, or null when entities is empty. Each
        /// group is built with the Drop and Boundary flags along moveVector. It then gets the
        /// caller's boundaries, loses deleteBoundaryNode, has its nodes moved and is passed to
        /// MoveSelectionGroups. The caller gets back exactly the groups that were processed.
        /// </summary>
        private List<SelectionNodes> MoveEntities(DbEntities entities, SelectionNodes selectionNodes, ContainerNode deleteBoundaryNode, Point moveVector, Viewport viewport, bool reversionFlag, bool addVerticalRoute)
        {
            if (entities.Count > 0)
            {
                // サブ移動グループを作成
                List<SelectionNodes> selectionList = MakeSelectionNodes(entities, (short)(Enums.MakeSelectionNodesFlags.Drop | Enums.MakeSelectionNodesFlags.Boundary), moveVector);

                foreach (SelectionNodes sentries in selectionList)
                {
                    // selectionNodes is optional. The single-entity overload passes null, and then
                    // no outer boundaries are copied.
                    if (selectionNodes != null && selectionNodes.BoundaryCount > 0)
                    {
                        // 移動時に分断しないようにバウンダリを追加する
                        for (int index = 0; index < selectionNodes.BoundaryCount; index++)
                        {
                            // A boundary is copied only when this group already selects that node
                            // and does not yet hold it as a boundary, so it is never added twice.
                            // Its drop value is read from the outer selection by indexing it with
                            // the same node.
                            if (sentries.ContainsSelection(selectionNodes.get_Boundary(index)) && !sentries.ContainsBoundary(selectionNodes.get_Boundary(index)))
                            {
                                sentries.AddBoundary(selectionNodes.get_Boundary(index));
                                sentries.AddDrop(selectionNodes.get_Boundary(index), selectionNodes[selectionNodes.get_Boundary(index)]);
                            }
                        }
                    }

                    // deleteBoundaryNode is removed from both the boundary set and the drop set.
                    // This runs after the copy step, so a boundary just copied from selectionNodes
                    // is removed as well.
                    if (deleteBoundaryNode != null)
                    {
                        // 移動時の削除バウンダリノードを除く
                        if (sentries.ContainsBoundary(deleteBoundaryNode))
                        {
                            // 選択範囲からも削除バウンダリノードを除く
                            sentries.RemoveBoundary(deleteBoundaryNode);
                        }
                        if (sentries.ContainsDrop(deleteBoundaryNode))
                        {
                            sentries.RemoveDrop(deleteBoundaryNode);
                        }
                    }

                    //移動指示   移動方向へ 見えなくちゃいけないのはこのノードなのである。。
                    if (!moveVector.IsEmpty())
                    {
                        // One MoveArg carrying moveVector is shared by every entity moved in this
                        // group.
                        MoveArg arg = new MoveArg();
                        arg.MoveVector = moveVector;
                        foreach (ContainerNode node in sentries.Selection)
                        {
                            // Only nodes for which IsRemakeMove holds are moved here, and only
                            // when the entity with the node's ID implements IMove. Other nodes are
                            // skipped in this step.
                            if (node.IsRemakeMove())
                            {
                                IMove moveNode = entities[node.ID] as IMove;
                                if (moveNode != null)
                                {
                                    moveNode.Move(arg);
                                }
                            }
                        }
                    }

                    // 選択してノードを移動し、移動の途中かできているルートは作り直しを行う
                    MoveSelectionGroups(sentries, moveVector, moveVector, viewport, reversionFlag, false, false, 0.0, false, addVerticalRoute, true);
                }

                // The list is also returned when moveVector is empty. In that case only the
                // boundary handling and MoveSelectionGroups run for each group.
                return selectionList;
            }
            // An empty entities collection moves nothing and gives null.
            return null;
        }

        /// <summary>
        /// Wraps one entity in a new DbEntities and moves it with no outer selection and no
        /// boundary node to strip. A null entity gives null.
        /// </summary>
        private List<SelectionNodes> MoveEntities(DbEntity entity, Point moveVector, Viewport viewport, bool reversionFlag, bool addVerticalRoute)
        {
            if (entity != null)
            {
                DbEntities entities = new DbEntities();
                entities.Add(entity);
                GC.KeepAlive(this);
                return this.MoveEntities(entities, null, null, moveVector, viewport, reversionFlag, addVerticalRoute);
            }
            return null;
        }

        /// <summary>
        /// Splits divideRoute at its end away from targetCornerNode and turns the new piece next to
        /// the corner by 90 degrees, returning the divided node or null. The acute flag picks which
        /// corners qualify: true handles only acute corners, false only non-acute ones. A mismatch
        /// returns null before anything is changed.
        /// </summary>
        private ContainerNode AcuteCornerToObtuseCorner(ContainerNode targetCornerNode, ContainerNode divideRoute, ContainerNode otherRoute, bool acute, Viewport viewport)
        {
            if (targetCornerNode != null && divideRoute != null && otherRoute != null)
            {
                ContainerNode divideNode;
                ContainerNode betweenNode;

                // Both vectors are taken relative to the same corner node, so IsAcuteCornerNode
                // compares the two route directions that leave it.
                Point targetVector = divideRoute.GetRemoveTiltVector(targetCornerNode);
                Point vector = otherRoute.GetRemoveTiltVector(targetCornerNode);
                if (IsAcuteCornerNode(targetVector, vector))
                {
                    if (acute == false)
                    {
                        GC.KeepAlive(this);
                        return null;
                    }
                }
                else if (acute == true)
                {
                    GC.KeepAlive(this);
                    return null;
                }

                // The rotation axis is the unit cross product of the two directions. Parallel
                // directions give a zero cross product and no axis, so the given viewport's normal
                // is used, then CurrentViewport's. With neither, the method returns null without
                // changing anything.
                Point norm = new Point();
                if (!targetVector.IsParallel(vector))
                {
                    norm = (Point.Cross(targetVector, vector)).UnitVector();
                }
                else if (viewport != null)
                {
                    norm = viewport.Normal;
                }
                else if (this.CurrentViewport != null)
                {
                    norm = this.CurrentViewport.Normal;
                }
                else
                {
                    GC.KeepAlive(this);
                    return null;
                }

                // dividePosition is the point of divideRoute on the side away from
                // targetCornerNode. The same point is passed as both positions to Movement.Set
                // below.
                Point dividePosition = divideRoute.GetRoutePointOfOtherNodeSide(targetCornerNode);
                // When DivideNode fails, nothing further is changed and null is returned.
                divideNode = DivideNode(divideRoute, dividePosition);
                if (divideNode != null)
                {
                    //分割された他のノードの弯曲ノードを分割位置から９０°振る（新しいバランスに修正）
                    betweenNode = GetBetweenRouteNode(divideNode, targetCornerNode);
                    if (betweenNode != null)
                    {
                        // The normal and the direction are turned by the same 90 degree rotation
                        // about norm, so the angle between them is kept.
                        Matrix mtx = Matrix.RotationV(norm, 90.0);
                        Point normal = betweenNode.Movement.Normal * mtx;
                        Point vec = betweenNode.Movement.Vector * mtx;
                        betweenNode.Movement.Set(dividePosition, dividePosition, vec, normal);

                        // Origins are reset and both nodes trimmed after the between node has its
                        // turned movement, so both trims see the new geometry.
                        SetOrignPoint(divideNode);
                        TrimNode(divideNode);

                        SetOrignPoint(targetCornerNode);
                        TrimNode(targetCornerNode);

                        //反転フラグ
                        if (betweenNode.Movement.IsInversion())
                        {
                            betweenNode.Movement.Set(true);
                        }
                        // Either inversion, the between node's own or otherRoute's, sets the
                        // between node's flag. Neither check clears it.
                        if (otherRoute.Movement.IsInversion())
                        {
                            betweenNode.Movement.Set(true);
                        }
                    }
                    GC.KeepAlive(this);
                    // divideNode is returned even when no between node was found. In that case
                    // only the split has happened.
                    return divideNode;
                }
                else
                {
                    return null;
                }
            }
            return null;
        }

        #endregion Move

        #region Separate

        /// <summary>
        /// Separates the whole container with no preferred node and returns the entities built by
        /// SeparateContainer.
        /// </summary>
        public DbEntities SeparateCreateParts()
        {
            return SeparateCreateParts(null);
        }

        /// <summary>
        /// Picks the node to build from, runs the full separation pass and hands both to
        /// SeparateContainer. With a null myNode, null is passed on as the build node.
        /// </summary>
        private DbEntities SeparateCreateParts(ContainerNode myNode)
        {
            ContainerNode myBuildNode = myNode;
            if (myNode != null)
            {
                // Only a route node can be swapped. If it has no parent or branch links but an
                // adjacent route, found through a changeable main node, has some, that route
                // becomes the build node. Example: a route with 0 parent and 0 branch links, whose
                // parent-side main node leads to a route with 1 link, gives that route as
                // myBuildNode.
                if (myNode.Movement.IsRoute())
                {
                    ContainerNode parentNode = myNode.GetMainNodeOfParentSide();
                    ContainerNode branchNode = myNode.GetMainNodeOfBranchSide();
                    ContainerNode otherRoute = null;
                    if (parentNode != null && parentNode.Movement.CanChangeParts())
                    {
                        // The parent side is tried first. The branch side is used only when the
                        // parent side gives no route.
                        otherRoute = GetRouteNode_OtherRouteNode(parentNode, myNode);
                    }
                    if (otherRoute == null && branchNode != null && branchNode.Movement.CanChangeParts())
                    {
                        otherRoute = GetRouteNode_OtherRouteNode(branchNode, myNode);
                    }

                    int parentCount = myNode.ParentNodeCount;
                    if ((myNode.BranchNodeCount + parentCount) == 0 && otherRoute != null && otherRoute.ParentNodeCount + otherRoute.BranchNodeCount != 0)
                    {
                        myBuildNode = otherRoute;
                    }
                }
            }

            // The parameterless SeparateNodes runs the full pass with changes applied and returns
            // the node set that SeparateContainer works on.
            ContainerNodeCollection divideNodes = SeparateNodes();

            GC.KeepAlive(this);
            return SeparateContainer(divideNodes, myBuildNode);
        }

        #region SeparateNodes

        /// <summary>
        /// Cuts the path from routeNode to the main node on one side of it. item.No 1 picks the
        /// parent side; any other value picks the branch side. Returns all container nodes with the
        /// path's inner nodes dropped and the node made by SeparateNode added. With a null argument
        /// or too short a path, the full node set is returned unchanged.
        /// </summary>
        private ContainerNodeCollection SeparateNodes(ContainerNode routeNode, FacilityItems.ChainedItem item)
        {
            List<ContainerNode> nodes;

            // Despite its name, removeNodes starts as every node and ends as the returned node
            // set.
            ContainerNodeCollection removeNodes = this.GetAllNodes();
            if (routeNode != null && item != null)
            {
                if (item.No == 1)
                {
                    nodes = routeNode.GetNodesToMainNodeOfParentSide();
                }
                else
                {
                    nodes = routeNode.GetNodesToMainNodeOfBranchSide();
                }

                // Paths of a single node, or with an end node of ID 0, are left alone.
                if (nodes != null && nodes.Count > 1 && nodes[0].ID != 0 && nodes[nodes.Count - 1].ID != 0)    //#1415 フランジはID 0有り
                {
                    if (item.No == 1)
                    {
                        // The route is trimmed at the chained item's point: at its start for port
                        // 1, at its end otherwise. This matches the side the path was taken from.
                        routeNode.Movement.Trim((short)ValleLia.Entities.Facility.Symbol.EndPosition.Start, item.Point);
                    }
                    else
                    {
                        routeNode.Movement.Trim((short)ValleLia.Entities.Facility.Symbol.EndPosition.End, item.Point);
                    }

                    int index;
                    ContainerNode node;

                    //#1603
                    index = nodes.Count - 2;
                    int lastIdx = nodes.Count - 1;
                    // Example: a path of 4 nodes gives index 2 and lastIdx 3. The notch between
                    // nodes[3] and nodes[2] is removed, and the loop below drops nodes[1] and
                    // nodes[2] from the result.
                    this.RemoveNotch(nodes[lastIdx], nodes[index]);

                    for (index = 1; index < (nodes.Count - 1); index++)
                    {
                        removeNodes.Remove(nodes[index]);
                    }

                    // SeparateNode is called on the first two path nodes, and its result joins the
                    // returned set when not null. For a two-node path nothing was dropped
                    // beforehand.
                    node = SeparateNode(nodes[1], nodes[0]);
                    if (node != null)
                    {
                        removeNodes.Add(node);
                    }
                }
            }

            GC.KeepAlive(this);
            return removeNodes;
        }

        /// <summary>
        /// Cuts route paths from a node that cannot change parts when the path runs between an
        /// entity in the given set and one outside it. Inner path nodes are dropped from the
        /// returned node set and nodes made by SeparateNode are added. deleteEntities is always
        /// replaced by a new collection and gets the entities of modules reached past each cut.
        /// </summary>
        private ContainerNodeCollection SeparateNodes(DbEntities entities, ref DbEntities deleteEntities)
        {
            List<ContainerNode> deleteNodes = null;
            deleteEntities = new DbEntities();

            List<ContainerNode> nodes;

            ContainerNodeCollection allNodes = this.GetAllNodes();
            ContainerNodeCollection removeNodes = new ContainerNodeCollection();
            ContainerNodeCollection addNodes = new ContainerNodeCollection();
            foreach (ContainerNode node in allNodes)
            {
                // Only such fixed nodes with a non-zero ID and a facility entity with chained
                // items are examined. Entities for which IsInpreMachine holds are skipped.
                if (!node.Movement.CanChangeParts())
                {
                    if (node.ID != 0)
                    {
                        FacilityEntity fEntity = this.FindFacilityEntity(node);
                        if (fEntity != null)
                        {
                            if (fEntity.ChainedItems.Count > 0)
                            {
                                if (!node.Movement.CanChangeParts() && fEntity.IsInpreMachine())
                                {
                                    continue;
                                }
                                // node.NodeCount is read on every pass, so links removed by
                                // SeparateNode change how far the loop runs.
                                for (int index = 0; index < node.NodeCount; index++)
                                {
                                    nodes = node.GetNode(index).GetNodesToRouteNodeOfOtherNodeSide(node);
                                    if (nodes != null && nodes.Count > 1 && nodes[0].ID != 0 && nodes[nodes.Count - 1].ID != 0)    //#1415 フランジはID 0有り
                                    {
                                        int lastIndex = nodes.Count - 1;
                                        // A path is cut only when exactly one of its two end IDs
                                        // is in entities. Example: end IDs 5 and 9 with entities
                                        // holding only 5 gives true != false, so the path is cut.
                                        // With both ends in or both out, it is kept.
                                        if (entities.Contains(nodes[0].ID) != entities.Contains(nodes[lastIndex].ID))
                                        {
                                            // The notch at the first node is removed and every
                                            // inner node is queued in removeNodes. The two end
                                            // nodes stay.
                                            this.RemoveNotch(nodes[0], nodes[1]);
                                            for (int nodeIndex = 1; nodeIndex < (nodes.Count - 1); nodeIndex++)
                                            {
                                                removeNodes.Add(nodes[nodeIndex]);
                                            }

                                            //#1646 ルートノードで繋がっているモジュールは削除
                                            deleteNodes = new List<ContainerNode>();
                                            int lastNodeIndex = nodes.Count - 1;
                                            // deleteNodes is filled by
                                            // GetNodes_BentnessNodeOfOtherNodeSide, starting at
                                            // the path's last node and going away from nodes[0].
                                            nodes[lastNodeIndex].GetNodes_BentnessNodeOfOtherNodeSide(nodes[0], ref deleteNodes);

                                            // Only lists of two or more nodes are used. A last
                                            // entry that is a non-route main node is dropped
                                            // unless it is a joint with exactly one link. Example:
                                            // a main node with 1 parent and 1 branch link has
                                            // count 2, so it is dropped even if it is a joint.
                                            if (deleteNodes != null && deleteNodes.Count > 1)
                                            {
                                                int index1 = deleteNodes.Count - 1;
                                                if (!deleteNodes[index1].IsRoute())
                                                {
                                                    int index2 = deleteNodes.Count - 1;
                                                    if (deleteNodes[index2].IsMainNode())
                                                    {
                                                        int index3 = deleteNodes.Count - 1;
                                                        ContainerNode lastNode = deleteNodes[index3];
                                                        int count = lastNode.ParentNodeCount + lastNode.BranchNodeCount;
                                                        if (count != 1 || !lastNode.IsJoint())
                                                        {
                                                            int index4 = deleteNodes.Count - 1;
                                                            deleteNodes.RemoveAt(index4);
                                                        }
                                                    }
                                                }

                                                // Entities are added in list order, skipping ID 0
                                                // and IDs already present. The walk stops at the
                                                // first non-route main node that cannot turn, so
                                                // nothing past it is queued.
                                                for (int listIndex = 0; listIndex < deleteNodes.Count; listIndex++)
                                                {
                                                    if (deleteNodes[listIndex].ID == 0)
                                                    {
                                                        continue;
                                                    }
                                                    if (deleteEntities.Contains(deleteNodes[listIndex].ID))
                                                    {
                                                        continue;
                                                    }
                                                    if (!deleteNodes[listIndex].IsRoute() && deleteNodes[listIndex].IsMainNode() && !deleteNodes[listIndex].Movement.CanTurn())
                                                    {
                                                        break;
                                                    }

                                                    deleteEntities.Add(this.FindEntity(deleteNodes[listIndex].ID));
                                                }
                                            }

                                            int lastNodeIndex2 = nodes.Count - 1;
                                            // On success the new node is queued for the result and
                                            // index is decremented. After the loop's increment,
                                            // the same link index is read again.
                                            ContainerNode node2 = SeparateNode(nodes[0], nodes[lastNodeIndex2]);
                                            if (node2 != null)
                                            {
                                                addNodes.Add(node2);
                                                index--;
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }

            // The removals and additions are applied only after the foreach over allNodes has
            // ended.
            allNodes.Remove(removeNodes);
            allNodes.Add(addNodes);
            GC.KeepAlive(this);

            return allNodes;
        }

        /// <summary>
        /// Runs the full separation pass over every non-route node. Returns the container's node
        /// set minus the nodes queued for deletion, plus the nodes created. retIsSeparate is set
        /// when the junction or extend step separates a link, or in check-only mode would separate
        /// one. isCheckOnly is passed only to those two steps.
        /// </summary>
        private ContainerNodeCollection SeparateNodes(bool isCheckOnly, ref bool retIsSeparate)
        {
            bool byPass = false;

            List<ContainerNode> second;
            List<ContainerNode> listModuleNodes;
            ContainerNodeCollection allNodes;
            int idx;
            bool skip;
            FacilityItems.ChainedItem secondChainedItem = null;
            FacilityItems.ChainedItem firstChainedItem = null;
            FacilityItems.ChainedItem item;
            ContainerNodeCollection removeNodes;
            ContainerNodeCollection addNodes = new ContainerNodeCollection();
            retIsSeparate = false;
            // removeNodes holds every node to walk and becomes the result after the walk. allNodes
            // starts empty, collects the nodes to delete and is handed to the helpers as their
            // delNodes.
            removeNodes = this.GetAllNodes();
            allNodes = new ContainerNodeCollection();
            foreach (ContainerNode node2 in removeNodes)
            {
                // A node already queued for deletion by an earlier step is not processed again.
                if (!allNodes.Contains(node2))
                {
                    if (!node2.Movement.IsRoute())
                    {
                        if (!SeparateNodes_WedgeNode(node2))
                        {
                            // The junction step is tried before the extend step. Once either
                            // reports a separation, the node gets no further handling in this
                            // pass.
                            if (SeparateNodes_JunctionNode(node2, addNodes, allNodes, isCheckOnly))
                            {
                                retIsSeparate = true;
                                continue;
                            }
                            if (SeparateNodes_ExtendSopt(node2, addNodes, allNodes, isCheckOnly))
                            {
                                retIsSeparate = true;
                                continue;
                            }
                            // The route cutting below is reached by two kinds of node. One is a
                            // changeable main node that either has one link, or is a boundary
                            // module on neither side and has every chained item linked. The other
                            // is any node for which IsModuleNodeAndRouteNode holds.
                            if (((node2.Movement.CanChangeParts() && (node2.IsMainNode())) && (((node2.ParentNodeCount + node2.BranchNodeCount) == 1) ||
                                ((!this.IsBoundaryModuleNode(node2, true) && !this.IsBoundaryModuleNode(node2, false)) && this.IsChainedMain(node2.ID)))) || this.IsModuleNodeAndRouteNode(node2))
                            {
                                FacilityEntity fEntity;
                                // A node that cannot change parts gets here only through
                                // IsModuleNodeAndRouteNode. It is still skipped when its entity's
                                // IsInpreMachine holds or its movement cannot turn.
                                if (!node2.Movement.CanChangeParts())
                                {
                                    fEntity = this.FindFacilityEntity(node2);
                                    if ((fEntity != null) && (fEntity.IsInpreMachine() || !node2.Movement.CanTurn()))
                                    {
                                        continue;
                                    }
                                }
                                // routeByPass records whether any link of this node was cut. After
                                // both loops it decides whether the node's removal step runs.
                                bool routeByPass = false;
                                for (int i = 0; i < node2.NodeCount; i++)
                                {
                                    // second is the node path from this node along link i to a
                                    // route node. Only paths of at least two nodes are handled.
                                    second = node2.GetNodesToRouteNode(i);
                                    if (((second != null) && (second.Count > 1)))
                                    {
                                        secondChainedItem = null;
                                        firstChainedItem = null;
                                        Point orignPoint;
                                        int lastIndex;
                                        Point point2;
                                        int index2;

                                        point2 = new Point();
                                        index2 = second.Count - 2;
                                        lastIndex = second.Count - 1;
                                        // SetBackModuleRouteNode gets the last two nodes of the
                                        // path. It fills point2 and both chained items through
                                        // ref, and its return value is kept in point3.
                                        Point point3 = this.SetBackModuleRouteNode(second[lastIndex], second[index2], false, ref point2, ref firstChainedItem, ref secondChainedItem, ref byPass);
                                        // This applies when both chained items exist and the node
                                        // is neither shape B nor shape S. point2 is cleared if the
                                        // node's origin projects onto each item with nearly the
                                        // same offset, so only a difference between the two
                                        // projections keeps point2.
                                        if (((secondChainedItem != null) && (firstChainedItem != null)) && !node2.IsShapeB() && !node2.IsShapeS())
                                        {
                                            orignPoint = node2.Movement.OrignPoint;
                                            Point point6 = node2.Movement.OrignPoint;
                                            Point point7 = secondChainedItem.Project(point6) - orignPoint;
                                            Point point4 = node2.Movement.OrignPoint;
                                            Point point5 = node2.Movement.OrignPoint;
                                            Point point8 = firstChainedItem.Project(point5) - point4;
                                            if (point8.IsNear(point7))
                                            {
                                                point2 = Point.Empty;
                                            }
                                        }

                                        if (node2.IsWedgeNode())
                                        {
                                            ContainerNode wedgeParentRouteNode = node2.GetWedgeParentRouteNode();
                                            if (object.ReferenceEquals(wedgeParentRouteNode, second[second.Count - 1]))
                                            {
                                                ContainerNode wedgeBranchRouteNode = node2.GetWedgeBranchRouteNode();
                                                if (wedgeBranchRouteNode != null)
                                                {
                                                    Line p = wedgeBranchRouteNode.Movement.GetLowerLine();
                                                    Line line3 = wedgeParentRouteNode.Movement.GetLowerLine();
                                                    Line line = default(Line);
                                                    if (line3.GetCrossPoint(p, ref line))
                                                    {
                                                        if (!line.S.IsNear(line.E))
                                                        {
                                                            second[0].RemoveOfNodeSide(second[1]);
                                                            second[1].RemoveOfNodeSide(second[0]);
                                                            i++;
                                                            routeByPass = true;
                                                        }
                                                        else
                                                        {
                                                            item = this.GetChainedItem(node2.ID, (short)ValleLia.Entities.Facility.Symbol.EndPosition.Start);
                                                            if ((item != null) && !line.S.IsNear(item.CenterPoint))
                                                            {
                                                                second[0].RemoveOfNodeSide(second[1]);
                                                                second[1].RemoveOfNodeSide(second[0]);
                                                                i++;
                                                                routeByPass = true;
                                                            }
                                                        }
                                                    }
                                                }
                                                continue;
                                            }
                                        }
                                        // When point3 and point2 both pass IsNear() and a second
                                        // chained item was found, this link is not cut.
                                        if (((point3.IsNear() && point2.IsNear()) && !(secondChainedItem == null)))
                                        {
                                            continue;
                                        }
                                        if ((second.Count <= 2) || ((second.Count >= 2) && object.ReferenceEquals(node2.GetWedgeBranchRouteNode(), second[second.Count - 1])))
                                        {
                                            // The cut is skipped for a two-link node that is shape
                                            // S with ID 0, or for which IsQuestionParts holds,
                                            // when both routes' points at it coincide. It still
                                            // happens when both routes are module routes whose
                                            // chained items sit at different points. The first
                                            // item's vector must also point the same way as the
                                            // offset from the second item's point to the first's.
                                            if (((node2.IsShapeS() && (node2.ID == 0)) || this.IsQuestionParts(node2)) && (node2.NodeCount == 2))
                                            {
                                                Point routePointOfNodeSide = node2.GetRouteNode(0).GetRoutePointOfNodeSide(node2);
                                                Point point = node2.GetRouteNode(1).GetRoutePointOfNodeSide(node2);
                                                if (routePointOfNodeSide.IsNear(point))
                                                {
                                                    skip = true;
                                                    if ((this.IsModuleRouteNode(node2.GetRouteNode(0)) && this.IsModuleRouteNode(node2.GetRouteNode(1))))
                                                    {
                                                        short portNo = (short)node2.GetRouteNode(0).GetPortNo(node2);
                                                        FacilityItems.ChainedItem chainedItem = this.GetChainedItem(node2.GetRouteNode(0).ID, portNo);
                                                        short portNo2 = (short)node2.GetRouteNode(1).GetPortNo(node2);
                                                        FacilityItems.ChainedItem item4 = this.GetChainedItem(node2.GetRouteNode(1).ID, portNo2);
                                                        if (((((chainedItem != null) && (item4 != null)) && !chainedItem.Point.IsNear(item4.Point)) && chainedItem.Vector.IsSameDirection(chainedItem.Point - item4.Point)))
                                                        {
                                                            skip = false;
                                                        }
                                                    }
                                                    if (skip)
                                                    {
                                                        // i++ plus the loop's own increment skips the next
                                                        // link too. With two links and i at 0, i becomes 2
                                                        // and the loop ends.
                                                        i++;
                                                        continue;
                                                    }
                                                }
                                            }
                                            ContainerNode secondNode = second[second.Count - 1];
                                            // A short path is cut directly. Then i is decremented
                                            // so the loop reads the same index on its next pass.
                                            ContainerNode node5 = this.SeparateNode(second[0], secondNode, true, false);
                                            addNodes.Add(node5);
                                            i += -1;
                                            routeByPass = true;
                                            continue;
                                        }
                                        // For a longer path, each node except the last first gets
                                        // RemoveSingleID against the last node. Then the boundary
                                        // modules along the path are found.
                                        for (index2 = 0; index2 < (second.Count - 1); index2++)
                                        {
                                            this.RemoveSingleID(second[index2], second[second.Count - 1]);
                                        }
                                        listModuleNodes = this.GetBoundaryModuleNodes(second);
                                        // vector runs to the first chained item's point from the
                                        // second item's point, or from the origin of the node
                                        // before the last when there is no second item. Example:
                                        // first item at x 10 and second at x 4 gives an offset of
                                        // 6 along x.
                                        Point vector = new Point();
                                        if (secondChainedItem == null)
                                        {
                                            Point point12 = second[second.Count - 2].Movement.OrignPoint;
                                            vector = firstChainedItem.Point - point12;
                                        }
                                        else
                                        {
                                            vector = firstChainedItem.Point - secondChainedItem.Point;
                                        }
                                        // Every boundary module except the one at index 0 is
                                        // shifted by vector.
                                        for (index2 = 1; index2 < listModuleNodes.Count; index2++)
                                        {
                                            this.MoveNode(listModuleNodes[index2], vector);
                                        }
                                        // With one boundary module, the last path node is divided
                                        // at the first chained item's point. DivideNode returns
                                        // one new node and fills node8 through ref, and both are
                                        // added to the result.
                                        if (listModuleNodes.Count == 1)
                                        {
                                            ContainerNode node8;
                                            ContainerNode node9;
                                            ContainerNode node11;
                                            uint id = second[second.Count - 1].ID;
                                            node8 = null;
                                            node11 = this.DivideNode(second[second.Count - 1], firstChainedItem.Point, true, ref node8);
                                            addNodes.Add(node11);
                                            addNodes.Add(node8);

                                            node9 = this.GetBetweenRouteNode(node11, second[second.Count - 2]);
                                            // If the route between the new node and the node
                                            // before the last is not node8, the IDs are rotated.
                                            // node9 takes node8's ID and node8 takes the last
                                            // node's original ID.
                                            if (!object.ReferenceEquals(node9, node8))
                                            {
                                                node9.ID = node8.ID;
                                                node8.ID = id;
                                            }
                                            // node9 loses its module entity, is moved by the
                                            // opposite of vector and is then cut from node11.
                                            this.ClearModuleEntity(node9);

                                            node9.Movement.Move(-vector);

                                            ContainerNode node12 = this.SeparateNode(node9, node11, false, false);
                                            addNodes.Add(node12);
                                            routeByPass = true;
                                        }
                                        else if (listModuleNodes.Count < second.Count)
                                        {
                                            // This covers several boundary modules but fewer than
                                            // the path nodes. The path is reversed, and the node
                                            // at index listModuleNodes.Count is cut from the last
                                            // boundary module. That module is trimmed at its start
                                            // to the chained item of the port facing that node;
                                            // e.g. 2 modules in a 5-node path use second[2].
                                            second.Reverse();
                                            FacilityItems.ChainedItem item7 = this.GetChainedItem(listModuleNodes[listModuleNodes.Count - 1].ID, (short)second[listModuleNodes.Count].GetPortNo(listModuleNodes[listModuleNodes.Count - 1]));
                                            this.SeparateNode(listModuleNodes[listModuleNodes.Count - 1], second[listModuleNodes.Count]);
                                            listModuleNodes[listModuleNodes.Count - 1].Movement.Trim((short)ValleLia.Entities.Facility.Symbol.EndPosition.Start, item7.Point);
                                            // A new route node on the chained item is added only
                                            // when at least one more path node follows the cut
                                            // node. Example: 2 modules in a 4-node path gives 3 <
                                            // 4, so one is added.
                                            if (listModuleNodes.Count + 1 < second.Count)
                                            {
                                                short no = (short)second[listModuleNodes.Count].GetPortNo(listModuleNodes[listModuleNodes.Count - 1]);
                                                addNodes.Add(this.AddRouteNodeToChainedItem(second[listModuleNodes.Count], this.FindFacilityEntity(second[listModuleNodes.Count]), no));
                                            }
                                            // A non-flange module gets the "Node" movement. Either
                                            // way its movement is then Set(false).
                                            if (!this.FindFacilityEntity(listModuleNodes[listModuleNodes.Count - 1]).IsFlange())
                                            {
                                                string name = "Node";
                                                this.SetMovement(listModuleNodes[listModuleNodes.Count - 1], name);
                                            }
                                            listModuleNodes[listModuleNodes.Count - 1].Movement.Set(false);
                                            routeByPass = true;
                                        }
                                    }
                                }
                                // The second loop re-reads each link's path after the first loop's
                                // cuts. It handles paths where the last boundary module and the
                                // next node meet at chained items of different sizes.
                                for (int index = 0; index < node2.NodeCount; index++)
                                {
                                    listModuleNodes = node2.GetNodesToRouteNode(index);
                                    if (((listModuleNodes != null) && (listModuleNodes.Count > 1)))
                                    {
                                        List<ContainerNode> boundaryNodes = this.GetBoundaryModuleNodes(listModuleNodes);
                                        if (boundaryNodes.Count < listModuleNodes.Count)
                                        {
                                            ContainerNode node17;
                                            listModuleNodes.Reverse();
                                            FacilityItems.ChainedItem item9 = this.GetChainedItem(boundaryNodes[boundaryNodes.Count - 1].ID, (short)boundaryNodes[boundaryNodes.Count - 1].GetPortNo(listModuleNodes[boundaryNodes.Count]));
                                            FacilityItems.ChainedItem item10 = this.GetChainedItem(listModuleNodes[boundaryNodes.Count].ID, (short)listModuleNodes[boundaryNodes.Count].GetPortNo(boundaryNodes[boundaryNodes.Count - 1]));

                                            // When the next node has no chained item on that port
                                            // and is a proxy, the item is looked up on the
                                            // branching node past it.
                                            if ((item10 == null) && listModuleNodes[boundaryNodes.Count].Movement.IsProxy())
                                            {
                                                node17 = listModuleNodes[boundaryNodes.Count].GetNodeToBranchingNodeOfOtherNodeSide(boundaryNodes[boundaryNodes.Count - 1]);
                                                if (node17 != null)
                                                {
                                                    item10 = this.GetChainedItem(node17.ID, (short)node17.GetPortNo(listModuleNodes[boundaryNodes.Count]));
                                                }
                                            }

                                            if ((item9 != null) && (item10 != null))
                                            {
                                                ContainerNode node13;
                                                // Equal sizes by the document's size table leave the
                                                // link as it is, so only a size change leads to a
                                                // cut.
                                                if (item9.IsEqualsSize(item10, FacilityItems.Size.GetSizeTable(this.DocumentSettings)))
                                                {
                                                    continue;
                                                }
                                                listModuleNodes.Reverse();
                                                // The path is put back in its first order. A path of
                                                // at most two nodes is cut directly in the else
                                                // branch, and its index is read again.
                                                if (listModuleNodes.Count > 2)
                                                {
                                                    for (int index2 = 0; index2 < (listModuleNodes.Count - 1); index2++)
                                                    {
                                                        this.RemoveSingleID(listModuleNodes[index2], listModuleNodes[listModuleNodes.Count - 1]);
                                                    }
                                                    // With one boundary module, the last node is divided
                                                    // at item9's point and IDs are rotated as in the
                                                    // first loop. The between route takes item10's size
                                                    // and is flagged RemakeSize before it is cut.
                                                    if (boundaryNodes.Count == 1)
                                                    {
                                                        uint lastModuleID;
                                                        lastModuleID = listModuleNodes[listModuleNodes.Count - 1].ID;
                                                        node13 = null;
                                                        ContainerNode first = this.DivideNode(listModuleNodes[listModuleNodes.Count - 1], item9.Point, true, ref node13);
                                                        addNodes.Add(first);
                                                        addNodes.Add(node13);
                                                        ContainerNode node14 = this.GetBetweenRouteNode(first, listModuleNodes[listModuleNodes.Count - 2]);
                                                        if (!object.ReferenceEquals(node14, node13))
                                                        {
                                                            node14.ID = node13.ID;
                                                            node13.ID = lastModuleID;
                                                        }
                                                        this.ClearModuleEntity(node14);
                                                        node14.SetWorkSize(item10.Size);
                                                        node14.FlagOr = ContainerNode.WorkFlag.RemakeSize;
                                                        ContainerNodeCollection containerNodes = node14.FlagsOrSelection(true);
                                                        containerNodes.Add(node14);
                                                        containerNodes = first.FlagsOrSelection(true);
                                                        containerNodes.Add(first);
                                                        ContainerNode node15 = this.SeparateNode(node14, first, false, false);
                                                        addNodes.Add(node15);
                                                        routeByPass = true;
                                                    }
                                                    else if (boundaryNodes.Count < listModuleNodes.Count)
                                                    {
                                                        listModuleNodes.Reverse();
                                                        FacilityItems.ChainedItem item11 = this.GetChainedItem(boundaryNodes[boundaryNodes.Count - 1].ID, (short)listModuleNodes[boundaryNodes.Count].GetPortNo(boundaryNodes[boundaryNodes.Count - 1]));
                                                        this.SeparateNode(boundaryNodes[boundaryNodes.Count - 1], listModuleNodes[boundaryNodes.Count]);
                                                        boundaryNodes[boundaryNodes.Count - 1].Movement.Trim((short)ValleLia.Entities.Facility.Symbol.EndPosition.Start, item11.Point);
                                                        if (boundaryNodes.Count + 1 < listModuleNodes.Count)
                                                        {
                                                            short modulePortNo = (short)listModuleNodes[boundaryNodes.Count].GetPortNo(boundaryNodes[boundaryNodes.Count - 1]);
                                                            addNodes.Add(this.AddRouteNodeToChainedItem(listModuleNodes[boundaryNodes.Count], this.FindFacilityEntity(listModuleNodes[boundaryNodes.Count]), modulePortNo));
                                                        }

                                                        fEntity = this.FindFacilityEntity(boundaryNodes[boundaryNodes.Count - 1]);
                                                        if ((fEntity != null) && !fEntity.IsFlange())
                                                        {
                                                            string name = "Node";
                                                            this.SetMovement(boundaryNodes[boundaryNodes.Count - 1], name);
                                                        }
                                                        boundaryNodes[boundaryNodes.Count - 1].Movement.Set(false);
                                                        routeByPass = true;
                                                    }
                                                }
                                                else
                                                {
                                                    idx = listModuleNodes.Count - 1;
                                                    ContainerNode item14 = this.SeparateNode(listModuleNodes[0], listModuleNodes[idx], true, false);
                                                    addNodes.Add(item14);
                                                    index += -1;
                                                    routeByPass = true;
                                                }
                                            }
                                        }
                                    }
                                }
                                // After the loops, a node with a cut link that can turn is
                                // removed. First, a proxy with one link to a non-route node hands
                                // its place to that neighbour, including the container's Nodes
                                // reference, and the neighbour is trimmed.
                                if (routeByPass && node2.Movement.CanTurn() && !node2.IsWedgeNode())
                                {
                                    if (node2.Movement.IsProxy())
                                    {
                                        int connectionCount = node2.ParentNodeCount + node2.BranchNodeCount;
                                        if (connectionCount == 1)
                                        {
                                            if (!node2.GetNode(0).IsRoute())
                                            {
                                                ContainerNode branchNode = node2.GetNode(0);
                                                branchNode.ReplaceOfNodeSide(node2, null);
                                                node2.LinkageClear();
                                                if (object.ReferenceEquals(node2, this.Nodes))
                                                {
                                                    this.Nodes = branchNode;
                                                }
                                                branchNode.Movement.Set(false);
                                                this.TrimNode(branchNode);
                                            }
                                        }
                                    }
                                    // A plain node's entity is deleted and its neighbours get
                                    // RemakeJoint. A node that is both module and route keeps its
                                    // entity and instead takes a clone of the entity's chained
                                    // items as work data.
                                    if (!this.IsModuleNodeAndRouteNode(node2))
                                    {
                                        this.DeleteEntity(node2, true);
                                        node2.SetRemakeFlag_AroundNode(ContainerNode.WorkFlag.RemakeJoint);
                                    }
                                    else
                                    {
                                        FacilityEntity entity;
                                        entity = this.FindFacilityEntity(node2);
                                        if (entity != null)
                                        {
                                            node2.SetWorkChainedItems(entity.ChainedItems.Clone());
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }

            // The result is all walked nodes, minus those queued for deletion in allNodes, plus
            // every node created.
            removeNodes.Remove(allNodes);
            removeNodes.Add(addNodes);

            GC.KeepAlive(this);
            return removeNodes;
        }

        /// <summary>
        /// Runs the full pass with changes applied. Whether anything was separated is not returned.
        /// </summary>
        private ContainerNodeCollection SeparateNodes()
        {
            bool isSeparate = false;
            return this.SeparateNodes(false, ref isSeparate);
        }

        /// <summary>
        /// くさびノードは分離しない（くさびはルートに付いたまま、くさびの処理で扱う）。
        /// </summary>
        private bool SeparateNodes_WedgeNode(ContainerNode node)
        {
            return node != null && node.IsWedgeNode();
        }

        /// <summary>
        /// 部品を変えられない機器などのノード（接続口のある要素）で、ルートから離れた接続口を分離する。
        /// </summary>
        private bool SeparateNodes_JunctionNode(ContainerNode node, ContainerNodeCollection addNodes, ContainerNodeCollection delNodes, bool isCheckOnly)
        {
            // The junction step and the extend step use the same fixed-entity filter. They differ
            // only in the extendSeparate flag passed on.
            FacilityEntity fEntity = SeparateNodes_GetFixedEntity(node);
            if (fEntity == null)
            {
                return false;
            }
            return SeparateNodes_Separate(node, fEntity, false, addNodes, delNodes, isCheckOnly);
        }

        /// <summary>
        /// 延長する接続口（ChainedItem.IsExtend）を持つ要素のノードで、その接続口を分離する。
        /// </summary>
        private bool SeparateNodes_ExtendSopt(ContainerNode node, ContainerNodeCollection addNodes, ContainerNodeCollection delNodes, bool isCheckOnly)
        {
            FacilityEntity fEntity = SeparateNodes_GetFixedEntity(node);
            if (fEntity == null)
            {
                return false;
            }
            return SeparateNodes_Separate(node, fEntity, true, addNodes, delNodes, isCheckOnly);
        }

        /// <summary>
        /// 分離の対象になる要素: 部品を変えられないノードの要素で、接続口があり、機器内部品でないもの
        /// </summary>
        private FacilityEntity SeparateNodes_GetFixedEntity(ContainerNode node)
        {
            // Nodes with ID 0 and route nodes are also rejected. A null or empty ChainedItems
            // gives null as well.
            if (node == null || node.ID == 0 || node.Movement.IsRoute() || node.Movement.CanChangeParts())
            {
                return null;
            }
            FacilityEntity fEntity = this.FindFacilityEntity(node);
            if (fEntity == null || fEntity.ChainedItems == null || fEntity.ChainedItems.Count == 0 || fEntity.IsInpreMachine())
            {
                return null;
            }
            return fEntity;
        }

        /// <summary>
        /// 主ノードの要素が、接続口のすべてでノードにつながっているか
        /// </summary>
        private bool IsChainedMain(uint id)
        {
            // Example: an entity with 3 chained items and a node with 1 parent and 2 branch links
            // gives true, while 3 items with 2 links gives false. A missing node or entity gives
            // false.
            ContainerNode node = GetNode(id);
            FacilityEntity fEntity = this.FindFacilityEntity(id);
            if (node == null || fEntity == null || fEntity.ChainedItems == null)
            {
                return false;
            }
            bool result = fEntity.ChainedItems.Count == node.ParentNodeCount + node.BranchNodeCount;
            GC.KeepAlive(this);
            return result;
        }

        /// <summary>
        /// 分離でできたノードに付くルートのうち、向きが反転した（折り返した）ものを削除の対象にする。
        /// </summary>
        /// <returns>折り返したルートがあり、ノードごと削除の対象にしたとき true</returns>
        private bool DeleteTurnBackRoutes(ContainerNode node, ContainerNodeCollection delNodes)
        {
            // A null node or a null collection changes nothing.
            if (node == null || delNodes == null)
            {
                return false;
            }
            bool deleted = false;
            int count = node.ParentNodeCount + node.BranchNodeCount;
            // Every link is checked through GetRouteNode, and each inverted route is queued. The
            // node itself is queued once, after the loop, only if at least one was found.
            for (int i = 0; i < count; i++)
            {
                ContainerNode route = node.GetRouteNode(i);
                if (route != null && route.Movement.IsInversion())
                {
                    delNodes.Add(route);
                    deleted = true;
                }
            }
            if (deleted)
            {
                delNodes.Add(node);
            }
            GC.KeepAlive(this);
            return deleted;
        }

        /// <summary>
        /// Walks each link of a fixed node, finds the path to the route node beyond it, and cuts
        /// the path when the port qualifies. In extend mode the port's chained item must exist and
        /// report IsExtend; otherwise IsJunctionSeparate must accept the path. Returns whether any
        /// port qualified.
        /// </summary>
        private bool SeparateNodes_Separate(ContainerNode node, FacilityEntity fEntity, bool extendSeparate, ContainerNodeCollection addNodes, ContainerNodeCollection delNodes, bool isCheckOnly)
        {
            bool anySeparated = false;
            // The link count is read on every pass. After each cut, index is decremented so the
            // same index is read again.
            for (int index = 0; index < (node.ParentNodeCount + node.BranchNodeCount); index++)
            {
                short portNo = (short)node.GetPortNo(node.GetNode(index));
                List<ContainerNode> routeNodes = node.GetNode(index).GetNodesToRouteNodeOfOtherNodeSide(node);
                if (routeNodes.Count > 1)
                {
                    FacilityItems.ChainedItem chainedItem = null;

                    if (extendSeparate)
                    {
                        chainedItem = fEntity.GetChainedItem(portNo);
                        if ((chainedItem == null) || !chainedItem.IsExtend())
                        {
                            continue;
                        }
                    }
                    else
                    {
                        if (!this.IsJunctionSeparate(routeNodes, fEntity, portNo))
                        {
                            continue;
                        }
                    }

                    // anySeparated is set before the isCheckOnly test, so a check-only call
                    // reports a separation without touching any node.
                    anySeparated = true;

                    if (isCheckOnly)
                        continue;

                    // With two or more boundary modules on the path, inner modules are kept and
                    // moved onto the line of the first module. Other inner nodes are removed from
                    // the first node and queued for deletion.
                    List<ContainerNode> lstBoundaryModules = this.GetBoundaryModuleNodes(routeNodes);
                    if ((lstBoundaryModules != null) && (lstBoundaryModules.Count > 1))
                    {
                        for (int nodeIndex = 1; nodeIndex < (routeNodes.Count - 1); nodeIndex++)
                        {
                            if (lstBoundaryModules.Contains(routeNodes[nodeIndex]))
                            {
                                Point vector;
                                Point point = routeNodes[nodeIndex].Movement.OrignPoint;
                                Point orignPoint = routeNodes[nodeIndex].Movement.OrignPoint;
                                Line line = lstBoundaryModules[0].Movement.GetLine();
                                // vector is the projection of the origin onto that line minus the
                                // origin. An origin 3 units off the line gives a move of length 3
                                // onto it.
                                vector = line.Project(orignPoint) - point;
                                this.MoveNode(routeNodes[nodeIndex], vector);
                            }
                            else
                            {
                                this.RemoveNode(routeNodes[0], routeNodes[nodeIndex]);
                                delNodes.Add(routeNodes[nodeIndex]);
                            }
                        }

                        // The first path node is then cut from the last boundary module, which is
                        // trimmed and has its movement Set(false).
                        int index4 = lstBoundaryModules.Count - 1;
                        this.SeparateNode(routeNodes[0], lstBoundaryModules[index4]);
                        this.TrimNode(lstBoundaryModules[lstBoundaryModules.Count - 1]);
                        lstBoundaryModules[lstBoundaryModules.Count - 1].Movement.Set(false);
                        index--;
                    }
                    else
                    {
                        // Otherwise the whole inner path is deleted. The notch at the first node
                        // is removed and every node between the two ends is queued.
                        this.RemoveNotch(routeNodes[0], routeNodes[1]);
                        for (int nodeIndex = 1; nodeIndex < (routeNodes.Count - 1); nodeIndex++)
                        {
                            delNodes.Add(routeNodes[nodeIndex]);
                        }

                        // IsLegType is true only in extend mode, where chainedItem was found. It
                        // is passed to SeparateNode as its third argument.
                        bool IsLegType = (chainedItem != null);
                        int lastNodeIndex = routeNodes.Count - 1;
                        ContainerNode node2 = this.SeparateNode(routeNodes[0], routeNodes[lastNodeIndex], IsLegType, false);
                        if (node2 != null)
                        {
                            index--;
                            // The far end of the path is flagged RemakeUnconditional. The new node
                            // is kept only when DeleteTurnBackRoutes finds no inverted route on
                            // it; otherwise it and those routes are queued for deletion.
                            routeNodes[routeNodes.Count - 1].FlagOr = ContainerNode.WorkFlag.RemakeUnconditional;
                            if (!this.DeleteTurnBackRoutes(node2, delNodes))
                            {
                                addNodes.Add(node2);
                            }
                        }
                    }
                }
            }
            GC.KeepAlive(this);
            return anySeparated;
        }

        #endregion SeparateNodes

        #endregion Separate
    }
}
