/*
 * Builds the pieces that make up one exported element: zone groupings, IFC class instances with
 * their key attributes, local placements relative to floor storeys, geometry items from drawing
 * primitives, and the application-specific property sets. Most AddPset methods follow one pattern.
 * They check their setting, then walk the entity's property IDs, skipping those switched Off and
 * names already written. They create single or list value properties, and only then make a
 * property set and relate it to the element. floorRelEntities collects elements per base floor
 * name for the later per-storey grouping.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using ValleLia.Entities;
using ValleLia.Math;
using ValleLia.Primitives;
using ValleLia.Tools;
using Application = ValleLia.Application;
using Line = ValleLia.Primitives.Line;
using Arc = ValleLia.Primitives.Arc;
using Circle = ValleLia.Primitives.Circle;
using Ellipse = ValleLia.Primitives.Ellipse;
using EllipseArc = ValleLia.Primitives.EllipseArc;
using Point = ValleLia.Math.Point;
using PolygonMesh = ValleLia.Math.PolygonMesh;

namespace ValleLia.Commands.IFCdirect
{
    public partial class IfcFileExport
    {
        /// <summary>
        /// 要素に、ゾーン情報のIFCエンティティを返します。
        /// </summary>
        /// <param name="entity"></param>
        /// <param name="expData"></param>
        /// <param name="ifcEntity"></param>
        /// <returns></returns>
        unsafe public IfcEntity CreateZoneInstance(ValleLia.Entities.General.Zone entity, IfcExportData expData, IfcEntity ifcEntity)
        {
            IfcEntity zone = null;

            // IfcZone is created directly through the native API with an ANSI class name, and the
            // string is freed as soon as the instance exists.
            IntPtr ptr = Marshal.StringToHGlobalAnsi("IfcZone");
            var p = (sbyte*)ptr.ToPointer();
            var id = Module1.sdaiCreateInstanceBN(hModel, p);
            Marshal.FreeHGlobal(ptr);
            zone = new IfcEntity(hModel, id, ExportSettings);

            zone.AddString("Name", ""); //<- nameは後からつける
            zone.AddString("Description", "");
            zone.AddString("GlobalId", IfcEntity.GetUID(guids));
            zone.AddEntity("OwnerHistory", GetOwnerHistory());
            // The last Name written is the zone's ZoneName.
            zone.AddString("Name", entity.ZoneName);
            zone.AddString("Description", "");

            IfcEntity[] modelRepresentation = new IfcEntity[] { ifcEntity };
            // The given element becomes the only member assigned to this zone group.
            AddRelAssignsToGroupElementsOfZone(entity, zone, modelRepresentation);

            return zone;
        }

        /// <summary>
        /// 要素のIFC要素を作成して返します。
        /// </summary>
        /// <param name="targetType"></param>
        /// <param name="entity"></param>
        /// <param name="ifcEntityClass"></param>
        /// <returns></returns>
        unsafe private IfcEntity CreateIfcEntityClassKeyValue(IfcEntityInfo.EntityTypes targetType, Entity entity, IfcEntityClass ifcEntityClass)
        {
            IfcEntity entityInstance;
            IfcEntityInfo ifcEntityInfo = null;
            IntPtr pName = default(IntPtr);

            Dictionary<string, string> classKeyPropertyDic;
            // Entity targets use the entity class name and its key dictionary. Type targets use
            // the type class name and the type key dictionary, with schema info looked up by both
            // class names.
            if (targetType == IfcEntityInfo.EntityTypes.Entity)
            {
                pName = Marshal.StringToHGlobalAnsi(ifcEntityClass.EntityClass);
                ifcEntityInfo = Application.IfcEntityInfosDic[ifcEntityClass.IfcSchemaVersion].GetIfcEntityInfo(ifcEntityClass.EntityClass);
                classKeyPropertyDic = ifcEntityClass.DicEntityClassKey;
            }
            else
            {
                pName = Marshal.StringToHGlobalAnsi(ifcEntityClass.TypeClass);
                ifcEntityInfo = Application.IfcEntityInfosDic[ifcEntityClass.IfcSchemaVersion].GetIfcEntityInfo(ifcEntityClass.EntityClass, ifcEntityClass.TypeClass);
                classKeyPropertyDic = ifcEntityClass.DicTypeClassKey;
            }
            var pKey = (sbyte*)pName.ToPointer();
            // Creates the instance in the current model; the ANSI name buffer is freed once the
            // native call returns.
            var id = Module1.sdaiCreateInstanceBN(hModel, pKey);
            Marshal.FreeHGlobal(pName);

            entityInstance = new IfcEntity(hModel, id, ExportSettings);
            // Every instance gets a new GlobalId and the shared owner history. It also gets the
            // same 【name】appellation name and category description that elements receive.
            entityInstance.AddString("GlobalId", IfcEntity.GetUID(guids));
            entityInstance.AddEntity("OwnerHistory", GetOwnerHistory());
            entityInstance.AddString("Name", "【" + entity.EntityName + "】" + entity.Appellation);
            entityInstance.AddString("Description", entity.EntityCategory);
            // Extra attributes are written only when there are key entries and schema info was
            // found.
            if (classKeyPropertyDic.Count > 0 && ifcEntityInfo != null)
            {
                string[] values;
                char[] splitChar;
                foreach (var key in classKeyPropertyDic.Keys)
                {
                    string propertyName = key;
                    string typeName = null;
                    splitChar = new char[] { '.' };
                    // A key of the form "Property.Type" supplies both parts; for example,
                    // "ObjectType.IfcLabel" writes ObjectType as a STRING. A bare key takes its
                    // type from the info's required-type list. A key with no known type falls to
                    // ENUM in GetIfcEntityInfoValueType. Anything after a second dot is ignored.
                    values = key.Split(splitChar);
                    int count = values.Length;
                    if (count > 1)
                    {
                        propertyName = values[0];      //ENUM
                        typeName = values[1];          //IfcLabel
                    }
                    else if (count == 1)
                    {
                        ifcEntityInfo.RequiredValueTypeList.TryGetValue(key, out typeName);        //IfcLabel
                    }
                    var type = GetIfcEntityInfoValueType(typeName);

                    entityInstance.AddValue(type, propertyName, classKeyPropertyDic[key]);
                }
            }
            GC.KeepAlive(this);
            return entityInstance;
        }

        /// <summary>
        /// ローカルの配置オブジェクトを作成して返します。
        /// </summary>
        /// <param name="expData"></param>
        /// <returns></returns>
        private IfcEntity GetEntityInstancePlacement(IfcExportData expData)
        {
            // floorLevel starts at 0, which remains in effect when the lookup does not set it.
            double floorLevel = 0;
            FloorHeightSetting.GetFloorLevel(expData.BaseFloorName, ref floorLevel);
            // The location is the base point shifted by the external base point, then made
            // relative to the floor. A point at Z 3500 on a floor at level 3000 gets local Z 500,
            // under the storey placement at 3000.
            Point loc = expData.BasePoint + expData.ExternalBasePoint;
            loc.Z -= floorLevel;

            // expData.Normal becomes the Z axis and expData.Vector the X axis, in the same
            // argument order as the other placement helpers.
            return GetLocalPlacement(loc, expData.Normal, expData.Vector, GetBuildingStoreyPlacement(floorLevel));
        }

        private IfcEntity GetShapeRepresentationItem2D(IfcExportData expData, Primitive prim, IfcEntity ifcStyle)
        {
            IfcEntity geCurve = null;
            // Only 2D primitives produce a curve set. Types are matched exactly with GetType, so
            // subclasses of these primitives produce nothing. Lines give their two end points,
            // polylines their own points, and arcs, circles and ellipses are flattened using
            // expData.Divide.
            if (prim.Is2D)
            {
                PointArray points = new PointArray();
                if (prim.GetType() == typeof(Line))
                {
                    Line line = prim as Line;
                    points.Add(line.Shape.S);
                    points.Add(line.Shape.E);
                }
                else if (prim.GetType() == typeof(Polyline))
                {
                    Polyline poly = prim as Polyline;
                    points.Add(poly.Points);
                }
                else if (prim.GetType() == typeof(Arc))
                {
                    Arc arc = prim as Arc;
                    points.Add(arc.Shape.Divide(expData.Divide));
                }
                else if (prim.GetType() == typeof(Circle))
                {
                    Circle circle = prim as Circle;
                    points.Add(circle.Shape.Divide(expData.Divide));
                }
                else if (prim.GetType() == typeof(Ellipse))
                {
                    Ellipse ellipse = prim as Ellipse;
                    points.Add(ellipse.Shape.Divide(expData.Divide));
                }
                else if (prim.GetType() == typeof(EllipseArc))
                {
                    EllipseArc ellipseArc = prim as EllipseArc;
                    points.Add(ellipseArc.Shape.Divide(expData.Divide));
                }
                // No points, as with an unmatched type, leaves the result null.
                if (points.Count > 0)
                {
                    geCurve = GetGeometricCurveSet(points);
                }
            }
            return geCurve;
        }

        private IfcEntity GetShapeRepresentationItemBrep(IfcExportData expData, Primitive prim, IfcEntity ifcStyle)
        {
            IfcEntity brep = null;
            // 3D primitives are tessellated with expData.Divide and written as a faceted B-rep
            // with the given style; 2D primitives give null.
            if (prim.Is2D == false)
            {
                PolygonMesh mesh = new PolygonMesh();

                mesh.Add(prim.CreateMesh(expData.Divide));

                brep = GetFacetedBrep(ifcStyle, mesh);
            }
            return brep;
        }

        /// <summary>
        /// Uses the same tessellation as the B-rep path, but writes a shell-based surface model
        /// instead.
        /// </summary>
        private IfcEntity GetShapeRepresentationItemFace(IfcExportData expData, Primitive prim, IfcEntity ifcStyle)
        {
            IfcEntity shell = null;
            if (prim.Is2D == false)
            {
                PolygonMesh mesh = new PolygonMesh();

                mesh.Add(prim.CreateMesh(expData.Divide));
                // A mesh without faces gives null rather than an empty surface model.
                if (mesh.FaceCount == 0)
                {
                    GC.KeepAlive(this);
                    return null;
                }
                shell = GetShellBasedSurfaceModel(ifcStyle, mesh);
            }
            return shell;
        }

        /// <summary>
        /// 押し出し区域を作成します。
        /// </summary>
        /// <param name="expData"></param>
        /// <param name="prim"></param>
        /// <param name="ifcStyle"></param>
        /// <returns></returns>
        private IfcEntity GetShapeRepresentationItemSwept(IfcExportData expData, Primitive prim, IfcEntity ifcStyle)
        {
            IfcEntity area = null;
            // Dispatches on the exact primitive type to the matching extruded-solid builder. An
            // unlisted type, including a subclass of a listed type, leaves the result null.
            if (prim.GetType() == typeof(Cube))
            {
                Cube cube = prim as Cube;
                area = GetExtrudedAreaSolid_Cube(cube);
            }
            else if (prim.GetType() == typeof(CubeLean))
            {
                CubeLean cube = prim as CubeLean;
                area = GetExtrudedAreaSolid_CubeLean(cube);
            }
            else if (prim.GetType() == typeof(Cylinder))
            {
                Cylinder cylinder = prim as Cylinder;
                area = GetExtrudedAreaSolid_Cylinder(cylinder);
            }
            else if (prim.GetType() == typeof(CylinderLean))
            {
                CylinderLean cylinder = prim as CylinderLean;
                area = GetExtrudedAreaSolid_CylinderLean(cylinder);
            }
            else if (prim.GetType() == typeof(CylinderPenne))
            {
                CylinderPenne cylinder = prim as CylinderPenne;
                area = GetExtrudedAreaSolid_CylinderPenne(cylinder);
            }
            else if (prim.GetType() == typeof(PolyfaceSolid))
            {
                PolyfaceSolid soild = prim as PolyfaceSolid;
                area = GetExtrudedAreaSolid_PolyfaceSolid(soild);
            }
            else if (prim.GetType() == typeof(SteelOfCType))
            {
                SteelOfCType steel = prim as SteelOfCType;
                area = GetExtrudedAreaSolid_Steel_C(steel);
            }
            else if (prim.GetType() == typeof(SteelOfLipType))
            {
                SteelOfLipType steel = prim as SteelOfLipType;
                area = GetExtrudedAreaSolid_Steel_Lip(steel);
            }
            else if (prim.GetType() == typeof(SteelOfFlatType))
            {
                SteelOfFlatType steel = prim as SteelOfFlatType;
                area = GetExtrudedAreaSolid_Steel_F(steel);
            }
            else if (prim.GetType() == typeof(SteelOfHType))
            {
                SteelOfHType steel = prim as SteelOfHType;
                area = GetExtrudedAreaSolid_Steel_H(steel);
            }
            else if (prim.GetType() == typeof(SteelOfIType))
            {
                SteelOfIType steel = prim as SteelOfIType;
                area = GetExtrudedAreaSolid_Steel_I(steel);
            }
            else if (prim.GetType() == typeof(SteelOfLType))
            {
                SteelOfLType steel = prim as SteelOfLType;
                area = GetExtrudedAreaSolid_Steel_L(steel);
            }
            else if (prim.GetType() == typeof(SteelOfOType))
            {
                SteelOfOType steel = prim as SteelOfOType;
                area = GetExtrudedAreaSolid_Steel_O(steel);
            }
            else if (prim.GetType() == typeof(SteelOfTType))
            {
                SteelOfTType steel = prim as SteelOfTType;
                area = GetExtrudedAreaSolid_Steel_T(steel);
            }
            else if (prim.GetType() == typeof(SteelOfDactorType))
            {
                SteelOfDactorType steel = prim as SteelOfDactorType;
                area = GetExtrudedAreaSolid_Steel_Dactor(steel);
            }
            else if (prim.GetType() == typeof(ValleLia.Primitives.Zone))
            {
                ValleLia.Primitives.Zone space = prim as ValleLia.Primitives.Zone;
                area = GetExtrudedAreaSolid_Space(space);
            }

            // A style is attached only when both a solid and a style exist.
            if (area != null && ifcStyle != null)
            {
                AddStyledItem(area, ifcStyle);
            }
            return area;
        }

        /// <summary>
        /// プロパティーセットの単一プロパティエンティティを作成して返します。
        /// </summary>
        /// <param name="name"></param>
        /// <param name="description"></param>
        /// <param name="value"></param>
        /// <param name="psetContains"></param>
        /// <returns></returns>
        private IfcEntity CreateIFCPropertySingleValue(string name, string description, string value, StringCollection psetContains)
        {
            // Makes the name unique within psetContains by appending "(2)", "(3)" and so on; if 要素
            // is already present, the property becomes 要素(2). The search stops once index reaches
            // 1000, so "(999)" is used at that point even if it is taken.
            string context = "";
            int index = 2;
            while (psetContains.Contains(name + context))
            {
                context = "(" + index + ")";
                ++index;
                if (index >= 1000)
                    break;
            }
            // The chosen name is recorded before the property is created, so the next call with
            // the same base name moves on to the next suffix.
            psetContains.Add(name + context);
            var result = CreateIFCPropertySingleValue(name + context, description, value, true);
            GC.KeepAlive(this);
            return result;
        }

        /// <summary>
        /// プロパティーセットの単一プロパティエンティティを作成して返します。
        /// </summary>
        /// <param name="name"></param>
        /// <param name="description"></param>
        /// <param name="value"></param>
        /// <returns></returns>
        private IfcEntity CreateIFCPropertySingleValue(string name, string description, string value)
        {
            // This three-argument form does no uniqueness tracking and always passes true for the
            // final flag.
            return CreateIFCPropertySingleValue(name, description, value, true);
        }

        private void AddFloorRelEntity(IfcEntity ifcEntity, string baseFloorName)
        {
            IfcEntities lists = null;
            // Null and empty floor names are both stored under the empty key.
            if (string.IsNullOrEmpty(baseFloorName))
                baseFloorName = "";
            if (!floorRelEntities.TryGetValue(baseFloorName, out lists))
            {
                lists = new IfcEntities();
                floorRelEntities[baseFloorName] = lists;
            }
            lists.Add(ifcEntity);
            GC.KeepAlive(this);
        }

        private IfcEntities GetFloorRelEntities(string baseFloorName)
        {
            IfcEntities relEntities = new IfcEntities();
            // Elements with no floor name are added to the current floor's list, ahead of that
            // floor's own elements. Other floors get only their own elements.
            if (baseFloorName == FloorHeightSetting.CurrentFloorName)
            {
                IfcEntities emptys = null;
                if (floorRelEntities.TryGetValue("", out emptys) && emptys != null)
                {
                    relEntities.AddRange(emptys);
                }
            }
            IfcEntities lists = null;
            if (floorRelEntities.TryGetValue(baseFloorName, out lists) && lists != null)
            {
                relEntities.AddRange(lists);
            }
            GC.KeepAlive(this);
            return relEntities;
        }

        private List<string> GetUndefinedFloorNames()
        {
            List<string> list = new List<string>();
            foreach (var key in floorRelEntities.Keys)
            {
                // Lists named floors that have elements but no entry in FloorHeightSetting; the
                // empty key is never included.
                if (string.IsNullOrEmpty(key) == false && FloorHeightSetting.Contains(key) == false)
                    list.Add(key);
            }
            GC.KeepAlive(this);
            return list;
        }

        /// <summary>
        /// 部材データ属性を追加します。
        /// </summary>
        /// <param name="entity"></param>
        /// <param name="ifcEntity"></param>
        private void AddPsetRebroPartsData(Entity entity, IfcEntity ifcEntity)
        {
            if (ExportSettings.PsetSettings.SaveRebroPset_PartsData == false)
            {
                GC.KeepAlive(this);
                return;
            }
            string name;
            string description;

            StringCollection psetContains;
            StringCollection outputIDs;
            System.Collections.Specialized.StringCollection propertyIDs;
            IfcEntities ifcHasProperties;
            IfcEntity ifcPropertySet;

            // The set is created before its properties and always receives the fixed identity
            // items. When this setting is on, every element therefore gets exactly one PartsData
            // set.
            ifcPropertySet = CreateIFCPropertySet(ExportSettings.PsetSettings.PrefixRebroPset + "PartsData", ifcEntity);

            // psetContains keeps property names unique inside this set, and outputIDs stops the
            // same display name from being written twice from the property list.
            psetContains = new StringCollection();
            outputIDs = new StringCollection();
            propertyIDs = entity.GetPropertyIDs();

            ifcHasProperties = new IfcEntities();

            name = "要素カテゴリ";
            description = "";
            ifcHasProperties.Add(CreateIFCPropertySingleValue(name, description, entity.EntityCategory, psetContains));

            name = "要素";
            description = "";
            ifcHasProperties.Add(CreateIFCPropertySingleValue(name, description, entity.EntityName, psetContains));

            name = "名称";
            description = "";
            ifcHasProperties.Add(CreateIFCPropertySingleValue(name, description, entity.Appellation, psetContains));

            name = "要素タイプ";
            description = "";
            ifcHasProperties.Add(CreateIFCPropertySingleValue(name, description, entity.EntityType, psetContains));

            description = "";
            name = "要素ID";
            {
                // IDs are written as decimal text; an external ID of 0 is written as "0".
                uint id = entity.ID;
                ifcHasProperties.Add(CreateIFCPropertySingleValue(name, description, id.ToString(), psetContains));
            }

            description = "";
            name = "外部参照ID";
            {
                uint externalId = entity.ExternalID;
                ifcHasProperties.Add(CreateIFCPropertySingleValue(name, description, externalId.ToString(), psetContains));
            }

            // Module name, model number and module ID are added only for module entities, and the
            // parts ID only for a PartsEntity.
            if (entity.IsModule)
            {
                description = "";
                name = "名称(モジュール)";
                ifcHasProperties.Add(CreateIFCPropertySingleValue(name, description, entity.ModuleModelName, psetContains));

                description = "";
                name = "型番(モジュール)";
                ifcHasProperties.Add(CreateIFCPropertySingleValue(name, description, entity.ModuleModelNumber, psetContains));

                description = "";
                name = "モジュールID";
                {
                    uint id = entity.ModuleID;
                    ifcHasProperties.Add(CreateIFCPropertySingleValue(name, description, id.ToString(), psetContains));
                }
            }
            if (entity is PartsEntity)
            {
                description = "";
                name = "部材ID";
                ifcHasProperties.Add(CreateIFCPropertySingleValue(name, description, (entity as PartsEntity).PartsID.FullID, psetContains));
            }

            foreach (string propertyId in propertyIDs)
            {
                PropertyInfo propInfo = Application.PropertyInfos[propertyId];

                // Properties switched Off, and display names already written, are skipped.
                if (propInfo != null && entity.GetPropertyState(propertyId) != Entity.PropertyState.Off)
                {
                    if (outputIDs.Contains(propInfo.Name)) continue;

                    if (propInfo.CategoryID == "Parts" ||
                        propInfo.CategoryID == "Purpose" ||
                        propInfo.CategoryID == "PartsSubSet")
                    {
                        string value = "";
                        string iname = propInfo.ParameterName;
                        // For purpose and parts-subset properties, the parameter is swapped for
                        // the matching Name parameter, so the display name is written instead of
                        // the raw value; for example, PurposeDuct reads PurposeName.
                        switch (propInfo.ParameterName)
                        {
                            case "Purpose":
                            case "PurposePipe":
                            case "PurposeDuct":
                            case "PurposeElRack":
                            case "PurposeElDuct":
                            case "PurposeElLaceway":
                            case "PurposeElBusduct":
                            case "PurposeElCablePipe":
                            case "PurposeElPipe":
                                iname = "PurposeName";
                                break;
                            case "PartsSubSet":
                            case "PartsSubSetPipe":
                            case "PartsSubSetDuct":
                            case "PartsSubSetElPipe":
                            case "PartsSubSetElBusduct":
                            case "PartsSubSetElRack":
                                iname = "PartsSubSetName";
                                break;
                        }
                        // Only a successful GetParameter writes the property and marks the name as
                        // done.
                        if (entity.GetParameter(iname, ref value))
                        {
                            outputIDs.Add(propInfo.Name);
                            ifcHasProperties.Add(CreateIFCPropertySingleValue(propInfo.Name, "", value, psetContains));
                        }
                    }
                    else if (propInfo.CategoryID == "Route" && propInfo.ParameterName == "SleeveNumber")
                    {
                        // The sleeve number is written under a fixed label through the overload
                        // without psetContains, so it takes no part in the (2)/(3) renaming.
                        description = "";
                        string value = "";
                        if (entity.GetParameter(propInfo.ParameterName, ref value))
                        {
                            outputIDs.Add(propInfo.Name);
                            name = "ナンバー(スリーブ)";
                            ifcHasProperties.Add(CreateIFCPropertySingleValue(name, description, value, true));
                        }
                    }
                }
            }

            // The collected properties are attached, and the set is related to this element alone.
            ifcPropertySet.AddHasProperties(ifcHasProperties);

            IfcEntity[] ifcRelated = new IfcEntity[] { ifcEntity };
            AddRelDefinesByProperties(ifcPropertySet, ifcRelated);
        }

        /// <summary>
        /// カスタムプロパティ属性を追加します。
        /// </summary>
        /// <param name="entity"></param>
        /// <param name="ifcEntity"></param>
        private void AddPsetRebroCustomProperty(Entity entity, IfcEntity ifcEntity)
        {
            if (ExportSettings.PsetSettings.SaveRebroPset_CustomProperty == false)
            {
                GC.KeepAlive(this);
                return;
            }
            Dictionary<string, StringCollection> outputIDsDic;
            Dictionary<string, IfcEntities> ifcHasPropertiesDic;
            int setCount;
            string category;
            string value;
            string propertyName;

            // Properties are grouped by CategoryID. The Custom category and each ExternalProperty
            // category get their own list and later their own set.
            outputIDsDic = new Dictionary<string, StringCollection>();
            ifcHasPropertiesDic = new Dictionary<string, IfcEntities>();

            foreach (string propertyId in entity.GetPropertyIDs())
            {
                PropertyInfo propInfo = Application.PropertyInfos[propertyId];

                if (propInfo != null && entity.GetPropertyState(propertyId) != Entity.PropertyState.Off)
                {
                    // Names already written within the same category are skipped.
                    if (outputIDsDic.ContainsKey(propInfo.CategoryID))
                    {
                        if (outputIDsDic[propInfo.CategoryID].Contains(propInfo.Name)) continue;
                    }

                    if (propInfo.CategoryID == "Custom" || propInfo.CategoryID.StartsWith("ExternalProperty"))
                    {
                        category = propInfo.ParameterName;
                        value = "";
                        if (entity.GetParameter(category, ref value))
                        {
                            // The first value found in a category creates its lists. For an
                            // external-property category, it also adds a FileName item: the file
                            // name, without folder, of the first settings entry whose short title
                            // matches propInfo.Category.
                            if (outputIDsDic.ContainsKey(propInfo.CategoryID) == false)
                            {
                                outputIDsDic[propInfo.CategoryID] = new StringCollection();
                                ifcHasPropertiesDic[propInfo.CategoryID] = new IfcEntities();
                                if (propInfo.CategoryID.StartsWith("ExternalProperty"))
                                {
                                    ValleLia.Tools.Document doc = command.Document;
                                    ExternalPropertySetting[] settings = entity.ExternalPropertySettings.GetSettings(doc);
                                    for (int i = 0; i < settings.Length; i++)
                                    {
                                        ExternalPropertySetting setting = settings[i];
                                        string category2 = ExternalProperties.ToShortTitleFromCategory(setting.Name);
                                        if (propInfo.Category == category2)
                                        {
                                            string fileName = System.IO.Path.GetFileName(setting.Path);
                                            string description = "";
                                            string name = "FileName";
                                            IfcEntity ifc = CreateIFCPropertySingleValue(name, description, fileName, true);
                                            ifcHasPropertiesDic[propInfo.CategoryID].Add(ifc);
                                            break;
                                        }
                                    }
                                }
                            }
                            propertyName = propInfo.Name;
                            // Custom properties are titled by
                            // CustomPropertySetting.ToPropertyTitle on the property ID rather than
                            // by the display name.
                            if (propInfo.CategoryID == "Custom")
                            {
                                propertyName = CustomPropertySetting.ToPropertyTitle(propInfo.ID);
                            }
                            outputIDsDic[propInfo.CategoryID].Add(propertyName);
                            string descriptionX = "";
                            string valueX = value;
                            ifcHasPropertiesDic[propInfo.CategoryID].Add(CreateIFCPropertySingleValue(propertyName, descriptionX, valueX, true));
                        }
                    }
                }
            }

            // Set names are numbered in enumeration order: the first set is CustomProperty, the
            // next CustomProperty2, then CustomProperty3, all behind the configured prefix. A
            // category with no items does not use up a number.
            setCount = 1;
            foreach (string key in ifcHasPropertiesDic.Keys)
            {
                if (ifcHasPropertiesDic[key].Count < 1)
                    continue;
                IfcEntity ifc = CreateIFCPropertySet(ExportSettings.PsetSettings.PrefixRebroPset + "CustomProperty" + (setCount > 1 ? setCount.ToString() : ""), ifcEntity);
                ifc.AddHasProperties(ifcHasPropertiesDic[key]);

                IfcEntity[] ifcRelated = new IfcEntity[] { ifcEntity };
                AddRelDefinesByProperties(ifc, ifcRelated);

                ++setCount;
            }
        }

        /// <summary>
        /// ゾーン情報属性を追加します。
        /// </summary>
        /// <param name="entity"></param>
        /// <param name="ifcEntity"></param>
        private void AddPsetRebroZone(Entity entity, IfcEntity ifcEntity, bool isContainExternal)
        {
            if (this.ExportSettings.PsetSettings.SaveRebroPset_Zone == false)
            {
                GC.KeepAlive(this);
                return;
            }

            StringCollection outputIDs;
            IfcEntities ifcHasProperties;
            string value;

            outputIDs = new StringCollection();
            System.Collections.Specialized.StringCollection propertyIDs = entity.GetPropertyIDs();
            ifcHasProperties = new IfcEntities();
            // Zones of the entity's database, used to check whether a zone category exists.
            var zoneSettingData = entity.Database.Zones;
            foreach (string propertyId in propertyIDs)
            {
                PropertyInfo propInfo = Application.PropertyInfos[propertyId];

                if (propInfo != null && entity.GetPropertyState(propertyId) != Entity.PropertyState.Off)
                {
                    if (outputIDs.Contains(propInfo.Name)) continue;

                    if (propInfo.CategoryID == "Zone")
                    {
                        // A Zone entity writes its own zone parameters, except
                        // ZoneCategorySubParameter. Height names get a [mm] suffix, area [m²] and
                        // volume [m³]; a property named Height would be written as Height[mm].
                        if (typeof(ValleLia.Entities.General.Zone).IsInstanceOfType(entity))
                        {
                            if (propInfo.ParameterName == "ZoneCategorySubParameter")
                                continue;

                            string parameterName = propInfo.ParameterName;
                            value = "";
                            if (entity.GetParameter(parameterName, ref value))
                            {
                                outputIDs.Add(propInfo.Name);
                                if (parameterName == "SpaceHeight" || parameterName == "RoomHeight")
                                    ifcHasProperties.Add(CreateIFCPropertySingleValue(propInfo.Name + "[mm]", "", value, true));
                                else if (parameterName == "SpaceArea")
                                    ifcHasProperties.Add(CreateIFCPropertySingleValue(propInfo.Name + "[m²]", "", value, true));
                                else if (parameterName == "SpaceVolume")
                                    ifcHasProperties.Add(CreateIFCPropertySingleValue(propInfo.Name + "[m³]", "", value, true));
                                else
                                    ifcHasProperties.Add(CreateIFCPropertySingleValue(propInfo.Name, "", value, true));
                            }
                        }
                        else if (propInfo.ParameterName.StartsWith("ZoneProperty_"))
                        {
                            // Other entities report the zone they lie in, per category, where the
                            // category is the text after "ZoneProperty_". Unless external zones
                            // are included, categories missing from the database's zones are
                            // skipped. A null result writes nothing.
                            string zoneCategory = propInfo.ParameterName.Substring("ZoneProperty_".Length);
                            if (!isContainExternal && (zoneSettingData == null || !zoneSettingData.Contains(zoneCategory)))
                                continue;

                            value = entity.GetDependOnZoneWithOutsideZone(zoneCategory, isContainExternal);
                            if (value != null)
                            {
                                outputIDs.Add(propInfo.Name);
                                ifcHasProperties.Add(CreateIFCPropertySingleValue(propInfo.Name, "", value, true));
                            }
                        }
                        else if (propInfo.ParameterName == "TargetRooms")
                        {
                            // TargetRooms is copied as a plain parameter value.
                            string parameterName = propInfo.ParameterName;
                            value = "";
                            if (entity.GetParameter(parameterName, ref value))
                            {
                                outputIDs.Add(propInfo.Name);
                                ifcHasProperties.Add(CreateIFCPropertySingleValue(propInfo.Name, "", value, true));
                            }
                        }
                    }
                }
            }

            // The set is created only when at least one zone value was written.
            if (ifcHasProperties.Count > 0)
            {
                IfcEntity ifcPropertySet = CreateIFCPropertySet(ExportSettings.PsetSettings.PrefixRebroPset + "Zone", ifcEntity);
                ifcPropertySet.AddHasProperties(ifcHasProperties);

                IfcEntity[] ifcRelated = new IfcEntity[] { ifcEntity };
                AddRelDefinesByProperties(ifcPropertySet, ifcRelated);
            }
        }

        /// <summary>
        /// システム属性を追加します。
        /// </summary>
        /// <param name="entity"></param>
        /// <param name="ifcEntity"></param>
        /// <param name="entityTreeNodes"></param>
        private void AddPsetRebroSystem(Entity entity, IfcEntity ifcEntity, EntityTreeNodes entityTreeNodes)
        {
            StringCollection outputIDs;
            IfcEntities ifcHasProperties;
            List<string> list;

            if (this.ExportSettings.PsetSettings.SaveRebroPset_System == false)
            {
                GC.KeepAlive(this);
                return;
            }
            // Without tree data there is nothing to report.
            if (entityTreeNodes == null)
                return;

            outputIDs = new StringCollection();
            System.Collections.Specialized.StringCollection propertyIDs = entity.GetPropertyIDs();
            ifcHasProperties = new IfcEntities();
            foreach (string propertyId in propertyIDs)
            {
                PropertyInfo propInfo = Application.PropertyInfos[propertyId];

                if (propInfo != null && entity.GetPropertyState(propertyId) != Entity.PropertyState.Off)
                {
                    if (outputIDs.Contains(propInfo.Name)) continue;

                    // An EntityTree property triggers a pass over every tree.
                    // GetEntityTreePropertyValue gathers the names of the leaf nodes that contain
                    // this entity, and a non-empty result becomes a list property named after the
                    // tree.
                    if (propInfo.CategoryID.StartsWith("EntityTree"))
                    {
                        foreach (string name in entityTreeNodes.Keys)
                        {
                            list = new List<string>();
                            GetEntityTreePropertyValue(list, entityTreeNodes[name], entity);

                            if (list.Count > 0)
                            {
                                outputIDs.Add(name);
                                ifcHasProperties.Add(CreateIFCPropertyListValue(name, "", list.ToArray()));
                            }
                        }
                    }
                }
            }

            if (ifcHasProperties.Count > 0)
            {
                IfcEntity ifcPropertySet = CreateIFCPropertySet(ExportSettings.PsetSettings.PrefixRebroPset + "System", ifcEntity);
                ifcPropertySet.AddHasProperties(ifcHasProperties);

                IfcEntity[] ifcRelated = new IfcEntity[] { ifcEntity };
                AddRelDefinesByProperties(ifcPropertySet, ifcRelated);
            }
        }

        /// <summary>
        /// 配光データ属性を追加します。
        /// </summary>
        /// <param name="entity"></param>
        /// <param name="ifcEntity"></param>
        private void AddPsetRebroLightDistribution(Entity entity, IfcEntity ifcEntity)
        {
            StringCollection outputIDs;
            IfcEntities ifcHasProperties;
            string value = null;

            if (this.ExportSettings.PsetSettings.SaveRebroPset_LightDistribution == false)
            {
                GC.KeepAlive(this);
                return;
            }

            var facility = entity as ValleLia.Entities.Facility.FacilityEntity;
            // Only facility entities in the Luminaire aggregate group are handled; anything else
            // returns without a set.
            if (facility == null || facility.AggregateGroupKey != "Luminaire")
            {
                GC.KeepAlive(this);
                return;   //器具以外は対象外
            }

            outputIDs = new StringCollection();
            System.Collections.Specialized.StringCollection propertyIDs = entity.GetPropertyIDs();
            ifcHasProperties = new IfcEntities();
            foreach (string propertyId in propertyIDs)
            {
                PropertyInfo propInfo = Application.PropertyInfos[propertyId];

                if (propInfo != null && entity.GetPropertyState(propertyId) != Entity.PropertyState.Off)
                {
                    if (outputIDs.Contains(propInfo.Name)) continue;

                    // Only LightDistributionData parameters that read successfully are written.
                    if (propInfo.CategoryID == "LightDistributionData")
                    {
                        string parameterName = propInfo.ParameterName;
                        value = "";
                        if (entity.GetParameter(parameterName, ref value))
                        {
                            outputIDs.Add(propInfo.Name);
                            ifcHasProperties.Add(CreateIFCPropertySingleValue(propInfo.Name, "", value, true));
                        }
                    }
                }
            }

            if (ifcHasProperties.Count > 0)
            {
                IfcEntity ifcPropertySet = CreateIFCPropertySet(ExportSettings.PsetSettings.PrefixRebroPset + "LightDistribution", ifcEntity);
                ifcPropertySet.AddHasProperties(ifcHasProperties);

                IfcEntity[] ifcRelated = new IfcEntity[] { ifcEntity };
                AddRelDefinesByProperties(ifcPropertySet, ifcRelated);
            }
        }

        /// <summary>
        /// 製作属性を追加します。
        /// </summary>
        /// <param name="entity"></param>
        /// <param name="ifcEntity"></param>
        private void AddPsetRebroFabrication(Entity entity, IfcEntity ifcEntity)
        {
            StringCollection outputIDs;
            IfcEntities ifcHasProperties;
            string value;

            if (this.ExportSettings.PsetSettings.SaveRebroPset_Fabrication == false)
            {
                GC.KeepAlive(this);
                return;
            }

            outputIDs = new StringCollection();
            System.Collections.Specialized.StringCollection propertyIDs = entity.GetPropertyIDs();
            ifcHasProperties = new IfcEntities();
            foreach (string propertyId in propertyIDs)
            {
                PropertyInfo propInfo = Application.PropertyInfos[propertyId];

                if (propInfo != null && entity.GetPropertyState(propertyId) != Entity.PropertyState.Off)
                {
                    if (outputIDs.Contains(propInfo.Name)) continue;

                    // Only the Fabricate properties SystematicName and SystematicNumber are
                    // written; other parameters in that category are ignored.
                    if (propInfo.CategoryID == "Fabricate")
                    {
                        string parameterName = propInfo.ParameterName;
                        switch (parameterName)
                        {
                            case "SystematicName":
                            case "SystematicNumber":
                                value = "";
                                if (entity.GetParameter(parameterName, ref value))
                                {
                                    outputIDs.Add(propInfo.Name);
                                    ifcHasProperties.Add(CreateIFCPropertySingleValue(propInfo.Name, "", value, true));
                                }
                                break;
                        }
                    }
                }
            }

            if (ifcHasProperties.Count > 0)
            {
                IfcEntity ifcPropertySet = CreateIFCPropertySet(ExportSettings.PsetSettings.PrefixRebroPset + "Fabrication", ifcEntity);
                ifcPropertySet.AddHasProperties(ifcHasProperties);

                IfcEntity[] ifcRelated = new IfcEntity[] { ifcEntity };
                AddRelDefinesByProperties(ifcPropertySet, ifcRelated);
            }
        }

        /// <summary>
        /// 防火区画貫通部属性を追加します。
        /// </summary>
        /// <param name="entity"></param>
        /// <param name="ifcEntity"></param>
        private void AddPsetRebroFireCompartmentPenetration(Entity entity, IfcEntity ifcEntity)
        {
            if (this.ExportSettings.PsetSettings.SaveRebroPset_FireCompartmentPenetration == false)
            {
                GC.KeepAlive(this);
                return;
            }

            // Only FireCompartmentParts entities get this set, and always with all eight items.
            // The items are labelled with the display names registered for those property IDs, so
            // those IDs must exist in Application.PropertyInfos.
            var prim = entity as ValleLia.Entities.Architecture.FireCompartmentParts;
            if (prim != null)
            {
                IfcEntities ifcHasProperties = new IfcEntities();

                string parameters;
                parameters = prim.GetFireCompartmentPenetrationDivisionName();
                ifcHasProperties.Add(CreateIFCPropertySingleValue(Application.PropertyInfos["FireCompartmentParts.DivisionName"].Name, "", parameters, true));
                parameters = prim.GetFireCompartmentPenetrationArchitectureName();
                ifcHasProperties.Add(CreateIFCPropertySingleValue(Application.PropertyInfos["FireCompartmentParts.ArchitectureName"].Name, "", parameters, true));
                parameters = prim.GetFireCompartmentPenetrationArchitectureMaterial();
                ifcHasProperties.Add(CreateIFCPropertySingleValue(Application.PropertyInfos["FireCompartmentParts.ArchitectureMaterial"].Name, "", parameters, true));
                parameters = prim.GetFireCompartmentPenetrationPurposeKindName();
                ifcHasProperties.Add(CreateIFCPropertySingleValue(Application.PropertyInfos["FireCompartmentParts.PurposeKindName"].Name, "", parameters, true));
                parameters = prim.GetFireCompartmentPenetrationPurposeGroupName();
                ifcHasProperties.Add(CreateIFCPropertySingleValue(Application.PropertyInfos["FireCompartmentParts.PurposeGroupName"].Name, "", parameters, true));
                parameters = prim.GetFireCompartmentPenetrationPurposeName();
                ifcHasProperties.Add(CreateIFCPropertySingleValue(Application.PropertyInfos["FireCompartmentParts.PurposeName"].Name, "", parameters, true));
                parameters = prim.GetFireCompartmentPenetrationPartsSubSet();
                ifcHasProperties.Add(CreateIFCPropertySingleValue(Application.PropertyInfos["FireCompartmentParts.PartsSubSetFireCompartmentParts"].Name, "", parameters, true));
                parameters = prim.GetFireCompartmentPenetrationRouteSize();
                ifcHasProperties.Add(CreateIFCPropertySingleValue(Application.PropertyInfos["FireCompartmentParts.RouteSize"].Name, "", parameters, true));

                IfcEntity ifcPropertySet = CreateIFCPropertySet(ExportSettings.PsetSettings.PrefixRebroPset + "FireCompartmentPenetration", ifcEntity);
                ifcPropertySet.AddHasProperties(ifcHasProperties);

                IfcEntity[] ifcRelated = new IfcEntity[] { ifcEntity };
                AddRelDefinesByProperties(ifcPropertySet, ifcRelated);
            }
        }

        /// <summary>
        /// 取込時の情報属性を追加します。
        /// </summary>
        /// <param name="entity"></param>
        /// <param name="ifcEntity"></param>
        private void AddPsetIfcInfo(Entity entity, IfcEntity ifcEntity)
        {
            string value;
            if (ExportSettings.PsetSettings.SaveImportPset == false)
            {
                GC.KeepAlive(this);
                return;
            }

            // Sets kept from an import are exported again; entities without import information get
            // none.
            IfcInformation info = entity.GetIfcInformation();
            if (info == null)
            {
                GC.KeepAlive(this);
                return;
            }

            // Copies the imported sets into an IfcPropertySets collection, whose Values are walked
            // below.
            IfcPropertySets psets = new IfcPropertySets();
            foreach (var item in info.PropertySet)
            {
                psets.Add(item);
            }

            foreach (IfcPropertySet pset in psets.Values)
            {
                // Names the generator produces itself, and names already exported for this
                // element, are skipped so no set is written twice.
                if (IsSystemPsetName(pset.PsetName))
                    continue;

                if (ifcEntity.ExportPset != null && ifcEntity.ExportPset.Contains(pset.PsetName))
                    continue;

                IfcEntity ifcPropertySet = CreateIFCPropertySet(pset.PsetName, null);
                IfcEntities ifcHasProperties = new IfcEntities();
                foreach (IfcPropertySetValue set in pset.Values)
                {
                    // A single value becomes a single-value property, and several values become a
                    // list property. An item with no values adds nothing, although its set is
                    // still created and related.
                    if (set.Count == 1)
                    {
                        string description = "";
                        value = set[0];
                        string name = set.ItemName;
                        IfcEntity ifcProperty = CreateIFCPropertySingleValue(name, description, value, true);
                        ifcHasProperties.Add(ifcProperty);
                    }
                    else if(set.Count > 1)
                    {
                        string description = "";
                        IfcEntity ifcProperty = CreateIFCPropertyListValue(set.ItemName, description, set.ToArray());
                        ifcHasProperties.Add(ifcProperty);
                    }
                }
                ifcPropertySet.AddHasProperties(ifcHasProperties);

                IfcEntity[] ifcRelated = new IfcEntity[] { ifcEntity };
                AddRelDefinesByProperties(ifcPropertySet, ifcRelated);
            }
        }

        /// <summary>
        /// 配光データ属性を追加します。
        /// </summary>
        /// <param name="entity"></param>
        /// <param name="ifcEntity"></param>
        private void AddPsetLuminousPlanner(Entity entity, IfcEntity ifcEntity, IfcSchemaVersionInfo.Versions IFCSchemaVersion)
        {
            if (this.ExportSettings.PsetSettings.SaveLuminousPlannerPset == false)
            {
                GC.KeepAlive(this);
                return;
            }

            var facility = entity as ValleLia.Entities.Facility.FacilityEntity;
            // Requires a luminaire whose Lp_ProtectData flag is set.
            if (facility == null || facility.AggregateGroupKey != "Luminaire" || facility.Lp_ProtectData == false)
            {
                GC.KeepAlive(this);
                return;   //器具以外は対象外
            }

            var lightDistributionData = facility.GetLightDistributionData();
            // Only non-standard distribution data is embedded; missing or standard data returns
            // without a set.
            if (lightDistributionData == null || lightDistributionData.StandardData)
            {
                GC.KeepAlive(this);
                return;
            }
            // The data is saved as XML in a temporary folder and compressed with zlib into a
            // string. That string is written as LP_DATA next to the fixture product number. The
            // temporary folder is deleted afterwards whether or not the save succeeded.
            string folder = Application.Temporary.CreateFolder();
            string XmlPath = folder + "\\" + "lpdata.xml";
            if (lightDistributionData.SaveXml(XmlPath))
            {
                string lpData = "";
                Application.Zip.CompressZlib(XmlPath, ref lpData);
                IfcEntities ifcHasProperties = new IfcEntities();
                ifcHasProperties.Add(CreateIFCPropertySingleValue("器具品番", "", lightDistributionData.Name1, true));
                ifcHasProperties.Add(CreateIFCPropertySingleValue("LP_DATA", "", lpData, false));
                string gcrefName = "Pset_Lorvolin";
                // The set name depends on the schema: V4 uses one name and every other schema the
                // other. IsSystemPsetName reserves both names.
                if (IFCSchemaVersion == IfcSchemaVersionInfo.Versions.V4)
                    gcrefName = "Lorvolin_LP";
                IfcEntity ifcPropertySet = CreateIFCPropertySet(gcrefName, ifcEntity);
                ifcPropertySet.AddHasProperties(ifcHasProperties);

                IfcEntity[] ifcRelated = new IfcEntity[] { ifcEntity };
                AddRelDefinesByProperties(ifcPropertySet, ifcRelated);
            }
            Application.Temporary.DeleteFolder(folder);

            GC.KeepAlive(this);
        }
    }
}
