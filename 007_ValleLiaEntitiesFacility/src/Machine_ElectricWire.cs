/*
 * Implements the electric wire symbol behaviour of Machine: named parameter get and set, the
 * property ID list, connection search points, trackers, drawing primitives, near-shape comparison,
 * and zone membership and per-zone aggregation. Get and set defer to the base class for most names
 * and handle only the wire-symbol names that the base does not resolve. Upper and lower heights
 * are stored as absolute Z values, but they are read and written as values relative to the base
 * floor's level. GetVerticalElectricWireLine gives the vertical span from the base point that the
 * zone list uses. The combined base-type and arrow-direction string is built by one private helper
 * and parsed by the other.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using ValleLia.Databases;
using ValleLia.Drawing;
using ValleLia.Math;
using ValleLia.Primitives;
using ValleLia.Shading;
using ValleLia.Tools;
using System.Linq;
using ValleLia.Entities.FacilityItems;
using static ValleLia.Application;
using ValleLia.Forms;
using Point = ValleLia.Math.Point;
using Line = ValleLia.Math.Line;
using StringCollection = System.Collections.Specialized.StringCollection;

namespace ValleLia.Entities.Facility
{
    public partial class Machine
    {
        /// <summary>
        /// Looks up a wire-symbol parameter by name and writes it into value. Returns true when the
        /// name is recognized and false otherwise, leaving value untouched in the false case. The
        /// MarshalAs U1 attribute makes the bool marshal as a single byte.
        /// </summary>
        [return: System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.U1)]
        public bool GetParameter_ElectricWireSymbol(string name, ref string value)
        {
            // PurposeType is checked before the base lookup, so whatever the base would return is
            // hidden and the value is always an empty string. Only this test passes the name
            // through GetParameterName; every later test compares the raw name.
            if (Math.StringConvert.GetParameterName(name) == "PurposeType")
            {
                value = "";
                return true;
            }
            // The base class takes precedence for every other name, so only names it does not
            // resolve reach the chain below.
            if (base.GetParameter(name, ref value))
            {
                return true;
            }
            if (name == "Machine")
            {
                // Reads the machine name from the parts system data; the string key is passed
                // through unchanged.
                value = get_PartsSystemData("名称");
            }
            else if (name == "Group1")
            {
                // For Group1 to Group3, a missing parts item leaves value as the caller passed it,
                // but the method still returns true.
                PartsItem partsItem = GetPartsItem();
                if (!(partsItem is null))
                {
                    value = partsItem.GetPropertyValue("大分類");
                }
            }
            else if (name == "Group2")
            {
                PartsItem partsItem = GetPartsItem();
                if (!(partsItem is null))
                {
                    value = partsItem.GetPropertyValue("中分類");
                }
            }
            else if (name == "Group3")
            {
                PartsItem partsItem = GetPartsItem();
                if (!(partsItem is null))
                {
                    value = partsItem.GetPropertyValue("小分類");
                }
            }
            else if (name == "BasePoint")
            {
                Point basePoint = BasePoint;
                value = basePoint.ToString();
            }
            else if (name == "FormatedSize")
            {
                value = Appellation;
            }
            else if (name == "SingleElectricWireSymbolArrowType")
            {
                value = ElectricWireSymbolArrowType.ToString();
            }
            else if (name == "SingleElectricWireSymbolBaseTypeUp" ||
                     name == "SingleElectricWireSymbolBaseTypeDn" ||
                     name == "SingleElectricWireSymbolBaseTypeUpDn" ||
                     name == "SingleElectricWireSymbolBaseTypeHeightChange")
            {
                // All four base-type names share one combined "BaseType_ArrowDirType" string. This
                // is the same format that SetElectricWireSymbolBaseTypeAndArrowDirType splits
                // apart.
                value = GetElectricWireSymbolBaseTypeAndArrowDirType();
            }
            else if (name == "SingleElectricWireSymbolShapeTypeHeightChange")
            {
                value = ElectricWireSymbolType.ToString();
            }
            else if (name == "ElectricWireSymbolUpperHeight")
            {
                // The setter stores the entered value plus the base floor level. When reading, the
                // stored absolute height goes through GetReviceHeightFromFloor with the same floor
                // name before it is returned.
                double height = GetReviceHeightFromFloor(ElectricWireSymbolUpperHeight, this.BaseFloorName);
                value = height.ToString();
            }
            else if (name == "ElectricWireSymbolLowerHeight")
            {
                double height = GetReviceHeightFromFloor(ElectricWireSymbolLowerHeight, this.BaseFloorName);
                value = height.ToString();
            }
            else if (name == "ArticleMarkInfoID")
            {
                var value1 = ElectricWireSymbolArticleMarkInfoID;
                value = value1.ToString();
            }
            else if (name == "ArticleMarkEmptyPlumbing")
            {
                var value1 = ElectricWireSymbolArticleMarkEmptyPlumbing;
                // The flag is written explicitly through Boolean.ToString, so it always comes out
                // as "True" or "False".
                value = value1 == true ? true.ToString() : false.ToString();
            }
            else if (name == "ArticleMarkPowerLines")
            {
                // If the line-count array converts to a null or empty string, "0" is reported
                // instead, so callers always get a number.
                string powerLines = StringConvert.ToString(ElectricWireSymbolArticleMarkPowerLines);
                if (string.IsNullOrEmpty(powerLines))
                {
                    powerLines = "0";
                }
                value = powerLines;
            }
            else if (name == "ArticleMarkEarthLines")
            {
                // Same empty-to-"0" rule as for the power line counts.
                string earthLines = StringConvert.ToString(ElectricWireSymbolArticleMarkEarthLines);
                if (string.IsNullOrEmpty(earthLines))
                {
                    earthLines = "0";
                }
                value = earthLines;
            }
            else if (name == "ArticleMarkSubscript")
            {
                value = ElectricWireSymbolArticleMarkSubScript;
            }
            else if (name == "ConstructDivisionID")
            {
                var value1 = ElectricWireSymbolConstructDivisionID;
                value = value1.ToString();
            }
            else if (name == "StraightLineLength" ||
                     name == "RightAngleLength" ||
                     name == "ShortestLength" ||
                     name == "StartExtraLength" ||
                     name == "EndExtraLength")
            {
                // On the entity itself these aggregate lengths always read as zero. The real
                // values per zone come from GetBelongZonePropertyData_ElectricWireSymbol.
                value = "0";
            }
            else if (name == "StraightLineLength_Meter" ||
                     name == "RightAngleLength_Meter" ||
                     name == "ShortestLength_Meter" ||
                     name == "StartExtraLength_Meter" ||
                     name == "EndExtraLength_Meter")
            {
                // The _Meter variants of the same lengths also always read as zero.
                value = "0";
            }
            else if (name == "StartSectionDistance")
            {
                Line line = GetStartVerticalElectricWireLine();
                // Unrounded length of the start vertical segment, in model units.
                double lineLength = line.Length();
                value = lineLength.ToString();
            }
            else if (name == "StartSectionDistance_Meter")
            {
                Line line = GetStartVerticalElectricWireLine();
                // The length is rounded to a whole number before scaling by 0.001. For example,
                // 1234.6 rounds to 1235 and is reported as 1.235.
                double lineLength = Calc.Round(line.Length(), 0) * 0.001;
                value = lineLength.ToString();
            }
            else if (name == "EndSectionDistance")
            {
                Line line = GetEndVerticalElectricWireLine();
                double lineLength = line.Length();
                value = lineLength.ToString();
            }
            else if (name == "EndSectionDistance_Meter")
            {
                Line line = GetEndVerticalElectricWireLine();
                // Same rounding and scaling as the start distance, applied to the end vertical
                // segment.
                double lineLength = Calc.Round(line.Length(), 0) * 0.001;
                value = lineLength.ToString();
            }
            else if (name == "ArticleMarkTypeName")
            {
                var typeName = "";
                // The settings entry for the current article mark ID is looked up twice. When that
                // entry is null, the name stays empty.
                if (this.ArticleMarkSetting.Infos[this.ElectricWireSymbolArticleMarkInfoID] != null)
                {
                    typeName = this.ArticleMarkSetting.Infos[this.ElectricWireSymbolArticleMarkInfoID].Name;
                }
                value = typeName;
            }
            else
            {
                // An unrecognized name returns false, so the caller can try other handlers.
                return false;
            }
            return true;
        }

        /// <summary>
        /// Writes a wire-symbol parameter from its string form and returns whether the name was
        /// handled.
        /// </summary>
        [return: System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.U1)]
        public bool SetParameter_ElectricWireSymbol(string name, string value)
        {
            // PenWidth and PenPattern are copied into the single-pen fields before the base call.
            // The base still receives the same name afterwards.
            if (name == "PenWidth")
            {
                SinglePenWidth = StringConvert.ToInt16(value);
            }
            else if (name == "PenPattern")
            {
                SinglePenPattern = StringConvert.ToInt16(value);
            }

            // The base class handles the name first; only names it rejects fall through to the
            // wire-specific branches.
            if (base.SetParameter(name, value))
            {
                return true;
            }
            // ret starts as true, so branches that never assign it, such as the article-mark
            // fields, report success.
            bool ret = true;
            if (name == "BasePoint")
            {
                // Point.Parse reads the text form of the point and replaces the whole base point.
                Point point = Point.Parse(value);
                BasePoint = point;
            }
            else if (name == "SingleElectricWireSymbolArrowType")
            {
                ret = true;
                ElectricWireSymbolArrowType = StringConvert.ToEnum<ElectricWireSymbolData.ArrowShapeType>(value);
            }
            else if (name == "SingleElectricWireSymbolBaseTypeUp" ||
                     name == "SingleElectricWireSymbolBaseTypeDn" ||
                     name == "SingleElectricWireSymbolBaseTypeUpDn" ||
                     name == "SingleElectricWireSymbolBaseTypeHeightChange")
            {
                ret = true;
                // The combined "BaseType_ArrowDirType" string is split and applied by the helper
                // below.
                SetElectricWireSymbolBaseTypeAndArrowDirType(value);
            }
            else if (name == "ElectricWireSymbolUpperHeight")
            {
                var height = 0.0;
                // Fetches the base floor's level into height. The input value is relative to this
                // level and is converted to an absolute Z by adding it.
                this.FloorHeightSetting.GetFloorLevel(this.BaseFloorName, ref height);
                // For a down symbol the base point is the upper end, because
                // GetVerticalElectricWireLine extends a down line below it. Changing the upper
                // height therefore moves the whole entity. For example, with a floor level of 3000
                // and an input of "500", the candidate base Z is 3500.
                if (this.IsElectricWireSymbolDn())
                {
                    var oldUpperHeight = this.ElectricWireSymbolUpperHeight;
                    var oldLowerHeight = this.ElectricWireSymbolLowerHeight;
                    var basePoint = this.BasePoint;
                    basePoint.Z = StringConvert.ToDouble(value) + height;
                    // The candidate base point is checked against the current upper and lower
                    // heights before anything changes. If the check fails, no field is changed.
                    if (!this.IsElectricWireSymbolErrorBasePoint(oldUpperHeight, oldLowerHeight,
                        basePoint))
                    {
                        // The move goes through the base "Height" parameter using the relative
                        // input. The stored upper height is then taken from the resulting
                        // BasePoint.Z, and the edge heights are updated using the old pair.
                        if (base.SetParameter("Height", value))
                        {
                            ElectricWireSymbolUpperHeight = BasePoint.Z;
                            this.SetElectricWireSymbolEdgeHeight(oldUpperHeight, oldLowerHeight);
                            ret = true;
                        }
                    }
                }
                else
                {
                    ret = true;
                    // For any other symbol kind the upper end is not the base point, so only the
                    // stored absolute height changes.
                    ElectricWireSymbolUpperHeight = StringConvert.ToDouble(value) + height;
                }
            }
            else if (name == "ElectricWireSymbolLowerHeight")
            {
                var height = 0.0;
                this.FloorHeightSetting.GetFloorLevel(this.BaseFloorName, ref height);
                // This mirrors the upper-height branch: for an up symbol the base point is the
                // lower end, so a new lower height moves the entity through the base "Height"
                // parameter.
                if (this.IsElectricWireSymbolUp())
                {
                    var oldUpperHeight = this.ElectricWireSymbolUpperHeight;
                    var oldLowerHeight = this.ElectricWireSymbolLowerHeight;
                    var basePoint = this.BasePoint;
                    basePoint.Z = StringConvert.ToDouble(value) + height;
                    if (!this.IsElectricWireSymbolErrorBasePoint(oldUpperHeight, oldLowerHeight,
                            basePoint))
                    {
                        if (base.SetParameter("Height", value))
                        {
                            ElectricWireSymbolLowerHeight = BasePoint.Z;
                            this.SetElectricWireSymbolEdgeHeight(oldUpperHeight, oldLowerHeight);
                            ret = true;
                        }
                    }
                }
                else
                {
                    ret = true;
                    // For other symbol kinds the lower height is stored as the input plus the
                    // floor level, without moving the base point.
                    ElectricWireSymbolLowerHeight = StringConvert.ToDouble(value) + height;
                }
            }
            else if (name == "ArticleMarkInfoID" ||
                     name == "ArticleMarkInfoIDForRead")
            {
                ret = true;
                // The ForRead name is an alias and assigns the same property. The parsed int is
                // cast to uint.
                ElectricWireSymbolArticleMarkInfoIDByProperty = (uint)StringConvert.ToInt32(value);
            }
            else if (name == "ArticleMarkEmptyPlumbing")
            {
                bool value1;
                // The empty-plumbing flag is kept only while an article mark ID greater than 0 is
                // set; otherwise it is forced to false. The ID therefore has to be set before this
                // field, or the field is cleared.
                if (ElectricWireSymbolArticleMarkInfoID > 0)
                {
                    value1 = StringConvert.ToBoolean(value);
                }
                else
                {
                    value1 = false;
                }
                ElectricWireSymbolArticleMarkEmptyPlumbing = value1;
            }
            else if (name == "ArticleMarkPowerLines")
            {
                string value1;
                // Same rule as the flag: without an article mark ID, the power line counts are
                // replaced by the array parsed from an empty string.
                if (ElectricWireSymbolArticleMarkInfoID > 0)
                {
                    value1 = value;
                }
                else
                {
                    value1 = string.Empty;
                }
                ElectricWireSymbolArticleMarkPowerLines = StringConvert.ToInt16Array(value1);
            }
            else if (name == "ArticleMarkEarthLines")
            {
                string value1;
                // Earth line counts follow the same ID-dependent clearing rule as the power line
                // counts.
                if (ElectricWireSymbolArticleMarkInfoID > 0)
                {
                    value1 = value;
                }
                else
                {
                    value1 = string.Empty;
                }
                ElectricWireSymbolArticleMarkEarthLines = StringConvert.ToInt16Array(value1);
            }
            else if (name == "ArticleMarkSubscript")
            {
                string value1;
                // Without an article mark ID, the subscript is stored as an empty string.
                if (ElectricWireSymbolArticleMarkInfoID > 0)
                {
                    value1 = value;
                }
                else
                {
                    value1 = string.Empty;
                }
                ElectricWireSymbolArticleMarkSubScript = value1;
            }
            else if (name == "ConstructDivisionID" ||
                     name == "ConstructDivisionIDForRead")
            {
                ret = true;
                // The ForRead name is an alias for the same construct division ID, parsed as an
                // int and cast to uint.
                ElectricWireSymbolConstructDivisionID = (uint)StringConvert.ToInt32(value);
            }
            else
            {
                // Unknown names report false so that other handlers can take them.
                ret = false;
            }
            return ret;
        }

        /// <summary>
        /// Builds the property ID list by taking the base list, removing IDs that do not apply to a
        /// wire symbol, and adding the wire-specific ones. The result is then merged with the
        /// external parts IDs.
        /// </summary>
        public StringCollection GetPropertyIDs_ElectricWireSymbol(GetPropertyIDsArg arg)
        {
            StringCollection propertyIDs = base.GetPropertyIDs(arg);
            propertyIDs.Remove("Purpose.PurposeMark");
            propertyIDs.Add("FormatedString.FormatedSize");
            propertyIDs.Add("Route.ElectricWireSymbolUpperHeight");
            propertyIDs.Add("Route.ElectricWireSymbolLowerHeight");
            propertyIDs.Add("ElWire.ArticleMarkInfoID");
            propertyIDs.Add("ElWire.ArticleMarkEmptyPlumbing");
            propertyIDs.Add("ElWire.ArticleMarkPowerLines");
            propertyIDs.Add("ElWire.ArticleMarkEarthLines");
            propertyIDs.Add("ElWire.ArticleMarkSubscript");
            propertyIDs.Add("ElWire.ConstructDivisionID");
            // The arrow type is offered only for symbols that are not height-change symbols.
            if (!IsHeightChangeSymbol())
            {
                propertyIDs.Add("SingleMark.SingleElectricWireSymbolArrowType");
            }
            // Exactly one base-type ID is added. The tests run in the order up, down, up-down, and
            // anything matching none of them falls to the height-change entry.
            if (IsElectricWireSymbolUp())
            {
                propertyIDs.Add("SingleMark.SingleElectricWireSymbolBaseTypeUp");
            }
            else if (IsElectricWireSymbolDn())
            {
                propertyIDs.Add("SingleMark.SingleElectricWireSymbolBaseTypeDn");
            }
            else if (IsElectricWireSymbolUpDn())
            {
                propertyIDs.Add("SingleMark.SingleElectricWireSymbolBaseTypeUpDn");
            }
            else
            {
                propertyIDs.Add("SingleMark.SingleElectricWireSymbolBaseTypeHeightChange");
            }
            // The height-change shape type is listed only for height-change symbols, the
            // complement of the arrow-type test above.
            if (IsHeightChangeSymbol())
            {
                propertyIDs.Add("SingleMark.SingleElectricWireSymbolShapeTypeHeightChange");
            }
            propertyIDs.Add("SingleMark.SingleScale");
            propertyIDs.Remove("Design.HatchStyleType");
            propertyIDs.Remove("Design.HatchPitch");
            propertyIDs.Remove("Design.HatchWidth");
            propertyIDs.Remove("Design.Paint");
            propertyIDs.Remove("Design.CGColor");
            propertyIDs.Remove("Identification.DesignSymbolID");
            propertyIDs.Remove("Identification.DesignSymbolIDWithoutGUID");
            // Aggregate lengths are listed when the entity takes part in aggregation, or when the
            // caller asks to ignore the NonAggregate flag. In that case the aggregate unit entry
            // is removed.
            if (!NonAggregate || arg.IgnoreNonAggregate)
            {
                propertyIDs.Add("Aggregate.StraightLineLength");
                propertyIDs.Add("Aggregate.RightAngleLength");
                propertyIDs.Add("Aggregate.ShortestLength");
                propertyIDs.Add("Aggregate.StartSectionDistance");
                propertyIDs.Add("Aggregate.EndSectionDistance");
                propertyIDs.Add("Aggregate.StartExtraLength");
                propertyIDs.Add("Aggregate.EndExtraLength");
                propertyIDs.Remove("Aggregate.AggregateUnit");
            }
            return UnionExternalPartsPropertyIDs(propertyIDs);
        }

        /// <summary>
        /// Replaces entity ID references in the base data and then in the symbol data, when symbol
        /// data exists.
        /// </summary>
        public void ReplacedEntityID_ElectricWireSymbol(ReplacedInformation info)
        {
            base.ReplacedEntityID(info);
            if (electricWireSymbolData != null)
            {
                electricWireSymbolData.ReplacedEntityID(info);
            }
        }
        public void CopyViewportInfo_ElectricWireSymbol(uint sourceViewportID, uint copyViewportID)
        {
            // Order: the base copies its viewport data, a forced backup is taken, and then the
            // symbol data copies its own viewport info, if any.
            base.CopyViewportInfo(sourceViewportID, copyViewportID);
            this.Backup(BackupHiddenLinesMode.ForceSave);
            if (this.electricWireSymbolData != null)
            {
                this.electricWireSymbolData.CopyViewportInfo(sourceViewportID, copyViewportID);
            }
        }
        /// <summary>
        /// Connection search points exist only on a Free drawing surface. On any other surface null
        /// is returned, and the base search points are not built either.
        /// </summary>
        public SearchPoints CreateSearchPoints_ElectricWireSymbol(IDrawingSurface drawingSurface)
        {
            if (drawingSurface.Type != DrawingSurfaceType.Free)
            {
                return null;
            }
            SearchPoints searchPoints = null;
            SearchPoints retSearchPoints = base.CreateSearchPoints(drawingSurface);
            searchPoints = new SearchPoints();
            //通常の基準点を設定する
            searchPoints.AddConnectPoint("SymbolConnectPoint(BasePoint(DesignSymbolConnectingPortElectric))", "電気(配線)", true, BasePoint, drawingSurface, true);
            // Only two-circle symbols add extra points. Each primitive whose key contains the
            // electric connecting-port name and that is a Point becomes a connection point at
            // BasePoint plus its local location.
            if (!(this.ElectricWireSymbolData is null) && this.ElectricWireSymbolData.IsTwoCircles())
            {
                // The primitives are requested with a scale of -1, and their local locations are
                // added straight to BasePoint.
                ValleLia.Primitives.Primitives primitives = this.GetElectricWireSymbolPrimitives(drawingSurface, -1);
                foreach (var key in primitives.Keys)
                {
                    if (key.IndexOf("DesignSymbolConnectingPortElectric") >= 0)
                    {
                        if (primitives[key] is ValleLia.Primitives.Point point)
                        {
                            var tmpPoint = BasePoint + point.Location;
                            var text = "電気(配線)";
                            // The extra keys use the same SymbolConnectPoint(...) wrapping as the
                            // base point's key, with the primitive key inside.
                            var tmpKey = "SymbolConnectPoint(" + key + ")";
                            searchPoints.AddConnectPoint(tmpKey, text, true, tmpPoint, drawingSurface, true);
                        }
                    }
                }
            }
            // The base class's search points are appended after the wire-specific ones.
            searchPoints.Add(retSearchPoints);
            return searchPoints;
        }
        /// <summary>
        /// Returns the base trackers with wire-symbol trackers added. If the base yields none, null
        /// is returned and no symbol trackers are created.
        /// </summary>
        public ValleLia.Drawing.Trackers CreateTrackers_ElectricWireSymbol(IDrawingSurface drawingSurface)
        {
            ValleLia.Drawing.Trackers trackers = base.CreateTrackers(drawingSurface);
            if (trackers == null)
            {
                return null;
            }
            this.AddTrackersForElectricWireSymbol(drawingSurface, trackers);
            return trackers;
        }

        /// <summary>
        /// Builds the drawing primitives. The symbol shape is in local coordinates; it is rotated
        /// by the alignment matrix and then moved to BasePoint, so the rotation happens before the
        /// translation. The vertical route is added unchanged.
        /// </summary>
        public ValleLia.Primitives.Primitives GetPrimitives_ElectricWireSymbol(IDrawingSurface drawingSurface, double dispScale)
        {
            ValleLia.Primitives.Primitives primitives = new ValleLia.Primitives.Primitives();
            // With no drawing surface, an empty collection is returned without the dummy point
            // added further down.
            if (drawingSurface is null)
            {
                return primitives;
            }
            // Whether the wire is vertical on this surface is decided before the symbol is drawn.
            // Both the symbol and the vertical route can appear together.
            var isVerticalWire = this.IsVerticalWire(drawingSurface);

            if (this.IsWireSymbol(drawingSurface))
            {
                var outerPrimitives = this.GetElectricWireSymbolPrimitives(drawingSurface, dispScale);
                //記号の向きの変更
                var partsAlignmentInfo = this.PartsAlignmentInfo;
                var matrixRotate = partsAlignmentInfo.RotateMatrix;
                foreach (var type in outerPrimitives.Keys)
                {
                    outerPrimitives[type].Rotate(matrixRotate);
                    //インプレースの移動
                    var movePoint = this.BasePoint;
                    outerPrimitives[type].Move(movePoint);
                    primitives.Add(type, outerPrimitives[type]);
                }
            }
            if (isVerticalWire)
            {
                //中間ルートの表示
                ValleLia.Primitives.Primitives verticalPrimitives = this.GetVerticalElectricWirePrimitives(drawingSurface, dispScale);
                foreach (var type in verticalPrimitives.Keys)
                {
                    primitives.Add(type, verticalPrimitives[type]);
                }
            }
            // If neither part produced anything, a single dummy point at BasePoint is added under
            // the key "point", so the entity still has geometry on this surface.
            if (primitives.Count == 0)
            {
                var pONTParts = this.BasePoint;
                var lineCross = "point";
                primitives.Add(lineCross, GetDummyPointPrimitive(pONTParts));
            }
            // Hide-area mode is applied last, to every primitive collected above.
            if (this.IsElectricWireHideArea(drawingSurface))
            {
                this.SetHideAreaMode(primitives);
            }
            return primitives;
        }
        //引数で与えたオブジェクトに対して近接判定を行う。
        //プロパティはEntityから引き継いだものであること。
        //オブジェクトに近接している場合はtrue、
        //オブジェクトから遠く離れている場合はfalseを返す。
        [return: System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.U1)]
        public bool IsNearShape_ElectricWireSymbol(Entity entity)
        {
            // A non-Machine entity is never near. A machine whose base near-shape check fails is
            // never near either.
            var machine = entity as Machine;
            if (machine == null)
            {
                return false;
            }
            if (!base.IsNearShape(entity))
            {
                return false;
            }
            // Both sides without symbol data counts as near. Both sides with symbol data defers to
            // the data comparison. If only one side has symbol data, the result is false.
            if (this.electricWireSymbolData == null && machine.ElectricWireSymbolData == null)
            {
                return true;
            }
            else if (this.electricWireSymbolData != null && machine.ElectricWireSymbolData != null)
            {
                return this.electricWireSymbolData.IsNearShape(machine.ElectricWireSymbolData);
            }
            return false;
        }

        [return: System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.U1)]
        public bool IsNearShapeForOverlapEntity_ElectricWireSymbol(DbEntity dbEntity, IDrawingSurface drawingSurface)
        {
            // Same rules as IsNearShape_ElectricWireSymbol, except the base check is the
            // overlap-specific one, which takes the drawing surface.
            var machine = dbEntity as Machine;
            if (machine == null)
            {
                return false;
            }
            if (!base.IsNearShapeForOverlapEntity(dbEntity, drawingSurface))
            {
                return false;
            }
            if (this.electricWireSymbolData == null && machine.ElectricWireSymbolData == null)
            {
                return true;
            }
            else if (this.electricWireSymbolData != null && machine.ElectricWireSymbolData != null)
            {
                return this.electricWireSymbolData.IsNearShape(machine.ElectricWireSymbolData);
            }
            return false;
        }
        //指定した条区分に属する条のリストを返す。
        //空白項目が存在した場合は、
        //existUnsetZoneにtrueを設定する。
        public List<string> GetDependOnZoneList_ElectricWireSymbol(string categoryName, [System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.U1)] bool isContainExternal, ref bool existUnsetZone)
        {
            // Zone names are collected in first-seen order. Next to each name, the total length
            // inside that zone is accumulated, and this total is later used to drop zones with no
            // real length.
            var ownZoneNames = new List<string>();
            var ownZonesForSort = new Dictionary<string, double>();
            // existUnsetZone is reset on entry, so it reports only segments found in this call.
            existUnsetZone = false;
            Line verticalLine = this.GetVerticalElectricWireLine();
            // Zones are cut along the vertical line from GetVerticalElectricWireLine, from S to E.
            ZoneLines zoneLines = this.GetZoneInnerLinesWithOutsideLine(categoryName, verticalLine.S, verticalLine.E, isContainExternal);
            if (!(zoneLines is null))
            {
                foreach (var item in zoneLines)
                {
                    if (!string.IsNullOrEmpty(item.ZoneName))
                    {
                        if (!ownZoneNames.Contains(item.ZoneName))
                        {
                            ownZoneNames.Add(item.ZoneName);
                            // The first segment of a zone stores its length DistanceE minus
                            // DistanceS. Later segments of the same zone add to it. For example, A
                            // from 0 to 100, B from 100 to 100, and A from 200 to 250 give A = 150
                            // and B = 0.
                            ownZonesForSort[item.ZoneName] = item.DistanceE - item.DistanceS;
                        }
                        else
                        {
                            var aggregateLength = item.DistanceE - item.DistanceS;
                            var newAggregateLength = ownZonesForSort[item.ZoneName] + aggregateLength;
                            ownZonesForSort[item.ZoneName] = newAggregateLength;
                        }
                    }
                    else
                    {
                        // A segment without a zone name sets the flag and is not counted under any
                        // zone.
                        existUnsetZone = true;
                    }
                }
            }
            // No named zones gives an empty list.
            if(ownZoneNames.Count == 0)
            {
                return new List<string>();
            }
            if (ownZoneNames.Count > 1)
            {
                // Sorting is needed only for two or more names. It follows the category's order of
                // used names and switches to the settings that include external zones when
                // requested. If the category is missing, the names are left in first-seen order.
                var zoneSetting = this.Database.ZoneSetting;
                if(isContainExternal)
                {
                    zoneSetting = this.Database.ZoneSettingWithExternal;
                }
                var zoneCategory = zoneSetting[categoryName];
                if (!(zoneCategory is null))
                {
                    ownZoneNames.Sort(new StringListComparer(zoneCategory.GetUsingNames()));
                }
            }
            var valueZoneNames = new List<string>();
            foreach (var zoneName in ownZoneNames)
            {
                // Zones whose total length is near zero are dropped. In the example above, only A
                // is returned.
                if (!Calc.IsNearZero(ownZonesForSort[zoneName]))
                {
                    valueZoneNames.Add(zoneName);
                }
            }
            return valueZoneNames;
        }
        //プロパティが属するすべての条に属している部分の集計情報を取得する。
        //ソートはしなくともよい。
        public PropertiesOnZones GetBelongZonePropertyData_ElectricWireSymbol(List<string> zoneCategoryNameList, AggregateZones aggregateZones, [System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.U1)] bool isContainExternal)
        {
            // The caller's aggregateZones is cleared and then refilled by GetElectricWireLength,
            // so its earlier contents are lost.
            aggregateZones.ClearData();
            PropertiesOnZones ret = new PropertiesOnZones();
            // Geometry is measured from the origin, or from ExternalBasePoint when the entity is
            // external.
            var zeroPoint = new Point(0.0, 0.0, 0.0);
            if (this.IsExternal)
            {
                zeroPoint = this.ExternalBasePoint;
            }

            this.GetElectricWireLength(aggregateZones, true, isContainExternal);
            foreach (AggregateZone saveZone in aggregateZones)
            {
                // Each zone is cast directly, so an element that is not a PropertySaveZone throws
                // InvalidCastException. Empty zones are skipped and add no item.
                PropertySaveZone righter = (PropertySaveZone)saveZone;
                if (righter.Count == 0)
                {
                    continue;
                }
                // Per-zone entries are merged before they are read, so the loop below sees the
                // merged entries.
                righter.UnionZoneDataForElectricWireSymbol();
                PropertiesOnZone item = new PropertiesOnZone();
                item.SetZoneName(saveZone);
                for (int i = 0; i < righter.Count; i++)
                {
                    PropertyDataOnZone geometryData = righter[i].CreateGeometryDataForRoute(zeroPoint, 0, true);
                    double straightLength = righter[i].StraightLength;
                    geometryData.AddData("Aggregate.StraightLineLength", straightLength);
                    double rightAngleLength = righter[i].RightAngleLength;
                    geometryData.AddData("Aggregate.RightAngleLength", rightAngleLength);
                    double shortestLength = righter[i].ShortestLength;
                    geometryData.AddData("Aggregate.ShortestLength", shortestLength);
                    double startSectionDistanceLength = 0.0;
                    // When a start section distance exists, both the signed value and its absolute
                    // value are stored; for example, -350 gives a signed -350 and an unsigned 350.
                    // Otherwise both keys are added as empty entries, so every item carries the
                    // same keys.
                    if (righter[i].TryGetStartSectionDistanceLength(ref startSectionDistanceLength))
                    {
                        geometryData.AddData("Aggregate.StartSectionDistanceSigned", startSectionDistanceLength);
                        string tmpItem = "Aggregate.StartSectionDistance";
                        geometryData.AddData(tmpItem, System.Math.Abs(startSectionDistanceLength));
                    }
                    else
                    {
                        geometryData.AddEmptyData("Aggregate.StartSectionDistanceSigned");
                        geometryData.AddEmptyData("Aggregate.StartSectionDistance");
                    }
                    double endSectionDistanceLength = 0.0;
                    // The end section distance follows the same signed, absolute and empty-entry
                    // pattern as the start distance.
                    if (righter[i].TryGetEndSectionDistanceLength(ref endSectionDistanceLength))
                    {
                        geometryData.AddData("Aggregate.EndSectionDistanceSigned", endSectionDistanceLength);
                        string tmpItem = "Aggregate.EndSectionDistance";
                        geometryData.AddData(tmpItem, System.Math.Abs(endSectionDistanceLength));
                    }
                    else
                    {
                        geometryData.AddEmptyData("Aggregate.EndSectionDistanceSigned");
                        geometryData.AddEmptyData("Aggregate.EndSectionDistance");
                    }
                    double startExtraLength = 0.0;
                    // Extra lengths are stored only as they are, with no signed and unsigned pair;
                    // a missing value adds an empty entry.
                    if (righter[i].TryGetStartExtraLength(ref startExtraLength))
                    {
                        geometryData.AddData("Aggregate.StartExtraLength", startExtraLength);
                    }
                    else
                    {
                        geometryData.AddEmptyData("Aggregate.StartExtraLength");
                    }
                    double endExtraLength = 0.0;
                    if (righter[i].TryGetEndExtraLength(ref endExtraLength))
                    {
                        geometryData.AddData("Aggregate.EndExtraLength", endExtraLength);
                    }
                    else
                    {
                        geometryData.AddEmptyData("Aggregate.EndExtraLength");
                    }
                    item.Add(geometryData);
                }
                ret.Add(item);
            }
            return ret;
        }
        //形状や向きを考慮しない。
        public Line GetVerticalElectricWireLine()
        {
            var symbol = this.GetElectricWireSymbolData();
            var point = this.BasePoint;
            Line line = new Line(point, point);
            if (symbol.IsUpLine())
            {
                line.S.Z = symbol.UpperLength + line.S.Z;
            }
            if (symbol.IsDnLine())
            {
                line.E.Z = line.E.Z - symbol.LowerLength;
            }

            return line;
        }

        //ベースの種類と矢印の向きを文字列で返す。
        private string GetElectricWireSymbolBaseTypeAndArrowDirType()
        {
            // Joins the two enum names with an underscore, for example "X_Y". The setter splits
            // text in this same format.
            var symbol = this.GetElectricWireSymbolData();
            var text = symbol.BaseType.ToString() + "_" + symbol.ArrowDirType.ToString();
            return text;
        }
        //ベースの種類と矢印の向きを文字列から設定する。
        private void SetElectricWireSymbolBaseTypeAndArrowDirType(string value)
        {
            // An unchanged value returns early, so neither enum property is assigned.
            if (this.GetElectricWireSymbolBaseTypeAndArrowDirType() == value)
            {
                return;
            }
            // The text is split at the first underscore, so "X_Y" gives base "X" and direction
            // "Y". Text without an underscore makes IndexOf return -1, and Substring then throws
            // ArgumentOutOfRangeException.
            var centerPoint = value.IndexOf("_");
            var base_type = value.Substring(0, centerPoint);
            var dir_type = value.Substring(centerPoint + 1);
            this.ElectricWireSymbolBaseType = StringConvert.ToEnum<ElectricWireSymbolData.BaseShapeType>(base_type);
            this.ElectricWireSymbolArrowDirType = StringConvert.ToEnum<ElectricWireSymbolData.ArrowDirectionType>(dir_type);
        }
    }
}
