/*
 * Drives one Direct3D 12 frame for a shading panel: sets up the device and its renderers, then
 * records the background, the entities and the overlays in a fixed order and presents the result.
 * Redraw is the main entry point; Render runs every pass, and GetThumbnail reuses it on a
 * temporarily resized target. The passes share the unmanaged matrix, cut-plane and light blocks
 * and the same command queue. When the document allows interruptible rendering, an InterruptRender
 * object lives for one Redraw and lets a long entity pass flush, present partial results and stop
 * early after SetRedraw asks for a cancel.
 */
using ValleLia.Forms;
using ValleLia.Math;
using ValleLia.Shading;
using ValleLia.Tools;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.Runtime.InteropServices;
using ValleLia.Forms;

namespace ValleLia.Shading.DirectX12
{
    public partial class Device : DirectX.IDevice
    {
        private ShadingPanel shadingPanel;
        /// <summary>
        /// Null until Initialize succeeds. Together with renderTarget it decides Disabled, and most
        /// methods check it before touching the GPU.
        /// </summary>
        private unsafe ID3D12Device* d3dDevice;
        private string adapterName;
        /// <summary>
        /// Unmanaged blocks from malloc with fixed byte sizes set in Initialize. The same pointers
        /// are passed to every renderer through SetMatrices and SetLight, so each pass reads
        /// whatever the current frame stored there.
        /// </summary>
        private unsafe MATRICES* matrices;
        private unsafe CUTPLANES* cutPlanes;
        private unsafe LIGHT* lights;
        private CommandQueue commandQueue;
        private RenderTarget renderTarget;
        /// <summary>
        /// The seven renderers from rendererEntity through rendererInformation are created in
        /// Initialize. The other renderers below are created lazily by the pass that first needs
        /// them, and some are released again when their feature is switched off.
        /// </summary>
        private RendererEntity rendererEntity;
        private RendererEntity rendererAlphaEntity;
        private RendererEntity rendererEntityBuffer;
        private RendererEntity rendererAlphaEntityBuffer;
        private RendererPerforatedEntity rendererPerforatedEntity;
        private RendererPerforatedEntity rendererAlphaPerforatedEntity;
        private RendererCutPlane rendererCutPlane;
        private RendererCutIcon rendererCutIcon;
        private RendererInformation rendererInformation;
        private RendererArchiBaseLine rendererArchiBaseLine;
        private RendererBackgroundSky rendererBackgroundSky;
        private RendererBackgroundImage rendererBackgroundImage;
        private RendererBackgroundImage360 rendererBackgroundImage360;
        private RendererMeasurePoint rendererMeasurePoint;
        private RendererMeasureItem rendererMeasureItem;
        private RendererInformationItem rendererInformationItem;
        private RendererMoveArrow rendererMoveArrow;
        private RendererInfiPoints rendererInfiPoints;
        private int enableCutPlane;
        /// <summary>
        /// True only inside GetThumbnail's render. RenderInfomation reads it to leave the text
        /// overlay out of thumbnails.
        /// </summary>
        private bool isThumbnailRendering;
        /// <summary>
        /// Set by SetRedraw when no render is running, and cleared once Redraw's Render call
        /// returns.
        /// </summary>
        private bool redrawInPaint;
        /// <summary>
        /// Non-null only while Redraw runs an interruptible render, which is why IsRendering and
        /// CanceledByInterrupt test it. Redraw's finally block resets it to null even when Render
        /// throws.
        /// </summary>
        private InterruptRender interruptRender;
        /// <summary>
        /// One-shot flag. SetRedraw(true) sets it, and the next Redraw skips interruptible
        /// rendering and the lazy buffer creation, then clears it.
        /// </summary>
        private bool notInterrupt;
        private DateTime debugRenderTime;
        /// <summary>
        /// Timestamps of recent overlay draws. RenderInfomation keeps only the last second of them,
        /// so Count is a frames-per-second figure.
        /// </summary>
        private Queue<DateTime> fps;
        private DateTime lastRenderTime;
        private enum LightTypes { None, Normal, Architecture, Ambient }
        /// <summary>
        /// Result of Interrupt: Non means keep recording, Flushed means partial output was
        /// presented and the renderer began a new batch, and Cancel means recording must stop.
        /// </summary>
        private enum InterruptResult { Non, Cancel, Flushed }
        /// <summary>
        /// One entity set to draw, with the base point it is drawn at and an external color. An
        /// external color of 0 means none, and GetMaterial then falls back to the item's own color.
        /// </summary>
        private class TargetEntities
        {
            public ShadingEntities Entities;
            public ValleLia.Math.Point BasePoint;
            public uint ExternalColor;
            public TargetEntities(ShadingEntities entities, ValleLia.Math.Point basePoint, uint externalColor)
            {
                Entities = entities;
                BasePoint = basePoint;
                ExternalColor = externalColor;
            }
        }
        /// <summary>
        /// List of entity sets for one pass, with running totals of textured and perforated
        /// entities across all the sets it holds.
        /// </summary>
        private class TargetEntitiesList : List<TargetEntities>
        {
            public int TextureCount;
            public int PerforatedCount;
            /// <summary>
            /// Drops empty sets, so callers can pass the result of GetTargetEntities without
            /// checking it. The totals are updated only through this overload, not through the
            /// inherited List.Add.
            /// </summary>
            public void Add(ShadingEntities entities, ValleLia.Math.Point basePoint, uint externalColor)
            {
                if (entities.Count > 0)
                {
                    Add(new TargetEntities(entities, basePoint, externalColor));
                    TextureCount += entities.TextureCount;
                    PerforatedCount += entities.PerforatedCount;
                }
            }
        }
        /// <summary>
        /// Vertex-buffer counterpart of TargetEntities, pairing a prebuilt buffer with a base point
        /// and an external color.
        /// </summary>
        private class TargetEntitiesBuffer
        {
            public ShadingEntitiesBuffer Entities;
            public ValleLia.Math.Point BasePoint;
            public uint ExternalColor;
            public TargetEntitiesBuffer(ShadingEntitiesBuffer entities, ValleLia.Math.Point basePoint, uint externalColor)
            {
                Entities = entities;
                BasePoint = basePoint;
                ExternalColor = externalColor;
            }
        }
        /// <summary>
        /// Like TargetEntitiesList.Add, this skips buffers that have no entries, but it keeps no
        /// counts.
        /// </summary>
        private class TargetEntitiesBufferList : List<TargetEntitiesBuffer>
        {
            public void Add(ShadingEntitiesBuffer entities, ValleLia.Math.Point basePoint, uint externalColor)
            {
                if (entities.Count > 0)
                {
                    Add(new TargetEntitiesBuffer(entities, basePoint, externalColor));
                }
            }
        }
        /// <summary>
        /// Selects what GetTargetEntities collects: the whole scene, only the highlighted buffer
        /// entities, or only the panel's scene-comment targets.
        /// </summary>
        private enum TargetEntityTypes { Normal, Highlight, SceneComment }
        /// <summary>
        /// True when Initialize failed or never ran, or when a later step cleared the device or the
        /// render target.
        /// </summary>
        public virtual unsafe bool Disabled
        {
            [return: MarshalAs(UnmanagedType.U1)]
            get { return d3dDevice == null || renderTarget == null; }
        }
        /// <summary>
        /// True only during an interruptible Redraw, because interruptRender exists only then.
        /// </summary>
        public virtual bool IsRendering
        {
            [return: MarshalAs(UnmanagedType.U1)]
            get { return interruptRender != null; }
        }
        public virtual bool RedrawInPaint
        {
            [return: MarshalAs(UnmanagedType.U1)]
            get { return redrawInPaint; }
        }
        public ShadingDocument ShadingDocument
        {
            get
            {
                var result = shadingPanel.ShadingDocument;
                GC.KeepAlive(this);
                return result;
            }
        }
        /// <summary>
        /// These view properties read the panel's current document on every call and return a
        /// neutral value when there is no document: a default view, 0, or PointF.Empty.
        /// </summary>
        public ShadingView View
        {
            get
            {
                var document = shadingPanel.ShadingDocument;
                GC.KeepAlive(this);
                if (document == null) return default(ShadingView);
                return document.View;
            }
        }
        public float Elevation
        {
            get
            {
                var document = shadingPanel.ShadingDocument;
                GC.KeepAlive(this);
                if (document == null) return 0;
                return document.View.Elevation;
            }
        }
        public float Direction
        {
            get
            {
                var document = shadingPanel.ShadingDocument;
                GC.KeepAlive(this);
                if (document == null) return 0;
                return document.View.Direction;
            }
        }
        public ValleLia.Math.PointF Position
        {
            get
            {
                var document = shadingPanel.ShadingDocument;
                GC.KeepAlive(this);
                if (document == null) return ValleLia.Math.PointF.Empty;
                GC.KeepAlive(this);
                return document.View.Position;
            }
        }
        public float Distance
        {
            get
            {
                var document = shadingPanel.ShadingDocument;
                GC.KeepAlive(this);
                if (document == null) return 0;
                return document.View.Distance;
            }
        }
        public ShadingPanel ShadingPanel { get { return shadingPanel; } }
        /// <summary>
        /// Creates the D3D12 device, the command queue, the render target and the eagerly built
        /// renderers, in that order, because each later object is constructed from the earlier
        /// ones. If the queue or the render target fails to initialize, Release is called and false
        /// is returned.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        public unsafe bool Initialize(ShadingPanel shadingPanel)
        {
            // Cleared first so that a failed CreateD3D12Device leaves the device null, which makes
            // Disabled report true.
            d3dDevice = null;
            this.shadingPanel = shadingPanel;
            d3dDevice = Direct3D.CreateD3D12Device();
            if (d3dDevice == null) return false;
            adapterName = Direct3D.GetAdapterName(d3dDevice);
            // These blocks are allocated before anything that can fail, so the failure paths go
            // through Release.
            matrices = (MATRICES*)malloc(128);
            cutPlanes = (CUTPLANES*)malloc(96);
            lights = (LIGHT*)malloc(240);
            commandQueue = new CommandQueue(d3dDevice);
            if (!commandQueue.Initialize())
            {
                Release();
                return false;
            }
            // The anti-aliasing setting is read here and handed to the render target when it is
            // created.
            bool antiAliasing = ValleLia.Application.ShadingSettings.AntiAliasing;
            renderTarget = new RenderTarget(shadingPanel, d3dDevice, commandQueue, antiAliasing);
            if (!renderTarget.Initialize(shadingPanel.Width, shadingPanel.Height))
            {
                Release();
                return false;
            }
            rendererEntity = new RendererEntity(d3dDevice, renderTarget, commandQueue, false);
            rendererEntity.Initialize();
            rendererAlphaEntity = new RendererEntity(d3dDevice, renderTarget, commandQueue, true);
            rendererAlphaEntity.Initialize();
            rendererEntityBuffer = new RendererEntity(d3dDevice, renderTarget, commandQueue, false);
            rendererEntityBuffer.Initialize();
            rendererAlphaEntityBuffer = new RendererEntity(d3dDevice, renderTarget, commandQueue, true);
            rendererAlphaEntityBuffer.Initialize();
            rendererPerforatedEntity = new RendererPerforatedEntity(d3dDevice, renderTarget, commandQueue, false);
            rendererPerforatedEntity.Initialize();
            rendererAlphaPerforatedEntity = new RendererPerforatedEntity(d3dDevice, renderTarget, commandQueue, true);
            rendererAlphaPerforatedEntity.Initialize();
            rendererInformation = new RendererInformation(d3dDevice, renderTarget, commandQueue);
            rendererInformation.Initialize();
            // Created last, so the FPS queue exists only after every earlier step has succeeded.
            fps = new Queue<DateTime>();
            return true;
        }
        /// <summary>
        /// Requests a redraw. If an interruptible render is already running, it is only told to
        /// cancel; Redraw's handling of the cancel then asks the panel to invalidate and redraw.
        /// Passing true also makes the next Redraw non-interruptible.
        /// </summary>
        public virtual void SetRedraw([MarshalAs(UnmanagedType.U1)] bool notInterrupt)
        {
            // The flag is only ever set here, never cleared, so an earlier true request is not
            // lost when a later call passes false.
            if (notInterrupt) this.notInterrupt = true;
            if (interruptRender != null)
            {
                interruptRender.Cancel = true;
                return;
            }
            // Not reached while a render runs, because a running render is cancelled instead of
            // being marked for repaint.
            redrawInPaint = true;
        }
        /// <summary>
        /// Prepares the entity buffers, optionally enables interruptible rendering, renders the
        /// frame and presents it. The present is skipped when an interrupted render reports
        /// EndSceneException.
        /// </summary>
        public virtual void Redraw()
        {
            var document = shadingPanel.ShadingDocument;
            GC.KeepAlive(this);
            // A pending buffer update either rebuilds the buffer or clears it, depending on
            // UseVertexBuffer, and then resets the request flag so the work is not repeated.
            if (document.UpdateShadingEntityBuffer)
            {
                document = shadingPanel.ShadingDocument;
                GC.KeepAlive(this);
                if (document.Settings.UseVertexBuffer)
                {
                    document = shadingPanel.ShadingDocument;
                    GC.KeepAlive(this);
                    document.CreateShadingEntitiesBuffer();
                }
                else
                {
                    document = shadingPanel.ShadingDocument;
                    GC.KeepAlive(this);
                    document.ClearShadingEntitiesBuffer(true);
                }
                document = shadingPanel.ShadingDocument;
                GC.KeepAlive(this);
                document.UpdateShadingEntityBuffer = false;
            }
            else
            {
                document = shadingPanel.ShadingDocument;
                GC.KeepAlive(this);
                // Without a pending update, a missing buffer is built lazily, but not during a
                // non-interruptible redraw requested through SetRedraw(true).
                if (document.Settings.UseVertexBuffer)
                {
                    document = shadingPanel.ShadingDocument;
                    GC.KeepAlive(this);
                    if (!(document.EnableVertexBuffer) && !notInterrupt)
                    {
                        document = shadingPanel.ShadingDocument;
                        GC.KeepAlive(this);
                        document.CreateShadingEntitiesBuffer();
                    }
                }
            }
            // Interruptible rendering needs three things: no pending SetRedraw(true), the
            // document's InterruptRender setting, and vertex buffers switched off. Otherwise
            // interruptRender stays null.
            if (!notInterrupt)
            {
                document = shadingPanel.ShadingDocument;
                GC.KeepAlive(this);
                if (document.Settings.InterruptRender)
                {
                    document = shadingPanel.ShadingDocument;
                    GC.KeepAlive(this);
                    if (!document.Settings.UseVertexBuffer)
                    {
                        var interruptTime = ValleLia.Application.ShadingSettings.InterruptTime;
                        // The flush interval has a floor of 50; a configured value of 20 becomes
                        // 50, while a value of 80 is kept.
                        if (interruptTime < 50) interruptTime = 50;
                        interruptRender = new InterruptRender();
                        interruptRender.FlushClock = interruptTime;
                    }
                }
            }
            else
            {
                // The one-shot request is consumed here, so the following Redraw may again be
                // interruptible.
                notInterrupt = false;
            }
            try
            {
                Render();
                redrawInPaint = false;
                bool present = true;
                if (interruptRender != null)
                {
                    // The interrupt state is read and cleared before presenting. A cancelled
                    // render makes the panel redraw, and the final Present is skipped when
                    // EndSceneException is set.
                    present = !interruptRender.EndSceneException;
                    bool cancel = interruptRender.Cancel;
                    interruptRender = null;
                    if (cancel) shadingPanel.InvalidateAndRedraw();
                    if (!present) return;
                }
                Present();
                return;
            }
            finally
            {
                // Clears the interrupt state on every exit, including exceptions from Render, so
                // IsRendering cannot stay true.
                interruptRender = null;
            }
        }
        /// <summary>
        /// Shows the rendered frame when a device exists and the render target is valid, and
        /// returns false otherwise.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        public virtual unsafe bool Present()
        {
            if (d3dDevice != null)
            {
                if (renderTarget != null && !renderTarget.Invalid)
                {
                    // Markup items are drawn with GDI+ into a transparent ARGB bitmap the size of
                    // the panel, and the render target receives that bitmap together with the
                    // frame. Without markup, null is passed.
                    if (shadingPanel.MarkupItems != null)
                    {
                        using (var bitmap = new Bitmap(shadingPanel.Width, shadingPanel.Height, PixelFormat.Format32bppArgb))
                        {
                            using (var graphics = Graphics.FromImage(bitmap))
                            {
                                graphics.TextRenderingHint = System.Drawing.Text.TextRenderingHint.SingleBitPerPixelGridFit;
                                var transparent = Color.Transparent;
                                graphics.Clear(transparent);
                                shadingPanel.DrawMarkupItem(graphics);
                            }
                            renderTarget.Present(bitmap);
                        }
                    }
                    else
                    {
                        renderTarget.Present(null);
                    }
                    GC.KeepAlive(this);
                    return true;
                }
            }
            GC.KeepAlive(this);
            return false;
        }
        /// <summary>
        /// Renders the current view into an offscreen bitmap of the given size and restores the
        /// panel afterwards. It returns null while an interruptible render is running, for a zero
        /// or negative size, when the resize fails, or when any exception occurs while rendering.
        /// </summary>
        public virtual unsafe Bitmap GetThumbnail(System.Drawing.Size size)
        {
            if (IsRendering) return null;
            if (d3dDevice != null && size.Width > 0 && size.Height > 0)
            {
                // The current size is saved so the finally block can put the render target back.
                var width = renderTarget.Width;
                var height = renderTarget.Height;
                if (!renderTarget.Resize(size.Width, size.Height))
                {
                    GC.KeepAlive(this);
                    return null;
                }
                Bitmap bitmap = null;
                try
                {
                    // Setting isThumbnailRendering keeps the adapter and position text overlay out
                    // of the thumbnail.
                    isThumbnailRendering = true;
                    Render();
                    bitmap = renderTarget.CreateBitmap();
                    // The size overload of DrawMarkupItem is used here, while Present draws markup
                    // at the panel's size.
                    if (shadingPanel.MarkupItems != null)
                    {
                        using (var g = Graphics.FromImage(bitmap))
                        {
                            shadingPanel.DrawMarkupItem(g, size);
                        }
                    }
                }
                catch (Exception)
                {
                    // Any exception turns the result into null, and a bitmap that was already
                    // created is disposed.
                    if (bitmap != null) { bitmap.Dispose(); }
                    bitmap = null;
                }
                finally
                {
                    // The original size is restored and the panel is fully invalidated, whether or
                    // not the thumbnail succeeded, because the thumbnail render replaced the
                    // target's contents.
                    isThumbnailRendering = false;
                    renderTarget.Resize(width, height);
                    shadingPanel.InvalidateAndRedraw(true);
                }
                GC.KeepAlive(this);
                return bitmap;
            }
            GC.KeepAlive(this);
            return null;
        }
        public virtual void SetWindowSize(int width, int height)
        {
            renderTarget.Resize(width, height);
            GC.KeepAlive(this);
        }
        /// <summary>
        /// Has no effect until SetupImage360Texture has created the 360 renderer. The sky distance
        /// comes from the current document.
        /// </summary>
        public virtual void SetImage360(double azimuth, double slopeFrontBack, double slopeLeftRight)
        {
            if (rendererBackgroundImage360 != null)
            {
                var document = shadingPanel.ShadingDocument;
                GC.KeepAlive(this);
                rendererBackgroundImage360.SetVertices(document.Settings.SkyDistance, azimuth, slopeFrontBack, slopeLeftRight);
                GC.KeepAlive(this);
            }
        }
        /// <summary>
        /// An empty or null path releases the 360 background, so RenderBackground falls back to sky
        /// or image. Otherwise the renderer is created once and reused for later textures. No
        /// redraw is triggered here.
        /// </summary>
        public virtual unsafe void SetupImage360Texture(string filePath)
        {
            if (string.IsNullOrEmpty(filePath))
            {
                if (rendererBackgroundImage360 != null)
                {
                    rendererBackgroundImage360.Release();
                    rendererBackgroundImage360 = null;
                }
            }
            else
            {
                if (rendererBackgroundImage360 == null)
                {
                    rendererBackgroundImage360 = new RendererBackgroundImage360(d3dDevice, renderTarget, commandQueue);
                    rendererBackgroundImage360.Initialize();
                }
                rendererBackgroundImage360.SetTexture(filePath);
                GC.KeepAlive(this);
            }
        }
        /// <summary>
        /// Unlike SetupImage360Texture with an empty path, this also redraws at once.
        /// </summary>
        public virtual void ClearImage360Texture()
        {
            if (rendererBackgroundImage360 != null)
            {
                rendererBackgroundImage360.Release();
                rendererBackgroundImage360 = null;
            }
            Redraw();
        }
        public virtual void StartCheckAntiAliasing() { }
        public virtual void EndCheckAntiAliasing() { }
        /// <summary>
        /// Creates the measure-point renderer once and requests a face item for each of the labels
        /// 1,000 to 100,000. A later call does nothing while that renderer still exists.
        /// </summary>
        public virtual unsafe void StartMeasureMode()
        {
            if (rendererMeasurePoint == null)
            {
                rendererMeasurePoint = new RendererMeasurePoint(d3dDevice, renderTarget, commandQueue);
                rendererMeasurePoint.Initialize();
                // digits runs 1000, 2000, … 100000, so there are 100 calls. Each number is
                // formatted with the current culture's group separator, and the return value of
                // GetFaceItem is not used.
                var digits = 1000;
                do
                {
                    var s = string.Format("{0:#,##0}", digits);
                    Direct3D.GetFaceItem("Microsoft Sans Serif", false, false, false, s);
                    digits += 1000;
                } while (digits <= 100000);
            }
            GC.KeepAlive(this);
        }
        public virtual ValleLia.Shading.ShadingEntity CreateShadingEntity()
        {
            return new ShadingEntity(this);
        }
        public virtual ValleLia.Shading.ShadingEntityBuffer CreateShadingEntityBuffer()
        {
            return new ShadingEntityBuffer(this);
        }
        public unsafe string GetDeviceInfo()
        {
            var result = Direct3D.GetDeviceInfo(d3dDevice);
            GC.KeepAlive(this);
            return result;
        }
        public unsafe string GetExceptionMessage(string function, int result)
        {
            var retult = Direct3D.GetExceptionMessage(d3dDevice, function, result);
            GC.KeepAlive(this);
            return retult;
        }
        /// <summary>
        /// The view direction is negated before the degree-to-radian conversion, while the
        /// elevation is converted as it is.
        /// </summary>
        private unsafe void GetWorldMatrixForBillboard(ValleLia.Math.Point basePoint, MATRIX* matrix)
        {
            var direction = (float)Angle.ToRadian(-Direction);
            RendererCommon.GetWorldMatrixForBillboard((float)Angle.ToRadian(Elevation), direction, (float)basePoint.X, (float)basePoint.Y, (float)basePoint.Z, matrix);
            GC.KeepAlive(this);
        }
        /// <summary>
        /// Architecture materials get the architecture light, and every other material type gets
        /// the normal light.
        /// </summary>
        private unsafe LIGHT* GetLight(ValleLia.Tools.ShadingMaterialTypes materialType)
        {
            if (materialType == ValleLia.Tools.ShadingMaterialTypes.Architecture)
            {
                return GetLight(LightTypes.Architecture);
            }
            return GetLight(LightTypes.Normal);
        }
        /// <summary>
        /// Chooses one color for a vertex-buffer item, writes the material into the caller's
        /// MATERIAL and returns that same pointer.
        /// </summary>
        private unsafe MATERIAL* GetMaterial(MATERIAL* material, ValleLia.Shading.ShadingEntityBuffer shadingEntityBuffer, uint itemColor, uint externalColor, short alpha, int brightness)
        {
            uint color;
            // An item color whose top byte is exactly 0x01 overrides everything. Otherwise a
            // non-zero external color wins, then a non-zero item color, then the buffer's default.
            // Example: item 0x01FF0000 with external 0xFF00FF00 gives the item color, while item
            // 0xFFFF0000 with the same external gives the external color.
            if ((itemColor & 0xFF000000) == 0x01000000)
            {
                color = itemColor;
            }
            else if (externalColor != 0)
            {
                color = externalColor;
            }
            else if (itemColor != 0)
            {
                color = itemColor;
            }
            else
            {
                color = shadingEntityBuffer.DefaultColor;
            }
            GetMaterial(material, color, alpha, brightness);
            return material;
        }
        /// <summary>
        /// Per-entity variant of the color choice. Between the top-byte rule and the external, item
        /// and default fallbacks it puts two further steps: the selection color, then the entity's
        /// fixed color index.
        /// </summary>
        private unsafe MATERIAL* GetMaterial(MATERIAL* material, ValleLia.Shading.ShadingEntity shadingEntity, uint itemColor, uint externalColor, short alpha, int brightness)
        {
            uint color;
            if ((itemColor & 0xFF000000) == 0x01000000)
            {
                color = itemColor;
            }
            else
            {
                // The selection color applies only when the entity is selected and the panel is
                // both in select mode and allows it.
                if (shadingEntity.Entity.Selected && shadingPanel.SelectMode && shadingPanel.EnableSelectMode)
                {
                    var asbColor = ValleLia.Application.SystemColors.ShadingSelectedEntity;
                    color = (uint)asbColor.ToArgb();
                }
                else
                {
                    Color c = Color.White;
                    Color d;
                    Color e;
                    // The fixed color index is tried against the document's palette, then the
                    // value 999, which means white, then the system colors, then the custom
                    // colors. A valid index in any of them overrides the external and item colors.
                    var index = shadingEntity.Entity.FixColor;
                    var document = shadingPanel.ShadingDocument;
                    GC.KeepAlive(this);
                    if (document.Colors.IsEnableIndex(index))
                    {
                        document = shadingPanel.ShadingDocument;
                        GC.KeepAlive(this);
                        c = document.Colors[index].Color;
                        color = (uint)c.ToArgb();
                    }
                    else if (index == 999)
                    {
                        e = Color.White;
                        color = (uint)e.ToArgb();
                    }
                    else if (ValleLia.Application.SystemColors.IsEnableIndex(index))
                    {
                        d = ValleLia.Application.SystemColors[index];
                        color = (uint)d.ToArgb();
                    }
                    else if (ValleLia.Application.CustomColors.IsEnableIndex(index))
                    {
                        c = ValleLia.Application.CustomColors.get_Color(index);
                        color = (uint)c.ToArgb();
                    }
                    else if (externalColor != 0)
                    {
                        color = externalColor;
                    }
                    else if (itemColor != 0)
                    {
                        color = itemColor;
                    }
                    else
                    {
                        // Reached only when the index matches no palette and both the external and
                        // the item color are 0.
                        color = shadingEntity.DefaultColor;
                    }
                }
            }
            GC.KeepAlive(this);
            GetMaterial(material, color, alpha, brightness);
            return material;
        }
        /// <summary>
        /// Brightness for lines of a buffer item. Edge lines use the material type's edge
        /// brightness when UseEdgeLineBrightness is on, and 0 otherwise. Other lines use the
        /// configured line brightness when the buffer enables it, and 50 otherwise.
        /// </summary>
        private int GetLineBrightness(ValleLia.Shading.ShadingEntityBuffer shadingEntityBuffer, [MarshalAs(UnmanagedType.U1)] bool edge)
        {
            if (edge)
            {
                var document = shadingPanel.ShadingDocument;
                GC.KeepAlive(this);
                if (document.Settings[shadingEntityBuffer.MaterialType].UseEdgeLineBrightness)
                {
                    document = shadingPanel.ShadingDocument;
                    GC.KeepAlive(this);
                    var result = document.Settings[shadingEntityBuffer.MaterialType].EdgeLineBrightness;
                    GC.KeepAlive(this);
                    return result;
                }
                GC.KeepAlive(this);
                return 0;
            }
            if (shadingEntityBuffer.EnabledLineBrightness)
            {
                var document = shadingPanel.ShadingDocument;
                GC.KeepAlive(this);
                var result = document.Settings[shadingEntityBuffer.MaterialType].LineBrightness;
                GC.KeepAlive(this);
                return result;
            }
            GC.KeepAlive(this);
            return 50;
        }

        /// <summary>
        /// Same rules as the buffer overload, read from the single entity's material type and flag.
        /// </summary>
        private int GetLineBrightness(ValleLia.Shading.ShadingEntity shadingEntity, [MarshalAs(UnmanagedType.U1)] bool edge)
        {
            if (edge)
            {
                var document = shadingPanel.ShadingDocument;
                GC.KeepAlive(this);
                if (document.Settings[shadingEntity.MaterialType].UseEdgeLineBrightness)
                {
                    document = shadingPanel.ShadingDocument;
                    GC.KeepAlive(this);
                    var result = document.Settings[shadingEntity.MaterialType].EdgeLineBrightness;
                    GC.KeepAlive(this);
                    return result;
                }
                GC.KeepAlive(this);
                return 0;
            }
            if (shadingEntity.EnabledLineBrightness)
            {
                var document = shadingPanel.ShadingDocument;
                GC.KeepAlive(this);
                var result = document.Settings[shadingEntity.MaterialType].LineBrightness;
                GC.KeepAlive(this);
                return result;
            }
            GC.KeepAlive(this);
            return 50;
        }
        /// <summary>
        /// Records and executes one full frame. The background, the base lines and the entities are
        /// always drawn, while the overlays, the benchmark count and the debug timing are skipped
        /// once an interruptible render has been cancelled.
        /// </summary>
        private void Render()
        {
            // Waits for the queue to finish its earlier work before the setup steps run and new
            // passes are recorded.
            commandQueue.Wait();
            SetupMatrices();
            SetupCutPlanes();
            SetupLights();

            // This pass clears the render target, so it must come before anything else is drawn.
            RenderBackground();
            RenderArchiBaseLineItem();
            RenderEntities();

            if (!CanceledByInterrupt())
            {
                RenderInfomationItem();
                RenderMeasureItem();
                RenderMeasurePoint();

                RenderMoveArrow();

                RenderCutPlanes();
                RenderInfomation();

                // The benchmark counter goes up only for frames that were not cancelled.
                if (shadingPanel.Benchmark)
                {
                    ++shadingPanel.BenchmarkFrameCount;
                }
                // Reports the time since the previous logged render. The first report measures
                // from the default DateTime value, because debugRenderTime starts unset.
                if (ValleLia.Application.Debug && ValleLia.Application.get_Debug("RenderTime"))
                {
                    var time = DateTime.Now - debugRenderTime;
                    ValleLia.Application.Message.Normal("RenderTime = " + time.ToString());
                    debugRenderTime = DateTime.Now;
                }
                GC.KeepAlive(this);
            }
        }

        /// <summary>
        /// A 360 image with a loaded texture takes priority over the document's background type.
        /// Otherwise BackgroundType picks sky or flat image.
        /// </summary>
        private void RenderBackground()
        {
            if (rendererBackgroundImage360 != null && rendererBackgroundImage360.EnabledTexture)
            {
                RenderBackgroundImage360();
            }
            else
            {
                var document = shadingPanel.ShadingDocument;
                GC.KeepAlive(this);
                if (document.Settings.BackgroundType == ValleLia.Tools.ShadingBackgroundTypes.Sky)
                {
                    RenderBackgroundSky();
                }
                else
                {
                    RenderBackgroundImage();
                }
            }
        }
        private unsafe void RenderBackgroundSky()
        {
            // Sky and image backgrounds are exclusive: switching to one releases the other, so at
            // most one of the two renderers exists at a time.
            if (rendererBackgroundImage != null)
            {
                rendererBackgroundImage.Release();
                rendererBackgroundImage = null;
            }
            if (rendererBackgroundSky == null)
            {
                rendererBackgroundSky = new RendererBackgroundSky(d3dDevice, renderTarget, commandQueue);
                rendererBackgroundSky.Initialize();
            }
            // When Begin returns false the pass is skipped entirely, and nothing is cleared or
            // executed; every renderer below follows this Begin, End, Execute pattern.
            if (rendererBackgroundSky.Begin())
            {
                rendererBackgroundSky.SetMatrices(matrices);
                rendererBackgroundSky.Clear();
                var document = shadingPanel.ShadingDocument;
                GC.KeepAlive(this);
                rendererBackgroundSky.DrawBackground(document.Settings);
                rendererBackgroundSky.End();
                rendererBackgroundSky.Execute();
            }
            GC.KeepAlive(this);
        }
        private unsafe void RenderBackgroundImage()
        {
            // Mirror of the sky case. Unlike the sky pass, the flat image pass receives no
            // matrices.
            if (rendererBackgroundSky != null)
            {
                rendererBackgroundSky.Release();
                rendererBackgroundSky = null;
            }
            if (rendererBackgroundImage == null)
            {
                rendererBackgroundImage = new RendererBackgroundImage(d3dDevice, renderTarget, commandQueue);
                rendererBackgroundImage.Initialize();
            }
            if (rendererBackgroundImage.Begin())
            {
                rendererBackgroundImage.Clear();
                var document = shadingPanel.ShadingDocument;
                GC.KeepAlive(this);
                rendererBackgroundImage.DrawBackground(document.Settings);
                rendererBackgroundImage.End();
                rendererBackgroundImage.Execute();
            }
            GC.KeepAlive(this);
        }
        /// <summary>
        /// The sphere is drawn around the current eye Position, so it moves along with the camera.
        /// </summary>
        private unsafe void RenderBackgroundImage360()
        {
            if (rendererBackgroundImage360.Begin())
            {
                rendererBackgroundImage360.SetMatrices(matrices);
                rendererBackgroundImage360.Clear();
                var eye = Position;
                rendererBackgroundImage360.DrawBackground(eye);
                rendererBackgroundImage360.End();
                rendererBackgroundImage360.Execute();
            }
            GC.KeepAlive(this);
        }
        /// <summary>
        /// Draws every architectural base-line item in one batch, with the current elevation and
        /// direction, creating the renderer the first time items are enabled.
        /// </summary>
        private unsafe void RenderArchiBaseLineItem()
        {
            var document = shadingPanel.ShadingDocument;
            GC.KeepAlive(this);
            if (!(document.EnableArchiBaseLineItems))
            {
                GC.KeepAlive(this);
                return;
            }
            if (rendererArchiBaseLine == null)
            {
                rendererArchiBaseLine = new RendererArchiBaseLine(d3dDevice, renderTarget, commandQueue);
                rendererArchiBaseLine.Initialize();
            }
            if (rendererArchiBaseLine.Begin())
            {
                rendererArchiBaseLine.SetMatrices(matrices);
                rendererArchiBaseLine.SetView(Elevation, Direction);
                document = shadingPanel.ShadingDocument;
                GC.KeepAlive(this);
                foreach (var item in document.ArchiBaseLineItems.Values)
                {
                    rendererArchiBaseLine.DrawItem(item);
                }
                rendererArchiBaseLine.End();
                rendererArchiBaseLine.Execute();
            }
            GC.KeepAlive(this);
        }
        /// <summary>
        /// The move arrows are drawn only while the panel has a MoveEntityManager, lit with the
        /// normal light.
        /// </summary>
        private unsafe void RenderMoveArrow()
        {
            if (shadingPanel.MoveEntityManager == null)
            {
                GC.KeepAlive(this);
                return;
            }
            if (rendererMoveArrow == null)
            {
                rendererMoveArrow = new RendererMoveArrow(d3dDevice, renderTarget, commandQueue);
                rendererMoveArrow.Initialize();
            }
            if (rendererMoveArrow.Begin())
            {
                rendererMoveArrow.SetMatrices(matrices);
                rendererMoveArrow.SetLight(GetLight(LightTypes.Normal));
                rendererMoveArrow.Draw(shadingPanel.MoveEntityManager);
                rendererMoveArrow.End();
                rendererMoveArrow.Execute();
            }
            GC.KeepAlive(this);
        }
        /// <summary>
        /// The three early returns cover a missing point set, a missing array and an empty array.
        /// The renderer is created here without the label loop that StartMeasureMode runs.
        /// </summary>
        private unsafe void RenderMeasurePoint()
        {
            var document = shadingPanel.ShadingDocument;
            GC.KeepAlive(this);
            if (document.MeasureBasePoints == null)
            {
                GC.KeepAlive(this);
                return;
            }
            document = shadingPanel.ShadingDocument;
            GC.KeepAlive(this);
            if (document.MeasureBasePoints.Points == null)
            {
                GC.KeepAlive(this);
                return;
            }
            document = shadingPanel.ShadingDocument;
            GC.KeepAlive(this);
            if (document.MeasureBasePoints.Points.Length <= 0)
            {
                GC.KeepAlive(this);
                return;
            }
            if (rendererMeasurePoint == null)
            {
                rendererMeasurePoint = new RendererMeasurePoint(d3dDevice, renderTarget, commandQueue);
                rendererMeasurePoint.Initialize();
            }
            if (rendererMeasurePoint.Begin())
            {
                rendererMeasurePoint.SetMatrices(matrices);
                var eye = Position;
                rendererMeasurePoint.SetView(Elevation, Direction, eye);
                document = shadingPanel.ShadingDocument;
                GC.KeepAlive(this);
                // Alpha3 is treated as a percentage, so a setting of 40 becomes 0.4f.
                rendererMeasurePoint.SetAlpha((float)(document.Settings.Alpha3 / 100.0));
                document = shadingPanel.ShadingDocument;
                GC.KeepAlive(this);
                rendererMeasurePoint.Draw(document.MeasureBasePoints);
                rendererMeasurePoint.End();
                rendererMeasurePoint.Execute();
            }
            GC.KeepAlive(this);
        }
        /// <summary>
        /// MeasureItems is expected to be non-null here, since only its Count is checked.
        /// </summary>
        private unsafe void RenderMeasureItem()
        {
            var document = shadingPanel.ShadingDocument;
            GC.KeepAlive(this);
            if (document.MeasureItems.Count == 0)
            {
                GC.KeepAlive(this);
                return;
            }
            if (rendererMeasureItem == null)
            {
                rendererMeasureItem = new RendererMeasureItem(d3dDevice, renderTarget, commandQueue);
                rendererMeasureItem.Initialize();
            }
            if (rendererMeasureItem.Begin())
            {
                rendererMeasureItem.SetMatrices(matrices);
                rendererMeasureItem.SetLight(GetLight(LightTypes.Normal));
                var eye = Position;
                rendererMeasureItem.SetView(Elevation, Direction, eye);
                document = shadingPanel.ShadingDocument;
                GC.KeepAlive(this);
                rendererMeasureItem.Draw(document.MeasureItems);
                rendererMeasureItem.End();
                rendererMeasureItem.Execute();
            }
            GC.KeepAlive(this);
        }
        /// <summary>
        /// Draws the document's single information item, if there is one, with the normal light and
        /// the current view.
        /// </summary>
        private unsafe void RenderInfomationItem()
        {
            var document = shadingPanel.ShadingDocument;
            GC.KeepAlive(this);
            if (document.InfomationItem == null)
            {
                GC.KeepAlive(this);
                return;
            }
            if (rendererInformationItem == null)
            {
                rendererInformationItem = new RendererInformationItem(d3dDevice, renderTarget, commandQueue);
                rendererInformationItem.Initialize();
            }
            if (rendererInformationItem.Begin())
            {
                rendererInformationItem.SetMatrices(matrices);
                rendererInformationItem.SetLight(GetLight(LightTypes.Normal));
                var eye = Position;
                rendererInformationItem.SetView(Elevation, Direction, eye);
                document = shadingPanel.ShadingDocument;
                GC.KeepAlive(this);
                rendererInformationItem.Draw(document.InfomationItem);
                rendererInformationItem.End();
                rendererInformationItem.Execute();
            }
            GC.KeepAlive(this);
        }
        /// <summary>
        /// Builds the text overlay line by line: the adapter name, then optionally the position and
        /// view angles, then the debug FPS. It is skipped for thumbnails, and Interrupt also calls
        /// it for each partial present.
        /// </summary>
        private void RenderInfomation()
        {
            if (!isThumbnailRendering)
            {
                var strings = new List<string>();
                strings.Add(adapterName);

                if (ValleLia.Application.ShadingSettings.PointShow)
                {
                    ValleLia.Math.Point position = Position;
                    var document = shadingPanel.ShadingDocument;
                    GC.KeepAlive(this);
                    // X and Y come from element 0u of the tool document and Z from its
                    // floor-height setting, all for the same eye Position. They are followed by
                    // direction and elevation rounded through Calc.Round.
                    strings.Add("位置" + string.Format(" X = {0} mm", ((ValleLia.Tools.Document)document.Document)[0u].GetXPositionText(position)));
                    position = Position;
                    document = shadingPanel.ShadingDocument;
                    GC.KeepAlive(this);
                    strings.Add("    " + string.Format(" Y = {0} mm", ((ValleLia.Tools.Document)document.Document)[0u].GetYPositionText(position)));
                    position = Position;
                    document = shadingPanel.ShadingDocument;
                    GC.KeepAlive(this);
                    strings.Add("    " + string.Format(" Z = {0} mm", ((ValleLia.Tools.Document)document.Document).FloorHeightSetting.GetZPositionText(position)));
                    strings.Add("方位角" + string.Format(" = {0} °", Calc.Round((double)Direction)));
                    strings.Add("仰角  " + string.Format(" = {0} °", Calc.Round((double)Elevation)));
                }
                // fpsValue is the rate from the gap since the previous overlay draw; a gap of 0.05
                // s gives 20. It stays 0 on the first draw, when the queue is empty.
                if (ValleLia.Application.Debug)
                {
                    var now = DateTime.Now;
                    var fpsValue = 0.0;
                    if (fps.Count > 0)
                    {
                        var time = now - lastRenderTime;
                        fpsValue = 1.0 / time.TotalSeconds;
                    }
                    lastRenderTime = now;
                    // Timestamps older than one second before now are dropped, so Count is the
                    // number of overlay draws in the last second, this one included. The inner
                    // break stops Peek from running on an empty queue.
                    fps.Enqueue(now);
                    now = now.AddSeconds(-1);
                    if (fps.Count > 0)
                    {
                        while (fps.Peek() < now)
                        {
                            fps.Dequeue();
                            if (fps.Count <= 0) break;
                        }
                    }
                    strings.Add(string.Format("FPS    = {0} [{1}]", fps.Count, fpsValue));
                }
                // Uses the renderer created in Initialize, so no null check is needed here.
                if (rendererInformation.Begin())
                {
                    rendererInformation.DrawInformation(strings.ToArray());
                    rendererInformation.End();
                    rendererInformation.Execute();
                }
                GC.KeepAlive(this);
            }
        }
        /// <summary>
        /// One pass over a list, either opaque or alpha: perforated entities first when that
        /// feature is enabled, then plain entities, then textured ones. A cancel is checked before
        /// each stage.
        /// </summary>
        private void RenderEntities(TargetEntitiesList targetEntitiesList, [MarshalAs(UnmanagedType.U1)] bool alphaRender)
        {
            if (CanceledByInterrupt()) return;
            if (DirectX.EnabledPerforatedEntity)
            {
                RenderPerforatedEntities(targetEntitiesList, alphaRender);
                if (CanceledByInterrupt()) return;
            }
            RenderEntitiesForNormal(targetEntitiesList, alphaRender);
            if (CanceledByInterrupt()) return;
            RenderEntitiesForTexture(targetEntitiesList, alphaRender);
        }
        /// <summary>
        /// Chooses the entity source. Scene-comment targets alone take priority; otherwise the
        /// vertex-buffer path or the per-entity path is used. In each case the opaque pass (false)
        /// runs before the alpha pass (true), and the selected-color pass always runs last.
        /// </summary>
        private void RenderEntities()
        {
            TargetEntitiesList targetEntitiesList;
            if (shadingPanel.IsRenderOnlySceneCommentTargets)
            {
                var entitiesList = GetTargetEntitiesList(TargetEntityTypes.SceneComment);
                if (entitiesList.Count > 0)
                {
                    RenderEntities(entitiesList, false);
                    RenderEntities(entitiesList, true);
                }
            }
            else
            {
                var document = shadingPanel.ShadingDocument;
                GC.KeepAlive(this);
                if (document.EnableVertexBuffer)
                {
                    // In the buffer path, highlighting is refreshed after both buffer passes.
                    // Highlighted entities are then drawn again from their own list once the queue
                    // has drained.
                    RenderEntitiesWithVertexBuffer(false);
                    RenderEntitiesWithVertexBuffer(true);
                    document = shadingPanel.ShadingDocument;
                    GC.KeepAlive(this);
                    document.UpdateHighlightOfShadingEntitiesBuffer();
                    var highlightList = GetTargetEntitiesList(TargetEntityTypes.Highlight);
                    if (highlightList.Count > 0)
                    {
                        commandQueue.Wait();
                        RenderEntities(highlightList, false);
                        RenderEntities(highlightList, true);
                    }
                }
                else
                {
                    // The search-cross-point entity is drawn ahead of the normal list, but only
                    // during an interruptible render and when the search hit is an entity.
                    if (interruptRender != null && shadingPanel.SearchCrossPointInfo != null && shadingPanel.SearchCrossPointInfo.IsEntity)
                    {
                        RenderSearchCrossPointEntity();
                    }
                    targetEntitiesList = GetTargetEntitiesList(TargetEntityTypes.Normal);
                    if (targetEntitiesList.Count > 0)
                    {
                        RenderEntities(targetEntitiesList, false);
                        RenderEntities(targetEntitiesList, true);
                    }

                }
            }
            RenderEntityWithSelectedColor();
        }
        /// <summary>
        /// Collects the document's own set first, at an empty base point with no external color,
        /// then one set per external entry. Add drops any set that turns out empty.
        /// </summary>
        private TargetEntitiesList GetTargetEntitiesList(TargetEntityTypes targetType)
        {
            var result = new TargetEntitiesList();
            result.Add(GetTargetEntities(targetType, null), ValleLia.Math.Point.Empty, 0);
            var document = shadingPanel.ShadingDocument;
            GC.KeepAlive(this);
            foreach (var item in document.ExternalShadingEntitiesList)
            {
                int color;
                // The external color is passed only when the panel enables it. Otherwise 0 is
                // passed, which GetMaterial treats as no external color.
                if (shadingPanel.IsUseExternalColor())
                {
                    color = item.SettingItem.Color.ToArgb();
                }
                else
                {
                    color = 0;
                }
                var setting = item.SettingItem;
                result.Add(GetTargetEntities(targetType, item), setting.BasePoint, (uint)color);
            }
            GC.KeepAlive(this);
            return result;
        }
        /// <summary>
        /// Returns the entity set for one source, where a null item means the document itself.
        /// Scene-comment mode builds a new collection, while the highlight and normal modes return
        /// the existing collections.
        /// </summary>
        private ShadingEntities GetTargetEntities(TargetEntityTypes targetType, ExternalShadingEntities item)
        {
            ShadingEntities result;
            if (targetType == TargetEntityTypes.SceneComment)
            {
                // Remains empty when the panel has no scene-comment targets, so the caller's Add
                // skips it.
                result = new ShadingEntities(true);
                if (shadingPanel.SceneCommentTargets != null)
                {
                    if (item == null)
                    {
                        foreach (var target in shadingPanel.SceneCommentTargets)
                        {
                            // Targets with ExternalID 0 belong to the document, and other targets
                            // match an external entry by its setting ID. IDs that no longer
                            // resolve to an entity are skipped.
                            if (target.ExternalID == 0)
                            {
                                var document = shadingPanel.ShadingDocument;
                                GC.KeepAlive(this);
                                var entity = document.Entities[target.EntityID];
                                if (entity != null)
                                {
                                    result.Add(entity);
                                }
                            }
                        }
                    }
                    else
                    {
                        foreach (var target in shadingPanel.SceneCommentTargets)
                        {
                            if (target.ExternalID == item.SettingItem.ID)
                            {
                                var entity = item.ShadingEntities[target.EntityID];
                                if (entity != null)
                                {
                                    result.Add(entity);
                                }
                            }
                        }
                    }
                }
            }
            else if (targetType == TargetEntityTypes.Highlight)
            {
                if (item == null)
                {
                    var document = shadingPanel.ShadingDocument;
                    GC.KeepAlive(this);
                    result = document.EntitiesBuffer.HighlightEntities;
                }
                else
                {
                    result = item.ShadingEntitiesBuffer.HighlightEntities;
                }
            }
            else
            {
                if (item == null)
                {
                    var document = shadingPanel.ShadingDocument;
                    GC.KeepAlive(this);
                    result = document.Entities;
                }
                else
                {
                    result = item.ShadingEntities;
                }
            }
            GC.KeepAlive(this);
            return result;
        }
        /// <summary>
        /// One vertex-buffer pass: the perforated and textured entities still come from the normal
        /// entity lists, while the remaining geometry is drawn from the prebuilt buffers of the
        /// document and of each external entry. Unlike the per-entity pass, there are no cancel
        /// checks between the stages.
        /// </summary>
        private void RenderEntitiesWithVertexBuffer([MarshalAs(UnmanagedType.U1)] bool alphaRender)
        {
            var normalList = GetTargetEntitiesList(TargetEntityTypes.Normal);
            var bufferList = new TargetEntitiesBufferList();
            var document = shadingPanel.ShadingDocument;
            GC.KeepAlive(this);
            // The document buffer goes first, with an empty base point and color 0, matching the
            // order GetTargetEntitiesList uses.
            bufferList.Add(document.EntitiesBuffer, ValleLia.Math.Point.Empty, 0);
            document = shadingPanel.ShadingDocument;
            GC.KeepAlive(this);
            foreach (var item in document.ExternalShadingEntitiesList)
            {
                int color;
                if (shadingPanel.IsUseExternalColor())
                {
                    color = item.SettingItem.Color.ToArgb();
                }
                else
                {
                    color = 0;
                }
                bufferList.Add(item.ShadingEntitiesBuffer, item.SettingItem.BasePoint, (uint)color);
            }
            if (DirectX.EnabledPerforatedEntity) RenderPerforatedEntities(normalList, alphaRender);
            RenderEntitiesWithVertexBuffer(bufferList, alphaRender);
            RenderEntitiesForTexture(normalList, alphaRender);
        }
        /// <summary>
        /// False whenever no interruptible render is active, so non-interruptible frames are never
        /// cut short.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        private bool CanceledByInterrupt()
        {
            if (interruptRender == null) return false;
            return interruptRender.Cancel;
        }
        /// <summary>
        /// Called with the renderer that is currently recording. Once the flush interval has
        /// passed, it closes and executes the batch, redraws the overlay text and presents the
        /// partial frame, then reopens the renderer for further recording.
        /// </summary>
        private InterruptResult Interrupt(Renderer renderer)
        {
            if (interruptRender == null) return InterruptResult.Non;
            if (!interruptRender.IsFlushTimeOver())
            {
                GC.KeepAlive(this);
                return InterruptResult.Non;
            }
            // When Cancel is returned, the renderer has been ended and not begun again, so the
            // caller must stop recording into it.
            interruptRender.Flush();
            renderer.End();
            renderer.Execute();
            RenderInfomation();
            Present();
            if (interruptRender.Cancel) return InterruptResult.Cancel;
            // A failed Begin is turned into a cancel, so CanceledByInterrupt stops the remaining
            // passes.
            if (!renderer.Begin())
            {
                interruptRender.Cancel = true;
                return InterruptResult.Cancel;
            }
            return InterruptResult.Flushed;
        }
    }
}
