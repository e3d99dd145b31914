/*
 * Helpers for finding and walking route nodes in the container's node graph. The private
 * GetRouteNode overloads either pick the first route node in a list or walk a chain from a node
 * past its neighbour to the nearest stop point. That walk advances the caller's pair and reports
 * whether a size-category conversion applies. GetShapeTypeContainer relies on the walk to build
 * one chain item per matching port before classifying the shape. The public methods resolve an ID
 * and point to the route segment holding the point, collect the run of equally sized routes around
 * a segment, and pick the middle route of a cut-length run for line-number text.
 */
using ValleLia.Databases;
using System;
using System.Collections.Generic;
using ValleLia.Entities.FacilityItems;
using ValleLia.Math;
using ValleLia.Primitives;
using Line = ValleLia.Math.Line;
using Point = ValleLia.Math.Point;
using System.Runtime.InteropServices;
using static ValleLia.Application;
using ValleLia.Drawing;

namespace ValleLia.Entities.Facility
{
    public partial class Container
    {
        /// <summary>
        /// ノード取得
        /// </summary>
        /// <param name="nodes">取得先リスト</param>
        /// <returns>成功なら、object。失敗なら、Null。</returns>
        /// <date>2017/10/25</date>
        /// <date>2013/9/2</date>
        private ContainerNode GetRouteNode(List<ContainerNode> nodes)
        {
            // Returns the first route node in list order; a null or empty list, or a list without
            // routes, gives null.
            if ((nodes != null) && (nodes.Count > 0))
            {
                for (int i = 0; i < nodes.Count; i++)
                {
                    if (nodes[i].IsRoute())
                    {
                        ContainerNode retnode = nodes[i];
                        GC.KeepAlive(this);
                        return retnode;
                    }
                }
            }
            GC.KeepAlive(this);
            return null;
        }

        /// <summary>
        /// 自分から最も近い配管部のある他のノードを取得
        /// </summary>
        /// <param name="node">指定するノード</param>
        /// <param name="routenode">指定するノードの配管部のノード</param>
        /// <date>2013/4/27</date>
        private void GetRouteNode(ref ContainerNode node, ref ContainerNode routenode)
        {
            // The size-category result is discarded; callers of this overload use only the
            // advanced node pair.
            bool check = false;
            GetRouteNode(ref node, ref routenode, ref check);
        }

        /// <summary>
        /// 自分から最も近い配管部のある他のノードを取得
        /// </summary>
        /// <param name="node">指定するノード</param>
        /// <param name="routeNode">指定するノードの配管部のノード</param>
        /// <param name="sizeCategoryCheck">サイズ区分確認</param>
        /// <date>2013/4/27</date>
        private void GetRouteNode(ref ContainerNode node, ref ContainerNode routeNode, ref bool sizeCategoryCheck)
        {
            // A pipe weld point leaves both refs and sizeCategoryCheck untouched.
            if (!this.IsPipeWeldPoint(node))
            {
                List<ContainerNode> nodes;
                ContainerNode st_node = node, loutenode = routeNode;
                ContainerNode etnode;
                ContainerNode routenode;
                ContainerNode st_routenode;
                bool break_flag = false;
                // Starts true; meeting any node flagged by IsOnRemakeSize on either walk clears
                // it.
                sizeCategoryCheck = true;
                nodes = new List<ContainerNode>();

                // 起点ノード
                if (st_node != null)
                {
                    // The first walk uses local copies only. Starting at node, it steps away from
                    // routeNode, each step taking the node beyond the current one on the side away
                    // from the previous node. It stops at a trimmable node, a dead end or a node
                    // already visited, and only records whether a remake-size node was met.
                    while ((loutenode != null) && !break_flag)
                    {
                        if (st_node.IsOnRemakeSize())
                        {
                            sizeCategoryCheck = false;
                        }
                        if (st_node.Movement.CanTrim())
                        {
                            break_flag = true;
                        }
                        else
                        {
                            etnode = st_node.GetNodeToBranchingNodeOfOtherNodeSide(loutenode);
                            if (etnode != null && !nodes.Contains(etnode))
                            {
                                nodes.Add(etnode);
                                loutenode = st_node;
                                st_node = etnode;
                            }
                            else
                            {
                                break_flag = true;
                            }
                        }
                        if (st_node == null)
                        {
                            break;
                        }
                    }
                }
                // 起点ノード

                nodes.Clear();
                // The visited list is reset so that the second walk collects only its own nodes,
                // which the size property check below reads.
                break_flag = false;

                // 終点ノード
                routenode = routeNode;
                // The original node and neighbour are kept here because the second walk moves the
                // ref parameters.
                st_routenode = node;
                if (node != null)
                {
                    // The second walk goes the other way and advances the caller's pair: each step
                    // moves node to routeNode and routeNode to the next node beyond it. It stops
                    // at a trimmable node, at a node that can neither follow nor is a proxy, or on
                    // a dead end or repeat. On return routeNode is the stop node and node is the
                    // one before it.
                    do
                    {
                        st_node = routeNode;
                        if (st_node == null || break_flag)
                        {
                            break;
                        }
                        if (st_node.IsOnRemakeSize())
                        {
                            sizeCategoryCheck = false;
                        }
                        if (routeNode.Movement.CanTrim())
                        {
                            break_flag = true;
                        }
                        else
                        {
                            if (!routeNode.Movement.CanFollow() && !routeNode.Movement.IsProxy())
                            {
                                break_flag = true;
                            }
                            else
                            {
                                etnode = routeNode.GetNodeToBranchingNodeOfOtherNodeSide(node);
                                if ((etnode != null) && (!nodes.Contains(etnode)))
                                {
                                    nodes.Add(etnode);
                                    node = routeNode;
                                    routeNode = etnode;
                                }
                                else
                                {
                                    // Reached when the chain ends or loops before reaching a stop
                                    // node; this is only logged at debug level before the walk
                                    // stops.
                                    Message.Debug("田中", "Assert");
                                    break_flag = true;
                                }
                            }
                        }
                    } while (node != null);
                }
                // 終点ノード

                if (!sizeCategoryCheck)
                {
                    GC.KeepAlive(this);
                    return;
                }
                else
                {
                    // Suppose no remake-size node was met. If the original node cannot turn, the
                    // flag stays true. If it can, the flag stays true only when that node is a
                    // main node with a walked chain, the size table is not the outer type, and
                    // some entity in the chain (including the original neighbour) has
                    // "同径呼出_SUS管サイズ変換" equal to "外径". All other turning cases clear it.
                    if (st_routenode.Movement.CanTurn())
                    {
                        // サイズコード変換枝部
                        if (st_routenode.IsMainNode() && nodes.Count > 0 && !Size.IsSizeTableTypeOuter(DocumentSettings))
                        {//ダクトは型鋼ではないので計算の対象外
                            nodes.Add(routenode);

                            foreach (ContainerNode nod in nodes)
                            {
                                FacilityEntity ent = FindFacilityEntity(nod);
                                if (ent != null)
                                {
                                    string str = "外径";
                                    if (ent.GetPropertyValue("同径呼出_SUS管サイズ変換") == str)
                                    {
                                        GC.KeepAlive(this);
                                        return;
                                    }
                                }
                            }
                        }

                        sizeCategoryCheck = false;
                    }
                }
            }
        }

        /// <summary>
        /// IDから配線を取得する
        /// </summary>
        /// <param name="id">配線ノードのID</param>
        /// <param name="point">座標値</param>
        /// <param name="vertical">垂直位置確認</param>
        /// <returns>成功なら、1。失敗なら、0。</returns>
        /// <date>2014/9/6</date>
        [return: MarshalAs(UnmanagedType.U1)]
        public bool GetRouteNode(ref uint id, Point point, [MarshalAs(UnmanagedType.U1)] bool vertical)
        {
            ContainerNode node = this.GetNode(id);
            ContainerNode routeNode = null;

            // A missing node returns false with id unchanged.
            if (node == null)
            {
                return false;
            }
            // A route node is checked directly: on success id keeps its value, otherwise it
            // becomes 0.
            if (node.Movement.IsRoute())
            {
                if (!node.Movement.IsOnLine(point, vertical))
                {
                    // 見つからなかったら処理終了
                    id = 0;
                    return false;
                }

                GC.KeepAlive(this);
                return true;
            }

            // For a non-route node, each route attached to its main node (parent side and
            // branches) is tried in index order, and the first whose line holds the point wins.
            node = node.GetMainNode();

            for (int i = 0; i < node.ParentNodeCount + node.BranchNodeCount; i++)
            {
                routeNode = node.GetRouteNode(i);
                if (routeNode != null)
                {
                    if (routeNode.Movement.IsOnLine(point, vertical))
                    {
                        // IDセット
                        id = routeNode.ID;
                        GC.KeepAlive(this);
                        return true;
                    }
                }
            }

            // 見つからなかったら処理終了
            id = 0;
            return false;
        }

        /// <summary>
        /// 同サイズの配線のあるノードを返す
        /// </summary>
        /// <param name="routeNode">基準とする配線ノード</param>
        /// <date>2019/2/4</date>
        public List<ContainerNode> GetSameSizingNodes(ContainerNode routeNode, [MarshalAs(UnmanagedType.U1)] bool duct)
        {
            //親がなくどれだけ辿っても枝ノードがなければ処理終了
            if ((routeNode != null) && (routeNode.Parent != null) && (routeNode.BranchNodeCount == 1))
            {
                ContainerNode parentNode;
                ContainerNode branchNode;

                // Size, purpose ID and volume are taken from routeNode as the reference, with the
                // duct flag passed to GetVolume. A missing size ends with null.
                Size standardSize = this.GetSize(routeNode);
                if (standardSize == null)
                {
                    return null;
                }
                List<ContainerNode> ret = new List<ContainerNode>();
                uint PurposeID = routeNode.PurposeID;
                var volume = this.GetVolume(routeNode, duct);
                // The result starts with routeNode itself, so a non-null result is never empty.
                ret.Add(routeNode);

                if (routeNode.Parent != null)
                {
                    parentNode = routeNode.Parent;
                    ContainerNode pnode = routeNode;
                    Dictionary<ContainerNode, bool> check = new Dictionary<ContainerNode, bool>();
                    // Walks toward the parent side one node at a time, each step taking the
                    // neighbour that is not the node just left. Visited nodes are kept in check so
                    // that a loop stops the walk.
                    while (parentNode != null)
                    {
                        //無限ループになる場合は処理終了
                        if (parentNode.Parent == null || parentNode.BranchNodeCount != 1 || check.ContainsKey(parentNode))
                        {
                            break;
                        }
                        check[parentNode] = true;

                        // Route nodes must match the purpose ID, the size under the document's
                        // size table and the volume within tolerance; non-route nodes pass without
                        // these checks.
                        if (parentNode.Movement.IsRoute())
                        {
                            //サイズが違うので処理終了
                            if (parentNode.PurposeID != PurposeID)
                            {
                                break;
                            }
                            if (!standardSize.IsEquals(this.GetSize(parentNode), Size.GetSizeTable(DocumentSettings)))
                            {
                                break;
                            }
                            if (!Calc.IsNearValue(volume, GetVolume(parentNode, duct)))
                            {
                                break;
                            }
                        }

                        // A junction is passed only when its entity is a Chamber; a junction with
                        // no entity found also passes.
                        if (parentNode.Movement.IsJunction())
                        {

                            DbEntity ent = this.FindEntity(parentNode.ID);
                            if (ent != null)
                            {
                                if (ent.GetType() != typeof(Chamber))
                                {
                                    break;
                                }
                            }
                        }

                        // Because ret already holds routeNode, parent-side nodes always go to the
                        // front. A chain P2-P1-R-B1 thus yields [P1, R], then [P2, P1, R], and
                        // finally [P2, P1, R, B1] once the branch side is appended.
                        if (ret.Count > 0)
                        {
                            // 親側を先に
                            ret.Insert(0, parentNode);
                        }
                        else
                        {
                            ret.Add(parentNode);
                        }
                        ContainerNode lnode = parentNode;
                        parentNode = parentNode.GetNodeToBranchingNodeOfOtherNodeSide(pnode);
                        pnode = lnode;
                        if (parentNode == null) { break; }
                    }
                }

                // The branch side is walked the same way from the first branch, appending each
                // node so the order continues away from routeNode.
                if (routeNode.BranchNodeCount == 1)
                {
                    branchNode = routeNode.get_Branch(0);
                    ContainerNode pnode = routeNode;
                    Dictionary<ContainerNode, bool> check = new Dictionary<ContainerNode, bool>();
                    while (branchNode != null)
                    {
                        if (branchNode.Parent == null || branchNode.BranchNodeCount != 1 || check.ContainsKey(branchNode))
                        {
                            break;
                        }
                        check[branchNode] = true;

                        if (branchNode.Movement.IsRoute())
                        {
                            //サイズが違うので処理終了
                            if (branchNode.PurposeID != PurposeID)
                            {
                                break;
                            }
                            if (!standardSize.IsEquals(GetSize(branchNode), Size.GetSizeTable(DocumentSettings)))
                            {
                                break;
                            }
                            if (!Calc.IsNearValue(volume, GetVolume(branchNode, duct)))
                            {
                                break;
                            }
                        }

                        if (branchNode.Movement.IsJunction())
                        {

                            DbEntity ent = FindEntity(branchNode.ID);
                            if (ent != null)
                            {
                                if (ent.GetType() != typeof(Chamber))
                                {
                                    break;
                                }
                            }
                        }

                        ret.Add(branchNode);
                        ContainerNode lnode = branchNode;
                        branchNode = branchNode.GetNodeToBranchingNodeOfOtherNodeSide(pnode);
                        pnode = lnode;
                        if (branchNode == null) { break; }
                    }
                }
                GC.KeepAlive(this);
                return ret;
            }
            GC.KeepAlive(this);
            return null;
        }

        /// <summary>
        /// 中心の配線を選択
        /// </summary>
        /// <param name="id">配線ノードのID（引数：or戻り値）</param>
        /// <param name="textLinkRouteID">線番文字へのリンク先配線のID</param>
        /// <param name="linked">線番文字へのリンクの有無</param>
        /// <param name="textEntity">配線の中心となる線番文字</param>
        /// <date>2013/04/21</date>
        /// <date>2020/07/30 [引数 id の仕様を変更]　引数id > センター配線にもっていく配線のID　→　センターにもっていくID+α（線番文字）のID　になった</date>
        public void FindStraightRouteCenter(ref uint id, uint textLinkRouteID, ref bool linked, ref DbEntity textEntity)
        {

            // linked is cleared on entry; id and textEntity change only when a long enough run is
            // found.
            linked = false;

            uint rID = id;
            if (rID > 0)
            {
                if (this.GetNode(rID) != null)
                {
                    ContainerNode lineNode = this.GetNode(rID);
                    if (!lineNode.Movement.IsRoute())
                    {
                        GC.KeepAlive(this);
                        return;
                    }

                    // At least three nodes are needed in the cut-length run. Shorter runs,
                    // non-route starts and an id of 0 leave id unchanged.
                    List<ContainerNode> nodes = this.GetNodes_ToCutLengthNode(lineNode);
                    if ((nodes != null) && (nodes.Count >= 3))
                    {
                        double length = 0;
                        uint txtRID = 0;
                        // The first pass counts route nodes and looks for line-number text. With
                        // textLinkRouteID nonzero, linked only reports whether that route is in
                        // the run. With zero, a linked RouteInfomationText for which
                        // IsRouteCreateTentative holds sets txtRID and textEntity, and the last
                        // such match wins.
                        foreach (ContainerNode node in nodes)
                        {
                            if (node.Movement.IsRoute())
                            {
                                if (node.ID != 0)
                                {
                                    if (textLinkRouteID != 0)
                                    {
                                        if (node.ID == textLinkRouteID)
                                        {
                                            linked = true;
                                        }
                                    }
                                    else
                                    {
                                        FacilityEntity retent = this.FindFacilityEntity(node);
                                        if (retent != null)
                                        {
                                            var ids = retent.GetLinkedList();
                                            if (ids != null && ids.Count > 0)
                                            {
                                                foreach (uint lid in ids)
                                                {
                                                    DbEntity entity = this.FindEntity(lid);
                                                    if (entity != null)
                                                    {
                                                        RouteInfomationText rinfoent = entity as RouteInfomationText;
                                                        if (rinfoent != null)
                                                        {
                                                            if (rinfoent.IsRouteCreateTentative())
                                                            {
                                                                txtRID = node.ID;
                                                                textEntity = entity;
                                                                linked = true;
                                                            }
                                                        }
                                                    }

                                                }
                                            }
                                        }
                                    }
                                }
                                length++;
                            }
                        }

                        // Gives the 1-based middle position among the route nodes: 5 routes give
                        // 2.5, rounded away from zero to 3, while 4 routes give 2, so the lower
                        // middle is taken.
                        double targetpoint = System.Math.Round(length * 0.5, MidpointRounding.AwayFromZero);
                        length = 0;
                        foreach (ContainerNode node in nodes)
                        {
                            if (node.Movement.IsRoute())
                            {
                                length++;
                                if (targetpoint == length)
                                {
                                    uint retid = node.ID;

                                    id = retid;
                                    // When the middle route carries the tentative text, nothing is
                                    // selected: id becomes 0 and the text outputs are cleared.
                                    if (retid == txtRID)
                                    {
                                        id = 0;
                                        textEntity = null;
                                        linked = false;
                                    }
                                }
                            }
                        }

                        GC.KeepAlive(this);
                        return;
                    }
                }
            }
            GC.KeepAlive(this);
            return;
        }

        #region 図形種類を取得

        /// <summary>
        /// 図形種類を取得
        /// Pclsから
        /// </summary>
        /// <param name="entity">対象明細(FacilityEntity)(ContainerChain)</param>
        /// <returns>図形種類</returns>
        /// <date>2017/10/31</date>
        /// <date>2013/8/4</date>
        public string GetShapeTypeContainer(FacilityEntity entity)
        {
            ContainerNode node, portnode = null;
            ContainerNode nnode = null;
            portnode = null;
            nnode = null;
            // A missing entity or node gives an empty string, and a junction node gives "J"
            // without looking at any chains.
            if (entity == null)
            {
                return "";
            }

            node = GetNode(entity.ID);
            if (node == null)
            {
                GC.KeepAlive(this);
                return "";
            }
            if (node.Movement.IsJunction())
            {
                GC.KeepAlive(this);
                return "J";
            }
            //起点から
            List<ChainedItem> chains = new List<ChainedItem>();
            // Stored chained items are used as they are, skipping those whose ConnectEnd is set.
            if ((entity.ChainedItems != null) && (entity.ChainedItems.Count > 0))
            {
                foreach (ChainedItem ichain in entity.ChainedItems.Dictionary.Values)
                {
                    if (!ichain.ConnectEnd)
                    {
                        chains.Add(ichain);
                    }
                }
            }
            else
            {
                // Otherwise chain items are built from the graph: the parent port first, then the
                // branch ports, each only if its port number passes IsMatchPortNoForShapeType.
                ChainedItem ichain = null;
                ChainedItem ichain1 = null;
                ChainedItem ichain2 = null;
                ChainedItem ichain3 = null;
                nnode = null;
                portnode = null;
                if ((node.Parent != null) && node.IsMatchPortNoForShapeType(node.PortNo.Parent))
                {
                    portnode = node;
                    nnode = node.Parent;
                    // GetRouteNode walks from node past this neighbour and leaves portnode and
                    // nnode on the last two nodes of the chain. The chain item is then built from
                    // that pair together with node.
                    this.GetRouteNode(ref portnode, ref nnode);
                    ichain = this.GetRouteInformationData(nnode, portnode, node, portnode.IsParent(nnode), null);
                }

                for (int i = 0; i < node.BranchNodeCount; i++)
                {
                    if (node.IsMatchPortNoForShapeType(node.PortNo[i]))
                    {
                        portnode = node;
                        nnode = node.get_Branch(i);
                        this.GetRouteNode(ref portnode, ref nnode);
                        ChainedItem chain = GetRouteInformationData(nnode, portnode, node, portnode.IsParent(nnode), null);
                        // Up to four chain items are kept in port order; matches beyond the fourth
                        // are dropped.
                        if (ichain == null)
                        {
                            ichain = chain;
                        }
                        else if (ichain1 == null)
                        {
                            ichain1 = chain;
                        }
                        else if (ichain2 == null)
                        {
                            ichain2 = chain;
                        }
                        else if (ichain3 == null)
                        {
                            ichain3 = chain;
                        }
                    }
                }

                if (ichain != null)
                {
                    chains.Add(ichain);
                }
                if (ichain1 != null)
                {
                    chains.Add(ichain1);
                }
                if (ichain2 != null)
                {
                    chains.Add(ichain2);
                }
                if (ichain3 != null)
                {
                    chains.Add(ichain3);
                }
            }

            string outtype = GetShapeType(chains);

            #region Bの場合
            // Wedge nodes replace the chain-based type with "B", refined by the angle between the
            // parent-side route and the chained item at index 1. Near 90° gives "B-90", near 45°
            // or 135° gives "B-45", and any other angle, or a missing route or item, leaves "B".
            if (node.IsWedgeNode())
            {
                outtype = "B";
                ContainerNode pnode = node.GetRouteNodeOfParentSide();
                if (pnode != null && entity.get_ChainedItem(1) != null)
                {
                    Line work_l = pnode.Movement.GetLine();
                    Point work_vec = work_l.Vector;

                    double ang = Point.Angle(work_vec, entity.get_ChainedItem(1).Vector);
                    ang = Angle.ReviseHalf180(ang);
                    if (Calc.IsNearValue(ang, 90))
                    {
                        outtype = "B-90";
                    }
                    else if (Calc.IsNearValue(ang, 45) || Calc.IsNearValue(ang, 135))
                    {
                        outtype = "B-45";
                    }
                }

            }
            #endregion

            GC.KeepAlive(this);
            return outtype;
        }

        #endregion
    }
}
