/*
 * Holds the export object's setup and top-level flow. The constructor prepares empty caches and
 * the code tables used later for estimate data. CreateFileInstance opens a native model for the
 * chosen schema. CreateEntityInstance turns one drawing entity into a placed IFC element and then
 * attaches every enabled property set. SaveFile writes the model to disk and closes it. The
 * placement helpers build a lazily cached chain of site, building and storey at a given height,
 * and each entity's own placement hangs under a storey. CreateFileInstance must succeed first,
 * because instances are created against hModel, and SaveFile ends that model.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using ValleLia.Entities;
using ValleLia.Math;
using ValleLia.Tools;
using Application = ValleLia.Application;
using GuidExchangeSetting = ValleLia.Databases.GuidExchangeSetting;

namespace ValleLia.Commands.IFCdirect
{
    public partial class IfcFileExport
    {
        /// <summary>
        /// Property name for the main-axis value in the generated common set. Settings with
        /// PsetVersion below 2.0 get "main_vecter"; 2.0 and above get "main_vector". The sub-axis
        /// key below uses the same split, so the two must change together if the version threshold
        /// moves.
        /// </summary>
        private string PsetBEBridge_MainVectorKey
        {
            get
            {
                double psetVersion = ExportSettings.PsetVersion;
                // GC.KeepAlive(this) only keeps this instance reachable up to this point. It has
                // no effect on the value returned, and it recurs throughout the class for that
                // reason alone.
                GC.KeepAlive(this);
                if (psetVersion < 2.0)
                    return "main_vecter";
                return "main_vector";
            }
        }

        private string PsetBEBridge_SubVectorKey
        {
            get
            {
                double psetVersion = ExportSettings.PsetVersion;
                GC.KeepAlive(this);
                if (psetVersion < 2.0)
                    return "sub_vecter";
                return "sub_vector";
            }
        }

        /// <summary>
        /// Prefix put in front of every generated standard set name, such as Common, PipeCommon or
        /// EstimateData. Versions below 2.0 get the older prefix. IsSystemPsetName treats any name
        /// starting with it as reserved, so changing it also changes which imported and
        /// user-defined sets are skipped.
        /// </summary>
        private string PsetBEBridge_Hedder
        {
            get
            {
                double psetVersion = ExportSettings.PsetVersion;
                GC.KeepAlive(this);
                if (psetVersion < 2.0)
                    return "Pset_BE-Bridge_";
                return "BSJ_MEP_";
            }
        }

        public bool IsSJis
        {
            // The getter's bool is marshalled as a single byte for native callers; the value
            // itself is just ExportSettings.StringTypeSJis.
            [return: MarshalAs(UnmanagedType.U1)]
            get
            {
                var result = ExportSettings.StringTypeSJis;
                GC.KeepAlive(this);
                return result;
            }
        }

        /// <summary>
        /// PsetVersion, IFCSchemaVersion and PrefixRebroPset are plain read-throughs of
        /// ExportSettings. The constructor does not assign that field, so the caller must set it
        /// before any of these are read.
        /// </summary>
        public double PsetVersion
        {
            get
            {
                var result = ExportSettings.PsetVersion;
                GC.KeepAlive(this);
                return result;
            }
        }

        public IfcSchemaVersionInfo.Versions IFCSchemaVersion
        {
            get
            {
                var result = ExportSettings.IFCSchemaVersion;
                GC.KeepAlive(this);
                return result;
            }
        }

        public string PrefixRebroPset
        {
            get
            {
                var result = ExportSettings.PsetSettings.PrefixRebroPset;
                GC.KeepAlive(this);
                return result;
            }
        }

        /// <summary>
        /// このオブジェクトをもとに、新しい　IfcFileExport を初期化します。
        /// </summary>
        /// <param name="command"></param>
        public IfcFileExport(Command command)
        {
            this.command = command;
            // Every cache starts empty for each instance. Shared IFC entities such as points,
            // directions and placements are therefore reused only within the model this instance
            // writes.
            floorRelEntities = new Dictionary<string, IfcEntities>();
            layerRelEntities = new Dictionary<string, IfcEntities>();
            cacheRepresentationMap = new Dictionary<string, IfcEntity>();
            cacheColors = new Dictionary<int, IfcEntity>();
            cacheAxis2Placement2D = new Dictionary<string, IfcEntity>();
            cacheCartesianPoint2D = new Dictionary<string, IfcEntity>();
            cacheDirection2D = new Dictionary<string, IfcEntity>();
            cacheAxis2Placement3D = new Dictionary<string, IfcEntity>();
            cacheCartesianPoint = new Dictionary<string, IfcEntity>();
            cacheDirection = new Dictionary<string, IfcEntity>();
            cacheProperty = new Dictionary<string, IfcEntity>();
            cacheBuildingStorey = new Dictionary<string, IfcEntity>();
            cacheBuildingStoreyPlacements = new Dictionary<double, IfcEntity>();
            cacheWallMaterial = new Dictionary<double, IfcEntity>();
            // guids is handed to IfcEntity.GetUID every time a GlobalId is made.
            guids = new StringCollection();
            DrawingSurface = new ValleLia.Drawing.ShadingDrawingSurface();
            Divide = new DivideSetting();

            // Captured once, so every timestamp that GetTimeStamp derives for this export is the
            // same instant.
            tiCreateDate = DateTime.Now;

            constructionPlaceCodes = new Dictionary<string, int>();
            // Seeds the place-code table from the named value list, mapping each item name to its
            // integer value. Dictionary.Add throws on a repeated name, so names in that list must
            // be unique. Pset_BEBridge_EstimateData later extends this table.
            string key = "IfcConstructionPlaceCodes";
            foreach (var item in Application.ValueLists[key])
            {
                constructionPlaceCodes.Add(item.Name, StringConvert.ToInt32(item.Value));
            }
            constructionItemCodes = new Dictionary<string, int>();
            // Item codes are numbered 1, 2, 3 and so on, in the order the zone category lists its
            // zones. A repeated zone name keeps the larger number, because the indexer overwrites.
            // With no such category the table starts empty, and new names are numbered from 1
            // later.
            string zoneSettingName = "工事項目";
            ZoneCategory zoneCategory = this.command.Database.ZoneSetting[zoneSettingName];
            if (zoneCategory != null)
            {
                int constructionItemCodeCount = 0;
                for (int k = 0; k < zoneCategory.Count; k++)
                {
                    constructionItemCodeCount += 1;
                    constructionItemCodes[zoneCategory[k].Name] = constructionItemCodeCount;
                }
            }
            GC.KeepAlive(this);
        }

        /// <summary>
        /// このインスタンスで、IFCファイルを作成します。
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        public bool CreateFileInstance(string file)
        {
            fileName = file;
            IntPtr schemaPtr;
            unsafe
            {
                // Chooses the EXPRESS schema file: the IFC4 file by default, and the IFC2X3 file
                // only when the schema setting is V2x3. The native call takes an ANSI char
                // pointer, hence the HGlobal string.
                schemaPtr = Marshal.StringToHGlobalAnsi(Application.Directories.Files + "IFC4_ADD2_TC1.exp");
                if (ExportSettings.IFCSchemaVersion == IfcSchemaVersionInfo.Versions.V2x3)
                    schemaPtr = Marshal.StringToHGlobalAnsi(Application.Directories.Files + "IFC2X3_TC1.exp");

                var pSchemaName = (sbyte*)schemaPtr.ToPointer();
                // The native model handle is kept in hModel. A positive handle means the model was
                // created, and that is what the return value reports.
                hModel = Module1.sdaiCreateModelBN(1, 0, pSchemaName);
            }
            Marshal.FreeHGlobal(schemaPtr);
            GC.KeepAlive(this);
            return hModel > 0;
        }

        /// <summary>
        /// このインスタンスが作成するエンティティに要素データを追加し、インスタンスを返します。
        /// </summary>
        /// <param name="entity"></param>
        /// <param name="expData"></param>
        /// <param name="isUnion"></param>
        /// <param name="isContainExternal"></param>
        /// <param name="format"></param>
        /// <param name="guidSetting"></param>
        /// <param name="entityTreeNodes"></param>
        /// <param name="isInsulationReplaceDiameter"></param>
        /// <returns></returns>
        public IfcEntity CreateEntityInstance(Entity entity, IfcExportData expData, [MarshalAs(UnmanagedType.U1)] bool isUnion, [MarshalAs(UnmanagedType.U1)] bool isContainExternal, string[] format, GuidExchangeSetting guidSetting, EntityTreeNodes entityTreeNodes, [MarshalAs(UnmanagedType.U1)] bool isInsulationReplaceDiameter)
        {
            string ifcTypeClass = null;

            // The base point is adjusted first, because both the geometry built next and the
            // placement added later read expData.BasePoint.
            ConvertExportBasePoint(entity, expData);

            ifcTypeClass = null;
            // GetProductDefinitionShape fills ifcTypeClass through ref, and CreateIfcEntityClass
            // needs that value to pick the IFC class. These two calls must stay in this order.
            IfcEntity productDefinitionShape = GetProductDefinitionShape(entity, expData, isUnion, isInsulationReplaceDiameter, ref ifcTypeClass);

            IfcEntity ifcEntity = CreateIfcEntityClass(entity, ifcTypeClass);

            // Starts an empty list of exported set names. AddPsetIfcInfo, called last, skips any
            // imported set whose name is already in it.
            ifcEntity.ExportPset = new StringCollection();

            // The default name is the entity name in 【】 brackets followed by the appellation. For
            // example, EntityName Pipe and Appellation Supply give 【Pipe】Supply.
            string name = "【" + entity.EntityName + "】" + entity.Appellation;

            // Beams with beam numbering enabled are named by their beam number code instead; a
            // null code is written as an empty name.
            if (ifcEntity.IsBeam())
            {
                var beNum = entity as IBeamNumber;
                if (beNum != null && beNum.EnableBeamNumber)
                {
                    name = beNum.BeamNumberCode;
                    if (name == null)
                        name = "";
                }
            }
            // Spaces made from a Zone entity take the zone name as both Name and LongName, with
            // fixed composition and interior/exterior enum values.
            if (ifcEntity.IsSpace())
            {
                if (typeof(ValleLia.Entities.General.Zone).IsInstanceOfType(entity))
                {
                    name = ((entity as ValleLia.Entities.General.Zone).ZoneName);
                    ifcEntity.AddString("LongName", name);
                    ifcEntity.AddEnum("CompositionType", "ELEMENT");
                    ifcEntity.AddEnum("InteriorOrExteriorSpace", "NOTDEFINED");
                }
            }
            ifcEntity.AddString("Name", name);
            ifcEntity.AddString("Description", entity.EntityCategory);
            // Representation is written only when geometry was produced; the placement and the
            // storey grouping are added either way.
            if (productDefinitionShape != null)
            {
                ifcEntity.AddEntity("Representation", productDefinitionShape);
            }
            ifcEntity.AddEntity("ObjectPlacement", GetEntityInstancePlacement(expData));
            // Registers the element under its base floor name so it can be grouped per storey
            // later.
            AddFloorRelEntity(ifcEntity, expData.BaseFloorName);

            // Outside the academic option, the equipment-standard sets are written when a format
            // record exists and the class allows them. With no record, the debug flag instead
            // reports classes that should have received them.
            if (Application.Info.AcademicOption == false)
            {
                var ifcEntityClass = entity.GetIfcEntityClass(ifcTypeClass, ExportSettings.IFCSchemaVersion);
                if (format != null && ifcEntityClass.IsOutputPsetCEQ)
                {
                    AddPsetCEQ(entity, ifcEntity, format);
                }
                // IfcDirectデバッグ
                else if (Application.get_Debug("Ifcデバッグ"))
                {
                    var ifcInfo = Application.IfcEntityInfosDic[ExportSettings.IFCSchemaVersion].GetIfcEntityInfo(ifcEntityClass.EntityClass);
                    if (ifcInfo != null && ifcInfo.IsOutputPsetCEQ)
                    {
                        Application.Message.Debug("設備IFCデータ利用標準の保存に失敗しました。要素クラス=" + ifcEntityClass.EntityClass + " , タイプクラス=" + ifcEntityClass.TypeClass + " [" + entity.ID + "]");
                    }
                }
            }

            // Each adder checks its own setting and returns early when that setting is off.
            // AddPsetIfcInfo runs last and compares against ExportPset.
            AddPsetRebroPartsData(entity, ifcEntity);
            AddPsetRebroCustomProperty(entity, ifcEntity);
            AddPsetRebroZone(entity, ifcEntity, isContainExternal);
            AddPsetRebroSystem(entity, ifcEntity, entityTreeNodes);
            AddPsetRebroLightDistribution(entity, ifcEntity);
            AddPsetRebroFabrication(entity, ifcEntity);
            AddPsetRebroFireCompartmentPenetration(entity, ifcEntity);
            AddPsetUserSetting(entity, ifcEntity, entityTreeNodes);
            AddPsetLuminousPlanner(entity, ifcEntity, ExportSettings.IFCSchemaVersion);
            AddPsetIfcInfo(entity, ifcEntity);
            return ifcEntity;
        }

        /// <summary>
        /// ツリーノードに配下の要素IDがIFCエンティティリストに含まれているかをチェックします。
        /// </summary>
        /// <param name="treeNode"></param>
        /// <param name="createIfcEntitiesDic"></param>
        /// <param name="isCreate"></param>
        public void CheckCreateIfcSystem(EntityTreeNode treeNode, Dictionary<uint, Dictionary<uint, IfcEntity>> createIfcEntitiesDic, ref bool isCreate)
        {
            // Depth-first search that sets isCreate as soon as any leaf under treeNode lists an
            // entity ID, grouped by external ID, that is present in createIfcEntitiesDic. Every
            // call first tests isCreate, so remaining siblings return at once after a hit. A
            // caller that passes true gets no work done.
            if (!isCreate)
            {
                if (treeNode.Nodes.Count == 0)
                {
                    foreach (var externalID in treeNode.Ids.Keys)
                    {
                        if (createIfcEntitiesDic.ContainsKey(externalID))
                        {
                            foreach (var id in treeNode.Ids[externalID])
                            {
                                if (createIfcEntitiesDic[externalID].ContainsKey(id))
                                {
                                    isCreate = true;
                                    GC.KeepAlive(this);
                                    return;
                                }
                            }
                        }
                    }
                }
                else
                {
                    foreach (var childNode in treeNode.Nodes)
                    {
                        CheckCreateIfcSystem(childNode, createIfcEntitiesDic, ref isCreate);
                    }
                }
            }
        }

        /// <summary>
        /// モデルを物理ファイルへ保存し、成功したら true を返します。
        /// </summary>
        /// <returns></returns>
        [return: MarshalAs(UnmanagedType.U1)]
        unsafe public bool SaveFile()
        {
            // With no model, or with a model already saved and closed, this returns false without
            // touching the disk.
            if (hModel <= 0)
                return false;

            IntPtr ptr = Marshal.StringToHGlobalUni(fileName);
            var p = (char*)ptr.ToPointer();

            // The file name is passed as a UTF-16 pointer to the Unicode save call.
            Module1.sdaiSaveModelBNUnicode(hModel, p);

            Marshal.FreeHGlobal(ptr);

            // The model is closed and hModel is reset to 0 right after saving, so a second
            // SaveFile call returns false. Any exception thrown by the close is swallowed.
            try
            {
                long model = this.hModel;
                if (model > 0)
                    Module1.sdaiCloseModel(model);
                this.hModel = 0;
            }
            catch (Exception)
            {
            }

            // Success is judged only by whether a file exists at fileName after the save.
            var result = System.IO.File.Exists(fileName);
            GC.KeepAlive(this);
            return result;
        }

        private long GetTimeStamp()
        {
            // Seconds since the Unix epoch in UTC: whole days times 86400, plus the UTC time of
            // day in seconds. For one day plus 01:02:03 after the epoch, this gives 86400 + (62 ×
            // 60 + 3) = 86400 + 3723 = 90123.
            DateTime utc = tiCreateDate.ToUniversalTime();
            TimeSpan span = (utc - new DateTime(1970, 1, 1, 0, 0, 0));
            int daySeconds = span.Days * 86400;
            int hourMinutes = utc.Hour * 60;
            int minuteSeconds = (utc.Minute + hourMinutes) * 60;
            int seconds = utc.Second + minuteSeconds;
            GC.KeepAlive(this);
            return seconds + daySeconds;
        }

        private IfcEntity GetBuildingPlacement()
        {
            // Created once on first use, at the origin with the default axes and with the site
            // placement as parent.
            if (ifcBuildingPlacement == null)
            {
                Point xDir = Point.XVector, zDir = Point.ZVector, org = Point.Empty;
                ifcBuildingPlacement = GetLocalPlacement(org, zDir, xDir, GetSitePlacement());
            }
            return ifcBuildingPlacement;
        }

        private IfcEntity GetBuildingStoreyPlacement(double height)
        {
            IfcEntity placement = null;
            // One storey placement per distinct floor height, cached by the exact double value.
            // Each is a pure Z offset under the building placement; for example, height 3000 gives
            // a placement at (0, 0, 3000).
            if (!cacheBuildingStoreyPlacements.TryGetValue(height, out placement))
            {
                Point org = new Point(0, 0, height);
                Point xDir = Point.XVector, zDir = Point.ZVector;
                placement = GetLocalPlacement(org, zDir, xDir, GetBuildingPlacement());
                cacheBuildingStoreyPlacements[height] = placement;
            }
            GC.KeepAlive(this);
            return placement;
        }

        private IfcEntity GetSitePlacement()
        {
            // The site placement is the root of the placement chain and has no parent.
            if (ifcSitePlacement == null)
            {
                Point xDir = Point.XVector, zDir = Point.ZVector, org = Point.Empty;
                ifcSitePlacement = GetLocalPlacement(org, zDir, xDir, null);
            }
            GC.KeepAlive(this);
            return ifcSitePlacement;
        }
    }
}
