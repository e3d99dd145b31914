/*
 * Applies route-editing steps that decide flow direction and tidy the geometry near the ends of a
 * container's node chains. Most methods take a node list whose last entry is the node being worked
 * on and whose second-to-last entry is its neighbour. They walk outward from there with
 * GetNodeToBranchingNodeOfOtherNodeSide to collect size IDs, trim or move end nodes, realign duct
 * and pipe joints, pick a parts subset or report a flexible-shape error. The ReviseFlowDirection
 * overloads all lead into the level-based ReviseFlowDirectionByParentRoute. That method first runs
 * in check mode, which changes nothing, and only then in apply mode, which reverses parts and the
 * route. Many methods call GC.KeepAlive(this) before returning, so the container stays reachable
 * until its node work is finished.
 */
using System;
using System.Windows.Forms;
using System.Collections.Generic;
using System.Linq;
using System.ComponentModel;
using ValleLia.Databases;
using ValleLia.Math;
using ValleLia.Primitives;
using ValleLia.Drawing;
using ValleLia.Entities.FacilityItems;
using Line = ValleLia.Math.Line;
using Point = ValleLia.Math.Point;

namespace ValleLia.Entities.Facility
{
    using ValleLia.Forms;
    using ValleLia.Forms.Controls;

    /// <summary>
    /// Container entity.
    /// </summary>
    public partial class Container : SystemEntity, IMove, IFireCompartmentRoute
    {
        /// <summary>
        /// Adds to sizeList the IDs that CreateSizeList reports for fittings near the end of
        /// nodelist, and adds each ID only once. sizeList is both input and output, so IDs already
        /// in it are kept. With more than two nodes, it walks from the second-to-last node, away
        /// from the last node, through connected fittings. With exactly two nodes, it looks only at
        /// the fitting beyond the neighbour. In both cases the last node may then add its own
        /// sizes.
        /// </summary>
        private void GetRouteInfomationTextList(List<ContainerNode> nodelist, CreateContainerArg.RouteInfomationTextMode textMode, List<uint> sizeList)
        {
            List<ContainerNode> strList;
            ContainerNode topnode;
            ContainerNode workNd;
            int work;

            // If either list is null, the method returns without touching anything.
            if ((nodelist == null) || (sizeList == null))
            {
                GC.KeepAlive(this);

                return;
            }

            if (nodelist.Count > 2)
            {
                // strList holds every node the walk has visited. The check at the top of the loop
                // therefore ends the walk when a ring of nodes leads back to a node already seen,
                // instead of cycling forever.
                strList = new List<ContainerNode>();
                topnode = nodelist[(nodelist.Count - 2)];
                work = (nodelist.Count - 1);
                // workNd is the first branching node past the second-to-last node, on the side
                // away from the last node. A null result means nothing lies beyond, so the walk is
                // skipped.
                workNd = nodelist[(nodelist.Count - 2)].GetNodeToBranchingNodeOfOtherNodeSide(nodelist[work]);
                strList.Add(topnode);
                if (workNd != null)
                {
                    while (true)
                    {
                        if (strList.Contains(workNd)) 
                            break;
                        strList.Add(workNd);
                        // Route nodes add no sizes and only pass the walk along. Fittings are
                        // handed to CreateSizeList.
                        if (!workNd.Movement.IsRoute())
                        {
                            List<uint> tmpList = CreateSizeList(workNd, textMode);

                            if (tmpList != null)
                            {
                                foreach (uint id in tmpList)
                                {
                                    if (!sizeList.Contains(id))
                                        sizeList.Add(id);
                                }
                            }

                            // The walk stops after a fitting whose connection count is not two, or
                            // after it reaches the list's first node. For example, a tee with
                            // ParentNodeCount 1 and BranchNodeCount 2 sums to 3, so its sizes are
                            // added and then workNd becomes null.
                            if (((workNd.ParentNodeCount + workNd.BranchNodeCount) != 2) || ReferenceEquals(nodelist[0], workNd))
                            {
                                workNd = null;
                            }
                        }
                        if (workNd == null)
                            break;

                        // To step forward, the next node is looked up on the side of workNd away
                        // from topnode, the node just left. topnode then moves up to workNd, so
                        // the walk keeps going in one direction.
                        ContainerNode tmpNode = workNd;

                        workNd = workNd.GetNodeToBranchingNodeOfOtherNodeSide(topnode);
                        topnode = tmpNode;
                        if (workNd == null)
                            break;
                    }
                }
            }
            else if (nodelist.Count > 1)
            {
                ContainerNode headNd;
                ContainerNode nd;
                int lastIndex;
                int beheadnum;

                headNd = nodelist[(nodelist.Count - 2)];
                lastIndex = (nodelist.Count - 1);
                beheadnum = (nodelist.Count - 2);
                // This is the same one-step lookup as in the longer case: the node beyond the
                // first entry, on the side away from the last entry.
                nd = nodelist[beheadnum].GetNodeToBranchingNodeOfOtherNodeSide(nodelist[lastIndex]);
                if (nd != null)
                {
                    // The node found is replaced by its main node before its kind is tested.
                    nd = nd.GetMainNode();
                    if (nd != null)
                    {
                        // When a junction lies beyond, only the neighbour's own ID is recorded,
                        // and only if the neighbour is a route. Any other fitting adds the IDs
                        // that CreateSizeList gives for it.
                        if (nd.Movement.IsJunction())
                        {
                            if (headNd != null)
                            {
                                if (headNd.IsRoute())
                                {
                                    if (!sizeList.Contains(headNd.ID))
                                        sizeList.Add(headNd.ID);
                                }
                            }
                        }
                        else
                        {
                            List<uint> tmpList = CreateSizeList(nd, textMode);

                            if (tmpList != null)
                            {
                                foreach (uint id in tmpList)
                                {
                                    if (!sizeList.Contains(id))
                                        sizeList.Add(id);
                                }
                            }
                        }
                    }
                }
            }

            // The last node adds sizes only when it is a fitting with more than one connection. A
            // plain end fitting, with one connection, adds nothing here.
            if (!nodelist[(nodelist.Count - 1)].Movement.IsRoute())
            {
                if ((nodelist[(nodelist.Count - 1)].ParentNodeCount + nodelist[(nodelist.Count - 1)].BranchNodeCount) > 1)
                {
                    List<uint> tmp = CreateSizeList(nodelist[(nodelist.Count - 1)], textMode);

                    if (tmp != null)
                    {
                        foreach (uint id in tmp)
                        {
                            if (!sizeList.Contains(id))
                                sizeList.Add(id);
                        }
                    }
                    else
                    {
                        // When CreateSizeList returns null for the last node, that node's own ID
                        // is recorded instead.
                        if (!sizeList.Contains(nodelist[(nodelist.Count - 1)].ID))
                            sizeList.Add(nodelist[(nodelist.Count - 1)].ID);
                        for (int i = (nodelist.Count - 2); (i >= 0); i++)
                        {
                            if (i >= nodelist.Count)
                                break;
                            if (nodelist[i].IsRoute())
                            {
                                if (!sizeList.Contains(nodelist[i].ID))
                                    sizeList.Add(nodelist[i].ID);
                                break;
                            }
                        }
                    }
                }
            }
            GC.KeepAlive(this);
        }

        /// <summary>
        /// Adjusts the free end of the last route so that a pipe bend behind it keeps its minimum
        /// length. This happens only when the last node is an unconnected end (one connection and
        /// ID 0) whose single neighbour is a route, and the node beyond that route is a bend node
        /// whose entity is a pipe bend.
        /// </summary>
        private void TrimPipeBendEdge(List<ContainerNode> nodelist)
        {
            double len;
            ContainerNode rndNode;
            ContainerNode workNode;

            FacilityEntity sEntity;
            ChainedItem workItem;

            ContainerNode endNode = nodelist[(nodelist.Count - 1)];
            if (((endNode.ParentNodeCount + endNode.BranchNodeCount) == 1) && (nodelist[(nodelist.Count - 1)].ID == 0))
            {
                workNode = nodelist[(nodelist.Count - 1)].get_Node(0);
                if ((workNode != null) && workNode.Movement.IsRoute())
                {
                    rndNode = workNode.GetNodeToBranchingNodeOfOtherNodeSide(nodelist[(nodelist.Count - 1)]);
                    if ((rndNode != null) && (rndNode.ID != 0) && rndNode.IsBendNode())
                    {
                        rndNode = rndNode.GetMainNode();

                        sEntity = FindFacilityEntity(rndNode);
                        if ((sEntity != null) && sEntity.IsPipeBend())
                        {
                            // The needed length is the bend's minimum length. When that is near
                            // zero, and the bend's port-1 chained item is a fixed-radius part, the
                            // item's own length is used instead.
                            len = GetMinBendLength(sEntity);
                            if (Calc.IsNearZero(len))
                            {
                                workItem = sEntity.ChainedItems[(short)1];
                                if ((workItem != null) && IsFixBendRadiusParts(workItem))
                                {
                                    len = workItem.Length;
                                }
                            }

                            Line line = workNode.Movement.GetLine();
                            // len becomes the shortfall: the needed length minus the route's
                            // current length. For example, a need of 150 with a route of 100 gives
                            // len 50. A route of 150 or more gives len 0 or less, and nothing
                            // moves.
                            len -= line.Length();

                            if (len > 0)
                            {
                                // The end node is shifted by len against the vector
                                // GetVectorOfRouteNodeSide gives toward workNode, and is then
                                // trimmed to fit.
                                Point point = nodelist[(nodelist.Count - 1)].GetVectorOfRouteNodeSide(workNode) * -len;

                                MoveNode(nodelist[(nodelist.Count - 1)], point);
                                TrimNode(nodelist[(nodelist.Count - 1)]);
                            }
                        }
                    }
                }
            }
            GC.KeepAlive(this);
        }

        /// <summary>
        /// Handles a three-node list that starts at a wedge node on a rectangular duct. The wedge
        /// node moves to where a side line of the parent joint crosses the branch's upper line, and
        /// the branch is trimmed to that crossing. Any failed test leaves all nodes unchanged.
        /// </summary>
        private void ReverseListForDuctWedgeNode(List<ContainerNode> nodelist)
        {
            if ((nodelist != null) && (nodelist.Count == 3) && nodelist[0].IsWedgeNode())
            {
                ContainerNode parent = nodelist[0].GetWedgeParentRouteNode();

                ContainerNode branch = nodelist[0].GetWedgeBranchRouteNode();
                if ((parent != null) && (branch != null))
                {
                    ChainedItem jointItem = GetChainedItem(parent);
                    if (jointItem != null)
                    {
                        Point prePoint, orignzyPoint;
                        Size spreanSize = jointItem.Size;

                        // Only rectangular duct sizes go on; any other size category leaves the
                        // nodes as they are.
                        if ((spreanSize != null) && spreanSize.IsRectDuctCategory())
                        {
                            Point endPoint = nodelist[0].Movement.OrignPoint;

                            // The wedge origin must lie on the parent route's line; otherwise
                            // nothing changes.
                            if (parent.Movement.IsOnLine(endPoint, false))
                            {
                                Point mergeDirection = branch.Movement.Vector;

                                // workVec is perpendicular to the plane that holds the parent and
                                // branch directions.
                                Point workVec = Point.Cross(parent.Movement.Vector, mergeDirection);
                                double workNormalLen = System.Math.Abs(jointItem.Normal.ComponentsOfVector(workVec));
                                double workYvectorLen = System.Math.Abs(jointItem.YVector.ComponentsOfVector(workVec));

                                // The joint axis (Normal or YVector) that lies more along workVec
                                // is the axis the branch turns about. The side point is therefore
                                // taken on the other axis, on the side the branch heads toward.
                                // For example, if workVec is mostly along Normal, the point is at
                                // +YVector when the branch has a positive YVector component, and
                                // at -YVector otherwise.
                                if (workNormalLen > workYvectorLen)
                                {
                                    if (branch.Movement.Vector.ComponentsOfVector(jointItem.YVector) > 0)
                                    {
                                        prePoint = jointItem.GetSidePoint(jointItem.YVector);
                                    }
                                    else
                                    {
                                        prePoint = jointItem.GetSidePoint(-jointItem.YVector);
                                    }
                                }
                                else
                                {
                                    if (branch.Movement.Vector.ComponentsOfVector(jointItem.Normal) > 0)
                                    {
                                        prePoint = jointItem.GetSidePoint(jointItem.Normal);
                                    }
                                    else
                                    {
                                        prePoint = jointItem.GetSidePoint(-jointItem.Normal);
                                    }
                                }

                                Line onLine = new Line();

                                // Offsetting the side point by the joint's Vector gives a second
                                // point, so the two points define a line along the joint's side.
                                orignzyPoint = prePoint + jointItem.Vector;
                                Line branchLine = branch.Movement.GetUpperLine();
                                Line sLine = branch.Movement.GetUpperLine();
                                // onLine.S becomes the new wedge position and onLine.E the new
                                // branch end. Both are applied only when the crossing is found and
                                // E lies on the branch.
                                if (GetRouteCrossPoint(prePoint, orignzyPoint,
                                                       sLine.E, branchLine.S, ref onLine))
                                {
                                    if (branch.Movement.IsOnLine(onLine.E, false))
                                    {
                                        nodelist[0].Movement.Set(onLine.S);
                                        // The trim end is 1 when the wedge sits on the branch's
                                        // parent side, and 2 otherwise.
                                        if (branch.IsParentSide(nodelist[0]))
                                            branch.Movement.Trim((short)1, onLine.E);
                                        else
                                            branch.Movement.Trim((short)2, onLine.E);
                                    }
                                }
                            }
                        }
                    }
                }
            }
            GC.KeepAlive(this);
        }

        /// <summary>
        /// Works only on a two-node list for a refrigerant pipe. It applies when the node beyond
        /// the first entry is a fixed fitting (CanChangeParts false) with ID connectID, and
        /// lastconnectID is nonzero. It then moves the first node so its line passes through the
        /// second node's origin, puts the fitting at the front and reverses the list. For example,
        /// [route, end] becomes [fitting, route, end] and then [end, route, fitting].
        /// </summary>
        private void ReverseListForRefrigerantPipe(List<ContainerNode> nodelist, uint connectID, uint lastconnectID, PartsSubSet subset, CreateContainerArg arg)
        {
            if (nodelist.Count == 2)
            {
                ContainerNode tmpNode;

                int tailnum, top;
                tailnum = (nodelist.Count - 1);
                top = (nodelist.Count - 2);
                tmpNode = nodelist[top].GetNodeToBranchingNodeOfOtherNodeSide(nodelist[tailnum]);
                if ((tmpNode != null) && !tmpNode.Movement.CanChangeParts() && (tmpNode.ID == connectID) && (lastconnectID > 0))
                {
                    // The subset argument is reused only when its ID matches the first node's
                    // subset; otherwise it is looked up again. The parameter is not passed by ref,
                    // so the caller's variable keeps its old value.
                    if (subset != null)
                    {
                        if (subset.ID != nodelist[(nodelist.Count - 2)].PartsSubSetID)
                            subset = FindEntity(nodelist[(nodelist.Count - 2)].PartsSubSetID) as ValleLia.Entities.Facility.PartsSubSet;
                    }
                    else
                        subset = FindEntity(nodelist[(nodelist.Count - 2)].PartsSubSetID) as ValleLia.Entities.Facility.PartsSubSet;

                    if (subset != null)
                    {
                        if (subset.IsRefrigerantPipe())
                        {
                            Point pEnd = nodelist[(nodelist.Count - 1)].Movement.OrignPoint;

                            // prj is the foot of the second node's origin on the first node's
                            // line. vctMove runs from that foot to the origin, so moving the first
                            // node by it puts its line through the origin.
                            Point prj = nodelist[(nodelist.Count - 2)].Movement.GetOnLinePoint(pEnd);

                            Point vctMove = nodelist[(nodelist.Count - 1)].Movement.OrignPoint - prj;

                            MoveNode(nodelist[(nodelist.Count - 2)], vctMove);
                            nodelist.Insert(0, tmpNode);
                            nodelist.Reverse();
                            // A pending Reverse flag, with TopReverse not yet set, is handed over
                            // to TopReverse, because the list now runs in the opposite order.
                            if (arg.Reverse && !arg.TopReverse)
                            {
                                arg.TopReverse = true;
                                arg.Reverse = false;
                            }
                        }
                    }
                }
            }
            GC.KeepAlive(this);
        }

        /// <summary>
        /// Picks the parts subset through the ref parameter. It first takes the last node's subset
        /// and runs PartsSubSetCheck on it. Then, for lists of more than one node, it does the same
        /// with the fitting at the front, so the front's subset wins whenever that fitting is
        /// found. A failed lookup leaves subset null, because the as cast yields null.
        /// </summary>
        private void SetSubsetIDByPriority(List<ContainerNode> nodelist, ref PartsSubSet subset)
        {
            if (subset != null)
            {
                if (subset.ID != nodelist[(nodelist.Count - 1)].PartsSubSetID)
                    subset = FindEntity(nodelist[(nodelist.Count - 1)].PartsSubSetID) as ValleLia.Entities.Facility.PartsSubSet;
            }
            else
                subset = FindEntity(nodelist[(nodelist.Count - 1)].PartsSubSetID) as ValleLia.Entities.Facility.PartsSubSet;

            PartsSubSetCheck(nodelist[(nodelist.Count - 1)], ref subset);

            if (nodelist.Count > 1)
            {
                PartsSubSet workSubset;
                ContainerNode workNode = nodelist[0];
                // When the first entry is a route, the fitting beyond it, on the side away from
                // nodelist[1], is used, mapped to its main node.
                if (workNode.Movement.IsRoute())
                {
                    workNode = workNode.GetNodeToBranchingNodeOfOtherNodeSide(nodelist[1]);
                    if (workNode != null)
                        workNode = workNode.GetMainNode();
                }

                // When the first node is a route with no fitting beyond it, workNode is null at
                // this point, and the subset taken from the last node stands.
                if (workNode == null)
                    return;

                workSubset = subset;
                // A new lookup happens only when there is no subset yet or its ID differs from the
                // front fitting's subset ID.
                if ((workSubset == null) || (workSubset.ID != workNode.PartsSubSetID))
                {
                    subset = FindEntity(workNode.PartsSubSetID) as ValleLia.Entities.Facility.PartsSubSet;
                }

                PartsSubSetCheck(workNode, ref subset);
            }
        }

        /// <summary>
        /// For rectangular cardboard duct subsets, widens the chained items of certain end fittings
        /// to their outside size and then moves each fitting node. These fittings are elbows,
        /// S-curves, branches, hoppers or edge flanges with one connection, a nonzero ID equal to
        /// connectID or lastconnectID, and a route on their first side. The subset found is also
        /// returned through the ref parameter.
        /// </summary>
        private void MoveRectCardboardDuctPartsByThickness(uint connectID, short connectNo, uint lastconnectID, short lastconnectNo, List<ContainerNode> nodelist, ref PartsSubSet subset)
        {
            // A null or empty list returns before any lookup.
            if ((nodelist == null) || (nodelist.Count == 0))
            {
                GC.KeepAlive(this);

                return;
            }

            if (subset != null)
            {
                if (subset.ID != nodelist[(nodelist.Count - 1)].PartsSubSetID)
                    subset = FindEntity(nodelist[(nodelist.Count - 1)].PartsSubSetID) as ValleLia.Entities.Facility.PartsSubSet;
            }
            else
                subset = FindEntity(nodelist[(nodelist.Count - 1)].PartsSubSetID) as ValleLia.Entities.Facility.PartsSubSet;

            PartsSubSet workSubset = subset;
            if ((workSubset != null) && workSubset.IsRectCardboardDuct())
            {
                // walkCheck gathers each qualifying end fitting once, whether it is met as a list
                // entry or at either end of a route in the list.
                List<ContainerNode> walkCheck = new List<ContainerNode>();
                for (int walk = 0; walk < nodelist.Count; walk++)
                {
                    ContainerNode mainNode;
                    ContainerNode workNode;

                    if (nodelist[walk].IsRoute())
                    {
                        // For a route entry, the main nodes at both its parent side and its branch
                        // side are tested.
                        mainNode = nodelist[walk].GetMainNodeOfParentSide();
                        if (((mainNode.ParentNodeCount + mainNode.BranchNodeCount) == 1) && (mainNode.ID != 0) && !walkCheck.Contains(mainNode))
                        {
                            if (mainNode.ID == connectID)
                            {
                                walkCheck.Add(mainNode);
                            }
                            else if (mainNode.ID == lastconnectID)
                            {
                                walkCheck.Add(mainNode);
                            }
                        }

                        workNode = nodelist[walk].GetMainNodeOfBranchSide();

                        if (((workNode.ParentNodeCount + workNode.BranchNodeCount) == 1) && (workNode.ID != 0) && !walkCheck.Contains(workNode))
                        {
                            if (workNode.ID == connectID)
                            {
                                walkCheck.Add(workNode);
                            }
                            else if (workNode.ID == lastconnectID)
                            {
                                walkCheck.Add(workNode);
                            }
                        }
                    }
                    else
                    {
                        workNode = nodelist[walk];
                        if (((workNode.ParentNodeCount + workNode.BranchNodeCount) == 1) && (nodelist[walk].ID != 0) && !walkCheck.Contains(workNode))
                        {
                            if (nodelist[walk].ID == connectID)
                            {
                                walkCheck.Add(workNode);
                            }
                            else if (nodelist[walk].ID == lastconnectID)
                            {
                                walkCheck.Add(workNode);
                            }
                        }
                    }
                }
                for (int walk = 0; walk < walkCheck.Count; walk++)
                {
                    FacilityEntity sEntity;

                    Point offsetVct;
                    ChainedItem chgitem;

                    sEntity = FindFacilityEntity(walkCheck[walk]);
                    if (sEntity != null)
                    {
                        if (sEntity.IsCardboardRectElbow() || sEntity.IsCardboardRectSCurve() || sEntity.IsCardboardRectBranch() || sEntity.IsCardboardRectHopper() || sEntity.IsCardboardRectEdgeFlange())
                        {
                            if (walkCheck[walk].GetRouteNode(0) != null)
                            {
                                offsetVct = new Point(0, 0, 0);

                                for (short e = 0; e < sEntity.ChainedItems.Count; e++)
                                {
                                    ChainedItem item;

                                    // Chained items are read by number from 1 up to Count, so the
                                    // loop index is shifted by one.
                                    short workID = (short)(e + 1);
                                    item = sEntity.ChainedItems[workID];
                                    if (item != null)
                                    {
                                        Size size;
                                        Size cpItemSize;

                                        size = new Size();
                                        size.Copy(item.Size);
                                        cpItemSize = new Size();
                                        cpItemSize.Copy(size);
                                        subset.UpdateRectDuctOutsize(cpItemSize);

                                        // abs is half the growth in width. For example, a width of
                                        // 200 that becomes 210 on the outside gives 5 per side.
                                        // Items whose width does not change are neither replaced
                                        // nor used for the offset.
                                        double abs = (cpItemSize.Width - size.Width) * 0.5;
                                        if (!Calc.IsNearZero(abs))
                                        {
                                            Point onPoint, prj;

                                            // An offset is computed only for an item that is not
                                            // at the connect end and is not parallel to Z. The
                                            // offset runs from the fitting origin's projection
                                            // onto the item to that point's XY projection on the
                                            // first route's line. A later item overwrites an
                                            // earlier one's offset.
                                            if (!item.ConnectEnd)
                                            {
                                                if (!item.Vector.IsParallel(Point.ZVector))
                                                {
                                                    Line sLine = walkCheck[walk].GetRouteNode(0).Movement.GetLine();

                                                    onPoint = walkCheck[walk].Movement.OrignPoint;

                                                    prj = item.Project(onPoint);
                                                    offsetVct = sLine.ProjectXY(prj) - prj;
                                                }
                                            }

                                            chgitem = new ChainedItem();
                                            chgitem.Copy(item);
                                            chgitem.Size = cpItemSize;
                                            sEntity.UpdateChainedItem(chgitem);
                                        }
                                    }
                                }
                                // The node moves once, after all its items are updated, and by
                                // zero when no item set an offset.
                                MoveNode(walkCheck[walk], offsetVct);
                            }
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

        /// <summary>
        /// Returns true when the last route is shape-flexible and the list has more than one node
        /// and ends in an unconnected end (one connection and ID 0), and then one of two things
        /// holds. Either an inner flexible fitting is a PipeBend with a negative BendRadius, or,
        /// outside plan mode, the first node is a wedge fitting.
        /// </summary>
        private bool IsShapeFlexibleErr(ContainerNode lastRoutenode, List<ContainerNode> nodelist)
        {
            int index;
            bool rtn = false;

            if (lastRoutenode != null)
            {
                if (lastRoutenode.Movement.IsShapeFlexible())
                {
                    ContainerNode topnode;

                    topnode = nodelist[(nodelist.Count - 1)];

                    if (((topnode.ParentNodeCount + topnode.BranchNodeCount) == 1) && (nodelist[(nodelist.Count - 1)].ID == 0) && (nodelist.Count > 1))
                    {
                        // Only the inner entries are scanned; the first and last nodes are left
                        // out.
                        for (index = 1; index < (nodelist.Count - 1); index++)
                        {
                            FacilityEntity sEntity;

                            if (!nodelist[index].Movement.IsRoute() && nodelist[index].Movement.IsFlexible())
                            {
                                sEntity = FindFacilityEntity(nodelist[index]);
                                if (sEntity != null)
                                {
                                    PipeBend sBend = sEntity as PipeBend;
                                    if (sBend != null)
                                    {
                                        if (sBend.BendRadius < 0)
                                        {
                                            rtn = true;
                                            break;
                                        }
                                    }
                                }
                            }
                        }
                        // index reaches Count - 1 only when the loop ran to completion, so the wedge
                        // check applies only when no negative-radius bend ended the loop early.
                        if ((index >= (nodelist.Count - 1)) && !nodelist[0].Movement.IsRoute() && nodelist[0].IsWedgeNode())
                        {
                            if (ValleLia.Application.PlanMode)
                                rtn = rtn;
                            else
                                rtn = true;
                        }
                    }
                }
            }

            GC.KeepAlive(this);

            return rtn;
        }

        /// <summary>
        /// Finds the route to reverse: lastRouteNode when given, or else the end of the first
        /// neighbouring route chain whose first two nodes join at port 1. It then asks
        /// CanReverseParentNodes which nodes would reverse, starting from that route's branch-side
        /// end node. Level 0 returns false at once. In check mode it only reports success and sets
        /// retRootRoute. In apply mode it updates the parts, marks them for remake and reverses the
        /// route.
        /// </summary>
        private bool ReviseFlowDirectionByParentRoute(int level, ContainerNode keyNode, ContainerNode lastRouteNode, ContainerNode unReversNode,
                                                      bool reviseChkMode, ref ContainerNode retRootRoute)
        {
            ContainerNode workNode;
            FacilityEntity sEntity;

            List<ContainerNode> nodelist = null;

            retRootRoute = null;

            if (keyNode == null)
                return false;

            if (level != 0)
            {
                List<ContainerNode> tmpList;
                ContainerNode bottomNode;
                ContainerNode tmpNode = lastRouteNode;
                // When lastRouteNode is given, this loop ends at once, so tmpNode stays equal to
                // lastRouteNode.
                for (int i = 0; i < (keyNode.ParentNodeCount + keyNode.BranchNodeCount); i++)
                {
                    if (lastRouteNode != null)
                        break;
                    tmpList = keyNode.get_Node(i).GetNodesToRouteNodeOfOtherNodeSide(keyNode);
                    if (tmpList != null)
                    {
                        if (tmpList.Count > 1)
                        {
                            if (tmpList[0].GetPortNo(tmpList[1]) == 1)
                            {
                                tmpNode = tmpList[tmpList.Count - 1];
                                break;
                            }
                        }
                    }
                }

                if ((tmpNode == null) && (lastRouteNode == null))
                {
                    return false;
                }

                if (lastRouteNode != null)
                {
                    bottomNode = lastRouteNode.FindEndNodeOfBranchSide();
                }
                else
                {
                    bottomNode = tmpNode.FindEndNodeOfBranchSide();
                }

                if (bottomNode != null)
                {
                    nodelist = null;
                    if (CanReverseParentNodes(bottomNode, null, level, ref nodelist))
                    {
                        // When the set of nodes to reverse contains unReversNode, nothing is
                        // reversed and the result is false.
                        if ((unReversNode == null) || !nodelist.Contains(unReversNode))
                        {
                            if (reviseChkMode)
                            {
                                // Check mode returns here, before any node or part is changed.
                                retRootRoute = tmpNode;
                                GC.KeepAlive(this);

                                return true;
                            }
                            else
                            {
                                if ((nodelist != null) && (nodelist.Count > 0))
                                {
                                    if (lastRouteNode == null)
                                    {
                                        // Without a given route, the key node is taken out of the
                                        // set so that its parts are not updated with the others.
                                        // Its movement is reset further down instead.
                                        nodelist.Remove(keyNode);
                                    }

                                    // At levels 1 to 3, SetWorkChainedItems handles the set.
                                    // Higher levels update each changeable main part one by one.
                                    if (level <= 3)
                                    {
                                        SetWorkChainedItems(nodelist);
                                    }
                                    else
                                    {
                                        foreach (ContainerNode node in nodelist)
                                        {
                                            if (node.Movement.CanChangeParts())
                                            {
                                                if (node.IsMainNode())
                                                {
                                                    sEntity = FindFacilityEntity(node);
                                                    if (sEntity != null)
                                                    {
                                                        DuctParts workParts = sEntity as DuctParts;
                                                        if (workParts != null)
                                                        {
                                                            // An S-shaped part whose two chained items differ in
                                                            // ConnectEnd is left as it is. Other parts for which
                                                            // IsReversDirection gives 0 have their edge lengths
                                                            // reversed, except cube-cylinder hoppers.
                                                            // Reverse-route entities are first moved to their
                                                            // port-2 point and trimmed.
                                                            if ((node.IsShapeS() && (sEntity.get_ChainedItem((short)1) != null) && (sEntity.get_ChainedItem((short)2) != null)
                                                                    && (sEntity.get_ChainedItem((short)1).ConnectEnd != sEntity.get_ChainedItem((short)2).ConnectEnd))
                                                                )
                                                            {
                                                            }
                                                            else
                                                            {
                                                                if (IsReversDirection(node) == 0)
                                                                {
                                                                    if (!workParts.IsCubeCylinderHopper())
                                                                    {
                                                                        if (workParts.IsReverseRouteEntity())
                                                                        {
                                                                            if (sEntity.get_ChainedItem((short)2) != null)
                                                                            {
                                                                                Point point = sEntity.get_ChainedItem((short)2).Point;

                                                                                node.Movement.Set(point);
                                                                                TrimNode(node);

                                                                                SetOrignPoint(node);
                                                                            }
                                                                        }

                                                                        workParts.ReverseEdgeLength();
                                                                    }
                                                                }
                                                            }
                                                        }
                                                        // Every changeable main node that has an entity gets
                                                        // this reset, including the S shapes skipped above.
                                                        node.Movement.Set(false);
                                                    }
                                                }
                                            }
                                        }
                                    }

                                    SetRemakeFlag(nodelist, ContainerNode.WorkFlag.RemakeUnconditional);
                                }
                            }

                            if (lastRouteNode == null)
                            {
                                keyNode.Movement.Set(false);
                            }

                            // The route itself is reversed from the bottom node only after all
                            // parts have been updated and flagged.
                            bottomNode.RecursionReverseRouteOfParent(null);

                            GC.KeepAlive(this);
                            return true;
                        }
                    }
                }
            }

            GC.KeepAlive(this);
            return false;
        }

        /// <summary>
        /// Chooses the level and the mode for the main reversal. If the check at
        /// IsReversDirection's level passes and flowReverse is off, it reverses at that level. If
        /// flowReverse is on, the list is given, and the key node is a wedge or has more than two
        /// connections, it reverses at that level and then again at level 4 with lastRouteNode. If
        /// the check fails and flowReverse is on, it reverses at level 4 only.
        /// </summary>
        private bool ReviseFlowDirectionByParentRoute(ContainerNode keyNode, ContainerNode lastRouteNode, ContainerNode unReversNode, bool flowReverse, List<ContainerNode> list)
        {
            int level;
            ContainerNode tmp1 = null;
            ContainerNode tmp2;

            level = IsReversDirection(keyNode, null);

            // The check runs without lastRouteNode, so it always looks up the neighbouring route
            // on its own.
            if (IsReviseFlowDirectionByParentRoute(level, keyNode, null, unReversNode))
            {
                if (!flowReverse)
                {
                    tmp2 = null;
                    return ReviseFlowDirectionByParentRoute(level, keyNode, null, unReversNode, false, ref tmp1);
                }
                else
                {
                    tmp2 = null;
                    if (list != null)
                    {
                        if (!list.Contains(tmp2))
                        {
                            if (keyNode.IsWedgeNode() || ((keyNode.ParentNodeCount + keyNode.BranchNodeCount) > 2))
                            {
                                // This first call's result is dropped; only the level-4 call
                                // decides what is returned.
                                ReviseFlowDirectionByParentRoute(level, keyNode, null, unReversNode, false, ref tmp2);
                                return ReviseFlowDirectionByParentRoute(4, keyNode, lastRouteNode, unReversNode, false, ref tmp2);
                            }
                        }
                    }
                }
            }
            else
            {
                if (flowReverse)
                {
                    tmp1 = null;
                    return ReviseFlowDirectionByParentRoute(4, keyNode, lastRouteNode, unReversNode, false, ref tmp1);
                }
            }

            return false;
        }

        /// <summary>
        /// 流れ方向を親ルートから見直す（反転の対象外ノードなし）
        /// </summary>
        /// <returns>反転したとき true</returns>
        private bool ReviseFlowDirection(ContainerNode keyNode)
        {
            // Goes straight to the main overload, with no protected node, no route list and
            // flowReverse off.
            return ReviseFlowDirectionByParentRoute(keyNode, null, null, false, null);
        }

        /// <summary>
        /// 流れ方向を親ルートから見直す。unReversNode の側は反転しない
        /// </summary>
        /// <returns>反転したとき true</returns>
        private bool ReviseFlowDirection(ContainerNode keyNode, ContainerNode unReversNode)
        {
            return ReviseFlowDirection(keyNode, unReversNode, false);
        }

        /// <summary>
        /// 流れ方向の見直し。checkOnly のときはノードを変えず、見直せるかどうかだけを返す
        /// </summary>
        private bool ReviseFlowDirection(ContainerNode keyNode, ContainerNode unReversNode, bool checkOnly)
        {
            if (keyNode == null)
            {
                return false;
            }
            if (checkOnly)
            {
                // Check mode runs at the level IsReversDirection gives and returns before any node
                // is changed.
                return IsReviseFlowDirectionByParentRoute(IsReversDirection(keyNode, null), keyNode, null, unReversNode);
            }
            return ReviseFlowDirectionByParentRoute(keyNode, null, unReversNode, false, null);
        }

        /// <summary>
        /// 結合したルートの流れ方向を見直す。nodes はキーノードから続くノードの並び（末尾がルート）
        /// </summary>
        private bool ReviseFlowDirection(ContainerNode keyNode, List<ContainerNode> nodes)
        {
            if (keyNode == null)
            {
                return false;
            }
            ContainerNode lastRouteNode = (nodes != null && nodes.Count > 0) ? nodes[nodes.Count - 1] : null;
            return ReviseFlowDirectionByParentRoute(keyNode, lastRouteNode, null, false, nodes);
        }

        private bool IsReviseFlowDirectionByParentRoute(int level, ContainerNode keyNode, ContainerNode lastRouteNode, ContainerNode unReversNode)
        {
            ContainerNode tmp = null;

            // Runs the level method in check mode. The root route it finds is not passed back to
            // the caller.
            return ReviseFlowDirectionByParentRoute(level, keyNode, lastRouteNode, unReversNode, true, ref tmp);
        }

        /// <summary>
        /// When IsEqualSurfaceTopOrBottomForPipeType holds and gives pNode, builds the joint at
        /// nodelist[0] and shifts nodes so that the branch route (nodelist[1]) and pNode's route
        /// line up with the joint's port items. Returns true whenever that condition holds, even
        /// when nothing moves, and false otherwise or for lists of fewer than two nodes.
        /// </summary>
        private bool RecoverShapeTypeSH(List<ContainerNode> nodelist, PartsSubSet subset)
        {
            if ((nodelist != null) && (nodelist.Count >= 2))
            {
                ContainerNode pNode = null;

                pNode = null;
                if (IsEqualSurfaceTopOrBottomForPipeType(nodelist, ref pNode))
                {
                    FacilityEntity s;
                    ChainedItems items = null;

                    Point moveVct;

                    // The joint is built so its port items can be read. Their sizes and points
                    // drive the offsets below.
                    s = CreateJoint(nodelist[0], subset, 0, null);
                    if (s != null)
                        items = s.ChainedItems;

                    moveVct = Point.Empty;

                    {
                        ChainedItem bItem;
                        ChainedItem pItem;

                        double len;
                        Point workVct;

                        Point onPoint;

                        if (items != null)
                        {
                            bItem = items[(short)nodelist[0].GetPortNo(nodelist[1])];
                            if (bItem != null)
                            {
                                if (bItem.Size != null)
                                {
                                    pItem = items[(short)nodelist[0].GetPortNo(pNode)];
                                    if (pItem != null)
                                    {
                                        if (pItem.Size != null)
                                        {
                                            // len is half the larger of the two inside sizes. For
                                            // example, inside sizes of 50 and 80 give 40.
                                            len = bItem.Size.MillimeterInside * 0.5;
                                            if (bItem.Size.MillimeterInside < pItem.Size.MillimeterInside)
                                                len = pItem.Size.MillimeterInside * 0.5;

                                            workVct = bItem.Project(pItem.Point) - pItem.Point;
                                            // When pNode's port point lies farther than len from
                                            // the branch item's axis, the joint is dropped (s
                                            // becomes null). Nodes then move by the offset from
                                            // the branch route's start to pNode's line, and the
                                            // joint is rebuilt afterwards.
                                            if (workVct.Length() > len)
                                            {
                                                Line line = nodelist[1].Movement.GetLine();

                                                moveVct = pNode.Movement.GetOnLinePoint(line.S) - line.S;

                                                s = null;
                                            }
                                            else
                                            {
                                                // When the branch item lies parallel to the branch
                                                // route, the move joins two offsets: one from the
                                                // branch line to the branch item's point, and one
                                                // from pNode's item point to pNode's line.
                                                if (bItem.Vector.IsParallel(nodelist[1].Movement.Vector))
                                                {
                                                    onPoint = nodelist[1].Movement.GetOnLinePoint(bItem.Point);
                                                    moveVct = bItem.Point - onPoint;
                                                    Point workMove = pNode.Movement.GetOnLinePoint(pItem.Point) - pItem.Point;
                                                    moveVct += workMove;
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }

                        // Moves start at index 1, so the joint node stays put unless the fallback
                        // below sets walk to 0.
                        int walk = 1;

                        // When no offset has been found yet, pNode's line is compared with its
                        // port item. A nonzero offset moves the whole list, the joint node
                        // included.
                        if (moveVct.IsNear())
                        {
                            ChainedItem bChainedItem = null;
                            if (items != null)
                                bChainedItem = items[(short)nodelist[0].GetPortNo(pNode)];

                            if (bChainedItem != null)
                            {
                                if (bChainedItem.Vector.IsParallel(pNode.Movement.Vector))
                                {
                                    moveVct = pNode.Movement.GetOnLinePoint(bChainedItem.Point) - bChainedItem.Point;
                                    if (moveVct.IsNear())
                                        walk = 1;
                                    else
                                        walk = 0;
                                }
                            }
                        }

                        if (!moveVct.IsNear())
                        {
                            for (; walk < nodelist.Count; walk++)
                            {
                                MoveNode(nodelist[walk], moveVct);
                            }

                            // The joint is built again after the move when s is null, because it
                            // was dropped above or because CreateJoint gave none.
                            if (s == null)
                            {
                                CreateJoint(nodelist[0], subset, 0, null);
                            }
                        }
                    }

                    GC.KeepAlive(this);
                    return true;
                }
                else
                    return false;
            }
            GC.KeepAlive(this);

            return false;
        }
    }
}
