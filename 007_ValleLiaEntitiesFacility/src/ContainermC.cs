/*
 * Groups container nodes into selection sets and prepares nodes where a route meets an existing or
 * new part in a facility network of nodes, routes and chained items. Every MakeSelectionNodes
 * overload gathers IDs and passes them to the ID-based version, which uses CollectingConnection to
 * build SelectionNodes groups. IsBoundaryStraight and JunctionNodeToSoptNode then examine or
 * adjust the boundaries of one group. CreateNodeToConnect and CreateNodeToNew choose or create the
 * node for a connection point and return the node, chained-item number and direction through ref
 * parameters, appending each node they settle on to nodelist. NonDisplayPipeDelete and
 * NonPipeNotchDelete remove runs of intermediate nodes, moving the container's root Nodes
 * reference when they delete it. Nodes are marked for later rebuilding by setting WorkFlag values
 * on them.
 */
using System;
using System.Collections.Generic;
using static ValleLia.Application;
using ValleLia.Databases;
using ValleLia.Entities.FacilityItems;
using ValleLia.Math;
using ValleLia.Tools;

namespace ValleLia.Entities.Facility
{
    public partial class Container : SystemEntity, IMove, IFireCompartmentRoute
    {
        /// <summary>
        /// Returns true when one straight run through a boundary node has that boundary and a later
        /// boundary of the same group in its interior. Example: if GetStraight gives [A, B1, C, B2,
        /// D] for a route node next to boundary B1, trimming the ends leaves [B1, C, B2], which
        /// holds both B1 and B2, so the result is true. A null group, or a group with no boundaries
        /// or no selections, gives false.
        /// </summary>
        private bool IsBoundaryStraight(SelectionNodes group)
        {
            if (group != null && group.BoundaryCount > 0 && group.SelectionCount > 0)
            {
                for (var boundaryIndex = 0; boundaryIndex < group.BoundaryCount; boundaryIndex++)
                {
                    // Wedge boundaries are not tested as the start of a run, but a later boundary
                    // can still be matched as the second node.
                    if (group.get_Boundary(boundaryIndex).IsWedgeNode())
                    {
                        continue;
                    }

                    var entity = FindFacilityEntity(group.get_Boundary(boundaryIndex));
                    // Boundaries whose facility entity is a pipe cell are skipped the same way.
                    if (entity != null && entity.IsPipe_Cell())
                    {
                        continue;
                    }

                    // Walks every neighbour of the boundary: parent connections first, then branch
                    // connections, all reached through GetRouteNode.
                    for (var routeIndex = 0;
                         routeIndex < group.get_Boundary(boundaryIndex).ParentNodeCount +
                         group.get_Boundary(boundaryIndex).BranchNodeCount;
                         routeIndex++)
                    {
                        var routeNode = group.get_Boundary(boundaryIndex).GetRouteNode(routeIndex);
                        // Only neighbours inside the group's selection count, so a run leaving the
                        // selection is ignored.
                        if (routeNode == null || !group.ContainsSelection(routeNode))
                        {
                            continue;
                        }

                        var nodesList = routeNode.GetStraight();
                        // A run of two nodes or fewer has no interior once its ends are dropped,
                        // so it cannot hold two boundaries.
                        if (nodesList == null || nodesList.Count <= 2)
                        {
                            continue;
                        }

                        // Dropping both ends means that only boundaries strictly inside the run
                        // count.
                        nodesList.RemoveAt(0);
                        nodesList.RemoveAt(nodesList.Count - 1);
                        if (!nodesList.Contains(group.get_Boundary(boundaryIndex)))
                        {
                            continue;
                        }

                        // Searching only from boundaryIndex + 1 checks each pair of boundaries
                        // once.
                        for (var otherIndex = boundaryIndex + 1; otherIndex < group.BoundaryCount; otherIndex++)
                        {
                            if (nodesList.Contains(group.get_Boundary(otherIndex)))
                            {
                                GC.KeepAlive(this);
                                return true;
                            }
                        }
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Splits the given IDs into connected groups, taking the first remaining ID as the seed of
        /// each group. The loop ends only when ids is empty. The null-node case removes its ID
        /// here, and in every other case the loop moves forward only through what
        /// CollectingConnection takes out of ids. Groups with no selection are dropped. A group is
        /// also dropped when flag bit 4096 is set and one of its boundaries is a wedge, and in that
        /// case all its non-None nodes are marked Remake instead.
        /// </summary>
        private List<SelectionNodes> MakeSelectionNodes(UInt32Collection ids, short flag, Math.Point moveVector)
        {
            var nodesList = new List<SelectionNodes>();

            ContainerNodeDictionary allNodesDictionary = GetAllNodesDictionary();
            while (ids.Count > 0)
            {
                uint id = 0;
                // The enumerator only reads the first element, and the using block releases it
                // before ids is changed further on.
                using (var enumerator = ids.GetEnumerator())
                {
                    if (enumerator.MoveNext())
                    {
                        id = enumerator.Current;
                    }
                }

                var selectionNodes = new SelectionNodes();
                ContainerNode containerNode = allNodesDictionary[id];
                if (containerNode != null)
                {
                    CollectingConnection(containerNode, ids, selectionNodes, flag, moveVector);

                    if (selectionNodes != null)
                    {
                        if (selectionNodes.SelectionCount > 0)
                        {
                            var hasWedge = false;
                            // Boundary conversion runs only when bit 4096 of flag is set and the
                            // group has boundaries.
                            if ((flag & 4096) != 0 && 0 < selectionNodes.BoundaryCount)
                            {
                                for (var index = 0; index < selectionNodes.BoundaryCount; index++)
                                {
                                    var boundary = selectionNodes.get_Boundary(index);
                                    // Route boundaries are left as they are.
                                    if (boundary.Movement.IsRoute())
                                    {
                                        continue;
                                    }

                                    // A wedge that is not a duct node marks the whole group for
                                    // rebuilding. A boundary that can change parts but cannot turn
                                    // is turned into a junction with part "J", the shape
                                    // JunctionNodeToSoptNode treats as already a junction.
                                    if (IsWedgeNode(boundary) && !IsDuctNode(boundary, null))
                                    {
                                        hasWedge = true;
                                    }
                                    else if (boundary.Movement.CanChangeParts() && !boundary.Movement.CanTurn())
                                    {
                                        SetMovement(boundary, "Junction");
                                        var str = "J";
                                        boundary.Movement.Set(str);
                                    }
                                }

                                // A group with a wedge is never added to the result. Its boundary
                                // and selection nodes are flagged Remake so that they are rebuilt
                                // later, and continue moves on to the next seed ID.
                                if (hasWedge)
                                {
                                    for (var index = 0; index < selectionNodes.BoundaryCount; index++)
                                    {
                                        if (!selectionNodes.get_Boundary(index).IsNone())
                                        {
                                            selectionNodes.get_Boundary(index).Flag = ContainerNode.WorkFlag.Remake;
                                        }
                                    }

                                    for (var index = 0; index < selectionNodes.SelectionCount; index++)
                                    {
                                        if (!selectionNodes.get_Selection(index).IsNone())
                                        {
                                            selectionNodes.get_Selection(index).Flag = ContainerNode.WorkFlag.Remake;
                                        }
                                    }

                                    continue;
                                }
                            }

                            nodesList.Add(selectionNodes);
                        }
                    }
                }
                else
                {
                    ids.Remove(id);
                }
            }

            GC.KeepAlive(this);
            return nodesList;
        }

        /// <summary>
        /// Collects the ID of every entity in ents and groups them with the given flag and move
        /// vector. An empty ents gives an empty ID list, so the result is an empty list.
        /// </summary>
        private List<SelectionNodes> MakeSelectionNodes(DbEntities ents, short flag, Math.Point moveVector)
        {
            var uInt32Collection = new UInt32Collection();
            var enumerator = ents.Values.GetEnumerator();
            if (enumerator.MoveNext())
            {
                do
                {
                    var dbEntity = enumerator.Current;

                    uInt32Collection.Add(dbEntity.ID);
                } while (enumerator.MoveNext());
            }

            GC.KeepAlive(this);
            return MakeSelectionNodes(uInt32Collection, flag, moveVector);
        }

        /// <summary>
        /// Collects the node IDs and groups them with flag 272 and an empty move vector. These are
        /// the same arguments the DbEntities overload without a flag uses.
        /// </summary>
        private List<SelectionNodes> MakeSelectionNodes(List<ContainerNode> nodes)
        {
            var uInt32Collection = new UInt32Collection();
            var enumerator = nodes.GetEnumerator();
            if (enumerator.MoveNext())
            {
                do
                {
                    var containerNode = enumerator.Current;

                    uInt32Collection.Add(containerNode.ID);
                } while (enumerator.MoveNext());
            }

            var point = Math.Point.Empty;
            var containerNodes = MakeSelectionNodes(uInt32Collection, 272, point);

            GC.KeepAlive(this);
            return containerNodes;
        }

        private List<SelectionNodes> MakeSelectionNodes(DbEntities ents)
        {
            var point = Math.Point.Empty;
            var containerNodes = MakeSelectionNodes(ents, 272, point);

            GC.KeepAlive(this);
            return containerNodes;
        }

        /// <summary>
        /// Turns boundaries that cannot change parts back into "Spot" movements when their facility
        /// entity allows it. The entity needs a non-empty PartsShapeType other than "J", must not
        /// be on a remake move around a route node, and must match a chained item. It must also
        /// have the part system data value "Spot". Such a boundary gets the Spot movement and its
        /// part is set back to that shape type.
        /// </summary>
        private void JunctionNodeToSoptNode(SelectionNodes group)
        {
            var index = 0;
            if (0 < group.BoundaryCount)
            {
                do
                {
                    if (!group.get_Boundary(index).Movement.CanChangeParts())
                    {
                        var facilityEntity = FindFacilityEntity(group.get_Boundary(index));
                        if (facilityEntity != null)
                        {
                            var partsShapeType = facilityEntity.PartsShapeType;
                            if (!string.IsNullOrEmpty(partsShapeType) && !(partsShapeType == "J") &&
                                !group.get_Boundary(index).IsOnRemakeMove_AroundRouteNode() && IsMatchChainedItem(
                                    group.get_Boundary(index), facilityEntity))
                            {
                                var str = "Spot";
                                if (facilityEntity.get_PartsSystemData("動作タイプ") == str)
                                {
                                    str = "Spot";
                                    SetMovement(group.get_Boundary(index), str);
                                    group.get_Boundary(index).Movement.Set(partsShapeType);
                                }
                            }
                        }
                    }

                    index += 1;
                } while (index < group.BoundaryCount);
            }

            GC.KeepAlive(this);
        }

        /// <summary>
        /// Builds temporary route entities from a node's entity and returns them. Work runs only
        /// when the entity has chained items and not all of them are connected. Each chained item
        /// whose ConnectEnd is set gets a route node added to it, and that route node's WorkID is
        /// set to the entity's ID. Each such route node gets a route entity, a rebuilt joint on the
        /// main node at its far side, and the RemakeDelete flag. If no facility entity is found or
        /// node is null, an empty collection comes back.
        /// </summary>
        private DbEntities AddTemporaryRouteEntities(ContainerNode node)
        {
            var created = false;

            var dbEntities = new DbEntities();
            var facilityEntity = FindFacilityEntity(node);
            if (facilityEntity != null && node != null)
            {
                PartsSubSet partsSubSet = null;
                if (facilityEntity.ChainedItems != null && facilityEntity.ChainedItems.Count > 0 &&
                    !facilityEntity.ChainedItems.IsAllConnect())
                {
                    // Chained items are numbered from 1, so the loop runs 1..Count inclusive.
                    for (var chainIndex = 1; chainIndex < facilityEntity.ChainedItems.Count + 1; chainIndex++)
                    {
                        var chainedItem = facilityEntity.get_ChainedItem((short)chainIndex);
                        if (chainedItem != null && chainedItem.ConnectEnd)
                        {
                            var routeNode = AddRouteNode_ChainedItem(node, chainedItem);
                            routeNode.WorkID = facilityEntity.ID;
                            // The subset found for the previous chained item is passed in again as
                            // the starting value for the next lookup.
                            partsSubSet = FindPartsSubSet(node, partsSubSet);
                            var routeEntity = CreateMvRoute(routeNode, partsSubSet, null, ref created);
                            var mainNode = routeNode.GetMainNodeOfOtherMainNodeSide(node);
                            if (mainNode != null)
                            {
                                CreateJoint(mainNode, null, 0u, null);
                                mainNode.ClearWorkData();
                            }

                            routeNode.ClearWorkData();
                            routeNode.FlagOr = ContainerNode.WorkFlag.RemakeDelete;
                            if (routeEntity != null)
                            {
                                dbEntities.Add(routeEntity);
                            }
                        }
                    }

                    // Keeps the node's vector before the joint is rebuilt, so the direction can be
                    // checked afterwards.
                    var vector = node.Movement.Vector;
                    CreateJoint(node, null, 0u, null);
                    // If CreateJoint left the node's vector non-parallel or pointing backwards
                    // (valvavan product not above zero), the reverse flag is toggled and the joint
                    // rebuilt.
                    if (!node.Movement.Vector.IsParallel(vector) ||
                        node.Movement.Vector.ComponentsOfVector(vector) <= 0d)
                    {
                        node.Movement.Set(!node.Movement.ReverseFlag);
                        CreateJoint(node, null, 0u, null);
                    }
                }

                // The node's work data is cleared whether or not any chained item was processed.
                node.ClearWorkData();
                GC.KeepAlive(this);
                return dbEntities;
            }

            return dbEntities;
        }

        /// <summary>
        /// Finds or creates the node that a new connection at point should attach to, starting from
        /// node. It updates node, entity and chainNo (the chained-item number on the entity) and
        /// sets way. Nodes that can be divided are split, moved onto a neighbour, or given a notch
        /// node. Nodes that can change parts have a chained item picked or created on entity. Any
        /// other node gets a chained item through a neck or a direct search. node comes back null
        /// when the target reached cannot change parts. Otherwise the final node is marked
        /// RemakeUnconditional.
        /// </summary>
        private void CreateNodeToConnect(ref ContainerNode node, ref FacilityEntity entity, Math.Point point,
            Math.Point vector, bool notchflag, bool flexibleMode, FacilityCommonAttribute commonAttribute,
            List<ContainerNode> nodelist, ref short chainNo, ref bool way)
        {
            if (node.Movement.CanDivide())
            {
                var nodeLine = node.Movement.GetLine();
                // A zero-length line changes the rules used to decide whether the point snaps to a
                // neighbour.
                var isZeroLength = Calc.IsNearZero(nodeLine.Length());
                // chainNo 0 means no chained item has been chosen yet, so the point itself decides
                // where the connection goes.
                if (chainNo == 0)
                {
                    var dividePoint = node.Movement.GetOnLinePoint(point);
                    var line = node.Movement.GetLine();
                    Math.Point lineVector = line.Vector;
                    // For a line that is not vertical, and a vector that has a horizontal part, a
                    // line flatter than the TiltMax setting (default 2) gets the divide point from
                    // an XY-only projection. This keeps the height of the point from shifting the
                    // split along the line.
                    if (!Calc.IsNearZero(lineVector.LengthXY()) && !Calc.IsNearZero(vector.LengthXY()))
                    {
                        var key = "StaticSettings.Facility.TiltMax";
                        var tiltMax = Settings.GetDouble(key, 2d);
                        Math.Point tiltVector = line.Vector;
                        if (tiltVector.Tilt() < tiltMax)
                        {
                            var ratio = line.GetProjectInterpolaterXY(point);
                            dividePoint = line.Lerp(ratio);
                        }
                    }

                    var isOnLine = node.Movement.IsOnLine(dividePoint);

                    // The point snaps to the parent in two cases. In the first it lies on the
                    // lower end, and the line has length or the parent has exactly one connection.
                    // In the second it lies off the line, the parent has exactly one connection,
                    // and the start is nearer than the end.
                    var toParent = false;
                    if (node.Parent != null)
                    {
                        var parent = node.Parent;
                        if (node.Movement.IsOnLowerPoint(dividePoint) &&
                            (!isZeroLength || parent.ParentNodeCount + parent.BranchNodeCount == 1))
                        {
                            toParent = true;
                        }
                        else if (!isOnLine && parent.ParentNodeCount + parent.BranchNodeCount == 1)
                        {
                            Math.Point toStart = node.Movement.GetLine().S - dividePoint;
                            Math.Point toEnd = node.Movement.GetLine().E - dividePoint;
                            toParent = toStart.Length() < toEnd.Length();
                        }
                    }

                    // Branch snapping mirrors the parent rule, using the upper end, and is tried
                    // only when the point did not already snap to the parent. Off the line it
                    // snaps when the end is nearer than the start.
                    var toBranch = false;
                    if (!toParent && node.get_Branch(0) != null)
                    {
                        var branch = node.get_Branch(0);
                        if (node.Movement.IsOnUpperPoint(dividePoint) &&
                            (!isZeroLength || branch.ParentNodeCount + branch.BranchNodeCount == 1))
                        {
                            toBranch = true;
                        }
                        else if (!isOnLine && branch.ParentNodeCount + branch.BranchNodeCount == 1)
                        {
                            Math.Point toStart = node.Movement.GetLine().S - dividePoint;
                            Math.Point toEnd = node.Movement.GetLine().E - dividePoint;
                            toBranch = toStart.Length() > toEnd.Length();
                        }
                    }

                    if (toParent)
                    {
                        // With notchflag set and a cut-length parent, a new node is branched off
                        // at the divide point instead of moving onto the parent.
                        if (IsCutLengthNode(Database, node.Parent) && notchflag)
                        {
                            var baseNode = node;
                            node = CreateNode(baseNode.PurposeID, baseNode.PartsSubSetID, dividePoint);
                            nodelist.Add(node);
                            baseNode.AddBranch(node);
                        }
                        else
                        {
                            // When a zero-length node is left for its parent, the main node on the
                            // branch side is forced to rebuild.
                            if (isZeroLength && node.get_Branch(0) != null)
                            {
                                var branchMainNode = node.get_Branch(0).GetMainNode();
                                if (branchMainNode != null)
                                {
                                    branchMainNode.FlagOr = ContainerNode.WorkFlag.RemakeUnconditional;
                                }
                            }

                            node = node.Parent.GetMainNode();
                            node = NonDisplayPipeDelete(node, vector, false, ref entity, ref chainNo);
                            nodelist.Add(node);
                            // A chainNo of 0 or less after the hidden-pipe removal means no
                            // chained item was found, so the reverse flag is cleared using the
                            // opposite vector.
                            if (chainNo <= 0)
                            {
                                ClearReverseFlagByAddRoute(node, entity, -vector, CurrentViewport);
                            }
                        }
                    }
                    else if (toBranch)
                    {
                        if (IsCutLengthNode(Database, node.get_Branch(0)) && notchflag)
                        {
                            var baseNode = node;
                            node = CreateNode(baseNode.PurposeID, baseNode.PartsSubSetID, dividePoint);
                            nodelist.Add(node);
                            baseNode.AddBranch(node);
                        }
                        else
                        {
                            if (isZeroLength && node.Parent != null)
                            {
                                var parentMainNode = node.Parent.GetMainNode();
                                if (parentMainNode != null)
                                {
                                    parentMainNode.FlagOr = ContainerNode.WorkFlag.RemakeUnconditional;
                                }
                            }

                            node = node.get_Branch(0).GetMainNode();
                            node = NonDisplayPipeDelete(node, vector, false, ref entity, ref chainNo);
                            nodelist.Add(node);
                            if (chainNo <= 0)
                            {
                                ClearReverseFlagByAddRoute(node, entity, -vector, CurrentViewport);
                            }
                        }
                    }
                    else if (notchflag)
                    {
                        var baseNode = node;
                        node = CreateNode(baseNode.PurposeID, baseNode.PartsSubSetID, dividePoint);
                        nodelist.Add(node);
                        baseNode.AddBranch(node);
                    }
                    else
                    {
                        // Without notchflag the line is split at the divide point. A null result
                        // returns at once, leaving node null and skipping the flags below.
                        node = DivideNode(node, dividePoint);
                        if (node == null)
                        {
                            return;
                        }

                        nodelist.Add(node);
                    }
                }
                else if (chainNo == 1 && node.Parent != null)
                {
                    ContainerNode containerNode;
                    if (isZeroLength && node.get_Branch(0) != null)
                    {
                        containerNode = node.get_Branch(0).GetMainNode();
                        if (containerNode != null)
                        {
                            containerNode.FlagOr = ContainerNode.WorkFlag.RemakeUnconditional;
                        }
                    }

                    containerNode = node;
                    var portNo = (short)containerNode.Parent.GetPortNo(containerNode);
                    containerNode = node.Parent.GetMainNode();
                    node = containerNode;
                    // In flexible mode the direction is taken from the target node instead of the
                    // one passed in.
                    if (flexibleMode)
                    {
                        vector = containerNode.Movement.Vector;
                    }

                    // chainNo is reset so that NonDisplayPipeDelete can report the port it finds.
                    // In flexible mode the saved port is used when it reports none.
                    chainNo = 0;
                    containerNode = NonDisplayPipeDelete(node, vector, false, ref entity, ref chainNo);
                    node = containerNode;
                    nodelist.Add(containerNode);
                    if (flexibleMode && chainNo == 0)
                    {
                        chainNo = portNo;
                    }
                }
                else if (node.BranchNodeCount > 0)
                {
                    ContainerNode containerNode;
                    if (isZeroLength && node.Parent != null)
                    {
                        containerNode = node.Parent.GetMainNode();
                        if (containerNode != null)
                        {
                            containerNode.FlagOr = ContainerNode.WorkFlag.RemakeUnconditional;
                        }
                    }

                    containerNode = node;
                    var portNo = (short)containerNode.get_Branch(0).GetPortNo(containerNode);
                    containerNode = node.get_Branch(0).GetMainNode();
                    node = containerNode;
                    if (flexibleMode)
                    {
                        vector = containerNode.Movement.Vector;
                    }

                    chainNo = 0;
                    containerNode = NonDisplayPipeDelete(node, vector, false, ref entity, ref chainNo);
                    node = containerNode;
                    nodelist.Add(containerNode);
                    if (flexibleMode && chainNo == 0)
                    {
                        chainNo = portNo;
                    }
                }

                // A target that cannot change parts cannot take the connection. node comes back
                // null and the final RemakeUnconditional flag is not set.
                if (!node.Movement.CanChangeParts())
                {
                    node = null;
                    GC.KeepAlive(this);
                    return;
                }

                // way is true when the chosen node has a parent.
                way = node.Parent != null ? true : false;
            }
            else if (node.Movement.CanChangeParts())
            {
                // The chained item is looked up or marked unless chainNo is negative and the
                // entity can extend its chained items. In that case a new chained item is found or
                // created from the point and vector.
                if (chainNo >= 0 || !entity.CanExtendChainedItem())
                {
                    var currentNo = chainNo;
                    if (currentNo > 0)
                    {
                        // A positive chainNo names the chained item directly, and only its
                        // connect-end mark is cleared.
                        entity.SetConnectEnd(currentNo, false);
                    }
                    else
                    {
                        chainNo = 0;
                        var chainNos = entity.ChainedItems.FindVectors(vector);
                        if (chainNos == null || chainNos.Count == 0)
                        {
                            chainNo = 0;
                        }
                        else if (chainNos.Count == 1)
                        {
                            chainNo = chainNos[0];
                        }
                        else
                        {
                            // Among several chained items facing the vector, the one whose
                            // projection of point lies nearest wins. Example: for items [2, 4] at
                            // distances 5 and 3, chainNo becomes 4.
                            var firstNo = chainNos[0];
                            chainNo = firstNo;
                            var firstPoint = entity.get_ChainedItem(firstNo).Project(point);
                            var minDistance = firstPoint.Distance(point);
                            for (var index = 1; index < chainNos.Count; index++)
                            {
                                var projected = entity.get_ChainedItem(chainNos[index]).Project(point);
                                var distance = projected.Distance(point);
                                if (distance < minDistance)
                                {
                                    minDistance = distance;
                                    chainNo = chainNos[index];
                                }
                            }
                        }

                        // When no chained item matches, the node is flagged to rebuild its shape
                        // and its reverse flag is cleared against the opposite vector.
                        if (chainNo <= 0)
                        {
                            node.FlagOr = ContainerNode.WorkFlag.RemakeShape;
                            ClearReverseFlagByAddRoute(node, entity, -vector, CurrentViewport);
                        }
                    }
                }
                else
                {
                    chainNo = entity.FindAndCreateChainedItem(point, vector);
                }

                // A half-flange node hands the connection to its main node, which is flagged to
                // rebuild its shape.
                if (node.IsHalfFlangeNode())
                {
                    node.Flag = ContainerNode.WorkFlag.None;
                    var mainNode = node.GetMainNode();
                    node = mainNode;
                    mainNode.FlagOr = ContainerNode.WorkFlag.RemakeShape;
                }

                nodelist.Add(node);
                // A root node gets way true only when the chosen chained item is not the entity's
                // direction item. A direction item number of 0 is treated as 1. Example: direction
                // 0 and chainNo 2 give way true.
                if (node.Parent == null)
                {
                    way = false;
                    if (entity != null && chainNo != 0)
                    {
                        var directionChainedItemNo = entity.GetDirectionChainedItemNo(CurrentViewport);
                        if (directionChainedItemNo == 0)
                        {
                            directionChainedItemNo = 1;
                        }

                        if (chainNo != directionChainedItemNo)
                        {
                            way = true;
                        }
                    }
                }
                else
                {
                    way = true;
                }
            }
            else
            {
                nodelist.Add(node);
                var currentNo = chainNo;
                if (currentNo > 0)
                {
                    entity.SetConnectEnd(currentNo, false);
                }
                else
                {
                    chainNo = 0;
                    ChainedItem neckChainedItem = null;
                    // The node added just before this one is used to look for a neck chained item.
                    // A non-route node is replaced by its first route node for that lookup.
                    if (nodelist.Count > 1)
                    {
                        var previousNode = nodelist[nodelist.Count - 2];
                        if (!previousNode.IsRoute())
                        {
                            previousNode = previousNode.GetRouteNode(0);
                        }

                        if (previousNode != null)
                        {
                            neckChainedItem = GetNeckChainedItem(previousNode, null);
                            var chamber = entity as Chamber;
                            // For a Chamber, the neck item's vector is reversed, and its rectangle
                            // is used to find or create the matching chained item on the chamber.
                            if (neckChainedItem != null && chamber != null)
                            {
                                neckChainedItem.Vector.op_MultiplicationAssignment(-1d);
                                var rectangle = neckChainedItem.GetRectangle(true);
                                chainNo = chamber.FindAndCreateChainedItemByNeck(rectangle);
                            }
                        }
                    }

                    // The plain point-and-vector search runs only when no neck item was found. If
                    // a neck item exists but the entity is not a Chamber, chainNo stays 0.
                    if (chainNo == 0 && neckChainedItem == null)
                    {
                        chainNo = entity.FindAndCreateChainedItem(point, vector);
                    }
                }
            }

            // Every path that reaches here flags the final node for an unconditional rebuild.
            node.FlagOr = ContainerNode.WorkFlag.RemakeUnconditional;
            GC.KeepAlive(this);
        }

        /// <summary>
        /// Follows the node list from GetNodes_NonDisplayPipeDelete and uses the facility entities
        /// at index 1 and at the target index. When both exist, it reports the target's port toward
        /// the node before it and the target's entity. With findOnly it returns the target without
        /// changing anything. Otherwise it removes the run of nodes before the target and returns
        /// the target. With fewer than three nodes, or a missing entity, the node passed in is
        /// returned.
        /// </summary>
        private ContainerNode NonDisplayPipeDelete(ContainerNode node, Math.Point vector, bool notchOnly, bool findOnly,
            ref FacilityEntity inoutEntity, ref short inoutNo)
        {
            List<ContainerNode> nodesToRouteNodeOfOtherNode = GetNodes_NonDisplayPipeDelete(node, vector, notchOnly);
            if (nodesToRouteNodeOfOtherNode != null && nodesToRouteNodeOfOtherNode.Count >= 3)
            {
                var facilityEntity = FindFacilityEntity(nodesToRouteNodeOfOtherNode[1]);
                var targetIndex = 2;
                // The list holds at least three nodes here, so index 2 is always present; index 3
                // is tried when index 2 has no entity.
                var entity = FindFacilityEntity(nodesToRouteNodeOfOtherNode[2]);
                if (entity == null && nodesToRouteNodeOfOtherNode.Count > 3)
                {
                    targetIndex = 3;
                    entity = FindFacilityEntity(nodesToRouteNodeOfOtherNode[3]);
                }

                if (facilityEntity != null && entity != null)
                {
                    // The port is read on the target node, looking back at the node just before it
                    // in the list.
                    inoutNo = (short)nodesToRouteNodeOfOtherNode[targetIndex]
                        .GetPortNo(nodesToRouteNodeOfOtherNode[targetIndex - 1]);
                    inoutEntity = entity;
                    var item = nodesToRouteNodeOfOtherNode[targetIndex];
                    if (findOnly)
                    {
                        GC.KeepAlive(this);
                        return item;
                    }

                    // A target with fewer than three connections takes on the air and flow volume
                    // inputs of the entity at index 1.
                    if (item.ParentNodeCount + item.BranchNodeCount < 3)
                    {
                        entity.AirVolumeInput = facilityEntity.AirVolumeInput;
                        entity.FlowVolumeInput = facilityEntity.FlowVolumeInput;
                    }

                    DeleteSingleLine(nodesToRouteNodeOfOtherNode, true);
                    // Trims the list so that only the nodes before the target stay. Example: with
                    // a count of 5 and targetIndex 3, entries are removed until the count is 3,
                    // leaving indices 0 to 2.
                    if (nodesToRouteNodeOfOtherNode.Count - 1 >= targetIndex)
                    {
                        do
                        {
                            nodesToRouteNodeOfOtherNode.RemoveAt(nodesToRouteNodeOfOtherNode.Count - 1);
                        } while (nodesToRouteNodeOfOtherNode.Count - 1 >= targetIndex);
                    }

                    // The target is detached from the last remaining node and the port number is
                    // removed from its branch ports. Each remaining node then has its entity
                    // deleted and its links cleared.
                    if (nodesToRouteNodeOfOtherNode.Count > 1)
                    {
                        item.RemoveOfNodeSide(nodesToRouteNodeOfOtherNode[nodesToRouteNodeOfOtherNode.Count - 1]);
                        var portNo = inoutNo;
                        item.PortNo.Branches.Remove(portNo);
                        if (nodesToRouteNodeOfOtherNode.Count > 0)
                        {
                            do
                            {
                                DeleteEntity(nodesToRouteNodeOfOtherNode[0]);
                                // If a deleted node is the container's root node, the target
                                // becomes the new root so that Nodes never points at a removed
                                // node.
                                if (ReferenceEquals(nodesToRouteNodeOfOtherNode[0], Nodes))
                                {
                                    Nodes = item;
                                }

                                nodesToRouteNodeOfOtherNode[0].LinkageClear();
                                nodesToRouteNodeOfOtherNode.RemoveAt(0);
                            } while (nodesToRouteNodeOfOtherNode.Count > 0);
                        }
                    }

                    GC.KeepAlive(this);
                    return item;
                }

                return node;
            }

            GC.KeepAlive(this);
            return node;
        }

        /// <summary>
        /// Same as the full version with findOnly false, so the run of nodes is always removed when
        /// both entities are found.
        /// </summary>
        private ContainerNode NonDisplayPipeDelete(ContainerNode node, Math.Point vector, bool notchOnly,
            ref FacilityEntity inoutEntity, ref short inoutNo)
        {
            return NonDisplayPipeDelete(node, vector, notchOnly, false, ref inoutEntity, ref inoutNo);
        }

        /// <summary>
        /// Runs the removal without notch-only mode and discards the entity and port it reports.
        /// </summary>
        private ContainerNode NonDisplayPipeDelete(ContainerNode node, Math.Point vector)
        {
            short portNo = 0;

            FacilityEntity facilityEntity = null;
            return NonDisplayPipeDelete(node, vector, false, ref facilityEntity, ref portNo);
        }

        /// <summary>
        /// Runs the removal in notch-only mode. It succeeds only when the entity found has a
        /// chained item 2. The returned node is then moved to that item's point, trimmed and passed
        /// out through newNode. On failure newNode is left unchanged and false is returned.
        /// </summary>
        private bool NonDisplayPipeDeleteByFlange(ContainerNode node, Math.Point vector, ref ContainerNode newNode)
        {
            ContainerNode containerNode;

            FacilityEntity facilityEntity = null;
            short portNo = 0;
            containerNode = NonDisplayPipeDelete(node, vector, true, ref facilityEntity, ref portNo);
            if (facilityEntity != null && facilityEntity.get_ChainedItem(2) != null)
            {
                containerNode.Movement.Set(facilityEntity.get_ChainedItem(2).Point);
                TrimNode(containerNode);
                newNode = containerNode;
                return true;
            }

            return false;
        }

        /// <summary>
        /// Removes the dead-end run reached from node through nextNode, unless nextNode is a route.
        /// The run is removed only when its last node is not a route and has exactly one
        /// connection.
        /// </summary>
        private void NonPipeNotchDelete(ContainerNode node, ContainerNode nextNode)
        {
            if (node != null && nextNode != null && !nextNode.Movement.IsRoute())
            {
                var nodesToRouteNodeOfOtherNodeSide = nextNode.GetNodesToRouteNodeOfOtherNodeSide(node);
                if (nodesToRouteNodeOfOtherNodeSide != null && nodesToRouteNodeOfOtherNodeSide.Count >= 2 &&
                    !nodesToRouteNodeOfOtherNodeSide[nodesToRouteNodeOfOtherNodeSide.Count - 1].Movement.IsRoute())
                {
                    var item = nodesToRouteNodeOfOtherNodeSide[nodesToRouteNodeOfOtherNodeSide.Count - 1];
                    if (item.ParentNodeCount + item.BranchNodeCount == 1)
                    {
                        // After the first entry is dropped, node is detached from the new first
                        // entry and every remaining entry is deleted.
                        nodesToRouteNodeOfOtherNodeSide.RemoveAt(0);
                        node.RemoveOfNodeSide(nodesToRouteNodeOfOtherNodeSide[0]);
                        if (nodesToRouteNodeOfOtherNodeSide.Count > 0)
                        {
                            do
                            {
                                DeleteEntity(nodesToRouteNodeOfOtherNodeSide[0]);
                                if (ReferenceEquals(nodesToRouteNodeOfOtherNodeSide[0], Nodes))
                                {
                                    // As in NonDisplayPipeDelete, the container root moves to node
                                    // if the root was deleted.
                                    Nodes = node;
                                }

                                nodesToRouteNodeOfOtherNodeSide[0].LinkageClear();
                                nodesToRouteNodeOfOtherNodeSide.RemoveAt(0);
                            } while (nodesToRouteNodeOfOtherNodeSide.Count > 0);
                        }
                    }
                }
            }

            GC.KeepAlive(this);
        }

        /// <summary>
        /// Runs the dead-end removal for each parent and branch connection of node. The connection
        /// count is read again on each pass, so removals during the loop change how far it goes.
        /// </summary>
        private void NonPipeNotchDelete(ContainerNode node)
        {
            var index = 0;
            if (0 < node.ParentNodeCount + node.BranchNodeCount)
            {
                do
                {
                    NonPipeNotchDelete(node, node.get_Node(index));
                    index += 1;
                } while (index < node.ParentNodeCount + node.BranchNodeCount);
            }

            GC.KeepAlive(this);
        }

        /// <summary>
        /// Creates a node for a new part entity and links the two by ID, taking purpose and parts
        /// subset from the last listed node or from commonAttribute. It picks the chained item for
        /// chainNo and, for the first node in the list, sets way. If no chained item can be found
        /// on a part that cannot change parts, the node is turned into a plain "Node" and unlinked
        /// from the entity. If entity is null, or the node is still null, a plain node is created
        /// at point with chainNo 0.
        /// </summary>
        private void CreateNodeToNew(ref ContainerNode node, FacilityEntity entity, Math.Point point, Math.Point vector,
            FacilityCommonAttribute commonAttribute, List<ContainerNode> nodelist, ref short chainNo, ref bool way)
        {
            short currentNo;

            if (entity != null)
            {
                if (nodelist.Count > 0)
                {
                    node = CreateNode(nodelist[nodelist.Count - 1].PurposeID,
                        nodelist[nodelist.Count - 1].PartsSubSetID, entity);
                }
                else
                {
                    node = CreateNode(commonAttribute.PurposeID, commonAttribute.PartsSubSetID, entity);
                }

                // The container's own CommonAttribute, not the parameter, decides whether the
                // entity is made non-single. Junction nodes and sprinkler pipes keep their
                // setting.
                if (!CommonAttribute.Single && !node.Movement.IsJunction() && !entity.IsPipe_Sprinkler())
                {
                    entity.ViewportIDClear();
                    entity.Single = false;
                }

                if (IsUpPurposeLayer(node, entity))
                {
                    entity.LayerID = commonAttribute.LayerID;
                }

                entity.PurposeID = node.PurposeID;
                entity.SetSingleLength();
                nodelist.Add(node);
                node.ID = entity.ID;
                entity.ContainerID = ID;
                // The base point is saved before chained items are searched or created, and is set
                // on the node's movement at the end.
                var basePoint = entity.BasePoint;
                if (node.Movement.CanChangeParts())
                {
                    // Same rules as in CreateNodeToConnect. Here a zero chainNo takes the single
                    // item FindVector returns, with no nearest-distance choice.
                    if (chainNo >= 0 || !entity.CanExtendChainedItem())
                    {
                        currentNo = chainNo;
                        if (currentNo != 0)
                        {
                            if (currentNo > 0)
                            {
                                entity.SetConnectEnd(currentNo, false);
                            }
                        }
                        else
                        {
                            if (entity.ChainedItems != null)
                            {
                                chainNo = entity.ChainedItems.FindVector(vector);
                            }
                        }
                    }
                    else
                    {
                        chainNo = entity.FindAndCreateChainedItem(point, vector);
                    }

                    // The first node in the list decides way from the root chained item, which is
                    // number 1. If the root position value sits at index 2 of the circled-numeral
                    // string, the root becomes number 3 instead. way ends false when chainNo
                    // equals the root and true otherwise.
                    if (nodelist.Count == 1)
                    {
                        var rootNo = 1;
                        var rootPosition = entity.get_PartsSystemData("ルーツ位置");
                        if (!string.IsNullOrEmpty(rootPosition))
                        {
                            rootNo = "①②③④⑤⑥⑦⑧⑨⑩⑪⑫⑬⑭⑮⑯⑰⑱⑲⑳".IndexOf(rootPosition) != 2 ? rootNo : 3;
                        }

                        currentNo = chainNo;
                        if (currentNo == rootNo && way)
                        {
                            way = false;
                        }
                        else if (currentNo != rootNo && !way)
                        {
                            way = true;
                        }
                    }
                }
                else
                {
                    currentNo = chainNo;
                    if (currentNo > 0)
                    {
                        entity.SetConnectEnd(currentNo, false);
                    }
                    else
                    {
                        chainNo = 0;
                        ChainedItem chainedItem = null;
                        if (nodelist.Count > 1)
                        {
                            var previousNode = nodelist[nodelist.Count - 2];
                            if (!previousNode.IsRoute())
                            {
                                previousNode = previousNode.GetRouteNode(0);
                            }

                            if (previousNode != null)
                            {
                                chainedItem = GetNeckChainedItem(previousNode, null);
                                if (chainedItem != null && entity is Chamber)
                                {
                                    // Unlike CreateNodeToConnect, the neck item's point is first
                                    // moved to the projection of point before its vector is
                                    // reversed.
                                    chainedItem.Point = chainedItem.Project(point);
                                    chainedItem.Vector.op_MultiplicationAssignment(-1d);
                                    var rectangle = chainedItem.GetRectangle(true);
                                    chainNo = ((Chamber)entity).FindAndCreateChainedItemByNeck(rectangle);
                                }
                            }
                        }

                        if (chainNo == 0 && chainedItem == null)
                        {
                            chainNo = entity.FindAndCreateChainedItem(point, vector);
                        }

                        if (chainNo == 0)
                        {
                            // As a last try, a shape-flexible previous node and a Chamber that can
                            // supply a rectangle point allow a retry with the adjusted point and
                            // vector.
                            if (nodelist.Count > 1 && nodelist[nodelist.Count - 2].Movement.IsShapeFlexible() &&
                                (entity is Chamber && ((Chamber)entity).GetRectanglePoint(ref point, ref vector)))
                            {
                                chainNo = entity.FindAndCreateChainedItem(point, vector);
                            }

                            // With still no chained item, the node is reset to a plain node with
                            // ID 0 and no part, and the entity's ContainerID is cleared, undoing
                            // the earlier link.
                            if (chainNo == 0)
                            {
                                node.ID = 0;
                                SetMovement(node, "Node");
                                var str = "";
                                node.Movement.Set(str);
                                entity.ContainerID = 0;
                            }
                        }
                    }
                }

                node.Movement.Set(basePoint);
            }

            if (node == null)
            {
                var containerNode = CreateNode(commonAttribute.PurposeID, commonAttribute.PartsSubSetID, point);
                node = containerNode;
                nodelist.Add(containerNode);
                chainNo = 0;
            }

            GC.KeepAlive(this);
        }
    }
}
