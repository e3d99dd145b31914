/*
 * Walks a network of facility routes outward from a start point and records, for each direction,
 * the route segments travelled until the search reaches a support, a sleeve, a route edge, a
 * length limit or a route it must not enter. Search seeds a SearchArgStack with one
 * SearchAtRouteArg. SearchStack then pops argument objects and dispatches them to SearchAtRoute,
 * SearchAtJoint2, SearchAtJointX or the small "Return"/"Add" handlers, which undo cache entries
 * once a branch is finished. The cache fields hold the current path and are shared by every
 * handler of one search: cachePassedNodes, cachePassedRouteItems and cachePassedSupports. Results
 * land in routeItems and supportNeighborTerminals, which FindTerminalRouteItems, CombineRouteItems
 * and the properties read afterwards.
 */
using ValleLia.Databases;
using ValleLia.Drawing;
using ValleLia.Entities.Facility;
using ValleLia.Math;
using ValleLia.Tools;
using System;
using System.Collections.Generic;

namespace ValleLia.Entities.FacilityItems
{
    /// <summary>
    /// 隣の支持点情報。
    /// </summary>
    public class SupportNeighborInfo
    {
        /// <summary>
        /// Every route item produced by the search, kept in a set so an item that AddRouteItem
        /// already holds (by the item's own equality) is not stored twice.
        /// </summary>
        private HashSet<SupportNeighborRouteItem> routeItems;
        /// <summary>
        /// One terminal per end of a search path, keyed by the route item where that path stopped;
        /// each terminal collects the route items that led to it.
        /// </summary>
        private Dictionary<SupportNeighborRouteItem, SupportNeighborTerminal> supportNeighborTerminals;
        internal Database database;
        internal bool isSupportForVerticalRoute;
        /// <summary>
        /// Purpose that every entered route must match; zero lets SearchAtRoute enter routes of any
        /// purpose.
        /// </summary>
        internal UInt32 purposeID;
        /// <summary>
        /// When true, SearchAtRoute keeps searching past a found support or sleeve instead of
        /// ending the path there, unless the support is listed in finishEntityIDs.
        /// </summary>
        internal bool exceedToEdge;
        /// <summary>
        /// Selects which supports SearchAtRoute_GetNeighborSupport accepts; supports listed in
        /// finishEntityIDs are accepted whatever this mode says.
        /// </summary>
        internal FindSupportNeighborCollectMode collectMode;

        /// <summary>
        /// IDs of supports that are always accepted as neighbours and at which the search stops
        /// even when exceedToEdge is set; may be null.
        /// </summary>
        internal UInt32Collection finishEntityIDs;

        /// <summary>
        /// 検索中の経路通過ノードキャッシュ。
        /// </summary>
        internal HashSet<ContainerNode> cachePassedNodes;
        /// <summary>
        /// 検索中の経路通過ルートアイテムキャッシュ。
        /// </summary>
        internal List<SupportNeighborRouteItem> cachePassedRouteItems;
        /// <summary>
        /// 検索中の通過支持物キャッシュ。
        /// </summary>
        internal HashSet<Tuple<EntityKey, UInt32>> cachePassedSupports;

        /// <summary>
        /// Total search length allowed along the path; any negative value means no limit, and then
        /// chained-item points are used for suitable duct sizes (see IsChainedPointRouteType and
        /// IsWeightMode).
        /// </summary>
        internal double cacheLimitLength;

        /// <summary>
        /// Optional lookup of sleeve entities by route ID; when set, those sleeves are treated as
        /// stop candidates alongside the route's linked supports.
        /// </summary>
        internal SupportNeighborSleeveEntitiesByRoute sleeveEntitiesByRoute;

        /// <summary>
        /// Only the result containers are created here; the three cache collections stay null, so a
        /// caller must assign them before Search, as FindTerminalRouteItems does.
        /// </summary>
        public SupportNeighborInfo(Database database)
        {
            this.routeItems = new HashSet<SupportNeighborRouteItem>();
            this.supportNeighborTerminals = new Dictionary<SupportNeighborRouteItem, SupportNeighborTerminal>();
            this.database = database;
        }

        /// <summary>
        /// 経路の中心点Sを取得する。
        /// </summary>
        /// <param name="database"></param>
        /// <param name="routeNode"></param>
        /// <returns></returns>
        private static Point GetRouteCenterPointS(Database database, ContainerNode routeNode)
        {
            return GetRouteCenterPoint(database, routeNode, 1);
        }

        /// <summary>
        /// 経路の中心点Eを取得する。
        /// </summary>
        /// <param name="database"></param>
        /// <param name="routeNode"></param>
        /// <returns></returns>
        private static Point GetRouteCenterPointE(Database database, ContainerNode routeNode)
        {
            return GetRouteCenterPoint(database, routeNode, 2);
        }

        /// <summary>
        /// 経路の中心点を取得する。
        /// </summary>
        /// <param name="database"></param>
        /// <param name="routeNode"></param>
        /// <param name="edgeChainedNo"></param>
        /// <returns></returns>
        private static Point GetRouteCenterPoint(Database database, ContainerNode routeNode, short edgeChainedNo)
        {
            // beforeNode trails portNode by one step so each GetNodeToBranchingNodeOfOtherNodeSide
            // call leaves the node on the side away from where the walk came from.
            var beforeNode = routeNode;
            var portNode = routeNode.GetNodeOfPortNoSide(edgeChainedNo);
            // Connector nodes between the route and the next main node are skipped until a main
            // node is reached; the loop has no step limit, so it relies on the node chain ending
            // in a main node.
            if (!portNode.IsMainNode())
            {
                // 経路エッジノード以外だった場合に、連結ノードで先に進める。
                do
                {
                    var reverseNode = portNode.GetNodeToBranchingNodeOfOtherNodeSide(beforeNode);
                    beforeNode = portNode;
                    portNode = reverseNode;
                } while (!portNode.IsMainNode());
            }
            // A nonzero ID with IsShapeS selects the edge-centre path; an ID of zero or any other
            // shape falls through to the plain route line end.
            if (portNode.ID != 0 && portNode.IsShapeS())
            {
                // 経路面の場合はエッジの中央を採用する。
                var entity = database.FindEntity(portNode.ID);
                if (entity is DuctParts dartParts && dartParts != null)
                {
                    // The port number on the main node facing the walked chain picks which chained
                    // item of the duct part supplies the returned point.
                    int chainedNo = portNode.GetPortNo(beforeNode);
                    var p0 = dartParts.get_ChainedItem(1).Point;
                    var dir = dartParts.get_ChainedItem(2).Point - p0;
                    var v0 = dartParts.get_ChainedItem(1).Vector;
                    // The span between chained items 1 and 2, measured with Point.Valvavan along
                    // item 1's vector and made positive, sets how far to step back; half of it is
                    // taken off the port point along that port's vector.
                    var dist = System.Math.Abs(Point.Valvavan(dir, v0));
                    short index = (short)chainedNo;
                    var vec = dartParts.get_ChainedItem(index).Vector * dist * 0.5;
                    return dartParts.get_ChainedItem(index).Point - vec;
                }
            }
            // Port 1 maps to the start of the route's movement line and any other port to its end,
            // so this fallback always returns a point on the route itself.
            if (edgeChainedNo == 1)
            {
                var line = routeNode.Movement.GetLine();
                return line.S;
            }
            else
            {
                var line = routeNode.Movement.GetLine();
                return line.E;
            }
        }

        /// <summary>
        /// 角部の処理で次の経路に行けるかどうかを判定する。
        /// </summary>
        /// <param name="database"></param>
        /// <param name="nextNode"></param>
        /// <param name="nextNodeBefore"></param>
        /// <returns></returns>
        private static bool SearchAtJoint_IsEnabledNextRoute(Database database, ContainerNode nextNode, ContainerNode nextNodeBefore)
        {
            // With no next node there is nowhere to go, so the joint cannot continue.
            if (nextNode == null)
            {
                return false;
            }
            // The node reached beyond nextNode, away from nextNodeBefore, decides the result:
            // anything not classed as an Edge there lets the search continue at once.
            var nextNodeEndPoint = nextNode.GetNodeToBranchingNodeOfOtherNodeSide(nextNodeBefore);
            if (SupportNeighborRouteItem.GetSupportNeighborRouteEdge(database, nextNodeEndPoint) != SupportNeighborRouteEdge.Edge)
            {
                return true;
            }
            // An Edge on the far side is only passable when nextNode is a facility entity shown as
            // a display primitive; a missing entity or a hidden one blocks the route.
            var ef = database.FindEntity(nextNode.ID) as FacilityEntity;
            if (ef == null)
            {
                return false;
            }
            if (ef.IsDisplayPrimitive())
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// 角部の処理2.4100・4150は分類Aの場合（2連結もしくは）。
        /// </summary>
        /// <param name="searchArgStack"></param>
        /// <param name="arg"></param>
        private static void SearchAtJoint2(SearchArgStack searchArgStack, SearchAtJoint2Arg arg)
        {
            // Handles a joint with two connections: it follows the first usable branch only,
            // searches that route in a nested stack, and marks an edge terminal when no branch can
            // be taken.
            SupportNeighborTerminal supportNeighborTerminal = null;

            // A fitting already in cachePassedNodes belongs to the current path, so reaching it
            // again does nothing and stops a loop.
            if (!arg.SupportNeighborInfo.cachePassedNodes.Contains(arg.FittingNode))
            {
                // The edge type of the fitting itself is taken once here and becomes the StartEdge
                // of the route searched beyond it.
                var routeEdge = SupportNeighborRouteItem.GetSupportNeighborRouteEdge(arg.SupportNeighborInfo.database, arg.FittingNode);

                var nextRouteNodes = new List<ContainerNode>();

                ContainerNode nextRouteNode = null;
                ContainerNode fittingNodeBefore = null;

                // 角部を通過するのは全体で1回のみ。
                if (!arg.FittingNode.IsJunction())
                {
                    // The fitting is marked passed before its branches are tried so the nested
                    // search cannot come back through it.
                    arg.SupportNeighborInfo.cachePassedNodes.Add(arg.FittingNode);

                    // 角部以外のみ処理。
                    for (int i = 0; i < arg.FittingNode.ParentNodeCount + arg.FittingNode.BranchNodeCount; i++)
                    {
                        // Connector nodes walked for this branch, kept so they can be unmarked if
                        // the branch is rejected or once the nested search returns.
                        var passedNodes = new List<ContainerNode>();
                        {
                            var beforeNode = arg.FittingNode;
                            var beforeParent = beforeNode;
                            // Branch indices run over parents first and then branches, as get_Node
                            // is asked for every index below the sum of both counts.
                            var parentNode = beforeNode.get_Node(i);
                            if (!parentNode.IsRoute())
                            {
                                // Steps through connector nodes, marking each as passed, until a
                                // route node is reached; the loop only ends at a route node.
                                while (true)
                                {
                                    passedNodes.Add(parentNode);
                                    arg.SupportNeighborInfo.cachePassedNodes.Add(parentNode);
                                    var preadyRouteNode = parentNode.GetNodeToBranchingNodeOfOtherNodeSide(beforeParent);

                                    // 接続点ノードは先に進んでいる。
                                    beforeParent = parentNode;

                                    if (preadyRouteNode.IsRoute())
                                    {
                                        parentNode = preadyRouteNode;
                                        break;
                                    }

                                    parentNode = preadyRouteNode;
                                }
                            }
                            // A branch leading back to the route the search came from, or one
                            // SearchAtJoint_IsEnabledNextRoute refuses, is dropped and its marks
                            // are removed, along with the fitting's own mark.
                            if (parentNode == arg.BeforeNode || !SearchAtJoint_IsEnabledNextRoute(arg.SupportNeighborInfo.database, parentNode, beforeParent))
                            {
                                foreach (var passedNode in passedNodes)
                                {
                                    arg.SupportNeighborInfo.cachePassedNodes.Remove(passedNode);
                                }
                                arg.SupportNeighborInfo.cachePassedNodes.Remove(arg.FittingNode);
                                continue;
                            }

                            // The accepted branch's connectors are handed to the cleanup entry
                            // pushed below; fittingNodeBefore remembers the node next to the route
                            // so its port side can be worked out.
                            nextRouteNodes.AddRange(passedNodes);
                            fittingNodeBefore = beforeParent;
                            nextRouteNode = parentNode;
                        }

                        // Only the first acceptable branch is followed; any later ones are never
                        // examined.
                        break;
                    }

                    // This cleanup entry goes on the outer stack, but the nested search below runs
                    // to completion first, so the marks stay in place for the whole nested search
                    // and are removed afterwards.
                    searchArgStack.Push(new SearchAtJoint2Arg_ReturnByNextRoute(arg.SupportNeighborInfo, arg.FittingNode, nextRouteNodes));
                }

                // nextRouteNode stays null when the fitting is a junction or no branch was
                // accepted, and that case records an edge terminal.
                if (nextRouteNode != null)
                {
                    var nextRoute = arg.SupportNeighborInfo.database.FindEntity(nextRouteNode.ID) as FacilityEntity;
                    if (nextRoute != null)
                    {
                        Point searchCenterStartPoint, searchStartPoint, searchVector;

                        searchCenterStartPoint = new Point();
                        searchStartPoint = new Point();
                        searchVector = new Point();

                        // If the fitting side is the route's port 1, the search starts at the
                        // port-1 centre and runs along the route vector; otherwise it starts at
                        // port 2 and runs against it.
                        if (nextRouteNode.GetNodeOfPortNoSide(1) == fittingNodeBefore)
                        {
                            searchStartPoint = GetRouteCenterPoint(arg.SupportNeighborInfo.database, nextRouteNode, 1);
                            // Outside weight mode, duct sizes that IsChainedPointRouteType accepts
                            // use the route's chained-item point as the centre start, and other
                            // sizes use the edge-centre point.
                            if (!(arg.SupportNeighborInfo.cacheLimitLength >= 0) && IsChainedPointRouteType(nextRoute.Size))
                            {
                                searchCenterStartPoint = nextRoute.get_ChainedItem(1).Point;
                            }
                            else
                            {
                                searchCenterStartPoint = searchStartPoint;
                            }
                            searchVector = nextRouteNode.Movement.Vector;
                        }
                        else
                        {
                            searchStartPoint = GetRouteCenterPoint(arg.SupportNeighborInfo.database, nextRouteNode, 2);
                            if (!(arg.SupportNeighborInfo.cacheLimitLength >= 0) && IsChainedPointRouteType(nextRoute.Size))
                            {
                                searchCenterStartPoint = nextRoute.get_ChainedItem(2).Point;
                            }
                            else
                            {
                                searchCenterStartPoint = searchStartPoint;
                            }
                            searchVector = -nextRouteNode.Movement.Vector;
                        }

                        // A separate stack keeps the nested route search apart from the caller's
                        // pending entries; SearchStack returns only when that branch is fully
                        // explored.
                        var stack = new SearchArgStack();

                        stack.Push(new SearchAtRouteArg(
                            arg.SupportNeighborInfo, nextRouteNode, arg.FittingNode.ID, arg.FittingNode, routeEdge,
                            searchStartPoint, searchCenterStartPoint, searchVector,
                            arg.TotalLength));

                        SearchStack(stack);
                    }
                }
                else
                {
                    // edgeルート。
                    var index = arg.SupportNeighborInfo.cachePassedRouteItems.Count - 1;
                    // The path ends at this fitting: the last route item on the current path is
                    // marked as ending at an Edge, and it keys the terminal that receives the
                    // whole path.
                    var supportNeighborRouteItem = arg.SupportNeighborInfo.cachePassedRouteItems[index];
                    supportNeighborRouteItem.SetEdgeE(SupportNeighborRouteEdge.Edge);

                    supportNeighborTerminal = null;
                    // If another path already ended at the same item, its terminal is reused and
                    // this path's items are added to it.
                    if (!arg.SupportNeighborInfo.supportNeighborTerminals.TryGetValue(supportNeighborRouteItem, out supportNeighborTerminal))
                    {
                        supportNeighborTerminal = new SupportNeighborTerminal(0, arg.FittingNode.ID);
                        arg.SupportNeighborInfo.supportNeighborTerminals[supportNeighborRouteItem] = supportNeighborTerminal;
                    }
                    supportNeighborTerminal.AddRouteItems(arg.SupportNeighborInfo.cachePassedRouteItems);
                }
            }
        }

        private static void SearchAtJoint2_ReturnByNextRoute(SearchArgStack searchArgStack, SearchAtJoint2Arg_ReturnByNextRoute arg)
        {
            // Runs after the nested search of SearchAtJoint2, unmarking the connector nodes and
            // the fitting so other paths may pass them again.
            foreach (var passedNode in arg.NotchPassedNodes)
            {
                arg.SupportNeighborInfo.cachePassedNodes.Remove(passedNode);
            }

            arg.SupportNeighborInfo.cachePassedNodes.Remove(arg.FittingNode);
        }

        private static void SearchAtJointX(SearchArgStack searchArgStack, SearchAtJointXArg arg)
        {
            SupportNeighborTerminal supportNeighborTerminal = null;

            // Handles joints with three or more connections or L-shaped (wedge) joints: every
            // usable branch is searched in turn, each in its own nested stack, before the fitting
            // is unmarked.
            if (!arg.SupportNeighborInfo.cachePassedNodes.Contains(arg.FittingNode))
            {
                var routeEdge = SupportNeighborRouteItem.GetSupportNeighborRouteEdge(arg.SupportNeighborInfo.database, arg.FittingNode);

                // 角部の周辺の経路を全て計算する。
                // 経路ルーティングを順番に追う。
                ContainerNode beforeNodeParent;
                // Records whether any branch was searched; if none was, the path ends here as an
                // edge terminal.
                var passedRouteNode = false;

                // 角部以外のみ処理。
                if (!arg.FittingNode.IsJunction())
                {
                    // Marked for the duration of the branch loop and removed after it, so sibling
                    // branches see the fitting as passed.
                    arg.SupportNeighborInfo.cachePassedNodes.Add(arg.FittingNode);

                    for (int i = 0; i < arg.FittingNode.ParentNodeCount + arg.FittingNode.BranchNodeCount; i++)
                    {
                        var passedNodes = new List<ContainerNode>();
                        {
                            var beforeNode = arg.FittingNode;
                            beforeNodeParent = beforeNode;
                            var parentNode = beforeNode.get_Node(i);
                            if (!parentNode.IsRoute())
                            {
                                while (true)
                                {
                                    passedNodes.Add(parentNode);
                                    arg.SupportNeighborInfo.cachePassedNodes.Add(parentNode);
                                    var preadyRouteNode = parentNode.GetNodeToBranchingNodeOfOtherNodeSide(beforeNodeParent);
                                    // 接続点ノードは先に進んでいる。
                                    beforeNodeParent = parentNode;

                                    if (preadyRouteNode.IsRoute())
                                    {
                                        parentNode = preadyRouteNode;
                                        break;
                                    }
                                    parentNode = preadyRouteNode;
                                }
                            }
                            // Same acceptance rule as SearchAtJoint2, but here every accepted
                            // branch is searched instead of only the first.
                            if (parentNode != arg.BeforeNode && SearchAtJoint_IsEnabledNextRoute(arg.SupportNeighborInfo.database, parentNode, beforeNodeParent))
                            {
                                // L字ノードの親経路に戻る場合は、交点から両側を探しに行く。
                                if (arg.FittingNode.IsWedgeNode() && arg.FittingNode.GetWedgeParentRouteNode() is ContainerNode wedgeParentNode && wedgeParentNode != null && wedgeParentNode.ID == parentNode.ID)
                                {
                                    // When the branch returns to the wedge's parent route, both
                                    // lines are moved into that route's plane so their crossing
                                    // can be found in XY.
                                    var matrix = Matrix.ToPlane(parentNode.Movement.Normal, parentNode.Movement.Vector);
                                    var workRouteLine = parentNode.Movement.GetLine();
                                    workRouteLine *= matrix;
                                    var befRouteLine = arg.BeforeNode.Movement.GetLine();
                                    var bs = befRouteLine.S * matrix;
                                    var be = bs + arg.BeforeNode.Movement.Vector * matrix;
                                    var p = new Point();
                                    // Only when the incoming route's line, taken from its start
                                    // along its vector, crosses the parent route in that plane is
                                    // anything searched on the parent route; if they do not cross,
                                    // this branch adds nothing.
                                    if (workRouteLine.GetCrossPointXY(bs, be, ref p))
                                    {
                                        var mtx = matrix.Inverse();
                                        // The crossing point is projected onto the parent route
                                        // line and taken back to model space, giving one start
                                        // point shared by both directions.
                                        var rp = workRouteLine.ProjectXY(p) * mtx;
                                        var parentNodeEntity = arg.SupportNeighborInfo.database.FindEntity(arg.BeforeNode.ID) as FacilityEntity;
                                        double hsRadius, hsRadius2;
                                        hsRadius = hsRadius2 = 0;

                                        if (parentNodeEntity != null)
                                        {
                                            // The start offsets default to half the incoming
                                            // route's first chained-item width; a duct joint with
                                            // a bump item replaces them with Point.Valvavan
                                            // distances from the fitting origin to each side of
                                            // the bump rectangle.
                                            if (!(arg.SupportNeighborInfo.cacheLimitLength >= 0) && IsChainedPointRouteType(parentNodeEntity.get_ChainedItem(1).Size))
                                            {
                                                var rect = parentNodeEntity.get_ChainedItem(1).GetRectangle();
                                                var w = rect.Width;
                                                var hw = w * 0.5;
                                                hsRadius = hw;
                                                hsRadius2 = hw;
                                                if (arg.FittingNode.ID != 0)
                                                {
                                                    var joint = arg.SupportNeighborInfo.database.FindEntity(arg.FittingNode.ID) as DuctJoint;
                                                    if (joint != null)
                                                    {
                                                        var chainedItem = joint.GetBumpChainItem();
                                                        if (chainedItem != null)
                                                        {
                                                            var r = chainedItem.GetRectangle();
                                                            var v0 = parentNode.Movement.Vector;
                                                            var p0 = arg.FittingNode.Movement.OrignPoint;
                                                            var v = parentNode.Movement.Vector;
                                                            w = r.Width;
                                                            var dv0 = v * w * 0.5;
                                                            hsRadius = Point.Valvavan((r.Center + dv0) - p0, v0);

                                                            var v1 = -parentNode.Movement.Vector;
                                                            var p1 = arg.FittingNode.Movement.OrignPoint;
                                                            var dv = parentNode.Movement.Vector * w * 0.5;
                                                            hsRadius2 = Point.Valvavan((r.Center - dv) - p1, v1);
                                                        }
                                                    }
                                                }
                                            }
                                        }
                                        {
                                            // Searches the parent route in the direction of its
                                            // vector, with the centre start at the crossing and
                                            // the start point offset by hsRadius.
                                            var stack = new SearchArgStack();

                                            // 反対プラス側を探しに行く
                                            stack.Push(new SearchAtRouteArg(
                                                arg.SupportNeighborInfo, parentNode, arg.FittingNode.ID, arg.FittingNode, routeEdge,
                                                rp, rp + parentNode.Movement.Vector * hsRadius, parentNode.Movement.Vector,
                                                arg.TotalLength));

                                            SearchStack(stack);
                                        }

                                        {
                                            // Searches the parent route against its vector, offset
                                            // by hsRadius2, so both sides of the crossing are
                                            // covered.
                                            var stack = new SearchArgStack();

                                            // 反対マイナス側を探しに行く
                                            stack.Push(new SearchAtRouteArg(
                                                arg.SupportNeighborInfo, parentNode, arg.FittingNode.ID, arg.FittingNode, routeEdge,
                                                rp, rp - parentNode.Movement.Vector * hsRadius2, -parentNode.Movement.Vector,
                                                arg.TotalLength));

                                            SearchStack(stack);
                                        }
                                    }
                                }
                                else
                                {
                                    var route = arg.SupportNeighborInfo.database.FindEntity(parentNode.ID) as FacilityEntity;
                                    if (route != null)
                                    {
                                        Point searchCenterStartPoint, searchStartPoint, searchVector;

                                        searchCenterStartPoint = new Point();
                                        searchStartPoint = new Point();
                                        searchVector = new Point();

                                        // Ordinary branches pick their start port the same way as
                                        // in SearchAtJoint2.
                                        if (parentNode.GetNodeOfPortNoSide(1) == beforeNodeParent)
                                        {
                                            searchStartPoint = GetRouteCenterPoint(arg.SupportNeighborInfo.database, parentNode, 1);
                                            if (!(arg.SupportNeighborInfo.cacheLimitLength >= 0) && IsChainedPointRouteType(route.Size))
                                            {
                                                searchCenterStartPoint = route.get_ChainedItem(1).Point;
                                            }
                                            else
                                            {
                                                searchCenterStartPoint = searchStartPoint;
                                            }
                                            searchVector = parentNode.Movement.Vector;
                                        }
                                        else
                                        {
                                            searchStartPoint = GetRouteCenterPoint(arg.SupportNeighborInfo.database, parentNode, 2);
                                            if (!(arg.SupportNeighborInfo.cacheLimitLength >= 0) && IsChainedPointRouteType(route.Size))
                                            {
                                                searchCenterStartPoint = route.get_ChainedItem(2).Point;
                                            }
                                            else
                                            {
                                                searchCenterStartPoint = searchStartPoint;
                                            }
                                            searchVector = -((parentNode).Movement.Vector);
                                        }

                                        // 角部がL字（２連結で座標系が異なる場合）の場合に、角部補正を行う。
                                        if (arg.FittingNode.IsWedgeNode())
                                        {
                                            // For a wedge joint the start point is pulled back
                                            // along the search vector by half the incoming route's
                                            // first chained-item width; outside weight mode the
                                            // centre start follows it only when that size is not a
                                            // chained-point type.
                                            var pathRoute = arg.SupportNeighborInfo.database.FindEntity(arg.BeforeNode.ID) as FacilityEntity;
                                            if (pathRoute != null)
                                            {
                                                var rect = pathRoute.get_ChainedItem(1).GetRectangle();
                                                var offset = searchVector * rect.Width * 0.5;
                                                searchStartPoint -= offset;
                                                if (!(arg.SupportNeighborInfo.cacheLimitLength >= 0) && !IsChainedPointRouteType(pathRoute.get_ChainedItem(1).Size))
                                                {
                                                    searchCenterStartPoint = searchStartPoint;
                                                }
                                            }
                                        }

                                        var stack = new SearchArgStack();

                                        stack.Push(
                                            new SearchAtRouteArg(
                                                arg.SupportNeighborInfo, parentNode, arg.FittingNode.ID, arg.FittingNode, routeEdge,
                                                searchStartPoint, searchCenterStartPoint, searchVector,
                                                arg.TotalLength));

                                        SearchStack(stack);
                                    }
                                }
                                // Set for any accepted branch, even when the route entity was
                                // missing or the wedge lines did not cross and nothing was
                                // searched.
                                passedRouteNode = true;
                            }
                        }

                        // Unmarks this branch's connector nodes whether the branch was accepted or
                        // not, so the next branch starts from a clean path.
                        foreach (var passedNode in passedNodes)
                        {
                            arg.SupportNeighborInfo.cachePassedNodes.Remove(passedNode);
                        }
                    }
                    arg.SupportNeighborInfo.cachePassedNodes.Remove(arg.FittingNode);
                    // Returning here skips the edge terminal; reaching the code below means the
                    // fitting is a junction or no branch was taken.
                    if (passedRouteNode)
                    {
                        return;
                    }
                }
                // edgeルート。

                var index = arg.SupportNeighborInfo.cachePassedRouteItems.Count - 1;
                // Marks the path's last route item as ending at an Edge and adds the current path
                // to that item's terminal, as in SearchAtJoint2.
                var supportNeighborRouteItem = arg.SupportNeighborInfo.cachePassedRouteItems[index];
                supportNeighborRouteItem.SetEdgeE(SupportNeighborRouteEdge.Edge);

                supportNeighborTerminal = null;
                if (!arg.SupportNeighborInfo.supportNeighborTerminals.TryGetValue(supportNeighborRouteItem, out supportNeighborTerminal))
                {
                    supportNeighborTerminal = new SupportNeighborTerminal(0, arg.FittingNode.ID);
                    arg.SupportNeighborInfo.supportNeighborTerminals[supportNeighborRouteItem] = supportNeighborTerminal;
                }
                supportNeighborTerminal.AddRouteItems(arg.SupportNeighborInfo.cachePassedRouteItems);
            }
        }

        /// <summary>
        /// 隣の支持物を取得する。
        /// </summary>
        private static DbEntity SearchAtRoute_GetNeighborSupport(SupportNeighborInfo supportNeighborInfo, ContainerNode routeNode, Line routeLine, Point startPoint, Point searchVector, Point endPoint, ref Point neighborSupportPoint)
        {
            // Returns the nearest support or sleeve ahead of startPoint on the route and no
            // farther than endPoint, writing its position to neighborSupportPoint; returns null
            // when the route entity is missing or nothing qualifies.
            if (supportNeighborInfo.database.FindEntity(routeNode.ID) is FacilityEntity route)
            {
                DbEntity neighborSupport = null;
                var supports = new List<DbEntity>();

                // 経路に設定されているリンクエンティティを取得。
                var linkedEntities = route.GetLinkedList();
                // Only linked entities that are Support objects are collected here.
                if (linkedEntities != null)
                {
                    foreach (var linkedEntityID in linkedEntities)
                    {
                        var supportItem = supportNeighborInfo.database.FindEntity(linkedEntityID);
                        if (supportItem is Support support)
                        {
                            supports.Add(support);
                        }
                    }
                }

                // 紐付いているスリーブは経路情報に含まれないため探しに行く。
                if (supportNeighborInfo.sleeveEntitiesByRoute != null)
                {
                    List<DbEntity> entities = null;
                    // Sleeves registered for this route ID are appended, since they are not in the
                    // route's linked list.
                    if (supportNeighborInfo.sleeveEntitiesByRoute.TryGetValue(routeNode.ID, ref entities))
                    {
                        supports.AddRange(entities);
                    }
                }

                double lowLength = 0;

                foreach (var item
                    in supports)
                {
                    // Each candidate is tested against the supports already passed on this route;
                    // the same support may still be found on a different route ID.
                    var entityKey = new EntityKey(item.ExternalID, item.ID);

                    // 通過済みの支持物は対象外。
                    if (supportNeighborInfo.cachePassedSupports.Contains(new Tuple<EntityKey, uint>(entityKey, routeNode.ID)))
                    {
                        continue;
                    }

                    var supportPoint = new Point();

                    if (item is Support support)
                    {
                        // A support must list this route among its linked routes and give a point
                        // on it; otherwise it cannot be placed and is skipped.
                        if (!support.GetLinkedRouteEntities().Contains(route.ID) || !support.TryGetSupportRoutePoint(route, false, ref supportPoint))
                        {
                            continue;
                        }

                        var isTarget = false;
                        // AtNoBracing accepts supports that are not anti-seismic or that use their
                        // own weight, AtDisplay accepts only anti-seismic supports, None accepts
                        // all; an unlisted mode value leaves isTarget false.
                        switch (supportNeighborInfo.collectMode)
                        {
                            case FindSupportNeighborCollectMode.AtNoBracing:
                                isTarget = !support.IsAntiseismicSupport || support.UseOwnWeight;
                                break;
                            case FindSupportNeighborCollectMode.AtDisplay:
                                isTarget = support.IsAntiseismicSupport;
                                break;
                            case FindSupportNeighborCollectMode.None:
                                isTarget = true;
                                break;
                        }
                        if (!isTarget)
                        {
                            // 対象外でも終了対象の支持物は採用する。
                            if (supportNeighborInfo.finishEntityIDs == null || !supportNeighborInfo.finishEntityIDs.Contains(item.ID))
                            {
                                continue;
                            }
                        }
                    }
                    else if (item is ISleeve sleeve)
                    {
                        // Sleeves are taken at their support base point and are not filtered by
                        // collectMode or finishEntityIDs.
                        supportPoint = sleeve.SupportBasePoint;
                    }
                    else
                    {
                        continue;
                    }

                    // The candidate's Point.Valvavan value against the search vector, measured
                    // from startPoint, is its distance along the search; 0.001 is allowed either
                    // side so points right at the start or end still count.
                    var flow = Point.Valvavan(supportPoint - startPoint, searchVector);
                    if (flow < -0.001)
                    {
                        // 進行方向と逆なので対象外。
                        continue;
                    }
                    var limit = endPoint - startPoint;
                    if (flow > Point.Valvavan(limit, searchVector) + 0.001)
                    {
                        // 範囲を逸脱してるので対象外。
                        continue;
                    }
                    // Keeps the candidate with the smallest value; for values 300, 120 and -5 with
                    // an end value of 200, -5 is behind, 300 is past the end, and 120 wins.
                    if (neighborSupport == null || flow < lowLength)
                    {
                        neighborSupport = item;
                        neighborSupportPoint = supportPoint;
                        lowLength = flow;
                    }
                }
                return neighborSupport;
            }
            return null;
        }

        /// <summary>
        /// 経路を順に探す4230。
        /// </summary>
        /// <param name="searchArgStack"></param>
        /// <param name="arg"></param>
        private static void SearchAtRoute(SearchArgStack searchArgStack, SearchAtRouteArg arg)
        {
            SupportNeighborTerminal supportNeighborTerminal = null;

            // Searches one route in one direction from CenterStartPoint. The route ends in a
            // terminal, a support, a length limit, a notch branch, or the next joint, and each
            // outcome either records a terminal or pushes follow-up entries onto searchArgStack.
            if (arg.SupportNeighborInfo.database.FindEntity(arg.RouteNode.ID) is FacilityEntity route)
            {
                var isVertical = route.IsVerticalRoute();
                var isNestVertical = false;
                var isTerminal = false;
                // A search that started on a vertical route stops at the first non-vertical route.
                if (arg.SupportNeighborInfo.isSupportForVerticalRoute)
                {
                    // 起点が縦配管系統の場合、横配管系統へは進まない。
                    if (!isVertical)
                    {
                        isTerminal = true;
                    }
                }
                else if (isVertical)
                {
                    // 起点が横配管系統の場合、シャフトや長い縦配管系統へは進まない。
                    if (route.IsShaft)
                    {
                        isTerminal = true;
                    }
                    else
                    {
                        // For a horizontal search, a vertical route becomes a stop once the
                        // lengths of its parallel route nodes add up to 4000 or more; for example
                        // 2500 and 1800 give 4300 and stop it.
                        double max = 0;
                        foreach (var node in arg.RouteNode.GetParallel())
                        {
                            if (node.IsRoute() == false)
                            {
                                continue;
                            }
                            var lcube = node.Movement.GetLine();
                            max += lcube.Length();
                            if (max >= 4000)
                            {
                                isNestVertical = true;
                            }
                        }
                        if (isNestVertical)
                        {
                            isTerminal = true;
                        }
                    }
                }
                // Checked only when not already stopping, so a purpose mismatch never changes an
                // existing stop reason.
                if (!isTerminal && arg.SupportNeighborInfo.purposeID != 0 && arg.SupportNeighborInfo.purposeID != arg.RouteNode.PurposeID)
                {
                    // 用途が異なる経路へは進まない。
                    isTerminal = true;
                }
                if (isTerminal)
                {
                    // The terminal is keyed by the last route item on the current path and tagged
                    // with StartEntityID, and the route being refused is not added.
                    var lastIndex = arg.SupportNeighborInfo.cachePassedRouteItems.Count - 1;
                    var supportNeighborRouteItem = arg.SupportNeighborInfo.cachePassedRouteItems[lastIndex];
                    supportNeighborTerminal = null;
                    if (!arg.SupportNeighborInfo.supportNeighborTerminals.TryGetValue(supportNeighborRouteItem, out supportNeighborTerminal))
                    {
                        supportNeighborTerminal = new SupportNeighborTerminal(0, arg.StartEntityID);
                        arg.SupportNeighborInfo.supportNeighborTerminals[supportNeighborRouteItem] = supportNeighborTerminal;
                    }
                    supportNeighborTerminal.AddRouteItems(arg.SupportNeighborInfo.cachePassedRouteItems);
                    return;
                }

                // The centre line runs from the port-1 centre to the port-2 centre, built with
                // GetRouteCenterPoint so duct parts give edge-centre points.
                var p2 = GetRouteCenterPoint(arg.SupportNeighborInfo.database, arg.RouteNode, 2);
                var p1 = GetRouteCenterPoint(arg.SupportNeighborInfo.database, arg.RouteNode, 1);
                var routeLine = new Line(p1, p2);

                var endPoint = new Point();
                // A search vector facing against the route vector ends at the line's start,
                // otherwise at its end.
                if (Point.Valvavan(arg.RouteNode.Movement.Vector, arg.SearchVector) < 0)
                {
                    endPoint = routeLine.S;
                }
                else
                {
                    endPoint = routeLine.E;
                }

                var searchEndPoint = endPoint;

                // 終点側の分岐を探しに行く。
                var notchPassedNodes = new List<ContainerNode>();
                // Collects branch nodes from index 1 upward that lead somewhere and are not
                // already passed; these are side connections the search meets on the route.
                for (int i = 1; i < arg.RouteNode.BranchNodeCount; i++)
                {
                    var backRouteNode = arg.RouteNode;
                    if (backRouteNode.get_Branch(i).GetNodeToBranchingNodeOfOtherNodeSide(backRouteNode) != null && !arg.SupportNeighborInfo.cachePassedNodes.Contains(arg.RouteNode.get_Branch(i)))
                    {
                        notchPassedNodes.Add(arg.RouteNode.get_Branch(i));
                    }
                }

                double notchWidth = 0;
                if (notchPassedNodes.Count > 0)
                {
                    // 起点から近い順に並べる。
                    var newnotchPassedNodes = new List<ContainerNode>();

                    // Repeated selection sort: each pass drops branches behind CenterStartPoint
                    // (value below -0.001) and moves the nearest remaining one to the new list, so
                    // the result is ordered by distance along the search.
                    while (notchPassedNodes.Count > 0)
                    {
                        int mini = -1;
                        double minLength = 0;

                        for (int j = 0; j < notchPassedNodes.Count; j++)
                        {
                            var matchLength = Point.Valvavan(notchPassedNodes[j].Movement.OrignPoint - arg.CenterStartPoint, arg.SearchVector);
                            if (matchLength < -0.001)
                            {
                                notchPassedNodes.RemoveAt(j);
                                j += -1;
                            }
                            else if (mini < 0 || matchLength < minLength)
                            {
                                minLength = matchLength;
                                mini = j;
                            }
                        }

                        if (mini >= 0)
                        {
                            newnotchPassedNodes.Add(notchPassedNodes[mini]);
                            notchPassedNodes.RemoveAt(mini);
                        }
                    }
                    notchPassedNodes = newnotchPassedNodes;

                    if (notchPassedNodes.Count > 0)
                    {
                        // The nearest branch origin becomes the end of this leg, so the route is
                        // split there.
                        endPoint = notchPassedNodes[0].Movement.OrignPoint;
                        searchEndPoint = endPoint;
                        var node = arg.RouteNode;
                        // From the branch node, connector nodes are walked until a route node is
                        // found; that route's size decides the notch width.
                        ContainerNode fittingNode = notchPassedNodes[0].GetNodeToBranchingNodeOfOtherNodeSide(node);
                        if (!fittingNode.IsRoute())
                        {
                            while (true)
                            {
                                var backRouteNode = fittingNode;
                                fittingNode = fittingNode.GetNodeToBranchingNodeOfOtherNodeSide(node);
                                node = backRouteNode;
                                if (fittingNode.IsRoute())
                                {
                                    break;
                                }
                            }
                        }
                        var fittingRoute = arg.SupportNeighborInfo.database.FindEntity(fittingNode.ID) as FacilityEntity;
                        if (fittingRoute != null)
                        {
                            // Outside weight mode and for chained-point sizes, the search end is
                            // pulled back by half the branch route's width, or by the distance to
                            // the near side of a joint's bump rectangle when one exists, and
                            // notchWidth is kept for the restart point.
                            if (!(arg.SupportNeighborInfo.cacheLimitLength >= 0) && IsChainedPointRouteType(fittingRoute.get_ChainedItem(1).Size))
                            {
                                var rect = fittingRoute.get_ChainedItem(1).GetRectangle();
                                notchWidth = rect.Width;
                                var hs = notchWidth * 0.5;
                                if (notchPassedNodes[0].ID != 0)
                                {
                                    var joint = arg.SupportNeighborInfo.database.FindEntity(notchPassedNodes[0].ID) as DuctJoint;
                                    if (joint != null)
                                    {
                                        var chainedItem = joint.GetBumpChainItem();
                                        if (chainedItem != null)
                                        {
                                            var r = chainedItem.GetRectangle();
                                            notchWidth = r.Width;
                                            var v0 = arg.SearchVector * notchWidth * 0.5;
                                            var p = r.Center - v0;
                                            hs = Point.Valvavan(notchPassedNodes[0].Movement.OrignPoint - p, arg.SearchVector);
                                        }
                                    }
                                }
                                var v = arg.SearchVector * hs;
                                searchEndPoint -= v;
                            }
                        }
                    }
                }

                // Length of this leg along the search vector, from CenterStartPoint to the chosen
                // end point.
                var searchlength = Point.Valvavan(endPoint - arg.CenterStartPoint, arg.SearchVector);

                // 上限値の計算
                bool isLimit = false;
                double vlimit = arg.SupportNeighborInfo.cacheLimitLength;
                // With a limit set, a leg that would take TotalLength past it is cut short; for a
                // limit of 5000, TotalLength 4200 and a leg of 1500, the leg becomes 800 and
                // isLimit is set.
                if (vlimit >= 0)
                {
                    var totalLength = arg.TotalLength;
                    if (totalLength + searchlength > vlimit)
                    {
                        searchlength = vlimit - totalLength;
                        endPoint = arg.CenterStartPoint + arg.SearchVector * searchlength;
                        searchEndPoint = endPoint;
                        isLimit = true;
                    }
                }

                // The support search stops at searchEndPoint, so a support inside a notch's
                // half-width is not picked up on this leg.
                var neighborSupportPoint = new Point();

                // 隣の支持物を計算する。
                var supprt = SearchAtRoute_GetNeighborSupport(arg.SupportNeighborInfo,
                        arg.RouteNode, routeLine, arg.CenterStartPoint, arg.SearchVector, searchEndPoint, ref neighborSupportPoint);

                if (supprt != null)
                {
                    // A sleeve ends the item as Sleeve with end entity ID 0; a support keeps its
                    // own ID.
                    var endEdge = SupportNeighborRouteEdge.Support;
                    var endEntityID = supprt.ID;
                    if (supprt is ISleeve)
                    {
                        endEdge = SupportNeighborRouteEdge.Sleeve;
                        endEntityID = 0;
                    }
                    // The route item ends at the support point on both its centre span and its
                    // search span.
                    var item = new SupportNeighborRouteItem(route, routeLine, arg.SearchVector,
                        arg.CenterStartPoint, neighborSupportPoint, arg.StartPoint, neighborSupportPoint, arg.StartEdge, endEdge, arg.StartEntityID, endEntityID, arg.StartNode, null);
                    arg.SupportNeighborInfo.AddRouteItem(item);

                    if (arg.SupportNeighborInfo.exceedToEdge)
                    {
                        // Sleeves are always passed through when exceedToEdge is set; supports are
                        // passed through unless listed in finishEntityIDs.
                        if (!(supprt is Support) || !(arg.SupportNeighborInfo.finishEntityIDs != null && arg.SupportNeighborInfo.finishEntityIDs.Contains(supprt.ID)))
                        {
                            if (IsLoopRouteOfGetTerminalPoints(arg.SupportNeighborInfo, item))
                            {
                                return;
                            }
                            arg.SupportNeighborInfo.cachePassedRouteItems.Add(item);
                            var key = new EntityKey(supprt.ExternalID, supprt.ID);
                            arg.SupportNeighborInfo.cachePassedSupports.Add(new Tuple<EntityKey, uint>(key, arg.RouteNode.ID));

                            // searchArgs[0] runs first and searches the same route beyond the
                            // support with TotalLength grown by the distance covered;
                            // searchArgs[1] then unmarks the support and drops the item from the
                            // path.
                            var searchArgs = new SearchArg[2];
                            // 支持物の先を探しに行く。
                            searchArgs[0] = new SearchAtRouteArg(arg.SupportNeighborInfo, arg.RouteNode, endEntityID, null, endEdge,
                                                            neighborSupportPoint, neighborSupportPoint,
                                                            arg.SearchVector, Point.Valvavan(neighborSupportPoint - arg.CenterStartPoint, arg.SearchVector) + arg.TotalLength);
                            // 戻ってきたらキャッシュから外す。
                            searchArgs[1] = new SearchAtRouteArg_ReturnByNextSupport(arg.SupportNeighborInfo, key, arg.RouteNode.ID);
                            searchArgStack.Push(searchArgs);
                            return;
                        }
                    }

                    // Without passing through, the support ends the path: its terminal gets the
                    // cached path followed by this final item.
                    supportNeighborTerminal = null;
                    if (!arg.SupportNeighborInfo.supportNeighborTerminals.TryGetValue(item, out supportNeighborTerminal))
                    {
                        supportNeighborTerminal = new SupportNeighborTerminal(0, supprt.ID);
                        arg.SupportNeighborInfo.supportNeighborTerminals[item] = supportNeighborTerminal;
                    }

                    supportNeighborTerminal.AddRouteItems(arg.SupportNeighborInfo.cachePassedRouteItems);

                    supportNeighborTerminal.AddRouteItem(item);
                }
                else if (isLimit)
                {
                    // The leg stopped at the length limit: a Limit item is recorded, pushed
                    // briefly onto the path so its terminal receives the whole path, then removed
                    // again.
                    var supprt2b = new SupportNeighborRouteItem(route, routeLine, arg.SearchVector,
                        arg.CenterStartPoint, endPoint, arg.StartPoint, searchEndPoint, arg.StartEdge, SupportNeighborRouteEdge.Limit, arg.StartEntityID, 0, arg.StartNode, null);
                    arg.SupportNeighborInfo.AddRouteItem(supprt2b);
                    arg.SupportNeighborInfo.cachePassedRouteItems.Add(supprt2b);
                    supportNeighborTerminal = null;
                    if (!arg.SupportNeighborInfo.supportNeighborTerminals.TryGetValue(supprt2b, out supportNeighborTerminal))
                    {
                        supportNeighborTerminal = new SupportNeighborTerminal(0, 0);
                        arg.SupportNeighborInfo.supportNeighborTerminals[supprt2b] = supportNeighborTerminal;
                    }
                    supportNeighborTerminal.AddRouteItems(arg.SupportNeighborInfo.cachePassedRouteItems);

                    var idex = arg.SupportNeighborInfo.cachePassedRouteItems.Count - 1;
                    arg.SupportNeighborInfo.cachePassedRouteItems.RemoveAt(idex);
                }
                else if (notchPassedNodes.Count >= 1)
                {
                    // The leg stopped at the nearest notch branch; an item ending there is
                    // recorded and kept on the path.
                    var nchknode1 = notchPassedNodes[0];
                    var nchkEdge = SupportNeighborRouteItem.GetSupportNeighborRouteEdge(arg.SupportNeighborInfo.database, nchknode1);
                    var item = new SupportNeighborRouteItem(route, routeLine, arg.SearchVector,
                        arg.CenterStartPoint, endPoint, arg.StartPoint, searchEndPoint, arg.StartEdge, nchkEdge, arg.StartEntityID, nchknode1.ID, arg.StartNode, nchknode1);
                    arg.SupportNeighborInfo.AddRouteItem(item);
                    arg.SupportNeighborInfo.cachePassedRouteItems.Add(item);

                    // Entries run in array order: explore the branch at the notch, mark the notch
                    // as passed, continue along this route from the notch, then drop the item from
                    // the path. The notch stays marked afterwards.
                    var searchArgs = new SearchArg[4];

                    searchArgs[0] = new SearchAtJointXArg(arg.SupportNeighborInfo, nchknode1, arg.RouteNode, arg.TotalLength + searchlength);
                    searchArgs[1] = new SearchAtRouteArg_AddCachePassedNode(arg.SupportNeighborInfo, nchknode1);

                    searchArgs[2] = new SearchAtRouteArg(arg.SupportNeighborInfo,
                                    arg.RouteNode, nchknode1.ID, nchknode1, nchkEdge,
                                    endPoint, searchEndPoint + arg.SearchVector * notchWidth, arg.SearchVector, arg.TotalLength + searchlength);
                    searchArgs[3] = new SearchAtRouteArg_ReturnByNextJoint(arg.SupportNeighborInfo, null);
                    searchArgStack.Push(searchArgs);
                }
                else
                {
                    // The route port on the side the search is heading, 1 when running against the
                    // route vector, 2 otherwise.
                    short portNo;
                    if (Point.Valvavan(arg.RouteNode.Movement.Vector, arg.SearchVector) < 0)
                    {
                        portNo = 1;
                    }
                    else
                    {
                        portNo = 2;
                    }

                    var firstNode = arg.RouteNode;
                    var oNode = arg.RouteNode.GetNodeOfPortNoSide(portNo);

                    var passedNodes = new List<ContainerNode>();
                    // Connector nodes up to the next main node are marked passed and remembered so
                    // ReturnByNextJoint can unmark them.
                    if (!oNode.IsMainNode())
                    {
                        // 経路ノード以外は、連結ノードで先に進める。
                        while (true)
                        {
                            passedNodes.Add(oNode);
                            arg.SupportNeighborInfo.cachePassedNodes.Add(oNode);
                            var preadyRouteNode = oNode.GetNodeToBranchingNodeOfOtherNodeSide(firstNode);
                            // 接続点ノードは先に進んでいる。
                            firstNode = oNode;
                            oNode = preadyRouteNode;
                            if (preadyRouteNode.IsMainNode())
                            {
                                break;
                            }
                        }
                    }

                    var routeEndPoint = endPoint;
                    var searchRouteEndPoint = searchEndPoint;
                    // Outside weight mode, chained-point sizes end the search span at the
                    // chained-item point of the exit port.
                    if (!(arg.SupportNeighborInfo.cacheLimitLength >= 0) && IsChainedPointRouteType(route.Size))
                    {
                        if (Point.Valvavan(arg.RouteNode.Movement.Vector, arg.SearchVector) < 0)
                        {
                            searchRouteEndPoint = route.get_ChainedItem(1).Point;
                        }
                        else
                        {
                            searchRouteEndPoint = route.get_ChainedItem(2).Point;
                        }
                    }

                    // 角部がL字の場合に、角部補正を行う。
                    if (oNode.IsWedgeNode())
                    {
                        // If the next node is a wedge, the end is pushed forward by half the
                        // parent route's first chained-item width, and the search end follows only
                        // for sizes that are not chained-point types outside weight mode.
                        var wedgeParentNode = oNode.GetWedgeParentRouteNode();
                        if (wedgeParentNode != null)
                        {
                            var wedgeParentRoute = arg.SupportNeighborInfo.database.FindEntity(wedgeParentNode.ID) as FacilityEntity;
                            if (wedgeParentRoute != null)
                            {
                                var rect = wedgeParentRoute.get_ChainedItem(1).GetRectangle();
                                var offset = arg.SearchVector * rect.Width * 0.5;
                                routeEndPoint += offset;
                                if (!(arg.SupportNeighborInfo.cacheLimitLength >= 0) && !IsChainedPointRouteType(wedgeParentRoute.get_ChainedItem(1).Size))
                                {
                                    searchRouteEndPoint += offset;
                                }
                            }
                        }
                    }

                    var routeItem = new SupportNeighborRouteItem(route, routeLine, arg.SearchVector,
                           arg.CenterStartPoint, routeEndPoint, arg.StartPoint, searchRouteEndPoint, arg.StartEdge
                              , SupportNeighborRouteItem.GetSupportNeighborRouteEdge(arg.SupportNeighborInfo.database, oNode), arg.StartEntityID, oNode.ID, arg.StartNode, oNode);
                    // A route item that brings the path back onto the first item's start is
                    // dropped, and nothing is pushed, so that path ends without a terminal.
                    if (!IsLoopRouteOfGetTerminalPoints(arg.SupportNeighborInfo, routeItem))
                    {
                        arg.SupportNeighborInfo.AddRouteItem(routeItem);
                        arg.SupportNeighborInfo.cachePassedRouteItems.Add(routeItem);
                        var searchArgs = new SearchArg[2];

                        // Wedges and fittings with three or more chained items go to
                        // SearchAtJointX; others go to SearchAtJoint2.
                        if (SearchAtRoute_IsJointX(arg.SupportNeighborInfo, oNode))
                        {
                            searchArgs[0] = new SearchAtJointXArg(arg.SupportNeighborInfo, oNode, arg.RouteNode, arg.TotalLength + searchlength);
                        }
                        else
                        {
                            searchArgs[0] = new SearchAtJoint2Arg(arg.SupportNeighborInfo, oNode, arg.RouteNode, arg.TotalLength + searchlength);
                        }
                        // Runs after the joint search and undoes what this leg added: the
                        // connector marks and this route item on the path.
                        searchArgs[1] = new SearchAtRouteArg_ReturnByNextJoint(arg.SupportNeighborInfo, passedNodes);
                        searchArgStack.Push(searchArgs);
                    }
                }
            }
        }

        /// <summary>
        /// 角部が3連結以上もしくはL字かどうかを判定する。
        /// </summary>
        private static bool SearchAtRoute_IsJointX(SupportNeighborInfo supportNeighborInfo, ContainerNode fittingNode)
        {
            // Returns true for wedge nodes and for fittings whose entity has three or more chained
            // items; a missing entity counts as two-way.
            if (fittingNode.IsWedgeNode())
            {
                return true;
            }
            var fitting = supportNeighborInfo.database.FindEntity(fittingNode.ID) as FacilityEntity;
            if (fitting != null && fitting.ChainedItems != null && fitting.ChainedItems.Count >= 3)
            {
                return true;
            }
            return false;
        }

        private static void SearchAtRoute_AddCachePassedNode(SearchArgStack searchArgStack, SearchAtRouteArg_AddCachePassedNode arg)
        {
            // Marks a notch node as passed so the continued route search does not pick the same
            // branch again.
            arg.SupportNeighborInfo.cachePassedNodes.Add(arg.PassedNode);
        }

        private static bool IsLoopRouteOfGetTerminalPoints(SupportNeighborInfo supportNeighborInfo, SupportNeighborRouteItem lastRouteItem)
        {
            // An empty path cannot loop.
            if (supportNeighborInfo.cachePassedRouteItems.Count == 0)
            {
                return false;
            }
            Point pts, pte;
            pts = supportNeighborInfo.cachePassedRouteItems[0].CenterS;
            pte = lastRouteItem.CenterE;
            // A loop is reported when Line.IsOnLine places the first path item's CenterS on the
            // span from the new item's CenterS to its CenterE.
            if (Line.IsOnLine(lastRouteItem.CenterS, pte, pts))
            {
                return true;
            }
            return false;
        }

        private static void SearchAtRoute_ReturnByNextJoint(SearchArgStack searchArgStack, SearchAtRouteArg_ReturnByNextJoint arg)
        {
            // Null is passed by the notch case, which has no connector nodes to unmark.
            if (arg.NotchPassedNodes != null)
            {
                foreach (var passedNode in arg.NotchPassedNodes)
                {
                    arg.SupportNeighborInfo.cachePassedNodes.Remove(passedNode);
                }
            }
            // Removes the last item of the path; it relies on every push of this entry following
            // exactly one add to cachePassedRouteItems.
            var index = arg.SupportNeighborInfo.cachePassedRouteItems.Count - 1;
            arg.SupportNeighborInfo.cachePassedRouteItems.RemoveAt(index);
        }

        private static void SearchAtRoute_ReturnByNextSupport(SearchArgStack searchArgStack, SearchAtRouteArg_ReturnByNextSupport arg)
        {
            // Unmarks the support on this route and removes the item that ended at it, undoing the
            // adds made before the search went past the support.
            arg.SupportNeighborInfo.cachePassedSupports.Remove(new Tuple<EntityKey, UInt32>(arg.EntityKey, arg.RouteID));

            var index = arg.SupportNeighborInfo.cachePassedRouteItems.Count - 1;
            arg.SupportNeighborInfo.cachePassedRouteItems.RemoveAt(index);
        }


        /// <summary>
        /// Base of all stack entries; SearchStack picks the handler from the concrete type.
        /// </summary>
        private class SearchArg
        {
            public SupportNeighborInfo SupportNeighborInfo;

            public SearchArg(SupportNeighborInfo supportNeighborInfo)
            {
                this.SupportNeighborInfo = supportNeighborInfo;
            }
        }

        /// <summary>
        /// 角部の処理2.4100・4150は分類Aの場合（2連結もしくは）。
        /// </summary>
        private class SearchAtJoint2Arg : SearchArg
        {
            /// <summary>
            /// FittingNode is the joint being entered, BeforeNode the route the search came from,
            /// and TotalLength the distance already travelled up to the joint.
            /// </summary>
            public ContainerNode FittingNode;
            public ContainerNode BeforeNode;
            public double TotalLength;

            public SearchAtJoint2Arg(SupportNeighborInfo supportNeighborInfo, ContainerNode fittingNode, ContainerNode beforeNode, double totalLength) : base(supportNeighborInfo)
            {
                this.FittingNode = fittingNode;
                this.BeforeNode = beforeNode;
                this.TotalLength = totalLength;
            }
        }

        /// <summary>
        /// Cleanup entry that SearchAtJoint2 leaves on the outer stack to unmark the fitting and
        /// its connector nodes.
        /// </summary>
        private class SearchAtJoint2Arg_ReturnByNextRoute : SearchArg
        {
            public ContainerNode FittingNode;
            public List<ContainerNode> NotchPassedNodes;

            public SearchAtJoint2Arg_ReturnByNextRoute(SupportNeighborInfo supportNeighborInfo, ContainerNode fittingNode, List<ContainerNode> notchPassedNodes) : base(supportNeighborInfo)
            {
                this.FittingNode = fittingNode;
                this.NotchPassedNodes = notchPassedNodes;
            }
        }

        /// <summary>
        /// Same fields as SearchAtJoint2Arg, dispatched to SearchAtJointX.
        /// </summary>
        private class SearchAtJointXArg : SearchArg
        {
            public ContainerNode FittingNode;
            public ContainerNode BeforeNode;
            public double TotalLength;

            public SearchAtJointXArg(SupportNeighborInfo supportNeighborInfo, ContainerNode fittingNode, ContainerNode beforeNode, double totalLength) : base(supportNeighborInfo)
            {
                this.FittingNode = fittingNode;
                this.BeforeNode = beforeNode;
                this.TotalLength = totalLength;
            }
        }

        /// <summary>
        /// Describes one leg of the search along a single route.
        /// </summary>
        private class SearchAtRouteArg : SearchArg
        {
            public ContainerNode RouteNode;
            public UInt32 StartEntityID;
            /// <summary>
            /// StartNode, StartEdge and StartEntityID describe where the leg began and are copied
            /// into every route item it creates; StartNode is null for the first leg and legs after
            /// a support.
            /// </summary>
            public ContainerNode StartNode;
            public SupportNeighborRouteEdge StartEdge;
            /// <summary>
            /// CenterStartPoint is where distances and support positions are measured from;
            /// StartPoint may differ, being offset for notches and wedges, and is only stored in
            /// route items.
            /// </summary>
            public Point CenterStartPoint;
            public Point StartPoint;
            /// <summary>
            /// Direction of travel; Point.Valvavan values against it decide which points lie ahead.
            /// </summary>
            public Point SearchVector;
            /// <summary>
            /// Distance covered before this leg, compared with cacheLimitLength.
            /// </summary>
            public double TotalLength;

            public SearchAtRouteArg(SupportNeighborInfo supportNeighborInfo, ContainerNode routeNode, UInt32 startEntityID, ContainerNode startNode, SupportNeighborRouteEdge startEdge, Point centerStartPoint, Point startPoint, Point searchVector, double totalLength) : base(supportNeighborInfo)
            {
                this.RouteNode = routeNode;
                this.StartEntityID = startEntityID;
                this.StartNode = startNode;
                this.StartEdge = startEdge;
                this.CenterStartPoint = centerStartPoint;
                this.StartPoint = startPoint;
                this.SearchVector = searchVector;
                this.TotalLength = totalLength;
            }
        }

        /// <summary>
        /// Cleanup entry for a finished leg; holds the connector nodes to unmark, or null.
        /// </summary>
        private class SearchAtRouteArg_ReturnByNextJoint : SearchArg
        {
            public List<ContainerNode> NotchPassedNodes;

            public SearchAtRouteArg_ReturnByNextJoint(SupportNeighborInfo supportNeighborInfo, List<ContainerNode> notchPassedNodes) : base(supportNeighborInfo)
            {
                this.NotchPassedNodes = notchPassedNodes;
            }
        }

        /// <summary>
        /// Cleanup entry for a passed support, keyed by the support and the route ID it was passed
        /// on.
        /// </summary>
        private class SearchAtRouteArg_ReturnByNextSupport : SearchArg
        {
            public EntityKey EntityKey;
            public UInt32 RouteID;

            public SearchAtRouteArg_ReturnByNextSupport(SupportNeighborInfo supportNeighborInfo, EntityKey entityKey, UInt32 routeID) : base(supportNeighborInfo)
            {
                this.EntityKey = entityKey;
                this.RouteID = routeID;
            }
        }

        /// <summary>
        /// Entry that marks one node as passed when it is popped.
        /// </summary>
        private class SearchAtRouteArg_AddCachePassedNode : SearchArg
        {
            public ContainerNode PassedNode;

            public SearchAtRouteArg_AddCachePassedNode(SupportNeighborInfo supportNeighborInfo, ContainerNode passedNode) : base(supportNeighborInfo)
            {
                this.PassedNode = passedNode;
            }
        }

        /// <summary>
        /// Explicit stack of pending work so that long route chains do not nest calls for every
        /// leg.
        /// </summary>
        private class SearchArgStack
        {
            private List<SearchArg> list;

            public SearchArgStack()
            {
                this.list = new List<SearchArg>();
            }

            public int Count
            {
                get
                {
                    var r = this.list.Count;
                    // Keeps this instance reachable until the count has been read.
                    GC.KeepAlive(this);
                    return r;
                }
            }


            /// <summary>
            /// Every argument is inserted at the same index, so the array ends up reversed on the
            /// list and args[0] is popped first; for [A, B] on top of X the list becomes X, B, A.
            /// </summary>
            public void Push(params SearchArg[] args)
            {
                var index = this.list.Count;
                foreach (var it in args)
                {
                    this.list.Insert(index, it);
                }
                // More than 100000 pending entries throws an exception instead of growing further.
                if (this.list.Count > 100000)
                {
                    throw new Exception("多分スタックオーバーフローが起きてる。");
                }
                GC.KeepAlive(this);
            }

            /// <summary>
            /// Inserts one entry at a chosen position, with no size check; index 0 places it under
            /// everything else, so it runs last.
            /// </summary>
            public void Push(int index, SearchArg arg)
            {
                this.list.Insert(index, arg);
                GC.KeepAlive(this);
            }

            /// <summary>
            /// Takes the most recently pushed entry; an empty stack gives null.
            /// </summary>
            public SearchArg Pop()
            {
                if (this.list.Count == 0)
                {
                    GC.KeepAlive(this);
                    return null;
                }
                var last = this.list.Count - 1;
                var it = this.list[last];
                this.list.RemoveAt(this.list.Count - 1);
                GC.KeepAlive(this);
                return it;
            }
        }

        /// <summary>
        /// Runs entries until the stack is empty; handlers may push more entries onto the same
        /// stack, which are processed in this loop.
        /// </summary>
        private static void SearchStack(SearchArgStack searchArgStack)
        {
            if (searchArgStack.Count <= 0)
            {
                return;
            }
            do
            {
                var arg = searchArgStack.Pop();
                // Each argument type maps to one handler; an entry of any other type is popped and
                // dropped.
                if (typeof(SearchAtJoint2Arg).IsInstanceOfType(arg))
                {
                    SearchAtJoint2(searchArgStack, (SearchAtJoint2Arg)arg);
                }
                else if (typeof(SearchAtJointXArg).IsInstanceOfType(arg))
                {
                    SearchAtJointX(searchArgStack, (SearchAtJointXArg)arg);
                }
                else if (typeof(SearchAtRouteArg).IsInstanceOfType(arg))
                {
                    SearchAtRoute(searchArgStack, (SearchAtRouteArg)arg);
                }
                else if (typeof(SearchAtRouteArg_ReturnByNextJoint).IsInstanceOfType(arg))
                {
                    SearchAtRoute_ReturnByNextJoint(searchArgStack, (SearchAtRouteArg_ReturnByNextJoint)arg);
                }
                else if (typeof(SearchAtJoint2Arg_ReturnByNextRoute).IsInstanceOfType(arg))
                {
                    SearchAtJoint2_ReturnByNextRoute(searchArgStack, (SearchAtJoint2Arg_ReturnByNextRoute)arg);
                }
                else if (typeof(SearchAtRouteArg_ReturnByNextSupport).IsInstanceOfType(arg))
                {
                    SearchAtRoute_ReturnByNextSupport(searchArgStack, (SearchAtRouteArg_ReturnByNextSupport)arg);
                }
                else if (typeof(SearchAtRouteArg_AddCachePassedNode).IsInstanceOfType(arg))
                {
                    SearchAtRoute_AddCachePassedNode(searchArgStack, (SearchAtRouteArg_AddCachePassedNode)arg);
                }
            } while (searchArgStack.Count > 0);
        }

        /// <summary>
        /// Starts a search from startPoint along searchVector on routeNode; the first leg has
        /// TotalLength 0, no StartNode, and the same point as centre start and start.
        /// </summary>
        internal static void Search(
            SupportNeighborInfo supportNeighborInfo
            , ContainerNode routeNode
            , UInt32 startEntityID, SupportNeighborRouteEdge startEdge
            , Point startPoint, Point searchVector)
        {

            var searchArgStack = new SearchArgStack();

            searchArgStack.Push(new SearchAtRouteArg(supportNeighborInfo, routeNode, startEntityID, null, startEdge, startPoint, startPoint, searchVector, 0));

            SearchStack(searchArgStack);
        }

        /// <summary>
        /// 経路を検索する。
        /// </summary>
        /// <param name="routeEntities">経路</param>
        /// <param name="isVertical">経路が縦引きの時。</param>
        public static List<SupportNeighborRouteItem> FindTerminalRouteItems(Database database
                                                                                , DbEntities routeEntities
                                                                                , bool isVertical
                                                                                , IDrawingSurface drawingSurface)
        {
            // Explores each route in routeEntities from its middle in both directions and returns,
            // for every terminal found, the last displayed route item on its path.
            var result = new List<SupportNeighborRouteItem>();
            // すでに隣の経路を探査した経路ID。
            var passedRouteIDs = new HashSet<UInt32>();
            foreach (DbEntity entity in routeEntities)
            {
                // Routes already reached by an earlier search are skipped, so a connected run is
                // searched once.
                if (passedRouteIDs.Contains(entity.ID))
                {
                    // すでに探査した経路のため、スキップする。
                    continue;
                }

                // 手持ちの経路を全て探査する。
                if (entity is FacilityEntity route && route.IsRoute())
                {

                    // Only routes matching the requested orientation are used as starting points.
                    if (isVertical)
                    {
                        // 縦引きで横引の経路は縦引き経路に干渉しない。
                        if (!route.IsVerticalRoute())
                        {
                            continue;
                        }
                    }
                    else
                    {
                        // 横引きで縦引の経路は横引き経路に干渉しない。
                        if (route.IsVerticalRoute())
                        {
                            continue;
                        }
                    }

                    // A route without a container node cannot be walked.
                    var containerNode = route.GetContainerNode();
                    if (containerNode == null)
                    {
                        // 行く場所が無い。
                        continue;
                    }

                    var line = containerNode.Movement.GetLine();
                    // Routes shorter than 0.001 are skipped.
                    if (line.Length() < 0.001)
                    {
                        // 長さなし。
                        continue;
                    }

                    // For horizontal searches the start direction is flattened to a unit XY
                    // vector; routes with XY length below 0.001 are skipped because they cannot
                    // give one.
                    var orgDir = containerNode.Movement.Vector;
                    if (!isVertical)
                    {
                        var xyline = containerNode.Movement.GetLine();
                        if (xyline.LengthXY() < 0.001)
                        {
                            continue;
                        }
                        orgDir = orgDir.UnitVectorXY();
                    }
                    var routeLine = containerNode.Movement.GetLine();
                    // Both directions start at the middle of the route's line.
                    var centerProjectionPoint = routeLine.Middle;

                    // Two passes: the first along orgDir, the second along its reverse, each with
                    // fresh state.
                    for (var loopParameter = 0; loopParameter < 2; ++loopParameter)
                    {
                        // 経路の中央から一方向に探査する。
                        var sni = new SupportNeighborInfo(database);

                        // Each pass uses no length limit, passes through supports and sleeves
                        // toward edges, accepts every support, and creates the cache collections
                        // Search needs.
                        sni.isSupportForVerticalRoute = isVertical;
                        sni.purposeID = containerNode.PurposeID;
                        sni.exceedToEdge = true;
                        sni.cacheLimitLength = -1;
                        sni.collectMode = FindSupportNeighborCollectMode.None;
                        sni.cachePassedNodes = new HashSet<ContainerNode>();
                        sni.cachePassedRouteItems = new List<SupportNeighborRouteItem>();
                        sni.cachePassedSupports = new HashSet<Tuple<EntityKey, uint>>();

                        // Start edge Unknown and start entity 0 mark the middle of the route as
                        // the origin.
                        Search(sni, containerNode, 0, SupportNeighborRouteEdge.Unknown, centerProjectionPoint, orgDir);

                        // 端末ごとに、末尾から表示対象の経路アイテムを採用する。
                        foreach (var tmpVal in sni.supportNeighborTerminals.Values)
                        {
                            var codList = tmpVal;
                            SupportNeighborRouteItem item = null;
                            // Walks each terminal's path from its end backward and keeps the first
                            // item that passes the checks, so the item nearest the terminal is
                            // chosen.
                            for (var i = codList.PassedRouteItems.Count - 1; i >= 0; i -= 1)
                            {
                                var routeItem = codList.PassedRouteItems[i];

                                // In horizontal mode, items searching straight up or down, or
                                // tilted more than 44.9 from their own XY direction, are passed
                                // over.
                                if (!isVertical)
                                {
                                    // 横引きで縦方向に経路があったら採用しない。
                                    if (routeItem.SearchVector.IsParallel(Point.ZVector))
                                    {
                                        continue;
                                    }
                                    else if (routeItem.SearchVector.Angle(routeItem.SearchVector.UnitVectorXY()) > 44.9)
                                    {
                                        continue;
                                    }
                                }

                                // Only route entities shown as display primitives count; with a
                                // drawing surface, the entity must also be drawn on it.
                                if (database.FindEntity(routeItem.RouteID) is FacilityEntity tgentity && tgentity != null)
                                {
                                    if (tgentity.IsDisplayPrimitive())
                                    {

                                        if (drawingSurface != null)
                                        {
                                            if (!tgentity.IsDraw(drawingSurface))
                                            {
                                                continue;
                                            }
                                        }

                                        item = routeItem;

                                        break;
                                    }
                                }
                            }

                            if (item != null)
                            {
                                // When the chosen item is on the starting route, ResetNodeSE is
                                // called on it before it is returned.
                                if (item.RouteID == containerNode.ID)
                                {
                                    // 起点の経路の場合は、始終点ノードをリセットする。
                                    item.ResetNodeSE();
                                }
                                result.Add(item);
                            }
                        }

                        // 探査済みの経路IDをキャッシュする。
                        foreach (var item in sni.RouteItems)
                        {
                            // Every route touched by this pass, whether or not it produced a
                            // result, is excluded from starting later searches.
                            passedRouteIDs.Add(item.RouteID);
                        }

                        // The reversed direction is used by the second pass.
                        orgDir = -orgDir;
                    }

                }
            }
            return result;
        }

        /// <summary>
        /// 重量探査モード。
        /// </summary>
        /// <returns></returns>
        internal bool IsWeightMode => this.cacheLimitLength >= 0;

        /// <summary>
        /// 経路線分一覧。
        /// </summary>
        public List<SupportNeighborRouteItem> RouteItems
        {
            get
            {
                // Builds a new list of the set's items each time; the order follows the hash set's
                // enumeration.
                var r = new List<SupportNeighborRouteItem>();
                foreach (var arg in this.routeItems)
                {
                    r.Add(arg);
                }
                GC.KeepAlive(this);
                return r;
            }
        }

        public Dictionary<SupportNeighborRouteItem, SupportNeighborTerminal> SupportNeighborTerminals
        {
            get
            {
                // Returns the live dictionary, so changes by the caller affect this instance.
                return this.supportNeighborTerminals;
            }
        }

        /// <summary>
        /// 経路線分一覧。
        /// NOTE:歯抜け部を抹消したい場合は、CombineRouteItems()を使ってからリストを取得すること。
        /// </summary>
        public List<Line> RouteLines
        {
            get
            {
                var r = new List<Line>();
                // One line per route item from S to E; overlapping items of the same route stay
                // separate until CombineRouteItems merges them.
                foreach (var item in this.routeItems)
                {
                    var e = item.E;
                    var s = item.S;
                    var l = new Line(s, e);
                    r.Add(l);
                }
                GC.KeepAlive(this);
                return r;
            }
        }
        /// <summary>
        /// 経路線分XY。
        /// NOTE:歯抜け部を抹消したい場合は、CombineRouteItems()を使ってからリストを取得すること。
        /// </summary>
        public List<Line> RouteLinesXY
        {
            get
            {
                var r = new List<Line>();
                // Built the same way as RouteLines, from each item's S and E.
                foreach (var item in this.routeItems)
                {
                    var e = item.E;
                    var s = item.S;
                    var l = new Line(s, e);
                    r.Add(l);
                }
                GC.KeepAlive(this);
                return r;
            }
        }

        public double Weight
        {
            get
            {
                // Sum of the Weight of every stored route item; zero when none are stored.
                var r = 0.0;
                foreach (var item in this.routeItems)
                {
                    r += item.Weight;
                }

                GC.KeepAlive(this);
                return r;
            }
        }

        public double WeightN
        {
            get
            {
                // The total weight converted with Calc.KgToN.
                var r = Calc.KgToN(this.Weight);
                GC.KeepAlive(this);
                return r;
            }
        }

        /// <summary>
        /// 経路アイテムを追加する。
        /// </summary>
        /// <param name="routeItem"></param>
        public void AddRouteItem(SupportNeighborRouteItem routeItem)
        {
            // An item already in the set is ignored.
            if (this.routeItems.Contains(routeItem))
            {
                GC.KeepAlive(this);
                return;
            }
            this.routeItems.Add(routeItem);
            GC.KeepAlive(this);
        }

        /// <summary>
        /// The result is marshalled as a one-byte value for unmanaged callers.
        /// </summary>
        [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
        private static bool IsChainedPointRouteType(Size size)
        {
            // 連結点位置を採用する対象。
            if (size.IsRectDuctType())
            {
                // Rectangular ducts qualify unless IsElLacewayCategory is true; circular ducts
                // always qualify; every other size does not.
                if (!size.IsElLacewayCategory())
                {
                    return true;
                }
            }
            else if (size.IsCircleDuctType())
            {
                return true;
            }
            return false;
        }

        private static Line GetLongestLine(Point s0, Point e0, Point s1, Point e1)
        {
            // Both segments are reduced to directions so the second can be compared with the
            // first.
            var v0 = (e0 - s0).UnitVector();
            var v1 = (e1 - s1).UnitVector();
            Point vs, ve;
            // If the second segment points against the first, its ends are swapped so both run the
            // same way.
            if (Point.Valvavan(v0, v1) < 0)
            {
                vs = e1;
                ve = s1;
            }
            else
            {
                vs = s1;
                ve = e1;
            }
            Point startPoint, endPoint;
            // The start is whichever of s0 and the second start scores lower in Point.Valvavan
            // against v0, and the end whichever end scores higher, giving a line spanning both
            // segments.
            if (Point.Valvavan(s0, v0) < Point.Valvavan(vs, v0))
            {
                startPoint = s0;
            }
            else
            {
                startPoint = vs;
            }
            if (Point.Valvavan(e0, v0) > Point.Valvavan(ve, v0))
            {
                endPoint = e0;
            }
            else
            {
                endPoint = ve;
            }
            var result = new Line(startPoint, endPoint);

            return result;
        }

        /// <summary>
        /// 経路情報を統合連結を考慮して連結させる。
        /// </summary>
        public void CombineRouteItems()
        {
            SupportNeighborRouteItem check;
            // Works on a snapshot list while also updating the set, so merged items replace their
            // sources in both.
            var routeItems = this.RouteItems;
            for (var i = 0; i < routeItems.Count - 1; i++)
            {
                check = routeItems[i];

                for (var range = i + 1; range < routeItems.Count; range++)
                {
                    var next = routeItems[range];
                    // Two items merge only when they belong to the same route and
                    // Line.IsCrossOverLine reports their centre spans overlapping.
                    if (check.RouteID == next.RouteID && Line.IsCrossOverLine(check.CenterS, check.CenterE, next.CenterS, next.CenterE))
                    {
                        // 同じ経路で重なっているアイテムは、最長の線分に結合する。
                        var wk1 = GetLongestLine(check.CenterS, check.CenterE, next.CenterS, next.CenterE);
                        var tgline1 = GetLongestLine(check.S, check.E, next.S, next.E);
                        // The higher index is removed first so the lower index still points to the
                        // right item.
                        routeItems.RemoveAt(range);
                        routeItems.RemoveAt(i);
                        var item3item = new SupportNeighborRouteItem(check, wk1.S, wk1.E
                                                                              , tgline1.S, tgline1.E);
                        routeItems.Insert(i, item3item);
                        // The set loses both source items and gains the merged one, so RouteItems,
                        // RouteLines and Weight see the merged result.
                        this.routeItems.Remove(check);
                        this.routeItems.Remove(next);
                        this.routeItems.Add(item3item);

                        // 結合したアイテムを再度確認する。
                        i--;
                        // After a merge, i is stepped back and the inner loop left, so the merged
                        // item at i is compared again with all later items; three overlapping
                        // items A, B, C become AB and then ABC.
                        break;
                    }
                }
            }

            // Keeps this instance reachable until the merge loop has finished.
            GC.KeepAlive(this);
        }
    }
}
