/*
 * Adds zone aggregation, overlap-shape matching, script parameter export and link-format
 * conversion to the rack entity, and defines several plain data holders used around it. The zone
 * methods take the zone-clipped segments of the rack from the base class and either total their
 * lengths per zone name or turn them into per-zone property records. The two shape checks and the
 * overlap base point let callers decide whether two racks can be treated as one shape. The two
 * busduct conversions detect a male end item that is off the rack's own start or end point, then
 * rewrite or delete the linkage items that other entities hold on this rack. SelectionNodes keeps
 * each node set as both an ordered list and a membership collection and updates the two together.
 */
namespace ValleLia.Entities.Facility {
    using static ValleLia.Application;
    using ValleLia.Databases;
    using ValleLia.Drawing;
    using ValleLia.Entities;
    using ValleLia.Entities.FacilityItems;
    using ValleLia.Forms.Controls;
    using ValleLia.Math;
    using ValleLia.Primitives;
    using ValleLia.Shading;
    using ValleLia.Tools;
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Drawing;
    using System.Drawing.Text;
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;
    using System.Windows.Forms;
    using ZoneCategory = ValleLia.Tools.ZoneCategory;

    public partial class ElRack : ElRackParts, IModifyOnAxis, IRoute, IMeasureWHNotation, IDordeNoExport {
        /// <summary>
        /// Returns the names of the zones this rack runs through, between StartPoint and EndPoint,
        /// for the given category. Each zone line adds DistanceE - DistanceS to its zone's total. A
        /// line with no zone name sets existUnsetZone. Example: lines A 0–5, unnamed 5–6, A 6–10
        /// and B 10–10 give A = 9 and B = 0, and existUnsetZone is true. The result is then [A],
        /// because B's zero total drops it.
        /// </summary>
        public override List<string> GetDependOnZoneList(string categoryName, [MarshalAs(UnmanagedType.U1)] bool isContainExternal, ref bool existUnsetZone) {
            // Running length per zone name. Its keys are always the same set as zoneNames, because
            // both are filled in the same branch.
            Dictionary<string, double> dictionary = new Dictionary<string, double>();
            // Reset here because the ref argument arrives with whatever value the caller left in
            // it.
            existUnsetZone = false;
            List<string> zoneNames = new List<string>();
            List<string> dependZones = new List<string>();
            ValleLia.Math.Point endPoint = this.EndPoint;
            ValleLia.Math.Point startPoint = this.StartPoint;
            List<ZoneLine> zoneInnerLinesWithOutsideLine = base.GetZoneInnerLinesWithOutsideLine(categoryName, startPoint, endPoint, isContainExternal);
            if ((zoneInnerLinesWithOutsideLine != null) && (zoneInnerLinesWithOutsideLine.Count > 0)) {
                foreach (ZoneLine current in zoneInnerLinesWithOutsideLine) {
                    double zoneTotal;
                    double segmentLength;
                    // A segment with a null or empty zone name adds no length. It only marks that
                    // part of the rack as outside any set zone.
                    if (!string.IsNullOrEmpty(current.ZoneName)) {
                        // The first segment of a zone records the name in encounter order and
                        // seeds its total. Later segments of the same zone fall through and add to
                        // that total.
                        if (!zoneNames.Contains(current.ZoneName)) {
                            zoneNames.Add(current.ZoneName);
                            dictionary[current.ZoneName] = current.DistanceE - current.DistanceS;
                            continue;
                        }
                        segmentLength = current.DistanceE - current.DistanceS;
                        zoneTotal = dictionary[current.ZoneName] + segmentLength;
                        dictionary[current.ZoneName] = zoneTotal;
                        continue;
                    }
                    existUnsetZone = true;
                }
            }
            // With no named zone the result is empty, even though existUnsetZone may be true.
            if (zoneNames.Count == 0) {
                GC.KeepAlive(this);
                return dependZones;
            }
            // Sorting matters only with two or more zones. It orders them by the category's list
            // of used names, taken from the setting that includes external zones when
            // isContainExternal is set. If the category is not found, encounter order is kept.
            if (zoneNames.Count > 1) {
                ZoneSetting zoneSetting = base.Database.ZoneSetting;
                if (isContainExternal) {
                    zoneSetting = base.Database.ZoneSettingWithExternal;
                }
                ZoneCategory categoryWithName = zoneSetting[categoryName];
                if (categoryWithName != null) {
                    zoneNames.Sort(new StringListComparer(categoryWithName.GetUsingNames()));
                }
            }
            foreach (string str2 in zoneNames) {
                // A zone whose summed length is near zero is only touched by the rack, at a point
                // or a zero-length piece, so it is not reported.
                if (!ValleLia.Math.Calc.IsNearZero(dictionary[str2])) {
                    dependZones.Add(str2);
                }
            }
            // When every named zone was only touched and no part is unset, the first zone after
            // sorting is still returned, so the rack is never left with no zone at all.
            if (((!existUnsetZone && (dependZones.Count == 0)) && (zoneNames.Count != 0))) {
                dependZones.Add(zoneNames[0]);
            }
            GC.KeepAlive(this);
            return dependZones;
        }
        /// <summary>
        /// Fills aggregateZones through GetAggregateElRackDivideData and converts it into one
        /// PropertiesOnZone per non-empty zone, with one data record per divided piece. Each record
        /// holds the route geometry plus the centre-line length and real length. The real length is
        /// stored under two keys.
        /// </summary>
        public override PropertiesOnZones GetBelongZonePropertyData(List<string> zoneCategoryNameList, AggregateZones aggregateZones, [MarshalAs(UnmanagedType.U1)] bool isContainExternal, [MarshalAs(UnmanagedType.U1)] bool ignoreBendRoute) {
            double realLength;
            int index;
            PropertySaveZone zone2;
            PropertyDataOnZone onZone;
            PropertiesOnZone zone4;
            // Cleared first so pieces from an earlier call on the same aggregateZones object are
            // not counted again.
            aggregateZones.ClearData();
            PropertiesOnZones result = new PropertiesOnZones();
            this.GetAggregateElRackDivideData(aggregateZones, true, isContainExternal);
            // Internal racks use a zero offset. External racks shift their geometry by the
            // external base point so it lands in host coordinates.
            ValleLia.Math.Point offSetValue = new ValleLia.Math.Point(0.0, 0.0, 0.0);
            if (this.IsExternal) {
                offSetValue = this.ExternalBasePoint;
            }
            foreach (AggregateZone zone3 in aggregateZones) {
                // Every entry must be a PropertySaveZone. Any other AggregateZone type makes this
                // cast throw InvalidCastException.
                zone2 = (PropertySaveZone)zone3;
                // Zones with no pieces produce no entry, so the result can hold fewer zones than
                // aggregateZones.
                if (zone2.Count != 0) {
                    zone4 = new PropertiesOnZone();
                    zone4.SetZoneName(zone3);
                    for (index = 0; index < zone2.Count; index++) {
                        onZone = zone2[index].CreateGeometryDataForRoute(offSetValue);
                        double centerLength = zone2[index].CenterLength;
                        onZone.AddData("Route.LengthCenterLines", centerLength);
                        realLength = zone2[index].RealLength;
                        onZone.AddData("Route.LengthRealLines", realLength);
                        // RackLength carries the same value as Route.LengthRealLines.
                        onZone.AddData("Route.RackLength", realLength);
                        zone4.Add(onZone);
                    }
                    result.Add(zone4);
                }
            }
            GC.KeepAlive(this);
            return result;
        }
        [return: MarshalAs(UnmanagedType.U1)]
        public override bool IsNearShape(Entity entity) {
            if (entity is ElRack == false) {
                return false;
            }
            if (base.IsNearShape(entity) == false) {
                return false;
            }
            if (!ValleLia.Math.Calc.IsNearValue(this.RackWidth, ((ElRack)entity).RackWidth)) {
                GC.KeepAlive(this);
                return false;
            }
            if (!ValleLia.Math.Calc.IsNearValue(this.RackHeight, ((ElRack)entity).RackHeight)) {
                GC.KeepAlive(this);
                return false;
            }
            if (this.IsElBusduct()) {
                if (BusductSideCoverVector != ((ElRack)entity).BusductSideCoverVector) {
                    GC.KeepAlive(this);
                    return false;
                }
                if (!ValleLia.Math.Calc.IsNearValue(this.BusductSideCoverWidth, ((ElRack)entity).BusductSideCoverWidth)) {
                    GC.KeepAlive(this);
                    return false;
                }
                if (!ValleLia.Math.Calc.IsNearValue(this.BusductDuctCaseWidth, ((ElRack)entity).BusductDuctCaseWidth)) {
                    GC.KeepAlive(this);
                    return false;
                }
            }
            return true;
        }
        /// <summary>
        /// Gives two points, chained items 1 and 2, when both exist, and otherwise the single
        /// BasePoint. For an external rack the array is then moved by ExternalBasePoint, the same
        /// offset used for zone geometry.
        /// </summary>
        public override PointArray GetBasePointForOverlapEntity() {
            PointArray pa = new PointArray();
            ChainedItem item = get_ChainedItem(1);
            ChainedItem item2 = get_ChainedItem(2);
            if (item != null && item2 != null) {
                pa.Add(item.Point);
                pa.Add(item2.Point);
            }
            else {
                ValleLia.Math.Point basePoint = this.BasePoint;
                pa.Add(basePoint);
            }
            if (this.IsExternal) {
                ValleLia.Math.Point externalBasePoint = this.ExternalBasePoint;
                pa.Move(externalBasePoint);
            }
            GC.KeepAlive(this);
            return pa;
        }
        [return: MarshalAs(UnmanagedType.U1)]
        public override bool IsNearShapeForOverlapEntity(DbEntity dbEntity, IDrawingSurface drawingSurface) {
            if (dbEntity is ElRack == false) {
                return false;
            }
            if (base.IsNearShapeForOverlapEntity(dbEntity, drawingSurface) == false) {
                return false;
            }
            if (!ValleLia.Math.Calc.IsNearValue(this.RackWidth, ((ElRack)dbEntity).RackWidth)) {
                GC.KeepAlive(this);
                return false;
            }
            if (!ValleLia.Math.Calc.IsNearValue(this.RackHeight, ((ElRack)dbEntity).RackHeight)) {
                GC.KeepAlive(this);
                return false;
            }
            if (this.IsElBusduct()) {
                if (BusductSideCoverVector != ((ElRack)dbEntity).BusductSideCoverVector) {
                    GC.KeepAlive(this);
                    return false;
                }
                if (!ValleLia.Math.Calc.IsNearValue(this.BusductSideCoverWidth, ((ElRack)dbEntity).BusductSideCoverWidth)) {
                    GC.KeepAlive(this);
                    return false;
                }
                if (!ValleLia.Math.Calc.IsNearValue(this.BusductDuctCaseWidth, ((ElRack)dbEntity).BusductDuctCaseWidth)) {
                    GC.KeepAlive(this);
                    return false;
                }
            }
            return true;
        }
        [return: MarshalAs(UnmanagedType.U1)]
        public override bool IsNearShapeForOverlapEntity(DbEntity dbEntity) {
            return this.IsNearShapeForOverlapEntity(dbEntity, null);
        }
        /// <summary>
        /// Appends name/value pairs to the caller's list without clearing it. The order is fixed:
        /// Layer, Material, Size1 from ElRackW, Size2 from ElRackH, SD, Height, Floor from
        /// BaseFloorName, and NotConnect. Material is added only when the parts subset ID is
        /// non-zero and resolves to a PartsSubSet, so the list holds seven or eight pairs.
        /// </summary>
        public override void GetParameterForRebroScript(List<Tuple<string, string>> @params, uint viewportID) {
            PartsSubSet subSet;
            uint partsSubSetID;
            string str = null;
            string parameter = null;
            string str3 = null;
            string str5 = null;
            Tuple<string, string> item = new Tuple<string, string>("Layer", this.LayerName);
            @params.Add(item);
            partsSubSetID = this.GetPartsSubSetID();
            if (partsSubSetID != 0) {
                subSet = base.FindEntity(partsSubSetID) as PartsSubSet;
                if (subSet != null) {
                    Tuple<string, string> tuple2 = new Tuple<string, string>("Material", subSet.Name);
                    @params.Add(tuple2);
                }
            }
            // Each GetParameter target starts as an empty string. If the lookup leaves it
            // untouched, the pair is still added, with an empty value.
            str = "";
            this.GetParameter("ElRackW", ref str);
            Tuple<string, string> tuple3 = new Tuple<string, string>("Size1", str);
            @params.Add(tuple3);
            parameter = "";
            this.GetParameter("ElRackH", ref parameter);
            Tuple<string, string> tuple4 = new Tuple<string, string>("Size2", parameter);
            @params.Add(tuple4);
            // bool.ToString gives "True" or "False", matching the constant used for NotConnect.
            bool isSingle = this.IsSingle(viewportID);
            Tuple<string, string> tuple5 = new Tuple<string, string>("SD", isSingle.ToString());
            @params.Add(tuple5);
            str3 = "";
            this.GetParameter("Height", ref str3);
            Tuple<string, string> tuple6 = new Tuple<string, string>("Height", str3);
            @params.Add(tuple6);
            str5 = "";
            this.GetParameter("BaseFloorName", ref str5);
            Tuple<string, string> tuple7 = new Tuple<string, string>("Floor", str5);
            @params.Add(tuple7);
            Tuple<string, string> tuple = new Tuple<string, string>("NotConnect", "False");
            @params.Add(tuple);
            GC.KeepAlive(this);
        }
        [return: MarshalAs(UnmanagedType.U1)]
        public override bool GetCheckModeFireCompartmentColor(ref Color color) {
            // Racks use the route version of the fire-compartment colour check.
            return base.GetCheckModeFireCompartmentColorForRoute(ref color);
        }
        /// <summary>
        /// Which side of the busduct the side cover wraps. It is stored as a short in
        /// FacilityCommonAttribute and compared exactly in the shape checks.
        /// </summary>
        public enum BusductSideCoverVectors : short {
            /// <summary>自動</summary>
            Auto = 0,
            /// <summary>短辺を被覆</summary>
            ShortLength = 1,
            /// <summary>長辺を被覆</summary>
            LongLength = 2,
        }
        /// <summary>
        /// Applies only to a busduct that has linked entities and both chained end items. If a male
        /// end item is off the rack's own StartPoint or EndPoint, the reference line is extended to
        /// that point. The linked entities' FlowInPoint, FlowOutPoint and OnLine links to this rack
        /// are then rewritten as OnLine parameters on the new line. If neither end is shifted, no
        /// link is touched.
        /// </summary>
        public void ConvertMeasure09010000() {
            if (this.IsElBusduct()) {
                bool endKept;
                bool startKept;
                int itemIndex;
                LinkageItem item;
                List<LinkageItem> links;
                List<LinkageItem> entityLinks;
                DbEntity dbEntity;
                List<uint> linkedList = base.GetLinkedList();
                if ((linkedList != null) && (linkedList.Count != 0)) {
                    // Each flag stays true until its end is found to be shifted.
                    startKept = true;
                    endKept = true;
                    // Items 1 and 2 are the chained items at the start and end. The line between
                    // them is the frame that existing OnLine parameters refer to.
                    ChainedItem item2 = this.items[1];
                    ChainedItem item3 = this.items[2];
                    if (item2 != null && item3 != null) {
                        ValleLia.Math.Point point;
                        ValleLia.Math.Point point2;
                        ValleLia.Math.Point point5;
                        double projectInterpolater;
                        double newParameter;
                        double oldParameter;
                        double endParameter;
                        ValleLia.Math.Line line2 = new ValleLia.Math.Line(item2.Point, item3.Point);
                        string str = "";

                        // A male start item that is off StartPoint moves the start of the
                        // reference line to StartPoint, and startKept = false marks the start as
                        // shifted. A non-male item leaves the line on the chained point.
                        if (item2.InsertTypeName == "オス") {
                            point = this.StartPoint;
                            if (!point.IsNear(item2.Point)) {
                                line2.S = this.StartPoint;
                                startKept = false;
                            }
                        }
                        if (item3.InsertTypeName == "オス") {
                            point2 = this.EndPoint;
                            if (!point2.IsNear(item3.Point)) {
                                line2.E = this.EndPoint;
                                endKept = false;
                            }
                        }
                        // Every linked entity is scanned. Only the linkage items whose ID is this
                        // rack's ID are changed.
                        if (!startKept || !endKept) {
                            foreach (uint linkedID in linkedList) {
                                dbEntity = base.FindEntity(linkedID);
                                if (dbEntity != null) {
                                    links = new List<LinkageItem>();
                                    entityLinks = dbEntity.GetLinkageItems();
                                    for (itemIndex = 0; itemIndex < entityLinks.Count; itemIndex++) {
                                        item = entityLinks[itemIndex];
                                        if (item.ID != base.ID) {
                                            continue;
                                        }
                                        str = StringConvert.GetParameterName(item.Parameter1);
                                        // A start-point link becomes a point on the line: the old
                                        // start item's projection onto the new line. Example:
                                        // items at x = 0 and x = 10 with the start moved to x = -2
                                        // give a 12-long line, and the link becomes OnLine at
                                        // 2/12, about 0.167.
                                        if ((str == "FlowInPoint") && !startKept) {
                                            projectInterpolater = line2.GetProjectInterpolater(item2.Point);
                                            item.Parameter1 = "OnLine" + "[" + projectInterpolater.ToString() + "]";
                                            links.Add(item);
                                        }
                                        else if ((str == "FlowOutPoint") && !endKept) {
                                            endParameter = line2.GetProjectInterpolater(item3.Point);
                                            item.Parameter1 = "OnLine" + "[" + endParameter.ToString() + "]";
                                            links.Add(item);
                                        }
                                        else if (str == "OnLine") {
                                            if (!startKept || !endKept) {
                                                // An existing OnLine parameter is measured on the
                                                // old item-to-item line. It is turned into a point
                                                // and re-projected. With the same numbers,
                                                // OnLine[0.5] is x = 5, and it becomes 7/12, about
                                                // 0.583, on the new line.
                                                oldParameter = StringConvert.GetParameterBracketToDouble(item.Parameter1, 0);
                                                point5 = ValleLia.Math.Line.Lerp(item2.Point, item3.Point, oldParameter);
                                                newParameter = line2.GetProjectInterpolater(point5);
                                                item.Parameter1 = "OnLine" + "[" + newParameter.ToString() + "]";
                                                links.Add(item);
                                            }
                                        }
                                    }
                                    // Rewritten items are collected during the scan and registered
                                    // on the linked entity afterwards, each under its own name and
                                    // pointing at this rack.
                                    for (int linkIndex = 0; linkIndex < links.Count; linkIndex++) {
                                        dbEntity.AddLinkageItem(links[linkIndex].Name, this, links[linkIndex].Parameter1, links[linkIndex].Parameter2);
                                    }
                                }
                            }
                        }
                        GC.KeepAlive(this);
                    }
                    else {
                        GC.KeepAlive(this);
                    }
                }
                else {
                    GC.KeepAlive(this);
                }
            }
        }
        /// <summary>
        /// Reverse step for busduct racks with links. It uses the same detection of a male end item
        /// that is off StartPoint or EndPoint. If neither end is shifted, it returns with nothing
        /// changed. Otherwise, linked entities lose their links to this rack in three cases: the
        /// FlowInPoint link when the start is shifted, the FlowOutPoint link when the end is
        /// shifted, and every OnLine link whose name starts with DragPoint.
        /// </summary>
        public void DownConvertRemovetMeasureLinkTo2023() {
            if (!IsElBusduct()) {
                return;
            }
        
            List<uint> linkedList = base.GetLinkedList();
            if (linkedList == null || linkedList.Count == 0) {
                GC.KeepAlive(this);
                return;
            }
        
            bool removeInLink = true;
            bool removeOutLink = true;
        
            // The type patterns also reject null items, so a rack missing either chained end item
            // is left unchanged.
            if (!(items[1] is ChainedItem startItem) || !(items[2] is ChainedItem endItem)) {
                GC.KeepAlive(this);
                return;
            }
        
            // removeInLink stays true only when the start item lies on StartPoint. FlowInPoint
            // links are deleted only when it is false. removeOutLink follows the same rule at the
            // end.
            if (startItem.InsertTypeName == "オス") {
                removeInLink = removeInLink && StartPoint.IsNear(startItem.Point);
            }
        
            if (endItem.InsertTypeName == "オス") {
                removeOutLink = removeOutLink && EndPoint.IsNear(endItem.Point);
            }
        
            if (removeInLink && removeOutLink) {
                GC.KeepAlive(this);
                return;
            }
        
            foreach (uint id in linkedList) {
                DbEntity entity = base.FindEntity(id);
                if (entity == null) continue;
        
                List<LinkageItem> linkageItems = entity.GetLinkageItems();
                for (int i = 0; i < linkageItems.Count; i++) {
                    LinkageItem item = linkageItems[i];
                    if (item.ID != base.ID) continue;
        
                    string parameterName = StringConvert.GetParameterName(item.Parameter1);
                    if (parameterName == "FlowInPoint" && !removeInLink) {
                        entity.DeleteLinkageItem(item.Name);
                    } else if (parameterName == "FlowOutPoint" && !removeOutLink) {
                        entity.DeleteLinkageItem(item.Name);
                    } else if (parameterName == "OnLine" && item.Name.StartsWith("DragPoint")) {
                        entity.DeleteLinkageItem(item.Name);
                    }
                }
            }
        
            GC.KeepAlive(this);
        }
    }
    /// <summary>
    /// Public-field bag of attributes shared by facility entities. Only some fields get explicit
    /// defaults in the constructor. The rest keep their type defaults, so IDs are 0, flags false,
    /// volumes 0 and BaseFloorName null until set.
    /// </summary>
    public class FacilityCommonAttribute {
        public uint PurposeID;
        public uint PartsSubSetID;
        public uint LayerID;
        public bool Single;
        public uint ViewID;
        public short PenColor;
        public short PenWidth;
        public short PenPattern;
        public PaintFlags Paint;
        public string BaseFloorName;
        public bool FlowDisp;
        public bool UnfixedSize;
        public int PipeSectionMarkType;
        public ElRack.BusductSideCoverVectors BusductSideCoverVector;
        public double AirVolume;
        public double FlowVolume;
        public FacilityEntity.FlangeTypeFlag BaseFlangeType;
        public FacilityEntity.DisplayLevelFlag BaseDisplayLevel;
        public double InsulationThickness;
        public bool InsulationBasicNotDisp;
        public bool IsAutoInsulation;
        public uint[] InsulationDisplayViewIDs;
        public bool IsShaft;
        public CustomProperties CustomProperties;
        public ZoneProperties ZoneProperties;
        public string TargetRooms;
        public uint AttributeCopyID;
        public bool BothSidesFlag;
        public bool IsT16;
        public ElRackParts.RackCoverTypes RackCoverType;
        public uint ModuleID;
        public bool EditingModule;
        /// <summary>
        /// Auto insulation and hiding of basic insulation start on. The flange type starts as
        /// Flange3, the display level as Normal, and the cover type as None.
        /// </summary>
        public FacilityCommonAttribute() {
            this.PipeSectionMarkType = 0;
            this.UnfixedSize = false;
            this.BaseFlangeType = FacilityEntity.FlangeTypeFlag.Flange3;
            this.BaseDisplayLevel = FacilityEntity.DisplayLevelFlag.Normal;
            this.AttributeCopyID = 0;
            this.IsAutoInsulation = true;
            this.InsulationBasicNotDisp = true;
            this.BothSidesFlag = false;
            this.RackCoverType = ElRackParts.RackCoverTypes.None;
            this.ModuleID = 0;
            this.EditingModule = false;
        }

        /// <summary>
        /// A new instance with the constructor's defaults, overwritten by Copy from this one.
        /// </summary>
        public FacilityCommonAttribute Clone() {
            FacilityCommonAttribute attribute = new FacilityCommonAttribute();
            attribute.Copy(this);
            return attribute;
        }


        /// <summary>
        /// Overwrites this instance's fields from the given attribute, which must not be null or a
        /// NullReferenceException follows. Scalars, enums and the floor-name string are assigned
        /// directly. The view-ID array and the two property objects are cloned, so later edits to
        /// them on either side do not reach the other.
        /// </summary>
        public void Copy(FacilityCommonAttribute attribute) {
            CustomProperties properties;
            ZoneProperties properties2;
            this.PurposeID = attribute.PurposeID;
            this.PartsSubSetID = attribute.PartsSubSetID;
            this.LayerID = attribute.LayerID;
            this.Single = attribute.Single;
            this.ViewID = attribute.ViewID;
            this.PenColor = attribute.PenColor;
            this.PenWidth = attribute.PenWidth;
            this.PenPattern = attribute.PenPattern;
            this.Paint = attribute.Paint;
            this.BaseFloorName = attribute.BaseFloorName;
            this.FlowDisp = attribute.FlowDisp;
            this.UnfixedSize = attribute.UnfixedSize;
            this.PipeSectionMarkType = attribute.PipeSectionMarkType;
            this.BusductSideCoverVector = attribute.BusductSideCoverVector;
            this.AirVolume = attribute.AirVolume;
            this.FlowVolume = attribute.FlowVolume;
            this.BaseFlangeType = attribute.BaseFlangeType;
            this.BaseDisplayLevel = attribute.BaseDisplayLevel;
            this.InsulationThickness = attribute.InsulationThickness;
            this.InsulationBasicNotDisp = attribute.InsulationBasicNotDisp;
            this.IsAutoInsulation = attribute.IsAutoInsulation;
            // Array.Clone makes a new uint array. Null stays null instead of becoming an empty
            // array.
            if (attribute.InsulationDisplayViewIDs != null) {
                this.InsulationDisplayViewIDs = (uint[])attribute.InsulationDisplayViewIDs.Clone();
            }
            else {
                this.InsulationDisplayViewIDs = null;
            }
            this.IsShaft = attribute.IsShaft;
            // CustomProperties and ZoneProperties go through their own Clone. A null source leaves
            // null in the copy.
            properties = attribute.CustomProperties;
            if (properties != null) {
                this.CustomProperties = properties.Clone();
            }
            else {
                this.CustomProperties = null;
            }
            properties2 = attribute.ZoneProperties;
            if (properties2 != null) {
                this.ZoneProperties = properties2.Clone();
            }
            else {
                this.ZoneProperties = null;
            }
            this.AttributeCopyID = attribute.AttributeCopyID;
            this.BothSidesFlag = attribute.BothSidesFlag;
            this.IsT16 = attribute.IsT16;
            this.RackCoverType = attribute.RackCoverType;
            this.ModuleID = attribute.ModuleID;
            this.EditingModule = attribute.EditingModule;
        }
    }

    /// <summary>
    /// Holds three node sets for a selection operation: selected nodes, boundary nodes, and a map
    /// from a node to its drop points. Selection and boundary each live in a list, for order and
    /// indexed access, and in a collection, for Contains. Every add and remove changes both, so the
    /// two never differ in content.
    /// </summary>
    public class SelectionNodes {
        /// <summary>
        /// 選択ノードの作り方のフラグ(MakeSelectionNodes に short で渡す)。
        /// 0x0100 と 0x1000 は CollectingConnection が別の意味で読むので使わない。
        /// </summary>
        [Flags]
        public enum DisplayFlags : short
        {
            None = 0x0000,
            /// <summary>XY 平面上の要素を除く</summary>
            XYPlaneExcept_XY = 0x0001,
            /// <summary>選択点を反転する</summary>
            ReverceSelectedPoint = 0x0002,
        }
        /// <summary>
        /// Insertion order of the selected nodes. get_Selection and Selection read from it.
        /// </summary>
        private List<ContainerNode> selectionList;
        private ContainerNodeCollection selection;
        private List<ContainerNode> boundaryList;
        private ContainerNodeCollection boundary;
        /// <summary>
        /// Drop points per node. Setting a node again replaces its array.
        /// </summary>
        private Dictionary<ContainerNode, ValleLia.Math.PointArray> drop;

        public SelectionNodes() {
            this.selectionList = new List<ContainerNode>();
            this.selection = new ContainerNodeCollection();
            this.boundaryList = new List<ContainerNode>();
            this.boundary = new ContainerNodeCollection();
            this.drop = new Dictionary<ContainerNode, ValleLia.Math.PointArray>();
        }

        public int SelectionCount {
            get {
                int count = this.selectionList.Count;
                GC.KeepAlive(this);
                return count;
            }
        }

        /// <summary>
        /// Exposes the live list, not a copy. Changing the selection while enumerating it makes the
        /// List enumerator throw InvalidOperationException.
        /// </summary>
        public IEnumerable Selection {
            get {
                return this.selectionList;
            }
        }

        /// <summary>
        /// Index into insertion order. An out-of-range index throws ArgumentOutOfRangeException
        /// from the list.
        /// </summary>
        public ContainerNode get_Selection(int index) {
            ContainerNode node = this.selectionList[index];
            GC.KeepAlive(this);
            return node;
        }

        public int BoundaryCount {
            get {
                int count = this.boundaryList.Count;
                GC.KeepAlive(this);
                return count;
            }
        }

        public IEnumerable Boundary {
            get {
                return this.boundaryList;
            }
        }

        public ContainerNode get_Boundary(int index) {
            ContainerNode node = this.boundaryList[index];
            GC.KeepAlive(this);
            return node;
        }

        [IndexerName("Drop")]
        public ValleLia.Math.PointArray this[ContainerNode node] {
            get {
                ValleLia.Math.PointArray pa = this.drop[node];
                GC.KeepAlive(this);
                return pa;
            }
            set {
                this.drop[node] = value;
                GC.KeepAlive(this);
            }
        }

        /// <summary>
        /// Adding a node already present does nothing, so the list never holds duplicates.
        /// </summary>
        public void AddSelection(ContainerNode node) {
            if (this.selection.Contains(node) == false) {
                this.selection.Add(node);
                this.selectionList.Add(node);
                GC.KeepAlive(this);
                return;
            }
            GC.KeepAlive(this);
        }

        /// <summary>
        /// Removing a node that is not present does nothing. When present, it is removed from both
        /// the collection and the list.
        /// </summary>
        public void RemoveSelection(ContainerNode node) {
            if (this.selection.Contains(node)) {
                this.selection.Remove(node);
                this.selectionList.Remove(node);
                GC.KeepAlive(this);
                return;
            }
            GC.KeepAlive(this);
        }

        public void ClearSelection() {
            this.selection.Clear();
            this.selectionList.Clear();
            GC.KeepAlive(this);
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public bool ContainsSelection(ContainerNode node) {
            bool contained = this.selection.Contains(node);
            GC.KeepAlive(this);
            return contained;
        }

        public void AddBoundary(ContainerNode node) {
            if (this.boundary.Contains(node) == false) {
                this.boundary.Add(node);
                this.boundaryList.Add(node);
                GC.KeepAlive(this);
                return;
            }
            GC.KeepAlive(this);
        }

        public void RemoveBoundary(ContainerNode node) {
            if (this.boundary.Contains(node)) {
                this.boundary.Remove(node);
                this.boundaryList.Remove(node);
                GC.KeepAlive(this);
                return;
            }
            GC.KeepAlive(this);
        }

        /// <summary>
        /// An out-of-range index is ignored instead of throwing. The node is looked up in the list
        /// first so the same node can be removed from the collection.
        /// </summary>
        public void RemoveBoundary(int index) {
            if ((index >= 0) && (index < this.boundaryList.Count)) {
                this.boundary.Remove(this.boundaryList[index]);
                this.boundaryList.RemoveAt(index);
                GC.KeepAlive(this);
                return;
            }
            GC.KeepAlive(this);
        }

        public void ClearBoundary() {
            this.boundary.Clear();
            this.boundaryList.Clear();
            GC.KeepAlive(this);
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public bool ContainsBoundary(ContainerNode node) {
            bool contained = this.boundary.Contains(node);
            GC.KeepAlive(this);
            return contained;
        }

        /// <summary>
        /// Unlike AddSelection, this overwrites an existing entry for the node.
        /// </summary>
        public void AddDrop(ContainerNode node, ValleLia.Math.PointArray pa) {
            this.drop[node] = pa;
            GC.KeepAlive(this);
        }

        public void RemoveDrop(ContainerNode node) {
            if (this.drop.ContainsKey(node)) {
                this.drop.Remove(node);
            }
            GC.KeepAlive(this);
        }

        public void ClearDrop() {
            this.drop.Clear();
            GC.KeepAlive(this);
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public bool ContainsDrop(ContainerNode node) {
            bool contained = this.drop.ContainsKey(node);
            GC.KeepAlive(this);
            return contained;
        }

        /// <summary>
        /// Drops route nodes that have ID 0 and no child nodes from the selection. They are
        /// gathered into a separate list first, because removing from selectionList while the
        /// foreach runs over it would throw.
        /// </summary>
        public void RemoveRouteFromSelectionList() {
            List<ContainerNode> removeList = new List<ContainerNode>();
            foreach (ContainerNode node in this.selectionList) {
                if (!node.IsRoute()) {
                    continue;
                }
                if (node.ID != 0) {
                    continue;
                }
                if (node.NodeCount != 0) {
                    continue;
                }
                removeList.Add(node);
            }
            if (removeList.Count == 0) {
                GC.KeepAlive(this);
                return;
            }
            foreach (ContainerNode node in removeList) {
                this.RemoveSelection(node);
            }
        }
    }
    
/// <summary>
/// Pairs a node with the node before it and a height. The default constructor leaves both nodes
/// null and the height 0.
/// </summary>
public class TiltForBranchNode {
    public ContainerNode node;
    public ContainerNode beforNode;
    public double height;
    public TiltForBranchNode(ContainerNode inNode,ContainerNode inBeforNode,double inHeight) {
        this.node=inNode;
        this.beforNode=inBeforNode;
        this.height=inHeight;
    }
    public TiltForBranchNode() {
        this.node=null;
        this.beforNode=null;
        this.height=0;
    }
}
/// <summary>
/// Option set for creating a container route. Every string field starts as an empty string rather
/// than null, VerticalVector starts as the Y vector, and TextMode starts as SizeCheck. Size,
/// AlignmentV, AlignmentH, ConnectHeight and Direction are not set in the constructor and keep
/// their type defaults.
/// </summary>
public class CreateContainerArg {
    public ValleLia.Entities.FacilityItems.Size Size;
    public bool UseSaddle;
    public bool Reverse;
    public bool TopUseSaddle;
    public bool TopReverse;
    public int AlignmentV;
    public int AlignmentH;
    public double OffsetLength;
    public bool ConnectHeight;
    public bool Direction;
    public string ShapePath;
    public string ShapeType;
    public SettingsProvider DuctJointData;
    public string CapShapePath;
    public string TopShapePath;
    public string TopShapeType;
    public SettingsProvider TopDuctJointData;
    public string TopCapShapePath;
    public double AutoRemoveHeightDuct;
    public ErrorChakeMode Error;
    public bool FittingMode;
    public ValleLia.Math.Point VerticalVector;
    public double Slope;
    public ValleLia.Drawing.Viewport Viewport;
    public bool FlexPointDeleteFlag;
    public string Destination;
    public string DestinationPath;
    public string DestinationShapeType;
    public double DestinationAngle;
    public RouteInfomationTextMode TextMode;
    public string LastCommandName;
    public bool s_newSubset;
    public bool e_newSubset;
    public bool AddCanvas;
    public bool SameHeight;
    public bool AddDummyPoint;
    public bool CreatePartsFlag;
    public bool ManualFlowDisp;
    public bool FlowReverse;
    public CreateContainerArg() {
        ShapePath = "";
        ShapeType = "";
        CapShapePath = "";
        TopShapePath = "";
        TopShapeType = "";
        TopCapShapePath = "";
        Reverse = false;
        TopReverse = false;
        DuctJointData = null;
        TopDuctJointData = null;
        AutoRemoveHeightDuct = 0.0;
        Error = ErrorChakeMode.Non;
        FittingMode = false;
        ValleLia.Math.Point yVector = ValleLia.Math.Point.YVector;
        VerticalVector = yVector;
        Slope = 0.0;
        UseSaddle = false;
        TopUseSaddle = false;
        Viewport = null;
        FlexPointDeleteFlag = false;
        Destination = "";
        DestinationPath = "";
        DestinationShapeType = "";
        DestinationAngle = 0.0;
        TextMode = RouteInfomationTextMode.SizeCheck;
        LastCommandName = "";
        s_newSubset = false;
        e_newSubset = false;
        OffsetLength = 0.0;
        AddCanvas = false;
        SameHeight = false;
        AddDummyPoint = false;
        CreatePartsFlag = false;
        ManualFlowDisp = false;
        FlowReverse = false;
    }
    /// <summary>
    /// Backed by int with values 0, 1 and 2. SizeCheck is the constructor's choice.
    /// </summary>
    public enum RouteInfomationTextMode : int {
        SizeCheck = 0,
        SizeAndHeightCheck = 1,
        AllRoute = 2,
    }
}
/// <summary>
/// Node of a branch tree. parent points up, and branches lists the children. Both are plain public
/// fields, so adding to branches does not set the child's parent. The constructor starts with no
/// direction (Non), zero ranges, no parent and an empty, non-null branches list.
/// </summary>
public class EdaAttribute {
    public EntityDirection EntDirection;
    public double LengthRange;
    public double LengthRangeR;
    public EdaAttribute parent;
    public List<EdaAttribute> branches;
    public uint ID;
    public int inNo;
    public int BackDataNo;
    public EdaAttribute() {
        this.EntDirection = EntityDirection.Non;
        this.LengthRange = 0.0;
        this.LengthRangeR = 0.0;
        this.parent = null;
        this.branches = new List<EdaAttribute>();
        this.ID = 0;
        this.inNo = 0;
    }
    /// <summary>
    /// Start and Side are aliases that share the values of Left (2) and Right (3), so they compare
    /// equal to them. A switch cannot have both names as separate cases, and ToString on such a
    /// value may return either name.
    /// </summary>
    public enum EntityDirection : int {
        Up = 0,
        Down = 1,
        Left = 2,
        Right = 3,
        Non = 4,
        // the drawing set's names for the two sides, in the order Up, Down, Left, Right
        Start = Left,
        Side = Right,
    }
}
}
