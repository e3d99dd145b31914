/*
 * Groups the connected ContainerNode objects of a Container by shared attributes (parameters,
 * size, purpose, tilt), and copies or regroups node sets into parts containers. Each public
 * collector seeds a list or collection from a selected node and calls a private recursive
 * overload. That overload walks Parent and Branches links and checks the growing collection with
 * Contains, so no node is visited twice. GetNodesWithParameter first loads a GetRouteArg with a
 * route's purpose, tilt, size and heights. That one arg is then mutated during the walk, and
 * GetNodesWithSameTilt builds on its result. RealignmentPartsCreateContainer, like
 * DeleteNodeWithNotch, calls Backup before changing nodes.
 */
using System;
using System.ComponentModel;
using System.Collections.Generic;

using ValleLia.Math;
using static ValleLia.Application;
using ValleLia.Drawing;
using ValleLia.Databases;
using ValleLia.Shading;
using ValleLia.Forms;
using ValleLia.Forms.Controls;

using ValleLia.Entities.FacilityItems;

namespace ValleLia.Entities.Facility
{
    //--------------------------------------------
    //	ノード構造体
    //--------------------------------------------
    public partial class Container : SystemEntity, IMove, IFireCompartmentRoute
	{
        //--------------------------------------------
        //	部材配置 一番上の部材をコピーする
        //--------------------------------------------
        public DbEntity RealignmentPartsFirstLevelCopy(List<ContainerNode> nodes, Point modeVector, ref uint ioID, ref DbEntities newEntities)
        {
            // Receives the nodes produced by PartCopy. Its first element becomes the root passed
            // to CreateContainer.
            List<ContainerNode> addList = new List<ContainerNode>();

            // コピーするためにIDを取得
            ContainerNode selectNode = null;
            // Linear scan with no early exit: if several nodes share ioID, the last one wins. If
            // none match, selectNode stays null and ioID comes back as 0.
            foreach (ContainerNode node in nodes)
            {
                if (node.ID == ioID)
                {
                    selectNode = node;
                }
            }
            // ioID is cleared before copying, so the caller gets 0 unless the selected node's
            // counterpart is found in dic below.
            ioID = 0;

            // 部材配置準備
            Dictionary<ContainerNode, ContainerNode> dic = new Dictionary<ContainerNode, ContainerNode>();
            // dic is later indexed by an original node to get the node whose ID is reported, so
            // PartCopy must fill it keyed by the source nodes.
            PartCopy(dic, nodes, addList);

            // 選択ノードのIDを設定する
            ContainerNode newSelectedNode = null;
            if (selectNode != null)
            {
                if (dic.ContainsKey(selectNode))
                {
                    newSelectedNode = dic[selectNode];
                }
            }
            if (newSelectedNode != null)
            {
                ioID = newSelectedNode.ID;
            }

            // 交換ノードのリンクをつなげる
            PartCopyExchangeNodeLink(dic, addList);

            // Moves only the new nodes, by modeVector, after their exchange links are joined.
            MoveNode(addList, modeVector);

            // Any collection the caller passed in is discarded. GetNodesEntities builds
            // newEntities only from addList.
            newEntities = null;
            GetNodesEntities(addList, ref newEntities);

            // Requires PartCopy to have added at least one node; an empty addList makes the
            // indexer throw.
            DbEntity val = CreateContainer(addList[0]);
            // Keeps this Container reachable until the result is built. The same call closes the
            // other methods here.
            GC.KeepAlive(this);
            return val;
        }

        //--------------------------------------------
        //	部材配置 ルートのコンテナを作成する
        //--------------------------------------------
        public void RealignmentPartsCreateContainer(List<ContainerNode> allNodes, Viewport viewport)
		{
            // The state is backed up before any node flag or selection is changed.
            Backup();
            SelectionNodes selectNodes = new SelectionNodes();

            // 選択するルートを作成
            foreach (ContainerNode node in allNodes)
            {
                // Every node in allNodes is flagged and selected, whatever its kind. Only the
                // boundary and drop marks below depend on the node.
                node.FlagOr = ContainerNode.WorkFlag.RemakeMove;
                selectNodes.AddSelection(node);

                bool nonRectDuct = false;
                // Only main nodes that are not routes can become boundaries.
                if (!(node.IsRoute()) && node.IsMainNode())
                {
                    if (!(node.Movement.CanChangeParts()))
                    {
                        nonRectDuct = true;
                    }

                    bool has_rect = false;
                    bool has_non_rect = false;
                    // Visits every connection slot: parent count plus branch count. Slots whose
                    // GetRouteNode is null are skipped.
                    for (int i = 0; i < node.ParentNodeCount + node.BranchNodeCount; i++)
                    {
                        ContainerNode connectNode = node.GetRouteNode(i);
                        if (connectNode != null)
                        {
                            // A connected route with no parts subset counts as non-rect, the same
                            // as a round one.
                            PartsSubSet set = FindPartsSubSet(connectNode.PartsSubSetID);
                            if (set != null && set.IsRectDuct())
                            {
                                has_rect = true;
                            }
                            else
                            {
                                has_non_rect = true;
                            }
                        }
                    }
                    // A node becomes a boundary when its parts cannot change, or when it mixes
                    // kinds. For example, a fitting joining one rect-duct route and one other
                    // route sets both has_rect and has_non_rect.
                    if (nonRectDuct || (has_rect && has_non_rect))
                    {
                        selectNodes.AddBoundary(node);
                        selectNodes.AddDrop(node, SetDrop(node));
                    }
                }
            }

            // 部材配置のコンテナを作成する
            Point offset = Point.Empty;
            // Both offsets are zero, so the selection is regrouped where it stands rather than
            // displaced.
            Point modifyOffset = Point.Empty;
            MoveSelectionGroups(selectNodes, modifyOffset, offset, viewport, false, false, false, 0, false, true, true);
            // Vertical routes are added and parts are created only after the selection groups have
            // been moved.
            Junction_AddVerticalRoute();
            CreateParts(0, null);
        }

        // ---------------------------------------------------------
        // パラメータがある物をすべて取得
        // ---------------------------------------------------------
        private void GetNodesWithParameter(GetRouteArg arg, ContainerNode beforeNode, ContainerNode selectNode, ContainerNodeCollection nodeCollection)
        {
            // The walk continues only when AddSelectionToNodeCollection accepts selectNode;
            // otherwise this branch ends here.
            if (AddSelectionToNodeCollection(arg, beforeNode, selectNode, nodeCollection))
            {
                // The caller's flags are saved and restored at the end, so changes made below
                // affect only deeper calls from this frame.
                bool lowerFlag = arg.LowerFlag;
                bool upperFlag = arg.UpperFlag;
                // Once two or more nodes are collected, both directions are enabled. For example,
                // a walk seeded with only UpperFlag also climbs to parents from its second node
                // on.
                if (nodeCollection.Count > 1)
                {
                    arg.LowerFlag = true;
                    arg.UpperFlag = true;
                }
                // For Main route type, a non-seed call follows one path only: the main-road node
                // on the far side of selectNode from beforeNode. It does not fan out.
                if (arg.RouteTypeFlag == GetRouteArg.RouteType.Main && beforeNode != null)
                {
                    ContainerNode bnode = selectNode.GetMainRoadNodeWithBranchingNodeOfOtherNodeSide(beforeNode, true);
                    if (bnode != null)
                    {
                        // The path stops at wedges: at a wedge selectNode, or at a wedge bnode
                        // that is a wedge parent route of selectNode.
                        if ((!bnode.IsWedgeNode() || !selectNode.IsWedgeParentRouteNode(bnode)) && !selectNode.IsWedgeNode())
                        {
                            GetNodesWithParameter(arg, selectNode, bnode, nodeCollection);
                        }
                    }
                }
                else
                {
                    // Reached for non-Main types, and on the seed call, where beforeNode is null.
                    if (arg.UpperFlag)
                    {
                        if (selectNode.Branches != null)
                        {
                            foreach (ContainerNode bnode in selectNode.Branches)
                            {
                                if (!nodeCollection.Contains(bnode) && bnode != null)
                                {
                                    GetNodesWithParameter(arg, selectNode, bnode, nodeCollection);
                                }
                            }
                        }
                    }
                    if (arg.LowerFlag)
                    {
                        if (selectNode.Parent != null && !nodeCollection.Contains(selectNode.Parent))
                        {
                            // The parent's subtree is walked with both flags on; the previous
                            // flags are put back right after.
                            bool tempLower = arg.LowerFlag;
                            bool tempUpper = arg.UpperFlag;
                            arg.LowerFlag = true;
                            arg.UpperFlag = true;
                            GetNodesWithParameter(arg, selectNode, selectNode.Parent, nodeCollection);
                            arg.LowerFlag = tempLower;
                            arg.UpperFlag = tempUpper;
                        }
                    }
                }
                arg.LowerFlag = lowerFlag;
                arg.UpperFlag = upperFlag;
                GC.KeepAlive(this);
            }
        }
        public ContainerNodeCollection GetNodesWithParameter(GetRouteArg arg, ContainerNode selectNode)
        {
            // A null selection yields null rather than an empty collection.
            if (selectNode == null)
            {
                return null;
            }

            string tiltKey = "StaticSettings.Facility.TiltMax";
            // Tilt limit from settings, with 2.0 as the default. Any value under 0.001, including
            // zero or negatives, falls back to 2.0.
            double tilt = Settings.GetDouble(tiltKey, 2.0);
            arg.MaxTilt = tilt;
            if (tilt < 0.001)
            {
                arg.MaxTilt = 2.0;
            }

            ContainerNodeCollection result = new ContainerNodeCollection();

            // For a route selection, the arg is loaded from the route itself and one walk collects
            // everything.
            if (selectNode.IsRoute())
            {
                // 選択物がルートならコンテナパラメータ設定
                arg.PurposeID = selectNode.PurposeID;
                arg.Tilt = selectNode.Movement.Vector.Tilt();
                arg.Size = GetSize(selectNode, null, true);
                // UnfixedSize is copied only for SizeType.Equal. Otherwise the arg keeps whatever
                // value it had.
                if (arg.SizeTypeFlag == GetRouteArg.SizeType.Equal)
                {
                    var systemEntity = FindEntity(selectNode.ID) as FacilityEntity;
                    if (systemEntity != null)
                    {
                        arg.UnfixedSize = systemEntity.UnfixedSize;
                    }
                }
                arg.Vector = selectNode.Movement.Vector;
                // Cleared first, so LastPurposeID is nonzero only when the purpose entity is
                // found.
                arg.LastPurposeID = 0;
                GetHeight(selectNode, ref arg.CenterHeight, ref arg.UpperHeight, ref arg.LowerHeight);
                // 下位が用途部材か判断するためのシステム設定
                var purpose = FindEntity(selectNode.PurposeID) as Purpose;
                if (purpose != null)
                {
                    arg.LastPurposeID = selectNode.PurposeID;
                    arg.LastPurposeIsReverse = purpose.IsFlowForward();
                }

                // beforeNode is null here, so the seed call always takes the flag-driven branch,
                // even for Main route type.
                GetNodesWithParameter(arg, null, selectNode, result);
                if (arg.SizeTypeFlag == GetRouteArg.SizeType.Equal)
                {
                    // For Equal sizing, nodes picked out by GetBoundaryNode are removed from the
                    // result.
                    var boundaryCollection = GetBoundaryNode(result, arg);
                    result.Remove(boundaryCollection);
                }
            }
            else
            {
                // 分岐であれば、パラメータをすべて入力して値を返す
                bool enablePropertyPurpose = false;
                // A node with ID 0 skips the entity lookup, so enablePropertyPurpose stays false.
                if (selectNode.ID != 0)
                {
                    var systemEntity = FindFacilityEntity(selectNode);
                    if (systemEntity != null)
                    {
                        enablePropertyPurpose = systemEntity.EnablePropertyPurpose;
                    }
                }
                List<ContainerNode> selectNodes = new List<ContainerNode>();
                // A nonzero PortNo picks at most one neighbor. If PortNo equals the parent port,
                // the parent is taken; otherwise the branch index comes from FindBranchIndex. A
                // negative index gives an empty result.
                if (arg.PortNo != 0)
                {
                    // 親なら親ノードを入力
                    if (arg.PortNo == selectNode.PortNo.Parent)
                    {
                        if (selectNode.Parent != null)
                        {
                            selectNodes.Add(selectNode.Parent);
                        }
                    }
                    else
                    {
                        int index = selectNode.PortNo.FindBranchIndex(arg.PortNo);
                        if (index >= 0)
                        {
                            ContainerNode bnode = selectNode.get_Branch(index);
                            if (bnode != null)
                            {
                                selectNodes.Add(bnode);
                            }
                        }
                    }
                }
                else
                {
                    // With PortNo 0, the neighbors come from the flags: the parent if LowerFlag is
                    // set, and every non-null branch if UpperFlag is set.
                    if (arg.LowerFlag)
                    {
                        if (selectNode.Parent != null)
                        {
                            selectNodes.Add(selectNode.Parent);
                        }
                    }
                    if (arg.UpperFlag)
                    {
                        if (selectNode.Branches != null)
                        {
                            foreach (ContainerNode node in selectNode.Branches)
                            {
                                if (node != null)
                                {
                                    selectNodes.Add(node);
                                }
                            }
                        }
                    }
                }
                // Each neighbor needs a route node, whose properties then load the arg for that
                // neighbor's walk.
                foreach (ContainerNode node in selectNodes)
                {
                    ContainerNode routeNode = null;
                    if (node.IsRoute())
                    {
                        routeNode = node;
                    }
                    else
                    {
                        // When selectNode is the neighbor's main node, the paths from selectNode
                        // are searched for the neighbor in an interior position. For example, in
                        // path [selectNode, n, m, route] with node == n at j = 1, routeNode =
                        // route.
                        ContainerNode mainNode = node.GetMainNode();
                        if (ReferenceEquals(mainNode, selectNode))
                        {
                            for (int i = 0; i < mainNode.ParentNodeCount + mainNode.BranchNodeCount; i++)
                            {
                                List<ContainerNode> nodes = mainNode.GetNodesToRouteNode(i);
                                if (nodes != null)
                                {
                                    // j runs from 1 to Count-2, so both path endpoints are
                                    // excluded from the match.
                                    for (int j = 1; j < nodes.Count - 1; j++)
                                    {
                                        if (ReferenceEquals(nodes[j], node))
                                        {
                                            routeNode = nodes[nodes.Count - 1];
                                            // Leaves only the inner loop. A match on a later path
                                            // overwrites routeNode.
                                            break;
                                        }
                                    }
                                }
                            }
                        }
                        else
                        {
                            // Otherwise the neighbor's main node owns the paths, and selectNode
                            // itself is looked for between their endpoints.
                            for (int i = 0; i < mainNode.ParentNodeCount + mainNode.BranchNodeCount; i++)
                            {
                                List<ContainerNode> nodes = mainNode.GetNodesToRouteNode(i);
                                if (nodes != null)
                                {
                                    for (int j = 1; j < nodes.Count - 1; j++)
                                    {
                                        if (ReferenceEquals(nodes[j], selectNode))
                                        {
                                            routeNode = nodes[nodes.Count - 1];
                                            break;
                                        }
                                    }
                                }
                            }
                        }
                    }
                    // Neighbors with no route found add nothing to the result.
                    if (routeNode != null)
                    {
                        // A fitting with EnablePropertyPurpose set passes its own purpose;
                        // otherwise the neighbor's purpose is used.
                        if (enablePropertyPurpose)
                        {
                            arg.PurposeID = selectNode.PurposeID;
                        }
                        else
                        {
                            arg.PurposeID = node.PurposeID;
                        }
                        arg.Tilt = routeNode.Movement.Vector.Tilt();
                        arg.Size = GetSize(routeNode, null, true);
                        if (arg.SizeTypeFlag == GetRouteArg.SizeType.Equal)
                        {
                            var systemEntity = FindEntity(routeNode.ID) as FacilityEntity;
                            if (systemEntity != null)
                            {
                                arg.UnfixedSize = systemEntity.UnfixedSize;
                            }
                        }
                        arg.Vector = routeNode.Movement.Vector;
                        GetHeight(routeNode, ref arg.CenterHeight, ref arg.UpperHeight, ref arg.LowerHeight);
                        // 下位が用途部材か判断するためのシステム設定
                        var purpose = FindEntity(arg.PurposeID) as Purpose;
                        // Unlike the route case, both LastPurpose fields are reset when no purpose
                        // entity is found.
                        if (purpose != null)
                        {
                            arg.LastPurposeID = arg.PurposeID;
                            arg.LastPurposeIsReverse = purpose.IsFlowForward();
                        }
                        else
                        {
                            arg.LastPurposeID = 0;
                            arg.LastPurposeIsReverse = false;
                        }

                        // The collection is pre-seeded with selectNode, and selectNode is passed
                        // as beforeNode, so the walk moves away from the fitting instead of back
                        // through it.
                        ContainerNodeCollection collection = new ContainerNodeCollection();
                        collection.Add(selectNode);
                        GetNodesWithParameter(arg, selectNode, node, collection);
                        if (arg.SizeTypeFlag == GetRouteArg.SizeType.Equal)
                        {
                            var boundaryCollection = GetBoundaryNode(collection, arg);
                            collection.Remove(boundaryCollection);
                        }
                        // Each neighbor's walk is appended in turn. arg is shared, so each
                        // neighbor overwrites the previous neighbor's parameters.
                        result.Add(collection);
                    }
                }
            }
            GC.KeepAlive(this);
            return result;
        }

        // --------------------------------------------------
        // 選択したノードの最後の範囲のみ取得する
        // --------------------------------------------------
        private ContainerNodeCollection GetBoundaryNode(ContainerNodeCollection nodeCollection, GetRouteArg arg)
        {
            // Holds the nodes to remove, not the nodes to keep.
            ContainerNodeCollection resultCollection = new ContainerNodeCollection();
            foreach (ContainerNode node in nodeCollection)
            {
                // Only nodes that are neither routes nor followers can mark a boundary.
                if (!node.Movement.IsRoute() && !node.Movement.CanFollow())
                {
                    var systemEntity = FindFacilityEntity(node);
                    if (systemEntity == null)
                    {
                        continue;
                    }
                    bool rect = false;
                    // For each connection, takes the path from that neighbor, on the far side from
                    // node, out to a route.
                    for (int i = 0; i < node.NodeCount; i++)
                    {
                        var routeCollection = node.get_Node(i).GetNodesToRouteNodeOfOtherNodeSide(node);
                        if (routeCollection != null)
                        {
                            // At least two entries are needed to read the port between the path's
                            // first two nodes.
                            if (routeCollection.Count > 1)
                            {
                                // Only paths whose end route lies outside the collected range are
                                // considered.
                                if (!nodeCollection.Contains(routeCollection[routeCollection.Count - 1]))
                                {
                                    var portNo = (short)routeCollection[0].GetPortNo(routeCollection[1]);
                                    // つながっているパーツの中で一つでもサイズが同じ場合は、パーツ配置で変更できない
                                    if (IsSameSizeChainedItemNo((short)portNo, node, systemEntity, true))
                                    {
                                        // Every path node except the outside route is marked for
                                        // removal.
                                        for (int j = 0; j < routeCollection.Count - 1; j++)
                                        {
                                            resultCollection.Add(routeCollection[j]);
                                        }
                                        rect = true;
                                    }
                                }
                            }
                        }
                    }
                    // 一つも同じサイズが繋がっていない場合取得するノードなし
                    if (!rect)
                    {
                        if (systemEntity.ChainedItems != null)
                        {
                            if (systemEntity.ChainedItems.Count > 0)
                            {
                                // Skipped when IsAllConnect reports every chained item connected.
                                if (!systemEntity.ChainedItems.IsAllConnect())
                                {
                                    foreach (var item in systemEntity.ChainedItems.Dictionary.Values)
                                    {
                                        if (item.ConnectEnd && item.Size != null)
                                        {
                                            if (IsSameSizeChainedItemNo(item.No, node, systemEntity, true))
                                            {
                                                Size size = item.Size;
                                                if (!arg.Size.IsEquals(size, Size.GetSizeTable(DocumentSettings)))
                                                {
                                                    resultCollection.Add(node);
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
            return resultCollection;
        }

        // ---------------------------------------------------------
        // パラメータがある物をすべて取得
        // ---------------------------------------------------------
        private void GetSameSizeNodes(Size size, ContainerNode selectNode, ref List<ContainerNode> nodes)
        {
            Size selectSize = GetSize(selectNode, null);
            // A node whose size is null is included and walked through, never compared.
            if (selectSize != null)
            {
                if (selectNode.Movement.IsRoute())
                {
                    // Only a route with a different Value1 or Value2 stops the walk. For example,
                    // seeded at 300x200, a 250x200 route stops it and is not added.
                    if (selectSize.Value1 != size.Value1 || selectSize.Value2 != size.Value2)
                    {
                        // When stopping, a non-route wedge node that is the most recently added
                        // entry is dropped, so it is not kept next to a differently sized route.
                        if (nodes.Count > 0)
                        {
                            int index = nodes.Count - 1;
                            if (!nodes[index].Movement.IsRoute())
                            {
                                index = nodes.Count - 1;
                                if (nodes[index].IsWedgeNode())
                                {
                                    nodes.RemoveAt(nodes.Count - 1);
                                }
                            }
                        }
                        GC.KeepAlive(this);
                        return;
                    }
                }
            }
            // Added before recursing, so the Contains checks below stop revisits through loops.
            nodes.Add(selectNode);

            // A separate node is included, but neither its branches nor its parent are followed.
            if (selectNode.Branches != null && !selectNode.IsSeparate())
            {
                foreach (ContainerNode branchNode in selectNode.Branches)
                {
                    if (!nodes.Contains(branchNode) && branchNode != null)
                    {
                        GetSameSizeNodes(size, branchNode, ref nodes);
                    }
                }
            }
            if (selectNode.Parent != null && !nodes.Contains(selectNode.Parent))
            {
                if (!selectNode.IsSeparate())
                {
                    GetSameSizeNodes(size, selectNode.Parent, ref nodes);
                }
            }
            GC.KeepAlive(this);
        }
        public List<ContainerNode> GetSameSizeNodes(ContainerNode selectNode)
        {
            List<ContainerNode> nodes = null;
            nodes = new List<ContainerNode>();

            Size size = GetSize(selectNode, null);
            // Null when the seed has no size. Otherwise the list starts with the seed.
            if (size == null)
            {
                return null;
            }

            GetSameSizeNodes(size, selectNode, ref nodes);

            return nodes;
        }

        // ---------------------------------------------------------
        // 指定された用途の物をすべて取得
        // ---------------------------------------------------------
        private void GetSamePurposeNodes(uint purposeID, ContainerNode selectNode, ref List<ContainerNode> nodes)
        {
            // A node with PurposeID 0 matches any purpose and is walked through. With purposeID 5,
            // a node with 0 is kept and a node with 7 stops that branch.
            if (purposeID != selectNode.PurposeID && selectNode.PurposeID != 0)
            {
                GC.KeepAlive(this);
                return;
            }
            nodes.Add(selectNode);

            if (selectNode.Branches != null && !selectNode.IsSeparate())
            {
                foreach (ContainerNode branchNode in selectNode.Branches)
                {
                    if (!nodes.Contains(branchNode) && branchNode != null)
                    {
                        GetSamePurposeNodes(purposeID, branchNode, ref nodes);
                    }
                }
            }
            if (selectNode.Parent != null && !nodes.Contains(selectNode.Parent))
            {
                if (!selectNode.IsSeparate())
                {
                    GetSamePurposeNodes(purposeID, selectNode.Parent, ref nodes);
                }
            }
            GC.KeepAlive(this);
        }
        public List<ContainerNode> GetSamePurposeNodes(ContainerNode selectNode)
        {
            List<ContainerNode> nodes = null;
            nodes = new List<ContainerNode>();

            // selectNode is used without a null check here.
            uint purposeID = selectNode.PurposeID;
            GetSamePurposeNodes(purposeID, selectNode, ref nodes);

            return nodes;
        }

        // ---------------------------------------------------------
        // 同じ勾配の物をすべて取得
        // ---------------------------------------------------------
        public List<ContainerNode> GetNodesWithSameTilt(bool upper, bool lower, short portNo, ContainerNode selectNode)
        {
            if (selectNode == null)
            {
                return null;
            }

            // Direction, port and purpose are passed through to GetNodesWithParameter. PurposeFlag
            // is always set.
            GetRouteArg arg = new GetRouteArg();
            arg.UpperFlag = upper;
            arg.LowerFlag = lower;
            arg.PortNo = portNo;
            arg.PurposeFlag = true;
            arg.PurposeID = selectNode.PurposeID;

            List<ContainerNode> list = new List<ContainerNode>();
            double tilt = selectNode.Movement.Vector.Tilt();
            // The result cannot be null here because selectNode was checked above.
            foreach (ContainerNode node in GetNodesWithParameter(arg, selectNode))
            {
                // Only routes are compared by tilt. Fittings enter the list only through the path
                // additions below.
                if (node.Movement.IsRoute())
                {
                    // Matching uses Calc.IsNearValue rather than exact equality of the two tilts.
                    if (Calc.IsNearValue(tilt, node.Movement.Vector.Tilt()))
                    {
                        if (!list.Contains(node))
                        {
                            list.Add(node);
                            // Adds the nodes between the matching route and the main node on its
                            // parent side.
                            List<ContainerNode> tempList = node.GetNodesToMainNodeOfOtherNodeSide(node.Parent);
                            if (tempList != null)
                            {
                                foreach (ContainerNode temp in tempList)
                                {
                                    if (!list.Contains(temp))
                                    {
                                        list.Add(temp);
                                    }
                                }
                            }
                            if (node.BranchNodeCount > 0)
                            {
                                // Only the first branch is expanded this way; further branches of
                                // a route are not.
                                tempList = node.GetNodesToMainNodeOfOtherNodeSide(node.get_Branch(0));
                                if (tempList != null)
                                {
                                    foreach (ContainerNode temp in tempList)
                                    {
                                        if (!list.Contains(temp))
                                        {
                                            list.Add(temp);
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
            GC.KeepAlive(this);
            return list;
        }

        // --------------------------------------------------------
        // ノードの削除 ハンガーの削除を行なう
        // --------------------------------------------------------
        public void DeleteNodeWithNotch(ContainerNode selectNode)
        {
            // Backup comes first, and the notch is removed while the node still exists, before
            // DeleteEntity removes it.
            Backup();

            RemoveNotch(selectNode);
            DeleteEntity(selectNode);
        }

        // --------------------------------------------------------
        // 削除した時に、その継ぎであるノードとつなぐことができるかを取得する
        // --------------------------------------------------------
        public bool CanConnectByDelete(ContainerNode node)
        {
            // A junction is never reported as connectable after deletion.
            if (node.Movement.IsJunction())
            {
                GC.KeepAlive(this);
                return false;
            }
            // A node with fewer than two connections has nothing to join.
            if (node.ParentNodeCount + node.BranchNodeCount < 2)
            {
                GC.KeepAlive(this);
                return false;
            }

            // Only the first two route nodes are tested; any further connections are ignored.
            ContainerNode node1 = node.GetRouteNode(0);
            ContainerNode node2 = node.GetRouteNode(1);

            if (node1 != null && node2 != null)
            {
                return IsConnectRouteNode(node1, node2);
            }
            GC.KeepAlive(this);
            return false;
        }
    }

}
