/*
 * Turns imported CEQ item records into container nodes for pipes, ducts, diffusers, electric runs,
 * machines, boxes and cells. CEQ_CreateNode is the entry point: it resolves parts, subset and
 * purpose through CEQ_CreateNode_GetPartsInfo, builds the node, creates each connected neighbour
 * recursively, links the pair through CEQ_AddBranch and then adjusts node direction. Per-item
 * flags (IsCreate and IsError on items, IsAddBranch on both ends of a connection) are the shared
 * state that stops repeated work and double branches during the recursion. Errors and change notes
 * are collected as messages and counts in the shared CEQItems collection instead of being thrown.
 * Later steps trim nodes and build parts entities, re-route machines after replacement, and
 * re-route safety-valve elbows.
 */
using static ValleLia.Application;
using ValleLia.Databases;
using ValleLia.Drawing;
using ValleLia.Entities.FacilityItems;
using ValleLia.Forms.Controls;
using ValleLia.Math;
using ValleLia.Tools;
using System;
using System.Collections.Generic;

namespace ValleLia.Entities.Facility
{
    public partial class Container : SystemEntity, IMove, IFireCompartmentRoute
    {
        /// <summary>
        /// CEQ品名から部材データを生成
        /// </summary>
        /// <param name="items">全機器情報</param>
        /// <param name="item">CEQ品名情報</param>
        /// <returns>処理の完了結果 (true=処理完了、false=処理失敗)</returns>
        private bool CEQ_CreateNode_GetPartsInfo(CEQItems items, CEQItem item, CEQImport_SetImportLayerCallback SetImportLayerCallback)
        {
            // CEQ設備情報
            var facil = item.Facility;

            // Only these four kinds assign facil.Parts here; for machine and other items Parts
            // keeps whatever value it already had, and the branch below reads that value.
            if (item.IsPipeItem)    //【配管】品名情報から配管部材を作成
            {
                facil.Parts = CEQPipe_GetParts(items, item);
            }
            else if (item.IsDuctItem) //【ダクト】品名情報からダクト部材を作成
            {
                facil.Parts = CEQDuct_GetParts(items, item);
            }
            else if (item.IsDiffuserItem) //【ディフューザー】品名情報からディフューザー部材を作成
            {
                facil.Parts = CEQDiffuser_GetParts(items, item);
            }
            else if (item.IsElectricItem)  //【電気】品名情報から電気部材を作成
            {
                facil.Parts = CEQElectric_GetParts(items, item);
            }

            // 取得関数の失敗チェックに使う
            string fail_reason;

            //【配管】【ダクト】【ディフューザー】【電気】
            if (item.IsMachineItem == false && item.IsOther == false && facil.Parts != null && !string.IsNullOrEmpty(facil.Parts.PartsID))
            {
                // A PartsID equal to the literal 自動 skips the folder lookup; any other ID must
                // resolve through GetPartsFolder, or the item is marked as an error, a message is
                // appended to ExceptionMessages and node creation for this item stops.
                if (facil.Parts != null && facil.Parts.PartsID != "自動")
                {
                    PartsFolder folder = GetPartsFolder(facil.Parts.PartsID);

                    // もし該当の部材データが存在でない場合
                    if (folder == null)
                    {
                        item.IsError = true;

                        string msg = $"[{facil.Parts.PartsID}]の部材データがないため";
                        items.ExceptionMessages.Add(msg);

                        // GC.KeepAlive(this) only keeps this container reachable until this call;
                        // the false result tells CEQ_CreateNode to stop before any node is built.
                        GC.KeepAlive(this);

                        return false;
                    }
                }

                //■付加情報①：エラーチェック用メッセージ
                if (!string.IsNullOrEmpty(facil.Parts.Note))
                {
                    // ChangeMessages acts as a counter keyed by the note text, so a note seen
                    // twice ends with value 2, while ChangeCount counts every occurrence across
                    // all notes.
                    int count = items.ChangeMessages.GetInt32(facil.Parts.Note, 0) + 1;
                    items.ChangeMessages.set_Int32(facil.Parts.Note, count);
                    items.ChangeCount++;
                }

                //■付加情報②：機器接続情報セット(ユニオン継手　候補自動設定 )
                for (int i = 0; i < 4; i++)
                {
                    // Each item has four directional connection slots; for each slot naming a
                    // union code, the first parts entry found for that code and the item's type
                    // becomes the union's parts path, and an empty or failed lookup leaves the
                    // path untouched.
                    CEQConnectItem con = item.Facility.ConnectItems[i];

                    CEQPartsList listCEQParts = null;
                    if (con != null && !string.IsNullOrEmpty(con.UnionBECode))
                    {
                        string beCode = con.UnionBECode;
                        if (items.File.TryGetParts(item.ItemType, beCode, ref listCEQParts))
                        {
                            if (listCEQParts != null && 0 < listCEQParts.Count)
                            {
                                con.UnionPartsPath = listCEQParts[0].PartsID;
                            }
                        }
                    }
                }

                // Revitロード時のみ再設定しない、Infiロード時のみ再設定しない
                if (item.IsRevitLoad == false && item.IsInfiPointsLoad == false || facil.PartsSubSet == null)
                {
                    // By operator precedence the subset is recomputed unless the item came from a
                    // Revit or Infi points load, and is also computed whenever it is still null,
                    // so a loaded value is kept only while it is present.
                    facil.PartsSubSet = CEQ_GetPartsSubSet(items, item);
                }

                // もし、利用区分が取得できない場合
                if (facil.PartsSubSet == null)
                {
                    // 非ルート配管で部材情報が見つからない場合は中断する。
                    if (item.IsPipeItem)
                    {
                        // A null subset aborts only ordinary pipes; route, box and cell pipes and
                        // every other kind continue, so the purpose lookup below can still supply
                        // a subset.
                        if (item.IsRouteCode == false && item.IsBox == false && item.IsCellCode == false)
                        {
                            GC.KeepAlive(this);

                            // 取得失敗
                            return false;
                        }
                    }
                }

                // Revitロード時のみ再設定しない、Infiロード時のみ再設定しない
                if (item.IsRevitLoad == false && item.IsInfiPointsLoad == false || facil.Purpose == null)
                {
                    // 設定を開始する
                    facil.Purpose = CEQ_GetPurpose(items, item);
                }

                // もし、取得できなかった場合は、用途情報にある物を使用する
                if (facil.Purpose != null && facil.PartsSubSet == null)
                {
                    // Falls back to the subset held by the purpose; when both are null the item
                    // keeps a null subset and CEQ_CreateNode later builds no node for it.
                    PartsSubSet subSet = facil.Purpose.SubSet;

                    item.Facility.PartsSubSet = subSet;
                }
            }
            // それ以外の場合
            else if (item.IsMachineItem == false)
            {
                // エラー情報を生成
                string msg;

                // This branch also catches IsOther items and non-machine items whose Parts is null
                // or has an empty PartsID; machine items pass through to the layer callback
                // without any parts checks.
                if (facil.Parts == null)
                {
                    msg = "";
                }
                else
                {
                    msg = facil.Parts.Note;
                }

                fail_reason = msg;

                // どの部材おけるかメッセージが存在しない場合
                if (string.IsNullOrEmpty(msg))
                {
                    // Without a note the reason is built from BECode; reasons are tallied in
                    // NoneMessages the same way change notes are, and NoneCount counts every
                    // failure.
                    fail_reason = string.Format("[コード:{0}]に相当する部材がないため", item.BECode);
                }

                int count = items.NoneMessages.GetInt32(fail_reason, 0) + 1;
                items.NoneMessages.set_Int32(fail_reason, count);
                items.NoneCount++;

                item.IsError = true;

                GC.KeepAlive(this);

                return false;
            }

            // The layer callback runs for machines and for items that passed the parts checks,
            // before the layer fallback below.
            SetImportLayerCallback(items, item);

            if (item.Facility.Purpose != null)
            {
                // CommonAttribute belongs to this container, not to the item, so the item's
                // LayerID is copied only while the container's layer is still 0; once it holds a
                // non-zero layer, later items leave it alone.
                FacilityCommonAttribute attr = CommonAttribute;

                // 付加諸元０の場合はブロック化した物の部材レイヤーを割り当てる
                if (attr.LayerID == 0)
                {
                    attr.LayerID = item.LayerID;
                }
            }

            return true;
        }

        /// <summary>
        /// CEQ部材ID設定
        /// </summary>
        private void CEQ_CreateNode_SetNode(CEQItem item)
        {
            // Chooses the node builder from the item kind and, for pipes, ducts and electric
            // items, from IsRouteCode; non-route pipes are further split on BECodeT "D", with
            // every other non-route pipe using the BC builder. Items of none of the four kinds
            // leave Node unchanged.
            var facil = item.Facility;

            if (item.IsPipeItem)    // 【配管】
            {
                if (item.IsRouteCode)   // ［ルート配管］
                {
                    facil.Node = CEQPipeA_CreateNode(item);
                }
                //スパンコード【D】
                else if (item.BECodeT == "D")
                {
                    facil.Node = CEQPipeD_CreateNode(item);
                }
                else //【BCタイプ】
                {
                    facil.Node = CEQPipeBC_CreateNode(item);
                }
            }
            else if (item.IsDuctItem)   // 【ダクト】
            {
                if (item.IsRouteCode) // ［ルートダクト］
                {
                    facil.Node = CEQDuctA_CreateNode(item);
                }
                else // Attタイプ
                {
                    facil.Node = CEQDuctB_CreateNode(item);
                }
            }
            else if (item.IsDiffuserItem)   // 【ディフューザー】
            {
                facil.Node = CEQDiffuser_CreateNode(item);
            }
            else if (item.IsElectricItem)   // 【電気】
            {
                if (item.IsRouteCode) // ［ルートケーブル］
                {
                    facil.Node = CEQElectricA_CreateNode(item);
                }
                else // Attタイプ
                {
                    facil.Node = CEQElectricB_CreateNode(item);
                }
            }
        }

        /// <summary>
        /// CEQ空調機器の場合は、接続不可の方向は削除する必要があるのでチェックを行う
        /// </summary>
        /// <param name="items">全機器情報</param>
        /// <param name="item">CEQ品名情報</param>
        /// <returns>処理の完了結果 (true=処理完了、false=処理失敗)</returns>
        private bool CEQ_CreateNode_SetDiffuserConnect(CEQItems items, CEQItem item)
        {
            var facil = item.Facility;

            if (item.IsDiffuserItem)
            {
                // 空調機器の場合、接続先がない場合は中断する
                ContainerNode node = facil.Node;
                // A diffuser with neither a parent nor a branch node has nothing to attach to; its
                // entity's ContainerID is reset to 0, and false makes CEQ_CreateNode return null
                // for it.
                if ((node.ParentNodeCount + node.BranchNodeCount) <= 0)
                {
                    item.Diffuser.Entity.ContainerID = 0;

                    GC.KeepAlive(this);

                    return false;
                }
            }

            // 接続コード情報
            for (int i = 0; i < 4; ++i)
            {
                // インデックスの場所にある各方向の接続情報
                CEQConnectItem con = facil.ConnectItems[i];

                // 接続情報が存在する場合
                if (con != null)
                {
                    // 次接続機器情報
                    CEQConnectItem targetConnectItem = con.NextItem;

                    // A slot whose neighbour is missing or has no node yet is marked IsAddBranch
                    // before any special case, so the neighbour-pair branching in CEQ_CreateNode
                    // will skip it later.
                    if (targetConnectItem == null || targetConnectItem.Parent.Facility.Node == null)
                    {
                        con.IsAddBranch = true;

                        // 弁の場合は、その向きを記録しておく
                        if (item.BECode == "B061508") // ボールバルブ
                        {
                            // サイドから扱う
                            facil.Node.SetWorkShapeType("S");
                        }
                        else if (item.BECode == "B050121")  // インジェクタノズル
                        {
                            // 枝無し
                        }
                        else if (item.IsDiffuserItem == true) // ディフューザ
                        {
                            // 枝無し
                        }
                        else
                        {
                            // For code 0701 the second slot (index 1) gets no branch, though it
                            // stays marked IsAddBranch; the other slots of that code branch
                            // normally.
                            if (item.BECode == "0701" && i == 1)
                            {
                                continue;
                            }

                            // 分岐情報設定
                            CEQ_AddBranch(items, con);
                        }
                    }
                }
            }

            return true;
        }

        /// <summary>
        /// 逆向きフィッテングを使用するものは、ノード向きを反対にする
        /// </summary>
        /// <param name="item">CEQ品名情報</param>
        void CEQ_CreateNode_ReverseConnect(CEQItem item)
        {
            var facil = item.Facility;

            // 【ルート配管】
            if (item.IsRouteCode && item.BECode != "1701" && item.IsFlexibleDivide == false)
            {
                // Applies to route items except code 1701 and flexible-divide items. def keeps one
                // flag per end; at the start, 1 means the neighbour vector is within 0.1 of
                // MajorVector, -1 means within 0.1 of its reverse, and 0 means not checked or
                // neither.
                Int32 defVal = 0;
                Int32[] def = { defVal, defVal };

                // 接続情報（スタート）
                CEQConnectItem connectStart = facil.ConnectItems[0].NextItem;

                // [無い場合] or [機器・ディフューザー・ボックスの場合] or [ルートバンプの場合] は処理しない
                bool isCheckStart = connectStart != null &&
                                    connectStart.Parent.IsMachineItem == false &&
                                    facil.ConnectItems[0].NextItem.Parent.IsDiffuserItem == false &&
                                    facil.ConnectItems[0].NextItem.Parent.IsBox == false &&
                                    facil.ConnectItems[0].IsRouteBump == false;

                if (isCheckStart != false)
                {
                    if (facil.MajorVector.IsNear(facil.ConnectItems[0].NextItem.Vector, 0.1))
                    {
                        def[0] = 1;
                    }
                    else
                    {
                        // Negating the neighbour vector tests the reverse direction, so only
                        // neighbours lying along MajorVector, in either sense, give a non-zero
                        // flag; a perpendicular neighbour stays 0.
                        Point conVecStart = facil.ConnectItems[0].NextItem.Vector * -1;

                        if (facil.MajorVector.IsNear(conVecStart, 0.1))
                        {
                            def[0] = -1;
                        }
                    }
                }

                // 接続情報（終点）
                CEQConnectItem connectEnd = facil.ConnectItems[1].NextItem;

                // [無い場合] or [機器・ディフューザー・ボックスの場合] or [ルートバンプの場合] は処理しない
                bool isCheckEnd = connectEnd != null &&
                                    connectEnd.Parent.IsMachineItem == false &&
                                    facil.ConnectItems[1].NextItem.Parent.IsDiffuserItem == false &&
                                    facil.ConnectItems[1].NextItem.Parent.IsBox == false &&
                                    facil.ConnectItems[1].IsRouteBump == false;
                if (isCheckEnd != false)
                {
                    if (facil.MajorVector.IsNear(facil.ConnectItems[1].NextItem.Vector, 0.1))
                    {
                        // At the end the signs are swapped relative to the start: a neighbour
                        // vector matching MajorVector gives -1 and its reverse gives 1.
                        def[1] = -1;
                    }
                    else
                    {
                        Point conVecEnd = facil.ConnectItems[1].NextItem.Vector * -1;

                        if (facil.MajorVector.IsNear(conVecEnd, 0.1))
                        {
                            def[1] = 1;
                        }
                    }
                }

                // 始点が-1で終点が0または-1の場合
                if ((def[0] == -1 && (def[1] == -1 || def[1] == defVal)) ||
                    (def[0] == defVal && def[1] == -1))
                {
                    // Worked case: a start neighbour vector equal to -MajorVector gives def[0] =
                    // -1, an unchecked end leaves def[1] = 0, and LowerVector is negated. def =
                    // {1, -1} or {-1, 1} match neither condition and leave it as is.
                    Movement m = facil.Node.Movement;
                    Point lower = m.LowerVector * -1;
                    m.LowerVector = lower;
                }
            }

            //非ルート配管が異径の場合は、枝を設定しなおす
            if (!item.IsRouteCode)
            {
                // Concentric handling applies only to non-route pipes whose BECodeT is "B"; other
                // non-route items just get their branch order reset from the neighbour nodes.
                bool isConcentric = item.IsPipeItem && item.BECodeT == "B" ? true : false;

                Size[] beforeSizes = new Size[4];
                Int32 beforeSizeCount = 0;

                // 枝情報をリストに登録する
                List<ContainerNode> branchNodes = new List<ContainerNode>();
                for (int i = 0; i < 4; ++i)
                {
                    CEQConnectItem con = facil.ConnectItems[i];
                    if (con != null)
                    {
                        // Neighbour nodes are collected in slot order for CEQ_SetOrderBranchNode,
                        // while beforeSizes stays indexed by slot, so a slot without a size leaves
                        // a null entry.
                        ContainerNode target = con.NextNode;
                        if (target != null)
                        {
                            branchNodes.Add(target);

                            if (isConcentric == true && con.NextNode.WorkSize != null)
                            {
                                // 最後のサイズを取得する
                                Size size = con.NextNode.WorkSize.Peek();
                                if (size != null)
                                {
                                    beforeSizes[i] = size;

                                    ++beforeSizeCount;
                                }
                            }
                        }
                    }
                }

                facil.Node.CEQ_SetOrderBranchNode(branchNodes.ToArray());

                // 同心の場合は、「片落し」とする
                if (isConcentric == true)
                {
                    double val1;
                    double val2;
                    // With two sizes, slots 0 and 1 are compared; with three or more, slots 0 and
                    // 2. If the two sizes sit in slots 0 and 2, slot 1 is null and the method
                    // returns without change.
                    if (beforeSizeCount == 2)
                    {
                        Size size0 = beforeSizes[0];
                        Size size1 = beforeSizes[1];
                        if ( size0 == null || size1 == null)
                        {
                            GC.KeepAlive(this);
                            return;
                        }

                        val1 = size0.Value1;
                        val2 = size1.Value1;
                    }
                    else if (beforeSizeCount >= 3)
                    {
                        Size size0 = beforeSizes[0];
                        Size size1 = beforeSizes[2];
                        if (size0 == null || size1 == null)
                        {
                            GC.KeepAlive(this);
                            return;
                        }
                        val1 = size0.Value1;
                        val2 = size1.Value1;
                    }
                    else
                    {
                        // サイズが揃っていない場合は処理しない
                        GC.KeepAlive(this);
                        return;
                    }

                    // E.g. slot 0 = 25 and the other slot = 40 give 0 < 25 < 40, so
                    // Movement.Set(true) is called; 40 then 25, or a first value of 0, leave
                    // Movement unchanged.
                    if (0 < val1 && val1 < val2)
                    {
                        facil.Node.Movement.Set(true);
                    }
                }
            }

            GC.KeepAlive(this);
        }

        /// <summary>
        /// Links a box item to one connected neighbour: the branch pair is added once, a chained
        /// item for the neck is found or created on the box, its ID becomes the node's parent port
        /// or a branch port, and the neighbour's latest work size is applied to it.
        /// </summary>
        void CEQ_CreateNode_ChamberCreateNode(CEQItems items, CEQItem item, CEQConnectItem connectItem, List<Tuple<CEQFacilityItem, ContainerNode>> connectBumpInfos)
        {
            var facil = item.Facility;

            if (connectItem.IsAddBranch == false)
            {
                connectItem.IsAddBranch = true;
                connectItem.NextItem.IsAddBranch = true;

                CEQ_AddBranch(items, connectItem.NextItem, connectItem, connectBumpInfos);
            }

            short neckID = 0;

            // The neighbour's box-side neck rectangle is tried first; a zero-size rectangle or a
            // returned ID of 0 falls back to searching by the connection's point and vector.
            var rect = connectItem.NextItem.Parent.GetBoxSideNeckRectangle();
            if (!rect.IsZeroSize())
            {
                neckID = item.Facility.Box.Entity.FindAndCreateChainedItemByNeck(rect, true);
            }

            if (neckID == 0)
            {
                neckID = item.Facility.Box.Entity.FindAndCreateChainedItem(connectItem.Point, connectItem.Vector);
            }

            // Whether the neck ID joins the branch port list or becomes the single parent port
            // follows from whether the neighbour's node is a branch of this node, which is why the
            // branch is added before this test.
            if (facil.Node.IsBranch(connectItem.NextNode))
            {
                facil.Node.PortNo.Branches.Add(neckID);
            }
            else
            {
                facil.Node.PortNo.Parent = neckID;
            }

            var connectNextItem = connectItem.NextItem;
            if (connectNextItem != null && connectNextItem.Parent != null &&
                facil.Box.Entity.ChainedItems != null)
            {
                CEQItem nextParent = connectItem.NextItem.Parent;
                ChainedItem chainedItem = facil.Box.Entity.get_ChainedItem(neckID);
                if (chainedItem != null && nextParent != null)
                {
                    CEQFacilityItem nextFacil = nextParent.Facility;
                    if (nextFacil != null)
                    {
                        ContainerNode nextNode = nextFacil.Node;
                        if (nextNode != null && nextNode.WorkSize.Count != 0)
                        {
                            // Peek reads the most recent entry of the neighbour's WorkSize, and
                            // its Clone becomes the chained item's size; an empty WorkSize leaves
                            // the chained item's size as it was.
                            chainedItem.Size = nextParent.Facility.Node.WorkSize.Peek().Clone();
                        }
                    }
                }
            }

            GC.KeepAlive(this);
        }

        /// <summary>
        /// Cell counterpart of the box handling, but the neck is located only by point and vector,
        /// and the size step comes first: a missing cell, chained item, non-pipe neighbour or empty
        /// neighbour WorkSize returns before any branch or port is set.
        /// </summary>
        void CEQ_CreateNode_CellCreateNode(CEQItems items, CEQItem item, CEQConnectItem connectItem, List<Tuple<CEQFacilityItem, ContainerNode>> connectBumpInfos)
        {
            var cell = item.Facility.Cell;
            if (cell == null)
            {
                return;
            }

            var neckID = cell.Entity.FindAndCreateChainedItem(connectItem.Point, connectItem.Vector);
            var chainedItem = cell.Entity.GetChainedItem(neckID);
            if (chainedItem == null)
            {
                GC.KeepAlive(this);

                return;
            }
            var nextparent = connectItem.NextItem.Parent;

            if (!nextparent.IsPipeItem)
            {
                GC.KeepAlive(this);

                return;
            }

            var nextFacil = nextparent.Facility;
            var work = nextFacil.Node;

            if (work == null || work.WorkSize == null || work.WorkSize.Count == 0)
            {
                GC.KeepAlive(this);

                return;
            }

            var size = nextFacil.Node.WorkSize.Peek();
            // The neighbour's latest size is applied with Set, Outside is assigned on its own, and
            // the chained item is then passed to UpdateChainedItem on the cell entity.
            chainedItem.Size.Set(size);
            chainedItem.Size.Outside = size.Outside;
            cell.Entity.UpdateChainedItem(chainedItem);

            // The pair flags stop the neighbour's own slot loop in CEQ_CreateNode from adding the
            // same branch a second time.
            if (connectItem.IsAddBranch == false)
            {
                connectItem.IsAddBranch = true;
                connectItem.NextItem.IsAddBranch = true;

                CEQ_AddBranch(items, connectItem.NextItem, connectItem, connectBumpInfos);
            }

            var facil = item.Facility;
            if (facil.Node.IsBranch(connectItem.NextNode))
            {
                facil.Node.PortNo.Branches.Add(neckID);
            }
            else
            {
                facil.Node.PortNo.Parent = neckID;
            }

            GC.KeepAlive(this);
        }

        /// <summary>
        /// CEQ品名情報からノード生成を行う
        /// </summary>
        /// <param name="item">CEQ品名情報</param>
        /// <returns>生成されたノード</returns>
        public ContainerNode CEQ_CreateNode(CEQItems items, CEQItem item, CEQImport_SetImportLayerCallback SetImportLayerCallback, List<Tuple<CEQFacilityItem, ContainerNode>> connectBumpInfos)
        {
            var facil = item.Facility;

            // Only items not yet created, not unions, not converted and not in error are built;
            // every other call returns the stored node, which is how repeated visits during the
            // recursion end.
            if (item.IsCreate == false && item.IsUnion == false && item.IsConvert == false && item.IsError == false)
            {
                // These two codes return null without setting IsCreate, so every later visit
                // returns null for them again, and callers that need a non-null node do not branch
                // to them.
                if (item.BECode == "B061513" || item.BECode == "B061613")
                {
                    GC.KeepAlive(this);

                    return null;
                }

                // IsCreate is set before any work, so a chain of connections leading back to this
                // item ends at the guard above instead of recursing forever.
                item.IsCreate = true;

                try
                {
                    //品名情報から部材データを元にノードを生成する情報をセットする
                    bool setNodeResult = CEQ_CreateNode_GetPartsInfo(items, item, SetImportLayerCallback);

                    // 処理に失敗した場合は中断する
                    if (setNodeResult == false)
                    {
                        // The failure message was already recorded in GetPartsInfo; IsCreate stays
                        // true, so this item is not retried.
                        return null;
                    }

                    // Machines get their node first and then each connected neighbour is created,
                    // but no branch is added from this side; a neighbour adds it from its own slot
                    // loop, where this call returns the machine's stored node.
                    if (item.IsMachineItem == true)
                    {
                        // ノード作成
                        facil.Node = CEQMachine_CreateNode(item);
                        
                        // 機器の場合は、そのままの方向で作成を行う
                        // CreateNodeで子供のNodeが作られるので、見えない物も先に作っておく事
                        for (int i = 0; i < item.Machine.ConnectItems.Count; ++i)
                        {
                            CEQConnectItem con = item.Machine.ConnectItems[i];
                            if (con != null)
                            {
                                CEQConnectItem conNext = con.NextItem;
                                if (conNext != null)
                                {
                                    // The result is ignored here, so a neighbour that fails has no
                                    // effect on the machine's node.
                                    CEQ_CreateNode(items, conNext.Parent, SetImportLayerCallback, connectBumpInfos);
                                }
                            }
                        }

                        GC.KeepAlive(this);

                        return facil.Node;
                    }
                    else if (facil.PartsSubSet != default)
                    {
                        //ノードのID情報セット
                        CEQ_CreateNode_SetNode(item);

                        // SetNode may leave Node null for an item of no known kind; then none of
                        // the linking below runs and the null node is returned.
                        ContainerNode node = facil.Node;
                        if (node != null)
                        {
                            // ワーク情報や表面積算出を行う為に現在の項目を設定しておく
                            node.SetWorkCEQItem(item);

                            CEQFacilityItem fitem = item.Facility;
                            // Only a positive insulation thickness is copied onto the node's work
                            // data; zero or a negative value leaves it unchanged.
                            if (fitem.InsulationThickness > 0)
                            {
                                // 仮情報を設定しておく
                                facil.Node.Work.InsulationThickness = fitem.InsulationThickness;
                            }

                            //ボックスの場合
                            if (item.IsBox)
                            {
                                CEQBoxItem cItem = item.Facility.Box;
                                for (int i = 0; i < cItem.ConnectItems.Count; ++i)
                                {
                                    CEQConnectItem con = cItem.ConnectItems[i];
                                    if (con != null)
                                    {
                                        CEQConnectItem conNext = con.NextItem;

                                        // Each neighbour is created before the box links to it,
                                        // because the chamber step reads the neighbour's node and
                                        // work size; a neighbour that yields null is skipped.
                                        if (conNext != null && null != CEQ_CreateNode(items, conNext.Parent, SetImportLayerCallback, connectBumpInfos))
                                        {
                                            CEQ_CreateNode_ChamberCreateNode(items, item, con, connectBumpInfos);
                                        }
                                    }
                                }

                                GC.KeepAlive(this);

                                return facil.Node;
                            }
                            // セルの場合
                            else if (item.IsCellCode)
                            {
                                foreach (CEQConnectItem con in item.Facility.Cell.ConnectItems)
                                {
                                    if (con == null)
                                    {
                                        continue;
                                    }

                                    CEQConnectItem conNext = con.NextItem;

                                    // Same order for cells; null entries in the cell's connection
                                    // list are skipped.
                                    if (conNext != null && CEQ_CreateNode(items, conNext.Parent, SetImportLayerCallback, connectBumpInfos) != null)
                                    {
                                        CEQ_CreateNode_CellCreateNode(items, item, con, connectBumpInfos);
                                    }
                                }

                                GC.KeepAlive(this);

                                return facil.Node;
                            }

                            // 配管
                            for (int conIdx = 0; conIdx < 4; conIdx++)
                            {
                                // インデックスの場所にある各方向の接続情報
                                CEQConnectItem con = facil.ConnectItems[conIdx];
                                if (con == null)
                                {
                                    continue;
                                }
                                // 次接続情報(実際に繋がっている先の機器情報)
                                CEQConnectItem conNext = con.NextItem;

                                // Whenever conNext exists, the neighbour is created first because
                                // that call sits before the flag checks; the branch is added once
                                // per pair since both ends are flagged, and route bump slots get
                                // no branch here.
                                if (conNext != null && null != CEQ_CreateNode(items, conNext.Parent, SetImportLayerCallback, connectBumpInfos) && con.IsAddBranch == false && con.IsRouteBump == false)
                                {
                                    con.IsAddBranch = true;
                                    con.NextItem.IsAddBranch = true;

                                    // 分岐情報設定
                                    CEQ_AddBranch(items, con, con.NextItem, connectBumpInfos);
                                }
                            }


                            // Runs after the neighbour pass, so it only handles slots whose
                            // neighbour is still missing or has no node; a detached diffuser makes
                            // the whole call return null.
                            if (CEQ_CreateNode_SetDiffuserConnect(items, item) == false)
                            {
                                return null;
                            }

                            if (item.IsPipeItem || item.IsDuctItem)
                            {
                                // 必要情報（CEQ）に登録されているベンド接続を作る
                                List<CEQConnectItem> connectItems = item.Facility.ConnectBumpItems;
                                if (connectItems != null)
                                {
                                    foreach (var connect in connectItems)
                                    {
                                        // Bump connections follow the same create-then-branch-once
                                        // pattern, with both ends flagged before CEQ_AddBranch.
                                        if (null != CEQ_CreateNode(items, connect.NextItem.Parent, SetImportLayerCallback, connectBumpInfos) && connect.IsAddBranch == false)
                                        {
                                            connect.IsAddBranch = true;
                                            connect.NextItem.IsAddBranch = true;

                                            // 分岐情報設定
                                            CEQ_AddBranch(items, connect, connect.NextItem, connectBumpInfos);
                                        }
                                    }
                                }
                            }

                            // Direction adjustment runs last because it reads the neighbours'
                            // vectors, nodes and work sizes, which exist only after the passes
                            // above.
                            CEQ_CreateNode_ReverseConnect(item);
                        }
                    }
                }
                catch (Exception ex)
                {
                    // Any exception during creation leaves the item with no node, marks it as an
                    // error and records its CEQNo, BECode and message, so later visits return null
                    // through the guard.
                    facil.Node = null;
                    item.IsError = true;

                    string msg = "変換エラー:" + item.CEQNo + "[" + item.BECode + "] " + ex.Message;
                    items.ExceptionMessages.Add(msg);
                }

                GC.KeepAlive(this);

                return facil.Node;
            }

            // Reached for items already created, unions, converted or failed items; their stored
            // node is returned without further checks.
            return facil.Node;
        }

        /// <summary>
        /// CEQ当たり判定情報要素を指定もしくは検索して当たり判定情報を取得
        /// </summary>
        /// <param name="item">CEQ品名情報</param>
        /// <returns>当たり判定情報要素</returns>
        public Purpose CEQ_GetPurpose(CEQItems items, CEQItem item)
        {
            // Returns null when the file holds no CEQ purpose for the item's type and purpose
            // code.
            CEQImportFile file = items.File;

            ValleLia.Tools.CEQPurpose findPurpose = file.GetCEQPurpose(item.ItemType, item.Facility.PurposeCode);

            Purpose entity = null;
            Purpose defParts = null;
            if (findPurpose != null)
            {
                foreach (Purpose purpose in file.Purposes)
                {
                    // Diffusers are matched against duct purposes; a candidate also needs the same
                    // PurposeType and the same value under the file's Version index as the CEQ
                    // purpose.
                    if ((item.IsDuctItem && purpose.IsDuct()) ||
                        (item.IsDiffuserItem && purpose.IsDuct()) ||
                        (item.IsPipeItem && purpose.IsPipe()) ||
                        (item.IsElectricItem && purpose.IsElectric()))
                    {
                        // データとして存在している用途分類のコードと同じであれば
                        if (purpose.PurposeType == findPurpose.PurposeType)
                        {
                            // データとして存在している用途のビーブリッジコードとCEQ当たり判定が同じだったら
                            if (findPurpose[file.Version] == purpose[file.Version])
                            {
                                // 線ケーブルの場合は部材の指定も合わせる
                                if (purpose.IsElectric())
                                {
                                    // For electric purposes with a known subset, a differing
                                    // SubSetID skips the candidate entirely, so it can become
                                    // neither the result nor the fallback.
                                    if (item.Facility.PartsSubSet != null)
                                    {
                                        var subsetID = item.Facility.PartsSubSet.ID;
                                        if (subsetID != purpose.SubSetID)
                                        {
                                            continue;
                                        }
                                    }
                                }

                                // 名前が指定無い場合、初期で見つけたデータを使用する
                                if (!string.IsNullOrEmpty(item.Facility.PurposeName))
                                {
                                    // 名前が一緒であれば該当データとする
                                    string useName = item.Facility.PurposeName;
                                    // With a name given, an exact name match wins at once and the
                                    // first other candidate is kept in defParts; without a name
                                    // the first candidate wins.
                                    if (purpose.Name == useName)
                                    {
                                        entity = purpose;

                                        break;
                                    }
                                    else
                                    {
                                        if (defParts == null)
                                        {
                                            defParts = purpose;
                                        }
                                    }
                                }
                                else
                                {
                                    entity = purpose;

                                    break;
                                }
                            }
                        }
                    }
                }

                // 名前が指定してあってもデータが見つからない場合、最初に見つけた物を利用する
                if (entity == null)
                {
                    if (defParts != null)
                    {
                        // No exact name match: a new Purpose takes the fallback's info and the
                        // requested name and is added to file.Purposes, so a later item with that
                        // name matches it directly. E.g. candidates A and B and the name C add a
                        // copy of A named C.
                        entity = CreateEntity(typeof(Purpose)) as Purpose;
                        entity.SetPurposeInfo(defParts.GetPurposeInfo());
                        entity.Name = item.Facility.PurposeName;

                        file.Purposes.Add(entity);
                    }
                    else
                    {
                        PurposeCategory category = null;
                        PurposeItem purposeItem = null;
                        // With no candidate at all, the purpose is built from the application
                        // purpose list; a null result is returned as is and nothing is added.
                        CEQ_FindPurposeItem(item, findPurpose.PurposeType, ref category, ref purposeItem);

                        // 見つかったデータを生成
                        entity = CEQ_CreatePurpose(items, category, purposeItem, findPurpose, item.Facility.PartsSubSet);
                        if (entity != null)
                        {
                            if (!string.IsNullOrEmpty(item.Facility.PurposeName))
                            {
                                entity.Name = item.Facility.PurposeName;
                            }

                            file.Purposes.Add(entity);
                        }
                    }
                }
            }

            GC.KeepAlive(this);

            return entity;
        }

        // 部材データ作成
        public void CEQ_CreateParts(ref List<uint> questionPartsIDs, ref List<uint> notFindSizeIDs)
        {
            // 全ノードを取得
            var allnode = Nodes.GetAllNodes();

            // Every non-route node is trimmed before CreateParts builds the parts entities; the
            // two ref lists are handed straight through to CreateParts.
            foreach (ContainerNode node in Nodes.GetAllNodes())
            {
                // ルートノードは除く
                if (!node.Movement.IsRoute())
                {
                    TrimNode(node);
                }
            }

            // 設備エンティティから部材エンティティを作成
            // ブロック化③
            CreateParts(0, null, questionPartsIDs, notFindSizeIDs);
        }

        /// <summary>
        /// 利用区分情報要素を検索
        /// </summary>
        /// <param name="item">CEQ品名情報</param>
        public static void CEQ_FindPurposeItem(CEQItem item, string purposeType, ref PurposeCategory category, ref PurposeItem purposeItem)
        {
            // Outputs are reset first, so callers get null for both when no category of the item's
            // kind exists.
            category = null;
            purposeItem = null;

            foreach (PurposeCategory purposeCategory in ValleLia.Application.PurposeList)
            {
                // 対象カテゴリの場合
                if (purposeCategory.Kind == "配管" && item.IsPipeItem ||
                    purposeCategory.Kind == "ダクト" && item.IsDuctItem ||
                    purposeCategory.Kind == "ダクト" && item.IsDiffuserItem ||
                    purposeCategory.Kind == "電気" && item.IsElectricItem)
                {
                    // An entry whose name equals purposeType returns at once; otherwise the first
                    // entry of the first matching category is kept. E.g. entries X and Y in the
                    // pipe category with purposeType Y give Y, and purposeType Z gives X.
                    foreach (PurposeItem purpose in purposeCategory)
                    {
                        // 小区部の名前が同じ場合は情報掲載
                        if (purpose.Name == purposeType)
                        {
                            category = purposeCategory;
                            purposeItem = purpose;
                            return;
                        }
                        else
                        {
                            if (category == null)
                            {
                                // 最初に見つかったデータを保存
                                category = purposeCategory;
                                purposeItem = purpose;
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Applies only to machines with an entity: it needs the entity's container and linked root
        /// node, else returns false; Backup runs before re-routing, parts are rebuilt by
        /// SeparateCreateParts only when ReplacementAdjustment returns true, and the method returns
        /// true in both cases.
        /// </summary>
        public bool CEQ_ReplacementAdjustment(CEQItem item)
        {
            // 機器の場合　
            if (item.IsMachineItem)
            {
                ContainerNode root = null;
                UserPart userParts = item.Machine.Entity;
                if (userParts != null)
                {
                    // ルートノードを取得し
                    var container = userParts.GetContainer();
                    if (container == null)
                    {
                        GC.KeepAlive(this);

                        return false;
                    }

                    // リンク先のContainerNodeを探している
                    root = userParts.GetContainerNode();
                    if (root == null)
                    {
                        GC.KeepAlive(this);

                        return false;
                    }

                    // バックアップ
                    Backup();

                    // 再取り回し処理
                    if (ReplacementAdjustment(root, item.Machine.Entity, null))
                    {
                        // 部材作成
                        SeparateCreateParts();

                        return true;
                    }

                    return true;
                }
            }

            GC.KeepAlive(this);

            return false;
        }

        public void CEQ_ReviseAngleValve(CEQItem item)
        {
            // ルート配管のエルボー＋弁の場合
            ContainerNode node = item.Facility.Node;

            if (node != null)
            {
                // Only L-90 nodes are examined; a null node or any other shape returns with no
                // change.
                if (node.ShapeType != "L-90")
                {
                    GC.KeepAlive(this);
                    return;
                }

                // エルボー側のEntity情報を取得する
                FacilityEntity elboEntity = FindEntity(item.Facility.Node.ID) as FacilityEntity;

                // 安全弁の場合
                if (elboEntity != null && elboEntity.PartsID.IsSafetyValve())
                {
                    // エルボーの向きが一緒かチェックして、逆向きだったら取り回す
                    Point vector = elboEntity.Vector;
                    // The elbow entity is found by the node's ID; when it is a safety valve whose
                    // Vector is not near MinorVector, the node is flagged for unconditional remake
                    // and CreateParts rebuilds the parts.
                    if (!vector.IsNear(item.Facility.MinorVector))
                    {
                        item.Facility.Node.Movement.Set(true);
                        item.Facility.Node.FlagOr = ContainerNode.WorkFlag.RemakeUnconditional;

                        //最終的に更新情報セット
                        CreateParts(0, null);
                    }
                }
            }
        }
    }
}
