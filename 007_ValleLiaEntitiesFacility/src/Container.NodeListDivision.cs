/*
 * Walks chains of container nodes, collects neighbouring nodes, picks the route nearest an item
 * and cuts node lists into parts by length, by branching node or by direction against a plane
 * normal. Each walk steps with GetNodeToBranchingNodeOfOtherNodeSide, passing the node it came
 * from so it keeps moving away from it. A visited list or collection stops each walk from looping.
 * The splitting and trimming helpers change the lists they are given in place, and the split
 * helpers return the cut-off tail as a new list. Every method keeps the instance alive with
 * GC.KeepAlive(this) before it returns.
 */
namespace ValleLia.Entities.Facility
{
    using Calc = ValleLia.Math.Calc;
    using Plane = ValleLia.Math.Plane;
    using Point = ValleLia.Math.Point;
    using Line = ValleLia.Math.Line;
    using DbEntities = ValleLia.Databases.DbEntities;
    using Viewport = ValleLia.Drawing.Viewport;
    using System;
    using System.Drawing;
    using System.Windows.Forms;
    using System.Collections.Generic;
    using System.Runtime.InteropServices;
    using ValleLia.Entities.FacilityItems;
    public partial class Container : SystemEntity, IMove, IFireCompartmentRoute
    {
        /// <summary>
        /// Builds the ordered chain of nodes that share one single ID and pass through node and
        /// routeNode. The result runs from the far end on node's side, through node and routeNode,
        /// to the far end on routeNode's side. It is empty when either argument is null, when no
        /// single ID can be chosen, or when the chain fails the final length and end checks.
        /// </summary>
        private List <ContainerNode> GetSingleLineNodes( ContainerNode node, ContainerNode routeNode)
        {
            ContainerNode node0;
            ContainerNode node1;
            List <ContainerNode> route;
            uint id;
            ContainerNodeCollection sorted;
            List <ContainerNode> returnvalue;

            route = new List <ContainerNode>();
            if (node != null && routeNode != null) {
                // The ID comes from node if node has exactly one single ID, otherwise from
                // routeNode if it has exactly one; a node with zero or several single IDs cannot
                // supply it.
                if (node.SingleIDCount == 1) {
                    id = node.get_SingleID(0);
                }
                else if (routeNode.SingleIDCount == 1) {
                    id = routeNode.get_SingleID(0);
                }
                else {
                    id = 0u;
                }
                // An ID of 0 means neither node had exactly one single ID, so no walk is made and
                // the empty list is returned.
                if (id != 0u) {
                    ContainerNode preNode;
                    // sorted is shared by both walks, so the second walk stops at any node the
                    // first walk already took, and neither walk can loop around a closed chain.
                    sorted = new ContainerNodeCollection();
                    ContainerNode prenode0 = node;
                    node0 = routeNode;
                    // A node joins the chain if it carries the ID, or if its movement is neither a
                    // route nor able to change parts, so such plain nodes between tagged ones do
                    // not end the chain.
                    while (!sorted.Contains(node0) && (node0.FindSingleID(id) >= 0 || !node0.Movement.IsRoute() && !node0.Movement.CanChangeParts())) {
                        route.Add(node0);
                        sorted.Add(node0);
                        // Steps to the next node on the side away from prenode0, the node just
                        // left; a null step ends this direction.
                        ContainerNode nextNode = node0.GetNodeToBranchingNodeOfOtherNodeSide(prenode0);
                        prenode0 = node0;
                        node0 = nextNode;
                        if (nextNode == null) {
                            break;
                        }
                    }
                    ContainerNode prenode1 = routeNode;
                    node1 = node;
                    // The second walk starts at node and moves away from routeNode, the mirror of
                    // the first walk.
                    while (!sorted.Contains(node1) && (node1.FindSingleID(id) >= 0 || !node1.Movement.IsRoute() && !node1.Movement.CanChangeParts())) {
                        // Inserting at the front keeps the list in path order, since this walk
                        // moves backwards from node.
                        route.Insert(0, node1);
                        sorted.Add(node1);
                        preNode = node1.GetNodeToBranchingNodeOfOtherNodeSide(prenode1);
                        prenode1 = node1;
                        node1 = preNode;
                        if (preNode == null) {
                            break;
                        }
                    }
                    if (route != null) {
                        // A chain needs at least three nodes and must start and end on nodes that
                        // are not routes; for example a chain of only node and routeNode is
                        // cleared here.
                        if (route.Count < 3 || route[0].IsRoute() || route[route.Count - 1].IsRoute()) {
                            route.Clear();
                        }
                    }
                }
            }
            System.GC.KeepAlive(this);
            returnvalue = route;
            return returnvalue;
        }


        /// <summary>
        /// Collects nodes near routeNode in three GetAroundNodes passes and returns a new
        /// collection, which is empty when routeNode is null.
        /// </summary>
        private ContainerNodeCollection GetNodes_NextNextNode( ContainerNode routeNode)
        {
            ContainerNodeCollection returnvalue;
            if (routeNode != null) {
                ContainerNodeCollection allNodes = new ContainerNodeCollection();
                routeNode.GetAroundNodes(allNodes);
                ContainerNodeCollection around = new ContainerNodeCollection();
                // The second pass gathers the neighbours of the first ring into the separate
                // collection around, so allNodes is not changed while it is being enumerated.
                foreach (ContainerNode aroundNode in allNodes) {
                    aroundNode.GetAroundNodes(around);
                }
                // The third pass adds the neighbours of each node in around to allNodes; around
                // itself is not merged into the result, only what this pass adds is.
                foreach (ContainerNode nextNode in around) {
                    nextNode.GetAroundNodes(allNodes);
                }
                System.GC.KeepAlive(this);
                returnvalue = allNodes;
                return returnvalue;
            }
            System.GC.KeepAlive(this);
            returnvalue = new ContainerNodeCollection();
            return returnvalue;
        }
        
        /// <summary>
        /// Returns the path node0 ... routeNode ... node1 found by walking out from routeNode in
        /// two directions, or null when routeNode is null, a walk revisits a node, or the walks do
        /// not end on node0 and node1 one each.
        /// </summary>
        private List <ContainerNode> GetNodes_RouteToNodes( ContainerNode routeNode, ContainerNode node0, ContainerNode node1)
        {
            List <ContainerNode> returnvalue;
            if (routeNode == null) {
                returnvalue = null;
                return returnvalue;
            }

            ContainerNode prenode;
            List <ContainerNode> left;
            left = new List <ContainerNode>();
            ContainerNode prenode0 = routeNode;
            // The left walk starts on the side away from routeNode.Parent; the right walk below
            // starts on the side away from routeNode's first branch.
            ContainerNode nextNode = routeNode.GetNodeToBranchingNodeOfOtherNodeSide(routeNode.Parent);
            if (nextNode != null) {
                do {
                    // Meeting a node already in this walk means the path loops back on itself, and
                    // the whole method gives null.
                    if (left.Contains(nextNode)) {
                        System.GC.KeepAlive(this);
                        returnvalue = null;
                        return returnvalue;
                    }
                    left.Add(nextNode);
                    // A walk ends as soon as it reaches either target node, so each list ends on
                    // node0, node1 or the last node before a null step.
                    if (object.ReferenceEquals(nextNode, node0) || object.ReferenceEquals(nextNode, node1)) {
                        break;
                    }
                    else {
                        // prenode holds the node before the current one, so the next step moves
                        // away from where the walk came from.
                        prenode = prenode0;
                        prenode0 = nextNode;
                        nextNode = nextNode.GetNodeToBranchingNodeOfOtherNodeSide(prenode);
                    }
                } while (nextNode != null);
            }
            List <ContainerNode> right;
            right = new List <ContainerNode>();
            prenode0 = routeNode;
            nextNode = routeNode.GetNodeToBranchingNodeOfOtherNodeSide(routeNode.get_Branch(0));
            if (nextNode != null) {
                do {
                    if (right.Contains(nextNode)) {
                        System.GC.KeepAlive(this);
                        returnvalue = null;
                        return returnvalue;
                    }
                    right.Add(nextNode);
                    if (object.ReferenceEquals(nextNode, node0) || object.ReferenceEquals(nextNode, node1)) {
                        break;
                    }
                    else {
                        prenode = prenode0;
                        prenode0 = nextNode;
                        nextNode = nextNode.GetNodeToBranchingNodeOfOtherNodeSide(prenode);
                    }
                } while (nextNode != null);
            }
            // Example: left [a, node0] and right [b, node1] give [node0, a, routeNode, b, node1].
            // If left ends on node0 but right does not end on node1, the mirrored branch below is
            // not tried and null is returned.
            if (left.Count > 0 && right.Count > 0) {
                if (object.ReferenceEquals(left[left.Count - 1], node0)) {
                    if (object.ReferenceEquals(right[right.Count - 1], node1)) {
                        left.Reverse();
                        left.Add(routeNode);
                        left.AddRange(right);
                        System.GC.KeepAlive(this);
                        returnvalue = left;
                        return returnvalue;
                    }
                }
                else if (object.ReferenceEquals(right[right.Count - 1], node0) && object.ReferenceEquals(left[left.Count - 1], node1)) {
                    right.Reverse();
                    right.Add(routeNode);
                    right.AddRange(left);
                    System.GC.KeepAlive(this);
                    returnvalue = right;
                    return returnvalue;
                }
            }
            returnvalue = null;
            return returnvalue;
        }
        
        
        
        /// <summary>
        /// Picks from routes the route node best aligned with item's direction and closest to it,
        /// or returns null when an argument is missing, routes is empty or no route passes the
        /// filters. Example with nonDirectionCheck: A and B have valvavan 1.0 and distances 5 and
        /// 2, and C has 0.5. The first pass keeps A; the second keeps B because 5 &gt; 2, assuming
        /// C's 0.5 falls outside the tolerance.
        /// </summary>
        private ContainerNode GetNearRouteNode( ChainedItem item, ContainerNode node, List <ContainerNode> routes, [MarshalAs(UnmanagedType.U1)] bool nonDirectionCheck, string sizeCategory)
        {
            ContainerNode returnvalue;
            if (item != null && node != null && routes != null && routes.Count > 0) {
                List <ContainerNode> filteredRoutes;
                int i;
                ContainerNode nearRoute;
                double sp;
                // subSet is cached between iterations and only looked up again when the next route
                // has a different PartsSubSetID.
                PartsSubSet subSet = null;
                filteredRoutes = new List <ContainerNode>();
                for (i = 0; i <= routes.Count - 1; i++) {
                    // With a non-empty sizeCategory, a route is kept only if its parts subset is
                    // found and has that size category; with a null or empty sizeCategory every
                    // route is kept.
                    if (!string.IsNullOrEmpty(sizeCategory)) {
                        if (subSet == null || subSet.ID != routes[i].PartsSubSetID) {
                            subSet = FindPartsSubSet(routes[i].PartsSubSetID);
                        }
                        if (subSet == null || subSet.GetSizeCategory() != sizeCategory) {
                            continue;
                        }
                    }
                    filteredRoutes.Add(routes[i]);
                }
                // minSp starts at -2.0 and sp at -1.0, but the first accepted route in either pass
                // replaces both, because nearRoute is still null then.
                double minSp = -2.0;
                nearRoute = null;
                sp = -1.0;
                if (nonDirectionCheck) {
                    for (i = 0; i <= filteredRoutes.Count - 1; i++) {
                        // valvavan is the component of the route's vector, taken from node, along
                        // item.Vector; the distance is from the route's node-side point to that
                        // point projected onto item.
                        Point vvNG = filteredRoutes[i].GetVector(node);
                        double valvavanNG = vvNG.ComponentsOfVector(item.Vector);
                        Point pointnG = filteredRoutes[i].GetRoutePointOfNodeSide(node);
                        Point nearG = item.Project(pointnG);
                        double spG = nearG.Distance(pointnG);
                        // When several routes share the highest valvavan value, the first one wins
                        // here. The later pass then breaks the tie by distance.
                        if (nearRoute == null || valvavanNG > minSp) {
                            nearRoute = filteredRoutes[i];
                            minSp = valvavanNG;
                            sp = spG;
                        }
                    }
                }
                // With nonDirectionCheck this pass starts from the first pass's winner and its
                // valvavan, and that route compares against itself with equal distance, so it
                // stays unless another tied route is strictly closer.
                for (i = 0; i <= filteredRoutes.Count - 1; i++) {
                    Point vv = filteredRoutes[i].GetVector(node);
                    double valvavan = vv.ComponentsOfVector(item.Vector);
                    // Without nonDirectionCheck, only routes that point forward along item
                    // (positive valvavan) and are not perpendicular to it are considered.
                    if (nonDirectionCheck || (valvavan > 0.0 && !vv.IsVertical(item.Vector))) {
                        // Without nonDirectionCheck the first route accepted here becomes the
                        // reference, and its valvavan is the value every later candidate must
                        // match.
                        if (nearRoute == null) {
                            nearRoute = filteredRoutes[i];
                            minSp = valvavan;
                            Point pointn = nearRoute.GetRoutePointOfNodeSide(node);
                            Point near = item.Project(pointn);
                            sp = near.Distance(pointn);
                        }
                        else {
                            // Among routes whose valvavan matches the best one within tolerance, the
                            // route whose node-side point lies closest to item's projection wins.
                            // Note that minSp is set only by the first route accepted in this
                            // loop, so routes with a higher valvavan are not preferred here.
                            if (Calc.IsNearValue(valvavan, minSp)) {
                                Point pointc = filteredRoutes[i].GetRoutePointOfNodeSide(node);
                                Point nearc = item.Project(pointc);
                                double spc = nearc.Distance(pointc);
                                if (sp > spc) {
                                    nearRoute = filteredRoutes[i];
                                    sp = spc;
                                }
                            }
                        }
                    }
                }
                System.GC.KeepAlive(this);
                returnvalue = nearRoute;
                return returnvalue;
            }
            System.GC.KeepAlive(this);
            returnvalue = null;
            return returnvalue;
        }
        
        /// <summary>
        /// Returns the index at which a node list should be split so that the route length from the
        /// first route onwards covers mainroutelength, or -1. Example: mainroutelength 10, first
        /// route at index 1 of length 4, then routes at 3 (length 3) and 5 (length 5), with
        /// turnable non-route nodes between them. The remainder is 6, then 3 at index 3, then -2 at
        /// index 5, so 5 is returned.
        /// </summary>
        private int GetDivideNodesIndexByLength(List <ContainerNode> nodes, double mainroutelength, Viewport viewport, [MarshalAs(UnmanagedType.U1)] bool canVerticalCheck, [MarshalAs(UnmanagedType.U1)] bool canTurnCheck)
        {
            List <ContainerNode> finalnodes;
            int i;
            int index = -1;
            finalnodes = new List <ContainerNode>();
            if (nodes != null && nodes.Count > 0) {
                // Routes parallel to planenormal, the viewport normal or the Z axis without a
                // viewport, count as having no length in the view.
                Point planenormal = Point.ZVector;
                if (viewport != null) {
                    planenormal = viewport.Normal;
                }
                finalnodes.AddRange(nodes);
                for (i = 0; i <= finalnodes.Count - 1; i++) {
                    // Only the first route node in the list is examined; whatever it decides, the
                    // outer loop ends there through the return or the break below.
                    if (finalnodes[i].IsRoute()) {
                        Line l = finalnodes[i].Movement.GetLine();
                        double tempmianroutelength = l.Length();
                        // The first route must be strictly shorter than mainroutelength and have
                        // exactly two connected nodes, otherwise -1 is returned.
                        if (mainroutelength > tempmianroutelength) {
                            ContainerNode tempnode = finalnodes[i];
                            if (tempnode.ParentNodeCount + tempnode.BranchNodeCount == 2) {
                                Point vector = finalnodes[i].Movement.Vector;
                                // The length comparison above uses the real length, but a first
                                // route parallel to the normal then adds nothing, so the whole
                                // mainroutelength remains to be covered.
                                if (planenormal.IsParallel(vector)) {
                                    tempmianroutelength = 0.0;
                                }
                                // diffLength is the length still to be covered; index starts at
                                // the first route, so it is returned if no later route moves it.
                                double diffLength = mainroutelength - tempmianroutelength;
                                index = i;
                                if (i >= 0) {
                                    int j;
                                    for (j = i + 1; j <= finalnodes.Count - 1; j++) {
                                        if (finalnodes[j].IsRoute()) {
                                            ContainerNode nextnode = finalnodes[j];
                                            // A later route with other than two connections is a
                                            // branching point and ends the search at the index
                                            // reached so far.
                                            if (nextnode.ParentNodeCount + nextnode.BranchNodeCount != 2) {
                                                break;
                                            }
                                            Line l2 = finalnodes[j].Movement.GetLine();
                                            double nextlength = l2.Length();
                                            Point vector2 = finalnodes[j].Movement.Vector;
                                            // Only routes not parallel to the normal use up
                                            // length; a parallel route moves index to itself only
                                            // when canVerticalCheck is set.
                                            if (!planenormal.IsParallel(vector2)) {
                                                index = j;
                                                diffLength -= nextlength;
                                            }
                                            else {
                                                index = (canVerticalCheck ? j : index);
                                            }
                                            // The route that drives the remainder below zero is
                                            // the one returned, so the split falls on the route
                                            // that crosses mainroutelength.
                                            if (diffLength < 0.0) {
                                                break;
                                            }
                                        }
                                        else if (canTurnCheck && !finalnodes[j].Movement.CanTurn()) {
                                            break;
                                        }
                                    }
                                    System.GC.KeepAlive(this);
                                    return index;
                                }
                            }
                        }
                        break;
                    }
                }
                System.GC.KeepAlive(this);
                return index;
            }
            System.GC.KeepAlive(this);
            return -1;
        }
        
        /// <summary>
        /// Splits nodes where GetDivideNodesIndexByLength points, with vertical routes not chosen
        /// as split points and non-turnable nodes stopping the search. The returned list holds the
        /// head up to the split node and nodes holds the tail from it. Example: six nodes split at
        /// index 3 return [0..3] and leave nodes as [3, 4, 5], so the split node is in both lists.
        /// </summary>
        private List <ContainerNode> DivideNodesByLength(List <ContainerNode> nodes, double mainroutelength, Viewport viewport)
        {
            List <ContainerNode> finalnodes = new List <ContainerNode>();
            if (nodes != null && nodes.Count > 0) {
                finalnodes.AddRange(nodes);
                // The caller's list is emptied first and refilled with the tail, so it stays empty
                // when no split index is found.
                nodes.Clear();
                int index = GetDivideNodesIndexByLength(finalnodes, mainroutelength, viewport, false, true);
                if (index < 0) {
                    finalnodes.Clear();
                    System.GC.KeepAlive(this);
                    return finalnodes;
                }
                nodes.AddRange(DivideNodes(finalnodes, index));
                System.GC.KeepAlive(this);
                return finalnodes;
            }
            System.GC.KeepAlive(this);
            return finalnodes;
        }
        
        /// <summary>
        /// Merges two node groups into a new collection: all of nodes0, then each entry of nodes1
        /// not yet contained, in order.
        /// </summary>
        private ContainerNodeCollection ContainsCombineNodes(ContainerNodeCollection nodes0, List <ContainerNode> nodes1)
        {
            int i;
            ContainerNodeCollection returnvalue = new ContainerNodeCollection();
            if (nodes0 != null && nodes0.Count > 0) {
                returnvalue.Add(nodes0);
            }
            if (nodes1 != null && nodes1.Count > 0) {
                for (i = 0; i <= nodes1.Count - 1; i++) {
                    if (!returnvalue.Contains(nodes1[i])) {
                        returnvalue.Add(nodes1[i]);
                    }
                }
            }
            System.GC.KeepAlive(this);
            return returnvalue;
        }
        
        /// <summary>
        /// The list version of the merge: nodes0 is copied as it is, including any repeats, and
        /// only nodes1 entries are checked against what is already there.
        /// </summary>
        private List <ContainerNode> ContainsCombineNodes(List <ContainerNode> nodes0, List <ContainerNode> nodes1)
        {
            int i;
            List <ContainerNode> returnvalue = new List <ContainerNode>();
            if (nodes0 != null && nodes0.Count > 0) {
                returnvalue.AddRange(nodes0);
            }
            if (nodes1 != null && nodes1.Count > 0) {
                for (i = 0; i <= nodes1.Count - 1; i++) {
                    // Checking against returnvalue, which grows as entries are added, also drops
                    // repeats within nodes1 itself.
                    if (!returnvalue.Contains(nodes1[i])) {
                        returnvalue.Add(nodes1[i]);
                    }
                }
            }
            System.GC.KeepAlive(this);
            return returnvalue;
        }

        /// <summary>
        /// Appends to nodes0 in place each entry of nodes1 it does not yet contain; a null nodes0
        /// leaves everything unchanged.
        /// </summary>
        private void ContainsAddRangeNodes(List <ContainerNode> nodes0, List <ContainerNode> nodes1)
        {
            int i;
            if (nodes0 != null) {
                if (nodes1 != null && nodes1.Count > 0) {
                    for (i = 0; i <= nodes1.Count - 1; i++) {
                        if (!nodes0.Contains(nodes1[i])) {
                            nodes0.Add(nodes1[i]);
                        }
                    }
                }
                System.GC.KeepAlive(this);
            }
        }
        
        /// <summary>
        /// Cuts nodes at divideNode: divideNode and everything after it move to the returned list,
        /// and divideNode is then added back to nodes, so it ends both. Example: [a, b, c, d] cut
        /// at c leaves nodes [a, b, c] and returns [c, d].
        /// </summary>
        private List <ContainerNode> DivideNodes(List <ContainerNode> nodes, ContainerNode divideNode)
        {
            int i;
            List <ContainerNode> right = new List <ContainerNode>();
            if (nodes != null && divideNode != null && nodes.Contains(divideNode) && nodes.Count > 0) {
                for (i = 0; i <= nodes.Count - 1; i++) {
                    // The position is found by reference; if Contains matched but no entry is the
                    // same object, i reaches Count and nothing is moved.
                    if (object.ReferenceEquals(nodes[i], divideNode)) {
                        break;
                    }
                }
                if (i < nodes.Count) {
                    for (; i <= nodes.Count - 1; ) {
                        right.Add(nodes[i]);
                        nodes.RemoveAt(i);
                    }
                    nodes.Add(divideNode);
                }
            }
            System.GC.KeepAlive(this);
            return right;
        }
        
        /// <summary>
        /// Cuts nodes at divideIndex without moving the node twice: the returned list holds
        /// divideIndex to the end, and nodes is shortened to end at divideIndex. Example: [a, b, c,
        /// d] at 1 returns [b, c, d] and leaves [a, b]. An index outside the list returns an empty
        /// list and leaves nodes unchanged.
        /// </summary>
        private List <ContainerNode> DivideNodes(List <ContainerNode> nodes, int divideIndex)
        {
            int i;
            List <ContainerNode> right = new List <ContainerNode>();
            if (nodes != null && nodes.Count > 0 && divideIndex < nodes.Count && divideIndex >= 0) {
                right.Add(nodes[divideIndex]);
                for (i = divideIndex + 1; i <= nodes.Count - 1; i++) {
                    right.Add(nodes[i]);
                }
                for (; divideIndex < nodes.Count - 1; ) {
                    nodes.RemoveAt(nodes.Count - 1);
                }
            }
            System.GC.KeepAlive(this);
            return right;
        }
        
        /// <summary>
        /// Trims, from both ends of removenodes, leading pairs whose two nodes are already in
        /// allNodes, keeping at least one node. The list is reversed once per end, so the final
        /// order matches the input.
        /// </summary>
        private void ContainsRemoveNodes(List <ContainerNode> removenodes, ContainerNodeCollection allNodes)
        {
            uint lcv;
            if (removenodes != null && removenodes.Count > 0 && allNodes != null && allNodes.Count > 0) {
                lcv = 2u;
                do {
                    if (0 < removenodes.Count - 1) {
                        // Example with allNodes {a, b, c}: [a, b, c, d] loses a, then b, and stops
                        // at [c, d] because d is not contained; the reversed pass finds d first
                        // and removes nothing.
                        while (allNodes.Contains(removenodes[0]) && allNodes.Contains(removenodes[1])) {
                            removenodes.RemoveAt(0);
                            if (0 >= removenodes.Count - 1) {
                                break;
                            }
                        }
                    }
                    removenodes.Reverse();
                    lcv--;
                } while (lcv > 0u);
            }
            System.GC.KeepAlive(this);
        }
        
        /// <summary>
        /// Returns the highest index of a non-route node in nodes that is the last node of any list
        /// in level1Nodes, or -1. Index 0 is never tested. level1Nodes must be non-null and each
        /// inner list must hold at least one node, since its last element is read.
        /// </summary>
        private int GetNodesIndexByLevel1Nodes(List <ContainerNode> nodes, List <List <ContainerNode>> level1Nodes)
        {
            int i, j;
            int index = -1;
            if (nodes != null && nodes.Count > 0) {
                for (i = nodes.Count - 1; i > 0; i--) {
                    if (index >= 0) {
                        break;
                    }
                    if (!nodes[i].IsRoute()) {
                        for (j = 0; j <= level1Nodes.Count - 1; j++) {
                            ContainerNode buff;
                            int k = level1Nodes[j].Count - 1;
                            buff = (level1Nodes[j])[k];
                            if (object.ReferenceEquals(nodes[i], buff)) {
                                index = i;
                                break;
                            }
                        }
                    }
                }
            }
            System.GC.KeepAlive(this);
            return index;
        }
        
        /// <summary>
        /// Shortens nodes from the end after a run of main nodes that have two connections or a
        /// cleanout joint, at a branching node or a direction change found from index onwards. When
        /// normal is empty, every route sets indexroute; otherwise indexroute is only set from the
        /// first route whose projected direction is not parallel to vector. Needs at least three
        /// nodes and index inside the list, else nothing changes.
        /// </summary>
        private void RemoveNodesEdgeTToL(List <ContainerNode> nodes, int index, Point normal, Point vector)
        {
            int i, j, k, l;
            int indexroute = -1;
            l = -1;
            int n;
            ContainerNode nextnode;
            Plane plane;
            if (nodes != null && nodes.Count >= 3 && index >= 0) {
                if (nodes.Count > index) {
                    Point normal2 = normal;
                    i = index;
                    if (index < nodes.Count) {
                        do {
                            // normal2 is cleared after the first route that turns away from vector
                            // in the plane, so every later route updates indexroute without the
                            // projection test.
                            if (nodes[i].IsRoute()) {
                                if (normal2.IsEmpty()) {
                                    indexroute = i;
                                }
                                else {
                                    plane = new Plane();
                                    plane.Normal = normal2;
                                    Point planevector = plane.Project(vector);
                                    planevector = planevector.UnitVectorXY();
                                    Point vector2a = nodes[i].Movement.Vector;
                                    if (!normal2.IsParallel(vector2a)) {
                                        Point axisy1 = plane.Project(nodes[i].Movement.GetLine().S);
                                        Point axisy2 = plane.Project(nodes[i].Movement.GetLine().E);
                                        Point axisy = axisy1 - axisy2;
                                        if (!planevector.IsParallelXY(axisy)) {
                                            indexroute = i;
                                            normal2 = Point.Empty;
                                        }
                                    }
                                }
                            }
                            else if (nodes[i].IsMainNode()) {
                                // l tracks the last main node that either is not S-shaped with
                                // exactly two connections or has a cleanout joint; these are the
                                // nodes after which the list may be cut.
                                if ((!nodes[i].IsShapeS() && nodes[i].ParentNodeCount + nodes[i].BranchNodeCount == 2) || GetJointwithCleanoutNodes(nodes[i], this.Database) != null) {
                                    l = i;
                                }
                                else if (l >= 0 && (nodes[i].ParentNodeCount + nodes[i].BranchNodeCount) > 2 && indexroute >= 0) {
                                    // The scan stops at the first main node with more than two
                                    // connections that comes after both a cut candidate and a
                                    // route; i then points at that branching node.
                                    break;
                                }
                            }
                            i++;
                        } while (i < nodes.Count);
                    }
                    // Reaching here with i inside the list means the scan stopped at a branching
                    // node; the else path further down handles a scan that ran to the end.
                    if (i < nodes.Count) {
                        bool isEdge = false;
                        // A T-shaped node counts as an edge when its own vector is parallel to the
                        // route recorded in indexroute; an X-shaped node with three connections
                        // counts as one unless it is the last node.
                        if (nodes[i].IsShapeT()) {
                            Point ytBranch = nodes[indexroute].Movement.Vector;
                            Point ytMain = nodes[i].Movement.Vector;
                            if (ytMain.IsParallel(ytBranch)) {
                                isEdge = true;
                            }
                        }
                        if (!isEdge && nodes[i].IsShapeX() && (nodes[i].ParentNodeCount + nodes[i].BranchNodeCount) == 3 && i < nodes.Count - 1) {
                            isEdge = true;
                        }
                        // The list is cut after l only for an edge node or a node with more than
                        // three connections; other branching nodes leave nodes unchanged.
                        if (isEdge || (nodes[i].ParentNodeCount + nodes[i].BranchNodeCount) > 3) {
                            // With a normal, the scan walks back from before l to a route that is
                            // not parallel to the normal and not parallel in the plane to the
                            // branching node's direction, then may move l further on.
                            if (!normal.IsEmpty()) {
                                plane = new Plane();
                                plane.Normal = normal;
                                Point xvector = plane.Project(nodes[i].Movement.Vector);
                                xvector = xvector.UnitVectorXY();
                                for (j = l - 1; j >= 0; j--) {
                                    if (nodes[j].IsRoute()) {
                                        Point vector3 = nodes[j].Movement.Vector;
                                        if (!normal.IsParallel(vector3)) {
                                            Point axisyc2 = plane.Project(nodes[j].Movement.GetLine().S);
                                            Point axisy3 = plane.Project(nodes[j].Movement.GetLine().E);
                                            Point yaxis = axisyc2 - axisy3;
                                            if (!xvector.IsParallelXY(yaxis)) {
                                                // A route found before index stops the backward
                                                // scan, so the cut stays after the l found by the
                                                // first scan.
                                                if (index > j) {
                                                    break;
                                                }
                                                // The forward scan moves l to each qualifying main
                                                // node met before the first route not parallel to
                                                // the normal; setting j to 0 makes the outer loop
                                                // end after this round.
                                                for (k = j + 1; k <= nodes.Count - 1; k++) {
                                                    if (nodes[k].IsRoute()) {
                                                        Point vector4 = nodes[k].Movement.Vector;
                                                        if (!normal.IsParallel(vector4)) {
                                                            j = 0;
                                                            break;
                                                        }
                                                    }
                                                    else if (nodes[k].IsMainNode() && ((!nodes[k].IsShapeS() && nodes[k].ParentNodeCount + nodes[k].BranchNodeCount == 2) || GetJointwithCleanoutNodes(nodes[k], this.Database) != null)) {
                                                        l = k;
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                            // Everything after position l is removed; l is at least 0 here because
                            // the first scan only stops once a cut candidate exists.
                            if (nodes.Count > l + 1) {
                                for (; nodes.Count > l + 1; ) {
                                    nodes.RemoveAt(l + 1);
                                }
                            }
                        }
                        System.GC.KeepAlive(this);
                        return;
                    }
                    // When no branching node stopped the scan, a cut is only tried if vector and
                    // normal are given and a cut candidate was seen.
                    if (!vector.IsEmpty() && !normal.IsEmpty() && l >= 0) {
                        plane = new Plane();
                        plane.Normal = normal;
                        // yvector is the in-plane direction across vector, from the cross product
                        // of normal and vector.
                        Point planex = Point.Cross(normal, vector);
                        Point yvector = plane.Project(planex);
                        yvector = yvector.UnitVectorXY();
                        for (j = index; j <= nodes.Count - 1; j++) {
                            if (nodes[j].IsRoute()) {
                                Point vector5 = nodes[j].Movement.Vector;
                                // A route parallel to the normal stops the scan when the node
                                // beyond it, taken as its main node, has one connection or cannot
                                // change parts.
                                if (normal.IsParallel(vector5)) {
                                    k = j - 1;
                                    if (k >= index) {
                                        // The node beyond is reached from the route away from the
                                        // node before it, so this check only runs when that
                                        // previous node is at or after index.
                                        nextnode = nodes[j].GetNodeToBranchingNodeOfOtherNodeSide(nodes[k]);
                                        if (nextnode != null) {
                                            nextnode = nextnode.GetMainNode();
                                            if (nextnode.ParentNodeCount + nextnode.BranchNodeCount == 1 || !nextnode.Movement.CanChangeParts()) {
                                                break;
                                            }
                                        }
                                    }
                                }
                                else {
                                    Point axisyc3 = plane.Project(nodes[j].Movement.GetLine().S);
                                    Point axisy4 = plane.Project(nodes[j].Movement.GetLine().E);
                                    Point axisy = axisyc3 - axisy4;
                                    // A route lying across vector in the plane, parallel to
                                    // yvector, also stops the scan.
                                    if (yvector.IsParallelXY(axisy)) {
                                        break;
                                    }
                                }
                            }
                        }
                        // j inside the list means the scan stopped; the nearest main node before
                        // that point, after index, is then the place to cut.
                        if (j <= nodes.Count - 1) {
                            int nextindex = j - 1;
                            if (nextindex > index) {
                                // Routes and non-main nodes are skipped backwards, but never down
                                // to index itself.
                                while (nodes[nextindex].IsRoute() || !nodes[nextindex].IsMainNode()) {
                                    nextindex--;
                                    if (nextindex <= index) {
                                        break;
                                    }
                                }
                                // The list is cut only after a main node that is not S-shaped with
                                // two connections or has a cleanout joint, keeping that node.
                                if (nextindex > index && ((!nodes[nextindex].IsShapeS() && nodes[nextindex].ParentNodeCount + nodes[nextindex].BranchNodeCount == 2) || GetJointwithCleanoutNodes(nodes[nextindex], this.Database) != null)) {
                                    n = nextindex + 1;
                                    if (nodes.Count > n) {
                                        for (; nodes.Count > n; ) {
                                            nodes.RemoveAt(n);
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
            System.GC.KeepAlive(this);
        }
        
        private void RemoveNodesEdgeTToL(List <ContainerNode> nodes)
        {
            
            // With index 0 and empty normal and vector, every route sets indexroute and the
            // no-branch path does nothing, so only a cut at a branching node can happen.
            RemoveNodesEdgeTToL(nodes, 0, Point.Empty, Point.Empty);
            System.GC.KeepAlive(this);
        }
        
        /// <summary>
        /// Splits nodes at its only node with more than two connections when that node has at least
        /// two nodes on each side. nodes keeps everything up to the branching node, and the
        /// returned list runs from the last node back to it. Example: seven nodes branching at 3
        /// leave nodes [0..3] and return [6, 5, 4, 3]. Returns null otherwise.
        /// </summary>
        private List <ContainerNode> DivideNodesXorWT(List <ContainerNode> nodes, DbEntities entities)
        {
            int i;
            int lastindex;
            int find = -1;
            int find2 = 0;
            if (nodes != null && nodes.Count >= 5) {
                // entities is read here without a null check whenever nodes has five or more
                // entries, and the last node's ID must be in it or null is returned.
                if (!entities.Contains(nodes[nodes.Count - 1].ID)) {
                    System.GC.KeepAlive(this);
                    return null;
                }
                // find2 counts every node with more than two connections, but find records only
                // non-route ones, keeping the last such index.
                for (i = 0; i <= nodes.Count - 1; i++) {
                    if (nodes[i].ParentNodeCount + nodes[i].BranchNodeCount > 2) {
                        find2++;
                        find = (nodes[i].IsRoute() ? find : i);
                    }
                }
                // The split needs exactly one branching node of any kind; if that one is a route,
                // find stays -1 and the range test below fails.
                if (find2 == 1) {
                    if (find >= 2 && find <= nodes.Count - 3) {
                        lastindex = find + 1;
                        List <ContainerNode> nodesl = new List <ContainerNode>();
                        // The branching node stays in nodes and also starts the returned list, so
                        // both parts share it.
                        nodesl.Add(nodes[find]);
                        if (lastindex < nodes.Count) {
                            do {
                                nodesl.Add(nodes[lastindex]);
                                nodes.RemoveAt(lastindex);
                            } while (lastindex < nodes.Count);
                        }
                        nodesl.Reverse();
                        System.GC.KeepAlive(this);
                        return nodesl;
                    }
                    System.GC.KeepAlive(this);
                    return null;
                }
            }
            System.GC.KeepAlive(this);
            return null;
        }
        
        /// <summary>
        /// Trims from each end of level2Nodes a run of routes whose flattened direction is parallel
        /// to yvector, unless the run would remove the last node of a level1Nodes list. The list is
        /// processed and reversed twice, so both ends are handled and the original order returns.
        /// </summary>
        private void RemoveNodesParallelMoveVectorRoute(Point normal, Point yvector, List <List <ContainerNode>> level1Nodes, List <ContainerNode> level2Nodes)
        {
            int i, j;
            int deleteLevel2Index;
            ContainerNode node;
            uint lcv = 2u;
            if (level2Nodes != null && level2Nodes.Count > 0) {
                do {
                    deleteLevel2Index = -1;
                    // The scan goes from the end toward index 1; routes parallel to normal and all
                    // non-route nodes are passed over.
                    for (i = level2Nodes.Count - 1; i > 0; i--) {
                        node = level2Nodes[i];
                        if (node.IsRoute()) {
                            Point vector = node.Movement.Vector;
                            if (!vector.IsParallel(normal)) {
                                Point tiltVector = node.Movement.Vector;
                                // The route's vector is flattened with GetTiltToFlatVector before
                                // comparing with yvector, so a tilted route in that direction
                                // still counts.
                                Point flatVector = GetTiltToFlatVector(tiltVector);
                                // deleteLevel2Index moves down with each matching route, so it
                                // ends at the start of the matching run at the end of the list.
                                if (flatVector.IsParallel(yvector)) {
                                    deleteLevel2Index = i;
                                }
                                else {
                                    // A route in another direction after a match ends the run and
                                    // stops the scan.
                                    if (deleteLevel2Index >= 0) {
                                        break;
                                    }
                                    // Before any match, the scan only continues past such a route
                                    // when the list's last node is a non-route with more than two
                                    // connections and vector parallel to normal, or has four
                                    // connections and a YVector parallel to normal.
                                    ContainerNode lastnode = level2Nodes[level2Nodes.Count - 1];
                                    if (lastnode.IsRoute()) {
                                        break;
                                    }
                                    if (lastnode.ParentNodeCount + lastnode.BranchNodeCount > 2) {
                                        Point vector2 = lastnode.Movement.Vector;
                                        if (vector2.IsParallel(normal)) {
                                            continue;
                                        }
                                    }
                                    if (lastnode.ParentNodeCount + lastnode.BranchNodeCount != 4) {
                                        break;
                                    }
                                    Point vector3 = lastnode.Movement.YVector;
                                    if (!vector3.IsParallel(normal)) {
                                        break;
                                    }
                                }
                            }
                        }
                    }
                    // Index 0 is never removed; a run reaching to index 1 is the most that can go.
                    if (deleteLevel2Index > 0) {
                        int m;
                        // If any non-route node in the run is the last node of a level1 list, the
                        // whole trim is cancelled.
                        for (m = deleteLevel2Index; m <= level2Nodes.Count - 1; m++) {
                            if (!level2Nodes[m].IsRoute()) {
                                for (j = 0; j <= level1Nodes.Count - 1; j++) {
                                    int k = level1Nodes[j].Count - 1;
                                    ContainerNode lastLevel1Node = (level1Nodes[j])[k];
                                    if (object.ReferenceEquals(level2Nodes[m], lastLevel1Node)) {
                                        deleteLevel2Index = -1;
                                        break;
                                    }
                                }
                            }
                        }
                        // Example: [A, r1, m, r2, r3] with r2 and r3 matching marks 3, removes r2
                        // and r3, and leaves [A, r1, m]; m stays if it is a main node.
                        if (deleteLevel2Index > 0) {
                            if (level2Nodes.Count > deleteLevel2Index) {
                                for (; level2Nodes.Count > deleteLevel2Index; ) {
                                    level2Nodes.RemoveAt(level2Nodes.Count - 1);
                                }
                            }
                            if (level2Nodes.Count > 0) {
                                // After the cut, trailing nodes that are neither routes nor main
                                // nodes are also removed, possibly down to an empty list.
                                for (; !level2Nodes[level2Nodes.Count - 1].IsRoute() && !level2Nodes[level2Nodes.Count - 1].IsMainNode(); ) {
                                    level2Nodes.RemoveAt(level2Nodes.Count - 1);
                                    if (level2Nodes.Count <= 0) {
                                        break;
                                    }
                                }
                            }
                        }
                    }
                    // Reversing lets the second pass trim the other end, and the second reversal
                    // puts the list back in its original direction.
                    level2Nodes.Reverse();
                    lcv--;
                } while (lcv > 0u);
                System.GC.KeepAlive(this);
            }
            else {
                System.GC.KeepAlive(this);
            }
        }
    }
}
