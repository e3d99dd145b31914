/*
 * Runs an interactive command that raises, lowers or levels the height of selected facility
 * entities such as routes and machines, and reassigns their base floor to match. Selection changes
 * feed a preview pipeline. UpdateSelected builds the working set in `entities`, SetBaseTracker or
 * UpdateBasePoint chooses the reference point, AdjustEntity moves everything along Z, and
 * SetRubber labels each straight run with its new height. Each preview first calls
 * CancelUpdateEntities, so it starts from the stored geometry. OnEnter recomputes the preview and
 * commits it with FlushUpdateEntities. RouteDivideClick serializes the state into a divide command
 * key, and OnInitialize's "ReCommand" branch parses it back.
 */
using ValleLia.Databases;
using ValleLia.Drawing;
using ValleLia.Entities;
using ValleLia.Entities.Facility;
using ValleLia.Math;
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
namespace ValleLia.Commands.Facility {
    /// <summary>
    /// A single instance keeps the selection-derived state between callbacks. The fields
    /// `entities`, `baseRoute`, `baseMachine` and `basePoint` are rebuilt on every selection or
    /// panel change, and OnEnter and OnBack reset them. AdjustEntity reads `entities` without a
    /// null check, so it must run only after UpdateSelected has filled the set.
    /// </summary>
    public class AdjustHeight : FacilityCommand {
        private AdjustHeightPanel panel;
        private SelectFacilityModePanel fModepanel;
        private SelectEntity selectEntity;
        private SelectPoint selectPoint;
        private DbEntities entities;
        /// <summary>
        /// Holds vertical edge nodes that UpdateSelected took out of `entities` when vertical
        /// checking is on. AdjustEntity later flags their container nodes before moving the
        /// containers.
        /// </summary>
        private DbEntities removeSelectEtities;
        /// <summary>
        /// This is filled only when OnInitialize receives "TrackerInfo" arguments. OnStart reads it
        /// to place the up/down buttons and to apply the first step.
        /// </summary>
        private TrackerInfo trackerInfo;
        private TrackerButton upTrackerButton;
        private TrackerButton downTrackerButton;
        private bool designMode;
        /// <summary>
        /// Set to +1000 or -1000 in OnInitialize from args[2] when neither the "ReCommand" nor the
        /// "TrackerInfo" form matches.
        /// </summary>
        private double upDoun;
        /// <summary>
        /// Holds the height labels currently added as rubber items. DeleteRubber removes each one
        /// from the view and then empties the list, so labels are never added twice.
        /// </summary>
        private List<RubberOfRouteText> rubber;
        private Tracker basePointTracker;
        /// <summary>
        /// Reference position for absolute, non-same-height moves. The Z offset is computed as
        /// panel.Height + baseHeight - basePoint.Z.
        /// </summary>
        private Point basePoint;
        /// <summary>
        /// Route that supplies the reference height. SetBaseTracker clears `baseMachine` whenever
        /// this is set, so after that call at most one of the two is non-null.
        /// </summary>
        private Entities.Facility.FacilityEntity baseRoute;
        /// <summary>
        /// The last base position, in model coordinates, chosen by a pick or by SetBaseTracker.
        /// OnSelectChangedEntity passes it back to UpdateBasePoint so the base can be re-resolved
        /// against a changed selection.
        /// </summary>
        private Point lastSelectPoint;
        private Entities.Facility.FacilityEntity baseMachine;
        /// <summary>
        /// Non-null only while the panel's sleeve expansion is on. AdjustEntity fills it before
        /// moving and uses it to move the sleeves afterwards.
        /// </summary>
        private CommandCommon.FindSleeveInfos findSleeveInfos;
        /// <summary>
        /// Created only by CreateDivideToMoveTracker. The hidden tracker marks the current target
        /// entity, and each tracker's Name holds an entity ID as text.
        /// </summary>
        private List<Tracker> trackerList;
        /// <summary>
        /// Points parsed from the "DividePoints" section of the re-command arguments.
        /// DivideForAdjustEntity uses them to split routes.
        /// </summary>
        private PointArray dividePoints;
        /// <summary>
        /// Position written into the divide command key. It is set from the selection by
        /// GetMouseSearchPoint, parsed back from args[4], or moved to a clicked divide tracker.
        /// </summary>
        private Point mouseSearchPoint;
        /// <summary>
        /// Set by RouteDivideClick so that OnEnd leaves the selection in place for the command
        /// launched next.
        /// </summary>
        private bool runDivide;
        /// <summary>
        /// Turning EnabledChangeFlag on lets the host call OnChangeFlag, which toggles the expand
        /// option of the mode panel.
        /// </summary>
        public AdjustHeight() : base() {
            EnabledChangeFlag = true;
        }
        /// <summary>
        /// The command is always reported as existing. It is enabled when nothing is selected, or
        /// when at least one selected item is a facility entity that is not a unit chart. For
        /// example, a selection holding only a unit chart and a non-facility entity leaves it
        /// disabled.
        /// </summary>
        public static void OnCommandStatus(SelectEntity selectEntity, Tools.CommandStatus status) {
            status.Exists = true;
            status.Enabled = false;
            if (selectEntity.Count > 0) {
                for (int i = 0; i < selectEntity.Count; i++) {
                    Entities.Facility.FacilityEntity fent = selectEntity.get_Item(i).Entity as Entities.Facility.FacilityEntity;
                    if (fent != null) {
                        if (fent.IsUnitChart()) {
                            continue;
                        }
                        status.Enabled = true;
                        break;
                    }
                }
            } else {
                status.Enabled = true;
            }
        }
        /// <summary>
        /// Reads the argument forms first, because they decide the design mode, the tracker info
        /// and the index of the restored expand flag that later steps use. It then builds the
        /// panels and the base-point tracker. The "ReCommand" form needs more than seven arguments.
        /// The "TrackerInfo" form reads a viewport ID, a point, an angle and an "Up" flag from
        /// args[2] to args[5]. Any other form with more than two arguments reads the direction from
        /// args[2] and turns design mode on when args[1] is "Design".
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        public override bool OnInitialize(string[] cmd, string[] args, SelectEntity selectEntity) {
            // A non-empty preselection switches the command into object-start mode. In that mode
            // OnStart previews at once, OnEnter ends the command after one commit, and OnEnd keeps
            // the selection.
            ObjectStart = selectEntity.Count > 0;
            EnterByObjectStart = false;
            this.selectEntity = selectEntity;
            designMode = false;
            int offset = 0;
            // CreateDivideToMoveTracker returns the index just past the entity ID list. For
            // example, with two IDs at args[6] and args[7] it returns 8, and the expand flag is
            // read from args[8] below.
            if (args.Length > 7 && args[1] == "ReCommand") {
                offset = CreateDivideToMoveTracker(args);
            } else if (args.Length >= 5 && args[1] == "TrackerInfo") {
                trackerInfo = new TrackerInfo();
                trackerInfo.ViewportID = StringConvert.ToUInt32(args[2]);
                trackerInfo.Point = Point.Parse(args[3]);
                trackerInfo.Angle = StringConvert.ToDouble(args[4]);
                trackerInfo.Up = args[5] == "Up";
            } else if (args.Length > 2) {
                if (args[2] == "Up") {
                    upDoun = 1000;
                } else {
                    upDoun = -1000;
                }
                if (args[1] == "Design") {
                    designMode = true;
                }
            }
            rubber = new List<RubberOfRouteText>();
            panel = new AdjustHeightPanel(FloorHeightSetting, Settings);
            panel.VisibleCheckSlope(true);
            panel.CheckSlope = true;
            fModepanel = new SelectFacilityModePanel(false);
            // In design mode neither panel is added to the host, but both are still created and
            // wired because later code reads their properties unconditionally.
            if (!designMode) {
                AddPanel(panel, 10);
                AddPanel(fModepanel, 10);
            }
            SetPanel();
            int len = args.Length;
            // When returning from the divide command, the expand flag saved in the key is
            // restored. Otherwise a preselection that has not already turned expansion on lets
            // IsPanalChecked decide from how the selected entities are spread over containers.
            if (len > 7 && len > offset && args[1] == "ReCommand") {
                fModepanel.ExpandEntity = StringConvert.ToBoolean(args[offset]);
            } else if (!fModepanel.ExpandEntity && ObjectStart) {
                fModepanel.ExpandEntity = IsPanalChecked(selectEntity.GetEntities());
            }
            fModepanel.SaveExpand();
            // The rooting mode stays enabled in absolute mode. In either relative mode it follows
            // the slope check, which matches the rule SetPanel applies on later panel changes.
            if (!panel.RelativeMode && !panel.WRelativeMode) {
                fModepanel.EnabledRootingMode = true;
            } else {
                fModepanel.EnabledRootingMode = panel.CheckSlope;
            }
            panel.Panel_Changed += Panel_Changed;
            panel.Enter += Panel_Enter;
            panel.Loop_Enter += Panel_LoopEnter;
            panel.SpuitButtonClick += SpuitButtonClick;
            panel.RouteDivide += RouteDivideClick;
            fModepanel.Panel_Changed += Panel_Changed;
            selectPoint = new SelectPoint();
            // Clicking this tracker goes through TrackerClickedEvent. Because its name matches
            // neither button name, the click switches selection into point-picking mode for a new
            // base position.
            basePointTracker = new Tracker();
            basePointTracker.Name = "BasePoint";
            basePointTracker.ClientColorNo = Tools.SystemColorNo.BasePointTracker;
            basePointTracker.CursorName = "MoveBasePoint";
            basePointTracker.ToolTipText = "高さを変更する基準位置を変更します";
            basePointTracker.Clicked += TrackerClickedEvent;
            AddTracker(basePointTracker);
            // The route-divide button starts disabled and is enabled once any selected facility
            // entity is a route. The same test is repeated whenever the selection changes.
            panel.EnableFlatButtonRouteDivide = false;
            foreach (DbEntity ent in this.selectEntity.GetEntities()) {
                Entities.Facility.FacilityEntity fent = ent as Entities.Facility.FacilityEntity;
                if (fent != null) {
                    if (fent.IsRoute()) {
                        panel.EnableFlatButtonRouteDivide = true;
                        break;
                    }
                }
            }
            // The search point is computed only for a non-empty selection. Otherwise it keeps the
            // value that CreateDivideToMoveTracker may already have parsed.
            if (this.selectEntity.Items.Count > 0) {
                Point searchPoint = GetMouseSearchPoint(this.selectEntity.Items);
                mouseSearchPoint = searchPoint;
            }
            // GC.KeepAlive(this) keeps this instance reachable until this point in the method. The
            // same call ends most methods below.
            GC.KeepAlive(this);
            return true;
        }
        public override void OnStart() {
            // When the named debug switch is on, rubber entities are drawn in their rubber colour.
            if (Application.get_Debug("ラバー色表示")) {
                RubberColorInRubberEntities = true;
            }
            // With a preselection the preview is built immediately and the host's entity selection
            // is turned off by clearing SelectItem. Otherwise the command waits for the user to
            // pick entities.
            if (ObjectStart) {
                SelectItem = null;
                OnSelectChangedEntity();
                TrackerInfo info = trackerInfo;
                if (info != null) {
                    uint viewportID = info.ViewportID;
                    Viewport viewport = Viewports[viewportID];
                    if (viewport != null) {
                        int index = 0;
                        // Creates exactly two button trackers. Index 0 is the up button, offset by
                        // +24 along X, and index 1 is the down button, offset by -24. Both are
                        // offset by -24 along Y and rotated by the stored angle. They are kept in
                        // fields so Panel_Changed can show or hide them.
                        do {
                            TrackerButton tracker = new TrackerButton();
                            tracker.Name = index == 0 ? "UpButton" : "DownButton";
                            tracker.LayoutID = viewport.LayoutID;
                            tracker.Viewport = viewport;
                            tracker.Point = trackerInfo.Point;
                            int x = 24;
                            if (index != 0) {
                                x = -x;
                            }
                            tracker.SetOffset(x, -24, trackerInfo.Angle, true);
                            tracker.Image = Application.Images.GetSmallIcon(index == 0 ? "HeightUp" : "HeightDn");
                            tracker.SetButton(22, 22, true);
                            tracker.ToolTipText = index == 0 ? "上がる" : "下がる";
                            tracker.EnabledDoubleClick = true;
                            tracker.Clicked += TrackerClickedEvent;
                            AddTracker(tracker);
                            if (index == 0) {
                                upTrackerButton = tracker;
                            } else {
                                downTrackerButton = tracker;
                            }
                            index++;
                        } while (index < 2);
                        // The buttons step the height relative to the current one, so
                        // WRelativeMode is switched on first. The first step is then applied by
                        // calling the panel's own up or down handler, as if that button had been
                        // clicked.
                        panel.WRelativeMode = true;
                        if (trackerInfo.Up) {
                            panel.flatButtonUp_ButtonClick(panel, EventArgs.Empty);
                        } else {
                            panel.flatButtonDn_ButtonClick(panel, EventArgs.Empty);
                        }
                    }
                }
            } else {
                OperationMessage = "高さを変更するルートを選択します";
                SelectItem = selectEntity;
            }
        }
        /// <summary>
        /// The selection is cleared only when the user built it inside this command and no divide
        /// hand-over is pending. Otherwise the host or the next command still needs it.
        /// </summary>
        public override void OnEnd() {
            if (!ObjectStart && !runDivide) {
                selectEntity.Clear();
            }
            base.ClearDummySelectEntity();
            basePointTracker.Visible = false;
        }
        public override void OnModeChanged() {
            selectEntity.Clear();
            GC.KeepAlive(this);
        }
        /// <summary>
        /// Committing recomputes the preview from the stored state: cancel the pending update,
        /// apply AdjustEntity, update volume data, then flush. Lifting height and static pressure
        /// are recalculated only after the flush, so they see the moved geometry. All per-selection
        /// state is then reset so the next pick starts clean. In object-start mode the command ends
        /// after this single commit.
        /// </summary>
        public override void OnEnter() {
            if (selectEntity.Count == 0) {
                CommandEnd();
            } else {
                CancelUpdateEntities();
                AdjustEntity();
                Calc_UpdateVolumeData(2, entities);
                FlushUpdateEntities();
                Calc_UpdateLiftingHeight();
                Calc_UpdateStaticPressure();
                selectEntity.Clear();
                selectPoint.Clear();
                ClearDummySelectEntity();
                DeleteRubber();
                entities = null;
                removeSelectEtities = null;
                basePointTracker.Visible = false;
                baseRoute = null;
                baseMachine = null;
                panel.EnableFlatButtonRouteDivide = false;
                SelectItem = selectEntity;
                if (ObjectStart) {
                    CommandEnd();
                }
            }
        }
        public override void OnEnterStatus(Tools.CommandStatus status) {
            status.Enabled = true;
            GC.KeepAlive(this);
        }
        /// <summary>
        /// Back has three layers. It leaves point picking and returns to entity selection. With a
        /// working set it first lets the panel consume the step, which only refreshes the preview,
        /// and otherwise drops the whole selection. It then undoes the last flush if one exists, or
        /// ends the command, asking the host to reselect when the command started from a
        /// preselection.
        /// </summary>
        public override void OnBack() {
            if (SelectItem == selectPoint) {
                basePointTracker.Visible = true;
                SelectItem = selectEntity;
                OperationMessage = "高さを変更するルートを選択します";
            } else {
                if (entities != null) {
                    if (panel.CallOnBack()) {
                        OnSelectChangedEntity();
                        GC.KeepAlive(this);
                        return;
                    } else {
                        selectEntity.Clear();
                        selectPoint.Clear();
                        ClearDummySelectEntity();
                        DeleteRubber();
                        entities = null;
                        removeSelectEtities = null;
                        SelectItem = selectEntity;
                        basePointTracker.Visible = false;
                        baseRoute = null;
                        baseMachine = null;
                        panel.EnableFlatButtonRouteDivide = false;
                    }
                }
                if (FlushCount > 0) {
                    Undo();
                } else {
                    if (ObjectStart) {
                        ReSelectOnEnd = true;
                    }
                    CommandEnd();
                }
            }
        }
        public override void OnBackStatus(Tools.CommandStatus status) {
            status.Enabled = true;
            GC.KeepAlive(this);
        }
        /// <summary>
        /// The context panel wraps both panels and is shown only while entities are being selected.
        /// During base-point picking no panel is attached.
        /// </summary>
        public override void OnShownContextForm(ContextForm contextForm) {
            AdjustHeightContextPanel adjHeightContextPanel;
            if (SelectItem != selectPoint) {
                adjHeightContextPanel = new AdjustHeightContextPanel(panel, fModepanel);
                adjHeightContextPanel.SpuitButtonClick += SpuitButtonClick;
                adjHeightContextPanel.RouteDivide += RouteDivideClick;
                adjHeightContextPanel.EnableFlatButtonRouteDivide = panel.EnableFlatButtonRouteDivide;
                contextForm.Panel = adjHeightContextPanel;
            }
            GC.KeepAlive(this);
        }
        /// <summary>
        /// Only facility entities that are not unit charts can be picked, which matches the
        /// enabling rule in OnCommandStatus.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        public override bool OnSelectingEntity(DbEntity entity) {
            Entities.Facility.FacilityEntity fent = entity as Entities.Facility.FacilityEntity;
            if (fent != null) {
                if (!fent.IsUnitChart()) {
                    GC.KeepAlive(this);
                    return true;
                }
            }
            GC.KeepAlive(this);
            return false;
        }
        /// <summary>
        /// The stored geometry is restored first so the preview never stacks on a previous preview.
        /// The base tracker is hidden and shown again only when it applies, which is in absolute
        /// mode without same height. If a base route or machine already exists, the last picked
        /// point is re-resolved against the new working set instead of choosing a fresh base.
        /// </summary>
        public override void OnSelectChangedEntity() {
            CancelUpdateEntities();
            basePointTracker.Visible = false;
            UpdateSelected();
            if (panel.HeightMode) {
                if (!panel.SameHeightMode) {
                    if (baseRoute == null && baseMachine == null) {
                        SetBaseTracker();
                    } else {
                        UpdateBasePoint(lastSelectPoint, baseMachine);
                    }
                }
            }
            AdjustEntity();
            panel.EnableFlatButtonRouteDivide = false;
            foreach (DbEntity ent in selectEntity.GetEntities()) {
                Entities.Facility.FacilityEntity fent = ent as Entities.Facility.FacilityEntity;
                if (fent != null) {
                    if (fent.IsRoute()) {
                        panel.EnableFlatButtonRouteDivide = true;
                        break;
                    }
                }
            }
            SetRubber();
        }
        /// <summary>
        /// The tracker takes its layout and viewport from the pick before UpdateBasePoint runs,
        /// because UpdateBasePoint reads basePointTracker.Viewport to convert between model and
        /// paper coordinates. After the preview is rebuilt, the point selection is cleared and
        /// entity selection resumes.
        /// </summary>
        public override void OnSelectChangedPoint() {
            if (selectPoint.Count > 0) {
                SelectedPoint sp = selectPoint[0];
                basePointTracker.LayoutID = sp.Layout.ID;
                basePointTracker.Viewport = sp.Viewport;
                CancelUpdateEntities();
                UpdateSelected();
                UpdateBasePoint(sp.Point, sp.Entity);
                AdjustEntity();
                SetRubber();
                selectPoint.CursorName = "";
                selectPoint.Clear();
                SelectItem = selectEntity;
                OperationMessage = "高さを変更するルートを選択します";
            } else {
                basePointTracker.Visible = false;
            }
        }
        /// <summary>
        /// The dropper accepts an entity only if it is neither in the working set nor among the
        /// current selection's entities, so no moved entity can supply its own height. It must also
        /// allow a base floor. Any other key is refused.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        public override bool OnSpuitingEntityHeight(string key, DbEntity entity) {
            if (key == "Command.AdjustHeight.SpuitEntityHeight") {
                if (entities != null) {
                    if (entities.Contains(entity.ID)) {
                        GC.KeepAlive(this);
                        return false;
                    }
                }
                DbEntities fEntities = GetEntities(selectEntity);
                if (fEntities != null) {
                    if (fEntities.Contains(entity.ID)) {
                        GC.KeepAlive(this);
                        return false;
                    }
                }
                if (entity.EnabledBaseFloor) {
                    GC.KeepAlive(this);
                    return true;
                }
            }
            return false;
        }
        /// <summary>
        /// The panel's floor numbering runs opposite to the order index. The code computes
        /// FloorCount - 1 - orderIndex. For example, with 5 floors an order index of 0 gives 4 and
        /// an index of 4 gives 0. An unknown floor name leaves the floor unchanged, but the height
        /// is still taken.
        /// </summary>
        public override void OnSpuitedEntityHeight(string key, string baseFloorName, double height) {
            if (key == "Command.AdjustHeight.SpuitEntityHeight") {
                if (FloorHeightSetting.Contains(baseFloorName)) {
                    int idx;
                    int fIndex = -1 - FloorHeightSetting.GetOrderIndex(baseFloorName);
                    idx = FloorHeightSetting.FloorCount + fIndex;
                    panel.BaseFloorNo = idx;
                }
                panel.HeightValue = height;
                panel.SetSpuitEntityHight(false);
            }
            GC.KeepAlive(this);
        }
        public override void OnCancelSpuitEntityHeight(string key) {
            panel.SetSpuitEntityHight(false);
            GC.KeepAlive(this);
        }
        /// <summary>
        /// Each panel change re-syncs the rooting mode, shows the up/down buttons only in the
        /// WRelative mode, and rebuilds the preview if anything is selected. The base tracker is
        /// hidden first and shown again by OnSelectChangedEntity when it applies. Any running
        /// dropper pick is cancelled.
        /// </summary>
        public void Panel_Changed(object sender, EventArgs e) {
            SetPanel();
            if (upTrackerButton != null) {
                upTrackerButton.Visible = panel.WRelativeMode;
            }
            if (downTrackerButton != null) {
                downTrackerButton.Visible = panel.WRelativeMode;
            }
            basePointTracker.Visible = false;
            if (selectEntity != null) {
                if (selectEntity.Count > 0) {
                    OnSelectChangedEntity();
                }
            }
            CancelSpuit();
        }
        public void Panel_Enter(object sender, EventArgs e) {
            OnEnter();
        }
        /// <summary>
        /// Clearing SelectItem before the refresh turns off the host's interactive selection while
        /// the preview is rebuilt.
        /// </summary>
        public void Panel_LoopEnter(object sender, EventArgs e) {
            SelectItem = null;
            Panel_Changed(sender, e);
        }
        /// <summary>
        /// A second click on the dropper button only resets the panel's dropper state.
        /// </summary>
        public void SpuitButtonClick(object sender, EventArgs e) {
            if (!panel.IsSpuitEntityHeight) {
                StartSpuitEntityHeight("Command.AdjustHeight.SpuitEntityHeight", "高さを取得する要素を選択します。", "Dropper");
                panel.SetSpuitEntityHight(true);
            } else {
                panel.SetSpuitEntityHight(false);
            }
            GC.KeepAlive(this);
        }
        /// <summary>
        /// The command key must be built before CommandEnd, because it reads `entities` and the
        /// selection and also adds the extra working-set entities to the selection. runDivide and
        /// ReSelectOnEnd keep that selection alive through OnEnd for the divide command that
        /// OnCommand then launches.
        /// </summary>
        public void RouteDivideClick(object sender, EventArgs e) {
            runDivide = true;
            ReSelectOnEnd = true;
            string result = CreateCommandKeyForDivideToMove();
            CommandEnd();
            Application.MainForm.OnCommand(result);
            GC.KeepAlive(this);
        }
        /// <summary>
        /// Bound to the host's change-flag action and inverts the expand option. The preview is not
        /// rebuilt here.
        /// </summary>
        public override void OnChangeFlag() {
            if (fModepanel != null) {
                fModepanel.ExpandEntity = !fModepanel.ExpandEntity;
            }
            GC.KeepAlive(this);
        }
        /// <summary>
        /// Base floors are rewritten only in absolute mode and only when a floor name is given.
        /// Relative moves keep each entity's floor. Only facility entities whose status is enabled
        /// are changed.
        /// </summary>
        private void SetFloor(DbEntities ents, string newBaseFloorName) {
            if (panel != null) {
                if (!panel.RelativeMode) {
                    if (!panel.WRelativeMode) {
                        if (!string.IsNullOrEmpty(newBaseFloorName)) {
                            foreach (DbEntity ent in ents.Values) {
                                Entities.Facility.FacilityEntity fent = ent as Entities.Facility.FacilityEntity;
                                if (fent != null && fent.IsStatusEnable) {
                                    fent.BaseFloorName = newBaseFloorName;
                                }
                            }
                            GC.KeepAlive(this);
                            return;
                        }
                    }
                }
            }
            GC.KeepAlive(this);
            return;
        }
        /// <summary>
        /// In absolute mode with a panel floor chosen, the container reports which of its nodes
        /// need a floor change at the given height. Their entities then receive the panel's floor
        /// name through the name-based overload.
        /// </summary>
        private void SetFloor(DbEntities ents, Entities.Facility.Container container, double height) {
            List<ContainerNode> nodes;
            DbEntities entities = null;
            if (panel != null) {
                if (!panel.RelativeMode) {
                    if (!panel.WRelativeMode) {
                        if (!string.IsNullOrEmpty(panel.BaseFloorName)) {
                            nodes = container.GetChangeFloorNodes(ents, height);
                            if (nodes != null) {
                                if (nodes.Count > 0) {
                                    entities = null;
                                    container.GetNodesEntities(nodes, ref entities);
                                    SetFloor(entities, panel.BaseFloorName);
                                }
                            }
                            GC.KeepAlive(this);
                            return;
                        }
                    }
                }
            }
            GC.KeepAlive(this);
            return;
        }
        /// <summary>
        /// Shifts floors by the offset between the panel floor and the base route's floor, clamped
        /// to the floor range. Entities on the base floor take the panel floor directly. For
        /// example, with a base floor index of 1, a panel floor of 3 and an entity on floor 2, the
        /// new index is 2 - 1 + 3 = 4; with four floors it is clamped to 3. A route carries its
        /// bend nodes along so bends and route share one floor, and `floorSet` skips entities
        /// already handled as part of such a group.
        /// </summary>
        private void SetFloorInTheAbsoluteAndNotSameHeight(DbEntities ents, Entities.Facility.Container container, int panelFloorIndex, int baseFloorIndex) {
            double z;
            int ftemp;
            int index;
            string baseFloorName;
            DbEntities r = null;
            DbEntities set1 = null;
            DbEntities set2 = null;
            if (panel != null) {
                if (!panel.RelativeMode) {
                    if (!panel.WRelativeMode) {
                        if (!panel.SameHeightMode) {
                            if (panelFloorIndex >= 0 && baseFloorIndex >= 0) {
                                string baseFName = FloorHeightSetting.get_FloorName(baseFloorIndex);
                                DbEntities floorSet = new DbEntities();
                                foreach (DbEntity ent in ents.Values) {
                                    if (floorSet.Contains(ent.ID)) {
                                        continue;
                                    }
                                    Entities.Facility.FacilityEntity pse = ent as Entities.Facility.FacilityEntity;
                                    if (pse == null) {
                                        continue;
                                    }
                                    if (!pse.IsStatusEnable) {
                                        continue;
                                    }
                                    r = new DbEntities();
                                    r.Add(pse);
                                    if (container != null) {
                                        if (pse.IsRoute()) {
                                            container.GetNodesEntities(container.GetBendRouteNodes(pse), ref r);
                                        }
                                    }
                                    if (pse.BaseFloorName == baseFName) {
                                        if (pse.BaseFloorName != panel.BaseFloorName) {
                                            set1 = new DbEntities();
                                            set1.Add(pse);
                                            if (container != null) {
                                                if (pse.IsRoute()) {
                                                    container.GetNodesEntities(container.GetBendRouteNodes(pse), ref set1);
                                                }
                                            }
                                            SetFloor(set1, panel.BaseFloorName);
                                            floorSet.Add(set1);
                                        }
                                    } else {
                                        z = 0;
                                        // GetFloorLevel returning -1 is treated as an unknown
                                        // floor, and such an entity keeps its floor name.
                                        ftemp = FloorHeightSetting.GetFloorLevel(pse.BaseFloorName, ref z);
                                        if (ftemp != -1) {
                                            index = ftemp - baseFloorIndex + panelFloorIndex;
                                            if (index < 0) {
                                                index = 0;
                                            } else if (index >= FloorHeightSetting.FloorCount) {
                                                index = FloorHeightSetting.FloorCount - 1;
                                            }
                                            baseFloorName = FloorHeightSetting.get_FloorName(index);
                                            if (pse.BaseFloorName != baseFloorName) {
                                                set2 = new DbEntities();
                                                set2.Add(pse);
                                                if (container != null) {
                                                    if (pse.IsRoute()) {
                                                        container.GetNodesEntities(container.GetBendRouteNodes(pse), ref set2);
                                                    }
                                                }
                                                SetFloor(set2, baseFloorName);
                                                floorSet.Add(set2);
                                            }
                                        }
                                    }
                                }
                            }
                            GC.KeepAlive(this);
                            return;
                        }
                    }
                }
            }
            GC.KeepAlive(this);
            return;
        }
        /// <summary>
        /// Applies the same rooting-mode rule as OnInitialize. The byte values only compare the two
        /// flags, so the mode is written only when it differs from the slope check.
        /// </summary>
        private void SetPanel() {
            if (fModepanel != null) {
                if (panel != null) {
                    if (!panel.RelativeMode && !panel.WRelativeMode) {
                        fModepanel.EnabledRootingMode = true;
                    } else {
                        byte enableCheckSlope = (byte)(panel.CheckSlope ? 1 : 0);
                        if ((byte)(fModepanel.EnabledRootingMode ? 1 : 0) != enableCheckSlope) {
                            fModepanel.EnabledRootingMode = panel.CheckSlope;
                        }
                    }
                }
            }
            GC.KeepAlive(this);
        }
        /// <summary>
        /// Returns null for a null entity or a zero viewport ID. A single-line entity is replaced
        /// by the distinct entities it shows in that viewport, skipping IDs that do not resolve.
        /// The entity itself is used when the single line reports no list. Unlike the selection
        /// overload, this one does not filter by status.
        /// </summary>
        private DbEntities GetEntities(DbEntity entity, uint id) {
            if (entity != null) {
                if (id != 0) {
                    DbEntities retSet = new DbEntities();
                    if (entity.GetType() == typeof(Entities.Facility.SingleLine)) {
                        List<uint> tempIDs ;
                        tempIDs = ((Entities.Facility.SingleLine)entity).GetSingleLineIDs(id);
                        if (tempIDs != null) {
                            DbEntity entEntity;
                            foreach (uint entId in tempIDs) {
                                if (retSet.Contains(entId)) {
                                    continue;
                                } else {
                                    entEntity = FindEntity(entId);
                                    if (entEntity != null) {
                                        retSet.Add(entEntity);
                                    }
                                }
                            }
                        } else {
                            retSet.Add(entity);
                        }
                    } else {
                        retSet.Add(entity);
                    }
                    GC.KeepAlive(this);
                    return retSet;
                }
            }
            return null;
        }
        /// <summary>
        /// Expands each selected single line into the entities it represents in its own selection
        /// viewport, without duplicates. Only entities whose status is normal are kept, and a
        /// single line with no ID list adds nothing.
        /// </summary>
        private DbEntities GetEntities(SelectEntity selectEntity) {
            DbEntities entSet = new DbEntities();
            foreach (SelectedEntity selEnt in selectEntity.Items) {
                if (selEnt.Entity.GetType() == typeof(Entities.Facility.SingleLine)) {
                    List<uint> tempIDs ;
                    tempIDs = ((Entities.Facility.SingleLine)selEnt.Entity).GetSingleLineIDs(selEnt.Viewport.ID);
                    if (tempIDs != null) {
                        foreach (uint id in tempIDs) {
                            if (entSet.Contains(id)) {
                                continue;
                            } else {
                                DbEntity entity = FindEntity(id);
                                if (entity != null) {
                                    if (entity.IsStatusNormal) {
                                        entSet.Add(entity);
                                    }
                                }
                            }
                        }
                    }
                } else {
                    if (selEnt.Entity.IsStatusNormal) {
                        entSet.Add(selEnt.Entity);
                    }
                }
            }
            GC.KeepAlive(this);
            return entSet;
        }
        /// <summary>
        /// Applies the height change to the working set in this order: base height, sleeve
        /// collection, optional expansion over junctions, connection ports of neighbouring
        /// chambers, container separation, per-container moves with floor updates, and finally the
        /// sleeves. Rerunning it is correct only after CancelUpdateEntities, since every move is
        /// relative to the current geometry.
        /// </summary>
        private void AdjustEntity() {
            // In absolute, non-same-height mode the base route or machine supplies a reference
            // height for the panel's height base. For a machine, height base 0 is treated as 1.
            double baseHeight = 0;
            if (panel.HeightMode) {
                if (!panel.SameHeightMode) {
                    if (baseRoute != null) {
                        Entities.Facility.FacilityEntity bEntity;
                        bEntity = baseRoute;
                        baseHeight = GetRouteHeightBase(bEntity, panel.HeightBase);
                    } else if (baseMachine != null) {
                        if (panel.HeightBase == 0) {
                            baseHeight = baseMachine.GetBaseHeight(1, 0);
                        } else {
                            baseHeight = baseMachine.GetBaseHeight(panel.HeightBase, 0);
                        }
                    }
                }
            }
            // Sleeve lookup is bracketed by container buffering, and the sleeves found are added
            // to the working set so they are grouped and moved with their routes.
            if (panel.IsSleeveExpand) {
                BeginBufferingOfContainer();
                findSleeveInfos = new CommandCommon.FindSleeveInfos();
                entities.Add(FindSleeveEntitiesByRoutes(entities, false, findSleeveInfos));
                EndBufferingOfContainer();
            } else {
                findSleeveInfos = null;
            }
            DbEntities ents = entities;
            // Without machine separation the set is regrouped per container. In the relative modes
            // the container may widen it across junctions for the given Z shift. The set counts as
            // not expanded when that widening changed the count, and only then are the
            // junction-linked entities added when the expand option is off.
            if (!fModepanel.MachineSeparate) {
                ents = new DbEntities();
                Dictionary<uint, DbEntities> tEnties = ValleLia.Entities.Facility.Container.GetContainerEntities(entities);
                foreach (uint id in tEnties.Keys) {
                    Entities.Facility.Container container = FindEntity(id) as Entities.Facility.Container;
                    if (container != null) {
                        DbEntities newSet;
                        bool expanded = true;
                        if (panel.RelativeMode) {
                            Point movePoint = new Point(0, 0, panel.RelativeHeight);
                            newSet = container.GetEntitiesByJunction(tEnties[id], movePoint, false);
                            expanded = newSet.Count == tEnties[id].Count;
                            ents.Add(newSet);
                        } else if (panel.WRelativeMode) {
                            Point movePoint = new Point(0, 0, panel.WRelativeHeight);
                            newSet = container.GetEntitiesByJunction(tEnties[id], movePoint, false);
                            expanded = newSet.Count == tEnties[id].Count;
                            ents.Add(newSet);
                        } else {
                            ents.Add(tEnties[id]);
                        }
                        if (expanded) {
                            if (!fModepanel.ExpandEntity) {
                                if (!panel.HeightMode || !panel.SameHeightMode) {
                                    ents.Add(container.GetAdjustHeightEntitiesByJunction(tEnties[id]));
                                }
                            }
                        }
                    } else {
                        ents.Add(tEnties[id]);
                    }
                }
                // Entities that are not facility entities are carried over directly into the
                // regrouped set.
                foreach (DbEntity e in entities.Values) {
                    if (!(e is Entities.Facility.FacilityEntity)) {
                        ents.Add(e);
                    }
                }
            }
            Dictionary<uint, DbEntities> cts = ValleLia.Entities.Facility.Container.GetContainerEntities(ents);
            if (!fModepanel.MachineSeparate) {
                if (!fModepanel.ShapeMode) {
                    if (!fModepanel.AngleEnabled) {
                        // With no separation, shape mode or angle, each enabled non-neck route's
                        // run is followed to the chamber or duct box at its end. A box that is not
                        // itself being moved gets its connection port shifted by the same vector,
                        // so the route stays attached.
                        foreach (DbEntity ent in ents.Values) {
                            if (ent.IsStatusEnable) {
                                Entities.Facility.FacilityEntity fent = ent as Entities.Facility.FacilityEntity;
                                if (fent != null) {
                                    if (fent.IsRoute()) {
                                        if (!fent.IsNeck()) {
                                            ContainerNode baseNode = fent.GetContainerNode();
                                            if (baseNode != null) {
                                                if (baseNode.IsRoute()) {
                                                    Point movePoint = new Point();
                                                    // The shift depends on the mode. For example, in
                                                    // absolute mode with Height 2500, base height 0 and
                                                    // basePoint.Z 2000, the shift is +500. In
                                                    // same-height mode each route uses its own reference
                                                    // height plus Height minus its own base Z instead.
                                                    if (panel.RelativeMode) {
                                                        movePoint = new Point(0, 0, panel.RelativeHeight);
                                                    } else if (panel.WRelativeMode) {
                                                        movePoint = new Point(0, 0, panel.WRelativeHeight);
                                                    } else {
                                                        if (!panel.SameHeightMode) {
                                                            movePoint = new Point(0, 0, (panel.Height + baseHeight) - basePoint.Z);
                                                        } else {
                                                            Point org = fent.BasePoint;
                                                            movePoint = new Point(0, 0, GetRouteHeightBase(fent, panel.HeightBase) + panel.Height - org.Z);
                                                        }
                                                    }
                                                    // On the branch side the last node of the run is the
                                                    // box, and the second-to-last node gives the port
                                                    // number. The port direction is the reversed route
                                                    // vector. At least two nodes are needed to have
                                                    // both.
                                                    if (baseNode.Parent != null) {
                                                        List<ContainerNode> routeNodes = baseNode.GetNodesToMainNodeOfBranchSide();
                                                        if (routeNodes.Count >= 2) {
                                                            ContainerNode cn = routeNodes[routeNodes.Count - 1];
                                                            if (cn.ID != 0) {
                                                                if (!entities.Contains(cn.ID)) {
                                                                    Entities.Facility.Chamber cb = FindEntity(cn.ID) as Entities.Facility.Chamber;
                                                                    if (cb != null) {
                                                                        if (cb.IsDuctBox() || cb.IsChamber()) {
                                                                            short pNo = (short)cn.GetPortNo(routeNodes[routeNodes.Count - 2]);
                                                                            Point point = cb.get_ConnectPoint(pNo);
                                                                            Point vec = -fent.Vector;
                                                                            Point point1 = point + movePoint;
                                                                            cb.AdjustConnectPoint(pNo, point1, vec);
                                                                        }
                                                                    }
                                                                }
                                                            }
                                                        }
                                                    }
                                                    // The same port adjustment toward the parent side
                                                    // uses the route vector unreversed.
                                                    if (baseNode.BranchNodeCount >= 1) {
                                                        List<ContainerNode> routeNodes = baseNode.GetNodesToMainNodeOfParentSide();
                                                        if (routeNodes.Count >= 2) {
                                                            ContainerNode cn = routeNodes[routeNodes.Count - 1];
                                                            if (cn.ID != 0) {
                                                                if (!entities.Contains(cn.ID)) {
                                                                    Entities.Facility.Chamber cb = FindEntity(cn.ID) as Entities.Facility.Chamber;
                                                                    if (cb != null) {
                                                                        if (cb.IsDuctBox() || cb.IsChamber()) {
                                                                            short pNo = (short)cn.GetPortNo(routeNodes[routeNodes.Count - 2]);
                                                                            Point point = cb.get_ConnectPoint(pNo);
                                                                            Point vec = fent.Vector;
                                                                            Point point1 = point + movePoint;
                                                                            cb.AdjustConnectPoint(pNo, point1, vec);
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
                                }
                            }
                        }
                    }
                }
            }
            // With machine separation each container first splits off its part of the set. The
            // grouping is then recomputed, because separation can change which container owns each
            // entity.
            if (fModepanel.MachineSeparate) {
                foreach (uint id in cts.Keys) {
                    Entities.Facility.Container container = FindEntity(id) as Entities.Facility.Container;
                    if (container != null) {
                        container.SeparateContainer(cts[id]);
                    }
                }
                cts = ValleLia.Entities.Facility.Container.GetContainerEntities(ents);
            }
            foreach (uint id in cts.Keys) {
                Entities.Facility.Container container = FindEntity(id) as Entities.Facility.Container;
                if (container != null) {
                    container.FreeChainedItemVectorSetContainer(cts[id]);
                }
            }
            // When a base route exists, the panel floor and the route's floor give the two indices
            // used to shift floors relatively. If either is -1, the indices are searched per
            // container below.
            int floorIndex = -1;
            int baseFloorIndex = -1;
            if (baseRoute != null) {
                double tHeight = 0;
                floorIndex = FloorHeightSetting.GetFloorLevel(panel.BaseFloorName, ref tHeight);
                Entities.Facility.FacilityEntity fEnt;
                fEnt = baseRoute;
                baseFloorIndex = FloorHeightSetting.GetFloorLevel(fEnt.BaseFloorName, ref tHeight);
            }
            foreach (uint id in cts.Keys) {
                Entities.Facility.Container container = FindEntity(id) as Entities.Facility.Container;
                if (container != null) {
                    DbEntities set = cts[id];
                    // Absolute same-height mode levels the whole set with FlatHeight instead of
                    // moving it by a vector, and then fixes the floors of the nodes that crossed a
                    // floor.
                    if (!panel.RelativeMode && !panel.WRelativeMode && panel.SameHeightMode) {
                        container.FlatHeight(set, panel.HeightBase, panel.Height, false, false, fModepanel.Angle, true);
                        SetFloor(cts[id], container, panel.Height);
                    } else {
                        Entities.MoveArg mgv = new Entities.MoveArg();
                        if (panel.RelativeMode) {
                            mgv.MoveVector = new Point(0, 0, panel.RelativeHeight);
                        } else if (panel.WRelativeMode) {
                            mgv.MoveVector = new Point(0, 0, panel.WRelativeHeight);
                        } else {
                            mgv.MoveVector = new Point(0, 0, (panel.Height + baseHeight) - basePoint.Z);
                        }
                        foreach (DbEntity ent in set.Values) {
                            IMove move = ent as IMove;
                            if (move != null) {
                                move.Move(mgv);
                            }
                        }
                        // Vertical edge nodes removed from the selection get the Layout work flag
                        // on their container node before the container move.
                        if (removeSelectEtities != null) {
                            foreach (DbEntity ent in removeSelectEtities.Values) {
                                ContainerNode node = container.GetNode(ent.ID);
                                if (node != null) {
                                    node.FlagOr = ContainerNode.WorkFlag.Layout;
                                }
                            }
                        }
                        container.CommandName = "Cmd.Facility.AdjustHeight";
                        // The slope check is inverted into the flag passed to MoveContainer: true
                        // exactly when the slope check is off.
                        byte record = (byte)(panel.CheckSlope ? 0 : 1);
                        container.MoveContainer(set, mgv.MoveVector, null, false, false, record != 0, false, fModepanel.Angle, false, false, false, true);
                        // Without a base route, the base floor is taken from the first route
                        // reached from a moved entity, searching the parent side first and then
                        // each branch. The inner break leaves only the for loop, so a later branch
                        // that also reaches a route overwrites the index.
                        if (floorIndex == -1 || baseFloorIndex == -1) {
                            double tHeight = 0;
                            floorIndex = FloorHeightSetting.GetFloorLevel(panel.BaseFloorName, ref tHeight);
                            foreach (DbEntity ent in set.Values) {
                                Entities.Facility.FacilityEntity fEnt = ent as Entities.Facility.FacilityEntity;
                                if (fEnt != null) {
                                    ContainerNode node;
                                    node = fEnt.GetContainerNode();
                                    if (node == null) {
                                        continue;
                                    }
                                    List<ContainerNode> forNodes;
                                    forNodes = node.GetNodesToRouteNodeOfParentSide();
                                    if (forNodes != null) {
                                        for (int jdx = 0; jdx < forNodes.Count; jdx++) {
                                            fEnt = FindEntity(forNodes[jdx].ID) as Entities.Facility.FacilityEntity;
                                            if (fEnt != null) {
                                                if (fEnt.IsRoute()) {
                                                    baseFloorIndex = FloorHeightSetting.GetFloorLevel(fEnt.BaseFloorName, ref tHeight);
                                                    break;
                                                }
                                            }
                                        }
                                    }
                                    if (baseFloorIndex != -1) {
                                        break;
                                    }
                                    if (node.BranchNodeCount > 0) {
                                        int num2 = 0;
                                        do {
                                            forNodes = node.GetNodesToRouteNodeOfBranchSide(num2);
                                            if (forNodes != null) {
                                                for (int jdx = 0; jdx < forNodes.Count; jdx++) {
                                                    fEnt = FindEntity(forNodes[jdx].ID) as Entities.Facility.FacilityEntity;
                                                    if (fEnt != null) {
                                                        if (fEnt.IsRoute()) {
                                                            baseFloorIndex = FloorHeightSetting.GetFloorLevel(fEnt.BaseFloorName, ref tHeight);
                                                            break;
                                                        }
                                                    }
                                                }
                                            }
                                            num2++;
                                        } while (num2 < node.BranchNodeCount);
                                    }
                                    if (baseFloorIndex != -1) {
                                        break;
                                    }
                                }
                            }
                        }
                        // The relative floor shift is used only when both floor indices are known.
                        // Otherwise every entity simply takes the panel floor.
                        if (floorIndex != -1) {
                            if (baseFloorIndex != -1) {
                                SetFloorInTheAbsoluteAndNotSameHeight(set, container, floorIndex, baseFloorIndex);
                            } else {
                                SetFloor(cts[id], panel.BaseFloorName);
                            }
                        } else {
                            SetFloor(cts[id], panel.BaseFloorName);
                        }
                    }
                } else if (!panel.RelativeMode && !panel.WRelativeMode && panel.SameHeightMode) {
                    foreach (DbEntity ent in cts[id].Values) {
                        Entities.Facility.FacilityEntity fent = ent as Entities.Facility.FacilityEntity;
                        if (fent != null) {
                            double pHeight = panel.Height;
                            if (panel.HeightBase == 0) {
                                pHeight = fent.GetBaseHeight(1, pHeight);
                            } else {
                                pHeight = fent.GetBaseHeight(panel.HeightBase, pHeight);
                            }
                            Entities.MoveArg mgt = new Entities.MoveArg();
                            Point org = fent.BasePoint;
                            mgt.MoveVector = new Point(0, 0, pHeight - org.Z);
                            IMove move = ent as IMove;
                            if (move != null) {
                                move.Move(mgt);
                            }
                        }
                    }
                    SetFloor(cts[id], panel.BaseFloorName);
                } else {
                    Entities.MoveArg mga = new Entities.MoveArg();
                    if (panel.RelativeMode) {
                        mga.MoveVector = new Point(0, 0, panel.RelativeHeight);
                    } else if (panel.WRelativeMode) {
                        mga.MoveVector = new Point(0, 0, panel.WRelativeHeight);
                    } else {
                        mga.MoveVector = new Point(0, 0, (panel.Height + baseHeight) - basePoint.Z);
                    }
                    foreach (DbEntity ent in cts[id].Values) {
                        IMove move = ent as IMove;
                        if (move != null) {
                            move.Move(mga);
                        }
                    }
                    SetFloor(cts[id], panel.BaseFloorName);
                }
            }
            // Sleeves are moved last, after their routes have been moved.
            if (findSleeveInfos != null) {
                Point pt = Point.ZVector;
                MoveSleeveEntitiesByRoutes(findSleeveInfos, pt);
            }
            GC.KeepAlive(this);
        }
        /// <summary>
        /// The working set starts from the selected entities. Without the expand option it grows to
        /// poly-header parts and to entities the container reports as sharing the height. With
        /// vertical checking in a mode that shifts heights, edge vertical nodes are moved out into
        /// `removeSelectEtities`. Module entities are then resolved, and the dummy selection is
        /// rebuilt so the whole set is highlighted.
        /// </summary>
        private void UpdateSelected() {
            entities = GetEntities(selectEntity);
            removeSelectEtities = new DbEntities();
            if (!fModepanel.ExpandEntity) {
                entities = GetEntities_PolyHeader(entities);
                Dictionary<uint, DbEntities> tempEntities = ValleLia.Entities.Facility.Container.GetContainerEntities(entities);
                foreach (uint id in tempEntities.Keys) {
                    Entities.Facility.Container container = FindEntity(id) as Entities.Facility.Container;
                    if (container != null) {
                        DbEntities sEnts = container.SameHeight(tempEntities[id], false, true);
                        if (sEnts != null) {
                            foreach (DbEntity ent in sEnts.Values) {
                                if (!entities.Contains(ent.ID)) {
                                    entities.Add(ent);
                                }
                            }
                        }
                    }
                }
            }
            if (panel.CheckVertical) {
                if (panel.RelativeMode || panel.WRelativeMode || !panel.SameHeightMode) {
                    Dictionary<uint, DbEntities> tempEntities = ValleLia.Entities.Facility.Container.GetContainerEntities(entities);
                    foreach (uint id in tempEntities.Keys) {
                        Entities.Facility.Container container = FindEntity(id) as Entities.Facility.Container;
                        if (container != null) {
                            foreach (ContainerNode node in container.GetEdgeVerticalNodes(tempEntities[id])) {
                                if (node.ID != 0 && entities.Contains(node.ID)) {
                                    removeSelectEtities.Add(entities[node.ID]);
                                    entities.Remove(node.ID);
                                }
                            }
                        }
                    }
                }
            }
            entities = FindModuleEntities(entities);
            ClearDummySelectEntity();
            AddDummySelectEntity(entities);
            AddDummySelectEntity(GetSingleEntities(entities));
        }
        /// <summary>
        /// With machine separation the input is returned unchanged. Otherwise only facility
        /// entities are kept. Those that are junctions, inpre machines or poly-header parts, and
        /// are neither routes nor pipe cells, also pull in the poly-header nodes of their
        /// container.
        /// </summary>
        private DbEntities GetEntities_PolyHeader(DbEntities ents) {
            if (fModepanel.MachineSeparate) {
                GC.KeepAlive(this);
                return ents;
            }
            DbEntities result = new DbEntities();
            foreach (DbEntity ent in ents.Values) {
                if (!result.Contains(ent.ID)) {
                    Entities.Facility.FacilityEntity fent = ent as Entities.Facility.FacilityEntity;
                    if (fent != null) {
                        result.Add(ent);
                        if (!fent.IsRoute() && !fent.IsPipe_Cell()) {
                            Entities.Facility.Container container = fent.GetContainer();
                            if (container != null) {
                                ContainerNode fNode = container.Nodes.Find(fent.ID);
                                if (fNode != null) {
                                    if (fNode.Movement.IsJunction() || fent.IsInpreMachine() || fent.IsPolyHeaderParts()) {
                                        List<ContainerNode> contActNodes;
                                        contActNodes = container.GetPolyHeaderNodes(fent.ID, false);
                                        if (contActNodes != null) {
                                            if (contActNodes.Count > 0) {
                                                foreach (ContainerNode node1 in contActNodes) {
                                                    if (!result.Contains(node1.ID)) {
                                                        DbEntity entity = FindEntity(node1.ID);
                                                        if (entity != null) {
                                                            result.Add(entity);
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
                }
            }
            GC.KeepAlive(this);
            return result;
        }
        /// <summary>
        /// Adds one height label per straight run. Every node ID of a run is recorded in `ids` as
        /// soon as it is seen, so another route of the same run is skipped. Non-route nodes and
        /// nodes outside the set are dropped, and the label is built from the middle node that
        /// remains. The label kind follows the type of the route that found the run.
        /// </summary>
        private void SetRubber() {
            DeleteRubber();
            if (entities != null) {
                if (entities.Count != 0) {
                    if (selectEntity != null) {
                        if (selectEntity.Count != 0) {
                            List<uint> ids = new List<uint>();
                            foreach (DbEntity dEnt in entities.Values) {
                                if (!ids.Contains(dEnt.ID)) {
                                    Entities.Facility.FacilityEntity fEnt = dEnt as Entities.Facility.FacilityEntity;
                                    if (fEnt != null) {
                                        if (fEnt.IsStatusEnable) {
                                            if (fEnt.IsRoute()) {
                                                ContainerNode baseNode = fEnt.GetContainerNode();
                                                if (baseNode != null) {
                                                    if (baseNode.Movement.IsRoute()) {
                                                        List<ContainerNode> cNodes;
                                                        cNodes = baseNode.GetNodes_StraightNodeWithBranchingNode();
                                                        if (cNodes != null) {
                                                            if (cNodes.Count != 0) {
                                                                for (int i = 0; i < cNodes.Count; i++) {
                                                                    if (!ids.Contains(cNodes[i].ID)) {
                                                                        ids.Add(cNodes[i].ID);
                                                                    }
                                                                    if (!cNodes[i].Movement.IsRoute() || !entities.Contains(cNodes[i].ID)) {
                                                                        // After RemoveAt the next node shifts into slot i,
                                                                        // so the index is stepped back to check that slot
                                                                        // again.
                                                                        cNodes.RemoveAt(i);
                                                                        i += -1;
                                                                    }
                                                                }
                                                                if (cNodes.Count != 0) {
                                                                    // Picks the middle index. Five nodes give 2.0 and
                                                                    // index 2. Four nodes give 1.5, which rounding to
                                                                    // one decimal leaves unchanged, and the int cast
                                                                    // truncates it to index 1.
                                                                    double m = (cNodes.Count - 1) * 0.5;
                                                                    int idx = (int)System.Math.Round(m, 1);
                                                                    DbEntity entity = entities[cNodes[idx].ID];
                                                                    RubberOfRouteText rText = null;
                                                                    if (dEnt.GetType() == typeof(Entities.Facility.Pipe)) {
                                                                        rText = GetPipeRubberItem(entity);
                                                                    } else if (dEnt.GetType() == typeof(Entities.Facility.Duct)) {
                                                                        rText = GetDuctRubberItem(entity);
                                                                    } else if (dEnt.GetType() == typeof(Entities.Facility.ElRack)) {
                                                                        rText = GetElRackRubberItem(entity);
                                                                    }
                                                                    if (rText != null) {
                                                                        AddRubberItem(rText);
                                                                        rubber.Add(rText);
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
                            }
                            GC.KeepAlive(this);
                            return;
                        }
                    }
                }
            }
            GC.KeepAlive(this);
            return;
        }
        private void DeleteRubber() {
            foreach (RubberOfRouteText rText in rubber) {
                RemoveRubberItem(rText);
            }
            rubber.Clear();
            GC.KeepAlive(this);
        }
        /// <summary>
        /// Vertical pipes get no label. The label is offset by half the outside diameter for pipe
        /// sizes or half the diameter for circular duct sizes. Both the mid-height and the
        /// floor-name parameters must exist. The height is rounded to three decimals and shown with
        /// a sign, so 1234.5 reads "+1,234.5", -20 reads "-20" and 0 reads "+0".
        /// </summary>
        private RubberOfRouteText GetPipeRubberItem(DbEntity ent) {
            Entities.Facility.Pipe pipe = ent as Entities.Facility.Pipe;
            if (pipe != null) {
                if (!pipe.IsVerticalRoute()) {
                    double offsetLength = 0;
                    if (pipe.Size.IsPipeType()) {
                        offsetLength = pipe.Size.Outside * 0.5;
                    } else if (pipe.Size.IsCircleDuctType()) {
                        offsetLength = pipe.Size.Diameter * 0.5;
                    }
                    string parameter = null;
                    string baseFloorName = null;
                    if (pipe.GetParameter("Height[0.5]", ref parameter)) {
                        if (pipe.GetParameter("BaseFloorName", ref baseFloorName)) {
                            double height = System.Math.Round(StringConvert.ToDouble(parameter), 3);
                            return new RubberOfRouteText(pipe.StartPoint, pipe.EndPoint, baseFloorName + " " + height.ToString("+#,##0.##;-#,##0.##;+0")) { OffsetY = (float)offsetLength, NoWidthCheck = true };
                        }
                    }
                    return null;
                }
            }
            GC.KeepAlive(this);
            return null;
        }
        /// <summary>
        /// Same label rule as for pipes, without a size offset and drawn in duct mode.
        /// </summary>
        private RubberOfRouteText GetDuctRubberItem(DbEntity ent) {
            Entities.Facility.Duct duct = ent as Entities.Facility.Duct;
            if (duct != null) {
                if (!duct.IsVerticalRoute()) {
                    string parameter = null;
                    string baseFloorName = null;
                    if (duct.GetParameter("Height[0.5]", ref parameter)) {
                        if (duct.GetParameter("BaseFloorName", ref baseFloorName)) {
                            double height = System.Math.Round(StringConvert.ToDouble(parameter), 3);
                            RubberOfRouteText result = new RubberOfRouteText(duct.StartPoint, duct.EndPoint, baseFloorName + " " + height.ToString("+#,##0.##;-#,##0.##;+0")) { DuctMode = true, NoWidthCheck = true };
                            GC.KeepAlive(this);
                            return result;
                        }
                    }
                    return null;
                }
            }
            GC.KeepAlive(this);
            return null;
        }
        /// <summary>
        /// Same label rule as for ducts, applied to the rack's start and end points.
        /// </summary>
        private RubberOfRouteText GetElRackRubberItem(DbEntity ent) {
            Entities.Facility.ElRack elRack = ent as Entities.Facility.ElRack;
            if (elRack != null) {
                if (!elRack.IsVerticalRoute()) {
                    string parameter = null;
                    string baseFloorName = null;
                    if (elRack.GetParameter("Height[0.5]", ref parameter)) {
                        if (elRack.GetParameter("BaseFloorName", ref baseFloorName)) {
                            double height = System.Math.Round(StringConvert.ToDouble(parameter), 3);
                            RubberOfRouteText result = new RubberOfRouteText(elRack.StartPoint, elRack.EndPoint, baseFloorName + " " + height.ToString("+#,##0.##;-#,##0.##;+0")) { DuctMode = true, NoWidthCheck = true };
                            GC.KeepAlive(this);
                            return result;
                        }
                    }
                    return null;
                }
            }
            GC.KeepAlive(this);
            return null;
        }
        /// <summary>
        /// Decides the initial expand option for a preselection. Null or empty input gives true and
        /// a single entity gives false. For more entities, the second loop sets true when a later
        /// entity shares the first container, and stops at the first entity outside a container. A
        /// true result is kept only if more than one module ID was collected, unless the only ID is
        /// 0. For example, two entities in one container with module IDs 7 and 7 give false, while
        /// 7 and 8 give true.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        private bool IsPanalChecked(DbEntities ents) {
            if (ents != null) {
                if (ents.Count > 0) {
                    if (ents.Count > 1) {
                        List<uint> containerIDs;
                        bool expanded = true;
                        Entities.Facility.FacilityEntity cFent, fent;
                        uint id = 0;
                        containerIDs = new List<uint>();
                        foreach (DbEntity ent in ents.Values) {
                            fent = ent as Entities.Facility.FacilityEntity;
                            if (fent != null) {
                                if (fent.ContainerID != 0) {
                                    if (!containerIDs.Contains(fent.ModuleID)) {
                                        containerIDs.Add(fent.ModuleID);
                                    }
                                }
                            }
                        }
                        foreach (DbEntity ent in ents.Values) {
                            cFent = ent as Entities.Facility.FacilityEntity;
                            if (cFent != null) {
                                if (cFent.ContainerID != 0) {
                                    if (id != 0) {
                                        if (cFent.ContainerID == id) {
                                            expanded = true;
                                            break;
                                        }
                                    } else {
                                        id = cFent.ContainerID;
                                        expanded = false;
                                    }
                                    continue;
                                }
                            }
                            break;
                        }
                        if (expanded) {
                            if (containerIDs.Count != 1 || !containerIDs.Contains(0)) {
                                expanded = containerIDs.Count > 1;
                            }
                        }
                        GC.KeepAlive(this);
                        return expanded;
                    }
                    return false;
                }
            }
            return true;
        }
        /// <summary>
        /// Kinds that may serve as a base machine: machines, diffusers, pipe cells, collecting
        /// pipes, duct boxes, chambers and connecting ducts.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        private bool IsSelectableMachine(Entities.Facility.FacilityEntity fent) {
            if (fent == null) {
                return false;
            }
            if (fent.IsMachine() || fent.IsDiffuser() || fent.IsPipe_Cell() || fent.IsCollectingPipe() || fent.IsDuctBox() || fent.IsChamber() || fent.IsConnectingDuct()) {
                GC.KeepAlive(this);
                return true;
            }
            return false;
        }
        /// <summary>
        /// Chooses the default base. The first non-neck route in selection order wins and stops the
        /// search. Selectable machines are taken in between, but a diffuser, once taken, is not
        /// replaced. A route clears any machine, and if neither is found the first facility entity
        /// becomes the base machine. The tracker is placed on the layout and viewport of the last
        /// item examined.
        /// </summary>
        private void SetBaseTracker() {
            uint layoutID = 0;
            if (selectEntity.Count == 0) {
                GC.KeepAlive(this);
                return;
            }
            Viewport viewport = null;
            for (int i = 0; i < selectEntity.Count; i++) {
                Entities.Facility.FacilityEntity fent = selectEntity.get_Item(i).Entity as Entities.Facility.FacilityEntity;
                layoutID = selectEntity.get_Item(i).Layout.ID;
                viewport = selectEntity.get_Item(i).Viewport;
                if (fent != null) {
                    if (fent.IsRoute()) {
                        if (!fent.IsNeck()) {
                            basePoint = fent.BasePoint;
                            if (fent.GetType() != typeof(Entities.Facility.SingleLine)) {
                                ContainerNode baseNode = fent.GetContainerNode();
                                if (baseNode == null) {
                                    return;
                                }
                                // The base end of an ordinary route depends on its run. If the
                                // branch-side main node cannot change parts, the end point is
                                // used. If the parent's main node is a wedge, the wedge origin is
                                // projected onto the wedge's parent route. Otherwise the start
                                // point is used. When the wedge has no parent route, no base route
                                // is set and the base point stays at the entity's base point.
                                if (baseNode.GetMainNodeOfBranchSide() != null && !baseNode.GetMainNodeOfBranchSide().Movement.CanChangeParts()) {
                                    basePoint = baseNode.Movement.GetLine().E;
                                    baseRoute = fent;
                                } else if (baseNode.Parent != null && baseNode.Parent.GetMainNode().IsWedgeNode()) {
                                    ContainerNode mainNode = baseNode.Parent.GetMainNode();
                                    ContainerNode wedgeNode = mainNode.GetWedgeParentRouteNode();
                                    if (wedgeNode != null) {
                                        Line wedgeLine = wedgeNode.Movement.GetLine();
                                        basePoint = wedgeLine.Project(mainNode.Movement.OrignPoint);
                                        baseRoute = fent;
                                    }
                                } else {
                                    basePoint = baseNode.Movement.GetLine().S;
                                    baseRoute = fent;
                                }
                            } else {
                                // A single line is resolved through the lines it shows in this
                                // viewport. The first line whose branch-side main node cannot
                                // change parts gives its end point, and one whose parent-side main
                                // node cannot gives its start point. When no line qualifies, the
                                // single line's start point is used with no base route.
                                Entities.Facility.SingleLine singleLine = (Entities.Facility.SingleLine)fent;
                                basePoint = singleLine.StartPoint;
                                List<uint> lineIDs = singleLine.GetSingleLineIDs(viewport.ID);
                                if (lineIDs != null && lineIDs.Count > 0) {
                                    foreach (uint lineID in lineIDs) {
                                        Entities.Facility.FacilityEntity lineEnt = FindEntity(lineID) as Entities.Facility.FacilityEntity;
                                        if (lineEnt != null && lineEnt.IsRoute() && !lineEnt.IsNeck()) {
                                            ContainerNode lineNode = lineEnt.GetContainerNode();
                                            if (lineNode != null) {
                                                if (lineNode.GetMainNodeOfBranchSide() != null && !lineNode.GetMainNodeOfBranchSide().Movement.CanChangeParts()) {
                                                    basePoint = lineNode.Movement.GetLine().E;
                                                    baseRoute = lineEnt;
                                                    break;
                                                }
                                                if (lineNode.GetMainNodeOfParentSide() != null && !lineNode.GetMainNodeOfParentSide().Movement.CanChangeParts()) {
                                                    basePoint = lineNode.Movement.GetLine().S;
                                                    baseRoute = lineEnt;
                                                    break;
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                            break;
                        }
                    }
                    if (IsSelectableMachine(fent)) {
                        if (baseMachine == null || !baseMachine.IsDiffuser()) {
                            basePoint = fent.BasePoint;
                            baseMachine = fent;
                        }
                    }
                }
            }
            if (baseRoute != null) {
                baseMachine = null;
            }
            if (baseRoute == null) {
                if (baseMachine == null) {
                    for (int i = 0; i < selectEntity.Count; i++) {
                        Entities.Facility.FacilityEntity fent = selectEntity.get_Item(i).Entity as Entities.Facility.FacilityEntity;
                        layoutID = selectEntity.get_Item(i).Layout.ID;
                        viewport = selectEntity.get_Item(i).Viewport;
                        if (fent != null) {
                            basePoint = fent.BasePoint;
                            baseMachine = fent;
                            break;
                        }
                    }
                }
            }
            basePointTracker.LayoutID = layoutID;
            basePointTracker.Viewport = viewport;
            basePointTracker.Point = basePoint;
            if (baseRoute == null && baseMachine == null) {
                basePointTracker.Visible = false;
            } else {
                basePointTracker.Visible = true;
            }
            lastSelectPoint = basePoint;
        }
        /// <summary>
        /// The up and down buttons forward to the panel's step handlers. The base-point tracker
        /// switches to point picking with its own cursor and hides itself until a point is chosen.
        /// </summary>
        private void TrackerClickedEvent(Tracker tracker, TrackerEventArgs e) {
            if (tracker.Name == "UpButton") {
                panel.flatButtonUp_ButtonClick(panel, EventArgs.Empty);
            } else if (tracker.Name == "DownButton") {
                panel.flatButtonDn_ButtonClick(panel, EventArgs.Empty);
            } else {
                selectPoint.Clear();
                SelectItem = selectPoint;
                basePointTracker.Visible = false;
                selectPoint.CursorName = "SelectPointMoveBasePoint";
                OperationMessage = "高さを変更する基準位置を選択します";
                Invalidate();
            }
        }
        /// <summary>
        /// The clicked tracker's name is the ID of the entity it stands for, so that entity becomes
        /// the new selection. The clicked tracker is hidden and all others are shown, which leaves
        /// the hidden tracker marking the current target that DivideForAdjustEntity looks for.
        /// baseRoute is cleared so a fresh base is chosen when no base machine is held.
        /// </summary>
        private void TrackerClickedEventForDivideToMove(Tracker tracker, TrackerEventArgs e) {
            selectEntity.Clear();
            DbEntities dEnts = new DbEntities();
            DbEntity selEnt = FindEntity(StringConvert.ToUInt32(tracker.Name));
            dEnts.Add(selEnt);
            uint layoutID = tracker.LayoutID;
            Layout layout = Layouts[layoutID];
            Viewport viewport = tracker.Viewport;
            if (dEnts.Count > 0) {
                if (layout != null) {
                    if (viewport != null) {
                        selectEntity.Add(dEnts, layout, viewport);
                        ClearDummySelectEntity();
                        AddDummySelectEntity(dEnts);
                        AddDummySelectEntity(GetSingleEntities(dEnts));
                    }
                }
            }
            for (int i = 0; i < trackerList.Count; i++) {
                string tName = tracker.Name;
                if (trackerList[i].Name == tName) {
                    trackerList[i].Visible = false;
                    mouseSearchPoint = tracker.Point;
                } else {
                    trackerList[i].Visible = true;
                }
            }
            panel.EnableFlatButtonRouteDivide = false;
            foreach (DbEntity ent in selectEntity.GetEntities()) {
                Entities.Facility.FacilityEntity fent = ent as Entities.Facility.FacilityEntity;
                if (fent != null) {
                    if (fent.IsRoute()) {
                        panel.EnableFlatButtonRouteDivide = true;
                        break;
                    }
                }
            }
            CancelUpdateEntities();
            SelectItem = null;
            baseRoute = null;
            OnSelectChangedEntity();
            Invalidate();
        }
        /// <summary>
        /// Re-resolves the base from a picked point. A picked selectable machine in the set, or a
        /// non-route entity in the set with no child nodes, becomes the base directly. Otherwise
        /// the route whose segment lies nearest in paper XY wins, and near-equal distances are
        /// broken by the smaller Z difference to the last point. If no route projects, the entity
        /// base point nearest in XY is used instead. Both base fields are reset first, so a failed
        /// search hides the tracker.
        /// </summary>
        private void UpdateBasePoint(Point point, DbEntity entity) {
            lastSelectPoint = point;
            Entities.Facility.FacilityEntity fEntity;
            Viewport viewport = basePointTracker.Viewport;
            Point projectPoint;
            Point draftPoint;
            double z;
            double length;
            Matrix paperMatrix = viewport.ToPaperMatrix;
            point *= paperMatrix;
            baseRoute = null;
            baseMachine = null;
            fEntity = entity as Entities.Facility.FacilityEntity;
            if (IsSelectableMachine(fEntity)) {
                if (entities.Contains(entity.ID)) {
                    baseMachine = fEntity;
                    basePointTracker.Visible = true;
                    basePointTracker.Point = baseMachine.BasePoint;
                    basePoint = baseMachine.BasePoint;
                    GC.KeepAlive(this);
                    return;
                }
            }
            if (fEntity != null) {
                if (!fEntity.IsRoute()) {
                    if (entities.Contains(entity.ID)) {
                        ContainerNode node = fEntity.GetContainerNode();
                        if (node == null || node.NodeCount == 0) {
                            baseMachine = fEntity;
                            basePointTracker.Visible = true;
                            basePointTracker.Point = fEntity.BasePoint;
                            basePoint = fEntity.BasePoint;
                            GC.KeepAlive(this);
                            return;
                        }
                    }
                }
            }
            if (entities != null) {
                if (entities.Count > 0) {
                    Point near = lastSelectPoint;
                    double ldl = double.MaxValue;
                    foreach (DbEntity ent in entities.Values) {
                        projectPoint = new Point();
                        fEntity = ent as Entities.Facility.FacilityEntity;
                        if (GetProjectPoint(fEntity, point, viewport, ref projectPoint)) {
                            Matrix ma;
                            ma = viewport.ToModelMatrix;
                            draftPoint = projectPoint * ma;
                            length = point.DistanceXY(projectPoint);
                            if (Calc.IsNearValue(length, ldl)) {
                                z = System.Math.Abs(draftPoint.Z - lastSelectPoint.Z);
                                if (z < System.Math.Abs(near.Z - lastSelectPoint.Z)) {
                                    near = draftPoint;
                                    baseRoute = fEntity;
                                    ldl = length;
                                }
                            } else if (length < ldl) {
                                near = draftPoint;
                                baseRoute = fEntity;
                                ldl = length;
                            }
                        }
                    }
                    if (baseRoute != null) {
                        basePointTracker.Visible = true;
                        basePointTracker.Point = near;
                        basePoint = near;
                    } else {
                        near = lastSelectPoint;
                        double ldm = double.MaxValue;
                        foreach (DbEntity ent in entities.Values) {
                            projectPoint = new Point();
                            fEntity = ent as Entities.Facility.FacilityEntity;
                            if (fEntity != null) {
                                Point tempPoint = fEntity.BasePoint;
                                length = point.DistanceXY(tempPoint);
                                if (Calc.IsNearValue(length, ldm)) {
                                    draftPoint = (fEntity.BasePoint);
                                    z = System.Math.Abs(draftPoint.Z - lastSelectPoint.Z);
                                    if (z < System.Math.Abs(near.Z - lastSelectPoint.Z)) {
                                        near = fEntity.BasePoint;
                                        baseMachine = fEntity;
                                        ldm = length;
                                    }
                                } else if (length < ldm) {
                                    near = fEntity.BasePoint;
                                    baseMachine = fEntity;
                                    ldm = length;
                                }
                            }
                        }
                        if (baseMachine != null) {
                            basePointTracker.Point = near;
                            basePoint = near;
                            basePointTracker.Visible = true;
                        } else {
                            basePointTracker.Visible = false;
                        }
                    }
                } else {
                    basePointTracker.Visible = false;
                }
            } else {
                basePointTracker.Visible = false;
            }
        }
        /// <summary>
        /// Returns true for every route, even when it has no container node, in which case the
        /// output point is left as passed. The route line is trimmed where a wedge joins it: at the
        /// start when its parent's main node is a wedge, and at the end when its first branch's is.
        /// The line is then taken to paper space and the point is projected in XY onto the segment.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        private bool GetProjectPoint(Entities.Facility.FacilityEntity fent, Point paperPoint, Viewport view, ref Point projectPointPaper) {
            if (fent != null) {
                if (fent.IsRoute()) {
                    ContainerNode baseNode = fent.GetContainerNode();
                    if (baseNode != null) {
                        Line targetLine = baseNode.Movement.GetLine();
                        if (baseNode.Parent != null && baseNode.Parent.GetMainNode().IsWedgeNode()) {
                            ContainerNode conMainNode = baseNode.Parent.GetMainNode().GetWedgeParentRouteNode();
                            if (conMainNode != null) {
                                Line ckLine = new Line();
                                Line baseLine = conMainNode.Movement.GetLine();
                                if (targetLine.GetCrossPoint(baseLine, ref ckLine)) {
                                    targetLine.S = ckLine.S;
                                }
                            }
                        } else if (baseNode.BranchNodeCount > 0 && baseNode.get_Branch(0) != null && baseNode.get_Branch(0).GetMainNode().IsWedgeNode()) {
                            ContainerNode conMainNode = baseNode.get_Branch(0).GetMainNode().GetWedgeParentRouteNode();
                            if (conMainNode != null) {
                                Line ckLine = new Line();
                                Line baseLine = conMainNode.Movement.GetLine();
                                if (targetLine.GetCrossPoint(baseLine, ref ckLine)) {
                                    targetLine.E = ckLine.S;
                                }
                            }
                        }
                        Matrix mat = view.ToPaperMatrix;
                        targetLine *= mat;
                        Point temp = targetLine.ProjectXYOnSegment(paperPoint);
                        projectPointPaper = temp;
                    }
                    return true;
                }
            }
            GC.KeepAlive(this);
            return false;
        }
        /// <summary>
        /// Builds the key for the divide command as pipe-separated fields: command name,
        /// "ReCommand", this command's ID, the layout and viewport IDs of the last valid selected
        /// item, the search point, the item count, each entity ID and the expand flag. For example,
        /// items 10 and 11 end in "|2|10|11|True". It returns an empty string when no item has a
        /// layout and viewport. It also adds the working-set entities not already selected to the
        /// selection, so the next command receives them.
        /// </summary>
        private string CreateCommandKeyForDivideToMove() {
            string result = "Cmd.Facility.Divide.Plurality";
            result += "|" + "ReCommand";
            result += "|" + this.ID;
            List<Tuple<Layout, Viewport, uint>> parmList;
            parmList = new List<Tuple<Layout, Viewport, uint>>();
            for (int idx = 0; idx < selectEntity.Items.Count; idx++) {
                SelectedEntity selEnt = selectEntity.Items[idx];
                DbEntity dEnt = selEnt.Entity;
                if (dEnt != null) {
                    Layout lyt = selEnt.Layout;
                    Viewport vpt = selEnt.Viewport;
                    if (lyt != null) {
                        if (vpt != null) {
                            Tuple<Layout, Viewport, uint> item = new Tuple<Layout, Viewport, uint>(lyt, vpt, dEnt.ID);
                            parmList.Add(item);
                        }
                    }
                }
            }
            if (parmList.Count == 0) {
                GC.KeepAlive(this);
                return "";
            }
            uint lytID = parmList[parmList.Count - 1].Item1.ID;
            result += "|" + lytID;
            uint vptID = parmList[parmList.Count - 1].Item2.ID;
            result += "|" + vptID;
            result += "|" + mouseSearchPoint.ToString();
            result += "|" + parmList.Count;
            for (int idx = 0; idx < parmList.Count; idx++) {
                result += "|" + parmList[idx].Item3;
            }
            result += "|" + fModepanel.ExpandEntity;
            if (entities != null) {
                if (entities.Count > 0) {
                    Layout lyt = null;
                    Viewport vpt = null;
                    for (int idx = 0; idx < selectEntity.Items.Count; idx++) {
                        lyt = selectEntity.Items[idx].Layout;
                        vpt = selectEntity.Items[idx].Viewport;
                        if (lyt != null) {
                            if (vpt != null) {
                                break;
                            }
                        }
                    }
                    if (lyt != null) {
                        if (vpt != null) {
                            DbEntities dEnts1 = new DbEntities();
                            DbEntities dEnts2 = GetEntities(selectEntity);
                            foreach (DbEntity ent in entities.Values) {
                                if (!dEnts2.Contains(ent.ID)) {
                                    if (!dEnts1.Contains(ent.ID)) {
                                        dEnts1.Add(ent);
                                    }
                                }
                            }
                            selectEntity.Add(dEnts1, lyt, vpt);
                        }
                    }
                }
            }
            GC.KeepAlive(this);
            return result;
        }
        /// <summary>
        /// Parses the re-command arguments: layout ID at args[2], viewport ID at args[3], search
        /// point at args[4], ID count n at args[5], then the IDs. One tracker is created per
        /// resolved entity. Zero-length routes are skipped, as are non-route entities whose
        /// container node is neither a machine nor a junction. A tracker that sits on the first
        /// selected item's base point starts hidden. It returns n + 6, the index of the expand
        /// flag.
        /// </summary>
        private int CreateDivideToMoveTracker(string[] args) {
            uint viewID = 0;
            uint lytID = 0;
            int end = 0;
            int idx;
            lytID = StringConvert.ToUInt32(args[2]);
            viewID = StringConvert.ToUInt32(args[3]);
            mouseSearchPoint = Point.Parse(args[4]);
            end = StringConvert.ToInt32(args[5]);
            Tools.UInt32Collection ids = new Tools.UInt32Collection();
            idx = 6;
            if (idx < end + 6) {
                do {
                    ids.Add((uint)StringConvert.ToInt32(args[idx]));
                    idx++;
                } while (idx < end + 6);
            }
            trackerList = new List<Tracker>();
            foreach (uint v in ids) {
                Entities.Facility.FacilityEntity fEnt = FindEntity(v) as Entities.Facility.FacilityEntity;
                if (fEnt != null) {
                    if (fEnt.IsRoute()) {
                        if (fEnt.IsRouteZeroLength()) {
                            continue;
                        }
                    } else {
                        ContainerNode baseNode = fEnt.GetContainerNode();
                        if (baseNode != null) {
                            if (!fEnt.IsMachine() && !baseNode.Movement.IsJunction()) {
                                continue;
                            }
                        }
                    }
                    Tracker tracker = new Tracker();
                    tracker.ClientColorNo = Tools.SystemColorNo.TemporaryTracker;
                    tracker.CursorName = "MoveForBaseEntity";
                    tracker.Name = fEnt.ID.ToString();
                    tracker.ToolTipText = "高さを変更する要素を変更します。";
                    tracker.Clicked += TrackerClickedEventForDivideToMove;
                    tracker.LayoutID = lytID;
                    if (viewID != 0) {
                        Viewport vp = Viewports[viewID];
                        if (vp != null) {
                            tracker.Viewport = vp;
                        }
                    }
                    Point p1 = fEnt.BasePoint;
                    tracker.Point = p1;
                    Point p2 = selectEntity.Items[0].Entity.GetBasePoint();
                    if (tracker.Point.IsNear(p2)) {
                        tracker.Visible = false;
                    } else {
                        tracker.Visible = true;
                    }
                    AddTracker(tracker);
                    trackerList.Add(tracker);
                }
            }
            dividePoints = new PointArray();
            // The optional divide points follow the expand flag: the "DividePoints" marker at n +
            // 7, their count at n + 8, then the points. Points beyond the end of the arguments are
            // skipped.
            if (args.Length > end + 7 && args[end + 7] == "DividePoints") {
                idx = end + 8;
                int endNum = StringConvert.ToInt32(args[idx]);
                idx += 1;
                int idxOrg = idx;
                int endOrg = endNum + idx;
                if (idx < endOrg) {
                    do {
                        if (args.Length > idxOrg) {
                            Point p = Point.Parse(args[idxOrg]);
                            dividePoints.Add(p);
                        }
                        idxOrg++;
                    } while (idxOrg < endOrg);
                }
            }
            // If the first selected entity's node moves as a route, the selection is narrowed to
            // that entity alone and highlighted, so the command resumes on that route.
            Layout lyt = Layouts[lytID];
            Viewport vpt = Viewports[viewID];
            if (selectEntity.Items.Count > 0) {
                if (selectEntity.Items[0].Entity != null) {
                    if (lyt != null) {
                        if (vpt != null) {
                            Entities.Facility.FacilityEntity fEnt = selectEntity.Items[0].Entity as Entities.Facility.FacilityEntity;
                            if (fEnt != null) {
                                ContainerNode cNode = fEnt.GetContainerNode();
                                if (cNode != null) {
                                    if (cNode.Movement.GetType() == typeof(Entities.FacilityItems.MvRoute)) {
                                        DbEntities tEnts = new DbEntities();
                                        tEnts.Add(fEnt);
                                        selectEntity.Clear();
                                        selectEntity.Add(tEnts, lyt, vpt);
                                        ClearDummySelectEntity();
                                        AddDummySelectEntity(tEnts);
                                        AddDummySelectEntity(GetSingleEntities(tEnts));
                                    }
                                }
                            }
                        }
                    }
                }
            }
            return end + 6;
        }
        /// <summary>
        /// Picks the point written into the divide key. With tracker parameters, it takes the route
        /// projection nearest the clicked point (for single lines, only projections that fall on
        /// the segment) and the other-entity base point nearest it, and the entity wins on a tie or
        /// when closer. For example, route distance 300 and entity distance 300 give the entity's
        /// base point. Without tracker parameters it uses the last selected item's base point. The
        /// result is stored in the field and also returned.
        /// </summary>
        private Point GetMouseSearchPoint(List<SelectedEntity> selEntityList) {
            List<DbEntity> dbEntList;
            List<Entities.Facility.FacilityEntity> fntEntList = new List<Entities.Facility.FacilityEntity>();
            List<Viewport> viewList = new List<Viewport>();
            dbEntList = new List<DbEntity>();
            for (int i = 0; i < selEntityList.Count; i++) {
                DbEntity dbEnt = selEntityList[i].Entity;
                Entities.Facility.FacilityEntity fNt = dbEnt as Entities.Facility.FacilityEntity;
                if (fNt != null && fNt.IsRoute()) {
                    fntEntList.Add(fNt);
                    viewList.Add(selEntityList[i].Viewport);
                } else if (dbEnt != null) {
                    dbEntList.Add(dbEnt);
                }
            }
            if (selectEntity.TrackerParam != null) {
                double minL = 0;
                uint minID = 0;
                Point minP = new Point();
                for (int i = 0; i < fntEntList.Count; i++) {
                    Entities.Facility.SingleLine sl = fntEntList[i] as Entities.Facility.SingleLine;
                    if (sl != null) {
                        Viewport view = viewList[i];
                        if (view != null) {
                            List<uint> slIDs = sl.GetSingleLineIDs(view.ID);
                            for (int j = 0; j < slIDs.Count; j++) {
                                Entities.Facility.FacilityEntity fent = FindEntity(slIDs[j]) as Entities.Facility.FacilityEntity;
                                if (fent != null) {
                                    ContainerNode node = fent.GetContainerNode();
                                    if (node != null) {
                                        Line baseLine = node.Movement.GetLine();
                                        Point point = Line.Project(baseLine.S, baseLine.E, selectEntity.TrackerParam.SelectPoint);
                                        if (baseLine.IsOnLine(point)) {
                                            Point ptd = point - selectEntity.TrackerParam.SelectPoint;
                                            double av = ptd.Length();
                                            if ((minID == 0) || (minL > av)) {
                                                minID = fent.ID;
                                                minL = av;
                                                minP = point;
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    } else {
                        ContainerNode node = fntEntList[i].GetContainerNode();
                        if (node != null) {
                            Line baseLine = node.Movement.GetLine();
                            Point point = Line.Project(baseLine.S, baseLine.E, selectEntity.TrackerParam.SelectPoint);
                            Point ptd = point - selectEntity.TrackerParam.SelectPoint;
                            double av = ptd.Length();
                            if ((minID == 0) || (minL > av)) {
                                minID = fntEntList[i].ID;
                                minL = av;
                                minP = point;
                            }
                        }
                    }
                }
                double minLE = 0;
                uint minIDE = 0;
                Point minPE = new Point();
                for (int i = 0; i < dbEntList.Count; i++) {
                    Point baseP = dbEntList[i].GetBasePoint();
                    Point av = baseP - selectEntity.TrackerParam.SelectPoint;
                    double avl = av.Length();
                    if ((minIDE == 0) || (minLE > avl)) {
                        minIDE = dbEntList[i].ID;
                        minLE = avl;
                        minPE = dbEntList[i].GetBasePoint();
                    }
                }
                if (minID != 0) {
                    if (minIDE != 0) {
                        if ((minLE < minL) || Calc.IsNearValue(minLE, minL)) {
                            mouseSearchPoint = minPE;
                        } else {
                            mouseSearchPoint = minP;
                        }
                    } else {
                        mouseSearchPoint = minP;
                    }
                } else {
                    mouseSearchPoint = minPE;
                }
            } else {
                Point ptd = selEntityList[selEntityList.Count - 1].Entity.GetBasePoint();
                mouseSearchPoint = ptd;
            }
            GC.KeepAlive(this);
            return mouseSearchPoint;
        }
        /// <summary>
        /// Splits the route run that contains the current target before adjusting. It needs divide
        /// points, a selected viewport and a hidden tracker, and otherwise returns false. The first
        /// visible route tracker whose parallel run contains the hidden tracker's point supplies
        /// the run's entities, which are divided per container. Trackers whose point matches a new
        /// piece's base point are renamed to that piece. If the hidden tracker matches, the
        /// selection is replaced by that piece.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        private bool DivideForAdjustEntity() {
            if (dividePoints != null) {
                if (dividePoints.Count != 0) {
                    Layout lyt = null;
                    Viewport vpt = null;
                    for (int i = 0; i < selectEntity.Items.Count; i++) {
                        lyt = selectEntity.Items[i].Layout;
                        vpt = selectEntity.Items[i].Viewport;
                        if (lyt != null) {
                            if (vpt != null) {
                                break;
                            }
                        }
                    }
                    if (vpt == null) {
                        GC.KeepAlive(this);
                        return false;
                    }
                    if (lyt != null) {
                        Tracker tr = null;
                        for (int i = 0; i < trackerList.Count; i++) {
                            Tracker tracker = trackerList[i];
                            if (!tracker.Visible) {
                                tr = tracker;
                                break;
                            }
                        }
                        if (tr == null) {
                            GC.KeepAlive(this);
                            return false;
                        }
                        DbEntities rEnts = new DbEntities();
                        bool found = false;
                        for (int i = 0; i < trackerList.Count; i++) {
                            Tracker tracker = trackerList[i];
                            if (tracker.Visible) {
                                Entities.Facility.FacilityEntity fent = FindEntity(StringConvert.ToUInt32(tracker.Name)) as Entities.Facility.FacilityEntity;
                                if (fent != null) {
                                    if (fent.IsRoute()) {
                                        ContainerNode cNode = fent.GetContainerNode();
                                        if (cNode != null) {
                                            if (cNode.Movement.GetType() == typeof(Entities.FacilityItems.MvRoute)) {
                                                List<ContainerNode> cNodes = cNode.GetNodes_ParallelNodeToBranchingNode();
                                                for (int j = 0; j < cNodes.Count; j++) {
                                                    if (cNodes[j].Movement.GetLine().IsOnLine(tr.Point)) {
                                                        found = true;
                                                        break;
                                                    }
                                                }
                                                if (found) {
                                                    for (int jdx = 0; jdx < cNodes.Count; jdx++) {
                                                        rEnts.Add(FindEntity(cNodes[jdx].ID));
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                            if (found) {
                                break;
                            }
                        }
                        bool divided = false;
                        if (rEnts.Count > 0) {
                            Dictionary<uint, DbEntities> tEntities = ValleLia.Entities.Facility.Container.GetContainerEntities(rEnts);
                            foreach (uint id in tEntities.Keys) {
                                Entities.Facility.Container cont = FindEntity(id) as Entities.Facility.Container;
                                if (cont != null) {
                                    Tools.UInt32Collection tIDs = new Tools.UInt32Collection();
                                    if (cont.DivideContainer(tEntities[id], vpt, dividePoints, tIDs)) {
                                        for (int i = 0; i < trackerList.Count; i++) {
                                            Tracker tracker = trackerList[i];
                                            foreach (uint v in tIDs) {
                                                DbEntity ent = FindEntity(v);
                                                if (ent != null) {
                                                    Point p = ent.GetBasePoint();
                                                    if (tracker.Point.IsNear(p)) {
                                                        uint dummy = v;
                                                        tracker.Name = dummy.ToString();
                                                        if (!tracker.Visible) {
                                                            selectEntity.Clear();
                                                            DbEntities tEnts = new DbEntities();
                                                            tEnts.Add(ent);
                                                            selectEntity.Add(tEnts, lyt, vpt);
                                                        }
                                                        break;
                                                    }
                                                }
                                            }
                                        }
                                        divided = true;
                                    }
                                }
                            }
                        }
                        GC.KeepAlive(this);
                        return divided;
                    }
                }
            }
            GC.KeepAlive(this);
            return false;
        }
        /// <summary>
        /// Collects facility entities along the straight run from the node toward its parent and
        /// toward its first branch. Each direction stops at the first separate node, and nodes that
        /// do not resolve to facility entities are skipped.
        /// </summary>
        private DbEntities GetStraightEntityForJoint(ContainerNode node) {
            List<ContainerNode> nodes;
            DbEntities entities = new DbEntities();
            if (node.Parent != null) {
                nodes = node.GetNodes_StraightNodeToBranchingNodeOfOtherNodeSide(node.Parent);
                for (int jdx = 0; jdx < nodes.Count; jdx++) {
                    if (nodes[jdx].IsSeparate()) {
                        break;
                    }
                    Entities.Facility.FacilityEntity fent = FindEntity(nodes[jdx].ID) as Entities.Facility.FacilityEntity;
                    if (fent != null) {
                        entities.Add(fent);
                    }
                }
            }
            if (node.BranchNodeCount > 0) {
                nodes = node.GetNodes_StraightNodeToBranchingNodeOfOtherNodeSide(node.get_Branch(0));
                for (int jdx = 0; jdx < nodes.Count; jdx++) {
                    if (nodes[jdx].IsSeparate()) {
                        break;
                    }
                    Entities.Facility.FacilityEntity fent = FindEntity(nodes[jdx].ID) as Entities.Facility.FacilityEntity;
                    if (fent != null) {
                        entities.Add(fent);
                    }
                }
            }
            GC.KeepAlive(this);
            return entities;
        }
        /// <summary>
        /// Values parsed from the "TrackerInfo" arguments: the viewport that hosts the up/down
        /// buttons, their anchor point and rotation angle, and whether the first step goes up.
        /// </summary>
        public class TrackerInfo {
            public uint ViewportID;
            public Point Point;
            public double Angle;
            public bool Up;
        }
    }
}
