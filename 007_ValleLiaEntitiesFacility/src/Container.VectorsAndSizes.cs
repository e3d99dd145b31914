/*
 * Walks the container's node graph to work out which facility entity and port a connection really
 * reaches when hidden pipes sit in between. It also collects displayed neighbours and entity IDs,
 * and builds the node path between two route ends, clearing module membership on nodes that leave
 * a module. The rest works out move vectors, bend lengths, setback offsets, route lines,
 * directions and sizes used when nodes are adjusted. Nodes are mapped to entities through
 * FindFacilityEntity, and a node whose lookup finds nothing is passed over at that step. The list
 * form of GetBetweenMoveVector first tries the two-item form and can then fall back to the
 * three-node form. The GetSize overloads read a node's WorkSize stack first, then its entity, then
 * a chained item of its parent or first branch.
 */
using System;
using System.Collections.Generic;
using ValleLia.Databases;
using ValleLia.Drawing;
using ValleLia.Entities.FacilityItems;
using ValleLia.Forms.Controls;
using ValleLia.Math;
using ValleLia.Tools;

namespace ValleLia.Entities.Facility
{
    public partial class Container : SystemEntity, IMove, IFireCompartmentRoute
    {
        /// <summary>
        ///  コネクタ番号0の場合に対象エンテイティを取得する処理
        ///  非表示配管に対する編集対応で追加
        /// </summary>
        /// <param name="connectID">コネクタID</param>
        /// <param name="connectNo">コネクタ番号</param>
        /// <returns>接続エンティティ</returns>
        public uint GetEntity_NonDisplayPipeDelete(uint connectID, int connectNo)
        {
            // A connect ID with no node comes back unchanged, so a caller always gets either a
            // substituted entity ID or the ID it passed.
            ContainerNode node = GetNode(connectID);
            if (node == null)
            {
                return connectID;
            }

            // Only route nodes are resolved; a non-route node reaches the final return with the
            // original ID. connectNo 1 picks the main node on the parent side, 2 the one on the
            // branch side, and any other number leaves routeNode null, which is still passed on to
            // the search.
            if (node.IsRoute())
            {
                ContainerNode routeNode = null;
                if (connectNo == 1)
                {
                    routeNode = node.GetMainNodeOfParentSide();
                }
                else if (connectNo == 2)
                {
                    routeNode = node.GetMainNodeOfBranchSide();
                }

                // The route node's own movement vector is used as the search direction for
                // GetNodes_NonDisplayPipeDelete, with false as its last flag.
                ValleLia.Math.Point messagePoint = node.Movement.Vector;
                List<ContainerNode> nodeList = this.GetNodes_NonDisplayPipeDelete(routeNode, messagePoint, false);
                // The search must return at least two nodes; the last one is taken as the node the
                // hidden pipes lead to. If that node has no facility entity, the original connect
                // ID is kept.
                if (nodeList != null && nodeList.Count >= 2)
                {
                    FacilityEntity facilityEntity = this.FindFacilityEntity(nodeList[nodeList.Count - 1]);
                    if (facilityEntity != null)
                    {
                        return facilityEntity.ID;
                    }
                    else
                    {
                        return connectID;
                    }
                }
                else
                {
                    return connectID;
                }
            }

            return connectID;
        }

        /// <summary>
        /// 非表示配管消去対応で追加
        /// コネクタ番号0で接続されたコネクタIDとコネクタ番号を書き換え
        /// </summary>
        /// <param name="points">表ポイントリスト</param>
        /// <param name="connectID">コネクタID</param>
        /// <param name="connectNo">コネクタ番号</param>
        /// <returns>採用有無</returns>
        public bool ReplaceConnectIDAndNo(ValleLia.Math.PointArray points, ref uint connectID, ref short connectNo)
        {
            // Only connections made at connector number 0 are rewritten, and they need at least
            // two points to give a direction. Any other connectNo returns false with both ref
            // arguments untouched.
            if (connectNo == 0)
            {
                if (points == null || points.Count < 2)
                {
                    return false;
                }
            }
            else
            {
                return false;
            }

            ContainerNode node = GetNode(connectID);
            if (node == null)
            {
                return false;
            }

            // The connected node must be a main node that is a joint and not a route; anything
            // else has nothing to redirect.
            if (node.IsRoute() == true || node.IsMainNode() == false || node.IsJoint() == false)
            {
                return false;
            }

            // Two coincident leading points give no direction, and the unit vector below could not
            // be formed from them.
            if (points[0].IsNear(points[1]))
            {
                return false;
            }

            // The point list must start at the joint's origin, which ties the drawn line to this
            // particular node.
            var orignPoint = node.Movement.OrignPoint;
            if (!points[0].IsNear(orignPoint))
            {
                return false;
            }

            // Example: points (0,0,0) and (0,5,0) give vector (0,5,0) and unit vector (0,1,0),
            // which becomes the search direction for every attached route.
            var sPoint = points[0];
            var vector = points[1] - sPoint;
            var u_vector = vector.UnitVector();
            // Each neighbour index is tried in order. The first route that yields an entity and a
            // nonzero port wins, and later neighbours are not examined.
            for (int targetNodeNo = 0; targetNodeNo < node.ParentNodeCount + node.BranchNodeCount; targetNodeNo++)
            {
                ContainerNode targetNode = node.get_Node(targetNodeNo);
                if (targetNode == null)
                {
                    continue;
                }

                if (targetNode.IsRoute() != true)
                {
                    continue;
                }

                // From the route, the walk goes away from this joint to the main node on the far
                // side; that last node is where the search through hidden pipes starts.
                List<ContainerNode> otherList = targetNode.GetNodesToMainNodeOfOtherNodeSide(node);
                if (otherList == null || otherList.Count < 2)
                {
                    continue;
                }

                // The search runs along the drawn direction, not the route's own vector, and must
                // give at least a start node and one more node.
                List<ContainerNode> toRouteList = GetNodes_NonDisplayPipeDelete(otherList[otherList.Count - 1], u_vector, false);
                if (toRouteList == null || toRouteList.Count < 2)
                {
                    continue;
                }

                // toRouteList[1] is the first entity reached after the start node. Its port facing
                // toRouteList[0] becomes the new connector number, and port 0 means no real port,
                // so that candidate is skipped.
                var facilityEntity = this.FindFacilityEntity(toRouteList[1]);
                if (facilityEntity == null)
                {
                    continue;
                }

                int number = toRouteList[1].GetPortNo(toRouteList[0]);
                if (number == 0)
                {
                    continue;
                }

                // The ref parameters are written only on success, so after a false result the
                // caller still holds its original ID and number.
                connectID = facilityEntity.ID;
                connectNo = (short)number;
                return true;
            }

            return false;
        }

        /// <summary>
        /// 表示されている次のノードを取得
        /// </summary>
        /// <param name="node">ノード</param>
        /// <param name="includeNotchNext">ノッチは含む</param>
        /// <returns>表示されている次のノードのリスト</returns>
        public ContainerNodeCollection GetNextDisplayedNodes(ContainerNode node, bool includeNotchNext)
        {
            // Each neighbour chain of node is followed outward one step at a time, and the first
            // node on it whose entity is displayed is collected.
            ContainerNodeCollection nodeList = new ContainerNodeCollection();
            // checkList holds every node visited across all chains, starting with node itself.
            // Cycles and chains that meet each other therefore stop instead of repeating or adding
            // a node twice.
            List<ContainerNode> checkList = new List<ContainerNode>();
            checkList.Add(node);
            for (int i = 0; i < node.ParentNodeCount + node.BranchNodeCount; i++)
            {
                ContainerNode prevnode = node;
                ContainerNode checkNode = node.get_Node(i);
                if (checkNode == null)
                {
                    continue;
                }

                while (checkList.Contains(checkNode) == false)
                {
                    checkList.Add(checkNode);
                    // ID 0 marks a node with no entity, so it is passed through without a lookup.
                    if (checkNode.ID != 0)
                    {
                        // Only facility entities count. Other entity types and entities that are
                        // not displayed are passed through, and the walk goes on.
                        var retE = this.FindEntity(checkNode.ID) as ValleLia.Entities.Facility.FacilityEntity;
                        if (retE != null)
                        {
                            if (retE.IsDisplayPrimitive())
                            {
                                nodeList.Add(checkNode);
                                // When includeNotchNext is set, a displayed notch, chip or proxy
                                // node is still collected, but the walk continues past it, so the
                                // next displayed node on that chain is added as well.
                                if (includeNotchNext && (checkNode.Movement.IsNotch() || checkNode.Movement.IsChip() || checkNode.Movement.IsProxy()))
                                {
                                    // ノッチ接続の場合は、対象のコネクタIDを見つけてもそのままIDをリターンしない
                                }
                                else
                                {
                                    break; // 表示プリミティブのIDだったらそのままリターン
                                }
                            }
                        }
                    }

                    // The next step is the first neighbour of checkNode that is not the node just
                    // left. On a branching node only that first choice is followed, and other
                    // branches are not explored.
                    ContainerNode nextnode = null;
                    for (int j = 0; j < checkNode.ParentNodeCount + checkNode.BranchNodeCount; j++)
                    {
                        if (ReferenceEquals(checkNode.get_Node(j), prevnode))
                        {
                            continue;
                        }

                        nextnode = checkNode.get_Node(j);
                        break;
                    }

                    prevnode = checkNode;
                    checkNode = nextnode;
                    // A dead end ends this chain, and the outer loop moves on to node's next
                    // neighbour.
                    if (nextnode == null)
                    {
                        break;
                    }
                }
            }

            return nodeList;
        }

        /// <summary>
        /// コンテナ内のエンテイティのIDを取得する
        /// </summary>
        /// <returns>対象IDリスト</returns>
        public List<uint> GetContainerEntityIDs()
        {
            List<uint> list = new List<uint>();

            // An empty node list returns the empty result at once.
            List<ContainerNode> nodeList = this.nodes.GetAllNodes();
            if (nodeList != null && nodeList.Count == 0)
            {
                return list;
            }

            foreach (ContainerNode node in nodeList)
            {
                // Nodes with ID 0 carry no entity and are left out. There is no duplicate check,
                // so an ID held by several nodes is listed once per node.
                if (node.ID != 0)
                {
                    list.Add(node.ID);
                }
            }

            return list;
        }

        /// <summary>
        /// Returns the ordered path routeNode1, the nodes between node0 and targetNode, targetNode,
        /// the nodes between node1 and routeNode0, then routeNode0. As a side effect it clears
        /// ModuleID and EditingModule on non-main nodes of those stretches that share a module with
        /// targetNode or with a route end. When none of targetNode, routeNode0 and routeNode1 has
        /// an entity with a nonzero module, it returns an empty list and changes nothing.
        /// </summary>
        public List<ContainerNode> GetRouteReverseNodes(ContainerNode node0, ContainerNode node1, ContainerNode targetNode, ContainerNode routeNode0, ContainerNode routeNode1)
        {
            List<ContainerNode> ret = new List<ContainerNode>();

            var targetFacilityEntity = this.FindFacilityEntity(targetNode);
            var routeNode1FacilityEntity = this.FindFacilityEntity(routeNode1);
            var routeNode0FacilityEntity = this.FindFacilityEntity(routeNode0);
            // moduleIDList gathers the distinct nonzero module IDs of the three entities. Its
            // count decides below whether a module boundary is crossed at all.
            List<uint> moduleIDList = new List<uint>();

            if (targetFacilityEntity != null && targetFacilityEntity.ModuleID != 0)
            {
                moduleIDList.Add(targetFacilityEntity.ModuleID);
            }

            if (routeNode0FacilityEntity != null && routeNode0FacilityEntity.ModuleID != 0 && !moduleIDList.Contains(routeNode0FacilityEntity.ModuleID))
            {
                moduleIDList.Add(routeNode0FacilityEntity.ModuleID);
            }

            if (routeNode1FacilityEntity != null && routeNode1FacilityEntity.ModuleID != 0 && !moduleIDList.Contains(routeNode1FacilityEntity.ModuleID))
            {
                moduleIDList.Add(routeNode1FacilityEntity.ModuleID);
            }

            if (moduleIDList.Count < 1)
            {
                return ret;
            }

            List<ContainerNode> list = new List<ContainerNode>();

            if (node0 != null)
            {
                if (routeNode1 != null)
                {
                    ret.Add(routeNode1);
                    // Among node0's route directions, the stretch that holds routeNode1 is
                    // reversed after routeNode1 is removed, because routeNode1 was already added
                    // first.
                    for (int index = 0; index < node0.ParentNodeCount + node0.BranchNodeCount; index++)
                    {
                        var retList = node0.GetNodesToRouteNode(index);
                        if (retList != null && retList.Contains(routeNode1) == true)
                        {
                            retList.Remove(routeNode1);
                            retList.Reverse();
                            list.AddRange(retList);
                        }
                    }
                }

                // The stretch that reaches targetNode is added with node0 and targetNode removed,
                // so targetNode appears only once, when it is added after list.
                for (int index = 0; index < node0.ParentNodeCount + node0.BranchNodeCount; index++)
                {
                    var retList = node0.GetNodesToRouteNode(index);
                    if (retList != null && retList.Contains(targetNode) == true)
                    {
                        retList.Remove(node0);
                        retList.Remove(targetNode);
                        list.AddRange(retList);
                    }
                }

                ret.AddRange(list);
            }

            // targetNode is always in the path, even when node0 and node1 are both null.
            ret.Add(targetNode);

            List<ContainerNode> list2 = new List<ContainerNode>();

            if (node1 != null)
            {
                // This mirrors the node0 side. The stretch toward targetNode is reversed without
                // targetNode, then the stretch toward routeNode0 is added without node1 and
                // routeNode0.
                for (int index = 0; index < node1.ParentNodeCount + node1.BranchNodeCount; index++)
                {
                    var retList = node1.GetNodesToRouteNode(index);
                    if (retList != null && retList.Contains(targetNode) == true)
                    {
                        retList.Remove(targetNode);
                        retList.Reverse();
                        list2.AddRange(retList);
                    }
                }

                if (routeNode0 != null)
                {
                    for (int index = 0; index < node1.ParentNodeCount + node1.BranchNodeCount; index++)
                    {
                        var retList = node1.GetNodesToRouteNode(index);
                        if (retList != null && retList.Contains(routeNode0) == true)
                        {
                            retList.Remove(node1);
                            retList.Remove(routeNode0);
                            list2.AddRange(retList);
                        }
                    }
                }

                ret.AddRange(list2);
            }

            // routeNode0 closes the path, after the node1 side's inner nodes.
            if (routeNode0 != null)
            {
                ret.Add(routeNode0);
            }

            // 同じモジュールなら処理しない
            if (moduleIDList.Count < 2)
            {
                list.Clear();
                list2.Clear();
            }
            else
            {
                // When targetNode shares its module with either route end, list2 is emptied, so
                // the node1 side keeps its module settings.
                if (routeNode1FacilityEntity != null && targetFacilityEntity != null && targetFacilityEntity.ModuleID != 0)
                {
                    if (targetFacilityEntity.ModuleID == routeNode1FacilityEntity.ModuleID)
                    {
                        list2.Clear();
                    }
                }

                if (routeNode0FacilityEntity != null && targetFacilityEntity != null && targetFacilityEntity.ModuleID != 0)
                {
                    if (targetFacilityEntity.ModuleID == routeNode0FacilityEntity.ModuleID)
                    {
                        list2.Clear();
                    }
                }
            }

            // On the node1 side, non-main nodes in targetNode's module leave that module; main
            // nodes keep theirs.
            foreach (var item in list2)
            {
                var fe = this.FindFacilityEntity(item);
                if (fe != null && targetFacilityEntity != null && targetFacilityEntity.ModuleID != 0)
                {
                    if (targetFacilityEntity.ModuleID == fe.ModuleID)
                    {
                        if (!item.IsMainNode())
                        {
                            fe.ModuleID = 0;
                            fe.EditingModule = false;
                        }
                    }
                }
            }

            // list2 is walked again in reverse against routeNode1's module. Entries cleared above
            // now have ModuleID 0 and cannot match a nonzero module.
            if (routeNode1 != null)
            {
                list2.Reverse();
                var fe = this.FindFacilityEntity(routeNode1);
                foreach (var item in list2)
                {
                    var fe2 = this.FindFacilityEntity(item);
                    if (fe2 != null && fe != null && fe.ModuleID != 0)
                    {
                        if (fe.ModuleID == fe2.ModuleID)
                        {
                            if (!item.IsMainNode())
                            {
                                fe2.ModuleID = 0;
                                fe2.EditingModule = false;
                            }
                        }
                    }
                }
            }

            // The same clearing is applied to the node0 side against targetNode's module, walking
            // list in reverse.
            list.Reverse();
            foreach (var item in list)
            {
                var fe = this.FindFacilityEntity(item);
                if (fe != null && targetFacilityEntity != null && targetFacilityEntity.ModuleID != 0)
                {
                    if (targetFacilityEntity.ModuleID == fe.ModuleID)
                    {
                        if (!item.IsMainNode())
                        {
                            fe.ModuleID = 0;
                            fe.EditingModule = false;
                        }
                    }
                }
            }

            // list is reversed back to its built order and checked against routeNode0's module,
            // with main nodes again left alone.
            if (routeNode0 != null)
            {
                list.Reverse();
                var fe = this.FindFacilityEntity(routeNode0);
                foreach (var item in list)
                {
                    var fe2 = this.FindFacilityEntity(item);
                    if (fe2 != null && fe != null && fe.ModuleID != 0)
                    {
                        if (fe.ModuleID == fe2.ModuleID)
                        {
                            if (!item.IsMainNode())
                            {
                                fe2.ModuleID = 0;
                                fe2.EditingModule = false;
                            }
                        }
                    }
                }
            }

            return ret;
        }

        /// <summary>
        /// 間のノードの移動量を取得
        /// </summary>
        /// <param name="toRouteList">ルートより曲がった先のルート</param>
        /// <returns>移動量</returns>
        private Point GetBetweenMoveVector(List<ContainerNode> toRouteList)
        {
            // At least a first and a last node are needed; a null or shorter list gives
            // Point.Empty.
            if (toRouteList != null && toRouteList.Count >= 2)
            {
                ContainerNode firstNode = toRouteList[0];
                ContainerNode lastNode = toRouteList[toRouteList.Count - 1];
                if (lastNode != null && firstNode != null)
                {
                    var vector = new Point(0, 0, 0);
                    // When the first node has an entity, this first tries the offset between its
                    // chained item toward the second node and the last node's chained item on the
                    // side facing the second-to-last node.
                    if (firstNode.ID != 0)
                    {
                        var chainedItem1 = this.GetChainedItem(firstNode, toRouteList[1]);
                        var chainedItem2 = this.GetChainedItem(lastNode, lastNode.IsParentSide(toRouteList[toRouteList.Count - 2]));

                        vector = this.GetBetweenMoveVector(chainedItem1, chainedItem2);

                        // That offset is returned unless the first node can change parts and can
                        // turn, does not have exactly one neighbour, and the offset tests
                        // IsNear(). Only when all of these hold is it dropped for the per-route
                        // search below.
                        if (!firstNode.Movement.CanChangeParts() || !firstNode.Movement.CanTurn() || firstNode.ParentNodeCount + firstNode.BranchNodeCount == 1 || !vector.IsNear())
                        {
                            return vector;
                        }

                        vector = Point.Empty;
                    }

                    // Each other route node of firstNode is tried until a result no longer tests
                    // IsNear(). X and Y of every result are zeroed, so only a Z move can end the
                    // loop or be returned.
                    for (int routeNodeNo = 0; routeNodeNo < firstNode.ParentNodeCount + firstNode.BranchNodeCount; routeNodeNo++)
                    {
                        if (!vector.IsNear())
                        {
                            break;
                        }

                        ContainerNode routeNode = firstNode.GetRouteNode(routeNodeNo);
                        if (routeNode == null || ReferenceEquals(routeNode, lastNode))
                        {
                            continue;
                        }

                        vector = this.GetBetweenMoveVector(firstNode, routeNode, lastNode);
                        vector.X = 0;
                        vector.Y = 0;
                    }

                    return vector;
                }

                return Point.Empty;
            }

            return Point.Empty;
        }

        /// <summary>
        /// 間のノードの移動量を取得
        /// XY以外が有効
        /// </summary>
        /// <param name="node">取得ノード</param>
        /// <param name="routenode0">ルートノード</param>
        /// <param name="routenode1">ループノード</param>
        /// <returns>移動量</returns>
        private Point GetBetweenMoveVector(ContainerNode node, ContainerNode routenode0, ContainerNode routenode1)
        {
            // Returns the offset from routenode1's line end facing node to a second point, but
            // only when the two chained items show a pipe-category overlap. Any missing argument
            // gives Point.Empty.
            if (node != null && routenode0 != null && routenode1 != null)
            {
                // Despite its name, routenode0Point is read from routenode1. It is the start of
                // routenode1's line, or the end when node is on routenode1's branch side.
                Point routenode0Point = routenode1.Movement.GetLine().S; // ルートノード1の位置
                if (routenode1.IsBranch(node) == true)
                {
                    routenode0Point = routenode1.Movement.GetLine().E;
                }

                var nodePoint2 = routenode0Point;
                // A wedge node keeps routenode1's point, unless routenode1 is its wedge branch
                // route, in which case the node's origin is used. A non-wedge node takes the end
                // of routenode0's line that faces node.
                if (node.IsWedgeNode() == true)
                {
                    ContainerNode wedgeNode = node.GetWedgeBranchRouteNode();
                    if (wedgeNode != null && ReferenceEquals(routenode1, wedgeNode))
                    {
                        nodePoint2 = node.Movement.OrignPoint;
                    }
                }
                else
                {
                    Point routenode1Point = routenode0.Movement.GetLine().S; // ルートノード0の位置
                    if (routenode0.IsBranch(node) == true)
                    {
                        routenode1Point = routenode0.Movement.GetLine().E;
                    }

                    nodePoint2 = routenode1Point;
                }

                var chainedItem1 = this.GetChainedItem(routenode0);

                var chainedItem2 = this.GetChainedItem(routenode1);
                // Points within 0.02 of each other count as already aligned and give no move.
                if (routenode0Point.IsNear(nodePoint2, 0.02))
                {
                    return Point.Empty;
                }

                if (chainedItem1 != null && chainedItem2 != null)
                {
                    // Overlapping items are handled only for pipe-category sizes. A trial joint is
                    // created, and if it does not match node's chained items, the saved alignment
                    // is put back and the offset is returned.
                    if (this.IsLapOver(
                        chainedItem1,
                        chainedItem2))
                    {
                        if (chainedItem1.Size.IsPipeCategory() || chainedItem2.Size.IsPipeCategory())
                        {
                            // The alignment info is saved before CreateJoint, which is called with
                            // a null subset and zero, so it can be set back on the node after the
                            // trial.
                            var info = node.Movement.PartsAlignmentInfo;
                            PartsSubSet subset = null;
                            var connectEntity = this.CreateJoint(
                                node,
                                subset,
                                0,
                                null);
                            if (!this.IsMatchChainedItem(node, connectEntity))
                            {
                                node.Movement.Set(info);
                                return nodePoint2 - routenode0Point;
                            }

                            return Point.Empty;
                        }
                        else
                        {
                            return Point.Empty;
                        }
                    }
                    else
                    {
                        // Without a full overlap, a partial overlap of pipe-category items still
                        // returns the offset, built component by component. Example: (0,0,10) to
                        // (0,0,12) gives (0,0,2).
                        if (chainedItem1.Size.IsPipeCategory() || chainedItem2.Size.IsPipeCategory())
                        {
                            if (chainedItem1.IsLapOver_Part(chainedItem2))
                            {
                                var vector2 = new Point(nodePoint2.X - routenode0Point.X, nodePoint2.Y - routenode0Point.Y, nodePoint2.Z - routenode0Point.Z);
                                return vector2;
                            }
                        }
                    }
                }

                return Point.Empty;
            }

            return Point.Empty;
        }

        /// <summary>
        /// 間のノードの移動量を取得
        /// </summary>
        /// <param name="item">取得アイテム</param>
        /// <param name="routenode">ルートノード</param>
        /// <returns>移動量</returns>
        private Point GetBetweenMoveVector(ChainedItem item, ValleLia.Entities.Facility.ContainerNode routenode)
        {
            // The item point minus the point GetOnLinePoint gives on the route node's line for
            // that item point; a missing argument gives Point.Empty.
            if (item != null && routenode != null)
            {
                Point p = routenode.Movement.GetOnLinePoint(item.Point);

                return item.Point - p;
            }

            return Point.Empty;
        }

        /// <summary>
        /// 間のノードの移動量を取得
        /// </summary>
        /// <param name="item0">取得アイテム</param>
        /// <param name="item1">取得アイテム</param>
        /// <returns>移動量</returns>
        private Point GetBetweenMoveVector(ChainedItem item0, ChainedItem item1)
        {
            if (item0 != null && item1 != null)
            {
                // p is item0 indexed by item1's direction. If p is not parallel to that direction,
                // the items do not line up and no offset is returned.
                Point p = item0[item1.Vector];

                if (!p.IsParallel(item1.Vector))
                {
                    return Point.Empty;
                }

                // Otherwise the result is item0's projection of item1's point along item1's
                // vector, minus item1's point, so it moves item1 onto item0.
                return item0.Project(item1.Point, item1.Vector) - item1.Point;
            }

            return Point.Empty;
        }

        /// <summary>
        /// 間のノードの移動量を取得
        /// 曲げた長さにするための移動量を取得
        /// </summary>
        /// <param name="movenode">移動対象ノード</param>
        /// <param name="node">対象ブランチノードの親ノード</param>
        /// <param name="len">曲げる長さ</param>
        /// <returns>移動量</returns>
        private Point GetBetweenLengthVector(ContainerNode movenode, ContainerNode node, double len)
        {
            if (movenode != null && node != null)
            {
                // The route node between the two nodes anchors both lookups; without one there is
                // nothing to measure along.
                ContainerNode routeNode = this.GetBetweenRouteNode(movenode, node);
                if (routeNode == null)
                {
                    return Point.Empty;
                }

                ContainerNode moveMainNode = null;
                ContainerNode mainNode = null;

                // On each side of the route, the list's second entry is taken as the main node for
                // whichever of movenode and node that side holds. The parent side is checked
                // second, so it wins if a node is found on both sides.
                List<ContainerNode> nodeList = routeNode.GetNodesToMainNodeOfBranchSide();
                if (nodeList != null)
                {
                    if (nodeList.Contains(movenode))
                    {
                        moveMainNode = nodeList[1];
                    }

                    if (nodeList.Contains(node))
                    {
                        mainNode = nodeList[1];
                    }
                }

                nodeList = routeNode.GetNodesToMainNodeOfParentSide();
                if (nodeList != null)
                {
                    if (nodeList.Contains(movenode))
                    {
                        moveMainNode = nodeList[1];
                    }

                    if (nodeList.Contains(node))
                    {
                        mainNode = nodeList[1];
                    }
                }

                if (moveMainNode != null && mainNode != null)
                {
                    // Each main node's port toward the route selects the chained item at that
                    // port.
                    short moveport = (short)moveMainNode.GetPortNo(routeNode);
                    var moveitem = this.GetChainedItem(moveMainNode.ID, moveport);

                    short port = (short)mainNode.GetPortNo(routeNode);
                    var item = this.GetChainedItem(mainNode.ID, port);

                    if (item != null)
                    {
                        // The target is len along the fixed item's direction from its point, then
                        // projected onto the route's lower line. Example: an item at (0,0,0)
                        // pointing (1,0,0) with len 50 gives (50,0,0) before projection.
                        var p = item.Vector * len;
                        var movePoint = item.Point + p;

                        movePoint = routeNode.Movement.GetLowerLine().Project(movePoint);

                        // The move is measured from the moving item's point projected onto the
                        // same line, or from the moving main node's origin when it has no chained
                        // item at that port.
                        if (moveitem != null)
                        {
                            var basePoint = routeNode.Movement.GetLowerLine().Project(moveitem.Point);

                            return movePoint - basePoint;
                        }
                        else
                        {
                            var basePoint = moveMainNode.Movement.OrignPoint;
                            return movePoint - basePoint;
                        }
                    }

                    return Point.Empty;
                }

                return Point.Empty;
            }

            return Point.Empty;
        }

        /// <summary>
        /// セットバックのベンドベクトルの取得
        /// </summary>
        /// <param name="movenode">移動対象ノード</param>
        /// <param name="node">対象ブランチノードの親ノード</param>
        /// <returns>移動量</returns>
        private Point GetSetBackBendVector(ContainerNode movenode, ContainerNode node)
        {
            if (movenode != null && node != null)
            {
                // A missing route node between the two nodes, or no branching-side node beyond
                // movenode, gives no setback.
                ContainerNode routeNode = this.GetBetweenRouteNode(movenode, node);
                if (routeNode == null)
                {
                    return Point.Empty;
                }

                ContainerNode moveNode = movenode.GetNodeToBranchingNodeOfOtherNodeSide(routeNode);
                if (moveNode == null)
                {
                    return Point.Empty;
                }

                // For a PipeBend, a bend length longer than moveNode's line or a sweep angle above
                // 135 gives no setback. Any other entity type, or no entity, goes straight to
                // SetBackNode.
                var entity = this.FindFacilityEntity(movenode);
                if (entity != null)
                {
                    PipeBend pipeBend = entity as PipeBend;
                    if (pipeBend != null)
                    {
                        var d = pipeBend.BendLength;
                        if (d > moveNode.Movement.GetLine().Length())
                        {
                            return Point.Empty;
                        }

                        if (pipeBend.SweepAngle > 135)
                        {
                            return Point.Empty;
                        }
                    }
                }

                return this.SetBackNode(routeNode, movenode, null);
            }

            return Point.Empty;
        }

        /// <summary>
        /// ルートノードの扱い線ベクトルを取得
        /// </summary>
        /// <param name="routeNode">ルートノード</param>
        /// <param name="node">対象ノード</param>
        /// <param name="line">線ベクトル</param>
        /// <returns>状態</returns>
        private bool GetRouteNodeLine(ContainerNode routeNode, ContainerNode node, ref Line line)
        {
            if (routeNode != null && node != null)
            {
                // On routeNode's branch side the upper vector line is used as is. Otherwise the
                // lower vector line is used with its ends swapped, so it runs the other way.
                if (routeNode.IsBranch(node) == true)
                {
                    var lineTemp = routeNode.Movement.GetUpperVectorLine();
                    line = lineTemp;
                }
                else
                {
                    var lineTemp = routeNode.Movement.GetLowerVectorLine();
                    line = lineTemp;
                    line.Swap();
                }

                // line is written only when both nodes are present, and the return value tells the
                // caller whether it was.
                return true;
            }

            return false;
        }

        /// <summary>
        /// ノードのVectorを取得
        /// </summary>
        /// <param name="node">対象ノード</param>
        /// <returns>ベクトル</returns>
        private Point GetVector(ContainerNode node)
        {
            if (node != null)
            {
                // Junction nodes return Point.Empty rather than a route direction.
                if (node.Movement.IsJunction())
                {
                    return Point.Empty;
                }

                // The parent-side route is preferred; when there is none, the first branch-side
                // route is used, and with neither the result is Point.Empty.
                ContainerNode routeNode = node.GetRouteNodeOfParentSide();
                if (routeNode == null)
                {
                    routeNode = node.GetRouteNodeOfBranchSide(0);
                    if (routeNode == null)
                    {
                        return Point.Empty;
                    }
                }

                Point zVector = Point.ZVector;
                // A route parallel to the Z axis returns its Normal instead of its vector.
                if (routeNode.Movement.Vector.IsParallel(zVector))
                {
                    return routeNode.Movement.Normal;
                }

                return routeNode.Movement.Vector;
            }

            return Point.Empty;
        }

        /// <summary>
        /// 不定寸か
        /// </summary>
        /// <param name="routenode">ルートノード</param>
        /// <param name="facilityEntity">現在のライブラリ設定</param>
        /// <returns>不定寸</returns>
        private bool GetUnfixedSizeFlag(ContainerNode routenode, FacilityEntity facilityEntity)
        {
            if (routenode != null)
            {
                FacilityEntity fEntity = facilityEntity;
                // The passed entity is reused only when its ID matches the route node; otherwise
                // the entity is looked up again.
                if (facilityEntity == null || facilityEntity.ID != routenode.ID)
                {
                    fEntity = this.FindFacilityEntity(routenode);
                }

                if (fEntity != null)
                {
                    return fEntity.UnfixedSize;
                }
                else
                {
                    // With no entity for the node, the container's CommonAttribute supplies the
                    // flag; with neither, the result is false.
                    var attr = this.CommonAttribute;
                    if (attr != null)
                    {
                        return attr.UnfixedSize;
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// 引数で与えた配管・ダクトから、切替を行うチェインドアイテムを取得する
        /// </summary>
        /// <param name="node">ノード</param>
        /// <param name="befornode">befornode</param>
        /// <param name="facilityEntity">現在のライブラリ設定</param>
        /// <returns>アイテム</returns>
        private ChainedItem GetConnectTypeChainedItem(ContainerNode node, ContainerNode befornode, FacilityEntity facilityEntity)
        {
            ChainedItem item = null;

            // 主ノードだけ処理, 端面ではないアイテム, 引数のエンティティが配管の時
            if (node != null)
            {
                // The result stays null unless befornode is a main node and node's entity is a
                // Pipe whose LengthChainedItemsByConnectType is near zero and whose
                // LengthChainedItemsByCenterLine matches node's line length.
                if (befornode != null)
                {
                    if (befornode.IsMainNode())
                    {
                        FacilityEntity connectentity = facilityEntity;
                        if (facilityEntity == null || facilityEntity.ID != node.ID)
                        {
                            connectentity = this.FindFacilityEntity(node);
                        }

                        if (connectentity != null)
                        {
                            if (connectentity is Pipe connect)
                            {
                                if (Calc.IsNearZero(connect.LengthChainedItemsByConnectType))
                                {
                                    Line line = node.Movement.GetLine();
                                    if (Calc.IsNearZero(connect.LengthChainedItemsByCenterLine - line.Length()))
                                    {
                                        // Item 1 is the default. A circle-duct size gives no item
                                        // at all.
                                        item = connect.GetChainedItem(1);
                                        var connectSize = item.Size;
                                        if (connectSize != null && connectSize.IsCircleDuctCategory())
                                        {
                                            item = null;
                                        }
                                        else
                                        {
                                            var vector = connect.Vector;
                                            var movevector = node.Movement.Vector;
                                            // The end is picked by direction. If node's movement
                                            // has a positive component along the pipe's vector,
                                            // item 2 is used when befornode is not node's parent.
                                            // Otherwise item 2 is used when befornode is the
                                            // parent, and item 1 stays in the remaining cases.
                                            if (movevector.ComponentsOfVector(vector) > 0)
                                            {
                                                if (!node.IsParent(befornode))
                                                {
                                                    item = connect.GetChainedItem(2);
                                                }
                                            }
                                            else
                                            {
                                                if (node.IsParent(befornode))
                                                {
                                                    item = connect.GetChainedItem(2);
                                                }
                                            }
                                        }

                                        if (item != null)
                                        {
                                            // An item that is already a connected end, or has no
                                            // connect type name, leaves nothing to switch, so null
                                            // is returned.
                                            if (item.ConnectEnd || string.IsNullOrEmpty(item.ConnectTypeName))
                                            {
                                                item = null;
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }

            return item;
        }

        /// <summary>
        /// ルートのサイズ区分に合わせてサイズを変換し、ルートのサイズと異なるかを判定する
        /// </summary>
        /// <param name="size">サイズ情報</param>
        /// <param name="routeSize">ルートサイズ情報</param>
        /// <param name="subset">subset</param>
        /// <returns>true/false</returns>
        private bool ExchangeSizeByRoutePartsSubSet(FacilityItems.Size size, FacilityItems.Size routeSize, PartsSubSet subset)
        {
            // size is rebound to the result of converting it into the route's category, so
            // everything below works on the converted size. Rect duct sizes then update their
            // outer size through the subset, and others look up a pipe size.
            size = size.ExchangeSizeCategory(FacilityItems.Size.GetSizeTable(this.DocumentSettings), routeSize.Category);
            size.Category = routeSize.Category;

            if (size.IsRectDuctType())    // 矩形
            {
                subset.UpdateRectDuctOutsize(size);
            }
            else
            {
                subset.FindPipeSize(size);
            }

            // Returns true only when the converted size still differs from the route size under
            // the same size table.
            if (size.IsEquals(routeSize, FacilityItems.Size.GetSizeTable(this.DocumentSettings)))
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// ルートのサイズ区分に合わせてサイズを変換し、ルートのサイズと異なるかを判定する
        /// </summary>
        /// <param name="size">サイズ情報</param>
        /// <param name="routenode">ルートノード</param>
        /// <returns>true/false</returns>
        private bool ExchangeSizeByRoutePartsSubSet(FacilityItems.Size size, ContainerNode routenode)
        {
            // Without an entity or a parts subset for the route node, the result is false, so no
            // difference is reported.
            var facilityEntity = this.FindFacilityEntity(routenode);
            if (facilityEntity == null)
            {
                return false;
            }

            var subset = this.FindPartsSubSet(routenode.PartsSubSetID);
            if (subset == null)
            {
                return false;
            }

            // The route entity's size is copied into a new Size before the comparison.
            FacilityItems.Size routeSize = new FacilityItems.Size();
            routeSize.Copy(facilityEntity.Size);

            return this.ExchangeSizeByRoutePartsSubSet(size, routeSize, subset);
        }

        /// <summary>
        /// モーションサイズを取得する
        /// 引数の facilityEntity は、null の場合、FindFacilityEntity で取得
        /// </summary>
        /// <param name="node">ノード</param>
        /// <param name="facilityEntity">現在のライブラリ設定</param>
        /// <param name="swapSize">矩形の場合でWSの入れ替えが可能な場合は、入力サイズを返却</param>
        /// <returns>サイズ情報</returns>
        private FacilityItems.Size GetSize(ContainerNode node, FacilityEntity facilityEntity, bool swapSize)
        {
            // A new Size is returned in every case. A null node, or a node with no size source,
            // leaves it as constructed.
            FacilityItems.Size size = new FacilityItems.Size();
            if (node != null)
            {
                // The top of the node's WorkSize stack takes priority, and swapSize is not applied
                // to it.
                if (node.WorkSize != null && node.WorkSize.Count > 0)
                {
                    size.Copy(node.WorkSize.Peek());
                }
                else
                {
                    FacilityEntity connectentity = facilityEntity;
                    // The passed entity is used only if its ID matches the node; otherwise it is
                    // looked up.
                    if (facilityEntity == null || facilityEntity.ID != node.ID)
                    {
                        connectentity = this.FindFacilityEntity(node);
                    }

                    if (connectentity != null)
                    {
                        size.Copy(connectentity.Size);

                        // With swapSize, chained item 1's swapped rect duct size replaces the
                        // entity size when IsSizeSwap allows it.
                        if (swapSize)
                        {
                            var item = connectentity.get_ChainedItem(1);
                            if (item != null && item.IsSizeSwap(item))
                            {
                                size.Copy(item.SwapRectDuctSize());
                            }
                        }
                    }
                    else
                    {
                        ChainedItem item = null;

                        // With no entity, the parent's chained item toward this node is used if
                        // the parent has a port for it, otherwise the first branch's. If neither
                        // has one, the size is returned as constructed.
                        if (node.Parent != null && node.Parent.GetPortNo(node) > 0)
                        {
                            item = this.GetChainedItem(node.Parent, node);
                        }

                        if (item == null)
                        {
                            if (node.get_Branch(0) != null && node.get_Branch(0).GetPortNo(node) > 0)
                            {
                                item = this.GetChainedItem(node.get_Branch(0), node);
                            }

                            if (item == null)
                            {
                                return size;
                            }
                        }

                        size.Copy(item.Size);

                        // The same swap rule applies to a size taken from a neighbour's chained
                        // item.
                        if (swapSize && item.IsSizeSwap(item))
                        {
                            size.Copy(item.SwapRectDuctSize());
                        }
                    }
                }
            }

            return size;
        }

        /// <summary>
        /// モーションサイズを取得する
        /// </summary>
        /// <param name="node">ノード</param>
        /// <param name="facilityEntity">現在のライブラリ設定</param>
        /// <returns>サイズ情報</returns>
        private FacilityItems.Size GetSize(ContainerNode node, FacilityEntity facilityEntity)
        {
            // 返却サイズは、入力した結線の関係で XYZ を逆にすることはない
            return this.GetSize(node, facilityEntity, false);
        }

        /// <summary>
        /// モーションサイズを取得する（設備はノードから探す）
        /// </summary>
        /// <param name="node">ノード</param>
        /// <returns>サイズ情報</returns>
        private FacilityItems.Size GetSize(ContainerNode node)
        {
            // A null entity makes the lookup go through FindFacilityEntity, and no rect duct swap
            // is applied.
            return this.GetSize(node, null, false);
        }
    }
}
