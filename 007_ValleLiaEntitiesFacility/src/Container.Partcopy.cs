/*
 * Rewires copied nodes and assigns connection port numbers when parts of a facility drawing are
 * copied or replaced. PartCopyExchangeNodeLink points each copied node's links at the other copies
 * through an original-to-copy dictionary and adds new end junctions where a copied route has lost
 * a neighbour. Three methods then give a junction node's routes port numbers on a target facility
 * entity. One clears ports on routes that lead to modules. One matches by nearest point and
 * vector. One groups routes by pipe, duct or electric kind and by purpose before matching, then
 * gives leftover ports to leftover routes. The two matching methods zero the junction's port
 * numbers and call fent.SetConnectEnd(true) before they open each assigned port with
 * SetConnectEnd(no, false). GetRouteAndConnectItemNos and SetPortNoAndConnectEndforNearItem are
 * the nearest-match helpers that the grouped method calls repeatedly.
 */
using System;
using System.Linq;
using System.Collections.Generic;

using ValleLia.Math;
using ValleLia.Primitives;
using ValleLia.Shading;
using ValleLia.Drawing;
using ValleLia.Databases;

using ValleLia.Tools;
using static ValleLia.Application;

using ValleLia.Forms;
using ValleLia.Forms.Controls;
using System.Drawing;

using ValleLia.Entities.FacilityItems;
using System.Windows.Forms;


using ValleLia.Entities;
using ValleLia.Entities.Facility;
using static ValleLia.Entities.Facility.Purpose;

namespace ValleLia.Entities.Facility
{
    /// <summary>
    /// コンテナー「Container.Collection」
    /// クラス（配管施設図面）
    /// </summary>
    public partial class Container : SystemEntity, IMove, IFireCompartmentRoute
    {

        /// <summary>
        /// パーツ複写のノード結合 設定方法
        /// （ノードの接続設定を行う）
        /// </summary>
        /// <param name="dictionary">パーツ複写エンティティに使用されているノード辞書（関連付)</param>
        /// <param name="newNodes">新設エンティティのノードリスト</param>
        private void PartCopyExchangeNodeLink(Dictionary<ContainerNode, ContainerNode> dictionary,
                                                List<ContainerNode> newNodes)
        {
            // Both arguments must be non-null, or the method does nothing. Each key is an original
            // node and its value is that node's copy. newNodes is the caller's list and receives
            // any junctions created here.
            if (dictionary != null && newNodes != null)
            {
                foreach (var key in dictionary.Keys)
                {
                    var node = dictionary[key];   //　複写ノード
                    // The whole dictionary is passed so the copy's parent and branch references
                    // can be swapped for their copied counterparts. The comparison below then
                    // detects links the copy did not keep.
                    node.SetNodes(dictionary);  //　関連ノードの入れ替え
                    // If the copy has fewer parent plus branch links than its original, it has
                    // lost a connection. For example, an original with 1 parent and 2 branches has
                    // 3 links; a copy left with 1 + 1 = 2 gets the rebuild flag.
                    if (key.ParentNodeCount + key.BranchNodeCount
                        > node.ParentNodeCount + node.BranchNodeCount)
                    {
                        // RemakeShape marks the copy so its shape is regenerated for the changed
                        // connection count.
                        node.FlagOr = ContainerNode.WorkFlag.RemakeShape;
                    }
                    // Only route nodes, which have a line through Movement.GetLine, receive new
                    // end junctions. Other nodes only go through the link-count check above.
                    if (node.IsRoute())
                    {
                        //　親接続がない場合（新規のジャンクションを生成する）
                        if (node.Parent == null)
                        {
                            // A route copy with no parent gets a new node at its line's start
                            // point S. The new node has the same purpose and parts subset, and it
                            // becomes the parent because the copy is added as its branch.
                            node.FlagOr = ContainerNode.WorkFlag.RemakeShape;
                            var line = node.Movement.GetLine();
                            var newNode = CreateNode(node.PurposeID, node.PartsSubSetID, line.S);
                            newNodes.Add(newNode);
                            newNode.AddBranch(node);
                        }
                        //　子接続がない場合（新規のジャンクションを生成する）
                        if (node.get_Branch(0) == null)
                        {
                            // Only the first branch slot is tested. When it is empty, a new node
                            // is made at the line's end point E and hung under the copy as its
                            // branch. The order mirrors the parent case, so the route keeps S-to-E
                            // direction.
                            node.FlagOr = ContainerNode.WorkFlag.RemakeShape;
                            var line = node.Movement.GetLine();
                            var newNode = CreateNode(node.PurposeID, node.PartsSubSetID, line.E);
                            newNodes.Add(newNode);
                            node.AddBranch(newNode);
                        }
                    }
                }
                GC.KeepAlive(this);
            }
        }

        /// <summary>
        /// パーツ複写のノードポート番号のクリア
        /// （モジュールに繋がるルートのポート番号をクリアする）
        /// </summary>
        /// <param name="junctionNode">ジャンクションノード（複写基本）</param>
        /// <param name="fent">設備エンティティ（複写先）</param>
        /// <returns>常に真</returns>
        private bool ReplacementPartClearPortNoByModule(ContainerNode junctionNode, FacilityEntity fent)
        {
            // Walks every link of the junction, parents first and then branches, by combined
            // index. Each index yields the node list from the junction toward that route.
            for (int i = 0; i < junctionNode.ParentNodeCount + junctionNode.BranchNodeCount; i++)
            {
                var routeNodes = junctionNode.GetNodesToRouteNode(i);
                // Lists with fewer than two nodes are skipped, because the code reads both
                // routeNodes[0] and routeNodes[1].
                if (routeNodes != null && routeNodes.Count > 1)
                {
                    // The junction's port number toward the route's first node. A value of zero or
                    // less means no port is assigned, so there is nothing to clear.
                    short portNo = (short)junctionNode.GetPortNo(routeNodes[1]);
                    if (portNo > 0)
                    {
                        //　ルートの両端の接続ポイントを確認する
                        short startPortNo = (short)routeNodes[0].GetPortNo(routeNodes[1]);
                        // Looks up the chained item on each side of the first link, each found
                        // through the port that node uses toward the other. If both exist and
                        // their points are near each other, the link counts as physically joined
                        // and the route is left alone.
                        var startItem = GetChainedItem(routeNodes[0].ID, startPortNo);
                        short endPortNo = (short)routeNodes[1].GetPortNo(routeNodes[0]);
                        var endItem = GetChainedItem(routeNodes[1].ID, endPortNo);
                        if (startItem == null || endItem == null || !startItem.Point.IsNear(endItem.Point))
                        {
                            bool isModule = false;
                            var otherNodes = new List<ContainerNode>();
                            // Collects the main-road nodes on the far side of routeNodes[1], away
                            // from the junction, as the first set to test for modules.
                            var mainNodes = routeNodes[1].GetNodes_MainRoadNodeWithBranchingNodeOfOtherNodeSide(junctionNode);
                            for (int j = 0; j < mainNodes.Count; j++)
                            {
                                // The first module node found ends the search. Nodes after it, and
                                // any branching expansion, are not examined.
                                if (IsModuleNode(mainNodes[j]))
                                {
                                    isModule = true;
                                    break;
                                }
                                //　分岐先の本線ノードも探索対象にする
                                if (!mainNodes[j].IsRoute() && mainNodes[j].IsMainNode())
                                {
                                    for (int k = 0; k < mainNodes[j].ParentNodeCount + mainNodes[j].BranchNodeCount; k++)
                                    {
                                        var branchRoute = mainNodes[j].GetNodesToRouteNode(k);
                                        if (branchRoute != null && branchRoute.Count > 1
                                            && !routeNodes.Contains(branchRoute[branchRoute.Count - 1]))
                                        {
                                            otherNodes.AddRange(branchRoute[1].GetNodes_MainRoadNodeWithBranchingNodeOfOtherNodeSide(mainNodes[j]));
                                        }
                                    }
                                }
                            }
                            // The branch-side nodes are tested only when the direct main road had
                            // no module.
                            if (!isModule)
                            {
                                for (int j = 0; j < otherNodes.Count; j++)
                                {
                                    if (IsModuleNode(otherNodes[j]))
                                    {
                                        isModule = true;
                                        break;
                                    }
                                }
                            }
                            //　モジュールに繋がる場合、ポート番号をクリアして塞ぐ
                            if (isModule)
                            {
                                // Closes the port on the target entity and removes the number from
                                // the junction. If it is the parent port, the parent slot is
                                // zeroed. Otherwise the branch slot that FindBranchIndex reports
                                // is zeroed, after its index is checked against the branch count.
                                fent.SetConnectEnd(portNo, true);
                                if (junctionNode.PortNo.Parent == portNo)
                                {
                                    junctionNode.PortNo.Parent = 0;
                                }
                                else
                                {
                                    int index = junctionNode.PortNo.FindBranchIndex(portNo);
                                    if (index >= 0 && index < junctionNode.PortNo.Branches.Count)
                                    {
                                        junctionNode.PortNo[index] = 0;
                                    }
                                }
                            }
                        }
                    }
                }
            }
            GC.KeepAlive(this);
            // The result is always true, so the caller cannot tell whether any port was cleared.
            return true;
        }

        /// <summary>
        /// パーツ複写のノードポート番号の設定
        /// （まずはポイントのみで近いルートを探して設定し
        /// さらに探索はモジュールの作成位置により、方向ベクトルは確認する）
        /// </summary>
        /// <param name="junctionNode">ジャンクションノード（複写基本）</param>
        /// <param name="fent">設備エンティティ（複写先）</param>
        /// <returns>接続成立・不成立（有：真、無：偽）</returns>
        private bool ReplacementPartSetPortNo_OnlyPointCheck(ContainerNode junctionNode, FacilityEntity fent)
        {
            // A null junction or entity returns false at the end. Every other path returns true,
            // even when no port ends up assigned.
            if (junctionNode != null && fent != null)
            {
                //　対象エンティティに、チェーンド（接続）がないなら作成しておく
                var ciDictionary = fent.ChainedItems;
                // When the entity has no chained items, a new ChainedItems is used locally. It is
                // not stored back on fent.
                if (ciDictionary == null)
                {
                    ciDictionary = new ChainedItems();
                }
                //　ポートナンバーの設置エリアがない場合は抜ける
                if (junctionNode.PortNo == null)
                {
                    GC.KeepAlive(this);
                    return false;
                }
                List<short> copyPorts = new List<short>();

                //　コピーパーツのポートナンバー
                copyPorts.Add(junctionNode.PortNo.Parent);
                //　ブランチがある場合
                if (junctionNode.PortNo.Branches.Count > 0)
                {
                    //　コピーパーツのポートナンバー
                    for (int i = 0; i < junctionNode.PortNo.Branches.Count; i++)
                    {
                        copyPorts.Add(junctionNode.PortNo[i]);
                    }
                }
                // ポートナンバーのクリア（検索で掛からないように先にリセットする）
                if (junctionNode.PortNo != null)
                {
                    // The parent slot and every branch slot are zeroed first. Only matches found
                    // below put numbers back, so the junction starts this pass with no ports.
                    junctionNode.PortNo.Parent = 0;
                    if (junctionNode.PortNo.Branches.Count > 0)
                    {
                        for (int i = 0; i < junctionNode.PortNo.Branches.Count; i++)
                        {
                            junctionNode.PortNo[i] = 0;
                        }
                    }
                }
                //　塞ぎドキュメントを初期化
                fent.SetConnectEnd(true);
                //　ジャンクションノードからポートナンバーの探索（チェック）
                var nodes = new List<List<ContainerNode>>();
                // Route lists for all links are gathered before matching, so the SetPortNo calls
                // below do not affect which routes are visited.
                for (int i = 0; i < junctionNode.ParentNodeCount + junctionNode.BranchNodeCount; i++)
                {
                    nodes.Add(junctionNode.GetNodesToRouteNode(i));
                }
                //　リストの全てをチェックする
                Dictionary<short, ContainerNode> newPorts = new Dictionary<short, ContainerNode>();
                // Each route is matched on its own. bNode is the tip of the route and rNode is the
                // node right after the junction; rNode is where the port is set.
                for (int i = 0; i < nodes.Count; i++)
                {
                    var routeNodes = nodes[i];
                    if (routeNodes != null && routeNodes.Count > 1)
                    {
                        //　ラストが枝の先っちょ
                        ContainerNode bNode = routeNodes[routeNodes.Count - 1];
                        //　1　―→　BranchNodeの後続ルートノード（ジャンクションのベクトルとは逆ベクトルのルートノード）
                        ContainerNode rNode = routeNodes[1];

                        //　対象ノードが属する設備エンティティのPurpose情報を取得
                        Purpose basePurpose = FindEntity(bNode.PurposeID) as Purpose;

                        // The route's purpose comes from bNode's PurposeID. A missing or
                        // non-Purpose entity, or a purpose with no category, leaves that route
                        // without a port.
                        if (basePurpose != null)
                        {
                            //　目的の分類がない場合、コピーをキャンセルする
                            PurposeCategory basePC = Application.PurposeList.GetPurposeCategory(basePurpose.PurposeType);
                            if (basePC != null)
                            {
                                ChainedItem nIt = null;

                                double utmp = 0;
                                // Scans every chained item of the entity and keeps the nearest
                                // acceptable one. An item is accepted only when IsParallel returns
                                // true for its vector against the junction's vector toward bNode
                                // and leaves the ref flag false, and when its purpose category has
                                // the same Kind as the route's.
                                foreach (ChainedItem ci in ciDictionary.Values)
                                {
                                    var bptVector = junctionNode.GetVectorOfRouteNodeSide(bNode);
                                    bool parallel = false;

                                    if (ci.Vector.IsParallel(bptVector, ref parallel) && !parallel)
                                    {
                                        //　チェック
                                        string name = ci.PurposeName;
                                        var purposeCategory = Application.PurposeList.GetPurposeCategory(name);
                                        if (purposeCategory == null || purposeCategory.Kind != basePC.Kind)
                                        {
                                            continue;
                                        }
                                        //　ポイントチェック
                                        var checkPoint = rNode.Movement.OrignPoint;
                                        // Distance is measured from rNode's origin point. For a
                                        // route node it is the smaller distance from either end of
                                        // its line. For example, with S at x=0, E at x=10 and the
                                        // item at x=8, the distance is min(8, 2) = 2.
                                        double udist = checkPoint.Distance(ci.Point);
                                        //　ルートのポイントにより、最近位置を算出するようにできる
                                        if (rNode.IsRoute())
                                        {
                                            var line = rNode.Movement.GetLine();
                                            var dist = line.S.Distance(ci.Point);
                                            var dist2 = line.E.Distance(ci.Point);
                                            udist = System.Math.Min(dist, dist2);
                                        }

                                        // The first accepted item is always taken, because nIt is
                                        // null and utmp starts at 0. After that, only a strictly
                                        // smaller distance replaces it, so on a tie the earlier
                                        // item wins.
                                        if (nIt == null || udist < utmp)
                                        {
                                            utmp = udist;
                                            nIt = ci;
                                        }
                                    }
                                }
                                // newPorts lets each chained item number be used by one route
                                // only, and the first route to claim it keeps it. A later route
                                // whose nearest item is already taken gets no port; a
                                // second-nearest item is not tried.
                                if (nIt != null)
                                {
                                    //　新ポートナンバーの設定
                                    if (!newPorts.ContainsKey(nIt.No))
                                    {
                                        //　塞ぎドキュメント
                                        fent.SetConnectEnd(nIt.No, false);
                                        //　使用するポートナンバーにより新設
                                        short pno = nIt.No;
                                        // Records the item's number on the junction for the link
                                        // toward rNode, after reopening that port on the entity.
                                        junctionNode.SetPortNo(rNode, pno);
                                        newPorts[nIt.No] = rNode;
                                    }
                                }
                            }
                        }
                    }
                }
                GC.KeepAlive(this);
                return true;
            }
            return false;
        }

        /// <summary>
        /// パーツ複写のノードポート番号の設定
        /// </summary>
        /// <param name="junctionNode">親ノード</param>
        /// <param name="fent">設備エンティティ</param>
        /// <param name="isReplacementPortNo">差換と同時にポート番号を変更する場合、真</param>
        /// <returns>新設されたら真（新設予定は偽）</returns>
        private bool ReplacementPartSetPortNo(ContainerNode junctionNode, FacilityEntity fent, bool isReplacementPortNo)
        {
            // ret becomes true only when some port is opened on the entity. The returns at the end
            // report it.
            bool ret = false;
            if (junctionNode != null && fent != null)
            {
                //　新設でない場合、そのままポートナンバーを設定して抜ける
                if (!isReplacementPortNo)
                {
                    // When port numbers are not being replaced, the existing non-zero numbers are
                    // kept and only reopened on the entity. Zero slots are treated as unassigned
                    // and ignored.
                    if (junctionNode.PortNo != null)
                    {
                        if (junctionNode.PortNo.Parent != 0)
                        {
                            fent.SetConnectEnd(junctionNode.PortNo.Parent, false);
                            ret = true;
                        }
                        if (junctionNode.PortNo.Branches.Count > 0)
                        {
                            for (int i = 0; i < junctionNode.PortNo.Branches.Count; i++)
                            {
                                if (junctionNode.PortNo[i] != 0)
                                {
                                    fent.SetConnectEnd(junctionNode.PortNo[i], false);
                                    ret = true;
                                }
                            }
                        }
                    }
                    GC.KeepAlive(this);
                    return ret;
                }

                //　ポートナンバーは零とする
                if (junctionNode.PortNo != null)
                {
                    // In replace mode, every number on the junction is zeroed and the entity's
                    // ends reset, so all ports below are assigned from scratch.
                    junctionNode.PortNo.Parent = 0;
                    if (junctionNode.PortNo.Branches.Count > 0)
                    {
                        for (int i = 0; i < junctionNode.PortNo.Branches.Count; i++)
                        {
                            junctionNode.PortNo[i] = 0;
                        }
                    }
                }
                //　塞ぎドキュメント
                fent.SetConnectEnd(true);
                //　目的の種類で分類する
                //　配管、ダクト、電気に分類する
                var pipes = new Dictionary<string, List<ContainerNode>>();
                var ducts = new Dictionary<string, List<ContainerNode>>();
                var elects = new Dictionary<string, List<ContainerNode>>();
                //　コンテナーノードの分類
                for (int i = 0; i < junctionNode.ParentNodeCount + junctionNode.BranchNodeCount; i++)
                {
                    // Each route is classified by the facility entity owning its last node. The
                    // route goes into pipes if IsPipe, into ducts if IsDuct, and into elects
                    // otherwise, keyed by PurposeType. Routes with the same purpose type share one
                    // list. Routes whose entity or purpose is missing get no port.
                    var routeNodes = junctionNode.GetNodesToRouteNode(i);
                    if (routeNodes != null && routeNodes.Count > 1)
                    {
                        var fe = FindFacilityEntity(routeNodes[routeNodes.Count - 1]);
                        if (fe != null)
                        {
                            var purpose = fe.GetPurpose();
                            if (purpose != null)
                            {
                                if (fe.IsPipe())
                                {
                                    if (pipes.ContainsKey(purpose.PurposeType))
                                    {
                                        pipes[purpose.PurposeType].Add(routeNodes[routeNodes.Count - 1]);
                                    }
                                    else
                                    {
                                        var nodes = new List<ContainerNode>();
                                        nodes.Add(routeNodes[routeNodes.Count - 1]);
                                        pipes.Add(purpose.PurposeType, nodes);
                                    }
                                }
                                else if (fe.IsDuct())
                                {
                                    if (ducts.ContainsKey(purpose.PurposeType))
                                    {
                                        ducts[purpose.PurposeType].Add(routeNodes[routeNodes.Count - 1]);
                                    }
                                    else
                                    {
                                        var nodes = new List<ContainerNode>();
                                        nodes.Add(routeNodes[routeNodes.Count - 1]);
                                        ducts.Add(purpose.PurposeType, nodes);
                                    }
                                }
                                else
                                {
                                    if (elects.ContainsKey(purpose.PurposeType))
                                    {
                                        elects[purpose.PurposeType].Add(routeNodes[routeNodes.Count - 1]);
                                    }
                                    else
                                    {
                                        var nodes = new List<ContainerNode>();
                                        nodes.Add(routeNodes[routeNodes.Count - 1]);
                                        elects.Add(purpose.PurposeType, nodes);
                                    }
                                }
                            }
                        }
                    }
                }

                // usePorts gathers every chained item number looked at in the first pass, so the
                // leftover pass skips it. overWriteKeys collects purpose types that got at least
                // one port.
                List<short> usePorts = new List<short>();
                List<string> overWriteKeys = new List<string>();

                //　対象エンティティのサイズから先にセットするようにする・・・先にセットしておいて新設を入れないように
                while (typeof(Header) != fent.GetType())
                {
                    //　同じ設備　＆　方向が同じ　でポートナンバーを積み上げていく
                    for (int ki = 0; ki < 3; ki++)
                    {
                        // The three kinds are processed in the order pipes, ducts, electric. The
                        // enclosing while ends with an unconditional break, so it runs at most
                        // once, and it is skipped when fent's exact runtime type is Header.
                        Dictionary<string, List<ContainerNode>> nodes;
                        if (ki == 0) nodes = pipes;
                        else if (ki == 1) nodes = ducts;
                        else nodes = elects;
                        if (nodes.Count > 0)
                        {
                            //　ノード辞書はパーパスタイプで分類しているので同じパーパスを取得する
                            foreach (var key in nodes.Keys)
                            {
                                // Numbers of the entity's chained items whose purpose type matches
                                // this group's key. A null result leaves the key's routes for the
                                // leftover pass.
                                var nos = fent.ChainedItems.FindPurposeTypes(key);

                                if (nos != null)
                                {
                                    //　使用済みリスト
                                    usePorts.AddRange(nos);
                                    bool isOver = false;
                                    //　「配管」　は、寸法　で分別する
                                    if (key == "配管")
                                    {
                                        //　辞書を寸法カテゴリで分別しておく
                                        Dictionary<string, List<short>> dizs = new Dictionary<string, List<short>>();
                                        // For the "配管" purpose, the numbers are split by size.
                                        // Copper refrigerant and refrigerant pipe sizes are keyed
                                        // by their size Category, and everything else goes to
                                        // "other". Items without a size are dropped from this
                                        // purpose's matching.
                                        for (int i = 0; i < nos.Count; i++)
                                        {
                                            var ci = fent.GetChainedItem(nos[i]);
                                            if (ci != null)
                                            {
                                                var size = ci.Size;
                                                if (size != null)
                                                {
                                                    string category = "other";
                                                    if (size.IsCopperRefrigerantPipeCategory() ||
                                                        ci.Size.IsRefrigerantPipeCategory())
                                                    {
                                                        category = ci.Size.Category;
                                                    }
                                                    if (dizs.ContainsKey(category))
                                                    {
                                                        dizs[category].Add(ci.No);
                                                    }
                                                    else
                                                    {
                                                        var list = new List<short>();
                                                        list.Add(ci.No);
                                                        dizs.Add(category, list);
                                                    }
                                                }
                                            }
                                        }
                                        //　種類別にチェックする
                                        nos.Clear();
                                        // The "other" numbers go back into nos for the general
                                        // pass below without a size category. Each refrigerant
                                        // size category is matched on its own.
                                        if (dizs.ContainsKey("other"))
                                        {
                                            nos.AddRange(dizs["other"]);
                                            dizs.Remove("other");
                                        }
                                        foreach (var sizeCategory in dizs.Keys)
                                        {
                                            bool writeOK = false;
                                            var ls = dizs[sizeCategory];
                                            // A category with exactly one port asks
                                            // GetRouteAndConnectItemNos to skip the direction
                                            // check, since there is no other port to tell apart.
                                            var isNonDirectionCheck = ls.Count == 1;
                                            // A copy of the category's numbers is kept, so they
                                            // can be handed to the general pass if none of them
                                            // was placed.
                                            var lsAll = new List<short>(ls);
                                            // Each pass maps the remaining numbers to their
                                            // nearest route and places one port per route. ls is
                                            // then rebuilt from the unplaced numbers of the routes
                                            // that were hit. For example, with {5, 6, 7}, where 5
                                            // and 6 are nearest route A and 7 finds no route: 5 or
                                            // 6 goes to A, the other is retried against the routes
                                            // left, and 7 drops out.
                                            while (ls.Count > 0)
                                            {
                                                int bef = ls.Count;
                                                var routeAndConNos = GetRouteAndConnectItemNos(ls, junctionNode, fent,
                                                                                    nodes[key], isNonDirectionCheck, sizeCategory);
                                                ls.Clear();
                                                if (SetPortNoAndConnectEndforNearItem(routeAndConNos, junctionNode,
                                                                                      fent, nodes[key]))
                                                {
                                                    foreach (var node in routeAndConNos.Keys)
                                                    {
                                                        ls.AddRange(routeAndConNos[node]);
                                                    }
                                                    writeOK = true;
                                                }
                                                // If a pass leaves the count unchanged, the loop
                                                // stops instead of repeating the same result.
                                                if (bef == ls.Count)
                                                {
                                                    ls.Clear();
                                                }
                                            }

                                            // When any port of the category was placed, its
                                            // numbers are not retried in the general pass.
                                            // Otherwise all of them are appended to nos and
                                            // retried without a size category.
                                            if (writeOK)
                                            {
                                                isOver = true;
                                                ret = true;
                                                continue;
                                            }
                                            else
                                            {
                                                //　方向なしは一応、入れておく
                                                nos.AddRange(lsAll);
                                            }
                                        }
                                    }
                                    // Same repeated nearest-match loop as above, with sizeCategory
                                    // null and the direction check skipped only when a single
                                    // number remains.
                                    var isNonDirectionCheck2 = nos.Count == 1;
                                    while (nos.Count > 0)
                                    {
                                        int bef2 = nos.Count;
                                        var routeAndConNos = GetRouteAndConnectItemNos(nos, junctionNode, fent,
                                                                                       nodes[key],
                                                                                       isNonDirectionCheck2, null);
                                        nos.Clear();
                                        if (SetPortNoAndConnectEndforNearItem(routeAndConNos, junctionNode,
                                                                              fent, nodes[key]))
                                        {
                                            foreach (var node in routeAndConNos.Keys)
                                            {
                                                nos.AddRange(routeAndConNos[node]);
                                            }
                                            isOver = true;
                                        }
                                        if (bef2 == nos.Count)
                                        {
                                            nos.Clear();
                                        }
                                    }
                                    // A key that got any port is recorded, so its unused routes
                                    // are not offered again in the leftover pass.
                                    if (isOver)
                                    {
                                        overWriteKeys.Add(key);
                                        ret = true;
                                    }
                                }
                            }
                        }
                    }
                    //　対象候補が複数である場合、使用済を削除して終わる
                    for (int ki = 0; ki < 3; ki++)
                    {
                        // Matched purpose types are removed from all three groups. This is
                        // harmless for the groups that never held them, because Remove on a
                        // missing key does nothing.
                        Dictionary<string, List<ContainerNode>> nodes;
                        if (ki == 0) nodes = pipes;
                        else if (ki == 1) nodes = ducts;
                        else nodes = elects;
                        if (nodes.Count > 0)
                        {
                            for (int i = 0; i < overWriteKeys.Count; i++)
                            {
                                nodes.Remove(overWriteKeys[i]);
                            }
                        }
                    }
                    // The unconditional break makes the while act as a single block.
                    break;
                }
                // 残り余りで探索
                Dictionary<string, List<ContainerNode>> es = new Dictionary<string, List<ContainerNode>>();
                // Routes still unmatched are pooled by kind under "配管", "ダクト" and "電気". These keys
                // are compared with PurposeCategory.Kind below, so leftover routes of different
                // purposes but the same kind can take any port of that kind.
                if (pipes.Count > 0)
                {
                    List<ContainerNode> ls = new List<ContainerNode>();
                    foreach (var lt in pipes.Values)
                    {
                        ls.AddRange(lt);
                    }
                    es.Add("配管", ls);
                }
                //
                if (ducts.Count > 0)
                {
                    List<ContainerNode> ls = new List<ContainerNode>();
                    foreach (var lt in ducts.Values)
                    {
                        ls.AddRange(lt);
                    }
                    es.Add("ダクト", ls);
                }
                //
                if (elects.Count > 0)
                {
                    List<ContainerNode> ls = new List<ContainerNode>();
                    foreach (var lt in elects.Values)
                    {
                        ls.AddRange(lt);
                    }
                    es.Add("電気", ls);
                }
                //　辞書にないのは終わっているのでチェック終了
                var chs = fent.ChainedItems.Dictionary;
                // Scans every chained item, skipping numbers already seen and extension items. The
                // first unseen item of a purpose name brings in all numbers of that purpose
                // through FindPurposeTypes. Those numbers are added to usePorts, so later items of
                // the same name are skipped.
                foreach (var chained in chs.Values)
                {
                    var ci = chained;
                    if (usePorts.Contains(ci.No) || ci.IsExtend())
                    {
                        continue;
                    }
                    var type = ci.PurposeName;
                    var ptArea = fent.ChainedItems.FindPurposeTypes(type);
                    if (ptArea != null)
                    {
                        usePorts.AddRange(ptArea);
                        type = ci.PurposeName;
                        // Only kinds that still have leftover routes are matched. Otherwise the
                        // numbers stay in usePorts and are not retried.
                        var pc = Application.PurposeList.GetPurposeCategory(type);
                        if (pc != null)
                        {
                            if (es.ContainsKey(pc.Kind))
                            {
                                if (ptArea.Count > 0)
                                {
                                    // Consumes ptArea from the front, one chained item per
                                    // iteration, until the list is empty.
                                    do
                                    {
                                        ci = fent.GetChainedItem(ptArea[0]);
                                        ptArea.RemoveAt(0);

                                        if (ci != null)
                                        {
                                            type = ci.PurposeName;
                                            var pcx = Application.PurposeList.GetPurposeCategory(type);
                                            ContainerNode rNode;
                                            // For a real pipe purpose, meaning kind "配管" but not
                                            // "その他の配管", a route is checked for compatibility
                                            // before it is taken. Other items take the nearest
                                            // leftover route of the same kind directly.
                                            if (pcx != null && pcx.Kind == "配管" && pcx.Name != "その他の配管")
                                            {
                                                //　(ポート設置　"差し換え"のためのロジック)
                                                List<ContainerNode> newPCP = new List<ContainerNode>();
                                                newPCP.AddRange(es[pc.Kind]);
                                                //　対象エンティティの最寄りのルートノード代替
                                                var nRnode = GetNearRouteNode(ci, junctionNode, newPCP, false, null);
                                                //　供給方式などの区分が同じだったらリトライしない
                                                type = ci.PurposeName;
                                                //　配管のチェック　管内流体区分種類
                                                var ptp = pcx.Kind;
                                                // When the item's purpose has no PurposeItem, the
                                                // checks below are skipped and the nearest route is
                                                // taken as found.
                                                var pit = Application.PurposeList.GetPurposeItem(ptp, type);
                                                if (pit != null)
                                                {
                                                    bool checkOK = false;
                                                    if (nRnode != null)
                                                    {
                                                        // Candidates are tried from nearest outward. A route
                                                        // is accepted if its category is "その他の配管", or if it
                                                        // has the same FlowDirection and the same first
                                                        // BeBridgeCode character as the item. For example,
                                                        // codes "A1" and "B2" reject the route and the next
                                                        // nearest is tried, while "A1" and "A3" accept it. A
                                                        // missing purpose or category also rejects the
                                                        // route.
                                                        do
                                                        {
                                                            if (checkOK)
                                                            {
                                                                break;
                                                            }
                                                            var ep = FindEntity(nRnode.PurposeID) as Purpose;
                                                            if (ep != null)
                                                            {
                                                                pcx = Application.PurposeList.GetPurposeCategory(ep.PurposeType);
                                                                if (pcx != null)
                                                                {
                                                                    if (pcx.Name == "その他の配管")
                                                                    {
                                                                        checkOK = true;
                                                                        continue;
                                                                    }
                                                                    ptp = pcx.Kind;
                                                                    //　流れの向きと区分が同じならリトライしない
                                                                    var pitCheck = Application.PurposeList.GetPurposeItem(ptp, ep.PurposeType);
                                                                    if (pitCheck != null)
                                                                    {
                                                                        if (pit.FlowDirection == pitCheck.FlowDirection)
                                                                        {
                                                                            var cp = pit.BeBridgeCode[0];
                                                                            var cp2 = pitCheck.BeBridgeCode[0];
                                                                            if (cp == cp2)
                                                                            {
                                                                                checkOK = true;
                                                                                continue;
                                                                            }
                                                                        }
                                                                    }
                                                                }
                                                            }
                                                            newPCP.Remove(nRnode);
                                                            if (newPCP.Count > 0)
                                                            {
                                                                nRnode = GetNearRouteNode(ci, junctionNode, newPCP, false, null);
                                                            }
                                                            else
                                                            {
                                                                nRnode = null;
                                                            }
                                                        }
                                                        while (nRnode != null);
                                                    }
                                                    // When no candidate passed, the item gets no port.
                                                    // This continue goes to the do-while condition and
                                                    // moves on to the next number.
                                                    if (!checkOK)
                                                    {
                                                        continue;
                                                    }
                                                }
                                                rNode = nRnode;
                                            }
                                            else
                                            {
                                                rNode = GetNearRouteNode(ci, junctionNode, es[pc.Kind], false, null);
                                            }
                                            if (rNode != null)
                                            {
                                                // The chosen route is removed from the leftover
                                                // pool, so no other item can take it.
                                                es[pc.Kind].Remove(rNode);
                                                //　最近ジャンクションノード
                                                for (int i = 0; i < junctionNode.ParentNodeCount + junctionNode.BranchNodeCount; i++)
                                                {
                                                    var routeNodes = junctionNode.GetNodesToRouteNode(i);
                                                    if (routeNodes != null && routeNodes.Count > 1)
                                                    {
                                                        if (rNode == routeNodes[routeNodes.Count - 1])
                                                        {
                                                            //　塞ぎドキュメントを初期化
                                                            fent.SetConnectEnd(ci.No, false);
                                                            //  ポートナンバーの設定
                                                            short portNo = ci.No;
                                                            junctionNode.SetPortNo(routeNodes[1], portNo);
                                                            ret = true;
                                                            break;
                                                        }
                                                    }
                                                }
                                            }
                                        }
                                    }
                                    while (ptArea.Count > 0);
                                }
                            }
                        }
                    }
                }
                GC.KeepAlive(this);
                // True when either pass opened at least one port, including numbers kept in
                // non-replace mode.
                return ret;
            }
            return false;
        }

        /// <summary>
        /// 隣ジャンクションで同じ目的の分岐に接続されたルートノードのIDを返送する
        /// </summary>
        /// <param name="nos">もとのジャンクションオポジットのノードID</param>
        /// <param name="junctionNode">オポジットノード側のジャンクションノード</param>
        /// <param name="fent">対象の設備ドキュメント</param>
        /// <param name="purposeRoutes">サーチ対象のノード（条件：同じ目的で検索済みのIDのみ）</param>
        /// <returns></returns>
        private Dictionary<ContainerNode, List<short>> GetRouteAndConnectItemNos(List<short> nos,
                                                                ContainerNode junctionNode,
                                                                FacilityEntity fent,
                                                                List<ContainerNode> purposeRoutes,
                                                                bool nonDirectionCheck,
                                                                string sizeCategory)
        {
            // Groups the given port numbers by their nearest route in purposeRoutes. Several
            // numbers can share a route. Numbers for which GetNearRouteNode returns null are left
            // out of the result, so callers drop them.
            var ret = new Dictionary<ContainerNode, List<short>>();
            for (int i = 0; i < nos.Count; i++)
            {
                ContainerNode rNode = GetNearRouteNode(fent.GetChainedItem(nos[i]), junctionNode, purposeRoutes, nonDirectionCheck, sizeCategory);
                if (rNode != null)
                {
                    if (ret.ContainsKey(rNode))
                    {
                        ret[rNode].Add(nos[i]);
                    }
                    else
                    {
                        List<short> lis = new List<short>();
                        lis.Add(nos[i]);
                        ret.Add(rNode, lis);
                    }
                }
            }
            GC.KeepAlive(this);
            return ret;
        }


        /// <summary>
        /// 近いルートノードとジャンクションでポートナンバーを設定する
        /// Out： purposeRoutesから設置したコンテナーを抜いたCollection
        /// </summary>
        /// <param name="routeNodes">接続可能なコンティナーとポートノード辞書</param>
        /// <param name="junctionNode">オポジットノード側のジャンクションノード</param>
        /// <param name="fent">対象の設備ドキュメント</param>
        /// <param name="purposeRoutes">サーチ対象のノード</param>
        /// <returns></returns>
        private bool SetPortNoAndConnectEndforNearItem(Dictionary<ContainerNode,
                                                    List<short>> routeNodes,
                                                    ContainerNode junctionNode,
                                                    FacilityEntity fent,
                                                    List<ContainerNode> purposeRoutes)
        {
            // For each route, chooses among its candidate ports the one whose chained item lies
            // closest to the route's point on the junction side, measured from that point to its
            // projection onto the item. For example, distances 3.0 and 1.5 pick the second port.
            bool ret = false;
            //　入力値のポートに
            foreach (ContainerNode rNode in routeNodes.Keys)
            {
                short port = 0;
                double udist = 0;
                var portAll = routeNodes[rNode];
                for (int i = 0; i < portAll.Count; i++)
                {
                    var ci = fent.GetChainedItem(portAll[i]);
                    if (ci != null)
                    {
                        var checkPoint = rNode.GetRoutePointOfNodeSide(junctionNode);
                        var crossPoint = ci.Project(checkPoint);
                        var dist = crossPoint.Distance(checkPoint);
                        // port stays 0 until an existing item is found, so a route whose items are
                        // all missing gets no port.
                        if (port == 0 || udist > dist)
                        {
                            udist = dist;
                            port = portAll[i];
                        }
                    }
                }
                //　ルートノードのポートの最寄りを設定する
                if (port != 0)
                {
                    // The route and port are removed only when SetNodePortNoAndSetConnectEnd
                    // succeeds. Removing the route from purposeRoutes changes the caller's list,
                    // and the numbers left in portAll are what the caller reads back for the next
                    // pass.
                    if (SetNodePortNoAndSetConnectEnd(junctionNode, rNode, fent, port))
                    {
                        //　削除
                        purposeRoutes.Remove(rNode);
                        portAll.Remove(port);
                        ret = true;
                    }
                }
            }
            GC.KeepAlive(this);
            // True when at least one route got a port, which tells the calling loop that progress
            // was made.
            return ret;
        }

    }
}
