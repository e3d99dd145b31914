/*
 * Lays out the selected facility parts as a grid inside a rectangle on a horizontal plane, then
 * repairs the electric wires, measures and air-flow symbols that hang on them. The rectangle comes
 * either from the spread of the parts themselves, where GetEntArea leaves its size at zero, or
 * from two points picked in a Z-axis view. The command handlers (OnEnter, OnMovePoint,
 * OnSelectChangedPoint, OnChangePanel) build that rectangle and call Realignment, which groups the
 * parts by container and asks GetAreaAndWHCount to snap them onto sorted width and height lines
 * and to fit those lines to the panel's counts. It then moves, copies or deletes parts cell by
 * cell and runs the wire, measure and air-flow helpers in a fixed order. The fields hold the
 * selection, the point picker, the panel and the rubber preview across calls, while the
 * measureLinks and airFlowDatas dictionaries carry the state of one Realignment from helper to
 * helper.
 */
using ValleLia.Entities.Facility;
using ValleLia.Math;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using ValleLia.Drawing;
using ValleLia.Tools;
using ValleLia.Databases;
using ValleLia.Forms;
using ValleLia.Forms.Controls;
using ValleLia.Entities.General;
using ValleLia.Entities;
using P = ValleLia.Primitives;
using Line = ValleLia.Math.Line;
using Point = ValleLia.Math.Point;

namespace ValleLia.Commands.Facility
{
    /// <summary>
    /// Command that moves, copies and deletes parts so they fill a rows-by-columns layout. The
    /// inherited ObjectStart flag decides whether one layout ends the command or whether it loops
    /// back to picking parts again.
    /// </summary>
    public class RealignmentParts : Command
    {
        /// <summary>
        /// Options panel for this command; Realignment reads WidthCount, HeightCount and Equalizing
        /// from it, and OnEnter reads PointMode. Its ChangePanel and PointModeClick events are
        /// wired to OnChangePanel and OnPointModeClick.
        /// </summary>
        private RealignmentPartsPanel panel;
        /// <summary>
        /// Selection the command works on; it is either handed in as a preselection or built by the
        /// user during the command. GetEntArea, SetContainerArea and Realignment all read it, so it
        /// must hold at least one entity before any layout runs.
        /// </summary>
        private SelectEntity selectEntity;
        /// <summary>
        /// Two-click picker for the layout rectangle; the first point becomes the base point, and
        /// the second point completes the rectangle in OnSelectChangedPoint.
        /// </summary>
        private SelectPoint selectPoint;
        /// <summary>
        /// Rubber-band container that shows rubberRectangle while the second corner is being
        /// dragged in a Z-axis view; it is hidden in every other phase.
        /// </summary>
        private RubberOfPrimitive rubberItem;
        /// <summary>
        /// Preview rectangle whose centre, axes and size OnMovePoint copies from the layout area on
        /// every mouse move.
        /// </summary>
        private P.Rectangle rubberRectangle;
        /// <summary>
        /// The three message fields are the OperationMessage texts for the three phases: picking
        /// parts, picking the area, and waiting for Enter to confirm the previewed layout, where
        /// SelectItem is null.
        /// </summary>
        private string selectEntityMessage;
        private string selectPointMessage;
        private string nullMessage;

        public RealignmentParts()
        {
            //自動配線の隠線の再作図を有効にする
            this.EnabledUpdateAutoWiringHiddenLine = true;
            this.EnabledUpdateAutoWiringHiddenLineInCreate = true;
            this.EnabledUpdateAutoWiringHiddenLineInEdit = true;
        }

        #region override
        /// <summary>
        /// Static availability check; the command always exists, but it is enabled only when
        /// nothing is selected or when at least one selected entity passes IsRealignmentParts. For
        /// example, a selection of three entities with none qualifying leaves Enabled false.
        /// </summary>
        public static void OnCommandStatus(SelectEntity selectEntity, CommandStatus status)
        {
            status.Exists = true;
            status.Enabled = false;

            // With an empty selection the else branch enables the command, so it can start and ask
            // for parts itself.
            if (selectEntity.Count > 0)
            {
                for (int i = 0; i < selectEntity.Count; i++)
                {
                    // The first qualifying entity is enough; the loop returns at once without
                    // checking the rest.
                    if (IsRealignmentParts(selectEntity[i].Entity) == true)
                    {
                        status.Enabled = true;
                        return;
                    }
                }
            }
            else
            {
                status.Enabled = true;
            }
        }

        /// <summary>
        /// MarshalAs U1 makes the bool cross the interop boundary as a single byte; the same
        /// attribute is used on every bool-returning method here.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        public override bool OnInitialize(string[] cmd, string[] args, SelectEntity selectEntity)
        {
            // ObjectStart records whether the command started with a preselection. Later, OnEnter,
            // OnBack, OnEnd and OnSelectChangedPoint either end the command after one layout or
            // clear the selection and ask again, depending on this flag.
            ObjectStart = (selectEntity.Count > 0) ? true : false;
            this.selectEntity = selectEntity;

            // The panel is created and registered before its events are hooked and before
            // EnabledNarrowDownButton is set, because the handlers and flags act on this same
            // instance.
            RealignmentPartsPanel pnl = new RealignmentPartsPanel();
            this.panel = pnl;
            AddPanel(pnl, 10);
            panel.ChangePanel += new EventHandler(this.OnChangePanel);
            panel.PointModeClick += new EventHandler(this.OnPointModeClick);
            // The narrow-down button starts enabled only when a preselection exists;
            // OnSelectChangedEntity keeps it in step with the selection count afterwards.
            panel.EnabledNarrowDownButton = ObjectStart;

            // The point picker works on a plane, and Revise on its panel is switched off; both
            // settings are made once here and kept for the life of the command.
            SelectPoint selectPoint = new SelectPoint();
            this.selectPoint = selectPoint;
            selectPoint.SelectMode = SelectPoint.SelectModeFlags.Plane;
            this.selectPoint.Panel.Revise = false;

            // The rubber item takes its fixed colour from the application's rubber colour. It owns
            // the single preview rectangle, and AddRubberItem registers it with the command.
            this.rubberItem = new RubberOfPrimitive();
            System.Drawing.Color color = Application.SystemColors.Rubber;
            this.rubberItem.SetFixColor(color);
            P.Rectangle rubberRectangle = new P.Rectangle();
            this.rubberRectangle = rubberRectangle;
            // The pen colour, width and pattern values are passed through as they stand.
            rubberRectangle.PenColor = 7;
            rubberRectangle.PenWidth = 1;
            rubberRectangle.PenPattern = 4;
            // The preview starts on the world Z normal with the world X direction; OnMovePoint
            // replaces centre, axes and size before the preview is first shown.
            Point pZVector = Point.ZVector;
            rubberRectangle.Shape.Normal = pZVector;
            Point pXVector = Point.XVector;
            rubberRectangle.Shape.Vector = pXVector;
            this.rubberItem.Add(rubberRectangle);
            AddRubberItem(this.rubberItem);

            // Message texts for the three phases, shown through OperationMessage by OnStart,
            // OnEnter, OnBack and OnPointModeClick.
            this.selectEntityMessage = "再度、配置する機器・器具を選択します";
            this.selectPointMessage = "配置する範囲を指定します";
            this.nullMessage = "配置を確定します";

            return true;
        }

        public override void OnStart()
        {
            // Rubber colouring is switched on in base before the debug flag check, so the check
            // cannot turn it off.
            base.RubberColorInRubberEntities = true;
            // EnterByObjectStart is cleared, and the command begins in the part-picking phase with
            // the rubber hidden and selectEntity as the active SelectItem.
            this.EnterByObjectStart = false;
            if (Application.get_Debug("ラバー色表示") == true)
            {
                RubberColorInRubberEntities = true;
            }

            this.rubberItem.Visible = false;
            this.OperationMessage = this.selectEntityMessage;
            this.SelectItem = this.selectEntity;
        }

        /// <summary>
        /// Cleanup hides the preview and drops picked points. The selection is cleared only when
        /// the command built it itself, so a preselection handed in by the caller is left as it
        /// was.
        /// </summary>
        public override void OnEnd()
        {
            this.rubberItem.Visible = false;
            this.selectPoint.Clear();
            if (ObjectStart == false)
            {
                this.selectEntity.Clear();
            }
            // GC.KeepAlive(this) keeps this command object reachable until this point of the
            // method; the same call closes most methods in this class.
            GC.KeepAlive(this);
        }

        /// <summary>
        /// A mode change throws away half-picked rectangle points so a stale first corner is not
        /// reused.
        /// </summary>
        public override void OnModeChanged()
        {
            this.selectPoint.Clear();
            GC.KeepAlive(this);
        }

        /// <summary>
        /// Enter drives the phase machine. With no parts it ends the command; in point mode it
        /// switches to area picking. From the part-picking phase it runs a preview layout and moves
        /// to confirm; from any other phase it runs the layout again and commits it.
        /// </summary>
        public override void OnEnter()
        {
            // Pending updates are cancelled first, so each branch below starts from the entities
            // as they were before the last preview.
            CancelUpdateEntities();
            if (this.selectEntity.Count > 0)
            {
                // Point mode switches SelectItem to the point picker, and the layout waits for two
                // corners in OnSelectChangedPoint instead of using the parts' own extent.
                if (this.panel.PointMode == true)
                {
                    this.OperationMessage = this.selectPointMessage;
                    this.panel.EnabledNarrowDownButton = false;
                    this.SelectItem = this.selectPoint;
                }
                else
                {
                    // First Enter after picking parts: the layout is only previewed and never
                    // flushed, SelectItem becomes null, and the next Enter reaches the confirm
                    // branch below.
                    if (this.SelectItem == this.selectEntity)
                    {
                        this.panel.EnabledNarrowDownButton = false;
                        this.OperationMessage = this.nullMessage;
                        this.SelectItem = null;

                        // GetEntArea gives a rectangle with zero width and height, which
                        // GetAreaAndWHCount reads as "derive the size from where the parts are".
                        ValleLia.Math.Rectangle area = GetEntArea();
                        if (Realignment(area) == false)
                        {
                            CancelUpdateEntities();
                        }
                    }
                    else
                    {
                        // Confirm branch: the layout is rebuilt from the same area and flushed
                        // only if Realignment reports a change; otherwise the pending updates are
                        // cancelled.
                        bool addPanelFligh = false;

                        ValleLia.Math.Rectangle area = GetEntArea();
                        if (Realignment(area, out addPanelFligh) == false)
                        {
                            CancelUpdateEntities();
                        }
                        else
                        {
                            // addPanelFligh is true when some container group remained for layout.
                            // Only then are Calc_UpdateLiftingHeight and Calc_UpdateStaticPressure
                            // run, after the flush.
                            FlushUpdateEntities();
                            if (addPanelFligh == true)
                            {
                                Calc_UpdateLiftingHeight();
                                Calc_UpdateStaticPressure();
                            }
                        }

                        // Without a preselection the command loops: the selection is cleared and
                        // picking starts again. With a preselection, one layout ends the command.
                        if (ObjectStart == false)
                        {
                            this.selectEntity.Clear();
                            this.OperationMessage = this.selectEntityMessage;
                            this.panel.EnabledNarrowDownButton = false;
                            this.SelectItem = this.selectEntity;
                            this.rubberItem.Visible = false;
                        }
                        else
                        {
                            CommandEnd();
                        }
                    }
                }
            }
            else
            {
                // Enter with an empty selection just ends the command.
                CommandEnd();
            }
        }

        /// <summary>
        /// Enter is always available; OnEnter itself decides what to do in each phase.
        /// </summary>
        public override void OnEnterStatus(CommandStatus status)
        {
            status.Enabled = true;
            GC.KeepAlive(this);
        }

        /// <summary>
        /// Back cancels pending updates and steps back one phase. From the part-picking phase it
        /// ends the command or undoes the last flushed layout; from the area or confirm phase it
        /// returns to part picking.
        /// </summary>
        public override void OnBack()
        {
            CancelUpdateEntities();
            // This branch is the part-picking phase, because SelectItem is neither the point
            // picker nor null.
            if ((this.SelectItem != selectPoint) && (this.SelectItem != null))
            {
                if (ObjectStart)
                {
                    // With a preselection, Back ends the command with ReSelectOnEnd set, so the
                    // selection can be picked up again after the command closes.
                    ReSelectOnEnd = true;
                    CommandEnd();
                }
                else if (FlushCount > 0)
                {
                    // Undo is used only when at least one layout has been flushed in this run;
                    // with FlushCount zero there is nothing to undo, so the command ends.
                    Undo();
                }
                else
                {
                    CommandEnd();
                }
            }
            else
            {
                // From the area or confirm phase, Back returns to part picking. The narrow-down
                // button follows whether anything is still selected.
                this.OperationMessage = this.selectEntityMessage;
                this.panel.EnabledNarrowDownButton = (this.selectEntity.Count > 0) ? true : false;
                this.SelectItem = this.selectEntity;
            }
        }

        /// <summary>
        /// Back is always available; OnBack decides what it does in each phase.
        /// </summary>
        public override void OnBackStatus(CommandStatus status)
        {
            status.Enabled = true;
            GC.KeepAlive(this);
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public override bool OnSelectingEntity(DbEntity entity)
        {
            // Picking filter: only entities that pass IsRealignmentParts can be added to the
            // selection.
            bool res = IsRealignmentParts(entity);
            GC.KeepAlive(this);
            return res;
        }

        public override void OnSelectChangedEntity()
        {
            // The narrow-down button is enabled exactly when the selection is not empty.
            this.panel.EnabledNarrowDownButton = (this.selectEntity.Count > 0) ? true : false;
            GC.KeepAlive(this);
        }

        /// <summary>
        /// Live preview while the second corner is dragged. It builds the same rectangle as
        /// OnSelectChangedPoint, mirrors it in the rubber rectangle and runs Realignment without
        /// flushing, so the parts show the layout they would take.
        /// </summary>
        public override void OnMovePoint(SelectedPoint tempItem)
        {
            CancelUpdateEntities();
            // The preview is built only after the first corner exists and while the cursor is in a
            // view whose base axis is Z; in any other view the rubber is hidden.
            if ((this.selectPoint.Count == 1) && (tempItem.Viewport.BaseAxis == ValleLia.Math.View.Axis.Z))
            {
                Point pt = this.selectPoint[0].Point;
                Point pt2 = tempItem.Point;
                Point zVector = Point.ZVector;
                // The cursor is projected onto the horizontal plane through the first corner. For
                // example, a first corner at (0,0,5) and a cursor at (40,30,9) give a second
                // corner of (40,30,5).
                pt2 = Plane.Project(pt, zVector, pt2);

                // The area is centred between the corners, lies in the Z plane, takes the view's
                // drawing direction as its width axis, and may have that axis replaced by
                // SetContainerArea before any size is measured.
                ValleLia.Math.Rectangle area = new ValleLia.Math.Rectangle();
                Point pMedian = (pt + pt2) * 0.5;
                area.Center = pMedian;
                Point zVector1 = Point.ZVector;
                area.Normal = zVector1;
                Point drawingPlaneVector = tempItem.Viewport.DrawingPlaneVector;
                area.Vector = drawingPlaneVector;
                SetContainerArea(ref area);
                // Width and height are the absolute parts of the diagonal along the area's width
                // axis and its Y axis. With the X axis and the corners above, that gives 40 and
                // 30; a rotated axis gives the rotated extents.
                double absWidth = System.Math.Abs((pt - pt2).ComponentsOfVector(area.Vector));
                area.Width = absWidth;
                Point yVector = area.YVector;
                double absHeight = System.Math.Abs((pt - pt2).ComponentsOfVector(yVector));
                area.Height = absHeight;

                // The rubber rectangle gets the same centre, axes and size as the area, so the
                // outline drawn matches the rectangle handed to Realignment.
                Point pMedian2 = (pt + pt2) * 0.5;
                this.rubberRectangle.Shape.Center = pMedian2;
                this.rubberRectangle.Shape.Normal = area.Normal;
                this.rubberRectangle.Shape.Vector = area.Vector;
                this.rubberRectangle.Shape.Width = System.Math.Abs((pt - pt2).ComponentsOfVector(this.rubberRectangle.Shape.Vector));
                Point yVector2 = this.rubberRectangle.Shape.YVector;
                this.rubberRectangle.Shape.Height = System.Math.Abs((pt - pt2).ComponentsOfVector(yVector2));
                // The rubber is tied to the viewport under the cursor, so it is drawn only in the
                // view where the drag is happening.
                this.rubberItem.ViewportName = tempItem.Viewport.Name;
                this.rubberItem.Visible = true;

                // The preview layout is never flushed here; on failure, pending updates are
                // cancelled.
                bool addPanelFligh = false;
                if (Realignment(area, out addPanelFligh) == false)
                {
                    CancelUpdateEntities();
                }
            }
            else
            {
                this.rubberItem.Visible = false;
            }
        }

        /// <summary>
        /// Leaving the view drops the preview layout and redraws.
        /// </summary>
        public override void OnLeavePoint()
        {
            CancelUpdateEntities();
            Invalidate();
        }

        /// <summary>
        /// Reacts to each corner click. One corner sets the base point for rubber-banding; two or
        /// more corners build the area, run and flush the layout, and reset the picker; zero
        /// corners clear the base point.
        /// </summary>
        public override void OnSelectChangedPoint()
        {
            CancelUpdateEntities();
            // After the first corner, the picker's base point is set there so the next point is
            // drawn relative to it.
            if (this.selectPoint.Count == 1)
            {
                Point pt = this.selectPoint[0].Point;
                this.selectPoint.SetBasePoint(pt);
                Invalidate();
            }
            else if (this.selectPoint.Count >= 2)
            {
                // The rectangle can only be taken from a view whose base axis is Z; a second
                // corner picked in any other view gives an error message and drops both corners.
                if (this.selectPoint[1].Viewport.BaseAxis == ValleLia.Math.View.Axis.Z)
                {
                    Point pt0 = this.selectPoint[0].Point;
                    Point pt = this.selectPoint[1].Point;
                    Point zVector = Point.ZVector;
                    // The rectangle is built the same way as in OnMovePoint: projected onto the
                    // first corner's horizontal plane, centred between the corners, and sized
                    // along the possibly replaced width axis.
                    pt = Plane.Project(pt0, zVector, pt);

                    ValleLia.Math.Rectangle area = new ValleLia.Math.Rectangle();
                    Point pt2Center = (pt0 + pt) * 0.5;
                    area.Center = pt2Center;
                    Point zVector1 = Point.ZVector;
                    area.Normal = zVector1;
                    Point drawingPlaneVector = this.selectPoint[1].Viewport.DrawingPlaneVector;
                    area.Vector = drawingPlaneVector;
                    SetContainerArea(ref area);
                    double absWidth = System.Math.Abs((pt0 - pt).ComponentsOfVector(area.Vector));
                    area.Width = absWidth;
                    Point yVector = area.YVector;
                    double absHeight = System.Math.Abs((pt0 - pt).ComponentsOfVector(yVector));
                    area.Height = absHeight;

                    bool addPanelFligh = false;
                    if (Realignment(area, out addPanelFligh) == false)
                    {
                        CancelUpdateEntities();
                    }
                    else
                    {
                        // A successful layout is flushed, and the container-dependent
                        // recalculations follow only when addPanelFligh is set.
                        FlushUpdateEntities();
                        if (addPanelFligh == true)
                        {
                            Calc_UpdateLiftingHeight();
                            Calc_UpdateStaticPressure();
                        }
                    }

                    // The picker is emptied and its base point cleared whatever the outcome, so
                    // the next area starts from scratch.
                    this.selectPoint.Clear();
                    this.selectPoint.SetBasePoint();
                    this.rubberItem.Visible = false;
                    // With a preselection the command ends after this one area; otherwise it
                    // clears the parts and returns to part picking.
                    if (ObjectStart)
                    {
                        CommandEnd();
                    }
                    else
                    {
                        this.selectEntity.Clear();
                        this.OperationMessage = this.selectEntityMessage;
                        this.panel.EnabledNarrowDownButton = false;
                        this.SelectItem = this.selectEntity;
                    }
                }
                else
                {
                    // Error path for a second corner picked outside a Z-axis view; the points are
                    // reset and nothing is laid out.
                    Application.Message.Error("断面から指定できません");
                    this.selectPoint.Clear();
                    this.selectPoint.SetBasePoint();
                    this.rubberItem.Visible = false;
                }
            }
            else
            {
                // With no points left, the base point is cleared and the rubber hidden.
                this.selectPoint.SetBasePoint();
                this.rubberItem.Visible = false;
            }
        }

        /// <summary>
        /// The context form gets a new panel that InitContextPanel fills from the live panel,
        /// rather than the live panel itself.
        /// </summary>
        public override void OnShownContextForm(ContextForm contextForm)
        {
            RealignmentPartsPanel realPartsPanel = new RealignmentPartsPanel();
            realPartsPanel.InitContextPanel(this.panel);
            contextForm.Panel = realPartsPanel;
            GC.KeepAlive(this);
        }
        #endregion

        [return: MarshalAs(UnmanagedType.U1)]
        private static bool IsRealignmentParts(DbEntity entity)
        {
            // Entities whose status is not enabled are rejected before any type check.
            if (!entity.IsStatusEnable)
            {
                return false;
            }

            // Only a FacilityEntity that is neither a unit chart nor a poly header can qualify;
            // any other entity falls through with res false.
            FacilityEntity facEntity = entity as FacilityEntity;
            bool res = false;
            if (((facEntity != null) && (!facEntity.IsUnitChart())) && (!facEntity.IsPolyHeader()))
            {
                // A part qualifies by being a sprinkler pipe or by matching the parts-data check
                // on the key and value shown; anything else returns false at once.
                if (facEntity.IsPipe_Sprinkler())
                {
                    res = true;
                }
                else if (facEntity.IsEqualsPartsData("動作タイプ", "Junction"))
                {
                    res = true;
                }
                else
                {
                    return false;
                }

                {
                    // A qualifying part that sits in a container is rejected when
                    // IsModuleContainerToJunction reports true for its ID; a part without a
                    // container keeps res true.
                    Container container = facEntity.GetContainer();
                    if (container != null)
                    {
                        res = !container.IsModuleContainerToJunction(entity.ID);
                    }
                }
            }

            return res;
        }

        /// <summary>
        /// 機器類のエンティティを取得
        /// </summary>
        /// <param name="selectEntities">選択エンティティ</param>
        /// <returns>機器類のエンティティ</returns>
        private DbEntities GetEntities(DbEntities selectEntities)
        {
            DbEntity selectEntity;

            // Returns a new collection holding only the entities that pass IsRealignmentParts.
            // Realignment calls it again and again to drop entities that were deleted or that no
            // longer qualify after each step.
            DbEntities entities = new DbEntities();
            foreach (DbEntity selectEntity_loopVariable in selectEntities.Values)
            {
                selectEntity = selectEntity_loopVariable;
                if (IsRealignmentParts(selectEntity))
                {
                    entities.Add(selectEntity);
                }
            }
            GC.KeepAlive(this);
            return entities;
        }

        /// <summary>
        /// エンティティ配置領域を取得する
        /// </summary>
        /// <returns>エンティティ配置領域</returns>
        private ValleLia.Math.Rectangle GetEntArea()
        {
            // Builds the default layout area: Z normal and the drawing direction of the viewport
            // of the last selected entity. SetContainerArea may then replace that direction.
            ValleLia.Math.Rectangle area = new ValleLia.Math.Rectangle();
            Point zVector = Point.ZVector;
            area.Normal = zVector;
            // The last selection entry is indexed directly, so the selection must not be empty;
            // every caller reaches this only when selectEntity has entries.
            int count = this.selectEntity.Count - 1;
            Point pDrawingPlaneVector = this.selectEntity[count].Viewport.DrawingPlaneVector;
            area.Vector = pDrawingPlaneVector;
            // Centre, width and height stay at their defaults; GetAreaAndWHCount treats a zero
            // width and height as "size the area from the parts".
            SetContainerArea(ref area);
            return area;
        }

        /// <summary>
        /// 機器類の配置処理
        /// </summary>
        /// <param name="area">作図面情報</param>
        /// <param name="addPanelFlag">パネルが配置されたか</param>
        /// <returns>内容が変更されたか</returns>
        [return: MarshalAs(UnmanagedType.U1)]
        private bool Realignment(ValleLia.Math.Rectangle area, out bool addPanelFlag)
        {
            // Does one complete layout pass and returns false only when GetAreaAndWHCount cannot
            // build a grid. addPanelFlag is cleared first, so early exits report no container
            // work.
            addPanelFlag = false;

            // Only qualifying parts take part; the rest of the selection is ignored.
            DbEntities selectEntities = GetEntities(this.selectEntity.GetEntities());

            // Measures and air-flow symbols are captured before anything moves. measureLinks keeps
            // each measure's old part positions, and airFlowDatas keeps each part's old alignment
            // point, and the later helpers work from those values.
            Dictionary<uint, MeasureLink> measureLinks = new Dictionary<uint, MeasureLink>();
            DbEntities measureEntities = GetMeasureEntities(selectEntities, measureLinks);
            Dictionary<uint, AirFlowData> airFlowDatas = GetAirFlowDatas(selectEntities);

            // containers maps each container ID to the selected parts in it. Key 0 is used as the
            // shared group that the grid path below lays out.
            Dictionary<uint, DbEntities> containers = Container.GetContainerEntities(selectEntities);
            DbEntities deleteContainer = new DbEntities();

            // containreNodes records, per container, the first-level nodes that move together with
            // a part; an empty list marks a container that was separated.
            Dictionary<uint, List<ContainerNode>> containreNodes = new Dictionary<uint, List<ContainerNode>>();
            {
                foreach (uint pid in containers.Keys)
                {
                    // Each container is handled one of three ways: it has first-level nodes (kept
                    // as a node group), it fails the second-level check or its move vector is
                    // skewed (separated), or it passes (rebuilt by
                    // RealignmentPartsCreateContainer).
                    Container pc = FindEntity(pid) as Container;
                    if (pc != null)
                    {
                        //lbl0:移動した部品、第1階層ノード図形が移動可能かのチェックをしている
                        List<ContainerNode> nodes = pc.GetNodesRealignmentPartsFirstLevel(containers[pid]);
                        // When the last first-level node cannot change parts, that node's entity
                        // is taken out of the group, so it is not rearranged.
                        if ((nodes != null) && (nodes.Count > 0))
                        {
                            containreNodes.Add(pid, nodes);
                            if (nodes[nodes.Count - 1].Movement.CanChangeParts() == false)
                            {
                                int nodesIDEndIndex = nodes.Count - 1;
                                containers[pid].Remove(nodes[nodesIDEndIndex].ID);
                            }
                        }
                        else
                        {
                            // With no first-level nodes, IsRealignmentPartsValidSecondLevel fills
                            // the node list and a move vector for the second level.
                            Point moveVector = new Point();
                            nodes = new List<ContainerNode>();
                            if (!pc.IsRealignmentPartsValidSecondLevel(containers[pid], area, nodes, ref moveVector))
                            {
                                // A failed second-level check splits the container apart; the
                                // separated entities are queued for deletion, and the group is
                                // marked with an empty node list.
                                DbEntities separateNodes = new DbEntities();
                                pc.SeparateContainer(containers[pid], ref separateNodes);
                                containreNodes.Add(pid, new List<ContainerNode>());
                                deleteContainer.Add(separateNodes);
                            }
                            else
                            {
                                // A second-level move that is neither parallel nor perpendicular
                                // to the area's width axis in XY cannot follow the grid, so the
                                // container is separated as above.
                                if ((!area.Vector.IsParallelXY(moveVector)) &&
                                    (!area.Vector.IsVerticalXY(moveVector)))
                                {
                                    DbEntities separateNodes = new DbEntities();
                                    pc.SeparateContainer(containers[pid], ref separateNodes);
                                    containreNodes.Add(pid, new List<ContainerNode>());
                                    deleteContainer.Add(separateNodes);
                                }
                                else
                                {
                                    // Otherwise the container is rebuilt for the current viewport
                                    // and stays in containers under its own ID for the container
                                    // path below.
                                    pc.RealignmentPartsCreateContainer(nodes, CurrentViewport);
                                }
                            }
                        }
                    }
                }
                // Every container recorded in containreNodes, whether node-grouped or separated,
                // has its parts merged into key 0 and its own key removed, so they are laid out by
                // the grid path rather than the container path.
                foreach (uint pid in containreNodes.Keys)
                {
                    if (containers.ContainsKey(0))
                    {
                        containers[0].Add(containers[pid]);
                    }
                    else
                    {
                        containers.Add(0, containers[pid]);
                    }
                    containers.Remove(pid);
                }
            }
            //lbl0:はここまで

            this.DeleteEntities(deleteContainer, DeleteMode.PolygonContainer);

            // These parallel lists are filled by GetAreaAndWHCount with one entry per run of
            // lines: sub-area, owner ID (0 for the free grid), column and row counts, and, for
            // free runs, the row-by-column ID map.
            List<uint> containerIDs = new List<uint>();
            List<ValleLia.Math.Rectangle> containerAreas = new List<ValleLia.Math.Rectangle>();
            List<int> containerXCounts = new List<int>();
            List<int> containerYCounts = new List<int>();
            List<List<uint>> containerEntIDMap = new List<List<uint>>();
            // deleteContainer is reused as the list of entities that GetAreaAndWHCount rejects
            // from the grid.
            deleteContainer = new DbEntities();
            // When no width/height lines or no usable size can be found, the layout stops here
            // with false, before any part is moved.
            if (!GetAreaAndWHCount(containers, ref area, measureLinks,
                containerAreas, containerIDs, containerXCounts, containerYCounts, containerEntIDMap, deleteContainer))
            {
                return false;
            }
            // Measures on the outer edges of the block, whose OutSideVector was set by
            // GetAreaAndWHCount, are merged and detached now, and SetOutSidMeasure reattaches them
            // at the end.
            this.ConnectOutSideMeasure(area, measureEntities, measureLinks);

            DbEntities newEntities = new DbEntities();
            // addPanelFlag is true whenever any group is left, including the free group under key
            // 0.
            addPanelFlag = (containers.Count > 0) ? true : false;
            // Each group is laid out on its own. A group whose ID finds a Container entity goes
            // through that container's own RealignmentPartsContainer passes; any other ID, key 0
            // included, uses the grid placement in the else branch.
            foreach (uint containerID in containers.Keys)
            {
                ValleLia.Math.Rectangle containerArea = new ValleLia.Math.Rectangle();
                int containerXCount = 0;
                int containerYCount = 0;
                // A group with no entry from GetAreaAndWHCount gets a zero-size area and zero
                // counts.
                int index = containerIDs.IndexOf(containerID);
                if (index < 0)
                {
                    containerArea.Width = 0;
                    containerArea.Height = 0;
                }
                else
                {
                    containerArea = containerAreas[index];
                    containerXCount = containerXCounts[index];
                    containerYCount = containerYCounts[index];
                }
                Container container = FindEntity(containerID) as Container;
                if (container != null)
                {
                    // The container path runs RealignmentPartsContainer in stages 0, 1 and 2.
                    // After each stage, any entity the call returns is deleted together with its
                    // air-flow symbols, and every surviving part not in the original selection is
                    // added to newEntities.
                    DbEntities dbEntities = new DbEntities();
                    dbEntities.Add(containers[containerID]);
                    //部品を配置します
                    DbEntities moveEntities = container.RealignmentPartsContainer(dbEntities, CurrentViewport, containerXCount, containerYCount, containerArea, 0);
                    if (moveEntities != null)
                    {
                        if (moveEntities.Count > 0)
                        {
                            this.DeleteAirFlow(moveEntities, airFlowDatas);
                            this.DeleteEntities(moveEntities);
                        }
                        // GetEntities drops entities deleted by the stage just run, so the next
                        // stage and newEntities see only live qualifying parts.
                        dbEntities = this.GetEntities(dbEntities);
                        foreach (DbEntity forObject in dbEntities.Values)
                        {
                            if (selectEntities.Contains(forObject.ID) == false)
                            {
                                newEntities.Add(forObject);
                            }
                        }

                        // Stage 1 returns containers whose own stage 2 must run next; each of
                        // those gets its volume data recalculated.
                        moveEntities = container.RealignmentPartsContainer(dbEntities, CurrentViewport, containerXCount, containerYCount, containerArea, 1);
                        dbEntities = this.GetEntities(dbEntities);
                        foreach (DbEntity forObject in dbEntities.Values)
                        {
                            if (selectEntities.Contains(forObject.ID) == false)
                            {
                                newEntities.Add(forObject);
                            }
                        }

                        if ((moveEntities != null) && (moveEntities.Count > 0))
                        {
                            foreach (DbEntity forObject in moveEntities.Values)
                            {
                                Container moveContainer = forObject as Container;
                                if ((moveContainer != null))
                                {
                                    moveEntities = moveContainer.RealignmentPartsContainer(dbEntities, CurrentViewport, containerXCount, containerYCount, containerArea, 2);
                                    if ((moveEntities != null) && (moveEntities.Count > 0))
                                    {
                                        this.DeleteAirFlow(moveEntities, airFlowDatas);
                                        this.DeleteEntities(moveEntities);
                                    }
                                    this.Calc_UpdateVolumeData(2, moveContainer);
                                }
                            }
                        }

                        // Stage 2 of the outer container follows its inner containers, and its
                        // volume data is recalculated last.
                        moveEntities = container.RealignmentPartsContainer(dbEntities, CurrentViewport, containerXCount, containerYCount, containerArea, 2);
                        if ((moveEntities != null) && (moveEntities.Count > 0))
                        {
                            this.DeleteAirFlow(moveEntities, airFlowDatas);
                            this.DeleteEntities(moveEntities);
                        }
                        dbEntities = this.GetEntities(dbEntities);
                        foreach (DbEntity forObject in dbEntities.Values)
                        {
                            if (selectEntities.Contains(forObject.ID) == false)
                            {
                                newEntities.Add(forObject);
                            }
                        }

                        newEntities = GetEntities(newEntities);
                        this.Calc_UpdateVolumeData(2, container);
                    }
                }
                else
                {
                    // Grid path: the group's parts, minus those GetAreaAndWHCount rejected, are
                    // placed cell by cell on the points from GetAreaPoints.
                    DbEntities entities = new DbEntities();
                    entities.Add(containers[containerID]);
                    foreach (uint id in deleteContainer.Keys)
                    {
                        entities.Remove(id);
                    }
                    // Before anything moves, DeleteElectricWire reconnects or queues the wires of
                    // the rejected parts; it appends the wires to drop to deleteContainer.
                    this.DeleteElectricWire(entities, deleteContainer);
                    List<PointArray> pnts = GetAreaPoints(containerArea, containerXCount, containerYCount);
                    bool moved = false;
                    DbEntities electricWireEntities = new DbEntities();
                    DbEntities junctionEntities = new DbEntities();
                    FacilityEntity refEntity = null;
                    // Rows of grid points line up with rows of containerEntIDMap; grid rows
                    // without a map row are skipped.
                    for (int y = 0; y < pnts.Count; y++)
                    {
                        PointArray pt = pnts[y];
                        if (y >= containerEntIDMap.Count)
                        {
                            continue;
                        }
                        List<uint> idMaps = containerEntIDMap[y];
                        List<uint> prevEntities = null;
                        // moveY takes the vertical shift of a row's first placed part, and moveX
                        // takes the horizontal shift of each column during the first row only.
                        Point moveX = new Point(0, 0, 0);
                        Point moveY = new Point(0, 0, 0);
                        // A cell with ID 0 is left empty here and filled by copying after the
                        // loop.
                        for (int x = 0; x < pt.Count; x++)
                        {
                            if ((x < idMaps.Count))
                            {
                                uint id = idMaps[x];
                                FacilityEntity ent = FindEntity(id) as FacilityEntity;
                                if (ent != null)
                                {
                                    junctionEntities.Add(ent);
                                    refEntity = ent;

                                    // Each part moves so its base point lands on the grid point,
                                    // projected onto the plane through its own base point with the
                                    // area's normal; this keeps its height. For example, a base
                                    // point at (10,0,3) and a grid point at (0,0,0) give a move of
                                    // (-10,0,0).
                                    MoveArg arg = new MoveArg();
                                    Point partsBasePoint = ent.BasePoint;
                                    Point linePoint = pt[x];
                                    Point movePoint = Plane.Project(ent.BasePoint, area.Normal,
                                        linePoint) - partsBasePoint;
                                    arg.MoveVector = movePoint;
                                    // The first placed part in a row fixes that row's vertical
                                    // shift as the part of its move along the sub-area's Y axis.
                                    if (prevEntities == null)
                                    {
                                        prevEntities = idMaps;
                                        Point areaYVector = containerArea.YVector;
                                        moveY = containerArea.YVector *
                                            arg.MoveVector.ComponentsOfVector(areaYVector);
                                    }
                                    // Only while the first row is processed, each column's IDs
                                    // across all rows are collected, and the wires fully linked
                                    // inside that column move by the column's horizontal shift.
                                    if (!moved)
                                    {
                                        List<uint> _entIDs = new List<uint>();
                                        for (int Yidx = 0; Yidx < containerEntIDMap.Count; Yidx++)
                                        {
                                            if (x < containerEntIDMap[Yidx].Count)
                                            {
                                                _entIDs.Add(containerEntIDMap[Yidx][x]);
                                            }
                                        }
                                        moveX = containerArea.Vector * arg.MoveVector.ComponentsOfVector(containerArea.Vector);
                                        electricWireEntities.Add(this.MoveElectricWire(moveX, _entIDs));
                                    }
                                    // A part whose container was recorded with first-level nodes
                                    // moves all of those nodes by the same vector, and the
                                    // container is then updated through MoveContainer. Other parts
                                    // simply move.
                                    if ((ent.ContainerID != 0u) && containreNodes.ContainsKey(ent.ContainerID))
                                    {
                                        Container junctionContainer = FindEntity(ent.ContainerID) as Container;
                                        if (junctionContainer != null)
                                        {
                                            List<ContainerNode> nodes = containreNodes[ent.ContainerID];
                                            DbEntities moveNodeEntities = new DbEntities();
                                            foreach (ContainerNode node in nodes)
                                            {
                                                DbEntity nodeEntity = this.FindEntity(node.ID);
                                                if (nodeEntity != null)
                                                {
                                                    FacilityEntity facEntity = nodeEntity as FacilityEntity;
                                                    if (facEntity != null)
                                                    {
                                                        facEntity.Move(arg);
                                                        moveNodeEntities.Add(nodeEntity);
                                                    }
                                                }
                                            }

                                            junctionContainer.MoveContainer(moveNodeEntities, arg.MoveVector, false);
                                        }

                                    }
                                    else
                                    {
                                        ent.Move(arg);
                                    }
                                }
                            }
                        }
                        // After each row, the wires fully linked inside that row move by the row's
                        // vertical shift; then moved is set, so column wires are handled only in
                        // the first row.
                        electricWireEntities.Add(this.MoveElectricWire(moveY, prevEntities));
                        moved = true;
                    }
                    // All wires collected from rows and columns have their end points adjusted to
                    // the parts' new positions.
                    this.AdjustmentPointElectricWire(electricWireEntities);
                    DbEntities newNodeEntities = new DbEntities();
                    // Empty cells are filled by copying refEntity, the last part placed above. The
                    // new ID is written back into the map so AddElectricWire can wire it.
                    if (refEntity != null)
                    {
                        for (int y = 0; y < pnts.Count; y++)
                        {
                            PointArray pt = pnts[y];
                            List<uint> idMaps = containerEntIDMap[y];
                            for (int x = 0; x < pt.Count; x++)
                            {
                                // The same map row is written here and read again by
                                // AddElectricWire, so a filled cell must get its new ID.
                                if (idMaps[x] == 0)
                                {
                                    MoveArg arg = new MoveArg();
                                    Point partsBasePoint = refEntity.BasePoint;
                                    Point linePoint = pt[x];
                                    // The copy's move is from refEntity's base point to the grid
                                    // point, projected onto refEntity's own horizontal plane.
                                    Point moveVector = Plane.Project(refEntity.BasePoint, area.Normal,
                                        linePoint) - partsBasePoint;
                                    arg.MoveVector = moveVector;

                                    // When refEntity belongs to a node-grouped container, its
                                    // first-level nodes are copied together; createEntID returns
                                    // the copy of refEntity, and containerEntities returns
                                    // everything copied.
                                    if ((refEntity.ContainerID != 0u) && containreNodes.ContainsKey(refEntity.ContainerID))
                                    {
                                        Container junctionContainer = FindEntity(refEntity.ContainerID) as Container;
                                        if (junctionContainer != null)
                                        {
                                            uint createEntID = refEntity.ID;
                                            DbEntities containerEntities = null;
                                            junctionContainer.RealignmentPartsFirstLevelCopy(containreNodes[refEntity.ContainerID], arg.MoveVector, ref createEntID, ref containerEntities);
                                            DbEntity createEnt = this.FindEntity(createEntID);
                                            if (createEnt != null)
                                            {
                                                idMaps[x] = createEntID;
                                                newNodeEntities.Add(createEnt);
                                                newEntities.Add(containerEntities);
                                            }
                                        }
                                    }
                                    else
                                    {
                                        // Otherwise refEntity alone is copied and moved to the
                                        // cell.
                                        FacilityEntity createEnt =
                                            this.CreateEntity(refEntity) as FacilityEntity;
                                        if (createEnt != null)
                                        {
                                            createEnt.Move(arg);
                                            newNodeEntities.Add(createEnt);
                                            newEntities.Add(createEnt);
                                            idMaps[x] = createEnt.ID;
                                        }
                                    }
                                }
                            }
                        }
                    }

                    // The grid pitch is taken from the first two points of row 0 and the first
                    // points of rows 0 and 1. A single column or row leaves that vector zero.
                    Point elementXVector = new Point(0, 0, 0);
                    if ((pnts.Count > 0) && (pnts[0].Count > 1))
                    {
                        Point xPnt1 = pnts[0][0];
                        Point xPnt2 = pnts[0][1];
                        elementXVector = xPnt2 - xPnt1;
                    }
                    Point elementYVector = new Point(0, 0, 0);
                    if ((pnts.Count > 1) && (pnts[0].Count > 0))
                    {
                        Point yPnt1 = pnts[0][0];
                        Point yPnt2 = pnts[1][0];
                        elementYVector = yPnt2 - yPnt1;
                    }

                    // Wires are copied between neighbouring cells for newly created parts, along
                    // rows and then along columns.
                    this.AddElectricWire(containerEntIDMap, elementXVector, elementYVector, junctionEntities,
                        newNodeEntities);
                }
                // For every deleted part in a node-grouped container, all of that container's
                // first-level nodes are deleted as well.
                if ((deleteContainer != null) && (deleteContainer.Count > 0))
                {
                    List<ContainerNode> nodes = new List<ContainerNode>();
                    foreach (DbEntity entity in deleteContainer.Values)
                    {
                        FacilityEntity facEntity = entity as FacilityEntity;
                        if ((facEntity != null) && (facEntity.ContainerID != 0u) &&
                            containreNodes.ContainsKey(facEntity.ContainerID))
                        {
                            nodes.AddRange(containreNodes[facEntity.ContainerID]);
                        }
                    }
                    foreach (ContainerNode node in nodes)
                    {
                        DbEntity nodeEntity = this.FindEntity(node.ID);
                        if (nodeEntity != null)
                        {
                            deleteContainer.Add(nodeEntity);
                        }
                    }
                }
                // Air-flow symbols of the deleted entities are deleted with them, and their
                // airFlowDatas entries are dropped so CopyAirFlow does not use them.
                this.DeleteAirFlow(deleteContainer, airFlowDatas);
                this.DeleteEntities(deleteContainer);
            }

            // New parts receive copies of the air-flow symbols that match them by parts ID, symbol
            // name and alignment.
            newEntities = this.GetEntities(newEntities);
            this.CopyAirFlow(newEntities, airFlowDatas);
            // Selected parts that still exist carry their own air-flow symbols along by their
            // displacement.
            selectEntities = this.GetEntities(selectEntities);
            this.MoveAirFlow(selectEntities, airFlowDatas);

            // From here newEntities holds both the original and the new parts; the measure helpers
            // treat all of them as placed parts.
            newEntities.Add(selectEntities);

            // Measure repair order: merge measures and collect those to delete, move the kept
            // measures with their parts, delete, split or extend them across the placed parts,
            // then reattach the edge measures to the corner parts.
            DbEntities deleteMeasure = this.DeleteMeasure(measureEntities, measureLinks);
            this.MoveMeasure(measureEntities, measureLinks, selectEntities);
            this.DeleteEntities(deleteMeasure);
            this.AddMeasure(measureEntities, measureLinks, newEntities);
            this.SetOutSidMeasure(area, measureEntities, measureLinks, newEntities);
            // Reaching here always reports a change, even when no part moved.
            return true;
        }

        /// <summary>
        /// 機器類の配置処理
        /// </summary>
        /// <param name="area">作図面情報</param>
        /// <returns>内容が変更されたか</returns>
        [return: MarshalAs(UnmanagedType.U1)]
        private bool Realignment(ValleLia.Math.Rectangle area)
        {
            // Overload for callers that do not need addPanelFlag; the flag is discarded.
            bool dammy = false;
            return Realignment(area, out dammy);
        }

        /// <summary>
        /// 選択された機器類の第２階層のWHの端点マップを作成し、階層エンティティ情報も作成する
        /// </summary>
        /// <param name="dic">管渠情報</param>
        /// <param name="area">配置領域</param>
        /// <param name="wPoints">幅座標配列</param>
        /// <param name="hPoints">高さ座標配列</param>
        /// <param name="wLineEnts">幅座標情報</param>
        /// <param name="hLineEnts">高さ座標情報</param>
        [return: MarshalAs(UnmanagedType.U1)]
        private bool GetWHPointAndEntity(Dictionary<uint, DbEntities> dic,
            ValleLia.Math.Rectangle area, PointArray wPoints, PointArray hPoints,
            List<DbEntities> wLineEnts, List<DbEntities> hLineEnts)
        {
            // Builds the sorted width and height lines of the parts. Each part's base point is
            // projected once onto the width axis and once onto the height axis, and parts at the
            // same projected point share a line.
            Plane normalPlane = new ValleLia.Math.Plane();
            normalPlane.Normal = area.Normal;
            Point yVector = area.YVector;
            Plane yPlane = new ValleLia.Math.Plane();
            yPlane.Normal = yVector;
            Point xVector = area.Vector;
            Plane xPlane = new ValleLia.Math.Plane();
            xPlane.Normal = xVector;

            // Every part of every group goes into the same two line lists, whatever its container.
            foreach (uint containerID in dic.Keys)
            {
                foreach (DbEntity ent in dic[containerID].Values)
                {
                    FacilityEntity facEnt = ent as FacilityEntity;
                    if (facEnt != null)
                    {
                        // Projecting onto the plane normal to YVector and then onto the normal
                        // plane keeps only the part's position along the width axis; projecting
                        // onto the plane normal to the width axis does the same for the height
                        // axis.
                        Point basePoint = facEnt.BasePoint;
                        Point xPoint = yPlane.Project(basePoint);
                        Point projectX = normalPlane.Project(xPoint);
                        Point basePoint2 = facEnt.BasePoint;
                        Point yPoint = xPlane.Project(basePoint2);
                        Point projectY = normalPlane.Project(yPoint);

                        // A matching projected point joins the existing line; otherwise a new line
                        // is inserted in sorted position.
                        int wIndex = wPoints.IndexOf(projectX);
                        if (wIndex < 0)
                        {
                            DbEntities wEntities = new DbEntities();
                            wEntities.Add(ent);
                            bool inserted = false;
                            // Insertion keeps wPoints in increasing order along area.Vector. For
                            // example, parts at 0, 10 and 10 along that axis give the points [0,
                            // 10] and the lines [{a}, {b, c}].
                            for (int i = 0; i < wPoints.Count; i++)
                            {
                                Point pt = wPoints[i];
                                Point point = projectX - pt;
                                if (point.ComponentsOfVector(area.Vector) < 0.0)
                                {
                                    wPoints.Insert(i, projectX);
                                    wLineEnts.Insert(i, wEntities);
                                    inserted = true;
                                    break;
                                }
                            }
                            // A point beyond every existing point is appended at the end.
                            if (!inserted)
                            {
                                wPoints.Add(projectX);
                                wLineEnts.Add(wEntities);
                            }
                        }
                        else
                        {
                            // A part whose point is already present is added to that line's
                            // entities.
                            wLineEnts[wIndex].Add(ent);
                        }

                        int hIndex = hPoints.IndexOf(projectY);
                        if (hIndex < 0)
                        {
                            DbEntities hEntities = new DbEntities();
                            hEntities.Add(ent);
                            bool inserted = false;
                            for (int i = 0; i < hPoints.Count; i++)
                            {
                                Point yVector2 = area.YVector;
                                Point pt = hPoints[i];
                                Point point = projectY - pt;
                                if (point.ComponentsOfVector(yVector2) < 0.0)
                                {
                                    hPoints.Insert(i, projectY);
                                    hLineEnts.Insert(i, hEntities);
                                    inserted = true;
                                    break;
                                }
                            }
                            if (!inserted)
                            {
                                hPoints.Add(projectY);
                                hLineEnts.Add(hEntities);
                            }
                        }
                        else
                        {
                            hLineEnts[hIndex].Add(ent);
                        }
                    }
                }
            }
            // Success needs at least one width line and one height line; an empty input gives
            // false, and GetAreaAndWHCount then stops.
            if ((wPoints.Count != 0) && (hPoints.Count != 0))
            {
                return true;
            }
            GC.KeepAlive(this);
            return false;
        }

        /// <summary>
        /// 周囲囲い領域の中で最大領域を作成を作成し、数の系を取得する
        /// </summary>
        /// <param name="dic">管渠情報</param>
        /// <param name="area">配置領域</param>
        /// <param name="measureLinks">寸法線情報</param>
        /// <param name="areas">含めれる最大局所領域リスト</param>
        /// <param name="containerIDs">部本系囲いのID</param>
        /// <param name="xCounts">配置の横方向の部品点数</param>
        /// <param name="yCounts">配置の高さ方向の部品点数</param>
        /// <param name="entIdMap">エンティティID配列マップ</param>
        /// <param name="deleteEntities">削除エンティティ情報</param>
        [return: MarshalAs(UnmanagedType.U1)]
        private bool GetAreaAndWHCount(Dictionary<uint, DbEntities> dic, ref ValleLia.Math.Rectangle area,
            Dictionary<uint, MeasureLink> measureLinks, List<ValleLia.Math.Rectangle> areas, List<uint> containerIDs,
            List<int> xCounts, List<int> yCounts, List<List<uint>> entIdMap, DbEntities deleteEntities)
        {
            int index;
            List<int> containerEntCounts;
            // Fits the part lines to the requested grid. It derives a size when none was given,
            // picks row or column mode, drops, merges, duplicates or deletes lines until the
            // counts match, and fills the output lists with one entry per run of lines.
            PointArray wPoints = new ValleLia.Math.PointArray();
            List<DbEntities> wLineEnts = new List<DbEntities>();
            PointArray hPoints = new ValleLia.Math.PointArray();
            List<DbEntities> hLineEnts = new List<DbEntities>();
            // Without both kinds of line there is nothing to lay out, and false stops Realignment.
            if (!GetWHPointAndEntity(dic, area, wPoints, hPoints, wLineEnts, hLineEnts))
            {
                return false;
            }

            // 寸法線の外部向きの方向ベクトルを補正する
            foreach (uint id in measureLinks.Keys)
            {
                // A measure along the width axis whose two drag parts both sit on the first height
                // line faces -YVector, and one on the last height line faces +YVector; measures
                // along the Y axis are checked against the first and last width lines the same
                // way.
                MeasureLink link = measureLinks[id];
                if (link.Vector.IsParallel(area.Vector))
                {
                    if ((hLineEnts[0].Contains(link.DragPointID0)) &&
                        (hLineEnts[0].Contains(link.DragPointID1)))
                    {
                        link.OutSideVector = -area.YVector;
                        continue;
                    }
                    if ((hLineEnts[hLineEnts.Count - 1].Contains(link.DragPointID0)) &&
                        (hLineEnts[hLineEnts.Count - 1].Contains(link.DragPointID1)))
                    {
                        link.OutSideVector = area.YVector;
                        continue;
                    }
                }
                else
                {
                    Point yVector = area.YVector;
                    if (link.Vector.IsParallel(yVector))
                    {
                        if ((wLineEnts[0].Contains(link.DragPointID0)) &&
                            (wLineEnts[0].Contains(link.DragPointID1)))
                        {
                            link.OutSideVector = -area.Vector;
                            continue;
                        }
                        if ((wLineEnts[wLineEnts.Count - 1].Contains(link.DragPointID0)) &&
                            (wLineEnts[wLineEnts.Count - 1].Contains(link.DragPointID1)))
                        {
                            link.OutSideVector = area.Vector;
                            continue;
                        }
                    }
                }
            }

            // 自動配置のサイズ指定がデフォルト状態（未設定）の場合
            if ((area.Width == 0) && (area.Height == 0))
            {
                // Size derived from the parts: the width is the largest distance between any two
                // width points, and the height is the largest between any two height points.
                Point refPoint2 = wPoints[0];
                Point refPoint1 = wPoints[0];
                // どの2つの座標間が一番距離があるか
                for (int i = 0; i < (wPoints.Count - 1); i++)
                {
                    for (int j = (i + 1); j < wPoints.Count; j++)
                    {
                        Point a1 = wPoints[j];
                        Point b1 = wPoints[i];
                        double distance = b1.Distance(a1);
                        // Width starts at zero, so a single width point leaves it zero, and the
                        // reference points stay at the first entry.
                        if (area.Width < distance)
                        {
                            area.Width = distance;
                            refPoint1 = wPoints[i];
                            refPoint2 = wPoints[j];
                        }
                    }
                }

                Point yref1 = hPoints[0];
                Point yref2 = hPoints[0];
                for (int i = 0; i < (hPoints.Count - 1); i++)
                {
                    for (int j = (i + 1); j < hPoints.Count; j++)
                    {
                        Point b1 = hPoints[j];
                        Point a1 = hPoints[i];
                        double height = a1.Distance(b1);
                        if (area.Height < height)
                        {
                            area.Height = height;
                            yref1 = hPoints[i];
                            yref2 = hPoints[j];
                        }
                    }
                }
                // The centre is the midpoint of the two height extremes after each is projected
                // onto the plane normal to the width axis through one of the width extremes,
                // giving the middle of both spans.
                Plane plane = new ValleLia.Math.Plane();
                plane.Normal = area.Vector;
                plane.Point = refPoint1;
                yref1 = plane.Project(yref1);
                plane.Point = refPoint2;
                yref2 = plane.Project(yref2);
                Point center = (yref1 + yref2) * 0.5;
                area.Center = center;

                // 片方の方向の幅しか指定がない場合は、もう片方も同じ幅にする
                if (Calc.IsNearZero(area.Width))
                {
                    // A zero dimension copies the other. For example, all parts on one row give a
                    // width of 50 and a height of 0, which then becomes 50 as well.
                    if (!Calc.IsNearZero(area.Height))
                    {
                        area.Width = area.Height;
                    }
                }
                else if (Calc.IsNearZero(area.Height))
                {
                    area.Height = area.Width;
                }
            }

            // Column and row counts come from the panel. They are swapped when the area's width
            // axis is closer to world Y than to world X; a width axis of (0,1,0) swaps them.
            int xCount = panel.WidthCount;
            int yCount = panel.HeightCount;
            Point xVector = Point.XVector;
            bool changeXY = System.Math.Abs(area.Vector.ComponentsOfVector(xVector)) <
                            System.Math.Abs(area.Vector.ComponentsOfVector(Point.YVector));

            // 配置方向が反対だったら、配置点数も逆転させる
            if (changeXY)
            {
                yCount = panel.WidthCount;
                xCount = panel.HeightCount;
            }

            // バランスよく指定したら、均等に配置する
            if (panel.Equalizing)
            {
                // Equalizing shrinks each span by one pitch, so the gaps become span divided by
                // count. For example, width 60 with 3 columns becomes 40, giving points 0, 20 and
                // 40 instead of 0, 30 and 60.
                if (1 < xCount)
                {
                    double width = area.Width;
                    area.Width = width - (width / xCount);
                }
                if (1 < yCount)
                {
                    double height = area.Height;
                    area.Height = height - (height / yCount);
                }
            }

            // A size that is still zero in both directions cannot hold a grid, so false is
            // returned.
            if (Calc.IsNearZero(area.Width) && Calc.IsNearZero(area.Height))
            {
                GC.KeepAlive(this);
                return false;
            }
            //----------------------------------------------
            // 配置数を計算
            Dictionary<uint, int> containerWMax = new Dictionary<uint, int>();
            // For each width line, the parts are counted per selected container. wIDs gets the
            // container with most parts on that line (0 when none), and containerWMax keeps each
            // container's largest count on any line.
            List<uint> wIDs = new List<uint>();
            for (int i = 0; i < wPoints.Count; i++)
            {
                Dictionary<uint, int> containers = new Dictionary<uint, int>();
                foreach (DbEntity ent in wLineEnts[i].Values)
                {
                    FacilityEntity facEnt = ent as FacilityEntity;
                    // Parts outside a container, or in a container that is not in dic, are not
                    // counted, so they never own a line.
                    if ((facEnt != null) && (facEnt.ContainerID != 0u) && (dic.ContainsKey(facEnt.ContainerID) != false))
                    {
                        if (containers.ContainsKey(facEnt.ContainerID) != false)
                        {
                            int containerCount = containers[facEnt.ContainerID] + 1;
                            containers[facEnt.ContainerID] = containerCount;
                        }
                        else
                        {
                            containers.Add(facEnt.ContainerID, 1);
                        }
                    }
                }
                // When counts tie, the container met first in enumeration order keeps the line.
                uint containerID = 0;
                if (containers.Count > 0)
                {
                    int count = 0;
                    foreach (uint id in containers.Keys)
                    {
                        if (count < containers[id])
                        {
                            containerID = id;
                            count = containers[id];
                        }
                        if (containerWMax.ContainsKey(id) != false)
                        {
                            if (containerWMax[id] < containers[id])
                            {
                                containerWMax[id] = containers[id];
                            }
                        }
                        else
                        {
                            containerWMax.Add(id, containers[id]);
                        }
                    }
                }
                wIDs.Add(containerID);
            }
            // The same count is made for the height lines, into hIDs and containerHMax.
            Dictionary<uint, int> containerHMax = new Dictionary<uint, int>();
            List<uint> hIDs = new List<uint>();
            for (int i = 0; i < hPoints.Count; i++)
            {
                Dictionary<uint, int> containers = new Dictionary<uint, int>();
                foreach (DbEntity ent in hLineEnts[i].Values)
                {
                    FacilityEntity facEnt = ent as FacilityEntity;
                    if ((facEnt != null) && (facEnt.ContainerID != 0u) && (dic.ContainsKey(facEnt.ContainerID) != false))
                    {
                        if (containers.ContainsKey(facEnt.ContainerID) != false)
                        {
                            int containerCount = containers[facEnt.ContainerID] + 1;
                            containers[facEnt.ContainerID] = containerCount;
                        }
                        else
                        {
                            containers.Add(facEnt.ContainerID, 1);
                        }
                    }
                }
                uint containerID = 0;
                if (containers.Count > 0)
                {
                    int count = 0;
                    foreach (uint id in containers.Keys)
                    {
                        if (count < containers[id])
                        {
                            containerID = id;
                            count = containers[id];
                        }
                        if (containerHMax.ContainsKey(id) != false)
                        {
                            if (containerHMax[id] < containers[id])
                            {
                                containerHMax[id] = containers[id];
                            }
                        }
                        else
                        {
                            containerHMax.Add(id, containers[id]);
                        }
                    }
                }
                hIDs.Add(containerID);
            }
            // xCountMax counts containers whose widest line count per height line is less than
            // their tallest line count per width line. For example, WMax 2 and HMax 4 over 3 width
            // and 2 height lines give 1 < 1.33, so that container is counted.
            int xCountMax = 0;
            foreach (uint id in containerWMax.Keys)
            {
                if (containerHMax.ContainsKey(id) != false)
                {
                    double xMaxValue = containerWMax[id];
                    double xSpaceMax = xMaxValue / hPoints.Count;
                    double yMaxValue = containerHMax[id];
                    if (xSpaceMax < (yMaxValue / wPoints.Count))
                    {
                        xCountMax++;
                    }
                }
            }
            // These planes are used in both modes to find which line a part sits on when the ID
            // maps are built.
            Plane plane2 = new ValleLia.Math.Plane();
            plane2.Normal = area.Normal;
            Point yVector2 = area.YVector;
            Plane yPlane2 = new ValleLia.Math.Plane();
            yPlane2.Normal = yVector2;
            Point xVector2 = area.Vector;
            Plane xPlane2 = new ValleLia.Math.Plane();
            xPlane2.Normal = xVector2;

            // A zero count or a zero span falls back to the number of lines found.
            if (Calc.IsNearZero(area.Height) || (yCount == 0))
            {
                yCount = hPoints.Count;
            }
            if (Calc.IsNearZero(area.Width) || (xCount == 0))
            {
                xCount = wPoints.Count;
            }
            containerEntCounts = new List<int>();
            // Row mode is used when more than half of the containers were counted above; with no
            // containers, 0 < 0 is false and column mode is used.
            if ((containerWMax.Count - xCountMax) < xCountMax)
            {
                // 行単位で配置する
                xCountMax = 0;
                // In row mode, xCountMax is reused to count the height lines owned by a container.
                // Parts on those lines that are not in a selected container are queued for
                // deletion.
                for (int i = 0; i < hPoints.Count; i++)
                {
                    if (hIDs[i] != 0)
                    {
                        xCountMax++;
                        foreach (DbEntity ent in hLineEnts[i].Values)
                        {
                            FacilityEntity facEnt = ent as FacilityEntity;
                            if (facEnt != null)
                            {
                                if ((facEnt.ContainerID == 0u) || (dic.ContainsKey(facEnt.ContainerID) == false))
                                {
                                    deleteEntities.Add(ent);
                                }
                            }
                        }
                    }
                }

                if (xCountMax != 0)
                {
                    // When container lines and free lines are mixed, free lines are removed from
                    // the start while there are more lines than rows; their parts are queued for
                    // deletion.
                    if (xCountMax < hPoints.Count)
                    {
                        for (index = 0; (index < hPoints.Count) && (hPoints.Count > yCount); index++)
                        {
                            if (hIDs[index] == 0)
                            {
                                deleteEntities.Add(hLineEnts[index]);
                                hLineEnts.RemoveAt(index);
                                hPoints.RemoveAt(index);
                                hIDs.RemoveAt(index);
                                index--;
                            }
                        }
                    }
                }
                else if (1 < hPoints.Count)
                {
                    while (hPoints.Count > yCount)
                    {
                        index = hPoints.Count - 2;
                        deleteEntities.Add(hLineEnts[index]);
                        hLineEnts.RemoveAt(index);
                        hPoints.RemoveAt(index);
                        hIDs.RemoveAt(index);
                        if (hPoints.Count <= 1)
                        {
                            break;
                        }
                    }
                }

                // Runs of consecutive lines with the same owner are found, and containerEntCounts
                // gets each run's last index. A later line with the same owner is merged away, and
                // its parts are deleted only when the owner is 0.
                for (int i = 0; i < hPoints.Count; i++)
                {
                    if ((i + 1) >= hPoints.Count)
                    {
                        containerEntCounts.Add(i);
                        break;
                    }
                    index = i + 1;
                    // For example, hIDs [5,5,0,5] give the run ends [1,2], and the last line is
                    // removed because owner 5 already has a run.
                    while ((index < hPoints.Count) && (hIDs[i] == hIDs[index]))
                    {
                        index++;
                    }
                    if (index < hPoints.Count)
                    {
                        i = index - 1;
                        containerEntCounts.Add(i);
                        for (index = index + 1; index < hPoints.Count; index++)
                        {
                            if (hIDs[i] == hIDs[index])
                            {
                                if (hIDs[i] == 0u)
                                {
                                    deleteEntities.Add(hLineEnts[index]);
                                }
                                hLineEnts.RemoveAt(index);
                                hPoints.RemoveAt(index);
                                hIDs.RemoveAt(index);
                                index--;
                            }
                        }
                    }
                }

                // While there are too many rows, one line is removed from the end of each run per
                // pass, and the later run ends shift down. Runs whose end goes negative are
                // dropped. The pass repeats while rows remain over and some run was touched.
                if (hPoints.Count > yCount)
                {
                    do
                    {
                        index = 0;
                        for (int containerIndex = 0; containerIndex < containerEntCounts.Count; containerIndex++)
                        {
                            if (hPoints.Count > yCount)
                            {
                                int removeIndex = containerEntCounts[containerIndex];
                                // The index check allows only one removal per run in a pass, since
                                // index moves past the run just shortened.
                                if (removeIndex >= index)
                                {
                                    hLineEnts.RemoveAt(removeIndex);
                                    hPoints.RemoveAt(removeIndex);
                                    hIDs.RemoveAt(removeIndex);
                                    for (int k = containerIndex; k < containerEntCounts.Count; k++)
                                    {
                                        containerEntCounts[k]--;
                                    }
                                }
                                index = containerEntCounts[containerIndex] + 1;
                            }
                        }
                        for (int j = 0; j < containerEntCounts.Count; j++)
                        {
                            if (containerEntCounts[j] < 0)
                            {
                                containerEntCounts.RemoveAt(j);
                                j--;
                            }
                        }
                    } while ((hPoints.Count > yCount) && (index != 0));
                }
                // While there are too few rows, each container-owned run gets a copy of its last
                // line: an empty entity set with the same point and owner. Later run ends shift
                // up. Free runs are never grown here.
                if (hPoints.Count < yCount)
                {
                    do
                    {
                        index = 0;
                        for (int containerIndex = 0; containerIndex < containerEntCounts.Count; containerIndex++)
                        {
                            if (hPoints.Count < yCount)
                            {
                                int lineIndex = containerEntCounts[containerIndex];
                                if (hIDs[lineIndex] != 0u)
                                {
                                    hLineEnts.Insert(lineIndex, new DbEntities());
                                    Point yobj = hPoints[lineIndex];
                                    hPoints.Insert(lineIndex, yobj);
                                    hIDs.Insert(lineIndex, hIDs[lineIndex]);
                                    for (int m = containerIndex; m < containerEntCounts.Count; m++)
                                    {
                                        containerEntCounts[m]++;
                                    }
                                    index = containerEntCounts[containerIndex] + 1;
                                }
                            }
                        }
                    } while ((hPoints.Count < yCount) && (index != 0));
                    // With a single run still short, lines are duplicated at its end until the row
                    // count matches, or appended after a run that ends at index 0.
                    if ((containerEntCounts.Count == 1) && (hPoints.Count < yCount))
                    {
                        do
                        {
                            index = containerEntCounts[0];
                            if (index == 0)
                            {
                                hLineEnts.Add(new DbEntities());
                                Point yobj = hPoints[0];
                                hPoints.Add(yobj);
                                hIDs.Add(hIDs[0]);
                            }
                            else
                            {
                                hLineEnts.Insert(index, new DbEntities());
                                Point yobj2 = hPoints[index];
                                hPoints.Insert(index, yobj2);
                                hIDs.Insert(index, hIDs[index]);
                            }
                            containerEntCounts[0] = index + 1;
                        } while (hPoints.Count < yCount);
                    }
                }
                // The grid points of the whole area give each run's sub-area: it spans from the
                // first point of the run's first row to the first point of its last row, and its
                // centre lies between the first row's first point and the last row's last point.
                List<PointArray> areaPoints = GetAreaPoints(area, xCount, yCount);
                index = 0;
                foreach (int y in containerEntCounts)
                {
                    ValleLia.Math.Rectangle _area = area;
                    Point _areaYMin = areaPoints[y][0];
                    Point _areaYMazx = areaPoints[index][0];
                    _area.Height = _areaYMazx.Distance(_areaYMin);
                    Point _areaYValue = areaPoints[y][areaPoints[y].Count - 1];

                    Point _areaCenter = (areaPoints[index][0] + _areaYValue) * 0.5;
                    _area.Center = _areaCenter;

                    areas.Add(_area);
                    // Each run adds its owner, the full column count and its own row count, in the
                    // same order as areas.
                    containerIDs.Add(hIDs[y]);
                    xCounts.Add(xCount);
                    yCounts.Add(y - index + 1);
                    // Only free runs, owner 0, get an ID map. Each map row lists, per width line,
                    // the ID of the part on that row whose projected position is near that line,
                    // or 0.
                    if (hIDs[y] == 0)
                    {
                        for (int yEnt = index; yEnt <= y; yEnt++)
                        {
                            List<uint> _entId = new List<uint>();
                            for (int x = 0; x < wPoints.Count; x++)
                            {
                                uint refID = 0;
                                foreach (DbEntity ent in hLineEnts[yEnt].Values)
                                {
                                    FacilityEntity facEnt = ent as FacilityEntity;
                                    if (facEnt != null)
                                    {
                                        Point pBasePoint = facEnt.BasePoint;
                                        Point pProjectY = yPlane2.Project(pBasePoint);
                                        Point pProject = plane2.Project(pProjectY);
                                        Point pt = wPoints[x];
                                        if (pt.IsNear(pProject))
                                        {
                                            refID = ent.ID;
                                            break;
                                        }
                                    }
                                }
                                _entId.Add(refID);
                            }
                            entIdMap.Add(_entId);
                        }
                        // Columns that are 0 in every map row are removed from all rows, so empty
                        // width lines do not leave holes.
                        if (entIdMap.Count > 0)
                        {
                            for (int col = 0; col < entIdMap[0].Count; col++)
                            {
                                uint refID = 0;
                                for (int row = 0; (row < entIdMap.Count) && (refID == 0); row++)
                                {
                                    List<uint> tmp = entIdMap[row];
                                    if ((tmp != null) && (col < tmp.Count) && (tmp[col] != 0))
                                    {
                                        refID = tmp[col];
                                    }
                                }
                                if (refID == 0)
                                {
                                    foreach (List<uint> tmp in entIdMap)
                                    {
                                        if ((tmp != null) && (col < tmp.Count))
                                        {
                                            tmp.RemoveAt(col);
                                        }
                                    }
                                    col--;
                                }
                            }
                            // Short rows are padded with zeros inserted before their last entry,
                            // so the first and last parts stay at the grid ends. A single-entry
                            // row is padded by appending.
                            if (entIdMap[0].Count < xCount)
                            {
                                foreach (List<uint> tmp in entIdMap)
                                {
                                    while (tmp.Count < xCount)
                                    {
                                        if (tmp.Count == 1)
                                        {
                                            tmp.Add(0u);
                                        }
                                        else
                                        {
                                            tmp.Insert(tmp.Count - 1, 0u);
                                        }
                                    }
                                }
                            }
                            // Long rows lose entries from the end until they fit, and each dropped
                            // part is queued once for deletion.
                            if (xCount < entIdMap[0].Count)
                            {
                                foreach (List<uint> tmp in entIdMap)
                                {
                                    if (xCount < tmp.Count)
                                    {
                                        while (tmp.Count > 1)
                                        {
                                            DbEntity deleteEnt = FindEntity(tmp[tmp.Count - 1]);
                                            if ((deleteEnt != null) &&
                                                (!deleteEntities.Contains(tmp[tmp.Count - 1])))
                                            {
                                                deleteEntities.Add(deleteEnt);
                                            }
                                            tmp.RemoveAt(tmp.Count - 1);
                                            if (xCount >= tmp.Count)
                                            {
                                                break;
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                    // The next run starts on the line after this run's end.
                    index = y + 1;
                }
            }
            else
            {
                // 列単位で配置する
                xCountMax = 0;
                // Column mode repeats the row-mode steps with width lines, wIDs and xCount in
                // place of height lines, hIDs and yCount.
                for (int i = 0; i < wPoints.Count; i++)
                {
                    if (wIDs[i] != 0)
                    {
                        xCountMax++;
                        foreach (DbEntity ent in wLineEnts[i].Values)
                        {
                            FacilityEntity facEnt = ent as FacilityEntity;
                            if (facEnt != null)
                            {
                                if ((facEnt.ContainerID == 0u) || (dic.ContainsKey(facEnt.ContainerID) == false))
                                {
                                    deleteEntities.Add(ent);
                                }
                            }
                        }
                    }
                }

                // When container columns and free columns are mixed, free columns are removed from
                // the start while too many remain.
                if (xCountMax != 0)
                {
                    if (xCountMax < wPoints.Count)
                    {
                        for (index = 0; (index < wPoints.Count) && (wPoints.Count > xCount); index++)
                        {
                            if (wIDs[index] == 0)
                            {
                                deleteEntities.Add(wLineEnts[index]);
                                wLineEnts.RemoveAt(index);
                                wPoints.RemoveAt(index);
                                wIDs.RemoveAt(index);
                                index--;
                            }
                        }
                    }
                }
                else if (1 < wPoints.Count)
                {
                    // With no container columns, the second-to-last column is dropped until the
                    // count fits, keeping the first and last.
                    while (wPoints.Count > xCount)
                    {
                        index = wPoints.Count - 2;
                        deleteEntities.Add(wLineEnts[index]);
                        wLineEnts.RemoveAt(index);
                        wPoints.RemoveAt(index);
                        wIDs.RemoveAt(index);
                        if (wPoints.Count <= 1)
                        {
                            break;
                        }
                    }
                }

                // Runs of consecutive columns with the same owner are recorded by their last
                // index; a later column with the same owner is merged into the run.
                for (int i = 0; i < wPoints.Count; i++)
                {
                    if ((i + 1) >= wPoints.Count)
                    {
                        containerEntCounts.Add(i);
                        break;
                    }
                    index = i + 1;
                    while ((index < wPoints.Count) && (wIDs[i] == wIDs[index]))
                    {
                        index++;
                    }
                    if (index < wPoints.Count)
                    {
                        i = index - 1;
                        containerEntCounts.Add(i);
                        for (index = index + 1; index < wPoints.Count; index++)
                        {
                            if (wIDs[i] == wIDs[index])
                            {
                                if (wIDs[i] == 0u)
                                {
                                    deleteEntities.Add(wLineEnts[index]);
                                }
                                wLineEnts.RemoveAt(index);
                                wPoints.RemoveAt(index);
                                wIDs.RemoveAt(index);
                                index--;
                            }
                        }
                    }
                }

                // Too many columns: one is removed from the end of each run per pass, and run ends
                // shift and drop out as in row mode.
                if (wPoints.Count > xCount)
                {
                    do
                    {
                        index = 0;
                        for (int containerIndex = 0; containerIndex < containerEntCounts.Count; containerIndex++)
                        {
                            if (wPoints.Count > xCount)
                            {
                                int lineIndex = containerEntCounts[containerIndex];
                                if (lineIndex >= index)
                                {
                                    wLineEnts.RemoveAt(lineIndex);
                                    wPoints.RemoveAt(lineIndex);
                                    wIDs.RemoveAt(lineIndex);
                                    for (int k = containerIndex; k < containerEntCounts.Count; k++)
                                    {
                                        containerEntCounts[k]--;
                                    }
                                }
                                index = containerEntCounts[containerIndex] + 1;
                            }
                        }
                        for (int j = 0; j < containerEntCounts.Count; j++)
                        {
                            if (containerEntCounts[j] < 0)
                            {
                                containerEntCounts.RemoveAt(j);
                                j--;
                            }
                        }
                    } while ((wPoints.Count > xCount) && (index != 0));
                }
                // Too few columns: each container-owned run's last column is duplicated, and a
                // single run keeps growing until xCount is reached.
                if (wPoints.Count < xCount)
                {
                    do
                    {
                        index = 0;
                        for (int containerIndex = 0; containerIndex < containerEntCounts.Count; containerIndex++)
                        {
                            if (wPoints.Count < xCount)
                            {
                                int lineIndex = containerEntCounts[containerIndex];
                                if (wIDs[lineIndex] != 0)
                                {
                                    wLineEnts.Insert(lineIndex, new DbEntities());
                                    Point yobj2 = wPoints[lineIndex];
                                    wPoints.Insert(lineIndex, yobj2);
                                    wIDs.Insert(lineIndex, wIDs[lineIndex]);
                                    for (int m = containerIndex; m < containerEntCounts.Count; m++)
                                    {
                                        containerEntCounts[m]++;
                                    }
                                    index = containerEntCounts[containerIndex] + 1;
                                }
                            }
                        }
                    } while ((wPoints.Count < xCount) && (index != 0));
                    if ((containerEntCounts.Count == 1) && (wPoints.Count < xCount))
                    {
                        do
                        {
                            index = containerEntCounts[0];
                            if (index == 0)
                            {
                                wLineEnts.Add(new DbEntities());
                                Point yobj2 = wPoints[0];
                                wPoints.Add(yobj2);
                                wIDs.Add(wIDs[0]);
                            }
                            else
                            {
                                wLineEnts.Insert(index, new DbEntities());
                                Point yobj = wPoints[index];
                                wPoints.Insert(index, yobj);
                                wIDs.Insert(index, wIDs[index]);
                            }
                            containerEntCounts[0] = index + 1;
                        } while (wPoints.Count < xCount);
                    }
                }
                // Runs are walked left to right. Each gets a sub-area from its first to its last
                // column on the first grid row, centred between the first row's first point and
                // the last row's last point.
                List<PointArray> areaPoints = GetAreaPoints(area, xCount, yCount);
                index = 0;
                int entCountIndex = 0;
                // Without any run nothing is added to the output lists, and Realignment then
                // places no group from them.
                if (0 < containerEntCounts.Count)
                {
                    while (areaPoints[0].Count > index)
                    {
                        int x = containerEntCounts[entCountIndex];
                        ValleLia.Math.Rectangle _area = area;
                        Point _areaXMin = areaPoints[0][x];
                        Point _areaXMax = areaPoints[0][index];
                        _area.Width = _areaXMax.Distance(_areaXMin);
                        Point _areaXValue = areaPoints[areaPoints.Count - 1][x];

                        Point _areaCenter = (areaPoints[0][index] + _areaXValue) * 0.5;
                        _area.Center = _areaCenter;

                        areas.Add(_area);
                        containerIDs.Add(wIDs[x]);
                        xCounts.Add(x - index + 1);
                        yCounts.Add(yCount);
                        // Free column runs fill the ID map column by column: map row y gets, for
                        // each column in the run, the part on that column nearest height line y,
                        // or 0.
                        if (wIDs[x] == 0)
                        {
                            for (int xEnt = index; xEnt <= x; xEnt++)
                            {
                                for (int y = 0; y < hPoints.Count; y++)
                                {
                                    uint refID = 0;
                                    foreach (DbEntity ent in wLineEnts[xEnt].Values)
                                    {
                                        FacilityEntity facEnt = ent as FacilityEntity;
                                        if (facEnt != null)
                                        {
                                            Point pBasePoint = facEnt.BasePoint;
                                            Point pProjectX = xPlane2.Project(pBasePoint);
                                            Point pProject = plane2.Project(pProjectX);
                                            Point pt = hPoints[y];
                                            if (pt.IsNear(pProject))
                                            {
                                                refID = ent.ID;
                                                break;
                                            }
                                        }
                                    }
                                    if (y < entIdMap.Count)
                                    {
                                        entIdMap[y].Add(refID);
                                    }
                                    else
                                    {
                                        List<uint> tmp = new List<uint>();
                                        tmp.Add(refID);
                                        entIdMap.Add(tmp);
                                    }
                                }
                            }
                            // Map rows that are 0 throughout are removed.
                            if (entIdMap.Count > 0)
                            {
                                for (int row = 0; row < entIdMap.Count; row++)
                                {
                                    List<uint> tmp = entIdMap[row];
                                    uint refID = 0;
                                    if (tmp != null)
                                    {
                                        for (int i = 0; (i < tmp.Count) && (refID == 0); i++)
                                        {
                                            if (tmp[i] != 0)
                                            {
                                                refID = tmp[i];
                                            }
                                        }
                                    }
                                    if (refID == 0)
                                    {
                                        entIdMap.RemoveAt(row);
                                        row--;
                                    }
                                }
                                // Short maps get all-zero rows inserted before their last row, so
                                // the first and last rows keep their parts.
                                while (entIdMap.Count < yCount)
                                {
                                    List<uint> tmp = new List<uint>();
                                    for (int i = 0; i < entIdMap[0].Count; i++)
                                    {
                                        tmp.Add(0u);
                                    }
                                    if (entIdMap.Count == 1)
                                    {
                                        entIdMap.Add(tmp);
                                    }
                                    else
                                    {
                                        entIdMap.Insert(entIdMap.Count - 1, tmp);
                                    }
                                }
                                // Long maps lose their second-to-last row until they fit, and
                                // every part in a removed row is queued once for deletion.
                                if (yCount < entIdMap.Count)
                                {
                                    while (entIdMap.Count > 1)
                                    {
                                        List<uint> tmp = entIdMap[entIdMap.Count - 2];
                                        for (int i = 0; i < tmp.Count; i++)
                                        {
                                            DbEntity deleteEnt = FindEntity(tmp[i]);
                                            if ((deleteEnt != null) && (!deleteEntities.Contains(tmp[i])))
                                            {
                                                deleteEntities.Add(deleteEnt);
                                            }
                                        }
                                        entIdMap.RemoveAt(entIdMap.Count - 2);
                                        if (yCount >= entIdMap.Count)
                                        {
                                            break;
                                        }
                                    }
                                }
                            }
                        }
                        // The loop stops after the last run, even if grid columns remain.
                        index = x + 1;
                        entCountIndex++;
                        if (entCountIndex >= containerEntCounts.Count)
                        {
                            break;
                        }
                    }
                }
            }
            GC.KeepAlive(this);
            return true;
        }

        /// <summary>
        /// 配置領域に合わせて、機器類の配置座標配列を作成する
        /// </summary>
        /// <param name="area">配置領域</param>
        /// <param name="widthCount">幅配置数</param>
        /// <param name="heightCount">高さ配置数</param>
        /// <returns>配置座標配列</returns>
        private List<PointArray> GetAreaPoints(ValleLia.Math.Rectangle area, int widthCount, int heightCount)
        {
            Point point;
            double height;

            // Returns one point array per row; each row holds widthCount points along area.Vector,
            // and rows step along area.YVector from the corner returned by get_Edge(2). Zero
            // counts give an empty list or empty rows.
            List<PointArray> pntss = new List<PointArray>();
            double width = 0;
            // A single column sits at half the width so it is centred; otherwise the first point
            // is at the corner and the pitch is width/(count-1). For example, width 40 with 3
            // columns gives offsets 0, 20 and 40; with 1 column, 20.
            if (widthCount == 1)
            {
                width = area.Width * 0.5;
            }
            double height2 = 0;
            if (heightCount == 1)
            {
                height2 = area.Height * 0.5;
            }
            Point start = area.get_Edge(2);
            for (int i = 0; i < heightCount; i++)
            {
                // The row offset is added before the pitch is set, so row 0 stays at the corner,
                // or at half the height when there is one row.
                Point heightVector = area.YVector * height2;
                start += heightVector;
                if ((i == 0) && (heightCount > 1))
                {
                    height2 = area.Height / (heightCount - 1);
                }
                point = start;
                height = width;
                PointArray lineBasePoints = new PointArray();
                for (int index = 0; index < widthCount; index++)
                {
                    // The same order is used along a row: the offset is applied first, then the
                    // pitch is switched on after the first point.
                    Point tmp = area.Vector * height;
                    point += tmp;
                    if ((index == 0) && (widthCount > 1))
                    {
                        height = area.Width / (widthCount - 1);
                    }
                    lineBasePoints.Add(point);
                }
                pntss.Add(lineBasePoints);
            }
            GC.KeepAlive(this);
            return pntss;
        }

        /// <summary>
        /// 配置領域に機器類の部品の第１階層及び第２階層の垂直でのサイズチェックをし、
        /// 有効な部品系囲いがあれば配置方向をその方向に設定する
        /// </summary>
        /// <param name="area">配置領域</param>
        private void SetContainerArea(ref ValleLia.Math.Rectangle area)
        {
            // The first selected container that has no first-level nodes and passes the
            // second-level check gives its direction to the area's width axis; later containers
            // are not looked at.
            Dictionary<uint, DbEntities> dbEntities = Container.GetContainerEntities(GetEntities(selectEntity.GetEntities()));
            foreach (uint id in dbEntities.Keys)
            {
                Container container = FindEntity(id) as Container;
                if (container != null)
                {
                    List<ContainerNode> nodes = container.GetNodesRealignmentPartsFirstLevel(dbEntities[id]);
                    if ((nodes == null) || (nodes.Count <= 0))
                    {
                        Point zNewVector = new Point();
                        // A null node list is passed because only the direction is wanted here;
                        // Realignment repeats the check later with a list.
                        if (container.IsRealignmentPartsValidSecondLevel(dbEntities[id], area, null, ref zNewVector))
                        {
                            area.Vector = zNewVector;
                            break;
                        }
                    }
                }
            }
            GC.KeepAlive(this);
        }

        /// <summary>
        /// 除外配置する機器類に関する機器が配置される場合は削除配置し、関連エンティティ情報を更新する。
        /// </summary>
        /// <param name="entities">配置された機器類</param>
        /// <param name="delEnts">除外配線される機器類</param>
        private void DeleteElectricWire(DbEntities entities, DbEntities delEnts)
        {
            // linkedElecDicOuter collects wires that end up in delEnts and so are deleted with the
            // rejected parts; a wire once in it is ignored by later searches.
            DbEntities linkedElecDicOuter = new DbEntities();
            bool isBreak = false;
            // The pass over delEnts repeats while a reconnection led through another part that is
            // itself being removed (isBreak), so the chain is followed further.
            do
            {
                isBreak = false;
                foreach (DbEntity delEnt in delEnts.Values)
                {
                    // For each part being removed, its wires are taken minus those already
                    // handled.
                    DbEntities linkedElecDic1 = this.GetLinkedElectricWires(delEnt);
                    if ((linkedElecDic1 != null) && (linkedElecDic1.Count > 0))
                    {
                        foreach (uint exID in linkedElecDicOuter.Keys)
                        {
                            linkedElecDic1.Remove(exID);
                        }
                        DbEntity entity = null;
                        // moveElecEnt is a wire from this part to a kept part (entity). If one
                        // exists, the part's other wires are examined against it.
                        ElectricWire moveElecEnt = this.GetElectricWire(delEnt, linkedElecDic1, entities, ref entity);
                        if (moveElecEnt != null)
                        {
                            if (entity != null)
                            {
                                linkedElecDic1.Remove(moveElecEnt.ID);

                                // Each step looks for another wire from the removed part, first to
                                // a kept part and then to another removed part. continue jumps to
                                // the while check, so the loop goes on while wires are left.
                                do
                                {
                                    DbEntity otherEnt = null;
                                    ElectricWire otherElecEnt = this.GetElectricWire(delEnt, linkedElecDic1, entities, ref otherEnt);
                                    if (otherElecEnt == null)
                                    {
                                        // 除外配置する機器類を通過する別の配管を検索します。
                                        otherElecEnt = this.GetElectricWire(delEnt, linkedElecDic1, delEnts, ref otherEnt);
                                    }
                                    if ((otherElecEnt != null) && (otherEnt != null))
                                    {
                                        if (moveElecEnt != null)
                                        {
                                            Point measureVector = moveElecEnt.Normal;
                                            // When the other part lies on the line through the
                                            // kept part and the removed part, the kept wire is
                                            // reconnected to the other part. The other wire is
                                            // queued for deletion, and isBreak is set if the other
                                            // part is also being removed.
                                            if (IsOnLineEntity(measureVector, entity, delEnt, otherEnt))
                                            {
                                                //新旧を判断する。
                                                isBreak = delEnts.Contains(otherEnt.ID);

                                                ElectricWireLinkedChange(
                                                    moveElecEnt, otherEnt as FacilityEntity, delEnts);
                                                moveElecEnt = null;

                                                linkedElecDicOuter.Add(otherElecEnt);
                                            }
                                        }
                                        // The wire just examined is taken out of the candidate
                                        // list whether it was used or not.
                                        linkedElecDic1.Remove(otherElecEnt.ID);

                                        continue;
                                    }
                                    // When no further wire pairs up, every wire left is
                                    // reconnected from the removed part to the kept part.
                                    foreach (ElectricWire elecEnt in linkedElecDic1.Values)
                                    {
                                        ElectricWireLinkedChange(elecEnt, entity as FacilityEntity, delEnts);
                                    }
                                    linkedElecDic1.Clear();
                                } while (linkedElecDic1.Count > 0);
                            }
                            // A wire to a kept part that was not reconnected is queued for
                            // deletion.
                            if (moveElecEnt != null)
                            {
                                linkedElecDicOuter.Add(moveElecEnt);
                            }
                        }
                    }
                }
            } while (isBreak);
            // Finally, any wire whose two ends are both on removed parts is queued as well.
            foreach (DbEntity delEnt in delEnts.Values)
            {
                DbEntities relatedElecs = GetLinkedElectricWires(delEnt);
                if ((relatedElecs != null) && (relatedElecs.Count > 0))
                {
                    foreach (DbEntity elecEnt in relatedElecs.Values)
                    {
                        if (!linkedElecDicOuter.Contains(elecEnt.ID) &&
                            IsLinkageEntity(elecEnt, delEnts))
                        {
                            linkedElecDicOuter.Add(elecEnt);
                        }
                    }
                }
            }
            // The queued wires are appended to delEnts, so the caller's deletion list now includes
            // them.
            delEnts.Add(linkedElecDicOuter);
            GC.KeepAlive(this);
        }

        /// <summary>
        /// 機器類の移動に合わせて接続されている機器類も移動し、
        /// 関連エンティティ、移動拒否をした関連機器情報も更新する。
        /// </summary>
        /// <param name="moveVector">移動方向</param>
        /// <param name="entIDs">変更予定エンティティID情報</param>
        /// <returns>処理されたエンティティID情報</returns>
        private DbEntities MoveElectricWire(Point moveVector, List<uint> entIDs)
        {
            // Moves the wires that run between parts in entIDs. It returns every wire linked to
            // those parts, moved or not, so the caller can adjust all their end points later.
            if ((entIDs == null) || (entIDs.Count == 0))
            {
                GC.KeepAlive(this);
                return new DbEntities();
            }

            // リンクエンティティを取得する
            DbEntities movedEntities = new DbEntities();
            // An ID of 0 or of a missing entity finds nothing, and GetLinkedElectricWires returns
            // an empty set for it.
            for (int i = 0; i < entIDs.Count; i++)
            {
                DbEntity ent = this.FindEntity(entIDs[i]);
                movedEntities.Add(GetLinkedElectricWires(ent));
            }

            MoveArg arg = new MoveArg();
            arg.MoveVector = moveVector;
            // Only a wire with both ends on parts in entIDs is moved; a wire leaving the group
            // stays put and is only stretched later by AdjustmentPointElectricWire.
            foreach (DbEntity de in movedEntities.Values)
            {
                ElectricWire elecEnt = de as ElectricWire;
                if (elecEnt != null)
                {
                    LinkageItem startLink = elecEnt.GetConnectLinkageItem(true);
                    LinkageItem endLink = elecEnt.GetConnectLinkageItem(false);
                    if ((startLink != null) && (entIDs.IndexOf(startLink.ID) >= 0) &&
                        (endLink != null) && (entIDs.IndexOf(endLink.ID) >= 0))
                    {
                        elecEnt.Move(arg);
                    }
                }
            }
            GC.KeepAlive(this);
            return movedEntities;
        }

        /// <summary>
        /// 機器類の移動に合わせて接続ポイントを移動させる
        /// </summary>
        /// <param name="electricWires">機器類</param>
        private void AdjustmentPointElectricWire(DbEntities electricWires)
        {
            // Calls AdjustmentPointByLinkedEntity(false) on each wire so its end points follow the
            // parts they are linked to; entities that are not wires are skipped.
            foreach (DbEntity entity in electricWires.Values)
            {
                ElectricWire ele = entity as ElectricWire;
                if (ele != null)
                {
                    ele.AdjustmentPointByLinkedEntity(false);
                }
            }
            GC.KeepAlive(this);
        }

        /// <summary>
        /// 機器類の移動に合わせて、参照している配線の移動をし、
        /// 関連エンティティ情報も更新する
        /// </summary>
        /// <param name="entIdMap">エンティティID配列マップ</param>
        /// <param name="xMoveVector">水平の移動ベクトル</param>
        /// <param name="yMoveVector">垂直の移動ベクトル</param>
        /// <param name="movEnts">移動エンティティ情報(旧）</param>
        /// <param name="newEnts">移動エンティティ情報(新）</param>
        private void AddElectricWire(List<List<uint>> entIdMap, Point xMoveVector, Point yMoveVector,
            DbEntities movEnts, DbEntities newEnts)
        {
            // Runs two passes: first over rows with xMoveVector as the in-row step, then over the
            // transposed map with the vectors swapped, so columns get the same treatment.
            for (uint tmpCount = 2; tmpCount > 0; tmpCount--)
            {
                // 行列を入れ替えた参照配置ID情報を作成する
                List<List<uint>> newRefIDs = new List<List<uint>>();
                // While the map is walked, newRefIDs is built as its transpose for the second
                // pass.
                for (int Yidx = 0; Yidx < entIdMap.Count; Yidx++)
                {
                    List<uint> rowEntMap = entIdMap[Yidx];
                    for (int Xidx = 0; Xidx < rowEntMap.Count; Xidx++)
                    {
                        if (Xidx < newRefIDs.Count)
                        {
                            newRefIDs[Xidx].Add(rowEntMap[Xidx]);
                        }
                        else
                        {
                            List<uint> tmp = new List<uint>();
                            tmp.Add(rowEntMap[Xidx]);
                            newRefIDs.Add(tmp);
                        }
                        // Wiring is added only for cells whose ID is a newly created part.
                        if (newEnts.Contains(rowEntMap[Xidx]))
                        {
                            uint _entID;
                            DbEntity ent = newEnts[rowEntMap[Xidx]];
                            // A new part in the first column copies the wires that run between two
                            // parts of the previous row; each copy moves by yMoveVector and is
                            // linked to the parts in the same columns of the current row.
                            if (Xidx == 0)
                            {
                                if (Yidx - 1 >= 0)
                                {
                                    DbEntities lnk = new DbEntities();
                                    List<uint> lnkIds = entIdMap[Yidx - 1];
                                    for (int IDs = 0; IDs < lnkIds.Count; IDs++)
                                    {
                                        DbEntity tmpEnt = movEnts[lnkIds[IDs]];
                                        if (tmpEnt == null)
                                        {
                                            tmpEnt = newEnts[lnkIds[IDs]];
                                        }
                                        lnk.Add(GetLinkedElectricWires(tmpEnt));
                                    }
                                    if ((lnk != null) && (lnk.Count > 0))
                                    {
                                        MoveArg arg = new MoveArg();
                                        arg.MoveVector = yMoveVector;
                                        foreach (DbEntity ent1 in lnk.Values)
                                        {
                                            ElectricWire baseEnt1 = ent1 as ElectricWire;
                                            if (baseEnt1 != null)
                                            {
                                                LinkageItem startLink = baseEnt1.GetConnectLinkageItem(true);
                                                LinkageItem endLink = baseEnt1.GetConnectLinkageItem(false);
                                                // Both ends must be found among the previous row's
                                                // IDs; the new ends are the current-row parts at
                                                // those same column positions.
                                                if ((startLink != null) && (endLink != null))
                                                {
                                                    DbEntity startEnt = null;
                                                    DbEntity endEnt = null;
                                                    for (int IDs = 0; IDs < lnkIds.Count; IDs++)
                                                    {
                                                        _entID = startLink.ID;
                                                        if (lnkIds[IDs] == _entID)
                                                        {
                                                            startEnt = this.FindEntity(rowEntMap[IDs]);
                                                            continue;
                                                        }
                                                        _entID = endLink.ID;
                                                        if (lnkIds[IDs] == _entID)
                                                        {
                                                            endEnt = this.FindEntity(rowEntMap[IDs]);
                                                        }
                                                    }
                                                    if ((startEnt != null) && (endEnt != null))
                                                    {
                                                        ElectricWire ele = this.CreateEntity(baseEnt1)
                                                            as ElectricWire;
                                                        ele.Move(arg);
                                                        ele.AddSymbolLinkageItemNoRevision(true, startEnt,
                                                            startLink.Parameter1);
                                                        ele.AddSymbolLinkageItemNoRevision(false, endEnt,
                                                            endLink.Parameter1);
                                                        ele.AdjustmentPointByLinkedEntity(false);
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                            else
                            {
                                // A new part further along the row looks at its left neighbour,
                                // taken from the moved parts first and the new parts second, for a
                                // wire that skips over to a part not adjacent in the row.
                                DbEntity movedEnt = movEnts[rowEntMap[Xidx - 1]];
                                if (movedEnt == null)
                                {
                                    movedEnt = newEnts[rowEntMap[Xidx - 1]];
                                }
                                int indexes;
                                // The index version of GetElectricWire returns such a wire and the
                                // row position of its far part; a wire to an adjacent cell does
                                // not count.
                                ElectricWire ele2 = this.GetElectricWire(movedEnt, rowEntMap, out indexes);
                                if ((ele2 != null) && (indexes >= 0) && (indexes < rowEntMap.Count))
                                {
                                    DbEntity prevEnt = movEnts[rowEntMap[indexes]];
                                    if (prevEnt == null)
                                    {
                                        prevEnt = newEnts[rowEntMap[indexes]];
                                    }
                                    // The wire's end is moved from the far part onto the new part.
                                    // A copy shifted by xMoveVector then links the new part to the
                                    // far part, or to the left neighbour when the wire started at
                                    // the far part.
                                    FacilityEntity linkPrevEnt1 = ent as FacilityEntity;
                                    FacilityEntity Ent = movedEnt as FacilityEntity;
                                    FacilityEntity linkPrevEnt2 = prevEnt as FacilityEntity;
                                    if (((linkPrevEnt1 != null) && (Ent != null)) && (linkPrevEnt2 != null))
                                    {
                                        LinkageItem startLink = ele2.GetConnectLinkageItem(true);
                                        LinkageItem endLink = ele2.GetConnectLinkageItem(false);
                                        if ((startLink != null) && (endLink != null))
                                        {
                                            if (startLink.ID == linkPrevEnt2.ID)
                                            {
                                                linkPrevEnt2 = Ent;
                                            }
                                            ele2.DeleteSymbolLinkageItem(false);
                                            ele2.AddSymbolLinkageItemNoRevision(false, linkPrevEnt1,
                                                endLink.Parameter1);
                                            ele2.AdjustmentPointByLinkedEntity(false);
                                            MoveArg arg = new MoveArg();
                                            arg.MoveVector = xMoveVector;
                                            ElectricWire ele1 = this.CreateEntity(ele2) as ElectricWire;
                                            ele1.Move(arg);
                                            ele1.AddSymbolLinkageItemNoRevision(true, linkPrevEnt1,
                                                startLink.Parameter1);
                                            ele1.AddSymbolLinkageItemNoRevision(false, linkPrevEnt2,
                                                endLink.Parameter1);
                                            ele1.AdjustmentPointByLinkedEntity(false);
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
                // The transposed map and swapped vectors feed the second pass.
                entIdMap = newRefIDs;
                Point swapVector = xMoveVector;
                xMoveVector = yMoveVector;
                yMoveVector = swapVector;
            }

            GC.KeepAlive(this);
        }

        /// <summary>
        /// 同一直線上に関連配管連結されている機器類が存在しているかチェックする
        /// </summary>
        /// <param name="normal">垂直ベクトル</param>
        /// <param name="sEnt">機器類の始点</param>
        /// <param name="eEnt">機器類の終点</param>
        /// <param name="checkEnt">チェック対象機器類</param>
        /// <param name="sw">配管の始点ID、終点ID、両者から外れている場合のID番号</param>
        /// <returns>同一直線上に関連配管連結されている機器類が存在しているか</returns>
        [return: MarshalAs(UnmanagedType.U1)]
        private bool IsOnLineEntity(Point normal, DbEntity sEnt, DbEntity eEnt, DbEntity checkEnt, out int sw)
        {
            // Tests whether checkEnt lies on the line through sEnt and eEnt, measured in the plane
            // through checkEnt with the given normal. sw reports where: 1 inside, 2 at the start,
            // 3 at the end, 4 before the start, 5 past the end.
            sw = 0;
            FacilityEntity facEntSP = sEnt as FacilityEntity;
            FacilityEntity facEntEP = eEnt as FacilityEntity;
            FacilityEntity facEntCHK = checkEnt as FacilityEntity;
            if ((facEntSP != null) && (facEntEP != null) && (facEntCHK != null))
            {
                // Only the start and end are projected onto checkEnt's plane, so height
                // differences along the normal do not matter.
                Plane plane = new ValleLia.Math.Plane();
                plane.Point = facEntCHK.BasePoint;
                plane.Normal = normal;
                Point start = plane.Project(facEntSP.BasePoint);
                Point end = plane.Project(facEntEP.BasePoint);
                Point project = Line.Project(start, end, facEntCHK.BasePoint);

                // Collinear means the base point projects onto itself on the line. For example,
                // start (0,0), end (10,0) and check (5,0) give sw 1, and check (-3,0) gives sw 4.
                if (project.IsNear(facEntCHK.BasePoint))
                {
                    if (Line.IsOnLine(start, end, facEntCHK.BasePoint))
                    {
                        sw = 1;
                        if (start.IsNear(facEntCHK.BasePoint))
                        {
                            sw = 2;
                        }
                        else if (end.IsNear(facEntCHK.BasePoint))
                        {
                            sw = 3;
                        }
                    }
                    else
                    {
                        // Off the segment, sw is 4 when the point is nearer the start and 5
                        // otherwise; both count as on the line.
                        if (start.Distance(facEntCHK.BasePoint) <
                        end.Distance(facEntCHK.BasePoint))
                        {
                            sw = 4;
                            GC.KeepAlive(this);
                            return true;
                        }
                        sw = 5;
                        GC.KeepAlive(this);
                        return true;
                    }
                    GC.KeepAlive(this);
                    return true;
                }
            }

            // Not collinear, or any argument not a FacilityEntity, gives false with sw 0.
            GC.KeepAlive(this);
            return false;
        }

        [return: MarshalAs(UnmanagedType.U1)]
        private bool IsOnLineEntity(Point normal, DbEntity sEnt, DbEntity eEnt, DbEntity checkEnt)
        {
            // Overload that discards sw.
            int dmy = 0;
            return IsOnLineEntity(normal, sEnt, eEnt, checkEnt, out dmy);
        }

        /// <summary>
        /// 配管連結情報を変更する
        /// </summary>
        /// <param name="electricWire">配管</param>
        /// <param name="AddEntity">新しい連結エンティティ</param>
        /// <param name="delEnts">除外する機器エンティティ情報</param>
        private void ElectricWireLinkedChange(ElectricWire electricWire,
            FacilityEntity AddEntity, DbEntities delEnts)
        {
            // Only ends linked to entities in delEnts change; each such link is removed, and it is
            // rebuilt on AddEntity only when AddEntity accepts that property name in the current
            // viewport.
            LinkageItem startItem = electricWire.GetConnectLinkageItem(true);
            LinkageItem endItem = electricWire.GetConnectLinkageItem(false);

            // When AddEntity is null or rejects the property, the end stays unlinked.
            if ((startItem != null) && (delEnts.Contains(startItem.ID)))
            {
                electricWire.DeleteSymbolLinkageItem(true);
                if (AddEntity != null)
                {
                    string propName = startItem.Parameter1;
                    if (AddEntity.IsElectricDesignSymbolLinkageKey(this.CurrentViewport, propName))
                    {
                        electricWire.AddSymbolLinkageItemNoRevision(
                                        true, AddEntity, startItem.Parameter1);
                    }
                }
            }

            if ((endItem != null) && (delEnts.Contains(endItem.ID)))
            {
                electricWire.DeleteSymbolLinkageItem(false);
                if (AddEntity != null)
                {
                    string propName = endItem.Parameter1;
                    if (AddEntity.IsElectricDesignSymbolLinkageKey(this.CurrentViewport, propName))
                    {
                        electricWire.AddSymbolLinkageItemNoRevision(
                                        false, AddEntity, endItem.Parameter1);
                    }
                }
            }
            GC.KeepAlive(this);
        }

        /// <summary>
        /// 貫通する配管の機器類を取得する
        /// </summary>
        private ElectricWire GetElectricWire(DbEntity targetEntity, List<uint> entIDs, out int entIDsIndex)
        {
            // Finds a wire from targetEntity to an entity in entIDs that is not its immediate
            // neighbour in the list, and reports that entity's index. For example, in [a,b,c,d]
            // with target b, wires to a or c are skipped and one to d gives 3.
            entIDsIndex = -1;
            if (targetEntity == null)
            {
                return null;
            }

            int idx;

            // When the target is not in the list, refIndex is -1, so only index 0 is treated as
            // adjacent.
            int refIndex = entIDs.IndexOf(targetEntity.ID);
            List<uint> ids = targetEntity.GetLinkedList();
            if ((ids != null) && (ids.Count > 0))
            {
                foreach (uint id in ids)
                {
                    ElectricWire elec = FindEntity(id) as ElectricWire;
                    if (elec != null)
                    {
                        List<LinkageItem> items = elec.GetLinkageItems();
                        if ((items != null) && (items.Count > 0))
                        {
                            foreach (LinkageItem item in items)
                            {
                                uint itemID = item.ID;
                                if (itemID != targetEntity.ID)
                                {
                                    idx = entIDs.IndexOf(itemID);
                                    if ((idx >= 0) && (idx < entIDs.Count) &&
                                        ((refIndex + 1) != idx) && ((refIndex - 1) != idx))
                                    {
                                        entIDsIndex = idx;
                                        GC.KeepAlive(this);
                                        return elec;
                                    }
                                }
                            }
                        }
                    }
                }
            }

            // Null means no such wire; entIDsIndex stays -1.
            return null;
        }

        /// <summary>
        /// 標的としている機器類に連結している配管で、
        /// 配管で連結されている部品で且つ、指定引数の部品の内外を通る配管を取得する
        /// </summary>
        /// <param name="targetEntity">標的としている機器類</param>
        /// <param name="electricWires">配管リスト</param>
        /// <param name="entities">部品リスト</param>
        /// <param name="otherEntity">指定引数の部品の新しいエンティティ情報</param>
        /// <returns>配管</returns>
        private ElectricWire GetElectricWire(DbEntity targetEntity, DbEntities electricWires, DbEntities entities, ref DbEntity otherEntity)
        {
            // Returns the first wire in electricWires with one end on targetEntity and the other
            // on an entity in entities, and gives that entity through otherEntity; null when none
            // matches.
            otherEntity = null;
            foreach (DbEntity val in electricWires.Values)
            {
                ElectricWire w = val as ElectricWire;

                if (w != null)
                {
                    LinkageItem sLink = w.GetConnectLinkageItem(true);
                    LinkageItem eLink = w.GetConnectLinkageItem(false);
                    if ((sLink != null) && (eLink != null))
                    {
                        // Either end of the wire may be the target, so both orientations are
                        // checked.
                        if ((targetEntity.ID == sLink.ID) && (entities.Contains(eLink.ID)))
                        {
                            otherEntity = entities[eLink.ID];
                            GC.KeepAlive(this);
                            return w;
                        }
                        else if ((targetEntity.ID == eLink.ID) && (entities.Contains(sLink.ID)))
                        {
                            otherEntity = entities[sLink.ID];
                            GC.KeepAlive(this);
                            return w;
                        }
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// 標的としている機器類に連結している配管一覧を取得する
        /// </summary>
        /// <param name="targetEntity">標的としている機器類</param>
        /// <returns>配管一覧</returns>
        private DbEntities GetLinkedElectricWires(DbEntity targetEntity)
        {
            List<uint> ids;
            // Returns the wires among the target's linked entities; a null target or an empty link
            // list gives an empty set.
            DbEntities moveEntities = new DbEntities();
            if (targetEntity == null)
            {
                return moveEntities;
            }

            ids = targetEntity.GetLinkedList();
            if ((ids != null) && (ids.Count > 0))
            {
                foreach (uint id in ids)
                {
                    DbEntity e = FindEntity(id);
                    // Only ElectricWire entities are kept; measures and other linked entities are
                    // skipped.
                    if (e is ElectricWire)
                    {
                        moveEntities.Add(e);
                    }
                }
            }
            GC.KeepAlive(this);
            return moveEntities;
        }

        /// <summary>
        /// 指定引数の配管が関連の機器で連結しているか確認する
        /// </summary>
        /// <param name="targetEntity">標的とする配管</param>
        /// <param name="linkageEntities">関連機器類のリスト</param>
        /// <returns>連結しているか</returns>
        [return: MarshalAs(UnmanagedType.U1)]
        private bool IsLinkageEntity(DbEntity targetEntity, DbEntities linkageEntities)
        {
            // True only for a wire whose two ends both link to entities in the given set.
            ElectricWire elec = targetEntity as ElectricWire;
            if (elec != null)
            {
                LinkageItem sLink = elec.GetConnectLinkageItem(true);
                LinkageItem eLink = elec.GetConnectLinkageItem(false);
                if ((sLink != null) && (eLink != null) &&
                    (linkageEntities.Contains(sLink.ID)) && (linkageEntities.Contains(eLink.ID)))
                {
                    GC.KeepAlive(this);
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// 寸法線を作成し、寸法線情報を作成する
        /// </summary>
        /// <param name="junctionEntities">機器類</param>
        /// <param name="measureLinks">寸法線情報</param>
        /// <returns>寸法線</returns>
        private DbEntities GetMeasureEntities(DbEntities junctionEntities, Dictionary<uint, MeasureLink> measureLinks)
        {
            // 部品につながっている寸法線を取り出す
            DbEntities measures = new DbEntities();
            // Collects every measure linked to the selected parts and adds a MeasureLink record
            // for each to the caller's dictionary. The records are taken before any part moves, so
            // they hold the old positions.
            foreach (DbEntity entity in junctionEntities.Values)
            {
                measures.Add(GetLinkedMeasures(entity));
            }

            // 寸法線情報
            Dictionary<uint, MeasureLink> measureLinks2 = GetMeasureLinks(measures, junctionEntities);
            // The caller's dictionary is filled in place, so Realignment and the measure helpers
            // share it.
            foreach (uint id in measureLinks2.Keys)
            {
                measureLinks.Add(id, measureLinks2[id]);
            }
            GC.KeepAlive(this);
            return measures;
        }

        /// <summary>
        /// 寸法線情報を作成
        /// </summary>
        /// <param name="measures">寸法線</param>
        /// <param name="junctionEntities">機器類</param>
        /// <returns>寸法線情報</returns>
        private Dictionary<uint, MeasureLink> GetMeasureLinks(DbEntities measures, DbEntities junctionEntities)
        {
            // Builds one MeasureLink per Measure: the drag-point IDs and property names of both
            // ends, and, when the linked part is in junctionEntities, that part's current base
            // point.
            Dictionary<uint, MeasureLink> linkInfo = new Dictionary<uint, MeasureLink>();

            FacilityEntity facEnt;
            foreach (DbEntity entity in measures.Values)
            {
                Measure m = entity as Measure;
                if (m != null)
                {
                    MeasureLink link = new MeasureLink();

                    // An end without a link keeps ID 0. Later code uses ID 0 to mean "no end".
                    LinkageItem drag0 = entity.GetLinkageItem("DragPoint0");
                    LinkageItem drag1 = entity.GetLinkageItem("DragPoint1");
                    if (drag0 != null)
                    {
                        link.DragPointID0 = drag0.ID;
                        link.Parameter0 = drag0.Parameter1;
                        if (junctionEntities.Contains(drag0.ID))
                        {
                            facEnt = junctionEntities[drag0.ID] as FacilityEntity;
                            if (facEnt != null)
                            {
                                link.BasePoint0 = facEnt.BasePoint;
                            }
                        }
                    }
                    if (drag1 != null)
                    {
                        link.DragPointID1 = drag1.ID;
                        link.Parameter1 = drag1.Parameter1;
                        if (junctionEntities.Contains(drag1.ID))
                        {

                            facEnt = junctionEntities[drag1.ID] as FacilityEntity;

                            if (facEnt != null)
                            {
                                link.BasePoint1 = facEnt.BasePoint;
                            }
                        }
                    }
                    // OutSideVector starts empty; GetAreaAndWHCount fills it only for measures on
                    // the outer lines of the block.
                    link.Vector = m.Vector;
                    link.Normal = m.Normal;
                    link.OutSideVector = Point.Empty;

                    linkInfo.Add(entity.ID, link);
                }

            }
            GC.KeepAlive(this);
            return linkInfo;
        }

        /// <summary>
        /// 向きの同じ寸法線が存在しているか確認する
        /// </summary>
        /// <param name="measureID">寸法線ID</param>
        /// <param name="measureVector">方向</param>
        /// <param name="targetEntity">部品</param>
        /// <returns>部品に向きの同じ寸法線が存在しているか</returns>
        [return: MarshalAs(UnmanagedType.U1)]
        private bool IsParallelLinkedMeasure(uint measureID, Point measureVector, DbEntity targetEntity)
        {
            // Tests whether targetEntity has another linked measure, not measureID, parallel to
            // measureVector; passing 0 as measureID skips no measure.
            if (targetEntity == null)
            {
                return false;
            }

            List<uint> ids = targetEntity.GetLinkedList();

            if ((ids != null) && (ids.Count > 0))
            {
                foreach (uint id in ids)
                {
                    Measure tmpMeasure;
                    if ((measureID != id) &&
                        ((tmpMeasure = FindEntity(id) as Measure) != null))
                    {
                        Point vector = tmpMeasure.Vector;
                        if (vector.IsParallel(measureVector))
                        {
                            GC.KeepAlive(this);
                            return true;
                        }
                    }
                }
            }
            GC.KeepAlive(this);
            return false;
        }

        /// <summary>
        /// 向きの同じ寸法線が存在しているか確認する
        /// </summary>
        /// <param name="measureEntity">寸法線情報</param>
        /// <param name="targetEntity">部品</param>
        /// <returns>部品に向きの同じ寸法線が存在しているか</returns>
        [return: MarshalAs(UnmanagedType.U1)]
        private bool IsParallelLinkedMeasure(Measure measureEntity, DbEntity targetEntity)
        {
            // Convenience form that excludes the given measure itself and tests against its own
            // direction.
            if (measureEntity == null)
            {
                return false;
            }

            Point measureVector = measureEntity.Vector;
            bool res = IsParallelLinkedMeasure(measureEntity.ID, measureVector, targetEntity);
            GC.KeepAlive(this);
            return res;
        }

        /// <summary>
        /// 部品に連結している寸法線を取得する
        /// </summary>
        /// <param name="targetEntity">部品</param>
        /// <returns>連結寸法線</returns>
        private DbEntities GetLinkedMeasures(DbEntity targetEntity)
        {
            // Returns the measures among the target's linked entities; empty for a null target.
            List<uint> ids;
            DbEntities moveEntities = new DbEntities();
            if (targetEntity == null)
            {
                return moveEntities;
            }

            ids = targetEntity.GetLinkedList();
            if ((ids != null) && (ids.Count > 0))
            {
                foreach (uint id in ids)
                {
                    DbEntity e = FindEntity(id);

                    if (e is Measure)
                    {
                        moveEntities.Add(e);
                    }
                }
            }
            GC.KeepAlive(this);
            return moveEntities;
        }

        /// <summary>
        /// 寸法線に連結している寸法線を取得する
        /// </summary>
        /// <param name="targetID">検索寸法線ID</param>
        /// <param name="measures">寸法線情報</param>
        /// <param name="measureLinks">寸法線リンク情報</param>
        /// <param name="noChack">連結先の存在チェックを行わないか</param>
        /// <returns>連結した寸法線</returns>
        private DbEntity GetConnectMeasure(uint targetID, DbEntities measures, Dictionary<uint, MeasureLink> measureLinks, [MarshalAs(UnmanagedType.U1)] bool noChack)
        {
            // Joins a measure that has lost one end with a measure that shares that end. The
            // target's link jumps to the other measure's far end, and the other measure's IDs are
            // zeroed so it is not matched again. noChack skips the checks on whether the ends
            // still exist.
            DbEntity connectEntity = null;
            if (!measureLinks.ContainsKey(targetID))
            {
                GC.KeepAlive(this);
                return connectEntity;
            }
            MeasureLink link = measureLinks[targetID];
            if ((link.DragPointID0 == 0) && (link.DragPointID1 == 0))
            {
                GC.KeepAlive(this);
                return connectEntity;
            }

            // link.DragPointID0 が存在し、link.DragPointID1 が存在しない場合、link.DragPointID1 と端点を共有する寸法線を捜す
            if ((FindEntity(link.DragPointID0) != null) || noChack)
            {
                // First case: start part present and end ID missing. The partner must share the
                // end ID and be parallel in both direction and normal.
                uint id;
                if (((id = link.DragPointID1) != 0) && ((FindEntity(id) == null) || noChack))
                {
                    foreach (uint key in measureLinks.Keys)
                    {
                        uint cnvID = key;
                        if ((cnvID != targetID) && (measures.Contains(cnvID)))
                        {
                            if (((link.DragPointID1 == measureLinks[cnvID].DragPointID0) ||
                                 (link.DragPointID1 == measureLinks[cnvID].DragPointID1)) &&
                                (link.Vector.IsParallel(measureLinks[cnvID].Vector)) &&
                                (link.Normal.IsParallel(measureLinks[cnvID].Normal)))
                            {
                                // For example, if the target links p1 and p2, p2 is gone, and the
                                // partner links p2 and p3, the target then links p1 and p3, and
                                // the partner is returned with its IDs cleared.
                                if (link.DragPointID1 == measureLinks[cnvID].DragPointID0)
                                {
                                    link.DragPointID1 = measureLinks[cnvID].DragPointID1;
                                }
                                else
                                {
                                    link.DragPointID1 = measureLinks[cnvID].DragPointID0;
                                }
                                measureLinks[cnvID].DragPointID0 = 0;
                                measureLinks[cnvID].DragPointID1 = 0;
                                connectEntity = measures[cnvID];

                                GC.KeepAlive(this);
                                return connectEntity;
                            }
                        }
                    }
                }
            }

            // link.DragPointID1 が存在し、link.DragPointID0 が存在しない場合、link.DragPointID0 と端点を共有する寸法線を捜す
            if ((FindEntity(link.DragPointID1) != null) || noChack)
            {
                // Second case: the end part exists and the start part is missing; here only the
                // direction has to be parallel.
                uint id;
                if (((id = link.DragPointID0) != 0) && ((FindEntity(id) == null) || noChack))
                {
                    foreach (uint key in measureLinks.Keys)
                    {
                        uint cnvID = key;
                        if ((cnvID != targetID) && (measures.Contains(cnvID)))
                        {
                            if (((link.DragPointID0 == measureLinks[cnvID].DragPointID0) ||
                                 (link.DragPointID0 == measureLinks[cnvID].DragPointID1)) &&
                                (link.Vector.IsParallel(measureLinks[cnvID].Vector)))
                            {
                                if (link.DragPointID0 == measureLinks[cnvID].DragPointID0)
                                {
                                    link.DragPointID0 = measureLinks[cnvID].DragPointID1;
                                }
                                else
                                {
                                    link.DragPointID0 = measureLinks[cnvID].DragPointID0;
                                }
                                measureLinks[cnvID].DragPointID0 = 0;
                                measureLinks[cnvID].DragPointID1 = 0;
                                connectEntity = measures[cnvID];
                                GC.KeepAlive(this);
                                return connectEntity;
                            }
                        }
                    }
                }
            }
            GC.KeepAlive(this);
            return connectEntity;
        }

        private DbEntity GetConnectMeasure(uint targetID, DbEntities measures, Dictionary<uint, MeasureLink> measureLinks)
        {
            // Default form used by DeleteMeasure, which checks whether the ends still exist.
            return GetConnectMeasure(targetID, measures, measureLinks, false);
        }

        /// <summary>
        /// 領域外を向いている寸法線の連結処理をする
        /// </summary>
        /// <param name="area">配置領域</param>
        /// <param name="measures">寸法線情報</param>
        /// <param name="measureLinks">寸法線リンク情報</param>
        private void ConnectOutSideMeasure(ValleLia.Math.Rectangle area,DbEntities measures, Dictionary<uint, MeasureLink> measureLinks)
        {
            // Handles the measures that face out of the block. Each one absorbs every measure it
            // can be chained with, keeping an outside vector if it lacked one, and is then
            // detached from its parts so SetOutSidMeasure can reattach it at the corners.
            DbEntities deleteEnts = new DbEntities();
            foreach (uint id in measureLinks.Keys)
            {
                MeasureLink link = measureLinks[id];
                // An empty outside vector has no positive component along either axis in either
                // sign, so only measures marked by GetAreaAndWHCount get past this check.
                if (!((link.OutSideVector.ComponentsOfVector(area.Vector) > 0) ||
                    (link.OutSideVector.ComponentsOfVector(-area.Vector) > 0) ||
                    (link.OutSideVector.ComponentsOfVector(area.YVector) > 0) ||
                    (link.OutSideVector.ComponentsOfVector(-area.YVector) > 0)))
                {
                    continue;
                }
                Measure targetMeasure = measures[id] as Measure;
                if (targetMeasure != null)
                {
                    DbEntity connectEntity;
                    // GetConnectMeasure runs with noChack true, so partners are chained whatever
                    // their parts' state; the loop stops when MeasureConnect refuses the pair or
                    // no partner is found.
                    do
                    {
                        connectEntity = GetConnectMeasure(targetMeasure.ID, measures, measureLinks, true);
                        if (this.MeasureConnect(targetMeasure, connectEntity as Measure))
                        {
                            if (measureLinks[targetMeasure.ID].OutSideVector.IsEmpty() &&
                                !measureLinks[connectEntity.ID].OutSideVector.IsEmpty())
                            {
                                measureLinks[targetMeasure.ID].OutSideVector =
                                    measureLinks[connectEntity.ID].OutSideVector;
                            }
                            deleteEnts.Add(connectEntity);
                            measureLinks[connectEntity.ID].DragPointID0 = 0;
                            measureLinks[connectEntity.ID].DragPointID1 = 0;
                        }
                        else
                        {
                            connectEntity = null;
                        }
                    } while (connectEntity != null);
                    // Both drag links are removed, and the record's IDs are zeroed, so
                    // DeleteMeasure, MoveMeasure and AddMeasure ignore this measure until
                    // SetOutSidMeasure handles it.
                    targetMeasure.DeleteLinkageItem("DragPoint0");
                    targetMeasure.DeleteLinkageItem("DragPoint1");
                    link.DragPointID0 = 0;
                    link.DragPointID1 = 0;
                }
            }

            // Absorbed measures are removed from both collections before being deleted, so no
            // later helper looks them up.
            foreach (DbEntity delEnt in deleteEnts.Values)
            {
                measureLinks.Remove(delEnt.ID);
                measures.Remove(delEnt.ID);
            }
            DeleteEntities(deleteEnts);
        }

        /// <summary>
        /// 領域外を向いている寸法線を領域角点移動先にセットする
        /// </summary>
        /// <param name="area">配置領域</param>
        /// <param name="measures">寸法線情報</param>
        /// <param name="measureLinks">寸法線リンク情報</param>
        /// <param name="addEntities">配置された機器類</param>
        private void SetOutSidMeasure(ValleLia.Math.Rectangle area, DbEntities measures, Dictionary<uint, MeasureLink> measureLinks, DbEntities addEntities)
        {
            // For each of the four corners from get_Edge, the placed part whose projection onto
            // the area is nearest is found. A slot with ID 0 is filled unconditionally, so the
            // first part seeds every corner.
            uint[] measureIDXY = new uint[4] { 0, 0, 0, 0 };
            double[] OutPointLength = new double[4] { -1, -1, -1, -1 };
            foreach (DbEntity addEnt in addEntities.Values)
            {
                FacilityEntity addFac = addEnt as FacilityEntity;
                if (addFac != null)
                {
                    Point projP = area.Project(addFac.BasePoint);
                    for (int j = 0; j < 4; j++)
                    {
                        Point areaPoint = area.get_Edge(j);
                        double len = OutPointLength[j];
                        if (areaPoint.Distance(projP) < len ||
                            measureIDXY[j] == 0)
                        {
                            areaPoint = area.get_Edge(j);
                            OutPointLength[j] = areaPoint.Distance(projP);
                            measureIDXY[j] = addFac.ID;
                        }
                    }
                }
            }

            // Outward measures are sorted to the four sides by their direction: -YVector,
            // +YVector, -Vector and +Vector. If several face the same side, the last one wins.
            uint maxXID = 0;
            uint minXID = 0;
            uint maxYID = 0;
            uint minYID = 0;
            foreach (uint id in measureLinks.Keys)
            {
                MeasureLink link = measureLinks[id];
                if (!link.OutSideVector.IsEmpty())
                {
                    Point outVector1 = -area.YVector;
                    if (link.OutSideVector.ComponentsOfVector(outVector1) > 0)
                    {
                        minXID = id;
                        continue;
                    }
                    Point outVector2 = area.YVector;
                    if (link.OutSideVector.ComponentsOfVector(outVector2) > 0)
                    {
                        maxXID = id;
                        continue;
                    }
                    Point outVector3 = -area.Vector;
                    if (link.OutSideVector.ComponentsOfVector(outVector3) > 0)
                    {
                        maxYID = id;
                        continue;
                    }
                    if (link.OutSideVector.ComponentsOfVector(area.Vector) > 0)
                    {
                        minYID = id;
                        continue;
                    }
                }
            }

            // Each side i joins corner parts i and i+1, wrapping 3 back to 0, and uses the side's
            // direction and outward normal.
            for (int i = 0; i < 4; i++)
            {
                DbEntity sEnt = null;
                DbEntity eEnt = null;
                Point vector = new Point(0, 0, 0);
                Point yVector = new Point(0, 0, 0);
                uint outID = 0;
                if (i == 0)
                {
                    outID = maxXID;
                    sEnt = addEntities[measureIDXY[0]];
                    eEnt = addEntities[measureIDXY[1]];
                    vector = area.Vector;
                    yVector = area.YVector;
                }
                else if (i == 1)
                {
                    outID = maxYID;
                    sEnt = addEntities[measureIDXY[1]];
                    eEnt = addEntities[measureIDXY[2]];
                    vector = area.YVector;
                    yVector = -area.Vector;
                }
                else if (i == 2)
                {
                    outID = minXID;
                    sEnt = addEntities[measureIDXY[2]];
                    eEnt = addEntities[measureIDXY[3]];
                    vector = area.Vector;
                    yVector = -area.YVector;
                }
                else if (i == 3)
                {
                    outID = minYID;
                    sEnt = addEntities[measureIDXY[3]];
                    eEnt = addEntities[measureIDXY[0]];
                    vector = area.YVector;
                    yVector = area.Vector;
                }

                if ((outID != 0) && (measures[outID] != null))
                {
                    DbEntity targetEntity = measures[outID];
                    DbEntities copyDic = new DbEntities();
                    copyDic.Add(targetEntity);
                    // The side measure and any measure whose two drag links point into it are
                    // handled as one group.
                    this.AddRelatedMeasure(copyDic);
                    string propValue = null;
                    MeasureLink link = measureLinks[outID];
                    // The measure is reattached only when both corner parts have the recorded
                    // properties, are different parts, and the start part has no parallel measure
                    // yet; otherwise the whole group is deleted.
                    if (sEnt.GetParameter(link.Parameter0, ref propValue) &&
                        eEnt.GetParameter(link.Parameter1, ref propValue) &&
                        (link != null) && (sEnt != null) && (eEnt != null) && (sEnt.ID != eEnt.ID) &&
                        (!IsParallelLinkedMeasure(0, vector, sEnt)))
                    {
                        targetEntity.AddLinkageItem("DragPoint0", sEnt, link.Parameter0, "");
                        targetEntity.AddLinkageItem("DragPoint1", eEnt, link.Parameter1, "");
                        FacilityEntity ent = sEnt as FacilityEntity;
                        if (ent != null)
                        {
                            // The group moves by the start part's displacement from its recorded
                            // old base point, keeping only the part along the outward normal. For
                            // example, a displacement of (5,12,0) with +Y outward gives (0,12,0).
                            MoveArg arg = new MoveArg();
                            Point move = ent.BasePoint - link.BasePoint0;
                            arg.MoveVector = move;
                            Point sum = yVector * arg.MoveVector.ComponentsOfVector(yVector);
                            arg.MoveVector = sum;
                            if (!arg.MoveVector.IsNear())
                            {
                                foreach (DbEntity ent1 in copyDic.Values)
                                {
                                    IMove move2 = ent1 as IMove;
                                    if (move2 != null)
                                    {
                                        move2.Move(arg);
                                    }
                                }
                            }
                            // After reattaching, AddMeasure splits or extends the measure across
                            // the placed parts that lie between or beyond the corners.
                            AddMeasure(copyDic, GetMeasureLinks(copyDic, addEntities), addEntities);
                        }
                    }
                    else
                    {
                        this.DeleteEntities(copyDic);
                    }
                }
            }
        }

        /// <summary>
        /// 連結できる寸法線を結合し、削除する寸法線を取得する
        /// </summary>
        /// <param name="measures">寸法線</param>
        /// <param name="measureLinks">寸法接続情報</param>
        /// <returns>削除する寸法線情報</returns>
        private DbEntities DeleteMeasure(DbEntities measures, Dictionary<uint, MeasureLink> measureLinks)
        {
            // Merges measures that lost an end with their neighbours until a full pass changes
            // nothing; then it picks out measures still pointing at deleted parts. Returns the
            // measures to delete, which the caller deletes after MoveMeasure.
            DbEntities connectMeasures = new DbEntities();
            bool isContinue;
            for (; ; )
            {
                isContinue = false;
                foreach (DbEntity delEnt in measures.Values)
                {
                    // A merged partner leaves measureLinks at once and is collected for deletion;
                    // an outside vector is carried over to the survivor.
                    DbEntity connectMeasure = this.GetConnectMeasure(delEnt.ID, measures, measureLinks);
                    if ((connectMeasure != null) && (this.MeasureConnect(delEnt as Measure, connectMeasure as Measure)))
                    {
                        isContinue = true;
                        if ((measureLinks[delEnt.ID].OutSideVector.IsEmpty()) && (!measureLinks[connectMeasure.ID].OutSideVector.IsEmpty()))
                        {
                            measureLinks[delEnt.ID].OutSideVector = measureLinks[connectMeasure.ID].OutSideVector;
                        }
                        connectMeasures.Add(connectMeasure);
                        measureLinks.Remove(connectMeasure.ID);
                    }
                }
                if (!isContinue)
                {
                    break;
                }
            }
            // Measures not merged away and with a drag-point ID whose entity is gone are either
            // deleted, when they do not face outward, or only unlinked, when SetOutSidMeasure
            // still needs them.
            foreach (DbEntity delEnt in measures.Values)
            {
                if ((measureLinks.ContainsKey(delEnt.ID)) && (!connectMeasures.Contains(delEnt.ID)))
                {
                    bool isDelete = false;
                    MeasureLink link = measureLinks[delEnt.ID];
                    uint refID = link.DragPointID0;
                    if (refID != 0u && this.FindEntity(refID) == null)
                    {
                        isDelete = true;
                    }

                    refID = link.DragPointID1;
                    if (refID != 0u && this.FindEntity(refID) == null)
                    {
                        isDelete = true;
                    }
                    if (isDelete)
                    {
                        if (measureLinks[delEnt.ID].OutSideVector.IsEmpty())
                        {
                            connectMeasures.Add(delEnt);
                            measureLinks.Remove(delEnt.ID);
                        }
                        else
                        {
                            Measure measure = delEnt as Measure;
                            if (measure != null)
                            {
                                measure.DeleteLinkageItem("DragPoint0");
                                measure.DeleteLinkageItem("DragPoint1");
                            }
                        }
                    }
                }
            }
            // Measures linked at both drag points to measures being deleted join the deletion
            // list.
            this.AddRelatedMeasure(connectMeasures);
            return connectMeasures;
        }

        /// <summary>
        /// 除外寸法線に連結している寸法線を除外寸法線に加える
        /// </summary>
        /// <param name="delMeasures">除外寸法線情報</param>
        private void AddRelatedMeasure(DbEntities delMeasures)
        {
            // Adds to delMeasures each measure whose two drag-point links both point at measures
            // already in it. Only measures directly linked to the starting set are examined.
            DbEntities relatedDic = new DbEntities();
            foreach (DbEntity deleteEnt in delMeasures.Values)
            {
                relatedDic.Add(GetLinkedMeasures(deleteEnt));
            }
            foreach (DbEntity relatedEnt in relatedDic.Values)
            {
                if (!delMeasures.Contains(relatedEnt.ID))
                {
                    Measure measure = relatedEnt as Measure;
                    if (measure != null)
                    {
                        LinkageItem startLink = relatedEnt.GetLinkageItem("DragPoint0");
                        LinkageItem endLink = relatedEnt.GetLinkageItem("DragPoint1");
                        if ((startLink != null) && (delMeasures.Contains(startLink.ID)) &&
                            (endLink != null) && (delMeasures.Contains(endLink.ID)))
                        {
                            delMeasures.Add(relatedEnt);
                        }
                    }
                }
            }
            GC.KeepAlive(this);
        }

        /// <summary>
        /// 機器類の移動に合わせて、連結している寸法線も移動する
        /// </summary>
        /// <param name="measures">寸法線</param>
        /// <param name="measureLinks">寸法線リンク情報</param>
        /// <param name="junctionEntities">機器類</param>
        private void MoveMeasure(DbEntities measures, Dictionary<uint, MeasureLink> measureLinks, DbEntities junctionEntities)
        {
            // Moves each measure chain by its part's displacement without stretching it. copyDic
            // records the chains already moved, so a chain reached through a second measure is not
            // moved twice.
            DbEntities copyDic = new DbEntities();
            foreach (uint id in measureLinks.Keys)
            {
                if (measures.Contains(id) && !copyDic.Contains(id))
                {
                    MeasureLink link = measureLinks[id];
                    FacilityEntity fac = null;
                    Point basePoint = new Point();
                    // The reference part is the start drag part if it was among the parts,
                    // otherwise the end one; if neither was, the measure is not moved.
                    if (junctionEntities.Contains(link.DragPointID0))
                    {
                        basePoint = link.BasePoint0;
                        fac = FindEntity(link.DragPointID0) as FacilityEntity;
                    }
                    else if (junctionEntities.Contains(link.DragPointID1))
                    {
                        basePoint = link.BasePoint1;
                        fac = FindEntity(link.DragPointID1) as FacilityEntity;
                    }

                    if (fac != null)
                    {
                        if (!basePoint.IsNear(fac.BasePoint))
                        {
                            MoveArg arg = new MoveArg();
                            // The displacement along the measure's own direction is removed, so
                            // the measure only shifts sideways. For example, a direction of X and
                            // a displacement of (7,3,0) give a move of (0,3,0).
                            Point move = fac.BasePoint - basePoint;
                            arg.MoveVector = move;
                            Point sum = link.Vector * arg.MoveVector.ComponentsOfVector(link.Vector);
                            arg.MoveVector -= sum;
                            DbEntities measureDics = this.GetLinkedMeasuresByMeasure(measures[id]);
                            if ((!arg.MoveVector.IsNear()))
                            {
                                foreach (DbEntity measure in measureDics.Values)
                                {
                                    IMove iMove = measure as IMove;
                                    if (iMove != null)
                                    {
                                        iMove.Move(arg);
                                    }
                                }
                            }
                            // The chain is marked done even when the remaining move was too small
                            // to apply.
                            copyDic.Add(measureDics);
                        }
                    }
                }
            }
            GC.KeepAlive(this);
        }

        /// <summary>
        /// 配置された機器類の端点に寸法線を取りつける
        /// </summary>
        /// <param name="measures">寸法線</param>
        /// <param name="measureLinks">寸法線リンク情報</param>
        /// <param name="addEntities">配置された機器類</param>
        private void AddMeasure(DbEntities measures, Dictionary<uint, MeasureLink> measureLinks, DbEntities addEntities)
        {
            // Works on measures whose two drag parts are both placed parts. It splits a measure at
            // each matching part between its ends and extends it to matching parts beyond its
            // ends, repeating on changed measures.
            DbEntities measureDics = new DbEntities();
            foreach (uint id in measureLinks.Keys)
            {
                if (measures.Contains(id))
                {
                    MeasureLink link = measureLinks[id];
                    if (addEntities.Contains(link.DragPointID0) &&
                        addEntities.Contains(link.DragPointID1))
                    {
                        measureDics.Add(measures[id]);
                    }
                }
            }

            // The pass count is capped at measures times placed parts plus one, so repeated splits
            // cannot loop forever.
            int maxCount = measureDics.Count * addEntities.Count;
            int tmpCount = 0;
            int measureSW;
            DbEntities measureDic2 = new DbEntities();
            do
            {
                foreach (DbEntity val in measureDics.Values)
                {
                    Measure measureEntity = val as Measure;

                    // 3D measures and measures whose linked end parts are missing are skipped.
                    if ((measureEntity != null) && (!measureEntity.Is3DType))
                    {
                        LinkageItem startLink = measureEntity.GetLinkageItem("DragPoint0");
                        LinkageItem endLink = measureEntity.GetLinkageItem("DragPoint1");
                        if ((startLink != null) && (endLink != null))
                        {
                            DbEntity startEntity = this.FindEntity(startLink.ID);
                            DbEntity endEntity = this.FindEntity(endLink.ID);
                            if ((startEntity != null) && (endEntity != null))
                            {
                                measureSW = 0;
                                foreach (DbEntity entity in addEntities.Values)
                                {
                                    // A split point must be a placed part strictly inside the span
                                    // (sw 1), with no parallel measure of its own and the same
                                    // PartsID as the start part. The measure is cut there, and
                                    // both halves are queued for another pass.
                                    if ((startEntity.ID != entity.ID) && (endEntity.ID != entity.ID) &&
                                        (!this.IsParallelLinkedMeasure(measureEntity, entity)) &&
                                        (this.IsOnLineEntity(measureEntity.Normal, startEntity,
                                            endEntity, entity, out measureSW)) && (measureSW == 1))
                                    {
                                        FacilityEntity startFac = startEntity as FacilityEntity;
                                        FacilityEntity entityFac = entity as FacilityEntity;
                                        if ((startFac != null) && (entityFac != null) &&
                                            (startFac.PartsID == entityFac.PartsID))
                                        {
                                            Point basePoint = entityFac.BasePoint;
                                            measureDic2.Add(this.MeasureDivide(measureEntity, entity,
                                                basePoint, startLink.Parameter1));
                                            measureDic2.Add(val);
                                            break;
                                        }
                                    }
                                }
                                // measureSW still holds the value of the last on-line test. When
                                // it is 1, the extension step is skipped.
                                if (measureSW != 1)
                                {
                                    // Extension is tried only when at least one end part has no
                                    // parallel measure of its own.
                                    bool isParaL0 = this.IsParallelLinkedMeasure(measureEntity, startEntity);
                                    bool isParaL1 = this.IsParallelLinkedMeasure(measureEntity, endEntity);
                                    if ((!isParaL0) || (!isParaL1))
                                    {
                                        foreach (DbEntity entity in addEntities.Values)
                                        {
                                            if (!this.IsParallelLinkedMeasure(measureEntity, entity))
                                            {
                                                Point normal = measureEntity.Normal;
                                                if (this.IsOnLineEntity(normal, startEntity, endEntity,
                                                        entity, out measureSW))
                                                {
                                                    FacilityEntity fac0 = startEntity as FacilityEntity;
                                                    FacilityEntity fac1 = endEntity as FacilityEntity;
                                                    FacilityEntity fac2 =
                                                        entity as FacilityEntity;
                                                    // A same-PartsID part before the start (sw 4)
                                                    // becomes the new start link, when the start part
                                                    // lacked a parallel measure; a part past the end (sw
                                                    // 5) becomes the new end link under the same rule
                                                    // for the end part.
                                                    if ((measureSW == 4) &&
                                                        (!isParaL0 &&
                                                         ((fac0 != null) &&
                                                          (fac2 != null) &&
                                                          (fac0.PartsID ==
                                                           fac2.PartsID))))
                                                    {
                                                        LinkArg link = new LinkArg();
                                                        link.PointName = "DragPoint0";
                                                        link.LinkedEntity = entity;
                                                        link.LinkedPropertyName =
                                                            startLink.Parameter1;
                                                        ((ILink)measureEntity).Link(link);
                                                        measureDic2.Add(val);
                                                        break;
                                                    }
                                                    else if ((measureSW == 5) &&
                                                        (!isParaL1 &&
                                                         ((fac1 != null) &&
                                                          (fac2 != null) &&
                                                          (fac1.PartsID ==
                                                           fac2.PartsID))))
                                                    {
                                                        LinkArg link = new LinkArg();
                                                        link.PointName = "DragPoint1";
                                                        link.LinkedEntity = entity;
                                                        link.LinkedPropertyName = endLink.Parameter1;
                                                        ((ILink)measureEntity).Link(link);
                                                        measureDic2.Add(val);
                                                        break;
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
                // Only the measures changed in this pass are examined again in the next one.
                measureDics.Clear();
                measureDics.Add(measureDic2);
                measureDic2 = new DbEntities();
                tmpCount++;
            } while ((tmpCount <= maxCount) && (measureDics != null) &&
                     (measureDics.Count > 0));
            GC.KeepAlive(this);
        }

        /// <summary>
        /// 寸法線情報を移す
        /// </summary>
        /// <param name="measureEntity">修正前寸法線</param>
        /// <param name="linkedEnt">連結機器類</param>
        /// <param name="point">中間点座標</param>
        /// <param name="propertyName">連結プロパティ名</param>
        /// <returns>分割後の寸法線</returns>
        private DbEntity MeasureDivide(Measure measureEntity, DbEntity linkedEnt,
            Point point, string propertyName)
        {
            // Splits a measure at point. The original now ends there, a copy starts there with its
            // start drag hidden and its text reset, and the original's second-side links pass to
            // the copy.
            Measure measure = (Measure)this.CreateEntity(measureEntity);
            measure.TextDistanceX = 0.0;
            measure.TextDistanceY = 0.0;
            measure.Manualed = false;
            measure.TextString = "";
            measureEntity.FixDragLengthE = false;
            measureEntity.DragPoint1 = point;
            measureEntity.HideDrag1 = false;
            measure.FixDragLengthS = false;
            measure.DragPoint0 = point;
            measure.HideDrag0 = true;

            // The original's end links are moved to the copy before the new links are added, so
            // the copy keeps the old far end and the original is free to link the middle part.
            MeasureUpdateLink(measureEntity, measure, "DragPoint1");
            MeasureUpdateLink(measureEntity, measure, "NeighborMeasure1");
            // Entities that referred to the original's second side are pointed at the copy.
            MeasureUpdateLinkedEntity(measureEntity, measure);

            // Both halves link to the middle part under the same property and become each other's
            // neighbours.
            measureEntity.AddLink_DragPoint1(linkedEnt, propertyName);
            measure.AddLink_DragPoint0(linkedEnt, propertyName);
            measureEntity.AddLink_NeighborMeasure1(measure, "MeasurePoint0");
            measure.AddLink_NeighborMeasure0(measureEntity, "MeasurePoint1");
            GC.KeepAlive(this);
            return measure;
        }

        /// <summary>
        /// 同一寸法線で指定の階層内の寸法点間で連結のリンク情報を再作成する。
        /// </summary>
        /// <param name="oldMeasure">旧寸法線</param>
        /// <param name="newMeasure">新寸法線</param>
        /// <param name="oldLinkageName">旧リンク対象のリンク名（旧部品の寸法線の始点のリンク名（またはMeasurePoint0））</param>
        /// <param name="newLinkageName">新リンク対象のリンク名（新部品の寸法線の終点のリンク名（またはMeasurePoint1））</param>
        private void MeasureUpdateLink(Measure oldMeasure, Measure newMeasure, string oldLinkageName, string newLinkageName)
        {
            // Copies one link from the old measure to the new one under a new name, with the same
            // target and property; the old link is left in place.
            LinkageItem item = oldMeasure.GetLinkageItem(oldLinkageName);
            if (item == null)
            {
                GC.KeepAlive(this);
                return;
            }

            DbEntity entity = this.FindEntity(item.ID);
            newMeasure.AddLinkageItem(newLinkageName, entity, item.Parameter1, null);
            GC.KeepAlive(this);
        }

        /// <summary>
        /// 同一寸法線で指定の階層内の寸法点間で連結のリンク情報を再作成する。
        /// </summary>
        /// <param name="oldMeasure">旧寸法線</param>
        /// <param name="newMeasure">新寸法線</param>
        /// <param name="linkageName">リンク対象のリンク名 (DragPoint0 / DragPoint1 / NeighborMeasure0 / NeighborMeasure1)</param>
        private void MeasureUpdateLink(Measure oldMeasure, Measure newMeasure, string linkageName)
        {
            // Moves one link from the old measure to the new one under the same name; the old link
            // is deleted first.
            LinkageItem item = oldMeasure.GetLinkageItem(linkageName);
            if (item == null)
            {
                GC.KeepAlive(this);
                return;
            }
            string propValue;
            DbEntity entity = this.FindEntity(item.ID);
            propValue = item.Parameter1;
            oldMeasure.DeleteLinkageItem(linkageName);
            newMeasure.AddLinkageItem(linkageName, entity, propValue, null);
            GC.KeepAlive(this);
        }

        /// <summary>
        /// 分割された寸法線に連結情報を更新する
        /// </summary>
        /// <param name="entity">連結対象機器類</param>
        /// <param name="item">連结情報</param>
        /// <param name="newMeasureEntity">新寸法線</param>
        private void MeasureUpdateLinkedEntity(DbEntity entity, LinkageItem item, DbEntity newMeasureEntity)
        {
            // Replaces one link on entity with the same name and parameters, now pointing at the
            // new measure.
            entity.DeleteLinkageItem(item.Name);
            entity.AddLinkageItem(item.Name, newMeasureEntity, item.Parameter1, item.Parameter2);
            GC.KeepAlive(this);
        }

        /// <summary>
        /// 分割された寸法線に連結情報を更新する
        /// </summary>
        /// <param name="measureEntity">分割された前々の寸法線</param>
        /// <param name="newMeasureEntity">分割された後々の寸法線</param>
        private void MeasureUpdateLinkedEntity(Measure measureEntity, Measure newMeasureEntity)
        {
            LinkageItem item;

            List<uint> ids = measureEntity.GetLinkedList();
            if (ids == null)
            {
                GC.KeepAlive(this);
                return;
            }
            foreach (uint id in ids)
            {
                DbEntity entity = this.FindEntity(id);
                if (entity != null)
                {
                    List<LinkageItem> items = entity.GetLinkageItems();
                    if (items != null)
                    {
                        for (int i = 0; i < items.Count; i++)
                        {
                            item = items[i];
                            if ((item != null) && (item.ID == measureEntity.ID))
                            {
                                int dragNo = measureEntity.PointNameToDragLineNoWithOnLine(item.Parameter1);
                                if (dragNo == 1)
                                {
                                    MeasureUpdateLinkedEntity(entity, item, newMeasureEntity);
                                }
                            }
                        }
                    }
                }
            }
            GC.KeepAlive(this);
        }


        /// <summary>
        /// 寸法線連結機能
        /// </summary>
        /// <param name="measureEntity">対として見る寸法線</param>
        /// <param name="deleteMeasureEntity">対として見る寸法線</param>
        [return: MarshalAs(UnmanagedType.U1)]
        private bool MeasureConnect(Measure measureEntity, Measure deleteMeasureEntity)
        {
            // Joins two parallel measures that share an end. measureEntity takes over the far end
            // of deleteMeasureEntity along with that end's links, and references to the other
            // measure's far end are redirected to measureEntity.
            int dragNoOld = 0;
            int dragNoNew = 0;
            if (this.MeasureConnectCheck(measureEntity, deleteMeasureEntity, ref dragNoOld, ref dragNoNew))
            {
                // For example, A from (0,0) to (10,0) and B from (10,0) to (25,0) share A's end 1
                // and B's end 0, so A's DragPoint1 becomes B's DragPoint1 and A spans 0 to 25.
                if (dragNoOld == 0)
                {
                    measureEntity.DragPoint0 = (dragNoNew == 0) ? deleteMeasureEntity.DragPoint1 : deleteMeasureEntity.DragPoint0;

                    measureEntity.HideDrag0 = (dragNoNew == 0) ? deleteMeasureEntity.HideDrag1 : deleteMeasureEntity.HideDrag0;
                }
                else
                {
                    measureEntity.DragPoint1 = (dragNoNew == 0) ? deleteMeasureEntity.DragPoint1 : deleteMeasureEntity.DragPoint0;

                    measureEntity.HideDrag1 = (dragNoNew == 0) ? deleteMeasureEntity.HideDrag1 : deleteMeasureEntity.HideDrag0;
                }

                // Links at measureEntity's shared end are removed before the partner's far-end
                // links are copied into that slot.
                measureEntity.DeleteLinkageItem("DragPoint" + dragNoOld);
                measureEntity.DeleteLinkageItem("NeighborMeasure" + dragNoOld);

                // tmpNo is the partner's far end: the end it does not share.
                int tmpNo = ((dragNoNew == 0) ? 1 : 0);
                MeasureUpdateLink(deleteMeasureEntity, measureEntity, "DragPoint" + tmpNo, "DragPoint" + dragNoOld);
                MeasureUpdateLink(deleteMeasureEntity, measureEntity, "NeighborMeasure" + tmpNo, "NeighborMeasure" + dragNoOld);
                // References from other entities to measureEntity's old shared end are removed,
                // and references to the partner's far end are moved to measureEntity under the
                // shared end's number.
                MeasureRemoveLinked(measureEntity, dragNoOld);
                MeasureUpdateLinked(deleteMeasureEntity, measureEntity, tmpNo, dragNoOld);
                return true;
            }
            return false;
        }

        /// <summary>
        /// 寸法線連結可能チェック
        /// </summary>
        /// <param name="measureA">対として見る寸法線</param>
        /// <param name="measureB">対として見る寸法線</param>
        /// <param name="dragNoA">寸法線の番号</param>
        /// <param name="dragNoB">寸法線の番号</param>
        [return: MarshalAs(UnmanagedType.U1)]
        private bool MeasureConnectCheck(Measure measureA, Measure measureB, ref int dragNoA, ref int dragNoB)
        {
            // Two measures can join only when their directions and normals are both parallel and
            // one measure point of each coincides. The pairs are tried in the order A0-B0, A0-B1,
            // A1-B0, A1-B1, and the first match sets dragNoA and dragNoB.
            if (measureA != null && measureB != null)
            {
                Point vectorA = measureA.Vector;
                Point vectorB = measureB.Vector;
                if (vectorA.IsParallel(vectorB))
                {
                    Point normalA = measureA.Normal;
                    Point normalB = measureB.Normal;
                    if (normalA.IsParallel(normalB))
                    {
                        Point P1 = measureB.MeasurePoint0;
                        Point P2 = measureA.MeasurePoint0;
                        if (Calc.IsNearZero(P2.Distance(P1)))
                        {
                            dragNoA = 0;
                            dragNoB = 0;
                        }
                        else
                        {
                            Point P3 = measureB.MeasurePoint1;
                            Point P4 = measureA.MeasurePoint0;
                            if (Calc.IsNearZero(P4.Distance(P3)))
                            {
                                dragNoA = 0;
                                dragNoB = 1;
                            }
                            else
                            {
                                Point P5 = measureB.MeasurePoint0;
                                Point P6 = measureA.MeasurePoint1;
                                if (Calc.IsNearZero(P6.Distance(P5)))
                                {
                                    dragNoA = 1;
                                    dragNoB = 0;
                                }
                                else
                                {
                                    Point P7 = measureB.MeasurePoint1;
                                    Point P8 = measureA.MeasurePoint1;
                                    if (Calc.IsNearZero(P8.Distance(P7)))
                                    {
                                        dragNoA = 1;
                                        dragNoB = 1;
                                    }
                                    else
                                    {

                                        GC.KeepAlive(this);
                                        return false;
                                    }
                                }
                            }
                        }
                        return true;
                    }
                }
                GC.KeepAlive(this);
                return false;
            }
            return false;
        }

        /// <summary>
        /// 寸法線リンク情報除外
        /// </summary>
        private void MeasureRemoveLinked(Measure measure, int dragNo)
        {
            // For each entity linked to the measure, the items pointing at it through a property
            // that maps to drag line dragNo are deleted.
            List<uint> linkedList = measure.GetLinkedList();
            if (linkedList == null)
            {
                GC.KeepAlive(this);
            }
            else
            {
                foreach (uint id in linkedList)
                {
                    DbEntity entity = this.FindEntity(id);
                    if (entity != null)
                    {
                        for (int i = 0; i < entity.CountLinkageItem(); i++)
                        {
                            LinkageItem item = entity.GetLinkageItem(i);
                            if ((item != null) && (item.ID == measure.ID) && (measure.PointNameToDragLineNo(item.Parameter1) == dragNo))
                            {
                                entity.DeleteLinkageItem(item.Name);
                            }
                        }
                    }
                }
                GC.KeepAlive(this);
            }
        }

        /// <summary>
        /// 寸法線連結動作
        /// </summary>
        /// <param name="oldMeasure">旧Measure情報</param>
        /// <param name="newMeasure">新Measure情報</param>
        /// <param name="dragNoOld">旧数字情報</param>
        /// <param name="dragNoNew">新数字情報</param>
        private void MeasureUpdateLinked(Measure oldMeasure, Measure newMeasure, int dragNoOld, int dragNoNew)
        {
            // For each entity linked to oldMeasure, the items pointing at it through a property
            // mapping to dragNoOld are added again pointing at newMeasure.
            List<uint> linkedList = oldMeasure.GetLinkedList();
            if (linkedList == null)
            {
                GC.KeepAlive(this);
            }
            else
            {
                foreach (uint id in linkedList)
                {
                    DbEntity entity = this.FindEntity(id);
                    if (entity != null)
                    {
                        for (int i = 0; i < entity.CountLinkageItem(); i++)
                        {
                            LinkageItem item = entity.GetLinkageItem(i);
                            if ((item != null) && (item.ID == oldMeasure.ID) && (newMeasure.PointNameToDragLineNo(item.Parameter1) == dragNoOld))
                            {
                                string propValue = item.Parameter1;
                                // When the numbers differ, every occurrence of the old digit in
                                // the property name is replaced. For example, "MeasurePoint1" with
                                // old 1 and new 0 becomes "MeasurePoint0".
                                if (dragNoOld != dragNoNew)
                                {
                                    char newChar = dragNoNew.ToString()[0];
                                    char oldChar = dragNoOld.ToString()[0];
                                    propValue = propValue.Replace(oldChar, newChar);
                                }
                                // The old item is not removed here; the new link is added next to
                                // it.
                                entity.AddLinkageItem(item.Name, newMeasure, propValue, item.Parameter2);
                            }
                        }
                    }
                }
                GC.KeepAlive(this);
            }
        }

        /// <summary>
        /// 寸法線から連結している寸法線を取得する
        /// </summary>
        /// <param name="entity">寸法線</param>
        /// <returns>連結している寸法線</returns>
        private DbEntities GetLinkedMeasuresByMeasure(DbEntity entity)
        {
            // Returns the measure itself plus every measure that lies on the same dimension line
            // through neighbour, linked and drag-point links. MoveMeasure moves that whole set
            // together.
            DbEntities dbEntity = new DbEntities();
            Measure m = entity as Measure;
            if (m != null)
            {
                dbEntity.Add(entity);
                // Both searches use this measure's centre and direction as the reference line.
                Point center = m.Center;
                Point vector = m.Vector;
                this.AddModifyEntity0(entity, dbEntity, vector, center);
                Point basePoint = m.Center;
                vector = m.Vector;
                this.AddModifyEntity1(entity, dbEntity, vector, basePoint);
            }
            GC.KeepAlive(this);
            return dbEntity;
        }

        /// <summary>
        /// 寸法線から連結している寸法線を取得する
        /// </summary>
        /// <param name="entity">寸法線</param>
        /// <param name="modifyEntities">連結している寸法線結果</param>
        /// <param name="vector">方向ベクトル</param>
        /// <param name="center">中点</param>
        private void AddModifyEntity0(DbEntity entity, DbEntities modifyEntities, Point vector, Point center)
        {
            DbEntity testEntity;
            // A neighbour measure joins when it is parallel and its centre lies along the same
            // line as the reference centre; the search then recurses from it. A sum measure joins
            // without recursion.
            LinkageItem item = entity.GetLinkageItem("NeighborMeasure0");
            if ((item != null) && (!modifyEntities.Contains(item.ID)))
            {
                testEntity = this.FindEntity(item.ID);
                if (testEntity != null)
                {
                    Measure tagEnt0 = (Measure)testEntity;
                    if (Point.IsParallel(tagEnt0.Vector, vector) &&
                        (Point.IsParallel(tagEnt0.Center - center, vector)))
                    {
                        modifyEntities.Add(testEntity);
                        this.AddModifyEntity0(testEntity, modifyEntities, vector, center);
                    }
                    else if (tagEnt0.IsSumMeasure())
                    {
                        modifyEntities.Add(testEntity);
                    }
                }
            }
            item = entity.GetLinkageItem("NeighborMeasure1");
            if ((item != null) && (!modifyEntities.Contains(item.ID)))
            {
                testEntity = this.FindEntity(item.ID);
                if (testEntity != null)
                {
                    Measure tagEnt1 = (Measure)testEntity;
                    if (Point.IsParallel(tagEnt1.Vector, vector) &&
                        (Point.IsParallel(tagEnt1.Center - center, vector)))
                    {
                        modifyEntities.Add(testEntity);
                        this.AddModifyEntity0(testEntity, modifyEntities, vector, center);
                    }
                    else if (tagEnt1.IsSumMeasure())
                    {
                        modifyEntities.Add(testEntity);
                    }
                }
            }
            // Entities in the link list count only when their exact type is Measure, and they must
            // pass the same line test.
            List<uint> linkedList = entity.GetLinkedList();
            if (linkedList != null)
            {
                foreach (uint id in linkedList)
                {
                    if (!modifyEntities.Contains(id))
                    {
                        testEntity = this.FindEntity(id);
                        if ((testEntity != null) && (testEntity.GetType() == typeof(Measure)))
                        {
                            Measure tagEnt2 = (Measure)testEntity;
                            if (Point.IsParallel(tagEnt2.Vector, vector) &&
                                (Point.IsParallel(tagEnt2.Center - center, vector)))
                            {
                                modifyEntities.Add(testEntity);
                                this.AddModifyEntity0(testEntity, modifyEntities, vector, center);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// 寸法線から連結している寸法線を取得する
        /// </summary>
        /// <param name="entity">寸法線</param>
        /// <param name="modifyEntities">連結している寸法線結果</param>
        /// <param name="vector">方向ベクトル</param>
        /// <param name="center">中点</param>
        private void AddModifyEntity1(DbEntity entity, DbEntities modifyEntities, Point vector, Point center)
        {
            // Follows drag-point links that point at other measures of exact type Measure on the
            // same line. Both searches recurse from each one found, so chained and stacked
            // measures are all collected.
            LinkageItem item = entity.GetLinkageItem("DragPoint0");
            if ((item != null) && (!modifyEntities.Contains(item.ID)))
            {
                DbEntity testEntity = this.FindEntity(item.ID);
                if ((testEntity != null) && (testEntity.GetType() == typeof(Measure)))
                {
                    Measure tagEnt = (Measure)testEntity;
                    if (Point.IsParallel(tagEnt.Vector, vector) &&
                        (Point.IsParallel(tagEnt.Center - center, vector)))
                    {
                        modifyEntities.Add(testEntity);
                        this.AddModifyEntity0(testEntity, modifyEntities, vector, center);
                        this.AddModifyEntity1(testEntity, modifyEntities, vector, center);
                    }
                }
            }
            item = entity.GetLinkageItem("DragPoint1");
            if ((item != null) && (!modifyEntities.Contains(item.ID)))
            {
                DbEntity testEntity = this.FindEntity(item.ID);
                if ((testEntity != null) && (testEntity.GetType() == typeof(Measure)))
                {
                    Measure tagEnt = (Measure)testEntity;

                    if (Point.IsParallel(tagEnt.Vector, vector) &&
                        (Point.IsParallel(tagEnt.Center - center, vector)))
                    {
                        modifyEntities.Add(testEntity);
                        this.AddModifyEntity0(testEntity, modifyEntities, vector, center);
                        this.AddModifyEntity1(testEntity, modifyEntities, vector, center);
                    }
                }
            }
        }

        /// <summary>
        /// 機器類周辺のエアフローシンボル情報を作成する
        /// </summary>
        /// <param name="junctionEntities">機器類</param>
        /// <returns>エアフローシンボル情報</returns>
        private Dictionary<uint, AirFlowData> GetAirFlowDatas(DbEntities junctionEntities)
        {
            AirFlowData tmpData;

            // Gathers the Symbol entities whose AirFlow property is the text "TRUE"; with none, an
            // empty dictionary is returned and the air-flow helpers do nothing.
            DbEntities symbols = this.FindEntities(typeof(ValleLia.Entities.Facility.Symbol));
            DbEntities airFlowEnts = new DbEntities();
            foreach (DbEntity tmpEnt in symbols.Values)
            {
                FacilityEntity fac = tmpEnt as FacilityEntity;
                if (fac != null)
                {
                    string airFolw = fac.GetPropertyValue("AirFlow");
                    if ((!string.IsNullOrEmpty(airFolw)) && (airFolw == "TRUE"))
                    {
                        airFlowEnts.Add(tmpEnt);
                    }
                }
            }
            Dictionary<uint, AirFlowData> airFlowDatas = new Dictionary<uint, AirFlowData>();
            if (airFlowEnts.Count == 0)
            {
                GC.KeepAlive(this);
                return airFlowDatas;
            }
            foreach (DbEntity e in junctionEntities.Values)
            {
                FacilityEntity entXY = e as FacilityEntity;
                if (entXY != null)
                {
                    // Each part's bounding box is scaled by 3 and moved back so its median is the
                    // original centre. For example, a 2×2 box at (10,10) becomes 6×6 at (10,10).
                    ValleLia.Math.Box bbox = entXY.GetBoundingBox(this.CurrentViewport);
                    Point bCenter = bbox.Median;
                    bbox.Scale(3);
                    Point rCenter = bbox.Median;
                    Point xyMoveVector = bCenter - rCenter;
                    bbox.Move(xyMoveVector);
                    tmpData = new AirFlowData();
                    foreach (DbEntity airFlowEnt in airFlowEnts.Values)
                    {
                        FacilityEntity airFlowEntXY = airFlowEnt as FacilityEntity;
                        if (airFlowEntXY != null)
                        {
                            Point basePoint = airFlowEntXY.BasePoint;
                            // Every air-flow symbol whose base point falls inside the enlarged box
                            // is tied to that part; one symbol can end up under several parts.
                            if (bbox.Contains(basePoint))
                            {
                                tmpData.AirFlowIDs.Add(airFlowEnt.ID);
                            }
                        }

                    }
                    // Only parts with at least one symbol are recorded, together with their
                    // alignment info, a clone of their PartsID and their design symbol name, which
                    // MoveAirFlow and CopyAirFlow match on.
                    if (tmpData.AirFlowIDs.Count > 0)
                    {
                        PartsAlignmentInfo pAInfo = entXY.PartsAlignmentInfo;
                        tmpData.PartsAlignmentInfo = pAInfo;
                        tmpData.PartsID = entXY.PartsID.Clone();
                        tmpData.DesignSymbolName = entXY.DesignSymbolName;
                        airFlowDatas.Add(e.ID, tmpData);
                    }
                }
            }
            GC.KeepAlive(this);
            return airFlowDatas;
        }

        /// <summary>
        /// 削除する機器類に付随するエアフローシンボルを削除対象に加える
        /// </summary>
        /// <param name="deleteEntities">除外情報</param>
        /// <param name="airFlowDatas">機器類ベースのエアフローシンボル情報</param>
        private void DeleteAirFlow(DbEntities deleteEntities, Dictionary<uint, AirFlowData> airFlowDatas)
        {
            // When deleted parts carry air-flow symbols, those symbols are appended to the
            // deletion list in place. Each part's entry is dropped, so its symbols are neither
            // moved nor copied later.
            if ((airFlowDatas != null) && (airFlowDatas.Count > 0) &&
                (deleteEntities != null) && (deleteEntities.Count > 0))
            {
                AirFlowData tmpData;

                DbEntities delSFlows = new DbEntities();
                foreach (DbEntity delEnt in deleteEntities.Values)
                {
                    if (airFlowDatas.ContainsKey(delEnt.ID))
                    {
                        tmpData = airFlowDatas[delEnt.ID];
                        for (int i = 0; i < tmpData.AirFlowIDs.Count; i++)
                        {
                            delSFlows.Add(this.FindEntity(tmpData.AirFlowIDs[i]));
                        }
                        airFlowDatas.Remove(delEnt.ID);
                    }
                }
                deleteEntities.Add(delSFlows);

                GC.KeepAlive(this);
            }
            else
            {
                GC.KeepAlive(this);
            }
        }

        /// <summary>
        /// 機器類の移動に合わせてエアフローシンボルを移動する
        /// </summary>
        /// <param name="moveEntities">移動情報</param>
        /// <param name="airFlowDatas">機器類ベースのエアフローシンボル情報</param>
        private void MoveAirFlow(DbEntities moveEntities, Dictionary<uint, AirFlowData> airFlowDatas)
        {
            // Each surviving part with air-flow data shifts its symbols by the gap between its
            // current base point and the alignment point recorded before the layout; a near-zero
            // gap moves nothing.
            if ((airFlowDatas != null) && (airFlowDatas.Count > 0) && (moveEntities != null) && (moveEntities.Count > 0))
            {
                AirFlowData tmpData;
                foreach (DbEntity moveEnt in moveEntities.Values)
                {
                    if (airFlowDatas.ContainsKey(moveEnt.ID))
                    {
                        FacilityEntity moveEntXY = moveEnt as FacilityEntity;
                        if (moveEntXY != null)
                        {
                            tmpData = airFlowDatas[moveEnt.ID];
                            Point moveEntBasePoint = moveEntXY.BasePoint;
                            Point partBasePoint = tmpData.PartsAlignmentInfo.Point;
                            Point moveVector = moveEntBasePoint - partBasePoint;
                            if (!moveVector.IsNear())
                            {
                                for (int i = 0; i < tmpData.AirFlowIDs.Count; i++)
                                {
                                    FacilityEntity airFlow = FindEntity(tmpData.AirFlowIDs[i])
                                        as FacilityEntity;

                                    if (airFlow != null)
                                    {
                                        Point toPoint = airFlow.BasePoint + moveVector;
                                        airFlow.BasePoint = toPoint;
                                    }
                                }
                            }
                        }
                    }
                }
                GC.KeepAlive(this);
            }
            else
            {
                GC.KeepAlive(this);
            }
        }

        /// <summary>
        /// 新たに配置された機器類にエアフローシンボルを複写する
        /// </summary>
        /// <param name="newEntities">変更された後の図形情報</param>
        /// <param name="airFlowDatas">機器類ベースのエアフローシンボル情報</param>
        private void CopyAirFlow(DbEntities newEntities, Dictionary<uint, AirFlowData> airFlowDatas)
        {
            // Gives each new part copies of the symbols of a recorded part with the same PartsID
            // and design symbol name, when its alignment vector and normal point the same way as
            // the part's own.
            if ((airFlowDatas != null) && (airFlowDatas.Count > 0) && (newEntities != null) && (newEntities.Count > 0))
            {
                FacilityEntity junction;
                // hasEntities makes sure each new part is served by the first matching data set
                // only.
                DbEntities hasEntities = new DbEntities();
                foreach (AirFlowData data in airFlowDatas.Values)
                {
                    foreach (DbEntity dbEntity in newEntities.Values)
                    {
                        if (!hasEntities.Contains(dbEntity.ID))
                        {
                            junction = dbEntity as FacilityEntity;
                            if (junction != null)
                            {
                                PartsID junctionPID = data.PartsID;
                                if ((junction.PartsID.IsEqual(junctionPID)) &&
                                    (junction.DesignSymbolName ==
                                     data.DesignSymbolName))
                                {
                                    Point junctionVector = junction.Vector;
                                    PartsAlignmentInfo pAInfo = junction.PartsAlignmentInfo;
                                    if (pAInfo.Vector.IsSameDirection(junctionVector))
                                    {
                                        Point junctionNormal = junction.Normal;
                                        PartsAlignmentInfo pAInfoN = junction.PartsAlignmentInfo;
                                        if (pAInfoN.Normal.IsSameDirection(junctionNormal))
                                        {
                                            hasEntities.Add(dbEntity);
                                            Point moveVector = junction.BasePoint - data.PartsAlignmentInfo.Point;
                                            Point basePoint;
                                            for (int i = 0; i < data.AirFlowIDs.Count; i++)
                                            {
                                                // Each copied symbol is shifted by the new part's
                                                // base point minus the recorded alignment point, so
                                                // it keeps the same offset from its part.
                                                FacilityEntity airFlow = this.CreateEntity(this.FindEntity(data.AirFlowIDs[i])) as FacilityEntity;
                                                if (airFlow != null)
                                                {
                                                    basePoint = airFlow.BasePoint + moveVector;
                                                    airFlow.BasePoint = basePoint;
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
                GC.KeepAlive(this);
            }
            else
            {
                GC.KeepAlive(this);
            }
        }

        /// <summary>
        /// Point-mode toggle from the panel; it has no effect during part picking. From area
        /// picking it drops the points and returns to confirm; from confirm it switches to area
        /// picking. Then OnChangePanel refreshes the preview.
        /// </summary>
        private void OnPointModeClick(object sender, EventArgs e)
        {
            CancelUpdateEntities();
            if (this.SelectItem != this.selectEntity)
            {
                this.rubberItem.Visible = false;
                // Clearing the picked points here keeps a half-drawn rectangle from being reused
                // when area picking starts again.
                if (this.SelectItem == this.selectPoint)
                {
                    this.selectPoint.Clear();
                    this.OperationMessage = this.nullMessage;
                    this.panel.EnabledNarrowDownButton = false;
                    this.SelectItem = null;
                }
                else if (this.SelectItem == null)
                {
                    // SelectItem null is the confirm phase left by OnEnter's preview branch.
                    this.OperationMessage = this.selectPointMessage;
                    this.panel.EnabledNarrowDownButton = false;
                    this.SelectItem = this.selectPoint;
                }
                OnChangePanel(null, null);
            }
        }

        /// <summary>
        /// Panel change handler. During area picking it repeats the temporary preview; in the
        /// confirm phase it rebuilds the preview layout from the parts' own area without flushing.
        /// </summary>
        private void OnChangePanel(object sender, EventArgs e)
        {
            if (this.SelectItem == this.selectPoint)
            {
                RepeatTemp();
            }
            else if (this.SelectItem == null)
            {
                // Pending updates are cancelled first, so the new panel settings are applied to
                // the entities as they were before the previous preview.
                CancelUpdateEntities();
                ValleLia.Math.Rectangle area = GetEntArea();
                if (Realignment(area) == false)
                {
                    CancelUpdateEntities();
                }
            }
        }

        /// <summary>
        /// 寸法線リンク情報
        /// </summary>
        private class MeasureLink
        {
            /// <summary>
            /// ベクトル
            /// </summary>
            public Point Vector;
            /// <summary>
            /// 垂直ベクトル
            /// </summary>
            public Point Normal;
            /// <summary>
            /// 外部に向けているベクトル
            /// </summary>
            public Point OutSideVector;

            /// <summary>
            /// Position of the start drag part before the layout, recorded only when that part was
            /// among the selected parts. MoveMeasure and SetOutSidMeasure measure displacements
            /// from it.
            /// </summary>
            public Point BasePoint0;
            /// <summary>
            /// ID of the start drag part. Merging and detaching set it to 0, and the helpers treat
            /// 0 as "no end".
            /// </summary>
            public uint DragPointID0;
            /// <summary>
            /// Property name the measure's start drag point is linked through; it is reused when
            /// links are rebuilt.
            /// </summary>
            public string Parameter0;

            /// <summary>
            /// End-side counterparts of the start fields, with the same rules.
            /// </summary>
            public Point BasePoint1;
            public uint DragPointID1;
            public string Parameter1;
        }

        /// <summary>
        /// エアフローシンボル情報
        /// </summary>
        private class AirFlowData
        {
            /// <summary>
            /// Identity of the part the symbols belong to. CopyAirFlow gives the symbols to new
            /// parts with an equal PartsID and the same design symbol name.
            /// </summary>
            public PartsID PartsID;
            public string DesignSymbolName;
            /// <summary>
            /// Alignment of the part before the layout; its point is the origin for the air-flow
            /// moves and copies, and its vector and normal are compared with new parts.
            /// </summary>
            public PartsAlignmentInfo PartsAlignmentInfo;
            /// <summary>
            /// IDs of the air-flow symbols found around the part. The constructor creates an empty
            /// list so Add can be called at once.
            /// </summary>
            public List<uint> AirFlowIDs;

            public AirFlowData()
            {
                this.AirFlowIDs = new List<uint>();
            }
        }
    }
}
