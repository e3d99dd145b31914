/*
 * Walks chains of connected ContainerNode objects outward from a start node and collects them in
 * order, each step moving away from a given before-node so it does not turn straight back. The
 * neighbours of a node are its branches plus its parent, if it has one. The walks differ in the
 * test that picks or admits the next node: a successor lookup for straight, parallel, main-road or
 * plain next nodes, a movement check, a grade window or a direction match. Most one-sided walks
 * add the current node to a list shared by every level of the recursion, then stop when the next
 * node is null or already listed. Two-sided methods run one walk that excludes the parent and one
 * that excludes branch 0, then splice the two into one ordered chain through the start node.
 */
using System.Collections.Generic;
using ValleLia.Entities.FacilityItems;
using ValleLia.Math;

namespace ValleLia.Entities.Facility
{
    public partial class ContainerNode
    {
        // 任意のノードの、他のノード側の、分岐ノードのあるノードに行く -2006.10.13
        public ContainerNode GetMainRoadNodeWithBranchingNodeOfOtherNodeSide(ContainerNode beforenode, bool addJunction)
        {
            // A null before-node leaves no side to walk away from, so no main-road node is
            // returned.
            if (beforenode == null)
                return null;

            var mainroadnode = (ContainerNode)null;
            // Picks a first candidate from the plain next-node lookup away from beforenode.
            // Straight nodes and shape S(H) always use it. Other curved nodes use it only when
            // they have exactly two neighbours, give up when they have one, and otherwise fall
            // through to the parallel search below.
            if (this.movement.IsStraight() == false)
            {
                if (this.movement.ShapeType != "S(H)")
                {
                    // Neighbours are the branches plus the parent if present. For example, a
                    // non-root node with one branch counts 1 + 1 = 2 and takes the lookup result.
                    // A non-root node with no branches counts 0 + 1 = 1 and returns null. A node
                    // with three branches and a parent counts 4 and leaves the candidate null.
                    if (this.BranchNodeCount + (this.parent == null ? 0 : 1) == 2)
                        mainroadnode = this.GetNodeToBranchingNodeOfOtherNodeSide(beforenode);
                    else if (this.BranchNodeCount + (this.parent == null ? 0 : 1) == 1)
                        return null;
                }
                else
                    mainroadnode = this.GetNodeToBranchingNodeOfOtherNodeSide(beforenode);
            }
            else
                mainroadnode = this.GetNodeToBranchingNodeOfOtherNodeSide(beforenode);

            var parentnode = this.parent;
            // This is the fallback when no candidate was found: the parent is taken if it is not
            // the node we came from and its movement vector is parallel to beforenode's, so the
            // walk keeps to the same line.
            if (parentnode != null && mainroadnode == null)
                if (object.ReferenceEquals(parentnode, beforenode) == false)
                {
                    var pvec = this.parent.movement.Vector;
                    var bvec = beforenode.movement.Vector;
                    if (bvec.IsParallel(pvec))
                    {
                        mainroadnode = parent;
                    }
                }

            // Otherwise the branches are tried in index order. The first one other than beforenode
            // whose vector is parallel to beforenode's wins, and the check at the top of the loop
            // ends the scan once a node is set.
            for (var i = 0; i < this.BranchNodeCount; i++)
            {
                if (mainroadnode != null)
                    break;

                if (object.ReferenceEquals(this.get_Branch(i), beforenode) == false)
                {
                    var vec = this.get_Branch(i).movement.Vector;
                    var bvec = beforenode.movement.Vector;
                    if (bvec.IsParallel(vec))
                    {
                        mainroadnode = this.get_Branch(i);
                    }
                }
            }

            if (mainroadnode != null)
            {
                // Junctions are filtered after the choice, so a junction candidate makes the
                // result null rather than falling back to another parallel neighbour.
                if (addJunction == false)
                    if (mainroadnode.movement.IsJunction())
                        mainroadnode = null;
            }

            // Keeps this instance reachable for the garbage collector until this point of the
            // call; the same call recurs in many methods below.
            System.GC.KeepAlive(this);
            return mainroadnode;
        }

        // 任意のノードの、他のノード側の、分岐ノードのあるノードに行く(交差点は除く) -2006.10.13
        public ContainerNode GetMainRoadNodeWithBranchingNodeOfOtherNodeSide(ContainerNode beforenode)
        {
            // Junctions are excluded by default.
            return this.GetMainRoadNodeWithBranchingNodeOfOtherNodeSide(beforenode, false);
        }

        // 任意のノードの、他のノード側の、直線的な分岐ノードのあるノードに行く
        public void GetNodes_StraightNodeWithBranchingNodeOfOtherNodeSide(ContainerNode beforenode, ref List<ContainerNode> nodes)
        {
            // The node is listed before its successor is looked up, so the list always begins with
            // the start node. A cycle ends when the successor is already in the list.
            nodes.Add(this);
            var straightnode = this.GetStraightNodeWithBranchingNodeOfOtherNodeSide(beforenode);
            if (straightnode != null)
                if (nodes.Contains(straightnode) == false)
                    straightnode.GetNodes_StraightNodeWithBranchingNodeOfOtherNodeSide(this, ref nodes);
        }

        // 任意のノードの、他のノード側の、直線的な分岐ノードのあるノードに行く
        public List<ContainerNode> GetNodes_StraightNodeWithBranchingNodeOfOtherNodeSide(ContainerNode beforenode)
        {
            // The public entry points start from a new list. With the ref overload a caller can
            // extend an existing list, and entries already in it also block revisits.
            var nodes = (List<ContainerNode>)null;
            nodes = new List<ContainerNode>();
            this.GetNodes_StraightNodeWithBranchingNodeOfOtherNodeSide(beforenode, ref nodes);
            return nodes;
        }

        // 任意のノードの、直線的な分岐ノード
        public List<ContainerNode> GetNodes_StraightNodeWithBranchingNode()
        {
            var saki = (List<ContainerNode>)null;
            var mae = (List<ContainerNode>)null;

            // Collects two one-sided chains from this node: mae is walked with the parent as the
            // excluded neighbour, and saki with branch 0 as the excluded neighbour. Both lists
            // start with this node.
            var maenode = this.parent;
            mae = new List<ContainerNode>();
            this.GetNodes_StraightNodeWithBranchingNodeOfOtherNodeSide(maenode, ref mae);

            var sakinode = this.get_Branch(0);
            saki = new List<ContainerNode>();
            this.GetNodes_StraightNodeWithBranchingNodeOfOtherNodeSide(sakinode, ref saki);

            if (saki != null)
            {
                if (saki.Count > 0)
                {
                    if (mae != null)
                    {
                        if (mae.Count > 0)
                        {
                            // Splices the halves: the duplicate start node is dropped from saki,
                            // saki is reversed and mae is appended. For example, saki [this, A, B]
                            // and mae [this, C, D] give [A, B], then [B, A], then [B, A, this, C,
                            // D], so the result runs from one end of the chain to the other with
                            // this node in the middle.
                            saki.RemoveAt(0);
                            saki.Reverse();
                            saki.AddRange(mae);
                            System.GC.KeepAlive(this);
                            return saki;
                        }
                    }
                }
            }

            // Reached only if either half is empty.
            return null;
        }

        // 任意のノードの、直線的な分岐ノードのあるノードに行く
        public List<ContainerNode> GetStraight()
        {
            // Builds the same kind of two-sided chain, but each side is expanded from the first
            // straight node found next to this one. A side stays empty when there is no parent, no
            // branch 0 or no straight successor.
            var maenodes = (List<ContainerNode>)new List<ContainerNode>();
            var sakinodes = (List<ContainerNode>)new List<ContainerNode>();
            var sakinode = (ContainerNode)null;

            var maenode = this.parent;
            if (maenode != null)
            {
                // Looks up the straight node next to this one with the parent excluded. Its own
                // walk runs with this node as the before-node, so maenodes begins with that
                // neighbour.
                sakinode = this.GetStraightNodeWithBranchingNodeOfOtherNodeSide(maenode);
                if (sakinode != null)
                {
                    maenodes = new List<ContainerNode>();
                    sakinode.GetNodes_StraightNodeWithBranchingNodeOfOtherNodeSide(this, ref maenodes);
                }
            }
            if (this.get_Branch(0) != null)
            {
                // Reuses sakinode for the lookup that excludes branch 0; its chain goes into
                // sakinodes.
                sakinode = this.GetStraightNodeWithBranchingNodeOfOtherNodeSide(this.get_Branch(0));
                if (sakinode != null)
                {
                    sakinodes = new List<ContainerNode>();
                    sakinode.GetNodes_StraightNodeWithBranchingNodeOfOtherNodeSide(this, ref sakinodes);
                }
            }
            // Puts this node first, then inserts each sakinodes entry at the front in turn, which
            // reverses them. For example, sakinodes [A, B] and maenodes [C, D] give [this, C, D],
            // then [A, this, C, D], then [B, A, this, C, D].
            maenodes.Insert(0, this);
            for (var i = 0; i < sakinodes.Count; i++)
                maenodes.Insert(0, sakinodes[i]);
            System.GC.KeepAlive(this);
            return maenodes;
        }

        // 任意のノードの、他のノード側の、分岐ノードのある・直線的なノードに行く
        private void GetNodes_StraightNodeToBranchingNodeOfOtherNodeSide(ContainerNode beforenode, ref List<ContainerNode> nodes)
        {
            // Works like the walk above but steps with
            // GetStraightNodeToBranchingNodeOfOtherNodeSide, the To variant of the straight
            // successor lookup.
            nodes.Add(this);
            var straightnode = this.GetStraightNodeToBranchingNodeOfOtherNodeSide(beforenode);
            if (straightnode != null)
                if (nodes.Contains(straightnode) == false)
                    straightnode.GetNodes_StraightNodeToBranchingNodeOfOtherNodeSide(this, ref nodes);
        }

        // 任意のノードの、他のノード側の、分岐ノードのあるノードに行く
        public List<ContainerNode> GetNodes_StraightNodeToBranchingNodeOfOtherNodeSide(ContainerNode beforenode)
        {
            var nodes = (List<ContainerNode>)null;
            nodes = new List<ContainerNode>();
            this.GetNodes_StraightNodeToBranchingNodeOfOtherNodeSide(beforenode, ref nodes);
            return nodes;
        }

        // 任意のノードの、直線的な分岐ノードのあるノードに行く
        public List<ContainerNode> GetNodes_StraightNodeToBranchingNode()
        {
            var saki = (List<ContainerNode>)null;
            var mae = (List<ContainerNode>)null;

            var maenode = this.parent;
            mae = new List<ContainerNode>();
            this.GetNodes_StraightNodeToBranchingNodeOfOtherNodeSide(maenode, ref mae);

            var sakinode = this.get_Branch(0);
            saki = new List<ContainerNode>();
            this.GetNodes_StraightNodeToBranchingNodeOfOtherNodeSide(sakinode, ref saki);

            if (saki != null)
            {
                if (saki.Count > 0)
                {
                    if (mae != null)
                    {
                        if (mae.Count > 0)
                        {
                            // Splices the halves the same way as
                            // GetNodes_StraightNodeWithBranchingNode; here both halves come from
                            // the To walk.
                            saki.RemoveAt(0);
                            saki.Reverse();
                            saki.AddRange(mae);
                            System.GC.KeepAlive(this);
                            return saki;
                        }
                    }
                }
            }

            return null;
        }

        // 任意のノードの、他のノード側の、分岐ノードのある平行なノードに行く
        private void GetNodes_ParallelNodeWithBranchingNodeOfOtherNodeSide(ContainerNode beforenode, double epsilonAngle, ref List<ContainerNode> nodes)
        {
            // epsilonAngle is passed unchanged to every successor lookup, so one tolerance applies
            // to the whole chain. The overloads without it pass 0.0.
            nodes.Add(this);
            var parallelnode = this.GetParallelNodeWithBranchingNodeOfOtherNodeSide(beforenode, epsilonAngle);
            if (parallelnode != null)
                if (nodes.Contains(parallelnode) == false)
                    parallelnode.GetNodes_ParallelNodeWithBranchingNodeOfOtherNodeSide(this, epsilonAngle, ref nodes);
        }

        // 任意のノードの、他のノード側の、分岐ノードのある平行なノードに行く
        public void GetNodes_ParallelNodeWithBranchingNodeOfOtherNodeSide(ContainerNode beforenode, ref List<ContainerNode> nodes) => this.GetNodes_ParallelNodeWithBranchingNodeOfOtherNodeSide(beforenode, 0.0, ref nodes);

        // 任意のノードの、他のノード側の、分岐ノードのある平行なノードに行く
        public List<ContainerNode> GetNodes_ParallelNodeWithBranchingNodeOfOtherNodeSide(ContainerNode beforenode, double epsilonAngle)
        {
            var nodes = (List<ContainerNode>)null;
            nodes = new List<ContainerNode>();
            this.GetNodes_ParallelNodeWithBranchingNodeOfOtherNodeSide(beforenode, epsilonAngle, ref nodes);
            return nodes;
        }

        // 任意のノードの、他のノード側の、分岐ノードのある平行なノードに行く
        public List<ContainerNode> GetNodes_ParallelNodeWithBranchingNodeOfOtherNodeSide(ContainerNode beforenode)
        {
            var nodes = (List<ContainerNode>)null;
            nodes = new List<ContainerNode>();
            this.GetNodes_ParallelNodeWithBranchingNodeOfOtherNodeSide(beforenode, 0.0, ref nodes);
            return nodes;
        }

        // 任意のノードの、平行な分岐ノードのあるノードに行く
        public List<ContainerNode> GetNodes_ParallelNodeWithBranchingNode()
        {
            var saki = (List<ContainerNode>)null;
            var mae = (List<ContainerNode>)null;

            var maenode = this.parent;
            mae = new List<ContainerNode>();
            // Both halves use a tolerance of 0.0.
            this.GetNodes_ParallelNodeWithBranchingNodeOfOtherNodeSide(maenode, 0.0, ref mae);

            var sakinode = this.get_Branch(0);
            saki = new List<ContainerNode>();
            this.GetNodes_ParallelNodeWithBranchingNodeOfOtherNodeSide(sakinode, 0.0, ref saki);

            if (saki != null)
            {
                if (saki.Count > 0)
                {
                    if (mae != null)
                    {
                        if (mae.Count > 0)
                        {
                            // Drops the duplicate start node from saki, reverses saki and appends
                            // mae.
                            saki.RemoveAt(0);
                            saki.Reverse();
                            saki.AddRange(mae);
                            System.GC.KeepAlive(this);
                            return saki;
                        }
                    }
                }
            }

            return null;
        }

        // 任意のノードの平行なノードを取得する
        public List<ContainerNode> GetParallel()
        {
            // Works like GetStraight but uses the parallel successor lookup with tolerance 0.0.
            // Each side is expanded from the first parallel node found next to this one.
            var maenodes = (List<ContainerNode>)new List<ContainerNode>();
            var sakinodes = (List<ContainerNode>)new List<ContainerNode>();
            var sakinode = (ContainerNode)null;

            var maenode = this.parent;

            if (maenode != null)
            {
                sakinode = this.GetParallelNodeWithBranchingNodeOfOtherNodeSide(maenode, 0.0);

                if (sakinode != null)
                {
                    maenodes = new List<ContainerNode>();
                    sakinode.GetNodes_ParallelNodeWithBranchingNodeOfOtherNodeSide(this, 0.0, ref maenodes);
                }
            }

            if (this.get_Branch(0) != null)
            {
                sakinode = this.GetParallelNodeWithBranchingNodeOfOtherNodeSide(this.get_Branch(0), 0.0);

                if (sakinode != null)
                {
                    sakinodes = new List<ContainerNode>();
                    sakinode.GetNodes_ParallelNodeWithBranchingNodeOfOtherNodeSide(this, 0.0, ref sakinodes);
                }
            }
            // Orders the result the same way as GetStraight: the nodes from the branch-0 lookup
            // end up reversed in front of this node, and the nodes from the parent lookup come
            // after it.
            maenodes.Insert(0, this);
            for (var i = 0; i < sakinodes.Count; i++)
                maenodes.Insert(0, sakinodes[i]);
            System.GC.KeepAlive(this);
            return maenodes;
        }

        // 任意のノードの、他のノード側の、分岐ノードのある・平行なノードに行く
        private void GetNodes_ParalleNodelToBranchingNodeOfOtherNodeSide(ContainerNode beforenode, ref List<ContainerNode> nodes)
        {
            // Steps with the To variant of the parallel successor lookup; unlike the With walk, it
            // takes no tolerance.
            nodes.Add(this);
            var parallelnode = this.GetParallelNodeToBranchingNodeOfOtherNodeSide(beforenode);
            if (parallelnode != null)
                if (nodes.Contains(parallelnode) == false)
                    parallelnode.GetNodes_ParalleNodelToBranchingNodeOfOtherNodeSide(this, ref nodes);
        }

        // 任意のノードの、他のノード側の、分岐ノードのある・平行なノードに行く
        public List<ContainerNode> GetNodes_ParallelNodeToBranchingNodeOfOtherNodeSide(ContainerNode beforenode)
        {
            var nodes = (List<ContainerNode>)new List<ContainerNode>();
            this.GetNodes_ParalleNodelToBranchingNodeOfOtherNodeSide(beforenode, ref nodes);
            return nodes;
        }

        // 任意のノードの、平行な分岐ノード
        public List<ContainerNode> GetNodes_ParallelNodeToBranchingNode()
        {
            var saki = (List<ContainerNode>)null;
            var mae = (List<ContainerNode>)null;

            var maenode = this.parent;
            mae = new List<ContainerNode>();
            this.GetNodes_ParalleNodelToBranchingNodeOfOtherNodeSide(maenode, ref mae);

            var sakinode = this.get_Branch(0);
            saki = new List<ContainerNode>();
            this.GetNodes_ParalleNodelToBranchingNodeOfOtherNodeSide(sakinode, ref saki);

            if (saki != null)
            {
                if (saki.Count > 0)
                {
                    if (mae != null)
                    {
                        if (mae.Count > 0)
                        {
                            // Uses the same splice; null is returned only if a half is empty.
                            saki.RemoveAt(0);
                            saki.Reverse();
                            saki.AddRange(mae);
                            System.GC.KeepAlive(this);
                            return saki;
                        }
                    }
                }
            }

            return null;
        }

        // 任意のノードの、他のノード側の、分岐ノードのある本線のノードを得る
        public void GetNodes_MainRoadNodeWithBranchingNodeOfOtherNodeSide(ContainerNode beforenode, bool addJunction, ref List<ContainerNode> nodes)
        {
            // The start node is always listed, even if it is a wedge or a junction, but the walk
            // goes on only from nodes that are neither. With addJunction true, a reached junction
            // becomes the last entry; with false, the successor lookup already returns null for
            // it.
            nodes.Add(this);
            if (this.IsWedgeNode() == false)
            {
                if (this.movement.IsJunction() == false)
                {
                    var mainroadnode = this.GetMainRoadNodeWithBranchingNodeOfOtherNodeSide(beforenode, addJunction);
                    if (mainroadnode != null)
                        if (nodes.Contains(mainroadnode) == false)
                            mainroadnode.GetNodes_MainRoadNodeWithBranchingNodeOfOtherNodeSide(this, addJunction, ref nodes);
                }
            }
            System.GC.KeepAlive(this);
        }

        // 任意のノードの、他のノード側の、分岐ノードのある本線のノードを得る
        public List<ContainerNode> GetNodes_MainRoadNodeWithBranchingNodeOfOtherNodeSide(ContainerNode beforenode, bool addJunction)
        {
            var nodes = (List<ContainerNode>)null;
            nodes = new List<ContainerNode>();
            this.GetNodes_MainRoadNodeWithBranchingNodeOfOtherNodeSide(beforenode, addJunction, ref nodes);
            return nodes;
        }

        // 任意のノードの、他のノード側の、分岐ノードのある本線のノードを得る
        public List<ContainerNode> GetNodes_MainRoadNodeWithBranchingNodeOfOtherNodeSide(ContainerNode beforenode)
        {
            var nodes = (List<ContainerNode>)null;
            nodes = new List<ContainerNode>();
            // Excludes junctions by default.
            this.GetNodes_MainRoadNodeWithBranchingNodeOfOtherNodeSide(beforenode, false, ref nodes);
            return nodes;
        }

        // 任意のノードの、本線の分岐ノードのあるノードを取得する
        public List<ContainerNode> GetNodes_MainRoadNodeWithBranchingNode()
        {
            var saki = (List<ContainerNode>)null;
            var mae = (List<ContainerNode>)null;

            var maenode = this.parent;
            mae = new List<ContainerNode>();
            // Both halves exclude junctions and are then spliced in the same order as the other
            // two-sided methods.
            this.GetNodes_MainRoadNodeWithBranchingNodeOfOtherNodeSide(maenode, false, ref mae);

            var sakinode = this.get_Branch(0);
            saki = new List<ContainerNode>();
            this.GetNodes_MainRoadNodeWithBranchingNodeOfOtherNodeSide(sakinode, false, ref saki);

            if (saki != null)
            {
                if (saki.Count > 0)
                {
                    if (mae != null)
                    {
                        if (mae.Count > 0)
                        {
                            saki.RemoveAt(0);
                            saki.Reverse();
                            saki.AddRange(mae);
                            System.GC.KeepAlive(this);
                            return saki;
                        }
                    }
                }
            }

            return null;
        }

        // 任意のノードの、他のノード側の、同一路面のノードを得る
        private void GetNodes_EqualSurfaceNodeOfOtherNodeSide(ContainerNode beforenode, double tiltMax, bool duct, bool detectEveryLoop, ref bool loop, List<ContainerNode> nodes)
        {
            // Flood-fills every neighbour whose surface matches: route neighbours need a known
            // grade inside the tiltMax window, and other neighbours need CanMove. The shared list
            // serves both as the visited set and as the loop signal.
            nodes.Add(this);
            // A wedge node is expanded only when duct is false; otherwise it is listed but its
            // neighbours are not visited.
            if (this.IsWedgeNode() == false || duct == false)
                for (var i = 0; i < this.BranchNodeCount + (this.parent == null ? 0 : 1); i++)
                {
                    var checknode = this.get_Node(i);
                    if (checknode != null)
                        if (object.ReferenceEquals(beforenode, checknode) == false)
                        {
                            // Rejects a route neighbour whose movement is not an MvRoute or whose
                            // grade is NaN.
                            if (checknode.movement.IsRoute())
                            {
                                var route = checknode.movement as MvRoute;
                                if (route != null)
                                {
                                    var grade = route.Grade;
                                    // Accepts grades only within [0.001 - tiltMax, tiltMax -
                                    // 0.001]. For example, tiltMax 0.05 accepts -0.049 to 0.049.
                                    // With tiltMax below 0.001, every grade lies above or below
                                    // one of the bounds, so no route is accepted.
                                    if (double.IsNaN(grade))
                                        checknode = null;
                                    else if (grade > tiltMax - 0.001 || grade < 0.001 - tiltMax)
                                        checknode = null;
                                }
                                else
                                    checknode = null;
                            }
                            else if (!checknode.movement.CanMove())
                                checknode = null;
                            // An unvisited neighbour is expanded. A listed one counts as a loop if
                            // detectEveryLoop is set or if it is the start node nodes[0]. The
                            // before-node is skipped earlier, so stepping back along the edge just
                            // taken is not a loop.
                            if (checknode != null)
                                if (nodes.Contains(checknode) == false)
                                {
                                    checknode.GetNodes_EqualSurfaceNodeOfOtherNodeSide(this, tiltMax, duct, detectEveryLoop, ref loop, nodes);
                                }
                                else if (detectEveryLoop || object.ReferenceEquals(checknode, nodes[0]))
                                {
                                    loop = true;
                                    // Clearing the shared list reports the loop: the caller gets
                                    // an empty list with loop set to true.
                                    nodes.Clear();
                                }
                            // An empty list stops this level. Each caller checks the same list
                            // after its recursive call returns, so the whole fill unwinds without
                            // visiting further nodes.
                            if (nodes.Count == 0)
                                break;
                        }
                }
            System.GC.KeepAlive(this);
        }

        // 任意のノードの、他のノード側の、同一路面のノードを得る
        public List<ContainerNode> GetNodes_EqualSurfaceNodeOfOtherNodeSide(ContainerNode beforenode, double tiltMax, bool duct, bool detectEveryLoop, ref bool loop)
        {
            // The caller owns loop. It is set to true when a loop is found but never reset here,
            // so pass it in as false.
            var nodes = (List<ContainerNode>)new List<ContainerNode>();
            this.GetNodes_EqualSurfaceNodeOfOtherNodeSide(beforenode, tiltMax, duct, detectEveryLoop, ref loop, nodes);
            return nodes;
        }

        // 任意のノードの、他のノード側の、同一路面のノードを得る
        public List<ContainerNode> GetNodes_EqualSurfaceNodeOfOtherNodeSide(ContainerNode beforenode, double tiltMax, bool duct)
        {
            var nodes = (List<ContainerNode>)new List<ContainerNode>();
            var loop = false;
            // Treats any revisit as a loop and drops the flag, so an empty result is the only sign
            // of one.
            this.GetNodes_EqualSurfaceNodeOfOtherNodeSide(beforenode, tiltMax, duct, true, ref loop, nodes);
            return nodes;
        }

        // 任意のノードの、他のノード側の、同一路面のノードを得る
        private void GetNodes_EqualSurfaceNodeOfOtherNodeSide(ContainerNode beforenode, Point vector, bool detectEveryLoop, ref bool loop, List<ContainerNode> nodes)
        {
            // Runs the same flood fill, but route neighbours are matched by direction: one is
            // accepted when its YVector, or failing that its Normal, is parallel to vector.
            // Non-route neighbours need CanMove, and wedge nodes are expanded here too.
            nodes.Add(this);
            for (var index = 0; index < this.BranchNodeCount + (this.parent == null ? 0 : 1); ++index)
            {
                var checknode = this.get_Node(index);
                if (checknode != null && object.ReferenceEquals(beforenode, checknode) == false)
                {
                    if (checknode.movement.IsRoute() == true)
                    {
                        var yvector = checknode.movement.YVector;
                        if (!yvector.IsParallel(vector))
                        {
                            var normal = checknode.movement.Normal;
                            if (!normal.IsParallel(vector))
                                checknode = null;
                        }
                    }
                    else if (!checknode.movement.CanMove())
                        checknode = null;

                    if (checknode != null)
                    {
                        if (nodes.Contains(checknode) == false)
                            checknode.GetNodes_EqualSurfaceNodeOfOtherNodeSide(this, vector, detectEveryLoop, ref loop, nodes);
                        else if (detectEveryLoop || object.ReferenceEquals(checknode, nodes[0]))
                        {
                            // Loop detection and unwinding work the same way as in the tiltMax
                            // fill above.
                            loop = true;
                            nodes.Clear();
                        }
                        if (nodes.Count == 0)
                            break;
                    }
                }
            }
            System.GC.KeepAlive(this);
        }

        // 任意のノードの、他のノード側の、同一路面のノードを得る
        public List<ContainerNode> GetNodes_EqualSurfaceNodeOfOtherNodeSide(ContainerNode beforenode, Point vector, bool detectEveryLoop, ref bool loop)
        {
            var nodes = new List<ContainerNode>();
            this.GetNodes_EqualSurfaceNodeOfOtherNodeSide(beforenode, vector, detectEveryLoop, ref loop, nodes);
            return nodes;
        }

        // 任意のノードの、他のノード側の、同一路面のノードを得る
        public List<ContainerNode> GetNodes_EqualSurfaceNodeOfOtherNodeSide(ContainerNode beforenode, Point vector)
        {
            var nodes = new List<ContainerNode>();
            var loop = false;
            // Any revisit counts as a loop, and the flag is discarded.
            this.GetNodes_EqualSurfaceNodeOfOtherNodeSide(beforenode, vector, true, ref loop, nodes);
            return nodes;
        }

        // 任意のノードの、他のノード側の、曲がり度のないノードを得る
        public void GetNodes_BentnessNodeOfOtherNodeSide(ContainerNode beforenode, ref List<ContainerNode> nodes)
        {
            // The node is listed first. The walk continues past it only if it is a route or not a
            // junction, and it is not a wedge, so a junction that is not a route becomes the last
            // entry.
            nodes.Add(this);
            if (this.movement.IsRoute() || !this.movement.IsJunction())
            {
                if (this.IsWedgeNode() == false)
                {
                    // The successor comes from the plain next-node lookup, with no straightness or
                    // parallel test.
                    var nextnode = this.GetNodeToBranchingNodeOfOtherNodeSide(beforenode);
                    if (nextnode != null)
                        if (nodes.Contains(nextnode) == false)
                            nextnode.GetNodes_BentnessNodeOfOtherNodeSide(this, ref nodes);
                }
            }
        }

        // 任意のノードの、他のノード側の、曲がり度のないノードを得る
        public List<ContainerNode> GetNodes_BentnessNodeOfOtherNodeSide(ContainerNode beforenode)
        {
            var nodes = (List<ContainerNode>)null;
            nodes = new List<ContainerNode>();
            this.GetNodes_BentnessNodeOfOtherNodeSide(beforenode, ref nodes);
            return nodes;
        }

        // 任意のノードの、曲がり度のないノードを取得する
        public List<ContainerNode> GetNodes_BentnessNode()
        {
            var saki = (List<ContainerNode>)null;
            var mae = (List<ContainerNode>)null;

            var maenode = this.parent;
            mae = new List<ContainerNode>();
            this.GetNodes_BentnessNodeOfOtherNodeSide(maenode, ref mae);

            var sakinode = this.get_Branch(0);
            saki = new List<ContainerNode>();
            this.GetNodes_BentnessNodeOfOtherNodeSide(sakinode, ref saki);

            if (saki != null)
            {
                if (saki.Count > 0)
                {
                    if (mae != null)
                    {
                        if (mae.Count > 0)
                        {
                            // The halves exclude the parent and branch 0 respectively and are
                            // spliced as in the other two-sided methods.
                            saki.RemoveAt(0);
                            saki.Reverse();
                            saki.AddRange(mae);
                            System.GC.KeepAlive(this);
                            return saki;
                        }
                    }
                }
            }

            return null;
        }

        // 任意のノードの、他のノード側の、曲がり度のないノードを得る
        private void GetNodes_BendNodeOfOtherNodeSide(ContainerNode beforenode, ref List<ContainerNode> nodes)
        {
            // Unlike the other walks, a node is listed only if it is a route or a bend node, so
            // the first node that fails this test ends the chain without being included. If the
            // start node fails, the list stays empty.
            if (this.movement.IsRoute() || this.IsBendNode())
            {
                nodes.Add(this);
                if (this.IsWedgeNode() == false)
                {
                    var nextnode = (ContainerNode)null;
                    nextnode = this.GetNodeToBranchingNodeOfOtherNodeSide(beforenode);
                    if (nextnode != null)
                        if (nodes.Contains(nextnode) == false)
                            nextnode.GetNodes_BendNodeOfOtherNodeSide(this, ref nodes);
                }
            }
        }

        // 任意のノードの、他のノード側の、曲がり度のないノードを得る
        public List<ContainerNode> GetNodes_BendNodeOfOtherNodeSide(ContainerNode beforenode)
        {
            var nodes = (List<ContainerNode>)null;
            nodes = new List<ContainerNode>();
            this.GetNodes_BendNodeOfOtherNodeSide(beforenode, ref nodes);
            return nodes;
        }

        // 任意のノードの、曲がり度のないノードを取得する
        public List<ContainerNode> GetNodes_BendNode()
        {
            var saki = (List<ContainerNode>)null;
            var mae = (List<ContainerNode>)null;

            var maenode = this.parent;
            mae = new List<ContainerNode>();
            this.GetNodes_BendNodeOfOtherNodeSide(maenode, ref mae);

            var sakinode = this.get_Branch(0);
            saki = new List<ContainerNode>();
            this.GetNodes_BendNodeOfOtherNodeSide(sakinode, ref saki);

            // If this node is neither a route nor a bend node, both halves are empty and null is
            // returned.
            if (saki != null)
            {
                if (saki.Count > 0)
                {
                    if (mae != null)
                    {
                        if (mae.Count > 0)
                        {
                            saki.RemoveAt(0);
                            saki.Reverse();
                            saki.AddRange(mae);
                            System.GC.KeepAlive(this);
                            return saki;
                        }
                    }
                }
            }

            return null;
        }

        // 任意のノードの、他のノード側の、直線的なジョイントのSSがあるノードに行く
        private void GetNodes_StraightNodeToJointSSNodeOfOtherNodeSide(ContainerNode beforenode, ref List<ContainerNode> nodes)
        {
            // The node is listed first. The walk goes on only while the node is a route, or its
            // movement can follow or can move on a route, using the plain next-node lookup.
            nodes.Add(this);
            if (this.movement.IsRoute() || this.movement.CanFollow() || this.movement.CanMoveOnRoute())
            {
                var nextnode = (ContainerNode)null;
                nextnode = this.GetNodeToBranchingNodeOfOtherNodeSide(beforenode);
                if (nextnode != null)
                    if (nodes.Contains(nextnode) == false)
                        nextnode.GetNodes_StraightNodeToJointSSNodeOfOtherNodeSide(this, ref nodes);
            }
            System.GC.KeepAlive(this);
        }


        // 任意のノードの、他のノード側の、直線的なジョイントのSSがあるノードに行く
        public List<ContainerNode> GetNodes_StraightNodeToJointSSNodeOfOtherNodeSide(ContainerNode beforenode)
        {
            var nodes = new List<ContainerNode>();
            this.GetNodes_StraightNodeToJointSSNodeOfOtherNodeSide(beforenode, ref nodes);
            return nodes;
        }

        // 任意のノードの、他のノード側の、交差点の、周辺のノードを得る。
        private void GetNodes_OmnidirectionalOfOtherNodeSide(ContainerNode beforenode, bool addJunction, ref List<ContainerNode> nodes)
        {
            // With addJunction false, a junction is neither listed nor expanded; with true, it is
            // listed but not expanded. Either way, junctions bound the region.
            if (addJunction == false)
                if (this.movement.IsJunction())
                {
                    System.GC.KeepAlive(this);
                    return;
                }
            nodes.Add(this);
            if (this.movement.IsJunction())
            {
                System.GC.KeepAlive(this);
                return;
            }
            // Unlike the other walks, this one fans out to every neighbour except the before-node,
            // collecting the whole connected region up to junctions. The Contains check stops
            // cycles.
            for (var i = 0; i < this.BranchNodeCount + (this.parent == null ? 0 : 1); i++)
            {
                var checknode = this.get_Node(i);
                if (object.ReferenceEquals(beforenode, checknode) == false)
                    if (nodes.Contains(checknode) == false)
                        checknode.GetNodes_OmnidirectionalOfOtherNodeSide(this, addJunction, ref nodes);
            }
        }

        // 任意のノードの、他のノード側の、交差点の、周辺のノードを得る。
        public List<ContainerNode> GetNodes_OmnidirectionalOfOtherNodeSide(ContainerNode beforenode, bool addJunction)
        {
            var nodes = (List<ContainerNode>)null;
            nodes = new List<ContainerNode>();
            this.GetNodes_OmnidirectionalOfOtherNodeSide(beforenode, addJunction, ref nodes);
            return nodes;
        }
    }
}
