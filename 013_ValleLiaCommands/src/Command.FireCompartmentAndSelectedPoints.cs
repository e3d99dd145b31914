/*
 * Supplies shared helpers for commands in two groups. The first turns building elements into fire
 * compartments. Native walls and floors, and IFC wall or slab meshes, are reduced to a point list,
 * a retarding type, a floor name and a height. CreateFireCompartment then turns those values into
 * an entity on a layer chosen by division type. The second group builds SelectedPoint objects for
 * measuring. An entity's measure IDs, of the form "Kind.Name", are sent to endpoint, on-line,
 * xline or floor-line creators, and the null results are dropped. A settings dialog helper and two
 * find-or-create lookups for management entities complete the set.
 */
using System;
using System.Windows.Forms;
using System.Collections.Generic;
using System.Collections.Specialized;
using ValleLia.Math;
using ValleLia.Databases;
using ValleLia.Drawing;
using static ValleLia.Application;
using ValleLia.Entities;
using ValleLia.Entities.Facility;
using ValleLia.Entities.Architecture;
using ValleLia.Entities.General;
using ValleLia.Tools;
using ValleLia.Forms;
using Point = ValleLia.Math.Point;
using FireCompartment = ValleLia.Entities.Architecture.FireCompartment;
using ElectricMainLineManagementInfo = ValleLia.Entities.Facility.ElectricMainLineManagementInfo;
using ElectricWireManagementInfos = ValleLia.Entities.Facility.ElectricWireManagementInfos;
using PolygonMesh = ValleLia.Entities.General.PolygonMesh;
using Rectangle = ValleLia.Math.Rectangle;
using StringCollection = System.Collections.Specialized.StringCollection;

namespace ValleLia.Commands
{
    public abstract partial class Command
    {

        /// <summary>
        /// 電灯主幹配線管理情報エンティティを取得する
        /// </summary>
        /// <returns></returns>
        public ElectricMainLineManagementInfo GetElectricMainLineManagementInfoEntity()
        {
            // The lookup is by type, and the `as` cast turns both a failed lookup and a result of
            // another type into null, so only then does creation happen.
            ElectricMainLineManagementInfo entity =
                database.FindEntity(typeof(ElectricMainLineManagementInfo)) as ElectricMainLineManagementInfo;

            if (entity != null)
                return entity;

            // Reached only when no usable entity was found. The hard cast throws if CreateEntity
            // returns a non-null object of another type.
            return (ElectricMainLineManagementInfo)database.CreateEntity(typeof(ElectricMainLineManagementInfo));
        }


        /// <summary>
        /// 電灯配線管理情報エンティティ集合を取得する
        /// </summary>
        /// <returns></returns>
        public ElectricWireManagementInfos GetElectricWireManagementInfosEntity()
        {
            // Same find-or-create pattern as the main-line lookup above, applied to the wire
            // management collection.
            ElectricWireManagementInfos entity =
                database.FindEntity(typeof(ElectricWireManagementInfos)) as ElectricWireManagementInfos;

            if (entity != null)
                return entity;

            // Created only when the type lookup above gave nothing usable.
            return (ElectricWireManagementInfos)database.CreateEntity(typeof(ElectricWireManagementInfos));
        }


        /// <summary>
        /// Floor overload: appends every polyface point and reports height 0.0, since an area
        /// compartment has no depth. Height 0.0 later becomes 1.0 in CreateFireCompartment, but
        /// depth is forced to zero there for the Area type.
        /// </summary>
        public bool GetPointsForFireCompartment(AFloor floor, PointArray points, ref string floorName, ref double height)
        {
            points.Add(floor.Polyface.GetPoints());
            // The points are given the floor's height from zero as their Z. CreateFireCompartment
            // later reads the compartment Height from the Z of these points.
            points.ZClear(floor.HeightFromZero);

            floorName = floor.BaseFloorName;
            height = 0.0;

            return true;
        }

        /// <summary>
        /// Wall overload: appends start and end, plus the centre for arc walls, so a straight wall
        /// yields two points and an arc wall three. The wall depth is reported as the height.
        /// </summary>
        public bool GetPointsForFireCompartment(AWall wall, PointArray points, ref string floorName, ref double height)
        {
            Point p1 = wall.StartPoint;
            points.Add(p1);

            Point p2 = wall.EndPoint;
            points.Add(p2);

            // The centre is appended after start and end, so for an arc the third point is always
            // the centre.
            if (wall.Type == AWall.WallType.Arc)
            {
                Point pc = wall.CenterPoint;
                points.Add(pc);
            }

            points.ZClear(wall.HeightFromZero);

            floorName = wall.BaseFloorName;
            // The wall depth becomes the compartment depth for Line and Arc types in
            // CreateFireCompartment.
            height = wall.Depth;

            return true;
        }

        /// <summary>
        /// Returns false for anything that is not an Entity or not a wall or floor of any kind.
        /// Checks run in a fixed order: native AWall, native AFloor, IFC wall class, IFC slab
        /// class. `type` is written before the mesh cast, so a false result can still leave `type`
        /// changed.
        /// </summary>
        public bool GetPointsForFireCompartment(DbEntity dbEntity, ref FireCompartment.FireRetardingType type, PointArray points, ref string floorName, ref double height)
        {
 	        Entity entity = dbEntity as Entity;
            if (entity == null)
                return false;

            bool isWall = false;
            AWall wall = dbEntity as AWall;
            if (wall != null)
                isWall = true;

            bool isFloor = false;
            AFloor floor = dbEntity as AFloor;
            if (floor != null)
                isFloor = true;

            bool isWalls = false;
            bool isSlab = false;
            // IFC elements are recognised only by exact class-ID strings of the latest version.
            // "IfcWallStandardCase" and "IfcWall" both count as walls.
            IfcInformation ifc = entity.GetIfcInformation();
            if (ifc != null)
            {
                if (ifc.EntityClassIDOfLatestVersion == "IfcWallStandardCase" ||
                    ifc.EntityClassIDOfLatestVersion == "IfcWall")
                    isWalls = true;

                if (ifc.EntityClassIDOfLatestVersion == "IfcSlab")
                    isSlab = true;
            }

            // Nothing recognisable, so the out values are left untouched.
            if (isWall == false && isFloor == false && isWalls == false && isSlab == false)
                return false;

            // A native wall wins even if IFC data also marks the entity as a slab. Its arc shape
            // decides between the Arc and Line types.
            if (isWall == true)
            {
                type = wall.Type == AWall.WallType.Arc ?
                    FireCompartment.FireRetardingType.Arc : FireCompartment.FireRetardingType.Line;

                return GetPointsForFireCompartment(wall, points, ref floorName, ref height);
            }

            if (isFloor == true)
            {
                type = FireCompartment.FireRetardingType.Area;
                return GetPointsForFireCompartment(floor, points, ref floorName, ref height);
            }

            // An IFC wall that is not a PolygonMesh does not return here. It falls through to the
            // slab check and, failing that, returns false with `type` already set to Line.
            if (isWalls == true)
            {
                type = FireCompartment.FireRetardingType.Line;
                PolygonMesh polygonMesh = entity as PolygonMesh;
                if (polygonMesh != null)
                    return GetPointsForFireCompartmentByWall(polygonMesh, points, ref floorName, ref height);
            }

            // An IFC slab is handled only as a PolygonMesh. Otherwise the method ends with false
            // and `type` set to Area.
            if (isSlab == true)
            {
                type = FireCompartment.FireRetardingType.Area;
                PolygonMesh polygonMesh = entity as PolygonMesh;
                if (polygonMesh != null)
                    return GetPointsForFireCompartmentByFloor(polygonMesh, points, ref floorName, ref height);
            }

            return false;
        }

        /// <summary>
        /// Reduces a wall mesh to two points plus a vertical extent. A bounding box is aligned with
        /// the mesh's horizontal direction. Of the two point pairs on its first plane, the pair
        /// further apart in XY is taken as the wall's run.
        /// </summary>
        public bool GetPointsForFireCompartmentByWall(PolygonMesh mesh,
            PointArray points, ref string floorName, ref double height)
        {
            Box boundingBox = mesh.GetBoundingBox();

            // The box vector is flattened to XY and normalised, giving a horizontal axis that
            // follows the mesh rather than the world axes.
            Point vector = boundingBox.Vector;
            vector.Z = 0.0;
            vector.Normalize();

            Point zVector = Point.ZVector;
            // Re-boxing with Z up and that axis keeps the rectangle's sides along the wall, so the
            // long side measures the wall's length.
            Box localBoundingBox = mesh.GetBoundingBox(zVector, vector);

            Rectangle plane = localBoundingBox.get_Plane(0);
            Point pointStart = plane.Left;
            Point pointEnd = plane.Right; ;

            Point vectorDiff = pointEnd - pointStart;
            double length = vectorDiff.LengthXY();

            Point pointStart1 = plane.Top;
            Point pointEnd1 = plane.Bottom;

            double length1 = (pointEnd1 - pointStart1).LengthXY();

            // For example, a Left–Right distance of 6000 against a Top–Bottom distance of 200
            // keeps Left and Right. Equal lengths choose Top and Bottom.
            if (length > length1)
            {
                Point p1 = plane.Left;
                points.Add(p1);

                Point p2 = plane.Right;
                points.Add(p2);
            }
            else
            {
                Point p1 = plane.Top;
                points.Add(p1);

                Point p2 = plane.Bottom;
                points.Add(p2);
            }

            // The -1.0 starting values are replaced at i == 0. With no vertices they stay -1.0,
            // and the height becomes 0.0.
            double minZ = -1.0;
            double maxZ = -1.0;

            for (int i = 0; i < mesh.VertexCount; i++)
            {
                Point point = mesh.GetPoint(i);
                double z = point.Z;

                if (i == 0 || minZ > z)
                    minZ = z;

                if (i == 0 || maxZ < z)
                    maxZ = z;
            }

            // The points sit at the mesh's lowest Z. For vertices from Z 3000 to 6000 they sit at
            // 3000 and the height is 3000.
            points.ZClear(minZ);

            floorName = mesh.BaseFloor;
            height = maxZ - minZ;

            return true;
        }

        /// <summary>
        /// Reduces a slab mesh to the four corners of its aligned bounding rectangle. The corners
        /// are placed at the mesh's highest Z, and the height is reported as 0.0, as for native
        /// floors.
        /// </summary>
        public bool GetPointsForFireCompartmentByFloor(PolygonMesh mesh,
            PointArray points, ref string floorName, ref double height)
        {
            Box boundingBox = mesh.GetBoundingBox();

            Point vector = boundingBox.Vector;
            vector.Z = 0.0;
            vector.Normalize();

            Point zVector = Point.ZVector;
            Box localBoundingBox = mesh.GetBoundingBox(zVector, vector);

            Rectangle plane = localBoundingBox.get_Plane(0);

            // Exactly four entries are read from Edges, one per rectangle corner.
            for (int i = 0; i < 4; i++)
            {
                Point p = plane.Edges[i];
                points.Add(p);
            }

            // Only the maximum is needed, because the slab is placed at its top. With no vertices
            // maxZ stays -1.0.
            double maxZ = -1.0;
            for (int i = 0; i < mesh.VertexCount; i++)
            {
                Point point = mesh.GetPoint(i);

                if (i == 0 || maxZ < point.Z)
                    maxZ = point.Z;
            }

            // Every corner gets the top Z, so the compartment Height read later is the slab's top
            // elevation.
            points.ZClear(maxZ);

            floorName = mesh.BaseFloor;
            height = 0.0;

            return true;
        }


        /// <summary>
        /// 防火区画エンティティを作成する
        /// </summary>
        /// <returns></returns>
        public FireCompartment CreateFireCompartment(FireCompartment.FireRetardingType type, PointArray points, string floorName, double height, FireCompartmentType fireCompartmentType, string layerGrpName)
        {
            // At least two points and a division type are required, otherwise null. The two-point
            // minimum fits the straight-wall case.
            if (points.Count < 2 || fireCompartmentType == null)
                return null;

            // A zero or negative height becomes 1.0. For example, the 0.0 reported by the floor
            // paths becomes 1.0 here, though Area compartments then get depth 0.0 anyway.
            if (Calc.IsNearZero(height) || height < 0.0)
                height = 1.0;

            // The entity is created in the database before the layer and points are set. A null
            // result skips all setup.
            FireCompartment fireCompartment =
                (FireCompartment)database.CreateEntity(typeof(FireCompartment));

            if (fireCompartment != null)
            {
                // These defaults apply when the division type matches no case below. Each case
                // replaces both the layer name and its numeric ID; for example, Shaft gives ID
                // 190.
                string layerName = "防火区画（面積）";
                short layerID = 1;

                switch (fireCompartmentType.Type)
                {
                    case FireCompartmentDivisionType.Division114:
                        layerName = "防火区画（114条）"; layerID = 30; break;
                    case FireCompartmentDivisionType.Shaft:
                        layerName = "防火区画（竪穴）"; layerID = 190; break;
                    case FireCompartmentDivisionType.FireSpreadArea:
                        layerName = "防火区画（延焼エリア）"; layerID = 210; break;
                    case FireCompartmentDivisionType.DiffrentUse:
                        layerName = "防火区画（異種用途）"; layerID = 230; break;
                    case FireCompartmentDivisionType.HighRise:
                        layerName = "防火区画（高層）"; layerID = 20; break;
                    case FireCompartmentDivisionType.PartitionMain:
                        layerName = "防火区画（防火上主要な間仕切壁）"; layerID = 40; break;
                    case FireCompartmentDivisionType.SmokeProof:
                        layerName = "防煙区画"; layerID = 212; break;
                    case FireCompartmentDivisionType.SmokeProofOther:
                        layerName = "防煙区画（その他）"; layerID = 180; break;
                    case FireCompartmentDivisionType.Other:
                        layerName = "防火区画（その他）"; layerID = 232; break;
                }

                // The name, group and numeric ID chosen above go into the layer lookup along with
                // fixed arguments. The returned uint is what the entity stores.
                uint layerId = GetLayerID(Drawing.Layer.LayerCategory.Edit, layerName, layerGrpName, layerID, 22, 26, 0, 0, 0, layerGrpName, Application.StaticSettings.IsUseNonSearchColor, Application.StaticSettings.NonSearchColor);

                fireCompartment.LayerID = layerId;
                fireCompartment.Type = type;
                fireCompartment.SetDivisionTypeAndName(fireCompartmentType.Type, fireCompartmentType.Name);

                // The sort runs on a clone so the caller's point order reaches SetPoints
                // unchanged. The first point after sorting along Z supplies Height. Since each
                // gathering path gave all points one Z, that is the shared elevation.
                PointArray points1 = points.Clone();
                points1.Sort(Point.ZVector);
                Point p = points1[0];

                fireCompartment.BaseFloorName = floorName;
                fireCompartment.SetPoints(points);
                fireCompartment.Height = p.Z;

                // Area compartments are flat, so depth is 0.0. Line and Arc compartments use the
                // possibly adjusted height as their depth.
                if (fireCompartment.Type == FireCompartment.FireRetardingType.Area)
                {
                    fireCompartment.Depth = 0.0;
                }
                else
                {
                    fireCompartment.Depth = height;
                }

                return fireCompartment;
            }

            return null;
        }

        /// <summary>
        /// Returns true only when the dialog initialises for the given category and page and the
        /// user confirms with OK. Cancelling or a failed initialisation leaves settings and the
        /// dirty flag untouched.
        /// </summary>
        public bool DrawingExpressionSetting(Control parent, string category, string subCategory, string page)
        {
            DrawingExpressionDialog dlg = new DrawingExpressionDialog(database.Settings);

            if (dlg.Initialize(category, subCategory, page) == true)
            {
                if (Application.ModalDialog.Show(dlg, parent) == DialogResult.OK)
                {
                    // These three settings objects are reloaded from the drawing settings so they
                    // reflect what the dialog changed.
                    database.PipeCenterLine.Load(database.DrawingSettings);
                    database.PlanHeightSettings.Load(database.DrawingSettings);
                    database.SleeveCenterLineSettings.Load(database.DrawingSettings);

                    // Entities are marked for redraw only when the dialog reports that its changes
                    // affect drawing.
                    if(dlg.SetUpdateDrawFlag == true)
                    {
                        ((Drawing.Document)document).SetUpdateDrawEntity();
                    }

                    // The database is flagged as modified after any confirmed dialog, whether or
                    // not a redraw was requested.
                    database.SetDirty(true, false);

                    return true;
                }
            }

            return false;
        }


        /// <summary>
        /// 測定用の選択点を作成する
        /// </summary>
        /// <param name="drawingPanel">描画パネル</param>
        /// <param name="drawingSurface">描画サーフェイス</param>
        /// <param name="entity">エンティティ</param>
        /// <param name="measureID">測定ID</param>
        /// <param name="selectPoint">選択点</param>
        /// <returns>選択点</returns>
        protected SelectedPoint CreateSelectedPoint(DrawingPanel drawingPanel, IDrawingSurface drawingSurface,
            DbEntity entity, string measureID, Point selectPoint)
        {
            // A measure ID has the form "Kind.Name", for example "Line.Axis". Only the first two
            // parts are read. An ID without a valvavan yields null, and an unknown kind also falls
            // through to null.
            string[] values = measureID.Split('.');
            if (values.Length < 2)
                return null;

            SelectedPoint selectedPoint = null;

            if (values[0] == "Point")
            {
                selectedPoint = CreateSelectedPointNormal
                    (drawingPanel, drawingSurface, entity, values[1]);
            }
            else if (values[0] == "Line")
            {
                // Line and Xline receive the pick point so the resulting point can follow where
                // the user clicked on the line. Point-kind endpoints ignore it.
                selectedPoint = CreateSelectedPointOnLine
                    (drawingPanel, drawingSurface, entity, values[1], selectPoint);
            }
            else if (values[0] == "Xline")
            {
                selectedPoint = CreateSelectedPointOnXline
                    (drawingPanel, drawingSurface, entity, values[1], selectPoint);
            }
            else if (values[0] == "Floor")
            {
                // For Floor, the second part is parsed as an integer, and the surface is passed as
                // a Viewport, which is null when it is a Layout.
                selectedPoint = CreateSelectedPointOnFloorLine
                    (drawingPanel, drawingSurface as Viewport, StringConvert.ToInt32(values[1]));
            }

            return selectedPoint;
        }


        /// <summary>
        /// 測定用の選択点を作成する
        /// </summary>
        /// <param name="drawingPanel">描画パネル</param>
        /// <param name="drawingSurface">描画サーフェイス</param>
        /// <param name="entity">エンティティ</param>
        /// <param name="measureID">測定ID</param>
        /// <returns>選択点</returns>
        protected SelectedPoint CreateSelectedPoint(DrawingPanel drawingPanel, IDrawingSurface drawingSurface, DbEntity entity, string measureID)
        {
            // Same dispatch as the overload above, but without a pick point. The Line kind
            // therefore uses the overload that starts from the line's "[0.5]" parameter.
            string[] values = measureID.Split('.');
            if (values.Length < 2)
                return null;

            SelectedPoint selectedPoint = null;
            if (values[0] == "Point")
            {
                selectedPoint = CreateSelectedPointNormal(drawingPanel, drawingSurface, entity, values[1]);
            }
            else if (values[0] == "Line")
            {
                selectedPoint = CreateSelectedPointOnLine(drawingPanel, drawingSurface, entity, values[1]);
            }
            else if (values[0] == "Xline")
            {
                selectedPoint = CreateSelectedPointOnXline(drawingPanel, drawingSurface, entity, values[1]);
            }
            else if (values[0] == "Floor")
            {
                selectedPoint = CreateSelectedPointOnFloorLine(drawingPanel, drawingSurface as Viewport, StringConvert.ToInt32(values[1]));
            }

            return selectedPoint;
        }


        /// <summary>
        /// 測定用の選択点を作成する
        /// </summary>
        /// <param name="drawingPanel">描画パネル</param>
        /// <param name="viewport">ビューポート</param>
        /// <param name="point">位置</param>
        /// <returns>選択点</returns>
        public SelectedPoint CreateSelectedPoint(DrawingPanel drawingPanel, Viewport viewport, System.Drawing.Point point)
        {
            // Builds a free point from a screen position, tied to no entity. It is used where a
            // measurement starts at an arbitrary click.
            SelectedPoint selectedPoint = new SelectedPoint();

            Point projectPoint = new Point();
            Point basePoint = Point.Empty;
            // The screen position is first mapped to paper coordinates. Without a viewport, that
            // paper point is the result.
            Point paperPoint = (Point)drawingPanel.PointToPaper(point);

            if (viewport == null)
            {
                projectPoint = paperPoint;
            }
            else if (viewport.PointReviseOnPaper == true)
            {
                Point modelPoint = viewport.PointToModel(paperPoint);
                projectPoint = viewport.ProjectPoint(basePoint, modelPoint);
            }
            else
            {
                Point modelPoint = viewport.PointToModel(paperPoint);
                projectPoint = viewport.ProjectPointToBasePlaneOnPaper(basePoint, modelPoint);
            }

            // All four point fields receive the same projected point, and the search fields are
            // cleared. SearchPointType Normal marks it as not coming from an entity.
            selectedPoint.DrawingPanel = drawingPanel;
            selectedPoint.Layout = database.Layouts[drawingPanel.LayoutID];
            selectedPoint.Viewport = viewport;
            selectedPoint.SearchEntity = null;
            selectedPoint.SearchPropertyName = string.Empty;
            selectedPoint.SearchPointType = SearchPointType.Normal;
            selectedPoint.Entity = null;
            selectedPoint.PropertyName = string.Empty;
            selectedPoint.SearchPoint = projectPoint;
            selectedPoint.ProjectPoint = projectPoint;
            selectedPoint.RevisePoint = projectPoint;
            selectedPoint.Point = projectPoint;

            return selectedPoint;
        }


        /// <summary>
        /// 測定に対象となるエンティティであるかを返す
        /// </summary>
        /// <param name="entity">エンティティ</param>
        /// <returns>真を返すとき測定に対象となるエンティティである</returns>
        protected bool IsMeasureTargetEntity(DbEntity entity)
        {
            // Pipe, duct and cable base lines are excluded by category before the type-name check
            // below.
            switch (entity.EntityCategoryType)
            {
                case EntityInfo.CategoryTypes.WaterOutsideBaseLine:
                case EntityInfo.CategoryTypes.WaterPipeBendBaseLine:       // 配管
                case EntityInfo.CategoryTypes.GasOutsideBaseLine:
                case EntityInfo.CategoryTypes.GasPipeBendBaseLine:         // 配管
                case EntityInfo.CategoryTypes.DrainageBaseLine:
                case EntityInfo.CategoryTypes.DrainagePipeBendBaseLine:
                case EntityInfo.CategoryTypes.DuctBaseLine:
                case EntityInfo.CategoryTypes.DuctBendBaseLine:
                case EntityInfo.CategoryTypes.CableBaseLine:
                case EntityInfo.CategoryTypes.CableBendBaseLine:
                    return false;
            }

            // Entity types are matched by their full type-name strings. Beams and walls are
            // excluded only when arc-shaped, and every type not listed counts as a target.
            switch (entity.EntityType)
            {
                case "Architecture.BeamPenetrationArea.BeamPenetrationArea":    // 梁貫通エリア
                case "Architecture.ArchiBaseLineArc.ArchiBaseLineArc":    // 建築基線円弧
                case "Facility.ElectricWire.ElectricWire":                      // 電灯配線
                case "Architecture.FireCompartment.FireCompartment":            // 防火区画
                    return false;
                case "Architecture.ABeam.ABeam":
                    {
                        ABeam beam = entity as ABeam;
                        if (beam != null && beam.IsShapeArc() == true)
                            return false;
                    }
                    break;

                case "Architecture.AWall.AWall":
                    {
                        AWall wall = entity as AWall;
                        if (wall != null && wall.IsShapeArc() == true)
                            return false;
                    }
                    break;
                default:
                    break;
            }

            return true;
        }

        /// <summary>
        /// 測定用の選択点群を作成する
        /// </summary>
        /// <param name="drawingPanel">描画パネル</param>
        /// <param name="drawingSurface">描画サーフェイス</param>
        /// <param name="entity">エンティティ</param>
        /// <param name="selectPoint">選択点</param>
        /// <returns>選択点群</returns>
        protected List<SelectedPoint> CreateSelectedPoints(DrawingPanel drawingPanel, IDrawingSurface drawingSurface, DbEntity entity, Point selectPoint)
        {
            // An empty list, never null, is returned when the entity or surface is missing. Each
            // measure ID is converted, and IDs that give null are dropped.
            List<SelectedPoint> selectedPoints = new List<SelectedPoint>();

            if (entity != null && drawingSurface != null)
            {
                // Only an exact SingleLine is swapped for its double route; derived types are not.
                // If no double route exists the list stays empty.
                if (entity.GetType() == typeof(SingleLine))
                {
                    entity = (entity as SingleLine).GetDoubleRoute();
                    if (entity == null) { return selectedPoints; }
                }

                // The measure IDs depend on the surface passed in, so the same entity can offer
                // different points in different viewports or layouts.
                StringCollection measureIDs = entity.GetMeasureIDs(new GetMeasureIDsArg() { DrawingSurface = drawingSurface });
                foreach (string measureID in measureIDs)
                {
                    SelectedPoint selectedPoint = CreateSelectedPoint(drawingPanel, drawingSurface, entity, measureID, selectPoint);
                    if (selectedPoint != null)
                        selectedPoints.Add(selectedPoint);
                }

                return selectedPoints;
            }

            return selectedPoints;
        }


        /// <summary>
        /// 測定用の選択点群を作成する
        /// </summary>
        /// <param name="drawingPanel">描画パネル</param>
        /// <param name="drawingSurface">描画サーフェイス</param>
        /// <param name="entity">エンティティ</param>
        /// <returns>選択点群</returns>
        protected List<SelectedPoint> CreateSelectedPoints(DrawingPanel drawingPanel, IDrawingSurface drawingSurface, DbEntity entity)
        {
            // Same flow as the overload above, but each ID uses the pick-free CreateSelectedPoint.
            // Line IDs therefore resolve from the line's midpoint parameter.
            List<SelectedPoint> selectedPoints = new List<SelectedPoint>();

            if (entity != null && drawingSurface != null)
            {
                if (entity.GetType() == typeof(SingleLine))
                {
                    entity = (entity as SingleLine).GetDoubleRoute();
                    if (entity == null) { return selectedPoints; }
                }

                StringCollection measureIDs = entity.GetMeasureIDs(new GetMeasureIDsArg() { DrawingSurface = drawingSurface });
                foreach (string measureID in measureIDs)
                {
                    SelectedPoint selectedPoint = CreateSelectedPoint(drawingPanel, drawingSurface, entity, measureID);
                    if (selectedPoint != null)
                        selectedPoints.Add(selectedPoint);
                }

                return selectedPoints;
            }

            return selectedPoints;
        }


        /// <summary>
        /// Near searches use the overloads without a pick point; every other method passes
        /// SelectPoint. The viewport serves as drawing surface when present, otherwise the layout.
        /// </summary>
        protected List<SelectedPoint> CreateSelectedPoints(SelectedEntity selectedEntity)
        {
            Viewport viewport = selectedEntity.Viewport;
            if (viewport != null)
            {
                if (selectedEntity.Method == Searching.Method.Near)
                {
                    return CreateSelectedPoints(selectedEntity.DrawingPanel, viewport, selectedEntity.Entity);
                }
                else
                {
                    return CreateSelectedPoints(selectedEntity.DrawingPanel, viewport, selectedEntity.Entity, selectedEntity.SelectPoint);
                }
            }
            else
            {
                if (selectedEntity.Method == Searching.Method.Near)
                {
                    return CreateSelectedPoints(selectedEntity.DrawingPanel, selectedEntity.Layout, selectedEntity.Entity);
                }
                else
                {
                    return CreateSelectedPoints(selectedEntity.DrawingPanel, selectedEntity.Layout, selectedEntity.Entity, selectedEntity.SelectPoint);
                }
            }
        }


        /// <summary>
        /// 測定用の端点域選択点を作成する
        /// </summary>
        /// <param name="drawingPanel">描画パネル</param>
        /// <param name="drawingSurface">描画サーフェイス</param>
        /// <param name="entity">エンティティ</param>
        /// <returns>選択点</returns>
        protected SelectedPoint CreateSelectedPointNormal(DrawingPanel drawingPanel, IDrawingSurface drawingSurface,
            DbEntity entity, string parameterName)
        {
            string parameterValue = "";

            // The parameter value is read as text and parsed into a point. An entity lacking the
            // parameter gives null.
            if (entity.GetParameter(parameterName, ref parameterValue) == false)
                return null;

            Viewport viewport = drawingSurface as Viewport;
            Layout layout = drawingSurface as Layout;

            SearchPoint searchPoint = new SearchPoint();
            searchPoint.PropertyName = parameterName;
            searchPoint.Point = Point.Parse(parameterValue);

            // External entities store points relative to their own base, so ExternalBasePoint is
            // added to reach drawing coordinates.
            if (entity.IsExternal == true)
            {
                Point basePoint = entity.ExternalBasePoint;
                searchPoint.Point += basePoint;
            }

            SelectedPoint selectedPoint = new SelectedPoint();
            selectedPoint.DrawingPanel = drawingPanel;
            selectedPoint.Layout = viewport != null ? viewport.Layout : layout;
            selectedPoint.Viewport = viewport;
            // An external entity is recorded only as SearchExternalEntity. Entity copies
            // SearchEntity, so it stays null for external entities.
            selectedPoint.SearchEntity = entity.IsExternal == true ? null : entity;
            selectedPoint.SearchExternalEntity = entity.IsExternal == true ? entity : null;
            selectedPoint.SearchPropertyName = searchPoint.PropertyName;
            // The point is fixed, with end-point snapping, unlike the variable on-line points
            // below.
            selectedPoint.SearchPointType = SearchPointType.Fixed;
            selectedPoint.SearchOSnapType = OSnapType.End;
            selectedPoint.Entity = selectedPoint.SearchEntity;
            selectedPoint.PropertyName = searchPoint.PropertyName;
            selectedPoint.Point = searchPoint.Point;
            selectedPoint.SearchPointItem = searchPoint;

            // Inside a viewport the point takes the viewport's drawing-plane normal and direction;
            // on a layout it uses Z as normal and X as direction.
            if (selectedPoint.Viewport != null)
            {
                selectedPoint.Normal = selectedPoint.Viewport.DrawingPlaneNormal;
                selectedPoint.Vector = selectedPoint.Viewport.DrawingPlaneVector;
            }
            else
            {
                selectedPoint.Normal = Point.ZVector;
                selectedPoint.Vector = Point.XVector;
            }

            return selectedPoint;
        }

        /// <summary>
        /// 測定用の線上の選択点を作成する
        /// </summary>
        /// <param name="drawingPanel">描画パネル</param>
        /// <param name="drawingSurface">描画サーフェイス</param>
        /// <param name="entity">エンティティ</param>
        /// <param name="parameterName">パラメータ名</param>
        /// <param name="selectPoint">選択点</param>
        /// <returns>選択点</returns>
        protected SelectedPoint CreateSelectedPointOnLine(DrawingPanel drawingPanel,
            IDrawingSurface drawingSurface, DbEntity entity, string parameterName, Point selectPoint)
        {
            string parameterValue1 = "";
            string parameterValue2 = "";

            // Both ends, "Name[0]" and "Name[1]", must be readable; otherwise null is returned.
            if (entity.GetParameter(parameterName + "[0]", ref parameterValue1) == true &&
                entity.GetParameter(parameterName + "[1]", ref parameterValue2) == true)
            {
                Viewport viewport = drawingSurface as Viewport;
                Layout layout = drawingSurface as Layout;

                SearchOnLinePoint point = new SearchOnLinePoint();

                point.Line.S = Point.Parse(parameterValue1);
                point.Line.E = Point.Parse(parameterValue2);

                if (entity.IsExternal == true)
                {
                    Point basePoint = entity.ExternalBasePoint;
                    // The whole line is shifted by the external base point, as single points are
                    // in CreateSelectedPointNormal.
                    point.Line += basePoint;
                }

                // Line stays in model coordinates for the result, while LineForSearch is
                // transformed for searching.
                point.LineForSearch = point.Line;

                if (viewport != null)
                {
                    // The search line is moved by the viewport transform and then scaled, so it
                    // lies in the same space as the screen search.
                    point.LineForSearch *= viewport.TransformMatrix;
                    point.LineForSearch *= viewport.TransformScale;

                    // The pick point gets the same transform and scale, so UpdatePoint compares it
                    // with LineForSearch in one space. Only the local copy is reassigned here.
                    selectPoint *= viewport.TransformMatrix;
                    selectPoint *= viewport.TransformScale;
                }

                point.PropertyNamePrefix = parameterName;
                // UpdatePoint places the point on the line from the pick. The PropertyName read
                // below comes from this object after the update.
                point.UpdatePoint(selectPoint);

                SelectedPoint selectedPoint = new SelectedPoint();
                selectedPoint.DrawingPanel = drawingPanel;
                selectedPoint.Layout = viewport != null ? viewport.Layout : layout;
                selectedPoint.Viewport = viewport;
                selectedPoint.SearchEntity = entity.IsExternal == true ? null : entity;
                selectedPoint.SearchExternalEntity = entity.IsExternal == true ? entity : null;
                selectedPoint.SearchPropertyName = point.PropertyName;
                // The point may still move along its line, hence Variable with on-snapping.
                selectedPoint.SearchPointType = SearchPointType.Variable;
                selectedPoint.SearchOSnapType = OSnapType.On;
                selectedPoint.Entity = selectedPoint.SearchEntity;
                selectedPoint.PropertyName = point.PropertyName;
                selectedPoint.Point = point.Point;
                selectedPoint.SearchPointItem = point;

                if (selectedPoint.Viewport != null)
                {
                    selectedPoint.Normal = selectedPoint.Viewport.DrawingPlaneNormal;
                    selectedPoint.Vector = selectedPoint.Viewport.DrawingPlaneVector;
                }
                else
                {
                    selectedPoint.Normal = Point.ZVector;
                    selectedPoint.Vector = Point.XVector;
                }

                return selectedPoint;
            }

            return null;
        }

        protected SelectedPoint CreateSelectedPointOnLine(DrawingPanel drawingPanel,
            IDrawingSurface drawingSurface, DbEntity entity, string parameterName)
        {
            string parameterValue3 = "";

            // The point on the line starts from the "Name[0.5]" parameter. A missing parameter
            // gives null before the line ends are read.
            if (entity.GetParameter(parameterName + "[0.5]", ref parameterValue3) == false)
                return null;

            Point point = Point.Parse(parameterValue3);

            // The start point is shifted for external entities, matching the shift the main
            // overload applies to the line itself.
            if (entity.IsExternal == true)
            {
                Point basePoint = entity.ExternalBasePoint;
                point += basePoint;
            }

            // The prepared point is passed as the pick point, so UpdatePoint starts from that
            // position on the line.
            return CreateSelectedPointOnLine(drawingPanel, drawingSurface, entity, parameterName, point);
        }
    }
}
