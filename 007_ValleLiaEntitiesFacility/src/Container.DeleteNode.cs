/*
 * Deletes nodes from the container's node graph and reconnects the neighbours that remain. The
 * DeleteNode overloads form a chain: DeleteNode(node, routenode, deleteDistance) calls the (node,
 * routenode, deletePermission, deleteDistance) overload, which finds the main node across the
 * route. The five-argument overload then picks which of the two nodes survives. The four-argument
 * list overload trims the route list between them, and the three-argument overload moves the
 * deleted node's links onto the survivor and deletes the entities. Each DeleteEntity call here is
 * followed by moving the shared Nodes reference onto a surviving node if it pointed at the deleted
 * one, and ElDeleteNode and RemoveNodeByVerticalRoute apply narrower collapses of their own.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Xml.Serialization;
using System.Security.Permissions;
using System.Xml.Schema;
using ValleLia.Forms;
using ValleLia.Forms.Controls;
using ValleLia.Primitives;
using ValleLia.Databases;
using ValleLia.Drawing;
using ValleLia.Entities;
using ValleLia.Entities.FacilityItems;
using ValleLia.Tools;
using ValleLia.Math;
using Point = ValleLia.Math.Point;
using Line = ValleLia.Math.Line;
using Vector = ValleLia.Math.Point;

namespace ValleLia.Entities.Facility
{
	public partial class Container : SystemEntity, IMove, IFireCompartmentRoute
	{
		/// <summary>
		/// Merges deletenode into node0 and deletes deleteroutenode, the route node between them;
		/// node0 survives and takes over deletenode's parent and branches. When node0 is
		/// deletenode, or node0 already links to both deletenode's parent and its first branch,
		/// only the route node is unlinked and deleted. Both paths return true and leave node0
		/// flagged for remaking.
		/// </summary>
		private bool DeleteNode(ContainerNode node0, ContainerNode deletenode, ContainerNode deleteroutenode)
		{
            ContainerNode locknode;
            List<ContainerNode> route;
            List<ContainerNode> node0route;

            int port;
            int i;
            int k;
            ContainerNode node;
            bool lap = false;

            // Both ends lose their notches before any link changes, on every path through the
            // method.
            RemoveNotch(node0);
            RemoveNotch(deletenode);

            // lap is set when deletenode sits between a parent and at least one branch and node0
            // already links to both of them; the merge is then skipped and only the route node is
            // removed.
            if (deletenode.Parent != null && deletenode.BranchNodeCount > 0)
            {
                if (node0.IsBranchOrParent(deletenode.Parent) && node0.IsBranchOrParent(deletenode.get_Branch(0)))
                    lap = true;
            }
            if (!Object.ReferenceEquals(node0, deletenode) && !lap)
            {
                // When the third entry of the crank route has ID 0 and its WorkID still names the
                // route node that is about to be deleted, the WorkID is moved to the last node of
                // that route. The same is done for the route towards node0.
                route = GetCrankRoute(deleteroutenode, deletenode);
               
                if (route != null && route[2].ID == 0 && route[2].WorkID == deleteroutenode.ID)
                {
                    int count = route.Count - 1;
                    route[2].WorkID = route[count].ID;
                }
                node0route = GetCrankRoute(deleteroutenode, node0);
                if (node0route != null && node0route[2].ID == 0 && node0route[2].WorkID == deleteroutenode.ID)
                {
                    k = node0route.Count - 1;
                    node0route[2].WorkID = node0route[k].ID;
                }


                // port keeps node0's port number towards the route node, but only when node0's
                // parts can't change and deletenode has exactly two connections; it is reapplied
                // below to the link that replaces the deleted one. Zero means there is nothing to
                // restore.
                port = 0;
                if (!node0.Movement.CanChangeParts() && deletenode.ParentNodeCount + deletenode.BranchNodeCount == 2)
                {
                    port = node0.GetPortNo(deleteroutenode);
                }
                // Each port number is read while the link still exists, then removed together with
                // the side link, so neither end refers to the route node once it is deleted.
                if (node0.IsBranchOrParent(deleteroutenode))
                {
                    short dno = (short)node0.GetPortNo(deleteroutenode);
                    node0.PortNo.Remove(dno);
                    node0.RemoveOfNodeSide(deleteroutenode);
                }
                if (deletenode.IsBranchOrParent(deleteroutenode))
                {
                    short dno = (short)deletenode.GetPortNo(deleteroutenode);
                    deletenode.PortNo.Remove(dno);
                    deletenode.RemoveOfNodeSide(deleteroutenode);
                }
                // Every node still linked to node0 is flagged RemakeUnconditional. This runs after
                // the route node is unlinked, so that node is skipped, and before deletenode's
                // neighbours are attached, so they are not flagged here.
                i = 0;
                if (0 < node0.ParentNodeCount + node0.BranchNodeCount)
                {
                    do
                    {
                        node = node0.GetRouteNode(i);
                        if (node != null)
                        {
                            node.FlagOr = ContainerNode.WorkFlag.RemakeUnconditional;
                        }
                        ++i;
                    }
                    while (i < node0.ParentNodeCount + node0.BranchNodeCount);
                }

                // deletenode's parent is reattached to node0: it becomes a branch of node0 when
                // node0 already has a parent, otherwise node0 is added as a branch of it.
                locknode = deletenode.Parent;
                if (locknode != null)
                {
                    locknode.RemoveOfNodeSide(deletenode);
                    if (node0.Parent != null)
                    {
                        node0.AddBranch(locknode);
                    }
                    else
                    {
                        locknode.AddBranch(node0);
                    }
                }
                // Each branch of deletenode is unlinked from it and added as a branch of node0.
                // Afterwards locknode holds the last node moved (the last branch, or the parent if
                // there were no branches), and that link receives the saved port below.
                i = 0;
                if (0 < deletenode.BranchNodeCount)
                {
                    do
                    {
                        locknode = deletenode.get_Branch(i);
                        locknode.RemoveOfNodeSide(deletenode);
                        node0.AddBranch(locknode);
                        ++i;
                    }
                    while (i < deletenode.BranchNodeCount);
                }
                // The saved port is written to the slot of node0 that now points at locknode: the
                // parent port, or the branch port at its index, appended when Branches is too
                // short. Example: with two entries in Branches and locknode at index 2, the port
                // is added as a third entry.
                if (port != 0)
                {
                    if (node0.IsParent(locknode))
                    {
                        node0.PortNo.Parent = (short)port;
                    }
                    else
                    {
                        int no = node0.GetBranchIndex(locknode);
                        if (node0.PortNo.Branches.Count <= no)
                        {
                            node0.PortNo.Branches.Add((short)port);
                        }
                        else
                        {
                            node0.PortNo.Branches[no] = (short)port;
                        }
                    }
                }

                // Links are cleared before each deletion, and if the Nodes reference pointed at a
                // deleted node it is moved to node0.
                deletenode.LinkageClear();
                DeleteEntity(deletenode);
                if (Object.ReferenceEquals(deletenode, Nodes))
                {
                    Nodes = node0;
                }
                deleteroutenode.LinkageClear();
                DeleteEntity(deleteroutenode);
                if (Object.ReferenceEquals(deleteroutenode, Nodes))
                {
                    Nodes = node0;
                }
                // A turnable node0 with other than one connection only gets RemakeShape. A node0
                // left with one connection, or one that can't turn, gets RemakeUnconditional.
                if (node0.Movement.CanTurn() && node0.ParentNodeCount + node0.BranchNodeCount != 1)
                {
                    node0.FlagOr = ContainerNode.WorkFlag.RemakeShape;
                }
                else
                {
                    node0.FlagOr = ContainerNode.WorkFlag.RemakeUnconditional;
                }
                // TrimNode runs both before and after SetOrignPoint, so the node is trimmed again
                // against its recomputed origin.
                TrimNode(node0);
                SetOrignPoint(node0);
                TrimNode(node0);
                return true;
            }
            else
            {
                // Same-node or lap case: only the route node goes. With lap, deletenode is a
                // separate node that is still linked to the route node, so it is unlinked as well
                // but kept.
                node0.RemoveOfNodeSide(deleteroutenode);
                if (lap)
                    deletenode.RemoveOfNodeSide(deleteroutenode);
                deleteroutenode.LinkageClear();
                DeleteEntity(deleteroutenode);
                if (Object.ReferenceEquals(deleteroutenode, Nodes))
                {
                    Nodes = node0;
                }
                node0.FlagOr = ContainerNode.WorkFlag.RemakeUnconditional;
                // GC.KeepAlive(this) only keeps the container reachable up to this point; it
                // changes no state.
                GC.KeepAlive(this);
                return true;
            }
        }

		/// <summary>
		/// Chooses which of node and nextnode survives and passes the survivor first to the
		/// four-argument overload, which deletes the other one. Checks run in a fixed order and the
		/// first match decides: fixed parts, wedge nodes, zero IDs, turn rules without permission,
		/// "S" shapes, turnability, and then rectangular duct subsets. deletePermission only steers
		/// this choice and is not passed on. Null arguments give false.
		/// </summary>
		private bool DeleteNode(ContainerNode node, ContainerNode nextnode, List<ContainerNode> routenode, bool deletePermission, bool deleteDistance)
		{
            PartsSubSet PartsSubSet0;
            PartsSubSet PartsSubSet1;
            FacilityEntity locknode = null;
            FacilityEntity locknextnode = null;

            if (node != null && nextnode != null && routenode != null)
            {
                // A node whose parts can't change is kept and nextnode is deleted. This only
                // happens when nextnode is a turnable "S" shape, or when node has a poly header
                // part and nextnode is turnable, changeable and has two connections. Any other
                // pair returns false.
                if (!node.Movement.CanChangeParts())         // node == routenode
                {
                    string shapeType = "S";
                    if (nextnode.Movement.ShapeType == shapeType && nextnode.Movement.CanTurn())
                    {
                        GC.KeepAlive(this);
                        return DeleteNode(node, nextnode, routenode, deleteDistance);
                    }
                    locknode = null;
                    if (IsPolyHeaderParts(node, ref locknode) && nextnode.Movement.CanChangeParts() && nextnode.Movement.CanTurn() && nextnode.ParentNodeCount + nextnode.BranchNodeCount == 2)
                    {
                        GC.KeepAlive(this);
                        return DeleteNode(node, nextnode, routenode, deleteDistance);
                    }
                    return false;
                }
                // Mirror of the rule above with the roles swapped: a nextnode whose parts can't
                // change is kept and node is deleted.
                if (!nextnode.Movement.CanChangeParts())         // nextnode == routenode
                {
                    string shapeType = "S";
                    if (node.Movement.ShapeType == shapeType && node.Movement.CanTurn())
                    {
                        GC.KeepAlive(this);
                        return DeleteNode(nextnode, node, routenode, deleteDistance);
                    }
                    locknextnode = null;
                    if (IsPolyHeaderParts(nextnode, ref locknextnode) && node.Movement.CanChangeParts() && node.Movement.CanTurn() && node.ParentNodeCount + node.BranchNodeCount == 2)
                    {
                        GC.KeepAlive(this);
                        return DeleteNode(nextnode, node, routenode, deleteDistance);
                    }
                    return false;
                }
                // A wedge node is always the one kept, and CanDeleteNode decides whether the other
                // may go. The four-argument overload returns false if it is ever asked to delete a
                // wedge.
                if (node.IsWedgeNode())
                {
                    if (CanDeleteNode(node, nextnode, routenode))
                    {
                        return DeleteNode(node, nextnode, routenode, deleteDistance);
                    }
                    return false;
                }
                if (nextnode.IsWedgeNode())
                {
                    if (CanDeleteNode(nextnode, node, routenode))
                    {
                        return DeleteNode(nextnode, node, routenode, deleteDistance);
                    }
                    return false;
                }
                // The node with ID 0 is the one deleted when the other ID is nonzero. Example:
                // node.ID 15 and nextnode.ID 0 keeps node and deletes nextnode.
                if (nextnode.ID == 0 && node.ID != 0)
                {
                    GC.KeepAlive(this);
                    return DeleteNode(node, nextnode, routenode, deleteDistance);
                }
                if (nextnode.ID != 0 && node.ID == 0)
                {
                    GC.KeepAlive(this);
                    return DeleteNode(nextnode, node, routenode, deleteDistance);
                }
                // Without permission, a pair with a non-turning end is handled only when the other
                // end can turn and both are "S" shapes; the non-turning end is kept. Every other
                // pair with a non-turning end returns false, and pairs where both ends can turn
                // fall through.
                if (!deletePermission)
                {
                    if (!node.Movement.CanTurn())
                    {
                        if (nextnode.Movement.CanTurn())
                        {
                            string shapeType = "S";
                            if (node.Movement.ShapeType == shapeType)
                            {
                                string shapeType2 = "S";
                                if (nextnode.Movement.ShapeType == shapeType2)
                                {
                                    GC.KeepAlive(this);
                                    return DeleteNode(node, nextnode, routenode, deleteDistance);
                                }
                            }
                        }
                        return false;
                    }
                    if (!nextnode.Movement.CanTurn())
                    {
                        if (node.Movement.CanTurn())
                        {
                            string shapeType = "S";
                            if (node.Movement.ShapeType == shapeType)
                            {
                                string shapeType2 = "S";
                                if (nextnode.Movement.ShapeType == shapeType2)
                                {
                                    GC.KeepAlive(this);
                                    return DeleteNode(nextnode, node, routenode, deleteDistance);
                                }
                            }
                        }
                        return false;
                    }
                }
                // When exactly one of the two is an "S" shape, that one is deleted and the other
                // is kept.
                string shapeType3 = "S";
                if (node.Movement.ShapeType == shapeType3)
                {
                    string shapeType2 = "S";
                    if (nextnode.Movement.ShapeType != shapeType2)
                    {
                        GC.KeepAlive(this);
                        return DeleteNode(nextnode, node, routenode, deleteDistance);
                    }
                }
                string shapeType4 = "S";
                if (node.Movement.ShapeType != shapeType4) {
                    string shapeType5 = "S";
                    if (nextnode.Movement.ShapeType == shapeType5)
                    {
                        GC.KeepAlive(this);
                        return DeleteNode(node, nextnode, routenode, deleteDistance);
                    }
                }
                // Between a turnable node and a non-turning node, the non-turning one is kept.
                if (node.Movement.CanTurn() && !nextnode.Movement.CanTurn())
                {
                    GC.KeepAlive(this);
                    return DeleteNode(nextnode, node, routenode, deleteDistance);
                }
                if (!node.Movement.CanTurn() && nextnode.Movement.CanTurn())
                {
                    GC.KeepAlive(this);
                    return DeleteNode(node, nextnode, routenode, deleteDistance);
                }
                // Last tie-breaker: when only nextnode's part subset is a rectangular duct,
                // nextnode is kept; otherwise node is kept. A subset that isn't found on either
                // side skips this comparison.
                PartsSubSet0 = FindPartsSubSet(node.PartsSubSetID);
                PartsSubSet1 = FindPartsSubSet(nextnode.PartsSubSetID);
                if (PartsSubSet0 != null && PartsSubSet1 != null && PartsSubSet1.IsRectDuct() && !PartsSubSet0.IsRectDuct())
                {
                    GC.KeepAlive(this);
                    return DeleteNode(nextnode, node, routenode, deleteDistance);
                }
                return DeleteNode(node, nextnode, routenode, deleteDistance);
            }
            return false;
        }

		/// <summary>
		/// Deletes deletenode into node0 along deleteroutenode, a route list that is edited in
		/// place. The first route node in the list must have at most two connections. When the ends
		/// overlap along the route (lap), the nodes between them are removed and the three-argument
		/// overload merges the two ends; otherwise inverted route nodes along the list are
		/// collapsed. Returns true only for the lap case or through ConnectNode(node0).
		/// </summary>
		private bool DeleteNode(ContainerNode node0, ContainerNode deletenode, List<ContainerNode> deleteroutenode, bool deleteDistance)
		{
            ContainerNode n = null;
            List<ContainerNode> locknode5 = null;
            ContainerNode routenode = null;
            FacilityEntity locknode1 = null;
            
            if (node0 != null && deletenode != null && deleteroutenode != null && deleteroutenode.Count != 0)
            {
                if (deletenode.IsWedgeNode())
                {
                    GC.KeepAlive(this);
                    return false;
                }
                int i;
                // routenode is the first entry whose movement is a route; if there is none the
                // method returns false.
                for (i = 0; i < deleteroutenode.Count; ++i)
                {
                    if (deleteroutenode[i].Movement.IsRoute())
                    {
                        routenode = deleteroutenode[i];
                        break;
                    }
                }
                if (routenode != null && routenode.ParentNodeCount + routenode.BranchNodeCount <= 2)
                {
                    bool lap = false;
                    locknode1 = null;
                    // For a poly header at node0, lap is decided geometrically: node0's origin is
                    // projected onto the route line and compared with deletenode's origin within
                    // 0.02. Example: origin (10,0,5) projected onto a route along X through the
                    // origin gives (10,0,0), and a deletenode origin of (10,0,0.01) is 0.01 away,
                    // so it counts as near.
                    if (IsPolyHeaderParts(node0, ref locknode1)) {
                        Point p = node0.Movement.OrignPoint;
                        Point sp = deletenode.Movement.OrignPoint;
                        Line route = routenode.Movement.GetLine();
                        p = route.Project(p);
                        p = p - sp;
                        double d = p.Length();
                        if (Calc.IsNearZero(d, 0.02) && locknode1 != null && deletenode.ParentNodeCount + deletenode.BranchNodeCount == 2)
                        {
                            // n is deletenode's other route node: the first of its route nodes 0
                            // and 1 that exists and isn't routenode, or null if neither qualifies.
                            n = deletenode.GetRouteNode(0);
                            if (n == null || Object.ReferenceEquals(n, routenode))
                            {
                                n = deletenode.GetRouteNode(1);
                                if (n == null || Object.ReferenceEquals(n, routenode))
                                {
                                    n = null;
                                }
                            }
                            if (n != null) {
                                // For T and C headers, chained item 1 decides; for L headers, item
                                // 1 or item 2 may decide. lap holds when IsVertical is true
                                // between that item's vector and both n's vector and the route's
                                // vector.
                                if ((locknode1.IsPolyHeader_T() || locknode1.IsPolyHeader_C()) && locknode1.ChainedItems[1] != null)
                                {
                                    lap = locknode1.ChainedItems[1].Vector.IsVertical(n.Movement.Vector) && locknode1.ChainedItems[1].Vector.IsVertical(routenode.Movement.Vector);
                                }
                                else if (locknode1.IsPolyHeader_L() && locknode1.ChainedItems[1] != null && locknode1.ChainedItems[2] != null)
                                {
                                    if (locknode1.ChainedItems[1].Vector.IsVertical(n.Movement.Vector) && locknode1.ChainedItems[1].Vector.IsVertical(routenode.Movement.Vector))
                                    {
                                        lap = true;
                                    }
                                    else if (locknode1.ChainedItems[2].Vector.IsVertical(n.Movement.Vector) && locknode1.ChainedItems[2].Vector.IsVertical(routenode.Movement.Vector))
                                    {
                                        lap = true;
                                    }
                                }
                            }
                        }
                    
                    } else {
                        // Any other node0 uses IsLapOverRoute. locknode1 is cleared so that the
                        // poly header rotation at the end is skipped.
                        locknode1 = null;
                        lap = IsLapOverRoute(node0, deletenode, deleteroutenode, deleteDistance);
                    }
                   
                    if (lap)
                    {
                        // Each end node that is missing from the list is added at the start, at
                        // the end, or at both, depending on which end entry it links to.
                        DeleteSingleLine(deleteroutenode, true);
                        if (!deleteroutenode.Contains(node0))
                        {
                            if (node0.IsBranchOrParent(deleteroutenode[0]) || node0.IsBranchOrParentSide(deleteroutenode[0]))
                            {
                                deleteroutenode.Insert(0, node0);
                            }
                            if (node0.IsBranchOrParent(deleteroutenode[deleteroutenode.Count - 1]) || node0.IsBranchOrParentSide(deleteroutenode[deleteroutenode.Count - 1]))
                            {
                                deleteroutenode.Add(node0);
                            }
                        }
                        if (!deleteroutenode.Contains(deletenode))
                        {
                            if (deletenode.IsBranchOrParent(deleteroutenode[0]) || deletenode.IsBranchOrParentSide(deleteroutenode[0]))
                            {
                                deleteroutenode.Insert(0, deletenode);
                            }
                            if (deletenode.IsBranchOrParent(deleteroutenode[deleteroutenode.Count - 1]) || deletenode.IsBranchOrParentSide(deleteroutenode[deleteroutenode.Count - 1]))
                            {
                                deleteroutenode.Add(deletenode);
                            }
                        }
                        // Non-route nodes next to the head are unlinked one at a time, stopping at
                        // the first route node or when two entries remain. Example: [node0, a, b,
                        // route, ...] removes a and then b, leaving [node0, route, ...].
                        if (deleteroutenode.Count > 2)
                        {
                            while (!deleteroutenode[1].Movement.IsRoute())
                            {
                                RemoveNode(deleteroutenode[0], deleteroutenode[1]);
                                deleteroutenode.RemoveAt(1);
                                if (deleteroutenode.Count <= 2)
                                    break;
                            }
                        }
                        // The same trimming runs from the tail, removing the entry just before the
                        // last one each time.
                        if (deleteroutenode.Count > 2)
                        {
                            while (!deleteroutenode[deleteroutenode.Count - 2].Movement.IsRoute())
                            {
                                int no0 = deleteroutenode.Count - 2;
                                int no1 = deleteroutenode.Count - 1;
                                RemoveNode(deleteroutenode[no1], deleteroutenode[no0]);
                                deleteroutenode.RemoveAt(deleteroutenode.Count - 2);
                                if (deleteroutenode.Count <= 2)
                                    break;
                            }
                        }
                        // With both ends removed, the list holds only the nodes between them, and
                        // its first entry is passed below as the route node.
                        deleteroutenode.Remove(node0);
                        deleteroutenode.Remove(deletenode);

                        // When node0 has one connection, the parts on its path to the route are
                        // stored as a work path: the PartsFolderFullID of each node strictly
                        // between the path's ends, joined with "$" and written twice between "|"
                        // separators. Example: A and B give "$A$B", then "A$B", stored as
                        // "|A$B|A$B". Only a path that contains the route node is used.
                        if (node0.ParentNodeCount + node0.BranchNodeCount == 1)
                        {
                            for (int k = 0; k < node0.ParentNodeCount + node0.BranchNodeCount; ++k)
                            {
                                List<ContainerNode> delnodes = node0.GetNodesToRouteNode(k);
                                
                                if (delnodes != null && delnodes.Count > 2 && delnodes.Contains(deleteroutenode[0]))
                                {
                                    string path = "";
                                    for (int j = 1; j < delnodes.Count - 1; ++j)
                                    {
                                        FacilityEntity delnode;
                                        delnode = FindFacilityEntity(delnodes[j]);
                                        if (delnode != null)
                                        {
                                            string header = "$";
                                            path += header + delnode.PartsFolderFullID;
                                        }
                                    }
                                    if (path.Length > 1)
                                    {
                                        path = path.Substring(1);
                                    }
                                    string sep = "|";
                                    node0.SetWorkPath(sep + path + sep + path);
                                    break;
                                }
                            }
                        }
                        // Notches come off both ends before the remaining route nodes are
                        // unlinked.
                        RemoveNotch(node0);
                        RemoveNotch(deletenode);

                        // Every entry after the first is unlinked from the first, leaving only
                        // deleteroutenode[0].
                        if (deleteroutenode.Count > 1)
                        {
                            do
                            {
                                RemoveNode(deleteroutenode[0], deleteroutenode[1]);
                                deleteroutenode.RemoveAt(1);
                            }
                            while (deleteroutenode.Count > 1);
                        }
                        // For each end, a two-node cleanout joint chain that doesn't contain the
                        // remaining route node is removed together with the notch on its second
                        // node.
                        locknode5 = GetJointwithCleanoutNodes(node0, Database, false);
                        if (locknode5 != null && locknode5.Count == 2)
                        {
                            if (!locknode5.Contains(deleteroutenode[0]))
                            {
                                RemoveNotch(locknode5[1]);
                                RemoveNodeIncludeLastNode(node0, locknode5);
                            }
                        }
                        locknode5 = GetJointwithCleanoutNodes(deletenode, Database, false);
                        if (locknode5 != null && locknode5.Count == 2)
                        {
                            if (!locknode5.Contains(deleteroutenode[0]))
                            {
                                RemoveNotch(locknode5[1]);
                                RemoveNodeIncludeLastNode(deletenode, locknode5);
                            }
                        }
                        // The three-argument overload moves deletenode's neighbours onto node0 and
                        // deletes deletenode and the route node.
                        if (deleteroutenode.Count > 0)
                        {
                            DeleteNode(node0, deletenode, deleteroutenode[0]);
                        }
                        // node0 is reconnected along the remaining route node's vector, and a poly
                        // header found for node0 above is rotated to match.
                        Point ftpoint = deleteroutenode[0].Movement.Vector;
                        ConnectNode(node0, ftpoint);
                        if (locknode1 != null && node0.ID == locknode1.ID) {
                            RotatePolyHeader(node0, locknode1);
                        }
                        return true;
                    }
                    // Non-lap case: the list is closed with node0 at the start and deletenode at
                    // the end, then turned so that an inverted entry comes first. Example: if only
                    // the last entry is an inversion, the list is reversed; if neither end is one,
                    // nothing is collapsed.
                    if (!deleteroutenode.Contains(node0))
                    {
                        deleteroutenode.Insert(0, node0);
                    }
                    if (!deleteroutenode.Contains(deletenode))
                    {
                        deleteroutenode.Add(deletenode);
                    }
                    if (deleteroutenode[deleteroutenode.Count - 1].Movement.IsInversion())
                    {
                        deleteroutenode.Reverse();
                    }
                    else if (!deleteroutenode[0].Movement.IsInversion())
                    {
                        // && binds tighter than || here: node0 is reconnected for a question part
                        // when the command isn't CutlengthM, or when the first entry is
                        // shape-flexible and node0 has two connections.
                        if (CommandName != "CutlengthM" && IsQuestionParts(node0) || deleteroutenode[0].Movement.IsShapeFlexible() && node0.ParentNodeCount + node0.BranchNodeCount == 2)
                        {
                            GC.KeepAlive(this);
                            return ConnectNode(node0);
                        }
                        return false;
                    }
                    // Scans from index 1. Each inverted route node is remembered in no, and the
                    // first non-inverted route node ends the scan. A main node reached after an
                    // inverted route is merged into deleteroutenode[0] through that route by the
                    // three-argument overload, and no is then reset. This path ends with false
                    // whatever was merged.
                    i = 1;
                    int no = 0;
                    if (1 < deleteroutenode.Count)
                    {
                        do
                        {
                            if (deleteroutenode[i].Movement.IsRoute())
                            {
                                if (!deleteroutenode[i].Movement.IsInversion())
                                {
                                    break;
                                }
                                no = i;
                            }
                            else if (no != 0 && deleteroutenode[i].IsMainNode())
                            {
                                DeleteSingleLine(deleteroutenode, true);
                                DeleteNode(deleteroutenode[0], deleteroutenode[i], deleteroutenode[no]);
                                no = 0;
                            }
                            ++i;
                        }
                        while (i < deleteroutenode.Count);
                    }
                    GC.KeepAlive(this);
                    return false;
                }
                GC.KeepAlive(this);
                return false;
            }
            GC.KeepAlive(this);
            return false;
        }

		/// <summary>
		/// Deletes node across routenode. It finds exnode, the main node on the other side of the
		/// route, then either hands the pair to the survivor-choosing overload or, for module or
		/// route nodes, removes a flanged proxy pair directly. node must be on routenode's parent
		/// side or first-branch side; otherwise the result is false.
		/// </summary>
		private bool DeleteNode(ContainerNode node, ContainerNode routenode, bool deletePermission, bool deleteDistance)
		{
            List<ContainerNode> locknodes;
            ContainerNode exnode;
            bool permission;
            Point exp;
            Point rp;
            List<ContainerNode> locknode1 = null;
            List<ContainerNode> locknode2 = null;
            FacilityEntity locknode0 = null;
            FacilityEntity locknode3 = null;
            FacilityEntity locknode4 = null;
            
            if (node != null && routenode != null)
            {
                locknodes = null;
                // locknodes runs from routenode to the main node on the side opposite node, and
                // its last entry is exnode.
                if (routenode.Parent != null && routenode.IsNodeSide(node, routenode.Parent))
                {
                    locknodes = routenode.GetNodesToMainNodeOfOtherNodeSide(routenode.Parent);
                }
                else if (routenode.get_Branch(0) != null && routenode.IsNodeSide(node, routenode.get_Branch(0)))
                {
                    locknodes = routenode.GetNodesToMainNodeOfOtherNodeSide(routenode.get_Branch(0));
                }
                if (locknodes != null && locknodes.Count >= 2)
                {
                    exnode = locknodes[locknodes.Count - 1];
                    if (exnode == null)
                    {
                        GC.KeepAlive(this);
                        return false;
                    }
                    // rp belongs to exnode and exp to node. A poly header end is projected onto
                    // the route line first, so an offset across the route doesn't count. Example:
                    // rp (0,0,0) and exp (0.01,0,0) are 0.01 apart, within 0.02, so deletion is
                    // permitted even without deletePermission.
                    Line exLine = GetExpandOrignPoint(exnode, node, routenode);
                    rp = exLine.S;
                    exp = exLine.E;
                    locknode0 = null;
                    if (IsPolyHeaderParts(exnode, ref locknode0))
                    {
                        Line route = routenode.Movement.GetLine();
                        rp = route.Project(rp);
                    }
                    if (IsPolyHeaderParts(node, ref locknode0))
                    {
                        Line route = routenode.Movement.GetLine();
                        exp = route.Project(exp);
                    }
                    permission = deletePermission;
                    Point dif = rp - exp;
                    double dis = dif.Length();
                    // Ends that nearly coincide always get permission. Ends that lie apart, when
                    // deleteDistance is set and neither is a wedge, are not deleted: node is only
                    // reconnected under the question-part or shape-flexible rule, else the result
                    // is false. Otherwise permission stays as passed in.
                    if (Calc.IsNearZero(dis, 0.02))
                    {
                        permission = true;
                    }
                    else if (!node.IsWedgeNode() && !exnode.IsWedgeNode() && deleteDistance)
                    {
                        if (CommandName != "CutlengthM" && IsQuestionParts(node) || routenode.Movement.IsShapeFlexible() && node.ParentNodeCount + node.BranchNodeCount == 2)
                        {
                            GC.KeepAlive(this);
                            return ConnectNode(node);
                        }
                        return false;
                    }
                    // Ordinary nodes go to the survivor-choosing overload, with the path to exnode
                    // as the route list.
                    if (!IsModuleNodeAndRouteNode(node) && !IsModuleNodeAndRouteNode(exnode))
                    {
                        return DeleteNode(node, exnode, locknodes, permission, deleteDistance);
                    }
                    else
                    {
                        // Module or route nodes are removed here only when both are proxies at
                        // nearly the same origin and each side of the route ends in a flange pair.
                        // In each pair, the entry before the last is not a module node but has a
                        // flange, and the node reached from the last entry across it is a module
                        // node with a flange.
                        if (node.Movement.IsProxy() && exnode.Movement.IsProxy())
                        {
                            Point ftp = exnode.Movement.OrignPoint;
                            Point src = node.Movement.OrignPoint;

                            if (src.IsNear(ftp))
                            {
                                bool frun = false;
                                bool brun = false;
                                locknode1 = routenode.GetNodesToMainNodeOfParentSide();
                                locknode2 = routenode.GetNodesToMainNodeOfBranchSide();
                                if (locknode1 != null && locknode1.Count > 1) {
                                    locknode3 = null;
                                    if (!IsModuleNode(locknode1[locknode1.Count - 2], ref locknode3) && locknode3 != null && locknode3.IsFlange())
                                    {
                                        int no0 = locknode1.Count - 2;
                                        int no1 = locknode1.Count - 1;
                                        ContainerNode frref = locknode1[no1].GetNodeToBranchingNodeOfOtherNodeSide(locknode1[no0]);
                                        if (IsModuleNode(frref, ref locknode3) && locknode3 != null) {
                                            if (locknode3.IsFlange() == true) {
                                                frun = true;
                                            }
                                        }
                                    }
                                }
                                if (locknode2 != null && locknode2.Count > 1)
                                {
                                    locknode4 = null;
                                    if (!IsModuleNode(locknode2[locknode2.Count - 2], ref locknode4) && locknode4 != null && locknode4.IsFlange())
                                    {
                                        int no0 = locknode2.Count - 2;
                                        int no1 = locknode2.Count - 1;
                                        ContainerNode brref = locknode2[no1].GetNodeToBranchingNodeOfOtherNodeSide(locknode2[no0]);
                                        if (IsModuleNode(brref, ref locknode4) && locknode4 != null) {
                                            if (locknode4.IsFlange() == true) {
                                                brun = true;
                                            }
                                        }
                                    }
                                }
                                if (frun == true && brun == true) {
                                    // The last node on each side must have ID 0 or not be a module
                                    // node.
                                    if (locknode1[locknode1.Count - 1].ID == 0 || (locknode1[locknode1.Count - 1].ID != 0 && !IsModuleNode(locknode1[locknode1.Count - 1]))) {
                                        if (locknode2[locknode2.Count - 1].ID == 0 || (locknode2[locknode2.Count - 1].ID != 0 && !IsModuleNode(locknode2[locknode2.Count - 1]))) {
                                            int no0 = locknode1.Count - 1;
                                            // Notches along both sides are removed first.
                                            // RemoveNode is then applied from exnode when node has
                                            // ID 0 and exnode doesn't, and otherwise from node,
                                            // towards both routenode and the other end.
                                            RemoveNotchForRoute(locknode1[no0], locknode1[0]);
                                            int no1 = locknode2.Count - 1;
                                            RemoveNotchForRoute(locknode2[no1], locknode2[0]);
                                            if (node.ID == 0 && exnode.ID != 0)
                                            {
                                                RemoveNode(exnode, routenode);
                                                RemoveNode(exnode, node);
                                            }
                                            else
                                            {
                                                RemoveNode(node, routenode);
                                                RemoveNode(node, exnode);
                                            }
                                            return true;
                                        }
                                    }
                                }
                            }
                        }
                    }
                    return false;
                }
                GC.KeepAlive(this);
                return false;
            }
            return false;
        }

		/// <summary>
		/// Runs the full deletion with deletePermission set to false, so a non-turning pair is only
		/// deleted when the geometry or the "S" rules allow it.
		/// </summary>
		private bool DeleteNode(ContainerNode node, ContainerNode routenode, bool deleteDistance)
		{
      return DeleteNode(node, routenode, false, deleteDistance);
		}

		/// <summary>
		/// Collapses a nine-node run around a zero-length route at a node with two connections into
		/// a direct link. This happens when the rectangular El duct items at entries 2 and 6 are
		/// parallel, overlap and have equal size. Nodes with any other connection count are left
		/// unchanged.
		/// </summary>
		private void ElDeleteNode(ContainerNode node)
		{
			if (node != null && node.ParentNodeCount + node.BranchNodeCount == 2)
			{
				List<ContainerNode> delnodes;
				FacilityItems.ChainedItem t0;
				FacilityItems.ChainedItem t1;
				int no;
				List<ContainerNode> cutnodes;
				FacilityItems.ChainedItem x0;
				FacilityItems.ChainedItem x1;
				int no0;
				ContainerNode routenode;
				int i;
				for (i = 0; i < node.ParentNodeCount + node.BranchNodeCount; i++)
				{
					routenode = node.GetRouteNode(i);
					if (routenode != null)
					{
						Line routeOrignPoint = routenode.Movement.GetLine();
						if (Calc.IsNearZero(routeOrignPoint.Length()))
						{
							// delnodes is the crank route from the route node to node. When it has
							// more than four entries, the crank from the route node to its second
							// entry is put in front; each later entry is inserted at index 0, so
							// that part ends up reversed.
							delnodes = GetCrankRoute(routenode, node);
							if (delnodes != null)
							{
								if (delnodes.Count > 4)
								{
									cutnodes = GetCrankRoute(routenode, delnodes[1]);
									if (cutnodes != null && cutnodes.Count > 4)
									{
										for (no0 = 1; no0 < cutnodes.Count; no0++)
										{
											delnodes.Insert(0, cutnodes[no0]);
										}
									}
								}
								// Only a combined run of exactly nine entries is handled. If the
								// items at entries 0 and 8 overlap, entry 0 links straight to
								// entry 7 and entries 1 to 6 are deleted. Otherwise entry 0 links
								// to entry 5, entry 5's origin is recomputed, and entries 1 to 4
								// are deleted.
								if (delnodes.Count == 9)
								{
									x0 = GetChainedItem(delnodes[6]);
									x1 = GetChainedItem(delnodes[2]);
									if (x0 != null && x1 != null && x0.Vector.IsParallel(x1.Vector) && x0.Size.IsRectDuctType() && x0.Size.IsElCategory() && x0.IsLapOver_Part(x1, 0d) && x0.IsEqualsSize(x1, FacilityItems.Size.GetSizeTable(DocumentSettings)))
									{
										t0 = GetChainedItem(delnodes[8]);
										t1 = GetChainedItem(delnodes[0]);
										if (t0.Vector.IsParallel(t1.Vector))
										{
											if (t0.IsLapOver_Part(t1, 0d))
											{
												// Both neighbours are relinked to each other before
												// the inner nodes are deleted, and Nodes is moved to
												// entry 0 if it pointed at one of them.
												delnodes[7].ReplaceOfNodeSide(delnodes[6], delnodes[0]);
												delnodes[0].ReplaceOfNodeSide(delnodes[1], delnodes[7]);
												for (no = 1; no < 7; no++)
												{
													DeleteEntity(delnodes[no]);
													if (Object.ReferenceEquals(delnodes[no], Nodes))
													{
														Nodes = delnodes[0];
													}
												}
											}
											else
											{
												delnodes[5].ReplaceOfNodeSide(delnodes[4], delnodes[0]);
												delnodes[0].ReplaceOfNodeSide(delnodes[1], delnodes[5]);
												SetOrignPoint(delnodes[5]);
												for (no = 1; no < 5; no++)
												{
													DeleteEntity(delnodes[no]);
													if (Object.ReferenceEquals(delnodes[no], Nodes))
													{
														Nodes = delnodes[0];
													}
												}
                      }
                    }
                  }
                }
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
    /// Looks at the last route node in nodes. If it runs along the view normal (the Z axis when
    /// there is no viewport), the nodes after the previous route node are split off and removed,
    /// and the list is shifted vertically. The outer loop stops after this first route node either
    /// way.
    /// </summary>
    private void RemoveNodeByVerticalRoute(List<ContainerNode> nodes, Viewport viewport)
    {
        if (nodes != null && nodes.Count != 0)
        {
            int i;
            List<ContainerNode> divnodes;
            int no0 = -1;
            for (i = nodes.Count - 1; i >= 0; i--)
            {
                if (nodes[i].IsRoute())
                {
                    Point v = Point.ZVector;
                    if (viewport != null)
                    {
                        v = viewport.Normal;
                    }
                    Point p = nodes[i].Movement.Vector;
                    if (v.IsParallel(p))
                    {
                        ContainerNode srcnode;
                        // Scanning backwards, each turnable L-shaped main node sets no0 to its
                        // index, so no0 ends at the L nearest the previous route node. If no such
                        // L is found before that route node, nothing changes.
                        for (int j = i - 1; j >= 0; j--)
                        {
                            if (nodes[j].IsRoute())
                            {
                                if (no0 >= 0 && j >= 0)
                                {
                                    // vect is the Z difference between the last node's origin and
                                    // that L's origin. Example: the last node at Z 3.0 and the L
                                    // at Z 2.5 give (0,0,0.5). DivideNodes splits at route node j,
                                    // the first divided entry is dropped, and RemoveNodes removes
                                    // the rest. nodes are moved by vect unless it is near zero,
                                    // and the node RemoveNodes returns is appended.
                                    Point etp = nodes[nodes.Count - 1].Movement.OrignPoint;
                                    Point stp = nodes[no0].Movement.OrignPoint;
                                    Vector vect = new Vector(0, 0, etp.Z - stp.Z);
                                    divnodes = DivideNodes(nodes, j);
                                    if (divnodes != null && divnodes.Count > 0)
                                    {
                                        divnodes.RemoveAt(0);
                                    }
                                    srcnode = RemoveNodes(divnodes);
                                    if (!vect.IsNear())
                                    {
                                        MoveNode(nodes, vect);
                                    }
                                    nodes.Add(srcnode);
                                    GC.KeepAlive(this);
                                    return;
                                }
                                break;
                            }
                            else if (nodes[j].IsMainNode())
                            {
                                if (nodes[j].IsShapeL())
                                {
                                    no0 = (nodes[j].Movement.CanTurn() ? j : no0);
                                }
                            }
                        }
                    }
                    break;
                }
            }
            GC.KeepAlive(this);
            return;
        }
        GC.KeepAlive(this);
    }
  }
}
