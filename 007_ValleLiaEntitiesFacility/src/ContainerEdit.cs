/*
 * Edits the geometry of a Container's nodes: it trims route nodes to junction fittings, tilts,
 * moves, rotates, scales and mirrors nodes, sets route ends to a main node's origin, and
 * re-attaches wedge nodes to the route they lie on. Each transform first changes node.Movement,
 * then looks up the matching FacilityEntity with FindFacilityEntity and, when one exists, applies
 * the same change to it so the node geometry and its entity stay in step. Changed nodes are marked
 * through FlagOr with Remake or RemakeUnconditional so a later rebuild picks them up, and many
 * paths finish with TrimNode. Most paths end with GC.KeepAlive(this), which keeps the container
 * reachable up to that point.
 */
using System;
using System.Collections.Generic;

using ValleLia.Math;
using ValleLia.Tools;
using ValleLia.Shading;
using ValleLia.Drawing;
using ValleLia.Entities;
using ValleLia.Entities.FacilityItems;

namespace ValleLia.Entities.Facility
{
    /// <summary>
    /// パスコンテナの形状データ。
    /// </summary>
    public partial class Container : SystemEntity, IMove, IFireCompartmentRoute
    {
        #region コンテナノード　内部関数

        /// <summary>
        /// 継ぎ手を延線する。
        /// </summary>
        /// <param name="node"></param>
        /// <param name="entity"></param>
        /// <param name="flexible"></param>
        private void TrimNode_Junction(ContainerNode node, FacilityEntity entity, bool flexible)
        {
            // The fittings come from the entity's ChainedItems, so without a passed entity one is
            // looked up from the node, and the method returns without changes when none is found.
            if (entity == null)
            {
                entity = FindFacilityEntity(node);
                if (entity == null)
                {
                    GC.KeepAlive(this);
                    return;
                }
            }
            List<ContainerNode> routenodes;
            // Visits every neighbour slot, with parent and branch slots counted together. For each
            // one it collects the chain from that neighbour toward the route node on the far side
            // of node. The port number is read between the first two entries, and the trim acts on
            // the last entry against the one before it, so at least two entries are needed.
            for (var i = 0; i < node.ParentNodeCount + node.BranchNodeCount; i++)
            {
                routenodes = node.get_Node(i).GetNodesToRouteNodeOfOtherNodeSide(node);
                if (routenodes != null)
                {
                    if (routenodes.Count > 1)
                    {
                        // A flexible route at the end of the chain is trimmed only when flexible
                        // is true; a rigid one is always considered.
                        if (flexible || !routenodes[routenodes.Count - 1].Movement.IsFlexible())
                        {
                            // The port number is cast to short because that is the key type of
                            // ChainedItems. The code works on a new ChainedItem filled by Copy
                            // rather than on the dictionary entry, and a port without a fitting
                            // skips this neighbour.
                            var portNo = (short)routenodes[0].GetPortNo(routenodes[1]);
                            ChainedItem chainedItem = null;
                            if (entity.ChainedItems.ContainsKey(portNo))
                            {
                                chainedItem = new ChainedItem();
                                chainedItem.Copy(entity.get_ChainedItem(portNo));
                            }
                            if (chainedItem != null)
                            {
                                // There are three cases. When not flexible and the route is not
                                // parallel to the fitting axis, a tilt within TiltMax trims to
                                // projected points, and otherwise to the crossing of the two
                                // lines. When flexible, or when already parallel, the route is
                                // trimmed to the fitting centre along the fitting vector.
                                if (!flexible && routenodes[routenodes.Count - 1].Movement.Vector.IsParallel(chainedItem.Vector) == false)
                                {
                                    // The tilt limit is read from the application setting
                                    // StaticSettings.Facility.TiltMax, with 2.0 given as the
                                    // default value.
                                    if (chainedItem.IsParallel_JunctionItem(routenodes[routenodes.Count - 1].Movement.Vector, ValleLia.Application.Settings.GetDouble("StaticSettings.Facility.TiltMax", 2.0)))
                                    {
                                        var line = routenodes[routenodes.Count - 1].Movement.GetLowerVectorLine();
                                        var vec = line.Vector;
                                        var vec0 = line.Vector;
                                        var S = chainedItem[vec0];
                                        // S1 is the fitting centre projected through Plane.Project
                                        // using the route's lower line, and S2 is the fitting
                                        // point that the indexer returns for the line direction.
                                        // Both go to the four-argument TrimNode overload.
                                        var S1 = Plane.Project(chainedItem.CenterPoint, S, line.S, vec);
                                        var vec1 = line.Vector;
                                        var S2 = chainedItem[vec1];
                                        TrimNode(routenodes[routenodes.Count - 1], routenodes[routenodes.Count - 2], S1, S2);
                                    }
                                    else
                                    {
                                        var line = new Line();
                                        var line1 = routenodes[routenodes.Count - 1].Movement.GetLowerVectorLine();
                                        var E = chainedItem.Point + chainedItem.Vector;
                                        // The crossing is taken between the route's lower line and
                                        // the fitting axis from Point to Point + Vector. When
                                        // GetCrossPoint reports no crossing, this neighbour is
                                        // left untrimmed.
                                        if (line1.GetCrossPoint(chainedItem.Point, E, ref line))
                                        {
                                            TrimNode(routenodes[routenodes.Count - 1], routenodes[routenodes.Count - 2], line.S);
                                        }
                                    }
                                }
                                else
                                {
                                    // In the parallel or flexible case the route end is trimmed to
                                    // the fitting centre and given the fitting's direction.
                                    var centerPoint = chainedItem.CenterPoint;
                                    TrimNode(routenodes[routenodes.Count - 1], routenodes[routenodes.Count - 2], centerPoint, chainedItem.Vector);
                                }
                            }
                        }
                    }
                }
            }
            GC.KeepAlive(this);
        }

        /// <summary>
        /// 継ぎ手の接続位置を継ぎ手を傾けて移動する。
        /// </summary>
        /// <param name="node"></param>
        /// <param name="toBasePoint"></param>
        private bool TrimNode_CanTiltJunction(ContainerNode node, bool toBasePoint)
        {
            // The method returns false and changes nothing when CanTiltJunction rejects the node;
            // every other path returns true.
            if (CanTiltJunction(node) == false)
            {
                return false;
            }
            if (toBasePoint)
            {
                List<ContainerNode> routenodes;
                for (var i = 0; i < node.ParentNodeCount + node.BranchNodeCount; i++)
                {
                    routenodes = node.get_Node(i).GetNodesToRouteNodeOfOtherNodeSide(node);
                    if (routenodes != null)
                    {
                        if (routenodes.Count > 1)
                        {
                            // Each adjacent route end is trimmed straight to the node's origin.
                            // The route node's Flag is saved before TrimNode and written back
                            // after it, so this trim leaves its work flags as they were.
                            ContainerNode.WorkFlag flag = routenodes[routenodes.Count - 1].Flag;
                            TrimNode(routenodes[routenodes.Count - 1], routenodes[routenodes.Count - 2], node.Movement.OrignPoint);
                            routenodes[routenodes.Count - 1].Flag = flag;
                        }
                    }
                }
            }
            else
            {
                // Without a base point the fittings decide the ends. Passing null makes
                // TrimNode_Junction look up the entity, and flexible = true lets flexible routes
                // be trimmed too.
                TrimNode_Junction(node, null, true);
            }
            return true;
        }
        #endregion

        /// <summary>
        /// 要素を1つ傾斜する。
        /// </summary>
        /// <param name="routeNode"></param>
        private void TiltNode(ContainerNode routeNode, Point referencePosition, double grade)
        {
            // Tilts about referencePosition by moving that point to the origin, tilting, and
            // moving back. With reference (100,0,0) the node moves by (-100,0,0), is tilted by
            // grade, then moves by (100,0,0).
            Point ptMove = -referencePosition;
            routeNode.Movement.Move(ptMove);
            routeNode.Movement.Tilt(grade);
            routeNode.Movement.Move(referencePosition);
            routeNode.FlagOr = ContainerNode.WorkFlag.RemakeUnconditional;
            FacilityEntity entity = FindFacilityEntity(routeNode.ID);
            if (entity != null)
            {
                // The entity is not given the grade. It is tilted to match the node's resulting
                // line, so both end on the same geometry.
                Line ln = routeNode.Movement.GetLine();
                entity.Tilt(ln);
            }
            GC.KeepAlive(this);
        }

        /// <summary>
        /// 要素を1つ傾斜する。
        /// </summary>
        /// <param name="routeNode"></param>
        private void TiltNode(ContainerNode routeNode, ContainerNode node)
        {
            // Acts only when both nodes are given and node can change parts and is not straight;
            // otherwise nothing changes. The origin is saved first because SetOrignPoint and
            // TrimNode overwrite it, and it is restored once FindNoOrignRoute returns more than
            // one node.
            if (node != null && routeNode != null)
            {
                if (node.Movement.CanChangeParts() && node.Movement.IsStraight() == false)
                {
                    var point = node.Movement.OrignPoint; // OrignPointだけ先に保存しておく

                    SetOrignPoint(node, false); // OrignPointをセットする。
                    TrimNode(node); // 延線する。

                    List<ContainerNode> originNodes = FindNoOrignRoute(node, false);

                    if (originNodes != null && originNodes.Count > 1)
                    {
                        node.Movement.Set(point); // OrignPointだけ先に復活しておく

                        // 相手要素からの線分を作る
                        List<ContainerNode> routenodes = null;
                        // The chain runs from the neighbour on routeNode's side out to the
                        // branching node beyond it. After Reverse and Add, it starts at the far
                        // branching node and ends at node itself, and lnONode joins their two
                        // origins.
                        ContainerNode Savenode = node.GetNodeOfNodeSide(routeNode);
                        if (Savenode != null)
                        {
                            routenodes = Savenode.GetNodes_StraightNodeToBranchingNodeOfOtherNodeSide(node);
                        }
                        if (routenodes != null)
                        {
                            if (routenodes.Count > 1)
                            {
                                routenodes.Reverse();
                                routenodes.Add(node);
                                // 平面図高さがないなら線分上のルート要素のベクトルが順方向にあるなら反転する
                                Line lnONode = new Line();
                                lnONode.S = routenodes[0].Movement.OrignPoint;
                                lnONode.E = routenodes[routenodes.Count - 1].Movement.OrignPoint;

                                // ルート要素を含んでいた時、要素の合計の長さとそれまでに使った長さを保存しておく for, while で使い続ける
                                List<double> zheights = new List<double>();
                                List<Point> routeSinglePoints = new List<ValleLia.Math.Point>();
                                bool revrse = false;
                                // ルート要素以外の主要素があるかどうかの判定
                                bool notRoutenode = false;
                                // Picks how heights are measured along the chain. revrse becomes
                                // true when any intermediate non-route main node lies off lnONode
                                // in XY, or sits on its start in XY. With no such node, revrse is
                                // true only when both ends coincide in XY, that is, for a vertical
                                // run.
                                for (int j = 1; j < routenodes.Count - 1; j++)
                                {
                                    if (routenodes[j].IsRoute() == false && routenodes[j].IsMainNode())
                                    {
                                        notRoutenode = true;
                                        if (lnONode.IsOnLineXY(routenodes[j].Movement.OrignPoint) == false)
                                        {
                                            revrse = true;
                                            break;
                                        }
                                        if (lnONode.S.IsNearXY(routenodes[j].Movement.OrignPoint))
                                        {
                                            revrse = true;
                                            break;
                                        }
                                    }
                                }
                                if (notRoutenode == false)
                                {
                                    revrse = lnONode.S.IsNearXY(lnONode.E);
                                }

                                double temp = 0.0;
                                // In plan mode each zheights entry is the XY distance from the
                                // previous main node, starting at lnONode.S. routeSinglePoints
                                // keeps each route node's current vector in chain order for the
                                // direction check further on.
                                if (revrse == false)
                                {
                                    Point sPoint = lnONode.S;
                                    for (int j = 1; j < routenodes.Count; j++)
                                    {
                                        if (routenodes[j].IsRoute())
                                        {
                                            Point vec = routenodes[j].Movement.Vector;
                                            routeSinglePoints.Add(vec);
                                        }
                                        if (routenodes[j].IsRoute() == false && routenodes[j].IsMainNode())
                                        {
                                            zheights.Add(sPoint.DistanceXY(routenodes[j].Movement.OrignPoint));
                                            sPoint = routenodes[j].Movement.OrignPoint;
                                        }
                                    }
                                }
                                else
                                {
                                    // zvec starts as new Point() and only its Z is set, at the
                                    // first route node found while the chain is walked from node's
                                    // end. The list is reversed for that walk and reversed back
                                    // afterwards, so later indexing keeps the original order.
                                    Point zvec = new Point();
                                    routenodes.Reverse();
                                    for (int j = 1; j < routenodes.Count; j++)
                                    {
                                        if (zvec.IsNear())
                                        {
                                            if (routenodes[j].IsRoute())
                                            {
                                                Point ptByRoute = routenodes[j].GetRoutePointOfNodeSide(routenodes[j - 1]);
                                                Point vecOrg = routenodes[0].Movement.OrignPoint - ptByRoute;
                                                zvec.Z = routenodes[0].Movement.OrignPoint.Z - ptByRoute.Z;
                                                break;
                                            }
                                        }
                                    }
                                    routenodes.Reverse();

                                    Point sPoint = lnONode.S;
                                    for (int j = 1; j < routenodes.Count - 1; j++)
                                    {
                                        if (routenodes[j].IsRoute())
                                        {
                                            Point vec = routenodes[j].Movement.Vector;
                                            routeSinglePoints.Add(vec);
                                        }
                                        if (routenodes[j].IsRoute() == false && routenodes[j].IsMainNode())
                                        {
                                            // In vertical mode the segment lengths are Z
                                            // differences between successive main-node origins
                                            // shifted by zvec. The last entry measures from the
                                            // last shifted point to the final node's origin Z.
                                            Point swork = routenodes[j].Movement.OrignPoint + zvec;
                                            zheights.Add(System.Math.Abs(sPoint.Z - swork.Z));
                                            sPoint = swork;
                                        }
                                    }
                                    zheights.Add(System.Math.Abs(sPoint.Z - routenodes[routenodes.Count - 1].Movement.OrignPoint.Z));
                                }

                                // maxZHigh is the full run length. For zheights [30, 70] it is
                                // 100, so the first route node gets temp 30 and Lerp(0.3), and the
                                // second gets temp 100 and Lerp(1.0), which is lnONode.E.
                                double maxZHigh = 0.0;
                                for (int j = 0; j < zheights.Count; j++)
                                {
                                    maxZHigh += zheights[j];
                                }

                                temp = 0.0;
                                // Each route node consumes the next segment length from the front
                                // of zheights, so route nodes and segments are paired in chain
                                // order.
                                for (int j = 1; maxZHigh > 0.0 && j < routenodes.Count; j++)
                                {
                                    if (routenodes[j].IsRoute())
                                    {
                                        if (zheights.Count > 0)
                                        {
                                            temp += zheights[0];
                                            zheights.RemoveAt(0);
                                        }

                                        // Lerp places the point at that fraction of the way along
                                        // lnONode. maxZHigh is never zero here, since the loop
                                        // is skipped then.
                                        Point ptOffset = lnONode.Lerp(temp / maxZHigh);
                                        // The route node's edge toward the next chain entry is
                                        // moved onto the interpolated point.
                                        EdgeMove(routenodes[j], routenodes[j + 1], ptOffset);
                                        if (routeSinglePoints.Count > 0)
                                        {
                                            Point vecOrg = routenodes[j].Movement.Vector;
                                            Point vecExt = routeSinglePoints[0];
                                            // A negative component means the vector recorded
                                            // before the move points against the node's current
                                            // vector. When the line then has length, the movement
                                            // is set again from its own line start, end and
                                            // normal.
                                            if (vecExt.ComponentsOfVector(vecOrg) < 0)
                                            {
                                                Line lnLen = routenodes[j].Movement.GetLine();
                                                if (!lnLen.IsZeroLength())
                                                {
                                                    Point norml = routenodes[j].Movement.Normal;
                                                    Line lnAdd = routenodes[j].Movement.GetLine();
                                                    Line lnT = routenodes[j].Movement.GetLine();
                                                    routenodes[j].Movement.Set(lnT.S, lnAdd.E, norml);
                                                }
                                            }
                                            routeSinglePoints.RemoveAt(0);
                                        }

                                        // The entity is tilted to the node's moved line, as in the
                                        // other TiltNode overload.
                                        FacilityEntity entityMove = FindFacilityEntity(routenodes[j].ID);
                                        if (entityMove != null)
                                        {
                                            Line ln = routenodes[j].Movement.GetLine();
                                            entityMove.Tilt(ln);
                                        }

                                        // Scans ahead to the next route node. Non-route nodes
                                        // passed on the way are marked for remake, and each main
                                        // node among them sets ptMove to carry its origin onto
                                        // ptOffset. For example, ptOffset (50,0,20) with origin
                                        // (50,0,10) gives (0,0,10).
                                        Point ptMove = new Point(0, 0, 0);
                                        for (int k = j + 1; k < routenodes.Count; k++)
                                        {
                                            if (!routenodes[k].IsRoute())
                                            {
                                                routenodes[k].FlagOr = ContainerNode.WorkFlag.RemakeUnconditional;
                                                if (routenodes[k].IsMainNode())
                                                {
                                                    Point orign = routenodes[k].Movement.OrignPoint;
                                                    ptMove = ptOffset - orign;
                                                }
                                                continue;
                                            }
                                            //** 中継点の方へ移動する。
                                            for (int load = j + 1; load < k; load++)
                                            {
                                                MoveNode(routenodes[load], ptMove);
                                            }
                                            EdgeMove(routenodes[k], routenodes[k - 1], ptOffset);
                                            break;
                                        }
                                    }
                                }
                                // The first node of the chain, the far branching node, is marked
                                // for an unconditional remake.
                                routenodes[0].FlagOr = ContainerNode.WorkFlag.RemakeUnconditional;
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
        }

        /// <summary>
        /// 単独ノードを移動する。
        /// </summary>
        /// <param name="node"></param>
        /// <param name="m_vector"></param>
        private void MoveNode(ContainerNode node, Point m_vector)
        {
            // The node geometry and its entity move by the same vector; a node without an entity
            // only changes its Movement.
            node.Movement.Move(m_vector);
            FacilityEntity entity = FindFacilityEntity(node.ID);
            if (entity != null)
            {
                MoveArg arg = new MoveArg();
                arg.MoveVector = m_vector;
                entity.Move(arg);
            }
            GC.KeepAlive(this);
        }

        /// <summary>
        /// ノードを集合で移動する。
        /// </summary>
        /// <param name="nodes"></param>
        /// <param name="m_vector"></param>
        private void MoveNode(List<ContainerNode> nodes, Point m_vector)
        {
            // A null or empty list moves nothing, and each node in the list is moved through the
            // single-node overload.
            if (nodes != null)
            {
                if (nodes.Count > 0)
                {
                    foreach (ContainerNode node in nodes)
                    {
                        MoveNode(node, m_vector);
                    }
                }
            }
        }

        /// <summary>
        /// 原点付モジュールノードと移動要素を原点まで移動や傾斜する。
        /// </summary>
        /// <param name="mainNode"></param>
        private void MoveNodeByBoundaryModuleNode(ContainerNode mainNode)
        {
            // A node already flagged for a size remake is left alone.
            if (mainNode.IsOnRemakeSize())
            {
                GC.KeepAlive(this);
                return;
            }
            if (IsModuleNodeAndRouteNode(mainNode))
            {
                // Only two layouts are handled. An S-shaped node with two connections qualifies
                // when exactly one of its routes is a module route, because equal status on both
                // sides returns. Any other layout needs exactly one connection.
                if (mainNode.IsShapeS() && mainNode.ParentNodeCount + mainNode.BranchNodeCount == 2)
                {
                    if (IsModuleRouteNode(mainNode.GetRouteNode(0)) == IsModuleRouteNode(mainNode.GetRouteNode(1)))
                    {
                        GC.KeepAlive(this);
                        return;
                    }
                }
                else if (mainNode.ParentNodeCount + mainNode.BranchNodeCount != 1)
                {
                    GC.KeepAlive(this);
                    return;
                }
                // メイン要素のの角要素（移動要素）を取り出す
                Point m_vector = new Point();
                // Tries each connected route in turn and stops at the first one for which
                // SetBackModuleRouteNode yields a vector that is not near zero. isStragitDict is
                // true only for the single-connection layout.
                for (int i = 0; i < mainNode.ParentNodeCount + mainNode.BranchNodeCount; i++)
                {
                    Point vector = new Point();
                    bool isStragitDict = mainNode.ParentNodeCount + mainNode.BranchNodeCount == 1 ? true : false;
                    m_vector = SetBackModuleRouteNode(mainNode.GetRouteNode(i), mainNode, isStragitDict, ref vector);
                    if (m_vector.IsNear())
                    {
                        continue;
                    }
                    break;
                }
                // 移動ベクトルが見つからない
                if (m_vector.IsNear())
                {
                    GC.KeepAlive(this);
                    return;
                }
                ValleLia.Application.Message.Debug("DbMessage", "CreateParts_Joint内_MoveNodeByBoundaryModuleNode moveVector = " + m_vector.ToString() + "( ID = " + mainNode.ID + ")");

                // The notch nodes around the main node move together with it by the same vector,
                // and TrimNode then refits the routes attached to it.
                List<ContainerNode> nodes = mainNode.GetAroundNotchNodes();
                nodes.Add(mainNode);
                MoveNode(nodes, m_vector);
                TrimNode(mainNode);
                return;
            }
            GC.KeepAlive(this);
        }

        /// <summary>
        /// 引き落ち要素同士の接触位置を引き落ち要素の先端に移動する。
        /// </summary>
        /// <param name="node"></param>
        /// <param name="nextnode"></param>
        /// <param name="loop"></param>
        private void MoveContactPositionToNextNode(ContainerNode node, ContainerNode nextnode)
        {
            // One step only: the contact of nextnode is moved, the nodes beyond it are not followed.
            MoveContactPositionToNextNode(node, nextnode, false);
        }

        /// <summary>
        /// Matches fitting contact points between two nodes that both cannot be trimmed, moving
        /// only lastnode. Each side uses its ChainedItem point toward the other, or its origin when
        /// it has none. For ptParent (100,0,0) and ptBranch (90,0,0), lastnode moves by (10,0,0).
        /// </summary>
        private void MoveContactPositionToNextNode(ContainerNode node, ContainerNode nextnode, bool loop)
        {
            if (node != null && nextnode != null)
            {
                ContainerNode lastnode;
                lastnode = nextnode;
                List<ContainerNode> nodes = new List<ContainerNode>();
                nodes.Add(nextnode);
                do
                {
                    // nextnode is cleared on each pass, so the loop ends unless loop is set and
                    // the pair could not be trimmed.
                    nextnode = null;
                    if (lastnode.Movement.CanTrim() == false && node.Movement.CanTrim() == false)
                    {
                        Point ptParent = node.Movement.OrignPoint;
                        Point ptBranch = lastnode.Movement.OrignPoint;
                        var ci = GetChainedItem(node, lastnode);
                        if (ci != null)
                        {
                            ptParent = ci.Point;
                        }
                        ci = GetChainedItem(lastnode, node);
                        if (ci != null)
                        {
                            ptBranch = ci.Point;
                        }
                        Point vector = ptParent - ptBranch;
                        if (vector.IsNear() == false)
                        {
                            MoveNode(lastnode, vector);
                        }
                        if (loop)
                        {
                            // In loop mode it steps to the node beyond lastnode on the far side
                            // from node. The visited list stops the walk when that node has
                            // already been handled.
                            nextnode = lastnode.GetNodeToBranchingNodeOfOtherNodeSide(node);
                            if (nodes.Contains(nextnode))
                            {
                                nextnode = null;
                            }
                            else
                            {
                                nodes.Add(nextnode);
                            }
                        }
                    }
                    // The pair slides one step: the node just aligned becomes the fixed side for
                    // the next pass.
                    node = lastnode;
                    lastnode = nextnode;
                }
                while (nextnode != null);
                GC.KeepAlive(this);
            }
        }

        /// <summary>
        /// 移動要素の距離を0要素の先端の距離を基に移動する。
        /// </summary>
        /// <param name="routenode"></param>
        /// <param name="node"></param>
        private void MoveNodeByRouteZeroLength(ContainerNode routenode, ContainerNode node)
        {
            if (node != null && routenode != null)
            {
                // Both sides must reach a main node through at least two nodes, since the fitting
                // is read between the last entry and the one before it.
                List<ContainerNode> lnodes_branch = routenode.GetNodesToMainNodeOfBranchSide();
                List<ContainerNode> lnodes_parent = routenode.GetNodesToMainNodeOfParentSide();

                if (lnodes_branch != null && lnodes_branch.Count > 1 &&
                    lnodes_parent != null && lnodes_parent.Count > 1)
                {
                    ContainerNode lcalcnode = null;
                    ChainedItem ci_orign = null;
                    ChainedItem ci_next = null;
                    // The side that contains node keeps its fitting in place. The main node at the
                    // end of the opposite side is moved so its fitting lands on it, and a node
                    // found on neither side changes nothing.
                    if (lnodes_branch.Contains(node))
                    {
                        ci_orign = GetChainedItem(lnodes_branch[lnodes_branch.Count - 1], lnodes_branch[lnodes_branch.Count - 2]);
                        ci_next = GetChainedItem(lnodes_parent[lnodes_parent.Count - 1], lnodes_parent[lnodes_parent.Count - 2]);
                        lcalcnode = lnodes_parent[lnodes_parent.Count - 1];
                    }
                    else if (lnodes_parent.Contains(node))
                    {
                        ci_orign = GetChainedItem(lnodes_parent[lnodes_parent.Count - 1], lnodes_parent[lnodes_parent.Count - 2]);
                        ci_next = GetChainedItem(lnodes_branch[lnodes_branch.Count - 1], lnodes_branch[lnodes_branch.Count - 2]);
                        lcalcnode = lnodes_branch[lnodes_branch.Count - 1];
                    }
                    if (ci_orign != null && ci_next != null && lcalcnode != null)
                    {
                        // For a fixed fitting at (0,0,50) and an opposite fitting at (0,0,40), the
                        // opposite main node moves by (0,0,10) and is then retrimmed. When the
                        // vector is near zero nothing moves.
                        Point vector = ci_orign.Point - ci_next.Point;
                        if (!vector.IsNear())
                        {
                            MoveNode(lcalcnode, vector);
                            TrimNode(lcalcnode);
                        }
                        else
                        {
                            GC.KeepAlive(this);
                        }
                    }
                }
                else
                {
                    GC.KeepAlive(this);
                }
            }
        }

        /// <summary>
        /// ノードの回転移動を行う。
        /// </summary>
        /// <param name="node"></param>
        /// <param name="orignPoint"></param>
        /// <param name="mat"></param>
        /// <param name="movePoint"></param>
        private void RotateNode(ContainerNode node, Point orignPoint, Matrix mat, Point movePoint)
        {
            // Node geometry is translated by orignPoint, rotated, then translated by movePoint.
            // The three-argument overload passes minus the base point and then the base point,
            // which rotates about that base.
            node.Movement.Move(orignPoint); // node.Movement.OrignPoint を移動する。
            node.Movement.Rotate(mat); // node.Movement.Vector, node.Movement.LowerVector, node.Movement.UpperVector を回転移動する。
            node.Movement.Move(movePoint); // node.Movement.OrignPoint を移動する。

            RotateArg retorgn = null;
            MoveArg movepoint = null;
            FacilityEntity entity = FindFacilityEntity(node.ID);
            if (entity != null)
            {
                // The entity rotates about -orignPoint and then moves by movePoint + orignPoint.
                // With base (10,0,0), orignPoint is (-10,0,0) and movePoint is (10,0,0), so it
                // rotates about (10,0,0) and moves by (0,0,0).
                retorgn = new RotateArg();
                Point neworgn = -orignPoint;
                retorgn.BasePoint = neworgn;
                retorgn.RotateMatrix = mat;
                entity.Rotate(retorgn);

                movepoint = new MoveArg();
                Point nMovePoint = movePoint + orignPoint;
                movepoint.MoveVector = nMovePoint;
                entity.Move(movepoint);
            }
            GC.KeepAlive(this);
        }

        /// <summary>
        /// ノードの回転移動を行う。
        /// </summary>
        /// <param name="node"></param>
        /// <param name="orignPoint"></param>
        /// <param name="mat"></param>
        private void RotateNode(ContainerNode node, Point orignPoint, Matrix mat)
        {
            // Negating the base point here is what makes the four-argument overload rotate about
            // orignPoint rather than about the origin.
            Point movePoint = -orignPoint;
            RotateNode(node, movePoint, mat, orignPoint); // 要素先端は目標先端の符号を逆に扱う。
            GC.KeepAlive(this);
        }

        /// <summary>
        /// ノードの拡大・縮小移動を行う。
        /// </summary>
        /// <param name="node"></param>
        /// <param name="arg"></param>
        private void ScaleNode(ContainerNode node, ScaleArg arg)
        {
            // Scales about arg.BasePoint by moving that point to the origin, scaling by arg.Scale,
            // and moving back. The entity receives the same ScaleArg unchanged.
            Point neworgn = -arg.BasePoint;
            node.Movement.Move(neworgn); // node.Movement.OrignPoint を移動する。
            double magni = arg.Scale;
            node.Movement.Scale(magni); // node.Movement.Vector, node.Movement.LowerVector, node.Movement.UpperVector を拡大・縮小する。
            node.Movement.Move(arg.BasePoint); // node.Movement.OrignPoint を移動する。

            FacilityEntity entity = FindFacilityEntity(node.ID);
            if (entity != null)
            {
                entity.Scale(arg);
            }
            GC.KeepAlive(this);
        }

        /// <summary>
        /// 反転をする。
        /// </summary>
        /// <param name="targetNode"></param>
        /// <param name="group"></param>
        private void ReverseNode(ContainerNode targetNode, SelectionNodes group)
        {
            // A new, empty ContainerNodeCollection is handed to RouteReverseNode for each call, so
            // it carries nothing between calls.
            ContainerNodeCollection undoCriteria = new ContainerNodeCollection();

            // 上下左右関係をこれで入れ替える。
            RouteReverseNode(targetNode, group, undoCriteria);
        }

        /// <summary>
        /// 反転をする。
        /// </summary>
        /// <param name="targetNode"></param>
        private void ReverseNode(ContainerNode targetNode)
        {
            ReverseNode(targetNode, null);
        }

        /// <summary>
        /// ノードの反転移動を行う。
        /// </summary>
        /// <param name="node"></param>
        /// <param name="arg"></param>
        private void ReverseNode(ContainerNode node, ReverseArg arg, RotateArg ToPaper, RotateArg ToModel)
        {
            // Mirrors about arg.BasePoint in the coordinates given by ToPaper. The node is moved
            // to the base, rotated into those coordinates, mirrored on the flagged axes, rotated
            // back by ToModel and moved back. The entity goes through the same rotate, reverse and
            // rotate order.
            Point neworgn = -arg.BasePoint;
            node.Movement.Move(neworgn); // node.Movement.OrignPoint を移動する。
            node.Movement.Rotate(ToPaper.RotateMatrix); // node.Movement.Vector, node.Movement.LowerVector, node.Movement.UpperVector を回転移動する。
            bool onz = arg.ReverseZ;
            bool ony = arg.ReverseY;
            bool onx = arg.ReverseX;
            node.Movement.Reverse(onx, ony, onz); // node.Movement.Vector, node.Movement.LowerVector, node.Movement.UpperVector を反転する。
            node.Movement.Rotate(ToModel.RotateMatrix); // node.Movement.Vector, node.Movement.LowerVector, node.Movement.UpperVector を回転移動する。
            node.Movement.Move(arg.BasePoint); // node.Movement.OrignPoint を移動する。

            FacilityEntity entity = FindFacilityEntity(node.ID);
            if (entity != null)
            {
                entity.Rotate(ToPaper);
                entity.Reverse(arg);
                entity.Rotate(ToModel);
            }
            GC.KeepAlive(this);
        }

        /// <summary>
        /// 移動要素の設定を行う。
        /// </summary>
        /// <param name="node"></param>
        private void PointSetNode(ContainerNode node)
        {
            if (node != null)
            {
                // Only a fixed-length, non-junction node that is its own main node pulls route
                // ends onto its origin; otherwise it returns without changes.
                if (node.Movement.CanTrim() == false && node.Movement.IsJunction() == false)
                {
                    ContainerNode pNode;
                    ContainerNode bNode;
                    pNode = node.GetMainNode();
                    if (object.ReferenceEquals(node, pNode) == false)
                    {
                        GC.KeepAlive(this);
                        return;
                    }

                    Point point = node.Movement.OrignPoint;

                    bNode = node.GetRouteNodeOfParentSide();
                    if (bNode != null)
                    {
                        if (bNode.Movement.CanTrim())
                        {
                            // A trimmable route on the parent side is adjusted only when it has
                            // fewer than two branches, or when this node is its parent or first
                            // branch. The same rule is applied to each branch-side route below.
                            if (bNode.BranchNodeCount < 2 || object.ReferenceEquals(bNode.Parent, node) || object.ReferenceEquals(bNode.get_Branch(0), node))
                            {
                                PointSetNode(bNode, node, point);
                            }
                        }
                    }

                    for (int i = 0; i < node.BranchNodeCount; i++)
                    {
                        pNode = node.GetRouteNodeOfBranchSide(i);
                        if (pNode != null)
                        {
                            if (pNode.Movement.CanTrim())
                            {
                                if (pNode.BranchNodeCount < 2 || object.ReferenceEquals(pNode.Parent, node) || object.ReferenceEquals(pNode.get_Branch(0), node))
                                {
                                    PointSetNode(pNode, node, point);
                                }
                            }
                        }
                    }
                }
                else
                {
                    GC.KeepAlive(this);
                }
            }
        }

        private void PointSetNode(ContainerNode routenode, ContainerNode node, Point point)
        {
            if (node != null && routenode != null)
            {
                if (routenode.Movement.CanTrim() == false)
                {
                    GC.KeepAlive(this);
                    return;
                }
                // When node's side is the parent of routenode, the route start moves to point and
                // the end stays. Otherwise the end moves and the start stays, and the normal is
                // kept in both cases.
                if (routenode.IsParent(routenode.GetNodeOfNodeSide(node)))
                {
                    Point normal = routenode.Movement.Normal;
                    Line ln = routenode.Movement.GetLine();
                    routenode.Movement.Set(point, ln.E, normal);
                    // The main node at the route's other end is marked for remake too, because
                    // that end's neighbourhood changes with the new length.
                    if (routenode.get_Branch(0) != null)
                    {
                        ContainerNode mainNode = routenode.get_Branch(0).GetMainNode();
                        if (mainNode != null)
                        {
                            mainNode.FlagOr = ContainerNode.WorkFlag.RemakeUnconditional;
                        }
                    }
                }
                else
                {
                    Point normal = routenode.Movement.Normal;
                    Line ln = routenode.Movement.GetLine();
                    routenode.Movement.Set(ln.S, point, normal);
                    if (routenode.Parent != null)
                    {
                        ContainerNode mainNode = routenode.Parent.GetMainNode();
                        if (mainNode != null)
                        {
                            mainNode.FlagOr = ContainerNode.WorkFlag.RemakeUnconditional;
                        }
                    }
                }
                // Both the route and the node are marked, so both are rebuilt.
                routenode.FlagOr = ContainerNode.WorkFlag.RemakeUnconditional;
                node.FlagOr = ContainerNode.WorkFlag.RemakeUnconditional;
                GC.KeepAlive(this);
                return;
            }
        }

        /// <summary>
        /// 楔を取り出して新しく移動後の要素に組込む。
        /// </summary>
        /// <param name="wedgenode"></param>
        private void WedgeTransfer(ContainerNode wedgenode)
        {
            if (wedgenode == null)
            {
                return;
            }

            ContainerNode routenode = wedgenode.GetWedgeParentRouteNode();
            if (routenode == null)
            {
                GC.KeepAlive(this);
                return;
            }
            // First tries to keep or place the wedge on its current parent route. The walk below
            // runs only when the wedge does not lie on that route.
            if (WedgeTransfer(wedgenode, routenode) == false)
            {
                ContainerNode nextedge = null;
                ContainerNode flge = null;
                ContainerNode mainenode, neweNode;
                Point pt, neweNodePt;
                Point LowerVector = routenode.Movement.LowerVector;
                ContainerNode onend = null;
                Line low = routenode.Movement.GetLowerVectorLine();
                Point referenceVecotr = wedgenode.Movement.OrignPoint - low.S;
                // The sign of the wedge's offset along the lower vector picks the search
                // direction: toward Parent when positive, otherwise toward the first branch with
                // LowerVector negated. This keeps later sign tests relative to the walk direction.
                if (LowerVector.ComponentsOfVector(referenceVecotr) > 0)
                {
                    onend = routenode.Parent;
                }
                else
                {
                    onend = routenode.get_Branch(0);
                    LowerVector.op_MultiplicationAssignment(-1);
                }
                mainenode = routenode;
                // mainenode keeps the original route only when a parallel continuation exists
                // beyond onend; without one it is cleared, and nothing is re-attached later.
                flge = routenode.GetParallelNodeWithBranchingNodeOfOtherNodeSide(onend);
                if (flge != null)
                {
                    onend = routenode;
                }
                else
                {
                    mainenode = null;
                }
                // Walks parallel continuations past branching nodes. It stops with everything
                // cleared once a trimmable route accepts the wedge, or stops when the wedge is no
                // longer ahead or the route is not parallel. mainenode ends as the last parallel
                // route the wedge still lies ahead of.
                while (flge != null)
                {
                    if (flge.Movement.CanTrim())
                    {
                        if (WedgeTransfer(wedgenode, flge))
                        {
                            flge = null;
                            onend = null;
                            mainenode = null;
                        }
                        else
                        {
                            low = flge.Movement.GetLowerVectorLine();
                            referenceVecotr = wedgenode.Movement.OrignPoint - low.S;
                            if (LowerVector.ComponentsOfVector(referenceVecotr) > 0)
                            {
                                if (LowerVector.IsParallel(flge.Movement.Vector))
                                {
                                    mainenode = flge;
                                }
                                else
                                {
                                    flge = null;
                                    onend = null;
                                }
                            }
                            else
                            {
                                flge = null;
                                onend = null;
                            }
                        }
                    }
                    if (flge == null)
                    {
                        break;
                    }
                    nextedge = flge;
                    flge = flge.GetParallelNodeWithBranchingNodeOfOtherNodeSide(onend);
                    onend = nextedge;
                    // When the chain reaches a wedge node with nothing parallel beyond it, the
                    // walk jumps through that wedge's splitter node to its branch route and
                    // carries on from there.
                    if (nextedge.IsWedgeNode())
                    {
                        if (flge != null)
                        {
                            continue;
                        }
                        ContainerNode routenode1 = nextedge.GetWedgeParentRouteNode();
                        ContainerNode nextedge1 = GetWedgeSplitterNode(routenode1, nextedge, null);
                        if (nextedge1 != null)
                        {
                            flge = nextedge1.GetWedgeBranchRouteNode();
                            if (flge == null)
                            {
                                break;
                            }
                            flge = nextedge1.GetNodeOfNodeSide(flge);
                            onend = nextedge1;
                        }
                    }
                    if (flge == null)
                    {
                        break;
                    }
                }
                // When the walk stops at a changeable non-route node, that node is pushed forward
                // so the route reaches the wedge. A main node that cannot change parts cancels
                // this.
                if (mainenode != null && mainenode.Movement.IsRoute())
                {
                    if (onend != null)
                    {
                        if (onend.IsMainNode() == false)
                        {
                            ContainerNode mainNode = onend.GetMainNode();
                            if (mainNode != null)
                            {
                                if (mainNode.Movement.IsRoute() == false)
                                {
                                    if (mainNode.Movement.CanChangeParts() == false)
                                    {
                                        onend = null;
                                    }
                                }
                            }
                        }
                        if (onend != null && onend.Movement.IsRoute() == false && onend.Movement.CanChangeParts())
                        {
                            // nVector runs from onend's projection to the wedge's projection on
                            // mainenode, plus 500 along the same direction. Projections at 0 and
                            // 1000 along X give (1000,0,0) + (500,0,0) = (1500,0,0).
                            Point swk = wedgenode.Movement.OrignPoint;
                            referenceVecotr = mainenode.Movement.GetOnLinePoint(swk);
                            Point pt1 = onend.Movement.OrignPoint;
                            pt = mainenode.Movement.GetOnLinePoint(pt1);
                            Point nVector = referenceVecotr - pt;
                            Point nVectorUnit = nVector.UnitVector() * 500.0;
                            nVector.op_AdditionAssignment(nVectorUnit);
                            // C-shaped nodes, and single-connection nodes with ID 0, are moved
                            // directly by nVector, flagged Remake and retrimmed.
                            if (onend.IsShapeC() || (onend.ParentNodeCount + onend.BranchNodeCount == 1 && onend.ID == 0))
                            {
                                onend.Movement.Move(nVector);
                                onend.FlagOr = ContainerNode.WorkFlag.Remake;
                                TrimNode(onend);
                            }
                            else if (onend.IsWedgeNode())
                            {
                                ContainerNode routenode2 = onend.GetWedgeParentRouteNode();
                                if (routenode2 != null)
                                {
                                    neweNodePt = onend.GetWedgeCrossPoint();
                                    Point dAdjust = neweNodePt - pt;
                                    // The wedge cross point is pushed past itself by its own
                                    // offset from pt. A cross point of (200,0,0) with pt (100,0,0)
                                    // becomes (300,0,0). A new node is created only when the wedge
                                    // still lies ahead of that point.
                                    neweNodePt.op_AdditionAssignment(dAdjust);
                                    Point uni = nVector.UnitVector();
                                    Point difference = referenceVecotr - neweNodePt;
                                    if (difference.ComponentsOfVector(uni) > 0)
                                    {
                                        neweNode = CreateNode(onend);
                                        routenode2.AddBranch(neweNode);
                                        Point neweNodePointENdDest = neweNode.Movement.OrignPoint + nVector;
                                        mainenode = BetweenNodeToPoint(neweNode, neweNodePointENdDest, mainenode);
                                    }
                                }
                            }
                            else if (onend.ParentNodeCount + onend.BranchNodeCount != 1)
                            {
                                Point neweNodePtOrigin = onend.Movement.OrignPoint + nVector;
                                mainenode = BetweenNodeToPoint(onend, neweNodePtOrigin, mainenode);
                            }
                        }
                    }
                    // The wedge is moved off its original route and attached as a branch of the
                    // route found. Its neighbour reference is replaced so both sides of the link
                    // agree.
                    if (mainenode != null && !object.ReferenceEquals(mainenode, routenode))
                    {
                        routenode.RemoveOfNodeSide(wedgenode);
                        mainenode.AddBranch(wedgenode, false);
                        wedgenode.ReplaceOfNodeSide(routenode, mainenode);
                    }
                }
            }
            GC.KeepAlive(this);
        }

        /// <summary>
        /// 楔のノードを元の位置から入れ替え後の要素に取り付け変える。
        /// </summary>
        /// <param name="wedgenode"></param>
        /// <param name="oldRoutenode"></param>
        /// <param name="newRoutenode"></param>
        /// <returns></returns>
        private bool WedgeTransfer(ContainerNode wedgenode, ContainerNode oldRoutenode, ContainerNode newRoutenode)
        {
            // The link is moved in three steps: removed from the old route, added to the new one,
            // and replaced in the wedge's own references. It returns false, changing nothing, when
            // any argument is null.
            if (wedgenode != null && oldRoutenode != null && newRoutenode != null)
            {
                oldRoutenode.RemoveOfNodeSide(wedgenode);
                newRoutenode.AddBranch(wedgenode, false);
                wedgenode.ReplaceOfNodeSide(oldRoutenode, newRoutenode);
                GC.KeepAlive(this);
                return true;
            }
            return false;
        }

        /// <summary>
        /// 楔のノードが元の位置から指定要素に含まれていないなら楔のノード位置を指定要素上にあるように入れ替える。
        /// </summary>
        /// <param name="wedgenode"></param>
        /// <param name="routenode"></param>
        /// <returns></returns>
        private bool WedgeTransfer(ContainerNode wedgenode, ContainerNode routenode)
        {
            // The wedge origin is projected onto the upper vector line. When the projection falls
            // on neither end of the route line, the wedge origin must lie on the route itself, or
            // the method returns false.
            Point ptWedge = wedgenode.Movement.OrignPoint;
            Line uln = routenode.Movement.GetUpperVectorLine();
            Point lnPt = uln.Project(ptWedge);
            Line ln = routenode.Movement.GetLine();
            if (ln.S.IsNear(lnPt) == false && ln.E.IsNear(lnPt) == false)
            {
                Point cutwedge = wedgenode.Movement.OrignPoint;
                if (routenode.Movement.IsOnLine(cutwedge) == false)
                {
                    return false;
                }
            }
            // A wedge already linked to this route needs no change.
            if (wedgenode.IsBranchOrParent(routenode))
            {
                return true;
            }

            // A wedge with no parent route is detached from one neighbour and added as a branch of
            // routenode. It prefers a parent or first branch whose side test with the wedge fails,
            // and otherwise detaches from Parent.
            ContainerNode cutroutenode = wedgenode.GetWedgeParentRouteNode();
            if (cutroutenode == null)
            {
                if (wedgenode.Parent != null && wedgenode.Parent.IsBranchOrParentSide(wedgenode) == false)
                {
                    wedgenode.RemoveOfNodeSide(wedgenode.Parent);
                }
                else if (wedgenode.get_Branch(0) != null && wedgenode.get_Branch(0).IsBranchOrParentSide(wedgenode) == false)
                {
                    wedgenode.RemoveOfNodeSide(wedgenode.get_Branch(0));
                }
                else
                {
                    wedgenode.RemoveOfNodeSide(wedgenode.Parent);
                }
                routenode.AddBranch(wedgenode);
                GC.KeepAlive(this);
                return true;
            }
            // When the wedge passes the same test against its current parent route it stays there
            // and true is returned. Otherwise its link is moved from that route to routenode.
            if (WedgeTransfer(wedgenode, cutroutenode))
            {
                return true;
            }
            return WedgeTransfer(wedgenode, cutroutenode, routenode);
        }
    }
}
