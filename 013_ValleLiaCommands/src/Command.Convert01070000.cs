/*
 * Brings entities of drawings saved by older versions up to the current form in three flows:
 * opening a drawing (ForDatabaseConvert), selective copy (ForCompositeDrawing) and library paste
 * (ForLibraryPaste). The Before2016 and Before2017 dispatchers compare the file's version number
 * against ascending thresholds and run each step only when the file is older than that threshold.
 * The open flow usually gathers its targets from the whole drawing with FindEntities, while the
 * copy and paste flows mostly work only on the newly added entities passed in. Steps that change
 * an entity usually call Backup(true) on it first, and several steps append lines to a
 * convertMessage string shared by ref. Most methods end with GC.KeepAlive(this), which keeps the
 * command object reachable until the work is done.
 */
using ValleLia.Databases;
using ValleLia.Entities;
using ValleLia.Entities.Architecture;
using ValleLia.Entities.Drawing;
using ValleLia.Entities.Facility;
using ValleLia.Entities.FacilityItems;
using ValleLia.Entities.General;
using ValleLia.Math;
using ValleLia.Tools;
using System;
using System.Collections.Generic;
using static ValleLia.Application;

namespace ValleLia.Commands
{
    /// <summary>
    /// Commandの抽象クラス
    /// </summary>
    public abstract partial class Command
    {
        /// <summary>
        /// リンク先または引出し線が図面上に存在しない回線番号テキストを削除する
        /// </summary>
        /// <param name="entities">図面上のエンティティ</param>
        /// <returns>削除した件数</returns>
        private int RemoveErrorRouteInfomationText(DbEntities entities)
        {
            // A text survives only if its LinkID target still exists, or, when LinkID is 0, if at
            // least one of its lead line IDs still exists. A text with LinkID 0 and a null or
            // empty lead line list is always removed. Example: LinkID 0 and LeadLineEntIDs {5, 7},
            // with only 7 in the drawing, so the text is kept.
            RouteInfomationText routeInfomationText = null;
            // Doomed texts are gathered in a separate set so that entities is not changed while it
            // is being enumerated.
            DbEntities removeEntities = new DbEntities();
            foreach (var item in entities.Values)
            {
                routeInfomationText = item as RouteInfomationText;
                if (routeInfomationText != null)
                {
                    //呼出し線付き
                    if (routeInfomationText.LinkID != 0)
                    {
                        // When LinkID is non-zero, only that one ID is checked; the lead line IDs
                        // are not consulted.
                        if (entities.Contains(routeInfomationText.LinkID) == false)
                        {
                            removeEntities.Add(routeInfomationText);
                        }
                    }
                    //引出し線
                    else if (routeInfomationText.LeadLineEntIDs != null && 0 < routeInfomationText.LeadLineEntIDs.Count)
                    {
                        bool hasLeadLine = false;
                        foreach (var leadLineEntID in routeInfomationText.LeadLineEntIDs)
                        {
                            if (entities.Contains(leadLineEntID)) //１つでも線がある場合は残す
                            {
                                hasLeadLine = true;
                                break;
                            }
                        }
                        if (hasLeadLine == false)
                        {
                            removeEntities.Add(routeInfomationText);
                        }
                    }
                    else
                    {
                        removeEntities.Add(routeInfomationText);
                    }
                }
            }
            // DeleteEntities is called only when there is something to delete.
            if (0 < removeEntities.Count)
            {
                DeleteEntities(removeEntities);
            }

            // The return value is the number of texts handed to DeleteEntities, and 0 when every
            // text was kept.
            int retVal = removeEntities.Count;
            GC.KeepAlive(this);
            return retVal;
        }


        /// <summary>
        /// グラフのテキスト余白をセル余白に変換します。
        /// </summary>
        /// <param name="entities"></param>
        private void ConvertChartTextMarginToCellMargin01070000(DbEntities entities)
        {
            // Only Chart entities are converted; everything else in the set is skipped.
            foreach (var item in entities)
            {
                var graph = item as Chart;
                if (graph != null)
                {
                    graph.ConvertTextMarginToCellMargin();
                }
            }
            GC.KeepAlive(this);
        }


        /// <summary>
        /// ステンレス配管の径種別を変更する
        /// </summary>
        private void ConvertSusDiameterType01070000()
        {
            // Nothing is written when the drawing has no document settings entity.
            ValleLia.Entities.Drawing.DocumentSettings docSettingsEntity = GetDocumentSettingsEntity();
            if (docSettingsEntity != null)
            {
                // 図面固有情報を取得する
                SettingsProvider documentSettings = docSettingsEntity.Settings;
                // Both keys are overwritten whatever the drawing held before, and the changed
                // settings are then assigned back through the Settings property.
                documentSettings.SetValue("StaticSettings.Facility.SusPartsChangeType", "Nominal");
                documentSettings.SetValue("StaticSettings.Facility.SusDifferentConnectionType", "Outer");
                // 図面固有情報を設定する
                docSettingsEntity.Settings = documentSettings;
            }
            GC.KeepAlive(this);
        }

        /// <summary>
        /// 図面上のセルリストを変換する
        /// </summary>
        private void ConvertDrawing02000002ForDatabaseConvert()
        {
            // The open flow searches the whole drawing for CellList entities, while the copy and
            // paste variants below pass only the new entities.
            ConvertCellList02000002(FindEntities(typeof(ValleLia.Entities.General.CellList)));
            GC.KeepAlive(this);
        }
        private void ConvertDrawing02000002ForCompositeDrawing(DbEntities newEntities)
        {
            ConvertCellList02000002(newEntities);
        }

        /// <summary>
        /// ライブラリ貼り付け
        /// </summary>
        /// <param name="newEntities"></param>
        private void ConvertDrawing02000002ForLibraryPaste(DbEntities newEntities)
        {
            ConvertCellList02000002(newEntities);
        }

        /// <summary>
        /// セルリストを変換する
        /// </summary>
        /// <param name="entities">図面上のエンティティ</param>
        private void ConvertCellList02000002(DbEntities entities)
        {
            foreach (var item in entities)
            {
                var cellList = item as CellList;
                if (cellList != null)
                {
                    cellList.Convert02000002();
                }
            }
            GC.KeepAlive(this);
        }

        /// <summary>
        /// 古いバージョンで保存された図面ファイルのコンバート処理をおこないます
        /// </summary>
        /// <param name="version">図面ファイルのバージョン</param>
        private void ConvertDrawingBefore2016ForDatabaseConvert(uint version, ref string convertMessage)
        {
            // The thresholds are tested independently and in ascending order. Version 0x01070000
            // runs both steps, and 0x02050000 runs only the 03000000 step.
            if (version < 0x02010000)
            {
                ConvertDrawing02010000ForDatabaseConvert(ref convertMessage);
            }

            if (version < 0x03000000)
            {
                ConvertDrawing03000000ForDatabaseConvert();
            }
        }

        /// <summary>
        /// 選択複写
        /// </summary>
        /// <param name="version"></param>
        /// <param name="newEntities"></param>
        private void ConvertDrawingBefore2016ForCompositeDrawing(uint version, DbEntities newEntities, ref string convertMessage)
        {
            // Runs the same four 02010000 steps as ConvertDrawing02010000ForCompositeDrawing. This
            // flow also assigns GUIDs and converts cell lists for older sources.
            if (version < 0x02010000)
            {
                ConvertMDJoint02010000(newEntities);
                ConvertAirVolume02010000(newEntities);
                ConvertText02010000(newEntities);
                ConvertJointChainedItem02010000(newEntities, ref convertMessage);
            }
            if (version < 0x03000000)
            {
                // GUIDs are assigned before the air volume step. The library paste flow has no
                // GUID step.
                ConvertGUID03000000(newEntities);
                ConvertAirVolume03000000(newEntities);
            }

            // The 0x03000100 cell list step exists in the copy and paste dispatchers but not in
            // the open dispatcher above.
            if (version < 0x03000100)
            {
                ConvertCellList03000100(newEntities);
            }
        }

        /// <summary>
        /// ライブラリ貼り付け
        /// </summary>
        /// <param name="version"></param>
        /// <param name="newEntities"></param>
        private void ConvertDrawingBefore2016ForLibraryPaste(uint version, DbEntities newEntities, ref string convertMessage)
        {
            if (version < 0x02010000)
            {
                ConvertMDJoint02010000(newEntities);
                ConvertAirVolume02010000(newEntities);
                ConvertText02010000(newEntities);
                ConvertJointChainedItem02010000(newEntities, ref convertMessage);
            }
            if (version < 0x03000000)
            {
                ConvertAirVolume03000000(newEntities);
            }
            if (version < 0x03000100)
            {
                ConvertCellList03000100(newEntities);
            }
        }

        /// <summary>
        /// 図面上の継手・風量・文字を変換します。
        /// </summary>
        private void ConvertDrawing02010000ForDatabaseConvert(ref string convertMessage)
        {
            // Joints are looked up twice because ConvertMDJoint02010000 filters them by sheet ID
            // and ConvertJointChainedItem02010000 filters them by full folder or item ID.
            ConvertMDJoint02010000(FindEntities(typeof(Joint)));
            ConvertAirVolume02010000(FindEntities(typeof(AirVolume)));
            ConvertText02010000(FindEntities(typeof(Text)));
            ConvertJointChainedItem02010000(FindEntities(typeof(Joint)), ref convertMessage);
            GC.KeepAlive(this);
        }
        private void ConvertDrawing02010000ForCompositeDrawing(DbEntities newEntities, ref string convertMessage)
        {
            ConvertMDJoint02010000(newEntities);
            ConvertAirVolume02010000(newEntities);
            ConvertText02010000(newEntities);
            ConvertJointChainedItem02010000(newEntities, ref convertMessage);
        }

        private void ConvertDrawing02010000ForLibraryPaste(DbEntities newEntities, ref string convertMessage)
        {
            ConvertMDJoint02010000(newEntities);
            ConvertAirVolume02010000(newEntities);
            ConvertText02010000(newEntities);
            ConvertJointChainedItem02010000(newEntities, ref convertMessage);
        }

        /// <summary>
        /// シート2-01-01-01-015の部品のうち、フォルダ105・109はチェーンの向きを更新し、
        /// フォルダ137は-90度回転させます。
        /// </summary>
        /// <param name="entities"></param>
        private void ConvertMDJoint02010000(DbEntities entities)
        {
            // The sheet is compared after its language prefix is stripped, so prefixed variants of
            // the sheet also match. Folders 105 and 109 get their chain vector updated, and folder
            // 137 gets rotated.
            string sheetID = "2-01-01-01-015";
            string topFolderID = "105";
            string middleFolderID = "109";
            string lowerFolderID = "137";
            foreach (DbEntity item in entities)
            {
                var fe = item as FacilityEntity;
                if (fe == null)
                {
                    continue;
                }
                if (PartsID.RemoveSheetIDLanguagePrifix(fe.PartsID.SheetID) != sheetID)
                {
                    continue;
                }
                // After the chain vector changes, the owning container, if any, refreshes its
                // notch from that entity.
                if (fe.PartsID.FolderID == topFolderID || fe.PartsID.FolderID == middleFolderID)
                {
                    fe.Backup(true);
                    fe.UpdateChainedItem_Vector();
                    Container container = fe.GetContainer();
                    if (container != null)
                    {
                        container.UpdateNotchByChainVector(fe);
                    }
                }
                else if (fe.PartsID.FolderID == lowerFolderID)
                {
                    // A folder 137 part is rotated only when it has no container node, when its
                    // main node ID is 0, or when it is itself the main node. Any other member node
                    // is skipped.
                    ContainerNode cNode = fe.GetContainerNode();
                    if (cNode != null
                        && cNode.GetMainNode().ID != 0
                        && cNode.GetMainNode().ID != cNode.ID)
                    {
                        continue;
                    }

                    // The rotation is -90 degrees about the part's own Vector and is applied
                    // around its BasePoint, so the part turns in place without moving.
                    var rMatrix = Matrix.RotationV(fe.Vector, -90);
                    fe.Backup(true);
                    RotateArg rArg = new RotateArg();
                    rArg.RotateMatrix = rMatrix;
                    var p = fe.BasePoint;
                    rArg.BasePoint = p;
                    fe.Rotate(rArg);
                }
            }
            GC.KeepAlive(this);
        }

        /// <summary>
        /// 設計シンボルではない風量のチェーン項目1・2の単線長を2.5にする
        /// </summary>
        /// <param name="entities"></param>
        private void ConvertAirVolume02010000(DbEntities entities)
        {
            foreach (DbEntity item in entities)
            {
                var air = item as AirVolume;
                // Design symbol air volumes and air volumes with no chained items are left alone.
                if (air != null && air.IsDesignSymbol() == false && air.ChainedItems != null && air.ChainedItems.Count != 0)
                {
                    air.Backup(true);
                    // Only chained items 1 and 2 are changed, because the loop stops before 3.
                    // Item 0 and items above 2 keep their length, and missing items are skipped.
                    // Backup still runs once per air volume even if neither item exists.
                    for (int index = 1; index < 3; index++)
                    {
                        var item2 = air.get_ChainedItem((short)index);
                        if (item2 != null)
                        {
                            item2.SingleLength = 2.5;
                            air.UpdateChainedItem(item2);
                        }
                    }
                }
            }
            GC.KeepAlive(this);
        }

        /// <summary>
        /// 文字の基準位置揃えを変換する
        /// </summary>
        /// <param name="entities"></param>
        private void ConvertText02010000(DbEntities entities)
        {
            foreach (DbEntity item in entities)
            {
                var txt = item as Text;
                if (txt == null)
                {
                    continue;
                }
                // The alignment conversion itself is done by Text.
                txt.UpconvertBaseAlignmentTo2016();
            }
            GC.KeepAlive(this);
        }

        /// <summary>
        /// 対象の継手のチェーンを更新し、所属するコンテナを再作成する。
        /// 変換した継手があればメッセージに追加する。
        /// </summary>
        /// <param name="entities"></param>
        private void ConvertJointChainedItem02010000(DbEntities entities, ref string convertMessage)
        {
            // targetEnts collects every joint that was changed. singleBarEnts and cCTEnts only
            // decide which message lines are added.
            DbEntities targetEnts = new DbEntities();
            DbEntities singleBarEnts;
            DbEntities cCTEnts;

            singleBarEnts = new DbEntities();
            cCTEnts = new DbEntities();
            foreach (var item in entities)
            {
                var j = item as Joint;
                if (j == null) continue;
                string sheetFolderFullID = j.PartsID.FolderFullID_Original;
                // The first test matches whole folders in two sheets by FolderFullID_Original. A
                // joint that matches there continues and is never tested against the single item
                // ID below.
                if (sheetFolderFullID == "GUID\\2-01-01-04-508\\104"
                    || sheetFolderFullID == "GUID\\2-01-01-16-003\\108"
                    )
                {
                    j.SetSingleLength();
                    singleBarEnts.Add(j);
                    targetEnts.Add(j);
                    continue;
                }
                string kCTUR = "GUID\\2-01-01-11-003\\139\\16×16×13";
                // This test matches one specific item by FullID_Original, not a whole folder.
                if (j.PartsID.FullID_Original == kCTUR)
                {
                    ((FacilityEntity)j).UpdateChainedItem_Point();
                    cCTEnts.Add(j);
                    targetEnts.Add(j);
                    continue;
                }
            }
            if (targetEnts.Count > 0)
            {
                // The changed joints are grouped by the main node ID of their container. Each
                // container found by FindEntity rebuilds its group with the ChainUpdate flag, and
                // keys that do not resolve to a Container are skipped.
                Dictionary<uint, DbEntities> containerEntities = Container.GetContainerEntities(targetEnts);
                foreach (var mainNodeID in containerEntities.Keys)
                {
                    Container con = FindEntity(mainNodeID) as Container;
                    if (con != null)
                    {
                        con.ReplaceContainer(containerEntities[mainNodeID], ContainerNode.WorkFlag.ChainUpdate, false);
                    }
                }
            }
            // Each kind adds one message line regardless of how many joints matched, and a "\n" is
            // put in front only if the message is already non-empty. Example: an empty message
            // with both kinds present gives two lines joined by one "\n".
            if (singleBarEnts != null && singleBarEnts.Count > 0)
            {
                if (!string.IsNullOrEmpty(convertMessage)) convertMessage += "\n";
                convertMessage += "・単線の絵を追加した径違いソケット";
            }
            if (cCTEnts != null && cCTEnts.Count > 0)
            {
                if (!string.IsNullOrEmpty(convertMessage)) convertMessage += "\n";
                convertMessage += "・ブッシュロックII継手のコネクターチーズ KCT16×13×16J";
            }
            GC.KeepAlive(this);
        }

        /// <summary>
        /// 図面上の風量を変換します
        /// </summary>
        private void ConvertDrawing03000000ForDatabaseConvert()
        {
            ConvertAirVolume03000000(FindEntities(typeof(AirVolume)));

            GC.KeepAlive(this);
        }

        /// <summary>
        /// 選択複写
        /// </summary>
        /// <param name="newEntities"></param>
        private void ConvertDrawing03000000ForCompositeDrawing(DbEntities newEntities)
        {
            ConvertGUID03000000(newEntities);
            ConvertAirVolume03000000(newEntities);
        }

        /// <summary>
        /// ライブラリ貼り付け
        /// </summary>
        /// <param name="newEntities"></param>
        private void ConvertDrawing03000000ForLibraryPaste(DbEntities newEntities)
        {
            ConvertAirVolume03000000(newEntities);
        }

        /// <summary>
        /// エンティティにGUIDを付けます
        /// </summary>
        /// <param name="entities"></param>
        private void ConvertGUID03000000(DbEntities entities)
        {
            // Only entities with EnableGUID set, that are not deleted and whose GUID is null or
            // empty get a new one. Existing GUIDs are kept, so a second run changes nothing for
            // them.
            Entity en;
            foreach (var item in entities)
            {
                en = item as Entity;
                if (en != null && en.EnableGUID && en.IsStatusDelete == false)
                {
                    if (string.IsNullOrEmpty(en.GUID))
                    {
                        en.Backup(true);

                        string guid = null;
                        // UuidToGuid returns the formatted value through ref. When it reports
                        // failure, GUID is set to an empty string, so the entity still qualifies
                        // on a later run.
                        if (StringConvert.UuidToGuid(Guid.NewGuid(), ref guid))
                        {
                            en.GUID = guid;
                        }
                        else
                        {
                            en.GUID = "";
                        }
                    }
                }
            }
            GC.KeepAlive(this);
        }

        /// <summary>
        /// 風量を含むコンテナの設計シンボルを変換します。
        /// </summary>
        /// <param name="entities"></param>
        private void ConvertAirVolume03000000(DbEntities entities)
        {
            // Entities are grouped by the main node ID of their container, and each container
            // found converts the design symbols of its own group only.
            var containers = Container.GetContainerEntities(entities);
            foreach (var lastPrevShowMainNodeID in containers.Keys)
            {
                Container con = FindEntity(lastPrevShowMainNodeID) as Container;
                if (con != null)
                {
                    con.AirVolumeDesignSymbolConvertContainer(containers[lastPrevShowMainNodeID]);
                }
            }
            GC.KeepAlive(this);
        }

        private void ConvertDrawing03000006ForDatabaseConvert()
        {
        }

        /// <summary>
        /// 部品サブセットを変換する
        /// </summary>
        /// <param name="entities"></param>
        private void ConvertPartsSubSet03000006(DbEntities entities)
        {
            // Subset conversion is delegated to PartsSubSet.EntityConvert3; other entity types are
            // ignored.
            foreach (var item in entities)
            {
                var partsSubset = item as PartsSubSet;
                if (partsSubset != null)
                {
                    partsSubset.EntityConvert3();
                }
            }
            GC.KeepAlive(this);
        }

        private void ConvertDrawing03000100ForDatabaseConvert()
        {
        }

        /// <summary>
        /// 選択複写
        /// </summary>
        /// <param name="newEntities"></param>
        private void ConvertDrawing03000100ForCompositeDrawing(DbEntities newEntities)
        {
            ConvertCellList03000100(newEntities);
        }

        /// <summary>
        /// ライブラリ貼り付け
        /// </summary>
        /// <param name="newEntities"></param>
        private void ConvertDrawing03000100ForLibraryPaste(DbEntities newEntities)
        {
            ConvertCellList03000100(newEntities);
        }

        /// <summary>
        /// 部品サブセットを変換する
        /// </summary>
        /// <param name="entities"></param>
        private void ConvertPartsSubSet03000100(DbEntities entities)
        {
            // Subset conversion is delegated to PartsSubSet.EntityConvert03000100; other entity
            // types are ignored.
            foreach (var item in entities)
            {
                var partsSubset = item as PartsSubSet;
                if (partsSubset != null)
                {
                    partsSubset.EntityConvert03000100();
                }
            }
            GC.KeepAlive(this);
        }

        /// <summary>
        /// セルリストを変換する
        /// </summary>
        /// <param name="entities"></param>
        private void ConvertCellList03000100(DbEntities entities)
        {
            // Cell list conversion is delegated to CellList.Convert03000100; other entity types
            // are ignored.
            foreach (var item in entities)
            {
                var cellList = item as CellList;
                if (cellList != null)
                {
                    cellList.Convert03000100();
                }
            }
            GC.KeepAlive(this);
        }

        /// <summary>
        /// 古いバージョンで保存された図面ファイルのコンバート処理をおこないます
        /// </summary>
        private void ConvertDrawingBefore2017ForDatabaseConvert(uint version, DatabaseConvertOpenMode openMode, string language, ref LocalSettingsData defaultData, ref string convertMessage4)
        {
            // The thresholds ascend and are tested independently, so a very old file passes
            // through all four steps in order.
            if (version < 0x03010002)
            {
                ConvertDrawing03010002ForDatabaseConvert(openMode, language, ref defaultData, ref convertMessage4);
            }
            if (version < 0x04000100)
            {
                ConvertDrawing04000100ForDatabaseConvert(openMode);
            }
            if (version < 0x04000105)
            {
                ConvertDrawing04000105ForDatabaseConvert();
            }
            if (version < 0x04000107)
            {
                // The import file type step covers every entity in the drawing and passes null as
                // its second argument.
                var ents = FindEntities();
                ConvertImportFileType04000107(ents, null);
            }
        }

        /// <summary>
        /// 選択複写
        /// </summary>
        private void ConvertDrawingBefore2017ForCompositeDrawing(uint version, DbEntities newEntities, ref string convertMessage4, string language)
        {
            // The copy flow optimizes parts subsets for sources older than 0x04000100 and has no
            // 0x04000107 step.
            if (version < 0x03010002)
            {
                ConvertDrawing03010002ForCompositeDrawing(newEntities, ref convertMessage4, language);
            }
            if (version < 0x04000100)
            {
                PartsSubSetOptimize(newEntities);
            }
            if (version < 0x04000105)
            {
                ConvertPartsSubSet04000105(newEntities);
            }
        }

        /// <summary>
        /// ライブラリ貼り付け
        /// </summary>
        /// <param name="version"></param>
        /// <param name="newEntities"></param>
        private void ConvertDrawingBefore2017ForLibraryPaste(uint version, DbEntities newEntities, ref string convertMessage)
        {
            // The paste flow has neither the 0x04000100 step nor the 0x04000107 step.
            if (version < 0x03010002)
            {
                ConvertDrawing03010002ForLibraryPaste(newEntities, ref convertMessage);
            }
            if (version < 0x04000105)
            {
                ConvertPartsSubSet04000105(newEntities);
            }
        }

        /// <summary>
        /// 図面を開く際のコンバート処理をおこないます
        /// </summary>
        private void ConvertDrawing03010002ForDatabaseConvert(DatabaseConvertOpenMode openMode, string language, ref LocalSettingsData defaultData, ref string convertMessage4)
        {
            // Only Open mode runs the parts subset, SUS joint, interference, flexible pipe,
            // subset/purpose and measure margin steps. The route text, layer colour, hidden line,
            // CN custom property, IFC and stand pipe steps run in every open mode.
            if (openMode == DatabaseConvertOpenMode.Open)
            {
                ConvertPartsSubSet03010002(FindEntities(typeof(PartsSubSet)));

                var localSettings = database.Settings;
                GC.KeepAlive(this);
                // The parts cache is cleaned only when the database settings lack the
                // "UnitChartRowHeight" key. The copy and paste flows clean it unconditionally.
                if (localSettings.ContainsKey("UnitChartRowHeight") == false)
                {
                    ConvertSUSRapJointRemoveCachePartsSheets03010002();
                }
                ConvertSUSRapJoint03010002(FindEntities(typeof(Joint)), ref convertMessage4);
                ConvertInterference03010002(FindEntities(typeof(InterferenceExclude)));
                // The electric flexible pipe subset and purpose are added before the subsets and
                // purposes are looked up again and converted below.
                AddElFlexiblePipe03010002();
                // Default data is loaded only when the caller has not supplied it, and it is
                // handed back through ref so the caller can reuse it.
                if (defaultData == null)
                {
                    defaultData = Application.LocalSettingsData.GetDefaultData();
                }

                Dictionary<string, PartsSubSetInfo> partsSubSetInfos;
                partsSubSetInfos = defaultData.PartsSubSetCreateItem.PartsSubSetInfos.Infos;
                ConvertPartsSubset(FindEntities(typeof(PartsSubSet)), partsSubSetInfos);

                Dictionary<string, PurposeInfo> purposeInfos;
                purposeInfos = defaultData.PurposeCreateItem.PurposeInfos.Infos;
                ConvertPurpose(FindEntities(typeof(Purpose)), purposeInfos);

                ConvertMeasureMargin03010002(FindEntities(typeof(Measure)));
            }
            //回線番号テキスト
            ConvertCircuitNumberText03010002(FindEntities(typeof(RouteInfomationText)), ref convertMessage4);

            ConvertNotSearchColor03010002(FindEntities(typeof(Layer)));

            ConvertHiddenLineOf03010002();
            // The custom property step runs only when language is exactly "CN".
            if (language == "CN")
            {
                ConvertCustomProperty03000102CN(FindEntities(typeof(ValleLia.Entities.Drawing.CustomPropertySettings)));
            }
            //IFC情報
            ConvertIfcInformation03010002(FindEntities());
            ConvertRouteInformationTextOnStandPipeMark03010002(FindEntities(typeof(RouteInfomationText)));
            GC.KeepAlive(this);
        }

        /// <summary>
        /// 選択複写
        /// </summary>
        /// <param name="newEntities"></param>
        private void ConvertDrawing03010002ForCompositeDrawing(DbEntities newEntities, ref string convertMessage4, string language)
        {
            ConvertPartsSubSet03010002(newEntities);
            ConvertSUSRapJointRemoveCachePartsSheets03010002();
            ConvertSUSRapJoint03010002(newEntities, ref convertMessage4);
            //回線番号テキスト
            ConvertCircuitNumberText03010002(newEntities, ref convertMessage4);
            ConvertMeasureMargin03010002(newEntities);
            if (language == "CN")
            {
                // Unlike the other steps in this flow, this one searches the whole drawing rather
                // than only newEntities.
                ConvertCustomProperty03000102CN(FindEntities(typeof(ValleLia.Entities.Drawing.CustomPropertySettings)));
            }
            //IFC情報
            ConvertIfcInformation03010002(newEntities);
            ConvertRouteInformationTextOnStandPipeMark03010002(newEntities);
        }

        /// <summary>
        /// ライブラリ貼り付け
        /// </summary>
        /// <param name="newEntities"></param>
        private void ConvertDrawing03010002ForLibraryPaste(DbEntities newEntities, ref string convertMessage)
        {
            ConvertPartsSubSet03010002(newEntities);
            ConvertSUSRapJointRemoveCachePartsSheets03010002();

            ConvertSUSRapJoint03010002(newEntities, ref convertMessage);
            //回線番号テキスト
            ConvertCircuitNumberText03010002(newEntities, ref convertMessage);
            ConvertMeasureMargin03010002(newEntities);
            //IFC情報
            ConvertIfcInformation03010002(newEntities);
            ConvertRouteInformationTextOnStandPipeMark03010002(newEntities);
        }

        /// <summary>
        /// 電気可とう管の部品サブセット及び設備種別を追加する処理
        /// </summary>
        private void AddElFlexiblePipe03010002()
        {
            //既存の部品サブセット名との重複チェック用
            List<string> psNames;
            // The existing subset names are gathered so the new subset gets a name that is not
            // already used.
            psNames = new List<string>();
            var partsSubSetEntities = FindEntities(typeof(PartsSubSet));
            foreach (var item in partsSubSetEntities)
            {
                var existingPartsSubSet = item as PartsSubSet;
                if (existingPartsSubSet == null) continue;
                psNames.Add(existingPartsSubSet.Name);
            }
            string nWord;
            int wordIndex;
            nWord = "電気可とう管";
            wordIndex = 2;
            // When the base name is taken, the suffixes "(2)", "(3)" and so on are tried until one
            // is free. Example: if the base name and "(2)" exist, the result is "(3)".
            if (psNames.Contains(nWord))
            {
                do
                {
                    nWord = "電気可とう管" + "(" + (wordIndex++) + ")";
                }
                while (psNames.Contains(nWord));
            }

            //既存の設備種別名との重複チェック用
            List<string> purNames;
            purNames = new List<string>();
            var ePurposes = FindEntities(typeof(Purpose));
            foreach (var item in ePurposes)
            {
                var purpose = item as Purpose;
                if (purpose == null) continue;
                purNames.Add(purpose.Name);
            }
            string pNwrd;
            int pWordIndex;
            pNwrd = "電気可とう管";
            pWordIndex = 2;
            // The purpose name is made unique separately from the subset name, so the two can end
            // up with different suffixes.
            if (purNames.Contains(pNwrd))
            {
                do
                {
                    pNwrd = "電気可とう管" + "(" + (pWordIndex++) + ")";
                }
                while (purNames.Contains(pNwrd));
            }
            //ペン色の既定値
            Int16 defaultPenColor = 90;
            string pTP = "電気";
            PurposeItem pPen = Application.PurposeList[pTP, pTP];
            if (pPen != null)
            {
                defaultPenColor = pPen.PenColor;
            }
            var partsSubSet = (PartsSubSet)CreateEntity(typeof(PartsSubSet));
            // The subset is built from the base name, and Name is then replaced with the unique
            // name chosen above.
            partsSubSet.CreateElectricPartsSubSet("電気可とう管");
            partsSubSet.Name = nWord;

            var newPurpose = (Purpose)CreateEntity(typeof(Purpose));
            newPurpose.Category = "電気";
            newPurpose.PurposeType = "電気";
            newPurpose.Name = pNwrd;

            newPurpose.PenColor = defaultPenColor;
            newPurpose.PenWidth = 9;
            // The new purpose is tied to the new subset through its ID and uses pen width 9.
            newPurpose.SubSetID = partsSubSet.ID;
            GC.KeepAlive(this);
        }

        /// <summary>
        /// 部品サブセットを変換する
        /// </summary>
        /// <param name="entities"></param>
        private void ConvertPartsSubSet03010002(DbEntities entities)
        {
            foreach (var item in entities)
            {
                var partsSubset = item as PartsSubSet;
                if (partsSubset != null)
                {
                    partsSubset.EntityConvert03010002();
                }
            }
            GC.KeepAlive(this);
        }

        /// <summary>
        /// 部品キャッシュのシート2-01-01-06-002のフォルダ120・121を、指定の部品を除いたフォルダで登録し直す
        /// </summary>
        private void ConvertSUSRapJointRemoveCachePartsSheets03010002()
        {
            // Nothing is done when the database has no parts cache.
            var cachePartsSheets = database.CachePartsSheets;
            GC.KeepAlive(this);
            if (cachePartsSheets != null)
            {
                var partsSheets = database.CachePartsSheets;
                GC.KeepAlive(this);
                string[] folderIDs = new string[] { "120", "121" };
                string[] removeItemIDs = new string[] {
                    "20×20", "25×25", "30×32", "40×40", "50×50", "60×65", "75×80"
                };
                // When the sheet is not in the cache, nothing is changed.
                var partsSheet = partsSheets.GetPartsSheet("2-01-01-06-002");
                if (partsSheet == null)
                {
                    GC.KeepAlive(this);
                }
                else
                {
                    foreach (var item in folderIDs)
                    {
                        // A folder missing from the sheet is skipped. For a folder that exists, a
                        // new folder is made from a copy of it and filled only with items whose
                        // IDs are not in removeItemIDs, then added to the sheet.
                        var psf = partsSheet.GetPartsFolder(item);
                        if (psf != null)
                        {
                            var nPartsFolder = new PartsFolder();
                            nPartsFolder.Copy(psf, false);
                            foreach (var item2 in psf.ItemIDs)
                            {
                                var psItem = psf.GetPartsItem(item2);
                                // Items are filtered by exact string match of the item ID against
                                // each entry of removeItemIDs.
                                for (int index = 0; index < removeItemIDs.Length; index++)
                                {
                                    if (item2 == removeItemIDs[index])
                                    {
                                        psItem = null;
                                        break;
                                    }
                                }
                                if (psItem != null)
                                {
                                    nPartsFolder.Add(psItem);
                                }
                            }
                            partsSheet.Add(nPartsFolder);
                        }
                    }
                    GC.KeepAlive(this);
                }
            }
        }
    }
}
