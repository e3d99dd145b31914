/*
 * Looks up vertical runs in the container's node graph. GetVerticalRouteNode turns a node ID and a
 * point into the vertical run node at that point. When the given run is not vertical, it first
 * moves to the header at the touched end. It then narrows the result to the segment at the point
 * through GetVerticalRouteNode_OnLinePoint, and hands both the node and its ID back through ref
 * arguments. GetDesignSymbolTypeCNode decides which end header of a vertical run a "C"-type part
 * attaches to. It uses how many connections each header has, how near the spot point is to each
 * end, and the Z direction of the added entity.
 */
using ValleLia.Databases;
using System;
using ValleLia.Entities.FacilityItems;
using ValleLia.Math;
using ValleLia.Primitives;
using Line = ValleLia.Math.Line;
using Point = ValleLia.Math.Point;
using System.Runtime.InteropServices;
using static ValleLia.Application;

namespace ValleLia.Entities.Facility
{
    public partial class Container
    {
        /// <summary>
        /// ノード取得
        /// 配線で垂線が 点とマトリクスのどちらかにある配線のノードを取得
        /// </summary>
        /// <param name="id">配線ノードのID(垂直な配線のみ指定可)</param>
        /// <param name="point">ノード検索の基準とする位置(配線に対して垂直な位置のみ指定可)</param>
        /// <param name="outRouteNode">取得したノード</param>
        /// <returns>成功なら、1。失敗なら、0。</returns>
        /// <date>2017/10/25</date>
        [return: MarshalAs(UnmanagedType.U1)]
        public bool GetVerticalRouteNode(ref uint id, Point point, [MarshalAs(UnmanagedType.U1)] bool project, ref ContainerNode outRouteNode)
        {
            // Cleared first so that every false return leaves outRouteNode null; only the two true
            // paths below set it.
            outRouteNode = null;
            ContainerNode node = this.GetNode(id);

            if (node == null)
            {
                GC.KeepAlive(this);
                return false;
            }

            // A point lying on the given node's own line ends the search with false, before any
            // vertical lookup is tried.
            if (node.Movement.IsOnLine(point))
            {
                // 引数の位置が端部の位置と同じだったら処理終了
                GC.KeepAlive(this);
                return false;
            }

            ContainerNode routeNode = null;
            // A route whose direction is parallel to Z is already the answer. A sloped or
            // horizontal route is accepted only when the point sits at one of its ends, and the
            // search then moves to the header there: the parent's main node at the lower point, or
            // the first branch's main node at the upper point.
            if (node.Movement.IsRoute())
            {
                Point zv = Point.ZVector;
                Point work_v = node.Movement.Vector;
                if (work_v.IsParallel(zv))
                {
                    routeNode = node;
                }
                else
                {
                    if (node.Movement.IsOnLowerPoint(point) && (node.Parent != null))
                    {
                        node = node.Parent.GetMainNode();
                    }
                    else if (node.Movement.IsOnUpperPoint(point) && (node.get_Branch(0) != null))
                    {
                        node = node.get_Branch(0).GetMainNode();
                    }
                    else
                    {
                        GC.KeepAlive(this);
                        return false;
                    }
                }
            }

            // Reached for non-route nodes and for the header picked above. A node that cannot
            // change parts has no header and fails; otherwise the run is searched among the main
            // node's routes by parallelism with Z.
            if (routeNode == null)
            {
                // ヘッダー部が無い単品配管では、垂直判断は出来ない
                if (!node.Movement.CanChangeParts())
                {
                    GC.KeepAlive(this);
                    return false;
                }

                node = node.GetMainNode();
                Point v = Point.ZVector;
                routeNode = GetRouteNode_ParalleVector(node, v);
                if (routeNode == null)
                {
                    // 見つからなかったら処理終了
                    GC.KeepAlive(this);
                    return false;
                }
            }

            // Set before the segment lookup so that, when no segment at the point is found, the
            // caller still gets the vertical run itself, with id reset to 0 and a true result.
            outRouteNode = routeNode;
            ContainerNode vrNode = GetVerticalRouteNode_OnLinePoint(routeNode, point, project);
            if (vrNode == null)
            {
                id = 0;
                GC.KeepAlive(this);
                return true;
            }
            // On success both outputs refer to the segment found, and id is overwritten with that
            // segment's ID.
            outRouteNode = vrNode;
            id = vrNode.ID;
            GC.KeepAlive(this);
            return true;
        }

        /// <summary>
        /// ノード取得
        /// 配線で垂線が 点とマトリクスのどちらかにある配線のノードを取得
        /// </summary>
        /// <param name="id">配線ノードのID(垂直な配線のみ指定可)</param>
        /// <param name="point">ノード検索の基準とする位置(配線に対して垂直な位置のみ指定可)</param>
        /// <returns>成功なら、1。失敗なら、0。</returns>
        /// <date>2017/10/25</date>
        /// <date>2015/5/6</date>
        [return: MarshalAs(UnmanagedType.U1)]
        public bool GetVerticalRouteNode(ref uint id, Point point)
        {
            // Always projects the point and discards the node output, so only the ID in id reaches
            // the caller.
            ContainerNode node = null;
            return GetVerticalRouteNode(ref id, point, true, ref node);
        }

        #region 呼出口化

        /// <summary>
        /// ２つのヘッダーを接続して、呼出口化できるかどうかの判定
        /// </summary>
        /// <date>2020/03/01</date>
        public ContainerNode GetDesignSymbolTypeCNode(FacilityEntity routeEntity, FacilityEntity addEntity, Point spotPoint)
        {
            if (routeEntity == null)
            {
                return null;
            }
            bool isSign = false;
            ContainerNode node = GetNode(routeEntity.ID);
            string symbolType = "";
            // Without an added entity symbolType stays empty, which fails the "C" test below and
            // leads to null.
            if (addEntity != null)
            {
                symbolType = addEntity.get_PartsSystemData("形状タイプ");
            }
            // Only a vertical route node combined with a "C" shape type qualifies; any other input
            // falls through to null.
            if ((node != null) && (node.Movement.IsRoute()) && (node.Movement.IsVertical()) && (symbolType == "C"))
            {
                ContainerNode parentRouteNode = node.GetMainNodeOfParentSide();
                ContainerNode branchRouteNode = node.GetMainNodeOfBranchSide();

                // A header counts as a terminal end only when its parent count plus branch count
                // is exactly 1.
                if ((parentRouteNode != null) && (parentRouteNode.ParentNodeCount + parentRouteNode.BranchNodeCount == 1))
                {
                    {
                        Line line = node.Movement.GetLine();
                        // A spot point near the run's start selects the parent-side header.
                        // Nearness to the end is tested only when the branch side is terminal as
                        // well.
                        if (spotPoint.IsNear(line.S))
                        {
                            GC.KeepAlive(this);
                            return parentRouteNode;
                        }
                    }

                    if ((branchRouteNode != null) && (branchRouteNode.ParentNodeCount + branchRouteNode.BranchNodeCount == 1))
                    {
                        Line line = node.Movement.GetLine();
                        if (spotPoint.IsNear(line.E))
                        {
                            GC.KeepAlive(this);
                            return branchRouteNode;
                        }

                        // When the spot is near neither end, the added entity must be parallel to
                        // Z, and isSign as set by IsParallel picks the comparison. parentLine and
                        // branchLine both come from node.Movement.GetLine(), so this compares that
                        // line's start Z with its end Z. For example, with isSign false, S.Z 3000
                        // and E.Z 0, the parent header is returned. A direction not parallel to Z
                        // gives null.
                        Point zv = Point.ZVector;
                        Point addEntity_v = addEntity.Vector;

                        if (addEntity_v.IsParallel(zv, ref isSign))
                        {
                            if (!isSign)
                            {
                                Line parentLine = node.Movement.GetLine();
                                Line branchLine = node.Movement.GetLine();
                                if (parentLine.S.Z > branchLine.E.Z)
                                {
                                    GC.KeepAlive(this);
                                    return parentRouteNode;
                                }

                                GC.KeepAlive(this);
                                return branchRouteNode;
                            }
                            else
                            {
                                Line parentLine = node.Movement.GetLine();
                                Line branchLine = node.Movement.GetLine();
                                if (parentLine.S.Z < branchLine.E.Z)
                                {
                                    GC.KeepAlive(this);
                                    return parentRouteNode;
                                }

                                GC.KeepAlive(this);
                                return branchRouteNode;
                            }
                        }

                        return null;
                    }

                    // Only the parent side is terminal here, so it is returned whatever the spot
                    // point is.
                    GC.KeepAlive(this);
                    return parentRouteNode;
                }

                // The parent side is missing or not terminal; the branch side is returned if it
                // alone is terminal.
                if ((branchRouteNode != null) && (branchRouteNode.ParentNodeCount + branchRouteNode.BranchNodeCount == 1))
                {
                    GC.KeepAlive(this);
                    return branchRouteNode;
                }
            }

            return null;
        }

        #endregion
    }
}
