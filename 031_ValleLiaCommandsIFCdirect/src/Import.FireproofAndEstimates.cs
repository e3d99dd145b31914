/*
 * Applies IFC property-set data to the entities built during import. It tidies duct geometry for
 * class "D" items and renames base floors through a replacement map. It also assigns fire-proof,
 * fire-compartment, wall-material and floor-material values by matching a configured property-set
 * name, item and value, and groups entities into estimate-data tree nodes. Each matcher fetches
 * the IFC information of one source IfcEntity and tests the created entities against a settings
 * list, using a one-element array as the ref target for property lookups. The estimate builders
 * read importSettings.EntityProperties keyed by P21 ID and share the PsetBEBridge_Hedder prefix,
 * which switches with the import file's property-set version.
 */
using System;
using System.Drawing;
using System.Collections.Generic;
using ValleLia.Entities;
using ValleLia.Entities.Architecture;
using ValleLia.Entities.Drawing;
using ValleLia.Entities.Facility;
using ValleLia.Entities.General;
using ValleLia.Math;
using ValleLia.Databases;
using ValleLia.Forms;
using ValleLia.Forms.Controls;
using ValleLia.Tools;
using ValleLia.Web;
using ValleLia.Commands.DWGdirect;
using ViewerOpenMode = ValleLia.Commands.IFCdirect.ImportSettings.OpenModes;

namespace ValleLia.Commands.IFCdirect
{
    public partial class Import : DWGdirect.Import
    {
        /// <summary>
        /// Only items whose DataClass is "D" are touched. Straight or other rectangular duct keys
        /// set the centre flag. Fitting keys (elbow, S-curve, junctions, damper,
        /// rectangular-to-circular, opening) set the point flag. With neither flag set, the method
        /// returns without changing anything.
        /// </summary>
        private void CorrectVectorForInfiPoints(IfcPropertySets psets, ValleLia.Entities.FacilityItems.CEQItem item)
        {
            if (item.DataClass != "D") return;

            bool convertDucCenter = false;
            bool convertDucPoint = false;
            // All keys are scanned, so one item can set both flags.
            foreach (string pSetKey in psets.Keys)
            {
                if (pSetKey == PsetBEBridge_Hedder + "RectangularDuctStraight" ||
                    pSetKey == PsetBEBridge_Hedder + "RectangularDuctOther")
                {
                    convertDucCenter = true;
                }
                else if (pSetKey == PsetBEBridge_Hedder + "RectangularDuctElbow" ||
                    pSetKey == PsetBEBridge_Hedder + "RectangularDuctSCurve" ||
                    pSetKey == PsetBEBridge_Hedder + "RectangularDuctThreeWayJunction" ||
                    pSetKey == PsetBEBridge_Hedder + "RectangularDuctTwoWayJunction" ||
                    pSetKey == PsetBEBridge_Hedder + "RectangularDuctDamper" ||
                    pSetKey == PsetBEBridge_Hedder + "RectangularToCircularDuct" ||
                    pSetKey == PsetBEBridge_Hedder + "RectangularDuctOpening")
                {
                    convertDucPoint = true;
                    continue;
                }
            }
            // With only the point flag set, control skips to the final block. With the centre flag
            // set, the centre correction runs first and the point block may still run afterwards.
            if (!convertDucCenter)
            {
                if (!convertDucPoint)
                {
                    return;
                }
            }
            else
            {
                ValleLia.Entities.FacilityItems.CEQFacilityItem fi = item.Facility;
                // The test below accepts absolute angles from 87 up to, but not including, 93,
                // plus values Calc.IsNearValue treats as equal to either bound. For example 89.8
                // or -90.4 pass, while 85 fails and this branch changes nothing.
                double angle = fi.MajorVector.Angle(fi.MinorVector);
                if ((System.Math.Abs(angle) >= (90.0 - 3.0) && System.Math.Abs(angle) < (90.0 + 3.0)) ||
                    Calc.IsNearValue(System.Math.Abs(angle), 90.0 - 3.0) ||
                    Calc.IsNearValue(System.Math.Abs(angle), 90.0 + 3.0))
                {
                    // Round(1) is applied to the base point and vectors first, so the normal and
                    // projections below are computed from the rounded values.
                    item.Facility.BasePoint.Round(1);
                    item.Facility.MajorVector.Round(1);
                    item.Facility.MinorVector.Round(1);

                    // The normal is rebuilt from the rounded major and minor vectors read through
                    // fi, which was taken from item.Facility.
                    item.Facility.NormalVector =
                        ValleLia.Math.Point.Cross(fi.MajorVector, fi.MinorVector).UnitVector();

                    ValleLia.Entities.FacilityItems.CEQConnectItem[] ci = item.Facility.ConnectItems;
                    // ConnectItems must hold at least two entries. When either of the first two is
                    // null the method returns, which also skips the point-flag block at the end.
                    if (ci[0] != null && ci[1] != null)
                    {
                        ci[0].Point.Round(1);
                        item.Facility.ConnectItems[1].Point.Round(1);

                        // The end whose NextCEQNo is not "0" stays fixed. A second point is formed
                        // by adding MajorVector to it, and Line.Project with the opposite connect
                        // point gives a rounded point that replaces that opposite end. End 1 is
                        // checked only when end 0 is "0", and if both are "0" no end moves.
                        if (item.Facility.ConnectItems[0].NextCEQNo != "0")
                        {
                            ValleLia.Math.Point project_from_p1 =
                                fi.ConnectItems[0].Point + fi.MajorVector;

                            ValleLia.Entities.FacilityItems.CEQConnectItem[] cis = item.Facility.ConnectItems;
                            ValleLia.Math.Point projectedPoint = ValleLia.Math.Line.Project(cis[0].Point, project_from_p1, cis[1].Point);
                            projectedPoint.Round(1);

                            // Example: end 0 at (0,0,0), MajorVector (1,0,0) and end 1 at
                            // (5,0.2,0). If Line.Project returns the foot on that line, end 1
                            // becomes (5,0,0).
                            item.Facility.ConnectItems[1].Point = projectedPoint;
                        }
                        else if (item.Facility.ConnectItems[1].NextCEQNo != "0")
                        {
                            ValleLia.Math.Point project_from_p1 =
                                fi.ConnectItems[1].Point + fi.MajorVector;

                            ValleLia.Entities.FacilityItems.CEQConnectItem[] cis = item.Facility.ConnectItems;
                            ValleLia.Math.Point projectedPoint = ValleLia.Math.Line.Project(cis[1].Point, project_from_p1, cis[0].Point);
                            projectedPoint.Round(1);

                            item.Facility.ConnectItems[0].Point = projectedPoint;
                        }
                    }
                    else
                    {
                        return;
                    }
                }
            }

            // Fittings only get their base point and vectors rounded and the normal rebuilt; their
            // connect points are left as they are. When both flags were set, this repeats the
            // rounding on values already rounded above.
            if (convertDucPoint == true)
            {
                ValleLia.Entities.FacilityItems.CEQFacilityItem fi = item.Facility;
                item.Facility.BasePoint.Round(1);
                item.Facility.MajorVector.Round(1);
                item.Facility.MinorVector.Round(1);

                item.Facility.NormalVector =
                    ValleLia.Math.Point.Cross(fi.MajorVector, fi.MinorVector).UnitVector();
            }
        }


        /// <summary>
        /// 全平面図エンティティの床名称を変更する
        /// </summary>
        private void ReNewBaseFloorNameForChangedOwnPlanEntity()
        {
            // Without a replacement map nothing is renamed. Only entities that are not in the
            // create status and have EnabledBaseFloor set are considered.
            if (importSettings.ReplacedFloorNameForLoadIFCData != null)
            {
                foreach (DbEntity entity in this.Entities)
                {
                    if (!entity.IsStatusCreate && entity.EnabledBaseFloor)
                    {
                        // Route information text keeps its floor in CustomizedBaseFloorName. It is
                        // replaced only when base-floor naming is enabled, a height format is
                        // present, and the name is non-empty and a map key. Other entities have
                        // BaseFloor swapped directly when it is a map key, e.g. a map from "2F" to
                        // "3F" turns BaseFloor "2F" into "3F".
                        if (entity is RouteInfomationText)
                        {
                            RouteInfomationText routeInfo = entity as RouteInfomationText;
                            if (routeInfo.IsRouteInfoBaseFloorNameEnable() && routeInfo.HaveHeightFormat())
                            {
                                string heightFloorName = routeInfo.CustomizedBaseFloorName;
                                if (!String.IsNullOrEmpty(heightFloorName) && importSettings.ReplacedFloorNameForLoadIFCData.ContainsKey(heightFloorName))
                                {
                                    routeInfo.CustomizedBaseFloorName = importSettings.ReplacedFloorNameForLoadIFCData[heightFloorName];
                                }
                            }
                        }
                        else
                        {
                            if (importSettings.ReplacedFloorNameForLoadIFCData.ContainsKey(entity.BaseFloor))
                            {
                                entity.BaseFloor = importSettings.ReplacedFloorNameForLoadIFCData[entity.BaseFloor];
                            }
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Sets FireProof on the created entities from the first configured FireProofStructure item
        /// that matches. A match needs the item's property-set name and item to exist on the source
        /// IfcEntity, and the found value to contain the item's PsetValue.
        /// </summary>
        private void SetFireProofStructure(IfcEntity ifcEntity, CreateEntityList createEntities, IfcItemList<FireProofStructure> fireProofStructureList)
        {
            if (fireProofStructureList.Count <= 0)
            {
                return;
            }
            foreach (Entity entity in createEntities)
            {
                // A one-element array supplies the ref slot for TryGetValue. It is reset to null
                // before each lookup so a value from an earlier item cannot be tested again.
                IfcPropertySetValue[] psetValue = new IfcPropertySetValue[1] { null };
                // The IFC information comes from the single source ifcEntity, so every created
                // entity is tested against the same property sets.
                IfcInformation ifcInfo = ifcFile.GetIfcInformation(ifcEntity, true, true, true);
                foreach (IfcItem<FireProofStructure> item in importSettings.ArchiInfoSettings.FireProofStructureList)
                {
                    psetValue[0] = null;
                    string key1 = item.PsetItem;
                    string key2 = item.PsetName;
                    // Arguments go as set name, then property name (PsetName, PsetItem). The break
                    // stops at the first match, so list order sets priority when several items
                    // would match.
                    if (ifcInfo.PropertySet.TryGetValue(key2, key1, ref psetValue[0]))
                    {
                        if (psetValue[0].Contains(item.PsetValue))
                        {
                            entity.FireProof = item.MappingValue;
                            break;
                        }
                    }
                }
            }
            return;
        }

        /// <summary>
        /// Unlike the other matchers there is no break, so each matching FireCompartmentType item
        /// yields its own compartment for the entity. GetPointsForFireCompartment fills the
        /// boundary points, retarding type, source GUID and height. When it returns false, nothing
        /// is created for that item.
        /// </summary>
        private void CreateFireCompartment(IfcEntity ifcEntity, CreateEntityList createEntities, IfcItemList<FireCompartmentType> fireCompartmentList)
        {
            if (fireCompartmentList.Count <= 0)
            {
                return;
            }
            string originalElementGUID;
            foreach (Entity entity in createEntities)
            {
                IfcPropertySetValue[] psetValue = new IfcPropertySetValue[1] { null };
                originalElementGUID = null;
                IfcInformation ifcInfo = ifcFile.GetIfcInformation(ifcEntity, true, true, true);
                foreach (IfcItem<FireCompartmentType> item in importSettings.ArchiInfoSettings.FireCompartmentList)
                {
                    psetValue[0] = null;
                    string key1 = item.PsetItem;
                    string key2 = item.PsetName;

                    if (ifcInfo.PropertySet.TryGetValue(key2, key1, ref psetValue[0]))
                    {
                        if (psetValue[0].Contains(item.PsetValue))
                        {
                            // These defaults are reset for each match: the type starts as Floor
                            // and the height as 0 unless the helper overwrites them.
                            FireCompartment.FireRetardingType fireRetardingType = FireCompartment.FireRetardingType.Floor;
                            ValleLia.Math.PointArray points = new ValleLia.Math.PointArray();
                            originalElementGUID = null;
                            double height = 0;

                            if (GetPointsForFireCompartment(entity, ref fireRetardingType, points, ref originalElementGUID, ref height))
                            {
                                FireCompartmentType fireCompartment = item.MappingValue;

                                // The compartment goes to the layer group named by layerGrpName
                                // with ".ifc" appended. A null result is tolerated below.
                                FireCompartment fireCompartmentEntity = CreateFireCompartment(fireRetardingType, points, originalElementGUID, height, fireCompartment, layerGrpName + ".ifc");

                                // In debug mode the GUID of the created entity the compartment
                                // came from is stored under a "Debug" property set. IFC
                                // information is created first when the compartment has none.
                                if (importSettings.DebugMode && fireCompartmentEntity != null)
                                {
                                    IfcInformation ifcInformation = fireCompartmentEntity.GetIfcInformation();
                                    if (ifcInformation == null) ifcInformation = new IfcInformation();
                                    ifcInformation.PropertySet.Add("Debug", "FireCompartmentOriginalElementGUID", entity.GUID);
                                    fireCompartmentEntity.SetIfcInformation(ifcInformation);
                                }
                            }
                        }
                    }
                }
            }
            return;
        }

        /// <summary>
        /// Only AWall entities are considered. The first matching item gives the wall's material
        /// name, and FireProof is then derived from that name through wallInfos, so the name must
        /// be set before the lookup.
        /// </summary>
        private void SetWallInfo(IfcEntity ifcEntity, CreateEntityList createEntities, IfcItemList<string> wawllInfoList, WallInfos wallInfos)
        {
            if (wawllInfoList.Count <= 0)
            {
                return;
            }
            foreach (Entity entity in createEntities)
            {
                if (!(entity is AWall)) continue;
                AWall wall = entity as AWall;

                IfcPropertySetValue[] psetValue = new IfcPropertySetValue[1] { null };
                IfcInformation ifcInfo = ifcFile.GetIfcInformation(ifcEntity, true, true, true);
                foreach (IfcItem<string> item in wawllInfoList)
                {
                    psetValue[0] = null;
                    string key1 = item.PsetItem;
                    string key2 = item.PsetName;
                    if (ifcInfo.PropertySet.TryGetValue(key2, key1, ref psetValue[0]))
                    {
                        if (psetValue[0].Contains(item.PsetValue))
                        {
                            wall.WallMaterialName = item.MappingValue;
                            wall.FireProof = wallInfos.GetFireProofStructureByWallMaterialName(wall.WallMaterialName);
                            break;
                        }
                    }
                }
            }
            return;
        }

        /// <summary>
        /// Same flow as SetWallInfo, but for AFloor entities. The first matching item sets
        /// FloorMaterialName, which floorMaterialInfos then turns into FireProof.
        /// </summary>
        private void SetFloorMaterialInfo(IfcEntity ifcEntity, CreateEntityList createEntities, IfcItemList<string> floorInfoList, FloorMaterialInfos floorMaterialInfos)
        {
            if (floorInfoList.Count <= 0)
            {
                return;
            }
            foreach (Entity entity in createEntities)
            {
                if (!(entity is AFloor)) continue;
                AFloor floor = entity as AFloor;

                IfcPropertySetValue[] psetValue = new IfcPropertySetValue[1] { null };
                IfcInformation ifcInfo = ifcFile.GetIfcInformation(ifcEntity, true, true, true);
                foreach (IfcItem<string> item in floorInfoList)
                {
                    psetValue[0] = null;
                    string key1 = item.PsetItem;
                    string key2 = item.PsetName;
                    if (ifcInfo.PropertySet.TryGetValue(key2, key1, ref psetValue[0]))
                    {
                        if (psetValue[0].Contains(item.PsetValue))
                        {
                            floor.FloorMaterialName = item.MappingValue;
                            floor.FireProof = floorMaterialInfos.GetFireProofStructureByFloorMaterialName(floor.FloorMaterialName);
                            break;
                        }
                    }
                }
            }
            return;
        }

        /// <summary>
        /// Builds four estimate-data groupings and hands each to the entity tree panel:
        /// construction places, construction items, thermal insulation, then painting. Nothing is
        /// added in facility system map mode or when the settings' PsetVersion is below 1.3, e.g.
        /// 1.2. An empty grouping yields a null node set, which is still passed to
        /// SetEntityTreeNodes.
        /// </summary>
        private void SetEntityTreeOfEstimateDatas(Dictionary<string, List<uint>> p21IDToEntities)
        {
            ImportSettings settings = this.importSettings;
            if (settings.OpenMode != ViewerOpenMode.FacilitySystemMap &&
                settings.PsetVersion >= 1.3)
            {
                string kindName = "IFC・施工場所";
                EstimateDataDictionary dic_ConstructionPlaces =
                    this.GetEstimateDataDic_ConstructionPlaces(p21IDToEntities);
                this.EntityTreePanel.SetEntityTreeNodes(
                    this.GetEntityTreeNodeOfEstimateData(kindName, dic_ConstructionPlaces));

                kindName = "IFC・工事項目";
                EstimateDataDictionary dic_ConstructionItems =
                    this.GetEstimateDataDic_ConstructionItems(p21IDToEntities);
                this.EntityTreePanel.SetEntityTreeNodes(
                    this.GetEntityTreeNodeOfEstimateData(kindName, dic_ConstructionItems));

                kindName = "IFC・保温区分";
                EstimateDataDictionary dic_ThermalInsulationDivisions =
                    this.GetEstimateDataDic_ThermalInsulationDivisions(p21IDToEntities);
                this.EntityTreePanel.SetEntityTreeNodes(
                    this.GetEntityTreeNodeOfEstimateData(kindName, dic_ThermalInsulationDivisions));

                kindName = "IFC・塗装区分";
                EstimateDataDictionary dic_PaintingDivisions =
                    this.GetEstimateDataDic_PaintingDivisions(p21IDToEntities);
                this.EntityTreePanel.SetEntityTreeNodes(
                    this.GetEntityTreeNodeOfEstimateData(kindName, dic_PaintingDivisions));
            }
        }

        /// <summary>
        /// Groups entity ids by the construction place code and name in the EstimateData property
        /// set. A P21 ID is skipped when its id list is empty, it has no entry in
        /// importSettings.EntityProperties, either property is missing, or either value list is
        /// empty. Only the first value of each property is used.
        /// </summary>
        private EstimateDataDictionary GetEstimateDataDic_ConstructionPlaces(
            Dictionary<string, List<uint>> p21IDToEntities)
        {
            EstimateDataDictionary dic = new EstimateDataDictionary();
            IfcPropertySets psets = null;
            IfcPropertySetValue codeValue = null;
            IfcPropertySetValue nameValue = null;
            foreach (string p21ID in p21IDToEntities.Keys)
            {
                List<uint> entities = p21IDToEntities[p21ID];
                if (entities.Count < 1) continue;
                psets = null;
                if (!importSettings.EntityProperties.TryGetValue(p21ID, out psets)) continue;

                codeValue = nameValue = null;
                if (psets.TryGetValue(PsetBEBridge_Hedder + "EstimateData",
                    "construction_place_code", ref codeValue) == false) continue;
                if (psets.TryGetValue(PsetBEBridge_Hedder + "EstimateData",
                    "construction_place_name", ref nameValue) == false) continue;
                if (codeValue.Count < 1 || nameValue.Count < 1) continue;

                // The label is "[code] name", e.g. code "A1" and name "North" give "[A1] North".
                // Ids from different P21 IDs with the same label are appended to one list, and
                // repeats are kept.
                EstimateDataKey key = new EstimateDataKey(
                    "[" + codeValue[0] + "] " + nameValue[0]);

                if (!dic.ContainsKey(key))
                {
                    dic.Add(key, new List<uint>());
                }
                dic[key].AddRange(entities);
            }
            return dic;
        }

        /// <summary>
        /// Same grouping as the construction places builder, but keyed by construction_item_code
        /// and construction_item_name, giving labels such as "[C2] Piping".
        /// </summary>
        private EstimateDataDictionary GetEstimateDataDic_ConstructionItems(
            Dictionary<string, List<uint>> p21IDToEntities)
        {
            EstimateDataDictionary dic = new EstimateDataDictionary();
            IfcPropertySets psets = null;
            IfcPropertySetValue codeValue = null;
            IfcPropertySetValue nameValue = null;
            foreach (string p21ID in p21IDToEntities.Keys)
            {
                List<uint> entities = p21IDToEntities[p21ID];
                if (entities.Count < 1) continue;
                psets = null;
                if (!importSettings.EntityProperties.TryGetValue(p21ID, out psets)) continue;

                codeValue = nameValue = null;
                if (psets.TryGetValue(PsetBEBridge_Hedder + "EstimateData",
                    "construction_item_code", ref codeValue) == false) continue;
                if (psets.TryGetValue(PsetBEBridge_Hedder + "EstimateData",
                    "construction_item_name", ref nameValue) == false) continue;
                if (codeValue.Count < 1 || nameValue.Count < 1) continue;

                EstimateDataKey key = new EstimateDataKey(
                    "[" + codeValue[0] + "] " + nameValue[0]);

                if (!dic.ContainsKey(key))
                {
                    dic.Add(key, new List<uint>());
                }
                dic[key].AddRange(entities);
            }
            return dic;
        }

        /// <summary>
        /// Splits entities by thermal_insulation_division into two groups. A first value of exactly
        /// "1" goes under "有"; anything else, such as "0", "2" or " 1", goes under "無". Entries
        /// without the property or with no values are left out of both groups.
        /// </summary>
        private EstimateDataDictionary GetEstimateDataDic_ThermalInsulationDivisions(
            Dictionary<string, List<uint>> p21IDToEntities)
        {
            EstimateDataDictionary dic = new EstimateDataDictionary();
            IfcPropertySets psets = null;
            IfcPropertySetValue pValue = null;
            foreach (string p21ID in p21IDToEntities.Keys)
            {
                List<uint> entities = p21IDToEntities[p21ID];
                if (entities.Count < 1) continue;
                psets = null;
                if (!importSettings.EntityProperties.TryGetValue(p21ID, out psets)) continue;

                pValue = null;
                if (psets.TryGetValue(PsetBEBridge_Hedder + "EstimateData",
                    "thermal_insulation_division", ref pValue) == false) continue;
                if (pValue.Count < 1) continue;

                EstimateDataKey key = new EstimateDataKey(
                    (pValue[0] == "1") ? "有" : "無");

                if (!dic.ContainsKey(key))
                {
                    dic.Add(key, new List<uint>());
                }
                dic[key].AddRange(entities);
            }
            return dic;
        }

        /// <summary>
        /// Same two-way split as the thermal insulation builder, driven by painting_division.
        /// </summary>
        private EstimateDataDictionary GetEstimateDataDic_PaintingDivisions(
            Dictionary<string, List<uint>> p21IDToEntities)
        {
            EstimateDataDictionary dic = new EstimateDataDictionary();
            IfcPropertySets psets = null;
            IfcPropertySetValue pValue = null;
            foreach (string p21ID in p21IDToEntities.Keys)
            {
                List<uint> entities = p21IDToEntities[p21ID];
                if (entities.Count < 1) continue;
                psets = null;
                if (!importSettings.EntityProperties.TryGetValue(p21ID, out psets)) continue;

                pValue = null;
                if (psets.TryGetValue(PsetBEBridge_Hedder + "EstimateData",
                    "painting_division", ref pValue) == false) continue;
                if (pValue.Count < 1) continue;

                EstimateDataKey key = new EstimateDataKey(
                    (pValue[0] == "1") ? "有" : "無");

                if (!dic.ContainsKey(key))
                {
                    dic.Add(key, new List<uint>());
                }
                dic[key].AddRange(entities);
            }
            return dic;
        }

        /// <summary>
        /// Returns null for an empty grouping. Otherwise one root node named kindName holds one
        /// child per key. Each child has Text and Name set to the key's string and all of its
        /// entity ids stored under the id key 0.
        /// </summary>
        private EntityTreeNodes GetEntityTreeNodeOfEstimateData(string kindName,
            EstimateDataDictionary dictionary)
        {
            if (dictionary.Count < 1) return null;

            EntityTreeNodes nodes = new EntityTreeNodes();
            nodes.Add(kindName, new EntityTreeNode());
            EntityTreeNode parenttNode = nodes[kindName];
            if (parenttNode == null) return null;
            
            foreach (EstimateDataKey Key in dictionary.Keys)
            {
                EntityTreeNode subNode = new EntityTreeNode();
                subNode.Ids = new Dictionary<uint, List<uint>>();
                subNode.Text = Key.ToString();
                subNode.Name = Key.ToString();
                if (!subNode.Ids.ContainsKey(0u))
                {
                    subNode.Ids.Add(0u, new List<uint>());
                }
                subNode.Ids[0u].AddRange(dictionary[Key]);

                parenttNode.Nodes.Add(subNode);
            }
            return nodes;
        }

        /// <summary>
        /// The property-set name prefix depends on the import file's PsetVersion. Below 2.0, e.g.
        /// 1.3, it is "Pset_BE-Bridge_", so estimate data is read from
        /// "Pset_BE-Bridge_EstimateData"; from 2.0 on it is "BSJ_MEP_". The value is rebuilt on
        /// every access and serves both duct key matching and estimate lookups.
        /// </summary>
        private string PsetBEBridge_Hedder
        {
            get
            {
                string pSetName;
                if (ceqImportFile.PsetVersion < 2.0)
                {
                    pSetName = "Pset_BE-Bridge_";
                }
                else
                {
                    pSetName = "BSJ_MEP_";
                }
                return pSetName;
            }
        }
    }
}
