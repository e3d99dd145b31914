/*
 * Places joint parts for a container node and adds notch nodes at the far ends of its routes.
 * CreateJointAndNotch resolves the node's parts subset and calls CreateJoint, which decides
 * whether the node's entity must be rebuilt. When it must, CreateJoint gets the replaced shape
 * items, chooses a PartsID (from the full path, from the path, or by searching the subset),
 * corrects that ID through a series of CreateJoint_ helpers, then creates or reuses the entity and
 * fills it through a fixed fallback chain of data setters. After the joint exists,
 * CreateJointAndNotch walks each parent and branch route and calls AddNotchNode on the route's
 * last node when the route qualifies, then clears the node's cut paths. The remaining private
 * helpers serve CreateJoint: one redirects rectangular-duct IDs to a neighbour's subset, and the
 * others compare shape types or re-search an entity's PartsID.
 */
using ValleLia.Databases;
using ValleLia.Entities.FacilityItems;
using ValleLia.Math;
using ValleLia.Tools;
using System;
using System.Collections.Generic;

namespace ValleLia.Entities.Facility
{
    public partial class Container : SystemEntity, IMove, IFireCompartmentRoute
    {
        // 継手の配置
        private FacilityEntity CreateJointAndNotch(ContainerNode node, PartsSubSet subset, uint layerID, Size size, int isShaftCopyMode, bool notchSize)
        {
            FacilityEntity entity = null;
            ChainedItems items = null;

            // A null node returns null before any lookup or entity creation takes place.
            if (node == null)
            {
                return null;
            }

            // The caller's subset is reused only when its ID matches the node's PartsSubSetID;
            // otherwise it is looked up again, and the `as` cast leaves it null if the entity
            // found is not a PartsSubSet.
            if (subset == null || subset.ID != node.PartsSubSetID)
            {
                subset = FindEntity(node.PartsSubSetID) as PartsSubSet;
            }

            // CreateJoint returns null when the node's movement cannot change parts, so entity and
            // items can both be null from here on.
            entity = CreateJoint(node, subset, layerID, size);

            if (entity != null)
            {
                // The new entity's chained items are one of the conditions that keep the route
                // loop below running.
                items = entity.ChainedItems;

                //シャフトコピー
                if (isShaftCopyMode >= 0)
                {
                    // isShaftCopyMode is a three-way switch: a negative value (the -1 passed by
                    // the short overload) leaves IsShaft untouched, 0 clears it, and any positive
                    // value such as 2 sets it.
                    entity.IsShaft = (isShaftCopyMode == 0) ? false : true;
                }
            }

            List<ContainerNode> nodeList = null;

            bool isNotch = false;
            // Both cut-path flags are captured before the loop because the paths they test are
            // cleared after it; each also requires a Proxy movement.
            bool isCutPathShape = (node.WorkPath != null && node.WorkPath.Count > 0 && node.Movement.IsProxy()) ? true : false;
            bool isFullCutPathShape = (node.WorkFullPath != null && node.WorkFullPath.Count > 0 && node.Movement.IsProxy()) ? true : false;
            int i = 0;
            // A node with no parent or branch nodes skips the loop entirely, so nodeList stays
            // null and the work paths below are not cleared.
            if (i < node.ParentNodeCount + node.BranchNodeCount)
            {
                // The condition is re-tested before every route. The loop continues while the
                // entity has chained items, or the node is a proxy, or a saved node (ID not 0)
                // cannot change parts. It ends through the break once index i has visited every
                // parent and branch route, and if the condition fails on the first test no notch
                // is added at all.
                while ((items != null && items.Count > 0) || ((node.Movement.IsProxy()) || (!node.Movement.CanChangeParts() && node.ID != 0)))
                {
                    // nodeList runs from the i-th neighbour toward the route node on the other
                    // side; its last entry is the node that receives the notch.
                    nodeList = node.get_Node(i).GetNodesToRouteNodeOfOtherNodeSide(node);

                    isNotch = false;

                    if (nodeList != null)
                    {
                        if (nodeList.Count > 1)
                        {
                            // Chains of 2 or 3 nodes count as a notch at once. Longer chains need
                            // an inner node with a non-empty work path. Example: Count 3 gives
                            // isNotch true; Count 5 leaves it false and checks the nodes at
                            // indices 1 to 3.
                            isNotch = (nodeList.Count >= 4) ? false : true;

                            int nodeLoop = 1;
                            // Only the inner nodes, from index 1 to Count-2, are examined. The
                            // while ends either at the first inner node with a non-empty WorkPath
                            // or WorkFullPath, which sets isNotch, or after the last inner node.
                            if (nodeLoop < nodeList.Count - 1)
                            {
                                while (isNotch == false)
                                {
                                    if (nodeList[nodeLoop].WorkPath != null)
                                    {
                                        isNotch = (nodeList[nodeLoop].WorkPath.Count <= 0) ? isNotch : true;
                                    }
                                    if (nodeList[nodeLoop].WorkFullPath != null)
                                    {
                                        isNotch = (nodeList[nodeLoop].WorkFullPath.Count <= 0) ? isNotch : true;
                                    }

                                    nodeLoop = nodeLoop + 1;
                                    if (nodeLoop >= nodeList.Count - 1)
                                    {
                                        break;
                                    }
                                }
                            }
                        }
                        // A notch is also forced when the node itself has a shape or attribute
                        // remake pending, or when it entered with cut paths, even if the route
                        // alone would not qualify.
                        if (nodeList.Count > 1)
                        {
                            if (isNotch == true || node.IsOnRemakeShape() == true || node.IsOnRemakeAttribute() == true ||
                                    isCutPathShape == true || isFullCutPathShape == true)
                            {
                                // The subset variable switches to the far node's subset and
                                // carries over into the next route's iteration, where the same ID
                                // check runs again.
                                if (subset == null || subset.ID != nodeList[nodeList.Count - 1].PartsSubSetID)
                                {
                                    subset = FindEntity(nodeList[nodeList.Count - 1].PartsSubSetID) as PartsSubSet;
                                }
                                // The current node is passed as the node the notch belongs to;
                                // notchSize is forwarded unchanged from the caller.
                                AddNotchNode(nodeList[nodeList.Count - 1], subset, layerID, size, node, null, null, notchSize);
                            }
                        }
                    }

                    // The index is advanced by hand, and the break ends the loop once every parent
                    // and branch route has been visited.
                    i = i + 1;
                    if (i >= node.ParentNodeCount + node.BranchNodeCount)
                    {
                        break;
                    }
                }
            }

            // The paths are cleared only when the last route lookup returned a list; if there were
            // no routes, or the final lookup gave null, they are kept.
            if (isCutPathShape == true && nodeList != null)
            {
                node.WorkPath.Clear();
            }
            if (isFullCutPathShape == true && nodeList != null)
            {
                node.WorkFullPath.Clear();
            }

            // Keeps this container reachable until the method has finished with it.
            System.GC.KeepAlive(this);

            return entity;
        }

        private FacilityEntity CreateJointAndNotch(ContainerNode node, PartsSubSet subset, uint layerID, Size size)
        {
            // Uses -1 so IsShaft is left as it is, and false for notchSize.
            return CreateJointAndNotch(node, subset, layerID, size, -1, false);
        }

        private FacilityEntity CreateJoint(ContainerNode node, PartsSubSet subset, FacilityCommonAttribute commonAttribute, ref bool notFindSize)
        {
            ChainedItems items = null;
            PartsID partsID = null;
            bool isRemake = false;
            bool sameShapeType;
            List<ContainerNode> nodeList2;
            List<ContainerNode> nodeList;
            int findType;
            int portNo;
            FacilityEntity nextEntity;
            ChainedItem nextConnectInfo;
            ChainedItem removeItem;
            ChainedItem addItem;
            FacilityEntity entity = null;
            FacilityEntity entityCandidate = null;
            double settingHeight = 0;
            PartsSubSetJointData.FindResult findResult = PartsSubSetJointData.FindResult.Match;
            string debugString = null;
            string newShape = null;
            string shapeType = null;
            string category = null;
            PartsItem partsItem = null;
            string tmpRamakeOfCancel;
            bool isSetEntityData;
            string propertyName;
            int tmpCount;
            bool deleteEntityCandidate = false;
            int branchCount;
            bool AlignmentReverse_BranchPort;

            // Reset on every call; it becomes true only when a path search reports a size-up
            // result, and it is returned to the caller through ref.
            notFindSize = false;

            if (node == null)
            {
                return null;
            }

            // A node whose parts cannot change is only revised to a junction, and null is
            // returned. CreateJointAndNotch then sets no shaft flag and uses no chained items.
            if (!node.Movement.CanChangeParts())
            {
                CreateJoint_ReviseEntityToJunction(node);
                return null;
            }

            entity = null;
            entityCandidate = null;
            settingHeight = 0;

            // A saved node (non-zero ID) supplies the entity to update. Otherwise WorkID supplies
            // a candidate entity, which is deleted at the end if CreateJoint_CreateEntity marks it
            // for deletion.
            if (node.ID != 0)
            {
                entity = FindEntity(node.ID) as FacilityEntity;

                if (entity is Burring)
                {
                    // The burring's setting height is read before the entity can be replaced and
                    // is later passed to CreateJoint_RecoverWedgeToPosition.
                    settingHeight = (entity as Burring).SettingHeight;
                }
            }
            else if (node.WorkID != 0)
            {
                entityCandidate = FindEntity(node.WorkID) as FacilityEntity;
            }

            // The full rebuild runs for a remake node, for main-node attribute, size, new-entity
            // or around-route-move flags, or for a node that is not a boundary module node.
            // Otherwise an existing entity only receives purpose and alignment (see the else-if
            // below).
            isRemake = node.IsRemake();
            if (isRemake == true || (node.GetMainNode().IsOnRemakeAttribute() || node.GetMainNode().IsOnRemakeSize() || node.GetMainNode().IsOnNewEntityFlag() || node.GetMainNode().IsOnRemakeMove_AroundRouteNode() || !IsBoundaryModuleNode(node, true)))
            {
                Point MoveBeforeECenter;

                bool sizeFlag;
                bool unfixedSize = false;

                // sizeFlag starts true and is updated by ReplaceShape; it later gates
                // CreateJoint_RecoverPartsAlignmentToEl.
                sizeFlag = true;
                MoveBeforeECenter = new Point(0, 0, 0);

                items = null;
                // A subset still null after this lookup leaves items null, and the entity is then
                // deleted by the final else branch of this block.
                if (subset == null)
                {
                    //形状サブセットを取得する
                    subset = FindEntity(node.PartsSubSetID) as PartsSubSet;
                }
                if (subset != null)
                {
                    items = ReplaceShape(subset, node, entity, ref sizeFlag, ref unfixedSize, ref MoveBeforeECenter);
                    //items         :配列(IN/OUT)       継手の形状データ(形状置換を行った結果)
                    //sizeFlag      :フラグ(OUT)        サイズ形状が存在した
                    //unfixedSize   :フラグ(OUT)        サイズ形状が確定していない
                    //MoveBeforeECenter     :座標(OUT)  移動前の図形の中心
                }
                // Without any replaced shape items there is nothing to place, so the else branch
                // below deletes the entity.
                if (items != null && items.Count > 0)
                {
                    //形状配列に変更があるので、サイズ変更をする

                    if (entity != null)
                    {
                        // An existing entity's UnfixedSize replaces the value from ReplaceShape;
                        // it is written back to the entity after placement.
                        unfixedSize = entity.UnfixedSize;
                    }

                    //ProxyPathの編集
                    NodeToProxyForNodeWorkPath(node);

                    debugString = "";

                    // The PartsID is chosen in priority order. A full path is used as given, with
                    // no subset search. A partial path is resolved with FindByPath. With neither
                    // path, the ID comes from a subset search that depends on whether an entity
                    // already exists.
                    partsID = new PartsID(node.GetWorkFullPath());
                    if (partsID != null && partsID.IsEmpty() == false)
                    {
                        //完全継手指定あり

                        if (Application.Debug && Application.get_Debug("SavePartsSearchItem"))
                        {
                            // Search descriptions are built only when both Application.Debug and
                            // the SavePartsSearchItem debug switch are on; they are stored on the
                            // entity as properties later.
                            debugString = "検索情報(FullPath指定)\n 形状タイプ(" + node.ShapeType + ")\n" + items.DebugString;
                        }

                        //形状に変更点がある
                        if (subset.IsElRack())
                        {
                            //電線ラックの場合、形状バリエーションの切替を行う
                            SetElTypeChangePath(node, partsID);
                        }
                    }
                    else
                    {
                        partsID = new PartsID(node.GetWorkPath());
                        if (partsID != null && partsID.IsEmpty() == false)
                        {
                            //継手指定あり

                            if (Application.Debug && Application.get_Debug("SavePartsSearchItem"))
                            {
                                debugString = "検索情報(Path指定)\n 形状タイプ(" + node.ShapeType + ")\n" + items.DebugString;
                            }

                            //形状に変更点がある
                            if (subset.IsElRack())
                            {
                                //電線ラックの場合、形状バリエーションの切替を行う
                                SetElTypeChangePath(node, partsID);
                            }

                            // Rectangular metal duct paths may get a new folder, and the node may
                            // get a new subset, before the search. Because subset is passed by
                            // ref, FindByPath below searches the possibly replaced subset.
                            if (FacilityEntity.IsRectMetalDuctParts(partsID))
                            {
                                //角ダクトは専用の処理で対応する

                                CreateJoint_RectDuctPartsChangePath(node, partsID, ref subset, items);
                            }

                            //対象の継ぎ手の選択
                            findResult = PartsSubSetJointData.FindResult.Match;
                            AlignmentReverse_BranchPort = false;
                            // FindByPath resolves the path against the shape items and the port
                            // chosen by GetFindPortNo. It reports through ref whether the branch
                            // port alignment is reversed and how closely the part matched.
                            partsID = subset.FindByPath(partsID, items, GetFindPortNo(node), IsDoubleChangeCommand(), ref AlignmentReverse_BranchPort, ref findResult);
                            // Either size-up result means no part of the exact size was found,
                            // which the caller learns through notFindSize.
                            if (findResult == PartsSubSetJointData.FindResult.Sizeuped || findResult == PartsSubSetJointData.FindResult.SizeupedPartCondition)
                            {
                                notFindSize = true;
                            }

                            //逆方向指定の場合、Movementの情報を修正する
                            ReversePartsAlignmentInfo(node, items, GetFindPortNo(node), AlignmentReverse_BranchPort);
                        }
                        else
                        {
                            //"S"継手の指定を"M"継手へ変更した場合、既存の要素を削除する

                            if (node.IsMainNode() && node.IsJoint())
                            {
                                // The existing entity is dropped when all of these hold: the node
                                // is a main joint node with shape type "S" or "S(S)", it has
                                // exactly two routes, the entity's shape type is something other
                                // than "S", and the far ends of the two routes differ in whether
                                // their subset is a flanged pipe. Setting node.ID to 0 makes the
                                // code below treat the node as a new placement.
                                if (entity != null)
                                {
                                    if (node.ShapeType == "S" || node.ShapeType == "S(S)")
                                    {
                                        if (node.ParentNodeCount + node.BranchNodeCount == 2)
                                        {
                                            if (!string.IsNullOrEmpty(entity.PartsShapeType) && entity.PartsShapeType != "S")
                                            {
                                                nodeList = node.GetNodesToRouteNode(0);
                                                nodeList2 = node.GetNodesToRouteNode(1);

                                                if (nodeList != null && nodeList2 != null)
                                                {
                                                    if (nodeList.Count > 1 && nodeList2.Count > 1)
                                                    {
                                                        if (IsFlangedPipeSubset(nodeList[nodeList.Count - 1]) != IsFlangedPipeSubset(nodeList2[nodeList2.Count - 1]))
                                                        {
                                                            nextEntity = null;
                                                            findType = -1;
                                                            portNo = -1;
                                                            nextConnectInfo = null;

                                                            // Because the two far ends differ in flanged-pipe
                                                            // status, exactly one of these two blocks runs. It
                                                            // collects the joint's port toward that side, the
                                                            // far node's port back toward the joint, and the far
                                                            // node's entity and connect info.
                                                            if (IsFlangedPipeSubset(nodeList[nodeList.Count - 1]) == false)
                                                            {
                                                                portNo = node.GetPortNo(nodeList[1]);
                                                                findType = nodeList[nodeList.Count - 1].GetPortNo(nodeList[nodeList.Count - 2]);
                                                                nextConnectInfo = GetConnectInfo(nodeList[nodeList.Count - 1], subset);
                                                                nextEntity = FindFacilityEntity(nodeList[nodeList.Count - 1]);
                                                                // && binds tighter than ||, so nextEntity is cleared
                                                                // when the far entity lacks a chained item at
                                                                // findType, or whenever items has no entry for
                                                                // portNo.
                                                                if (nextEntity != null && nextEntity.get_ChainedItem((short)findType) == null || items.ContainsKey((short)portNo) == false)
                                                                {
                                                                    nextEntity = null;
                                                                }
                                                            }
                                                            if (IsFlangedPipeSubset(nodeList2[nodeList2.Count - 1]) == false)
                                                            {
                                                                portNo = node.GetPortNo(nodeList2[1]);
                                                                findType = nodeList2[nodeList2.Count - 1].GetPortNo(nodeList2[nodeList2.Count - 2]);
                                                                nextConnectInfo = GetConnectInfo(nodeList2[nodeList2.Count - 1], subset);
                                                                nextEntity = FindFacilityEntity(nodeList2[nodeList2.Count - 1]);
                                                                if (nextEntity != null && nextEntity.get_ChainedItem((short)findType) == null || items.ContainsKey((short)portNo) == false)
                                                                {
                                                                    nextEntity = null;
                                                                }
                                                            }

                                                            if (nextEntity != null && nextConnectInfo != null)
                                                            {
                                                                // Connect and insert type names are cleared on both
                                                                // facing ends, and the new item takes the far end's
                                                                // pipe type name so both sides of the connection
                                                                // agree.
                                                                removeItem = nextEntity.get_ChainedItem((short)findType);
                                                                if (removeItem != null)
                                                                {
                                                                    removeItem.ConnectTypeName = "";
                                                                    removeItem.InsertTypeName = "";
                                                                    nextEntity.UpdateChainedItem(removeItem);
                                                                }
                                                                // The key is known to exist here, because nextEntity
                                                                // survives only when items contains portNo.
                                                                addItem = items[(short)portNo];
                                                                if (addItem != null)
                                                                {
                                                                    addItem.ConnectTypeName = "";
                                                                    addItem.InsertTypeName = "";
                                                                    addItem.PipeTypeName = nextConnectInfo.PipeTypeName;
                                                                }
                                                            }

                                                            // The old entity is deleted even when no
                                                            // neighbouring item was updated.
                                                            entity.Delete();
                                                            entity = null;
                                                            node.ID = 0;
                                                        }
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                            }

                            if (entity != null)
                            {
                                //変化のある継手の配置展開

                                if (node.Movement.CanTurn() && ((node.ParentNodeCount + node.BranchNodeCount) != 1 || node.IsOnRemakeAttribute()))
                                {
                                    //旧継ぎ手の形状と、置換後の形状タイプが一致しているか調べる
                                    sameShapeType = CreateJoint_IsSameShapeType(node, entity);

                                    if (sameShapeType)
                                    {
                                        //分岐数の変わらない分岐異径管の場合は、形状が変わっていない場合、置き換えを行わない
                                        if (node.IsOnRemakeShape())
                                        {
                                            // For branch or separator entities under a shape
                                            // remake, any new item whose vector the old entity
                                            // lacks revokes sameShapeType. The exceptions are a
                                            // count of 3 on a separator, or a count of 1 or 2 on a
                                            // branch. Example: count 2 on an IsBranch2 entity
                                            // keeps it; count 3 on an IsBranch entity revokes it.
                                            if (entity.IsBranch() || entity.IsBranch2() || entity.IsBranch3() || entity.IsSeparater() || entity.IsSeparater3())
                                            {
                                                if (entity.ChainedItems != null)
                                                {
                                                    foreach (ChainedItem item in items.Dictionary.Values)
                                                    {
                                                        if (entity.ChainedItems.FindVector(item.Vector) < 0)
                                                        {
                                                            // The value from GetParentPortNo is used as the
                                                            // branch count in the tests below.
                                                            branchCount = GetParentPortNo(node);
                                                            if (branchCount == 3)
                                                            {
                                                                if (!entity.IsSeparater() && !entity.IsSeparater3())
                                                                {
                                                                    sameShapeType = false;
                                                                    break;
                                                                }
                                                            }
                                                            else if ((branchCount != 1 && branchCount != 2) || (!entity.IsBranch() && !entity.IsBranch2() && !entity.IsBranch3()))
                                                            {
                                                                sameShapeType = false;
                                                                break;
                                                            }
                                                        }
                                                    }
                                                }
                                            }
                                        }
                                    }

                                    // When the type is unchanged, the helper looks for a part in
                                    // the same shape family. Otherwise a separate helper searches
                                    // the subset for a part of the new shape type.
                                    if (sameShapeType)
                                    {
                                        //継ぎ手の形状タイプは、変更なし
                                        partsID = CreateJoint_GetPartsIDToRemakeTurnEntity_SameShapeType(node, entity, subset, items);
                                        if (Application.Debug && Application.get_Debug("SavePartsSearchItem"))
                                        {
                                            debugString = "検索情報(材料サブセット検索-同じ形状)\n 形状タイプ(" + node.ShapeType + ")\n" + items.DebugString;
                                        }
                                    }
                                    else
                                    {
                                        //継ぎ手の形状タイプに変更あり
                                        partsID = CreateJoint_GetPartsIDToRemakeTurnEntity(node, entity, subset, items);
                                        if (Application.Debug && Application.get_Debug("SavePartsSearchItem"))
                                        {
                                            debugString = "検索情報(材料サブセット検索-異なる形状)\n 形状タイプ(" + node.ShapeType + ")\n" + items.DebugString;
                                        }
                                    }
                                }
                                else if (entity.IsPipe_Sprinkler())
                                {
                                    //継ぎ手指定が無かったら、自身の継ぎ手指定を使用する
                                    partsID = entity.PartsID;
                                    if (Application.Debug && Application.get_Debug("SavePartsSearchItem"))
                                    {
                                        debugString = "検索情報(材料サブセット検索-スプリンクラー)\n 形状タイプ(" + node.ShapeType + ")\n" + items.DebugString;
                                    }
                                }
                                else
                                {
                                    //弁類、ダンパー他

                                    partsID = CreateJoint_GetPartsIDToRemakeEntity(node, entity, subset, items);
                                    if (Application.Debug && Application.get_Debug("SavePartsSearchItem"))
                                    {
                                        debugString = "検索情報(材料サブセット検索-弁類やダンパー)\n 形状タイプ(" + node.ShapeType + ")\n" + items.DebugString;
                                    }
                                }
                            }
                            else
                            {
                                //新規配置

                                partsID = CreateJoint_GetPartsIDToNewEntity(node, subset, items);
                                if (Application.Debug && Application.get_Debug("SavePartsSearchItem"))
                                {
                                    debugString = "検索情報(材料サブセット検索-新規)\n 形状タイプ(" + node.ShapeType + ")\n" + items.DebugString;
                                }
                            }
                        }
                    }

                    //"チェック中"部品の継手側で、かつ"チェック中"部品を含むフォルダ名を持ってない場合は
                    //"チェック中"部品名を削除する
                    CreateJoint_RevisePartsIDForQuestionParts(ref partsID, node, items);

                    //逆転の制御
                    NodeToProxy(ref node, ref partsID, ref entity);

                    CreateJoint_RecoverPartsIDToCubeCylinderBumpHopper(ref partsID, node, subset, items);

                    // An empty ID after all revisions deletes the entity in the matching else
                    // branch.
                    if (partsID != null && partsID.IsEmpty() == false)
                    {
                        partsItem = null;
                        newShape = null;
                        shapeType = null;
                        category = null;

                        // The item and names are read again if the pipe-bend revision changed
                        // partsID, so they match the final ID. The ELRack revision that follows
                        // does not read them again.
                        CreateJoint_GetPartsItemAndNames(partsID, ref partsItem, ref newShape, ref shapeType, ref category);

                        if (CreateJoint_RevisePartsIDForPipeBend(newShape, shapeType, category, node, subset, ref partsID))
                        {
                            CreateJoint_GetPartsItemAndNames(partsID, ref partsItem, ref newShape, ref shapeType, ref category);
                        }

                        CreateJoint_RevisePartsIDForELRack(subset, ref partsID);

                        // A PartsID with no parts item also leads to deletion of the entity.
                        if (partsItem != null)
                        {
                            if (sizeFlag)
                            {
                                CreateJoint_RecoverPartsAlignmentToEl(partsItem, node, items, entity);
                            }

                            CreateJoint_RecoverPartsAlignmentTolimitAngleSocket(partsItem, node, items, MoveBeforeECenter);

                            CreateJoint_RecoverPartsAlignmentToDuctJoint(node, partsID, entity);

                            CreateJoint_RecoverMovementType(partsItem, node);

                            bool isSpiralSheetRotation = false;

                            bool isElRackBend = false;
                            // Whether the old entity is an ElRackBend is captured now, because
                            // CreateJoint_CreateEntity may replace entity. The flag is used later
                            // by CreateJoint_SetEntityDataToElRackParts.
                            ElRackBend eb = entity as ElRackBend;
                            if (eb != null)
                            {
                                isElRackBend = eb.IsElRackBendEntity();
                            }

                            ChainedItem orgMonteChainedItem = null;
                            // For a flange on a single-route node, the old chained item 2 is saved
                            // before replacement and later passed to
                            // CreateJoint_SetEntityDataToJoint.
                            if (entity != null && entity.IsFlange())
                            {
                                if (node.ParentNodeCount + node.BranchNodeCount == 1)
                                {
                                    orgMonteChainedItem = entity.GetChainedItem((short)2);
                                }
                            }

                            // This call may create a new entity or reuse the current one. It
                            // reports through ref whether a spiral sheet is rotated and whether
                            // the work candidate should be deleted at the end.
                            CreateJoint_CreateEntity(node, newShape, shapeType, category, commonAttribute, ref entity, ref isSpiralSheetRotation, ref entityCandidate, ref deleteEntityCandidate);

                            if (entity != null)
                            {
                                // Single entities, and entities with any viewport IDs, go through
                                // SetSingleToDouble.
                                if (entity.IsSingle() || entity.ViewportIDCount() > 0)
                                {
                                    SetSingleToDouble(node, entity);
                                }

                                CreateJoint_SetEntityDataToChip(entity, node);

                                entity.PurposeID = node.PurposeID;

                                //配置確定
                                entity.PartsID = partsID;

                                // With the debug switch on and a search description present, the
                                // text goes under the first unused name in the sequence. Example:
                                // if DebugPartsSearchItem and DebugPartsSearchItem1 exist, it is
                                // stored as DebugPartsSearchItem2, so earlier entries are kept.
                                if (Application.Debug)
                                {
                                    if (Application.get_Debug("SavePartsSearchItem") && !string.IsNullOrEmpty(debugString))
                                    {
                                        propertyName = "DebugPartsSearchItem";
                                        tmpCount = 1;
                                        while (entity.ContainsProperty(propertyName))
                                        {
                                            propertyName = "DebugPartsSearchItem" + tmpCount;
                                            tmpCount = tmpCount + 1;
                                        }
                                        entity.SetPropertyValue(propertyName, debugString);
                                    }
                                    else
                                    {
                                        // Otherwise the numbered debug properties are reset in
                                        // sequence, stopping at the first name that is missing,
                                        // and the question-parts error text is reset too.
                                        propertyName = "DebugPartsSearchItem";
                                        tmpCount = 1;
                                        while (entity.ContainsProperty(propertyName))
                                        {
                                            entity.ResetPropertyValue(propertyName);
                                            propertyName = "DebugPartsSearchItem" + tmpCount;
                                            tmpCount = tmpCount + 1;
                                        }
                                        entity.ResetPropertyValue("DebugQuestionPartsErrString");
                                    }
                                }

                                tmpRamakeOfCancel = null;
                                // A PartsReverse parameter overrides ReverseX. When the value
                                // flips, Vector and Normal are negated so the alignment stays
                                // consistent. The result is written to node.Movement first, so the
                                // copy to the entity below includes it.
                                if (entity.GetParameter("PartsReverse", ref tmpRamakeOfCancel))
                                {
                                    PartsAlignmentInfo reverseAlignmentInfo;
                                    reverseAlignmentInfo = node.Movement.PartsAlignmentInfo;
                                    bool prevReverseX = reverseAlignmentInfo.ReverseX;
                                    bool reverseX = StringConvert.ToBoolean(tmpRamakeOfCancel);
                                    reverseAlignmentInfo.ReverseX = reverseX;
                                    if (prevReverseX != reverseX)
                                    {
                                        reverseAlignmentInfo.Vector *= -1.0;
                                        reverseAlignmentInfo.Normal *= -1.0;
                                    }
                                    node.Movement.Set(reverseAlignmentInfo);
                                }

                                PartsAlignmentInfo partsAlignmentInfo;
                                partsAlignmentInfo = node.Movement.PartsAlignmentInfo;
                                entity.PartsAlignmentInfo = partsAlignmentInfo;

                                entity.UnfixedSize = unfixedSize;

                                //特殊属性部品に対して処理
                                isSetEntityData = CreateJoint_SetEntityDataToChamber(entity, node, items);
                                if (isSetEntityData == false)
                                {
                                    isSetEntityData = CreateJoint_SetEntityDataToValve(entity, node, items);
                                    if (isSetEntityData == false)
                                    {
                                        isSetEntityData = CreateJoint_SetEntityDataToCell(entity, node, items);
                                        if (isSetEntityData == false)
                                        {
                                            //継ぎ手の情報を設定（ダクト）
                                            isSetEntityData = CreateJoint_SetEntityDataToDuctParts(entity, node, items, subset, isSpiralSheetRotation);
                                            if (isSetEntityData == false)
                                            {
                                                isSetEntityData = CreateJoint_SetEntityDataToElRackParts(entity, node, items, isElRackBend);
                                                if (isSetEntityData == false)
                                                {
                                                    isSetEntityData = CreateJoint_SetEntityDataToJoint(entity, node, subset, orgMonteChainedItem);
                                                    if (isSetEntityData == false)
                                                    {
                                                        isSetEntityData = CreateJoint_SetEntityDataToElBusDuctJoint(entity, node);
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                                // Hidden viewport IDs are applied whether or not a setter handled
                                // the entity.
                                CreateJoint_SetEntityDataHideViewportIDs(entity, node);

                                // The missing-shape error is raised only when no setter handled
                                // the entity, the parts item has no parts, and the ID is not a
                                // question-display ID.
                                if (isSetEntityData == false)
                                {
                                    if (partsItem.Parts == null || partsItem.Parts.Count == 0)
                                    {
                                        if (entity.PartsID != null && !entity.PartsID.IsQuestionDispPartsID())
                                        {
                                            ValleLia.Application.Message.Stock.Error("図形が登録されていません(" + entity.PartsID.FullID + ")");
                                        }
                                    }
                                }

                                CreateJoint_RecoverWedgeToPosition(entity, node, items, settingHeight);

                                CreateJoint_RecoverNotchToSymbol(entity, node);

                                CreateJoint_RecoverRemakeAttributeShapType(entity, node);

                                // The entity's single un-continuum display flag follows the
                                // application's PlanMode.
                                entity.SingleUnContinuumDisp = ValleLia.Application.PlanMode;

                                entity.CreateQuestionDispChainedItemNo();

                                // When auto insulation is on, its thickness is copied into
                                // InsulationThickness.
                                if (entity.IsAutoInsulation)
                                {
                                    //自動保温がONならautoInsulationのThicknessをinsulationThicknessに入れる
                                    entity.InsulationThickness = entity.GetAutoInsulationThickness();
                                }
                            }
                        }
                        else
                        {
                            CreateJoint_DeleteEntity(node, ref entity);
                        }
                    }
                    else
                    {
                        CreateJoint_DeleteEntity(node, ref entity);
                    }
                }
                else
                {
                    CreateJoint_DeleteEntity(node, ref entity);
                }
            }
            else if (entity != null)
            {
                //任意の配置情報をコピーする
                entity.PurposeID = node.PurposeID;

                PartsAlignmentInfo partsAlignmentInfo;
                partsAlignmentInfo = node.Movement.PartsAlignmentInfo;
                entity.PartsAlignmentInfo = partsAlignmentInfo;
            }

            // Extension notches are removed and the node trimmed only when the node is its own
            // main node.
            if (object.ReferenceEquals(node.GetMainNode(), node))
            {
                //延長部を切る
                NonPipeNotchDelete(node);

                TrimNode(node, entity);
            }

            // These steps run on every path past the early returns, including ones where entity is
            // now null.
            CreateJoint_RecoverCheeseToSymbol(entity, node);

            SetConnectEndNode(node, entity);

            SetProjectBasePointChainedItem(entity);

            // The replaced work candidate is deleted last, after the new entity has been set up
            // and connected.
            if (deleteEntityCandidate == true && entityCandidate != null)
            {
                entityCandidate.Delete();
            }

            GC.KeepAlive(this);

            return entity;
        }

        private FacilityEntity CreateJoint(ContainerNode node, PartsSubSet subset, uint layerID, Size size, ref bool notFindSize)
        {
            // Uses the container's CommonAttribute for the new entity.
            return CreateJoint(node, subset, CommonAttribute, ref notFindSize);
        }

        private FacilityEntity CreateJoint(ContainerNode node, PartsSubSet subset, uint layerID, Size size)
        {
            bool notFindSize = false;

            return CreateJoint(node, subset, layerID, size, ref notFindSize);
        }

        private FacilityEntity CreateJointAndNotch(ContainerNode node)
        {
            // Starts with no subset, layer 0 and no size, so the subset is looked up from the
            // node.
            return CreateJointAndNotch(node, null, 0u, null);
        }

        private FacilityEntity CreateJoint(ContainerNode node, PartsSubSet subset)
        {
            return CreateJoint(node, subset, 0u, null);
        }

        private FacilityEntity CreateJoint(ContainerNode node)
        {
            PartsSubSet subset = null;
            bool notFindSize = false;

            // The size-not-found result is discarded by this overload.
            return CreateJoint(node, subset, 0, null, ref notFindSize);
        }

        private void CreateJoint_RectDuctPartsChangePath(ContainerNode node, PartsID partsID, ref PartsSubSet subset, ChainedItems items)
        {
            PartsSubSet nextSubset;
            ContainerNode nextNode;
            string category;
            PartsID tmpPartsID;
            PartsID ctlColPid;
            PartsID bumpHopperPid;

            // Two folders are handled: the duct bump-hopper folder, and the duct bump folder held
            // in ctlColPid.
            ctlColPid = PartsID.GetDuctBumpFolderPartsID();
            if (PartsID.GetDuctBumpHopperFolderPartsID().FolderID == partsID.FolderID)
            {
                // This applies only when no shape item is of the RectDuct size type. The subset
                // then comes from the node across the wedge branch route.
                if (items.FindSizeType(SizeType.RectDuct) < 0)
                {
                    nextNode = node.GetWedgeBranchRouteNode();
                    if (nextNode != null)
                    {
                        nextSubset = this.FindEntity(nextNode.PartsSubSetID) as PartsSubSet;
                        if (nextSubset != null)
                        {
                            bumpHopperPid = PartsID.GetDuctCubeCylinderBumpHopperFolderPartsID();
                            // partsID is changed in place to the cube-cylinder bump-hopper folder.
                            // The node and the caller's subset switch to the neighbour's subset
                            // only when its ID differs.
                            partsID.FolderID = bumpHopperPid.FolderID;
                            if (node.PartsSubSetID != nextNode.PartsSubSetID)
                            {
                                node.PartsSubSetID = nextNode.PartsSubSetID;
                                subset = nextSubset;
                            }
                        }
                    }
                }
            }
            else if (ctlColPid.FolderID == partsID.FolderID && items.FindSizeType(SizeType.RectDuct) < 0)
            {
                nextNode = node.GetWedgeBranchRouteNode();
                if (nextNode != null)
                {
                    nextSubset = this.FindEntity(nextNode.PartsSubSetID) as PartsSubSet;
                    if (nextSubset != null)
                    {
                        bool tmpReverse = false;
                        // The neighbour's subset is searched with this node's shape type. Its
                        // sheet and folder are adopted only when the result is a spiral sheet in
                        // the T-collar folder.
                        tmpPartsID = nextSubset.Find(node.ShapeType, items, GetFindPortNo(node), false, IsDoubleChangeCommand(), ref tmpReverse);
                        if (tmpPartsID != null)
                        {
                            if (tmpPartsID.IsSpiralPartsSheet())
                            {
                                category = tmpPartsID.FolderID;
                                if (PartsID.GetDuctTCollarFolderPartsID().FolderID == category)
                                {
                                    partsID.SheetID = tmpPartsID.SheetID;
                                    partsID.FolderID = tmpPartsID.FolderID;
                                    if (node.PartsSubSetID != nextNode.PartsSubSetID)
                                    {
                                        node.PartsSubSetID = nextNode.PartsSubSetID;
                                        subset = nextSubset;
                                    }
                                }
                            }
                        }
                    }
                }

            }

            System.GC.KeepAlive(this);
        }

        private bool CreateJoint_IsSameShapeType(ContainerNode node, FacilityEntity targetEntity)
        {
            // No entity to compare against counts as the same shape type.
            if (targetEntity == null)
            {
                return true;
            }

            // For nodes other than the main node, the answer depends only on whether the node's
            // shape type starts with "S".
            if (node.IsMainNode() == false)
            {
                if (node.ShapeType.StartsWith("S") == false)
                {
                    GC.KeepAlive(this);
                    return false;
                }
                return true;
            }

            string result;
            // Free joints compare with the movement's shape type; other entities compare with the
            // type derived by CreateJoint_GetShapeType.
            if (targetEntity.IsFreeJoint())
            {
                result = node.Movement.ShapeType;
            }
            else
            {
                result = CreateJoint_GetShapeType(node, targetEntity.PartsShapeType);
            }

            // A three-route Separater3 matches when two route vectors are parallel and the third
            // is perpendicular to them. The pairs checked are (1,2), then (1,3), then (2,3). If
            // none qualifies, or a route node is null, false is returned without comparing type
            // names.
            if (targetEntity.IsSeparater3() && node.ParentNodeCount + node.BranchNodeCount == 3)
            {
                ContainerNode node1 = node.GetRouteNode(0);
                ContainerNode node2 = node.GetRouteNode(1);
                ContainerNode node3 = node.GetRouteNode(2);
                if (node1 != null && node2 != null && node3 != null)
                {
                    Point node2_Vector = node2.Movement.Vector;
                    Point node1_Vector = node1.Movement.Vector;
                    // When routes 1 and 2 are parallel but route 3 is not perpendicular to them,
                    // the other pairs are not tried and the method falls through to return false.
                    if (node1_Vector.IsParallel(node2_Vector))
                    {
                        Point node3_Vector = node3.Movement.Vector;
                        Point node1_Vector1 = node1.Movement.Vector;
                        if (node1_Vector1.IsVertical(node3_Vector))
                        {
                            GC.KeepAlive(this);
                            return true;
                        }
                    }
                    else
                    {
                        Point node3_Vector1 = node3.Movement.Vector;
                        Point node1_Vector2 = node1.Movement.Vector;
                        if (node1_Vector2.IsParallel(node3_Vector1))
                        {
                            Point node2_Vector1 = node2.Movement.Vector;
                            Point node1_Vector3 = node1.Movement.Vector;
                            if (node1_Vector3.IsVertical(node2_Vector1))
                            {
                                GC.KeepAlive(this);
                                return true;
                            }
                        }
                        else
                        {
                            Point node3_Vector2 = node3.Movement.Vector;
                            Point node2_Vector2 = node2.Movement.Vector;
                            if (node2_Vector2.IsParallel(node3_Vector2))
                            {
                                Point node1_Vector4 = node1.Movement.Vector;
                                Point node2_Vector3 = node2.Movement.Vector;
                                if (node2_Vector3.IsVertical(node1_Vector4))
                                {
                                    GC.KeepAlive(this);
                                    return true;
                                }
                            }
                        }
                    }
                }
                return false;
            }
            else if (node.IsShapeL() && node.ParentNodeCount + node.BranchNodeCount == 2)
            {
                // For a two-route L node with a socket tolerance property, the tolerance is
                // doubled and compared with the bend's deviation from straight. Example: tolerance
                // 5 gives 10; vectors 172 apart give |180-172| = 8, which is below 10, so the
                // result is true.
                string socketPermitAngle = targetEntity.GetPropertyValue("ソケットの許容角度");
                if (!string.IsNullOrEmpty(socketPermitAngle))
                {
                    double permitObjectAngle = StringConvert.ToDouble(socketPermitAngle) * 2.0;
                    ContainerNode nextNode = node.GetRouteNode(1);
                    Point VElbowNode = node.GetVectorOfRouteNodeSide(nextNode);
                    ContainerNode rootNode = node.GetRouteNode(0);
                    Point lineVec = node.GetVectorOfRouteNodeSide(rootNode);
                    double angle = System.Math.Abs(180 - Angle.Revise360(lineVec.Angle(VElbowNode)));
                    if (angle < permitObjectAngle || Angle.IsNear(permitObjectAngle, angle))
                    {
                        GC.KeepAlive(this);
                        return true;
                    }
                }
            }


            // Otherwise the entity's shape type must equal the derived type exactly.
            if (targetEntity.PartsShapeType == result)
            {
                GC.KeepAlive(this);
                return true;
            }

            return false;
        }

        private string CreateJoint_GetShapeType(ContainerNode node, string entityShapeType)
        {
            // A null node yields an empty string.
            string result = "";

            if (node != null)
            {
                result = node.ShapeType;

                // "S(S)" is compared as plain "S".
                if (result == "S(S)")
                {
                    result = "S";
                }

                // When the types differ and the node is flexible or its type does not start with
                // "S", a node type that begins with the entity's type is reduced to that type.
                // This happens only if the entity's type is one character long or the node is
                // flexible. Example: entity "A" and node "AB" give "A"; a rigid node "SA" stays
                // "SA".
                if (entityShapeType != result)
                {
                    if ((node.Movement.IsFlexible() || (result.StartsWith("S") == false)))
                    {
                        if (!string.IsNullOrEmpty(entityShapeType) && !string.IsNullOrEmpty(result) && result.StartsWith(entityShapeType))
                        {
                            if (entityShapeType.Length == 1 || node.Movement.IsFlexible())
                            {
                                result = entityShapeType;
                            }
                        }
                    }
                }
            }

            GC.KeepAlive(this);
            return result;
        }

        private PartsID CreateJoint_GetPartsIDFromSubsetToEntityPartsID(FacilityEntity entity, ContainerNode node, PartsSubSet subset, ChainedItems items)
        {
            // Only joints that are neither DuctParts nor ElRackParts are searched here; for the
            // others an empty PartsID is returned.
            if (entity is DuctParts == false && entity is ElRackParts == false)
            {
                //ダクト、電線管類以外の継手

                PartsID partsID = null;
                PartsID tmpPID;
                bool tmpFind = false;
                string tmpColName;
                PartsSubSetJointData.FindResult findResult = PartsSubSetJointData.FindResult.Match;

                bool reverse = false;
                // The search starts from the entity's current PartsID, and the reverse flag is
                // applied to the node's alignment after every search.
                partsID = subset.FindByPath(entity.PartsID, items, GetFindPortNo(node), IsDoubleChangeCommand(), ref reverse, ref findResult);
                ReversePartsAlignmentInfo(node, items, GetFindPortNo(node), reverse);
                // tmpFind records that some search produced a real part rather than a
                // question-display ID.
                if (partsID != null && !partsID.IsQuestionDispPartsID())
                {
                    tmpFind = true;
                }

                // When the match is not exact, the entity's alternative folders are tried, read
                // from numbered properties starting at index 0. The first real part found is kept
                // unless a later exact match replaces it. The loop stops at the first missing
                // property, after an exact match, or after 100 tries.
                if (findResult != PartsSubSetJointData.FindResult.Match)
                {
                    //継手仕様書に定義されていない異形管のための分岐異径管を捜す

                    int cnt = 0;
                    do
                    {
                        tmpColName = entity.GetPropertyValue("分岐異径[" + cnt.ToString() + "]");
                        if (string.IsNullOrEmpty(tmpColName) == false)
                        {
                            tmpPID = entity.PartsID.Clone();
                            tmpPID.FolderID = tmpColName;

                            tmpPID = subset.FindByPath(tmpPID, items, GetFindPortNo(node), IsDoubleChangeCommand(), ref reverse, ref findResult);
                            ReversePartsAlignmentInfo(node, items, GetFindPortNo(node), reverse);
                            if (tmpFind == false && tmpPID != null && !tmpPID.IsQuestionDispPartsID())
                            {
                                tmpFind = true;
                                partsID = tmpPID;
                            }

                            if (findResult == PartsSubSetJointData.FindResult.Match)
                            {
                                // An exact match is taken even when the earlier result was a
                                // question-display ID, and clearing tmpColName ends the loop.
                                partsID = tmpPID;
                                tmpColName = null;
                            }
                        }
                        cnt = cnt + 1;
                    } while (string.IsNullOrEmpty(tmpColName) == false && cnt < 100);
                }

                // The ID is returned only when it is non-empty and some search gave a real part.
                if (partsID != null && partsID.IsEmpty() == false && tmpFind == true)
                {
                    // A changed folder path means the attribute changed, so the RemakeAttribute
                    // flag is ORed into the node.
                    if (entity.PartsID.FolderFullID != partsID.FolderFullID)
                    {
                        //継手のパスが変更された => 属性変更が発生した
                        node.FlagOr = ContainerNode.WorkFlag.RemakeAttribute;
                    }

                    GC.KeepAlive(this);
                    return partsID;
                }
            }

            // Failure returns a new empty PartsID rather than null.
            return new PartsID();
        }
    }
}
