/*
 * Keeps the shaded-view state of one drawing. That state is the document's own entity set, a list
 * of external-reference sets placed by each reference's BasePoint, optional buffers built from
 * those sets, cut planes, grid base lines, an info item and the measuring tool. SearchCrossPoint
 * turns an eye position and direction into a SearchCrossPointInfo in world coordinates. Measuring
 * runs in order: SetMeasureBasePoints builds start candidates from a first pick,
 * ProcessNextOfMeasure cycles them, AddMeasureItem turns a second pick into a committed item plus
 * an optional alternative, and ProcessBackOfMeasure or ProcessResetOfMeasure undo. Base-line
 * changes only raise flags until UpdateArchiBaseLine applies them, and buffer highlight lists are
 * rebuilt only after ResetHighlightOfShadingEntitiesBuffer marks them stale.
 */
using ValleLia.Drawing;
using ValleLia.Drawing.Text;
using ValleLia.Math;
using ValleLia.Tools;
using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace ValleLia.Shading
{
    /// <summary>
    /// Dispose runs ReleaseResources, which drops the panel, settings, colours, document, scenes
    /// and outlines, then clears the entity sets and buffers and disposes the info item's entities.
    /// </summary>
    public class ShadingDocument : IDisposable
    {
        /// <summary>The point cloud shown with the model; null when none is open.</summary>
        public InfiPointsProject InfiPointsProject { get; set; }

        /// <summary>
        /// Work happens only when disposing is true; a call with false leaves every reference in
        /// place.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                this.ReleaseResources();
            }
        }
        public void Dispose()
        {
            Dispose(true);
            // Tells the runtime not to finalize this object, since Dispose(true) has already
            // released what it holds.
            GC.SuppressFinalize(this);
            GC.KeepAlive(this);
        }
        public bool IsViewportBar;
        /// <summary>
        /// Entities and buffers come from this panel: CreateShadingEntitiesBuffer,
        /// CreateMeasureEntity and CreateTextEntity all call into it, so it must be set before any
        /// of them runs.
        /// </summary>
        public ShadingPanel ShadingPanel;
        public uint ViewportID;
        /// <summary>
        /// Read by UpdateArchiBaseLine, which checks CreateGridLineMark when the grid lines need
        /// rebuilding.
        /// </summary>
        public ShadingSettings Settings;
        public Colors Colors;
        public ShadingView View;
        public float OrthoH;
        public bool UpdateShadingEntity;
        public bool UpdateShadingEntityByLayer;
        public bool UpdateShadingEntityBuffer;
        /// <summary>
        /// Supplies the read-only property panel and the floor levels that UpdateArchiBaseLine uses
        /// when no explicit base-line height is set.
        /// </summary>
        public ValleLia.Drawing.Document Document;
        public MovieScenes MovieScenes;
        public Scenes Scenes;
        public PartsOutlines PartsOutlines;
        public bool NotFitInActive;
        /// <summary>
        /// References are dropped first. The two clear calls that follow still work because they
        /// use only the entity collections, the cut planes and the info item, none of which is
        /// nulled here.
        /// </summary>
        private void ReleaseResources()
        {
            this.ShadingPanel = null;
            this.Settings = null;
            this.Colors = null;
            this.Document = null;
            this.MovieScenes = null;
            this.PartsOutlines = null;
            this.ClearShadingEntities();
            this.ClearInfomationItem();
        }
        /// <summary>
        /// Collections start empty, while the document buffer, pending measure base points and info
        /// item start unset. The view starts with elevation 90, direction 0, its position at the
        /// origin and distance 10000.
        /// </summary>
        public ShadingDocument()
        {
            this.shadingEntities = new ShadingEntities();
            this.externalShadingEntitiesList = new List<ExternalShadingEntities>();
            this.measureItems = new List<MeasureItem>();
            this.archiBaseLineItems = new ArchiBaseLineItems();
            this.cutPlanes = new CutPlanes();
            this.View.Elevation = 90F;
            this.View.Direction = 0F;
            this.View.Position.X = 0F;
            this.View.Position.Y = 0F;
            this.View.Position.Z = 0F;
            this.View.Distance = 10000F;
        }

        public ShadingEntities Entities
        {
            get
            {
                return this.shadingEntities;
            }
        }

        /// <summary>
        /// True only between CreateShadingEntitiesBuffer and the next buffer clear. Clearing one
        /// reference's buffer also turns it off, even though the other buffers remain.
        /// </summary>
        public bool EnableVertexBuffer
        {
            get
            {
                return this.enableVertexBuffer;
            }
        }


        /// <summary>
        /// Null until CreateShadingEntitiesBuffer runs, and null again after
        /// ClearShadingEntitiesBuffer(bool).
        /// </summary>
        public ShadingEntitiesBuffer EntitiesBuffer
        {
            get
            {
                return this.shadingEntitiesBuffer;
            }
        }

        public List<ExternalShadingEntities> ExternalShadingEntitiesList
        {
            get
            {
                return this.externalShadingEntitiesList;
            }
        }

        /// <summary>
        /// Null when no drawing document is attached; otherwise the document's read-only panel.
        /// </summary>
        public Control PropertyPanel
        {
            get
            {
                ValleLia.Drawing.Document document = this.Document;
                Control result;
                if (document != null)
                {
                    result = document.ReadOnlyPropertyPanel;
                }
                else
                {
                    result = null;
                }
                GC.KeepAlive(this);
                return result;
            }
        }


        public MeasureBasePoints MeasureBasePoints
        {
            get
            {
                return this.measureBasePoints;
            }
        }

        public List<MeasureItem> MeasureItems
        {
            get
            {
                return this.measureItems;
            }
        }

        public InfomationItem InfomationItem
        {
            get
            {
                return this.infomationItem;
            }
        }

        /// <summary>
        /// Delegates to the base-line collection, which the constructor creates and nothing in this
        /// class replaces, so the getter never meets a null collection.
        /// </summary>
        public bool EnableArchiBaseLineItems
        {
            get
            {
                bool enabled = this.archiBaseLineItems.Enabled;
                GC.KeepAlive(this);
                return enabled;
            }
        }

        public Dictionary<uint, ArchiBaseLineItem> ArchiBaseLineItems
        {
            get
            {
                Dictionary<uint, ArchiBaseLineItem> items = this.archiBaseLineItems.Items;
                GC.KeepAlive(this);
                return items;
            }
        }

        public CutPlanes CutPlanes
        {
            get
            {
                return this.cutPlanes;
            }
        }

        /// <summary>
        /// Only a real change marks the base-line height as stale; assigning the same name leaves
        /// every flag untouched. The new height is applied the next time UpdateArchiBaseLine runs.
        /// </summary>
        public string FloorName
        {
            get
            {
                return this.floorName;
            }
            set
            {
                if (this.floorName == value)
                {
                    GC.KeepAlive(this);
                }
                else
                {
                    this.floorName = value;
                    this.reHeightArchiBaseLine = true;
                }
            }
        }

        /// <summary>
        /// Combined bounds gathered by UpdateRange; a Disabled range stands for no bounds yet.
        /// </summary>
        public RangeF Range
        {
            get
            {
                return this.range;
            }
        }

        /// <summary>
        /// Collects keys of highlighted entities. The document's own entities get a one-part key,
        /// and each external one gets a two-part key with its reference's setting ID. The result is
        /// an empty collection when nothing is highlighted.
        /// </summary>
        public EntityKeys GetHighlightOfShadingEntityIDs()
        {
            EntityKeys entityKeys = new EntityKeys();
            using (var enumerator = this.shadingEntities.Values.GetEnumerator())
            {
                if (enumerator.MoveNext())
                {
                    do
                    {
                        var value = enumerator.Current;
                        if (value.Highlight)
                        {
                            EntityKey entityKey = new EntityKey(value.ID);
                            entityKeys.Add(entityKey);
                        }
                    }
                    while (enumerator.MoveNext());
                }
            }

            using (var enumerator2 = this.externalShadingEntitiesList.GetEnumerator())
            {
                ExternalShadingEntities current2;
                if (enumerator2.MoveNext())
                {
                    do
                    {
                        current2 = enumerator2.Current;
                        // The setting ID is read once per reference and paired with every
                        // highlighted entity of that reference.
                        var id = current2.SettingItem.ID;
                        using (var enumerator3 = current2.ShadingEntities.Values.GetEnumerator())
                        {
                            if (enumerator3.MoveNext())
                            {
                                do
                                {
                                    var value = enumerator3.Current;
                                    if (value.Highlight)
                                    {
                                        EntityKey entityKey2 = new EntityKey(id, value.ID);
                                        entityKeys.Add(entityKey2);

                                    }
                                }
                                while (enumerator3.MoveNext());
                            }
                        }
                    } while (enumerator2.MoveNext());
                }
            }
            GC.KeepAlive(this);
            return entityKeys;
        }

        /// <summary>
        /// External ID 0 selects the document's own set. For any other ID, the first reference
        /// whose setting ID matches is searched and the loop stops there; with no match the result
        /// stays null.
        /// </summary>
        public ShadingEntity FindShadingEntity(uint externalID, uint entityID)
        {
            ShadingEntity result = null;
            if (externalID is 0)
            {
                result = this.shadingEntities[entityID];
            }
            else
            {
                foreach (ExternalShadingEntities current in this.externalShadingEntitiesList)
                {
                    if (current.SettingItem.ID == externalID)
                    {
                        result = current.ShadingEntities[entityID];
                        break;
                    }
                }
            }
            GC.KeepAlive(this);
            return result;
        }

        /// <summary>
        /// Buffers go first, for the document and every reference, so no buffer outlives its
        /// entities; this also turns the vertex-buffer flag off. Each reference's set is then
        /// emptied before the list itself is cleared.
        /// </summary>
        public void ClearShadingEntities()
        {
            this.ClearShadingEntitiesBuffer(true);
            this.shadingEntities.Clear();
            using (List<ExternalShadingEntities>.Enumerator enumerator = this.externalShadingEntitiesList.GetEnumerator())
            {
                if (enumerator.MoveNext())
                {
                    do
                    {
                        enumerator.Current.ShadingEntities.Clear();
                    }
                    while (enumerator.MoveNext());
                }
            }
            this.externalShadingEntitiesList.Clear();
            GC.KeepAlive(this);
        }

        /// <summary>
        /// Appends without checking for a reference that already has the same setting ID; the
        /// lookups below then return the earlier one. No buffer is built here, so
        /// CreateShadingEntitiesBuffer must run afterwards to give the new set one.
        /// </summary>
        public void AddExternalShadingEntities(ExternalReferenceSetting.Item settingItem, ShadingEntities shadingEntities)
        {
            ExternalShadingEntities externalShadingEntities = new ExternalShadingEntities();
            externalShadingEntities.SettingItem = settingItem;
            externalShadingEntities.ShadingEntities = shadingEntities;
            this.externalShadingEntitiesList.Add(externalShadingEntities);
            GC.KeepAlive(this);
        }

        /// <summary>
        /// Returns the first matching reference's entity set, or null when no reference has that
        /// setting ID.
        /// </summary>
        public ShadingEntities FindExternalShadingEntities(uint externalID)
        {
            foreach (ExternalShadingEntities current in this.externalShadingEntitiesList)
            {
                if (current.SettingItem.ID == externalID)
                {
                    GC.KeepAlive(this);
                    return current.ShadingEntities;
                }
            }
            return null;
        }

        /// <summary>
        /// Same search, but for the buffer. The result is null both when no reference matches and
        /// when the matching reference has no buffer yet.
        /// </summary>
        public ShadingEntitiesBuffer FindExternalShadingEntitiesBuffer(uint externalID)
        {
            foreach (ExternalShadingEntities current in this.externalShadingEntitiesList)
            {
                if (current.SettingItem.ID == externalID)
                {
                    GC.KeepAlive(this);
                    return current.ShadingEntitiesBuffer;
                }
            }
            return null;
        }

        /// <summary>
        /// Builds only what is missing: an existing document or reference buffer is kept. Calling
        /// this again after adding a reference therefore builds just that one. The flag is set
        /// afterwards in every case.
        /// </summary>
        public void CreateShadingEntitiesBuffer()
        {
            if (this.shadingEntitiesBuffer == null)
            {
                this.shadingEntitiesBuffer = this.shadingEntities.CreateShadingEntitiesBuffer(this.ShadingPanel);
            }
            using (List<ExternalShadingEntities>.Enumerator enumerator = this.externalShadingEntitiesList.GetEnumerator())
            {
                if (enumerator.MoveNext())
                {
                    do
                    {
                        ExternalShadingEntities current = enumerator.Current;
                        if (current.ShadingEntitiesBuffer == null)
                        {
                            current.ShadingEntitiesBuffer = current.ShadingEntities.CreateShadingEntitiesBuffer(this.ShadingPanel);
                        }
                    }
                    while (enumerator.MoveNext());
                }
            }
            this.enableVertexBuffer = true;
        }

        /// <summary>
        /// Walks the whole list without stopping at the first match, so every reference carrying
        /// this ID loses its buffer. The vertex-buffer flag is turned off only when a buffer was
        /// actually cleared, and the document's own buffer is left as it is.
        /// </summary>
        public void ClearShadingEntitiesBuffer(uint externalID)
        {
            using (List<ExternalShadingEntities>.Enumerator enumerator = this.externalShadingEntitiesList.GetEnumerator())
            {
                if (enumerator.MoveNext())
                {
                    do
                    {
                        ExternalShadingEntities current = enumerator.Current;
                        if (current.SettingItem.ID == externalID)
                        {
                            ShadingEntitiesBuffer shadingEntitiesBuffer = current.ShadingEntitiesBuffer;
                            if (shadingEntitiesBuffer != null)
                            {
                                shadingEntitiesBuffer.Clear();
                                current.ShadingEntitiesBuffer = null;
                                this.enableVertexBuffer = false;
                            }
                        }
                    }
                    while (enumerator.MoveNext());
                }
            }
        }

        /// <summary>
        /// Clears the document buffer, and with includeExternal each reference buffer as well. The
        /// flag is turned off even when there was nothing to clear. ClearShadingEntities passes
        /// true.
        /// </summary>
        public void ClearShadingEntitiesBuffer(bool includeExternal)
        {
            ShadingEntitiesBuffer shadingEntitiesBuffer = this.shadingEntitiesBuffer;
            if (shadingEntitiesBuffer != null)
            {
                shadingEntitiesBuffer.Clear();
                this.shadingEntitiesBuffer = null;
            }
            if (includeExternal)
            {
                using (List<ExternalShadingEntities>.Enumerator enumerator = this.externalShadingEntitiesList.GetEnumerator())
                {
                    if (enumerator.MoveNext())
                    {
                        do
                        {
                            ExternalShadingEntities current = enumerator.Current;
                            ShadingEntitiesBuffer externalBuffer = current.ShadingEntitiesBuffer;
                            if (externalBuffer != null)
                            {
                                externalBuffer.Clear();
                                current.ShadingEntitiesBuffer = null;
                            }
                        }
                        while (enumerator.MoveNext());
                    }
                }
            }
            this.enableVertexBuffer = false;
        }

        /// <summary>
        /// A null HighlightEntities marks a buffer's highlight list as stale. This resets the list
        /// on every existing buffer, so the next UpdateHighlightOfShadingEntitiesBuffer rebuilds
        /// all of them.
        /// </summary>
        public void ResetHighlightOfShadingEntitiesBuffer()
        {
            ShadingEntitiesBuffer buffer = this.shadingEntitiesBuffer;
            if (buffer != null)
            {
                buffer.HighlightEntities = null;
            }
            using (List<ExternalShadingEntities>.Enumerator enumerator = this.externalShadingEntitiesList.GetEnumerator())
            {
                if (enumerator.MoveNext())
                {
                    do
                    {
                        ShadingEntitiesBuffer externalBuffer = enumerator.Current.ShadingEntitiesBuffer;
                        if (externalBuffer != null)
                        {
                            externalBuffer.HighlightEntities = null;
                        }
                    }
                    while (enumerator.MoveNext());
                }
            }
            GC.KeepAlive(this);
        }

        /// <summary>
        /// Rebuilds the highlight list only for buffers whose list is null, copying each entity
        /// whose Highlight is set. A buffer whose list is already filled is skipped, so
        /// ResetHighlightOfShadingEntitiesBuffer must run after highlights change or the old list
        /// stays.
        /// </summary>
        public void UpdateHighlightOfShadingEntitiesBuffer()
        {
            ShadingEntitiesBuffer buffer = this.shadingEntitiesBuffer;
            if (buffer != null && buffer.HighlightEntities == null)
            {
                this.shadingEntitiesBuffer.HighlightEntities = new ShadingEntities(true);
                using (var enumerator = this.shadingEntities.Values.GetEnumerator())
                {
                    if (enumerator.MoveNext())
                    {
                        do
                        {
                            var value = enumerator.Current;
                            if (value.Highlight)
                            {
                                this.shadingEntitiesBuffer.HighlightEntities.Add(value);
                            }
                        }
                        while (enumerator.MoveNext());
                    }
                }
            }
            using (List<ExternalShadingEntities>.Enumerator enumerator2 = this.externalShadingEntitiesList.GetEnumerator())
            {
                if (enumerator2.MoveNext())
                {
                    do
                    {
                        ExternalShadingEntities current2 = enumerator2.Current;
                        ShadingEntitiesBuffer externalBuffer = current2.ShadingEntitiesBuffer;
                        if (externalBuffer != null && externalBuffer.HighlightEntities == null)
                        {
                            current2.ShadingEntitiesBuffer.HighlightEntities = new ShadingEntities(true);
                            using (var enumerator3 = current2.ShadingEntities.Values.GetEnumerator())
                            {
                                if (enumerator3.MoveNext())
                                {
                                    do
                                    {
                                        var value2 = enumerator3.Current;
                                        if (value2.Highlight)
                                        {
                                            current2.ShadingEntitiesBuffer.HighlightEntities.Add(value2);
                                        }
                                    }
                                    while (enumerator3.MoveNext());
                                }
                            }
                        }
                    }
                    while (enumerator2.MoveNext());
                }
            }
            GC.KeepAlive(this);
        }

        /// <summary>
        /// Pushes the current cut planes into the document set and buffer with ID 0, and into each
        /// reference's set and buffer with its setting ID. Call it after changing cutPlanes;
        /// SetInfomationItem and ClearInfomationItem do so themselves.
        /// </summary>
        public void UpdateCutPlaneFlag()
        {
            this.shadingEntities.UpdateCutPlaneFlag(0u, this.cutPlanes);
            ShadingEntitiesBuffer buffer = this.shadingEntitiesBuffer;
            if (buffer != null)
            {
                buffer.UpdateCutPlaneFlag(0u, this.cutPlanes);
            }
            using (List<ExternalShadingEntities>.Enumerator enumerator = this.externalShadingEntitiesList.GetEnumerator())
            {
                if (enumerator.MoveNext())
                {
                    do
                    {
                        ExternalShadingEntities current = enumerator.Current;
                        current.ShadingEntities.UpdateCutPlaneFlag(current.SettingItem.ID, this.cutPlanes);
                        ShadingEntitiesBuffer externalBuffer = current.ShadingEntitiesBuffer;
                        if (externalBuffer != null)
                        {
                            externalBuffer.UpdateCutPlaneFlag(current.SettingItem.ID, this.cutPlanes);
                        }
                    }
                    while (enumerator.MoveNext());
                }
            }
            GC.KeepAlive(this);
        }

        /// <summary>
        /// Drops all measuring state and reports whether there was any. Pending base points and
        /// their backup go first. Then each committed item's entity is disposed and released, and
        /// the list and the alternative item are cleared.
        /// </summary>
        public bool ProcessResetOfMeasure()
        {
            bool result = false;
            if (this.measureBasePoints != null)
            {
                this.measureBasePoints = null;
                this.backupMeasureBasePoints = null;
                result = true;
            }
            if (this.measureItems.Count > 0)
            {
                using (List<MeasureItem>.Enumerator enumerator = this.measureItems.GetEnumerator())
                {
                    if (enumerator.MoveNext())
                    {
                        do
                        {
                            MeasureItem current = enumerator.Current;
                            ShadingEntity shadingEntity = current.ShadingEntity;
                            if (shadingEntity != null)
                            {
                                // The entity is disposed only if it implements IDisposable; the
                                // reference is cleared either way.
                                IDisposable disposable = shadingEntity as IDisposable;
                                if (disposable != null)
                                {
                                    disposable.Dispose();
                                }
                                current.ShadingEntity = null;
                            }
                        }
                        while (enumerator.MoveNext());
                    }
                }
                this.measureItems.Clear();
                this.ClearTempMeasureItem();
                result = true;
            }
            return result;
        }

        /// <summary>
        /// True exactly when ProcessBackOfMeasure would act: base points are pending, or at least
        /// one item is committed.
        /// </summary>
        public bool IsEnableProcessBackOfMeasure()
        {
            if (this.measureBasePoints != null)
            {
                return true;
            }
            if (this.measureItems.Count > 0)
            {
                GC.KeepAlive(this);
                return true;
            }
            return false;
        }

        /// <summary>
        /// Steps back one stage. Pending base points are discarded together with the backup. With
        /// none pending, the last committed item is removed and its entity disposed, the
        /// alternative is cleared, and the backup becomes the pending base points again.
        /// </summary>
        public bool ProcessBackOfMeasure()
        {
            if (this.measureBasePoints != null)
            {
                this.measureBasePoints = null;
                this.backupMeasureBasePoints = null;
                return true;
            }
            if (this.measureItems.Count > 0)
            {
                int count = this.measureItems.Count - 1;
                MeasureItem measureItem = this.measureItems[count];
                ShadingEntity shadingEntity = measureItem.ShadingEntity;
                if (shadingEntity != null)
                {
                    IDisposable disposable = shadingEntity as IDisposable;
                    if (disposable != null)
                    {
                        disposable.Dispose();
                    }
                    measureItem.ShadingEntity = null;
                }
                int lastIndex = this.measureItems.Count - 1;
                this.measureItems.RemoveAt(lastIndex);
                this.ClearTempMeasureItem();
                // Trace: adding item A from base points P leaves backup P and nothing pending. The
                // first back removes A and restores P; a second back discards P and the backup.
                // With items A then B, the backup holds only B's points, so undoing A later leaves
                // nothing pending.
                this.measureBasePoints = this.backupMeasureBasePoints;
                return true;
            }
            return false;
        }

        /// <summary>
        /// Works in two modes. While base points are pending it cycles the chosen candidate, and
        /// fewer than two points returns false. Once an item with an alternative has been added, it
        /// swaps the alternative with the last committed item and flips activeTempMeasureItem.
        /// </summary>
        public bool ProcessNextOfMeasure()
        {
            MeasureBasePoints measureBasePoints = this.measureBasePoints;
            if (measureBasePoints != null)
            {
                MeasureBasePoint[] points = measureBasePoints.Points;
                if (points == null || points.Length < 2)
                {
                    return false;
                }
                // The wrap back to 0 keeps Current a valid index for AddMeasureItem; with three
                // points Current runs 0, 1, 2, 0.
                measureBasePoints.Current = measureBasePoints.Current + 1;
                MeasureBasePoints measureBasePoints2 = this.measureBasePoints;
                if (measureBasePoints2.Current >= measureBasePoints2.Points.Length)
                {
                    measureBasePoints2.Current = 0;
                }
                return true;
            }
            if (this.tempMeasureItem != null && this.measureItems.Count > 0)
            {
                int count = this.measureItems.Count - 1;
                MeasureItem measureItem = this.measureItems[count];
                MeasureItem measureItem2 = this.tempMeasureItem;
                int lastIndex = this.measureItems.Count - 1;
                // Both items keep their own entities, so the swap changes only which one counts as
                // committed and which is held as the alternative.
                this.measureItems[lastIndex] = measureItem2;
                this.tempMeasureItem = measureItem;
                int active = this.activeTempMeasureItem ? 1 : 0;
                bool newActive = active == 0;
                this.activeTempMeasureItem = newActive;
                return true;
            }
            return false;
        }

        /// <summary>
        /// Tells the caller whether another Next would reach something new. For candidates it is
        /// true once Current is the last index, for example Current 3 with 4 points. For the item
        /// swap it is false only until the alternative has been swapped in once; after that
        /// activeTempMeasureItem is true and this returns true.
        /// </summary>
        public bool IsEndProcessNextOfMeasure()
        {
            MeasureBasePoints measureBasePoints = this.measureBasePoints;
            if (measureBasePoints != null)
            {
                MeasureBasePoint[] points = measureBasePoints.Points;
                if (points == null || measureBasePoints.Current >= points.Length - 1)
                {
                    return true;
                }
                return false;
            }
            if (this.tempMeasureItem != null && this.measureItems.Count > 0 && !this.activeTempMeasureItem)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Always false; Enter has no measuring action here.
        /// </summary>
        public bool ProcessEnterOfMeasure()
        {
            return false;
        }

        /// <summary>
        /// Starts a measurement from a pick. Pending points and the backup are dropped first, so a
        /// null or non-entity pick leaves nothing pending. For an entity or point-cloud pick it
        /// discards the alternative item, hides the faces of committed items and builds the start
        /// candidates.
        /// </summary>
        public void SetMeasureBasePoints(SearchCrossPointInfo info)
        {
            this.measureBasePoints = null;
            this.backupMeasureBasePoints = null;
            if (info != null)
            {
                if (info.IsEntity || info.IsInfiPoints)
                {
                    this.ClearTempMeasureItem();
                    using (List<MeasureItem>.Enumerator enumerator = this.measureItems.GetEnumerator())
                    {
                        if (enumerator.MoveNext())
                        {
                            do
                            {
                                enumerator.Current.ShowFace = false;
                            }
                            while (enumerator.MoveNext());
                        }
                    }
                    MeasureBasePoints newBasePoints = new MeasureBasePoints();
                    this.measureBasePoints = newBasePoints;
                    newBasePoints.ExternalID = info.ExternalID;
                    this.measureBasePoints.EntityID = info.EntityID;
                    ShadingMeasurePointInfo measurePointInfo = info.MeasurePointInfo;
                    // Side-face case: the pick lies on a face that IsSideFace accepts against the
                    // measure rectangle's normal. Four candidates are then placed at the
                    // rectangle's side midpoints instead of at the picked point.
                    if (measurePointInfo != null && this.IsSideFace(measurePointInfo, info.CrossFaceNormal))
                    {
                        // projected is what Line.Project gives for the picked point against the
                        // line from the rectangle centre to centre plus Normal. Each candidate
                        // below is offset from it by half the width along Vector or half the
                        // height along YVector.
                        Point a = info.CrossPoint.op_Implicit();
                        Point b = measurePointInfo.Rectangle.Center + measurePointInfo.Rectangle.Normal;
                        Point projected = ValleLia.Math.Line.Project(info.MeasurePointInfo.Rectangle.Center, b, a);
                        Point b2 = info.CrossFaceNormal.op_Implicit();
                        // xAlignment and yAlignment are the Valvavan values of the rectangle's two
                        // in-plane axes against the picked face normal. Their magnitudes choose
                        // which axis takes slot 0, and their signs choose the direction within
                        // each pair.
                        double xAlignment = ValleLia.Math.Point.Valvavan(info.MeasurePointInfo.Rectangle.Vector, b2);
                        Point b3 = info.CrossFaceNormal.op_Implicit();
                        double yAlignment = ValleLia.Math.Point.Valvavan(info.MeasurePointInfo.Rectangle.YVector, b3);
                        MeasureBasePoint measureBasePoint = new MeasureBasePoint();
                        MeasureBasePoint measureBasePoint2 = new MeasureBasePoint();
                        MeasureBasePoint measureBasePoint3 = new MeasureBasePoint();
                        MeasureBasePoint measureBasePoint4 = new MeasureBasePoint();
                        // Candidate on the +Vector side. Its Faces hold six points, two triangles
                        // over the quad between get_Edge(0) and get_Edge(3) and the same two
                        // points moved by Normal times Depth. Entries 3 and 5 repeat entries 2 and
                        // 0. Both is false, so a ray miss is not retried backwards.
                        Point b4 = measurePointInfo.Rectangle.Vector * (measurePointInfo.Rectangle.Width * 0.5);
                        measureBasePoint.Point = (PointF)(projected + b4);
                        measureBasePoint.Vector = (PointF)info.MeasurePointInfo.Rectangle.Vector;
                        measureBasePoint.Both = false;
                        measureBasePoint.Faces = new PointFArray();
                        measureBasePoint.Faces.Add((PointF)info.MeasurePointInfo.Rectangle.get_Edge(0));
                        Point b5 = measurePointInfo.Rectangle.Normal * measurePointInfo.Depth;
                        measureBasePoint.Faces.Add((PointF)(info.MeasurePointInfo.Rectangle.get_Edge(0) + b5));
                        Point b6 = measurePointInfo.Rectangle.Normal * measurePointInfo.Depth;
                        measureBasePoint.Faces.Add((PointF)(info.MeasurePointInfo.Rectangle.get_Edge(3) + b6));
                        measureBasePoint.Faces.Add(measureBasePoint.Faces[2]);
                        measureBasePoint.Faces.Add((PointF)info.MeasurePointInfo.Rectangle.get_Edge(3));
                        measureBasePoint.Faces.Add(measureBasePoint.Faces[0]);
                        // Candidate on the +YVector side, with faces built the same way between
                        // get_Edge(1) and get_Edge(0).
                        Point b7 = info.MeasurePointInfo.Rectangle.YVector * (info.MeasurePointInfo.Rectangle.Height * 0.5);
                        measureBasePoint2.Point = (PointF)(projected + b7);
                        measureBasePoint2.Vector = (PointF)info.MeasurePointInfo.Rectangle.YVector;
                        measureBasePoint2.Both = false;
                        measureBasePoint2.Faces = new PointFArray();
                        measureBasePoint2.Faces.Add((PointF)info.MeasurePointInfo.Rectangle.get_Edge(1));
                        Point b8 = measurePointInfo.Rectangle.Normal * measurePointInfo.Depth;
                        measureBasePoint2.Faces.Add((PointF)(info.MeasurePointInfo.Rectangle.get_Edge(1) + b8));
                        Point b9 = measurePointInfo.Rectangle.Normal * measurePointInfo.Depth;
                        measureBasePoint2.Faces.Add((PointF)(info.MeasurePointInfo.Rectangle.get_Edge(0) + b9));
                        measureBasePoint2.Faces.Add(measureBasePoint2.Faces[2]);
                        measureBasePoint2.Faces.Add((PointF)info.MeasurePointInfo.Rectangle.get_Edge(0));
                        measureBasePoint2.Faces.Add(measureBasePoint2.Faces[0]);
                        // Candidate on the −Vector side, with faces between get_Edge(2) and
                        // get_Edge(1).
                        Point b10 = measurePointInfo.Rectangle.Vector * (measurePointInfo.Rectangle.Width * 0.5);
                        measureBasePoint3.Point = (PointF)(projected - b10);
                        measureBasePoint3.Vector = (PointF)(-info.MeasurePointInfo.Rectangle.Vector);
                        measureBasePoint3.Both = false;
                        measureBasePoint3.Faces = new PointFArray();
                        measureBasePoint3.Faces.Add((PointF)info.MeasurePointInfo.Rectangle.get_Edge(2));
                        Point b11 = measurePointInfo.Rectangle.Normal * measurePointInfo.Depth;
                        measureBasePoint3.Faces.Add((PointF)(info.MeasurePointInfo.Rectangle.get_Edge(2) + b11));
                        Point b12 = measurePointInfo.Rectangle.Normal * measurePointInfo.Depth;
                        measureBasePoint3.Faces.Add((PointF)(info.MeasurePointInfo.Rectangle.get_Edge(1) + b12));
                        measureBasePoint3.Faces.Add(measureBasePoint3.Faces[2]);
                        measureBasePoint3.Faces.Add((PointF)info.MeasurePointInfo.Rectangle.get_Edge(1));
                        measureBasePoint3.Faces.Add(measureBasePoint3.Faces[0]);
                        // Candidate on the −YVector side, with faces between get_Edge(3) and
                        // get_Edge(2).
                        Point b13 = info.MeasurePointInfo.Rectangle.YVector * (info.MeasurePointInfo.Rectangle.Height * 0.5);
                        measureBasePoint4.Point = (PointF)(projected - b13);
                        measureBasePoint4.Vector = (PointF)(-info.MeasurePointInfo.Rectangle.YVector);
                        measureBasePoint4.Both = false;
                        measureBasePoint4.Faces = new PointFArray();
                        measureBasePoint4.Faces.Add((PointF)info.MeasurePointInfo.Rectangle.get_Edge(3));
                        Point b14 = measurePointInfo.Rectangle.Normal * measurePointInfo.Depth;
                        measureBasePoint4.Faces.Add((PointF)(info.MeasurePointInfo.Rectangle.get_Edge(3) + b14));
                        Point b15 = measurePointInfo.Rectangle.Normal * measurePointInfo.Depth;
                        measureBasePoint4.Faces.Add((PointF)(info.MeasurePointInfo.Rectangle.get_Edge(2) + b15));
                        measureBasePoint4.Faces.Add(measureBasePoint4.Faces[2]);
                        measureBasePoint4.Faces.Add((PointF)info.MeasurePointInfo.Rectangle.get_Edge(2));
                        measureBasePoint4.Faces.Add(measureBasePoint4.Faces[0]);
                        this.measureBasePoints.Points = new MeasureBasePoint[4];
                        int xSlot = 0;
                        int ySlot = 1;
                        // The in-plane axis that is more aligned with the clicked face normal goes
                        // into slot 0 and the other into slot 1. Their opposite directions go into
                        // slots 2 and 3, so slots i and i + 2 always point opposite ways. Within
                        // each pair, the direction with a positive valvavan product against the face
                        // normal comes first, so the first candidate offered points the same way
                        // as the clicked face.
                        if (System.Math.Abs(xAlignment) < System.Math.Abs(yAlignment))
                        {
                            xSlot = 1;
                            ySlot = 0;
                        }
                        if (xAlignment > 0.0)
                        {
                            this.measureBasePoints.Points[xSlot] = measureBasePoint;
                            this.measureBasePoints.Points[xSlot + 2] = measureBasePoint3;
                        }
                        else
                        {
                            this.measureBasePoints.Points[xSlot] = measureBasePoint3;
                            this.measureBasePoints.Points[xSlot + 2] = measureBasePoint;
                        }
                        if (yAlignment > 0.0)
                        {
                            this.measureBasePoints.Points[ySlot] = measureBasePoint2;
                            this.measureBasePoints.Points[ySlot + 2] = measureBasePoint4;
                        }
                        else
                        {
                            this.measureBasePoints.Points[ySlot] = measureBasePoint4;
                            this.measureBasePoints.Points[ySlot + 2] = measureBasePoint2;
                        }
                        // Each candidate direction is snapped. A vector whose |Z| exceeds 0.866
                        // becomes pure +Z or −Z; any other is flattened to Z = 0 and normalized.
                        // Example: (0.3, 0, 0.95) becomes (0, 0, 1), while (0.6, 0, 0.8) becomes
                        // (0.6, 0, 0) and then (1, 0, 0).
                        int slotIndex = 0;
                        do
                        {
                            PointF vector = this.measureBasePoints.Points[slotIndex].Vector;
                            if (System.Math.Abs((double)vector.Z) > 0.866)
                            {
                                vector.X = 0f;
                                vector.Y = 0f;
                                if (vector.Z > 0f)
                                {
                                    vector.Z = 1f;
                                }
                                else
                                {
                                    vector.Z = -1f;
                                }
                            }
                            else
                            {
                                vector.Z = 0f;
                                vector.Normalize();
                            }
                            this.measureBasePoints.Points[slotIndex].Vector = vector;
                            slotIndex++;
                        }
                        while (slotIndex < 4);
                    }
                    // Reached when no side-face candidates were made. Three candidates all start
                    // at the picked point, share the picked faces and have Both set, which lets
                    // CreateMeasureItemByHitPoint retry a miss in the reverse direction.
                    if (this.measureBasePoints.Points == null)
                    {
                        this.measureBasePoints.Points = new MeasureBasePoint[3];
                        int pointIndex = 0;
                        do
                        {
                            this.measureBasePoints.Points[pointIndex] = new MeasureBasePoint();
                            this.measureBasePoints.Points[pointIndex].Point = info.CrossPoint;
                            this.measureBasePoints.Points[pointIndex].Both = true;
                            this.measureBasePoints.Points[pointIndex].Faces = info.CrossFaces;
                            pointIndex++;
                        }
                        while (pointIndex < 3);
                        // When the face normal passes IsNearXY the candidate directions are Z, X
                        // and Y in that order. Otherwise the first is the face normal flattened to
                        // Z = 0 and normalized, the second is Cross(ZVector, that direction) and
                        // the third is Z. A normal of (0, 0.6, 0.8) flattens to (0, 1, 0).
                        if (info.CrossFaceNormal.IsNearXY())
                        {
                            PointF zVector = PointF.ZVector;
                            this.measureBasePoints.Points[0].Vector = zVector;
                            PointF xVector = PointF.XVector;
                            this.measureBasePoints.Points[1].Vector = xVector;
                            PointF yVector = PointF.YVector;
                            this.measureBasePoints.Points[2].Vector = yVector;
                        }
                        else
                        {
                            PointF point2 = info.CrossFaceNormal;
                            point2.Z = 0f;
                            point2.Normalize();
                            this.measureBasePoints.Points[0].Vector = point2;
                            PointF crossVector = PointF.Cross(PointF.ZVector, point2);
                            this.measureBasePoints.Points[1].Vector = crossVector;
                            PointF zVector = PointF.ZVector;
                            this.measureBasePoints.Points[2].Vector = zVector;
                        }
                    }
                }
            }
            GC.KeepAlive(this);
        }

        /// <summary>
        /// Completes a measurement from the pending base points and a second pick. It returns false
        /// without change when nothing is pending, the pick is not an entity or point cloud, no
        /// candidates exist or Current is out of range.
        /// </summary>
        public bool AddMeasureItem(SearchCrossPointInfo info)
        {
            if (this.measureBasePoints != null && info != null && (info.IsEntity || info.IsInfiPoints))
            {
                MeasureBasePoint[] points;
                MeasureBasePoints measureBasePoints = this.measureBasePoints;
                if ((points = measureBasePoints.Points) == null)
                {
                    return false;
                }
                int current;
                if (0 <= (current = measureBasePoints.Current) && current < points.Length)
                {
                    this.ClearTempMeasureItem();
                    measureBasePoints = this.measureBasePoints;
                    var point = measureBasePoints.Points[measureBasePoints.Current];
                    // Two candidate items are made from the active base point. One shoots from it
                    // along its direction into the model; the other projects the picked point onto
                    // that direction.
                    MeasureItem measureItem = this.CreateMeasureItemByHitPoint(point, info);
                    MeasureItem measureItem2 = this.CreateMeasureItemBySelectPoint(point, info);
                    this.tempMeasureItem = measureItem2;
                    // With no ray result, the projected item becomes the main one and there is no
                    // alternative. When both exist and their rounded texts match, the alternative
                    // is dropped: 1234.4 and 1233.6 both show 1,234.
                    if (measureItem == null)
                    {
                        if (measureItem2 != null)
                        {
                            measureItem = measureItem2;
                            this.tempMeasureItem = null;
                        }
                    }
                    else if (measureItem2 != null && measureItem.Text == measureItem2.Text)
                    {
                        this.tempMeasureItem = null;
                    }
                    MeasureItem tempItem = this.tempMeasureItem;
                    // A surviving alternative gets its own entity with faces shown, so
                    // ProcessNextOfMeasure can swap it in.
                    if (tempItem != null)
                    {
                        this.tempMeasureItem.ShadingEntity = this.CreateMeasureEntity(tempItem);
                        this.tempMeasureItem.ShowFace = true;
                    }
                    // Both candidates failed: the pending base points stay, so another pick can be
                    // tried from them.
                    if (measureItem == null)
                    {
                        return false;
                    }
                    measureItem.ShadingEntity = this.CreateMeasureEntity(measureItem);
                    measureItem.ShowFace = true;
                    this.measureItems.Add(measureItem);
                    // The used base points move to the backup so ProcessBackOfMeasure can restore
                    // them. None stay pending, so the next measurement must start with
                    // SetMeasureBasePoints again.
                    this.backupMeasureBasePoints = this.measureBasePoints;
                    this.measureBasePoints = null;
                    return true;
                }
                return false;
            }
            GC.KeepAlive(this);
            return false;
        }

        /// <summary>
        /// Disposes any previous info item's entities before starting an empty one.
        /// </summary>
        public void InitializeInfomationItem()
        {
            this.ClearInfomationItem();
            this.infomationItem = new InfomationItem();
        }

        /// <summary>
        /// No-op until InitializeInfomationItem has run. The text entity is null for empty text.
        /// </summary>
        public void SetInfomationItem(string text, float size, PointF point, PointF vector, PointF normal)
        {
            InfomationItem item = this.infomationItem;
            if (item != null)
            {
                item.TextShadingEntity = this.CreateTextEntity(text);
                item.Size = size;
                item.Point = point;
                item.Vector = vector;
                item.Normal = normal;
                // With this debug switch on, all cut planes are replaced by one plane through
                // point with the given normal, and the new flags are pushed out at once.
                bool autoCut = Application.get_Debug("ＣＧ選択で自動カット");
                if (autoCut)
                {
                    this.cutPlanes.Clear();
                    this.cutPlanes.Add(point, normal);
                    this.UpdateCutPlaneFlag();
                }
            }
        }
        /// <summary>
        /// Expects InitializeInfomationItem to have run first; the values are stored on the current
        /// info item.
        /// </summary>
        public void SetInfomationArchiBaseLine(double height)
        {
            this.infomationItem.MoveArchiBaseLine = true;
            this.infomationItem.ArchiBaseLineHeight = height;
        }

        /// <summary>
        /// Adds a dimension to the info item from a point list. Points 0 and 1 are the measured
        /// ends, and Leader equals E, so CreateMeasureEntity draws no leader. Nothing is added when
        /// fewer than two points are given or no info item exists.
        /// </summary>
        public void AddInfomationMeasureItem(PointArray points)
        {
            if (this.infomationItem != null)
            {
                if (points.Count < 2)
                {
                    GC.KeepAlive(this);
                }
                else
                {
                    if (this.infomationItem.MeasureItems == null)
                    {
                        this.infomationItem.MeasureItems = new List<MeasureItem>();
                    }
                    Point point = points[1];
                    Point point2 = points[0];
                    float dist = (float)point2.Distance(point);
                    MeasureItem measureItem = new MeasureItem();
                    PointF s = (PointF)points[0];
                    measureItem.S = s;
                    PointF e = (PointF)points[1];
                    measureItem.E = e;
                    measureItem.Leader = measureItem.E;
                    // Fixed size 200 instead of the length-based size, so the size arguments are
                    // 200 / 5 = 40 for the end spheres, 200 / 20 = 10 for the main cylinder and
                    // 200 / 40 = 5 for the extra lines below.
                    measureItem.Size = 200f;
                    string text = string.Format("{0:#,##0}", dist);
                    GC.KeepAlive(this);
                    measureItem.Text = text;
                    measureItem.ShadingEntity = this.CreateMeasureEntity(measureItem);
                    measureItem.ShowFace = true;
                    ShadingItem shadingItem = new ShadingItem();
                    System.Drawing.Color shadingMeasure = Application.SystemColors.ShadingMeasure;
                    shadingItem.Color = (uint)shadingMeasure.ToArgb();
                    // Each point from index 2 on is joined to the point two places before it,
                    // skipping equal pairs. Four points give the lines p0–p2 and p1–p3, one off
                    // each measured end.
                    int pointIndex = 2;
                    if (pointIndex < points.Count)
                    {
                        do
                        {
                            Point point4 = points[pointIndex];
                            if (points[pointIndex - 2] != point4)
                            {
                                Point point5 = points[pointIndex];
                                Point point6 = points[pointIndex - 2];
                                shadingItem.AddPrimitiveCylinder(point6, point5, measureItem.Size / 40.0, false);
                            }
                            pointIndex++;
                        }
                        while (pointIndex < points.Count);
                    }
                    // The extra lines form one more item in the system measure colour, added only
                    // when at least one line was made.
                    if (shadingItem.TriangleCount > 0)
                    {
                        shadingItem.ReCalcNormal(true);
                        measureItem.ShadingEntity.Add(shadingItem);
                    }
                    this.infomationItem.MeasureItems.Add(measureItem);
                    GC.KeepAlive(this);
                }
            }
        }

        /// <summary>
        /// Under the debug switch every cut plane is removed, not only the one SetInfomationItem
        /// added. Then the text entity and each measure entity are disposed and released, and the
        /// item itself is dropped.
        /// </summary>
        public void ClearInfomationItem()
        {
            if (this.infomationItem != null)
            {
                bool autoCut = Application.get_Debug("ＣＧ選択で自動カット");
                if (autoCut)
                {
                    this.cutPlanes.Clear();
                    this.UpdateCutPlaneFlag();
                }
                ShadingEntity textShadingEntity = this.infomationItem.TextShadingEntity;
                if (textShadingEntity != null)
                {
                    IDisposable disposable = textShadingEntity as IDisposable;
                    if (disposable != null)
                    {
                        disposable.Dispose();
                    }
                    this.infomationItem.TextShadingEntity = null;
                }
                List<MeasureItem> measureItems = this.infomationItem.MeasureItems;
                if (measureItems != null)
                {
                    using (List<MeasureItem>.Enumerator enumerator = measureItems.GetEnumerator())
                    {
                        if (enumerator.MoveNext())
                        {
                            do
                            {
                                MeasureItem current = enumerator.Current;
                                ShadingEntity shadingEntity = current.ShadingEntity;
                                if (shadingEntity != null)
                                {
                                    IDisposable disposable2 = shadingEntity as IDisposable;
                                    if (disposable2 != null)
                                    {
                                        disposable2.Dispose();
                                    }
                                    current.ShadingEntity = null;
                                }
                            }
                            while (enumerator.MoveNext());
                        }
                    }
                }
                this.infomationItem = null;
            }
        }

        /// <summary>
        /// Changing the set of items marks a full resize, which UpdateArchiBaseLine handles before,
        /// and instead of, a height change.
        /// </summary>
        public void AddArchiBaseLineItem(uint id, ArchiBaseLineItem item)
        {
            this.archiBaseLineItems.AddArchiBaseLineItem(id, item);
            this.reSizeArchiBaseLine = true;
        }

        /// <summary>
        /// Removal marks a resize in the same way, even when no item with that ID existed.
        /// </summary>
        public void RemoveArchiBaseLineItem(uint id)
        {
            this.archiBaseLineItems.RemoveArchiBaseLineItem(id);
            this.reSizeArchiBaseLine = true;
        }

        /// <summary>
        /// An explicit height overrides the floor level until ResetArchiBaseLineHeight is called.
        /// </summary>
        public void SetArchiBaseLineHeight(double z)
        {
            this.enableArchiBaseLineHeight = true;
            this.archiBaseLineHeight = z;
            this.reHeightArchiBaseLine = true;
        }

        /// <summary>
        /// Goes back to the floor level of floorName; the stored height value is kept but no longer
        /// used.
        /// </summary>
        public void ResetArchiBaseLineHeight()
        {
            this.enableArchiBaseLineHeight = false;
            this.reHeightArchiBaseLine = true;
        }

        /// <summary>
        /// Applies pending base-line changes. A resize rebuilds the lines at the level and clears
        /// both flags, so a height change pending at the same time needs no second pass. Otherwise
        /// a pending height change only moves the lines. Nothing happens when neither flag is set.
        /// </summary>
        public void UpdateArchiBaseLine()
        {
            if (this.reSizeArchiBaseLine)
            {
                // With grid-line marks off in Settings, the items are cleared instead of resized.
                if (!this.Settings.CreateGridLineMark)
                {
                    this.archiBaseLineItems.ClearArchiBaseLineItem();
                }
                else
                {
                    double level = 0.0;
                    if (this.enableArchiBaseLineHeight)
                    {
                        level = this.archiBaseLineHeight;
                    }
                    else
                    {
                        // Without an explicit height, the level comes from the document's floor
                        // height setting for floorName; it starts at 0.0 and is passed by ref.
                        string textRef = this.floorName;
                        this.Document.FloorHeightSetting.GetFloorLevel(textRef, ref level);
                    }
                    // Lines sit 1 above the level: a level of 3000 puts them at 3001.
                    this.archiBaseLineItems.ReSizeArchiBaseLine((float)(level + 1.0));
                }
                this.reSizeArchiBaseLine = false;
                this.reHeightArchiBaseLine = false;
                return;
            }
            if (this.reHeightArchiBaseLine)
            {
                double height = 0.0;
                if (this.enableArchiBaseLineHeight)
                {
                    height = this.archiBaseLineHeight;
                }
                else
                {
                    string textRef2 = this.floorName;
                    this.Document.FloorHeightSetting.GetFloorLevel(textRef2, ref height);
                }
                // Uses the same offset of 1 as the resize path, so a height-only change lands
                // where a rebuild would.
                this.archiBaseLineItems.SetHeight((float)(height + 1.0));
                this.reHeightArchiBaseLine = false;
            }
        }

        /// <summary>
        /// Grows Range by one entity. An entity with a Disabled range changes nothing, and the
        /// first enabled one replaces a Disabled Range outright.
        /// </summary>
        public void UpdateRange(ShadingEntity entity)
        {
            RangeF range = entity.GetRange();
            if (!range.Disabled)
            {
                if (this.range.Disabled)
                {
                    this.range = range;
                }
                else
                {
                    this.range.Include(range);
                }
            }
            GC.KeepAlive(this);
        }

        /// <summary>
        /// Recomputes Range from scratch: the document set's range first, then each reference's
        /// range shifted by its base point. A reference with range x 0..100 and base point x 500
        /// adds x 500..600.
        /// </summary>
        public void UpdateRange()
        {
            RangeF range = this.shadingEntities.GetRange();
            this.range = range;
            using (List<ExternalShadingEntities>.Enumerator enumerator = this.externalShadingEntitiesList.GetEnumerator())
            {
                if (enumerator.MoveNext())
                {
                    do
                    {
                        ExternalShadingEntities current2 = enumerator.Current;
                        RangeF range2 = current2.ShadingEntities.GetRange();
                        if (!range2.Disabled)
                        {
                            PointF basePoint = (PointF)current2.SettingItem.BasePoint;
                            range2.Move(basePoint);
                            if (this.range.Disabled)
                            {
                                this.range = range2;
                            }
                            else
                            {
                                this.range.Include(range2);
                            }
                        }
                    }
                    while (enumerator.MoveNext());
                }
            }
            GC.KeepAlive(this);
        }

        /// <summary>
        /// Builds the measure item by casting a ray from the active base point along its direction
        /// into the picked entity. It returns null when the entity is not found, nothing is hit or
        /// the length is under 0.001.
        /// </summary>
        private MeasureItem CreateMeasureItemByHitPoint(MeasureBasePoint mbp, SearchCrossPointInfo info)
        {
            if (info != null && (info.IsEntity || info.IsInfiPoints))
            {
                ShadingEntity shadingEntity = null;
                PointF point = mbp.Vector;
                PointF point2 = default(PointF);
                PointF offset = default(PointF);
                // For the document, external ID 0, the base point is already in entity coordinates
                // and no offset applies. For a reference it is moved into the reference's
                // coordinates by subtracting BasePoint, and offset carries the results back.
                if (info.ExternalID is 0)
                {
                    shadingEntity = this.shadingEntities[info.EntityID];
                    point2 = mbp.Point;
                    offset = PointF.Empty;
                }
                else
                {
                    using (List<ExternalShadingEntities>.Enumerator enumerator = this.externalShadingEntitiesList.GetEnumerator())
                    {
                        if (enumerator.MoveNext())
                        {
                            // The loop does not stop at a match, so with duplicate setting IDs the
                            // last matching reference is used, unlike FindShadingEntity.
                            do
                            {
                                ExternalShadingEntities current = enumerator.Current;
                                if (current.SettingItem.ID == info.ExternalID)
                                {
                                    shadingEntity = current.ShadingEntities[info.EntityID];
                                    PointF externalBasePoint = (PointF)current.SettingItem.BasePoint;
                                    point2 = mbp.Point - externalBasePoint;
                                    offset = (PointF)current.SettingItem.BasePoint;
                                }
                            }
                            while (enumerator.MoveNext());
                        }
                    }
                }
                if (shadingEntity == null)
                {
                    GC.KeepAlive(this);
                    return null;
                }
                HitTestInfo hitTestInfo = new HitTestInfo();
                shadingEntity.HitTest(point2, point, 0f, this.cutPlanes, true, hitTestInfo);
                // Both is set only on fallback candidates. For those, a miss is retried with the
                // direction reversed, and the reversed direction is kept for the end point below.
                if (!hitTestInfo.NearHit && mbp.Both)
                {
                    point.Reverse();
                    shadingEntity.HitTest(point2, point, 0f, this.cutPlanes, true, hitTestInfo);
                }
                if (!hitTestInfo.NearHit)
                {
                    GC.KeepAlive(this);
                    return null;
                }
                // Start is the base point, and the end is the base point plus direction times the
                // hit distance, in world coordinates. Base (0, 0, 0), direction (1, 0, 0) and
                // NearDist 2500 give an end of (2500, 0, 0).
                PointF point3 = mbp.Point;
                PointF nearOffset = point * hitTestInfo.NearDist;
                PointF point4 = mbp.Point + nearOffset;
                PointF point5 = point4;
                bool hiddenEnd = true;
                // End faces default to the coplanar triangles around the hit triangle, shifted
                // back to world coordinates; HiddenE stays true for them.
                PointFArray samePlaneTriangle = shadingEntity.GetSamePlaneTriangle(hitTestInfo.NearItemIndex, hitTestInfo.NearTriangleIndex);
                samePlaneTriangle.Move(offset);
                if (hitTestInfo.MeasurePointInfo != null)
                {
                    ShadingMeasurePointInfo measurePointInfo = hitTestInfo.MeasurePointInfo.Clone(offset.op_Implicit());
                    // If the hit face is a side face of a measure rectangle, the end snaps to one
                    // of the four side midpoints: the one with the smallest signed Valvavan
                    // against the direction. The end becomes base plus direction times that value,
                    // the leader goes to the midpoint and the faces become that side's quad.
                    if (this.IsSideFace(measurePointInfo, hitTestInfo.NearNormal))
                    {
                        Point a = point4.op_Implicit();
                        Point b = measurePointInfo.Rectangle.Center + measurePointInfo.Rectangle.Normal;
                        Point projected = ValleLia.Math.Line.Project(measurePointInfo.Rectangle.Center, b, a);
                        PointF zero = default(PointF);
                        float minProjection = 0f;
                        for (int i = 0; i < 4; i++)
                        {
                            if (i == 0)
                            {
                                Point b2 = measurePointInfo.Rectangle.Vector * (measurePointInfo.Rectangle.Width * 0.5);
                                zero = (PointF)(projected + b2);
                            }
                            else if (i == 1)
                            {
                                Point b3 = measurePointInfo.Rectangle.YVector * (measurePointInfo.Rectangle.Height * 0.5);
                                zero = (PointF)(projected + b3);
                            }
                            else if (i == 2)
                            {
                                Point b4 = measurePointInfo.Rectangle.Vector * (measurePointInfo.Rectangle.Width * 0.5);
                                zero = (PointF)(projected - b4);
                            }
                            else if (i == 3)
                            {
                                Point b5 = measurePointInfo.Rectangle.YVector * (measurePointInfo.Rectangle.Height * 0.5);
                                zero = (PointF)(projected - b5);
                            }
                            PointF b6 = zero - mbp.Point;
                            float projection = PointF.Valvavan(point, b6);
                            if (i == 0 || projection < minProjection)
                            {
                                minProjection = projection;
                                point4 = point * projection + mbp.Point;
                                point5 = zero;
                                int startEdge = 0;
                                int endEdge = 0;
                                if (i == 0)
                                {
                                    startEdge = 0;
                                    endEdge = 3;
                                }
                                else if (i == 1)
                                {
                                    startEdge = 1;
                                    endEdge = 0;
                                }
                                else if (i == 2)
                                {
                                    startEdge = 2;
                                    endEdge = 1;
                                }
                                else if (i == 3)
                                {
                                    startEdge = 3;
                                    endEdge = 2;
                                }
                                hiddenEnd = false;
                                samePlaneTriangle = new PointFArray();
                                samePlaneTriangle.Add((PointF)measurePointInfo.Rectangle.get_Edge(startEdge));
                                Point b7 = measurePointInfo.Rectangle.Normal * measurePointInfo.Depth;
                                samePlaneTriangle.Add((PointF)(measurePointInfo.Rectangle.get_Edge(startEdge) + b7));
                                Point b8 = measurePointInfo.Rectangle.Normal * measurePointInfo.Depth;
                                samePlaneTriangle.Add((PointF)(measurePointInfo.Rectangle.get_Edge(endEdge) + b8));
                                samePlaneTriangle.Add(samePlaneTriangle[2]);
                                samePlaneTriangle.Add((PointF)measurePointInfo.Rectangle.get_Edge(endEdge));
                                samePlaneTriangle.Add(samePlaneTriangle[0]);
                            }
                        }
                    }
                }
                // A length under 0.001 counts as no measurement.
                float measureLength = point3.Distance(point4);
                if (measureLength < 0.001f)
                {
                    GC.KeepAlive(this);
                    return null;
                }
                MeasureItem measureItem = new MeasureItem();
                measureItem.S = point3;
                measureItem.E = point4;
                measureItem.Leader = point5;
                measureItem.Size = this.GetMeasureItemSize(measureLength);
                string text = this.GetMeasureItemText(measureLength);
                GC.KeepAlive(this);
                measureItem.Text = text;
                measureItem.HiddenS = mbp.Both;
                measureItem.SFaces = mbp.Faces;
                measureItem.HiddenE = hiddenEnd;
                measureItem.EFaces = samePlaneTriangle;
                return measureItem;
            }
            return null;
        }

        /// <summary>
        /// Builds the measure item by projecting the picked point onto the active direction instead
        /// of shooting a ray. The end is base plus Vector times Valvavan(Vector, pick − base), and
        /// the leader runs to the pick itself.
        /// </summary>
        private MeasureItem CreateMeasureItemBySelectPoint(MeasureBasePoint mbp, SearchCrossPointInfo info)
        {
            if (info != null)
            {
                if (!(info.IsEntity || info.IsInfiPoints))
                {
                    return null;
                }
                PointF point = mbp.Point;
                PointF point2 = info.CrossPoint - mbp.Point;
                PointF point3 = mbp.Vector * PointF.Valvavan(mbp.Vector, point2);
                PointF point4 = mbp.Point + point3;
                PointF point5 = info.CrossPoint;
                bool hiddenEnd = true;
                PointFArray pointFArray = info.CrossFaces;
                ShadingMeasurePointInfo measurePointInfo = info.MeasurePointInfo;

                // Uses the same side-face snap as the ray version, but chooses the midpoint with
                // the smallest absolute Valvavan rather than the smallest signed one.
                if (measurePointInfo != null && this.IsSideFace(measurePointInfo, info.CrossFaceNormal))
                {
                    Point a2 = info.CrossPoint.op_Implicit();
                    Point b = measurePointInfo.Rectangle.Center + measurePointInfo.Rectangle.Normal;
                    Point projected = ValleLia.Math.Line.Project(info.MeasurePointInfo.Rectangle.Center, b, a2);
                    PointF zero = default(PointF);
                    float minDistance = 0f;
                    for (int i = 0; i < 4; i++)
                    {
                        if (i == 0)
                        {
                            Point b2 = measurePointInfo.Rectangle.Vector * (measurePointInfo.Rectangle.Width * 0.5);
                            zero = (PointF)(projected + b2);
                        }
                        else if (i == 1)
                        {
                            Point b3 = info.MeasurePointInfo.Rectangle.YVector * (info.MeasurePointInfo.Rectangle.Height * 0.5);
                            zero = (PointF)(projected + b3);
                        }
                        else if (i == 2)
                        {
                            Point b4 = measurePointInfo.Rectangle.Vector * (measurePointInfo.Rectangle.Width * 0.5);
                            zero = (PointF)(projected - b4);
                        }
                        else if (i == 3)
                        {
                            Point b5 = info.MeasurePointInfo.Rectangle.YVector * (info.MeasurePointInfo.Rectangle.Height * 0.5);
                            zero = (PointF)(projected - b5);
                        }
                        PointF b6 = zero - mbp.Point;
                        float projection = PointF.Valvavan(mbp.Vector, b6);
                        float distance = System.Math.Abs(projection);
                        if (i == 0 || distance < minDistance)
                        {
                            minDistance = distance;
                            point4 = mbp.Vector * projection + mbp.Point;
                            point5 = zero;
                            int startEdge = 0;
                            int endEdge = 0;
                            if (i == 0)
                            {
                                startEdge = 0;
                                endEdge = 3;
                            }
                            else if (i == 1)
                            {
                                startEdge = 1;
                                endEdge = 0;
                            }
                            else if (i == 2)
                            {
                                startEdge = 2;
                                endEdge = 1;
                            }
                            else if (i == 3)
                            {
                                startEdge = 3;
                                endEdge = 2;
                            }
                            hiddenEnd = false;
                            pointFArray = new PointFArray();
                            pointFArray.Add((PointF)info.MeasurePointInfo.Rectangle.get_Edge(startEdge));
                            Point b7 = measurePointInfo.Rectangle.Normal * measurePointInfo.Depth;
                            pointFArray.Add((PointF)(info.MeasurePointInfo.Rectangle.get_Edge(startEdge) + b7));
                            Point b8 = measurePointInfo.Rectangle.Normal * measurePointInfo.Depth;
                            pointFArray.Add((PointF)(info.MeasurePointInfo.Rectangle.get_Edge(endEdge) + b8));
                            pointFArray.Add(pointFArray[2]);
                            pointFArray.Add((PointF)info.MeasurePointInfo.Rectangle.get_Edge(endEdge));
                            pointFArray.Add(pointFArray[0]);
                        }
                    }
                }
                // A zero-length result is dropped the same way, so AddMeasureItem can fall back to
                // the other candidate.
                float measureLength = point.Distance(point4);
                if (measureLength < 0.001f)
                {
                    GC.KeepAlive(this);
                    return null;
                }
                MeasureItem measureItem = new MeasureItem();
                measureItem.S = point;
                measureItem.E = point4;
                measureItem.Leader = point5;
                measureItem.Size = this.GetMeasureItemSize(measureLength);
                string text = this.GetMeasureItemText(measureLength);
                GC.KeepAlive(this);
                measureItem.Text = text;
                measureItem.HiddenS = mbp.Both;
                measureItem.SFaces = mbp.Faces;
                measureItem.HiddenE = hiddenEnd;
                measureItem.EFaces = pointFArray;
                return measureItem;
            }
            return null;
        }

        /// <summary>
        /// Builds the marker for one measure item as one entity made of several items: the
        /// dimension line, the optional leader and the face highlights. With Size 100 the end
        /// spheres get 20 and the line cylinder gets 5.
        /// </summary>
        private ShadingEntity CreateMeasureEntity(MeasureItem item)
        {
            ShadingEntity shadingEntity = this.ShadingPanel.CreateShadingEntity();
            // Every measure entity gets this same fixed ID, so a marker hit in SearchCrossPoint
            // reports that ID rather than one per item.
            shadingEntity.ID = 2147483654u;
            shadingEntity.Opacity = 100;

            ShadingItem shadingItem2;

            ShadingItem shadingItem = new ShadingItem();
            shadingItem.Color = 34u;
            Point point = item.S.op_Implicit();
            Point point2 = item.E.op_Implicit();
            Point point3 = point2 - point;
            point3.UnitVector();
            shadingItem.AddPrimitiveSphere(point, item.Size / 5.0);
            shadingItem.AddPrimitiveSphere(point2, item.Size / 5.0);
            shadingItem.AddPrimitiveCylinder(point, point2, item.Size / 20.0, false);
            shadingItem.ReCalcNormal(true);
            shadingEntity.Add(shadingItem);
            // The leader is drawn only when the leader point differs from the end. It runs as two
            // straight segments meeting at the corner point5.
            if (item.E != item.Leader)
            {
                Point point4 = item.Leader.op_Implicit();
                shadingItem2 = new ShadingItem();
                shadingItem2.Color = 35u;
                Point point5 = point4;
                // At different heights, the corner is the leader point moved to the end's Z. At
                // the same height it keeps the leader's X and takes the end's Y when the X
                // difference is larger, otherwise it takes the end's X. End (0, 0, 0) and leader
                // (100, 30, 0) give the corner (100, 0, 0).
                if (!ValleLia.Math.Calc.IsNearValue(item.E.Z, item.Leader.Z))
                {
                    point5.Z = point2.Z;
                }
                else
                {
                    double x = point2.X;
                    double y = point2.Y;
                    if (System.Math.Abs(point4.X - x) > System.Math.Abs(point4.Y - y))
                    {
                        point5.Y = y;
                    }
                    else
                    {
                        point5.X = x;
                    }
                }
                // Zero-length segments are skipped, for example when the leader already shares the
                // end's Y.
                if (point2 != point5)
                {
                    shadingItem2.AddPrimitiveCylinder(point2, point5, item.Size / 60.0, false);
                }
                if (point4 != point5)
                {
                    shadingItem2.AddPrimitiveCylinder(point4, point5, item.Size / 60.0, false);
                }
                shadingItem2.ReCalcNormal(true);
                shadingEntity.Add(shadingItem2);
            }
            // The face highlights are SFaces then EFaces, each read as consecutive triples. The
            // bound Count − 2 drops a trailing partial triple: 7 points give triangles at 0 and 3
            // only.
            shadingItem = new ShadingItem();
            shadingItem.Color = 36u;
            PointFArray sFaces = item.SFaces;
            if (sFaces != null)
            {
                for (int i = 0; i < sFaces.Count - 2; i += 3)
                {
                    // Once an item holds more than 10000 vertices it is finished and a new one of
                    // the same colour is started, so face triangles are spread over several items.
                    if (shadingItem.VertexCount > 10000)
                    {
                        shadingItem.ReCalcNormal(true);
                        shadingEntity.Add(shadingItem);
                        shadingItem = new ShadingItem();
                        shadingItem.Color = 36u;
                    }
                    PointF f2 = item.SFaces[i + 1 + 1];
                    Point pointOrg3 = f2.op_Implicit();
                    PointF f3 = item.SFaces[i + 1];
                    Point pointOrg4 = f3.op_Implicit();
                    PointF f4 = item.SFaces[i];
                    Point pointOrg5 = f4.op_Implicit();
                    shadingItem.AddPrimitive(pointOrg5, pointOrg4, pointOrg3, false, false, false, true);
                }
            }
            PointFArray eFaces = item.EFaces;
            if (eFaces != null)
            {
                for (int j = 0; j < eFaces.Count - 2; j += 3)
                {
                    if (shadingItem.VertexCount > 10000)
                    {
                        shadingItem.ReCalcNormal(true);
                        shadingEntity.Add(shadingItem);
                        shadingItem = new ShadingItem();
                        shadingItem.Color = 36u;
                    }
                    PointF f = item.EFaces[j + 1 + 1];
                    Point pointOrg = f.op_Implicit();
                    PointF f2 = item.EFaces[j + 1];
                    Point pointOrg2 = f2.op_Implicit();
                    PointF f3 = item.EFaces[j];
                    Point pointOrg3 = f3.op_Implicit();
                    shadingItem.AddPrimitive(pointOrg3, pointOrg2, pointOrg, false, false, false, true);
                }
            }
            // The last face item is added even when it holds no triangles.
            shadingItem.ReCalcNormal(true);
            shadingEntity.Add(shadingItem);
            GC.KeepAlive(this);
            return shadingEntity;
        }

        /// <summary>
        /// Returns null for null or empty text. Otherwise the entity holds a single text item of
        /// size and magnification 1, left aligned, laid along the X and Y axes, using the same
        /// colour number as the measure line.
        /// </summary>
        private ShadingEntity CreateTextEntity(string text)
        {
            if (string.IsNullOrEmpty(text))
            {
                GC.KeepAlive(this);
                return null;
            }
            ShadingEntity result = this.ShadingPanel.CreateShadingEntity();
            Setting setting = default(Setting);
            setting.FamilyName = "ＭＳ Ｐゴシック";
            setting.Size = 1.0;
            setting.Magnification = 1.0;
            setting.Position = Alignment.Left;
            setting.String = text;
            ShadingTextItem shadingTextItem = new ShadingTextItem();
            shadingTextItem.DrawingData = setting.CreateDrawingData();
            Point xvector = Point.XVector;
            shadingTextItem.XVector = xvector;
            Point yvector = Point.YVector;
            shadingTextItem.YVector = yvector;
            shadingTextItem.Color = 34u;
            result.Add(shadingTextItem);
            GC.KeepAlive(this);
            return result;
        }

        /// <summary>
        /// Steps the marker size by 25 per 100 units of length, capped at 250. The cast truncates
        /// toward zero: 350 gives −3.5, then −3, then (1 + 3) × 25 = 100. A length of 50 gives 25,
        /// 999 gives 250, and anything from 1000 up gives 250.
        /// </summary>
        private float GetMeasureItemSize(float dist)
        {
            float result;
            if (dist >= 1000f)
                result = 250f;
            else
                result = (1 - (int)(dist / -100.0)) * 25f;
            return result;
        }

        /// <summary>
        /// Gives a whole number with group separators, rounded, so 1234.6 shows as 1,235.
        /// AddMeasureItem compares these strings to decide whether an alternative adds anything.
        /// </summary>
        private string GetMeasureItemText(float dist)
        {
            string result = string.Format("{0:#,##0}", dist);
            GC.KeepAlive(this);
            return result;
        }

        /// <summary>
        /// A face counts as a side face when its normal is nearly perpendicular to the measure
        /// rectangle's normal, with |valvavan| &lt; 0.01. For unit vectors that is within about 0.57° of
        /// 90°. Only then are the rectangle's edge midpoints used as snap candidates.
        /// </summary>
        private bool IsSideFace(ShadingMeasurePointInfo mpInfo, PointF faceNormal)
        {
            Point b = faceNormal.op_Implicit();
            double d = Point.Valvavan(mpInfo.Rectangle.Normal, b);
            bool isSideFace = System.Math.Abs(d) < 0.01;
            int result;
            if (isSideFace)
            {
                result = 1;
            }
            else
            {
                result = 0;
            }
            GC.KeepAlive(this);
            return result != 0;
        }

        /// <summary>
        /// Disposes the alternative item's entity and forgets the item. It also resets the active
        /// flag, so the next alternative starts unswapped.
        /// </summary>
        private void ClearTempMeasureItem()
        {
            MeasureItem measureItem = this.tempMeasureItem;
            if (measureItem != null)
            {
                ShadingEntity shadingEntity = measureItem.ShadingEntity;
                if (shadingEntity != null)
                {
                    IDisposable disposable = shadingEntity as IDisposable;
                    if (disposable != null)
                    {
                        disposable.Dispose();
                    }
                    this.tempMeasureItem.ShadingEntity = null;
                }
                this.tempMeasureItem = null;
                this.activeTempMeasureItem = false;
            }
        }

        /// <summary>
        /// Returns the nearest measurement marker hit by the ray, searching both committed items
        /// and info items. A tie keeps the first one found. FarDist falls back to NearDist when the
        /// ray has no far hit.
        /// </summary>
        /// <summary>
        /// What the ray from the eye through a screen point hits: the move arrows first, then the
        /// nearest of the measure items, the document's entities and the external references'
        /// entities. With targets, only those entities are hit. Null when nothing is hit.
        /// </summary>
        /// <param name="location">スクリーン座標</param>
        /// <param name="position">視点</param>
        /// <param name="vector">視線方向</param>
        /// <param name="moveEntityManager">図形移動中の管理 (null可)</param>
        /// <param name="targets">対象エンティティ (null は全て)</param>
        public SearchCrossPointInfo SearchCrossPoint(System.Drawing.Point location, PointF position, PointF vector, MoveEntityManager moveEntityManager, SceneCommentTargets targets)
        {
            const float zNear = 0f;
            // A hit on the move arrows wins outright, even when a model face is nearer. It is
            // reported with external ID 0 and no offset.
            if (moveEntityManager != null)
            {
                ShadingEntities.FindInfo arrow = moveEntityManager.Find(position, vector, zNear);
                if (arrow != null)
                {
                    return CreateSearchCrossPointInfo(arrow, 0, position, vector, new PointF());
                }
            }

            // Measure markers seed the nearest hit. A model entity replaces one only when strictly
            // nearer, so a tie keeps the marker.
            ShadingEntities.FindInfo nearest = this.FindMeasureItem(position, vector, zNear);
            uint nearestExternalID = 0;
            PointF nearestOffset = new PointF();

            // The document's own entities are searched in world coordinates, using the target IDs
            // listed for external ID 0.
            ShadingEntities.FindInfo found = this.shadingEntities.Find(position, vector, zNear, this.cutPlanes, GetTargetEntityIDs(targets, 0));
            if (found != null && (nearest == null || found.NearDist < nearest.NearDist))
            {
                nearest = found;
            }
            foreach (ExternalShadingEntities external in this.externalShadingEntitiesList)
            {
                if (external.ShadingEntities == null)
                {
                    continue;
                }
                uint externalID = external.SettingItem.ID;
                // With targets given, a reference that no target names is skipped entirely.
                if (targets != null && !targets.Exists(t => t.ExternalID == externalID))
                {
                    continue;
                }
                PointF offset = (PointF)external.SettingItem.BasePoint;
                // The ray origin is moved into the reference's coordinates while the direction
                // stays as it is. The offset is kept so the hit can be moved back.
                found = external.ShadingEntities.Find(position - offset, vector, zNear, this.cutPlanes, GetTargetEntityIDs(targets, externalID));
                if (found != null && (nearest == null || found.NearDist < nearest.NearDist))
                {
                    nearest = found;
                    nearestExternalID = externalID;
                    nearestOffset = offset;
                }
            }
            if (nearest == null)
            {
                return null;
            }
            return CreateSearchCrossPointInfo(nearest, nearestExternalID, position, vector, nearestOffset);
        }

        /// <summary>The entity IDs of one external reference (0: the document) among the targets; null for all.</summary>
        private static UInt32Collection GetTargetEntityIDs(SceneCommentTargets targets, uint externalID)
        {
            // Null means search everything. When targets are given, a reference without targets
            // gets an empty collection, and duplicate entity IDs are added once.
            if (targets == null)
            {
                return null;
            }
            UInt32Collection ids = new UInt32Collection();
            foreach (SceneCommentTarget target in targets)
            {
                if (target.ExternalID == externalID && !ids.Contains(target.EntityID))
                {
                    ids.Add(target.EntityID);
                }
            }
            return ids;
        }

        private static SearchCrossPointInfo CreateSearchCrossPointInfo(ShadingEntities.FindInfo found, uint externalID, PointF position, PointF vector, PointF offset)
        {
            // CrossPoint is the eye position plus direction times the near distance: position (0,
            // 0, 1000), direction (0, 0, −1) and distance 400 give (0, 0, 600). The position is
            // already in world coordinates, so no offset is added here.
            SearchCrossPointInfo info = new SearchCrossPointInfo();
            info.ExternalID = externalID;
            info.EntityID = found.ShadingEntity.ID;
            info.NearDistance = found.NearDist;
            info.FarDistance = found.FarDist;
            info.CrossPoint = position + vector * found.NearDist;
            info.CrossFaceNormal = found.NearNormal;
            // The near faces are moved in place by offset, back into world coordinates, changing
            // the array held by found.
            if (found.NearFaces != null)
            {
                found.NearFaces.Move(offset);
            }
            info.CrossFaces = found.NearFaces;
            info.MeasurePointInfo = found.MeasurePointInfo;
            RangeF range = found.ShadingEntity.GetRange();
            // CenterPoint is the entity's range centre shifted by offset, or the cross point when
            // the entity has no range.
            info.CenterPoint = range.Disabled ? info.CrossPoint : range.Center + offset;
            return info;
        }

        /// <summary>
        /// Searches committed items and the info item's items together through a combined copy of
        /// both lists.
        /// </summary>
        private ShadingEntities.FindInfo FindMeasureItem(PointF point, PointF vector, float zNear)
        {
            ShadingEntities.FindInfo findInfo = null;
            List<MeasureItem> list = new List<MeasureItem>();
            list.AddRange(this.measureItems);
            InfomationItem infomationItem = this.infomationItem;
            if (infomationItem != null)
            {
                List<MeasureItem> measureItems = infomationItem.MeasureItems;
                if (measureItems != null)
                {
                    list.AddRange(measureItems);
                }
            }
            using (List<MeasureItem>.Enumerator enumerator = list.GetEnumerator())
            {
                if (enumerator.MoveNext())
                {
                    do
                    {
                        MeasureItem current = enumerator.Current;
                        if (current.ShadingEntity != null)
                        {
                            HitTestInfo hitTestInfo = new HitTestInfo();
                            // No cut planes are passed here, unlike the entity searches in
                            // SearchCrossPoint.
                            current.ShadingEntity.HitTest(point, vector, zNear, null, false, hitTestInfo);
                            if (hitTestInfo.NearHit)
                            {
                                if (findInfo == null)
                                {
                                    findInfo = new ShadingEntities.FindInfo();
                                }
                                else if (findInfo.NearDist <= hitTestInfo.NearDist)
                                {
                                    continue;
                                }
                                findInfo.ShadingEntity = current.ShadingEntity;
                                findInfo.NearDist = hitTestInfo.NearDist;
                                if (hitTestInfo.FarHit)
                                {
                                    findInfo.FarDist = hitTestInfo.FarDist;
                                }
                                else
                                {
                                    findInfo.FarDist = hitTestInfo.NearDist;
                                }
                            }
                        }
                    }
                    while (enumerator.MoveNext());
                }
            }
            GC.KeepAlive(this);
            return findInfo;
        }

        // Fields
        private ShadingEntities shadingEntities;
        /// <summary>
        /// Set by CreateShadingEntitiesBuffer and cleared by the buffer clears; EnableVertexBuffer
        /// reports it.
        /// </summary>
        private bool enableVertexBuffer;
        /// <summary>
        /// Null until built, and null again after a clear; the highlight and cut-plane updates skip
        /// it while null.
        /// </summary>
        private ShadingEntitiesBuffer shadingEntitiesBuffer;
        /// <summary>
        /// Each entry pairs a reference's setting item with its entity set and optional buffer. The
        /// list keeps insertion order and may hold repeated setting IDs.
        /// </summary>
        private List<ExternalShadingEntities> externalShadingEntitiesList;
        /// <summary>
        /// Non-null between SetMeasureBasePoints and a successful AddMeasureItem; Current picks the
        /// active candidate.
        /// </summary>
        private MeasureBasePoints measureBasePoints;
        /// <summary>
        /// The base points behind the last committed item, restored by ProcessBackOfMeasure.
        /// </summary>
        private MeasureBasePoints backupMeasureBasePoints;
        /// <summary>
        /// Committed measurements. Each one's ShadingEntity is disposed when the item is removed by
        /// back or reset.
        /// </summary>
        private List<MeasureItem> measureItems;
        /// <summary>
        /// Null until InitializeInfomationItem runs and again after ClearInfomationItem.
        /// </summary>
        private InfomationItem infomationItem;
        private ArchiBaseLineItems archiBaseLineItems;
        /// <summary>
        /// Set when items are added or removed; UpdateArchiBaseLine rebuilds the lines and clears
        /// it.
        /// </summary>
        private bool reSizeArchiBaseLine;
        /// <summary>
        /// Set by height and floor-name changes; UpdateArchiBaseLine applies it unless a resize
        /// already has.
        /// </summary>
        private bool reHeightArchiBaseLine;
        /// <summary>
        /// When true, archiBaseLineHeight is used instead of the floor level.
        /// </summary>
        private bool enableArchiBaseLineHeight;
        private double archiBaseLineHeight;
        /// <summary>
        /// The second candidate from the last AddMeasureItem, shown with its own entity until
        /// cleared or swapped.
        /// </summary>
        private MeasureItem tempMeasureItem;
        /// <summary>
        /// True while the alternative is the committed item after a swap; reset when the
        /// alternative is cleared.
        /// </summary>
        private bool activeTempMeasureItem;
        /// <summary>
        /// Shared by hit tests, measure ray casts and the cut-plane updates; UpdateCutPlaneFlag
        /// must follow any change to it.
        /// </summary>
        private CutPlanes cutPlanes;
        private string floorName;
        /// <summary>
        /// Starts at its type's default; UpdateRange(entity) treats a Disabled value as empty.
        /// </summary>
        private RangeF range;
    }
}
