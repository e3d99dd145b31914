/*
 * Imports IFC entities into the drawing as a partial of the DWG import command, and can also load
 * a DWG/DXF file alongside them. ReadFile walks the ifcEntities list once. For each IFC entity it
 * builds drawing entities, attaches IFC information, applies grouping and counts totals and
 * successes by name. After the loop it runs whole-drawing passes for joints, layers, layout and
 * the entity tree. The DWG settings dialog is created in InitializeDWGSettingDialog, edited
 * through the button handler and filled from stored parameters by AcquireDWGParameters; ImportDWG
 * copies its final values into fields before LoadFileCEQ runs, and both ImportDWG and the handler
 * do nothing while dwgSettingDlg is null.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;
using ValleLia.Commands.DWGdirect;
using ValleLia.Databases;
using ValleLia.Drawing;
using ValleLia.Entities;
using ValleLia.Entities.Drawing;
using ValleLia.Entities.Facility;
using ValleLia.Entities.FacilityItems;
using ValleLia.Math;
using ValleLia.Tools;
using Layer = ValleLia.Entities.Drawing.Layer;

namespace ValleLia.Commands.IFCdirect
{
    public partial class Import : DWGdirect.Import
    {
        /// <summary>
        /// Runs the whole IFC read. Per-run counters and group maps are reset first, so a repeated
        /// call starts from empty tallies. Format, floor heights, property sets and type classes
        /// are set on ifcFile before the loop that creates entities. Passes that need every entity
        /// to exist first, such as joint GUIDs, envelope, layout, layer names, opacities and the
        /// entity tree, run after the loop.
        /// </summary>
        private void ReadFile()
        {
            // Opens the import log for this file. WriteLogEnd at the end closes it, and each
            // entity writes its P21 ID and class to it in between.
            importSettings.WriteLogInit(fileNameArg);
            // Collects shape error texts, per-key error counts stored under keys prefixed "Err:",
            // and exception entries; SetMessage shows them at the end of an interactive import.
            Dictionary<string, string> debugMessageDictionary = new Dictionary<string, string>();

            // Per-run state. entityCounter counts every processed entity by name,
            // entityCounterSuccess counts only those marked as created, and UnitEntityGroupsP21
            // maps a parent's P21 ID to one shared group ID.
            entityCounter = new Dictionary<string, int>();
            entityCounterSuccess = new Dictionary<string, int>();
            UnitEntityGroupsP21 = new Dictionary<string, uint>();
            UserPartsItems = new Dictionary<string, List<UserPartsItem>>();
            indexOfZoneColor = 0;
            // Wall and floor material lists loaded from application settings are passed to
            // SetWallInfo and SetFloorMaterialInfo together with the user lists held in
            // ArchiInfoSettings.
            WallInfos autoWallInfoList = new WallInfos();
            autoWallInfoList.Load(Application.Settings);
            FloorMaterialInfos floorMaterialInfoList = new FloorMaterialInfos();
            floorMaterialInfoList.Load(Application.Settings);

            string title = "読み込み";
            // The bar's range is the entity count and PerformStep runs once per iteration, skipped
            // entities included, so the bar is full after the last entity.
            Application.ProgressBar.Start(false, title, 0, ifcEntities.Count, 1, 1000);
            //フォーマットの設定
            if (!importSettings.DebugIfcEngineUseOldMode)
            {
                // The debug old-mode flag chooses between SetFormat and ResetFormat; exactly one
                // of them runs before any shape is read.
                ifcFile.SetFormat();
            }
            else
            {
                ifcFile.ResetFormat();
            }
            //仮想床の高さを設定する。
            SetFloorHeight();
            //PropertySetの設定
            ifcFile.SetEntityPropertySet();
            //TypeClassの設定
            ifcFile.SetTypeClass();


            // シート名リストの設定
            var set = importSettings;
            // Without the sheet-name flag, a name list left from earlier use is cleared so it is
            // not applied to this file.
            if (!set.FlagTfasSheetName)
            {
                // TFASからのシート名指定がなければ、リセットしておく
                set.TfasSheetName.Clear();
            }
            // When isFromFilder is set, sheet names are taken from the IFC file instead.
            if (isFromFilder)
            {
                // FILDERからシート名取得する
                ifcFile.SetFilderSheetName();
            }

            //工事用付帯設備エクスポートファイル読み込み
            ReadCEQFile();

            // Shape item colours are read once here, before the per-entity loop.
            shapeItemColors = this.ifcFile.GetShapeItemColors();
            DebugOpeningNotMake();

            // キャッシュクラス
            CacheCfsFaces cacheCfsFaces = new CacheCfsFaces();
            // Caches filled by SetArchitectureEntity across the loop: openings, doors, windows,
            // opening-make entities, and a buffer-export-mode map keyed by entity ID.
            // SetupAutoEnvelope and SetLayerOpacities use them after the loop.
            Dictionary<uint, int> cacheArchiItemsBufferExportMode = new Dictionary<uint, int>();
            DbEntities cacheArchiEntitiesOpenings = new DbEntities();
            var cacheArchiEntitiesDoors = new List<Entity>();
            var cacheArchiEntitiesWindows = new List<Entity>();
            var cacheArchiEntitiesOpeningMake = new List<Entity>();
            // GUIDs of the processed IFC entities, each stored once, later passed to
            // SetAutoGenerationJointGUID.
            StringCollection cacheAddIDs = new StringCollection();
            // Maps each IFC P21 ID to the IDs of the drawing entities made from it. It is used to
            // build the entity tree and the estimate-data tree.
            Dictionary<string, List<uint>> cacheEntityTreeIDsList = new Dictionary<string, List<uint>>();
            // Machine user parts gathered for ConvertPartsBetweenNearShapes, which runs once all
            // entities exist.
            List<UserPart> cacheMachineUserParts = new List<UserPart>();


            // The face cache is cleared whenever the entity class changes, so cached faces are
            // reused only among consecutive entities of the same class. For example, the sequence
            // wall, wall, slab clears the cache at the first wall (the class differs from the
            // empty start value) and again at the slab.
            string cacheEntityClass = "";
            for (int i = 0; i < ifcEntities.Count; i++)
            {
                IfcEntity ifcEntity = ifcEntities[i];

                if (cacheEntityClass != ifcEntity.EntityClass)
                {
                    cacheEntityClass = ifcEntity.EntityClass;
                    cacheCfsFaces.Clear();
                }
                // The list slot is released before processing. The local ifcEntity still holds the
                // entity for the rest of this iteration, including the counting after the try
                // block.
                ifcEntities[i] = null;
                // isEntityCreate decides whether the success counter is increased after the try
                // block; the catch sets it back to false.
                bool isEntityCreate = false;
                try
                {
                    Application.ProgressBar.PerformStep();

                    // For entities where IsStepEntity is true, continue leaves the iteration
                    // before the per-name counting after the try block, so they appear in neither
                    // counter even though the progress bar has already stepped.
                    if (IsStepEntity(ifcEntity))
                    {
                        continue;
                    }
                    importSettings.WriteLog(ifcEntity.P21ID + "," + ifcEntity.EntityClass);
                    CreateEntityList ents = new CreateEntityList();

                    // 工事用付帯設備全体で作成されるグループ化用のエンティティリスト
                    CreateEntityList entGroupOnlyCEQ = new CreateEntityList();
                    bool isCEQ = false;
                    bool isUnionFlange = false;
                    bool isDivideFlange = false;
                    bool isMachine = false;
                    // GetCEQItem looks up the construction-equipment item for this P21 ID, fills
                    // entGroupOnlyCEQ with its group entities and sets the four flags by
                    // reference.
                    CEQItem ceqItem = this.GetCEQItem(ifcEntity.P21ID, entGroupOnlyCEQ, ref isCEQ, ref isUnionFlange, ref isDivideFlange, ref isMachine);
                    // Only a plain CEQ item counts as created without building shapes. Union
                    // flanges, divided flanges and machines still go through shape creation below;
                    // for example, isCEQ true with isMachine true gives false here.
                    isEntityCreate = isCEQ && !isUnionFlange && !isDivideFlange && !isMachine;
                    if (!isEntityCreate)
                    {
                        #region 工事用付帯設備のIDの場合、
                        if (ceqItem != null)
                        {
                            CEQPipeItem pipe = ceqItem.Pipe;
                            if ((pipe != null) && (pipe.EntityJoint != null))
                            {
                                // The CEQ pipe's joint takes this IFC entity's GUID.
                                ceqItem.Pipe.EntityJoint.GUID = ifcEntity.GUID;
                            }
                        }
                        #endregion
                        IfcShapeItems shapeRepresentation = null;
                        IfcRelVoidsItems ifcMapItems = null;
                        // GetShapeData fills the shape representation and the map-item table for
                        // this entity, using the per-class face cache.
                        GetShapeData(ifcEntity, ref shapeRepresentation, ref ifcMapItems, cacheCfsFaces);

                        // マップアイテム対応
                        bool isMapItemCreated = false;
                        IfcRelVoidsItem ifcMapItem = null;
                        // A map item already prepared for this P21 ID replaces shape creation. An
                        // opening then counts as created without adding entities, unless debug
                        // opening creation is on. A fixture reuses its prepared FixtureEntity.
                        if (ifcMapItems != null && ifcMapItems.TryGetValue(ifcEntity.P21ID, ref ifcMapItem))
                        {
                            if (ifcEntity.IsOpeningElement() && ifcMapItem.isCreateOpening && !importSettings.DebugOpeningEntityCreate)
                            {
                                isEntityCreate = true;
                                isMapItemCreated = true;
                            }
                            else if (ifcEntity.IsFixture() && ifcMapItem.isCreateFixture)
                            {
                                ents.Add(ifcMapItem.FixtureEntity);
                                isEntityCreate = true;
                                isMapItemCreated = true;
                            }
                        }

                        if (!isMapItemCreated)
                        {
                            // Normal path: CreateIfcEntity builds entities into ents and reports
                            // whether anything was created.
                            isEntityCreate = this.CreateIfcEntity(ifcEntity, shapeRepresentation, ifcMapItems, ents, debugMessageDictionary);

                            // If the shape has errors or requests an automatic mesh, every entity
                            // just created is deleted. When the representation has items, a mesh
                            // built by the IFC engine takes their place. isEntityCreate becomes
                            // true only if that mesh yields entities; otherwise it keeps the value
                            // returned by CreateIfcEntity, even though ents is now empty.
                            if (shapeRepresentation.ErrorShape || shapeRepresentation.AutoCreateMesh)
                            {
                                foreach (Entity ent in ents)
                                {
                                    ent.Delete();
                                }
                                ents.Clear();

                                List<Entity> ents2 = null;
                                if (shapeRepresentation.Count > 0 && ifcEntity != null)
                                {
                                    // 作成できなかった形状をメッシュに.
                                    ents2 = this.CreateMeshEntityByIfcEngine(ifcEntity, shapeRepresentation, ifcMapItems);
                                    if (ents2 != null && ents2.Count > 0)
                                    {
                                        ents.AddRange(ents2);
                                        isEntityCreate = true;
                                    }
                                }
                            }

                            // Each shape error text is copied under its own key, and a running
                            // count is kept under "Err:" plus that key. For example, a stored
                            // count of "2" becomes "3" on the next entity with the same key.
                            foreach (string key in shapeRepresentation.ErrorText.Keys)
                            {
                                debugMessageDictionary[key] = shapeRepresentation.ErrorText[key];
                                string value = "Err:" + key;
                                string val = "";
                                debugMessageDictionary.TryGetValue(value, out val);
                                int n = StringConvert.ToInt32(val) + 1;
                                debugMessageDictionary[value] = n.ToString();
                            }

                            if (!isInfiPoints)
                            {
                                // For union and divided flanges, every entity after the first is
                                // moved to the first entity's layer with pen colour 0; for a
                                // divided flange, that layer ID is first passed through
                                // GetCEQNotChangeLayerID. This step reads ents[0], so ents must
                                // hold at least one entity.
                                if (isUnionFlange || isDivideFlange)
                                {
                                    uint firstEntityLayerID = ents[0].LayerID;
                                    if (isDivideFlange)
                                    {
                                        // 分岐管
                                        firstEntityLayerID = this.GetCEQNotChangeLayerID(firstEntityLayerID);
                                    }

                                    if (ents.Count > 1)
                                    {
                                        for (int k = 1; k < ents.Count; k++)
                                        {
                                            ents[k].LayerID = firstEntityLayerID;
                                            ents[k].PenColor = 0;
                                        }
                                    }
                                }
                            }
                        }
                        // Every entity that goes through the shape path is reported to the Excel
                        // report with its shape representation and resulting entities, whether or
                        // not creation succeeded.
                        this.importSettings.ExcelReport.AddEntity(ifcEntity, shapeRepresentation, ents.GetEntityList());
                    }
                    else if (ceqItem != null)
                    {
                        // For a plain CEQ item, the paint flag is applied to every facility entity
                        // tied to it. These are the group entities, then either its diffuser or
                        // its node entity (plus bend route entities for a flexible divide), and
                        // any notch node entity. The notch entity is also added to the group list,
                        // so it ends up in ents.
                        if (!ceqItem.IsArchitectureItem && !ceqItem.IsMachineItem)
                        {
                            DbEntities ceqEntities = new DbEntities();
                            foreach (Entity groupEntity in entGroupOnlyCEQ)
                            {
                                var facilityEntity = groupEntity as FacilityEntity;
                                if (facilityEntity != null)
                                {
                                    ceqEntities.Add(facilityEntity);
                                }
                            }

                            Diffuser diffuser = ceqItem.Diffuser != null ? ceqItem.Diffuser.Entity : null;
                            if (diffuser != null)
                            {
                                ceqEntities.Add(diffuser);
                            }
                            else
                            {
                                ContainerNode node = ceqItem.Facility.Node;
                                if (node != null)
                                {
                                    var nodeEntity = this.FindEntity(node.ID) as FacilityEntity;
                                    if (nodeEntity != null)
                                    {
                                        ceqEntities.Add(nodeEntity);
                                        if (ceqItem.IsFlexibleDivide)
                                        {
                                            DbEntities bendRouteEntities = nodeEntity.GetBendRouteEntities();
                                            if (bendRouteEntities != null)
                                            {
                                                ceqEntities.Add(bendRouteEntities);
                                            }
                                        }
                                    }
                                }
                            }

                            ContainerNode notchNode = ceqItem.GetNotchNode();
                            if (notchNode != null)
                            {
                                var notchEntity = this.FindEntity(notchNode.ID) as FacilityEntity;
                                if (notchEntity != null)
                                {
                                    ceqEntities.Add(notchEntity);
                                    entGroupOnlyCEQ.Add(notchEntity);
                                }
                            }

                            foreach (DbEntity ceqEntity in ceqEntities)
                            {
                                var facilityEntity = ceqEntity as FacilityEntity;
                                if (facilityEntity != null)
                                {
                                    facilityEntity.Paint = GetPaintFlag(ifcEntity);
                                }
                            }
                        }
                        else
                        {
                            // Architecture and machine items hold a single entity, and only that
                            // entity receives the paint flag.
                            Entity ceqEntity = ceqItem.Entity;
                            if (ceqEntity != null)
                            {
                                ceqEntity.Paint = GetPaintFlag(ifcEntity);
                            }
                        }
                    }

                    // Machines are built after the branch above. Their user part is kept for the
                    // near-shape pass that runs after the loop.
                    if (isMachine)
                    {
                        CreateMachineCEQ(ents, ifcEntity, ceqItem, entGroupOnlyCEQ);
                        cacheMachineUserParts.Add(ceqItem.Machine.Entity);
                    }

                    // User-part handling applies only to classes listed in
                    // importSettings.EntityIDs, and only when something was created.
                    // Fire-compartment proxies and parts never become user parts. Other classes
                    // become user parts when the third "|"-separated field of their EntityIDs
                    // entry is UserPart, for example "a|b|UserPart".
                    if (!importSettings.DebugUserPartNotCreate)
                    {
                        if (importSettings.EntityIDs.ContainsKey(ifcEntity.EntityClass) && ents.Count > 0)
                        {
                            string ObjectType = ifcEntity.GetString("ObjectType");

                            if ((ifcEntity.EntityClass == "IfcBuildingElementProxy" && ObjectType == "FireCompartment") || ObjectType == "FireCompartmentParts")
                            {
                                // For a FireCompartment, every polygon mesh has all its face edges
                                // made invisible; FireCompartmentParts entities pass through
                                // without change.
                                if (ObjectType == "FireCompartment")
                                {
                                    foreach (Entity entity in ents)
                                    {
                                        var polygonMesh = entity as ValleLia.Entities.General.PolygonMesh;
                                        if (polygonMesh != null)
                                        {
                                            ValleLia.Math.PolygonMesh shape = polygonMesh.GetShape();
                                            ValleLia.Math.Mesh.FaceEdgeFlags edgeFlags = ValleLia.Math.Mesh.FaceEdgeFlags.Invisible;

                                            for (int i2 = 0; i2 < shape.FaceCount; i2++)
                                            {
                                                var face = shape.GetAtFace(i2);

                                                // Edge indices 0 to 3 are set on each face. The
                                                // changes take effect only when SetShape writes the
                                                // modified shape back.
                                                for (int j2 = 0; j2 < 4; j2++)
                                                {
                                                    shape.SetAtEdgeFlag(i2, j2, edgeFlags);
                                                }
                                            }

                                            polygonMesh.SetShape(shape);
                                        }
                                    }
                                }
                            }
                            else
                            {
                                string[] arrEntityID = importSettings.EntityIDs[ifcEntity.EntityClass].Split('|');
                                if (arrEntityID.Length > 2 && arrEntityID[2] == "UserPart")
                                {
                                    CreateUserPart(ents, ifcEntity);
                                }
                            }
                        }
                    }

                    // This debug option adds a base-point marker, which then receives IFC
                    // information and grouping like the other entities.
                    if (importSettings.DebugEntBasePoint)
                    {
                        var basePointEnt = this.CreateDebugEntBasePoint(ifcEntity);
                        if (basePointEnt != null)
                        {
                            ents.Add(basePointEnt);
                        }
                    }

                    //工事用付帯設備システムの場合、一体化された工事用付帯設備システムとしてグループ化
                    ents.AddRange(entGroupOnlyCEQ.GetEntityList());

                    // The CEQ group entities were appended just before this, so the IFC
                    // information, GUID and import file type set here reach them as well.
                    if (ents.Count > 0)
                    {
                        for (int t = 0; t < ents.Count; t++)
                        {
                            if (!this.isInfiPoints)
                            {
                                // IFC information is attached only outside InfiPoints mode. A
                                // property set is generated only when the entity did not come with
                                // its original one.
                                bool isCreatePropertySet = !ents.GetOriginalPropertySet(t);
                                var ifcInfo1 = this.ifcFile.GetIfcInformation(ifcEntity, isCreatePropertySet, true, importSettings.DebugPsetAll);
                                ifcInfo1.IsAutoSelect = false;
                                ents[t].SetIfcInformation(ifcInfo1);
                                ents[t].GUID = ifcEntity.GUID;
                            }

                            Entity ent = ents[t];
                            if (ent != null)
                            {
                                // In InfiPoints mode with the paint flag set, the whole ents list
                                // is repainted on every pass of the outer loop, with the same
                                // result each time: without a CEQ item the paint is removed, and
                                // with one any unset paint becomes Paint.
                                if (this.isInfiPoints)
                                {
                                    ent.ImportFileType = Entity.ImportFileTypes.IfcInfiPoints;
                                    if (this.infiPointsPaintFlag)
                                    {
                                        for (int j = 0; j < ents.Count; j++)
                                        {

                                            if (ceqItem == null)
                                            {
                                                ents[j].Paint = PaintFlags.None;
                                            }
                                            else
                                            {
                                                if (ents[j].Paint == PaintFlags.None)
                                                {
                                                    ents[j].Paint = PaintFlags.Paint;
                                                }
                                            }
                                        }
                                    }
                                }
                                else
                                {
                                    // Outside InfiPoints mode, the import file type records
                                    // whether the entity came from a CEQ item.
                                    if (ceqItem != null)
                                    {
                                        ent.ImportFileType = Entity.ImportFileTypes.CEQ;
                                    }
                                    else
                                    {
                                        ent.ImportFileType = Entity.ImportFileTypes.IfcNonCEQ;
                                    }
                                }
                            }

                            //梁番号作成できる要素はここに記述
                            if (ifcEntity.IsBeam())
                            {
                                // Beams that support beam numbers take the IFC Name as their
                                // number code; an empty name leaves the existing code in place.
                                var beamNumber = ent as IBeamNumber;
                                if (beamNumber != null && beamNumber.EnableBeamNumber)
                                {
                                    var name = ifcEntity.GetString("Name");
                                    if (!string.IsNullOrEmpty(name))
                                    {
                                        beamNumber.BeamNumberCode = name;
                                    }
                                }
                            }


                        }
                    }

                    // Walls and slabs receive their info from both the user lists in
                    // ArchiInfoSettings and the lists loaded before the loop. Fire-proof structure
                    // and fire-compartment handling apply to both walls and slabs.
                    if (ifcEntity.IsWall())
                    {
                        SetWallInfo(ifcEntity, ents, importSettings.ArchiInfoSettings.WallInfoList, autoWallInfoList);
                    }
                    if (ifcEntity.IsSlab())
                    {
                        SetFloorMaterialInfo(ifcEntity, ents, importSettings.ArchiInfoSettings.FloorMaterialInfoList, floorMaterialInfoList);
                    }
                    if (ifcEntity.IsWall() || ifcEntity.IsSlab())
                    {
                        SetFireProofStructure(ifcEntity, ents, importSettings.ArchiInfoSettings.FireProofStructureList);
                    }
                    if (ifcEntity.IsWall() || ifcEntity.IsSlab())
                    {
                        CreateFireCompartment(ifcEntity, ents, importSettings.ArchiInfoSettings.FireCompartmentList);
                    }
                    string spaceClass = "IfcSpace";
                    if (ifcEntity.EntityClass == spaceClass && ents.Count > 0)
                    {
                        CreateIfcSpace(ifcEntity, ents);
                    }

                    // Entities whose parent is linked by a relation other than
                    // IfcRelAssignsToGroup share one group ID per parent P21 ID. The ID is created
                    // on first use and stored, so entities with that parent in later iterations
                    // join the same group. Entities flagged to keep their original grouping are
                    // left unchanged.
                    bool isUnitGroup = false;
                    if (ifcEntity.ParentEntity != null)
                    {
                        string rel3 = "IfcRelAssignsToGroup";
                        var hier3 = ifcEntity.ParentEntity;
                        string relClass3 = this.importSettings.ParentEntities[hier3.P21ID, ifcEntity.P21ID];
                        if (relClass3 != rel3)
                        {
                            string key = ifcEntity.ParentEntity.P21ID;
                            uint gid = 0;
                            if (!this.UnitEntityGroupsP21.TryGetValue(key, out gid))
                            {
                                gid = this.GetNewGroupID();
                                this.UnitEntityGroupsP21[key] = gid;
                            }
                            for (int j = 0; j < ents.Count; j++)
                            {
                                // Entities marked for grouping of their own keep it.
                                if (!ents.get_OriginalGrouping(j))
                                {
                                    ents[j].GroupID = gid;
                                }
                            }
                            isUnitGroup = true;
                        }
                    }

                    // Without a parent group, a result of two or more entities gets a new group of
                    // its own, again skipping entities that keep their original grouping.
                    if (!isUnitGroup && ents.Count > 1)
                    {
                        var gid = this.GetNewGroupID();
                        for (int j = 0; j < ents.Count; j++)
                        {
                            if (!ents.get_OriginalGrouping(j))
                            {
                                ents[j].GroupID = gid;
                            }
                        }
                    }

                    // This debug option draws a base mesh into a new group labelled with the
                    // entity's name and class.
                    if (importSettings.DebugBaseMesh)
                    {
                        var gid = this.GetNewGroupID();
                        string basename = string.Concat("Debug - ", ifcEntity.EntityName, " - ", ifcEntity.EntityClass);
                        CreateDebugBaseMesh(ifcEntity.EntityClass, basename, 1, gid, ifcEntity);
                    }
                    // Adds this entity's results to the opening, door, window and opening-make
                    // caches, then sets the union flange GUID and paint for the CEQ item.
                    SetArchitectureEntity(ifcEntity, ents, ref cacheArchiEntitiesOpenings, ref cacheArchiEntitiesDoors, ref cacheArchiEntitiesWindows, ref cacheArchiEntitiesOpeningMake, ref cacheArchiItemsBufferExportMode);
                    SetUnionFlangeGUIDAndPaint(ceqItem, ifcEntity.GUID, GetPaintFlag(ifcEntity));
                    if (!cacheAddIDs.Contains(ifcEntity.GUID))
                    {
                        cacheAddIDs.Add(ifcEntity.GUID);
                    }
                    cacheEntityTreeIDsList.Add(ifcEntity.P21ID, ents.GetEntityIDList());

                }
                catch (Exception ex)
                {
                    // Any exception marks the entity as not created and adds an entry to the
                    // message dictionary; processing continues with the next entity. For
                    // isFromFilder runs, BatchError is also set.
                    debugMessageDictionary.Add($"Exception:[{ifcEntity.P21ID}]{ifcEntity.EntityClass} - {ifcEntity.EntityName}", "");
                    Application.Message.Debug($"IFC Exception: [{ifcEntity.P21ID}]{ifcEntity.EntityClass} - {ifcEntity.EntityName} - {ex.Message}");
                    isEntityCreate = false;

                    if (isFromFilder)
                    {
                        this.BatchError = -12;
                    }
                }

                // The counting key is "Name - Class", or only the class when the name is empty;
                // for example, Name W1 with class IfcWall gives "W1 - IfcWall". Every entity that
                // reaches this point increases entityCounter, and entityCounterSuccess increases
                // only when isEntityCreate is true.
                string entityName = "";
                if (!string.IsNullOrEmpty(ifcEntity.EntityName))
                {
                    entityName = ifcEntity.EntityName + " - ";
                }
                entityName += ifcEntity.EntityClass;
                int counter = 0;
                this.entityCounter.TryGetValue(entityName, out counter);
                counter++;
                this.entityCounter[entityName] = counter;
                if (isEntityCreate)
                {
                    counter = 0;
                    this.entityCounterSuccess.TryGetValue(entityName, out counter);
                    counter++;
                    this.entityCounterSuccess[entityName] = counter;
                }
                importSettings.WriteLog(",,,entityCounterSuccess");
            }

            // After the loop: near-shape conversion of machine parts, then joint GUID generation
            // for the gathered GUIDs, then the import file type for the whole drawing.
            this.ConvertPartsBetweenNearShapes(cacheMachineUserParts);

            this.SetAutoGenerationJointGUID(cacheAddIDs);
            importSettings.WriteLog(",,,SetAutoGenerationJointGUID");
            if (this.isInfiPoints)
            {
                this.SetImportFileType(Entity.ImportFileTypes.IfcInfiPoints);
                // In InfiPoints mode with the paint flag set, every facility entity in the created
                // state that has no paint is set to Paint.
                if (this.infiPointsPaintFlag)
                {
                    foreach (var d in this.Entities)
                    {
                        if (d.IsStatusCreate)
                        {
                            var e = d as FacilityEntity;
                            if (e != null && e.Paint == PaintFlags.None)
                            {
                                e.Paint = PaintFlags.Paint;
                            }
                        }
                    }
                }
            }
            else
            {
                this.SetImportFileType(Entity.ImportFileTypes.CEQ);
            }
            if (importSettings.FlugArchitectureEnvelope)
            {
                // Envelope setup uses the opening cache built during the loop.
                this.SetupAutoEnvelope(cacheArchiEntitiesOpenings);
            }

            ArchiBaseLines baseLine = GetArchitectureBaseLine();

            // The layout is built from the architecture base line only for a normal import, not in
            // InfiPoints mode or when creating user parts.
            if (!isInfiPoints && !isCreateUserParts)
            {
                CreateLayout(baseLine);
            }
            if (isFromFilder)
            {
                ConvLayerNameForFilder();
            }
            else
            {
                ConvLayerName();
            }
            // Door, window and, in debug mode, opening-make entities have their layer opacities
            // set. Each group uses its own layer-name suffix together with the buffer-export-mode
            // map.
            SetLayerOpacities(cacheArchiEntitiesDoors, " (扉)", cacheArchiItemsBufferExportMode);
            SetLayerOpacities(cacheArchiEntitiesWindows, " (窓)", cacheArchiItemsBufferExportMode);
            if (importSettings.DebugOpeningEntityCreate)
            {
                SetLayerOpacities(cacheArchiEntitiesOpeningMake, " (開口)", cacheArchiItemsBufferExportMode);
            }

            // When the system is loaded, the entity tree built from the P21-to-entity-ID map is
            // saved into database settings for an external run, and otherwise handed to the entity
            // tree panel.
            if (importSettings.FlagLoadSystem)
            {
                EntityTreeNodes nodes = ifcFile.GetEntityTreeNodes(cacheEntityTreeIDsList);
                // 外部プログラムで動作中の場合
                if (IsExternalRun)
                {
                    var key = "EntityTreeProperty";
                    var settings = new EntityTreeSettings(Application.ValueLists[key]);
                    settings.AddValueLists(nodes);
                    settings.Save(Database.Settings);
                }
                // ValvavanCADで動作中の場合（システム階層パネルへの処理）
                else
                {
                    EntityTreePanel.SetEntityTreeNodes(nodes);
                }

            }

            // The estimate-data tree uses the same map whether or not the system flag is set.
            SetEntityTreeOfEstimateDatas(cacheEntityTreeIDsList);

            ReNewBaseFloorNameForChangedOwnPlanEntity();

            Application.ProgressBar.End();

            // Messages and the condition table are shown only for interactive, normal imports.
            if (!IsExternalRun && !isInfiPoints && !isCreateUserParts)
            {
                this.SetMessage(debugMessageDictionary);
                this.CEQImport_ShowMsg(this.ceqImportFile); // 取合条件表を表示する
            }
            // The face cache is cleared and, if it implements IDisposable, disposed.
            cacheCfsFaces.Clear();
            (cacheCfsFaces as System.IDisposable)?.Dispose();
            importSettings.WriteLogEnd();

            // Keeps this command object reachable until the read has fully finished.
            GC.KeepAlive(this);
        }

        /// <summary>
        /// Creates the DWG settings dialog in IFC mode and fills it from this command's layers,
        /// colours, file information and stored parameters. It then wires the main dialog's DWG
        /// button to open it. The dlg argument receives only EnableLoadDWG and the event handler;
        /// the DWG dialog is a new instance stored in dwgSettingDlg.
        /// </summary>
        private void InitializeDWGSettingDialog( ImportSettingsDialog dlg )
        {
            this.dwgSettingDlg = new DWGdirect.ImportSettingsDialog();

            this.dwgSettingDlg.WithIfcMode = true;
            this.dwgSettingDlg.HideControlsWithIFCExport( this.isDefaultPenWidth );
            this.dwgSettingDlg.LoadFontScaleSettings();
            this.dwgSettingDlg.FileLastName = "DWG";
            this.dwgSettingDlg.Layers = this.Layers;
            this.dwgSettingDlg.Colors = this.Colors;
            this.dwgSettingDlg.Comparer = this.GetLayerComparer( 3 );
            this.dwgSettingDlg.FileVersion = this.DXFVersion;
            this.dwgSettingDlg.FileName = Path.GetFileName( this.dxfFilePath );
            this.dwgSettingDlg.FileSize = this.GetFileSizeFormattedText( this.dxfFilePath );
            // The dialog gets a copy of importLayers, so its edits reach the command only when the
            // button handler or ImportDWG takes them back.
            this.dwgSettingDlg.ImportLayers = new Dictionary<string, string>( this.importLayers );
            this.dwgSettingDlg.SetViewNames( this.GetViewportNames( false ), this.GetImportDefaultViewportName() );
            this.AcquireDWGParameters( ValleLia.Application.Parameters, this.dwgSettingDlg );
            dlg.EnableLoadDWG = true;
            dlg.DWGSetting_ButtonClick += this.ImportSettingsDialogDWGSetting_ButtonClick;
            GC.KeepAlive( this );
        }
        /// <summary>
        /// Opens the DWG dialog modally. On OK, the edits are kept: font scales are saved, the
        /// layer map is taken over and the parameters are stored. On any other result, the dialog
        /// is restored to its previous view name, the stored font scales, a fresh copy of
        /// importLayers and the stored parameters, so the next opening shows the last accepted
        /// state.
        /// </summary>
        private void ImportSettingsDialogDWGSetting_ButtonClick( object sender, EventArgs e )
        {
            if( this.dwgSettingDlg != null ) // DWGパス変更して、他の設定をクリック時に再度ダイアログに入らない。
            {
                // The view name is captured before showing the dialog, because a cancel must
                // restore it.
                string viewName = this.dwgSettingDlg.ViewName;

                if( ValleLia.Application.ModalDialog.Show( this.dwgSettingDlg ) == DialogResult.OK )
                {
                    this.dwgSettingDlg.SaveFontScaleSettings();
                    this.importLayers = this.dwgSettingDlg.ImportLayers;
                    this.UpdateDWGParameters( ValleLia.Application.Parameters, this.dwgSettingDlg );
                }
                else
                {
                    this.dwgSettingDlg.ViewName = viewName;
                    this.dwgSettingDlg.LoadFontScaleSettings();
                    this.dwgSettingDlg.ImportLayers = new Dictionary<string, string>( this.importLayers );
                    this.AcquireDWGParameters( ValleLia.Application.Parameters, this.dwgSettingDlg );
                }
            }
        }

        /// <summary>
        /// Loads the DWG file alongside the IFC import, only when both a CEQ import file and the
        /// DWG dialog exist. Dialog values are copied into the command's fields before LoadFileCEQ
        /// runs.
        /// </summary>
        private void ImportDWG()
        {
            if( this.ceqImportFile != null && this.dwgSettingDlg != null )
            {
                this.layoutBasePoint = this.importSettings.BasePoint;
                this.viewportName = this.dwgSettingDlg.GetViewportName();
                this.importLayers = this.dwgSettingDlg.ImportLayers;
                this.sepMeasure = this.dwgSettingDlg.SepMeasure;
                this.fontScaleSettings = this.dwgSettingDlg.FontScaleSettings;
                this.colorByLayer = this.dwgSettingDlg.ColorByLayer;
                this.isPaintSolid = this.dwgSettingDlg.IsPaintSolid;
                this.widthNos = this.dwgSettingDlg.WidthNos;
                this.defaultWidth = this.dwgSettingDlg.DefaultWidth;
                this.loadLTScale = this.dwgSettingDlg.LTScale;
                this.usePolyline = this.dwgSettingDlg.UsePolyline;
                this.simplifyPolyline = this.dwgSettingDlg.SimplifyPolyline;
                this.composition = this.dwgSettingDlg.Composition;
                // This sentinel viewport name is treated like an empty name, and no specific
                // viewport is imported.
                if( !string.IsNullOrEmpty( this.viewportName ) && this.viewportName != "#####_CommonTopPlane_$$$$$" )
                {
                    this.importViewportName = this.viewportName;
                }
                else
                {
                    this.importViewportName = null;
                }

                this.layerCEQIDs = this.ceqImportFile.LayerCEQIDs;

                // Records whether the hidden bridge layer existed before loading; only when it did
                // not is the layer considered for deletion afterwards.
                bool deleteFlag = (this.FindLayerEntity( "BE-BRIDGE_HIDDEN_LAYER" ) == null);

                try
                {
                    double drawScale = this.ceqImportFile.DrawScale;
                    double scale;
                    // A positive draw scale is turned into its reciprocal, for example 200 gives
                    // 0.005; zero or a negative value falls back to 0.01.
                    if( drawScale > 0.0d )
                    {
                        scale = 1.0d / drawScale;
                    }
                    else
                    {
                        // 図面スケール設定がない場合は、スケールの初期値として 100で表記されている1/100の図面スケールを入れておく
                        scale = 0.01d;
                    }
                    uint newGroupID = 0;
                    Dictionary<string, DbEntities> retLayerEntities = new Dictionary<string, DbEntities>();
                    Dictionary<string, ValleLia.Math.Point> retModelSpaceLocations = new Dictionary<string, ValleLia.Math.Point>();
                    var file = this.ceqImportFile;

                    // インポート処理
                    if( this.LoadFileCEQ( this.dxfFilePath, file.LayerGrpName, false, file.DrawSize, scale,
                        file.Version, ".ifc", retLayerEntities, retModelSpaceLocations, ref newGroupID,this.cloudStorageService,this.cloudFilePath ) )
                    {
                        // After a successful load, the layer mask is applied to the layer mask
                        // entity.
                        this.layerMaskEntity.Mask = this.layerMask;
                    }
                    // Entities returned per layer that are still enabled are deleted again,
                    // whatever the load returned.
                    foreach( var ents in retLayerEntities.Values )
                    {
                        foreach( DbEntity ent in ents )
                        {
                            if( ent.IsStatusEnable )
                            {
                                ent.Delete();
                            }
                        }
                    }

                }
                catch( Exception )
                {
                }

                // Any exception in the load block is discarded, and this cleanup still runs. The
                // hidden layer is deleted only if it was absent before loading and now holds no
                // entities.
                if( deleteFlag )
                {
                    Layer layerEntity = this.FindLayerEntity( "BE-BRIDGE_HIDDEN_LAYER" );
                    if( layerEntity != null )
                    {
                        ValleLia.Tools.UInt32Counter layerCounter = this.GetEntityCountEveryLayer();
                        if( !layerCounter.ContainsKey( layerEntity.ID ) || layerCounter[layerEntity.ID] == 0 )
                        {
                            layerEntity.Delete();
                        }
                    }
                }
                GC.KeepAlive( this );
            }
        }

        /// <summary>
        /// Reads DWG option values under the "Cmd.IFCdirect.DWGImportSettingDialog." key prefix and
        /// uses the given defaults when a key is absent, for example SurfaceView true and PlaneView
        /// false. The stored ImpMeasure value goes to the Measure property.
        /// </summary>
        private void AcquireDWGParameters( SettingsProvider settings, DWGdirect.ImportSettingsDialog dlg )
        {
            string key = "Cmd.IFCdirect.DWGImportSettingDialog.";
            // DefaultWidth is stored as an unsigned 16-bit value and cast to short.
            dlg.DefaultWidth = (short)settings.GetUInt16( key + "DefaultWidth", 0 );
            dlg.SurfaceView = settings.GetBoolean( key + "SurfaceView", true );
            dlg.PlaneView = settings.GetBoolean( key + "PlaneView", false );
            dlg.AllView = settings.GetBoolean( key + "AllView", false );
            // The view name box is updated through dwgSettingDlg rather than dlg; in both calls
            // shown, they are the same object.
            this.dwgSettingDlg.SetViewNameBox( this.dwgSettingDlg.SurfaceView );
            dlg.ColorByLayer = settings.GetBoolean( key + "ColorByLayer", false );
            dlg.IsPaintSolid = settings.GetBoolean( key + "IsPaintSolid", true );
            dlg.LTScale = settings.GetBoolean( key + "LTScale", false );
            dlg.SepMeasure = settings.GetBoolean( key + "SepMeasure", true );
            dlg.Measure = settings.GetBoolean( key + "ImpMeasure", false );
            dlg.UsePolyline = settings.GetBoolean( key + "UsePolyline", false );
            dlg.SimplifyPolyline = settings.GetBoolean( key + "SimplifyPolyline", true );
            dlg.Composition = settings.GetBoolean( key + "Composition", true );
            GC.KeepAlive( this );
        }
    }
}
