/*
 * Rebuilds the route graph around a selection of container nodes after the selection has been
 * shifted by adjust_vector. Each boundary node of the SelectionNodes group is sorted into a
 * handling path, and its connecting route nodes are regenerated through ReplaceRoutePoint or
 * ReplaceOrignPoint_List; the nodes this produces are then reversed and trimmed. The group's
 * Selection, Boundary and Drop sets are shared state that every pass reads and changes. The
 * lineNodes list grows as passes run, so later passes see the nodes that earlier passes produced.
 * When reversionFlag is set, a correction pass may move the whole selection back, and the method
 * returns the second pass's correction.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace ValleLia.Entities.Facility
{
    /// <summary>
    /// 空間クラスです。
    /// </summary>
    public partial class Container : SystemEntity, IMove, IFireCompartmentRoute
    {
        /// <summary>
        /// 設備編集室内経路図形をSelectionGroupsから描き換えます。
        /// </summary>
        /// <param name="group">描き換えの設定です。</param>
        private ValleLia.Math.Point ReplaceSelectionGroups(SelectionNodes group, ValleLia.Math.Point adjust_vector, ValleLia.Drawing.Viewport viewport, bool reversionFlag, bool slopeFlag, bool separateFlag, double angle, bool lockedFlange ,bool planMode, bool addVerticalRoute)
        {
            // The fifth argument of ReplaceOrignPoint_List in the boundary re-replacement loops.
            // It is recomputed before each of those calls; the same argument slot receives
            // valueMove and turnFlag elsewhere.
            bool separateBoundaryRouteNode;
            ContainerNode containearNode;
            // True unless angle is near 0. The value is passed to every ReplaceOrignPoint_List
            // call and is the starting value of deleteDistance in each trimming pass. For example,
            // angle 45 gives true; angle 0 gives false, which enables the extra passes that run
            // only for that case.
            bool collectionChangeFlag = true;
            if (Math.Angle.IsNear(angle, 0.0))
            {
                collectionChangeFlag = false;
            }
            // Stays Math.Point.Empty and is returned as such unless the second correction pass
            // finds a non-near move. In that case it takes that move.
            Math.Point movePoint = Math.Point.Empty;
            // Set to planMode, then forced to false when angle is near 90. For example, planMode
            // true with angle 90 gives false, while planMode true with angle 0 gives true. Only
            // when it is true does IsSingleDisp get to skip nodes or force deleteDistance on.
            bool calcBoundary = planMode;
            if (Math.Angle.IsNear(angle, 90))
            {
                calcBoundary = false;
            }

            // Collects every node returned by ReplaceOrignPoint_List. Later passes regenerate,
            // reverse, trim and ElDeleteNode these nodes, and the list keeps growing as those
            // passes add their own results.
            List<ContainerNode> lineNodes = new List<ContainerNode>();
            // Boundary nodes first handled by ReplaceRoutePoint. Each later re-replacement pass
            // calls ReplaceRoutePoint again for these nodes instead of ReplaceOrignPoint_List.
            List<ContainerNode> routePointNodes = new List<ContainerNode>();
            // Nodes to regenerate with an empty PointArray after the boundary pass. Membership
            // also excludes a boundary node from the BendRadius reset and from the correction
            // search.
            List<ContainerNode> reshapeNodes = new List<ContainerNode>();
            // Filled per boundary node by GetShapeFlexibleBendNode, with changeNodes[k] paired
            // with changeBoundaryNodes[k]. Further down, changeNodes is reset and reused to
            // collect the results of the re-replacement passes.
            List<ContainerNode> changeNodes = new List<ContainerNode>();
            List<ContainerNode> changeBoundaryNodes = new List<ContainerNode>();
            
            // Receives the nodes two steps beyond each route node that DeleteNode removes, with
            // duplicates skipped. At the end it is handed to both AddVerticalRoute and
            // DeleteNodes.
            ContainerNodeCollection deleteNodes = new ContainerNodeCollection();
            // Filled only when some boundary node is tilted. Box nodes that get regenerated are
            // taken back out of it, and the rest is passed to
            // ReplaceSelectionGroups_AddVerticalRoute.
            ContainerNodeCollection addNodes = new ContainerNodeCollection();
            // Boundary nodes that the main boundary pass neither regenerated, sent to
            // ReplaceRoutePoint, nor consumed by the separate path. They get their own later pass,
            // and the re-replacement loops skip them.
            ContainerNodeCollection routeNodeCollection = new ContainerNodeCollection(); 

            // Declared once and passed by ref to AddSelectionsNode only in the boundary pass. This
            // method never sets it back to false, so each call starts from whatever value the
            // previous call left.
            bool selectionAdded = false;
            // Stays true only if every selected, connected route node has a lone terminal with ID
            // 0 on its parent or first branch side, and IsDisplayPrimitive is false for it. It
            // then steers JunctionConnectPartsMove and the choice of target node in the correction
            // search.
            bool normalShape = true;
            for (int i = 0; i < group.SelectionCount; i++)
            {
                containearNode = group.get_Selection(i);
                // Only route nodes with at least one parent or branch link are checked. Isolated
                // route nodes leave normalShape unchanged.
                if (containearNode.IsRoute() == true && containearNode.ParentNodeCount + containearNode.BranchNodeCount != 0)
                {
                    // Both Parent and the first branch must exist, or the method throws. The
                    // message lists the parent's shape type (empty when there is no parent), a
                    // comma, then each branch's shape type separated by commas, and ends with ")".
                    // For example, no parent plus branches null and "T" gives "(,,T)".
                    if (containearNode.Parent == null || containearNode.get_Branch(0) == null)
                    {
                        string exceptionMessage = string.Empty;
                        if (containearNode.Parent != null)
                        {
                            exceptionMessage = containearNode.Parent.Movement.ShapeType;
                        }
                        exceptionMessage += ",";
                        for (int j = 0; j < containearNode.BranchNodeCount; j++)
                        {
                            if (containearNode.get_Branch(j) != null)
                            {
                                exceptionMessage += containearNode.get_Branch(j).Movement.ShapeType;
                            }
                            if (j != containearNode.BranchNodeCount - 1)
                            {
                                exceptionMessage += ",";
                            }
                        }
                        exceptionMessage += ")";
                        throw new Exception("[ReplaceSelectionGroups]接続情報を取得できません。(" + exceptionMessage);
                    }

                    ContainerNode parent = containearNode.Parent;
                    ContainerNode branch = containearNode.get_Branch(0);
                    // The && operators bind tighter than ||, so this reads as (parent is a lone
                    // terminal with ID 0) or (branch is a lone terminal with ID 0). Example: a
                    // parent with one link and ID 0 passes, and IsDisplayPrimitive decides. A
                    // parent with ID 5 and a branch with two links set normalShape to false.
                    if (parent.ParentNodeCount + parent.BranchNodeCount == 1 && parent.ID == 0u || branch.ParentNodeCount + branch.BranchNodeCount == 1 && branch.ID == 0u)
                    {
                        if (this.IsDisplayPrimitive(containearNode) == true)
                        {
                            normalShape = false;
                        }
                    }
                    else
                    {
                        normalShape = false;
                    }
                }
            }

            // Runs only after the scan above, because the scan's normalShape result is passed in
            // together with the original adjust_vector.
            this.JunctionConnectPartsMove(group, adjust_vector, normalShape);

            bool remakeFlag = false;

            // EdgeCapeMove runs for every boundary node. The tilt test stops being evaluated once
            // one node has reported IsTilt_AroundRouteNode, but the remaining nodes are still
            // moved.
            foreach (ContainerNode item3 in group.Boundary)
            {
                this.EdgeCapeMove(item3);
                if (remakeFlag == false)
                {
                    if (item3.IsTilt_AroundRouteNode() == true)
                    {
                        remakeFlag = true;
                    }
                }
            }
            // Because of the else-if, a non-route node whose parts cannot change is added only
            // when addVerticalRoute is true, and then even if it is selected or on the boundary.
            // Every other node is added only when it is outside both the selection and the
            // boundary.
            if (remakeFlag == true)
            {
                foreach (ContainerNode currentNode in this.GetAllNodes())
                {
                    if (currentNode.IsRoute() == false && currentNode.Movement.CanChangeParts() == false)
                    {
                        if (addVerticalRoute == true)
                        {
                            addNodes.Add(currentNode);
                        }
                    }
                    else if (!group.ContainsSelection(currentNode) && !group.ContainsBoundary(currentNode))
                    {
                        addNodes.Add(currentNode);
                    }
                }
            }

            // First correction pass. Only poly header parts with IsOnRemakeMove are considered,
            // and only when adjust_vector is not near zero. The search starts from an explicit
            // zero vector and keeps the longest InversionRoute result; for example, results of
            // length 5 and 12 leave the 12 one.
            if (reversionFlag == true)
            {
                ValleLia.Math.Point reversedMove = new Math.Point(0, 0, 0);
                foreach (ContainerNode item2 in group.Boundary)
                {
                    if (this.IsPolyHeaderParts(item2))
                    {
                        if (item2.IsOnRemakeMove() == true)
                        {
                            if (!adjust_vector.IsNear())
                            {
                                ValleLia.Math.Point unitVector = adjust_vector.UnitVector();
                                ValleLia.Math.Point destPoint = this.InversionRoute(item2, unitVector, viewport);
                                if (reversedMove.Length() < destPoint.Length())
                                {
                                    if (ValleLia.Application.Debug)
                                    {
                                        Application.Message.Debug("禁則強制ON", "ポリ管ヘッダー　" + "node->ID(" + item2.ID + ") sa = " + destPoint.ToString());
                                    }
                                    reversedMove = destPoint;
                                }
                            }
                        }
                    }
                }

                // Applies the correction by moving every selected node and the junction parts,
                // then re-running EdgeCapeMove on boundary nodes that have a drop. Clearing
                // reversionFlag skips the second pass further down, so reversedMove2 is not
                // reassigned and this correction is not what the method returns.
                if (!reversedMove.IsNear())
                {
                    foreach (ContainerNode containerNode in group.Selection)
                    {
                        this.MoveNode(containerNode, reversedMove);
                    }
                    this.JunctionConnectPartsMove(group, reversedMove, normalShape);

                    foreach (ContainerNode item2 in group.Boundary)
                    {
                        if (!group.ContainsDrop(item2))
                        {
                            continue;
                        }
                        this.EdgeCapeMove(item2);
                    }

                    reversionFlag = false;
                }
            }

            // An index loop is used because the cell case below calls RemoveBoundary while
            // iterating. Both change lists are replaced for each boundary node so results from a
            // previous node cannot leak in.
            for (int boundaryIndex = 0; boundaryIndex < group.BoundaryCount; boundaryIndex++)
            {
                containearNode = group.get_Boundary(boundaryIndex);
                bool oppositeFlexibleBendMove = false;
                changeNodes = new List<ContainerNode>();
                changeBoundaryNodes = new List<ContainerNode>();

                // When this returns true, indices 0 and 1 of both lists are read, one entry per
                // side of the boundary node. Otherwise the slope-correction branch decides.
                if (this.GetShapeFlexibleBendNode(containearNode, ref changeNodes, ref changeBoundaryNodes))
                {
                    bool shapeFlexible;
                    bool shapeFlexible2;
                    // A side counts as flexible when its boundary node is a bend. It also counts
                    // when the node reached through GetNodeToBranchingNodeOfOtherNodeSide is
                    // shape-flexible and the side's boundary node can both change parts and turn.
                    shapeFlexible = changeBoundaryNodes[0].IsBendNode();
                    shapeFlexible2 = changeBoundaryNodes[1].IsBendNode();
                    ContainerNode nodeToBranchingNodeOfOtherNodeSide = changeBoundaryNodes[0].GetNodeToBranchingNodeOfOtherNodeSide(changeNodes[0]);
                    if (nodeToBranchingNodeOfOtherNodeSide != null && nodeToBranchingNodeOfOtherNodeSide.Movement.IsShapeFlexible() == true)
                    {
                        if (changeBoundaryNodes[0].Movement.CanChangeParts() == true)
                        {
                            if (changeBoundaryNodes[0].Movement.CanTurn() == true)
                            {
                                shapeFlexible = true;
                            }
                        }
                    }
                    nodeToBranchingNodeOfOtherNodeSide = changeBoundaryNodes[1].GetNodeToBranchingNodeOfOtherNodeSide(changeNodes[1]);
                    if (nodeToBranchingNodeOfOtherNodeSide != null && nodeToBranchingNodeOfOtherNodeSide.Movement.IsShapeFlexible() == true)
                    {
                        if (changeBoundaryNodes[1].Movement.CanChangeParts() == true)
                        {
                            if (changeBoundaryNodes[1].Movement.CanTurn() == true)
                            {
                                shapeFlexible2 = true;
                            }
                        }
                    }

                    // Both sides flexible gives true. Exactly one flexible side whose changeNode
                    // is unselected also gives true, but the result reverts to false when the
                    // opposite changeNode is unselected too and its Movement.Vector is not
                    // parallel to adjust_vector. For example, side 0 flexible, both changeNodes
                    // unselected, side 1 along X and adjust along Z gives false.
                    if (shapeFlexible == true && shapeFlexible2 == true)
                    {
                        oppositeFlexibleBendMove = true;
                    }
                    else
                    {
                        if (!group.ContainsSelection(changeNodes[0]) == true && shapeFlexible == true && shapeFlexible2 == false)
                        {
                            oppositeFlexibleBendMove = true;
                            if (!group.ContainsSelection(changeNodes[1]))
                            {
                                ValleLia.Math.Point vector = changeNodes[1].Movement.Vector;
                                if (adjust_vector.IsParallel(vector) == false)
                                {
                                    oppositeFlexibleBendMove = false;
                                }
                            }
                        }
                        if (!group.ContainsSelection(changeNodes[1]) == true && shapeFlexible2 == true && shapeFlexible == false)
                        {
                            oppositeFlexibleBendMove = true;
                            if (!group.ContainsSelection(changeNodes[0]))
                            {
                                ValleLia.Math.Point vector = changeNodes[0].Movement.Vector;
                                if (adjust_vector.IsParallel(vector) == false)
                                {
                                    oppositeFlexibleBendMove = false;
                                }
                            }
                        }
                    }

                    // Only sides whose boundary node is outside both group sets are queued. A bend
                    // node is always queued. A non-bend node is queued only when its changeNode is
                    // unselected, and then the current boundary node is queued as well if
                    // oppositeFlexibleBendMove is set. The Contains checks keep these additions
                    // unique.
                    for (int k = 0; k < 2; k++)
                    {
                        if (!group.ContainsBoundary(changeBoundaryNodes[k]) && !group.ContainsSelection(changeBoundaryNodes[k]))
                        {
                            if (changeBoundaryNodes[k].IsBendNode() == true)
                            {
                                if (!reshapeNodes.Contains(changeBoundaryNodes[k]))
                                {
                                    reshapeNodes.Add(changeBoundaryNodes[k]);
                                }
                            }
                            if (!group.ContainsSelection(changeNodes[k]) == true && changeBoundaryNodes[k].IsBendNode() == false)
                            {
                                if (!reshapeNodes.Contains(changeBoundaryNodes[k]))
                                {
                                    reshapeNodes.Add(changeBoundaryNodes[k]);
                                }
                                if (oppositeFlexibleBendMove == true)
                                {
                                    if (!reshapeNodes.Contains(containearNode))
                                    {
                                        reshapeNodes.Add(containearNode);
                                    }
                                }
                            }
                        }
                    }
                }
                else
                {
                    // With no bend pair, IsCorrectionSlopeNode alone decides whether the node goes
                    // through ReplaceRoutePoint.
                    oppositeFlexibleBendMove = this.IsCorrectionSlopeNode(containearNode, adjust_vector, viewport);

                    // This removal path applies only to a selected node inside a cell when no
                    // slope correction applies. If IsCorrectionSlopeNode returned true for such a
                    // node, it keeps that result whatever slopeFlag is, because the else-if below
                    // is not reached.
                    if (this.GetCellEntity(containearNode) != null && group.ContainsSelection(containearNode))
                    {
                        if (!oppositeFlexibleBendMove)
                        {
                            //建屋壁に挟まれている平面上の経路の（セル間経路）は強制移動
                            containearNode.FlagOr = ContainerNode.WorkFlag.RemakeUnconditional;
                            group.RemoveBoundary(boundaryIndex);
                            group.RemoveDrop(containearNode);
                            // boundaryIndex is decremented because RemoveBoundary shifts the following
                            // entries down by one. Without it, the next boundary node would be
                            // skipped.
                            boundaryIndex--;
                            continue;
                        }
                    }
                    else if (!slopeFlag)
                    {
                        // Without slopeFlag, slope correction is turned off for every node except
                        // selected nodes inside a cell.
                        oppositeFlexibleBendMove = false;
                    }
                }

                if (oppositeFlexibleBendMove)
                {
                    // Uses the node's current drop, group[containearNode], as its input.
                    bool replaced = this.ReplaceRoutePoint(containearNode, group[containearNode], adjust_vector, viewport, group);
                    routePointNodes.Add(containearNode);
                    if (replaced)
                    {
                        //斜め部分を置き換えた場合は移動先の位置補正を行う
                        reshapeNodes.Add(containearNode);
                    }
                }
                else
                {
                    // The item flag becomes true only for nodes that can change parts, cannot
                    // turn, and whose facility entity reports IsInpreMachine. facilityEntity stays
                    // null for every other node.
                    bool item = false;
                    FacilityEntity facilityEntity = null;
                    if (containearNode.Movement.CanChangeParts() == true && containearNode.Movement.CanTurn() == false)
                    {
                        facilityEntity = this.FindFacilityEntity(containearNode);
                        if (facilityEntity != null)
                        {
                            item = facilityEntity.IsInpreMachine();
                        }
                    }

                    //セパレートフラグが指定されていて、且つ 機器部品ではない(分割不可能な部品)か室内機の場合
                    if (separateFlag == true && (containearNode.Movement.CanChangeParts() == false || item == true))
                    {
                        // This path applies only outside a cell; inside a cell the node falls
                        // through to the checks below. After RemoveNotch, the ID reset runs only
                        // for nodes with exactly one link and a found facility entity, which can
                        // only be changeable, non-turning nodes. The continue keeps these nodes
                        // out of both regeneration and routeNodeCollection.
                        if (this.GetCellEntity(containearNode) == null)
                        {
                            this.RemoveNotch(containearNode);
                            if (containearNode.ParentNodeCount + containearNode.BranchNodeCount == 1 && facilityEntity != null)
                            {
                                containearNode.ID = 0;
                                facilityEntity.ContainerID = 0;
                            }
                            continue;
                        }
                    }
                    if (containearNode.Movement.CanChangeParts() == true)
                    {
                        // The condition reduces to CanTurn or not item. Example: a changeable node
                        // that cannot turn and is IsInpreMachine fails here and ends up in
                        // routeNodeCollection.
                        if (containearNode.Movement.CanTurn() == true || (containearNode.Movement.CanTurn() == false && item == false))
                        {
                            // valueMove is true only when IsBoundaryNodeContains is false. On a
                            // non-empty result the node gets a fresh drop from SetDrop, and the
                            // new nodes join the selection and lineNodes.
                            bool valueMove = !this.IsBoundaryNodeContains(containearNode, group);
                            List<ContainerNode> containearNodes = this.ReplaceOrignPoint_List(containearNode, group[containearNode], adjust_vector, viewport, valueMove, false, collectionChangeFlag, angle, lockedFlange, calcBoundary);
                            if (containearNodes != null && containearNodes.Count > 0)
                            {
                                group.AddDrop(containearNode, this.SetDrop(containearNode));
                                this.AddSelectionsNode(group, containearNodes, containearNode, ref selectionAdded);
                                if (selectionAdded)
                                {
                                    reshapeNodes.Add(containearNode);
                                }
                                lineNodes.AddRange(containearNodes);
                            }
                            continue;
                        }
                    }

                    // This is reached by nodes whose parts cannot change (unless the separate path
                    // took them) and by changeable, non-turning IsInpreMachine nodes.
                    routeNodeCollection.Add(containearNode);
                }
            }

            // Runs again because regenerating the boundary routes may have changed the links that
            // EdgeCapeMove works from.
            foreach (ContainerNode item3 in group.Boundary)
            {
                this.EdgeCapeMove(item3);
            }

            /******(1)削除接続部（多岐管・チーズ管・四方管）*******/
            ContainerNodeCollection containearNodes5 = new ContainerNodeCollection();

            // A box node with any shape-flexible neighbour is only trimmed with TrimNode_Junction
            // and is not regenerated.
            foreach (ContainerNode boxNode in routeNodeCollection)
            {
                //ボックス部品にフレキシブル
                if (boxNode.IsBoxNode())
                {
                    bool trimmed = false;
                    for (int k = 0; k < boxNode.NodeCount; k++)
                    {
                        ContainerNode routeNode = boxNode.GetRouteNode(k);
                        if (routeNode != null && routeNode.Movement.IsShapeFlexible() == true)
                        {
                            this.TrimNode_Junction(boxNode, null, false);
                            trimmed = true;
                            break;
                        }
                    }
                    if (trimmed)
                    {
                        containearNodes5.Add(boxNode);
                        continue;
                    }
                }

                bool turnFlag = false;

                // turnFlag is true only for nodes whose parts cannot change and for which
                // IsBoundaryNodeContains is false. Changeable nodes always pass false.
                if (boxNode.Movement.CanChangeParts() == false)
                {
                    turnFlag = !this.IsBoundaryNodeContains(boxNode, group);
                }
                List<ContainerNode> containearNodes2 = this.ReplaceOrignPoint_List(boxNode, group[boxNode], adjust_vector, viewport, turnFlag, false, collectionChangeFlag, angle, lockedFlange, calcBoundary);
                if (containearNodes2 != null && containearNodes2.Count > 0)
                {
                    this.AddSelectionsNode(group, containearNodes2, boxNode);

                    lineNodes.AddRange(containearNodes2);

                    // A regenerated fixed-parts box node is taken out of addNodes, so the
                    // vertical-route step does not receive it.
                    if (boxNode.Movement.CanChangeParts() == false)
                    {
                        addNodes.Remove(boxNode);
                    }
                }
                // containearNodes5 receives every node this loop visits, trimmed or not, and that
                // set is then passed to routeNodeCollection.Remove.
                containearNodes5.Add(boxNode);
            }
            routeNodeCollection.Remove(containearNodes5);

            // Nodes already on the boundary are skipped. The rest are regenerated from an empty
            // PointArray with the move flag off.
            foreach (ContainerNode containearNode7 in reshapeNodes)
            {
                if (group.ContainsBoundary(containearNode7))
                {
                    continue;
                }
                List<ContainerNode> containearNodes3 = this.ReplaceOrignPoint_List(containearNode7, new ValleLia.Math.PointArray(), adjust_vector, viewport,
                    false, false, collectionChangeFlag, angle, lockedFlange, calcBoundary);
                if (containearNodes3 != null && containearNodes3.Count > 0)
                {
                    this.AddSelectionsNode(group, containearNodes3, containearNode7);

                    lineNodes.AddRange(containearNodes3);
                }
            }

            // Runs on lineNodes before the reversal passes, so reversal sees the tilt and height
            // that this call sets.
            this.SetTiltNewRouteAndHeightAdjust(group, lineNodes);

            //reverse
            foreach (ContainerNode item in group.Boundary)
            {
                // Boundary neighbours are reversed with the group passed in. The loop over new
                // nodes below calls the overload without the group, and walks ParentNodeCount plus
                // BranchNodeCount rather than NodeCount.
                for (int k = 0; k < item.NodeCount; k++)
                {
                    ContainerNode routeNode = item.GetRouteNode(k);
                    if (routeNode != null)
                    {
                        this.ReverseNode(routeNode, group);
                    }
                }
            }

            //新規作成されたノードについてのリバース処理
            foreach (ContainerNode currentNode in lineNodes)
            {
                for (int k = 0; k < currentNode.ParentNodeCount + currentNode.BranchNodeCount; k++)
                {
                    ContainerNode routeNode = currentNode.GetRouteNode(k);
                    if (routeNode != null)
                    {
                        this.ReverseNode(routeNode);
                    }
                }
            }

            // From here changeNodes collects the nodes produced by the two re-replacement loops;
            // they are appended to lineNodes afterwards.
            changeNodes = new List<ContainerNode>();
            foreach (ContainerNode item16 in group.Boundary)
            {
                // Only boundary nodes that still have a drop and were not queued in
                // routeNodeCollection are redone.
                if (!routeNodeCollection.Contains(item16) && group.ContainsDrop(item16))
                {
                    if (routePointNodes.Contains(item16))
                    {
                        ReplaceRoutePoint(item16, group[item16], adjust_vector, viewport, group);
                    }
                    else
                    {
                        bool item25 = this.IsInpreMachineNode(item16);

                        // Passes when separateFlag is off, or when the node can change parts and
                        // is not IsInpreMachine. Module route nodes then get the move flag only if
                        // they can change parts and either can turn or are not IsInpreMachine.
                        // Example: separateFlag off and a fixed-parts module route node gives
                        // false.
                        if (separateFlag == false || (item16.Movement.CanChangeParts() == true && item25 == false))
                        {
                            separateBoundaryRouteNode = true;

                            // 機器部品かつチェックON
                            if (this.IsModuleNodeAndRouteNode(item16))
                            {
                                separateBoundaryRouteNode = false;
                                if (item16.Movement.CanChangeParts())
                                {
                                    if (item16.Movement.CanTurn() || (item16.Movement.CanTurn() == false && item25 == false))
                                    {
                                        separateBoundaryRouteNode = true;
                                    }
                                }
                            }

                            List<ContainerNode> boundaryNode = this.ReplaceOrignPoint_List(item16, group[item16], adjust_vector, viewport, separateBoundaryRouteNode, false, collectionChangeFlag, angle, lockedFlange, calcBoundary);
                            if (boundaryNode != null && boundaryNode.Count > 0)
                            {
                                group.AddDrop(item16, this.SetDrop(item16));
                                this.AddSelectionsNode(group, boundaryNode, item16);
                                changeNodes.AddRange(boundaryNode);
                            }
                        }
                    }
                }
            }
            //移動処理を行ったノードの接続先にも移動処理を実施する
            foreach (ContainerNode containearNode14 in lineNodes)
            {
                List<ContainerNode> containearNodes4 = this.ReplaceOrignPoint_List(containearNode14, null, adjust_vector, viewport,
                    true, false, collectionChangeFlag, angle, lockedFlange, calcBoundary);
                if (containearNodes4 != null && containearNodes4.Count > 0)
                {
                    this.AddSelectionsNode(group, containearNodes4, containearNode14);

                    changeNodes.AddRange(containearNodes4);
                }
            }
            // The new nodes are appended only after both loops, because adding to lineNodes while
            // the foreach above enumerates it would throw InvalidOperationException.
            if (changeNodes != null && changeNodes.Count > 0)
            {
                lineNodes.AddRange(changeNodes);
            }

            // These extra passes run only when angle is near 0.
            if (collectionChangeFlag == false)
            {
                foreach (ContainerNode item17 in group.Boundary)
                {
                    if (!group.ContainsDrop(item17))
                    {
                        continue;
                    }

                    // A node is skipped when calcBoundary holds and IsSingleDisp is true. It is
                    // also skipped when lineNodes is non-empty and IsBoundaryNodeContains is
                    // false.
                    if (calcBoundary && this.IsSingleDisp(item17, viewport))
                    {
                        continue;
                    }

                    if (lineNodes != null && lineNodes.Count > 0 && this.IsBoundaryNodeContains(item17, group) == false)
                    {
                        continue;
                    }

                    for (int k = 0; k < item17.NodeCount; k++)
                    {
                        ContainerNode routeNode = item17.GetRouteNode(k);
                        if (routeNode != null)
                        {
                            // Rotate45Node gets an angle of 0.0 and is applied only to neighbours
                            // not flagged IsOnRemakeMove.
                            if (!routeNode.IsOnRemakeMove())
                            {
                                this.Rotate45Node(item17, routeNode, 0.0, adjust_vector);
                            }
                        }
                    }
                    // A flexible non-route node whose Vector or Normal is parallel to ZVector has
                    // its drop replaced with a fresh SetDrop result.
                    if (item17.Movement.IsFlexible() == true && item17.Movement.IsRoute() == false)
                    {
                        if (item17.Movement.Vector.IsParallel(ValleLia.Math.Point.ZVector) || item17.Movement.Normal.IsParallel(ValleLia.Math.Point.ZVector))
                        {
                            group[item17] = this.SetDrop(item17);
                        }
                    }
                }
                // This repeats the earlier re-replacement for the angle-0 case; the results are
                // discarded rather than collected.
                foreach (ContainerNode item20 in group.Boundary)
                {
                    if (!group.ContainsDrop(item20))
                    {
                        continue;
                    }
                    if (routeNodeCollection.Contains(item20))
                    {
                        continue;
                    }
                    if (routePointNodes.Contains(item20))
                    {
                        this.ReplaceRoutePoint(item20, group[item20], adjust_vector, viewport, group);
                    }
                    else
                    {
                        bool item26 = this.IsInpreMachineNode(item20);
                        if (separateFlag == false || (item20.Movement.CanChangeParts()==true && item26 == false))
                        {
                            separateBoundaryRouteNode = true;

                            // 機器部品かつチェックON
                            if (this.IsModuleNodeAndRouteNode(item20))
                            {
                                separateBoundaryRouteNode = false;
                                if (item20.Movement.CanChangeParts())
                                {
                                    if (item20.Movement.CanTurn() || item20.Movement.CanTurn()==false &&  item26 == false)
                                    {
                                        separateBoundaryRouteNode = true;
                                    }
                                }
                            }

                            this.ReplaceOrignPoint_List(item20, group[item20], adjust_vector, viewport, separateBoundaryRouteNode, false, collectionChangeFlag, angle, lockedFlange, calcBoundary);
                        }
                    }
                }
                // lineNodes now also holds the changeNodes appended above, so those nodes are
                // regenerated again here.
                foreach (ContainerNode containearNode12 in lineNodes)
                {
                    this.ReplaceOrignPoint_List(containearNode12, null, adjust_vector, viewport, true, false, collectionChangeFlag, angle, lockedFlange, calcBoundary);
                }
            }

            /***トリミング***/
            foreach (ContainerNode containearNode15 in group.Boundary)
            {
                // deleteDistance starts as collectionChangeFlag and is forced to true when angle
                // is near 0, calcBoundary holds and IsSingleDisp is true. Example: angle 0 in plan
                // mode gives false unless the node is single-displayed; angle 90 gives true.
                bool deleteDistance = collectionChangeFlag;
                if (collectionChangeFlag == false && calcBoundary == true)
                {
                    deleteDistance = (this.IsSingleDisp(containearNode15, viewport)) ? true : deleteDistance;
                }

                for (int k = 0; k < containearNode15.NodeCount; k++)
                {
                    ContainerNode routeNode = containearNode15.GetRouteNode(k);
                    if (routeNode != null)
                    {
                        // The next-next nodes are gathered before DeleteNode runs, so they reflect
                        // the links as they were before the deletion.
                        ContainerNodeCollection containearNodes6 = this.GetNodes_NextNextNode(routeNode);
                        if (this.DeleteNode(containearNode15, routeNode, deleteDistance))
                        {
                            // The boundary node gets a fresh drop after a deletion. The break
                            // limits each node to at most one deletion per pass.
                            group.AddDrop(containearNode15, this.SetDrop(containearNode15));
                            foreach (ContainerNode item in containearNodes6)
                            {
                                if (!deleteNodes.Contains(item))
                                {
                                    deleteNodes.Add(item);
                                }
                            }
                            if (lockedFlange == true)
                            {
                                this.LockedFlangeMove(containearNode15);
                            }
                            break;
                        }
                    }
                }
            }

            // Same trimming for the nodes in lineNodes, but without touching drops.
            foreach (ContainerNode containearNode16 in lineNodes)
            {
                bool deleteDistance = collectionChangeFlag;
                if (collectionChangeFlag == false && calcBoundary == true)
                {
                    deleteDistance = (this.IsSingleDisp(containearNode16, viewport)) ? true : deleteDistance;
                }

                for (int k = 0; k < containearNode16.ParentNodeCount + containearNode16.BranchNodeCount; k++)
                {
                    ContainerNode routeNode = containearNode16.GetRouteNode(k);
                    if (routeNode != null)
                    {
                        ContainerNodeCollection containearNodes6 = this.GetNodes_NextNextNode(routeNode);
                        if (this.DeleteNode(containearNode16, routeNode, deleteDistance))
                        {
                            foreach (ContainerNode item in containearNodes6)
                            {
                                if (!deleteNodes.Contains(item))
                                {
                                    deleteNodes.Add(item);
                                }
                            }
                            if (lockedFlange == true)
                            {
                                this.LockedFlangeMove(containearNode16);
                            }
                            break;
                        }
                    }
                }
            }

            //逆禁則処理
            ValleLia.Math.Point reversedMove2 = Math.Point.Empty;
            // This second correction pass runs only when the first pass did not already apply a
            // move.
            if (reversionFlag == true)
            {
                foreach (ContainerNode item9 in group.Boundary)
                {
                    // A boundary node is a candidate when lineNodes is empty or
                    // IsBoundaryNodeContains is true.
                    if ((lineNodes == null || lineNodes.Count == 0) || this.IsBoundaryNodeContains(item9, group))
                    {
                        // For a flexible node not in reshapeNodes, when
                        // IsMatchChainedItem_PipeBend is false, the entity's "BendRadius"
                        // parameter is set to the string form of -1.0. The chained node returned
                        // by ref is then checked the same way. The FacilityEntity argument is a
                        // local left null.
                        if (!reshapeNodes.Contains(item9) && item9.Movement.IsFlexible() == true)
                        {
                            FacilityEntity item10 = null;
                            ContainerNode item11 = null;
                            if (!this.IsMatchChainedItem_PipeBend(item9, item10, ref item11))
                            {
                                FacilityEntity item13 = this.FindFacilityEntity(item9);
                                if (item13 != null)
                                {
                                    double bendRadius = -1.0;
                                    string keyName7 = "BendRadius";
                                    item13.SetParameter(keyName7, bendRadius.ToString());
                                }
                            }
                            if (item11 != null)
                            {
                                ContainerNode item12 = null;
                                if (!this.IsMatchChainedItem_PipeBend(item11, item10, ref item12))
                                {
                                    FacilityEntity item14 = this.FindFacilityEntity(item11);
                                    if (item14 != null)
                                    {
                                        double bendRadius = -1.0;
                                        string keyName9 = "BendRadius";
                                        item14.SetParameter(keyName9, bendRadius.ToString());
                                    }
                                }
                            }
                        }
                    }
                }

                // Same reset for nodes in lineNodes, restricted to those for which
                // IsBoundaryNodeContains is true.
                foreach (ContainerNode containearNode2 in lineNodes)
                {
                    if (this.IsBoundaryNodeContains(containearNode2, group) && containearNode2.Movement.IsFlexible() == true)
                    {
                        FacilityEntity item15 = null;
                        ContainerNode item16 = null;
                        if (!this.IsMatchChainedItem_PipeBend(containearNode2, item15, ref item16))
                        {
                            FacilityEntity item13 = this.FindFacilityEntity(containearNode2);
                            if (item13 != null)
                            {
                                double bendRadius = -1.0;
                                string keyName7 = "BendRadius";
                                item13.SetParameter(keyName7, bendRadius.ToString());
                            }
                        }
                        if (item16 != null)
                        {
                            ContainerNode item18 = null;
                            if (!this.IsMatchChainedItem_PipeBend(item16, item15, ref item18))
                            {
                                FacilityEntity item14 = this.FindFacilityEntity(item16);
                                if (item14 != null)
                                {
                                    double bendRadius = -1.0;
                                    string keyName9 = "BendRadius";
                                    item14.SetParameter(keyName9, bendRadius.ToString());
                                }
                            }
                        }
                    }
                }
                // Searches boundary candidates for the longest InversionRoute result. Cut-length
                // nodes are skipped, and so are fixed-parts nodes unless they are IsOnRemakeMove
                // and adjust_vector is not near zero.
                foreach (ContainerNode item2 in group.Boundary)
                {
                    if ((lineNodes == null || lineNodes.Count == 0) || this.IsBoundaryNodeContains(item2, group))
                    {
                        if (!reshapeNodes.Contains(item2))
                        {
                            if (IsCutLengthNode(Database, item2) == true)
                            {
                                continue;
                            }
                            if (!item2.Movement.CanChangeParts())
                            {
                                if (item2.IsOnRemakeMove() == false || adjust_vector.IsNear())
                                {
                                    continue;
                                }
                            }
                            // By default the result is measured from the boundary node itself.
                            // When normalShape is false and the node is not a poly header part, a
                            // fixed-parts node with a junction chain is measured from the chain's
                            // last node. A changeable node whose chain ends in a node without
                            // IsOnRemakeMove is skipped.
                            ContainerNode containearNode7 = item2;

                            // プリミティブ単体情報
                            if (normalShape == false && IsPolyHeaderParts(item2) == false)
                            {
                                if (!item2.Movement.CanChangeParts())
                                {
                                    List<ContainerNode> containearNodes6 = null;
                                    if (IsConnectJunctionNode(item2, ref containearNodes6) == true)
                                    {
                                        containearNode7 = containearNodes6[containearNodes6.Count - 1];
                                    }
                                }
                                else
                                {
                                    List<ContainerNode> containearNodes6 = null;
                                    if (IsConnectJunctionNode(item2, ref containearNodes6) == true)
                                    {
                                        int indexCount = containearNodes6.Count - 1;
                                        if (!containearNodes6[indexCount].IsOnRemakeMove())
                                        {
                                            continue;
                                        }
                                    }
                                }
                            }
                            ValleLia.Math.Point unitVector = adjust_vector.UnitVector();
                            ValleLia.Math.Point destPoint = this.InversionRoute(containearNode7, unitVector, viewport);
                            // Strictly longer results replace the stored one. For example, lengths
                            // 3, 8 and 8 keep the first 8.
                            if (reversedMove2.Length() < destPoint.Length())
                            {
                                if (ValleLia.Application.Debug)
                                {
                                    Application.Message.Debug("禁則強制ON", "node->ID(" + containearNode7.ID + ") sa = " + destPoint.ToString());
                                }
                                reversedMove2 = destPoint;
                            }
                        }
                    }
                }
                foreach (ContainerNode containearNode8 in lineNodes)
                {
                    // The && binds tighter than ||, so a changeable node always qualifies. A
                    // fixed-parts node qualifies only when it is IsOnRemakeMove and adjust_vector
                    // is not near zero.
                    if (this.IsBoundaryNodeContains(containearNode8, group) && IsCutLengthNode(base.Database, containearNode8) == false)
                    {
                        if (containearNode8.Movement.CanChangeParts() || containearNode8.IsOnRemakeMove() && !adjust_vector.IsNear())
                        {
                            ValleLia.Math.Point unitVector = adjust_vector.UnitVector();
                            ValleLia.Math.Point destPoint = this.InversionRoute(containearNode8, unitVector, viewport);
                            if (reversedMove2.Length() < destPoint.Length())
                            {
                                if (ValleLia.Application.Debug)
                                {
                                    Application.Message.Debug("禁則強制ON", "newnode->ID(" + containearNode8.ID + ") sa = " + destPoint.ToString());
                                }
                                reversedMove2 = destPoint;
                            }
                        }
                    }
                }

                if (!reversedMove2.IsNear())
                {
                    if (ValleLia.Application.Debug)
                    {
                        Application.Message.Debug("禁則強制ON", "reversion = " + reversedMove2.ToString());
                    }

                    // Only under this command is an information message added. System.Math.Round
                    // rounds halves to even, so a Z of 2.5 reports 2 and 3.5 reports 4.
                    if (this.IsEqualCommandName("Cmd.Facility.AdjustHeight"))
                    {
                        double correctionZ = System.Math.Round(reversedMove2.Z);
                        Application.Message.Stock.Information("経路が、補正されました" + "(" + correctionZ.ToString() + "mm)");
                    }

                    //発生座標の移動量を補正対象の座標へ
                    movePoint = reversedMove2;

                    // Every selected node is moved by the correction. A selected main module node
                    // that is not a route and has a selected module neighbour also drags along its
                    // unselected neighbour route nodes, but only those whose other-side main node
                    // is unselected yet present in lineNodes.
                    foreach (ContainerNode containerNode in group.Selection)
                    {
                        if (this.IsModuleNodeAndRouteNode(containerNode) && containerNode.IsRoute() == false && containerNode.IsMainNode())
                        {
                            bool containsRoute = false;
                            foreach (ContainerNode nextNode in containerNode.GetAroundRouteNodes())
                            {
                                if (group.ContainsSelection(nextNode) && this.IsModuleNode(nextNode))
                                {
                                    containsRoute = true;
                                }
                            }

                            if (containsRoute)
                            {
                                foreach (ContainerNode nextNode in containerNode.GetAroundRouteNodes())
                                {
                                    ContainerNode mainNode = nextNode.GetMainNodeOfOtherMainNodeSide(containerNode);
                                    if (mainNode != null && !group.ContainsSelection(mainNode))
                                    {
                                        if (lineNodes.Contains(mainNode))
                                        {
                                            if (!group.ContainsSelection(nextNode))
                                            {
                                                this.MoveNode(nextNode, reversedMove2);
                                            }
                                        }
                                    }
                                }
                            }
                        }
                        this.MoveNode(containerNode, reversedMove2);
                    }
                    // After the move, the junction parts, the edge caps, regeneration, reversal
                    // and trimming are redone so the routes follow the corrected position.
                    this.JunctionConnectPartsMove(group, reversedMove2, normalShape);

                    foreach (ContainerNode item2 in group.Boundary)
                    {
                        if (!group.ContainsDrop(item2))
                        {
                            continue;
                        }
                        this.EdgeCapeMove(item2);
                    }

                    foreach (ContainerNode item2 in group.Boundary)
                    {
                        if (!group.ContainsDrop(item2))
                        {
                            continue;
                        }
                        // The angle is compared exactly with 180.0 here, unlike the IsNear tests
                        // at the top. Matching flexible nodes with IsRemake get
                        // RemakeUnconditional ORed in.
                        if (item2.Movement.IsFlexible() == true && angle == 180.0 && item2.IsRemake() == true)
                        {
                            item2.FlagOr = ContainerNode.WorkFlag.RemakeUnconditional;
                        }
                        if (routeNodeCollection.Contains(item2))
                        {
                            continue;
                        }
                        if (routePointNodes.Contains(item2))
                        {
                            this.ReplaceRoutePoint(item2, group[item2], adjust_vector, viewport, group);
                        }
                        else
                        {
                            bool item26 = this.IsInpreMachineNode(item2);
                            if (separateFlag == false || (item2.Movement.CanChangeParts() == true && item26 == false))
                            {
                                this.ReplaceOrignPoint_List(item2, group[item2], adjust_vector, viewport, true, false, collectionChangeFlag, angle, lockedFlange, calcBoundary);
                            }
                        }
                    }
                    foreach (ContainerNode containearNode12 in group.Boundary)
                    {
                        this.EdgeCapeMove(containearNode12);
                    }
                    foreach (ContainerNode containearNode12 in lineNodes)
                    {
                        this.ReplaceOrignPoint_List(containearNode12, null, adjust_vector, viewport, true, false, collectionChangeFlag, angle, lockedFlange, calcBoundary);
                    }
                    foreach (ContainerNode item20 in group.Boundary)
                    {
                        for (int k = 0; k < item20.NodeCount; k++)
                        {
                            ContainerNode routeNode = item20.GetRouteNode(k);
                            if (routeNode != null)
                            {
                                this.ReverseNode(routeNode, group);
                            }
                        }
                    }
                    foreach (ContainerNode containearNode12 in lineNodes)
                    {
                        for (int k = 0; k < containearNode12.ParentNodeCount + containearNode12.BranchNodeCount; k++)
                        {
                            ContainerNode routeNode = containearNode12.GetRouteNode(k);
                            if (routeNode != null)
                            {
                                this.ReverseNode(routeNode);
                            }
                        }
                    }
                    // Selected main nodes that are not on the boundary are trimmed last.
                    foreach (ContainerNode containearNode14 in group.Selection)
                    {
                        if (containearNode14.IsMainNode() && !group.ContainsBoundary(containearNode14))
                        {
                            TrimNode(containearNode14);
                        }
                    }
                }
            }

            // Nodes queued in routeNodeCollection are regenerated without the move flag, and their
            // results go into both lineNodes and newNodes.
            List<ContainerNode> newNodes = new List<ContainerNode>();

            foreach (ContainerNode item10 in routeNodeCollection)
            {
                List<ContainerNode> containearNodes6 = this.ReplaceOrignPoint_List(item10, group[item10], adjust_vector, viewport,
                    false, false, collectionChangeFlag, angle, lockedFlange, calcBoundary);

                if (containearNodes6 != null && containearNodes6.Count > 0)
                {
                    this.AddSelectionsNode(group, containearNodes6, item10);
                    lineNodes.AddRange(containearNodes6);
                    newNodes.AddRange(containearNodes6);
                }
            }
            // For angle near 0, each new node is regenerated again with the collection-change
            // argument passed as a literal false. Single-displayed nodes are skipped when
            // calcBoundary holds.
            if (collectionChangeFlag == false && newNodes.Count > 0)
            {
                foreach (ContainerNode item11 in newNodes)
                {
                    if (!calcBoundary || !this.IsSingleDisp(item11, viewport))
                    {
                        this.ReplaceOrignPoint_List(item11, null, adjust_vector, viewport, true, false, false, angle, lockedFlange, calcBoundary);
                    }
                }
            }

            /***トリミング***/
            ValleLia.Math.Point point = adjust_vector - reversedMove2;
            // True when the applied correction cancels adjust_vector. For example, adjust
            // (0,0,100) with correction (0,0,100) gives a near-zero difference, and the trims
            // below then all use deleteDistance false.
            bool sameValuePoint = point.IsNear();

            foreach (ContainerNode containearNode17 in group.Boundary)
            {
                // Otherwise deleteDistance follows the same rule as in the first trimming pass.
                bool deleteDistance = false;
                if (!sameValuePoint)
                {
                    deleteDistance = collectionChangeFlag;

                    if (collectionChangeFlag == false && calcBoundary == true)
                    {
                        deleteDistance = (this.IsSingleDisp(containearNode17, viewport)) ? true : deleteDistance;
                    }
                }

                for (int j = 0; j < containearNode17.NodeCount; j++)
                {
                    ContainerNode routeNode = containearNode17.GetRouteNode(j);
                    if (routeNode != null)
                    {
                        ContainerNodeCollection containearNodes7 = this.GetNodes_NextNextNode(routeNode);
                        if (this.DeleteNode(containearNode17, routeNode, deleteDistance))
                        {
                            group.AddDrop(containearNode17, this.SetDrop(containearNode17));
                            foreach (ContainerNode item3 in containearNodes7)
                            {
                                if (!deleteNodes.Contains(item3))
                                {
                                    deleteNodes.Add(item3);
                                }
                            }
                            if (lockedFlange == true)
                            {
                                this.LockedFlangeMove(containearNode17);
                            }
                            break;
                        }
                    }
                }
            }

            foreach (ContainerNode containearNode18 in lineNodes)
            {
                bool deleteDistance = false;
                if (!sameValuePoint)
                {
                    deleteDistance = collectionChangeFlag;
                    if (collectionChangeFlag == false && calcBoundary == true)
                    {
                        deleteDistance = (this.IsSingleDisp(containearNode18, viewport)) ? true : deleteDistance;
                    }
                }
                for (int k = 0; k < containearNode18.ParentNodeCount + containearNode18.BranchNodeCount; k++)
                {
                    ContainerNode routeNode = containearNode18.GetRouteNode(k);
                    if (routeNode != null)
                    {
                        ContainerNodeCollection containearNodes7 = this.GetNodes_NextNextNode(routeNode);
                        if (this.DeleteNode(containearNode18, routeNode, deleteDistance))
                        {
                            foreach (ContainerNode item3 in containearNodes7)
                            {
                                if (!deleteNodes.Contains(item3))
                                {
                                    deleteNodes.Add(item3);
                                }
                            }
                            if (lockedFlange == true)
                            {
                                this.LockedFlangeMove(containearNode18);
                            }
                            break;
                        }
                    }
                }
            }

            // Reshape nodes not on the boundary are trimmed too, with the same deleteDistance
            // rule.
            foreach (ContainerNode lineNode in reshapeNodes)
            {
                if (group.ContainsBoundary(lineNode))
                {
                    continue;
                }

                bool deleteDistance = false;
                if (!sameValuePoint)
                {
                    deleteDistance = collectionChangeFlag;
                    if (collectionChangeFlag == false && calcBoundary == true)
                    {
                        deleteDistance = (this.IsSingleDisp(lineNode, viewport)) ? true : deleteDistance;
                    }
                }
                for (int k = 0; k < lineNode.ParentNodeCount + lineNode.BranchNodeCount; k++)
                {
                    ContainerNode routeNode = lineNode.GetRouteNode(k);
                    if (routeNode != null)
                    {
                        ContainerNodeCollection containearNodes7 = this.GetNodes_NextNextNode(routeNode);
                        if (this.DeleteNode(lineNode, routeNode, deleteDistance))
                        {
                            foreach (ContainerNode item3 in containearNodes7)
                            {
                                if (!deleteNodes.Contains(item3))
                                {
                                    deleteNodes.Add(item3);
                                }
                            }
                            if (lockedFlange == true)
                            {
                                this.LockedFlangeMove(lineNode);
                            }
                            break;
                        }
                    }
                }
            }

            // ElDeleteNode runs after all trimming, over boundary nodes and then every node in
            // lineNodes.
            foreach (ContainerNode item2 in group.Boundary)
            {
                this.ElDeleteNode(item2);
            }
            foreach (ContainerNode item17 in lineNodes)
            {
                this.ElDeleteNode(item17);
            }

            // AddVerticalRoute receives deleteNodes before DeleteNodes runs on that same
            // collection, together with the trimming settings.
            this.ReplaceSelectionGroups_AddVerticalRoute(addNodes, adjust_vector, viewport, deleteNodes);
            this.ReplaceSelectionGroups_DeleteNodes(deleteNodes, sameValuePoint, collectionChangeFlag, calcBoundary, viewport, lockedFlange);

            foreach (ContainerNode item2 in group.Boundary)
            {
                if (item2.Movement.CanChangeParts() == true)
                {
                    if (item2.Movement.CanTurn() == false)
                    {
                        // A changeable, non-turning module route node that is IsInpreMachine and
                        // has exactly one link gets its flag set to Remake. The flag is assigned
                        // through Flag here, whereas other places use FlagOr.
                        if (IsModuleNodeAndRouteNode(item2) && IsInpreMachineNode(item2))
                        {
                            int routeCount = item2.ParentNodeCount + item2.BranchNodeCount;
                            if (routeCount == 1)
                            {
                                item2.Flag = ContainerNode.WorkFlag.Remake;
                            }
                        }
                    }
                }
            }
            // Returns the second pass's correction. Otherwise it returns Math.Point.Empty,
            // including when the first pass applied a move.
            return movePoint;
        }
    }
}
