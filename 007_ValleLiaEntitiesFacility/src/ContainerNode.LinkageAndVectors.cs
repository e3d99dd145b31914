/*
 * Keeps a tree of ContainerNode objects consistent and derives geometry from it. Each node links
 * to one parent and a list of branches, and portNo holds the matching parent port and a branch
 * port list kept index-aligned with branches. The linkage methods swap, re-root and reverse those
 * links, flip the node's movement direction, and mark Wflag with RemakeUnconditional so the node
 * is rebuilt. The vector, angle, wedge, line and header methods only read the links and movement
 * data to return direction vectors, angles, crossing points and extended lines as seen from a
 * neighbouring node.
 */
using System;
using System.Collections.Generic;
using ValleLia.Entities.FacilityItems;
using ValleLia.Math;

namespace ValleLia.Entities.Facility
{
    /// <summary>
    /// コンテナーノードクラス。
    /// </summary>
    public partial class ContainerNode
    {
        #region "リンケージ再構築。"
        /// <summary>
        /// 指定された２つのノードのリンケージを交換するメソッド。
        /// </summary>
        /// <param name="node0">交換するノード０。</param>
        /// <param name="node1">交換するノード１。</param>
        /// <returns>正常に実行出来たらTrue。</returns>
        /// <remarks></remarks>
        public bool Swap(ContainerNode node0, ContainerNode node1)
        {
            // Handles three layouts: node0 is this node's parent and node1 a branch, the mirror of
            // that, or both are branches. Only branch slots and the parent reference are
            // exchanged; portNo is left as it is, so port numbers stay with the slot and not with
            // the node.
            bool ret = false;
            int index = 0;
            int index0 = 0;
            {
                // Parent is node0 and node1 is a branch: node1 becomes the parent and node0 takes
                // node1's old branch slot.
                if (object.ReferenceEquals(this.parent, node0))
                {
                    if (this.GetBranchIndex(node1) >= 0)
                    {
                        this.parent = node1;
                        index = this.GetBranchIndex(node1);
                        this.Branches[index] = node0;
                        this.Wflag |= WorkFlag.RemakeUnconditional;
                        return true;
                    }
                }
                if (object.ReferenceEquals(this.parent, node1))
                {
                    if (this.GetBranchIndex(node0) >= 0)
                    {
                        this.parent = node0;
                        index0 = this.GetBranchIndex(node0);
                        this.Branches[index0] = node1;
                        this.Wflag |= WorkFlag.RemakeUnconditional;
                        return true;
                    }
                }
                // Both nodes are branches, so their two slots are exchanged. A negative
                // GetBranchIndex result is treated as "not linked".
                if (this.GetBranchIndex(node1) >= 0)
                {
                    if (this.GetBranchIndex(node0) >= 0)
                    {
                        index = this.GetBranchIndex(node1);
                        index0 = this.GetBranchIndex(node0);
                        this.Branches[index] = node0;
                        this.Branches[index0] = node1;
                        this.Wflag |= WorkFlag.RemakeUnconditional;
                        return true;
                    }
                }
            }
            // Reached only when no layout matched, for example when neither node is linked here.
            // Wflag is then left unchanged.
            return ret;
        }

        /// <summary>
        /// リンケージをクリアするメソッド。
        /// </summary>
        /// <remarks></remarks>
        public void LinkageClear()
        {
            // The branch list instance is kept and only emptied, and the portNo lists are not
            // touched here.
            this.parent = null;
            this.branches?.Clear();
        }

        /// <summary>
        /// 親ノードのリンケージを調整するメソッド。
        /// </summary>
        /// <remarks></remarks>
        public void AdjustmentParentLink()
        {
            // Acts only on a two-node loop where this node's parent names this node as its own
            // parent. It breaks the loop by turning one node's parent link into its first branch.
            ContainerNode route = parent;
            if (!object.ReferenceEquals(route, null))
            {
                ContainerNode reverce = route.parent;
                if (object.ReferenceEquals(this, reverce))
                {
                    // 下位階層があるノードを親にする。
                    var parentNode = parent;

                    var childNode = this;
                    // A route node keeps its parent as the upper node. Otherwise the roles flip.
                    // Example: A.parent=B, B.parent=A, A is not a route, so A drops its parent and
                    // gets B at branches[0].
                    if (!movement.IsRoute())
                    {
                        parentNode = this;
                        childNode = parent;
                    }
                    // 親ノードが下位階層を持たないのなら。
                    if (parentNode.branches is null)
                    {
                        // A new list gets the child appended, while an existing list gets it at
                        // index 0. Either way the old parent port number is copied into the same
                        // position of the port list.
                        parentNode.branches = new List<ContainerNode>();
                        parentNode.branches.Add(childNode);
                        ConnectingPortNo port = parentNode.portNo;
                        port.Branches.Add(port.Parent);
                    }
                    else
                    {
                        parentNode.branches.Insert(0, childNode);
                        ConnectingPortNo port1 = parentNode.portNo;
                        port1.Branches.Insert(0, port1.Parent);
                    }
                    // Clearing the parent here removes the loop. The other node still points to
                    // this one as its parent.
                    parentNode.parent = null;
                    parentNode.portNo.Parent = 0;
                }
            }
        }

        /// <summary>
        /// 分岐ノードをポート番号でソートするメソッド
        /// </summary>
        /// <param name="descendingOrder">Trueなら降順。Falseなら昇順。</param>
        /// <remarks></remarks>
        public void SortBranchByPortNo(bool descendingOrder)
        {
            // Exchange sort over pairs i<j of the port list, skipping null branches. Example
            // ascending with ports [5,2,7]: the pair 0,1 swaps to [2,5,7], and the later pairs 0,2
            // and 1,2 are already in order.
            int i = 0;
            for (i = 0; i <= this.portNo.Branches.Count - 1; i++)
            {
                if (!object.ReferenceEquals(this.get_Branch(i), null))
                {
                    int j = i + 1;
                    for (j = i + 1; j <= this.portNo.Branches.Count - 1; j++)
                    {
                        if (!object.ReferenceEquals(this.get_Branch(j), null))
                        {
                            short port0 = this.portNo[i];
                            short port1 = this.portNo[j];
                            if (!descendingOrder)
                            {
                                if (port0 > port1)
                                {
                                    //分岐順序を入れ替える。
                                    this.Swap(this.get_Branch(i), this.get_Branch(j));
                                    // Swap moves only the branch references, so the two port
                                    // values are written back here to keep the port list aligned
                                    // with the new slots.
                                    this.portNo[i] = port1;
                                    this.portNo[j] = port0;
                                }
                            }
                            else if (port0 < port1)
                            {
                                //分岐順序を入れ替える。
                                this.Swap(this.get_Branch(i), this.get_Branch(j));
                                this.portNo[i] = port1;
                                this.portNo[j] = port0;
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// 階層構造によって決められた方向ベクトルを反転して、
        /// 接続先のサブの親子を反転させて、
        /// 指定されたノードを親にするメソッド。
        /// </summary>
        /// <param name="newParent">親にするノード。</param>
        /// <returns>正常に実行出来たらTrue。</returns>
        /// <remarks></remarks>
        public bool ReverseRouteOfBranch(ContainerNode newParent)
        {
            // Re-roots this node onto newParent. It removes newParent from the branches and keeps
            // its port as the new parent port, then pushes the old parent to branches[0] with its
            // old port and reverses movement.
            bool ret = false;

            // 元々の親ノードが指定されたノードなら何もしない。
            if (!object.ReferenceEquals(this.parent, newParent))
            {
                // 元々の親ノードを保存しておく。
                ContainerNode oldParent = this.parent;

                // 配置用途idを入れ替えるために、バックアップを取る。
                short ido = this.portNo.Parent;
                // 指定されたノードに、元々の親ノードを入れ替える。
                // 元々のポート番号を補完しておく。
                short id = RemoveBranchOfNodeSide(newParent);

                // A node without a parent, the top of its tree, has nothing to push down into the
                // branches.
                if (oldParent != null)
                {
                    // 元々子ノードを持たなく、親ノードを持っていたのなら。
                    if (this.branches == null)
                    {
                        // Clearing the port list with a fresh branch list keeps both lists
                        // starting empty, so index 0 refers to the same link in each.
                        this.branches = new List<ContainerNode>();
                        this.portNo.Branches.Clear();
                    }
                    this.branches.Insert(0, oldParent);
                    this.portNo.Branches.Insert(0, ido);
                }

                this.parent = newParent;
                this.portNo.Parent = id;


                // ルートの方向ベクトルを反転させる。
                this.movement.ReverseRoute();
                // ルートしか持たないのなら、配線を新規に作炭する必要がある。
                if (this.movement.IsRoute())
                {
                    // True only when the node is still a route after reversal. The caller uses
                    // this to know the route needs new wiring.
                    ret = true;
                }

                // 直線ノード間に親ノード（元々の）が分岐ノードとして持っている場合、直線ノード側から親ノードを外して分岐ノードに持たせる。

                ContainerNode routeNode = null;
                // For non-route nodes, the straight neighbour on the far side of the new parent is
                // looked up so it can be placed first among the branches.
                if (!this.movement.IsRoute())
                {
                    ContainerNode p = this.parent;
                    if (!object.ReferenceEquals(p, null))
                    {
                        routeNode = this.GetStraightNodeWithBranchingNodeOfOtherNodeSide(p);
                    }
                }

                // Skipped when that neighbour is the old parent, which was already inserted at
                // index 0 above.
                if (
                    !object.ReferenceEquals(routeNode, null)
                    && !object.ReferenceEquals(oldParent, routeNode)
                )
                {
                    var port = this.RemoveBranchOfNodeSide(routeNode);
                    if (this.branches == null)
                    {
                        this.branches = new System.Collections.Generic.List<ContainerNode>();
                        this.portNo.Branches.Clear();
                    }
                    this.branches.Insert(0, routeNode);
                    this.portNo.Branches.Insert(0, port);
                }
            }
            // Set on every call, including the no-op case where newParent was already the parent.
            this.Wflag |= WorkFlag.RemakeUnconditional;
            return ret;
        }

        /// <summary>
        /// 親ノード直線ノード再帰反転メソッド。
        /// </summary>
        /// <param name="newParent"></param>
        /// <remarks></remarks>
        public void RecursionReverseRouteOfParent(ContainerNode newParent)
        {
            // Reverses the parent chain step by step. With a null argument it first re-roots this
            // node onto its straight neighbour and then walks up through the old parent. With a
            // node argument it starts the walk at this node.
            ContainerNode currentNod = this;

            // 第１引数がnullの場合、それは分岐ノードの親。
            if (object.ReferenceEquals(newParent, null))
            {
                // 親が存在してなければ処理はしない。
                var oldParent = this.parent;
                if (!object.ReferenceEquals(oldParent, null))
                {
                    ContainerNode straightNode = null;

                    // The upward walk below begins at the old parent, with this node as the parent
                    // it must receive.
                    currentNod = oldParent;

                    // 分岐点なら反転しない。
                    if (this.movement.IsJunction())
                    {
                        // A junction node is left completely unchanged, and the walk does not run
                        // either.
                        return;
                    }

                    if (this.branches == null)
                    {
                        this.branches = new List<ContainerNode>();
                    }
                    else if (this.branches.Count > 0)
                    {
                        // Picks the neighbour that will become the new parent: the first branch
                        // for a route node, otherwise the main-road node opposite the current
                        // parent.
                        if (this.movement.IsRoute())
                        {
                            straightNode = this.branches[0];
                        }
                        else
                        {
                            var parent = this.parent;
                            straightNode = this.GetMainRoadNodeWithBranchingNodeOfOtherNodeSide(parent, false);
                        }
                    }

                    // 今の親を分岐としてリンクしておく。
                    this.branches.Insert(0, this.parent);
                    // The old parent and its port go in at index 0 of both lists together, which
                    // keeps them aligned.
                    this.portNo.Branches.Insert(0, this.portNo.Parent);

                    ContainerNode pPortnode = this.parent;

                    // 配置用途idを入れ替えるために、バックアップを取る。
                    short ido = this.portNo.Parent;
                    short ns = 0;

                    // The chosen straight node is removed from the branches, and its port becomes
                    // ns. The index check guards a port list shorter than the branch list.
                    if (!object.ReferenceEquals(straightNode, null))
                    {
                        // 直線ノードを分岐から外し、そのポート番号を親のポート番号にする。
                        for (int i = 0; i <= this.BranchNodeCount - 1; i++)
                        {
                            if (object.ReferenceEquals(this.get_Branch(i), straightNode))
                            {
                                this.branches.RemoveAt(i);
                                if (i < this.portNo.Branches.Count)
                                {
                                    ns = this.portNo.Branches[i];
                                    this.portNo.Branches.RemoveAt(i);
                                }
                                break;
                            }
                        }
                    }

                    // When no straight node was found, the node ends up with no parent and parent
                    // port 0.
                    this.parent = straightNode;
                    this.portNo.Parent = ns;

                    ContainerNode routePort = null;

                    if (this.movement.IsRoute())
                    {
                        routePort = this.branches[0];
                    }
                    else
                    {
                        var parent = this.parent;
                        routePort = this.GetStraightNodeWithBranchingNodeOfOtherNodeSide(parent);
                    }

                    // If the straight neighbour is not the old parent, the old parent entry moves
                    // from the front of both lists to their end, with its saved port ido.
                    if (
                        !object.ReferenceEquals(routePort, null)
                        && !object.ReferenceEquals(pPortnode, null)
                        && !object.ReferenceEquals(pPortnode, routePort)
                    )
                    {
                        if (this.branches == null)
                        {
                            this.branches = new System.Collections.Generic.List<ContainerNode>();
                        }
                        this.branches.RemoveAt(0);
                        this.portNo.Branches.RemoveAt(0);
                        this.branches.Add(pPortnode);
                        this.portNo.Branches.Add(ido);
                    }
                    // Resolves the case where the new parent still names this node as its parent,
                    // which would otherwise leave a two-node loop.
                    this.AdjustmentParentLink();
                    // From here on this node is the parent that the old parent must adopt in the
                    // loop.
                    newParent = this;

                    // 方向ベクトルを反転する。
                    this.movement.ReverseRoute();
                    this.Wflag |= WorkFlag.RemakeUnconditional;
                }
            }

            // Records every node already reversed, so a cyclic linkage cannot loop forever.
            List<ContainerNode> processingda = new List<ContainerNode>();

            // クサビノードか分岐点に到達するまで。
            if (!object.ReferenceEquals(currentNod, null))
            {
                // The walk stops at a wedge node, a junction, a revisited node, or when there is
                // no parent left to hand down.
                while (!object.ReferenceEquals(newParent, null) && !currentNod.IsWedgeNode() && !currentNod.movement.IsJunction() && !processingda.Contains(currentNod))
                {
                    processingda.Add(currentNod);

                    // Each step makes currentNod a child of newParent, then moves one level up to
                    // the node that was its parent.
                    ContainerNode topParnet = currentNod.ReverseRouteOfParent(newParent);
                    newParent = currentNod;
                    currentNod = topParnet;

                    if (object.ReferenceEquals(topParnet, null))
                    {
                        break;
                    }

                    // 親ノード有りは、プラス１。
                    int parentBranch = (topParnet.parent == null ? 0 : 1);
                    // A node with more than two links in total is passed only when the node just
                    // reversed is its main road opposite its own parent. Otherwise the walk ends
                    // before side branches are flipped.
                    if (topParnet.BranchNodeCount + parentBranch > 2)
                    {
                        ContainerNode topParentParent = topParnet.parent;
                        if (!object.ReferenceEquals(topParentParent, null))
                        {
                            if (!object.ReferenceEquals(topParnet.GetMainRoadNodeWithBranchingNodeOfOtherNodeSide(topParentParent, false), newParent))
                            {
                                break;
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// 階層構造によって決められた方向ベクトルを反転して、
        /// 接続先のサブの親子を反転させて、
        /// 指定されたノードを親にするメソッド。
        /// </summary>
        /// <param name="newParent">親にするノード。</param>
        /// <returns>旧親ノード。</returns>
        /// <remarks></remarks>
        public ContainerNode ReverseRouteOfParent(ContainerNode newParent)
        {
            // Makes newParent the parent of this node and returns the previous parent. The caller
            // can then repeat the step one level up, as RecursionReverseRouteOfParent does.
            int i;

            ContainerNode oldParent = parent;

            // 配置用途idを入れ替えるために、バックアップを取る。
            short ido = this.portNo.Parent;


            short ns = 0;

            // 指定された部品に関する分岐があれば連番をずらす。
            for (i = 0; i <= this.BranchNodeCount - 1; i++)
            {
                // If newParent is one of the branches, it is removed and its port becomes the new
                // parent port. If it is not found, ns stays 0.
                if (object.ReferenceEquals(this.get_Branch(i), newParent))
                {
                    {
                        var withBlock1 = this.branches;

                        withBlock1.RemoveAt(i);
                    }
                    {
                        var withBlock2 = this.portNo;

                        if (i < withBlock2.Branches.Count)
                        {
                            ns = this.portNo.Branches[i];
                            this.portNo.Branches.RemoveAt(i);
                        }
                    }
                    break;
                }
            }


            // The old parent, if any, becomes branches[0] with its old parent port. When there is
            // no old parent and no branch list, branches stays null.
            if (!object.ReferenceEquals(oldParent, null))
            {
                if (this.branches == null)
                {
                    this.branches = new System.Collections.Generic.List<ContainerNode>();
                    this.portNo.Branches.Clear();
                }
                this.branches.Insert(0, oldParent);
                this.portNo.Branches.Insert(0, ido);

                // ルートは配置用途を含めると３つのノードに繋がっているので１番目と２番目は対側。
                ContainerNode straightNode = null;
                // For a route node, branches[0] is the old parent just inserted. So the equality
                // check below always skips the reordering for routes.
                if (this.movement.IsRoute())
                {
                    straightNode = (ContainerNode)(this.branches[0]);
                }
                else
                {
                    // this.parent has not been reassigned yet, so the search runs opposite the old
                    // parent.
                    var parent = this.parent;
                    straightNode = this.GetStraightNodeWithBranchingNodeOfOtherNodeSide(parent);
                }

                if (!object.ReferenceEquals(straightNode, null) && !object.ReferenceEquals(oldParent, straightNode))
                {
                    this.branches.RemoveAt(0);
                    if (this.portNo.Branches.Count > 0)
                    {
                        this.portNo.Branches.RemoveAt(0);
                    }
                    this.branches.Add(oldParent);
                    this.portNo.Branches.Add(ido);
                }
            }

            // The assignment comes after the branch edits, so the lookups above still saw the old
            // parent.
            this.parent = newParent;
            this.portNo.Parent = ns;

            // 接続先から見た方向ベクトルを反転させる。
            this.movement.ReverseRoute();

            this.Wflag |= WorkFlag.RemakeUnconditional;

            // A null return means this node was the top of its tree, and the caller's upward walk
            // ends.
            return oldParent;
        }

        #endregion

        #region "方向ベクトル・配線用の方向ベクトル。"

        /// <summary>
        /// 指定したノードの方向をベクトルにして返すメソッド。
        /// </summary>
        /// <param name="node">対象ノード。</param>
        /// <param name="xy">Trueの時、z軸の傾きを取り除いた値で返す。</param>
        /// <returns>方向ベクトル。</returns>
        /// <remarks></remarks>
        public Point GetVector(ContainerNode node, bool xy)
        {
            // xy selects the tilt-free XY vector instead of the full direction vector.
            if (xy)
            {
                return this.GetRemoveTiltVector(node);
            }
            else
            {
                return this.GetVector(node);
            }
        }

        /// <summary>
        /// 指定したノードの方向をベクトルで返すメソッド。
        /// </summary>
        /// <param name="node">対象ノード。</param>
        /// <returns></returns>
        /// <remarks>
        /// 指定したノードをメソッドを起動したノード側から見た時の配線のベクトルを返す。
        /// 指定したノードが nothing の場合、方向ベクトルを返す。
        /// </remarks>
        public Point GetVector(ContainerNode node)
        {
            // For a route node, the sign depends on which end the given node sits: the stored
            // vector faces the parent side, and the branch side gets the negation. Example: vector
            // (1,0,0) seen from a branch-side node gives (-1,0,0).
            if (this.movement.IsRoute() && node != null)
            {
                // 指定されたのwipノードが持つ親＋分岐ノード全ての中で直線ノードである内の配管を調べる。
                node = node.GetMainNode();

                if (this.IsNodeSide(node, this.parent))
                {
                    return this.GetVector();
                }
                else
                {
                    return -this.GetVector();
                }

            }
            else
            {
                // Non-route nodes, or a null argument, return the stored vector unchanged.
                return this.GetVector();
            }
        }

        /// <summary>
        /// 方向ベクトルを返すメソッド。
        /// </summary>
        /// <param name="xy">Trueの時、z軸の傾きを取り除いた値で返す。</param>
        /// <returns></returns>
        /// <remarks></remarks>
        public Point GetVector(bool xy)
        {
            if (xy)
            {
                return this.GetRemoveTiltVector();
            }
            else
            {
                return this.GetVector();
            }
        }

        /// <summary>
        /// 方向ベクトルを返すメソッド。
        /// </summary>
        /// <returns></returns>
        /// <remarks></remarks>
        public Point GetVector()
        {
            // The raw direction stored in the movement data, with no side correction.
            return this.movement.Vector;
        }

        /// <summary>
        /// 指定したノードの方向をベクトルから軸の傾きを除いて返すメソッド。
        /// </summary>
        /// <param name="node">対象ノード。</param>
        /// <returns></returns>
        /// <remarks>指定したノードが nothing の場合、方向ベクトルを返す。</remarks>
        public Point GetRemoveTiltVector(ContainerNode node)
        {
            // Same side rule as GetVector(node), applied to the XY vector.
            if (this.movement.IsRoute() && node != null)
            {
                // 指定されたのwipノードが持つ親＋分岐ノード全ての中で直線ノードである内の配管を調べる。
                node = node.GetMainNode();

                if (this.IsNodeSide(node, this.parent))
                {
                    return this.GetRemoveTiltVector();
                }
                else
                {
                    return -this.GetRemoveTiltVector();
                }

            }
            else
            {
                return this.GetRemoveTiltVector();
            }
        }

        /// <summary>
        /// 方向ベクトルをz軸の傾きを除いて返すメソッド。
        /// </summary>
        /// <returns></returns>
        /// <remarks></remarks>
        public Point GetRemoveTiltVector()
        {
            // The movement data supplies the XY form directly, so nothing is computed here.
            return this.movement.XYVector;
        }

        /// <summary>
        /// 指定した直線ノードの指定した側から見た割り当てフランジ中心点をベクトルにして返すメソッド。
        /// </summary>
        /// <param name="routenode"></param>
        /// <returns></returns>
        /// <remarks></remarks>
        public Point GetVectorOfRouteNodeSide(ContainerNode routenode)
        {
            // 直線ノードが無ければX方向のベクトルを返す。
            if (!object.ReferenceEquals(routenode, null) && routenode.movement != null)
            {
                // Uses routenode's own side test: a caller on routenode's parent side gets
                // LowerVector, any other caller gets UpperVector.
                if (routenode.IsNodeSide(this, routenode.parent))
                {
                    // メソッドを起動したノードが直線ノードの親側なら下側の方向ベクトルを返す。
                    return routenode.movement.LowerVector;
                }
                else
                {
                    return routenode.movement.UpperVector;
                }
            }
            else
            {
                return Point.XVector;
            }
        }

        /// <summary>
        /// 指定した、ノードのノード側から見た、配線の方向ベクトルを返すメソッド。
        /// </summary>
        /// <param name="node"></param>
        /// <returns></returns>
        /// <remarks>
        /// このメソッドを起動したノードが
        /// ルートノード　　　　　を含めた分岐ノードの中の直線ノードから接続されていなければならない。
        /// </remarks>
        public Point GetVectorOfNodeSide(ContainerNode node)
        {
            // A non-route node is first followed away from this node to the route node beyond it.
            // The route node then decides between its lower and upper vectors by which side this
            // node lies on.
            Point ret = Point.XVector;

            // 引数のノードから直線ノードまでのノードのコレクション。
            List<ContainerNode> processingda = null;

            if (node != null && node.movement != null)
            {
                ContainerNode routePort = node;

                // 直線ノードでないのなら、直線ノードを探す。
                if (!node.movement.IsRoute())
                {
                    // This node is seeded as the first path entry, so the walk starts from node
                    // and moves away from this node.
                    processingda = new List<ContainerNode>();
                    processingda.Add(this);
                    node.GetNodesToRouteNodeOfOtherNodeSide(this, ref processingda);

                    if (!object.ReferenceEquals(processingda, null) && processingda.Count > 0)
                    {

                        // The last collected node is taken as the route node. If it is not a
                        // route, the X unit vector is returned instead.
                        routePort = processingda[processingda.Count - 1];

                        // 直線ノードを取得できなかった場合、X方向のベクトルを返す。
                        if (!routePort.movement.IsRoute())
                        {
                            return Point.XVector;
                        }
                    }
                }

                // Same parent-side test as GetVectorOfRouteNodeSide, but on the found route node.
                if (routePort.IsNodeSide(this, routePort.parent))
                {
                    return routePort.movement.LowerVector;
                }
                else
                {
                    return routePort.movement.UpperVector;
                }
            }
            else
            {
                return ret;
            }
        }
        #endregion

        #region "用途情報。"
        /// <summary>
        /// 指定したノードと移動クラスの用途.IDが重複しない用途.IDを返すメソッド。
        /// </summary>
        /// <returns></returns>
        /// <remarks>このメソッドを起動したクラスと分岐クラスの用途.IDとが重複しないIDを返す。</remarks>
        public uint GetValidPurposeID()
        {
            // Scans the parent and branch neighbours through get_Node.
            int i;

            uint other = 0;

            // 親ノードと下位階層ノードの数だけ繰り返し。
            for (i = 0; i <= this.BranchNodeCount + (this.parent == null ? 0 : 1) - 1; i++)
            {
                // Returns this node's own purposeID as soon as any neighbour shares it. Otherwise
                // it returns the last differing neighbour ID, or 0 when there are no neighbours.
                // Example: own ID 5 with neighbours 3 and 7 returns 7, while neighbours 3 and 5
                // return 5.
                if (this.get_Node(i).purposeID != this.purposeID)
                {
                    other = this.get_Node(i).purposeID;
                }
                // 親ノードと下位階層ノードの用途.IDがこのクラスの用途.IDと一致すれば、このクラスの用途.IDを返す。
                else
                {
                    return this.purposeID;
                }
            }
            return other;
        }
        #endregion
        #region "直線ノードの角度。"

        /// <summary>
        /// ２直線ノードが成す角度をラジアンで返す。
        /// </summary>
        /// <param name="xy">XYに投影するならTrue。</param>
        /// <returns>2直線ノードが成す角度をラジアンで返す。</returns>
        /// <remarks></remarks>
        public double GetVectorAngle(bool xy)
        {
            if (xy)
            {
                return this.GetRemoveTiltVectorAngle();
            }
            else
            {
                return this.GetVectorAngle();
            }
        }

        /// <summary>
        /// ２直線ノードが成す角度をラジアンで返す。
        /// </summary>
        /// <returns></returns>
        /// <remarks></remarks>
        public double GetVectorAngle()
        {
            // Only a non-route node with exactly two links, branches plus parent, has an angle.
            // Route nodes and nodes with one or three or more links return 0.
            if (!this.movement.IsRoute())
            {
                // 親ノード有りは、プラス１。
                int parentBranch = (this.parent == null ? 0 : 1);

                // 親ノードと分岐ノードがのべ２つなら。
                if (this.BranchNodeCount + parentBranch == 2)
                {
                    // If either link does not resolve to a route node, the angle is reported as 0.
                    if (object.ReferenceEquals(this.GetRouteNode(0), null) || object.ReferenceEquals(this.GetRouteNode(1), null))
                    {
                        return 0;
                    }
                    else
                    {
                        // 直線ノードならベクトルの角度を返す。
                        var wipVector = this.GetRouteNode(1).GetVector(this);

                        // Both route vectors are taken as seen from this node, so each is
                        // sign-corrected toward this node before Point.Angle compares them.
                        return Point.Angle(this.GetRouteNode(0).GetVector(this), wipVector);
                    }
                }
            }
            return 0; // 2本のノードが接続しているのでなければ角度は無し。
        }

        /// <summary>
        /// ２直線ノードが成す角度をラジアンで返す。
        /// </summary>
        /// <returns></returns>
        /// <remarks></remarks>
        public double GetRemoveTiltVectorAngle()
        {
            // Same rules as GetVectorAngle, but both vectors have the z tilt removed before the
            // angle is measured.
            if (!this.movement.IsRoute())
            {
                // 親ノード有りは、プラス１。
                int parentBranch = (this.parent == null ? 0 : 1);

                // 親ノードと分岐ノードがのべ２つなら。
                if (this.BranchNodeCount + parentBranch == 2)
                {
                    if (object.ReferenceEquals(this.GetRouteNode(0), null) || object.ReferenceEquals(this.GetRouteNode(1), null))
                    {
                        return 0;
                    }
                    else
                    {
                        // 直線ノードならベクトルの角度を返す。
                        var wipVector = this.GetRouteNode(1).GetRemoveTiltVector(this);

                        return Point.Angle(this.GetRouteNode(0).GetRemoveTiltVector(this), wipVector);
                    }
                }
            }
            return 0; // 2本のノードが接続しているのでなければ角度は無し。
        }

        #endregion
        #region "クサビ型処理。"
        /// <summary>
        /// クサビ回転の点を返すメソッド。
        /// </summary>
        /// <returns></returns>
        /// <remarks>
        /// 親側と分岐側の直線ノードの交点を返す。交点が無ければ原点を返す。
        /// </remarks>
        public Point GetWedgeCrossPoint()
        {
            // Finds the route node on the parent side and the one on the branch side. Their lower
            // vector lines are then intersected to get the wedge pivot.
            ContainerNode parent = null;
            ContainerNode branch = null;

            // ルートに直線ノードの親側を探す。
            parent = ((ContainerNode)(this.GetWedgeParentRouteNode()));
            // branch is passed by ref to GetWedgeBranchRouteNode, so it is reset first.
            branch = null;

            // ルートに直線ノードの分岐側を探す。
            branch = ((ContainerNode)(this.GetWedgeBranchRouteNode(ref branch)));

            if (!object.ReferenceEquals(parent, null) && !object.ReferenceEquals(branch, null))
            {
                Line node0line;
                Line node1line;
                Line crossline = default(Line);

                node0line = parent.movement.GetLowerVectorLine();
                node1line = branch.movement.GetLowerVectorLine();

                // On success the E end of the line filled by Line.GetCrossPoint is used as the
                // pivot.
                if (Line.GetCrossPoint(node0line.S, node0line.E, node1line.S, node1line.E, ref crossline))
                {
                    return crossline.E;
                }
            }
            // If either route node is missing or the lines do not cross, the node's own origin
            // point is returned.
            return this.movement.OrignPoint;
        }

        /// <summary>
        /// 直線ノードを含めた分岐ノードの延長線を返すメソッド。
        /// </summary>
        /// <returns></returns>
        /// <remarks>分岐ノードが２つで直線ノードを含める時にしか使わない事。</remarks>
        public Line GetLineByExpandWedgeNode()
        {
            ContainerNode parentNode = null;
            ContainerNode branchNode = null;

            // Starts from the node's own line. S is replaced from the parent side and E from the
            // branch side, only where that neighbour is a wedge node.
            Line ret = this.movement.GetLine();

            // 親ノード側のノードがクサビノードならそのノードのクサビ回転の点を求める。
            parentNode = this.GetMainNodeOfParentSide();
            if (!object.ReferenceEquals(parentNode, null) && parentNode.IsWedgeNode())
            {
                var parentCrossPoint = parentNode.GetWedgeCrossPoint();
                ret.S = parentCrossPoint;
            }

            branchNode = this.GetMainNodeOfBranchSide();
            if (!object.ReferenceEquals(branchNode, null) && branchNode.IsWedgeNode())
            {
                var branchCrossPoint = branchNode.GetWedgeCrossPoint();
                ret.E = branchCrossPoint;
            }

            return ret;
        }

        /// <summary>
        /// 直線ノードを含めた先のノードも含めて直線ノードに続く直線を
        /// 端点から端点へ射影した線を返す。
        /// </summary>
        /// <returns></returns>
        /// <remarks></remarks>
        public Line GetLineByExpandStraightRoutes()
        {
            // Collects up to two neighbours, the parent first and then non-null branches. From
            // each one it follows straight nodes outward and stretches the node's own line over
            // every route found.
            int i = 0;

            ContainerNode[] straightNodes = new ContainerNode[2];
            int ni = 0;

            ContainerNode parent = null;
            {
                parent = this.Parent;
                if (!object.ReferenceEquals(parent, null))
                {
                    straightNodes[0] = parent;
                    ni = 1;
                }
            }


            // With a parent already in slot 0, only the first non-null branch fits. The break
            // keeps ni within the two-element array.
            for (i = 0; i <= this.BranchNodeCount - 1; i++)
            {
                if (!object.ReferenceEquals(this.get_Branch(i), null))
                {
                    straightNodes[ni] = this.get_Branch(i);
                    ni++;
                }
                if (ni == 2)
                {
                    break;
                }
            }

            ContainerNode beforeNode = null;

            Line ret = this.movement.GetLine();

            for (i = 0; i <= ni - 1; i++)
            {
                if (!object.ReferenceEquals(straightNodes[i], null))
                {
                    beforeNode = this;
                    do
                    {
                        // Looks up the next straight node beyond the current neighbour, away from
                        // the previous node. The neighbour itself is never measured, only the
                        // nodes found past it.
                        ContainerNode n = (ContainerNode)(straightNodes[i].GetStraightNodeWithBranchingNodeOfOtherNodeSide(beforeNode));
                        if (object.ReferenceEquals(n, null))
                        {
                            break;
                        }
                        else
                        {
                            // もし、直線であるなら。
                            if (n.movement.IsRoute())
                            {
                                // 次のノードの両端と現在のノードの両端と現在のノードのそれぞれの先端と
                                // 次のノードのそれぞれの端点。
                                Line netline = n.movement.GetLine();
                                // 返り値は先端の点と端点と次のノードで一番離れている点を求める。
                                double ss = ret.S.Distance(netline.S);
                                double se = ret.S.Distance(netline.E);
                                double es = ret.E.Distance(netline.S);
                                double ee = ret.E.Distance(netline.E);
                                // Whichever of the four endpoint pairs is closest shows which end
                                // of ret touches the next route, and that end moves to the route's
                                // far endpoint. Example: ret (0,0)-(10,0) and next (10,0)-(20,0)
                                // give es=0, so E becomes (20,0).
                                if (ss <= se && ss <= es && ss <= ee)
                                {
                                    ret.S = netline.E;
                                }
                                else if (se <= es && se <= ee)
                                {
                                    ret.S = netline.S;
                                }
                                else if (es <= ee)
                                {
                                    ret.E = netline.E;
                                }
                                else
                                {
                                    ret.E = netline.S;
                                }
                            }
                        }
                        // Non-route nodes are stepped over without changing ret. The walk ends
                        // only when the lookup returns null.
                        beforeNode = straightNodes[i];
                        straightNodes[i] = n;
                    }
                    while (!object.ReferenceEquals(straightNodes[i], null));
                }
            }
            return ret;
        }
        #endregion

        #region "ルートと分岐。"
        /// <summary>
        /// 指定したノードから見た中継点または端点を返す。
        /// </summary>
        /// <param name="node">自分に接続した指定ノード以外は例外発生。</param>
        /// <param name="otherNodeSide">Trueの時、指定したノードから見て対側の中継点または端点を返す。</param>
        /// <returns>指定したノードから見た中継点または端点</returns>
        /// <remarks></remarks>
        private Point GetRoutePointOfNodeSide(ContainerNode node, bool otherNodeSide)
        {
            // The line's E end is the near point for a node on the branch side, and S is the near
            // point for any other node. otherNodeSide flips the choice.
            if (this.IsRouteBranchSide(node))
            {
                if (otherNodeSide)
                {
                    return this.movement.GetLine().S;
                }
                else
                {
                    return this.movement.GetLine().E;
                }
            }
            else
            {
                if (otherNodeSide)
                {
                    return this.movement.GetLine().E;
                }
                else
                {
                    return this.movement.GetLine().S;
                }
            }
        }

        /// <summary>
        /// 指定したノードから見た中継点または端点を返す。
        /// </summary>
        /// <param name="node">自分に接続した指定ノード以外は例外発生。</param>
        /// <returns>指定したノードから見た中継点または端点</returns>
        /// <remarks></remarks>
        public Point GetRoutePointOfNodeSide(ContainerNode node)
        {
            // Near point: the line end on the same side as the given node.
            return this.GetRoutePointOfNodeSide(node, false);
        }

        /// <summary>
        /// 指定したノードから見た対側の中継点または端点を返す。
        /// </summary>
        /// <param name="node">自分に接続した指定ノード以外は例外発生。</param>
        /// <returns>指定したノードから見た対側の中継点または端点</returns>
        /// <remarks></remarks>
        public Point GetRoutePointOfOtherNodeSide(ContainerNode node)
        {
            // Far point: the line end opposite the given node.
            return this.GetRoutePointOfNodeSide(node, true);
        }
        #endregion

        #region "双連線図用の共通の方向ベクトル。"

        /// <summary>
        /// 二線図用の間仕切和真ベクトルを返すメソッド
        /// </summary>
        /// <param name="outVector">外部に返す渡す共通の方向ベクトル。</param>
        /// <param name="no">使用される分岐ポート番号。複数あると０になる。</param>
        /// <returns>共通の方向ベクトルがあるならTrue。</returns>
        /// <remarks></remarks>
        public bool GetPolyHeaderVector(ref Point outVector, ref short no)
        {
            // ルートから分岐ノードの親ノードの階層を追跡する。
            Point arg;
            // Follows every neighbour out to its route node and sorts each route direction against
            // this node's vector as same, opposite or perpendicular. Perpendicular routes must all
            // give one common vector, which is returned through outVector along with its port in
            // no.
            List<ContainerNode> processingda;
            int i;
            int straight = 0;
            int plus = 0;
            int crossCount = 0;

            List<ContainerNode> result = null;

            // 分岐ポート番号を初期化。
            no = 3;
            // no starts at 3 and is overwritten only once a perpendicular route is found.
            for (i = 0; i <= this.BranchNodeCount + (this.parent != null ? 1 : 0) - 1; i++)
            {
                processingda = new List<ContainerNode>();
                processingda.Add(this);
                this.get_Node(i).GetNodesToRouteNodeOfOtherNodeSide(this, ref processingda);

                result = processingda;

                // A path holding only this node has no route node, and that neighbour is skipped.
                if (!object.ReferenceEquals(result, null) && result.Count > 1)
                {
                    Line line = result[result.Count - 1].movement.GetLine();

                    // 必ずルート線に分岐の向きが平行になっている。
                    arg = this.GetVectorOfRouteNodeSide(result[result.Count - 1]);

                    var t = line.Vector;

                    // Routes whose line is not parallel to the side vector are ignored, and no
                    // counter changes for them.
                    if (t.IsParallel(arg))
                    {
                        var v = this.movement.Vector;

                        // A route pointing the same way as this node's vector counts as plus, and
                        // one pointing the opposite way counts as straight.
                        if (v.IsNear(arg))
                        {
                            // 分岐側から見た方向ベクトルと中継点を起点に見た方向ベクトルの向きが同じ。
                            plus++;
                        }
                        else if (this.movement.Vector.IsNear(-arg))
                        {
                            // 分岐側から見た方向ベクトルと中継点を起点に見た方向ベクトルの向きが真逆。
                            straight++;
                        }
                        else
                        {
                            // 中継点から出てるベクトル
                            var h = this.movement.Vector;
                            // Any route that is neither along nor perpendicular to this node's
                            // vector makes the whole call fail at once.
                            if (this.movement.Vector.IsVertical(arg))
                            {
                                // Projects the route's start onto the line through this node's
                                // origin along its vector, and then back onto the route line. If
                                // the two points differ, the unit vector between them replaces
                                // arg.
                                var rp = this.movement.OrignPoint + h;

                                var crose = Line.Project(this.movement.OrignPoint, rp, line.S);
                                var crosp = line.Project(crose);

                                if (!crose.IsNear(crosp))
                                {
                                    var ttvec = crosp - crose;
                                    arg = ttvec.UnitVector();
                                }

                                // The first perpendicular route sets no to the port between this
                                // node and the next path node, and sets outVector.
                                if (crossCount == 0)
                                {
                                    no = ((short)(result[0].GetPortNo(result[1])));
                                    outVector = arg;
                                }
                                else
                                {
                                    // Every later perpendicular route must give the same vector,
                                    // or the call returns false. outVector and no may already have
                                    // been written by then.
                                    if (!arg.IsNear(outVector))
                                    {
                                        return false;
                                    }
                                }
                                crossCount++;
                            }
                            else
                            {
                                return false;
                            }
                        }
                    }
                }
            }

            // Succeeds with at most one same-direction route, at most one opposite route and at
            // least one perpendicular route. Example: counts 1, 1 and 2 return true with no reset
            // to 0.
            if (plus <= 1 && straight <= 1 && crossCount != 0)
            {
                if (crossCount > 1)
                {
                    no = 0;
                }
                return true;
            }

            return false;
        }
        #endregion
    }
}
