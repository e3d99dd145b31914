/*
 * Renders database entities and layouts into GDI+ bitmaps and manages the shading documents the
 * database keeps. CreateBitmap builds a throwaway layout and viewport, optionally stores hidden
 * lines on the entity, then passes the draw entity and an optional chain-number entity to the list
 * overload of CreateBitmap. The two thumbnail methods fit the layout size into the bitmap with a
 * one-pixel margin, paint through a BufferedGraphics, and render it back into the bitmap.
 * GetFitRange unions the draw ranges of entities in viewport space. A single cached
 * shadingDocument and a per-button array shadingInfosOfViewportBar are created lazily, and their
 * state is saved or restored when they are removed.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using ValleLia.Tools;
using ValleLia.Math;
using ValleLia.Shading;
using ValleLia.Drawing;
using System.Drawing;
using static ValleLia.Application;
using Point = ValleLia.Math.Point;
using PointF = System.Drawing.PointF;
using ShadingSettings = ValleLia.Tools.ShadingSettings;

using Rectangle = System.Drawing.Rectangle;
namespace ValleLia.Databases
{
    /// <summary>
    /// データベースのクラスです。
    /// </summary>
    public partial class Database
    {
        /// <summary>
        /// 引数に指定されたエンティティのビットマップを作成します。
        /// </summary>
        /// <param name="entity">エンティティ</param>
        /// <param name="arg">ビットマップの作成方法の指定</param>
        /// <returns>ビットマップ</returns>
        public Bitmap CreateBitmap(DbEntity entity, CreateBitmapArg arg)
        {
            // The layout and viewport exist only for this call. The viewport's ID is also the key
            // under which hidden lines are stored on the entity below, so the same viewport must
            // be used for both the hidden-line step and CreateDrawEntity.
            var layout = new Layout();
            layout.ID = 0x80000004;
            var viewport = new Viewport();
            viewport.ID = 0x80000003;
            viewport.Layout = layout;
            viewport.View = arg.View;
            // A zero or negative ViewScale falls back to 0.05. The chosen scale also multiplies
            // MinSize below, so ViewScale 0 with MinSize 10 gives a minimum size of 0.5.
            double scale = arg.ViewScale;
            if (scale <= 0)
            {
                scale = 0.05;
            }
            viewport.Scale = scale;
            viewport.HideBasepoint = !arg.ShowBasepoint;
            // GetFitRange forces the same mode 0 before each draw entity it creates.
            viewport.CreateDrawEntityMode = 0;
            // Hidden lines are computed and stored on the entity under the viewport ID and the
            // viewport's hidden-line number before CreateDrawEntity runs, so the draw entity is
            // created after they are in place.
            if (arg.Hidden)
            {
                var hiddenEntity = entity.CreateHiddenEntity(viewport, Application.HiddenLineSettings);
                hiddenEntity.Setup();

                var bufferNo = viewport.HiddenLineNo;
                var externalID = viewport.ID;
                entity.SetHiddenLines(externalID, bufferNo, hiddenEntity.HiddenLines);
            }

            // PipeCenterLine.Hide is a static flag raised only around draw-entity creation. It is
            // lowered before the null check on item, so an entity that yields no draw entity does
            // not leave it raised.
            PipeCenterLine.Hide = true;
            var item = entity.CreateDrawEntity(viewport);
            DrawEntity chainNoItem = null;
            var itemlist = new List<DrawEntity>();
            itemlist.Add(item);

            if(arg.ShowChainNo)
            {
                // The scale for the chain numbers is measured while itemlist holds only the main
                // item, so chainNoItem is appended afterwards. Example: MinSize 10 at scale 0.05
                // passes 0.5 as the minimum size.
                var bitmapMinScale = GetBitmapScale(itemlist, arg.BitmapSize, (float)(arg.MinSize * scale));
                chainNoItem = entity.CreateChainNoDrawEntity(viewport, bitmapMinScale);
            }
            PipeCenterLine.Hide = false;
            // With no draw entity there is nothing to render, and null is returned even if a
            // chain-number entity was built.
            if (item == null) return null;

            if (chainNoItem != null)
            {
                itemlist.Add(chainNoItem);
            }


            // The list overload draws the main item and the optional chain numbers into one bitmap
            // with the same minimum size used for the chain-number scale, so both parts share a
            // fit.
            var bitmap = CreateBitmap(itemlist, arg.BitmapSize, arg.BackColor, (float)(arg.MinSize * scale));
            item.Clear();
            // GC.KeepAlive keeps this Database reachable until this point of the method, so it is
            // not treated as collectable while the drawing calls run.
            GC.KeepAlive(this);
            return bitmap;
        }
        /// <summary>
        /// 引数に指定された値の名称のサムネイル用ビットマップを作成します。
        /// </summary>
        /// <param name="layout"></param>
        /// <param name="externalID"></param>
        /// <param name="layerIDs"></param>
        /// <param name="bitmapSize"></param>
        /// <returns></returns>
        public Bitmap CreateLayerThumbnail(Layout layout, uint externalID, UInt32Collection layerIDs, System.Drawing.Size bitmapSize)
        {
            // A null layout yields null before any GDI+ object is created.
            if(layout==null)
            {
                return null;
            }
            
            var resource = new DrawingResource();
            var scale = 1.0f;
            var bounds =  new RectangleF(0, 0, layout.Size.Width, layout.Size.Height);
            var offset = new PointF();
            // Fits the layout into the bitmap minus a one-pixel margin on each side, taking the
            // smaller of the width and height scales. Example: layout 420×297 into 102×62 gives
            // 100/420≈0.238 and 60/297≈0.202, so 0.202 is used. A zero-width layout uses the
            // height alone, and if neither side is usable the scale stays 1.
            if (bounds.Width > 0 && bitmapSize.Width > 2)
            {
                scale = ((float)bitmapSize.Width - 2) / bounds.Width;
                if (bounds.Height > 0 && bitmapSize.Height > 2)
                {
                    var scale2 = ((float)bitmapSize.Height - 2) / bounds.Height;
                    if (scale2 < scale) scale = scale2;
                }
            }
            else if (bounds.Height > 0 && bitmapSize.Height > 2)
            {
                scale = ((float)bitmapSize.Height - 2) / bounds.Height;
            }
            else
            {
                scale = 1;
            }
            // Centres the layout's midpoint in the bitmap. X subtracts the scaled centre, and Y
            // adds it. With 102×62, bounds 420×297 and scale 0.202: X = 51 − 210·0.202 ≈ 8.6 and Y
            // = 31 + 148.5·0.202 ≈ 61.0. bitmapSize/2 is integer division, so a width of 101 gives
            // 50.
            offset.Y = (float)((bitmapSize.Height / 2) - -(bounds.Y + bounds.Height * 0.5) * scale);
            offset.X = (float)((bitmapSize.Width / 2) - (bounds.X + bounds.Width * 0.5) * scale);
            
            // Drawing goes into a BufferedGraphics over a Graphics of the bitmap. Nothing reaches
            // the bitmap until Render is called, so Render has to happen before the buffer is
            // disposed.
            var bitmap = new Bitmap(bitmapSize.Width, bitmapSize.Height);
            var g = System.Drawing.Graphics.FromImage(bitmap);
            var size = new Rectangle(0, 0, bitmapSize.Width, bitmapSize.Height);
            var graphics = System.Drawing.BufferedGraphicsManager.Current.Allocate(g, size);

            var width = (float)bitmapSize.Width;
            var height = (float)bitmapSize.Height;
            var rect = new RectangleF(0, 0, width, height);
            // Clipping to the whole bitmap and clearing to the paper colour gives the thumbnail
            // its background before any layer is drawn.
            graphics.Graphics.SetClip(rect);

            graphics.Graphics.CompositingMode = System.Drawing.Drawing2D.CompositingMode.SourceOver;
            graphics.Graphics.Clear(Application.SystemColors.Paper);

            // The resource receives the database's colors, widths and patterns together with the
            // same offset and scale applied to the graphics transform below. Here
            // NotUseExternalColor follows CheckModeSetting.CheckMode, which the layout thumbnail
            // does not set.
            resource.Mode = 0;
            resource.Colors = colors;
            resource.Widths = widths;
            resource.Patterns = patterns;
            resource.BackgroundColor = Application.SystemColors.Paper;
            resource.Fill = true;
            resource.Graphics = graphics.Graphics;
            resource.Bounds = rect;
            resource.Offset = offset;
            resource.Scale = scale;
            resource.NotUseExternalColor = CheckModeSetting.CheckMode;
            resource.NotUseOneValvavanGdiPen = false;
            resource.FixPenWidth = true;
            resource.MaxPenWidth = 0;
            resource.DrawMinimumSize = 0.0f;
            resource.TextMinimumSize = 0.0f;

            // TranslateTransform followed by ScaleTransform uses GDI+'s default prepend order, so
            // a layout point p lands at p·scale + offset, matching the resource's Offset and
            // Scale.
            graphics.Graphics.Save();
            graphics.Graphics.TranslateTransform(offset.X, offset.Y);
            graphics.Graphics.ScaleTransform(scale, scale);

            // UpdateClipBounds is called after the transform is in place and before drawing.
            resource.UpdateClipBounds();
            // externalID and layerIDs are handed unchanged to the layout, which does the layer
            // drawing.
            layout.DrawLayerThumbnail(resource, externalID, layerIDs);

            // Teardown order matters: FreeResource, then Render copies the buffer into the bitmap,
            // then the buffer and its Graphics are disposed. The bitmap itself goes to the caller.
            resource.FreeResource();
            graphics.Render();
            if (graphics != null) graphics.Dispose();
            if (g != null) g.Dispose();
            GC.KeepAlive(this);
            return bitmap;
        }
        /// <summary>
        /// 引数に指定された値のレイアウトのサムネイル用ビットマップを作成します。
        /// </summary>
        /// <param name="layout"></param>
        /// <param name="bitmapSize"></param>
        /// <returns></returns>
        public Bitmap CreateLayoutThumbnail(Layout layout, System.Drawing.Size bitmapSize)
        {
            if(layout==null)
            {
                return null;
            }
            // A zero or negative width or height returns null before a Bitmap is allocated.
            if(bitmapSize.Width<1 || bitmapSize.Height<1)
            {
                GC.KeepAlive(this);
                return null;
            }
            
            var resource = new DrawingResource();
            var scale = 1.0f;
            var newSize = new RectangleF(0, 0, layout.Size.Width, layout.Size.Height);
            // Same fit as the layer thumbnail: the smaller of (width−2)/layoutWidth and
            // (height−2)/layoutHeight, falling back to the usable side, or to 1.
            if (newSize.Width > 0 && bitmapSize.Width > 2)
            {
                scale = ((float)bitmapSize.Width - 2) / newSize.Width;
                if (newSize.Height > 0 && bitmapSize.Height > 2)
                {
                    var scale2 = ((float)bitmapSize.Height - 2) / newSize.Height;
                    if (scale2 < scale) scale = scale2;
                }
            }
            else if (newSize.Height > 0 && bitmapSize.Height > 2)
            {
                scale = ((float)bitmapSize.Height - 2) / newSize.Height;
            }
            else
            {
                scale = 1.0f;
            }

            var offset = new PointF();
            // Same centring as the layer thumbnail, with Y adding the scaled centre and X
            // subtracting it.
            offset.Y = (float)((bitmapSize.Height / 2) - -(newSize.Y + newSize.Height * 0.5) * scale);
            offset.X = (float)((bitmapSize.Width / 2) - (newSize.X + newSize.Width * 0.5) * scale);
            
            var bitmap = new Bitmap(bitmapSize.Width, bitmapSize.Height);
            var g = System.Drawing.Graphics.FromImage(bitmap);
            var size = new Rectangle(0, 0, bitmapSize.Width, bitmapSize.Height);
            var graphics = System.Drawing.BufferedGraphicsManager.Current.Allocate(g, size);

            var width = (float)bitmapSize.Width;
            var height = (float)bitmapSize.Height;
            var rect = new RectangleF(0, 0, width, height);
            graphics.Graphics.SetClip(rect);

            graphics.Graphics.CompositingMode = System.Drawing.Drawing2D.CompositingMode.SourceOver;
            // The bitmap is cleared to PaperBackground, and then the page area is painted in Paper
            // so that the page stands out from its surroundings.
            graphics.Graphics.Clear(Application.SystemColors.PaperBackground);

            var brush = new SolidBrush(Application.SystemColors.Paper);
            // The page rectangle is filled before any transform is set, so it is scaled by hand
            // and no offset is added. A side narrower than the bitmap is centred. Example: width
            // 400·0.202 = 80.8 in a 102-wide bitmap shifts X by (102−80.8)·0.5 = 10.6. A side at
            // least as wide as the bitmap is not shifted.
            var pageRange = layout.DrawRange;
            pageRange.X *= scale;
            pageRange.Y *= scale;
            pageRange.Width *= scale;
            pageRange.Height *= scale;
            var w = (double)bitmapSize.Width;
            if (w > pageRange.Width)
            {
                w = (float)bitmapSize.Width;
                var space = (w - pageRange.Width) * 0.5;
                pageRange.X += (float)space;
            }
            var h = (double)bitmapSize.Height;
            if (h > pageRange.Height)
            {
                h = (float)bitmapSize.Height;
                var space = (h - pageRange.Height) * 0.5;
                pageRange.Y += (float)space;
            }
            graphics.Graphics.FillRectangle(brush, pageRange);
            if (brush != null) brush.Dispose();

            resource.Mode = 0;
            // Unlike the layer thumbnail, the layout itself is put on the resource, and
            // NotUseExternalColor is left unset.
            resource.Layout = layout;
            resource.Colors = colors;
            resource.Widths = widths;
            resource.Patterns = patterns;
            resource.BackgroundColor = Application.SystemColors.Paper;
            resource.Fill = true;
            resource.Graphics = graphics.Graphics;
            resource.Bounds = rect;
            resource.Offset = offset;
            resource.Scale = scale;
            resource.NotUseOneValvavanGdiPen = false;
            resource.FixPenWidth = true;
            resource.MaxPenWidth = 0;
            resource.DrawMinimumSize = 0.0f;
            resource.TextMinimumSize = 0.0f;

            graphics.Graphics.Save();
            graphics.Graphics.TranslateTransform(offset.X, offset.Y);
            graphics.Graphics.ScaleTransform(scale, scale);

            resource.UpdateClipBounds();
            // The layout's draw entities are refreshed for thumbnail use before the layout draws
            // itself.
            UpdateDrawEntityByLayoutThumbnail(layout);
            layout.DrawLayoutThumbnail(resource);

            resource.FreeResource();
            graphics.Render();
            if (graphics != null) graphics.Dispose();
            if (g != null) g.Dispose();
            GC.KeepAlive(this);
            return bitmap;
        }

        /// <summary>
        /// Builds a throwaway ShadingDocument holding one entity and renders it with fixed
        /// settings, and only the colours come from the application settings. The camera looks at
        /// the entity's range from a fixed angle.
        /// </summary>
        public Bitmap CreateShadingBitmap(DbEntity entity,System.Drawing.Size size,Color backColor)
        {
            // These are literal values, not copies of Application.ShadingSettings. Alpha1 is
            // (int)(255·0.15) = 38, and Alpha2 is (int)(25.5) = 25 after truncation.
            var settings = new ShadingSettings
            {
                Ortho = true, //サムネイルは標準垂直投影法
                CreateBillboardText = true,
                CreatePlaneText = true,
                CreateLine = true,
                CreateMeasure = true,
                CreatePoint = true,
                CreateImage = true,
                CreateGridLineMark = false,
                CreateRoom = true,
                CreateZone = true,
                CreatePerforateSleeve = true,
                PointShow = true,
                Scale = 0.05,

                CreateOtherEdgeLine = true,
                OtherMaterial =
                {
                    LineLight = true,
                    Ambient = 70,
                    Diffuse = 50,
                    Specular = 50,
                    SpecularSharpness = 30,
                    UseEdgeLineBrightness = true,
                    EdgeLineBrightness = 10,
                    LineBrightness = 10
                },

                CreateArchitectureEdgeLine = true,
                ArchitectureMaterial =
                {
                    LineLight = true,
                    Ambient = 70,
                    Diffuse = 50,
                    Specular = 50,
                    SpecularSharpness = 30,
                    UseEdgeLineBrightness = true,
                    EdgeLineBrightness = 10,
                    LineBrightness = 10
                },

                AntiAliasing = true,
                UseExternalColor = true,
                AlphaMode = ShadingSettings.AlphaModes.HiddenLargeAndMiddle,
                AlphaOfResistCoverMode = ShadingSettings.AlphaModes.HiddenLargeAndMiddle,
                AlphaOfInsulationWrapMode = ShadingSettings.AlphaModes.HiddenLargeAndMiddle,
                AlphaOfCoverMode = ShadingSettings.AlphaModes.HiddenLargeAndMiddle,

                Alpha1 = (int)(255 * 0.15),
                Alpha2 = (int)(255 * 0.10),
                Alpha3 = 13,
                AlphaOfResistCover = 25,
                AlphaOfInsulationWrap = 25,
                AlphaOfCover = 25,
                AlphaSpecular = true,
                DivideLevel = 3,
                InterruptRender = false,
                UseVertexBuffer = false,
            };
            // This document is local to the call and separate from the cached shadingDocument
            // field. Its entities are cleared once the image exists.
            var shading = new ShadingDocument();
            shading.ShadingPanel = ShadingImageCreator.ShadingPanel;
            shading.Document = document;
            shading.Settings = settings;
            shading.Colors = Application.ColorSettings.ShadingColors;

            // When the entity produces no shading entity, null is returned and no image is
            // rendered.
            var shadingEntity = entity.CreateShadingEntity(shading, null);
            if (shadingEntity == null)
            {
                GC.KeepAlive(this);
                return null;
            }

            shading.Entities.Add(shadingEntity);
            // UpdateRange must follow adding the entity, because Range decides the camera position
            // and depth below.
            shading.UpdateRange();

            var angle = new ShadingView();
            angle.Direction = -30.0f;   //方向（回転方向は反時計回り、時計回りは360-AngleZ）(-180°～180°)
            angle.Elevation = 70.0f;    //仰角（範囲は-90°～90°）

            // The camera sits at the range centre, moved back along ViewVector scaled by the range
            // radius.
            var pos = shading.Range.Center - angle.ViewVector * shading.Range.Radius;
            angle.Position = pos;

            shading.View = angle;
            //シェーディングドキュメントの範囲に対して、ビューが正対するようにViewパラメータを設定する
            shading.OrthoH = shading.Range.Radius * 2.0f;
            shading.Settings.ZNear = 0.0f;
            shading.Settings.ZFar = shading.Range.Radius * 2.0f;


            // The ShadingDocument's entities are cleared right after the image is made, while the
            // bitmap itself is returned to the caller.
            var bitmap = ShadingImageCreator.CreateImage(shading, size, backColor, false);
            shading.ClearShadingEntities();

            GC.KeepAlive(this);
            return bitmap;
        }


        /// <summary>
        /// 引数に指定したビューポート座標空間での、このデータベース内のエンティティの範囲を返す。
        /// </summary>
        /// <param name="entities"></param>
        /// <param name="viewport"></param>
        /// <param name="range"></param>
        /// <returns>有効な範囲がある場合はtrueを返す。</returns>
        public bool GetFitRange(DbEntities entities, Viewport viewport, ref System.Drawing.RectangleF range)
        {
            DrawEntity item;
            // hasRange marks whether any entity has produced a valid range. Until it becomes true,
            // the caller's range is left untouched, and false is returned when it never does.
            bool hasRange = false;

            // Begin and End bracket the whole loop. No path leaves the loop early, so End always
            // follows Begin.
            BeginBufferingContainerNode();
            foreach (var entity in entities.Values)
            {
                viewport.CreateDrawEntityMode = 0; //ここは、0に設定しないとフィット図面化操作で図形が表示されたり、点線の状態とかで表示されると、正常にフィットできなくなる。
                GC.KeepAlive(this);
                // This uses the Database's own CreateDrawEntity overload. Every draw entity
                // created here is cleared after its range is read, including entities skipped for
                // NotFit.
                item = CreateDrawEntity(viewport, entity, true);
                if (item != null)
                {
                    var childRange = new System.Drawing.RectangleF();
                    // Entities flagged NotFit, or whose GetDrawRange reports false, are left out
                    // of the union.
                    if(entity.NotFit==false && item.GetDrawRange(0f, ref childRange))
                    {
                        // A NaN or infinite value in any of the four components excludes only that
                        // entity and logs a debug message with its ID. The other entities still
                        // count.
                        if (float.IsInfinity(childRange.X) == false && float.IsNaN(childRange.X) == false &&
                            float.IsInfinity(childRange.Y) == false && float.IsNaN(childRange.Y) == false && 
                            float.IsInfinity(childRange.Width) == false && float.IsNaN(childRange.Width) == false && 
                            float.IsInfinity(childRange.Height) == false && float.IsNaN(childRange.Height) == false)
                        {
                            // The first valid range replaces whatever range held on entry, and
                            // later ranges are unioned in. Example: (0,0,10,10) and (20,5,10,10)
                            // unite to (0,0,30,15).
                            if (hasRange == false)
                            {
                                range.X = childRange.X;
                                range.Y = childRange.Y;
                                range.Width = childRange.Width;
                                range.Height = childRange.Height;
                                hasRange = true;
                            }
                            else
                            {
                                range = System.Drawing.RectangleF.Union(childRange, range);
                            }
                        }
                        else
                        {
                            Application.Message.Debug("範囲が正常に求められないため、フィットできません。 EntityID = " + item.ID);
                        }
                    }
                item.Clear();
                }
            }

            EndBufferingContainerNode();


            if (hasRange)
            {
                //フィット先が上下方向にスケールが違うので調整する
                var s = range.Y;
                // Example: Y 5 and Height 10 become Y −15, so the rectangle spans −15 to −5,
                // mirroring 5 to 15.
                range.Y = -(range.Height + s);//Yはマイナスとして返す
            }
            GC.KeepAlive(this);
            return hasRange;
        }

        /// <summary>
        /// 引数に指定したビューポート座標空間での、このデータベース内のエンティティの範囲を返す。
        /// </summary>
        /// <param name="viewport"></param>
        /// <param name="range"></param>
        /// <returns>有効な値があればtrueを返す。</returns>
        public bool GetFitRange(Viewport viewport, ref System.Drawing.RectangleF range)
        {
            // Runs the fit over every entity held by this database.
            return GetFitRange(this.entities, viewport, ref range);
        }
        /// <summary>
        /// データベースが保持するシェーディングデータを返します。
        /// シェーディングデータがnullの場合、生成して返します。
        /// </summary>
        /// <param name="shadingPanel"></param>
        /// <param name="viewportID"></param>
        /// <returns></returns>
        public ShadingDocument GetShadingDocument(ShadingPanel shadingPanel,uint viewportID)
        {
            // The document is created lazily. Its view, floor name, cut planes and NotFitInActive
            // come from the fields that RemoveShadingDocument saved, so removing and recreating it
            // keeps those values.
            if (shadingDocument == null)
            {
                shadingDocument = new ShadingDocument();
                shadingDocument.ShadingPanel = shadingPanel;
                shadingDocument.ViewportID = viewportID;
                shadingDocument.Document = document;
                shadingDocument.Settings = Application.ShadingSettings;
                shadingDocument.Colors = Application.ColorSettings.ShadingColors;
                shadingDocument.MovieScenes = MovieScenes;
                shadingDocument.Scenes = Scenes;
                shadingDocument.PartsOutlines = PartsOutlines;

                shadingDocument.View = shadingView;
                shadingDocument.FloorName = shaingFloorName;
                var cs = shadingCutPlanes;
                shadingDocument.CutPlanes.Copy(cs);
                shadingDocument.NotFitInActive = shadingNotFitInActive;

                UpdateShadingEntity();
            }
            else if (shadingDocument.ViewportID != viewportID || viewportID!=0)
            {
                shadingDocument.ViewportID = viewportID;
                UpdateShadingEntity();
            }

            return shadingDocument;
        }

        /// <summary>
        /// データベースが保持するシェーディングデータを削除します。
        /// </summary>
        public void RemoveShadingDocument()
        {
            // The view, floor name, cut planes (a Clone) and NotFitInActive are saved before
            // Dispose, so that GetShadingDocument can restore them. A null document makes this a
            // no-op.
            if (shadingDocument != null)
            {
                shadingView = shadingDocument.View;
                shaingFloorName = shadingDocument.FloorName;
                shadingCutPlanes = shadingDocument.CutPlanes.Clone();
                shadingNotFitInActive = shadingDocument.NotFitInActive;

                var item = shadingDocument;
                if (item != null) item.Dispose();
                shadingDocument = null;
            }
        }
        /// <summary>
        /// 引数に指定されたビューポートバーの表示レイヤに登録してあるボタンの番号に対応する
        /// データベースのシェーディングデータを返します。
        /// シェーディングデータがnullの場合、生成して返します。
        /// </summary>
        /// <param name="no"></param>
        /// <returns></returns>
        public ShadingDocument GetShadingDocumentOfViewportBar(int no)
        {
            // no must be a valid index into shadingInfosOfViewportBar and a valid viewport panel
            // number. Otherwise the array access throws.
            var viewport = document.get_ViewportPanel(no).Viewport;
            // The first call for a button creates its ShadingInfo. It backs up the viewport's
            // AutoHiddenLine and turns it off, and marks the bar's draw entity for update. The
            // local shadingDocument here hides the field of the same name and leaves the cached
            // document alone.
            if (shadingInfosOfViewportBar[no] == null)
            {
                var shadingInfo = new ShadingInfo();
                var shadingDocument = new ShadingDocument();
                shadingInfo.ShadingDocument = shadingDocument;
                shadingDocument.IsViewportBar = true;

                shadingInfo.ShadingDocument.ShadingPanel = ShadingImageCreator.ShadingPanel;
                shadingInfo.ShadingDocument.ViewportID = viewport.ID;
                shadingInfo.ShadingDocument.Document = document;
                shadingInfo.ShadingDocument.Settings = CreateShadingSettingsOfViewportBar(no);
                shadingInfo.ShadingDocument.Colors = Application.ColorSettings.ShadingColors;

                shadingInfo.BackupAutoHiddenLine = viewport.AutoHiddenLine;
                document.get_ViewportPanel(no).Viewport.AutoHiddenLine = false;

                shadingInfosOfViewportBar[no] = shadingInfo;
                SetUpdateDrawEntity(Layout.ToViewportBarID(no));
            }

            // Runs on every call, so the camera follows the viewport's current view. Direction is
            // negated and Elevation is copied.
            var angle = new ShadingView();
            angle.Direction = (float)-viewport.View.Direction; //方向（回転方向は反時計回り、時計回りは360-AngleZ）(-180°～180°)
            angle.Elevation = (float)viewport.View.Elevation;  //仰角（範囲は-90°～90°）

            Point point;
            // Position is the viewport centre plus the normal scaled by (radius +
            // Point.Valvavan(normal, rangeCentre − viewportCentre) + 100). Example: radius 500 and
            // a Valvavan result of 200 give a factor of 800.
            point = viewport.Normal * (shadingInfosOfViewportBar[no].ShadingDocument.Range.Radius + Point.Valvavan(viewport.Normal, (Point)shadingInfosOfViewportBar[no].ShadingDocument.Range.Center - viewport.Center) + 100);
            var pos = (ValleLia.Math.PointF)(viewport.Center + point);
            angle.Position = pos;
            shadingInfosOfViewportBar[no].ShadingDocument.View = angle;

            // Example: Range.Height 200 at Scale 0.05 gives OrthoH 4000. ZFar is (radius + 100)·2,
            // so radius 500 gives 1200, which covers the 100 added to the camera distance.
            shadingInfosOfViewportBar[no].ShadingDocument.OrthoH = (float)(viewport.Range.Height / viewport.Scale);
            shadingInfosOfViewportBar[no].ShadingDocument.Settings.ZNear = 0;
            shadingInfosOfViewportBar[no].ShadingDocument.Settings.ZFar = (float)((shadingInfosOfViewportBar[no].ShadingDocument.Range.Radius + 100) * 2.0);

            GC.KeepAlive(this);
            return shadingInfosOfViewportBar[no].ShadingDocument;
        }
        /// <summary>
        /// 引数に指定されたビューポートバーの表示レイヤに登録してあるボタンの番号に対応する
        /// データベースのシェーディングデータを削除します。
        /// </summary>
        /// <param name="no"></param>
        public void RemoveShadingDocumentOfViewportBar(int no)
        {
            // Restores the backed-up AutoHiddenLine, disposes the document, empties the slot and
            // marks the bar's draw entity for update. An empty slot changes nothing.
            var item = shadingInfosOfViewportBar[no];
            if (item != null)
            {
                document.get_ViewportPanel(no).Viewport.AutoHiddenLine = item.BackupAutoHiddenLine;
                if (shadingInfosOfViewportBar[no].ShadingDocument != null)
                {
                    shadingInfosOfViewportBar[no].ShadingDocument.Dispose();
                }
                shadingInfosOfViewportBar[no] = null;
                SetUpdateDrawEntity(Layout.ToViewportBarID(no));
            }
            GC.KeepAlive(this);
        }
        /// <summary>
        /// ビューポートバーの表示レイヤに登録してあるボタンのシェーディングデータをすべて削除します。
        /// </summary>
        public void RemoveShadingDocumentOfViewportBarAll()
        {
            // Walks every slot with the same restore and dispose as the single removal, but calls
            // SetUpdateDrawEntity for none of them.
            for (int no = 0; no < shadingInfosOfViewportBar.Length; no++)
            {
                var item = shadingInfosOfViewportBar[no];
                if (item != null)
                {
                    document.get_ViewportPanel(no).Viewport.AutoHiddenLine = item.BackupAutoHiddenLine;
                    if (shadingInfosOfViewportBar[no].ShadingDocument != null)
                    {
                        shadingInfosOfViewportBar[no].ShadingDocument.Dispose();
                    }
                    shadingInfosOfViewportBar[no] = null;
                }
            }
        }
        /// <summary>
        /// 引数に指定されたビューポートバーの表示レイヤに登録してあるボタンに対応する
        /// データベースのシェーディング情報を保持しているかどうかに応じてtrue/falseを返します。
        /// </summary>
        /// <param name="no"></param>
        /// <returns></returns>
        public bool IsEnableShadingDocumentOfViewportBar(int no)
        {
            // True exactly when the slot for no holds a ShadingInfo.
            return shadingInfosOfViewportBar[no] == null ? false : true;
        }
        /// <summary>
        /// 引数に指定されたビューポートバーの表示レイヤに登録してあるボタンのシェーディングのための
        /// 表示設定を作成して返します。
        /// </summary>
        /// <param name="no"></param>
        /// <returns></returns>
        public ShadingSettings CreateShadingSettingsOfViewportBar(int no)
        {
            // Some values are fixed: the creation flags, LineLight, UseExternalColor, three alpha
            // modes and InterruptRender. Scale comes from the viewport, AlphaMode from
            // StaticSettings, and the rest from Application.ShadingSettings. All of them are read
            // when this runs, which GetShadingDocumentOfViewportBar does only when it fills an
            // empty slot.
            var viewport = document.get_ViewportPanel(no).Viewport;
            var settings = new ShadingSettings();
            settings.Ortho = true; //サムネイルンドウは標準垂直投影法

            settings.CreateBillboardText = true;
            settings.CreatePlaneText = true;
            settings.CreateLine = true;
            settings.CreateMeasure = true;
            settings.CreatePoint = true;
            settings.CreateImage = true;
            settings.CreateGridLineMark = false;
            settings.CreateRoom = true;
            settings.CreateZone = true;
            settings.CreateInsert = true;
            settings.CreatePerforateSleeve = true;
            settings.PointShow = true;
            // Only the scale at creation time is kept. ZNear and ZFar on these settings are
            // overwritten on every GetShadingDocumentOfViewportBar call.
            settings.Scale = viewport.Scale;
            settings.InsertDiameterM8 = Application.ShadingSettings.InsertDiameterM8;
            settings.InsertDiameterM10 = Application.ShadingSettings.InsertDiameterM10;
            settings.InsertDiameterM12 = Application.ShadingSettings.InsertDiameterM12;
            settings.InsertDiameterM16 = Application.ShadingSettings.InsertDiameterM16;
            settings.InsertDiameterM20 = Application.ShadingSettings.InsertDiameterM20;
            settings.InsertDepth = Application.ShadingSettings.InsertDepth;

            settings.CreateOtherEdgeLine = true;
            settings.OtherMaterial.LineLight = true;
            settings.OtherMaterial.Ambient = Application.ShadingSettings.OtherMaterial.Ambient;
            settings.OtherMaterial.Diffuse = Application.ShadingSettings.OtherMaterial.Diffuse;
            settings.OtherMaterial.Specular = Application.ShadingSettings.OtherMaterial.Specular;
            settings.OtherMaterial.SpecularSharpness = Application.ShadingSettings.OtherMaterial.SpecularSharpness;
            settings.OtherMaterial.UseEdgeLineBrightness = Application.ShadingSettings.OtherMaterial.UseEdgeLineBrightness;
            settings.OtherMaterial.EdgeLineBrightness = Application.ShadingSettings.OtherMaterial.EdgeLineBrightness;
            settings.OtherMaterial.LineBrightness = Application.ShadingSettings.OtherMaterial.LineBrightness;

            settings.CreateArchitectureEdgeLine = true;
            settings.ArchitectureMaterial.LineLight = true;
            settings.ArchitectureMaterial.Ambient = Application.ShadingSettings.ArchitectureMaterial.Ambient;
            settings.ArchitectureMaterial.Diffuse = Application.ShadingSettings.ArchitectureMaterial.Diffuse;
            settings.ArchitectureMaterial.Specular = Application.ShadingSettings.ArchitectureMaterial.Specular;
            settings.ArchitectureMaterial.SpecularSharpness = Application.ShadingSettings.ArchitectureMaterial.SpecularSharpness;
            settings.ArchitectureMaterial.UseEdgeLineBrightness = Application.ShadingSettings.ArchitectureMaterial.UseEdgeLineBrightness;
            settings.ArchitectureMaterial.EdgeLineBrightness = Application.ShadingSettings.ArchitectureMaterial.EdgeLineBrightness;
            settings.ArchitectureMaterial.LineBrightness = Application.ShadingSettings.ArchitectureMaterial.LineBrightness;

            settings.AntiAliasing = Application.ShadingSettings.AntiAliasing;
            settings.UseExternalColor = true;
            settings.AlphaMode = Application.StaticSettings.AlphaModeOfViewportBar;
            settings.AlphaOfResistCoverMode = ShadingSettings.AlphaModes.HiddenLargeAndMiddle;
            settings.AlphaOfInsulationWrapMode = ShadingSettings.AlphaModes.HiddenLargeAndMiddle;
            settings.AlphaOfCoverMode = ShadingSettings.AlphaModes.HiddenLargeAndMiddle;

            settings.Alpha1 = Application.ShadingSettings.Alpha1;
            settings.Alpha2 = Application.ShadingSettings.Alpha2;
            settings.Alpha3 = Application.ShadingSettings.Alpha3;
            settings.AlphaOfResistCover = Application.ShadingSettings.AlphaOfResistCover;
            settings.AlphaOfInsulationWrap = Application.ShadingSettings.AlphaOfInsulationWrap;
            settings.AlphaOfCover = Application.ShadingSettings.AlphaOfCover;
            settings.AlphaSpecular = Application.ShadingSettings.AlphaSpecular;
            settings.DivideLevel = Application.ShadingSettings.DivideLevel;
            settings.InterferenceSizeW = Application.ShadingSettings.InterferenceSizeW;
            settings.InterferenceSizeH = Application.ShadingSettings.InterferenceSizeH;
            settings.InterferenceSizeL = Application.ShadingSettings.InterferenceSizeL;
            settings.InterferenceAngle = Application.ShadingSettings.InterferenceAngle;
            settings.InterferenceLength = Application.ShadingSettings.InterferenceLength;
            settings.InterruptRender = false;
            settings.UseVertexBuffer = Application.ShadingSettings.UseVertexBuffer;

            GC.KeepAlive(this);
            return settings;
        }
    }
}
