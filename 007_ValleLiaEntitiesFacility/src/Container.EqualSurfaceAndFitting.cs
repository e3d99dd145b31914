/*
 * Repositions the nodes of an overhead pipe, duct or conduit route when it is regenerated, so that
 * the route lines up with the connection ports, joints and neighbouring routes at its start. Each
 * method takes a node list whose index 0 is the start node and whose later entries run along the
 * route. From the chained items of connected entities or from the neighbouring route node, a
 * method works out one offset vector and shifts the qualifying nodes with MoveNode. SetOrignPoint
 * and TrimNode then rebuild the affected node. The methods share the nodes' Movement and FlagOr
 * state, and they read PlanMode, CurrentViewport, DrawingSettings and CommonAttribute from the
 * container.
 */
using System;
using System.ComponentModel;
using System.Collections.Generic;
using System.Linq;
using System.Data;
using System.ComponentModel.Design;

using static ValleLia.Application;
using ValleLia.Databases;
using ValleLia.Math;
using ValleLia.Drawing;
using ValleLia.Entities.FacilityItems;
using ValleLia.Primitives;
using Line = ValleLia.Math.Line;
using Point = ValleLia.Math.Point;

namespace ValleLia.Entities.Facility
{
    /// <summary>
    /// 「空中配管方式」配管,配管ダクト,電気配管等
    /// </summary>
    [Serializable]
    public partial class Container:SystemEntity, IMove, IFireCompartmentRoute
    {
        #region 再生成
        /// <summary>
        /// 配管位置調整
        /// </summary>
        /// <param name="nodelist"></param>
        /// <param name="error"></param>
        /// <param name="noMoveTolastNode"></param>
        private bool SetBackNodeMove(List<ContainerNode> nodelist, ErrorChakeMode error, bool noMoveTolastNode)
        {
            // An empty or null list has nothing to align and counts as success. In this method
            // false is returned only on the CrossoverJoint path further down.
            if (nodelist == null || nodelist.Count == 0)
            {
                GC.KeepAlive(this);
                return true;
            }
            // A start node whose movement cannot move is left alone, and none of its neighbours
            // are flagged.
            if (nodelist[0].Movement.CanMove() == false)
            {
                GC.KeepAlive(this);
                return true;
            }
            ContainerNode outNode = null;
            Point outMove = Point.Empty;
            int outCount = 0;
            // NgOverLap starts from the drawing setting, which defaults to true. The scan narrows
            // it at the first route node by and-ing in whether the parent-side and branch-side
            // main nodes can change parts. When a second route node is met, the flag is set to
            // true and the scan stops. For example, with [joint, route1, route2], where route1's
            // parent-side main node cannot change parts, the flag is false after route1 and
            // becomes true again at route2.
            bool NgOverLap = this.DrawingSettings.GetBoolean("StaticSettings.Facility.NgOverLap", true);
            if (NgOverLap == true)
            {
                int rNodes = 0;
                for (int i = 0; i < nodelist.Count; ++i)
                {
                    if (nodelist[i].Movement.IsRoute() == true)
                    {
                        if (rNodes > 0)
                        {
                            NgOverLap = true;
                            break;
                        }
                        ++rNodes;
                        if (nodelist[i].GetMainNodeOfParentSide() != null)
                            NgOverLap = NgOverLap && nodelist[i].GetMainNodeOfParentSide().Movement.CanChangeParts();
                        if (nodelist[i].GetMainNodeOfBranchSide() != null)
                            NgOverLap = NgOverLap && nodelist[i].GetMainNodeOfBranchSide().Movement.CanChangeParts();
                    }
                }
            }
            if (NgOverLap == true)
            {
                //直接つなぐ可能性あり
                //移動方向取得
                Point vector = new Point(0, 0, 0);
                // The reference direction is the Movement.Vector of the last route neighbour of
                // the start node that is also in the list. If no neighbour is in the list, it
                // stays the zero vector.
                for (int i = 0; i < nodelist[0].ParentNodeCount + nodelist[0].BranchNodeCount; ++i)
                {
                    ContainerNode node2 = nodelist[0].GetRouteNode(i);
                    if (nodelist.Contains(node2) == true)
                        vector = node2.Movement.Vector;
                }
                //直接つなぐためのノードを検索
                for (int i = 0; i < nodelist[0].ParentNodeCount + nodelist[0].BranchNodeCount; ++i)
                {
                    // Every neighbour of the start node, including those inside the list, is
                    // flagged Remake before the in-list ones are skipped. Only neighbours outside
                    // the list are measured for an offset.
                    ContainerNode node;
                    node = nodelist[0].GetRouteNode(i);
                    if (node == null)
                        continue;
                    node.FlagOr = ContainerNode.WorkFlag.Remake;
                    if (nodelist.Contains(node) == true)
                        continue;
                    Point near;
                    int distanceMode;
                    // Both crossover-route modes pass true as the distance flag to SetBackNode,
                    // and every other mode passes false.
                    switch (error)
                    {
                        case ErrorChakeMode.CrossoverRoute:
                        case ErrorChakeMode.CrossoverRoutePlus:
                            distanceMode = 1;
                            break;
                        default:
                            distanceMode = 0;
                            break;
                    }
                    // SetBackNode returns the offset that would bring the neighbour back in line
                    // with the start node. A near-zero offset means they already line up, and that
                    // neighbour is ignored.
                    near = SetBackNode(node, nodelist[0], distanceMode != 0, CurrentViewport);
                    if (near.IsNear() == false)
                    {
                        // In CrossoverJoint mode, any remaining offset is treated as a failure.
                        // The work data is cleared and false is returned before any node moves.
                        if (error == ErrorChakeMode.CrossoverJoint)
                        {
                            ClearWorkData();
                            GC.KeepAlive(this);
                            return false;
                        }

                        //登り勾配検索
                        if (error == ErrorChakeMode.CrossoverRoutePlus && near.Z.IsNearZero() == false)
                        {
                            near = Point.Empty;
                        }
                        else
                        {
                            // An offset that runs along the reference direction is dropped,
                            // because moving along the route's own axis would not connect it.
                            Point vector2 = near.UnitVector();
                            //直接つなぐことができない場合は並行移動する
                            if (vector.IsParallel(vector2) == true)
                            {
                                near = Point.Empty;
                            }
                            else if (near.IsParallel(Point.ZVector) == true && CurrentViewport != null && CurrentViewport.Normal.IsParallel(Point.ZVector) == true)
                            {
                                // In a plan viewport whose normal is the Z axis, a purely vertical
                                // offset cannot be seen and is also dropped.
                                near = Point.Empty;
                            }
                            else
                            {
                                // Otherwise the part of the offset that lies along the reference
                                // direction is removed. Only the sideways component is used as the
                                // move.
                                double length = near.ComponentsOfVector(vector);
                                Point v3 = vector * length;
                                near -= v3;
                            }
                        }
                        // outCount counts the outside neighbours that still need a move. Only the
                        // last such neighbour and its offset are kept in outNode and outMove.
                        if (near.IsNear() == false)
                        {
                            ++outCount;
                            outMove = near;
                            outNode = node;
                        }
                    }
                }
            }
            // Nodes are moved only when exactly one outside neighbour needs an offset. Two or more
            // conflicting offsets leave the route unchanged.
            if (outMove.IsNear() == false && outCount == 1 && outNode != null)
            {
                //移動させる
                Point diff = outMove.UnitVector();
                // v is a direction perpendicular to the move. If the start node already has an
                // outside route neighbour along v or -v, that neighbour would be pulled out of
                // line, so the method returns without moving anything.
                Point v = diff.Vertical();
                ContainerNode node = GetRouteNode_Vector(nodelist[0], v);
                if (node != null && nodelist.Contains(node) == false)
                {
                    GC.KeepAlive(this);
                    return true;
                }

                node = GetRouteNode_Vector(nodelist[0], -v);
                if (node != null && nodelist.Contains(node) == false)
                {
                    GC.KeepAlive(this);
                    return true;
                }

                // cnt is how many nodes from the front of the list are moved. With 5 nodes and a
                // junction at index 4, indices 0 to 3 move. With no junction there, 0 to 3 move
                // when noMoveTolastNode is true and 0 to 4 move when it is false.
                int cnt = nodelist.Count;
                int lastIndex = cnt - 1;
                if (nodelist[lastIndex].Movement.IsJunction() == true)
                {
                    cnt = lastIndex;
                }
                else
                {
                    cnt = noMoveTolastNode == false ? cnt : lastIndex;
                }

                // Each outside route neighbour of the start node must be parallel to outNode's
                // vector. Otherwise a parallel shift would break that connection, so the method
                // returns true without moving.
                for (int i = 0; i < nodelist[0].ParentNodeCount + nodelist[0].BranchNodeCount; ++i)
                {
                    ContainerNode route = nodelist[0].GetRouteNode(i);

                    if (route != null && nodelist.Contains(route) == false)
                    {
                        Point v2 = route.Movement.Vector;
                        Point v3 = outNode.Movement.Vector;
                        if (v3.IsParallel(v2) == false)
                        {
                            GC.KeepAlive(this);
                            return true;
                        }
                    }
                }
                // Every node in the chosen range gets the same offset, which keeps the route's
                // shape. The start node's origin and trim are then recomputed to match its moved
                // neighbours.
                for (int i = 0; i < cnt; ++i)
                {
                    MoveNode(nodelist[i], outMove);
                }
                SetOrignPoint(nodelist[0], false, true);
                TrimNode(nodelist[0]);
            }
            GC.KeepAlive(this);
            return true;
        }
        /// <summary>
        /// ルートの始点側を柔軟継手の接続面に移動させる
        /// </summary>
        /// <param name="nodelist"></param>
        /// <param name="subset"></param>
        /// <param name="arg"></param>
        /// <param name="betweennodeFlag"></param>
        private void RecoverStartShapeFlexible(List<ContainerNode> nodelist, PartsSubSet subset, CreateContainerArg arg, ref bool betweennodeFlag)
        {
            bool droppedFlag = false;
            // This needs at least two nodes. find is the node reached by branching from the start
            // node on the side away from nodelist[1]. If that node is a shape-flexible joint, or
            // if nothing branches there, the start is treated as already connected.
            ContainerNode find = nodelist[0].GetNodeToBranchingNodeOfOtherNodeSide(nodelist[1]);
            //分岐しているが、その先が柔軟継手でない場合
            if (find != null && find.Movement.IsShapeFlexible() == false)
            {
                //該当部品があるか
                if (PlanMode == true)
                {
                    // In plan mode, when find and nodelist[1] do not overlap, the method returns
                    // without changing anything and leaves betweennodeFlag as it was.
                    if (IsLapOver(find, nodelist[1]) == false)
                    {
                        GC.KeepAlive(this);
                        return;
                    }
                }
                ContainerNode _nd0 = nodelist[0];
                // A split is tried only when the start node has fewer than three connections, is
                // not a route and has ID 0, and when the last node is an end with one connection
                // and ID 0.
                if (_nd0.ParentNodeCount + _nd0.BranchNodeCount < 3 && nodelist[0].Movement.IsRoute() == false && nodelist[0].ID == 0u)
                {
                    ContainerNode _ndLast = nodelist[nodelist.Count - 1];
                    if (_ndLast.ParentNodeCount + _ndLast.BranchNodeCount == 1 && nodelist[nodelist.Count - 1].ID == 0u)
                    {
                        // The port to match comes from the entity at the start node, using the
                        // port whose vector is nearest to the route direction. When there is no
                        // entity there, find's entity is used instead, with port 1 if find is the
                        // start node's parent and port 2 otherwise.
                        FacilityEntity entity = FindFacilityEntity(nodelist[0]);
                        Point vec1 = nodelist[0].GetVectorOfRouteNodeSide(nodelist[1]);
                        short portMode;
                        if (entity == null)
                        {
                            entity = FindFacilityEntity(find);
                            portMode = find.IsParent(nodelist[0]) == false ? (short)2 : (short)1; //端数字
                        }
                        else
                        {
                            portMode = entity.ChainedItems.FindNearVector(vec1);
                        }
                        if (entity != null)
                        {
                            ChainedItem ci = entity.get_ChainedItem(portMode);
                            // When the port's vector already matches the route-side direction,
                            // nothing is split. Otherwise nodelist[1] is divided at the port
                            // point, giving node4 with its own parent and branch.
                            if (ci != null && ci.Vector.IsNear(vec1) == false)
                            {
                                //区切り位置　今の_nodelist[0]の次
                                ContainerNode node4 = DivideNode(nodelist[1], ci.Point);
                                //既存の親
                                ContainerNode base2 = node4.Parent;
                                //既存の分岐
                                ContainerNode node3 = node4.get_Branch(0);
                                // After DivideNode, node4's parent and first branch are swapped
                                // where needed. base2 ends up as the segment away from the start
                                // node, and node3 as the one next to it.
                                if (nodelist[0].IsBranchOrParent(node3) == true)
                                {
                                    base2 = node4.get_Branch(0);
                                    node3 = node4.Parent;
                                }

                                // base2 keeps its start and end points, and its vector is taken
                                // from find's vector. The sign is reversed when find and base2
                                // hang on the same branch side of the start node.
                                if (nodelist[0].IsBranch(find) == nodelist[0].IsBranch(base2))
                                {
                                    Point v4 = base2.Movement.GetLine().S;
                                    Point v2 = find.Movement.Vector;
                                    Point v1 = -v2;
                                    Point end = base2.Movement.GetLine().E;
                                    base2.Movement.Set(v4, end, v1);
                                }
                                else
                                {
                                    Point v1 = find.Movement.Vector;
                                    Point end = base2.Movement.GetLine().E;
                                    Point v4 = base2.Movement.GetLine().S;
                                    base2.Movement.Set(v4, end, v1);
                                }
                                // The parts subset is looked up again for each node because the
                                // three nodes can belong to different subsets. Joints are built at
                                // the old start and at node4, and a route is built for base2, all
                                // on the container's layer.
                                subset = FindPartsSubSet(nodelist[0], subset);

                                uint layerID = CommonAttribute.LayerID;
                                //柔軟継手
                                FacilityEntity joint = CreateJoint(nodelist[0], subset, layerID, null);
                                subset = FindPartsSubSet(node4, subset);
                                FacilityEntity joint2 = CreateJoint(node4, subset, CommonAttribute.LayerID, null);


                                subset = FindPartsSubSet(base2, subset);
                                CreateMvRoute(base2, subset, CommonAttribute, ref droppedFlag);

                                // The list head is replaced by node4 and node3, so that later
                                // steps work on the new segment. on1 keeps the original start node
                                // for the beam correction.
                                ContainerNode on1 = nodelist[0];
                                nodelist[0] = node4;
                                nodelist[1] = node3;

                                Point beam = Point.Empty;
                                //平面表示モードなら梁交差考慮
                                if (PlanMode == true)
                                {
                                    // beam is used only in plan mode, when joint2 draws as a
                                    // single item in this viewport and the start joint is a
                                    // real-size single item. It is the offset from the joint's
                                    // base2-side port point to the projection of its find-side
                                    // port point onto that port.
                                    Viewport vp = arg.Viewport;
                                    if (vp != null)
                                    {
                                        if (joint2 != null && joint2.IsSingle(vp.ID) == true)
                                        {
                                            if (joint != null && joint.IsRealSizeSingle() == true)
                                            {
                                                int p1 = on1.GetPortNo(base2);
                                                int p2 = on1.GetPortNo(find);
                                                short jp1 = (short)p1;
                                                if (joint.get_ChainedItem(jp1) != null)
                                                {
                                                    short jp2 = (short)p2;
                                                    if (joint.get_ChainedItem(jp2) != null)
                                                    {
                                                        Point point1 = joint.get_ChainedItem(jp2).Point;
                                                        Point proj = joint.get_ChainedItem(jp1).Project(point1);
                                                        Point point1b = joint.get_ChainedItem(jp1).Point;
                                                        beam = proj - point1b;
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                                // The move that realigns base2 with the new head is computed.
                                // Route nodes, and nodes that can both change parts and turn, are
                                // then shifted by that move plus beam.
                                Viewport vpo = arg.Viewport;
                                //前のノードに合わせて移動させる
                                Point near = SetBackNode(base2, nodelist[0], true, vpo);
                                if (near.IsNear() == false)
                                {
                                    for (int i = 0; i < nodelist.Count; ++i)
                                    {
                                        if (nodelist[i].Movement.IsRoute() == true ||
                                            (nodelist[i].Movement.CanChangeParts() == true && nodelist[i].Movement.CanTurn() == true) //2019/01/11小さなルートを避ける
                                            )
                                        {
                                            Point v = near + beam;
                                            MoveNode(nodelist[i], v);
                                        }
                                    }
                                }
                                // A non-zero beam also shifts and re-trims the original start
                                // joint, so that it stays on the moved route.
                                if (beam.IsNear() == false)
                                {
                                    //ルートがおかしくなるのを防ぐ
                                    MoveNode(on1, beam);
                                    TrimNode(on1);
                                }
                            }
                        }
                        // Once the split branch has been entered, the method returns without
                        // calling BetweenNode, even when no port was found.
                        return;
                    }
                }
                else if (nodelist[0].ID == 0u)
                {
                    // A start node with ID 0 that does not meet the split conditions is left as it
                    // is.
                    return;
                }
            }
            else if (nodelist[0].ID == 0u)
            {
                // When there is no non-flexible branch, a start node with ID 0 also ends
                // processing here.
                return;
            }

            // The end side is the last two nodes in reverse order. BetweenNode fits the route
            // between the chained items of the start list and of this end pair, and the caller is
            // told through betweennodeFlag that this was done.
            List<ContainerNode> test = new List<ContainerNode>();
            test.Add(nodelist[nodelist.Count - 1]);
            test.Add(nodelist[nodelist.Count - 2]);

            BetweenNode(nodelist[0], GetChainedItem(nodelist), test, GetChainedItem(test));
            betweennodeFlag = true;
        }
        /// <summary>
        /// 片側が接続ポイントと接続済みの場合の面のレベルを合わせる
        /// </summary>
        /// <param name="nodelist"></param>
        /// <param name="otherRoutenode">面のレベルを合わせる際に参照するルートノード</param>
        /// <returns>面のレベルを合わせる条件を満たしているかどうか</returns>
        private bool IsEqualSurfaceTopOrBottomForPipeType(List<ContainerNode> nodelist, ref ContainerNode otherRoutenode)
        {
            // otherRoutenode is cleared first and is set as soon as a neighbouring route is found.
            // The caller therefore gets it even when the result is false.
            otherRoutenode = null;
            if (nodelist != null && nodelist.Count >= 2)
            {
                ChainedItem item = null;
                ChainedItem item2 = null;
                // The reference is the route node on the far side of the start node from
                // nodelist[1], searching the parent side first.
                ContainerNode node = GetRouteNode_OtherRouteNodeParentFirst(nodelist[0], nodelist[1]);
                otherRoutenode = node;//20191101 2レベルまでさかのぼった場合も水平面を合わせる

                if (node == null)
                {
                    GC.KeepAlive(this);
                    return false;
                }

                item = GetChainedItem(nodelist[1]);
                item2 = GetChainedItem(otherRoutenode);
                if (item != null && item.Size != null)
                {
                    // Levels are matched only for pipe-type items of the same size type whose
                    // sizes differ according to the size table. Equal sizes, or different kinds,
                    // give false.
                    if (item.Size.IsEquals(item2.Size, Size.GetSizeTable(DocumentSettings)) == false)
                    {
                        if (item2.Size.Type == item.Size.Type && item.Size.IsPipeType())
                        {
                            //20191101ここはサイズだけがそろっていれば別径でもレベルをそろえる！！
                            Line l2 = otherRoutenode.Movement.GetLine();
                            // Both routes must have a non-zero horizontal length. A purely
                            // vertical route has no top or bottom face to align.
                            if (l2.LengthXY().IsNearZero() == false)
                            {
                                Line l = nodelist[1].Movement.GetLine();
                                if (l.LengthXY().IsNearZero() == false)
                                {
                                    // The answer is whether the two chained items share the same
                                    // side point, meaning their top or bottom faces lie on a
                                    // common level.
                                    bool ret = item.IsEqualsSidePoint(item2);
                                    GC.KeepAlive(this);
                                    return ret;
                                }
                            }
                        }
                    }
                }
                GC.KeepAlive(this);
                return false;
            }
            GC.KeepAlive(this);
            return false;
        }

        /// <summary>
        /// 配管を緩やかにたたせる
        /// </summary>
        /// <param name="alignmentH"></param>
        /// <param name="offsetLength"></param>
        /// <param name="nodelist"></param>
        private bool EqualSurfaceToSide(int alignmentH, double offsetLength, List<ContainerNode> nodelist)
        {
            if (nodelist != null && nodelist.Count >= 2)
            {
                //一番最後のRouteNode
                ChainedItem item = GetChainedItem(nodelist[1]);
                // The item is the chained item of the first route node after the start. Without
                // it, or without its size, nothing is moved and false is returned.
                if (item != null)
                {
                    Size s = item.Size;
                    if (s != null)
                    {
                        // A size whose second dimension is zero is given the first dimension, so a
                        // 100 by 0 size becomes 100 by 100. This edit is made on the item's own
                        // size object before the offset is computed.
                        if (s.Value2.IsNearZero() == true)
                            item.Size.Value2 = item.Size.Value1;

                        ContainerNode node = null;
                        ChainedItem item0 = null;

                        // When the start node cannot change parts, alignment is allowed only if
                        // its entity is a duct that is a duct box or a chamber. item0 then stays
                        // null, and the offset is taken from item alone.
                        if (nodelist[0].Movement.CanChangeParts() == false)
                        {
                            FacilityEntity firstentity = FindFacilityEntity(nodelist[0]);
                            if (firstentity == null || firstentity.IsDuct() == false || (firstentity.IsDuctBox() == false && firstentity.IsChamber() == false))
                            {
                                GC.KeepAlive(this);
                                return false;
                            }
                        }
                        else
                        {
                            // A changeable start node uses the route on its far side as the
                            // reference. That route's size gets the same zero-filling as the first
                            // item's size.
                            node = GetRouteNode_OtherRouteNodeParentFirst(nodelist[0], nodelist[1]);
                            item0 = GetChainedItem(node);
                            if (item0 != null && item0.Size != null)
                            {
                                if (item0.Size.Value2.IsNearZero() == true)
                                    item0.Size.Value2 = item0.Size.Value1;
                            }
                        }
                        // The offset comes from the horizontal alignment mode and offsetLength,
                        // applied to the two item sizes.
                        Point move0 = GetOffsetVectorH(item0, item, alignmentH, offsetLength);

                        if (move0.IsNear() == false)
                        {
                            // Only route nodes and nodes that can change parts are moved. The
                            // chained item's point is shifted by the same amount so that it stays
                            // on the moved route.
                            for (int i = 0; i < nodelist.Count; ++i)
                            {
                                if (nodelist[i].Movement.CanChangeParts() == true || nodelist[i].Movement.IsRoute() == true)
                                {
                                    MoveNode(nodelist[i], move0);
                                }
                            }
                            item.Point += move0;
                            // When a reference route exists, the start node's origin is rebuilt
                            // between it and nodelist[1] and then trimmed.
                            if (node != null)
                            {
                                SetOrignPoint(nodelist[0], node, nodelist[1], true);
                                TrimNode(nodelist[0]);
                            }
                        }
                        // True is returned once a size was found, whether or not a move was
                        // needed.
                        GC.KeepAlive(this);
                        return true;
                    }
                }
                GC.KeepAlive(this);
                return false;
            }
            GC.KeepAlive(this);
            return false;
        }
        /// <summary>
        /// Lines the route up with the face of a flexible duct joint that has three or more
        /// connections, by port type. A Separater2 or Branch3 is handled when the route leaves port
        /// 3, and a Separater3 when it leaves port 1 or 2. Each case computes an offset v and moves
        /// the route nodes, then rebuilds the fittings around them. The method uses nodelist[1], so
        /// it needs at least two nodes.
        /// </summary>
        private void EqualSurfaceToDuctJoint(List<ContainerNode> nodelist, double offsetLength)
        {
            if (nodelist != null && nodelist.Count != 0)
            {
                if (nodelist[0].Movement.IsRoute() == false)
                {
                    if (nodelist[0].ID != 0u)
                    {
                        if (nodelist[0].Movement.IsFlexible() == true)
                        {
                            if (nodelist[0].ParentNodeCount + nodelist[0].BranchNodeCount >= 3)
                            {

                                // The cast gives null for an entity that is not a DuctJoint. Such
                                // a start node is left unchanged.
                                DuctJoint entity = FindEntity(nodelist[0].ID) as DuctJoint;
                                if (entity == null)
                                {
                                    GC.KeepAlive(this);
                                }
                                else
                                {
                                    Point v = Point.Empty;
                                    if (entity.IsSeparater2() == true)
                                    {
                                        // v starts as port 1's Y direction and is flipped when it
                                        // has a positive component toward port 2. Port 3's point
                                        // is then projected onto the line through port 1 in that
                                        // direction, so the branch port sits level with port 1.
                                        if (nodelist[0].GetPortNo(nodelist[1]) == 3)
                                        {
                                            ChainedItem ci1 = entity.GetChainedItem(1);
                                            ChainedItem ci2 = entity.GetChainedItem(2);
                                            ChainedItem ci3 = entity.GetChainedItem(3);
                                            if (ci1 != null && ci2 != null && ci3 != null)
                                            {
                                                v = ci1.YVector;
                                                if (v.ComponentsOfVector(ci2.Vector) > 0)
                                                    v = -v;
                                                Point p0 = ci1.Point + v;
                                                Point point2 = Line.Project(ci1.Point, p0, ci3.Point);
                                                ci3.Point = point2;
                                                Point m2 = ci3.YVector;
                                                // A face offset is added only when that direction is
                                                // parallel to port 3's Y axis or normal. v becomes
                                                // the gap between the two ports' side faces,
                                                // lengthened by offsetLength in the same direction.
                                                if (v.IsParallel(m2) == true || v.IsParallel(ci3.Normal))
                                                {
                                                    Point p1 = ci1.GetSidePoint(v);
                                                    Point m1 = ci3.GetSidePoint(v);
                                                    v = p1 - m1;
                                                    Point m = v.UnitVector() * offsetLength;
                                                    v += m;
                                                }
                                            }
                                        }
                                    }
                                    else if (entity.IsSeparater3() == true)
                                    {
                                        // The route's port decides which side is trunk and which
                                        // is branch. Port 1 makes port-1 nodes the trunk, port 2
                                        // swaps them, and any other port leaves both lists null.
                                        int port = nodelist[0].GetPortNo(nodelist[1]);
                                        List<ContainerNode> side = null;//幹線側ノードリスト
                                        List<ContainerNode> branch = null;//支線側ノードリスト
                                        if (port == 1)
                                        {
                                            side = nodelist[0].GetNodesOfPortNoSide(1);
                                            branch = nodelist[0].GetNodesOfPortNoSide(2);
                                        }
                                        else if (port == 2)
                                        {
                                            side = nodelist[0].GetNodesOfPortNoSide(2);
                                            branch = nodelist[0].GetNodesOfPortNoSide(1);
                                        }
                                        // Both sides need more than one node. The last chained
                                        // item on each side is projected onto port 3's axis.
                                        if (side != null && side.Count > 1 && branch != null && branch.Count > 1)
                                        {
                                            ChainedItem ci1 = GetChainedItem(side[side.Count - 1]);
                                            ChainedItem ci2 = GetChainedItem(branch[branch.Count - 1]);
                                            ChainedItem ci3 = entity.GetChainedItem(3);
                                            if (ci1 != null && ci2 != null && ci3 != null)
                                            {
                                                Point p1 = ci3.Project(ci1.Point);
                                                ci1.Point = p1;
                                                Point p2 = ci3.Project(ci2.Point);
                                                ci2.Point = p2;
                                                Point ii = ci2.GetSidePoint(ci3.Vector);
                                                // v is the gap between the trunk and branch side
                                                // faces measured along port 3's direction.
                                                // offsetLength is not added in this case.
                                                v = ci1.GetSidePoint(ci3.Vector) - ii;
                                            }
                                        }

                                    }
                                    else if (entity.IsBranch3() == true)
                                    {
                                        if (nodelist[0].GetPortNo(nodelist[1]) == 3)
                                        {
                                            Point normal = entity.Normal;
                                            // This applies only when the joint's normal is
                                            // perpendicular to the Z axis, and it uses the vector
                                            // of the last route node in the list.
                                            if (Point.ZVector.IsVertical(normal) == true)
                                            {
                                                Point length = Point.Empty;
                                                for (int i = 0; i < nodelist.Count; ++i)
                                                {
                                                    if (nodelist[i].Movement.IsRoute() == true)
                                                        length = nodelist[i].Movement.Vector;
                                                }
                                                ChainedItem ci1 = entity.GetChainedItem(1);
                                                ChainedItem ci3 = entity.GetChainedItem(3);
                                                if (ci1 != null && ci3 != null)
                                                {
                                                    // normal2 is whichever of port 1's Y axis and normal
                                                    // has the smaller component along the joint normal.
                                                    // Port 3 is projected onto the line through port 1
                                                    // in that direction.
                                                    Point normal2 = ci1.YVector;
                                                    Point normal3 = entity.Normal;

                                                    if (System.Math.Abs(ci1.YVector.ComponentsOfVector(normal3)) > System.Math.Abs(ci1.Normal.ComponentsOfVector(normal3)))
                                                        normal2 = ci1.Normal;

                                                    Point p0 = ci1.Point + normal2;
                                                    Point point = Line.Project(ci1.Point, p0, ci3.Point);
                                                    ci3.Point = point;
                                                    // A route parallel to port 1 gets no face gap. Its
                                                    // offset direction becomes normal2, or the unit
                                                    // direction from port 1 to port 3 when those points
                                                    // differ, so only offsetLength is applied.
                                                    if (ci1.Vector.IsParallel(length) == true)
                                                    {
                                                        length = normal2;
                                                        Point p2 = ci1.Point;
                                                        Point p3 = ci3.Point;
                                                        if (p3.IsNear(p2) == false)
                                                        {
                                                            Point p1 = p3 - p2;
                                                            length = p1.UnitVector();
                                                        }
                                                    }
                                                    else if (normal2.IsParallel(length) == true)
                                                    {
                                                        // A route along normal2 gets the gap between the
                                                        // port side faces in that direction.
                                                        Point m1 = ci1.GetSidePoint(length);
                                                        Point m = ci3.GetSidePoint(length);
                                                        v = m1 - m;
                                                    }
                                                    else
                                                    {
                                                        // Any other route direction gets a zero offset, so v
                                                        // stays empty and nothing moves.
                                                        offsetLength = 0;
                                                    }
                                                    // The offset part is offsetLength along the chosen
                                                    // direction, added to any face gap.
                                                    Point m2 = length * offsetLength;
                                                    v += m2;
                                                }
                                            }
                                        }
                                    }
                                    if (v.IsNear() == false)
                                    {
                                        // Route nodes after the start are shifted by v, except
                                        // those already parallel to it, which would only slide
                                        // along their own axis.
                                        for (int i = 1; i < nodelist.Count; ++i)
                                        {
                                            if (nodelist[i].Movement.IsRoute() == true)
                                            {
                                                Point p = nodelist[i].Movement.Vector;
                                                if (p.IsParallel(v) == false)
                                                {
                                                    MoveNode(nodelist[i], v);
                                                }
                                            }
                                        }
                                        // The fittings between routes are then rebuilt. Any
                                        // fitting already marked for remake is upgraded to
                                        // RemakeUnconditional so that it is regenerated whatever
                                        // its state.
                                        for (int i = 0; i < nodelist.Count; ++i)
                                        {
                                            if (nodelist[i].Movement.IsRoute() == false)
                                            {
                                                if (nodelist[i].Movement.CanChangeParts() == true)
                                                {
                                                    SetOrignPoint(nodelist[i], false, true);
                                                    TrimNode(nodelist[i]);
                                                    if (nodelist[i].IsRemake() == true)
                                                        nodelist[i].FlagOr = ContainerNode.WorkFlag.RemakeUnconditional;
                                                }
                                            }
                                        }
                                    }
                                    GC.KeepAlive(this);
                                }

                                // Once a joint with three or more connections has been reached,
                                // the method ends here whether or not a move was made.
                                return;
                            }
                        }
                    }
                }
                GC.KeepAlive(this);
            }
            else
            {
                GC.KeepAlive(this);
            }
        }
        /// <summary>
        /// 空中配管の上面、下面
        /// </summary>
        /// <param name="nodelist"></param>
        /// <param name="subset"></param>
        private void RecoverSlopeRoute(List<ContainerNode> nodelist, PartsSubSet subset)
        {
            if (nodelist != null && nodelist.Count >= 2)
            {
                // isCniselForm decides whether the start is rebuilt at all. It is cleared for
                // wedge nodes and for start nodes that cannot change parts or cannot turn.
                bool isCniselForm = true;
                bool skip = false;

                // help is the route on the other side of the start node from nodelist[1]. It can
                // be null when the start is an end.
                ContainerNode help = GetRouteNode_OtherRouteNode(nodelist[0], nodelist[1]);
                if (nodelist[0].IsWedgeNode() == true)//P636
                    isCniselForm = false;

                if (nodelist[0].Movement.CanChangeParts() == false || nodelist[0].Movement.CanTurn() == false)
                {
                    isCniselForm = false;
                }

                if (help != null)
                {
                    subset = FindPartsSubSet(nodelist[1], subset);
                    // For electric subsets, the start is rebuilt only when the two routes are
                    // parallel. An electric route with no route on the other side is skipped
                    // entirely.
                    if (subset != null && subset.IsElectric() == true)
                    {
                        Point v1 = nodelist[1].Movement.Vector;
                        Point v2 = help.Movement.Vector;
                        if (v2.IsParallel(v1) == true)
                            isCniselForm = isCniselForm && true;
                        else
                            isCniselForm = false;
                    }
                    // When only one of the two routes is shape-flexible and they run parallel, the
                    // start is skipped.
                    if (IsShapeFlexibleRoute(nodelist[1]) != IsShapeFlexibleRoute(help))
                    {
                        Point v1 = nodelist[1].Movement.Vector;
                        Point v2 = help.Movement.Vector;
                        if (v2.IsParallel(v1) == true)
                        {
                            skip = true;
                        }
                    }
                }
                else
                {
                    subset = FindPartsSubSet(nodelist[1], subset);
                    if (subset != null && subset.IsElectric() == true)
                    {
                        skip = true;
                    }
                }
                if (skip == false && isCniselForm == true)
                {
                    if (help != null)
                    {
                        // With a neighbouring route, the start node is first placed at the point
                        // where it meets that route. RouteEdgeMove then moves nodelist[1]'s edge
                        // onto the start node's origin, as a grip move would.
                        Point v = GetRouteNodePoint(nodelist[0], help);
                        nodelist[0].Movement.Set(v);
                    }
                    Point dest = nodelist[0].Movement.OrignPoint;
                    //グリップ操作で行っている
                    //並行移動
                    RouteEdgeMove(nodelist[1], nodelist[0], dest);
                }
                GC.KeepAlive(this);
            }
            else
            {
                GC.KeepAlive(this);
            }
        }


        /// <summary>
        /// 各部部品詳細設定で傾斜をつける
        /// </summary>
        /// <param name="nodelist"></param>
        /// <param name="outRouteNode"></param>
        /// <param name="subset"></param>
        /// <param name="standAlone"></param>
        private void FittingRouteToChainedItem(List<ContainerNode> nodelist, ContainerNode outRouteNode, PartsSubSet subset, ref bool standAlone)
        {
            // standAlone is cleared first, so every early return reports false.
            standAlone = false;
            if (nodelist != null && nodelist.Count != 0)
            {
                ContainerNode _nd0 = nodelist[nodelist.Count - 1];
                // This proceeds unless the last node is a plain end with a single connection and
                // ID 0. That kind of free end has nothing to fit against.
                if (_nd0.ParentNodeCount + _nd0.BranchNodeCount != 1 || nodelist[nodelist.Count - 1].ID != 0u)
                {
                    standAlone = IsFittingRouteNode(nodelist[nodelist.Count - 1]);

                    List<ContainerNode> test = new List<ContainerNode>();
                    int i;
                    // test collects nodes from the end of the list backward, up to and including
                    // the first route. If no route is found, outRouteNode is appended. For [A, R,
                    // B, C] with R a route, test is [C, B, R].
                    for (i = nodelist.Count - 1; i >= 0; --i)
                    {
                        test.Add(nodelist[i]);
                        if (nodelist[i].Movement.IsRoute() == true)
                            break;
                    }
                    if (test != null)
                    {
                        if (test.Count > 0)
                        {
                            if (test[test.Count - 1].Movement.IsRoute() == false)
                            {
                                if (outRouteNode != null)
                                {
                                    test.Add(outRouteNode);
                                }
                            }
                        }
                        Point beam = Point.Empty;
                        // When the far end is not shape-flexible, the end node is rebuilt and
                        // trimmed first. beam is then the move that would bring the collected
                        // nodes between their neighbours.
                        if (test.Count > 1 && test[test.Count - 1].Movement.IsShapeFlexible() == false)
                        {
                            SetOrignPoint(test[0], false, true);
                            TrimNode(test[0]);
                            beam = GetBetweenMoveVector(test);

                            // For a stand-alone fitting, a vertical offset greater than 1 in size
                            // is dropped. A smaller non-zero one, such as 0.5, on a node that can
                            // change parts and turn instead cancels the stand-alone fitting and
                            // empties test.
                            if (standAlone == true)
                            {
                                double z = beam.Z;
                                if (z.IsNearZero() == false)
                                {
                                    if (System.Math.Abs(z) > 1)
                                        beam.Z = 0;
                                    else
                                    {
                                        if (nodelist[nodelist.Count - 1].Movement.CanChangeParts() == true && nodelist[nodelist.Count - 1].Movement.CanTurn() == true)
                                        {
                                            standAlone = false;
                                            test.Clear();
                                        }
                                    }
                                }
                            }
                        }
                        if (test.Count > 1)
                        {
                            //始点すべりを参照する 20191120
                            bool startMode;
                            // startMode is true only for a duct subset, or for an electric subset
                            // that is neither an electric pipe nor a cable pipe, and in both cases
                            // only when the subset has pipes.
                            subset = FindPartsSubSet(test[0], subset);
                            if (subset != null && subset.Pipes != null && subset.Pipes.Count > 0)
                            {
                                if (subset.IsDuct() == true ||
                                    (subset.IsElectric() == true && subset.IsElPipe() == false && subset.IsElCablePipe() == false)
                                    )
                                    startMode = true;
                                else
                                    startMode = false;
                            }
                            else
                                startMode = false;

                            // The end node is fitted toward the next collected node using beam,
                            // with 0.001 as the final argument.
                            FittingRoute(test[0], test[1], beam, startMode, true, 0.001);
                        }
                    }
                    GC.KeepAlive(this);
                    return;
                }
            }
            GC.KeepAlive(this);
        }

        /// <summary>
        /// Finds what must move to join the route at the end of the list to another route. The
        /// outputs are the nodes to move and the two route nodes to connect. True means both route
        /// nodes were found.
        /// </summary>
        private bool GetFittingNodesRouteToRoute(List<ContainerNode> nodelist, ContainerNode outRouteNode, ref ContainerNodeCollection moveNodes, ref ContainerNode routeNode0, ref ContainerNode routeNode1)
        {
            // The outputs are cleared first. On a false result after the search, moveNodes and
            // routeNode0 can still hold values.
            moveNodes = null;
            routeNode0 = null;
            routeNode1 = null;
            if (nodelist != null && nodelist.Count != 0)
            {
                //一番最後の要素はルートではない(始点が空の場合は別処理になる)
                //要素を取得する
                //ルート同士の接続
                List<ContainerNode> test = new List<ContainerNode>();
                // test is gathered the same way as in FittingRouteToChainedItem. It runs from the
                // last node backward to the first route, or to outRouteNode when no route is in
                // the list.
                for (int i = nodelist.Count - 1; i >= 0; --i)
                {
                    test.Add(nodelist[i]);
                    if (nodelist[i].Movement.IsRoute() == true)
                        break;
                }
                if (test != null)
                {
                    if (test.Count > 0)
                    {
                        if ((test[test.Count - 1].Movement.IsRoute() == false))
                        {
                            if (outRouteNode != null)
                            {
                                test.Add(outRouteNode);
                            }
                        }
                    }
                    if (test.Count >= 2)
                    {
                        ContainerNode findNode = test[0];
                        // A last node with a single connection is a free end, and it has no second
                        // route to join.
                        if ((findNode.ParentNodeCount + findNode.BranchNodeCount == 1))
                        {
                            GC.KeepAlive(this);
                            return false;
                        }

                        //直近の父子方向を調べる
                        int index1 = test.Count - 2;
                        int index2 = test.Count - 1;
                        GetRouteArg arg = new GetRouteArg();
                        arg.JunctionFlag = false;
                        if (test[index2].IsParent(test[index1]) == true)
                            arg.UpperFlag = true;
                        else
                            arg.LowerFlag = true;

                        // If the nodes found include the end node itself, moving them would also
                        // move the fixed end, so false is returned.
                        moveNodes = GetNodesWithParameter(arg, test[test.Count - 1]);
                        //始点が一致すると移動できなくなる
                        if (moveNodes.Contains(test[0]) == true)
                        {
                            GC.KeepAlive(this);
                            return false;
                        }
                        ContainerNodeCollection col = moveNodes;
                        if (col != null && col.Count > 0)
                        {
                            ContainerNodeCollection col2 = new ContainerNodeCollection();
                            // Fittings that can change parts and belong to sprinkler pipe entities
                            // are taken out of the move set, so they stay where they are.
                            foreach (ContainerNode node2 in moveNodes)
                            {
                                if (node2.Movement.IsRoute() == true)
                                {
                                    continue;
                                }

                                if (node2.Movement.CanChangeParts() == false)
                                {
                                    continue;
                                }

                                FacilityEntity test4 = FindFacilityEntity(node2);
                                if (test4 != null && test4.IsPipe_Sprinkler() == true)
                                    col2.Add(node2);
                            }
                            moveNodes.Remove(col2);
                        }


                        // routeNode0 is the route at the far end of test. routeNode1 is the route
                        // on the other side of the end node, with the parent side searched first.
                        ContainerNode last = test[test.Count - 1];
                        routeNode0 = last;
                        ContainerNode search = GetRouteNode_OtherRouteNodeParentFirst(test[0], last);
                        routeNode1 = search;
                        if (search != null)
                        {
                            GC.KeepAlive(this);
                            return true;
                        }
                        else
                        {
                            return false;
                        }


                    }
                }
                GC.KeepAlive(this);
                return false;
            }
            GC.KeepAlive(this);
            return false;
        }


        #endregion

    }
}
