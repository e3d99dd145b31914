/*
 * Works out which draw layers are shown and searchable for the host drawing and its external
 * references, records what has changed since the last save, and prints a layout. The
 * UpdateDisplayOfDrawLayer and UpdateSearchOfDrawLayer overloads combine a database mask, a layout
 * mask and, per viewport, a viewport mask with logical AND; an external reference can instead
 * defer to a viewport in its own database. SetDirty, SetDirtyForFrameExternalReference and
 * SetDirtyForInfiPointsSetting raise flags in temporaryIDs and each set dirtyFlag and autoBackup,
 * while ResetDirty clears only dirtyFlag and records the undo head. Print draws the viewports from
 * last to first with the areas of lower-index viewports cut out, then the frame reference, then
 * every entity against the layout itself.
 */
using ValleLia.Drawing;
using ValleLia.Math;
using ValleLia.Tools;
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Runtime.InteropServices;
using Matrix = ValleLia.Math.Matrix;
using Point = ValleLia.Math.Point;

using PointF = System.Drawing.PointF;
namespace ValleLia.Databases
{
    public partial class Database
    {
        /// <summary>
        /// Recomputes Display only for the listed layer IDs, first on the layout's own draw layers
        /// and then on each viewport's draw layers; IDs that have no DrawLayer in a collection are
        /// skipped.
        /// </summary>
        public void UpdateDisplayOfDrawLayer(uint externalID, UInt32Collection layerIDs, Layout layout)
        {
            Mask mask;
            DrawLayers drawLayers2;
            Mask mask2;
            Database database = null;
            Viewport viewport = null;
            // An externalID of 0 selects the host drawing's masks and draw layers; any other value
            // selects the masks and draw layers kept under that external reference.
            if (externalID == 0u)
            {
                mask2 = this.layerMask;
                mask = layout.LayerMask;
                drawLayers2 = layout.DrawLayers;
            }
            else
            {
                mask2 = this.externalLayerMask.GetMask(externalID);
                mask = layout.ExternalLayerMask.GetMask(externalID);
                drawLayers2 = layout.ExternalDrawLayers[externalID];
                // The referenced database and viewport are captured only when the external
                // reference is loaded, names a nonzero ReferenceViewportID and has
                // ReferenceViewportReferLayer set; otherwise both stay null and only the masks
                // decide.
                ExternalReferenceDatabases.Item c = this.externalReferenceDatabases.Find(externalID);
                if (c != null)
                {
                    ExternalReferenceSetting.Item settingItem = c.SettingItem;
                    uint referenceViewportID = settingItem.ReferenceViewportID;
                    if (referenceViewportID != 0u && settingItem.ReferenceViewportReferLayer)
                    {
                        database = c.Database;
                        viewport = database.viewports[referenceViewportID];
                    }
                }
            }
            // The layout-level result is database mask AND layout mask, for example shown in the
            // database but hidden in the layout gives false; the referenced-viewport rule does not
            // apply at this level.
            if (drawLayers2 != null)
            {
                foreach (uint layerID in layerIDs)
                {
                    DrawLayer drawLayer = drawLayers2[layerID];
                    if (drawLayer != null)
                    {
                        drawLayer.Display = (mask2.get_Display(drawLayer.ID) && mask.get_Display(drawLayer.ID));
                    }
                }
            }
            // Each viewport adds its own mask as a third AND term, so a layer is shown in a
            // viewport only if the database, the layout and that viewport all show it.
            foreach (Viewport viewport2 in layout.ViewportList.List)
            {
                Mask mask3;
                DrawLayers drawLayers3;
                if (externalID == 0u)
                {
                    mask3 = viewport2.LayerMask;
                    drawLayers3 = viewport2.DrawLayers;
                }
                else
                {
                    mask3 = viewport2.ExternalLayerMask.GetMask(externalID);
                    drawLayers3 = viewport2.ExternalDrawLayers[externalID];
                }
                if (drawLayers3 != null)
                {
                    foreach (uint layerID2 in layerIDs)
                    {
                        DrawLayer drawLayer2 = drawLayers3[layerID2];
                        if (drawLayer2 != null)
                        {
                            // When a referenced viewport was captured, a layer that is hidden
                            // there is forced hidden here whatever the three masks say; if it is
                            // shown there, the masks still decide.
                            if (database != null && viewport != null && !database.IsOriginalLayerDisplay(drawLayer2.ID, viewport))
                            {
                                drawLayer2.Display = false;
                            }
                            else
                            {
                                drawLayer2.Display = (mask2.get_Display(drawLayer2.ID) && mask.get_Display(drawLayer2.ID) && mask3.get_Display(drawLayer2.ID));
                            }
                        }
                    }
                }
            }
            // GC.KeepAlive keeps this instance reachable up to this point; the same call recurs
            // throughout the file.
            GC.KeepAlive(this);
        }
        /// <summary>
        /// Same rules as the overload above, but every draw layer present in each collection is
        /// recomputed instead of a chosen list of IDs.
        /// </summary>
        public void UpdateDisplayOfDrawLayer(uint externalID, Layout layout)
        {
            DrawLayers drawLayers2;
            Mask mask;
            Mask mask2;
            Database database = null;
            Viewport viewport = null;
            if (externalID == 0u)
            {
                mask2 = this.layerMask;
                mask = layout.LayerMask;
                drawLayers2 = layout.DrawLayers;
            }
            else
            {
                mask2 = this.externalLayerMask.GetMask(externalID);
                mask = layout.ExternalLayerMask.GetMask(externalID);
                drawLayers2 = layout.ExternalDrawLayers[externalID];
                ExternalReferenceDatabases.Item c = this.externalReferenceDatabases.Find(externalID);
                if (c != null)
                {
                    ExternalReferenceSetting.Item settingItem = c.SettingItem;
                    uint referenceViewportID = settingItem.ReferenceViewportID;
                    if (referenceViewportID != 0u && settingItem.ReferenceViewportReferLayer)
                    {
                        database = c.Database;
                        viewport = database.viewports[referenceViewportID];
                    }
                }
            }
            if (drawLayers2 != null)
            {
                // Iterates Values directly, so no null check is made here, unlike the ID lookup in
                // the list-based overload.
                foreach (DrawLayer value in drawLayers2.Values)
                {
                    value.Display = (mask2.get_Display(value.ID) && mask.get_Display(value.ID));
                }
            }
            foreach (Viewport viewport2 in layout.ViewportList.List)
            {
                Mask mask3;
                DrawLayers drawLayers3;
                if (externalID == 0u)
                {
                    mask3 = viewport2.LayerMask;
                    drawLayers3 = viewport2.DrawLayers;
                }
                else
                {
                    mask3 = viewport2.ExternalLayerMask.GetMask(externalID);
                    drawLayers3 = viewport2.ExternalDrawLayers[externalID];
                }
                if (drawLayers3 != null)
                {
                    foreach (DrawLayer value2 in drawLayers3.Values)
                    {
                        if (database != null && viewport != null && !database.IsOriginalLayerDisplay(value2.ID, viewport))
                        {
                            value2.Display = false;
                        }
                        else
                        {
                            value2.Display = (mask2.get_Display(value2.ID) && mask.get_Display(value2.ID) && mask3.get_Display(value2.ID));
                        }
                    }
                }
            }
            GC.KeepAlive(this);
        }
        /// <summary>
        /// Mirror of the list-based display update, using the Search bits of the masks and
        /// IsOriginalLayerSearch, and writing DrawLayer.Search.
        /// </summary>
        public void UpdateSearchOfDrawLayer(uint externalID, UInt32Collection layerIDs, Layout layout)
        {
            Mask mask;
            DrawLayers drawLayers2;
            Mask mask2;
            Database database = null;
            Viewport viewport = null;
            if (externalID == 0u)
            {
                mask2 = this.layerMask;
                mask = layout.LayerMask;
                drawLayers2 = layout.DrawLayers;
            }
            else
            {
                mask2 = this.externalLayerMask.GetMask(externalID);
                mask = layout.ExternalLayerMask.GetMask(externalID);
                drawLayers2 = layout.ExternalDrawLayers[externalID];
                ExternalReferenceDatabases.Item c = this.externalReferenceDatabases.Find(externalID);
                if (c != null)
                {
                    ExternalReferenceSetting.Item settingItem = c.SettingItem;
                    uint referenceViewportID = settingItem.ReferenceViewportID;
                    if (referenceViewportID != 0u && settingItem.ReferenceViewportReferLayer)
                    {
                        database = c.Database;
                        viewport = database.viewports[referenceViewportID];
                    }
                }
            }
            if (drawLayers2 != null)
            {
                foreach (uint layerID in layerIDs)
                {
                    DrawLayer drawLayer = drawLayers2[layerID];
                    if (drawLayer != null)
                    {
                        drawLayer.Search = (mask2.get_Search(drawLayer.ID) && mask.get_Search(drawLayer.ID));
                    }
                }
            }
            foreach (Viewport viewport2 in layout.ViewportList.List)
            {
                Mask mask3;
                DrawLayers drawLayers3;
                if (externalID == 0u)
                {
                    mask3 = viewport2.LayerMask;
                    drawLayers3 = viewport2.DrawLayers;
                }
                else
                {
                    mask3 = viewport2.ExternalLayerMask.GetMask(externalID);
                    drawLayers3 = viewport2.ExternalDrawLayers[externalID];
                }
                if (drawLayers3 != null)
                {
                    foreach (uint layerID2 in layerIDs)
                    {
                        DrawLayer drawLayer2 = drawLayers3[layerID2];
                        if (drawLayer2 != null)
                        {
                            // A layer that cannot be searched in the referenced viewport is made
                            // unsearchable here, overriding the masks.
                            if (database != null && viewport != null && !database.IsOriginalLayerSearch(drawLayer2.ID, viewport))
                            {
                                drawLayer2.Search = false;
                            }
                            else
                            {
                                drawLayer2.Search = (mask2.get_Search(drawLayer2.ID) && mask.get_Search(drawLayer2.ID) && mask3.get_Search(drawLayer2.ID));
                            }
                        }
                    }
                }
            }
            GC.KeepAlive(this);
        }
        /// <summary>
        /// Recomputes Search for every draw layer of the layout and of each viewport, with the same
        /// AND and override rules as the display version.
        /// </summary>
        public void UpdateSearchOfDrawLayer(uint externalID, Layout layout)
        {
            DrawLayers drawLayers2;
            Mask mask;
            Mask mask2;
            Database database = null;
            Viewport viewport = null;
            if (externalID == 0u)
            {
                mask2 = this.layerMask;
                mask = layout.LayerMask;
                drawLayers2 = layout.DrawLayers;
            }
            else
            {
                mask2 = this.externalLayerMask.GetMask(externalID);
                mask = layout.ExternalLayerMask.GetMask(externalID);
                drawLayers2 = layout.ExternalDrawLayers[externalID];
                ExternalReferenceDatabases.Item c = this.externalReferenceDatabases.Find(externalID);
                if (c != null)
                {
                    ExternalReferenceSetting.Item settingItem = c.SettingItem;
                    uint referenceViewportID = settingItem.ReferenceViewportID;
                    if (referenceViewportID != 0u && settingItem.ReferenceViewportReferLayer)
                    {
                        database = c.Database;
                        viewport = database.viewports[referenceViewportID];
                    }
                }
            }
            if (drawLayers2 != null)
            {
                foreach (DrawLayer value in drawLayers2.Values)
                {
                    value.Search = (mask2.get_Search(value.ID) && mask.get_Search(value.ID));
                }
            }
            foreach (Viewport viewport2 in layout.ViewportList.List)
            {
                Mask mask3;
                DrawLayers drawLayers3;
                if (externalID == 0u)
                {
                    mask3 = viewport2.LayerMask;
                    drawLayers3 = viewport2.DrawLayers;
                }
                else
                {
                    mask3 = viewport2.ExternalLayerMask.GetMask(externalID);
                    drawLayers3 = viewport2.ExternalDrawLayers[externalID];
                }
                if (drawLayers3 != null)
                {
                    foreach (DrawLayer value2 in drawLayers3.Values)
                    {
                        if (database != null && viewport != null && !database.IsOriginalLayerSearch(value2.ID, viewport))
                        {
                            value2.Search = false;
                        }
                        else
                        {
                            value2.Search = (mask2.get_Search(value2.ID) && mask.get_Search(value2.ID) && mask3.get_Search(value2.ID));
                        }
                    }
                }
            }
            GC.KeepAlive(this);
        }
        /// <summary>
        /// Asks the document to refresh auto hidden lines for viewports that use them.
        /// </summary>
        public void UpdateAutoHiddenLines()
        {
            // The refresh is skipped only when ShowClipHideEntity is on and the database is in
            // check mode at the same time; either condition alone still lets it run.
            if (!Application.StaticSettings.ShowClipHideEntity || !this.CheckMode)
            {
                foreach (Viewport viewport in this.viewports.Values)
                {
                    // Only viewports on the active layout are refreshed here, in Updating mode,
                    // and those with IsAnyUpdateDrawEntity set are skipped; Print handles inactive
                    // layouts itself in Printing mode.
                    if (viewport.AutoHiddenLine && viewport.Layout.IsActive && !viewport.IsAnyUpdateDrawEntity)
                    {
                        this.document.UpdateAutoHiddenLines(viewport.ID, UpdateAutoHiddenLinesMode.Updating);
                    }
                }
                GC.KeepAlive(this);
            }
        }
        /// <summary>
        /// Reports whether an external reference is currently loaded: Referring when it is,
        /// NotRefer when it is configured but has no loaded database, None when the ID is unknown.
        /// </summary>
        public ExternalReferenceStatus GetExternalReferenceStatus(uint externalID)
        {
            ExternalReferenceStatus result;
            // ID 0 stands for the host drawing itself, which always counts as Referring.
            if (externalID == 0u)
            {
                result = ExternalReferenceStatus.Referring;
            }
            else if (this.externalReferenceSetting.ContainsID(externalID))
            {
                // The setting and the loaded databases are separate collections, so an ID can be
                // configured without being loaded.
                if (this.externalReferenceDatabases.Contains(externalID))
                {
                    GC.KeepAlive(this);
                    result = ExternalReferenceStatus.Referring;
                }
                else
                {
                    result = ExternalReferenceStatus.NotRefer;
                }
            }
            else
            {
                result = ExternalReferenceStatus.None;
            }
            return result;
        }
        /// <summary>
        /// Each true argument raises the matching flag in temporaryIDs; a false argument leaves its
        /// flag as it was, so this call can only set flags, never clear them.
        /// </summary>
        public void SetDirty([MarshalAs(UnmanagedType.U1)] bool settings, [MarshalAs(UnmanagedType.U1)] bool externalReferenceSetting, [MarshalAs(UnmanagedType.U1)] bool movieScenes, [MarshalAs(UnmanagedType.U1)] bool scenes, [MarshalAs(UnmanagedType.U1)] bool calculations)
        {
            if (settings)
            {
                this.temporaryIDs.Settings = true;
            }
            if (externalReferenceSetting)
            {
                this.temporaryIDs.ExternalReferenceSetting = true;
            }
            if (movieScenes)
            {
                this.temporaryIDs.MovieScenes = true;
            }
            if (scenes)
            {
                this.temporaryIDs.Scenes = true;
            }
            if (calculations)
            {
                this.temporaryIDs.Calculations = true;
            }
            // The document is marked dirty and due for auto backup whatever arguments were passed.
            this.dirtyFlag = true;
            this.autoBackup = true;
        }
        /// <summary>
        /// Shorthand that marks settings and/or the external reference setting while leaving the
        /// movie scene, scene and calculation flags untouched.
        /// </summary>
        public void SetDirty([MarshalAs(UnmanagedType.U1)] bool settings, [MarshalAs(UnmanagedType.U1)] bool externalReferenceSetting)
        {
            this.SetDirty(settings, externalReferenceSetting, false, false, false);
        }
        /// <summary>
        /// Marks the document dirty and due for auto backup without raising any part flag in
        /// temporaryIDs.
        /// </summary>
        public void SetDirty()
        {
            this.dirtyFlag = true;
            this.autoBackup = true;
        }
        /// <summary>
        /// Marks the frame external reference setting, and the settings, as changed; reload
        /// additionally asks for the frame reference databases to be loaded again.
        /// </summary>
        public void SetDirtyForFrameExternalReference([MarshalAs(UnmanagedType.U1)] bool reload)
        {
            if (reload)
            {
                this.temporaryIDs.ReloadFrameExternalReferenceDatabases = true;
            }
            this.temporaryIDs.UpdateFrameExternalReferenceSetting = true;
            this.temporaryIDs.Settings = true;
            this.dirtyFlag = true;
            this.autoBackup = true;
        }
        /// <summary>
        /// Marks the infinite point setting as changed, together with the document-wide dirty and
        /// auto backup flags.
        /// </summary>
        public void SetDirtyForInfiPointsSetting()
        {
            this.temporaryIDs.InfiPointsSetting = true;
            this.dirtyFlag = true;
            this.autoBackup = true;
        }
        /// <summary>
        /// Clears dirtyFlag but leaves autoBackup and the temporaryIDs flags as they are.
        /// </summary>
        public void ResetDirty()
        {
            this.dirtyFlag = false;
            // Records the current undo head as the position where the document matched its saved
            // state.
            this.undoNotDirtyPosition = this.undo.Head;
            GC.KeepAlive(this);
        }
        /// <summary>
        /// The marker flag is separate from dirtyFlag; setting or clearing it affects neither
        /// dirtyFlag nor autoBackup.
        /// </summary>
        public void SetMarkerDirty()
        {
            this.markerDirtyFlag = true;
        }
        public void ResetMarkerDirty()
        {
            this.markerDirtyFlag = false;
        }
        /// <summary>
        /// Records a parts item as changed by adding a key to temporaryIDs.
        /// </summary>
        public void AddPartsItemToTemporary(PartsItem partsItem)
        {
            // Items that need a revision are keyed by full ID plus sheet revision, so each
            // revision gets its own entry.
            if (partsItem.IsNeedRevision())
            {
                // For example FullID "P1" with SheetRevisionID 2 gives the key "P1\2".
                string value = partsItem.FullID + "\\";
                value += partsItem.SheetRevisionID;
                this.temporaryIDs.AddPartsFullID(value);
                GC.KeepAlive(this);
            }
            else
            {
                // Items without revisions use their full ID alone as the key.
                string partsFullID = partsItem.FullID;
                this.temporaryIDs.AddPartsFullID(partsFullID);
                GC.KeepAlive(this);
            }
            GC.KeepAlive(this);
        }
        /// <summary>
        /// Adds every item in the folder by its ID; IDs that GetPartsItem cannot resolve are
        /// skipped.
        /// </summary>
        public void AddPartsItemToTemporary(PartsFolder partsFolder)
        {
            foreach (string item in partsFolder.ItemIDs)
            {
                PartsItem partsItem = partsFolder.GetPartsItem(item);
                if (partsItem != null)
                {
                    this.AddPartsItemToTemporary(partsItem);
                }
            }
        }
        /// <summary>
        /// Adds the items of every folder on the sheet through the folder overload, skipping folder
        /// IDs that do not resolve.
        /// </summary>
        public void AddPartsItemToTemporary(PartsSheet partsSheet)
        {
            foreach (string folderID in partsSheet.FolderIDs)
            {
                PartsFolder partsFolder = partsSheet.GetPartsFolder(folderID);
                if (partsFolder != null)
                {
                    this.AddPartsItemToTemporary(partsFolder);
                }
            }
        }
        /// <summary>
        /// Adds the given ID as is, with no revision suffix appended.
        /// </summary>
        public void AddPartsItemToTemporary(string partsFullID)
        {
            this.temporaryIDs.AddPartsFullID(partsFullID);
            GC.KeepAlive(this);
        }
        /// <summary>
        /// Prints one layout in three passes: each viewport's model content, then the frame
        /// external reference, then the entities placed directly on the layout.
        /// </summary>
        public void Print(DrawingResource drawingResource)
        {
            // Layout draw layers are refreshed before anything is drawn; each viewport's layers
            // are refreshed just before that viewport is drawn.
            this.UpdateDrawLayer(drawingResource.Layout, false);
            // Viewports are visited from the last index down to 0, and Cancel is checked before
            // each one; a cancel stops the remaining viewports but the frame and layout passes
            // after the loop still run.
            int viewportIndex = drawingResource.Layout.ViewportList.Count - 1;
            if (viewportIndex >= 0)
            {
                while (!drawingResource.Cancel)
                {
                    Viewport viewport = drawingResource.Layout.ViewportList[viewportIndex];
                    this.UpdateDrawLayer(viewport, false);
                    GraphicsState gState = drawingResource.Graphics.Save();
                    // Each lower-index viewport that is not NonBackground has its area excluded
                    // from the clip, so those areas stay free for the viewports drawn later; with
                    // three viewports, index 2 is clipped by 1 and 0, while index 0 is clipped by
                    // none.
                    int lowerIndex = viewportIndex - 1;
                    if (viewportIndex >= 1)
                    {
                        do
                        {
                            Viewport viewport2 = drawingResource.Layout.ViewportList[lowerIndex];
                            if (!viewport2.NonBackground)
                            {
                                viewport2.ExcludeClipTo(drawingResource.Graphics);
                            }
                            lowerIndex--;
                        }
                        while (lowerIndex >= 0);
                    }
                    // The viewport's own hollow area is excluded as well, on top of the saved
                    // state that is restored after this viewport.
                    viewport.ExcludeHollowTo(drawingResource.Graphics);
                    // If BeginDraw refuses, the viewport is skipped but the graphics state is
                    // still restored below.
                    if (viewport.BeginDraw(drawingResource))
                    {
                        viewport.IsFitArchiBaseLine = drawingResource.IsPrintFitArchiBaseLine;
                        viewport.IsPrintFloating = drawingResource.IsPrintFloating;
                        viewport.PrintBounds = drawingResource.PrintBounds;
                        viewport.PrintMargin = drawingResource.PrintMargin;
                        // Auto hidden lines on inactive layouts are rebuilt here in Printing mode,
                        // since UpdateAutoHiddenLines only handles the active layout.
                        if (viewport.AutoHiddenLine && !viewport.Layout.IsActive)
                        {
                            this.document.UpdateAutoHiddenLines(viewport.ID, UpdateAutoHiddenLinesMode.Printing);
                        }
                        // Stacking order inside a viewport: entities flagged BehindExternal first,
                        // then external references, then all remaining entities.
                        DrawEntities drawEntities = new DrawEntities();
                        foreach (DbEntity value in this.entities.Values)
                        {
                            if (value.BehindExternal)
                            {
                                viewport.SetDrawFlowDirection(drawingResource.DrawFlowDirection);
                                viewport.CreateDrawEntityMode = CreateDrawEntityMode.Matrix;
                                GC.KeepAlive(this);
                                DrawEntity drawEntity = this.CreateDrawEntity(viewport, value, false);
                                if (drawEntity != null)
                                {
                                    drawEntities.Add(drawEntity);
                                }
                            }
                        }
                        drawEntities.Draw(drawingResource);
                        drawEntities.DeleteAll();
                        // External references are drawn from the last loaded one to the first.
                        for (int referenceIndex = this.externalReferenceDatabases.Count - 1; referenceIndex >= 0; referenceIndex--)
                        {
                            ExternalReferenceDatabases.Item c = this.externalReferenceDatabases[referenceIndex];
                            viewport.SetDrawFlowDirection(drawingResource.DrawFlowDirection);
                            DrawEntities drawEntities2 = c.Database.CreateExternalDrawEntities(CreateDrawEntityMode.Matrix, viewport, c.SettingItem, false, null);
                            if (drawEntities2.Count > 0)
                            {
                                // The external database's patterns replace the current ones while
                                // its entities draw and are put back afterwards.
                                PatternsEx patternsEx = drawingResource.Patterns;
                                drawingResource.Patterns = c.Database.patterns;
                                // External colour is used only when NotUseExternalColor is off and
                                // the setting colour's ARGB is nonzero; otherwise entities keep
                                // their own colours.
                                if (!drawingResource.NotUseExternalColor && c.SettingItem.Color.ToArgb() != 0)
                                {
                                    drawingResource.EnabledExternalColor = true;
                                    // A setting colour whose ARGB is -1 is printed as black; any
                                    // other nonzero colour is used unchanged.
                                    if (c.SettingItem.Color.ToArgb() == -1)
                                    {
                                        Color white = Color.Black;
                                        drawingResource.ExternalColor = white;
                                    }
                                    else
                                    {
                                        drawingResource.ExternalColor = c.SettingItem.Color;
                                    }
                                }
                                else
                                {
                                    drawingResource.EnabledExternalColor = false;
                                }
                                Point empty = Point.Empty;
                                // A nonzero base point shifts the reference while it is drawn; an
                                // empty base point draws it in place.
                                if (c.SettingItem.BasePoint != empty)
                                {
                                    Matrix toPaperMatrix = viewport.ToPaperMatrix;
                                    // The base point is taken into paper coordinates through
                                    // ToPaperMatrix and then multiplied by the viewport scale.
                                    Point point = c.SettingItem.BasePoint * toPaperMatrix * viewport.Scale;
                                    PointF pointF = (PointF)point;
                                    // The Y sign is flipped between the point and the graphics
                                    // offset: a point of (10, 5) translates the graphics by (10,
                                    // -5).
                                    float y = -pointF.Y;
                                    drawingResource.Graphics.TranslateTransform(pointF.X, y);
                                    float dx = -pointF.X;
                                    // The margin clip bounds move by the opposite offset, (-10, 5)
                                    // in that example, so the clip stays where it was on the page
                                    // while the origin is shifted.
                                    drawingResource.MoveMarginClipBounds(dx, pointF.Y);
                                    drawingResource.UpdateClipBounds();
                                    drawEntities2.Draw(drawingResource);
                                    // After drawing, both the translation and the clip move are
                                    // reversed so the next reference starts from the unshifted
                                    // state.
                                    float dx2 = -pointF.X;
                                    drawingResource.Graphics.TranslateTransform(dx2, pointF.Y);
                                    float dy = -pointF.Y;
                                    drawingResource.MoveMarginClipBounds(pointF.X, dy);
                                    drawingResource.UpdateClipBounds();
                                }
                                else
                                {
                                    drawEntities2.Draw(drawingResource);
                                }
                                // Pattern restore happens only inside this branch because the swap
                                // is made only when there is something to draw.
                                drawEntities2.DeleteAll();
                                drawingResource.Patterns = patternsEx;
                            }
                        }
                        DrawEntities drawEntities3 = new DrawEntities();
                        foreach (DbEntity value2 in this.entities.Values)
                        {
                            if (!value2.BehindExternal)
                            {
                                viewport.SetDrawFlowDirection(drawingResource.DrawFlowDirection);
                                viewport.CreateDrawEntityMode = CreateDrawEntityMode.Matrix;
                                GC.KeepAlive(this);
                                DrawEntity drawEntity2 = this.CreateDrawEntity(viewport, value2, false);
                                if (drawEntity2 != null)
                                {
                                    drawEntities3.Add(drawEntity2);
                                }
                            }
                        }
                        drawEntities3.Draw(drawingResource);
                        drawEntities3.DeleteAll();
                        // EndDraw closes the drawing opened by BeginDraw before the print-only
                        // flags are reset.
                        viewport.EndDraw(drawingResource);
                        // Only IsFitArchiBaseLine and IsPrintFloating are reset here; PrintBounds
                        // and PrintMargin keep the values set for printing.
                        viewport.IsFitArchiBaseLine = false;
                        viewport.IsPrintFloating = false;
                        // Auto hidden entities built for printing on an inactive layout are
                        // cleared again once this viewport is finished.
                        if (viewport.AutoHiddenLine && !viewport.Layout.IsActive && viewport.IsAnyUpdateDrawEntity)
                        {
                            viewport.ClearAutoHiddenEntities();
                        }
                    }
                    // Restoring the saved state removes this viewport's clip exclusions before the
                    // next viewport is processed.
                    drawingResource.Graphics.Restore(gState);
                    viewportIndex--;
                    if (viewportIndex < 0)
                    {
                        break;
                    }
                }
            }
            // Clip bounds are recomputed from the layout after the viewport pass, before the frame
            // and layout entities are drawn.
            drawingResource.UpdateClipBounds();
            // The frame reference is drawn only when a frame database is loaded and this layout
            // has an entry in ReferenceLayouts.
            if (this.frameExternalReferenceDatabase != null)
            {
                uint key = drawingResource.Layout.ID;
                if (this.frameExternalReferenceSetting.ReferenceLayouts.ContainsKey(key))
                {
                    uint key2 = drawingResource.Layout.ID;
                    uint iD = this.frameExternalReferenceSetting.ReferenceLayouts[key2].ID;
                    DrawEntities drawEntities4 = this.frameExternalReferenceDatabase.CreateExternalDrawEntities(CreateDrawEntityMode.Matrix, drawingResource.Layout, iD);
                    if (drawEntities4.Count > 0)
                    {
                        PatternsEx patternsEx2 = drawingResource.Patterns;
                        drawingResource.Patterns = this.frameExternalReferenceDatabase.patterns;
                        // Frame entities always print in their own colours, with external colour
                        // switched off.
                        drawingResource.EnabledExternalColor = false;
                        drawEntities4.Draw(drawingResource);
                        drawEntities4.DeleteAll();
                        drawingResource.Patterns = patternsEx2;
                    }
                }
            }
            // Every entity is drawn once more against the layout itself, whatever its
            // BehindExternal flag, and this pass comes last so it lies on top of the viewports and
            // the frame.
            DrawEntities drawEntities5 = new DrawEntities();
            foreach (DbEntity value3 in this.entities.Values)
            {
                // The layout is used through IDrawingSurface so the same CreateDrawEntity call
                // serves both viewports and layouts.
                IDrawingSurface layout = drawingResource.Layout;
                layout.CreateDrawEntityMode = CreateDrawEntityMode.Matrix;
                GC.KeepAlive(this);
                DrawEntity drawEntity3 = this.CreateDrawEntity(layout, value3, false);
                if (drawEntity3 != null)
                {
                    drawEntities5.Add(drawEntity3);
                }
            }
            drawEntities5.Draw(drawingResource);
            drawEntities5.DeleteAll();
            GC.KeepAlive(this);
        }
    }
}
