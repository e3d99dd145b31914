/*
 * Adds a branch from a vertical run out to a given point. CreateVerticalRouteNode gathers the
 * straight run through a vertical node and takes its lowest and highest route segments. From these
 * it builds a bottom-to-top line with the header beyond each end, projects the point onto that
 * line, and tests the requested joint shape (upward L, downward L or tee) with CheckAddRouteTypeL
 * and CheckAddRouteTypeT. When a test names a side to connect from, CreateContainer adds a
 * two-vertex route from that header's origin to the tee point. The shape actually used and the
 * names of the failed shape checks go back through ioVerticalRouteShapeType. GetVectorRouteNode
 * resolves an ID and point to the segment on that route through GetVectorRouteNode_OnLinePoint.
 */
using ValleLia.Databases;
using ValleLia.Math;
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace ValleLia.Entities.Facility
{
    public partial class Container
    {
        /// <summary>
        /// IDから配線を取得する
        /// 指定した位置に垂直な配線がない場合に作る
        /// </summary>
        /// <param name="verticalRouteID">垂直配線ノードのID</param>
        /// <param name="point">垂直配線ノードに伸ばす点</param>
        /// <param name="ioVerticalRouteShapeType">作成した垂直配線の形状</param>
        /// <param name="offsetHeight">garyoの吹出し高さ</param>
        /// <param name="conectID">成功時垂直配線の呼出口に接続する枝のID</param>
        /// <returns>成功なら、1。失敗なら、0。</returns>
        /// <date>2017/10/25</date>
        [return: MarshalAs(UnmanagedType.U1)]
        public bool CreateVerticalRouteNode(uint verticalRouteID, Point point, ref string ioVerticalRouteShapeType, double offsetHeight, ref uint conectID)
        {
            ContainerNode node = GetNode(verticalRouteID);
            if (node != null)
            {
                // Only vertical nodes are handled; each failure path below returns false without
                // touching the ref arguments.
                if (node.IsVerticalVector())
                {
                    List<ContainerNode> lineNodes = node.GetStraight();
                    if ((lineNodes != null) && (lineNodes.Count > 0))
                    {
                        ContainerNode parentRouteNode = null;
                        ContainerNode branchRouteNode = null;
                        Line route = new Line();
                        // Among the run's nodes, the first route node becomes parentRouteNode and
                        // the last becomes branchRouteNode; with a single route node both refer to
                        // it.
                        for (int i = 0; i < lineNodes.Count; i++)
                        {
                            ContainerNode wnode = lineNodes[i];
                            if (wnode.IsRoute())
                            {
                                if (parentRouteNode == null)
                                {
                                    parentRouteNode = wnode;
                                }
                                branchRouteNode = wnode;
                            }
                        }
                        if ((parentRouteNode != null) && (branchRouteNode != null))
                        {
                            ContainerNode parentNode = null;
                            ContainerNode parentportNode = null;
                            ContainerNode branchNode = null;
                            ContainerNode targetNode = null;
                            Line parentLine = parentRouteNode.Movement.GetLine();
                            Line branchLine = branchRouteNode.Movement.GetLine();
                            // Swapped so that parentRouteNode is the segment with the lower
                            // midpoint. For example, midpoints at Z 5000 and 2000 swap so that the
                            // 2000 segment becomes the parent.
                            if (parentLine.Middle.Z > branchLine.Middle.Z)
                            {
                                ContainerNode swapNode = parentRouteNode;
                                parentRouteNode = branchRouteNode;
                                branchRouteNode = swapNode;
                                parentLine = parentRouteNode.Movement.GetLine();
                                branchLine = branchRouteNode.Movement.GetLine();
                            }
                            // route.S takes whichever end of the lower segment has the smaller Z,
                            // and parentportNode is the main node on that same side of the
                            // segment.
                            if (parentLine.S.Z < parentLine.E.Z)
                            {
                                // 垂直配線の下端を 親ノードに設定
                                route.S = parentLine.S;
                                parentportNode = parentRouteNode.GetMainNodeOfParentSide();
                            }
                            else
                            {
                                // 垂直配線の下端を 親ノードに設定
                                route.S = parentLine.E;
                                parentportNode = parentRouteNode.GetMainNodeOfBranchSide();
                            }
                            // In the same way, route.E takes the higher end of the upper segment,
                            // so route always runs upward, and branchNode is the header beyond
                            // that end.
                            if (branchLine.S.Z > branchLine.E.Z)
                            {
                                // 垂直配線の上端を 枝ノードに設定
                                route.E = branchLine.S;
                                branchNode = branchRouteNode.GetMainNodeOfParentSide();
                            }
                            else
                            {
                                // 垂直配線の上端を 枝ノードに設定
                                route.E = branchLine.E;
                                branchNode = branchRouteNode.GetMainNodeOfBranchSide();
                            }
                            Point point_cor1;
                            Point point_cor2;
                            Point point_tee;
                            // All three candidate points start as the click point projected onto
                            // the vertical line; CheckAddRouteTypeT may later move point_tee.
                            point_cor1 = route.Project(point);
                            point_cor2 = point_cor1;
                            point_tee = point_cor1;
                            string outShape = "T";
                            string message = "";
                            // Only the prefixes "UpL" and "DnL" are honoured. Null, empty or any
                            // other value falls back to "T", and text after the prefix, such as an
                            // earlier "|" report, is ignored.
                            if (!string.IsNullOrEmpty(ioVerticalRouteShapeType))
                            {
                                if (ioVerticalRouteShapeType.StartsWith("UpL"))
                                {
                                    outShape = "UpL";
                                }
                                else if (ioVerticalRouteShapeType.StartsWith("DnL"))
                                {
                                    outShape = "DnL";
                                }
                            }
                            switch (outShape)
                            {
                                case "UpL":
                                    {
                                        int bOver = 0;
                                        // The upward L uses ZVector scaled by -offsetHeight as its
                                        // offset and is checked against the upper header and its
                                        // segment.
                                        Point offset = Point.ZVector * -offsetHeight;
                                        if (CheckAddRouteTypeL(route, branchNode, branchRouteNode, point_cor2, offset, ref bOver))
                                        {
                                            // A positive bOver makes the upper header the source
                                            // of the new route. With zero or a negative value
                                            // nothing is created, but the other shapes are still
                                            // probed.
                                            if (bOver > 0)
                                            {
                                                parentNode = branchNode;
                                                targetNode = branchRouteNode;
                                            }
                                            point_tee = point_cor2;
                                            // Once the L is accepted, the other shapes are probed
                                            // only to report what is not possible: a failed tee
                                            // adds "T", and a failed downward L on the reversed
                                            // line, with no offset, adds "DnL".
                                            if (!CheckAddRouteTypeT(route, parentportNode, branchNode, lineNodes, offsetHeight, ref point_tee, ref bOver))
                                            {
                                                message += "T";
                                            }
                                            point_tee = point_cor2;
                                            // The downward-L probe needs the line running top to
                                            // bottom, as in the DnL case. route is left reversed
                                            // afterwards; the tee block below does not run on this
                                            // path.
                                            route.Swap();
                                            if (!CheckAddRouteTypeL(route, parentportNode, parentRouteNode, point_tee, Point.Empty, ref bOver))
                                            {
                                                message += "DnL";
                                            }
                                        }
                                        else
                                        {
                                            outShape = "T";
                                        }
                                        break;
                                    }
                                case "DnL":
                                    {
                                        int bOver = 0;
                                        // The downward L is tested on the reversed (top-to-bottom)
                                        // line with an upward offset against the lower header. The
                                        // line is swapped back before the tee probe and also on
                                        // failure, so the tee fallback always sees the
                                        // bottom-to-top line.
                                        route.Swap();
                                        Point offset = Point.ZVector * offsetHeight;
                                        if (CheckAddRouteTypeL(route, parentportNode, parentRouteNode, point_cor1, offset, ref bOver))
                                        {
                                            if (bOver > 0)
                                            {
                                                parentNode = parentportNode;
                                                targetNode = parentRouteNode;
                                            }
                                            point_tee = point_cor1;
                                            route.Swap();
                                            if (!CheckAddRouteTypeT(route, parentportNode, branchNode, lineNodes, offsetHeight, ref point_tee, ref bOver))
                                            {
                                                message += "T";
                                            }
                                            point_tee = point_cor1;
                                            if (!CheckAddRouteTypeL(route, branchNode, branchRouteNode, point_tee, Point.Empty, ref bOver))
                                            {
                                                message += "UpL";
                                            }
                                        }
                                        else
                                        {
                                            route.Swap();
                                            outShape = "T";
                                        }
                                        break;
                                    }
                            }

                            if (outShape == "T")
                            {
                                int bOver = 0;
                                // The sign of bOver picks the side: negative connects from the
                                // lower header, positive from the upper one, and zero creates
                                // nothing. The check may also move point_tee, which later becomes
                                // the new route's end vertex.
                                if (CheckAddRouteTypeT(route, parentportNode, branchNode, lineNodes, offsetHeight, ref point_tee, ref bOver))
                                {
                                    if (bOver < 0)
                                    {
                                        parentNode = parentportNode;
                                        targetNode = parentRouteNode;
                                    }
                                    else if (bOver > 0)
                                    {
                                        parentNode = branchNode;
                                        targetNode = branchRouteNode;
                                    }
                                }
                                else
                                {
                                    message += "T";
                                }
                                // Both L shapes are then probed only for the report. The second
                                // probe needs the line reversed, so the order of Swap and check
                                // matters here.
                                if (!CheckAddRouteTypeL(route, branchNode, branchRouteNode, point_cor1, Point.Empty, ref bOver))
                                {
                                    message += "UpL";
                                }
                                route.Swap();
                                if (!CheckAddRouteTypeL(route, parentportNode, parentRouteNode, point_cor2, Point.Empty, ref bOver))
                                {
                                    message += "DnL";
                                }
                            }

                            // Both are set only when a shape check succeeded with a nonzero bOver.
                            if ((parentNode != null) && (targetNode != null))
                            {
                                // 親ダクトを始点として 
                                // 垂直配線の伸ばす点にクリックポイントを放り込む
                                PointArray vertexs = new PointArray();
                                // The new route is a single segment from the connecting header's
                                // origin point to the tee point, created from targetNode's entity.
                                Point spoint = parentNode.Movement.OrignPoint;
                                vertexs.Add(spoint);
                                vertexs.Add(point_tee);

                                uint id = 0;
                                if (CreateContainer(FindFacilityEntity(targetNode), vertexs, ref id))
                                {
                                    conectID = id;
                                    // If the created route holds a vertical segment at the
                                    // projected point, that segment's ID replaces the new route's
                                    // ID as the connection ID.
                                    ContainerNode vNode = GetVerticalRouteNode_OnLinePoint(GetNode(id), point_cor2, false);
                                    if (vNode != null)
                                    {
                                        conectID = vNode.ID;
                                    }
                                }
                            }
                            else if (message.Length == 7)
                            {
                                // Seven characters can only be "T"+"UpL"+"DnL" from the tee path,
                                // meaning every shape failed, so the connection ID is cleared. In
                                // the remaining cases without a new route, conectID keeps the
                                // value passed in.
                                conectID = 0;
                            }

                            // The result is the shape used, then "|" and the failed checks in test
                            // order. For example, a tee that succeeded but whose downward-L probe
                            // failed gives "T|DnL".
                            ioVerticalRouteShapeType = outShape;
                            if (!string.IsNullOrEmpty(message))
                            {
                                ioVerticalRouteShapeType += "|" + message;
                            }
                            GC.KeepAlive(this);
                            // True means the run was analysed, not that a route was created;
                            // callers must look at conectID and the returned shape string.
                            return true;
                        }
                        GC.KeepAlive(this);
                        return false;
                    }
                    GC.KeepAlive(this);
                    return false;
                }
                GC.KeepAlive(this);
                return false;
            }
            GC.KeepAlive(this);
            return false;
        }

        /// <summary>
        /// ノード取得
        /// 配線ノードのIDから、指定した位置にある配線のノードのIDを取得
        /// </summary>
        /// <param name="id">配線ノードのID（引数：or戻り値）</param>
        /// <param name="point">ノード検索の基準とする位置</param>
        /// <param name="project">位置を配線に投影するかどうか</param>
        /// <returns>配線でもS字でもないノードなら、0。それ以外は、1。</returns>
        [return: MarshalAs(UnmanagedType.U1)]
        public bool GetVectorRouteNode(ref uint id, Point point, [MarshalAs(UnmanagedType.U1)] bool project)
        {
            ContainerNode node = GetNode(id);
            if (node != null)
            {
                // Nodes that are neither routes nor S shapes fail with id unchanged.
                if (!node.Movement.IsRoute() && !node.IsShapeS())
                {
                    GC.KeepAlive(this);
                    return false;
                }
                ContainerNode vectorNode = GetVectorRouteNode_OnLinePoint(node, point, project);
                if (vectorNode != null)
                {
                    id = vectorNode.ID;
                    GC.KeepAlive(this);
                    return true;
                }
            }
            // A missing node and a lookup with no segment at the point both end with id 0 and a
            // true result, so callers must test id rather than the return value.
            id = 0;
            return true;
        }
    }
}
