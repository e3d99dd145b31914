/*
 * Moves the nodes of the selected entities to a target height and then rebuilds the affected route
 * groups and parts. Both public methods first call Backup, build selection groups with
 * MakeSelectionNodes, and then work through each group's Selection, Boundary and Drop lists. For
 * each node they pick a height, move it, and then follow the chain of nodes from each of its
 * ports, so that connected members are dragged along or realigned. AdjustHeight takes heights from
 * GetHeightByHeightBase and from the facility's GetBaseHeight, and applies the stored heights only
 * after the chains are handled. FlatHeight shifts HeightBase down by one, can rotate boundary
 * routes by an angle and moves whole modules by one shared vector. It also removes inverted route
 * nodes and finishes with TiltJunction, CreateParts and SeparateCreateParts.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ValleLia.Databases;
using ValleLia.Entities;
using ValleLia.Entities.Facility;
using ValleLia.Entities.FacilityItems;
using ValleLia.Math;

namespace ValleLia.Entities.Facility
{
	public partial class Container : SystemEntity, IMove , IFireCompartmentRoute
    {
        //=================================================================
        /// <summary>
        /// 選択ノードの高さ調整
        /// </summary>
        /// <param name="entities">エンティティ</param>
        /// <param name="HeightBase">0：非相対、1：管側、2：架台天、3：架台床高、4：天井スラブ下、5：梁下、6：スラブ下、7：FLスラブ上</param>
        /// <param name="height">指定高さ</param>
        /// <returns>true:成功 false:失敗</returns>
        public Boolean AdjustHeight(DbEntities entities, int HeightBase, double height)
        {
            #region 事前処理

            // Null or empty input returns true before Backup, so nothing is recorded or changed;
            // GC.KeepAlive only keeps this container reachable up to that point.
            if (entities == null || entities.Count == 0)
            {
                System.GC.KeepAlive(this);
                return true;
            }

            // Backup runs before any node is touched, so the state before the adjustment is
            // recorded once for the whole call.
            Backup();

            // Only AdjustHeight calls FreeChainedItemVectorSetContainer with the entities, and it
            // does so before the selection groups are built from them.
            FreeChainedItemVectorSetContainer(entities);

            #endregion

            //ＸＹ平面状の要素を削除
            List<SelectionNodes> selectionNodes;

            // The offset handed to MakeSelectionNodes here is ZVector, while FlatHeight passes
            // Point.Empty.
            Point planeOffset = Point.ZVector;
            // The flags (None | XYPlaneExcept_XY) are cast to short; each returned SelectionNodes
            // is then processed on its own by the loop below.
            selectionNodes = MakeSelectionNodes(
                                                  entities,
                                                  (short)(SelectionNodes.DisplayFlags.None
                                                        | SelectionNodes.DisplayFlags.XYPlaneExcept_XY),
                                                  planeOffset);


            #region 新しい標高 作成

            // Declared outside the group loop, so it collects node heights across every group; the
            // apply step at the end of each group walks all entries gathered so far, including
            // those from earlier groups.
            Dictionary<ContainerNode, double> nodeHeightDictionary = new Dictionary<ContainerNode, double>();
            // Overwritten by reference on each call to GetHeightByHeightBase and read only right
            // after that call returns true.
            double resultHeight = 0;
            FacilityEntity facilyEntity;


            foreach (SelectionNodes SelList in selectionNodes)
            {
                // Holds the nodes for which GetHeightByHeightBase returned false; they are moved
                // straight away by the facility base height instead of waiting for the dictionary
                // pass.
                List<ContainerNode> nonAdjustNodes = new List<ContainerNode>();

                #region 標高点のチェック / 修正

                foreach (ContainerNode node in SelList.Selection)
                {
                    #region 標高点修正時の表示フラグ

                    // A node already on a remake move is marked Remake, and a node whose IsNone is
                    // true is marked RemakeUnconditional; any other node keeps its flags. FlagOr
                    // adds bits without clearing others.
                    if (node.IsOnRemakeMove())
                    {
                        node.FlagOr = ContainerNode.WorkFlag.Remake;
                    }
                    else
                    {
                        if (node.IsNone())
                        {
                            node.FlagOr = ContainerNode.WorkFlag.RemakeUnconditional;
                        }
                    }
                    #endregion

                    //移動屈曲点の場合、架台に繋がる標高点チェック
                    ContainerNode SeachNode = null;

                    // A route node is its own search node, so its height comes from its own
                    // facility, unless it is vertical.
                    if (node.Movement.IsRoute())
                    {
                        SeachNode = node;

                        // For a vertical route, both end nodes (the parent and branch 0) become
                        // boundary nodes with a drop, and the search node is cleared, so the
                        // facility lookup below has no route to start from.
                        if (node.Movement.IsVertical())
                        {
                            SelList.AddBoundary(node.Parent);
                            SelList.AddDrop(node.Parent, SetDrop(node.Parent));
                            SelList.AddBoundary(node.Branch(0));
                            SelList.AddDrop(node.Branch(0), SetDrop(node.Branch(0)));

                            SeachNode = null;
                        }
                    }
                    else
                    {
                        //パーツ移動可且つ標高点なら標高点発見！
                        if (node.Movement.CanChangeParts())
                        {
                            // For a point node whose parts can change, the parent-side route is
                            // tried first and rejected if vertical. The branch loop then stops at
                            // the first non-vertical branch route. For example, with a vertical
                            // parent route, no route on branch 0 and a horizontal route on branch
                            // 1, branch 1 is chosen.
                            if (node.GetRouteNodeOfParentSide() != null)
                            {
                                SeachNode = node.GetRouteNodeOfParentSide();
                                if (SeachNode.Movement.IsVertical())
                                {
                                    SeachNode = null;
                                }
                            }
                            // The loop condition ends the search as soon as SeachNode is set, so
                            // later branches are never examined once one route qualifies.
                            for (int i = 0; i < node.BranchNodeCount && SeachNode == null; ++i)
                            {
                                if (node.GetRouteNodeOfBranchSide(i) != null)
                                {
                                    SeachNode = node.GetRouteNodeOfBranchSide(i);
                                    if (SeachNode.Movement.IsVertical())
                                    {
                                        SeachNode = null;
                                    }
                                }
                            }
                        }
                        else
                        {
                            // Nodes whose parts cannot change have no search node.
                            SeachNode = null;
                        }
                    }

                    // The facility found from the search node, the HeightBase code and the given
                    // height decide the target. On success the height is stored for later; on
                    // failure the node is handled directly as a non-adjust node.
                    if (GetHeightByHeightBase(FindFacilityEntity(SeachNode), HeightBase, height, ref resultHeight))
                    {
                        // A node already in the dictionary keeps the first height stored for it.
                        if (!nodeHeightDictionary.ContainsKey(node))
                        {
                            nodeHeightDictionary.Add(node, resultHeight);
                        }
                    }
                    else
                    {
                        nonAdjustNodes.Add(node);
                    }
                } // end of foreach node.Selection

                #endregion


                #region courrent Location Remeak to nonAdjust base on Orign Nodes [nonAdjust]

                // The list is created fresh for each group and is never null here, so only the
                // count matters.
                if (nonAdjustNodes != null && nonAdjustNodes.Count > 0)
                {
                    // Maps each moved node's ID to the displacement of its origin point, so that
                    // chains hanging off that node can later be shifted by exactly the same
                    // amount.
                    Dictionary<uint, Point> nodeMoveVectorDictionary = new Dictionary<uint, Point>();
                    foreach (ContainerNode node in nonAdjustNodes)
                    {
                        double h;
                        h = height;
                        // The height defaults to the requested value; when the node's ID resolves
                        // to a FacilityEntity, GetBaseHeight is used instead, with HeightBase 0
                        // passed as 1. For example, HeightBase 0 and height 3000 give
                        // GetBaseHeight(1, 3000).
                        FacilityEntity facility = FindEntity(node.ID) as FacilityEntity;
                        if (facility != null)
                        {
                            h = facility.GetBaseHeight(((HeightBase == 0) ? 1 : HeightBase), height);
                        }

                        // The origin is captured before AdjustHeight so that the difference
                        // afterwards is the actual move; an origin at (0,0,2500) raised to
                        // (0,0,3000) records (0,0,500).
                        Point v = node.Movement.OrignPoint;

                        node.Movement.AdjustHeight(h);

                        // Nodes with ID 0 get no vector, and if the same ID appears twice, only
                        // its first displacement is kept.
                        if (!nodeMoveVectorDictionary.ContainsKey(node.ID) && node.ID != 0)
                        {
                            Point mv = node.Movement.OrignPoint - v;
                            nodeMoveVectorDictionary.Add(node.ID, mv);
                        }

                        // Each node is trimmed right after its own move, before any chain is
                        // followed.
                        TrimNode(node);

                    }

                    #region [adjust] 先に移動ノードの座標系復帰

                    // The chain pass runs only after every non-adjust node has moved, so every
                    // start node's move vector already exists when its chains are dragged.
                    foreach (ContainerNode node in nonAdjustNodes)
                    {
                        // Visits every port: the parent ports first, then the branch ports, by a
                        // single index.
                        for (int i = 0; i < node.ParentNodeCount + node.BranchNodeCount; ++i)
                        {

                            // hadNodes is the run of nodes from this node toward the route node at
                            // port i; element 0 is the end that decides whether the chain is
                            // dragged.
                            var hadNodes = node.GetNodesToRouteNode(i);


                            // At a junction the chain is reversed when its first node's parts can
                            // change, so a fixed node becomes the start. Otherwise, if the far end
                            // leads to a junction chain that does not end at this same node, the
                            // chain is cleared and nothing is dragged.
                            if (IsConnectJunctionNode(hadNodes))
                            {
                                if (hadNodes[0].Movement.CanChangeParts())
                                {
                                    hadNodes.Reverse();
                                }
                                else
                                {
                                    List<ContainerNode> is_conected_NewNodes = null;
                                    if (IsConnectJunctionNode(hadNodes[hadNodes.Count - 1], ref is_conected_NewNodes))
                                    {

                                        if (!object.ReferenceEquals(node, is_conected_NewNodes[is_conected_NewNodes.Count - 1]))
                                        {
                                            hadNodes.Clear();
                                        }

                                    }
                                }
                            }
                            else
                            {
                                // A port with no chain is skipped.
                                if (hadNodes == null)
                                {
                                    continue;
                                }

                                if (hadNodes.Count > 0)
                                {
                                    // Outside junctions, a chain starting at a changeable node is
                                    // dropped. A fixed start is extended with the nodes from
                                    // GetAdjustHeightNodesByJunction, skipping that list's element
                                    // 0.
                                    if (hadNodes[0].Movement.CanChangeParts())
                                    {
                                        hadNodes.Clear();
                                    }
                                    else
                                    {
                                        List<ContainerNode> newHadNodes = GetAdjustHeightNodesByJunction(hadNodes);
                                        if (newHadNodes != null && newHadNodes.Count > 0)
                                        {
                                            for (int q = 1; q < newHadNodes.Count; q++)
                                            {
                                                // Once an appended node belongs to the passed
                                                // entities, the whole chain is cleared, including
                                                // nodes appended before it, and appending stops.
                                                if (entities.Contains(newHadNodes[q].ID))
                                                {
                                                    hadNodes.Clear();
                                                    break;
                                                }
                                                hadNodes.Add(newHadNodes[q]);
                                            }
                                        }
                                        else
                                        {
                                            // A fixed start with no further junction nodes leaves
                                            // an empty chain, so the drag below does not run.
                                            hadNodes.Clear();
                                        }
                                    }
                                }
                            }

                            #region 移動点に接続している部材(1st)も同様に標高調整


                            // Dragging needs more than two nodes, a fixed start and a recorded
                            // move vector for that start; a chain of exactly two nodes is left as
                            // it is.
                            if (hadNodes != null && hadNodes.Count > 2 && !hadNodes[0].Movement.CanChangeParts() && nodeMoveVectorDictionary.ContainsKey(hadNodes[0].ID))
                            {


                                // The chained item between the first two nodes gives the chain's
                                // direction, which selects between the shift and realign cases
                                // below.
                                ValleLia.Entities.FacilityItems.ChainedItem chnOrign = GetChainedItem(hadNodes[0], hadNodes[1]);
                                if (chnOrign != null)
                                {
                                    Point zv = Point.ZVector;

                                    // When that item is not vertical, every node after the start
                                    // is shifted by the start's own vector. It is also dropped
                                    // from the height dictionary, so the later AdjustHeight pass
                                    // cannot override the shift.
                                    if (!chnOrign.Vector.IsParallel(zv))
                                    {
                                        Point vec = nodeMoveVectorDictionary[hadNodes[0].ID];

                                        for (int q = 1; q < hadNodes.Count; ++q)
                                        {
                                            if (nodeHeightDictionary.ContainsKey(hadNodes[q]))
                                            {
                                                nodeHeightDictionary.Remove(hadNodes[q]);
                                            }

                                            MoveNode(hadNodes[q], vec);

                                            // Shifted nodes are added to the selection and marked
                                            // RemakeMove, so ReplaceSelectionGroups rebuilds them.
                                            if (!SelList.ContainsSelection(hadNodes[q]))
                                            {
                                                SelList.AddSelection(hadNodes[q]);
                                            }

                                            hadNodes[q].FlagOr = ContainerNode.WorkFlag.RemakeMove;
                                            if (hadNodes[q].Movement.IsRoute())
                                            {
                                                // A shifted route node loses the RemakeMove bit just
                                                // set (XOR clears it) and leaves the selection,
                                                // unless the chain's start is one of the non-adjust
                                                // nodes.
                                                if (!nonAdjustNodes.Contains(hadNodes[0]))
                                                {
                                                    hadNodes[q].FlagXor = ContainerNode.WorkFlag.RemakeMove;
                                                    SelList.RemoveSelection(hadNodes[q]);
                                                }
                                            }
                                        }

                                        // The last node of a shifted chain becomes a boundary with
                                        // a drop.
                                        SelList.AddBoundary(hadNodes[hadNodes.Count - 1]);

                                        SelList.AddDrop(hadNodes[hadNodes.Count - 1], SetDrop(hadNodes[hadNodes.Count - 1]));
                                    }
                                    else
                                    {

                                        // When the first item is vertical, and only if this node's
                                        // parts cannot change, the last node is realigned. The
                                        // chained item from the last node back to its neighbour is
                                        // used.
                                        if (!node.Movement.CanChangeParts())
                                        {
                                            int p1 = (hadNodes.Count - 2);
                                            int p2 = (hadNodes.Count - 1);

                                            ValleLia.Entities.FacilityItems.ChainedItem chnNew = GetChainedItem(hadNodes[p2], hadNodes[p1]);
                                            if (chnNew != null)
                                            {
                                                // 傾きの無いノードを復元
                                                if (nodeHeightDictionary.ContainsKey(hadNodes[hadNodes.Count - 1]))
                                                {
                                                    nodeHeightDictionary.Remove(hadNodes[hadNodes.Count - 1]);
                                                }

                                                // The last node is moved by the offset between the
                                                // first item's point and the projection of the last
                                                // item's point onto the first item. It is removed
                                                // from the height dictionary, marked, and added as a
                                                // selection, boundary and drop.
                                                Point p = chnOrign.Project(chnNew.Point);
                                                Point mv = chnOrign.Point - p;
                                                MoveNode(hadNodes[hadNodes.Count - 1], mv);

                                                hadNodes[hadNodes.Count - 1].FlagOr = ContainerNode.WorkFlag.RemakeMove;
                                                SelList.AddSelection(hadNodes[hadNodes.Count - 1]);
                                                SelList.AddBoundary(hadNodes[hadNodes.Count - 1]);

                                                SelList.AddDrop(hadNodes[hadNodes.Count - 1], SetDrop(hadNodes[hadNodes.Count - 1]));
                                            }

                                        }

                                    }
                                }

                                // The far end is trimmed whenever the drag conditions held, even
                                // if no chained item was found.
                                TrimNode(hadNodes[hadNodes.Count - 1]);

                            }

                        }
                        #endregion

                        // The node itself is trimmed last, after all of its ports are processed.
                        TrimNode(node);
                    }

                    #endregion
                }
                #endregion

                #region courrent Location Remeak to nonAdjust based on Orign Nodes

                // Stored heights are applied only now, after the drags, so nodes removed from the
                // dictionary keep their dragged position. For route nodes, the facility's own
                // AdjustHeight also receives the height.
                if (nodeHeightDictionary.Count > 0)
                {
                    foreach (ContainerNode key in nodeHeightDictionary.Keys)
                    {
                        key.Movement.AdjustHeight(nodeHeightDictionary[key]);
                        if (key.IsRoute())
                        {
                            facilyEntity = FindFacilityEntity(key);
                            if (facilyEntity != null)
                            {
                                facilyEntity.AdjustHeight(nodeHeightDictionary[key]);
                            }

                        }
                    }
                }
                #endregion


                // The group is rebuilt around a ZVector origin once all of its nodes have their
                // final heights.
                Point RemakeOP = Point.ZVector;

                ReplaceSelectionGroups(SelList, RemakeOP, null, false, false, false, 0, false);

            } // end of foreach selectionNodes

            #endregion

            #region parts 作成

            // Parts are created once, after every group has been replaced.
            CreateParts(0, null);


            #endregion

            // Every path through the method returns true.
            return true;

        }

        /// <summary>
        /// 選択ノードの高さ調整／平面接続
        /// </summary>
        /// <param name="entities">エンティティ</param>
        /// <param name="HeightBase">0：非相対、1：管側、2：架台天、3：架台床高、4：天井スラブ下、5：梁下、6：スラブ下、7：FLスラブ上</param>
        /// <param name="height">指定高さ</param>
        /// <param name="slopeFlag">true：勾配</param>
        /// <param name="separateFlag">true：分割作成</param>
        /// <param name="angle">プレン変換角度</param>
        /// <param name="lockedFlange">true：管端固定フランジを作成する</param>
        public Boolean FlatHeight(DbEntities entities, int HeightBase, double height, Boolean slopeFlag, Boolean separateFlag, double angle, Boolean lockedFlange)
        {
            #region 事前処理

            // The incoming code is shifted down by one when positive, so caller values 1 and 0
            // both become 0. For example, caller 3 reaches GetHeightByHeightBase as 2, and caller
            // 1 later reaches GetBaseHeight as 1 through the 0-to-1 mapping.
            if (HeightBase > 0)
            {
                HeightBase = HeightBase - 1;
            }

            // The shift happens before the empty check, but nothing is backed up or changed when
            // the input is empty.
            if (entities == null || entities.Count == 0)
            {
                System.GC.KeepAlive(this);
                return true;
            }


            // Backup is recorded before any rotation or move. Unlike AdjustHeight, no
            // FreeChainedItemVectorSetContainer call precedes the selection.
            Backup();

            #endregion

            //ＸＹ平面状の要素を削除

            List<SelectionNodes> selectionNodes;

            Point planeOffset = Point.Empty;
            // With separateFlag true, only XYPlaneExcept_XY is used; otherwise None,
            // XYPlaneExcept_XY and ReverceSelectedPoint are combined.
            selectionNodes = MakeSelectionNodes(
                                                  entities,
                                                  (short)((separateFlag == true)
                                                                ? (SelectionNodes.DisplayFlags.XYPlaneExcept_XY)
                                                                : (SelectionNodes.DisplayFlags.None | SelectionNodes.DisplayFlags.XYPlaneExcept_XY | SelectionNodes.DisplayFlags.ReverceSelectedPoint)),
                                                  planeOffset);

            #region [delete] 傾斜要素の移動すると去ならイレギュラーが発生する

            // In each group, point nodes that are outside the passed entities, have changeable
            // parts, cannot turn, and belong to a facility with an existing extendable chained
            // item are turned from selections into boundaries with drops. This keeps them in
            // place.
            foreach (var selList in selectionNodes)
            {
                
                // Candidates are gathered first and removed afterwards, because removing from
                // Selection while it is enumerated would break the foreach.
                List<ContainerNode> deleteRouteNodes = new List<ContainerNode>();
                foreach (ContainerNode rtNode in selList.Selection)
                {
                    if (!entities.Contains(rtNode.ID) 
                        && !rtNode.Movement.IsRoute() 
                        && rtNode.Movement.CanChangeParts() 
                        && !rtNode.Movement.CanTurn())
                    {
                        var fe= FindEntity(rtNode.ID) as FacilityEntity;
                        if (fe != null && fe.CanExtendChainedItem() && fe.ChainedItems != null && fe.ChainedItems.IsExistExtendChainedItem())
                        {
                            deleteRouteNodes.Add(rtNode);
                        }
                    }
                }

                for (int i = 0; i < deleteRouteNodes.Count; i++)
                {
                    selList.RemoveSelection(deleteRouteNodes[i]);
                    selList.AddBoundary(deleteRouteNodes[i]);
                    selList.AddDrop(deleteRouteNodes[i], SetDrop(deleteRouteNodes[i]));
                }



            }

            #endregion


            foreach (SelectionNodes SelList in selectionNodes)
            {

                #region 標高点を平面にする

                // Rotation runs only when the angle is near neither 0 nor 180.
                if (!Angle.IsNear(angle, 180) && !Angle.IsNear(angle, 0))
                {
                    foreach (ContainerNode subNode in SelList.Boundary)
                    {
                        // In plan mode, boundary nodes for which IsSingleDisp holds are not
                        // rotated.
                        if (ValleLia.Application.PlanMode)
                        {
                            if (IsSingleDisp(subNode, null))
                            {
                                continue;
                            }
                        }
                        for (int i = 0; i < subNode.NodeCount; ++i)
                        {
                            // Each route node at a boundary node that is not already on a remake
                            // move is rotated by the angle about a Z normal.
                            ContainerNode rtNode = subNode.GetRouteNode(i);
                            if (rtNode != null && !rtNode.IsOnRemakeMove())
                            {
                                
                                Point planeNormalVector = Point.ZVector;
                                Rotate45Node(subNode, rtNode, angle, planeNormalVector);
                            }
                        }
                    }
                }

                #endregion

                #region 高さを調整し、対象となるエンティティを作成する

                // Each module gets one move vector, from the first selected node that belongs to
                // it. A returned module ID of 0 adds nothing, and later nodes of a module already
                // present are skipped.
                Dictionary<uint, Point> moduleMoveVectorDictionary = new Dictionary<uint, Point>();
                foreach (ContainerNode node in SelList.Selection)
                {
                    FacilityEntity moduleFacility = FindFacilityEntity(node);
                    if (moduleFacility == null)
                    {
                        continue;
                    }
                    if (!moduleFacility.IsModule)
                    {
                        continue;
                    }
                    if (moduleMoveVectorDictionary.ContainsKey(moduleFacility.ModuleID))
                    {
                        continue;
                    }

                    Point mdv = default(Point);
                    uint moduleID = GetModuleBaseEntityMoveVector(moduleFacility, HeightBase, height, ref mdv);
                    if (moduleID != 0)
                    {
                        moduleMoveVectorDictionary.Add(moduleID, mdv);
                    }
                }

                //モジュールを子のエンティティを含み、移動させる
                double resultHeight = 0;
                // Becomes true once any selected route node is found, and later when chains are
                // realigned. It chooses the permit rules below and gates the review region after
                // the height step.
                Boolean isMove = false;
                foreach (ContainerNode node in SelList.Selection)
                {
                    // Every selected node is marked RemakePoint before any move.
                    node.FlagOr = ContainerNode.WorkFlag.RemakePoint;
                    if (node.Movement.IsRoute())
                    {
                        isMove = true;
                        FacilityEntity permitModuleFacility = FindFacilityEntity(node);
                        if (permitModuleFacility != null && permitModuleFacility.IsModule)
                        {

                            // A route node inside a module moves by the module's shared vector, so
                            // the module keeps its shape.
                            Point mv = moduleMoveVectorDictionary[permitModuleFacility.ModuleID];
                            MoveNode(node, mv);
                        }
                        else
                        {
                            // Other route nodes take their height from GetHeightByHeightBase, but
                            // only when not vertical; vertical routes keep their height here.
                            if (!node.IsVerticalVector())
                            {
                                if (GetHeightByHeightBase(FindFacilityEntity(node), HeightBase, height, ref resultHeight))
                                {
                                    node.Movement.AdjustHeight(resultHeight);
                                }
                            }
                        }
                    }
                }



                //モジュールを子のエンティティを含み、移動させる
                List<ContainerNode> heightAdjustNodes = new List<ContainerNode>();
                foreach (ContainerNode node in SelList.Selection)
                {
                    // Only main point nodes are considered; module members move with the shared
                    // vector and skip the permit checks.
                    if (!node.Movement.IsRoute() && node.IsMainNode())
                    {

                        FacilityEntity nodeFacility = FindFacilityEntity(node);

                        if (nodeFacility != null && nodeFacility.IsModule)
                        {
                            Point mv = moduleMoveVectorDictionary[nodeFacility.ModuleID];
                            MoveNode(node, mv);
                            continue;
                        }


                        Boolean permitFlag = false;
                        // A node whose parts cannot change is always height-adjusted.
                        if (!node.Movement.CanChangeParts())
                        {
                            permitFlag = true;
                        }
                        else
                        {
                            // When no route was moved, a straight node is adjusted only if its
                            // vector is parallel to Z. A non-straight node is adjusted only if
                            // every route on its parent and branch sides is parallel to Z.
                            if (!isMove)
                            {
                                if (node.Movement.IsStraight())
                                {
                                    if (!node.Movement.Vector.IsParallel(Point.ZVector))
                                    {
                                        continue;
                                    }
                                    else
                                    {
                                        permitFlag = true;
                                    }
                                    
                                }
                                else
                                {
                                    Boolean permit = true;
                                    if (node.GetRouteNodeOfParentSide() != null)
                                    {
                                        if (!node.GetRouteNodeOfParentSide().Movement.Vector.IsParallel(Point.ZVector))
                                        {
                                            permit = false;
                                        }
                                    }
                                    for (int i = 0; i < node.BranchNodeCount; ++i)
                                    {
                                        if (!permit)
                                        {
                                            continue;
                                        }
                                        if (node.GetRouteNodeOfBranchSide(i) != null)
                                        {
                                            if (!node.GetRouteNodeOfBranchSide(i).Movement.Vector.IsParallel(Point.ZVector))
                                            {
                                                permit = false;
                                            }
                                        }
                                    }
                                    if (!permit)
                                    {
                                        continue;
                                    }
                                }
                            }
                            else
                            {
                                // When routes were moved, flexible bend nodes are adjusted and
                                // turnable nodes are skipped.
                                if (IsShapeFlexibleBendNode(node))
                                {
                                    permitFlag = true;
                                }
                                else
                                {

                                    if (node.Movement.CanTurn())
                                    {
                                        continue;
                                    }
                                    else
                                    {
                                        // Any other node is adjusted only if each adjacent route
                                        // that is not parallel to Z is itself in the selection.
                                        // Once one fails, the remaining branches are skipped.
                                        Boolean permitIfNodeEmplaceZVector = true;
                                        ContainerNode ifRouteNode = node.GetRouteNodeOfParentSide();
                                        if (ifRouteNode != null)
                                        {
                                            if (!ifRouteNode.Movement.Vector.IsParallel(Point.ZVector))
                                            {
                                                permitIfNodeEmplaceZVector =
                                                    permitIfNodeEmplaceZVector && SelList.ContainsSelection(ifRouteNode);
                                            }
                                        }

                                        for (int i = 0; i < node.BranchNodeCount; ++i)
                                        {
                                            if (!permitIfNodeEmplaceZVector)
                                            {
                                                continue;
                                            }
                                            ifRouteNode = node.GetRouteNodeOfBranchSide(i);
                                            if (ifRouteNode != null)
                                            {
                                                if (!ifRouteNode.Movement.Vector.IsParallel(Point.ZVector))
                                                {
                                                    permitIfNodeEmplaceZVector =
                                                        permitIfNodeEmplaceZVector &&
                                                        SelList.ContainsSelection(ifRouteNode);
                                                }
                                            }
                                        }

                                        if (!permitIfNodeEmplaceZVector)
                                        {
                                            continue; // 移動禁止標高点続行
                                        }
                                    }


                                }
                            }

                        }

                        // Reaching this line means the node passed its permit checks and will be
                        // moved vertically.
                        heightAdjustNodes.Add(node);
                    }
                }

                if (heightAdjustNodes.Count > 0)
                {
                    foreach (ContainerNode node in heightAdjustNodes)
                    {
                        double h;

                        // The height comes from GetBaseHeight (HeightBase 0 passed as 1), and the
                        // node moves only along Z. For example, an origin Z of 2500 and h of 3000
                        // give a move of (0,0,500).
                        h = height;
                        FacilityEntity facility = FindEntity(node.ID) as FacilityEntity;
                        if (facility != null)
                        {
                            h = facility.GetBaseHeight(((HeightBase == 0) ? 1 : HeightBase), height);
                        }

                        Point op = node.Movement.OrignPoint;
                        Point mv = new Point(0, 0, h - op.Z);
                        MoveNode(node, mv);
                        TrimNode(node);
                    }

                    #region 先に移動ノードの座標系復帰

                    // Chains are followed only through junction connections here; unlike
                    // AdjustHeight, there is no extension by GetAdjustHeightNodesByJunction.
                    foreach (ContainerNode node in heightAdjustNodes)
                    {

                        for (int i = 0; i < node.ParentNodeCount + node.BranchNodeCount; ++i)
                        {
                            var nodes = node.GetNodesToRouteNode(i);
                            if (IsConnectJunctionNode(nodes)) // 接続点触に限定したのは過去の双方向の履歴有です。 
                            {
                                // Reversal and clearing follow the same junction rule as in
                                // AdjustHeight, making a fixed node the chain's start.
                                if (nodes[0].Movement.CanChangeParts())
                                {
                                    nodes.Reverse();
                                }
                                else
                                {

                                    List<ContainerNode> is_conected_NewNodes = null;
                                    if (IsConnectJunctionNode(nodes[nodes.Count - 1], ref is_conected_NewNodes))
                                    {

                                        if (!object.ReferenceEquals(node, is_conected_NewNodes[is_conected_NewNodes.Count - 1]))
                                        {
                                            nodes.Clear();
                                        }

                                    }
                                }

                                // Realignment needs more than two nodes and a start whose parts
                                // cannot change.
                                if (nodes != null && 
                                    nodes.Count > 2 && 
                                    !nodes[0].Movement.CanChangeParts())
                                {

                                    ChainedItem chn1;
                                    chn1 = GetChainedItem(nodes[0], nodes[1]);

                                    if (chn1 != null)
                                    {

                                        
                                        Point zv = Point.ZVector; // XY平面ではないもの

                                        // For a non-vertical first item, each following node is
                                        // moved by the difference between its projection onto that
                                        // item and its own position. Route nodes use the start of
                                        // their line as that position and set isMove.
                                        if (!chn1.Vector.IsParallel(zv)) // 垂直以外の時
                                        {
                                            

                                            int j = 1;
                                            for (; j < nodes.Count; j++)
                                            {


                                                Point p = nodes[j].Movement.OrignPoint;
                                                if (nodes[j].Movement.IsRoute())
                                                {
                                                    Line l = nodes[j].Movement.GetLine();
                                                    p = l.S;
                                                    isMove = true;
                                                }


                                                Point mop = chn1.Project(p) - p;

                                                MoveNode(nodes[j], mop);

                                                // 移動ノードが複数の場合は次のノードも移動対象としますので、とりあえず強制的に選択対象にする
                                                if (!SelList.ContainsSelection(nodes[j]))
                                                {
                                                    SelList.AddSelection(nodes[j]);
                                                }


                                                // Moved nodes are marked RemakeMove. Route nodes
                                                // have the bit cleared again and leave the
                                                // selection, unless the chain's start was itself
                                                // height-adjusted.
                                                nodes[j].FlagOr = ContainerNode.WorkFlag.RemakeMove;
                                                if (nodes[j].Movement.IsRoute())
                                                {

                                                    if (!heightAdjustNodes.Contains(nodes[0]))
                                                    {
                                                        nodes[j].FlagXor = ContainerNode.WorkFlag.RemakeMove;
                                                        SelList.RemoveSelection(nodes[j]);
                                                    }

                                                }


                                            }

                                        }
                                        else
                                        {

                                            #region 始点が接続部源部材の森合終点の屈曲点を傾けない処理

                                            // For a vertical first item, the last node is
                                            // realigned only when this node is fixed and the last
                                            // node was not height-adjusted itself. It moves by the
                                            // offset between the first item's point and the
                                            // projection of the last item's point; it is marked,
                                            // selected and sets isMove, but is not made a
                                            // boundary.
                                            if (!node.Movement.CanChangeParts() && !heightAdjustNodes.Contains(nodes[nodes.Count - 1]))
                                            {


                                                int n2 = nodes.Count - 2;
                                                int n1 = nodes.Count - 1;
                                                ChainedItem chn2 = GetChainedItem(nodes[n1], nodes[n2]);
                                                if (chn2 != null)
                                                {
                                                    Point p = chn1.Project(chn2.Point);
                                                    Point mop = chn1.Point - p;
                                                    MoveNode(nodes[nodes.Count - 1], mop);

                                                    nodes[nodes.Count - 1].FlagOr = ContainerNode.WorkFlag.RemakeMove;
                                                    SelList.AddSelection(nodes[nodes.Count - 1]);
                                                    isMove = true;
                                                }

                                            }

                                            #endregion
                                        }
                                    }
                                    
                                    // The far end is trimmed whenever the chain met the size and
                                    // fixed-start conditions.
                                    TrimNode(nodes[nodes.Count - 1]);
                                }
                            }

                        }

                        TrimNode(node);
                    }

                    #endregion

                }
                #endregion

                #region 傾斜ノードの値を見直し

                // This review runs only when something moved a route.
                if (isMove)
                {


                    foreach (ContainerNode node in SelList.Selection)
                    {
                        if (node.Movement.IsRoute())
                        {
                            continue;
                        }

                        if (!node.IsMainNode())
                        {
                            continue;
                        }

                        // The facility is searched only among the passed entities, so nodes
                        // outside them take the branch with no facility; pipe cells are left out.
                        FacilityEntity facilyEntity = entities.Find(node.ID) as FacilityEntity;
                        if (facilyEntity != null)
                        {
                            if (facilyEntity.IsPipe_Cell())
                            {
                                continue;
                            }

                        }


                        if (!SelList.ContainsBoundary(node))
                        {
                            Point planeNormalVector = Point.ZVector;
                            // A node with a route parallel to Z becomes a boundary with a drop,
                            // unless it is already one.
                            if (GetRouteNode_ParalleVector(node, planeNormalVector) != null)
                            {
                                SelList.AddBoundary(node);
                                SelList.AddDrop(node, SetDrop(node));
                            }
                            else
                            {

                                // With changeable parts and a known facility, the node is moved so
                                // that the chained item at the port facing nodes[1] centres on the
                                // far end's route point. For example, p (1000,0,3000) and centre
                                // (1000,0,2950) give a move of (0,0,50); near-zero moves are
                                // skipped.
                                if (node.Movement.CanChangeParts())
                                {
                                    if (facilyEntity != null)
                                    {

                                        var nodes = node.GetNodesToRouteNode(0);
                                        if (nodes != null && nodes.Count > 1)
                                        {
                                            short portNo = (short)node.GetPortNo(nodes[1]);

                                            ChainedItem chn = facilyEntity.GetChainedItem(portNo);

                                            if (chn != null)
                                            {
                                                Point p = nodes[nodes.Count - 1].GetRoutePointOfNodeSide(node);
                                                Point pp = p;
                                                Point q = chn.CenterPoint;

                                                Point r = p - q;

                                                if (!r.IsNear())
                                                {
                                                    MoveNode(node, r);
                                                }
                                            }
                                        }
                                    }
                                    else
                                    {
                                        // Without a facility, a node whose route neighbours are
                                        // all selected gets a reset origin and stays selected;
                                        // otherwise it becomes a boundary with a drop.
                                        Boolean permitRemove = true;

                                        for (int i = 0; i < node.NodeCount && permitRemove; ++i)
                                        {
                                            ContainerNode rtNode = node.GetRouteNode(i);
                                            if (rtNode != null)
                                            {
                                                if (!SelList.ContainsSelection(rtNode))
                                                {
                                                    permitRemove = false;
                                                }
                                            }
                                        }

                                        if (permitRemove)
                                        {
                                            SetOrignPoint(node);
                                            continue;
                                        }

                                        SelList.AddBoundary(node);
                                        SelList.AddDrop(node, SetDrop(node));
                                    }

                                }
                            }
                        }
                    }

                    // Every boundary node except flexible bend nodes is trimmed.
                    foreach (ContainerNode node in SelList.Boundary)
                    {

                        if (IsShapeFlexibleBendNode(node))
                        {
                            continue;
                        }

                        TrimNode(node);
                    }

                    #region RouteNode 削除処理

                    // Route nodes returned by DeleteInversionRouteNode are removed from the
                    // boundary, drop and selection lists before the route is cleared from the
                    // selection list.
                    List<ContainerNode> deleteRouteNodes = DeleteInversionRouteNode(SelList);
                    if (deleteRouteNodes != null && deleteRouteNodes.Count > 0)
                    {
                        bool important = false;
                        foreach (ContainerNode node in deleteRouteNodes)
                        {
                            // The flag becomes true once any removed node cannot turn, and then
                            // stays true.
                            important = (node.Movement.CanTurn()) ? important : true;
                            if (SelList.ContainsBoundary(node))
                            {
                                SelList.RemoveBoundary(node);

                                SelList.RemoveDrop(node);
                            }
                            if (SelList.ContainsSelection(node))
                            {
                                SelList.RemoveSelection(node);
                            }
                        }

                        if (important)
                        {
                            // The information message says that valves, dampers or similar items
                            // partway along a vertical pipe were deleted.
                            Application.Message.Stock.Information("竪管途中にあった弁類や、ダンパーなどが削除されました");
                        }


                        SelList.RemoveRouteFromSelectionList();
                    }

                    #endregion
                }
                #endregion



                #region グループ作成

                // Rebuilds the group with the slope, separate, angle and flange options; both
                // trailing arguments are false.
                Point RemakeOP = Point.ZVector;

                ReplaceSelectionGroups(SelList, RemakeOP, null, false, slopeFlag, separateFlag, angle, lockedFlange, false, false);



                #endregion


            } // end of foreach selectionNodes

            #region 標高点の屈曲長さの調整

            // TiltJunction runs only after every group has been replaced, and then on each
            // selected node whose IsNone is false.
            foreach (SelectionNodes selList in selectionNodes)
            {
                foreach (ContainerNode node in selList.Selection)
                {
                    
                    if (!node.IsNone())
                    {
                        TiltJunction(node);
                    }
                   
                    
                }

            }

            #endregion

            #region parts 作成

            // Parts are created once for all groups, and then SeparateCreateParts runs.
            CreateParts(0, null);
            SeparateCreateParts();

            #endregion


            // Every path through the method returns true.
            return true;

        }





    }
}
