/*
 * Part of a command that rewrites the open drawing's database so that an older format version can
 * store it. The ConvertTo methods each run a fixed list of conversion and deletion steps, in the
 * listed order, for one target version. The helpers around them do several jobs: they turn 2D
 * entities into general line and primitive entities, build the 2D export range from a layout, hide
 * layers in a viewport's masks, restore external reference settings, and down-convert or copy
 * embedded drawing files. They also rename parts entity types and turn property links that the
 * older version lacks into plain text, rebuilt charts or general entities. They share the
 * command's database access (FindEntities, get_Entities, DeleteEntities, ExternalReferenceSetting)
 * and fields such as version, argVersion and copyLayoutID, and many of them end with
 * GC.KeepAlive(this) so the command object stays reachable until that point.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using System.IO;
using System.Drawing;
using ValleLia.Databases;
using ValleLia.Drawing;
using ValleLia.Math;
using ValleLia.Entities;
using ValleLia.Tools;
using static ValleLia.Application;
using ValleLia.Primitives;
using ValleLia.Entities.Drawing;
using ValleLia.Entities.General;
using ValleLia.Entities.Facility;
using ValleLia.Entities.Architecture;
using ValleLia.Forms;
using Image = ValleLia.Entities.General.Image;
using Lines = ValleLia.Primitives.Lines;
using Point = ValleLia.Math.Point;
using Rectangle = ValleLia.Math.Rectangle;
using Viewport = ValleLia.Drawing.Viewport;
using Layer = ValleLia.Drawing.Layer;
using Layout = ValleLia.Drawing.Layout;
using Text = ValleLia.Entities.General.Text;

namespace ValleLia.Commands.Drawing
{
    public partial class DownConvert : Command
    {
        /// <summary>
        /// Explodes the 2D entities of one layer of the given viewport into a new entity
        /// collection, using the version field converted by StringConvert.GetVersion. It then
        /// rasterises images held in PDF mode at the viewport's scale and finally strips text links
        /// and removes texts left empty.
        /// </summary>
        private void CreateShapeEntity(Viewport viewport,UInt32 layerID, Entities.Drawing.Viewport shapeViewport)
        {
            // An empty dictionary is passed in so that Explode2DEntity has a collection to work
            // with for cutting layout information.
            Dictionary<UInt32, CuttingLayoutInfoForExport2D> cuttingLayoutInfos = new Dictionary<UInt32, CuttingLayoutInfoForExport2D>();

            //図形をEntityに展開する
            DbEntities entities = Explode2DEntity(viewport, layerID, shapeViewport.Name, StringConvert.GetVersion(version), false, cuttingLayoutInfos);

            //PDFのImageを画像に変換する
            foreach (DbEntity entity in entities)
            {
                // The exact type is compared, so only entities whose runtime type is Image itself
                // are checked here; subclasses of Image are not matched.
                if (entity.GetType() == typeof(Image))
                {
                    Image image = (Image)entity;
                    if (image.PDFImageMode)
                    {
                        // The viewport scale is passed so that the raster image is produced at the
                        // size the viewport draws it.
                        image.ConvertToImageFromPDF(viewport.Scale);
                    }
                }
            }

            // Text cleanup runs after the image pass, on the same exploded collection.
            TextRemoveLinkAndEmptyTextDelete(entities);
        }

        /// <summary>
        /// Textにリンク参照プロパティが埋め込みあり && 通常のStringがから文字列だった時、Entityを削除する
        /// </summary>
        /// <param name="entities"></param>
        private void TextRemoveLinkAndEmptyTextDelete(DbEntities entities)
        {
            // IDs are gathered first and deleted after the loop, so the collection is not changed
            // while it is being enumerated.
            UInt32Collection removeIDs = new UInt32Collection();
            Text text;
            foreach (DbEntity dbEntity in entities)
            {
                // Entities that are not Text are skipped, so other entity kinds are never removed
                // here.
                text = dbEntity as Text;
                if (text != null)
                {
                    //リンク削除
                    text.StringFormat = text.String;

                    //Textの場合のみ削除
                    if (string.IsNullOrEmpty(text.String))
                    {
                        // Only texts whose plain string is null or empty after the link is dropped
                        // are queued for removal.
                        removeIDs.Add(dbEntity.ID);
                    }
                }
            }

            if (removeIDs.Count > 0)
            {
                //Entityを削除
                foreach (UInt32 removeId in removeIDs)
                {
                    // Each queued entity is deleted through Delete and then also taken out of the
                    // local collection, so later users of the collection do not see it.
                    entities[removeId].Delete();
                    entities.Remove(removeId);
                }
            }

            // Keeps this command object reachable until the end of the method.
            GC.KeepAlive(this);
        }

        /// <summary>
        /// Builds the export settings used when a layout's entities are turned into paper-space
        /// primitives, with painting enabled and a range derived from the layout's drawing range.
        /// </summary>
        private Export2DSettings CreateExport2DSettings(Layout newLayout)
        {
            Export2DSettings export2DSettings = new Export2DSettings();
            export2DSettings.Paint = true;

            //出力用2D作図範囲
            RectangleF rectF= newLayout.DrawRange;
            // Height and width get defaults independently. For example, a range of width 0 and
            // height 300 becomes 841 by 300, and a range of width 500 and height 0 becomes 500 by
            // 594.
            if (rectF.Height == 0)
            {
                rectF.Height = 594;
            }
            if (rectF.Width == 0)
            {
                rectF.Width = 841;
            }
            // RectangleF is a struct, so the defaults above changed only the local copy and not
            // the layout's DrawRange.
            Rectangle rect = new Rectangle(rectF);
            export2DSettings.Range = rect;
            // The range is moved by the layout's transform offset after the defaults are applied,
            // so a range that was given default sizes is moved as well.
            Point offset = newLayout.TransformOffset;
            export2DSettings.Range.Move(offset);

            GC.KeepAlive(this);

            return export2DSettings;
        }

        /// <summary>
        /// Replaces each entity that reports at least one opening edit with general entities
        /// generated from its export primitives. The originals are deleted in one batch after the
        /// loop.
        /// </summary>
        private void CreateShapePaperEntitiesTo2024(Layout newLayout, DbEntities entities,Export2DSettings export2DSettings,CuttingLayoutInfoForExport2D cuttingLayoutInfo)
        {
            DbEntities deleteEntities = new DbEntities();
            foreach (Entity entity in entities.OfType<Entity>())
            {
                IOpeningEdit openingEdit = entity as IOpeningEdit;
                // Entities that do not implement IOpeningEdit, or that have zero opening edits,
                // are left unchanged.
                if(openingEdit!=null && openingEdit.GetOpeningEditCount() > 0)
                {
                    // The original is queued for deletion only if at least one replacement entity
                    // was created. When the primitive list is null or yields nothing, the original
                    // entity stays in the drawing.
                    if(CreateShapePaperEntities(newLayout, entity, export2DSettings, cuttingLayoutInfo).Count > 0)
                    {
                        deleteEntities.Add(entity);
                    }

                }

            }

            //開口編集ありのものは2D部品を削除し、図形で再構成する
            DeleteEntities(deleteEntities);
        }

        /// <summary>
        /// Converts one entity's export primitives into new general entities. Pen attributes that
        /// are zero on a new entity are filled from the source entity, or from the layer when the
        /// source's own value is also zero. The new entities get the source's group and layer and
        /// the new layout's ID. It returns an empty collection when there are no primitives.
        /// </summary>
        private DbEntities CreateShapePaperEntities(Layout newLayout, Entity entity, Export2DSettings export2DSettings, CuttingLayoutInfoForExport2D cuttingLayoutInfo)
        {
            Entity convertEntity;
            DbEntities outputEntities = new DbEntities();
            // The primitives come from the entity's own 2D export, using the same layout, settings
            // and cutting layout info that the caller supplies.
            PrimitiveList primitiveList = entity.GetExport2DPrimitiveList(newLayout, export2DSettings, cuttingLayoutInfo);
            if (primitiveList == null)
            {
                GC.KeepAlive(this);
                return outputEntities;
            }

            // A pen value of zero on the source entity is treated as unset and resolved from the
            // layer for this layout. The same rule applies to pattern and width below.
            short penColor = entity.PenColor;
            if (penColor == 0)
            {
                penColor = entity.GetLayerPenColor(newLayout);
            }

            short penPattern = entity.PenPattern;
            if (penPattern == 0)
            {
                penPattern = entity.GetLayerPenPattern(newLayout);
            }

            short penWidth = entity.PenWidth;
            if (penWidth == 0)
            {
                penWidth = entity.GetLayerPenWidth(newLayout);
            }


            //==============================  ポリライン圧縮と太い線の面塗りへの変換
            primitiveList = SimplifyPolyLine(primitiveList, null, entity.BasePoint, false);

            // The lines are merged on the source entity's layer with an empty name, between the
            // polyline simplification and the paint-area simplification.
            primitiveList = CompoundLines(primitiveList, entity.LayerID, "");

            primitiveList = SimplifyPaintArea(primitiveList, null, entity.BasePoint);

            // Each resulting primitive becomes exactly one output entity, in the list's order.
            for (var i = 0; i < primitiveList.Count; i++)
			{
                var boundary = primitiveList[i];
                //プリミティブからEntityを作る
                if(boundary.GetType()==typeof(Lines))
                {
                    // Line primitives become Lines entities that copy pen color, pattern, CG color
                    // and the primitive geometry. All other primitive kinds go through
                    // CreateEntitiesPrimitiveBase.
                    Lines lines = boundary as Lines;
                    Entities.General.Lines newLine = (Entities.General.Lines)CreateEntity(typeof(Entities.General.Lines));

                    newLine.PenColor = lines.PenColor;
                    // The absolute value is stored, so a pen width of -3 on the primitive becomes
                    // 3 on the entity.
                    newLine.PenWidth = System.Math.Abs(lines.PenWidth);
                    newLine.PenPattern=lines.PenPattern;
                    newLine.CGColor =lines.CGColor;
                    newLine.SetPrimitive(lines);
                    outputEntities.Add(newLine);
                }
                else
                {
                    //Primitive作成
                    outputEntities.Add(CreateEntitiesPrimitiveBase(boundary));
                }
            }

            //Entityの属性を設定する
            foreach (DbEntity dbEntity in outputEntities)
            {
                // Entities that are not Entity subclasses skip the group, layer and pen
                // assignment, but can still get a layout ID below if they are CommonEntity.
                convertEntity = dbEntity as Entity;
                if (convertEntity != null)
                {
                    convertEntity.GroupID = entity.GroupID;
                    convertEntity.LayerID = entity.LayerID;
                    // Values set from the primitive win. Only zero values fall back to the
                    // resolved pen values. For example, a primitive color of 5 stays 5, while 0
                    // becomes the source entity's color or its layer color.
                    if (convertEntity.PenColor == 0)
                    {
                        convertEntity.PenColor = penColor;
                    }
                    if (convertEntity.PenPattern == 0)
                    {
                        convertEntity.PenPattern = penPattern;
                    }
                    if(convertEntity.PenWidth==0)
                    {
                        convertEntity.PenWidth = penWidth;
                    }
                }
                // The layout ID is set to the new layout, so the generated entities belong to that
                // layout's paper space.
                CommonEntity commonEntity = dbEntity as CommonEntity;
                if (commonEntity != null)
                {
                    commonEntity.LayoutID = newLayout.ID;
                }
            }


            GC.KeepAlive(this);
            return outputEntities;
        }


        /// <summary>
        /// Turns off display of every layer of this database in the viewport's layer mask. For a
        /// non-external viewport it also turns off every layer of each external reference database
        /// in the external mask.
        /// </summary>
        private void SetMaskHiddenLayer(Entities.Drawing.Viewport viewport)
        {
            // The mask is read, edited and then assigned back to the viewport, so the change is
            // applied through the property setter.
            Mask mask = viewport.LayerMask;
            foreach (Layer layer in Layers.LayerCollection)
            {
                mask.set_Display(layer.ID, false);
            }

            viewport.LayerMask = mask;

            // External masks are edited only when the viewport itself is not external and external
            // reference databases exist.
            if (!viewport.IsExternal && this.ExternalReferenceDatabases != null)
            {
                ValleLia.Drawing.ExternalMask exMask = viewport.ExternalLayerMask;
                foreach (ExternalReferenceDatabases.Item exItem in ExternalReferenceDatabases)
                {
                    DbEntities layerEntities = exItem.Database.FindEntities(typeof(ValleLia.Drawing.Layer));
                    foreach (Layer layer in exItem.Database.Layers.LayerCollection)
                    {
                        // The per-database mask is looked up by the external database's
                        // ExternalID, so layer IDs from different external drawings do not
                        // overlap.
                        exMask.GetMask(exItem.Database.ExternalID).set_Display(layer.ID, false);
                    }
                }

                // The edited external mask is assigned back once, after all external databases
                // have been processed.
                viewport.ExternalLayerMask = exMask;
            }

            GC.KeepAlive(this);
        }

         /// <summary>
         /// The bool return is marshalled as a single byte when this callback is called from
         /// unmanaged code.
         /// </summary>
         [return: MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
        private bool FindEntitiesCallback(DbEntity entity)
        {
            CommonEntity commonEntity = entity as CommonEntity;
            if (commonEntity != null)
            {
                UInt32 id = copyLayoutID;
                return commonEntity.LayoutID == id;
            }

            return false;
        }
        /// <summary>
        /// Copies the given setting into the command's current external reference setting. Each
        /// external reference database item is then pointed at the item with the same ID in that
        /// current setting.
        /// </summary>
        private void RestoreExternalReferenceSetting(ValleLia.Tools.ExternalReferenceSetting setting)
        {
            ExternalReferenceSetting.Copy(setting);
            foreach (ExternalReferenceDatabases.Item item in ExternalReferenceDatabases)
            {
                ExternalReferenceSetting.Item settingItem;
                UInt32 id = item.SettingItem.ID;
                // When no item with the same ID exists after the copy, the database item keeps its
                // previous setting item.
                settingItem=ExternalReferenceSetting.Find(id);
                if (settingItem != null)
                {
                    item.SettingItem = settingItem;
                }
            }

            GC.KeepAlive(this);
        }

        /// <summary>
        /// Each ConvertTo method runs its steps in the order listed. The 2025 set rewrites links,
        /// symbols, scales, subsets, parts IDs and custom properties that the target format does
        /// not support.
        /// </summary>
        private void ConvertTo2025()
        {
            ConvertNewPropertyIDLinkEntityTo2025();
            ConvertElectricWireHeightSymbolTo2025();
            ConvertExternalArchiBaseLineTo2025();
            ConvertDiffuserSingleScaleTo2025();
            ConvertSubsetTo2025();
            ConvertPartsIDTo2025();
            ConvertCustomPropertySettingsTo2025();
            ConvertRoomSpecificationCustomPropertyTo2025();
            ConvertTextLinkCustomPropertyTo2025();
            ConvertExternalPropertyForCustomPropertyTo2025();
            ConvertLinkedChartCustomPropertyTo2025();
            ConvertElectricWireManagement2025();
            ConvertMasureDeleteLinkageItemToLooseFlang2025();
        }

        private void ConvertTo2024()
        {
            ConvertGallery2DeleteChainedItemTo2024();
            ConvertFabricateForSpiralDuctTo2024();
            ConvertFabricateTo2024();
            ConvertSystemPurposePropertyTo2024();
            ConvertPurposeKeepPurposeMarkTo2024();
            ConvertNewPropertyIDLinkEntityTo2024();
            ConvertBLCJPropertyDataLinkChartTo2024();
            ConvertDataLinkChartByElBoardOrderTo2024();
            ConvertElectricWireArticleMarkScaleTo2024();
            ConvertCircuitNumberSubscriptTo2024();
            ConvertOmitMarkTypeTo2024();
            ConvertPDFOnPaper2024();
            ConvertCustomExpressionsPropertySettingTo2024();
            ConvertSmokeExhaustAreaSettingTo2024();
            ConvertDropboxReferenceTo2024();
            ConvertMainLineItemTypeOfElectricBoardManagementInfo();
            ConvertMainLineItemTypeOfDataLinkCharts();
            DeleteMainLineManagementInfo();
            ConvertCellPurposeTo2024();
            ConvertElJointFittingsTo2024();
            ConvertHtypeBeamHaunchTo2024();
        }

        private void ConvertTo2023()
        {
            ConvertSubsetTo2023();
            ConvertRefrigerantPipeToManual();
            ConvertElectricManagementTo2023();
            ConvertPartsCellTo2023();
            DeleteLinkageMaintenanceSpaceAccessDoor();
            ConvertRouteInfomationTextTo2023();
            ConvertAngleMeasureTo2023();
            ConvertACDrainFittingTo2023();
            ConvertDocumentSettingsTo2023();
            ConvertEntityLinkedExternalPropertyTo2023();
            ConvertExternalPropertyTo2023();
            ConvertCellNameLinkToGeneralTo2023();
            ConvertDiffuserFrameTo2023();
            ConvertEdgeWovenWireTo2023();
            ConvertFireCompartmentTo2023();
            ConvertRoomSpecificationTo2023();
            ConvertSmokeExhaustAreaSettingTo2023();
            ConvertElRackTo2023();
        }

        private void ConvertTo2022()
        {
            DeleteInterferenceBeamPenetrationArea();
            DeletePolylineRouteInformationTexts();
            ClearFabricateForWedge();
            ConvertSubsetDuctCutLengthListDelete();
            DeleteRefrigerantSizeNameSeriesRouteInformationTexts();
            ConvertRouteInfomationTextWithHeightStandard();
            ConvertRouteInfomationTextWithSlopeBeamProperties();
            ConvertRouteInfomationTextWithSlopeDuctProperties();
            ReleaseModule();
            ConvertPhaseVoltageOpeMaxCurrentConstructionSectionStartMethodOfElectricBoardManagementInfo();
            ConvertPhaseVoltageOpeMaxCurrentConstructionSectionStartMethodOfDataLinkCharts();
            ConvertRectDuctElbow();
            ConvertDamper();
            ConvertSubsetElOutdoorBusductDelete();
            DeleteImageProperties();
        }

        private void ConvertTo2021()
        {
            DeleteTALDEVIATank();
            DeleteMaintenanceSpace();
            DeleteMarker();
            ConvertFireCompartmentType();
            ConvertElRack();
            ConvertSleeveOutSide();
            ConvertDesignSymbols();
            ConvertLinkedChart();
            DeleteExternalPropertySettings();
            ConvertElectricWireManualHide();
            DeleteDataLinkMarkerCharts();
        }

        private void ConvertTo2020SP1()
        {
            DeleteFireCompartment();
            DeleteEndOfUseNone();
            ClearElCircuitNumberInfoOfElBox();
            DeleteNotRotateParts();
            DeleteBusduct();
            ConvertPartsCodeAndPartsItemNameOfElectricBoardManagementInfo();
            SetManualForDiffuserList();
            ChangeSymbolSubscriptSize();
            ClearSpeakerOfUserPart();
            DeleteEntitiesForSupportTo2020SP1();
            DeleteEntitiesForDactor();
            OpeningCircleConvert();
            DeleteElectricWireSymbolTo2020SP1();
            DeleteSilencerTo2020SP1();
            DeleteJointTo2020SP1();
        }

        private void ConvertTo2020()
        {
            LooseFlangeDownConvert();
            DeleteEntitiesForSupport();
            DeleteInsertEntities();
            ChangeInsulationDispViewportID();
        }

        private void ConvertTo2018()
        {
            DeleteElPipeSeries2018();
            DeleteBoardTerritory();
            ChangeNotSubScriptKey();
            ChangeEntityTypeNameTo2018();
            DeleteBlinkPartitionText2020();
            ConvertHotWaterSupplyUseMark();
            DeleteLinkTextToNewDrawingProperties();
            DeleteElBoardDataLinkChart();
            DeleteElectricBoardManagementInfo();
            DeleteMachineFoundation();
            DeleteSectionViewMark();
            DeleteSlopeSymbol();
            DeleteAnnotationEntitiesLinkedExternal();
            DeleteRouteInfomationTextLinkedDiffuser();
            UpdateAirCutValveMarkTo2018();
        }

        private void ConvertTo2017()
        {
            DeleteDataLinkChart();
            DeleteSpiralDuctParts();
            DeleteRouteInfomationTextBySpace();
            DeleteRoom();
            DeleteArticleMarkWithNote();
            DeleteSpeaker();
            DeleteElectricWireSymbol();
            DeleteBlinkPartitionText();
            DeleteSteelOfLipType();
            DeleteSleeveVU();
            DeleteLGS();
            ConvertBypassPurpose();
            DeleteCardBoardDuct();
            ConvertRectDuctTypeSize();
            DeleteLinkageItemOfElectricWireNotConnectedToLuminaire();
            DeletePipeTrap();
        }

        private void ConvertTo2016()
        {
            ConvertHatchingToLine();
            DeleteBeamPenetrationPlaceholder();
            DeletePipeMakeupCover();
            DeleteRouteInfomationTextByElectric();
            DeleteFlexiblePipeByElectric();
            DeleteElectricWiringControlData();
            ResetParameterForSpiralDuctJoint();
            ChangeCommaExpression();
            ClearElectricWireConnectInfo();
            DeleteRouteHiddenLine();
            ChangeRouteInformationTextOnStandPipeMark();
            DownConvertCircuitNumberTextLink2016();
        }

        private void ConvertTo2015()
        {
            DeleteMachinNumberLinked();
            ConvertOPillar();
            DeletePDF();
            UnlinkStandPipeLance();
            DeleteDiffuserList();
            DeleteDocumentPropertyText();
            ConvertDesignSymbolList();
            DeleteCopperRefrigerantCategory();
            DeleteNewPipePartsSubSet();
            ConvertSingleOffset();
            DeleteCellSizeText();
        }

        /// <summary>
        /// Unlike the other version steps, this one first calls each Purpose entity's own
        /// 2015-to-2013 down conversion and then runs the list of converters.
        /// </summary>
        private void ConvertTo2013()
        {
            Purpose purpose;
            // FindEntities is filtered by type; the extra as-cast skips any value that is not a
            // Purpose.
            foreach (DbEntity dbEntity in FindEntities(typeof(Purpose)).Values)
            {
                purpose = dbEntity as Purpose;
                if (purpose != null)
                {
                    purpose.EntityDownConvert2015To2013();
                }
            }

            ConvertCellListTo2013();
            DeleteNewEntitiesTo2013();
            ChangeEntityTypeNameTo2013();
            DeleteElectricWirePartsSubSetTo2013();
            DeletePolyPipeNewEntitiesTo2013();
            ConvertViewportClipTo2013();
        }

        /// <summary>
        /// Carries the document's embedded files into the work folder. Drawing files are
        /// down-converted to the target version, and other files are copied. Only files that the
        /// external reference setting names are processed.
        /// </summary>
        private void DownConvertEmbeddedFiles(string workEmbeddedDirPath)
        {
            // Nothing happens when the document has no embedded files folder or the folder does
            // not exist on disk.
            string embeddedDirPath = ((ValleLia.Tools.Document)Document).EmbeddedFilesFolderPath;
            if (!string.IsNullOrEmpty(embeddedDirPath) && Directory.Exists(embeddedDirPath))
            {
                // The work folder is created on demand, so the conversion and the copy below
                // always have a destination.
                if (!Directory.Exists(workEmbeddedDirPath))
                {
                    Directory.CreateDirectory(workEmbeddedDirPath);
                }

                foreach (string filePath in Directory.EnumerateFileSystemEntries(embeddedDirPath))
                {
                    //外部参照に含まれるファイルのみ対象
                    if (!ExternalReferenceSetting.ContainsFileName(filePath))
                    {
                        continue;
                    }

                    string fileName = Path.GetFileName(filePath);
                    // The extension is upper-cased with the invariant culture, so ".reb" and
                    // ".Reb" are treated like ".REB".
                    string extension = Path.GetExtension(filePath).ToUpperInvariant();
                    if (extension == ".REB" || extension == ".AREB")
                    {
                        //図面は過去バージョンへ変換する
                        if (Application.MainForm.DownConvert(filePath, argVersion, workEmbeddedDirPath))
                        {
                            // A drawing that was converted successfully is not copied as well. If
                            // the conversion fails, an error is shown and the original file is
                            // then copied unchanged by the code below.
                            continue;
                        }
                        Message.Error(string.Format("外部参照図面の過去バージョンへの変換に失敗しました。： {0}", fileName));
                    }

                    string destPath = Path.Combine(workEmbeddedDirPath, fileName);
                    try
                    {
                        // The file is copied to the work folder under its original name.
                        ValleLia.Application.Tools.FileCopy(filePath, destPath, null, false, 0, 0);
                    }
                    catch (Exception)
                    {
                        // When the copy throws, the partly written destination is deleted and the
                        // user is told the file was discarded. If that deletion also fails, the
                        // error is swallowed and no message is shown.
                        try
                        {
                            File.Delete(destPath);
                            Message.Error(string.Format("エラーが発生したため、取り込み図面を破棄しました。： {0}", fileName));
                        }
                        catch (Exception)
                        {
                        }
                    }
                }
            }

            GC.KeepAlive(this);
        }

        /// <summary>
        /// For every entity found with the type name fromType, it can set the type name to toType
        /// and set the aggregate group key from toType. The two flags choose which of these happen.
        /// Entities that are not PartsEntity are skipped.
        /// </summary>
        private void ChangeEntityType(string fromType, string toType, [MarshalAs(UnmanagedType.U1)] bool changeType, [MarshalAs(UnmanagedType.U1)] bool changeAgg)
        {
            PartsEntity partsEntity;
            foreach (DbEntity dbEntity in FindEntities(new FindEntitiesByEntityType(fromType)))
            {
                partsEntity = dbEntity as PartsEntity;
                if (partsEntity != null)
                {
                    if (changeType)
                    {
                        partsEntity.EntityTypeName = toType;
                    }
                    if (changeAgg)
                    {
                        // An AggregateGroupKey is set only when the target type name has exactly
                        // three valvavan-separated parts, and the last part is used. For example,
                        // "Facility.Machine.Dummy" gives "Dummy".
                        string[] typeNames = toType.Split('.');
                        // A toType with two or four parts, such as "Facility.Machine", leaves the
                        // existing AggregateGroupKey untouched.
                        if (typeNames != null && typeNames.Length == 3)
                        {
                            partsEntity.SetPropertyValue("AggregateGroupKey", typeNames[2], "", PartsDataTypes.String);
                        }
                    }
                }
            }

            GC.KeepAlive(this);
        }

        /// <summary>
        /// Among entities of type name "Facility.Machine.Dummy", an aggregate group key of "Outlet"
        /// or "Switch" is replaced by "ElectricalAppliances". Any other key value is left as it is.
        /// </summary>
        private void ChangeDummyEntAggregateGroupKey2018()
        {
            PartsEntity partsEntity;
            foreach (DbEntity dbEntity in FindEntities(new FindEntitiesByEntityType("Facility.Machine.Dummy")))
            {
                partsEntity = dbEntity as PartsEntity;
                if (partsEntity != null)
                {
                    string aggregateGroupKey = partsEntity.GetPropertyValue("AggregateGroupKey");
                    // The literal is placed on the left of each comparison, so a null key simply
                    // fails to match.
                    if ("Outlet" == aggregateGroupKey || "Switch" == aggregateGroupKey)
                    {
                        partsEntity.SetPropertyValue("AggregateGroupKey", "ElectricalAppliances", "", PartsDataTypes.String);
                    }
                }
            }

            GC.KeepAlive(this);
        }

        /// <summary>
        /// Removes links to the given property IDs from texts, route information texts and
        /// data-link charts that the target version cannot resolve. Texts become plain text in
        /// place, charts that lose properties are rebuilt, and route texts and charts that cannot
        /// keep the link are replaced by general entities. A null type is passed on unchanged to
        /// each check.
        /// </summary>
        private void ConvertNewPropertyIDLinkEntity(Type type, string[] targetPropertyIDs, string[] chartPropertyIDs)
        {
            DbEntities convertEntities = new DbEntities();
            List<Chart> rebuildCharts = new List<Chart>();
            foreach (CommonEntity commonEntity in get_Entities(typeof(CommonEntity)))
            {
                // The type checks run in this order, and each entity is handled by the first
                // branch that matches.
                if (commonEntity is Text)
                {
                    //リンクを通常の文字列にする
                    ((Text)commonEntity).ConvertTextLinkToPlaneText(type, targetPropertyIDs);
                }
                else if (commonEntity is RouteInfomationText)
                {
                    RouteInfomationText routeText = (RouteInfomationText)commonEntity;
                    // Route texts are only collected here. They are converted after the loop, so
                    // entities are not created or deleted while get_Entities is being enumerated.
                    if (routeText.ContainsFormatComponentPropertyIDs(type, targetPropertyIDs))
                    {
                        convertEntities.Add(routeText);
                    }
                }
                else if (commonEntity is Chart)
                {
                    Chart chart = (Chart)commonEntity;
                    if (chart.IsDataLinkChart())
                    {
                        // The chart-only property IDs are removed first when given, then the
                        // target IDs. The sign of the combined result picks the action: a positive
                        // count rebuilds the chart, a negative result converts it, and zero leaves
                        // it as it is.
                        int deleteResult = 0;
                        if (chartPropertyIDs != null)
                        {
                            deleteResult = chart.DeletePropertiesFromDataLinkSetting(type, chartPropertyIDs, new List<string>());
                        }
                        int targetResult = chart.DeletePropertiesFromDataLinkSetting(type, targetPropertyIDs, new List<string>());
                        // The target result is used when nothing was removed for the chart-only
                        // IDs, or when the target removal failed. For example, 0 and 2 gives 2
                        // (rebuild), 2 and 0 stays 2 (rebuild), 2 and -1 gives -1 (convert), and
                        // -1 and 3 stays -1 (convert).
                        if (deleteResult == 0 || targetResult < 0)
                        {
                            deleteResult = targetResult;
                        }

                        if (deleteResult > 0)
                        {
                            rebuildCharts.Add(chart);
                        }
                        else if (deleteResult < 0)
                        {
                            convertEntities.Add(chart);
                        }
                    }
                }
            }

            // Charts are rebuilt together in one call, before any other entity is converted or
            // deleted.
            if (rebuildCharts.Count > 0)
            {
                RebuildDataLinkCharts(rebuildCharts, true);
            }

            //汎用図形に変換して元のEntityを削除する
            DbEntities deleteEntities = new DbEntities();
            // The list is reused for each chart and cleared before each conversion, so groups from
            // an earlier chart are not grouped again.
            List<DbEntities> chartEntitiesList = new List<DbEntities>();
            foreach (DbEntity dbEntity in convertEntities)
            {
                RouteInfomationText routeText = dbEntity as RouteInfomationText;
                if (routeText != null)
                {
                    DbEntities generalEntities = new DbEntities();
                    // A route text without an owning drawing surface is converted onto the current
                    // viewport.
                    IDrawingSurface drawingSurface = routeText.OwnerDrawingSurface;
                    if (drawingSurface == null)
                    {
                        drawingSurface = CurrentViewport;
                    }
                    ConvertRouteInfomationTextToGeneral(drawingSurface, routeText, generalEntities);
                    // The route text is deleted only when the conversion produced at least one
                    // general entity. Otherwise the route text is kept.
                    if (generalEntities.Count > 0)
                    {
                        deleteEntities.Add(routeText);
                    }
                }

                Chart chart = dbEntity as Chart;
                if (chart != null)
                {
                    chartEntitiesList.Clear();
                    // The chart may produce several entity sets. Each non-null set is grouped so
                    // that it stays together, and the chart itself is always deleted afterwards.
                    chart.ConvertToChartEntity(chartEntitiesList);
                    foreach (DbEntities chartEntities in chartEntitiesList)
                    {
                        if (chartEntities != null)
                        {
                            Grouping(chartEntities);
                        }
                    }
                    deleteEntities.Add(chart);
                }
            }

            // All replaced route texts and charts are deleted in one batch after every conversion
            // has finished.
            DeleteEntities(deleteEntities);
        }

        /// <summary>
        /// Same conversion with no type restriction, passed on as a null type.
        /// </summary>
        private void ConvertNewPropertyIDLinkEntity(string[] targetPropertyIDs, string[] chartPropertyIDs)
        {
            ConvertNewPropertyIDLinkEntity(null, targetPropertyIDs, chartPropertyIDs);
        }

        private void ConvertNewPropertyIDLinkEntityTo2025()
        {
            // Only links to these two SilentElbow properties are converted. Because no chart-only
            // IDs are given, each chart's action depends only on the result for these IDs.
            string[] targetPropertyIDs = new string[] { "SingleMark.SingleSize", "SingleMark.SingleScale" };
            ConvertNewPropertyIDLinkEntity(typeof(SilentElbow), targetPropertyIDs, null);

            GC.KeepAlive(this);
        }

        private void ConvertElectricWireHeightSymbolTo2025()
        {
            DbEntities deleteEntities = new DbEntities();
            // Every ElectricWireHeightSymbol is collected first and then deleted in one batch, so
            // none is left in the drawing.
            foreach (ElectricWireHeightSymbol heightSymbol in get_Entities(typeof(ElectricWireHeightSymbol)))
            {
                deleteEntities.Add(heightSymbol);
            }

            DeleteEntities(deleteEntities);
        }

        private void ConvertExternalArchiBaseLineTo2025()
        {
            foreach (Entities.Drawing.Viewport viewport in get_Entities(typeof(Entities.Drawing.Viewport)))
            {
                // The external architecture base line settings are cleared on every viewport
                // entity.
                viewport.ExternalArchiBaseLineSettings = null;
            }

            GC.KeepAlive(this);
        }

        private void ConvertDiffuserSingleScaleTo2025()
        {
            // Every diffuser's SingleScale is reset to 1 through its FacilityEntity base type.
            foreach (Diffuser diffuser in get_Entities(typeof(Diffuser)))
            {
                ((FacilityEntity)diffuser).SingleScale = 1;
            }

            GC.KeepAlive(this);
        }
    }
}
