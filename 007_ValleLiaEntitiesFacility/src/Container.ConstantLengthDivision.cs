/*
 * Splits a pipe or duct route into fixed-length pieces and then builds the parts for the result.
 * DivisionToConstantLength first picks the direction to work from and reverses the node, route and
 * wedge lists in place when needed. It then builds forbidden intervals around branch wedges and
 * the route's end, and moves and trims the intermediate nodes. Next it divides the last route node
 * step by step, creating a joint at each cut, and finally passes the wedges back through
 * WedgeTransfer. The wedge, interval and push-out helpers supply the geometry for this, while the
 * CreateParts overloads always run joint creation before route creation.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using ValleLia.Databases;
using ValleLia.Drawing;
using ValleLia.Entities.FacilityItems;
using ValleLia.Math;
using ValleLia.Tools;

#pragma warning disable CS1591

namespace ValleLia.Entities.Facility
{
    public partial class Container : SystemEntity, IMove, IFireCompartmentRoute
    {
        #region 定尺配管
        /// <summary>
        /// 定尺配管の分割
        /// </summary>
        /// <param name="layerID">分割配管を登録するレイヤーのID</param>
        /// <param name="nodelist">分割する配管ネットのリスト</param>
        private void DivisionToConstantLength(
            PartsSubSet subset,
            uint layerID,
            Entities.FacilityItems.Size size,
            List<ContainerNode> nodelist,
            List<ContainerNode> routelist,
            List<ContainerNode> wedgelist,
            double maxLength,
            double minimumLength,
            double minimumInterval,
            double roundpitch,
            double pipeInsert,
            bool revers,
            bool cutlength)
        {
            // Both mutation lengths are filled by GetMutationLength and give the two ends of the
            // segment along the chained item that is later passed to SetMutationLength.
            double currentMutationLength = 0.0;
            double msMutationLength = 0.0;
            ContainerNode before = null;
            ContainerNode divnode = null;
            int lastRouteCount;
            Point lastpoint;
            double length;
            Point vector;
            ContainerNode wnode;
            string path;
            // Set by GetChainedItemRouteEdgePoint; when true, a cut that would leave a remainder
            // shorter than minimumLength is shifted back so the last piece keeps that length.
            bool notchRegularLengthDivision = false;
            bool allnone;
            bool allmove;
            // Sign multiplier for the working direction: -1 means the route is processed from its
            // other end, so the lists are reversed and the step vector is flipped.
            double damper = 1.0;
            List<uint> ids;
            ChainedItem ci = null;
            FacilityEntity ent = null;

            // Empty input or a zero maximum length leaves everything untouched; each early exit
            // keeps this instance reachable until the return.
            if (nodelist == null || nodelist.Count == 0) { GC.KeepAlive(this); return; }
            if (Calc.IsNearZero(maxLength)) { GC.KeepAlive(this); return; }
            if (routelist == null || routelist.Count == 0) { GC.KeepAlive(this); return; }

            // allnone marks that the first route is a bus duct, rack, electrical duct, raceway,
            // rectangular duct or circular duct; allmove is that kind's automatic flange-edit
            // setting, which defaults to true for all but ducts.
            allnone = false;
            allmove = false;
            if (IsElBusDuctNode(routelist[0], subset))
            {
                allnone = true;
                path = "StaticSettings.Facility.AutomaticEditBusDuctFlange";
                allmove = DrawingSettings.GetBoolean(path, true);
            }
            else if (IsElRackNode(routelist[0], subset))
            {
                allnone = true;
                path = "StaticSettings.Facility.AutomaticEditElRackFlange";
                allmove = DrawingSettings.GetBoolean(path, true);
            }
            else if (IsElDuctNode(routelist[0], subset))
            {
                allnone = true;
                path = "StaticSettings.Facility.AutomaticEditElDuctFlange";
                allmove = DrawingSettings.GetBoolean(path, true);
            }
            else if (IsElRacewayNode(routelist[0], subset))
            {
                allnone = true;
                path = "StaticSettings.Facility.AutomaticEditElRacewayFlange";
                allmove = DrawingSettings.GetBoolean(path, true);
            }
            else if (IsRectDuctOrCircleDuctNode(routelist[0], subset))
            {
                allnone = true;
                path = "StaticSettings.Facility.AutomaticEditFlange";
                // p is 1 when the flange setting is on or the application is in plan mode; it only
                // serves as the default when the plan-mode setting is not stored.
                var p = DrawingSettings.GetBoolean(path, false) || ValleLia.Application.PlanMode ? 1 : 0;
                path = "StaticSettings.Facility.AutomaticEditFlangePlanMode";
                allmove = DrawingSettings.GetBoolean(path, p != 0);
            }

            // A caller-requested reversal flips the direction before the end-based checks below;
            // those checks can only force it to -1.
            if (revers) { damper *= -1.0; }

            //-----------------------------------------------------------

            if (allnone && !allmove && !cutlength)
            {
                if (nodelist[0] != null && IsCutLengthNode(Database, nodelist[0]))
                {
                    var lastIndex = nodelist.Count - 1;
                    if (nodelist[lastIndex] != null && IsCutLengthNode(Database, nodelist[lastIndex]) && nodelist[lastIndex].IsNone())
                    {
                        damper = -1.0;
                    }
                    else if ((!nodelist[0].IsNone()) && nodelist[nodelist.Count - 1].IsNone())
                    {
                        damper = -1.0;
                    }
                }
                else
                {
                    var lastIndex = nodelist.Count - 1;
                    if (nodelist[lastIndex] != null && IsCutLengthNode(Database, nodelist[lastIndex]))
                    {
                        if (!(nodelist[0].IsNone() && !nodelist[lastIndex].IsNone()))
                        {
                            damper = -1.0;
                        }
                    }
                    else if (nodelist[nodelist.Count - 1].IsNone() && nodelist[nodelist.Count - 1].Movement.CanChangeParts())
                    {
                        damper = -1.0;
                    }
                }
            }

            // The vector is taken from routelist[0] before any reversal and is multiplied by
            // damper, so it always points in the working direction.
            vector = routelist[0].Movement.Vector * damper;
            if (damper < 0.0)
            {
                // All three lists are reversed in place, so the caller sees the reversed order;
                // WedgeTransfer at the end works on that order too.
                nodelist.Reverse();
                routelist.Reverse();
                wedgelist.Reverse();
            }

            // Index of the last route node in nodelist, or -1 when there is none.
            lastRouteCount = -1;
            for (int i = nodelist.Count - 1; i >= 0; i--)
            {
                if (nodelist[i].Movement.IsRoute())
                {
                    lastRouteCount = i;
                    break;
                }
            }

            AggregateHideAreas(routelist, nodelist);

            // Division needs the last route to have a node both before it and after it, because
            // the loop below reads lastRouteCount - 1 and lastRouteCount + 1.
            if (lastRouteCount < nodelist.Count - 1 && lastRouteCount > 0)
            {
                var lastEntity = FindFacilityEntity(nodelist[lastRouteCount]);
                Point p1 = Point.Empty;
                Point p2 = Point.Empty;

                // Starts as a zero-length line and gets real endpoints only when GetMutationLength
                // succeeds; otherwise SetMutationLength receives the empty line.
                Line line = new Line(p2, p1);

                ci = null;
                ent = null;
                if (GetMutationLength(
                    nodelist[nodelist.Count - 1],
                    ref ent,
                    ref ci,
                    ref msMutationLength,
                    ref currentMutationLength))
                {
                    // Each endpoint is the item's centre plus its vector scaled by the matching
                    // length, so the line spans the mutation range along the item.
                    var p = ci.Vector * msMutationLength;
                    var p0 = ci.CenterPoint + p;
                    line.S = p0;

                    var q = ci.Vector * currentMutationLength;
                    var q0 = ci.CenterPoint + q;
                    line.E = q0;
                }

                // lastpoint is the far edge at which division stops; it starts at the origin of
                // the node after the last route and is moved to the chained item's route edge.
                lastpoint = nodelist[lastRouteCount + 1].Movement.OrignPoint;
                notchRegularLengthDivision = false;
                GetChainedItemRouteEdgePoint(nodelist[lastRouteCount + 1], nodelist[lastRouteCount], ref lastpoint, ref notchRegularLengthDivision);

                // Wedge intervals are used only when the last entity is not a rack and either the
                // route is not one of the special kinds or its automatic editing is on.
                List<ContainerNode> wedges = null;
                if (lastEntity == null || !lastEntity.IsElRack())
                {
                    if (!allnone || allmove)
                    {
                        wedges = wedgelist;
                    }
                }
                // The end zone of minimumLength is applied only when no mutation item was found,
                // under the same kind/auto-edit condition.
                var minimumPitch = 0.0;
                if (ent == null)
                {
                    if (!allnone || allmove)
                    {
                        if (minimumLength > 0.0)
                        {
                            minimumPitch = minimumLength;
                        }
                    }
                }

                // intervalLines are the stretches where a cut must not land: each wedge widened by
                // minimumInterval, plus a keep-out segment at the route's end.
                List<Line> intervalLines = GetIntervalLines(nodelist, lastRouteCount, lastpoint, revers, wedges, maxLength, minimumPitch, minimumInterval, true);

                // Finds whether any node between the first one and the last route can be trimmed;
                // if one exists, wnode is then reset to nodelist[0] as the anchor, and if none
                // exists the next loop does nothing.
                wnode = null;
                if (lastRouteCount > 1 && nodelist.Count > 1)
                {
                    for (int i = 1; i < nodelist.Count - 1; i++)
                    {
                        if (i >= lastRouteCount) { break; }
                        if (wnode != null) { break; }
                        if (nodelist[i].Movement.CanTrim())
                        {
                            wnode = nodelist[i];
                        }
                    }

                    if (wnode != null) { wnode = nodelist[0]; }
                }

                // Holds the joint edge of the most recent trimmable node; a following fixed node
                // is placed maxLength beyond it.
                Point p_sp00 = new Point();
                for (int i = 1; i < nodelist.Count - 1; i++)
                {
                    if (i >= lastRouteCount) { break; }
                    if (wnode == null) { break; }
                    before = nodelist[i];
                    if (before.Movement.CanTrim())
                    {
                        before.FlagOr = ContainerNode.WorkFlag.RemakeUnconditional;
                        p_sp00 = wnode.Movement.OrignPoint;
                        GetChainedItemJointToRouteEdgePoint(wnode, before, subset, pipeInsert, ref p_sp00);
                    }
                    else
                    {
                        // A fixed node after a fixed anchor only has its contact position moved;
                        // after a trimmable anchor it is shifted so its edge lies maxLength beyond
                        // p_sp00, e.g. anchor edge at x=0, maxLength 4000, node edge at 3500 gives
                        // a +500 move.
                        if (!wnode.Movement.CanTrim())
                        {
                            MoveContactPositionToNextNode(wnode, before);
                        }
                        else
                        {
                            Point p_sp10 = Point.Empty;
                            Point p_sp20 = before.Movement.OrignPoint;
                            GetChainedItemJointToRouteEdgePoint(before, wnode, subset, pipeInsert, ref p_sp20);
                            Point p_sp30 = vector * maxLength;
                            p_sp10 = p_sp00 + p_sp30 - p_sp20;
                            if (!p_sp10.IsNear()) { MoveNode(before, p_sp10); }
                        }

                        // Only main nodes get the mutation, interval and hide-area handling.
                        if (ReferenceEquals(before.GetMainNode(), before))
                        {
                            var p_sp40 = before.Movement.OrignPoint;
                            if (!SetMutationLength(ent, ci, line, p_sp40, false))
                            {
                                var p_sp50 = before.Movement.OrignPoint;
                                Point p_sp60 = GetWedgeOutVector(before, intervalLines, p_sp50, vector, minimumLength, roundpitch);
                                // The pull-back out of an interval is rounded so the kept length
                                // is a whole multiple of roundpitch; e.g. maxLength 4000,
                                // pull-back 130, pitch 100 gives reset 3800, so the node moves
                                // back 200.
                                double reset = maxLength - p_sp60.Length();
                                if (!Calc.IsNearZero(roundpitch))
                                {
                                    reset = System.Math.Truncate(reset / roundpitch) * roundpitch;
                                }
                                // The move is skipped when the node is outside every interval or
                                // when the rounded kept length would not exceed minimumLength.
                                if (!p_sp60.IsNear() && reset > minimumLength)
                                {
                                    p_sp60 = p_sp60.UnitVector() * (maxLength - reset);
                                    MoveNode(before, p_sp60);
                                    MoveContactPositionToNextNode(before, wnode, true);
                                }
                            }
                            TrimNode(before);

                            // Viewport hide IDs of the node and the notch nodes around it are
                            // cleared and rebuilt from the last entity's hide areas at each node's
                            // own position.
                            if (lastEntity != null)
                            {
                                var p_sp70 = before.GetAroundNotchNodes();
                                p_sp70.Add(before);
                                foreach (var ns in p_sp70)
                                {
                                    var p_sp80 = ns.Movement.OrignPoint;
                                    ids = lastEntity.GetHideAreaIDs(p_sp80);
                                    FacilityEntity et = FindFacilityEntity(ns);
                                    if (et != null)
                                    {
                                        et.HideViewportIDClear();
                                        if (ids != null && ids.Count > 0)
                                        {
                                            foreach (var id in ids)
                                            {
                                                et.HideViewportIDAdd(id);
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                    // The current node becomes the anchor for the next one.
                    wnode = before;
                }

                // When a mutation item exists, the contact between the last node and its
                // predecessor is refreshed here and again after the division loop.
                if (ent != null)
                {
                    var afterIndex = nodelist.Count - 1;
                    var beforeIndex = nodelist.Count - 2;
                    MoveContactPositionToNextNode(nodelist[afterIndex], nodelist[beforeIndex], true);
                }

                // An inverted last route is not divided.
                if (!nodelist[lastRouteCount].Movement.IsInversion())
                {
                    // Cutting starts from the joint edge of the node before the last route.
                    before = nodelist[lastRouteCount - 1];
                    divnode = nodelist[lastRouteCount];
                    Point startpoint = before.Movement.OrignPoint;
                    GetChainedItemJointToRouteEdgePoint(before, divnode, subset, pipeInsert, ref startpoint);

                    // The first step adds pipeInsert because the start point is a joint edge, and
                    // the pipe's inserted part lies past it.
                    length = maxLength + pipeInsert;

                    bool firstDuct = true;
                    // Flat routes are route nodes with no entity that are not vertical; the joints
                    // created on them get IsShaft cleared.
                    bool flatRoute = FindFacilityEntity(divnode) == null && divnode.IsRoute() && !divnode.IsVerticalVector();
                    Point offset = new Point();
                    while (true)
                    {
                        // The loop ends when the remainder fits in one step (plus 0.001
                        // tolerance), when the route no longer runs toward lastpoint, or when the
                        // span is 1000 steps or more.
                        var distance = (startpoint - lastpoint).Length();
                        if (distance < length * 1000.0)
                        {
                            if (distance <= length + 0.001)
                            {
                                break;
                            }
                            if (!nodelist[lastRouteCount].Movement.Vector.IsParallel((lastpoint - startpoint).UnitVector()))
                            {
                                break;
                            }
                            // The tentative cut lies one step ahead of the start point in the
                            // working direction.
                            var p = vector * length;
                            var divisionPoint = startpoint + p;

                            if (!SetMutationLength(ent, ci, line, divisionPoint, false))
                            {
                                if (notchRegularLengthDivision)
                                {
                                    // If the cut would leave less than minimumLength, it moves
                                    // back by the shortfall; e.g. distance 4100, step 4000,
                                    // minimum 300 gives m = -200, leaving a 300 piece.
                                    var m = distance - length - minimumLength;
                                    if (m < 0.001)
                                    {
                                        var p_x = vector * m;
                                        divisionPoint = divisionPoint + p_x;
                                    }
                                }
                                // The first branch's work flag is saved and then restored, so
                                // DivideNode cannot change it.
                                ContainerNode.WorkFlag before_flag = ContainerNode.WorkFlag.None;
                                ContainerNode tn = divnode.get_Branch(0);
                                if (tn != null)
                                {
                                    before_flag = tn.Flag;
                                }

                                ContainerNode fn = DivideNode(divnode, divisionPoint);
                                if (tn != null)
                                {
                                    tn.Flag = before_flag;
                                }

                                // The new division node gets this movement path before its gasket
                                // path and joint are set.
                                path = "S(S)";
                                if (fn != null) { fn.Movement.Set(path); }

                                // When subset is null it may be filled in here from the new node's
                                // parts subset, and that value is reused for later joints.
                                SetGasketPathForDivisionNode(fn, ref subset);
                                if (fn != null)
                                {
                                    FacilityEntity ent1 = CreateJointAndNotch(fn, subset, layerID, size);
                                    if (flatRoute && ent1 != null)
                                    {
                                        ent1.IsShaft = false;
                                    }

                                    divnode = GetBetweenRouteNode(fn, before);

                                    List<ContainerNode> checknodes = null;
                                    int i = 0;
                                    // For a node with exactly two neighbours, each side is checked
                                    // for a path to another route that does not contain divnode,
                                    // so division can continue past the new joint.
                                    while (fn.ParentNodeCount + fn.BranchNodeCount == 2 && checknodes == null)
                                    {
                                        checknodes = fn.get_Node(i).GetNodesToRouteNodeOfOtherNodeSide(fn);
                                        if (checknodes.Contains(divnode))
                                        {
                                            checknodes = null;
                                        }
                                        i++;
                                        if (i >= 2) break;
                                    }

                                    ContainerNode rn = divnode.GetNodeToBranchingNodeOfOtherNodeSide(before);
                                    if (rn != null)
                                    {
                                        offset = Point.Empty;
                                        // Only on the first cut, the gap between the cut and the
                                        // neighbouring branch node's joint edge becomes an offset,
                                        // and the step length is corrected by the offset minus
                                        // pipeInsert.
                                        if (firstDuct)
                                        {
                                            firstDuct = false;
                                            var p_o10 = rn.Movement.OrignPoint;
                                            GetChainedItemJointToRouteEdgePoint(rn, divnode, subset, pipeInsert, ref p_o10);
                                            offset = divisionPoint - p_o10;
                                            length = offset.Length() - pipeInsert + length;
                                        }
                                        var p_o20 = fn.Movement.OrignPoint + offset;

                                        // The node is then pushed out of any forbidden interval,
                                        // rounded to roundpitch as above, and moved together with
                                        // its contacts before trimming.
                                        Point p0 = GetWedgeOutVector(fn, intervalLines, p_o20, vector, minimumLength, roundpitch);
                                        double reset = maxLength - p0.Length();
                                        if (!Calc.IsNearZero(roundpitch))
                                        {
                                            reset = System.Math.Truncate(reset / roundpitch) * roundpitch;
                                        }
                                        if (reset > minimumLength)
                                        {
                                            var p6 = p0.UnitVector() * (maxLength - reset);
                                            offset += p6;
                                        }
                                        if (!offset.IsNear())
                                        {
                                            MoveNode(fn, offset);
                                            for (i = 0; i < fn.ParentNodeCount + fn.BranchNodeCount; i++)
                                            {
                                                MoveContactPositionToNextNode(fn, fn.get_Node(i), true);
                                            }
                                            TrimNode(fn);
                                        }

                                        // Unlike the trimmed nodes above, hide IDs are only added
                                        // here and are not cleared first.
                                        if (lastEntity != null)
                                        {
                                            var p_e = fn.GetAroundNotchNodes();
                                            p_e.Add(fn);
                                            foreach (var entityNodes in p_e)
                                            {
                                                var p_e5 = entityNodes.Movement.OrignPoint;
                                                ids = lastEntity.GetHideAreaIDs(p_e5);
                                                FacilityEntity et = FindFacilityEntity(entityNodes);
                                                if (et != null && ids != null && ids.Count > 0)
                                                {
                                                    foreach (var id in ids)
                                                    {
                                                        et.HideViewportIDAdd(id);
                                                    }
                                                }
                                            }
                                        }

                                        // When working in reverse, the linkage item is moved
                                        // between the entity past fn and the divided route's
                                        // entity.
                                        if (damper < 0.0)
                                        {
                                            ReplaceLinkageItem(FindFacilityEntity(fn.GetNodeToBranchingNodeOfOtherNodeSide(divnode)), FindFacilityEntity(divnode));
                                        }

                                        // The last two entries of the found path become the next
                                        // start node and route, and the route is appended to
                                        // routelist; otherwise length is set to the full
                                        // remainder, so the next check ends the loop.
                                        if (checknodes != null && checknodes.Count > 1)
                                        {
                                            before = checknodes[checknodes.Count() - 2];
                                            divnode = checknodes[checknodes.Count() - 1];
                                            if (before != null && divnode != null
                                                && divnode.Movement.IsRoute())
                                            {
                                                routelist.Add(divnode);
                                                startpoint = before.Movement.OrignPoint;
                                                GetChainedItemJointToRouteEdgePoint(before, divnode, subset, pipeInsert, ref startpoint);
                                            }
                                            else
                                            {
                                                length = (startpoint - lastpoint).Length();
                                            }
                                        }
                                        else
                                        {
                                            length = (startpoint - lastpoint).Length();
                                        }
                                    }
                                    else
                                    {
                                        length = (startpoint - lastpoint).Length();
                                    }
                                }
                                else
                                {
                                    length = (startpoint - lastpoint).Length();
                                }
                            }
                            else
                            {
                                length = (startpoint - lastpoint).Length();
                            }
                            // If the remaining distance did not shrink, the loop breaks so it
                            // cannot run forever.
                            if ((startpoint - lastpoint).Length() >= distance)
                            {
                                length = (startpoint - lastpoint).Length();
                            }
                            if ((startpoint - lastpoint).Length() >= distance)
                            {
                                break;
                            }
                        }
                        else
                        {
                            break;
                        }
                    }

                    // With no mutation item, the chip at the far end may be pushed so the final
                    // piece reaches minimumLength.
                    if (ent == null && (!allnone || allmove))
                    {
                        var c = nodelist.Count() - 1;
                        ConstantLengthMoveToMinimumLength(nodelist[c], lastpoint, divnode, minimumLength);
                    }
                }
                if (ent != null)
                {
                    var afterIndex = nodelist.Count - 1; var beforeIndex = nodelist.Count - 2;
                    MoveContactPositionToNextNode(nodelist[afterIndex], nodelist[beforeIndex], true);
                }
            }

            // Wedges are handed back using the lists in their current, possibly reversed, order.
            WedgeTransfer(wedgelist, routelist);
        }

        /// <summary>
        /// 定尺配管の分割
        /// </summary>
        private void DivisionToConstantLength(
            PartsSubSet subset,
            uint layerID,
            Entities.FacilityItems.Size size,
            List<ContainerNode> nodelist,
            List<ContainerNode> routelist,
            List<ContainerNode> wedgelist,
            double maxLength,
            double minimumLength,
            double minimumInterval,
            double roundpitch,
            double pipeInsert,
            bool revers)
        {
            // Same division without the cut-length override, so the end-based direction checks
            // stay active.
            DivisionToConstantLength(subset, layerID, size, nodelist, routelist, wedgelist, maxLength, minimumLength, minimumInterval, roundpitch, pipeInsert, revers, false);
        }

        /// <summary>
        /// Pushes the chip or cut-length node beyond the last division so that chip length plus
        /// minimumLength is covered; e.g. chip 200, minimum 300, distance 350 gives w = 150 and a
        /// 150 move along fV.
        /// </summary>
        private void ConstantLengthMoveToMinimumLength(ContainerNode lastNode, Point lastPoint, ContainerNode befornode, double minimumLength)
        {
            if (lastNode == null || befornode == null) return;
            if (minimumLength <= 0.0) return;

            // The chip is the main node on the far side of the last divided route from the last
            // node; a missing node or ID 0 stops the method.
            var chipNode = befornode.GetMainNodeOfOtherMainNodeSide(lastNode);
            if (chipNode == null || chipNode.ID == 0)
            {
                return;
            }

            if (!chipNode.Movement.IsChip() && !IsCutLengthNode(Database, chipNode))
            {
                return;
            }

            var chipItem = GetChainedItem(chipNode, befornode);
            if (chipItem == null)
            {
                return;
            }

            var chipLength = chipItem.Length;
            // For a メス insert type, the insert length is not counted as part of the chip's length.
            if (chipItem.InsertTypeName == "メス")
            {
                chipLength -= chipItem.InsertLength;
            }

            var junPoint = chipNode.Movement.OrignPoint;

            var length = lastPoint.Distance(junPoint);
            // Both directions default to the reverse of the chip item's vector and are replaced by
            // real directions only when the points are apart.
            var fV = -chipItem.Vector;
            var bV = -chipItem.Vector;
            var lastPoint_of = lastNode.Movement.OrignPoint;
            var chipPoint = chipNode.Movement.OrignPoint;

            if (!chipPoint.IsNear(lastPoint_of))
            {
                var fP = lastNode.Movement.OrignPoint;
                var fPP = chipNode.Movement.OrignPoint - fP;
                fV = fPP.UnitVector();
            }

            if (!chipPoint.IsNear(lastPoint))
            {
                var fP = (chipNode.Movement.OrignPoint - lastPoint);
                bV = fP.UnitVector();
            }

            // The move happens only when the chip lies in the same direction from the last node as
            // it does from lastPoint.
            if (fV.IsSameDirection(bV))
            {
                var w = chipLength + minimumLength - length;
                // A shortfall equal to minimumLength, which means the chip sits right at
                // lastPoint, is not moved.
                if (w > 0.0 && !Calc.IsNearValue(w, minimumLength))
                {
                    var wv = fV * w;
                    MoveNode(chipNode, wv);
                    TrimNode(chipNode);
                }
            }
        }

        /// <summary>
        /// 分岐（くさび）ノードが基準線 baseLine 上で占める範囲。ラック部材は部材の禁止領域
        /// （GetWedgeArea）、それ以外は分岐継手の接続口を基準線に投影した両端。要素がなければ
        /// 分岐の交点の一点。
        /// </summary>
        private Line GetWedgeLine(ContainerNode wedgeNode, Line baseLine)
        {
            if (wedgeNode == null)
            {
                return new Line(Point.Empty, Point.Empty);
            }
            FacilityEntity entity = wedgeNode.ID != 0 ? FindFacilityEntity(wedgeNode) : null;
            if (entity is ElRackParts rackParts)
            {
                return rackParts.GetWedgeArea(baseLine);
            }
            // The range always contains the projected cross point, because min and max start at 0;
            // each chained item point behind it becomes S and each one ahead becomes E.
            Point cross = baseLine.Project(wedgeNode.GetWedgeCrossPoint());
            Line area = new Line(cross, cross);
            if (entity != null && entity.ChainedItems != null)
            {
                Point vector = baseLine.Vector;
                double min = 0.0;
                double max = 0.0;
                foreach (ChainedItem item in entity.ChainedItems.Dictionary.Values)
                {
                    Point p = baseLine.Project(item.Point);
                    double t = vector.ComponentsOfVector(p - cross);
                    if (t < min)
                    {
                        min = t;
                        area.S = p;
                    }
                    if (t > max)
                    {
                        max = t;
                        area.E = p;
                    }
                }
            }
            GC.KeepAlive(this);
            return area;
        }

        /// <summary>
        /// 基準線の始点から length までにある分岐（くさび）の範囲を、始点に近い順に返す。
        /// </summary>
        private List<Line> GetWedgeLines(List<ContainerNode> wedgelist, Line baseLine, double length)
        {
            List<Line> lines = new List<Line>();
            if (wedgelist == null)
            {
                return lines;
            }
            Point vector = baseLine.Vector;
            foreach (ContainerNode wedge in wedgelist)
            {
                Line area = GetWedgeLine(wedge, baseLine);
                // A wedge that yields two empty points (a null wedge) is skipped.
                if (area.S.IsEmpty() && area.E.IsEmpty())
                {
                    continue;
                }
                double s = vector.ComponentsOfVector(area.S - baseLine.S);
                double e = vector.ComponentsOfVector(area.E - baseLine.S);
                // A range that starts before the base line's start or ends past length is dropped
                // whole, not clipped.
                if (System.Math.Min(s, e) < 0.0 || System.Math.Max(s, e) > length)
                {
                    continue;
                }
                // Ranges are normalized so S is the end nearer the base start, which the sort and
                // the interval code rely on.
                if (s > e)
                {
                    area = new Line(area.E, area.S);
                }
                lines.Add(area);
            }
            lines.Sort((a, b) => vector.ComponentsOfVector(a.S - baseLine.S).CompareTo(vector.ComponentsOfVector(b.S - baseLine.S)));
            GC.KeepAlive(this);
            return lines;
        }

        /// <summary>
        /// 分岐（くさび）の範囲を、基準線の方向に両端で addLength ずつ広げて返す（長さの制限なし）。
        /// </summary>
        private List<Line> GetWedgeLinesWithAddLength(List<ContainerNode> wedgelist, Line baseLine, double addLength)
        {
            // Passing MaxValue means only ranges that start before the base line are dropped.
            List<Line> lines = GetWedgeLines(wedgelist, baseLine, double.MaxValue);
            Point vector = baseLine.Vector;
            for (int i = 0; i < lines.Count; i++)
            {
                lines[i] = new Line(lines[i].S - vector * addLength, lines[i].E + vector * addLength);
            }
            return lines;
        }

        /// <summary>
        /// point が禁止区間（intervalLines）の中にあるとき、vector と逆の向きに区間の外へ出すための移動量。
        /// 区間が続くときはすべて抜けるまで戻す。中になければ零ベクトル。
        /// </summary>
        private Point GetWedgeOutVector(ContainerNode node, List<Line> intervalLines, Point point, Point vector, double minimumLength, double roundpitch)
        {
            Point result = Point.Empty;
            if (intervalLines == null || intervalLines.Count == 0 || vector.IsNear())
            {
                return result;
            }
            Point unit = vector.UnitVector();
            Point current = point;
            bool moved = true;
            // Each pass moves back out of one interval; at most one pass per interval is needed.
            for (int pass = 0; moved && pass <= intervalLines.Count; pass++)
            {
                moved = false;
                foreach (Line interval in intervalLines)
                {
                    // s and e are the signed distances of the interval ends from the current
                    // point; a point strictly inside is moved to the behind end, e.g. point 1000
                    // in 900..1200 moves by -100.
                    double s = unit.ComponentsOfVector(interval.S - current);
                    double e = unit.ComponentsOfVector(interval.E - current);
                    double behind = System.Math.Min(s, e);
                    double ahead = System.Math.Max(s, e);
                    if (behind < 0.0 && ahead > 0.0 && !Calc.IsNearZero(behind) && !Calc.IsNearZero(ahead))
                    {
                        current = current + unit * behind;
                        moved = true;
                    }
                }
            }
            // The result points against vector and has the length of the total pull-back; it is
            // empty when the point is in no interval.
            result = current - point;
            GC.KeepAlive(this);
            return result;
        }

        /// <summary>
        /// Builds forbidden intervals: wedge ranges on the last route's line within maxLength - 2 *
        /// minimumInterval, each widened at both ends, plus an end segment of minimumLength plus a
        /// keep value.
        /// </summary>
        private List<Line> GetIntervalLines(
            List<ContainerNode> nodelist,
            int lastRouteCount,
            Point lastPoint,
            bool rev,
            List<ContainerNode> wedgelist,
            double maxLength,
            double minimumLength,
            double minimumInterval,
            bool normal)
        {
            PartsSubSet subset = null;

            List<Line> wedges = new List<Line>();
            if (wedgelist != null && wedgelist.Count > 0)
            {
                var wl = (nodelist[lastRouteCount].Movement.GetLine());
                List<Line> we = GetWedgeLines(wedgelist, wl, maxLength - minimumInterval * 2.0);
                if ((we != null) && (we.Count > 0))
                {
                    Line tLine = new Line();
                    for (int i = 0; i < we.Count; i++)
                    {
                        var interval = minimumInterval;
                        if (Calc.IsNearZero(minimumInterval))
                        {
                            // With no interval set, a wedge is widened by half its own length on
                            // each side, e.g. a 200-long wedge grows by 100 at each end.
                            interval = we[i].Length() * 0.5;
                        }
                        var p = we[i].Vector * interval;
                        var p0 = we[i].E + p;
                        tLine.E = p0;
                        var q = we[i].Vector * interval;
                        var q0 = we[i].S - q;
                        tLine.S = q0;
                        wedges.Add(tLine);
                    }
                }
            }
            if (minimumLength > 0.0)
            {
                var keepValue = 0.0;
                // In normal mode the keep value is the preceding chip's length less any female
                // insert; otherwise it is half the gasket length, with a setting default of 5.0.
                if (normal)
                {
                    if (lastRouteCount - 1 >= 0 && nodelist[lastRouteCount - 1].ID != 0 && (nodelist[lastRouteCount - 1].Movement.IsChip() || IsCutLengthNode(Database, nodelist[lastRouteCount - 1])))
                    {
                        var chipItem = GetChainedItem(nodelist[lastRouteCount - 1], nodelist[lastRouteCount]);
                        if (chipItem != null)
                        {
                            keepValue = chipItem.Length;
                            if (chipItem.InsertTypeName == "メス")
                            {
                                keepValue -= chipItem.InsertLength;
                            }
                        }
                    }
                }
                else
                {
                    subset = null;
                    if (IsGasketPathForDivisionNode(nodelist[lastRouteCount], ref subset))
                    {
                        var path = "StaticSettings.Facility.GasketLength";
                        keepValue = DrawingSettings.GetDouble(path, 5.0) * 0.5;
                    }
                }

                Line tLine = new Line();
                tLine.S = lastPoint;
                // The end segment runs forward from lastPoint along the route vector when rev is
                // true and backward otherwise; e.g. keep 100 and minimum 300 give a 400-long
                // segment.
                if (rev)
                {
                    var distanceVector = nodelist[lastRouteCount].Movement.Vector * (keepValue + minimumLength);
                    var distancepoint = tLine.S + distanceVector;
                    tLine.E = distancepoint;
                }
                else
                {
                    var distanceVector = nodelist[lastRouteCount].Movement.Vector * (keepValue + minimumLength);
                    var distancepoint = tLine.S - distanceVector;
                    tLine.E = distancepoint;
                }
                wedges.Add(tLine);
            }

            GC.KeepAlive(this);
            return wedges;

        }

        /// <summary>
        /// Returns true only when gaskets are in use, the node exists, a subset is known or can be
        /// found from the node, and that subset is a rectangular metal duct or a circular duct.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        private bool IsGasketPathForDivisionNode(ContainerNode newNode, ref PartsSubSet subset)
        {
            if (!IsUseGasket())
            {
                return false;
            }
            if (newNode == null)
            {
                return false;
            }
            if (subset == null)
            {
                // A null subset is filled in through the ref parameter, so the caller keeps the
                // subset that was found.
                PartsSubSet partsSubSet = FindPartsSubSet(newNode.PartsSubSetID);
                subset = partsSubSet;
                if (partsSubSet == null)
                {
                    return false;
                }
            }
            if (subset.IsRectMetalDuct() || subset.IsCircleDuct())
            {
                GC.KeepAlive(this);
                return true;
            }
            return false;
        }

        /// <summary>
        /// Gives the node the duct gasket part chosen by the subset's joint language, under the
        /// same conditions as IsGasketPathForDivisionNode.
        /// </summary>
        private void SetGasketPathForDivisionNode(ContainerNode newNode, ref PartsSubSet subset)
        {
            if (IsGasketPathForDivisionNode(newNode, ref subset))
            {
                newNode.SetWorkFullPath(PartsID.GetDuctGasketPartsID(subset.GetJointLanguage()).FullID);
                GC.KeepAlive(this);
            }
        }
        #endregion 定尺配管 

        #region パーツ作成
        /// <summary>
        /// Joints are created before route parts; the no-cut result from route creation is not
        /// returned here, while the question and missing-size lists are passed through.
        /// </summary>
        private void CreateParts(
            uint layerID,
            Size size,
            List<uint> questionPartsIDs,
            List<uint> notFindSizeIDs)
        {
            bool askCutResult = false;

            CreateParts_Joint(layerID, size, questionPartsIDs, notFindSizeIDs);
            CreateParts_Route(layerID, size, true, true, ref askCutResult, questionPartsIDs, notFindSizeIDs);
            return;
        }

        /// <summary>
        /// Both clear flags are forwarded to route creation, and the returned value is the no-cut
        /// flag that it sets.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        private bool CreateParts(uint layer, Size size, bool clear1, bool clear2)
        {
            var dialogNoCut = false;

            CreateParts_Joint(layer, size, null, null);
            CreateParts_Route(layer, size, clear1, clear2, ref dialogNoCut, null, null);

            return dialogNoCut;
        }

        /// <summary>
        /// The single clear flag becomes the first route-creation flag, and the second is always
        /// true.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        private bool CreateParts(uint layer, Size size, bool clear)
        {
            bool dialogNoCut = false;

            CreateParts_Joint(layer, size, null, null);
            CreateParts_Route(layer, size, clear, true, ref dialogNoCut, null, null);

            return dialogNoCut;
        }

        [return: MarshalAs(UnmanagedType.U1)]
        private bool CreateParts()
        {
            // The same as CreateParts(0, null): the parts take their layer and size from the nodes.
            return CreateParts(0u, null);
        }

        /// <summary>
        /// Runs with both route clear flags on and returns the no-cut flag set by route creation.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        private bool CreateParts(uint layerID, Size size)
        {
            bool notCut = false;
            CreateParts_Joint(layerID, size, null, null);
            CreateParts_Route(layerID, size, true, true, ref notCut, null, null);
            return notCut;
        }

        #endregion パーツ作成

        #region 平加工配管
        /// <summary>
        /// 垂直配管に接続するノードの周辺エンティティのベースフロアを、接続するフラット配管に合わせる
        /// </summary>
        /// <param name="node"></param>
        private void SetFlatRouteBaseFloorName(ContainerNode node)
        {
            // Only main, non-route nodes with an ID that are flagged as new entities are handled.
            if (node == null) { GC.KeepAlive(this); return; }
            if (node.Movement.IsRoute()) { GC.KeepAlive(this); return; }
            if (node.ID == 0) { GC.KeepAlive(this); return; }
            if (!node.IsMainNode()) { GC.KeepAlive(this); return; }
            if (!node.IsOnNewEntityFlag())
            {
                GC.KeepAlive(this);
                return;
            }
            // The current flag is copied into Wflag before any entity is changed.
            node.Wflag = node.Flag;
            ContainerNode ip;
            int index;
            uint verticalNodeID = 0;
            FacilityEntity ee, et;
            List<ContainerNode> plists;
            bool hasVerticalRoute = false;

            verticalNodeID = 0;
            // Walks every parent and branch neighbour from the last index down to 0.
            int index0 = node.ParentNodeCount - 1;
            int index1 = node.BranchNodeCount + index0;
            for (index = index1; index >= 0; index--)
            {
                ip = node.GetRouteNode(index);
                if (ip == null) { continue; }
                if (!ip.Movement.IsRoute()) continue;
                if (ip.Movement.IsVertical())
                {
                    hasVerticalRoute = true;
                    continue;
                }
                else
                {
                    // Despite the name, this keeps the ID of the first non-vertical route found,
                    // and that route supplies the floor name.
                    if (verticalNodeID == 0 && ip.ID != 0)
                    {
                        verticalNodeID = ip.ID;
                    }
                }
            }
            // Nothing changes unless the node joins at least one vertical route and one flat route
            // that has an ID.
            if (verticalNodeID == 0 || !hasVerticalRoute)
            {
                GC.KeepAlive(this);
                return;
            }
            // The node and the notch nodes around it all take the base floor name of the flat
            // route's entity.
            plists = node.GetAroundNotchNodes();
            plists.Add(node);

            et = FindFacilityEntity(verticalNodeID);
            if (et == null)
            {
                GC.KeepAlive(this);
                return;
            }
            foreach (ContainerNode ic in plists)
            {

                ee = FindFacilityEntity(ic.ID);
                if (ee != null)
                {
                    ee.BaseFloorName = et.BaseFloorName;
                }
            }
            GC.KeepAlive(this);
        }

        /// <summary>
        /// 配管ルートの各ノードについて、垂直配管との接続部のベースフロアをフラット配管に合わせる
        /// </summary>
        /// <param name="allNodes"></param>
        private void SetFlatRouteBaseFloorName(ContainerNodeCollection allNodes)
        {
            // A null collection is ignored; otherwise each node goes through the single-node
            // checks.
            if (allNodes != null)
            {
                foreach (ContainerNode node in allNodes)
                {
                    SetFlatRouteBaseFloorName(node);
                }
            }
            GC.KeepAlive(this);
        }
        #endregion
    }
}
