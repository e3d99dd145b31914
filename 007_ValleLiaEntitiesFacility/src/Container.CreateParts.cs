/*
 * Regenerates the facility parts of the container's node graph for nodes whose remake flag is set.
 * CreateParts_Joint prepares flags and sizes on all nodes, builds joints on main nodes, runs edge
 * moves and set-back deletion, adds notch nodes around trimmable nodes and realigns flange pairs
 * at proxy nodes. CreateParts_Route saves single-line mark visibility and aggregates hide areas.
 * It then divides and deletes nodes, merges flexible junction pipes, creates route entities in up
 * to two passes, reconnects duct branch boundaries and clears the work data. Both methods cache
 * one PartsSubSet and look it up again only when a node's PartsSubSetID differs. Both fetch the
 * node list again after steps that can change the graph.
 */
using ValleLia.Databases;
using ValleLia.Tools;
using ValleLia.Entities;
using ValleLia.Entities.FacilityItems;
using ValleLia.Math;
using static ValleLia.Application;
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace ValleLia.Entities.Facility
{
    /// <summary>
    /// 装置コンテナ
    /// </summary>
    public partial class Container : SystemEntity, IMove, IFireCompartmentRoute
    {
        #region パーツクリエイト関数
        /// <summary>
        /// Rebuilds joints and related parts for nodes flagged for remake. First come neighbor
        /// remake flags and size and subset adjustments on every node, then joints on main nodes,
        /// question-path handling, edge moves and set-back deletion. Notch nodes around trimmable
        /// nodes follow, and last come reverse flags, boundary moves, ferrule-to-notch changes and
        /// flange alignment at proxy nodes. Either ID list may be null; when given, an ID is added
        /// only if not already present.
        /// </summary>
        private void CreateParts_Joint(uint layerID, ValleLia.Entities.FacilityItems.Size size, List<uint> questionPartsIDs, List<uint> notFindSizeIDs)
        {
            // With no node graph there is nothing to rebuild, so the method exits before touching
            // the lists.
            if (nodes == null) return;
            PartsSubSet subset = null;
            bool b = false;

            // The list is read once here and fetched again only when the edge-move or set-back
            // step reports that it changed the graph.
            var allNodes = nodes.GetAllNodes();

            foreach (var node0 in allNodes)
            {
                // A trimmable node being remade also affects its neighbors: the parent and first
                // branch are forced to remake as proxy nodes, and the main nodes on either side
                // get their pipe bends remade, so the parts around the trimmed node are rebuilt
                // together.
                if (node0.CreateRemakeFlag() && node0.Movement.CanTrim())
                {
                    this.SetRemakeUnconditionalProxyNode(node0.Parent);
                    this.SetRemakeUnconditionalProxyNode(node0.get_Branch(0));
                    this.SetRemakeUnconditionalPipeBend(node0.GetMainNodeOfParentSide());
                    this.SetRemakeUnconditionalPipeBend(node0.GetMainNodeOfBranchSide());
                }

                // These adjustments run on every node, flagged or not, before any joint is built,
                // so CreateJoint sees the adjusted header size, duct type size and junction subset
                // ID.
                this.SetRemakeSizePolyHeader(node0);
                this.CreateParts_AdjustmentDuctPartsPipeTypeSize(node0);
                this.AdjustmentPartsSubSetIDforJunction(node0);
            }

            // 継手を作る
            foreach (ContainerNode node in allNodes)
            {
                // Only a node that is its own main node builds a joint, so a joint shared by
                // several nodes is created once; nodes marked for reallocation are left out.
                if (node.CreateRemakeFlag() && !node.IsRemakeReallocate() && Object.ReferenceEquals(node.GetMainNode(), node))
                {
                    // The subset is cached across iterations and looked up again only when the
                    // node's PartsSubSetID differs; for nodes with subset IDs 5, 5, 7 there are
                    // two lookups. A failed lookup leaves subset null and the node is skipped.
                    if (subset == null || subset.ID != node.PartsSubSetID)
                    {
                        subset = (FindEntity(node.PartsSubSetID) as PartsSubSet);
                    }

                    if (subset != null)
                    {
                        // CreateJoint returns the entity to report, if any, and sets b through
                        // ref; b is read after the call to decide whether that entity's ID goes to
                        // the size-not-found list.
                        var question = CreateJoint(node, subset, layerID, size, ref b);
                        if (question != null)
                        {
                            // サイズ変換ファイルに見つからなかったパーツID
                            if (notFindSizeIDs != null && b)
                            {
                                if (!notFindSizeIDs.Contains(question.ID))
                                {
                                    notFindSizeIDs.Add(question.ID);
                                }
                            }

                            if (questionPartsIDs != null && question.IsQuestionParts())
                            {
                                if (!questionPartsIDs.Contains(question.ID))
                                {
                                    questionPartsIDs.Add(question.ID);
                                }
                            }
                        }
                    }
                }
            }

            // Runs after all joints exist and receives subset by ref, so the cached subset can
            // change before the following steps use it.
            CreateParts_ToQuestionPath(allNodes, ref subset, questionPartsIDs, notFindSizeIDs);

            // When the edge move reports a change, the node list is fetched again so the later
            // loops see moved or added nodes.
            if (this.CreateParts_EdgeCapeMove(allNodes))
            {
                allNodes = nodes.GetAllNodes();
            }

            // Set-back deletion returns true when it deleted nodes, and the list is fetched again
            // for the same reason.
            if (this.CreateParts_DeleteSetBackOffEntity(allNodes, subset, layerID, size))
            {
                allNodes = nodes.GetAllNodes();
            }


            foreach (ContainerNode node in allNodes)
            {
                // For each trimmable remade node, a notch node is added at the node itself, then
                // the path between its parent-side and branch-side main nodes is searched for the
                // first and last route nodes.
                if (node.CreateRemakeFlag() && node.Movement.CanTrim())
                {
                    if (subset == null || subset.ID != node.PartsSubSetID)
                    {
                        subset = (FindEntity(node.PartsSubSetID) as PartsSubSet);
                    }

                    if (subset != null)
                    {
                        ContainerNode sideNode = node.GetMainNodeOfParentSide();
                        ContainerNode branchNode = node.GetMainNodeOfBranchSide();

                        this.AddNotchNode(node, subset, layerID, size, questionPartsIDs, notFindSizeIDs);

                        var routeToNodes = this.GetNodes_RouteToNodes(node, sideNode, branchNode);

                        if (routeToNodes != null)
                        {
                            int stratRoiteIndex = -1; //開始ノードのインデックス
                            int endRoiteIndex = -1; //終了ノードのインデックス

                            // stratRoiteIndex ends at the first route node on the path and
                            // endRoiteIndex at the last one; both stay -1 if the path has none.
                            for (int i = 0; i < routeToNodes.Count; ++i)
                            {
                                if (routeToNodes[i].IsRoute())
                                {
                                    if (stratRoiteIndex < 0)
                                    {
                                        stratRoiteIndex = i;
                                    }
                                    endRoiteIndex = i;

                                }
                            }

                            // Extra notches are considered only when the first and last route
                            // positions differ and both are above 0. Example: with 6 nodes and
                            // routes at 2 and 3, the node at 1 is checked for the start side (1 >
                            // 0) and the node at 4 for the end side (4 < 5).
                            if (stratRoiteIndex != endRoiteIndex && stratRoiteIndex > 0 && endRoiteIndex > 0)
                            {
                                if (stratRoiteIndex - 1 > 0)
                                {
                                    var entity1 = FindFacilityEntity(routeToNodes[stratRoiteIndex - 1]);

                                    if (entity1 != null)
                                    {
                                        // A notch is added at the first route node, toward the
                                        // path's first node, only when the entity before it has a
                                        // PartsID that is not empty but whose item ID is.
                                        if (!entity1.PartsID.IsEmpty() && entity1.PartsID.IsEmptyItemID())
                                        {
                                            this.AddNotchNode(routeToNodes[stratRoiteIndex],
                                                subset, layerID, size,
                                                routeToNodes[0], null, null, false);

                                        }
                                    }
                                }
                                if (endRoiteIndex + 1 < routeToNodes.Count - 1)
                                {
                                    var entity2 = FindFacilityEntity(routeToNodes[endRoiteIndex + 1]);
                                    if (entity2 != null)
                                    {
                                        // Mirror of the start side: the notch goes at the last
                                        // route node, toward the path's last node at index Count -
                                        // 1.
                                        if (!entity2.PartsID.IsEmpty() && entity2.PartsID.IsEmptyItemID())
                                        {
                                            int etc = routeToNodes.Count - 1;
                                            this.AddNotchNode(routeToNodes[endRoiteIndex],
                                                subset, layerID, size,
                                                routeToNodes[etc], null, null, false);
                                        }
                                    }
                                }
                            }

                        }
                    }
                }
            }

            // Final pass: reverse flags and boundary moves for main nodes that may change parts,
            // ferrule main nodes turned into notch nodes, and flange handling at proxy nodes.
            foreach (ContainerNode node in allNodes)
            {
                if (node.CreateRemakeFlag())
                {
                    if (node.Movement.CanChangeParts())
                    {
                        // A node that cannot turn is still processed when IsInpreMachineNode is
                        // false for it.
                        if (node.Movement.CanTurn() || !this.IsInpreMachineNode(node))
                        {
                            if (Object.ReferenceEquals(node.GetMainNode(), node))
                            {
                                // When the revision reverse check passes, the node's movement is
                                // set to true and its ID is written to the debug log before the
                                // boundary move.
                                if (this.IsRevisionReversFlag(node, null))
                                {
                                    node.Movement.Set(true);
                                    var id0 = node.ID;
                                    var msg4 = "反転フラグを設定ID = ";
                                    Message.Debug("表示_拡張",   msg4 + id0.ToString());
                                }
                                this.MoveNodeByBoundaryModuleNode(node);
                            }
                        }
                    }

                    // Only non-route main nodes have their ferrule changed to a notch node.
                    if (!node.IsRoute() && node.IsMainNode())
                    {
                        this.CreateParts_ChangeFeruleMainNodeToNotchNode(node);
                    }
                }

                // A proxy node is handled when it, its parent or its first branch is being remade,
                // even if the proxy itself is not flagged.
                if (node.Movement.IsProxy())
                {
                    if (node.CreateRemakeFlag()
                        || (node.Parent != null && node.Parent.CreateRemakeFlag())
                        || (node.get_Branch(0) != null && node.get_Branch(0).CreateRemakeFlag()))
                    {
                        // Packing by flange needs the proxy to exist (ID not 0) and at least one
                        // existing neighbor; the subset passed can be null if the lookup fails.
                        if (node.ID != 0 && ((node.Parent != null && node.Parent.ID != 0) || (node.get_Branch(0) != null && node.get_Branch(0).ID != 0)))
                        {

                            if (subset == null || subset.ID != node.PartsSubSetID)
                            {
                                subset = (FindEntity(node.PartsSubSetID) as PartsSubSet);
                            }

                            this.CreateParts_PackingByFlange(node, subset);
                        }
                        var parentNode = node.Parent;
                        var branchNode = node.get_Branch(0);

                        // A proxy without a parent uses its first two branches in the roles of
                        // parent and branch.
                        if (node.Parent == null)
                        {
                            parentNode = branchNode;
                            branchNode = node.get_Branch(1);
                        }

                        if (parentNode != null && branchNode != null)
                        {
                            FacilityEntity parentFacilityEntity = null;
                            // Route nodes are not looked up, so a route on either side leaves its
                            // entity null and the alignment is skipped.
                            if (!parentNode.IsRoute())
                            {
                                parentFacilityEntity = this.FindFacilityEntity(parentNode);
                            }

                            FacilityEntity branchFacilityEntity = null;
                            if (!branchNode.IsRoute())
                            {
                                branchFacilityEntity = this.FindFacilityEntity(branchNode);
                            }

                            // When both neighbors are flanges, branchNode's alignment is rotated
                            // about parentNode's axis until its Y vector matches parentNode's Y
                            // vector. branchAlign holds parentNode's alignment and parentAlign
                            // holds branchNode's.
                            if (parentFacilityEntity != null && parentFacilityEntity.IsFlange()
                                && branchFacilityEntity != null && branchFacilityEntity.IsFlange())
                            {
                                var branchAlign = parentNode.Movement.PartsAlignmentInfo;
                                var parentAlign = branchNode.Movement.PartsAlignmentInfo;

                                var vy = parentAlign.YVector;
                                // cosx is the angle Point.Angle gives between the two Y vectors;
                                // Vector and Normal are both rotated so the alignment frame turns
                                // as a whole.
                                var cosx = Point.Angle(branchAlign.YVector, vy);

                                var matInv = Matrix.RotationV(branchAlign.Vector, cosx);

                                parentAlign.Vector *= matInv;
                                parentAlign.Normal *= matInv;

                                var vy2 = parentAlign.YVector;
                                var v2 = branchAlign.YVector;

                                // If the rotated Y vector still differs in direction, the result
                                // is rotated back past the start so the net rotation is the
                                // negated angle.
                                if (!v2.IsSameDirection(vy2))
                                {
                                    // Rotating by -2 times the angle after the first rotation
                                    // gives a net of minus the angle; for 30 degrees, +30 then -60
                                    // ends 30 degrees the other way from the start.
                                    matInv = Matrix.RotationV(branchAlign.Vector, -2 * cosx);

                                    parentAlign.Vector *= matInv;
                                    parentAlign.Normal *= matInv;
                                }

                                // The result goes both to the branch node's movement and to its
                                // entity, so the two hold the same alignment.
                                branchNode.Movement.Set(parentAlign);
                                branchFacilityEntity.PartsAlignmentInfo = parentAlign;
                            }

                        }
                    }
                }
            }

            // Keeps this instance reachable until the method has finished.
            GC.KeepAlive(this);
        }
        /// <summary>
        /// Passes null for both ID lists, so route creation runs without collecting size-not-found
        /// or question part IDs.
        /// </summary>
        private void CreateParts_Route(uint layerID, ValleLia.Entities.FacilityItems.Size size, [MarshalAs(UnmanagedType.U1)] bool workFlagClear, [MarshalAs(UnmanagedType.U1)] bool ductParameterClear,
            ref bool inversionRoute)
        {
            CreateParts_Route(layerID, size, workFlagClear, ductParameterClear, ref inversionRoute, null, null);
        }

        /// <summary>
        /// Creates route entities for remade nodes and finishes the remake: hide areas, division
        /// into constant lengths, deletion of trimmable nodes, merging of flexible junction pipes,
        /// route creation, duct branch reconnection and cleanup. inversionRoute is set when a
        /// created pipe that is not weld-connected, a duct or an ElRack reports an inversion route.
        /// </summary>
        private void CreateParts_Route(uint layerID, ValleLia.Entities.FacilityItems.Size size, [MarshalAs(UnmanagedType.U1)] bool workFlagClear, [MarshalAs(UnmanagedType.U1)] bool ductParameterClear,
            ref bool inversionRoute,
            List<uint> questionPartsIDs, List<uint> notFindSizeIDs)
        {

            // Cleared first so the caller gets false even when there is no node graph.
            inversionRoute = false;

            if (nodes != null)
            {


                PartsSubSet subset = null;
                bool b = false;
                bool typeSizeNotFind = false;
                bool flexibleTypeSizeNotFind = false;

                var allNodes = GetAllNodes();
                foreach (ContainerNode node in allNodes)
                {
                    // Before any node changes, the mark-hide state of each single line of each
                    // live node is stored in keepMarkHideDic, created on first use;
                    // RemakeSingleLine reads it back near the end.
                    if (!node.IsNone() && !node.IsOnRemakeDelete())
                    {
                        for (int index = 0; index < node.SingleIDCount; ++index)
                        {
                            if (this.keepMarkHideDic == null) keepMarkHideDic = new Dictionary<uint, List<uint>>();
                            this.KeepSingleLineMarkHide(FindEntity(node.get_SingleID(index)) as SingleLine);
                        }
                    }
                }

                this.CreateParts_Route_HideArea(allNodes);

                foreach (ContainerNode node in allNodes)
                {
                    // Operator precedence groups this as (remade, not trimmable, main node) OR
                    // (remake-move junction), so a moving junction is divided even without the
                    // first three conditions.
                    if (node.CreateRemakeFlag() && !node.Movement.CanTrim() && node.IsMainNode() || node.IsRemakeMove() && node.Movement.IsJunction())
                    {
                        if (subset == null || subset.ID != node.PartsSubSetID)
                        {
                            subset = (FindEntity(node.PartsSubSetID) as PartsSubSet);
                        }

                        if (subset != null)
                        {
                            this.AutomaticDivisionToConstantLength(node, subset, layerID, size);
                        }
                    }
                }

                // Division into constant lengths can change the graph, so the list is fetched
                // again before trimmable nodes are deleted.
                allNodes = GetAllNodes();
                foreach (ContainerNode node in allNodes)
                {
                    if (node.CreateRemakeFlag() && node.Movement.CanTrim())
                    {
                        if (subset == null || subset.ID != node.PartsSubSetID)
                        {
                            subset = (FindEntity(node.PartsSubSetID) as PartsSubSet);
                        }

                        if (subset != null)
                        {
                            this.DeleteNode(node, subset, layerID, size);
                        }
                    }
                }

                // ジャンクションフリー配管のルード状態修正
                foreach (ContainerNode node in allNodes)
                {

                    // A turnable, part-changeable main node with exactly two connections is
                    // checked here; when both neighbors are shape-flexible and neither is
                    // neck-chained, they are joined through ConnectNode if IsConnectRouteNode
                    // allows it.
                    if (node.CreateRemakeFlag() && !node.Movement.CanTrim() && node.IsMainNode() && !node.IsSeparate()
                        && node.Movement.CanChangeParts()
                        && node.Movement.CanTurn()
                        && node.NodeCount == 2)
                    {
                        ContainerNode parentNode = node.get_Node(0);
                        ContainerNode branchNode = node.get_Node(1);
                        if (parentNode.Movement.IsShapeFlexible() && branchNode.Movement.IsShapeFlexible())
                        {
                            PartsID chainedItem = null;
                            // The same chainedItem variable is passed to both checks, and the
                            // second call runs only when the first returned null.
                            if (this.GetNeckChainedItem(parentNode, ref chainedItem) == null && this.GetNeckChainedItem(branchNode, ref chainedItem) == null)
                            {
                                if (this.IsConnectRouteNode(parentNode, branchNode, true, true) && this.ConnectNode(node, parentNode, branchNode))
                                {
                                    // After merging, the joints are rebuilt on both sides of the
                                    // merged node using the merged node's subset. Without one,
                                    // CreateJoint looks up each joint's own subset.
                                    if (subset == null || subset.ID != node.PartsSubSetID)
                                    {
                                        subset = (FindEntity(node.PartsSubSetID) as PartsSubSet);
                                    }
                                    var question0 = CreateJoint(branchNode.GetMainNodeOfParentSide(), subset, layerID, size, ref b);
                                    var question1 = CreateJoint(branchNode.GetMainNodeOfBranchSide(), subset, layerID, size, ref b);
                                }
                            }
                            continue;
                        }
                    }
                }

                // Bend radii are set on the nodes before any route entity is created below.
                this.CreateParts_SetBendRadius(allNodes);

                var nodeRouteList = new List<ContainerNode>();

                var nodeRouteList_Imp = new List<ContainerNode>();

                // Routes to create are ordered with new ones (ID 0) first and existing ones after;
                // [existing A, new B, existing C] becomes [B, A, C].
                foreach (ContainerNode node in allNodes)
                {
                    if (node.CreateRemakeFlag() && node.Movement.IsRoute())
                    {
                        if (node.ID == 0)
                        {
                            // 未作成
                            nodeRouteList.Add(node);
                        }
                        else
                        {
                            // 作成済み
                            nodeRouteList_Imp.Add(node);
                        }
                    }
                }

                nodeRouteList.AddRange(nodeRouteList_Imp);



                var ductList = new List<ContainerNode>();


                // Up to two passes. After each pass the list is rebuilt from remade route nodes in
                // allNodes that were not in that pass's list. Routes that became eligible during
                // creation are thus handled in the second pass, and an empty list ends the loop
                // early.
                for (int i = 0; i < 2; i++)
                {
                    // 短管ルートの作成 ２回作成

                    if (nodeRouteList == null || nodeRouteList.Count == 0) break;


                    foreach (ContainerNode node in nodeRouteList)
                    {
                        if (subset == null || subset.ID != node.PartsSubSetID)
                        {
                            subset = (FindEntity(node.PartsSubSetID) as PartsSubSet);
                        }

                        if (subset != null)
                        {
                            if (node.Movement is MvRoute)
                            {
                                // 単管ルートの作成
                                var fe = this.CreateMvRoute(node, subset, this.CommonAttribute, ref typeSizeNotFind);

                                if (fe != null)
                                {
                                    if (notFindSizeIDs != null)
                                    {
                                        // An entity is listed as size-not-found when CreateMvRoute
                                        // raised typeSizeNotFind or the entity is a question part.
                                        if (typeSizeNotFind || fe.IsQuestionParts())
                                        {
                                            if (!notFindSizeIDs.Contains(fe.ID))
                                            {
                                                notFindSizeIDs.Add(fe.ID);
                                            }
                                        }
                                    }
                                    if (questionPartsIDs != null && fe.IsQuestionParts())
                                    {
                                        if (!questionPartsIDs.Contains(fe.ID))
                                        {
                                            questionPartsIDs.Add(fe.ID);
                                        }
                                    }


                                    // 反転ルート判定
                                    if (!inversionRoute)
                                    {
                                        var pipe = fe as Pipe;
                                        if (pipe != null && pipe.IsInversionRoute(true) && !pipe.IsWeldConnect())
                                        {
                                            inversionRoute = true;
                                        }
                                        else
                                        {
                                            var duct = fe as Duct;
                                            if (duct != null && duct.IsInversionRoute(true))
                                            {
                                                inversionRoute = true;
                                            }
                                            else
                                            {
                                                var elr = fe as ElRack;
                                                if (elr != null && elr.IsInversionRoute(true))
                                                {
                                                    inversionRoute = true;
                                                }
                                            }
                                        }
                                    }


                                    // Rectangular metal and circular ducts that are not display
                                    // primitives are kept for the branch-boundary check after both
                                    // passes.
                                    if (fe.IsDuct())
                                    {
                                        if (!fe.IsDisplayPrimitive())
                                        {
                                            var partsID = fe.PartsID;

                                            if (partsID.IsRectMetalDuct() || partsID.IsCircleDuct())
                                            {
                                                ductList.Add(node);
                                            }
                                        }
                                    }
                                }

                            }
                            else if (node.Movement is MvFlexibleRoute)
                            {
                                // フレキシブル短管ルートの作成
                                var fe = this.CreateMvFlexibleRoute(node, subset, this.CommonAttribute, ref flexibleTypeSizeNotFind);

                                if (fe != null)
                                {
                                    // Flexible routes use their own not-found flag and are neither
                                    // checked for inversion nor added to the duct list.
                                    if (notFindSizeIDs != null)
                                    {
                                        if (flexibleTypeSizeNotFind || fe.IsQuestionParts())
                                        {
                                            if (!notFindSizeIDs.Contains(fe.ID))
                                            {
                                                notFindSizeIDs.Add(fe.ID);
                                            }
                                        }
                                    }
                                    if (questionPartsIDs != null && fe.IsQuestionParts())
                                    {
                                        if (!questionPartsIDs.Contains(fe.ID))
                                        {
                                            questionPartsIDs.Add(fe.ID);
                                        }
                                    }
                                }
                            }
                        }
                    }

                    nodeRouteList_Imp.Clear();

                    foreach (ContainerNode node in allNodes)
                    {
                        if (node.CreateRemakeFlag() && node.Movement.IsRoute() && !nodeRouteList.Contains(node))
                        {
                            nodeRouteList_Imp.Add(node);
                        }
                    }

                    nodeRouteList.Clear();
                    nodeRouteList.AddRange(nodeRouteList_Imp);
                }


                int ductIndex = 0;
                int checkNodeIndex = 0;

                if (0 < ductList.Count)
                {
                    // 枝管境界継手作れてないためダクト作成時点で、枝管境界チェック
                    while (ductIndex < ductList.Count)
                    {
                        var nodeInspectionTarget = ductList[ductIndex];

                        // When the parent branching node has not been created (ID 0), the node on
                        // its far side is found; if that node is a route that can connect to this
                        // duct, ConnectNode joins the two through the parent.
                        if (nodeInspectionTarget.Parent != null)
                        {
                            // ツリーで管理されている親側
                            if (nodeInspectionTarget.Parent.ID == 0)
                            {
                                var checkNode = nodeInspectionTarget.Parent.GetNodeToBranchingNodeOfOtherNodeSide(nodeInspectionTarget);

                                if (checkNode != null && checkNode.IsRoute() && IsConnectRouteNode(nodeInspectionTarget, checkNode))
                                {
                                    this.ConnectNode(nodeInspectionTarget.Parent, nodeInspectionTarget, checkNode);
                                }
                            }
                        }
                        // The same check runs for each branching node on the branch side, from
                        // index 0 to BranchNodeCount - 1.
                        if (nodeInspectionTarget.Branches != null)
                        {
                            if (nodeInspectionTarget.BranchNodeCount > 0)
                            {
                                // ツリーで管理されている枝側
                                checkNodeIndex = 0;

                                while (checkNodeIndex < nodeInspectionTarget.BranchNodeCount)
                                {
                                    if (nodeInspectionTarget.Branches[checkNodeIndex].ID == 0)
                                    {
                                        var checkNode = nodeInspectionTarget.Branches[checkNodeIndex].GetNodeToBranchingNodeOfOtherNodeSide(nodeInspectionTarget);

                                        if (checkNode != null && checkNode.IsRoute() && IsConnectRouteNode(nodeInspectionTarget, checkNode))
                                        {
                                            this.ConnectNode(nodeInspectionTarget.Branches[checkNodeIndex], nodeInspectionTarget, checkNode);
                                        }
                                    }
                                    checkNodeIndex++;
                                }
                            }
                        }

                        ductIndex++;
                    }
                }

                // 螺旋ダクトのフル施工を一時クリアする。
                this.CreatePartsClearSpiralDuctFabricate(allNodes);

                // 嵩上げ管のクリア
                this.CreateParts_ClearFakedLengthAndAttributeUnificationBendRoute(allNodes);

                // Hide viewport IDs are set for non-route main nodes first, then in a second loop
                // for the other non-route nodes.
                foreach (ContainerNode node in allNodes)
                {
                    if (node.CreateRemakeFlag() && !node.Movement.IsRoute())
                    {
                        if (node.IsMainNode())
                        {
                            this.CreateJoint_SetEntityDataHideViewportIDs(null, node);
                        }
                    }
                }
                foreach (ContainerNode node in allNodes)
                {
                    if (node.CreateRemakeFlag() && !node.Movement.IsRoute())
                    {
                        if (!node.IsMainNode())
                        {
                            this.CreateJoint_SetEntityDataHideViewportIDs(null, node);
                        }
                    }
                }

                // Single lines are rebuilt with the mark-hide state saved at the start of the
                // method.
                this.RemakeSingleLine(allNodes, keepMarkHideDic);

                this.ReplaceEditModuleBaseEntity(allNodes);

                // 再生成用のデータのクリア
                this.ClearWorkData(allNodes, workFlagClear, ductParameterClear);


                // フラット配管に基台名を付与する処理
                this.SetFlatRouteBaseFloorName(allNodes);

                this.DebugSingleLine();
            }

        }



        /// <summary>
        /// For each remade route node not yet handled, takes its parallel nodes, trims them to the
        /// span between the first and last remade route nodes, and passes that span to
        /// AggregateHideAreas. The whole group is marked as handled before trimming, so each
        /// parallel group is processed once.
        /// </summary>
        private void CreateParts_Route_HideArea(ContainerNodeCollection allNodes)
        {
            ContainerNodeCollection markedNode = new ContainerNodeCollection();
            foreach (ContainerNode node in allNodes)
            {
                if (node.Movement.IsRoute() && node.CreateRemakeFlag())
                {
                    if (markedNode.Contains(node))
                    {
                        continue;
                    }
                    var parallelNodes = node.GetParallel();
                    if (parallelNodes != null && parallelNodes.Count > 0)
                    {
                        markedNode.Add(parallelNodes);
                        // Each of the two passes cuts everything after the last remade route and
                        // then reverses, so the second reversal restores the order. With * marking
                        // remade routes, [R1, R2*, J, R3*, R4] becomes [R3*, J, R2*, R1] after
                        // pass one and [R2*, J, R3*] after pass two.
                        for (int cnt = 0; cnt < 2; cnt++)
                        {
                            int removeIndex = -1;

                            for (int index = 0; index < parallelNodes.Count; ++index)
                            {
                                if (!parallelNodes[index].Movement.IsRoute())
                                {
                                    continue;
                                }
                                if (parallelNodes[index].CreateRemakeFlag())
                                {
                                    removeIndex = index + 1;
                                }
                            }

                            // removeIndex stays -1 when no remade route is found, and equals Count
                            // when the last entry is one; in both cases nothing is removed.
                            while (removeIndex < parallelNodes.Count && removeIndex > -1)
                            {
                                parallelNodes.RemoveAt(removeIndex);
                            }

                            parallelNodes.Reverse();
                        }

                        for (int index = 0; index < parallelNodes.Count; ++index)
                        {
                            if (!parallelNodes[index].Movement.IsRoute())
                            {
                                continue;
                            }
                            FacilityEntity ent1 = this.FindFacilityEntity(parallelNodes[index]);

                            if (ent1 != null)
                            {
                                // ベクトルの方向が違うものは
                                var v = parallelNodes[index].Movement.Vector;
                                var vt = ent1.Vector;

                                // A route whose entity vector has a negative component along its
                                // movement vector ends the whole method, so this group and any
                                // later groups get no aggregated hide areas.
                                if (vt.ComponentsOfVector(v) < 0.0)
                                {
                                    GC.KeepAlive(this);
                                    return;
                                }
                            }
                        }

                        this.AggregateHideAreas(parallelNodes);
                    }
                }
            }
            GC.KeepAlive(this);
        }


        /// <summary>
        /// ルート作成時、後退エリア内のコンテナ削除関数です。
        /// </summary>
        /// <param name="allNodes">容器ノードリスト</param>
        /// <param name="subset">パーツサブセットのポインタ</param>
        /// <param name="layerID">レイヤID</param>
        /// <param name="size">サイズ</param>
        /// <returns>作成済みかどうか</returns>
        [return: MarshalAs(UnmanagedType.U1)]
        private bool CreateParts_DeleteSetBackOffEntity(List<ContainerNode> allNodes, PartsSubSet subset, uint layerID, ValleLia.Entities.FacilityItems.Size size)
        {
            // createed only receives CreateJoint's ref output; the value returned is deleted.
            bool createed = false;
            FacilityEntity fe = null;

            ContainerNode subNode = null;
            bool deleted = false;
            if (allNodes != null && allNodes.Count > 0)
            {
                foreach (ContainerNode node in allNodes)
                {
                    // Only remade route nodes with at least one connection are checked. The
                    // parent-side main node is tried first, and the branch-side main node only
                    // when the first is not a set-back-off entity in the current viewport.
                    if (node.CreateRemakeFlag() && node.Movement.IsRoute() && node.ParentNodeCount + node.BranchNodeCount > 0)
                    {
                        var mainNode = node.GetMainNodeOfParentSide();
                        fe = this.FindFacilityEntity(mainNode);
                        var isSetBackOpption = this.IsSetBackOffEntity(mainNode, this.CurrentViewport, ref fe);

                        if (isSetBackOpption == false)
                        {
                            mainNode = node.GetMainNodeOfBranchSide();
                            fe = this.FindFacilityEntity(mainNode);
                            var isSetBackOpption2 = this.IsSetBackOffEntity(mainNode, this.CurrentViewport, ref fe);

                            if (isSetBackOpption2 == false)
                            {
                                continue;
                            }
                        }

                        List<ContainerNode> nodesToRoute = null;
                        bool settingFlag = false;
                        // Each connection of the main node is followed to a route node, and the
                        // path is reversed before nodesToRoute[0] goes to SetBackNode. The first
                        // path for which SetBackNode returns a point that is not IsNear ends the
                        // search.
                        for (int index = 0; index < (mainNode.ParentNodeCount + mainNode.BranchNodeCount); ++index)
                        {
                            nodesToRoute = mainNode.GetNodesToRouteNode(index);
                            if (nodesToRoute != null && nodesToRoute.Count > 1)
                            {
                                nodesToRoute.Reverse();
                                subNode = null;
                                var pt2 = this.SetBackNode(nodesToRoute[0], mainNode, ref subNode, false, false, false, this.CurrentViewport);

                                if (!pt2.IsNear())
                                {
                                    settingFlag = true;
                                    break;
                                }
                            }

                        }

                        // The main node beyond nodesToRoute[0], seen from nodesToRoute[1], is the
                        // candidate. With exactly one connection nothing happens; otherwise the
                        // path's single lines are deleted, DeleteNode runs and a joint is created
                        // at that node.
                        if (settingFlag)
                        {
                            subNode = nodesToRoute[0].GetNodeToBranchingNodeOfOtherNodeSide(nodesToRoute[1]);
                            if (subNode == null)
                            {
                                continue;
                            }
                            subNode = subNode.GetMainNode();

                            var checkSetbackNode = subNode;
                            if (checkSetbackNode.ParentNodeCount + checkSetbackNode.BranchNodeCount != 1)
                            {
                                this.DeleteSingleLine(nodesToRoute, true);
                                this.DeleteNode(subNode, mainNode, nodesToRoute[0]);
                                this.CreateJoint(subNode, subset, layerID, size, ref createed);
                                deleted = true;
                            }
                        }
                    }
                }
            }

            // True when at least one deletion happened, which makes CreateParts_Joint fetch its
            // node list again.
            return deleted;
        }


        #endregion

        /// <summary>
        /// ベンドルート形状上流指定の嵩上げ管と、連結中の属性を初期化
        /// </summary>
        /// <param name="allNodes">アクセサブルノード</param>
        private void CreateParts_ClearFakedLengthAndAttributeUnificationBendRoute(ContainerNodeCollection allNodes)
        {
            // Clears faked lengths on bend route chains and unifies their bend route parameters
            // and module; empty or null input returns at once.
            if (allNodes == null || allNodes.Count <= 0)
            {
                GC.KeepAlive(this);
                return;
            }

            // nodeEnts is replaced for each starting node, and processedNodes holds the chains
            // already handled so nodes of the same chain are not processed twice.
            DbEntities nodeEnts = null;
            ContainerNodeCollection processedNodes = new ContainerNodeCollection();
            foreach (ContainerNode node in allNodes)
            {
                // A chain starts from a node marked to clear its faked length, or from a remade
                // route node.
                if (!(node.IsOnClearFakedLength() || (node.IsRoute() && node.CreateRemakeFlag())))
                {
                    continue;
                }

                if (processedNodes.Contains(node))
                {
                    continue;
                }

                // GetNodes_BendNode gives the chain of routes and fittings around the node; the
                // loop below narrows it to the run containing the node, splitting at fittings that
                // are not pipe bend parts.
                List<ContainerNode> nodeList = node.GetNodes_BendNode();

                if (nodeList == null || nodeList.Count <= 0)
                {
                    continue;
                }
                bool checkClear = false;
                for (int cnt = 0; cnt < nodeList.Count; cnt++)
                {
                    if (nodeList[cnt].IsRoute())
                    {
                        if (nodeList[cnt].IsOnClearFakedLength())
                        {
                            checkClear = true;
                        }
                    }
                    else
                    {
                        // At such a fitting the entries up to and including it are taken off the
                        // list; if that run without the fitting contains the node, it becomes the
                        // chain, otherwise scanning restarts on the rest. Example: for [R1, B1,
                        // R2, F, R3, B2, R4] and node R3, the run [R1, B1, R2] lacks R3, so the
                        // chain becomes [R3, B2, R4].
                        if (!IsPipeBendParts(nodeList[cnt]))
                        {
                            List<ContainerNode> copyNodes = new List<ContainerNode>();
                            for (int innerCnt = 0; innerCnt < (cnt + 1) && nodeList.Count > 0; innerCnt++)
                            {
                                copyNodes.Add(nodeList[0]);
                                nodeList.RemoveAt(0);
                            }

                            if (copyNodes.Count > 1)
                            {
                                copyNodes.RemoveAt(copyNodes.Count - 1);
                                if (copyNodes.Contains(node))
                                {
                                    nodeList = copyNodes;
                                    break;
                                }
                            }

                            // -1 becomes 0 after the loop increment, restarting at the new first
                            // entry; checkClear restarts with it, so it reflects only the current
                            // run.
                            cnt = -1;
                            checkClear = false;
                        }
                    }
                }
                nodeEnts = new DbEntities();
                // Faked lengths are cleared only when a route in the chain carried the clear flag;
                // each created route pipe is cleared and collected.
                if (checkClear && nodeList.Count > 0)
                {
                    foreach (ContainerNode innerNode in nodeList)
                    {
                        if (innerNode.Movement.IsRoute())
                        {
                            if (innerNode.ID == 0)
                            {
                                continue;
                            }

                            Pipe pipe = base.FindEntity(innerNode.ID) as Pipe;

                            if (pipe != null)
                            {
                                nodeEnts.Add(pipe);
                                pipe.ClearFakedLength();
                            }
                        }
                    }
                }

                // Attribute unification needs a remade starting node and more than two chain
                // entries, such as route, bend, route.
                if (node.CreateRemakeFlag() && nodeList.Count > 2)
                {
                    // If no pipes were collected above, the chain's entities are gathered here
                    // instead.
                    if (nodeEnts.Count == 0)
                    {
                        this.GetNodesEntities(nodeList, ref nodeEnts);
                    }

                    SettingsProvider attPMSet = null;
                    Pipe pipeInNode = null;
                    // The parameters come from the first route node holding
                    // WorkBendRouteParameter, with its Pipe as the reference pipe. If either is
                    // missing, each pipe's parameters are read into a new SettingsProvider, used
                    // only when it ends up non-empty, and the first pipe becomes the reference if
                    // none was found.
                    foreach (ContainerNode innerNode in nodeList)
                    {
                        if (innerNode.IsRoute() && innerNode.WorkBendRouteParameter != null)
                        {
                            attPMSet = innerNode.WorkBendRouteParameter;
                            pipeInNode = (this.FindFacilityEntity(innerNode) as Pipe);
                            break;
                        }
                    }

                    if (attPMSet == null || pipeInNode == null)
                    {
                        SettingsProvider settProv = new SettingsProvider();
                        foreach (DbEntity innerEnt in nodeEnts.Values)
                        {
                            var innerPipe = innerEnt as Pipe;
                            if (innerPipe != null)
                            {
                                innerPipe.GetBendRouteParameter(settProv);

                                if (pipeInNode == null)
                                {
                                    pipeInNode = innerPipe;
                                }
                            }
                        }

                        if (settProv.Count > 0)
                        {
                            attPMSet = settProv;
                        }
                    }

                    // The chosen parameters are written to each pipe of the chain.
                    if (attPMSet != null)
                    {
                        foreach (DbEntity innerEnt in nodeEnts.Values)
                        {
                            var innerPipe = innerEnt as Pipe;
                            if (innerPipe != null)
                            {
                                innerPipe.SetBendRouteParameter(attPMSet);
                            }
                        }
                    }

                    // The reference pipe takes the ModuleID and EditingModule of the first entity
                    // with a non-zero ModuleID before the chain's attributes are unified to it.
                    if (pipeInNode != null)
                    {
                        foreach (DbEntity innerEnt in nodeEnts.Values)
                        {
                            if (innerEnt.ModuleID != 0)
                            {
                                pipeInNode.ModuleID = innerEnt.ModuleID;
                                pipeInNode.EditingModule = innerEnt.EditingModule;
                                break;
                            }
                        }

                        this.AttributeUnificationBendRouteNodes(nodeList, pipeInNode);
                    }
                }

                // The whole chain is marked as processed, so its other nodes are skipped when the
                // outer loop reaches them.
                processedNodes.Add(nodeList);
            }
            GC.KeepAlive(this);
        }
    }
}
