/*
 * Moves a selected group of container route nodes and then adjusts the nodes and duct facilities
 * around the group. It also provides helpers that remove leftover end routes, add route nodes for
 * chained items and clean-out branches, and flag duct main nodes for re-creation.
 * MoveSelectionGroups shifts every selected node and marks it with the RemakeMove work flag. It
 * then shifts parallel neighbouring ducts along boundary "S" nodes and applies rotation
 * adjustment, and finally returns the result of ReplaceSelectionGroups. AdjustMoveVector may
 * correct the requested vector from the viewport transform before a move. The deletion helpers
 * reassign the shared Nodes field whenever the node it refers to is removed, so that it never
 * points at a deleted node.
 */
using static ValleLia.Application;
using ValleLia.Databases;
using ValleLia.Drawing;
using ValleLia.Entities.FacilityItems;
using ValleLia.Math;
using ValleLia.Tools;
using System;
using System.Collections.Generic;

namespace ValleLia.Entities.Facility
{
    public partial class Container : SystemEntity, IMove, IFireCompartmentRoute
    {
        /// <summary>
        /// Moves every selected node of the group, adjusts boundary duct facilities when
        /// adjust_vector is non-zero, and rotates boundary neighbours when the angle is not near 0
        /// or 180 degrees. When moveedIDs is non-null, it records node IDs so that a node sharing
        /// an ID with one already handled is moved only once across calls. The final point comes
        /// from ReplaceSelectionGroups.
        /// </summary>
        private Point MoveSelectionGroups(SelectionNodes group, Point move_vector, Point adjust_vector, Viewport viewport, bool reversionFlag, bool slopeFlag, bool separateFlag, double angle, bool planMode, bool addVerticalRoute, bool lockedFlange, UInt32Dictionary moveedIDs)
        {
            // Difference between the adjusted and the requested move. For example, move (10,0,0)
            // and adjust (12,0,0) give vector (2,0,0), so a node moved by move_vector and then by
            // vector is displaced by adjust_vector in total.
            Point vector = adjust_vector - move_vector;

            foreach (ContainerNode node in group.Selection)
            {
                // A node that already carries the remake-move state takes the two-step path: its
                // Movement is moved by move_vector, and MoveNode then adds the difference.
                if (node.IsRemakeMove())
                {
                    node.Movement.Move(move_vector);

                    MoveNode(node, vector);

                    // A wedge node that shares its module ID with its wedge parent route node must
                    // follow that parent. If the parent is not itself selected, both moves are
                    // undone so the wedge stays with the parent.
                    ContainerNode parent = node.GetWedgeParentRouteNode();
                    if (node.IsWedgeNode() && IsSameModuleIDNode(parent, node) && !group.ContainsSelection(parent)) //連動させる構造でも移動対象に含まれている場合は除く
                    {
                        MoveNode(node, -move_vector);
                        MoveNode(node, -vector);
                    }
                }
                else if (moveedIDs == null)
                {
                    // Without an ID record, every node that is not yet in the remake-move state is
                    // moved by adjust_vector in one step and then flagged.
                    MoveNode(node, adjust_vector);

                    node.FlagOr = ContainerNode.WorkFlag.RemakeMove;

                    // Same wedge rule as above, but only the single adjust_vector move has to be
                    // reversed.
                    ContainerNode parent = node.GetWedgeParentRouteNode();
                    if (node.IsWedgeNode() && IsSameModuleIDNode(parent, node) && !group.ContainsSelection(parent)) //連動させる構造でも移動対象に含まれている場合は除く
                    {
                        MoveNode(node, -adjust_vector);
                    }
                }
                else if (!moveedIDs.ContainsKey(node.ID))
                {
                    // The first time a node ID is seen, the node is moved by adjust_vector and the
                    // ID is recorded with value 0, so later calls that share the same dictionary
                    // skip it.
                    MoveNode(node, adjust_vector);

                    node.FlagOr = ContainerNode.WorkFlag.RemakeMove;

                    // ID 0 is never recorded, so a node with ID 0 is moved again on every call as
                    // long as the dictionary holds no key 0.
                    if (node.ID != 0)
                    {
                        moveedIDs[node.ID] = 0;
                    }

                    ContainerNode parent = node.GetWedgeParentRouteNode();
                    if (node.IsWedgeNode() && IsSameModuleIDNode(parent, node) && !group.ContainsSelection(parent)) //連動させる構造でも移動対象に含まれている場合は除く
                    {
                        MoveNode(node, -adjust_vector);
                    }
                }
                else if (node.ID != 0 && moveedIDs[node.ID] == node.ID)
                {
                    // Entries written by this method hold 0, so this branch needs an entry whose
                    // value already equals the node's ID. Any other recorded node matches no
                    // branch and is left where it is.
                    node.Movement.Move(move_vector); //初回だけは移動ベクトルで移動

                    MoveNode(node, vector);

                    // Same wedge rule as the first branch: both the move_vector move and the
                    // difference are undone.
                    ContainerNode parent = node.GetWedgeParentRouteNode();
                    if (node.IsWedgeNode() && IsSameModuleIDNode(parent, node) && !group.ContainsSelection(parent)) //連動させる構造でも移動対象に含まれている場合は除く
                    {
                        MoveNode(node, -move_vector);
                        MoveNode(node, -vector);
                    }
                }
            }

            // The second pass runs only when there is an adjusting offset. It walks the group
            // boundary and handles only nodes in the remake-move state whose Movement shape type
            // starts with "S".
            if (!adjust_vector.IsNear(Point.Empty))
            {
                //直絡を調整ベクトルで移動する
                foreach (ContainerNode node in group.Boundary)
                {
                    if (!node.IsOnRemakeMove())
                        continue;

                    // The node is trimmed before its neighbours are examined, including nodes that
                    // the shape-type test below skips.
                    TrimNode(node);

                    const String s_string = "S";

                    if (!node.Movement.ShapeType.StartsWith(s_string)) { continue; }

                    List<UInt32> viewportIDs = null;

                    // Hidden viewport IDs are collected only when the boundary node has its own
                    // facility. Otherwise viewportIDs stays null and is passed on as null.
                    FacilityEntity facilityEntity = FindFacilityEntity(node);
                    if (facilityEntity != null)
                    {
                        viewportIDs = GetHideViewportIDs(node);
                    }

                    // Each neighbouring route node is handled only if it is not yet moved, its
                    // direction is parallel to adjust_vector, and it belongs to a duct facility.
                    // Such a neighbour has its base point shifted by adjust_vector and is flagged
                    // Remake.
                    for (Int32 i = 0; i < node.NodeCount; i++)
                    {
                        ContainerNode route_node = node.GetRouteNode(i);

                        if (route_node == null) { continue; }
                        if (route_node.IsOnRemakeMove()) { continue; }// 移動済みのルート図形はスルー
                        if (!route_node.Movement.Vector.IsParallel(adjust_vector))
                        { continue; }//移動ベクトルと平行でない場合はスルー

                        const Int16 none_port = -1;

                        FacilityEntity facility = FindFacilityEntity(route_node);
                        if (facility == null)
                        {
                            continue;
                        }

                        if (!facility.IsDuct())
                        {
                            continue;
                        }

                        // For nodes that are not cut-length nodes, the port the neighbour uses on
                        // this node is swapped 1 to 2 and 2 to 1 to select the opposite port. Any
                        // other port number becomes -1, which skips the hide-area update.
                        int port_no = -1;
                        if (!IsCutLengthNode(Database, node))
                        {
                            port_no = node.GetPortNo(node.get_Node(i));
                            switch (port_no)
                            {
                                case 1: port_no = 2; break;
                                case 2: port_no = 1; break;
                                default: port_no = none_port; break;
                            }

                            // The hide area is rebuilt only when this node has a facility and the
                            // chosen port has a chained item. Its existing hide areas are
                            // re-added, the viewport IDs are cleared, and it is updated from the
                            // facility's chained item 1 or 2 toward the opposite chained point
                            // minus adjust_vector.
                            if (port_no != none_port && facilityEntity != null)
                            {
                                Int16 port = (Int16)port_no;

                                if (facilityEntity.get_ChainedItem(port) != null)
                                {
                                    // When the neighbour is on the parent side of this node, the
                                    // facility's chained item 1 is used as the start point.
                                    // Otherwise chained item 2 is used.
                                    if (route_node.IsParentSide(node))
                                    {
                                        facility.AddHideArea(facility.GetHideAreas());
                                        facility.HideViewportIDClear();
                                        Point hideVector = facilityEntity.get_ChainedItem(port).Point - adjust_vector;
                                        ref Point point = ref facility.get_ChainedItem(1).Point;
                                        facility.UpdateHideArea(point, hideVector, viewportIDs);
                                        route_node.SetWorkHideViewportIDsNotCorrect();
                                    }
                                    else
                                    {
                                        facility.AddHideArea(facility.GetHideAreas());
                                        facility.HideViewportIDClear();
                                        Point hideVector = facilityEntity.get_ChainedItem(port).Point - adjust_vector;
                                        ref Point point = ref facility.get_ChainedItem(2).Point;
                                        facility.UpdateHideArea(point, hideVector, viewportIDs);
                                        route_node.SetWorkHideViewportIDsNotCorrect();
                                    }
                                }
                            }
                        }

                        // Cut-length nodes skip the hide-area block but still reach this point, so
                        // every neighbour that passes the duct checks has its base point shifted.
                        Point basepoint = facility.BasePoint + adjust_vector;
                        facility.BasePoint = basepoint;
                        route_node.FlagOr = ContainerNode.WorkFlag.Remake;
                    }
                }
            }

            // Rotation adjustment is applied only for angles not near 0 or 180 degrees. Each
            // boundary node that is not a wedge node passes every neighbour that is not yet moved
            // to Rotate45Node, together with the angle and adjust_vector.
            if (!Angle.IsNear(angle, 180) && !Angle.IsNear(angle, 0))
            {
                //回転調整
                foreach (ContainerNode node in group.Boundary)
                {
                    // RoundElbow では回転不要.
                    if (node.IsWedgeNode()) { continue; }

                    double a1 = angle;

                    for (int i = 0; i < node.NodeCount; i++)
                    {
                        ContainerNode subnode;

                        subnode = node.GetRouteNode(i);
                        if (subnode == null) { continue; }

                        // 移動完了済みの親・派生は回転対象外とする。
                        if (subnode.IsOnRemakeMove()) { continue; }

                        Rotate45Node(node, subnode, a1, adjust_vector);
                    }
                }
            }

            // GC.KeepAlive keeps this instance reachable until this point. The same call precedes
            // every return in this file.
            GC.KeepAlive(this);
            // The group, adjust_vector and all flags are handed to ReplaceSelectionGroups, whose
            // result becomes the result of the move.
            return ReplaceSelectionGroups(group, adjust_vector, viewport,
                reversionFlag,
                slopeFlag,
                separateFlag,
                angle,
                lockedFlange,
                planMode,
                addVerticalRoute);
        }

        /// <summary>
        /// Overload without ID tracking. Passing null sends every node that is not yet moved
        /// through the single adjust_vector branch.
        /// </summary>
        private Point MoveSelectionGroups(SelectionNodes group, Point move_vector, Point adjust_vector, Viewport viewport, bool reversionFlag, bool slopeFlag, bool separateFlag, double angle, bool planMode, bool addVerticalRoute, bool lockedFlange)
        {
            return MoveSelectionGroups(group, move_vector, adjust_vector, viewport, reversionFlag, slopeFlag, separateFlag, angle, planMode, addVerticalRoute, lockedFlange, null);
        }

        private Point AdjustMoveVector(SelectionNodes group, Point m_vector, Viewport viewport)
        {
            // A zero-length request is returned unchanged, before any viewport or boundary work is
            // done.
            if (m_vector.IsNear())
            {
                GC.KeepAlive(this);
                return m_vector;
            }

            Matrix transform = Matrix.Identity;
            Matrix reverse = Matrix.Identity;

            // Without a viewport, both matrices stay identity, so view space equals model space.
            if (viewport != null)
            {
                transform = viewport.TransformMatrix;
                reverse = viewport.TransformReverseMatrix;
            }

            // The model Z axis expressed in view space. It stays parallel to Z only when the view
            // looks straight down the Z axis, as with the identity matrix.
            Point tiltVector = Point.ZVector * transform;
            Line viewL = new Line();
            Line viewR = new Line();

            Boolean set = false;
            Boolean tilt_left_view = false;
            Boolean tilt_right_view = false;
            Boolean exist_view_r = false;
            Int32 pointCount = 0;

            // Collects two reference lines from the boundary: viewL from the first neighbour
            // outside the selection and viewR from the first neighbour inside it. Any
            // configuration the correction cannot handle returns m_vector unchanged.
            foreach (ContainerNode node in group.Boundary)
            {
                if (node.IsJunction())
                    continue;

                for (int i = 0; i < node.NodeCount; i++)
                {
                    ContainerNode subnode;

                    subnode = node.GetRouteNode(i);
                    if (subnode == null) { continue; }

                    if (!group.ContainsSelection(subnode))
                    {
                        //移動選択外ノード
                        Point vector = subnode.Movement.Vector;
                        vector *= transform;
                        // Counts the neighbours outside the selection. The correction below needs
                        // at least two of them.
                        pointCount++;
                        if (!set)
                        {
                            viewL = subnode.Movement.GetLine();
                            tilt_left_view = CanTilt(subnode);
                            set = true;
                            continue;
                        }
                        else
                        {
                            // Every later outside neighbour must run parallel to viewL.
                            if (!viewL.Vector.IsParallel(subnode.Movement.Vector))
                            {
                                //平行でない
                                GC.KeepAlive(this);
                                return m_vector;
                            }
                            else if (tiltVector.IsParallel(Point.ZVector) && CanTilt(subnode))
                            {
                                // XY平面は平行だが、任意角度の場合は色々ケースがあるので見送り
                                GC.KeepAlive(this);
                                return m_vector;
                            }
                        }
                    }
                    else
                    {
                        //移動選択ノード
                        Point vector = subnode.Movement.Vector;
                        vector *= transform;

                        // A selected neighbour that, in view space, points along the view's Z axis
                        // stops the correction.
                        if (vector.IsParallel(Point.ZVector))
                        {
                            //移動ベクトルと平行な平面ノードで、移動対象に含まれているのはやめる
                            GC.KeepAlive(this);
                            return m_vector;
                        }

                        if (!exist_view_r)// 2ヶ目のデータ取得
                        {
                            viewR = subnode.Movement.GetLine();
                            tilt_right_view = CanTilt(subnode);
                            exist_view_r = true;
                            continue;
                        }

                        //線の交差チェックを行う (X、Y、Z平面幅合わせ)
                        Line lr = subnode.Movement.GetLine();


                        // Each further selected neighbour must be collinear with viewR: parallel
                        // to it, with its start point lying on viewR's projection. Otherwise the
                        // request is returned as is.
                        Point projectS = viewR.Project(lr.S);

                        if (viewR.Vector.IsParallel(subnode.Movement.Vector) && lr.S.IsNear(projectS))
                        {
                            continue;
                        }
                        GC.KeepAlive(this);
                        return m_vector;
                    }
                }
            }

            Point leftLine = viewL.Vector;
            Point rightLine = viewR.Vector;

            // A tiltable line is flattened to its XY direction. For example, (3,0,4) becomes
            // (1,0,0).
            if (tilt_left_view)
            {
                leftLine.Z = 0;
                leftLine = leftLine.UnitVector();
            }

            if (tilt_right_view)
            {
                rightLine.Z = 0;
                rightLine = rightLine.UnitVector();
            }

            Point pl = leftLine * transform;
            Point n1 = pl.UnitVector();
            Point axis = Point.ZVector;
            // Angle between the transformed left line and the Z axis, passed through
            // Angle.ReviseHalf and made non-negative. The 10-degree test below uses it.
            double normal_angle = n1.Angle(axis);
            normal_angle = System.Math.Abs(Angle.ReviseHalf(normal_angle));
            // The correction needs both lines, at least two outside neighbours, non-parallel left
            // and right directions, and directions that are also non-parallel in the view's XY
            // plane.
            if (set && exist_view_r && pointCount >= 2 && !leftLine.IsParallel(rightLine))
            {
                Point pr = rightLine * transform;

                //交互に並ぶ場合はビューポートをフィットさせる
                if (!pl.IsParallelXY(pr))
                {
                    // The case where the left line lies within 10 degrees of the view Z axis is
                    // skipped unless the view is top-down. The computation then runs for oblique
                    // views.
                    if (!(normal_angle < 10 && !tiltVector.IsParallel(Point.ZVector)))
                    {
                        //斜め視点の場合のみ以下のように判断を行う
                        Line lineL = viewL;
                        // Both lines are taken into view space and flattened to Z = 0, and the
                        // right line is shifted by the requested move. The crossing found next is
                        // therefore where the moved selection would meet the fixed side on screen.
                        Line lineR = viewR;
                        Point move = m_vector * transform;
                        lineL.Rotate(transform);
                        lineL.S.Z = 0;
                        lineL.E.Z = 0;
                        lineR.Rotate(transform);
                        lineR.S.Z = 0;
                        lineR.E.Z = 0;
                        lineR.Move(move);

                        //XY平面で交差点を求める
                        Point pointZ = default(Point);
                        // If the flattened lines have no XY crossing, the request is kept.
                        if (!Line.GetCrossPointXY(lineL.S, lineL.E, lineR.S, lineR.E, ref pointZ))
                        {
                            GC.KeepAlive(this);
                            return m_vector;
                        }

                        // The crossing's parameter on each flattened line is reused on the
                        // unflattened view-space lines to read each line's depth at the crossing.
                        double s = lineL.GetProjectInterpolater(pointZ);
                        double so = lineR.GetProjectInterpolater(pointZ);

                        lineL = viewL;
                        lineR = viewR;
                        lineL.Rotate(transform);
                        lineR.Rotate(transform);

                        Point pz = lineL.Lerp(s);
                        Point sq = lineR.Lerp(so);

                        // Only depth is corrected: the view-space X and Y of the move stay as
                        // requested, and Z becomes the depth gap. For example, a left depth of 5
                        // and a right depth of 2 give move.Z = 3.
                        move.Z = pz.Z - sq.Z;

                        // The corrected move is returned to model coordinates through the reverse
                        // matrix.
                        move *= reverse;

                        GC.KeepAlive(this);
                        return move;
                    }
                }
            }

            GC.KeepAlive(this);
            return m_vector;
        }

        private void DeleteEdgeRoute(List<ContainerNode> boundaryList)
        {
            // A null or empty list does nothing.
            if (boundaryList == null || boundaryList.Count == 0)
            {
                GC.KeepAlive(this);
                return;
            }

            // Candidates are boundary nodes that are not routes and whose shape type starts with
            // "S". They must have exactly two connections and a non-zero ID, and be changeable,
            // turnable or a main node. A node meeting none of those three conditions is skipped.
            foreach (ContainerNode node in boundaryList)
            {
                if (node.Movement.IsRoute()) { continue; }
                if (!node.Movement.CanChangeParts() && !node.Movement.CanTurn() && !node.IsMainNode()) { continue; }

                const String s_string = "S";
                if (!node.ShapeType.StartsWith(s_string)) { continue; }
                if (node.ParentNodeCount + node.BranchNodeCount != 2) { continue; }
                if (node.ID == 0) { continue; }

                // For each connection, the path must be exactly two nodes long: l1[0] next to this
                // node and l1[1] a route. The node beyond l1[1] must be a dangling end with one
                // connection and ID 0.
                for (int i = 0; i < node.ParentNodeCount + node.BranchNodeCount; i++)
                {
                    List<ContainerNode> l1 = node.GetNodesToRouteNode(i);
                    if (l1 == null) { continue; }
                    if (l1.Count != 2) { continue; }
                    if (!l1[1].Movement.IsRoute()) { continue; }

                    // l1[1] : ノードを除く開始端、l1[0] : ノードと接続している終端
                    ContainerNode l2 = l1[1].GetNodeToBranchingNodeOfOtherNodeSide(l1[0]);
                    if (l2 == null) { continue; }
                    if (l2.ParentNodeCount + l2.BranchNodeCount != 1) { continue; }
                    if (l2.ID != 0) { continue; }

                    // 他図形と連結させているか確認
                    FacilityEntity facility = FindFacilityEntity(l1[1]);
                    if (facility == null) { continue; }

                    // Only routes whose facility exists and is not a display primitive are
                    // removed.
                    if (facility.IsDisplayPrimitive()) { continue; }

                    // The Nodes field is moved to the surviving node l1[0] before l1[1] or l2 is
                    // deleted, so it never refers to a removed node.
                    if (ReferenceEquals(l1[1], Nodes))
                    {
                        Nodes = l1[0];
                    }

                    if (ReferenceEquals(l2, Nodes))
                    {
                        Nodes = l1[0];
                    }

                    // The port is read while l1[1] is still linked, because RemoveOfNodeSide and
                    // RemovePortNo drop that link next.
                    Int16 port = (Int16)l1[0].GetPortNo(l1[1]);

                    l1[0].RemoveOfNodeSide(l1[1]);
                    RemovePortNo(l1[0], l1[1]);

                    // Both the route and its dangling end are deleted as entities and unlinked.
                    DeleteEntity(l1[1]);
                    l1[1].LinkageClear();
                    DeleteEntity(l2);
                    l2.LinkageClear();

                    FacilityEntity fe = FindFacilityEntity(l1[0]);
                    if (fe != null)
                    {
                        // The freed port on the surviving node's facility is marked as a
                        // connection end.
                        fe.SetConnectEnd(port, true);
                    }
                }
            }
            GC.KeepAlive(this);
        }

        private ContainerNode AddRouteNode_ChainedItem(ContainerNode node, ChainedItem item)
        {
            // Creates one "S(T)" route node at a chained item, links it to node, records the port
            // number on node, sets its work size and adds its edge nodes. The new node is returned
            // whichever side it was attached on.
            const String string_t = "S(T)";

            ContainerNode parent = null;
            // With no parent, the new node becomes node's parent. It runs from item.Point toward
            // the item centre with the item vector reversed, and node is added as its branch.
            if (node.Parent == null)
            {
                // 親がnullの場合
                Point vector = -item.Vector;
                Point basepoint = item.CenterPoint;
                parent = CreateRouteNode(node.PurposeID, node.PartsSubSetID, item.Point, basepoint, vector, string_t);

                parent.AddBranch(node);

                // The port is stored as node's parent port if node now reports this node as its
                // parent, and otherwise appended to its branch ports.
                if (node.IsParent(parent))
                {
                    node.PortNo.Parent = item.No;
                }
                else
                {
                    Int16 port = item.No;
                    node.PortNo.Branches.Add(port);
                }
            }
            else
            {
                // 親がある場合
                Point basepoint = item.CenterPoint;
                // With an existing parent, the new node is added as a branch of node. It runs from
                // the item centre to item.Point along item.Vector, and the port is appended to
                // node's branch ports.
                parent = CreateRouteNode(node.PurposeID, node.PartsSubSetID, basepoint, item.Point, item.Vector, string_t);

                node.AddBranch(parent);

                Int16 port = item.No;
                node.PortNo.Branches.Add(port);
            }

            Size size = new Size();

            size.Copy(item.Size);

            // For rectangular duct sizes, the upper normal is taken from the item when
            // item.Vector.IsNearXY() holds. Width and height are swapped whenever the route's
            // upper normal is not parallel to the item normal.
            if (item.Size != null && item.Size.IsRectDuctType())
            {
                if (item.Vector.IsNearXY())
                {
                    parent.Movement.UpperNormal = item.Normal;
                }

                Point upperNormal = parent.Movement.UpperNormal;

                if (!upperNormal.IsParallel(item.Normal))
                {
                    size.SwapWHSize();
                }
            }

            // The work size becomes a new stack holding only this size, replacing any earlier
            // stack.
            parent.WorkSize = new Stack<Size>();
            parent.WorkSize.Push(size);

            AddRouteNodeEdge(parent);

            return parent;
        }

        /// <summary>
        ///抜き打ち掃除口ノードを配置する
        ///○━●━●━●━●(接続対象用のbaseRouteNode)
        ///　┃
        ///　●(抜き打ち用route)
        ///　┃
        ///　★(cleanOutNode)
        /// </summary>
        /// <param name="capAddNode">キャップ1</param>
        /// <param name="baseRouteNode">抜き打ち掃除口に接続する図形のノード</param>
        private ContainerNode AddCleanoutNode(ContainerNode capAddNode, ContainerNode baseRouteNode, ChainedItem item, Boolean isL45)
        {
            // Builds a clean-out branch below capAddNode: one route, or two when isL45 is set,
            // ends in the clean-out node. The last edge node created is returned, or null when the
            // cap or item is missing or no edge nodes are produced.
            if (capAddNode == null || item == null) { GC.KeepAlive(this); return null; }

            Size size = new Size();
            size.Copy(item.Size);

            List<ContainerNode> lastNodeList = null;

            const String s_string = "S(T)";
            const String string_t = "S(T)";
            //抜き打ち掃除口の配置距離の設定
            const String spacing_length_setting_name = "StaticSettings.Facility.SpacingLength";

            Double j_spacing_length = 50.0;
            // j_length is the distance from the cap origin to the item point. orignPoint is
            // computed before the zero check, so a zero distance leaves orignPoint at the cap
            // origin and then switches j_length to 50. For example, distance 0 gives nextPoint =
            // cap origin + item.Vector × 50.
            double j_length = capAddNode.Movement.OrignPoint.Distance(item.Point);

            Point orignPoint = capAddNode.Movement.OrignPoint + item.Vector * j_length;
            if (Calc.IsNearZero(j_length))
            {
                // 直絡キャップ第1ノードにつながっている場合
                j_length = j_spacing_length;
            }

            Point firststeWkPoint = item.Vector * j_length;
            Point nextPoint = orignPoint + firststeWkPoint;

            // For a vertical item direction, the second point is offset sideways by the cap's Y
            // vector scaled by j_length.
            if (item.Vector.IsParallel(Point.ZVector))
            {
                Point vectorZE = capAddNode.Movement.YVector * j_length;
                nextPoint = nextPoint + vectorZE;
            }
            else
            {
                // 平面のどこに伸びても垂直にならないよう調整
                Point vectorXY = item.Vector.UnitVectorXY();

                // 1.方向ベクトルなXY平面上の単位ベクトルを求める
                Point matrixVector = Point.Cross(vectorXY, Point.ZVector);
                Point axis = matrixVector.UnitVector();

                // If the item direction cannot tilt, the item vector itself is used in place of
                // its unit XY direction.
                if (!FacilityItems.Movement.CanTilt(item.Vector))
                {
                    vectorXY = item.Vector;
                }

                Matrix rotMatrix = Matrix.RotationV(axis, 45);//2.45°の回転行列を作る
                Point veU = vectorXY * j_length * rotMatrix;

                Matrix rotMatrix2 = Matrix.RotationV(axis, -45);//3.-45°の回転行列を作る
                Point veL = vectorXY * j_length * rotMatrix2;

                // 4.XYどちらの方がZ高度が高い方を採用するか判断する
                if (veU.Z < veL.Z)
                {
                    nextPoint = orignPoint + veL;
                }
                else
                {
                    nextPoint = orignPoint + veU;
                }
            }

            ContainerNode lastRouteNode;
            ContainerNode parent;
            //終端作成
            if (capAddNode.Parent == null)
            {

                // With no parent, the new route becomes the cap's parent with the item vector
                // reversed. With isL45, a further route from nextPoint to orignPoint is made
                // parent of the first edge node and becomes the final parent.
                parent = CreateRouteNode(capAddNode.PurposeID, capAddNode.PartsSubSetID, orignPoint, capAddNode.Movement.OrignPoint, -item.Vector, s_string);
                parent.AddBranch(capAddNode);
                parent.SetWorkSize(size);

                if (isL45)
                {
                    lastNodeList = AddRouteNodeEdge(parent);
                    ContainerNode WorketNode = CreateRouteNode(capAddNode.PurposeID, capAddNode.PartsSubSetID, nextPoint, orignPoint, -item.Vector, string_t);
                    WorketNode.AddBranch(lastNodeList[0]);
                    WorketNode.SetWorkSize(size);
                    parent = WorketNode;
                }
            }
            else
            {
                // With a parent, the new route is added as a branch of the cap along item.Vector.
                // With isL45, a further route from orignPoint to nextPoint is added as a branch of
                // the first edge node.
                parent = CreateRouteNode(capAddNode.PurposeID, capAddNode.PartsSubSetID, capAddNode.Movement.OrignPoint, orignPoint, item.Vector, string_t);
                capAddNode.AddBranch(parent);
                parent.SetWorkSize(size);
                if (isL45)
                {
                    lastNodeList = AddRouteNodeEdge(parent);
                    ContainerNode worketNode = CreateRouteNode(capAddNode.PurposeID, capAddNode.PartsSubSetID, orignPoint, nextPoint, item.Vector, string_t);
                    lastNodeList[0].AddBranch(worketNode);
                    worketNode.SetWorkSize(size);
                    parent = worketNode;
                }
            }

            // lastNodeList is non-null only when isL45 is set, which is why it is used only inside
            // that condition.
            List<ContainerNode> lNodeList = AddRouteNodeEdge(parent);
            if (lNodeList != null && lNodeList.Count > 0)
            {
                if (isL45)
                {
                    lastNodeList.Add(parent);                               // 抜き打ち図形部
                    lastNodeList.Add(lNodeList[0]);                         // 抜き打ち掃除口部
                    CreateJointAndNotch(capAddNode, null, 0, null);     // L字部始点…中間部
                    CreateJointAndNotch(lastNodeList[0], null, 0, null);            // L字部中間…直線部

                    // The L-shaped part is shifted by the spacing from the SpacingLength setting,
                    // default 50. Then the start point, trim, joint and notch of the first edge
                    // node are redone.
                    Point vector = GetBetweenLengthVector(lastNodeList[0], capAddNode, Settings.GetDouble(spacing_length_setting_name, 50.0));
                    if (!vector.IsNear())
                    {
                        for (Int32 i = 0; i < lastNodeList.Count; i++)
                        {
                            MoveNode(lastNodeList[i], vector);
                        }

                        //始点座標を再計算する
                        SetOrignPoint(lastNodeList[0]);
                        //端切りを見直す
                        TrimNode(lastNodeList[0]);
                        //中間点を再計算する（L 字部 　中間…直線部）
                        CreateJointAndNotch(lastNodeList[0], null, 0, null);
                        RemoveNotchForRoute(lastNodeList[0], lastNodeList[1]);
                    }

                    // The entry at index 2 is then moved by the vector GetBetweenLengthVector
                    // gives for a spacing of 0 relative to the first edge node, and trimmed.
                    vector = GetBetweenLengthVector(lastNodeList[2], lastNodeList[0], 0);
                    if (!vector.IsNear())
                    {
                        MoveNode(lastNodeList[2], vector);
                    }

                    TrimNode(lastNodeList[2]);
                }

                // The last edge node of the final route is what the caller receives.
                lastRouteNode = lNodeList[lNodeList.Count - 1];
                GC.KeepAlive(this);
                return lastRouteNode;
            }

            GC.KeepAlive(this);
            return null;
        }

        private ContainerNode DeleteNonDisplayRoute(ContainerNode routeNode, List<ContainerNode> allnode)
        {
            // Returns null without changes unless routeNode is a route with more than one node
            // toward the main node on each side.
            if (routeNode == null) { return null; }
            if (!routeNode.Movement.IsRoute()) { return null; }

            List<ContainerNode> lineNodes = routeNode.GetNodesToMainNodeOfBranchSide();
            List<ContainerNode> parentSideNodes = routeNode.GetNodesToMainNodeOfParentSide();

            if (lineNodes == null || lineNodes.Count <= 1) { return null; }
            if (parentSideNodes == null || parentSideNodes.Count <= 1) { return null; }

            // Joins the branch-side list in reverse with the parent-side list minus its first
            // entry, forming one line between the two main nodes.
            lineNodes.Reverse();
            parentSideNodes.RemoveAt(0);
            lineNodes.AddRange(parentSideNodes);

            // 両端の端部図形の確認
            if (lineNodes[0].ParentNodeCount + lineNodes[0].BranchNodeCount != 1 ||
                lineNodes[0].ID != 0)
            {
                if (lineNodes[lineNodes.Count - 1].ParentNodeCount + lineNodes[lineNodes.Count - 1].BranchNodeCount == 1 &&
                    lineNodes[lineNodes.Count - 1].ID == 0)
                {
                    lineNodes.Reverse();
                }
                else
                {
                    lineNodes = null;
                }
            }

            // A line of two nodes or fewer has nothing between its ends to remove.
            if (lineNodes == null || lineNodes.Count <= 2) { return null; }

            // 他図形と連結させているか確認
            FacilityEntity facility = FindFacilityEntity(routeNode);
            // Lines whose facility is missing or is a display primitive are kept.
            if (facility == null) { return null; }

            if (facility.IsDisplayPrimitive()) { return null; }

            // 削除
            DeleteSingleLine(lineNodes, true);

            // 終端から、非表示図形の起点までループ
            ContainerNode last_node = lineNodes[lineNodes.Count - 1];
            lineNodes.RemoveAt(lineNodes.Count - 1);
            RemovePortNo(last_node, lineNodes[lineNodes.Count - 1]);

            if (allnode != null)
            {
                for (Int32 i = 0; i < lineNodes.Count; i++)
                {
                    allnode.Remove(lineNodes[i]);
                }
            }

            // Nodes are removed from the end backward, each detached from last_node, deleted and
            // unlinked, and Nodes is moved to last_node if it pointed at one of them. For example,
            // [end, r1, r2, main] leaves main and removes r2, r1, then end.
            while (lineNodes.Count > 0)
            {
                last_node.RemoveOfNodeSide(lineNodes[lineNodes.Count - 1]);
                DeleteEntity(lineNodes[lineNodes.Count - 1]);

                if (ReferenceEquals(lineNodes[lineNodes.Count - 1], Nodes))
                {
                    Nodes = last_node;
                }

                lineNodes[lineNodes.Count - 1].LinkageClear();
                lineNodes.RemoveAt(lineNodes.Count - 1);
            }

            GC.KeepAlive(this);
            return last_node;
        }

        /// <summary>
        /// 直絡と異径接続要素に対してremakeAttributeを有効にする
        /// </summary>
        /// <param name="lNode">追加要素の親routeNode</param>
        private void SetRemakeAttributeByDuct(ContainerNode lNode)
        {
            // The work below runs only when lNode's parts subset is a duct with a first pipe.
            PartsSubSet lPartsSubSet = FindEntity(lNode.PartsSubSetID) as PartsSubSet;
            if (lPartsSubSet != null)
            {
                if (lPartsSubSet.Pipes[0] != null &&
                lPartsSubSet.IsDuct())
                {
                    ContainerNode mainNode = lNode.GetMainNodeOfParentSide();
                    // The counter makes the loop run exactly twice: first on the main node of the
                    // parent side, then on the main node of the branch side, which the last line
                    // assigns again before the loop exits.
                    UInt32 proc_counter = 2;
                    do
                    {
                        FacilityEntity facilityEntity = FindFacilityEntity(mainNode);
                        // A main node is examined only if it is not already flagged
                        // RemakeAttribute, has exactly two connections, can change parts and turn,
                        // and has a facility.
                        if (mainNode != null && !mainNode.IsOnRemakeAttribute() &&          // 作成済みの図形は対象外とする
                            mainNode.ParentNodeCount + mainNode.BranchNodeCount == 2 && // 直絡と分岐は図形数2であるから、他の図形は対象外とする
                            mainNode.Movement.CanChangeParts() && mainNode.Movement.CanTurn() && // 構造変更不可は対象外とする
                            facilityEntity != null)
                        {
                            // 区間図形の確認
                            PartsSubSet mainPartsSubSet = FindEntity(mainNode.PartsSubSetID) as PartsSubSet;
                            if (mainPartsSubSet != null)
                            {
                                // Only main nodes whose own first pipe is a rectangular duct
                                // continue, and their other route node must exist, not yet be
                                // flagged, and have a first pipe.
                                if (mainPartsSubSet.Pipes[0] != null &&
                                    mainPartsSubSet.Pipes[0].IsRectDuct()) // 丸ダクトは対象外とする
                                {
                                    ContainerNode dependNode = GetRouteNode_OtherRouteNode(mainNode, lNode);
                                    if (dependNode != null && !dependNode.IsOnRemakeAttribute()) // 作成済みの図形は対象外とする
                                    {
                                        // 親の確認
                                        PartsSubSet dependPartsSubSet = FindEntity(dependNode.PartsSubSetID) as PartsSubSet;
                                        if (dependPartsSubSet != null)
                                        {
                                            if (dependPartsSubSet.Pipes[0] != null)
                                            {
                                                // If lNode and the other route node differ in
                                                // rectangular-ness, the main node is flagged unless
                                                // its facility is a cube-cylinder hopper.
                                                if (lPartsSubSet.Pipes[0].IsRectDuct() != dependPartsSubSet.Pipes[0].IsRectDuct())
                                                {
                                                    // 直絡、または、異径接続ならば
                                                    if (facilityEntity.IsCubeCylinderHopper() == false)
                                                    {
                                                        mainNode.FlagOr = ContainerNode.WorkFlag.RemakeAttribute; // remake属性を有効にしておく
                                                    }
                                                }
                                                else if (!lPartsSubSet.Pipes[0].IsRectDuct())
                                                {
                                                    // 丸ダクトの場合は、丸ダクトに変更する
                                                    mainNode.PartsSubSetID = lPartsSubSet.ID;
                                                    mainNode.FlagOr = ContainerNode.WorkFlag.RemakeAttribute; // remake属性を有効にしておく
                                                }
                                                else // lPartsSubSet.Pipes[0].IsRectDuct() = true
                                                {
                                                    // If both are rectangular, the main node is flagged
                                                    // unless its facility is a hopper.
                                                    if (!facilityEntity.IsHopper())
                                                    {
                                                        mainNode.FlagOr = ContainerNode.WorkFlag.RemakeAttribute; // remake属性を有効にしておく
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }

                        // Selects the branch-side main node for the second pass. The second
                        // assignment is not used, because the counter then reaches zero.
                        mainNode = lNode.GetMainNodeOfBranchSide();
                    }
                    while (--proc_counter != 0);
                }
            }

            GC.KeepAlive(this);
        }
    }
}
