/*
 * Part of the zone entity that turns named string parameters into property values and lists the
 * property IDs, parameter-link names and property states shown for a zone, a room or a board
 * territory. It also builds the zone's draw entity, snap search points, edit trackers, shading
 * entity, export primitives and viewport clip test, all from the shared `primitive` geometry. The
 * IsRoom, IsBoardTerritory, CheckMode and colour properties decide which IDs appear and how zone
 * primitives are coloured and painted. Floor heights are kept as FloorHeight plus Depth, so top
 * and bottom height parameters are turned into those two values and checked against the room or
 * non-room depth limits.
 */
using System;
using System.Collections.Specialized;
using System.Collections.Generic;
using ValleLia.Math;
using ValleLia.Drawing;
using static ValleLia.Drawing.DrawingResource;
using ValleLia.Databases;
using ValleLia.Primitives;
using ValleLia.Shading;
using ValleLia.Tools;
using static ValleLia.Application;
using StringCollection = System.Collections.Specialized.StringCollection;

namespace ValleLia.Entities.General
{
    public partial class Zone : CommonEntity, IMove, IRotate, IScale, IReverse, ICreatePrimitiveList, IModifyOnAxis, IDeleteRange, IBaseFloorName, IRouteInfomation, IZone, IOpeningEdit
    {
        /// <summary>
        /// Lets the base entity handle the name first and returns true at once if it did. Each
        /// recognized name converts the value with StringConvert and falls through to the final
        /// true. A name that is not recognized, or a height that fails its check, returns false and
        /// leaves the zone unchanged.
        /// </summary>
        public override bool SetParameter(string name, string value)
        {
            if (base.SetParameter(name, value))
            {
                return true;
            }
            else if (name == "PenWidth")
            {
                PenWidth = StringConvert.ToInt16(value);
            }
            else if (name == "PenPattern")
            {
                PenPattern = StringConvert.ToInt16(value);
            }
            else if (name == "HatchStyleType")
            {
                HatchStyleType = StringConvert.ToInt16(value);
            }
            else if (name == "HatchPitch")
            {
                HatchPitch = StringConvert.ToSingle(value);
            }
            else if (name == "HatchWidth")
            {
                HatchWidth = StringConvert.ToInt16(value);
            }
            else if (name == "Paint")
            {
                Paint = StringConvert.ToEnum<ValleLia.Drawing.PaintFlags>(value);
            }
            else if (name == "Depth")
            {
                Depth = StringConvert.ToDouble(value);
            }
            else if (name == "FloorHeight")
            {
                FloorHeight = StringConvert.ToDouble(value);
            }
            else if (name == "FloorTopHeight")
            {
                // The top height is never stored; it becomes Depth measured from the current
                // FloorHeight. Example: FloorHeight 3000 and top 5800 give Depth 2800. A room
                // needs a depth of at least 0.001, while a non-room zone accepts zero and tiny
                // negatives above -0.001.
                double floorTopHeight = StringConvert.ToDouble(value);
                double depth = floorTopHeight - FloorHeight;
                if (IsRoom && depth < 0.001)
                {
                    return false;
                }
                else if (!IsRoom && depth <= -0.001)
                {
                    return false;
                }
                Depth = depth;
            }
            else if (name == "FloorBottomHeight")
            {
                // Moves the bottom while keeping the current top fixed. Example: FloorHeight 3000
                // and Depth 2800 put the top at 5800; a bottom of 3500 gives Depth 2300 and
                // FloorHeight 3500, so the top is still 5800. The same depth limits as the top
                // height apply.
                double floorBottomHeight = StringConvert.ToDouble(value);
                double depth = (FloorHeight + Depth) - floorBottomHeight;
                if (IsRoom && depth < 0.001)
                {
                    return false;
                }
                else if (!IsRoom && depth <= -0.001)
                {
                    return false;
                }
                Depth = depth;
                FloorHeight = floorBottomHeight;
            }
            else if (name == "BaseFloorName")
            {
                BaseFloorName = value;
            }
            else if (name == "ZoneCategory")
            {
                ZoneCategory = value;
            }
            else if (name == "ZoneName")
            {
                ZoneName = value;
            }
            else if (name == "SpaceHeight")
            {
                // Space height may be zero; only values at or below -0.001 are rejected.
                double height = StringConvert.ToDouble(value);
                if (height <= -0.001)
                {
                    return false;
                }
                SpaceHeight = height;
            }
            else if (name == "RoomName")
            {
                // RoomName and BoardTerritoryName both write ZoneName. An empty or null value is
                // ignored but still counts as handled and returns true.
                if (!string.IsNullOrEmpty(value))
                {
                    ZoneName = value;
                }
            }
            else if (name == "RoomHeight")
            {
                // Room height is stored directly as Depth and must be at least 0.001, which
                // matches the room limit used for the floor top and bottom.
                double height = StringConvert.ToDouble(value);
                if (height < 0.001)
                {
                    return false;
                }
                Depth = height;
            }
            else if (name == "BoardTerritoryName")
            {
                if (!string.IsNullOrEmpty(value))
                {
                    ZoneName = value;
                }
            }
            else if (name == "CGPointOfView")
            {
                Math.Point point = Math.Point.Parse(value);
                CGPointOfView = point;
            }
            else if (name == "CGDirection")
            {
                CGDirection = StringConvert.ToSingle(value);
            }
            else if (name == "CGElevation")
            {
                CGElevation = StringConvert.ToSingle(value);
            }
            else if (name == "BasePoint")
            {
                Math.Point point = Math.Point.Parse(value);
                BasePoint = point;
            }
            else if (name.StartsWith("RoomSpecification_"))
            {
                // Any name with this prefix goes to the room specification setter, and its result
                // is returned as is.
                return SetRoomSpecificationProperty(name, value);
            }
            else
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Does no checking: it always returns true and adds nothing to errs.
        /// </summary>
        public override bool CheckParameters(StringCollection errs)
        {
            return true;
        }

        /// <summary>
        /// Starts from the base list, drops the viewport name and adds the design and floor
        /// entries. Rooms link RoomHeight, and every other zone links SpaceHeight.
        /// </summary>
        public override StringCollection GetParameterNamesOfParameterLink()
        {
            StringCollection names = base.GetParameterNamesOfParameterLink();
            names.Remove("Common.ViewportName");
            names.Add("Design.PenWidth");
            names.Add("Design.PenPattern");
            names.Add("Design.HatchStyleType");
            names.Add("Design.HatchPitch");
            names.Add("Design.HatchWidth");
            names.Add("Design.Paint");
            names.Add("FloorAndHeight.BaseFloorName");
            names.Add("FloorAndHeight.FloorTopHeight");
            names.Add("FloorAndHeight.FloorBottomHeight");
            if (IsRoom)
            {
                names.Add("Zone.RoomHeight");
            }
            else
            {
                names.Add("Zone.SpaceHeight");
            }
            return names;
        }

        /// <summary>
        /// Builds the property list in three variants. IsRoom is tested before IsBoardTerritory, so
        /// an entity with both flags gets the room list. Area, volume and BasePoint are added for
        /// every variant. Room specification IDs are added only for rooms, and only when the
        /// academic option is off.
        /// </summary>
        public override StringCollection GetPropertyIDs(GetPropertyIDsArg arg)
        {
            StringCollection propertyIDs = base.GetPropertyIDs(arg);
            propertyIDs.Remove("Common.ViewportName");
            propertyIDs.Add("Design.PenWidth");
            propertyIDs.Add("Design.PenPattern");
            propertyIDs.Add("Design.HatchStyleType");
            propertyIDs.Add("Design.HatchPitch");
            propertyIDs.Add("Design.HatchWidth");
            propertyIDs.Add("Design.Paint");
            propertyIDs.Add("FloorAndHeight.BaseFloorName");
            propertyIDs.Add("FloorAndHeight.FloorTopHeight");
            propertyIDs.Add("FloorAndHeight.FloorBottomHeight");
            if (IsRoom)
            {
                propertyIDs.Add("Zone.RoomName");
                propertyIDs.Add("Zone.RoomHeight");

                // Rebro-to-GoAdd-In提供機能用
                if (Info.RebroToGoAddin)
                {
                    propertyIDs.Add("CGViewport.CGPointOfView");
                    propertyIDs.Add("CGViewport.CGDirection");
                    propertyIDs.Add("CGViewport.CGElevation");
                }
            }
            else if (IsBoardTerritory)
            {
                propertyIDs.Add("Zone.BoardTerritoryName");
                propertyIDs.Add("Zone.SpaceHeight");
            }
            else
            {
                propertyIDs.Add("Zone.ZoneCategory");
                propertyIDs.Add("Zone.ZoneCategorySubParameter");
                propertyIDs.Add("Zone.ZoneName");
                propertyIDs.Add("Zone.SpaceHeight");
            }
            propertyIDs.Add("Zone.SpaceArea");
            propertyIDs.Add("Zone.SpaceVolume");

            if (!Info.AcademicOption && IsRoom)
            {
                Databases.Document document;
                // External zones that have a parent database read equipment counts from the
                // parent's document. A null document gives a count of zero, so no equipment IDs
                // are added.
                if (IsExternal && Database.ParentDatabase != null)
                {
                    document = Database.ParentDatabase.Document;
                }
                else
                {
                    document = Database.Document;
                }

                // For each specification setting, adds one ID per room item, then one ID per
                // equipment item for each equipment number. Example: a count of 2 and 3 equipment
                // items add 6 IDs, numbered 0 and 1.
                foreach (var setting in Database.RoomSpecificationSettings)
                {
                    foreach (RoomSpecificationItem item in setting.RoomItemList)
                    {
                        string title = item.Title;
                        propertyIDs.Add(RoomSpecificationProperties.ToPropertyID(setting.Classification, title));
                    }

                    int count;
                    if (document != null)
                    {
                        count = document.GetRoomSpecificationEquipmentCount(this.ExternalID, setting.Classification, this.BaseFloorName, this.ZoneName);
                    }
                    else
                    {
                        count = 0;
                    }

                    for (int number = 0; number < count; number++)
                    {
                        foreach (RoomSpecificationItem item in setting.EquipmentItemList)
                        {
                            string title = item.Title;
                            propertyIDs.Add(RoomSpecificationProperties.ToPropertyID(setting.Classification, title, number));
                        }
                    }
                }
            }

            propertyIDs.Add("Geometry.BasePoint");
            return propertyIDs;
        }

        /// <summary>
        /// Gives each property ID the state used for this zone. The viewport name is always forced
        /// to Normal. Any other state the base already set to something other than Normal is kept.
        /// The zone's own IDs then get ReadOnly or None. IDs that are not matched keep the base
        /// state.
        /// </summary>
        public override DbEntity.PropertyState GetPropertyState(string propertyID)
        {
            var state = base.GetPropertyState(propertyID);
            if (propertyID == "Common.ViewportName")
            {
                state = DbEntity.PropertyState.Normal;
            }
            else if (state != DbEntity.PropertyState.Normal)
            {
                // 基本情報等の基本オブジェクトが提供している項目
            }
            else if (propertyID == "Design.PenWidth")
            {
                state = DbEntity.PropertyState.ReadOnly;
            }
            else if (propertyID == "Design.PenPattern")
            {
                state = DbEntity.PropertyState.ReadOnly;
            }
            else if (propertyID == "Design.HatchStyleType")
            {
                state = DbEntity.PropertyState.ReadOnly;
            }
            else if (propertyID == "Design.Paint")
            {
                // Paint is set to None when the zone has two or fewer vertices.
                if (VertexCount <= 2)
                {
                    state = DbEntity.PropertyState.None;
                }
                else
                {
                    state = DbEntity.PropertyState.ReadOnly;
                }
            }
            else if (propertyID == "Design.HatchPitch")
            {
                // Hatch pitch and width are None when HatchStyleType is zero or negative.
                if (HatchStyleType <= 0)
                {
                    state = DbEntity.PropertyState.None;
                }
                else
                {
                    state = DbEntity.PropertyState.ReadOnly;
                }
            }
            else if (propertyID == "Design.HatchWidth")
            {
                if (HatchStyleType <= 0)
                {
                    state = DbEntity.PropertyState.None;
                }
                else
                {
                    state = DbEntity.PropertyState.ReadOnly;
                }
            }
            else if (propertyID == "FloorAndHeight.BaseFloorName")
            {
                state = DbEntity.PropertyState.ReadOnly;
            }
            else if (propertyID == "FloorAndHeight.FloorTopHeight")
            {
                state = DbEntity.PropertyState.ReadOnly;
            }
            else if (propertyID == "FloorAndHeight.FloorBottomHeight")
            {
                state = DbEntity.PropertyState.ReadOnly;
            }
            else if (propertyID == "Zone.ZoneCategory")
            {
                state = DbEntity.PropertyState.ReadOnly;
            }
            else if (propertyID == "Zone.ZoneCategorySubParameter")
            {
                state = DbEntity.PropertyState.None;
            }
            else if (propertyID == "Zone.ZoneName")
            {
                state = DbEntity.PropertyState.ReadOnly;
            }
            else if (propertyID == "Zone.RoomName")
            {
                state = DbEntity.PropertyState.ReadOnly;
            }
            else if (propertyID == "Zone.BoardTerritoryName")
            {
                state = DbEntity.PropertyState.ReadOnly;
            }
            else if (propertyID == "Zone.SpaceHeight")
            {
                state = DbEntity.PropertyState.ReadOnly;
            }
            else if (propertyID == "Zone.RoomHeight")
            {
                state = DbEntity.PropertyState.ReadOnly;
            }
            else if (propertyID == "Zone.SpaceArea")
            {
                state = DbEntity.PropertyState.None;
            }
            else if (propertyID == "Zone.SpaceVolume")
            {
                state = DbEntity.PropertyState.None;
            }
            else if (propertyID == "CGViewport.CGPointOfView")
            {
                state = DbEntity.PropertyState.ReadOnly;
            }
            else if (propertyID == "CGViewport.CGDirection")
            {
                state = DbEntity.PropertyState.ReadOnly;
            }
            else if (propertyID == "CGViewport.CGElevation")
            {
                state = DbEntity.PropertyState.ReadOnly;
            }
            else if (propertyID == "Geometry.BasePoint")
            {
                state = DbEntity.PropertyState.ReadOnly;
            }
            else if (propertyID.StartsWith("RoomSpecification"))
            {
                // Everything after the first dot is taken as the title, which holds the category
                // and the item name. With no dot, no matching setting or no matching item, the
                // state stays as the base returned it.
                int index = propertyID.IndexOf(".");
                if (index >= 0)
                {
                    string title = propertyID.Substring(index + 1);

                    var setting = Database.RoomSpecificationSettings.GetSetting(RoomSpecificationProperties.ToCategory(title));
                    if (setting != null)
                    {
                        // A setting that has a reference file name makes all of its properties
                        // None.
                        if (!string.IsNullOrEmpty(setting.ReferenceFileName))
                        {
                            state = DbEntity.PropertyState.None;
                        }
                        else
                        {
                            var item = setting.GetItem(RoomSpecificationProperties.ToName(title));
                            if (item != null)
                            {
                                // Starts from None. A custom property item becomes ReadOnly only
                                // if a matching custom text setting exists and covers this entity
                                // type. Equipment items stay None. Other items depend on their
                                // IsReadOnly flag.
                                state = DbEntity.PropertyState.None;
                                if (item is RoomSpecificationRoomCustomPropertyItem && CustomPropertySettings != null)
                                {
                                    string categoryName = CustomPropertySetting.ToCategoryName(item.Value);
                                    string name = CustomPropertySetting.ToPropertyName(item.Value);
                                    var customPropertySetting = CustomPropertySettings.Find(categoryName, name) as CustomTextPropertySetting;
                                    if (customPropertySetting != null && customPropertySetting.ContainsEntityType(this.EntityType))
                                    {
                                        state = DbEntity.PropertyState.ReadOnly;
                                    }
                                }
                                else if (item is RoomSpecificationEquipmentPropertyItem)
                                {
                                    state = DbEntity.PropertyState.None;
                                }
                                else if (!item.IsReadOnly)
                                {
                                    state = DbEntity.PropertyState.ReadOnly;
                                }
                            }
                        }
                    }
                }
            }
            return state;
        }

        /// <summary>
        /// Zones always answer true here and report their ZoneCategory and ZoneName through the
        /// next two methods.
        /// </summary>
        public override bool IsExpSelZone()
        {
            return true;
        }
        public override string GetExpSelZoneCategory()
        {
            return ZoneCategory;
        }
        public override string GetExpSelZoneName()
        {
            return ZoneName;
        }

        /// <summary>
        /// Only rooms report themselves as hidden, and only for the Delete command.
        /// </summary>
        public override bool IsHideEntityInCommand(HideEntityInCommandFlags flags)
        {
            if (flags == HideEntityInCommandFlags.Delete)
            {
                if (IsRoom)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Returns null when the base cannot build a draw entity. Otherwise it colours each zone
        /// primitive and then adds every primitive, zone or not, to the draw entity.
        /// </summary>
        public override DrawEntity CreateDrawEntity(IDrawingSurface drawingSurface)
        {
            DrawEntity drawEntity = base.CreateBasicDrawEntity(drawingSurface);
            if (drawEntity == null)
            {
                return null;
            }

            foreach (Primitives.Primitive primitive in GetPrimitives(drawingSurface))
            {
                if (primitive is Primitives.Zone)
                {
                    Primitives.Zone zone = (Primitives.Zone)primitive;

                    // Rubber-band drawing uses ZoneRubberColor unless that colour is empty, in
                    // which case the normal ZoneColor is used.
                    if (drawingSurface.CreateDrawEntityMode == CreateDrawEntityMode.Rubber
                        && !ZoneRubberColor.IsEmpty)
                    {
                        zone.ZoneColor = ZoneRubberColor;
                    }
                    else
                    {
                        zone.ZoneColor = ZoneColor;
                    }

                    // Drawing comparison gives unpainted zones normal paint. Check mode runs
                    // afterwards, so its cleared paint and check colour win when both apply.
                    if (DrawingsComparison)
                    {
                        if (zone.Paint == PaintFlags.None)
                        {
                            zone.Paint = PaintFlags.Normal;
                        }
                    }

                    if (this.CheckMode)
                    {
                        zone.Paint = PaintFlags.None;
                        UpdateCheckModeColor(zone);
                    }
                }
                primitive.AddDrawItemsToDrawEntity(drawEntity, drawingSurface);
            }

            return drawEntity;
        }

        public override SearchPoints CreateSearchPoints(IDrawingSurface drawingSurface)
        {
            // The upper outline is a clone of the lower edge points moved by Normal times Depth.
            // Cloning keeps the lower points unmoved for the lower and vertical search lines.
            PointArray points = primitive.GetEdgePoints(null);
            PointArray points2 = points.Clone();
            Math.Point zvector = Normal * Depth;
            points2.Move(zvector);
            SearchPoints searchPoints = new SearchPoints();
            // With more than one point, adds the three centre points, each lower and upper vertex,
            // and per-index lines along the lower edge, along the upper edge and vertically at
            // vertex i. The loop covers edges 0 to Count-2.
            if (points.Count > 1)
            {
                searchPoints.AddPoint("CenterPointOfLower", CenterPointOfLower, drawingSurface);
                searchPoints.AddPoint("CenterPointOfUpper", CenterPointOfUpper, drawingSurface);
                searchPoints.AddPoint("CenterPoint", CenterPoint, drawingSurface);
                for (int i = 0; i < points.Count; i++)
                {
                    searchPoints.AddPoint(PrmName.get_PassPointsOfLower(i), points[i], drawingSurface);
                    searchPoints.AddPoint(PrmName.get_PassPointsOfUpper(i), points2[i], drawingSurface);
                }

                for (int i = 0; i < points.Count - 1; i++)
                {
                    Math.Point point2 = points[i + 1];
                    Math.Point point = points[i];
                    Math.Line line = new Math.Line(point, point2);
                    searchPoints.AddOnLine(PrmName.get_OnLinesOfLower(i), line, drawingSurface);
                    Math.Point point5 = points2[i + 1];
                    Math.Point point4 = points2[i];
                    Math.Line line2 = new Math.Line(point4, point5);
                    searchPoints.AddOnLine(PrmName.get_OnLinesOfUpper(i), line2, drawingSurface);
                    Math.Point point7 = points2[i];
                    Math.Point point6 = points[i];
                    Math.Line line3 = new Math.Line(point6, point7);
                    searchPoints.AddOnLine(PrmName.get_OnLines(i), line3, drawingSurface);
                }
                // The closing edge from the last point back to the first exists only with three or
                // more points. Example: with 4 points the loop adds edges 0 to 2, and this block
                // adds edge 3 and the vertical line at vertex 3.
                if (points.Count > 2)
                {
                    int index = points.Count - 1;
                    Math.Point point4 = points[0];
                    Math.Point point3 = points[index];
                    Math.Line line4 = new Math.Line(point3, point4);
                    searchPoints.AddOnLine(PrmName.get_OnLinesOfLower(index), line4, drawingSurface);
                    Math.Point point6 = points2[0];
                    Math.Point point5 = points2[index];
                    Math.Line line5 = new Math.Line(point5, point6);
                    searchPoints.AddOnLine(PrmName.get_OnLinesOfUpper(index), line5, drawingSurface);
                    Math.Point point8 = points2[index];
                    Math.Point point7 = points[index];
                    Math.Line line6 = new Math.Line(point7, point8);
                    searchPoints.AddOnLine(PrmName.get_OnLines(index), line6, drawingSurface);
                }
            }

            // Opening search points are appended whenever openings exist, even when the outline
            // added nothing.
            if (ExistsOpening)
            {
                searchPoints.Add(this.CreateOpeningSearchPoints(drawingSurface));
            }

            return searchPoints;
        }

        /// <summary>
        /// Transforms the Z axis by the view matrix to choose the tracker set. When the result is
        /// parallel to Z, the view looks along the zone axis and the plan editing trackers are
        /// built. When its Z is near zero, the view is from the side and two axis trackers are
        /// built. The move tracker at BasePoint is added in every case.
        /// </summary>
        public override Trackers CreateTrackers(IDrawingSurface drawingSurface)
        {
            Trackers trackers = new Trackers();
            Matrix matrix = drawingSurface.TransformMatrix;
            Math.Point point = Math.Point.ZVector * matrix;
            Math.Point vector = Math.Point.ZVector;
            if (point.IsParallel(vector))
            {
                PointArray points = primitive.GetEdgePoints();
                for (int i = 0; i < points.Count; i++)
                {
                    // this[i] is the angle at vertex i. Vertices whose angle is near 0 or 180
                    // degrees get no move tracker and no edge tracker.
                    double angle = this[i];
                    if (!Calc.IsNearValue(angle, 0) && !Calc.IsNearValue(angle, 180))
                    {
                        Math.Point point10 = points[i];
                        Tracker tracker9 = CreateZoneMoveTracker(drawingSurface, PrmName.get_PassPointsOfLower(i), point10, i);
                        trackers.Add(tracker9);
                    }
                }
                for (int i = 0; i < points.Count; i++)
                {
                    int nextIndex;
                    // Edge indices wrap, so the last edge joins the last point back to point 0.
                    // Example: with 4 points, edge 3 runs from points[3] to points[0].
                    if (i == points.Count - 1)
                    {
                        nextIndex = 0;
                    }
                    else
                    {
                        nextIndex = i + 1;
                    }
                    Math.Point point7 = points[nextIndex];
                    Math.Point point6 = points[i];
                    Tracker tracker7 = CreateZoneMoveLineTracker(drawingSurface, PrmName.get_PassCenterPoints(i), point6, point7, i);
                    trackers.Add(tracker7);
                }
                for (int i = 0; i < points.Count; i++)
                {
                    int nextIndex2;
                    if (i == points.Count - 1)
                    {
                        nextIndex2 = 0;
                    }
                    else
                    {
                        nextIndex2 = i + 1;
                    }
                    Math.Point point5 = points[nextIndex2];
                    Math.Point point4 = points[i];
                    string str = ")";
                    // Divide trackers are named "OnSideLine(i)" with the edge index, one for each
                    // edge including the closing one.
                    Tracker tracker6 = CreateZoneDivideMoveTracker(drawingSurface, "OnSideLine(" + i + str, point4, point5, i);
                    trackers.Add(tracker6);
                }
                for (int i = 0; i < points.Count; i++)
                {
                    // Edge trackers are made only at vertices whose get_MaxRadius is zero;
                    // vertices with a nonzero value get a bend tracker in the next loop instead.
                    if (get_MaxRadius(i) == 0)
                    {
                        double angle = this[i];
                        if (!Calc.IsNearValue(angle, 0) && !Calc.IsNearValue(angle, 180))
                        {
                            Math.Point point7 = points[i];
                            Tracker tracker4 = CreateZoneModifyEdgeTracker(drawingSurface, PrmName.get_PassPointsOfLower(i), point7, i);
                            trackers.Add(tracker4);
                        }
                    }
                }
                // Walks VertexCount rather than the edge point count. For each vertex with a
                // nonzero radius, it fills the arc tracker arrays and places the bend tracker at
                // points3[i].
                for (int i = 0; i < VertexCount; i++)
                {
                    if (get_MaxRadius(i) != 0)
                    {
                        PointArray points2 = new PointArray();
                        PointArray points3 = new PointArray();
                        GetArcTrackerData(points2, points3);
                        Math.Point point2 = points3[i];
                        Tracker tracker2 = CreateZoneBendTracker(drawingSurface, PrmName.get_PassPointsOfLower(i), point2, i);
                        trackers.Add(tracker2);
                    }
                }
                Math.Point vector2 = this.Vector;
                Math.Point normal = this.Normal;
                Math.Point basePoint = this.BasePoint;
                // The rotate tracker sits at BasePoint, and its angle comes from the zone's Normal
                // and Vector.
                Tracker trackerRotate = CreateRotateTracker(drawingSurface, basePoint, GetRotateTrackerAngle(normal, vector2, null));
                trackers.Add(trackerRotate);
            }
            else if (Calc.IsNearZero(point.Z))
            {
                // In a side view, the upper centre moves along Normal and the lower centre along
                // the reversed Normal, which changes the top and bottom heights.
                Math.Point normal = this.Normal;
                Math.Point point9 = this.CenterPointOfUpper;
                Math.Point point8 = this.CenterPointOfUpper;
                Tracker tracker2 = CreateModifyOnAxisTracker(drawingSurface, "CenterPointOfUpper", point8, point9, normal);
                trackers.Add(tracker2);
                Math.Point point6 = normal * -1.0;
                Math.Point point5 = this.CenterPointOfLower;
                Math.Point point4 = this.CenterPointOfLower;
                Tracker tracker = CreateModifyOnAxisTracker(drawingSurface, "CenterPointOfLower", point4, point5, point6);
                trackers.Add(tracker);
            }
            Math.Point basePoint2 = this.BasePoint;
            Tracker trackerMove = CreateMoveTracker(drawingSurface, basePoint2);
            trackers.Add(trackerMove);
            return trackers;
        }

        /// <summary>
        /// Zones produce no hidden-line entity.
        /// </summary>
        public override HiddenEntity CreateHiddenEntity(IDrawingSurface drawingSurface, float gap)
        {
            return null;
        }

        /// <summary>
        /// Shading settings decide separately whether rooms and other zones are shaded. When the
        /// matching flag is off, no entity is made.
        /// </summary>
        public override ShadingEntity CreateShadingEntity(ShadingDocument shadingDocument)
        {
            if (this.IsRoom)
            {
                if (!shadingDocument.Settings.CreateRoom)
                {
                    return null;
                }
            }
            else
            {
                if (!shadingDocument.Settings.CreateZone)
                {
                    return null;
                }
            }

            ShadingEntity shadingEntity = base.CreateBasicShadingEntity(shadingDocument);
            if (shadingEntity == null)
            {
                return null;
            }

            // Primitives are taken without a drawing surface. Zone primitives get ZoneColor, with
            // no rubber or comparison handling. Check mode applies its colour here but leaves the
            // paint flags unchanged, unlike drawing and export.
            foreach (Primitives.Primitive primitive in GetPrimitives(null))
            {
                if (primitive is Primitives.Zone)
                {
                    Primitives.Zone zone = (Primitives.Zone)primitive;
                    zone.ZoneColor = ZoneColor;
                    if (CheckMode)
                    {
                        UpdateCheckModeColor(zone);
                    }
                }
                primitive.AddShadingItemsToShadingEntity(shadingEntity, shadingDocument.Settings);
            }

            return shadingEntity;
        }

        /// <summary>
        /// Colours zone primitives the way the normal drawing path does, then adds every primitive
        /// to the export list. Check mode clears paint and applies the check colour. Returns null
        /// when the base export object cannot be made.
        /// </summary>
        public override ExportPrimitives GetExportPrimitives(IDrawingSurface drawingSurface)
        {
            ExportPrimitives exportPrimitives = base.CreateBasicExportPrimitives(drawingSurface);
            if (exportPrimitives == null)
            {
                return null;
            }
            foreach (Primitives.Primitive primitive in GetPrimitives(drawingSurface))
            {
                if (primitive is Primitives.Zone)
                {
                    Primitives.Zone zone = (Primitives.Zone)primitive;
                    zone.ZoneColor = ZoneColor;
                    if (CheckMode)
                    {
                        zone.Paint = PaintFlags.None;
                        UpdateCheckModeColor(zone);
                    }
                }
                exportPrimitives.Add(primitive);
            }
            return exportPrimitives;
        }

        /// <summary>
        /// Returns a box with only its Center set, at BasePoint; this method sets no other extent.
        /// </summary>
        public virtual Box GetBoundingBox(IDrawingSurface drawingSurface)
        {
            Box range = new Box();
            Math.Point basePoint = BasePoint;
            range.Center = basePoint;
            return range;
        }

        /// <summary>
        /// The extents come entirely from the shared primitive.
        /// </summary>
        public override Box GetBoundingBox()
        {
            Box range = primitive.GetBoundingBox();
            return range;
        }

        /// <summary>
        /// With no clip box the zone always counts as visible. Otherwise the polyface at the
        /// viewport scale is tried at one or more heights, and the first height whose range meets
        /// the clip box and whose clipped result is non-empty returns true.
        /// </summary>
        public override bool IntersectsViewportClipBox(Viewport viewport)
        {
            if (viewport.ClipBox == null)
            {
                return true;
            }
            Polyface primPolyface = primitive.GetPolyface(viewport.Scale);
            PointArray extraPoints = new PointArray();
            double depth = primitive.Depth;
            // For a zone with depth, each clip box yields one test height. It is the zone base if
            // the box starts below the base, the zone top if the box ends above the top, and
            // otherwise the box's middle. Example: base 0, depth 3000 and a box from 1000 to 2000
            // give 1500.
            if (depth > 0)
            {
                double lowHeight = primPolyface.Point.Z;
                double uppHeight = lowHeight + depth;
                foreach (var box in viewport.Clip.GetBoxes())
                {
                    double low = box.LowerHeight;
                    double upp = box.UpperHeight;
                    Math.Point point = primPolyface.Point;
                    if (low < lowHeight - 0.001)
                    {
                        point.Z = lowHeight;
                        extraPoints.Add(point);
                    }
                    else if (upp > uppHeight + 0.001)
                    {
                        point.Z = uppHeight;
                        extraPoints.Add(point);
                    }
                    else
                    {
                        point.Z = (low + upp) / 2;
                        extraPoints.Add(point);
                    }
                }
            }
            else
            {
                // A zone with zero or negative depth is tested only at the polyface's own height.
                extraPoints.Add(primPolyface.Point);
            }
            // Duplicate heights from several clip boxes are removed, so each distinct position is
            // clipped only once.
            extraPoints.RemoveSamePoint();

            foreach (Math.Point point in extraPoints)
            {
                primPolyface.Point = point;
                var polyfaceRange = primPolyface.GetRange();
                if (viewport.ClipBox.Intersects(polyfaceRange, true))
                {
                    if (viewport.ClipBox.ClipPolyface(primPolyface).Count > 0)
                    {
                        return true;
                    }
                }
            }
            return false;
        }
    }
}
