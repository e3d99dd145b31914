/*
 * Connects a facility entity to the container graph that holds it, and answers questions about
 * that graph: its own node, the neighbour behind a port, the path to the nearest route node,
 * connection items, single-line mark sizes, floor-relative heights and widening selections. Most
 * methods resolve ContainerID to a Container through FindEntity and then look up this entity's
 * node by ID, so both ContainerID and ID must be current for any lookup to succeed. From a node,
 * the code walks parent and branch links, choosing neighbours by port number. Connection items are
 * copied before they are returned. Many exits call GC.KeepAlive(this) so the entity stays
 * reachable until the method returns.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using static ValleLia.Application;
using ValleLia.Databases;
using ValleLia.Drawing;
using ValleLia.Entities.FacilityItems;
using ValleLia.Forms.Controls;
using ValleLia.Math;
using ValleLia.Primitives;
using ValleLia.Tools;
using Line = ValleLia.Math.Line;
using Point = ValleLia.Math.Point;

namespace ValleLia.Entities.Facility
{
    public abstract partial class FacilityEntity : PartsEntity, IMove, IRotate, IScale, IReverse, IDeleteRange,
        IModifyPieceMove, IModifyPieceRotate, IModifyPieceDelete, IContainerMove, IRouteInfomation, IBaseFloorName,
        IPrivateViewport, IElBoard, ISymbolSubscript, ISharedViewport
    {
        /// <summary>
        /// Reuses the caller's container when its ID still equals ContainerID and only otherwise
        /// looks it up again, so a caller that passes the same variable across many calls pays for
        /// one lookup. The ref argument is overwritten by any lookup, including with null when none
        /// is found. Returns null when there is no container or the container has no root Nodes.
        /// </summary>
        public ContainerNode GetContainerNode(ref Container container)
        {
            ContainerNode containerNode;
            // A null container or one whose ID differs from ContainerID, for example after the
            // entity moved to another container, forces a fresh lookup.
            if (container == null || container.ID != ContainerID)
            {
                container = GetContainer();
            }

            if (container != null && container.Nodes != null)
            {
                containerNode = container.GetNode(ID);
                GC.KeepAlive(this);
                return containerNode;
            }

            GC.KeepAlive(this);
            return null;
        }

        /// <summary>
        /// Starts from a null container, so every call performs a fresh FindEntity lookup.
        /// </summary>
        public ContainerNode GetContainerNode()
        {
            Container container = null;
            return GetContainerNode(ref container);
        }

        /// <summary>
        /// The 'as' cast yields null both when no entity has ContainerID and when that entity is
        /// not a Container.
        /// </summary>
        public Container GetContainer()
        {
            return FindEntity(ContainerID) as Container;
        }

        /// <summary>
        /// Returns null when the entity is not in a container; otherwise the container chooses the
        /// node.
        /// </summary>
        public ContainerNode GetContainerParentRouteNode()
        {
            Container container = GetContainer();
            if (container != null)
            {
                return container.GetNodeBranchRouteToParentRoute(this);
            }

            return null;
        }

        /// <summary>
        /// Finds the node sequence from this entity's node, across port itemNo, up to the next
        /// route node. The first neighbour is the parent when the parent sits on port itemNo,
        /// otherwise the branch at that port's branch index. A route neighbour supplies the path
        /// itself. Otherwise the walk crosses nodes with ID 0 until it meets a route. The result is
        /// null unless it holds at least two nodes and ends at a route node. It is also null when
        /// there is no container or node.
        /// </summary>
        public List<ContainerNode> GetContainerRouteNode(short itemNo)
        {
            List<ContainerNode> nodes = new List<ContainerNode>();
            if (FindEntity(ContainerID) is Container container)
            {
                ContainerNode containerNode = container.GetNode(ID);
                if (containerNode != null)
                {
                    ContainerNode containerNode2 = null;
                    // The parent side wins only when a parent exists and the node's parent port
                    // number equals itemNo; any other itemNo is looked up among the branches.
                    if (containerNode.Parent != null && containerNode.PortNo.Parent == itemNo)
                    {
                        containerNode2 = containerNode.Parent;
                    }
                    else
                    {
                        int branchIndex = containerNode.PortNo.FindBranchIndex(itemNo);
                        // When no branch answers for itemNo, containerNode2 stays null, the list
                        // stays empty, and the final check below returns null.
                        if (containerNode.get_Branch(branchIndex) != null)
                        {
                            containerNode2 = containerNode.get_Branch(branchIndex);
                        }
                    }

                    if (containerNode2 != null)
                    {
                        // A route neighbour already knows its path back to the starting node, so
                        // its answer replaces the empty list without walking.
                        if (containerNode2.Movement.IsRoute())
                        {
                            nodes = containerNode2.GetNodesToRouteNodeOfOtherNodeSide(containerNode);
                        }
                        else
                        {
                            // The walk continues only through nodes with ID 0. The Contains check
                            // stops it if links lead back to a node already collected, which would
                            // otherwise loop forever.
                            while (containerNode2.ID == 0 && !nodes.Contains(containerNode2))
                            {
                                nodes.Add(containerNode2);
                                // The next step is asked relative to the node just left, so the
                                // walk keeps moving away from where it came from.
                                ContainerNode nodeToBranchingNodeOfOtherNodeSide =
                                    containerNode2.GetNodeToBranchingNodeOfOtherNodeSide(containerNode);
                                // Both cursors advance together: containerNode becomes the
                                // previous node and containerNode2 the candidate for the next
                                // round.
                                containerNode = containerNode2;
                                containerNode2 = nodeToBranchingNodeOfOtherNodeSide;
                                // A dead end leaves only ID-0 nodes in the list, and the final
                                // check then discards it because the last node is not a route.
                                if (nodeToBranchingNodeOfOtherNodeSide == null)
                                {
                                    break;
                                }

                                // A non-route next node goes back to the while test, which admits
                                // it only if its ID is 0 and it has not been seen.
                                if (!nodeToBranchingNodeOfOtherNodeSide.Movement.IsRoute())
                                {
                                    continue;
                                }

                                // Reaching a route replaces the nodes collected so far with the
                                // route's own path back to the last node crossed.
                                nodes = nodeToBranchingNodeOfOtherNodeSide.GetNodesToRouteNodeOfOtherNodeSide(
                                    containerNode);
                                break;
                            }
                        }
                    }

                    // Rejects an empty or one-node result and any result not ending at a route.
                    // For example, a walk that stops at an entity node with a nonzero ID, reached
                    // without a route, yields null.
                    if (nodes == null || nodes.Count <= 1 || !nodes[nodes.Count - 1].Movement.IsRoute())
                    {
                        nodes = null;
                    }

                    GC.KeepAlive(this);
                    return nodes;
                }
            }

            return null;
        }

        /// <summary>
        /// Rebuilds this entity's part of the container in a fixed order. First the container is
        /// flagged for remaking with a set that holds only this entity. Then the node's flag and,
        /// unless the node is none, its parts path and shape type are set. Finally ReplaceContainer
        /// runs with an emptied set. The direct cast throws if ContainerID names an entity that is
        /// not a Container; a missing entity just skips the work.
        /// </summary>
        public void ReplaceContainer(ContainerNode.WorkFlag workFlag)
        {
            Container container = (Container)FindEntity(ContainerID);
            if (container != null)
            {
                ContainerNode node = container.GetNode(ID);
                if (node != null)
                {
                    DbEntities dbEntities = new DbEntities { this };

                    container.SetRemakeFlagContainer(dbEntities, ContainerNode.WorkFlag.FacilityEntityAll);

                    // This assignment comes after SetRemakeFlagContainer, so the flag the node
                    // holds when ReplaceContainer runs is the caller's workFlag.
                    node.Flag = workFlag;
                    if (!node.IsNone())
                    {
                        node.SetWorkFullPath(PartsID.FullID);
                        node.SetWorkShapeType(PartsShapeType);
                    }

                    // The same set object is reused for the second call, so it must be emptied
                    // first to stop this entity from being passed again.
                    dbEntities.Clear();
                    container.ReplaceContainer(dbEntities, ContainerNode.WorkFlag.NodePartsFullPathID);
                }
            }

            GC.KeepAlive(this);
        }

        /// <summary>
        /// Tells whether this entity should leave its container. Diffuser, Chamber, Cell and
        /// poly-header entities never do. Outside a container the answer is false. The direct cast
        /// throws when ContainerID names a non-Container entity.
        /// </summary>
        public bool IsRemoveContainer()
        {
            Container container = (Container)FindEntity(ContainerID);
            if (container != null)
            {
                if (this is Diffuser)
                {
                    return false;
                }

                if (this is Chamber)
                {
                    return false;
                }

                if (this is Cell)
                {
                    return false;
                }

                if (this.IsPolyHeader())
                {
                    return false;
                }

                ContainerNode node = container.GetNode(ID);
                // Because && binds tighter than ||, this reads (node found and its movement can
                // neither change parts nor is a route) or IsMachine(). A machine therefore returns
                // true even when its node is missing.
                if (node != null && !node.Movement.CanChangeParts() && !node.Movement.IsRoute() || IsMachine())
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Detaches this entity from its container. ContainerID is reset to 0 even when the
        /// container lookup fails, so later lookups treat the entity as unattached. Since
        /// ContainerID is unsigned, the &gt; 0 test is a test for nonzero.
        /// </summary>
        public void RemoveContainer()
        {
            if (ContainerID > 0)
            {
                Container container = (Container)FindEntity(ContainerID);
                if (container != null)
                {
                    container.RemovePart(this);
                }

                ContainerID = 0u;
            }
        }

        /// <summary>
        /// Finds the route entity, port number and points for the free end of a route. routenode
        /// must map to a FacilityEntity that is not a display primitive. node must have ID 0 and
        /// exactly one neighbour in total. itemNo is 1 when routenode.IsParent(node) is true and 2
        /// otherwise. routeEntity is written before the later checks, so it can be set even when
        /// the method returns false.
        /// </summary>
        public bool GetReplaceRouteEntity(ContainerNode routenode, ContainerNode node,
            ref FacilityEntity routeEntity, ref short itemNo, ref Point itemPoint, ref Point nodePoint)
        {
            if (routenode != null && node != null && FindEntity(routenode.ID) is FacilityEntity facilityEntity &&
                !facilityEntity.IsDisplayPrimitive())
            {
                routeEntity = facilityEntity;
                // Only a node with ID 0 whose parent and branch counts add up to one qualifies; a
                // node with a parent and a branch has a sum of 2 and is rejected.
                if (node.ID == 0 && node.ParentNodeCount + node.BranchNodeCount == 1)
                {
                    itemNo = 2;
                    if (routenode.IsParent(node))
                    {
                        itemNo = 1;
                    }

                    // A route entity without a connection item on the chosen port cannot supply
                    // itemPoint, so the search fails here.
                    ChainedItem chainedItem = routeEntity.get_ChainedItem(itemNo);
                    if (chainedItem == null)
                    {
                        GC.KeepAlive(this);
                        return false;
                    }

                    // nodePoint comes from the free node's movement origin, while itemPoint starts
                    // as the route entity's connection point on the chosen port.
                    Point orignPoint = node.Movement.OrignPoint;
                    nodePoint = orignPoint;
                    itemPoint = chainedItem.Point;
                    // For Duct, Pipe and ElRack, a successful GetPipeCreateTrackerPoint replaces
                    // both the port number and the item point. When that call fails, or for any
                    // other entity type, the chained item's values stay.
                    switch (facilityEntity)
                    {
                        case Duct duct:
                        {
                            short itemNo3 = 0;
                            Point point = default(Point);
                            if (duct.GetPipeCreateTrackerPoint(ref itemNo3, ref point))
                            {
                                itemNo = itemNo3;
                                itemPoint = point;
                            }

                            break;
                        }
                        case Pipe pipe:
                        {
                            short itemNo2 = 0;
                            Point point2 = default(Point);
                            if (pipe.GetPipeCreateTrackerPoint(ref itemNo2, ref point2))
                            {
                                itemNo = itemNo2;
                                itemPoint = point2;
                            }

                            break;
                        }
                        case ElRack elRack:
                        {
                            short itemNo4 = 0;
                            Point point3 = default(Point);
                            if (elRack.GetPipeCreateTrackerPoint(ref itemNo4, ref point3))
                            {
                                itemNo = itemNo4;
                                itemPoint = point3;
                            }

                            break;
                        }
                    }

                    GC.KeepAlive(this);
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Finds the route entity that a port of this non-route entity leads to. It takes the path
        /// from GetContainerRouteNode, whose last node is a route node, and looks at that node's
        /// neighbour that is off the path. That neighbour is passed to the node-based overload.
        /// itemNo, itemPoint and nodePoint change only on success, but routeEntity is passed
        /// straight through and may change on failure.
        /// </summary>
        public bool GetReplaceRouteEntity(short keyitemNo, ref FacilityEntity routeEntity, ref short itemNo,
            ref Point itemPoint, ref Point nodePoint)
        {
            if (IsRoute())
            {
                return false;
            }

            List<ContainerNode> containerRouteNode = GetContainerRouteNode(keyitemNo);
            if (containerRouteNode != null && containerRouteNode.Count > 0)
            {
                ContainerNode containerNode = containerRouteNode[containerRouteNode.Count - 1];
                // The route node needs both a parent and a first branch, because one side is the
                // path already walked and the other is the side to inspect.
                if (containerNode.Parent != null && containerNode.get_Branch(0) != null)
                {

                    bool replaceRouteEntity;
                    Point itemP = default(Point);
                    Point nodeP = default(Point);
                    short itemPort = 0;
                    // When the parent lies on the collected path, the branch at index 0 is the
                    // outward side; otherwise the parent is.
                    if (containerRouteNode.Contains(containerNode.Parent))
                    {
                        replaceRouteEntity = GetReplaceRouteEntity(containerNode, containerNode.get_Branch(0), ref routeEntity, ref itemPort, ref itemP, ref nodeP);
                    }
                    else
                    {
                        replaceRouteEntity = GetReplaceRouteEntity(containerNode, containerNode.Parent, ref routeEntity, ref itemPort, ref itemP, ref nodeP);
                    }

                    // Results are copied out of temporaries only on success, so a failed search
                    // leaves the caller's port and points as they were.
                    if (replaceRouteEntity && routeEntity != null)
                    {
                        itemNo = itemPort;
                        itemPoint = itemP;
                        nodePoint = nodeP;
                        GC.KeepAlive(this);
                        return true;
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Same search for callers that do not need the node point.
        /// </summary>
        public bool GetReplaceRouteEntity(short keyitemNo, ref FacilityEntity routeEntity, ref short itemNo,
            ref Point itemPoint)
        {
            Point nodePoint = default(Point);
            return GetReplaceRouteEntity(keyitemNo, ref routeEntity, ref itemNo, ref itemPoint, ref nodePoint);
        }

        /// <summary>
        /// Returns only the route entity's ID. On failure routeID, itemNo and itemPoint keep their
        /// previous values.
        /// </summary>
        public bool GetReplaceRouteEntity(short keyitemNo, ref uint routeID, ref short itemNo, ref Point itemPoint)
        {
            FacilityEntity routeEntity = null;
            Point nodePoint = default(Point);
            if (GetReplaceRouteEntity(keyitemNo, ref routeEntity, ref itemNo, ref itemPoint, ref nodePoint))
            {
                routeID = routeEntity.ID;
                GC.KeepAlive(this);
                return true;
            }

            return false;
        }

        /// <summary>
        /// Rejects port numbers of zero or below, using this entity's own node.
        /// </summary>
        public ContainerNode GetPortNode(int portno)
        {
            return GetPortNode(portno, checkPortNoPositive: true);
        }

        /// <summary>
        /// Looks up this entity's node on each call; with checkPortNoPositive false, zero and
        /// negative port numbers are matched too.
        /// </summary>
        public ContainerNode GetPortNode(int portno, bool checkPortNoPositive)
        {
            ContainerNode containerNode = GetContainerNode();
            return GetPortNode(portno, containerNode, checkPortNoPositive);
        }

        /// <summary>
        /// Searches the given node rather than this entity's own, with positive-only port numbers.
        /// </summary>
        public ContainerNode GetPortNode(int portno, ContainerNode node)
        {
            return GetPortNode(portno, node, checkPortNoPositive: true);
        }

        /// <summary>
        /// Returns the neighbour that node reaches through port portno. The parent is tested first,
        /// then the branches in index order, and the first neighbour whose port number matches is
        /// returned. A null node, a rejected port number or no match gives null.
        /// </summary>
        public ContainerNode GetPortNode(int portno, ContainerNode node, bool checkPortNoPositive)
        {
            if (node != null)
            {
                if (checkPortNoPositive && portno <= 0)
                {
                    return null;
                }

                // The parent is considered only when ParentNodeCount is positive, so a root node
                // goes straight to its branches.
                if (0 < node.ParentNodeCount && portno == node.GetPortNo(node.Parent))
                {
                    ContainerNode parent = node.Parent;
                    GC.KeepAlive(this);
                    return parent;
                }

                int branchIndex = 0;
                // The do-while loop is guarded by this count check, so a node without branches
                // never calls get_Branch.
                if (0 < node.BranchNodeCount)
                {
                    do
                    {
                        if (portno == node.GetPortNo(node.get_Branch(branchIndex)))
                        {
                            ContainerNode containerNode3 = node.get_Branch(branchIndex);
                            GC.KeepAlive(this);
                            return containerNode3;
                        }

                        branchIndex++;
                    } while (branchIndex < node.BranchNodeCount);
                }
            }

            GC.KeepAlive(this);
            return null;
        }

        /// <summary>
        /// Returns the container's root node, not this entity's node; null when the entity is not
        /// in a container.
        /// </summary>
        public ContainerNode GetContainerRootNode()
        {
            if (FindEntity(ContainerID) is Container container)
            {
                ContainerNode nodes = container.Nodes;
                GC.KeepAlive(this);
                return nodes;
            }

            GC.KeepAlive(this);
            return null;
        }

        /// <summary>
        /// Calls Backup on every entity listed in the single IDs of the bend route nodes the
        /// container reports around this entity. IDs that no longer resolve are skipped. Nothing
        /// happens when ContainerID is 0 or does not name a Container.
        /// </summary>
        public void RedrawSingleLine()
        {
            Container container = null;
            if (ContainerID > 0)
            {
                container = FindEntity(ContainerID) as Container;
            }

            if (container != null)
            {
                List<ContainerNode> bendRouteNodes = container.GetBendRouteNodes(this);
                if (bendRouteNodes != null && bendRouteNodes.Count > 0)
                {
                    foreach (ContainerNode item in bendRouteNodes)
                    {
                        for (int i = 0; i < item.SingleIDCount; i++)
                        {
                            DbEntity dbEntity = FindEntity(item.get_SingleID(i));
                            if (dbEntity != null)
                            {
                                dbEntity.Backup();
                            }
                        }
                    }
                }
            }

            GC.KeepAlive(this);
        }

        /// <summary>
        /// Only the presence of both parameters matters; the value is discarded. The end point is
        /// not queried when the start point is missing.
        /// </summary>
        public bool ExistsCenterLinePointProperty()
        {
            string value = null;
            return GetParameter("CenterLineStartPoint", ref value) && GetParameter("CenterLineEndPoint", ref value);
        }

        /// <summary>
        /// False outside a container; otherwise the container decides.
        /// </summary>
        public bool IsModuleByAroundRoute()
        {
            Container container = GetContainer();
            if (container == null)
            {
                return false;
            }

            return container.IsModuleByAroundRoute(this);
        }

        /// <summary>
        /// False outside a container; otherwise the container decides.
        /// </summary>
        public bool IsChangePartsAroundModule()
        {
            Container container = GetContainer();
            if (container == null)
            {
                return false;
            }

            return container.IsChangePartsAroundModule(this);
        }

        /// <summary>
        /// Finds the connection item at point through items.FindPoint and returns a new ChainedItem
        /// filled by Copy, so callers can change the result without touching this entity's item.
        /// Null when no item matches.
        /// </summary>
        public virtual ChainedItem GetChainedItem(Point point, Point vector, bool create)
        {
            ChainedItem chainedItem = get_ChainedItem(items.FindPoint(point));
            if (chainedItem != null)
            {
                ChainedItem chainedItem2 = new ChainedItem();
                chainedItem2.Copy(chainedItem);
                GC.KeepAlive(this);
                return chainedItem2;
            }

            GC.KeepAlive(this);
            return null;
        }

        /// <summary>
        /// Same position lookup and copy as the three-argument overload; virtual, so other entity
        /// types can match positions their own way.
        /// </summary>
        public virtual ChainedItem GetChainedItem(Point point, Point vector)
        {
            ChainedItem chainedItem = get_ChainedItem(items.FindPoint(point));
            if (chainedItem != null)
            {
                ChainedItem chainedItem2 = new ChainedItem();
                chainedItem2.Copy(chainedItem);
                GC.KeepAlive(this);
                return chainedItem2;
            }

            GC.KeepAlive(this);
            return null;
        }

        /// <summary>
        /// Converts the PortNumber to short and returns a copy of that port's item.
        /// </summary>
        public ChainedItem GetChainedItem(PortNumber no) { return GetChainedItem((short)no); }

        /// <summary>
        /// Returns a copy of the connection item with port number no, or null when the entity has
        /// none.
        /// </summary>
        public virtual ChainedItem GetChainedItem(short no)
        {
            ChainedItem chainedItem = get_ChainedItem(no);
            if (chainedItem != null)
            {
                ChainedItem chainedItem2 = new ChainedItem();
                chainedItem2.Copy(chainedItem);
                GC.KeepAlive(this);
                return chainedItem2;
            }

            GC.KeepAlive(this);
            return null;
        }

        /// <summary>
        /// Gets another entity's connection item, first by position and direction through its
        /// virtual GetChainedItem. If that finds nothing, it copies the item on portNo. An id of 0,
        /// an unknown entity or a miss on both gives null.
        /// </summary>
        protected ChainedItem GetChainedItem(uint id, Point point, Point vector, short portNo)
        {
            if (id == 0)
            {
                return null;
            }

            FacilityEntity facilityEntity = FindFacilityEntity(id);
            if (facilityEntity == null)
            {
                return null;
            }

            ChainedItem chainedItem = facilityEntity.GetChainedItem(point, vector);
            if (chainedItem == null && facilityEntity.get_ChainedItem(portNo) != null)
            {
                chainedItem = new ChainedItem();
                chainedItem.Copy(facilityEntity.get_ChainedItem(portNo));
            }

            GC.KeepAlive(this);
            return chainedItem;
        }

        /// <summary>
        /// Returns a copy of port portNo on the entity with this id. A zero id or zero port number
        /// gives null without any lookup.
        /// </summary>
        protected ChainedItem GetChainedItem(uint id, short portNo)
        {
            if (id != 0 && portNo != 0)
            {
                FacilityEntity facilityEntity = FindFacilityEntity(id);
                if (facilityEntity == null)
                {
                    return null;
                }

                ChainedItem chainedItem = facilityEntity.get_ChainedItem(portNo);
                if (chainedItem == null)
                {
                    GC.KeepAlive(this);
                    return null;
                }

                ChainedItem chainedItem2 = new ChainedItem();
                chainedItem2.Copy(chainedItem);
                GC.KeepAlive(this);
                return chainedItem2;
            }

            return null;
        }

        /// <summary>
        /// Returns the connection item of node's entity on the side that faces routenode. A
        /// positive port number is a direct port lookup. A negative one is found by geometry at the
        /// route's end: the lower vector line start when routenode.IsParent(node), the upper vector
        /// line end otherwise. The negative number is then the fallback port. A node with ID 0 or
        /// port number 0 gives null.
        /// </summary>
        protected ChainedItem GetChainedItem(ContainerNode node, ContainerNode routenode)
        {
            if (node != null && routenode != null)
            {
                if (node.ID == 0)
                {
                    GC.KeepAlive(this);
                    return null;
                }

                short portNo = (short)node.GetPortNo(routenode);
                if (portNo == 0)
                {
                    GC.KeepAlive(this);
                    return null;
                }

                if (portNo < 0)
                {
                    ChainedItem chainedItem;
                    if (routenode.IsParent(node))
                    {
                        ContainerNode containerNode = routenode;
                        // When the route node cannot be trimmed, the nearby route node on branch
                        // side 0 supplies the lower vector instead.
                        if (!routenode.Movement.CanTrim())
                        {
                            containerNode = routenode.GetRouteNodeOfBranchSide(0);
                        }

                        Point lowerVector = containerNode.Movement.LowerVector;
                        Line lowerVectorLine = containerNode.Movement.GetLowerVectorLine();
                        chainedItem = GetChainedItem(node.ID, lowerVectorLine.S, lowerVector, portNo);
                    }
                    else
                    {
                        ContainerNode containerNode2 = routenode;
                        // Likewise, a route node that cannot be trimmed hands over to the route
                        // node on its parent side for the upper vector.
                        if (!routenode.Movement.CanTrim())
                        {
                            containerNode2 = routenode.GetRouteNodeOfParentSide();
                        }

                        Point upperVector = containerNode2.Movement.UpperVector;
                        Line upperVectorLine = containerNode2.Movement.GetUpperVectorLine();
                        chainedItem = GetChainedItem(node.ID, upperVectorLine.E, upperVector, portNo);
                    }

                    GC.KeepAlive(this);
                    return chainedItem;
                }

                ChainedItem chainedItem2 = GetChainedItem(node.ID, portNo);
                GC.KeepAlive(this);
                return chainedItem2;
            }

            return null;
        }

        /// <summary>
        /// Builds connection item no for a part from its definition. The part's GetChainedItemPoint
        /// is tried first; it fills x, point2 as the normal and point as the vector. On failure the
        /// point, vector and normal are read from per-port properties, and a missing point property
        /// returns null. The remaining fields come from per-port properties with shared fallbacks.
        /// no must be at least 1 and within ChainNumbers, because no - 1 indexes it on every path.
        /// </summary>
        public static ChainedItem GetChainedItem(short no, PartsItem parts,
            PartsItem.ValueParameter valueParameter, PartsItem symbolParts, PartsAlignmentInfo partsAlignmentInfo)
        {

            Point x = default(Point);
            Point point = default(Point);
            Point point2 = default(Point);
            if (!parts.GetChainedItemPoint(no, valueParameter, ref x, ref point2, ref point))
            {
                int index = no - 1;

                string text = PointName;
                string pointValue = parts.GetPropertyValue(text + ChainNumbers[index]);
                if (!string.IsNullOrEmpty(pointValue))
                {
                    x = Point.Parse(pointValue);
                    // A port without a vector property gets Point.XVector as its direction.
                    text = VectorName;
                    string vectorValue = parts.GetPropertyValue(text + ChainNumbers[index]);
                    if (!string.IsNullOrEmpty(vectorValue))
                    {
                        point = Point.Parse(vectorValue);
                    }
                    else
                    {
                        point = Point.XVector;
                    }

                    text = NormalName;
                    string normalValue = parts.GetPropertyValue(text + ChainNumbers[index]);
                    if (!string.IsNullOrEmpty(normalValue))
                    {
                        Point point3 = Point.Parse(normalValue);
                        // A normal that is not parallel to the vector is turned into a
                        // perpendicular by the cross product. A parallel or missing normal cannot
                        // give a perpendicular this way, so CreateNormal derives one from the
                        // vector.
                        if (!point.IsParallel(point3))
                        {
                            point2 = Point.Cross(point, point3);
                        }
                        else
                        {
                            point2 = PartsChainedItem.CreateNormal(point);
                        }
                    }
                    else
                    {
                        point2 = PartsChainedItem.CreateNormal(point);
                    }
                }
                else
                {
                    return null;
                }
            }

            ChainedItem chainedItem = new ChainedItem();
            chainedItem.ConnectEnd = true;
            chainedItem.No = no;
            chainedItem.Point = x;
            chainedItem.Point.Round(5);
            chainedItem.Vector = point;
            chainedItem.Normal = point2;
            // Length is the distance from the port point to the point that Line.Project returns
            // for the line through Point and Point + Vector together with Point.Empty.
            Point empty = Point.Empty;
            Point point4 = chainedItem.Point + chainedItem.Vector;
            Point point5 = Line.Project(chainedItem.Point, point4, empty);
            Point point6 = chainedItem.Point - point5;
            chainedItem.Length = point6.Length();

            int portIndex = no - 1;
            // Each property below is read with the port suffix first, and the shared property
            // without suffix is used only when the port-specific value is null or empty.
            string sizeCategory = parts.GetPropertyValue(SizeTypeName + ChainNumbers[portIndex]);
            if (string.IsNullOrEmpty(sizeCategory))
            {
                sizeCategory = parts.GetPropertyValue(SizeTypeName);
            }

            chainedItem.Size.Category = sizeCategory;

            string sizeValue = parts.GetPropertyValue(SizeName + ChainNumbers[portIndex]);
            if (string.IsNullOrEmpty(sizeValue))
            {
                sizeValue = parts.GetPropertyValue(SizeName);
            }

            // When Size.Set does not accept the size value, the size is read again from the
            // fallback property, with and without the port suffix. In that case Length is forced
            // to 0.0.
            if (!chainedItem.Size.Set(new[] { StringConvert.ToDouble(sizeValue) }))
            {
                sizeValue = parts.GetPropertyValue("接続口" + ChainNumbers[portIndex]);
                if (string.IsNullOrEmpty(sizeValue))
                {
                    sizeValue = parts.GetPropertyValue("接続口");
                }

                chainedItem.Size.Set(new[] { StringConvert.ToDouble(sizeValue) });
                chainedItem.Length = 0.0;
            }

            // The insert length is computed separately for this port number and part.
            chainedItem.InsertLength = GetInsertLength(no, parts);
            string connectTypeName = parts.GetPropertyValue(ConnectName1 + ChainNumbers[portIndex]);
            if (string.IsNullOrEmpty(connectTypeName))
            {
                connectTypeName = parts.GetPropertyValue(ConnectName1);
            }

            chainedItem.ConnectTypeName = connectTypeName;

            string insertTypeName = parts.GetPropertyValue(ConnectName2 + ChainNumbers[portIndex]);
            if (string.IsNullOrEmpty(insertTypeName))
            {
                insertTypeName = parts.GetPropertyValue(ConnectName2);
            }

            chainedItem.InsertTypeName = insertTypeName;

            string pipeTypeName = parts.GetPropertyValue(ConnectName3 + ChainNumbers[portIndex]);
            if (string.IsNullOrEmpty(pipeTypeName))
            {
                pipeTypeName = parts.GetPropertyValue(ConnectName3);
            }

            chainedItem.PipeTypeName = pipeTypeName;

            string purposeName = parts.GetPropertyValue(PurposeName + ChainNumbers[portIndex]);
            if (string.IsNullOrEmpty(purposeName))
            {
                purposeName = parts.GetPropertyValue(PurposeName);
            }

            chainedItem.PurposeName = purposeName;

            string text11 = parts.GetPropertyValue(ConnectNameFlow + ChainNumbers[portIndex]);
            if (string.IsNullOrEmpty(text11))
            {
                text11 = parts.GetPropertyValue(ConnectNameFlow);
            }

            // The flow direction is parsed as an enum from the per-port or shared text.
            chainedItem.Flow = StringConvert.ToEnum<ChainedItem.FlowDirection>(text11);

            // SingleLength is only set from the symbol part and only when its value is non-empty;
            // otherwise the item keeps its default.
            if (symbolParts != null)
            {
                string lengthName = SingleLength;
                text11 = symbolParts.GetPropertyValue(lengthName + ChainNumbers[portIndex]);
                if (string.IsNullOrEmpty(text11))
                {
                    string lengthPropertyName = SingleLength;
                    text11 = symbolParts.GetPropertyValue(lengthPropertyName);
                }

                if (!string.IsNullOrEmpty(text11))
                {
                    chainedItem.SingleLength = StringConvert.ToDouble(text11);
                }
            }

            // The alignment revision runs last, after point, vector, normal and all other fields
            // are filled.
            chainedItem.PartsRevise(partsAlignmentInfo);
            return chainedItem;
        }

        /// <summary>
        /// Converts the paper mark size into model units by dividing by the surface's
        /// TransformScale. For example, 3.0 at scale 0.5 gives 6.0. A null surface or a scale of
        /// zero or below gives 0.0.
        /// </summary>
        public double GetMarkSize(IDrawingSurface drawingSurface)
        {
            if (drawingSurface != null && !(drawingSurface.TransformScale <= 0.0))
            {
                double modelSize = GetPaperMarkSize(drawingSurface) / drawingSurface.TransformScale;
                GC.KeepAlive(this);
                return modelSize;
            }

            GC.KeepAlive(this);
            return 0.0;
        }

        /// <summary>
        /// Half the paper mark size; for example, 6.0 gives 3.0.
        /// </summary>
        public double GetPurposeMarkRatio(IDrawingSurface drawingSurface)
        {
            return GetPaperMarkSize(drawingSurface) * 0.5;
        }

        /// <summary>
        /// The configured purpose mark size for 1 / TransformScale is multiplied by the viewport's
        /// single scale, then by SingleScale, then by SingleScaleX. For example, 2.0 × 1.5 × 1.0 ×
        /// 2.0 = 6.0. A null surface or a scale of zero or below gives 0.0.
        /// </summary>
        public double GetPaperMarkSize(IDrawingSurface drawingSurface)
        {
            if (drawingSurface == null)
            {
                return 0.0;
            }

            double transformScale = drawingSurface.TransformScale;
            if (transformScale <= 0.0)
            {
                GC.KeepAlive(this);
                return 0.0;
            }

            double markSize = SingleLineSetting.PurposeMarkSize.GetMarkSize(1.0 / transformScale);
            GC.KeepAlive(this);
            double viewportMarkSize = get_SingleScale(drawingSurface.ViewportID) * markSize;
            double entityMarkSize = SingleScale * viewportMarkSize;
            return SingleScaleX * entityMarkSize;
        }

        /// <summary>
        /// Virtual hook: the base version uses the ordinary paper mark size.
        /// </summary>
        public virtual double GetPaperHideMarkSize(IDrawingSurface drawingSurface)
        {
            return GetPaperMarkSize(drawingSurface);
        }

        /// <summary>
        /// Gives the symbol scale. A null surface yields SingleScale alone. Otherwise val is the
        /// viewport scale times SingleScale. When a purpose symbol size exists for this entity's
        /// key, val is multiplied by that size over the key's basic scale: size 4, basic 2 and val
        /// 1.5 give 3.0. Without one, val itself is returned.
        /// </summary>
        public double GetMarkScale(IDrawingSurface drawingSurface)
        {
            if (drawingSurface == null)
            {
                return SingleScale;
            }

            double val = get_SingleScale(drawingSurface.ViewportID) * SingleScale;
            string symbolScaleKey = GetSymbolScaleKey();
            SingleLinePurposeSymbolSize singleLinePurposeSymbolSize = SingleLineSetting.get_PurposeSymbolSize(symbolScaleKey);
            if (singleLinePurposeSymbolSize == null)
            {
                GC.KeepAlive(this);
                return val;
            }

            double symbolSize = singleLinePurposeSymbolSize.GetSymbolSize(1.0 / drawingSurface.TransformScale);
            return symbolSize / GetBasicScaleOfSymbolScaleKey() * val;
        }

        /// <summary>
        /// A mark counts as hidden when there is no surface or when the viewport scale times
        /// markInterpolater drops below 0.01. For example, 0.5 × 0.015 = 0.0075 hides it.
        /// </summary>
        public bool IsHideMarkScale(IDrawingSurface drawingSurface, double markInterpolater)
        {
            if (drawingSurface == null)
            {
                return true;
            }

            double scaledSize = get_SingleScale(drawingSurface.ViewportID) * markInterpolater;
            GC.KeepAlive(this);
            return scaledSize < 0.01;
        }

        /// <summary>
        /// Returns the base floor name followed by the signed height relative to that floor, and
        /// also passes out both parts. Zero and positive heights get an explicit "+", so floor F at
        /// 150 gives F+150. Negative heights rely on the number's own minus sign, so -20 gives
        /// F-20.
        /// </summary>
        public string GetRelativeHeight(ref string baseFloor, ref double relativeHeight)
        {
            baseFloor = BaseFloorName;
            double floorHeight = FloorHeightSetting.GetReviceHeightFromFloor(BasePoint.Z, BaseFloorName);
            relativeHeight = floorHeight;
            string text;
            if (floorHeight >= 0.0)
            {
                text = "+";
            }
            else
            {
                text = "";
            }

            string result = baseFloor + text + floorHeight;
            GC.KeepAlive(this);
            return result;
        }

        /// <summary>
        /// Forwards to the floor height settings for any height and floor name, not just this
        /// entity's base point.
        /// </summary>
        public double GetReviceHeightFromFloor(double height, string baseFloorName)
        {
            double reviceHeightFromFloor = FloorHeightSetting.GetReviceHeightFromFloor(height, baseFloorName);
            GC.KeepAlive(this);
            return reviceHeightFromFloor;
        }

        /// <summary>
        /// Collects the other entities of this container that share a property with this entity's
        /// node. flag 0 selects same purpose, 1 same size, 2 same height and 3 same tilt. Any other
        /// flag leaves the node list null. This entity's own ID is removed from the result. The
        /// returned set is never null and is empty when the entity is not in a container.
        /// </summary>
        public DbEntities Widening(int flag)
        {
            DbEntities dbEntities = null;
            dbEntities = new DbEntities();
            if (FindEntity(ContainerID) is Container container)
            {
                ContainerNode node = container.GetNode(ID);
                if (node != null)
                {
                    List<ContainerNode> nodes = null;
                    const int widenSamePurpose = 0;
                    const int widenSameSize = 1;
                    const int widenSameHeight = 2;
                    const int widenSameTilt = 3;
                    switch (flag)
                    {
                        case widenSamePurpose:
                            nodes = container.GetSamePurposeNodes(node);
                            break;
                        case widenSameSize:
                            nodes = container.GetSameSizeNodes(node);
                            break;
                        case widenSameHeight:
                            nodes = node.GetNodes_SameHeight();
                            break;
                        case widenSameTilt:
                            nodes = node.GetNodes_SameTilt();
                            break;
                    }

                    container.GetNodesEntities(nodes, ref dbEntities);
                    dbEntities.Remove(ID);
                }
            }

            GC.KeepAlive(this);
            return dbEntities;
        }

        /// <summary>
        /// Maps a parameter name to a widening mode. Purpose and drawing-style names use mode 0,
        /// pipe size and any name the size table knows use mode 1, height names use mode 2 and
        /// slope names use mode 3. The checks run in that order, so a name in the first list never
        /// reaches the size table. Unknown names get an empty set.
        /// </summary>
        public DbEntities Widening(string pramname)
        {
            switch (pramname)
            {
                case "Purpose":
                case "PartsSubSet":
                case "PenColor":
                case "PenWidth":
                case "PenPattern":
                case "SinglePenWidth":
                case "SinglePenPattern":
                case "CGColor":
                case "LayerID":
                case "Paint":
                case "AutoInsulation":
                case "Insulation":
                case "InsulationThickness":
                case "InsulationDisp":
                case "BaseFloorName":
                    GC.KeepAlive(this);
                    return Widening(0);
            }

            if (pramname == "PipeSize" || Application.SizeTable.ContainsPropertyName(pramname))
            {
                GC.KeepAlive(this);
                return Widening(1);
            }

            if (pramname == "Height" || pramname == "TopHeight" ||
                pramname == "BottomHeight" || pramname == "TopHeightWithInsulation" ||
                pramname == "BottomHeightWithInsulation")
            {
                GC.KeepAlive(this);
                return Widening(2);
            }

            if (pramname == "Slope" || pramname == "Slope_Duct")
            {
                GC.KeepAlive(this);
                return Widening(3);
            }

            return new DbEntities();
        }

        /// <summary>
        /// With a purpose, its IsHeightLookup choice selects the purpose-aware floor height
        /// overload; without one the general overload is used. Both fill baseFloorName and
        /// reviceHeight through their ref arguments.
        /// </summary>
        public int GetReviceHeight(double height, ref string baseFloorName, ref double reviceHeight)
        {
            Purpose purpose = GetPurpose();
            if (purpose != null)
            {
                var reviceHeight1 = FloorHeightSetting.GetReviceHeight(purpose.IsHeightLookup(), height, ref baseFloorName, ref reviceHeight);
                GC.KeepAlive(this);
                return reviceHeight1;
            }

            var reviceHeight2 = FloorHeightSetting.GetReviceHeight(height, ref baseFloorName, ref reviceHeight);
            GC.KeepAlive(this);
            return reviceHeight2;
        }

        /// <summary>
        /// Returns the entities of all nodes reachable from this entity's node up to a separating
        /// node, or null when the entity is not in a container.
        /// </summary>
        public virtual DbEntities GetRouteAll(Viewport viewport)
        {
            ContainerNode containerNode = GetContainerNode();
            if (containerNode != null)
            {
                List<ContainerNode> allNodesToSeparateNode = containerNode.GetAllNodes_ToSeparateNode();
                GC.KeepAlive(this);
                return GetEntities(allNodesToSeparateNode, viewport);
            }

            return null;
        }

        /// <summary>
        /// With addMovableJunction the container builds the straight run including movable
        /// junctions; otherwise the node's own straight run is used. Null when the entity is not in
        /// a container.
        /// </summary>
        public virtual DbEntities GetRouteStraight(Viewport viewport, bool addMovableJunction)
        {
            ContainerNode containerNode = GetContainerNode();
            if (containerNode != null)
            {
                List<ContainerNode> list;
                if (addMovableJunction)
                {
                    list = GetContainer().GetStraightWithMovableJunction(containerNode);
                }
                else
                {
                    list = containerNode.GetStraight();
                }

                GC.KeepAlive(this);
                return GetEntities(list, viewport);
            }

            return null;
        }

        /// <summary>
        /// Same straight run without movable junctions.
        /// </summary>
        public virtual DbEntities GetRouteStraight(Viewport viewport)
        {
            return GetRouteStraight(viewport, addMovableJunction: false);
        }
    }
}
