/*
 * Scales a set of entities about a base point and previews the result before committing it. The
 * user picks entities, then picks points or types a factor in the panel. Picking entities collects
 * the working set, and in simple rubber mode builds an enclosing box. ScaleEntities then either
 * transforms that box into a rubber cube preview or, when the box is empty, scales the entities
 * and repairs containers, wires, fixtures and measures. Each new preview first calls
 * CancelUpdateEntities, and a commit calls FlushUpdateEntities before CommandEnd. SelectItem moves
 * from selectEntity to selectScale to null, and the Enter and Back handlers branch on which step
 * is active.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using ValleLia.Databases;
using ValleLia.Drawing;
using ValleLia.Entities;
using ValleLia.Entities.Architecture;
using ValleLia.Entities.Facility;
using ValleLia.Entities.General;
using ValleLia.Math;
using ValleLia.Primitives;
using ValleLia.Tools;
using BeamPenetrationArea = ValleLia.Entities.Architecture.BeamPenetrationArea;
using Cube = ValleLia.Primitives.Cube;
using ElectricWire = ValleLia.Entities.Facility.ElectricWire;
using Measure = ValleLia.Entities.General.Measure;
using Point = ValleLia.Math.Point;

namespace ValleLia.Commands.Common
{
    public class Scale : CommandCommon
    {
        private SelectEntity selectEntity;
        private SelectScale selectScale;
        /// <summary>
        /// Rubber item holding rubberCube; it is shown only while a box preview is current.
        /// </summary>
        RubberOfPrimitive rubberOutSideItem;
        Cube rubberCube;
        /// <summary>
        /// An empty box means previews scale the real entities; a non-empty box means previews only
        /// move rubberCube.
        /// </summary>
        Box outsideBox;
        ScalePanel panel;
        DbEntities entities;
        /// <summary>
        /// Set when the typed-factor method advances past the base point, so Back can return to
        /// point picking and restore the drawing mode.
        /// </summary>
        bool baseBack;
        public Scale()
        {
            EnabledUpdateAutoEnvelope = true;
            EnabledUpdateAutoWiringHiddenLine = true;
        }

        /// <summary>
        /// The command is offered only while at least one entity is selected.
        /// </summary>
        public static void OnCommandStatus(SelectEntity selectEntity, CommandStatus status)
        {
            status.Enabled = selectEntity.Count > 0;
        }
        public override bool OnInitialize(string[] cmd, string[] args, SelectEntity selectEntity)
        {
            // Without a selection initialisation fails and no panel, rubber item or handlers are
            // created.
            ObjectStart = selectEntity.Count > 0;
            if (!ObjectStart)
            {
                return false;
            }
            this.selectEntity = selectEntity;
            panel = new ScalePanel();
            AddPanel(panel, 20);
            panel.ScaleMethodChanged += ScaleMethodChanged;
            panel.ScaleChanged += ScaleChanged;
            selectScale = new SelectScale();
            rubberOutSideItem = new RubberOfPrimitive();
            rubberOutSideItem.SetFixColor(Application.SystemColors.Rubber);
            // Only in Current drawing mode is the rubber item bound to a layout: the tracker's
            // layout if there is one, otherwise the current layout.
            if (DrawingMode == DrawingMode.Current)
            {
                if (selectEntity.TrackerParam.Layout != null)
                {
                    Layout layout = selectEntity.TrackerParam.Layout;
                    rubberOutSideItem.LayoutID = layout.ID;
                }
                else
                {
                    rubberOutSideItem.LayoutID = CurrentLayoutID;
                }
            }
            AddRubberItem(rubberOutSideItem);
            // The cube's shape is overwritten by every box preview in ScaleEntities.
            rubberCube = new Cube();
            rubberCube.PenColor = 7;
            rubberCube.PenWidth = 1;
            rubberCube.PenPattern = 1;
            rubberOutSideItem.Add(rubberCube);
            rubberOutSideItem.Visible = false;
            return true;
        }
        public override void OnStart()
        {
            SelectItem = selectEntity;
            UpdateOperationMessage();
        }
        public override void OnEnd()
        {
            rubberOutSideItem.Clear();
            GC.KeepAlive(this);
        }
        public override void OnEnter()
        {
            // Enter at the selection step freezes the working set and its enclosing box, then
            // switches to point picking.
            if (SelectItem == selectEntity)
            {
                if (selectEntity.Count > 0)
                {
                    DbEntities lEntities = GetEntities(selectEntity);
                    entities = lEntities;
                    SetOutsideBox(lEntities);
                    selectScale.SetDrawingMode(DrawingMode);
                    SelectItem = selectScale;
                    UpdateOperationMessage();
                }
            }
            else if (SelectItem == null)
            {
                // At the final typed-factor step a box preview has not touched the entities, so it
                // is cancelled and the box is cleared. The ScaleEntities call then takes the
                // direct path. With an empty box the preview already scaled the entities, and the
                // flush below keeps that result.
                if (!outsideBox.IsEmpty())
                {
                    CancelUpdateEntities();
                    rubberOutSideItem.Visible = false;
                    SetOutsideBox(null);
                    // Nothing is scaled unless a base point was picked.
                    if (selectScale.SelectCount > 0)
                    {
                        DbEntities lEntities = entities;
                        ScaleEntities(lEntities, selectScale.BasePoint, panel.Scale, panel.PartsScale, panel.SymbolScale);
                    }
                }
                FlushUpdateEntities();
                CommandEnd();
            }
        }
        public override void OnEnterStatus(CommandStatus status)
        {
            if (SelectItem == selectEntity)
            {
                status.Enabled = true;
            }
            else if (SelectItem == selectScale)
            {
                // Enter is disabled while points are being picked, because that step completes
                // through OnSelectScale.
                status.Enabled = false;
            }
            else if (SelectItem == null)
            {
                status.Enabled = true;
            }
            GC.KeepAlive(this);
        }
        public override void OnBack()
        {
            if (SelectItem == selectEntity)
            {
                CommandEnd();
            }
            else if (SelectItem == selectScale)
            {
                // Backing out of point picking ends the command with ReSelectOnEnd set, unlike
                // backing out of the selection step.
                ReSelectOnEnd = true;
                CommandEnd();
            }
            else if (SelectItem == null)
            { 
                // Both branches return to point picking; only the baseBack path also reapplies the
                // drawing mode and clears the flag.
                if(baseBack)
                {
                    baseBack = false;
                    selectScale.SetDrawingMode(DrawingMode);
                    SelectItem = selectScale;
                    UpdateOperationMessage();
                }
                else
                {
                    SelectItem = selectScale;
                    UpdateOperationMessage();
                }
            }
        }
        public override void OnBackStatus(CommandStatus status)
        {
            status.Enabled = true;
            GC.KeepAlive(this);
        }
        public override void OnShownContextForm(ContextForm contextForm)
        {
            // The context form gets its own panel, initialised from the command's panel.
            ScalePanel scalePanel = new ScalePanel();
            scalePanel.InitContextPanel(panel);
            contextForm.Panel = scalePanel;
            GC.KeepAlive(this);
        }
        /// <summary>
        /// Live preview while the cursor moves: the previous preview is undone and redone with the
        /// tracked factor. In the typed-factor method the panel also shows that factor.
        /// </summary>
        public override void OnMoveScale(SelectedScale tempItem)
        {
            CancelUpdateEntities();
            rubberOutSideItem.Visible = false;
            DbEntities lEntities = entities;
            ScaleEntities(lEntities, tempItem.BasePoint, tempItem.Scale, panel.PartsScale, panel.SymbolScale);
            if (panel.ScaleMethod == ScalePanel.ScaleMethodType.SelectScale)
            {
                panel.Scale = tempItem.Scale;
            }
            GC.KeepAlive(this);
        }
        /// <summary>
        /// Leaving the pick undoes the preview, and in the typed-factor method resets the panel
        /// factor to 1.0.
        /// </summary>
        public override void OnLeaveScale()
        {
            CancelUpdateEntities();
            rubberOutSideItem.Visible = false;
            if (panel.ScaleMethod == ScalePanel.ScaleMethodType.SelectScale)
            {
                panel.Scale = 1.0;
            }
            GC.KeepAlive(this);
        }
        /// <summary>
        /// A completed pick commits. The box is cleared first so ScaleEntities scales the entities
        /// instead of only the cube.
        /// </summary>
        public override void OnSelectScale(SelectedScale item)
        {
            CancelUpdateEntities();
            rubberOutSideItem.Visible = false;
            SetOutsideBox(null);
            DbEntities lEntities = entities;
            ScaleEntities(lEntities, item.BasePoint, item.Scale, panel.PartsScale, panel.SymbolScale);
            FlushUpdateEntities();
            CommandEnd();
        }
        /// <summary>
        /// In the typed-factor method, once a base point exists the command moves to the null step
        /// and waits for Enter. It previews with the panel factor in the meantime.
        /// </summary>
        public override void OnSelectChangedPoint()
        {
            rubberOutSideItem.Visible = false;
            if (panel.ScaleMethod == ScalePanel.ScaleMethodType.SelectScale)
            {
                if (selectScale.SelectCount > 0)
                {
                    baseBack = true;
                    SelectItem = null;
                    CancelUpdateEntities();
                    DbEntities lEntities = entities;
                    ScaleEntities(lEntities, selectScale.BasePoint, panel.Scale, panel.PartsScale, panel.SymbolScale);
                }
            }
            UpdateOperationMessage();
        }
        /// <summary>
        /// Scales a preview or the real entities; a factor of zero or below returns without doing
        /// anything.
        /// </summary>
        private void ScaleEntities(DbEntities entities, Point origen, double scale, bool partsScale, bool symbolScale)
        {
            if (scale <= 0) return;
            ScaleArg scaleArg = new ScaleArg();
            scaleArg.BasePoint = origen;
            scaleArg.Scale = scale;
            scaleArg.PartsScale = partsScale;
            scaleArg.SymbolScale = symbolScale;
            // The box is moved so the base point sits at the origin, scaled, and moved back, which
            // scales it about the base point. With factor 2, a face 6 units from the base point
            // ends 12 units from it.
            if (!outsideBox.IsEmpty())
            {
                Box box = outsideBox;
                box.Move(-scaleArg.BasePoint);
                box.Scale(scale);
                box.Move(scaleArg.BasePoint);
                rubberCube.ShapeOfLower.Normal = box.Normal;
                rubberCube.ShapeOfLower.Vector = box.Vector;
                rubberCube.ShapeOfLower.Center = box.Center;
                rubberCube.ShapeOfLower.Width = box.Width;
                rubberCube.ShapeOfLower.Height = box.Height;
                rubberCube.Depth = box.Depth;
                rubberOutSideItem.Visible = true;
            }
            else
            {
                // Entities are scaled in GetSortedList order; entities that implement no IScale
                // are left as they are.
                foreach (DbEntity sortedEntity in GetSortedList(entities))
                {
                    IScale scalable = sortedEntity as IScale;
                    if (scalable != null)
                    {
                        scalable.Scale(scaleArg);
                    }
                }
                // Scaled entities are grouped by their container ID, and each container is asked
                // to scale its group. A refusal cancels all pending updates, but the remaining
                // containers are still processed.
                Dictionary<uint, DbEntities> dictionary = Container.GetContainerEntities(entities);
                foreach (uint containerId in dictionary.Keys)
                {
                    if ((FindEntity(containerId) is Container container) && !container.ScaleContainer(dictionary[containerId], scaleArg))
                    {
                        CancelUpdateEntities();
                    }
                }
                // These repairs run after all geometry has changed. Wire hidden-line marks are
                // refreshed, and ElectricWire is also passed the scaled set to update its
                // linkages.
                foreach (DbEntity entity in entities.Values)
                {
                    if (entity is ElWire wire)
                    {
                        wire.UpdateHiddenLineMarks();
                    }
                    if (entity is ElectricWire wire2)
                    {
                        wire2.UpdateHiddenLineMarks();
                        wire2.UpdateDeleteLinkageItem(entities);
                    }
                }
                // Fixtures are reattached to their walls only after the walls themselves have been
                // scaled.
                foreach (DbEntity entity in entities.Values)
                {
                    if (entity is Fixture fixture)
                    {
                        fixture.AttachToParentWall();
                    }
                }
                // A measure drag point linked to an entity outside the scaled set loses that
                // linkage, and its width and height information is recomputed.
                foreach (DbEntity entity in entities.Values)
                {
                    if (entity is Measure measure)
                    {
                        LinkageItem linkageItem;
                        LinkageItem linkageItem2;
                        linkageItem2 = measure.GetLinkageItem("DragPoint0");
                        if (linkageItem2 != null && !entities.Contains(linkageItem2.ID))
                        {
                            measure.DeleteLinkageItem("DragPoint0");
                            measure.UpdateWHInformation();
                        }
                        linkageItem =measure.GetLinkageItem("DragPoint1");
                        if (linkageItem != null && !entities.Contains(linkageItem.ID))
                        {
                            measure.DeleteLinkageItem("DragPoint1");
                            measure.UpdateWHInformation();
                        }
                    }
                }
                GC.KeepAlive(this);
            }
        }
        /// <summary>
        /// Resets the box to zero extents and axes X and Z. It stays empty for null or empty input,
        /// and also when neither simple rubber mode nor its debug switch applies.
        /// </summary>
        private void SetOutsideBox(DbEntities entities)
        {
            outsideBox.Vector = Point.XVector;
            outsideBox.Normal = Point.ZVector;
            outsideBox.Width = 0.0;
            outsideBox.Height = 0.0;
            outsideBox.Depth = 0.0;
            if (entities != null && entities.Count > 0)
            {
                if (IsSimpleRubberMode(entities) || (Application.Debug && Application.get_Debug("SimpleRubberMode")))
                {
                    // Bounding-box queries are bracketed by container buffering.
                    BeginBufferingOfContainer();
                    foreach (DbEntity entity in entities.Values)
                    {
                        Box boundingBox = entity.GetBoundingBox();
                        if (!boundingBox.IsEmpty())
                        {
                            // The centre is seeded from the first non-empty bounding box so
                            // expansion grows from there and not from the origin.
                            if (outsideBox.IsEmpty())
                            {
                                outsideBox.Center = boundingBox.Center;
                            }
                            // Expands the box by all eight corners of each entity's bounding box.
                            for (int i = 0; i < 8; i += 1)
                            {
                                Point edge = boundingBox.get_Edge(i);
                                outsideBox.ExpandArea(edge);
                            }
                        }
                    }
                    EndBufferingOfContainer();
                }
            }
        }
        /// <summary>
        /// Builds the working set from the selection. For a SingleLine item, the IDs listed for
        /// that item's viewport are added, skipping duplicates and IDs that FindEntity cannot
        /// resolve.
        /// </summary>
        private DbEntities GetEntities(SelectEntity selectEntity)
        {
            DbEntities entities = new DbEntities();
            foreach (SelectedEntity selected in selectEntity.Items)
            {
                if (selected.Entity.GetType() == typeof(SingleLine))
                {
                    List<uint> list = ((SingleLine)selected.Entity).GetSingleLineIDs(selected.Viewport.ID);
                    if (list != null)
                    {
                        foreach (uint num in list)
                        {
                            if (!entities.Contains(num))
                            {
                                DbEntity item = FindEntity(num);
                                if (item != null)
                                {
                                    entities.Add(item);
                                }
                            }
                        }
                    }
                }
                else
                {
                    entities.Add(selected.Entity);
                }
            }
            // Wall fixtures not already in the set are collected first and added after the loop,
            // rather than while entities.Values is being enumerated.
            List<uint> ids = new List<uint>();
            foreach (DbEntity entity in entities.Values)
            {
                if (entity is AWall wall)
                {
                    DbEntities fixtureEntities = wall.GetFixtureEntities();
                    if (fixtureEntities != null)
                    {
                        foreach (DbEntity fixtureEntity in fixtureEntities.Values)
                        {
                            if (!entities.Contains(fixtureEntity.ID))
                            {
                                ids.Add(fixtureEntity.ID);
                            }
                        }
                    }
                }
            }
            foreach (uint id in ids)
            {
                entities.Add(FindEntity(id));
            }
            // Linked BeamPenetrationArea entities are added, then module entities are removed from
            // the final set.
            AddLinkedEntitiesByType(entities, typeof(BeamPenetrationArea));
            RemoveModuleEntities(entities);
            return entities;
        }
        /// <summary>
        /// Moves entities referenced under key 0 of any RouteInfomationText's link entities to the
        /// front, keeping relative order in both groups. For A, B, C where a route text links C,
        /// the result is C, A, B.
        /// </summary>
        private DbEntityList GetSortedList(DbEntities entities)
        {
            HashSet<uint> ids = new HashSet<uint>();
            foreach (DbEntity entity in entities.Values)
            {
                if (typeof(RouteInfomationText).IsInstanceOfType(entity))
                {
                    DbEntitiesDictionary linkEntities = ((RouteInfomationText)entity).GetLinkEntities();
                    if (linkEntities.Contains(0u))
                    {
                        ids.UnionWith(linkEntities[0u].Keys);
                    }
                }
            }
            DbEntityList list = new DbEntityList();
            DbEntityList list2 = new DbEntityList();
            foreach (DbEntity entity in entities.Values)
            {
                if (ids.Contains(entity.ID))
                {
                    list.Add(entity);
                    continue;
                }
                list2.Add(entity);
            }
            list2.InsertRange(0, list);
            GC.KeepAlive(this);
            return list2;
        }
        /// <summary>
        /// Sets the prompt for the active step. During point picking with selected points, it
        /// varies with the pick count 0, 1 or 2; any higher count leaves the previous prompt.
        /// </summary>
        private void UpdateOperationMessage()
        {
            if (SelectItem == selectEntity)
            {
                OperationMessage = "拡大する要素を指定します";
                return;
            }
            if (SelectItem == selectScale)
            {
                if (panel.ScaleMethod == ScalePanel.ScaleMethodType.SelectScale)
                {
                    OperationMessage = "拡大の中心位置を指定した後､リボンの[倍率]を入力し確定(Enter)します";
                    return;
                }
                if (selectScale.SelectCount == 0)
                {
                    OperationMessage = "拡大する中心位置を指定します";
                    return;
                }
                if (selectScale.SelectCount == 1)
                {
                    OperationMessage = "基準となる位置を指定します";
                    return;
                }
                if (selectScale.SelectCount == 2)
                {
                    OperationMessage = "拡大する位置を指定します";
                    return;
                }
            }
            else if (SelectItem == null)
            {
                OperationMessage = "リボンの[倍率]を入力し確定(Enter)します";
            }
        }
        /// <summary>
        /// Switching method discards the picked points and any preview, and restarts point picking.
        /// </summary>
        private void ScaleMethodChanged(object sender, EventArgs e)
        {
            CancelUpdateEntities();
            rubberOutSideItem.Visible = false;
            selectScale.Clear();
            SelectItem = selectScale;
            UpdateOperationMessage();
        }
        /// <summary>
        /// Editing the factor re-previews, but only once a base point has been picked.
        /// </summary>
        private void ScaleChanged(object sender, EventArgs e)
        {
            CancelUpdateEntities();
            rubberOutSideItem.Visible = false;
            if (selectScale.SelectCount > 0)
            {
                DbEntities lEntities = entities;
                ScaleEntities(lEntities, selectScale.BasePoint, panel.Scale, panel.PartsScale, panel.SymbolScale);
            }
            GC.KeepAlive(this);
        }
    }
}
