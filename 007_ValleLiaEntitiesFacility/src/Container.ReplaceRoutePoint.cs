/*
 * Rebuilds route geometry after a container node is edited, as part of Container. The
 * ReplaceOrignPoint overloads fill in default arguments and funnel into ReplaceOrignPoint_List,
 * which skips route nodes, may override the add-route settings in plan mode, and hands off to
 * ReplaceOrignPointAndRecoverRoute; the single-node overloads return the last node of that list.
 * ReplaceRoutePoint shifts the main node of an edited target by the pushed offsets and may snap it
 * onto a neighbouring route line seen in the viewport. It then drags the ends of unselected
 * neighbouring routes to it and rebuilds them, or, for free-size cell parts, moves route ends to
 * the entity's chained-item points instead. Smaller helpers transfer wedge parts, delete node
 * entities and apply set-back vectors.
 */
using System;
using System.Collections.Generic;
using System.Linq;


using ValleLia.Databases;
using ValleLia.Drawing;
using ValleLia.Entities.FacilityItems;
using ValleLia.Math;
using static ValleLia.Math.View;

using static ValleLia.Entities.Facility.ContainerNode.WorkFlag;
using static ValleLia.Math.Calc;
using static ValleLia.Math.Point;

namespace ValleLia.Entities.Facility
{
    /// <summary>
    /// Container
    /// </summary>

    public partial class Container : SystemEntity, IMove, IFireCompartmentRoute
    {
        /// <summary>
        /// ワイヤーパーツ、端部パーツの転送
        /// </summary>
        /// <param name="wedgelist"></param>
        /// <param name="routelist"></param>
        ///
        private void WedgeTransfer(List<ContainerNode> wedgelist, List<ContainerNode> routelist)
        {
            // Both lists must be non-null and non-empty; otherwise the method does nothing.
            if (((wedgelist != null) && (wedgelist.Count > 0)) && ((routelist != null) && (routelist.Count > 0)))
            {
                foreach (ContainerNode node in wedgelist)
                {
                    foreach (ContainerNode node2 in routelist)
                    {
                        // Each wedge node tries the route nodes in list order, and the search for
                        // that wedge node stops at the first route node for which the two-node
                        // overload reports true.
                        if (WedgeTransfer(node, node2))
                        {
                            break;
                        }
                    }
                }
            }
        }


        /// <summary>
        /// エンティティ実体の削除
        /// </summary>
        /// <param name="node">ノード</param>
        /// <param name="portClear">接続情報の削除フラグ</param>
        ///
        private void DeleteEntity(ContainerNode node, bool portClear)
        {
            // The entity is looked up by the node's ID; when none is found, the node is still
            // reset below.
            FacilityEntity entity = FindFacilityEntity(node.ID);

            if (entity != null)
            {
                entity.Delete();
            }

            // The ID is cleared to 0 and the work flag to None whether or not an entity was found,
            // so afterwards the node refers to no entity.
            node.ID = 0u;
            node.Flag = ContainerNode.WorkFlag.None;

            // Connection data survives unless portClear is set; clearing sets the parent port to 0
            // and empties the branch port list.
            if (portClear)
            {
                node.PortNo.Parent = 0;
                node.PortNo.Branches.Clear();
            }

            // Keeps this container reachable until this point; it affects object lifetime only,
            // not results.
            GC.KeepAlive(this);
        }


        /// <summary>
        /// エンティティ実体の削除
        /// </summary>
        /// <param name="node">ノード</param>
        ///
        private void DeleteEntity(ContainerNode node)
        {
            // Deletes the entity but keeps the node's port connection data.
            DeleteEntity(node, false);
        }


        /// <summary>
        /// ターゲットノードの原点座標を「物件仕上寸法」、「搬入搬出自在寸法」が適用されるように修正
        /// </summary>
        /// <param name="movenode">ノード</param>
        /// <param name="node">ターゲットノード</param>
        private bool SetBackBendNode(ContainerNode movenode, ContainerNode node)
        {
            // The set-back vector is the correction needed for the finish and carry-in dimension
            // rules; a near-zero vector means the node already complies.
            Point p = GetSetBackBendVector(movenode, node);

            if (!p.IsNear())
            {
                MoveNode(movenode, p);
                // True only when the node was actually moved; callers can use it to decide whether
                // further rework is needed.
                return true;
            }

            return false;
        }


        /// <summary>
        /// モード総指定付きの経路編集
        /// </summary>
        /// <param name="targetNode">経路節点</param>
        /// <param name="points">ポイント</param>
        /// <param name="drop">平面図描画軸</param>
        /// <param name="viewport">ビューポート</param>
        /// <param name="turnFlag"></param>
        /// <param name="standAlone"></param>
        /// <param name="addRoute"></param>
        /// <returns></returns>
        private ContainerNode ReplaceOrignPoint(ContainerNode targetNode, PointArray points,
            Point drop, Viewport viewport, bool turnFlag, bool standAlone, bool addRoute)
        {
            // Fixed extras are added here: add-route angle 0, lockedFlange false, and the
            // application's current plan mode.
            List<ContainerNode> list = ReplaceOrignPoint_List(targetNode, points, drop, viewport, turnFlag, standAlone, addRoute, 0, false, ValleLia.Application.PlanMode);

            // The property pattern matches only a non-null list with at least one element; the
            // last element becomes the result, so an empty list such as the one returned for route
            // nodes yields null.
            if (list is { Count: > 0 })
            {
                ContainerNode node = list[list.Count - 1];
                GC.KeepAlive(this);
                return node;
            }

            GC.KeepAlive(this);
            return null;
        }


        /// <summary>
        /// モード総指定無し経路編集
        /// </summary>
        /// <param name="targetNode">経路節点</param>
        /// <param name="points">ポイント列</param>
        /// <param name="drop">平面図描画軸</param>
        /// <param name="viewport">ビューポート</param>
        /// <returns></returns>
        private ContainerNode ReplaceOrignPoint(ContainerNode targetNode, PointArray points, Point drop, Viewport viewport)
        {
            // Defaults: turnFlag true, standAlone false, addRoute false, with no mode override
            // from the caller.
            return ReplaceOrignPoint(targetNode, points, drop, viewport, true, false, false);
        }


        /// <summary>
        /// モード総指定無し経路編集
        /// </summary>
        /// <param name="targetNode">経路節点</param>
        /// <param name="slop">ルート作成モード</param>
        /// <returns></returns>
        private ContainerNode ReplaceOrignPoint(ContainerNode targetNode, bool slop)
        {
            // With slop set, a first pass runs with a zero drop vector and its result is
            // discarded; the vertical-drop pass below then always runs, so slop means two passes.
            if (slop)
            {
                Point drop = new Point(0, 0, 0);
                ReplaceOrignPoint(targetNode, null, drop, null);
            }

            GC.KeepAlive(this);
            return ReplaceOrignPoint(targetNode);
        }


        /// <summary>
        /// モード総指定無し経路編集
        /// </summary>
        /// <param name="targetNode">経路節点</param>
        /// <returns></returns>
        private ContainerNode ReplaceOrignPoint(ContainerNode targetNode)
        {
            // The drop vector (0,0,1) is vertical. Because its Z is not near zero, no viewport is
            // given, and no points are pushed, this pass does no view-based snapping.
            Point drop = new Point(0, 0, 1);
            ContainerNode node = ReplaceOrignPoint(targetNode, null, drop, null);
            GC.KeepAlive(this);
            return node;
        }


        /// <summary>
        /// 原点ポイントの置換
        /// </summary>
        /// <param name="targetNode">変更対象のターゲットノード</param>
        /// <param name="points">編集でプッシュされたポイント列(空間図の編集座標系)</param>
        /// <param name="drop">降下量ベクトル(平面図の方位のため)</param>
        /// <param name="viewport">ビューポート(平面図の方位に映すため)</param>
        private List<ContainerNode> ReplaceOrignPoint_List(ContainerNode targetNode, PointArray points,
                                Point drop, Viewport viewport, bool turnFlag, bool standAlone, bool addRoute,
                                double addRouteAngle, bool lockedFlange, bool planMode)
        {
            // Route nodes themselves are never replaced; the empty list makes the single-node
            // overloads return null.
            if (targetNode.IsRoute())
            {
                GC.KeepAlive(this);
                return new List<ContainerNode>();
            }

            // Local copies let the plan-mode rule below override the caller's add-route settings
            // without changing the arguments the caller sees.
            bool ar = addRoute;
            double arangle = addRouteAngle;

            // In plan mode, when IsSingleDisp holds for this viewport, add-route is forced on at
            // 90 degrees. For example, a caller passing addRoute false with angle 0 ends up with
            // true and 90.
            if ((planMode == true) && IsSingleDisp(targetNode, viewport))
            {
                ar = true;
                arangle = 90;
            }

            // All list variants end here, so the plan-mode override applies to every overload that
            // passes the application's plan mode.
            return ReplaceOrignPointAndRecoverRoute(targetNode, points, drop, viewport, turnFlag, standAlone, ar, arangle, lockedFlange);
        }


        /// <summary>
        /// 原点ポイントの置換/経路と上位下位間のパーツキャパにおいて部品の置換を行う
        /// </summary>
        /// <param name="targetNode">変更対象のターゲットノード</param>
        /// <param name="points">編集でプッシュされたポイント列(空間図の編集座標系)</param>
        /// <param name="drop">降下量ベクトル(平面図の方位のため)</param>
        /// <param name="viewport">ビューポート(平面図の方位に映すため)</param>
        private List<ContainerNode> ReplaceOrignPoint_List(ContainerNode targetNode, PointArray points,
                                Point drop, Viewport viewport, bool turnFlag, bool standAlone)
        {
            // Six-argument form: addRoute false, angle 0, lockedFlange false.
            return ReplaceOrignPoint_List(targetNode, points, drop, viewport, turnFlag, standAlone, false, 0, false, ValleLia.Application.PlanMode);
        }

        /// <summary>
        /// 原点ポイントの置換（ビューポートなし）
        /// </summary>
        private ContainerNode ReplaceOrignPoint(ContainerNode targetNode, PointArray points, Point drop)
        {
            // Same as the four-argument form with no viewport, which disables view-dependent
            // adjustment in the list variant.
            return ReplaceOrignPoint(targetNode, points, drop, null);
        }

        private List<ContainerNode> ReplaceOrignPoint_List(ContainerNode targetNode, PointArray points,
                                Point drop, Viewport viewport)
        {
            // These are the same defaults as the four-argument single-node overload, but the whole
            // resulting list is returned instead of only its last node.
            List<ContainerNode> list =
                ReplaceOrignPoint_List(targetNode, points, drop, viewport, true, false, false, 0, false, ValleLia.Application.PlanMode);

            GC.KeepAlive(this);

            return list;

        }


        /// <summary>
        /// 基部ポイントリプレース
        /// </summary>
        /// <param name="targetNode">対象施設節点</param>
        /// <param name="points">ポイント</param>
        /// <param name="drop">水平図方向</param>
        /// <param name="viewport">ビュー</param>
        /// <param name="selectionNodes">選択施設群</param>
        /// <returns>折り返し外径基準フラグ</returns>
        ///
        private bool ReplaceRoutePoint(ContainerNode targetNode, PointArray points,
                                Point drop, Viewport viewport,
                                SelectionNodes selectionNodes)
        {
            // A null target changes nothing and reports no direction change.
            if (targetNode == null)
            {
                return false;
            }

            // All later work applies to the target's main node, not to the target node itself.
            ContainerNode node = targetNode.GetMainNode();

            // Nodes in the None, Remake or RemakeMove state get the RemakePoint bit added to their
            // flags; the existing bits are kept.
            if (node.IsNone() || node.IsRemake() || node.IsRemakeMove())
            {
                node.FlagOr = RemakePoint;
            }

            FacilityEntity entity = null;
            FindEntity(node.PartsSubSetID);

            // This is the return value. It turns true when moving a neighbouring route's end
            // leaves that route's last segment direction not parallel to its direction before the
            // move.
            bool isReturnToSheetWork = false;

            /// 独立系パーツ(独立枝無し)
            if (node.Movement.CanChangeParts() && node.Movement.CanTurn())
            {
                /// 上位端が親側ではない場合
                if (node.PortNo.Parent != 1 && node.Parent != null)
                {
                    // The parent exists but is not on port 1, so the branch connected on port 1 is
                    // found. If points has an entry at that index, OrignPoint minus that entry is
                    // passed to Movement.Set.
                    int branchIndex = node.PortNo.FindBranchIndex(1);
                    if (points.Count > branchIndex && branchIndex >= 0)
                    {
                        Point pt = points[branchIndex];
                        Point nv = node.Movement.OrignPoint - pt;
                        node.Movement.Set(nv);
                    }
                }
                /// 親なしの場合
                else if (node.Parent == null)
                {
                    // With no parent, an empty point is inserted at the front of the caller's
                    // array. This shifts every later points[i] lookup in this call by one, so
                    // index 2 reads what was entry 1; index 0 would hit the inserted point and is
                    // skipped by the > 0 test.
                    Point zero = Empty;
                    points.Insert(0, zero);

                    int branchIndex = node.PortNo.FindBranchIndex(1);
                    if (branchIndex > 0 && points.Count > branchIndex)
                    {
                        Point pt = points[branchIndex];
                        Point nv = node.Movement.OrignPoint - pt;
                        node.Movement.Set(nv);
                    }
                }

                /// 挿入軸方向が垂直でない場合
                if (IsNearZero(drop.Z) && viewport != null)
                {
                    /// 反平面にて加工される施設から変更された場合
                    if (GetOtherNodebyShapeFlexible(node, selectionNodes) == null)
                    {
                        // Snapping runs only for a near-zero drop Z, with a viewport, when
                        // GetOtherNodebyShapeFlexible finds nothing. tilt records whether the node
                        // was snapped onto a neighbouring line; once it is set, the branch loop
                        // below does not run.
                        bool tilt = false;

                        if (node.Parent != null)
                        {
                            // Only a parent-side route node that is not part of the current
                            // selection is considered, since selected nodes are moved by the edit
                            // itself.
                            ContainerNode nd = node.GetRouteNodeOfParentSide();
                            if (nd != null && !selectionNodes.ContainsSelection(nd))
                            {
                                ///相手がパートの場合
                                List<ContainerNode> nodes = node.Parent.GetNodesToRouteNodeOfOtherNodeSide(node);
                                // The chain runs from the parent toward the route node, and at
                                // least two nodes are needed so that a last node with its own line
                                // exists.
                                if (nodes != null && nodes.Count > 1)
                                {
                                    Line line = nodes[nodes.Count - 1].Movement.GetLine();
                                    // vw is a copy that is transformed to paper space for testing,
                                    // while line stays in model space so it can be evaluated in 3D
                                    // afterwards.
                                    Line vw = line;
                                    Point np = node.Movement.OrignPoint;
                                    Point dp = drop;

                                    /// 編集ノードのベースビューポート平面図矩形に変換
                                    vw *= viewport.ToPaperMatrix;
                                    // The node origin and the drop vector are transformed with the
                                    // same paper matrix so all XY comparisons happen in one plane.
                                    np *= viewport.ToPaperMatrix;
                                    dp *= viewport.ToPaperMatrix;

                                    // Snapping applies only when the neighbouring line runs
                                    // parallel to the drop direction on paper and is not a single
                                    // point in paper XY.
                                    if (vw.Vector.IsParallelXY(dp) && !vw.S.IsNearXY(vw.E))
                                    {
                                        /// 対称表示モード
                                        double t;
                                        Point pj;
                                        // A viewport with a defined base axis always snaps;
                                        // without one, snapping also depends on CanTilt below.
                                        if (viewport.BaseAxis != Axis.UNDEFINED)
                                        {
                                            tilt = true;

                                            if (vw.S.IsNearXY(vw.E))
                                            {
                                                pj = vw.Project(np);
                                                // t is the parameter of the origin's projection
                                                // along the paper line, measured in the same
                                                // parameter space as the model line.
                                                t = vw.GetProjectInterpolater(pj);
                                            }
                                            else
                                                t = vw.GetProjectInterpolaterXY(np);

                                            // Evaluating the model-space line at the paper
                                            // parameter lifts the on-paper position back to 3D.
                                            // For example, t 0.25 on a line from (0,0,0) to
                                            // (0,0,400) gives (0,0,100).
                                            Point pt = line.Lerp(t);
                                            node.Movement.Set(pt);
                                        }
                                        /// 最大平面図の場合
                                        else
                                        {
                                            // Without a base axis, the node snaps only if CanTilt
                                            // allows it for the last node of the chain.
                                            if (CanTilt(nodes[nodes.Count - 1]))
                                            {
                                                tilt = true;

                                                if (vw.S.IsNearXY(vw.E))
                                                {
                                                    pj = vw.Project(np);
                                                    t = vw.GetProjectInterpolater(pj);
                                                }
                                                else
                                                    t = vw.GetProjectInterpolaterXY(np);

                                                Point pt = line.Lerp(t);
                                                node.Movement.Set(pt);
                                            }
                                        }
                                    }
                                }
                            }
                        }

                        // The loop stops after the first branch that snaps, and is skipped
                        // entirely once the parent side has snapped.
                        for (int branchIndex = 0;
                                !tilt && branchIndex < node.BranchNodeCount; branchIndex++)
                        {
                            /// 枝を進んで該当する枝のみ更新する枝で分岐判定
                            ContainerNode nd = node.GetRouteNodeOfBranchSide(branchIndex);
                            if (nd != null && !selectionNodes.ContainsSelection(nd))
                            {
                                // The chain runs from the branch node toward the route node,
                                // mirroring the parent-side case.
                                List<ContainerNode> nodes = node.get_Branch(branchIndex).GetNodesToRouteNodeOfOtherNodeSide(node);
                                if (nodes != null && nodes.Count > 1)
                                {
                                    /// 相手がパートの場合
                                    Line line = nodes[nodes.Count - 1].Movement.GetLine();
                                    Line vw = line;
                                    Point np = node.Movement.OrignPoint;
                                    Point dp = drop;
                                    //先ず、多角形を判別するために元形状取得
                                    if (node.Movement.ShapeType == "S(H)")
                                    {/// 形状のあわせ
                                        // For the S(H) shape type, the origin is first projected
                                        // onto the model-space line before it is converted to
                                        // paper space.
                                        np = vw.Project(np);
                                    }
                                    /// 編集ノードのベースビューポート平面図矩形に変換
                                    vw *= viewport.ToPaperMatrix;
                                    np *= viewport.ToPaperMatrix;
                                    dp *= viewport.ToPaperMatrix;

                                    if (vw.Vector.IsParallelXY(dp) && !vw.S.IsNearXY(vw.E))
                                    {
                                        /// 対称表示モード
                                        double t;
                                        Point pj;

                                        if (viewport.BaseAxis != Axis.UNDEFINED)
                                        {
                                            tilt = true;

                                            if (vw.S.IsNearXY(vw.E))
                                            {
                                                pj = vw.Project(np);
                                                t = vw.GetProjectInterpolater(pj);
                                            }
                                            else
                                                t = vw.GetProjectInterpolaterXY(np);

                                            Point pt = line.Lerp(t);
                                            node.Movement.Set(pt);

                                            // Unlike the parent side, a branch snap also subtracts
                                            // that branch's pushed offset from the new origin,
                                            // when points has an entry at that index.
                                            if (branchIndex < points.Count)
                                            {
                                                Point pj2 = points[branchIndex];
                                                Point nv = node.Movement.OrignPoint - pj2;
                                                node.Movement.Set(nv);
                                            }
                                        }
                                        /// 最大平面図の場合
                                        else
                                        {
                                            // Without a base axis, the CanTilt gate applies
                                            // exactly as on the parent side.
                                            if (CanTilt(nodes[nodes.Count - 1]))
                                            {
                                                tilt = true;
                                                if (vw.S.IsNearXY(vw.E))
                                                {
                                                    pj = vw.Project(np);
                                                    t = vw.GetProjectInterpolater(pj);
                                                }
                                                else
                                                    t = vw.GetProjectInterpolaterXY(np);

                                                Point pt = line.Lerp(t);
                                                node.Movement.Set(pt);

                                                if (branchIndex < points.Count)
                                                {
                                                    Point pj2 = points[branchIndex];
                                                    Point nv = node.Movement.OrignPoint - pj2;
                                                    node.Movement.Set(nv);
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }

                /// OrignPointの変更
                Point org = node.Movement.OrignPoint;

                // org is read after any offset or snap above. The unselected parent-side route end
                // is moved to org, comparing the direction of the last segment before and after
                // the move.
                if (node.Parent != null)
                {
                    ContainerNode nd = node.GetRouteNodeOfParentSide();
                    if (nd != null && !selectionNodes.ContainsSelection(nd))
                    {
                        List<ContainerNode> nodes = node.Parent.GetNodesToRouteNodeOfOtherNodeSide(node);
                        if (nodes != null && nodes.Count > 1)
                        {
                            Point bv = nodes[nodes.Count - 1].Movement.Vector;
                            RouteEdgeMove(nodes, org);
                            Point av = nodes[nodes.Count - 1].Movement.Vector;
                            // For example, a last-segment vector of (1,0,0) that becomes (0,1,0)
                            // after the move sets the flag; once true, it stays true for the rest
                            // of the call.
                            isReturnToSheetWork = isReturnToSheetWork || ! bv.IsParallel(av);

                            int BeforeLastNodeIndex = nodes.Count - 2;
                            int LastNodeIndex = nodes.Count - 1;

                            // From the moved end, the chain is walked back across the previous
                            // node to the main node on the far side. That far main node is forced
                            // to remake and rebuilt in the order origin, trim, then joints and
                            // notches.
                            List<ContainerNode> rn = nodes[LastNodeIndex].GetNodesToMainNodeOfOtherNodeSide(nodes[BeforeLastNodeIndex]);
                            if (rn != null && rn.Count > 1)
                            {
                                rn[rn.Count - 1].FlagOr = RemakeUnconditional;
                                SetOrignPoint(rn[rn.Count - 1]);
                                TrimNode(rn[rn.Count - 1]);
                                CreateJointAndNotch(rn[rn.Count - 1], (PartsSubSet)null, 0u, (Size)null);
                            }
                        }
                    }
                }

                // Every unselected branch route end is moved, with no tilt gate. The target is org
                // plus that branch's pushed offset when present; for example, org (500,0,0) plus
                // points[1] (0,200,0) gives (500,200,0).
                for (int branchIndex = 0; branchIndex < node.BranchNodeCount; branchIndex++)
                {
                    ContainerNode nd = node.GetRouteNodeOfBranchSide(branchIndex);
                    if (nd != null && !selectionNodes.ContainsSelection(nd))
                    {
                        List<ContainerNode> nodes = node.get_Branch(branchIndex).GetNodesToRouteNodeOfOtherNodeSide(node);
                        if (nodes != null && nodes.Count > 1)
                        {
                            Point bv = nodes[nodes.Count - 1].Movement.Vector;
                            Point pt = org;

                            if (branchIndex < points.Count)
                            {
                                Point pj = points[branchIndex];
                                pt += pj;
                            }

                            RouteEdgeMove(nodes, pt);
                            Point av = nodes[nodes.Count - 1].Movement.Vector;
                            isReturnToSheetWork = isReturnToSheetWork || ! bv.IsParallel(av);

                            int BeforeLastNodeIndex = nodes.Count - 2;
                            int LastNodeIndex = nodes.Count - 1;

                            List<ContainerNode> rn = nodes[LastNodeIndex].GetNodesToMainNodeOfOtherNodeSide(nodes[BeforeLastNodeIndex]);
                            if (rn != null && rn.Count > 1)
                            {
                                rn[rn.Count - 1].FlagOr = RemakeUnconditional;
                                SetOrignPoint(rn[rn.Count - 1]);
                                TrimNode(rn[rn.Count - 1]);
                                CreateJointAndNotch(rn[rn.Count - 1], (PartsSubSet)null, 0u, (Size)null);
                            }
                        }
                    }
                }

                // The edited node is rebuilt last, after every neighbouring route end has been
                // moved to it.
                SetOrignPoint(node);
                TrimNode(node);
                CreateJointAndNotch(node, (PartsSubSet)null, 0u, (Size)null);
            }
            else
            {
                /// 独立系パーツの場合
                entity = FindFacilityEntity(node);

                // The cell path applies only to free-size pipe cells that are not design symbols,
                // and never in plan mode.
                if (entity != null &&
                    entity.IsPipe_FreeSizeCell() &&
                    !entity.IsDesignSymbol() &&
                    !ValleLia.Application.PlanMode)
                {
                    // Both checks take entity by ref, so they may replace it before the loop reads
                    // chained items from it.
                    bool smaller = IsSmallerCellParts(node, ref entity);
                    bool auto = IsAutoModeCellParts(node, ref entity);

                    // Parent and branch neighbours share one index space through get_Node, so
                    // every neighbour is visited.
                    for (int nodeindex = 0;
                            nodeindex < node.ParentNodeCount + node.BranchNodeCount;
                            nodeindex++)
                    {
                        List<ContainerNode> nodes = node.get_Node(nodeindex).GetNodesToRouteNodeOfOtherNodeSide(node);
                        if (nodes != null && nodes.Count > 1)
                        {
                            // The port number from the first node toward the second selects the
                            // chained item; neighbours without an item are left untouched.
                            short portdir = (short)nodes[0].GetPortNo(nodes[1]);
                            ChainedItem item = entity.get_ChainedItem(portdir);

                            if (item != null)
                            {
                                /// 注記:誘客施設の端部から伸ばしていると相手ノードは垂直線では無いので
                                /// ReplacePointメソッドの投下方向を参照することなく、伸ばし方を決定すると経路がひしゃげることがある

                                Point te = item.Point;
                                bool special = false;
                                if (IsNearZero(drop.Z))
                                {
                                    Line ln = nodes[nodes.Count - 1].Movement.GetLowerVectorLine();
                                    // With a horizontal drop in auto mode, an item point lying on
                                    // the last node's lower vector line in XY is replaced by the
                                    // point on that line at the same XY parameter, so the route
                                    // end stays on that line.
                                    if (IsNearZero(ln.DistanceXY(te)) && auto)
                                    {
                                        Point pj = ln.ProjectXY(te);
                                        double t = ln.GetProjectInterpolaterXY(pj);
                                        te = ln.Lerp(t);
                                        special = true;
                                    }
                                }

                                /// minosen無時は、投下ベクトルを取得出来ないため関連系ポイが先付けされているか
                                /// 多角形状の場合、smallerが機能せず
                                if (smaller && !special)
                                {
                                    // When the cell is smaller and no special case applies, the
                                    // node origin is projected onto a line through the item point
                                    // along the item's XY direction, keeping the item's Z. For
                                    // example, item point (0,0,50) with vector (2,0,0) and origin
                                    // (30,40,0) gives (30,0,50).
                                    Point unitvec = item.Vector.UnitVectorXY();
                                    Point cc = item.Point + unitvec;
                                    Line fl = new Line(item.Point, cc);
                                    Point mk = node.Movement.OrignPoint;
                                    te = fl.Project(mk);
                                    te.Z = item.Point.Z;
                                }

                                // The last node is only flagged for remaking here; it is not
                                // rebuilt inside this method.
                                RouteEdgeMove(nodes, te);
                                nodes[nodes.Count - 1].FlagOr = RemakeUnconditional;

                                /// リバースノードの配管を水平面で持ったままにするための処理
                                if (portdir < 0 && IsCellReverseRoute(nodes))
                                {
                                    // A negative port number on a route that IsCellReverseRoute
                                    // accepts gets the reverse-route handling, which keeps its
                                    // pipe level in the horizontal plane.
                                    CellReverseRoute(nodes[nodes.Count - 1]);
                                }
                            }
                        }
                    }
                }
            }

            GC.KeepAlive(this);
            // Always false on the cell path and when the target is null; only moved neighbouring
            // route ends can set it.
            return isReturnToSheetWork;
        }


        /// <summary>
        /// 基部ポイントリプレース
        /// </summary>
        /// <param name="targetNode"></param>
        /// <returns></returns>
        ///
        private bool ReplaceRoutePoint(ContainerNode targetNode)
        {
            // Called with no pushed points, a default drop, no viewport and an empty selection.
            // View snapping therefore never runs, and every neighbouring route counts as
            // unselected and is moved.
            PointArray z = new PointArray();
            Point o = default(Point);
            Viewport p = null;
            SelectionNodes s = new SelectionNodes();
            return ReplaceRoutePoint(targetNode, z, o, p, s);
        }
    }
}
