/*
 * Implements the container's edit commands over a set of selected entities: axis rotation,
 * rotation, scaling and two kinds of reversal. Each command calls Backup first and finds each
 * entity's node through GetNode. It then transforms the node movements, either inline or through
 * RotateNode, ScaleNode or ReverseNode, and marks the nodes with ContainerNode.WorkFlag values.
 * CreateParts is then called to rebuild shapes from those flags, so the flags must be set before
 * it runs. Rotation, scaling and the argument-taking reversal group nodes with MakeSelectionNodes
 * and pass each group to ReplaceSelectionGroups. The two reversals collect nodes flagged for
 * deletion, call CreateParts, delete those route entities and clear the work data.
 */
using System;
using System.Collections.Generic;
using ValleLia.Forms;
using ValleLia.Entities.FacilityItems;
using ValleLia.Drawing;
using ValleLia.Math;
using ValleLia.Databases;
using static ValleLia.Math.View;
using static ValleLia.Application;
using ValleLia.Entities;

namespace ValleLia.Entities.Facility
{
    public partial class Container
    {
        /// <summary>
        /// 軸回転
        /// </summary>
        /// <param name="entities"></param>
        /// <param name="angle"></param>
        public bool AxisRotationContainer(DbEntities entities, double angle)
        {
            // Backup runs before any node is touched; each command in this file begins this way.
            Backup();
            // Collects the selected facility nodes that are neither wedge nodes nor fixed
            // non-poly-header parts; after the main loop they only get a new work angle.
            List<ContainerNode> wedgeList = new List<ContainerNode>();
            // Records nodes already rotated as part of a wedge run, so the final pass can skip any
            // of them that also landed in wedgeList.
            List<ContainerNode> nodes = new List<ContainerNode>();
            // Reset to null before each IsMoveByRoute call, which fills it through ref.
            FacilityEntity fe = null;

            foreach (DbEntity e in entities.Values)
            {
                ContainerNode node = GetNode(e.ID);
                // Entities without a node, or that are not FacilityEntity, are ignored entirely.
                if (node != null && e is FacilityEntity)
                {
                    if (node.IsWedgeNode())
                    {
                        ContainerNode edgeNode = node.GetWedgeBranchRouteNode();
                        ContainerNode wedgeNode = node.GetWedgeParentRouteNode();
                        // Both route nodes are needed: the branch side gives the run to rotate,
                        // and the parent side gives the axis vector and base point.
                        if (edgeNode != null && wedgeNode != null)
                        {
                            // The list runs from edgeNode away from node, so its last element is
                            // the far end of the straight run.
                            List<ContainerNode> list = edgeNode.GetNodes_StraightNodeWithBranchingNodeOfOtherNodeSide(node);
                            if (list != null && list.Count > 0)
                            {
                                // 端部に端接手があるね、
                                ContainerNode last = list[list.Count - 1];
                                // The run is rotated only if its far end has exactly one
                                // connection, e.g. one parent and no branches; an end with two or
                                // more connections keeps the whole run in place.
                                if (last.ParentNodeCount + last.BranchNodeCount == 1)
                                {
                                    // ジャンクションであれば、回転中心から外れる。
                                    bool noJunction = true;
                                    // The noJunction stays true only if every node on the run has at
                                    // most two connections. The loop exits at the check after the
                                    // first node with more, so a run that reaches a junction is
                                    // left in place.
                                    for (int i=0; i<list.Count;i++)
                                    {
                                        if (!noJunction)
                                            break;
                                        ContainerNode sub = list[i];
                                        noJunction = sub.ParentNodeCount + sub.BranchNodeCount <= 2;
                                    }

                                    if (noJunction)
                                    {
                                        // AddRange runs before the Insert, so the wedge node
                                        // itself is rotated but is not recorded in nodes.
                                        nodes.AddRange(list);
                                        list.Insert(0, node);

                                        RotateArg rotateArg = new RotateArg();
                                        Point p = node.Movement.OrignPoint;
                                        // The base point is what GetOnLinePoint returns for the
                                        // wedge node's origin on the parent route's movement, so
                                        // the axis is tied to the parent route rather than to the
                                        // wedge node.
                                        Point basePoint = wedgeNode.Movement.GetOnLinePoint(p);

                                        rotateArg.BasePoint = basePoint;
                                        // The axis direction is the parent route's vector, and the
                                        // angle is the caller's value unchanged.
                                        Matrix m = Matrix.RotationV(wedgeNode.Movement.Vector, angle);
                                        rotateArg.RotateMatrix = m;

                                        foreach (ContainerNode sub in list)
                                        {
                                            // 始点側
                                            Point move = -rotateArg.BasePoint;
                                            // Passing the negated base point, the matrix and the
                                            // base point gives the same move, rotate and move-back
                                            // sequence that RotateContainer writes inline, i.e. a
                                            // rotation about the base point.
                                            RotateNode(sub, move, rotateArg.RotateMatrix, rotateArg.BasePoint);
                                            sub.FlagOr = ContainerNode.WorkFlag.RemakeMove;
                                        }
                                        // 動いた先で形状が調整されなくなる可能性があるので、ここでルートを付けておく
                                        ReplaceOrignPoint(node);
                                        // The wedge node gets RemakePoint on top of the RemakeMove
                                        // it received inside the loop, after its origin has been
                                        // replaced.
                                        node.FlagOr = ContainerNode.WorkFlag.RemakePoint;
                                    }
                                }
                            }
                        }
                    }
                    else if (node.Movement.CanChangeParts() == false && !IsPolyHeaderParts(node))
                    {
                        // 回転対象外形状
                        fe = null;
                        // Rotation happens only when IsMoveByRoute returns true, fe has
                        // ChainedItems, and those chained items accept fe's own base point and
                        // vector.
                        if (IsMoveByRoute(node, ref fe))
                        {
                            if(fe != null && fe.ChainedItems != null)
                            {
                                Point vector = fe.Vector;
                                Point basePoint = fe.BasePoint;

                                if (fe.ChainedItems.CanAxisRotate(basePoint, vector))
                                {
                                    RotateArg rotateArg = new RotateArg();
                                    Point p = node.Movement.OrignPoint;
                                    // Unlike the wedge case, the centre and axis come from the
                                    // node's own movement, not from a neighbouring route.
                                    rotateArg.BasePoint = p;
                                    Matrix m = Matrix.RotationV(node.Movement.Vector, angle);
                                    rotateArg.RotateMatrix = m;

                                    // 始点側
                                    Point move = -rotateArg.BasePoint;
                                    RotateNode(node, move, rotateArg.RotateMatrix, rotateArg.BasePoint);
                                    // The flag is spread to the surrounding nodes as well, not set
                                    // on this node alone.
                                    node.SetRemakeFlag_AroundNode(ContainerNode.WorkFlag.RemakeMove);
                                }
                            }

                        }
                    }
                    else
                    {
                        // Reached for nodes that can change parts, or that are poly header parts.
                        wedgeList.Add(node);
                    }
                }
            }

            // 経路を探してもみつからなかった形状は、回転角度だけを更新して再生成する
            foreach (ContainerNode node in wedgeList)
            {
                // A node already turned with a wedge run must not also get the work angle.
                if (nodes.Contains(node))
                    continue;

                // These nodes are not moved geometrically; only the work angle changes, and the
                // rebuild applies it.
                node.SetWorkAngle(angle);
                node.SetRemakeFlag_AroundNode(ContainerNode.WorkFlag.RemakeMove);
            }
            // Shapes are rebuilt from the flags set above; the method returns true whether or not
            // anything was rotated.
            CreateParts(0, null);
            SeparateCreateParts();
            return true;
        }


        /// <summary>
        /// 回転
        /// </summary>
        /// <param name="entities"></param>
        /// <param name="arg"></param>
        /// <param name="viewport"></param>
        /// <param name="reversionFlag"></param>
        public bool RotateContainer(DbEntities entities, RotateArg arg, Viewport viewport, bool reversionFlag, bool nextMove)
        {
            // Backup runs before validation, so it has already happened when any of the early
            // returns below is taken.
            Backup();
            // 始点にする最短端ノードは動かないので、値はemptyとする
            SelectionNodes selectionNodes;
            // Groups the selection, flagging with RemakeUnconditional; returns false at once if no
            // group is formed.
            List<SelectionNodes> list = MakeSelectionNodes(entities, (short)ContainerNode.WorkFlag.RemakeUnconditional, Point.Empty);

            if (list == null || list.Count == 0)
                return false;

            // Validation pass: every FacilityEntity that has a node must appear in some group's
            // Selection, otherwise the rotation is refused.
            foreach (DbEntity entity in entities.Values)
            {
                if (GetNode(entity.ID) == null)
                    continue;
                bool inSelection = false;
                foreach (SelectionNodes sub in list)
                {
                    // This check sits inside the per-entity loop, so it runs only when at least
                    // one entity has a node; any group that fails it aborts the command.
                    if (IsBoundaryStraight(sub))
                        return false;

                    foreach (ContainerNode node in sub.Selection)
                    {
                        if (node.ID == entity.ID)
                        {
                            inSelection = true;
                            break;
                        }
                    }
                    if (inSelection)
                        break;
                }
                // Example: an entity with a node that is in no group's Selection returns false
                // here, before any node has moved.
                if(!inSelection && entity is FacilityEntity)
                    return false;
            }

            foreach (SelectionNodes sub in list)
            {
                for (int i = 0; i < sub.BoundaryCount; i++)
                {
                    // A boundary that is a module node, checked with both argument values, also
                    // refuses the rotation; no node has moved yet at this point.
                    if (IsBoundaryModuleNode(sub.get_Boundary(i), false) || IsBoundaryModuleNode(sub.get_Boundary(i), true))
                        return false;
                }
            }

            Point point = Point.Empty;
            foreach (SelectionNodes sn in list)
            {
                selectionNodes = sn;
                foreach (ContainerNode node in selectionNodes.Selection)
                {
                    // Nodes already marked RemakeMove are rotated inline: moved by the negated
                    // base point, rotated, then moved back. Example: base (10,0,0), point
                    // (11,0,0), 180° about Z gives (1,0,0), then (-1,0,0), then (9,0,0).
                    if (node.IsRemakeMove())
                    {
                        Point p;
                        p = -arg.BasePoint;
                        node.Movement.Move(p);
                        node.Movement.Rotate(arg.RotateMatrix);
                        node.Movement.Move(arg.BasePoint);
                    }
                    else
                    {
                        Point saveMove;
                        // 始点側
                        saveMove = -arg.BasePoint;
                        // Other nodes go through RotateNode with the same three values and are
                        // then marked RemakeMove.
                        RotateNode(node, saveMove, arg.RotateMatrix, arg.BasePoint);
                        node.FlagOr = ContainerNode.WorkFlag.RemakeMove;
                    }
                }
                JunctionNodeToSoptNode(selectionNodes);
                // Starts at 180 and drops to 0 as soon as any boundary cannot change parts, e.g.
                // boundaries [changeable, fixed] give 0; the value is passed to
                // ReplaceSelectionGroups.
                double workAngle = 180;
                for (int i = 0; i < selectionNodes.BoundaryCount; i++)
                {
                    if (selectionNodes.get_Boundary(i).Movement.CanChangeParts())
                    {
                        // Only boundaries that are not open ends, have no matching chained item
                        // and have RemakeMove around their route nodes are upgraded to
                        // RemakeShape.
                        if(selectionNodes.get_Boundary(i).ParentNodeCount + selectionNodes.get_Boundary(i).BranchNodeCount != 1)
                        {
                            if(IsMatchChainedItem(selectionNodes.get_Boundary(i), null) == false)
                            {
                                if (selectionNodes.get_Boundary(i).IsOnRemakeMove_AroundRouteNode())
                                {
                                    // 端接手が残った場合は、形状も更新する
                                    selectionNodes.get_Boundary(i).FlagOr = ContainerNode.WorkFlag.RemakeShape;
                                }
                            }
                        }
                    }
                    else
                    {
                        workAngle = 0;
                    }
                }

                // Runs before the nextMove check, so it runs for intermediate moves as well.
                RotateJunction_PreparationConectRouteRecoverMove(arg.RotateMatrix, selectionNodes, viewport);

                // 終端位置までの移動なので、処理を終了する
                if (nextMove)
                {
                    // With nextMove, regrouping and trimming are skipped for every group, and
                    // after the loop the work data is cleared instead of rebuilding parts.
                    continue;
                }
                // 持ち上がり位置に移動必要な径間があるか？
                Point pointConect;
                // The connection offset stays (0,0,0) with no viewport or a Z base axis; any other
                // base axis sets Z to 1.
                pointConect = new Point(0, 0, 0);

                if (viewport != null)
                {
                    if (viewport.BaseAxis != Axis.Z)
                    {
                        pointConect.Z = 1;
                    }
                }
                // point is overwritten for each group; a result that is not near returns false,
                // after this group and earlier ones have already been transformed.
                point = ReplaceSelectionGroups(selectionNodes, pointConect, viewport, reversionFlag, false, false, workAngle, false, PlanMode, false);
                if(point.IsNear() == false)
                {
                    return false;
                }
                foreach (ContainerNode node in selectionNodes.Selection)
                {
                    // For shape-match-step nodes the origin is set before trimming.
                    if (node.IsShapeMatchStep())
                    {
                        SetOrignPoint(node);
                        TrimNode(node);
                    }
                }
            }

            // 接続する経路で角度が合うように回転する
            if (nextMove == false)
            {
                // ジャンクションの端部とコネクトラインを結ぶ、再度回転を行い、回転前に戻す
                RotateJunction_ConectRouteRecoverMove(list, viewport);

                // The first rebuild uses the extended CreateParts signature; changed starts from
                // whether Junction_AddVerticalRoute reported a change.
                CreateParts(0u, null, true, false);
                // 取合継手追加処理
                bool changed = Junction_AddVerticalRoute();
                // 端接手にボールジョイントを設置できる場合にそこから作り直し
                foreach (SelectionNodes sn in list)
                {
                    foreach (ContainerNode node in sn.Boundary)
                    {
                        // Only boundary nodes that cannot change parts are candidates for the Spot
                        // rebuild.
                        if (node.Movement.CanChangeParts())
                        {
                            continue;
                        }
                        // 求心継手の場合
                        FacilityEntity fe = FindFacilityEntity(node);
                        if (fe == null)
                            continue;
                        string type = fe.PartsShapeType;
                        if (String.IsNullOrEmpty(type))
                            continue;
                        // Besides an empty shape type, the type "J" is also excluded.
                        if (type == "J")
                            continue;
                        string spot = "Spot";
                        // The system data value under "動作タイプ" must equal "Spot" exactly.
                        if (fe.get_PartsSystemData("動作タイプ") != spot)
                            continue;

                        // The movement is switched to "Spot", set from the shape type, and the
                        // surrounding nodes are flagged RemakeShape, which forces the second
                        // CreateParts below.
                        SetMovement(node, "Spot");
                        node.Movement.Set(type);
                        node.SetRemakeFlag_AroundNode(ContainerNode.WorkFlag.RemakeShape);

                        changed = true;
                    }
                }
                // The second rebuild runs only when the vertical-route step or a Spot conversion
                // changed something.
                if (changed)
                {
                    CreateParts(0, null);
                }

                // 点線に接続している経路のサイズを設定
                SeparateCreateParts();
            }
            else
            {
                // Intermediate move: no rebuild happens, only each node's work data is cleared.
                foreach (DbEntity entity in entities.Values)
                {
                    ContainerNode node = GetNode(entity.ID);
                    if (node != null)
                    {
                        node.ClearWorkData(true, false);
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// 回転
        /// </summary>
        /// <param name="entities"></param>
        /// <param name="arg"></param>
        /// <param name="viewport"></param>
        /// <param name="reversionFlag"></param>
        public bool RotateContainer(DbEntities entities, RotateArg arg, Viewport viewport, bool reversionFlag)
        {
            // Full rotation: nextMove is false, so the regroup and rebuild steps run.
            return RotateContainer(entities, arg, viewport, reversionFlag, false);
        }

        /// <summary>
        /// 回転
        /// </summary>
        /// <param name="entities"></param>
        /// <param name="arg"></param>
        public bool RotateContainer(DbEntities entities, RotateArg arg)
        {
            // No viewport means the connection offset stays zero, and reversionFlag is false.
            return RotateContainer(entities, arg, null, false);
        }

        /// <summary>
        /// リサイズ
        /// </summary>
        /// <param name="entities"></param>
        /// <param name="arg"></param>
        public bool ScaleContainer(DbEntities entities, ScaleArg arg)
        {
            // Unlike RotateContainer, nothing is validated; every group from MakeSelectionNodes is
            // scaled.
            Backup();
            Point p = Point.Empty;
            List<SelectionNodes> list = MakeSelectionNodes(entities, (short)ContainerNode.WorkFlag.Remake, p);
            foreach (SelectionNodes selectionNodes in list)
            {
                foreach (ContainerNode node in selectionNodes.Selection)
                {
                    // The scale is applied between moving by the negated base point and moving
                    // back, so it acts with the base point placed at the origin.
                    if (node.IsRemakeMove())
                    {
                        Point move = -arg.BasePoint;
                        node.Movement.Move(move);
                        double scale = arg.Scale;
                        node.Movement.Scale(scale);
                        node.Movement.Move(arg.BasePoint);
                    }
                    else
                    {
                        ScaleNode(node, arg);
                    }
                    // Every node gets Remake whichever branch scaled it.
                    node.FlagOr = ContainerNode.WorkFlag.Remake;
                }
                Point pointConect = new Point(0, 0, 0);
                // The result of ReplaceSelectionGroups is not checked here, and the workAngle
                // argument is fixed at 90.
                ReplaceSelectionGroups(selectionNodes, pointConect, null, false, false, true, 90, false);
            }
            CreateParts(0, null);
            SeparateCreateParts();
            // Always reports success.
            return true;
        }

        /// <summary>
        /// むきかえ
        /// </summary>
        /// <param name="entities"></param>
        public bool ReverseContainer(DbEntities entities)
        {
            // Backup comes first, and this overload has no early return.
            Backup();
            List<ContainerNode> list = new List<ContainerNode>();
            // 再生誤差が出ないために全て形状を作る
            foreach (DbEntity entity in entities.Values)
            {
                ContainerNode node = GetNode(entity.ID);
                // Only non-route nodes that can change parts are collected for reversal.
                if (node != null && node.Movement.IsRoute() == false && node.Movement.CanChangeParts())
                {
                    FacilityEntity fe = entity as FacilityEntity;
                    // 改修用の向きを反転 
                    if (IsRevisionReversFlag(node, fe))
                    {
                        // Set(true) runs here, before the second loop reads ReverseFlag and
                        // toggles it.
                        node.Movement.Set(true);
                    }
                    list.Add(node);
                    // 継手の向きを変更すると、寸法が増えるので本体側で作り直す
                    if (node.ParentNodeCount + node.BranchNodeCount == 1)
                    {
                        if (node.IsShapeS())
                        {
                            DuctJoint dj = entity as DuctJoint;
                            if (dj != null)
                            {
                                if (dj.IsReverseRouteEntity())
                                {
                                    // 反転しているので、延伸継手を後送りする
                                    AddTemporaryRouteEntities(node);
                                }
                            }
                        }
                    }
                }
            }
            // モジュールは変更せずむきかえるか一個しかなければ向き反転、はねだしは道を変えて向き反転、ベンドはコードを逆にする、ジョイントは向きを変える
            List<ContainerNode> notList = new List<ContainerNode>();
            foreach (ContainerNode node in list)
            {
                // Nodes placed in notList keep their direction: module-and-route nodes, and
                // T-shaped nodes for which RotateJointwithCleanout returns true.
                if (IsModuleNodeAndRouteNode(node))
                {
                    notList.Add(node);
                }
                else if (node.IsShapeT())
                {
                    // 脚付T止継手のクシに型鋼を付けたものは、脚が外れるため、角度を取ったり刻みを再度行う。
                    if (RotateJointwithCleanout(node, node.GetRouteNodeOfPortNoSide(3)))
                    {
                        // These T-shaped nodes are rebuilt unconditionally instead of being
                        // toggled.
                        node.FlagOr = ContainerNode.WorkFlag.RemakeUnconditional;
                        notList.Add(node);
                    }
                }
            }
            foreach (ContainerNode node in list)
            {
                if (notList.Contains(node))
                    continue;
                // 親子関係を再作成するため、逆転フラグを元に戻す 
                bool reverseFlag = node.Movement.ReverseFlag ? false : true;
                node.Movement.Set(reverseFlag);
                FacilityEntity fe = FindFacilityEntity(node);
                // 矩形ジョイントの場合、端部の角度が決まっていないので延長線上の両方に継手が付くようにする。
                // 最終的に、反転の時点で決める
                if (fe != null)
                {
                    if (fe.IsRectJointBusductBox())
                    {
                        Movement movement = node.Movement;
                        Point normal = fe.Normal;
                        Point vector = fe.Vector;

                        // The handle angle from the entity's vector and normal is turned half a
                        // turn and passed through Revise360 before it becomes the work angle.
                        double revise = Angle.Revise360(Movement.GetHandleAngle(vector, normal) + 180);
                        node.SetWorkAngle(revise);
                    }
                }
                // A null fe gives a null dp, so the duct-specific steps are skipped.
                DuctParts dp = fe as DuctParts;
                if (dp != null)
                {
                    // 分岐延伸継手はきれいに図化したいので、向きを元の通りの指示に設定する
                    if(dp.IsReverseRouteEntity() && fe.get_ChainedItem(2) != null)
                    {
                        Point posSet = fe.get_ChainedItem(2).Point;

                        // The movement is set to chained item 2's point; here trimming comes
                        // before SetOrignPoint, the reverse of the order used in RotateContainer.
                        node.Movement.Set(posSet);
                        TrimNode(node);
                        SetOrignPoint(node);
                    }
                    // 分岐延伸継手は原点で回転させたほうの端部位置は車高を維持するものとする、
                    if (dp.IsDodgeBeam())
                    {
                        // Dodge-beam parts have their edge lengths reversed directly on the
                        // entity.
                        dp.ReverseEdgeLength();
                    }
                }
                // 作り直ししても、中継ジョイントのくいちがいは、原点から作るので、directionがcrossは正しく図形生成されない。
                // この場合は逆転前に継手に角度を入れたものから、くいちがい、偏心を作り直す
                node.SetRemakeFlag_AroundNode(ContainerNode.WorkFlag.RemakeMove);
                // The surrounding nodes are flagged RemakeMove before the joint and notch are
                // created; afterwards the node's own flag is replaced with Remake.
                CreateJointAndNotch(node, null, 0u, null);
                node.Flag = ContainerNode.WorkFlag.Remake;
                // fe is looked up again by ID when it is missing or belongs to another node.
                if(fe == null || node.ID != fe.ID)
                {
                    fe = FindFacilityEntity(node.ID);
                }

                // 端接手は形状が維持されるように、継手本体が回転した分、逆向きに通り部分を回転をする
                int reversDirection = IsReversDirection(node, fe);
                // Direction results 0 and 2 end the work for this node; any other value goes on
                // and is passed to CanReverseParentNodes.
                if (reversDirection == 0)
                    continue;

                if (reversDirection == 2)
                    continue;

                // 追従する継手の場合は、近づき方を調べる際に判定に使う線分を記録しておく
                // 形状を一致させる必要性がないので、前後とも回転する。
                ContainerNode mached = null;
                // Takes the first connection whose path has at least two nodes and whose first
                // node reaches the second through port 1; the last node of that path is used.
                for (int i=0;i< node.ParentNodeCount + node.BranchNodeCount; i++)
                {
                    List<ContainerNode> path = node.get_Node(i).GetNodesToRouteNodeOfOtherNodeSide(node);
                    if (path == null || path.Count <= 1)
                        continue;

                    if(path[0].GetPortNo(path[1]) == 1)
                    {
                        mached = path[path.Count - 1];
                        break;
                    }
                }

                if (mached != null)
                {
                    // The reversal of the parent chain starts from the end node on the matched
                    // node's branch side.
                    ContainerNode end = mached.FindEndNodeOfBranchSide();
                    if(end != null)
                    {
                        List<ContainerNode> tempList = null;
                        if (CanReverseParentNodes(end, null, reversDirection, ref tempList))
                        {
                            if (tempList != null && tempList.Count > 0)
                            {
                                // The node itself is removed, so only the other nodes on the chain
                                // get work chained items and RemakeUnconditional.
                                tempList.Remove(node);
                                SetWorkChainedItems(tempList);
                                SetRemakeFlag(tempList, ContainerNode.WorkFlag.RemakeUnconditional);

                            }

                            // The node's reverse flag is cleared before the parent route is
                            // reversed recursively from the end node.
                            node.Movement.Set(false);
                            end.RecursionReverseRouteOfParent(null);
                        }
                    }
                }
            }

            List<ContainerNode> deleteList = new List<ContainerNode>();
            // The local nodes list shadows the field, which is why the field is reached through
            // this.nodes.
            List<ContainerNode> nodes = this.nodes.GetAllNodes();
            if (nodes != null && nodes.Count > 0)
            {
                for (int i = 0; i < nodes.Count; ++i)
                {
                    // Deletion candidates are gathered before CreateParts, and those route
                    // entities are deleted after it.
                    if (nodes[i].IsOnRemakeDelete())
                    {
                        deleteList.Add(nodes[i]);
                    }
                }
            }
            CreateParts(0, null);
            DeleteRouteEntitiesBySizeChange(deleteList);
            // Clears the work data; this overload ends without SeparateCreateParts.
            ClearWorkData();
            return true;
        }

        // むきかえ(はねだしまでそろったので、ほんとうのむきかえ)
        public bool ReverseContainer(DbEntities entities, ReverseArg arg, RotateArg ToPaper, RotateArg ToModel)
        {
            // Backup runs before the Chamber step, so it has already happened if the module check
            // below returns false.
            Backup();
            // 向きが変更または追従する継手は、向きを反対にしない。
            // カバーは向きを変更しない
            if (arg.PartsReverse == false)
            {
                // When parts themselves are not reversed, each Chamber reverses its chained items
                // first, before any group is formed.
                foreach (DbEntity entity in entities.Values)
                {
                    Chamber fe = entity as Chamber;
                    if (fe != null)
                    {
                        fe.ReverseChainedItem(arg, ToPaper, ToModel);
                    }
                }
            }

            Point p = Point.Empty;
            List<SelectionNodes> list = MakeSelectionNodes(entities, (short)ContainerNode.WorkFlag.Remake, p);
            foreach (SelectionNodes selectionNodes in list)
            {
                foreach(ContainerNode node in selectionNodes.Boundary)
                {
                    // A module boundary aborts the command; Chamber chained items may already have
                    // been reversed by then.
                    if (IsBoundaryModuleNode(node, false) || IsBoundaryModuleNode(node, true))
                    {
                        return false;
                    }
                }
            }
            // 端部回転のものは、向きの変更の際に反対側を維持しないので、向きのみ描き直し。
            foreach (SelectionNodes sn in list)
            {
                // こちらはarg.BasePointに回転中心があるので、startで使用している回転中心は使用しない。
                List<ContainerNode> revNodeList = new List<ContainerNode>();
                // 回転中心点と向き変更が便を作用する
                foreach (ContainerNode node in sn.Selection)
                {
                    // Nodes returned by SetReverseWorkChainedItems skip the geometric reversal
                    // below but still get the neck and flag steps.
                    ContainerNode revNode = SetReverseWorkChainedItems(node, arg, ToPaper, ToModel);
                    if(revNode!=null)
                        revNodeList.Add(revNode);

                } 
                foreach (ContainerNode node in sn.Selection)
                {
                    if (!revNodeList.Contains(node))
                    {
                        // Remake-move nodes are moved by the negated base point, rotated to paper,
                        // mirrored, rotated back to model and moved back, so the mirror axes are
                        // those of the paper orientation.
                        if (node.IsRemakeMove())
                        {
                            Point p1;
                            p1 = -arg.BasePoint;
                            node.Movement.Move(p1);
                            node.Movement.Rotate(ToPaper.RotateMatrix);
                            bool b=arg.ReverseZ;
                            bool b1=arg.ReverseY;
                            bool b3=arg.ReverseX;
                            // The arguments are X, Y, Z in that order, even though the local names
                            // are numbered differently.
                            node.Movement.Reverse(b3, b1, b);
                            node.Movement.Rotate(ToModel.RotateMatrix);
                            node.Movement.Move(arg.BasePoint);
                        }
                        else
                        {
                            ReverseNode(node, arg, ToPaper, ToModel);
                            node.FlagOr = ContainerNode.WorkFlag.RemakeMove;
                        }
                    }
                    if(arg.PartsReverse == false)
                    {
                        FacilityEntity fe =  entities[node.ID] as FacilityEntity;
                        // 吹方向転換の場合は、建物に上でくつ方向を反転しない
                        if (fe != null && fe.IsNeck())
                        {
                            Line line = node.Movement.GetLine();
                            Point p1 = -line.Middle;
                            node.Movement.Move(p1);
                            node.Movement.Rotate(ToPaper.RotateMatrix);

                            bool b3 = arg.ReverseZ;
                            bool b1 = arg.ReverseY;
                            bool b = arg.ReverseX;
                            // As at the first reversal, the order is X, Y, Z despite the swapped
                            // local names.
                            node.Movement.Reverse(b, b1, b3);
                            node.Movement.Rotate(ToModel.RotateMatrix);
                            Point move = line.Middle;
                            node.Movement.Move(move);
                        }
                    }


                    // 経路探しで利用するのに、 端点と反対側の干渉チェックで利用するので、枝も経路も反転する
                    int no = node.ParentNodeCount + node.BranchNodeCount;
                    {
                        // An open end with no work chained items gets its flag replaced with
                        // Remake; every other node has Remake added through FlagOr.
                        if (no == 1)
                        {
                            // 追従要素で無い場合は、描きなおすのみ
                            if (node.WorkChainedItems == null || node.WorkChainedItems.Count == 0)
                            {
                                node.Flag = ContainerNode.WorkFlag.Remake;
                                continue;
                            }
                        }
                        node.FlagOr = ContainerNode.WorkFlag.Remake;
                    }
                }
                Point pointConect;
                pointConect = new Point(0, 0, 0);
                // As in scaling, the workAngle argument is fixed at 90 and the result is ignored.
                ReplaceSelectionGroups(sn, pointConect, null, false, false, true, 90, false);
            }

            List<ContainerNode> deleteList = new List<ContainerNode>();
            // Deletion candidates are collected from the whole container, not only from the
            // selection.
            List<ContainerNode> nodes = this.nodes.GetAllNodes();
            if (nodes != null && nodes.Count > 0)
            {
                for (int i = 0; i < nodes.Count; ++i)
                {
                    if (nodes[i].IsOnRemakeDelete())
                    {
                        deleteList.Add(nodes[i]);
                    }
                }
            }
            CreateParts(0, null);
            DeleteRouteEntitiesBySizeChange(deleteList);
            ClearWorkData();
            // Unlike the other reversal, this one ends with SeparateCreateParts after the work
            // data is cleared.
            SeparateCreateParts();
            return true;
        }
    }
}
