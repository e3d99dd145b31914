/*
 * Cuts a run of container nodes into pieces no longer than a maximum length and moves the nodes
 * that follow. MoveNodeM can first reverse the node, route and wedge lists. It then finds the last
 * route node with a non-zero line and walks the nodes before it, placing each joint a cut length
 * from its predecessor. After that it divides that route again and again at the cut length,
 * creating a joint and notch at each cut and shifting the new node by joint and wedge offsets.
 * Finally it hands wedges to the route list, removes route nodes left without movement, sets back
 * the nodes at the end and reports whether a division was attempted. The caller's lists are edited
 * in place, and application settings flags are written around joint creation.
 */
using static ValleLia.Application;
using ValleLia.Entities.FacilityItems;
using ValleLia.Math;
using ValleLia.Tools;
using System;
using System.Collections.Generic;

namespace ValleLia.Entities.Facility
{
    /// <summary>
    /// 配線コンテナ
    /// </summary>
    public partial class Container : SystemEntity, IMove, IFireCompartmentRoute
    {
        /// <summary>
        /// ルートライブラリノードを移動する。
        /// </summary>
        private bool MoveNodeM(PartsSubSet subset, PartsID partsID, uint layerID, Size size, ContainerNode wedgeNode, List<ContainerNode> nodelist, List<ContainerNode> routelist, List<ContainerNode> wedgelist, double maxLength, double minimumLength, double minimumInterval, double roundpitch, bool rev, double pipeInsert, double offsetLength, bool usePurposePacking, bool usePacking, bool packingForceWidth, bool centerLengthMode, bool once, bool checkInterval)
        {
            // The method returns retFlag, which only the truncation loop sets to true; every early
            // guard leaves it false. Several locals below (node, spoint, lengthByTruncate,
            // horizon, offsetLength) carry values from the trimming walk into the truncation loop
            // and on into the cleanup passes, so the order of the phases matters.
            Point linepoint = Point.Empty;
            // Set true just before the truncation loop and cleared after the first division, so
            // the joint offset is added to the cut length only once; the cleanup pass later reuses
            // it as a latch.
            bool horizon = false;
            // mutationLength and mutationLength2 are first filled by GetMutationLength as two
            // offsets along the chained item's vector; later mutationLength is reused as the
            // remaining distance from the start point to the end point.
            double addlength = 0, mutationLength = 0, mutationLength2 = 0;
            double paddingLength = 0;
            // Length contributed by a pipe bend at the end of the list; it is added to the
            // remaining route distance when deciding whether another cut is needed.
            double nodelength = 0;
            Line line;
            ContainerNode node = null, prevNode = null, wrk = null;
            FacilityEntity fenty = null;
            ChainedItem citem = null;
            FacilityEntity branchFenty = null;
            // Center-length mode reads the PackingBaseCenter setting, defaulting to true, to
            // choose between packing-aware and packing-free route node points; outside that mode
            // the value is only read inside center-length branches, so it has no effect.
            bool packingBaseCenter = true;
            if (centerLengthMode)
            {
                string key = "PackingBaseCenter";
                packingBaseCenter = ValleLia.Application.Settings.GetBoolean(key, true);
            }
            Point spoint = Point.Empty, epoint = Point.Empty;
            double endwidth = 0, endlength = 0;
            Point addvector = Point.Empty;
            // Current cut length: the distance from the start point at which the next division is
            // made.
            double lengthByTruncate = 0;
            bool parallelRev = false;
            int i;
            int startIndex;
            PipeBend pbend = null;
            Point plpoint = Point.Empty;
            double jlength = 0;
            // Set when the remaining route is shorter than the cut length, so the last cut is
            // pulled back onto the route end; it ends the truncation loop.
            bool zerocut = false;
            List<ContainerNode> notchNodes = null;
            bool useFlange = false;
            bool retFlag = false;
            // A null or empty node list, or a maximum length near zero, returns false without
            // touching any list.
            if (nodelist != null)
            {
                if (nodelist.Count != 0)
                {
                    if (!ValleLia.Math.Calc.IsNearZero(maxLength))
                    {
                        // With rev set, the three lists are reversed in place and the caller sees
                        // them reversed afterward; routelist and wedgelist must then be non-null.
                        // The code below then works from index 0 toward the end in either
                        // direction.
                        if (rev)
                        {
                            nodelist.Reverse();
                            routelist.Reverse();
                            wedgelist.Reverse();
                        }
                        nodelength = 0;
                        epoint = new Point();
                        // Scans backwards for the last node that is a route with a non-zero-length
                        // line; i becomes -1 when there is none, which skips everything below.
                        i = nodelist.Count - 1;
                        while (i >= 0 && !(nodelist[i].Movement.IsRoute() && !nodelist[i].Movement.GetLine().IsZeroLength()))
                        {
                            i -= 1;
                        }
                        if (i >= 0)
                        {
                            this.AggregateHideAreas(routelist, nodelist);
                            // Trimming runs only when that route has a node both before and after
                            // it; with i at 0 or at the last index, only the wedge transfer and
                            // the cleanup passes further down run.
                            if (i < nodelist.Count - 1 && i > 0)
                            {
                                // fenty, the facility entity owning the route, is used later to
                                // copy its hide area IDs onto moved nodes and to decide whether
                                // wedges take part in the interval calculation.
                                fenty = FindFacilityEntity(nodelist[i]);
                                addvector = Point.Empty;
                                linepoint = Point.Empty;
                                // line starts as a zero-length segment at the origin and is filled
                                // only when the last node yields a chained item; SetMutationLength
                                // later tests cut points against it.
                                line = new Line(linepoint, addvector);
                                citem = null;
                                branchFenty = null;
                                // When the last node has a branch item, line runs from its center
                                // point offset by mutationLength to the point offset by
                                // mutationLength2 along its vector; center (0,0), vector (1,0) and
                                // lengths 100 and 300 give a line from (100,0) to (300,0).
                                if (GetMutationLength(nodelist[nodelist.Count - 1], ref branchFenty, ref citem, ref mutationLength, ref mutationLength2))
                                {
                                    var svec = citem.Vector * mutationLength;
                                    var svp = citem.CenterPoint + svec;
                                    line.S = svp;
                                    var evec = citem.Vector * mutationLength2;
                                    var evp = citem.CenterPoint + evec;
                                    line.E = evp;
                                }
                                // epoint, the end of the route being cut, is the origin of the
                                // node just after the route, adjusted to the chained item's route
                                // edge.
                                startIndex = i + 1;
                                epoint = nodelist[startIndex].Movement.OrignPoint;
                                GetChainedItemRouteEdgePoint(nodelist[startIndex], nodelist[i], ref epoint);
                                List<ContainerNode> wedgeTmplist = null;
                                // Wedges go to the interval calculation only when checkInterval is
                                // set and the route owner is null or IsElRack returns false;
                                // otherwise null is passed.
                                if (checkInterval)
                                {
                                    if (fenty == null || !fenty.IsElRack())
                                    {
                                        wedgeTmplist = wedgelist;
                                    }
                                }
                                // A minimum padding length applies only when there is no branch
                                // item; with one, zero is passed.
                                double paddingMinLength = 0;
                                if (branchFenty == null)
                                {
                                    paddingMinLength = minimumLength;
                                }
                                // vecUpLower2 holds the interval lines that GetWedgeOutVector
                                // later receives for each moved node.
                                var vecUpLower2 = GetIntervalLines(nodelist, i, epoint, rev, wedgeTmplist, maxLength, paddingMinLength, minimumInterval, false);
                                var centerLength = false;
                                // In center-length mode only the first route node decides
                                // centerLength: the loop breaks on it whether or not it is a Pipe,
                                // so a non-Pipe first route leaves the value false.
                                if (centerLengthMode)
                                {
                                    foreach (var item in nodelist)
                                    {
                                        if (item.IsRoute())
                                        {
                                            var obj = base.FindEntity(item.ID) as Pipe;
                                            if (obj != null)
                                            {
                                                centerLength = obj.IsCenterLengthBendByRealLength();
                                            }
                                            break;
                                        }
                                    }
                                }
                                int lastIndex = nodelist.Count - 1;
                                // A pipe bend at the end adds its length: its center length in
                                // center-length mode when the pipe does not measure bends by real
                                // length, otherwise its plain Length. Any other end node adds
                                // zero.
                                pbend = base.FindEntity(nodelist[lastIndex].ID) as PipeBend;
                                if (pbend != null)
                                {
                                    if (centerLengthMode && centerLength == false)
                                    {
                                        nodelength = pbend.CenterLength;
                                    }
                                    else
                                    {
                                        nodelength = pbend.Length;
                                    }
                                }
                                node = null;
                                // node becomes the first list node only when some node between
                                // index 1 and i-1 can be trimmed; otherwise it stays null and the
                                // walk below does nothing. The check at the top of the loop stops
                                // the scan at the first trimmable node found.
                                if (i > 1 && nodelist.Count > 1)
                                {
                                    startIndex = 1;
                                    for (; startIndex < i; startIndex++)
                                    {
                                        if (!(node == null))
                                        {
                                            break;
                                        }
                                        ContainerNode cnode = nodelist[startIndex];
                                        if (cnode.Movement.CanTrim())
                                        {
                                            node = cnode;
                                        }
                                    }
                                    if (node != null)
                                    {
                                        node = nodelist[0];
                                    }
                                }
                                spoint = new Point();
                                startIndex = 1;
                                // Walks indices 1 to i-1, with node holding the previous node at
                                // each step. Trim-capable nodes set the start point for the next
                                // piece; other nodes are moved so their joint lands a cut length
                                // away from that start point.
                                if (startIndex < i)
                                {
                                    while (startIndex < nodelist.Count - 1 && node != null)
                                    {
                                        ContainerNode cnode = nodelist[startIndex];
                                        // A trim-capable node is marked for unconditional remake
                                        // and only sets spoint. That is a supplied wedge's cross
                                        // point, a route node point in center-length mode, or the
                                        // joint-to-route edge point otherwise.
                                        if (cnode.Movement.CanTrim())
                                        {
                                            cnode.FlagOr = ContainerNode.WorkFlag.RemakeUnconditional;
                                            spoint = node.Movement.OrignPoint;
                                            if (wedgeNode != null)
                                            {
                                                spoint = wedgeNode.GetWedgeCrossPoint();
                                            }
                                            else if (centerLengthMode)
                                            {
                                                if (packingBaseCenter)
                                                {
                                                    spoint = GetRouteNodePoint(node, cnode);
                                                }
                                                else
                                                {
                                                    spoint = GetRouteNodePointNoPacking(node, cnode);
                                                }
                                                // For a Pipe, the start point is replaced by its
                                                // center line point without fake points.
                                                var obj = base.FindEntity(cnode.ID) as Pipe;
                                                if (obj != null)
                                                {
                                                    spoint = obj.GetCenterLinesNoFakePoint(node, spoint);
                                                }
                                            }
                                            else
                                            {
                                                GetChainedItemJointToRouteEdgePoint(node, cnode, subset, pipeInsert, ref spoint);
                                            }
                                        }
                                        else
                                        {
                                            // An S(S) shape is reduced to S before the node is
                                            // moved.
                                            var type = "S(S)";
                                            if (cnode.Movement.ShapeType == type)
                                            {
                                                type = "S";
                                                cnode.Movement.Set(type);
                                            }
                                            // ndvec is the previous node's direction, flipped when
                                            // the lists were reversed so that it points along the
                                            // walk.
                                            var ndvec = node.Movement.Vector;
                                            if (rev)
                                            {
                                                ndvec *= -1;
                                            }
                                            // If the previous node cannot be trimmed, only the
                                            // contact position is carried across and no cut is
                                            // placed.
                                            if (!node.Movement.CanTrim())
                                            {
                                                MoveContactPositionToNextNode(node, cnode, false);
                                            }
                                            else
                                            {
                                                // The first placed piece is shortened by
                                                // offsetLength, clamped at zero, and offsetLength is
                                                // then zeroed, so later pieces and the truncation
                                                // loop use the full maximum. For maxLength 4000 and
                                                // offsetLength 500, vlength is 3500.
                                                double vlength = maxLength - offsetLength;
                                                if (vlength < 0)
                                                {
                                                    vlength = 0;
                                                }
                                                offsetLength = 0;
                                                var crosspoint = Point.Empty;
                                                // pjpoint is the current node's joint point facing
                                                // the previous node, found by the same center-length
                                                // or joint-edge rules as spoint.
                                                var pjpoint = cnode.Movement.OrignPoint;
                                                if (centerLengthMode)
                                                {
                                                    if (packingBaseCenter)
                                                    {
                                                        pjpoint = GetRouteNodePoint(cnode, node);
                                                    }
                                                    else
                                                    {
                                                        pjpoint = GetRouteNodePointNoPacking(cnode, node);
                                                    }
                                                }
                                                else
                                                {
                                                    GetChainedItemJointToRouteEdgePoint(cnode, node, subset, pipeInsert, ref pjpoint);
                                                }
                                                // crosspoint is the shift that puts pjpoint at
                                                // spoint plus vlength along ndvec. With spoint
                                                // (0,0), ndvec (1,0), vlength 3500 and pjpoint
                                                // (3000,0), the shift is (500,0).
                                                var vc = ndvec * vlength;
                                                crosspoint = spoint + vc - pjpoint;
                                                var ft = pjpoint + crosspoint;
                                                // If the target lies past epoint, so that epoint
                                                // minus the target points against ndvec, the shift
                                                // is clamped to land the joint exactly on epoint.
                                                if ((epoint - ft).IsParallel(ndvec, ref parallelRev) && parallelRev)
                                                {
                                                    crosspoint = epoint - pjpoint;
                                                }
                                                // Shifts that are near zero are skipped.
                                                if (!crosspoint.IsNear())
                                                {
                                                    MoveNode(cnode, crosspoint);
                                                }
                                            }
                                            // Only a node that is its own main node gets wedge
                                            // adjustment, trimming and hide areas; notch nodes are
                                            // handled through their main node.
                                            if (object.ReferenceEquals(cnode.GetMainNode(), cnode))
                                            {
                                                var plspoint = cnode.Movement.OrignPoint;
                                                // When SetMutationLength returns false for the
                                                // node's origin, the node is pulled back using its
                                                // wedge out vector.
                                                if (!this.SetMutationLength(branchFenty, citem, line, plspoint, false))
                                                {
                                                    var snode = cnode.Movement.OrignPoint;
                                                    var tvec = this.GetWedgeOutVector(cnode, vecUpLower2, snode, ndvec, minimumLength, roundpitch);
                                                    // addlength is the maximum length less the wedge out
                                                    // length, truncated down to a multiple of roundpitch
                                                    // when the pitch is non-zero. maxLength 4000, a
                                                    // wedge length of 1250 and a pitch of 100 give 2750,
                                                    // which becomes 2700.
                                                    addlength = maxLength - tvec.Length();
                                                    if (!ValleLia.Math.Calc.IsNearZero(roundpitch))
                                                    {
                                                        addlength = System.Math.Truncate(addlength / roundpitch) * roundpitch;
                                                    }
                                                    // The node moves along the wedge vector by maxLength
                                                    // minus addlength, which is 1300 in that example.
                                                    // This happens only when the vector is non-zero and
                                                    // more than minimumLength would remain; the previous
                                                    // node's contact then follows it.
                                                    if (!tvec.IsNear() && addlength > minimumLength)
                                                    {
                                                        tvec = tvec.UnitVector() * (maxLength - addlength);
                                                        MoveNode(cnode, tvec);
                                                        this.MoveContactPositionToNextNode(cnode, node, true);
                                                    }
                                                }
                                                TrimNode(cnode);
                                                // For the node and its notch nodes, each owner's
                                                // hide viewport IDs are cleared and replaced with
                                                // the route owner's hide areas at that node's
                                                // origin.
                                                if (fenty != null)
                                                {
                                                    notchNodes = cnode.GetAroundNotchNodes();
                                                    notchNodes.Add(cnode);
                                                    foreach (ContainerNode nd in notchNodes)
                                                    {
                                                        var ppoint = nd.Movement.OrignPoint;
                                                        var hids = fenty.GetHideAreaIDs(ppoint);
                                                        var ctown = this.FindFacilityEntity(nd);
                                                        if (ctown != null)
                                                        {
                                                            ctown.HideViewportIDClear();
                                                            if (hids != null && hids.Count > 0)
                                                            {
                                                                foreach (var id in hids)
                                                                {
                                                                    ctown.HideViewportIDAdd(id);
                                                                }
                                                            }
                                                        }
                                                    }
                                                }
                                            }
                                        }
                                        // Advances the walk; it stops once it reaches the route
                                        // index i.
                                        node = cnode;
                                        startIndex++;
                                        if (startIndex >= i)
                                        {
                                            break;
                                        }
                                    }
                                }
                                // With a branch item, the last node's contact position is moved to
                                // the node before it.
                                if (branchFenty != null)
                                {
                                    startIndex = nodelist.Count - 2;
                                    lastIndex = nodelist.Count - 1;
                                    MoveContactPositionToNextNode(nodelist[lastIndex], nodelist[startIndex], true);
                                }
                                // The route at i is cut into pieces only when its movement is not
                                // an inversion.
                                if (!nodelist[i].Movement.IsInversion())
                                {
                                    prevNode = nodelist[i - 1];
                                    node = nodelist[i];
                                    // spoint, the start of the route, is the joint point of the
                                    // node before it, chosen by the same rules as in the walk,
                                    // including the wedge and Pipe center line overrides.
                                    spoint = prevNode.Movement.OrignPoint;
                                    if (wedgeNode != null)
                                    {
                                        spoint = wedgeNode.GetWedgeCrossPoint();
                                    }
                                    else if (centerLengthMode)
                                    {
                                        if (packingBaseCenter)
                                        {
                                            spoint = GetRouteNodePoint(prevNode, node);
                                        }
                                        else
                                        {
                                            spoint = GetRouteNodePointNoPacking(prevNode, node);
                                        }
                                        var obj = base.FindEntity(node.ID) as Pipe;
                                        if (obj != null)
                                        {
                                            spoint = obj.GetCenterLinesNoFakePoint(prevNode, spoint);
                                        }
                                    }
                                    else
                                    {
                                        GetChainedItemJointToRouteEdgePoint(prevNode, node, subset, pipeInsert, ref spoint);
                                    }
                                    // useFlange is true when the route's entity reports a positive
                                    // insert length at index 1; it is copied onto each divided
                                    // node.
                                    useFlange = false;
                                    FacilityEntity fenty_ = base.FindEntity(node.ID) as FacilityEntity;
                                    if (fenty_ != null)
                                    {
                                        var insert = fenty_.GetInsertLength(1);
                                        if (insert > 0)
                                        {
                                            useFlange = true;
                                        }
                                    }
                                    // mutationLength is the straight distance still to be covered
                                    // from spoint to epoint.
                                    double length = (spoint - epoint).Length();
                                    mutationLength = length;
                                    // Routes 1000 times the maximum length or longer are left
                                    // uncut.
                                    if (mutationLength < maxLength * 1000)
                                    {
                                        horizon = true;
                                        Point tmpCrosspoint = default(Point);
                                        // paddingLength is the full piece length, and
                                        // lengthByTruncate is the first piece, shortened by any
                                        // offsetLength still left. endFlag records that offset so
                                        // the cut length can be restored after the first cut.
                                        paddingLength = maxLength;
                                        lengthByTruncate = maxLength - offsetLength;
                                        bool endFlag = false;
                                        endFlag = !ValleLia.Math.Calc.IsNearZero(offsetLength);
                                        zerocut = false;
                                        // endlength adds the end bend to the remaining distance,
                                        // and cutting starts only when it exceeds the cut length
                                        // by more than 0.001. A 9000 run with a 200 bend,
                                        // maxLength 4000 and no offset gives 9200, which exceeds
                                        // 4000.
                                        endlength = mutationLength + nodelength;
                                        if (endlength > lengthByTruncate + 0.001)
                                        {
                                            //長さが最大長を超える場合はルートに沿って切り詰める
                                            do
                                            {
                                                // The loop ends when the route's vector is not
                                                // parallel to the direction from spoint to epoint,
                                                // or when the reversal flag from the parallel check
                                                // differs from rev.
                                                Point pvec = (epoint - spoint).UnitVector();
                                                Point vec = nodelist[i].Movement.Vector;
                                                bool rev_ = false;
                                                if (!vec.IsParallel(pvec, ref rev_) || rev_ != rev)
                                                {
                                                    break;
                                                }
                                                Point jointAndNotchVectorCross = default(Point);
                                                var vec2 = default(Point);
                                                // vec2 is the current node's direction, negated in
                                                // reverse mode; the cut point lies lengthByTruncate
                                                // along it from spoint.
                                                if (rev)
                                                {
                                                    vec2 = -node.Movement.Vector;
                                                }
                                                else
                                                {
                                                    vec2 = node.Movement.Vector;
                                                }
                                                var vc = vec2 * lengthByTruncate;
                                                jointAndNotchVectorCross = spoint + vc;
                                                // A division is attempted only when
                                                // SetMutationLength returns false for the cut point.
                                                // retFlag is set before DivideNode, so it stays true
                                                // even if no node results.
                                                if (!this.SetMutationLength(branchFenty, citem, line, jointAndNotchVectorCross, false))
                                                {
                                                    retFlag = true;
                                                    var dividedNode = DivideNode(node, jointAndNotchVectorCross);
                                                    if (dividedNode != null)
                                                    {
                                                        // The new node gets the straight shape S and the
                                                        // route's flange flag.
                                                        string type = "S";
                                                        dividedNode.Movement.Set(type);
                                                        dividedNode.Movement.Set(useFlange);
                                                        // In reverse mode, node is replaced by the node that
                                                        // dividedNode returns on the branching side opposite
                                                        // the old node.
                                                        if (rev)
                                                        {
                                                            node = dividedNode.GetNodeToBranchingNodeOfOtherNodeSide(node);
                                                        }
                                                        this.SetGasketPathForDivisionNode(dividedNode, ref subset);
                                                        // partsID is cleared when the divided node is not a
                                                        // valid subset for the cut-length container; an ID
                                                        // that remains becomes the node's work path.
                                                        if (this.IsPartsIDValidSubset_CutlengthContainerM(dividedNode) == false)
                                                        {
                                                            partsID.Clear();
                                                        }
                                                        if (partsID.IsEmpty() == false)
                                                        {
                                                            dividedNode.SetWorkPath(partsID.FolderFullID);
                                                        }
                                                        // Without purpose packing, three settings are
                                                        // written before the joint and notch are created.
                                                        // Afterwards PackingFoeceWidth and
                                                        // PackingIndependentPurpose are set back to false,
                                                        // while UsePacking keeps the value written here.
                                                        if (usePurposePacking == false)
                                                        {
                                                            type = "Facility.CutlengthM.PackingIndependentPurpose";
                                                            base.Settings.set_Boolean(type, true);
                                                            type = "Facility.CutlengthM.PackingFoeceWidth";
                                                            base.Settings.set_Boolean(type, packingForceWidth);
                                                            type = "Facility.CutlengthM.UsePacking";
                                                            base.Settings.set_Boolean(type, usePacking);
                                                        }
                                                        // RemakePacking is added to the node's flags for
                                                        // joint creation, and the flags are reset to None
                                                        // once the joint is made.
                                                        dividedNode.FlagOr = ContainerNode.WorkFlag.RemakePacking;
                                                        this.CreateJointAndNotch(dividedNode, subset, layerID, size);
                                                        // With a parts ID, the divided node and its notch
                                                        // nodes are checked. An owner that is a question
                                                        // part, an owner whose shape type is not S, or a
                                                        // spot node clears the ID and stops the check.
                                                        if (partsID.IsEmpty() == false)
                                                        {
                                                            notchNodes = dividedNode.GetAroundNotchNodes();
                                                            notchNodes.Add(dividedNode);
                                                            foreach (var tn in notchNodes)
                                                            {
                                                                var ff = this.FindFacilityEntity(tn);
                                                                if (ff != null)
                                                                {
                                                                    if (ff.IsQuestionParts())
                                                                    {
                                                                        partsID.Clear();
                                                                        break;
                                                                    }
                                                                    type = "S";
                                                                    if (ff.PartsShapeType != type || tn.Movement.IsSpot())
                                                                    {
                                                                        partsID.Clear();
                                                                        break;
                                                                    }
                                                                }
                                                            }
                                                            // A cleared ID means the selected joint cannot go on
                                                            // the route. An error is queued, the notch and the
                                                            // new entity are removed, a proxy node has its
                                                            // movement reset, and the joint and notch are
                                                            // created again.
                                                            if (partsID.IsEmpty())
                                                            {
                                                                Message.Stock.Error("選択されている継手は、ルートに挿入できません。");
                                                                RemoveNotch(dividedNode);
                                                                DeleteEntity(dividedNode, true);
                                                                if (dividedNode.Movement.IsProxy())
                                                                {
                                                                    this.SetNodeMovement(dividedNode);
                                                                }
                                                                this.CreateJointAndNotch(dividedNode, subset, layerID, size);
                                                            }
                                                        }
                                                        dividedNode.Flag = ContainerNode.WorkFlag.None;
                                                        type = "Facility.CutlengthM.PackingFoeceWidth";
                                                        base.Settings.set_Boolean(type, false);
                                                        type = "Facility.CutlengthM.PackingIndependentPurpose";
                                                        base.Settings.set_Boolean(type, false);
                                                        // A node whose ID is 0 has the flag set earlier from
                                                        // useFlange set back to false.
                                                        if (dividedNode.ID == 0)
                                                            dividedNode.Movement.Set(false);
                                                        // For a divided node with exactly two neighbours,
                                                        // routeTmpNodelist takes the path from neighbour 0,
                                                        // then from neighbour 1, to the route node on the
                                                        // far side. It stops at the first path that does not
                                                        // contain node, otherwise keeps the last path
                                                        // computed, and stays null for any other neighbour
                                                        // count.
                                                        List<ContainerNode> routeTmpNodelist = null;
                                                        int j = 0;
                                                        while (dividedNode.ParentNodeCount + dividedNode.BranchNodeCount == 2)
                                                        {
                                                            ContainerNode tmpNode = dividedNode.get_Node(j);
                                                            if (tmpNode != null)
                                                            {
                                                                routeTmpNodelist = tmpNode.GetNodesToRouteNodeOfOtherNodeSide(dividedNode);
                                                                if (routeTmpNodelist != null && routeTmpNodelist.Contains(node) == false)
                                                                {
                                                                    break;
                                                                }
                                                            }
                                                            j++;
                                                            if (j >= 2)
                                                            {
                                                                break;
                                                            }
                                                        }
                                                        // dnd is the branching node on node's side away from
                                                        // prevNode; without one, the cut length falls back
                                                        // to the whole remaining distance.
                                                        var dnd = node.GetNodeToBranchingNodeOfOtherNodeSide(prevNode);
                                                        if (dnd != null)
                                                        {
                                                            tmpCrosspoint = Point.Empty;
                                                            // On the first cut only, the offset from the cut
                                                            // point to dnd's joint point, projected on vec2, is
                                                            // added to both lengths, so later pieces include
                                                            // that joint. In center-length mode a positive
                                                            // set-back projection replaces it, and the shift
                                                            // becomes vec2 times that value.
                                                            if (horizon)
                                                            {
                                                                horizon = false;
                                                                plpoint = dnd.Movement.OrignPoint;
                                                                if (centerLengthMode)
                                                                {
                                                                    if (packingBaseCenter)
                                                                    {
                                                                        plpoint = GetRouteNodePoint(dnd, node);
                                                                    }
                                                                    else
                                                                    {
                                                                        plpoint = GetRouteNodePointNoPacking(dnd, node);
                                                                    }
                                                                }
                                                                else
                                                                {
                                                                    GetChainedItemJointToRouteEdgePoint(dnd, node, subset, pipeInsert, ref plpoint);
                                                                }
                                                                tmpCrosspoint = jointAndNotchVectorCross - plpoint;
                                                                jlength = tmpCrosspoint.ComponentsOfVector(vec2) - 0;
                                                                if (centerLengthMode)
                                                                {
                                                                    var sbpoint = this.SetBackNode(dnd, true, null);
                                                                    var jl2 = sbpoint.ComponentsOfVector(vec2);
                                                                    if (jl2 > 0)
                                                                    {
                                                                        jlength = jl2;
                                                                        tmpCrosspoint = vec2 * jl2;
                                                                    }
                                                                }
                                                                lengthByTruncate += jlength;
                                                                paddingLength += jlength;
                                                            }
                                                            // When the remaining distance is shorter than the
                                                            // cut length, the shift is pulled back by the
                                                            // difference and zerocut ends the loop.
                                                            // mutationLength 2500 against lengthByTruncate 4000
                                                            // pulls it back 1500 along vec2.
                                                            if (mutationLength < lengthByTruncate)
                                                            {
                                                                var mvec = vec2 * (mutationLength - lengthByTruncate);
                                                                tmpCrosspoint += mvec;
                                                                zerocut = true;
                                                            }
                                                            // After the first cut with an offset, the cut length
                                                            // returns to paddingLength. With maxLength 4000 and
                                                            // offsetLength 500, the first piece is 3500 and
                                                            // later pieces are 4000 plus the joint length.
                                                            if (endFlag)
                                                            {
                                                                lengthByTruncate = paddingLength;
                                                                endFlag = false;
                                                            }
                                                            // The wedge out vector at the shifted position is
                                                            // rounded as in the walk: if maxLength minus its
                                                            // length, truncated to roundpitch, exceeds
                                                            // minimumLength, the shift grows by the remainder
                                                            // along that vector.
                                                            var rbpoint = dividedNode.Movement.OrignPoint + tmpCrosspoint;
                                                            var lvec = this.GetWedgeOutVector(dividedNode, vecUpLower2, rbpoint, vec2, minimumLength, roundpitch);
                                                            endwidth = maxLength - lvec.Length();
                                                            if (!ValleLia.Math.Calc.IsNearZero(roundpitch))
                                                            {
                                                                endwidth = System.Math.Truncate(endwidth / roundpitch) * roundpitch;
                                                            }
                                                            if (endwidth > minimumLength)
                                                            {
                                                                var mvec = lvec.UnitVector() * (maxLength - endwidth);
                                                                tmpCrosspoint += mvec;
                                                            }
                                                            // A shift that is not near zero moves the divided
                                                            // node, carries the contact position to each of its
                                                            // neighbours and trims it.
                                                            if (!tmpCrosspoint.IsNear())
                                                            {
                                                                MoveNode(dividedNode, tmpCrosspoint);
                                                                int k = 0;
                                                                if (k < dividedNode.ParentNodeCount + dividedNode.BranchNodeCount)
                                                                {
                                                                    do
                                                                    {
                                                                        MoveContactPositionToNextNode(dividedNode, dividedNode.get_Node(k), true);
                                                                        k++;
                                                                    } while (k < dividedNode.ParentNodeCount + dividedNode.BranchNodeCount);
                                                                }
                                                                TrimNode(dividedNode);
                                                            }
                                                            // The route owner's hide viewport IDs are added to
                                                            // the divided node and its notch nodes; unlike the
                                                            // walk, existing IDs are not cleared first.
                                                            if (fenty != null)
                                                            {
                                                                notchNodes = dividedNode.GetAroundNotchNodes();
                                                                notchNodes.Add(dividedNode);
                                                                foreach (ContainerNode nd in notchNodes)
                                                                {
                                                                    var ppoint = nd.Movement.OrignPoint;
                                                                    var hids = fenty.GetHideAreaIDs(ppoint);
                                                                    var ffenty = this.FindFacilityEntity(nd);
                                                                    if (ffenty != null && hids != null && hids.Count > 0)
                                                                    {
                                                                        foreach (var id in hids)
                                                                        {
                                                                            ffenty.HideViewportIDAdd(id);
                                                                        }
                                                                    }
                                                                }
                                                            }
                                                            if (once)            // 一回だけしか切り詰めない
                                                            {
                                                                break;
                                                            }
                                                            // The next piece starts from the last two nodes of
                                                            // routeTmpNodelist. If the last one is a route, it
                                                            // is appended to routelist and spoint becomes
                                                            // prevNode's joint point, without the wedge or Pipe
                                                            // center line overrides used for the first start
                                                            // point.
                                                            if (routeTmpNodelist != null && routeTmpNodelist.Count > 1)
                                                            {
                                                                prevNode = routeTmpNodelist[routeTmpNodelist.Count - 2];
                                                                node = routeTmpNodelist[routeTmpNodelist.Count - 1];
                                                                if (prevNode != null && node != null && node.Movement.IsRoute())
                                                                {
                                                                    routelist.Add(node);
                                                                    spoint = prevNode.Movement.OrignPoint;
                                                                    if (centerLengthMode)
                                                                    {
                                                                        if (packingBaseCenter)
                                                                        {
                                                                            spoint = GetRouteNodePoint(prevNode, node);
                                                                        }
                                                                        else
                                                                        {
                                                                            spoint = GetRouteNodePointNoPacking(prevNode, node);
                                                                        }
                                                                    }
                                                                    else
                                                                    {
                                                                        GetChainedItemJointToRouteEdgePoint(prevNode, node, subset, pipeInsert, ref spoint);
                                                                    }
                                                                }
                                                                else
                                                                {
                                                                    // Each fallback branch sets the cut length to the
                                                                    // whole remaining distance; the loop then continues
                                                                    // only when the end bend adds more than the 0.001
                                                                    // tolerance.
                                                                    lengthByTruncate = (spoint - epoint).Length();
                                                                }
                                                            }
                                                            else
                                                            {
                                                                lengthByTruncate = (spoint - epoint).Length();
                                                            }
                                                        }
                                                        else
                                                        {
                                                            lengthByTruncate = (spoint - epoint).Length();
                                                        }
                                                    }
                                                    else
                                                    {
                                                        lengthByTruncate = (spoint - epoint).Length();
                                                    }
                                                }
                                                else
                                                {
                                                    lengthByTruncate = (spoint - epoint).Length();
                                                }
                                                // If the new start point is no closer to epoint than
                                                // the previous end length, the cut length becomes
                                                // the whole distance.
                                                if ((spoint - epoint).Length() >= endlength)
                                                {
                                                    lengthByTruncate = (spoint - epoint).Length();
                                                }
                                                // mutationLength and endlength are refreshed from
                                                // the current start point for the loop test.
                                                mutationLength = (spoint - epoint).Length();
                                                if (zerocut)
                                                {
                                                    break;
                                                }
                                                endlength = mutationLength + nodelength;
                                            } while (endlength > lengthByTruncate + 0.001);
                                        }
                                    }
                                }
                                // Without a branch item, ConstantLengthMoveToMinimumLength gets
                                // the last node, epoint, the current node and minimumLength. With
                                // a branch item, the last node's contact position is carried to
                                // the node before it instead.
                                if (branchFenty == null)
                                {
                                    int lastIndex_ = nodelist.Count - 1;
                                    ConstantLengthMoveToMinimumLength(nodelist[lastIndex_], epoint, node, minimumLength);
                                }
                                else
                                {
                                    lastIndex = nodelist.Count - 2;
                                    int elseFirstIndex = nodelist.Count - 1;
                                    MoveContactPositionToNextNode(nodelist[elseFirstIndex], nodelist[lastIndex], true);
                                }
                            }

                            // Runs whenever a route was found, including any routes the truncation
                            // loop appended to routelist.
                            WedgeTransfer(wedgelist, routelist);          // ウェッジ接続先変更

                            // The cleanup pass runs from index 1 to the second-to-last node. A
                            // route whose line is near zero, or whose next node is an inversion,
                            // is removed together with its preceding main node, and horizon
                            // latches so that every later route node is removed as well.
                            horizon = false;
                            startIndex = 1;
                            if (startIndex < nodelist.Count - 1)
                            {
                                while (startIndex >= 0)
                                {
                                    if (nodelist[startIndex].Movement.IsRoute()
                                        && (horizon
                                            || ValleLia.Math.Calc.IsNearZero(nodelist[startIndex].Movement.GetLine().Length())
                                            || nodelist[startIndex + 1].Movement.IsInversion()))
                                    {
                                        horizon = true;
                                        //ルートに移動量がなければノードを削除する
                                        var cnode = nodelist[startIndex - 1].GetMainNode();
                                        var znode = nodelist[startIndex];
                                        var vwn = nodelist[startIndex - 1].GetMainNode().GetAroundNotchNodes();

                                        //接続相手のノードを一旦外す
                                        DeleteNode(nodelist[startIndex + 1], cnode, znode);

                                        nodelist.Remove(znode);
                                        nodelist.Remove(cnode);
                                        startIndex -= 2;
                                        if (vwn != null && vwn.Count > 0)
                                        {
                                            foreach (var snode in vwn)
                                            {
                                                nodelist.Remove(snode);
                                                startIndex--;
                                            }
                                        }
                                    }
                                    startIndex++;
                                    if (startIndex >= nodelist.Count - 1)
                                    {
                                        break;
                                    }
                                }
                            }
                            // When the last node is a flexible pipe bend, the main node one step
                            // past its route is set back and trimmed, together with its notch
                            // nodes. That step is on the parent side normally and on the branch 0
                            // side in reverse mode.
                            if (nodelist.Count > 1 && nodelist[nodelist.Count - 1].Movement.IsFlexible() && this.IsPipeBendParts(nodelist[nodelist.Count - 1]) == true)
                            {
                                ContainerNode backNode = null;
                                if (rev == false)
                                {
                                    wrk = nodelist[nodelist.Count - 1].GetRouteNodeOfParentSide();
                                    if (wrk != null)
                                    {
                                        if (wrk.Parent != null)
                                        {
                                            backNode = wrk.Parent.GetMainNode();
                                        }
                                    }
                                }
                                else
                                {
                                    wrk = nodelist[nodelist.Count - 1];
                                    wrk = wrk.GetRouteNodeOfBranchSide(0);
                                    if (wrk != null)
                                    {
                                        if (wrk.get_Branch(0) != null)
                                        {
                                            backNode = wrk.get_Branch(0).GetMainNode();
                                        }
                                    }
                                }
                                if (backNode != null)
                                {
                                    var bnvec = this.SetBackNode(backNode, true, null);
                                    if (!bnvec.IsNear())
                                    {
                                        this.MoveNode(backNode, bnvec);
                                        notchNodes = backNode.GetAroundNotchNodes();
                                        if (notchNodes != null && notchNodes.Count > 0)
                                        {
                                            foreach (var wnnode in notchNodes)
                                            {
                                                this.MoveNode(wnnode, bnvec);
                                            }
                                        }
                                        this.TrimNode(backNode);
                                    }
                                }
                            }
                            // The last node's main node gets its joint and notch rebuilt with no
                            // subset, layer or size.
                            this.CreateJointAndNotch(nodelist[nodelist.Count - 1].GetMainNode(), null, 0, null);
                            // Searches back from the end for a route node whose preceding main
                            // node can move on the route, stopping at index 1; an index of 1 or
                            // below means no such node exists and nothing more is done.
                            startIndex = nodelist.Count - 1;
                            while (startIndex > 1 && (!nodelist[startIndex].Movement.IsRoute() || !nodelist[startIndex - 1].GetMainNode().Movement.CanMoveOnRouteM()))
                            {
                                startIndex -= 1;
                            }
                            if (startIndex > 1)
                            {
                                // That preceding main node gets its joint and notch rebuilt. It is
                                // then moved with its notch nodes by the set-back vector measured
                                // against the route node, and trimmed.
                                int prevIndex = startIndex - 1;
                                CreateJointAndNotch(nodelist[prevIndex].GetMainNode(), null, 0, null);
                                var svec = SetBackNode(nodelist[startIndex], nodelist[prevIndex].GetMainNode(), null);
                                if (!svec.IsNear())
                                {
                                    this.MoveNode(nodelist[prevIndex].GetMainNode(), svec);
                                    notchNodes = nodelist[prevIndex].GetMainNode().GetAroundNotchNodes();
                                    if (notchNodes != null && notchNodes.Count > 0)
                                    {
                                        foreach (var rNode in notchNodes)
                                        {
                                            if (!svec.IsNear())
                                            {
                                                this.MoveNode(rNode, svec);
                                            }
                                        }
                                    }
                                    this.TrimNode(nodelist[prevIndex].GetMainNode());
                                }
                            }
                        }
                    }
                }
            }
            // GC.KeepAlive keeps this instance reachable up to this point of the method.
            GC.KeepAlive(this);
            return retFlag;
        }
    }
}
