/*
 * Connects one duct route (prm1) to another (prm2) by editing the container's node graph. Three
 * entry methods each refuse when prm1's edge node already has two or more parent and branch links,
 * then dispatch on the info.Type string. Each branch relocates and trims edge nodes, creates
 * intermediate nodes at entries of the points array, and splits the target route with DivideNode
 * or attaches to it through AddBranch or ConnectContainerToNode. Several branches first try
 * RutCnt_ConnectShapeFlexible, which picks one of four cases from whether each side's facility
 * entity displays its primitive, and fall back to a rigid connection when it returns null.
 * RutCnt_ConnectScurve merges two joint nodes into one S-pipe node with a Length parameter.
 * Results are the created or connected node, or null when the connection is refused or the type
 * matches no branch.
 */
using System;
using ValleLia.Databases;
using ValleLia.Drawing;
using ValleLia.Entities.FacilityItems;
using ValleLia.Math;
using ValleLia.Tools;

namespace ValleLia.Entities.Facility
{
    /// <summary>
    /// 配管ルート情報を表すクラス
    /// </summary>
    public partial class Container : SystemEntity, IMove, IFireCompartmentRoute
	{
        #region [ Internal methods ]

        /// <summary>
        /// Connect ducts to vertical planes with height.
        /// </summary>
        ContainerNode RutCnt_ConnectTHeight(
            Plane plane, RouteConnectInfo info, RutCntParameter prm1, RutCntParameter prm2, Point[] points, bool revBase)
        {
            ContainerNode newNode1, newNode2, newNode3;

            // Guard shared by all three entry methods: an edge that already has two links, such as
            // one parent plus one branch, is refused before any node is changed.
            ContainerNode tempNode = prm1.edgeNode;
            if (tempNode.ParentNodeCount + tempNode.BranchNodeCount >= 2)
                return (null);

            // Only Type7 fills this provider, where it carries the S-curve Length given to the
            // merged node.
            SettingsProvider prmProvider = new SettingsProvider();
            // Stays null when info.Type matches none of the branches, so the caller receives null.
            newNode1 = null;
            if (info.Type == "Type1")
            {
                // Ｙ型分岐
                RutCnt_SetBendrackPath(RutCnt_Types.None, info, prm1.edgeNode);
                // Relocating an existing edge always follows this order: Movement.Set to the new
                // point, Flag assigned RemakeUnconditional, then TrimNode on that edge.
                prm1.edgeNode.Movement.Set(points[2]);
                prm1.edgeNode.Flag = ContainerNode.WorkFlag.RemakeUnconditional;
                TrimNode(prm1.edgeNode);
                // The new node grows from the edge just moved to points[2], so the branch runs
                // from points[2] to points[1].
                newNode1 = CreateNode(prm1.edgeNode, points[1]);
                // The new node hangs off prm2's route as a branch, and SetRemakeFlag_AroundNode
                // receives the route node's own current flag.
                prm2.routeNode.AddBranch(newNode1);
                prm2.routeNode.SetRemakeFlag_AroundNode(prm2.routeNode.Flag);
                // The elbow is placed between the new node and prm1's relocated edge, with prm1's
                // route node passed as context.
                RutCnt_ElBetweenNode(RutCnt_Types.Vertical, info, prm1, newNode1, prm1.edgeNode, prm1.routeNode);
            }
            else if (info.Type == "Type2")
            {
                // Same relocation as Type1, but no bend-rack path is set first. The hopper part
                // name on the new node depends on whether GroupId is "Duct.Spiral".
                prm1.edgeNode.Movement.Set(points[2]);
                prm1.edgeNode.Flag = ContainerNode.WorkFlag.RemakeUnconditional;
                TrimNode(prm1.edgeNode);
                newNode1 = CreateNode(prm1.edgeNode, points[1]);
                // Attaching the branch and setting the part path only happen when CreateNode
                // returned a node. Otherwise null is returned.
                if (newNode1 != null)
                {
                    // ホッパー  -2004.09.06-
                    if (info.GroupId == "Duct.Spiral")
                        newNode1.SetWorkPath(RutCnt_GetPartsPath(prm2.edgeNode, "ドン付け(角丸ホッパー)"));
                    else
                        newNode1.SetWorkPath(RutCnt_GetPartsPath(prm2.edgeNode, "ドン付け(ホッパー)"));

                    prm2.routeNode.AddBranch(newNode1);
                    prm2.routeNode.SetRemakeFlag_AroundNode(prm2.routeNode.Flag);
                }
            }
            else if (info.Type == "Type3")
            {
                // 送風型分岐 -2004.04.07-
                prm2.edgeNode = DivideNode(prm2.routeNode, points[1]);
                // prm2's route is split at points[1] first, so the flexible attempt sees the split
                // node as prm2.edgeNode.
                newNode1 = RutCnt_ConnectShapeFlexible(plane, info, prm1, prm2, points, revBase);
                if (newNode1 != null)
                {
                    // The junction node defaults to the connected node. It is replaced by the node
                    // reached toward the branching node on the far side of a flexible route's
                    // edge. When both routes are flexible, prm2's result wins because its check
                    // runs last.
                    ContainerNode tempNode3 = newNode1;
                    if (prm1.routeNode.Movement.IsShapeFlexible())
                        tempNode3 = prm1.routeNode.GetNodeToBranchingNodeOfOtherNodeSide(prm1.edgeNode);
                    if (prm2.routeNode.Movement.IsShapeFlexible())
                        tempNode3 = prm2.routeNode.GetNodeToBranchingNodeOfOtherNodeSide(prm2.edgeNode);
                    BetweenNodeJunction(tempNode3, 180);
                }
                // スパイラルダクトのときは別途対応
                else if (info.GroupId == "Duct.Spiral")
                {
                    // Spiral fallback: two nodes are chained from prm2's split edge, to points[2]
                    // and then points[0]. prm1's edge is then connected at points[0], so both
                    // sides meet there.
                    newNode1 = CreateNode(prm2.edgeNode, points[2]);
                    prm2.edgeNode = newNode1;
                    newNode2 = CreateNode(newNode1, points[0]);
                    prm2.edgeNode = newNode2;
                    newNode1 = ConnectContainerToNode(prm1.edgeNode, points[0], newNode2, points[0]);
                }
                else
                {
                    // Rigid fallback: prm1's edge moves to points[2] and gains a node at
                    // points[1], which is connected to prm2's split edge at the same point.
                    // Bend-rack paths are set on both ends and an elbow is placed between them.
                    prm1.edgeNode.Movement.Set(points[2]);
                    prm1.edgeNode.Flag = ContainerNode.WorkFlag.RemakeUnconditional;
                    TrimNode(prm1.edgeNode);
                    RutCnt_SetBendrackPath(RutCnt_Types.None, info, prm1.edgeNode);
                    newNode1 = CreateNode(prm1.edgeNode, points[1]);
                    newNode2 = ConnectContainerToNode(newNode1, points[1], prm2.edgeNode, points[1]);
                    prm2.edgeNode = newNode2;
                    RutCnt_SetBendrackPath(RutCnt_Types.None, info, newNode2);
                    RutCnt_ElBetweenNode(RutCnt_Types.Vertical, info, prm1, prm2.edgeNode, prm1.edgeNode, prm1.routeNode);
                }
            }
            else if (info.Type == "Type4")
            {
                // Ｔ型分岐 -2005.02.05-
                RutCnt_SetBendrackPath(RutCnt_Types.None, info, prm1.edgeNode);
                // T branch: prm1's edge is extended through points[3] to points[1]. prm2's route
                // is split at points[1] and the two meet there. Here the split node replaces
                // prm2.routeNode rather than prm2.edgeNode.
                newNode2 = CreateNode(prm1.edgeNode, points[3]);
                prm1.edgeNode = newNode2;
                RutCnt_SetBendrackPath(RutCnt_Types.None, info, newNode2);
                prm1.edgeNode = CreateNode(prm1.edgeNode, points[1]);
                newNode3 = DivideNode(prm2.routeNode, points[1]);
                prm2.routeNode = newNode3;
                newNode1 = ConnectContainerToNode(prm1.edgeNode, points[1], newNode3, points[1]);
            }
            else if (info.Type == "Type5")
            {
                // 分散型分岐 -2004.04.07-
                Point vector1 = prm2.line.Vector;
                Point vector2 = prm1.line.Vector;
                // Both line vectors must be at right angles within the tolerance 3 given to
                // Calc.IsNearValue. An angle of 45, for example, returns null before anything is
                // modified.
                if (!Calc.IsNearValue(90, Point.Angle(vector2, vector1), 3))
                {
                    // 直交方向に面していないため接続は行わない -2004.12.01-
                    return (null);
                }
                // The end point is points[2] pushed along the straight vector by the gap between
                // points[1] and points[2]. If that vector is (1,0,0) and the gap is 300, endPoint
                // is points[2] + (300,0,0).
                double d = points[1].Distance(points[2]);
                Point p1 = RutCnt_GetStraightVector(points[1], prm1) * d;
                Point endPoint = points[2] + p1;
                // prm2's route is split at points[1], and prm1's edge is connected from endPoint
                // to that split node. prm2.edgeNode is not updated in this branch.
                newNode1 = DivideNode(prm2.routeNode, points[1]);
                newNode1 = ConnectContainerToNode(prm1.edgeNode, endPoint, newNode1, points[1]);
                // Attributes are copied only when the result is a route node. The source is prm2's
                // route for spiral ducts and prm1's route otherwise.
                if (newNode1 != null && newNode1.Movement.IsRoute())
                {
                    // 派管属性を取得する -2004.07.29-
                    if (info.GroupId == "Duct.Spiral")
                        NodeAttributeCopy(newNode1, prm2.routeNode);
                    else
                        NodeAttributeCopy(newNode1, prm1.routeNode);
                }
            }
            else if (info.Type == "Type6")
            {
                // 分散型分岐 -2005.09.05-
                Point vector1 = prm2.line.Vector;
                Point vector2 = prm1.line.Vector;
                if (!Calc.IsNearValue(90, Point.Angle(vector2, vector1), 3))
                {
                    // 直交方向に面していないため接続は行わない -2005.09.05-
                    return (null);
                }
                Line routeLine = default(Line);
                // RutCnt_Get45RouteLine fills routeLine from points 2, 5, 1 and 4. When it returns
                // false, the method returns null with no nodes changed.
                if (!this.RutCnt_Get45RouteLine(points[2], points[5], points[1], points[4], ref routeLine))
                    return (null);
                // The connection runs from routeLine.S on prm1's edge to routeLine.E, where prm2's
                // route is split.
                ContainerNode divideNode = DivideNode(prm2.routeNode, routeLine.E);
                prm2.edgeNode = divideNode;
                newNode1 = ConnectContainerToNode(prm1.edgeNode, routeLine.S, divideNode, routeLine.E);
                if (newNode1 != null && newNode1.Movement.IsRoute())
                {
                    // 派管属性を取得する -2005.09.05-
                    NodeAttributeCopy(newNode1, prm1.routeNode);
                }
            }
            else if (info.Type == "Type7")
            {
                // dv is half the 90-degree elbow distance for prm2 on this plane. For example, dw
                // 200 gives dv 100.
                double dw = this.RutCnt_GetElbowDistance(false, 90, plane, prm2);
                double dv = dw * 0.5;
                Point vec;
                // When points[2] is nearer prm1's line start, the offset is +dv along the line
                // vector. Otherwise it is the reverse vector scaled by DefaultScurveLength + dv.
                // With dv 100 this is either 100 forward or (length + 100) backward.
                if (points[2].Distance(prm1.line.S) < points[2].Distance(prm1.line.E))
                    vec = prm1.line.Vector * dv;
                else
                    vec = -prm1.line.Vector * (DuctJoint.DefaultScurveLength + dv);
                Point tp1 = points[2] + vec;
                // prm1's edge is relocated to points[2] shifted by that offset.
                prm1.edgeNode.Movement.Set(tp1);
                prm1.edgeNode.Flag = ContainerNode.WorkFlag.RemakeUnconditional;
                TrimNode(prm1.edgeNode);
                ContainerNode edgeNode = prm2.edgeNode;
                ContainerNode purposeNode = prm2.edgeNode;
                // Both names refer to prm2's original edge. The new route node takes its PurposeID
                // and PartsSubSetID, is placed at points[1], and becomes a branch of prm2's route.
                ContainerNode routeNode = CreateNode(purposeNode.PurposeID, edgeNode.PartsSubSetID, points[1]);
                prm2.edgeNode = routeNode;
                prm2.routeNode.AddBranch(routeNode);
                prm2.routeNode.SetRemakeFlag_AroundNode(prm2.routeNode.Flag);
                // The node on prm2's side is shifted by the same offset as prm1's edge, so both
                // ends are displaced alike.
                Point tp2 = points[1] + vec;
                newNode1 = CreateNode(prm2.edgeNode, tp2);
                prm2.edgeNode = newNode1;
                // Work size is copied from prm1's route to this node before the two edges are
                // merged.
                this.RutCnt_CopyWorkSize(prm1.routeNode, newNode1);
                // prm1's edge and prm2's new edge are merged into one node. That node becomes an
                // S-pipe part whose Length is DefaultScurveLength.
                newNode1 = this.RutCnt_UnionNode(prm1.edgeNode, prm2.edgeNode);
                newNode1.SetWorkPath(RutCnt_GetPartsPath(prm2.edgeNode, "Ｓ管"));
                prmProvider.set_Double("Length", DuctJoint.DefaultScurveLength);
                newNode1.WorkDuctParameter = prmProvider;
            }
            else if (info.Type == "Type8")
            {
                // tp1 is points[3] stepped back along the straight vector by the distance from
                // points[1] to points[2].
                Point p1 = RutCnt_GetStraightVector(points[1], prm1) * points[1].Distance(points[2]);
                Point tp1 = points[3] - p1;
                // v2 points from tp1 to points[1] and v1 from points[3] to points[1]. The branch
                // builds nodes only when Point.Valvavan of the two is zero or more; otherwise
                // newNode1 stays null.
                Point v2 = (points[1] - tp1).UnitVector();
                Point v1 = (points[1] - points[3]).UnitVector();
                if (0 <= Point.Valvavan(v1, v2))
                {
                    // prm1's edge is extended through tp1 to points[1], with bend-rack paths on
                    // the first two nodes. prm2's route is split at points[1] and the two are
                    // joined there.
                    RutCnt_SetBendrackPath(RutCnt_Types.None, info, prm1.edgeNode);
                    newNode2 = CreateNode(prm1.edgeNode, tp1);
                    prm1.edgeNode = newNode2;
                    RutCnt_SetBendrackPath(RutCnt_Types.None, info, newNode2);
                    prm1.edgeNode = CreateNode(prm1.edgeNode, points[1]);
                    newNode3 = DivideNode(prm2.routeNode, points[1]);
                    prm2.edgeNode = newNode3;
                    newNode1 = ConnectContainerToNode(prm1.edgeNode, points[1], newNode3, points[1]);
                }
            }
            else if (info.Type == "Type9")
            {
                // Same tp1 and direction test as Type8. The end node at points[1] is attached as a
                // branch of prm2's route instead of splitting it.
                Point p1 = RutCnt_GetStraightVector(points[1], prm1) * points[1].Distance(points[2]);
                Point tp1 = points[3] - p1;
                Point v2 = (points[1] - tp1).UnitVector();
                Point v1 = (points[1] - points[3]).UnitVector();
                if (0 <= Point.Valvavan(v1, v2))
                {
                    RutCnt_SetBendrackPath(RutCnt_Types.None, info, prm1.edgeNode);
                    newNode2 = CreateNode(prm1.edgeNode, tp1);
                    prm1.edgeNode = newNode2;
                    RutCnt_SetBendrackPath(RutCnt_Types.None, info, newNode2);
                    newNode1 = CreateNode(prm1.edgeNode, points[1]);
                    prm2.routeNode.AddBranch(newNode1);
                }
            }
            else if (info.Type == "Type10")
            {
                // No direction test here: prm1's edge is extended through tp1 to points[1], and
                // that last node is attached as a branch with the hopper part path. The returned
                // node is the intermediate one at tp1, while prm1.edgeNode ends at points[1].
                Point p1 = RutCnt_GetStraightVector(points[1], prm1) * points[1].Distance(points[2]);
                Point tp1 = points[3] - p1;
                newNode1 = CreateNode(prm1.edgeNode, tp1);
                newNode2 = CreateNode(newNode1, points[1]);
                prm1.edgeNode = newNode2;
                prm2.routeNode.AddBranch(newNode2);
                prm1.edgeNode.SetWorkPath(RutCnt_GetPartsPath(prm2.edgeNode, "ドン付け(ホッパー)"));
            }
            else if (info.Type == "Type11")
            {
                // Like Type4's chain through points[3] to points[1], but the end node becomes a
                // branch of prm2's route rather than a split point.
                RutCnt_SetBendrackPath(RutCnt_Types.None, info, prm1.edgeNode);
                newNode2 = CreateNode(prm1.edgeNode, points[3]);
                prm1.edgeNode = newNode2;
                RutCnt_SetBendrackPath(RutCnt_Types.None, info, newNode2);
                newNode1 = CreateNode(prm1.edgeNode, points[1]);
                prm2.routeNode.AddBranch(newNode1);
            }
            else if (info.Type == "Type12")
            {
                // Ｌ型ホッパー等水平接続ドンつけ
                newNode1 = CreateNode(prm1.edgeNode, points[3]);
                // Like Type10, but the intermediate node sits directly at points[3] instead of a
                // computed point.
                newNode2 = CreateNode(newNode1, points[1]);
                prm1.edgeNode = newNode2;
                prm2.routeNode.AddBranch(newNode2);
                prm1.edgeNode.SetWorkPath(RutCnt_GetPartsPath(prm2.edgeNode, "ドン付け(ホッパー)"));
            }
            else if (info.Type == "Type13")
            {
                // Ｌ型ホッパー等水平接続接続
                newNode2 = DivideNode(prm2.routeNode, points[1]);
                // Splits prm2's route at points[1] and connects prm1's edge to the split node
                // using the two-node overload.
                prm2.edgeNode = newNode2;
                newNode1 = ConnectContainerToNode(prm1.edgeNode, newNode2);
            }
            else if (info.Type == "Type14")
            {
                // db is twice Size.Value1 of the first chained item of prm1's facility entity. For
                // example, a Value1 of 150 puts tp1 300 units from points[1] toward points[3].
                double db = prm1.fEntity.get_ChainedItem(1).Size.Value1 * 2;
                Point bp1 = points[3] - points[1];
                Point vec = bp1.UnitVector() * db;
                Point tp1 = points[1] + vec;
                ContainerNode tempNode1 = prm1.edgeNode;
                ContainerNode branchNode1 = tempNode1;
                // The chain runs from prm1's original edge to tp1 and then to points[1], and the
                // end node becomes a branch of prm2's route.
                newNode2 = CreateNode(tempNode1, tp1);
                prm1.edgeNode = newNode2;
                newNode1 = CreateNode(newNode2, points[1]);
                prm2.routeNode.AddBranch(newNode1);
                // Joints are created on the original edge, the tp1 node and the end node, and the
                // end node's origin point is replaced after that.
                this.CreateJoint(branchNode1, null, 0, null);
                this.CreateJoint(prm1.edgeNode, null, 0, null);
                this.CreateJoint(newNode1, null, 0, null);
                this.ReplaceOrignPoint(newNode1);
            }
            else if (info.Type == "Type15")
            {
                // Identical to Type9: same tp1, same Point.Valvavan test, same chain ending in a
                // branch at points[1].
                Point p1 = RutCnt_GetStraightVector(points[1], prm1) * points[1].Distance(points[2]);
                Point tp1 = points[3] - p1;
                Point v2 = (points[1] - tp1).UnitVector();
                Point v1 = (points[1] - points[3]).UnitVector();
                if (0 <= Point.Valvavan(v1, v2))
                {
                    RutCnt_SetBendrackPath(RutCnt_Types.None, info, prm1.edgeNode);
                    newNode2 = CreateNode(prm1.edgeNode, tp1);
                    prm1.edgeNode = newNode2;
                    RutCnt_SetBendrackPath(RutCnt_Types.None, info, newNode2);
                    newNode1 = CreateNode(prm1.edgeNode, points[1]);
                    prm2.routeNode.AddBranch(newNode1);
                }
            }
            // For the result-checking branches this can be null even after prm1's edge was already
            // moved or extended.
            return (newNode1);
        }
        
        /// <summary>
        /// 垂直面の添接続
        /// </summary>
        ContainerNode RutCnt_ConnectVPlane(
            Plane plane, RouteConnectInfo info, RutCntParameter prm1, RutCntParameter prm2, Point[] points, bool revBase)
        {
            // Same link-count guard as the other entry methods.
            ContainerNode tempNode1 = prm1.edgeNode;
            if (tempNode1.ParentNodeCount + tempNode1.BranchNodeCount >= 2)
                return (null);

            ContainerNode tempNode2;
            ContainerNode backNode1;

            ContainerNode newNode1 = null;
            // Y branch without height: prm1's edge itself moves to points[1] and is the returned
            // node. prm2's edge is moved there too, but only if prm2's route does not already pass
            // through points[1].
            if (info.Type == "Type1")
            {
                // Ｙ型分岐 -2004.04.07-
                prm1.edgeNode.Movement.Set(points[1]);
                prm1.edgeNode.Flag = ContainerNode.WorkFlag.RemakeUnconditional;
                TrimNode(prm1.edgeNode);
                newNode1 = prm1.edgeNode;
                if (!prm2.routeNode.Movement.IsOnLine(points[1]))
                {
                    prm2.edgeNode.Movement.Set(points[1]);
                    prm2.edgeNode.Flag = ContainerNode.WorkFlag.RemakeUnconditional;
                    TrimNode(prm2.edgeNode);
                }
                // prm1's relocated edge is attached directly as a branch of prm2's route, and the
                // route's flag is spread to its neighbours.
                prm2.routeNode.AddBranch(newNode1);
                prm2.routeNode.SetRemakeFlag_AroundNode(prm2.routeNode.Flag);
            }
            else if (info.Type == "Type2")
            {
                // 送風型分岐 -2004.04.07-
                prm2.edgeNode = DivideNode(prm2.routeNode, points[1]);
                // prm2's route is split at points[1] before the flexible attempt. Unlike the
                // height variants, a successful flexible connection gets no BetweenNodeJunction
                // here.
                newNode1 = RutCnt_ConnectShapeFlexible(plane, info, prm1, prm2, points, revBase);
                if (newNode1 == null)
                {
                    // スパイラルダクトのときは別途対応 -2004.07.20-
                    if (info.GroupId == "Duct.Spiral" || info.GroupId == "Duct.ShapeFlexibleDuct")
                    {
                        // Spiral and flexible-duct fallback: a node grows from prm2's split edge
                        // to points[0], and prm1's edge connects at points[0].
                        backNode1 = CreateNode(prm2.edgeNode, points[0]);
                        prm2.edgeNode = backNode1;
                        newNode1 = ConnectContainerToNode(prm1.edgeNode, points[0], backNode1, points[0]);
                    }
                    else
                    {
                        // Other ducts connect prm1's edge at points[2] directly to prm2's split
                        // edge at points[1].
                        newNode1 = ConnectContainerToNode(prm1.edgeNode, points[2], prm2.edgeNode, points[1]);
                    }
                }
            }
            else if (info.Type == "Type3")
            {
                // Ｙ曲型分岐 -2004.04.07-
                tempNode2 = prm1.edgeNode;
                // Y-bend branch: proceeds only when each edge has exactly one link. Because the
                // guard already excludes two or more, an edge with zero links also leads to null.
                if (tempNode2.ParentNodeCount + tempNode2.BranchNodeCount == 1)
                {
                    backNode1 = prm2.edgeNode;
                    if (backNode1.ParentNodeCount + backNode1.BranchNodeCount == 1)
                    {
                        // Both edges are moved onto points[1], trimmed, and connected at that
                        // shared point.
                        prm1.edgeNode.Movement.Set(points[1]);
                        prm1.edgeNode.Flag = ContainerNode.WorkFlag.RemakeUnconditional;
                        TrimNode(prm1.edgeNode);
                        prm2.edgeNode.Movement.Set(points[1]);
                        prm2.edgeNode.Flag = ContainerNode.WorkFlag.RemakeUnconditional;
                        TrimNode(prm2.edgeNode);
                        newNode1 = ConnectContainerToNode(prm1.edgeNode, points[1], prm2.edgeNode, points[1]);
                    }
                }
            }
            return (newNode1);
        }
        
        /// <summary>
        /// 垂直面の高さ添え接続
        /// </summary>
        ContainerNode RutCnt_ConnectVHeight(Plane plane, RouteConnectInfo info, RutCntParameter prm1, RutCntParameter prm2, Point[] points, bool revBase)
        {
            // Same link-count guard as the other entry methods.
            ContainerNode tempNode1 = prm1.edgeNode;
            if (tempNode1.ParentNodeCount + tempNode1.BranchNodeCount >= 2)
                return (null);
            
            ContainerNode newNode1 = null;
            ContainerNode backNode1;
            ContainerNode backNode2;
            ContainerNode backNode3;

            if (info.Type == "Type1")
            {
                // 垂直ダクトのＹ型分岐 -2004.05.07-
                prm1.edgeNode.Movement.Set(points[2]);
                prm1.edgeNode.Flag = ContainerNode.WorkFlag.RemakeUnconditional;
                TrimNode(prm1.edgeNode);
                RutCnt_SetBendrackPath(RutCnt_Types.Horizontal, info, prm1.edgeNode);
                newNode1 = CreateNode(prm1.edgeNode, points[1]);
                if (!prm2.routeNode.Movement.IsOnLine(points[1]))
                {
                    prm2.edgeNode.Movement.Set(points[1]);
                    prm2.edgeNode.Flag = ContainerNode.WorkFlag.RemakeUnconditional;
                    TrimNode(prm2.edgeNode);
                }
                prm2.routeNode.AddBranch(newNode1);
                prm2.routeNode.SetRemakeFlag_AroundNode(prm2.routeNode.Flag);
            }
            else if (info.Type == "Type2")
            {
                // 送風型分岐 -2004.04.07-
                prm2.edgeNode = DivideNode(prm2.routeNode, points[1]);
                // Same flexible attempt and junction handling as Type3 of RutCnt_ConnectTHeight,
                // after splitting prm2's route at points[1].
                newNode1 = RutCnt_ConnectShapeFlexible(plane, info, prm1, prm2, points, revBase);
                if (newNode1 != null)
                {
                    ContainerNode tempNode4 = newNode1;
                    if (prm1.routeNode.Movement.IsShapeFlexible())
                        tempNode4 = prm1.routeNode.GetNodeToBranchingNodeOfOtherNodeSide(prm1.edgeNode);
                    if (prm2.routeNode.Movement.IsShapeFlexible())
                        tempNode4 = prm2.routeNode.GetNodeToBranchingNodeOfOtherNodeSide(prm2.edgeNode);
                    BetweenNodeJunction(tempNode4, 180);
                }
                else
                {
                    // In this fallback prm1's edge is relocated to points[2] before the GroupId
                    // check, so both paths below start from that position.
                    prm1.edgeNode.Movement.Set(points[2]);
                    prm1.edgeNode.Flag = ContainerNode.WorkFlag.RemakeUnconditional;
                    TrimNode(prm1.edgeNode);
                    if (info.GroupId == "Duct.Spiral" || info.GroupId == "Duct.ShapeFlexibleDuct")
                    {
                        // スパイラルダクトのときは別途対応 -2004.07.20-
                        backNode3 = CreateNode(prm2.edgeNode, points[2]);
                        prm2.edgeNode = backNode3;
                        backNode2 = CreateNode(backNode3, points[0]);
                        prm2.edgeNode = backNode2;
                        newNode1 = ConnectContainerToNode(prm1.edgeNode, points[0], backNode2, points[0]);
                    }
                    else
                    {
                        // Other ducts: prm1's edge gains a node at points[1], which connects to
                        // prm2's split edge at the same point.
                        backNode1 = CreateNode(prm1.edgeNode, points[1]);
                        prm1.edgeNode = backNode1;
                        newNode1 = ConnectContainerToNode(backNode1, points[1], prm2.edgeNode, points[1]);
                    }
                }
            }
            else if (info.Type == "Type3")
            {
                // 垂直ダクトのＺ型分岐 -2004.05.07-
                double d1 = points[1].Distance(points[2]);
                Point tp = RutCnt_GetStraightVector(points[0], prm1) * d1;
                Point vp = points[2] + tp;
                prm1.edgeNode.Movement.Set(vp);
                prm1.edgeNode.Flag = ContainerNode.WorkFlag.RemakeUnconditional;
                TrimNode(prm1.edgeNode);
                // prm2's route is split at points[1], and a new node at points[1] on prm1's side
                // is connected to it.
                prm2.edgeNode = DivideNode(prm2.routeNode, points[1]);
                ContainerNode tempNode2 = CreateNode(prm1.edgeNode, points[1]);
                prm1.edgeNode = tempNode2;
                newNode1 = ConnectContainerToNode(tempNode2, points[1], prm2.edgeNode, points[1]);
            }
            else if (info.Type == "Type4")
            {
                // Ｘ型分岐 -2004.12.08-
                prm1.edgeNode = CreateNode(prm1.edgeNode, points[3]);
                prm2.edgeNode = DivideNode(prm2.routeNode, points[1]);
                backNode3 = CreateNode(prm1.edgeNode, points[1]);
                prm1.edgeNode = backNode3;
                newNode1 = ConnectContainerToNode(backNode3, points[1], prm2.edgeNode, points[1]);
            }
            else if (info.Type == "Type5")
            {
                // 垂直ダクトの水平分Ｔ型分岐 -2004.05.07-
                RutCnt_SetBendrackPath(RutCnt_Types.Horizontal, info, prm1.edgeNode);
                backNode2 = CreateNode(prm1.edgeNode, points[3]);
                prm1.edgeNode = backNode2;
                RutCnt_SetBendrackPath(RutCnt_Types.Horizontal, info, backNode2);
                newNode1 = CreateNode(prm1.edgeNode, points[1]);
                if (!prm2.routeNode.Movement.IsOnLine(points[1]))
                {
                    prm2.edgeNode.Movement.Set(points[1]);
                    prm2.edgeNode.Flag = ContainerNode.WorkFlag.RemakeUnconditional;
                    TrimNode(prm2.edgeNode);
                }
                prm2.routeNode.AddBranch(newNode1);
            }
            else if (info.Type == "Type6")
            {
                // 垂直ダクトの水平分Ｔ型分岐 -2004.05.18-
                ContainerNode newNode2 = DivideNode(prm2.routeNode, points[1]);
                prm2.edgeNode = newNode2;
                newNode1 = ConnectContainerToNode(prm1.edgeNode, newNode2);
            }
            return (newNode1);
        }
        
        /// <summary>
        /// 送風型添え接続
        /// </summary>
        ContainerNode RutCnt_ConnectShapeFlexible(
            Plane plane, RouteConnectInfo info, RutCntParameter prm1, RutCntParameter prm2,
            bool defdisp1, bool defdisp2, Point[] points, bool revBase)
        {
            // A null parameter on either side returns null before anything is read.
            if (prm1 == null || prm2 == null)
                return (null);

            ContainerNode newNode = null;
            // Without a FlexType or with a FlexibleSubsetID of zero, no flexible connection is
            // attempted, and callers fall back to their rigid branches.
            if (string.IsNullOrEmpty(info.FlexType) || info.FlexibleSubsetID == 0)
                return (null);

            ContainerNode backNode1;
            ContainerNode backNode2;

            // Display state is the passed flag when true. Otherwise it comes from the facility
            // entity found for the route node, and stays false if none is found.
            bool dp1 = defdisp1;
            if (!defdisp1)
            {
                FacilityEntity feEntity = this.FindFacilityEntity(prm1.routeNode);
                if (feEntity != null)
                    dp1 = feEntity.IsDisplayPrimitive();
            }
            bool dp2 = defdisp2;
            if (!defdisp2)
            {
                FacilityEntity feEntity = this.FindFacilityEntity(prm2.routeNode);
                if (feEntity != null)
                    dp2 = feEntity.IsDisplayPrimitive();
            }
            if (dp1 && dp2)
            {
                // Both sides displayed: the side whose edge has more than one link is extended
                // with a new node at the other edge's origin. Otherwise prm2's edge is extended
                // toward prm1's origin.
                ContainerNode tempNode = prm1.edgeNode;
                if (tempNode.ParentNodeCount + tempNode.BranchNodeCount > 1)
                {
                    backNode1 = CreateNode(prm1.edgeNode, prm2.edgeNode.Movement.OrignPoint);
                    // backNode2 is the route between the new node and the old edge. After
                    // connecting, it receives the flexible subset ID and movement "S(F)", and
                    // RemakeAttribute is applied via FlagOr instead of replacing Flag.
                    backNode2 = GetBetweenRouteNode(backNode1, prm1.edgeNode);
                    prm1.edgeNode = backNode1;
                }
                else
                {
                    backNode1 = CreateNode(prm2.edgeNode, prm1.edgeNode.Movement.OrignPoint);
                    backNode2 = GetBetweenRouteNode(backNode1, prm2.edgeNode);
                    prm2.edgeNode = backNode1;
                }
                newNode = ConnectContainerToNode(prm1.edgeNode, prm2.edgeNode);
                if (backNode2 != null)
                {
                    backNode2.PartsSubSetID = info.FlexibleSubsetID;
                    backNode2.Movement.Set("S(F)");
                    backNode2.FlagOr = ContainerNode.WorkFlag.RemakeAttribute;
                }
            }
            else if (dp1 && !dp2)
            {
                // Only prm1 displayed: prm2's edge is moved onto prm1's edge origin with EdgeMove,
                // and prm2's whole route becomes the flexible "S(F)" segment.
                prm2.edgeNode.Movement.Set(prm1.edgeNode.Movement.OrignPoint);
                prm2.edgeNode.Flag = ContainerNode.WorkFlag.RemakeUnconditional;
                EdgeMove(prm2.edgeNode);
                prm2.routeNode.PartsSubSetID = info.FlexibleSubsetID;
                prm2.routeNode.Movement.Set("S(F)");
                prm2.routeNode.FlagOr = ContainerNode.WorkFlag.RemakeAttribute;
                newNode = ConnectContainerToNode(prm1.edgeNode, prm2.edgeNode);
            }
            else if (!dp1 && dp2)
            {
                // Mirror case: prm1's edge moves onto prm2's origin, and prm1's route becomes
                // flexible.
                prm1.edgeNode.Movement.Set(prm2.edgeNode.Movement.OrignPoint);
                prm1.edgeNode.Flag = ContainerNode.WorkFlag.RemakeUnconditional;
                EdgeMove(prm1.edgeNode);
                prm1.routeNode.PartsSubSetID = info.FlexibleSubsetID;
                prm1.routeNode.Movement.Set("S(F)");
                prm1.routeNode.FlagOr = ContainerNode.WorkFlag.RemakeAttribute;
                newNode = ConnectContainerToNode(prm1.edgeNode, prm2.edgeNode);
            }
            else if (!dp1 && !dp2)
            {
                // Neither displayed: the main node of the branching node beyond prm2's edge is
                // used, but only when it has fewer than three links.
                backNode1 = prm2.routeNode.GetNodeToBranchingNodeOfOtherNodeSide(prm2.edgeNode);
                if (backNode1 != null)
                {
                    backNode1 = backNode1.GetMainNode();
                    if (backNode1 != null && backNode1.ParentNodeCount + backNode1.BranchNodeCount < 3)
                    {
                        // 接続される分岐ノードを可とう管専用にして延長線以外は削除 -2005.04.22-
                        // すでに可とう管とドンつけされていた場合は、分岐をまたいでの削除はできない
                        this.RemoveNotch(backNode1);
                        backNode1.RemoveOfNodeSide(prm2.routeNode);
                        prm2.routeNode.RemoveOfNodeSide(backNode1);
                        if (object.ReferenceEquals(prm2.routeNode, this.Nodes))
                            this.Nodes = backNode1;
                        if (object.ReferenceEquals(prm2.edgeNode, this.Nodes))
                            this.Nodes = backNode1;
                        this.DeleteEntity(prm2.routeNode);
                        this.DeleteEntity(prm2.edgeNode);
                        // prm1's edge is then moved onto the kept node's origin, its route becomes
                        // flexible, and the two are connected.
                        prm2.edgeNode = backNode1;
                        prm1.edgeNode.Movement.Set(prm2.edgeNode.Movement.OrignPoint);
                        prm1.edgeNode.Flag = ContainerNode.WorkFlag.RemakeUnconditional;
                        EdgeMove(prm1.edgeNode);
                        prm1.routeNode.PartsSubSetID = info.FlexibleSubsetID;
                        prm1.routeNode.Movement.Set("S(F)");
                        prm1.routeNode.FlagOr = ContainerNode.WorkFlag.RemakeAttribute;
                        newNode = ConnectContainerToNode(prm1.edgeNode, prm2.edgeNode);
                    }
                }
            }
            // Null when the display case fails its inner checks, for example when no branching
            // node is found.
            return (newNode);
        }
        
        /// <summary>
        /// 送風型添え接続
        /// </summary>
        ContainerNode RutCnt_ConnectShapeFlexible(Plane plane, RouteConnectInfo info, RutCntParameter prm1, RutCntParameter prm2, Point[] points, bool revBase)
        {
            // Passing false for both flags makes the display state always come from the facility
            // entities.
            return (this.RutCnt_ConnectShapeFlexible(plane, info, prm1, prm2, false, false, points, revBase));
        }

        /// <summary>
        /// Sカーブ形状接続
        /// </summary>
        ContainerNode RutCnt_ConnectScurve(Plane plane, RouteConnectInfo info, ContainerNode node1, ContainerNode node2, ContainerNode nodeJoint1, ContainerNode nodeJoint2, Point[] points)
        {
            // ノードを連結して１本のトップノードにする
            ContainerNode newNode = this.RutCnt_UnionNode(nodeJoint1, nodeJoint2);

            // Ｓカーブダクトの追加 -2005.06.09-
            CreateParts(0, null, false);
            // A node without a matching FacilityEntity keeps its own origin point as the midpoint.
            FacilityEntity feEntity1 = this.FindEntity(node1.ID) as FacilityEntity;
            FacilityEntity feEntity2 = this.FindEntity(node2.ID) as FacilityEntity;

            Point midPoint1;
            midPoint1 = node1.Movement.OrignPoint;
            if (feEntity1 != null)
            {
                midPoint1 = default(Point);
                Point orignPoint = newNode.Movement.OrignPoint;
                {
                    // Chained items are read from index 1. The first seeds the choice, and each
                    // later item replaces it only if strictly nearer the merged node's origin.
                    // Distances 500, 200, 200 pick item 2. With no chained items the midpoint
                    // stays default(Point).
                    for (int n = 1; n <= feEntity1.ChainedItems.Count; n++)
                    {
                        if (n == 1)
                        {
                            midPoint1 = feEntity1.get_ChainedItem(1).Point;
                            continue;
                        }
                        var index = (short)n;
                        if (orignPoint.Distance(midPoint1) > orignPoint.Distance(feEntity1.get_ChainedItem(index).Point))
                            midPoint1 = feEntity1.get_ChainedItem(index).Point;
                    }
                }
            }
            Point midPoint2;
            midPoint2 = node2.Movement.OrignPoint;
            if (feEntity2 != null)
            {
                midPoint2 = default(Point);
                Point point = newNode.Movement.OrignPoint;
                {
                    // Same nearest-item search for node2's entity, measured from the same
                    // merged-node origin.
                    for (int n = 1; n <= feEntity2.ChainedItems.Count; n++)
                    {
                        if (n == 1)
                        {
                            midPoint2 = feEntity2.get_ChainedItem(1).Point;
                            continue;
                        }
                        var index = (short)n;
                        if (point.Distance(midPoint2) > point.Distance(feEntity2.get_ChainedItem(index).Point))
                            midPoint2 = feEntity2.get_ChainedItem(index).Point;
                    }
                }
            }
            // newNodePoint comes from Plane.Project with midPoint1, the plane normal and
            // midPoint2. Its direction from midPoint1 decides which midpoint the merged node moves
            // to.
            Point newNodePoint = Plane.Project(midPoint1, plane.Normal, midPoint2);
            Point v1 = newNodePoint - midPoint1;
            Point tv = v1.UnitVector();
            Point v2 = newNode.Movement.Vector;
            // A positive Point.Valvavan of the node vector and that direction moves the node to
            // midPoint1. Zero or negative moves it to midPoint2.
            if (0 < Point.Valvavan(v2, tv))
                newNode.Movement.Set(midPoint1);
            else
                newNode.Movement.Set(midPoint2);
            // After relocation the node is forced to remake and trimmed, then given the S-pipe
            // part path from node2.
            newNode.Flag = ContainerNode.WorkFlag.RemakeUnconditional;
            TrimNode(newNode);
            SettingsProvider prmProvider = new SettingsProvider();
            newNode.SetWorkPath(RutCnt_GetPartsPath(node2, "Ｓ管"));
            // The S-pipe Length comes from RutCnt_GetDefaultScurveLength using midPoint1 and
            // newNodePoint, not the fixed default used in Type7.
            prmProvider.set_Double("Length", RutCnt_GetDefaultScurveLength(info, null, midPoint1, newNodePoint));
            newNode.WorkDuctParameter = prmProvider;
            return (newNode);
        }
        
        #endregion
	}
}
