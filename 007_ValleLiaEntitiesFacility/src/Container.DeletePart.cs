/*
 * Deletes given member entities from the container's node graph and rebuilds the container around
 * what remains. The four-argument DeletePart matches each entity to a node from GetAllNodes and
 * collects the nodes to delete in nodeTargets. Along the way it walks outward through connected
 * nodes, trimming, dividing or unlinking them. It then adds nodes from GetAddTargetNode and passes
 * allNodes and nodeTargets to the five-argument DeletePart overload. ReviseContainer uses the same
 * final overload with no entities, for nodes flagged by IsOnRemakeDelete, and then refills the
 * caller's entity collections from this container and any new containers.
 * ReviseRemoveNeckRouteContainer only prunes neck entities from the caller's collection and
 * changes no nodes.
 */
using System;
using System.Collections.Generic;
using ValleLia.Databases;
using ValleLia.Math;
using ValleLia.Drawing;
using ValleLia.Primitives;
using System.Windows.Forms;
using System.Data;
using ValleLia.Entities.FacilityItems;
using static ValleLia.Application;
using Point = ValleLia.Math.Point;

namespace ValleLia.Entities.Facility
{
    /// <summary>
    /// コンテナ
    /// </summary>
    public partial class Container : SystemEntity, IMove, IFireCompartmentRoute
    {
        /// <summary>
        /// 部材削除
        /// </summary>
        /// <param name="ents">対象の子供の実体</param>
        /// <param name="newContainer">追加するコンテナの配列</param>
        /// <param name="mode">消去モード</param>
        /// <param name="removeEnts">Remove実体のArray</param>
        public bool DeletePart(DbEntities ents, ref DbEntities newContainer, DeleteMode mode, ref List<uint> removeEnts)
        {
            // removeEnts is always replaced with a fresh list, so whatever the caller passed
            // (including null) is discarded; it is filled only in DeleteMode.On by
            // DeletePart_CancelRouteNodes.
            removeEnts = new List<uint>();
            string mnckey = "PackingBaseCenter";
            // The setting defaults to true when absent; while it is true, the packing trim steps
            // below that require !bMainPackingBaseOnly are skipped.
            bool bMainPackingBaseOnly = Settings.GetBoolean(mnckey, true);

            // Backup runs before any node is changed, in this method and in ReviseContainer alike.
            this.Backup();

            // コンテナ内のベースの全ノードを取得
            ContainerNodeCollection allNodes = this.GetAllNodes();

            // 部材として与えられた実体のノードを取得
            ContainerNodeCollection nodeTargets = new ContainerNodeCollection();  //削除対象のノードのリスト

            // These three locals are shared across all loop iterations; fromNode is reset per
            // entity and reused as the walk's anchor node, and tNode is the node currently being
            // walked.
            ContainerNode fromNode = null;
            ContainerNode tNode = null;
            ContainerNode cNode = null;

            // 部材として与えられた実体をループで回し、ノードを検索して対象ノードリストに入れる

            foreach (DbEntity ent in ents.Values)
            {
                fromNode = null;
                //コンテナ内のノードでentに一致するノードを探す
                foreach (ContainerNode node in allNodes)
                {
                    // Nodes are matched by entity ID and the first match wins, so each entity
                    // costs a scan over all nodes.
                    if (node.ID == ent.ID)
                    {
                        //RemoveしようとするEntityに一致するノードがあった 
                        fromNode = node;
                        break;
                    }
                }

                // Entities whose ID matches no node of this container are ignored without error.
                if (fromNode == null)
                {
                    // 一致するノードがなかった場合は次の実体認識へ
                    continue;
                }

                // A node already collected, for example by an earlier entity's route or walk, is
                // not processed twice.
                if (nodeTargets.Contains(fromNode))
                {   
                    // 既に対象リストに存在する場合は次の実体認識へ
                    continue;
                }
                // When either keep check returns true, the node is only flagged RemakeDelete and
                // targeted; no route expansion or walking happens for it.
                if (JointKeep(ent, mode) || JointKeepByModule(fromNode, ents))
                {
                    //対象のノードに対して、制御を行う
                    fromNode.FlagOr = ContainerNode.WorkFlag.RemakeDelete;
                    nodeTargets.Add(fromNode);
                    continue;
                }

                //形状可変のベンドルートに属するノードなら、そのルートのノードを取得する
                List<ContainerNode> brNode = new List<ContainerNode>();

                // A shape-flexible node uses its own bend route; a bend node uses the route of its
                // node 0 when that node is shape-flexible. Otherwise brNode stays empty and the
                // else branch below walks only fromNode.
                if (fromNode.Movement.IsShapeFlexible())
                {
                    brNode = this.GetBendRouteNodes(fromNode);
                }
                else if (fromNode.IsBendNode())
                {
                    if (fromNode.get_Node(0) != null)
                    {
                        if (fromNode.get_Node(0).Movement.IsShapeFlexible())
                        {
                            brNode = this.GetBendRouteNodes(fromNode.get_Node(0));
                        }
                    }
                }

                //ベンドルートの場合、始点と終点を除いたノードを削除対象リストに入れる

                if (brNode != null && brNode.Count > 2)
                {

                    //brNode[0]    = from  Node
                    //brNode[brNode.Count-1] = to Node
                    ContainerNode toNode = brNode[brNode.Count - 1];
                    // Example: for a route [A, B, C, D], frNode is A and toNode is D. B and C
                    // become delete targets, and the walk below starts only from A and D. Routes
                    // of two or fewer nodes go to the else branch.
                    ContainerNode frNode = brNode[0];

                    // First and last are read before these removals, which is why the two
                    // assignments above must precede them.
                    brNode.RemoveAt(0);                     //先頭要素削除
                    brNode.RemoveAt(brNode.Count - 1);      //最後要素削除


                    foreach (ContainerNode tmpNode in brNode)
                    {
                        if (!nodeTargets.Contains(tmpNode))
                        {
                            //存在しないようであれば、削除対象のノードリストに追加
                            nodeTargets.Add(tmpNode);

                        }
                    }

                    // 先頭と終点を使ってEntity削除処理する
                    brNode.Clear();     //列クリア
                    // brNode is reused from here on as the list of start points for the walk.
                    brNode.Add(frNode); //先頭Node
                    brNode.Add(toNode); //終点Node

                }
                else 
                {
                    //通常のベンドノード等
                    brNode.Clear();
                    // Any route of two or fewer nodes is dropped here, so only the matched node is
                    // walked.
                    brNode.Add(fromNode);
                }

                //ノードをつないで配管系(Movement)の向きを調べて進み、削除対象のノードを処理する

                foreach (ContainerNode tmpNode in brNode)
                {
                    // Two cases follow. If the start node is not its own main node and the main
                    // node is not a proxy, the walk runs outward from the main node toward the
                    // start node. Otherwise the else branch further down treats the main node as
                    // the root of a breadth walk.
                    fromNode = tmpNode.GetMainNode();

                    if (!object.ReferenceEquals(tmpNode, fromNode) && !fromNode.Movement.IsProxy())
                    {
                        // When the main node is already targeted or is itself being deleted, this
                        // start point does nothing.
                        if (!nodeTargets.Contains(fromNode) && !ents.Contains(fromNode.ID))
                        {
                            tNode = tmpNode;
                            // tNode stays the start node when it is a direct parent or branch of
                            // fromNode; otherwise the neighbour of fromNode on the start node's
                            // side is used.
                            if (fromNode.IsBranchOrParent(tmpNode) == false)
                            {
                                tNode = fromNode.GetNodeOfNodeSide(tmpNode);
                            }

                            if (tNode != null)
                            {
                                // Each pass either ends the walk by setting tNode to null or takes
                                // the next node returned by RemoveNode, so the loop advances one
                                // node at a time away from fromNode.
                                do
                                {
                                    // The walk stops at a node that cannot follow. The one
                                    // exception is a wedge node at branch index 0 of a route main
                                    // node, which is walked through.
                                    if (!tNode.Movement.CanFollow()
                                        && (!fromNode.Movement.IsRoute() || !this.IsWedgeNode(tNode) || fromNode.GetBranchIndex(tNode) >= 1))
                                    {

                                        // Trimming happens only at a trimmable node that is not
                                        // itself being deleted. The main node's single line is
                                        // deleted, and the node is separated from tNode.
                                        if (tNode.Movement.CanTrim() && !ents.Contains(tNode.ID))
                                        {
                                            // 配管系のノード
                                            cNode = fromNode;
                                            DeleteSingleLine(fromNode);

                                            // くびれ部材の場合は分割して親子ノードを追加する
                                            if (this.IsWedgeNode(fromNode))
                                            {
                                                // The divide point is the point of chained item 2 of
                                                // the wedge's facility entity when it exists, else
                                                // the movement origin point.
                                                Point deletePt = new Point();
                                                FacilityEntity feEntity = this.FindFacilityEntity(fromNode);

                                                if (feEntity != null && feEntity.get_ChainedItem(2) != null)
                                                {
                                                    deletePt = feEntity.get_ChainedItem(2).Point;
                                                }
                                                else
                                                {
                                                    deletePt = fromNode.Movement.OrignPoint;
                                                }

                                                // 分割
                                                cNode = this.DivideNode(tNode, deletePt);

                                                // The node made by DivideNode and each of its
                                                // neighbours other than tNode are added to allNodes
                                                // so the final DeletePart sees them. While fromNode
                                                // is still adjacent to tNode, tNode is switched to
                                                // each such neighbour.
                                                if (cNode != null)
                                                {
                                                    allNodes.Add(cNode);

                                                    for (int i = 0; i < cNode.ParentNodeCount + cNode.BranchNodeCount; i++)
                                                    {
                                                        if (!object.ReferenceEquals(tNode, cNode.get_Node(i)))
                                                        {
                                                            allNodes.Add(cNode.get_Node(i));
                                                            if (fromNode.IsBranchOrParent(tNode))
                                                            {
                                                                tNode = cNode.get_Node(i);
                                                            }
                                                        }
                                                    }
                                                }
                                            }

                                            // 単線ノードを分割
                                            ContainerNode secondNode = this.SeparateNode(cNode, tNode, true);   //第二Node
                                            // The second node produced by separation is also
                                            // registered in allNodes.
                                            if (secondNode != null)
                                            {
                                                allNodes.Add(secondNode);
                                            }
                                        }

                                        // ループ終了
                                        tNode = null;
                                        // continue jumps to the while test, which ends the walk
                                        // because tNode is null.
                                        continue;
                                    }

                                    // A node with exactly one connection is a dead end. Its entity
                                    // is deleted, its port number is removed, and it is unlinked
                                    // on both sides.
                                    if (tNode.ParentNodeCount + tNode.BranchNodeCount == 1)
                                    {
                                        // 末端のノードの場合
                                        allNodes.Remove(tNode);

                                        // The ID is cleared to 0 only when the node's entity is in
                                        // the delete set; later code treats ID 0 as a node with no
                                        // entity.
                                        if (ents.Contains(tNode.ID))
                                        {
                                            tNode.ID = 0;
                                        }

                                        // ノード間の配線を削除して、親と子とを切り離す
                                        this.DeleteEntity(tNode);
                                        RemovePortNo(fromNode, tNode);
                                        tNode.RemoveOfNodeSide(fromNode);
                                        fromNode.RemoveOfNodeSide(tNode);

                                        // 削除したノードがコンテナを代表するノードだったら、
                                        // 削除した親側のノードを代表ノードにして組み直す
                                        if (object.ReferenceEquals(tNode, this.Nodes))
                                        {
                                            // The representative node moves to fromNode so the
                                            // container never keeps a detached node as its entry
                                            // point.
                                            this.Nodes = fromNode;
                                        }

                                        // ループ終了
                                        tNode = null;
                                    }
                                    else if (ent.GetType() == typeof(Gasket))
                                    {
                                        // 削除対象の実体がガスケットの場合

                                        // 残るノードのdirtyFlagの設定
                                        fromNode.SetRemakeFlag_AroundNode(ContainerNode.WorkFlag.On);

                                        // This branch depends on the type of the entity being
                                        // deleted (ent), not of tNode. Neighbours are flagged for
                                        // remake, tNode loses its ID, and it is removed, ending
                                        // the walk.
                                        tNode.ID = 0;

                                        // ノードを削除
                                        this.RemoveNode(fromNode, tNode);

                                        // ループ終了
                                        tNode = null;
                                    }
                                    else
                                    {
                                        if (ent.GetType() == typeof(Packing)
                                            && ent.EntityType != "Facility.Packing.Weld"
                                            && fromNode.GetRouteNodeOfNodeSide(tNode) != null)
                                        {
                                            // 削除対象の実体がパッキン（溶接以外）で、fromNodeのtNode側にルートノードがある場合

                                            if (tNode.GetNodeToBranchingNodeOfOtherNodeSide(fromNode) == null ||
                                                 !tNode.GetNodeToBranchingNodeOfOtherNodeSide(fromNode).Movement.IsRoute())
                                            {
                                                            
                                                // パッキンルートノードチェック
                                                if (!bMainPackingBaseOnly && ent.GetType() == typeof(Packing)
                                                        && ent.EntityType != "Facility.Packing.Weld"
                                                        && !ents.Contains(tNode.ID) && (fromNode.ParentNodeCount + fromNode.BranchNodeCount) == 2
                                                        && fromNode.GetRouteNode(0) != null && fromNode.GetRouteNode(1) != null)
                                                {

                                                    // 親ノードが在る場合
                                                    if (fromNode.Parent != null)
                                                    {
                                                        // Only when the setting allows and fromNode has
                                                        // exactly two connections with route nodes on both,
                                                        // fromNode is moved to the point of the chained item
                                                        // between its parent and itself, then trimmed.
                                                        ChainedItem chainItem = this.GetChainedItem(fromNode.Parent, fromNode);

                                                        if (chainItem != null)
                                                        {
                                                            // 一つ手前のパッキンEntityの端点を取得
                                                            fromNode.Movement.Set(chainItem.Point);

                                                            // 短縮処理
                                                            this.TrimNode(fromNode);
                                                        }
                                                    }

                                                }

                                                // 残るノードのdirtyFlagの設定
                                                fromNode.SetRemakeFlag_AroundNode(ContainerNode.WorkFlag.On);


                                                // The node past the packing is removed with its ID
                                                // cleared, and the walk stops here rather than
                                                // following further.
                                                tNode.ID = 0;

                                                // ノードを削除
                                                this.RemoveNode(fromNode, tNode);

                                                // ループ終了
                                                tNode = null;

                                                // Skips the generic removal below; with tNode null,
                                                // the while test ends the loop.
                                                continue;
                                            }

                                        }

                                        // Generic case: drop tNode from allNodes, clear its ID if
                                        // it is being deleted, and let RemoveNode return the next
                                        // node to walk, or null to stop.
                                        allNodes.Remove(tNode);
                                        if (ents.Contains(tNode.ID))
                                        {
                                            tNode.ID = 0;
                                        }

                                        // ノードを削除
                                        tNode = RemoveNode(fromNode, tNode);
                                    }
                                } while (tNode != null);
                            }
                        }
                    }
                    else
                    {
                        // 主ノード自身、または代理ノードの場合

                        List<ContainerNode> wedgeRouteNode = new List<ContainerNode>();


                        // Breadth walk from a main or proxy node. The node is targeted and each
                        // neighbour chain is followed. Proxy nodes found behind non-followable
                        // route neighbours are queued in wedgeRouteNode and processed as later
                        // roots.
                        do
                        {
                            nodeTargets.Add(fromNode);

                            // Each parent and branch slot of fromNode is visited by index; a null
                            // slot is skipped.
                            for (int i = 0; i < fromNode.ParentNodeCount + fromNode.BranchNodeCount; i++)
                            {
                                tNode = fromNode.get_Node(i);

                                //接続ノードの処理
                                if (tNode != null)
                                {
                                    do
                                    {
                                        // From a non-route node, the chain stops at any neighbour
                                        // that cannot follow. It also stops at a packing junction:
                                        // fromNode has two connections, route nodes at both, and
                                        // the neighbour is not being deleted.
                                        if (!fromNode.Movement.IsRoute())
                                        {

                                            if (tNode.Movement.CanFollow() == false)
                                            {
                                                tNode = null;
                                            }
                                            else if (ent.GetType() == typeof(Packing) && !ents.Contains(tNode.ID) &&
                                                        (fromNode.ParentNodeCount + fromNode.BranchNodeCount) == 2 &&
                                                        fromNode.GetRouteNode(0) != null && fromNode.GetRouteNode(1) != null)
                                            {
                                                // パッキンルートノードであれば
                                                tNode = null;

                                                // At a packing junction, fromNode is taken back out
                                                // of the targets. It is trimmed when the setting
                                                // allows, its ID is cleared and its surroundings are
                                                // flagged, so it is remade rather than deleted.
                                                if (nodeTargets.Contains(fromNode))
                                                {
                                                    if (!bMainPackingBaseOnly && fromNode.Parent != null)
                                                    {
                                                        // 親ノードがある場合
                                                        ChainedItem chainItem = this.GetChainedItem(fromNode.Parent, fromNode);

                                                        if (chainItem != null)
                                                        {
                                                            // 一つ手前のパッキンEntityの端点を取得
                                                            fromNode.Movement.Set(chainItem.Point);

                                                            // 短縮処理
                                                            this.TrimNode(fromNode);
                                                        }
                                                    }

                                                    nodeTargets.Remove(fromNode);

                                                    fromNode.ID = 0;
                                                    fromNode.SetRemakeFlag_AroundNode(ContainerNode.WorkFlag.On);
                                                }
                                            }
                                        }

                                        else if (!this.IsWedgeNode(tNode) || fromNode.GetBranchIndex(tNode) >= 1)
                                        {
                                            //ルートノード
                                            if (tNode.Movement.CanFollow())
                                            {
                                                // From a route node, a followable neighbour that is
                                                // its own main node becomes a target and ends the
                                                // chain. A followable non-main neighbour is walked
                                                // further below.
                                                ContainerNode bNode = tNode.GetMainNode();

                                                if (bNode != null && object.ReferenceEquals(tNode, bNode))
                                                {
                                                    // 削除リストに入っていないかチェック
                                                    if (!nodeTargets.Contains(tNode))
                                                    {
                                                        nodeTargets.Add(tNode);

                                                    }

                                                    tNode = null;
                                                }
                                            }
                                            else
                                            {
                                                if (tNode.Movement.IsProxy() == true)
                                                {
                                                    // A non-followable proxy neighbour is remembered as
                                                    // a later root; any other non-followable neighbour
                                                    // just ends the chain.
                                                    wedgeRouteNode.Add(tNode);
                                                }

                                                tNode = null;
                                            }
                                        }

                                        // break leaves only the inner chain loop, so the next
                                        // neighbour slot of fromNode is still visited.
                                        if (tNode == null)
                                        {
                                            // 配管系用のノードを操作するループ脱出
                                            break;
                                        }

                                        // くびれ部材の場合
                                        if (this.IsWedgeNode(tNode))
                                        {
                                            //くびれ部材は削除対象に登録してループ脱出
                                            if (!nodeTargets.Contains(tNode))
                                            {
                                                // A wedge node is targeted but not walked through;
                                                // with tNode null, continue ends this chain.
                                                nodeTargets.Add(tNode);
                                            }

                                            tNode = null;

                                            // 配管系用のノードを操作するループ脱出
                                            continue;
                                        }

                                        // 現在のノードを全ノードから外す
                                        allNodes.Remove(tNode);

                                        // 削除対象の実体のノードであればIDを0にする
                                        if (ents.Contains(tNode.ID))
                                        {
                                            tNode.ID = 0;
                                        }

                                        //末端のノードの時
                                        if ((tNode.ParentNodeCount + tNode.BranchNodeCount) == 1)
                                        {
                                            // 削除ノードのEntity削除
                                            this.DeleteEntity(tNode);
                                            // Same dead-end handling as in the first walk: delete
                                            // the entity, remove the port number, unlink both
                                            // sides, and move the representative node if needed.
                                            this.RemovePortNo(fromNode, tNode);
                                            // ノード削除
                                            tNode.RemoveOfNodeSide(fromNode);
                                            fromNode.RemoveOfNodeSide(tNode);

                                            //削除したノードがコンテナを代表するノードなら
                                            if (object.ReferenceEquals(tNode, this.Nodes))
                                            {
                                                this.Nodes = fromNode;
                                            }

                                            // 配管系用のノードを操作するループ脱出
                                            tNode = null;

                                        }
                                        else
                                        {
                                            // ノードを削除
                                            tNode = this.RemoveNode(fromNode, tNode);
                                        }
                                    } while (tNode != null);     // 配管系用のノードを操作するループ終端
                                }
                            }

                            // 控えてある代理ノードから繰り返して探していく
                            fromNode = null;
                            // The queue is consumed in first-in order; an empty queue leaves
                            // fromNode null and ends the outer loop.
                            if (wedgeRouteNode != null && wedgeRouteNode.Count > 0)
                            {
                                // The dequeued proxy becomes the next root, and the outer loop
                                // adds it to nodeTargets and scans its neighbours.
                                fromNode = wedgeRouteNode[0];
                                wedgeRouteNode.RemoveAt(0);

                            }
                        } while (fromNode != null);
                    }
                }
            }

            //削除対象ノードに追加するノードを取得
            ContainerNodeCollection vNode = GetAddTargetNode(nodeTargets);

            // In DeleteMode.Off, the extra nodes from GetAddTargetNode that still carry an entity
            // are only flagged RemakeDelete; they are still added to the targets below.
            if (mode == DeleteMode.Off)
            {
                foreach (ContainerNode tmpNode in vNode)
                {
                    if (tmpNode.ID != 0)
                    {
                        tmpNode.FlagOr = ContainerNode.WorkFlag.RemakeDelete;
                    }
                }
            }

            // The whole extra collection is appended to the targets in one call.
            nodeTargets.Add(vNode);

            // Only DeleteMode.On adds targets by module and cancels route nodes, and only that
            // path can put IDs into removeEnts.
            if (mode == DeleteMode.On)
            {
                this.DeletePart_AddDeleteNodesByModule(ents, allNodes, nodeTargets);
                this.DeletePart_CancelRouteNodes(ents, nodeTargets, ref removeEnts);
            }

            // The boolean passed on is true exactly for DeleteMode.On, and the overload's result
            // is this method's result.
            return this.DeletePart(ents, allNodes, nodeTargets, (mode == DeleteMode.On), ref newContainer);
        }

        /// <summary>
        /// 部材削除
        /// </summary>
        /// <param name="ents">削除する実体が格納された配列</param>
        /// <param name="newContainer">追加するコンテナの配列</param>
        public bool DeletePart(DbEntities ents, ref DbEntities newContainer)
        {
            // A null list is fine because the called overload replaces it; the removed IDs it
            // collects are discarded here.
            List<uint> removeEnts = null;
            return this.DeletePart(ents, ref newContainer, DeleteMode.On, ref removeEnts);
        }

        /// <summary>
        /// 復元またはコピー再作成
        /// </summary>
        /// <param name="newContainer">コンテナの配列</param>
        public void ReviseContainer(ref DbEntities newContainer, ref DbEntities newSingleLine, ref DbEntities entities)
        {
            // The container is backed up before any node is rebuilt or removed.
            this.Backup();

            // コンテナに属する全てのノードを取得
            ContainerNodeCollection allNodes = this.GetAllNodes();

            // An empty container returns at once; GC.KeepAlive keeps this instance reachable until
            // that point.
            if (allNodes.Count == 0)
            {
                GC.KeepAlive(this);
                return;
            }

            // 削除するノードを登録するコレクション
            ContainerNodeCollection nodeTargets = new ContainerNodeCollection();

            // 全ノードの中から監視を終了するノードを選別する＝＞条件を満たすノードは最終的に削除対象ノードリストに登録する
            foreach (ContainerNode item in allNodes)
            {
                // Only nodes flagged for remake-delete are considered; all other nodes are left
                // untouched by this loop.
                if (item.IsOnRemakeDelete())
                {
                    // 監視終了ノードの場合

                    bool bCheck = true;
                    // bCheck starts true, so a flagged node is deleted unless the checks below
                    // clear it; bCheckP is set only by the wedge check.
                    bool bCheckP = false;

                    //実体が表示されているか
                    bool bRevDisplayPrimitive = true;

                    // The entity is looked up by ID first, then by WorkID. If neither is found,
                    // bRevDisplayPrimitive stays true and counts as displayed.
                    if (item.ID != 0 || item.WorkID != 0)
                    {
                        FacilityEntity fentity = base.FindEntity(item.ID) as FacilityEntity;

                        if (fentity != null)
                        {
                            bRevDisplayPrimitive = fentity.IsDisplayPrimitive();

                        }
                        else
                        {
                            fentity = base.FindEntity(item.WorkID) as FacilityEntity;
                            if (fentity != null)
                            {
                                bRevDisplayPrimitive = fentity.IsDisplayPrimitive();
                            }
                        }
                    }

                    // The neighbour checks run only for a node with no entity that is not a route,
                    // or for a node whose entity is not displayed; any other flagged node keeps
                    // bCheck true.
                    if ((item.ID == 0 && item.WorkID == 0 && item.Movement.IsRoute() == false)
                    || bRevDisplayPrimitive == false)
                    {
                        bCheck = true;

                        bool bCheckParent = true;
                        bool bCheckBranch = true;

                        if (item.Parent != null)
                        {
                            // bCheckParent stays true when there is no parent or the parent is
                            // flagged.
                            bCheckParent = bCheckParent && item.Parent.IsOnRemakeDelete();
                        }

                        if (item.Branches != null)
                        {
                            // bCheckBranch is true only if every branch is flagged, or there are
                            // none; the loop stops at the first unflagged branch.
                            for (int i = 0; i < item.Branches.Count && bCheckBranch; i++)
                            {
                                bCheckBranch = bCheckBranch && item.get_Branch(i).IsOnRemakeDelete();
                            }
                        }
                        //親側・子側のノードが監視終了でない場合
                        if (item.Movement.IsRoute() && !bCheckParent && !bCheckBranch
                         || !item.Movement.IsRoute() && (!bCheckParent || !bCheckBranch))
                        {
                            // A route node is kept when both sides are unflagged, and a non-route
                            // node when either side is. Example: a non-route node with a flagged
                            // parent and one unflagged branch is kept.
                            bCheck = false;

                            // For a proxy with two or more nodes whose nodes 0 and 1 can both
                            // follow, deletion is restored when exactly one of those two is
                            // flagged.
                            if (item.Movement.IsProxy() && item.NodeCount > 1)
                            {
                                if (item.get_Node(0).Movement.CanFollow() &&
                                    item.get_Node(0).IsOnRemakeDelete() &&
                                    item.get_Node(1).Movement.CanFollow())
                                {
                                    bCheck = bCheck || !item.get_Node(1).IsOnRemakeDelete();
                                }
                                if (item.get_Node(0).Movement.CanFollow() &&
                                    !item.get_Node(0).IsOnRemakeDelete() &&
                                    item.get_Node(1).Movement.CanFollow())
                                {
                                    bCheck = bCheck || item.get_Node(1).IsOnRemakeDelete();
                                }
                            }
                        }
                    }

                    // A wedge node without an entity is deleted when its branch route node or its
                    // parent route node is missing or flagged.
                    if (item.ID == 0 && item.IsWedgeNode() == true)
                    {
                        ContainerNode bendNode = item.GetWedgeBranchRouteNode();
                        ContainerNode reducerNode = item.GetWedgeParentRouteNode();

                        if (bendNode == null || bendNode.IsOnRemakeDelete())
                        {
                            bCheck = true;
                        }

                        if (reducerNode == null || reducerNode.IsOnRemakeDelete())
                        {
                            bCheckP = true;
                        }
                    }

                    // Either flag puts the node in the delete targets; otherwise the node
                    // survives.
                    if (bCheck || bCheckP)
                    {
                        nodeTargets.Add(item);
                    }
                    else
                    {
                        //作業用の実体から新しく実体を作成する
                        if (item.ID == 0 && item.WorkID != 0)
                        {
                            // A surviving node that has only a work entity gets a new entity
                            // created from it. The node takes the new ID, drops the WorkID, and
                            // the entity is tied to this container.
                            DbEntity dbent = base.CreateEntity(base.FindEntity(item.WorkID));

                            if (dbent != null)
                            {
                                item.ID = dbent.ID;
                                item.WorkID = 0;

                                FacilityEntity setEntity = dbent as FacilityEntity;
                                if (setEntity != null)
                                {
                                    setEntity.ContainerID = this.ID;
                                }

                            }
                        }
                    }
                }
            }

            //データ復元削除・追加
            ContainerNodeCollection vNode = GetAddTargetNode(nodeTargets);

            // Extra targets found by GetAddTargetNode are removed from the caller's entities
            // before deletion, so they are not reported as restored.
            foreach (ContainerNode item in vNode)
            {
                if (entities.Contains(item.ID))
                {

                    entities.Remove(item.ID);
                }
            }
            nodeTargets.Add(vNode);
            // No entity set is given and the mode flag is false; the overload's result is ignored.
            this.DeletePart(null, allNodes, nodeTargets, false, ref newContainer);


            //復元、再作成対象のエンティティ配列の更新

            foreach (ContainerNode item in this.GetAllNodes())
            {
                // Nodes are re-read after deletion, and each remaining non-zero ID not already
                // listed is added to entities.
                if (item.ID != 0 && !entities.Contains(item.ID))
                {
                    entities.Add(this.FindEntity(item.ID));
                }
            }

            // Single-line IDs of this container go into newSingleLine, skipping 0 and duplicates.
            foreach (uint id in this.GetSingleLineIDs())
            {
                if (id != 0 && !newSingleLine.Contains(id))
                {
                    newSingleLine.Add(this.FindEntity(id));
                }
            }

            // Containers split off by DeletePart add their node entities and single lines too,
            // looked up through this container's FindEntity.
            if (newContainer != null && newContainer.Count > 0)
            {
                foreach (Container myContainer in newContainer.Values)
                {
                    foreach (ContainerNode item in myContainer.nodes.GetAllNodes())
                    {
                        if (item.ID != 0 && !entities.Contains(item.ID))
                        {
                            entities.Add(this.FindEntity(item.ID));
                        }
                    }

                    foreach (uint id in myContainer.GetSingleLineIDs())
                    {
                        if (id != 0 && !newSingleLine.Contains(id))
                        {
                            newSingleLine.Add(this.FindEntity(id));
                        }
                    }
                }
            }

            // Keeps this instance reachable until the method ends.
            GC.KeepAlive(this);
        }

        /// <summary>
        /// 直線タグの結合削除再作成を行う
        /// </summary>
        /// <param name="entities">対象の実体</param>
        public void ReviseRemoveNeckRouteContainer(ref DbEntities entities)
        {
            // くびれ集合にして再作成しない条件

            // くびれ部材エンティティ
            //親側の主ノードが対象の実体に含まれない
            //子側の主ノードが対象の実体に含まれない


            ContainerNode node;
            // IDs are collected first and removed afterwards, so entities is not changed while it
            // is being enumerated.
            List<uint> removeNeckRoute = new List<uint>();
            foreach (DbEntity ent in entities)
            {
                FacilityEntity fentity = ent as FacilityEntity;
                // Only neck entities that belong to this container are examined.
                if (fentity != null && fentity.IsNeck() && fentity.ContainerID == this.ID)
                {
                    node = this.GetNode(fentity.ID);

                    if (node != null)
                    {
                        // On the parent side, a wedge main node without an entity is checked
                        // through its parent route node; any other main node is checked by its own
                        // ID. A missing one drops the neck, and continue skips the branch side.
                        if (node.GetMainNodeOfParentSide() != null)
                        {
                            if (node.GetMainNodeOfParentSide().IsWedgeNode() && node.GetMainNodeOfParentSide().ID == 0)
                            {
                                ContainerNode reduceNode = node.GetMainNodeOfParentSide().GetWedgeParentRouteNode();
                                if (reduceNode != null && !entities.Contains(reduceNode.ID))
                                {
                                    removeNeckRoute.Add(fentity.ID);
                                    continue;
                                }
                            }
                            else if (!entities.Contains(node.GetMainNodeOfParentSide().ID))
                            {
                                removeNeckRoute.Add(fentity.ID);
                                continue;
                            }

                        }

                        // The branch side repeats the same test. A neck with neither side main
                        // node is never removed.
                        if (node.GetMainNodeOfBranchSide() != null)
                        {
                            if (node.GetMainNodeOfBranchSide().IsWedgeNode() && node.GetMainNodeOfBranchSide().ID == 0)
                            {
                                ContainerNode reduceNode = node.GetMainNodeOfBranchSide().GetWedgeParentRouteNode();
                                if (reduceNode != null && !entities.Contains(reduceNode.ID))
                                {
                                    removeNeckRoute.Add(fentity.ID);
                                    continue;
                                }
                            }
                            else if (!entities.Contains(node.GetMainNodeOfBranchSide().ID))
                            {
                                removeNeckRoute.Add(fentity.ID);
                                continue;
                            }
                        }
                    }
                }
            }

            // Removes the dropped neck IDs from the caller's collection; node data is not changed.
            foreach (uint id in removeNeckRoute)
            {
                entities.Remove(id);
            }

            // Keeps this instance reachable until the method ends.
            GC.KeepAlive(this);
        }
    }
}
