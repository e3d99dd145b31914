/*
 * Finds a path of ContainerNodes from this node to a given end node, and edits the parent and
 * branch links that make up that node graph. A node's neighbours are its branches plus its parent,
 * if it has one, read through GetNode. GetBetweenNodes tries each start neighbour with an
 * iterative depth-first search driven by a stack of GetBetweenNodesData frames, summing route line
 * lengths and keeping the shortest path found. GetBetweenNodesWithBox runs a recursive variant
 * that sums distances between entry and exit points. The editing methods (AddBranch, InsertBranch,
 * RemoveOfNodeSide, ReplaceOfNodeSide and helpers) rewire parent, branches and portNo, and flag
 * edited nodes with WorkFlag.RemakeUnconditional.
 */
using ValleLia.Databases;
using ValleLia.Math;
using System;
using System.Collections.Generic;

namespace ValleLia.Entities.Facility
{
    public partial class ContainerNode
    {
        /// <summary>
        /// Depth-first search from node, entered from beforeNode, towards arg.EndNode, done with an
        /// explicit stack instead of recursion. nodes is the current path and is pushed and popped
        /// as frames are entered and left. exists holds visited non-zero ids. length carries the
        /// running path length in and out. A found path is copied into the frame's FindNodes at the
        /// moment the end is reached, so later edits to nodes do not change it. The root frame's
        /// FindNodes is returned, or null when no path was found.
        /// </summary>
        private List<ContainerNode> GetBetweenNodes(GetBetweenTwoNodesArg arg, ContainerNode node,
            ContainerNode beforeNode, List<ContainerNode> nodes, Dictionary<uint, bool> exists,
            double minimumLength, ref double length)
        {
            // Each frame stands for one node on the current path. NodeIndex records where its
            // neighbour scan resumes, LengthBak holds the length including this node, MinLength
            // holds the best length found below it, and FindNodes holds the best path found below
            // it.
            Stack<GetBetweenNodesData> datas = new Stack<GetBetweenNodesData>();
            GetBetweenNodesData rootData = new GetBetweenNodesData();

            rootData.Node = node;
            rootData.BeforeNode = beforeNode;
            rootData.MinimumLength = minimumLength;

            datas.Push(rootData);

            if (datas.Count > 0)
            {
                do
                {
                    GetBetweenNodesData data = datas.Peek();
                    // A frame that has not started is being visited for the first time. A started
                    // frame at the top has finished its own work and is handled by the pop branch
                    // below.
                    if (!data.Started)
                    {
                        data.Started = true;
                        // Fills Line, Len and BeforePoint for route nodes.
                        // ResetLengthForGetBetweenNodes needs these fields later.
                        SetRouteDataForGetBetweenNodes(data);

                        // This loop runs once. Each break ends the first visit of the frame,
                        // either after pushing a child or after deciding the frame's outcome.
                        for (;;)
                        {
                            // A MinimumLength of 0 means no bound is known yet. Otherwise the
                            // branch is dropped once the length before this node already exceeds
                            // the bound. Nothing has been added to nodes at that point, so there
                            // is nothing to undo.
                            if (data.MinimumLength != 0.0 && length > data.MinimumLength)
                            {
                                break;
                            }
                            // Nodes with id 0 are never entered in exists, so they can be walked
                            // more than once.
                            if (data.Node.id != 0)
                            {
                                if (exists.ContainsKey(data.Node.id))
                                {
                                    break;
                                }
                                exists[data.Node.id] = true;
                            }
                            nodes.Add(data.Node);
                            // Adds this node's line length to the running total and saves the
                            // result as LengthBak. Resumed scans restore the total to LengthBak
                            // before trying the next neighbour.
                            length = data.LengthBak = data.Len + length;
                            data.MinLength = 0.0;

                            data.MainNode = data.Node.GetMainRoadNodeWithBranchingNodeOfOtherNodeSide(
                                    data.BeforeNode, false);

                            // Only nodes with more than two neighbours can override the main road.
                            // For example, with a parent and two branches the count is 3. The
                            // first neighbour other than BeforeNode whose id is in PrecedenceIDs
                            // then becomes MainNode.
                            if (arg.PrecedenceIDs != null &&
                                    (data.Node.BranchNodeCount + ((data.Node.parent == null) ? 0 : 1)) > 2)
                            {
                                for (int i = 0; i < (data.Node.BranchNodeCount +
                                        ((data.Node.parent == null) ? 0 : 1)); i++)
                                {
                                    if (!(data.Node.GetNode(i) == data.BeforeNode))
                                    {
                                        if (arg.PrecedenceIDs.Contains(data.Node.GetNode(i).id))
                                        {
                                            data.MainNode = data.Node.GetNode(i);
                                            break;
                                        }
                                    }
                                }
                            }
                            // The main-road neighbour is tried before the ordinary neighbour scan.
                            // When it succeeds this way, NodeIndex stays 0, which tells the pop
                            // branch that this frame has not yet scanned its other neighbours.
                            if (data.MainNode != null && data.MainNode != data.BeforeNode &&
                                    !exists.ContainsKey(data.MainNode.id))
                            {
                                // Reaching the end through MainNode saves the path plus EndNode,
                                // then takes this node back off nodes. The frame stays on the
                                // stack and is popped on the next turn.
                                if (data.MainNode == arg.EndNode)
                                {
                                    List<ContainerNode> finds = new List<ContainerNode>(
                                            nodes.Count + 1);
                                    data.FindNodes = finds;
                                    finds.AddRange(nodes);
                                    data.FindNodes.Add(arg.EndNode);

                                    // When NotDelExist is true, ids stay in exists after
                                    // backtracking. Each node is then walked at most once per
                                    // search, not once per path.
                                    if (!arg.NotDelExist && nodes[nodes.Count - 1].id != 0)
                                    {
                                        if (exists.ContainsKey(nodes[nodes.Count - 1].id))
                                        {
                                            exists.Remove(nodes[nodes.Count - 1].id);
                                        }
                                    }

                                    nodes.RemoveAt(nodes.Count - 1);
                                    break;
                                }
                                // A junction that cannot be driven through is not followed as
                                // MainNode. The code falls through to the neighbour scan instead.
                                if (!IsJunctionForGetBetweenNodes(data.MainNode, arg))
                                {
                                    // The running length is adjusted for wedge geometry before the
                                    // child frame is pushed.
                                    ResetLengthForGetBetweenNodes(data.MainNode, data, ref length);
                                    GetBetweenNodesData workData = new GetBetweenNodesData();

                                    workData.Node = data.MainNode;
                                    workData.BeforeNode = data.Node;
                                    workData.MinimumLength = data.MinimumLength;

                                    datas.Push(workData);
                                    break;
                                }
                            }

                            // Scans neighbours in GetNode order. It skips the node just left,
                            // MainNode (already tried), visited ids, and blocking junctions unless
                            // that neighbour is the end itself.
                            int index;
                            for (index = 0; index < (data.Node.BranchNodeCount + ((data.Node.parent == null) ? 0 : 1)); index++)
                            {
                                ContainerNode nextNode = data.Node.GetNode(index);

                                if ((nextNode != data.BeforeNode) &&
                                        !(nextNode == data.MainNode) &&
                                        !(exists.ContainsKey(nextNode.id)) &&
                                        ((nextNode == arg.EndNode) ||
                                        !IsJunctionForGetBetweenNodes(nextNode, arg)))
                                {
                                    // The end found as an ordinary neighbour is saved the same
                                    // way. NodeIndex moves past it so a resumed scan does not pick
                                    // it again.
                                    if (nextNode == arg.EndNode)
                                    {
                                        List<ContainerNode> finds = new List<ContainerNode>(
                                                nodes.Count + 1);
                                        data.FindNodes = finds;
                                        finds.AddRange(nodes);
                                        data.FindNodes.Add(arg.EndNode);

                                        if (!arg.NotDelExist && nodes[nodes.Count - 1].id != 0)
                                        {
                                            if (exists.ContainsKey(nodes[nodes.Count - 1].id))
                                            {
                                                exists.Remove(nodes[nodes.Count - 1].id);
                                            }
                                        }

                                        nodes.RemoveAt(nodes.Count - 1);
                                        // NodeIndex is the resume point for this frame's scan, one
                                        // past the neighbour just taken.
                                        data.NodeIndex = index + 1;
                                        break;
                                    }
                                    ResetLengthForGetBetweenNodes(nextNode, data, ref length);
                                    GetBetweenNodesData workData = new GetBetweenNodesData();

                                    workData.Node = nextNode;
                                    workData.BeforeNode = data.Node;
                                    workData.MinimumLength = data.MinimumLength;

                                    datas.Push(workData);
                                    data.NodeIndex = index + 1;
                                    break;
                                }
                            }
                            // No neighbour was left to try, so this node is taken off the path and
                            // the frame is finished.
                            if (index >= (data.Node.BranchNodeCount + ((data.Node.parent == null) ? 0 : 1)))
                            {
                                if (!arg.NotDelExist && nodes[nodes.Count - 1].id != 0)
                                {
                                    if (exists.ContainsKey(nodes[nodes.Count - 1].id))
                                    {
                                        exists.Remove(nodes[nodes.Count - 1].id);
                                    }
                                }
                                nodes.RemoveAt(nodes.Count - 1);

                                // With a found path the outgoing length is that path's length,
                                // MinLength. Without one, the node's own length is subtracted
                                // again.
                                if (data.FindNodes != null)
                                {
                                    length = data.MinLength;
                                }
                                else
                                {
                                    length -= data.Len;
                                    data.FindNodes = null;
                                }
                            }
                            break;
                        }
                    }
                    else if (datas.Count > 1)
                    {
                        // The top frame is finished. It is popped and its result merged into the
                        // frame below, which then resumes its neighbour scan.
                        GetBetweenNodesData work = datas.Pop();
                        GetBetweenNodesData afterData = datas.Peek();
                        // NodeIndex 0 means the child came from the main-road step. The result is
                        // taken as it stands, with no comparison against an earlier one.
                        if (afterData.NodeIndex == 0)
                        {
                            List<ContainerNode> finds = work.FindNodes;
                            if (finds != null)
                            {
                                // With precedence ids, a path found along the main road is passed
                                // straight up. The parent node is taken off the path and the
                                // parent is left finished, so the `continue` skips its other
                                // neighbours.
                                if (arg.PrecedenceIDs != null)
                                {
                                    if (!arg.NotDelExist && nodes[nodes.Count - 1].id != 0)
                                    {
                                        if (exists.ContainsKey(nodes[nodes.Count - 1].id))
                                        {
                                            exists.Remove(nodes[nodes.Count - 1].id);
                                        }
                                    }
                                    nodes.RemoveAt(nodes.Count - 1);
                                    afterData.FindNodes = work.FindNodes;
                                    continue;
                                }
                                afterData.FindNodes = finds;
                                // The found length becomes the bound for the remaining branches of
                                // this frame. Longer alternatives are then cut at the check at the
                                // top of a new frame.
                                length = afterData.MinLength = afterData.MinimumLength = length;
                            }

                            // Returns the total to the length at this frame's node, ready for the
                            // next neighbour.
                            length = afterData.LengthBak;
                        }
                        else
                        {
                            List<ContainerNode> finds = work.FindNodes;
                            if (finds != null)
                            {
                                // A later path replaces the stored one only if it is strictly
                                // shorter. For example, with MinLength 12, a result of 12 is kept
                                // out and 11.5 replaces it.
                                if (afterData.FindNodes == null ||
                                        length < afterData.MinLength)
                                {
                                    afterData.FindNodes = finds;
                                    length = afterData.MinLength =
                                            afterData.MinimumLength = length;
                                }
                            }

                            length = afterData.LengthBak;
                        }
                        // The parent's scan continues from where it stopped, with the same skip
                        // rules as the first-visit scan.
                        int i;
                        for (i = afterData.NodeIndex; i < (afterData.Node.BranchNodeCount +
                                ((afterData.Node.parent == null) ? 0 : 1)); i++)
                        {
                            ContainerNode nextNode = afterData.Node.GetNode(i);

                            if ((nextNode != afterData.BeforeNode) &&
                                    !(nextNode == afterData.MainNode) &&
                                    !(exists.ContainsKey(nextNode.id)) &&
                                    ((nextNode == arg.EndNode) ||
                                    !IsJunctionForGetBetweenNodes(nextNode, arg)))
                            {
                                if (nextNode == arg.EndNode)
                                {
                                    List<ContainerNode> finds = new List<ContainerNode>(
                                            nodes.Count + 1);
                                    afterData.FindNodes = finds;
                                    finds.AddRange(nodes);
                                    afterData.FindNodes.Add(arg.EndNode);

                                    if (!arg.NotDelExist && nodes[nodes.Count - 1].id != 0)
                                    {
                                        if (exists.ContainsKey(nodes[nodes.Count - 1].id))
                                        {
                                            exists.Remove(nodes[nodes.Count - 1].id);
                                        }
                                    }

                                    nodes.RemoveAt(nodes.Count - 1);
                                    afterData.NodeIndex = i + 1;
                                    break;
                                }
                                ResetLengthForGetBetweenNodes(nextNode, afterData, ref length);
                                GetBetweenNodesData workNext = new GetBetweenNodesData();

                                workNext.Node = nextNode;
                                workNext.BeforeNode = afterData.Node;
                                workNext.MinimumLength = afterData.MinimumLength;

                                datas.Push(workNext);
                                afterData.NodeIndex = i + 1;
                                break;
                            }
                        }
                        // The parent has run out of neighbours. Its node leaves the path and the
                        // length is restored as in the first-visit dead end.
                        if (i >= (afterData.Node.BranchNodeCount + ((afterData.Node.parent == null) ? 0 : 1)))
                        {
                            if (!arg.NotDelExist && nodes[nodes.Count - 1].id != 0)
                            {
                                if (exists.ContainsKey(nodes[nodes.Count - 1].id))
                                {
                                    exists.Remove(nodes[nodes.Count - 1].id);
                                }
                            }
                            nodes.RemoveAt(nodes.Count - 1);

                            if (afterData.FindNodes != null)
                            {
                                length = afterData.MinLength;
                            }
                            else
                            {
                                length -= afterData.Len;
                            }
                        }
                    }
                    else
                    {
                        // The root frame has finished, so the search ends.
                        break;
                    }
                } while (datas.Count > 0);
            }
            GC.KeepAlive(this);
            return rootData.FindNodes;
        }


        /// <summary>
        /// Picks start neighbours, runs the stack search from each of them, and returns the
        /// shortest path from this node to endNode. Returns null when none is found. The path is
        /// returned as [this] when endNode is this node, and as [this, endNode] when endNode is a
        /// usable direct neighbour.
        /// </summary>
        public List<ContainerNode> GetBetweenNodes(Database database, ContainerNode endNode,
            List<uint> precedenceIDs)
        {
            List<ContainerNode> results = new List<ContainerNode>();

            results.Add(this);
            if (this == endNode)
            {
                return results;
            }

            GetBetweenTwoNodesArg arg = new GetBetweenTwoNodesArg();

            arg.Database = database;
            arg.EndNode = endNode;
            arg.PrecedenceIDs = precedenceIDs;

            double minimumLength = 0.0;
            List<ContainerNode> minimumNodes = null;
            // The first pass keeps visited ids after backtracking, which gives a fast search that
            // may miss some routes.
            arg.NotDelExist = true;

            int i;
            List<ContainerNode> nodes = new List<ContainerNode>();
            // With precedence ids, only neighbours whose own id, or whose main node's id, is in
            // the list are used as starts. A neighbour matching on its own id is added once,
            // thanks to the continue.
            if (precedenceIDs != null)
            {
                for (i = 0; i < (BranchNodeCount + ((parent == null) ? 0 : 1)); i++)
                {
                    if (GetNode(i).id != 0)
                    {
                        if (precedenceIDs.Contains(GetNode(i).id))
                        {
                            nodes.Add(GetNode(i));
                            continue;
                        }
                    }
                    if (GetNode(i).GetMainNode().id != 0)
                    {
                        if (precedenceIDs.Contains(GetNode(i).GetMainNode().id))
                        {
                            nodes.Add(GetNode(i));
                        }
                    }
                }
            }
            // When no neighbour matches the precedence ids, or none were given, every neighbour is
            // used as a start.
            if (nodes.Count == 0)
            {
                for (i = 0; i < (BranchNodeCount + ((parent == null) ? 0 : 1)); i++)
                {
                    nodes.Add(GetNode(i));
                }
            }

            // Allows at most two passes over the start neighbours.
            int counter = 0;

            for (; ; )
            {
                for (i = 0; i < nodes.Count; i++)
                {
                    // A start neighbour that is the end returns at once, even in the second pass.
                    if (nodes[i] == endNode)
                    {
                        results.Add(endNode);
                        GC.KeepAlive(this);
                        return results;
                    }

                    // A junction start is skipped unless the database holds a FacilityEntity for
                    // it that reports IsMoveByRoute. Without a database, every junction start is
                    // skipped.
                    if (nodes[i].movement.IsJunction())
                    {
                        FacilityEntity entity = null;

                        if (database != null && nodes[i].id != 0)
                        {
                            entity = database.FindEntity(nodes[i].id) as FacilityEntity;
                        }
                        if (entity != null && entity.IsMoveByRoute())
                        {
                            // nop
                        }
                        else
                        {
                            continue;
                        }
                    }

                    // Each start begins from the path [this] with a fresh visited set that already
                    // holds this node's id, so one start's walk does not block another's.
                    results.Clear();
                    results.Add(this);

                    Dictionary<uint, bool> exists = new Dictionary<uint, bool>();

                    if (id != 0)
                    {
                        exists[id] = true;
                    }

                    double length = 0.0;

                    // The best length so far is passed in as the pruning bound. The first search
                    // runs with 0 and therefore unbounded.
                    List<ContainerNode> minNodes = GetBetweenNodes(arg, nodes[i],
                            this, results, exists, minimumLength, ref length);

                    if (minNodes != null)
                    {
                        if (minimumNodes == null)
                        {
                            minimumNodes = minNodes;
                            minimumLength = length;

                            // A path starting at a neighbour whose id is itself a precedence id
                            // wins at once and ends this pass.
                            if (precedenceIDs != null && precedenceIDs.Contains(nodes[i].id))
                            {
                                break;
                            }

                        }
                        else
                        {
                            if (precedenceIDs != null)
                            {
                                if (precedenceIDs.Contains(nodes[i].id))
                                {
                                    minimumNodes = minNodes;
                                    minimumLength = length;
                                    break;
                                }
                            }
                            // Otherwise only a strictly shorter path replaces the current best.
                            if (length < minimumLength)
                            {
                                minimumNodes = minNodes;
                                minimumLength = length;
                            }
                        }
                    }
                }

                // If the first pass finds nothing, the second pass is not run.
                if (minimumNodes == null)
                {
                    break;
                }

                // The second pass removes ids from exists when backtracking, so nodes can be
                // reached again along other routes. It is bounded by the first pass's best length
                // and can only improve on it.
                arg.NotDelExist = false;

                counter++;
                if (counter >= 2)
                {
                    break;
                }
            }

            GC.KeepAlive(this);
            return minimumNodes;
        }


        /// <summary>
        /// Same search with no database, so every junction is treated as blocking.
        /// </summary>
        public List<ContainerNode> GetBetweenNodes(ContainerNode endNode, List<uint> precedenceIDs)
        {
            return (GetBetweenNodes(null, endNode, precedenceIDs));
        }


        /// <summary>
        /// Same search with no precedence ids, so the shortest path alone decides.
        /// </summary>
        public List<ContainerNode> GetBetweenNodes(Database database, ContainerNode endNode)
        {
            return (GetBetweenNodes(database, endNode, null));
        }


        /// <summary>
        /// Same search with neither a database nor precedence ids.
        /// </summary>
        public List<ContainerNode> GetBetweenNodes(ContainerNode endNode)
        {
            return (GetBetweenNodes(null, endNode, null));
        }


        /// <summary>
        /// For a route node, stores its line and line length and the point where the path enters
        /// the line. Nodes that are not routes keep whatever the frame already holds.
        /// </summary>
        private void SetRouteDataForGetBetweenNodes(GetBetweenNodesData data)
        {
            if (data.Node.movement.IsRoute())
            {
                data.Line = data.Node.movement.GetLine();
                data.Len = data.Line.Length();

                // Entered from a wedge hanging on this route, the entry point is the wedge origin
                // projected onto the line, and WedgeIn is set so the exit length is measured from
                // there.
                if (data.BeforeNode.IsWedgeNode() &&
                        data.Node.IsWedgeParentRouteNode(data.BeforeNode))
                {
                    Point p = data.BeforeNode.movement.OrignPoint;
                    Point beforePoint = data.Line.Project(p);

                    data.BeforePoint = beforePoint;
                    data.WedgeIn = true;
                }
                else if (data.Node.GetPortNo(data.BeforeNode) == 1)
                {
                    // Port 1 means the previous node is attached at the line's start S. Any other
                    // port means the end E.
                    data.BeforePoint = data.Line.S;
                }
                else
                {
                    data.BeforePoint = data.Line.E;
                }
            }
            GC.KeepAlive(this);
        }

        /// <summary>
        /// Returns true when nextNode is a junction the search may not pass through. A junction is
        /// passable only when the database finds a FacilityEntity for it that reports
        /// IsMoveByRoute, so with a null database every junction blocks.
        /// </summary>
        private bool IsJunctionForGetBetweenNodes(ContainerNode nextNode,
                GetBetweenTwoNodesArg arg)
        {
            if (nextNode.movement.IsJunction())
            {
                FacilityEntity entity = null;

                if (arg.Database != null && nextNode.id != 0)
                {
                    entity = arg.Database.FindEntity(nextNode.id) as FacilityEntity;
                }
                if (entity != null && entity.IsMoveByRoute())
                {
                    // nop
                }
                else
                {
                    GC.KeepAlive(this);
                    return (true);
                }
            }
            return false;
        }

        /// <summary>
        /// Replaces the full line length of the current route node with only the part actually
        /// travelled, when the path enters or leaves through a wedge. Example: LengthBak 30 and Len
        /// 10 give 20 before this node. Entering at S with a wedge origin projected 4 along the
        /// line gives length 20 + 4 = 24.
        /// </summary>
        private void ResetLengthForGetBetweenNodes(ContainerNode nextNode, GetBetweenNodesData data,
            ref double length)
        {
            if (data.Node.movement.IsRoute())
            {
                Point afterPoint;

                if (nextNode.IsWedgeNode() &&
                        data.Node.IsWedgeParentRouteNode(nextNode))
                {
                    Point p = nextNode.movement.OrignPoint;
                    Point proj = data.Line.Project(p);
                    // l is the path length before this node, that is, the total with this node's
                    // full line removed.
                    double l = data.LengthBak - data.Len;
                    length = data.BeforePoint.Distance(proj) + l;
                }
                else if (data.WedgeIn)
                {
                    // Entered through a wedge, the travelled part runs from the projected entry
                    // point to the end facing nextNode, S for port 1 and otherwise E.
                    if (data.Node.GetPortNo(nextNode) == 1)
                    {
                        afterPoint = data.Line.S;
                    }
                    else
                    {
                        afterPoint = data.Line.E;
                    }
                    double dist = data.BeforePoint.Distance(afterPoint);
                    length = data.LengthBak - data.Len + dist;
                }
            }
            GC.KeepAlive(this);
        }


        /// <summary>
        /// Finds a path to endNode by geometric distance, trying each start neighbour with the
        /// recursive search below. With precedence ids, the first path found is returned. Otherwise
        /// the shortest is kept, and a near-equal length is decided by fewer nodes.
        /// </summary>
        public List<ContainerNode> GetBetweenNodesWithBox(Database database, ContainerNode endNode,
            List<uint> precedenceIDs)
        {
            List<ContainerNode> results = new List<ContainerNode>();

            results.Add(this);
            if (this == endNode)
            {
                return results;
            }

            int i;
            List<ContainerNode> nodes = new List<ContainerNode>();

            if (precedenceIDs != null)
            {
                for (i = 0; i < (BranchNodeCount + ((parent == null) ? 0 : 1)); i++)
                {
                    if (GetNode(i).id != 0)
                    {
                        if (precedenceIDs.Contains(GetNode(i).id))
                        {
                            nodes.Add(GetNode(i));
                            continue;
                        }
                    }
                    if (GetNode(i).GetMainNode().id != 0)
                    {
                        if (precedenceIDs.Contains(GetNode(i).GetMainNode().id))
                        {
                            nodes.Add(GetNode(i));
                        }
                    }
                }
            }
            if (nodes.Count == 0)
            {
                for (i = 0; i < (BranchNodeCount + ((parent == null) ? 0 : 1)); i++)
                {
                    nodes.Add(GetNode(i));
                }
            }

            double minimumLength = 0.0;
            List<ContainerNode> minimumNodes = null;

            // Unlike GetBetweenNodes, one visited set is shared by all starts and entries are
            // never removed. A node reached from an earlier start cannot be used by a later one.
            Dictionary<uint, bool> exists = new Dictionary<uint, bool>();
            if (id != 0)
            {
                exists[id] = true;
            }

            for (i = 0; i < nodes.Count; i++)
            {
                if (nodes[i] == endNode)
                {
                    results.Add(endNode);

                    GC.KeepAlive(this);
                    return results;
                }

                // A junction start is used only when the database holds a Chamber for it with
                // DivideSimulation off.
                if (nodes[i].movement.IsJunction())
                {
                    Chamber chamber = database.FindEntity(nodes[i].id) as Chamber;

                    if (chamber != null && !chamber.DivideSimulation)
                    {
                        // nop
                    }
                    else
                    {
                        continue;
                    }
                }

                double length = 0.0;
                Point beforePoint;

                // The measurement starts at the end of this route's line that faces the start
                // neighbour, S for port 1 and otherwise E, or at this node's origin point when it
                // is not a route.
                if (IsRoute())
                {
                    Line line = movement.GetLine();

                    if (GetPortNo(nodes[i]) == 1)
                    {
                        beforePoint = line.S;
                    }
                    else
                    {
                        beforePoint = line.E;
                    }
                }
                else
                {
                    beforePoint = movement.OrignPoint;
                }

                // Each start gets a fresh length of 0 and is bounded by the best length so far.
                List<ContainerNode> minNodes = GetBetweenNodesWithBox(database, nodes[i],
                        this, endNode, ref beforePoint, precedenceIDs, results, exists,
                        minimumLength, ref length);

                if (minNodes != null)
                {
                    // With precedence ids, the first path found is returned without comparing
                    // lengths.
                    if (precedenceIDs != null)
                    {
                        GC.KeepAlive(this);
                        return minNodes;
                    }

                    // A path wins if it is the first found, strictly shorter, or within
                    // Calc.IsNearValue of the best with fewer nodes. For example, 10.0 with 5
                    // nodes loses to a near-equal 10.0 with 4 nodes.
                    if (minimumNodes == null || length < minimumLength ||
                            (Calc.IsNearValue(length, minimumLength) &&
                            minNodes.Count < minimumNodes.Count))
                    {
                        // The winning path is copied into a new list.
                        minimumNodes = new List<ContainerNode>(minNodes.Count);

                        foreach (ContainerNode node in minNodes)
                        {
                            minimumNodes.Add(node);
                        }
                        minimumLength = length;
                    }
                }
            }

            GC.KeepAlive(this);
            return minimumNodes;
        }


        /// <summary>
        /// GetBetweenNodesWithBox の探索の一歩: before から来た node を経路に足し、endNode まで
        /// 深さ優先で進む。results は始点からの経路で、変えずに返す（見つけた経路は新しいリスト）。
        /// length はこの経路の長さ（ルートは線の長さ、他は原点までの距離）を足していき、
        /// minimumLength（それまでの最短）を超えた枝は打ち切る。exists は通ったIDで、始点の隣どうしで共有する。
        /// </summary>
        private List<ContainerNode> GetBetweenNodesWithBox(Database database, ContainerNode node,
            ContainerNode before, ContainerNode endNode, ref Point beforePoint, List<uint> precedenceIDs,
            List<ContainerNode> results, Dictionary<uint, bool> exists, double minimumLength, ref double length)
        {
            // A node already on the path, or a null node, ends this branch with no result.
            if (node == null || results.Contains(node))
            {
                return null;
            }
            if (node.id != 0)
            {
                if (exists.ContainsKey(node.id))
                {
                    return null;
                }
                exists[node.id] = true;
            }

            Point exitPoint;
            if (node.IsRoute())
            {
                Line line = node.movement.GetLine();
                // With no previous node the walk counts as entering at the line's start S, and it
                // leaves from the other end.
                bool fromStart = before == null || node.GetPortNo(before) == 1;
                Point entry = fromStart ? line.S : line.E;
                exitPoint = fromStart ? line.E : line.S;
                // Adds the gap from the previous exit point to this line's entry end, plus the
                // whole line. Example: a previous exit at (0,0) and a line from S (3,4) to E
                // (3,10) give 5 + 6 = 11, and the walk leaves at E.
                length += beforePoint.Distance(entry) + line.Length();
            }
            else
            {
                exitPoint = node.movement.OrignPoint;
                length += beforePoint.Distance(exitPoint);
            }
            // A bound of 0 means no best is known yet. Otherwise the branch stops only when it is
            // longer than the bound by more than Calc.IsNearValue allows.
            if (minimumLength > 0.0 && length > minimumLength && !Calc.IsNearValue(length, minimumLength))
            {
                return null;
            }

            // The path is extended on a copy, so the caller's results list is never changed.
            List<ContainerNode> path = new List<ContainerNode>(results);
            path.Add(node);

            List<ContainerNode> nexts = new List<ContainerNode>();
            int count = node.BranchNodeCount + ((node.parent == null) ? 0 : 1);
            for (int i = 0; i < count; i++)
            {
                ContainerNode next = node.GetNode(i);
                if (next == null || object.ReferenceEquals(next, before))
                {
                    continue;
                }
                // Preferred neighbours are moved to the front. Insert(0) puts later preferred
                // neighbours ahead of earlier ones.
                bool preferred = precedenceIDs != null &&
                    ((next.id != 0 && precedenceIDs.Contains(next.id)) ||
                     (next.GetMainNode() != null && next.GetMainNode().id != 0 && precedenceIDs.Contains(next.GetMainNode().id)));
                if (preferred)
                {
                    nexts.Insert(0, next);
                }
                else
                {
                    nexts.Add(next);
                }
            }

            List<ContainerNode> best = null;
            // The bound passed to each child is the best length found so far among the siblings,
            // so later siblings are pruned more tightly.
            double bestLength = minimumLength;
            foreach (ContainerNode next in nexts)
            {
                // The end node is accepted before the junction rule is checked, so a junction can
                // still be the destination. The final gap to its origin point is added.
                if (object.ReferenceEquals(next, endNode))
                {
                    List<ContainerNode> found = new List<ContainerNode>(path);
                    found.Add(endNode);
                    length += exitPoint.Distance(endNode.movement.OrignPoint);
                    return found;
                }
                // As at the start: a junction is passable only as a Chamber with DivideSimulation off.
                if (next.movement.IsJunction())
                {
                    Chamber chamber = (database != null) ? database.FindEntity(next.id) as Chamber : null;
                    if (chamber == null || chamber.DivideSimulation)
                    {
                        continue;
                    }
                }
                // Each child starts from copies of the running length and exit point, so siblings
                // do not see each other's additions.
                double nextLength = length;
                Point nextPoint = exitPoint;
                List<ContainerNode> nodes = GetBetweenNodesWithBox(database, next, node, endNode, ref nextPoint,
                    precedenceIDs, path, exists, bestLength, ref nextLength);
                if (nodes != null)
                {
                    // With precedence ids, the first path found below is passed straight up
                    // together with its length.
                    if (precedenceIDs != null)
                    {
                        length = nextLength;
                        return nodes;
                    }
                    // The same tie-break as the public method, so the choice agrees at every
                    // level.
                    if (best == null || nextLength < bestLength ||
                        (Calc.IsNearValue(nextLength, bestLength) && nodes.Count < best.Count))
                    {
                        best = nodes;
                        bestLength = nextLength;
                    }
                }
            }
            if (best != null)
            {
                // On success the caller's length becomes the best path's total. On failure it
                // keeps the partial sum, which callers ignore because the result is null.
                length = bestLength;
            }
            GC.KeepAlive(this);
            return best;
        }

        public List<ContainerNode> GetBetweenNodesWithBox(Database database, ContainerNode endNode)
        {
            // Geometric search without precedence ids, so the shortest total distance decides.
            return (GetBetweenNodesWithBox(database, endNode, null));
        }


        // branchNoはAddBranch()の返り値で返る番号
        public int AddBranch(ContainerNode node, bool correlate)
        {
            // A null node leaves the lists unchanged and returns 0.
            if (node == null)
            {
                return (0);
            }

            if (branches == null)
            {
                branches = new List<ContainerNode>();
            }

            bool insertedFirst = false;

            // On a route that already has branches, the new node goes in front when branch 0 is a
            // wedge or shape B and the node on its far side is not a route that owns that wedge.
            // Otherwise it is appended.
            if (movement.IsRoute())
            {
                if (BranchNodeCount > 0)
                {
                    ContainerNode beforeNode = GetBranch(0);
                    ContainerNode communicateNextNode =
                            beforeNode.GetNodeToBranchingNodeOfOtherNodeSide(this);

                    if ((beforeNode.movement.IsWedge() || beforeNode.IsShapeB()) &&
                            communicateNextNode != null &&
                            !communicateNextNode.IsWedgeParentRouteNode(beforeNode))
                    {
                        branches.Insert(0, node);
                        insertedFirst = true;
                    }
                    else
                    {
                        branches.Add(node);
                    }
                }
                else
                {
                    branches.Add(node);
                }
            }
            else
            {
                branches.Add(node);
            }

            // Any change to the links flags this node with RemakeUnconditional.
            Wflag |= ContainerNode.WorkFlag.RemakeUnconditional;

            // With correlate, the new node links back too: it takes this node as its parent when
            // it has none, or else adds this node as a branch. Passing false there stops the
            // back-link from linking again.
            if (correlate)
            {
                if (node.parent == null)
                {
                    node.parent = this;
                    node.Wflag |= ContainerNode.WorkFlag.RemakeUnconditional;
                }
                else
                {
                    node.AddBranch(this, false);
                }
            }

            // The index where the node now sits, 0 when it was inserted in front and otherwise the
            // last slot.
            int no = insertedFirst ? 0 : (branches.Count - 1);

            GC.KeepAlive(this);
            return (no);
        }


        // branchNoはAddBranch()の返り値で返る番号
        public int AddBranch(ContainerNode node)
        {
            // Links both nodes to each other by default.
            return (AddBranch(node, true));
        }


        /// <summary>
        /// Puts insertNode between this node and sidenode. The node that holds the other as a
        /// branch does the insert, and this node is checked first. Returns false when neither node
        /// holds the other as a branch, even if one is the other's parent.
        /// </summary>
        public bool InsertOfNodeSide(ContainerNode sidenode, ContainerNode insertNode)
        {
            if (branches != null)
            {
                int i;
                for (i = 0; i < branches.Count; i++)
                {
                    if (sidenode == branches[i])
                    {
                        break;
                    }
                }
                if (i < branches.Count)
                {
                    InsertBranch(i, insertNode);
                    return (true);
                }
            }

            if (sidenode.branches != null)
            {
                int i;
                for (i = 0; i < sidenode.branches.Count; i++)
                {
                    if (this == sidenode.branches[i])
                    {
                        break;
                    }
                }
                if (i < sidenode.branches.Count)
                {
                    sidenode.InsertBranch(i, insertNode);
                    return (true);
                }
            }

            GC.KeepAlive(this);
            return false;
        }


        /// <summary>
        /// Puts node in the given branch slot of this node and links the old branch behind it. This
        /// gives this, then node, then the old branch. Returns false without changes when branchNo
        /// is not below BranchNodeCount.
        /// </summary>
        public bool InsertBranch(int branchNo, ContainerNode node)
        {
            if (branchNo < BranchNodeCount)
            {
                ContainerNode branchNode = GetBranch(branchNo);

                if (branches != null && branchNo < branches.Count && branchNo >= 0)
                {
                    branches[branchNo] = node;

                    if (node != null)
                    {
                        node.parent = this;
                    }
                }

                // The old branch's link to this node is moved to node, and node takes the old
                // branch as one of its own branches.
                if (branchNode != null)
                {
                    branchNode.ReplaceOfNodeSide(this, node);

                    if (node.branches == null)
                    {
                        node.branches = new List<ContainerNode>();
                    }

                    node.branches.Add(branchNode);
                }

                Wflag |= ContainerNode.WorkFlag.RemakeUnconditional;

                node.Wflag |= ContainerNode.WorkFlag.RemakeUnconditional;

                return (true);
            }

            GC.KeepAlive(this);
            return false;
        }


        /// <summary>
        /// Unlinks sidenode from this node. Removing the parent with replaceParent set makes a
        /// branch that links back to this node the new parent. Otherwise every branch slot holding
        /// sidenode is removed. A null sidenode changes nothing.
        /// </summary>
        public void RemoveOfNodeSide(ContainerNode sidenode, bool replaceParent)
        {
            if (sidenode != null)
            {
                if (parent != null)
                {
                    if (sidenode == parent)
                    {
                        parent = null;
                        Wflag |= ContainerNode.WorkFlag.RemakeUnconditional;

                        if (branches != null && replaceParent)
                        {
                            int branchCount = branches.Count;

                            // A route with several branches only looks at its first branch for a
                            // new parent.
                            if (IsRoute())
                            {
                                if (branches.Count > 1)
                                {
                                    branchCount = 1;
                                }
                            }

                            for (int i = 0; i < branchCount; i++)
                            {
                                if (parent != null)
                                {
                                    break;
                                }
                                // The first branch that lists this node as its branch becomes the
                                // parent. The check on parent at the top of the loop stops any
                                // further promotion.
                                if (branches[i].IsBranch(this))
                                {
                                    parent = branches[i];
                                    branches.RemoveAt(i);
                                    // The route is reversed so its direction matches the new
                                    // parent, and that branch's port number becomes the parent
                                    // port.
                                    movement.ReverseRoute();
                                    if (i < portNo.Branches.Count)
                                    {
                                        short port = portNo[i];

                                        portNo.Parent = port;
                                        portNo.Branches.RemoveAt(i);
                                    }
                                }
                            }
                        }
                        return;
                    }
                }

                if (branches != null)
                {
                    for (int i = 0; i < branches.Count; i++)
                    {
                        if (sidenode == branches[i])
                        {
                            branches.RemoveAt(i);

                            Wflag |= ContainerNode.WorkFlag.RemakeUnconditional;

                            // Steps back after a removal so the entry moved into slot i is checked
                            // too. This removes duplicates.
                            i -= 1;
                        }
                    }
                }
            }
        }


        /// <summary>
        /// Removing the parent promotes a branch by default.
        /// </summary>
        public void RemoveOfNodeSide(ContainerNode sidenode)
        {
            RemoveOfNodeSide(sidenode, true);
        }


        /// <summary>
        /// Removes the first branch slot holding sidenode, together with its port number, and
        /// returns that port. Returns 0 when sidenode is not a branch or has no port entry.
        /// </summary>
        private short RemoveBranchOfNodeSide(ContainerNode sidenode)
        {
            short portNumber = 0;

            for (int i = 0; i < BranchNodeCount; i++)
            {
                if (GetBranch(i) == sidenode)
                {
                    branches.RemoveAt(i);

                    if (i < portNo.Branches.Count)
                    {
                        portNumber = portNo.Branches[i];
                        portNo.Branches.RemoveAt(i);
                    }
                    break;
                }
            }
            GC.KeepAlive(this);
            return (portNumber);
        }


        /// <summary>
        /// Makes replaceNode take sidenode's place in this node's parent or branch links. When
        /// sidenode is linked to neither, replaceNode is attached anyway, as parent if there is
        /// none and otherwise as a new branch. Always returns true.
        /// </summary>
        public bool ReplaceOfNodeSide(ContainerNode sidenode, ContainerNode replaceNode)
        {
            if (parent != null)
            {
                if (sidenode == parent)
                {
                    if (!movement.IsRoute() && replaceNode != null)
                    {
                        // Setting replaceNode as parent would leave two nodes that are each
                        // other's parent. For a node that is not a route, replaceNode becomes a
                        // branch instead, and the parent port moves to the end of the branch port
                        // list.
                        if (replaceNode.parent != null && replaceNode.parent == this)
                        {
                            parent = null;
                            short port = 0;

                            if (portNo != null)
                            {
                                port = portNo.Parent;
                                portNo.Parent = 0;
                            }

                            if (branches == null)
                            {
                                branches = new List<ContainerNode>();
                            }

                            branches.Add(replaceNode);

                            if (portNo != null)
                            {
                                portNo.Branches.Add(port);
                            }

                            Wflag |= ContainerNode.WorkFlag.RemakeUnconditional;

                            return true;
                        }
                    }
                    parent = replaceNode;
                    Wflag |= ContainerNode.WorkFlag.RemakeUnconditional;

                    return true;
                }
            }

            if (branches != null)
            {
                for (int i = 0; i < branches.Count; i++)
                {
                    if (sidenode == branches[i])
                    {
                        branches[i] = replaceNode;

                        // Replacing a branch with null removes the slot together with its port
                        // number, so the two lists stay aligned.
                        if (branches[i] == null)
                        {
                            branches.RemoveAt(i);

                            if (portNo.Branches.Count > i)
                            {
                                portNo.Branches.RemoveAt(i);
                            }
                        }
                        Wflag |= ContainerNode.WorkFlag.RemakeUnconditional;

                        return true;
                    }
                }
            }

            // sidenode was not linked to this node, so replaceNode is attached without replacing
            // anything.
            if (parent == null)
            {
                parent = replaceNode;
            }
            else
            {
                if (branches == null)
                {
                    branches = new List<ContainerNode>();
                }
                branches.Add(replaceNode);
            }

            GC.KeepAlive(this);
            return true;
        }
    }
}
