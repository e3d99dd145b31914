/*
 * Adjusts node geometry inside a container of connected nodes and checks fire compartment
 * distances along a node chain. The adjustment methods handle re-tilting and height adjustment of
 * routes, shifting chains joined through junction parts, moving route edges onto chained item
 * points, clearing reverse flags, unifying edge routes by flow direction, assigning port numbers
 * and aligning refrigerant pipe normals. They read each node's Movement state (vector, origin
 * point, line, flags) and change geometry through MoveNode and TrimNode. Most of them then mark
 * nodes with WorkFlag.Remake so the nodes are rebuilt afterwards. InvestigationFireCompartment
 * walks a node list over a given distance and reports where it stopped, how much distance was
 * used, and error codes -1 to -4 through ref parameters.
 */
using ValleLia.Databases;
using ValleLia.Drawing;
using ValleLia.Entities.FacilityItems;
using ValleLia.Math;
using System;
using System.Collections.Generic;

namespace ValleLia.Entities.Facility {
    /// <summary>
    /// 本クラスはContainerに SetTiltNewRouteAndHeightAdjust() などを追加する分離クラスファイルです。
    /// </summary>
    public partial class Container {

        //勾配変更及び高さ調整
        //*****************************************************************
        /// <summary>
        /// 勾配変更・経路変更・高さ調整
        /// 作成日:2009/09/17
        /// </summary>
        /// <param name="group">移動・回転のデータ</param>
        /// <param name="nodelist">新規ノードリスト</param>
        void SetTiltNewRouteAndHeightAdjust(SelectionNodes group, List<ContainerNode> nodelist) {

            // Routes to re-tilt are gathered first and height-adjusted in a second pass, so one
            // route is collected only once even when both of its end nodes appear in nodelist.
            List<ContainerNode> routeRemakeNodeList = new List<ContainerNode>();

            //配列を曲げる
            if (nodelist != null && nodelist.Count > 0) {
                // Only non-route nodes start the search, because the search looks at the routes
                // connected to a node.
                foreach (ContainerNode node in nodelist) {
                    if (node.IsRoute()) {
                        continue;
                    }
                    // routeAdded limits each node to one collected route: the inner loop stops at
                    // the first route that qualifies.
                    bool routeAdded = false;
                    // The route index runs over parent and branch connections together, so
                    // GetRouteNode is asked for every connection of the node.
                    for (int i = 0; i < node.ParentNodeCount + node.BranchNodeCount; i++) {
                        ContainerNode routeNode = node.GetRouteNode(i);
                        if (routeNode == null) {
                            continue;
                        }
                        // Skipping already collected routes stops a route from being added a
                        // second time from its other end node.
                        if (routeRemakeNodeList.Contains(routeNode)) {
                            continue;
                        }
                        //移動不可は対象から除く
                        if (routeNode.IsOnRemakeMove()) {
                            continue;
                        }
                        if (!routeNode.Movement.CanTilt()) {
                            continue;
                        }
                        //最終ノード
                        ContainerNode tempm = GetMainNode_OtherMainNode(routeNode, node);
                        // tempm is the main node at the far end of the route from node. The route
                        // is taken only when that far end also moves, either as a boundary of the
                        // group or as another node in nodelist, so both ends of the route change
                        // together.
                        if (group.ContainsBoundary(tempm)) {
                            routeRemakeNodeList.Add(routeNode);
                            routeAdded = true;
                        } else if (nodelist.Contains(tempm)) {
                            routeRemakeNodeList.Add(routeNode);
                            routeAdded = true;
                        }
                        if (routeAdded) {
                            break;
                        }
                    }
                }
            }

            // Each collected route gets a slope hs taken from a neighbouring tiltable route, and
            // this slope is passed to HeightAdjust.
            if (routeRemakeNodeList != null && routeRemakeNodeList.Count > 0) {
                foreach (ContainerNode node in routeRemakeNodeList) {
                    // hs equal to 0 means no slope has been found yet, and the loop condition
                    // depends on it. A slope that is exactly zero therefore counts the same as no
                    // slope.
                    double hs = 0;

                    ContainerNode t1 = node.GetMainNodeOfParentSide();

                    ContainerNode t2 = t1;
                    ContainerNode inversionNode = t1;

                    double inversion = 1;
                    // The loop runs at most twice. Pass i = 0 reads the routes at the parent-side
                    // main node t1. Pass i = 1 reads the routes at the branch-side main node and
                    // multiplies the slope by -1. The second pass is skipped when the first one
                    // already set a nonzero hs.
                    for (int i = 0; hs == 0; i++) {
                        if (t2.Movement.CanChangeParts()) {
                            // The inner loop does not stop at a match, so when several routes
                            // qualify, the last one read decides hs.
                            for (int j = 0; j < t2.ParentNodeCount + t2.BranchNodeCount; j++) {
                                ContainerNode routenode = t2.GetRouteNode(j);
                                // Skipped are missing routes, the route being adjusted, and routes
                                // whose movement cannot tilt.
                                if (routenode == null | ReferenceEquals(routenode, node) || !routenode.Movement.CanTilt()) {
                                    continue;
                                }
                                Point routevector = routenode.Movement.Vector;
                                // If the route has a facility entity, the entity's vector is used
                                // instead of the movement vector.
                                FacilityEntity routeEntity = FindFacilityEntity(routenode);
                                if (routeEntity != null) {
                                    routevector = routeEntity.Vector;
                                }
                                // The slope is rise over horizontal run, with its sign chosen so
                                // it is read going away from t2. For example, Z = 2 with LengthXY
                                // = 5 gives 0.4 when t2 is on the branch side and -0.4 otherwise.
                                if (routenode.IsRouteBranchSide(t2)) {
                                    hs = routevector.Z / routevector.LengthXY();
                                } else {
                                    hs = -routevector.Z / routevector.LengthXY();
                                }
                                hs = inversion * hs;
                            }
                        }
                        // The branch-side main node comes from the route being adjusted, not from
                        // t2.
                        t2 = node.GetMainNodeOfBranchSide();

                        // From the second pass on, the slope is measured from the opposite end of
                        // the route, so its sign is flipped.
                        inversion = -1;

                        if (i >= 1) {
                            break;
                        }
                    }
                    // inversionNode stays the parent-side main node t1 whichever pass found hs. hs
                    // can still be 0 here if neither side had a tiltable route.
                    HeightAdjust(hs, node, inversionNode);
                }
            }
        }


        /// <summary>
        /// ジャンクション部によってジャンクション側ノードの移動マークを見て全部を移動する。
        /// </summary>
        /// 作成日: 2016/05/20
        /// <history>
        /// 2016/07/27 角度が入っていたので治しました。
        /// </history>
        void JunctionConnectPartsMove(SelectionNodes group, Point adjust_vector, bool slopeFlag) {

            //移動不可はのぞく
            List<ContainerNode> nodelist = null;
            // nextChainednodelist holds the chain found from the far end of a chain; it is used to
            // check that the two chains form a pair.
            List<ContainerNode> nextChainednodelist = null;

            nodelist = null;

            // Each selected node goes through at most one of two branches. The first handles
            // movable S-shaped main nodes; the second handles fixed non-route nodes.
            foreach (ContainerNode jynode in group.Selection) {
                //チェーン始点となるノードを処理します。
                if (!jynode.IsRoute() && jynode.Movement.CanChangeParts() && jynode.IsMainNode() && jynode.IsShapeS()) {
                    // The first branch acts only when the node's vector is not perpendicular to
                    // adjust_vector and slopeFlag is off. With a perpendicular vector the shift
                    // computed below would be near zero.
                    Point jymv = jynode.Movement.Vector;
                    if (jymv.IsVertical(adjust_vector) == false && slopeFlag == false) {

                        //探索系->nodelist
                        nodelist = null;
                        // IsConnectJunctionNode fills nodelist with the chain through the
                        // junction. Index 0 is the start, and the last element is the chain's far
                        // end, which the checks below test.
                        if (this.IsConnectJunctionNode(jynode, ref nodelist)) {

                            // Chains where the start node is a module node joined to a route node
                            // are left unchanged.
                            if (this.IsModuleNodeAndRouteNode(jynode)) {
                                continue;
                            }

                            //移動不可ノードを含んでいないならなにもしなくてよい
                            if (nodelist == null || nodelist.Count <= 2) {
                                // A chain of two or fewer nodes has no middle node to shift.
                                continue;
                            }

                            //下の移動でチェーン終始点が動くので除く
                            if (group.ContainsSelection(nodelist[nodelist.Count - 1])) {
                                continue;
                            }

                            Point vector;
                            Point vector_distance;

                            //vector jynodeからみたadjust_vector
                            vector = jynode.Movement.Vector;
                            // vector_distance is the node's own vector scaled by the part of
                            // adjust_vector that ComponentsOfVector gives along that vector. It is
                            // the share of the adjustment that lies along the chain.
                            vector_distance = (jynode.Movement.Vector * adjust_vector.ComponentsOfVector(vector));

                            // A near-zero shift leaves nothing to move, so the node is skipped
                            // before any trim or remake flag.
                            if ((vector_distance.IsNear())) {
                                continue;
                            }

                            //移動
                            for (int i = 0; i < nodelist.Count - 1; i++) {
                                // Only selected chain nodes move, excluding the far end. They move
                                // by the negated shift.
                                if (group.ContainsSelection(nodelist[i])) {
                                    Point movev = -vector_distance;
                                    MoveNode(nodelist[i], movev);
                                }
                            }
                            //nodelist->jynode
                            TrimNode(jynode);
                            // After trimming, jynode and the nodes around it are flagged for
                            // remaking so their geometry is rebuilt.
                            jynode.SetRemakeFlagOr_AroundNode(ContainerNode.WorkFlag.Remake);
                            // continue keeps the same node from also entering the second branch.
                            continue;
                        }
                    }
                }

                // The second branch handles non-route nodes that cannot change parts. Since such a
                // node stays fixed, the rest of its chain is moved toward it from the far end.
                if (!jynode.IsRoute() && !jynode.Movement.CanChangeParts()) {

                    nodelist = null;
                    if (!IsConnectJunctionNode(jynode, ref nodelist)) {
                        continue;
                    }

                    if (nodelist == null || nodelist.Count <= 2) {
                        continue;
                    }

                    if (group.ContainsSelection(nodelist[nodelist.Count - 1])) {
                        continue;
                    }
                    //結合部品側と固定部品リストを取得しておく
                    nextChainednodelist = null;
                    // The far end's own chain is also needed. The check below requires that chain
                    // to end back at jynode, so the two nodes face each other through the
                    // junction.
                    if (!IsConnectJunctionNode(nodelist[nodelist.Count - 1], ref nextChainednodelist)) {
                        continue;
                    }

                    //結合部品側が配管の場合は動かさない。
                    if (this.IsModuleNodeAndRouteNode(nodelist[nodelist.Count - 1])) {
                        // A far end that is a module node joined to a route node is not moved.
                        continue;
                    }


                    if (!(ReferenceEquals(nextChainednodelist[nextChainednodelist.Count - 1], jynode))) {
                        continue;
                    }


                    Point v;
                    Point vl;
                    vl = nodelist[nodelist.Count - 1].Movement.Vector;
                    // The shift is adjust_vector's component along the far end's vector, applied
                    // with a positive sign, unlike the negated shift in the first branch.
                    v = (nodelist[nodelist.Count - 1].Movement.Vector
                                * adjust_vector.ComponentsOfVector(vl));

                    if ((v.IsNear())) {
                        continue;
                    }

                    //移動
                    for (int i = 1; i < nodelist.Count; i++) {
                        // The walk starts at index 1, so the fixed jynode at index 0 never moves.
                        // Selected nodes are skipped because the group's own move already shifts
                        // them.
                        if (!(group.ContainsSelection(nodelist[i]))) {
                            MoveNode(nodelist[i], v);
                        }
                    }
                    //結合-消去
                    TrimNode(nodelist[nodelist.Count - 1]);
                    //再作成フラグ
                    nodelist[nodelist.Count - 1].SetRemakeFlagOr_AroundNode(ContainerNode.WorkFlag.Remake);
                    continue;
                }

            }

            System.GC.KeepAlive(this);
        }


        /// <summary>
        /// Moves the edges of every route around node in projection mode (flag false). A null node,
        /// or a node with just one connection, is left unchanged.
        /// </summary>
        private void EdgeCapeMove(ContainerNode node) {

            if (node == null) {
                return;
            }

            if (node.ParentNodeCount + node.BranchNodeCount == 1) {
                return;
            }

            for (var i = 0; i < (node.ParentNodeCount + node.BranchNodeCount); i++) {
                RouteEdgeCapeMove(node.GetRouteNode(i), false);
            }

            System.GC.KeepAlive(this);
        }



        /// <summary>
        /// 経路上のエッジによる自動移動
        /// ノードの変化も伴う
        /// </summary>
        /// <param name="routeNode">エッジを含んでいるか確認する経路</param>
        /// <param name="flag">位相直線をすべてのエッジから引くかフラグ OFF で投影 ON で直線</param>
        /// 作成日: 2017/02/27
        private bool RouteEdgeCapeMove(ContainerNode routeNode, bool flag) {

            // Stays false unless a move was actually applied, so a trim without a move still
            // returns false.
            bool retstatus = false;

            List<ContainerNode> beforenodelist = null;
            List<ContainerNode> afternodelist = null;
            // GetEdgeCapeMoveNodes fills the node chains on the before side and the after side of
            // routeNode. Both lists need at least two entries because element 1 of each is read
            // below.
            if (GetEdgeCapeMoveNodes(routeNode, ref beforenodelist, ref afternodelist) && beforenodelist != null && beforenodelist.Count > 1 && afternodelist != null && afternodelist.Count > 1) {

                Point vif;

                //始点は、もともとの保存されているチェーンの始点ですが、
                //新規接続エッジが含まれている場合は式が異なります。
                Point startPoint = beforenodelist[1].Movement.OrignPoint;

                // vend is the target point for the before chain. It is only used when the
                // after-side chained item exists.
                Point vend = new Point();
                // item is the chained item on the after-side node that faces routeNode. Without
                // it, nothing is moved or trimmed.
                FacilityItems.ChainedItem item = GetChainedItem(afternodelist[1], routeNode);
                if (item != null) {

                    vend = item.Point;

                    FacilityItems.ChainedItem item1 = GetChainedItem(beforenodelist[1], routeNode);
                    // When the before side also has a chained item facing the route, that item's
                    // point replaces the stored origin as the start point.
                    if (item1 != null) {
                        startPoint = item1.Point;
                    }

                    // flag true is the trim mode: the before chain is translated so that its start
                    // lands on vend.
                    if (flag) { //Trim時
                        // When the two items cannot connect and the after chain has more than two
                        // nodes, a collision pair is looked for. If the second-to-last after
                        // entity is created but the last one is not, the item between those two
                        // becomes the target, provided item1 can connect to it.
                        if(item1 != null && !item1.canConnect(item) && afternodelist.Count > 2 ){
                            
                            //衝突結合が存在するか
                            //衝突は対になり片方作られていない経路を抜きます
                            FacilityEntity fentsub = FindFacilityEntity(afternodelist[afternodelist.Count - 2]);
                            if (fentsub != null && fentsub.IsStatusCreate) {
                                FacilityEntity fentmain = FindFacilityEntity(afternodelist[afternodelist.Count - 1]);
                                if (fentmain == null || !fentmain.IsStatusCreate) {

                                    FacilityItems.ChainedItem item3 = GetChainedItem(afternodelist[afternodelist.Count - 1],afternodelist[afternodelist.Count - 2]);
                                    if (item3 != null  && item1.canConnect(item3)) {
                                        vend = item3.Point;
                                    }
                                }
                            }
                        }



                        //経路はもともとの始点→tendへと移動
                        //平行移動（始終点に移動するべき点）するベクトル
                        if (!startPoint.IsNear(vend)) {
                            // The translation is target minus start. For example, a start at
                            // (0,0,0) and vend at (100,0,0) shift the chain by (100,0,0).
                            vif = vend - startPoint;

                            // The walk starts at index 1, so element 0 of the before chain is not
                            // moved in trim mode.
                            for (int i = 1; i < beforenodelist.Count; i++) {
                                //routebefore→i
                                MoveNode(beforenodelist[i], vif);
                            }

                            // The route itself moves only when the after chain's last node can
                            // change parts. The route's start is moved onto that node's origin
                            // when afternodelist[1] is the route's parent; otherwise the route's
                            // end is moved. For example, an origin at (10,0,0) and a start at
                            // (8,0,0) move the route by (2,0,0).
                            if (afternodelist[afternodelist.Count - 1].Movement.CanChangeParts()) { //afterrouteの最終ノード
                                if (routeNode.IsParent(afternodelist[1])) {

                                    Line rl = routeNode.Movement.GetLine();

                                    vif = afternodelist[afternodelist.Count - 1].Movement.OrignPoint - rl.S;
                                }
                                else {
                                    Line rl = routeNode.Movement.GetLine();
                                    vif = afternodelist[afternodelist.Count - 1].Movement.OrignPoint - rl.E;
                                }

                                //afterroute->route
                                MoveNode(routeNode, vif);
                            }
                            // TrimNode below runs even when start and vend were already near, so
                            // the last before node is trimmed in both cases.
                            retstatus = true;
                           }
                        //加工のNodeを抜く
                        TrimNode(beforenodelist[beforenodelist.Count - 1]);
                    } else { //Add/Chg時 ポートナンバーを変化させます

                        // Add or change mode works only when the after chain ends at a branching
                        // node that can change parts and item.No is below 3.
                        ContainerNode aftermainnode = afternodelist[afternodelist.Count - 1];

                        //最後は分岐で限定する
                        if(aftermainnode.ParentNodeCount + aftermainnode.BranchNodeCount > 2 
                           && item.No < 3 
                           && afternodelist[afternodelist.Count - 1].Movement.CanChangeParts()) 

                        {

                            ContainerNode routenode = null;
                            // Port 1 selects the route on the port 2 side and port 2 selects the
                            // port 1 side. Any other number below 3 leaves routenode null, so
                            // nothing is moved.
                            switch (item.No){
                                //始端
                                case 1:
                                    routenode = afternodelist[afternodelist.Count - 1].GetRouteNodeOfPortNoSide(2);
                                    break;

                                //終端
                                case 2:
                                    routenode = afternodelist[afternodelist.Count - 1].GetRouteNodeOfPortNoSide(1);
                                    break;
                            }

                            if (routenode != null) {

                                Line fl = routeNode.Movement.GetLine();
                                Line bl = routeNode.Movement.GetLine();
                                Line rl = routenode.Movement.GetLine();

                                //ツリー側始点をルート特性配管側に投影
                                vif = rl.Project(bl.S) - fl.S;

                                // The shift brings the start of routeNode's line onto its
                                // projection on the opposite-port route. Here every before node
                                // from index 0 moves, unlike the trim branch.
                                for (int i = 0; i < beforenodelist.Count; i++) {
                                    MoveNode(beforenodelist[i], vif);
                                }
                                //トリム
                                TrimNode(beforenodelist[beforenodelist.Count - 1]);

                                // For an inverted route, the before chain is pushed out along
                                // item.Vector by the route length plus the gap from the after
                                // node's origin to the item point. For example, a route length of
                                // 1.0 and a gap of 0.3 push it by 1.3.
                                if (routeNode.Movement.IsInversion()) {
                                    //接続配管が反転する場合は接続配管長を考慮し延長する
                                    Point afterOrignPoint = afternodelist[afternodelist.Count - 1].Movement.OrignPoint;

                                    double length = afterOrignPoint.Distance(item.Point);
                                    if (Calc.IsNearZero(length)) {
                                        // A near-zero gap is replaced by 0.002, so the push always
                                        // goes slightly past the route length.
                                        length = 0.002;
                                    }

                                    Line befLine = routeNode.Movement.GetLine();

                                    length = befLine.Length() + length;

                                    vif = item.Vector * length;

                                    for (int i = 1; i < beforenodelist.Count; i++) {
                                        MoveNode(beforenodelist[i], vif);
                                    }
                                    TrimNode(beforenodelist[beforenodelist.Count - 1]);

                                }

                                retstatus = true;
                            }
                        }
                    }
                }
            }

            System.GC.KeepAlive(this);

            return retstatus;
        }

        /// <summary>
        /// Only cut-length nodes get the new shape type, but every node in the list is flagged for
        /// remaking. A null list changes nothing.
        /// </summary>
        private void SetMovementShapeTypeToCutLengthNode(List<ContainerNode> nodelist, string shapeType) {
            if (nodelist != null) {
                for (var i = 0; i < nodelist.Count; i++) {
                    if (IsCutLengthNode(base.Database, nodelist[i])) {
                        nodelist[i].Movement.Set(shapeType);
                    }
                    nodelist[i].FlagOr = ContainerNode.WorkFlag.Remake;
                }
            }

            System.GC.KeepAlive(this);
        }


        /// <summary>
        /// 経路追加時に反転フラグをクリアする
        /// </summary>
        /// 作成日: 2017/08/08
        private void ClearReverseFlagByAddRoute(ContainerNode node, FacilityEntity facilityEntity, Point vector, Viewport viewport) {

            // Nothing happens unless the reverse flag is set.
            if (node.Movement.ReverseFlag) {

                FacilityEntity fent = facilityEntity;
                // The given entity is reused only when it belongs to this node; otherwise the
                // node's own entity is looked up.
                if (facilityEntity == null || facilityEntity.ID != node.ID) {
                    fent = this.FindFacilityEntity(node);
                }

                //排出設備でない、もしくは、流入出の情報がない場合は、反転フラグをクリアします。
                if (fent != null && fent.GetDirectionChainedItemNo(viewport) > 0) {
                    List<short> items = fent.ChainedItems.FindVectors(vector);
                    if (items != null && items.Count == 1 && items[0] > 2) {
                        return;
                    }
                }

                node.Movement.Set(false);
            }

            System.GC.KeepAlive(this);
        }


        /// <summary>
        /// エッジ経路を集約する
        /// </summary>
        /// 作成日: 2017/08/31
        private bool UnifyRouteEdge(ContainerNode beforeNode, ContainerNode edgeNode, ContainerNode routeNode, int routePortNo) {

            // Returns true on every path except one: a chamber with exactly two connections that
            // is not in DivideSimulation returns false. Only matching flow directions trigger
            // unification.
            FacilityEntity fent = FindFacilityEntity(edgeNode);
            if (fent == null) {
                return true;
            }

            // The type comparison is exact, so subclasses of Chamber take the flow-direction path
            // below.
            if (fent.GetType() == typeof(Chamber)) {
                if (edgeNode.ParentNodeCount + edgeNode.BranchNodeCount != 2) {
                    //分岐や集約の場合は何もしない
                    System.GC.KeepAlive(this);
                    return true;
                }
                //チャンバー情報の取得
                Chamber chamber = fent as Chamber;
                if (chamber == null) {
                    return true;
                }
                if (chamber.DivideSimulation) {
                    //集約範囲のチャンバーは処理対象外とします。
                    System.GC.KeepAlive(this);
                    return true;
                }
                return false;
            }

            // The flow direction is read from the edge's port that faces beforeNode.
            int edgePortNo = edgeNode.GetPortNo(beforeNode);

            ChainedItem.FlowDirection flowEdge = fent.get_ChainedItemFlowDirection(edgePortNo);
            if (flowEdge == ChainedItem.FlowDirection.NONE) {
                //エッジが流入出両方抜き集約の対象外
                System.GC.KeepAlive(this);
                return true;
            }


            FacilityEntity fent2 = FindFacilityEntity(routeNode);
            if (fent2 == null) {
                return true;
            }

            ChainedItem.FlowDirection flow = fent2.get_ChainedItemFlowDirection(routePortNo);
            if (flow == ChainedItem.FlowDirection.NONE) {
                //集約on配管が流入出両方抜き集約の対象外
                System.GC.KeepAlive(this);
                return true;
            }

            // When the route entity displays its flow reversed, IN and OUT are swapped before
            // comparing. NONE cannot reach this point because it returned earlier.
            if (fent2.ReverseFlowDirectionDisplay) {
                flow = flow == ChainedItem.FlowDirection.IN ? ChainedItem.FlowDirection.OUT : ChainedItem.FlowDirection.IN;
            }

            // Example: an edge flowing OUT and a route port reading IN with reversed display
            // becomes OUT after the swap, so the route container is unified.
            if (flowEdge == flow) {
                List<ContainerNode> workContainerNodes = null;
                UnifyRouteContainer(fent2, false, false, ref workContainerNodes);
            }

            return true;
        }

        /// <summary>
        /// pipebend接続処理に関して切ったからここにほりこんだ
        /// </summary>
        /// <returns>pipebend接続処理可能かどうか</returns>
        /// 作成日: 2017/10/03
        private bool SetNodePortNoAndSetConnectEnd(ContainerNode junctionNode, ContainerNode routeNode, FacilityEntity fent, short itemNo) {

            // Each connection path of the junction is checked for one that ends at routeNode and
            // has at least two nodes. The first match sets connect end itemNo to false on fent,
            // gives the path's second node port itemNo on the junction, and returns true. If no
            // path matches, it returns false.
            for (int i = 0; i < (junctionNode.ParentNodeCount + junctionNode.BranchNodeCount); i++) {
                List<ContainerNode> ListNode = junctionNode.GetNodesToRouteNode(i);
                if (ListNode != null && ListNode.Count > 1 && ReferenceEquals(routeNode,ListNode[ListNode.Count - 1])) {

                    fent.SetConnectEnd(itemNo, false);

                    junctionNode.SetPortNo(ListNode[1], itemNo);

                    return true;
                }
            }

            System.GC.KeepAlive(this);

            return false;
        }



        /// <summary>
        /// Changes the route only when it is a refrigerant route, has a vertical vector, and
        /// IsPipeBendForRefrigerantPipe returns 1.
        /// </summary>
        private bool AlignRefrigerantPipeNormalForDivide(ContainerNode routenode) {

            if (!this.IsRefrigerantRouteNode(routenode, null)) {
                return false;
            }

            if (!routenode.IsVerticalVector()) {
                System.GC.KeepAlive(this);
                return false;
            }

            if (this.IsPipeBendForRefrigerantPipe(routenode) != 1) {
                return false;
            }

            //元配管の方向摂動を取得する
            FacilityEntity tgtEntity = FindEntity(routenode.ID) as FacilityEntity;

            if (tgtEntity != null) {

                //配管単位系の法線対比較する
                Point tgtNormal = routenode.Movement.Normal;
                Point curNormal = tgtEntity.Normal;

                // Parallel normals need no change, so false is returned. Only a non-parallel
                // entity normal causes a backup and an update.
                if (!curNormal.IsParallel(tgtNormal) ) {

                    // Backup is taken before LowerNormal is overwritten with the entity's normal.
                    Backup();

                    Point p = tgtEntity.Normal;
                    routenode.Movement.LowerNormal = p;

                    System.GC.KeepAlive(this);
                    return true;
                }
            }
            return false;
        }


        /// <summary>
        /// 防火区画確認
        /// 再帰計算を繰り返すのでパフォーマンスに注意
        /// 防火区画コントロールから毎回Splitを呼び出しているので
        /// </summary>
        /// <param name="nodes">構成するノードリスト</param>
        /// <param name="onpoint">調査開始ポイント</param>
        /// <param name="investigationLength">調査開始ポイントから防火区画範囲までの距離</param>
        /// <param name="damperLength">防火ダンパの長さ</param>
        /// <param name="retRouteNode">戻り値として調査していて止まったルートノード</param>
        /// <param name="retRouteOnPoint">戻り値として止まったルート上の点</param>
        /// <param name="retEffectivenessLangth">戻り値として止まっている経路にて有効になっている距離</param>
        /// <param name="retDefined">戻り値として確認結果が正常であることかどうかのフラグ</param>
        /// <param name="errorIndex">ダンパ部分を除いた部分でのエラー場所</param>
        /// <param name="errorIndexForDamper">ダンパ部分で発生したエラー場所</param>
        /// <param name="damperRouteNode">ダンパを特定するのに使用したルートノード</param>
        /// <param name="isFireCompartmentCheck">防火区画のチェックであるかどうか</param>
        /// 作成日: 2017/10/25
        bool InvestigationFireCompartment(
                                            List<ContainerNode> nodes,
                                            Point onpoint,
                                            double investigationLength,
                                            double damperLength,
                                            string materialPath,
                                            ref ContainerNode retRouteNode,
                                            ref Point retRouteOnPoint,
                                            ref double retEffectivenessLangth,
                                            ref bool retDefined,
                                            string damperName,
                                            ref int errorIndex,
                                            ref int errorIndexForDamper,
                                            ref ContainerNode damperRouteNode,
                                            bool isFireCompartmentCheck)

        {
            // retDefined starts true, and each failed check below clears it. errorIndex and
            // errorIndexForDamper are only written on failure, so otherwise they keep whatever
            // value the caller passed in.
            retRouteNode = null;
            retDefined = true;
            int i;
            //戻り値用の一時点を初期化
            //一時的にルートノードを追加を初期化
            ContainerNode retRouteNodeTemp = null;

            int j;

            // temp_investigationLength is the distance still left to walk. It is reduced by each
            // route that is fully passed.
            double temp_investigationLength = investigationLength;

            Point onpointtemp; //再帰とかしたら初期化を入れないといけない

            // onpointtemp is the current position of the walk. It starts at onpoint and moves to
            // route ends.
            onpointtemp = onpoint;

            //残距離を求めるためのベクトル
            Point nv = new Point();

            // The loop breaks at the route where the remaining distance runs out, so after a break
            // i indexes the stop route. Without a break, i equals nodes.Count and no stop point is
            // computed.
            for (i = 0; i < nodes.Count; i++) {
                //1.ルートの途中にsetするための判定

                if (nodes[i].IsRoute() && (i + 1 - 2 >= 0)) {

                    //ダクトが次のノードにある場合で防火ダンパを標方向の場合
                    bool isSetRouteFront = false;

                    // isSetRouteFront is true when the current candidate route is a duct-type
                    // route using T16 and a material path is given. In that case the candidate is
                    // kept instead of moving on to nodes[i].
                    if (retRouteNodeTemp != null) {
                        FacilityEntity tempFacility = FindFacilityEntity(retRouteNodeTemp);
                        //次の配管がダクトか？
                        if (tempFacility != null && tempFacility.IsRoute() && !string.IsNullOrEmpty(materialPath)) {
                            //次の配管がT4工法か？
                            if (tempFacility.T16 == true) {
                                //使用するかどうか
                                isSetRouteFront = tempFacility.IsUseT16() == true ? true : false;
                            }
                        }
                    }


                    //最初のルートperを決める
                    if (nodes[i].Movement.IsOnLine(onpoint, false) == false && retRouteNodeTemp == null) {

                        //ダクトの場合でt16で使用する場合は除外
                        if (isSetRouteFront == false) {
                            // With no candidate yet and onpoint not on this route's line, the
                            // route is accepted only when its end toward the previous node is near
                            // onpoint. Routes at index 0 are never candidates because i - 1 must
                            // be at least 0.
                            Point op = nodes[i].GetRoutePointOfNodeSide(nodes[i + 1 - 2]);
                            if (op.IsNear(onpoint)) {
                                retRouteNodeTemp = nodes[i];
                            }
                        }
                    } else { //上の判定を飛ばす場合
                        //ダクトの場合でt16で使用する場合は除外
                        if (isSetRouteFront == false) {
                            retRouteNodeTemp = nodes[i];
                        }
                    }


                    // nv is the negated direction from the next node toward the route. It is used
                    // after the loop to place the stop point.
                    if (retRouteNodeTemp != null && i + 1 < nodes.Count) {
                        //残距離を求めるためのベクトルの取得
                        nv = -nodes[i + 1].GetVectorOfNodeSide(retRouteNodeTemp);

                        Point rn = retRouteNodeTemp.GetRoutePointOfNodeSide(nodes[i + 1]);

                        // length is the distance from the current position to the route's end
                        // toward the next node.
                        double length = rn.Distance(onpointtemp);

                        // The walk stops when the remaining distance does not exceed this route's
                        // length (or nearly equals it), or when investigationLength is negative.
                        // Example: 500 left and a 300 route leave 200; a following 250 route then
                        // stops the walk.
                        if (!(temp_investigationLength > length) || Calc.IsNearValue(temp_investigationLength, length) || investigationLength < 0) {
                            break;
                        }

                        Line l1 = new Line(rn, onpointtemp);
                        temp_investigationLength = temp_investigationLength - length;

                        // The position moves to the passed route's end, then to the next route's
                        // end toward its predecessor, so the connecting parts in between are not
                        // counted as distance.
                        onpointtemp = rn;
                        for (j = i + 1; j < nodes.Count; j++) {
                            if (nodes[j].IsRoute()) {
                                onpointtemp = nodes[j].GetRoutePointOfNodeSide(nodes[j - 1]);
                                break;
                            }
                        }


                        // Material checks on the passed route: a missing parts subset gives -2,
                        // and a pipe without the route material path also gives -2. Ducts with a
                        // material path and nonzero length are checked geometrically.
                        PartsSubSet partsSubSet = FindPartsSubSet(retRouteNodeTemp.PartsSubSetID);
                        if (partsSubSet == null) {
                            retDefined = false;
                            errorIndex = -2;
                        } else {

                            if (partsSubSet.IsDuct()) {
                                if (!string.IsNullOrEmpty(materialPath) && !Calc.IsNearZero(GetRealLengthChainedItem1ToChainedItem2(retRouteNodeTemp))) { //ゼロ長を抜く

                                    FacilityEntity fentsub = FindFacilityEntity(retRouteNodeTemp);
                                    if (fentsub != null && fentsub.IsRoute() && fentsub.T16 == true && fentsub.IsUseT16()) {
                                        //ダクトかつt16で配管を使用する場合
                                        //最も長い経路で延長する
                                        FacilityItems.ChainedItem item1 = fentsub.GetChainedItem(1);
                                        FacilityItems.ChainedItem item2 = fentsub.GetChainedItem(2);
                                        if (item1 != null && item2 != null) {
                                            Line rl = new Line(item1.Point, item2.Point);

                                            // For a duct route using T16, onpoint must lie on the
                                            // line between chained items 1 and 2; otherwise -3 is
                                            // set.
                                            if (!rl.IsOnLine(onpoint)) {
                                                retDefined = false;
                                                errorIndex = -3;
                                            }
                                        } else {
                                            retDefined = false;
                                            errorIndex = -3;

                                        }
                                    } else {
                                        Line l3 = new Line();
                                        Line l2 = new Line();
                                        // For other ducts, the walked segment l1 must not cross l3
                                        // from GetRoutesLine. If that line cannot be found, -3 is
                                        // set as well.
                                        if (this.GetRoutesLine(nodes, i, ref l2, ref l3)) { //mnodesにてroutes全部
                                            if (l1.IsCrossOverLine(l3)) {
                                                retDefined = false;
                                                errorIndex = -3;
                                            }
                                        } else {

                                            retDefined = false;
                                            errorIndex = -3;
                                        }
                                    }

                                }

                            } else {

                                if (!partsSubSet.HaveRouteMaterialPath(materialPath)) {
                                    retDefined = false;
                                    errorIndex = -2;
                                }
                            }
                        }
                    }
                } else {
                    // Non-route parts passed after a candidate are checked too. A duct part that
                    // is not T16, uses T16 and is not a chip gives -3; a pipe missing the material
                    // path gives -2.
                    if (retRouteNodeTemp != null) {

                        PartsSubSet partsSubSet = FindPartsSubSet(nodes[i].PartsSubSetID);
                        if (partsSubSet == null) {
                            retDefined = false;
                            errorIndex = -2;
                        } else {

                            if (partsSubSet.IsDuct() && !string.IsNullOrEmpty(materialPath)) {
                               
                                FacilityEntity fenet = FindFacilityEntity(nodes[i]);
                                if (fenet != null) {
                                    if (!fenet.T16 && fenet.IsUseT16() && !fenet.IsChip()) { //t16か？skdかを示すnodelistは連結されているはず
                                        retDefined = false;
                                        errorIndex = -3;
                                    }
                                }

                            } else if (partsSubSet.IsPipe()) {

                                if (!partsSubSet.HaveRouteMaterialPath(materialPath)) {
                                    retDefined = false;
                                    errorIndex = -2;
                                }
                            }
                        }
                    }
                }
            }

            if (i < nodes.Count) {
                Line oprl;
                Point op;
                double rl;
                // A negative remaining distance is clamped to zero. The stop point op is the
                // current position moved along nv by the remaining distance; for example, (0,0,0)
                // with nv (1,0,0) and 200 left gives (200,0,0). Since oprl starts at op,
                // onpointtemp becomes op.
                if (temp_investigationLength >= 0) {
                    rl = temp_investigationLength;
                } else {
                    rl = 0;
                }
                op = onpointtemp + nv * rl;
                oprl = new Line(op, onpointtemp);
                onpointtemp = oprl.S;
                temp_investigationLength = 0;
                retRouteNode = retRouteNodeTemp;


                //2.ダクトが使用されている場合
                PartsSubSet partsSubSet = FindPartsSubSet(retRouteNodeTemp.PartsSubSetID);
                if (partsSubSet == null) {
                    retDefined = false;
                    errorIndex = -2;

                } else if (partsSubSet.IsDuct() && !string.IsNullOrEmpty(materialPath)) {

                    Line l3 = new Line();
                    Line l2 = new Line();

                    if (!this.GetRoutesLine(nodes, i, ref l2, ref l3)) {
                        retDefined = false;
                        errorIndex = -3;
                    } else {

                        //ダクトでゼロ長は許可しない
                        if (Calc.IsNearZero(GetRealLengthChainedItem1ToChainedItem2(retRouteNodeTemp))) { //ゼロ長を抜く
                            Line zl = new Line(l2.E, l3.E);

                            if (zl.IsOnLine(op)) {
                                if (!l3.E.IsNear(op)) {


                                    for (j = i + 1; j < nodes.Count; j++) {
                                        if (nodes[j].IsRoute()) {
                                            break;
                                        }
                                        FacilityEntity fenet = FindFacilityEntity(nodes[j]);
                                        if (fenet != null) {
                                            if (!fenet.T16 && fenet.IsUseT16() && !fenet.IsChip()) { //t16か？skdかを示すnodelistは連結されているはず   
                                                retDefined = false;
                                                errorIndex = -3;
                                                break;
                                            }
                                        }
                                    }
                                }
                            }
                        } else {

                            FacilityEntity fentsub = FindFacilityEntity(retRouteNodeTemp);
                            // For a duct with nonzero length that is not a T16 route in use, the
                            // final segment from op must not cross l3.
                            if ((fentsub == null || !fentsub.IsRoute() || fentsub.T16 == false || fentsub.IsUseT16() == false) && oprl.IsCrossOverLine(l3)) {
                                retDefined = false;
                                errorIndex = -3;
                            }
                        }
                    }
                } else if (partsSubSet.IsPipe()) {

                    if (!partsSubSet.HaveRouteMaterialPath(materialPath)) {
                        retDefined = false;
                        errorIndex = -2;
                    }
                }



                //3.ダンパが使用される場合
                if (!Calc.IsNearZero(damperLength)) {

                    //ダンパが配管の途中にあるかどうか
                    bool isSetDumperFront = false;

                    //ダンパ以降なので
                    for (j = i + 1; j < nodes.Count; j++) {
                        // If no later node is an exact Damper entity, errorIndexForDamper becomes
                        // -1, but the position checks still run.
                        FacilityEntity dfacilityEntity = FindFacilityEntity(nodes[j]);
                        if (dfacilityEntity != null && typeof(Damper) == dfacilityEntity.GetType()) { //solid以外では認識しない
                            isSetDumperFront = true;
                            break;
                        }
                    }
                    if (!isSetDumperFront) {
                        errorIndexForDamper = -1;
                    }

                    //位置チェック
                    //basenode以後で配管の端から差します。

                    for (int k = i + 1; k < nodes.Count; k++) {

                        // Routes after the stop point are checked against the stop route's parts
                        // subset. A duct route of nonzero length that is not a T16 route in use
                        // gives -4 and records the route in damperRouteNode.
                        if (nodes[k].IsRoute()) {

                            if(partsSubSet != null && partsSubSet.IsDuct()) {

                                if (!Calc.IsNearZero(GetRealLengthChainedItem1ToChainedItem2(nodes[k]))) {

                                    FacilityEntity fenrt = FindFacilityEntity(nodes[k]);
                                    if (fenrt == null || !fenrt.IsRoute() || fenrt.T16 == false || fenrt.IsUseT16() == false) {
                                        //非T4工法の場合
                                        //ダクトだがその他+ ゼロ長だったらダンパの対象としない
                                        retDefined = false;
                                        errorIndexForDamper = -4;
                                        damperRouteNode = nodes[k];
                                        break;
                                    }
                                }
                            } else if (partsSubSet != null && partsSubSet.IsPipe() &&  !partsSubSet.HaveRouteMaterialPath(materialPath)) {
                                retDefined = false;
                                errorIndex = -2;
                                break;
                            }

                        } else {
                            FacilityEntity fent = FindFacilityEntity(nodes[k]);
                            if (fent != null) {
                                if (typeof(Damper) == fent.GetType()) {
                                    // A damper directly after the stop route, where the stop route
                                    // has nonzero length and is not a T16 route in use, fails with
                                    // -4 when a material path is given.
                                    if (k == i + 1 && !Calc.IsNearZero(GetRealLengthChainedItem1ToChainedItem2(retRouteNodeTemp))) {
                                        //最後のENTが投入口のとき

                                        FacilityEntity fenrt = FindFacilityEntity(retRouteNodeTemp);

                                        //非ダクトT4が二つ連続のとき
                                        if (fenrt == null || !fenrt.IsRoute() || fenrt.T16 == false || fenrt.IsUseT16() == false) {
                                            if (!string.IsNullOrEmpty(materialPath)) {
                                                retDefined = false;
                                                errorIndexForDamper = -4;
                                                break;
                                            }
                                        }

                                    }

                                    Damper damper = fent as Damper;

                                    // A damper whose user code differs from damperName fails with
                                    // -4. The distance check runs only when the names match and
                                    // materialPath is empty.
                                    if (!(damper.UsersCode == damperName)) {
                                        retDefined = false;
                                        errorIndexForDamper = -4;
                                    } else if (string.IsNullOrEmpty(materialPath)) {


                                        //配管取得がルートの変更により必要になる
                                        short itemno;
                                        // The damper's port facing the previous node gives the
                                        // measuring point. If that chained item is missing, op is
                                        // used instead.
                                        itemno = (short)nodes[k].GetPortNo(nodes[k - 1]);
                                        FacilityItems.ChainedItem item1 = fent.GetChainedItem(itemno);
                                        Point item;
                                        if (item1 != null) {
                                            item = item1.Point;
                                        } else {
                                            item = op;
                                        }

                                        if (isFireCompartmentCheck) {
                                            double damperLength2 = damper.Length * 0.5;
                                            //防火区画確認で（貫通距離+ダンパの半分の距離）がサーチ距離を超えたら警告とする
                                            if ((Calc.Round((onpoint.Distance(item))) + damperLength2) > investigationLength) {
                                                retDefined = false;
                                                errorIndexForDamper = -4;
                                            }
                                        } else {

                                            //防火区画外で
                                            if ((Calc.Round((onpoint.Distance(item)))) > investigationLength) {
                                                retDefined = false;
                                                errorIndexForDamper = -4;
                                            }
                                        }

                                    }
                                    // The first damper reached ends the walk, whether or not it
                                    // passed.
                                    break;
                                }

                                // An unusable T16 part met before any damper ends the walk. When a
                                // damper exists further on, -4 is set, and -3 as well if a
                                // material path is given. damperRouteNode then becomes the
                                // preceding route, taken one or two nodes back.
                                if (!fent.T16 && fent.IsUseT16() && !fent.IsChip()) {
                                    //ダンパより前に使用できない部品がある場合
                                    if (isSetDumperFront) {
                                        if (!string.IsNullOrEmpty(materialPath)) {
                                            retDefined = false;
                                            errorIndex = -3;
                                            errorIndexForDamper = -4;
                                        } else {
                                            errorIndexForDamper = -4;
                                        }

                                        if (i >= 1) {
                                            if (nodes[k - 1].IsRoute()) {
                                                damperRouteNode = nodes[k - 1];
                                            } else {
                                                damperRouteNode = nodes[k - 2];
                                            }
                                        }
                                    }
                                    break;
                                }
                            }
                        }
                    }
                }
            }

            // When the walk never stopped, the last candidate is reported. With no candidate at
            // all, only a fire compartment check carries on; otherwise false is returned and the
            // remaining outputs are left as they were.
            if (retRouteNode == null) {
                retRouteNode = retRouteNodeTemp;

                if (retRouteNodeTemp == null) {
                    //終了
                    if (!isFireCompartmentCheck) {
                        return false; //ダンパ確認でここが実行されている場合処置しない。
                    }
                }
            }
            retRouteOnPoint = onpointtemp;

            double r2;
            if (temp_investigationLength >= 0) {
                r2 = temp_investigationLength;
            } else {
                r2 = 0;
            }
            // The distance used is the investigated length minus what is left. A stopped walk sets
            // the remainder to 0, so it reports the full length; a walk that ran out after 300 of
            // 500 reports 300.
            retEffectivenessLangth = investigationLength - r2;

            // This block runs only when checks passed and distance is left over, that is, when the
            // node list ended before the full distance was walked. The last node must then be the
            // damper.
            if (retDefined && !Calc.IsNearZero(temp_investigationLength)) {

                Damper regulationPoint = null;
                if (!Calc.IsNearZero(damperLength)) {
                    //ダンパ検索
                    int vcount = nodes.Count - 1;
                    // With a zero damperLength no lookup is done, so regulationPoint stays null
                    // and -4 follows.
                    regulationPoint = (FindEntity(nodes[vcount].ID)) as Damper;
                }

                if (regulationPoint == null) {
                    retDefined = false;
                    errorIndexForDamper = -4;


                    // With at least three nodes, the reported damper route is the second-to-last
                    // node if it is a route, otherwise the third-to-last.
                    if (nodes.Count >= 3) {

                        ContainerNode tempdamperBaseNode;
                        if (nodes[nodes.Count - 2].IsRoute() == true)
                            tempdamperBaseNode = nodes[nodes.Count - 2];
                        else
                            tempdamperBaseNode = nodes[nodes.Count - 3];

                        damperRouteNode = tempdamperBaseNode;
                    }
                } else {
                    FacilityEntity rf = FindFacilityEntity(retRouteNode);
                    if (regulationPoint.UsersCode != damperName) {
                        retDefined = false;
                        errorIndexForDamper = -4;
                    } else {
                        //防火区画確認で（調査距離+ダンパの半分の距離）がサーチ距離を超えたら警告とする
                        if (rf != null && rf.T16 == false) { //パイプのみ
                            double damperLength2 = regulationPoint.Length * 0.5;
                            if ((retEffectivenessLangth + damperLength2) > investigationLength) {
                                retDefined = false;
                                errorIndexForDamper = -4;
                            }
                        }

                        // With no route found during a fire compartment check, half the damper
                        // length alone must fit within the search distance.
                        if (retRouteNode == null && isFireCompartmentCheck) {
                            if (regulationPoint.Length * 0.5 > investigationLength) {
                                retDefined = false;
                                errorIndexForDamper = -4;
                            }
                        }

                    }
                }
            }

            System.GC.KeepAlive(this);

            // Every path reaching here returns true. Whether the checks passed is reported through
            // retDefined, not through the return value.
            return true;
        }
    }
}
