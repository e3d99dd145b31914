/*
 * Turns IFC geometry that has already been read into the drawing's own entities. Five converters
 * map a Box onto an architectural member (pillar, footing, floor, ceiling or roof) by copying its
 * center, axes and sizes. Three builders turn shape items into general entities: meshes produced
 * by the IFC engine, meshes already stored in an item, and sweeps that become cubes, cylinders,
 * polyface solids or hand-built meshes. The general entities take their colors, paint flag, layer
 * and base floor from the same helpers (GetDrawColor, GetCGColor, GetPaintFlag,
 * GetCreateLayerCategory, GetIfcLayerID). A builder returns null when its input is of the wrong
 * kind or is judged too large, and only the engine mesh path shifts its results by
 * importSettings.MoveArg.
 */
using System;
using System.Collections.Generic;
using ValleLia.Math;

namespace ValleLia.Commands.IFCdirect
{
    #region Import クラス

    public partial class Import : DWGdirect.Import
    {
        #region コンバータ

        /// <summary>
        /// BoxとしてIFCデータを読み込んだものを柱に変換する
        /// </summary>
        /// <param name="box">Box</param>
        /// <returns>APillarエンティティ</returns>
        private Entities.Architecture.APillar ReplaceBoxToAPillar(Box box)
        {
            // The entity is made by CreateEntity from a type and cast back, so the cast relies on
            // CreateEntity returning an instance of exactly the requested type.
            Entities.Architecture.APillar pillar =
                (Entities.Architecture.APillar)this.CreateEntity(
                    typeof(Entities.Architecture.APillar));
            // Every box read as a pillar gets the reinforced-concrete type; nothing in the box
            // decides the type.
            pillar.Type = ValleLia.Entities.Architecture.APillar.PillarType.鉄筋コンクリート;
            // The pillar is anchored at the box center itself, unlike the footing and floor, which
            // move their base point along the normal.
            pillar.BasePoint = box.Center;
            pillar.Normal = box.Normal;
            pillar.Vector = box.Vector;
            pillar.Depth = box.Depth;
            pillar.Height = box.Height;
            pillar.Width = box.Width;
            // GC.KeepAlive keeps this importer reachable up to this point, so it cannot be
            // collected while the calls above still run.
            GC.KeepAlive(this);

            return pillar;
        }

        /// <summary>
        /// BoxとしてIFCデータを読み込んだものを基礎に変換する
        /// </summary>
        /// <param name="box">Box</param>
        /// <returns>AFootingエンティティ</returns>
        private Entities.Architecture.AFooting ReplaceBoxToAFooting(Box box)
        {
            Entities.Architecture.AFooting footing =
                (Entities.Architecture.AFooting)this.CreateEntity(
                    typeof(Entities.Architecture.AFooting));

            // The footing type is always the strip-footing value, whatever the box holds.
            footing.Type = ValleLia.Entities.Architecture.AFooting.FootingType.布基礎;
            double depth1 = box.Depth;
            // The base point is the center moved one depth along the normal; a center of (0,0,0),
            // a unit normal of (0,0,1) and a depth of 500 give (0,0,500).
            footing.BasePoint = box.Center + box.Normal * depth1;
            footing.Normal = box.Normal;
            footing.Vector = box.Vector;
            // Only the first set of footing sizes (Depth1, Width1, Height1) is filled from the
            // box.
            footing.Depth1 = depth1;
            footing.Width1 = box.Width;
            footing.Height1 = box.Height;
            GC.KeepAlive(this);

            return footing;
        }

        /// <summary>
        /// BoxとしてIFCデータを読み込んだものを床に変換する
        /// </summary>
        /// <param name="box">Box</param>
        /// <returns>AFloorエンティティ</returns>
        private Entities.Architecture.AFloor ReplaceBoxToAFloor(Box box)
        {
            Entities.Architecture.AFloor afloor =
                (Entities.Architecture.AFloor)this.CreateEntity(
                    typeof(Entities.Architecture.AFloor));

            // The floor type is always the inside-perimeter-walls value.
            afloor.Type = ValleLia.Entities.Architecture.AFloor.FloorType.外周壁内;
            // Same shift as the footing: Center plus Normal times Depth, while Depth also becomes
            // the slab thickness.
            afloor.BasePoint = box.Center + box.Normal * box.Depth;
            afloor.Normal = box.Normal;
            afloor.NormalOfUpper = box.Normal;
            afloor.Vector = box.Vector;
            afloor.ThicknessOfSlab = box.Depth;
            // The floor outline comes from box face 0, whereas ceiling and roof use face 1, so
            // changing the index changes which box face supplies the outline.
            Rectangle plane = box.get_Plane(0);
            // The corner points of that rectangle become the floor outline.
            afloor.SetPoints(plane.GetEdgePointArray());
            GC.KeepAlive(this);

            return afloor;
        }

        /// <summary>
        /// BoxとしてIFCデータを読み込んだものを天井に変換する
        /// </summary>
        /// <param name="box">Box</param>
        /// <returns>ACeilingエンティティ</returns>
        private Entities.Architecture.ACeiling ReplaceBoxToACeiling(Box box)
        {
            Entities.Architecture.ACeiling ceiling =
                (Entities.Architecture.ACeiling)this.CreateEntity(
                    typeof(Entities.Architecture.ACeiling));

            // The ceiling type is always the suspended-ceiling value.
            ceiling.Type = ValleLia.Entities.Architecture.ACeiling.CeilingType.吊り天井;
            // Anchored at the center with no shift, and the box depth is used as the ceiling
            // thickness.
            ceiling.BasePoint = box.Center;
            ceiling.Normal = box.Normal;
            ceiling.NormalOfUpper = box.Normal;
            ceiling.Vector = box.Vector;
            ceiling.Thickness = box.Depth;
            // Face 1 of the box supplies the ceiling outline, the same face the roof uses.
            Rectangle plane = box.get_Plane(1);
            ceiling.SetPoints(plane.GetEdgePointArray());
            GC.KeepAlive(this);

            return ceiling;
        }

        /// <summary>
        /// BoxとしてIFCデータを読み込んだものを屋根に変換する
        /// </summary>
        /// <param name="box">Box</param>
        /// <returns>ARoofエンティティ</returns>
        private Entities.Architecture.ARoof ReplaceBoxToARoof(Box box)
        {
            Entities.Architecture.ARoof roof =
                (Entities.Architecture.ARoof)this.CreateEntity(
                    typeof(Entities.Architecture.ARoof));

            // The roof type is always the indoor value.
            roof.Type = ValleLia.Entities.Architecture.ARoof.RoofType.屋内;
            roof.BasePoint = box.Center;
            roof.Normal = box.Normal;
            roof.NormalOfUpper = box.Normal;
            roof.Vector = box.Vector;
            roof.Thickness = box.Depth;
            // As with the ceiling, face 1 of the box supplies the outline and Depth the thickness.
            Rectangle plane = box.get_Plane(1);
            roof.SetPoints(plane.GetEdgePointArray());
            GC.KeepAlive(this);

            return roof;
        }

        #endregion コンバータ

        /// <summary>
        /// サーフェースデータからメッシュ面情報を作成
        /// !IFCエンジンによるDLL処理
        /// </summary>
        /// <param name="ifcEntity">IfcEntity</param>
        /// <param name="ifcShapeItems">IfcShapeItems</param>
        /// <param name="IfcRelVoidsItems">IfcRelVoidsItems</param>
        /// <returns>Entity</returns>
        private List<Entities.Entity> CreateMeshEntityByIfcEngine(
            IfcEntity ifcEntity, IfcShapeItems ifcShapeItems, IfcRelVoidsItems ifcRelVoidsItems)
        {
            #region 形状情報チェック

            // With no shape items there is nothing to take colors, layer or floor from, so null is
            // returned before the engine is called.
            if (ifcShapeItems.Count == 0)
            {
                GC.KeepAlive(this);
                return null;
            }

            #endregion 形状情報チェック

            importSettings.WriteLog(",,CreateMeshEntityByIfcEngine");

            Entities.Entity entity;

            PolygonMeshList loadedPolygonMesh = null;
            // Only the first shape item is used; its colors, layer inputs and base floor apply to
            // every mesh created below, however many items there are.
            IfcShapeItem item = ifcShapeItems[0];
            try
            {
                // The engine builds meshes grouped by color value, using the void relations, the
                // surface model and the face-direction flag of the item collection.
                loadedPolygonMesh = ifcEntity.CreateMeshByIfcEngine(
                    ifcRelVoidsItems,
                    ifcShapeItems.SurfaceModel,
                    ifcShapeItems.IsNeedAutoFaceDirectionFixForIfcEngine);
                importSettings.WriteLog(",,CreateMeshByIfcEngine");
            }
            catch (Exception e)
            {
                // Any exception from the engine becomes a debug message only; the method then goes
                // on as if no mesh had been made and returns null.
                loadedPolygonMesh = null;

                var message = "CreateMeshByIfcEngine Exception\n";
                Application.Message.Debug("Ifcデバッグ", message + e.Message);
            }

            List<Entities.Entity> entityList = null;
            // A null or empty mesh list leaves entityList null, so callers get null both for
            // failure and for an empty result.
            if (loadedPolygonMesh != null && loadedPolygonMesh.Count > 0)
            {
                entityList = new List<Entities.Entity>();

                // Each key is a color value, and all meshes under one key share the same pen and
                // CG colors.
                foreach (uint colorValue in loadedPolygonMesh.Keys)
                {
                    uint drawColor;
                    uint cgColor;

                    // Key 0 carries no color of its own, so the first shape item's colors are
                    // used; any other key is turned into colors directly.
                    if (colorValue == 0)
                    {
                        drawColor = (uint)this.GetDrawColor(item);
                        cgColor = this.GetCGColor(item);
                    }
                    else
                    {
                        drawColor = (uint)this.GetDrawColor(colorValue);
                        cgColor = this.GetCGColor(colorValue);
                    }

                    foreach (PolygonMesh polygonMesh in loadedPolygonMesh[colorValue])
                    {
                        // Each mesh is first offered to ReplacePolygonMeshToFrameEntity; a plain
                        // polygon mesh entity is built only when that returns null.
                        entity = this.ReplacePolygonMeshToFrameEntity(
                            ifcEntity, item, polygonMesh);

                        if (entity == null)
                        {
                            Entities.General.PolygonMesh newPolygonMesh =
                                (Entities.General.PolygonMesh)this.CreateEntity(
                                    typeof(Entities.General.PolygonMesh));

                            newPolygonMesh.SetShape(polygonMesh);

                            #region 配置点

                            newPolygonMesh.SetViewportName(null);

                            #endregion 配置点

                            // GetCreateLayerCategory may set this flag through ref, so it is
                            // initialized before the call and read only after it.
                            bool isUseHolizontalMaterial = false;
                            var layerCategory = this.GetCreateLayerCategory(
                                ifcEntity, Drawing.Layer.LayerCategory.Unknown,
                                ref isUseHolizontalMaterial);
                            // The byte is 1 exactly when the category is still Unknown and is
                            // passed on as a bool, so that GetIfcLayerID argument is true only for
                            // an unknown category.
                            byte isUseLayerValue
                                = layerCategory == Drawing.Layer.LayerCategory.Unknown
                                ? (byte)1 : (byte)0;

                            // The layer is set only in this fallback; an entity from
                            // ReplacePolygonMeshToFrameEntity keeps whatever layer that method
                            // gave it.
                            newPolygonMesh.LayerID = this.GetIfcLayerID(
                                ifcEntity, item, true, layerCategory,
                                isUseLayerValue != 0, isUseHolizontalMaterial);

                            entity = newPolygonMesh;
                        }

                        // These settings follow the branch, so they apply alike to frame entities
                        // and to fallback meshes.
                        entity.PenColor = (short)drawColor;
                        entity.CGColor = cgColor;

                        entity.PenWidth = 0;
                        entity.PenPattern = 0;

                        entity.Paint = GetPaintFlag(ifcEntity);
                        entity.BaseFloor = item.BaseFloorName;

                        // Only entities implementing IMove are shifted by the import offset; any
                        // other entity is added where it was created.
                        if (entity is Entities.IMove move)
                        {
                            move.Move(this.importSettings.MoveArg);
                        }

                        entityList.Add(entity);
                    }
                }
            }

            importSettings.WriteLog(",,CreateEntity");

            GC.KeepAlive(this);
            // Either null or one entity per mesh, across all color keys.
            return entityList;
        }

        /// <summary>
        /// インスタンスオブジェクトから作成したArrayデータのサーフェースの
        /// 稜線(ワイヤーフレーム)からメッシュ面情報を作成
        /// </summary>
        /// <param name="ifcEntity">IfcEntity</param>
        /// <param name="item">IfcShapeItem</param>
        /// <returns>Entity</returns>
        private List<Entities.Entity> CreateMeshEntityArr(
            IfcEntity ifcEntity, IfcShapeItem item)
        {
            // Only mesh items are handled; any other shape type gives null, while a mesh item with
            // an empty MeshList gives an empty list.
            if (item.ShapeType != IfcShapeItem.ShapeTypes.Mesh)
            {
                return null;
            }

            Entities.General.PolygonMesh polygonMesh;

            List<Entities.Entity> entityList = new List<Entities.Entity>();
            // One polygon mesh entity is made per stored mesh, each taking the item's colors,
            // paint flag, layer and floor.
            foreach (Math.PolygonMesh arrPolygonMesh in item.MeshList)
            {
                polygonMesh = (Entities.General.PolygonMesh)this.CreateEntity(
                    typeof(Entities.General.PolygonMesh));
                polygonMesh.SetShape(arrPolygonMesh);
                #region 配置点

                polygonMesh.SetViewportName(null);

                #endregion 配置点

                // Colors come from the item rather than from each mesh, so all meshes of one item
                // look alike.
                polygonMesh.PenColor = this.GetDrawColor(item);
                polygonMesh.CGColor = this.GetCGColor(item);

                polygonMesh.PenWidth = (short)0;
                polygonMesh.PenPattern = (short)0;

                polygonMesh.Paint = GetPaintFlag(ifcEntity);

                bool isUseHolizontalMaterial = false;
                var layerCategory = this.GetCreateLayerCategory(
                    ifcEntity, Drawing.Layer.LayerCategory.Unknown,
                    ref isUseHolizontalMaterial);
                byte isUseLayerValue
                    = layerCategory == Drawing.Layer.LayerCategory.Unknown
                    ? (byte)1 : (byte)0;

                // False is passed as the third GetIfcLayerID argument here, whereas the engine
                // mesh path passes true.
                polygonMesh.LayerID = this.GetIfcLayerID(
                    ifcEntity, item, false, layerCategory,
                    isUseLayerValue != 0, isUseHolizontalMaterial);

                polygonMesh.BaseFloor = item.BaseFloorName;

                entityList.Add(polygonMesh);
            }

            GC.KeepAlive(this);
            return entityList;
        }

        /// <summary>
        /// スイープ情報を元に形状を作成
        /// </summary>
        /// <param name="ifcEntity">IfcEntity</param>
        /// <param name="item">IfcShapeItem</param>
        /// <returns>Entity</returns>
        private Entities.Entity CreateSweepEntity(
            IfcEntity ifcEntity, IfcShapeItem item)
        {
            // Only sweep items are handled; any other shape type gives null.
            if (item.ShapeType != IfcShapeItem.ShapeTypes.Sweep)
            {
                return null;
            }

            Entities.Entity entity;

            // SweepType picks the section: rectangles become cube forms, circles cylinder forms,
            // and any other type a polyface solid or a hand-built mesh.
            switch (item.SweepType)
            {
                case IfcShapeItem.SweepTypes.Rectangle:
                    #region 角形状
                    // A sweep direction parallel to the normal means a straight extrusion, for
                    // which a plain Cube suffices; otherwise the slanted CubeLean with offsets is
                    // built.
                    if (item.SweepVector.IsParallel(item.Normal))
                    {
                        //直立
                        Entities.General.Cube cube =
                            (Entities.General.Cube)this.CreateEntity(
                                typeof(Entities.General.Cube));

                        cube.BasePoint = item.BasePoint;
                        cube.Normal = item.Normal;
                        cube.Vector = item.Vector;
                        #region 配置点

                        cube.SetViewportName(null);

                        #endregion 配置点

                        cube.PenColor = this.GetDrawColor(item);
                        cube.CGColor = this.GetCGColor(item);

                        cube.PenWidth = (short)0;
                        cube.PenPattern = (short)0;

                        cube.Paint = GetPaintFlag(ifcEntity);

                        bool isUseHolizontalMaterial = false;
                        var layerCategory = this.GetCreateLayerCategory(
                            ifcEntity, Drawing.Layer.LayerCategory.Unknown,
                            ref isUseHolizontalMaterial);
                        byte isUseLayerValue
                            = layerCategory == Drawing.Layer.LayerCategory.Unknown
                            ? (byte)1 : (byte)0;

                        // The upright cube is the only sweep shape here that passes true as the
                        // third GetIfcLayerID argument.
                        cube.LayerID = this.GetIfcLayerID(
                            ifcEntity, item, true, layerCategory,
                            isUseLayerValue != 0, isUseHolizontalMaterial);

                        cube.BaseFloor = item.BaseFloorName;

                        // Width and Height give the rectangular section and SweepDepth the
                        // extrusion length.
                        cube.Width = item.Width;
                        cube.Height = item.Height;
                        cube.Depth = item.SweepDepth;

                        entity = cube;
                    }
                    else
                    {
                        //斜め
                        Entities.General.CubeLean cubelean =
                            (Entities.General.CubeLean)this.CreateEntity(
                                typeof(Entities.General.CubeLean));

                        // Placement, colors, paint, layer and floor are set as for the upright
                        // cube; only the sizes and offsets below differ.
                        cubelean.BasePoint = item.BasePoint;
                        cubelean.Normal = item.Normal;
                        cubelean.Vector = item.Vector;
                        #region 配置点

                        cubelean.SetViewportName(null);

                        #endregion 配置点

                        cubelean.PenColor = this.GetDrawColor(item);
                        cubelean.CGColor = this.GetCGColor(item);

                        cubelean.PenWidth = (short)0;
                        cubelean.PenPattern = (short)0;

                        cubelean.Paint = GetPaintFlag(ifcEntity);

                        bool isUseHolizontalMaterial = false;
                        var layerCategory = this.GetCreateLayerCategory(
                            ifcEntity, Drawing.Layer.LayerCategory.Unknown,
                            ref isUseHolizontalMaterial);
                        byte isUseLayerValue
                            = layerCategory == Drawing.Layer.LayerCategory.Unknown
                            ? (byte)1 : (byte)0;

                        cubelean.LayerID = this.GetIfcLayerID(
                            ifcEntity, item, false, layerCategory,
                            isUseLayerValue != 0, isUseHolizontalMaterial);

                        cubelean.BaseFloor = item.BaseFloorName;

                        // Upper and lower sections get the same sizes, so the slanted solid keeps
                        // one profile along its length.
                        cubelean.WidthOfUpper = item.Width;
                        cubelean.WidthOfLower = item.Width;
                        cubelean.HeightOfUpper = item.Height;
                        cubelean.HeightOfLower = item.Height;

                        // The sweep vector is multiplied by a matrix built from Normal and Vector,
                        // giving its components relative to the item's placement.
                        var matrix = Matrix.ToPlane(item.Normal, item.Vector);
                        Point vec = item.SweepVector * matrix;
                        // Each transformed component is scaled by SweepDepth; a transformed vector
                        // of (0.6, 0, 0.8) and a SweepDepth of 1000 give X offset 600, Y offset 0
                        // and Depth 800, not 1000.
                        cubelean.OffsetOfXVector = item.SweepDepth * vec.X;
                        cubelean.OffsetOfYVector = item.SweepDepth * vec.Y;
                        cubelean.Depth = item.SweepDepth * vec.Z;

                        entity = cubelean;
                    }
                    #endregion 角形状

                    break;

                case IfcShapeItem.SweepTypes.Circle:
                    #region 円筒形状

                    // Same parallel test as for rectangles: upright gives Cylinder, slanted gives
                    // CylinderLean.
                    if (item.SweepVector.IsParallel(item.Normal))
                    {
                        //直立
                        Entities.General.Cylinder cylinder =
                            (Entities.General.Cylinder)this.CreateEntity(
                                typeof(Entities.General.Cylinder));
                        cylinder.BasePoint = item.BasePoint;
                        cylinder.Normal = item.Normal;
                        cylinder.Vector = item.Vector;
                        #region 配置点

                        cylinder.SetViewportName(null);

                        #endregion 配置点

                        cylinder.PenColor = this.GetDrawColor(item);
                        cylinder.CGColor = this.GetCGColor(item);

                        cylinder.PenWidth = (short)0;
                        cylinder.PenPattern = (short)0;

                        cylinder.Paint = GetPaintFlag(ifcEntity);

                        bool isUseHolizontalMaterial = false;
                        var layerCategory = this.GetCreateLayerCategory(
                            ifcEntity, Drawing.Layer.LayerCategory.Unknown,
                            ref isUseHolizontalMaterial);
                        byte isUseLayerValue
                            = layerCategory == Drawing.Layer.LayerCategory.Unknown
                            ? (byte)1 : (byte)0;

                        cylinder.LayerID = this.GetIfcLayerID(
                            ifcEntity, item, false, layerCategory,
                            isUseLayerValue != 0, isUseHolizontalMaterial);

                        cylinder.BaseFloor = item.BaseFloorName;

                        // Radius sets the circular section and SweepDepth the straight extrusion
                        // length.
                        cylinder.Radius = item.Radius;
                        cylinder.Depth = item.SweepDepth;

                        entity = cylinder;
                    }
                    else
                    {
                        //斜め
                        Entities.General.CylinderLean cylinderlean =
                            (Entities.General.CylinderLean)this.CreateEntity(
                                typeof(Entities.General.CylinderLean));

                        cylinderlean.BasePoint = item.BasePoint;
                        cylinderlean.Normal = item.Normal;
                        cylinderlean.Vector = item.Vector;
                        #region 配置点

                        cylinderlean.SetViewportName(null);

                        #endregion 配置点

                        cylinderlean.PenColor = this.GetDrawColor(item);
                        cylinderlean.CGColor = this.GetCGColor(item);

                        cylinderlean.PenWidth = (short)0;
                        cylinderlean.PenPattern = (short)0;

                        cylinderlean.Paint = GetPaintFlag(ifcEntity);

                        bool isUseHolizontalMaterial = false;
                        var layerCategory = this.GetCreateLayerCategory(
                            ifcEntity, Drawing.Layer.LayerCategory.Unknown,
                            ref isUseHolizontalMaterial);
                        byte isUseLayerValue
                            = layerCategory == Drawing.Layer.LayerCategory.Unknown
                            ? (byte)1 : (byte)0;

                        cylinderlean.LayerID = this.GetIfcLayerID(
                            ifcEntity, item, false, layerCategory,
                            isUseLayerValue != 0, isUseHolizontalMaterial);

                        cylinderlean.BaseFloor = item.BaseFloorName;

                        // Both radii are equal, so the slanted cylinder keeps one circular section
                        // along its length.
                        cylinderlean.RadiusOfLower = item.Radius;
                        cylinderlean.RadiusOfUpper = item.Radius;

                        // Offsets and depth are derived as for CubeLean: the transformed sweep
                        // vector scaled by SweepDepth.
                        var matrix = Matrix.ToPlane(item.Normal, item.Vector);
                        Point vec = item.SweepVector * matrix;
                        cylinderlean.OffsetOfXVector = item.SweepDepth * vec.X;
                        cylinderlean.OffsetOfYVector = item.SweepDepth * vec.Y;
                        cylinderlean.Depth = item.SweepDepth * vec.Z;

                        entity = cylinderlean;
                    }
                    #endregion 円筒形状
                    break;

                default:
                    #region 不定形
                    // Free-form profiles: upright sweeps become a polyface solid with openings,
                    // slanted ones a polygon mesh built by hand from LinesTop and LinesBottom.
                    if (item.SweepVector.IsParallel(item.Normal))
                    {
                        #region ポリゴン稜線情報が多い場合はポリフェイスサーフェイスを作らない
                        // More than 10 inner lines makes the whole item return null, so no entity
                        // at all is created for it.
                        if (item.InnerLines.Count > 10)
                        {
                            return null;
                        }
                        #endregion ポリゴン稜線情報が多い場合はポリフェイスサーフェイスを作らない

                        // The polyface takes its outline from LinesBottom, placed by BasePoint,
                        // Normal and Vector.
                        Polyface polyface = new Polyface();
                        polyface.Point = item.BasePoint;
                        polyface.Normal = item.Normal;
                        polyface.Vector = item.Vector;
                        polyface.SetPoints(item.LinesBottom);

                        //開口
                        if (item.InnerLines.Count >= 1)
                        {
                            // Each inner line becomes opening points in the polyface's own
                            // coordinates, and all openings are cut with one Opening call; none is
                            // cut when InnerLines is empty.
                            Point2DArrayArray borders =
                                new Point2DArrayArray();
                            foreach (PointArray points in item.InnerLines)
                            {
                                borders.Add(polyface.CreateOpeningPoints(points));
                            }
                            polyface.Opening(borders);
                        }

                        //量が多いとき保留
                        if (polyface.Vertexs.Count > 1000)
                        {
                            // Over 1000 vertices after the openings are cut, no entity is created
                            // and the method returns null.
                            entity = null;
                        }
                        else
                        {
                            Entities.General.PolyfaceSolid polyfaceSolid =
                                (Entities.General.PolyfaceSolid)this.CreateEntity(
                                    typeof(Entities.General.PolyfaceSolid));

                            polyfaceSolid.Polyface = polyface;

                            Plane plane = new Plane();
                            plane.Point = item.BasePoint;
                            // Normal is read from the solid after its Polyface is assigned, and
                            // the same plane through BasePoint is given as both the lower and the
                            // upper plane.
                            Point normal = polyfaceSolid.Normal;
                            plane.Normal = normal;
                            polyfaceSolid.PlaneOfLower = plane;
                            polyfaceSolid.PlaneOfUpper = plane;
                            polyfaceSolid.BasePoint = item.BasePoint;
                            polyfaceSolid.Depth = item.SweepDepth;
                            #region 配置点

                            polyfaceSolid.SetViewportName(null);

                            #endregion 配置点

                            polyfaceSolid.PenColor = this.GetDrawColor(item);
                            polyfaceSolid.CGColor = this.GetCGColor(item);

                            polyfaceSolid.PenWidth = (short)0;
                            polyfaceSolid.PenPattern = (short)0;

                            polyfaceSolid.Paint = GetPaintFlag(ifcEntity);

                            bool isUseHolizontalMaterial = false;
                            var layerCategory = this.GetCreateLayerCategory(
                                ifcEntity, Drawing.Layer.LayerCategory.Unknown,
                                ref isUseHolizontalMaterial);
                            byte isUseLayerValue
                                = layerCategory == Drawing.Layer.LayerCategory.Unknown
                                ? (byte)1 : (byte)0;

                            polyfaceSolid.LayerID = this.GetIfcLayerID(
                                ifcEntity, item, false, layerCategory,
                                isUseLayerValue != 0, isUseHolizontalMaterial);

                            polyfaceSolid.BaseFloor = item.BaseFloorName;

                            // Of the sweep entities here, only this polyface solid sets
                            // HideRidgeline; the others keep what CreateEntity gave them.
                            polyfaceSolid.HideRidgeline = true;

                            entity = polyfaceSolid;
                        }

                    }
                    else
                    {
                        // A slanted free-form sweep becomes a polygon mesh entity; of the
                        // placement, only BasePoint is set, and the faces are built below from the
                        // two outlines.
                        Entities.General.PolygonMesh polyfaceSolid =
                            (Entities.General.PolygonMesh)this.CreateEntity(
                                typeof(Entities.General.PolygonMesh));

                        // dmPolygonMesh gathers every face made below and then becomes the
                        // entity's shape.
                        PolygonMesh dmPolygonMesh = new PolygonMesh();
                        polyfaceSolid.BasePoint = item.BasePoint;
                        #region 配置点

                        polyfaceSolid.SetViewportName(null);

                        #endregion 配置点

                        polyfaceSolid.PenColor = this.GetDrawColor(item);
                        polyfaceSolid.CGColor = this.GetCGColor(item);

                        polyfaceSolid.PenWidth = (short)0;
                        polyfaceSolid.PenPattern = (short)0;

                        polyfaceSolid.Paint = GetPaintFlag(ifcEntity);

                        bool isUseHolizontalMaterial = false;
                        var layerCategory = this.GetCreateLayerCategory(
                            ifcEntity, Drawing.Layer.LayerCategory.Unknown,
                            ref isUseHolizontalMaterial);
                        byte isUseLayerValue
                            = layerCategory == Drawing.Layer.LayerCategory.Unknown
                            ? (byte)1 : (byte)0;

                        polyfaceSolid.LayerID = this.GetIfcLayerID(
                            ifcEntity, item, false, layerCategory,
                            isUseLayerValue != 0, isUseHolizontalMaterial);

                        polyfaceSolid.BaseFloor = item.BaseFloorName;

                        PolygonMeshList polygonMeshList = new PolygonMeshList();

                        // All faces are added between BeginCreate and EndCreate, and the list is
                        // read only after EndCreate.
                        polygonMeshList.BeginCreate();
                        for (int i = 0; i < item.LinesTop.Count; ++i)
                        {
                            // j is the next index with wraparound: with 4 points, i = 3 gives j =
                            // 0, which closes the ring of side faces between the last and first
                            // points.
                            int j = i + 1 == item.LinesTop.Count ? 0 : i + 1;
                            // Each side face is the quad bottom[i], bottom[j], top[j], top[i];
                            // LinesBottom needs at least as many points as LinesTop, or indexing
                            // fails.
                            Point point1 = item.LinesBottom[i];
                            Point point2 = item.LinesBottom[j];
                            Point point3 = item.LinesTop[j];
                            Point point4 = item.LinesTop[i];

                            PointF dmPoint4 = (PointF)point4;
                            PointF dmPoint3 = (PointF)point3;
                            PointF dmPoint2 = (PointF)point2;
                            PointF dmPoint1 = (PointF)point1;

                            // new uint() is 0, so every side face is stored under color key 0.
                            polygonMeshList.AddFace(new uint(), dmPoint1, dmPoint2, dmPoint3, dmPoint4);
                        }
                        // The top and bottom outlines are appended to the same list, with false
                        // for the top and true for the bottom.
                        IfcEntity.AppendMeshListPoints(polygonMeshList, item.LinesTop, false);
                        IfcEntity.AppendMeshListPoints(polygonMeshList, item.LinesBottom, true);
                        polygonMeshList.EndCreate();

                        // The meshes of the list are copied in order into one PolygonMesh so the
                        // entity gets a single shape.
                        foreach (PolygonMesh polygonMesh in polygonMeshList)
                        {
                            dmPolygonMesh.Add(polygonMesh);
                        }

                        dmPolygonMesh.SetEdgeFlag(45);
                        polyfaceSolid.SetShape(dmPolygonMesh);

                        entity = polyfaceSolid;
                    }
                    #endregion 不定形

                    break;
            }

            GC.KeepAlive(this);
            // entity is null here when the polyface exceeded 1000 vertices; every other branch has
            // set an entity.
            return entity;
        }
    }
    #endregion Import クラス
}
