/*
 * Private yes/no checks that Container uses to judge route nodes: whether two runs may join,
 * whether a node sits on an opposed-direction crossover, whether nodes overlap for deletion, and
 * whether a node may take a slope correction. Each check reads the node graph (parent and branch
 * counts, neighbour walks from GetNodesToRouteNodeOfOtherNodeSide), the lines and vectors of node
 * movements, and the facility entity or chained item found for a node. Tolerances for tilt and
 * angle come from Application.Settings with a default of 2.0. Smaller checks feed larger ones:
 * IsReverseRouteEntity feeds the crossover and overlap checks, and IsConnectJunctionType feeds
 * IsConnectJunctionNode. The file keeps no state of its own. The only shared value is the caller's
 * FacilityEntity passed by ref, which is reused while its ID still matches the node.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using ValleLia.Databases;
using ValleLia.Drawing;
using ValleLia.Entities.FacilityItems;
using ValleLia.Math;
using ValleLia.Primitives;
using Line = ValleLia.Math.Line;
using Point = ValleLia.Math.Point;

namespace ValleLia.Entities.Facility
{
    /// <summary>
    /// コンテナエンティティクラス
    /// </summary>
    public partial class Container : SystemEntity, IMove, IFireCompartmentRoute
    {
        #region private method

        /// <summary>
        /// ルート同士の接続可能点位置を取得する
        /// </summary>
        /// <param name="endnode">節点１</param>
        /// <param name="routenode">チェック対象ルートの基点</param>
        /// <param name="notchflag">ノッチフラグ</param>
        /// <returns>true:接続可能 false:接続不可</returns>
        [return: MarshalAs(UnmanagedType.U1)]
        private bool ConnectChackRouteToRoute(ContainerNode endnode, ContainerNode routenode, bool notchflag)
        {
            // A crossover between the two nodes rejects the join before any geometry is computed.
            if (IsCrossoverRouteNode(endnode, routenode)) { return false; }
            Line line0 = endnode.Movement.GetLine();
            Line line1 = routenode.Movement.GetLine();
            bool isLevelParallel = false;
            Point uvec1 = line1.Vector;
            Point vec0 = line0.Vector;
            // The level-parallel test runs only when the two lines are parallel in plan. Lines
            // that are not parallel in plan go straight to the crossing-point search below.
            if (vec0.IsParallelXY(uvec1))
            {
                // A vertical run (parallel to Z) on either side leaves isLevelParallel false. Such
                // pairs are judged by their crossing point instead.
                if (!(vec0.IsParallel(Point.ZVector) || line1.Vector.IsParallel(Point.ZVector)))
                {
                    Point uvec0 = line0.Vector.UnitVector();
                    // One unit vector comes from each line, so the two tilt checks below test
                    // the slopes of both runs.
                    Point uvec2 = line1.Vector.UnitVector();
                    // isLevelParallel true means the runs are treated as parallel in plan with a slope
                    // within the tilt limit, which skips the crossing-point checks below.
                    isLevelParallel = true;
                    // The tilt limit is an angle read from settings, defaulting to 2.0. The 0.001
                    // allowance makes a slope that equals the limit count as too steep: with a
                    // limit of 2.0, a slope of 1.9995 is already over 1.999.
                    string key = "StaticSettings.Facility.TiltMax";
                    double tilt = Application.Settings.GetDouble(key, 2.0);
                    // A Z component near zero means the run is horizontal, so it cannot break the
                    // level-parallel case and its angle is not measured.
                    if (!Calc.IsNearZero(uvec0.Z))
                    {
                        Point v0 = uvec0;
                        v0.Z = 0;
                        // Angle between the vector and its flattened copy is the slope angle; for
                        // example a 3-degree slope with the default 2.0 limit clears isLevelParallel.
                        if (v0.Angle(uvec0) > tilt - 0.001) { isLevelParallel = false; }
                    }
                    // Same test for the second run. Either run alone being too steep is enough to
                    // clear isLevelParallel.
                    if (!Calc.IsNearZero(uvec2.Z))
                    {
                        Point v1 = uvec2;
                        v1.Z = 0;
                        if (v1.Angle(uvec2) > tilt - 0.001) { isLevelParallel = false; }
                    }
                }
            }

            // GetRouteCrossPoint fills this through ref. Only its S point is read afterwards, as
            // the crossing position.
            Line crosspoint = new Line();
            // The crossing-point checks run only for non-level pairs where a crossing is found.
            // Everything else, including level-parallel pairs, goes to the collinearity test in
            // the else branch.
            if (!isLevelParallel && GetRouteCrossPoint(line0, line1, ref crosspoint))
            {
                Point vector0 = endnode.Movement.Vector;
                Point vector1 = routenode.Movement.Vector;
                Line wline0 = new Line();
                Line wline1 = new Line();
                wline0.E = crosspoint.S;
                wline1.S = crosspoint.S;
                // wline0 runs from the end of line0 farther from the crossing up to the crossing.
                // For line0 from (0,0,0) to (10,0,0) crossing at (12,0,0), S is 12 away and E is 2
                // away, so wline0 starts at S.
                if (line0.S.Distance(crosspoint.S) > line0.E.Distance(crosspoint.S)) { wline0.S = line0.S; }
                else { wline0.S = line0.E; }
                // wline1 runs the other way, from the crossing out to the end of line1 farther
                // from it. The two pieces then describe the path into and out of the joint.
                if (line1.S.Distance(crosspoint.S) > line1.E.Distance(crosspoint.S)) { wline1.E = line1.S; }
                else { wline1.E = line1.E; }

                Point u0 = wline0.Vector;
                Point u1 = wline1.Vector;
                // The angle limit below applies only when ComponentsOfVector of u1 against u0 is
                // under 0.001. Larger values skip straight to the span test.
                if (u1.ComponentsOfVector(u0) < 0.001)
                {
                    // The margin is read from settings with a default of 2.0 and narrows the band
                    // of rejected angles to (0.001, 45 - margin).
                    string keystr = "StaticSettings.Facility.MarginOfError";
                    double margin = Application.Settings.GetDouble(keystr, 2.0);
                    double angle = vector0.Angle(vector1);
                    // The angle is folded into 0..90 so the direction of either vector does not
                    // matter. For example 150 becomes 30, and with a margin of 2.0 it falls in
                    // (0.001, 43) and is rejected. Angles of 0 and 45 pass.
                    if (angle > 90.001) { angle = 180 - angle; }
                    if (angle > 0.001 && angle < 45 - margin)
                    {
                        GC.KeepAlive(this);
                        return false;
                    }
                }
                // The projection parameter places the crossing along line0, with 0 and 1 at its
                // ends. A value outside that range means the crossing lies beyond line0.
                double param1 = line0.GetProjectInterpolater(crosspoint.S);
                if (param1 < 0 || param1 > 1)
                {
                    // A crossing beyond line0 is still accepted when it coincides with one of
                    // line0's end points within IsNear tolerance.
                    if (!line0.S.IsNear(crosspoint.S) && !line0.E.IsNear(crosspoint.S))
                    {
                        GC.KeepAlive(this);
                        return false;
                    }
                }
            }
            else
            {
                //平行なら同一垂直面のみ、直角なら同一垂直線のみ
                if (endnode.Movement.Vector.IsParallel(routenode.Movement.Vector) && (line1.S - line0.S).IsParallel(endnode.Movement.Vector))
                {
                    //何もしない
                }
                else
                {
                    // Pairs that are neither parallel nor lined up along the movement vector are
                    // rejected only when notchflag is set. Without the flag they fall through to
                    // true.
                    if (notchflag)
                    {
                        GC.KeepAlive(this);
                        return false;
                    }
                } 
            }
            // GC.KeepAlive keeps this instance reachable until the result is returned. The same
            // call appears before most returns in this file.
            GC.KeepAlive(this);
            return true;
        }

        [return: MarshalAs(UnmanagedType.U1)]
        private bool IsDumperCrossover(ContainerNode node, ContainerNode routenode)
        {
            // Applies only when both nodes have exactly one connection in total, meaning both are
            // end nodes, and the first node is not a junction. Any other input returns true.
            if (node != null && (node.ParentNodeCount + node.BranchNodeCount == 1) && !node.Movement.IsJunction()
                && routenode != null && (routenode.ParentNodeCount + routenode.BranchNodeCount == 1))
            {
                bool routeflag = false;
                FacilityEntity entity = FindFacilityEntity(node);
                // Only reverse-route duct parts or silencers are examined. Other entities return
                // true.
                if (IsReverseRouteEntity(node) || (entity != null && entity.IsSilencer()))
                {
                    // Walks from the node's first neighbour toward the route nodes on the far
                    // side. At least two entries are needed to derive a direction.
                    List<ContainerNode> upnodelist = node.get_Node(0).GetNodesToRouteNodeOfOtherNodeSide(node);
                    if (upnodelist != null && upnodelist.Count > 1)
                    {
                        Point upvector = new Point();
                        bool hasUpVector = GetRouteNodeVector(upnodelist, ref upvector);

                        Point downvector = new Point();
                        routeflag = false;
                        // When routenode is itself a route, its own movement supplies the
                        // direction: LowerVector when it has no parent, UpperVector otherwise.
                        // Only in the non-route case can routeflag stay false.
                        if (routenode.IsRoute())
                        {
                            routeflag = true;
                            if (routenode.Parent == null) { downvector = routenode.Movement.LowerVector; }
                            else { downvector = routenode.Movement.UpperVector; }
                        }
                        else
                        {
                            List<ContainerNode> downnodelist = routenode.get_Node(0).GetNodesToRouteNodeOfOtherNodeSide(routenode);
                            if (downnodelist != null && downnodelist.Count > 1)
                            {
                                routeflag = GetRouteNodeVector(downnodelist, ref downvector);
                            }
                        }
                        // False is returned only when both directions were obtained and the up
                        // vector nearly equals the negated down vector, so the two runs point
                        // opposite ways. Every other case returns true.
                        Point tmpvec = -downvector;
                        if (upvector.IsNear(tmpvec) && hasUpVector && routeflag)
                        {
                            GC.KeepAlive(this);
                            return false;
                        }
                    }
                }
            }
            return true;
        }

        [return: MarshalAs(UnmanagedType.U1)]
        private bool IsDumperCrossover(ContainerNode node)
        {
            // Two-connection, non-junction variant. Neighbour 0 supplies the up direction and
            // neighbour 1 the down direction, instead of a second node.
            if (node != null && (node.ParentNodeCount + node.BranchNodeCount == 2) && !node.Movement.IsJunction())
            {
                bool routeflag = false;
                FacilityEntity entity = FindFacilityEntity(node);
                if (IsReverseRouteEntity(node) || (entity != null && entity.IsSilencer()))
                {
                    List<ContainerNode> upnodelist = node.get_Node(0).GetNodesToRouteNodeOfOtherNodeSide(node);
                    List<ContainerNode> downnodelist = node.get_Node(1).GetNodesToRouteNodeOfOtherNodeSide(node);
                    // Both walks must reach at least two nodes, otherwise the method returns true
                    // without comparing directions.
                    if (upnodelist != null && upnodelist.Count > 1 && downnodelist != null && downnodelist.Count > 1)
                    {
                        Point upvector = new Point();
                        bool hasUpVector = GetRouteNodeVector(upnodelist, ref upvector);

                        Point downvector = new Point();
                        routeflag = GetRouteNodeVector(downnodelist, ref downvector);

                        Point tmpvec = -downvector;
                        // Same opposed-direction test as the two-node overload, again returning
                        // false when it holds.
                        if (upvector.IsNear(tmpvec) && hasUpVector && routeflag)
                        {
                            GC.KeepAlive(this);
                            return false;
                        }
                    }
                }
            }
            return true;
        }

        [return: MarshalAs(UnmanagedType.U1)]
        private bool IsInversionCrossover(ContainerNode node)
        {
            // Considers only non-junction nodes with exactly two connections, one walk per
            // neighbour. Anything else returns false.
            if (node != null && (node.ParentNodeCount + node.BranchNodeCount == 2) && !node.Movement.IsJunction())
            {
                List<ContainerNode> upnodelist = node.get_Node(0).GetNodesToRouteNodeOfOtherNodeSide(node);
                List<ContainerNode> downnodelist = node.get_Node(1).GetNodesToRouteNodeOfOtherNodeSide(node);
                if (upnodelist != null && upnodelist.Count > 1 && downnodelist != null && downnodelist.Count > 1)
                {
                    int insertcnt1 = downnodelist.Count - 1;
                    int insertcnt2 = upnodelist.Count - 1;
                    
                    // The direction test runs only when the last nodes of the two walks differ in
                    // IsInversion, meaning one side is inverted and the other is not.
                    if (downnodelist[insertcnt1].Movement.IsInversion() != upnodelist[insertcnt2].Movement.IsInversion())
                    {
                        Point upvector = new Point();
                        bool hasUpVector = GetRouteNodeVector(upnodelist, ref upvector);

                        Point downvector = new Point();
                        bool hasDownVector = GetRouteNodeVector(downnodelist, ref downvector);

                        Point tmpvec = -downvector;
                        // True requires both directions to be found and to be opposite within
                        // IsNear tolerance. Every other case is false, the reverse convention of
                        // IsDumperCrossover.
                        if (upvector.IsNear(tmpvec) && hasUpVector && hasDownVector)
                        {
                            GC.KeepAlive(this);
                            return true;
                        }
                    }
                }
            }
            return false;
        }

        [return: MarshalAs(UnmanagedType.U1)]
        private bool IsSetBackOffEntity(ContainerNode node, Viewport viewport, ref FacilityEntity facilityEntity)
        {
            // Outside PlanMode, or with a null node, this always returns false.
            if (Application.PlanMode && node != null)
            {
                // facilityEntity works as a caller-owned cache: it is looked up again only when
                // empty or when its ID differs from the node's ID. The caller can reuse the found
                // entity after the call.
                if (facilityEntity == null || facilityEntity.ID != node.ID) { facilityEntity = FindFacilityEntity(node); }
                // The entity must be single for the given viewport's ID. Only cube-cylinder
                // hoppers, hoppers and circle hoppers count.
                if (facilityEntity != null && viewport != null && facilityEntity.IsSingle(viewport.ID))
                {
                    if (facilityEntity.IsCubeCylinderHopper() || facilityEntity.IsHopper() || facilityEntity.IsCircleHopper())
                    {
                        GC.KeepAlive(this);
                        return true;
                    }
                }
            }
            return false;
        }

        [return: MarshalAs(UnmanagedType.U1)]
        private bool IsReverseRouteEntity(FacilityEntity facilityEntity)
        {
            if (facilityEntity == null) { return false; }
            // Only DuctParts can be reverse-route entities. Any other entity type, or null, yields
            // false.
            DuctParts entity = facilityEntity as DuctParts;
            if (entity == null) { return false; }
            bool isReverse = entity.IsReverseRouteEntity();
            GC.KeepAlive(this);
            return isReverse;
        }

        [return: MarshalAs(UnmanagedType.U1)]
        private bool IsReverseRouteEntity(ContainerNode node, ref FacilityEntity facilityEntity)
        {
            if (node == null) { return false; }
            // Same ID-matched caching as IsSetBackOffEntity, so repeated calls for one node look
            // the entity up only once.
            if (facilityEntity == null || facilityEntity.ID != node.ID) { facilityEntity = FindFacilityEntity(node); }
            return IsReverseRouteEntity(facilityEntity);
        }

        [return: MarshalAs(UnmanagedType.U1)]
        private bool IsReverseRouteEntity(ContainerNode node)
        {
            // Convenience overload that starts with an empty cache, so it always performs a fresh
            // lookup.
            FacilityEntity entity = null;
            return IsReverseRouteEntity(node, ref entity);
        }

        [return: MarshalAs(UnmanagedType.U1)]
        private bool IsInversionContainsReverseRouteEntity(ContainerNode routenode)
        {
            // Only route nodes are tested. Non-route or null input returns false.
            if (routenode != null && routenode.Movement.IsRoute())
            {
                ContainerNode nodeu = routenode.GetMainNodeOfParentSide();
                ContainerNode noded = routenode.GetMainNodeOfBranchSide();

                //集塵は除く
                if (IsPolyHeaderParts(nodeu) && IsPolyHeaderParts(noded)) { return false;  }

                // The route's line, extended through wedge nodes, is the starting span before its
                // ends are adjusted.
                Line expandLine = routenode.GetLineByExpandWedgeNode();
                Point p;
                // Each end is passed with the main node on its side to
                // GetReverseRouteEntityOrignPoint, and the point returned replaces that end.
                p = GetReverseRouteEntityOrignPoint(nodeu, expandLine.S);
                expandLine.S = p;
                p = GetReverseRouteEntityOrignPoint(noded, expandLine.E);
                expandLine.E = p;
                // Both adjusted ends are then projected back onto the route's own line, so the
                // inversion test compares points on that line.
                p = routenode.Movement.GetOnLinePoint(expandLine.S);
                expandLine.S = p;
                p = routenode.Movement.GetOnLinePoint(expandLine.E);
                expandLine.E = p;

                // True only when the movement reports inversion between the adjusted E and S
                // points and the adjusted span is longer than the 0.02 zero tolerance.
                if (routenode.Movement.IsInversion(expandLine.E, expandLine.S)
                    && !Calc.IsNearZero(expandLine.Length(), 0.02))
                {
                    GC.KeepAlive(this);
                    return true;
                }
                return false;
            }
            GC.KeepAlive(this);
            return false;
        }

        [return: MarshalAs(UnmanagedType.U1)]
        private bool IsMatchPortNoForShapeType(ContainerNode node, ContainerNode routenode)
        {
            if (node != null && routenode != null)
            {
                // The check works on the main node that owns this node, not on the node passed in.
                ContainerNode thisnode = node.GetMainNode();
                // Parts that cannot change shape always count as matching. So does a port number
                // below 1 (no port toward routenode), and so does a null argument.
                if (!thisnode.Movement.CanChangeParts())
                {
                    GC.KeepAlive(this);
                    return true;
                }
                // The port is the main node's port on the side facing routenode. It is narrowed to
                // short before the shape-type match.
                short portno = (short)thisnode.GetMainNodePortNoOfNodeSide(routenode);
                if (portno < 1)
                {
                    GC.KeepAlive(this);
                    return true;
                }
                bool isMatch = thisnode.IsMatchPortNoForShapeType(portno);
                GC.KeepAlive(this);
                return isMatch;
            }
            return true;
        }

        [return: MarshalAs(UnmanagedType.U1)]
        private bool IsLapOverRoute(ContainerNode node0, ContainerNode node1, List<ContainerNode> deleteroutenode, bool deleteDistance)
        {
            // Two end nodes (one connection each) can never overlap.
            if ((node0.ParentNodeCount + node0.BranchNodeCount == 1 && node1.ParentNodeCount + node1.BranchNodeCount == 1))
            {
                GC.KeepAlive(this);
                return false;
            }

            // Both nodes must allow part changes, otherwise the result is false at the end of the
            // method.
            if (node0.Movement.CanChangeParts() && node1.Movement.CanChangeParts())
            {
                ContainerNode deleteroutenode1 = null;
                // Among routes to be deleted that are adjacent to node0, any non-straight one
                // rejects the overlap. Otherwise the last adjacent straight one is kept as
                // deleteroutenode1.
                for (int i = 0; i < deleteroutenode.Count; i++)
                {
                    if (deleteroutenode[i].Movement.IsRoute() && node0.IsBranchOrParentSide(deleteroutenode[i]))
                    {
                        if (!deleteroutenode[i].Movement.IsStraight()) { return false; }
                        deleteroutenode1 = deleteroutenode[i];
                    }
                }

                // GetExpandOrignPoint gives the span between the two nodes' origin points with the
                // deleted route taken into account. A span under 0.02 means the nodes coincide.
                Line expandLine = GetExpandOrignPoint(node0, node1, deleteroutenode1);
                if (Calc.IsNearZero(expandLine.Length(), 0.02))
                {
                    if (!IsReverseRouteEntity(node0) && !IsReverseRouteEntity(node1))
                    {
                        // For coincident nodes with no reverse-route entity, an end node with ID 0
                        // overlaps only when the other node also has ID 0 and is not a proxy. The
                        // next block checks the same rule with the roles swapped.
                        if (node0.ParentNodeCount + node0.BranchNodeCount == 1 && node0.ID == 0)
                        {
                            if (!(node1.ID == 0 && !node1.Movement.IsProxy()))
                            {
                                GC.KeepAlive(this);
                                return false;
                            }
                        }
                        if (node1.ParentNodeCount + node1.BranchNodeCount == 1 && node1.ID == 0)
                        {
                            if (!(node0.ID == 0 && !node0.Movement.IsProxy()))
                            {
                                GC.KeepAlive(this);
                                return false;
                            }
                        }
                    }

                    // A coincident free-joint node does not overlap a node that appears among its
                    // joint-with-cleanout nodes.
                    if (IsFreeJointEntity(node0))
                    {
                        List<ContainerNode> joints = GetJointwithCleanoutNodes(node0, Database, false);
                        if (joints != null && joints.Contains(node1))
                        {
                            GC.KeepAlive(this);
                            return false;
                        }
                    }
                    return true;
                }

                // Once the nodes are apart, an end node on either side rules out overlap.
                if ((node0.ParentNodeCount + node0.BranchNodeCount == 1 || node1.ParentNodeCount + node1.BranchNodeCount == 1))
                {
                    GC.KeepAlive(this);
                    return false;
                }

                // Non-wedge pairs are judged by comparing chained items. A pair with a wedge node
                // is handed to CanDeleteWedgeNode instead.
                if (!node0.IsWedgeNode() && !node1.IsWedgeNode())
                {
                    // IsCrankRoute receives the deletion list by ref. Its result chooses between
                    // the crank and the straight overlap tests below.
                    bool isCrank = IsCrankRoute(node0, deleteroutenode1, ref deleteroutenode, 0);
                    // The reference route is searched in this order: node0 parent side, node1
                    // parent side, node0 branch 0, node1 branch 0. A candidate is skipped when it
                    // is null or scheduled for deletion, and insertnode is always the node
                    // opposite the one that supplied it.
                    ContainerNode insertnode = node1;
                    ContainerNode routenode = node0.GetRouteNodeOfParentSide();
                    if (routenode == null || deleteroutenode.Contains(routenode))
                    {
                        insertnode = node0;
                        routenode = node1.GetRouteNodeOfParentSide();
                    }
                    if (routenode == null || deleteroutenode.Contains(routenode))
                    {
                        insertnode = node1;
                        routenode = node0.GetRouteNodeOfBranchSide(0);
                    }
                    if (routenode == null || deleteroutenode.Contains(routenode))
                    {
                        insertnode = node0;
                        routenode = node1.GetRouteNodeOfBranchSide(0);
                    }

                    // With no usable reference route there is nothing to conflict with, so the
                    // nodes count as overlapping.
                    if (routenode == null)
                    {
                        GC.KeepAlive(this);
                        return true;
                    }
                    ChainedItem routeitem = GetChainedItem(routenode);
                    if (routeitem == null)
                    {
                        return false;
                    }
                    List<ContainerNode> deletetarget = new List<ContainerNode>();
                    List<ContainerNode> deleteitem = new List<ContainerNode>();
                    // Every surviving route connected to insertnode is classed as either
                    // overlapping the reference route (deletetarget) or not (deleteitem).
                    for (int i = 0; i < insertnode.ParentNodeCount + insertnode.BranchNodeCount; i++)
                    {
                        ContainerNode sitenode = insertnode.GetRouteNode(i);
                        if (sitenode != null && !deleteroutenode.Contains(sitenode))
                        {
                            ChainedItem siteitem = GetChainedItem(sitenode);
                            if (siteitem != null)
                            {
                                bool isDeleteTarget = false;
                                // Rectangular ducts running parallel get stricter shape tests. All
                                // other pairs use the plain part overlap test.
                                if ((routeitem.Size.IsRectDuctCategory() || siteitem.Size.IsRectDuctCategory()) && routeitem.Vector.IsParallel(siteitem.Vector))
                                {
                                    int count = node0.ParentNodeCount + node0.BranchNodeCount;
                                    // Four connections in total across both nodes, without
                                    // deleteDistance, selects the shape tests. These run only for
                                    // crank routes; otherwise isDeleteTarget stays false.
                                    if ((node1.ParentNodeCount + node1.BranchNodeCount) + count == 4 && !deleteDistance)
                                    {
                                        if (isCrank)
                                        {
                                            if (Application.PlanMode) { isDeleteTarget = routeitem.IsLapOver_Plan(siteitem); }
                                            else
                                            {
                                                // In non-plan mode, sizes that are equal under the
                                                // document's size table use the S-curve test, and
                                                // unequal sizes use the hopper test. Both are
                                                // limited by the maximum duct joint length at node0.
                                                double maxlength = GetDuctJointMaximumLength(node0);
                                                if (routeitem.Size.IsEquals(siteitem.Size, Size.GetSizeTable(DocumentSettings)))
                                                { isDeleteTarget = routeitem.IsShapeOk_Scurve(siteitem, 0, maxlength); }
                                                else
                                                { isDeleteTarget = routeitem.IsShapeOk_Hopper(siteitem, maxlength); }
                                            }
                                        }
                                    }
                                    else
                                    {
                                        if (isCrank) { isDeleteTarget = routeitem.IsLapOver_Part(siteitem, 0); }
                                        else
                                        {
                                            // For non-crank routes the overlap is measured along
                                            // the direction of the straight route being deleted.
                                            Point vector = deleteroutenode1.Movement.Vector;
                                            isDeleteTarget = routeitem.IsLapOver_Part(siteitem, 0, true, vector);
                                        }
                                    }
                                }
                                else
                                {
                                    if (isCrank) { isDeleteTarget = routeitem.IsLapOver_Part(siteitem, 0); }
                                    else
                                    {
                                        Point vector = deleteroutenode1.Movement.Vector;
                                        isDeleteTarget = routeitem.IsLapOver_Part(siteitem, 0, true, vector);
                                    }
                                }
                                if (isDeleteTarget) { deletetarget.Add(sitenode); }
                                else { deleteitem.Add(sitenode); }
                            }
                        }
                    }

                    // True only when at least one route overlaps and none fails to. A single
                    // non-overlapping route rejects the whole pair.
                    if (deletetarget == null || deletetarget.Count == 0)
                    {
                        GC.KeepAlive(this);
                        return false;
                    }

                    if (deleteitem != null && deleteitem.Count > 0)
                    {
                        GC.KeepAlive(this);
                        return false;
                    }

                    GC.KeepAlive(this);
                    return true;
                }

                GC.KeepAlive(this);
                return CanDeleteWedgeNode(node0, node1, deleteroutenode1);
            }

            GC.KeepAlive(this);
            return false;
        }

        [return: MarshalAs(UnmanagedType.U1)]
        private bool IsCorrectionSlopeNode(ContainerNode node, Point move_vector, Viewport viewport)
        {
            // Route nodes never take a slope correction.
            if (node == null || node.Movement.IsRoute())
            {
                GC.KeepAlive(this);
                return false;
            }

            // Because && binds before ||, the node qualifies either by being able to change parts
            // and turn, or by having a cell entity.
            if (node.Movement.CanChangeParts() && node.Movement.CanTurn() || GetCellEntity(node) != null)
            {
                // Wedge nodes fall through to false.
                if (!node.IsWedgeNode())
                {
                    int count = 0;
                    for (int i = 0; i < (node.ParentNodeCount + node.BranchNodeCount); i++)
                    {
                        List<ContainerNode> nodelist = node.get_Node(i).GetNodesToRouteNodeOfOtherNodeSide(node);
                        if (nodelist != null && nodelist.Count > 1)
                        {
                            if (viewport != null)
                            {
                                // With a viewport, routes whose direction is parallel to the move
                                // vector after the view transform are counted. If every connection
                                // is parallel in the view, the node is rejected.
                                Point vector = nodelist[nodelist.Count - 1].Movement.Vector * viewport.TransformMatrix;
                                Point ptVector = move_vector * viewport.TransformMatrix;
                                if (vector.IsParallel(ptVector)) { count++; }
                            }

                            // For a route not parallel to the move vector, the walk continues past
                            // it to the next main node, because that node must also be able to
                            // bend.
                            if (!nodelist[nodelist.Count - 1].Movement.Vector.IsParallel(move_vector))
                            {
                                int count0 = nodelist.Count - 2;
                                int count1 = nodelist.Count - 1;
                                nodelist = nodelist[count1].GetNodesToMainNodeOfOtherNodeSide(nodelist[count0]);
                                if (nodelist != null && nodelist.Count > 1)
                                {
                                    // The far main node must be able to change parts and turn, or
                                    // else carry a cell entity. Otherwise the correction is
                                    // refused.
                                    if ((!nodelist[nodelist.Count - 1].Movement.CanChangeParts() || !nodelist[nodelist.Count - 1].Movement.CanTurn()) && (GetCellEntity(nodelist[nodelist.Count - 1]) == null))
                                    {
                                        GC.KeepAlive(this);
                                        return false;
                                    }

                                    // A flexible-shape start reaching a far node that is not a
                                    // bend node also refuses the correction.
                                    if (nodelist[0].Movement.IsShapeFlexible() && !nodelist[nodelist.Count - 1].IsBendNode())
                                    {
                                        GC.KeepAlive(this);
                                        return false;
                                    }
                                }
                            }
                        }
                    }

                    if (count == (node.ParentNodeCount + node.BranchNodeCount))
                    {
                        GC.KeepAlive(this);
                        return false;
                    }
                    return true;
                }
            }
            return false;
        }

        [return: MarshalAs(UnmanagedType.U1)]
        private bool IsShapeScurveOrHopper(ContainerNode routeNode1, ContainerNode routeNode2)
        {
            if (routeNode2 != null && routeNode1 != null)
            {
                Point p2 = routeNode2.Movement.Vector;
                Point p1 = routeNode1.Movement.Vector;
                // Non-parallel routes are never an S-curve or hopper.
                if (!p1.IsParallel(p2))
                {
                    GC.KeepAlive(this);
                    return false;
                }
                // Once parallel, a rectangular-duct size on either route is enough for true.
                // Missing items or sizes give false.
                ChainedItem chainedItem = GetChainedItem(routeNode1);
                if (chainedItem != null)
                {
                    Size size = chainedItem.Size;
                    if (size != null && size.IsRectDuctCategory())
                    {
                        GC.KeepAlive(this);
                        return true;
                    }
                }
                chainedItem = GetChainedItem(routeNode2);
                if (chainedItem != null)
                {
                    Size size2 = chainedItem.Size;
                    if (size2 != null && size2.IsRectDuctCategory())
                    {
                        GC.KeepAlive(this);
                        return true;
                    }
                }
                return false;
            }
            return false;
        }

        [return: MarshalAs(UnmanagedType.U1)]
        private bool IsShapeScurveOrHopper(ContainerNode node)
        {
            // Only non-route nodes with exactly two connections are tested, using the first two
            // route nodes of their main node.
            if ((node.ParentNodeCount + node.BranchNodeCount == 2) && !node.IsRoute())
            {
                ContainerNode main = node.GetMainNode();
                bool isScurveOrHopper = IsShapeScurveOrHopper(main.GetRouteNode(0), main.GetRouteNode(1));
                GC.KeepAlive(this);
                return isScurveOrHopper;
            }
            GC.KeepAlive(this);
            return false;
        }

        [return: MarshalAs(UnmanagedType.U1)]
        private bool IsNearChainedItem(List<ContainerNode> list)
        {
            if (list != null && (list.Count >= 2))
            {
                int indexstart = 0;
                int indexend = 0;
                // indexstart becomes the first route index found after position 0 and indexend the
                // last route index. For the order main, route, main, route, main they are 1 and 3.
                for (int i = 0; i < list.Count; i++)
                {
                    if (list[i].Movement.IsRoute())
                    {
                        if (indexstart == 0) { indexstart = i; }
                        indexend = i;
                    }
                }

                //parent
                for (int i = indexstart + 1; i < indexend - 1; i++)
                {
                    // Routes and None entries are skipped. Any other entry reached before indexend
                    // - 1 makes the list fail.
                    while (list[i].Movement.IsRoute() || list[i].IsNone())
                    {
                        i++;
                        if (i >= indexend - 1) { break; }
                    }
                    if (!(i >= indexend - 1)){
                        GC.KeepAlive(this);
                        return false;
                    }
                }
                // child
                if (indexstart < list.Count)
                {
                    int i = indexstart;
                    ContainerNode ext1 = null;
                    ContainerNode ext2 = null;
                    ContainerNode node;
                    ChainedItem item0;
                    ChainedItem item1;
                    ChainedItem item2;
                    ChainedItem item3;
                    long istart = indexstart;
                    long iend = indexend;
                    // Checks the joint at each selected position: the chained item of the previous
                    // node toward the current one supplies point0, falling back to the previous
                    // node's origin.
                    while (true)
                    {
                        ext1 = null;
                        ext2 = null;
                        node = list[i];
                        if (i > 0) { ext1 = list[i-1]; }
                        if (i < list.Count - 1) { ext2 = list[i + 1]; }
                        if (node != null && ext1 != null)
                        {
                            if (ext2 == null) { ext2 = node.GetNodeToBranchingNodeOfOtherNodeSide(ext1); }
                            // Without a next entry in the list, the node on the far side of the
                            // branching node stands in. If there is none, the check fails.
                            if (ext2 == null) { return false; }

                            {//ext1 - nodeの接続を確認
                                Point point0 = ext1.Movement.OrignPoint;
                                item2 = GetChainedItem(ext1, node);
                                if (item2 != null) { point0 = item2.Point; }

                                item0 = GetChainedItem(node, ext1);
                                if (item0 != null)
                                {
                                    Point projectpoint = item0.Project(point0);
                                    // The connection holds when point0, projected onto the current
                                    // node's item toward the previous node, lands on that item's
                                    // point. The same test is then repeated against the next node.
                                    if (projectpoint.IsNear(item0.Point))
                                    {
                                        {//node - ext2の接続を確認
                                            point0 = ext2.Movement.OrignPoint;
                                            item3 = GetChainedItem(ext2, node);
                                            if (item3 != null) { point0 = item3.Point; }

                                            item1 = GetChainedItem(node, ext2);
                                            if (item1 != null)
                                            {
                                                //point0の確認
                                                projectpoint = item1.Project(point0);
                                                if (projectpoint.IsNear(item1.Point))
                                                {
                                                    // A question part that carries the new-entity flag
                                                    // as the previous node rejects the list.
                                                    if (IsQuestionParts(ext1) && ext1.IsOnNewEntityFlag()) return false;
                                                    // After indexstart passes, the loop jumps once to
                                                    // indexend and stops after that. So at most two
                                                    // positions, the first and last route, are checked.
                                                    if (indexend == 0 ||
                                                        istart == iend ||
                                                        i == indexend) break;
                                                    if (i < indexend) i = indexend;
                                                    else break;
                                                }
                                                else return false;
                                            }
                                            else return false;
                                        }
                                    }
                                    else return false;
                                }
                                else return false;
                            }

                        }
                        else return false;
                    }

                }

                GC.KeepAlive(this);
                return true;
            }
            GC.KeepAlive(this);
            return false;
        }

        /// <summary>
        /// 連続し選択されたの節点かどうか
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        private bool IsContinuumNode(ContainerNode thisNode)
        {
            // Compares ShapeType with the literals S and C.
            string str = "S";

            // An S shape counts only when its port numbers match its shape type. An S shape that
            // does not match falls through and ends as false.
            if (thisNode.ShapeType == str)
            {
                if (thisNode.IsMatchPortNoForShapeType())
                {
                    GC.KeepAlive(this);
                    return true;
                }
            }
            string c = "C";
            // A C shape returns whether its ports match. Every other shape type is false.
            if (thisNode.ShapeType == c)
            {
                if (!thisNode.IsMatchPortNoForShapeType())
                {
                    GC.KeepAlive(this);
                    return false;
                }
                return true;
            }
            return false;
        }

        /// <summary>
        /// ルートの始点周りがゼロ長さかいなか判定する
        /// </summary>
        /// <param name="thisNode">判定対象節点</param>
        /// <returns>true:ゼロ false:ゼロでない</returns>
        [return: MarshalAs(UnmanagedType.U1)]
        private bool IsZeroRoute(ContainerNode thisNode)
        {
            // Only route nodes with a facility entity are considered.
            if (thisNode != null && thisNode.Movement.IsRoute())
            {
                FacilityEntity entity = FindFacilityEntity(thisNode);
                // True when the entity is not a display primitive and has chained items whose
                // connect type is not bend.
                if (entity != null && !entity.IsDisplayPrimitive())
                {
                    if (entity.ChainedItems != null && !entity.ChainedItems.IsBendConnectType())
                    {
                        GC.KeepAlive(this);
                        return true;
                    }
                }
            }
            return false;
        }

        [return: MarshalAs(UnmanagedType.U1)]
        private bool IsEdgeCapeMoveRoute(ContainerNode routeNode)
        {
            List<ContainerNode> afterNodes;
            List<ContainerNode> beforeNodes = null;
            afterNodes = null;
            // Only the bool from GetEdgeCapeMoveNodes is kept. The before and after node lists it
            // fills are discarded.
            return (GetEdgeCapeMoveNodes(routeNode, ref beforeNodes, ref afterNodes));
        }

        [return: MarshalAs(UnmanagedType.U1)]
        private bool IsConnectJunctionNode(List<ContainerNode> list)
        {
            // The list must start at a non-route node and end at a non-display route, with at
            // least two entries.
            if (list != null && list.Count > 1 && (!list[0].Movement.IsRoute()) && IsNonDisplayRoute(list[list.Count - 1]))
            {
                int count0 = list.Count - 2;
                int count1 = list.Count - 1;
                // Continues the walk past the final route to the main node on its far side.
                List<ContainerNode> nodelist = list[count1].GetNodesToMainNodeOfOtherNodeSide(list[count0]);

                if (nodelist != null && nodelist.Count > 1)
                {
                    int count2 = nodelist.Count - 1;
                    // When that far node and list[0] form a junction pair, the far walk is
                    // appended to the caller's list in place, minus its first entry.
                    if (IsConnectJunctionType(nodelist[count2], list[0]))
                    {
                        nodelist.RemoveAt(0);
                        list.AddRange(nodelist);
                        GC.KeepAlive(this);
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// 節点nodeのグラフィック表示データでの位置を記憶したリストを返す
        /// </summary>
        /// <param name="node">節点</param>
        /// <param name="outlist">位置情報リスト</param>
        /// <returns>真偽(リストはｶﾞ空ならfalseを返す)</returns>
        [return: MarshalAs(UnmanagedType.U1)]
        private bool IsConnectJunctionNode(ContainerNode node, ref List<ContainerNode> outlist)
        {
            // outlist is cleared first, so it is null on a false result.
            outlist = null;

            if (node != null && !node.Movement.IsRoute())
            {
                List<ContainerNode> list;
                for (int i = 0; i < (node.ParentNodeCount + node.BranchNodeCount); i++)
                {
                    // Each connection of the node gets its own walk toward a route node.
                    list = node.GetNodesToRouteNode(i);
                    // Only walks that joined a junction, and so now hold more than two entries,
                    // are candidates.
                    if (IsConnectJunctionNode(list) && list!=null && list.Count > 2)
                    {
                        if (outlist != null && outlist.Count > 0)
                        {
                            int count0;
                            int count1;
                            // A later candidate replaces the current one only when the current
                            // candidate's last pair has a negative port number and the new one's
                            // last pair has a positive one. Otherwise the first candidate is kept.
                            if ((outlist[outlist.Count - 1].GetPortNo(outlist[outlist.Count - 2]) < 0))
                            {
                                count0 = list.Count - 2;
                                count1 = list.Count - 1;
                                if ((list[count1].GetPortNo(list[count0]) > 0)) { outlist = list; }
                            }
                        }
                        else { outlist = list; }
                    }
                }
            }
            if (outlist != null && outlist.Count > 0)
            {
                return true;
            }
            GC.KeepAlive(this);
            return false;
        }

        [return: MarshalAs(UnmanagedType.U1)]
        private bool IsConnectJunctionNode(ContainerNode node)
        {
            List<ContainerNode> list = null;
            // Overload that discards the found walk and keeps only the result.
            return (IsConnectJunctionNode(node, ref list));
        }

        /// <summary>
        /// node0とnode1が継合可能なJunction形状の組合せかどうか
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        private bool IsConnectJunctionType(ContainerNode node0, ContainerNode node1)
        {
            if (node0 != null && node1 != null)
            {
                // Exactly one of the two nodes must be a junction, and the other must have shape
                // S. The order of the arguments does not matter.
                if (node0.Movement.IsJunction())
                {
                    if (!node1.Movement.IsJunction() && node1.IsShapeS())
                    {
                        GC.KeepAlive(this);
                        return true;
                    }
                }
                else if (node1.Movement.IsJunction() && node0.IsShapeS())
                {
                    GC.KeepAlive(this);
                    return true;
                }
            }
            return false;
        }

        #endregion
    }
}
