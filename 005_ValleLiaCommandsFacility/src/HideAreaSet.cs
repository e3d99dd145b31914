/*
 * Lets the user mark parts of pipes, ducts, cable racks and similar facility entities as hidden in
 * one viewport, in one of two modes chosen from the command words. In the default mode, selected
 * entities are first expanded through their container routes and bends, then a two-point paper
 * rectangle hides the stretches or parts that fall inside it. In "EdgeMode", each picked route
 * gets a zero-length hide area at the connected end nearest the pick, and this is applied as soon
 * as the selection changes. Updates stay pending until FlushUpdateEntities commits them, and Back
 * either cancels, steps back to entity selection, or undoes the last flush.
 */
using ValleLia.Commands;
using ValleLia.Databases;
using ValleLia.Drawing;
using ValleLia.Entities;
using ValleLia.Entities.Facility;
using ValleLia.Entities.FacilityItems;
using ValleLia.Math;
using ValleLia.Primitives;
using ValleLia.Tools;
using System;
using System.Collections.Generic;

namespace ValleLia.Commands.Facility
{
    /// <summary>
    /// Interactive command driven by the host through its On* callbacks: OnInitialize builds the
    /// panel and rubber band, selection callbacks collect entities and points, and the private
    /// HideAreaEntity overloads write the hide data.
    /// </summary>
    public class HideAreaSet : Command
    {
        /// <summary>
        /// Options panel; only its HideMarkHide value is read, when rectangle hiding applies marks
        /// to entities.
        /// </summary>
        private HideAreaSetPanel panel;

        /// <summary>
        /// Entity selection handed in by the host; it is also used as the active SelectItem during
        /// the entity-picking stage.
        /// </summary>
        private SelectEntity selectEntity;

        /// <summary>
        /// Expanded entity set taken from the last non-empty selection in the default mode, then
        /// consumed when the second rectangle corner arrives.
        /// </summary>
        private DbEntities entities;

        /// <summary>
        /// Two-point picker for the hide rectangle, set to rectangle selection so the host treats
        /// the pair as opposite corners.
        /// </summary>
        private SelectPoint selectPoint;

        /// <summary>
        /// Rubber-band container that shows the rectangle while the second corner is moved; it is
        /// hidden whenever fewer than one fixed corner exists.
        /// </summary>
        private RubberOfPrimitive rubberItem;

        /// <summary>
        /// Axis-aligned paper-space rectangle reshaped on each mouse move to span the first corner
        /// and the cursor.
        /// </summary>
        private ValleLia.Primitives.Rectangle rubberRectangle;

        /// <summary>
        /// 0 for rectangle hiding, 1 for end marking ("EdgeMode"); it is set once in OnInitialize
        /// and steers every later callback.
        /// </summary>
        private int mode;


        public HideAreaSet()
        {
        }

        /// <summary>
        /// Enables the command when nothing is selected, or when at least one selected entity is a
        /// facility entity that is not a unit chart and, for the "EdgeMode" command word, is also a
        /// route.
        /// </summary>
        public static void OnCommandStatus(string cmd, SelectEntity selectEntity, CommandStatus status)
        {
            status.Exists = true;
            status.Enabled = false;
            if (selectEntity.Count <= 0)
            {
                status.Enabled = true;
            }
            else
            {
                // Stops at the first qualifying entity, so a mixed selection still enables the
                // command if any one member fits.
                for (int i = 0; i < selectEntity.Count; i++)
                {
                    FacilityEntity facilityEntity = selectEntity[i].Entity as FacilityEntity;
                    if (facilityEntity != null && !facilityEntity.IsUnitChart() && (!(cmd == "EdgeMode") || facilityEntity.IsRoute()))
                    {
                        status.Enabled = true;
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Sets up state before the command starts and always returns true. ObjectStart records
        /// whether entities were already selected, which later decides whether the command ends
        /// after one pass.
        /// </summary>
        public override bool OnInitialize(string[] cmd, string[] args, SelectEntity selectEntity)
        {
            int index;
            ObjectStart = selectEntity.Count > 0;
            this.selectEntity = selectEntity;
            mode = 0;
            int argCount = cmd.Length;
            // Only words from index 3 onward are checked, so "EdgeMode" in the first three entries
            // leaves rectangle mode in place.
            if (argCount > 3)
            {
                for (index = 3; index < cmd.Length; index++)
                {
                    if (cmd[index] == "EdgeMode")
                    {
                        mode = 1;
                    }
                }
            }
            // The panel is created in both modes, but it is shown only in rectangle mode, the only
            // mode that reads it.
            HideAreaSetPanel hideAreaSetPanel = new HideAreaSetPanel();
            panel = hideAreaSetPanel;
            if (mode == 0)
            {
                base.AddPanel(hideAreaSetPanel, 10);
            }
            SelectPoint selectPoint = new SelectPoint();
            this.selectPoint = selectPoint;
            selectPoint.SelectMode = SelectPoint.SelectModeFlags.Rectangle;
            // Turns off the picker panel's Revise option for corner input.
            this.selectPoint.Panel.Revise = false;
            rubberItem = new RubberOfPrimitive();
            System.Drawing.Color rubber = Application.SystemColors.Rubber;
            rubberItem.SetFixColor(rubber);
            ValleLia.Primitives.Rectangle rectangle = new ValleLia.Primitives.Rectangle();
            rubberRectangle = rectangle;
            rectangle.PenColor = 7;
            rubberRectangle.PenWidth = 1;
            rubberRectangle.PenPattern = 4;
            // Normal along Z and reference vector along X keep the rubber rectangle flat in the XY
            // plane and aligned to its axes, matching the rectangle built later from the picked
            // corners.
            ValleLia.Math.Point zVector = ValleLia.Math.Point.ZVector;
            rubberRectangle.Shape.Normal = zVector;
            ValleLia.Math.Point xVector = ValleLia.Math.Point.XVector;
            rubberRectangle.Shape.Vector = xVector;
            rubberItem.Add(rubberRectangle);
            base.AddRubberItem(rubberItem);
            return true;
        }

        /// <summary>
        /// Both modes start in entity selection and differ only in their prompt. The debug switch
        /// checked first makes rubber entities use their own colours.
        /// </summary>
        public override void OnStart()
        {
            if (Application.get_Debug("ラバー色表示"))
            {
                RubberColorInRubberEntities = true;
            }
            if (mode == 0)
            {
                base.OperationMessage = "配管､ダクト･ケーブルラック等を選択します";
                base.SelectItem = selectEntity;
                return;
            }
            base.OperationMessage = "端部を省略記号に変更する配管・ダクト･ケーブルラック等を選択します";
            base.SelectItem = selectEntity;
        }

        /// <summary>
        /// Clears the entity selection only when the command began without a preselection, so a
        /// selection made before the command is left in place.
        /// </summary>
        public override void OnEnd()
        {
            rubberItem.Visible = false;
            selectPoint.Clear();
            if (!ObjectStart)
            {
                selectEntity.Clear();
            }
            // GC.KeepAlive keeps this command object reachable until this point in the method; the
            // same call closes most methods here.
            GC.KeepAlive(this);
        }

        public override void OnModeChanged()
        {
            selectPoint.Clear();
            GC.KeepAlive(this);
        }

        /// <summary>
        /// Enter moves from entity selection to corner picking only in rectangle mode with at least
        /// one entity selected; in every other state it ends the command.
        /// </summary>
        public override void OnEnter()
        {
            if (mode != 0 || !(base.SelectItem == selectEntity) || selectEntity.Count <= 0)
            {
                base.CommandEnd();
                return;
            }
            base.OperationMessage = "非表示にする範囲を２点で指定します";
            base.SelectItem = selectPoint;
        }

        public override void OnEnterStatus(CommandStatus status)
        {
            // Enter is disabled while corners are being picked, because the rectangle completes
            // itself on the second point.
            status.Enabled = base.SelectItem == selectPoint ? false : true;
            GC.KeepAlive(this);
        }

        /// <summary>
        /// Back first drops pending updates and then steps back one level. With a preselection it
        /// ends the command and restores that selection; from corner picking it returns to entity
        /// picking; with nothing flushed yet it ends; otherwise it undoes the last flushed change.
        /// </summary>
        public override void OnBack()
        {
            CancelUpdateEntities();
            if (ObjectStart)
            {
                ReSelectOnEnd = true;
                base.CommandEnd();
                return;
            }
            if (base.SelectItem == selectPoint)
            {
                rubberItem.Visible = false;
                base.SelectItem = selectEntity;
                return;
            }
            if (base.FlushCount <= 0)
            {
                base.CommandEnd();
                return;
            }
            Undo();
        }

        public override void OnBackStatus(CommandStatus status)
        {
            status.Enabled = true;
            GC.KeepAlive(this);
        }

        /// <summary>
        /// Selection filter: it rejects non-facility entities and unit charts, and in end mode it
        /// also rejects anything that is not a route.
        /// </summary>
        public override bool OnSelectingEntity(DbEntity entity)
        {
            FacilityEntity facilityEntity = entity as FacilityEntity;
            if (facilityEntity == null || facilityEntity.IsUnitChart() || mode == 1 && !facilityEntity.IsRoute())
            {
                return false;
            }
            GC.KeepAlive(this);
            return true;
        }

        /// <summary>
        /// An empty selection does nothing. In rectangle mode the expanded set is rebuilt on each
        /// change and applied later; in end mode the marks are written, committed and redrawn at
        /// once, and the selection is cleared so the next pick starts fresh.
        /// </summary>
        public override void OnSelectChangedEntity()
        {
            if (selectEntity.Count > 0)
            {
                if (mode == 0)
                {
                    entities = GetEntities(selectEntity);
                }
                else
                {
                    HideAreaEntity();
                    FlushUpdateEntities();
                    Invalidate();
                    selectEntity.Clear();
                }
            }
            GC.KeepAlive(this);
        }

        /// <summary>
        /// Draws the rubber rectangle in paper space from the first corner to the cursor. Example:
        /// first corner (10,20) and cursor (30,5) give center (20,12.5), width 20 and height 15.
        /// </summary>
        public override void OnMovePoint(SelectedPoint tempItem)
        {
            if (selectPoint.Count != 1)
            {
                rubberItem.Visible = false;
                return;
            }
            ValleLia.Math.Point startPoint = new ValleLia.Math.Point();
            ValleLia.Math.Point endPoint = new ValleLia.Math.Point();
            // Without a viewport, both corners stay as freshly constructed points, so the
            // rectangle is sized from those instead of the picks.
            if (tempItem.Viewport != null)
            {
                ValleLia.Math.Point firstPoint = selectPoint[0].Point;
                startPoint = tempItem.Viewport.PointToPaper(firstPoint);
                endPoint = tempItem.Viewport.PointToPaper(tempItem.Point);
            }
            ValleLia.Math.Point center = (startPoint + endPoint) * 0.5;
            rubberRectangle.Shape.Center = center;
            rubberRectangle.Shape.Width = System.Math.Abs(startPoint.X - endPoint.X);
            rubberRectangle.Shape.Height = System.Math.Abs(startPoint.Y - endPoint.Y);
            // Ties the rubber band to the cursor's layout so it is shown on that layout.
            rubberItem.LayoutID = tempItem.Layout.ID;
            rubberItem.Visible = true;
        }

        /// <summary>
        /// Leaving point input throws away any uncommitted entity updates and repaints.
        /// </summary>
        public override void OnLeavePoint()
        {
            CancelUpdateEntities();
            Invalidate();
        }

        /// <summary>
        /// One point makes it the base point for the rubber band; no points reset the base point.
        /// Two points build the paper rectangle, apply it to the collected entities, commit, and
        /// then either end the command or return to entity picking.
        /// </summary>
        public override void OnSelectChangedPoint()
        {
            if (selectPoint.Count == 1)
            {
                ValleLia.Math.Point basePoint = selectPoint[0].Point;
                selectPoint.SetBasePoint(basePoint);
                Invalidate();
                return;
            }
            if (selectPoint.Count < 2)
            {
                selectPoint.SetBasePoint();
                rubberItem.Visible = false;
                return;
            }
            // Both corners are mapped with the second point's viewport matrix, so the rectangle
            // and entity coordinates share that viewport's paper space.
            Matrix toPaperMatrix = selectPoint[1].Viewport.ToPaperMatrix;
            ValleLia.Math.Rectangle rectangle = new ValleLia.Math.Rectangle();
            ValleLia.Math.Point firstPoint = selectPoint[0].Point * toPaperMatrix;
            ValleLia.Math.Point secondPoint = selectPoint[1].Point * toPaperMatrix;
            ValleLia.Math.Point center = (firstPoint + secondPoint) * 0.5;
            rectangle.Center = center;
            rectangle.Width = System.Math.Abs(firstPoint.X - secondPoint.X);
            rectangle.Height = System.Math.Abs(firstPoint.Y - secondPoint.Y);
            ValleLia.Math.Point zVector = ValleLia.Math.Point.ZVector;
            rectangle.Normal = zVector;
            ValleLia.Math.Point xVector = ValleLia.Math.Point.XVector;
            rectangle.Vector = xVector;
            // Hide data is stored per viewport ID; a pick on a viewport bar falls back to the
            // current viewport's ID.
            uint viewportID = selectPoint[1].Viewport.ID;
            if (selectPoint[1].Viewport.IsViewportBar)
            {
                viewportID = CurrentViewportID;
            }
            HideAreaEntity(rectangle, entities, toPaperMatrix, viewportID);
            // Clearing the corners and base point before the flush readies the picker for another
            // rectangle.
            selectPoint.Clear();
            selectPoint.SetBasePoint();
            FlushUpdateEntities();
            // With a preselection one rectangle completes the command; otherwise the loop goes
            // back to entity selection for another round.
            if (ObjectStart)
            {
                base.CommandEnd();
                return;
            }
            rubberItem.Visible = false;
            selectEntity.Clear();
            base.OperationMessage = "配管､ダクト･ケーブルラック等を選択します";
            base.SelectItem = selectEntity;
        }

        /// <summary>
        /// Builds the set of entities a rectangle acts on. Single lines are replaced by the
        /// entities they stand for in the picked viewport, or viewport 0 when there is none. In
        /// rectangle mode, route members from the same containers and bend-route entities are then
        /// added.
        /// </summary>
        private DbEntities GetEntities(SelectEntity selectEntity)
        {
            DbEntities values = new DbEntities();
            foreach (SelectedEntity item in selectEntity.Items)
            {
                if (item.Entity.GetType() != typeof(SingleLine))
                {
                    values.Add(item.Entity);
                }
                else
                {
                    List<uint> singleLineIDs = ((SingleLine)item.Entity).GetSingleLineIDs((item.Viewport != null) ? item.Viewport.ID : 0);
                    if (singleLineIDs == null)
                    {
                        continue;
                    }
                    foreach (uint singleLineID in singleLineIDs)
                    {
                        // Skips IDs already gathered or not found, so two single lines sharing an
                        // entity add it only once.
                        if (values.Contains(singleLineID))
                        {
                            continue;
                        }
                        DbEntity dbEntity = FindEntity(singleLineID);
                        if (dbEntity == null)
                        {
                            continue;
                        }
                        values.Add(dbEntity);
                    }
                }
            }
            if (mode != 1)
            {
                // Route lookup options passed to GetNodesWithParameter, walking purpose, lower and
                // upper sides without junctions.
                GetRouteArg getRouteArg = new GetRouteArg()
                {
                    PurposeFlag = true,
                    LowerFlag = true,
                    UpperFlag = true,
                    JunctionFlag = false,
                    AddInpreMachine = true,
                    RouteTypeFlag = GetRouteArg.RouteType.None
                };
                List<uint> routeIDs = new List<uint>();
                // For each entity that sits in a container on a route node, gathers the
                // container's related node IDs. IDs already in the set or already queued are not
                // added again, and node ID 0 is ignored.
                foreach (DbEntity value in values.Values)
                {
                    if (routeIDs.Contains(value.ID))
                    {
                        continue;
                    }
                    FacilityEntity facilityEntity = value as FacilityEntity;
                    if (facilityEntity == null)
                    {
                        continue;
                    }
                    if (facilityEntity.ContainerID == 0)
                    {
                        continue;
                    }
                    ContainerNode containerNode = facilityEntity.GetContainerNode();
                    if (containerNode == null)
                    {
                        continue;
                    }
                    if (!containerNode.Movement.IsRoute())
                    {
                        continue;
                    }
                    ContainerNodeCollection nodesWithParameter = ((Container)FindEntity(facilityEntity.ContainerID)).GetNodesWithParameter(getRouteArg, containerNode);
                    if (nodesWithParameter == null)
                    {
                        continue;
                    }
                    if (nodesWithParameter.Count <= 0)
                    {
                        continue;
                    }
                    foreach (ContainerNode node in nodesWithParameter)
                    {
                        if (node.ID == 0 || routeIDs.Contains(node.ID) || values.Contains(node.ID))
                        {
                            continue;
                        }
                        routeIDs.Add(node.ID);
                    }
                }
                foreach (uint routeID in routeIDs)
                {
                    values.Add(FindEntity(routeID));
                }
                // Collects, for every route entity in a container, what GetBendRouteEntities
                // returns, skipping entities whose ID is already in that collection.
                DbEntities bendEntities = new DbEntities();
                foreach (DbEntity entity in values.Values)
                {
                    if (bendEntities.Contains(entity.ID))
                    {
                        continue;
                    }
                    FacilityEntity routeEntity = entity as FacilityEntity;
                    if (routeEntity == null)
                    {
                        continue;
                    }
                    if (routeEntity.ContainerID == 0)
                    {
                        continue;
                    }
                    if (!routeEntity.IsRoute())
                    {
                        continue;
                    }
                    bendEntities.Add(routeEntity.GetBendRouteEntities());
                }
                foreach (DbEntity bendEntity in bendEntities.Values)
                {
                    values.Add(bendEntities);
                }
            }
            GC.KeepAlive(this);
            return values;
        }

        /// <summary>
        /// Returns the entities on one side of an entity's route node: the branch side when
        /// children is true, the parent side otherwise. Node IDs that cannot be found are dropped.
        /// Anything whose node movement is not exactly MvRoute comes back alone, and a null entity
        /// yields an empty set.
        /// </summary>
        private DbEntities GetDirection(DbEntity entity, bool children)
        {
            ContainerNode containerNode = null;
            DbEntities dbEntities = new DbEntities();
            if (entity != null)
            {
                FacilityEntity facilityEntity = entity as FacilityEntity;
                if (facilityEntity != null)
                {
                    containerNode = facilityEntity.GetContainerNode();
                }
                if (containerNode != null && containerNode.Movement.GetType() == typeof(MvRoute))
                {
                    List<ContainerNode> nodesOfBranchSide = null;
                    if (children)
                    {
                        nodesOfBranchSide = containerNode.GetNodes_OfBranchSide();
                    }
                    else
                    {
                        nodesOfBranchSide = containerNode.GetNodes_OfParentSide();
                    }
                    foreach (ContainerNode node in nodesOfBranchSide)
                    {
                        DbEntity dbEntity = FindEntity(node.ID);
                        if (dbEntity == null)
                        {
                            continue;
                        }
                        dbEntities.Add(dbEntity);
                    }
                }
                else
                {
                    dbEntities.Add(entity);
                }
            }
            GC.KeepAlive(this);
            return dbEntities;
        }

        /// <summary>
        /// Rectangle hiding for one viewport; an empty set or viewport ID 0 leaves everything
        /// untouched. Entities that can hold hide areas are tested as the paper segment between
        /// chained items 1 and 2, while other parts are tested by their alignment point.
        /// </summary>
        private void HideAreaEntity(ValleLia.Math.Rectangle area, DbEntities ents, Matrix toPaper, uint id)
        {
            if (ents == null || ents.Count == 0 || id == 0)
            {
                GC.KeepAlive(this);
                return;
            }
            foreach (DbEntity value in ents.Values)
            {
                FacilityEntity facilityEntity = value as FacilityEntity;
                if (facilityEntity == null)
                {
                    continue;
                }
                if (facilityEntity.CanHideAreas())
                {
                    facilityEntity.SetHideMarkHide(panel.HideMarkHide);
                    // Chained items 1 and 2 are the two ends of the run; they are mapped to paper
                    // so they can be compared with the paper-space rectangle.
                    ValleLia.Math.Point startPoint = facilityEntity.ChainedItems[1].Point * toPaper;
                    ValleLia.Math.Point endPoint = facilityEntity.ChainedItems[2].Point * toPaper;
                    ValleLia.Math.Point direction = endPoint - startPoint;
                    direction.UnitVectorXY();
                    ValleLia.Math.Rectangle rectangle = area;
                    // Width and height each grow by 0.004 before testing, so ends lying on the
                    // picked border tend to count as inside.
                    rectangle.Height = rectangle.Height + 0.004;
                    rectangle.Width = rectangle.Width + 0.004;
                    ValleLia.Math.Line line = new ValleLia.Math.Line(startPoint, endPoint);
                    ValleLia.Math.Rectangle.ContainsRes containsRes = rectangle.ContainsPlane(line);
                    // A run fully inside is hidden as a whole in this viewport, and its partial
                    // hide areas for the viewport are cleared because the whole-run hide covers
                    // them.
                    if (containsRes == ValleLia.Math.Rectangle.ContainsRes.Include)
                    {
                        facilityEntity.HideViewportIDAdd(id);
                        facilityEntity.ClearHideArea(id);
                    }
                    else if (containsRes == ValleLia.Math.Rectangle.ContainsRes.Across)
                    {
                        // Crossing points are found in paper space and then mapped back to model
                        // space. Their fraction t along the paper segment is reused on the model
                        // ends. Example: paper run (0,0)-(10,0) crossing at (4,0) gives t = 0.4,
                        // so the model point lies 40% of the way from item 1 to item 2.
                        ValleLia.Math.PointArray crossPointOnSegmentXY = rectangle.GetCrossPointOnSegmentXY(startPoint, endPoint);
                        ValleLia.Math.Point hideStart = facilityEntity.ChainedItems[1].Point;
                        ValleLia.Math.Point hideEnd = facilityEntity.ChainedItems[2].Point;
                        for (int i = 0; i < crossPointOnSegmentXY.Count; i++)
                        {
                            ValleLia.Math.Point item = crossPointOnSegmentXY[i];
                            double projectInterpolaterXY = ValleLia.Math.Line.GetProjectInterpolaterXY(startPoint, endPoint, item);
                            ValleLia.Math.Point crossPoint = ValleLia.Math.Line.Lerp(hideStart, hideEnd, projectInterpolaterXY);
                            crossPointOnSegmentXY[i] = crossPoint;
                        }
                        ValleLia.Math.Rectangle.ContainsRes startRes = rectangle.ContainsPlane(startPoint);
                        ValleLia.Math.Rectangle.ContainsRes endRes = rectangle.ContainsPlane(endPoint);
                        // Two crossings hide the span between them. One crossing hides from the
                        // crossing to the inside end: run (0,0)-(10,0) against x 4..20 has its
                        // start outside, so the hide covers the crossing to the original end. Any
                        // other count is skipped if either end is outside; otherwise the whole run
                        // is used.
                        if (crossPointOnSegmentXY.Count == 2)
                        {
                            hideStart = crossPointOnSegmentXY[0];
                            hideEnd = crossPointOnSegmentXY[1];
                        }
                        else if (crossPointOnSegmentXY.Count != 1)
                        {
                            if (startRes == ValleLia.Math.Rectangle.ContainsRes.Outside || endRes == ValleLia.Math.Rectangle.ContainsRes.Outside)
                            {
                                continue;
                            }
                        }
                        else if (startRes == ValleLia.Math.Rectangle.ContainsRes.Outside)
                        {
                            if (endRes == ValleLia.Math.Rectangle.ContainsRes.Outside)
                            {
                                continue;
                            }
                            hideStart = crossPointOnSegmentXY[0];
                        }
                        else if (endRes == ValleLia.Math.Rectangle.ContainsRes.Outside)
                        {
                            hideEnd = crossPointOnSegmentXY[0];
                        }
                        facilityEntity.AddHideArea(id, hideStart, hideEnd);
                    }
                    facilityEntity.RedrawSingleLine();
                }
                else
                {
                    // Parts such as fittings cannot take a partial hide. If any chained item's
                    // line from its point to its center crosses the area border, one error is
                    // queued for this part and the check stops.
                    if (facilityEntity.ChainedItems != null && facilityEntity.ChainedItems.Count > 0)
                    {
                        foreach (short key in facilityEntity.ChainedItems.Dictionary.Keys)
                        {
                            ValleLia.Math.Point itemPoint = facilityEntity.ChainedItems[key].Point * toPaper;
                            ValleLia.Math.Point centerPoint = facilityEntity.ChainedItems[key].CenterPoint * toPaper;
                            ValleLia.Math.Line itemLine = new ValleLia.Math.Line(itemPoint, centerPoint);
                            if (area.ContainsPlane(itemLine) == ValleLia.Math.Rectangle.ContainsRes.Across)
                            {
                                Application.Message.Stock.Error("継手やダクト局部には省略記号を作図することができません。");
                                break;
                            }
                        }
                    }
                    PartsAlignmentInfo alignmentInfo = ((PartsEntity)facilityEntity).PartsAlignmentInfo;
                    ValleLia.Math.Point alignmentPoint = alignmentInfo.Point * toPaper;
                    // A part is hidden whole in the viewport when its alignment point lies inside
                    // the unenlarged area.
                    if (area.ContainsPlane(alignmentPoint) == ValleLia.Math.Rectangle.ContainsRes.Include)
                    {
                        facilityEntity.HideViewportIDAdd(id);
                        facilityEntity.RedrawSingleLine();
                        // For a bend, the pipes just before and after it in its bend route list
                        // are redrawn. Example: list [pipe A, bend, pipe B] puts the bend at index
                        // 1, so B and A are updated.
                        if (facilityEntity.GetType() == typeof(PipeBend))
                        {
                            List<uint> bendRouteIDs = facilityEntity.GetBendRouteIDs();
                            int index = bendRouteIDs.IndexOf(facilityEntity.ID);
                            if (index < bendRouteIDs.Count - 1)
                            {
                                Pipe nextPipe = FindEntity(bendRouteIDs[index + 1]) as Pipe;
                                if (nextPipe != null)
                                {
                                    nextPipe.UpdateDrawEntity();
                                }
                            }
                            if (index > 0)
                            {
                                Pipe previousPipe = FindEntity(bendRouteIDs[index - 1]) as Pipe;
                                if (previousPipe != null)
                                {
                                    previousPipe.UpdateDrawEntity();
                                }
                            }
                        }
                    }
                }
            }
            // Errors queued inside the loop are delivered together by this single flush.
            Application.Message.Stock.Flush();
            GC.KeepAlive(this);
        }

        /// <summary>
        /// End marking for the current viewport, done with no ID when there is no current viewport.
        /// Each picked run gets a zero-length hide area, start equal to end, at a connected end
        /// chosen from the pick point.
        /// </summary>
        private void HideAreaEntity()
        {
            if (CurrentViewportID == 0)
            {
                return;
            }
            for (int i = 0; i < selectEntity.Count; i++)
            {
                FacilityEntity entity = selectEntity[i].Entity as FacilityEntity;
                if (entity == null)
                {
                    continue;
                }
                // The pick point and, below, entity points are mapped to paper by the pick's
                // viewport matrix, or left as they are with the identity matrix when there is no
                // viewport.
                ValleLia.Math.Point pickPoint = selectEntity[i].SelectPoint;
                Matrix identity = Matrix.Identity;
                if (selectEntity[i].Viewport != null)
                {
                    identity = selectEntity[i].Viewport.ToPaperMatrix;
                    pickPoint = pickPoint * identity;
                }
                // A single line stands for one or more runs. With one run, that run is used.
                // Otherwise the first or last run is chosen: if only one of them can hold hide
                // areas, that one; if both can, the one whose end the pick is nearer. Example:
                // pick (2,0) on a line (0,0)-(10,0) is 2 from the start and 8 from the end, so the
                // first run is chosen.
                if (entity.GetType() == typeof(SingleLine))
                {
                    SingleLine singleLine = (SingleLine)entity;
                    if (singleLine.OnLineIDs.Count > 0)
                    {
                        ValleLia.Math.Point startPoint = singleLine.StartPoint * identity;
                        ValleLia.Math.Point endPoint = singleLine.EndPoint * identity;
                        FacilityEntity firstEntity = FindEntity(singleLine.OnLineIDs[0]) as FacilityEntity;
                        int lastIndex = singleLine.OnLineIDs.Count - 1;
                        FacilityEntity lastEntity = FindEntity(singleLine.OnLineIDs[lastIndex]) as FacilityEntity;
                        if (singleLine.OnLineIDs.Count == 1)
                        {
                            entity = firstEntity;
                        }
                        else if (firstEntity != null)
                        {
                            if (lastEntity != null)
                            {
                                if (!firstEntity.CanHideAreas() || !lastEntity.CanHideAreas())
                                {
                                    entity = (!firstEntity.CanHideAreas() ? lastEntity : firstEntity);
                                }
                                else
                                {
                                    double startDistance = pickPoint.DistanceXY(startPoint);
                                    // A tie in distance goes to the last run.
                                    if (startDistance >= pickPoint.DistanceXY(endPoint))
                                    {
                                        entity = lastEntity;
                                    }
                                    else
                                    {
                                        entity = firstEntity;
                                    }
                                }
                            }
                            else
                            {
                                entity = firstEntity;
                            }
                        }
                        else
                        {
                            entity = lastEntity;
                        }
                    }
                }
                // An entity replaced from a single line is null when the lookup failed for both
                // end runs, so nothing is marked for it.
                if (entity != null && entity.CanHideAreas())
                {
                    // When item 1 or 2 is missing or not a connected end, every consecutive
                    // chained item from 1 upward that is a connected end gets its own mark, and
                    // the walk stops at the first missing key.
                    if (!entity.ChainedItems.ContainsKey(1) || !entity.ChainedItems.ContainsKey(2) || !entity.ChainedItems[1].ConnectEnd || !entity.ChainedItems[2].ConnectEnd)
                    {
                        short itemIndex = 1;
                        if (entity.ChainedItems.ContainsKey(itemIndex))
                        {
                            do
                            {
                                if (entity.ChainedItems[itemIndex].ConnectEnd)
                                {
                                    ValleLia.Math.Point point = entity.ChainedItems[itemIndex].Point;
                                    ValleLia.Math.Point hidePoint = entity.ChainedItems[itemIndex].Point;
                                    entity.AddHideArea(CurrentViewportID, hidePoint, point);
                                    entity.RedrawSingleLine();
                                }
                                itemIndex = (short)(itemIndex + 1);
                            }
                            while (entity.ChainedItems.ContainsKey(itemIndex));
                        }
                    }
                    else
                    {
                        // When both ends are connected, only the end nearer the pick in paper
                        // space is marked. Equal distances pick item 1.
                        ValleLia.Math.Point firstEnd = entity.ChainedItems[1].Point * identity;
                        ValleLia.Math.Point secondEnd = entity.ChainedItems[2].Point * identity;
                        if (pickPoint.DistanceXY(firstEnd) <= pickPoint.DistanceXY(secondEnd))
                        {
                            ValleLia.Math.Point point = entity.ChainedItems[1].Point;
                            ValleLia.Math.Point hidePoint = entity.ChainedItems[1].Point;
                            entity.AddHideArea(CurrentViewportID, hidePoint, point);
                        }
                        else
                        {
                            ValleLia.Math.Point point = entity.ChainedItems[2].Point;
                            ValleLia.Math.Point hidePoint = entity.ChainedItems[2].Point;
                            entity.AddHideArea(CurrentViewportID, hidePoint, point);
                        }
                        entity.RedrawSingleLine();
                    }
                }
            }
            GC.KeepAlive(this);
        }

        /// <summary>
        /// Tests whether the segment lineS-lineE crosses the box spanned by rectS and rectE,
        /// looking only at the box edges that face lineS. Returns false when lineS is inside the
        /// box. On success, inp holds the segment fraction t of the crossing, from 0 to 1.
        /// </summary>
        private bool GetCrossLine(ValleLia.Math.Point rectS, ValleLia.Math.Point rectE, ValleLia.Math.Point lineS, ValleLia.Math.Point lineE, ref double inp)
        {
            int sideY = 0;
            int sideX = 0;
            ValleLia.Math.Point point = default(ValleLia.Math.Point);
            double projectInterpolaterXY;
            double projectInterpolaterXY1;
            double projectInterpolaterXY2;
            double projectInterpolaterXY3;
            ValleLia.Math.Point minPoint = new ValleLia.Math.Point(System.Math.Min(rectS.X, rectE.X), System.Math.Min(rectS.Y, rectE.Y), 0);
            ValleLia.Math.Point maxPoint = new ValleLia.Math.Point(System.Math.Max(rectS.X, rectE.X), System.Math.Max(rectS.Y, rectE.Y), 0);
            // sideX and sideY are -1, 0 or 1 for lineS being below, within or above the box's
            // range on each axis; only the facing edges can be the first ones the segment crosses.
            if (lineS.X < minPoint.X)
            {
                sideX = -1;
            }
            if (lineS.X > maxPoint.X)
            {
                sideX = 1;
            }
            if (lineS.Y < minPoint.Y)
            {
                sideY = -1;
            }
            if (lineS.Y > maxPoint.Y)
            {
                sideY = 1;
            }
            if (sideX == 0 && sideY == 0)
            {
                GC.KeepAlive(this);
                return false;
            }
            // Edges are tried in the order bottom, top, left, right, and the first crossing with t
            // in [0,1] wins. Example: box (0,0)-(10,10) with segment (-5,5)-(5,5) has only sideX =
            // -1, and the left edge crosses at (0,5) with t = 0.5.
            if (sideY < 0)
            {
                ValleLia.Math.Point bottomRight = new ValleLia.Math.Point(maxPoint.X, minPoint.Y, 0);
                if (ValleLia.Math.Line.GetCrossPointXY(minPoint, bottomRight, lineS, lineE, ref point))
                {
                    projectInterpolaterXY3 = ValleLia.Math.Line.GetProjectInterpolaterXY(lineS, lineE, point);
                    // inp is written before the range check, so a false result can still leave the
                    // t of an edge crossing outside the segment.
                    inp = projectInterpolaterXY3;
                    if (projectInterpolaterXY3 >= 0 && projectInterpolaterXY3 <= 1)
                    {
                        GC.KeepAlive(this);
                        return true;
                    }
                }
            }
            if (sideY > 0)
            {
                ValleLia.Math.Point topLeft = new ValleLia.Math.Point(minPoint.X, maxPoint.Y, 0);
                if (ValleLia.Math.Line.GetCrossPointXY(topLeft, maxPoint, lineS, lineE, ref point))
                {
                    projectInterpolaterXY2 = ValleLia.Math.Line.GetProjectInterpolaterXY(lineS, lineE, point);
                    inp = projectInterpolaterXY2;
                    if (projectInterpolaterXY2 >= 0 && projectInterpolaterXY2 <= 1)
                    {
                        GC.KeepAlive(this);
                        return true;
                    }
                }
            }
            if (sideX < 0)
            {
                ValleLia.Math.Point topLeft = new ValleLia.Math.Point(minPoint.X, maxPoint.Y, 0);
                if (ValleLia.Math.Line.GetCrossPointXY(minPoint, topLeft, lineS, lineE, ref point))
                {
                    projectInterpolaterXY1 = ValleLia.Math.Line.GetProjectInterpolaterXY(lineS, lineE, point);
                    inp = projectInterpolaterXY1;
                    if (projectInterpolaterXY1 >= 0 && projectInterpolaterXY1 <= 1)
                    {
                        GC.KeepAlive(this);
                        return true;
                    }
                }
            }
            if (sideX > 0)
            {
                ValleLia.Math.Point bottomRight = new ValleLia.Math.Point(maxPoint.X, minPoint.Y, 0);
                if (ValleLia.Math.Line.GetCrossPointXY(bottomRight, maxPoint, lineS, lineE, ref point))
                {
                    projectInterpolaterXY = ValleLia.Math.Line.GetProjectInterpolaterXY(lineS, lineE, point);
                    inp = projectInterpolaterXY;
                    if (projectInterpolaterXY >= 0 && projectInterpolaterXY <= 1)
                    {
                        GC.KeepAlive(this);
                        return true;
                    }
                }
            }
            return false;
        }
    }
}
