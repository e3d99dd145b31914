/*
 * Works out which database entities must move together with a selection when junctions, necks,
 * joints and module routes are moved, by walking the container's node graph outward from each
 * selected entity's node. Each method takes a DbEntities collection and looks up nodes with
 * GetNode. It walks neighbour, straight-run or main-node chains and maps nodes back to entities
 * with FindFacilityEntity or FindEntity, skipping nodes whose ID is zero.
 * IncreaseOrDecreaseByModule edits the collection passed in; the other methods return new
 * collections or ID lists. GetEntitiesByJunction also uses chained items to test whether a port
 * stays aligned once the move vector is applied.
 */
using ValleLia.Databases;
using ValleLia.Entities.FacilityItems;
using System;
using System.Collections.Generic;

namespace ValleLia.Entities.Facility
{
    public partial class Container : SystemEntity, IMove, IFireCompartmentRoute
    {
        /// <summary>
        /// Return moving entities by junction.
        /// </summary>
        public DbEntities GetEntitiesByJunction(DbEntities entities, ValleLia.Math.Point moveVector, bool rotate)
        {
            // Collects the result: every input entity plus the extra entities found along each
            // junction path. extendEntities holds entities that must stay out of the result. They
            // are removed from moveEntities only at the end, so removal wins over any earlier
            // addition.
            DbEntities moveEntities = new DbEntities();
            DbEntities extendEntities = new DbEntities();
            List<ContainerNode> localMoveNodes;

            ContainerNode node;
            ContainerNode portNode;
            foreach (var entity in entities.Values)
            {
                // Entities with no node in this container add nothing beyond being copied into the
                // result at the end.
                node = GetNode(entity.ID);
                if (node == null) continue;

                // Fixed, non-route nodes take this branch and route nodes take the else-if branch
                // below. Any other node, such as a changeable non-route part, adds nothing extra.
                if (!node.Movement.IsRoute() && !node.Movement.CanChangeParts())
                {
                    // Each connection index i, covering parent-side then branch-side neighbours,
                    // yields one path from this node out to a route node.
                    for (int i = 0; i < node.ParentNodeCount + node.BranchNodeCount; i++)
                    {
                        localMoveNodes = node.GetNodesToRouteNode(i);
                        // A path needs the start node and at least one more; a null or single-node
                        // path has nothing to drag along.
                        if (localMoveNodes == null || localMoveNodes.Count <= 1) continue;
                        if (rotate)
                        {
                            // The last two path nodes give the route node and the node before it,
                            // so the search continues away from the start along the far side.
                            int indexBranch = localMoveNodes.Count - 2;
                            int indexRoute = localMoveNodes.Count - 1;
                            var branchNodes = localMoveNodes[indexRoute].GetNodes_StraightNodeToBranchingNodeOfOtherNodeSide(localMoveNodes[indexBranch]);
                            if (branchNodes != null && branchNodes.Count > 0)
                            {
                                // rotationIndex is where the run is divided by the maximum main
                                // route length in the current viewport. A negative value means
                                // there is no division point, and the normal path handling below
                                // is used instead.
                                int rotationIndex = GetDivideNodesIndexByLength(branchNodes, GetMaximumMainRouteLength(), CurrentViewport, true, false);
                                if (rotationIndex >= 0)
                                {
                                    int frwardIndex = -1;//経路幅を変更するインデックス
                                    int k;
                                    // Walks back from the division point toward the start.
                                    // frwardIndex holds the nearest route index at or after k, so
                                    // the vector checked is that of the route just beyond the
                                    // candidate part. The loop stops at the first changeable,
                                    // non-turning main part whose following route is not parallel
                                    // to the viewport normal; otherwise k ends at -1.
                                    for (k = rotationIndex; k >= 0; k--)
                                    {
                                        frwardIndex = branchNodes[k].IsRoute() ? k : frwardIndex;
                                        if (!branchNodes[k].IsRoute() && branchNodes[k].IsMainNode() &&
                                            branchNodes[k].Movement.CanChangeParts() && !branchNodes[k].Movement.CanTurn())
                                        {
                                            var routeVec = branchNodes[frwardIndex].Movement.Vector;
                                            ValleLia.Math.Point normal = CurrentViewport.Normal;
                                            if (!normal.IsParallel(routeVec)) break;
                                        }
                                    }
                                    // Only a stop above index 0 counts. In that case nodes 0 to k
                                    // inclusive are added and the rest of the handling is skipped
                                    // for this connection. When k is 0 or -1 the path falls
                                    // through to the normal handling.
                                    if (k > 0)
                                    {
                                        for (int j = 0; j < branchNodes.Count; j++)
                                        {
                                            if (j > k) break;
                                            moveEntities.Add(FindFacilityEntity(branchNodes[j]));
                                        }
                                        continue;
                                    }
                                }
                            }
                        }
                        // The far end of the path must be a route entity that is not a display
                        // primitive; otherwise this connection is ignored.
                        var branchEntity = FindFacilityEntity(localMoveNodes[localMoveNodes.Count - 1]);
                        if (branchEntity == null)
                        {
                            continue;
                        }
                        else if (!branchEntity.IsRoute())
                        {
                            continue;
                        }
                        else if (branchEntity.IsDisplayPrimitive())
                        {
                            continue;
                        }
                        else
                        {
                            bool needsCheck = false;
                            // A negative port number from the start node toward the second path
                            // node marks a chained connection, which is tested for alignment
                            // before the path is dragged along.
                            var chainPort = (short)node.GetPortNo(localMoveNodes[1]);
                            if (chainPort < 0)
                            {
                                needsCheck = true;
                                FacilityEntity facilityEntity = entity as FacilityEntity;
                                var chainedItem = GetChainedItem(facilityEntity, chainPort);
                                if (chainedItem == null) continue;
                                // Splits the move vector into a part along the chained item's
                                // vector and the remainder. With a chained vector of (1,0,0), a
                                // move of (3,4,0) and a component of 3, projection is (3,0,0) and
                                // rejection is (0,4,0).
                                ValleLia.Math.Point projection = chainedItem.Vector * moveVector.ComponentsOfVector(chainedItem.Vector);
                                ValleLia.Math.Point rejection = moveVector - projection;
                                // Only a sideways remainder is tested. A move purely along the
                                // chained vector leaves rejection empty, and the path goes on to
                                // be dragged along.
                                if (!rejection.IsEmpty())
                                {
                                    // The chained point is shifted against the sideways remainder,
                                    // then a new chained item is computed from that point.
                                    chainedItem.Point -= rejection;
                                    ChainedItem previousChainedItem = null;
                                    // For a flexible-shape far end outside plan mode, the far
                                    // end's own chained item is passed as the previous item;
                                    // otherwise null is passed.
                                    if (localMoveNodes[localMoveNodes.Count - 1].Movement.IsShapeFlexible() && !ValleLia.Application.PlanMode)
                                    {
                                        previousChainedItem = GetChainedItem(localMoveNodes[localMoveNodes.Count - 1]);
                                    }
                                    var nextChainedItem = GetChainedItem(facilityEntity, chainedItem.Point, chainedItem.Vector, previousChainedItem, chainPort);
                                    // If the new chained item is parallel and the shifted point
                                    // projects onto itself, the connection absorbs the move, so
                                    // this path adds nothing.
                                    if (nextChainedItem != null && nextChainedItem.Vector.IsParallel(chainedItem.Vector))
                                    {
                                        var projectedPoint = nextChainedItem.Project(chainedItem.Point);
                                        if (projectedPoint.IsNear(chainedItem.Point)) continue;
                                    }
                                }
                            }
                            // Extends the path past its route end to the next main node on the far
                            // side. The first returned node is dropped before appending, and a
                            // result of one node or fewer leaves the path without additions.
                            int preIndex = localMoveNodes.Count - 2;
                            int lastIndex = localMoveNodes.Count - 1;
                            var afterNodes = localMoveNodes[lastIndex].GetNodesToMainNodeOfOtherNodeSide(localMoveNodes[preIndex]);
                            if (afterNodes != null && afterNodes.Count > 1)
                            {
                                afterNodes.RemoveAt(0);
                                localMoveNodes.AddRange(afterNodes);

                                // The path's entities are added only when the new end node can
                                // change parts.
                                if (localMoveNodes[localMoveNodes.Count - 1].Movement.CanChangeParts())
                                {
                                    ContainerNode loopFrontNode;
                                    // For a chained start whose new end is S-shaped, walks on
                                    // across branching nodes from that end, recording the last
                                    // route node passed. The walk stops at a main node, a node
                                    // already visited, or null; the visited check ends it on a
                                    // loop.
                                    if (needsCheck && localMoveNodes[localMoveNodes.Count - 1].IsShapeS())
                                    {
                                        var linkNodes = new List<ContainerNode>();
                                        linkNodes.AddRange(localMoveNodes);
                                        var lastNode = localMoveNodes[localMoveNodes.Count - 1];
                                        portNode = localMoveNodes[localMoveNodes.Count - 2];
                                        portNode = lastNode.GetNodeToBranchingNodeOfOtherNodeSide(portNode);
                                        ContainerNode checkRouteNode = null;
                                        var isCheck = false;
                                        while (portNode != null)
                                        {
                                            if (linkNodes.Contains(portNode)) break;
                                            linkNodes.Add(portNode);
                                            if (portNode.Movement.IsRoute()) checkRouteNode = portNode;
                                            else if (portNode.IsMainNode())
                                            {
                                                isCheck = true;
                                                break;
                                            }
                                            // loopFrontNode keeps the node just left, so the next
                                            // step continues away from it instead of going back.
                                            loopFrontNode = lastNode;
                                            lastNode = portNode;
                                            portNode = portNode.GetNodeToBranchingNodeOfOtherNodeSide(loopFrontNode);
                                        }
                                        if (isCheck)
                                        {
                                            // The S-shaped run is held when the walk ends at a
                                            // fixed main node outside the selection, after passing
                                            // a route, with a positive port back toward the walk.
                                            // Then the path is cleared and any selected entity on
                                            // the walked chain is marked for removal from the
                                            // result.
                                            if (!portNode.Movement.CanChangeParts() && checkRouteNode != null && !entities.Contains(portNode.ID) && portNode.GetPortNo(lastNode) > 0)
                                            {
                                                var checkEntity = FindFacilityEntity(checkRouteNode);
                                                if (checkEntity != null && !checkEntity.IsDisplayPrimitive())
                                                {
                                                    localMoveNodes.Clear();
                                                    // Index 0, the path's first node, is never marked.
                                                    for (int val = 1; val < linkNodes.Count; val++)
                                                    {
                                                        if (linkNodes[val].ID != 0 && entities.Contains(linkNodes[val].ID) && !extendEntities.Contains(linkNodes[val].ID))
                                                            extendEntities.Add(entities[linkNodes[val].ID]);
                                                    }
                                                }
                                            }
                                        }
                                    }

                                    // A cleared path, or one holding only two nodes, adds nothing.
                                    if (localMoveNodes.Count > 2)
                                    {
                                        // When the end is neither a route nor S-shaped, the route
                                        // nodes GetRouteNodes_OtherParalleVector returns for it
                                        // with the far route's vector are inspected. If any
                                        // belongs to an unselected entity, the path is cleared and
                                        // nothing is added.
                                        if (!localMoveNodes[localMoveNodes.Count - 1].IsRoute() && !localMoveNodes[localMoveNodes.Count - 1].IsShapeS())
                                        {
                                            var vector = branchEntity.Vector;
                                            var routeNodes = GetRouteNodes_OtherParalleVector(localMoveNodes[localMoveNodes.Count - 1], vector);
                                            for (int val = 0; val < routeNodes.Count; val++)
                                            {
                                                if (routeNodes[val].ID != 0 && !entities.Contains(routeNodes[val].ID))
                                                {
                                                    localMoveNodes.Clear();
                                                    break;
                                                }
                                            }
                                        }
                                        // Adds each path entity after the start node, skipping
                                        // zero IDs and selected entities, which enter the result
                                        // at the end anyway.
                                        for (int val = 1; val < localMoveNodes.Count; val++)
                                        {
                                            if (localMoveNodes[val].ID != 0 && !entities.Contains(localMoveNodes[val].ID))
                                                moveEntities.Add(FindFacilityEntity(localMoveNodes[val]));
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
                else if (node.Movement.IsRoute())
                {
                    // A selected route is marked for removal when a junction at either end,
                    // outside the selection, would not stay aligned after the move, or when it
                    // meets such a junction at a positive port.
                    var facilityEntity = entity as FacilityEntity;
                    if (facilityEntity == null) continue;
                    if (!facilityEntity.IsRoute()) continue;
                    else if (facilityEntity.IsDisplayPrimitive()) continue;
                    else
                    {
                        bool isParentSide = false, isBranchSide = false;
                        short parentPortNo = 0, branchPortNo = 0;
                        var parentMain = node.GetMainNodeOfParentSide();
                        var branchMain = node.GetMainNodeOfBranchSide();
                        // Both ends need a main node; a route missing either stays in the result.
                        if (parentMain == null || branchMain == null) continue;
                        // A side is tested only when its main node has an entity, is not selected
                        // and is a junction.
                        if (parentMain.ID != 0 && !entities.Contains(parentMain.ID) && parentMain.Movement.IsJunction())
                        {
                            parentPortNo = (short)node.GetMainNodePortNoOfParentSide();
                            // For a negative port, the junction's chained item is shifted by the
                            // move vector and recomputed. The side is flagged when the recomputed
                            // item is missing, not parallel, or no longer passes through the
                            // shifted point. An empty move vector leaves the side unflagged.
                            if (parentPortNo < 0)
                            {
                                var parentEntity = FindFacilityEntity(parentMain);
                                var chainedItem = GetChainedItem(parentEntity, parentPortNo);
                                if (chainedItem != null && !moveVector.IsEmpty())
                                {
                                    chainedItem.Point += moveVector;
                                    ChainedItem previousChainedItem = null;
                                    // As in the path case, a flexible-shape route outside plan
                                    // mode passes its own chained item as the previous item.
                                    if (node.Movement.IsShapeFlexible() && !ValleLia.Application.PlanMode)
                                    {
                                        previousChainedItem = GetChainedItem(node);
                                    }
                                    var nextChainedItem = GetChainedItem(parentEntity, chainedItem.Point, chainedItem.Vector, previousChainedItem, parentPortNo);
                                    bool isNear = false;
                                    if (nextChainedItem != null && nextChainedItem.Vector.IsParallel(chainedItem.Vector))
                                    {
                                        var projectedPoint = nextChainedItem.Project(chainedItem.Point);
                                        isNear = projectedPoint.IsNear(chainedItem.Point);
                                    }
                                    isParentSide = !isNear;
                                }
                            }
                        }
                        // Same test as the parent side, applied to the branch-side junction.
                        if (branchMain.ID != 0 && !entities.Contains(branchMain.ID) && branchMain.Movement.IsJunction())
                        {
                            branchPortNo = (short)node.GetMainNodePortNoOfBranchSide();
                            if (branchPortNo < 0)
                            {
                                var branchEntity = FindFacilityEntity(branchMain);
                                var chainedItem = GetChainedItem(branchEntity, branchPortNo);
                                if (chainedItem != null && !moveVector.IsEmpty())
                                {
                                    chainedItem.Point += moveVector;
                                    ChainedItem previousChainedItem = null;
                                    if (node.Movement.IsShapeFlexible() && !ValleLia.Application.PlanMode)
                                    {
                                        previousChainedItem = GetChainedItem(node);
                                    }
                                    var nextChainedItem = GetChainedItem(branchEntity, chainedItem.Point, chainedItem.Vector, previousChainedItem, branchPortNo);
                                    bool isNear = false;
                                    if (nextChainedItem != null && nextChainedItem.Vector.IsParallel(chainedItem.Vector))
                                    {
                                        var projectedPoint = nextChainedItem.Project(chainedItem.Point);
                                        isNear = projectedPoint.IsNear(chainedItem.Point);
                                    }
                                    isBranchSide = !isNear;
                                }
                            }
                        }

                        // A flagged side, or a positive port number on either side, marks the
                        // route; a negative unflagged port or port zero keeps it. For example,
                        // parentPortNo -1 with an aligned result and branchPortNo 0 leaves the
                        // route in the result.
                        if (isParentSide || isBranchSide)
                        {
                            extendEntities.Add(entity);
                        }
                        else if (parentPortNo > 0 || branchPortNo > 0)
                        {
                            extendEntities.Add(entity);
                        }
                    }
                }
            }

            // Input entities are added after the scan, so each appears in the result unless it is
            // in extendEntities.
            moveEntities.Add(entities);

            // Removal by ID after all additions excludes a marked entity even if a path added it
            // earlier.
            if (extendEntities != null && extendEntities.Count > 0)
            {
                foreach (var extendEntity in extendEntities.Values)
                {
                    moveEntities.Remove(extendEntity.ID);
                }
            }

            // GC.KeepAlive keeps this container reachable until the result is returned; the other
            // methods end the same way.
            System.GC.KeepAlive(this);
            return moveEntities;
        }

        /// <summary>
        /// ジャンクションの先にあるエンティティを取得する
        /// </summary>
        public DbEntities GetTogetherEntity(DbEntities entities)
        {
            // Holds only entities found beyond the selection: a neck attached to a selected duct
            // part, and the main nodes on both sides of that neck. Selected entities are never
            // added.
            DbEntities moveEntities = new DbEntities();
            ContainerNode node;
            ContainerNode portNode;
            ContainerNode targetNode;
            FacilityEntity facilityEntity;
            foreach (var entity in entities.Values)
            {
                facilityEntity = entity as FacilityEntity;
                if (facilityEntity == null) continue;
                if (moveEntities.Contains(facilityEntity.ID)) continue;
                // Only duct entities are considered. Duct boxes, connecting ducts and diffusers
                // are resolved to a neck, and a selected neck is used directly.
                if (!facilityEntity.IsDuct()) continue;

                targetNode = null;
                if (facilityEntity.IsDuctBox() || facilityEntity.IsConnectingDuct() || facilityEntity.IsDiffuser())
                {
                    node = GetNode(facilityEntity.ID);
                    if (node == null) continue;
                    // The first neighbouring route whose entity is a neck becomes the target;
                    // later necks on the same part are ignored.
                    for (int i = 0; i < node.ParentNodeCount + node.BranchNodeCount; i++)
                    {
                        var routeNode = node.GetRouteNode(i);
                        var routeEntity = FindFacilityEntity(routeNode);
                        if (routeEntity != null && routeEntity.IsNeck())
                        {
                            targetNode = routeNode;
                            // An unselected neck is added so it moves with its box, connecting
                            // duct or diffuser.
                            if (!entities.Contains(routeEntity.ID))
                            {
                                moveEntities.Add(routeEntity);
                            }
                            break;
                        }
                    }
                }
                else if (facilityEntity.IsNeck())
                {
                    targetNode = GetNode(facilityEntity.ID);
                }
                // Other duct types, and parts with no neck neighbour, add nothing.
                if (targetNode == null) continue;

                portNode = targetNode.GetMainNodeOfParentSide();
                // Runs exactly twice: first with the parent-side main node, then with the
                // branch-side main node assigned at the end of the first pass.
                for (uint i = 2; i > 0; i--)
                {
                    // Each side's main node entity is added once, unless it is already collected
                    // or selected.
                    if (portNode != null && !moveEntities.Contains(portNode.ID) && !entities.Contains(portNode.ID))
                    {
                        var portEntity = FindFacilityEntity(portNode);
                        if (portEntity != null) moveEntities.Add(portEntity);
                    }
                    portNode = targetNode.GetMainNodeOfBranchSide();
                }
            }
            System.GC.KeepAlive(this);
            return moveEntities;
        }

        /// <summary>
        /// ジャンクションの縦方向にある経路を手にする
        /// </summary>
        public DbEntities GetJunctionVerticalRoute(DbEntities entities, ValleLia.Drawing.Viewport viewport, bool designSymbolMode)
        {
            // Starts from a copy of the selection and adds straight runs that leave selected
            // junctions along a direction derived from the viewport normal. A null viewport
            // returns just the copy.
            DbEntities localEnts = new DbEntities();
            localEnts.Add(entities);
            if (viewport != null)
            {
                ContainerNode node;
                ContainerNode routeNode;
                List<ContainerNode> straightNodes;
                var vec = viewport.Normal;
                // vec is the viewport normal after Vertical() is applied to it; routes whose
                // vector is parallel to it are the ones picked.
                vec.Vertical();
                foreach (DbEntity dbEntity in entities)
                {
                    var entity = dbEntity as FacilityEntity;
                    // Only non-route entities whose node is a junction with at least one neighbour
                    // are expanded.
                    if (entity == null || entity.IsRoute()) continue;
                    node = GetNode(entity.ID);

                    if (node == null || node.NodeCount == 0 || !node.Movement.IsJunction()) continue;

                    for (int i = 0; i < node.NodeCount; i++)
                    {
                        routeNode = node.GetRouteNode(i);
                        if (routeNode != null)
                        {
                            var wkVec = routeNode.Movement.Vector;
                            if (wkVec.IsParallel(vec))
                            {
                                // There must be a chained item between the junction and that
                                // neighbour. In design symbol mode, a chained item reporting
                                // IsExtend for the entity's design symbol flag is skipped.
                                var chainedItem = GetChainedItem(node, node.get_Node(i));
                                if (chainedItem == null) continue;
                                if (designSymbolMode && chainedItem.IsExtend(entity.IsDesignSymbol())) continue;
                                straightNodes = routeNode.GetStraight();
                                // A straight run needs at least two nodes.
                                if (straightNodes != null && straightNodes.Count > 1)
                                {
                                    // When the junction is one end of the run and the other end is
                                    // not a route, that other end is dropped so the part there is
                                    // not pulled in.
                                    if (Object.ReferenceEquals(node, straightNodes[0]) && !straightNodes[straightNodes.Count - 1].IsRoute())
                                    {
                                        straightNodes.RemoveAt(straightNodes.Count - 1);
                                    }
                                    else if (Object.ReferenceEquals(node, straightNodes[straightNodes.Count - 1]) && !straightNodes[0].IsRoute())
                                    {
                                        straightNodes.RemoveAt(0);
                                    }
                                    // Adds each remaining node's entity not yet present; the
                                    // junction itself is already present, and zero IDs are
                                    // skipped.
                                    for (int val = 0; val < straightNodes.Count; val++)
                                    {
                                        if (straightNodes[val].ID != 0 && !localEnts.Contains(straightNodes[val].ID))
                                        {
                                            var entity1 = FindEntity(straightNodes[val].ID);
                                            if (entity1 != null)
                                                localEnts.Add(entity1);
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
            System.GC.KeepAlive(this);
            return localEnts;
        }


        /// <summary>
        /// モジュールの拡縮時に必要なノードを取得する
        /// </summary>
        public void IncreaseOrDecreaseByModule(DbEntities entities)
        {
            // Edits entities in place in four passes. It finds non-module parts at the ends of
            // selected module routes, then finds main nodes reached from selected fittings. It
            // adds the first set and then removes the second. portRoutes holds nodes to add and
            // ends holds nodes to remove.
            var ends = new List<ContainerNode>();
            ContainerNode portMainNode;
            var portRoutes = new List<ContainerNode>();
            FacilityEntity facilityEntity;
            foreach (var entity in entities)
            {
                facilityEntity = entity as FacilityEntity;
                if (facilityEntity == null) continue;
                if (!facilityEntity.IsRoute()) continue;
                if (!facilityEntity.IsModule) continue;
                var node = GetNode(facilityEntity.ID);
                if (node == null) continue;
                // Around a selected module route, each main node that can change parts and belongs
                // to a non-module entity is kept for adding. Nodes that cannot turn and belong to
                // an IsInpreMachine entity are excluded.
                foreach (var portNode in node.GetAroundMainNodes(true, true))
                {
                    if (!portNode.Movement.CanChangeParts()) continue;
                    var endFacilityEntity = FindFacilityEntity(portNode);
                    if (!portNode.Movement.CanTurn() && endFacilityEntity != null && endFacilityEntity.IsInpreMachine()) continue;
                    if (endFacilityEntity != null && !endFacilityEntity.IsModule)
                    {
                        portRoutes.Add(portNode);
                    }
                }
            }

            // The second pass covers selected non-route, non-module parts that can change parts.
            // Nodes already in ends or portRoutes are skipped, so a part kept for adding is not
            // also marked for removal.
            foreach (var entity in entities)
            {
                facilityEntity = entity as FacilityEntity;
                if (facilityEntity == null) continue;
                if (facilityEntity.IsRoute()) continue;
                if (facilityEntity.IsModule) continue;
                var node = GetNode(facilityEntity.ID);
                if (node == null) continue;
                if (!node.Movement.CanChangeParts()) continue;
                if (ends.Contains(node)) continue;
                if (portRoutes.Contains(node)) continue;
                // The check then moves to the part's main node. Only when IsModuleNodeAndRouteNode
                // holds are that node and its notch nodes marked for removal.
                node = node.GetMainNode();
                if (!IsModuleNodeAndRouteNode(node)) continue;
                ends.AddRange(node.GetAroundNotchNodes());
                ends.Add(node);
            }

            // Additions run before removals, so a node in both lists ends up removed.
            foreach (var end in portRoutes)
            {
                // Zero IDs and entities already selected are skipped; an ID with no entity is
                // ignored.
                if (end.ID == 0) continue;
                if (entities.Contains(end.ID)) continue;
                var modulePortRoute = FindEntity(end.ID);
                if (modulePortRoute != null)
                    entities.Add(modulePortRoute);
            }
            foreach (var end in ends)
            {
                // Only entities present in the collection are removed.
                if (end.ID == 0) continue;
                if (!entities.Contains(end.ID)) continue;
                entities.Remove(end.ID);
            }
            System.GC.KeepAlive(this);
        }

        public List<uint> ParallelMove(DbEntity entity, ValleLia.Drawing.Viewport viewport, ValleLia.Math.Point moveVector, bool skan, bool addMovableCollectingPipe, bool machineSeparate, bool AddEndJoint, DbEntities entities)
        {
            // Delegates node selection to GetParallelMoveNodes, passing true for its two fixed
            // flags, and returns the chosen nodes' IDs in order without zero IDs. A null or empty
            // node list gives an empty list.
            var moveNodes = GetParallelMoveNodes(GetNode(entity.ID), viewport, moveVector, skan, true, true, addMovableCollectingPipe, machineSeparate, AddEndJoint, entities);
            List<uint> ents = new List<uint>();
            if (moveNodes != null && moveNodes.Count > 0)
            {
                for (int i = 0; i < moveNodes.Count; i++)
                {
                    if (moveNodes[i].ID != 0)
                    {
                        ents.Add(moveNodes[i].ID);
                    }
                }
            }
            System.GC.KeepAlive(this);
            return ents;
        }

        public List<uint> ParallelMove(DbEntity entity, ValleLia.Drawing.Viewport viewport, ValleLia.Math.Point moveVector, bool skan, bool machineSeparate, DbEntities entities)
        {
            // Shorter form: addMovableCollectingPipe is false and AddEndJoint is true.
            return ParallelMove(entity, viewport, moveVector, skan, false, machineSeparate, true, entities);
        }

        public DbEntities GetJointwithCleanouEntitiesByTilt(DbEntities entities)
        {
            ContainerNode nextNode;
            ContainerNode mainNode;
            ContainerNode subNode;
            // For each selected route, collects entities linked through a T or X joint at either
            // end. These are the first unselected route among the joint-with-cleanout nodes, plus
            // the joint itself unless it is selected. Selected entities are never added.
            DbEntities localEnts = new DbEntities();
            foreach (DbEntity ent in entities)
            {
                mainNode = GetNode(ent.ID);
                if (mainNode == null) continue;
                if (!mainNode.IsRoute()) continue;
                nextNode = mainNode.GetMainNodeOfParentSide();
                // Two passes: the parent-side main node first, then the branch-side one assigned
                // at the end of the first pass.
                for (int t = 0; t < 2; t++)
                {
                    if (nextNode != null && (nextNode.IsJointT() || nextNode.IsJointX()))
                    {
                        var mainNodes = GetJointwithCleanoutNodes(nextNode, Database);
                        if (mainNodes != null)
                        {
                            foreach (var node in mainNodes)
                            {
                                // Only the first unselected route node is used; the loop breaks
                                // after it whether or not the joint is added.
                                if (node.IsRoute() && !entities.Contains(node.ID))
                                {
                                    // A route node with no entity is not added, but its joint is
                                    // still considered.
                                    var nodeEntity = FindEntity(node.ID);
                                    if(nodeEntity != null)
                                    {
                                        localEnts.Add(nodeEntity);
                                    }                                    
                                    if (entities.Contains(nextNode.ID))
                                    {
                                        break;
                                    }
                                    var mainEntity = FindEntity(nextNode.ID);
                                    if (mainEntity == null) break;
                                    localEnts.Add(mainEntity);
                                    break;
                                }
                            }
                        }
                    }
                    nextNode = mainNode.GetMainNodeOfBranchSide();
                }
            }
            System.GC.KeepAlive(this);
            return localEnts;
        }

        /// <summary>
        /// Returns the nodes that share a height with the entity's node within maxTilt, as given by
        /// GetNodes_SameHeight. A junction returns a list holding only its own node, and an entity
        /// with no node gives null.
        /// </summary>
        List<ContainerNode> SameHeight(DbEntity entity, double maxTilt)
        {
            var portNode = GetNode(entity.ID);
            if (portNode != null)
            {
                if (portNode.Movement.IsJunction())
                {
                    var nodes = new List<ContainerNode>();
                    nodes.Add(portNode);
                    System.GC.KeepAlive(this);
                    return nodes;
                }
                var sameHeightNodes = portNode.GetNodes_SameHeight(maxTilt);
                System.GC.KeepAlive(this);
                return sameHeightNodes;
            }
            System.GC.KeepAlive(this);
            return null;
        }
    }
}
