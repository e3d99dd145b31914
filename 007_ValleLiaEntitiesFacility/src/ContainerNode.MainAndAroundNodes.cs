/*
 * Walks a graph of ContainerNode objects linked through a parent reference and a branch list,
 * where each node's movement classifies it (follow, trim, route, notch, proxy, straight,
 * junction). Most walks start at a neighbor and repeatedly call
 * GetNodeToBranchingNodeOfOtherNodeSide with the node just left, passing through nodes that have
 * exactly two connections or can be trimmed. GetMainNode resolves a node to its main node through
 * such walks, and many other queries first call GetMainNode and then inspect that node's route
 * nodes, notch nodes or directions. Direction lookups compare movement.Vector values with the
 * parallel and same-direction tests of ValleLia.Math, and visited lists stop walks that would
 * loop. Many methods call GC.KeepAlive(this) before returning, which keeps this instance reachable
 * up to that call.
 */
using System;
using System.Collections.Generic;
using ValleLia.Math;
using ValleLia.Entities.FacilityItems;

namespace ValleLia.Entities.Facility
{
    /// <summary>
    /// 描画要素ノード
    /// </summary>
    public partial class ContainerNode
    {
        /// <summary>
        /// Resolves the node this one belongs to. It walks out of the parent side, then out of each
        /// branch side, passing through followable nodes and ending a walk at a trimmable one. The
        /// first visited node that is neither is the answer. If every walk ends without one, the
        /// visited nodes are inspected instead.
        /// </summary>
        public ContainerNode GetMainNode()
        {
            // A node that cannot follow is its own main node, so no walk is needed.
            if (!movement.CanFollow())
            {
                GC.KeepAlive(this);
                return this;
            }
            // ownernode is the node just left. GetNodeToBranchingNodeOfOtherNodeSide needs it to
            // continue away from it instead of turning back.
            ContainerNode ownernode = this;
            // route is shared by the parent walk and all branch walks. Reaching any node already
            // in it ends the search with this, which also stops cycles.
            List<ContainerNode> route = new List<ContainerNode>();
            ContainerNode node = parent;
            while (node != null)
            {
                if (route.Contains(node))
                    return this;
                route.Add(node);
                // A trimmable node ends the current walk without a result, and the search moves on
                // to the next side.
                if (node.movement.CanTrim())
                    node = null;
                else if (node.movement.CanFollow())
                {
                    // The next node is taken before ownernode moves on, so the lookup still
                    // excludes the node we came from.
                    ContainerNode tempnode = node.GetNodeToBranchingNodeOfOtherNodeSide(ownernode);
                    ownernode = node;
                    node = tempnode;
                }
                else
                    return node;
            }
            // Each branch walk restarts from this, so ownernode is reset for every branch.
            for (int i = 0; i < BranchNodeCount; i++)
            {
                ownernode = this;
                node = get_Branch(i);
                while (node != null)
                {
                    if (route.Contains(node))
                    {
                        GC.KeepAlive(this);
                        return this;
                    }
                    route.Add(node);
                    if (node.movement.CanTrim())
                        node = null;
                    else if (node.movement.CanFollow())
                    {
                        ContainerNode tempnode = node.GetNodeToBranchingNodeOfOtherNodeSide(ownernode);
                        ownernode = node;
                        node = tempnode;
                    }
                    else
                    {
                        GC.KeepAlive(this);
                        return node;
                    }
                }
            }
            // No walk reached a node that is neither followable nor trimmable. The
            // route-classified nodes among the visited ones are counted. A third one returns this
            // at once; a second one is caught just below.
            ContainerNode singlenode = null;
            ContainerNode multinode = null;
            for (int i = 0; i < route.Count; i++)
            {
                if (route[i].movement.IsRoute())
                {
                    if (singlenode == null)
                        singlenode = route[i];
                    else
                    {
                        if (multinode != null)
                        {
                            GC.KeepAlive(this);
                            return this;
                        }
                        else
                            multinode = route[i];
                    }
                }
            }
            // multinode is only set after singlenode, so this means exactly two route nodes were
            // seen. Example: route = [A(route), B, C(route)] gives singlenode A and multinode C,
            // and returns this.
            if (singlenode != null && multinode != null)
                return this;
            // With fewer than two visited nodes there is nothing to pick from.
            if (route.Count < 2)
            {
                GC.KeepAlive(this);
                return this;
            }
            // Otherwise the first visited node, in visit order, that is not a route and is an edge
            // node becomes the main node.
            for (int i = 0; i < route.Count; i++)
            {
                if (!route[i].movement.IsRoute() && route[i].IsEdgeNode())
                {
                    GC.KeepAlive(this);
                    return route[i];
                }
            }
            GC.KeepAlive(this);
            return this;
        }

        /// <summary>
        /// Only notch nodes have a pair. The main node must be a proxy other than this, with id 0.
        /// The result is the first notch node around that main node that is not this; every other
        /// case gives null.
        /// </summary>
        public ContainerNode GetPairFlangeNode()
        {
            if (!movement.IsNotch())
            {
                GC.KeepAlive(this);
                return null;
            }
            ContainerNode node = GetMainNode();
            if (node != null && node.movement.IsProxy())
            {
                if (object.ReferenceEquals(node, this))
                    return null;
                if (node.id != 0)
                {
                    GC.KeepAlive(this);
                    return null;
                }
                // Candidates come in GetAroundNotchNodes order: the parent side first, then each
                // branch.
                foreach (ContainerNode notchnode in node.GetAroundNotchNodes())
                {
                    if (object.ReferenceEquals(notchnode, this))
                        continue;
                    GC.KeepAlive(this);
                    return notchnode;
                }
                return null;
            }
            GC.KeepAlive(this);
            return null;
        }

        /// <summary>
        /// 継続形状が最大サイズ線組かを取得します。
        /// </summary>
        public ContainerNode GetWedgeParentRouteNode()
        {
            // The port count is the branch count plus one when a parent exists. Ports are read
            // through get_Node. The first neighbor that reports itself as the wedge parent route
            // of this is returned.
            int count = BranchNodeCount + (parent != null ? 1 : 0);
            for (int i = 0; i < count; i++)
            {
                if (get_Node(i).IsWedgeParentRouteNode(this))
                    return get_Node(i);
            }
            return null;
        }

        /// <summary>
        /// 継続形状が最大サイズ線組かを取得します。
        /// </summary>
        public ContainerNode GetWedgeBranchRouteNode(ref ContainerNode nearNode)
        {
            // Needs one port that is a wedge parent route and, among the remaining ports, one that
            // supplies the route node. Example with three ports: wedge parent, route A, route B. A
            // is taken at the second port, and the third port returns null. No wedge parent port
            // also gives null.
            ContainerNode routeNode = null;
            // Cleared at entry, so it stays null unless a non-route neighbor supplies the route
            // node.
            nearNode = null;
            bool fl1 = false;
            int count = BranchNodeCount + (parent != null ? 1 : 0);
            for (int i = 0; i < count; i++)
            {
                if (get_Node(i).IsWedgeParentRouteNode(this))
                    fl1 = true;
                else if (routeNode == null)
                {
                    // When the neighbor is not a route itself, the route node is looked up through
                    // that port, and the neighbor is reported as nearNode.
                    if (!get_Node(i).movement.IsRoute())
                    {
                        routeNode = GetRouteNode(i);
                        nearNode = get_Node(i);
                    }
                    else
                        routeNode = get_Node(i);
                    // The route node stays null if GetRouteNode returns null, so a later port may
                    // still fill it instead of causing the null return.
                    continue;
                }
                else
                    return null;
            }
            if (fl1)
                return routeNode;
            return null;
        }

        /// <summary>
        /// 継続形状が最大サイズ線組かを取得します。
        /// </summary>
        public ContainerNode GetWedgeBranchRouteNode()
        {
            // Convenience overload that drops the near node.
            ContainerNode nearNode = null;
            return GetWedgeBranchRouteNode(ref nearNode);
        }

        /// <summary>
        /// Appends to the caller's collection without clearing it or removing duplicates. A route
        /// adds the main nodes at both of its ends; any other node adds the route nodes on its
        /// ports.
        /// </summary>
        public void GetAroundNodes(ContainerNodeCollection nodes)
        {
            if (movement.IsRoute())
            {
                foreach (ContainerNode node in GetAroundMainNodes(false, false))
                    nodes.Add(node);
            }
            else
            {
                foreach (ContainerNode node in GetAroundRouteNodes())
                    nodes.Add(node);
            }
            GC.KeepAlive(this);
        }

        public List<ContainerNode> GetAroundWithWedgeAndNotchNodes()
        {
            List<ContainerNode> nodes = new List<ContainerNode>();
            // Non-route case: collects the main node's notch nodes, then its route nodes, then the
            // main node itself.
            if (!IsRoute())
            {
                ContainerNode node = GetMainNode();
                nodes.AddRange(node.GetAroundNotchNodes());
                nodes.AddRange(node.GetAroundRouteNodes());
                nodes.Add(node);
            }
            else
            {
                // Route case: for the main node behind every port, takes that node's own set of
                // nodes around it.
                foreach (ContainerNode node in GetAroundMainNodes(false, true))
                    nodes.AddRange(node.GetAroundWithWedgeAndNotchNodes());
                // Remove drops only the first occurrence of this, and then this is appended, so
                // this always ends the list.
                nodes.Remove(this);
                nodes.Add(this);
            }
            GC.KeepAlive(this);
            return nodes;
        }

        public List<ContainerNode> GetAroundMainNodeWithWedgeNodes()
        {
            // Main nodes behind every port without notch nodes, the same as
            // GetAroundMainNodes(false, true).
            return GetAroundMainNodes(false, true);
        }

        /// <summary>
        /// 前後の端のノードリストを取得します。
        /// </summary>
        public List<ContainerNode> GetAroundMainNodes(bool addNotchs, bool addWedges)
        {
            List<ContainerNode> nodes = new List<ContainerNode>();
            // With addWedges, every port neighbor contributes its main node. Null neighbors are
            // skipped, but repeated main nodes are kept.
            if (addWedges)
            {
                int count = BranchNodeCount + (parent != null ? 1 : 0);
                for (int i = 0; i < count; i++)
                {
                    ContainerNode node = get_Node(i);
                    if (node != null)
                        nodes.Add(node.GetMainNode());
                }
            }
            else
            {
                // Otherwise only the two ends are used. These are non-null only for route nodes,
                // and each is added once.
                ContainerNode endnode = GetMainNodeOfParentSide();
                if (endnode != null)
                {
                    if (!nodes.Contains(endnode))
                        nodes.Add(endnode);
                }
                endnode = GetMainNodeOfBranchSide();
                if (endnode != null)
                {
                    if (!nodes.Contains(endnode))
                        nodes.Add(endnode);
                }
            }
            if (addNotchs)
            {
                // The notch nodes are gathered into a separate list first, because adding to nodes
                // while enumerating it would throw InvalidOperationException.
                List<ContainerNode> addNodes = new List<ContainerNode>();
                foreach (ContainerNode node in nodes)
                    addNodes.AddRange(node.GetAroundNotchNodes());
                nodes.AddRange(addNodes);
            }
            GC.KeepAlive(this);
            return nodes;
        }

        /// <summary>
        /// 継続側路線ルートノードリストを取得します。
        /// </summary>
        public List<ContainerNode> GetAroundRouteNodes()
        {
            // Only non-route nodes report route nodes, one per port, skipping ports without one; a
            // route gets an empty list.
            List<ContainerNode> nodes = new List<ContainerNode>();
            if (!IsRoute())
            {
                int count = BranchNodeCount + (parent != null ? 1 : 0);
                for (int i = 0; i < count; i++)
                {
                    ContainerNode node = GetRouteNode(i);
                    if (node != null)
                        nodes.Add(node);
                }
            }
            GC.KeepAlive(this);
            return nodes;
        }

        /// <summary>
        /// フランジノードリストを取得します。
        /// </summary>
        public List<ContainerNode> GetAroundNotchNodes()
        {
            List<ContainerNode> nodes = new List<ContainerNode>();
            // The parent side is searched first, even when parent is null, and then each branch in
            // order. Each call appends to the shared list.
            GetNodesToNotchNodeOfNodeSide(parent, nodes);
            if (branches != null)
            {
                foreach (ContainerNode node in branches)
                    GetNodesToNotchNodeOfNodeSide(node, nodes);
            }
            return nodes;
        }

        /// <summary>
        /// 主ノードへのノードリストを取得します。
        /// </summary>
        public List<ContainerNode> GetNodesToMainNodeOfParentSide()
        {
            ContainerNode node = null;
            List<ContainerNode> nodes = null;
            // The walk leaves away from the first branch, so it heads out through the parent. The
            // list starts with this.
            node = get_Branch(0);
            nodes = new List<ContainerNode>();
            GetNodesToMainNodeOfOtherNodeSide(node, ref nodes);
            return nodes;
        }

        /// <summary>
        /// 継続側のルートノードですよ。
        /// </summary>
        public ContainerNode GetMainNodeOfParentSide()
        {
            // Defined only for routes. The answer is the main node reached from the parent, or
            // null without a parent.
            if (!movement.IsRoute())
            {
                GC.KeepAlive(this);
                return null;
            }
            ContainerNode node = parent;
            if (node == null)
                return null;
            node = node.GetMainNode();
            GC.KeepAlive(this);
            return node;
        }

        /// <summary>
        /// 主ノードへのノードリストを取得します。
        /// </summary>
        public List<ContainerNode> GetNodesToMainNodeOfBranchSide()
        {
            ContainerNode node = null;
            List<ContainerNode> nodes = null;
            node = parent;
            nodes = new List<ContainerNode>();
            GetNodesToMainNodeOfOtherNodeSide(node, ref nodes);
            return nodes;
        }

        /// <summary>
        /// 分岐側のルートノードですよ。
        /// </summary>
        public ContainerNode GetMainNodeOfBranchSide()
        {
            // Defined only for routes. The answer is the main node of the first branch, or null
            // when there is none.
            if (!movement.IsRoute())
            {
                GC.KeepAlive(this);
                return null;
            }
            if (get_Branch(0) == null)
                return null;
            ContainerNode node = get_Branch(0).GetMainNode();
            GC.KeepAlive(this);
            return node;
        }

        public ContainerNode GetMainNodeOfOtherMainNodeSide(ContainerNode beforemainnode)
        {
            // The path starts with this, so a count above one means another node was reached; its
            // last element is the main node at the far end.
            List<ContainerNode> nodes = GetNodesToMainNodeOfOtherMainNodeSide(beforemainnode);
            if (nodes != null && nodes.Count > 1)
            {
                ContainerNode node = nodes[nodes.Count - 1];
                GC.KeepAlive(this);
                return node;
            }
            GC.KeepAlive(this);
            return null;
        }

        public List<ContainerNode> GetNodesToMainNodeOfOtherMainNodeSide(ContainerNode beforemainnode)
        {
            List<ContainerNode> nodes;
            // Only routes have another side. The branch-side path is tried first. If it contains
            // beforemainnode, the parent-side path is used, so the result leads away from the side
            // given. Example: branch side [this, X, M] with beforemainnode M gives the parent-side
            // path. A path of one node counts as none.
            if (this.IsRoute())
            {
                nodes = GetNodesToMainNodeOfBranchSide();
                if (nodes != null && nodes.Count > 1)
                {
                    if (nodes.Contains(beforemainnode))
                    {
                        nodes = GetNodesToMainNodeOfParentSide();
                        if (nodes == null || nodes.Count <= 1)
                            nodes = null;
                    }
                    GC.KeepAlive(this);
                    return nodes;
                }
            }
            return null;
        }

        /// <summary>
        /// 継続路線の最後のノードを取得します
        /// </summary>
        public void GetNodesToMainNodeOfOtherNodeSide(ContainerNode beforenode, ref List<ContainerNode> nodes)
        {
            // Appends this first, so every path begins with the start node. It then recurses one
            // node at a time away from beforenode.
            nodes.Add(this);
            // A node that neither follows nor trims ends the path and is included as its last
            // element.
            if (!movement.CanFollow() && !movement.CanTrim())
            {
                GC.KeepAlive(this);
                return;
            }
            ContainerNode node = GetNodeToBranchingNodeOfOtherNodeSide(beforenode);
            // The walk stops when there is no next node, or the next one is already in the list,
            // which breaks cycles.
            if (node != null && !nodes.Contains(node))
            {
                // A trimmable next node ends the path without being added.
                if (node.movement.CanTrim())
                {
                    GC.KeepAlive(this);
                    return;
                }
                // this becomes the node left behind, so the next step keeps moving in the same
                // direction.
                node.GetNodesToMainNodeOfOtherNodeSide(this, ref nodes);
            }
        }

        /// <summary>
        /// Overload that starts a fresh list for the caller.
        /// </summary>
        public List<ContainerNode> GetNodesToMainNodeOfOtherNodeSide(ContainerNode beforenode)
        {
            List<ContainerNode> nodes;
            nodes = new List<ContainerNode>();
            GetNodesToMainNodeOfOtherNodeSide(beforenode, ref nodes);
            return nodes;
        }

        /// <summary>
        /// 継続路線の直線ノードリストを取得します: this node, then on each side the nodes the straight
        /// line runs through (GetStraightNodeWithBranchingNodeOfOtherNodeSide), up to where it stops.
        /// </summary>
        public List<ContainerNode> GetNodes_ToStraight()
        {
            List<ContainerNode> nodes = new List<ContainerNode>();
            nodes.Add(this);
            // The two sides to follow: the parent and the first branch, or the first two branches
            // when there is no parent.
            ContainerNode[] sides = this.parent != null
                ? new ContainerNode[] { this.parent, this.get_Branch(0) }
                : new ContainerNode[] { this.get_Branch(0), this.get_Branch(1) };
            // Both side walks share nodes, so the second walk stops where it meets a node the
            // first walk already holds.
            foreach (ContainerNode side in sides)
            {
                ContainerNode before = this;
                ContainerNode node = side;
                while (node != null && !nodes.Contains(node))
                {
                    nodes.Add(node);
                    // Stops when the next node is not straight-continuing;
                    // GetStraightNodeWithBranchingNodeOfOtherNodeSide returns null then.
                    ContainerNode next = node.GetStraightNodeWithBranchingNodeOfOtherNodeSide(before);
                    before = node;
                    node = next;
                }
            }
            GC.KeepAlive(this);
            return nodes;
        }

        /// <summary>
        /// 継続路線の中心である主ノードリストを取得します
        /// </summary>
        public List<ContainerNode> GetNodes_ToMainNode()
        {
            List<ContainerNode> nodes;
            List<ContainerNode> nodesParent = null;
            List<ContainerNode> nodesChild = null;

            // nodesParent walks away from the parent, toward the branches. nodesChild walks away
            // from branch 0, toward the parent. Both lists begin with this.
            ContainerNode parentNode = this.parent;
            nodesParent = new List<ContainerNode>();
            GetNodesToMainNodeOfOtherNodeSide(parentNode, ref nodesParent);

            ContainerNode childNode = this.get_Branch(0);
            nodesChild = new List<ContainerNode>();
            GetNodesToMainNodeOfOtherNodeSide(childNode, ref nodesChild);
            nodes = nodesChild;

            if (nodesChild != null)
            {
                if (nodes.Count > 0)
                {
                    if (nodesParent != null)
                    {
                        if (nodesParent.Count > 0)
                        {
                            // 重複を外す
                            nodes.RemoveAt(0);
                            nodes.Reverse();
                            nodes.AddRange(nodesParent);
                            GC.KeepAlive(this);
                            return nodes;
                        }
                    }
                }
            }
            return null;
        }

        public ContainerNode GetOverLapRouteNode(uint routeID)                    // -------------- ここから
        {
            int i;
            bool fl = false;
            Point oldVect3d = default(Point);
            // The loop does not break, so when several ports carry a route with routeID, the
            // vector of the last one is kept as the reference direction.
            for (i = 0; i < BranchNodeCount + (parent != null ? 1 : 0); i++)
            {
                if (GetRouteNode(i) != null && GetRouteNode(i).id == routeID)
                { // 有効な既存線組
                    fl = true;
                    oldVect3d = GetVectorOfNodeSide(get_Node(i));
                }
            }
            // Without a port on routeID there is nothing to compare against.
            if (!fl)
                return null;
            // Returns the first route with a different id whose side vector points the same way as
            // the reference.
            for (i = 0; i < BranchNodeCount + (parent != null ? 1 : 0); i++)
            {
                if (GetRouteNode(i) != null && GetRouteNode(i).id != routeID)
                { // 有効な新規線組
                    Point newVect3d = this.GetVectorOfNodeSide(this.get_Node(i));
                    if (oldVect3d.IsSameDirection(newVect3d))
                        return (this.GetRouteNode(i));
                }
            }
            return null;
        }                                                                             // -------------- ここまで オーバーラップ条件チェック用

        public ContainerNode GetOverLapRouteNode(Point vector)                    // -------------- ここから オーバーラップ条件チェック用
        {
            int i;
            ContainerNode node;
            // Returns the first route node on any port whose direction matches vector.
            for (i = 0; i < BranchNodeCount + (parent != null ? 1 : 0); i++)
            {
                // A port without a route node is skipped.
                node = this.GetRouteNode(i);
                if (node == null)
                    continue;
                // When IsRouteParentSide(this) holds, the route's vector is compared as is.
                // Otherwise it is compared against -vector, so a route stored in the other
                // orientation still matches.
                if (node.IsRouteParentSide(this))
                {
                    Point v1 = node.movement.Vector;
                    if (v1.IsSameDirection(vector))
                        return node;
                }
                else
                {
                    Point u1 = -vector;
                    Point v1 = node.movement.Vector;
                    if (v1.IsSameDirection(u1))
                        return node;
                }
            }
            GC.KeepAlive(this);
            return null;
        }                                                                             // -------------- ここまで オーバーラップ条件チェック用

        /// <summary>
        /// 渡された条件に近い方向の線組を取得します。
        /// </summary>
        public ContainerNode GetSameDirectionRouteNode(Point vector)
        {
            bool sameDirection = false;
            // Searches the ports of the main node, not of this.
            ContainerNode node = GetMainNode();
            for (int i = 0; i < node.BranchNodeCount + (node.parent != null ? 1 : 0); i++)
            {
                ContainerNode rnode = node.GetRouteNode(i);
                if (rnode != null)
                {
                    Point nodeVector = rnode.movement.Vector;
                    // A parallel route that IsParallel reports as same-direction is skipped. The
                    // first parallel route not reported that way is returned.
                    if (vector.IsParallel(nodeVector, ref sameDirection))
                    {
                        if (sameDirection)
                            continue;
                        GC.KeepAlive(this);
                        return rnode;
                    }
                }
            }
            GC.KeepAlive(this);
            return null;
        }

        /// <summary>
        /// 渡された条件に近い方向の線組を取得します。
        /// </summary>
        public List<ContainerNode> GetSameDirectionRouteNodes(Point vector)
        {
            bool sameDirection = false;
            ContainerNode node = GetMainNode();
            for (int i = 0; i < node.BranchNodeCount + (node.parent != null ? 1 : 0); i++)
            {
                // Same test as GetSameDirectionRouteNode, but applied to the last node of the path
                // to each route. It needs a path of more than one node and returns the whole path.
                List<ContainerNode> nodes = node.GetNodesToRouteNode(i);
                if (nodes != null && nodes.Count > 1)
                {
                    Point nodeVector = nodes[nodes.Count - 1].movement.Vector;
                    if (vector.IsParallel(nodeVector, ref sameDirection))
                    {
                        if (sameDirection)
                            continue;
                        GC.KeepAlive(this);
                        return nodes;
                    }
                }
            }
            GC.KeepAlive(this);
            return null;
        }

        /// <summary>
        /// 渡された条件に近い方向の路線を取得します。
        /// </summary>
        public List<ContainerNode> GetNotParallelRouteNodes(Point paperVector, Math.Matrix mat4, bool xyFlag)
        {
            // Gathers every route of the main node whose vector, transformed by mat4, counts as
            // non-parallel to paperVector.
            List<ContainerNode> nodes = new List<ContainerNode>();
            ContainerNode node = GetMainNode();
            for (int i = 0; i < node.BranchNodeCount + (node.parent != null ? 1 : 0); i++)
            {
                ContainerNode rnode = node.GetRouteNode(i);
                if (rnode != null)
                {
                    Point nodeVector = rnode.movement.Vector * mat4;
                    // With xyFlag, an empty paperVector accepts every route. Otherwise only routes
                    // not parallel to it are kept.
                    if (xyFlag)
                    {
                        if (paperVector.IsEmpty() || !paperVector.IsParallel(nodeVector))
                            nodes.Add(rnode);
                    }
                    else
                    {
                        // Without xyFlag, a route whose transformed vector is near XY is kept, as
                        // is one not parallel to paperVector in XY.
                        if (nodeVector.IsNearXY() || !paperVector.IsParallelXY(nodeVector))
                            nodes.Add(rnode);
                    }
                }
            }
            GC.KeepAlive(this);
            return nodes;
        }

        /// <summary>
        /// 渡された条件に近い方向の路線を取得します。
        /// </summary>
        public ContainerNode GetParallelRouteNode(Point vector)
        {
            // A route answers for itself: this when it is straight and parallel to vector, and
            // null otherwise. No other node is searched.
            if (movement.IsRoute())
            {
                if (movement.IsStraight())
                {
                    Point nodeVector = movement.Vector;
                    if (nodeVector.IsParallel(vector))
                    {
                        GC.KeepAlive(this);
                        return this;
                    }
                }
                return null;
            }
            // Any other node asks each route of its main node and returns the first non-null
            // answer.
            ContainerNode node = GetMainNode();
            for (int i = 0; i < node.BranchNodeCount + (node.parent != null ? 1 : 0); i++)
            {
                ContainerNode rnode = node.GetRouteNode(i);
                if (rnode != null)
                {
                    ContainerNode tnode = rnode.GetParallelRouteNode(vector);
                    if (tnode == null)
                        continue;
                    GC.KeepAlive(this);
                    return tnode;
                }
            }
            GC.KeepAlive(this);
            return null;
        }

        /// <summary>
        /// The parent is checked first, then the branches in order. The result is the first
        /// neighbor whose port number on this equals portNo, or null.
        /// </summary>
        public ContainerNode GetNodeOfPortNoSide(short portNo)
        {
            int i;
            ContainerNode node = this.parent;
            if (node != null && this.GetPortNo(node) == portNo)
                return (this.parent);
            if (branches != null)
            {
                for (i = 0; i < this.BranchNodeCount; i++)
                {
                    if (this.GetPortNo(this.get_Branch(i)) == portNo)
                        return (this.get_Branch(i));
                }
            }
            return (null);
        }

        public List<ContainerNode> GetNodesOfPortNoSide(short portNo)
        {
            ContainerNode node;
            List<ContainerNode> nodes = null;
            ContainerNode tempNode;
            List<ContainerNode> tempNodes = null;

            // Non-route: the path is this, the neighbor on portNo, and whatever
            // GetNodesToRouteNodeOfOtherNodeSide appends after it.
            if (!this.movement.IsRoute())
            {
                tempNode = this.GetNodeOfPortNoSide(portNo);
                if (tempNode != null)
                {
                    nodes = new List<ContainerNode>();
                    nodes.Add(this);
                    tempNode.GetNodesToRouteNodeOfOtherNodeSide(this, ref nodes);
                    return nodes;
                }
            }
            else
            {
                node = null;
                // For a route, ports 1 and 2 are swapped. The walk moves away from the neighbor on
                // the opposite port, so it leaves through portNo. Any other port number gives
                // null.
                if (portNo == 1)
                    node = GetNodeOfPortNoSide(2);
                else if (portNo == 2)
                    node = GetNodeOfPortNoSide(1);
                if (node != null)
                {
                    tempNodes = new List<ContainerNode>();
                    GetNodesToMainNodeOfOtherNodeSide(node, ref tempNodes);
                    return tempNodes;
                }
            }
            return (null);
        }

        public ContainerNode GetRouteNodeOfPortNoSide(short portNo)
        {
            ContainerNode tempNode;
            List<ContainerNode> tempNodes = null;
            // Same path as the non-route case of GetNodesOfPortNoSide; its last node is returned
            // when the path goes past this. Routes get null.
            if (!movement.IsRoute())
            {
                tempNode = GetNodeOfPortNoSide(portNo);
                if (tempNode != null)
                {
                    tempNodes = new List<ContainerNode>();
                    tempNodes.Add(this);
                    tempNode.GetNodesToRouteNodeOfOtherNodeSide(this, ref tempNodes);
                    if (tempNodes != null)
                    {
                        if (tempNodes.Count > 1)
                        {
                            tempNode = tempNodes[tempNodes.Count - 1];
                            GC.KeepAlive(this);
                            return tempNode;
                        }
                    }
                }
            }
            GC.KeepAlive(this);
            return null;
        }
        /// <summary>
        /// 継続路線の次のノードを取得します
        /// </summary>
        public ContainerNode GetNodeToBranchingNodeOfOtherNodeSide(ContainerNode beforenode)
        {
            // Continues only through a trimmable node or a node with exactly two ports. With a
            // parent, coming from the parent gives branch 0, and coming from anywhere else gives
            // the parent. Without a parent, coming from branch 0 gives branch 1; otherwise branch
            // 0.
            if (!movement.CanTrim() && !((parent != null ? 1 : 0) + BranchNodeCount == 2))
                return (null);
            ContainerNode node = this.parent;
            if (node != null)
            {
                if (object.ReferenceEquals(node, beforenode))
                {
                    GC.KeepAlive(this);
                    return this.get_Branch(0);
                }
                else
                    return (this.parent);
            }
            if (object.ReferenceEquals(this.get_Branch(0), beforenode))
            {
                GC.KeepAlive(this);
                return (this.get_Branch(1));
            }
            else
                return (this.get_Branch(0));
        }
        /// <summary>
        /// 継続路線の次の直線ノードを取得します
        /// </summary>
        public ContainerNode GetStraightNodeWithBranchingNodeOfOtherNodeSide(ContainerNode beforenode)
        {
            // A straight node continues as usual. A non-straight node needs at least three ports,
            // or there is no straight continuation.
            if (beforenode == null)
                return (null);
            ContainerNode node = null;
            if (movement.IsStraight())
                node = GetNodeToBranchingNodeOfOtherNodeSide(beforenode);
            else if ((this.parent != null ? 1 : 0) + BranchNodeCount < 3)
                return (null);
            // When no continuation was found yet, the parent and then each branch other than
            // beforenode are checked. A candidate qualifies when its vector is parallel to
            // beforenode's vector.
            if (node == null && parent != null)
            { // 3分岐以上の場合
                if (!object.ReferenceEquals(parent, beforenode))
                { // beforenode 以外
                    Point vector1 = parent.movement.Vector;
                    Point vector2 = beforenode.movement.Vector;
                    if ((vector2).IsParallel(vector1))
                    { // 平行である
                        // When both are routes they must also be collinear. The start point of the
                        // candidate's line is projected onto beforenode's line and must lie within
                        // 0.01 of its projection. Example: start (0,1,0) against a line along the
                        // X axis projects to (0,0,0); the distance is 1, so it is rejected.
                        if (beforenode.movement.IsRoute() && parent.movement.IsRoute())
                        {
                            Line line1 = parent.movement.GetLine();
                            Point p1 = line1.S;
                            Line line2 = beforenode.movement.GetLine();
                            Point p2 = line2.Project(p1);
                            if (p1.IsNear(p2, 0.01))
                                node = parent;
                        }
                        else
                            node = parent;
                    }
                }
            }
            // The loop breaks once a node is found, so the parent wins over branches, and lower
            // branches win over higher ones.
            for (int i = 0; i < BranchNodeCount; i++)
            {
                if (node != null)
                    break;
                if (!object.ReferenceEquals(get_Branch(i), beforenode))
                { // beforenode 以外
                    Point vector1 = get_Branch(i).movement.Vector;
                    Point vector2 = beforenode.movement.Vector;
                    if ((vector2).IsParallel(vector1))
                    { // 平行である
                        if (beforenode.movement.IsRoute() && get_Branch(i).movement.IsRoute())
                        {
                            Line line1 = get_Branch(i).movement.GetLine();
                            Point p1 = line1.S;
                            Line line2 = beforenode.movement.GetLine();
                            Point p2 = line2.Project(p1);
                            if (p1.IsNear(p2, 0.01))
                                node = get_Branch(i);
                        }
                        else
                            node = get_Branch(i);
                    }
                }
            }
            // A junction result is dropped to null without trying further candidates.
            if (node != null)
            {
                if (node.movement.IsJunction())
                    node = null;
            }
            GC.KeepAlive(this);
            return node;
        }
        /// <summary>
        /// 継続路線の次の直線ノードを取得します
        /// </summary>
        public ContainerNode GetStraightNodeToBranchingNodeOfOtherNodeSide(ContainerNode beforenode)
        {
            if (beforenode == null)
                return (null);
            ContainerNode node = null;
            // Straight-only variant: no parallel search, and junction results are dropped.
            if (movement.IsStraight())
                node = GetNodeToBranchingNodeOfOtherNodeSide(beforenode);
            if (node != null)
            {
                if (node.movement.IsJunction())
                    node = null;
            }
            GC.KeepAlive(this);
            return node;
        }
        /// <summary>
        /// 継続路線の次の直線ノードを取得します
        /// </summary>
        public ContainerNode GetParallelNodeWithBranchingNodeOfOtherNodeSide(ContainerNode beforenode, double epsilonAngle)
        {
            ContainerNode node = null;
            // Nodes whose ShapeType equals "S(H)" continue like straight nodes. A nonzero
            // epsilonAngle also lets nodes with fewer than three ports go on to the parallel
            // search.
            if (movement.IsStraight() || movement.ShapeType == "S(H)")
                node = GetNodeToBranchingNodeOfOtherNodeSide(beforenode);
            else if ((this.parent != null ? 1 : 0) + BranchNodeCount < 3 && epsilonAngle == 0)
                return (null);
            if (node == null && parent != null)
            { // 3分岐以上の場合
                if (!object.ReferenceEquals(parent, beforenode))
                { // beforenode 以外
                    bool fl1;
                    // With epsilonAngle 0, the exact IsParallel test is used. Otherwise the angle
                    // must be within epsilonAngle of 0 or 180. Example: with 5, angles 3 and 177
                    // pass and 90 fails. Unlike the straight variant, there is no collinearity
                    // check.
                    if (epsilonAngle == 0)
                    {
                        Point vector1 = parent.movement.Vector;
                        Point vector2 = beforenode.movement.Vector;
                        fl1 = (vector2.IsParallel(vector1));
                    }
                    else
                    {
                        Point vector1 = parent.movement.Vector;
                        Point vector2 = beforenode.movement.Vector;
                        double angle = vector2.Angle(vector1);
                        fl1 = ((angle < epsilonAngle) || (angle > (180 - epsilonAngle)));
                    }
                    if (fl1)
                    { // 平行である
                        node = parent;
                    }
                }
            }
            // As in the parent check, a candidate found here stops the scan, so the first parallel
            // branch wins.
            for (int i = 0; i < BranchNodeCount; i++)
            {
                if (node != null)
                    break;
                if (!object.ReferenceEquals(get_Branch(i), beforenode))
                { // beforenode 以外
                    bool fl1;
                    if (epsilonAngle == 0)
                    {
                        Point vector1 = get_Branch(i).movement.Vector;
                        Point vector2 = beforenode.movement.Vector;
                        fl1 = (vector2.IsParallel(vector1));
                    }
                    else
                    {
                        Point vector1 = get_Branch(i).movement.Vector;
                        Point vector2 = beforenode.movement.Vector;
                        double angle = vector2.Angle(vector1);
                        fl1 = ((angle < epsilonAngle) || (angle > (180 - epsilonAngle)));
                    }
                    if (fl1)
                    { // 平行である
                        node = get_Branch(i);
                    }
                }
            }
            // A junction result is dropped to null without trying further candidates.
            if (node != null)
            {
                if (node.movement.IsJunction())
                    node = null;
            }
            GC.KeepAlive(this);
            return node;
        }
        /// <summary>
        /// 継続路線の次の直線ノードを取得します
        /// </summary>
        public ContainerNode GetParallelNodeWithBranchingNodeOfOtherNodeSide(ContainerNode beforenode)
        {
            // epsilonAngle 0 selects the exact parallel test.
            return GetParallelNodeWithBranchingNodeOfOtherNodeSide(beforenode, 0);
        }
        /// <summary>
        /// 継続路線の次の直線ノードを取得します
        /// </summary>
        public ContainerNode GetParallelNodeToBranchingNodeOfOtherNodeSide(ContainerNode beforenode)
        {
            if (beforenode == null)
                return (null);
            ContainerNode node = null;
            // Variant with no parallel search: only straight or "S(H)" nodes continue, and
            // junction results are dropped.
            if (movement.IsStraight() || movement.ShapeType == "S(H)")
                node = GetNodeToBranchingNodeOfOtherNodeSide(beforenode);
            if (node != null)
            {
                if (node.movement.IsJunction())
                    node = null;
            }
            GC.KeepAlive(this);
            return node;
        }
    }
}
