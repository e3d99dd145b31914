/*
 * Runs an interactive command that shifts selected facility routes vertically and passes an angle
 * from the angle panel to each container's MoveContainer. The user picks routes, and can
 * optionally pick a base point through a tracker. Each panel edit or selection change rebuilds a
 * preview: pending updates are cancelled, then AdjustEntity rebuilds the working set through
 * UpdateSelected and moves each container's entities. OnEnter or the context menu then commits
 * with FlushUpdateEntities and recomputes lifting height and static pressure. The fields entities,
 * adjustEntity and adjustPoint carry selection and base-point state between these handlers.
 */
using static ValleLia.Application;
using ValleLia.Databases;
using ValleLia.Drawing;
using ValleLia.Entities;
using ValleLia.Entities.Facility;
using ValleLia.Forms.Controls;
using ValleLia.Math;
using ValleLia.Shading;
using ValleLia.Tools;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using Point = ValleLia.Math.Point;
using CheckBox = System.Windows.Forms.CheckBox;
using PointF = ValleLia.Math.PointF;

namespace ValleLia.Commands.Facility
{
    public class Tilt45 : CommandCommon
    {
        /// <summary>
        /// Main height panel. Its RelativeMode decides whether the lift comes from RelativeHeight
        /// or from Height minus a base height, and whether the base-point tracker is shown.
        /// </summary>
        private Tilt45Panel panel;
        private Tilt45AnglePanel anglePanel;
        private SelectFacilityModePanel fModepanel;

        /// <summary>
        /// Route selection that the command either receives already filled (ObjectStart) or fills
        /// itself. OnEnd clears it only in the second case.
        /// </summary>
        private SelectEntity selectEntity;
        /// <summary>
        /// Working set rebuilt by GetEntities and UpdateSelected. It is null after a commit until
        /// the selection changes again, and Panel_Changed does nothing while it is null or empty.
        /// </summary>
        private DbEntities entities;

        /// <summary>
        /// Point picker, active only after the tracker is clicked. OnEnterStatus and OnBack test
        /// SelectItem against it to know that the command is in base-point mode.
        /// </summary>
        private SelectPoint selectPoint;

        private Tracker basePointTracker;
        /// <summary>
        /// Captures the tracker's layout and paper position right after it is created in
        /// OnInitialize, and again each time a base point is picked.
        /// </summary>
        private uint trackerLayoutID;
        private PointF trackerLocation;

        /// <summary>
        /// Base point whose Z gives the fallback base height in AdjustEntity when GetEntityHeight
        /// finds no height on adjustEntity.
        /// </summary>
        private Point adjustPoint;
        /// <summary>
        /// Route chosen as the height reference, either the first route in SetBaseTracker or the
        /// route nearest a picked point. GetEntityHeight reads its parameters.
        /// </summary>
        private FacilityEntity adjustEntity;

        /// <summary>
        /// Non-null only while the panel's sleeve expansion is on. UpdateSelected fills it and
        /// AdjustEntity then moves the recorded sleeves.
        /// </summary>
        private FindSleeveInfos findSleeveInfos;

        public Tilt45()
            : base()
        {
            EnabledChangeFlag = true;
        }

        /// <summary>
        /// Enabled when nothing is selected, so routes can be picked inside the command. With a
        /// selection, it is enabled only if at least one item is a route FacilityEntity that is not
        /// a unit chart, and the scan stops at the first match.
        /// </summary>
        public static void OnCommandStatus(SelectEntity selectEntity, CommandStatus status)
        {
            status.Exists = true;
            status.Enabled = false;
            if (selectEntity.Count > 0)
            {
                int index = 0;
                while (index < selectEntity.Count)
                {
                    FacilityEntity entity = selectEntity.get_Item(index).Entity as FacilityEntity;
                    if (entity != null && !entity.IsUnitChart() && entity.IsRoute())
                    {
                        status.Enabled = true;
                        break;
                    }
                    ++index;
                }
            }
            else
            {
                status.Enabled = true;
            }
        }

        public override bool OnInitialize(string[] cmd, string[] args, SelectEntity selectEntity)
        {
            // A selection that exists at start means the command works on it once and ends after
            // the first commit.
            ObjectStart = selectEntity.Count > 0;
            EnterByObjectStart = false;
            this.selectEntity = selectEntity;

            // cmd[3] picks the panel mode: "Duct" or "Electric", and "Pipe" for any other value or
            // when fewer than four parts are given.
            string panelMode = "Pipe";
            if (cmd.Length >= 4)
            {
                if (cmd[3] == "Duct")
                {
                    panelMode = "Duct";
                }
                else if (cmd[3] == "Electric")
                {
                    panelMode = "Electric";
                }
            }
            // The three panels all report edits through Panel_Changed, so any change in height,
            // angle or mode re-runs the preview.
            panel = new Tilt45Panel(FloorHeightSetting, this.Settings, panelMode);
            panel.Enter += new EventHandler(Panel_Enter);
            panel.Panel_Changed += new EventHandler(Panel_Changed);

            fModepanel = new SelectFacilityModePanel(true);
            fModepanel.Panel_Changed += new EventHandler(Panel_Changed);

            AddPanel(panel, 10);

            anglePanel = new Tilt45AnglePanel(panelMode);
            anglePanel.AngleTextChanged += new EventHandler(Panel_Changed);
            AddPanel(anglePanel, 10);

            AddPanel(fModepanel, 10);

            if (ObjectStart)
            {
                fModepanel.ExpandEntity = true;
            }

            basePointTracker = new Tracker();
            AddTracker(basePointTracker);
            // In relative mode no base point is needed, so the tracker starts hidden.
            basePointTracker.Visible = !panel.RelativeMode;
            Tracker tracker = basePointTracker;
            trackerLayoutID = tracker.LayoutID;
            trackerLocation = tracker.PaperPoint;

            selectPoint = new SelectPoint();

            fModepanel.SaveExpand();
            GC.KeepAlive(this);
            return true;
        }

        public override void OnStart()
        {
            // When the named debug switch is set, the preview draws rubber entities in colour.
            if (Application.get_Debug("ラバー色表示"))
            {
                RubberColorInRubberEntities = true;
            }
            this.adjustEntity = null;

            OperationMessage = "ルートを選択します";
            if (ObjectStart)
            {
                // With a preselected route set the preview is built at once. Otherwise SelectItem
                // waits for the user to pick routes.
                OnSelectChangedEntity();
            }
            else
            {
                SelectItem = selectEntity;
            }
        }
        public override void OnEnd()
        {
            selectPoint.Clear();
            // Entities the command did not gather itself are left selected for the caller.
            if (!ObjectStart)
            {
                selectEntity.Clear();
            }
            ClearDummySelectEntity();
        }

        public override void OnModeChanged()
        {
            CancelUpdateEntities();
            selectEntity.Clear();
            selectPoint.Clear();
            GC.KeepAlive(this);
        }

        public override void OnEnter()
        {
            // Enter with nothing picked in interactive mode simply ends the command.
            if (!ObjectStart && this.SelectItem == selectEntity && selectEntity.Count == 0)
            {
                this.CommandEnd();
            }
            else
            {
                // ReviseHalf normalises the angle only for this zero test. AdjustEntity repeats
                // the same test, but MoveContainer receives the raw panel angle.
                double revisedAngle = Angle.ReviseHalf(anglePanel.Angle);
                // 0度は処理できない。
                if (Calc.IsNearZero(revisedAngle))
                {
                    Application.Message.Error("処理できない角度が入力されています。");
                    GC.KeepAlive(this);
                    return;
                }

                // Cancel drops the preview so that AdjustEntity rebuilds it from the stored
                // entities, and Flush then commits that rebuilt result as one undoable step.
                CancelUpdateEntities();
                AdjustEntity();
                FlushUpdateEntities();

                Calc_UpdateLiftingHeight();
                Calc_UpdateStaticPressure();

                // Clearing state here lets an interactive session start on the next route. In
                // ObjectStart mode the command ends instead.
                this.selectEntity.Clear();
                this.selectPoint.Clear();
                ClearDummySelectEntity();
                entities = null;

                basePointTracker.Visible = false;

                if (ObjectStart) {
                    this.CommandEnd();
                }
            }
        }

        public override void OnEnterStatus(CommandStatus status)
        {
            // Enter is blocked while a base point is being picked, so a commit cannot run halfway
            // through picking a point.
            status.Enabled = this.SelectItem == this.selectPoint ? false : true;
            GC.KeepAlive(this);
        }

        public override void OnBack()
        {
            CancelUpdateEntities();

            // Back first leaves base-point picking and returns to route selection. Otherwise it
            // undoes the last commit, and ends the command only when nothing has been committed
            // yet.
            if (!ObjectStart && this.SelectItem == this.selectPoint)
            {
                this.SelectItem = selectEntity;
                selectEntity.Clear();
                basePointTracker.Visible = false;
                OperationMessage = "ルートを選択します";
            }
            else
            {
                if (this.FlushCount > 0)
                {
                    Undo();
                }
                else {
                    this.CommandEnd();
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
            Tilt45ContextPanel cp = new Tilt45ContextPanel(this.panel, this.anglePanel, this.fModepanel);
            contextForm.Panel = cp;
            GC.KeepAlive(this);
        }

        public void ClickContextMenuItem(object sender, EventArgs e)
        {
            // Commits like OnEnter but skips its zero-angle message. AdjustEntity still returns
            // without change for a near-zero angle, so only the height recalculations run in that
            // case.
            CancelUpdateEntities();
            AdjustEntity();
            FlushUpdateEntities();

            Calc_UpdateLiftingHeight();
            Calc_UpdateStaticPressure();

            this.selectEntity.Clear();
            ClearDummySelectEntity();
            entities = null;

            basePointTracker.Visible = false;

            if (ObjectStart)
            {
                this.CommandEnd();
            }
        }

        public void ClickAboutChangeSelectedOnly(object sender, EventArgs e)
        {
            // Only a CheckBox sender changes the expand flag, and any other sender is ignored.
            CheckBox checkBox = sender as CheckBox;
            if (checkBox != null)
            {
                fModepanel.ExpandEntity = checkBox.Checked;
            }
            GC.KeepAlive(this);
        }

        public override bool OnSelectingEntity(DbEntity entity)
        {
            // Lets any FacilityEntity that is not a unit chart be picked. The route check happens
            // later, in SetBaseTracker and OnSelectChangedPoint.
            FacilityEntity fe = entity as FacilityEntity;
            if (fe != null && !fe.IsUnitChart())
            {
                return true;
            }
            GC.KeepAlive(this);
            return false;
        }
        public override void OnSelectChangedEntity()
        {
            // Every selection change discards the current preview before rebuilding it.
            CancelUpdateEntities();
            if (selectEntity.Count == 0)
            {
                basePointTracker.Visible = false;
                ClearDummySelectEntity();
            }
            else
            {
                DbEntities entities = GetEntities(selectEntity);
                this.entities = entities;
                // adjustEntity is reset so SetBaseTracker picks a new reference route. In relative
                // mode it stays null and GetEntityHeight has nothing to read.
                this.adjustEntity = null;

                if (entities.Count > 0 && !panel.RelativeMode)
                {
                    SetBaseTracker();
                }
                AdjustEntity();
            }

            Invalidate();
        }

        public override void OnSelectChangedPoint()
        {
            if (selectPoint.Count == 0)
            {
                GC.KeepAlive(this);
                return;
            }

            // In relative mode the picked point is not used as a base, and SelectItem stays on the
            // point picker.
            if (panel.RelativeMode)
            {
                // 相対高さ入力モードのときは、基準座標設定は行わない
                basePointTracker.Visible = true;
                return;
            }

            // 装置選択がなされている
            SelectedPoint selected = selectPoint[selectPoint.Count - 1];

            // 位置を選択したビューポートで取得する
            Point paperPoint = selected.Viewport.PointToPaper(selected.Point);

            // 選択された位置(ModelViewport)に最も距離が近いルートを選択する
            double near = 0.0;
            // equalFlag marks the first route found, which seeds near. A later route replaces it
            // when its projected paper distance is smaller, or unconditionally when the set holds
            // a single entity.
            bool equalFlag = true;
            adjustEntity = null;
            foreach (DbEntity e in entities.Values)
            {
                var fe = e as FacilityEntity;
                if (fe != null && fe.IsRoute())
                {
                    ContainerNode cn = fe.GetContainerNode();
                    if (cn != null)
                    {
                        Line line = cn.Movement.GetLine();
                        // Each route's container-node line is projected to the segment point
                        // nearest the pick, then both points are compared in paper space of the
                        // picking viewport. For example, a pick 10 paper units from route A's
                        // segment and 4 from route B's selects B.
                        Point point = line.ProjectOnSegment(selected.Point);
                        Point p = selected.Viewport.PointToPaper(point);
                        if (equalFlag)
                        {
                            near = p.DistanceXY(paperPoint);
                            equalFlag = false;
                            adjustEntity = fe;
                        }
                        else if (paperPoint.DistanceXY(p) < near || entities.Count == 1)
                        {
                            near = p.DistanceXY(paperPoint);
                            adjustEntity = fe;
                        }
                    }
                }
            }

            // 基準点提示枠を表示するビューポートを選択する
            basePointTracker.Visible = true;
            selectPoint.CursorName = "";
            // The picked model point becomes the base point, so its Z replaces the one from
            // SetBaseTracker in the fallback height.
            this.adjustPoint = selected.Point;
            // 基準点提示枠を表示するビューポートを選択する
            basePointTracker.LayoutID = selected.Layout.ID;
            basePointTracker.Viewport = selected.Viewport;
            basePointTracker.Point = selected.Point;
            basePointTracker.Offset.Width = 0;
            basePointTracker.Offset.Height = 0;
            Tracker tracker = basePointTracker;
            trackerLayoutID = tracker.LayoutID;
            trackerLocation = tracker.PaperPoint;

            // 基準座標選択から装置選択へ戻す
            this.SelectItem = selectEntity;
            CancelUpdateEntities();
            AdjustEntity();
        }

        public void Panel_Enter(object sender, EventArgs e)
        {
            OnEnter();
        }

        public void Panel_Changed(object sender, EventArgs e)
        {
            // Runs only after a selection has produced entities, so edits made before any route is
            // picked change nothing.
            DbEntities entities = this.entities;
            if (entities != null && entities.Count > 0)
            {
                CancelUpdateEntities();
                if (!panel.RelativeMode)
                {
                    basePointTracker.Visible = true;
                    // A base point is set up only if none is chosen yet, so switching back from
                    // relative mode keeps a point picked earlier.
                    if (adjustEntity == null)
                    {
                        SetBaseTracker();
                    }
                }
                else
                {
                    basePointTracker.Visible = false;
                }
                AdjustEntity();
            }
        }

        public override void OnChangeFlag()
        {
            SelectFacilityModePanel fmp = fModepanel;
            if (fmp != null)
            {
                // Toggles the expand flag, the same flag that the checkbox handler sets.
                fModepanel.ExpandEntity = fmp.ExpandEntity == false ? true : false;
            }
            GC.KeepAlive(this);
        }

        /// <summary>
        /// Returns null for a null entity or a zero id. An exact SingleLine is expanded to the
        /// entities its ids name, skipping ids already collected and ones FindEntity cannot
        /// resolve. Every add depends on the original entity's IsStatusNormal, not on that of the
        /// found entity.
        /// </summary>
        private DbEntities GetEntities(DbEntity entity, uint id)
        {
            // 装置選択に従い、選択対象の配管IDのみ調べる
            if (entity != null && id != 0)
            {
                // 戻り値となる配管エンティティ
                DbEntities entities = new DbEntities();

                if (entity.GetType() == typeof(SingleLine))
                {
                    List<uint> ids = ((SingleLine)entity).GetSingleLineIDs(id);
                    if (ids != null)
                    {
                        foreach (uint i in ids)
                        {
                            if (!entities.Contains(i))
                            {
                                DbEntity e = FindEntity(i);
                                if (e != null && entity.IsStatusNormal)
                                {
                                    entities.Add(e);
                                }
                            }
                        }
                    }
                    else if (entity.IsStatusNormal)
                    {
                        entities.Add(entity);
                    }
                }
                else if (entity.IsStatusNormal)
                {
                    entities.Add(entity);
                }

                GC.KeepAlive(this);

                return entities;
            }
            return null;
        }

        /// <summary>
        /// Unlike the overload above, an exact SingleLine whose id list is null adds nothing, and
        /// status is not checked. Other entities are added without a duplicate check.
        /// </summary>
        private DbEntities GetEntities(SelectEntity selectEntity)
        {
            // 戻り値となる配管エンティティ
            DbEntities entities = new DbEntities();

            // 処理を絞るために、選択されたエンティティの配管部分を除いた
            // エンティティのIDリストを配管ＩＤごとに取得する。
            foreach (SelectedEntity selected in selectEntity.Items)
            {
                if (selected.Entity.GetType() == typeof(SingleLine))
                {
                    // The ids depend on the viewport the item was selected in, so the same line
                    // picked in two viewports can yield different parts.
                    List<uint> ids = ((SingleLine)selected.Entity).GetSingleLineIDs(selected.Viewport.ID);
                    if (ids != null)
                    {
                        foreach (uint i in ids)
                        {
                            if (!entities.Contains(i))
                            {
                                DbEntity e = FindEntity(i);
                                if (e != null)
                                {
                                    entities.Add(e);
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

            GC.KeepAlive(this);

            return entities;
        }

        private void AdjustEntity()
        {
            // A near-zero angle makes the preview a no-op, leaving entities as they were after the
            // cancel.
            double revisedAngle = Angle.ReviseHalf(this.anglePanel.Angle);

            // 0度は処理できない。
            if (Calc.IsNearZero(revisedAngle))
            {
                GC.KeepAlive(this);
                return;
            }

            // Rebuilds entities from the current selection and panel flags before grouping, so
            // each preview reflects the latest settings.
            UpdateSelected();

            var containers = Container.GetContainerEntities(entities);

            // With machine separation on, each container is split around its selected entities,
            // and the grouping is rebuilt because container ids may change.
            if (fModepanel.MachineSeparate)
            {
                foreach (uint containerId in containers.Keys)
                {
                    Container container = FindEntity(containerId) as Container;
                    if (container != null)
                    {
                        container.SeparateContainer(containers[containerId]);
                    }
                }
                containers = Container.GetContainerEntities(entities);
            }

            foreach (uint containerId in containers.Keys)
            {
                Container container = FindEntity(containerId) as Container;
                if (container != null)
                {
                    DbEntities ents = containers[containerId];
                    double addHeight;
                    if (panel.RelativeMode)
                    {
                        addHeight = panel.RelativeHeight;
                    }
                    else
                    {
                        // In absolute mode the lift is target height minus base height. The
                        // adjustPoint Z is used unless the reference route reports a height. For
                        // example, a target of 3000 with a route height of 2200 gives a lift of
                        // 800.
                        double baseHeight = adjustPoint.Z;
                        addHeight = panel.Height - baseHeight;
                        double height;
                        if (GetEntityHeight(out height))
                        {
                            addHeight = panel.Height - height;
                        }
                    }
                    double angle = anglePanel.Angle;
                    // A zero lift skips the container entirely, including the angle handling in
                    // MoveContainer.
                    if (!Calc.IsNearZero(addHeight))
                    {
                        // Extra route entities from the module container are added before moving,
                        // so they move up together with the selected routes.
                        ents.Add(container.Tilt45_AddRouteByModuleContainer(ents));
                        MoveArg me = new MoveArg();
                        me.MoveVector = new Point(0, 0, addHeight);
                        // ルートを上げる
                        foreach (DbEntity e in ents.Values)
                        {
                            var m = e as IMove;
                            if (m != null)
                            {
                                m.Move(me);
                            }
                        }
                        // CommandName is set only for the duration of MoveContainer and reset
                        // afterwards.
                        container.CommandName = "Tilt45";
                        container.MoveContainer(ents, me.MoveVector, null, false, false, false, false, angle, false, false, false, true);
                        container.CommandName = "";
                    }
                }
            }

            if (this.findSleeveInfos != null)
            {
                // Sleeves recorded by UpdateSelected are moved once after all containers, using
                // Point.ZVector as the move argument.
                Point move = Point.ZVector;
                this.MoveSleeveEntitiesByRoutes(this.findSleeveInfos, move);
            }

            GC.KeepAlive(this);
        }

        private void SetBaseTracker()
        {
            // Picks the first route in the selection as the reference. A SingleLine gives its
            // StartPoint, and other routes give the start of their container-node line.
            adjustEntity = null;
            DbEntities pentities = GetEntities(selectEntity);
            if (pentities != null && pentities.Count > 0)
            {
                foreach (DbEntity entity in pentities.Values)
                {
                    FacilityEntity e = entity as FacilityEntity;
                    if (e != null && e.IsRoute())
                    {
                        ContainerNode cn = e.GetContainerNode();
                        Point point = new Point();
                        if (e.GetType() == typeof(SingleLine))
                        {
                            point = ((SingleLine)e).StartPoint;
                        }
                        else
                        {
                            if (cn != null)
                            {
                                Line line = cn.Movement.GetLine();
                                point = line.S;
                            }
                            else
                            {
                                // A non-SingleLine route without a container node stops the whole
                                // search, leaving no reference route and the tracker unchanged.
                                GC.KeepAlive(this);
                                break;
                            }
                        }
                        this.adjustPoint = point;
                        this.adjustEntity = e;
                        basePointTracker.Visible = true;
                        basePointTracker.ClientColorNo = SystemColorNo.PipeCommandTrackerClient;
                        basePointTracker.CursorName = "MoveBasePoint";
                        basePointTracker.ToolTipText = "基準点を変更します。";
                        // The Clicked handler is added on every call that finds a route.
                        basePointTracker.Clicked += new TrackerEventHandler(TrackerClickedEvent);
                        // The tracker is placed in the layout and viewport of the first selected
                        // item, whatever route was chosen.
                        Layout layout = selectEntity.get_Item(0).Layout;
                        basePointTracker.LayoutID = layout.ID;
                        Viewport viewport = selectEntity.get_Item(0).Viewport;
                        basePointTracker.Viewport = viewport;
                        basePointTracker.Point = point;
                        break;
                    }
                }
            }
            GC.KeepAlive(this);
        }

        private void TrackerClickedEvent(Tracker tracker, TrackerEventArgs e)
        {
            // Clicking the tracker switches input to point picking, which OnSelectChangedPoint
            // then handles.
            this.SelectItem = selectPoint;
            basePointTracker.Visible = false;
            selectPoint.CursorName = "SelectPointMoveBasePoint";
            OperationMessage = "基準座標を指定してください";
            Invalidate();
        }
        
        private void UpdateSelected()
        {
            this.entities = GetEntities(selectEntity);

            // When expansion is off, each container adds the entities SameHeight returns for the
            // selected ones.
            if (!fModepanel.ExpandEntity)
            {
                var containers = Container.GetContainerEntities(entities);
                foreach (uint containerID in containers.Keys){
                    Container container = FindEntity(containerID) as Container;
                    if (container != null)
                    {
                        DbEntities sameEntities = container.SameHeight(containers[containerID]);
                        if(sameEntities != null){
                            entities.Add(sameEntities);
                        }
                    }
                }
            }

            if (panel.IsSleeveExpand)
            {
                // Sleeve search runs between container buffering calls, and a fresh
                // FindSleeveInfos is stored for AdjustEntity to use.
                BeginBufferingOfContainer();
                FindSleeveInfos info = new FindSleeveInfos();
                this.findSleeveInfos = info;
                entities.Add(FindSleeveEntitiesByRoutes(entities, false, info));
                EndBufferingOfContainer();
            }
            else
            {
                this.findSleeveInfos = null;
            }

            // FindModuleEntities replaces the working set, so everything added above passes
            // through it.
            entities = FindModuleEntities(entities);

            ClearDummySelectEntity();
            // The dummy selection highlights the working set plus its single entities, and it is
            // cleared first so earlier previews do not build up.
            AddDummySelectEntity(entities);
            AddDummySelectEntity(GetSingleEntities(entities));

            
        }

        /// <summary>
        /// Marks the bool return for one-byte marshalling. Returns true only when the chosen height
        /// parameter is non-empty.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        private bool GetEntityHeight(out double height)
        {
            height = 0.0;
            if (adjustEntity != null)
            {
                string value = "";
                // HeightBase chooses the parameter read. Case 1 and any value outside 0 to 6 read
                // nothing, so the method returns false and AdjustEntity keeps the base-point
                // height.
                switch (panel.HeightBase)
                {
                    case 0:
                        adjustEntity.GetParameter("Height", ref value);
                        break;
                    case 1:
                        break;
                    case 2:
                        adjustEntity.GetParameter("TopHeight", ref value);
                        break;
                    case 3:
                        adjustEntity.GetParameter("CenterHeight", ref value);
                        break;
                    case 4:
                        adjustEntity.GetParameter("BottomHeight", ref value);
                        break;
                    case 5:
                        adjustEntity.GetParameter("TopHeightWithInsulation", ref value);
                        break;
                    case 6:
                        adjustEntity.GetParameter("BottomHeightWithInsulation", ref value);
                        break;
                }
                if (!string.IsNullOrEmpty(value))
                {
                    height = StringConvert.ToDouble(value);
                    // value is reused for the floor name. When that floor's level is found (return
                    // of 0 or more), it is added, turning the height into an absolute one. For
                    // example, a height of 500 on a floor at level 3000 gives 3500.
                    if (adjustEntity.GetParameter("BaseFloorName", ref value) && !string.IsNullOrEmpty(value))
                    {
                        double baseHeight = 0.0;
                        if (FloorHeightSetting != null && FloorHeightSetting.GetFloorLevel(value, ref baseHeight) >= 0)
                        {
                            height += baseHeight;
                        }
                    }
                    GC.KeepAlive(this);
                    return true;
                }
            }
            return false;
        }

        private void SetFloor(DbEntities ents)
        {
            // Writes the panel's base floor name to every FacilityEntity in ents, only in absolute
            // mode and only when the name is non-empty.
            Tilt45Panel panelp = panel;
            if (panelp != null && !panelp.RelativeMode)
            {
                string baseFloorName = panel.BaseFloorName;
                if (string.IsNullOrEmpty(baseFloorName))
                {
                    GC.KeepAlive(this);
                    return;
                }
                foreach (DbEntity entity in ents.Values)
                {
                    FacilityEntity facilityEntity = entity as FacilityEntity;
                    if (facilityEntity != null)
                    {
                        facilityEntity.BaseFloorName = baseFloorName;
                    }
                }
                GC.KeepAlive(this);
            }
            else
            {
                GC.KeepAlive(this);
            }
        }
    }
}
