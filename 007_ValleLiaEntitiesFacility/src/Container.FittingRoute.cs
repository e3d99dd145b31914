/*
 * Adjusts and joins container nodes along facility routes. FittingRoute splits a move vector into
 * a Z part and an XY part and gathers the nodes on the far side of a route node for each part. It
 * records drop points with SetDrop, moves the gathered nodes with MoveNode, re-applies the
 * recorded points through ReplaceOrignPoint, and finishes with SetOrignPoint and TrimNode on the
 * starting node. The Connect methods place edge nodes, trim them and then branch, UnionNode or
 * BetweenNodeToNode; ConnectNodeToRoute and ConnectNodeToNode may call FittingRoute to close a
 * small gap first. The TrimAndDivide methods move module edge nodes and split the adjoining route
 * through TrimAndDivideRouteNode, which swaps IDs so the route node and the split-off piece
 * exchange them.
 */
namespace ValleLia.Entities.Facility;

using global::System;
using global::System.Collections.Generic;
using ValleLia.Entities;
using ValleLia.Entities.FacilityItems;
using ValleLia.Math;

public partial class Container : SystemEntity, IMove, IFireCompartmentRoute
{

    #region "経路補正"

    /// <summary>
    /// Returns false when either node is null, when a gathered set shrinks below two nodes once
    /// GetRemoveList entries are taken out, or when a piping check rejects a node. Otherwise it
    /// returns true after any moves, even if nothing moved. epsilon is the tolerance for deciding
    /// whether the Z part and the XY part are zero. Example: a moveVector of (30, 40, 5) gives a Z
    /// part of (0, 0, 5) and an XY part that starts as (30, 40, 0).
    /// </summary>
    private bool FittingRoute(ContainerNode tr_Node, ContainerNode tr_RouteNode, Point moveVector, bool duct, bool pipeing, double epsilon)
    {
        // Z 補正
        if ((tr_RouteNode != null) & (tr_Node != null))
        {
            // baseFloor falls back to an empty name when CommonAttribute is null. It is passed to
            // GetReviceHeightFromFloor and is put in front of both height labels in the
            // PipingCreate message.
            var baseFloor = "";
            {
                var withBlock = CommonAttribute;
                if (withBlock != null)
                {
                    baseFloor = withBlock.BaseFloorName;
                }
            }

            double r;
            // r is taken from the end of the route node's line that faces tr_Node: the start point
            // when the route node is on the parent side of tr_Node, and the end point otherwise.
            if (tr_RouteNode.IsParentSide(tr_Node))
            {
                // ダクトの始点方向を始点方向と認識していることが前提
                r = tr_RouteNode.Movement.GetLine().S.Z;
            }
            else
            {
                // ダクトの終点方向を始点方向と認識していることが前提
                r = tr_RouteNode.Movement.GetLine().E.Z;
            }

            // r is used only to build the height text of the PipingCreate message; it plays no
            // part in any move.
            r = base.FloorHeightSetting.GetReviceHeightFromFloor(r, baseFloor);

            // 遷移コレクションを作る
            var collection_Node = new ContainerNodeCollection();
            var collection_XY = new ContainerNodeCollection();

            // Keeps only the Z component of moveVector. Example: (30, 40, 5) becomes (0, 0, 5).
            var vec_RouteBack = new Point(0.0d, 0.0d, moveVector.Z);
            // When the Z part is within epsilon of zero, no Z set is gathered and collection_Node
            // stays empty for the later steps.
            if (!vec_RouteBack.IsNear(epsilon))
            {
                // 経路ノードに含まれる兄弟ノードを取得する 遷移コレクションを作る(兄弟に始点ノードは含まれない)

                const string item = "StaticSettings.Facility.TiltMax";
                // The setting falls back to 2.0 when missing. Values below 0.001, including zero
                // and negatives, are also replaced by 2.0, so the value handed to
                // GetNodes_EqualSurfaceNodeOfOtherNodeSide is never that small.
                double obj = ValleLia.Application.Settings.GetDouble(item, 2.0d);
                if (obj < 0.001d)
                {
                    obj = 2.0d;
                }

                collection_Node.Add(tr_RouteNode.GetNodes_EqualSurfaceNodeOfOtherNodeSide(tr_Node, obj, duct));

                // For piping, the whole fit is refused before anything moves if any gathered
                // non-route node has more than two nodes, is a wedge node, or cannot change parts.
                // Route nodes are skipped by these checks.
                if (pipeing)
                {
                    foreach (ContainerNode n in collection_Node)
                    {

                        if (n.Movement.IsRoute())
                        {
                            continue;
                        }

                        if (n.NodeCount > 2)
                        {

                            // ダブルノードは対象外
                            return false;
                        }

                        if (n.IsWedgeNode())
                        {
                            return false;
                        }

                        if (!n.Movement.CanChangeParts())
                        {
                            return false;
                        }
                    }
                }

                // tr_Node is added only so that GetRemoveList can compare it with the gathered
                // nodes. It is taken out again after the check, so tr_Node itself is not moved by
                // the Z part.
                collection_Node.Add(tr_Node);

                // A count of one means that only tr_Node is present and no sibling was found, so
                // the fit fails.
                if (collection_Node.Count > 1)
                {

                    // Example: if the gathered set is {A, tr_Node} and GetRemoveList returns A,
                    // then one node remains and the method returns false. If two or more remain,
                    // tr_Node is dropped and the rest are moved.
                    ContainerNodeCollection sameList = GetRemoveList(collection_Node);
                    collection_Node.Remove(sameList);
                    if (collection_Node.Count < 2)
                    {
                        return false;
                    }
                    else
                    {
                        collection_Node.Remove(tr_Node);
                    }
                }
                else
                {
                    // 単体の場合
                    return false;
                }
            }



            // XY方向の移動量
            var vec_NodeFront = new Point(0.0d, 0.0d, 0.0d);
            // Removes the Z part so that only X and Y remain. Example: (30, 40, 5) - (0, 0, 5)
            // gives (30, 40, 0).
            vec_NodeFront = moveVector - vec_RouteBack;
            var tr_TargetNode = tr_RouteNode;
            // When the route node is not itself a route, the target becomes the last node of the
            // list leading to a route node. A list with only one entry keeps tr_RouteNode as the
            // target.
            if (!tr_RouteNode.Movement.IsRoute())
            {
                // 経路ノードまでのノードを取得し最後のノードを取る
                List<ContainerNode> node_RouteList = tr_RouteNode.GetNodesToRouteNodeOfOtherNodeSide(tr_Node);
                if (node_RouteList != null && node_RouteList.Count > 1)
                {
                    tr_TargetNode = node_RouteList[node_RouteList.Count - 1];
                }
            }



            // Everything from here to the true return needs a target node; without one the method
            // returns false.
            if (tr_TargetNode != null)
            {
                ValleLia.Math.Line line_TargetRoute = tr_TargetNode.Movement.GetLine();

                // 長さが0の場合は方向ベクトルに沿って始点を伸ばす
                if (line_TargetRoute.IsZeroLength())
                {
                    // A zero-length line has no direction to project onto, so its start is placed
                    // 100 units along the movement vector from its end. Example: E at (0, 0, 0)
                    // with vector (1, 0, 0) gives S at (100, 0, 0).
                    var vec_64 = tr_TargetNode.Movement.Vector * 100.0d;
                    Point point_Dir = line_TargetRoute.E + vec_64;
                    line_TargetRoute.S = point_Dir;
                }

                // XYに射影された長さを反映
                Point point_TargetPoint = vec_NodeFront + line_TargetRoute.S;
                // The part of the XY move that ProjectXY gives relative to S is subtracted,
                // leaving only the part not taken up along the target line. Example: if ProjectXY
                // gives the foot on a line along X through the origin, a front move of (30, 40)
                // loses (30, 0) and becomes (0, 40).
                Point point_ProjectPoint = line_TargetRoute.ProjectXY(point_TargetPoint) - line_TargetRoute.S;
                vec_NodeFront -= point_ProjectPoint;

                // The projection may bring in a Z value. Z is cleared because the Z part is
                // handled separately by vec_RouteBack.
                vec_NodeFront.Z = 0.0d;
                // 遷移コレクションを作る
                if (!vec_NodeFront.IsNear(epsilon))
                {

                    // Unlike the Z step, this call passes the remaining XY vector instead of the
                    // tilt value, and there are no piping checks. The same add, remove and count
                    // rules as the Z set then apply.
                    collection_XY.Add(tr_RouteNode.GetNodes_EqualSurfaceNodeOfOtherNodeSide(tr_Node, vec_NodeFront));

                    collection_XY.Add(tr_Node);


                    if (collection_XY != null && collection_XY.Count > 1)
                    {
                        ContainerNodeCollection sameList = GetRemoveList(collection_XY);
                        collection_XY.Remove(sameList);
                        if (collection_XY.Count < 2)
                        {
                            return false;
                        }
                        else
                        {
                            collection_XY.Remove(tr_Node);
                        }
                    }
                    else
                    {
                        // 単体の場合
                        return false;
                    }
                }



                // モジュール配下である場合は削除する
                if (IsSelectedPartOfModule(collection_Node))
                {
                    collection_Node.Clear();
                }
                else
                {

                    var connectingNode = tr_RouteNode.GetNodeToBranchingNodeOfOtherNodeSide(tr_Node);
                    if (connectingNode != null && IsModuleNodeAndRouteNode(connectingNode))
                    {
                        // S字以外の部品の場合は移動しない
                        if (!connectingNode.IsShapeS())
                        {
                            collection_Node.Clear();
                        }
                    }
                }

                // The XY set is cleared only by the module test; there is no shape check here.
                if (IsSelectedPartOfModule(collection_XY))
                {
                    collection_XY.Clear();
                }



                // Z move. The message text depends on the active command. For PipingCreate it
                // shows the old and new heights, each rounded to two places, prefixed with
                // baseFloor and given a plus sign when non-negative. Example: with r = 2.5 and a Z
                // move of -3.0, the labels are "+2.5" and "-0.5".
                if (collection_Node.Count > 0)
                {

                    if (IsEqualCommandName("Cmd.Facility.PipingCreate"))
                    {
                        string str_DirName = ValleLia.Math.Calc.Round(r, 2).ToString();
                        if (r >= 0.0d)
                        {
                            str_DirName = "+" + str_DirName;
                        }

                        str_DirName = baseFloor + str_DirName;
                        string str_PlusDirName = ValleLia.Math.Calc.Round(moveVector.Z + r, 2).ToString();
                        if (moveVector.Z + r >= 0.0d)
                        {
                            str_PlusDirName = "+" + str_PlusDirName;
                        }

                        str_PlusDirName = baseFloor + str_PlusDirName;
                        string str_DirChange = " ⇒ ";

                        ValleLia.Application.Message.Stock.Information("高さが変わりました\n" + str_DirName + str_DirChange + str_PlusDirName);
                    }
                    else if (IsEqualCommandName("Cmd.Facility.Connect"))
                    {
                        ValleLia.Application.Message.Stock.Information("経路が、補正されました(Z方向)");
                    }


                    // ドロップを設定
                    var collection_DropNode = new List<KeyValuePair<ContainerNode, PointArray>>();
                    var tr_RelatedNode = default(ContainerNode);
                    foreach (ContainerNode n in collection_Node)
                    {
                        if (n.Movement.IsRoute())
                        {
                            tr_RelatedNode = n.GetMainNodeOfParentSide();
                            if (tr_RelatedNode != null)
                            {
                                if (!collection_Node.Contains(tr_RelatedNode) && !tr_RelatedNode.Movement.CanTurn())
                                {
                                    collection_DropNode.Add(new KeyValuePair<ContainerNode, PointArray>(tr_RelatedNode, SetDrop(tr_RelatedNode)));
                                }
                            }

                            tr_RelatedNode = n.GetMainNodeOfBranchSide();
                            if (tr_RelatedNode != null)
                            {
                                if (!collection_Node.Contains(tr_RelatedNode) && !tr_RelatedNode.Movement.CanTurn())
                                {
                                    collection_DropNode.Add(new KeyValuePair<ContainerNode, PointArray>(tr_RelatedNode, SetDrop(tr_RelatedNode)));
                                }
                            }
                        }
                        else
                        {
                            if (n.NodeCount > 1 && ReferenceEquals(n, n.GetMainNode()))
                            {
                                collection_DropNode.Add(new KeyValuePair<ContainerNode, PointArray>(n, SetDrop(n)));
                            }
                        }
                    }

                    // Zは移動
                    foreach (ContainerNode n in collection_Node)
                    {
                        // Each moved node is flagged Remake before it is shifted by the Z part.
                        n.FlagOr = ContainerNode.WorkFlag.Remake;
                        MoveNode(n, vec_RouteBack);
                    }

                    // ドロップを処理
                    foreach (KeyValuePair<ContainerNode, PointArray> kvp in collection_DropNode)
                    {
                        tr_RelatedNode = kvp.Key;
                        int i = 0;
                        if (0 < tr_RelatedNode.ParentNodeCount + tr_RelatedNode.BranchNodeCount)
                        {
                            do
                            {
                                var n2 = tr_RelatedNode.GetRouteNode(i);

                                if ((n2 != null && !collection_Node.Contains(n2)) || !tr_RelatedNode.Movement.CanTurn())
                                {
                                    ReplaceOrignPoint(tr_RelatedNode, kvp.Value, vec_RouteBack);
                                    break;
                                }

                                i += 1;
                            }
                            while (i < (tr_RelatedNode.ParentNodeCount + tr_RelatedNode.BranchNodeCount));

                        }
                    }
                }

                // XY方向
                if (collection_XY != null && collection_XY.Count > 0)
                {

                    if (IsEqualCommandName("Cmd.Facility.PipingCreate") || IsEqualCommandName("Cmd.Facility.Connect"))
                    {
                        ValleLia.Application.Message.Stock.Information("経路が、補正されました(XY方向)");
                    }


                    // ドロップを設定
                    var collection_DropNode = new List<KeyValuePair<ContainerNode, PointArray>>();
                    var tr_RelatedNode = default(ContainerNode);
                    foreach (ContainerNode n in collection_XY)
                    {
                        if (n.Movement.IsRoute())
                        {
                            // 経路ノード
                            tr_RelatedNode = n.GetMainNodeOfParentSide();
                            if (tr_RelatedNode != null)
                            {
                                if (!collection_XY.Contains(tr_RelatedNode) && !tr_RelatedNode.Movement.CanTurn())
                                {
                                    collection_DropNode.Add(new KeyValuePair<ContainerNode, PointArray>(tr_RelatedNode, SetDrop(tr_RelatedNode)));
                                }
                            }

                            tr_RelatedNode = n.GetMainNodeOfBranchSide();
                            if (tr_RelatedNode != null)
                            {
                                if (!collection_XY.Contains(tr_RelatedNode) && !tr_RelatedNode.Movement.CanTurn())
                                {
                                    collection_DropNode.Add(new KeyValuePair<ContainerNode, PointArray>(tr_RelatedNode, SetDrop(tr_RelatedNode)));
                                }
                            }
                        }
                        else
                        {
                            if (n.NodeCount > 1 && ReferenceEquals(n, n.GetMainNode()))
                            {
                                collection_DropNode.Add(new KeyValuePair<ContainerNode, PointArray>(n, SetDrop(n)));
                            }
                        }
                    }

                    // XYは移動
                    foreach (ContainerNode n in collection_XY)
                    {
                        n.FlagOr = ContainerNode.WorkFlag.Remake;
                        MoveNode(n, vec_NodeFront);
                    }

                    // ドロップを処理
                    foreach (KeyValuePair<ContainerNode, PointArray> kvp in collection_DropNode)
                    {
                        tr_RelatedNode = kvp.Key;
                        int i = 0;
                        if (0 < tr_RelatedNode.ParentNodeCount + tr_RelatedNode.BranchNodeCount)
                        {
                            do
                            {
                                var n2 = tr_RelatedNode.GetRouteNode(i);

                                if ((n2 != null && !collection_XY.Contains(n2)) || !tr_RelatedNode.Movement.CanTurn())
                                {
                                    ReplaceOrignPoint(tr_RelatedNode, kvp.Value, vec_NodeFront);
                                    break;
                                }

                                i += 1;
                            }
                            while (i < (tr_RelatedNode.ParentNodeCount + tr_RelatedNode.BranchNodeCount));

                        }
                    }
                }

                // 一応１個だけ処理をする
                // そうしないと、１回移動したのち、
                // もう一回移動できない場合があるため

                if (collection_Node.Count == 0 && (collection_XY == null || collection_XY.Count == 0))
                {
                    // ドロップで判断する
                    int portNo = tr_Node.GetPortNo(tr_RouteNode);
                    FacilityEntity setting_t_FacilityEntity = FindFacilityEntity(tr_Node);
                    bool elbow_Z = false;
                    if (setting_t_FacilityEntity != null)
                    {
                        if (setting_t_FacilityEntity.get_ChainedItem((short)portNo) != null)
                        {
                            if (setting_t_FacilityEntity.get_ChainedItem((short)portNo).Vector.IsParallel(ValleLia.Math.Point.ZVector))
                            {
                                elbow_Z = true;
                            }
                        }
                    }

                    if (!elbow_Z && !tr_Node.IsJunction() && !tr_Node.Movement.CanTurn())
                    {
                        ReplaceOrignPoint(tr_Node, SetDrop(tr_Node), vec_NodeFront);
                    }
                }

                // 原点設定
                SetOrignPoint(tr_Node);

                TrimNode(tr_Node);
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Uses 0.02 as the tolerance, the same value as the IsNear checks made by the connect methods
    /// that call this overload.
    /// </summary>
    private bool FittingRoute(ContainerNode tr_Node, ContainerNode tr_RouteNode, Point moveVector, bool duct, bool pipeing)
    {
        return FittingRoute(tr_Node, tr_RouteNode, moveVector, duct, pipeing, 0.02d);
    }

    #endregion

    #region "部品"

    /// <summary>
    /// Returns false when either node is null, when routenode is a module route node, when the edge
    /// node has no route node, when the edge node is a non-S part with a nonzero ID, or when its
    /// origin already sits at edgePoint. It returns true without changes when the edge node is not
    /// a module node and route node. Otherwise it moves the edge node and divides its route.
    /// </summary>
    private bool TrimAndDivideModuleRouteNode_EdgeToRoute(ContainerNode routenode, Point dividePoint, ContainerNode edgenode, Point edgePoint)
    {
        if (routenode != null && edgenode != null)
        {
            if (IsModuleRouteNode(routenode))
            {
                return false; // それは経路
            }

            var routenode_of_EdgeNode = edgenode.GetRouteNode(0);
            if (routenode_of_EdgeNode == null)
            {
                // あり得ない処理
                return false;
            }

            if (!IsModuleNodeAndRouteNode(edgenode))
            {
                return true;
            }

            // An ID of zero passes whatever the shape; only nonzero-ID parts must be S-shaped.
            if (edgenode.ID != 0u & !edgenode.IsShapeS())
            {
                // Sではない部品
                return false;
            }

            Point setting_edgenode_OrignPoint = edgenode.Movement.OrignPoint;
            // If the origin is already at edgePoint, there is nothing to divide, and false tells
            // the caller that no adjustment happened.
            if (setting_edgenode_OrignPoint.IsNear(edgePoint))
            {
                // 重なっている
                return false;
            }

            TrimAndDivideRouteNode(edgenode, edgePoint, routenode_of_EdgeNode);

            return true;
        }

        return false;
    }

    /// <summary>
    /// Both edge points are passed by ref. In the parallel case they may be replaced by projected
    /// midpoints or by flange chained-item points before dividing, and the caller sees the new
    /// values.
    /// </summary>
    private bool TrimAndDivideModuleRouteNode_EdgeToEdge(ContainerNode edgenode0, ref Point edgePoint0, ContainerNode edgenode1, ref Point edgePoint1)
    {
        if (edgenode0 != null && edgenode1 != null)
        {
            ChainedItem ch0, ch1;
            var setting_routenode_of_EdgeNode = edgenode0.GetRouteNode(0);
            var routenode_of_EdgeNode = edgenode1.GetRouteNode(0);
            if (setting_routenode_of_EdgeNode != null & routenode_of_EdgeNode != null)
            {

                // A module node and route node with a nonzero ID and a non-S shape on either end
                // blocks the adjustment.
                if ((IsModuleNodeAndRouteNode(edgenode0) && edgenode0.ID != 0u && !edgenode0.IsShapeS())
                    || (IsModuleNodeAndRouteNode(edgenode1) && edgenode1.ID != 0u && !edgenode1.IsShapeS()))
                {
                    return false;
                }

                // 分割地点が同じ方向を向くかどうか
                Point vector_Edge1 = routenode_of_EdgeNode.Movement.Vector;
                Point vector_Edge0 = setting_routenode_of_EdgeNode.Movement.Vector;
                bool isParallel = vector_Edge0.IsParallel(vector_Edge1);
                Point sStart1 = edgenode1.Movement.OrignPoint;
                Point ops_Edge01_RouteNode = edgenode1.Movement.OrignPoint;
                var routeLine = setting_routenode_of_EdgeNode.Movement.GetLowerLine();
                Point setting_pro_routeLine = routeLine.Project(ops_Edge01_RouteNode);
                // is_to_same is true when edgenode1's origin lies on the lower line of edgenode0's
                // route node. Parallel routes that meet this need no work unless edgenode0's route
                // node is a module node and route node.
                bool is_to_same = setting_pro_routeLine.IsNear(sStart1);
                if (isParallel && is_to_same && !IsModuleNodeAndRouteNode(setting_routenode_of_EdgeNode))
                {
                    // 平行であり、同一線上の場合は何もしなくて良い
                    return true;
                }

                FacilityEntity setting_EdgeEntity0, setting_EdgeEntity1;
                ch0 = null;
                ch1 = null;
                // For a module route on side 0: an ID-zero edge whose origin is already at
                // edgePoint0 is refused unless the routes are parallel. For a flange with a
                // chained item 2 on a non-parallel route, the split must lie at least three times
                // the origin-to-item-2 distance from the origin. Example: an item 2 distance of 50
                // needs 150, so a split at 120 returns false. The item is then kept in ch0.
                bool isRoute0 = IsModuleRouteNode(setting_routenode_of_EdgeNode);
                if (isRoute0)
                {
                    Point orignPoint_ = edgenode0.Movement.OrignPoint;
                    if (orignPoint_.IsNear(edgePoint0) && edgenode0.ID == 0u)
                    {
                        // 分割地点が重なっているので調整不可
                        if (!isParallel)
                        {
                            return false;
                        }
                    }
                    else
                    {
                        setting_EdgeEntity0 = FindFacilityEntity(edgenode0);
                        if (setting_EdgeEntity0 != null && setting_EdgeEntity0.IsFlange() && setting_EdgeEntity0.get_ChainedItem(2) != null)
                        {
                            if (!isParallel)
                            {
                                // 平行でないならば、フランジ配下の分割不可
                                ref Point setting_P2 = ref setting_EdgeEntity0.get_ChainedItem(2).Point;
                                Point setting_point_01_00 = edgenode0.Movement.OrignPoint;
                                Point setting_point_01 = edgenode0.Movement.OrignPoint;
                                double dist = setting_point_01.Distance(setting_P2) * 3.0d;
                                if (setting_point_01_00.Distance(edgePoint0) < dist)
                                {
                                    // 分割なし
                                    return false;
                                }
                            }

                            ch0 = setting_EdgeEntity0.get_ChainedItem(2);
                        }
                    }
                }

                // Side 1 follows the same rules as side 0, giving ch1.
                bool isRoute1 = IsModuleRouteNode(routenode_of_EdgeNode);
                if (isRoute1)
                {
                    Point sEdgeEntity1 = edgenode1.Movement.OrignPoint;
                    if (sEdgeEntity1.IsNear(edgePoint1) && edgenode1.ID == 0u)
                    {
                        // 分割地点が重なっているので調整不可
                        if (!isParallel)
                        {
                            return false;
                        }
                    }
                    else
                    {
                        setting_EdgeEntity1 = FindFacilityEntity(edgenode1);
                        if (setting_EdgeEntity1 != null && setting_EdgeEntity1.IsFlange() && setting_EdgeEntity1.get_ChainedItem(2) != null)
                        {
                            if (!isParallel)
                            {
                                // 平行でないならば、フランジ配下の分割不可
                                ref var f_P2 = ref setting_EdgeEntity1.get_ChainedItem(2).Point;
                                Point setting_sEdgeEntity01 = edgenode1.Movement.OrignPoint;
                                double dist = setting_sEdgeEntity01.Distance(f_P2) * 3.0d;
                                Point edgenode1_OrignPoint_02 = edgenode1.Movement.OrignPoint;
                                if (edgenode1_OrignPoint_02.Distance(edgePoint1) < dist)
                                {
                                    // 分割なし
                                    return false;
                                }
                            }

                            ch1 = setting_EdgeEntity1.get_ChainedItem(2);
                        }
                    }
                }

                // When neither side sits on a module route there is nothing to divide.
                if (!isRoute0 && !isRoute1)
                {
                    return true;
                }

                // For parallel routes, diff01 is the gap between edgenode0's origin and
                // edgenode1's origin projected onto edgenode0's route line. diffTotal adds the
                // origin-to-flange-item distances, counting 0 for a missing flange. Example: a gap
                // of 100 against 30 + 30 = 60 takes the "apart" branch, while a gap of 40 is
                // refused.
                if (isParallel)
                {
                    // 平行である場合は分割地点が一致していることが好ましい
                    Point sEdgeEntity1 = edgenode1.Movement.OrignPoint;
                    var routeLine1 = setting_routenode_of_EdgeNode.Movement.GetLowerLine();
                    Point setting_t_01 = routeLine1.Project(sEdgeEntity1);

                    Point setting_sEdgeEntity0 = edgenode0.Movement.OrignPoint;
                    double diff01 = setting_sEdgeEntity0.Distance(setting_t_01);

                    double diff_NcL = 0.0d;
                    Point edgenode0_OrignPoint = edgenode0.Movement.OrignPoint;
                    if (ch0 != null)
                    {
                        diff_NcL = edgenode0_OrignPoint.Distance(ch0.Point);
                    }

                    double diff_NcL2 = 0.0d;
                    Point edgenode1_OrignPoint = edgenode1.Movement.OrignPoint;
                    if (ch1 != null)
                    {
                        diff_NcL2 = edgenode1_OrignPoint.Distance(ch1.Point);
                    }

                    double diffTotal = diff_NcL2 + diff_NcL;
                    if (ValleLia.Math.Calc.IsNearValue(diff01, diffTotal))
                    {
                        // Equal gaps are accepted only for collinear ends where both sides have a
                        // flange item; otherwise false.
                        if (is_to_same && ch0 != null && ch1 != null)
                        {
                            // 同じ場合
                            return true;
                        }
                        else
                        {
                            return false;
                        }
                    }
                    else if (diff01 < diffTotal)
                    {
                        // 間隔が足りない場合
                        return false;
                    }
                    else
                    {
                        // 離れている場合の操作
                        if (!is_to_same)
                        {
                            // Only when the ends are not collinear and both sides are module
                            // routes are new split points derived. Otherwise the edge points are
                            // left as given.
                            if (isRoute0)
                            {
                                if (isRoute1)
                                {
                                    // 二つの原点の中間点をそれぞれの経路に射影する
                                    Point sEdgeEntity1_4s = edgenode1.Movement.OrignPoint;
                                    // Example: origins at (0, 0, 0) and (0, 200, 0) give a
                                    // midpoint of (0, 100, 0), which is then projected onto each
                                    // side's lower route line. Each projected point must pass the
                                    // three-times flange distance rule.
                                    var pfo_Intermediate = (edgenode0.Movement.OrignPoint + sEdgeEntity1_4s) * 0.5d;
                                    var routeLine2 = setting_routenode_of_EdgeNode.Movement.GetLowerLine();
                                    Point setting_pfo2 = routeLine2.Project(pfo_Intermediate);
                                    var routeLine3 = routenode_of_EdgeNode.Movement.GetLowerLine();
                                    Point pfo3 = routeLine3.Project(pfo_Intermediate);

                                    if (ch0 != null)
                                    {
                                        Point edgenode0_OrignPoint2 = edgenode0.Movement.OrignPoint;
                                        Point setting_edgenode0_OrignPoint = edgenode0.Movement.OrignPoint;
                                        double dist = setting_edgenode0_OrignPoint.Distance(ch0.Point) * 3.0d;
                                        if (edgenode0_OrignPoint2.Distance(setting_pfo2) < dist)
                                        {
                                            return false;
                                        }
                                    }

                                    if (ch1 != null)
                                    {
                                        Point edgenode1_OrignPoint2 = edgenode1.Movement.OrignPoint;
                                        Point edgenode1_OrignPoint_03 = edgenode1.Movement.OrignPoint;
                                        double dist = edgenode1_OrignPoint_03.Distance(ch1.Point) * 3.0d;
                                        if (edgenode1_OrignPoint2.Distance(pfo3) < dist)
                                        {
                                            return false;
                                        }
                                    }

                                    edgePoint0 = setting_pfo2;
                                    edgePoint1 = pfo3;
                                }
                            }
                        }
                        else
                        {
                            // For collinear ends, each side with a flange item is split at that
                            // item's point.
                            if (ch0 != null)
                            {
                                edgePoint0 = ch0.Point;
                            }

                            if (ch1 != null)
                            {
                                edgePoint1 = ch1.Point;
                            }
                        }
                    }
                }

                // Each module-route side is divided at its possibly updated edge point.
                if (isRoute0)
                {
                    TrimAndDivideRouteNode(edgenode0, edgePoint0, setting_routenode_of_EdgeNode);
                }

                if (isRoute1)
                {
                    TrimAndDivideRouteNode(edgenode1, edgePoint1, routenode_of_EdgeNode);
                }

                return true;
            }

            return false; // あり得ないはずだけれど
        }

        return false;
    }

    /// <summary>
    /// Moves the edge node to edgePoint and splits edgeRouteNode at the edge node's former origin.
    /// It returns the node produced at the split. A flange edge gets a Proxy node at its chained
    /// item 2 point, inserted next to the split node. A non-flange edge hands its ID to the split
    /// node.
    /// </summary>
    private ContainerNode TrimAndDivideRouteNode(ContainerNode edgenode, Point edgePoint, ContainerNode edgeRouteNode)
    {
        ContainerNode tr_Node3, tr_Node4;

        ContainerNode tr_DivOut = null;

        uint tr_Id;


        // 移動前の原点を取る
        Point movePoint = edgenode.Movement.OrignPoint;
        // 分割処理
        edgenode.Movement.Set(edgePoint);
        TrimNode(edgenode);

        tr_DivOut = null;
        // tr_DivOut is filled through ref by DivideNode and is read later for the ID swap.
        tr_Node3 = DivideNode(edgeRouteNode, movePoint, true, ref tr_DivOut);

        var setting_edgenode_t_FacilityEntity = FindFacilityEntity(edgenode);
        if (setting_edgenode_t_FacilityEntity != null && setting_edgenode_t_FacilityEntity.IsFlange())
        {

            // フランジの場合
            SetNotchMovement(tr_Node3, edgenode);
            ref var t_PointF1 = ref setting_edgenode_t_FacilityEntity.get_ChainedItem((short)2).Point;
            // The proxy node reuses the split node's purpose and parts subset IDs, and it is
            // positioned at the flange's chained item 2 point.
            tr_Node4 = CreateNode(tr_Node3.PurposeID, tr_Node3.PartsSubSetID, t_PointF1);
            SetMovement(tr_Node4, "Proxy");
            SetMovement(edgenode, "Node");
            edgenode.GetRouteNode(0).InsertOfNodeSide(tr_Node3, tr_Node4);
            TrimNode(tr_Node4);
        }
        else
        {

            // フランジでない場合はIDを引き継ぐ
            tr_Node3.ID = edgenode.ID;
        }



        // The edge node's ID is cleared in both branches, after the non-flange branch has copied
        // it to tr_Node3.
        edgenode.ID = 0u;
        if (ReferenceEquals(edgenode.GetRouteNode(0), edgeRouteNode))
        {
            // When the edge node still leads to edgeRouteNode, the route node and the split-off
            // piece swap IDs. Example: route ID 7 and piece ID 9 become 9 and 7.
            tr_Id = edgeRouteNode.ID;
            edgeRouteNode.ID = tr_DivOut.ID;
            tr_DivOut.ID = tr_Id;
        }

        return tr_Node3;
    }

    /// <summary>
    /// Places the edge node at edgePoint, then either attaches it as a branch of routenode or
    /// divides routenode at dividePoint and joins the two. It returns the node joined by UnionNode
    /// or BetweenNodeToNode, the edge node when it is branched, and null when a node is missing or
    /// the division fails.
    /// </summary>
    private ContainerNode ConnectNodeToRoute(ContainerNode routenode, Point dividePoint, ContainerNode edgenode, Point edgePoint, bool isPopIn)
    {
        if (routenode != null && edgenode != null)
        {
            edgenode.Movement.Set(edgePoint);
            TrimNode(edgenode);

            FacilityEntity tr_FacilityEntity01 = FindFacilityEntity(routenode);
            Duct tr_Duct01 = null;
            if (tr_FacilityEntity01 != null && tr_FacilityEntity01.IsRectMetalDuct())
            {
                tr_Duct01 = tr_FacilityEntity01 as Duct;
            }

            // 経路に分岐として接続するかどうか
            bool doBranch;
            // For a rectangular metal duct: with no route node on the edge, it branches. When the
            // directions are not perpendicular, it branches only for a B-shaped, nonzero-ID edge
            // whose route is a Duct. When they are perpendicular, it branches only if the edge
            // direction is parallel to the duct's Normal or YVector.
            if (tr_Duct01 != null)
            {
                var doDuct = true;

                var e = edgenode.GetRouteNode(0);
                if (e == null)
                {
                    doBranch = true;
                }
                else
                {
                    Point eDir = e.Movement.Vector; // 接続するダクトの方向
                    Point routeDir = routenode.Movement.Vector; // 接続先のダクトの方向
                    if (!routeDir.IsVertical(eDir))
                    {
                        FacilityEntity tr_FacilityEntity03 = FindFacilityEntity(e);
                        if (tr_FacilityEntity03 == null || !(tr_FacilityEntity03 is Duct) || edgenode.ID == 0u || !edgenode.IsShapeB())
                        {
                            doDuct = false;
                        }
                    }
                    else
                    {
                        Point ductnormal = routenode.Movement.Normal; // 接続先のダクトの法線方向
                        if (!ductnormal.IsParallel(eDir))
                        {
                            Point ductYVector = routenode.Movement.YVector; // 接続先のダクトの垂線方向
                            if (!ductYVector.IsParallel(eDir))
                            {
                                doDuct = false;
                            }
                        }
                    }

                    doBranch = doDuct;

                    // 部品の場合は分割して接続する
                    if (isPopIn && (edgenode.ID != 0u && edgenode.IsShapeT() || edgenode.IsShapeX()))
                    {
                        FacilityEntity tr_FacilityEntity02 = FindFacilityEntity(edgenode);
                        if (tr_FacilityEntity02 != null && tr_FacilityEntity02.IsRectMetalDuctParts())
                        {
                            doBranch = false;
                        }
                    }
                }
            }
            else
            {
                // 配管・電気の分岐部品の場合は分岐として接続する
                doBranch = edgenode.ID != 0u && edgenode.IsShapeB()
                    && (tr_FacilityEntity01.IsPipe() || tr_FacilityEntity01.IsElectric());
            }

            if (doBranch)
            {
                ChainedItem tr_RouteChip = GetChainedItem(routenode);
                ChainedItem tr_EdgeChip = GetChainedItem(edgenode.GetRouteNode(0));
                if (tr_RouteChip != null)
                {
                    var size = tr_RouteChip.Size;
                    // When the rectangular duct chips do not overlap at margin 0.0 but do overlap
                    // at 1.0, and the command is Connect, "|side" is appended to CommandName
                    // before branching.
                    if (size != null && size.IsRectDuctCategory() && tr_EdgeChip != null
                        && !tr_RouteChip.IsLapOver_Part(tr_EdgeChip, 0.0d, false)
                        && tr_RouteChip.IsLapOver_Part(tr_EdgeChip, 1.0d, false)
                        && IsEqualCommandName("Cmd.Facility.Connect"))
                    {
                        // 側面接続
                        CommandName = CommandName + "|side";
                    }
                }

                routenode.AddBranch(edgenode);
                ReplaceOrignPoint(edgenode);
                return edgenode;
            }

            ContainerNode tr_Node1;
            ContainerNode tr_Node2;
            // If the route cannot be divided at dividePoint, the method returns null.
            tr_Node1 = DivideNode(routenode, dividePoint);
            if (tr_Node1 != null)
            {
                short portNo;
                // Port 1 is used when the edge node has no parent and port 2 otherwise; the port
                // picks the chained item compared on the edge's route node.
                if (edgenode.Parent == null)
                {
                    portNo = (short)1;
                }
                else
                {
                    portNo = (short)2;
                }

                ChainedItem tr_NcChip1 = GetChainedItem(tr_Node1.Parent, (short)1);
                ChainedItem tr_NcChip2 = GetChainedItem(edgenode.GetRouteNode(0), portNo);
                bool isUnion = true;
                // Union is the default. Overlap is checked only when both chips exist and the two
                // points are more than 0.02 apart. For non-duct routes the chips' Point values are
                // set to dividePoint and edgePoint before IsLapOver runs.
                if (tr_NcChip1 != null && tr_NcChip2 != null && !dividePoint.IsNear(edgePoint, 0.02d))
                {
                    bool isLapOver;
                    if (tr_Duct01 != null)
                    {
                        isLapOver = tr_NcChip1.IsLapOver_Part(tr_NcChip2, 1.0d, false);
                    }
                    else
                    {
                        tr_NcChip1.Point = dividePoint;
                        tr_NcChip2.Point = edgePoint;
                        isLapOver = IsLapOver(tr_NcChip1, tr_NcChip2);
                    }

                    if (!isLapOver)
                    {
                        // When the chips do not overlap, an offset that passes IsNear(1.0) is
                        // handed to FittingRoute to shift the edge side. Its result decides
                        // whether to union. Larger offsets skip union.
                        Point point_MoveVec = dividePoint - edgePoint;
                        if (point_MoveVec.IsNear(1.0d))
                        {
                            bool duct;
                            if (tr_NcChip1.Size.IsDuctCategory() || tr_NcChip1.Size.IsElRectCategory() || tr_NcChip2.Size.IsDuctCategory() || tr_NcChip2.Size.IsElRectCategory())
                            {
                                duct = true;
                            }
                            else
                            {
                                duct = false;
                            }

                            isUnion = FittingRoute(edgenode, edgenode.get_Node(0), point_MoveVec, duct, false);
                        }
                        else
                        {
                            isUnion = false;
                        }
                    }
                }

                if (isUnion)
                {
                    return UnionNode(edgenode, tr_Node1);
                }

                tr_Node2 = null;
                // The node on the far side is the edge's single neighbour when it has exactly one,
                // and routenode otherwise.
                if (edgenode.ParentNodeCount + edgenode.BranchNodeCount == 1)
                {
                    tr_Node2 = edgenode.GetRouteNode(0);
                }

                if (tr_Node2 == null)
                {
                    tr_Node2 = routenode;
                }

                return BetweenNodeToNode(edgenode, tr_Node1, tr_Node2);
            }
        }

        return null;
    }

    /// <summary>
    /// Uses false for isPopIn, so T and X parts on rectangular ducts stay eligible for branching.
    /// </summary>
    private ContainerNode ConnectNodeToRoute(ContainerNode routenode, Point dividePoint, ContainerNode edgenode, Point edgePoint)
    {
        return ConnectNodeToRoute(routenode, dividePoint, edgenode, edgePoint, false);
    }

    /// <summary>
    /// Places both edge nodes and joins them. The route node is taken from edgenode0's parent side,
    /// or from edgenode1's route node when there is none. Union is the default. It is tested only
    /// when both chips exist and the points are more than 0.02 apart. Rectangular duct chips use
    /// IsLapOver_Part at margin 1.0; others have their points set and use IsLapOver. A gap that
    /// passes IsNear(1.0) is handed to FittingRoute on edgenode1's side.
    /// </summary>
    private ContainerNode ConnectNodeToNode(ContainerNode edgenode0, Point edgePoint0, ContainerNode edgenode1, Point edgePoint1)
    {
        if (edgenode0 != null && edgenode1 != null)
        {
            edgenode0.Movement.Set(edgePoint0);
            TrimNode(edgenode0);
            edgenode1.Movement.Set(edgePoint1);
            TrimNode(edgenode1);

            var routeNode = edgenode0.GetRouteNodeOfParentSide();
            if (routeNode == null)
            {
                routeNode = edgenode1.GetRouteNode(0);
            }

            short portNo;
            if (edgenode0.Parent == null)
            {
                portNo = (short)1;
            }
            else
            {
                portNo = (short)2;
            }

            short portNo2;
            if (edgenode1.Parent == null)
            {
                portNo2 = (short)1;
            }
            else
            {
                portNo2 = (short)2;
            }

            ChainedItem tr_NcChip2 = GetChainedItem(edgenode0.GetRouteNode(0), portNo);
            ChainedItem tr_NcChip = GetChainedItem(edgenode1.GetRouteNode(0), portNo2);
            bool isUnion = true;
            if (tr_NcChip2 != null && tr_NcChip != null && !edgePoint0.IsNear(edgePoint1, 0.02d))
            {
                bool isLapOver;
                if (!tr_NcChip2.Size.IsRectDuctType() && !tr_NcChip.Size.IsRectDuctType())
                {
                    tr_NcChip2.Point = edgePoint0;
                    tr_NcChip.Point = edgePoint1;
                    isLapOver = IsLapOver(tr_NcChip2, tr_NcChip);
                }
                else
                {
                    isLapOver = tr_NcChip2.IsLapOver_Part(tr_NcChip, 1.0d, false);
                }

                // 重なっていないか
                if (!isLapOver)
                {
                    Point pt_MoveVec = edgePoint0 - edgePoint1;
                    if (pt_MoveVec.IsNear(1.0d))
                    {
                        bool duct = false;
                        if (tr_NcChip2.Size.IsDuctCategory() || tr_NcChip2.Size.IsElRectCategory() || tr_NcChip.Size.IsDuctCategory() || tr_NcChip.Size.IsElRectCategory())
                        {
                            duct = true;
                        }

                        isUnion = FittingRoute(edgenode1, edgenode1.get_Node(0), pt_MoveVec, duct, false);
                    }
                    else
                    {
                        isUnion = false;
                    }
                }
            }

            if (isUnion)
            {
                return UnionNode(edgenode0, edgenode1);
            }

            return BetweenNodeToNode(edgenode0, edgenode1, routeNode);
        }

        return null;
    }

    /// <summary>
    /// Unlike the other connect methods, the nodes keep their current positions. They are unioned
    /// when their origins are within 0.02 of each other and joined through BetweenNodeToNode
    /// otherwise.
    /// </summary>
    private ContainerNode ConnectContainerToNode(ContainerNode edgenode0, ContainerNode edgenode1)
    {
        if (edgenode0 != null && edgenode1 != null)
        {

            TrimNode(edgenode0);
            TrimNode(edgenode1);

            var routeNode = edgenode0.GetRouteNode(0);
            if (routeNode == null)
            {
                routeNode = edgenode1.GetRouteNode(0);
            }

            // 繋がっているか
            Point sp_Edgenode01 = edgenode1.Movement.OrignPoint;
            Point setting_Sp_Edgenode01 = edgenode0.Movement.OrignPoint;
            if (setting_Sp_Edgenode01.IsNear(sp_Edgenode01, 0.02d))
            {
                // 繋がっている
                return UnionNode(edgenode0, edgenode1);
            }

            return BetweenNodeToNode(edgenode0, edgenode1, routeNode);
        }

        return null;
    }

    #endregion
}
