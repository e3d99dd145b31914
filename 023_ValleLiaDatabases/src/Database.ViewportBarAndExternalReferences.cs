/*
 * Extends Database with the operations that drive viewport bars, forward requests to the shading
 * panel, and load or drop externally referenced databases. Viewport bars are addressed by an index
 * into the document's viewport panels. Most bar methods fetch that panel and return quietly when
 * it is null. They then change the viewport's view, scale, origin and hidden-entity lists, and
 * call the four-argument UpdateViewportBar to redraw and, when asked, refit the drawing range.
 * UpdateExternalReferenceDatabases reconciles externalReferenceDatabases with
 * externalReferenceSetting: it prunes stale entries, picks which enabled items to load, loads each
 * one inside one cloud-storage batch, records a status message on every item, and then rebuilds
 * the sort order and zones. Many methods end with GC.KeepAlive(this), which keeps the instance
 * reachable up to that point of the call.
 */
namespace ValleLia.Databases
{
    using static ValleLia.Application;
    using PointF = System.Drawing.PointF;
    using Rectangle = System.Drawing.Rectangle;
    using ValleLia.Drawing;
    using ValleLia.Forms;
    using ValleLia.Math;
    using ValleLia.Primitives;
    using ValleLia.Shading;
    using ValleLia.Tools;
    using ValleLia.Web;
    using ValleLia.Web.CloudStorage;
    using System;
    using System.Collections.Generic;
    using System.Drawing;
    using System.IO;
    using System.Runtime.InteropServices;
    using Point = ValleLia.Math.Point;
    using View = ValleLia.Math.View;

    public partial class Database
    {
        /// <summary>
        /// Flags the shading document for an entity refresh and redraws it, but only when the
        /// viewport it currently shows belongs to the given layout. With no shading document,
        /// nothing happens.
        /// </summary>
        public void SetUpdateShadingEntityByLayout(uint layoutID)
        {
            if (this.shadingDocument != null)
            {
                // The shading document stores only a viewport ID, so it is resolved through the
                // viewports lookup to reach the viewport's layout.
                Viewport p = this.viewports[this.shadingDocument.ViewportID];
                if (p != null && p.LayoutID == layoutID)
                {
                    this.shadingDocument.UpdateShadingEntity = true;
                    this.RedrawShading();
                }
            }
        }

        /// <summary>
        /// Like the wrappers that follow, this passes the call to the matching ShadingPanel method
        /// and does nothing else when the panel is null.
        /// </summary>
        public void ShadingMovieFrameInit()
        {
            if (this.ShadingPanel != null)
            {
                this.ShadingPanel.InitializeMovieFrame();
            }
            GC.KeepAlive(this);
        }

        public void InterferenceMovieFrameUpdate()
        {
            // The database is marked dirty before the panel check, so the dirty state changes even
            // when there is no panel to update.
            this.SetDirty(false, false, true, false, false);
            if (this.ShadingPanel != null)
            {
                this.ShadingPanel.UpdateInterferenceMovieFrame();
            }
            GC.KeepAlive(this);
        }

        public void ShadingPartsOutlineUpdate()
        {
            if (this.ShadingPanel != null)
            {
                this.ShadingPanel.UpdatePartsOutline();
            }
            GC.KeepAlive(this);
        }

        public void ShadingPartsOutlinePropertiesUpdate(PartsProperties properties)
        {
            if (this.ShadingPanel != null)
            {
                this.ShadingPanel.UpdatePartsOutlineProperties(properties);
            }
            GC.KeepAlive(this);
        }

        public void ShadingScenePanelUpdate(string selectSceneGuid, string tabName)
        {
            if (this.ShadingPanel != null)
            {
                this.ShadingPanel.ShadingScenePanelUpdate(selectSceneGuid, tabName);
            }
            GC.KeepAlive(this);
        }

        public void ShadingPanelPartsSearch(Box boundingBox, double distance)
        {
            if (this.ShadingPanel != null)
            {
                this.ShadingPanel.ShadingPanelPartsSearch(boundingBox, distance);
            }
            GC.KeepAlive(this);
        }

        /// <summary>
        /// This overload and the next two differ only in what they fit to: several boxes, one box,
        /// or a point with a sweep flag. Each is handed unchanged to the panel.
        /// </summary>
        public void ShadingPanelEntityFit(Box[] boundingBoxes, double distance, [MarshalAs(UnmanagedType.U1)] bool autoDirection)
        {
            if (this.ShadingPanel != null)
            {
                this.ShadingPanel.ShadingPanelEntityFit(boundingBoxes, distance, autoDirection);
            }
            GC.KeepAlive(this);
        }

        public void ShadingPanelEntityFit(Box boundingBox, double distance, [MarshalAs(UnmanagedType.U1)] bool autoDirection)
        {
            if (this.ShadingPanel != null)
            {
                this.ShadingPanel.ShadingPanelEntityFit(boundingBox, distance, autoDirection);
            }
            GC.KeepAlive(this);
        }

        /// <summary>
        /// Before fitting to a shading view, switches the shading document to the given viewport
        /// and requests an entity refresh, so the fit runs against the entities of that viewport.
        /// </summary>
        public void ShadingPanelEntityFit(ShadingView view, uint viewportID)
        {
            if (this.ShadingPanel != null)
            {
                ShadingDocument d = this.shadingDocument;
                // Only a change of viewport triggers SetUpdateShadingEntity, so repeated fits on
                // the same viewport don't ask for the entities to be rebuilt.
                if (d.ViewportID != viewportID)
                {
                    d.ViewportID = viewportID;
                    this.SetUpdateShadingEntity();
                }
                this.ShadingPanel.ShadingPanelEntityFit(view);
            }
            GC.KeepAlive(this);
        }

        public void ShadingPanelEntityFit(Point point, double distance, [MarshalAs(UnmanagedType.U1)] bool sweep)
        {
            if (this.ShadingPanel != null)
            {
                this.ShadingPanel.ShadingPanelEntityFit(point, distance, sweep);
            }
            GC.KeepAlive(this);
        }

        public void ResetHighlightOfShadingEntitiesBuffer()
        {
            // A nonzero externalID marks an external-reference database, so the reset is delegated
            // to the parent database. The parent then clears both its main shading document and
            // the document of each viewport bar.
            if (this.externalID != 0)
            {
                Database d = this.parentDatabase;
                if (d != null)
                {
                    d.ResetHighlightOfShadingEntitiesBuffer();
                }
            }
            else
            {
                ShadingDocument s = this.shadingDocument;
                if (s != null)
                {
                    s.ResetHighlightOfShadingEntitiesBuffer();
                }

                // Slots of shadingInfosOfViewportBar can be null for bars that have no shading,
                // and those slots are skipped.
                for (int i = 0; i < this.shadingInfosOfViewportBar.Length; ++i)
                {
                    ShadingInfo info = this.shadingInfosOfViewportBar[i];
                    if (info != null)
                    {
                        info.ShadingDocument.ResetHighlightOfShadingEntitiesBuffer();
                    }
                }
            }
            GC.KeepAlive(this);
        }

        /// <summary>
        /// Reads the view straight from the viewport held by the panel at index no.
        /// </summary>
        public View GetViewportBarView(int no)
        {
            View view = this.document.get_ViewportPanel(no).Viewport.View;
            GC.KeepAlive(this);
            return view;
        }

        /// <summary>
        /// Redraws viewport bar no. When updateRange is true, it also refits the drawing range to
        /// the viewport's fit range plus any extra points, centres the orbit origin on that range,
        /// and sets the viewport's range to the panel's client area. Without updateRange, it only
        /// asks the panel to redraw its layout. UpdateState runs in both cases.
        /// </summary>
        public void UpdateViewportBar(int no, [MarshalAs(UnmanagedType.U1)] bool updateRange, [MarshalAs(UnmanagedType.U1)] bool preprocessing, PointArray pointsIncludeFitRange)
        {
            ViewportPanel p = this.document.get_ViewportPanel(no);
            if (p == null)
            {
                GC.KeepAlive(this);
                return;
            }

            // The counter is advanced on every call, refit or not, before the draw entities are
            // rebuilt from this viewport.
            ++(p.Viewport.HiddenLineNo);

            this.UpdateDrawEntity(p.Viewport, preprocessing, false, false);
            if (updateRange)
            {
                RectangleF r = new RectangleF();
                // If no fit range is found, the range starts empty, so only the extra points below
                // shape it.
                if (!p.Viewport.GetFitRangeForViewportBar(0.0f, 0.1f, ref r))
                {
                    r = RectangleF.Empty;
                }

                if (pointsIncludeFitRange != null)
                {
                    // Each extra point is taken into paper space by the viewport's paper matrix,
                    // multiplied by its scale, and joined to the range as a zero-size rectangle.
                    // For example, range (0,0,10,10) joined with point (15,5) becomes (0,0,15,10).
                    foreach (Point pt in pointsIncludeFitRange)
                    {
                        pt.op_MultiplicationAssignment(p.Viewport.ToPaperMatrix);
                        pt.op_MultiplicationAssignment(p.Viewport.Scale);

                        PointF pf = pt.op_Implicit();
                        RectangleF rectF = new RectangleF(pf, SizeF.Empty);
                        r = RectangleF.Union(r, rectF);
                    }
                }

                // An inactive layout is activated and its drawing panel enabled before the range
                // is set, which is the reverse of what DeactiveViewportBar does.
                if (!p.Layout.IsActive)
                {
                    p.Layout.Active();
                    p.EnabledDrawingPanel = true;
                }
                p.DrawingPanel.SetDrawRange(r, false);

                // The orbit origin keeps its paper-space conversion but has X and Y moved to the
                // centre of the fitted range, and is then converted back to model space. For
                // example, r = (10, 20, 100, 40) gives a centre of (60, 40).
                Point orbitOrigin = p.Viewport.PointToPaper(p.OrbitOrigin);
                orbitOrigin.X = r.X + r.Width * 0.5;
                orbitOrigin.Y = r.Y + r.Height * 0.5;
                Point model = p.Viewport.PointToModel(orbitOrigin);
                p.OrbitOrigin = model;

                // The client rectangle grows by one pixel on each side before it is converted to
                // paper space, so (0, 0, 200, 100) becomes (-1, -1, 202, 102). The viewport range
                // therefore slightly exceeds the visible area.
                Rectangle rect = p.DrawingPanel.ClientRectangle;
                rect.X -= 1;
                rect.Y -= 1;
                rect.Width += 2;
                rect.Height += 2;
                RectangleF newRange = p.DrawingPanel.RectangleToPaper(rect);
                p.Viewport.Range = newRange;
            }
            else
            {
                // Without a refit, the existing range stays and the panel only redraws its layout.
                p.DrawingPanel.SetRedrawLayout(true);
            }

            p.UpdateState();

            GC.KeepAlive(this);
        }

        /// <summary>
        /// Convenience overload with no extra fit points.
        /// </summary>
        public void UpdateViewportBar(int no, [MarshalAs(UnmanagedType.U1)] bool updateRange, [MarshalAs(UnmanagedType.U1)] bool preprocessing)
        {
            this.UpdateViewportBar(no, updateRange, preprocessing, null);
        }

        /// <summary>
        /// Sets up bar no to show only the entities in ids plus the given external entities,
        /// oriented from baseViewport when one is given. It then refits and redraws the bar and
        /// refreshes its shading entities.
        /// </summary>
        public void UpdateViewportBar(int no, UInt32Collection ids, UInt32CollectionDictionary externalIDs, Viewport baseViewport, [MarshalAs(UnmanagedType.U1)] bool addBaseAngle, View view, Point origin, double scale, PointArray pointsIncludeFitRange)
        {
            ViewportPanel p = this.document.get_ViewportPanel(no);
            if (p == null)
            {
                GC.KeepAlive(this);
                return;
            }

            // Starts from every entity ID of this database and removes the ones to show, so the
            // hide list is the complement of ids. An ID in ids that isn't in the database changes
            // nothing.
            UInt32Collection hideEntityIDs = this.GetEntityIDs();
            foreach (uint id in ids)
            {
                hideEntityIDs.Remove(id);
            }

            if (baseViewport != null)
            {
                uint baseViewportID;
                // A base that is itself a viewport bar passes on the base ID it recorded, so the
                // new bar points past the source bar to that base viewport.
                if (baseViewport.IsViewportBar)
                {
                    baseViewportID = baseViewport.BaseViewportIDOfViewportBar;
                }
                else
                {
                    baseViewportID = baseViewport.ID;
                }
                p.Viewport.BaseViewportIDOfViewportBar = baseViewportID;

                View baseView = baseViewport.View;
                // The base angle used to revise points depends on the base view's elevation. With
                // Direction 30 and Rotate 10, elevation 0 gives 20, elevation 180 gives 40,
                // elevation 90 gives 30, and any other elevation gives 0. The flag is enabled in
                // every case.
                if (baseView.Elevation == 0)
                {
                    p.Viewport.EnabledPointReviseBaseAngle = true;
                    p.Viewport.PointReviseBaseAngle = baseViewport.View.Direction - baseViewport.View.Rotate;
                }
                else if (baseView.Elevation == 180)
                {
                    p.Viewport.EnabledPointReviseBaseAngle = true;
                    p.Viewport.PointReviseBaseAngle = baseViewport.View.Rotate + baseViewport.View.Direction;
                }
                else if (baseView.Elevation == 90)
                {
                    p.Viewport.EnabledPointReviseBaseAngle = true;
                    p.Viewport.PointReviseBaseAngle = baseViewport.View.Direction;
                }
                else
                {
                    p.Viewport.EnabledPointReviseBaseAngle = true;
                    p.Viewport.PointReviseBaseAngle = 0.0;
                }

                // When addBaseAngle is set and the bar has its own base angle enabled, that angle
                // is added to the caller's view direction before the view is assigned below.
                if (addBaseAngle && p.Viewport.EnabledViewportBarBaseAngle)
                {
                    view.Direction += p.Viewport.ViewportBarBaseAngle;
                }
            }
            else
            {
                 // Without a base viewport, the bar records 0 as its base ID.
                 p.Viewport.BaseViewportIDOfViewportBar = 0;
            }

			double s;
			// A nonzero scale wins. Zero means use the base viewport's scale, or a fixed fallback
			// of 0.02 when there is no base.
			if (scale != 0.0)
			{
				s = scale;
			}
			else
			{
				double vs;
				if (baseViewport != null)
				{
					vs = baseViewport.Scale;
				}
				else
				{
					vs = 0.02;
				}
			    s = vs;
			}
			p.Viewport.Scale = s;

			p.Viewport.View = view;
            p.Origin=origin;
            // Origin and orbit origin both start at origin; the refit below then moves the orbit
            // origin to the centre of the fitted range.
            p.OrbitOrigin = origin;

            p.Viewport.HideEntityIDs = hideEntityIDs;
            p.Viewport.ShowExternalEntityIDsOfViewportBar = externalIDs;

            // Clip is cleared here, as in the copying overload, before the refit with
            // preprocessing that follows.
            p.Viewport.Clip = null;

            // The refit and redraw run before the shading entities are refreshed; the add and
            // remove methods use the opposite order.
            this.UpdateViewportBar(no, true, true, pointsIncludeFitRange);
            this.UpdateShadingEntityOfViewportBar(no);
        }

        /// <summary>
        /// Copies bar sourceNo's setup into bar no: base ID, scale, view, hidden-line mode,
        /// origins, hide and external-show lists, base angle and range. Returns without any change
        /// when either panel is missing.
        /// </summary>
        public void UpdateViewportBar(int no, int sourceNo)
        {
            ViewportPanel p = this.document.get_ViewportPanel(no);
            if (p == null)
            {
                GC.KeepAlive(this);
                return;
            }
            ViewportPanel sp = this.document.get_ViewportPanel(sourceNo);
            if (sp == null)
            {
                GC.KeepAlive(this);
                return;
            }

            // The target's old shading document is removed first, so it does not survive alongside
            // the copied settings.
            this.RemoveShadingDocumentOfViewportBar(no);

            p.Viewport.BaseViewportIDOfViewportBar = sp.Viewport.BaseViewportIDOfViewportBar;
            p.Viewport.Scale = sp.Viewport.Scale;

            View spView = sp.Viewport.View;
            p.Viewport.View = spView;

            p.Viewport.AutoHiddenLine = sp.Viewport.AutoHiddenLine;

            p.Origin = sp.Origin;
            p.OrbitOrigin = sp.OrbitOrigin;

            // The lists are taken through Clone rather than assigned by reference. A null
            // external-show dictionary on the source stays null on the target.
            UInt32Collection hideEntityIDs = sp.Viewport.HideEntityIDs.Clone();
            p.Viewport.HideEntityIDs = hideEntityIDs;

            UInt32CollectionDictionary externalIDs = sp.Viewport.ShowExternalEntityIDsOfViewportBar != null ? sp.Viewport.ShowExternalEntityIDsOfViewportBar.Clone() : null;
            p.Viewport.ShowExternalEntityIDsOfViewportBar = externalIDs;

            p.Viewport.EnabledViewportBarBaseAngle = sp.Viewport.EnabledViewportBarBaseAngle;
            p.Viewport.ViewportBarBaseAngle = sp.Viewport.ViewportBarBaseAngle;

            p.Viewport.Clip = null;

            // The source range is copied as is and used as the draw range, so unlike the refitting
            // path no fit range is computed.
            RectangleF spRange = sp.Viewport.Range;
            p.Viewport.Range = spRange;

            if (!p.Layout.IsActive)
            {
                p.Layout.Active();
                p.EnabledDrawingPanel = true;
            }

            RectangleF pRange = p.Viewport.Range;
            p.DrawingPanel.SetDrawRange(pRange, false);

            // If the source bar has shading, a shading document is fetched for the target instead
            // of a plain redraw. Otherwise the bar is redrawn without a refit.
            if (this.shadingInfosOfViewportBar[sourceNo] != null)
            {
                this.GetShadingDocumentOfViewportBar(no);
            }
            else
            {
                this.UpdateViewportBar(no, false, true, null);
            }
        }

        /// <summary>
        /// Stops any painting, deactivates the layout, marks and clears its draw entities, unlocks
        /// the panel and disables drawing. A layout that is already inactive is left alone, so
        /// repeated calls do nothing more.
        /// </summary>
        public void DeactiveViewportBar(int no)
        {
            ViewportPanel p = this.document.get_ViewportPanel(no);
            if (p == null)
            {
                GC.KeepAlive(this);
                return;
            }

            if (p.Layout.IsActive)
            {
                p.DrawingPanel.CancelPainting();
                p.Layout.Deactive();
                p.Layout.UpdateDrawEntity = true;
                p.Layout.ClearDrawEntity();
                p.Lock = false;
                p.EnabledDrawingPanel = false;
            }

            GC.KeepAlive(this);
        }

        /// <summary>
        /// Showing entities removes their IDs from the hide list. External IDs are merged into the
        /// show dictionary, which is created from a clone of externalIDs when the bar had none. A
        /// null argument leaves its list unchanged. The shading entities are refreshed before the
        /// bar is redrawn without a refit.
        /// </summary>
        public void AddEntitiesToViewportBar(int no, UInt32Collection showEntityIDs, UInt32CollectionDictionary externalIDs)
        {
            ViewportPanel p = this.document.get_ViewportPanel(no);
            if (p == null)
            {
                GC.KeepAlive(this);
                return;
            }

            if (showEntityIDs != null)
            {
                p.Viewport.HideEntityIDs.RemoveRange(showEntityIDs);
            }
            if (externalIDs != null)
            {
                if (p.Viewport.ShowExternalEntityIDsOfViewportBar == null)
                {
                    p.Viewport.ShowExternalEntityIDsOfViewportBar = externalIDs.Clone();
                }
                else
                {
                    p.Viewport.ShowExternalEntityIDsOfViewportBar.AddRange(externalIDs);
                }
            }

            this.UpdateShadingEntityOfViewportBar(no);
            this.UpdateViewportBar(no, false, true, null);
        }

        /// <summary>
        /// Mirror of AddEntitiesToViewportBar: IDs are added to the hide list and external IDs are
        /// removed from the show dictionary. When the bar has no dictionary, there is nothing to
        /// remove.
        /// </summary>
        public void RemoveEntitiesToViewportBar(int no, UInt32Collection hideEntityIDs, UInt32CollectionDictionary externalIDs)
        {
            ViewportPanel p = this.document.get_ViewportPanel(no);
            if (p == null)
            {
                GC.KeepAlive(this);
                return;
            }

            if (hideEntityIDs != null)
            {
                p.Viewport.HideEntityIDs.AddRange(hideEntityIDs);
            }
            if (externalIDs != null)
            {
                if (p.Viewport.ShowExternalEntityIDsOfViewportBar != null)
                {
                    p.Viewport.ShowExternalEntityIDsOfViewportBar.RemoveRange(externalIDs);
                }
            }

            this.UpdateShadingEntityOfViewportBar(no);
            this.UpdateViewportBar(no, false, true, null);
        }

        /// <summary>
        /// Local entities count as shown unless they are hidden. Entities of an external reference
        /// (nonzero ExternalID) count as shown only when listed in the show dictionary. So an empty
        /// hide list shows every local entity, but a null dictionary shows no external one. A
        /// missing panel gives false.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        public bool ContainsEntityInViewportBar(int no, EntityKey entityKey)
        {
            ViewportPanel p = this.document.get_ViewportPanel(no);
            if (p == null)
            {
                GC.KeepAlive(this);
                return false;
            }

            bool r = false;
            if (entityKey.ExternalID == 0)
            {
                r = !p.Viewport.HideEntityIDs.Contains(entityKey.EntityID);
            }
            else
            {
                if (p.Viewport.ShowExternalEntityIDsOfViewportBar != null)
                {
                    r = p.Viewport.ShowExternalEntityIDsOfViewportBar.Contains(entityKey.ExternalID, entityKey.EntityID);
                }
            }
            GC.KeepAlive(this);

            return r;
        }

        /// <summary>
        /// Reconciles loaded external databases with the settings and reloads the chosen items.
        /// Returns false when the callback refuses the ID set, or when an existing file fails to
        /// load during a Print or Export open. Otherwise returns true after rebuilding the sort
        /// order, zones and external properties. updated is only ever set to true here, so callers
        /// learn whether any database was added or removed.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        public bool UpdateExternalReferenceDatabases(BatchOpenType type, UpdateExternalReferenceDatabasesCallback callback, ref bool updated, HashSet<uint> forceUpdateIds, [MarshalAs(UnmanagedType.U1)] bool forceUseCacheFile)
        {
            string externalFileName;

            int i = 0;
            // First pass: drop databases whose setting ID is gone and delete their cache file. For
            // a cache GUID that no longer matches the setting's, forget it and clear the item's
            // message, so the item joins the load set below.
            while (i < this.externalReferenceDatabases.Count)
            {
                var d = this.externalReferenceDatabases[i];
                if (!this.externalReferenceSetting.ContainsID(d.SettingItem.ID))
                {
                    this.externalReferenceDatabases.RemoveAt(i);
                    // The decrement offsets the ++i below, so after RemoveAt the element that slid
                    // into index i is examined next.
                    --i;
                    if (!String.IsNullOrEmpty(d.CacheGUID))
                    {
                        ExternalReferenceDatabases.DeleteCacheFile(d.CacheGUID);
                    }
                    updated = true;
                }
                else if (!String.IsNullOrEmpty(d.CacheGUID) && d.CacheGUID != d.SettingItem.CacheGUID)
                {
                    ExternalReferenceDatabases.DeleteCacheFile(d.CacheGUID);
                    d.CacheGUID = null;
                    d.SettingItem.ErrorMessage = null;
                }
                ++i;
            }

            int c = 0;
            // The load set starts with forceUpdateIds. Forced enabled items load even if they
            // carry a message, while an item with ErrorMessage "Success" and a loaded database is
            // otherwise skipped.
            HashSet<uint> ids = new HashSet<uint>();
            if (forceUpdateIds != null)
            {
                ids.UnionWith(forceUpdateIds);
            }
            foreach (ExternalReferenceSetting.Item settingItem in this.externalReferenceSetting)
            {
                if (settingItem.Enabled)
                {
                    // A "Success" message on an item with no loaded database is cleared, so that
                    // item is retried.
                    if (settingItem.ErrorMessage == "Success" && !this.externalReferenceDatabases.Contains(settingItem.ID))
                    {
                        settingItem.ErrorMessage = null;
                    }

                    if (settingItem.ErrorMessage == null)
                    {
                        ids.Add(settingItem.ID);
                    }
                    // c counts enabled items, not items to load, so the callback is consulted
                    // whenever at least one item is enabled, even with an empty ID set.
                    ++c;
                }
            }

            // This return happens before batch access begins, so there is nothing to end.
            if (c >= 1 && callback != null && !callback(this, ids))
            {
                return false;
            }

            // Both Begin calls are paired with End calls in the finally block. Returns, continues
            // and exceptions inside the loop still end the batch and the login-skip mode.
            OAuth2Dialog.BeginSkipLoginIfCanceled();
            this.document.CloudStorageFileManager.BeginBatchAccess();
            try
            {
                foreach (ExternalReferenceSetting.Item item in this.externalReferenceSetting)
                {
                    if (item.Enabled)
                    {
                        if (ids.Contains(item.ID))
                        {
                            IFile file = null;
                            string fileName = item.FileName;
                            string cloudStorageService = item.CloudStorageService;
                            // A local item uses the setting's file name directly. A cloud item
                            // replaces it with a cached or downloaded local path.
                            externalFileName = fileName;

                            if (!String.IsNullOrEmpty(cloudStorageService))
                            {
                                string cloudStorageIdentifier = item.CloudStorageIdentifier;
                                if (!String.IsNullOrEmpty(cloudStorageIdentifier))
                                {
                                    file = null;
                                    // With forceUseCacheFile, a cached copy is tried first and a
                                    // download happens only when none is found. Without it, the
                                    // file is always downloaded.
                                    if (forceUseCacheFile)
                                    {
                                        externalFileName = this.document.CloudStorageFileManager.GetCacheFile(cloudStorageService, cloudStorageIdentifier, true);
                                    }
                                    if (externalFileName == null || !forceUseCacheFile)
                                    {
                                        externalFileName = this.document.CloudStorageFileManager.DownloadFile(cloudStorageService, cloudStorageIdentifier, true, out file);
                                    }
                                    // A download by identifier can report the file's current path
                                    // and name, and these are written back to the setting item.
                                    if (file != null)
                                    {
                                        item.FileName = file.Path;
                                        item.Name = file.Name;
                                    }
                                }
                                else
                                {
                                    if (forceUseCacheFile)
                                    {
                                        externalFileName = this.document.CloudStorageFileManager.GetCacheFile(cloudStorageService, fileName, false);
                                    }
                                    if (externalFileName == null || !forceUseCacheFile)
                                    {
                                        externalFileName = this.document.CloudStorageFileManager.DownloadFile(cloudStorageService, fileName, false);
                                    }
                                }
                            }

                            bool notLoaded = true;

                            // A file that does not exist skips loading and falls through to the
                            // failure handling below, without the Print or Export abort.
                            if (File.Exists(externalFileName))
                            {
                                string ext = Path.GetExtension(externalFileName).ToUpperInvariant();
                                // Files other than .REB and .AREB are imported. When the item has
                                // a cache GUID, its cached .reb is loaded instead if that file is
                                // still present after DeleteOldCacheFile has run against the
                                // source path.
                                if (ext != ".REB" && ext != ".AREB")
                                {
                                    if (!String.IsNullOrEmpty(item.CacheGUID))
                                    {
                                        ExternalReferenceDatabases.DeleteOldCacheFile(item.CacheGUID, externalFileName);
                                        string cacheFileName = ExternalReferenceDatabases.GetCacheRebFileName(item.CacheGUID);
                                        if (File.Exists(cacheFileName))
                                        {
                                            Database cacheDatabase = new Database(item.ID, this);
                                            // A cache that fails to load is deleted, and notLoaded
                                            // stays true so the item is imported afresh.
                                            if (cacheDatabase.Load(cacheFileName, fileName, cloudStorageService, true, type))
                                            {
                                                this.externalReferenceDatabases.Add(item, cacheDatabase, item.CacheGUID);
                                                item.ErrorMessage = "Success";
                                                item.Loading = true;
                                                updated = true;
                                                notLoaded = false;
                                                ExternalReferenceDatabases.UpdateCacheFileTime(item.CacheGUID);
                                            }
                                            else
                                            {
                                                ExternalReferenceDatabases.DeleteCacheFile(item.CacheGUID);
                                            }
                                        }
                                    }

                                    if (notLoaded)
                                    {
                                        Database importDatabase = new Database(item.ID, this);
                                        // ImportExternal fills importDatabase from the source. For
                                        // IFC and IFCZIP sources, the result is rotated when the
                                        // item has a rotation and is then written to a cache file
                                        // keyed by the item ID.
                                        if (this.document.ImportExternal(importDatabase, item, forceUseCacheFile))
                                        {
                                            this.externalReferenceDatabases.Add(item, importDatabase);
                                            item.ErrorMessage = "Success";
                                            item.Loading = true;
                                            updated = true;
                                            if (ext == ".IFC" || ext == ".IFCZIP")
                                            {
                                                if (item.Rotate != 0)
                                                {
                                                    this.document.RotateForExternal(importDatabase);
                                                }
                                                this.externalReferenceDatabases.CreateCacheFile(item.ID);
                                            }
                                            // continue skips the failure handling below; a failed
                                            // import falls through to it.
                                            continue;
                                        }
                                    }

                                    // Reached after a cache load that succeeded, which must also
                                    // skip the failure handling.
                                    if (!notLoaded)
                                    {
                                        continue;
                                    }
                                }
                                else
                                {
                                    // .REB and .AREB files are loaded directly, then converted and
                                    // coloured for external use. An embedded item whose stored
                                    // Application.Version is older than Info.Version is saved back
                                    // after conversion. Hidden entities are removed, floors
                                    // exchanged and rotation applied afterwards.
                                    Database database = new Database(item.ID, this);
                                    if (database.Load(externalFileName, fileName, cloudStorageService, true, type))
                                    {
                                        this.externalReferenceDatabases.Add(item, database);
                                        item.ErrorMessage = "Success";
                                        item.Loading = true;
                                        SettingsProvider settings = database.settings;
                                        uint version = StringConvert.GetVersion(settings.get_String("Application.Version"));
                                        this.document.DatabaseConvertForExternal(database);
                                        this.document.CaltaNoBimReferenceColorForExternal(database);
                                        if (item.IsEmbed && version < Info.Version)
                                        {
                                            database.SaveForExternal(externalFileName);
                                        }
                                        if (item.NotLoadHideLayer)
                                        {
                                            this.document.DeleteInvisibleEntitiesForExternal(database);
                                        }
                                        if (item.FloorExchangeSetting != null && !item.FloorExchangeSetting.IsEmpty())
                                        {
                                            this.document.ExchangeFloorForExternal(database);
                                        }
                                        if (item.Rotate != 0)
                                        {
                                            this.document.RotateForExternal(database);
                                        }
                                        updated = true;
                                        continue;
                                    }
                                }

                                // During Print or Export, an existing file that can't be loaded
                                // aborts the whole update with false. Other batch types record the
                                // failure and carry on.
                                if (type == BatchOpenType.Print || type == BatchOpenType.Export)
                                {
                                    GC.KeepAlive(this);
                                    return false;
                                }
                            }

                            // On failure, any database loaded earlier for this item is removed and
                            // a fixed failure message is stored.
                            if (this.externalReferenceDatabases.Contains(item.ID))
                            {
                                this.externalReferenceDatabases.Remove(item.ID);
                                updated = true;
                            }
                            item.ErrorMessage = "ロードできませんでした";
                        }
                        else
                        {
                            // Enabled items outside the load set keep their message; only a null
                            // message is replaced with a fixed skip message.
                            item.ErrorMessage = (item.ErrorMessage == null ? "ロードをスキップしました" : item.ErrorMessage);
                        }
                    }
                    else
                    {
                        // Disabled items get an empty message and lose any loaded database.
                        item.ErrorMessage = "";
                        if (this.externalReferenceDatabases.Contains(item.ID))
                        {
                            this.externalReferenceDatabases.Remove(item.ID);
                            updated = true;
                        }
                    }
                }
            }
            finally
            {
                OAuth2Dialog.EndSkipLoginIfCanceled();
                this.document.CloudStorageFileManager.EndBatchAccess();
            }

            // Databases are ordered to match the settings. Then the zone setting, drawing-zone
            // sort IDs, zone cache and external properties are rebuilt in that order, because the
            // sort IDs are computed from ZoneSettingWithExternal.
            this.externalReferenceDatabases.Sort(this.externalReferenceSetting);
            this.UpdateZoneSettingWithExternal();
            this.UpdateDrawingZonesSortID(this.ZoneSettingWithExternal);
            this.ResetCacheZones();
            this.UpdateExternalPropertyForExternal();

            return true;
        }

        /// <summary>
        /// The overloads below fill in defaults: BatchOpenType.None, no callback, no forced IDs and
        /// no cache preference. Each discards updated unless the ref overload is used.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        public bool UpdateExternalReferenceDatabases(BatchOpenType type, UpdateExternalReferenceDatabasesCallback callback, [MarshalAs(UnmanagedType.U1)] bool forceUseCacheFile)
        {
            bool u = false;
            return this.UpdateExternalReferenceDatabases(type, callback, ref u, null, forceUseCacheFile);
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public bool UpdateExternalReferenceDatabases(BatchOpenType type, UpdateExternalReferenceDatabasesCallback callback)
        {
            bool u = false;
            return this.UpdateExternalReferenceDatabases(type, callback, ref u, null, false);
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public bool UpdateExternalReferenceDatabases(HashSet<uint> forceUpdateIds)
        {
            bool u = false;
            return this.UpdateExternalReferenceDatabases(BatchOpenType.None, null, ref u, forceUpdateIds, false);
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public bool UpdateExternalReferenceDatabases(UpdateExternalReferenceDatabasesCallback callback)
        {
            bool u = false;
            return this.UpdateExternalReferenceDatabases(BatchOpenType.None, callback, ref u, null, false);
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public bool UpdateExternalReferenceDatabases(BatchOpenType type)
        {
            bool u = false;
            return this.UpdateExternalReferenceDatabases(type, null, ref u, null, false);
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public bool UpdateExternalReferenceDatabases(ref bool updated)
        {
            return this.UpdateExternalReferenceDatabases(BatchOpenType.None, null, ref updated, null, false);
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public bool UpdateExternalReferenceDatabases()
        {
            bool u = false;
            return this.UpdateExternalReferenceDatabases(BatchOpenType.None, null, ref u, null, false);
        }

        /// <summary>
        /// Each viewport reorders its external draw entities to follow the order of
        /// externalReferenceSetting.
        /// </summary>
        public void SortExternalDrawEntitiesToViewports()
        {
            foreach (Viewport v in this.viewports.Values)
            {
                v.SortExternalDrawEntities(this.externalReferenceSetting);
            }

            GC.KeepAlive(this);
        }

        /// <summary>
        /// Replaces the frame database with one built around the given entities, using
        /// UInt32.MaxValue as its ID and this database as its parent. With null entities, the frame
        /// database is only cleared.
        /// </summary>
        public void SetFrameExternalReferenceDatabases(DbEntities entities, SettingsProvider settings)
        {
            this.ClearFrameExternalReferenceDatabases();

            if (entities != null)
            {
                this.frameExternalReferenceDatabase = new Database(UInt32.MaxValue, this);

                // The entities are wrapped in DbEntitiesEx, and settings are stored as given.
                this.frameExternalReferenceDatabase.entities = new DbEntitiesEx(entities);
                this.frameExternalReferenceDatabase.settings = settings;

                // Every entity is pointed at the new database and set to Normal status before the
                // open-file database event is raised for the whole set.
                foreach (DbEntity entity in entities.Values)
                {
                    entity.database = this.frameExternalReferenceDatabase;
                    entity.status = EntityStatus.Normal;
                }

                DbEntity.AddToDatabaseEventEntities(entities, DbEntity.DatabaseEventArg.OpenFile);

                GC.KeepAlive(this);
            }
        }
    }
}
