using ValleLia.Databases;
using ValleLia.Drawing;
using ValleLia.Entities.Drawing;
using ValleLia.Entities.Facility;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq.Expressions;
using System.Resources;
namespace ValleLia.Commands
{
    public abstract partial class Command
    {
        /// <summary>
        /// 辺から接続する他の辺に再帰的に風量を設定する
        /// </summary>
        /// <param name="edge">起点辺</param>
        /// <param name="volume">風量</param>
        /// <param name="boxs">移動禁止格納棚</param>
        /// <param name="volumes">辺の風量設定値</param>
        protected void Calc_SetVolume(ContainerNode edge, double volume, ContainerNodeCollection boxs, CalcVolumes volumes)
        {
            // 除外する辺
            ContainerNode orgEdge;
            // This collection is handed on together with the edge as the starting edge. For a
            // wedge node it holds the body route node from GetWedgeParentRouteNode; for any other
            // edge, or when that lookup gives null, it stays empty.
            var nodeCollection = new ContainerNodeCollection();
            if (edge.IsWedgeNode())
            {
                // ダクト・楔ノード
                orgEdge = edge.GetWedgeParentRouteNode(); // 除外対象を本体辺にする
                if (orgEdge != null)
                {
                    nodeCollection.Add(orgEdge);
                }
            }
            Calc_SetVolume(edge, volume, boxs, volumes, nodeCollection, edge);
        }

#pragma warning disable IDE0060 // 未使用のパラメータを削除します
        /// <summary>
        /// 辺から下部へ風量を設定する
        /// </summary>
        /// <param name="ductMode">ダクトモードならtrue、ITトンネルならfalse</param>
        /// <param name="edges"></param>
        /// <param name="edgeVolumes"></param>
        /// <param name="volumes">辺の風量設定値</param>
        /// <param name="inputVolumes">入力流量値・入力風量値</param>
        /// <param name="skipInputVolumeUpdate">入力風量更新をスキップする場合にtrue</param>
        private void Calc_SetVolumeFromParent(bool ductMode, List<ContainerNode> edges, Dictionary<ContainerNode, double> edgeVolumes, CalcVolumes volumes, Dictionary<uint, double> inputVolumes, bool skipInputVolumeUpdate)
#pragma warning restore IDE0060 // 未使用のパラメータを削除します
        {
            double volume;
            ContainerNode edge;
            ContainerNodeCollection exists;
            // Each edge is handled on its own, in three steps: its volume is looked up and written
            // as its input value, pushed back toward its branch side, and then spread downstream.
            foreach (var tempEdge in edges)
            {
                edge = tempEdge;
                volume = 0.0;
                // An edge with no entry in edgeVolumes counts as 0. That clears any input value it
                // held and, unless updates are skipped, sends it to the blank-volume search below.
                if (edgeVolumes.ContainsKey(edge))
                {
                    volume = edgeVolumes[edge];
                }
                // 入力データが上から順に指定された場合、下の辺の入力流量値・入力風量値のクリアには0を使用する
                inputVolumes[edge.ID] = volume;
                if (!skipInputVolumeUpdate)
                {
                    // The same volume is written back along the chain that starts at get_Branch(0)
                    // and runs away from the edge; Calc_SetInputVolume decides where that chain
                    // stops.
                    Calc_SetInputVolume(edge, edge.get_Branch(0), ductMode, volume, inputVolumes);
                }
                // A fresh, empty collection is passed as the boxs argument of the four-argument
                // overload, so nothing is blocked for this edge. The same collection is reused as
                // the blocked set of the blank-volume search and of the second pass.
                exists = new ContainerNodeCollection();
                // edgeはnullになる場合がある
                Calc_SetVolumeFromParent(edge, volume, exists, volumes);
                // 公称風量がゼロのダクト本体への分岐ダクト・蛇腹の場合、下流の何処かから補充する
                if (!skipInputVolumeUpdate && volume == 0.0)
                {
                    // This is reached only for a zero volume with updates on. Calc_GetBlankVolume
                    // gives the first positive nominal volume found up the Parent chain, or 0, in
                    // which case the edge keeps 0.
                    volume = Calc_GetBlankVolume(ductMode, edge, exists);
                    if (volume > 0.0)
                    {
                        // The found volume becomes the edge's own input only while its entry holds
                        // no positive value, such as the 0 written above. The back-propagation and
                        // the walk are then repeated with that volume.
                        if (inputVolumes[edge.ID] <= 0.0)
                        {
                            // 計算結果に残す場合は現在の入力値を置換える
                            inputVolumes[edge.ID] = volume;
                        }
                        Calc_SetInputVolume(edge, edge.get_Branch(0), ductMode, volume, inputVolumes);
                        Calc_SetVolumeFromParent(edge, volume, exists, volumes);
                    }
                }
            }
        }

        /// <summary>
        /// 辺から接続する他の辺に再帰的に風量を設定する
        /// </summary>
        /// <param name="edge">起点辺</param>
        /// <param name="volume">風量</param>
        /// <param name="boxs">移動禁止格納棚</param>
        /// <param name="volumes">辺の風量設定値</param>
        /// <param name="exists">重複処理防止用の辺集合</param>
        /// <param name="orgEdge">開始辺</param>
        private void Calc_SetVolumeFromParent(ContainerNode edge, double volume, ContainerNodeCollection boxs,
            CalcVolumes volumes, ContainerNodeCollection exists, ContainerNode orgEdge)
        {
            // Walks from edge and records volume in volumes for every node reached, tagged with
            // orgEdge.ID. Straight runs are followed inside this loop by reassigning check. At a
            // node with downstream edges the method recurses once per edge and ends its own loop.
            // The walk stops at a visited node, a node in boxs, a junction that is not a chamber
            // with DivideSimulation off, or a node with nowhere left to go.
            Queue<ContainerNode> edgeQueue = new Queue<ContainerNode>();
            // 辺除外対象で無い場合繰り返し
            var check = edge;
            // The loop goes on while check is a non-null node found in neither exists nor boxs;
            // the branches below set check to null to end the walk.
            while ((null != check && !exists.Contains(check) && !boxs.Contains(check)) || edgeQueue.Count > 0)
            {
                // ２重に設定された場合スキップする
                // 制御設定等対象外のコンテナはスキップする
                if (null == check || exists.Contains(check) || boxs.Contains(check))
                {
                    check = edgeQueue.Dequeue();
                    if (null == check)
                    {
                        continue;
                    }
                    if (exists.Contains(check))
                    {
                        continue;
                    }
                    if (boxs.Contains(check))
                    {
                        continue;
                    }
                }

                // 辺除外リストを更新
                exists.Add(check);
                // Nodes with ID 0 are still marked visited and passed through, but they get no
                // entry in volumes.
                if (check.ID != 0)
                {
                    volumes.Add(check.ID, volume, orgEdge.ID);
                }

                // At a junction the walk goes on only through a chamber whose DivideSimulation is
                // off. Any other junction (no entity, an entity that is not a Chamber, or a
                // chamber with DivideSimulation on) has already received the volume, but it ends
                // the walk.
                if (check.Movement.IsJunction())
                {
                    // 分岐合流が2つ以上でも実シミュ無効のチャンバは、1つに接続するように変更
                    ValleLia.Entities.Facility.Chamber cham = FindEntity(check.ID) as ValleLia.Entities.Facility.Chamber;
                    if (null == cham || cham.DivideSimulation)
                    {
                        // 構成図で元分岐にチャンバーを追加して分岐の場合で、
                        // 隣に設定対象になる辺がない場合、(本体側になっているので)分岐点の下からも設定対象を探す

                        if (object.ReferenceEquals(check, orgEdge) && check.NodeCount == 1)
                        {
                            // There is one exception: when the junction is the starting edge
                            // itself and has exactly one node, the walk steps to that node instead
                            // of stopping.
                            check = check.get_Node(0);
                            continue;
                        }
                        check = null;
                        continue;
                    }
                }

                // subEdges collects neighbours that will receive the volume by recursion.
                // nonUpdateSubEdges collects those on a link that Calc_IsEdgeClosed reports
                // closed; only the auto-distribute path below walks them, with 0.
                var subEdges = new List<ContainerNode>();
                var nonUpdateSubEdges = new List<ContainerNode>();

                // 下流もしくは上流の辺を取得する
                for (var i = 0; i < check.NodeCount; i++)
                {
                    // Visited neighbours are never taken again. Together with the loop condition,
                    // this is what stops the recursion on connections that form a cycle.
                    if (exists.Contains(check.get_Node(i)))
                    {
                        // 処理済みのノードは無視する
                        continue;
                    }

                    // From a route node only wedge neighbours are candidates here; otherwise its
                    // onward step comes from get_Branch(0) further down.
                    if (check.IsRoute() && !check.get_Node(i).IsWedgeNode())
                    {
                        continue;
                    }

                    // A non-wedge node never steps back into its own Parent.
                    if (null != check.Parent && !check.IsWedgeNode() && Object.ReferenceEquals(check.Parent, check.get_Node(i)))
                    {
                        continue;
                    }

                    // A neighbour counts as downstream when it has a Parent, IsParentSide accepts
                    // check, and it is not a wedge. It is then sorted as open or closed by
                    // Calc_IsEdgeClosed on the link from check to that neighbour.
                    if (null != check.get_Node(i).Parent && check.get_Node(i).IsParentSide(check) && !check.get_Node(i).IsWedgeNode())
                    {
                        // 親ノードは処理しない 全ての辺に再帰的の設定するため入れる方向を間違えると処理が終わらない
                        // 閉塞している場合は処理対象外
                        if (!Calc_IsEdgeClosed(check, check.get_Node(i)))
                        {
                            // 下流設定対象
                            subEdges.Add(check.get_Node(i));
                        }
                        else
                        {
                            nonUpdateSubEdges.Add(check.get_Node(i));
                        }
                    }
                    else if (check.HaveWedgeNode() && check.get_Node(i).IsWedgeNode())
                    {
                        // 楔ノードがある場合、親ノードの場合のみ対象とする
                        if (check.IsWedgeParentRouteNode(check.get_Node(i)))
                        {
                            // A wedge neighbour is taken only when check is its parent route node
                            // and the neighbour is the main node of its branch route node's
                            // Parent. Open and closed links are then sorted as above.
                            ContainerNode wedge_node = check.get_Node(i).GetWedgeBranchRouteNode();
                            if (wedge_node != null && null != wedge_node.Parent && object.ReferenceEquals(check.get_Node(i), wedge_node.Parent.GetMainNode()))
                            {
                                if (!Calc_IsEdgeClosed(check, check.get_Node(i)))
                                {
                                    // 下流設定対象
                                    subEdges.Add(check.get_Node(i));
                                }
                                else
                                {
                                    nonUpdateSubEdges.Add(check.get_Node(i));
                                }
                            }
                        }
                    }
                }

                // Once downstream edges are found, each one is handed the volume by recursion.
                // Without auto distribution all the recursive calls share boxs and exists; with
                // it, each call gets its own copies.
                if (subEdges.Count > 0)
                {
                    // 分岐の場合で、自動分配する場合は均等に分割する。それ以外は全ての辺に同じ値を設定する

                    if (!Calc_IsAutoDistributeVolume(check))
                    {
                        // 上流の辺が存在する場合で、上流の辺の走査対象で無い場合は、設定する
                        if (check.IsRoute() && null!=check.get_Branch(0) && !subEdges.Contains(check.get_Branch(0)))
                        {
                            // Without auto distribution, a route node first passes the full volume
                            // up to get_Branch(0), unless that branch is already one of the
                            // downstream edges.
                            Calc_SetVolumeFromParent(check.get_Branch(0), volume, boxs, volumes, exists, orgEdge);
                        }

                        // 下流の辺全てに風量値を同じ値で設定する
                        for (var i = 0; i < subEdges.Count; i++)
                        {
                            // Every downstream edge gets the full, undivided volume. Because
                            // exists is shared, a node reached under an earlier edge is skipped by
                            // the later ones.
                            Calc_SetVolumeFromParent(subEdges[i], volume, boxs, volumes, exists, orgEdge);
                        }
                    }
                    else
                    {
                        // Auto distribution divides the volume evenly over the downstream edges,
                        // plus the upstream branch when it is unvisited, not a wedge and open.
                        // Example: volume 300 with two open downstream edges and an open upstream
                        // branch gives branchNum 3, so each of the three gets 100. If the upstream
                        // branch is closed, branchNum stays 2, each downstream edge gets 150, and
                        // the upstream branch gets 0.
                        var branchNum = subEdges.Count;

                        // 分岐の場合、上流の辺が存在する場合で、上流の辺の走査対象で無い場合は、設定する
                        // 上の分岐は2つまで対象とし、1箇所でも3つ以上の上の分岐がある場合は、対象外とする
                        if (check.IsRoute() && null != check.get_Branch(0) && !check.get_Branch(0).IsWedgeNode() && !exists.Contains(check.get_Branch(0)))
                        {
                            if (!Calc_IsEdgeClosed(check, check.get_Branch(0)))
                            {
                                // 上流・下流の辺の数に応じて風量値を分割設定する
                                branchNum++;
                                // Each recursion here works on copies of boxs and exists. Nodes
                                // visited under one branch are therefore not excluded in its
                                // siblings, and the caller's exists does not grow.
                                Calc_SetVolumeFromParent(check.get_Branch(0), volume / branchNum, new ContainerNodeCollection(boxs), volumes, new ContainerNodeCollection(exists), orgEdge);
                            }
                            else
                            {
                                nonUpdateSubEdges.Add(check.get_Branch(0));
                            }
                        }
                        // 下流の辺全てに分割した風量値を設定する
                        double distVol = volume / branchNum;
                        for (var i = 0; i < subEdges.Count; i++)
                        {
                            Calc_SetVolumeFromParent(subEdges[i], distVol, new ContainerNodeCollection(boxs), volumes, new ContainerNodeCollection(exists), orgEdge);
                        }

                        // 上流側に閉塞があった場合の処理(全開なので0)
                        for (var i = 0; i < nonUpdateSubEdges.Count; i++)
                        {
                            // Neighbours behind a closed link are still walked, with 0, so the
                            // nodes beyond them get 0 recorded in volumes.
                            Calc_SetVolumeFromParent(nonUpdateSubEdges[i], 0, new ContainerNodeCollection(boxs), volumes, new ContainerNodeCollection(exists), orgEdge);
                        }
                    }

                    // 次の処理への移行を制御
                    check = null;
#pragma warning disable S2583 // 到達不能な条件付きコードは修正されなければなりません
                }
                else if (check.IsWedgeNode() && !check.IsRoute() && check.GetWedgeBranchRouteNode() != null)
                {
                    // チャンバー楔以外の
                    ContainerNode wedge_node = check.GetWedgeBranchRouteNode();
                    // With no downstream edges, a non-route wedge moves on to its branch route
                    // node when it is the main node of that node's Parent. Otherwise it moves back
                    // to its parent route node. A null or already visited target ends the loop.
                    if (null != wedge_node.Parent && object.ReferenceEquals(wedge_node.Parent.GetMainNode(), check))
                    {
                        check = wedge_node;
                    }
                    else
                    {
                        check = check.GetWedgeParentRouteNode();
                    }
                }
                else if (check.BranchNodeCount > 0)
                {
                    // 下流がなくなったら、分岐に合流するように更新
                    // 全てのノードの合流辺に入力値を設定するように更新　その上で閉塞を走査するかどうかを判定し計算するように更新（2015/10/03）
                    check = check.get_Branch(0);
                }
                else
                {
                    // 下流・上流が無い辺は終了
                    check = null;
                }
#pragma warning restore S2583 // 到達不能な条件付きコードは修正されなければなりません
            }
            // 最適化による余計なfinalizeを防ぐ
            GC.KeepAlive(this);
        }

        /// <summary>
        /// 辺から接続する他の辺に再帰的に風量を設定する
        /// </summary>
        /// <param name="edge">起点辺</param>
        /// <param name="volume">風量</param>
        /// <param name="boxs">移動禁止格納棚</param>
        /// <param name="volumes">辺の風量設定値</param>
        /// <param name="exists">重複処理防止用の辺集合</param>
        private void Calc_SetVolumeFromParent(ContainerNode edge, double volume, ContainerNodeCollection boxs, CalcVolumes volumes, ContainerNodeCollection exists)
        {
            // edgeはnullになる場合がある
            Calc_SetVolumeFromParent(edge, volume, boxs, volumes, exists, edge);
        }

        /// <summary>
        /// 辺から接続する他の辺に再帰的に風量を設定する
        /// </summary>
        /// <param name="edge">起点辺</param>
        /// <param name="volume">風量</param>
        /// <param name="boxs">移動禁止格納棚</param>
        /// <param name="volumes">辺の風量設定値</param>
        protected void Calc_SetVolumeFromParent(ContainerNode edge, double volume, ContainerNodeCollection boxs, CalcVolumes volumes)
        {
            // Starts the recursive walk with edge as its own starting edge. For a wedge node, the
            // body route node from GetWedgeParentRouteNode is put in the visited set first, so the
            // walk cannot step from the wedge back into the body edge. For other edges the set
            // starts empty. The caller's boxs is used as it is, so any node listed there is never
            // entered.
            ContainerNode orgEdge;
            var nodeCollection = new ContainerNodeCollection();
            if (edge.IsWedgeNode())
            {
                // ダクト・楔ノード
                orgEdge = edge.GetWedgeParentRouteNode(); // 除外対象を本体辺にする
                if (orgEdge != null)
                {
                    nodeCollection.Add(orgEdge);
                }
            }
            Calc_SetVolumeFromParent(edge, volume, boxs, volumes, nodeCollection, edge);
        }
        
        /// <summary>
        /// 入力流量値・入力風量値の逆方向設定
        /// </summary>
        /// <param name="edge">逆方向に設定する辺</param>
        /// <param name="nextNode">逆方向に設定する辺に繋がる方向</param>
        /// <param name="ductMode">ダクト計算モードの場合true</param>
        /// <param name="volume">新風量</param>
        /// <param name="inputVolumes">入力流量値・入力風量値</param>
        protected void Calc_SetInputVolume(ContainerNode edge, ContainerNode nextNode,
            bool ductMode, double volume, Dictionary<uint, double> inputVolumes)
        {
            // Only a route edge without wedge nodes starts a back-propagation. For anything else,
            // or when nextNode is null, nothing is written.
            if (null != edge && edge.IsRoute() && !edge.HaveWedgeNode())
            {
                if (null != nextNode)
                {
                    // The walk goes node by node from nextNode, away from edge. exists stops it if
                    // the path comes back to a node it has already passed.
                    var exists = new ContainerNodeCollection();
                    var next = nextNode;
                    var before = edge;
                    while (!exists.Contains(next))
                    {
                        // 風量計算の対象とならない要素である場合は探査を終了する
                        if (!next.IsRoute())
                        {
                            // In duct mode a non-route node ends the walk unless it passes as a
                            // plain part. A flexible bend always passes; any other node must be a
                            // non-junction, straight, non-wedge node that
                            // Container.IsCutLengthNode accepts.
                            if (ductMode)
                            {
                                if (!next.IsShapeFlexibleBendNode())
                                {
                                    // ダクト黃の場合は、割現でのみ該当なので辺と割現以外の結合ノードは対象外
                                    if (next.IsJunction()
                                        || !next.IsStraightNode()
                                        || next.IsWedgeNode()
                                        || !Container.IsCutLengthNode(database, next))
                                    {
                                        // ここで楔以外のダクト・黕を終了する
                                        break;
                                    }
                                }
                            }
                            else
                            {
                                // In the other mode a bend passes when its entity reports
                                // IsPipeBend. Any other non-route node must be a non-junction,
                                // straight, non-wedge joint.
                                bool isPipeBend = false;
                                if (next.IsBendNode())
                                {
                                    FacilityEntity entity = FindEntity(next.ID) as FacilityEntity;
                                    // 蛇腹ノードは探索対象とし、蛇腹ノードの入力風量値・入力流量値の設定対象とする
                                    isPipeBend = null != entity && entity.IsPipeBend();
                                }
                                if (!isPipeBend && (next.IsJunction() || !next.IsStraightNode() || next.IsWedgeNode() || !next.IsJoint()))
                                {
                                    // ここで楔以外のITtunn辺を終了する
                                    break;
                                }
                            }
                        }
                        // up_edge is the neighbour on the far side of next as seen from before, so
                        // the walk keeps to one direction.
                        var up_edge = next.GetNodeToBranchingNodeOfOtherNodeSide(before);

                        // 風量を更新する(main.cc533行のINPUT項目変更ライン)
                        if (next.ID != 0u)
                        {
                            // Only nodes with a nonzero ID and at least two connections are
                            // written. A node gets the volume when up_edge exists and does not
                            // have exactly one connection, and 0 otherwise. Example: volume 200 on
                            // a chain whose far end has a single connection gives 200 to the inner
                            // nodes and 0 to the last node before that end.
                            if (next.NodeCount >= 2)
                            {
                                if (null != up_edge && up_edge.NodeCount != 1)
                                {
                                    inputVolumes[next.ID] = volume;
                                }
                                else
                                {
                                    inputVolumes[next.ID] = 0;
                                }
                            }
                        }

                        // A route node that carries wedge nodes has already been written here, and
                        // it ends the walk.
                        if (next.IsRoute() && next.HaveWedgeNode())
                        {
                            // ダクト・蛇腹形状場合は楔でストップする
                            break;
                        }
                        exists.Add(next);
                        before = next;
                        next = up_edge;
                        if (null == up_edge)
                        {
                            break;
                        }
                    }
                    // 最適化による余計なfinalizeを防ぐ
                    GC.KeepAlive(this);
                }
                else
                {
                    // 最適化による余計なfinalizeを防ぐ
                    GC.KeepAlive(this);
                }
            }
            else
            {
                // 最適化による余計なfinalizeを防ぐ
                GC.KeepAlive(this);
            }
        }

        /// <summary>
        /// 閉塞のないチャンバー槽かどうかを判定する
        /// </summary>
        /// <param name="entity"></param>
        /// <returns></returns>
        protected bool Calc_IsNoDivideChamber(DbEntity entity)
        {
            // 最適化による余計なfinalizeを防ぐ
            GC.KeepAlive(this);
            // Returns true only for a Chamber whose DivideSimulation is off; null or any other
            // entity type gives false.
            Chamber chamber = entity as Chamber;
            if (null == chamber)
            {
                return false;
            }
            return !chamber.DivideSimulation;
        }


        /// <summary>
        /// 公称風量がゼロの場合、下流の走査を行いノードで決まる公称風量値を取得する
        /// </summary>
        /// <param name="ductMode">対象計算モード</param>
        /// <param name="node"></param>
        /// <param name="boxs"></param>
        /// <returns></returns>
        private double Calc_GetBlankVolume(bool ductMode, ContainerNode node, ContainerNodeCollection boxs)
        {
            // Looks for a nominal volume by climbing Parent links from node. The first nonzero-ID,
            // non-wedge node whose FacilityEntity has a positive AirVolumeInput (duct mode) or
            // FlowVolumeInput (other mode) supplies the result. Every other outcome gives 0: a
            // null node, a node seen twice or listed in boxs, a junction, a wedge, a missing
            // Parent, or a Parent that is not a simple two-connection pass-through.
            ContainerNode next = node;
            double returnVolume = 0;
            if (null != node)
            {
                // This dictionary serves as a set of visited nodes and guards against a cycle in
                // the Parent links.
                Dictionary<ContainerNode, ContainerNode> inputedNodes = new Dictionary<ContainerNode, ContainerNode>();
                while (true)
                {
                    if (inputedNodes.ContainsKey(next))
                    {
                        break;
                    }
                    else if (boxs.Contains(next))
                    {
                        break;
                    }
                    inputedNodes[next] = next;

                    // 公称風量指定がある場合、その値を使用する
                    ContainerNode lastNode = next;
                    if (next.ID != 0u && !next.IsWedgeNode())
                    {
                        FacilityEntity entity = FindEntity(next.ID) as FacilityEntity;
                        if (null != entity)
                        {
                            if (ductMode)
                            {
                                returnVolume = entity.AirVolumeInput;
                            }
                            else
                            {
                                returnVolume = entity.FlowVolumeInput;

                            }
                            // A value of 0 or below is not accepted, and the checks below decide
                            // whether the climb goes on.
                            if (returnVolume > 0)
                            {
                                return returnVolume;
                            }
                        }
                    }

                    // 下流の辺を探索する
                    // チャンバーやボックスなどの005の走査を抑止するべきポイント　
                    // チャンバー等の分岐・合流ノードに入った場合は後続探索を行わない
                    if (next.Movement.IsJunction())
                    {
                        // A junction or a wedge ends the climb with 0, even after its own nominal
                        // value has been checked.
                        return 0;
                    }
                    else if (next.IsWedgeNode())
                    {
                        return 0;
                    }
                    
                    next = next.Parent;
                    if (null == next)
                    {
                        break;
                    }
                    // The climb continues only when the Parent has exactly two connections and
                    // lastNode sits on its port 1 or 2. Example: a Parent with three connections
                    // returns 0 at once.
                    if (next.NodeCount == 2 && (next.GetPortNo(lastNode) == 1 || next.GetPortNo(lastNode) == 2))
                    {
                        continue;
                    }
                    return 0;
                }
            }
            // 最適化による余計なfinalizeを防ぐ
            GC.KeepAlive(this);
            return 0.0;
        }

        /// <summary>
        /// 辺から下部へ風量を設定する
        /// </summary>
        /// <param name="ductMode">ダクトモードならtrue、ITトンネルならfalse</param>
        /// <param name="edges"></param>
        /// <param name="edgeVolumes"></param>
        /// <param name="volumes">辺の風量設定値</param>
        /// <param name="inputVolumes">入力流量値・入力風量値</param>
        /// <param name="skipInputVolumeUpdate">入力風量更新をスキップする場合にtrue</param>
        private void Calc_SetVolumeFromBranch(bool ductMode, List<ContainerNode> edges, Dictionary<ContainerNode, double> edgeVolumes, CalcVolumes volumes, Dictionary<uint, double> inputVolumes, bool skipInputVolumeUpdate)
        {
            double volume;
            // Runs the same sequence as the list form of Calc_SetVolumeFromParent, with two
            // differences: input values are written back from the edge through its Parent, and the
            // volume is spread with the four-argument Calc_SetVolume.
            foreach (var edge in edges)
            {
                volume = 0.0;
                // An edge missing from edgeVolumes gets 0. When skipInputVolumeUpdate is set, as
                // Calc_SetVolumeFromParentEdge does, that 0 still overwrites its input value, but
                // no back-propagation or blank-volume search follows.
                if (edgeVolumes.ContainsKey(edge))
                {
                    volume = edgeVolumes[edge];
                }

                // 入力データが上から順に指定された場合、下の辺の入力流量値・入力風量値のクリアには0を使用する
                inputVolumes[edge.ID] = volume;
                if (!skipInputVolumeUpdate)
                {
                    Calc_SetInputVolume(edge, edge.Parent, ductMode, volume, inputVolumes);
                }
                // A fresh, empty collection is passed as boxs to Calc_SetVolume, and later as the
                // blocked set of Calc_GetBlankVolume.
                ContainerNodeCollection exists = new ContainerNodeCollection();
                // edgeはnullになる場合がある
                Calc_SetVolume(edge, volume, exists, volumes);
                // 公称風量がゼロのダクト本体への分岐ダクト・蛇腹の場合、下流の何処かから補充する
                if (!skipInputVolumeUpdate)
                {
                    if (volume == 0.0)
                    {
                        // A zero edge takes the nominal volume found up its Parent chain. A
                        // positive result becomes its input value if none is set, is written back
                        // on the Parent side, and is spread again.
                        volume = Calc_GetBlankVolume(ductMode, edge, exists);
                        if (volume > 0.0)
                        {
                            if (inputVolumes[edge.ID] <= 0.0)
                            {
                                // 最終の計算結果に表示させる場合は入力風量を設定する
                                inputVolumes[edge.ID] = volume;
                            }
                            Calc_SetInputVolume(edge, edge.Parent, ductMode, volume, inputVolumes);
                            Calc_SetVolume(edge, volume, exists, volumes);

                            // For a junction, non-null branches whose Parent is not this
                            // edge are given the same found volume as well.
                            if (edge.Movement.IsJunction())
                            {
                                if (edge.BranchNodeCount > 0)
                                {
                                    for (var i = 0; i < edge.BranchNodeCount; i++)
                                    {
                                        if (null != edge.get_Branch(i) && !object.ReferenceEquals(edge.get_Branch(i).Parent, edge))
                                        {
                                            Calc_SetVolume(edge.get_Branch(i), volume, exists, volumes);
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
            // 最適化による余計なfinalizeを防ぐ
            GC.KeepAlive(this);
        }

        /// <summary>
        /// 辺から下部へ風量を設定する
        /// </summary>
        /// <param name="ductMode">ダクトモードならtrue、ITトンネルならfalse</param>
        /// <param name="parentEdges">親辺</param>
        /// <param name="edges">辺</param>
        /// <param name="edgeVolumes">辺の風量値</param>
        /// <param name="volumes">辺の風量設定値</param>
        /// <param name="inputVolumes">入力流量値・入力風量値</param>
        private void Calc_SetVolumeFromParentEdge(bool ductMode, List<ContainerNode> parentEdges, List<ContainerNode> edges, Dictionary<ContainerNode, double> edgeVolumes, CalcVolumes volumes, Dictionary<uint, double> inputVolumes)
        {
            double volume;
            ContainerNode edge, edge2, edge_m;
            ContainerNodeCollection otherEdges;
            // echkLists holds the IDs already given a volume in this call, across all parent
            // edges. It keeps both the chain walk and the branch scan from overwriting them.
            HashSet<uint> echkLists = new HashSet<uint>();
            int i;
            ContainerNode edge3;
            Container cont;
            // Each parent edge with a nonzero entered volume, an entity and a container is handled
            // once. Its volume is written as both input and result, then carried along the one-way
            // chain that starts at get_Branch(0).
            foreach (var node in parentEdges)
            {
                edge = node;
                // 入力風量値が設定された辺の処理
                if (!edgeVolumes.ContainsKey(edge))
                {
                    // 入力風量値の設定なし
                    continue;
                }

                if (echkLists.Contains(edge.ID))
                {
                    // 処理済み
                    continue;
                }

                // Parent edges without a FacilityEntity or a container are skipped, because cont
                // is needed later to fetch the routes beyond the branch point.
                FacilityEntity etval = FindEntity(edge.ID) as FacilityEntity;
                if (null == etval)
                {
                    continue;
                }

                cont = etval.GetContainer();
                if (null == cont)
                {
                    continue;
                }

                volume = edgeVolumes[edge];
                // A zero entry means no input, and the edge is skipped entirely.
                if (volume == 0.0)
                {
                    continue;
                }

                inputVolumes[edge.ID] = volume;
                // Here volumes is written directly by ID, without the starting-edge tag that the
                // recursive walk passes to volumes.Add.
                volumes[edge.ID] = volume;
                echkLists.Add(edge.ID);

                edge2 = edge.get_Branch(0);
                edge_m = edge;
                // エッジから順次風量を設定する
                while (null != edge2)
                {
                    // The chain walk takes only two-connection nodes that are not yet handled. On
                    // exit, edge2 is where it stopped (a branch point, a handled node, a dividing
                    // junction, or null) and edge_m is the node just before it.
                    if (edge2.NodeCount != 2 || echkLists.Contains(edge2.ID))
                    {
                        // 合流・分岐閉塞を含む場を検知した場合と、処理済みの場合は処理を終了
                        break;
                    }

                    // ダクトは分岐・直管・直管・分岐・直管・直管
                    // ITトンネルは　曲直曲直曲を設定対象とする
                    // 木構造なので一本道の設定
                    if (edge2.ID != 0u)
                    {
                        volumes[edge2.ID] = volume;
                        echkLists.Add(edge2.ID);
                    }

                    // 風量を疎通する可能性がない(通常::チャンバー槽)は終了する
                    if (edge2.Movement.IsJunction())
                    {
                        Chamber cham = FindEntity(edge2.ID) as Chamber;

                        // A junction stops the chain unless it is a chamber with DivideSimulation
                        // off; either way, it has already received the volume.
                        if (null == cham || cham.DivideSimulation)
                        {
                            break;
                        }
                    }
                    var tempNode = edge2;
                    // Passing the previous node to GetNodeToBranchingNodeOfOtherNodeSide keeps the
                    // walk moving the same way along the chain.
                    edge2 = edge2.GetNodeToBranchingNodeOfOtherNodeSide(edge_m);
                    edge_m = tempNode;
                }

                // 別ルートからの風量設定
                double totalVolume = volume;

                // totalVolume starts at this parent edge's volume and grows by each neighbouring
                // run that reaches another parent edge with its own input. otherEdges collects the
                // neighbours of edge2 that are left to share the rest.
                otherEdges = new ContainerNodeCollection();
                if (null != edge2)
                {
                    for (i = 0; i < edge2.NodeCount; i++)
                    {
                        edge3 = edge2.get_Node(i);
                        // Handled neighbours and the node the chain came from are skipped.
                        if (echkLists.Contains(edge3.ID))
                        {
                            // 処理済み
                            continue;
                        }

                        if (Object.ReferenceEquals(edge3, edge_m))
                        {
                            // 走査元は除外
                            continue;
                        }

                        // ダクトの風洞をフランジ接続で切り分けた場合の処理
                        if (edge3.IsWedgeNode())
                        {
                            // A wedge neighbour is skipped when it is the main node of its branch
                            // route node's Parent.
                            ContainerNode wedge_node = edge3.GetWedgeBranchRouteNode(); // ユニーク分割された辺の取得
                            if (wedge_node != null && null != wedge_node.Parent && object.ReferenceEquals(wedge_node.Parent.GetMainNode(), edge3))
                            {
                                // 通常は、親側から全て探索するはずなので、処理しなくてよい
                                continue;
                            }
                        }
                        else
                        {
                            // A non-wedge neighbour is skipped when its Parent is edge2.
                            if (Object.ReferenceEquals(edge3.Parent, edge2))
                            {
                                // 走査辺の親が自分はスキップ
                                continue;
                            }
                        }
                        // 分割された辺の場合は、取得
                        List<ContainerNode> nextEdges;
                        // The run of nodes from the neighbour is fetched with GetNodes_ToBunki
                        // when edge2 is a route and the neighbour is not a wedge. Otherwise it is
                        // fetched with GetNodes_BunkiToBunki from edge2's route node at the same
                        // index, skipping a null route node.
                        if (edge2.IsRoute() && !edge3.IsWedgeNode())
                        {
                            nextEdges = cont.GetNodes_ToBunki(edge3, edge2);
                        }
                        else
                        {
                            if (null == edge2.GetRouteNode(i))
                            {
                                continue;
                            }
                            nextEdges = cont.GetNodes_BunkiToBunki(edge2.GetRouteNode(i));
                        }

                        // The run needs at least two nodes, since its last two entries are both
                        // read. If either of them is a parent edge, the run takes the entered
                        // volume of whichever end has one, trying the last entry first.
                        if (nextEdges.Count > 1)
                        {
                            if (parentEdges.Contains(nextEdges[nextEdges.Count - 1]) || parentEdges.Contains(nextEdges[nextEdges.Count - 2]))
                            {
                                // 切り分け中に親(入力風量値が設定された辺)の配下の辺を検知した場合
                                // 取得した辺から、さらに風量を設定する辺を取得する
                                volume = 0.0;
                                if (edgeVolumes.ContainsKey(nextEdges[nextEdges.Count - 1]))
                                {
                                    volume = edgeVolumes[nextEdges[nextEdges.Count - 1]];
                                }
                                else if (edgeVolumes.ContainsKey(nextEdges[nextEdges.Count - 2]))
                                {
                                    volume = edgeVolumes[nextEdges[nextEdges.Count - 2]];
                                }

                                // volume stays zero when neither end edge has an input, so
                                // nothing is added in that case.
                                if (volume != 0.0)
                                {
                                    // 入力風量が指定されている場合で、その値が0の場合は風量の入力なし
                                    totalVolume += volume;
                                    // A nonzero value is added to totalVolume and written to every
                                    // unhandled, nonzero-ID node of the run except edge2, and the
                                    // neighbour is not put in otherEdges. Example: a parent volume
                                    // of 500 and one such run with 200 give totalVolume 700.
                                    foreach (var nextEdge in nextEdges)
                                    {
                                        if (!echkLists.Contains(nextEdge.ID) && nextEdge.ID != 0 && !Object.ReferenceEquals(nextEdge, edge2))
                                        {
                                            volumes[nextEdge.ID] = volume;
                                            echkLists.Add(nextEdge.ID);
                                        }
                                    }
                                    continue;
                                }
                            }
                        }
                        // 自動分配情報からさらに、新たに設定し直す。ここまではいった場合は、上で設定した風量は無効になる。
                        otherEdges.Add(edge3);
                    }
                }

                // The rest is split over otherEdges only at a branch point that
                // Calc_IsAutoDistributeVolume accepts. A neighbour gets a share only while volumes
                // already holds a value for edge2's ID, which serves as the base volume.
                if (null != edge2 && Calc_IsAutoDistributeVolume(edge2))
                {
                    // 自動再分配
                    // 分岐数の本数を取得(全ルートを含む物を取得)
                    // 風量値から、他に設定された風量値を引く

                    var param = new ValleLia.Entities.Facility.GetRouteArg
                    {
                        UpperFlag = false,
                        LowerFlag = true,
                        JunctionFlag = true,
                        AddInpreMachine = true,
                        BoxFlag = true
                    };

                    foreach (ContainerNode otherEdge in otherEdges)
                    {
                        edge = otherEdge;
                        double baseVolume = 0.0;
                        if (volumes.ContainsKey(edge2.ID))
                        {
                            baseVolume = volumes[edge2.ID]; // 分岐値
                            var tempEdges = new List<ContainerNode>();
                            ContainerNodeCollection passedEdges = null;
                            // Each neighbour's downstream nodes, as returned by
                            // GetNodesWithParameter with the flags in param, are set to 0 in
                            // volumes first. For a wedge, the search starts from its branch route
                            // node and the wedge itself is added.
                            if (!edge.IsWedgeNode())
                            {
                                passedEdges = cont.GetNodesWithParameter(param, edge);
                            }
                            else
                            {
                                passedEdges = cont.GetNodesWithParameter(param, edge.GetWedgeBranchRouteNode());
                                // 連続する蛇腹の場合はascensionで辺取得されない。。。
                                passedEdges.Add(edge);
                            }
                            foreach (ContainerNode tempNode in passedEdges)
                            {
                                edge3 = tempNode;
                                if (edge3.ID != 0u)
                                {
                                    volumes[edge3.ID] = 0.0;
                                }
                                // Of those nodes, only members of edges, plus the neighbour
                                // itself, are re-run below.
                                if (edges.Contains(edge3))
                                {
                                    tempEdges.Add(edge3);
                                }
                            }

                            if (!tempEdges.Contains(edge)) {
                                tempEdges.Add(edge);

                            }
                            // 分岐とその配下の辺に風量を入力してみる
                            // 入力風量値が0以下の場合は、風量のクリア
                            ContainerNode edge_m2 = null;
                            double db = 0.0;
                            // The neighbour's own edgeVolumes entry is saved so it can be put back
                            // after the temporary share.
                            if (!edgeVolumes.ContainsKey(edge))
                            {
                                edge_m2 = edge;
                            }
                            else
                            {
                                db = edgeVolumes[edge];
                            }

                            // Share = (base volume - totalVolume) / number of otherEdges. Example:
                            // edge2 holds 900, totalVolume is 300 and two neighbours remain, so
                            // each gets (900 - 300) / 2 = 300.
                            edgeVolumes[edge] = ((baseVolume - totalVolume) / otherEdges.Count);

                            // With skipInputVolumeUpdate true, Calc_SetVolumeFromBranch writes
                            // input values and spreads volumes for the selected edges, but does no
                            // back-propagation or blank-volume search. Selected edges other than
                            // the neighbour use their own edgeVolumes entries, or 0.
                            Calc_SetVolumeFromBranch(ductMode, tempEdges, edgeVolumes, volumes, inputVolumes, true);

                            // Afterwards the entry is restored. If it did not exist, it is removed
                            // and the share stays only in volumes and inputVolumes; otherwise the
                            // saved value is put back in both edgeVolumes and inputVolumes.
                            if (null != edge_m2)
                            {
                                edgeVolumes.Remove(edge_m2);
                            }
                            else
                            {
                                edgeVolumes[edge] = db;
                                inputVolumes[edge.ID] = db;
                            }
                        }
                    }
                }
            }
            // 最適化による余計なfinalizeを防ぐ
            GC.KeepAlive(this);
        }
    }
}
