/*
 * Keeps a piping container's member entities consistent after edits, loads and deletions, working
 * through the container's node graph and the facility entities that node IDs resolve to. Some
 * methods repair per-entity data: connect-end flags and sizes of chained items, stand-pipe purpose
 * codes, container and single-line ID references, and one- or two-line state with viewport
 * registrations. Others spread a layer or purpose change across related nodes and flag those nodes
 * for remaking, copy data from a node being removed onto the node that stays, or decide whether
 * single lines go with deleted routes. Most instance methods end with GC.KeepAlive(this), which
 * keeps the container reachable until that call.
 */
using ValleLia.Entities.FacilityItems;
using ValleLia.Forms;
using ValleLia.Tools;
using System.Collections.Generic;

namespace ValleLia.Entities.Facility
{
    /// <summary>
    /// 配管系の集合エンティティ
    /// </summary>
    public partial class Container : SystemEntity, IMove, IFireCompartmentRoute
    {

        /// <summary>
        /// スタンドパイプライザーを置換(用途ｺｰﾄﾞ差し替え)
        /// </summary>
        /// <param name="purposeEnts">用途ｾｯﾄ</param>
        /// <param name="ent">置換えｴﾝﾃｨﾃｨ</param>
        /// <param name="list">置換え用途IDﾘｽﾄ (nullは変更対象なし)</param>
        private static void ReplaceStandPipeLancePurposeMark(ValleLia.Databases.DbEntities purposeEnts, ValleLia.Databases.DbEntity ent, System.Collections.Generic.List<uint> list)
        {
            ValleLia.Databases.LinkageItem dbEnt;
            ValleLia.Entities.Facility.Purpose useEnt;
            StandPipeLance spL;
            spL = ent as StandPipeLance;
            if (spL != null) {
                //標記取得
                dbEnt = spL.GetLinkageItem("LinkageStandPipeEntity");
                if (dbEnt != null) {
                    //追加用途取得
                    FacilityEntity fEnt;
                    uint useId;
                    useId = dbEnt.ID;
                    fEnt = ent.Database.FindEntity(useId) as FacilityEntity;
                    if (fEnt != null) {
                        //追加用途標記ｺｰﾄﾞ反映
                        useEnt = (ValleLia.Entities.Facility.Purpose)purposeEnts.Find(fEnt.PurposeID);
                        if (useEnt != null) {
                            //引数listで、リストにあるかどうかを判定(null は対象外)
                            if (list == null || list.Contains(fEnt.PurposeID)) {
                                // Three outcomes: quoted purposes give their note text code in
                                // plain-code mode, otherwise a non-empty parts path is used in
                                // path mode, and with neither the code is cleared to an empty
                                // string with path mode off.
                                if (useEnt.QuoteCode) {
                                    spL.CodePartsPathMode = false;
                                    spL.Code = useEnt.GetNoteTextCode();
                                } else {
                                    if (!string.IsNullOrEmpty(useEnt.CodePartsPath)) {
                                        spL.CodePartsPathMode = true;
                                        spL.Code = useEnt.CodePartsPath;
                                    } else {
                                        spL.CodePartsPathMode = false;
                                        spL.Code = "";
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Returns null only when entity is null; with a null node nothing is changed and the
        /// entity's current chained items are returned.
        /// </summary>
        private ValleLia.Entities.FacilityItems.ChainedItems SetConnectEndNode(ContainerNode node, FacilityEntity entity)
        {
            ValleLia.Entities.FacilityItems.ChainedItems retVal;
            if (entity == null) {
                return null;
            }
            if (node != null) {
                // The single-argument call runs before the per-port calls, so the parent port and
                // every branch port of the node end up set to false by the later calls.
                entity.SetConnectEnd(true);
                entity.SetConnectEnd(node.PortNo.Parent, false);
                // Branches are counted on the port object but read through its indexer, so indexer
                // position i is taken to be branch i.
                for (int i = 0; i < node.PortNo.Branches.Count; i++) {
                    entity.SetConnectEnd(node.PortNo[i], false);
                }
            }
            retVal = entity.ChainedItems;
            System.GC.KeepAlive(this);
            return retVal;
        }

        private void SetProjectBasePointChainedItem(FacilityEntity entity)
        {
            // Only AirVolume entities are handled, matched by exact type, so derived types are
            // skipped as well.
            if (entity != null && entity.ChainedItems != null) {
                if (!(typeof(ValleLia.Entities.Facility.AirVolume) == entity.GetType()))
                    return;   //風量のみの処理とする

                ValleLia.Entities.FacilityItems.ChainedItem chainedItem1 = null;
                ValleLia.Entities.FacilityItems.ChainedItem chainedItem2;
                ValleLia.Entities.FacilityItems.Size size = null;

                // Item 1's size is the fallback; it is replaced by the last item that is not a
                // connect end in the next loop, so the target size comes from that last open item
                // when one exists.
                if (entity.get_ChainedItem((short)1) != null) {
                    size = entity.get_ChainedItem((short)1).Size;
                }

                // Changes are collected as copies in this separate collection and applied
                // afterwards, so the entity's items are not modified while their values are being
                // enumerated.
                ValleLia.Entities.FacilityItems.ChainedItems chainedItems = new ValleLia.Entities.FacilityItems.ChainedItems();

                foreach (ValleLia.Entities.FacilityItems.ChainedItem chainedItem3 in entity.ChainedItems.Values) {
                    if (!chainedItem3.ConnectEnd) {
                        size = chainedItem3.Size;
                    }
                }

                // Each connect-end item is projected from the entity's base point; when the
                // projection is off that point, a copy of the item is shifted by the difference so
                // it lines up with the base point.
                foreach (ValleLia.Entities.FacilityItems.ChainedItem item in entity.ChainedItems.Values) {
                    if (item.ConnectEnd) {
                        // Reset per item, so each connect end gets at most one copy, which both
                        // the point shift and the size change then share.
                        chainedItem1 = null;

                        ValleLia.Math.Point basePoint = entity.BasePoint;
                        ValleLia.Math.Point projectPoint = item.Project(basePoint);
                        ValleLia.Math.Point delta = entity.BasePoint - projectPoint;

                        if (!delta.IsNear()) {
                            if (chainedItem1 == null) {
                                chainedItem2 = new ValleLia.Entities.FacilityItems.ChainedItem();
                                chainedItem2.Copy(item);
                                chainedItem1 = chainedItem2;
                            }
                            // Example: base point (10,0), projection (10,3): delta is (0,-3) and
                            // the copied item's point moves by (0,-3).
                            chainedItem1.Point += delta;
                        }

                        if (size != null) {
                            // Sizes are compared through the size table of the current document
                            // settings, so sizes considered equal by that table leave the item
                            // alone.
                            if (!item.Size.IsEquals(size, ValleLia.Entities.FacilityItems.Size.GetSizeTable(this.DocumentSettings))) {
                                if (chainedItem1 == null) {
                                    chainedItem2 = new ValleLia.Entities.FacilityItems.ChainedItem();
                                    chainedItem2.Copy(item);
                                    chainedItem1 = chainedItem2;
                                }
                                chainedItem1.Size.Copy(size);
                            }
                        }

                        if (chainedItem1 != null) {
                            chainedItems.Add(chainedItem1);
                        }
                    }
                }

                // Only items that needed a shift or a size change are written back through
                // UpdateChainedItem.
                if (chainedItems.Count > 0) {
                    foreach (ValleLia.Entities.FacilityItems.ChainedItem item in chainedItems.Values) {
                        entity.UpdateChainedItem(item);
                    }
                }
            }
            System.GC.KeepAlive(this);
        }

        /// <summary>
        /// Brings a facility entity's one-/two-line state and viewport registrations into line with
        /// the route nodes around its node. A null node ends the call, a null entity is looked up
        /// from node.ID, and pipe bends and sprinkler pipes are left unchanged.
        /// </summary>
        private void SetSingleToDouble(ContainerNode node, FacilityEntity facilityEntity)
        {
            ValleLia.Databases.DbEntities dbEnts = new ValleLia.Databases.DbEntities();
            FacilityEntity facEnt = null;
            FacilityEntity facSingle = null;
            bool isNewFac = true;
            if (node == null) {
                return;
            }

            ValleLia.Entities.Facility.FacilityEntity fEntity = facilityEntity;
            if (fEntity == null) {
                fEntity = this.FindFacilityEntity(node.ID);
                if (fEntity == null) {
                    return;
                }
            }
            if (fEntity.IsPipeBend()) {
                return;
            }
            if (fEntity.IsPipe_Sprinkler()) {
                return;
            }

            ContainerNode mainNode;
            ContainerNode routeNode;
            List<ContainerNode> routeNodeList = new List<ContainerNode>();
            mainNode = node.GetMainNode();

            // When the node is its own main node, the route node of each port is collected
            // directly; otherwise, for each port, the chain toward the route on the other side is
            // taken, and its far end is kept only when the chain has more than one node and passes
            // through this node.
            if (object.ReferenceEquals(mainNode, node)) {
                //自身がメインノードの場合
                for (int i = 0; i < mainNode.ParentNodeCount + mainNode.BranchNodeCount; i++) {
                    routeNode = mainNode.GetRouteNode(i);
                    if (routeNode != null) {
                        routeNodeList.Add(routeNode);
                    }
                }
            } else {
                for (int i = 0; i < mainNode.ParentNodeCount + mainNode.BranchNodeCount; i++) {
                    List<ContainerNode> gtLst;
                    gtLst = mainNode.get_Node(i).GetNodesToRouteNodeOfOtherNodeSide(mainNode);
                    if (gtLst != null && gtLst.Count > 1) {
                        if (gtLst.Contains(node)) {
                            routeNodeList.Add(gtLst[gtLst.Count - 1]);
                        }
                    }
                }
            }
            // The reversed list is scanned from the last collected port back to the first, which
            // decides which entity is found first below.
            routeNodeList.Reverse();

            foreach (ContainerNode item in routeNodeList) {
                // This test depends only on node, so every iteration takes the same branch: a
                // single-line work node looks only for a neighbor whose work is not single, while
                // any other node gathers the neighbors' entities.
                if (!node.IsWorkNull() && node.Work.IsSingle) {
                    if (!item.IsWorkNull() && !item.Work.IsSingle) {
                        fEntity.Single = false;
                        isNewFac = false;
                        // Finding one neighbor with non-single work makes the entity two-line and
                        // stops the scan; isNewFac is cleared so the common attribute below is not
                        // applied.
                        break;
                    }
                } else {
                    // The neighbor's entity is looked up by node ID, then by work ID, then through
                    // the common attribute's copy ID when that is non-zero; a neighbor with none
                    // of these is skipped.
                    facEnt = this.FindFacilityEntity(item.ID);
                    if (facEnt == null) {
                        facEnt = this.FindFacilityEntity(item.WorkID);
                        if (facEnt == null) {
                            //共通値から再セットするため、[Attr]追加
                            if (this.CommonAttribute != null) {
                                uint attrID = this.CommonAttribute.AttributeCopyID;
                                if (attrID != 0) {
                                    facEnt = this.FindFacilityEntity(attrID);
                                }
                            }
                            if (facEnt == null) {
                                continue;
                            }
                        }
                    }
                    isNewFac = false;
                    dbEnts.Add(facEnt);
                    // The first neighbor entity that is not single becomes the source; a later one
                    // replaces it only while the current source has no viewport IDs.
                    if (!facEnt.IsSingle()) {
                        if (facSingle == null || facSingle.ViewportIDCount() == 0) {
                            facSingle = facEnt;
                        }
                    }
                }
            }

            // With a two-line source: the viewports held before are remembered if the entity was
            // single, the source's Single flag and viewports are copied, then single neighbors add
            // to the remembered set, and other two-line neighbors narrow the copied set to the
            // viewports they share with it.
            if (facSingle != null) {
                List<uint> viIdLst = new List<uint>();
                if (fEntity.Single) {
                    viIdLst.AddRange(fEntity.ViewportIDs);
                }

                //上位の設定を反映
                fEntity.Single = facSingle.Single;
                fEntity.ViewportIDClear();
                // A source without viewports leaves the entity with none.
                if (facSingle.ViewportIDCount() == 0) {
                    return;
                }
                //以降はすべて上位の２連系を反映する
                foreach (uint viID in facSingle.ViewportIDs) {
                    fEntity.ViewportIDAdd(viID);
                }
                // The source is removed first so that it is not compared with itself in the loop
                // that follows.
                dbEnts.Remove(facSingle.ID);
                if (dbEnts.Count > 0) {
                    foreach (ValleLia.Databases.DbEntity wEnt in dbEnts.Values) {
                        ValleLia.Entities.Facility.FacilityEntity fWorkEnt = wEnt as ValleLia.Entities.Facility.FacilityEntity;
                        if (fWorkEnt != null) {
                            if (fWorkEnt.IsSingle()) {
                                //一連系の図面登録をリストに加える
                                foreach (uint viID in fWorkEnt.ViewportIDs) {
                                    if (!viIdLst.Contains(viID)) {
                                        viIdLst.Add(viID);
                                    }
                                }
                            } else {
                                //２連系と重なっている図面登録だけを残す
                                List<uint> viIdLstWork = new List<uint>();
                                foreach (uint viID in fWorkEnt.ViewportIDs) {
                                    if (fEntity.ViewportIDFind(viID) >= 0) {
                                        viIdLstWork.Add(viID);
                                    }
                                }
                                // An empty intersection leaves the entity with no viewports and
                                // ends the method, skipping the remaining neighbors.
                                fEntity.ViewportIDClear();
                                if (viIdLstWork.Count == 0) {
                                    return;
                                } else {
                                    foreach (uint viID in viIdLstWork) {
                                        fEntity.ViewportIDAdd(viID);
                                    }
                                }
                            }
                        }
                    }
                }
                // Example: source viewports {1,2,3}, entity previously single with {3}, a single
                // neighbor with {2}: the remembered set is {3,2} and the entity keeps only {1}.
                if (viIdLst.Count == 0) {
                    return;
                }
                //リスト追加分を登録
                List<uint> viIdLstAdd = new List<uint>();
                foreach (uint id in fEntity.ViewportIDs) {
                    if (!viIdLst.Contains(id)) {
                        viIdLstAdd.Add(id);
                    }
                }
                fEntity.ViewportIDClear();
                if (viIdLstAdd.Count == 0) {
                    return;
                }
                foreach (uint id in viIdLstAdd) {
                    fEntity.ViewportIDAdd(id);
                }
            } else {
                // Without a two-line source but with neighbors found: a single entity gains every
                // neighbor viewport it lacks, and a two-line entity drops those the neighbors also
                // hold.
                if (!isNewFac) {
                    if (fEntity.Single) {
                        //同一用途とか離れていてLinkIDがあるものは除く
                        foreach (ValleLia.Databases.DbEntity w in dbEnts.Values) {
                            ValleLia.Entities.Facility.FacilityEntity chEnt = w as ValleLia.Entities.Facility.FacilityEntity;
                            if (chEnt != null) {
                                foreach (uint vID in chEnt.ViewportIDs) {
                                    if (fEntity.ViewportIDFind(vID) < 0) {
                                        fEntity.ViewportIDAdd(vID);
                                    }
                                }
                            }
                        }
                    } else {
                        //２連系を更新
                        foreach (ValleLia.Databases.DbEntity w in dbEnts.Values) {
                            ValleLia.Entities.Facility.FacilityEntity chEnt = w as ValleLia.Entities.Facility.FacilityEntity;
                            if (chEnt != null) {
                                //一連系から２連系へ （重なっているものは除く）
                                foreach (uint vID in chEnt.ViewportIDs) {
                                    if (fEntity.ViewportIDFind(vID) >= 0) {
                                        fEntity.ViewportIDRemove(vID);
                                    }
                                }

                            }
                        }
                    }
                }
                //繋がっている用途が非派生 ⇒ 共通属性に従う
                if (this.CommonAttribute != null && isNewFac) {
                    //フェイルモード＝2(成り行き線優先)なら、属性一連２連化処理を行わない
                    if (node.IsWorkNull() || !node.Work.IsSingle) {
                        if (!this.CommonAttribute.Single) {
                            fEntity.Single = false;
                            fEntity.ViewportIDClear();
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Copies sizes onto the connect-end items of items, using sizeItems as the source. Work is
        /// done only when sizeItems is non-null and has more entries than the node has ports; node
        /// must be non-null whenever sizeItems is.
        /// </summary>
        private void SetItemsSize(ContainerNode node, ValleLia.Entities.FacilityItems.ChainedItems sizeItems, ValleLia.Entities.FacilityItems.ChainedItems items)
        {
            if (sizeItems != null) {
                ValleLia.Entities.FacilityItems.ChainedItem item1;
                ValleLia.Entities.FacilityItems.ChainedItem item1c;
                short item1No;
                ValleLia.Entities.FacilityItems.ChainedItem item2;
                ValleLia.Entities.FacilityItems.ChainedItem item3;
                short item2No;
                int baseIdx;
                bool isAllSame;
                // Example: a node with one parent and two branches has 3 ports, so sizeItems needs
                // at least 4 entries before anything changes.
                int maxPortNo = node.ParentNodeCount + node.BranchNodeCount;
                if (sizeItems.Count > maxPortNo) {
                    // Decided before items are modified; when all source sizes match, every
                    // connect end is overwritten with the reference item's size below.
                    isAllSame = sizeItems.IsAllSameSize(ValleLia.Entities.FacilityItems.Size.GetSizeTable(this.DocumentSettings));
                    baseIdx = 1;
                    item1 = items[(short)baseIdx];
                    item1c = sizeItems[(short)baseIdx];

                    if (item1 == null) {
                        return;
                    }
                    // Indices start at 1 and advance to the first item that is neither a connect
                    // end nor without a size; that item becomes the reference, and running past
                    // the last item ends the method unchanged.
                    while (item1.ConnectEnd || (item1.Size == null)) {
                        baseIdx++;
                        item1No = (short)baseIdx;
                        item1 = items[item1No];
                        item1c = sizeItems[item1No];
                        if (item1 == null) {
                            return;
                        }
                    }
                    if (item1c == null) {
                        return;
                    }
                    int idx = 1;
                    item2 = items[(short)1];
                    // Items are read at 1, 2, 3 and so on until an index returns null, so the
                    // numbering is expected to have no gaps.
                    while (item2 != null) {
                        item2No = (short)idx;
                        if (item2.ConnectEnd) {
                            item3 = sizeItems[item2No];
                            if (item3 != null) {
                                // The size from sizeItems at the same index is applied first, then
                                // replaced by the reference size when all source sizes were equal.
                                item2.Size.Copy(item3.Size);
                            }
                            if (isAllSame) {
                                item2.Size.Copy(item1.Size);
                            }
                            // Passed the reference item, its counterpart in sizeItems and the
                            // matching source item, which may be null.
                            item2.SetRectDuctSide(item1, item1c, item3);
                        }
                        idx++;
                        item2 = items[(short)idx];
                    }
                }
            }
            System.GC.KeepAlive(this);
        }

        /// <summary>
        /// 端末貫通ルート間のサイズ調整処理を処理をする
        /// </summary>
        /// <param name="node">一致ノード情報</param>
        /// <param name="facilityEntity">再計算を行う対象端末配管</param>
        private void SetItemsSize(ContainerNode node, ValleLia.Entities.Facility.FacilityEntity facilityEntity, ValleLia.Entities.FacilityItems.ChainedItems items)
        {
            // A null entity leaves items unchanged; otherwise the entity's chained items serve as
            // the size source.
            if (facilityEntity != null) {
                this.SetItemsSize(node, facilityEntity.ChainedItems, items);
            }
            System.GC.KeepAlive(this);
        }

        /// <summary>
        /// 配管情報の引継ぎを行う
        /// </summary>
        /// <param name="routenode">基準になるノード</param>
        /// <param name="deleteroutenode">引き継ぐノード</param>
        private void CopyRouteEntity(ContainerNode routenode, ContainerNode deleteroutenode)
        {
            FacilityEntity facEnt1;
            FacilityEntity facEnt2;
            // Both nodes must be non-null since their IDs are read directly; if either entity is
            // missing, nothing is moved.
            facEnt1 = this.FindFacilityEntity(routenode.ID);
            facEnt2 = this.FindFacilityEntity(deleteroutenode.ID);
            if (facEnt1 != null && facEnt2 != null) {
                // Each entity first turns its own hidden viewport state into hide areas and clears
                // it, so the retained entity then receives the removed entity's complete hide
                // areas.
                if (facEnt1.CanHideAreas() && facEnt2.CanHideAreas()) {
                    //非表示情報を基準ノード側に移しかえる
                    facEnt1.AddHideArea(facEnt1.GetHideAreas());
                    facEnt1.HideViewportIDClear();
                    facEnt2.AddHideArea(facEnt2.GetHideAreas());
                    facEnt2.HideViewportIDClear();
                    facEnt1.AddHideArea(facEnt2.HideAreas);
                }
                //標記点移しかえ
                if (facEnt1.CanPurposeMarkPoints() && facEnt2.CanPurposeMarkPoints()) {
                    facEnt1.AddPurposeMarkPoints(facEnt2.PurposeMarkPoints);
                }
                //消去ノードから基準ノードへの情報の引継ぎ

                if (facEnt2.FlowVolumeInput > 0 && facEnt1.FlowVolumeInput == 0) {
                    facEnt1.FlowVolumeInput = facEnt2.FlowVolumeInput;
                }

                if (facEnt2.AirVolumeInput > 0 && facEnt1.AirVolumeInput == 0) {
                    facEnt1.AirVolumeInput = facEnt2.AirVolumeInput;
                }
                if (facEnt2.FlowVolumeDistribution != 1 && facEnt1.FlowVolumeDistribution == 1) {
                    facEnt1.FlowVolumeDistribution = facEnt2.FlowVolumeDistribution;
                }
                if (facEnt2.ReverseFlowDirectionDisplay && !facEnt1.ReverseFlowDirectionDisplay) {
                    facEnt1.ReverseFlowDirectionDisplay = facEnt2.ReverseFlowDirectionDisplay;
                }

                System.GC.KeepAlive(this);
            } else {
                System.GC.KeepAlive(this);
            }
        }

        /// <summary>
        /// 設備の親オブジェクトID(配管ｺﾝﾃﾅ)更新(読込み直後)
        /// 設備ﾃｰﾌﾞﾙはｺﾝﾃﾅを意識しないため、親IDX(自分のｺﾝﾃﾅのID)だけを憶えていて読込み直後に親の設定を再度行う。
        /// </summary>
        /// <param name="nodeList">設備のﾘｽﾄ</param>
        private void UpdateContainerID(System.Collections.Generic.List<ValleLia.Entities.Facility.ContainerNode> nodeList)
        {
            ValleLia.Entities.Facility.FacilityEntity fEnt;
            ValleLia.Databases.DbEntity dEnt;
            // A null or empty list changes nothing.
            if (nodeList == null || nodeList.Count == 0) {
                System.GC.KeepAlive(this);
                return;
            }
            foreach (ContainerNode node in nodeList) {
                dEnt = base.FindEntity(node.ID);
                if (dEnt != null) {
                    fEnt = dEnt as ValleLia.Entities.Facility.FacilityEntity;
                    if (fEnt != null) {
                        // Every listed node whose entity is a FacilityEntity gets this container's
                        // ID; other node IDs are skipped.
                        fEnt.ContainerID = base.ID;
                    }
                }
            }
            System.GC.KeepAlive(this);
        }
        /// <summary>
        /// 設備の親オブジェクトID(配管ｺﾝﾃﾅ)更新(読込み直後)
        /// 設備ﾃｰﾌﾞﾙはｺﾝﾃﾅを意識しないため、親IDX(自分のｺﾝﾃﾅのID)だけを憶えていて読込み直後に親の設定を再度行う。
        /// </summary>
        private void UpdateContainerID()
        {
            UpdateContainerID(nodes.GetAllNodes());
            System.GC.KeepAlive(this);
        }
        /// <summary>
        /// Rewrites each node's single-line IDs and center IDs using the old-to-new map; IDs absent
        /// from the map stay as they are. Example: a map {5→12} turns single ID 5 into 12. The map
        /// must not be null.
        /// </summary>
        private void UpdateSingleLineID(System.Collections.Generic.Dictionary<uint, uint> singleDic)
        {
            int idx;
            foreach (ContainerNode node in this.Nodes.GetAllNodes()) {
                for (int i = 0; i < node.SingleIDCount; i++) {
                    if (singleDic.ContainsKey(node.get_SingleID(i))) {
                        node.set_SingleID(i, singleDic[node.get_SingleID(i)]);
                    }
                }
                for (idx = 0; idx < node.CenterIDCount; idx++) {
                    if (singleDic.ContainsKey(node[idx])) {
                        node[idx] = singleDic[node[idx]];
                    }
                }
            }
            System.GC.KeepAlive(this);
        }

        /// <summary>
        /// 動力管のレイヤを変更
        /// </summary>
        /// <param name="layerID">変更するレイヤ</param>
        /// <param name="partsSubSetID">資材使用条件ＩＤ</param>
        private void SetElectricLayer(uint layerID, uint partsSubSetID)
        {
            FacilityEntity fEnt;

            // Stays null when the parts subset is not found, and IsChangeElectricLayer is then
            // called with a null category.
            string inCategory = null;

            PartsSubSet pSubSet = this.FindEntity(partsSubSetID) as PartsSubSet;
            if (pSubSet != null) {
                pSubSet.GetSizeCategory(ref inCategory);
            }
            foreach (ContainerNode node in this.Nodes.GetAllNodes()) {
                // Nodes without a facility entity are skipped; each remaining entity gets the new
                // layer only if IsChangeElectricLayer accepts it for the category.
                fEnt = FindFacilityEntity(node);
                if (fEnt != null) {
                    if (IsChangeElectricLayer(fEnt, inCategory)) {
                        fEnt.LayerID = layerID;
                    }
                }
            }
        }

        /// <summary>
        /// 用途側の設定がなく、資材使用条件に紐づく値が空なら、ノードに引っかかったレイヤーを引いていってくる。
        /// </summary>
        /// <param name="node">ノード</param>
        /// <param name="layerID">レイヤＩＤ</param>
        /// <param name="purposeID">用途ＩＤ</param>
        /// <param name="partsSubSetID">資材使用条件ＩＤ</param>
        /// <remarks>SetLayerAndPurposeで、レイヤは変わらないようになっている。</remarks>
        private void SetNoSettingPurposeChangeLayer(ContainerNode node, uint layerID, uint purposeID, uint partsSubSetID)
        {
            Purpose baseUse, newUse;
            baseUse = this.FindEntity(node.PurposeID) as Purpose;
            newUse = this.FindEntity(purposeID) as Purpose;
            // Both purposes must exist, the layer must be non-zero and the node must count as a
            // purpose without settings; otherwise nothing changes.
            if ((baseUse != null && newUse != null) && layerID != 0) {
                //設定が無い「標記のみ」に該当するか
                if (IsNoSettingPurpose(node)) {

                    GetRouteArg routeArg;
                    // Collects related nodes by purpose in both upward and downward directions
                    // including boxes, but not across junctions.
                    routeArg = new GetRouteArg();
                    routeArg.PurposeFlag = true;
                    routeArg.LowerFlag = true;
                    routeArg.UpperFlag = true;
                    routeArg.JunctionFlag = false;
                    routeArg.BoxFlag = true;
                    ValleLia.Entities.Facility.ContainerNodeCollection nodes = this.GetNodesWithParameter(routeArg, node);

                    if (nodes != null) {
                        // Pipe is the default size type; it is replaced only when the subset has
                        // at least one pipe, using the first pipe's size category.
                        ValleLia.Entities.FacilityItems.SizeType inSizeType = ValleLia.Entities.FacilityItems.SizeType.Pipe;
                        PartsSubSet pSubSet = this.FindEntity(partsSubSetID) as PartsSubSet;
                        if (pSubSet != null) {
                            if (pSubSet.Pipes != null && pSubSet.Pipes.Count > 0) {
                                string inCategory = null;
                                pSubSet.Pipes[0].GetSizeCategory(ref inCategory);
                                inSizeType = ValleLia.Entities.FacilityItems.Size.GetSizeType(inCategory);
                            }
                        }

                        PartsSubSet pSubSetRetUpper = null;

                        foreach (ContainerNode nd in nodes) {
                            // Every collected node gets the new purpose, with its layer changed
                            // where allowed, before its parts subset is considered.
                            this.SetLayerAndPurpose(nd, layerID, newUse);
                            if (nd.PartsSubSetID != partsSubSetID && IsUpPartsSubSetID(nd, pSubSetRetUpper, inSizeType)) {
                                nd.PartsSubSetID = partsSubSetID;
                                // Nodes whose subset changes are flagged by kind: routes rebuild
                                // attributes, flexible nodes rebuild unconditionally, and all
                                // others get a plain remake.
                                if (nd.Movement.IsRoute()) {
                                    nd.FlagOr = ContainerNode.WorkFlag.RemakeAttribute;
                                } else if (nd.Movement.IsFlexible()) {
                                    nd.FlagOr = ContainerNode.WorkFlag.RemakeUnconditional;
                                } else {
                                    nd.FlagOr = ContainerNode.WorkFlag.Remake;
                                }
                            }
                        }
                    }
                    System.GC.KeepAlive(this);
                }
            }
        }



        /// <summary>
        /// ノードのレイヤと用途を変更
        /// </summary>
        /// <param name="node">ノード</param>
        /// <param name="layerID">レイヤＩＤ</param>
        /// <param name="newPurpose">用途</param>
        private void SetLayerAndPurpose(ContainerNode node, uint layerID, Purpose newPurpose)
        {
            // A node ID of zero or an ID with no facility entity skips the entity work, and the
            // node's own purpose is still updated below.
            if (node.ID > 0) {
                FacilityEntity fEnt = this.FindEntity(node.ID) as FacilityEntity;
                if (fEnt != null) {
                    bool isChange = false;
                    // Junctions change only when one of the entity's property IDs contains the
                    // text Purpose.Purpose; other nodes change when the new purpose and the entity
                    // are both ducts, both pipes or both electric, tested in that order.
                    if (node.Movement.IsJunction()) {
                        //ジャンクションノードの場合、用途変更ID(Purpose.Purpose)が含まれていれば標記変更処理を行う
                        if (fEnt.GetPropertyIDs() != null && fEnt.GetPropertyIDs().Count > 0) {
                            bool isPurposeID = false;
                            System.Collections.Specialized.StringCollection strCol = fEnt.GetPropertyIDs();
                            if (strCol != null && strCol.Count > 0) {
                                foreach (string propStr in strCol) {
                                    if (propStr.IndexOf("Purpose.Purpose") >= 0) {
                                        isPurposeID = true;
                                        break;
                                    }
                                }
                            }
                            if (isPurposeID) {
                                isChange = true;
                            }
                        }
                    } else {
                        //用途と設備の種別が一致する場合に変更する
                        if (newPurpose.IsDuct()) {
                            if (fEnt.IsDuct()) {
                                isChange = true;
                            }
                        } else {
                            if (newPurpose.IsPipe()) {
                                if (fEnt.IsPipe()) {
                                    isChange = true;
                                }
                            } else {
                                //動力管のレイヤー変更条件
                                if (newPurpose.IsElectric()) {
                                    if (fEnt.IsElectric()) {
                                        isChange = true;
                                    }
                                }
                            }
                        }
                    }
                    if (isChange) {
                        bool changeLayer = false;
                        //基準値と同じレイヤなら変更する
                        if (this.IsUpPurposeLayer(node, fEnt)) {
                            fEnt.LayerID = layerID;
                            changeLayer = true;
                        }
                        fEnt.PurposeID = newPurpose.ID;
                        // Called after the purpose is set, so the recalculation sees the new
                        // purpose.
                        fEnt.SetSingleLength();
                        if (node != null && changeLayer) {
                            for (int i = 0; i < node.CenterIDCount; i++) {
                                SingleLine sl = this.FindEntity(node[i]) as SingleLine;
                                if (sl != null) {
                                    sl.LayerID = layerID;

                                }
                            }

                            for (int i = 0; i < node.SingleIDCount; i++) {
                                SingleLine sl = this.FindEntity(node.get_SingleID(i)) as SingleLine;
                                if (sl != null) {
                                    sl.LayerID = layerID;
                                }
                            }
                        }
                    } else {
                        System.GC.KeepAlive(this);
                        // A found entity that does not qualify ends the method, so the node keeps
                        // its old purpose and is not flagged.
                        return;
                    }
                }
            }
            // The node gets the Remake flag only when its purpose actually changes; newPurpose
            // must be non-null here.
            if (node.PurposeID != newPurpose.ID) {
                node.PurposeID = newPurpose.ID;
                node.FlagOr = ContainerNode.WorkFlag.Remake;
            }
            System.GC.KeepAlive(this);
        }

        /// <summary>
        /// [MG]=[CC]の書込んだDaoでMGれ配管がない時、CCがおかしな値になった時修正するための処理
        /// </summary>
        /// <param name="all">処理したい配管情報のListを入れる</param>
        private void SetRouteConnectEnd(List<ContainerNode> all)
        {
            if (all == null || all.Count == 0) {
                System.GC.KeepAlive(this);
                return;
            }
            ContainerNode mainNode;
            FacilityEntity facEnt;
            ValleLia.Entities.FacilityItems.MvRoute mvRoute;
            ValleLia.Entities.FacilityItems.MvRoute mvRoute2;
            ContainerNode nextNode;
            foreach (ContainerNode node in all) {
                // Only route nodes with a facility entity are checked.
                if (node.Movement.IsRoute()) {
                    if (node.ID != 0) {
                        facEnt = this.FindEntity(node.ID) as FacilityEntity;
                        if (facEnt != null) {
                            // A parent with ID zero that has exactly one port is an open end, so
                            // chained item 1 becomes a connect end with zero length and the
                            // route's first edge moves to that item's point.
                            if (node.Parent != null && node.Parent.ID == 0) {
                                mainNode = node.Parent;
                                if (mainNode.ParentNodeCount + mainNode.BranchNodeCount == 1) {
                                    if (facEnt.get_ChainedItem((short)1) != null) {
                                        facEnt.get_ChainedItem((short)1).ConnectEnd = true;
                                        facEnt.get_ChainedItem((short)1).Length = 0;
                                        mvRoute = node.Movement as ValleLia.Entities.FacilityItems.MvRoute;
                                        if (mvRoute != null) {
                                            mvRoute.EdgeMove((short)1, facEnt.get_ChainedItem((short)1).Point);
                                        }
                                    }
                                }
                            }

                            // The same is done for end 2 when the node has exactly one branch and
                            // that branch is an ID-zero node with a single port.
                            if (node.BranchNodeCount == 1) {
                                if (node.get_Branch(0).ID == 0) {
                                    nextNode = node.get_Branch(0);
                                    if (nextNode.ParentNodeCount + nextNode.BranchNodeCount == 1) {
                                        if (facEnt.get_ChainedItem((short)2) != null) {
                                            facEnt.get_ChainedItem((short)2).ConnectEnd = true;
                                            facEnt.get_ChainedItem((short)2).Length = 0;
                                            mvRoute2 = node.Movement as ValleLia.Entities.FacilityItems.MvRoute;
                                            if (mvRoute2 != null) {
                                                mvRoute2.EdgeMove((short)2, facEnt.get_ChainedItem((short)2).Point);
                                            }
                                        }
                                    }
                                }
                            }


                        }
                    }
                }
            }
            System.GC.KeepAlive(this);
        }

        /// <summary>
        /// [MG]=[CC]の書込んだDaoでMGれ配管がない時、CCがおかしな値になった時修正するための処理
        /// </summary>
        private void SetRouteConnectEnd()
        {
            SetRouteConnectEnd(Nodes.GetAllNodes());
            System.GC.KeepAlive(this);
        }

        /// <summary>
        /// 消去される化配管の中に「単線(成り行き線)」がある場合、
        /// 必要なら消し残す処理を行う。
        /// </summary>
        /// <param name="deleteNode">消去される化配管列のノードのﾘｽﾄ</param>
        private void DeleteSingleLine(List<ContainerNode> deleteNode, bool chackFlag)
        {
            // When chackFlag is false, the single lines of every route node in the list are
            // deleted without checks.
            bool isDelete = true;
            if (chackFlag) {
                int idx1, idx2, idx3, idx4;
                int iU, iL;     //追加タイプＵＬに対応
                iU = -1;
                iL = -1;
                List<ContainerNode> deleteFiexbleNode = new List<ContainerNode>();
                for (int i = 0; i < deleteNode.Count; i++) {
                    // iU and iL mark the first and last non-flexible route nodes; everything
                    // between them, flexible nodes included, forms the span that is checked.
                    if (deleteNode[i].Movement.IsRoute() && !deleteNode[i].Movement.IsFlexible()) {
                        if (iU < 0) {
                            iU = i;
                        }
                        iL = i;
                    }
                }
                if (iU >= 0 && iL >= 0) {
                    for (int i = iU; i <= iL; i++) {
                        deleteFiexbleNode.Add(deleteNode[i]);
                    }
                }
                // No such route node means nothing is deleted.
                if (deleteFiexbleNode == null || deleteFiexbleNode.Count <= 0) {
                    isDelete = false;
                } else {
                    ContainerNode mainNode, backNode;
                    bool isOneToOne = false;
                    // A one-node span whose main nodes on both sides each have just one port is a
                    // one-to-one link, and its lines are deleted without the ID comparison below.
                    if (deleteFiexbleNode.Count == 1) {
                        backNode = deleteFiexbleNode[0].GetMainNodeOfParentSide();
                        if (backNode.ParentNodeCount + backNode.BranchNodeCount == 1) { //1対1対応しかないものは対象外とする
                            backNode = deleteFiexbleNode[0].GetMainNodeOfBranchSide();
                            if (backNode.ParentNodeCount + backNode.BranchNodeCount == 1) {
                                isOneToOne = true;
                            }
                        }
                    }
                    if (!isOneToOne) {
                        bool isSingleIDMissing = false;
                        bool isCenterIDMissing = false;
                        ContainerNode[] sideNode = new ContainerNode[2];
                        // The outer neighbors are taken from the parent side of the first node and
                        // the branch side of the last; if that neighbor is itself being deleted,
                        // the opposite direction is used instead.
                        sideNode[0] = deleteFiexbleNode[0].Parent;
                        if (deleteNode.Contains(sideNode[0])) {
                            sideNode[0] = deleteFiexbleNode[0].get_Branch(0);
                        }
                        int idxS = deleteFiexbleNode.Count - 1;
                        sideNode[1] = deleteFiexbleNode[idxS].get_Branch(0);
                        if (deleteNode.Contains(sideNode[1])) {
                            int idxL = deleteFiexbleNode.Count - 1;
                            sideNode[1] = deleteFiexbleNode[idxL].Parent;
                        }
                        idx3 = 0;
                        // idx3 is 0 for the first side and the last span index for the second
                        // side, so each side is compared against the span node next to it.
                        for (idx4 = 0; idx4 < 2 && (!isSingleIDMissing || !isCenterIDMissing); idx4++) {
                            backNode = sideNode[idx4];
                            if (backNode != null) {
                                mainNode = backNode.GetMainNode();
                                for (int idx = 0; idx < mainNode.ParentNodeCount + mainNode.BranchNodeCount && (!isSingleIDMissing || !isCenterIDMissing); idx++) {
                                    backNode = mainNode.GetRouteNode(idx);
                                    // Each other route node at that neighbor's main node is
                                    // checked for every single ID and center ID of the span end;
                                    // one absent ID sets the matching flag, and the loops stop
                                    // once both flags are set.
                                    if (backNode != null && !object.ReferenceEquals(backNode, deleteFiexbleNode[idx3])) {
                                        //ラインが動いてきた先に、その配管のラインIDがあったら、処理しないようにする。
                                        for (idx1 = 0; idx1 < deleteFiexbleNode[idx3].SingleIDCount && !isSingleIDMissing; idx1++) {
                                            if (backNode.FindSingleID(deleteFiexbleNode[idx3].get_SingleID(idx1)) < 0) {
                                                isSingleIDMissing = true;
                                            }
                                        }
                                        for (idx2 = 0; idx2 < deleteFiexbleNode[idx3].CenterIDCount && !isCenterIDMissing; idx2++) {
                                            if (backNode.FindCenterID(deleteFiexbleNode[idx3][idx2]) < 0) {
                                                isCenterIDMissing = true;
                                            }
                                        }
                                    }
                                }
                            }
                            idx3 = deleteFiexbleNode.Count - 1;
                        }
                        // When every ID was found on the neighbors, the lines are kept; one
                        // missing single or center ID is enough for deletion.
                        if (!isSingleIDMissing && !isCenterIDMissing) {
                            isDelete = false;
                        }
                    }
                }
            }
            if (isDelete) {
                // Deletion goes through the per-node overload, for route nodes only, over the
                // whole list and not just the checked span.
                for (int i = 0; i < deleteNode.Count; i++) {
                    if (deleteNode[i].Movement.IsRoute()) {
                        this.DeleteSingleLine(deleteNode[i]);
                    }
                }
            }
            System.GC.KeepAlive(this);
        }
    }
}
