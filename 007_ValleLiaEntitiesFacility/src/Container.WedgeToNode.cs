/*
 * Rewires a container's node graph around a single node, and computes the shift that would line up
 * one run of nodes with a neighbouring run. WedgeToNode reads the pending target shape from the
 * node's WorkShapeType and compares it with the node's current ShapeType and link count. It then
 * either merges a two-link "B" node into a nearby junction, or into a node split from its route,
 * or takes a three- or four-link junction apart into "B" nodes reconnected by port number.
 * GetEqualSurfaceMoveVector sorts the runs around a main node into a view run and right and left
 * side-wall runs, picks one side by offsetflag and searches the run to move. It returns that run
 * and the shift through ref parameters, moving the run only temporarily while it builds and trims
 * the joint at the node.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using ValleLia.Primitives;
using ValleLia.Math;
using static ValleLia.Application;
using ValleLia.Drawing;
using ValleLia.Entities.FacilityItems;
using ValleLia.Databases;
using ValleLia.Forms;
using ValleLia.Tools;
using Line = ValleLia.Math.Line;
using Point = ValleLia.Math.Point;

namespace ValleLia.Entities.Facility
{
    public partial class Container : SystemEntity, IMove, IFireCompartmentRoute
    {
        /// <summary>
        /// Returns a node produced by the edit: the absorbing junction, the node split from the
        /// route, or the extra node made for a fourth neighbour. Any other outcome returns null.
        /// subSetIDFlag changes how a junction is chosen for a "B" node and restores that
        /// junction's PartsSubSetID and flags afterwards. editGirderHeightUpSpBranch adds a
        /// ReplaceOrignPoint_List call with Point.ZVector and a
        /// RemoveOverlapELReckByGirderHeightUpSpBranch call on each node the edit leaves behind.
        /// </summary>
        public ContainerNode WedgeToNode(ContainerNode node, [MarshalAs(UnmanagedType.U1)] Boolean subSetIDFlag, [MarshalAs(UnmanagedType.U1)] Boolean editGirderHeightUpSpBranch)
        {
            // A null node returns at once, before Backup, so nothing is recorded or changed.
            if (node == null)
            {
                return null;
            }

            String workshapetypestr = null;

            // Peek reads the pending target entry without removing it, so the queue of work shapes
            // on the node is left as it was.
            if (node.WorkShapeType != null && node.WorkShapeType.Count > 0)
            {
                workshapetypestr = node.WorkShapeType.Peek();
            }

            // Without a recorded target shape there is nothing to convert to, so the method leaves
            // the node untouched and never takes a backup.
            if (String.IsNullOrEmpty(workshapetypestr))
            {
                GC.KeepAlive(this);
                return null;
            }

            // The backup is taken only after a target shape is known and before any link is
            // altered, so every branch below changes the container after it.
            base.Backup();

            // First case: the node's shape type starts with "B", it has exactly two links in
            // total, and the target starts with "T". The node is dissolved into a junction on its
            // route. That junction is an existing main node next to padr when one qualifies,
            // otherwise a node split out of padr at the node's position.
            if (node.ShapeType.StartsWith("B") && node.ParentNodeCount + node.BranchNodeCount == 2 && workshapetypestr.StartsWith("T"))
            {
                // padr and badr are the route nodes returned for the parent side and the branch
                // side of the wedge. Without badr there is no run to redirect, so the case ends
                // with null.
                ContainerNode padr = node.GetWedgeParentRouteNode();
                ContainerNode badr = node.GetWedgeBranchRouteNode();

                if (badr == null)
                {
                    GC.KeepAlive(this);
                    return null;
                }

                // nodeb2 is the far node used with badr to get the run's vector. It starts as
                // badr's parent. If node appears in the list returned for badr's parent side, that
                // side leads back to node, so badr's first branch is used instead. node itself is
                // the last fallback when both are null.
                ContainerNode nodeb2 = badr.Parent;
                List<ContainerNode> nodelistb = null;
                if (badr.Parent != null)
                {
                    nodelistb = badr.GetNodesToMainNodeOfOtherNodeSide(badr.Parent);
                }
                if (nodelistb != null)
                {
                    for (int j = 0; j < nodelistb.Count; j ++)
                    {
                        if (Object.ReferenceEquals(node, nodelistb[j]))
                        {
                            nodeb2 = badr.get_Branch(0);
                            break;
                        }
                    }
                }
                if (nodeb2 == null)
                {
                    nodeb2 = node;
                }

                // When padr is null the rest of this case is skipped and control reaches the final
                // block after both cases.
                if (padr != null)
                {
                    // nodep is the main node at padr's parent end and nodeb the main node at
                    // padr's first branch. Each stays a candidate only if it has two or more links
                    // and CanConnectNode accepts the run vector rv1.
                    ContainerNode nodep = padr.Parent;

                    if (nodep != null)
                    {
                        nodep = nodep.GetMainNode();
                        // A main node with one link or none is an end, not a junction, so it
                        // cannot take the extra branch and is dropped.
                        if (nodep != null && nodep.ParentNodeCount + nodep.BranchNodeCount <= 1)
                        {
                            nodep = null;
                        }
                        if (nodep != null)
                        {
                            // The same vector from nodeb2 and badr is computed for both
                            // candidates, so both are judged against the one run that would be
                            // attached.
                            Point rv1 = GetRouteNodeVector(nodeb2, badr);
                            if (!CanConnectNode(nodep, rv1))
                            {
                                nodep = null;
                            }
                        }
                    }

                    ContainerNode nodeb = padr.get_Branch(0);
                    if (nodeb != null)
                    {
                        nodeb = nodeb.GetMainNode();
                        if (nodeb != null && nodeb.ParentNodeCount + nodeb.BranchNodeCount <= 1)
                        {
                            nodeb = null;
                        }
                        if (nodeb != null)
                        {
                            Point rv1 = GetRouteNodeVector(nodeb2, badr);
                            if (!CanConnectNode(nodeb, rv1))
                            {
                                nodeb = null;
                            }

                        }
                    }

                    ContainerNode nodec;
                    // With subSetIDFlag set, a candidate is accepted only when badr's line meets
                    // it in a single point. That means GetRouteCrossPoint succeeds with a
                    // zero-length girder line whose start lies on the candidate's origin within
                    // Calc's tolerance. nodep is tried before nodeb, and if neither passes nodec
                    // stays null.
                    if (subSetIDFlag)
                    {
                        nodec = null;

                        if (nodep != null)
                        {
                            Point op_IDPoint1;
                            Line pbranch1GirderLine = new Line();
                            Line route1Line = badr.Movement.GetLine();
                            // E.g. nodep's origin at (100,0,0) and a crossing start S at (100,0,0)
                            // give a difference of length 0, so nodep is taken. S at (100,5,0)
                            // gives length 5 and rejects it.
                            if (GetRouteCrossPoint(nodep, route1Line, ref pbranch1GirderLine) && (pbranch1GirderLine.IsZeroLength()))
                            {
                                op_IDPoint1 = nodep.Movement.OrignPoint - pbranch1GirderLine.S;
                                double IDLength1 = op_IDPoint1.Length();
                                if (Calc.IsNearZero(IDLength1))
                                {
                                    nodec = nodep;
                                }
                            }
                        }
                        if (nodec == null)
                        {
                            if (nodeb != null)
                            {
                                Point op_IDPoint1;
                                Line pbranch2GirderLine = new Line();
                                Line route1Line = badr.Movement.GetLine();
                                if (GetRouteCrossPoint(nodeb, route1Line, ref pbranch2GirderLine) && (pbranch2GirderLine.IsZeroLength()))
                                {
                                    op_IDPoint1 = nodeb.Movement.OrignPoint - pbranch2GirderLine.S;
                                    double IDLength1 = op_IDPoint1.Length();
                                    if (Calc.IsNearZero(IDLength1))
                                    {
                                        nodec = nodeb;
                                    }
                                }
                            }
                        }

                    }
                    else
                    {
                        // Without subSetIDFlag the candidate whose origin lies nearer its crossing
                        // with badr's line wins. nodep is kept on a tie or when either crossing
                        // cannot be found, and nodeb is taken as is when nodep is null.
                        nodec = nodep;
                        if (nodep != null)
                        {
                            if (nodeb != null)
                            {
                                Line ppbranch1GirderLine = new Line();
                                Line pbranch1route1Line = badr.Movement.GetLine();
                                // E.g. a distance of 30 from nodep to its crossing and 12 from
                                // nodeb to its crossing: 30 > 12, so nodeb becomes nodec.
                                if (GetRouteCrossPoint(nodep, pbranch1route1Line, ref ppbranch1GirderLine))
                                {
                                    Point op_pbranch1GirderPoint1 = nodep.Movement.OrignPoint - ppbranch1GirderLine.S;
                                    double op_pbranch1GirderLength1 = op_pbranch1GirderPoint1.Length();

                                    Line pbranch2route1Line = badr.Movement.GetLine();
                                    // The same girder line object is filled again, so from here
                                    // its start S refers to nodeb's crossing, not nodep's.
                                    if (GetRouteCrossPoint(nodeb, pbranch2route1Line, ref ppbranch1GirderLine))
                                    {
                                        Point op_pbranch2GirderPoint1 = nodeb.Movement.OrignPoint - ppbranch1GirderLine.S;
                                        if (op_pbranch1GirderLength1 > op_pbranch2GirderPoint1.Length())
                                        {
                                            nodec = nodeb;
                                        }
                                    }
                                }
                            }
                        }
                        else
                        {
                            nodec = nodeb;
                        }
                    }

                    if (nodec != null)
                    {
                        // A candidate with two links or fewer survives only when IsCutLengthNode
                        // accepts it against the database. One with three or more links is kept
                        // regardless.
                        if (nodec.ParentNodeCount + nodec.BranchNodeCount <= 2 && !IsCutLengthNode(base.Database, nodec))
                        {
                            nodec = null;
                        }
                    }

                    if (nodec != null)
                    {
                        // The subset ID and flag are read before the merge, so that under
                        // subSetIDFlag the values from before the relinking can be written back to
                        // nodec and to any node ReplaceOrignPoint returns.
                        uint nodec_PartsSubSetID = nodec.PartsSubSetID;
                        ContainerNode.WorkFlag nodec_Flag = nodec.Flag;

                        // node is detached from padr on both sides and hung as a branch of nodec
                        // before RemoveNode is called with nodec and node, so node is attached to
                        // nodec when it is removed.
                        RemoveNotch(node);
                        padr.RemoveOfNodeSide(node);
                        node.RemoveOfNodeSide(padr);
                        nodec.AddBranch(node);
                        RemoveNode(nodec, node);

                        // The work path and shape type move from node to nodec only when
                        // non-empty, so an empty value on node never clears nodec's own.
                        String pworkpath = node.GetWorkPath();
                        if (!String.IsNullOrEmpty(pworkpath))
                        {
                            nodec.SetWorkPath(pworkpath);
                        }

                        String pworkshapetype = node.GetWorkShapeType();
                        if (!String.IsNullOrEmpty(pworkshapetype))
                        {
                            nodec.SetWorkShapeType(pworkshapetype);
                        }

                        // ReplaceOrignPoint may return a second node. Under subSetIDFlag the saved
                        // subset ID is assigned to both nodes and the saved flag is added to both
                        // through FlagOr.
                        ContainerNode newnode = ReplaceOrignPoint(nodec);
                        
                        if (newnode != null && subSetIDFlag)
                        {
                            nodec.PartsSubSetID = nodec_PartsSubSetID;
                            newnode.PartsSubSetID = nodec_PartsSubSetID;
                            nodec.FlagOr = nodec_Flag;
                            newnode.FlagOr = nodec_Flag;
                        }

                        // Overlap removal runs on the returned node when its shape type starts
                        // with "T" or "X", otherwise on nodec, in both cases against the branch
                        // route badr.
                        if (editGirderHeightUpSpBranch)
                        {
                            if (newnode != null && (newnode.ShapeType.StartsWith("T") || newnode.ShapeType.StartsWith("X")))
                            {
                                RemoveOverlapELReckByGirderHeightUpSpBranch(newnode, badr);
                            }
                            else
                            {
                                RemoveOverlapELReckByGirderHeightUpSpBranch(nodec, badr);
                            }
                        }

                        return nodec;
                    }

                    // No existing junction qualified, so padr is split at np, the point
                    // GetOnLinePoint gives on padr for node's origin. E.g. if that point is the
                    // foot of the perpendicular, a padr along X through the origin and node at
                    // (50,8,0) give np at (50,0,0).
                    Point rp = node.Movement.OrignPoint;
                    Point np = padr.Movement.GetOnLinePoint(rp);
                    ContainerNode newroutenodehandle = null;
                    // DivideNode returns a node and fills newroutenodehandle. The merge happens
                    // only when both are non-null; otherwise control falls to the final block with
                    // node unchanged apart from the backup.
                    ContainerNode nodes = DivideNode(padr, np, true, ref newroutenodehandle);
                    if (nodes != null && newroutenodehandle != null)
                    {
                        // The three nodes around the split are marked for attribute rebuild, and
                        // CopyModuleEntity is called with padr and the new route node so the split
                        // route carries the module data across.
                        padr.FlagOr = ContainerNode.WorkFlag.RemakeAttribute;
                        nodes.FlagOr = ContainerNode.WorkFlag.RemakeAttribute;
                        newroutenodehandle.FlagOr = ContainerNode.WorkFlag.RemakeAttribute;
                        CopyModuleEntity(padr, newroutenodehandle);

                        RemoveNotch(node);
                        padr.RemoveOfNodeSide(node);
                        badr.RemoveOfNodeSide(node);
                        // nodes takes node's ID and gets badr as a branch, so the split point
                        // becomes the junction that stands in for node. node is first detached
                        // from padr and badr and has its notch removed.
                        nodes.ID = node.ID;
                        nodes.AddBranch(badr);

                        Point badrPos = nodes.Movement.OrignPoint;

                        // TrimNode is given badr, the new junction and the junction's origin as
                        // the position to trim to.
                        TrimNode(badr, nodes, badrPos);
                        nodes.FlagOr = ContainerNode.WorkFlag.RemakeShape;
                        // If node was the container's root node, the root is pointed at nodes,
                        // because node's links and ID are cleared below.
                        if (Object.ReferenceEquals(this.Nodes, node))
                        {
                            this.Nodes = nodes;
                        }

                        // Work path, work shape type and the current shape type are copied from
                        // node before it is cleared; copying them after the clear would read the
                        // emptied values.
                        String nworkpath = node.GetWorkPath();
                        if (!String.IsNullOrEmpty(nworkpath))
                        {
                            nodes.SetWorkPath(nworkpath);
                        }

                        String nworkshapetype = node.GetWorkShapeType();
                        if (!String.IsNullOrEmpty(nworkshapetype))
                        {
                            nodes.SetWorkShapeType(nworkshapetype);
                        }

                        String nodeShapeType = node.ShapeType;
                        if (!String.IsNullOrEmpty(nodeShapeType))
                        {
                            nodes.Movement.Set(nodeShapeType);
                        }

                        // node is unlinked and its ID and flags reset only after all its data has
                        // gone to nodes, leaving it detached from the graph.
                        node.LinkageClear();
                        node.ID = 0;
                        node.Flag = ContainerNode.WorkFlag.None;

                        if (editGirderHeightUpSpBranch)
                        {
                            Point op_ByEndAdjustPoint = Point.ZVector;
                            ReplaceOrignPoint_List(nodes, null, op_ByEndAdjustPoint, null);
                            RemoveOverlapELReckByGirderHeightUpSpBranch(nodes, badr);
                        }

                        return nodes;
                    }
                }
            }
            else if ((((node.ShapeType.StartsWith("T") || node.ShapeType.StartsWith("Y")) && node.ParentNodeCount + node.BranchNodeCount == 3) || ((node.ShapeType.StartsWith("X") || node.ShapeType.StartsWith("Z")) && node.ParentNodeCount + node.BranchNodeCount == 4)) && workshapetypestr.StartsWith("B"))
            {
                // Second case: a three-link shape starting with "T" or "Y", or a four-link shape
                // starting with "X" or "Z", whose target starts with "B". The junction is taken
                // apart into "B" nodes; its notch is removed first.
                RemoveNotch(node);
                ContainerNode nodet = null;
                ContainerNode nodey = null;
                ContainerNode nodeb = null;
                ContainerNode nodez = null;

                // isDuct is set only when the entity at node reports direction-chained item number
                // 3 for the current viewport. It selects which port map is used in the three-link
                // case.
                bool isDuct = false;
                FacilityEntity entity = FindFacilityEntity(node.ID);
                if (entity != null)
                {
                    isDuct = (entity.GetDirectionChainedItemNo(this.CurrentViewport) == 3);
                }

                // node's ID is kept in nodeID to be put back after ConnectNode. When an entity is
                // found and is not a pipe, that entity is deleted and 0 is what gets put back.
                uint nodeID = node.ID;
                if (entity != null && !entity.IsPipe())
                {
                    DeleteEntity(node);
                    nodeID = 0;
                }

                // Ports are mapped to roles. A three-link duct node gives port 1 to nodet, port 2
                // to nodey and port 3 to nodeb. Otherwise port 1 goes to nodeb, port 2 to nodez,
                // port 3 to nodet and port 4 to nodey. The parent's port comes from PortNo.Parent
                // and branch i's from PortNo[i]. Ports outside the map leave the role null, and a
                // later branch on the same port overwrites an earlier one.
                if (node.ParentNodeCount + node.BranchNodeCount == 3 && isDuct)
                {
                    if (node.PortNo.Parent == 1)
                    {
                        nodet = node.Parent;
                    }
                    else if (node.PortNo.Parent == 2)
                    {
                        nodey = node.Parent;
                    }
                    else if (node.PortNo.Parent == 3)
                    {
                        nodeb = node.Parent;
                    }

                    for (int i = 0; i < node.PortNo.Branches.Count; i++)
                    {
                        if (node.PortNo[i] == 1)
                        {
                            nodet = node.get_Branch(i);
                        }
                        else if (node.PortNo[i] == 2)
                        {
                            nodey = node.get_Branch(i);
                        }
                        else if (node.PortNo[i] == 3)
                        {
                            nodeb = node.get_Branch(i);
                        }
                    }
                }
                else
                {
                    // E.g. a non-duct "T" with its parent on port 3 and branches on ports 1 and 2
                    // gives nodet as the parent, nodeb as branch 0, nodez as branch 1 and nodey
                    // null.
                    if (node.PortNo.Parent == 1)
                    {
                        nodeb = node.Parent;
                    }
                    else if (node.PortNo.Parent == 2)
                    {
                        nodez = node.Parent;
                    }
                    else if (node.PortNo.Parent == 3)
                    {
                        nodet = node.Parent;
                    }
                    else if (node.PortNo.Parent == 4)
                    {
                        nodey = node.Parent;
                    }

                    for (int i = 0; i < node.PortNo.Branches.Count; i++)
                    {
                        if (node.PortNo[i] == 1)
                        {
                            nodeb = node.get_Branch(i);
                        }
                        else if (node.PortNo[i] == 2)
                        {
                            nodez = node.get_Branch(i);
                        }
                        else if (node.PortNo[i] == 3)
                        {
                            nodet = node.get_Branch(i);
                        }
                        else if (node.PortNo[i] == 4)
                        {
                            nodey = node.get_Branch(i);
                        }
                    }
                }

                // Without a nodeb nothing is rebuilt, and the method returns null with node's
                // notch already removed and, for a non-pipe entity, its entity already deleted.
                if (nodeb != null)
                {
                    // With no nodez, nodeb is moved onto a new node created from node, and that
                    // node is slid along nodeb's chained-item vector. The slide is scaled by
                    // nodet's Size.Value1 when nodet's Y vector is parallel to it, otherwise by
                    // Size.Value2, and is unscaled when nodet or its item is missing.
                    if (nodez == null)
                    {
                        ContainerNode AttachmentNewNode = CreateNode(node);
                        Point slideVector = Point.Empty;
                        if (AttachmentNewNode != null)
                        {
                            ChainedItem bno = GetChainedItem(nodeb);
                            if (bno != null)
                            {
                                slideVector = bno.Vector;
                                if (nodet != null)
                                {
                                    ChainedItem tno = GetChainedItem(nodet);
                                    if (tno != null)
                                    {
                                        // E.g. an item vector (1,0,0) and nodet's Value1 of 200
                                        // with a Y vector along X give a slide of (200,0,0). The
                                        // new node then moves by (-200,0,0) when node was nodeb's
                                        // parent, and by (200,0,0) when the sign is flipped in the
                                        // other direction.
                                        if (tno.YVector.IsParallel(slideVector))
                                        {
                                            slideVector.op_MultiplicationAssignment(tno.Size.Value1);
                                        }
                                        else
                                        {
                                            slideVector.op_MultiplicationAssignment(tno.Size.Value2);
                                        }
                                    }
                                }
                            }

                            // node's linkage is cleared first; the keep-or-flip choice below keeps
                            // the parent and branch direction nodeb had with node when it is moved
                            // to the new node.
                            node.LinkageClear();
                            if (nodeb.IsParent(node))
                            {
                                nodeb.RemoveOfNodeSide(node);
                                AttachmentNewNode.AddBranch(nodeb);
                            }
                            else
                            {
                                slideVector = -slideVector;
                                nodeb.RemoveOfNodeSide(node);
                                nodeb.AddBranch(AttachmentNewNode);
                            }

                            Point mslideVector2 = -slideVector;
                            AttachmentNewNode.Movement.Move(mslideVector2);

                            TrimNode(AttachmentNewNode);
                        }
                        else
                        {
                            // If CreateNode fails, nodet is dropped so no "B" is built and the
                            // method returns null.
                            nodet = null;
                        }
                    }
                    else
                    {
                        // With a nodez, node is detached from nodet and nodey and connected
                        // between nodez and nodeb with its ID set to 0, and afterwards gets nodeID
                        // back and is unlinked. When only nodez has a nonzero module ID, the IDs
                        // of nodez and nodeb are exchanged first.
                        node.RemoveOfNodeSide(nodet);
                        if (nodey != null)
                        {
                            node.RemoveOfNodeSide(nodey);
                        }
                        node.ID = 0;
                        if (GetModuleID(nodeb) == 0 && GetModuleID(nodez) != 0)
                        {
                            uint nodezID = nodez.ID;
                            nodez.ID = nodeb.ID;
                            nodeb.ID = nodezID;
                        }
                        ConnectNode(node, nodez, nodeb);
                        node.ID = nodeID;
                        node.LinkageClear();
                    }

                    // node is rebuilt as a "B" hanging from nodeb and linked to nodet. The
                    // direction between nodet and node is kept: a nodet that had node as parent
                    // becomes node's branch, otherwise node becomes nodet's branch.
                    if (nodet != null)
                    {
                        nodeb.FlagOr = ContainerNode.WorkFlag.RemakeAttribute;
                        nodet.FlagOr = ContainerNode.WorkFlag.RemakeAttribute;

                        nodeb.AddBranch(node);
                        if (nodet.IsParent(node))
                        {
                            nodet.RemoveOfNodeSide(node, false);
                            node.AddBranch(nodet);
                        }
                        else
                        {
                            nodet.RemoveOfNodeSide(node, false);
                            nodet.AddBranch(node);
                        }

                        // Both RemakeShape and RemakeAttribute are added through FlagOr, so the
                        // node's shape and its attributes are both rebuilt.
                        node.Movement.Set("B");
                        node.FlagOr = ContainerNode.WorkFlag.RemakeShape;
                        node.FlagOr = ContainerNode.WorkFlag.RemakeAttribute;

                        // A fourth neighbour nodey gets a node created from node, carrying node's
                        // ID as WorkID and a copy of its work data. That node hangs from nodeb and
                        // links to nodey in the direction nodey had with node, and it is what the
                        // method returns.
                        if (nodey != null)
                        {
                            nodey.FlagOr = ContainerNode.WorkFlag.RemakeAttribute;
                            ContainerNode newnodehandle = CreateNode(node);
                            if (newnodehandle != null)
                            {
                                newnodehandle.WorkID = node.ID;
                                newnodehandle.FlagOr = ContainerNode.WorkFlag.RemakeAttribute;
                                newnodehandle.CopyWorkData(node);

                                nodeb.AddBranch(newnodehandle);
                                if (nodey.IsParent(node))
                                {
                                    nodey.RemoveOfNodeSide(node, false);
                                    newnodehandle.AddBranch(nodey);
                                }
                                else
                                {
                                    nodey.RemoveOfNodeSide(node, false);
                                    nodey.AddBranch(newnodehandle);
                                }

                                // The overlap pass pairs node with nodet and the new node with
                                // nodey, each after its own ReplaceOrignPoint_List call.
                                if (editGirderHeightUpSpBranch)
                                {
                                    Point op_ByEndAdjustPoint = Point.ZVector;
                                    ReplaceOrignPoint_List(node, null, op_ByEndAdjustPoint, null);
                                    RemoveOverlapELReckByGirderHeightUpSpBranch(node, nodet);

                                    Point op_ByEndAdjustPoint2 = Point.ZVector;
                                    ReplaceOrignPoint_List(newnodehandle, null, op_ByEndAdjustPoint2, null);
                                    RemoveOverlapELReckByGirderHeightUpSpBranch(newnodehandle, nodey);
                                }

                                return newnodehandle;
                            }
                        }

                        // Reached when nodey is null or CreateNode failed. node keeps its new "B"
                        // links, but the method still returns null.
                        if (editGirderHeightUpSpBranch)
                        {
                            Point op_ByEndAdjustPoint = Point.ZVector;
                            ReplaceOrignPoint_List(node, null, op_ByEndAdjustPoint, null);
                            RemoveOverlapELReckByGirderHeightUpSpBranch(node, nodet);
                        }
                    }

                }

                return null;
            }

            // Reached when neither case applied, or when the first case had no padr or could not
            // split it. Only the girder height pass runs, against the wedge branch route node, and
            // every path here returns null.
            if (editGirderHeightUpSpBranch)
            {
                Point op_ByEndAdjustPoint = Point.ZVector;
                ReplaceOrignPoint_List(node, null, op_ByEndAdjustPoint, null);

                ContainerNode padr = node.GetWedgeBranchRouteNode();
                if (padr == null)
                {
                    GC.KeepAlive(this);
                    return null;
                }

                RemoveOverlapELReckByGirderHeightUpSpBranch(node, padr);
            }

            return null;
        }

        /// <summary>
        /// Overload with both flags off: nearest-candidate selection, no subset ID or flag restore,
        /// and no girder height pass.
        /// </summary>
        public ContainerNode WedgeToNode(ContainerNode node)
        {
            return WedgeToNode(node, false, false);
        }

        /// <summary>
        /// Returns true when a run next to node id can be lined up with a side of the view run;
        /// nodes then receives that run and moveVector the shift, which may be zero. loop is
        /// written by the node search. offsetflag below 4 chooses the right wall and 4 or more the
        /// left. workOffsetflag, passed on to GetSidePoint, is offsetflag less 1 for the right and
        /// less 4 for the left, so 2 and 5 both give 1.
        /// </summary>
        [return : MarshalAs(UnmanagedType.U1)]
        public Boolean GetEqualSurfaceMoveVector(
        uint id,

        Int32 offsetflag,
        [MarshalAs(UnmanagedType.U1)]
        Boolean detectEveryLoop,
        ref List<ContainerNode> nodes,
        ref Point moveVector,
        ref Boolean loop
        )
        {
            base.Backup();

            // Only a non-route node that is its own main node, has more than one link and is not
            // both a module node and a route node is processed. Every other input returns false
            // with nothing changed.
            ContainerNode node = this.GetNode(id);
            if (node == null || node.Movement.IsRoute())
            {
                GC.KeepAlive(this);
                return false;
            }

            if (!Object.ReferenceEquals(node.GetMainNode(), node))
            {
                GC.KeepAlive(this);
                return false;
            }

            if (node.ParentNodeCount + node.BranchNodeCount == 1 || IsModuleNodeAndRouteNode(node))
            {
                return false;
            }

            // The node's entity must be a FacilityEntity; its IsDuct result is passed to the
            // tilt-based run search.
            FacilityEntity ent = this.FindEntity(id) as FacilityEntity;
            if (ent == null)
            {
                return false;
            }

            Boolean isDuct = ent.IsDuct();

            Int32 workOffsetflag = offsetflag;
            List<ContainerNode> routeNodesOfVieww = null;
            List<ContainerNode> routeNodesOfDirectlyRightSideWall = null;
            List<ContainerNode> routeNodesOfDirectlyLeftSideWall = null;
            List<ContainerNode> routeNodesOfShortR = null;

            // The first neighbour whose list of nodes toward a route node has more than one entry
            // becomes the view run. The parent is tried first; when node has no parent, branch 0
            // is used instead and the loop below starts at index 1.
            List<ContainerNode> nodelistParentSide = null;
            Int32 i = 0;
            if (node.Parent != null)
            {
                nodelistParentSide = node.Parent.GetNodesToRouteNodeOfOtherNodeSide(node);
            }
            else if (node.get_Branch(0) != null)
            {
                nodelistParentSide = node.get_Branch(0).GetNodesToRouteNodeOfOtherNodeSide(node);
                i = 1;
            }
            if (nodelistParentSide != null && nodelistParentSide.Count > 1)
            {
                routeNodesOfVieww = nodelistParentSide;
            }

            // Each further list with more than one entry is compared with the view run, using the
            // last node of each, to find a right wall and a left wall. The first match for each
            // wall is kept, and later matches are ignored.
            if (i < node.BranchNodeCount)
            {
                do
                {
                    List<ContainerNode> nodelistChildSide = node.get_Node(i).GetNodesToRouteNodeOfOtherNodeSide(node);
                    if (nodelistChildSide != null && nodelistChildSide.Count > 1)
                    {
                        if (routeNodesOfVieww != null)
                        {
                            Point op_routeNodesOfViewwDirection = Point.ZVector;
                            Point op_nodelistChildSide2Direction = Point.ZVector;
                            // When the view run's last node is parallel to Z and the neighbour's
                            // is not, only the right wall is filled. The neighbour's Y vector, or
                            // its Normal when IsSizeSwap reports swapped sizes, must be parallel
                            // to the view run's Y vector or Normal.
                            if (routeNodesOfVieww[routeNodesOfVieww.Count - 1].Movement.Vector.IsParallel(op_routeNodesOfViewwDirection)
                                && !nodelistChildSide[nodelistChildSide.Count - 1].Movement.Vector.IsParallel(op_nodelistChildSide2Direction))
                            {
                                Point op_YVector1 = nodelistChildSide[nodelistChildSide.Count - 1].Movement.YVector;
                                if (ChainedItem.IsSizeSwap(nodelistChildSide[nodelistChildSide.Count - 1].Movement.Normal, nodelistChildSide[nodelistChildSide.Count - 1].Movement.YVector) )
                                {
                                    op_YVector1 = nodelistChildSide[nodelistChildSide.Count - 1].Movement.Normal;
                                }

                                if (op_YVector1.IsParallel(routeNodesOfVieww[routeNodesOfVieww.Count - 1].Movement.YVector))
                                {
                                    if (routeNodesOfDirectlyRightSideWall == null)
                                    {
                                        routeNodesOfDirectlyRightSideWall = nodelistChildSide;
                                    }
                                }
                                else if (op_YVector1.IsParallel(routeNodesOfVieww[routeNodesOfVieww.Count - 1].Movement.Normal))
                                {
                                    if (routeNodesOfDirectlyRightSideWall == null)
                                    {
                                        routeNodesOfDirectlyRightSideWall = nodelistChildSide;
                                    }
                                }

                            }
                            else
                            {
                                // op_Yr and op_Yn are the view run's Y vector and Normal,
                                // exchanged when IsSizeSwap reports swapped sizes. A neighbour
                                // with either axis parallel to op_Yr becomes the right wall, and
                                // one with either axis parallel to op_Yn the left wall, so one
                                // list can fill both.
                                Point op_Yr = routeNodesOfVieww[routeNodesOfVieww.Count - 1].Movement.YVector;
                                Point op_Yn = routeNodesOfVieww[routeNodesOfVieww.Count - 1].Movement.Normal;
                                Point op_YVector0 = routeNodesOfVieww[routeNodesOfVieww.Count - 1].Movement.YVector;
                                if (ChainedItem.IsSizeSwap(routeNodesOfVieww[routeNodesOfVieww.Count - 1].Movement.Normal, op_YVector0) )
                                {
                                    op_Yr = routeNodesOfVieww[routeNodesOfVieww.Count - 1].Movement.Normal;
                                    op_Yn = routeNodesOfVieww[routeNodesOfVieww.Count - 1].Movement.YVector;
                                }

                                Point op_YVector1 = nodelistChildSide[nodelistChildSide.Count - 1].Movement.YVector;
                                if (op_Yr.IsParallel(op_YVector1))
                                {
                                    if (routeNodesOfDirectlyRightSideWall == null)
                                    {
                                        routeNodesOfDirectlyRightSideWall = nodelistChildSide;
                                    }
                                }
                                else
                                {
                                    Point op_YVector2 = nodelistChildSide[nodelistChildSide.Count - 1].Movement.Normal;
                                    if (op_Yr.IsParallel(op_YVector2) )
                                    {
                                        if (routeNodesOfDirectlyRightSideWall == null)
                                        {
                                            routeNodesOfDirectlyRightSideWall = nodelistChildSide;
                                        }
                                    }
                                }

                                Point op_YVector3 = nodelistChildSide[nodelistChildSide.Count - 1].Movement.Normal;
                                if (op_Yn.IsParallel(op_YVector3))
                                {
                                    if (routeNodesOfDirectlyLeftSideWall == null)
                                    {
                                        routeNodesOfDirectlyLeftSideWall = nodelistChildSide;
                                    }
                                }
                                else
                                {
                                    Point op_YVector4 = nodelistChildSide[nodelistChildSide.Count - 1].Movement.YVector;
                                    if (op_Yn.IsParallel(op_YVector4) )
                                    {
                                        if (routeNodesOfDirectlyLeftSideWall == null)
                                        {
                                            routeNodesOfDirectlyLeftSideWall = nodelistChildSide;
                                        }
                                    }
                                }

                            }
                        }
                        else
                        {
                            // Until a view run exists, the first child list with more than one
                            // entry becomes it instead of being compared.
                            routeNodesOfVieww = nodelistChildSide;
                        }
                    }
                    i++;
                } while (i < node.BranchNodeCount);
            }

            // tan stays 0 except when the left side is chosen for a view run not parallel to Z. A
            // nonzero tan switches the run search below to its tilt overload.
            Double tan = 0.0;
            Point equalSurfaceVector = Point.Empty;
            if (routeNodesOfVieww != null && routeNodesOfVieww.Count > 1)
            {
                Point op_routeNodesOfVieww3LineDirection = Point.ZVector;
                // For a view run not parallel to Z, the side comes from offsetflag alone, and the
                // surface vector is built from the view run's own axes by the right or left
                // helper.
                if (!routeNodesOfVieww[routeNodesOfVieww.Count - 1].Movement.Vector.IsParallel(op_routeNodesOfVieww3LineDirection))
                {
                    if (offsetflag < 4)
                    {
                        routeNodesOfShortR = routeNodesOfDirectlyRightSideWall;
                        workOffsetflag = offsetflag - 1;
                        equalSurfaceVector = GetEqualSurfaceRVector(routeNodesOfVieww[routeNodesOfVieww.Count - 1].Movement.Vector, routeNodesOfVieww[routeNodesOfVieww.Count - 1].Movement.Normal, routeNodesOfVieww[routeNodesOfVieww.Count - 1].Movement.YVector);
                    }
                    else
                    {
                        routeNodesOfShortR = routeNodesOfDirectlyLeftSideWall;
                        workOffsetflag = offsetflag - 4;
                        equalSurfaceVector = GetEqualSurfaceLVector(routeNodesOfVieww[routeNodesOfVieww.Count - 1].Movement.Vector, routeNodesOfVieww[routeNodesOfVieww.Count - 1].Movement.Normal, routeNodesOfVieww[routeNodesOfVieww.Count - 1].Movement.YVector);

                        // The tilt limit comes from settings in degrees, with 2.0 as the default.
                        // Values below 0.001, zero and negatives included, are replaced by 2.0.
                        // E.g. 2 degrees gives tan of about 0.0349.
                        const String iocstiltmaxKey = "StaticSettings.Facility.TiltMax";
                        Double iocstiltmaxVal = Settings.GetDouble(iocstiltmaxKey, 2.0);
                        if (iocstiltmaxVal < 0.001)
                        {
                            iocstiltmaxVal = 2.0;
                        }
                        tan = System.Math.Tan(Angle.ToRadian(iocstiltmaxVal));
                    }
                }
                else
                {
                    // For a view run parallel to Z, the right wall is tried for offsetflag below
                    // 4. If it is missing, workOffsetflag is raised by 3 so the left wall is tried
                    // instead with the same final offset. E.g. offsetflag 2 becomes 5, then 5 - 4
                    // = 1, just as on the right.
                    routeNodesOfShortR = null;
                    if (offsetflag < 4)
                    {
                        routeNodesOfShortR = routeNodesOfDirectlyRightSideWall;
                        if (routeNodesOfDirectlyRightSideWall != null)
                        {
                            workOffsetflag = offsetflag - 1;
                            Point op_routeNodesOfDirectlyRightSideWall1LineDirection = Point.ZVector;
                            // When the wall's last node is also parallel to Z, the surface vector
                            // comes from the view run's axes; otherwise it comes from the wall's
                            // own axes.
                            if (routeNodesOfDirectlyRightSideWall[routeNodesOfDirectlyRightSideWall.Count - 1].Movement.Vector.IsParallel(op_routeNodesOfDirectlyRightSideWall1LineDirection))
                            {
                                equalSurfaceVector = GetEqualSurfaceRVector(routeNodesOfVieww[routeNodesOfVieww.Count - 1].Movement.Vector, routeNodesOfVieww[routeNodesOfVieww.Count - 1].Movement.Normal, routeNodesOfVieww[routeNodesOfVieww.Count - 1].Movement.YVector);
                            }
                            else
                            {
                                equalSurfaceVector = GetEqualSurfaceRVector(routeNodesOfDirectlyRightSideWall[routeNodesOfDirectlyRightSideWall.Count - 1].Movement.Vector, routeNodesOfDirectlyRightSideWall[routeNodesOfDirectlyRightSideWall.Count - 1].Movement.Normal, routeNodesOfDirectlyRightSideWall[routeNodesOfDirectlyRightSideWall.Count - 1].Movement.YVector);
                            }
                        }
                        else
                        {
                            workOffsetflag = offsetflag + 3;
                        }
                    }
                    if (workOffsetflag > 3)
                    {
                        routeNodesOfShortR = routeNodesOfDirectlyLeftSideWall;

                        if (routeNodesOfDirectlyLeftSideWall != null)
                        {
                            workOffsetflag = workOffsetflag - 4;
                            Point op_routeNodesOfDirectlyLeftSideWall1LineDirection = Point.ZVector;
                            if (routeNodesOfDirectlyLeftSideWall[routeNodesOfDirectlyLeftSideWall.Count - 1].Movement.Vector.IsParallel(op_routeNodesOfDirectlyLeftSideWall1LineDirection))
                            {
                                equalSurfaceVector = GetEqualSurfaceLVector(routeNodesOfVieww[routeNodesOfVieww.Count - 1].Movement.Vector, routeNodesOfVieww[routeNodesOfVieww.Count - 1].Movement.Normal, routeNodesOfVieww[routeNodesOfVieww.Count - 1].Movement.YVector);
                            }
                            else
                            {
                                equalSurfaceVector = GetEqualSurfaceLVector(routeNodesOfDirectlyLeftSideWall[routeNodesOfDirectlyLeftSideWall.Count - 1].Movement.Vector, routeNodesOfDirectlyLeftSideWall[routeNodesOfDirectlyLeftSideWall.Count - 1].Movement.Normal, routeNodesOfDirectlyLeftSideWall[routeNodesOfDirectlyLeftSideWall.Count - 1].Movement.YVector);
                            }
                        }
                    }
                }

                // Both runs need at least two nodes, because the node before each last one is read
                // as the direction to search away from.
                if (routeNodesOfShortR != null && routeNodesOfVieww.Count > 1 && routeNodesOfShortR.Count > 1 )
                {
                    ContainerNode swapNodeHand;
                    ContainerNode swapNode;

                    // A is the item of the view run's last node and B the item of the wall's.
                    // swapNodeHand starts as the wall's last node, so the wall is the run that
                    // moves unless the roles are exchanged below.
                    ChainedItem AChainedItem = GetChainedItem(routeNodesOfVieww[routeNodesOfVieww.Count - 1]);
                    ChainedItem BChainedItem = GetChainedItem(routeNodesOfShortR[routeNodesOfShortR.Count - 1]);
                    if (AChainedItem != null && BChainedItem != null)
                    {
                        swapNodeHand = routeNodesOfShortR[routeNodesOfShortR.Count - 1]; 
                        swapNode = routeNodesOfVieww[routeNodesOfVieww.Count - 1];

                        ContainerNode op_nodeShortR2nodeBefore = routeNodesOfShortR[routeNodesOfShortR.Count - 2];
                        ContainerNode op_nodeShortRnodeBefore = routeNodesOfVieww[routeNodesOfVieww.Count - 2];
                        // The search starts at the wall's last node, away from the node before it,
                        // and uses the tilt tangent when set and the surface vector otherwise.
                        if (!Calc.IsNearZero(tan))
                        {
                            nodes = swapNodeHand.GetNodes_EqualSurfaceNodeOfOtherNodeSide(op_nodeShortR2nodeBefore, tan, isDuct, detectEveryLoop, ref loop);
                        }
                        else
                        {
                            nodes = swapNodeHand.GetNodes_EqualSurfaceNodeOfOtherNodeSide(op_nodeShortR2nodeBefore, equalSurfaceVector, detectEveryLoop, ref loop);
                        }

                        // nodeshortR1next is the node beyond the found run toward the next
                        // branching node. It is taken from the run's last two nodes, or from
                        // swapNodeHand when the run has one node, and stays null when the search
                        // returned null.
                        ContainerNode nodeshortR1next = null;
                        if (nodes != null)
                        {
                            if (nodes.Count > 1)
                            {
                                nodeshortR1next = nodes[nodes.Count - 1].GetNodeToBranchingNodeOfOtherNodeSide(nodes[nodes.Count - 2]);
                            }
                            else if (nodes.Count == 1)
                            {
                                nodeshortR1next = swapNodeHand.GetNodeToBranchingNodeOfOtherNodeSide(op_nodeShortR2nodeBefore);
                            }
                        }

                        // If the chosen run ends at a fixed node that cannot move, the other run
                        // is tried; the two runs and their items are swapped only when that one is
                        // free to move.
                        if (nodeshortR1next != null )
                        {
                            // The other run is tried only when the next node is neither a route
                            // node nor movable. Its search must give at least two nodes, and its
                            // own next node must be null, a route node or movable.
                            if (!nodeshortR1next.Movement.IsRoute( ) )
                            {
                                if (!nodeshortR1next.Movement.CanMove( ) )
                                {
                                    List<ContainerNode> nodes2indexBdir;

                                    if (!Calc.IsNearZero(tan))
                                    {
                                        nodes2indexBdir = swapNode.GetNodes_EqualSurfaceNodeOfOtherNodeSide(op_nodeShortRnodeBefore, tan, isDuct, detectEveryLoop, ref loop);
                                    }
                                    else
                                    {
                                        nodes2indexBdir = swapNode.GetNodes_EqualSurfaceNodeOfOtherNodeSide(op_nodeShortRnodeBefore, equalSurfaceVector, detectEveryLoop, ref loop);
                                    }

                                    if (nodes2indexBdir != null && nodes2indexBdir.Count > 1)
                                    {
                                        ContainerNode nodeshortRnext2 = nodes2indexBdir[nodes2indexBdir.Count - 1].GetNodeToBranchingNodeOfOtherNodeSide(nodes2indexBdir[nodes2indexBdir.Count - 2]);

                                        if (nodeshortRnext2 == null || nodeshortRnext2.Movement.IsRoute() || nodeshortRnext2.Movement.CanMove())
                                        {
                                            ContainerNode swapnode2 = swapNodeHand;
                                            swapNodeHand = swapNode;
                                            swapNode = swapnode2;
                                            nodes = nodes2indexBdir;
                                            ChainedItem swapnode3 = AChainedItem;
                                            AChainedItem = BChainedItem;
                                            BChainedItem = swapnode3;
                                        }
                                    }
                                }
                            }

                        }

                        // A run that touches a module is refused. That covers a run that is part
                        // of a selected module, and a non-route node in the run with a
                        // neighbouring module route node outside the run.
                        if (nodes != null)
                        {
                            if (nodes.Count > 1)
                            {
                                ContainerNodeCollection selectedNodes = new ContainerNodeCollection();
                                selectedNodes.Add(nodes);
                                if (IsSelectedPartOfModule(selectedNodes))
                                {
                                    return false;
                                }

                                foreach (ContainerNode n in nodes)
                                {
                                    if (!n.IsRoute())
                                    {
                                        List<ContainerNode> neibours = n.GetAroundRouteNodes();
                                        foreach (ContainerNode nn in neibours)
                                        {
                                            if (!nodes.Contains(nn) && IsModuleRouteNode(nn))
                                            {
                                                GC.KeepAlive(this);
                                                return false;
                                            }
                                        }
                                    }
                                }
                            }

                            // The side points of A and B are taken for workOffsetflag, and B's is
                            // projected onto the line through A's along the surface vector, so the
                            // move is their difference. E.g. A at (0,0,0), vector (1,0,0) and B at
                            // (40,15,0) project to (40,0,0), giving (-40,0,0).
                            if (nodes != null && nodes.Count > 1)
                            {
                                Point gPoint2 = AChainedItem.GetSidePoint(workOffsetflag, equalSurfaceVector, 0.0);
                                Point fPoint2 = BChainedItem.GetSidePoint(workOffsetflag, equalSurfaceVector, 0.0);
                                Point op_ResultLine2P1 = gPoint2 + equalSurfaceVector;
                                fPoint2 = Line.Project(gPoint2, op_ResultLine2P1, fPoint2);
                                Point jyumatenVector = gPoint2 - fPoint2;
                                moveVector = jyumatenVector;
                                // A move that IsNear treats as zero skips all editing, but true is
                                // still returned with that vector in moveVector.
                                if (!moveVector.IsNear())
                                {
                                    // The moving run is shifted only so the joint at node can be
                                    // built against its new position; it is moved back once the
                                    // joint's port points are read.
                                    MoveNode(swapNodeHand, moveVector);

                                    ChainedItems cojoinnode = null;
                                    Int32 workrousestsu = 0;

                                    if (workrousestsu < nodes.Count)
                                    {
                                        // Nodes are checked in order, and the first one that
                                        // cannot follow gets RemakeUnconditional; the scan stops
                                        // there, so later nodes are not flagged.
                                        do
                                        {
                                            if (!nodes[workrousestsu].Movement.CanFollow())
                                            {
                                                nodes[workrousestsu].FlagOr = ContainerNode.WorkFlag.RemakeUnconditional;
                                                break;
                                            }
                                            workrousestsu++;
                                        } while (workrousestsu < nodes.Count);
                                    }

                                    // node is forced to rebuild, and its joint entity's chained
                                    // items are looked up by the port numbers node gives to the
                                    // moving run end and the fixed run end.
                                    node.FlagOr = ContainerNode.WorkFlag.RemakeUnconditional;
                                    FacilityEntity jointEntity = this.CreateJointAndNotch(node, null, 0, null);
                                    if (jointEntity != null)
                                    {
                                        cojoinnode = jointEntity.ChainedItems;
                                    }

                                    Point op_ObjectP = Point.Empty;
                                    if (cojoinnode != null)
                                    {
                                        ChainedItem AChainedItem2 = cojoinnode[(Int16)node.GetPortNo(swapNodeHand)];
                                        ChainedItem BChainedItem2 = cojoinnode[(Int16)node.GetPortNo(swapNode)];
                                        if (AChainedItem2 != null && BChainedItem2 != null)
                                        {
                                            // op_ObjectP adds the A side's item point minus its
                                            // on-line point to the B side's on-line point minus
                                            // its item point. Adding it to the move takes the
                                            // joint's offset from both run lines into account.
                                            Point op_swapNodeP2 = swapNodeHand.Movement.GetOnLinePoint(AChainedItem2.Point);
                                            op_ObjectP = AChainedItem2.Point - op_swapNodeP2;
                                            Point ResultLine3 = swapNode.Movement.GetOnLinePoint(BChainedItem2.Point) - BChainedItem2.Point;
                                            op_ObjectP.op_AdditionAssignment(ResultLine3);
                                        }
                                    }

                                    Point op_ObjectSwap2Direction = -moveVector;
                                    MoveNode(swapNodeHand, op_ObjectSwap2Direction);

                                    moveVector.op_AdditionAssignment(op_ObjectP);

                                    Point op_swapNodeDirection2 = Point.ZVector;
                                    // When the moving run's vector is neither reported vertical to
                                    // Z nor parallel to it, moveVector is replaced. Plane.Project
                                    // is given the route point and the run vector flattened to XY,
                                    // then the shifted route point and the run vector, and the new
                                    // move is the projected point minus the route point.
                                    if (!swapNodeHand.Movement.Vector.IsVertical(op_swapNodeDirection2))
                                    {
                                        Point ResultLine1 = swapNodeHand.Movement.Vector;

                                        Point op_swapNode2Direction1 = Point.ZVector;
                                        if (!ResultLine1.IsParallel(op_swapNode2Direction1))
                                        {
                                            Point routePoint = swapNodeHand.GetRoutePointOfNodeSide(node);
                                            Point op_swapNodeVector = swapNodeHand.Movement.Vector;
                                            Point op_RoutePoint = routePoint + moveVector;

                                            Point swapNodeAdditionV = swapNodeHand.Movement.Vector;

                                            Point swapNodeAdditionV2 = swapNodeAdditionV.UnitVectorXY();

                                            Point ResultAddition = Plane.Project(routePoint, swapNodeAdditionV2, op_RoutePoint, op_swapNodeVector);

                                            Point modp = ResultAddition - routePoint;
                                            moveVector = modp;
                                            // The run is moved by the new vector just long enough
                                            // to trim node, then moved back, so only the trim and
                                            // the flags persist and the caller gets moveVector to
                                            // apply.
                                            MoveNode(swapNodeHand, moveVector);
                                            TrimNode(node);

                                            Point op_swapNodeDirection2_ = -moveVector;
                                            MoveNode(swapNodeHand, op_swapNodeDirection2_);
                                        }
                                    }
                                }
                                // true is returned whenever a run of two or more nodes passed the
                                // module checks, whether or not a nonzero move was found.
                                GC.KeepAlive(this);
                                return true;
                            }
                        }
                    }
                }
            }
            else
            {
                // Without a view run of two or more nodes there is nothing to line a wall up
                // against.
                GC.KeepAlive(this);
                return false;
            }

            // Also reached when no wall run is chosen, a chained item is missing, or the search
            // finds no run of two or more nodes.
            return false;
        }
    }
}
