/*
 * Helpers of Command run while a piping or wiring part is swapped for another part. They set the
 * view-scale symbol ratios and single scales on the changed entity, recompute single lengths of
 * its chained ends, and register the new parts sheets in the parts cache. They also save and
 * restore links that other entities hold to the changed entity. Link helpers work in pairs around
 * the swap, through caller-owned collections: a machine-number dictionary (delete, replace IDs,
 * create), electric-wire connect lists (get, set), route-text lists (remove, set) and access-door
 * lists (remove). Entities are looked up through FindEntity and CreateEntity, and the drawing
 * through the database field.
 */
using ValleLia.Databases;
using ValleLia.Entities;
using ValleLia.Entities.Facility;
using ValleLia.Entities.FacilityItems;
using ValleLia.Math;
using ValleLia.Tools;
using System;
using System.Collections.Generic;

namespace ValleLia.Commands
{
    /// <summary>
    /// コマンドの抽象クラスです。
    /// </summary>
    public abstract partial class Command
    {
        /// <summary>
        /// 配管・配線の部品替え
        /// </summary>
        /// <param name="iUseSymbolRatioByViewScale">コピー先</param>
        /// <param name="symbolRatioByViewScaleW">部品替え後の倍率設定(横)</param>
        /// <param name="symbolRatioByViewScaleH">部品替え後の倍率設定(縦)</param>
        /// <param name="backupInfo">コピー元</param>
        /// <param name="argEditCheckDataKeys">部品替え論理の引き数を編集したかどうかを判定する用途</param>
        private void ChangeParts_SetSymbolRatioByViewScale(IUseSymbolRatioByViewScale iUseSymbolRatioByViewScale,
            SymbolRatioByViewScale symbolRatioByViewScaleW,
            SymbolRatioByViewScale symbolRatioByViewScaleH,
            ChangePartsBackupInfo backupInfo, StringCollection argEditCheckDataKeys)
        {
            // The backup W ratio set supplies fill-in values; when the entity had none before the
            // change, a newly constructed SymbolRatioByViewScale takes its place.
            SymbolRatioByViewScale symbolRatioByViewScaleOfBackup = backupInfo.SymbolRatioByViewScaleW;
            SymbolRatioByViewScale temporarySrByVS = symbolRatioByViewScaleOfBackup != null
                ? symbolRatioByViewScaleOfBackup
                : new SymbolRatioByViewScale();
            // Working on a clone keeps the fill-ins below from changing the caller's object, which
            // is held in the generate arguments.
            SymbolRatioByViewScale newSrByVS_W = symbolRatioByViewScaleW.Clone();
            // A field takes the backup value only when its key is in the edited set and its new
            // value is negative. For example, if "SymbolRatioByViewScaleW.Ratio50" is listed, the
            // new Ratio50 is -1 and the backup Ratio50 is 2.0, the result is 2.0. If the key is
            // not listed, -1 is kept as it is.
            if (argEditCheckDataKeys.Contains("SymbolRatioByViewScaleW.Ratio10") && newSrByVS_W.Ratio10 < 0)
                newSrByVS_W.Ratio10 = temporarySrByVS.Ratio10;
            if (argEditCheckDataKeys.Contains("SymbolRatioByViewScaleW.Ratio20") && newSrByVS_W.Ratio20 < 0)
                newSrByVS_W.Ratio20 = temporarySrByVS.Ratio20;
            if (argEditCheckDataKeys.Contains("SymbolRatioByViewScaleW.Ratio30") && newSrByVS_W.Ratio30 < 0)
                newSrByVS_W.Ratio30 = temporarySrByVS.Ratio30;
            if (argEditCheckDataKeys.Contains("SymbolRatioByViewScaleW.Ratio50") && newSrByVS_W.Ratio50 < 0)
                newSrByVS_W.Ratio50 = temporarySrByVS.Ratio50;
            if (argEditCheckDataKeys.Contains("SymbolRatioByViewScaleW.Ratio100") && newSrByVS_W.Ratio100 < 0)
                newSrByVS_W.Ratio100 = temporarySrByVS.Ratio100;
            if (argEditCheckDataKeys.Contains("SymbolRatioByViewScaleW.Ratio200") && newSrByVS_W.Ratio200 < 0)
                newSrByVS_W.Ratio200 = temporarySrByVS.Ratio200;
            if (argEditCheckDataKeys.Contains("SymbolRatioByViewScaleW.Ratio300") && newSrByVS_W.Ratio300 < 0)
                newSrByVS_W.Ratio300 = temporarySrByVS.Ratio300;
            if (argEditCheckDataKeys.Contains("SymbolRatioByViewScaleW.Ratio400") && newSrByVS_W.Ratio400 < 0)
                newSrByVS_W.Ratio400 = temporarySrByVS.Ratio400;
            if (argEditCheckDataKeys.Contains("SymbolRatioByViewScaleW.Ratio500") && newSrByVS_W.Ratio500 < 0)
                newSrByVS_W.Ratio500 = temporarySrByVS.Ratio500;
            if (argEditCheckDataKeys.Contains("SymbolRatioByViewScaleW.Ratio600") && newSrByVS_W.Ratio600 < 0)
                newSrByVS_W.Ratio600 = temporarySrByVS.Ratio600;
            if (argEditCheckDataKeys.Contains("SymbolRatioByViewScaleW.RatioOther") && newSrByVS_W.RatioOther < 0)
                newSrByVS_W.RatioOther = temporarySrByVS.RatioOther;
            // The W set is assigned before the H set is built. The H set follows the same rule,
            // but uses the backup H set and keys prefixed "SymbolRatioByViewScaleH.".
            iUseSymbolRatioByViewScale.SymbolRatioByViewScaleW = newSrByVS_W;

            // The backup H set may be null independently of W, so it gets its own default
            // fallback.
            SymbolRatioByViewScale symbolRatioByViewScaleOfBackup_H = backupInfo.SymbolRatioByViewScaleH;
            SymbolRatioByViewScale temporaryH;
            if (symbolRatioByViewScaleOfBackup_H != null)
            {
                temporaryH = symbolRatioByViewScaleOfBackup_H;
            }
            else
            {
                temporaryH = new SymbolRatioByViewScale();
            }

            SymbolRatioByViewScale newSrByVS_H = symbolRatioByViewScaleH.Clone();
            if (argEditCheckDataKeys.Contains("SymbolRatioByViewScaleH.Ratio10") && newSrByVS_H.Ratio10 < 0)
                newSrByVS_H.Ratio10 = temporaryH.Ratio10;
            if (argEditCheckDataKeys.Contains("SymbolRatioByViewScaleH.Ratio20") && newSrByVS_H.Ratio20 < 0)
                newSrByVS_H.Ratio20 = temporaryH.Ratio20;
            if (argEditCheckDataKeys.Contains("SymbolRatioByViewScaleH.Ratio30") && newSrByVS_H.Ratio30 < 0)
                newSrByVS_H.Ratio30 = temporaryH.Ratio30;
            if (argEditCheckDataKeys.Contains("SymbolRatioByViewScaleH.Ratio50") && newSrByVS_H.Ratio50 < 0)
                newSrByVS_H.Ratio50 = temporaryH.Ratio50;
            if (argEditCheckDataKeys.Contains("SymbolRatioByViewScaleH.Ratio100") && newSrByVS_H.Ratio100 < 0)
                newSrByVS_H.Ratio100 = temporaryH.Ratio100;
            if (argEditCheckDataKeys.Contains("SymbolRatioByViewScaleH.Ratio200") && newSrByVS_H.Ratio200 < 0)
                newSrByVS_H.Ratio200 = temporaryH.Ratio200;
            if (argEditCheckDataKeys.Contains("SymbolRatioByViewScaleH.Ratio300") && newSrByVS_H.Ratio300 < 0)
                newSrByVS_H.Ratio300 = temporaryH.Ratio300;
            if (argEditCheckDataKeys.Contains("SymbolRatioByViewScaleH.Ratio400") && newSrByVS_H.Ratio400 < 0)
                newSrByVS_H.Ratio400 = temporaryH.Ratio400;
            if (argEditCheckDataKeys.Contains("SymbolRatioByViewScaleH.Ratio500") && newSrByVS_H.Ratio500 < 0)
                newSrByVS_H.Ratio500 = temporaryH.Ratio500;
            if (argEditCheckDataKeys.Contains("SymbolRatioByViewScaleH.Ratio600") && newSrByVS_H.Ratio600 < 0)
                newSrByVS_H.Ratio600 = temporaryH.Ratio600;
            if (argEditCheckDataKeys.Contains("SymbolRatioByViewScaleH.RatioOther") && newSrByVS_H.RatioOther < 0)
                newSrByVS_H.RatioOther = temporaryH.RatioOther;
            iUseSymbolRatioByViewScale.SymbolRatioByViewScaleH = newSrByVS_H;
            // GC.KeepAlive(this) only keeps this Command reachable until this point; it has no
            // other effect on the result.
            GC.KeepAlive(this);
        }

        /// <summary>
        /// 配管・配線で部品替えイベント時の倍率をEntity(コピー先)へ設定する
        /// </summary>
        /// <param name="iUseSymbolRatioByViewScale">コピー先</param>
        /// <param name="symbolRatioByViewScale">部品替え後の倍率設定</param>
        /// <param name="backupInfo">コピー元</param>
        /// <param name="argEditCheckDataKeys">部品替え論理の引き数を編集したかどうかを判定する用途</param>
        private void ChangeParts_SetSymbolRatioByViewScale(IUseSymbolRatioByViewScale iUseSymbolRatioByViewScale,
            SymbolRatioByViewScale symbolRatioByViewScale,
            ChangePartsBackupInfo backupInfo, StringCollection argEditCheckDataKeys)
        {
            // This overload is for entities without per-axis sizing. Its fill-in source is still
            // the backup W set, because the non-axis branch of the caller stores the single ratio
            // set in the W fields.
            SymbolRatioByViewScale symbolRatioByViewScaleOfBackup = backupInfo.SymbolRatioByViewScaleW;
            SymbolRatioByViewScale temporarySrByVS;
            if (symbolRatioByViewScaleOfBackup != null)
            {
                temporarySrByVS = symbolRatioByViewScaleOfBackup;
            }
            else
            {
                temporarySrByVS = new SymbolRatioByViewScale();
            }
            SymbolRatioByViewScale newSrByVS = symbolRatioByViewScale.Clone();
            // Edited keys here have no W/H suffix, e.g. "SymbolRatioByViewScale.Ratio10", so they
            // are distinct from the per-axis keys.
            if (argEditCheckDataKeys.Contains("SymbolRatioByViewScale.Ratio10") && newSrByVS.Ratio10 < 0)
                newSrByVS.Ratio10 = temporarySrByVS.Ratio10;
            if (argEditCheckDataKeys.Contains("SymbolRatioByViewScale.Ratio20") && newSrByVS.Ratio20 < 0)
                newSrByVS.Ratio20 = temporarySrByVS.Ratio20;
            if (argEditCheckDataKeys.Contains("SymbolRatioByViewScale.Ratio30") && newSrByVS.Ratio30 < 0)
                newSrByVS.Ratio30 = temporarySrByVS.Ratio30;
            if (argEditCheckDataKeys.Contains("SymbolRatioByViewScale.Ratio50") && newSrByVS.Ratio50 < 0)
                newSrByVS.Ratio50 = temporarySrByVS.Ratio50;
            if (argEditCheckDataKeys.Contains("SymbolRatioByViewScale.Ratio100") && newSrByVS.Ratio100 < 0)
                newSrByVS.Ratio100 = temporarySrByVS.Ratio100;
            if (argEditCheckDataKeys.Contains("SymbolRatioByViewScale.Ratio200") && newSrByVS.Ratio200 < 0)
                newSrByVS.Ratio200 = temporarySrByVS.Ratio200;
            if (argEditCheckDataKeys.Contains("SymbolRatioByViewScale.Ratio300") && newSrByVS.Ratio300 < 0)
                newSrByVS.Ratio300 = temporarySrByVS.Ratio300;
            if (argEditCheckDataKeys.Contains("SymbolRatioByViewScale.Ratio400") && newSrByVS.Ratio400 < 0)
                newSrByVS.Ratio400 = temporarySrByVS.Ratio400;
            if (argEditCheckDataKeys.Contains("SymbolRatioByViewScale.Ratio500") && newSrByVS.Ratio500 < 0)
                newSrByVS.Ratio500 = temporarySrByVS.Ratio500;
            if (argEditCheckDataKeys.Contains("SymbolRatioByViewScale.Ratio600") && newSrByVS.Ratio600 < 0)
                newSrByVS.Ratio600 = temporarySrByVS.Ratio600;
            if (argEditCheckDataKeys.Contains("SymbolRatioByViewScale.RatioOther") && newSrByVS.RatioOther < 0)
                newSrByVS.RatioOther = temporarySrByVS.RatioOther;
            iUseSymbolRatioByViewScale.SymbolRatioByViewScale = newSrByVS;
            // Any H ratio left from before the change is replaced by a newly constructed set,
            // because only the single ratio applies to this entity.
            iUseSymbolRatioByViewScale.SymbolRatioByViewScaleH = new SymbolRatioByViewScale();
            GC.KeepAlive(this);
        }

        /// <summary>
        /// 配管・配線で部品替えイベント時の倍率をEntity(コピー先)へ設定する
        /// </summary>
        /// <param name="isResetParts">部品登録時オプションで設定値から計算しなおす場合はtrue</param>
        /// <param name="fEntity">コピー先</param>
        /// <param name="changePartsArg">部品替えイベントの引き数</param>
        /// <param name="generatePartsArg">配置実行系の引数</param>
        /// <param name="backupInfo">コピー元</param>
        private void ChangeParts_SetSymbolRatioByViewScale(bool isResetParts, FacilityEntity fEntity,
            ChangePartsArg changePartsArg, GeneratePartsArg generatePartsArg, ChangePartsBackupInfo backupInfo)
        {
            // Entities that do not implement IUseSymbolRatioByViewScale have no ratios to set, so
            // nothing, not even the single scales, is touched for them.
            if (typeof(IUseSymbolRatioByViewScale).IsInstanceOfType(fEntity) == false)
            {
                GC.KeepAlive(this);
                return;
            }
            var iUseSymbolRatioByViewScale = (IUseSymbolRatioByViewScale)fEntity;
            // The previous settings are inherited when a backup W exists and either the change is
            // not a reset on a non-single-paper entity, or the change arguments do not ask for a
            // ratio reset. For example, with isResetParts true and IsResetSymbolRatio false, the
            // settings are inherited. With no backup W, they are always recalculated.
            if (backupInfo.SymbolRatioByViewScaleW != null &&
                ((isResetParts == false && fEntity.SinglePaperMode == false) || changePartsArg.IsResetSymbolRatio == false))
            {
                //  部品替え前の倍率設定・片倍率を引き継ぐ
                if (fEntity.EnablePropertySingleSizeAxis)
                {
                    // Per-axis entities take both backup sets; others take the backup W set as
                    // their single ratio set.
                    iUseSymbolRatioByViewScale.SymbolRatioByViewScaleW = backupInfo.SymbolRatioByViewScaleW;
                    iUseSymbolRatioByViewScale.SymbolRatioByViewScaleH = backupInfo.SymbolRatioByViewScaleH;
                }
                else
                {
                    iUseSymbolRatioByViewScale.SymbolRatioByViewScale = backupInfo.SymbolRatioByViewScaleW;
                }
                // X/Y/Z scales go back to 1.0 while the single scale, and the W/H scales on
                // per-axis entities, come from the backup.
                fEntity.SingleScaleX = 1.0;
                fEntity.SingleScaleY = 1.0;
                fEntity.SingleScaleZ = 1.0;
                fEntity.SingleScale = backupInfo.SingleScale;
                if (fEntity.EnablePropertySingleSizeAxis)
                {
                    fEntity.SingleScaleW = backupInfo.SingleScaleW;
                    fEntity.SingleScaleH = backupInfo.SingleScaleH;
                }
            }
            else
            {
                // In the recalculation path every single scale starts at 1.0, and ratios come from
                // the parts data instead of the backup.
                fEntity.SingleScale = 1.0;
                fEntity.SingleScaleX = 1.0;
                fEntity.SingleScaleY = 1.0;
                fEntity.SingleScaleZ = 1.0;
                PartsItem symbolPartsItem;
                if (fEntity.EnablePropertySingleSizeAxis)
                {
                    //  部品登録時オプションで設定値から計算しなおす場合は、片倍率・倍率設定(横)値・倍率設定(縦)値を初期化(保存されているのは、部品変更前の情報なので）
                    if (generatePartsArg.SymbolRatioByViewScaleW == null)
                    {
                        // A missing W ratio is written into generatePartsArg itself, so later
                        // users of the same arguments see it. The value is taken from the
                        // design-symbol parts item, or from the entity's own parts item when there
                        // is none.
                        PartsItem designSymbolPartsItem = fEntity.GetDesignSymbolPartsItem();
                        if (designSymbolPartsItem != null)
                        {
                            generatePartsArg.SymbolRatioByViewScaleW = designSymbolPartsItem.GetDesignSymbolRatioByViewScaleW();
                        }
                        else
                        {
                            generatePartsArg.SymbolRatioByViewScaleW = fEntity.GetPartsItem().GetDesignSymbolRatioByViewScaleW();
                        }
                    }
                    // H is filled independently of W, so a caller that set only one of them keeps
                    // its value.
                    if (generatePartsArg.SymbolRatioByViewScaleH == null)
                    {
                        symbolPartsItem = fEntity.GetDesignSymbolPartsItem();
                        if (symbolPartsItem != null)
                        {
                            generatePartsArg.SymbolRatioByViewScaleH = symbolPartsItem.GetDesignSymbolRatioByViewScaleH();
                        }
                        else
                        {
                            generatePartsArg.SymbolRatioByViewScaleH = fEntity.GetPartsItem().GetDesignSymbolRatioByViewScaleH();
                        }
                    }

                    // The filled ratios still pass through the edited-key rule, so negative edited
                    // fields fall back to the backup values.
                    ChangeParts_SetSymbolRatioByViewScale(iUseSymbolRatioByViewScale,
                        generatePartsArg.SymbolRatioByViewScaleW, generatePartsArg.SymbolRatioByViewScaleH,
                        backupInfo, changePartsArg.EditCheckDataKeys);
                }
                else
                {
                    //  部品登録時オプションで設定値から計算しなおす場合は、片倍率・倍率設定(横)値を初期化(保存されているのは、部品変更前の情報なので）
                    if (generatePartsArg.SymbolRatioByViewScaleW == null)
                    {
                        // In the non-axis path the single design ratio is stored in the W field of
                        // generatePartsArg, and the two-argument overload reads it from there.
                        symbolPartsItem = fEntity.GetDesignSymbolPartsItem();
                        if (symbolPartsItem != null)
                        {
                            generatePartsArg.SymbolRatioByViewScaleW = symbolPartsItem.GetDesignSymbolRatioByViewScale();
                        }
                        else
                        {
                            generatePartsArg.SymbolRatioByViewScaleW = fEntity.GetPartsItem().GetDesignSymbolRatioByViewScale();
                        }
                    }

                    var symbolRatioByViewScale = generatePartsArg.SymbolRatioByViewScaleW;
                    ChangeParts_SetSymbolRatioByViewScale(iUseSymbolRatioByViewScale, symbolRatioByViewScale,
                        backupInfo, changePartsArg.EditCheckDataKeys);
                }
            }
            // Per-viewport single scales are cleared in both paths, after the entity-level scales
            // have been set.
            fEntity.ClearSingleScalesEachViewport();
            GC.KeepAlive(this);
        }

        /// <summary>
        /// 配管・配線で部品替えイベント時の片長を取得する
        /// </summary>
        private void ChangeParts_UpdateSingleLengthForDesignSymbol(FacilityEntity fEntity)
        {
            //  ハンド弁・セル箱・チャンバ以外は延長する端点のみを対象とする
            bool isExtendOnly = typeof(Valve).IsInstanceOfType(fEntity) == false &&
                typeof(Cell).IsInstanceOfType(fEntity) == false &&
                typeof(Chamber).IsInstanceOfType(fEntity) == false;

            Point basePoint, vPoint;
            // The current viewport may be null. In that case the bounding-box crossing step is
            // skipped and the item's own point is used for the length.
            Drawing.Viewport viewport = database.CurrentViewport;
            GC.KeepAlive(this);

            // The loop runs over a clone because UpdateChainedItem changes the entity's chained
            // items while they are being visited.
            var chainedItems = fEntity.ChainedItems.Clone();
            bool isUpdatedLenth = false;
            foreach (var chainedItem in chainedItems.Values)
            {
                // Valves, cells and chambers update every chained end; any other entity updates
                // only ends where IsExtend() holds.
                if (isExtendOnly == false || chainedItem.IsExtend())
                {
                    var newChainedItem = chainedItem.Clone();
                    //探索時のベースポイントを仮想端点と同一にして、ベースポイントから仮想端点までの長さを求める
                    if (viewport != null)
                    {
                        // The base point is moved to where the item's line crosses the entity's XY
                        // bounding box. It is then projected back onto the original chained line,
                        // so the length is measured from that projected point.
                        vPoint = fEntity.GetCrossPointByXYBoundingBox(viewport,
                            chainedItem.Point, chainedItem.Vector);
                        newChainedItem.Point = vPoint;
                        basePoint = chainedItem.Project(newChainedItem.Point);
                        newChainedItem.Point = basePoint;
                    }
                    // The previous single length is passed in along with the point and direction.
                    // The entity derives the paper length from these.
                    newChainedItem.SingleLength = fEntity.GetPaperSingleLength(viewport,
                        newChainedItem.Point, newChainedItem.Vector, newChainedItem.SingleLength);
                    // Each updated clone replaces its item on the entity; the original collection
                    // entries are not edited in place.
                    fEntity.UpdateChainedItem(newChainedItem);
                    isUpdatedLenth = true;
                }
            }
            // The container is refreshed once, only when at least one end changed, with a
            // one-entity list and the ChainItem work flag.
            if (isUpdatedLenth)
            {
                var container = fEntity.GetContainer();
                if (container != null)
                {
                    var entities = new DbEntities();
                    entities.Add((DbEntity)fEntity);
                    container.ReplacePointContainer(entities, ContainerNode.WorkFlag.ChainItem, true, false, false, true);
                }
            }
            GC.KeepAlive(this);
        }

        /// <summary>
        /// 配管・配線で部品替えイベント時に、使われる部品の情報をデータベースに登録する
        /// </summary>
        /// <param name="partsItem">変わった後の部品</param>
        private void ChangeParts_RegisterPartsCache(PartsItem partsItem)
        {
            // A null parts item is ignored, so callers may pass optional items directly.
            if (partsItem != null)
            {
                // Only parts items that need a revision are cached.
                if (partsItem.IsNeedRevision())
                {
                    var sheets = database.CachePartsSheets;
                    GC.KeepAlive(this);
                    // A sheet is added once per sheet ID and revision pair; if that pair is
                    // already cached, nothing is registered.
                    if (sheets.ContainsSheet(partsItem.SheetID, partsItem.SheetRevisionID) == false)
                    {
                        partsItem.ParentSheet.SetCacheData(true);
                        // The temporary ID joins the full ID and the revision ID with a backslash;
                        // for example, "P1" and "R2" give "P1\R2".
                        string temporaryPartsId = partsItem.FullID + "\\" + partsItem.SheetRevisionID;
                        database.AddPartsItemToTemporary(temporaryPartsId);
                        GC.KeepAlive(this);
                        // The cached sheets are read again after the temporary registration
                        // instead of reusing the collection read before it.
                        var sheets2 = database.CachePartsSheets;
                        GC.KeepAlive(this);
                        sheets2.Add(partsItem.ParentSheet, true);
                    }
                }
                GC.KeepAlive(this);
            }
        }

        /// <summary>
        /// 配管・配線で部品替えイベント時に、使われる部品の情報をデータベースに登録する
        /// </summary>
        /// <param name="generatePartsArg"></param>
        private void ChangeParts_RegisterPartsCache(GeneratePartsArg generatePartsArg)
        {
            {
                // Both the part and its design-symbol part are registered, each only when present.
                PartsItem partsItem = generatePartsArg.PartsItem;
                if (partsItem != null)
                {
                    ChangeParts_RegisterPartsCache(partsItem);
                }
            }
            {
                PartsItem partsItem = generatePartsArg.DesignSymbolPartsItem;
                if (partsItem != null)
                {
                    ChangeParts_RegisterPartsCache(partsItem);
                }
            }
        }

        /// <summary>
        /// 配管・配線で部品替えイベント時に機器被接続配管管番号の連動リンク情報を配管・配線から削除する
        /// </summary>
        /// <param name="mnlLinkList"></param>
        /// <param name="fEntity"></param>
        private void ChangeParts_DeleteLinkFromMachineNumberLinked(
            Dictionary<uint, List<uint>> mnlLinkList, FacilityEntity fEntity)
        {
            // The entity's linked list names the entities that link to it; a null list means there
            // is nothing to detach.
            List<uint> mnlIDs = ((DbEntity)fEntity).GetLinkedList();
            if (mnlIDs == null)
            {
                GC.KeepAlive(this);
                return;
            }

            foreach (uint mnlID in mnlIDs)
            {
                // Linked IDs that do not resolve to a MachineNumberLinked are skipped.
                if (FindEntity(mnlID) is MachineNumberLinked mnlEnt)
                {
                    foreach (LinkageItem item in ((DbEntity)mnlEnt).GetLinkageItems())
                    {
                        // Only the first linkage item pointing at this entity is recorded and
                        // deleted for each MachineNumberLinked, because of the break below.
                        if (item.ID == ((DbEntity)fEntity).ID)
                        {
                            // The map goes from each MachineNumberLinked ID to the entity IDs
                            // taken from it, so several changed entities can collect under one
                            // key. Calling this twice for the same entity appends its ID twice.
                            if (mnlLinkList.ContainsKey(mnlID))
                            {
                                mnlLinkList[mnlID].Add(((DbEntity)fEntity).ID);
                            }
                            else
                            {
                                var t = new List<uint>();
                                t.Add(((DbEntity)fEntity).ID);
                                mnlLinkList.Add(mnlID, t);
                            }
                            ((DbEntity)mnlEnt).DeleteLinkageItem(item.Name);
                            break;
                        }
                    }
                }
            }
            GC.KeepAlive(this);
        }

        /// <summary>
        /// 配管・配線で部品替えイベント時に機器被接続配管管番号を生成する
        /// </summary>
        /// <param name="mnlLinkList"></param>
        private void ChangeParts_CreateMachineNumberLinkeds(
            Dictionary<uint, List<uint>> mnlLinkList)
        {
            // Each recorded MachineNumberLinked is rebuilt from the entity IDs collected for it,
            // which by now should hold the IDs of the changed entities.
            foreach (uint id in mnlLinkList.Keys)
            {
                if (FindEntity(id) is MachineNumberLinked srcMNLEnt)
                {
                    bool isInit = true;
                    string partsCode = null;
                    string partsFullID = null;
                    var entIDs = new List<uint>();
                    foreach (uint entID in mnlLinkList[id])
                    {
                        // IDs that no longer resolve to a FacilityEntity, or whose part has no
                        // parts code enabled, are dropped from the new link.
                        if (FindEntity(entID) is FacilityEntity fent)
                        {
                            if (((PartsEntity)fent).EnablePartsCode)
                            {
                                // The parts code and full ID are taken from the first qualifying
                                // entity only; later entities are linked but do not change them.
                                if (isInit)
                                {
                                    partsCode = ((PartsEntity)fent).PartsCode;
                                    partsFullID = ((PartsEntity)fent).PartsID.FullID;
                                    isInit = false;
                                }
                                entIDs.Add(entID);
                            }
                        }
                    }

                    // No qualifying entity was found, so no new MachineNumberLinked is made. The
                    // source is deleted only if it has no linkage items left.
                    if (isInit)
                    {
                        //紐付くエンティティが削除されていた場合は、機器被接続配管管番号も削除
                        if (((DbEntity)srcMNLEnt).CountLinkageItem() == 0)
                        {
                            ((DbEntity)srcMNLEnt).Delete();
                        }
                    }
                    else
                    {
                        // A new MachineNumberLinked is created from the source one. Its position
                        // depends on whether the source still has other links.
                        if (CreateEntity(srcMNLEnt) is MachineNumberLinked dstMNLEnt)
                        {
                            // If the source has no links left, it is emptied into the new entity
                            // and deleted. Otherwise the source stays, and the new one is placed
                            // centered on top in the source's viewport.
                            if (((DbEntity)srcMNLEnt).CountLinkageItem() == 0)
                            {
                                //紐付くエンティティが削除されていた場合は、リンク情報を移して元の機器被接続配管管番号を削除
                                dstMNLEnt.TransferLinkedItems(srcMNLEnt);
                                ((DbEntity)srcMNLEnt).Delete();
                            }
                            else
                            {
                                dstMNLEnt.MoveBasePoint(
                                    ((DbEntity)srcMNLEnt).CurrentViewport, MoveBasePointArg.CenterOnTop);
                            }
                            dstMNLEnt.PartsCode = partsCode;
                            dstMNLEnt.PartsFullID = partsFullID;
                            // The new entity is linked to every qualifying entity ID collected
                            // above, in the order of the list.
                            dstMNLEnt.LinkParts(new EntityKeys(entIDs));
                        }
                    }
                }
            }
            GC.KeepAlive(this);
        }

        /// <summary>
        /// 配管・配線で部品替えイベント時に機器被接続配管管番号のリンク番号を置き換える
        /// </summary>
        /// <param name="mnlLinkList"></param>
        /// <param name="oldID"></param>
        /// <param name="newID"></param>
        private void ChangeParts_ReplaceIDFromMachineNumberLinked(
            Dictionary<uint, List<uint>> mnlLinkList, uint oldID, uint newID)
        {
            // A null map is allowed and leaves nothing to replace.
            if (mnlLinkList != null)
            {
                foreach (uint id in mnlLinkList.Keys)
                {
                    // Only the first occurrence of the old ID in each list is replaced; lists
                    // without it stay unchanged.
                    int index = mnlLinkList[id].IndexOf(oldID);
                    if (index >= 0)
                    {
                        mnlLinkList[id][index] = newID;
                    }
                }
            }
            GC.KeepAlive(this);
        }

        /// <summary>
        /// 配管・配線で部品替えイベント時に電力配線・ケーブルの接続部連動情報を取得する
        /// <para>
        /// Every end of an electric wire linked to the entity (its start or end point linkage item
        /// pointing at it) is kept with the wire, the end, its point and the item, for
        /// ChangeParts_SetElConnects to link again once the part is changed.
        /// </para>
        /// </summary>
        protected List<ElConnectData> ChangeParts_GetElConnects(FacilityEntity fent)
        {
            // A null linked list gives an empty result rather than null, so the caller can always
            // pass the result to ChangeParts_SetElConnects.
            var result = new List<ElConnectData>();
            List<uint> linkeds = ((DbEntity)fent).GetLinkedList();
            if (linkeds == null)
            {
                GC.KeepAlive(this);
                return result;
            }
            foreach (uint linkedID in linkeds)
            {
                ElectricWire wire = FindEntity(linkedID) as ElectricWire;
                if (wire == null)
                {
                    continue;
                }
                // Both ends of each wire are checked, so a wire with both ends on this entity
                // yields two entries.
                foreach (bool start in new bool[] { true, false })
                {
                    string linkageName = start ? ElectricWire.WireStartPointLinkageName : ElectricWire.WireEndPointLinkageName;
                    LinkageItem item = ((DbEntity)wire).GetLinkageItem(linkageName);
                    if (item == null || item.ID != ((DbEntity)fent).ID)
                    {
                        continue;
                    }
                    ElConnectData data = new ElConnectData();
                    data.Wire = wire;
                    data.Start = start;
                    // The end's current point is saved so that the nearest port on the new symbol
                    // can be found later, and the wire end can be adjusted to it.
                    data.Point = start ? wire.StartPoint : wire.EndPoint;
                    data.Name = item.Name;
                    data.Parameter1 = item.Parameter1;
                    data.Parameter2 = item.Parameter2;
                    result.Add(data);
                }
            }
            GC.KeepAlive(this);
            return result;
        }

        /// <summary>
        /// 配管・配線で部品替えイベント時に電力配線・ケーブルの接続部連動情報を更新する
        /// </summary>
        /// <param name="elConnectList"></param>
        /// <param name="fent"></param>
        private void ChangeParts_SetElConnects(
            List<ElConnectData> elConnectList, FacilityEntity fent)
        {
            // A null list does nothing. An empty list still removes the wires' links to the entity
            // before returning.
            if (elConnectList != null)
            {
                // Every linked wire first loses all its linkage items pointing at the entity, so
                // links are rebuilt only from the saved list.
                List<uint> linkeds = ((DbEntity)fent).GetLinkedList();
                if (linkeds != null)
                {
                    foreach (uint linkedID in linkeds)
                    {
                        if (FindEntity(linkedID) is ElectricWire wEnt)
                        {
                            ((DbEntity)wEnt).DeleteLinkageItems(((DbEntity)fent).ID);
                        }
                    }
                }

                //電力配線ケーブル以外の配管機器パーツなら終了
                if (elConnectList.Count == 0)
                {
                    GC.KeepAlive(this);
                    return;
                }

                var viewport = database.CurrentViewport;
                GC.KeepAlive(this);
                // The entity's electric design-symbol primitives for the current viewport supply
                // the candidate connecting ports.
                var settings = fent.GetPrimitivesElectricDesignSymbol(viewport, false);

                foreach (ElConnectData el in elConnectList)
                {
                    // Ends that were linked to the base point are linked again with their saved
                    // name and parameters, without searching for a port.
                    if (el.Parameter1 == "BasePoint(DesignSymbolConnectingPortElectric)")
                    {
                        el.Wire.AddLinkageItem(el.Name, (DbEntity)fent, el.Parameter1, el.Parameter2);
                        continue;
                    }

                    string selectDsKey = null;
                    // Starting at positive infinity makes the first port found always win the
                    // first comparison.
                    double minDist = double.PositiveInfinity;

                    foreach (string dsKey in settings.Keys)
                    {
                        // Only keys that contain "DesignSymbolConnectingPortElectric" and hold a
                        // point primitive are candidates.
                        if (dsKey.IndexOf("DesignSymbolConnectingPortElectric") == -1)
                        {
                            continue;
                        }
                        if (settings[dsKey] is Primitives.Point dsPoint)
                        {
                            double dist = el.Point.DistanceXY(dsPoint.Location);
                            // The nearest port by XY distance is chosen; with strict less-than, a
                            // tie keeps the earlier key. For example, ports at distances 3 and 5
                            // from the saved end give the one at 3.
                            if (dist < minDist)
                            {
                                selectDsKey = dsKey;
                                minDist = dist;
                            }
                        }
                    }

                    // When the new symbol has no connecting port, this end stays without a link to
                    // the entity.
                    if (selectDsKey != null)
                    {
                        el.Wire.AddSymbolLinkageItemNoRevision(el.Start, (DbEntity)fent, selectDsKey);
                        // The wire end is adjusted against the saved old point after it is linked
                        // to the chosen port.
                        el.Wire.AdjustPointBySymbolReplaced(el.Start, el.Point);
                    }
                }
            }
            GC.KeepAlive(this);
        }

        /// <summary>
        /// 配管・配線で部品替えイベント時に配管ルート情報注釈の連動リンクを取得・削除する
        /// </summary>
        /// <param name="dataList"></param>
        /// <param name="fent"></param>
        protected void ChangeParts_RemoveRouteInfomationTextLink(
            List<RouteInfomationTextLinkData> dataList, FacilityEntity fent)
        {
            // Nothing is collected for external entities or when no list is given. Otherwise the
            // list is cleared first, so earlier contents are discarded.
            if (dataList != null && ((DbEntity)fent).IsExternal == false)
            {
                dataList.Clear();
                List<uint> linkeds = ((DbEntity)fent).GetLinkedList();
                if (linkeds == null)
                {
                    GC.KeepAlive(this);
                    return;
                }

                foreach (uint linkedID in linkeds)
                {
                    if (FindEntity(linkedID) is RouteInfomationText rtEnt)
                    {
                        foreach (LinkageItem item in ((DbEntity)rtEnt).GetLinkageItems())
                        {
                            // Every matching item on a route text is collected, not only the
                            // first, and each one is deleted from the text after it is saved.
                            if (item.ID == ((DbEntity)fent).ID)
                            {
                                var data = new RouteInfomationTextLinkData();
                                data.RouteTextEnt = rtEnt;
                                // A new LinkageItem is built from the item before the item is
                                // deleted, so the saved name and parameters are kept.
                                data.LinkageItem = new LinkageItem(item);
                                dataList.Add(data);
                                ((DbEntity)rtEnt).DeleteLinkageItem(item.Name);
                            }
                        }
                    }
                }
            }
            GC.KeepAlive(this);
        }

        /// <summary>
        /// 配管・配線で部品替えイベント時に配管ルート情報注釈の連動リンクを更新する
        /// </summary>
        /// <param name="dataList"></param>
        /// <param name="fent"></param>
        protected void ChangeParts_SetRouteInfomationTextLink(
            List<RouteInfomationTextLinkData> dataList, FacilityEntity fent)
        {
            // Links are restored only for non-external entities with saved data, mirroring the
            // conditions of the remove step.
            if (dataList != null && dataList.Count != 0 && ((DbEntity)fent).IsExternal == false)
            {
                foreach (RouteInfomationTextLinkData data in dataList)
                {
                    LinkageItem item = data.LinkageItem;
                    uint oldTargetID = item.ID;
                    // Before the saved linkage is added back for the changed entity, the text's
                    // references to the old target ID are replaced with the entity's current ID.
                    data.RouteTextEnt.ReplaceLinkID(oldTargetID, ((DbEntity)fent).ID, true);
                    ((DbEntity)data.RouteTextEnt).AddLinkageItem(
                        item.Name, (DbEntity)fent, item.Parameter1, item.Parameter2);
                }
            }
            GC.KeepAlive(this);
        }

        /// <summary>
        /// 配管・配線で部品替えイベント時に専用解体点検口の連動リンクを取得・削除する
        /// </summary>
        /// <param name="dataList"></param>
        /// <param name="fent"></param>
        private void ChangeParts_RemoveAccessDoorLink(
            List<AccessDoorLinkData> dataList, FacilityEntity fent)
        {
            // External entities and a null list are skipped; otherwise the list is cleared before
            // it is filled again.
            if (dataList != null && ((DbEntity)fent).IsExternal == false)
            {
                dataList.Clear();
                List<uint> linkeds = ((DbEntity)fent).GetLinkedList();
                if (linkeds == null)
                {
                    GC.KeepAlive(this);
                    return;
                }

                foreach (uint linkedID in linkeds)
                {
                    // Only Machine entities for which IsArchitecture() holds are treated as access
                    // doors; other linked entities are ignored.
                    if (FindEntity(linkedID) is Machine machine && machine.IsArchitecture())
                    {
                        foreach (LinkageItem item in ((DbEntity)machine).GetLinkageItems())
                        {
                            if (item.ID == ((DbEntity)fent).ID)
                            {
                                var data = new AccessDoorLinkData();
                                data.AccessDoorEnt = machine;
                                // Each matching linkage item is copied before it is deleted from
                                // the machine, so the saved data outlives the deletion.
                                data.LinkageItem = new LinkageItem(item);
                                dataList.Add(data);
                                ((DbEntity)machine).DeleteLinkageItem(item.Name);
                            }
                        }
                    }
                }
            }
            GC.KeepAlive(this);
        }
    }
}
