/*
 * Two private methods build the node structure that joins the route held in prm1 to the route held
 * in prm2, and pick the layout by comparing info.Type against fixed type strings.
 * RutCnt_ConnectOPlane handles Type1 to Type7, and RutCnt_ConnectOHeight handles Type1 to Type26,
 * which adds S-curve, 45-degree elbow and union layouts. Each branch places new nodes at positions
 * taken from the points array with CreateNode, DivideNode and FindNearNode. It then joins them
 * with ConnectContainerToNode or AddBranch and returns the resulting node. Both methods assign to
 * the edgeNode and routeNode fields of prm1 and prm2 as they go, and some branches overwrite
 * entries of points. A type string that matches no branch returns null.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Windows.Forms;
using ValleLia;
using static ValleLia.Application;
using ValleLia.Databases;
using ValleLia.Forms;
using ValleLia.Forms.Controls;
using ValleLia.Shading;
using ValleLia.Math;
using ValleLia.Primitives;
using ValleLia.Tools;
using Point = ValleLia.Math.Point;
using Plane = ValleLia.Math.Plane;

namespace ValleLia.Entities.Facility {
    public partial class Container : SystemEntity, IMove, IFireCompartmentRoute {

        #region RutCnt_ConnectOPlane
        /// <summary>
        /// Connects the two routes for the plane-type cases. It returns the node produced by the
        /// chosen branch. It returns null when info.Type matches nothing or when the branch's
        /// precondition on the target node fails.
        /// </summary>
        private ContainerNode RutCnt_ConnectOPlane(Plane plane, RouteConnectInfo info, RutCntParameter prm1,
                                                    RutCntParameter prm2, Point[] points, bool revBase) {

            ContainerNode c;

            // Starting from null makes every unmatched type, and every failed guard in Type4 and
            // Type6, return null.
            c = null;

            // Type1 sets the horizontal bendrack path on prm1's edge node and extends that edge to
            // points[3]. The new node then hangs as a branch under prm2.routeNode. Nodes around
            // routeNode are flagged for remake only after the branch is attached.
            if (info.Type == "Type1") {
                RutCnt_SetBendrackPath( RutCnt_Types.Horizontal , info , prm1.edgeNode );
                c = CreateNode( prm1.edgeNode , points[3] );
                prm2.routeNode.AddBranch( c );
                prm2.routeNode.SetRemakeFlag_AroundNode( prm2.routeNode.Flag );
            } else if (info.Type == "Type2") {
                c = CreateNode( prm1.edgeNode , points[3] );
                // The two duct groups get one parts name for the end node's work path, and every
                // other group gets the other. RutCnt_ConnectOHeight Type5 tests only Duct.Spiral.
                if ( info.GroupId == "Duct.Spiral" || info.GroupId == "Duct.ShapeFlexibleDuct" ) {
                    c.SetWorkPath( RutCnt_GetPartsPath( prm2.edgeNode , "ドン付け(角丸ホッパー)" ) );
                } else {
                    c.SetWorkPath( RutCnt_GetPartsPath( prm2.edgeNode , "ドン付け(ホッパー)" ) );
                }
                prm2.routeNode.AddBranch( c );
                prm2.routeNode.SetRemakeFlag_AroundNode( prm2.routeNode.Flag );
            } else if (info.Type == "Type3") {
                // Type3 splits prm2's route at points[1] first, so RutCnt_ConnectShapeFlexible has
                // an edge node to join to.
                prm2.edgeNode = DivideNode( prm2.routeNode , points[1] );
                c = RutCnt_ConnectShapeFlexible( plane , info , prm1 , prm2 , true , true , points , revBase );
                // If the flexible connection returns null, prm1's edge is extended to points[3].
                // The new node becomes prm1.edgeNode, and it is joined to the split node with
                // points[1] given for both ends.
                if ( c == null ) {
                    RutCnt_SetBendrackPath( RutCnt_Types.Horizontal , info , prm1.edgeNode );
                    ContainerNode t = CreateNode( prm1.edgeNode , points[3] );
                    prm1.edgeNode = t;
                    c = ConnectContainerToNode( t , points[1] , prm2.edgeNode , points[1] );
                }
            } else if (info.Type == "Type4") {
                // Type4 prefers the prm2 route node near points[5]. It falls back to the node near
                // points[4] when the first candidate is missing, is a route node, has more than
                // one parent and branch link in total, or when points[4] is near points[1].
                ContainerNode t = FindNearNode( prm2.routeNode , points[5] );
                prm2.edgeNode = t;
                // The candidate is written into prm2.edgeNode before this test, so prm2.edgeNode
                // keeps whichever node was found, even if it is then rejected.
                if ( t == null || t.Movement.IsRoute() || t.ParentNodeCount + t.BranchNodeCount > 1 || points[ 4 ].IsNear( points[ 1 ] ) ) {
                    prm2.edgeNode = FindNearNode( prm2.routeNode , points[ 4 ] );
                }
                t = prm2.edgeNode;
                // A connection is made only when the final candidate is a non-route node with at
                // most one link. Otherwise c stays null.
                if ( t != null && !t.Movement.IsRoute() && t.ParentNodeCount + t.BranchNodeCount <= 1 ){
                    RutCnt_SetBendrackPath( RutCnt_Types.Horizontal , info , prm1.edgeNode );
                    RutCnt_SetBendrackPath( RutCnt_Types.Horizontal , info , prm2.edgeNode );
                    c = ConnectContainerToNode( prm1.edgeNode , points[ 0 ] , prm2.edgeNode , points[ 1 ] );
                }
            } else if (info.Type == "Type5") {
                // Type5 shifts points[1] by the vector from RutCnt_GetParallelVector scaled by the
                // points[0]-points[3] distance. For example, a returned vector of (1,0,0) and a
                // distance of 300 gives point1 = points[1] + (300,0,0).
                double distance1 = points[0].Distance(points[3]);
                Point movement1 = RutCnt_GetParallelVector(points[0], prm1, prm2) * distance1;
                Point point1 = points[1] + movement1;
                // The split is made on prm2.edgeNode at the shifted point, and the connection is
                // drawn from points[0] to that point.
                c = DivideNode( prm2.edgeNode , point1 );
                ContainerNode t1 = ConnectContainerToNode(prm1.edgeNode, points[0], c, point1);
                // Route attributes from prm1.routeNode are copied only when the connecting node is
                // itself a route node.
                if (t1 != null && t1.Movement.IsRoute()) {
                    NodeAttributeCopy(t1, prm1.routeNode);
                }
            } else if (info.Type == "Type6") {
                // Type6 selects the prm2 node with the same fallback rule as Type4 but without the
                // points[4]/points[1] nearness test. It then connects to the shifted point
                // computed as in Type5.
                ContainerNode t1 = FindNearNode( prm2.routeNode , points[5] );
                prm2.edgeNode = t1;
                if ( t1 == null || t1.Movement.IsRoute() || t1.ParentNodeCount + t1.BranchNodeCount > 1 ) {
                    prm2.edgeNode = FindNearNode( prm2.routeNode , points[ 4 ] );
                }
                t1 = prm2.edgeNode;
                if ( t1 != null && !t1.Movement.IsRoute() && t1.ParentNodeCount + t1.BranchNodeCount <= 1 ){
                    double distance1 = points[0].Distance(points[3]);
                    Point movement1 = RutCnt_GetParallelVector(points[0], prm1, prm2) * distance1;
                    Point point1 = points[1] + movement1;
                    RutCnt_SetBendrackPath( RutCnt_Types.Horizontal , info , prm1.edgeNode );
                    RutCnt_SetBendrackPath( RutCnt_Types.Horizontal , info , prm2.edgeNode );
                    c = ConnectContainerToNode( prm1.edgeNode , points[0] , prm2.edgeNode , point1 );
                }
            } else if (info.Type == "Type7") {
                // Type7 overwrites points[0] and points[1] in the caller's array. Both are
                // projections of prm1.point, one onto each line, so the two split points line up
                // with the same source point.
                points[ 0 ] = prm1.line.Project( prm1.point );
                points[ 1 ] = prm2.line.Project( prm1.point );
                prm1.edgeNode = DivideNode( prm1.routeNode , points[ 0 ] );
                ContainerNode t1 = DivideNode( prm2.routeNode , points[ 1 ] );
                prm2.edgeNode = t1;
                ContainerNode t2 = prm1.edgeNode;
                // The join is attempted only when both DivideNode calls returned a node.
                if ( t2 != null && t1 != null ){
                    c = ConnectContainerToNode( t2 , points[ 0 ] , t1 , points[ 1 ] );
                }
            } 

            return c;
        }
        #endregion

        #region RutCnt_ConnectOHeight
        /// <summary>
        /// Connects the two routes for the height-type cases. It returns the node produced by the
        /// chosen branch, or null when info.Type matches nothing or a guard fails.
        /// </summary>
        private ContainerNode RutCnt_ConnectOHeight(Plane plane, RouteConnectInfo info, RutCntParameter prm1,
                                                       RutCntParameter prm2, Point[] points, bool revBase) {
            SettingsProvider settingsProvider;
            ContainerNode work;
            Point pt;

            // A fresh settings object is made on each call. Only the Type20/Type21 branch fills it
            // and hands it to the union node.
            settingsProvider = new SettingsProvider();

            work = null;

            if (info.Type == "Type1") {
                // Type1 builds a two-node chain from prm1's edge, through points[2] and then to
                // points[1]. The last node is attached as a branch of prm2.routeNode, and the
                // nodes around it are flagged for remake.
                work = CreateNode( prm1.edgeNode , points[2] );
                work = CreateNode( work , points[1] );
                prm2.routeNode.AddBranch( work );
                prm2.routeNode.SetRemakeFlag_AroundNode( prm2.routeNode.Flag );
            } else if (info.Type == "Type2") {
				work = CreateNode(prm1.edgeNode, points[2]);
				work = CreateNode(work, points[1]);
				prm2.routeNode.AddBranch(work);
				prm2.routeNode.SetRemakeFlag_AroundNode(prm2.routeNode.Flag);
                // The work path is set on the final chain node after it has been attached. The
                // parts name depends on the same two duct groups as the plane Type2.
                if ( info.GroupId == "Duct.Spiral" || info.GroupId == "Duct.ShapeFlexibleDuct" ) {
                    work.SetWorkPath( RutCnt_GetPartsPath( prm2.edgeNode , "ドン付け(角丸ホッパー)" ) );
                } else {
                    work.SetWorkPath( RutCnt_GetPartsPath( prm2.edgeNode , "ドン付け(ホッパー)" ) );
                }
            } else if (info.Type == "Type3") {
                // If the flexible connection fails, the Type3 fallback raises prm2's split node to
                // points[2]. It copies prm1.routeNode's attributes onto that new node and onto its
                // Node(0). It then joins it to a node extended from prm1's edge at the same point,
                // and fills the elbow between the nodes with RutCnt_ElBetweenNode.
                prm2.edgeNode = DivideNode(prm2.routeNode, points[1]);
                work = RutCnt_ConnectShapeFlexible(plane, info, prm1, prm2, true, true, points, revBase);
                if (work == null) {
                    prm2.edgeNode = CreateNode(prm2.edgeNode, points[2]);
                    RutCnt_SetBendrackPath(RutCnt_Types.None, info, prm1.edgeNode);
                    work = CreateNode(prm1.edgeNode, points[2]);
                    NodeAttributeCopy(prm2.edgeNode, prm1.routeNode);
                    NodeAttributeCopy(prm2.edgeNode.Node(0), prm1.routeNode);
                    work = ConnectContainerToNode(work, points[2], prm2.edgeNode, points[2]);
                    RutCnt_SetBendrackPath(RutCnt_Types.Horizontal, info, work);
                    RutCnt_ElBetweenNode(RutCnt_Types.None, info, prm1, work, prm1.edgeNode, prm1.routeNode);
                }
            } else if (info.Type == "Type4") {
                // Type4 is Type1 with points[3] in place of points[2] as the intermediate
                // position.
                work = CreateNode(prm1.edgeNode, points[3]);
                work = CreateNode(work, points[1]);
                prm2.routeNode.AddBranch(work);
                prm2.routeNode.SetRemakeFlag_AroundNode(prm2.routeNode.Flag);
            } else if (info.Type == "Type5") {
                work = CreateNode(prm1.edgeNode, points[3]);
                work = CreateNode(work, points[1]);
                prm2.routeNode.AddBranch(work);
                prm2.routeNode.SetRemakeFlag_AroundNode(prm2.routeNode.Flag);
                // Here only Duct.Spiral takes the first parts name. Duct.ShapeFlexibleDuct falls
                // to the else branch.
                if ( info.GroupId == "Duct.Spiral" ) {
                    work.SetWorkPath( RutCnt_GetPartsPath( prm2.edgeNode , "ドン付け(角丸ホッパー)" ) );
                } else {
                    work.SetWorkPath( RutCnt_GetPartsPath( prm2.edgeNode , "ドン付け(ホッパー)" ) );
                }
            } else if (info.Type == "Type6") {
                RutCnt_SetBendrackPath( RutCnt_Types.Horizontal , info , prm1.edgeNode );
                prm1.edgeNode = CreateNode( prm1.edgeNode , points[ 3 ] );
                // Type6 extends prm1's edge to points[3] and then repoints prm1.routeNode at
                // Node(0) of the new edge. The later RutCnt_ElBetweenNode call works against this
                // updated route node.
                prm1.routeNode = prm1.edgeNode.Node( 0 );
                RutCnt_SetBendrackPath( RutCnt_Types.None , info , prm1.edgeNode );
                work = CreateNode(prm1.edgeNode, points[1]);
                // prm2's route is split at points[1], and the node built at the same point from
                // prm1's chain is connected to it. The connection result replaces prm2.edgeNode.
                prm2.edgeNode = DivideNode( prm2.routeNode , points[ 1 ] );
                prm2.edgeNode = ConnectContainerToNode(work, points[1], prm2.edgeNode, points[1]);
                RutCnt_ElBetweenNode(RutCnt_Types.None, info, prm1, prm2.edgeNode, prm1.edgeNode, prm1.routeNode);
            } else if (info.Type == "Type7") {
                // Type7 keeps the old prm2 edge node in w1 so its PartsSubSetID survives after
                // prm2.edgeNode is replaced by a new node built from IDs.
                ContainerNode w1 = prm2.edgeNode;
                // p1 and p2 come from Plane.Project with the plane's normal and the midpoint pt.
                // For example, points[0] = (0,0,0) and points[1] = (0,0,1000) give pt = (0,0,500).
                pt = (points[ 0 ] + points[ 1 ]) / 2;
                Point p1 = Plane.Project( points[ 0 ] , plane.Normal , pt );
                ContainerNode c1 = CreateNode( prm1.edgeNode , p1 );
                prm2.edgeNode = CreateNode( prm2.edgeNode.PurposeID , w1.PartsSubSetID , points[ 1 ] );
                // The new prm2 edge node is not split from the route. It is attached as a separate
                // branch, and the remake flags are spread around the route node.
                prm2.routeNode.AddBranch( prm2.edgeNode );
                prm2.routeNode.SetRemakeFlag_AroundNode( prm2.routeNode.Flag );
                pt = (points[ 0 ] + points[ 1 ]) / 2;
                Point p2 = Plane.Project( points[ 1 ] , plane.Normal , pt );
                ContainerNode c2 = CreateNode(prm2.edgeNode, p2);
                // The work size is copied from prm1's route onto c2, so the prm2 side of the
                // S-curve uses prm1's size.
                RutCnt_CopyWorkSize(prm1.routeNode, c2);
                work = RutCnt_ConnectScurve(plane, info, prm1.edgeNode, prm2.edgeNode, c1, c2, points);
            } else if (info.Type == "Type8") {
                pt = (points[ 0 ] + points[ 1 ]) / 2;
                Point p1 = Plane.Project( points[ 0 ] , plane.Normal , pt );
                ContainerNode c1 = CreateNode( prm1.edgeNode , p1 );
                ContainerNode w1 = prm2.edgeNode;
                // Type8 differs from Type7 in setting a work path on the new branch node.
                // RutCnt_GetPartsPath reads the old prm2.edgeNode, because prm2.edgeNode is
                // reassigned only afterwards.
                w1 = CreateNode( prm2.edgeNode.PurposeID , w1.PartsSubSetID , points[ 1 ] );
                prm2.routeNode.AddBranch( w1 );
                prm2.routeNode.SetRemakeFlag_AroundNode( prm2.routeNode.Flag );
                w1.SetWorkPath( RutCnt_GetPartsPath( prm2.edgeNode , "ドン付け(ホッパー)" ) );
                prm2.edgeNode = w1;
                pt = (points[ 0 ] + points[ 1 ]) / 2;
                Point p2 = Plane.Project( points[ 1 ] , plane.Normal , pt );
                ContainerNode c2 = CreateNode(w1, p2);
                RutCnt_CopyWorkSize(prm1.routeNode, c2);
                work = RutCnt_ConnectScurve(plane, info, prm1.edgeNode, prm2.edgeNode, c1, c2, points);
            } else if (info.Type == "Type9") {
                pt = (points[ 0 ] + points[ 1 ]) / 2;
                Point p1 = Plane.Project( points[ 0 ] , plane.Normal , pt );
                ContainerNode c1 = CreateNode( prm1.edgeNode , p1 );
                // Type9 splits prm2's route at points[1] instead of adding a branch. It copies
                // prm1's attributes onto Node(0) of c2, not onto c2.
                prm2.edgeNode = DivideNode( prm2.routeNode , points[ 1 ] );
                pt = (points[ 0 ] + points[ 1 ]) / 2;
                Point p2 = Plane.Project( points[ 1 ] , plane.Normal , pt );
                ContainerNode c2 = CreateNode(prm2.edgeNode, p2);
                NodeAttributeCopy(c2.Node(0), prm1.routeNode);
                work = RutCnt_ConnectScurve(plane, info, prm1.edgeNode, prm2.edgeNode, c1, c2, points);
            } else if (info.Type == "Type10") {
                // Type10 is laid out like Type7, but it sets the horizontal bendrack path on
                // prm1's edge and joins with RutCnt_Connect45Elbow.
                ContainerNode w1 = prm2.edgeNode;
                pt = (points[ 0 ] + points[ 1 ]) / 2;
                Point p1 = Plane.Project( points[ 0 ] , plane.Normal , pt );
                ContainerNode c1 = CreateNode( prm1.edgeNode , p1 );
                prm2.edgeNode = CreateNode( prm2.edgeNode.PurposeID , w1.PartsSubSetID , points[ 1 ] );
                prm2.routeNode.AddBranch( prm2.edgeNode );
                prm2.routeNode.SetRemakeFlag_AroundNode( prm2.routeNode.Flag );
                pt = (points[ 0 ] + points[ 1 ]) / 2;
                Point p2 = Plane.Project( points[ 1 ] , plane.Normal , pt );
                ContainerNode c2 = CreateNode(prm2.edgeNode, p2);
                RutCnt_CopyWorkSize(prm1.routeNode, c2);
                RutCnt_SetBendrackPath( RutCnt_Types.Horizontal , info , prm1.edgeNode );
                work = RutCnt_Connect45Elbow(plane, info, prm1.edgeNode, prm2.edgeNode, c1, c2, points);
            } else if (info.Type == "Type11") {
                // Type11 is Type8's layout joined with a 45-degree elbow instead of an S-curve.
                pt = (points[ 0 ] + points[ 1 ]) / 2;
                Point p1 = Plane.Project( points[ 0 ] , plane.Normal , pt );
                ContainerNode c1 = CreateNode( prm1.edgeNode , p1 );
                ContainerNode w1 = prm2.edgeNode;
                w1 = CreateNode( prm2.edgeNode.PurposeID , w1.PartsSubSetID , points[ 1 ] );
                prm2.routeNode.AddBranch( w1 );
                prm2.routeNode.SetRemakeFlag_AroundNode( prm2.routeNode.Flag );
                w1.SetWorkPath( RutCnt_GetPartsPath( prm2.edgeNode , "ドン付け(ホッパー)" ) );
                prm2.edgeNode = w1;
                pt = (points[ 0 ] + points[ 1 ]) / 2;
                Point p2 = Plane.Project( points[ 1 ] , plane.Normal , pt );
                ContainerNode c2 = CreateNode(w1, p2);
                RutCnt_CopyWorkSize(prm1.routeNode, c2);
                work = RutCnt_Connect45Elbow(plane, info, prm1.edgeNode, prm2.edgeNode, c1, c2, points);
            } else if (info.Type == "Type12") {
                // Type12 splits prm2's route like Type9 and joins with a 45-degree elbow. It
                // copies prm1's attributes onto both c2 and c2.Node(0).
                RutCnt_SetBendrackPath( RutCnt_Types.Horizontal , info , prm1.edgeNode );
                pt = (points[ 0 ] + points[ 1 ]) / 2;
                Point p1 = Plane.Project( points[ 0 ] , plane.Normal , pt );
                ContainerNode c1 = CreateNode( prm1.edgeNode , p1 );
                prm2.edgeNode = DivideNode( prm2.routeNode , points[ 1 ] );
                pt = (points[ 0 ] + points[ 1 ]) / 2;
                Point p2 = Plane.Project( points[ 1 ] , plane.Normal , pt );
                ContainerNode c2 = CreateNode(prm2.edgeNode, p2);
                NodeAttributeCopy(c2, prm1.routeNode);
                NodeAttributeCopy(c2.Node(0), prm1.routeNode);
                work = RutCnt_Connect45Elbow(plane, info, prm1.edgeNode, prm2.edgeNode, c1, c2, points);
            } else if (info.Type == "Type13") {
                // Type13 picks prm2's edge with the same fallback rule as the plane Type4. Nothing
                // is built unless the final candidate passes the non-route, at-most-one-link
                // check.
                ContainerNode t = FindNearNode( prm2.routeNode , points[ 5 ] );
                prm2.edgeNode = t;
                if ( t == null || t.Movement.IsRoute() || t.ParentNodeCount + t.BranchNodeCount > 1 || points[ 4 ].IsNear( points[ 1 ] ) ) {
                    prm2.edgeNode = FindNearNode( prm2.routeNode , points[ 4 ] );
                }
                t = prm2.edgeNode;
                if ( t != null && !t.Movement.IsRoute() && t.ParentNodeCount + t.BranchNodeCount <= 1 ){
                    RutCnt_SetBendrackPath(RutCnt_Types.None, info, prm1.edgeNode);
                    work = CreateNode(prm1.edgeNode, points[2]);
                    // The chosen prm2 edge is moved to points[1] and marked RemakeUnconditional
                    // before TrimNode runs, so the trim works on the new position.
                    prm2.edgeNode.Movement.Set(points[1]);
                    prm2.edgeNode.Flag = ContainerNode.WorkFlag.RemakeUnconditional;
                    TrimNode(prm2.edgeNode);
                    RutCnt_SetBendrackPath(RutCnt_Types.Horizontal, info, prm2.edgeNode);
                    ContainerNode c1 = CreateNode(prm2.edgeNode, points[2]);
                    prm2.edgeNode = c1;
                    // The two nodes extended to points[2], one from each side, are joined there.
                    // The join result becomes prm2.edgeNode for the horizontal bendrack path and
                    // the elbow fill.
                    prm2.edgeNode = ConnectContainerToNode(work, points[2], prm2.edgeNode, points[2]);
                    RutCnt_SetBendrackPath(RutCnt_Types.Horizontal, info, prm2.edgeNode);
                    RutCnt_ElBetweenNode(RutCnt_Types.None, info, prm1, prm2.edgeNode, prm1.edgeNode, prm1.routeNode);
                }
            } else if (info.Type == "Type14") {
                // Type14 shifts points[1] along the parallel vector by the points[0]-points[1]
                // distance, where plane Type5 uses points[3]. It splits prm2's route there and
                // connects.
                double distance1 = points[0].Distance(points[1]);
                Point vector1 = RutCnt_GetParallelVector(points[0], prm1, prm2) * distance1;
                Point point1 = points[1] + vector1;
                ContainerNode wn1 = DivideNode( prm2.routeNode , point1 );
                prm2.edgeNode = wn1;
                work = ConnectContainerToNode(prm1.edgeNode, points[0], wn1, point1);
                if (work != null && work.Movement.IsRoute()) {
                    NodeAttributeCopy(work, prm1.routeNode);
                }
            } else if (info.Type == "Type15") {
                double dist1;
                Point vector1;
                Point vector2;
                Point point1;
                // Type15 walks from points[2] toward points[1] by the points[0]-points[2]
                // distance. For example, points[2] = (0,0,0), points[1] = (1000,0,0), points[0] =
                // (0,400,0) and a UnitVector result of (1,0,0) give point1 = (400,0,0).
                dist1 = points[0].Distance(points[2]);
                vector2 = points[1] - points[2];
                vector1 = vector2.UnitVector() * dist1;
                point1 = points[2] + vector1;
                work = CreateNode(prm1.edgeNode, point1);
                // The intermediate node becomes prm1.edgeNode, so the caller's prm1 edge points at
                // the bend rather than the original end.
                prm1.edgeNode = work;
                work = CreateNode(work, points[1]);
                prm2.routeNode.AddBranch(work);
                prm2.routeNode.SetRemakeFlag_AroundNode(prm2.routeNode.Flag);
            } else if (info.Type == "Type16") {
                double dist1;
                Point vector1;
                Point vector2;
                Point point1;
                dist1 = points[0].Distance(points[2]);
                vector2 = points[1] - points[2];
                vector1 = vector2.UnitVector() * dist1;
                point1 = points[2] + vector1;
                work = CreateNode(prm1.edgeNode, point1);
                prm1.edgeNode = work;
                work = CreateNode(work, points[1]);
                prm2.routeNode.AddBranch(work);
                prm2.routeNode.SetRemakeFlag_AroundNode(prm2.routeNode.Flag);
                // Type16 repeats Type15 and also sets the work path with the first parts name,
                // whatever the duct group.
                work.SetWorkPath( RutCnt_GetPartsPath( prm2.edgeNode , "ドン付け(角丸ホッパー)" ) );
            } else if (info.Type == "Type17") {
                // Type17 splits prm2's route at points[1] and connects prm1's edge to it.
                // Attributes are copied only when the result is a route node.
                work = DivideNode(prm2.routeNode, points[1]);
                ContainerNode t1 = ConnectContainerToNode(prm1.edgeNode, points[0], work, points[1]);
                if (t1 != null && t1.Movement.IsRoute()) {
                    NodeAttributeCopy(t1, prm1.routeNode);
                }
            } else if (info.Type == "Type18") {
                RutCnt_SetBendrackPath( RutCnt_Types.Horizontal , info , prm1.edgeNode );
                // Type18 extends prm1's edge to points[3] before the candidate check, so that
                // extension remains even when no connection is made and work stays null.
                prm1.edgeNode = CreateNode( prm1.edgeNode , points[3] );
                ContainerNode t = FindNearNode( prm2.routeNode , points[5] );
                prm2.edgeNode = t;
                if ( t == null || t.Movement.IsRoute() || t.ParentNodeCount + t.BranchNodeCount > 1 || points[ 4 ].IsNear( points[ 1 ] ) ) {
                    prm2.edgeNode = FindNearNode( prm2.routeNode , points[ 4 ] );
                }
                t = prm2.edgeNode;
                if ( t != null && !t.Movement.IsRoute() && t.ParentNodeCount + t.BranchNodeCount <= 1 ){
                    // As in Type13, the prm2 edge is moved to points[1], flagged and trimmed
                    // first. A node is then extended from it to points[3] and joined with prm1's
                    // extended edge.
                    prm2.edgeNode.Movement.Set(points[1]);
                    prm2.edgeNode.Flag = ContainerNode.WorkFlag.RemakeUnconditional;
                    TrimNode(prm2.edgeNode);
                    RutCnt_SetBendrackPath(RutCnt_Types.None, info, prm2.edgeNode);
                    work = CreateNode(prm2.edgeNode, points[3]);
                    work = ConnectContainerToNode(prm1.edgeNode, points[3], work, points[3]);
                    RutCnt_SetBendrackPath(RutCnt_Types.Horizontal, info, work);
                    // The elbow fill here takes prm1's edge with prm2's edge and route node, the
                    // reverse roles of Type13.
                    RutCnt_ElBetweenNode(RutCnt_Types.None, info, prm1, prm1.edgeNode, prm2.edgeNode, prm2.routeNode);
                }
            } else if (info.Type == "Type19") {
                // Type19 matches the plane Type7. It rewrites points[0] and points[1] as
                // projections of prm1.point and connects two split nodes when both exist.
                points[ 0 ] = prm1.line.Project( prm1.point );
                points[ 1 ] = prm2.line.Project( prm1.point );
                prm1.edgeNode = DivideNode( prm1.routeNode , points[ 0 ] );
                ContainerNode t1 = DivideNode( prm2.routeNode , points[ 1 ] );
                prm2.edgeNode = t1;
                ContainerNode t2 = prm1.edgeNode;
                if ( t2 != null && t1 != null ){
                    work = ConnectContainerToNode( t2 , points[ 0 ] , t1 , points[ 1 ] );
                }
            } else if (info.Type == "Type20" || info.Type == "Type21") {
                int idx;
                double dist1;
                int idx1;
                Point point1;
                Point point2;
                Point point3;
                // Type20 takes points[3] and Type21 takes points[2] as the corner position pt. The
                // same flag is passed to RutCnt_GetElbowDistance.
                if (info.Type == "Type20") {
                    idx = 3;
                } else {
                    idx = 2;
                }
                pt = points[idx];
                work = prm2.edgeNode;
                // A new prm2 edge built from IDs at points[1] is attached as a branch. A node at
                // pt follows it and receives prm1's work size.
                work = CreateNode(prm2.edgeNode.PurposeID, work.PartsSubSetID, points[1]);
                prm2.edgeNode = work;
                prm2.routeNode.AddBranch(work);
                prm2.routeNode.SetRemakeFlag_AroundNode(prm2.routeNode.Flag);
                work = CreateNode(prm2.edgeNode, pt);
                prm2.edgeNode = work;
                RutCnt_CopyWorkSize(prm1.routeNode, work);
                dist1 = RutCnt_GetElbowDistance(info.Type == "Type20", 90,
                                               plane, prm2);
                // idx1 records which end of prm1.line points[0] is farther from: 1 when it is
                // farther from S, 0 otherwise.
                if (points[0].Distance(prm1.line.S) > points[0].Distance(prm1.line.E)) {
                    idx1 = 1;
                } else {
                    idx1 = 0;
                }
                // For idx1 = 1 the offset runs against the line vector by the S-curve length plus
                // the elbow distance. For idx1 = 0 it runs along it by the elbow distance alone.
                // For example, a Vector of (1,0,0) and dist1 = 150 give point3 = (150,0,0) in the
                // idx1 = 0 case.
                if (idx1 != 0) {
                    point3 = -prm1.line.Vector * (DuctJoint.DefaultScurveLength + dist1);
                } else {
                    point3 = prm1.line.Vector * dist1;
                }
                point2 = pt + point3;
                prm2.edgeNode = CreateNode(prm2.edgeNode, point2);
                point1 = points[0] + point3;
                // prm1's edge is moved by the same offset as the prm2 corner, marked
                // RemakeUnconditional and trimmed. This happens before the two edges are merged by
                // RutCnt_UnionNode.
                prm1.edgeNode.Movement.Set(point1);
                prm1.edgeNode.Flag = ContainerNode.WorkFlag.RemakeUnconditional;
                TrimNode(prm1.edgeNode);
                work = RutCnt_UnionNode(prm1.edgeNode, prm2.edgeNode);
                // The merged node gets its own parts name, and its Length parameter is set to
                // DuctJoint.DefaultScurveLength.
                work.SetWorkPath( RutCnt_GetPartsPath(prm2.edgeNode, "Ｓ管") );
                settingsProvider.set_Double("Length", DuctJoint.DefaultScurveLength);
                work.WorkDuctParameter = settingsProvider;
            } else if (info.Type == "Type22") {
                pt = (points[ 0 ] + points[ 1 ]) / 2;
                Point p1 = Plane.Project( points[ 0 ] , plane.Normal , pt );
                // Type22 sets bendrack paths of Horizontal on prm1's edge and None on the midpoint
                // node. It adds a new branch edge on prm2, and joins the two chains at p2 with
                // None on the result.
                RutCnt_SetBendrackPath( RutCnt_Types.Horizontal , info , prm1.edgeNode );
                ContainerNode w2 = CreateNode( prm1.edgeNode , p1 );
                RutCnt_SetBendrackPath( RutCnt_Types.None , info , w2 );
                prm2.edgeNode = CreateNode( prm2.edgeNode.PurposeID , prm2.edgeNode.PartsSubSetID , points[ 1 ] );
                prm2.routeNode.AddBranch( prm2.edgeNode );
                prm2.routeNode.SetRemakeFlag_AroundNode( prm2.routeNode.Flag );
                pt = (points[ 0 ] + points[ 1 ]) / 2;
                Point p2 = Plane.Project( points[ 1 ] , plane.Normal , pt );
                ContainerNode w1 = CreateNode( prm2.edgeNode , p2 );
                RutCnt_CopyWorkSize( prm1.routeNode , w1 );
                w2 = CreateNode( w2 , p2 );
                work = ConnectContainerToNode( w2 , p2 , w1 , p2 );
                RutCnt_SetBendrackPath( RutCnt_Types.None , info , work );
            } else if (info.Type == "Type23") {
                // Type23 follows Type22's layout without any bendrack settings. It puts the first
                // parts name on the new branch node, reading it from the old prm2 edge before
                // reassignment.
                pt = (points[ 0 ] + points[ 1 ]) / 2;
                Point p1 = Plane.Project( points[ 0 ] , plane.Normal , pt );
                ContainerNode w2 = CreateNode( prm1.edgeNode , p1 );
                ContainerNode w1 = prm2.edgeNode;
                w1 = CreateNode( prm2.edgeNode.PurposeID , w1.PartsSubSetID , points[ 1 ] );
                prm2.routeNode.AddBranch( w1 );
                prm2.routeNode.SetRemakeFlag_AroundNode( prm2.routeNode.Flag );
                w1.SetWorkPath( RutCnt_GetPartsPath( prm2.edgeNode , "ドン付け(ホッパー)" ) );
                prm2.edgeNode = w1;
                pt = (points[ 0 ] + points[ 1 ]) / 2;
                Point p2 = Plane.Project( points[ 1 ] , plane.Normal , pt );
                w1 = CreateNode(w1, p2);
                RutCnt_CopyWorkSize(prm1.routeNode, w1);
                w2 = CreateNode( w2 , p2 );
                work = ConnectContainerToNode( w2 , p2 , w1 , p2 );
            } else if (info.Type == "Type24") {
                // Type24 is Type22 with prm2's route split at points[1] instead of a new branch.
                // prm1's attributes are copied onto the prm2-side node and its Node(0).
                pt = (points[ 0 ] + points[ 1 ]) / 2;
                Point p1 = Plane.Project( points[ 0 ] , plane.Normal , pt );
                RutCnt_SetBendrackPath( RutCnt_Types.Horizontal , info , prm1.edgeNode );
                ContainerNode w1 = CreateNode( prm1.edgeNode , p1 );
                RutCnt_SetBendrackPath( RutCnt_Types.None , info , w1 );
                prm2.edgeNode = DivideNode( prm2.routeNode , points[ 1 ] );
                pt = (points[ 0 ] + points[ 1 ]) / 2;
                Point p2 = Plane.Project( points[ 1 ] , plane.Normal , pt );
                ContainerNode w2 = CreateNode(prm2.edgeNode, p2);
                NodeAttributeCopy(w2, prm1.routeNode);
                NodeAttributeCopy(w2.Node(0), prm1.routeNode);
                w1 = CreateNode( w1 , p2 );
                work = ConnectContainerToNode( w1 , p2 , w2 , p2 );
                RutCnt_SetBendrackPath( RutCnt_Types.None , info , work );
            } else if (info.Type == "Type25") {
                // Type25 splits prm2's route at points[1] and uses the two-argument
                // ConnectContainerToNode, which takes no positions.
                ContainerNode w1 = DivideNode( prm2.routeNode , points[ 1 ] );
                prm2.edgeNode = w1;
                work = ConnectContainerToNode( prm1.edgeNode , w1 );
            } else if ( info.Type == "Type26" ) {
                // Type26 steps back from points[1] toward points[2] by twice Size.Value1 of
                // prm1.fEntity's chained item 1. For example, Value1 = 100 gives a 200 step along
                // the UnitVector result.
                double dist1Type26 = prm1.fEntity.get_ChainedItem(1).Size.Value1 * 2;
                Point vector2Type26 = points[ 2 ] - points[ 1 ];
                Point vector1Type26 = vector2Type26.UnitVector() * dist1Type26;
                pt = points[ 1 ] + vector1Type26;
                work = CreateNode( prm1.edgeNode , pt );
                work = CreateNode( work , points[ 1 ] );
                prm2.routeNode.AddBranch( work );
                prm2.routeNode.SetRemakeFlag_AroundNode( prm2.routeNode.Flag );
            }

            // GC.KeepAlive keeps this instance reachable by the garbage collector until this point
            // in the method.
            GC.KeepAlive( this );
            return work;
        }
        #endregion
    }
}
