/*
 * Moves sprinkler heads together with the flexible route that feeds them, and prepares data for
 * placing inserts along routes and for copying node groups. The entity-level MoveSprinklerHead
 * picks each sprinkler head in a move set whose first neighbour is a sprinkler-flex part. It
 * gathers the bend route and hands it to the node-level overload, which splits, moves, flags and
 * reconnects the route nodes in this Container's node graph. GetEdgeRouteChainedItem,
 * GetInsertTarget, GetInsertDistanceList, GetWedgeScalarRanges and GetInsertHideAreaLength each
 * work out the end fittings, route category, spacing, blocked intervals and end clearance used for
 * inserts. ConnectCopyNodes and PartCopy duplicate nodes and their entities and join them to
 * existing nodes.
 */
namespace ValleLia.Entities.Facility
{
    using static ValleLia.Application;
    using ValleLia.Databases;
    using ValleLia.Drawing;
    using ValleLia.Entities.FacilityItems;
    using ValleLia.Math;
    using ValleLia.Tools;
    using System;
    using System.Collections.Generic;

    public partial class Container : SystemEntity, IMove, IFireCompartmentRoute
    {
        /// <summary>
        /// Reshapes the flex route between a sprinkler head and its pipe, then moves the head node
        /// by m_vector. The route end nearest the header may be split once or twice at a fixed
        /// connect length, and the nodes between the splits are pulled onto one point. All route
        /// nodes are flagged for remaking and appended to movedNodes. Non-route joints are
        /// reconnected, and the header's extendable chained item is re-aimed along its new route.
        /// The caller has already moved the header entity by -m_vector, while this method moves the
        /// header node by +m_vector.
        /// </summary>
        private void MoveSprinklerHead(ContainerNode headerNode, FacilityEntity headerEntity, List<ContainerNode> flexRoutes,
                               Point m_vector, bool planMode, ContainerNodeCollection movedNodes)
        {
            // With three or more entries, a list whose last entry touches the header is reversed,
            // so the node next to the header sits at index 0. Later steps test flexRoutes[0]
            // against the head normal and use flexRoutes[1] as the reference for the header side.
            if (flexRoutes.Count >= 3)
            {
                if (headerNode.IsBranchOrParentSide(flexRoutes[flexRoutes.Count - 1]))
                {
                    flexRoutes.Reverse();
                }
            }

            ContainerNode node1, node3, node4;
            int index, index2;
            double connectSprinklerLength;
            Line line;
            Point expandVector;
            Point movePoint;
            // The head direction defaults to the entity normal, but the vector of chained item 1
            // replaces it whenever that item exists.
            Point sprinklerHeadNormal = headerEntity.Normal;
            if (headerEntity.get_ChainedItem(1) != null)
            {
                sprinklerHeadNormal = headerEntity.get_ChainedItem(1).Vector;
            }

            // The loop keeps going only while the list has exactly one entry, or exactly three
            // entries whose first segment is parallel to the head normal. Each completed pass adds
            // two nodes, so the count goes 1 → 3 → 5 at most, or 3 → 5 when it starts at 3. After
            // five entries the loop always ends.
            while (true)
            {
                if (flexRoutes.Count != 1)
                {
                    if (flexRoutes.Count != 3)
                    {
                        break;
                    }
                    if (flexRoutes[0].Movement.Vector.IsParallel(sprinklerHeadNormal) == false)
                    {
                        break;
                    }
                }
                // The last entry is the one to split. After an insert pass it is still the same
                // node. After an append pass the last entry becomes node4.
                node1 = flexRoutes[flexRoutes.Count - 1];
                Point node1Vectro = node1.Movement.Vector;
                // A run counts as horizontal when its elevation is within 45 degrees (plus 0.001
                // tolerance) of 90. For example, an elevation of 60 gives |60-90| = 30, so the
                // flat setting is used (default argument 300). An elevation of 10 gives 80, so the
                // vertical setting is used (default argument 100).
                if (System.Math.Abs(node1Vectro.Elevation() - 90d) <= 45 + 0.001)    // 横引き管
                {
                    string name = "StaticSettings.Facility.ConnectSprinklerFlatLength";
                    connectSprinklerLength = Settings.GetDouble(name, 300d);
                }
                else
                {
                    string name = "StaticSettings.Facility.ConnectSprinklerVerticalLength";
                    connectSprinklerLength = Settings.GetDouble(name, 100d);
                }
                line = node1.Movement.GetLine();
                movePoint = new Point();
                // The split point lies connectSprinklerLength along the run's vector. It is
                // measured forward from the line start S when node1.IsBranchSide reports the
                // reference node, and back from the end E otherwise. The reference is the header
                // for a one-entry list and flexRoutes[1] for longer lists.
                if (flexRoutes.Count == 1)
                {
                    if (node1.IsBranchSide(headerNode))
                    {
                        expandVector = node1.Movement.Vector * connectSprinklerLength;
                        movePoint = line.S + expandVector;
                    }
                    else
                    {
                        expandVector = node1.Movement.Vector * connectSprinklerLength;
                        movePoint = line.E - expandVector;
                    }
                }
                else if (node1.IsBranchSide(flexRoutes[1]))
                {
                    expandVector = node1.Movement.Vector * connectSprinklerLength;
                    movePoint = line.S + expandVector;
                }
                else
                {
                    expandVector = node1.Movement.Vector * connectSprinklerLength;
                    movePoint = line.E - expandVector;
                }
                // DivideNode cuts node1 at movePoint and returns the new joint node. A null result
                // ends the splitting, and the rest of the method uses the list as built so far.
                node3 = DivideNode(node1, movePoint);
                if (node3 == null)
                {
                    break;
                }

                // node4 is the node reached from node3 on the side away from node1. If node4 lies
                // toward the reference node, both new nodes are inserted at the same index before
                // the last entry, so [node1] becomes [node4, node3, node1]. Otherwise they are
                // appended, giving [node1, node3, node4].
                node4 = node3.GetNodeToBranchingNodeOfOtherNodeSide(node1);
                if (flexRoutes.Count == 1)
                {
                    if (node4.IsBranchOrParentSide(headerNode))
                    {
                        index = flexRoutes.Count - 1;
                        flexRoutes.Insert(index, node3);
                        flexRoutes.Insert(index, node4);
                        continue;
                    }
                }
                else if (node4.IsBranchOrParentSide(flexRoutes[1]))
                {
                    index = flexRoutes.Count - 1;
                    flexRoutes.Insert(index, node3);
                    flexRoutes.Insert(index, node4);
                    continue;
                }

                flexRoutes.Add(node3);
                flexRoutes.Add(node4);
            }

            //移動の起点となる配管の中心位置
            Point shrinkCenterPoint = new Point();
            // Scans from the last entry down to index 2 for the first route node. It takes that
            // route's endpoint facing the previous entry: S when the route is on the parent side
            // of it, E otherwise. Indices 0 and 1 are never examined, and if no route is found the
            // point stays default-constructed.
            for (index2 = flexRoutes.Count - 1; index2 > 1; --index2)
            {
                if (flexRoutes[index2].IsRoute())
                {
                    ContainerNode node5 = flexRoutes[index2];
                    line = node5.Movement.GetLine();

                    if (node5.IsParentSide(flexRoutes[index2 - 1]))
                    {
                        shrinkCenterPoint = line.S;
                    }
                    else
                    {
                        shrinkCenterPoint = line.E;
                    }
                    break;
                }
            }

            // headerCenterPoint is the header's origin before its move plus m_vector.
            // Plane.Project then takes shrinkCenterPoint, the head normal and this point to give
            // the common target that the joints between the splits are pulled onto.
            Point headerCenterPoint = headerNode.Movement.OrignPoint + m_vector;
            Point intersectionPoint = ValleLia.Math.Plane.Project(shrinkCenterPoint, sprinklerHeadNormal, headerCenterPoint);
            int index1 = 1;
            // When the first segment runs along the head normal, flexRoutes[1] is translated by
            // (intersectionPoint - its origin) so that it lands on the target. index1 then becomes
            // 2, so the loop below does not move that node a second time.
            if (flexRoutes.Count > 1 && ValleLia.Entities.FacilityItems.Movement.IsParallel(flexRoutes[0].Movement.Vector, sprinklerHeadNormal))
            {
                Point oldPoint = flexRoutes[1].Movement.OrignPoint;
                Point moveVector = intersectionPoint - oldPoint;
                MoveNode(flexRoutes[1], moveVector);
                EdgeMove(flexRoutes[1]);

                index1 = 2;
            }

            // The header node is moved only here. headerCenterPoint was already computed from its
            // origin before this move.
            MoveNode(headerNode, m_vector);
            EdgeMove(headerNode);
            // The bound of count - 3 limits this to the inner joints. For example, with five
            // entries and index1 = 1 only index 1 is visited, and with index1 = 2 or only three
            // entries nothing is. Each non-route entry visited is moved onto intersectionPoint,
            // then DeleteNode is called with flexRoutes[1], the entry, and the entry before it.
            for (index = index1; index < flexRoutes.Count - 3; ++index)
            {
                if (flexRoutes[index].IsRoute() == false)
                {
                    Point oldPoint = flexRoutes[index].Movement.OrignPoint;
                    Point moveVector = intersectionPoint - oldPoint;
                    MoveNode(flexRoutes[index], moveVector);
                    EdgeMove(flexRoutes[index]);
                    DeleteNode(flexRoutes[1], flexRoutes[index], flexRoutes[index - 1]);
                }
            }

            // Every route node, including the ones created by splitting, is flagged
            // RemakeUnconditional. They are then recorded in movedNodes together with the header,
            // and the entity-level caller uses that collection to drop their IDs from its move
            // set.
            foreach (ContainerNode node in flexRoutes)
            {
                node.FlagOr = ContainerNode.WorkFlag.RemakeUnconditional;
            }
            movedNodes.Add(flexRoutes);
            movedNodes.Add(headerNode);

            // Each joint that is not a route is passed to ConnectNode with its parent and first
            // branch, but only when IsConnectRouteNode accepts that pair.
            foreach (ContainerNode node in flexRoutes)
            {
                if (node.IsRoute() == false)
                {
                    if (IsConnectRouteNode(node.Parent, node.get_Branch(0)) == true)
                    {
                        ConnectNode(node, node.Parent, node.get_Branch(0));
                    }
                }
            }

            // The header's chained item on the port facing its node 0 is updated only when
            // IsExtend is true. A ChainedItem filled by Copy gets the direction of route node 0,
            // negated when that route is not on the parent side of the header, and is written back
            // with UpdateChainedItem.
            ContainerNode routeNode = headerNode.GetRouteNode(0);
            short headNodePortNo = (short)headerNode.GetPortNo(headerNode.get_Node(0));
            ValleLia.Entities.FacilityItems.ChainedItem oldChainItem = headerEntity.get_ChainedItem(headNodePortNo);
            if (oldChainItem != null)
            {
                if (oldChainItem.IsExtend() == true)
                {
                    ValleLia.Entities.FacilityItems.ChainedItem chainItem = new ValleLia.Entities.FacilityItems.ChainedItem();
                    chainItem.Copy(oldChainItem);
                    Point vector = routeNode.Movement.Vector;
                    chainItem.Vector = vector;
                    if (!routeNode.IsParentSide(headerNode))
                    {
                        chainItem.Vector *= -1;
                    }
                    headerEntity.UpdateChainedItem(chainItem);
                }
            }
        }

        /// <summary>
        /// Entry point for sprinkler heads in a move set. A head is handled only when it has at
        /// least one linked node and its node 0 entity carries a sprinkler-flex part ID. Heads
        /// whose flex route's far-end node, or any route node other than node 0, is also in the set
        /// are skipped. After all heads are handled, the ID of every node recorded in
        /// nodeCollection is removed from entities, so the collection passed in is changed.
        /// </summary>
        private void MoveSprinklerHead(DbEntities entities, Point m_vector, bool planMode)
        {
            ContainerNodeCollection nodeCollection = new ContainerNodeCollection();
            foreach (DbEntity dbEntity in entities.Values)
            {
                FacilityEntity entity = dbEntity as FacilityEntity;
                if (object.ReferenceEquals(entity, null) == false)
                {
                    if (entity.IsPipe_Sprinkler() == true)
                    {
                        ContainerNode headerNode = this.GetNode(entity.ID);
                        // Heads that have no parent or branch links are left alone.
                        if (headerNode != null && headerNode.ParentNodeCount + headerNode.BranchNodeCount != 0)
                        {
                            List<ContainerNode> flexRouteNodes = new List<ContainerNode>();
                            ContainerNode node = headerNode.get_Node(0);
                            if (node != null)
                            {
                                FacilityEntity primaryEntity = this.FindFacilityEntity(node);
                                if (object.ReferenceEquals(primaryEntity, null) == false && object.ReferenceEquals(primaryEntity.PartsID, null) == false && primaryEntity.PartsID.IsSprinklerFlex() == true)
                                {
                                    // otherNode is the main node at the far end of the flex route,
                                    // never the header itself. For a one-entry route it comes from
                                    // the parent, or from branch 0 if the parent gives nothing.
                                    // For longer routes it comes from the node beyond the first
                                    // entry, or failing that, the node beyond the last entry.
                                    flexRouteNodes = this.GetBendRouteNodes(node);
                                    ContainerNode otherNode = null;
                                    if (flexRouteNodes.Count == 1)
                                    {
                                        if (object.ReferenceEquals(flexRouteNodes[0].Parent, null) == false)
                                        {
                                            if (object.ReferenceEquals(flexRouteNodes[0].Parent.GetMainNode(), headerNode) == false)
                                            {
                                                otherNode = flexRouteNodes[0].Parent.GetMainNode();
                                            }
                                        }
                                        if (object.ReferenceEquals(otherNode, null) == true)
                                        {
                                            if (object.ReferenceEquals(flexRouteNodes[0].get_Branch(0), null) == false)
                                            {
                                                if (object.ReferenceEquals(flexRouteNodes[0].get_Branch(0).GetMainNode(), headerNode) == false)
                                                {
                                                    otherNode = flexRouteNodes[0].get_Branch(0).GetMainNode();
                                                }
                                            }
                                        }
                                    }
                                    else
                                    {
                                        ContainerNode temNode = flexRouteNodes[0].GetNodeToBranchingNodeOfOtherNodeSide(flexRouteNodes[1]);
                                        if (object.ReferenceEquals(temNode, null) == false)
                                        {
                                            if (object.ReferenceEquals(temNode, headerNode) == false)
                                            {
                                                otherNode = temNode.GetMainNode();
                                            }
                                        }

                                        int lastIndex = flexRouteNodes.Count - 2;
                                        int index = flexRouteNodes.Count - 1;
                                        temNode = flexRouteNodes[index].GetNodeToBranchingNodeOfOtherNodeSide(flexRouteNodes[lastIndex]);
                                        if (object.ReferenceEquals(otherNode, null) == true)
                                        {
                                            if (object.ReferenceEquals(temNode, null) == false)
                                            {
                                                if (object.ReferenceEquals(temNode, headerNode) == false)
                                                {
                                                    otherNode = temNode.GetMainNode();
                                                }
                                            }
                                        }
                                    }
                                    // If that far-end node is itself in the move set, this head is
                                    // skipped and goes through no flex reshaping here.
                                    if (object.ReferenceEquals(otherNode, null) == false)
                                    {
                                        if (entities.Contains(otherNode.ID) == true)
                                        {
                                            continue;
                                        }
                                    }
                                    // The same applies when any route node of the flex route,
                                    // apart from the head's own node 0, is in the move set.
                                    bool skip = false;
                                    foreach (ContainerNode subNode in flexRouteNodes)
                                    {
                                        if (object.ReferenceEquals(subNode, node) == false && subNode.IsRoute() == true)
                                        {
                                            if (entities.Contains(subNode.ID) == true)
                                            {
                                                skip = true;
                                                break;
                                            }
                                        }
                                    }
                                    if (skip == true)
                                    {
                                        continue;
                                    }

                                    // The head entity is moved by the negated vector first. The
                                    // node-level overload then moves the header node by +m_vector
                                    // and reshapes the route.
                                    MoveArg moveData = new MoveArg();
                                    Point moveVector = -m_vector;
                                    moveData.MoveVector = moveVector;
                                    entity.Move(moveData);

                                    this.MoveSprinklerHead(headerNode, entity, flexRouteNodes, m_vector, planMode, nodeCollection);
                                }
                            }
                        }
                    }
                }
            }
            // Nodes handled above, including the header, are taken out of the caller's set by ID.
            // Those entities are therefore not processed again by whoever holds the set.
            foreach (ContainerNode node in nodeCollection)
            {
                if (entities.Contains(node.ID) == true)
                {
                    entities.Remove(node.ID);
                }
            }
        }

        /// <summary>
        /// Finds the chained item at each outer end of a node run, together with a centre point for
        /// each. item1 comes from the first usable route entity scanning forward, and item2 from
        /// the first one scanning backward. Both items are reset to null at the start. The centre
        /// points are only written when a matching item is found, so otherwise they keep the
        /// caller's values. A run whose first route entity is tilt-vertical returns with both items
        /// null.
        /// </summary>
        private void GetEdgeRouteChainedItem(DbEntities entities, List<ContainerNode> nodes, bool reverse,
                                     ref ValleLia.Entities.FacilityItems.ChainedItem item1,
                                     ref ValleLia.Entities.FacilityItems.ChainedItem item2, ref Point centerPoint1, ref Point centerPoint2)
        {
            item1 = null;
            item2 = null;
            if (nodes.Count > 0)
            {
                int index = 0;
                while (item1 == null)
                {
                    // Entries with ID 0, non-route entries, entries whose entity is not in the
                    // set, and entries whose chained item turns out null just move the scan
                    // forward.
                    if (nodes[index].ID != 0)
                    {
                        if (nodes[index].IsRoute() == true)
                        {
                            // This tilt-vertical check exists only in the forward scan, and it
                            // ends the whole method at once, so the backward scan never runs.
                            if (ValleLia.Entities.FacilityItems.Movement.IsTiltVertical(nodes[index].Movement.Vector) == true)
                            {
                                return;
                            }
                            FacilityEntity entity = entities.Find(nodes[index].ID) as FacilityEntity;
                            if (object.ReferenceEquals(entity, null) == false)
                            {
                                short portNo;
                                // The port chosen is the one facing outward. If there is an
                                // earlier entry, it is the port toward that entry. If there is
                                // only a later entry, it is the other of ports 1 and 2: a port of
                                // 1 toward the next entry gives 2, and anything else gives 1. A
                                // lone node uses port 2, or port 1 when reverse is true.
                                if (index > 0)
                                {
                                    portNo = (short)nodes[index].GetPortNo(nodes[index - 1]);
                                }
                                else if (index < nodes.Count - 1)
                                {
                                    if ((short)nodes[index].GetPortNo(nodes[index + 1]) != 1)
                                    {
                                        portNo = 1;
                                    }
                                    else
                                    {
                                        portNo = 2;
                                    }
                                }
                                else
                                {
                                    if (reverse == false)
                                    {
                                        portNo = 2;
                                    }
                                    else
                                    {
                                        portNo = 1;
                                    }
                                }

                                item1 = entity.get_ChainedItem(portNo);
                                ContainerNode node1 = nodes[index].GetNodeOfPortNoSide(portNo);
                                if (object.ReferenceEquals(node1, null) == false)
                                {
                                    if (object.ReferenceEquals(item1, null) == false)
                                    {
                                        // When the neighbour on that port is a chip whose entity
                                        // is a Gasket, the item is replaced by a ChainedItem built
                                        // with Copy and shifted along its vector by the gasket
                                        // length. For example, a point P, vector v and gasket
                                        // length 3 become P + 3v.
                                        if (node1.Movement.IsChip() == true)
                                        {
                                            Gasket gasket = this.FindFacilityEntity(node1) as Gasket;
                                            if (object.ReferenceEquals(gasket, null) == false)
                                            {
                                                double gasketLength = gasket.Length;
                                                ValleLia.Entities.FacilityItems.ChainedItem orignChainedItem = new ValleLia.Entities.FacilityItems.ChainedItem();
                                                orignChainedItem.Copy(item1);
                                                Point extendPoint = orignChainedItem.Vector * gasketLength;
                                                orignChainedItem.Point += extendPoint;
                                                item1 = orignChainedItem;
                                            }
                                        }

                                        // At a junction the centre is the item's own point.
                                        // Otherwise the expand origin of the neighbour's main node
                                        // is projected onto the item.
                                        if (node1.GetMainNode().IsJunction() == true)
                                        {
                                            centerPoint1 = item1.Point;
                                        }
                                        else
                                        {
                                            Point orignPoint = this.GetExpandOrignPoint(node1.GetMainNode());
                                            centerPoint1 = orignPoint;
                                            Point pntResult = item1.Project(centerPoint1);
                                            centerPoint1 = pntResult;
                                        }
                                    }
                                }
                                else
                                {
                                    // With no neighbour on that port, the item's own CenterPoint
                                    // is used.
                                    if (object.ReferenceEquals(item1, null) == false)
                                    {
                                        Point cp = item1.CenterPoint;
                                        centerPoint1 = cp;
                                    }
                                }
                            }
                        }
                    }
                    // The forward scan stops once item1 is set or the list runs out. If it runs
                    // out, item1 stays null.
                    ++index;
                    if (index >= nodes.Count)
                    {
                        break;
                    }
                }
            }

            // The backward scan mirrors the forward one. index2 + 2 equals index1 + 1, the entry
            // after the current one, and it stands in the same place as "earlier entry" does in
            // the forward scan. A lone node takes port 1 here, or port 2 when reverse is true, the
            // opposite of the forward choice, so the two ends get different ports.
            int index1 = nodes.Count - 1;
            if (index1 >= 0)
            {
                int index2 = index1 - 1;
                while (item2 == null)
                {
                    if (nodes[index1].ID != 0)
                    {
                        if (nodes[index1].IsRoute() == true)
                        {
                            FacilityEntity entity = entities.Find(nodes[index1].ID) as FacilityEntity;
                            if (object.ReferenceEquals(entity, null) == false)
                            {
                                short portNo;
                                if (index1 < nodes.Count - 1)
                                {
                                    portNo = (short)nodes[index1].GetPortNo(nodes[index2 + 2]);
                                }
                                else if (index1 > 0)
                                {
                                    if ((short)nodes[index1].GetPortNo(nodes[index2]) != 1)
                                    {
                                        portNo = 1;
                                    }
                                    else
                                    {
                                        portNo = 2;
                                    }
                                }
                                else
                                {
                                    if (reverse == false)
                                    {
                                        portNo = 1;
                                    }
                                    else
                                    {
                                        portNo = 2;
                                    }
                                }

                                item2 = entity.get_ChainedItem(portNo);
                                ContainerNode node1 = nodes[index1].GetNodeOfPortNoSide(portNo);
                                if (object.ReferenceEquals(node1, null) == false)
                                {
                                    if (object.ReferenceEquals(item2, null) == false)
                                    {
                                        if (node1.Movement.IsChip() == true)
                                        {
                                            Gasket gasket = this.FindFacilityEntity(node1) as Gasket;
                                            if (object.ReferenceEquals(gasket, null) == false)
                                            {
                                                double gasketLength = gasket.Length;
                                                ValleLia.Entities.FacilityItems.ChainedItem orignChainedItem = new ValleLia.Entities.FacilityItems.ChainedItem();
                                                orignChainedItem.Copy(item2);
                                                Point extendPoint = orignChainedItem.Vector * gasketLength;
                                                orignChainedItem.Point += extendPoint;
                                                item2 = orignChainedItem;
                                            }
                                        }

                                        if (node1.GetMainNode().IsJunction() == true)
                                        {
                                            centerPoint2 = item2.Point;
                                        }
                                        else
                                        {
                                            Point orignPoint = this.GetExpandOrignPoint(node1.GetMainNode());
                                            centerPoint2 = orignPoint;
                                            Point pntResult = item2.Project(centerPoint2);
                                            centerPoint2 = pntResult;
                                        }
                                    }
                                }
                                else
                                {
                                    if (object.ReferenceEquals(item2, null) == false)
                                    {
                                        Point cp = item2.CenterPoint;
                                        centerPoint2 = cp;
                                    }
                                }
                            }
                        }
                    }
                    --index1;
                    --index2;
                    if (index1 < 0)
                    {
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Maps a size to an insert target by testing categories in a fixed order, and the first
        /// match wins. Electrical pipe and cable pipe both map to ElPiping. Vinyl duct maps to
        /// SpiralDuct without any flex check. Any size that matches nothing, refrigerant included
        /// only when IsRefrigerantPipeType is true, falls back to Pipe.
        /// </summary>
        public static InsertTarget GetInsertTarget(Size size, List<ContainerNode> nodes)
        {
            InsertTarget target;
            if (size.IsElRackCategory() == true)        // ラック
            {
                target = InsertTarget.Rack;
            }
            else if (size.IsElDuctCategory() == true)   // ダクト
            {
                target = InsertTarget.ElDuct;
            }
            else if (size.IsElLacewayCategory() == true)// レースウェイ
            {
                target = InsertTarget.ElLaceway;
            }
            else if (size.IsElBusductCategory() == true) // バスダクト
            {
                target = InsertTarget.ElBusduct;
            }
            else if (size.IsElPipeCategory() == true || size.IsElCablePipeCategory() == true)  // 電気配管
            {
                target = InsertTarget.ElPiping;
            }
            else if (size.IsRectDuctCategory() == true) // ダクト
            {
                target = InsertTarget.Duct;
            }
            else if (size.IsSpiralDuctCategory() == true)
            {
                target = InsertTarget.SpiralDuct;
                // Only the first route node in nodes decides the flex variant. The loop breaks
                // after it whether or not it is flexible. A null or empty list keeps SpiralDuct.
                if (nodes != null)
                {
                    if (nodes.Count > 0)
                    {
                        foreach (ContainerNode node in nodes)
                        {
                            if (node.IsRoute() == true)
                            {
                                if (node.Movement.IsShapeFlexible() == true)
                                {
                                    target = InsertTarget.SpiralDuctFlex;
                                }
                                break;
                            }
                        }
                    }
                }
            }
            else if (size.IsVinylDuctCategory() == true)// ダクト
            {
                target = InsertTarget.SpiralDuct;
            }
            else if (size.IsCircleDuctCategory() == true)// ダクト
            {
                target = InsertTarget.CircleDuct;
            }
            else if (size.IsRefrigerantPipeType() == true)// 配管
            {
                target = InsertTarget.RefrigerantPipe;
            }
            else
            {
                target = InsertTarget.Pipe;
            }

            return target;
        }

        /// <summary>
        /// Returns distances along a run at which inserts go: marginS first, then steps of pitch,
        /// then possibly a closing point at length - marginE. It returns null when the two margins
        /// together exceed the length. Example: with length 1000, margins 100 and 100, pitch 300,
        /// minLength 50 and hideAreaE 0, the result is [100, 400, 700, 900].
        /// </summary>
        private List<double> GetInsertDistanceList(double length, double marginS, double marginE, double pitch, double minLength, double hideAreaE)
        {
            if (marginS + marginE > length)
            {
                return null;
            }
            double value;
            List<double> list = new List<double>();
            list.Add(marginS);
            value = marginS;
            // Stepping happens only when pitch is positive and the first step marginS + pitch
            // falls before length - marginE. With pitch 0 the list is marginS plus, at most, the
            // closing point.
            if (pitch > 0)
            {
                double start = marginS + pitch;
                double next = start;
                double end = length - marginE;
                if (start < end)
                {
                    double length2 = length - hideAreaE;
                    // The bound is tested before the next value is assigned, so the last value
                    // added can pass length - hideAreaE. With hideAreaE 400 in the example, the
                    // bound is 600, yet 700 is still added, because 400 passed the test.
                    while (value < length2)
                    {
                        value = next;
                        list.Add(value);
                        next = value + pitch;
                        if (next < end)
                        {
                            continue;
                        }
                        break;
                    }
                }
            }
            // The closing point is added only when the last value is still short of the hidden end
            // zone and the gap left exceeds marginE + minLength. In the first example, 1000 - 700
            // = 300 > 150, so 900 is added. With hideAreaE 400, 700 is not below 600, so nothing
            // is added.
            if (value < length - hideAreaE)
            {
                if (length - value > marginE + minLength)
                {
                    var end = length - marginE;
                    list.Add(end);
                }
            }
            return list;
        }

        /// <summary>
        /// Starts from the interval [0, maxLength] and removes the span each wedge occupies along
        /// vector, measured from basePoint. Each width is centred on the wedge's offset. For
        /// example, a wedge at offset 500 with width 200 cuts out 400 to 600. What remains is the
        /// free space.
        /// </summary>
        private ScalarRanges GetWedgeScalarRanges(ContainerNodeCollection wedges, Point basePoint, Point vector, double maxLength)
        {
            ScalarRanges ranges = new ScalarRanges();
            ranges.Add(0.0, maxLength);
            foreach (ContainerNode node in wedges)
            {
                ValleLia.Entities.FacilityItems.ChainedItem item;
                FacilityEntity entity;
                double centreOffset;
                double halfWidth;
                if (node.ID != 0)
                {
                    entity = this.FindFacilityEntity(node);
                    if (object.ReferenceEquals(entity, null) == false)
                    {
                        // For ordinary fittings, chained item 1 gives the centre and width. A zero
                        // width on a pipe-type size is replaced by the inside size.
                        if (entity.IsBumpHopper() == false && entity.IsCubeCylinderBumpHopper() == false)
                        {
                            item = entity.get_ChainedItem(1);
                            if (object.ReferenceEquals(item, null) == false)
                            {
                                Point point = item.Point - basePoint;
                                double itemOffset = point.ComponentsOfVector(vector);
                                double width = item.Size.Width;
                                if (Calc.IsNearZero(width) && item.Size.IsPipeType())
                                {
                                    width = item.Size.Inside;
                                }
                                double itemHalfWidth = width * 0.5;
                                ranges.RemoveRangeArea(itemOffset - itemHalfWidth, itemHalfWidth + itemOffset);
                                continue;
                            }
                        }
                        else
                        {
                            // Bump-hopper entities are cast directly to DuctJoint, and the cast
                            // throws if one is not a DuctJoint. Their bump chained item supplies
                            // the centre and width instead.
                            DuctJoint joint = (DuctJoint)entity;
                            ValleLia.Entities.FacilityItems.ChainedItem bumpChainItem = joint.GetBumpChainItem();
                            if (object.ReferenceEquals(bumpChainItem, null) == false)
                            {
                                Point point = bumpChainItem.Point - basePoint;
                                centreOffset = point.ComponentsOfVector(vector);
                                double bumpWidth = bumpChainItem.Size.Width;
                                halfWidth = bumpWidth * 0.5;
                                ranges.RemoveRangeArea(centreOffset - halfWidth, halfWidth + centreOffset);
                                continue;
                            }
                        }
                    }
                }
                // This fallback runs when the wedge has ID 0, when no entity is found, or when the
                // chosen chained item is null. It uses the node's own origin as the centre and the
                // width of the entity on its branch route.
                ContainerNode wedgeBranchRouteNode = node.GetWedgeBranchRouteNode();
                if (object.ReferenceEquals(wedgeBranchRouteNode, null) == false)
                {
                    entity = this.FindFacilityEntity(wedgeBranchRouteNode);
                    if (object.ReferenceEquals(entity, null) == false)
                    {
                        Point point = node.Movement.OrignPoint - basePoint;
                        centreOffset = point.ComponentsOfVector(vector);
                        double routeWidth = entity.Size.Width;
                        halfWidth = routeWidth * 0.5;
                        ranges.RemoveRangeArea(centreOffset - halfWidth, halfWidth + centreOffset);
                    }
                }
            }
            return ranges;
        }

        /// <summary>
        /// Returns how much of the far end of a line should be kept free of inserts. It looks at
        /// the insert points already computed for neighbouring lines around the end node. The value
        /// is pitch minus the smallest XY distance from the end node's expand origin to such a
        /// point, counted only when that distance is under pitch. For example, pitch 1000 and a
        /// nearest point 300 away give 700. It returns 0 when no node or neighbour applies.
        /// </summary>
        private double GetInsertHideAreaLength(DbEntities entities, List<ContainerNode> nodes, InsertCreateSettings insertSettings, double pitch, List<List<ContainerNode>> allLineNodes)
        {
            if (object.ReferenceEquals(nodes, null) || nodes.Count == 0)
            {
                return 0;
            }
            ContainerNode node = null;
            // The end node is chosen as follows. For a single route it is branch 0 when
            // IsBaseReverse is set, and the parent otherwise. For longer lists it is the last
            // entry if that entry is not a route, or else the node beyond the last route. It is
            // then reduced to its main node.
            if (nodes.Count == 1)
            {
                if (nodes[0].IsRoute() == true)
                {
                    if (insertSettings.IsBaseReverse == true)
                    {
                        node = nodes[0].get_Branch(0);
                    }
                    else
                    {
                        node = nodes[0].Parent;
                    }
                }
            }
            else
            {
                if (nodes[nodes.Count - 1].IsRoute() == false)
                {
                    node = nodes[nodes.Count - 1];
                }
                else
                {
                    int lastIndex = nodes.Count - 2;
                    int index = nodes.Count - 1;
                    node = nodes[index].GetNodeToBranchingNodeOfOtherNodeSide(nodes[lastIndex]);
                }
            }
            if (object.ReferenceEquals(node, null))
            {
                return 0;
            }
            node = node.GetMainNode();
            Point orignpoint = this.GetExpandOrignPoint(node);
            bool result = false;
            double lengthTmp = pitch;
            // For a wedge, the line holding the wedge's parent route is found in allLineNodes. Its
            // insert points come from GetInsertPoints, and the nearest one under pitch counts.
            if (node.IsWedgeNode() == true)
            {
                ContainerNode parentNode = node.GetWedgeParentRouteNode();
                if (object.ReferenceEquals(parentNode, null))
                {
                    return 0;
                }
                List<ContainerNode> tmpNodes = null;
                foreach (List<ContainerNode> ns in allLineNodes)
                {
                    if (ns.Contains(parentNode) == true)
                    {
                        tmpNodes = ns;
                        break;
                    }
                }
                if (object.ReferenceEquals(tmpNodes, null))
                {
                    return 0;
                }
                PointArray points = this.GetInsertPoints(entities, tmpNodes, insertSettings, allLineNodes, true);
                if (object.ReferenceEquals(points, null) == false)
                {
                    foreach (Point point in points)
                    {
                        double length = point.DistanceXY(orignpoint);
                        if (length < lengthTmp)
                        {
                            lengthTmp = length;
                            result = true;
                        }
                    }
                }
            }
            else
            {
                // For other nodes, each attached route outside this line leads to the line that
                // contains it. The first insert point of that line is used.
                for (int index = 0; index < node.ParentNodeCount + node.BranchNodeCount; ++index)
                {
                    ContainerNode node1 = node.GetRouteNode(index);
                    if (node1 != null)
                    {
                        if (nodes.Contains(node1) == false)
                        {
                            List<ContainerNode> tmpNodes = null;
                            foreach (List<ContainerNode> ns in allLineNodes)
                            {
                                if (ns.Contains(node1) == true)
                                {
                                    tmpNodes = ns;
                                    break;
                                }
                            }
                            if (object.ReferenceEquals(tmpNodes, null) == false)
                            {
                                PointArray points = this.GetInsertPoints(entities, tmpNodes, insertSettings, allLineNodes, true);
                                if (object.ReferenceEquals(points, null) == false)
                                {
                                    if (points.Count > 0)
                                    {
                                        // A neighbouring line is skipped when its first point is
                                        // farther from the end node than its last point. In that
                                        // case its first point is not the one nearest this node.
                                        if (points.Count > 1)
                                        {
                                            Point first = points[0];
                                            Point end = points[points.Count - 1];
                                            if (first.DistanceXY(orignpoint) > end.DistanceXY(orignpoint))
                                            {
                                                continue;
                                            }
                                        }
                                        Point point = points[0];
                                        double length = point.DistanceXY(orignpoint);
                                        if (length < lengthTmp)
                                        {
                                            lengthTmp = length;
                                            result = true;
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }

            if (result)
            {
                return pitch - lengthTmp;
            }
            return 0;
        }

        /// <summary>
        /// Joins copied nodes to existing nodes at the same location, and returns true when at
        /// least one join is made. Only added nodes that are non-null, not routes and have
        /// changeable parts are considered, and their origin must be near the existing node's
        /// origin.
        /// </summary>
        private bool ConnectCopyNodes(List<ContainerNode> connectNodes, List<ContainerNode> addNodes)
        {
            if (object.ReferenceEquals(connectNodes, null) == true || connectNodes.Count == 0)
            {
                return false;
            }
            if (object.ReferenceEquals(addNodes, null) == true || addNodes.Count == 0)
            {
                return false;
            }

            bool result = false;
            ContainerNode addNode;
            ContainerNode tmpNode;
            ContainerNode firstNode;
            Point addNodeOrgin;
            Point firstOrgin;
            for (int configInc = 0; configInc < connectNodes.Count; ++configInc)
            {
                firstNode = connectNodes[configInc];
                for (int addInc = 0; addInc < addNodes.Count; ++addInc)
                {
                    addNode = addNodes[addInc];
                    if (object.ReferenceEquals(addNode, null) == true || addNode.IsRoute() == true || addNode.Movement.CanChangeParts() == false)
                    {
                        continue;
                    }
                    addNodeOrgin = addNode.Movement.OrignPoint;
                    firstOrgin = firstNode.Movement.OrignPoint;
                    if (firstOrgin.IsNear(addNodeOrgin) == false)
                    {
                        continue;
                    }

                    // When the existing node sits on a wedge parent route, an added node with
                    // exactly one link is attached as a new branch of that route. Either way, the
                    // pair gets no further handling.
                    ContainerNode tmpRoute = firstNode.GetWedgeParentRouteNode();
                    if (object.ReferenceEquals(tmpRoute, null) == false)
                    {
                        if (addNode.ParentNodeCount + addNode.BranchNodeCount == 1)
                        {
                            tmpRoute.AddBranch(addNode);
                            result = true;
                        }
                        continue;
                    }

                    // An existing node with exactly one link is not merged.
                    if (firstNode.ParentNodeCount + firstNode.BranchNodeCount == 1)
                    {
                        continue;
                    }

                    // UnionNode returns the surviving node. The linkage of whichever of the two
                    // did not survive is cleared.
                    tmpNode = UnionNode(firstNode, addNode);
                    if (object.ReferenceEquals(tmpNode, null) == false)
                    {
                        if (object.ReferenceEquals(tmpNode, firstNode))
                        {
                            addNode.LinkageClear();
                        }
                        else
                        {
                            firstNode.LinkageClear();
                        }
                        result = true;
                    }
                }
            }
            return result;
        }
        /// <summary>
        /// Copies each node in copyNodes that is not yet a key in dictionary. Each copy is added to
        /// newNodes, flagged RemakeSingle and given a cleared single ID. When an entity exists
        /// under the copy's ID, a new entity is made from it and linked to the copy. The returned
        /// collection holds only these new part entities. All three arguments must be non-null and
        /// copyNodes non-empty, or an empty collection is returned.
        /// </summary>
        private ValleLia.Databases.DbEntities PartCopy(Dictionary<ContainerNode, ContainerNode> dictionary, List<ContainerNode> copyNodes, List<ContainerNode> newNodes)
        {
            ValleLia.Databases.DbEntities entities = new ValleLia.Databases.DbEntities();
            if (dictionary == null || copyNodes == null || copyNodes.Count == 0 || newNodes == null)
            {
                return entities;
            }
            foreach (ContainerNode node in copyNodes)
            {
                // The dictionary maps each source node to its copy, so a node listed twice, or one
                // copied earlier, is not copied again.
                if (dictionary.ContainsKey(node) == false)
                {
                    ContainerNode childNode = new ContainerNode(node);
                    newNodes.Add(childNode);
                    childNode.FlagOr = ContainerNode.WorkFlag.RemakeSingle;
                    childNode.ClearSingleID();

                    ValleLia.Databases.DbEntity entity = this.FindEntity(childNode.ID);
                    if (object.ReferenceEquals(entity, null) == false)
                    {
                        ValleLia.Databases.DbEntity tmpEntity = this.CreateEntity(entity);
                        entities.Add(tmpEntity);
                        childNode.ID = tmpEntity.ID;
                    }

                    dictionary.Add(node, childNode);
                }
            }

            // New entities are grouped by their nonzero group ID. For each group, the group entity
            // is copied and every member that is an Entity gets the new copy's ID. A group whose
            // copy cannot be created leaves its members' group IDs as they were.
            Dictionary<uint, ValleLia.Databases.DbEntities> dic = new Dictionary<uint, ValleLia.Databases.DbEntities>();

            foreach (ValleLia.Databases.DbEntity entity in entities.Values)
            {
                uint groupId = entity.GetGroupID();
                if (groupId != 0)
                {
                    if (dic.ContainsKey(groupId) == true)
                    {
                        dic[groupId].Add(entity);
                    }
                    else
                    {
                        ValleLia.Databases.DbEntities dbEntities = new ValleLia.Databases.DbEntities();
                        dbEntities.Add(entity);
                        dic.Add(groupId, dbEntities);
                    }
                }
            }

            foreach (uint groupId in dic.Keys)
            {
                ValleLia.Databases.DbEntity entity = this.CreateEntity(this.FindEntity(groupId));
                if (object.ReferenceEquals(entity, null) == false)
                {
                    foreach (ValleLia.Databases.DbEntity subEntity in dic[groupId].Values)
                    {
                        Entity e = subEntity as Entity;
                        if (object.ReferenceEquals(e, null) == false)
                        {
                            e.GroupID = entity.ID;
                        }
                    }
                }
            }
            return entities;
        }
    }
}
