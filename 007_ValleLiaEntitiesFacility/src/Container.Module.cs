/*
 * Splits, inserts, collapses and deletes nodes in the container's linked graph of ContainerNode
 * objects. Module route nodes are divided at a computed point, with proxy or between nodes
 * inserted according to the facility entity at the joint. Elbow nodes are placed between two
 * neighbours, runs of route nodes that step up and down are collapsed, duct routes longer than the
 * maximum cut length are split, and a node is deleted by merging the routes on its two sides. The
 * methods mutate shared nodes in place: they move and trim them, exchange IDs, and reassign the
 * head node this.Nodes when it is deleted. They rely on helpers such as DivideNode, BetweenNode,
 * MoveNode and TrimNode.
 */
using System;
using System.Collections.Generic;
using ValleLia.Entities.FacilityItems;
using ValleLia.Drawing;
using ValleLia.Math;
using ValleLia.Shading;

namespace ValleLia.Entities.Facility
{
	partial class Container
	{
        #region 正当性
        /// <summary>
        /// 装置ルート分割の起点がモジュールルート陰の場合にＦＰＢ移動ノードによる分割点を求める
        /// </summary>
        /// <param name="nodes"></param>
        /// <param name="move"></param>
        /// <returns></returns>
        private List<ContainerNode> DivideModuleRouteNode(List<ContainerNode> nodes, Point move) {
            // Collects the divided, between and proxy nodes built here; it stays empty unless
            // there are at least two nodes and the first one passes IsModuleNodeAndRouteNode.
            List<ContainerNode> lresult = new List<ContainerNode>();
            if(nodes != null && 2 <= nodes.Count && IsModuleNodeAndRouteNode(nodes[0])) {
                // When the last node is not a module route node, it is split at the midpoint of
                // its movement line and the split piece is shifted by move; nothing happens when
                // move is near zero.
                if(!IsModuleRouteNode(nodes[nodes.Count - 1])) {
                    if(!move.IsNear()) {
                        ContainerNode lbetween = null;
                        ContainerNode ldiv = null;
                        int lcnt = nodes.Count - 1;
                        // The ref arguments follow the callee's parameter order, so ldiv receives
                        // the between-route node and lbetween receives the divided node.
                        lresult.AddRange(
                            DivideModuleRouteNode(
                                nodes[lcnt], nodes[lcnt].Movement.GetLine().Middle, nodes[0], ref ldiv, ref lbetween));
  
                        // Shifts the node held in ldiv by move before BetweenNode joins it to
                        // lbetween; the result list then gets the new node and the route node
                        // between lbetween and it.
                        MoveNode(ldiv, move);
                        ContainerNode lnode = BetweenNode(lbetween, ldiv, null);
                        ContainerNode lfport = GetBetweenRouteNode(lbetween,lnode);
                        lresult.Add(lnode);
                        lresult.Add(lfport);
                    }
                }
                else {
                    // The last node is a module route node here, and this path runs only when that
                    // node has neither the remake-attribute nor the remake-size state set.
                    if(!nodes[nodes.Count - 1].IsOnRemakeAttribute() && !nodes[nodes.Count - 1].IsOnRemakeSize()) {
                        // The default pair to compare is the second-to-last node (route side) and
                        // the last node (added side).
                        ContainerNode lroute = nodes[nodes.Count - 2];
                        ContainerNode ladd = nodes[nodes.Count - 1];
                        List<ContainerNode> boundlaryNotch = null;
                        // Boundary nodes are looked up only for lists longer than two, so
                        // boundlaryNotch stays null for a two-node list.
                        if(2 < nodes.Count) {
                            boundlaryNotch = GetBoundaryModuleNodes(nodes);
                            // The notch nodes are moved only when more than one node, but not
                            // every node, is on the boundary; lroute and ladd are then picked at
                            // the edge of that boundary run.
                            if(1 < boundlaryNotch.Count && boundlaryNotch.Count < nodes.Count) {
                                // 境界向けになっているらしいので、モジュールノードを集積ノード側に移動する
                                MoveNotchNode(boundlaryNotch);
                                // The reversal lets boundlaryNotch.Count index from the end; for
                                // example, with 6 nodes and 2 boundary nodes, reversed index 2 is
                                // original index 3. The second Reverse restores the caller's list.
                                nodes.Reverse();
                                lroute = nodes[boundlaryNotch.Count];
                                nodes.Reverse();
                                ladd = boundlaryNotch[boundlaryNotch.Count - 1];
                            }
                        }
                        // Takes the port of lroute that faces ladd, and the chained item on that
                        // port, to find where the route side connects.
                        int lrouteport = lroute.GetPortNo(ladd);
                        ChainedItem pitem = GetChainedItem(lroute.ID, (short)lrouteport);
                        // A route node with ID 0 and no chained item gets a temporary item at its
                        // movement origin, so the comparison below can still run.
                        if(pitem == null && 0 == lroute.ID) {
                            pitem = new ChainedItem();
                            pitem.Point = lroute.Movement.OrignPoint;
                        }
                        if(pitem != null) {
                            // Subtracts the module move from the route-side connection point, so
                            // it is compared in the same frame as the added side's point.
                            pitem.Point -= move;
                        }
                        // Takes the chained item on the port of ladd that faces lroute; the work
                        // below continues only when both points exist and do not coincide.
                        int laddport = ladd.GetPortNo(lroute);
                        ChainedItem itm = GetChainedItem(ladd.ID, (short)laddport);
                        if(itm != null && pitem != null && !itm.Point.IsNear(pitem.Point)) {
                            //  ルートノードを伸縮させているかを確認してみる
                            bool bsame = false;
                            // vx runs from the added side's connection to the shifted route-side
                            // connection; the split goes ahead only when vx is parallel to the
                            // item's vector and bsame comes back false.
                            Point vx = pitem.Point - itm.Point;
                            if(vx.IsParallel(itm.Vector, ref bsame) && !bsame) {
                                //  変更要求を行ったのは分割された方だが、元側を変更している可能性がある
                                //  例外として、集積品・配管フレキ・配管フランジの場合には変更したい接続口側とする
                                FacilityEntity fe = FindFacilityEntity(ladd);
                                // For entities that are neither flanges nor route nodes, the added
                                // side's connection point is reset to ladd's own origin.
                                if(fe != null && !fe.IsFlange() && !ladd.IsRoute()) {
                                    itm.Point = ladd.Movement.OrignPoint;
                                }
                                //  境界値を求める（集積ノード側）
                                if(!nodes[nodes.Count - 1].GetMainNodeOfParentSide().Movement.OrignPoint.IsNear(itm.Point)) {
                                    //  境界値を求める（エレメント側）
                                    if(!nodes[nodes.Count - 1].GetMainNodeOfBranchSide().Movement.OrignPoint.IsNear(itm.Point)) {
                                        // The split below is reached only when itm.Point lies away
                                        // from the origins of the last node's main parent-side
                                        // node and main branch-side node.
                                        ContainerNode laddfront = null;
                                        ContainerNode lroutefront = null;
                                        int lcnt = nodes.Count - 1;
                                        // Splits the last node at itm.Point; through the ref
                                        // order, lroutefront receives the between-route node and
                                        // laddfront receives the divided node.
                                        lresult.AddRange(
                                            DivideModuleRouteNode(
                                                nodes[lcnt], itm.Point, nodes[0], ref lroutefront, ref laddfront));
                                        // The entity-specific handling below needs more than two
                                        // nodes (so boundlaryNotch was looked up) and a non-route
                                        // added node.
                                        if(2 < nodes.Count && !ladd.IsRoute()) {
                                            FacilityEntity fcilty = FindFacilityEntity(ladd);
                                            if(fcilty != null) {
                                                if(fcilty.IsFlange()) {
                                                    //  集積ノードがフランジだった場合
                                                    //  結合先をジョイントの中間点として、プロキシフランジを挿入する
                                                    if(fcilty.get_ChainedItem(2) != null) {
                                                        // Flange case, taken only when the flange has
                                                        // chained item 2: the divided node is dropped from
                                                        // the result, takes ladd's notch movement and is
                                                        // disabled, while a proxy node at item 2's point is
                                                        // inserted next to it from lroutefront.
                                                        lresult.Remove(laddfront);
                                                        //  フランジの端面が切り取られた場所をフォントに適用する
                                                        SetNotchMovement(laddfront, ladd);
                                                        //  集積ノードの端面はフランジを編集した結果に連動させる
                                                        ladd.ID = 0;
                                                        //  最上流ノードのノッチが不連続になるので、境界計算の見直しを行う
                                                        RemoveNotchForRoute(nodes[0], nodes[1]);

                                                        // The proxy is built with the divided node's purpose
                                                        // and parts subset, placed at the flange's chained
                                                        // item 2, marked with the "Proxy" movement, then
                                                        // trimmed and returned.
                                                        Point p = fcilty.get_ChainedItem(2).Point;
                                                        ContainerNode lproxy
                                                            = CreateNode(
                                                                laddfront.PurposeID, laddfront.PartsSubSetID, p);
                                                        SetMovement(lproxy, "Proxy");
                                                        laddfront.Movement.Set(false);
                                                        lroutefront.InsertOfNodeSide(laddfront, lproxy);

                                                        TrimNode(lproxy);
                                                        lresult.Add(lproxy);
                                                    }
                                                }
                                                //  最初のエレメントが集積品だった場合
                                                else if(fcilty.IsPacking()) {
                                                    //  境界ノードの先頭と末尾を除外
                                                    boundlaryNotch.RemoveAt(0);
                                                    // Packing case: removing the first and last entries
                                                    // leaves only the interior boundary nodes, each of
                                                    // which gets its own proxy in the loop below.
                                                    boundlaryNotch.RemoveAt(boundlaryNotch.Count - 1);
                                                    //  集積ノード向けの移動点設定と集積品要因で発生した円弧ノードを除外
                                                    lresult.Remove(laddfront);
                                                    // Each pass copies the current front node's notch
                                                    // movement onto a boundary node, clears that node's
                                                    // ID and inserts a proxy at the front's origin; the
                                                    // proxy then becomes the front, so the proxies chain
                                                    // outward one after another.
                                                    foreach(ContainerNode lconnectnode in boundlaryNotch) {
                                                        SetNotchMovement(laddfront, lconnectnode);
                                                        lconnectnode.ID = 0;
                                                        Point lmove = laddfront.Movement.OrignPoint;
                                                        ContainerNode lproxy
                                                            = CreateNode(
                                                                laddfront.PurposeID, laddfront.PartsSubSetID, lmove);
                                                        lroutefront.InsertOfNodeSide(laddfront, lproxy);
                                                        laddfront = lproxy;
                                                    }
                                                    //  集積ノードの端面が切り取られた場所をフォントに適用する
                                                    SetNotchMovement(laddfront, ladd);
                                                    //  集積ノードの端面はフランジを編集した結果に連動させる
                                                    SetMovement(laddfront, "Proxy");
                                                    // After the loop the last front node takes ladd's
                                                    // notch and the "Proxy" movement, its movement is
                                                    // set to false, and it is trimmed and added to the
                                                    // result.
                                                    laddfront.Movement.Set(false);
                                                    ladd.ID = 0;
                                                    //  最上流ノードのノッチが不連続になるので、境界計算の見直しを行う
                                                    RemoveNotchForRoute(nodes[0], nodes[1]);
                                                    TrimNode(laddfront);
                                                    lresult.Add(laddfront);
                                                }
                                                else {
                                                    //  それ以外はエレメントの方を平行移動する
                                                    Point pm = laddfront.Movement.OrignPoint;
                                                    // Any other entity shifts the divided node onto
                                                    // ladd's origin; for example, a front at (0,0,0) and
                                                    // ladd at (100,0,0) give pmove (100,0,0). The
                                                    // divided node then takes ladd's movement and ladd's
                                                    // ID is cleared.
                                                    Point pmove = ladd.Movement.OrignPoint - pm;
                                                    MoveNode(laddfront, pmove);
                                                    TrimNode(laddfront);
                                                    SetMovement(laddfront, ladd);
                                                    ladd.ID = 0;
                                                    // As in the other branches, the notch between the
                                                    // first two nodes is recomputed because the upstream
                                                    // end has changed.
                                                    RemoveNotchForRoute(nodes[0], nodes[1]);
                                                }
                                            }
                                        }
                                        // After the entity handling, a nonzero move also splits
                                        // lroutefront at its midpoint, shifts the split piece by
                                        // move and adds a between node, using the same swapped ref
                                        // order as above.
                                        if(!move.IsNear()) {
                                            ContainerNode lbetween = null;
                                            ContainerNode ldiv = null;
                                            Line lfromline = lroutefront.Movement.GetLine();
                                            Point lmiddle = lfromline.Middle;
                                            lresult.AddRange(
                                                DivideModuleRouteNode(
                                                    lroutefront, lmiddle, nodes[0], ref ldiv, ref lbetween));
                                            MoveNode(ldiv, move);
                                            lresult.Add(BetweenNode(lbetween, ldiv, null));
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
            // Keeps this instance reachable until the method returns.
            GC.KeepAlive(this);
            return lresult;
        }

        /// <summary>
        /// モジュールルートノードの分割点を求め、手動排除ノードを求める
        /// </summary>
        /// <param name="divideRouteNode"></param>
        /// <param name="dividePoint"></param>
        /// <param name="clearModuleRouteKeyNode"></param>
        /// <param name="betweenRouteNode"></param>
        /// <param name="divideNode"></param>
        /// <returns></returns>
        private List<ContainerNode> DivideModuleRouteNode(
            ContainerNode divideRouteNode,
            Point dividePoint,
            ContainerNode clearModuleRouteKeyNode,
            ref ContainerNode betweenRouteNode,
            ref ContainerNode divideNode
        ) {
            // Divides one route node at dividePoint and returns the divided node followed by the
            // hand-rest node reported by DivideNode, in that order.
            ContainerNode lhandrest = null;
            List<ContainerNode> lresult = new List<ContainerNode>();
            // The ID is read before DivideNode runs, because the ID exchange below needs the value
            // the node had before the split.
            uint lid = divideRouteNode.ID;
            lhandrest = null;
            ContainerNode ldnode = DivideNode(divideRouteNode, dividePoint, true, ref lhandrest);
            divideNode = ldnode;
            // The between-route node is searched from the new divided node toward
            // clearModuleRouteKeyNode.
            betweenRouteNode = GetBetweenRouteNode(ldnode, clearModuleRouteKeyNode);
            // For module route nodes, the IDs rotate when the between node and the hand-rest node
            // differ; for example, with an original ID 7 and a hand-rest ID 12, the between node
            // gets 12 and the hand-rest node gets 7.
            if(IsModuleRouteNode(divideRouteNode)) {
                if(!object.ReferenceEquals(betweenRouteNode, lhandrest)) {
                    betweenRouteNode.ID = lhandrest.ID;
                    lhandrest.ID = lid;
                }
                // The module entity is cleared from the between node, and its ID is copied to the
                // divided node's WorkID.
                ClearModuleEntity(betweenRouteNode);
                // 手動排除ノードの複雑化対処
                divideNode.WorkID = betweenRouteNode.ID;
            }
            lresult.Add(divideNode);
            lresult.Add(lhandrest);
            GC.KeepAlive(this);
            return lresult;
        }

        /// <summary>
        /// Inserts addnode next to node, on the side away from route, and returns the inserted node
        /// or null. node must have exactly two connections (parents plus branches), and all three
        /// arguments must be non-null.
        /// </summary>
        private ContainerNode ElBetweenNode(
            ContainerNode addnode,
            ContainerNode node,
            ContainerNode route,
            string shapePath,
            string shapeType
        )
        {
            if(addnode != null && node != null && route != null) {
                if(2 == node.ParentNodeCount + node.BranchNodeCount) {
                    //  挿入するノードの絶対位置を決めるために、調整先で参照する場所を設定
                    ContainerNode other = node.GetNodeToBranchingNodeOfOtherNodeSide(route);
                    if(other != null) {
                        //  routeから挿入ノードへ到達する
                        //  親ノードのルートを移動量とする
                        Point vor = GetRouteNodeVector(node, route);
                        if(GetRouteNode_Vector(addnode, vor) != null) {
                            //  移動した挿入点にノードがあった場合は中止
                            return null;
                        }
                        // node and other are shifted together by vor so the pair keeps its shape,
                        // and node is trimmed before BetweenNode runs with an empty rest list.
                        MoveNode(node, vor);
                        MoveNode(other, vor);
                        TrimNode(node);
                        //  挿入処理
                        List<ContainerNode> prime = new List<ContainerNode>();
                        prime.Add(node);
                        prime.Add(other);
                        List<ContainerNode> rest = new List<ContainerNode>();
                        ContainerNode result = BetweenNode(addnode, prime, rest);
                        if(result != null) {
                            // A non-empty shapePath goes onto the inserted node; a node with ID 0
                            // and no work paths of its own receives the same path.
                            if(!string.IsNullOrEmpty(shapePath)) {
                                result.SetWorkPath(shapePath);
                                if(node.ID == 0 && node.WorkFullPath.Count == 0 && node.WorkPath.Count == 0) {
                                    //  自動エレメントの場合はルート自体の結合に作用しないので、パス想定
                                    node.SetWorkPath(shapePath);
                                }
                            }
                            // A non-empty shapeType becomes the inserted node's work shape type,
                            // with the same rule for an ID-0 node that has no work paths.
                            if(!string.IsNullOrEmpty(shapeType)) {
                                result.SetWorkShapeType(shapeType);
                                if(node.ID == 0 && node.WorkFullPath.Count == 0 && node.WorkPath.Count == 0) {
                                    //  自動エレメントの場合はルート自体の結合に作用しないので、パス想定
                                    node.SetWorkPath(shapeType);
                                }
                            }
                            // Joints are created for both the inserted node and addnode, and their
                            // flags mark them for remaking.
                            CreateJoint(result, null, 0, null);
                            result.Flag = ContainerNode.WorkFlag.Remake;
                            addnode.FlagOr = ContainerNode.WorkFlag.RemakeShape;
                            CreateJoint(addnode, null, 0, null);
                            addnode.Flag = ContainerNode.WorkFlag.Remake;
                            //  編集されたノードの中から一致する物を設定する
                            //  既存ノードと位置を調整する
                            ContainerNode biforeBranch = result.GetNodeToBranchingNodeOfOtherNodeSide(other);
                            Point p = SetBackNode(biforeBranch, result, true, null);
                            MoveNode(node, p);
                            MoveNode(result, p);
                            MoveNode(other, p);
                            TrimNode(node);
                            TrimNode(result);
                            return result;
                        }
                    }
                    return null;
                }
            }
            GC.KeepAlive(this);
            return null;
        }

        /// <summary>
        /// ElBetweenNode
        /// </summary>
        /// <param name="addnode"></param>
        /// <param name="node"></param>
        /// <param name="route"></param>
        /// <returns></returns>
        private ContainerNode ElBetweenNode(
            ContainerNode addnode,
            ContainerNode node,
            ContainerNode route,
            string sizeCategory)
        {
            // 配管ラックベンド突合せ ContainerNode 編集モデル 向けのElbow２
            if(IsEqualCommandName("Cmd.Facility.PipingCreate")
                && Size.IsElRackCategory(sizeCategory))
            {
                // Under the piping-create command with a rack size category, the elbow takes the
                // parts path looked up for "ベンドラック" and the shape type "L"; otherwise both strings
                // are empty, so the five-argument method adds no path or type.
                GC.KeepAlive(this);
                string cat = "L";
                return
                    this.ElBetweenNode(
                        addnode, node, route,
                        this.RutCnt_GetPartsPath(node, "ベンドラック"), cat);
            }
            else {
                //  それ以外　elBetweenNode 編集モデル　Container 向けのElbow;
                string lempty = "";
                // Empty strings skip both the work-path and the shape-type steps in the
                // five-argument overload.
                return ElBetweenNode(addnode, node, route, lempty, lempty);
            }
        }

        /// <summary>
        /// ElBetweenNode
        /// </summary>
        /// <param name="addnode"></param>
        /// <param name="node"></param>
        /// <param name="route"></param>
        /// <returns></returns>
        private ContainerNode ElBetweenNode(
            ContainerNode addnode,
            ContainerNode node,
            ContainerNode route
        )
        {
            //  elBetweenNode 編集モデル
            string lempty = "";
            // Same as calling the five-argument overload with no shape path and no shape type.
            return ElBetweenNode(addnode, node, route, lempty, lempty);
        }

        /// <summary>
        /// 忍レールットにつながる梁マークと角度がオーバーラップしているELラックを整理する
        /// </summary>
        /// <param name="node"></param>
        /// <param name="branchRouteNode"></param>
        private void RemoveOverlapELReckByGirderHeightUpSpBranch(ContainerNode node, ContainerNode branchRouteNode)
        {
            // Collapses a vertical step in a route: a vertical run, a horizontal run, then another
            // vertical run, when the horizontal offset is small enough. The list of bent nodes
            // comes from the wedge branch for wedge nodes, or otherwise from the first neighbour
            // whose list contains branchRouteNode.
            if(node != null) {
                List<ContainerNode> endNodes = null;
                if(node.IsWedgeNode()) {
                    ContainerNode deflection = null;
                    ContainerNode wedgeBranchRoute = node.GetWedgeBranchRouteNode(ref deflection);
                    if(wedgeBranchRoute != null) {
                        if(deflection == null) {

                            // When the wedge reports no deflection node, the wedge branch route
                            // itself is used as the starting point.
                            deflection = wedgeBranchRoute;
                        }
                        endNodes = deflection.GetNodes_BentnessNodeOfOtherNodeSide(node);
                    }
                }
                else if(branchRouteNode != null) {
                    // Only the first neighbour whose list contains branchRouteNode is kept; once
                    // endNodes is set, later iterations change nothing.
                    for (int lcnt = 0; lcnt < node.ParentNodeCount + node.BranchNodeCount; lcnt++) {
                        if (endNodes == null){
                            endNodes = node.get_Node(lcnt).GetNodes_BentnessNodeOfOtherNodeSide(node);
                            if (!endNodes.Contains(branchRouteNode)){
                                endNodes = null;
                            }
                        }
                    }
                }
                if (endNodes != null) {
                    // The scan records iend (last horizontal route before the first vertical one),
                    // istart (first vertical), ildast (first horizontal after it), ifirst (next
                    // vertical), and stops at icnt, the horizontal route after ifirst. For H0 V1
                    // H2 V3 H4 this gives 0, 1, 2, 3 and 4.
                    Point vnormal = new Point(0, 0, 0);
                    int istart = -1;
                    int ifirst = -1;
                    int iend = -1;
                    int ildast = -1;
                    double minSize = 0;
                    int icnt = 0;
                    if(0 < endNodes.Count) {
                        bool found = false;
                        do {
                            if(endNodes[icnt].IsRoute()) {
                                Point v = Point.ZVector;
                                Point vrout = endNodes[icnt].Movement.Vector;
                                // A route counts as vertical when its movement vector is parallel
                                // to the Z axis; non-route entries are skipped by the scan.
                                if(vrout.IsParallel(v)) {
                                    if(istart < 0) {
                                        istart = icnt;
                                    }
                                    else if(0 <= ildast && ifirst < 0) {
                                        ifirst = icnt;
                                    }
                                }
                                else {
                                    // The first horizontal route fixes the reference direction
                                    // vnormal and sets the allowed offset to twice its chained
                                    // item's minimum size; a later horizontal route that is not
                                    // parallel to vnormal ends the scan without a match.
                                    if(vnormal.IsEmpty()) {
                                        vnormal = endNodes[icnt].Movement.Vector;
                                        ChainedItem item = GetChainedItem(endNodes[icnt]);
                                        if(item != null) {
                                            Size s = item.Size;
                                            if(s != null) {
                                                minSize = s.MinSize * 2.0;
                                            }
                                        }
                                    }
                                    else {
                                        Point v2 = endNodes[icnt].Movement.Vector;
                                        if(!vnormal.IsParallel(v2)) {
                                            break;
                                        }
                                    }
                                    if(0 <= istart) {
                                        if(ildast < 0) {
                                            ildast = icnt;
                                        }
                                    }
                                    else {
                                        iend = icnt;
                                    }
                                    if(0 <= ifirst) {
                                        // The break comes before icnt++, so icnt keeps the index
                                        // of the horizontal route that follows ifirst.
                                        found = true;
                                        break;
                                    }
                                }
                            }
                            icnt++;
                        } while(icnt < endNodes.Count);
                        if(found && 0 <= icnt && 0 <= ildast && 0 <= iend && 0 <= istart) {
                            // Every route node from just after istart up to icnt must connect by
                            // attribute to endNodes[iend] (no level change); otherwise nothing is
                            // changed.
                            for(int jcnt = istart + 1; jcnt <= icnt; jcnt++) {
                                if(endNodes[jcnt].IsRoute()) {
                                    //  段がないことを確認
                                    if(!this.IsConnectRouteNodeByAttribute(
                                                                endNodes[iend],
                                                                endNodes[jcnt],
                                                                true, false,
                                                       true, false, false, false)) {
                                        return;
                                    }
                                }
                            }
                            // after is the main node just before the first vertical run and before
                            // is the main node just before the second; their offset is measured
                            // along vnormal.
                            int ilust = istart - 1;
                            ContainerNode after = endNodes[ilust].GetMainNode();
                            int ilast = ifirst - 1;
                            ContainerNode before = endNodes[ilast].GetMainNode();
                            if(after != null && before != null) {
                                Point p = after.Movement.OrignPoint - before.Movement.OrignPoint;
                                // The collapse goes ahead only when the offset along vnormal is
                                // within minSize; for example, a MinSize of 50 allows 100, so an
                                // offset of 80 collapses and 120 returns.
                                if(System.Math.Abs(vnormal.ComponentsOfVector(p)) > minSize) {
                                    return;
                                }
                                else {
                                    //  直線かを確認
                                    if(this.IsStraight(endNodes[icnt], endNodes[iend])) {
                                        // Straight case: the node before istart is linked directly
                                        // to icnt, the nodes from istart to icnt-1 are unlinked
                                        // and deleted, and ConnectNode rejoins the ends.
                                        endNodes[ilust].ReplaceOfNodeSide(endNodes[istart], endNodes[icnt]);
                                        int inext = icnt - 1;
                                        endNodes[icnt].ReplaceOfNodeSide(endNodes[inext], endNodes[ilust]);
                                        for(int kcnt = istart; kcnt <= inext; kcnt++) {
                                            endNodes[kcnt].LinkageClear();
                                            DeleteEntity(endNodes[kcnt]);
                                            // If a deleted node was the container's head node, the
                                            // head moves to the surviving node before istart.
                                            if(object.ReferenceEquals(endNodes[kcnt], this.Nodes)) {
                                                //  最上流ノードの場合は入れ替える
                                                this.Nodes = endNodes[ilust];
                                            }
                                        }
                                        this.ConnectNode(endNodes[ilust], endNodes[icnt], endNodes[iend]);
                                    }
                                    else {
                                        //  鈍角向けに結合する
                                        endNodes[ilust].ReplaceOfNodeSide(endNodes[istart], endNodes[ifirst]);
                                        // Obtuse case: the node before istart is linked to ifirst,
                                        // and only the nodes from istart to ilast are deleted.
                                        endNodes[ifirst].ReplaceOfNodeSide(endNodes[ilast], endNodes[ilust]);
                                        for(int kcnt2 = istart; kcnt2 <= ilast; kcnt2++) {
                                            endNodes[kcnt2].LinkageClear();
                                            DeleteEntity(endNodes[kcnt2]);
                                            if(object.ReferenceEquals(endNodes[kcnt2], this.Nodes)) {
                                                //  最上流ノードの場合は入れ替える
                                                this.Nodes = endNodes[ilust];
                                            }
                                        }
                                        Point v3 = Point.ZVector;
                                        // After the obtuse join, the origin points of the kept
                                        // node's list are replaced using the Z axis vector.
                                        this.ReplaceOrignPoint_List(endNodes[ilust], null, v3, null);
                                    }
                                }
                            }
                            else {
                                return;
                            }
                        }
                    }
                }
            }
            GC.KeepAlive(this);
        }


        /// <summary>
        /// ノードの強ルート上、ダクトの最長カットを超えた場合切断する
        /// </summary>
        /// <param name="delNode"></param>
        /// <param name="routenode0"></param>
        /// <param name="routenode1"></param>
        private void DivideNode_MaxCutLengthDuct(ContainerNode delNode, ref ContainerNode routenode0, ref ContainerNode routenode1)
        {
            // When automatic division applies and the matching flange-edit setting is off, route
            // nodes whose duct is longer than the maximum cut length are split at the chained-item
            // point next to delNode. The routenode refs may be redirected to the far piece.
            PartsSubSet subset = FindPartsSubSet(delNode.PartsSubSetID);

            Double dblDivision1 = 0;
            Double dblDivision2 = 0;
            Double dblDivision3 = 0;

            // The three division values are filled by IsAutomaticDivision; only its boolean result
            // gates the work here.
            if (this.IsAutomaticDivision(delNode, subset, ref dblDivision1, ref dblDivision2, ref dblDivision3))
            {
                //	自動分割状態設定

                Boolean boAutomaticEditFlange;

                // Each electrical kind reads its own flange-edit setting, defaulting to true; a
                // node of none of the listed kinds leaves without changes.
                if (this.IsElBusDuctNode(delNode,subset))
                {
                    //	ダクトは自動分割分割状態

                    boAutomaticEditFlange = this.DrawingSettings.GetBoolean("StaticSettings.Facility.AutomaticEditBusDuctFlange", true);
                }
                else if(this.IsElRackNode(delNode,subset))
                {
                    //	ダクトは自動分割分割状態

                    boAutomaticEditFlange = this.DrawingSettings.GetBoolean("StaticSettings.Facility.AutomaticEditElRackFlange", true);
                }
                else if(this.IsElDuctNode(delNode,subset))
                {
                    //	ダクトは自動分割分割状態

                    boAutomaticEditFlange = this.DrawingSettings.GetBoolean("StaticSettings.Facility.AutomaticEditElDuctFlange", true);
                }
                else if (this.IsElRacewayNode(delNode,subset))
                {
                    //	線ダクトは自動分割分割状態

                    boAutomaticEditFlange = this.DrawingSettings.GetBoolean("StaticSettings.Facility.AutomaticEditElRacewayFlange", true);
                }
                else if (this.IsRectDuctOrCircleDuctNode(delNode,subset))
                {
                    //	ダクトは自動分割分割状態

                    Boolean boPlanFlag = this.DrawingSettings.GetBoolean("StaticSettings.Facility.AutomaticEditFlange", false) || ValleLia.Application.PlanMode;

                    //	平面図専用の設定として取得
                    boAutomaticEditFlange = this.DrawingSettings.GetBoolean("StaticSettings.Facility.AutomaticEditFlangePlanMode", boPlanFlag);
                }
                else
                {
                    GC.KeepAlive(this);
                    return;
                }

                // Splitting is done only when automatic flange editing is off and a maximum duct
                // length is available.
                if (!boAutomaticEditFlange)
                {
                    Double dblLength = 0;

                    if (this.GetDuctMaximumLength(routenode0, ref dblLength))
                    {
                        //	最大長さを超えていたら強制的にフランジにしてみる。
                        //

                        //  ダクト
                        FacilityEntity fe = null;
                        // fe is filled by IsMaxCutLengthDuct and then passed to GetChainedItem to
                        // find the connection point between routenode0 and delNode.
                        if (this.IsMaxCutLengthDuct(routenode0, ref fe, dblLength) && fe != null)
                        {

                            ChainedItem chitem = this.GetChainedItem(routenode0, delNode, fe);

                            if (chitem != null)
                            {
                                //分割

                                if (!chitem.Point.IsNear(delNode.Movement.OrignPoint))
                                {
                                    //	自動フランジではない

                                    ContainerNode div = this.DivideNode(routenode0, chitem.Point);

                                    // When delNode is not a direct parent or branch of routenode0,
                                    // the other route piece from the split takes routenode0's ID
                                    // in an exchange, and routenode0 is redirected to it so the
                                    // caller keeps the end-side route.
                                    if(!delNode.IsBranchOrParent(routenode0))
                                    {
                                        // もう片方の中間にあるルートノード分割をしている時に
                                        // 境界となるルートが逆になってしまうため、最後のルートノードを保つ

                                        ContainerNode routeother = this.GetRouteNode_OtherRouteNode(div,routenode0);
                                        if(routeother != null)
                                        {
                                            //	交換

                                            uint id;
                                            id = routeother.ID;
                                            routeother.ID = routenode0.ID;
                                            routenode0.ID = id;

                                            routenode0 = routeother;
                                        }
                                    }

                                }
                            }
                        }

                        //  ダクト
                        if (this.IsMaxCutLengthDuct(routenode1, ref fe, dblLength) && fe != null)
                        {
                            // Same check and split for routenode1; fe is refilled by the second
                            // IsMaxCutLengthDuct call.
                            ChainedItem chitem = this.GetChainedItem(routenode1, delNode, fe);
                            if (chitem != null)
                            {
                                //分割

                                if (!chitem.Point.IsNear(delNode.Movement.OrignPoint))
                                {
                                    //自動フランジではない

                                    ContainerNode div = this.DivideNode(routenode1, chitem.Point);

                                    // As for routenode0, IDs are exchanged and the ref is
                                    // redirected when delNode is not adjacent to routenode1.
                                    if (!delNode.IsBranchOrParent(routenode1))
                                    {
                                        // もう片方の中間にあるルートノード分割をしている時に
                                        // 境界となるルートが逆になってしまうため、最後のルートノードを保つ

                                        ContainerNode routeother = this.GetRouteNode_OtherRouteNode(div, routenode1);
                                        if(routeother != null)
                                        {
                                            //	交換

                                            uint id;
                                            id = routeother.ID;
                                            routeother.ID = routenode1.ID;
                                            routenode1.ID = id;

                                            routenode1 = routeother;
                                        }
                                    }

                                }
                            }
                        }
                    }
                }
            }

            GC.KeepAlive(this);
        }
        #endregion // 正当性
 
        #region 結合
        /// <summary>
        /// ノード削除
        /// </summary>
        /// <param name="targetNode"></param>
        /// <param name="subset"></param>
        /// <param name="layerID"></param>
        /// <param name="size"></param>
        /// <param name="moveNode"></param>
        /// <param name="isSpiral"></param>
        private void DeleteNode(ContainerNode targetNode, PartsSubSet subset, uint layerID, Size size, ContainerNode moveNode, bool isSpiral) {
            // Merges targetNode away when its two sides can join. It needs a trimmable movement, a
            // first branch and a parent, and at least two nodes on each side toward the main node.
            if(targetNode == null) {
                return;
            }
            if(!targetNode.Movement.CanTrim() || targetNode.get_Branch(0) == null || targetNode.Parent == null) {
                GC.KeepAlive(this);
                return;
            }
            // Index 1 of each list is read below as the neighbour on that side, so lists shorter
            // than two end the method.
            List<ContainerNode> branchNodes = targetNode.GetNodesToMainNodeOfOtherNodeSide(targetNode.get_Branch(0));
            List<ContainerNode> parentNodes = targetNode.GetNodesToMainNodeOfOtherNodeSide(targetNode.Parent);
            if(branchNodes == null || parentNodes == null || branchNodes.Count < 2 || parentNodes.Count < 2) {
                GC.KeepAlive(this);
                return;
            }
            // Inverted movements skip the geometric checks; otherwise the two neighbours'
            // connection points decide whether the node may go.
            bool inversion = true;
            if(!targetNode.Movement.IsInversion()) {
                inversion = false;
                // Starts from the branch neighbour projected onto the target's line and the parent
                // neighbour's origin; chained items at the target override both.
                Point pbranch = targetNode.Movement.GetOnLinePoint(branchNodes[1].Movement.OrignPoint);
                Point pparent = parentNodes[1].Movement.OrignPoint;
                ChainedItem branchItem = GetChainedItem(branchNodes[1], targetNode);
                ChainedItem parentItem = GetChainedItem(parentNodes[1], targetNode);
                if(branchItem != null) {
                    if(parentItem != null) {
                        if(branchItem.Size != null && parentItem.Size != null
                            && branchItem.Size.IsRectDuctType() && parentItem.Size.IsRectDuctType()) {
                            // For two rectangular ducts whose branch normal is parallel to the
                            // parent's Y vector, the branch width and height are swapped on the
                            // item before the sizes are compared.
                            if(branchItem.Normal.IsParallel(parentItem.YVector)) {
                                branchItem.Size.SwapWHSize();
                            }
                        }
                        if(branchItem.Size != null && parentItem.Size != null) {
                            //  サイズが異なる場合は削除しない
                            if(!branchItem.Size.IsEquals(parentItem.Size, Size.GetSizeTable(this.DocumentSettings))) {
                                GC.KeepAlive(this);
                                return;
                            }
                        }
                    }
                    pbranch = branchItem.Point;
                }
                if(parentItem != null) {
                    pparent = parentItem.Point;
                }
                // When both connection points coincide, deletion needs at least one far end to be
                // a cut-length node, using the spiral test when isSpiral is set.
                if(pparent.IsNear(pbranch)) {
                    //  端のどちらかが定尺ノードでなければ削除しない
                    bool lcut;
                    if(isSpiral) {
                        lcut = IsCutLengthNode_Spiral(this.Database, parentNodes[parentNodes.Count - 1], true)
                            || IsCutLengthNode_Spiral(this.Database, branchNodes[branchNodes.Count - 1], true);
                    }
                    else {
                        lcut = IsCutLengthNode(this.Database, parentNodes[parentNodes.Count - 1])
                            || IsCutLengthNode(this.Database, branchNodes[branchNodes.Count - 1]);
                    }
                    if(!lcut) {
                        GC.KeepAlive(this);
                        return;
                    }
                }
                else {
                    // Separate points must point from branch to parent in a direction for which
                    // the movement counts as inverted; otherwise the node stays.
                    Point vdiff = pparent - pbranch;
                    Point vdir = vdiff.UnitVector();
                    if(!targetNode.Movement.IsInversion(vdir)) {
                        GC.KeepAlive(this);
                        return;
                    }
                }
            }

            // Far end nodes of each side, and the parent-side neighbour that the merged route will
            // connect to.
            ContainerNode branchEnd = branchNodes[branchNodes.Count - 1];
            ContainerNode parentEnd = parentNodes[parentNodes.Count - 1];
            ContainerNode parentNext = parentNodes[1];

            bool cutMove;
            bool cutBranch;
            bool cutParent;
            if(isSpiral) {
                cutMove = moveNode != null && IsCutLengthNode_Spiral(this.Database, moveNode, true);
                cutBranch = IsCutLengthNode_Spiral(this.Database, branchEnd, true);
                cutParent = IsCutLengthNode_Spiral(this.Database, parentEnd, true);
            }
            else {
                cutMove = moveNode != null && IsCutLengthNode(this.Database, moveNode);
                cutBranch = IsCutLengthNode(this.Database, branchEnd);
                cutParent = IsCutLengthNode(this.Database, parentEnd);
            }

            // With a cut-length moveNode at the branch end, the ends swap if the parent end is cut
            // and are removed otherwise. At the parent end they swap unless the branch end is cut.
            // Anywhere else, nothing is removed. With no cut move node, they swap only when just
            // the parent end is cut, and are removed when either end is cut.
            bool swap;
            bool remove;
            if(cutMove && object.ReferenceEquals(moveNode, branchEnd)) {
                swap = cutParent;
                remove = !cutParent;
            }
            else if(cutMove && object.ReferenceEquals(moveNode, parentEnd)) {
                swap = !cutBranch;
                remove = cutBranch;
            }
            else if(cutMove) {
                swap = false;
                remove = false;
            }
            else {
                swap = cutParent && !cutBranch;
                remove = !swap && (cutBranch || cutParent);
            }

            // Swapping makes the parent side the one that survives; for non-inverted nodes, a
            // swapped-in end whose entity has mixed sizes stops the deletion.
            if(swap) {
                //  親側を残すように入れ替える
                ContainerNode ltemp = branchEnd;
                branchEnd = parentEnd;
                parentEnd = ltemp;
                parentNext = targetNode.Parent;
                if(!inversion) {
                    FacilityEntity fe = FindFacilityEntity(branchEnd);
                    if(fe != null && fe.ChainedItems != null && !fe.ChainedItems.IsAllSameSize(Size.GetSizeTable(this.DocumentSettings))) {
                        GC.KeepAlive(this);
                        return;
                    }
                }
                remove = true;
            }

            // Without removal, the gap between the two far ends is measured along the target's
            // line, chip lengths are subtracted, and a near-zero result removes the end notches.
            // For example, a gap of 600 with two chips of 300 leaves 0.
            if(!remove) {
                //  両端の間隔を求める
                Point pbranchEnd = targetNode.Movement.GetOnLinePoint(branchEnd.Movement.OrignPoint);
                Point pparentEnd = parentEnd.Movement.OrignPoint;
                ChainedItem branchEndItem = GetChainedItem(branchNodes[branchNodes.Count - 1], branchNodes[branchNodes.Count - 2]);
                if(branchEndItem != null) {
                    pbranchEnd = targetNode.Movement.GetOnLinePoint(branchEndItem.Point);
                }
                ChainedItem parentEndItem = GetChainedItem(parentNodes[parentNodes.Count - 1], parentNodes[parentNodes.Count - 2]);
                if(parentEndItem != null) {
                    pparentEnd = targetNode.Movement.GetOnLinePoint(parentEndItem.Point);
                }
                Point vlength = pbranchEnd - pparentEnd;
                double length = vlength.Length();
                // A chip second from the end on one side subtracts both of its item lengths, and
                // that side's last entry is dropped so the notch removal below targets the chip;
                // only one side is handled.
                if(branchNodes[branchNodes.Count - 2].Movement.IsChip() && 2 < branchNodes.Count) {
                    ChainedItem chip0 = GetChainedItem(branchNodes[branchNodes.Count - 2], branchNodes[branchNodes.Count - 1]);
                    if(chip0 != null) {
                        length -= chip0.Length;
                    }
                    ChainedItem chip1 = GetChainedItem(branchNodes[branchNodes.Count - 2], branchNodes[branchNodes.Count - 3]);
                    if(chip1 != null) {
                        length -= chip1.Length;
                    }
                    branchNodes.RemoveAt(branchNodes.Count - 1);
                }
                else if(parentNodes[parentNodes.Count - 2].Movement.IsChip() && 2 < parentNodes.Count) {
                    ChainedItem chip0 = GetChainedItem(parentNodes[parentNodes.Count - 2], parentNodes[parentNodes.Count - 1]);
                    if(chip0 != null) {
                        length -= chip0.Length;
                    }
                    ChainedItem chip1 = GetChainedItem(parentNodes[parentNodes.Count - 2], parentNodes[parentNodes.Count - 3]);
                    if(chip1 != null) {
                        length -= chip1.Length;
                    }
                    parentNodes.RemoveAt(parentNodes.Count - 1);
                }
                if(Calc.IsNearZero(length)) {
                    if(2 < branchNodes.Count) {
                        RemoveNotch(branchNodes[branchNodes.Count - 1], branchNodes[branchNodes.Count - 2]);
                    }
                    if(2 < parentNodes.Count) {
                        RemoveNotch(parentNodes[parentNodes.Count - 1], parentNodes[parentNodes.Count - 2]);
                    }
                }
                GC.KeepAlive(this);
                return;
            }

            // Removal path: the route beyond branchEnd takes over, as long as it is trimmable and
            // parentEnd is not already on its parent or branch side.
            if(parentEnd != null) {
                RemoveNotch(branchEnd);
                ContainerNode lroute = branchEnd.GetNodeToBranchingNodeOfOtherNodeSide(targetNode);
                if(lroute != null && lroute.Movement.CanTrim() && !lroute.IsRouteParentSide(parentEnd) && !lroute.IsRouteBranchSide(parentEnd)) {
                    List<ContainerNode> ldelete = new List<ContainerNode>();
                    ldelete.Add(targetNode);
                    DeleteSingleLine(ldelete, true);
                    // Moves the wedges hanging on extra branches over to lroute, repeating while
                    // the branch count keeps shrinking; starting at count+1 makes the first pass
                    // run.
                    int lbranchCount = targetNode.BranchNodeCount + 1;
                    if(1 < targetNode.BranchNodeCount) {
                        while(lbranchCount != targetNode.BranchNodeCount) {
                            lbranchCount = targetNode.BranchNodeCount;
                            WedgeTransfer(targetNode.get_Branch(1), targetNode, lroute);
                            if(targetNode.BranchNodeCount <= 1) {
                                break;
                            }
                        }
                    }
                    // The route entity is copied before deletion; lroute then links to parentNext
                    // in place of branchEnd, and parentNext to lroute in place of targetNode, with
                    // the head pointer following either deleted node.
                    CopyRouteEntity(lroute, targetNode);
                    DeleteEntity(targetNode);
                    DeleteEntity(branchEnd);
                    lroute.ReplaceOfNodeSide(branchEnd, parentNext);
                    if(object.ReferenceEquals(branchEnd, this.Nodes)) {
                        this.Nodes = lroute;
                    }
                    parentNext.ReplaceOfNodeSide(targetNode, lroute);
                    if(object.ReferenceEquals(targetNode, this.Nodes)) {
                        this.Nodes = lroute;
                    }
                    // Trims at parentEnd's origin, or for a junction at the centre of its chained
                    // item facing lroute; a direct neighbour with another parts subset gets a
                    // notch node first.
                    Point ptrim = parentEnd.Movement.OrignPoint;
                    if(parentEnd.Movement.IsJunction()) {
                        ContainerNode lside = parentEnd.GetNodeOfNodeSide(lroute);
                        if(lside != null) {
                            ChainedItem sideItem = GetChainedItem(parentEnd, lside);
                            if(sideItem != null) {
                                ptrim = sideItem.CenterPoint;
                            }
                        }
                    }
                    else if(object.ReferenceEquals(parentEnd, parentNext) && parentEnd.PartsSubSetID != lroute.PartsSubSetID) {
                        PartsSubSet lsubset = FindPartsSubSet(lroute.PartsSubSetID);
                        AddNotchNode(lroute, lsubset, 0, null, parentEnd, null, null, false);
                    }
                    TrimNode(lroute, parentEnd, ptrim);
                    lroute.FlagOr = ContainerNode.WorkFlag.Remake;
                    // The recursive call keeps merging along lroute until one of the checks above
                    // stops it.
                    DeleteNode(lroute, subset, layerID, size, moveNode, isSpiral);
                }
            }
        }

        /// <summary>
        /// ノード削除
        /// </summary>
        /// <param name="targetNode"></param>
        /// <param name="subset"></param>
        /// <param name="layerID"></param>
        /// <param name="size"></param>
        private void DeleteNode(ContainerNode targetNode, PartsSubSet subset, uint layerID, Size size) {
            // Convenience form with no move node and the non-spiral cut-length test.
            DeleteNode(targetNode, subset, layerID, size, null, false);
        }
        #endregion // 結合
    }
}
