/*
 * Extends Entity with aggregation output, fire-compartment crossing tests, IFC class selection,
 * image path handling, layer, module and base-floor properties, and copying and dictionary
 * serialization of its per-entity state. Aggregation fills AggregateData records from custom
 * properties, enabled external properties, zone lookups, and the layer division and group names.
 * Crossing tests gather fire compartments from this database and, optionally, its external
 * references, then intersect a segment with each compartment's plane, polyface or arc faces. IFC
 * display strings use the form flag|entity class|type class, and SetIfcEntityClassDisp parses that
 * form back into a copied IfcInformation. Read and Write use the same keys in the same order, and
 * Read stores empty collections as null so Write omits them.
 */
using ValleLia.Databases;
using ValleLia.Drawing;
using ValleLia.Math;
using ValleLia.Primitives;
using ValleLia.Tools;
using System;
using System.Collections.Generic;
using Point = ValleLia.Math.Point;
using Line = ValleLia.Math.Line;
using ZoneCategory = ValleLia.Tools.ZoneCategory;

namespace ValleLia.Entities
{
    /// <summary>
    /// 図形
    /// </summary>
    public abstract partial class Entity : DbEntity
    {
        #region メソッド

        /// <summary>
        /// カスタム属性、外部属性、ゾーン情報を設定
        /// </summary>
        /// <param name="arg"></param>
        /// <param name="aggregateData"></param>
        public void SetAggregateCustomPropertyZoneData(AggregateArg arg, AggregateData aggregateData)
        {
            // SkipCustomProperty controls custom and external properties together, while zone data
            // has its own flag below, so a caller can request either part alone.
            if (!arg.SkipCustomProperty)
            {
                foreach (CustomPropertySetting setting in CustomPropertySettings)
                {
                    // Only settings that apply to this entity's EntityType are written. The value
                    // is read by category key and property name but stored under the setting's
                    // UniqueKey, so the same property name in different categories stays distinct.
                    if (setting.ContainsEntityType(EntityType))
                    {
                        aggregateData.set_CustomProperty(setting.UniqueKey, get_CustomProperty(setting.CategoryKey, setting.PropertyName));
                    }
                }

                // externalProperties is null when the entity holds none, because Read turns an
                // empty collection into null. For such entities the document lookup is skipped
                // entirely.
                if (externalProperties != null)
                {
                    ValleLia.Databases.Document ExternalDoc = GetCurrentDocument();
                    ExternalPropertySetting[] externalSettings = ExternalPropertySettings.GetSettings(ExternalDoc);
                    for (int i = 0; i < externalSettings.Length; i++)
                    {
                        ExternalPropertySetting setting = externalSettings[i];

                        // Only settings whose reference status is Normal and whose category type
                        // is Category contribute; all other settings are passed over.
                        if (setting.Status == ExternalPropertySetting.ReferenceStatus.Normal && setting.CategoryType == ExternalPropertyCategoryType.Category)
                        {
                            foreach (ExternalPropertyItem item in setting.Items)
                            {
                                // An item is copied only when it is enabled and this entity
                                // actually holds a value for that setting and item pair. Missing
                                // values therefore leave aggregateData untouched instead of adding
                                // empty entries.
                                if (item.Enabled && externalProperties.Contains(setting.Name, item.Name))
                                {
                                    // The data key comes from ExternalProperties.ToPropertyID
                                    // using the setting and item names, so anything reading the
                                    // aggregate must build its key the same way.
                                    string dataID = ExternalProperties.ToPropertyID(setting.Name, item.Name);
                                    string value = externalProperties[setting.Name, item.Name];
                                    aggregateData.SetData(dataID, value);
                                }
                            }
                        }
                    }
                }
            }

            if (!arg.SkipZoneData)
            {
                ZoneSetting zs;
                // IsContainExternal chooses the zone setting that includes external references.
                // The same flag is passed to GetDependOnZone, so the category list and the lookup
                // agree.
                if (arg.IsContainExternal)
                    zs = base.Database.ZoneSettingWithExternal;
                else zs = base.Database.ZoneSetting;

                foreach (ZoneCategory category in zs)
                {
                    bool isContainExternal = arg.IsContainExternal;
                    // Each zone category name becomes a key of aggregateData, assigned through the
                    // indexer with the zone this entity depends on for that category.
                    aggregateData[category.Name] = GetDependOnZone(category.Name, isContainExternal);
                }
            }
        }

        /// <summary>
        /// Writes the layer's division display name and group name into each element of dataList
        /// whose runtime type is one of the listed AggregateData subclasses. A null dataList does
        /// nothing.
        /// </summary>
        public void SetAggregateLayerDivGroup(AggregateData[] dataList)
        {
            if (dataList != null)
            {
                string LayerName;
                Type type;
                // Internal entities look up the division name with external ID 0 in their own
                // document. External entities use their ExternalID in the parent database's
                // document.
                if (!IsExternal)
                    LayerName = Database.Document.GetLayerKubunName(0, LayerID);
                else
                {
                    LayerName = Database.ParentDatabase.Document.GetLayerKubunName(ExternalID, LayerID);
                }
                // The raw division name is mapped to a display name through the
                // ChangeLayerDialog.Division value list. An empty result falls back to the raw
                // name just below.
                string KubunDisplayName = ValleLia.Application.ValueLists["ChangeLayerDialog.Division"].get_NameOfValue(LayerName);
                if (string.IsNullOrEmpty(KubunDisplayName))
                {
                    KubunDisplayName = LayerName;
                }

                // Splitting on the full-width dash with RemoveEmptyEntries gives zero parts only
                // when the name is empty or consists of that dash alone, such as "－" or "－－"; then
                // nothing is written. A name like "A－B" gives two parts and proceeds.
                if (KubunDisplayName.Split(new string[] { "－" }, StringSplitOptions.RemoveEmptyEntries).Length> 0)
                {
                    for (int i = 0; i < dataList.Length; i++)
                    {
                        AggregateData data = dataList[i];

                        // Matching uses the exact runtime type rather than is, so a subclass of
                        // one of these types is left unchanged. Types outside the list are ignored
                        // as well.
                        type = data.GetType();
                        if (type == typeof(AggregateDataPipeDuct))
                        {
                            ((AggregateDataPipeDuct)data).LayerCategory = KubunDisplayName;
                            ((AggregateDataPipeDuct)data).LayerGroups = LayerGroupName;
                        }
                        else if (type == typeof(AggregateDataElectric))
                        {
                            ((AggregateDataElectric)data).LayerCategory = KubunDisplayName;
                            ((AggregateDataElectric)data).LayerGroups = LayerGroupName;
                        }
                        else if (type == typeof(AggregateDataMachine))
                        {
                            ((AggregateDataMachine)data).LayerCategory = KubunDisplayName;
                            ((AggregateDataMachine)data).LayerGroups = LayerGroupName;
                        }
                        else if (type == typeof(AggregateDataArchitecture))
                        {
                            ((AggregateDataArchitecture)data).LayerCategory = KubunDisplayName;
                            ((AggregateDataArchitecture)data).LayerGroups = LayerGroupName;
                        }
                        else if (type == typeof(AggregateDataSteel))
                        {
                            ((AggregateDataSteel)data).LayerCategory = KubunDisplayName;
                            ((AggregateDataSteel)data).LayerGroups = LayerGroupName;
                        }
                        else if (type == typeof(AggregateDataSleeve))
                        {
                            ((AggregateDataSleeve)data).LayerCategory = KubunDisplayName;
                            ((AggregateDataSleeve)data).LayerGroups = LayerGroupName;
                        }
                        else if (type == typeof(AggregateDataLightGaugeSteel))
                        {
                            ((AggregateDataLightGaugeSteel)data).LayerCategory = KubunDisplayName;
                            ((AggregateDataLightGaugeSteel)data).LayerGroups = LayerGroupName;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// 交線に交差しているかのチェック
        /// </summary>
        /// <param name="startPoint"></param>
        /// <param name="endPoint"></param>
        /// <param name="isContainExternal"></param>
        /// <returns></returns>
        public bool GetFireCompartmentCrossLines(Point startPoint, Point endPoint, bool isContainExternal)
        {
            // These lists are filled and then discarded; only the boolean result reaches the
            // caller.
            List<DbEntity> searchedList = new List<DbEntity>(); //図形
            List<PointArray> resultPointArrayList = new List<PointArray>(); //交線の座標

            // Passing null for fireCompartments makes the overload check every fire compartment it
            // finds.
            return GetFireCompartmentCrossLines(startPoint, endPoint, isContainExternal, null, searchedList, resultPointArrayList);
        }

        /// <summary>
        /// 交線に交差しているかのチェック。始点から終点への線分が交わる防火区画を searchedList に、
        /// その交点を同じ順で resultPointArrayList に追加する
        /// </summary>
        /// <param name="startPoint"></param>
        /// <param name="endPoint"></param>
        /// <param name="isContainExternal">外部参照の防火区画も調べるならば真</param>
        /// <param name="fireCompartments">調べる防火区画 (null ならばすべて)</param>
        /// <param name="searchedList">交わる防火区画</param>
        /// <param name="resultPointArrayList">防火区画ごとの交点</param>
        /// <returns>交わる防火区画があれば真</returns>
        public bool GetFireCompartmentCrossLines(Point startPoint, Point endPoint, bool isContainExternal, EntityKeys fireCompartments, List<DbEntity> searchedList, List<PointArray> resultPointArrayList)
        {
            // This database is searched first, followed by each external reference database in
            // enumeration order when isContainExternal is true. This order fixes the order of the
            // results.
            List<Database> databases = new List<Database>();
            databases.Add(this.Database);
            if (isContainExternal)
            {
                foreach (ExternalReferenceDatabases.Item item in this.Database.ExternalReferenceDatabases)
                {
                    databases.Add(item.Database);
                }
            }

            bool isCross = false;
            foreach (Database database in databases)
            {
                // Entities returned for typeof(IFireCompartment) are cast to IFireCompartment
                // below to obtain their face items.
                foreach (DbEntity entity in database.get_Entities(typeof(IFireCompartment)))
                {
                    // Compartments are matched by the pair of external ID and entity ID, so equal
                    // IDs in different databases stay distinct.
                    if (fireCompartments != null && !fireCompartments.Contains(new EntityKey(entity.ExternalID, entity.ID)))
                    {
                        continue;
                    }

                    // A compartment that returns null for its items contributes nothing and is
                    // skipped.
                    FireCompartmentPenetrationArgs.FireCompartmentItem[] items = ((IFireCompartment)entity).GetFireCompartmentItems();
                    if (items == null)
                    {
                        continue;
                    }

                    // Points are gathered per compartment, so each result entry holds the hits on
                    // all of that compartment's face items.
                    PointArray crossPoints = new PointArray();
                    foreach (FireCompartmentPenetrationArgs.FireCompartmentItem item in items)
                    {
                        AddFireCompartmentCrossPoints(item, startPoint, endPoint, crossPoints);
                    }

                    // Only compartments with at least one hit are appended, and searchedList and
                    // resultPointArrayList grow together, so index i in each refers to the same
                    // compartment. Existing contents of both lists are kept, not cleared.
                    if (crossPoints.Count > 0)
                    {
                        searchedList.Add(entity);
                        resultPointArrayList.Add(crossPoints);
                        isCross = true;
                    }
                }
            }
            return isCross;
        }

        /// <summary>
        /// 線分と防火区画の面との交点を points に追加する
        /// </summary>
        private static void AddFireCompartmentCrossPoints(FireCompartmentPenetrationArgs.FireCompartmentItem item, Point startPoint, Point endPoint, PointArray points)
        {
            // vector spans the whole segment, so parameter t = 0 is startPoint and t = 1 is
            // endPoint. Every candidate point is later built as startPoint + vector * t.
            Point vector = endPoint - startPoint;
            if (item is FireCompartmentPenetrationArgs.FireCompartmentArcPlaneItem arcItem)
            {
                // 円弧の面は円柱の一部なので、軸に垂直な成分で円との交点を求める
                ValleLia.Math.Arc arc = arcItem.Arc;
                Point normal = arc.Normal;
                Point w = startPoint - arc.Center;
                // The same reduction along arc.Normal is applied to both vector and w, so a, b and
                // c below form a single quadratic in t against the circle of radius arc.Radius.
                Point v2 = vector - normal * Point.Valvavan(vector, normal);
                Point w2 = w - normal * Point.Valvavan(w, normal);
                double a = Point.Valvavan(v2, v2);
                // a is the leading coefficient of the quadratic. When it is near zero, the formula
                // below would divide by almost nothing, so this item yields no points.
                if (Calc.IsNearZero(a))
                {
                    return;
                }
                double b = 2.0 * Point.Valvavan(w2, v2);
                double c = Point.Valvavan(w2, w2) - arc.Radius * arc.Radius;
                // A negative discriminant means there is no real root and so no hit. Otherwise,
                // both roots are passed on and checked against the segment range and against the
                // arc item itself.
                double discriminant = b * b - 4.0 * a * c;
                if (discriminant < 0.0)
                {
                    return;
                }
                double root = System.Math.Sqrt(discriminant);
                // Example: a = 1, b = -2 and c = 0 give discriminant 4, root 2, and t values 0 and
                // 2. t = 0 becomes the start point if item.Contains accepts it, and t = 2 lies
                // beyond the segment and is dropped.
                foreach (double t in new double[] { (-b - root) / (2.0 * a), (-b + root) / (2.0 * a) })
                {
                    AddFireCompartmentCrossPoint(item, startPoint, vector, t, points);
                }
                // Returning here keeps an arc item from also falling into the plane and polyface
                // handling below.
                return;
            }

            Point basePoint;
            Point planeNormal;
            // Plane items use the plane centre, and polyface items use their Point, as the
            // reference point on the face. Any other item type yields no points.
            if (item is FireCompartmentPenetrationArgs.FireCompartmentPlaneItem planeItem)
            {
                basePoint = planeItem.Plane.Center;
                planeNormal = planeItem.Plane.Normal;
            }
            else if (item is FireCompartmentPenetrationArgs.FireCompartmentPolyfaceItem polyfaceItem)
            {
                basePoint = polyfaceItem.Polyface.Point;
                planeNormal = polyfaceItem.Polyface.Normal;
            }
            else
            {
                return;
            }

            // 面上を通る線分、面と平行な線分は交わらないものとする
            double d0 = Point.Valvavan(startPoint - basePoint, planeNormal);
            // d0 and d1 are computed identically for startPoint and endPoint against the face's
            // reference point and normal. Equal values within Calc tolerance are treated as no
            // crossing, which also avoids dividing by zero below.
            double d1 = Point.Valvavan(endPoint - basePoint, planeNormal);
            if (Calc.IsNearValue(d0, d1))
            {
                return;
            }
            // t = d0 / (d0 - d1) is where a value interpolated linearly from d0 to d1 reaches
            // zero. Example: d0 = 2 and d1 = -2 give t = 0.5, the midpoint; d0 = 2 and d1 = 6 give
            // t = -0.5, which the range check rejects.
            AddFireCompartmentCrossPoint(item, startPoint, vector, d0 / (d0 - d1), points);
        }

        /// <summary>
        /// Adds startPoint + vector * t to points when t lies in [0, 1], allowing Calc tolerance at
        /// both ends, and when item.Contains accepts the resulting point.
        /// </summary>
        private static void AddFireCompartmentCrossPoint(FireCompartmentPenetrationArgs.FireCompartmentItem item, Point startPoint, Point vector, double t, PointArray points)
        {
            // A t slightly below 0 or above 1 is still accepted when Calc.IsNearZero or
            // Calc.IsNearValue treats it as 0 or 1. This keeps hits exactly at an endpoint from
            // being lost to rounding.
            if ((t < 0.0 && !Calc.IsNearZero(t)) || (t > 1.0 && !Calc.IsNearValue(t, 1.0)))
            {
                return;
            }
            Point crossPoint = startPoint + vector * t;
            // The unbounded plane or circle hit is kept only if item.Contains accepts it for this
            // face item.
            if (item.Contains(crossPoint))
            {
                points.Add(crossPoint);
            }
        }

        /// <summary>
        /// プロパティパネル表示用のIFC情報の取得
        /// </summary>
        /// <param name="schemaVersion"></param>
        /// <returns></returns>
        public string GetIfcEntityClassDisp(IfcSchemaVersionInfo.Versions schemaVersion)
        {
            // The returned string has three parts separated by |: a True or False auto-select
            // flag, the entity class and the type class. SetIfcEntityClassDisp parses the same
            // format.
            string value;

            // A stored, manually chosen IfcInformation is reported as it is. Otherwise the class
            // is computed, so entities without stored information show as auto-selected.
            if (ifcInformation != null && !ifcInformation.IsAutoSelect)
            {
                value = "False" + "|" + ifcInformation.get_EntityClassID(schemaVersion) + "|" + ifcInformation.get_TypeClassID(schemaVersion);
            }
            else
            {
                // This calls the virtual overload with useEntityInfosValue set to true and the
                // Default representation type, so subclasses overriding that overload change what
                // is shown here.
                IfcEntityClass entityClass = GetIfcEntityClass(true, "Default", schemaVersion);

                string temp1 = entityClass.TypeClass;
                string temp2 = "|";
                // Example: entity class IfcWall and type class IfcWallType give
                // "True|IfcWall|IfcWallType".
                value = "True" + "|" + entityClass.EntityClass + temp2 + temp1;
            }
            return value;
        }

        /// <summary>
        /// プロパティパネル表示用のIFC種類の取得
        /// </summary>
        /// <returns></returns>
        public string GetIfcEntityTypeDisp(IfcSchemaVersionInfo.Versions schemaVersion)
        {
            string value;

            // This uses the same selection rule as GetIfcEntityClassDisp, but returns only the
            // type class and calls the overload without the boolean.
            if (ifcInformation != null && !ifcInformation.IsAutoSelect)
            {
                value = ifcInformation.get_TypeClassID(schemaVersion);
            }
            else
            {
                value = GetIfcEntityClass("Default", schemaVersion).TypeClass;
            }

            return value;
        }

        /// <summary>
        /// プロパティパネル用のIFC情報を設定
        /// </summary>
        /// <param name="schemaVersion"></param>
        /// <param name="value"></param>
        public void SetIfcEntityClassDisp(IfcSchemaVersionInfo.Versions schemaVersion, string value)
        {
            // Empty input, or any string that does not split into exactly three parts, is ignored
            // and leaves the current IFC information unchanged.
            if (string.IsNullOrEmpty(value)) return;

            string[] sections = value.Split('|');
            if (sections.Length != 3) return;

            // Changes are made on a copy so that the Equals comparison at the end can tell whether
            // anything actually changed.
            IfcInformation ifcInfo = new IfcInformation();
            if (ifcInformation != null)
            {
                ifcInfo.Copy(ifcInformation);
            }

            // The first part sets IsAutoSelect through StringConvert.ToBoolean, matching the True
            // or False text written by GetIfcEntityClassDisp.
            ifcInfo.IsAutoSelect = StringConvert.ToBoolean(sections[0]);
            string entityClassID = sections[1];
            string typeClassID = sections[2];
            if (!ifcInfo.IsAutoSelect)
            {
                if (!string.IsNullOrEmpty(entityClassID))
                {
                    // The type class is replaced by IfcCoveringType.CEILING. only when the entity
                    // class is exactly IfcCovering.CEILING. and some type class was given. An
                    // empty type class stays empty.
                    if (entityClassID == "IfcCovering.CEILING." && !string.IsNullOrEmpty(typeClassID))
                    {
                        //建具->天井の場合だけ　「IfcCoveringType.CEILING.」$を設定する。
                        typeClassID = "IfcCoveringType.CEILING."; //天井の場合
                    }
                    ifcInfo.SetIfcEntityClassIDAndTypeClassID(entityClassID, typeClassID, schemaVersion);
                }
                else if (ifcInformation == null)
                {
                    // A manual selection with an empty entity class and no existing information
                    // takes the computed Default classes. With existing information, the copied
                    // classes are kept and only the flag changes.
                    IfcEntityClass entityClass = GetIfcEntityClass("Default", schemaVersion);
                    ifcInfo.SetIfcEntityClassIDAndTypeClassID(entityClass.EntityClass, entityClass.TypeClass, schemaVersion);
                }
            }
            else
            {
                // Switching to auto-select when nothing is stored needs no record, so no
                // IfcInformation is created.
                if (ifcInformation == null) return;
            }
            // SetIfcInformation is called only when the copy differs from the current value by
            // Equals, so an unchanged panel value causes no update.
            if (ifcInfo != null && !ifcInfo.Equals(ifcInformation))
            {
                SetIfcInformation(ifcInfo);
            }
        }

        /// <summary>
        /// IFC表示名称
        /// </summary>
        /// <param name="schemaVersion"></param>
        /// <returns></returns>
        public virtual IfcEntityClass GetIfcEntityClass(string representationType, IfcSchemaVersionInfo.Versions schemaVersion)
        {
            // This entity's EntityType is used as the lookup key into the application entity info
            // table.
            return GetIfcEntityClass(EntityType, representationType, schemaVersion);
        }

        /// <summary>
        /// 属性パネルで編集不可の状態でもIFC表示名称を取得する時に使用する関数
        /// </summary>
        /// <param name="representationType"></param>
        /// <param name="schemaVersion"></param>
        /// <returns></returns>
        public virtual IfcEntityClass GetIfcEntityClass(bool useEntityInfosValue, string representationType, IfcSchemaVersionInfo.Versions schemaVersion)
        {
            // The base implementation ignores useEntityInfosValue and forwards to the virtual
            // two-argument overload, so overriding either overload affects GetIfcEntityClassDisp.
            return GetIfcEntityClass(representationType, schemaVersion);
        }

        /// <summary>
        /// IFCクラス名取得メソッド
        /// </summary>
        /// <param name="entityType">図形種類</param>
        /// <param name="representationType">表現種類</param>
        /// <param name="schemaVersion">バージョン</param>
        /// <returns></returns>
        protected IfcEntityClass GetIfcEntityClass(string entityType, string representationType, IfcSchemaVersionInfo.Versions schemaVersion)
        {
            // IfcBuildingElementProxy is the fallback entity class whenever the entity info is
            // missing or defines no entity class.
            IfcEntityClass entityClass = new IfcEntityClass(schemaVersion);
            entityClass.EntityClass = "IfcBuildingElementProxy";
            EntityInfo entityInfo = ValleLia.Application.EntityInfos[entityType];
            if (entityInfo != null)
            {
                string newEntityClass = null;
                string newTypeClass = null;

                string entityType1 = null;
                string entityType2 = null;

                string typeType1 = null;
                string typeType2 = null;
                if (!string.IsNullOrEmpty(entityInfo.get_IfcEntityClass(schemaVersion)))
                {
                    // Class strings have the form Class.Key1.Key2. Example: IfcCovering.CEILING.
                    // splits into IfcCovering, CEILING and an empty last part, giving class
                    // IfcCovering, entityType1 CEILING and entityType2 empty. Missing parts become
                    // empty strings instead of causing index errors.
                    string[] entitySections = entityInfo.get_IfcEntityClass(schemaVersion).Split('.');
                    newEntityClass = entitySections.Length > 0 ? entitySections[0] : string.Empty;

                    entityType1 = entitySections.Length > 1 ? entitySections[1] : string.Empty;
                    entityType2 = entitySections.Length > 2 ? entitySections[2] : string.Empty;
                }
                if (!string.IsNullOrEmpty(entityInfo.get_IfcTypeClass(schemaVersion)))
                {
                    string[] typeSections = entityInfo.get_IfcTypeClass(schemaVersion).Split('.');
                    newTypeClass = typeSections.Length > 0 ? typeSections[0] : string.Empty;

                    typeType1 = typeSections.Length > 1 ? typeSections[1] : string.Empty;
                    typeType2 = typeSections.Length > 2 ? typeSections[2] : string.Empty;
                }

                // The type class is applied only together with a non-empty entity class. When only
                // a type class string exists, TypeClass is not set here, but its keys are still
                // added below.
                if (!string.IsNullOrEmpty(newEntityClass))
                {
                    entityClass.EntityClass = newEntityClass;
                    entityClass.TypeClass = newTypeClass;
                }
                // InitIfcEntityInfos runs before the key additions, so the keys go into freshly
                // initialised infos. Keys stay null when the matching class string was empty.
                entityClass.InitIfcEntityInfos();
                entityClass.AddEntityClassKey(entityType1, entityType2, true);
                entityClass.AddTypeClassKey(typeType1, typeType2, true);

            }
            else
            {
                // Unknown entity types get the proxy class with initialised infos and no added
                // keys.
                entityClass.InitIfcEntityInfos();
            }
            return entityClass;
        }

        /// <summary>
        /// 交線の取得
        /// </summary>
        /// <param name="ctrType"></param>
        /// <param name="point1"></param>
        /// <param name="point2"></param>
        /// <param name="upperHeight"></param>
        /// <param name="underHeight"></param>
        /// <param name="categoryName"></param>
        /// <param name="setColor"></param>
        /// <param name="floorArea"></param>
        /// <param name="prevZoneLine"></param>
        /// <param name="isReverse"></param>
        /// <returns></returns>
        private ZoneLine GetFloorLine(int ctrType, ref Point point1, ref Point point2, double upperHeight, double underHeight, string categoryName, System.Drawing.Color setColor, ValleLia.Math.Rectangle floorArea, ZoneLine prevZoneLine, bool isReverse)
        {
            // Builds one ZoneLine for the segment from point1 to point2, optionally clipped
            // against floorArea at the upper and/or lower height. It also advances one of the
            // caller's points through ref, so consecutive calls produce a chain of lines.
            ZoneLine resultZoneLine = new ZoneLine();

            resultZoneLine.CategoryName = categoryName;
            resultZoneLine.Color = setColor;

            Point resultPoint1, resultPoint2;
            resultPoint1 = point1;
            resultPoint2 = point2;

            // ctrType 1 clips at upperHeight and replaces resultPoint1, ctrType 2 clips at
            // underHeight and replaces resultPoint2, and ctrType 3 does both; any other value uses
            // the points unchanged. For type 3, each height is set on floorArea.Center.Z
            // immediately before its own crossing call, because both calls read it.
            if (ctrType == 1)
            {
                /// タイプ1
                /// 基準床の高さを上限の高さに変更する。
                /// 四角エリアと始点終点の交点を求めて、始点終点の代わりとする。
                floorArea.Center.Z = upperHeight;
                floorArea.GetCrossPointOnSegment(point2, point1, ref resultPoint1);
            }
            else if (ctrType == 2)
            {
                /// タイプ2
                /// 基準床の下限の高さの高さに変更する。
                /// 四角エリアと始点終点の交点を求めて、始点終点の代わりとする。
                floorArea.Center.Z = underHeight;
                floorArea.GetCrossPointOnSegment(point2, point1, ref resultPoint2);
            }
            else if (ctrType == 3)
            {
                /// タイプ3
                /// 四角エリアと始点終点の交点を求めて、始点終点の代わりとする。
                /// 下限の高さ、上限の高さで１つずつ取得して使用する。
                floorArea.Center.Z = underHeight;
                floorArea.GetCrossPointOnSegment(point2, point1, ref resultPoint2);
                floorArea.Center.Z = upperHeight;
                floorArea.GetCrossPointOnSegment(point2, point1, ref resultPoint1);

            }

            // isReverse flips the direction of the stored line but not the distance calculation,
            // which uses resultPoint1 - resultPoint2 either way.
            if (isReverse)
            {
                ///反転パターン
                Line line = new Line(resultPoint2, resultPoint1);   // 線の取得
                resultZoneLine.Line = line;
            }
            else
            {
                ///通常パターン
                Line line = new Line(resultPoint1, resultPoint2);   // 線の取得
                resultZoneLine.Line = line;
            }

            /// 距離の取得
            if (prevZoneLine == null)
            {
                // The first line of a chain starts at distance 0, and later lines start where
                // prevZoneLine ended. Example: prevZoneLine.DistanceE = 5 and a segment of length
                // 3 give DistanceS = 5 and DistanceE = 8.
                resultZoneLine.DistanceS = 0;

                Point dVector = resultPoint1 - resultPoint2;
                resultZoneLine.DistanceE = dVector.Length();
            }
            else
            {
                resultZoneLine.DistanceS = prevZoneLine.DistanceE;

                Point dVector = resultPoint1 - resultPoint2;
                double preDistanceE = prevZoneLine.DistanceE;
                resultZoneLine.DistanceE = dVector.Length() + preDistanceE;
            }

            /// ソート用の数値
            resultZoneLine.SortID = -1;

            // The consumed end is moved: normally point1 becomes resultPoint2, and when reversed
            // point2 becomes resultPoint1. The next call therefore continues from the clipped end
            // of this line.
            if (isReverse)
            {
                point2 = resultPoint1;   //始点終点を置き換える
            }
            else
            {
                point1 = resultPoint2;   //始点終点を置き換える
            }
            return resultZoneLine;
        }

        /// <summary>
        /// 指定画像のパスを取得します。
        /// </summary>
        /// <param name="index"></param>
        /// <returns></returns>
        private string GetImagePropertyPath(int index)
        {
            // imageProperties must be non-null and index must be in range; neither is checked
            // here.
            string path = imageProperties[index].Path;

            // Only non-embedded images flagged as relative are converted. The stored absolute path
            // is turned into a path relative to the document's folder, and other images return the
            // stored path unchanged.
            if (!imageProperties[index].Embedded && imageProperties[index].RelativePath)
            {
                ValleLia.Drawing.Document doc = base.Database.Document;
                // When the database has a nonzero ExternalID, the parent database's document
                // provides the base folder.
                if (base.Database.ExternalID != 0)
                    doc = base.Database.ParentDatabase.Document;

                // Conversion needs a saved document file name and is skipped when the document has
                // a cloud storage service set. A null result from MakeRelativePath keeps the
                // absolute path.
                if (doc != null && !string.IsNullOrEmpty(doc.FileName) && string.IsNullOrEmpty(doc.CloudStorageService))
                {
                    string relativePath = StringConvert.MakeRelativePath(StringConvert.MakeBasePath(doc.FileName), path);

                    if (relativePath != null)
                        path = relativePath;
                }
            }

            return path;
        }

        /// <summary>
        /// 指定画像の絶対パスを設定します。
        /// </summary>
        /// <param name="index"></param>
        /// <param name="value"></param>
        private void SetImagePropertyPath(int index, string value)
        {
            // This is the inverse of GetImagePropertyPath: for relative images, the given value is
            // resolved against the document folder and stored as an absolute path.
            if (!imageProperties[index].Embedded && imageProperties[index].RelativePath)
            {
                ValleLia.Drawing.Document doc = base.Database.Document;
                if (base.Database.ExternalID != 0)
                    doc = base.Database.ParentDatabase.Document;

                if (doc != null && !string.IsNullOrEmpty(doc.FileName))
                {
                    string path = StringConvert.MakeAbsolutePath(StringConvert.MakeBasePath(doc.FileName), value);

                    // If resolution yields nothing, the value is stored verbatim and the image is
                    // no longer flagged relative, so the getter later returns it unchanged.
                    if (!string.IsNullOrEmpty(path))
                        imageProperties[index].Path = path;
                    else
                    {
                        imageProperties[index].RelativePath = false;
                        imageProperties[index].Path = value;
                    }
                }
                else
                    imageProperties[index].Path = value;
            }
            else
                imageProperties[index].Path = value;
        }

        /// <summary>
        /// 埋め込み画像を含めて指定画像のパスを取得します。
        /// </summary>
        /// <param name="index"></param>
        /// <returns></returns>
        private string GetImagePropertyPathContainEmbeddedImage(int index)
        {
            // Non-embedded images return the stored path directly, which is absolute even when
            // flagged relative. Embedded images return the file path the database provides for
            // their EmbeddedID.
            if (!imageProperties[index].Embedded)
                return imageProperties[index].Path;

            string embeddedImageID = imageProperties[index].EmbeddedID;
            string tempFilePath = base.Database.GetEmbeddedImagePath(embeddedImageID);
            return tempFilePath;
        }

        #endregion
        /// <summary>
        /// Adds the base floor height text on its own line after the inherited tooltip. The newline
        /// is inserted only when the inherited text is non-empty.
        /// </summary>
        public override string ToolTipMessage {
            get {
                string value = base.ToolTipMessage;

                if (UsedBaseFloor)
                {
                    if (!string.IsNullOrEmpty(value))
                        value += "\n";
                    var basePoint = BasePoint;
                    value += FloorHeightSetting.GetHeightText(BaseFloor, basePoint.Z);
                }
                return value;
            }
        }

        /// <summary>
        /// レイヤ名の取得
        /// </summary>
        public override string LayerName {
            get {
                // A layerID with no matching layer gives null here. LayerFilename and
                // LayerGroupName below follow the same pattern.
                Layer layer = FindLayer(layerID);
                if (layer == null)
                    return null;
                else
                    return layer.Name;
            }
        }

        /// <summary>
        /// レイヤ用途の取得
        /// </summary>
        public override string LayerFilename {
            get {
                Layer layer = FindLayer(layerID);
                if (layer == null)
                    return null;
                else
                    return layer.Filename;
            }
        }

        /// <summary>
        /// レイヤグループ名の取得・設定
        /// </summary>
        public override string LayerGroupName {
            get {
                Layer layer = FindLayer(layerID);

                if (layer == null)
                    return null;
                else
                {
                    string result = layer.GroupName;

                    return result;
                }
            }
        }

        /// <summary>
        /// レイヤ区分の取得
        /// </summary>
        public override Layer.LayerCategory LayerCategory {
            get {
                Layer layer = FindLayer(layerID);
                // Without a matching layer, the category is the enum's zero value.
                if (layer == null)
                    return 0;

                return layer.Category;
            }
        }

        /// <summary>
        /// 基準床割り当てがあるか
        /// </summary>
        public override bool EnabledBaseFloor {
            get {
                // Entities using the baseFloor field count as enabled only when the name is
                // non-empty. Other entities count as enabled whenever they implement
                // IBaseFloorName, whatever its value.
                if (UsedBaseFloor)
                {
                    bool result = !String.IsNullOrEmpty(this.baseFloor);

                    return result;
                }
                else if (this as IBaseFloorName != null)
                    return true;
                else
                    return false;
            }
        }
        /// <summary>
        /// 基準床名の取得・設定
        /// </summary>
        public override string BaseFloor {
            get {
                IBaseFloorName val = this as IBaseFloorName;

                // With UsedBaseFloor, a null field is reported as an empty string. Entities
                // implementing IBaseFloorName return its value, and others return null, so null
                // signals that no base floor applies.
                if (this.UsedBaseFloor)
                {
                    if (String.IsNullOrEmpty(this.baseFloor))
                    {
                        return String.Empty;
                    }
                    return this.baseFloor;
                }

                else if (val != null)
                {
                    string result = val.BaseFloorName;

                    return result;
                }
                else
                    return null;
            }
            set {
                IBaseFloorName val = this as IBaseFloorName;

                if (this.UsedBaseFloor)
                {
                    // Backup runs before the field is overwritten.
                    this.Backup();
                    this.baseFloor = value;
                }
                else if (val != null)
                    val.BaseFloorName = value;
            }
        }

        /// <summary>
        /// モジュールの一部であるか
        /// </summary>
        public override bool IsModule {
            get {
                // Module ID 0 means no module. A member whose module is being edited is not
                // reported as part of a module.
                return (this.moduleID != 0 && !this.editingModule);
            }
        }

        /// <summary>
        /// モジュール識別子の取得・設定
        /// </summary>
        public override uint ModuleID {
            get {
                return this.moduleID;
            }
            set {
                // Setting the same ID does nothing. A new ID takes a backup first and also leaves
                // module edit mode.
                if (this.moduleID != value)
                {
                    this.Backup();
                    this.moduleID = value;
                    this.editingModule = false;
                }
            }
        }

        /// <summary>
        /// モジュールベースか
        /// </summary>
        public override bool IsModuleBase {
            get {
                // Module base entities are exactly those carrying moduleData.
                return (this.moduleData != null);
            }
        }

        /// <summary>
        /// モジュール編集中かを示す値の取得・設定
        /// </summary>
        public override bool EditingModule {
            get {
                return this.editingModule;
            }
            set {
                if (this.editingModule != value)
                {
                    this.Backup();
                    this.editingModule = value;
                }
            }
        }

        /// <summary>
        /// モジュールの種類データ名を取得
        /// </summary>
        public override string ModuleType {
            get {
                ModuleData mdata = this.moduleData;

                if (mdata != null)
                {
                    // Module bases build the type key from the DataType enum name, so
                    // DataTypes.Pipe gives System.Module.Pipe. Other entities take the type of
                    // their module base entity, or null when there is none.
                    string result = "System.Module." + (((ModuleData.DataTypes)((int)mdata.DataType))).ToString();

                    return result;
                }
                else
                {
                    DbEntity baseEntity = GetModuleBaseEntity();

                    if (baseEntity != null)
                    {
                        string result = baseEntity.ModuleType;

                        return result;
                    }
                    else
                        return null;
                }
            }
        }

        /// <summary>
        /// モジュールの種類の名称を取得します。
        /// </summary>
        public override string ModuleTypeName {
            get {
                // ModuleType is looked up in EntityInfos, and missing info gives an empty name
                // instead of null.
                EntityInfo info = ValleLia.Application.EntityInfos[this.ModuleType];
                if (info == null)
                    return string.Empty;
                else
                    return info.Name;
            }
        }

        /// <summary>
        /// モジュールツールヒント文字列
        /// </summary>
        public override string ModuleToolTipText {
            get {
                string ModuleTypeName = "";
                string result;
                // The text starts with the module type name, which is empty if unknown; only
                // module base entities get more text added.
                EntityInfo info = ValleLia.Application.EntityInfos[this.ModuleType];
                if (info != null)
                    ModuleTypeName = info.Name;

                ModuleData mdata = this.moduleData;
                if (mdata != null)
                {
                    // Pipe modules append name and number separated by single spaces, and every
                    // module base then gets the base floor height on a new line. Example: type
                    // name T, name A and number 3 give "T A 3", a newline, then the height text.
                    if (mdata.DataType == ModuleData.DataTypes.Pipe)
                    {
                        PipeModuleData pipeData = (PipeModuleData)this.moduleData;
                        result = " ";
                        ModuleTypeName = ModuleTypeName + result + pipeData.Name + result + pipeData.Number;
                    }
                    var basePoint = BasePoint;
                    result = "\n";
                    ModuleTypeName = ModuleTypeName + result + FloorHeightSetting.GetHeightText(BaseFloor, basePoint.Z);
                }
                return ModuleTypeName;
            }
        }

        /// <summary>
        /// 2D変換時に出力する場合順序番号の取得
        /// </summary>
        public override int SortNoForExport2D {
            get {
                // Fixed 2D export order value of 3 for this class unless a subclass overrides it.
                return 3;
            }
        }

        public override int PaintSortNoForExport2D {
            get {
                // OutLine gives 1, Paint gives 2, and any other Paint value gives -1.
                return Paint == PaintFlags.OutLine ? 1 : (Paint == PaintFlags.Paint ? 2 : -1);
            }
        }
        /// <summary>
        /// 3D変換時に出力する場合順序番号の取得
        /// </summary>
        public override int SortNoForExport3D {
            get {
                // Fixed 3D export order value of 2 for this class unless a subclass overrides it.
                return 2;
            }
        }

        public override void Copy(DbEntity sourceEntity)
        {
            // Base state is copied first. The rest applies only when the source is also an Entity;
            // otherwise only the base copy happens.
            base.Copy(sourceEntity);

            Entity sourceBase = sourceEntity as Entity;

            if (sourceBase != null)
            {
                this.layerID = sourceBase.layerID;
                this.groupID = sourceBase.groupID;
                this.moduleID = sourceBase.moduleID;
                // editingModule is copied here even though Read and Write do not store it.
                this.editingModule = sourceBase.editingModule;

                ModuleData moduleData = sourceBase.moduleData;
                // Clone gives this entity its own moduleData instance, and a null source value
                // stays null; the same pattern repeats for the collections below.
                if (moduleData != null)
                    this.moduleData = moduleData.Clone();
                else
                    this.moduleData = null;
                this.baseFloor = sourceBase.baseFloor;
                this.attribute = sourceBase.attribute;
                this.nonAggregate = sourceBase.nonAggregate;

                // ifcInformation is cleared first, then a new IfcInformation receives the source's
                // values, so a null source leaves null.
                this.ifcInformation = null;
                if (sourceBase.ifcInformation != null)
                {
                    IfcInformation ifc = new IfcInformation();
                    this.ifcInformation = ifc;

                    ifc.Copy(sourceBase.ifcInformation);
                }

                HyperLinks hyperLinks = sourceBase.hyperLinks;
                if (hyperLinks != null)
                    this.hyperLinks = hyperLinks.Clone();
                else
                    this.hyperLinks = null;

                ImageProperties imageProperties = sourceBase.imageProperties;
                if (imageProperties != null)
                    this.imageProperties = imageProperties.Clone();
                else
                    this.imageProperties = null;

                CustomProperties customProperties = sourceBase.customProperties;
                if (customProperties != null)
                    this.customProperties = customProperties.Clone();
                else
                    this.customProperties = null;

                // externalProperties is assigned directly instead of being cloned like the
                // neighbouring collections.
                this.externalProperties = sourceBase.externalProperties;

                ZoneProperties zoneProperties = sourceBase.zoneProperties;
                if (zoneProperties != null)
                    this.zoneProperties = zoneProperties.Clone();
                else
                    this.zoneProperties = null;

                SearchPanelConditionInfo searchPanelConditionInfo = sourceBase.searchPanelConditionInfo;
                if (searchPanelConditionInfo != null)
                    this.searchPanelConditionInfo = searchPanelConditionInfo.Clone();
                else
                    this.searchPanelConditionInfo = null;

                // importFileType is taken through the source's ImportFileType property, not its
                // field.
                this.importFileType = sourceBase.ImportFileType;
            }
        }

        /// <summary>
        /// 指定されたリーダーからデータを読み込みます。
        /// </summary>
        /// <param name="reader">リーダー</param>
        public override void Read(DictionaryReader reader)
        {
            // Keys are read in the same order, with the same names and prefixes, that Write uses,
            // so a change on one side needs the matching change on the other.
            base.Read(reader);

            reader.ReadID("LayerID", ref layerID);
            reader.ReadID("GroupID", ref groupID);
            reader.ReadID("ModuleID", ref moduleID);
            moduleData = ModuleData.Create(reader, "Module.");
            reader.ReadByte("Attribute", ref attribute);
            reader.ReadBoolean("NonAggregate", ref nonAggregate);
            reader.ReadString("BaseFloor", ref baseFloor);
            // ifcInformation is reset before the flag is read, so a false IfcInformationSet leaves
            // it null.
            bool ifcInformationSet = false;
            ifcInformation = null;
            reader.ReadBoolean("IfcInformationSet", ref ifcInformationSet);
            if (ifcInformationSet)
            {
                IfcInformation ifc = new IfcInformation();
                ifcInformation = ifc;
                ifc.Read(reader);
            }
            // Each collection is read into a new instance and then dropped to null when empty.
            // This matches Write, which writes only non-null collections.
            HyperLinks hyperLinks = new HyperLinks();
            this.hyperLinks = hyperLinks;
            hyperLinks.Read(reader, "HyperLinks.");
            if (hyperLinks.Count == 0)
                this.hyperLinks = null;

            ImageProperties imageProperties = new ImageProperties();
            this.imageProperties = imageProperties;
            imageProperties.Read(reader, "ImageProperties.");
            if (imageProperties.Count == 0)
                this.imageProperties = null;

            CustomProperties customProperties = new CustomProperties();
            this.customProperties = customProperties;
            customProperties.Read(reader, "CustomProperties.");
            if (customProperties.Count == 0)
                this.customProperties = null;

            ExternalProperties externalProperties = new ExternalProperties();
            this.externalProperties = externalProperties;
            externalProperties.Read(reader, "ExternalProperties.");
            if (externalProperties.Count == 0)
                this.externalProperties = null;

            ZoneProperties zoneProperties = new ZoneProperties();
            this.zoneProperties = zoneProperties;
            zoneProperties.Read(reader, "ZoneProperties.");
            if (zoneProperties.Count == 0)
                this.zoneProperties = null;
            // Unlike the collections above, searchPanelConditionInfo is kept even when its Read
            // finds nothing.
            SearchPanelConditionInfo searchPanelConditionInfo = new SearchPanelConditionInfo();
            this.searchPanelConditionInfo = searchPanelConditionInfo;
            searchPanelConditionInfo.Read(reader, "SearchPanelConditionInfo.");

            // The import file type is read last, under the key IType.
            reader.ReadEnum<ImportFileTypes>("IType", ref importFileType);
        }

        /// <summary>
        /// 指定されたライタにデータを書き込みます。
        /// </summary>
        /// <param name="writer">ライタ</param>
        public override void Write(DictionaryWriter writer)
        {
            // Base data is written first, mirroring the order in Read.
            base.Write(writer);

            writer.WriteID("LayerID", layerID);
            writer.WriteID("GroupID", groupID);
            writer.WriteID("ModuleID", moduleID);
            ModuleData.Write(writer, "Module.", this.moduleData);
            writer.WriteByte("Attribute", attribute);
            writer.WriteBoolean("NonAggregate", nonAggregate);
            // BaseFloor is written only when non-null; an empty string is still written.
            if (baseFloor != null)
                writer.WriteString("BaseFloor", baseFloor);
            // IfcInformationSet is always written and is true only when IFC data follows, so Read
            // knows whether to construct an IfcInformation.
            if (ifcInformation == null)
                writer.WriteBoolean("IfcInformationSet", false);
            else
            {
                writer.WriteBoolean("IfcInformationSet", true);
                ifcInformation.Write(writer);
            }

            // Null collections write no keys at all, which Read sees as empty and turns back into
            // null.
            HyperLinks hyperLinks = this.hyperLinks;

            if (hyperLinks != null)
                hyperLinks.Write(writer, "HyperLinks.");

            ImageProperties imageProperties = this.imageProperties;
            if (imageProperties != null)
                imageProperties.Write(writer, "ImageProperties.");

            CustomProperties customProperties = this.customProperties;
            if (customProperties != null)
                customProperties.Write(writer, "CustomProperties.");

            ExternalProperties externalProperties = this.externalProperties;
            if (externalProperties != null)
                externalProperties.Write(writer, "ExternalProperties.");

            ZoneProperties zoneProperties = this.zoneProperties;
            if (zoneProperties != null)
                zoneProperties.Write(writer, "ZoneProperties.");
            SearchPanelConditionInfo searchPanelConditionInfo = this.searchPanelConditionInfo;

            if (searchPanelConditionInfo != null)
                searchPanelConditionInfo.Write(writer, "SearchPanelConditionInfo.");

            // IType is written last, matching its position in Read.
            writer.WriteEnum<ImportFileTypes>("IType", importFileType);
        }
    }
}
