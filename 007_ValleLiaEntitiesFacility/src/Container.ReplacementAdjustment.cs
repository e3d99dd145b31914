/*
 * Adjusts a container's linked node graph when parts are replaced or deleted.
 * ReplacementAdjustmentPartsOverLap walks outward from a route path. It shifts the next adjustable
 * node and its notch nodes by the offset SetBackNode reports, or by a larger wedge-line distance,
 * then recurses through neighbouring paths and wedge nodes. It hands flood-fill moves to
 * ReplacementAdjustmentMoveNodes, and both record nodes they cannot adjust, or reach twice, in the
 * shared junctionOrLoopNodes collection. ReplacementAdjustment clears module point links on a
 * junction's entity before running size and position correction. The delete helpers do three jobs:
 * reconnect a straight connecting node across a deleted route, add nodes stranded around modules
 * to a delete set, or take whole route chains back out of that set.
 */
using System;
using System.Collections.Generic;
using ValleLia.Databases;
using ValleLia.Drawing;
using ValleLia.Entities.FacilityItems;
using ValleLia.Math;
using ValleLia.Tools;

namespace ValleLia.Entities.Facility
{
/// <summary>
/// A composite entity that has linked nodes
/// </summary>
public partial class Container : SystemEntity, IMove, IFireCompartmentRoute
{
    /// <summary>
    /// Recursive walk from a path whose last node is the node being set back. allnodes holds the
    /// visited paths and is what ends the recursion. allwedgeNodes gathers the wedge nodes that are
    /// met, and junctionOrLoopNodes gathers nodes that block the walk or are reached again. All
    /// recursive calls share these three collections.
    /// </summary>
    private void ReplacementAdjustmentPartsOverLap(List<ContainerNode> basenodes, ContainerNodeCollection allnodes, ContainerNodeCollection allwedgeNodes, Viewport viewport, ContainerNodeCollection junctionOrLoopNodes)
    {
        // A path with fewer than two nodes has no previous node to orient from, so nothing is
        // done.
        if (basenodes != null && basenodes.Count >= 2)
        {
            ContainerNode setbacknode = basenodes[basenodes.Count - 1];
            // The end node was already reached through another path, so the path's start is
            // recorded as a junction or loop and nothing is moved twice.
            if (allnodes.Contains(setbacknode))
            {
                if (!junctionOrLoopNodes.Contains(basenodes[0])) junctionOrLoopNodes.Add(basenodes[0]);
                return;
            }

            // Marking the path visited before any recursion is what keeps cycles in the graph from
            // recursing forever.
            allnodes.Add(basenodes);

            // Starts with the setback node. The cut-length handling below can append more nodes,
            // and every entry's wedge list is walked after the main loop.
            List<ContainerNode> add_setback_nodes = new List<ContainerNode>();       // バックノードを移動したあと、枝分かれしている場合に次に処理するノード
            add_setback_nodes.Add(setbacknode);

            List<ContainerNode> nextnodes1 = null;
            // Path leading away from the setback node, on the side opposite the node it was
            // reached from (basenodes[Count - 2]).
            var nextnodes = setbacknode.GetNodesToMainNodeOfOtherNodeSide(basenodes[basenodes.Count - 2]);

            bool wedge_d_structure = false;            // 対象配線が ⎮⎮= となっているか
            // In the wedge case a second path, taken from the other side of nextnodes[1], is also
            // processed. It is dropped when its end node was already visited.
            if (nextnodes != null && nextnodes.Count > 1 && setbacknode.IsWedgeParentRouteNode(basenodes[0]))
            {
                wedge_d_structure = true;
                nextnodes1 = setbacknode.GetNodesToMainNodeOfOtherNodeSide(nextnodes[1]);     // その次経路
                if (nextnodes1 != null && nextnodes1.Count > 1 && allnodes.Contains(nextnodes1[nextnodes1.Count - 1])) nextnodes1 = null;
            }
            // The do-while runs exactly twice: add_count goes from 2 to 1 (continue) and then to 0
            // (stop). The first pass handles nextnodes and the second handles nextnodes1, which
            // stays null, and so is skipped, unless the wedge case set it.
            uint add_count = 2;
            do
            {
                if (nextnodes != null && nextnodes.Count > 1)
                {
                    var nextnode = nextnodes[nextnodes.Count - 1];
                    // Nodes that cannot be replacement-adjusted are not moved; the else branch
                    // records them in junctionOrLoopNodes.
                    if (IsReplacementAdjustmentNode(nextnode, false))
                    {
                        // 外形が変化するか
                        if (nextnode.Movement.CanChangeParts() == false)
                            TrimNode(nextnode);

                        ContainerNode same_node = null;
                        Point adjust_box = new Point(0d, 0d, 0d);
                        Point dlt = new Point();
                        // When the next node is a wedge but the path start is not, the offset is
                        // measured against the path start instead. Both results are negated so
                        // that dlt still points the way nextnode must move.
                        if (nextnode.IsWedgeNode() && !basenodes[0].IsWedgeNode())
                        {
                            dlt = SetBackNode(setbacknode, basenodes[0], ref same_node, false, false, true, viewport, ref adjust_box);
                            dlt = -dlt;
                            adjust_box = -adjust_box;
                        }
                        else
                        {
                            dlt = SetBackNode(setbacknode, nextnode, ref same_node, false, false, true, viewport, ref adjust_box);
                        }
                        // Fallback: when SetBackNode reports no movement but does report a box
                        // adjustment, the box adjustment is used, except for display-primitive
                        // setback nodes.
                        if (dlt.IsNear() && !adjust_box.IsNear() && !IsDisplayPrimitive(setbacknode))
                        {
                            dlt = adjust_box;
                        }

                        // 移動量チェック
                        if (wedge_d_structure && setbacknode.BranchNodeCount > 1)
                        {
                            // The setback node's wedge lines, each extended by 100, give the span
                            // the next part must clear. dlt becomes the longer of itself and the
                            // distance from the projected chain point to the chosen end of the
                            // wedge line that holds it.
                            var pline = setbacknode.Movement.GetLowerVectorLine();
                            List<Line> lines = GetWedgeLinesWithAddLength(GetWedgeList(setbacknode), pline, 100d);
                            if (lines != null && lines.Count > 0)
                            {
                                var chainbasenode = nextnodes[nextnodes.Count - 2];
                                // For a cut-length node the real target is the end of the cut
                                // path, and the node before it becomes the chain base. Trailing
                                // non-route nodes are dropped, so the last route node left becomes
                                // the new setback node. The cut path is also marked visited and
                                // its nodes are queued for the wedge walk.
                                if (IsCutLengthNode(Database, nextnode))
                                {
                                    var cutnodes = GetNextNodes_ToCutLengthNode(nextnode, chainbasenode);
                                    if (cutnodes != null && cutnodes.Count > 1)
                                    {
                                        nextnode = cutnodes[cutnodes.Count - 1];

                                        cutnodes.RemoveAt(cutnodes.Count - 1);
                                        chainbasenode = cutnodes[cutnodes.Count - 1];         // EnrtyHoodが見つからなかった場合他から来ている場合がある
                                        if (cutnodes.Count > 0)
                                        {
                                            while (cutnodes[cutnodes.Count - 1].IsRoute() == false)
                                            {
                                                cutnodes.RemoveAt(cutnodes.Count - 1);
                                                if (cutnodes.Count <= 0) break;
                                            }
                                            if (cutnodes.Count > 0)
                                                setbacknode = cutnodes[cutnodes.Count - 1];
                                        }
                                        add_setback_nodes.AddRange(cutnodes);
                                        allnodes.Add(cutnodes);
                                    }
                                }

                                var orignpoint = nextnode.Movement.OrignPoint;
                                var chain = GetChainedItem(nextnode, chainbasenode);
                                // When no chained item is stored, one is built from the node's
                                // origin point and its vector toward the setback node.
                                if (chain == null)
                                {
                                    chain = new ChainedItem();
                                    chain.Point = nextnode.Movement.OrignPoint;
                                    chain.Vector = nextnode.GetVectorOfRouteNodeSide(setbacknode);
                                }
                                if (chain != null)
                                {
                                    var vline = setbacknode.Movement.GetLowerVectorLine();
                                    // The point is projected onto the setback node's lower vector
                                    // line, so that the IsOnLine test against the wedge lines
                                    // below can match it.
                                    chain.Point = vline.Project(chain.Point);
                                    foreach (var str_line in lines)
                                    {
                                        if (str_line.IsOnLine(chain.Point) == false) continue;

                                        var vec = str_line.Vector;
                                        Point len;
                                        // A positive component of the line's vector along
                                        // chain.Vector selects S, otherwise E. Example: for a
                                        // point at 30 on a line with S at 0 and E at 100, len has
                                        // length 30 toward S or 70 toward E, and it replaces dlt
                                        // only if longer.
                                        if (vec.ComponentsOfVector(chain.Vector) > 0d)
                                            len = str_line.S - chain.Point;
                                        else
                                            len = str_line.E - chain.Point;

                                        if (len.Length() > dlt.Length())
                                        {
                                            dlt = len;
                                        }
                                        // Only the first wedge line that contains the point is
                                        // used.
                                        break;
                                    }
                                }
                            }
                        }

                        // allup lists nodes already moved here. It is passed as the visited set of
                        // ReplacementAdjustmentMoveNodes, so none of these nodes is moved a second
                        // time.
                        var allup = new ContainerNodeCollection();

                        if (dlt.IsNear() == false)
                        {
                            // A nonzero offset forces nextnode to be remade whatever its other
                            // flags are.
                            nextnode.FlagOr = ContainerNode.WorkFlag.RemakeUnconditional;

                            allup.Add(setbacknode);      // 対象配線の主ノードバックして部品を変更可能にする（to ReplacementAdjustmentMoveNodes）
                            var notchnodes = nextnode.GetAroundNotchNodes();
                            notchnodes.Add(nextnode);           // 暫定ノッチを含める
                            // nextnode and every notch node around it move by the same offset, so
                            // they stay together.
                            MoveNode(notchnodes, dlt);               // ノッチと対象配線の子ノードを移動させる

                            allup.Add(notchnodes);
                            TrimNode(nextnode);
                        }

                        // 対象配線の外形変更
                        for (int i = 0; i < nextnode.ParentNodeCount + nextnode.BranchNodeCount; i++)
                        {
                            // 移動があった配線も子供をチェック
                            var nodes_ = nextnode.GetNodesToRouteNode(i);
                            // The path that leads back to the setback node is skipped; walking it
                            // would go back the way the walk came.
                            if (nodes_ != null && nodes_.Count > 1 && object.ReferenceEquals(nodes_[nodes_.Count - 1], setbacknode))
                            {
                                //親・子は見ない
                            }
                            else
                            {
                                if (dlt.IsNear() == false && nodes_ != null && nodes_.Count > 0)
                                {
                                    var p_line = nodes_[nodes_.Count - 1].Movement.Vector;
                                    var r_line = setbacknode.Movement.Vector;
                                    // Only a path whose end is not parallel to the setback node's
                                    // vector is flood-moved by dlt. Parallel ends are only walked
                                    // by the recursion below.
                                    if (r_line.IsParallel(p_line) == false)
                                    {
                                        int index = nodes_.Count - 1;
                                        ReplacementAdjustmentMoveNodes(nodes_[index],  dlt, allup, allnodes, junctionOrLoopNodes);
                                        TrimNode(nextnode);
                                    }
                                }
                                // Recursion continues through the path. The visited check at the
                                // top of the method stops it if the end was already handled.
                                ReplacementAdjustmentPartsOverLap(nodes_, allnodes, allwedgeNodes, viewport, junctionOrLoopNodes);
                            }
                        }
                    }
                    else
                    {
                        if (!junctionOrLoopNodes.Contains(nextnode)) junctionOrLoopNodes.Add(nextnode);
                    }
                }
                // Second pass of the do-while uses the wedge path, or does nothing when it is
                // null.
                nextnodes = nextnodes1;
            }
            while (--add_count > 0);
            // For each setback node, every wedge node is recorded, and each of its paths that does
            // not lead back to that setback node is walked recursively.
            foreach (var setbackw in add_setback_nodes)
            {
                var wedgelist = GetWedgeList(setbackw);
                if (wedgelist != null && wedgelist.Count > 0)
                {
                    for (int i = 0; i < wedgelist.Count; i++)
                    {
                        allwedgeNodes.Add(wedgelist[i]);
                        for (int n = 0; n < wedgelist[i].ParentNodeCount + wedgelist[i].BranchNodeCount; n++)
                        {
                            var nodes_ = wedgelist[i].GetNodesToRouteNode(n);
                            if (nodes_ != null)
                            {
                                if (object.ReferenceEquals(setbackw, nodes_[nodes_.Count - 1]) == false)
                                {
                                    ReplacementAdjustmentPartsOverLap(nodes_, allnodes, allwedgeNodes, viewport, junctionOrLoopNodes);
                                }
                            }
                        }
                    }
                }
            }
        }
        else 
        {
            return;
        }
    }

    /// <summary>
    /// Flood fill that moves node, and every replacement-adjustable node reachable from it, by
    /// moveVector. loopnodes holds nodes visited in this fill, and allnodes holds paths the overlap
    /// walk already handled.
    /// </summary>
    private void ReplacementAdjustmentMoveNodes(ContainerNode node, Point moveVector, ContainerNodeCollection loopnodes, ContainerNodeCollection allnodes, ContainerNodeCollection junctionOrLoopNodes)
    {
        // A node seen before is a junction or loop point. A route node contributes its whole wedge
        // list instead of itself.
        if (allnodes.Contains(node) || loopnodes.Contains(node))
        {
            if (!junctionOrLoopNodes.Contains(node))
            {

                if (node.IsRoute())
                {
                    junctionOrLoopNodes.Add(GetWedgeList(node));
                }
                else
                {
                    junctionOrLoopNodes.Add(node);
                }
            }
        }
        else
        {
            // The node is marked visited before it is moved or expanded, so cycles end.
            loopnodes.Add(node);

            if (IsReplacementAdjustmentNode(node, false))
            {
                MoveNode(node, moveVector);

                // Neighbours are read by index from 0 to ParentNodeCount + BranchNodeCount - 1,
                // and already visited ones are skipped.
                for (int i = 0; i < node.ParentNodeCount + node.BranchNodeCount; ++i)
                {
                    if (!loopnodes.Contains(node.get_Node(i)))
                        ReplacementAdjustmentMoveNodes(node.get_Node(i), moveVector, loopnodes, allnodes, junctionOrLoopNodes);
                }
            }
            else
            {
                // A node that cannot be adjusted stops the fill on this branch and is recorded for
                // later handling.
                if (!junctionOrLoopNodes.Contains(node)) junctionOrLoopNodes.Add(node);
            }
        }
    }

    /// <summary>
    /// Returns true only after the entity with chained items has had its links checked and then its
    /// size and position corrected. It returns false for a null junction, when no entity is found,
    /// or when the entity has no chained items.
    /// </summary>
    private bool ReplacementAdjustment(ContainerNode junctionNode, FacilityEntity ent, Viewport viewport, bool isPaste)
    {
        if (junctionNode == null) return false;

        // An explicitly passed entity takes precedence over the one looked up from the node.
        var  e = ent ?? FindFacilityEntity(junctionNode);
        if (e != null)
        {
            if (e.ChainedItems != null && e.ChainedItems.Count > 0 )
            {
                for (int i = 0; i < junctionNode.ParentNodeCount + junctionNode.BranchNodeCount; i++)
                {
                    var nodes = junctionNode.GetNodesToRouteNode(i);
                    if (nodes != null && nodes.Count > 1)
                    {
                        // Port number of the first node toward its neighbour. Port 0 means no
                        // link, so only positive ports are processed.
                        var routenode = (short)nodes[0].GetPortNo(nodes[1]);
                        if (routenode > 0)
                        {
                            if (IsModuleRouteNode(nodes[nodes.Count - 1]))
                            {
                                var chain = GetChainedItem(nodes[0].ID, (short)routenode);
                                ChainedItem chaininner;
                                // A zero ID on nodes[1] marks a module in between, so the inner
                                // link is read from the node beyond it, nodes[2].
                                if (nodes[1].ID == 0)
                                {       // モジュールを挟んでいる場合(モジュールのサイズとポイントリンク情報削除
                                    var routenodeInner = (short)nodes[2].GetPortNo(nodes[1]);
                                    chaininner = GetChainedItem(nodes[2].ID, routenodeInner);
                                }
                                else
                                {
                                    var routenodeInner = (short)nodes[1].GetPortNo(nodes[0]);
                                    chaininner = GetChainedItem(nodes[1].ID, routenodeInner);
                                }
                                // When both links share a point and face opposite ways, the parts
                                // run straight through the module. The link is then kept and
                                // clearing is skipped with continue.
                                if (chain != null && chaininner != null && chain.Point.IsNear(chaininner.Point))
                                {
                                    // モジュール前後の部品の向きが正反対になっているか（経路２，機器３回路の敷設ガは部品が直列状態）
                                    // モジュールを配置しただけの部品の場合は外部との接続点が変わるが下はTrue
                                    var vec_ = -chaininner.Vector;
                                    if (chain.Vector.IsSameDirection(vec_)) continue;
                                }

                                // モジュールポイントリンクチェイン情報の削除
                                nodes[0].SetPortNo(nodes[1], 0);
                                // 部品の端点にポイントリンク禁止から外す
                                e.SetConnectEnd((short)routenode, true);
                            }
                        }
                    }
                }

                // 複合部品興味層内をチェック
                ReplacementAdjustmentSize(junctionNode, e, isPaste);

                // 位置、角度補正
                ReplacementAdjustmentPoint(junctionNode, e, viewport, isPaste);

                return true;
            }
        }
        System.GC.KeepAlive(this);
        return false;
    }

    /// <summary>
    /// Non-paste form of ReplacementAdjustment; it passes isPaste as false.
    /// </summary>
    private bool ReplacementAdjustment(ContainerNode junctionNode, FacilityEntity ent, Viewport viewport)
    {
        return ReplacementAdjustment(junctionNode, ent, viewport, false);
    }

    /// <summary>
    /// Returns the node across connectNode from deleteRouteNode only when it actually connects the
    /// two. Every other path returns null, sometimes after resizing or realigning parts.
    /// </summary>
    private ContainerNode CheckingConnectNodeOrKeepSizeParts(ContainerNode connectNode, ContainerNode deleteRouteNode)
    {
        ContainerNode resultNode = null;

        PartsID partsData = null;
        PartsID partsData2 = null;
        // A connecting node whose parts cannot change is left untouched.
        if (connectNode.Movement.CanChangeParts() == false)
        {
            System.GC.KeepAlive(this);
            return null;
        }
        resultNode = null;
        // Only a node with exactly two connections is handled; route1 falls back to branch side 1
        // when there is no parent side. Example: with branch 0 = A and parent = B, deleting A
        // gives resultNode B.
        if ((connectNode.ParentNodeCount + connectNode.BranchNodeCount) == 2)
        {            // 接続部品が完全な直線状態で前後の接続部品と中間の接続部品のサイズが一致する
            ContainerNode route0 = connectNode.GetRouteNodeOfBranchSide(0);
            ContainerNode route1 = connectNode.GetRouteNodeOfParentSide();
            if (route1 == null)
                route1 = connectNode.GetRouteNodeOfBranchSide(1);
            if (object.ReferenceEquals(deleteRouteNode, route0)) 
            {
                resultNode = route1;
            }
            else if (object.ReferenceEquals(deleteRouteNode, route1)) 
            {
                resultNode = route0;
            }
        }

        if (resultNode != null)
        {
            var vec = resultNode.Movement.Vector;
            var vecDelete = deleteRouteNode.Movement.Vector;
            // Nothing is done unless the deleted route and the remaining route run parallel.
            if (vecDelete.IsParallel(vec))
            {
                // With work paths present, the remaining route takes on the deleted route's size
                // when the two differ under the document's size table. The joint and notch are
                // then rebuilt.
                if (connectNode.WorkFullPath != null && connectNode.WorkFullPath.Count > 0)
                {
                    var deleteSize = GetSize(deleteRouteNode, FindFacilityEntity(deleteRouteNode), false);
                    var resultSize = GetSize(resultNode, FindFacilityEntity(resultNode), false);
                    if (deleteSize != null && resultSize != null)
                    {
                        if (IsPackingEntity(connectNode) == false) 
                        {
                            connectNode.ClearWorkPaths();
                        }
                        if (resultSize.IsEquals(deleteSize, Size.GetSizeTable(DocumentSettings)) == false)
                            resultNode.SetWorkSize(deleteSize);
                        PartsSubSet subSet = null;
                        CreateJointAndNotch(connectNode, subSet, 0, null, -1, true);
                    }
                }
                else
                {
                    // 削除する部品と結果を繋ぐ
                    if (connectNode.Movement.CanTurn())
                    {
                        if (IsConnectRouteNode(deleteRouteNode, resultNode, false, false, false, true, false))
                        {
                            var vecResult = connectNode.GetVectorOfRouteNodeSide(resultNode);
                            var vecDel = connectNode.GetVectorOfRouteNodeSide(deleteRouteNode);
                            // If the vectors from connectNode toward the two routes have a
                            // positive component along each other, the routes lie on the same
                            // side. No straight connection is made and null is returned.
                            if (vecDel.ComponentsOfVector(vecResult) > 0) return null;

                            partsData = null;
                            // The attribute is read before and after rebuilding the joint. When
                            // the folder is the same afterward, the method returns null without
                            // connecting.
                            if (GetEntityAttribute(connectNode, ref partsData))
                            {
                                // 回転してしまうと部品回転できないので、保護があるとできない
                                CreateJointAndNotch(connectNode, null, 0, null);

                                partsData2 = null;
                                if (GetEntityAttribute(connectNode, ref partsData2))
                                {
                                    // 部品が回転できないフォルダは、無視する
                                    if (partsData2.IsEqualFolder(partsData))
                                    {
                                        System.GC.KeepAlive(this);
                                        return null;
                                    }
                                }
                            }

                            // The notch is removed, internal branches are split off, and then the
                            // two routes are joined. DivideNode_MaxCutLengthDuct takes both routes
                            // by ref, so the node returned is whatever it left in resultNode.
                            RemoveNotch(connectNode);

                            // 連続配線したことによって内部に分岐がある場合は分離をする
                            DivideNode_MaxCutLengthDuct(connectNode, ref deleteRouteNode, ref resultNode);

                            ConnectNode(connectNode, deleteRouteNode, resultNode);

                            return resultNode;
                        }

                        // 部品を直線状態に戻して接続点を合わせる
                        CreateJointAndNotch(connectNode, null, 0, null);

                        Point  dlt = new Point();
                        dlt = SetBackNode(deleteRouteNode, connectNode, true, null);
                        if (!dlt.IsNear())
                        {
                            MoveNode(connectNode, dlt);
                            var nodes = connectNode.GetAroundNotchNodes();
                            if (nodes != null)
                            {
                                foreach (var node in nodes)
                                    MoveNode(node, dlt);
                            }
                            TrimNode(connectNode);
                        }
                    }
                }
                // Null is returned even after resizing or moving, because no connection was made.
                return null;
            }
        }
        System.GC.KeepAlive(this);
        return null;
    }

    /// <summary>
    /// Adds to deleteNodes the nodes that deleting entity-bound parts would strand. Only items with
    /// a nonzero ID, a pending remake-delete and an ID in ents are considered. New nodes are
    /// flagged RemakeDelete and merged in at the end, after the nodes that were removed from the
    /// graph are taken out.
    /// </summary>
    private void DeletePart_AddDeleteNodesByModule(DbEntities ents, ContainerNodeCollection allNodes, ContainerNodeCollection deleteNodes)
    {
        if (deleteNodes == null) return;

        var addDeleteWork = new ContainerNodeCollection();
        var removeDeleteWork = new ContainerNodeCollection();
        foreach (ContainerNode item in deleteNodes)
        {
            if (item.ID == 0) continue;
            if (item.IsOnRemakeDelete() == false) continue;
            if (ents.Contains(item.ID) == false) continue;      // エンティティがある場合は部品として削除可能

            if (item.IsRoute()) continue;
            // For a proxy main node, the notch nodes around it and the main node itself are added,
            // except entity-bound nodes and module nodes.
            if (item.GetMainNode().Movement.IsProxy())
            {       // モジュールに張り付いている場合(別の部品の端にくっついている)配線は除く
                var nodesAroundMnt = item.GetMainNode().GetAroundNotchNodes();
                nodesAroundMnt.Add(item.GetMainNode());
                foreach (var around in nodesAroundMnt)
                {
                    if (ents.Contains(around.ID)) continue;         // エンティティがある場合は部品として削除可能
                    if (IsModuleNode(around)) continue;

                    if (!deleteNodes.Contains(around) && !addDeleteWork.Contains(around))
                    {
                        around.FlagOr = ContainerNode.WorkFlag.RemakeDelete;
                        addDeleteWork.Add(around);
                    }
                }
                continue;
            }

            if (item.IsMainNode())
            {
                for (int i = 0; i < item.NodeCount; i++)
                {      // 他の部品に接触している場合の接触点をチェックする
                    var nodes = item.GetNodesToRouteNode(i);
                    // Only interior nodes (index 1 to Count - 2) of paths with more than two nodes
                    // are added, and each path stops at its first module node.
                    if (nodes != null && nodes.Count > 2)
                    {
                        for (int n = 1; n < nodes.Count - 1; n++)
                        {
                            if (IsModuleNode(nodes[n])) break;      // モジュールは含めない

                            if (ents.Contains(nodes[n].ID)) continue;                     // エンティティがある場合は部品として削除可能

                            if (!deleteNodes.Contains(nodes[n]) && !addDeleteWork.Contains(nodes[n]))
                            {
                                nodes[n].FlagOr = ContainerNode.WorkFlag.RemakeDelete;
                                addDeleteWork.Add(nodes[n]);
                            }
                        }
                    }
                }
            }
        }
        // 部品がモジュールを挟ん配置されている場合の対処
        foreach (ContainerNode item in deleteNodes)
        {
            if (item.ID == 0) continue;
            if (item.IsOnRemakeDelete() == false) continue;
            if (ents.Contains(item.ID) == false) continue;                   // エンティティがある場合は部品として削除可能
            if (item.IsRoute() == false) continue;

            // The parent-side path is handled first; at the end of the first pass, nodes is
            // reassigned to the branch-side path for the second of the two passes.
            var nodes = item.GetNodesToMainNodeOfParentSide();
            for (int n = 0; n < 2; n++)
            {
                if (nodes != null && nodes.Count > 1)
                {
                    // The main node at the path end can change parts and turn, so the route can be
                    // reconnected.
                    if (nodes[nodes.Count - 1].Movement.CanChangeParts() && nodes[nodes.Count - 1].Movement.CanTurn())
                    {      // 配線のつなぎ変えができる
                           // 端部にモット枝刈したときに対象子部品と固定モジュールがある場合にサイズと接続点が変更されない対策
                                   // ルートノード->モジュールノード->ルートノード
                        if (IsModuleNodeAndRouteNode(nodes[nodes.Count - 1]))
                        {        // ２局間分配対応
                            // For a module-and-route end, the first node is dropped. Interior
                            // nodes of that end's other paths are appended when a path has more
                            // than two nodes and does not contain item.
                            nodes.RemoveAt(0);
                            var node2 = nodes[nodes.Count - 1];
                            for (int i = 0; i < node2.NodeCount; i++)
                            {
                                var node3 = node2.GetNodesToRouteNode(i);
                                if (node3 != null && node3.Count > 2 && node3.Contains(item) == false)
                                {
                                    node3.RemoveAt(0);
                                    node3.RemoveAt(node3.Count - 1);
                                    nodes.AddRange(node3);
                                }
                            }
                        }
                        else
                        {
                            // Otherwise the non-route nodes from item toward the path end are
                            // removed from the graph one at a time.
                            var top = nodes[0];
                            var main = nodes[1];
                            // If the first neighbour is already the path end and has more than one
                            // connection, a proxy is stepped over; otherwise nothing is removed.
                            if (object.ReferenceEquals(main, nodes[nodes.Count - 1]) && main.NodeCount != 1)
                            {     // 2局間配線で終端のノードが同じ場合
                                if (main.Movement.IsProxy())
                                {
                                    var nodechg = main.GetNodeToBranchingNodeOfOtherNodeSide(top);
                                    top = main;
                                    main = nodechg;
                                }
                                else
                                {
                                    main = null;
                                }
                            }
                            while (main != null && main.IsRoute() == false)
                            {
                                // A node with a single connection is a dead end. It is deleted
                                // outright and unlinked from top, Nodes moves to top if it pointed
                                // at that node, and the loop ends.
                                if (main.NodeCount == 1)
                                {
                                    allNodes.Remove(main);
                                    if (ents.Contains(main.ID)) 
                                    {
                                        main.ID = 0;          // 別部品に設定されている場合設定をヘッドクリアする
                                    }
                                    DeleteEntity(main);
                                    RemovePortNo(top, main);
                                    main.RemoveOfNodeSide(top);
                                    top.RemoveOfNodeSide(main);
                                    if (object.ReferenceEquals(main, Nodes)) Nodes = top;
                                    main = null;
                                    continue;
                                }

                                // Otherwise the node leaves the graph through RemoveNode, its ID
                                // is cleared when entity-bound, and it is queued so that it also
                                // leaves deleteNodes.
                                allNodes.Remove(main);
                                if (ents.Contains(main.ID)) 
                                {
                                    main.ID = 0;                        // 別部品に設定されている場合設定をヘッドクリアする
                                }
                                removeDeleteWork.Add(main);

                                main = RemoveNode(top, main);

                                // At the path end, a single-connection node makes the loop repeat
                                // and delete it as a dead end. A non-proxy end stops the walk, and
                                // a proxy end is stepped over.
                                if (object.ReferenceEquals(main, nodes[nodes.Count - 1]))
                                {
                                    if (main.NodeCount == 1) continue;
                                    if (main.Movement.IsProxy() == false) break;

                                    var nodechg = main.GetNodeToBranchingNodeOfOtherNodeSide(top);
                                    top = main;
                                    main = nodechg;
                                }
                            }
                            // Clearing the path means the interior loop below adds nothing, since
                            // these nodes were already removed.
                            nodes.Clear();
                        }
                    }
                    else
                    {
                        // When the end cannot be reconnected, only the path's interior nodes are
                        // candidates.
                        nodes.RemoveAt(0);
                        nodes.RemoveAt(nodes.Count - 1);
                    }

                    // Candidates are added up to the first module node; entity-bound nodes are
                    // skipped.
                    for (int i = 0; i < nodes.Count; i++)
                    {
                        // モジュールがない場合は経路内に
                        // モットチェックが必要な場合は、経路内で改めてモジュールがある場合があるので、ＩＤの登録状態もチェックする
                        if (IsModuleNode(nodes[i])) break;

                        if (ents.Contains(nodes[i].ID)) continue;                   // エンティティがある場合は部品として削除可能

                        if (!deleteNodes.Contains(nodes[i]) && !addDeleteWork.Contains(nodes[i]))
                        {
                            nodes[i].FlagOr = ContainerNode.WorkFlag.RemakeDelete;
                            addDeleteWork.Add(nodes[i]);
                        }
                    }
                }
                nodes = item.GetNodesToMainNodeOfBranchSide();
            }
        }
        // Nodes removed from the graph leave the delete set before the newly found nodes are
        // added.
        foreach (ContainerNode removeItem in removeDeleteWork)
            deleteNodes.Remove(removeItem);
        deleteNodes.Add(addDeleteWork);
        System.GC.KeepAlive(this);
    }

    /// <summary>
    /// Takes route chains out of the delete set when both ends of a chain resolve to no main node.
    /// Such chains are cancelled, and their entity IDs are removed from ents and returned in
    /// removeEnts, which is replaced with a new list on every call.
    /// </summary>
    private void DeletePart_CancelRouteNodes(DbEntities ents, ContainerNodeCollection deleteNodes, ref List<uint> removeEnts)
    {
        removeEnts = new List<uint>();

        List<ContainerNode> TempRouteNode = new List<ContainerNode>();
        if (deleteNodes != null)
        {
            // 流し配線
            foreach (ContainerNode deleteRoute in deleteNodes)
            {
                // Only route nodes that are not display primitives are candidates for cancelling.
                if (deleteRoute.IsRoute() == false) continue;
                if (!IsDisplayPrimitive(deleteRoute))
                    TempRouteNode.Add(deleteRoute);
            }
        }
        if (TempRouteNode.Count > 0)
        {
            ContainerNodeCollection allstracesChain = new ContainerNodeCollection();
            // Each iteration removes at least TempRouteNode[0], because it is in straceConn and
            // still pending, so the loop always ends.
            while (TempRouteNode.Count > 0)
            {
                ContainerNodeCollection straceConn = new ContainerNodeCollection();
                straceConn.Add(TempRouteNode[0]);
                List<ContainerNode> mainnodes = new List<ContainerNode>();
                // The main node on the parent side and on the branch side are each resolved to
                // null or non-null.
                mainnodes.Add(TempRouteNode[0].GetMainNodeOfParentSide());
                mainnodes.Add(TempRouteNode[0].GetMainNodeOfBranchSide());
                for (int i = 0; i < mainnodes.Count; i++)
                {
                    var mainnode = mainnodes[i];
                    if (mainnode != null)
                    {
                        // Only a main node with exactly two connections can pass the same route
                        // through. Any other main node stays non-null and keeps the chain in the
                        // delete set.
                        if (mainnode.ParentNodeCount + mainnode.BranchNodeCount == 2)
                        {
                            var rotenode0 = mainnode.GetRouteNodeOfPortNoSide(1);
                            var rotenode1 = mainnode.GetRouteNodeOfPortNoSide(2);
                            if (rotenode0 != null && rotenode1 != null && IsConnectRouteNode(rotenode0, rotenode1))
                            {
                                // chainnode is the route on the far side of the main node from the
                                // routes already in straceConn.
                                ContainerNode chainnode = rotenode0;
                                if (straceConn.Contains(rotenode0))
                                    chainnode = rotenode1;
                                if (deleteNodes.Contains(chainnode))
                                {      // 同じ配線が流れる子ノードがある
                                    straceConn.Add(chainnode);

                                    mainnode = chainnode.GetMainNodeOfOtherMainNodeSide(mainnode);

                                    // The side resolves to null when the continuation's next main
                                    // node is not being deleted and chainnode is still pending. A
                                    // next main node that is also being deleted stays non-null.
                                    if (mainnode != null && deleteNodes.Contains(mainnode) == false &&
                                        TempRouteNode.Contains(chainnode))
                                    {
                                        // 子の配線を全て削除する場合で、テンポラリにある時
                                        mainnode = null;
                                    }
                                }
                                else
                                {        // 子供があるが、子供が削除リストにない場合、繋ぎ変えしない
                                    mainnode = null;
                                }
                            }
                        }
                    }
                    mainnodes[i] = mainnode;
                }

                ContainerNodeCollection allstraces = new ContainerNodeCollection();
                foreach (ContainerNode item in straceConn)
                {
                    if (TempRouteNode.Contains(item))
                    {
                        allstraces.Add(item);
                        TempRouteNode.Remove(item);
                    }
                }
                // Example: route R's parent-side main node passes through to R2, which is being
                // deleted and is pending, and R2's next main node stays. If R has no branch-side
                // main node, both sides are null and R and R2 are cancelled together.
                if (mainnodes[0] == null && mainnodes[1] == null)
                {
                    allstracesChain.Add(allstraces);
                }
            }
            if (allstracesChain.Count > 0)
            {
                // Each cancelled route leaves deleteNodes. If its ID is in ents, that ID is
                // removed there and reported through removeEnts.
                foreach (ContainerNode item in allstracesChain)
                {
                    deleteNodes.Remove(item);
                    if (ents != null && ents.Contains(item.ID))
                    {
                        ents.Remove(item.ID);
                        removeEnts.Add(item.ID);
                    }
                }
            }
        }
        System.GC.KeepAlive(this);
    }
}
}
