/*
 * Upgrades drawing data saved by older program versions to the current data model, with each step
 * picking entities by type and state and calling Backup(true) before changing them. There are
 * three entry paths. ConvertDrawing07010000ForDatabaseConvert works on every entity the open
 * database holds and on document-wide settings. The composite-drawing and library-paste paths work
 * only on the entities just created from another file, running version-gated steps from oldest to
 * newest. The steps rewrite design symbol references, symbol scale ratios and offsets, layers,
 * marker settings, fire compartments and parts subsets.
 */
using ValleLia.Databases;
using ValleLia.Drawing;
using ValleLia.Entities;
using ValleLia.Entities.Facility;
using ValleLia.Forms;
using ValleLia.Math;
using ValleLia.Tools;
using SpreadsheetGear;
using System;
using System.Collections.Generic;
using System.Data;

namespace ValleLia.Commands
{
    public abstract partial class Command
    {
        #region ConvertDrawing

        /// <summary>
        /// 08未めまでに作成された複合図面の変換処理
        /// </summary>
        /// <param name="version">現在のバージョン</param>
        /// <param name="newEntities">新規にDB内に作成したエンティティ</param>
        private void ConvertDrawingBefore2022ForCompositeDrawing(uint version, DbEntities newEntities,Database loadDatabase)
        {
            // Each threshold test stands alone and the blocks run in ascending order, so a drawing
            // saved at 0x08000005 skips the 0x07010000 and 0x08000003 blocks but still runs the
            // 0x0800000C, 0x0800000E and 0x0800000F steps, in that order.
            if (version < 0x07010000u)
                ConvertDrawing07010000ForCompositeDrawing(newEntities, loadDatabase);

            // These two steps and the 0x0800000E and 0x0800000F steps are shared with the
            // library-paste path; only the 0x07010000 and 0x0800000C steps have composite-specific
            // variants, which also receive loadDatabase.
            if (version < 0x08000003u)
            {
                //08000003
                ConvertMaintenanceSpacePolyfaceSolidLinkageItem08000003(newEntities);
                ConvertJointDesignSymbol08000003(newEntities);
            }

            if (version < 0x0800000Cu)
                ConvertDrawing0800000CForCompositeDrawing(newEntities, loadDatabase);

            if (version < 0x0800000Eu)
            {
                ConvertCellList0800000E(newEntities);
                ConvertPurpose0800000E(newEntities);
            }

            if (version < 0x0800000Fu)
            {
                ConvertDesignSymbol0800000F(newEntities);
            }
        }

        /// <summary>
        /// 08未めまでに作成された部分図面貼付の変換処理
        /// </summary>
        /// <param name="version">現在のバージョン</param>
        /// <param name="newEntities">新規にDB内に作成したエンティティ</param>
        private void ConvertDrawingBefore2022ForLibraryPaste(uint version, DbEntities newEntities)
        {
            // This path has no loadDatabase, so its 0x07010000 step cannot read old scale settings
            // from the source file and leaves symbol ratio conversion out.
            if (version < 0x07010000u)
                ConvertDrawing07010000ForLibraryPaste(newEntities);

            if (version < 0x08000003u)
            {
                //08000003
                ConvertMaintenanceSpacePolyfaceSolidLinkageItem08000003(newEntities);
                ConvertJointDesignSymbol08000003(newEntities);
            }

            if (version < 0x0800000Cu)
                ConvertDrawing0800000CForLibraryPaste(newEntities);

            if (version < 0x0800000Eu)
            {
                ConvertCellList0800000E(newEntities);
                ConvertPurpose0800000E(newEntities);
            }

            if (version < 0x0800000Fu)
            {
                ConvertDesignSymbol0800000F(newEntities);
            }
        }

        /// <summary>
        /// DB(ファイル)変換処理
        /// </summary>
        /// <param name="openMode">開くモード</param>
        private void ConvertDrawing07010000ForDatabaseConvert(DatabaseConvertOpenMode openMode)
        {
            // The first five steps read or write document-wide data: layers, marker settings,
            // initial settings and express settings. The entity steps after them query
            // FindEntities afresh on every call.
            ConvertLayer07010000();
            ConvertMarkerManagementInfos07010000();
            ConvertLayerInitial07010000();
            ConvertrCommandInitialSetting07010000();
            ConvertDrawingExpressSetting07010000();
            ConvertDesignSymbol07010000(FindEntities(typeof(FacilityEntity)));
            ConvertFireCompartment07010000(FindEntities(typeof(Entities.Architecture.FireCompartment)));
            // Passes this document's own database as the source of the old scale settings, which
            // is what the one-argument overload also does.
            ConvertSymbolRatio07010000(FindEntities(typeof(FacilityEntity)),database);
            ConvertSymbolOffset07010000(FindEntities(typeof(FacilityEntity)));
            ConvertSymbolExtendChainedItems07010000(FindEntities(typeof(FacilityEntity)));
            // Only Full mode runs the parts subset, connect type, chart, joint and container
            // steps; any other mode stops after the symbol steps above.
            if (openMode == DatabaseConvertOpenMode.Full)
            {
                // This runs before ConvertPartsSubSet07010000 creates new subsets, so the sets
                // added there are not passed through the el-rack joining method step.
                ConvertElRackPartsSubSet07010000(FindEntities(typeof(Entities.Facility.PartsSubSet)));
                ConvertPartsSubSet07010000(database.DocumentSettings);
                ConvertConnectTypeName07010000(FindEntities(typeof(FacilityEntity)));
                UpdateDataLinkElCharts07010000(FindEntities(typeof(Entities.General.Chart)));
                ConvertJointBasePoint07010000(FindEntities(typeof(Joint)));
                ConvertJointChainedItem07010000(FindEntities(typeof(Joint)));
                ConvertJointChainedItemSize07010000(FindEntities(typeof(Joint)));
                ConvertExchangeJointChainedItem07010000(FindEntities(typeof(Joint)));
                ConvertPartsSubSet07010000_2(database.DocumentSettings);
                ConvertContainer07010000(FindEntities(typeof(Container)));
            }
        }

        /// <summary>
        /// 複合図面変換処理
        /// </summary>
        /// <param name="newEntities">新規にDB内に作成したエンティティ</param>
        private void ConvertDrawing07010000ForCompositeDrawing(DbEntities newEntities, Database loadDatabase)
        {
            // Applies the database-convert entity steps to newEntities only, skipping layer,
            // marker, setting and parts subset steps that touch document-wide data. The symbol
            // ratio step reads its old scale settings from loadDatabase, the file being loaded,
            // not from the receiving database.
            ConvertDesignSymbol07010000(newEntities);
            ConvertFireCompartment07010000(newEntities);
            ConvertSymbolRatio07010000(newEntities, loadDatabase);
            ConvertSymbolOffset07010000(newEntities);
            ConvertSymbolExtendChainedItems07010000(newEntities);
            ConvertConnectTypeName07010000(newEntities);
            UpdateDataLinkElCharts07010000(newEntities);
            ConvertJointBasePoint07010000(newEntities);
            ConvertJointChainedItem07010000(newEntities);
            ConvertJointChainedItemSize07010000(newEntities);
            ConvertExchangeJointChainedItem07010000(newEntities);
            ConvertContainer07010000(newEntities);
        }

        /// <summary>
        /// 部分図面貼付変換処理
        /// </summary>
        /// <param name="newEntities">新規にDB内に作成したエンティティ</param>
        private void ConvertDrawing07010000ForLibraryPaste(DbEntities newEntities)
        {
            // A smaller set than the composite path: symbol ratio, symbol offset and container
            // conversion are not run for pasted entities.
            ConvertDesignSymbol07010000(newEntities);
            ConvertSymbolExtendChainedItems07010000(newEntities);
            ConvertFireCompartment07010000(newEntities);
            ConvertConnectTypeName07010000(newEntities);
            UpdateDataLinkElCharts07010000(newEntities);
            ConvertJointBasePoint07010000(newEntities);
            ConvertJointChainedItem07010000(newEntities);
            ConvertJointChainedItemSize07010000(newEntities);
            ConvertExchangeJointChainedItem07010000(newEntities);
        }

        /// <summary>設計記号の変換
        /// </summary>
        private void ConvertDesignSymbol07010000(DbEntities entities)
        {
            // One PartsSheets collects every user design symbol created in this pass. Because
            // GetPartsItem is checked before CreateUserDesignSymbol, entities that map to the same
            // sheet ID share one item. The whole sheet set is handed to CachePartsSheetsCopy after
            // the loop.
            PartsSheets partsSheets = new PartsSheets();

            foreach (DbEntity entity in entities)
            {
                FacilityEntity mahineEntity = entity as FacilityEntity;
                // Deleted, end-of-use and electric wire symbol entities are skipped, as are
                // entities whose DesignSymbolName property is null or empty, so only entities that
                // already name a design symbol are rewritten.
                if (mahineEntity == null || mahineEntity.IsStatusDelete) continue;
                if (mahineEntity.IsEndOfUse() || mahineEntity.IsElectricWireSymbol()) continue;

                if (string.IsNullOrEmpty(mahineEntity.GetPropertyValue("DesignSymbolName"))) continue;

                // The backup is taken before DesignSymbolPartsID and DesignSymbolPartsRevID are
                // overwritten at the end of either branch.
                mahineEntity.Backup(true);

                // Entities with a symbol take their target sheet from the "記号" property; the else
                // branch has no symbol to read and chooses the target by the parts folder class
                // instead.
                if (!mahineEntity.IsNoSymbolDesignSymbol())
                {
                    PartsID symbolPartsID = new PartsID(mahineEntity.GetPropertyValue("記号"));

                    #region 設計記号変換用の変換データを取得
                    PartsID sheetID;
                    string revisionID;

                    // The target sheet is chosen three ways. A "symbol_" prefix is stripped, so
                    // "symbol_ABC" becomes sheet "ABC" with revision "ConvertFrom2021". Otherwise
                    // the convert table is consulted. If the table has no match, the code picks
                    // either a GUID.NewID sheet or the symbol's own sheet ID.
                    if (symbolPartsID.SheetID.StartsWith("symbol_"))
                    {
                        //記号図不整備対応の旧形式の記号はここに入る
                        sheetID = new PartsID(symbolPartsID.SheetID.Replace("symbol_", ""), "Folder", "Item");
                        revisionID = "ConvertFrom2021";
                    }
                    else
                    {
                        //対応リストより取得
                        bool isRealSize = false;
                        // isRealSize is true only when the cached symbol item exists and its
                        // "記号縮尺" property equals "実寸"; a missing item leaves it false. The flag is
                        // part of the table lookup key together with both full IDs.
                        PartsItem originalPartsItem = CachePartsSheets.GetPartsItem(symbolPartsID);
                        if (originalPartsItem != null)
                            isRealSize = originalPartsItem.GetPropertyValue("記号縮尺") == "実寸" ? true : false;

                        var sheetItem = Application.DesignSymbolConvertTable.GetSheetIDByPartsComplexKey(symbolPartsID.FullID, isRealSize, mahineEntity.PartsID.FullID);
                        // A table hit supplies both sheet ID and revision. With no hit, the
                        // revision is always "ConvertFrom2021".
                        if (sheetItem != null)
                        {
                            //対応リストに決め打ち用のキーが存在したらこれを使う
                            sheetID = new PartsID(sheetItem.SheetID, "Folder", "Item");
                            revisionID = sheetItem.RevisionID;
                        }
                        else
                        {
                            // Symbols whose sheet ID starts with any of these three prefixes are
                            // sent to a sheet named by GUID.NewID rather than to their own sheet
                            // ID.
                            if (symbolPartsID.SheetID.StartsWith("2-07-") || symbolPartsID.SheetID.StartsWith("CN-2-07-") || symbolPartsID.SheetID.StartsWith("EN-2-07-"))
                            {
                                //新規に作る
                                sheetID = new PartsID(GUID.NewID, "Folder", "Item");
                            }
                            else
                            {
                                //記号図不整備対応の旧形式の記号はここに入る
                                sheetID = new PartsID(symbolPartsID.SheetID, "Folder", "Item");
                            }
                            revisionID = "ConvertFrom2021";
                        }
                    }
                    #endregion

                    // Reuses an item already created earlier in this loop for the same sheet ID,
                    // so the copy of parts and properties below happens only on first creation.
                    PartsItem newPartsItem = partsSheets.GetPartsItem(sheetID);
                    if (newPartsItem == null)
                    {
                        newPartsItem = partsSheets.CreateUserDesignSymbol(sheetID.SheetID, revisionID);
                        newPartsItem.ItemName = mahineEntity.DesignSymbolName;

                        // When the cached original symbol item is found, its parts are put into a
                        // new dictionary one by one through Clone(), and its property data is
                        // copied with SetDatas. When it is not found, the new item keeps only its
                        // name.
                        PartsItem originalPartsItem = CachePartsSheets.GetPartsItem(symbolPartsID);
                        if (originalPartsItem != null)
                        {
                            Dictionary<string, Part> dictionarys = new Dictionary<string, Part>();
                            foreach (string key in originalPartsItem.Parts.Keys)
                                dictionarys[key] = originalPartsItem.Parts[key].Clone();

                            newPartsItem.Parts = dictionarys;
                            newPartsItem.PropertyDatasReferrer.SetDatas(originalPartsItem.PropertyDatasReferrer);

                            //寸法属性用の値を記号から引き継ぎ
                            if (!newPartsItem.ContainsProperty("DefaultMatrix"))
                            {
                                // If the copied properties lack DefaultMatrix, the entity's own
                                // DefaultMatrix value is stored as hidden data. When the entity
                                // has none, the identity matrix's string form is stored instead.
                                Matrix defaultMatrix = Matrix.Identity;
                                newPartsItem.PropertyDatasReferrer.SetData("DefaultMatrix", mahineEntity.GetPropertyValue("DefaultMatrix", defaultMatrix.ToString()), "", PartsDataTypes.Hide);
                            }
                        }
                    }
                    // Both the full ID and the sheet revision are taken from the item, whether it
                    // was found or just created.
                    mahineEntity.DesignSymbolPartsID = newPartsItem.FullID;
                    mahineEntity.DesignSymbolPartsRevID = newPartsItem.SheetRevisionID;
                }
                else
                {
                    #region 記号図不整備の変換先の記号図を取得
                    DesignSymbolConvertTable.SheetItem convertItem = null;
                    PartsItem originalPartsItem = mahineEntity.GetPartsItem();

                    String baseConvertKey = "";

                    // The base key depends on the parent folder class. Joint chooses among three
                    // keys: flange, one specific folder, or the rest. Canvas and DuctJoint folders
                    // whose EntityName is EdgeFlange each have one key. Any other class leaves the
                    // key empty and the table lookup is skipped.
                    if (originalPartsItem.ParentFolder.ClassName == "Joint")
                    {
                        if (mahineEntity.IsFlange())
                        {
                            baseConvertKey = @"2-07-02-01-001\100\フランジ";
                        }
                        else if (originalPartsItem.PartsID.FolderFullID_Original == @"GUID\2-01-01-02-002\139")
                        {
                            baseConvertKey = @"2-07-02-01-001\100\閉止フランジ";
                        }
                        else
                        {
                            baseConvertKey = @"2-07-02-01-001\100\ソケット";
                        }
                    }
                    else if (originalPartsItem.ParentFolder.ClassName == "Canvas")
                    {
                        baseConvertKey = @"2-07-02-03-003\100\キャンバス";
                    }
                    else if (originalPartsItem.ParentFolder.ClassName == "DuctJoint" && originalPartsItem.ParentFolder.EntityName == "EdgeFlange")
                    {
                        baseConvertKey = @"2-07-02-03-003\100\フランジ止め";
                    }

                    if (!string.IsNullOrEmpty(baseConvertKey))
                    {
                        // The lookup key is "GUID\" plus an optional language prefix plus the base
                        // key. JP parts give GUID\2-07-02-03-003\100\キャンバス. For a language L other
                        // than JP, the key is GUID\L-2-07-02-03-003\100\キャンバス.
                        string convertKey = @"GUID\";
                        if (originalPartsItem.PartsID.GetPartsLanguage() != SpotPartsTreeLanguage.JP)
                        {
                            string languageSuffix = originalPartsItem.PartsID.GetPartsLanguage().ToString() + @"-";
                            convertKey += languageSuffix;
                        }

                        convertKey += baseConvertKey;

                        convertItem = Application.DesignSymbolConvertTable.GetSheetIDByItemKey(convertKey);
                    }

                    // When no base key applied or the table had no match, a SheetItem is made with
                    // GUID.NewID and revision "ConvertFrom2021".
                    if (convertItem == null)
                    {
                        string revisionID = "ConvertFrom2021";
                        convertItem = new DesignSymbolConvertTable.SheetItem(GUID.NewID, revisionID);
                    }
                    #endregion

                    // Unlike the symbol branch, a newly created item here gets only its name; no
                    // parts or properties are copied into it.
                    PartsItem newPartsItem = partsSheets.GetPartsItem(new PartsID(convertItem.SheetID, "Folder", "Item"));
                    if (newPartsItem == null)
                    {
                        newPartsItem = partsSheets.CreateUserDesignSymbol(convertItem.SheetID, convertItem.RevisionID);
                        newPartsItem.ItemName = mahineEntity.DesignSymbolName;
                    }
                    mahineEntity.DesignSymbolPartsID = newPartsItem.FullID;
                    mahineEntity.DesignSymbolPartsRevID = newPartsItem.SheetRevisionID;
                }

            }

            // Called once after the loop, so every item created in this pass is handed over
            // together.
            CachePartsSheetsCopy(partsSheets);

            #region 照度計算リストの変換
            // Keys have the form "IlluminanceCalculationListCreate.0PartsID", with no valvavan before
            // PartsID. A missing count means zero, and nothing is changed.
            int count = database.Settings.GetInt32("IlluminanceCalculationListCreate.Count", 0);
            // Only entries whose value starts with "ElectricSymbol" are rewritten, to the fixed
            // value below; empty and other values are left as they are.
            for (int i = 0; count > i; i++)
            {
                string key = @"IlluminanceCalculationListCreate." + i + "PartsID";
                string partsID = database.Settings.GetString(key, "");
                if (!string.IsNullOrEmpty(partsID) && partsID.StartsWith("ElectricSymbol"))
                {
                    database.Settings.SetValue(key, @"DesignSymbolID\");
                }
            }
            #endregion
        }

        /// <summary>レイヤの変換
        /// </summary>
        private void ConvertLayer07010000()
        {
            // The candidate layer names come from the template selected in the local new-document
            // settings for the current sharing mode. Only the five names listed below are
            // considered.
            LayerCreateItems layerCreateItems = Application.LocalSettingsData.GetNewDocumentDataForDatabaseConvert(Application.SharingSettings.SharingModeDocument).LayerCreateItems;
            LayerInfos layerInfos = layerCreateItems.Items[layerCreateItems.SelectedIndex].LayerInfos;

            StringCollection addLayerNames = new StringCollection();
            foreach (string keyName in layerInfos.Infos.Keys)
            {
                if (keyName == "\\防火区画（その他）" || keyName == "\\防火区画貫通" || keyName == "\\干渉位置" || keyName == "\\干渉位置(離隔距離)" || keyName == "\\図面マーカー(ピン)")
                {
                    if (!addLayerNames.Contains(keyName)) addLayerNames.Add(keyName);
                }
            }

            // When the selected template lists none of the five names, the database scan and the
            // LayerInfos.dat load are skipped.
            if (addLayerNames.Count > 0)
            {
                StringCollection existsNames = new StringCollection();
                foreach (DbEntity entity in FindEntities(typeof(Entities.Drawing.Layer)))
                {
                    Entities.Drawing.Layer layer = entity as Entities.Drawing.Layer;
                    if (layer == null)
                        continue;

                    if (!existsNames.Contains(layer.KeyName)) existsNames.Add(layer.KeyName);
                }

                // Layer definitions are taken from item 0 of the default LayerInfos.dat, not from
                // the user's template. A name absent from the defaults or already present as a
                // layer key is not created.
                LayerCreateItems defaultCreateItems = new LayerCreateItems();
                defaultCreateItems.Load(Application.Directories.DefaultLocalDataFiles + "LayerInfos.dat");
                LayerInfos defaultLayerInfos = defaultCreateItems.Items[0].LayerInfos;

                foreach (string keyName in addLayerNames)
                {
                    if (!existsNames.Contains(keyName) && defaultLayerInfos.Infos.ContainsKey(keyName))
                    {
                        LayerInfo layerInfo = defaultLayerInfos.Infos[keyName];
                        Entities.Drawing.Layer newLayer = CreateEntity(typeof(Entities.Drawing.Layer)) as Entities.Drawing.Layer;
                        newLayer.SetLayerInfo(0u, 0u, layerInfo);
                    }
                }
            }
        }

        /// <summary>図面マーカー管理情報の変換
        /// </summary>
        private void ConvertMarkerManagementInfos07010000()
        {
            // When a marker management entity exists, its infos are replaced wholesale by a fresh
            // set holding AddDefSetting's defaults, and the marker dirty state is reset
            // afterwards.
            Entities.Drawing.MarkerManagement markerManagement = GetMarkerManagementEntity();
            if (markerManagement != null)
            {
                MarkerManagementInfos infos = new MarkerManagementInfos();
                infos.AddDefSetting();
                markerManagement.Infos = infos;
                database.ResetMarkerDirty();
            }
        }

        /// <summary>防火区画の変換
        /// </summary>
        private void ConvertFireCompartment07010000(DbEntities entities)
        {
            string valuename = "FireCompartmentDivisionType";
            // The display name of the "Other" value is read once before the loop. Every fire
            // compartment of type Other is moved to OtherInvalid and keeps that name.
            string oldInvalidValue = Application.ValueLists[valuename].get_NameOfValue("Other");
            foreach (DbEntity dbEntity in entities)
            {
                Entities.Architecture.FireCompartment entity = dbEntity as Entities.Architecture.FireCompartment;
                if (entity != null && entity.DivisionTypeName == FireCompartmentDivisionType.Other)
                {
                    entity.SetDivisionTypeAndName(FireCompartmentDivisionType.OtherInvalid, oldInvalidValue);
                }
            }
        }

        /// <summary>電線ラックの通線化設定の変換
        /// </summary>
        private void ConvertElRackPartsSubSet07010000(DbEntities entities)
        {
            foreach (PartsSubSet entity in entities)
            {
                if (entity == null)
                {
                    continue;
                }

                // Only the first pipe of an el-rack subset is touched, and only when the subset
                // has at least one pipe.
                if (entity.IsElRack() && entity.Pipes.Count != 0)
                {
                    entity.Pipes[0].SetDefaultJoiningMethod();
                }
            }
        }

        /// <summary>PartsSubSetの変換
        /// </summary>
        private void ConvertPartsSubSet07010000(SettingsProvider documentSettings)
        {
            // Each default subset name maps to an anchor name in the order list after which the
            // new set is inserted. Every anchor here is an empty string, so placement depends on
            // whether the order list contains "".
            Dictionary<string, string> oldNewNameDictionary = new Dictionary<string, string>();
            oldNewNameDictionary[@"塗装仕上げ(ZM)"] = "";
            oldNewNameDictionary[@"溶融亜鉛メッキ(Z35)"] = "";
            oldNewNameDictionary[@"高耐食性メッキ鋼板(ZA)"] = "";
            oldNewNameDictionary[@"アルミニウム製(AL)"] = "";
            oldNewNameDictionary[@"ステンレス製(SUS)"] = "";

            StringCollection disableNames = new StringCollection();
            StringCollection exixtsNames = new StringCollection();
            // Existing names are gathered for de-duplication, along with the pipe folder IDs of
            // el-rack subsets. A default set whose pipe folder ID is already used by an el rack is
            // not added.
            foreach (PartsSubSet entity in FindEntities(typeof(PartsSubSet)))
            {
                if (entity == null)
                    continue;

                if (!exixtsNames.Contains(entity.Name)) exixtsNames.Add(entity.Name);
                if (entity.IsElRack() && !disableNames.Contains(entity.GetPipeFolderFullID()))
                    disableNames.Add(entity.GetPipeFolderFullID());
            }

            PartsSubSetCreateItem setting = new PartsSubSetCreateItem();
            setting.Load(Application.Directories.DefaultLocalDataFiles + @"PartsSubSetInfos.dat");
            PartsSubSetOrder order = new PartsSubSetOrder() as PartsSubSetOrder;
            order.Load(documentSettings);

            foreach (string oldPartsSubSetName in oldNewNameDictionary.Keys)
            {
                // Default names absent from PartsSubSetInfos.dat are skipped as well.
                if (!setting.PartsSubSetInfos.Infos.ContainsKey(oldPartsSubSetName) || disableNames.Contains(setting.PartsSubSetInfos.Infos[oldPartsSubSetName].GetPipeFolderFullID()))
                    continue;

                PartsSubSet newSet = CreateEntity(typeof(PartsSubSet)) as PartsSubSet;
                newSet.SetPartsSubSetInfo(setting.PartsSubSetInfos.Infos[oldPartsSubSetName]);
                string name = newSet.Name;
                // Duplicate names get a numeric suffix starting at 2: if "X" exists the set
                // becomes "X(2)", and if that exists too, "X(3)".
                int index = 2;
                if (exixtsNames.Contains(name))
                {
                    do
                    {
                        name = newSet.Name + "(" + index + ")";
                        ++index;
                    } while (exixtsNames.Contains(name));
                }
                newSet.Name = name;

                // The new name goes right after the anchor when the anchor is found (anchor at 3
                // gives position 4); otherwise it is appended to the end.
                int oldIndex = order.IndexOf(oldNewNameDictionary[oldPartsSubSetName]);
                if (oldIndex != -1)
                    order.Insert(oldIndex + 1, newSet.Name);
                else
                    order.Add(newSet.Name);
            }

            // The order is written back to the document settings only after all default sets have
            // been added.
            order.Save(documentSettings);
        }

        /// <summary>記号縮尺の変換
        /// </summary>
        private void ConvertSymbolRatio07010000(DbEntities entities, Database loadDatabase)
        {
            //旧縮尺データ取得
            SingleLinePurposeSymbolSize oldSingleLinescaleList = 
                (loadDatabase.FindEntity(typeof(ValleLia.Entities.Facility.SingleLineSetting)) as ValleLia.Entities.Facility.SingleLineSetting)?.GetOldPurposeSymbolScaleMachines();
            // Default ratios come from the old single-line scales in loadDatabase's
            // SingleLineSetting. When that entity or its old scales are missing, the
            // default-constructed SymbolRatioByViewScale is used.
            SymbolRatioByViewScale oldDefaultSymbolRatio = new SymbolRatioByViewScale();
            if (oldSingleLinescaleList != null)
            {
                oldDefaultSymbolRatio.Ratio10 = oldSingleLinescaleList.Scale10;
                oldDefaultSymbolRatio.Ratio20 = oldSingleLinescaleList.Scale20;
                oldDefaultSymbolRatio.Ratio30 = oldSingleLinescaleList.Scale30;
                oldDefaultSymbolRatio.Ratio50 = oldSingleLinescaleList.Scale50;
                oldDefaultSymbolRatio.Ratio100 = oldSingleLinescaleList.Scale100;
                oldDefaultSymbolRatio.Ratio200 = oldSingleLinescaleList.Scale200;
                oldDefaultSymbolRatio.Ratio300 = oldSingleLinescaleList.Scale300;
                oldDefaultSymbolRatio.Ratio400 = oldSingleLinescaleList.Scale400;
                oldDefaultSymbolRatio.Ratio500 = oldSingleLinescaleList.Scale500;
                oldDefaultSymbolRatio.Ratio600 = oldSingleLinescaleList.Scale600;
                oldDefaultSymbolRatio.RatioOther = oldSingleLinescaleList.ScaleOther;
            }

            //旧縮尺データ取得
            ValleLia.Entities.Facility.WiringMarkSetting wiringMarkSetting =
                loadDatabase.FindEntity(typeof(ValleLia.Entities.Facility.WiringMarkSetting)) as ValleLia.Entities.Facility.WiringMarkSetting;
            // With no WiringMarkSetting entity at all, electric ratios stay default-constructed
            // even when single-line scales exist; the single-line fallback applies only when the
            // setting exists but has no old electric scales.
            SymbolRatioByViewScale oldElectricSymbolRatio = new SymbolRatioByViewScale();

            //電気記号の縮尺が無い場合は単線の縮尺を使用
            if (wiringMarkSetting != null)
            {
                SingleLinePurposeSymbolSize oldElectricScaleList = wiringMarkSetting.GetOldElectricSymbolScales();
                if (oldElectricScaleList == null)
                    oldElectricScaleList = oldSingleLinescaleList;

                if (oldElectricScaleList != null)
                {
                    oldElectricSymbolRatio.Ratio10 = oldElectricScaleList.Scale10;
                    oldElectricSymbolRatio.Ratio20 = oldElectricScaleList.Scale20;
                    oldElectricSymbolRatio.Ratio30 = oldElectricScaleList.Scale30;
                    oldElectricSymbolRatio.Ratio50 = oldElectricScaleList.Scale50;
                    oldElectricSymbolRatio.Ratio100 = oldElectricScaleList.Scale100;
                    oldElectricSymbolRatio.Ratio200 = oldElectricScaleList.Scale200;
                    oldElectricSymbolRatio.Ratio300 = oldElectricScaleList.Scale300;
                    oldElectricSymbolRatio.Ratio400 = oldElectricScaleList.Scale400;
                    oldElectricSymbolRatio.Ratio500 = oldElectricScaleList.Scale500;
                    oldElectricSymbolRatio.Ratio600 = oldElectricScaleList.Scale600;
                    oldElectricSymbolRatio.RatioOther = oldElectricScaleList.ScaleOther;
                }
            }

            foreach (DbEntity dbEntity in entities)
            {
                FacilityEntity entity = dbEntity as FacilityEntity;
                if (entity == null || entity.IsStatusDelete) continue;
                // Only single-paper-mode entities implementing IUseSymbolRatioByViewScale are
                // converted, after the same delete, end-of-use and wire-symbol filters as the
                // design symbol step.
                if (!(entity is IUseSymbolRatioByViewScale)) continue;
                if (entity.IsEndOfUse() || entity.IsElectricWireSymbol()) continue;

                if (!entity.SinglePaperMode) continue;

                entity.Backup(true);    //戻す必要のあるエンティティなのでバックアップ

                IUseSymbolRatioByViewScale convertEntity = entity as IUseSymbolRatioByViewScale;

                // Electric scale parts get the electric ratios, and all others get the default
                // ratios. When EnablePropertySingleSizeAxis is set, the same ratios go to both W
                // and H instead of the single property.
                if (entity.IsElectricScaleParts())
                {
                    if (entity.EnablePropertySingleSizeAxis)
                    {
                        convertEntity.SymbolRatioByViewScaleW = oldElectricSymbolRatio;
                        convertEntity.SymbolRatioByViewScaleH = oldElectricSymbolRatio;
                    }
                    else
                    {
                        convertEntity.SymbolRatioByViewScale = oldElectricSymbolRatio;
                    }
                }
                else
                {
                    if (entity.EnablePropertySingleSizeAxis)
                    {
                        convertEntity.SymbolRatioByViewScaleW = oldDefaultSymbolRatio;
                        convertEntity.SymbolRatioByViewScaleH = oldDefaultSymbolRatio;
                    }
                    else
                    {
                        convertEntity.SymbolRatioByViewScale = oldDefaultSymbolRatio;
                    }
                }
                // Runs after the ratios are assigned, for every entity that passed the filters.
                entity.ConvertSymbolRatioSymbolSubScript07010000();
            }

            Double baseScale;   //記号の縮尺
            //現在の値をかける
            foreach (DbEntity entity in entities)
            {
                //ダクトジョイントの場合
                DuctJoint ductJoint = entity as DuctJoint;
                // The second pass touches only duct joints whose IsEdgeWovenWire is true, and only
                // when a purpose symbol size exists for their scale key.
                if (ductJoint == null) continue;
                if (!ductJoint.IsEdgeWovenWire()) continue;

                ductJoint.Backup(true);

                Double orginalBaseScale = ductJoint.GetBasicScaleOfSymbolScaleKey();
                string symbolScaleKey = ductJoint.GetSymbolScaleKey();

                SingleLinePurposeSymbolSize purposeSymbolSize = SingleLineSetting.get_PurposeSymbolSize(symbolScaleKey);
                if (purposeSymbolSize != null)
                {
                    foreach (Viewport viewport in Viewports.Values)
                    {
                        // Viewports with IDs at or above 0x80000000 are skipped here and in the
                        // offset step.
                        if (viewport.ID >= 0x80000000u) continue;
                        // baseScale is the reciprocal of the viewport transform scale; a
                        // TransformScale of 0.01 gives 100, which selects the symbol size for that
                        // view scale.
                        baseScale = 1 / viewport.TransformScale;

                        Double singleScale = ductJoint.get_SingleScale(viewport.ViewportID);

                        // New scale = original base scale / symbol size at this view scale * old
                        // scale; with base 100, symbol size 50 and old scale 2, the result is 4.
                        singleScale = orginalBaseScale / purposeSymbolSize.GetSymbolSize(baseScale) * singleScale;

                        ductJoint.set_SingleScale(viewport.ViewportID, singleScale);
                    }
                }
            }
        }

        private void ConvertSymbolRatio07010000(DbEntities entities)
        {
            // Overload for the database-convert path; it reads old scale settings from this
            // command's own database.
            ConvertSymbolRatio07010000(entities,database);
        }

        /// <summary>記号オフセットの変換
        /// </summary>
        /// <param name="entities"></param>
        private void ConvertSymbolOffset07010000(DbEntities entities)
        {
            // Converts single-paper-mode Machine and UserPart entities from viewport-relative
            // offsets to model-space offsets. Every viewport's value is computed before any value
            // is written back.
            foreach (DbEntity dbEntity in entities)
            {
                FacilityEntity entity = dbEntity as FacilityEntity;
                if (entity == null || entity.IsStatusDelete) continue;
                if (!(typeof(Machine).IsInstanceOfType(entity) || typeof(UserPart).IsInstanceOfType(entity))) continue;
                if (entity.IsEndOfUse() || entity.IsElectricWireSymbol()) continue;

                if (!entity.SinglePaperMode) continue;

                entity.Backup(true);    //戻す必要のあるエンティティなのでバックアップ

                // Values are gathered first so that no SetSingleOffsetFromModel call runs before
                // every viewport's offset has been read.
                Dictionary<Viewport, Point> viewportOriginalValues = new Dictionary<Viewport, Point>();

                foreach (Viewport viewport in Viewports.Values)
                {
                    if (viewport.ID >= 0x80000000u) continue;

                    Point baseOffset = entity.get_SingleOffset(viewport.ViewportID);
                    // The stored offset is scaled by SingleBaseScale / TransformScale, then
                    // rotated into the plane built from Normal and Vector. With base scale 1 and
                    // TransformScale 0.01, an offset of (2,0) becomes (200,0) before rotation.
                    baseOffset *=  entity.SingleBaseScale / viewport.TransformScale;

                    Point singleDirectionVector = entity.Vector;
                    Matrix matrix = Matrix.FromPlane(entity.Normal, singleDirectionVector);

                    baseOffset *= matrix;

                    viewportOriginalValues[viewport] = baseOffset;
                }

                Point defaultSingleOffset = entity.DefaultSingleOffset;
                // The flag is set only when the default single offset is non-empty; an empty
                // default leaves it unchanged.
                if (!defaultSingleOffset.IsEmpty()) entity.IsDefaultSingleOffsetSimplePaperScale = true;

                foreach (Viewport viewport in viewportOriginalValues.Keys)
                {
                    var originalValue = viewportOriginalValues[viewport];
                    // Each viewport's model-space value is written back through the entity's
                    // setter for that viewport.
                    entity.SetSingleOffsetFromModel(originalValue, viewport,false);
                }
            }
        }

        #endregion
    }
}
