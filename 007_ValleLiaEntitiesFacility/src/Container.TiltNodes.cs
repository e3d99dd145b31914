using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using static ValleLia.Application;
using ValleLia.Databases;
using ValleLia.Drawing;
using ValleLia.Entities.FacilityItems;
using ValleLia.Forms;
using ValleLia.Entities;
using ValleLia.Math;
using ValleLia.Primitives;
using ValleLia.Shading;
using ValleLia.Tools;
using Calc = ValleLia.Math.Calc;
using Point = ValleLia.Math.Point;
using System.Drawing;
using Line = ValleLia.Math.Line;

namespace ValleLia.Entities.Facility
{
    #region Container Class
    /// <summary>
    /// Container Class
    /// </summary>
    public partial class Container : SystemEntity, IMove, IFireCompartmentRoute
    {
        #region Variables


        #endregion

        /// <summary>
        /// Obtains the route nodes of noneroute nodes which selected accordant with specified nodes to tilt a node.
        /// </summary>
        /// <param name="node">the calculation of position of a child node</param>
        /// <param name="height">tilt height</param>
        /// <param name="grade">grade</param>
        /// <param name="selected">selected nodes for tilt</param>
        /// <param name="befornode">the moved node of end(For route-node)</param>
        /// <param name="gradeList">grade list</param>
        /// <param name="heightS">Tilt height of preceding stage (used only for cell)(For non-route-node)</param>
        /// <param name="heightE">Tilt height of succeeding stage (use direction is each case)(For non-route-node)</param>
        /// <param name="beforCellRouteNode">the route node of behide of cellnode</param>
        /// <param name="kiki0">Node of becoming a starting point ot rotate(main node, any junciton option installed branch node, nond branching node)</param>
        /// <param name="kiki">Node of becoming a starting point ot rotate(main node, any junciton option installed branch node, nond branching node)</param>
        private void TiltNodesChildMove(ContainerNode node, ref double height, double grade, List<ContainerNode> selected, ContainerNode befornode,
                                                       Dictionary<uint, double> gradeList, ref double heightS, ref double heightE, ref ContainerNode beforCellRouteNode,
                                                       ref ContainerNode kiki0, ref ContainerNode kiki)
        {
            // Filled in by the IsFreeSizeCellParts, IsPartsCellParts, IsAutoModeCellParts and
            // CanTiltJunction checks below, each of which takes it by ref; only the auto-mode cell
            // branch reads it back, as a Cell.
            FacilityEntity entity = null;
            // Four cases are tried in order: module route nodes, other route nodes, non-route
            // nodes whose parts cannot change, and everything else. Testing the module case first
            // means a module route node is only shifted and never goes through the route rules
            // below.
            if (IsModuleRouteNode(node))
            {
                // A module route node is shifted straight along Z by the carried height; height,
                // heightS and heightE are left as they are, so the full height carries on past it.
                Point point = (Point.ZVector * height);
                MoveNode(node, point);
                // ORing keeps any flags already set on the node and adds the unconditional
                // rebuild.
                node.FlagOr |= ContainerNode.WorkFlag.RemakeUnconditional;
            }
            else if (node.Movement.IsRoute())
            {
                SetWedgeBranchRoutePoint(node);
                System.Diagnostics.Debug.WriteLine("★Tilting a route node:" + node.InternalInfo);

                // kiki0 starts as branch 0 and is replaced by the parent when branch 0 is not
                // None. kiki is then the main node of kiki0, kept only when IsTiltJunctionNode
                // accepts it for this node and set to null otherwise; the caller reads both
                // through ref.
                ContainerNode mainNode0 = node.get_Branch(0);                   //main node of route node
                kiki0 = mainNode0;
                if (!mainNode0.IsNone())
                {
                    kiki0 = node.Parent;
                }
                ContainerNode mainNode = kiki0.GetMainNode();    //main node of 0th
                kiki = mainNode;
                if (!IsTiltJunctionNode(mainNode, node))
                {
                    kiki = null;
                }

                // The remaining route logic runs only for MvRoute movements; any other route
                // movement gets only the wedge point update and the kiki values, with the heights
                // unchanged.
                MvRoute mvroute = node.Movement as MvRoute;
                if (mvroute is not null)
                {
                    // Nodes on the far side of this node from befornode, up to the main node; the
                    // last entry is treated below as the junction at that end.
                    List<ContainerNode> otherNodes = node.GetNodesToMainNodeOfOtherNodeSide(befornode);   //node on main node side of other side to moved node

                    // A route lying almost level in XY is handed to RouteEdgeCapeTilt with the
                    // current height, and all three heights are zeroed so the tilt does not spread
                    // past it.
                    if (mvroute.Vector.IsNearXY())
                    {
                        RouteEdgeCapeTilt(node, otherNodes, height);
                        height = 0;
                        heightS = 0;
                        heightE = 0;
                    }
                    else
                    {
                        // A tiltable sloped route is shifted by the carried height, and the
                        // heights are left unchanged so the next stage moves by the same amount.
                        if (CanTilt(node))
                        {
                            Point nodeMoveVec = Point.ZVector * height;
                            MoveNode(node, nodeMoveVec);

                            System.Diagnostics.Debug.WriteLine((height * 1000).ToString() + "__ChildRoute ★End:" + node.InternalInfo + node.Movement.OrignPoint.ToString());
                        }
                        else
                        {
                            //---Cut off the influence of tilt to route nodes
                            short mainNodePortNo0 = (short)befornode.GetPortNo(node);
                            // The port befornode uses to reach this node decides whether the node
                            // may still move, and a port number above 2 allows it. When the far
                            // side reaches a junction, the port is instead taken from that
                            // junction toward its neighbour, and a junction whose shape type
                            // starts with S or B forces the move whatever the port.
                            ContainerNode targetJunctionNode = null;
                            bool forceMove = false;

                            if (otherNodes != null)
                            {
                                if (otherNodes.Count > 1)
                                {
                                    // The last far-side node is the candidate junction, and a
                                    // second walk starts from this node toward otherNodes[1].
                                    targetJunctionNode = otherNodes[otherNodes.Count - 1];
                                    List<ContainerNode> targetOtherNodes = node.GetNodesToMainNodeOfOtherNodeSide(otherNodes[1]);
                                    if (targetOtherNodes is not null && targetOtherNodes.Count > 1)
                                    {
                                        string shapeType = targetOtherNodes[targetOtherNodes.Count - 1].ShapeType;
                                        // Only the first character of the junction's shape type is
                                        // compared.
                                        if (shapeType.StartsWith("S"))
                                        {
                                            forceMove = true;
                                        }
                                        else if (shapeType.StartsWith("B"))
                                        {
                                            forceMove = true;
                                        }
                                        else
                                        {
                                            // Port of the junction toward the node just before it
                                            // on the second walk; for example, with
                                            // targetOtherNodes of [a, b, j] this is
                                            // j.GetPortNo(b).
                                            int targetJunctionNodeIndex = targetOtherNodes.Count - 1;
                                            int befpreTargetJunctionNodeIndex = targetOtherNodes.Count - 2;
                                            mainNodePortNo0 = (short)targetOtherNodes[targetJunctionNodeIndex].GetPortNo(targetOtherNodes[befpreTargetJunctionNodeIndex]);
                                        }
                                    }
                                }
                            }
                            // When moving is allowed the node is shifted by the height and marked
                            // for a point rebuild; otherwise the tilt is cut off at this node
                            // through RouteEdgeCapeTilt.
                            if (forceMove || mainNodePortNo0 > 2)
                            {
                                Point nodeMoveVec = Point.ZVector * height;
                                MoveNode(node, nodeMoveVec);
                                node.FlagOr |= ContainerNode.WorkFlag.RemakePoint;

                                // A junction with exactly two connections (parents plus branches)
                                // and a shape type not starting with S resets the heights and may
                                // recompute them from the slope beyond it. A two-connection
                                // junction with an S shape leaves the heights untouched, and any
                                // other connection count, or no junction, zeroes them.
                                if (targetJunctionNode is not null && targetJunctionNode.ParentNodeCount + targetJunctionNode.BranchNodeCount == 2)
                                {
                                    if (!targetJunctionNode.ShapeType.StartsWith("S"))
                                    {
                                        height = 0;
                                        heightS = 0;
                                        heightE = 0;
                                        // targetNode is the route node on the other side of the
                                        // junction; a new height is computed only if it can tilt
                                        // and is in the selection.
                                        ContainerNode targetNode = GetRouteNode_OtherRouteNode(targetJunctionNode, node);
                                        if (targetNode != null && CanTilt(targetNode) && selected.Contains(targetNode))
                                        {
                                            Point orignPointJuncitonNode = targetJunctionNode.Movement.OrignPoint;

                                            // A per-node grade in gradeList, keyed by node ID,
                                            // overrides the shared grade.
                                            double proposedGradient = grade;
                                            if (gradeList is not null && gradeList.ContainsKey(targetNode.ID))
                                            {
                                                proposedGradient = gradeList[targetNode.ID];
                                            }
                                            // Builds the target node's new direction: its plan
                                            // direction as a unit vector, then the gradient put in
                                            // Z and normalised again. For example, (3, 4, 1)
                                            // becomes (0.6, 0.8, 0), then (0.6, 0.8, 0.02) with
                                            // grade 0.02, which normalises to about (0.59988,
                                            // 0.79984, 0.019996).
                                            Point routeNodelNewVector = targetNode.Movement.Vector;
                                            routeNodelNewVector.Z = 0;
                                            routeNodelNewVector = routeNodelNewVector.UnitVector();
                                            routeNodelNewVector.Z = proposedGradient;
                                            routeNodelNewVector = routeNodelNewVector.UnitVector();

                                            // The height is recomputed only when this node's
                                            // direction and the new direction are parallel in XY;
                                            // otherwise the zeroed heights stand.
                                            Point nodeVec = node.Movement.Vector;
                                            if (nodeVec.IsParallelXY(routeNodelNewVector))
                                            {
                                                // With X and Y cleared, the node's line and the
                                                // junction point differ only in Z, so dis is the
                                                // parameter GetProjectInterpolater gives for the
                                                // junction's height on that line.
                                                Line line0 = node.Movement.GetLine();
                                                line0.S.X = 0;
                                                line0.S.Y = 0;
                                                line0.E.X = 0;
                                                line0.E.Y = 0;
                                                Point p = orignPointJuncitonNode;
                                                p.X = 0;
                                                p.Y = 0;
                                                double dis = line0.GetProjectInterpolater(p);
                                                // The same parameter applied to the node's real line
                                                // gives p, the point of this route at the junction's
                                                // height.
                                                Line line1 = node.Movement.GetLine();
                                                p = line1.Lerp(dis);
                                                // p1 lies one unit along the new direction from p.
                                                // dis is reused for the junction's XY projection
                                                // onto p to p1, and Lerp at that parameter gives the
                                                // point of the new slope at the junction's plan
                                                // position.
                                                Point p1 = p + routeNodelNewVector;
                                                dis = Line.GetProjectInterpolaterXY(p, p1, orignPointJuncitonNode);

                                                Point otherLnod = p + routeNodelNewVector;
                                                Point newLerp = Line.Lerp(p, otherLnod, dis);
                                                // The carried height becomes the Z gap from the
                                                // junction to that slope point. For example, if dis
                                                // is 2 and the new direction's Z is 0.02, newLerp
                                                // lies 0.04 above p, so with p and the junction at
                                                // the same Z the height is 0.04.
                                                double subtractionHeight = newLerp.Z - orignPointJuncitonNode.Z;
                                                height = subtractionHeight;
                                                heightS = subtractionHeight;
                                                heightE = height;
                                            }
                                        }
                                    }
                                }
                                else
                                {
                                    // No two-connection junction at the far end, so the tilt stops
                                    // here.
                                    height = 0;
                                    heightS = 0;
                                    heightE = 0;
                                }
                            }
                            else
                            {
                                // Moving is not allowed, so the route is handed to
                                // RouteEdgeCapeTilt and the tilt stops here.
                                RouteEdgeCapeTilt(node, otherNodes, height);
                                height = 0;
                                heightS = 0;
                                heightE = 0;
                            }
                            //---Cut off the influence of tilt to route nodes
                        }
                        // Reached by every sloped MvRoute node, whichever way the port rule above
                        // went.
                        node.FlagOr |= ContainerNode.WorkFlag.RemakeUnconditional;
                    }
                }
            }
            else if (!node.Movement.CanChangeParts()) 
            {
                // Every non-route node with fixed parts is marked for rebuild before the kind of
                // part is checked.
                node.FlagOr |= ContainerNode.WorkFlag.RemakeUnconditional;
                // For a free-size cell the loop records a connected node that is not None, keeping
                // the last one when several qualify, and returns it through beforCellRouteNode.
                // heightE is zeroed so the succeeding stage gets no height from this side.
                if (IsFreeSizeCellParts(node, ref entity))
                {
                    for (int i = 0; i < node.ParentNodeCount + node.BranchNodeCount; ++i)
                    {
                        ContainerNode n = node.get_Node(i);
                        if (n is not null && !n.IsNone())
                        {
                            beforCellRouteNode = n;   //Retains the intact route node
                        }
                    }
                    heightE = 0;
                }
                else if (IsPartsCellParts(node, ref entity))
                {
                    if (IsAutoModeCellParts(node, ref entity))
                    {
                        // cell
                        Cell cell = entity as Cell;
                        if (cell is not null)
                        {
                            // An auto-mode parts cell turns heightE into a gap through
                            // GetCellTiltGap, with direction 1 because the cell is passed in. The
                            // cell's depth is then reduced by that gap; for example, a depth of
                            // 1.5 and a gap of 0.2 leave 1.3.
                            heightE = GetCellTiltGap(heightE, cell, node, befornode, grade, gradeList);
                            double q = heightE;

                            System.Diagnostics.Debug.WriteLine("★★〓Depth---" + q + "---ModuleAutoModuleAutoModuleAuto-height--" + heightE + "Floor--" + (heightE - q) +
                                                                       "--MoveNode--cell" + cell.ID + "--ch1----" + (heightE - q) + "---height " +heightE);
                            cell.CellDepth = cell.CellDepth - q;
                        }
                    }
                    else
                    {
                        // A parts cell not in auto mode is only marked for a point rebuild and
                        // passes no height onward.
                        node.FlagOr |= ContainerNode.WorkFlag.RemakePoint;
                        heightE = 0;
                    }
                }
                else if (CanTiltJunction(node, ref entity) && !selected.Contains(node))
                {
                    // A junction that can tilt and is not itself selected is shifted by the
                    // carried height, and heightE is left as it is.
                    Point nodeMoveVec = Point.ZVector * height;
                    MoveNode(node, nodeMoveVec);
                }
                else
                {
                    // Any other fixed-parts node stops the succeeding height.
                    heightE = 0;
                }
            }
            else
            {
                // A node whose parts can change is shifted by the height and rebuilt, with the
                // heights carried on unchanged.
                Point nodeMoveVec = Point.ZVector * height;
                MoveNode(node, nodeMoveVec);
                node.FlagOr |= ContainerNode.WorkFlag.RemakeUnconditional;
            }
        }

        /// <summary>
        /// Tilts the parent node and calculates its height based on child node.
        /// </summary>
        /// <param name="node">The child node</param>
        /// <param name="height">The tilt height</param>
        /// <param name="grade">The grade</param>
        /// <param name="selected">The selected nodes to tilt</param>
        /// <param name="gradeList">The list of grades used</param>
        /// <param name="forBranchNodes">the list of branch nodes for tilt</param>
        /// <param name="machineNodes">The list of machine nodes. When the child is a junction node, the route node code in its branch orthogonal direction is registered if junction node do not tilted</param>
        private void TiltNodesParent(ContainerNode node, double height, double grade, List<ContainerNode> selected, Dictionary<uint, double> gradeList, ref List<TiltForBranchNode> forBranchNodes, List<ContainerNode> machineNodes)
        {
            // Climbs from node to the next route parent, applies TiltNodesParentMove to it,
            // spreads the result to the parent's other branches through TiltNodesChild and
            // recurses on the parent. The climb stops at a null parent, at a parent for which
            // IsNone() is false, at a deferred branch node, or at a parent that is not a plain
            // route node.
            ContainerNode parent = null;
            double myHeight;
            double h;
            ContainerNode beforCellRouteNode = null;
            ContainerNode kiki0 = null;
            ContainerNode kiki = null;

            if (node is not null && node.Parent is not null)
            {
                // parentafter is the node just before parent on the walk and is passed on as
                // befornode; it starts as node for the direct-parent case.
                ContainerNode parentafter = node;
                parent = node.Parent;
                // For a route node the walk follows its branch-0 side to the main node. For any
                // other node it goes from the parent to the route node on the far side, and sets
                // parent to null when that end is not a route node. A list of fewer than two nodes
                // leaves node.Parent in place.
                if (node.Movement.IsRoute())
                {
                    List<ContainerNode> mainOtherNodes = node.GetNodesToMainNodeOfOtherNodeSide(node.get_Branch(0));
                    if (mainOtherNodes is not null && mainOtherNodes.Count > 1)
                    {
                        parent = mainOtherNodes[mainOtherNodes.Count - 1];
                        parentafter = mainOtherNodes[mainOtherNodes.Count - 2];
                    }
                }
                else
                {
                    List<ContainerNode> mainOtherNodes = parent.GetNodesToRouteNodeOfOtherNodeSide(node);
                    if (mainOtherNodes is not null && mainOtherNodes.Count > 1)
                    {
                        parent = mainOtherNodes[mainOtherNodes.Count - 1];
                        parentafter = mainOtherNodes[mainOtherNodes.Count - 2];
                        if (!parent.Movement.IsRoute())
                        {
                            parent = null;
                        }
                    }
                }
                if (parent is null)
                {
                    // GC.KeepAlive keeps this instance reachable up to each return point.
                    System.GC.KeepAlive(this);
                    return;
                }

                // The climb only continues when parent.IsNone() is true; otherwise a non-route
                // parent is marked for a point rebuild and the method ends.
                if (!parent.IsNone())
                {
                    if (!parent.Movement.IsRoute())
                    {
                        parent.FlagOr |= ContainerNode.WorkFlag.RemakePoint;
                    }

                    System.GC.KeepAlive(this);
                    return;
                }

                // Searches the deferred branch list for parent by reference, leaving -1 when it is
                // not there.
                int branchNodeListNo = -1;
                for (int i = 0; i < forBranchNodes.Count; ++i)
                {
                    if (object.ReferenceEquals(forBranchNodes[i].node, parent))
                    {
                        branchNodeListNo = i;
                        break;
                    }
                }
                // A non-route parent is deferred when its parts can change, it has more than one
                // connection, its ID is nonzero and it is reached through a port above 2. It is
                // added once to forBranchNodes with the entry node and height, and the climb
                // stops. Any other parent is processed now: a stale deferred entry is removed and
                // the parent marked for a point rebuild.
                if (!parent.Movement.IsRoute() && parent.Movement.CanChangeParts() && parent.ParentNodeCount + parent.BranchNodeCount > 1 && parent.GetPortNo(parentafter) > 2 && parent.ID != 0)
                {
                    if (branchNodeListNo < 0)
                    {
                        TiltForBranchNode tilt = new TiltForBranchNode(parent, parentafter, height);
                        forBranchNodes.Add(tilt);
                    }
                }
                else
                {
                    if (branchNodeListNo >= 0)
                    {
                        forBranchNodes.RemoveAt(branchNodeListNo);
                        parent.FlagOr |= ContainerNode.WorkFlag.RemakePoint;
                    }

                    // myHeight and h enter TiltNodesParentMove as heightS and heightE, and height
                    // itself may be changed there. beforCellRouteNode and the kiki nodes are
                    // cleared so only this call's results are read afterwards.
                    myHeight = height;
                    h = height;
                    beforCellRouteNode = null;
                    kiki0 = null;
                    kiki = null;
                    TiltNodesParentMove(parent, ref height, grade, selected, parentafter, gradeList, ref myHeight, ref h, ref beforCellRouteNode, ref kiki0, ref kiki);

                    // The rest applies only to route parents that are not module route nodes, and
                    // ends with the recursive climb.
                    if (parent.Movement.IsRoute() && !IsModuleRouteNode(parent))
                    {
                        // tmod0 and moveposition stay 0 and height unless the parent is selected
                        // and tiltable; the kiki step below compares them.
                        double tmod0 = 0;
                        double moveposition = height;

                        // The parent is tilted to its grade about its origin, and myHeight becomes
                        // the change in the start point's Z plus the carried height. For example,
                        // with S.Z 10.0 before, 10.3 after and height 0.5, myHeight is 0.8,
                        // moveposition is 10.8 and tmod0 is 10.0.
                        if (selected.Contains(parent) && this.CanTilt(parent))
                        {
                            System.Diagnostics.Debug.WriteLine("@@Tilt2-parentNode" + parent.ID + ":" + parent.Movement.OrignPoint + ":Line)" + parent.Movement.GetLine() + "IAngle:" + parent.Movement.InnerAngle + ":Beforposition:" + parent.Movement.OrignPoint.Mod());
                            Line parentBeff = parent.Movement.GetLine();
                            myHeight = parentBeff.S.Z;     //my height(main node z)
                            tmod0 = myHeight;
                            double g = grade;
                            if (gradeList is not null && gradeList.ContainsKey(parent.ID))
                            {
                                g = gradeList[parent.ID];
                            }
                            TiltNode(parent, parent.Movement.OrignPoint, g);

                            Line parentAft = parent.Movement.GetLine();
                            myHeight = parentAft.S.Z + height - myHeight;
                            Line parentLinePre = parent.Movement.GetLine();
                            moveposition = parentLinePre.S.Z + height;
                            // GetCellTiltGap gets no cell, so it looks the cell up by node's ID
                            // and uses direction -1; a nonzero gap shifts the parent again and is
                            // added to myHeight.
                            double cellBaseZ = GetCellTiltGap(0, null, node, parent, grade, gradeList);
                            if (!Calc.IsNearZero(cellBaseZ))
                            {
                                Point nodeMoveVec = Point.ZVector * (cellBaseZ);
                                MoveNode(parent, nodeMoveVec);
                                myHeight = (cellBaseZ + (myHeight));
                            }

                            System.Diagnostics.Debug.WriteLine("@@Tilt3-parentNode" + parent.ID + ":" + parent.Movement.OrignPoint + ":Line)" + parentLinePre + "IAngle:" + parent.Movement.InnerAngle + ":Beforposition:" + moveposition + ":::myHeight" + myHeight + ":tmoddd" + tmod0);
                        }
                        // A junction start node that can tilt and is not selected is queued in
                        // machineNodes. Otherwise, if moveposition differs from tmod0, the leading
                        // run of nodes toward kiki is moved back by the difference.
                        if (kiki is not null)
                        {
                            if (CanTiltJunction(kiki) && !selected.Contains(kiki))
                            {
                                if (machineNodes is not null)
                                {
                                    machineNodes.Add(kiki);
                                }
                            }
                            else if (!Calc.IsNearValue(moveposition, tmod0))
                            {
                                List<ContainerNode> fls = new List<ContainerNode>(); //One of horizontal opposite route nodes. The node placed between the node starting point to rotate and the branched node in full panel are memorized

                                // Nodes from the parent toward kiki on the far side, including the
                                // branching node.
                                List<ContainerNode> otherNodes = parent.GetNodes_MainRoadNodeWithBranchingNodeOfOtherNodeSide(kiki);

                                // Takes nodes from the front of otherNodes while each is a route
                                // node that is vertical or already on remake, stopping at the
                                // first that is not or at the end of the list; an empty list adds
                                // nothing.
                                int countStepping = 0;
                                if (countStepping < otherNodes.Count)
                                {
                                    while (otherNodes[countStepping].Movement.IsRoute() && (otherNodes[countStepping].Movement.IsVertical() || otherNodes[countStepping].IsOnRemake()))
                                    {
                                        fls.Add(otherNodes[countStepping]);
                                        ++countStepping;
                                        if (countStepping >= otherNodes.Count)
                                        {
                                            break;
                                        }
                                    }
                                }

                                if (fls.Count > 0)
                                {
                                    // Each collected node moves by tmod0 - moveposition, for
                                    // example 10.0 - 10.8 = -0.8, and the last one is marked for a
                                    // point rebuild. When the parent was not tilted above, tmod0
                                    // is 0 and moveposition is height, so they move by -height.
                                    Point nodeMoveVec = Point.ZVector * (tmod0 - moveposition);
                                    foreach (ContainerNode n in fls)
                                    {
                                        MoveNode(n, nodeMoveVec);
                                    }
                                    fls[fls.Count - 1].FlagOr |= ContainerNode.WorkFlag.RemakePoint;
                                }
                            }
                        }
                        else if (parent.BranchNodeCount > 0)
                        {
                            // Without a junction start node, each other branch of the parent
                            // receives the tilt through TiltNodesChild; node itself is skipped
                            // because the climb came from it.
                            foreach (ContainerNode n in parent.Branches)
                            {
                                if (!object.ReferenceEquals(n, node))
                                {
                                    if (!n.Movement.IsRoute())    //cell, mechanical equipment, etc
                                    {
                                        // For a non-route branch, the child walk starts at the
                                        // parent by default. For a route parent whose branch is
                                        // not a wedge node, or is its only branch, it starts
                                        // instead at the last node on the far side from the
                                        // parent's own parent.
                                        ContainerNode mainNode = parent;
                                        ContainerNode mainAfterNode = parent;
                                        if (parent.Movement.IsRoute())
                                        {
                                            if (!n.IsWedgeNode() || parent.BranchNodeCount == 1)
                                            {
                                                List<ContainerNode> otherNodes = parent.GetNodesToMainNodeOfOtherNodeSide(parent.Parent);
                                                if (otherNodes is not null && otherNodes.Count > 1)
                                                {
                                                    mainNode = otherNodes[otherNodes.Count - 1];
                                                    mainAfterNode = otherNodes[otherNodes.Count - 2];
                                                }
                                            }
                                        }
                                        else
                                        {
                                            // For a non-route parent the walk goes from n to the
                                            // route node beyond the parent, and a non-route end
                                            // cancels the branch.
                                            List<ContainerNode> otherNodes = n.GetNodesToRouteNodeOfOtherNodeSide(parent);
                                            if (otherNodes is not null && otherNodes.Count > 1)
                                            {
                                                mainNode = otherNodes[otherNodes.Count - 1];
                                                mainAfterNode = otherNodes[otherNodes.Count - 2];
                                                if (!mainNode.Movement.IsRoute())
                                                {
                                                    mainNode = null;
                                                }
                                            }
                                        }
                                        if (mainNode is not null)
                                        {
                                            // The height handed down is blended between myHeight
                                            // and h by where mainNode's origin falls along the
                                            // parent's line in plan. interpolater stays 1, giving
                                            // h, unless mainNode's parts can change; for example,
                                            // h 0.5, myHeight 0.8 and interpolater 0.25 give (0.5
                                            // - 0.8) * 0.25 + 0.8 = 0.725.
                                            double interpolater = 1f;
                                            if (mainNode.Movement.CanChangeParts())
                                            {
                                                Point orignPoint = mainNode.Movement.OrignPoint;
                                                Line line = parent.Movement.GetLine();

                                                interpolater = line.GetProjectInterpolaterXY(orignPoint);
                                            }
                                            TiltNodesChild(mainNode, ((h - myHeight) * interpolater) + myHeight, grade, selected, mainAfterNode, gradeList, ref forBranchNodes, machineNodes);
                                        }
                                    }
                                    else
                                    {
                                        // A route branch normally gets myHeight. For a selected
                                        // branch of a fixed-parts parent with a recorded intact
                                        // route node, the height is recalculated by
                                        // GetHeightbyCellStep instead.
                                        if (!parent.Movement.CanChangeParts() && selected.Contains(n) && beforCellRouteNode is not null)  //Cell adjacent to route
                                        {
                                            myHeight = GetHeightbyCellStep(parent, beforCellRouteNode, n, grade, gradeList);
                                        }

                                        TiltNodesChild(n, myHeight, grade, selected, parent, gradeList, ref forBranchNodes, machineNodes);
                                    }
                                }
                            }
                        }


                        // The same cell-step correction is applied toward the parent's own parent
                        // before the climb recurses with myHeight.
                        if (!parent.Movement.CanChangeParts())
                        {
                            ContainerNode ppp = parent.Parent;          //up node
                            if (ppp is not null && ppp.Movement.IsRoute() && selected.Contains(ppp) && beforCellRouteNode is not null)  //Cell adjacent to route
                            {
                                myHeight = GetHeightbyCellStep(parent, beforCellRouteNode, ppp, grade, gradeList);
                            }
                        }
                        // One level up: the parent becomes the child of the next climb step.
                        TiltNodesParent(parent, myHeight, grade, selected, gradeList, ref forBranchNodes, machineNodes);
                    }
                }
            }
            System.GC.KeepAlive(this);
        }

        /// <summary>
        /// Obtains the route nodes of noneroute nodes which selected accordant with specified nodes to tilt a parent node.
        /// </summary>
        /// <param name="parent">the calculation of position of a parent node</param>
        /// <param name="height">tilt height</param>
        /// <param name="grade">grade</param>
        /// <param name="selected">selected nodes for tilt</param>
        /// <param name="befornode">the moved node of end(For route-node)</param>
        /// <param name="gradeList">grade list</param>
        /// <param name="heightS">Tilt height of preceding stage (used only for cell)(For non-route-node)</param>
        /// <param name="heightE">Tilt height of succeeding stage (use direction is each case)(For non-route-node)</param>
        /// <param name="beforCellRouteNode">the route node of behide of cellnode</param>
        /// <param name="kiki0">Node of becoming a starting point ot rotate(main node, any junciton option installed branch node, nond branching node)</param>
        /// <param name="kiki">Node of becoming a starting point ot rotate(main node, any junciton option installed branch node, nond branching node)</param>
        private void TiltNodesParentMove(ContainerNode parent, ref double height, double grade, List<ContainerNode> selected, ContainerNode befornode,
                                                       Dictionary<uint, double> gradeList, ref double heightS, ref double heightE, ref ContainerNode beforCellRouteNode,
                                                       ref ContainerNode kiki0, ref ContainerNode kiki)
        {
            // Runs the same four cases as TiltNodesChildMove, applied to the parent on the upward
            // walk. Here the cell handling reads and writes heightS instead of heightE, and kiki0
            // is always the route's parent. The far-side junction check does not test for a B
            // shape, and it does not require the target node to be selected.
            FacilityEntity entity = null;
            if (IsModuleRouteNode(parent))
            {
                // A module route node is shifted by the carried height, with its slope and the
                // heights left unchanged.
                Point nodeMoveVec = Point.ZVector * height;
                MoveNode(parent, nodeMoveVec);

                parent.FlagOr |= ContainerNode.WorkFlag.RemakeUnconditional;
            }
            else if (parent.Movement.IsRoute())
            {
                SetWedgeBranchRoutePoint(parent);
                System.Diagnostics.Debug.WriteLine("★Tilting route-parent:" + parent.InternalInfo);
                // kiki0 is the route's parent and kiki its main node, kept only when
                // IsTiltJunctionNode accepts it for this route.
                ContainerNode parentParent = parent.Parent;                             //parent of route node   
                kiki0 = parentParent;
                ContainerNode mainNode = parentParent.GetMainNode();             //main node
                kiki = mainNode;
                if (!IsTiltJunctionNode(mainNode, parent))
                {
                    kiki = null;
                }
                MvRoute mvroute = parent.Movement as MvRoute;
                if (mvroute is not null)
                {
                    // Far-side nodes from befornode toward the main node; the last one is the
                    // candidate junction.
                    List<ContainerNode> otherNodes = parent.GetNodesToMainNodeOfOtherNodeSide(befornode);

                    if (mvroute.Vector.IsNearXY())
                    {
                        // A route lying almost level in XY goes to RouteEdgeCapeTilt and the tilt
                        // stops.
                        RouteEdgeCapeTilt(parent, otherNodes, height);
                        height = 0;
                        heightS = 0;
                        heightE = 0;
                    }
                    else
                    {
                        // A tiltable sloped route is shifted by the height, which carries on
                        // unchanged.
                        if (this.CanTilt(parent))
                        {
                            Point nodeMoveVec = Point.ZVector * height;
                            MoveNode(parent, nodeMoveVec);

                            System.Diagnostics.Debug.WriteLine((height * 1000).ToString() + "__Parentroute ★End:" + parent.InternalInfo + parent.Movement.OrignPoint.ToString());
                        }
                        else
                        {
                            //---Cut off the influence of tilt to route nodes
                            short mainNodePortNo = (short)befornode.GetPortNo(parent);
                            // The port rule matches the child version. The port from befornode to
                            // the parent, or from the far junction toward its neighbour, must
                            // exceed 2 unless that junction's shape type starts with S.
                            ContainerNode targetJunctionNode = null;
                            bool forceMove = false;

                            if (otherNodes is not null)
                            {
                                if (otherNodes.Count > 1)
                                {
                                    targetJunctionNode = otherNodes[otherNodes.Count - 1];
                                    List<ContainerNode> targetOtherNodes = parent.GetNodesToMainNodeOfOtherNodeSide(otherNodes[1]);
                                    if (targetOtherNodes is not null && targetOtherNodes.Count > 1)
                                    {
                                        string shapeType = targetOtherNodes[targetOtherNodes.Count - 1].ShapeType;
                                        if (shapeType.StartsWith("S"))
                                        {
                                            forceMove = true;
                                        }
                                        else
                                        {
                                            int targetJunctionNodeIndex = targetOtherNodes.Count - 1;
                                            int befpreTargetJunctionNodeIndex = targetOtherNodes.Count - 2;
                                            mainNodePortNo = (short)targetOtherNodes[targetJunctionNodeIndex].GetPortNo(targetOtherNodes[befpreTargetJunctionNodeIndex]);
                                        }
                                    }
                                }
                            }
                            if (forceMove || mainNodePortNo > 2)
                            {
                                Point nodeMoveVec = Point.ZVector * height;
                                MoveNode(parent, nodeMoveVec);
                                parent.FlagOr |= ContainerNode.WorkFlag.RemakePoint;

                                // A two-connection junction whose shape does not start with S
                                // resets the heights and may recompute them; any other count, or
                                // no junction, zeroes them.
                                if (targetJunctionNode is not null && targetJunctionNode.ParentNodeCount + targetJunctionNode.BranchNodeCount == 2)
                                {
                                    if (!targetJunctionNode.ShapeType.StartsWith("S"))
                                    {
                                        height = 0;
                                        heightS = 0;
                                        heightE = 0;
                                        // Unlike the child version, targetNode need not be in the
                                        // selection for the height to be recomputed.
                                        ContainerNode targetNode = GetRouteNode_OtherRouteNode(targetJunctionNode, parent);
                                        if (targetNode != null && CanTilt(targetNode))
                                        {
                                            Point orignPointJuncitonNode = targetJunctionNode.Movement.OrignPoint;

                                            double proposedGradient = grade;
                                            if (gradeList is not null && gradeList.ContainsKey(targetNode.ID))
                                            {
                                                proposedGradient = gradeList[targetNode.ID];
                                            }
                                            // Plan direction of targetNode with the gradient as Z,
                                            // normalised, as in the child version.
                                            Point routeNodelNewVector = targetNode.Movement.Vector;
                                            routeNodelNewVector.Z = 0;
                                            routeNodelNewVector = routeNodelNewVector.UnitVector();
                                            routeNodelNewVector.Z = proposedGradient;
                                            routeNodelNewVector = routeNodelNewVector.UnitVector();

                                            Point nodeVec = parent.Movement.Vector;
                                            if (nodeVec.IsParallelXY(routeNodelNewVector))
                                            {
                                                // Finds where the parent's line reaches the
                                                // junction's height, then follows the new slope from
                                                // there to the junction in plan; the Z gap between
                                                // that slope point and the junction becomes all
                                                // three heights.
                                                Line line0 = parent.Movement.GetLine();
                                                line0.S.X = 0;
                                                line0.S.Y = 0;
                                                line0.E.X = 0;
                                                line0.E.Y = 0;
                                                Point p = orignPointJuncitonNode;
                                                p.X = 0;
                                                p.Y = 0;
                                                double dis = line0.GetProjectInterpolater(p);
                                                Line line1 = parent.Movement.GetLine();
                                                p = line1.Lerp(dis);
                                                Point p1 = p + routeNodelNewVector;
                                                dis = Line.GetProjectInterpolaterXY(p, p1, orignPointJuncitonNode);

                                                Point otherLnod = p + routeNodelNewVector;
                                                Point newLerp = Line.Lerp(p, otherLnod, dis);
                                                double subtractionHeight = newLerp.Z - orignPointJuncitonNode.Z;
                                                height = subtractionHeight;
                                                heightS = subtractionHeight;
                                                heightE = height;
                                            }
                                        }
                                    }
                                }
                                else
                                {
                                    // No two-connection junction at the far end, so the tilt stops
                                    // here.
                                    height = 0;
                                    heightS = 0;
                                    heightE = 0;
                                }
                            }
                            else
                            {
                                // Moving is not allowed, so the route goes to RouteEdgeCapeTilt
                                // and the tilt stops.
                                RouteEdgeCapeTilt(parent, otherNodes, height);
                                height = 0;
                                heightS = 0;
                                heightE = 0;
                            }
                            //---Cut off the influence of tilt to route nodes
                        }
                        // Every sloped MvRoute parent is marked for an unconditional rebuild.
                        parent.FlagOr |= ContainerNode.WorkFlag.RemakeUnconditional;
                    }
                }
            }
            else if (!parent.Movement.CanChangeParts())
            {
                parent.FlagOr |= ContainerNode.WorkFlag.RemakeUnconditional;
                // A free-size cell keeps its last connected non-None node for TiltNodesParent's
                // cell-step correction and zeroes heightS.
                if (IsFreeSizeCellParts(parent, ref entity))
                {
                    for (int i = 0; i < parent.ParentNodeCount + parent.BranchNodeCount; ++i)
                    {
                        ContainerNode n = parent.get_Node(i);
                        if (n is not null && !n.IsNone())
                        {
                            beforCellRouteNode = n;   //Retains the intact route node
                        }
                    }

                    heightS = 0;
                }
                else if (IsPartsCellParts(parent, ref entity))
                {
                    if (IsAutoModeCellParts(parent, ref entity))
                    {
                        // cell
                        Cell cell = entity as Cell;
                        if (cell is not null)
                        {
                            // An auto-mode parts cell replaces heightS with the gap from
                            // GetCellTiltGap and reduces the cell depth by it.
                            heightS = GetCellTiltGap(heightS, cell, parent, befornode, grade, gradeList);
                            double q = heightS;
                            System.Diagnostics.Debug.WriteLine("★★〓S.rs-- gapProtectAutoModuleAutoModuleAutoModuleAutosubtractdepth" + q + "Floor--" + (heightS - q) +
                                                                                        "node-" + parent.ID + "----cell" + cell.ID + "--ch1----" + (heightS - q));
                            cell.CellDepth = cell.CellDepth - q;
                        }
                    }
                    else
                    {
                        // A parts cell not in auto mode is marked for a point rebuild and passes
                        // no preceding height.
                        parent.FlagOr |= ContainerNode.WorkFlag.RemakePoint;
                        heightS = 0;
                    }
                }
                else if (CanTiltJunction(parent, ref entity) && !selected.Contains(parent))
                {
                    // A tiltable junction that is not selected is shifted by the carried height.
                    Point nodeMoveVec = Point.ZVector * height;
                    MoveNode(parent, nodeMoveVec);
                }
                else
                {
                    // Any other fixed-parts parent stops the preceding height.
                    heightS = 0;
                }
            }
            else
            {
                // A parent whose parts can change is shifted by the height and rebuilt.
                Point nodeMoveVec = Point.ZVector * height;
                MoveNode(parent, nodeMoveVec);

                parent.FlagOr |= ContainerNode.WorkFlag.RemakeUnconditional;
            }
        }


        /// <summary>
        /// Tilt the junction of route node, if Junction Optin options have been installed.
        /// </summary>
        /// <param name="junctionNode">Junction Node</param>
        private void TiltJunction(ContainerNode junctionNode)
        {
            // Rotates a tiltable junction so that each chained item is matched against the route
            // leaving its port. The saved alignment is restored when any far route end is vertical
            // or the result does not match the chained items.
            if (CanTiltJunction(junctionNode))
            {
                List<ContainerNode> otherRNodes;

                FacilityEntity junctionOptionEntity = FindFacilityEntity(junctionNode);
                // Nothing is done without a facility entity or when it has an extend chained item;
                // trimming runs only inside this block.
                if (junctionOptionEntity is not null && !junctionOptionEntity.ChainedItems.IsExistExtendChainedItem())
                {
                    // Alignment before any rotation, kept so the rotations can be undone.
                    PartsAlignmentInfo freeState = junctionNode.Movement.PartsAlignmentInfo;
                    bool restoreState = false;

                    // Every connection index is checked. A vertical route at the far end stops the
                    // loop and forces the restore, and a port with no chained item is skipped.
                    for (int i = 0; i < junctionNode.ParentNodeCount + junctionNode.BranchNodeCount; ++i)
                    {
                        otherRNodes = junctionNode.GetNodesToRouteNode(i);
                        if (otherRNodes is not null && otherRNodes.Count > 1)
                        {
                            if (otherRNodes[otherRNodes.Count - 1].Movement.IsVertical())
                            {
                                restoreState = true;
                                break;
                            }
                            // Port of otherRNodes[0] toward otherRNodes[1], used to pick the
                            // chained item.
                            short routeNodePortNo = (short)otherRNodes[0].GetPortNo(otherRNodes[1]);

                            if (junctionOptionEntity.get_ChainedItem(routeNodePortNo) is null)
                            {
                                continue;
                            }
                            // myVec is the direction at the far route node as seen from the node
                            // before it. GetMatrixforChainedItem builds a matrix from it and the
                            // chained item's vector, and rotations from successive ports
                            // accumulate on the same node about its origin.
                            int pno1 = otherRNodes.Count - 1;
                            int pno0 = otherRNodes.Count - 2;
                            Point myVec = otherRNodes[pno0].GetVectorOfRouteNodeSide(otherRNodes[pno1]);
                            // A ref local binds to the chained item's Vector field.
                            ref Point chainedItemPoint = ref junctionOptionEntity.get_ChainedItem(routeNodePortNo).Vector;
                            Matrix mat = GetMatrixforChainedItem(myVec, chainedItemPoint);

                            Point basePos = junctionNode.Movement.OrignPoint;
                            RotateNode(junctionNode, basePos, mat);
                        }
                    }

                    // The saved alignment is put back on the node and then copied to the facility
                    // entity.
                    if (restoreState || !IsMatchChainedItem(junctionNode, junctionOptionEntity))
                    {
                        junctionNode.Movement.Set(freeState);

                        PartsAlignmentInfo r = junctionNode.Movement.PartsAlignmentInfo;
                        junctionOptionEntity.PartsAlignmentInfo = r;
                    }
                    // Trimming runs with false whether or not the rotation was undone.
                    TrimNode_CanTiltJunction(junctionNode, false);
                }
            }
        }

        /// <summary>
        /// Obtains the cell Tilt's height of cell node.
        /// </summary>
        /// <param name="height">height</param>
        /// <param name="cellEntity">cell Entity</param>
        /// <param name="cellNode">cell Node</param>
        /// <param name="routeNode">route Node</param>
        /// <param name="grade">grade</param>
        /// <param name="gradeList">grade List</param>
        /// <returns>cell Tilt's height of cell node.</returns>
        private double GetCellTiltGap(double height, Cell cellEntity, ContainerNode cellNode, ContainerNode routeNode, double grade, Dictionary<uint, double> gradeList)
        {
            // Returns the height to use at a cell's connection. A cell passed in gives sign +1; a
            // null cell is looked up by cellNode's ID and gives sign -1. If no parts cell is found
            // or routeNode cannot tilt, height is returned unchanged.
            double direction = 1;
            if (cellEntity is null)
            {
                cellEntity = FindEntity(cellNode.ID) as Cell;
                direction = -1;
            }
            double cellTiltGap = height;
            if (cellEntity is not null && cellEntity.IsPartsCell() && CanTilt(routeNode))
            {
                // The route's own grade from gradeList replaces the shared grade.
                if (gradeList is not null && gradeList.ContainsKey(routeNode.ID))
                {
                    grade = gradeList[routeNode.ID];
                }
                {
                    // The route's line is used as is when cellNode is routeNode's parent and
                    // reversed otherwise.
                    Line line = routeNode.Movement.GetLine();
                    if (routeNode.Parent != cellNode)
                    {
                        line.Swap();
                    }
                    // The grade's sign is set from the line: afterwards a positive grade means S
                    // is not below E and a negative one means S is not above E. For example, grade
                    // 0.02 with S.Z 1 and E.Z 2 becomes -0.02, and a zero grade is left alone.
                    if (grade > 0 && line.S.Z < line.E.Z) //If grade> 0 Does the value of S become lower than the value of E?
                    {
                        grade = -grade;
                    }
                    else if (grade < 0 && line.S.Z > line.E.Z) //How about grade <0? If it is higher than S,
                    {
                        grade = -grade;
                    }
                    // With a chained item on the cell's port toward the route, the input height is
                    // replaced by the Z gap between S and the item's point, signed by direction.
                    // For S.Z 5.0 and an item Z of 4.8 this gives 0.2 with direction 1 and -0.2
                    // with direction -1.
                    short portNo = (short)cellNode.GetPortNo(routeNode);
                    ChainedItem ChainedItems = cellEntity.GetChainedItem(portNo);
                    if (ChainedItems is not null)
                    {
                        if (direction > 0)
                        {
                            cellTiltGap = line.S.Z - ChainedItems.Point.Z;
                        }
                        else
                        {
                            cellTiltGap = ChainedItems.Point.Z - line.S.Z;
                        }
                    }

                    // The cell's own tilt gap for that port and the signed grade is added; without
                    // a chained item it is added to the input height.
                    cellTiltGap = cellEntity.GetChainedItemTiltGap(portNo, grade * direction) + cellTiltGap;
                }
            }

            GC.KeepAlive(this);
            return cellTiltGap;
        }

        /// <summary>
        /// Get cell tilt depth when route node is changed by delete before child node.
        /// </summary>
        /// <param name="targetRouteNode">route node to tilt</param>
        /// <param name="befornode">moved node</param>
        /// <param name="height">tilt height</param>
        /// <param name="deleteNodes">the deleted nodes</param>
        /// <param name="nodes">the tilted nodes</param>
        private void TiltNodesChildByDelete(ContainerNode targetRouteNode, ContainerNode befornode, double height, ContainerNodeCollection deleteNodes, List<ContainerNode> nodes)
        {
            // A height near zero changes nothing, and a loop route reported by IsLoopRoute is left
            // alone; otherwise the interactive tilt and trim run.
            if (Calc.IsNearZero(height))
            {
                GC.KeepAlive(this);
                return;
            }

            if (IsLoopRoute(targetRouteNode, befornode, height))
            {
                return; 
            }

            TiltNodesInteractiveAndTrim(targetRouteNode, befornode, height, deleteNodes, nodes);
        }

        /// <summary>
        /// Adds befornode to nodes, runs TiltNodesInteractive with the same list, and then re-tilts
        /// route nodes in that list that cannot tilt. Each such route node belongs to the main node
        /// of a listed non-route node and is tilted first toward its parent-side main node, then
        /// toward its branch-side main node.
        /// </summary>
        private void TiltNodesInteractiveAndTrim(ContainerNode node, ContainerNode befornode, double height, ContainerNodeCollection deleteNodes, List<ContainerNode> nodes)
        {
            if (befornode is not null)
            {
                nodes.Add(befornode);
            }
            TiltNodesInteractive(node, befornode, height, deleteNodes, nodes);


            // Only nodes present after TiltNodesInteractive are examined, and each Contains test
            // scans the whole list.
            foreach (ContainerNode n in nodes)
            {
                if (!n.Movement.IsRoute())
                {
                    ContainerNode m = n.GetMainNode();
                    // A main node is skipped when it has a single connection, is the node itself,
                    // is already in the list, or is None together with the node.
                    if (m.ParentNodeCount + m.BranchNodeCount == 1)
                    {
                        continue;
                    }
                    if (n.IsNone() && m.IsNone())
                    {
                        continue;
                    }
                    if (object.ReferenceEquals(m, n))
                    {
                        continue;
                    }
                    if (nodes.Contains(m))
                    {
                        continue;
                    }

                    // Every connection index of the main node is tried, and GetRouteNode may
                    // return null for an index.
                    for (int i = 0; i < m.ParentNodeCount + m.BranchNodeCount; ++i)
                    {
                        ContainerNode m0 = m.GetRouteNode(i);
                        if (m0 is not null && nodes.Contains(m0) && !this.CanTilt(m0))
                        {
                            TiltNode(m0, m0.GetMainNodeOfParentSide());
                            TiltNode(m0, m0.GetMainNodeOfBranchSide());
                        }
                    }
                }
            }
            System.GC.KeepAlive(this);
        }
    }
    #endregion
}
