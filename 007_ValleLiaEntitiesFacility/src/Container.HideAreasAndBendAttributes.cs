/*
 * Rebuilds hide areas and aligns ports, vectors and drawing attributes of the facility entities
 * behind a container's route nodes. AggregateHideAreas walks the route nodes of a list in order.
 * It carries each node's end position forward as the start of the next, merges all resulting hide
 * areas into the first processed entity, and copies the merged set back to the others. The
 * attribute-unification overloads all reach the list version, which copies layer, pen, hatch,
 * insulation, viewport and module settings from one base entity to every entity of a bend route
 * chain. The between-node helpers try a node's route neighbours by index, 0 up to its
 * parent-plus-branch count, and return the first node path that reaches the other node. Most
 * methods call GC.KeepAlive(this) before returning, which keeps the container reachable up to that
 * point.
 */
namespace ValleLia.Entities.Facility
{
    using System;
    using System.Collections.Generic;
    using ValleLia.Databases;
    using ValleLia.Drawing;
    using ValleLia.Entities.FacilityItems;
    using ValleLia.Math;
    using ValleLia.Tools;

    /// <summary>
    /// Container performs various attribute settings and operations for nodes.
    /// </summary>
    public partial class Container : SystemEntity, IMove, IFireCompartmentRoute
    {
        #region Method

        /// <summary>
        /// List of nodes [aggregate non-display areas]
        /// </summary>
        /// <param name="nodelist">list of ContainerNode</param>
        private void AggregateHideAreas(List<ContainerNode> nodelist)
        {
            int i, j, endIndex;
            FacilityEntity fe, prevfe, fenew, fechiledfe;
            Point prevchilledposition;
            bool isroute;
            int startindex;
            int prevrouteindex;

            // Holds every entity processed after the first one. Their areas are appended to the
            // first entity (prevfe) during the loop, and they are overwritten with the merged set
            // at the end.
            DbEntities hidearAreaEntities = new DbEntities();

            // The first pass only records the index of the first and last route node. If the list
            // has no route node both stay -1 and the second loop does no work. Example:
            // [non-route, route, route, non-route] gives startindex 1 and endIndex 2.
            startindex = -1;
            endIndex = -1;
            for (i = 0; i < nodelist.Count; i++)
            {
                if (!nodelist[i].IsRoute())
                {
                    continue;
                }
                if (startindex < 0)
                {
                    startindex = i;
                }
                endIndex = i;
            }

            prevfe = null;
            prevchilledposition = new Point();
            prevrouteindex = -1;
            for (i = 0; i < nodelist.Count; i++)
            {
                if (!nodelist[i].IsRoute())
                {
                    continue;
                }
                // isroute picks the direction. True means chained item 1 is the start side and
                // item 2 the end side; false swaps them. It is true by default for a
                // single-element list.
                isroute = true;
                if ((i + 1) < nodelist.Count)
                {
                    // With a following node, direction is whether that next list entry is a branch
                    // of this node.
                    isroute = nodelist[i].IsBranch(nodelist[i + 1]);
                }
                else
                {
                    // On the last node this is i - 1, the previous list entry, and direction is
                    // whether that entry is this node's parent.
                    j = i + 1 - 2;
                    if (j >= 0)
                    {
                        isroute = nodelist[i].IsParent(nodelist[j]);
                    }
                }

                // Only an entity that has both port 1 and port 2 takes part in hide-area handling.
                // Otherwise the else branch below just carries the movement line end forward.
                fe = this.FindFacilityEntity(nodelist[i]);
                if ((fe != null) &&
                    (fe.get_ChainedItem(1) != null) &&
                    (fe.get_ChainedItem(2) != null))
                {
                    // An entity with no hide area stops the whole loop, not just this node, in two
                    // cases: it is the only route node and its two ports are near each other, or
                    // its ports form an inversion route. The final merge below still runs with
                    // whatever prevfe holds.
                    if (fe.IsHideAreaEmpty())
                    {
                        if (startindex == endIndex)
                        {
                            if (fe.get_ChainedItem(1).Point.IsNear(fe.get_ChainedItem(2).Point))
                            {
                                break;
                            }
                        }
                        if (fe.get_ChainedItem(1).IsInversionRoute(fe.get_ChainedItem(2)))
                        {
                            break;
                        }
                    }

                    // When the node flags its working hide-viewport IDs as not correct, this
                    // entity's areas are not recalculated. It is still merged below. Otherwise the
                    // current areas are re-added and viewport IDs cleared before any
                    // UpdateHideArea call.
                    if (!nodelist[i].IsWorkHideViewportIDsNotCorrect())
                    {
                        fe.AddHideArea(fe.GetHideAreas());
                        fe.HideViewportIDClear();

                        // Start side. The first route node runs its area from the start port to
                        // the movement line start S (or from port 2 to E when reversed). Viewport
                        // IDs of the neighbour on that side are passed only when that neighbour's
                        // ID is nonzero.
                        if (!nodelist[i].IsWorkHideViewportIDsNotStartCorrect())
                        {
                            // process starting route
                            if (startindex == i)
                            {
                                if (isroute)
                                {
                                    if (nodelist[i].Parent.ID != 0)
                                    {
                                        Line line = nodelist[i].Movement.GetLine();
                                        fe.UpdateHideArea(fe.get_ChainedItem(1).Point, line.S, this.GetHideViewportIDs(nodelist[i].Parent, nodelist[i]));
                                    }
                                    else
                                    {
                                        Line line = nodelist[i].Movement.GetLine();
                                        fe.UpdateHideArea(fe.get_ChainedItem(1).Point, line.S);
                                    }
                                }
                                else
                                {
                                    if (nodelist[i].get_Branch(0).ID != 0)
                                    {
                                        Line line = nodelist[i].Movement.GetLine();
                                        fe.UpdateHideArea(fe.get_ChainedItem(2).Point, line.E, this.GetHideViewportIDs(nodelist[i].get_Branch(0), nodelist[i]));
                                    }
                                    else
                                    {
                                        Line line = nodelist[i].Movement.GetLine();
                                        fe.UpdateHideArea(fe.get_ChainedItem(2).Point, line.E);
                                    }
                                }
                            }
                            else
                            {
                                // Interior nodes start from prevchilledposition, the end point
                                // carried from the previous route node. This is skipped when the
                                // neighbour on that side is a cut-length node. If the previous
                                // route node had incorrect viewport IDs, the entity's own port
                                // centre point replaces the carried position.
                                if (isroute)
                                {
                                    if (!IsCutLengthNode(this.Database, nodelist[i].Parent))
                                    {
                                        if (((prevrouteindex < nodelist.Count) && nodelist[prevrouteindex].IsWorkHideViewportIDsNotCorrect()))
                                        {
                                            prevchilledposition = fe.get_ChainedItem(1).CenterPoint;
                                        }
                                        fe.UpdateHideArea(fe.get_ChainedItem(1).Point, prevchilledposition);
                                    }
                                }
                                else
                                {
                                    if (!IsCutLengthNode(this.Database, nodelist[i].get_Branch(0)))
                                    {
                                        if (((prevrouteindex < nodelist.Count) && nodelist[prevrouteindex].IsWorkHideViewportIDsNotCorrect()))
                                        {
                                            prevchilledposition = fe.get_ChainedItem(2).CenterPoint;
                                        }
                                        fe.UpdateHideArea(fe.get_ChainedItem(2).Point, prevchilledposition);
                                    }
                                }
                            }
                        }

                        // End side mirrors the start side. The last route node runs to the
                        // movement line end E when isroute, or to S when reversed, again passing
                        // neighbour viewport IDs only for a nonzero neighbour ID.
                        if (!nodelist[i].IsWorkHideViewportIDsNotEndCorrect())
                        {
                            // process ending route
                            if (endIndex == i)
                            {
                                if (isroute)
                                {
                                    if (nodelist[i].get_Branch(0).ID != 0)
                                    {
                                        Line line = nodelist[i].Movement.GetLine();
                                        fe.UpdateHideArea(fe.get_ChainedItem(2).Point, line.E, this.GetHideViewportIDs(nodelist[i].get_Branch(0), nodelist[i]));
                                    }
                                    else
                                    {
                                        Line line = nodelist[i].Movement.GetLine();
                                        fe.UpdateHideArea(fe.get_ChainedItem(2).Point, line.E);
                                    }
                                }
                                else
                                {
                                    if (nodelist[i].Parent.ID != 0)
                                    {
                                        Line line = nodelist[i].Movement.GetLine();
                                        fe.UpdateHideArea(fe.get_ChainedItem(1).Point, line.S, this.GetHideViewportIDs(nodelist[i].Parent, nodelist[i]));
                                    }
                                    else
                                    {
                                        Line line = nodelist[i].Movement.GetLine();
                                        fe.UpdateHideArea(fe.get_ChainedItem(1).Point, line.S);
                                    }
                                }
                            }
                            else
                            {
                                // Interior end point: defaults to this port's centre, then scans
                                // forward to the next route node that has an entity with the
                                // facing port. If that node's viewport IDs are correct, its facing
                                // port point becomes the end; otherwise the centre point is kept.
                                // The scan stops at that first usable node.
                                if (isroute)
                                {
                                    if (!IsCutLengthNode(this.Database, nodelist[i].get_Branch(0)))
                                    {
                                        Point point = fe.get_ChainedItem(2).CenterPoint;
                                        for (j = i + 1; j < nodelist.Count; j++)
                                        {
                                            if (!nodelist[j].IsRoute())
                                            {
                                                continue;
                                            }
                                            // This compares against the previous list entry (j -
                                            // 1), not the previous route node. It picks port 1
                                            // when that entry is the parent, otherwise port 2.
                                            bool nparent = nodelist[j].IsParent(nodelist[j - 1]);
                                            fechiledfe = this.FindFacilityEntity(nodelist[j]);
                                            if (nparent)
                                            {
                                                if ((fechiledfe == null) ||
                                                    (fechiledfe.get_ChainedItem(1) == null))
                                                {
                                                    continue;
                                                }
                                                if (!nodelist[j].IsWorkHideViewportIDsNotCorrect())
                                                {
                                                    point = fechiledfe.get_ChainedItem(1).Point;
                                                }
                                            }
                                            else
                                            {
                                                if ((fechiledfe == null) ||
                                                    (fechiledfe.get_ChainedItem(2) == null))
                                                {
                                                    continue;
                                                }
                                                if (!nodelist[j].IsWorkHideViewportIDsNotCorrect())
                                                {
                                                    point = fechiledfe.get_ChainedItem(2).Point;
                                                }
                                            }
                                            break;
                                        }
                                        fe.UpdateHideArea(fe.get_ChainedItem(2).Point, point);
                                    }
                                }
                                else
                                {
                                    // Same forward scan as above for a reversed node, with the
                                    // roles of ports 1 and 2 swapped on this entity.
                                    if (!IsCutLengthNode(this.Database, nodelist[i].Parent))
                                    {
                                        Point point = fe.get_ChainedItem(1).CenterPoint;
                                        for (j = i + 1; j < nodelist.Count; j++)
                                        {
                                            if (!nodelist[j].IsRoute())
                                            {
                                                continue;
                                            }
                                            bool nparent = nodelist[j].IsParent(nodelist[j - 1]);
                                            fechiledfe = this.FindFacilityEntity(nodelist[j]);
                                            if (nparent)
                                            {
                                                if ((fechiledfe == null) ||
                                                    (fechiledfe.get_ChainedItem(1) == null))
                                                {
                                                    continue;
                                                }
                                                if (!nodelist[j].IsWorkHideViewportIDsNotCorrect())
                                                {
                                                    point = fechiledfe.get_ChainedItem(1).Point;
                                                }
                                            }
                                            else
                                            {
                                                if ((fechiledfe == null) ||
                                                    (fechiledfe.get_ChainedItem(2) == null))
                                                {
                                                    continue;
                                                }
                                                if (!nodelist[j].IsWorkHideViewportIDsNotCorrect())
                                                {
                                                    point = fechiledfe.get_ChainedItem(2).Point;
                                                }
                                            }
                                            break;
                                        }
                                        fe.UpdateHideArea(fe.get_ChainedItem(1).Point, point);
                                    }
                                }
                            }
                        }
                    }

                    // The first entity reached here becomes the collector. Each later entity's
                    // areas are appended to it, and the entity is remembered for the final
                    // copy-back.
                    if (prevfe == null)
                    {
                        prevfe = fe;
                    }
                    else
                    {
                        prevfe.AddHideArea(fe.HideAreas);
                        hidearAreaEntities.Add(fe);
                    }

                    // Carries this entity's end-side port forward as the next node's start
                    // position: item 2 for forward direction, item 1 for reversed.
                    if (isroute)
                    {
                        prevchilledposition = fe.get_ChainedItem(2).Point;
                    }
                    else
                    {
                        prevchilledposition = fe.get_ChainedItem(1).Point;
                    }
                }
                else
                {
                    // Nodes without a usable entity still carry a position forward, taken from
                    // their movement line: E forward, S reversed.
                    if (isroute)
                    {
                        Line line = nodelist[i].Movement.GetLine();
                        prevchilledposition = line.E;
                    }
                    else
                    {
                        Line line = nodelist[i].Movement.GetLine();
                        prevchilledposition = line.S;
                    }
                }
                prevrouteindex = i;
            }
            // Add the non-display area again
            if ((prevfe != null) && !prevfe.IsHideAreaEmpty())
            {
                foreach (DbEntity de in hidearAreaEntities.Values)
                {
                    fenew = de as FacilityEntity;
                    if (fenew == null)
                    {
                        continue;
                    }
                    fenew.HideViewportIDClear();
                    fenew.ClearHideArea();
                    fenew.AddHideArea(prevfe.HideAreas);
                }
                GC.KeepAlive(this);
            }
            else
            {
                GC.KeepAlive(this);
            }
        }

        /// <summary>
        /// Mating entity end points<br></br>
        /// If the joint process ends abnormally,<br></br>
        /// align according to the positional relationship.
        /// </summary>
        /// <param name="chain"></param>
        /// <param name="edgeEntity"></param>
        /// <param name="edgeNode"></param>
        private void AgreementRotateCapJoint(ChainedItem chain, FacilityEntity edgeEntity, ContainerNode edgeNode)
        {
            // Any null argument makes this a no-op.
            if ((chain == null) ||
                (edgeEntity == null) ||
                (edgeNode == null))
            {
                return;
            }
            // Prefers the port of the entity on the far side of the edge node's first route node.
            // It uses the port number that node has toward that route node. When that entity or
            // port is missing, the passed-in chain is used.
            ContainerNode node = edgeNode.GetRouteNode(0).GetMainNodeOfOtherMainNodeSide(edgeNode);
            FacilityEntity otherEntity = this.FindFacilityEntity(node);
            if (otherEntity != null)
            {
                ChainedItem c = otherEntity.GetChainedItem((short)node.GetPortNo(edgeNode.GetRouteNode(0)));
                if (c != null)
                {
                    chain = c;
                }
            }

            // The matrix aligns the chosen port with the edge entity's port 1. It rotates both the
            // normal and vector of the node's alignment info, and the result is written to the
            // node movement and the entity so both carry the same alignment.
            Matrix m = chain.GetAgreementMatrixYVector(edgeEntity.get_ChainedItem(1));
            PartsAlignmentInfo p = edgeNode.Movement.PartsAlignmentInfo;
            p.Normal *= m;
            p.Vector *= m;
            edgeNode.Movement.Set(p);
            edgeEntity.PartsAlignmentInfo = p;
            GC.KeepAlive(this);
        }

        /// <summary>
        /// View the line mark display of the pipe.
        /// </summary>
        /// <param name="viewID">Views </param>
        /// <param name="edgeNode">Node </param>
        private void UpdateSinglelineHideMark(uint viewID, ContainerNode edgeNode)
        {
            // Acts only in plan mode.
            if (!Application.PlanMode)
            {
                return;
            }

            // Returns early when the edge node has no parent or branch nodes, its first route node
            // is missing or has no single-line IDs, or the first single-line ID does not resolve
            // to a SingleLine.
            if ((edgeNode == null) ||
                (edgeNode.ParentNodeCount + edgeNode.BranchNodeCount == 0))
            {
                GC.KeepAlive(this);
                return;
            }
            ContainerNode node = edgeNode.GetRouteNode(0);
            if ((node == null) ||
                (node.SingleIDCount == 0))
            {
                GC.KeepAlive(this);
                return;
            }

            // Plan view/Pipe End > [Purpose/Line Mark Hide] [Purpose/Line Mark Hide]
            bool purposeMarkHide;
            // Panel setting for hiding the purpose line mark, read with false as the default when
            // it is absent.
            string parameterStr = @"CmdPanel.Facility.PipingCreatePanel.PurposeMarkHide";
            purposeMarkHide = Application.Parameters.GetBoolean(parameterStr, false);

            SingleLine line = FindFacilityEntity(node.get_SingleID(0)) as SingleLine;
            if (line == null)
            {
                GC.KeepAlive(this);
                return;
            }

            // 反対指示がなければ何もしない。
            if (line.IsMarkHide(viewID) == purposeMarkHide)
            {
                GC.KeepAlive(this);
                return;
            }

            // Reached only when the line's hide-mark state for this view differs from the panel
            // setting.
            line.ReverseHideMarkView(viewID);
            GC.KeepAlive(this);
        }

        /// <summary>
        /// Check if a replacement pipe is required at the pipe bend
        /// </summary>
        /// <param name="id">pipe id</param>
        /// <param name="no">port number</param>
        /// <param name="nodelist">a list of nodes</param>
        private void AddRouteToOtherSideBend(uint id, short no, List<ContainerNode> nodelist)
        {
            // Unknown IDs and route nodes are ignored. Only a non-route node whose entity is a
            // pipe bend is handled.
            ContainerNode node = this.GetNode(id);
            if (node == null)
            {
                return;
            }
            if (node.IsRoute())
            {
                GC.KeepAlive(this);
                return;
            }
            FacilityEntity fe = this.FindFacilityEntity(node);
            if ((fe != null) &&
                fe.IsPipeBend())
            {
                ContainerNode routenode;
                ChainedItem chaineditem = null;
                // Takes the port opposite the given one: port 1 selects item 2 and port 2 selects
                // item 1. Any other port number leaves chaineditem null, so nothing changes.
                if (no == 1)
                {
                    chaineditem = fe.get_ChainedItem(2);
                }
                else if (no == 2)
                {
                    chaineditem = fe.get_ChainedItem(1);
                }
                routenode = null;
                if (chaineditem != null)
                {
                    // For a connect-end port, a new node is created at the port point and the
                    // route node lying between the bend node and it is looked up. Otherwise the
                    // route node on that port's side is used directly.
                    if (chaineditem.ConnectEnd)
                    {
                        ContainerNode n = this.CreateNode(node, chaineditem.Point);
                        routenode = this.GetBetweenRouteNode(node, n);
                    }
                    else
                    {
                        routenode = node.GetRouteNodeOfPortNoSide(chaineditem.No);
                    }
                }
                // Only when a route node was found is the bend node reset to its origin point and
                // trimmed. If that route's movement reports inversion, it is passed Set(true).
                if (routenode != null)
                {
                    this.SetOrignPoint(node);
                    this.TrimNode(node);
                    if (routenode.Movement.IsInversion())
                    {
                        routenode.Movement.Set(true);
                    }
                }
            }
            GC.KeepAlive(this);
        }

        /// <summary>
        /// Update ChainedItem's with line vector information
        /// </summary>
        /// <param name="node">a node</param>
        /// <param name="facilityEntity">mechanical instruction</param>
        private void SetFreeChainedItemVector(ContainerNode node, FacilityEntity facilityEntity)
        {
            ContainerNode nptr;
            FacilityEntity machineEntity;

            if (node == null)
            {
                return;
            }
            // Visits at most two nodes. A non-route node is handled itself, once. A route node's
            // parent-side main node is handled, then its branch-side main node. If the parent-side
            // main node is null the loop is skipped, so the branch side is not visited either.
            nptr = node;
            if (node.IsRoute())
            {
                nptr = node.GetMainNodeOfParentSide();
            }
            if (nptr != null)
            {
                do
                {
                    // Only nodes whose movement cannot change parts are handled. The passed entity
                    // is reused only when its ID matches the visited node; otherwise the entity is
                    // looked up.
                    if (!nptr.Movement.CanChangeParts())
                    {
                        machineEntity = facilityEntity;
                        if ((facilityEntity == null) ||
                            (facilityEntity.ID != nptr.ID))
                        {
                            machineEntity = this.FindFacilityEntity(nptr);
                        }
                        if ((machineEntity != null) &&
                            machineEntity.IsMachine() &&
                            (machineEntity.ChainedItems != null) &&
                            (machineEntity.ChainedItems.Count > 0))
                        {
                            Dictionary<short, ChainedItem>.ValueCollection chainedItems;
                            ChainedItems ncitems = new ChainedItems();
                            chainedItems = machineEntity.ChainedItems.Dictionary.Values;
                            foreach (ChainedItem chain in chainedItems)
                            {
                                bool isParallel;
                                // One-way ports and ports with no route node on their side keep
                                // their vector.
                                if (ChainedItem.ConnectScope.ONEWAY == chain.Scope)
                                {
                                    continue;
                                }
                                ContainerNode node0 = nptr.GetRouteNodeOfPortNoSide(chain.No);
                                if (node0 == null)
                                {
                                    continue;
                                }
                                // A port gets a new vector when IsParallel returns false or sets
                                // isParallel. The new vector is a copy of the port carrying
                                // node0.GetVector(nptr).
                                Point v = node0.GetVector(nptr);
                                isParallel = false;
                                if (!chain.Vector.IsParallel(v, ref isParallel) ||
                                    isParallel)
                                {
                                    ChainedItem newci = new ChainedItem();
                                    newci.Copy(chain);
                                    newci.Vector = v;
                                    ncitems.Add(newci);
                                }
                            }
                            // Changes are collected in a separate collection and applied only
                            // after the loop over the entity's ports has ended.
                            if (ncitems.Count > 0)
                            {
                                foreach (ChainedItem ci in ncitems.Dictionary.Values)
                                {
                                    machineEntity.UpdateChainedItem(ci);
                                }
                            }
                        }
                    }

                    nptr = null;
                    if ((node != null) && node.IsRoute())
                    {
                        nptr = node.GetMainNodeOfBranchSide();
                        node = null;
                    }
                }
                while (nptr != null);
            }
            GC.KeepAlive(this);
        }

        /// <summary>
        /// Store the specification structure at the beginning of the operation
        /// </summary>
        /// <param name="routeNode">path node</param>
        private void SetWorkBendRouteParameter(ContainerNode routeNode)
        {
            if (routeNode == null)
            {
                return;
            }
            if (!routeNode.IsRoute())
            {
                GC.KeepAlive(this);
                return;
            }
            // Each call assigns a fresh SettingsProvider filled from the route entity. Without an
            // entity, any earlier snapshot on the node is kept.
            FacilityEntity fe = this.FindFacilityEntity(routeNode);
            if (fe != null)
            {
                routeNode.WorkBendRouteParameter = new SettingsProvider();
                fe.GetBendRouteParameter(routeNode.WorkBendRouteParameter);
            }
            GC.KeepAlive(this);
        }

        /// <summary>
        /// Re-determine E&L BOX, ZSA and D BOX parts when analyzing multiple
        /// </summary>
        /// <param name="node">a node</param>
        private void ReviseELRackPartsIDForSubset(ContainerNode node)
        {
            ElRackParts rackFe;
            ChainedItem chain;
            ChainedItems chains;
            PartsID rackPartsID = null;

            // Check arguments
            if (node == null)
            {
                return;
            }

            // Find entity
            rackFe = this.FindFacilityEntity(node) as ElRackParts;
            if ((rackFe == null) ||
                (rackFe.PartsID == null))
            {
                GC.KeepAlive(this);
                return;
            }

            // E&L BOX, ZSA and D BOX Parts Revision
            rackPartsID = rackFe.PartsID.Clone();
            if (!CreateJoint_RevisePartsIDForELRack(this.FindPartsSubSet(node.PartsSubSetID), ref rackPartsID))
            {
                GC.KeepAlive(this);
                return;
            }

            // Clear ChainedItem.Length
            chains = new ChainedItems();
            Point p, bp;
            // Every existing port is moved onto the projection of the entity's base point and its
            // length set to 0. The same port objects are then set back on the entity, after the
            // new PartsID.
            foreach (Int16 key in rackFe.ChainedItems.Keys)
            {
                chain = rackFe.GetChainedItem(key);
                if (chain == null)
                {
                    continue;
                }
                bp = rackFe.BasePoint;
                p = chain.Project(bp);
                chain.Point = p;
                chain.Length = 0;
                chains.Add(chain);
            }
            rackFe.PartsID = rackPartsID;
            rackFe.SetChainedItem(chains);
            GC.KeepAlive(this);
        }

        /// <summary>
        /// Attributes all specification structures included.
        /// </summary>
        /// <param name="nodes">Nodes</param>
        /// <param name="baseFent">base entity</param>
        private void AttributeUnificationBendRouteNodes(List<ContainerNode> nodes, FacilityEntity baseFent)
        {
            // Chains of fewer than three nodes are left as they are.
            if ((nodes == null) ||
                (nodes.Count < 3) ||
                (baseFent == null))
            {
                GC.KeepAlive(this);
                return;
            }
            FacilityEntity fe;
            FacilityEntity fem;
            foreach (ContainerNode n in nodes)
            {
                fe = this.FindFacilityEntity(n);
                if (fe == null)
                {
                    continue;
                }

                // The base entity itself is not copied onto. Every other entity in the chain gets
                // the base's settings, and the node's PurposeID is set too.
                if (fe.ID != baseFent.ID)
                {
                    fe.LayerID = baseFent.LayerID;
                    fe.PurposeID = baseFent.PurposeID;
                    fe.BaseFloorName = baseFent.BaseFloorName;
                    n.PurposeID = baseFent.PurposeID;
                    fe.Paint = baseFent.Paint;
                    fe.PenColor = baseFent.PenColor;
                    fe.PenPattern = baseFent.PenPattern;
                    fe.PenWidth = baseFent.PenWidth;
                    fe.SinglePenPattern = baseFent.SinglePenPattern;
                    fe.SinglePenWidth = baseFent.SinglePenWidth;
                    fe.HatchStyle = baseFent.HatchStyle;
                    fe.HatchPitch = baseFent.HatchPitch;
                    fe.HatchWidth = baseFent.HatchWidth;
                    fe.CGColor = baseFent.CGColor;
                    fe.ModuleID = baseFent.ModuleID;
                    fe.EditingModule = baseFent.EditingModule;
                    fe.Single = baseFent.Single;
                    // Viewport and insulation-display viewport lists are replaced, not merged:
                    // cleared first, then filled from the base.
                    fe.ViewportIDClear();
                    if (baseFent.ViewportIDCount() > 0)
                    {
                        foreach (uint viewid in baseFent.ViewportIDs)
                        {
                            fe.ViewportIDAdd(viewid);
                        }
                    }
                    fe.SingleScaleVerticalPipe = baseFent.SingleScaleVerticalPipe;
                    fe.IsAutoInsulation = baseFent.IsAutoInsulation;
                    fe.InsulationBasicNotDisp = baseFent.InsulationBasicNotDisp;
                    fe.InsulationThickness = baseFent.InsulationThickness;
                    fe.InsulationDispViewportIDClear();
                    if (baseFent.InsulationDispViewportIDCount() > 0)
                    {
                        foreach (uint viewid in baseFent.InsulationDispViewportIDs)
                        {
                            fe.InsulationDispViewportIDAdd(viewid);
                        }
                    }
                    fe.IsShaft = baseFent.IsShaft;
                    fe.SetCustomProperties(baseFent.GetCustomProperties());
                    fe.SetZoneProperties(baseFent.GetZoneProperties());
                    fe.TargetRooms = baseFent.TargetRooms;
                    fe.ReverseFlowDirectionDisplay = baseFent.ReverseFlowDirectionDisplay;
                    fe.FlowVolumeDistribution = baseFent.FlowVolumeDistribution;
                    fe.NonAggregate = baseFent.NonAggregate;
                    fe.NonAggregateOption = baseFent.NonAggregateOption;
                }

                // @141116 If it is a specification structure, also change its axis
                if (n.IsRoute())
                {
                    for (int i = 0; i < n.SingleIDCount; i++)
                    {
                        fem = this.FindFacilityEntity(n.get_SingleID(i));
                        if (fem == null)
                        {
                            continue;
                        }
                        fem.LayerID = baseFent.LayerID;
                        fem.PurposeID = baseFent.PurposeID;
                        fem.BaseFloorName = baseFent.BaseFloorName;
                        fem.PenColor = baseFent.PenColor;
                        fem.PenPattern = baseFent.PenPattern;
                        fem.PenWidth = baseFent.PenWidth;
                        fem.SinglePenPattern = baseFent.SinglePenPattern;
                        fem.SinglePenWidth = baseFent.SinglePenWidth;
                        fem.CGColor = baseFent.CGColor;
                    }
                }
            }
            GC.KeepAlive(this);
        }

        /// <summary>
        /// Attribute all nodes with specifications
        /// </summary>
        /// <param name="routeNode">Path Node</param>
        /// <param name="commonAttribute">Common Attribute</param>
        /// <param name="baseFacilityEntity">Base Equipment Information</param>
        private void AttributeUnificationBendRouteNodes(ContainerNode routeNode, FacilityCommonAttribute commonAttribute, FacilityEntity baseFacilityEntity)
        {
            int count;
            if (routeNode == null)
            {
                return;
            }
            // The base is the given entity, or the route node's own entity when none is given. The
            // method returns if that lookup fails or the bend chain has fewer than three nodes.
            List<ContainerNode> nodes = this.GetBendRouteNodes(routeNode);
            if ((nodes == null) ||
                (nodes.Count < 3))
            {
                GC.KeepAlive(this);
                return;
            }
            FacilityEntity baseFent = baseFacilityEntity;
            if (baseFacilityEntity == null)
            {
                baseFent = FindFacilityEntity(routeNode);
                if (baseFent == null)
                {
                    return;
                }
            }
            // With common attributes, the base moves to the opposite end of the chain when it sits
            // at one end. Example: chain [A, B, C] with base A uses C's entity. Otherwise the
            // first end entity in edit status is used, then the last, else the base is kept.
            if (commonAttribute != null)
            {
                FacilityEntity fe = null;
                if (nodes[0].ID == baseFent.ID)
                {
                    fe = this.FindFacilityEntity(nodes[nodes.Count - 1]);
                }
                else if (nodes[count= nodes.Count - 1].ID == baseFent.ID)
                {
                    fe = this.FindFacilityEntity(nodes[0]);
                }
                if (fe != null)
                {
                    baseFent = fe;
                }
                else
                {
                    FacilityEntity fecr = this.FindFacilityEntity(nodes[0]);
                    if ((fecr != null) &&
                        fecr.IsStatusEdit)
                    {
                        baseFent = fecr;
                    }
                    else
                    {
                        FacilityEntity fecl = this.FindFacilityEntity(nodes[nodes.Count - 1]);
                        if ((fecl != null) &&
                            fecl.IsStatusEdit)
                        {
                            baseFent = fecl;
                        }
                    }
                }
                uint layerID = commonAttribute.LayerID;
                // On a layer change, the base's pen colour, width, pattern, CG colour and
                // single-line pen settings are reset before the new layer is applied. The list
                // overload then copies those reset values to the whole chain.
                if (baseFent.LayerID != layerID)
                {
                    baseFent.PenColor = (short)0;
                    baseFent.PenWidth = (short)0;
                    baseFent.PenPattern = (short)0;
                    baseFent.CGColor = Convert.ToUInt32("00000000", 16);
                    baseFent.SinglePenWidth = 0;
                    baseFent.SinglePenPattern = 0;
                }
                baseFent.LayerID = commonAttribute.LayerID;
                baseFent.PurposeID = commonAttribute.PurposeID;
                baseFent.BaseFloorName = commonAttribute.BaseFloorName;
                baseFent.Paint = commonAttribute.Paint;
            }
            this.AttributeUnificationBendRouteNodes(nodes, baseFent);
            GC.KeepAlive(this);
        }

        /// <summary>
        /// Attribute all nodes with specifications
        /// </summary>
        /// <param name="routeNode">Path Node</param>
        /// <param name="commonAttribute">Common Attribute</param>
        private void AttributeUnificationBendRouteNodes(ContainerNode routeNode, FacilityCommonAttribute commonAttribute)
        {
            // Passes no base entity, so the route node's own entity is the starting base.
            this.AttributeUnificationBendRouteNodes(routeNode, commonAttribute, null);
        }

        /// <summary>
        /// Attribute all nodes with specifications
        /// </summary>
        /// <param name="routeNode">Path Node</param>
        /// <param name="baseRouteNode">Base Path Node</param>
        private void AttributeUnificationBendRouteNodes(ContainerNode routeNode, ContainerNode baseRouteNode)
        {
            FacilityEntity fe, fem;
            if (routeNode == null ||
                !routeNode.IsRoute())
            {
                GC.KeepAlive(this);
                return;
            }
            // Both nodes must be route nodes in the same parts subset. When both entities have a
            // size, Value1 must match. Any mismatch returns without change.
            if ((baseRouteNode == null) ||
                !baseRouteNode.IsRoute())
            {
                GC.KeepAlive(this);
                return;
            }
            if (routeNode.PartsSubSetID != baseRouteNode.PartsSubSetID)
            {
                GC.KeepAlive(this);
                return;
            }
            fe = this.FindFacilityEntity(routeNode);
            if (fe == null)
            {
                return;
            }
            fem = this.FindFacilityEntity(baseRouteNode);
            if (fem == null)
            {
                return;
            }
            if ((fe.Size != null) &&
                (fem.Size != null))
            {
                if (fe.Size.Value1 != fem.Size.Value1)
                {
                    GC.KeepAlive(this);
                    return;
                }
            }
            // Spreads the base route node's entity attributes along routeNode's bend chain without
            // common attributes.
            this.AttributeUnificationBendRouteNodes(routeNode, null, fem);
            GC.KeepAlive(this);
        }

        /// <summary>
        /// Clear module information
        /// </summary>
        /// <param name="node">Node</param>
        private void ClearModuleEntity(ContainerNode node)
        {
            // Resets the node's entity to no module and not editing. A node without an entity is
            // ignored.
            FacilityEntity fe = this.FindFacilityEntity(node);
            if (fe != null)
            {
                fe.ModuleID = 0;
                fe.EditingModule = false;
            }
            GC.KeepAlive(this);
        }

        /// <summary>
        /// Make all entities modules or editing objects (other than texts)
        /// </summary>
        /// <param name="moduleOff">ON/OFF of module</param>
        private void EditingModuleAllEntity(bool moduleOff)
        {
            // Collects the entities of all node collections plus their single-line entities. Only
            // those already in a module (nonzero ModuleID) get EditingModule set to the argument.
            // Nothing happens when Nodes is null.
            DbEntities des = null;
            if (this.Nodes != null)
            {
                ContainerNodeCollection ncollcs = this.Nodes.GetAllNodeCollections();
                des = GetNodesEntities(ncollcs);
                GetNodesSingleLineEntities(ncollcs, ref des);
                foreach (DbEntity de in des)
                {
                    if (de.ModuleID != 0)
                    {
                        de.EditingModule = moduleOff;
                    }
                }
                GC.KeepAlive(this);
            }
        }

        /// <summary>
        /// Copy module information
        /// </summary>
        /// <param name="fromEnt">Mechanical instruction</param>
        /// <param name="toNode">Node</param>
        private void CopyModuleEntity(FacilityEntity fromEnt, ContainerNode toNode)
        {
            FacilityEntity fe;

            // Copies module ID and editing flag only when both the source entity and the target
            // node's entity exist.
            fe = this.FindFacilityEntity(toNode);
            if ((fromEnt != null) && (fe != null))
            {
                fe.ModuleID = fromEnt.ModuleID;
                fe.EditingModule = fromEnt.EditingModule;
            }
            GC.KeepAlive(this);
        }

        /// <summary>
        /// Copy module information (node-node version)
        /// </summary>
        /// <param name="fromNode">Routing Nodes</param>
        /// <param name="toNode">Node</param>
        private void CopyModuleEntity(ContainerNode fromNode, ContainerNode toNode)
        {
            FacilityEntity fe0;
            FacilityEntity fe1;

            // Same copy as the entity version, with the source looked up from a node. Nothing
            // changes if either entity is missing.
            fe0 = this.FindFacilityEntity(fromNode);
            fe1 = this.FindFacilityEntity(toNode);

            if ((fe0 != null) && (fe1 != null))
            {
                fe1.ModuleID = fe0.ModuleID;
                fe1.EditingModule = fe0.EditingModule;
            }

            GC.KeepAlive(this);
        }

        /// <summary>
        /// Check to see if the routes you are connecting your nodes to can be joined.
        /// </summary>
        /// <param name="node0">Node</param>
        /// <param name="node1">Node</param>
        /// <returns>ContainerNode(between)</returns>
        private ContainerNode GetBetweenRouteNode(ContainerNode node0, ContainerNode node1)
        {
            int i;

            // Tries node0's route nodes by index, 0 up to its parent-plus-branch count. Returns
            // the first one that node1 sees on its branch or parent side, or null if none does.
            i = 0;
            if ((node0.ParentNodeCount + node0.BranchNodeCount) > 0)
            {
                do
                {
                    ContainerNode n = node0.GetRouteNode(i);
                    if ((n != null) && node1.IsBranchOrParentSide(n))
                    {
                        return n;
                    }

                    i++;
                }
                while (i < (node0.ParentNodeCount + node0.BranchNodeCount));
            }
            GC.KeepAlive(this);
            return null;
        }

        /// <summary>
        /// Check to see if the route you are connecting to your nodes is available
        /// </summary>
        /// <param name="node0">Node</param>
        /// <param name="node1">Node</param>
        /// <returns>ContainerNode</returns>
        private List<ContainerNode> GetBetweenRouteNodes(ContainerNode node0, ContainerNode node1)
        {
            List<ContainerNode> directionnodes;

            // For each port index, takes the node path from node0 to that route node. Returns the
            // first path longer than one node whose last node lies on node1's branch or parent
            // side.
            int t = 0;
            if ((node0.ParentNodeCount + node0.BranchNodeCount) > 0)
            {
                do
                {
                    directionnodes = node0.GetNodesToRouteNode(t);
                    if ((directionnodes != null) &&
                        (directionnodes.Count > 1) &&
                        node1.IsBranchOrParentSide(directionnodes[directionnodes.Count - 1]))
                    {
                        return directionnodes;
                    }

                    t++;
                }
                while (t < (node0.ParentNodeCount + node0.BranchNodeCount));
            }
            GC.KeepAlive(this);
            return null;
        }

        /// <summary>
        /// Check to see if nodes can be joined
        /// </summary>
        /// <param name="node0">Node</param>
        /// <param name="node1">Node</param>
        /// <returns></returns>
        private List<ContainerNode> GetBetweenNodes(ContainerNode node0, ContainerNode node1)
        {
            List<ContainerNode> bnodes0;
            List<ContainerNode> bnodes1;

            // Searches from both ends. The paths are joined only when both end at the same route
            // node object. Example: [n0, a, R] and [n1, b, R] give [n0, a, R, b, n1] after
            // reversing the second path and dropping its duplicate R.
            bnodes0 = this.GetBetweenRouteNodes(node0, node1);
            bnodes1 = this.GetBetweenRouteNodes(node1, node0);
            if ((bnodes0 != null) &&
                (bnodes1 != null))
            {
                if ((bnodes0.Count >= 2) &&
                    bnodes0[bnodes0.Count - 1].IsRoute())
                {
                    if ((bnodes1.Count >= 2) &&
                        bnodes1[bnodes1.Count - 1].IsRoute())
                    {
                        int node0endindex = bnodes0.Count - 1;
                        int node1endindex = bnodes1.Count - 1;
                        if (!ReferenceEquals(bnodes1[node1endindex], bnodes0[node0endindex]))
                        {
                            GC.KeepAlive(this);
                            return null;
                        }
                        bnodes1.Reverse();
                        bnodes1.RemoveAt(0);
                        bnodes0.AddRange(bnodes1);
                        GC.KeepAlive(this);
                        return bnodes0;
                    }
                }
            }
            GC.KeepAlive(this);
            return null;
        }

        /// <summary>
        /// Check to see if BentnessNode can be connected
        /// </summary>
        /// <param name="node0">Node</param>
        /// <param name="directionRouteNode0">path node</param>
        /// <param name="node1">Node</param>
        /// <returns>ContainerNode</returns>
        private List<ContainerNode> GetBetweenBentnesNodes(ContainerNode node0, ContainerNode directionRouteNode0, ContainerNode node1)
        {
            List<ContainerNode> bentnessnodes;
            List<ContainerNode> directionnodes;
            ContainerNode directionn = null;

            // Search Paths
            int t = 0;
            if ((node0.ParentNodeCount + node0.BranchNodeCount) > 0)
            {
                do
                {
                    directionnodes = node0.GetNodesToRouteNode(t);
                    if ((directionnodes != null) &&
                        (directionnodes.Count > 1) &&
                        directionnodes.Contains(directionRouteNode0))
                    {
                        directionn = directionnodes[1];
                        break;
                    }

                    t++;
                }
                while (t < (node0.ParentNodeCount + node0.BranchNodeCount));
            }
            if (directionn != null)
            {
                // The bent nodes beyond that direction node, away from node0, must end at node1
                // itself. node0 is then put at the front. Otherwise the method returns null.
                bentnessnodes = directionn.GetNodes_BentnessNodeOfOtherNodeSide(node0);
                if ((bentnessnodes != null) &&
                    (bentnessnodes.Count > 1) &&
                    ReferenceEquals(node1, bentnessnodes[bentnessnodes.Count - 1]))
                {
                    bentnessnodes.Insert(0, node0);
                    GC.KeepAlive(this);
                    return bentnessnodes;
                }
            }

            return null;
        }
        #endregion
    }
}
