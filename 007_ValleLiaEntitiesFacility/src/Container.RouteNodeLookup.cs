/*
 * Finds route nodes in a Container's node graph, looking outward from a given ContainerNode. It
 * selects them by exclusion, by the direction of their Movement vector, by where a point falls on
 * their line, or by walking the graph. Most helpers loop over the node's sides, indexed 0 to
 * ParentNodeCount + BranchNodeCount - 1, and read the graph through calls such as GetRouteNode,
 * GetNodesToRouteNodeOfOtherNodeSide and GetStraight. When several sides qualify, the first one in
 * index order wins, and some searches check the parent side before the branches. The point search
 * falls back on the parallel-vector walk, and the vertical search is that point search along the Z
 * axis.
 */
using ValleLia.Math;
using System;
using System.Collections.Generic;

namespace ValleLia.Entities.Facility
{
    public partial class Container : SystemEntity, IMove, IFireCompartmentRoute
    {
        #region 通過ノードの取得
        /// <summary>
        /// 主方向にそって二つの連続したルートのノードの間の全てのノードを返す。
        /// </summary>
        /// <param name="routenode0"></param>
        /// <param name="routenode1"></param>
        /// <returns></returns>
        private ContainerNode GetBetweenMainNode(ContainerNode routenode0, ContainerNode routenode1)
        {
            // 最初の２つルートは主方向に並んでいるもしくは分岐方向に並んでいる必要がある

            if (routenode0.GetMainNodeOfParentSide() == routenode1.GetMainNodeOfParentSide())
            {
                // Both route nodes share the main node on their parent side, so that shared node
                // is returned; the checks run parent/parent, parent/branch, branch/parent,
                // branch/branch and the first match wins.
                return routenode0.GetMainNodeOfParentSide();
            }
            else if (routenode0.GetMainNodeOfParentSide() == routenode1.GetMainNodeOfBranchSide())
            {
                // routenode0's parent-side main node is routenode1's branch-side main node.
                return routenode0.GetMainNodeOfParentSide();
            }
            else if (routenode0.GetMainNodeOfBranchSide() == routenode1.GetMainNodeOfParentSide())
            {
                // routenode0's branch-side main node is routenode1's parent-side main node.
                return routenode0.GetMainNodeOfBranchSide();
            }
            else if (routenode0.GetMainNodeOfBranchSide() == routenode1.GetMainNodeOfBranchSide())
            {
                // Both route nodes share the main node on their branch side.
                return routenode0.GetMainNodeOfBranchSide();
            }
            // The two route nodes share no main node on either side, so they are not adjacent
            // along a main direction.
            return null;
        }

        /// <summary>
        /// 主方向にそってルートの１レベルをループする
        /// </summary>
        /// <returns></returns>
        private List<ContainerNode> GetCrankRoute(ContainerNode routeNode, ContainerNode beforNode)
        {
            // Walks away from beforNode one node at a time and returns the start node plus four
            // counted nodes only when the walk reaches a fifth step; every other outcome returns
            // null.
            if (routeNode == null)
            {
                return null;
            }

            // Only a route node can start the crank walk.
            if (!routeNode.Movement.IsRoute())
            {
                return null;
            }
            // ルートノードかどうか、ノードがすでにあるか

            var container0 = new List<ContainerNode>();
            // The start node is always entry 0 of the returned list.
            container0.Add(routeNode);
            // beforNode1 tracks the node just behind routeNode1, so each step can ask for the
            // neighbour on the far side of where the walk came from.
            ContainerNode beforNode1 = routeNode;
            ContainerNode routeNode1;

            // The first step leaves routeNode on the side away from beforNode.
            routeNode1 = routeNode.GetNodeToBranchingNodeOfOtherNodeSide(beforNode);

            // maxloop counts only nodes that are routes or cannot be followed; nodes that can be
            // followed are passed through without being counted.
            int maxloop = 0;
            if (routeNode1 != null)
            {
                do
                {
                    // Breaking here leaves routeNode1 non-null, which is the only way the check
                    // after the loop can succeed.
                    if (maxloop >= 4)
                    {
                        break;
                    }
                    // Coming back to a node already in the list ends the walk with routeNode1 set
                    // to null, so a closed loop returns null.
                    if (!container0.Contains(routeNode1))
                    {
                        if (routeNode1 == null)
                        {
                            break;
                        }
                        else if (routeNode1.Movement.IsRoute() || !routeNode1.Movement.CanFollow())
                        {
                            // Example: start R, then route A, a followable non-route F, then
                            // routes B, C, D, then any node X: the result is [R,A,B,C,D]. F is
                            // walked through but never added, and X stops the loop.
                            maxloop++;
                            container0.Add(routeNode1);
                        }
                        // The node behind routeNode1 is saved before beforNode1 moves forward,
                        // because it is the node the next lookup must avoid.
                        ContainerNode beforNode2 = beforNode1;
                        beforNode1 = routeNode1;
                        routeNode1 = routeNode1.GetNodeToBranchingNodeOfOtherNodeSide(beforNode2);
                    }
                    else
                    {
                        routeNode1 = null;
                    }

                } while (routeNode1 != null);
                // Success needs both four counted nodes and one more node beyond them. If the
                // graph ends right after the fourth, routeNode1 is null and the result is null.
                if (routeNode1 != null && maxloop == 4)
                {
                    return container0;

                }
            }

            return null;
        }

        /// <summary>
        /// nodeがルートなら１レベル先のノードを、ルートでないなら一つ先のノードを返す。
        /// </summary>
        /// <param name="node"></param>
        /// <returns></returns>
        private ContainerNode GetStraightNode(ContainerNode node, ContainerNode routenode)
        {
            // Looks past node on its parent side, then on each branch, for the route node at the
            // far end whose main vector is parallel to routenode's, and returns the first one
            // found.
            if (node != null && routenode != null)
            {
                // A junction is accepted only if IsPolyHeaderParts holds for it.
                if (node.Movement.IsJunction() && !IsPolyHeaderParts(node))
                {
                    return null;
                }
                // A node hanging from a wedge parent route yields no straight continuation.
                if (node.GetWedgeParentRouteNode() != null)
                {
                    return null;
                }
                // U-shaped nodes are rejected, as are nodes whose port numbers do not match
                // routenode for their shape type.
                if (node.IsShapeU())
                {
                    return null;
                }
                if (!IsMatchPortNoForShapeType(node, routenode))
                {
                    return null;
                }
                // ジャンクション以外 です。
                if (node.Parent != null)
                {
                    // 親があればそれと親の逆方向の一つ前までのノードを入手する
                    var container = node.Parent.GetNodesToRouteNodeOfOtherNodeSide(node);
                    // The last entry of the path is the route node reached beyond node; if that is
                    // routenode itself, this side leads back and is skipped.
                    if (container != null && !object.ReferenceEquals(container[container.Count - 1], routenode))
                    {
                        // ノードの主方向ベクトルが平行か？
                        if (IsParallel(container[container.Count - 1], routenode))
                        {
                            // The parent side wins over every branch once its far route node is
                            // parallel to routenode.
                            return container[container.Count - 1];
                        }
                    }
                }

                // Branches are tried in index order, and the first parallel far route node is
                // returned.
                for (int i = 0; i < node.BranchNodeCount; i++)
                {
                    // 分岐があればそれと分岐の逆方向の一つ前までのノードを入手する
                    var container = node.get_Branch(i).GetNodesToRouteNodeOfOtherNodeSide(node);
                    // As on the parent side, a path ending at routenode itself is skipped.
                    if (container != null && !object.ReferenceEquals(container[container.Count - 1], routenode))
                    {
                        if (IsParallel(container[container.Count - 1], routenode))
                        {
                            return container[container.Count - 1];
                        }
                    }
                }

            }
            // null means a null argument, a rejected node type, or no side with a parallel far
            // route node.
            return null;
        }

        /// <summary>
        /// Builds an ordered list of route nodes around node, putting the one whose side points
        /// furthest along edgeVector at the front. routeNode starts the list but can be pushed
        /// back.
        /// </summary>
        public static List<ContainerNode> GetRouteNodes(ContainerNode routeNode, ContainerNode node, Point edgeVector)
        {
            // Either argument may be null: a null routeNode leaves no seed entry and no bentness
            // filter, and a null node leaves only the seed.
            List<ContainerNode> result = new List<ContainerNode>();
            List<ContainerNode> edgeRouteNodes = null;

            #region result 配列に値を設定する。

            if (routeNode != null)
            {
                result.Add(routeNode);
                // Route nodes returned by GetNodes_BentnessNode are used only to set the bar in
                // the first loop and are left out of the second loop.
                edgeRouteNodes = routeNode.GetNodes_BentnessNode();//直折ノードを取得
            }


            if (node != null)
            {
                // top starts at -2 and is raised by bentness neighbours, so a later candidate
                // moves to the front only if its side beats every bentness side.
                double top = -2;
                if (edgeRouteNodes != null)
                {
                    // Finds the largest component along edgeVector among node's sides whose route
                    // node is a bentness node.
                    for (int k = 0; k < node.ParentNodeCount + node.BranchNodeCount; k++)
                    {
                        ContainerNode edgeRouteNode = node.GetRouteNode(k);
                        if (edgeRouteNode != null && edgeRouteNodes.Contains(edgeRouteNode))
                        {
                            Point p = node.GetVectorOfNodeSide(node.get_Node(k));
                            double d = p.ComponentsOfVector(edgeVector);
                            if (d > top) top = d;
                        }
                    }
                }

                // Each other non-null route node is placed at the front if its side beats the best
                // component so far, and appended otherwise.
                for (int i = 0; i < node.ParentNodeCount + node.BranchNodeCount; i++)
                {
                    ContainerNode routeNode0 = node.GetRouteNode(i);

                    if (routeNode0 != null)
                    {
                        if (edgeRouteNodes == null || !edgeRouteNodes.Contains(routeNode0))
                        {
                            Point p = node.GetVectorOfNodeSide(node.get_Node(i));
                            double e = p.ComponentsOfVector(edgeVector);
                            if (e > top)
                            {
                                top = e;
                                // Example with no bentness matches, seed R and components 0.3,
                                // 0.8, -0.5 on sides A, B, C: A gives [A,R], B gives [B,A,R], C
                                // gives [B,A,R,C].
                                result.Insert(0, routeNode0);
                            }
                            else
                            {
                                // Nothing is de-duplicated, so a route node reached from two
                                // sides, or equal to routeNode, can appear more than once.
                                result.Add(routeNode0);
                            }
                        }
                    }
                }

            }
            #endregion
            // The front entry is the best-aligned non-bentness route node only if one beat top;
            // otherwise the seed stays first.
            return result;
        }

        /// <summary>
        /// Returns one entry per side in side index order, including null where a side has no route
        /// node, so positions line up with GetRouteNode(i); a null node throws.
        /// </summary>
        private List<ContainerNode> GetRouteNodes(ContainerNode node)
        {
            List<ContainerNode> routeNodes = new List<ContainerNode>();
            for (int i = 0; i < node.ParentNodeCount + node.BranchNodeCount; i++)
            {
                routeNodes.Add(node.GetRouteNode(i));
            }
            return routeNodes;
        }

        /// <summary>
        /// 他のノードをルートノードを省いて検索する
        /// </summary>
        /// <param name="node"></param>
        /// <param name="nodes"></param>
        /// <returns></returns>
        private ContainerNode GetRouteNode_OtherRouteNode(ContainerNode node, List<ContainerNode> nodes)
        {
            // Returns the route node of the first side, in index order, that is not in nodes, or
            // null when every route node is excluded or an argument is null.
            if (node != null && nodes != null)
            {
                for (int i = 0; i < node.ParentNodeCount + node.BranchNodeCount; i++)
                {
                    ContainerNode routeNode = node.GetRouteNode(i);
                    if (routeNode != null && !nodes.Contains(routeNode))
                    {
                        return routeNode;
                    }
                }
            }
            return null;
        }
        /// <summary>
        /// Same search as the List overload, with membership checked through
        /// ContainerNodeCollection.Contains.
        /// </summary>
        private ContainerNode GetRouteNode_OtherRouteNode(ContainerNode node, ContainerNodeCollection nodes)
        {
            if (node != null && nodes != null)
            {
                for (int i = 0; i < node.ParentNodeCount + node.BranchNodeCount; i++)
                {
                    ContainerNode routeNode = node.GetRouteNode(i);
                    if (routeNode != null && !nodes.Contains(routeNode))
                    {
                        return routeNode;
                    }
                }
            }
            return null;
        }
        /// <summary>
        /// Only a node with exactly two sides is handled: it returns the route node on the side
        /// that is not routenode, so a node with any other number of sides yields null.
        /// </summary>
        private ContainerNode GetRouteNode_OtherRouteNode(ContainerNode node, ContainerNode routenode)
        {
            if (node != null && routenode != null)
            {
                if (node.ParentNodeCount + node.BranchNodeCount == 2)
                {
                    for (int i = 0; i < node.ParentNodeCount + node.BranchNodeCount; i++)
                    {
                        ContainerNode routeNode = node.GetRouteNode(i);
                        if (routeNode != null && !object.ReferenceEquals(routeNode, routenode))
                        {
                            return routeNode;
                        }
                    }
                }
            }
            return null;
        }
        /// <summary>
        /// Collects every route node around node that matches none of routenodes by reference; an
        /// empty or null exclusion array returns null rather than an empty list.
        /// </summary>
        private List<ContainerNode> GetRouteNode_OtherRouteNodes(ContainerNode node, params ContainerNode[] routenodes)
        {
            if (node != null && routenodes != null && routenodes.Length > 0)
            {
                List<ContainerNode> routes = new List<ContainerNode>();
                for (int i = 0; i < node.ParentNodeCount + node.BranchNodeCount; i++)
                {
                    ContainerNode routenode = node.GetRouteNode(i);
                    if (routenode != null)
                    {
                        bool contain = false;
                        for (int j = 0; j < routenodes.Length; j++)
                        {
                            // The OR keeps contain true once any exclusion matches; the loop still
                            // checks every entry.
                            contain = contain || object.ReferenceEquals(routenodes[j], routenode);
                        }
                        // The same route node on several sides is added once per side.
                        if (!contain) routes.Add(routenode);
                    }
                }
                return routes;
            }
            return null;
        }
        /// <summary>
        /// Delegates to GetNodesToRouteNodeOfOtherRouteNodeSide, with null only guaranteed for a
        /// null node.
        /// </summary>
        private List<ContainerNode> GetRouteNodes_OtherRouteNode(ContainerNode node, ContainerNode routenode)
        {
            if (node == null)
            {
                return null;
            }
            List<ContainerNode> nodes = node.GetNodesToRouteNodeOfOtherRouteNodeSide(routenode);
            return nodes;
        }

        /// <summary>
        /// Returns the first route node that is not routenode, checking the parent side before the
        /// branches in index order.
        /// </summary>
        private ContainerNode GetRouteNode_OtherRouteNodeParentFirst(ContainerNode node, ContainerNode routenode)
        {
            ContainerNode areatmp;
            if ((node != null) && (routenode != null))
            {
                areatmp = node.GetRouteNodeOfParentSide();
                if ((areatmp != null) && !ReferenceEquals(areatmp, routenode))
                {
                    return areatmp;
                }

                for (int i = 0; (i < node.BranchNodeCount); i++)
                {
                    areatmp = node.GetRouteNodeOfBranchSide(i);
                    if ((areatmp != null) && !ReferenceEquals(areatmp, routenode))
                    {
                        return areatmp;
                    }
                }

            }
            return null;
        }
        /// <summary>
        /// バーティカルで取得
        /// </summary>
        /// <param name="node"></param>
        /// <param name="vector"></param>
        /// <returns></returns>
        private ContainerNode GetRouteNode_OtherParalleVectorforShapeTypeMatchNo(ContainerNode node, Point vector)
        {
            // For each side, follows the path to its route node and returns the route node at the
            // end of the first path whose port number fits node's shape type and whose vector is
            // not parallel to vector.
            if (node == null)
            {
                return null;
            }
            for (int i = 0; i < node.ParentNodeCount + node.BranchNodeCount; i++)
            {
                List<ContainerNode> nodes = node.GetNodesToRouteNode(i);
                // A path needs at least two entries, because nodes[1] supplies the port number
                // looked up on node.
                if (nodes != null && nodes.Count > 1)
                {
                    // The port number is narrowed to short for IsMatchPortNoForShapeType.
                    short parentNo = (short)node.GetPortNo(nodes[1]);
                    if (node.IsMatchPortNoForShapeType(parentNo))
                    {
                        Point nodesvector = nodes[nodes.Count - 1].Movement.Vector;
                        if (!nodesvector.IsParallel(vector))
                        {
                            return nodes[nodes.Count - 1];
                        }
                    }
                }
            }
            return null;
        }
        /// <summary>
        /// Returns the first route node whose main vector is not parallel to vector; a side with no
        /// route node is skipped.
        /// </summary>
        private ContainerNode GetRouteNode_OtherParalleVector(ContainerNode node, Point vector)
        {
            ContainerNode areatmp;

            if (node == null)
            {
                return null;
            }
            // 他のパラレルベクトルを持たないルートの１つだけ
            for (int i = 0; i < node.ParentNodeCount + node.BranchNodeCount; i++)
            {
                areatmp = node.GetRouteNode(i);
                if (areatmp != null)
                {
                    Point areaVector = areatmp.Movement.Vector;
                    if (!(areaVector.IsParallel(vector)))
                    {
                        return areatmp;
                    }
                }
            }

            return null;
        }
        /// <summary>
        /// Returns all route nodes not parallel to vector: an empty list when none qualify, and
        /// null only for a null node.
        /// </summary>
        private List<ContainerNode> GetRouteNodes_OtherParalleVector(ContainerNode node, Point vector)
        {
            ContainerNode areatmp;
            List<ContainerNode> nodes = new List<ContainerNode>();

            if (node == null)
            {
                return null;
            }

            for (int i = 0; i < node.ParentNodeCount + node.BranchNodeCount; i++)
            {
                areatmp = node.GetRouteNode(i);
                if (areatmp != null)
                {
                    Point areaVector = areatmp.Movement.Vector;
                    if (!(areaVector.IsParallel(vector)))
                    {
                        nodes.Add(areatmp);
                    }
                }
            }
            return nodes;
        }

        /// <summary>
        /// ベクトルが平行な他のルートノードを取得する。
        /// </summary>
        /// <param name="node"></param>
        /// <param name="routenode"></param>
        /// <returns></returns>
        private ContainerNode GetRouteNode_ParalleVector(ContainerNode node, ContainerNode routenode)
        {
            ContainerNode routenodetmp;
            Point routeVector;
            Point areaVector;

            if ((node != null) && (routenode != null))
            {
                routeVector = routenode.Movement.Vector;
                for (int i = 0; i < node.ParentNodeCount + node.BranchNodeCount; i++)
                {
                    routenodetmp = node.GetRouteNode(i);
                    if ((routenodetmp != null) && (!ReferenceEquals(routenodetmp, routenode)))
                    {
                        areaVector = routenodetmp.Movement.Vector;
                        if (areaVector.IsParallel(routeVector))
                        {
                            return routenodetmp;
                        }
                    }
                }
            }
            return null;
        }
        /// <summary>
        /// Unlike the routenode overload, nothing is excluded here, so a route node parallel to
        /// vector is returned even if the caller started from it.
        /// </summary>
        private ContainerNode GetRouteNode_ParalleVector(ContainerNode node, Point vector)
        {
            ContainerNode areatmp;
            Point areaVector;
            if (node == null)
            {
                return null;
            }
            // 他のパラレルベクトルを持つルートの１つだけ
            for (int i = 0; i < node.ParentNodeCount + node.BranchNodeCount; i++)
            {
                areatmp = node.GetRouteNode(i);
                if (areatmp != null)
                {
                    areaVector = areatmp.Movement.Vector;
                    if (areaVector.IsParallel(vector))
                    {
                        return areatmp;
                    }
                }
            }
            return null;
        }
        /// <summary>
        /// Returns the first route node whose Movement reports an inversion, checked in side index
        /// order.
        /// </summary>
        private ContainerNode GetRouteNode_InversionRoute(ContainerNode node)
        {
            ContainerNode areatmp;
            if (node == null)
            {
                return null;
            }
            // 反転しているルートの１つだけ
            for (int i = 0; i < node.ParentNodeCount + node.BranchNodeCount; i++)
            {
                areatmp = node.GetRouteNode(i);
                if (areatmp != null && areatmp.Movement.IsInversion())
                {
                    return areatmp;
                }
            }
            return null;
        }

        /// <summary>
        /// Walks out from each neighbour of node, away from node, to the route node beyond and
        /// keeps those whose last path segment is parallel to vector.
        /// </summary>
        private List<ContainerNode> GetFlexibleRouteNodes_ParalleVector(ContainerNode node, Point vector)
        {
            List<ContainerNode> routenodes;
            List<ContainerNode> nodes = new List<ContainerNode>();

            if (node == null)
            {
                return null;
            }

            for (int i = 0; i < node.ParentNodeCount + node.BranchNodeCount; i++)
            {
                routenodes = node.get_Node(i).GetNodesToRouteNodeOfOtherNodeSide(node);
                if (routenodes != null)
                {
                    // Two entries are needed, because the direction is taken from the last two
                    // nodes of the path through GetRouteNodeVector.
                    if (routenodes.Count > 1)
                    {
                        int n0 = routenodes.Count - 1;
                        int n1 = routenodes.Count - 2;
                        Point areaVector = GetRouteNodeVector(routenodes[n1], routenodes[n0]);
                        if (areaVector.IsParallel(vector))
                        {
                            nodes.Add(routenodes[routenodes.Count - 1]);
                        }
                    }
                }
            }

            return nodes;
        }
        /// <summary>
        /// Same walk as GetFlexibleRouteNodes_ParalleVector, but the last segment's direction is
        /// compared with IsNear instead of IsParallel, and the first hit is returned.
        /// </summary>
        private ContainerNode GetRouteNode_Vector(ContainerNode node, Point vector)
        {
            List<ContainerNode> routenodes;

            if (node == null)
            {
                return null;
            }

            // ノードを通過してそのつじつまが抜けているもの
            for (int i = 0; i < node.ParentNodeCount + node.BranchNodeCount; i++)
            {
                routenodes = node.get_Node(i).GetNodesToRouteNodeOfOtherNodeSide(node);
                if (routenodes != null)
                {
                    if (routenodes.Count > 1)
                    {
                        int n0 = routenodes.Count - 1;
                        int n1 = routenodes.Count - 2;
                        Point areaVector = GetRouteNodeVector(routenodes[n1], routenodes[n0]);
                        if (areaVector.IsNear(vector))
                        {
                            return routenodes[routenodes.Count - 1];
                        }
                    }
                }
            }
            return null;
        }
        /// <summary>
        /// ベクトルがroutenodeと同じ方向のノードを取得する。
        /// </summary>
        /// <param name="node"></param>
        /// <param name="routenode"></param>
        /// <returns></returns>
        private ContainerNode GetRouteNode_SameDirectionVector(ContainerNode node, ContainerNode routenode)
        {
            // routenode is read before any null check on it, so callers must pass a non-null
            // routenode.
            List<ContainerNode> routenodes;
            Point node1Vector;

            if (node == null)
            {
                return null;
            }

            // The reference direction is routenode's main vector, negated when routenode sees node
            // on its parent side, so that it points consistently relative to node.
            node1Vector = routenode.Movement.Vector;
            if (routenode.IsParentSide(node))
            {
                node1Vector = -node1Vector;
            }
            // ノードを通過してそのつじつまが抜けているもの
            for (int i = 0; i < node.ParentNodeCount + node.BranchNodeCount; i++)
            {
                routenodes = node.get_Node(i).GetNodesToRouteNodeOfOtherNodeSide(node);
                // A null result from GetNodesToRouteNodeOfOtherNodeSide is skipped before its last
                // element is read.
                if (routenodes != null && !object.ReferenceEquals(routenodes[routenodes.Count - 1], routenode))
                {
                    if (routenodes != null)
                    {
                        if (routenodes.Count > 1)
                        {
                            int n0 = routenodes.Count - 1;
                            int n1 = routenodes.Count - 2;
                            Point area = GetRouteNodeVector(routenodes[n1], routenodes[n0]);
                            // A path is accepted when its last segment has a positive component
                            // along the reference direction; a segment with zero component is
                            // rejected, and so is a path that ends back at routenode.
                            if (area.ComponentsOfVector(node1Vector) > 0)
                            {
                                return routenodes[routenodes.Count - 1];
                            }
                        }
                    }
                }
            }
            return null;
        }
        /// <summary>
        /// Uses node's own main vector as the search direction for the four-argument overload.
        /// </summary>
        private ContainerNode GetVectorRouteNode_OnLinePoint(ContainerNode node, Point point, bool project)
        {
            if (node == null)
            {
                return null;
            }

            Point vector = node.Movement.Vector;
            return GetVectorRouteNode_OnLinePoint(node, vector, point, project);
        }
        /// <summary>
        /// Returns the route node whose line holds point: first node, or its parallel substitute,
        /// and then the other nodes of its straight run.
        /// </summary>
        private ContainerNode GetVectorRouteNode_OnLinePoint(ContainerNode node, Point vector, Point point, bool project)
        {
            List<ContainerNode> nodes;
            List<ContainerNode> tmpnodes;
            Point pos;

            if (node == null) { return null; }

            //マイナスまでをサーチするのはそれより離れていると肉を挟んだビームなのでこのルートで合わない。
            if (!node.Movement.IsRoute())
            {
                // A non-route node is swapped for a route node reached through its sides whose
                // last segment is parallel to vector. A straight route is preferred; otherwise the
                // first candidate is used.
                tmpnodes = GetFlexibleRouteNodes_ParalleVector(node, vector);
                if (tmpnodes != null && tmpnodes.Count > 0)
                {
                    node = tmpnodes[0];
                    for (int i = 0; i < tmpnodes.Count; i++)
                    {
                        if (tmpnodes[i].Movement.IsRoute() && tmpnodes[i].Movement.IsStraight())
                        {
                            node = tmpnodes[i];
                            break;
                        }
                    }

                }
            }

            // Guards the swap result before any Movement call.
            if (node == null)
            {
                return null;
            }
            pos = point;
            // With project set, point is first projected onto the chosen node's line, and that
            // projected point is then tested against every candidate.
            if (project)
            {
                pos = node.Movement.GetOnLinePoint(point);
            }

            // A hit on either end point or on the line returns the node at once.
            if (node.Movement.IsOnLowerPoint(pos) == true) return node;
            if (node.Movement.IsOnUpperPoint(pos) == true) return node;
            if (node.Movement.IsOnLine(pos, true))
            {
                return node;
            }

            // Falls back to the other nodes of node's straight run.
            nodes = node.GetStraight();
            if (nodes != null)
            {
                if (nodes.Count > 0)
                {
                    nodes.Remove(node);
                }

                // The next loop runs only with two or more nodes left. Stepping by lastIndex
                // visits just the first and last entries, and lastIndex is at least 1, so the loop
                // ends.
                if (nodes.Count > 1)
                {
                    int lastIndex = nodes.Count - 1;
                    for (int i = 0; i <= lastIndex; i += lastIndex)
                    {
                        if (!nodes[i].Movement.IsRoute())
                        {
                            tmpnodes = GetFlexibleRouteNodes_ParalleVector(nodes[i], vector);
                            if (tmpnodes != null && tmpnodes.Count > 0)
                            {
                                for (int j = 0; j < tmpnodes.Count; j++)
                                {
                                    if (tmpnodes[j].Movement.IsRoute())
                                    {
                                        if (!nodes.Contains(tmpnodes[j]))
                                        {
                                            // Appended candidates are not visited by the end-node
                                            // loop, because lastIndex was fixed before it started;
                                            // they are still tested below.
                                            nodes.Add(tmpnodes[j]);
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
                if (nodes.Count > 0)
                {
                    // Only route nodes are tested, in list order, against lower point, upper point
                    // and line, and the first hit wins.
                    for (int i = 0; i < nodes.Count; i++)
                    {
                        if (nodes[i].Movement.IsRoute())
                        {
                            if (nodes[i].Movement.IsOnLowerPoint(pos))
                            {
                                return nodes[i];
                            }
                            else if (nodes[i].Movement.IsOnUpperPoint(pos))
                            {
                                return nodes[i];
                            }
                            else if (nodes[i].Movement.IsOnLine(pos, true))
                            {
                                return nodes[i];
                            }
                        }
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// 垂直にそってサーチ(リジットでは使っていないので、主方向対応には問ない)
        /// </summary>
        /// <param name="node"></param>
        /// <param name="point"></param>
        /// <param name="project"></param>
        /// <returns></returns>
        private ContainerNode GetVerticalRouteNode_OnLinePoint(ContainerNode node, Point point, bool project)
        {
            // Searches along Point.ZVector in place of node's own vector; a non-route start is
            // swapped only for a route reached along that axis.
            Point vector = Point.ZVector;
            return GetVectorRouteNode_OnLinePoint(node, vector, point, project);
        }

        /// <summary>
        /// Returns null for a null routenode, and otherwise what GetMainNodeOfOtherMainNodeSide
        /// gives.
        /// </summary>
        private ContainerNode GetMainNode_OtherMainNode(ContainerNode routenode, ContainerNode node)
        {
            if (routenode != null)
            {
                return routenode.GetMainNodeOfOtherMainNodeSide(node);
            }
            return null;
        }

        /// <summary>
        /// ndoeの分岐方向に一つずつの分岐を除くルートノードを返す
        /// </summary>
        /// <returns></returns>
        private List<ContainerNode> GetWedgeList(ContainerNode routenode, bool OnLine)
        {
            // Branch 0 is never included, because the loop starts at index 1. With OnLine set,
            // branches whose origin point lies on routenode's line are left out as well.
            List<ContainerNode> nodes = new List<ContainerNode>();
            if (routenode != null)
            {
                for (int i = 1; i < routenode.BranchNodeCount; i++)
                {
                    if (OnLine)
                    {
                        Point point = routenode.get_Branch(i).Movement.OrignPoint;
                        if (routenode.Movement.IsOnLine(point))
                        {
                            continue;
                        }
                    }
                    nodes.Add(routenode.get_Branch(i));
                }
            }
            return nodes;
        }
        /// <summary>
        /// Gives an empty list for a null or non-route node, and never filters by line.
        /// </summary>
        private List<ContainerNode> GetWedgeList(ContainerNode routenode)
        {
            if (routenode == null) return new List<ContainerNode>();
            if (!routenode.Movement.IsRoute()) return new List<ContainerNode>();
            return GetWedgeList(routenode, false);
        }
        /// <summary>
        /// Concatenates the branch lists of every node with no route check and no de-duplication; a
        /// null list argument throws NullReferenceException.
        /// </summary>
        private List<ContainerNode> GetWedgeList(List<ContainerNode> nodes)
        {
            List<ContainerNode> resurt = new List<ContainerNode>();
            foreach (ContainerNode compNode in nodes)
            {
                resurt.AddRange(GetWedgeList(compNode, false));
            }
            return resurt;
        }
        /// <summary>
        /// Trims routenode's straight run to the unbroken stretch around routenode, cutting each
        /// side at the first node marked for remake deletion or at the first route not parallel to
        /// routenode within 0.01.
        /// </summary>
        private List<ContainerNode> GetOneSingleLineNodes(ContainerNode routenode)
        {
            // The result is the list GetStraight returned, edited in place and returned unchanged
            // if routenode is not in it.
            List<ContainerNode> nodes = routenode.GetStraight();
            Point vector = routenode.Movement.Vector;
            int n;
            for (n = 0; n < nodes.Count; n++)
            {
                if (object.ReferenceEquals(nodes[n], routenode))
                {
                    int i;
                    // Scans back from just before routenode, so the first blocker found is the
                    // nearest one on that side.
                    for (i = n - 1; i >= 0; i--)
                    {
                        if (nodes[i].IsOnRemakeDelete())
                        {
                            if (i >= 0)
                            {
                                // 取り除かれる要素の数を求め、
                                // 最初の要素のインデックスから取り除かれる
                                // 最後の要素のインデックス への インデックスの差を減らす。
                                n -= i + 1;
                                // n is lowered by i + 1, the number of entries removed, so it
                                // keeps pointing at routenode. Example: [A,B,R,C,D] with B
                                // non-parallel gives n = 2, i = 1, removes B and A, and leaves
                                // [R,C,D] with n = 0.
                                do
                                {
                                    // Removing index i repeatedly deletes the blocker and every
                                    // entry before it, and leaves i at -1, so the outer loop ends.
                                    nodes.RemoveAt(i);
                                } while (--i >= 0);
                            }
                        }
                        else
                        {
                            if (nodes[i].Movement.IsRoute())
                            {
                                if (!Point.IsParallel(nodes[i].Movement.Vector, vector, 0.01))
                                {
                                    if (i >= 0)
                                    {
                                        // 取り除かれる要素の数を求め、
                                        // 最初の要素のインデックスから取り除かれる
                                        // 最後の要素のインデックス への インデックスの差を減らす。
                                        n -= i + 1;
                                        do
                                        {
                                            // Same cut for a route whose vector is not parallel to
                                            // routenode's, within the 0.01 tolerance.
                                            nodes.RemoveAt(i);
                                        } while (--i >= 0);
                                    }
                                }
                            }
                        }
                    }
                    // Scans forward from just after routenode.
                    for (i = n + 1; i < nodes.Count; i++)
                    {
                        if (nodes[i].IsOnRemakeDelete())
                        {
                            if (i < nodes.Count)
                            {
                                do
                                {
                                    // Removing index i until i reaches Count drops the blocker and
                                    // everything after it, which also ends the outer loop.
                                    // Example: [R,C,D] with D marked gives [R,C].
                                    nodes.RemoveAt(i);
                                } while (i < nodes.Count);
                            }
                        }
                        else
                        {
                            if (nodes[i].Movement.IsRoute())
                            {
                                if (!Point.IsParallel(nodes[i].Movement.Vector, vector, 0.01))
                                {
                                    if (i < nodes.Count)
                                    {
                                        do
                                        {
                                            nodes.RemoveAt(i);
                                        } while (i < nodes.Count);
                                    }
                                }
                            }
                        }
                    }
                    // Only the first occurrence of routenode is processed.
                    break;
                }
            }
            return nodes;
        }

        /// <summary>
        /// ベクトルに沿うルートを検索してみる
        /// </summary>
        /// <param name="node"></param>
        /// <param name="point"></param>
        /// <returns></returns>
        private List<ContainerNode> FindOnLineRoute(ContainerNode node, Point point)
        {
            // Walks from the parent and then from each branch toward the route node beyond node,
            // and returns the first such path whose far route node's vector has a clearly positive
            // component along point.
            double componentsVector;

            if (node.Parent != null)
            {
                List<ContainerNode> nodes = node.Parent.GetNodesToRouteNodeOfOtherNodeSide(node);
                if (nodes.Count > 1)
                {
                    // When nodes[1] has node as its parent, the far node's vector is used as it
                    // is; otherwise it is negated, so that the test points away from node.
                    if (nodes[1].IsParent(node))
                    {
                        // 親のノードで親と反対の同じベクトルのノードがあれば
                        Point crankVector = nodes[nodes.Count - 1].Movement.Vector;

                        componentsVector = point.ComponentsOfVector(crankVector);
                        // Components near zero are rejected as well as negative ones, so a point
                        // perpendicular to the route does not match.
                        if (!Calc.IsNearZero(componentsVector) && componentsVector > 0)
                        {
                            return nodes;
                        }
                    }
                    else
                    {
                        // Negated vector for a path that does not leave through the parent
                        // relation at nodes[1].
                        Point crankVector = -nodes[nodes.Count - 1].Movement.Vector;
                        componentsVector = point.ComponentsOfVector(crankVector);
                        if (!Calc.IsNearZero(componentsVector) && componentsVector > 0)
                        {
                            return nodes;
                        }
                    }
                }
            }
            for (int i = 0; i < node.BranchNodeCount; i++)
            {
                List<ContainerNode> nodes = node.get_Branch(i).GetNodesToRouteNodeOfOtherNodeSide(node);
                if (nodes.Count > 1)
                {
                    if (nodes[1].IsParent(node))
                    {
                        // 親のノードで親と反対の同じベクトルのノードがあれば
                        Point crankVector = nodes[nodes.Count - 1].Movement.Vector;
                        componentsVector = point.ComponentsOfVector(crankVector);
                        if (!Calc.IsNearZero(componentsVector) && componentsVector > 0)
                        {
                            return nodes;
                        }
                    }
                    else
                    {
                        // 分岐のノードで親と反対の同じベクトルのノードがあれば
                        Point crankVector = -nodes[nodes.Count - 1].Movement.Vector;
                        componentsVector = point.ComponentsOfVector(crankVector);
                        if (!Calc.IsNearZero(componentsVector) && componentsVector > 0)
                        {
                            return nodes;
                        }
                    }
                }
            }
            // No qualifying path gives an empty list, not null.
            return new List<ContainerNode>();
        }

        /// <summary>
        /// ドロップポイントのための、
        /// </summary>
        /// <param name="node"></param>
        /// <param name="branchOnly"></param>
        /// <returns></returns>
        private List<ContainerNode> FindNoOrignRoute(ContainerNode node, bool branchOnly)
        {
            // Returns the first path from node toward a route node, through its branches and,
            // unless branchOnly is set, its parent, that IsNoOrignRoute accepts.
            if (node == null)
            {
                return new List<ContainerNode>();
            }
            List<ContainerNode> list = new List<ContainerNode>();
            if (node.BranchNodeCount > 0)
            {
                // Branches are collected before the parent, so they are tried first.
                list.AddRange(node.Branches);
            }
            if (!branchOnly)
            {
                if (node.Parent != null)
                {
                    list.Add(node.Parent);
                }
            }
            for (int i = 0; i < list.Count; i++)
            {
                List<ContainerNode> linknodes = list[i].GetNodesToRouteNodeOfOtherNodeSide(node);
                // A path with fewer than two entries is never passed to IsNoOrignRoute.
                if (linknodes.Count > 1)
                {
                    if (IsNoOrignRoute(linknodes))
                    {
                        return linknodes;
                    }
                }
            }
            // An empty list, not null, means no branch or parent path qualified.
            return new List<ContainerNode>();
        }

        private List<ContainerNode> FindNoOrignRoute(ContainerNode node)
        {
            // Only branches are searched; the parent is excluded.
            return FindNoOrignRoute(node, true);
        }
        #endregion
    }
}
