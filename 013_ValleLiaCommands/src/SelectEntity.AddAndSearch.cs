/*
 * Keeps the current selection of a select command as two ordered lists, items for the drawing's
 * own entities and externalItems for entities of referenced drawings, and tags each entry with a
 * SelectNo so the two lists can be compared in time. The Add overloads build a SelectedEntity,
 * flag the entity as selected in the Database and store it. ReSelecting and ReSelect rebuild both
 * lists after the command's filter or the database changes. The search members serve point
 * picking: SearchEntity stores a hit in searchEntityIDs together with searchLayout,
 * searchViewport, searchRange and searchPoint, IsEnableSearchEntity checks it against the current
 * mouse point, and NextSearchEntity and PrevSearchEntity step through every candidate using that
 * same state, so SearchEntity must run first. Ctrl, Shift and Alt, along with cancelMode,
 * AppendMode and the fixed-append state, decide whether a pick adds or removes.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using ValleLia.Databases;
using ValleLia.Drawing;
using ValleLia.Entities;
using ValleLia.Math;
using ValleLia.Tools;
using PointF = ValleLia.Math.PointF;
using SelectCommand = ValleLia.Commands.Command;

namespace ValleLia.Commands;

public partial class SelectEntity : SelectItem
{
    /// <summary>
    /// Builds the entry, then stores it in externalItems when the entity IsExternal and in items
    /// otherwise. With between set, the entry goes in front of the list's current last element
    /// rather than after it. For example, in a list of 3 it lands at index 2 and the old last moves
    /// to 3, so that element stays last. between needs a non-empty target list, because the index
    /// would be -1 and List.Insert throws for it.
    /// </summary>
    public void Add(DbEntity entity, DrawingPanel drawingPanel, Layout layout, Viewport viewport, Math.Point selectPoint, Math.Point selectPoint2, SelectedEntity.SelectMethod selectMethod, int selectNo, bool between = false)
    {
        SelectedEntity selectedEntity = new SelectedEntity();
        selectedEntity.Entity = entity;
        selectedEntity.Layout = layout;
        selectedEntity.Viewport = viewport;
        selectedEntity.SelectPoint = selectPoint;
        selectedEntity.SelectPoint2 = selectPoint2;
        selectedEntity.Method = selectMethod;
        selectedEntity.SelectNo = selectNo;
        selectedEntity.DrawingPanel = drawingPanel;
        SelectedEntity value = selectedEntity;
        // The flag is set before the entry is stored, and the overloads below read entity.Selected
        // to skip entities already in the selection.
        Database.SetSelected(entity);
        int index;
        if (entity.IsExternal)
        {
            if (between)
            {
                index = externalItems.Count - 1;
                externalItems.Insert(index, value);
            }
            else
            {
                externalItems.Add(value);
            }
        }
        else if (between)
        {
            index = items.Count - 1;
            items.Insert(index, value);
        }
        else
        {
            items.Add(value);
        }
        GC.KeepAlive(this);
    }

    /// <summary>
    /// Adds one entity with its pick points, method and number, in the active drawing panel (as
    /// the three-argument form does).
    /// </summary>
    public void Add(DbEntity entity, Layout layout, Viewport viewport, Math.Point selectPoint, Math.Point selectPoint2, SelectedEntity.SelectMethod selectMethod, int selectNo)
    {
        Add(entity, activeDrawingPanel, layout, viewport, selectPoint, selectPoint2, selectMethod, selectNo, between: false);
    }

    /// <summary>
    /// Adds with no pick points, method None, the active drawing panel and a fresh select number.
    /// An entity that is already Selected is skipped, so calling this twice does not create a
    /// duplicate entry.
    /// </summary>
    public void Add(DbEntity entity, Layout layout, Viewport viewport)
    {
        int selectNo = GetSelectNo();
        if (!entity.Selected)
        {
            Math.Point selectPoint2 = Math.Point.Empty;
            Math.Point selectPoint = Math.Point.Empty;
            Add(entity, activeDrawingPanel, layout, viewport, selectPoint, selectPoint2, SelectedEntity.SelectMethod.None, selectNo, between: false);
        }
        GC.KeepAlive(this);
    }

    /// <summary>
    /// Adds with no layout and no viewport.
    /// </summary>
    public void Add(DbEntity entity)
    {
        Add(entity, null, null);
    }

    /// <summary>
    /// All entities of the collection share one select number, so GetLastSelectedEntity and
    /// GetSelectNo treat the batch as a single selection step. Entities already Selected are
    /// skipped.
    /// </summary>
    public void Add(DbEntities entities, Layout layout, Viewport viewport)
    {
        int selectNo = GetSelectNo();
        foreach (DbEntity value in entities.Values)
        {
            if (!value.Selected)
            {
                Math.Point selectPoint = Math.Point.Empty;
                Math.Point selectPoint2 = Math.Point.Empty;
                Add(value, activeDrawingPanel, layout, viewport, selectPoint2, selectPoint, SelectedEntity.SelectMethod.None, selectNo, between: false);
            }
        }
        GC.KeepAlive(this);
    }

    /// <summary>
    /// Adds the whole collection with no layout and no viewport.
    /// </summary>
    public void Add(DbEntities entities)
    {
        Add(entities, null, null);
    }

    /// <summary>
    /// Runs both lists through Command.OnSelectingEntity, handling items in pass 0 and
    /// externalItems in pass 1. Kept entries keep their order and SelectNo. Rejected ones are
    /// dropped and their selected flag is cleared in the Database.
    /// </summary>
    public void ReSelecting()
    {
        List<SelectedEntity> list = new List<SelectedEntity>();
        for (int i = 0; i < 2; i++)
        {
            List<SelectedEntity> sourceItems = ((i == 0) ? items : externalItems);
            foreach (SelectedEntity item2 in sourceItems)
            {
                DbEntity entity = item2.Entity;
                SelectCommand selectCommand = Command;
                if (selectCommand.OnSelectingEntity(entity))
                {
                    list.Add(item2);
                }
                else
                {
                    Database.ResetSelected(item2.Entity);
                }
            }
            // The source list is rewritten only after the foreach loop has finished, because
            // changing a List while enumerating it throws.
            sourceItems.Clear();
            if (list.Count > 0)
            {
                sourceItems.AddRange(list);
            }
            // The scratch list is shared by both passes, so it is emptied here so that pass 1 does
            // not inherit entries kept in pass 0.
            list.Clear();
        }
        GC.KeepAlive(this);
    }

    /// <summary>
    /// With clear set, the whole selection is discarded through Clear. Otherwise each entry is
    /// rebound to the objects the Database holds now: the entity is looked up by ExternalID and ID,
    /// and the layout and viewport by ID. An entry is dropped when any of these lookups gives null.
    /// Either way, the method then decides which entry drives the tracker.
    /// </summary>
    public void ReSelect(bool clear)
    {
        SelectedEntity value;
        if (clear)
        {
            Clear();
        }
        else
        {
            List<SelectedEntity> list = new List<SelectedEntity>();
            for (int i = 0; i < 2; i++)
            {
                List<SelectedEntity> sourceItems = ((i == 0) ? items : externalItems);
                foreach (SelectedEntity item in sourceItems)
                {
                    DbEntity entity = item.Entity;
                    // The old object's flag is cleared before the lookup because the entry may
                    // receive a different object. Only entries that survive get SetSelected again
                    // further down.
                    Database.ResetSelected(entity);
                    DbEntity entity2 = item.Entity;
                    DbEntity dbEntity = Database.FindEntity(entity2.ExternalID, entity2.ID);
                    item.Entity = dbEntity;
                    if (dbEntity != null)
                    {
                        Layout layout = item.Layout;
                        if (layout != null)
                        {
                            uint iD = layout.ID;
                            // A null layout lookup marks the entry for removal by setting its
                            // Entity to null. The entry's Layout is overwritten with the lookup
                            // result either way.
                            Layout value2 = (item.Layout = Database.Layouts[iD]);
                            if (value2 == null)
                            {
                                item.Entity = null;
                            }
                        }
                    }
                    // The viewport is checked only for entries that are still alive. Entries with
                    // no layout or no viewport pass these checks unchanged.
                    if (item.Entity != null)
                    {
                        Viewport viewport = item.Viewport;
                        if (viewport != null)
                        {
                            uint iD = viewport.ID;
                            Viewport value3 = (item.Viewport = Database.Viewports[iD]);
                            if (value3 == null)
                            {
                                item.Entity = null;
                            }
                        }
                    }
                    DbEntity entity3 = item.Entity;
                    if (entity3 != null)
                    {
                        Database.SetSelected(entity3);
                        list.Add(item);
                    }
                }
                sourceItems.Clear();
                if (list.Count > 0)
                {
                    sourceItems.AddRange(list);
                }
                list.Clear();
            }
        }
        // The tracker defaults to the most recent entry. If trackerParam still holds an entity,
        // the entry matching it replaces that default: matching is by ID for local entities and by
        // ExternalID plus ID for external ones. trackerParam.Entity is then cleared.
        value = GetLastSelectedEntity();
        if (value != null)
        {
            DbEntity entity4 = trackerParam.Entity;
            if (entity4 != null)
            {
                if (!entity4.IsExternal)
                {
                    foreach (SelectedEntity item2 in items)
                    {
                        if (item2.Entity.ID == trackerParam.Entity.ID)
                        {
                            value = item2;
                            break;
                        }
                    }
                }
                else
                {
                    foreach (SelectedEntity item3 in externalItems)
                    {
                        if (item3.Entity.ExternalID == trackerParam.Entity.ExternalID && item3.Entity.ID == trackerParam.Entity.ID)
                        {
                            value = item3;
                            break;
                        }
                    }
                }
                trackerParam.Entity = null;
            }
        }
        else
        {
            // When no entry is left, the bar is hidden and the cancel and expand modes are reset,
            // the same as ClearMode does.
            HideBar();
            cancelMode = false;
            expandSelectInfos = null;
        }
        // This is reached with null as well when the selection is empty.
        SetTrackerParam(value);
    }

    /// <summary>
    /// Selects every entity on the given layers in the current drawing mode. Nothing happens
    /// without a current layout, or in Model mode without a current viewport. Local entities are
    /// matched against layerIDs. Entities of referenced drawings are matched against
    /// externalLayerIDs keyed by their ExternalID, and only in Model mode. All added entities share
    /// one select number.
    /// </summary>
    public void SelectLayers(UInt32Collection layerIDs, UInt32CollectionDictionary externalLayerIDs)
    {
        DrawingMode drawingMode = Database.DrawingMode;
        DrawingPanel currentDrawingPanel = Database.CurrentDrawingPanel;
        Layout currentLayout = Database.CurrentLayout;
        Viewport viewport = null;
        if (currentLayout == null)
        {
            GC.KeepAlive(this);
            return;
        }
        if (drawingMode == DrawingMode.Model)
        {
            viewport = Database.CurrentViewport;
            if (viewport == null)
            {
                GC.KeepAlive(this);
                return;
            }
        }
        int selectNo = GetSelectNo();
        if (layerIDs != null)
        {
            foreach (DbEntity value2 in Database.Entities.Values)
            {
                // Only Entity instances carry a LayerID, so any other DbEntity is passed over.
                Entity entity = value2 as Entity;
                if (entity != null && layerIDs.Contains(entity.LayerID) && value2.IsSelectDrawingMode(drawingMode))
                {
                    Math.Point selectPoint2 = Math.Point.Empty;
                    Math.Point selectPoint = Math.Point.Empty;
                    Add(value2, currentDrawingPanel, currentLayout, viewport, selectPoint, selectPoint2, SelectedEntity.SelectMethod.None, selectNo, between: false);
                }
            }
        }
        if (externalLayerIDs != null && drawingMode == DrawingMode.Model)
        {
            foreach (ExternalReferenceDatabases.Item item in Database.ExternalReferenceDatabases)
            {
                foreach (DbEntity value3 in item.Database.Entities.Values)
                {
                    Entity entity = value3 as Entity;
                    if (entity != null && externalLayerIDs.Contains(value3.ExternalID, entity.LayerID) && value3.IsSelectDrawingMode(drawingMode))
                    {
                        Math.Point selectPoint4 = Math.Point.Empty;
                        Math.Point selectPoint3 = Math.Point.Empty;
                        Add(value3, currentDrawingPanel, currentLayout, viewport, selectPoint3, selectPoint4, SelectedEntity.SelectMethod.None, selectNo, between: false);
                    }
                }
            }
        }
        GC.KeepAlive(this);
    }

    /// <summary>
    /// Resets the pick mode state: cancelMode goes off and the expand filter is removed.
    /// </summary>
    public void ClearMode()
    {
        cancelMode = false;
        expandSelectInfos = null;
    }

    /// <summary>
    /// Returns the entity to orbit around for viewport bar no. The tracker's entity wins if its
    /// layout has that ViewportBarNo. Failing that, the last selected entry's entity is used if its
    /// layout matches. Otherwise, or when the layout is null, the result is null.
    /// </summary>
    public DbEntity GetViewportBarOrbitBaseEntity(int no)
    {
        TrackerParam trackerParam = this.trackerParam;
        if (trackerParam != null && trackerParam.Entity != null && trackerParam.Layout != null && trackerParam.Layout.ViewportBarNo == no)
        {
            GC.KeepAlive(this);
            return this.trackerParam.Entity;
        }
        SelectedEntity lastSelectedEntity = GetLastSelectedEntity();
        if (lastSelectedEntity != null && lastSelectedEntity.Entity != null)
        {
            Layout layout = lastSelectedEntity.Layout;
            if (layout != null && layout.ViewportBarNo == no)
            {
                GC.KeepAlive(this);
                return lastSelectedEntity.Entity;
            }
        }
        return null;
    }

    /// <summary>
    /// The last entry is the tail of whichever list has the larger SelectNo, and ties go to items.
    /// For example, an items tail of 5 and an externalItems tail of 7 gives the external entry. The
    /// result is null when both lists are empty.
    /// </summary>
    public SelectedEntity GetLastSelectedEntity()
    {
        SelectedEntity result = null;
        if (items.Count > 0 && externalItems.Count > 0)
        {
            if (items[items.Count - 1].SelectNo >= externalItems[externalItems.Count - 1].SelectNo)
            {
                result = items[items.Count - 1];
            }
            else
            {
                result = externalItems[externalItems.Count - 1];
            }
        }
        else if (items.Count > 0)
        {
            result = items[items.Count - 1];
        }
        else if (externalItems.Count > 0)
        {
            result = externalItems[externalItems.Count - 1];
        }
        GC.KeepAlive(this);
        return result;
    }

    /// <summary>
    /// The next number is one more than the larger tail SelectNo of the two lists, and 1 when both
    /// are empty. For example, tails of 4 and 6 give 7. This relies on each list's tail holding its
    /// highest number, which append order keeps.
    /// </summary>
    private int GetSelectNo()
    {
        int result = 1;
        int nextSelectNo = 1;
        if (items.Count > 0)
        {
            result = items[items.Count - 1].SelectNo + 1;
        }
        if (externalItems.Count > 0)
        {
            nextSelectNo = externalItems[externalItems.Count - 1].SelectNo + 1;
        }
        result = ((result < nextSelectNo) ? nextSelectNo : result);
        GC.KeepAlive(this);
        return result;
    }

    /// <summary>
    /// Reads the "BaseFloor" parameter and falls back to "BaseFloorName". It returns an empty
    /// string when neither is found or the entity is null.
    /// </summary>
    private string GetBaseFloor(DbEntity dbEntity)
    {
        string parameterValue = null;
        if (dbEntity == null)
        {
            return string.Empty;
        }
        parameterValue = string.Empty;
        if (dbEntity.GetParameter("BaseFloor", ref parameterValue))
        {
            GC.KeepAlive(this);
            return parameterValue;
        }
        if (dbEntity.GetParameter("BaseFloorName", ref parameterValue))
        {
            GC.KeepAlive(this);
            return parameterValue;
        }
        return string.Empty;
    }

    /// <summary>
    /// Holding Ctrl always makes a pick add, and so does fixed-append mode. Otherwise the result is
    /// cancelMode, inverted while Shift is held.
    /// </summary>
    private bool IsCancelMode()
    {
        if (Application.ModifierKeys.Ctrl)
        {
            GC.KeepAlive(this);
            return false;
        }
        if (IsFixApendMode())
        {
            return false;
        }
        bool cancel = cancelMode;
        if (Application.ModifierKeys.Shift)
        {
            cancel = !cancelMode;
        }
        return cancel;
    }

    /// <summary>
    /// Cancel mode and fixed-append mode both count as appending. Otherwise the result is
    /// AppendMode, inverted only when Ctrl is held without Shift, so Ctrl+Shift leaves AppendMode
    /// as it is.
    /// </summary>
    private bool IsAppendMode()
    {
        if (cancelMode)
        {
            return true;
        }
        if (IsFixApendMode())
        {
            return true;
        }
        bool result = AppendMode;
        if (Application.ModifierKeys.Ctrl && !Application.ModifierKeys.Shift)
        {
            result = !AppendMode;
        }
        return result;
    }

    /// <summary>
    /// Alt held is what SearchEntityIDs reads as ignoreLayer.
    /// </summary>
    private bool IsNotUseLayerBySearch()
    {
        bool alt = Application.ModifierKeys.Alt;
        GC.KeepAlive(this);
        return alt;
    }

    /// <summary>
    /// Group selection needs both the command's EnabledSelectGroup and the application's
    /// SelectGroup setting.
    /// </summary>
    private bool IsSelectGroup()
    {
        int result;
        if (EnabledSelectGroup && Application.SelectEntitySettings.SelectGroup)
        {
            result = 1;
        }
        else
        {
            result = 0;
        }
        return (byte)result != 0;
    }

    private bool IsSelectRange()
    {
        return EnabledSelectRange;
    }

    /// <summary>
    /// Module checks apply only while EnabledSelectModule is set. IsModuleBase then separates a
    /// module's base from its children.
    /// </summary>
    private bool IsModule(DbEntity entity)
    {
        int result;
        if (EnabledSelectModule && entity.IsModule)
        {
            result = 1;
        }
        else
        {
            result = 0;
        }
        GC.KeepAlive(this);
        return (byte)result != 0;
    }

    private bool IsModuleBase(DbEntity entity)
    {
        int result;
        if (EnabledSelectModule && entity.IsModule && entity.IsModuleBase)
        {
            result = 1;
        }
        else
        {
            result = 0;
        }
        GC.KeepAlive(this);
        return (byte)result != 0;
    }

    private bool IsModuleChild(DbEntity entity)
    {
        int result;
        if (EnabledSelectModule && entity.IsModule && !entity.IsModuleBase)
        {
            result = 1;
        }
        else
        {
            result = 0;
        }
        GC.KeepAlive(this);
        return (byte)result != 0;
    }

    /// <summary>
    /// While module selection is on, an entity is typed by TargetEntityType instead of EntityType.
    /// </summary>
    private string GetEntityType(DbEntity entity)
    {
        string entityType = ((!EnabledSelectModule) ? entity.EntityType : entity.TargetEntityType);
        GC.KeepAlive(this);
        return entityType;
    }

    /// <summary>
    /// Appending is fixed while a tracker direction or an expand filter is active, and in that
    /// state Shift and Ctrl no longer switch the mode.
    /// </summary>
    private bool IsFixApendMode()
    {
        int result;
        if (trackerDirection == null && expandSelectInfos == null)
        {
            result = 0;
        }
        else
        {
            result = 1;
        }
        return (byte)result != 0;
    }

    /// <summary>
    /// True while the current hit still lies under the mouse, in the drawing it was found in (a
    /// referenced drawing's range is shifted to that drawing's coordinates as in SearchEntity).
    /// </summary>
    private bool IsEnableSearchEntity()
    {
        return IsEnableSearchEntityIDs(searchEntityIDs);
    }

    /// <summary>
    /// True while every candidate of the cycling list still lies under the mouse, so the order
    /// the user steps through stays the same.
    /// </summary>
    private bool IsEnableSearchEntityList()
    {
        // Every candidate is checked, and a single one no longer under the mouse makes the result
        // false. An empty list also gives false.
        foreach (SearchEntityIDs item in searchEntityIDsList)
        {
            if (!IsEnableSearchEntityIDs(item))
            {
                return false;
            }
        }
        return searchEntityIDsList.Count > 0;
    }

    /// <summary>
    /// Tests whether any stored ID still intersects the search range around the current mouse
    /// point. Without a viewport (paper mode), the layout's draw entities are used. Inside a
    /// viewport, a point in the polygon clip-out area fails at once. Local IDs are tried first,
    /// then each referenced drawing that has an entry in ExternalIDs.
    /// </summary>
    private bool IsEnableSearchEntityIDs(SearchEntityIDs ids)
    {
        if (activeDrawingPanel == null || ids.Count <= 0)
        {
            return false;
        }
        if (searchViewport == null)
        {
            RectangleF range = GetSearchRange(activeDrawingPanel, activeMousePoint);
            return searchLayout != null && IsEnableSearchEntityIDs(ids.IDs, searchLayout.DrawEntities, range, false);
        }
        Math.Point paperPoint = activeDrawingPanel.PointToPaper(activeMousePoint);
        if (searchViewport.IsPolygonClipOut(paperPoint))
        {
            return false;
        }
        bool marginArea = searchViewport.IsMarginArea(paperPoint);
        RectangleF viewportRange = GetSearchRange(activeDrawingPanel, activeMousePoint, searchViewport);
        if (ids.IDs.Count > 0 && IsEnableSearchEntityIDs(ids.IDs, searchViewport.DrawEntities, viewportRange, marginArea))
        {
            return true;
        }
        foreach (ExternalDrawEntities externalDrawEntities in searchViewport.ExternalDrawEntitiesList)
        {
            UInt32Collection externalIDs;
            if (!ids.ExternalIDs.TryGetValue(externalDrawEntities.SettingItem.ID, out externalIDs))
            {
                continue;
            }
            // The referenced drawing's base point is carried to paper units, and the range is
            // shifted by minus that amount. For example, a base point at (100,50) moves a range at
            // (120,60) to (20,10). This matches the shift SearchEntity applied when the hit was
            // found.
            Math.Point point = externalDrawEntities.SettingItem.BasePoint * searchViewport.ToPaperMatrix * searchViewport.Scale;
            PointF pointF = point;
            RectangleF range = viewportRange;
            range.Offset(0f - pointF.X, 0f - pointF.Y);
            if (IsEnableSearchEntityIDs(externalIDs, externalDrawEntities.DrawEntities, range, marginArea))
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// searchEntityIDs is emptied in place, while the cycling list is set to null so that the next
    /// Next or Prev call rebuilds it.
    /// </summary>
    private void ResetSearch()
    {
        searchMethod = SelectedEntity.SelectMethod.None;
        searchLayout = null;
        searchViewport = null;
        searchEntityIDs.Clear();
        searchEntityIDsList = null;
        showSearchEntity = false;
    }

    /// <summary>
    /// One intersecting ID is enough. IDs with no draw entity are ignored. When marginClip is set
    /// (the point is in the viewport margin), entities marked MarginClip do not count.
    /// </summary>
    private bool IsEnableSearchEntityIDs(UInt32Collection ids, DrawEntities drawEntities, RectangleF range, bool marginClip)
    {
        foreach (uint current in ids)
        {
            DrawEntity value2 = drawEntities[current];
            if (value2 != null && (!marginClip || !value2.MarginClip) && value2.Intersects(range, activeDrawingPanel.Scale))
            {
                GC.KeepAlive(this);
                return true;
            }
        }
        GC.KeepAlive(this);
        return false;
    }

    /// <summary>
    /// Performs a point pick. The cancel state and drawing mode are captured first so that later
    /// checks follow the same rule. In Model mode the viewport under the point is searched: local
    /// draw entities first, then referenced drawings only when EnabledSelectExternal is set and
    /// nothing local was hit, stopping at the first referenced drawing with a hit. In paper mode
    /// the layout's draw entities are searched. Every path that finds nothing ends in ResetSearch.
    /// </summary>
    private void SearchEntity()
    {
        searchMethod = SelectedEntity.SelectMethod.Point;
        searchIsCancelMode = IsCancelMode();
        searchDrawingMode = GetSelectDrawingMode();
        searchEntityIDsList = null;
        showSearchEntity = false;
        DrawingPanel drawingPanel = activeDrawingPanel;
        if (drawingPanel != null)
        {
            searchPoint = drawingPanel.PointToPaper(activeMousePoint);
            Layout layout = (searchLayout = Database.Layouts[activeDrawingPanel.LayoutID]);
            if (layout != null)
            {
                if (searchDrawingMode == DrawingMode.Model)
                {
                    Viewport viewport = (searchViewport = layout.FindViewport(searchPoint, true));
                    if (viewport != null)
                    {
                        searchEntityIDs.Clear();
                        searchRange = GetSearchRange(activeDrawingPanel, activeMousePoint, searchViewport);
                        if (!searchViewport.IsPolygonClipOut(searchPoint))
                        {
                            bool marginArea = searchViewport.IsMarginArea(searchPoint);
                            SearchEntityIDs(searchEntityIDs.IDs, searchViewport.DrawEntities, searchRange, marginArea);
                            if (searchEntityIDs.IDs.Count > 0)
                            {
                                GC.KeepAlive(this);
                                return;
                            }
                            if (EnabledSelectExternal)
                            {
                                // A single collection serves all referenced drawings. It stays
                                // empty until one of them yields a hit, and then it is stored
                                // under that drawing's ID and the method returns.
                                UInt32Collection uInt32Collection = new UInt32Collection();
                                foreach (ExternalDrawEntities externalDrawEntities in searchViewport.ExternalDrawEntitiesList)
                                {
                                    Matrix matrix = searchViewport.ToPaperMatrix;
                                    Math.Point point = externalDrawEntities.SettingItem.BasePoint * matrix * searchViewport.Scale;
                                    PointF pointF = point;
                                    RectangleF range = searchRange;
                                    float dy = 0f - pointF.Y;
                                    range.Offset(0f - pointF.X, dy);
                                    SearchEntityIDs(uInt32Collection, externalDrawEntities.DrawEntities, range, marginArea);
                                    if (uInt32Collection.Count <= 0)
                                    {
                                        continue;
                                    }
                                    uint iD = externalDrawEntities.SettingItem.ID;
                                    searchEntityIDs.ExternalIDs[iD] = uInt32Collection;
                                    GC.KeepAlive(this);
                                    return;
                                }
                            }
                        }
                    }
                }
                else
                {
                    searchViewport = null;
                    searchEntityIDs.Clear();
                    searchRange = GetSearchRange(activeDrawingPanel, activeMousePoint);
                    SearchEntityIDs(searchEntityIDs.IDs, searchLayout.DrawEntities, searchRange, false);
                    if (searchEntityIDs.IDs.Count > 0)
                    {
                        GC.KeepAlive(this);
                        return;
                    }
                }
            }
        }
        ResetSearch();
    }

    /// <summary>
    /// Walks the draw list from Tail back through Prev, so entities later in the list are tried
    /// first, and it stops at the first entity that qualifies. Only entities whose Selected flag
    /// equals searchIsCancelMode are considered: unselected ones when adding, selected ones when
    /// cancelling. A module child is replaced by its base entity when that base exists.
    /// </summary>
    private void SearchEntityIDs(UInt32Collection ids, DrawEntities drawEntities, RectangleF range, bool marginClip)
    {
        DrawingMode selectDrawingMode = GetSelectDrawingMode();
        DrawEntity value = drawEntities.Tail;
        while (value != null)
        {
            if (value.Entity.Selected == searchIsCancelMode)
            {
                bool alt = Application.ModifierKeys.Alt;
                GC.KeepAlive(this);
                // Holding Alt, or being in cancel mode, passes ignoreLayer as true to
                // IsSearchEntity.
                bool ignoreLayer = alt || searchIsCancelMode;
                if (value.IsSearchEntity(range, activeDrawingPanel.Scale, ignoreLayer) && value.Intersects(range, activeDrawingPanel.Scale) && (!value.MarginClip || !marginClip))
                {
                    DbEntity dbEntity = (DbEntity)value.Entity;
                    if (IsModuleChild(dbEntity))
                    {
                        DbEntity moduleBaseEntity = dbEntity.GetModuleBaseEntity();
                        if (moduleBaseEntity != null)
                        {
                            dbEntity = moduleBaseEntity;
                        }
                    }
                    if (!searchIsCancelMode)
                    {
                        SelectCommand selectCommand = Command;
                        // To be added, the entity must pass the expand filter (if one is set) and
                        // the command's OnSelectingEntity. Its select-together entities are then
                        // kept when IsSelect accepts them.
                        if ((expandSelectInfos == null || dbEntity.IsExpandSelect(expandSelectInfos)) && selectCommand.OnSelectingEntity(dbEntity))
                        {
                            foreach (DbEntity current in GetSelectTogetherEntities(dbEntity, searchIsCancelMode, true, null, null))
                            {
                                if (IsSelect(current, selectDrawingMode, true))
                                {
                                    ids.Add(current.ID);
                                }
                            }
                            // The picked entity's own ID is appended after its companions.
                            ids.Add(dbEntity.ID);
                            break;
                        }
                    }
                    else if (ContainsEntity(dbEntity.ExternalID, dbEntity.ID))
                    {
                        foreach (DbEntity current2 in GetSelectTogetherEntities(dbEntity, searchIsCancelMode, true, null, null))
                        {
                            if (IsCancelSelect(current2, null))
                            {
                                ids.Add(current2.ID);
                            }
                        }
                        ids.Add(dbEntity.ID);
                        break;
                    }
                }
            }
            value = value.Prev;
        }
        GC.KeepAlive(this);
    }

    /// <summary>
    /// On the first call, builds the cycling list: the current hit comes first, followed by all
    /// candidates from the viewport or layout. Referenced drawings are added when enabled and fewer
    /// than 100 entries have been gathered. An empty list resets the search. The first call only
    /// shows the entry at position 0, and later calls advance and wrap. For example, with 3
    /// entries, position 2 steps to 3 and wraps to 0. In Model mode searchViewport must already be
    /// set by SearchEntity.
    /// </summary>
    private void NextSearchEntity()
    {
        if (activeDrawingPanel == null)
        {
            return;
        }
        if (searchEntityIDsList == null)
        {
            searchEntityIDsList = new List<SearchEntityIDs>();
            if (searchEntityIDs.Count > 0)
            {
                SearchEntityIDs item = new SearchEntityIDs();
                item.Copy(searchEntityIDs);
                searchEntityIDsList.Add(item);
            }
            if (searchDrawingMode == DrawingMode.Model)
            {
                bool marginArea = searchViewport.IsMarginArea(searchPoint);
                SearchEntityIDsList(0u, searchViewport.DrawEntities, searchRange, marginArea);
                // The 100-entry limit is checked once before the loop, not for each referenced
                // drawing.
                if (EnabledSelectExternal && searchEntityIDsList.Count < 100)
                {
                    foreach (ExternalDrawEntities externalDrawEntities in searchViewport.ExternalDrawEntitiesList)
                    {
                        Matrix matrix = searchViewport.ToPaperMatrix;
                        Math.Point point = externalDrawEntities.SettingItem.BasePoint * matrix * searchViewport.Scale;
                        PointF pointF = point;
                        RectangleF range = searchRange;
                        float dy = 0f - pointF.Y;
                        range.Offset(0f - pointF.X, dy);
                        uint iD = externalDrawEntities.SettingItem.ID;
                        SearchEntityIDsList(iD, externalDrawEntities.DrawEntities, range, marginArea);
                    }
                }
            }
            else
            {
                SearchEntityIDsList(0u, searchLayout.DrawEntities, searchRange, false);
            }
            if (searchEntityIDsList.Count <= 0)
            {
                ResetSearch();
                return;
            }
            searchEntityIDsListPosition = 0;
        }
        if (!showSearchEntity)
        {
            ShowSearchEntity();
        }
        else
        {
            searchEntityIDsListPosition++;
        }
        if (searchEntityIDsListPosition >= searchEntityIDsList.Count)
        {
            searchEntityIDsListPosition = 0;
        }
        // Copying the entry into searchEntityIDs makes IsEnableSearchEntity and the final pick use
        // the candidate that was stepped to.
        searchEntityIDs.Copy(searchEntityIDsList[searchEntityIDsListPosition]);
        GC.KeepAlive(this);
    }

    /// <summary>
    /// Mirrors NextSearchEntity but steps backwards: from position 0 it wraps to Count - 1. For
    /// example, with 3 entries it wraps to 2.
    /// </summary>
    private void PrevSearchEntity()
    {
        if (activeDrawingPanel == null)
        {
            return;
        }
        if (searchEntityIDsList == null)
        {
            searchEntityIDsList = new List<SearchEntityIDs>();
            if (searchEntityIDs.Count > 0)
            {
                SearchEntityIDs item = new SearchEntityIDs();
                item.Copy(searchEntityIDs);
                searchEntityIDsList.Add(item);
            }
            if (searchDrawingMode == DrawingMode.Model)
            {
                bool marginArea = searchViewport.IsMarginArea(searchPoint);
                SearchEntityIDsList(0u, searchViewport.DrawEntities, searchRange, marginArea);
                if (EnabledSelectExternal && searchEntityIDsList.Count < 100)
                {
                    foreach (ExternalDrawEntities externalDrawEntities in searchViewport.ExternalDrawEntitiesList)
                    {
                        Matrix matrix = searchViewport.ToPaperMatrix;
                        Math.Point point = externalDrawEntities.SettingItem.BasePoint * matrix * searchViewport.Scale;
                        PointF pointF = point;
                        RectangleF range = searchRange;
                        float dy = 0f - pointF.Y;
                        range.Offset(0f - pointF.X, dy);
                        uint iD = externalDrawEntities.SettingItem.ID;
                        SearchEntityIDsList(iD, externalDrawEntities.DrawEntities, range, marginArea);
                    }
                }
            }
            else
            {
                SearchEntityIDsList(0u, searchLayout.DrawEntities, searchRange, false);
            }
            if (searchEntityIDsList.Count <= 0)
            {
                ResetSearch();
                return;
            }
            searchEntityIDsListPosition = 0;
        }
        if (!showSearchEntity)
        {
            ShowSearchEntity();
        }
        else
        {
            searchEntityIDsListPosition--;
        }
        if (searchEntityIDsListPosition < 0)
        {
            searchEntityIDsListPosition = searchEntityIDsList.Count - 1;
        }
        // Copying the entry into searchEntityIDs makes the stepped candidate the current hit.
        searchEntityIDs.Copy(searchEntityIDsList[searchEntityIDsListPosition]);
        GC.KeepAlive(this);
    }
}
