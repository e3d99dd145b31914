/*
 * Provides the shared groundwork that entity subclasses build on when they draw, shade, export and
 * show grip trackers. Search panel flags, the import type and pipe module values are read and
 * written here; each setter calls Backup() only when the new value differs from the current one,
 * and only before the change is made. CreateBasicDrawEntity and CreateBasicShadingEntity each
 * decide from layer, entity type opacity and viewport bar settings whether anything is produced,
 * returning null when not. The tracker builders pack the layout, viewport, point and other values
 * into a pipe-separated "TrackerInfo|..." argument bound to a named command, so field order must
 * stay in step with the command that reads it.
 */
using System;
using System.Runtime.InteropServices;
using System.Xml.XPath;
using ValleLia.Databases;
using ValleLia.Drawing;
using ValleLia.Math;
using ValleLia.Primitives;
using ValleLia.Shading;
using ValleLia.Tools;
using ValleLia.Forms;
using static ValleLia.Application;
using Point = ValleLia.Math.Point;
using PointF = System.Drawing.PointF;
using ShadingSettings = ValleLia.Tools.ShadingSettings;

namespace ValleLia.Entities
{
    /// <summary>
    ///  エンティティクラスです。
    /// </summary>
    public abstract partial class Entity : DbEntity
    {
        #region プロパティ定義

        /// <summary>
        /// 確定を、検索パネルで設定する
        /// </summary>
        public bool SearchPanelBeamComfirmed
        {
            get
            {
                // Reading never allocates the condition info; an entity without it simply reports
                // false.
                return searchPanelConditionInfo == null ? false : searchPanelConditionInfo.BeamComfirmed;
            }
            set
            {
                // The comparison goes through the getter, so assigning false to an entity that has
                // no condition info is a no-op: nothing is allocated and Backup() is not called.
                if (SearchPanelBeamComfirmed != value)
                {
                    // Backup() runs before the condition info is created or changed, so it always
                    // sees the value as it was before this assignment.
                    Backup();

                    // The condition info is created lazily, the first time a value that differs
                    // from the default false is stored.
                    if (searchPanelConditionInfo == null)
                        searchPanelConditionInfo = new SearchPanelConditionInfo();

                    searchPanelConditionInfo.BeamComfirmed = value;
                }
            }
        }
        public ImportFileTypes ImportFileType
        {
            get { return importFileType; }
            set
            {
                // Backup() is called only for a real change; assigning the current import type
                // does nothing.
                if (importFileType != value)
                {
                    Backup();
                    importFileType = value;
                }
            }
        }

        /// <summary>
        /// IFC、CEQ からインポートされたエンティティでなければ、真
        /// </summary>
        public virtual bool RebroGenuine
            {
            get
            {
                // Only the three listed import types give false. Any other value, including a type
                // this check does not name, counts as genuine; for example FactIFC gives false and
                // any unlisted type gives true.
                if (ImportFileType != ImportFileTypes.FactIFC && ImportFileType != ImportFileTypes.CEQ
                    && ImportFileType != ImportFileTypes.OldFactIFCorCEQ)
                    return true;
                else
                    return false;
            }
        }


        public virtual string WallMaterialName
        {
            // The base implementation reports an empty material name and ignores assignments;
            // overriding types replace both.
            get { return string.Empty; }
            set
            {
            }
        }

        public virtual string FloorMaterialName
        {
            // Like WallMaterialName, the base version returns an empty string and discards any
            // value that is set.
            get { return string.Empty; }
            set
            {
            }
        }

        public virtual FireProofStructure FireProof
        {
            get
            {
                // The base version always reports FireProofStructure.None, and its setter stores
                // nothing.
                return FireProofStructure.None;
            }
            set
            {
            }
        }

      
        #region 各ユーザーコード

        /// <summary>
        /// Each flag is stored in the condition info under the pair of the caller's key and a
        /// second EntityKey built from this entity's ExternalID and ID. The same key therefore
        /// holds a separate value for each entity identity.
        /// </summary>
        public bool this[EntityKey key]
        {
            get
            {
                if (searchPanelConditionInfo != null)
                    return searchPanelConditionInfo[key, new EntityKey(ExternalID, ID)];
                else
                    return false;
            }
            set
            {
                // As with SearchPanelBeamComfirmed, reading through the getter means that setting
                // false when no info exists allocates nothing and skips Backup().
                if (this[key] != value)
                {
                    Backup();

                    if (searchPanelConditionInfo == null)
                        searchPanelConditionInfo = new SearchPanelConditionInfo();

                    searchPanelConditionInfo[key, new EntityKey(ExternalID, ID)] = value;
                }
            }
        }

        /// <summary>
        /// Method forms of the indexer; both forward to this[key] with no extra logic, so they
        /// share its lazy creation and Backup() behaviour.
        /// </summary>
        public bool get_SearchPanelFirePenetrationComfirmed(EntityKey key) => this[key];

        public void set_SearchPanelFirePenetrationComfirmed(EntityKey key, bool value) => this[key] = value;

        #endregion

        #region モデルユーザーコード

        public string ModuleModelName
        {
            get
            {
                // When this entity carries its own module data, only pipe module data yields a
                // name; any other data type falls through to the empty string without consulting a
                // base entity.
                if (moduleData != null)
                {
                    if (moduleData.DataType == ModuleData.DataTypes.Pipe)
                        return (moduleData as PipeModuleData).Name;
                }
                else
                {
                    // Without module data, the lookup recurses through the module base entity. The
                    // chain continues until an entity with module data or one with no base entity
                    // is reached.
                    Entity baseEntity = GetModuleBaseEntity() as Entity;

                    if (baseEntity != null)
                        return baseEntity.ModuleModelName;
                }

                return "";
            }
        }

        public string ModuleModelNumber
        {
            get
            {
                // Resolved exactly like ModuleModelName: pipe data gives its Number, other data
                // types give "", and an entity without data defers to its module base entity.
                if (moduleData != null)
                {
                   
                    if (moduleData.DataType == ModuleData.DataTypes.Pipe)
                        return (moduleData as PipeModuleData).Number;
                }
                else
                {
                    Entity baseEntity = GetModuleBaseEntity() as Entity;

                    if (baseEntity != null)
                        return baseEntity.ModuleModelNumber;
                }

                return "";
            }
        }

        public bool ModuleNonAggregate
        {
            get
            {
                // Without module data or a base entity the answer is false; non-pipe module data
                // also gives false.
                if (moduleData != null)
                {

                    if (moduleData.DataType == ModuleData.DataTypes.Pipe)
                        return (moduleData as PipeModuleData).NonAggregate;
                }
                else
                {
                    Entity baseEntity = GetModuleBaseEntity() as Entity;

                    if (baseEntity != null)
                        return baseEntity.ModuleNonAggregate;
                }

                return false;
            }
            set
            {
                if (moduleData != null)
                {

                    if (moduleData.DataType == ModuleData.DataTypes.Pipe)
                    {
                        PipeModuleData pipeModuleData = moduleData as PipeModuleData;
                        // Backup() is called on the entity that actually owns the pipe data, and
                        // only when the flag changes.
                        if (pipeModuleData.NonAggregate != value)
                        {
                            Backup();
                            pipeModuleData.NonAggregate = value;
                        }
                    }
                }
                else
                {
                    // The setter forwards to the module base entity, so setting the flag on an
                    // entity without its own data changes, and backs up, the base entity instead.
                    // With no base entity the value is silently dropped.
                    Entity baseEntity = GetModuleBaseEntity() as Entity;

                    if (baseEntity != null)
                        baseEntity.ModuleNonAggregate = value;
                }
            }
        }


      

        #endregion
        #endregion



        /// <summary>
        /// 現在の表示対象を取得します
        /// DrawingMode によって、viewport、layoutを返します。
        /// </summary>
        /// <returns></returns>
        private IDrawingSurface GetCurrentDrawingSurface()
        {
            // Entities with a non-zero ExternalID come from an external database, so the mode and
            // the surfaces are read from the parent database. In model mode the current viewport
            // is preferred; in any other mode, or when no viewport is current, the current layout
            // is returned.
            IDrawingSurface drawingSurface = null;
            if (ExternalID != 0)
            {
                if (Database.ParentDatabase.DrawingMode == DrawingMode.Model)
                    drawingSurface = Database.ParentDatabase.CurrentViewport;

                if (drawingSurface == null)
                    drawingSurface = Database.ParentDatabase.CurrentLayout;
            }
            else
            {
                // Local entities take the mode from their own database and use the unqualified
                // CurrentViewport and CurrentLayout instead of the parent database's.
                if (Database.DrawingMode == DrawingMode.Model)
                    drawingSurface = CurrentViewport;

                if (drawingSurface == null)
                    drawingSurface = CurrentLayout;
            }

            return drawingSurface;
            
        }

        /// <summary>
        /// Returns a single opacity for a layer group, judged only from layers that hold at least
        /// one shading entity. 100 means no map or no such layer, -1 means the layers differ, and
        /// -2 means they differ and at least one of them is 0. Examples: 50,50 gives 50; 50,80
        /// gives -1; 50,0 gives -2; 50,80,0 gives -1 and then -2.
        /// </summary>
        private short GetLayerGroupOpacity(string groupName)
        {
            Opacities opacityMap;

            // External entities use the opacity set stored for their ExternalID in the parent
            // database; a missing set makes the whole group report 100.
            if (ExternalID != 0)
                opacityMap = Database.ParentDatabase.ExternalLayerOpacities.FindOpacities(ExternalID);
            else
                opacityMap = Database.LayerOpacities;

            if (opacityMap == null)
                return 100;

            // A null or empty group name is replaced by the default group name, so ungrouped
            // layers are matched against that label.
            if (String.IsNullOrEmpty(groupName))
                groupName = "グループ未設定";

            bool first;
            UInt32Counter layerCounter;
            short groupOpacity;

            // Counting walks every entity in the database on each call, so the cost grows with the
            // entity count.
            layerCounter = this.GetShadingEntityCountEveryLayer();
            groupOpacity = 100;
            first = true;

            //ここではフィルタしない
            foreach (Layer layer in Database.Layers.LayerCollection)
            {
                if (layer.GroupName == groupName)
                {
                    // Layers without shading entities are skipped, so an empty layer with a
                    // different opacity cannot make the group mixed.
                    if (layerCounter.GetCount(layer.ID) > 0)
                    {
                        if (first == true)
                        {
                            groupOpacity = (short)opacityMap[layer.ID];
                            first = false;
                        }
                        else
                        {
                            // Once the group is marked mixed (-1), further differences change
                            // nothing; only a layer at 0 can still raise it to -2. Reaching -2
                            // stops the loop at once.
                            if (groupOpacity < 0)
                            {
                                if (opacityMap[layer.ID] == 0)
                                {
                                    groupOpacity = -2;
                                    break;
                                }
                            }
                            else
                            {

                                if ((short)opacityMap[layer.ID] != groupOpacity)
                                {
                                    // A difference involving 0 on either side, such as 0 against
                                    // 50, gives -2 immediately, while 30 against 50 only gives -1
                                    // and the scan continues.
                                    if (opacityMap[layer.ID] == 0 || groupOpacity == 0)
                                    {
                                        groupOpacity = -2;
                                        break;
                                    }
                                    else
                                        groupOpacity = -1;

                                }
                            }
                        }
                    }
                }
            }

            return groupOpacity;
        }

        #region ワークに関する処理

        /// <summary>
        ///  シェーディング対象のエンティティをレイヤ単位にカウント取得します
        /// </summary>
        /// <returns></returns>
        private UInt32Counter GetShadingEntityCountEveryLayer()
        {

            // Counts, per LayerID, the entities that report IsShading for the shading document's
            // viewport. When no shading document exists, the viewport stays null and IsShading is
            // asked with null.
            UInt32Counter layerCounter = new UInt32Counter();
            Viewport viewport = null;

            if (Database.ShadingDocument != null)
            {
                uint id = Database.ShadingDocument.ViewportID;
                viewport = Database.Viewports[id];
            }

            // Every entity in this entity's database is visited, not only those on the current
            // layer.
            foreach (Entity entity in this.Database.get_Entities(typeof(Entity)))
            {
                
                if (entity.IsShading(viewport))
                {
                    layerCounter.Increment(entity.LayerID);
                }
            }

            return layerCounter;
        }

        private string GetEntityTreePanelSelectClassification()
        {
            // External entities ask the parent database's document, so the selection in the entity
            // tree is read from the host document.
            Database database = Database;

            if (ExternalID != 0)
                database = Database.ParentDatabase;

            return database.Document.GetEntityTreeSelectedKindName();
        }

        /// <summary>
        /// ドロー情報を取得します。
        /// ・ドローアイテムには、レイヤー、線色、太さ・線種情報を同時に持っている
        /// </summary>
        protected DrawEntity CreateBasicDrawEntity(IDrawingSurface drawingSurface)
        {
            // Returns null in three cases: the viewport bar's type opacity is 0; a viewport bar in
            // shading mode has an opacity other than 100 while the alpha mode is DoNotDraw; or no
            // draw layer is found for this entity's layer on the surface. Callers must handle
            // null.
            DrawEntity drawEntity;

            Viewport viewport = drawingSurface as Viewport;

            // The viewport bar rules apply only when the surface is a Viewport flagged as a
            // viewport bar; other surfaces skip straight to layer lookup.
            if (viewport != null && viewport.IsViewportBar)
            {
                short opacity = Application.EntityTypeOpacitySetting.get_Opacity(this.TargetEntityType);

                if (opacity == 0)
                    return null;

                if (Database.IsShadingModeOfViewportBar(drawingSurface))
                {
                    // Example: a type opacity of 100 is drawn normally, while 60 with
                    // AlphaModes.DoNotDraw suppresses the entity entirely.
                    if (opacity != 100 &&
                        Application.StaticSettings.AlphaModeOfViewportBar == ShadingSettings.AlphaModes.DoNotDraw)
                        return null;
                }
            }

            DrawLayer drawLayer;

            // An ID of 0 uses the default draw layer and bypasses the per-surface lookup, so it
            // can never return null at this step.
            if (ID == 0)
                drawLayer = DrawLayers.DefaultDrawLayer;
            else
            {
                uint layerID = this.layerID;

                drawLayer = Database.GetDrawLayer(layerID, drawingSurface);

                if (drawLayer == null)
                    return null;
            }

            drawEntity = new DrawEntity();
            drawEntity.ID = ID;
            drawEntity.Entity = this;
            drawEntity.DrawLayer = drawLayer;
            drawEntity.FrontDraw = FrontDraw;
            drawEntity.BehindExternal = this.BehindExternal;
            // NotSearch is set only when the viewport bar is in shading mode and this entity also
            // asks to be skipped for that mode.
            drawEntity.NotSearch = (Database.IsShadingModeOfViewportBar(drawingSurface) && this.NotSearchForShadingOfViewportBar);
            // A non-viewport surface is passed as null here.
            drawEntity.MarginClip = this.IsMarginClip(drawingSurface as Viewport);

            if (drawingSurface.Type == DrawingSurfaceType.Viewport)
            {
                Viewport viewportWork = drawingSurface as Viewport;

                // TemporaryColor needs both checks on the same viewport: clip-hidden entities are
                // shown, and this entity is clip-hidden.
                if (this.IsShowClipHide(viewportWork) && this.IsClipHide(viewportWork))
                {
                    drawEntity.TemporaryColor = true;
                }
            }

            // Hidden line items are added only outside check mode and when clip-hidden entities
            // are not being shown; in every other path FinishedHiddenLine is explicitly false.
            if (CheckMode == false && Application.StaticSettings.ShowClipHideEntity == false)
            {
                HiddenLines hiddenLines = FindHiddenLines(drawingSurface);
                if (hiddenLines != null)
                {
                    hiddenLines.AddDrawItemsToDrawEntity(drawEntity, drawingSurface);
                    drawEntity.FinishedHiddenLine = true;
                }
                else
                    drawEntity.FinishedHiddenLine = false;
            }
            else
                drawEntity.FinishedHiddenLine = false;


            // The debug-only extras below add drawing aids and never change whether a DrawEntity
            // is returned.
            if (Application.Debug)
            {
                //バウンディングボックス表示
                if (Application.get_Debug("BoundingBox") == true)
                {
                    // The bounding box is moved into surface coordinates by applying the surface
                    // matrix first and the scale second, the same order used for the labels below.
                    Box box = this.GetBoundingBox();
                    if (box.IsEmpty() == false)
                    {
                        Matrix transformMatrix = drawingSurface.TransformMatrix;
                        box *= transformMatrix;
                        box *= drawingSurface.TransformScale;
                        GdiItem result = new GdiItem();
                        result.PenColor = 1;
                        result.PenWidth = 1;
                        result.PenPattern = 2;
                        // Twelve segments form the wireframe: edges i to i+4 for i from 0 to 3,
                        // then the loops 0-1-2-3-0 and 4-5-6-7-4. Skipped entirely when the box is
                        // empty.
                        Point end1 = box.get_Edge(4);
                        Point start1 = box.get_Edge(0);
                        result.AddLine(start1, end1);
                        Point end2 = box.get_Edge(5);
                        Point start2 = box.get_Edge(1);
                        result.AddLine(start2, end2);
                        Point end3 = box.get_Edge(6);
                        Point start3 = box.get_Edge(2);
                        result.AddLine(start3, end3);
                        Point end4 = box.get_Edge(7);
                        Point start4 = box.get_Edge(3);
                        result.AddLine(start4, end4);
                        Point end5 = box.get_Edge(1);
                        Point start5 = box.get_Edge(0);
                        result.AddLine(start5, end5);
                        Point end6 = box.get_Edge(2);
                        Point start6 = box.get_Edge(1);
                        result.AddLine(start6, end6);
                        Point end7 = box.get_Edge(3);
                        Point start7 = box.get_Edge(2);
                        result.AddLine(start7, end7);
                        Point end8 = box.get_Edge(0);
                        Point start8 = box.get_Edge(3);
                        result.AddLine(start8, end8);
                        Point end9 = box.get_Edge(5);
                        Point start9 = box.get_Edge(4);
                        result.AddLine(start9, end9);
                        Point end10 = box.get_Edge(6);
                        Point start10 = box.get_Edge(5);
                        result.AddLine(start10, end10);
                        Point end11 = box.get_Edge(7);
                        Point start11 = box.get_Edge(6);
                        result.AddLine(start11, end11);
                        Point end12 = box.get_Edge(4);
                        Point start12 = box.get_Edge(7);
                        result.AddLine(start12, end12);
                        drawEntity.AddGdiItem(result);
                    }
                }
                //管の要素番号を図面に表示することで、わかりやすくする
                if (Application.get_Debug("要素IDを図面に表示") == true)
                {
                    // The full runtime type name is compared as a string, so only that exact class
                    // is excluded, not types derived from it.
                    string type = GetType().ToString();

                    EntityInfo linesInfo = Application.EntityInfos[this.EntityType];

                    if (linesInfo != null)
                    {
                        // Labels are added only for entity types registered as pipe, duct or
                        // electric; a missing EntityInfo adds nothing.
                        if (linesInfo.IsPipe || linesInfo.IsDuct || linesInfo.IsElectric)
                        {
                            if (type != "ValleLia.Entities.Facility.SingleLine")
                            {
                                //管が見えないので、図面に要素IDを付加
                                Box box = this.GetBoundingBox();
                                if (box.IsEmpty() == false)
                                {
                                    Matrix transformMatrix = drawingSurface.TransformMatrix;
                                    box *= transformMatrix;
                                    box *= drawingSurface.TransformScale;
                                    TextMarkItem markItem = new TextMarkItem();
                                    System.Drawing.PointF location = box.Center.Cast;
                                    string str = "(";
                                    string str2 = ")";
                                    // The label is the ID wrapped in parentheses, placed at the
                                    // transformed box centre; for example ID 42 shows "(42)".
                                    markItem.Set(location, str + ID + str2);
                                    drawEntity.AddMarkItem(markItem);
                                }
                            }
                        }
                    }
                }
                //GUIDを図面に表示することで、わかりやすくする
                if (Application.get_Debug("GUIDを図面に表示") == true)
                {

                    string type = GetType().ToString();
                    EntityInfo linesInfo = Application.EntityInfos[EntityType];

                    if (linesInfo != null)
                    {
                        if (linesInfo.IsPipe || linesInfo.IsDuct || linesInfo.IsElectric)
                        {
                            // The GUID label follows the ID label's rules but also requires
                            // EnableGUID, and is drawn as "(GUID)" at the same centre point, so
                            // both labels overlap when both options are on.
                            if (type != "ValleLia.Entities.Facility.SingleLine" &&
                                EnableGUID)
                            {
                                //管が見えないので、図面にGUIDを付加
                                Box box = this.GetBoundingBox();
                                if (box.IsEmpty() == false)
                                {
                                    Matrix transformMatrix = drawingSurface.TransformMatrix;
                                    box *= transformMatrix;
                                    box *= drawingSurface.TransformScale;
                                    TextMarkItem markItem = new TextMarkItem();
                                    System.Drawing.PointF location = box.Center.Cast;
                                    string str = "(";
                                    string str2 = ")";
                                    markItem.Set(location, str + GUID + str2);
                                    drawEntity.AddMarkItem(markItem);
                                }
                            }
                        }
                    }
                }
            }


            return drawEntity;
        }


        #endregion

        #region シェーディングの処理

        protected ShadingEntity CreateBasicShadingEntity(ShadingDocument shadingDocument)
        {
            ShadingEntity shadingEntity;

            // The layer may be null; that only affects CutPlaneFlag and the material choice
            // further down.
            Layer layer = FindLayer(layerID);
            uint defaultColor = this.LayerCGColor;
            short opacity = 100;

            // An entity with ID 0 is always shaded light grey at opacity 100 and is never
            // suppressed.
            if (ID == 0)
            {
                defaultColor = (uint)System.Drawing.Color.LightGray.ToArgb();
            }
            else
            {
                // Outside the viewport bar, opacity comes from the layer and 0 suppresses the
                // entity. Inside it, the entity type opacity applies with the same DoNotDraw rule
                // as the draw path, e.g. 70 with DoNotDraw returns null.
                if (shadingDocument.IsViewportBar == false)
                {
                    uint layerID = this.layerID;
                    opacity = Database.GetLayerOpacity(layerID);

                    if (opacity == 0)
                        return null;
                }
                else
                {
                    opacity = Application.EntityTypeOpacitySetting.get_Opacity(this.TargetEntityType);

                    if (opacity == 0)
                        return null;

                    if (opacity != 100 &&
                        Application.StaticSettings.AlphaModeOfViewportBar == ShadingSettings.AlphaModes.DoNotDraw)
                        return null;
                }
            }

            // The shading panel creates the instance; this method only fills in its fields.
            shadingEntity = shadingDocument.ShadingPanel.CreateShadingEntity();
            shadingEntity.Entity = this;
            shadingEntity.ID = ID;
            // LayerID is copied from the field even for ID 0, although the layer opacity is not
            // consulted in that case.
            shadingEntity.LayerID = layerID;
            shadingEntity.DefaultColor = defaultColor;
            shadingEntity.Opacity = opacity;

            if (layer != null)
            {
                // The cut plane flag is taken only when a layer exists and the document is not a
                // viewport bar; otherwise it is left as created.
                if (shadingDocument.IsViewportBar == false)
                {
                    uint layerID = this.layerID;
                    shadingEntity.CutPlaneFlag = Database.GetShadingCutPlaneFlag(layerID);
                }

                // Only DX layers get the triangle model; every other category, and a missing
                // layer, get the all-type model.
                if (layer.Category == Layer.LayerCategory.DX)
                {
                    shadingEntity.MaterialType = ShadingMaterialTypes.TriangleShadingModel;
                }
                else
                {
                    shadingEntity.MaterialType = ShadingMaterialTypes.AllTypeShadingModel;
                }
            }
            else
            {
                shadingEntity.MaterialType = ShadingMaterialTypes.AllTypeShadingModel;
            }



            return shadingEntity;
        }

        /// <summary>
        /// 穴あけが無効な場合は、穴あけを行わない。
        /// </summary>
        /// <param name="shadingEntity"></param>
        protected void AddDrillToShadingEntity(ShadingEntity shadingEntity, ShadingCreateSettings createSettings)
        {
            // The global perforation switch turns off the whole step, so no drill primitive is
            // queried.
            if (DirectX.EnabledPerforatedEntity == false)
                return;

            Box rangeBox = GetBoundingBox();

            // Only drill primitives that the database returns for this entity's bounding box are
            // asked to add their items, using the same create settings.
            foreach (Primitive primitive in Database.GetDrillPrimitives(rangeBox))
            {
                primitive.AddShadingItemsToShadingEntity(shadingEntity, createSettings);
            }
        }

        #endregion

        #region Primitive に関する処理

        protected ExportPrimitives CreateBasicExportPrimitives(IDrawingSurface drawingSurface)
        {
            // Export is skipped, returning null, when IsEnableExport rejects the surface.
            if (IsEnableExport(drawingSurface) == false)
                return null;

            ExportPrimitives primitives = new ExportPrimitives();

            // Hidden line geometry is brought back from surface to model coordinates: first
            // divided by TransformScale, then rotated by the reverse matrix. This undoes the
            // drawing path's matrix-then-scale order; with a scale of 2 each coordinate is halved
            // before the rotation.
            if (drawingSurface != null && CheckMode == false)
            {
                HiddenLines hiddenLines = FindHiddenLines(drawingSurface);

                if (hiddenLines != null)
                {
                    foreach (Primitive primitive in Primitive.CreatePrimitives(hiddenLines))
                    {
                        primitive.Scale(1.0 / drawingSurface.TransformScale);
                        Matrix transformMatrix = drawingSurface.TransformReverseMatrix;
                        primitive.Rotate(transformMatrix);
                        // Primitives from hidden lines are marked so they are not hidden-line
                        // processed again.
                        primitive.HL_NoneHiddenLine = true;
                        primitives.Add(primitive);
                    }
                    primitives.FinishedHiddenLine = true;
                }
            }
            else
                primitives.FinishedHiddenLine = false;


            // Export model views check paint settings against their base viewport; every other
            // surface is checked directly. NonePaint is the negation of IsLayerPaint.
            if (drawingSurface.Type == DrawingSurfaceType.ExportModelView)
                primitives.NonePaint = !this.Database.IsLayerPaint(this.LayerID, drawingSurface.BaseViewport);
            else
                primitives.NonePaint = !this.Database.IsLayerPaint(this.LayerID, drawingSurface);

            return primitives;
        }

        #endregion

        #region トラッカーに関する処理

        protected Tracker CreateBasicTracker(IDrawingSurface drawingSurface,
            Point point, string cmd, string arg)
        {
            // SetCommand is called only when a command name is given; Viewport is null for any
            // surface that is not a Viewport.
            Tracker tracker = new Tracker();
            tracker.LayoutID = drawingSurface.LayoutID;
            tracker.Viewport = drawingSurface as Viewport;
            tracker.Point = point;
            if (cmd != null)
                tracker.SetCommand(cmd, arg);

            return tracker;
        }

        protected Tracker CreateBasicOnLineTracker(IDrawingSurface drawingSurface,
                                                Point s, Point e, string cmd, string arg)
        {
            // Same as CreateBasicTracker, except that a start and an end point replace the single
            // point.
            TrackerOnLine tracker = new TrackerOnLine();
            tracker.LayoutID = drawingSurface.LayoutID;
            tracker.Viewport = drawingSurface as Viewport;
            tracker.StartPoint = s;
            tracker.EndPoint = e;
            if (cmd != null)
                tracker.SetCommand(cmd, arg);

            return tracker;
        }

        protected Tracker CreateMoveTracker(IDrawingSurface drawingSurface, Point point)
        {
            Tracker tracker;
            // The argument fields are layout ID, viewport ID, point and entity ID, in that order;
            // the point is written using its string form.
            string arg = string.Format("TrackerInfo|{0}|{1}|{2}|{3}",
                drawingSurface.LayoutID,
                drawingSurface.ViewportID, point, ID);

            tracker = CreateBasicTracker(drawingSurface, point, "Cmd.Common.Move", arg);

            if (tracker == null)
                return null;

            tracker.ClientColorNo = SystemColorNo.Item63;
            tracker.CursorName = "Move";
            tracker.Mode = TrackerMode.Point;

            return tracker;
        }

        protected Tracker CreateMoveTextTracker(IDrawingSurface drawingSurface, Point point, [MarshalAs(UnmanagedType.U1)] bool haveLine)
        {
            Tracker tracker;
            // Adds haveLine as a fifth field, written by string.Format as True or False.
            string arg = string.Format("TrackerInfo|{0}|{1}|{2}|{3}|{4}",
                drawingSurface.LayoutID,
                drawingSurface.ViewportID, point, ID, haveLine);

            tracker = CreateBasicTracker(drawingSurface, point, "Cmd.Common.Move", arg);

            if (tracker == null)
                return null;

            tracker.ClientColorNo = SystemColorNo.Item63;
            tracker.CursorName = "Move";
            tracker.Mode = TrackerMode.Point;

            return tracker;
        }
        /// <summary>
        /// 回転角度は、エンティティ固有の値です
        /// </summary>
        /// <param name="drawingSurface"></param>
        /// <param name="point"></param>
        /// <param name="angle"></param>
        /// <returns></returns>
        protected Tracker CreateRotateTracker(IDrawingSurface drawingSurface,
            Point point, double angle)
        {
            // Infinite or NaN angles become 0, so both the argument string and the offset computed
            // below stay finite.
            if (double.IsInfinity(angle) || double.IsNaN(angle))
                angle = 0.0;

            Tracker tracker;
            string arg = string.Format("TrackerInfo|{0}|{1}|{2}|{3}",
                drawingSurface.LayoutID,
                drawingSurface.ViewportID, point, angle);

            tracker = CreateBasicTracker(drawingSurface, point,
                                            "Cmd.Common.Rotate", arg);
            if (tracker == null)
                return null;

            // The text offset is a 24-unit vector along X, rotated by the angle and rounded to
            // whole units. Y is negated for the Height; at angle 0 this gives Width 24 and Height
            // 0.
            Point addPoint = new Point(12.0 * 2.0, 0, 0);
            addPoint.RotateZ(angle);
            addPoint.Round(0);

            tracker.ClientColorNo = SystemColorNo.Item62;
            tracker.Type = TrackerType.Text;
            tracker.CursorName = "Rotate";
            tracker.Mode = TrackerMode.Point;
            tracker.Offset.Width = (int)addPoint.X;
            tracker.Offset.Height = (int)-addPoint.Y;

            return tracker;
        }

        /// <summary>
        ///   vector に指定した軸方向にエンティティを追加／縮小／移動します。
        /// </summary>
        /// <param name="drawingSurface">描画面</param>
        /// <param name="name">エンティティ名</param>
        /// <param name="point">マウスカーソルの位置</param>
        /// <param name="basePoint">選択する基準点</param>
        /// <param name="vector">エンティティ軸</param>
        /// <param name="isCenter">開始は基準点の中央</param>
        /// <returns>トラッカー</returns>
        protected Tracker CreateModifyOnAxisTracker(IDrawingSurface drawingSurface, string name,
            Point point, Point basePoint, Point vector, [MarshalAs(UnmanagedType.U1)] bool isCenter)
        {
            Tracker tracker;

            // No tracker is produced when the axis, once transformed into the surface, is reported
            // as near XY by IsNearXY.
            if ((vector * drawingSurface.TransformMatrix).IsNearXY())
                return null;

            // Field order is name, base point, vector, layout ID, viewport ID, a literal 0, then
            // isCenter. The overload without isCenter omits the last two fields, and the no-menu
            // variant ends with "0|Non".
            string arg = string.Format("TrackerInfo|{0}|{1}|{2}|{3}|{4}|0|{5}", name,
                                                basePoint, vector,
                                                drawingSurface.LayoutID,
                                                drawingSurface.ViewportID, isCenter);

            tracker = CreateBasicTracker(drawingSurface, point,
                                            "Cmd.Common.ModifyOnAxis", arg);
            if (tracker == null)
                return null;

            tracker.ClientColorNo = SystemColorNo.Item64;
            tracker.CursorName = "ModifyOnAxis";
            tracker.Mode = TrackerMode.Length;

            // The tracker's existing tooltip is used as a format string; its {0} receives the
            // display name returned by get_Names(name).
            string toolTipText = tracker.ToolTipText;
            tracker.ToolTipText = string.Format(toolTipText, Application.get_Names(name));

            return tracker;
        }
        protected Tracker CreateModifyOnAxisTracker(IDrawingSurface drawingSurface, string name,
            Point point, Point basePoint, Point vector)
        {
            Tracker tracker;

            if ((vector * drawingSurface.TransformMatrix).IsNearXY())
                return null;

            // Same as the isCenter overload but without the trailing "0|isCenter" fields.
            string arg = string.Format("TrackerInfo|{0}|{1}|{2}|{3}|{4}", name,
                                                basePoint, vector,
                                                drawingSurface.LayoutID,
                                                drawingSurface.ViewportID);

            tracker = CreateBasicTracker(drawingSurface, point,
                                            "Cmd.Common.ModifyOnAxis", arg);
            if (tracker == null)
                return null;

            tracker.ClientColorNo = SystemColorNo.Item64;
            tracker.CursorName = "ModifyOnAxis";
            tracker.Mode = TrackerMode.Length;

            string toolTipText = tracker.ToolTipText;
            tracker.ToolTipText = string.Format(toolTipText, Application.get_Names(name));

            return tracker;
        }

        /// <summary>
        /// トラッカーをワンクリックで確定し、メニューバーは表示されない。
        /// 終了ボタンを表示して、ユーザーが終了するまで、有効となります。
        /// </summary>
        /// <param name="drawingSurface">描画面</param>
        /// <param name="name">エンティティ名</param>
        /// <param name="point">マウスカーソルの位置</param>
        /// <param name="basePoint">選択する基準点</param>
        /// <param name="vector">エンティティ軸</param>
        /// <param name="colorNo">使用するトラッカーのカラー番号</param>
        /// <returns>トラッカー</returns>
        protected Tracker CreateModifyNoMenuOnAxisTracker(IDrawingSurface drawingSurface, string name,
            Point point, Point basePoint, Point vector, SystemColorNo colorNo)
        {
            Tracker tracker;

            if ((vector * drawingSurface.TransformMatrix).IsNearXY())
                return null;

            // Identical to CreateModifyOnAxisTracker except for the trailing "|0|Non" fields and
            // the caller-supplied colour.
            string arg = string.Format("TrackerInfo|{0}|{1}|{2}|{3}|{4}|0|Non", name,
                                                basePoint, vector,
                                                drawingSurface.LayoutID,
                                                drawingSurface.ViewportID);

            tracker = CreateBasicTracker(drawingSurface, point,
                                            "Cmd.Common.ModifyOnAxis", arg);
            if (tracker == null)
                return null;

            tracker.ClientColorNo = colorNo;
            tracker.CursorName = "ModifyOnAxis";
            tracker.Mode = TrackerMode.Length;

            string toolTipText = tracker.ToolTipText;
            tracker.ToolTipText = string.Format(toolTipText, Application.get_Names(name));

            return tracker;
        }

        protected Tracker CreateModifyNoMenuOnAxisTracker(IDrawingSurface drawingSurface, string name,
            Point point, Point basePoint, Point vector)
        {
            // Defaults to SystemColorNo.Item64, the same colour the ordinary axis trackers use.
            return CreateModifyNoMenuOnAxisTracker(drawingSurface, name,
                point, basePoint, vector, SystemColorNo.Item64);
        }

      

        #endregion
    }
}
