/*
 * Gathers sets of ContainerNode objects from this container's node graph, so that one edit can be
 * applied to a whole group of connected equipment. Each public method finds the start nodes with
 * GetNode(id) from the entities or id it is given. It then walks outward through Parent,
 * Branches[0] and the indexed GetNode(i) neighbours, and uses list Contains checks as its visited
 * set. Results are built in new lists and returned; the graph itself is not changed. Most methods
 * call GC.KeepAlive(this) just before returning, so the container stays reachable until that
 * point.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using ValleLia.Math;
using ValleLia.Databases;

namespace ValleLia.Entities.Facility
{
	/// <summary> 設備ノードコンテナ </summary>
	public partial class Container : SystemEntity, IMove, IFireCompartmentRoute
	{
        /// <summary>
        /// パラメータの種類によって展開する設備を取得する
        /// </summary>
        /// <param name="parameter">パラメータ名</param>
        /// <param name="entities">設備</param>
        /// <returns>展開する設備リスト</returns>
        public List<ContainerNode> ParameterExpandEntity(string parameter, ref DbEntities entities)
       {
            // A null or empty input gives null, not an empty list; callers must tell the two
            // apart.
            if (entities == null || entities.Count == 0) return null;

            bool verticalSide = false;
            Point vectorNormal = new Point();
            // The four vertical-size parameter names need the current viewport's normal. Without a
            // viewport the whole call returns null. For those names, verticalSide turns on the
            // final else branch below. Any parameter name not handled by a branch falls into that
            // else branch with verticalSide false, so every entity is skipped and the result is an
            // empty list.
            if (parameter == "SingleScale"
                || parameter == "SingleSizeVerticalPipe"
                || parameter == "SingleSizeVerticalDuctW"
                || parameter == "SingleSizeVerticalDuctH")
            {
                if (base.CurrentViewport == null) return null;

                verticalSide = true;
                vectorNormal = base.CurrentViewport.Normal;
            }

            List<ContainerNode> nodes = new List<ContainerNode>();

            foreach (DbEntity ent in entities.Values)
            {
                // For ShowSectionMark, only facility entities that report IsRoute and whose node's
                // Movement is also a route are expanded.
                if (parameter == "ShowSectionMark")
                {
                    if (ent is FacilityEntity)
                    {
                        FacilityEntity fe = ent as FacilityEntity;
                        if (fe.IsRoute() == true)
                        {
                            ContainerNode node = this.GetNode(ent.ID);
                            if (node != null)
                            {
                                if (nodes.Contains(node) == false)
                                {
                                    if(node.Movement.IsRoute())
                                    {
                                        // The straight-and-branching group of the route is
                                        // collected. Members that are not routes are dropped, and
                                        // so are members whose ID is already in the input
                                        // entities, so the result holds only the extra nodes.
                                        List<ContainerNode> parallelNodes = node.GetNodes_StraightNodeWithBranchingNode();
                                        for (int i = 0; i < parallelNodes.Count; i++)
                                        {
                                            if(parallelNodes[i].Movement.IsRoute())
                                            {
                                                if(entities.Contains(parallelNodes[i].ID) == false)
                                                {
                                                    nodes.Add(parallelNodes[i]);
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                    continue;
                }
                else if (parameter == "AutoDistributeFlowVolume" ||
                    parameter == "AutoDistributeAirVolume")
                {
                    // For flow and air volume distribution, the nodes returned are the wedge
                    // children of one top route node, not the selected node itself.
                    if (ent is FacilityEntity)
                    {
                        ContainerNode node = GetNode(ent.ID);
                        if (node != null)
                        {
                            if (nodes.Contains(node) == false)
                            {
                                // If the node has no wedge parent route of its own, the Parent is
                                // tried first and then the first branch, but only when that
                                // neighbour is a wedge node. If none of them gives a top node, the
                                // entity is skipped.
                                ContainerNode topNode = node.GetWedgeParentRouteNode();
                                if(topNode == null)
                                {
                                    if (node.Parent != null && node.Parent.IsWedgeNode())
                                    {
                                        topNode = node.Parent.GetWedgeParentRouteNode();
                                    }
                                    else if (node.Branches[0] != null && node.Branches[0].IsWedgeNode())
                                    {
                                        topNode = node.Branches[0].GetWedgeParentRouteNode();
                                    }

                                    if (topNode == null) continue;
                                }

                                // Indices from 0 to ParentNodeCount + BranchNodeCount - 1 cover
                                // every connection of the top node through GetNode(i).
                                for (int i = 0; i < topNode.ParentNodeCount + topNode.BranchNodeCount; i++)
                                {
                                    ContainerNode childNode = topNode.GetNode(i);
                                    // A child is taken only when its own wedge parent is this same
                                    // top node instance. The check is by reference, so wedges that
                                    // belong to another top route are left out.
                                    if (childNode.IsWedgeNode() && Object.ReferenceEquals(childNode.GetWedgeParentRouteNode(), topNode))
                                    {
                                        // A wedge child whose ID is 0 is replaced by its wedge
                                        // branch route node before the duplicate check, so the
                                        // list holds that route node instead.
                                        if(childNode.ID == 0)
                                        {
                                            childNode = childNode.GetWedgeBranchRouteNode();
                                        }
                                        if (nodes.Contains(childNode) == false)
                                        {
                                            nodes.Add(childNode);
                                        }
                                    }
                                }
                            }
                        }
                    }
                    continue;
                }
                else if (parameter == "FlowVolumeSetSide" ||
                    parameter == "AirVolumeSetSide")
                {
                    // A SingleLine is swapped for its double route before the route check.
                    // Entities that are neither routes nor single lines with a double route are
                    // skipped.
                    FacilityEntity fe = ent as FacilityEntity;
                    SingleLine sl = ent as SingleLine;
                    if (sl != null) fe = sl.GetDoubleRoute(); 

                    if (fe == null) continue;
                    if (fe.IsRoute() == false) continue;

                    // Upper, lower, purpose, in-pre-machine and box are enabled and junction is
                    // disabled. GetNodesWithParameter uses these flags to choose which nodes join
                    // the set-side group of this route.
                    GetRouteArg arg = new GetRouteArg();
                    arg.UpperFlag = true;
                    arg.LowerFlag = true;
                    arg.PurposeFlag = true;
                    arg.JunctionFlag = false;
                    arg.AddInpreMachine = true;
                    arg.BoxFlag = true;

                    ContainerNode node = this.GetNode(fe.ID);
                    // A null collection skips the entity. Returned nodes are merged with a
                    // duplicate check, so overlapping groups from several selected routes appear
                    // once.
                    ContainerNodeCollection arrNode = GetNodesWithParameter(arg, node);
                    if (arrNode == null) continue;

                    foreach (ContainerNode n in arrNode)
                    {
                        if (nodes.Contains(n) == false)
                        {
                            nodes.Add(n);
                        }
                    }
                    continue;
                }
                else
                {
                    // Only reached for the four vertical names, which set verticalSide; every
                    // other unmatched name ends here.
                    if (verticalSide == false) continue;

                    FacilityEntity fe = ent as FacilityEntity;
                    if (fe == null) continue;


                    ContainerNode targetNode = this.GetNode(ent.ID);

                    // The exact type is compared, not an "is" test, so only a plain SingleLine is
                    // redirected to its double route's node. If no double route exists, the
                    // SingleLine's own node is kept.
                    if (fe.GetType() == typeof(SingleLine))
                    {
                        FacilityEntity doubleLine = ((SingleLine)fe).GetDoubleRoute();

                        if (doubleLine != null)
                        {
                            targetNode = this.GetNode(doubleLine.ID);
                        }
                    }

                    ContainerNode node = targetNode;
                    if (targetNode == null) continue;

                    // A node that is not a route, such as a part, is replaced by a route connected
                    // to it that runs parallel to the viewport normal. The search is done by
                    // GetParallelRouteNode.
                    if (targetNode.Movement.IsRoute() == false)
                    {
                        node = targetNode.GetParallelRouteNode(vectorNormal);
                    }
                    if (node == null) continue;

                    if (nodes.Contains(node)) continue;
                    if (node.Movement.IsRoute() == false) continue;

                    Point vector = node.Movement.Vector;
                    // Only routes whose direction is parallel to the viewport normal qualify.
                    // Routes lying in the view plane are skipped.
                    if (vector.IsParallel(vectorNormal) == false) continue;

                    // The whole straight run with its branching nodes is added, minus any member
                    // that is already among the input entities.
                    List<ContainerNode> nodesParallel = node.GetNodes_StraightNodeWithBranchingNode();
                    for (int i = 0; i < nodesParallel.Count; i++)
                    {
                        if (entities.Contains(nodesParallel[i].ID) == false)
                        {
                            nodes.Add(nodesParallel[i]);
                        }
                    }
                    continue;
                }
            }
            // Keeps the container reachable until the result is returned. The same call ends the
            // other methods here.
            GC.KeepAlive(this);
            return nodes;
        }

        /// <summary>
        /// 指定した高さにある全ての折曲管ヘッダーの対のノードを取得する
        /// </summary>
        /// <param name="ents">現在のForm画面に配置されている全てのエンティティ</param>
        /// <param name="height">指定した高さ</param>
        /// <returns>指定した高さにある全ての折曲管ヘッダーの対のノードリスト</returns>
        public List<ContainerNode> GetChangeFloorNodes(DbEntities ents, double height)
        {
            // Starts from every enabled FacilityEntity that has a node in this container. Disabled
            // entities and entities without a node never seed the search.
            List<ContainerNode> nodes = new List<ContainerNode>();
            ContainerNode node;
            foreach (DbEntity ent in ents.Values)
            {
                if(ent is FacilityEntity && ent.IsStatusEnable)
                {
                    node = this.GetNode(ent.ID);
                    if (node == null) continue;

                    nodes.Add(node);
                }
            }

            if (nodes != null)
            {
                if (nodes.Count > 0)
                {
                    // Non-route nodes whose origin Z is not near the given height are removed.
                    // Route nodes stay whatever their height. i is stepped back after each
                    // RemoveAt so the element shifted into slot i is not skipped.
                    for (int i = 0; i < nodes.Count; i++)
                    {
                        if (nodes[i].Movement.IsRoute() == false)
                        {
                            Point p = nodes[i].Movement.OrignPoint;
                            if (Calc.IsNearValue(p.Z, height) == false)
                            {
                                // Example: for [routeA, fitting at Z=3.0, fitting at Z=5.0] with
                                // height 5.0, the fitting at 3.0 is removed and the loop checks
                                // index 1 again, now the 5.0 fitting.
                                nodes.RemoveAt(i);
                                i--;
                            }
                        }
                    }
                }

                if (nodes.Count > 0)
                {
                    ContainerNode chilldNode;
                    List<ContainerNode> childrenNodes;
                    List<ContainerNode> children;
                    // nodes.Count is read again on each pass, so nodes appended inside the loop
                    // are visited too. This grows the list outward through connected routes until
                    // no new node appears. Added nodes are not filtered by height.
                    for (int i = 0; i < nodes.Count; i++)
                    {
                        chilldNode = nodes[i];
                        if (chilldNode.Movement.IsRoute())
                        {
                            for (int j = 0; j < chilldNode.ParentNodeCount + chilldNode.BranchNodeCount; j++)
                            {
                                ContainerNode childrenNode = chilldNode.GetNode(j);
                                ContainerNode n = childrenNode.GetMainNode();

                                children = new List<ContainerNode>();

                                // For each neighbour of a route, its main node and that node's
                                // surrounding notch nodes are added once each.
                                childrenNodes = n.GetAroundNotchNodes();
                                childrenNodes.Add(n);

                                foreach (ContainerNode aroundNode in childrenNodes)
                                {
                                    if (nodes.Contains(aroundNode) == false)
                                    {
                                        nodes.Add(aroundNode);
                                    }
                                }
                            }
                        }
                    }

                    // The collected list is passed to ExpansionBendRouteNodes, and that same list
                    // object is returned.
                    ExpansionBendRouteNodes(nodes);
                    return nodes;
                }
            }

            return nodes;
        }

        /// <summary>
        /// 指定した『ContainerNode』のノードの両側に、
        /// 折曲管が２つ以上存在する場合にその折曲管の対を取得する
        /// </summary>
        /// <param name="node">指定した『ContainerNode』のインスタンス</param>
        /// <returns>指定した『ContainerNode』のノードの両側にある折曲管が２つ以上存在する場合の折曲管の対のリスト</returns>
        private List<ContainerNode> GetBendRouteNodes(ContainerNode node)
        {
            // nodes1 walks from the parent side and nodes from the first-branch side. Both come
            // from GetNodes_BendNodeOfOtherNodeSide.
            if (node == null) return null;
            List<ContainerNode> nodes;
            List<ContainerNode> nodes1;

            nodes1 = node.GetNodes_BendNodeOfOtherNodeSide(node.Parent);
            nodes = node.GetNodes_BendNodeOfOtherNodeSide(node.Branches[0]);
            if (nodes != null && nodes.Count > 0)
            {
                // Index 0 is never tested. Routes are kept. The first non-route entry that has no
                // facility entity or is not a pipe bend cuts the list there: the do-while removes
                // entries until Count equals i, and the for loop then ends. Example: [R0, bend,
                // R1, elbow, R2] becomes [R0, bend, R1].
                for (int i = 1; i < nodes.Count; i++)
                {
                    if (nodes[i].Movement.IsRoute() == false)
                    {
                        FacilityEntity fe = this.FindFacilityEntity(nodes[i]);
                        if (fe == null || fe.IsPipeBend() == false)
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
                // The first entry of the branch-side list is dropped and the rest is reversed, so
                // it runs from the far end toward the node.
                nodes.RemoveAt(0);
                nodes.Reverse();
            }

            // The parent-side list is cut the same way but keeps its first entry and is not
            // reversed. Example: branch side [X, B1, B2] and parent side [P0, P1] give [B2, B1,
            // P0, P1].
            if (nodes1 != null && nodes1.Count > 0)
            {
                for (int i = 1; i < nodes1.Count; i++)
                {
                    if (nodes1[i].Movement.IsRoute() == false)
                    {
                        FacilityEntity fe = this.FindFacilityEntity(nodes1[i]);
                        if (fe == null || fe.IsPipeBend() == false)
                        {
                            if (i < nodes1.Count)
                            {
                                do
                                {
                                    nodes1.RemoveAt(i);
                                } while (i < nodes1.Count);
                            }
                        }
                    }
                }

                // If the branch side gave null, the parent-side list itself is returned. If both
                // sides gave null, the result is null.
                if (nodes != null)
                {
                    nodes.AddRange(nodes1);
                }
                else
                {
                    nodes = nodes1;
                }
            }

            GC.KeepAlive(this);
            return nodes;
        }

        /// <summary>
        /// 指定した折曲管ヘッダーの対のノードの両側に対になる折曲管ヘッダーが存在する場合に、対のノードのリストを取得する
        /// </summary>
        /// <returns>指定した折曲管ヘッダーの対のノードの対のノードリスト</returns>
        public List<List<ContainerNode>> GetBendRouteNodes()
        {
            List<ContainerNode> nodes;
            ContainerNode node;
            List<ContainerNode> arrElement;
            List<List<ContainerNode>> arrList = new List<List<ContainerNode>>();
            List<ContainerNode> arrNode = new List<ContainerNode>();
            // Scans every node of the container. Each route that is not yet in a found group seeds
            // a new bend group.
            arrElement = this.Nodes.GetAllNodes();
            if (arrElement != null && arrElement.Count > 0)
            {
                foreach (ContainerNode n in arrElement)
                {
                    if (n.Movement.IsRoute() == false) continue;
                    node = n;
                    // A route that already belongs to an earlier group cannot start a new one, so
                    // each group is reported once.
                    if (arrNode.Contains(node)) continue;
                    nodes = GetBendRouteNodes(node);
                    if (nodes != null && nodes.Count > 0)
                    {
                        arrList.Add(nodes);
                        arrNode.AddRange(nodes);
                    }
                }

                GC.KeepAlive(this);
                return arrList;
            }

            // Null only when the container has no nodes at all. If there are nodes but no groups,
            // an empty list is returned.
            GC.KeepAlive(this);
            return null;
        }

        /// <summary>
        /// インスタンスと、インスタンスが持つパラメータ名の折曲管のノードのリストを取得する
        /// </summary>
        /// <param name="entity">設備</param>
        /// <param name="parameter">Paramerer名</param>
        /// <returns>
        /// 折曲管のノードリスト
        /// ノードが見つからないか、接続が2つ未満のとき：nullを返す
        /// パラメータ名に対応する折曲管がなかったとき：指定したインスタンスのノードリストを返す
        /// </returns>
        public List<ContainerNode> GetBendRouteNodes(DbEntity entity, string parameter)
        {
            if (entity == null) return null;

            // Nodes with fewer than two connections, or entities with no node, give null.
            ContainerNode node = this.GetNode(entity.ID);
            // 親ノード、枝ノードが2つ以上のときは続行
            if (node != null && (node.ParentNodeCount + node.BranchNodeCount) >= 2)
            {
                FacilityEntity fe;
                List<ContainerNode> nodes = new List<ContainerNode>();
                nodes.Add(node);
                fe = entity as FacilityEntity;

                if (fe != null)
                {
                    if (fe.IsRoute() || fe.IsPipeBend())
                    {
                        // The bend group is used only when the parameter is a bend-route parameter
                        // for this entity. Otherwise, and for entities that are not facilities,
                        // the one-element list with the node is returned. The bend helper may
                        // itself return null.
                        if (fe.IsBendRouteParameter(parameter))
                        {
                            GC.KeepAlive(this);
                            return GetBendRouteNodes(node);
                        }
                        else
                        {
                            return nodes;
                        }
                    }
                }

                GC.KeepAlive(this);
                return nodes;
            }
            else
            {
                GC.KeepAlive(this);
                return null;
            }

        }

        /// <summary>
        /// インスタンスに対応する折曲管のノードリストを取得する
        /// </summary>
        /// <param name="entity">設備</param>
        /// <returns>
        /// 折曲管のノードリスト
        /// ノードが見つからないか、接続が2つ未満のとき：nullを返す
        /// 設備がルートでも折曲管でもないとき：指定したインスタンスのノードリストを返す
        /// </returns>
        public List<ContainerNode> GetBendRouteNodes(DbEntity entity)
        {
            if (entity == null) return null;

            ContainerNode node = this.GetNode(entity.ID);
            // Same two-connection rule as the parameter overload, but with no parameter check.
            if (node != null && node.ParentNodeCount + node.BranchNodeCount >= 2)
            {
                FacilityEntity fe;
                List<ContainerNode> nodes = new List<ContainerNode>();
                nodes.Add(node);
                fe = entity as FacilityEntity;
                if (fe != null)
                {
                    // Routes and pipe bends get the full bend group from the node-based helper,
                    // which can be null. Other entities get a list holding only their node.
                    if (fe.IsRoute() || fe.IsPipeBend())
                    {
                        return GetBendRouteNodes(node);
                    }
                }

                GC.KeepAlive(this);
                return nodes;
            }
            else
            {
                GC.KeepAlive(this);
                return null;
            }
        }

        /// <summary>
        /// 保持している『ContainerNode』を単位とする、指定した『ContainerNode』のポリヘッダ部に対するパラメータ(制気口寸法など)を
        /// 適応できる『ContainerNode』まで検索し、発見した『ContainerNode』をリストで返す
        /// </summary>
        /// <param name="targetNode">
        /// 検索を進める対象となる検討用ノード
        /// 必須でnull以外
        /// </param>
        /// <param name="paperVector">
        /// 検索を進める方向ベクトル
        /// </param>
        /// <param name="nodes">発見した　targetに接続している　ContainerNode　を加えるリスト</param>

        private void GetPolyHeaderNodes(ContainerNode targetNode, Point paperVector, ref List<ContainerNode> nodes)
        {
            // A depth-first walk. targetNode is added before its neighbours are examined, and the
            // shared list also acts as the visited set. This stops cycles and keeps the recursion
            // from returning to a node it came from.
            FacilityEntity fe = null;
            nodes.Add(targetNode);

            for (int i = 0; i < targetNode.ParentNodeCount + targetNode.BranchNodeCount; i++)
            {
                ContainerNode node = targetNode.GetNode(i);

                if (node == null)
                    continue;
                else
                {
                    if (nodes.Contains(node))
                        continue;

                    if (node.Movement.IsRoute())//発見したのが部品ではなく　Route　なら
                    {
                        // A route neighbour is followed only if it is straight, runs parallel to
                        // paperVector, and is a Pipe whose LengthChainedItemsByConnectType is near
                        // zero. A route that fails any of these ends the walk on that side and is
                        // not added.
                        if (node.Movement.IsStraight() == false)
                        {
                            node = null;
                        }
                        else
                        {
                            Point vector = node.Movement.Vector;
                            if (vector.IsParallel(paperVector) == false)
                            {
                                node = null;
                            }
                            else
                            {
                                Pipe pipe = base.FindEntity(node.ID) as Pipe;
                                if (pipe == null || Calc.IsNearZero(pipe.LengthChainedItemsByConnectType) == false)
                                {
                                    node = null;
                                }
                            }
                        }
                    }
                    else//発見したのが部品なら
                    {
                        fe = null;

                        // A part neighbour must pass IsPolyHeaderAndParts and give back its
                        // facility entity. If no entity is returned, the neighbour is rejected.
                        if (IsPolyHeaderAndParts(node, ref fe) == false)
                        {
                            node = null;
                        }
                        else
                        {
                            if (fe != null)
                            {
                                // The part is followed only if chained item 1 or chained item 2 is
                                // present and parallel to paperVector. When neither is, the walk
                                // stops there.
                                if ((fe.ChainedItems[1] == null || fe.ChainedItems[1].Vector.IsParallel(paperVector) == false) &&
                                    (fe.ChainedItems[2] == null || fe.ChainedItems[2].Vector.IsParallel(paperVector) == false))
                                {
                                    node = null;
                                }
                            }
                            else
                            {
                                node = null;
                            }
                        }
                    }

                    if (node != null)
                    {
                        // Accepted neighbours recurse with the same direction vector, so the run
                        // can only extend along one axis.
                        GetPolyHeaderNodes(node, paperVector, ref nodes);
                    }
                }
            }

        }

        /// <summary>
        /// 引数で渡されたidのノードの両サイドにポリヘッダ部が存在する場合、
        /// 引数で渡されたidを加えて、ポリヘッダ部のリストを返す
        /// </summary>
        /// <param name="id">ノードid</param>
        /// <param name="noRoute">trueならばRouteを含まない</param>
        /// <returns>引数で渡されたidのノードの両サイドにポリヘッダ部が存在する場合、引数で渡されたidを加えてポリヘッダ部のリストを返す</returns>
        public List<ContainerNode> GetPolyHeaderNodes(uint id, [MarshalAs(UnmanagedType.U1)]bool noRoute)
        {
            List<ContainerNode> nodes = null;
            ContainerNode parent;
            ContainerNode node;
            ContainerNode childNode;
            FacilityEntity facilityEntity = null;

            // An unknown id gives null. Any known id gives a non-empty list, as the end of this
            // method shows.
            node = this.GetNode(id);
            if (node == null) return null;

            nodes = new List<ContainerNode>();
            facilityEntity = null;
            // The first search follows the node's own movement vector. If that finds fewer than
            // three nodes, and the entity has a chained item 2 and exactly two chained items, the
            // list is cleared and the search is repeated along chained item 2's vector.
            if (IsPolyHeaderAndParts(node, ref facilityEntity))
            {
                Point vector = node.Movement.Vector;
                GetPolyHeaderNodes(node, vector, ref nodes);

                if (nodes.Count < 3)
                {
                    if (facilityEntity.ChainedItems[2] != null && facilityEntity.ChainedItems.Count == 2)
                    {
                        nodes.Clear();
                        Point vector2 = facilityEntity.ChainedItems[2].Vector;
                        GetPolyHeaderNodes(node, vector2, ref nodes);
                    }
                }
            }

            // If the last collected node is a route, it is trimmed. It is kept only when its
            // parent or first branch is a node with exactly one connection and ID 0.
            if (nodes.Count > 1)
            {
                if (nodes[nodes.Count - 1].Movement.IsRoute())
                {
                    parent = nodes[nodes.Count - 1].Parent;
                    childNode = nodes[nodes.Count - 1].Branches[0];
                    if (!(parent != null && parent.ParentNodeCount + parent.BranchNodeCount == 1 && parent.ID == 0) &&
                        !(childNode != null && childNode.ParentNodeCount + childNode.BranchNodeCount == 1 && childNode.ID == 0))
                        nodes.RemoveAt(nodes.Count - 1);
                }
            }
            

            // When noRoute is set and more than two nodes remain, route nodes that touch such a
            // one-connection, ID-0 parent or first branch are removed. i is stepped back after
            // each removal so no entry is skipped.
            if (noRoute && nodes.Count > 2)
            {
                for (int i = 0; i < nodes.Count; i++)
                {
                    if (nodes[i].Movement.IsRoute())
                    {
                        if (nodes[i].Parent != null)
                        {
                            parent = nodes[i].Parent;
                            if (parent.ParentNodeCount + parent.BranchNodeCount == 1 && nodes[i].Parent.ID == 0)
                            {
                                nodes.RemoveAt(i);
                                i--;
                                continue;
                            }
                        }

                        if (nodes[i].Branches[0] != null)
                        {
                            childNode = nodes[i].Branches[0];
                            if (childNode.ParentNodeCount + childNode.BranchNodeCount == 1 && nodes[i].Branches[0].ID == 0)
                            {
                                nodes.RemoveAt(i);
                                i--;
                            }
                        }
                    }
                }
            }

            // A run of fewer than three nodes is not treated as a poly header. Example: [node,
            // part] becomes just [node].
            if (nodes.Count < 3)
            {
                nodes.Clear();
                nodes.Add(node);
            }

            GC.KeepAlive(this);
            return nodes;
        }

        /// <summary>
        /// 引数で渡されたidのノードの両サイドにポリヘッダ部が存在する場合、引数で渡されたidを加えて、ポリヘッダ部のリストを返す
        /// </summary>
        /// <param name="id">ノードid</param>
        /// <returns>引数で渡されたidのノードの両サイドにポリヘッダ部が存在する場合、引数で渡されたidを加えてポリヘッダ部のリストを返す</returns>
        public List<ContainerNode> GetPolyHeaderNodes(uint id)
        {
            // Uses the default noRoute = true. The MarshalAs U1 attribute on the full overload
            // marshals the flag as a one-byte value for interop callers.
            return GetPolyHeaderNodes(id, true);
        }
        /// <summary>
        /// 切り寸法が必要なノードのリストを返します
        /// </summary>
        /// <param name="nodes">切り寸法を展開したいルート群</param>
        /// <returns></returns>
        private List<ContainerNode> GetCutLengthNodes(List<ContainerNode> nodes)
        {
            // Each input route is expanded with GetNodes_ToCutLengthNode, and non-route inputs are
            // ignored.
            List<ContainerNode> arrDst = new List<ContainerNode>();
            if(nodes != null && nodes.Count > 0)
            {
                foreach (var node in nodes)
                {
                    if (node.IsRoute() == false) continue;

                    List<ContainerNode> nodes1 =  GetNodes_ToCutLengthNode(node);
                    // A chain of three or fewer nodes adds nothing. Example: a chain of 4 nodes, 2
                    // of them input routes, adds the other 2.
                    if (nodes1 == null || nodes1.Count <= 3) continue;

                    foreach (ContainerNode n in nodes1)
                    {
                        // Nodes that are already in the input list are not copied to the result.
                        if (nodes.Contains(n)) continue;
                        arrDst.Add(n);
                    }
                }
            }

            GC.KeepAlive(this);
            return arrDst;
        }
        /// <summary>
        /// 対象facilityの切り寸法で一緒に変更されるノードリストを返します
        /// </summary>
        /// <param name="id">切り寸法を変更するfacilityのid</param>
        /// <param name="entities">測定に含むentities</param>
        /// <returns></returns>
        public List<ContainerNode> GetCutLengthNodes(uint id, DbEntities entities)
        {
            // The id must map to a route node, otherwise the result is null.
            ContainerNode node = GetNode(id);
            if (node != null && node.Movement.IsRoute())
            {
                // Without an entity set, the standard cut-length chain of the node is returned.
                if (entities == null) return GetNodes_ToCutLengthNode(node);

                // Candidates are the target route first, then every other route node among the
                // entities. A route neighbour is only walked through if it is still a candidate.
                List<ContainerNode> nodes = new List<ContainerNode>();
                nodes.Add(node);

                //entities内のルートをリストに追加
                foreach (DbEntity da in entities.Values)
                {
                    if (node.ID != da.ID)
                    {
                        ContainerNode n = GetNode(da.ID);
                        if (n != null && n.Movement.IsRoute())
                        {
                            nodes.Add(n);
                        }
                    }
                }
                if (nodes != null && nodes.Count > 0)
                {
                    List<ContainerNode> wkNodes = new List<ContainerNode>();
                    wkNodes.Add(nodes[0]);
                    nodes.RemoveAt(0);

                    // wkNodes collects the result, starting from the target. Matched candidates
                    // are removed from nodes, so each one is used at most once.
                    ContainerNode fromNode = wkNodes[0];
                    ContainerNode aroundNode1 = fromNode.Parent;

                    // The walk has two passes. The first starts from the neighbour obtained with
                    // Parent and appends. The second starts from the one obtained with Branches[0]
                    // and inserts at the front. The result reads [far end of second pass … target
                    // … far end of first pass].
                    ContainerNode around = fromNode.GetNodeToBranchingNodeOfOtherNodeSide(aroundNode1);
                    //親側、枝側の順に検索する
                    uint loop = 0;
                    do
                    {
                        if (around != null)
                        {
                            do
                            {
                                if (around.Movement.IsRoute())
                                {
                                    // A route that is not a candidate ends this side of the walk
                                    // and is not added.
                                    if (nodes.Contains(around))
                                    {
                                        if (loop == 0)
                                        {
                                            wkNodes.Add(around);
                                        }
                                        else
                                        {
                                            wkNodes.Insert(0, around);
                                        }
                                        nodes.Remove(around);
                                    }
                                    else
                                    {
                                        around = null;
                                    }
                                }
                                else
                                {
                                    // Non-route nodes are always recorded. The walk goes past one
                                    // only if IsCutLengthNode accepts it or it is a separate node.
                                    if (loop == 0)
                                    {
                                        wkNodes.Add(around);
                                    }
                                    else
                                    {
                                        wkNodes.Insert(0, around);
                                    }

                                    if (IsCutLengthNode(this.Database, around, false) == false)
                                    {
                                        if (around.IsSeparate() == false)
                                            around = null;
                                    }
                                }
                                if (around == null) break;

                                // Steps away from the node it came from, so the walk keeps one
                                // direction along the chain.
                                ContainerNode afterAroundNode = fromNode;
                                fromNode = around;

                                around = around.GetNodeToBranchingNodeOfOtherNodeSide(afterAroundNode);

                                // Stops when the next node has already been collected, which ends
                                // loops in the graph.
                                if (wkNodes.Contains(around))
                                    around = null;//終了
                            } while (around != null);
                        }
                        //対象facilityから枝側へ検索を進める準備
                        fromNode = wkNodes[0];
                        // wkNodes[0] is still the target here because the first pass only appends,
                        // so the second pass starts from the right node.
                        ContainerNode aroundNode0 = fromNode.Branches[0];
                        around = fromNode.GetNodeToBranchingNodeOfOtherNodeSide(aroundNode0);
                        loop++;
                    } while (loop < 2);

                    GC.KeepAlive(this);

                    //切り寸法値作製に必要なノードのリストを返す
                    return wkNodes;
                }
                return null;
            }
            else
            {
                GC.KeepAlive(this);
                return null;
            }
        }

        /// <summary>
        /// 管脚のエンティティを調整するためにノードリストを取得する
        /// </summary>
        /// <param name="entities">エンティティ</param>
        /// <returns>エンティティのノードリスト</returns>
        /// <remarks>エンティティをリストで返すようにする</remarks>
        public DbEntities GetAdjustHeightEntitiesByJunction(DbEntities entities)
        {
            List<ContainerNode> list;
            List<ContainerNode> retlist = new List<ContainerNode>();
            foreach (DbEntity ent in entities.Values)
            {
                // Each entity's node, possibly null when the entity has none, goes to
                // GetAdjustHeightNodesByJunction. Null or empty results are skipped and the rest
                // are concatenated.
                list = GetAdjustHeightNodesByJunction(this.GetNode(ent.ID));
                if (list == null || list.Count <= 0) continue;
                retlist.AddRange(list);
            }
            DbEntities entityList = new DbEntities();
            // The collected nodes are turned back into their entities through GetNodesEntities. A
            // fresh collection is returned even when no nodes were found.
            GetNodesEntities(retlist, ref entityList);
            return entityList;
        }
    }
}
