/*
 * Walks the container's node graph to choose entities and nodes for cutting, creating, height
 * adjustment and path queries on routes and the fittings between them. Each method starts from
 * nodes found with GetNode or passed in, and moves along the graph with ContainerNode helpers such
 * as GetNodes_BentnessNodeOfOtherNodeSide, GetNodeToBranchingNodeOfOtherNodeSide and GetRouteNode.
 * The recursive walkers share one list passed by ref, which is both their result and the visited
 * set that stops them at a loop. Entity types and flags are read through FindFacilityEntity and
 * the Database property, and no state is kept between calls.
 */
using ValleLia.Databases;
using ValleLia.Entities.FacilityItems;
using ValleLia.Math;
using System;
using System.Collections.Generic;
using System.Linq;

namespace ValleLia.Entities.Facility
{
    /// <summary>
    /// CreateContainer用の区画
    /// </summary>
    public partial class Container : SystemEntity, IMove, IFireCompartmentRoute
    {
        /// <summary>
        /// 削除対象のエンティティ一覧を取得
        /// </summary>
        /// <param name="entities">削除対象のエンティティリスト</param>
        /// <param name="nonDeleteNodes">削除対象外のノードリスト</param>
        /// <returns>最終的に削除対象のエンティティリスト</returns>
        private DbEntities GetCatDeleteEntities(DbEntities entities, ref List<ContainerNode> nonDeleteNodes)
        {
            // First phase: choose candidates from the input. Entities with no node in this
            // container, or whose node is a module node and route node, are never deleted.
            DbEntities dbEntities = new DbEntities();
            foreach (DbEntity dbEntity in entities.Values)
            {
                ContainerNode containerNode = GetNode(dbEntity.ID);
                if (containerNode != null && !IsModuleNodeAndRouteNode(containerNode))
                {
                    // A route is always a first candidate. A non-route node is a candidate only
                    // when its main node is also in the input or has ID 0.
                    if (containerNode.IsRoute())
                    {
                        dbEntities.Add(dbEntity);
                    }
                    else
                    {
                        ContainerNode mainNode = containerNode.GetMainNode();
                        if (entities.Contains(mainNode.ID) || ((mainNode.ID == 0u) ? true : false))
                        {
                            dbEntities.Add(dbEntity);
                        }
                    }
                }
            }
            // Second phase: a fixed-point loop that puts back routes whose removal would cut a
            // kept connection. Removing one route can expose the next one along the run, so passes
            // repeat until a pass removes nothing. The set only shrinks, so the loop ends.
            while (true)
            {
                bool removed = false;
                // Holds the nodes to put back in this pass, and also lets the loop skip a route
                // already put back through an earlier route's parallel group.
                List<ContainerNode> list = new List<ContainerNode>();
                foreach (DbEntity value in dbEntities.Values)
                {
                    ContainerNode containerNode2 = GetNode(value.ID);
                    if (containerNode2 == null || !containerNode2.IsRoute() || list.Contains(containerNode2))
                    {
                        continue;
                    }
                    foreach (ContainerNode item in containerNode2.GetAroundMainNodeWithWedgeNodes())
                    {
                        // Only main nodes that are not ends (connection count other than one) and
                        // whose parts can change are checked. Each of their connections that leads
                        // to a route outside the set decides whether the current route's parallel
                        // group is put back.
                        if (item.ParentNodeCount + item.BranchNodeCount != 1 && item.Movement.CanChangeParts())
                        {
                            for (int i = 0; i < item.ParentNodeCount + item.BranchNodeCount; i++)
                            {
                                ContainerNode routeNode = item.GetRouteNode(i);
                                if (routeNode != null && !dbEntities.Contains(routeNode.ID))
                                {
                                    // At a branch node (three or more connections), the group
                                    // stays only when the outside route is parallel to the current
                                    // route. Example: when only the branch leg of a tee is
                                    // selected, a run leg beside an outside run leg is parallel to
                                    // it and stays, while the branch leg is not parallel to the
                                    // outside run legs and is still deleted.
                                    if (item.ParentNodeCount + item.BranchNodeCount > 2)
                                    {
                                        Point vector = containerNode2.Movement.Vector;
                                        Point vector2 = routeNode.Movement.Vector;
                                        if (vector2.IsParallel(vector))
                                        {
                                            list.AddRange(containerNode2.GetParallel());
                                        }
                                    }
                                    else if (item.IsWedgeNode())
                                    {
                                        // A two-connection wedge node keeps the group only when
                                        // the outside route is its wedge branch route. A plain
                                        // two-connection node (the else below) always keeps it.
                                        if (object.ReferenceEquals(item.GetWedgeBranchRouteNode(), routeNode))
                                        {
                                            list.AddRange(containerNode2.GetParallel());
                                        }
                                    }
                                    else
                                    {
                                        list.AddRange(containerNode2.GetParallel());
                                    }
                                }
                            }
                        }
                    }
                }
                // Only routes still in the set count as removals, so removed becomes true only
                // when the set actually changed.
                foreach (ContainerNode item2 in list)
                {
                    if (item2.IsRoute() && dbEntities.Contains(item2.ID))
                    {
                        dbEntities.Remove(item2.ID);
                        removed = true;
                    }
                }
                if (!removed)
                {
                    break;
                }
            }
            // Third phase: the caller's list is replaced, not added to. It gets each non-route,
            // changeable, non-end node left in the set that still touches a route outside the set,
            // so that fitting survives.
            nonDeleteNodes = new List<ContainerNode>();
            foreach (DbEntity value2 in dbEntities.Values)
            {
                ContainerNode containerNode3 = GetNode(value2.ID);
                if (containerNode3 == null || containerNode3.IsRoute() || containerNode3.ParentNodeCount + containerNode3.BranchNodeCount == 1 || !containerNode3.Movement.CanChangeParts())
                {
                    continue;
                }
                for (int j = 0; j < containerNode3.ParentNodeCount + containerNode3.BranchNodeCount; j++)
                {
                    ContainerNode routeNode2 = containerNode3.GetRouteNode(j);
                    if (routeNode2 != null && !dbEntities.Contains(routeNode2.ID))
                    {
                        nonDeleteNodes.Add(containerNode3);
                        break;
                    }
                }
                // A two-connection node whose two routes are connected to each other, as judged by
                // IsConnectRouteNode, is taken back off the keep list and stays deleted.
                if (nonDeleteNodes.Contains(containerNode3) && containerNode3.ParentNodeCount + containerNode3.BranchNodeCount == 2 && IsConnectRouteNode(containerNode3.GetRouteNode(0), containerNode3.GetRouteNode(1)))
                {
                    nonDeleteNodes.Remove(containerNode3);
                }
            }
            // Kept fittings leave the result, so the returned set is always a subset of the input.
            foreach (ContainerNode nonDeleteNode in nonDeleteNodes)
            {
                if (dbEntities.Contains(nonDeleteNode.ID))
                {
                    dbEntities.Remove(nonDeleteNode.ID);
                }
            }
            return dbEntities;
        }

        /// <summary>
        /// 最後に作成したルートのノードを考慮して、造る対象のノードを取得、最終的にこれを使ってエンティティを作る
        /// </summary>
        private List<ContainerNode> CreateContainer_GetCreateRouteNodes(ContainerNode lastRouteNode, ContainerNode lastNode, ContainerNode lastRouteNode2, uint startID, bool isRouteOnly)
        {
            // list is the result. candidatePaths holds candidate paths, and the first one that reaches
            // startID wins.
            List<ContainerNode> list = new List<ContainerNode>();
            List<List<ContainerNode>> candidatePaths = new List<List<ContainerNode>>();
            // Case of a connected route created last. If it is the start itself there is nothing
            // to build. Otherwise the side whose main node is an end (one connection) gives the
            // direction, with the branch side tried first, and the bend run away from that end
            // becomes the only candidate.
            if (lastRouteNode != null && lastRouteNode.ParentNodeCount + lastRouteNode.BranchNodeCount > 0 && lastRouteNode.IsRoute())
            {
                if (startID == lastRouteNode.ID)
                {
                    return list;
                }
                List<ContainerNode> bentnessNodes = null;
                if (lastRouteNode.GetMainNodeOfBranchSide() != null && lastRouteNode.GetMainNodeOfBranchSide().ParentNodeCount + lastRouteNode.GetMainNodeOfBranchSide().BranchNodeCount == 1)
                {
                    bentnessNodes = lastRouteNode.GetNodes_BentnessNodeOfOtherNodeSide(lastRouteNode.GetMainNodeOfBranchSide());
                }
                else if (lastRouteNode.GetMainNodeOfParentSide() != null && lastRouteNode.GetMainNodeOfParentSide().ParentNodeCount + lastRouteNode.GetMainNodeOfParentSide().BranchNodeCount == 1)
                {
                    bentnessNodes = lastRouteNode.GetNodes_BentnessNodeOfOtherNodeSide(lastRouteNode.GetMainNodeOfParentSide());
                }
                if (bentnessNodes != null && bentnessNodes.Count > 0)
                {
                    candidatePaths.Add(bentnessNodes);
                }
            }
            else if (lastNode != null && lastNode.ParentNodeCount + lastNode.BranchNodeCount > 0 && !lastNode.IsRoute())
            {
                // Case of a non-route last node: every connection gives a path to its route node,
                // and the last two nodes of that path give the direction for the bend run beyond
                // it.
                for (int i = 0; i < lastNode.ParentNodeCount + lastNode.BranchNodeCount; i++)
                {
                    List<ContainerNode> nodesToRouteNode = lastNode.GetNodesToRouteNode(i);
                    if (nodesToRouteNode == null || nodesToRouteNode.Count <= 1)
                    {
                        continue;
                    }
                    // A path needs at least two nodes so that the second-to-last one can serve as
                    // the before node.
                    int index = nodesToRouteNode.Count - 2;
                    int index2 = nodesToRouteNode.Count - 1;
                    List<ContainerNode> nodes_BentnessNodeOfOtherNodeSide = nodesToRouteNode[index2].GetNodes_BentnessNodeOfOtherNodeSide(nodesToRouteNode[index]);
                    if (nodes_BentnessNodeOfOtherNodeSide == null || nodes_BentnessNodeOfOtherNodeSide.Count <= 0)
                    {
                        continue;
                    }
                    // With a start ID, every run becomes a candidate. With ID 0, the first run
                    // that holds lastRouteNode2 gives its routes straight to the result and the
                    // search stops. candidatePaths stays empty in that case, so the filtering
                    // below is skipped.
                    if (startID != 0)
                    {
                        candidatePaths.Add(nodes_BentnessNodeOfOtherNodeSide);
                    }
                    else if (lastRouteNode2 != null && nodes_BentnessNodeOfOtherNodeSide.Contains(lastRouteNode2))
                    {
                        foreach (ContainerNode item in nodes_BentnessNodeOfOtherNodeSide)
                        {
                            if (item.IsRoute())
                            {
                                list.Add(item);
                            }
                        }
                        break;
                    }
                }
            }
            // Each candidate is read from the last-node side until startID is reached. In
            // route-only mode only routes are collected, and a non-route node ends the walk when
            // it is the start or touches a route with that ID. In the other mode fittings are
            // collected including the start, and routes are collected up to but not including the
            // start.
            if (candidatePaths != null && candidatePaths.Count > 0)
            {
                foreach (List<ContainerNode> item2 in candidatePaths)
                {
                    bool found = false;
                    foreach (ContainerNode item3 in item2)
                    {
                        if (!item3.IsRoute())
                        {
                            if (isRouteOnly)
                            {
                                if (item3.ID == startID)
                                {
                                    found = true;
                                    break;
                                }
                                for (int j = 0; j < item3.ParentNodeCount + item3.BranchNodeCount; j++)
                                {
                                    ContainerNode routeNode = item3.GetRouteNode(j);
                                    if (routeNode != null && routeNode.ID == startID)
                                    {
                                        found = true;
                                        break;
                                    }
                                }
                                if (found)
                                {
                                    break;
                                }
                            }
                            else
                            {
                                list.Add(item3);
                                if (item3.ID == startID)
                                {
                                    found = true;
                                    break;
                                }
                            }
                        }
                        else if (isRouteOnly)
                        {
                            list.Add(item3);
                            if (item3.ID == startID)
                            {
                                found = true;
                                break;
                            }
                        }
                        else
                        {
                            if (item3.ID == startID)
                            {
                                found = true;
                                break;
                            }
                            list.Add(item3);
                        }
                    }
                    if (found)
                    {
                        break;
                    }
                    // A candidate that never reaches the start is thrown away, so the result is
                    // empty when no candidate reaches it.
                    list.Clear();
                }
            }
            // Collection ran from the last node toward the start, so reversing gives
            // start-side-first order.
            list.Reverse();
            return list;
        }

        /// <summary>
        /// 天井裏のジャンクション取得後、ジャンクションに寄り添っているノードを取得
        /// </summary>
        /// <param name="list">天井裏のジャンクションを全て取得</param>
        /// <returns>ジャンクションに寄り添っているノードリスト</returns>
        private List<ContainerNode> GetAdjustHeightNodesByJunction(List<ContainerNode> list)
        {
            // Needs at least two nodes, and the last node must be neither vertical nor
            // shape-flexible. A null or one-node list gives null.
            if (list != null && list.Count > 1 && !list[list.Count - 1].Movement.IsVertical() && !list[list.Count - 1].Movement.IsShapeFlexible())
            {
                // The chained item between the first two nodes must exist, must not extend, and
                // must have a positive No.
                ChainedItem chainedItem = GetChainedItem(list[0], list[1]);
                if (chainedItem != null && !chainedItem.IsExtend() && chainedItem.No > 0)
                {
                    int index = list.Count - 2;
                    int index2 = list.Count - 1;
                    // Takes the parallel run beyond the last node, in the direction set by the
                    // last two nodes.
                    List<ContainerNode> nodes_ParallelNodeToBranchingNodeOfOtherNodeSide = list[index2].GetNodes_ParallelNodeToBranchingNodeOfOtherNodeSide(list[index]);
                    if (nodes_ParallelNodeToBranchingNodeOfOtherNodeSide != null && nodes_ParallelNodeToBranchingNodeOfOtherNodeSide.Count > 1)
                    {
                        ContainerNode containerNode = nodes_ParallelNodeToBranchingNodeOfOtherNodeSide[nodes_ParallelNodeToBranchingNodeOfOtherNodeSide.Count - 1];
                        // The run must end at a changeable, non-route node with exactly two
                        // connections whose other route is vertical. Only then is the whole run
                        // returned; every other case gives null.
                        if (!containerNode.Movement.IsRoute() && containerNode.Movement.CanChangeParts() && containerNode.ParentNodeCount + containerNode.BranchNodeCount == 2)
                        {
                            ContainerNode routeNode_OtherRouteNode = GetRouteNode_OtherRouteNode(containerNode, nodes_ParallelNodeToBranchingNodeOfOtherNodeSide);
                            if (routeNode_OtherRouteNode != null && routeNode_OtherRouteNode.Movement.IsVertical())
                            {
                                return nodes_ParallelNodeToBranchingNodeOfOtherNodeSide;
                            }
                        }
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// ノード全体を参照して、天井裏のダクトとMSが寄り添っているノードを取得
        /// </summary>
        /// <returns>寄り添っているノードリスト</returns>
        private List<ContainerNode> GetAdjustHeightNodesByJunction(ContainerNode node)
        {
            List<ContainerNode> list = new List<ContainerNode>();
            if (node != null)
            {
                // Only non-route nodes whose parts cannot change are examined. The result is the
                // concatenation of the list overload's runs for each connection, and it is empty
                // rather than null when nothing matches.
                if (!node.Movement.IsRoute() && !node.Movement.CanChangeParts())
                {
                    for (int i = 0; i < node.ParentNodeCount + node.BranchNodeCount; i++)
                    {
                        List<ContainerNode> adjustNodes = GetAdjustHeightNodesByJunction(node.GetNodesToRouteNode(i));
                        if (adjustNodes != null && adjustNodes.Count > 0)
                        {
                            list.AddRange(adjustNodes);
                        }
                    }
                }
                return list;
            }
            return list;
        }

        /// <summary>
        /// 削除対象となるエンティティ一覧の中から、近傍ダクトジョイント間のノードを取得
        /// </summary>
        /// <param name="entities">削除対象のエンティティ一覧</param>
        /// <param name="ductJointToDuctJoint">true:ダクトジョイント ⇒ ダクトジョイント false:ポイントダクト ⇒ ポイントダクト</param>
        /// <returns>ダクトジョイント間のノードリスト</returns>
        private List<ContainerNode> GetNearDuctJoint(DbEntities entities, bool ductJointToDuctJoint, ref uint keyDuctJointID)
        {
            List<ContainerNode> list = new List<ContainerNode>();
            List<uint> ductJointIDs = new List<uint>();
            // IDs of every DuctJoint in the input, in enumeration order. Fewer than two means
            // there is no joint pair, so the result is empty.
            foreach (DbEntity value in entities.Values)
            {
                if (value is DuctJoint)
                {
                    ductJointIDs.Add(value.ID);
                }
            }
            if (ductJointIDs.Count < 2)
            {
                return list;
            }
            // keyDuctJointID is passed by ref, so when it is not in the input the caller sees the
            // first joint that was used instead.
            if (!entities.Contains(keyDuctJointID))
            {
                keyDuctJointID = ductJointIDs[0];
            }
            // A key that is in the input but is not a DuctJoint gives an empty result.
            if (!(entities[keyDuctJointID] is DuctJoint))
            {
                return list;
            }
            ContainerNode node = GetNode(keyDuctJointID);
            if (node == null)
            {
                return list;
            }
            // The run is found through the key joint's first route connection only.
            ContainerNode routeNode = node.GetRouteNode(0);
            if (routeNode == null)
            {
                return list;
            }
            List<ContainerNode> nodes_BentnessNode = routeNode.GetNodes_BentnessNode();
            if (nodes_BentnessNode != null && nodes_BentnessNode.Count >= 2)
            {
                int startIndex = -1;
                int endIndex = -1;
                // Only the first joint met in the run is used as the start, even when it is not
                // the key joint. The break at the end of the loop body ends the search after that
                // first joint.
                for (int i = 0; i < nodes_BentnessNode.Count; i++)
                {
                    if (!ductJointIDs.Contains(nodes_BentnessNode[i].ID))
                    {
                        continue;
                    }
                    startIndex = i;
                    int j = startIndex + 1;
                    if (j < nodes_BentnessNode.Count)
                    {
                        int nextIndex = j + 1;
                        // The walk steps two at a time, expecting the pattern route, joint, route,
                        // joint. It stops at a missing route or a displayed one (joints that touch
                        // have a hidden zero-length route between them), or when the next slot is
                        // not a joint.
                        while (nodes_BentnessNode[j].IsRoute())
                        {
                            FacilityEntity facilityEntity = FindFacilityEntity(nodes_BentnessNode[j]);
                            // nextIndex can reach Count when the run ends on a route, so the walk
                            // stops there.
                            if (facilityEntity == null || facilityEntity.IsDisplayPrimitive() || nextIndex >= nodes_BentnessNode.Count || !ductJointIDs.Contains(nodes_BentnessNode[nextIndex].ID))
                            {
                                break;
                            }
                            // endIndex moves only after a whole route-then-joint pair. It stays -1
                            // for a lone joint, and both branches below then return empty.
                            // Example: for the run [R0, J1, R2, J3, R4] where R2 passes the
                            // display check, startIndex is 1 and endIndex is 3, and the walk stops
                            // at R4 because nextIndex 5 is past the end.
                            endIndex = nextIndex;
                            j += 2;
                            nextIndex += 2;
                            if (j >= nodes_BentnessNode.Count)
                            {
                                break;
                            }
                        }
                    }
                    break;
                }
                // Joint-to-joint mode returns startIndex through endIndex, [J1, R2, J3] in the
                // example above. The other mode widens the range by one node on each side, giving
                // [R0 … R4], and needs both of those nodes to exist.
                if (ductJointToDuctJoint)
                {
                    if (startIndex >= 0 && endIndex >= 0 && endIndex < nodes_BentnessNode.Count)
                    {
                        for (int k = startIndex; k <= endIndex; k++)
                        {
                            list.Add(nodes_BentnessNode[k]);
                        }
                    }
                }
                else if (startIndex >= 1 && endIndex >= 0 && endIndex + 1 < nodes_BentnessNode.Count)
                {
                    for (int l = startIndex - 1; l <= endIndex + 1; l++)
                    {
                        list.Add(nodes_BentnessNode[l]);
                    }
                }
                return list;
            }
            return list;
        }

        /// <summary>
        /// 切断長制御経路を取得
        /// </summary>
        /// <param name="node">数え上げノード</param>
        /// <returns>切断長制御経路を格納したリスト</returns>
        public List<ContainerNode> GetNodes_ToCutLengthNode(ContainerNode node)
        {
            List<ContainerNode> nextNodes_ToCutLengthNode;
            // The walk with Parent as the before node heads away from the parent toward the branch
            // side. The walk with branch 0 heads toward the parent side. Both walks begin with
            // node itself.
            List<ContainerNode> nextNodes_ToCutLengthNode2 = GetNextNodes_ToCutLengthNode(node, node.Parent);
            nextNodes_ToCutLengthNode = GetNextNodes_ToCutLengthNode(node, node.get_Branch(0));
            if (nextNodes_ToCutLengthNode != null && nextNodes_ToCutLengthNode.Count > 0 && nextNodes_ToCutLengthNode2 != null && nextNodes_ToCutLengthNode2.Count > 0)
            {
                // Drops the duplicate start node, reverses the parent-side walk and appends the
                // other walk. Example: [node, p1, p2] and [node, b1, b2] become [p2, p1, node, b1,
                // b2].
                nextNodes_ToCutLengthNode.RemoveAt(0);
                nextNodes_ToCutLengthNode.Reverse();
                nextNodes_ToCutLengthNode.AddRange(nextNodes_ToCutLengthNode2);
                return nextNodes_ToCutLengthNode;
            }
            return null;
        }

        /// <summary>
        /// 切断長制御経路を取得（近傍ノード）
        /// </summary>
        /// <param name="node">切断長制御経路を取得するための始点となるノード</param>
        /// <param name="nodes">切断長制御経路取得後、格納するリスト</param>
        public void GetNextNodes_ToCutLengthNode(ContainerNode node, ContainerNode befornode, ref List<ContainerNode> nodes)
        {
            // A node is added before the stop test, so the node that ends the path is part of it.
            // The walk continues only through routes, followable nodes and cut-length nodes.
            nodes.Add(node);
            if (!node.Movement.IsRoute() && !node.Movement.CanFollow() && !IsCutLengthNode(Database, node))
            {
                return;
            }
            ContainerNode nextNode = node.GetNodeToBranchingNodeOfOtherNodeSide(befornode);
            // Checking the visited list stops the recursion on a closed loop. Recursion depth
            // grows with the path length.
            if (nextNode != null && !nodes.Contains(nextNode))
            {
                GetNextNodes_ToCutLengthNode(nextNode, node, ref nodes);
            }
        }

        /// <summary>
        /// 切断長制御経路を取得（近傍ノード）
        /// </summary>
        /// <param name="node">切断長制御経路を取得するための始点となるノード</param>
        /// <returns>切断長制御経路を格納したリスト</returns>
        public List<ContainerNode> GetNextNodes_ToCutLengthNode(ContainerNode node, ContainerNode befornode)
        {
            // Starts a fresh list, so repeated calls do not share results.
            List<ContainerNode> list = null;
            list = new List<ContainerNode>();
            GetNextNodes_ToCutLengthNode(node, befornode, ref list);
            return list;
        }

        /// <summary>
        /// 切断長制御経路を取得（らせんダクト）
        /// </summary>
        /// <param name="node">切断長制御経路を取得する始点となるノード</param>
        /// <returns>切断長制御経路を格納したリスト</returns>
        public List<ContainerNode> GetNodes_ToCutLengthNode_Spiral(ContainerNode node)
        {
            List<ContainerNode> nextNodes_ToCutLengthNode_Spiral;
            // Same joining as GetNodes_ToCutLengthNode: parent-side walk reversed, without its
            // duplicate start, followed by the branch-side walk.
            List<ContainerNode> nextNodes_ToCutLengthNode_Spiral2 = GetNextNodes_ToCutLengthNode_Spiral(node, node.Parent);
            nextNodes_ToCutLengthNode_Spiral = GetNextNodes_ToCutLengthNode_Spiral(node, node.get_Branch(0));
            if (nextNodes_ToCutLengthNode_Spiral != null && nextNodes_ToCutLengthNode_Spiral.Count > 0 && nextNodes_ToCutLengthNode_Spiral2 != null && nextNodes_ToCutLengthNode_Spiral2.Count > 0)
            {
                nextNodes_ToCutLengthNode_Spiral.RemoveAt(0);
                nextNodes_ToCutLengthNode_Spiral.Reverse();
                nextNodes_ToCutLengthNode_Spiral.AddRange(nextNodes_ToCutLengthNode_Spiral2);
                return nextNodes_ToCutLengthNode_Spiral;
            }
            return null;
        }

        /// <summary>
        /// Same walk as GetNextNodes_ToCutLengthNode, except that cut-length nodes are tested with
        /// IsCutLengthNode_Spiral and its flag set to true.
        /// </summary>
        public void GetNextNodes_ToCutLengthNode_Spiral(ContainerNode node, ContainerNode befornode, ref List<ContainerNode> nodes)
        {
            nodes.Add(node);
            if (!node.Movement.IsRoute() && !node.Movement.CanFollow() && !IsCutLengthNode_Spiral(Database, node, true))
            {
                return;
            }
            ContainerNode nextNode = node.GetNodeToBranchingNodeOfOtherNodeSide(befornode);
            if (nextNode != null && !nodes.Contains(nextNode))
            {
                GetNextNodes_ToCutLengthNode_Spiral(nextNode, node, ref nodes);
            }
        }

        /// <summary>
        /// 切断長制御経路を取得（らせんダクト）
        /// </summary>
        /// <param name="node">切断長制御経路を取得する始点となるノード</param>
        /// <returns>切断長制御経路を格納したリスト</returns>
        public List<ContainerNode> GetNextNodes_ToCutLengthNode_Spiral(ContainerNode node, ContainerNode befornode)
        {
            // Starts a fresh list for each call.
            List<ContainerNode> list = null;
            list = new List<ContainerNode>();
            GetNextNodes_ToCutLengthNode_Spiral(node, befornode, ref list);
            return list;
        }

        /// <summary>
        /// 直線部
        /// </summary>
        /// <param name="node">取得始点となるノード</param>
        /// <param name="befornode">1つ前のノード</param>
        /// <param name="nodes">最終的に取得したノードリスト</param>
        public void GetNextNodes_ToStraightPartsExistNode(ContainerNode node, ContainerNode befornode, ref List<ContainerNode> nodes)
        {
            nodes.Add(node);
            // A non-route node lets the walk continue only when it has ID 0, is a cut-length node
            // and is not separate. Any other non-route node is added to the list and ends the
            // walk.
            if (!node.Movement.IsRoute())
            {
                if (node.ID != 0)
                {
                    return;
                }
                if (!IsCutLengthNode(Database, node))
                {
                    return;
                }
                if (node.IsSeparate())
                {
                    return;
                }
            }
            ContainerNode nextNode = node.GetNodeToBranchingNodeOfOtherNodeSide(befornode);
            if (nextNode != null && !nodes.Contains(nextNode))
            {
                GetNextNodes_ToStraightPartsExistNode(nextNode, node, ref nodes);
            }
        }

        /// <summary>
        /// 直線部
        /// </summary>
        /// <param name="node">取得開始ノード</param>
        /// <returns>寸法引出線を描画する際の参照ノードリスト</returns>
        public List<ContainerNode> GetNextNodes_ToStraightPartsExistNode(ContainerNode node, ContainerNode befornode)
        {
            List<ContainerNode> list = null;
            list = new List<ContainerNode>();
            // befornode goes first in the result. Because it is then in the visited list, the walk
            // can never turn back through it.
            list.Add(befornode);
            GetNextNodes_ToStraightPartsExistNode(node, befornode, ref list);
            return list;
        }

        /// <summary>
        /// 分記始端点と分記終端の間のノード取得
        /// </summary>
        /// <param name="routeNode">分記始端点</param>
        /// <returns>分記始端点と分記終端の間のノードリスト</returns>
        public List<ContainerNode> GetNodes_BunkiToBunki(ContainerNode routeNode)
        {
            List<ContainerNode> nodes_BentnessNode = routeNode.GetNodes_BentnessNode();
            // Runs shorter than two are returned unchanged, because the extension below reads
            // index Count-2 and index 1.
            if (nodes_BentnessNode.Count < 2)
            {
                return nodes_BentnessNode;
            }
            bool stop = false;
            // Forward extension: while the last node is a two-connection junction whose entity is
            // a Chamber with DivideSimulation false, the walk steps past it and appends the bend
            // run found beyond it.
            if (nodes_BentnessNode[nodes_BentnessNode.Count - 1].IsJunction())
            {
                do
                {
                    ContainerNode containerNode = nodes_BentnessNode[nodes_BentnessNode.Count - 1];
                    if (containerNode.ParentNodeCount + containerNode.BranchNodeCount != 2)
                    {
                        break;
                    }
                    int index = nodes_BentnessNode.Count - 1;
                    if (FindFacilityEntity(nodes_BentnessNode[index]) is Chamber chamber && !chamber.DivideSimulation)
                    {
                        int index2 = nodes_BentnessNode.Count - 2;
                        int index3 = nodes_BentnessNode.Count - 1;
                        ContainerNode nodeToBranchingNodeOfOtherNodeSide = nodes_BentnessNode[index3].GetNodeToBranchingNodeOfOtherNodeSide(nodes_BentnessNode[index2]);
                        if (nodeToBranchingNodeOfOtherNodeSide == null)
                        {
                            break;
                        }
                        List<ContainerNode> nodes_BentnessNodeOfOtherNodeSide = nodeToBranchingNodeOfOtherNodeSide.GetNodes_BentnessNodeOfOtherNodeSide(nodes_BentnessNode[nodes_BentnessNode.Count - 1]);
                        // A continuation of one node or fewer ends forward extension.
                        if (nodes_BentnessNodeOfOtherNodeSide == null || nodes_BentnessNodeOfOtherNodeSide.Count <= 1)
                        {
                            break;
                        }
                        foreach (ContainerNode item in nodes_BentnessNodeOfOtherNodeSide)
                        {
                            // Reaching a node already in the list means the path has closed on
                            // itself. The stop flag ends extension there, so a closed circuit
                            // through chambers cannot grow forever.
                            if (nodes_BentnessNode.Contains(item))
                            {
                                stop = true;
                                break;
                            }
                            nodes_BentnessNode.Add(item);
                        }
                        // continue jumps to the while condition, so extension repeats only while
                        // the new last node is again a junction.
                        continue;
                    }
                    break;
                }
                while (!stop && nodes_BentnessNode[nodes_BentnessNode.Count - 1].IsJunction());
            }
            // Backward extension works the same way on the first node. The stop flag is reset, so
            // a closed loop found going forward does not block this side.
            if (nodes_BentnessNode[0].IsJunction())
            {
                stop = false;
                ContainerNode containerNode2;
                do
                {
                    containerNode2 = nodes_BentnessNode[0];
                    if (containerNode2.ParentNodeCount + containerNode2.BranchNodeCount != 2)
                    {
                        break;
                    }
                    if (FindFacilityEntity(nodes_BentnessNode[0]) is Chamber chamber2 && !chamber2.DivideSimulation)
                    {
                        ContainerNode nodeToBranchingNodeOfOtherNodeSide2 = nodes_BentnessNode[0].GetNodeToBranchingNodeOfOtherNodeSide(nodes_BentnessNode[1]);
                        if (nodeToBranchingNodeOfOtherNodeSide2 == null)
                        {
                            break;
                        }
                        List<ContainerNode> nodes_BentnessNodeOfOtherNodeSide2 = nodeToBranchingNodeOfOtherNodeSide2.GetNodes_BentnessNodeOfOtherNodeSide(nodes_BentnessNode[1]);
                        if (nodes_BentnessNodeOfOtherNodeSide2 == null || nodes_BentnessNodeOfOtherNodeSide2.Count <= 0)
                        {
                            break;
                        }
                        foreach (ContainerNode item2 in nodes_BentnessNodeOfOtherNodeSide2)
                        {
                            if (nodes_BentnessNode.Contains(item2))
                            {
                                stop = true;
                                break;
                            }
                            // Each item is inserted at index 0, so a run listed nearest-first ends
                            // up, in path order, ahead of the existing nodes.
                            nodes_BentnessNode.Insert(0, item2);
                        }
                        continue;
                    }
                    break;
                }
                while (!stop && nodes_BentnessNode[0].IsJunction());
            }
            return nodes_BentnessNode;
        }

        /// <summary>
        /// 分記始端点と分記終端の間のノード取得
        /// </summary>
        /// <param name="node">分記始端点</param>
        /// <param name="beforeNode">1つ前のノード</param>
        /// <returns>分記始端点と分記終端の間のノードリスト</returns>
        public List<ContainerNode> GetNodes_ToBunki(ContainerNode node, ContainerNode beforeNode)
        {
            // Same chamber-crossing extension as GetNodes_BunkiToBunki, but the starting run is
            // the bend run of node on the side away from beforeNode.
            List<ContainerNode> nodes_BentnessNodeOfOtherNodeSide = node.GetNodes_BentnessNodeOfOtherNodeSide(beforeNode);
            if (nodes_BentnessNodeOfOtherNodeSide.Count < 2)
            {
                return nodes_BentnessNodeOfOtherNodeSide;
            }
            bool stop = false;
            // Forward extension across two-connection junctions that are non-dividing Chambers,
            // appending each run beyond them until a node repeats.
            if (nodes_BentnessNodeOfOtherNodeSide[nodes_BentnessNodeOfOtherNodeSide.Count - 1].IsJunction())
            {
                do
                {
                    ContainerNode containerNode = nodes_BentnessNodeOfOtherNodeSide[nodes_BentnessNodeOfOtherNodeSide.Count - 1];
                    if (containerNode.ParentNodeCount + containerNode.BranchNodeCount != 2)
                    {
                        break;
                    }
                    int index = nodes_BentnessNodeOfOtherNodeSide.Count - 1;
                    if (FindFacilityEntity(nodes_BentnessNodeOfOtherNodeSide[index]) is Chamber chamber && !chamber.DivideSimulation)
                    {
                        int index2 = nodes_BentnessNodeOfOtherNodeSide.Count - 2;
                        int index3 = nodes_BentnessNodeOfOtherNodeSide.Count - 1;
                        ContainerNode nodeToBranchingNodeOfOtherNodeSide = nodes_BentnessNodeOfOtherNodeSide[index3].GetNodeToBranchingNodeOfOtherNodeSide(nodes_BentnessNodeOfOtherNodeSide[index2]);
                        if (nodeToBranchingNodeOfOtherNodeSide == null)
                        {
                            break;
                        }
                        List<ContainerNode> nodes_BentnessNodeOfOtherNodeSide2 = nodeToBranchingNodeOfOtherNodeSide.GetNodes_BentnessNodeOfOtherNodeSide(nodes_BentnessNodeOfOtherNodeSide[nodes_BentnessNodeOfOtherNodeSide.Count - 1]);
                        if (nodes_BentnessNodeOfOtherNodeSide2 == null || nodes_BentnessNodeOfOtherNodeSide2.Count <= 1)
                        {
                            break;
                        }
                        foreach (ContainerNode item in nodes_BentnessNodeOfOtherNodeSide2)
                        {
                            if (nodes_BentnessNodeOfOtherNodeSide.Contains(item))
                            {
                                stop = true;
                                break;
                            }
                            nodes_BentnessNodeOfOtherNodeSide.Add(item);
                        }
                        continue;
                    }
                    break;
                }
                while (!stop && nodes_BentnessNodeOfOtherNodeSide[nodes_BentnessNodeOfOtherNodeSide.Count - 1].IsJunction());
            }
            // Backward extension with the same rules, inserting at the front. stop is reset so it
            // runs on its own.
            if (nodes_BentnessNodeOfOtherNodeSide[0].IsJunction())
            {
                stop = false;
                ContainerNode containerNode2;
                do
                {
                    containerNode2 = nodes_BentnessNodeOfOtherNodeSide[0];
                    if (containerNode2.ParentNodeCount + containerNode2.BranchNodeCount != 2)
                    {
                        break;
                    }
                    if (FindFacilityEntity(nodes_BentnessNodeOfOtherNodeSide[0]) is Chamber chamber2 && !chamber2.DivideSimulation)
                    {
                        ContainerNode nodeToBranchingNodeOfOtherNodeSide2 = nodes_BentnessNodeOfOtherNodeSide[0].GetNodeToBranchingNodeOfOtherNodeSide(nodes_BentnessNodeOfOtherNodeSide[1]);
                        if (nodeToBranchingNodeOfOtherNodeSide2 == null)
                        {
                            break;
                        }
                        List<ContainerNode> nodes_BentnessNodeOfOtherNodeSide3 = nodeToBranchingNodeOfOtherNodeSide2.GetNodes_BentnessNodeOfOtherNodeSide(nodes_BentnessNodeOfOtherNodeSide[1]);
                        if (nodes_BentnessNodeOfOtherNodeSide3 == null || nodes_BentnessNodeOfOtherNodeSide3.Count <= 0)
                        {
                            break;
                        }
                        foreach (ContainerNode item2 in nodes_BentnessNodeOfOtherNodeSide3)
                        {
                            if (nodes_BentnessNodeOfOtherNodeSide.Contains(item2))
                            {
                                stop = true;
                                break;
                            }
                            nodes_BentnessNodeOfOtherNodeSide.Insert(0, item2);
                        }
                        continue;
                    }
                    break;
                }
                while (!stop && nodes_BentnessNodeOfOtherNodeSide[0].IsJunction());
            }
            return nodes_BentnessNodeOfOtherNodeSide;
        }

        /// <summary>
        /// 近傍ノードの曲がりID群の取得
        /// </summary>
        public List<uint> GetBentnessIDs(uint startRouteID, Point startVector, uint endRouteID, ref Point retVector, ref List<uint> newIDs)
        {
            // The out values are cleared first, so every early return leaves a zero vector and an
            // empty newIDs.
            retVector.X = 0.0;
            retVector.Y = 0.0;
            retVector.Z = 0.0;
            newIDs = new List<uint>();
            ContainerNode node = GetNode(startRouteID);
            // The start must be a route. Otherwise the result is empty.
            if (node == null || !node.IsRoute())
            {
                return new List<uint>();
            }
            List<ContainerNode> list = null;
            List<ContainerNode> parallelNodes = null;
            // When the start route's vector has a negative component along startVector, the walk
            // goes toward the parent side. Otherwise it goes toward branch 0. list is the bend run
            // beyond that neighbour, and parallelNodes is the start's parallel run toward it.
            if (node.Movement.Vector.ComponentsOfVector(startVector) < 0.0)
            {
                if (node.Parent != null)
                {
                    list = node.Parent.GetNodes_BentnessNodeOfOtherNodeSide(node);
                    parallelNodes = node.GetNodes_ParallelNodeWithBranchingNodeOfOtherNodeSide(node.Parent);
                }
            }
            else if (node.get_Branch(0) != null)
            {
                list = node.get_Branch(0).GetNodes_BentnessNodeOfOtherNodeSide(node);
                parallelNodes = node.GetNodes_ParallelNodeWithBranchingNodeOfOtherNodeSide(node.get_Branch(0));
            }
            if (list == null || list.Count == 0)
            {
                return new List<uint>();
            }
            // When the parallel run ends at a fitting, retVector becomes the negated side vector
            // of that fitting's first connection to a route outside the run. It stays zero
            // otherwise.
            if (parallelNodes != null && parallelNodes.Count > 1 && !parallelNodes[parallelNodes.Count - 1].IsRoute())
            {
                for (int i = 0; i < parallelNodes[parallelNodes.Count - 1].ParentNodeCount + parallelNodes[parallelNodes.Count - 1].BranchNodeCount; i++)
                {
                    ContainerNode routeNode = parallelNodes[parallelNodes.Count - 1].GetRouteNode(i);
                    if (routeNode != null && !parallelNodes.Contains(routeNode))
                    {
                        retVector = -parallelNodes[parallelNodes.Count - 1].GetVectorOfNodeSide(parallelNodes[parallelNodes.Count - 1].get_Node(i));
                        break;
                    }
                }
            }
            // Cuts the run at the end route. That route and everything after it are dropped.
            for (int j = 0; j < list.Count; j++)
            {
                if (!list[j].IsRoute() || endRouteID != list[j].ID)
                {
                    continue;
                }
                if (j < list.Count)
                {
                    while (j < list.Count)
                    {
                        list.RemoveAt(j);
                    }
                }
                break;
            }
            // newIDs gets every non-zero ID left after the cut, before the straight part is
            // trimmed below.
            for (int k = 0; k < list.Count; k++)
            {
                if (list[k].ID != 0)
                {
                    newIDs.Add(list[k].ID);
                }
            }
            // Drops the nodes before the first route that is not parallel to the start route.
            // Example: [R1 parallel, E2 fitting, R3 perpendicular] becomes [R3 …]. If no such
            // route exists, nothing is dropped.
            for (int l = 0; l < list.Count; l++)
            {
                if (list[l].IsRoute() && !node.Movement.Vector.IsParallel(list[l].Movement.Vector))
                {
                    if (l > 0)
                    {
                        for (int count = l; count != 0; count--)
                        {
                            list.RemoveAt(0);
                        }
                    }
                    break;
                }
            }
            // Two passes, each stripping leading non-route nodes and then reversing. Afterwards
            // both ends start with a route and the original order is restored.
            uint passes = 2u;
            while (true)
            {
                if (list.Count > 0)
                {
                    while (!list[0].IsRoute())
                    {
                        list.RemoveAt(0);
                        if (list.Count <= 0)
                        {
                            break;
                        }
                    }
                }
                list.Reverse();
                passes--;
                if (passes <= 0)
                {
                    break;
                }
            }
            // Returns the non-zero IDs only when a route remains after trimming. Otherwise the
            // result is empty.
            bool hasRoute = false;
            List<uint> routeIDs = new List<uint>();
            for (int m = 0; m < list.Count; m++)
            {
                if (list[m].ID != 0)
                {
                    routeIDs.Add(list[m].ID);
                }
                hasRoute = list[m].IsRoute() || hasRoute;
            }
            if (hasRoute)
            {
                return routeIDs;
            }
            return new List<uint>();
        }

        /// <summary>
        /// 反対側区画が非表示のエッジルートがあった時、MSに近い方のエッジルートを使う
        /// </summary>
        public static ContainerNode GetNode_OhterNonDisplayEdgeRoute(ContainerNode edgeNode, FacilityEntity edgeRouteEntity)
        {
            // Applies only to an undisplayed edge route whose edge node is an end with one
            // connection, has ID 0 and has a neighbour. Every other case gives null.
            if (edgeNode != null && edgeNode.ParentNodeCount + edgeNode.BranchNodeCount == 1 && edgeNode.ID == 0 && edgeNode.get_Node(0) != null && edgeRouteEntity != null && !edgeRouteEntity.IsDisplayPrimitive())
            {
                // Walks from the neighbour, away from the edge node, to the main node on that
                // side. At least two nodes are needed so the step below has a before node.
                List<ContainerNode> nodesToMainNodeOfOtherNodeSide = edgeNode.get_Node(0).GetNodesToMainNodeOfOtherNodeSide(edgeNode);
                if (nodesToMainNodeOfOtherNodeSide != null && nodesToMainNodeOfOtherNodeSide.Count >= 2)
                {
                    // When the main node reached is a proxy, the node one step past it is returned
                    // only if it is a notch. Otherwise the result is null.
                    if (nodesToMainNodeOfOtherNodeSide[nodesToMainNodeOfOtherNodeSide.Count - 1].Movement.IsProxy())
                    {
                        int index = nodesToMainNodeOfOtherNodeSide.Count - 2;
                        int index2 = nodesToMainNodeOfOtherNodeSide.Count - 1;
                        ContainerNode nodeToBranchingNodeOfOtherNodeSide = nodesToMainNodeOfOtherNodeSide[index2].GetNodeToBranchingNodeOfOtherNodeSide(nodesToMainNodeOfOtherNodeSide[index]);
                        if (nodeToBranchingNodeOfOtherNodeSide != null && nodeToBranchingNodeOfOtherNodeSide.Movement.IsNotch())
                        {
                            return nodeToBranchingNodeOfOtherNodeSide;
                        }
                        return null;
                    }
                    // A main node that is not a proxy is itself the result.
                    return nodesToMainNodeOfOtherNodeSide[nodesToMainNodeOfOtherNodeSide.Count - 1];
                }
                return null;
            }
            return null;
        }
    }
}
