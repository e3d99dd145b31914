/*
 * Joins two route graphs at union connectors by picking the pair of nodes that face each other and
 * the line between them. The partner node can come from another container, whose graph is merged
 * in and whose container is deleted once the join is sure to go ahead. Depending on which side is
 * a route or a free end, the code splits a route, links node to node, or bridges a gap with a duct
 * piece. The duct piece's length is clamped between a lower and an upper bound. Afterwards parts
 * are rebuilt and the check results decide success. Separate entry points add a proxy node between
 * two coinciding flanges, or turn an S-shaped joint into a notch attached to a part.
 */
namespace ValleLia.Entities.Facility;

using ValleLia.Databases;
using ValleLia.Drawing;
using ValleLia.Entities.FacilityItems;
using ValleLia.Math;
using ValleLia.Primitives;
using ValleLia.Tools;
using System;
using System.Linq;

partial class Container
{
    /// <summary>
    /// 指定したユニオンコネクタと、このコンテナ内のユニオンコネクタを結合します。<br/>
    /// 結合したどちらかの端部に新しいユニオンコネクタを挿入します。<br/>
    /// ただし、結合するルート間にスペースがある場合（結線結合時など）は、<br/>
    /// 配管部材を作成して、新しいユニオンコネクタを挿入してスペースを埋めます。
    /// </summary>
    /// <param name=" unionID ">ユニオンコネクタ図形ID。</param>
    /// <param name=" entity ">
    /// ユニオンコネクタと接続するルートシステム要素のオブジェクト。<br/>
    /// ルートシステム要素はこのコンテナ内のものである必要が有る。
    /// </param>
    /// <param name="reverseHopper">追加するホッパーのオブジェクトを逆さにするフラグ</param>
    /// <param name="connectNode">
    /// 結合の際、配管部材を作成した場合、追加されるユニオンコネクタにより<br/>
    /// 未接続になるコンテナノードオブジェクトが戻る。<br/>
    /// 未接続になるコンテナノードがない場合は、ぬるが戻る。<br/>
    /// </param>
    /// <param name="deleteID">削除時のメッセージに含める図形のID</param>
    private bool UnionContainer(uint unionID, FacilityEntity entity, bool reverseHopper, ref ContainerNode connectNode, ref uint deleteID)
    {
        // A zero id or null entity is refused before any backup, so nothing is recorded for a call
        // that cannot proceed.
        if (unionID == 0 || entity == null) return false;

        // 作成前の状態を記憶
        base.Backup();

        // Stays null when both sides are in this container; it is set only in the other-container
        // branch and later passed to DeleteContainer after the split or link step succeeds.
        Container container = null;
        // node is the union side of the join; later it supplies the subset id for layer checks and
        // is the node whose flow direction may be revised.
        var node = GetNode(unionID);
        if (node == null) return false;

        // 曲がりルートならば、パラメータを保存して、
        // 最終的に元のルートに戻す
        var unionOrigin = FindFacilityEntity(unionID);
        if (node.IsRoute()
            && unionOrigin != null)
        {
            // The settings object is attached to the node before GetBendRouteParameter fills it,
            // so the node keeps exactly the object that receives the bend values.
            node.WorkBendRouteParameter = new SettingsProvider();
            unionOrigin.GetBendRouteParameter(node.WorkBendRouteParameter);
        }

        ContainerNode centerNode0;
        // When the partner entity belongs to this container its node is read from this graph;
        // otherwise it is read from the partner's own container.
        if (this.ID == entity.ContainerID)
        {
            // 結合するものと同じコンテナオブジェクトから取得する
            centerNode0 = GetNode(entity.ID);
            if (centerNode0 == null) return false;

            // ユニオンが直線上にある場合は、接続されているルートでなければ結合しない
            var nodes = centerNode0.GetStraight();
            // This applies only when the union id is among the nodes in a straight line with the
            // partner. In that case the union must be the route directly on the partner's parent
            // side or its first branch side. For example, a union lying on the same line but two
            // routes away returns false.
            if (nodes != null && nodes.Any(straight => straight.ID == unionID))
            {
                var centerRouteNode0 = centerNode0.GetRouteNodeOfParentSide();
                var centerRouteNode1 = centerNode0.GetRouteNodeOfBranchSide(0);
                if ((centerRouteNode0 == null || centerRouteNode0.ID != unionID)
                    && (centerRouteNode1 == null || centerRouteNode1.ID != unionID))
                    return false;
            }
        }
        else
        {
            // 別コンテナのコンテナオブジェクトから取得する
            container = FindEntity(entity.ContainerID) as Container;
            if (container == null) return false;

            // The partner container is backed up before its layer or graph is changed, so both
            // sides can be restored if the join later fails.
            container.Backup();

            centerNode0 = container.GetNode(entity.ID);
            if (centerNode0 == null) return false;

            // ユニオンオリジン図形のパートＩＤ情報を取得
            UnionPurpose(container, node, centerNode0);

            // ユニオン結合コネクタの図形を取得
            FacilityEntity origin = FindFacilityEntity(node);

            // Whichever side already fits the other's subset gives its layer. If the entity needs
            // a change for the union's subset, the partner container takes the origin's layer,
            // unless the origin would need a change too. Otherwise, if only the origin needs a
            // change for the partner's subset, this container takes the entity's layer.
            if (IsChangeElectricLayer(entity, node.PartsSubSetID))
            {
                if (origin != null
                    && !IsChangeElectricLayer(origin, node.PartsSubSetID))
                    container.SetElectricLayer(origin.LayerID, node.PartsSubSetID);
            }
            else if (IsChangeElectricLayer(origin, centerNode0.PartsSubSetID)
                     && !IsChangeElectricLayer(entity, centerNode0.PartsSubSetID))
                SetElectricLayer(entity.LayerID, centerNode0.PartsSubSetID);
        }

        // These working values are filled by the two info helpers below. isNeedRemakeUnlock starts
        // true, and the shown helper leaves it unchanged.
        var unionConnectLine = default(ValleLia.Math.Line);
        ContainerNode lockEdge = null, lockEdgeChild = null;
        bool isNeedRemakeUnlock = true;
        bool isHopper = false;
        bool isDixedLength = false;
        double attribute1Length = 0, attribute2Length = 0, realLength = 0;

        // Chooses lockEdge on the union side and lockEdgeChild on the partner side. The line runs
        // from S on the union side to E on the partner side, and any gap between them sets
        // isDixedLength and realLength.
        UnionContainer_RouteConnectInfo(
            node, centerNode0,
            ref lockEdge, ref lockEdgeChild, ref unionConnectLine, ref realLength, ref isDixedLength, ref deleteID);
        // A nonzero deleteID ends the join with true before anything is split or linked; the route
        // lookup leaves the value as the caller passed it.
        if (deleteID != 0) return true;

        // Sets isHopper when the two sizes differ, and reads each side's EdgeLength parameter.
        // These values are used only when sizing a duct piece in the edge-to-edge case.
        UnionContainer_RectRouteConnectInfo(
            unionOrigin, entity,
            isDixedLength,
            ref unionConnectLine, ref isHopper, ref attribute1Length, ref attribute2Length, ref isNeedRemakeUnlock);

        // Either end being null means the route lookup got no partner, so the join is refused.
        if (lockEdge == null || lockEdgeChild == null) return false;

        // 分割でき、接続できない場合はエラー
        if (!lockEdge.Movement.IsRoute() && !lockEdge.Movement.CanTurn())
            return false;

        // The partner end follows the same rule as the union end: it must be a route or be able to
        // turn.
        if (!lockEdgeChild.Movement.IsRoute() && !lockEdgeChild.Movement.CanTurn())
            return false;

        // connectNode is reset so the caller sees null unless a branch below assigns it.
        connectNode = null;
        ContainerNode baseNode = null, working = null;
        var enableAutoConnect = false;

        // The cases are tried in order: union end is a route and partner is a free end; the mirror
        // of that; union end is free and partner is free or linked; only partner is free; both
        // linked. A free end is a node with exactly one link.
        if (lockEdge.Movement.IsRoute()
            && lockEdgeChild.ParentNodeCount + lockEdgeChild.BranchNodeCount == 1)
        {
            // The route is trimmed and divided at S so the free partner end can attach at E. A
            // failure returns false while the backups are still held.
            if (!TrimAndDivideModuleRouteNode_EdgeToRoute(
                lockEdge, unionConnectLine.S, lockEdgeChild, unionConnectLine.E))
                return false;

            RecoverSubSetIDByEdgeNode(lockEdgeChild);

            // Deleted only after the trim succeeded, so a failed trim leaves the partner container
            // in place.
            DeleteContainer(container);

            var newNode = ConnectNodeToRoute(lockEdge, unionConnectLine.S, lockEdgeChild, unionConnectLine.E);
            connectNode = newNode;
            baseNode = centerNode0;

            // When the joined node is itself a route, the result reported is a branching neighbour
            // with more than two links. Node 1 wins when both ends branch. For example, neighbours
            // with 3 and 2 links give node 0; with 3 and 4 links they give node 1.
            if (newNode != null && newNode.Movement.IsRoute())
            {
                // 接続対象がルートの場合は、分岐しているノードを接続先にする
                baseNode = connectNode;
                connectNode = null;
                if (baseNode.get_Node(0) != null)
                {
                    var node0 = baseNode.get_Node(0);
                    if (node0.ParentNodeCount + node0.BranchNodeCount > 2)
                        connectNode = node0;
                }
                if (baseNode.get_Node(1) != null)
                {
                    var node1 = baseNode.get_Node(1);
                    if (node1.ParentNodeCount + node1.BranchNodeCount > 2)
                        connectNode = node1;
                }
            }

            if (!isNeedRemakeUnlock && newNode != null)
                ConnectedNodeRevice(newNode);
        }
        else if (lockEdgeChild.Movement.IsRoute()
                 && lockEdge.ParentNodeCount + lockEdge.BranchNodeCount == 1)
        {
            // Mirror of the first case. The partner route is divided at E and the free union end
            // attaches at S, so the line ends are passed in swapped order.
            if (!TrimAndDivideModuleRouteNode_EdgeToRoute(
                lockEdgeChild, unionConnectLine.E, lockEdge, unionConnectLine.S))
                return false;

            RecoverSubSetIDByEdgeNode(lockEdge);

            DeleteContainer(container);

            var newNode = ConnectNodeToRoute(lockEdgeChild, unionConnectLine.E, lockEdge, unionConnectLine.S);
            connectNode = newNode;
            // baseNode here is the union node, while the mirrored case above uses the partner
            // node.
            baseNode = node;

            if (newNode != null && newNode.Movement.IsRoute())
            {
                // 接続対象がルートの場合は、分岐しているノードを接続先にする
                baseNode = connectNode;
                connectNode = null;
                if (baseNode.get_Node(0) != null)
                {
                    var node0 = baseNode.get_Node(0);
                    if (node0.ParentNodeCount + node0.BranchNodeCount > 2)
                        connectNode = node0;
                }
                if (baseNode.get_Node(1) != null)
                {
                    var node1 = baseNode.get_Node(1);
                    if (node1.ParentNodeCount + node1.BranchNodeCount > 2)
                        connectNode = node1;
                }
            }

            if (!isNeedRemakeUnlock && newNode != null)
                ConnectedNodeRevice(newNode);
        }
        else if (lockEdge.ParentNodeCount + lockEdge.BranchNodeCount == 1)
        {
            // The union end is free and neither end was a route with a free counterpart, so the
            // union end's subset id is restored before it is linked.
            RecoverSubSetIDByEdgeNode(lockEdge);

            // When both ends are free, their outermost members are joined directly along the
            // connect line.
            if (lockEdgeChild.ParentNodeCount + lockEdgeChild.BranchNodeCount == 1)
            {
                // ルートの最外縁と、ルートの最外縁とを合わせる
                RecoverSubSetIDByEdgeNode(lockEdgeChild);

                // 線引きしたルートを分割する
                if (!TrimAndDivideModuleRouteNode_EdgeToEdge(
                    lockEdge, ref unionConnectLine.S, lockEdgeChild, ref unionConnectLine.E))
                    return false;

                // 最外縁の部材同士を結合する
                DeleteContainer(container);

                // The helper always clears enableAutoConnect and sets baseNode to the partner
                // node, so the block below runs after every edge-to-edge join.
                var newNode = UnionContainer_EdgeNodeToEdgeNode(
                    ref lockEdge, ref lockEdgeChild, unionConnectLine, node, centerNode0,
                    reverseHopper, ref enableAutoConnect, ref baseNode);
                if (!enableAutoConnect)
                {
                    connectNode = newNode;

                    // Only rectangular or circular duct subsets get a sized joint piece. A
                    // circular duct is always treated as a hopper here.
                    var partsSubSet = newNode != null ? FindEntity(newNode.PartsSubSetID) as PartsSubSet : null;
                    if (partsSubSet != null)
                    {
                        if (partsSubSet.IsRectDuct() || partsSubSet.IsCircleDuct())
                        {
                            if (partsSubSet.IsCircleDuct()) isHopper = true;

                            // working marks the new node as a candidate for the movement flip
                            // applied after flow revision.
                            working = newNode;
                            // A length is set only when a real gap separated the two ends.
                            if (newNode != null && isDixedLength)
                            {
                                var material = new SettingsProvider();
                                var lengthFormula = realLength;

                                // 隣の部材と重ならないように、接続相手の大きさを足した長さを下限にする
                                if (!isHopper)
                                {
                                    // The lower bound is the larger edge length plus the partner
                                    // size. A rect entity uses W when the entity side's edge
                                    // length is larger, H otherwise, and other shapes use MaxSize.
                                    // Example: a 300 gap, edge lengths 150 and 200, and W 400 give
                                    // 600.
                                    double boundEdgeLength, boundSize;
                                    if (attribute2Length > attribute1Length)
                                    {
                                        boundEdgeLength = attribute2Length;
                                        if (entity.Size.IsRectDuctCategory()) boundSize = entity.Size.W;
                                        else boundSize = entity.Size.MaxSize;
                                    }
                                    else
                                    {
                                        boundEdgeLength = attribute1Length;
                                        if (entity.Size.IsRectDuctCategory()) boundSize = entity.Size.H;
                                        else boundSize = entity.Size.MaxSize;
                                    }
                                    var otherCompactedLength = boundSize + boundEdgeLength;

                                    if (lengthFormula < otherCompactedLength)
                                        lengthFormula = otherCompactedLength;
                                }

                                // 上限は定尺長さ、指定がなければ既定値
                                string lengthName = null;
                                // The upper bound is the entity's "定尺長さ" parameter when present,
                                // else 1200 for a hopper and 1700 otherwise. A 2000 gap without
                                // the parameter on a non-hopper becomes 1700.
                                double lengthFormulaMaximum;
                                if (entity.GetParameter("定尺長さ", ref lengthName))
                                    lengthFormulaMaximum = StringConvert.ToDouble(lengthName);
                                else if (isHopper) lengthFormulaMaximum = 1200;
                                else lengthFormulaMaximum = 1700;
                                if (lengthFormula > lengthFormulaMaximum)
                                    lengthFormula = lengthFormulaMaximum;

                                // 長さが求まらない場合は既定の長さにする
                                if (lengthFormula <= 0.001)
                                {
                                    // A length of 0.001 or less, from a zero gap or a zero
                                    // parameter, falls back to the DuctJoint default for the piece
                                    // type.
                                    if (isHopper)
                                        lengthFormula = DuctJoint.DefaultHopperLength;
                                    else lengthFormula = DuctJoint.DefaultScurveLength;
                                }
                                // The length is handed to the node as a duct parameter, and the
                                // unconditional remake flag forces the piece to be rebuilt with
                                // it.
                                material.set_Double("Length", lengthFormula);
                                newNode.WorkDuctParameter = material;
                                newNode.FlagOr = ContainerNode.WorkFlag.RemakeUnconditional;

                                // When the created joint is a cube-cylinder hopper, working is
                                // cleared so its movement is not flipped later.
                                var jointNormalLength = CreateJointAndNotch(newNode, null, 0, null);

                                if (jointNormalLength != null && jointNormalLength.IsCubeCylinderHopper())
                                    working = null;
                            }
                        }

                        // 戻し処理
                        if (!isNeedRemakeUnlock && newNode != null)
                        {
                            // FlagXor toggles the bit that FlagOr just set, so RemakeMove is on
                            // for the partner only during ConnectedNodeRevice.
                            centerNode0.FlagOr = ContainerNode.WorkFlag.RemakeMove;
                            var movedNodes = ConnectedNodeRevice(newNode);
                            centerNode0.FlagXor = ContainerNode.WorkFlag.RemakeMove;

                            // 戻しで移動がなかった場合は、フランジを基点として戻す
                            if (movedNodes == null || movedNodes.Count == 0)
                            {
                                // Without any moved node, the new node is moved by the locked
                                // flange vector and trimmed, instead of being left where the join
                                // placed it.
                                var locked = GetLockedFlangeVector(node, newNode, false);
                                MoveNode(newNode, locked);
                                TrimNode(newNode);
                            }

                            working = null;
                        }
                    }
                }
            }
            else
            {
                // The union end is free but the partner is linked elsewhere, so the two nodes are
                // linked directly with ConnectNodeToNode.
                DeleteContainer(container);

                var newNode = ConnectNodeToNode(lockEdge, unionConnectLine.S, lockEdgeChild, unionConnectLine.E);
                connectNode = newNode;
                baseNode = node;

                if (newNode != null && newNode.Movement.IsRoute())
                {
                    // 接続対象がルートの場合は、分岐しているノードを接続先にする
                    baseNode = connectNode;
                    connectNode = null;
                    if (baseNode.get_Node(0) != null)
                    {
                        var node0 = baseNode.get_Node(0);
                        if (node0.ParentNodeCount + node0.BranchNodeCount > 2)
                            connectNode = node0;
                    }
                    if (baseNode.get_Node(1) != null)
                    {
                        var node1 = baseNode.get_Node(1);
                        if (node1.ParentNodeCount + node1.BranchNodeCount > 2)
                            connectNode = node1;
                    }
                }
                else if (connectNode != null && !connectNode.Movement.IsRoute() && baseNode != null)
                {
                    // 逆転を制御するベクトルを取得する
                    var vector = -baseNode.GetVector(connectNode);

                    // For a non-route result, the reverse flag is cleared using the negated vector
                    // between baseNode and connectNode in the current viewport.
                    ClearReverseFlagByAddRoute(connectNode, null, vector, this.CurrentViewport);
                }

                if (!isNeedRemakeUnlock && newNode != null)
                    ConnectedNodeRevice(newNode);
            }
        }
        else if (lockEdgeChild.ParentNodeCount + lockEdgeChild.BranchNodeCount == 1)
        {
            // The partner end is free and the union end is linked, so the partner is linked to the
            // union node with the line ends swapped.
            RecoverSubSetIDByEdgeNode(lockEdgeChild);
            DeleteContainer(container);

            var newNode = ConnectNodeToNode(lockEdgeChild, unionConnectLine.E, lockEdge, unionConnectLine.S);
            connectNode = newNode;
            baseNode = centerNode0;

            if (newNode != null && newNode.Movement.IsRoute())
            {
                // 接続対象がルートの場合は、分岐しているノードを接続先にする
                baseNode = connectNode;
                connectNode = null;
                if (baseNode.get_Node(0) != null)
                {
                    var node0 = baseNode.get_Node(0);
                    if (node0.ParentNodeCount + node0.BranchNodeCount > 2)
                        connectNode = node0;
                }
                if (baseNode.get_Node(1) != null)
                {
                    var node1 = baseNode.get_Node(1);
                    if (node1.ParentNodeCount + node1.BranchNodeCount > 2)
                        connectNode = node1;
                }
            }
            else if (connectNode != null && !connectNode.Movement.IsRoute() && baseNode != null)
            {
                // 逆転を制御するベクトルを取得する
                var vector = -baseNode.GetVector(connectNode);

                ClearReverseFlagByAddRoute(connectNode, null, vector, this.CurrentViewport);
            }

            if (!isNeedRemakeUnlock && newNode != null)
                ConnectedNodeRevice(newNode);
        }
        else
        {
            // どちらも接続されている場合は、同じノードのときだけルート同士を接続する
            if (!ReferenceEquals(lockEdge, lockEdgeChild)) return false;

            // Both ends are already linked. The join goes ahead only when both sides resolved to
            // the same node, and routes around its branches and parent are marked for remake
            // first.
            if (lockEdge.get_Branch(0) != null)
                lockEdge.get_Branch(0).SetRemakeFlag_AroundNode(ContainerNode.WorkFlag.Remake);
            if (lockEdge.Parent != null)
                lockEdge.Parent.SetRemakeFlag_AroundNode(ContainerNode.WorkFlag.Remake);
            else lockEdge.get_Branch(1).SetRemakeFlag_AroundNode(ContainerNode.WorkFlag.Remake);

            ContainerNode routeNode0 = null, routeNode1 = null;

            // Only a node with exactly two links has two routes to connect; otherwise both stay
            // null and IsConnectRouteNode decides with nulls.
            if (lockEdge.ParentNodeCount + lockEdge.BranchNodeCount == 2)
            {
                routeNode0 = lockEdge.GetRouteNodeOfBranchSide(0);
                routeNode1 = lockEdge.GetRouteNodeOfParentSide();
                if (routeNode1 == null) routeNode1 = lockEdge.GetRouteNodeOfBranchSide(1);
            }
            if (!IsConnectRouteNode(routeNode0, routeNode1)) return false;

            // Falls back to the work id when the route's id has no entity.
            var conEntity = FindFacilityEntity(routeNode1.ID);
            if (conEntity == null) conEntity = FindFacilityEntity(routeNode1.WorkID);

            // The link direction depends on whether the second route's entity is a display
            // primitive. baseNode is the route on the other side.
            if (conEntity != null && !conEntity.IsDisplayPrimitive())
            {
                ConnectNode(lockEdge, routeNode1, routeNode0);
                baseNode = routeNode0;
            }
            else
            {
                ConnectNode(lockEdge, routeNode0, routeNode1);
                baseNode = routeNode1;
            }

            // Both are cleared so the flow revision below is skipped for this case.
            lockEdge = null;
            lockEdgeChild = null;
        }

        // 流れ方向の見直し
        if (lockEdge != null && lockEdgeChild != null)
        {
            // With reverseHopper the union node is revised alone, and the partner only if that
            // made no change. Without it, the union-to-partner revision is tried before the
            // reverse one. A successful revision clears working.
            if (reverseHopper)
            {
                var revised = !lockEdge.Movement.IsRoute() && ReviseFlowDirection(node);
                if (!revised && !lockEdgeChild.Movement.IsRoute())
                    ReviseFlowDirection(centerNode0);
            }
            else if ((!lockEdge.Movement.IsRoute() && ReviseFlowDirection(node, centerNode0))
                     || (!lockEdgeChild.Movement.IsRoute() && ReviseFlowDirection(centerNode0, node)))
                working = null;
        }

        // Sets the flip and a full remake on working: with reverseHopper when the partner is not
        // on its parent side, otherwise when it is.
        if (working != null)
        {
            if (reverseHopper)
            {
                if (!working.IsParentSide(centerNode0))
                {
                    working.Movement.Set(true);
                    working.FlagOr = ContainerNode.WorkFlag.RemakeUnconditional;
                }
            }
            else if (working.IsParentSide(centerNode0))
            {
                working.Movement.Set(true);
                working.FlagOr = ContainerNode.WorkFlag.RemakeUnconditional;
            }
        }

        // Auto-connect stays on only while the current command is "Cmd.Facility.Connect".
        if (enableAutoConnect)
            enableAutoConnect = IsEqualCommandName("Cmd.Facility.Connect");

        // Parts are rebuilt before SeparateNodes, so the angle correction works on the joined
        // shape.
        CreateParts(0, null, false);
        if (enableAutoConnect)
        {
            var angleReviseBroken = false;
            SeparateNodes(true, ref angleReviseBroken);
            if (angleReviseBroken)
            {
                Application.Message.Stock.Error("ルートを結合すると機器器具と接続が外れるため、結合できません。" +
                    "ルートの角度が補整できませんでした。");

                // デバッグ時は、ロールバックせずに作図が進む
                if (!Application.Debug || !Application.get_Debug("結合コマンドのデバッグ"))
                    return false;
            }
        }

        // 診断処理
        var executeResults = PartsCheck(false);

        // Work data is cleared once the check result is kept in executeResults, whose bit flags
        // are tested below.
        ClearWorkData();

        // ルートの逆接チェック
        if ((executeResults & ErrorCode.InversionRoute) != 0)
        {
            // A reversed route refuses the join; only the named debug switch lets drawing
            // continue.
            Application.Message.Stock.Error("ルートが反転するため、結合できません。");

            // デバッグ時は、ロールバックせずに作図が進む
            if (!Application.Debug || !Application.get_Debug("結合コマンドのデバッグ"))
                return false;
        }

        // ルートの重畳チェック
        if ((executeResults & ErrorCode.OverLapRoute) != 0) Application.Message.Stock.Warning(
            "結合により分岐の重なった部分があります。");

        // エラー図形出力。
        if ((executeResults & ErrorCode.ErrorParts) != 0) Application.Message.Stock.Warning(
            "結合により無理のある形状の局部が作成されました。");

        // A reported branching node gets its bend routes divided; otherwise bend attributes are
        // unified from baseNode.
        if (connectNode != null)
            DivideBendRouteNodes(connectNode);
        else if (baseNode != null)
            AttributeUnificationBendRouteNodes(baseNode, null, null);
        return true;
    }

    /// <summary>
    /// 指定したユニオンコネクタと、このコンテナ内のユニオンコネクタを結合します。<br/>
    /// 結合したどちらかの端部に新しいユニオンコネクタを挿入します。<br/>
    /// ただし、結合するルート間にスペースがある場合（結線結合時など）は、<br/>
    /// 配管部材を作成して、新しいユニオンコネクタを挿入してスペースを埋めます。
    /// </summary>
    /// <param name=" unionID ">ユニオンコネクタ図形ID。</param>
    /// <param name=" entity ">
    /// ユニオンコネクタと接続するルートシステム要素のオブジェクト。<br/>
    /// ルートシステム要素はこのコンテナ内のものである必要が有る。
    /// </param>
    /// <param name="connectNode">
    /// 結合の際、配管部材を作成した場合、追加されるユニオンコネクタにより<br/>
    /// 未接続になるコンテナノードオブジェクトが戻る。<br/>
    /// 未接続になるコンテナノードがない場合は、ぬるが戻る。<br/>
    /// </param>
    /// <param name="deleteID">削除時のメッセージに含める図形のID</param>
    public bool UnionContainer(uint unionID, FacilityEntity entity, ref ContainerNode connectNode, ref uint deleteID) => UnionContainer(unionID, entity, false, ref connectNode, ref deleteID);

    /// <summary>
    /// 結合に使うノードと点: ルート以外のノードはそのもの（原点）、ルートは toward に近い空いた端
    /// （つながりが一つの端）、空いた端がなければルート自身（toward を軸に下ろした点で分割する）。
    /// </summary>
    private ContainerNode UnionContainer_GetEdge(ContainerNode node, ValleLia.Math.Point toward, ref ValleLia.Math.Point edgePoint)
    {
        // A non-route node joins at its own origin point.
        if (!node.Movement.IsRoute())
        {
            edgePoint = node.Movement.OrignPoint;
            return node;
        }
        ContainerNode edge = null;
        // Searches the route's neighbours for free ends (one link each) and keeps the one nearest
        // toward. For example, ends at distances 50 and 200 yield the first.
        for (int i = 0; i < node.ParentNodeCount + node.BranchNodeCount; i++)
        {
            ContainerNode end = node.get_Node(i);
            if (end == null || end.ParentNodeCount + end.BranchNodeCount != 1)
            {
                continue;
            }
            if (edge == null || end.Movement.OrignPoint.Distance(toward) < edge.Movement.OrignPoint.Distance(toward))
            {
                edge = end;
            }
        }
        if (edge != null)
        {
            edgePoint = edge.Movement.OrignPoint;
            return edge;
        }
        // With no free end, the route itself is used and the point is toward projected onto its
        // line, where it will be divided.
        edgePoint = node.Movement.GetOnLinePoint(toward);
        return node;
    }

    /// <summary>
    /// ユニオン側のノード node と結合相手のノード centerNode0 から、つなぐ二つのノード（lockEdge がユニオン側、
    /// lockEdgeChild が相手側）とその間の線（S がユニオン側）を求める。間にすき間があれば isDixedLength を立て、
    /// realLength にその長さを返す。deleteID は変えない（結合で消える図形はない）。
    /// </summary>
    private void UnionContainer_RouteConnectInfo(ContainerNode node, ContainerNode centerNode0,
        ref ContainerNode lockEdge, ref ContainerNode lockEdgeChild, ref ValleLia.Math.Line unionConnectLine,
        ref double realLength, ref bool isDixedLength, ref uint deleteID)
    {
        // The outputs are cleared first, so null inputs leave the caller's null check to refuse
        // the join.
        lockEdge = null;
        lockEdgeChild = null;
        if (node == null || centerNode0 == null)
        {
            return;
        }
        // A route partner is approached from its line middle, any other node from its origin.
        ValleLia.Math.Point targetPoint = centerNode0.Movement.IsRoute() ? centerNode0.Movement.GetLine().Middle : centerNode0.Movement.OrignPoint;

        ValleLia.Math.Point s = ValleLia.Math.Point.Empty;
        ValleLia.Math.Point e = ValleLia.Math.Point.Empty;
        lockEdge = UnionContainer_GetEdge(node, targetPoint, ref s);
        // The partner end is chosen nearest to the union point just found.
        lockEdgeChild = UnionContainer_GetEdge(centerNode0, s, ref e);
        // The union side is looked at again from the target's chosen point, so both sides face
        // each other.
        lockEdge = UnionContainer_GetEdge(node, e, ref s);

        unionConnectLine = new ValleLia.Math.Line(s, e);
        realLength = s.Distance(e);
        // A gap exists only when the points are more than 0.02 apart. Example: S at (0,0) and E at
        // (0,300) give realLength 300 and a fixed length.
        isDixedLength = !s.IsNear(e, 0.02);
        GC.KeepAlive(this);
    }

    /// <summary>
    /// ダクトどうしの結合の情報: 両側のサイズが違うときはホッパーでつなぐ（isHopper）。
    /// attribute1Length・attribute2Length はそれぞれの側の継手の直線部の長さ（"EdgeLength" パラメータ、なければ 0）。
    /// 作り直しの解除（isNeedRemakeUnlock）はそのまま。
    /// </summary>
    private void UnionContainer_RectRouteConnectInfo(FacilityEntity unionOrigin, FacilityEntity entity, bool isDixedLength,
        ref ValleLia.Math.Line unionConnectLine, ref bool isHopper, ref double attribute1Length, ref double attribute2Length,
        ref bool isNeedRemakeUnlock)
    {
        // A missing entity leaves isHopper false and both edge lengths at 0.
        if (unionOrigin == null || entity == null)
        {
            return;
        }
        if (unionOrigin.Size != null && entity.Size != null)
        {
            // Sizes are compared with the document's size table; any difference means a hopper is
            // needed.
            isHopper = !unionOrigin.Size.IsEquals(entity.Size, FacilityItems.Size.GetSizeTable(DocumentSettings));
        }
        string value = null;
        if (unionOrigin.GetParameter("EdgeLength", ref value))
        {
            attribute1Length = StringConvert.ToDouble(value);
        }
        // value is reset so a missing parameter on the entity cannot reuse the origin's string.
        value = null;
        if (entity.GetParameter("EdgeLength", ref value))
        {
            attribute2Length = StringConvert.ToDouble(value);
        }
        GC.KeepAlive(this);
    }

    /// <summary>
    /// 空いた端どうしを結合線の点でつなぎ、つないだノードを返す（ConnectContainerToNode）。
    /// 結合の基準は相手側のノード。自動接続には回さない。
    /// </summary>
    private ContainerNode UnionContainer_EdgeNodeToEdgeNode(ref ContainerNode lockEdge, ref ContainerNode lockEdgeChild,
        ValleLia.Math.Line unionConnectLine, ContainerNode node, ContainerNode centerNode0, bool reverseHopper,
        ref bool enableAutoConnect, ref ContainerNode baseNode)
    {
        enableAutoConnect = false;
        baseNode = centerNode0;
        // Links the two free ends at the line's S and E points. enableAutoConnect is false and
        // baseNode is the partner node.
        ContainerNode newNode = ConnectContainerToNode(lockEdge, unionConnectLine.S, lockEdgeChild, unionConnectLine.E);
        GC.KeepAlive(this);
        return newNode;
    }

    /// <summary>
    /// Same join without reversed hoppers, discarding the reported node.
    /// </summary>
    public bool UnionContainer(uint unionID, FacilityEntity entity, ref uint deleteID)
    {
        ContainerNode connectNode = null;
        return UnionContainer(unionID, entity, false, ref connectNode, ref deleteID);
    }

    /// <summary>
    /// ホッパーまたはS管の挿入の場合、指定したユニオンコネクタに対し、このコンテナ内のルートをスポットの位置に合わせて、
    /// さらに指定したユニオンコネクタと、このコンテナ内のユニオンコネクタを結合します。<br/>
    /// 結合したどちらかの端部に新しいユニオンコネクタを挿入します。<br/>
    /// ただし、結合するルート間にスペースがある場合（結線結合時など）は、<br/>
    /// 配管部材を作成して、新しいユニオンコネクタを挿入してスペースを埋めます
    /// </summary>
    /// <param name="routeEntity">ルートの接続している方にある高さ変更の対象となるユニオンコネクタ。</param>
    /// <param name=" entity ">
    /// ユニオンコネクタと接続するルートシステム要素のオブジェクト。<br/>
    /// ルートシステム要素はこのコンテナ内のものである必要が有る。
    /// </param>
    public bool UnionContainerSpot(FacilityEntity routeEntity, FacilityEntity entity)
    {
        // Before joining, a free main node of the route may be moved onto the spot given by the
        // route's chained items.
        ValleLia.Math.Point diff, movement;
        ContainerNode? regRoute0;

        // 共通エッジを接続部材に持つルート接続情報取得
        if (!routeEntity.IsDisplayPrimitive())
        {
            // Chained items 1 and 2 are the route's two ends. A move happens only when exactly one
            // of them is marked as a connect end.
            ChainedItem? chainedItem0 = routeEntity.get_ChainedItem(1), chainedItem1 = routeEntity.get_ChainedItem(2);
            var routeNode = GetNode(routeEntity.ID);

            if (chainedItem0 != null && chainedItem1 != null && routeNode != null)
            {
                var isEndItem0 = chainedItem0.ConnectEnd;
                if (isEndItem0 && !chainedItem1.ConnectEnd)
                {
                    regRoute0 = routeNode.GetMainNodeOfParentSide();

                    // 枝数が１本の場合は、移動する
                    if (regRoute0 != null && (regRoute0.ParentNodeCount + regRoute0.BranchNodeCount) == 1)
                    {
                        var curP = regRoute0.Movement.OrignPoint;
                        if (!curP.IsNear(chainedItem1.Point))
                        {
                            // 状態の保存
                            Backup();

                            movement = regRoute0.Movement.OrignPoint;
                            diff = chainedItem1.Point - movement;
                            MoveNode(regRoute0, diff);
                            TrimNode(regRoute0);
                        }
                    }
                }
                else if (!isEndItem0 && chainedItem1.ConnectEnd)
                {
                    var regRoute1 = routeNode.GetMainNodeOfBranchSide();

                    // 枝数が１本の場合は、移動する
                    if (regRoute1 != null && (regRoute1.ParentNodeCount + regRoute1.BranchNodeCount) == 1)
                    {
                        var curP = regRoute1.Movement.OrignPoint;
                        if (!curP.IsNear(chainedItem0.Point))
                        {
                            // 状態の保存
                            Backup();

                            movement = regRoute1.Movement.OrignPoint;
                            diff = chainedItem0.Point - movement;
                            MoveNode(regRoute1, diff);
                            TrimNode(regRoute1);
                        }
                    }
                }
            }
        }

        ContainerNode? connectNode = null;
        uint deleteID = 0;
        // The join runs with reverseHopper set; the reported node and deleteID are discarded.
        var result = UnionContainer(routeEntity.ID, entity, true, ref connectNode, ref deleteID);

        return result;
    }
}

partial class Container
{
    /// <summary>
    /// ユニオンフランジ図形に対し、もう一端を接続するようにフランジユニオンノードを補完する。
    /// </summary>
    public bool UnitFlangeToFlangeContainer(FacilityEntity flangeEntity0, short edgeChainedItemNo0, FacilityEntity flangeEntity1, short edgeChainedItemNo1)
    {
        // workNode is the proxy node inserted between the two flanges.
        ContainerNode workNode;

        // 機器ユニオンフランジを中心にしてコンテナノードを補完する
        var clikcedNode = GetNode(flangeEntity0.ID);
        // Both flange nodes must be notch movements; anything else returns false before any
        // backup.
        if (clikcedNode == null || !clikcedNode.Movement.IsNotch()) return false;

        // リモートユニオンフランジを探す
        ContainerNode? remoteNode;
        Container? remoteContainer = null;

        // A partner in another container is read from that container, which is deleted once all
        // checks pass.
        if (this.ID != flangeEntity1.ContainerID)
        {
            // 接続相手が別のコンテナの場合
            remoteContainer = flangeEntity1.GetContainer();
            if (remoteContainer == null) return false;

            remoteNode = remoteContainer.GetNode(flangeEntity1.ID);
        }
        else remoteNode = GetNode(flangeEntity1.ID);

        if (remoteNode == null || !remoteNode.Movement.IsNotch()) return false;

        var chainedItem0 = flangeEntity0.GetChainedItem(edgeChainedItemNo0);
        var chainedItem1 = flangeEntity1.GetChainedItem(edgeChainedItemNo1);
        if (chainedItem0 == null || chainedItem1 == null) return false;

        // The two chained items must lie at the same point and both be flange connections.
        if (!chainedItem0.Point.IsNear(chainedItem1.Point)
            || !chainedItem0.IsFlangeConnectType()
            || !chainedItem1.IsFlangeConnectType())
            return false;

        // Backup happens only after every check, so refusals leave no recorded state.
        Backup();
        if (remoteContainer != null) DeleteContainer(remoteContainer);

        workNode = CreateNode(clikcedNode.PurposeID, clikcedNode.PartsSubSetID, chainedItem0.Point);
        ReplaceMovement(workNode, "Proxy");
        // A clicked node without a parent becomes the proxy's branch; otherwise the proxy hangs
        // under it. The remote node then attaches on the proxy's open side.
        if (clikcedNode.Parent == null)
            workNode.AddBranch(clikcedNode);
        else clikcedNode.AddBranch(workNode);

        if (workNode.Parent == null)
            remoteNode.AddBranch(workNode);
        else
            workNode.AddBranch(remoteNode);

        // Only one notch is switched on: the clicked one if its parent is not a route, else the
        // remote one under the same test.
        if (clikcedNode.Parent != null && !clikcedNode.Parent.IsRoute())
            clikcedNode.Movement.Set(true);
        else if (remoteNode.Parent != null && !remoteNode.Parent.IsRoute())
            remoteNode.Movement.Set(true);

        TrimNode(workNode);

        // Each route next to the proxy is flagged for a single remake before CreateParts rebuilds
        // them.
        for (var i = 0; i < (workNode.ParentNodeCount + workNode.BranchNodeCount); i++)
        {
            var routeNode = workNode.GetRouteNode(i);
            if (routeNode != null)
                routeNode.Flag = ContainerNode.WorkFlag.RemakeSingle;
        }

        CreateParts(0, null);
        return true;
    }

    /// <summary>
    /// ユニオンフランジ図形に一端を接続するように、スパイラルダクトをユニオンフランジに変えるノードを補完する
    /// </summary>
    public bool UnitNotchToPartsContainer(FacilityEntity routEntity, short edgeChainedItemNo, FacilityEntity partsEntity, short partsEdgechainedItemNo1)
    {
        // ユニオンフランジを中心にしてコンテナノードを補完する
        var clikcedNode = GetNode(routEntity.ID);
        // partsNode may stay null when the part has no node in its container; a node is then
        // created in this container.
        if (clikcedNode == null) return false;

        // parts部材については、逆探索が難しいため、直接探しに行きます
        var partsNode = ((ContainerNode)null);
        var partsContainer = ((Container)null);

        if (this.ID != partsEntity.ContainerID)
        {
            // 接続相手が別のコンテナの場合
            partsContainer = partsEntity.GetContainer();
            if (partsContainer != null) partsNode = partsContainer.GetNode(partsEntity.ID);
        }
        else partsNode = GetNode(partsEntity.ID);

        // Only a non-route joint with shape "S" is converted; all other nodes return false without
        // changes.
        if (!clikcedNode.IsRoute() && clikcedNode.IsJoint())
        {
            if (clikcedNode.Movement.ShapeType == "S")
            {
                // コネクタ同士がそのまま接続できるか調べる
                var canConnect = false;
                // A direct connector match is tried only for a missing node or a plain part
                // reached through a port number above zero.
                if (partsNode == null || (!partsNode.IsRoute()
                                          && !partsNode.IsJoint()
                                          && partsEdgechainedItemNo1 > 0))
                {
                    var mouseChainedItem = routEntity.GetChainedItem(edgeChainedItemNo);
                    var partsChainedItem =
                        partsEntity.GetChainedItem(partsEdgechainedItemNo1);

                    canConnect = mouseChainedItem != null && partsChainedItem != null
                                 && mouseChainedItem.CanConnectSubset(
                                     partsChainedItem.ConnectTypeName,
                                     partsChainedItem.InsertTypeName, "");
                }

                if (!canConnect)
                {
                    // Otherwise the notch joints must exist, the first must share the route
                    // entity's part folder, and all others must be empty.
                    var joints = GetNotchJoints(clikcedNode.GetRouteNode(0), partsEntity, partsEdgechainedItemNo1);

                    // 部材パーツ名が一致したときしか結合しない
                    if (joints == null || joints.Length == 0
                        || !routEntity.PartsID.IsEqualFolder(new PartsID(joints[0]))
                        || !joints.Skip(1).All(string.IsNullOrEmpty))
                        return false;
                }

                Backup();
                if (partsContainer != null) DeleteContainer(partsContainer);

                // The part entity is moved into this container and its new node keeps the entity
                // id.
                if (partsNode == null)
                {
                    partsEntity.ContainerID = ID;
                    partsNode = CreateNode(clikcedNode.PurposeID, clikcedNode.PartsSubSetID, partsEntity);
                    partsNode.ID = partsEntity.ID;
                }

                // 接続された項目として記録する
                partsEntity.SetConnectEnd(partsEdgechainedItemNo1, false);
                // Both ends are marked as connected before the graph is changed.
                routEntity.SetConnectEnd(edgeChainedItemNo, false);

                ReplaceMovement(clikcedNode, "Notch");
                // Port numbers follow the link direction. The side that becomes the parent records
                // the port as a branch, and the child records it as its parent port.
                if (clikcedNode.Parent == null)
                {
                    partsNode.AddBranch(clikcedNode);
                    clikcedNode.PortNo.Parent = edgeChainedItemNo;
                    partsNode.PortNo.Branches.Add(partsEdgechainedItemNo1);
                }
                else
                {
                    clikcedNode.AddBranch(partsNode);
                    clikcedNode.PortNo.Branches.Add(edgeChainedItemNo);

                    if (ReferenceEquals(partsNode.Parent, clikcedNode))
                        partsNode.PortNo.Parent = partsEdgechainedItemNo1;
                    else partsNode.PortNo.Branches.Add(partsEdgechainedItemNo1);
                }

                // The part node is trimmed and its neighbouring routes flagged for a single remake
                // before parts are rebuilt.
                TrimNode(partsNode);

                for (var i = 0; i < (partsNode.ParentNodeCount + partsNode.BranchNodeCount); i++)
                {
                    var routeNode = partsNode.GetRouteNode(i);
                    if (routeNode != null)
                        routeNode.Flag = ContainerNode.WorkFlag.RemakeSingle;
                }

                CreateParts(0, null);

                return true;
            }
        }
        // Reached for routes, non-joints or joints that are not S-shaped.
        return false;
    }
}
