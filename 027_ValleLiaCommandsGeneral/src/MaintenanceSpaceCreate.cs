using System;
using System.Collections.Specialized;
using System.Windows.Forms;
using static ValleLia.Application;
using ValleLia.Databases;
using ValleLia.Drawing;
using ValleLia.Entities;
using ValleLia.Primitives;
using ValleLia.Entities.General;
using ValleLia.Entities.Drawing;
using ValleLia.Math;
using Point = ValleLia.Math.Point;
using Line = ValleLia.Math.Line;
using Rectangle = ValleLia.Math.Rectangle;
using Message = ValleLia.Application.Message;
using ValleLia.Tools;
using ValleLia.Forms.Controls;
using ValleLia.Forms;
using Viewport = ValleLia.Drawing.Viewport;
using StringCollection = System.Collections.Specialized.StringCollection;

namespace ValleLia.Commands.General {
    /// <summary>
    /// メンテナンススペースの操作クラスです。
    /// </summary>
    public partial class MaintenanceSpaceCreate : Command {
        /// <summary>
        /// Collects the picked points. Its Count drives the step sequence of every mode, and it is
        /// the SelectItem that OnStart installs.
        /// </summary>
        private SelectPoint			selectPoint;
        /// <summary>
        /// Used only in RadioType 5, after the center and start point are picked, to choose the
        /// sweep angle on a plane.
        /// </summary>
        private SelectAngleOnPlane	selectAngleOnPlane;
        /// <summary>
        /// Holds the selection passed to OnInitialize. It becomes the SelectItem while the user
        /// picks equipment to link, and Linked reads its first element.
        /// </summary>
        private SelectEntity        selectEntity;
        /// <summary>
        /// The candidate currently shown as a preview. It is reset to null after each commit or
        /// cancel, and the Creating* properties cast it.
        /// </summary>
        private Entity				entity;
        private MaintenanceSpaceCreateDrawingPanel panel;
        /// <summary>
        /// Supplies floor name, interval from bottom, thickness and link state to every Create
        /// method, and relays link-button changes through Link_CheckedChange.
        /// </summary>
        private MaintenanceSpaceCreateHeightPanel heightpanel;
        /// <summary>
        /// Holds helper cross marks and dashed lines. These are drawn only while building the
        /// four-point rectangle of RadioType 2.
        /// </summary>
        private RubberOfPrimitive	rubberItem;

        /// <summary>
        /// Passed to both AddLayerPanel and SetLayerInitial, so the layer panel and the initial
        /// layer read from the same settings key.
        /// </summary>
        private const string LayerInitialKey = @"ツール\メンテナンススペース\";

        /// <summary>
        /// MaintenanceSpaceCreate クラスの新しいインスタンスを初期化します。
        /// </summary>
        public MaintenanceSpaceCreate() {
        }

        /// <summary>
        /// 作成中のメンテナンススペースを取得します。
        /// </summary>
        public MaintenanceSpaceCubeBend CreatingCubeBend {
            // Returns null unless entity is a cube bend. Each Create method sets entity to null
            // just before reading this property, so CreateEntity runs on every call.
            get { return entity as MaintenanceSpaceCubeBend; }
        }

        /// <summary>
        /// 作成中のメンテナンススペースを取得します。
        /// </summary>
        public MaintenanceSpacePolyfaceSolid CreatingPolyfaceSolid {
            // Returns null unless entity is a polyface solid. As with CreatingCubeBend, a fresh
            // entity is therefore created on each rebuild.
            get { return entity as MaintenanceSpacePolyfaceSolid; }
        }

        /// <summary>
        /// コマンドの状態（選択枝など）を通知します。
        /// </summary>
        /// <param name="cmd">コマンド引数列</param>
        /// <param name="args">コマンド引数列</param>
        /// <param name="database">図形データベース</param>
        /// <param name="selectEntity">選択した図形の列</param>
        /// <param name="status">コマンドの状態オブジェクト</param>
        public static void OnCommandStatus(string[] cmd, string[] args, Database database,
            SelectEntity selectEntity, CommandStatus status) {
            // The "LinkWithEquipment" form needs at least four command elements. It is enabled
            // only when exactly one entity is selected and IsTargetEntity accepts it; zero or two
            // selections leave it disabled.
            if(cmd.Length >= 4 && cmd[3] == "LinkWithEquipment") {
                status.Enabled = false;
                if(selectEntity.Count == 1) {
                    status.Enabled = IsTargetEntity(selectEntity[0].Entity);
                }
            } else {
                // Any other command form is always enabled, whatever the selection.
                status.Enabled = true;
            }
        }

        /// <summary>
        /// コマンドを初期化します。
        /// </summary>
        /// <returns>操作点列が未指定のため操作を中止する場合は false 、それ以外は true を返します。</returns>
        /// <param name="cmd">コマンド引数列</param>
        /// <param name="args">コマンド引数列</param>
        /// <param name="selectEntity">選択した図形の列</param>
        public override bool OnInitialize(string[] cmd, string[] args,
            SelectEntity selectEntity) {
            // These panel instances are shared later with the context panel in OnShownContextForm,
            // so OnInitialize must run before OnStart and before the context form is shown.
            panel			= new MaintenanceSpaceCreateDrawingPanel();
            heightpanel		= new MaintenanceSpaceCreateHeightPanel();
            // The height panel receives the command's floor height setting and settings before it
            // is added, because it computes floor-relative heights from them.
            heightpanel.FloorHeightSetting = FloorHeightSetting;
            heightpanel.Settings = Settings; 
            AddLayerPanel(LayerPanelValueType.Create, LayerInitialKey);
            AddDesignPanel(DesignPanelValueType.All, true, true, true, true, false);
            AddPanel(panel);
            AddPanel(heightpanel);

            // Turned off here; OnStart sets ObjectStart itself when a valid target was
            // preselected.
            EnterByObjectStart = false;
            // Keeps the caller's selection. OnStart either uses it as the link target or clears
            // it.
            this.selectEntity = selectEntity;

            selectPoint			= new SelectPoint();
            // Picks snap to targets and are checked against layer and base floor; OnSelectingPoint
            // adds its own floor check on top.
            selectPoint.SelectMode = SelectPoint.SelectModeFlags.SnapTarget;
            selectPoint.CheckLayerAndBaseFloor = true;
            selectAngleOnPlane	= new SelectAngleOnPlane();

            // The rubber set is given the system rubber color here, but it is added to the display
            // only in OnStart.
            rubberItem			= new RubberOfPrimitive();
            rubberItem.SetFixColor(Application.SystemColors.Rubber);
            // GC.KeepAlive(this) only keeps this instance reachable up to this call. It has no
            // effect on the returned value.
            GC.KeepAlive(this);
            return true;
        }

        /// <summary>
        /// コマンドが起動された時に呼び出されます。
        /// </summary>
        public override void OnStart() {
            AddRubberItem(rubberItem);
            // A single preselected target starts the command in link mode. The interval from
            // bottom becomes the equipment's HeightFromBaseFloor plus the panel's relative height;
            // for example, 500 plus 300 gives 800.
            if(1 == selectEntity.Count && IsTargetEntity(selectEntity[0].Entity)) {
                ObjectStart = true;
				heightpanel.IsLinkButtonPushed = true;
                if(selectEntity[0].Entity is Entity baseEnt) {
                    heightpanel.SelectedFloorName = baseEnt.BaseFloor;
                    Point pt = baseEnt.BasePoint;
                    heightpanel.EntityHeight = pt.Z;
                    double rHeight = heightpanel.RelativeHeightLinkedMachine;
                    double setheight = baseEnt.HeightFromBaseFloor + rHeight;
                    heightpanel.IntervalFromBottom = setheight;
                }
            } else {
                // Without a valid single target, the selection is emptied so that Linked finds no
                // equipment to attach to.
                selectEntity.Clear();
            }
            // Point picking is always the first step, even in link mode, because the equipment is
            // already known.
            SelectItem = selectPoint;
            panel.RadioChanged += new EventHandler(OnRadioChanged);
            heightpanel.Link_CheckedChange += new EventHandler(OnLink_CheckedChange);
            // The angle pitch and message depend on panel.RadioType, so the panel must already
            // exist, as OnInitialize ensures.
            SetAnglePitch();
            SetOperationMessage();
            SetLayerInitial(LayerInitialKey);
        }

        /// <summary>
        /// コマンドが終了された時に呼び出されます。
        /// </summary>
        public override void OnEnd() {
            // Only the picked points are cleared; uncommitted candidates are not touched here.
            selectPoint.Clear();
            GC.KeepAlive(this);
        }

        /// <summary>
        /// ビューポートが変更された時に呼び出されます。
        /// </summary>
        public override void OnModeChanged() {
            // A viewport change drops every pick, leaves the angle stage, and cancels the
            // uncommitted preview, because the geometry was picked in the old view.
            selectPoint.Clear();
            if(SelectItem == selectAngleOnPlane) {
                SelectItem = selectPoint;
            }
            if(entity != null) {
                CancelUpdateEntities();
                entity = null;
                Invalidate();
            }
        }

        /// <summary>
        /// 〔Enter〕キーが内部的に押下された時に呼び出されます。
        /// </summary>
        public override void OnEnter() {
            // In polygon mode with three or more picks, Enter closes the polygon from the picks
            // alone. The null argument means no cursor point is appended; the result is then
            // linked if required, checked and committed.
            if(panel.RadioType == 3 && selectPoint.Count >= 3) {
                CreatePolyfaceSolid4(null);
                if(heightpanel.IsLinkButtonPushed) {
                    Linked();
                }                        
                CheckParametersOfMaintenanceSpacePolyfaceSolid();
                rubberItem.Clear();
            } else if(heightpanel.IsLinkButtonPushed) {
                if(ObjectStart) {
                    CommandEnd();
                } else {
                    heightpanel.IsLinkButtonPushed = false;
                }
            } else {
                // Outside link mode, Enter ends the command only when no point is pending; with
                // picks in progress it does nothing.
                if (selectPoint.Count == 0) {
                    CommandEnd();
                }
            }
        }

        /// <summary>
        /// <see cref="Command.OnEnter"/> が呼び出された時のコマンドの状態を通知します
        /// 。
        /// </summary>
        /// <param name="status">コマンドの状態オブジェクト</param>
        public override void OnEnterStatus(CommandStatus status) {
            // Mirrors OnEnter. Enter is enabled for polygon completion, disabled while points are
            // pending or an angle is being chosen, and enabled otherwise.
            if(panel.RadioType == 3 && selectPoint.Count >= 3) {
                status.Enabled = true;
            } else if(SelectItem == selectPoint && selectPoint.Count > 0) {
                status.Enabled = false;
            } else {
                if(SelectItem == selectAngleOnPlane) {
                    status.Enabled = false;
                } else {
                    status.Enabled = true;
                }
            }
            GC.KeepAlive(this);
        }

        /// <summary>
        /// 〔Esc〕キーが内部的に押下された時に呼び出されます。
        /// </summary>
        public override void OnBack() {
            // In the angle stage, Esc removes the start point with Back and reruns
            // OnSelectChangedPoint. With only the center left, that call restores the center as
            // base point.
            if(SelectItem == selectAngleOnPlane) {
                SelectItem = selectPoint;
                selectPoint.Back();
                OnSelectChangedPoint();
            } else if(SelectItem == selectEntity) {
                // While equipment is being picked, Esc only releases the link button.
                heightpanel.IsLinkButtonPushed = false;
            } else if(FlushCount > 0) {
                // When entities have been committed, FlushCount is positive and Esc undoes the
                // latest one. With nothing committed, Esc ends the command.
                Undo();
                entity = null;
            } else {
                CommandEnd();
            }
        }

        /// <summary>
        /// <see cref="Command.OnBack" /> が呼び出された時のコマンドの状態を通知します
        /// 。
        /// </summary>
        /// <param name="status">コマンドの状態オブジェクト</param>
        public override void OnBackStatus(CommandStatus status) {
            // Esc is always available, because OnBack always has something to do, down to ending
            // the command.
            status.Enabled = true;
            GC.KeepAlive(this);
        }

        /// <summary>
        /// 図形が選択される直前に呼び出されます。
        /// </summary>
        /// <returns>図形が選択可能な場合は true 、それ以外は false を返します。</returns>
        /// <param name="entity">件の図形</param>
        public override bool OnSelectingEntity(DbEntity entity) {
            // Entities are selectable only in the equipment-picking stage, and only those that
            // IsTargetEntity accepts; in every other stage all entities are refused.
            if(SelectItem == selectEntity) {
                bool ret = IsTargetEntity(entity);
                GC.KeepAlive(this);
                return ret;
            }
            GC.KeepAlive(this);
            return false;
        }

        /// <summary>
        /// 図形が選択された時に呼び出されます。
        /// </summary>
        public override void OnSelectChangedEntity() {
            // Once equipment is picked, the command returns to point picking and enables the
            // machine height box. It then copies floor and heights from the equipment, using the
            // same sum as OnStart.
            if(0 < selectEntity.Count) {
                SelectItem = selectPoint;
                heightpanel.SetEnabledMachineHeightValueBox(true);
                if(selectEntity[0].Entity is Entity baseEnt) {
                    heightpanel.SelectedFloorName = baseEnt.BaseFloor;
                    Point pt = baseEnt.BasePoint;
                    heightpanel.EntityHeight = pt.Z;
                    double rHeight = heightpanel.RelativeHeightLinkedMachine;
                    double setheight = baseEnt.HeightFromBaseFloor + rHeight;
                    heightpanel.IntervalFromBottom = setheight;
                }
                SetOperationMessage();
            }
        }

        /// <summary>
        /// 点が移動された時に呼び出されます。
        /// </summary>
        /// <param name="tempItem">一次選択したスナップ点</param>
        public override void OnMovePoint(SelectedPoint tempItem) {
            // The tooltip shows the floor and height only when the snapped normal is parallel to
            // Z. The sign is added only for non-negative heights: 1200 gives "+1200", while -300
            // already carries its minus sign.
            if(tempItem != null && selectPoint != null
                && tempItem.Normal.IsParallel(Point.ZVector)) {
                double height = heightpanel.IntervalFromBottom;
                string sign = ( height >= 0)?"+": "";
                selectPoint.ToolTipText = 
                    heightpanel.SelectedFloorName + sign + height;
            } else {
                selectPoint.ToolTipText = "";
            }
            // In the two-corner rectangle mode, the preview follows the cursor after the first
            // corner. It is cleared instead when the cursor's normal is at 90 degrees to Z, as on
            // a section view.
            if(panel.RadioType == 0 && selectPoint.Count == 1) {
                Point normal = Point.ZVector;
                double angle = Point.Angle(tempItem.Normal, normal);
                if(Angle.IsNear(angle, 90)) {
                    rubberItem.Clear();
                    GC.KeepAlive(this);
                    return;
                }
                CreatePolyfaceSolid1(tempItem);
                SetRedrawRubber();
            } else if(panel.RadioType == 1 && selectPoint.Count == 1) {
                // In the center-and-vertex mode, the preview is rebuilt from the center and the
                // cursor as the vertex.
                CreatePolyfaceSolid2(tempItem);
                SetRedrawRubber();
            } else if(panel.RadioType == 2) {
                rubberItem.Clear();
                if(selectPoint.Count == 1) {
                    Point point = selectPoint[0].Point;
                    AddRubberPoint(tempItem, point);
                    AddRubberLine(tempItem, selectPoint[0].Point, tempItem.Point);
                }
                if(selectPoint.Count == 2) {
                    Point point	= GetProjectPoint(tempItem, tempItem.Point);
                    AddRubberPoint(tempItem, selectPoint[0].Point);
                    AddRubberPoint(tempItem, selectPoint[1].Point);
                    AddRubberPoint(tempItem, point);
                    AddRubberLine(tempItem, selectPoint[0].Point, selectPoint[1].Point);
                    Point point1 = (selectPoint[0].Point + selectPoint[1].Point) / 2;
                    AddRubberLine(tempItem, point1, point);
                }
                if(selectPoint.Count == 3) {
                    Point point1 = GetProjectPoint(tempItem, selectPoint[2].Point);
                    Point point2 = GetProjectPoint(tempItem, tempItem.Point);
                    AddRubberPoint(tempItem, selectPoint[0].Point);
                    AddRubberPoint(tempItem, selectPoint[1].Point);
                    AddRubberPoint(tempItem, point1);
                    AddRubberPoint(tempItem, point2);
                    AddRubberLine(tempItem, selectPoint[0].Point, selectPoint[1].Point);
                    Point point3 = (selectPoint[0].Point + selectPoint[1].Point) / 2;
                    AddRubberLine(tempItem, point3, point1);
                    Point point4 = (selectPoint[0].Point + selectPoint[1].Point) / 2;
                    AddRubberLine(tempItem, point4, point2);
                }
                // The rubber is shown in the cursor's layout only after at least one pick, so an
                // empty set stays hidden.
                if(selectPoint.Count > 0) {
                    rubberItem.LayoutID = tempItem.Layout.ID;
                    rubberItem.Visible = true;
                }
                // With three picks, a preview solid is also built unless the cursor's normal is at
                // 90 degrees to Z, in which case all guides are dropped.
                if(selectPoint.Count == 3) {
                    Point normal = Point.ZVector;
                    double angle = Point.Angle(tempItem.Normal, normal);
                    if(Angle.IsNear(angle, 90)) {
                        rubberItem.Clear();
                        GC.KeepAlive(this);
                        return;
                    }
                    rubberItem.LayoutID = tempItem.Layout.ID;
                    rubberItem.Visible = true;
                    CreatePolyfaceSolid3(tempItem);
                    SetRedrawRubber();
                }
            } else if(panel.RadioType == 3 && selectPoint.Count >= 1) {
                // The polygon preview uses every pick plus the cursor as its last vertex.
                CreatePolyfaceSolid4(tempItem);
                SetRedrawRubber();
            } else if(panel.RadioType == 4) {
                // Modes 4 and 5 both preview a full 360-degree bend once the center is picked;
                // mode 5 narrows the angle later in the angle stage.
                if(selectPoint.Count == 1) {
                    CreateCubeBend(selectPoint[0], tempItem, 360);
                    SetRedrawRubber();
                }
            } else if(panel.RadioType == 5) {
                if(selectPoint.Count == 1) {
                    CreateCubeBend(selectPoint[0], tempItem, 360);
                    SetRedrawRubber();
                }
            }
            // Redraws after every move so that the preview and guides stay current.
            Invalidate();
        }

        /// <summary>
        /// 点カーソルが別の移されたか、或いはスナップ対象の図形から外れた時に呼び出されます。
        /// </summary>
        public override void OnLeavePoint() {
            // When the cursor leaves a snap target, the preview is discarded so that no stale
            // candidate stays on screen.
            if(entity != null) {
                CancelUpdateEntities();
                entity = null;
                Invalidate();
            }
        }

        /// <summary>
        /// 点が選択される前に呼び出されます。
        /// </summary>
        /// <returns>位置が選択可能な場合は true 、それ以外は false を返します。</returns>
        /// <param name="tempItem">一次選択したスナップ点</param>
        public override bool OnSelectingPoint(SelectedPoint tempItem) {
            // Any non-zero result from the layer and floor check refuses the point, using the
            // floor chosen in the height panel.
            if(CheckLayerIDAndFloor(heightpanel.SelectedFloorName) != 0) { 
                GC.KeepAlive(this);
                return false;
            }
            return true;
        }

        /// <summary>
        /// 点が選択された時に呼び出されます。
        /// </summary>
        public override void OnSelectChangedPoint() {
            // When every pick has been removed, for example by Back, the preview is cancelled, the
            // base point is reset and the message returns to the first step.
            if(0 == selectPoint.Count) {
                if(entity != null) {
                    CancelUpdateEntities();
                    entity = null;
                    Invalidate();
                }
                selectPoint.SetBasePoint();
                SetOperationMessage();
                return;
            } else {
                // In modes 0 to 3, a latest pick whose normal is at 90 degrees to Z discards all
                // picks. Modes 4 and 5 skip this check.
                if (panel.RadioType < 4) {
                    if (selectPoint.Count > 0) {
                        Point angle = Point.ZVector;
                        int c = selectPoint.Count;
                        int previousIndex = c - 1;
                        double angle2 = Point.Angle(selectPoint[previousIndex].Normal, angle);
                        if (Angle.IsNear(angle2, 90)) {
                            selectPoint.Clear();
                            SetOperationMessage();
                            return;
                        }
                    }
                }
                if(panel.RadioType == 0) {
                    // The second corner completes the rectangle. It is linked if required and then
                    // checked and committed by CheckParametersOfMaintenanceSpacePolyfaceSolid,
                    // which also resets the picks.
                    if(selectPoint.Count >= 2) {
                        CreatePolyfaceSolid1(selectPoint[1]);
                        if(heightpanel.IsLinkButtonPushed) {
                            Linked();
                        }                        
                        CheckParametersOfMaintenanceSpacePolyfaceSolid();
                    } else if(selectPoint.Count == 1) {
                        // After the first pick, it becomes the base point, so that relative input
                        // and the angle pitch measure from it.
                        selectPoint.SetBasePoint(selectPoint[0].Point);
                    } else {
                        entity = null;
                        selectPoint.SetBasePoint();
                    }
                } else if(panel.RadioType == 1) {
                    // The second pick, the vertex, completes the rectangle. It is linked first and
                    // committed only if CheckParameters passes; otherwise the collected messages
                    // are shown and the candidate is cancelled. The picks and guides are reset
                    // either way.
                    if(selectPoint.Count == 2) {
                        CreatePolyfaceSolid2(selectPoint[1]);
                        if(heightpanel.IsLinkButtonPushed) {
                            Linked();
                        }
                        StringCollection errorPrms = new StringCollection();
                        if(entity.CheckParameters(errorPrms)) {
                            FlushUpdateEntities();
                        } else {
                            Message.Error(errorPrms);
                            CancelUpdateEntities();
                        }
                        SetRedrawRubber();
                        selectPoint.Clear();
                        selectPoint.SetBasePoint();
                        rubberItem.Clear();
                    } else if(selectPoint.Count == 1) {
                        selectPoint.SetBasePoint(selectPoint[0].Point);
                    } else {
                        entity = null;
                        selectPoint.SetBasePoint();
                    }
                } else if(panel.RadioType == 2) {
                    // The fourth pick sets the remaining side. Picks 1 and 2 give one side, and
                    // picks 3 and 4 are projected onto the perpendicular through the midpoint of
                    // that side.
                    if(selectPoint.Count >= 4) {
                        CreatePolyfaceSolid3(selectPoint[3]);
                        if(heightpanel.IsLinkButtonPushed) {
                            Linked();
                        }
                        CheckParametersOfMaintenanceSpacePolyfaceSolid();
                        rubberItem.Clear();
                    } else if(selectPoint.Count == 1) {
                        selectPoint.SetBasePoint(selectPoint[0].Point);
                    } else {
                        entity = null;
                        selectPoint.SetBasePoint();
                    }
                } else if(panel.RadioType == 3) {
                    // Each polygon pick rebuilds the candidate from the picks only and moves the
                    // base point to the latest pick. The polygon is committed only by Enter.
                    if(selectPoint.Count >= 1) {
                        CreatePolyfaceSolid4(null);
                        int lastIndex = selectPoint.Count - 1;
                        selectPoint.SetBasePoint(selectPoint[lastIndex].Point);
                        SetRedrawRubber();
                    } else {
                        CancelUpdateEntities();
                        entity = null;
                        SetRedrawRubber();
                        selectPoint.SetBasePoint();
                    }
                } else if(panel.RadioType == 4) {
                    // p1 and p2 both refer to selectPoint, so p2[0] is the center and p1[1] the
                    // point on the circumference; the full circle is committed after linking and
                    // checking.
                    if(selectPoint.Count == 2) {
                        SelectPoint p1 = selectPoint;
                        SelectPoint p2 = selectPoint;
                        CreateCubeBend(p2[0], p1[1], 360);
                        if(heightpanel.IsLinkButtonPushed) {
                            Linked();
                        }
                        StringCollection errorPrms = new StringCollection();
                        if(entity.CheckParameters(errorPrms)) {
                            FlushUpdateEntities();
                        } else {
                            Message.Error(errorPrms);
                            CancelUpdateEntities();
                        }
                        SetRedrawRubber();
                        selectPoint.Clear();
                        selectPoint.SetBasePoint();
                    } else if(selectPoint.Count == 1) {
                        selectPoint.SetBasePoint(selectPoint[0].Point);
                    } else {
                        entity = null;
                        selectPoint.SetBasePoint();
                    }
                } else if(panel.RadioType == 5) {
                    // The center becomes the base point, and the start point opens the angle
                    // stage. The plane goes through the center, with the start point's normal and
                    // the unit direction from center to start, and allows angles over 360 degrees.
                    if(selectPoint.Count == 1) {
                        selectPoint.SetBasePoint(selectPoint[0].Point);
                    } else if(selectPoint.Count == 2) {
                        Point basePoint	= selectPoint[0].Point;
                        Point basePointNormal = selectPoint[1].Normal;
                        selectAngleOnPlane.SetPlane(
                            DrawingMode,
                            basePoint,
                            basePointNormal,
                            (selectPoint[1].Point - basePoint).UnitVector(), 0, SelectAngleOnPlane.AngleRangeMode.Range360);
                        SelectItem = selectAngleOnPlane;
                    } else {
                        if(entity != null) {
                            CancelUpdateEntities();
                            entity = null;
                            Invalidate();
                        }
                        selectPoint.SetBasePoint();
                    }
                }
                SetOperationMessage();
            }
        }

        /// <summary>
        /// 角度が移動された時に呼び出されます。
        /// </summary>
        /// <param name="tempItem">一次選択した角度</param>
        public override void OnMoveAngleOnPlane(SelectedAngleOnPlane tempItem) {
            // Each angle move rebuilds the bend from the center, the start point and the signed
            // angle; CreateCubeBend turns a negative angle into a reversed bend.
            double angle = tempItem.Angle;
            SelectPoint	selected;
            SelectPoint	temp = selected = selectPoint;
            CreateCubeBend(temp[0], selected[1], angle);
            GC.KeepAlive(this);
        }

        /// <summary>
        /// 角度が別の移動されたか、或いは移動体から外れた時に呼び出されます。
        /// </summary>
        public override void OnLeaveAngleOnPlane() {
            // Leaving the angle target discards the preview, in the same way as OnLeavePoint.
            if(entity != null) {
                CancelUpdateEntities();
                entity = null;
                Invalidate();
            }
        }

        /// <summary>
        /// 角度が選択された時に呼び出されます。
        /// </summary>
        /// <param name="item">一次選択した角度</param>
        public override void OnSelectAngleOnPlane(SelectedAngleOnPlane item) {
            // The chosen angle commits the bend built during the last move. It is linked first,
            // and then flushed or, on failed checks, reported and cancelled.
            if(heightpanel.IsLinkButtonPushed) {
                Linked();
            }
            StringCollection errorPrms = new StringCollection();
            if(entity.CheckParameters(errorPrms)) {
                FlushUpdateEntities();
            } else {
                Message.Error(errorPrms);
                CancelUpdateEntities();
            }
            // Whatever the outcome, the command resets to an empty point pick, and both branches
            // return to point selection.
            entity = null;
            selectPoint.Clear();
            selectPoint.SetBasePoint();
            if(heightpanel.IsLinkButtonPushed) {
                SelectItem = selectPoint;
            }else{
                SelectItem = selectPoint;
            }
            SetOperationMessage();
        }

        /// <summary>
        /// 操作フォームが表示された時に呼び出されます。
        /// </summary>
        /// <param name="contextForm">操作フォームの要素。未指定の場合は null 。</param>
        public override void OnShownContextForm(ContextForm contextForm) {
            // The context form hosts the same drawing and height panel instances as the command,
            // so changes made there reach RadioType and the heights directly.
            ContextPanel cp = new ContextPanel();
            MaintenanceSpaceCreateContextPanel mscp 
                = new MaintenanceSpaceCreateContextPanel(panel, heightpanel);
            cp.AddControl(mscp);
            contextForm.Panel = cp;
            GC.KeepAlive(this);
        }

        /// <summary>
        /// 作成した保守スペースを、選択された機器に連動させます。
        /// </summary>
        private void Linked() {
            // A link is added only when the candidate is a MaintenanceSpaceBase and the first
            // selected item is an Entity; otherwise nothing happens.
            MaintenanceSpaceBase space = entity as MaintenanceSpaceBase;
            if(space != null && 0 < selectEntity.Count && selectEntity[0].Entity is Entity baseEnt) {
                space.AddLinkForMaintenanceSpace(baseEnt);
            }
        }

        /// <summary>
        /// 操作メッセージをセットします。
        /// </summary>
        private void SetOperationMessage() {
            const string createName = "メンテナンススペース";
            string widthName = "メンテナンススペースの横幅";
            string heightName = "メンテナンススペースの縦幅";
            // The message is chosen first by stage, then by mode and pick count. Counts with no
            // branch, such as mode 0 with two picks, keep the previous message.
            if(SelectItem == selectEntity) {
                OperationMessage = string.Format("リンクする機器を選択します。");
            } else if(panel.RadioType == 0) {
                if(0 == selectPoint.Count) {
                    OperationMessage = string.Format(
                        "{0}の対角点になる位置を２ヶ所､指定します。平面から見た矩形の頂点を指定します。(断面ビューからの指定はできません)", createName
                    );
                } else if(1 == selectPoint.Count) {
                    OperationMessage = "対角にあたる､もう一方の頂点を指定します";
                }
            } else if(panel.RadioType == 1) {
                if(selectPoint.Count == 1) {
                    OperationMessage = string.Format("{0}の頂点を指定します。", createName);
                } else {
                    OperationMessage = string.Format("{0}の中心点を指定します。", createName);
                }
            } else if(panel.RadioType == 2) {
                if(0 == selectPoint.Count) {
                    OperationMessage = string.Format(
                        "{0}の四辺になる位置を４ヶ所､指定します。１点目は{0}を描き出す位置を指定します。(断面ビューからの指定はできません)", createName
                    );
                } else if(1 == selectPoint.Count) {
                    OperationMessage = string.Format(
                        "２点目は､{0}を指定します", widthName
                    );
                } else if(2 == selectPoint.Count) {
                    OperationMessage = string.Format(
                        "３点目は､{0}を指定します", heightName
                    );
               } else if(3 == selectPoint.Count) {
                    OperationMessage = string.Format(
                        "４点目で､{0}を決定します。(この描き方は１､２点目で{0}を､３､４点目で{1}を指定してもかまいません)", heightName, widthName
                    );
                }
            } else if(panel.RadioType == 3) {
                // In polygon mode the message is the same for any number of picks, since more
                // vertices may always follow.
                OperationMessage = string.Format("{0}の端点になる位置を指定します。", createName);
            } else if(panel.RadioType == 4) {
                if(0 == selectPoint.Count) {
                    OperationMessage = string.Format("{0}の中心点を指定します。", createName);
                } else if(1 == selectPoint.Count) {
                    OperationMessage = "円周上の位置を指定します。";
                }
            } else if(panel.RadioType == 5) {
                if(0 == selectPoint.Count) {
                    OperationMessage = string.Format("{0}の中心点を指定します。", createName);
                } else if(1 == selectPoint.Count) {
                    OperationMessage = "始点を指定します。";
                } else if(2 == selectPoint.Count) {
                    OperationMessage = "終点を指定します。";
                }
            }
        }

        /// <summary>
        /// メンテナンススペースをセットします。
        /// </summary>
        /// <param name="tempItem">一次選択したスナップ点</param>
        private void CreatePolyfaceSolid1(SelectedPoint tempItem) {
            // The rectangle's center is the midpoint of the first pick and the cursor; for
            // example, (0,0,0) and (4,2,0) give (2,1,0). Width and height are the absolute
            // Valvavan values of their difference with the first pick's Vector and with
            // Cross(Normal, Vector).
            if(0 == selectPoint.Count) {
                GC.KeepAlive(this);
                return;
            }
            // The previous uncommitted candidate is cancelled before a new one is built, so only
            // one preview exists at a time.
            CancelUpdateEntities();
            entity = null;
            MaintenanceSpacePolyfaceSolid creating = CreatingPolyfaceSolid;
            if(creating == null) {
                creating = (MaintenanceSpacePolyfaceSolid)CreateEntity(typeof(MaintenanceSpacePolyfaceSolid));
            }
            SelectedPoint first = selectPoint[0];
            Rectangle rect	= new Rectangle();
            rect.Center		= new Point(
                (first.Point.X + tempItem.Point.X) * 0.5,
                (first.Point.Y + tempItem.Point.Y) * 0.5,
                (first.Point.Z + tempItem.Point.Z) * 0.5
            );
            rect.Vector		= selectPoint[0].Vector;
            rect.Normal		= selectPoint[0].Normal;
            Point diffPoint = first.Point - tempItem.Point;
            rect.Width		= System.Math.Abs(Point.Valvavan(diffPoint, selectPoint[0].Vector));
            Point cross     = Point.Cross(selectPoint[0].Normal, selectPoint[0].Vector);
            Point diffPoint1 = first.Point - tempItem.Point;
            rect.Height		= System.Math.Abs(Point.Valvavan(diffPoint1, cross));
            PointArray pts	= new PointArray();
            int i = 0;
            // The four corners come from get_Edge with indices 0 to 3, in the rectangle's own
            // order.
            do {
                pts.Add(rect.get_Edge(i));
                i = i + 1;
            }while(i < 4);
            // The base point is the center of the corners' bounding box, built from the
            // componentwise Minimum and Maximum.
            Point low	= pts.Minimum();
            Point high	= pts.Maximum();
            Point center = new Point(
                (high.X + low.X) * 0.5,
                (high.Y + low.Y) * 0.5,
                (high.Z + low.Z) * 0.5
            );
            // When IsParallel returns true and leaves parallelness false, the base point's Z is
            // replaced by the panel's interval from bottom, and that interval is also stored on
            // the entity.
            bool parallelness 	= true;
            if(selectPoint[0].Normal.IsParallel(new Point(0.0, 0.0, 1.0), ref parallelness) == true){
                if(parallelness == false){
                    center.Z = heightpanel.IntervalFromBottom;
                }
            }
            creating.BasePoint = center;
            creating.Normal = selectPoint[0].Normal;
            creating.Vector	= selectPoint[0].Vector;
            creating.BaseFloor = heightpanel.SelectedFloorName;
            if(parallelness == false){
                creating.IntervalFromBottom = heightpanel.IntervalFromBottom;
            }                
            creating.Thickness = heightpanel.Thickness;
            creating.SetPoints(pts);
            // Pen color, width, pattern and paint come from the design panel at the moment of the
            // rebuild, so panel edits apply to the next preview.
            creating.PenColor = base.DesignPanel.Color;
            creating.PenWidth = base.DesignPanel.Width;
            creating.PenPattern = base.DesignPanel.Pattern;
            creating.Paint = base.DesignPanel.Paint;
            creating.LayerID = GetLayerID(); 
            // Assigned last, so that preview and commit logic see only a fully configured
            // candidate.
            entity = creating;
        }

        /// <summary>
        /// メンテナンススペースをセットします。
        /// </summary>
        /// <param name="tempItem">一次選択したスナップ点</param>
        private void CreatePolyfaceSolid2(SelectedPoint tempItem) {
            // The first pick is the center and the cursor is a vertex, so both absolute Valvavan
            // values are doubled; values of 3 and 2 give a width of 6 and a height of 4.
            if(0 == selectPoint.Count) {
                GC.KeepAlive(this);
                return;
            }
            CancelUpdateEntities();
            entity = null;
            MaintenanceSpacePolyfaceSolid creating = CreatingPolyfaceSolid;
            if(creating == null) {
                creating = (MaintenanceSpacePolyfaceSolid)CreateEntity(typeof(MaintenanceSpacePolyfaceSolid));
            }
            SelectedPoint point		= selectPoint[0];
            Rectangle rect	    	= new Rectangle();
            rect.Center		        = point.Point;
            rect.Vector		        = selectPoint[0].Vector;
            rect.Normal		        = selectPoint[0].Normal;
            Point diffPoint	        = point.Point - tempItem.Point;
            rect.Width		        = System.Math.Abs(Point.Valvavan(diffPoint, selectPoint[0].Vector)) * 2;
            Point cross		        = Point.Cross(selectPoint[0].Normal, selectPoint[0].Vector);
            Point diffPoint1    	= point.Point - tempItem.Point;
            rect.Height		        = System.Math.Abs(Point.Valvavan(diffPoint1, cross)) * 2;
            PointArray pts	        = new PointArray();
            int i = 0;
            do {
                pts.Add(rect.get_Edge(i));
                i = i + 1;
            }while(i < 4);
            // Here the base point is the picked center itself. Unlike mode 0, its Z is never
            // replaced; only IntervalFromBottom is set in the non-parallel case.
            creating.BasePoint      = point.Point; 
            creating.Normal         = selectPoint[0].Normal;
            creating.Vector	        = selectPoint[0].Vector;
            creating.BaseFloor      = heightpanel.SelectedFloorName;
            bool parallelness 	    = true;
            if(selectPoint[0].Normal.IsParallel(new Point(0.0, 0.0, 1.0), ref parallelness) == true){
                if(parallelness == false){
                    creating.IntervalFromBottom = heightpanel.IntervalFromBottom;
                }
            }
            creating.Thickness      = heightpanel.Thickness;
            creating.SetPoints(pts);
            creating.PenColor = base.DesignPanel.Color;
            creating.PenWidth = base.DesignPanel.Width;
            creating.PenPattern = base.DesignPanel.Pattern;
            creating.Paint = base.DesignPanel.Paint;
            creating.LayerID = GetLayerID(); 
            entity = creating;
        }

        /// <summary>
        /// メンテナンススペースをセットします。
        /// </summary>
        /// <param name="tempItem">一次選択したスナップ点</param>
        private void CreatePolyfaceSolid3(SelectedPoint tempItem) {
            // The frame is built from the first two picks. Axis is Cross(v, cursor normal), and
            // the third pick and the cursor are projected onto the line from the midpoint along
            // axis; the center lies halfway between the two projections.
            if(0 == selectPoint.Count) {
                GC.KeepAlive(this);
                return;
            }
            CancelUpdateEntities();
            entity = null;
            MaintenanceSpacePolyfaceSolid creating = CreatingPolyfaceSolid;
            if(creating == null) {
                creating = (MaintenanceSpacePolyfaceSolid)CreateEntity(typeof(MaintenanceSpacePolyfaceSolid));
            }
            SelectedPoint first 	= selectPoint[0];
            SelectedPoint second  	= selectPoint[1];
            SelectedPoint third 	= selectPoint[2];
            Point v 	    	= (first.Point - second.Point).UnitVector();
            Point n		        = tempItem.Normal;
            Point axis	        = Point.Cross(v, n);
            Line	line 	    = new Line();
            Point mid       	= (first.Point + second.Point) / 2;
            line.S          	= mid;
            // The end point is placed one unit along axis, so the line has the axis direction used
            // by Project.
            Point next          = axis * 1;
            Point point     	= line.S + next;
            line.E          	= point;
            Point e             = line.Project(third.Point);
            Point p             = line.Project(tempItem.Point);
            Point center    	= (e + p) / 2;
            creating.BasePoint  = center;
            // The solid's normal comes from the cursor and its Vector is the computed axis, while
            // the parallel check below uses the first pick's normal.
            creating.Normal     = n;
            creating.Vector	    = axis;
            creating.BaseFloor  = heightpanel.SelectedFloorName;
            bool parallelness   = true;
            if(selectPoint[0].Normal.IsParallel(new Point(0.0, 0.0, 1.0), ref parallelness) == true){
                if(parallelness == false){
                    creating.IntervalFromBottom = heightpanel.IntervalFromBottom;
                }
            }
            creating.Thickness = heightpanel.Thickness;
            Rectangle rect	    = new Rectangle();
            rect.Center		    = creating.BasePoint;
            rect.Vector		    = creating.Vector;
            rect.Normal		    = creating.Normal;
            // The width is the distance between the two projections; the height is the length of
            // the side between picks 1 and 2.
            rect.Width		    = e.Distance(p);
            rect.Height		    = first.Point.Distance(second.Point);
            PointArray pts	    = new PointArray();
            int i = 0;
            do {
                pts.Add(rect.get_Edge(i));
                i = i + 1;
            }while(i < 4);
            creating.SetPoints(pts);
            creating.PenColor = base.DesignPanel.Color;
            creating.PenWidth = base.DesignPanel.Width;
            creating.PenPattern = base.DesignPanel.Pattern;
            creating.Paint = base.DesignPanel.Paint;
            creating.LayerID = GetLayerID(); 
            entity = creating;
        }

        /// <summary>
        /// メンテナンススペースをセットします。
        /// </summary>
        /// <param name="tempItem">一次選択したスナップ点</param>
        private void CreatePolyfaceSolid4(SelectedPoint tempItem) {
            // There is no empty-selection guard here. Callers reach this method only with at least
            // one pick, and the method reads selectPoint[0] for normal, vector and the parallel
            // check.
            CancelUpdateEntities();
            entity = null;
            MaintenanceSpacePolyfaceSolid creating = CreatingPolyfaceSolid;
            if(creating == null) {
                creating = (MaintenanceSpacePolyfaceSolid)CreateEntity(typeof(MaintenanceSpacePolyfaceSolid));
            }
            PointArray points   = new PointArray();
            int i = 0;
            // The picks are copied in order, and a non-null cursor point is appended as the
            // trailing vertex of the preview.
            if(0 < selectPoint.Count) {
                do {
                    points.Add(selectPoint[i].Point);
                    i = i + 1;
                }while(i < selectPoint.Count);
            }
            if(tempItem != null) {
                points.Add(tempItem.Point);
            }
            creating.PenColor = base.DesignPanel.Color;
            creating.PenWidth = base.DesignPanel.Width;
            creating.PenPattern = base.DesignPanel.Pattern;
            creating.Paint = base.DesignPanel.Paint;
            // The base point is the bounding-box center of all vertices, with Z replaced by the
            // interval from bottom in the same case as mode 0.
            Point low	= points.Minimum();
            Point high	= points.Maximum();
            Point center= new Point(
                (high.X + low.X) * 0.5,
                (high.Y + low.Y) * 0.5,
                (high.Z + low.Z) * 0.5
            );
            bool parallelness 	= true;
            if(selectPoint[0].Normal.IsParallel(new Point(0.0, 0.0, 1.0), ref parallelness) == true){
                if(parallelness == false){
                    center.Z = heightpanel.IntervalFromBottom;
                }
            }
            creating.BasePoint = center;
            creating.Normal = selectPoint[0].Normal;
            creating.Vector	= selectPoint[0].Vector;
            creating.BaseFloor = heightpanel.SelectedFloorName;
            if(parallelness == false){
                creating.IntervalFromBottom = heightpanel.IntervalFromBottom;
            }
            creating.SetPoints(points);
            creating.Thickness = heightpanel.Thickness;
            creating.LayerID = GetLayerID(); 
            entity = creating;
        }

        /// <summary>
        /// メンテナンススペースの辺が交差している場合などにエラーを表示し、
        /// 問題が無ければ図形を確定します。
        /// </summary>
        private void CheckParametersOfMaintenanceSpacePolyfaceSolid() {
            StringCollection sc = new StringCollection();
            // Only a polyface solid is handled. Crossing edges are reported without running
            // CheckParameters; otherwise CheckParameters may commit, and any collected message is
            // shown and cancels the candidate.
            if(this.entity is MaintenanceSpacePolyfaceSolid e) {
                if(e.IsCrossArea()) {
                    sc.Add("他の辺と交差したメンテナンススペースを作成することはできません。");
                } else if(e.CheckParameters(sc)) {
                    FlushUpdateEntities();
                }
                if(sc.Count > 0) {
                    Message.Error(sc);
                    CancelUpdateEntities();
                }
                // After checking, the preview, candidate and picks are reset, whatever the
                // outcome.
                SetRedrawRubber();
                entity = null;
                selectPoint.Clear();
                selectPoint.SetBasePoint();
                GC.KeepAlive(this);
            }
        }

        /// <summary>
        /// 円筒屈曲をセットします。
        /// </summary>
        /// <param name="p1">基線１</param>
        /// <param name="p2">基線２</param>
        /// <param name="angle">角度</param>
        private void CreateCubeBend(SelectedPoint p1, SelectedPoint p2, double angle) {
            // The bend is centered on p1. Plane.Project is given p1's point, p2's normal and
            // point, and p1's normal as direction, and the radius is the distance from p1 to the
            // result.
            CancelUpdateEntities();
            entity = null;
            MaintenanceSpaceCubeBend creating = CreatingCubeBend;
            if(creating == null) {
                creating = (MaintenanceSpaceCubeBend)CreateEntity(typeof(MaintenanceSpaceCubeBend));
            }
            Point angleDir      = p1.Normal;
            Point point	        = Plane.Project(p1.Point, p2.Normal, 
                p2.Point, angleDir);
            creating.LayerID    = GetLayerID();
            creating.PenColor   = base.DesignPanel.Color;
            creating.PenWidth   = base.DesignPanel.Width;
            creating.PenPattern = base.DesignPanel.Pattern;
            creating.Paint      = base.DesignPanel.Paint;
            creating.Normal 	= p2.Normal;
            // A negative angle flips the direction and marks the bend reversed, while Theta stores
            // the magnitude. For example, -90 gives Theta 90, IsReverse true and Vector pointing
            // from p2 toward p1.
            if(angle < 0) {
                Point v         = (p2.Point - p1.Point);
                creating.Vector = -v.UnitVector();
            }else{
                Point v       = (p2.Point - p1.Point);
                creating.Vector = v.UnitVector();
            }
            creating.BasePoint  = p1.Point;
            creating.Radius     = p1.Point.Distance(point);
            creating.Thickness  = heightpanel.Thickness;
            creating.Theta      = System.Math.Abs(angle);
            creating.BaseFloor  = heightpanel.SelectedFloorName;
            bool parallelness   = true;
            if(selectPoint[0].Normal.IsParallel(new Point(0.0, 0.0, 1.0), ref parallelness) == true){
                if(parallelness == false){
                    creating.IntervalFromBottom = heightpanel.IntervalFromBottom;
                }
            }
            byte reverse;
            if(angle < 0){
                reverse = 1;
            }else{
                reverse = 0;
            }
            creating.IsReverse = (reverse != 0);
            // HeightFromZero is set to the center's Z only when the center's viewport revises
            // heights and the center has a non-empty base floor.
            Viewport viewport = p1.Viewport;
            if(viewport != null) {
                if(viewport.EnabledPointReviseHeight && !string.IsNullOrEmpty(p1.BaseFloor)) {
                    creating.HeightFromZero = p1.Point.Z;
                }
            }
            entity = creating;
        }

        /// <summary>
        /// 局所座標系による指定点と移動した点の投影点を計算します。
        /// </summary>
        /// <returns>投影された点</returns>
        /// <param name="movePoint">移動された点</param>
        /// <param name="point">指定の点</param>
        private Point GetProjectPoint(SelectedPoint movePoint, Point point) {
            // Builds the same local frame as CreatePolyfaceSolid3: the direction between the first
            // two picks crossed with the moving point's normal, through their midpoint. It needs
            // at least two picks.
            Point	v = (selectPoint[0].Point - selectPoint[1].Point).UnitVector();
            Point n = movePoint.Normal;
            Point	axis = Point.Cross(v, n);
            Line	line = new Line();
            Point mid = (selectPoint[0].Point + selectPoint[1].Point) / 2;
            line.S = mid;
            Point next= axis * 1;
            Point point1 = line.S + next;
            line.E = point1;
            Point projectPoint = line.Project(point);
            GC.KeepAlive(this);
            return projectPoint;
        }

        /// <summary>
        /// 図形をラバーのPrimitiveセットに追加します。
        /// </summary>
        /// <returns>無し。</returns>
        /// <param name="sp">一時選択した点。</param>
        /// <param name="p">位置。</param>
        private void AddRubberPoint(SelectedPoint sp, Point p) {
            // A cross mark with pen color 7, pattern 1 and width 1. When the snapped point has a
            // viewport, its location is converted to paper coordinates, matching the rubber
            // layout.
            ValleLia.Primitives.Point primitive = new ValleLia.Primitives.Point();
            primitive.PenColor = 7;
            primitive.PenPattern = 1;
            primitive.PenWidth = 1;
            primitive.Type = PointMark.Type.Cross;
            Viewport viewport = sp.Viewport;
            if(viewport != null) {
                Point locpoint = viewport.PointToPaper(p);
                primitive.Location = locpoint;
            } else {
                primitive.Location = sp.Point;
            }
            rubberItem.Add(primitive);
            GC.KeepAlive(this);
        }

        /// <summary>
        /// 線図形をラバーのPrimitiveセットに追加します。
        /// </summary>
        /// <returns>無し。</returns>
        /// <param name="sp">一時選択した点。</param>
        /// <param name="p1">始点。</param>
        /// <param name="p2">終点。</param>
        private void AddRubberLine(SelectedPoint sp, Point p1, Point p2) {
            // The guide line uses pattern 2, unlike the marks. Both ends are converted through the
            // snapped point's viewport when one exists, so marks and lines share coordinates.
            ValleLia.Primitives.Line primitive = new ValleLia.Primitives.Line();
            primitive.PenColor = 7;
            primitive.PenPattern = 2;
            primitive.PenWidth = 1;
            Viewport viewport = sp.Viewport;
            if(viewport != null) {
                Point ptS = viewport.PointToPaper(p1);
                primitive.Shape.S = ptS;
                Point ptE = sp.Viewport.PointToPaper(p2);
                primitive.Shape.E = ptE;
            } else {
                primitive.Shape.S = p1;
                primitive.Shape.E = p2;
            }
            rubberItem.Add(primitive);
            GC.KeepAlive(this);
        }


        /// <summary>
        /// 点自動算出情報角度のデフォルトをセットします。
        /// </summary>
        private void SetAnglePitch() {
            // Mode 0 gets the "X,Y" pitch and modes 2 to 5 get "15". Mode 1 keeps whatever pitch
            // the selector already had.
            if(panel.RadioType == 0) {
                string pitch = "X,Y";
                selectPoint.Panel.AnglePitch = pitch;
            } else if(panel.RadioType == 2 || panel.RadioType == 3 || panel.RadioType == 4 || panel.RadioType == 5) {
                string pitch = "15";
                selectPoint.Panel.AnglePitch = pitch;
            } else {
                GC.KeepAlive(this);
            }
        }

        /// <summary>
        /// 機器にリンクする対象かどうかの判別をします。
        /// </summary>
        /// <returns>操作可能な場合は true 、それ以外は false を返します。</returns>
        private static bool IsTargetEntity(DbEntity entity) {
            // The checks run in order. Maintenance spaces and machine foundations are refused, air
            // volume measurement ports are accepted, and other parts qualify when "動作タイプ" is
            // "Junction" or "Spot". Null and any other entity give false.
            string type;
            if(entity != null) {
                if(entity.EntityType == "Facility.UserPart.MaintenanceSpace") {
                    return false;
                }
                if(entity.EntityType == "Facility.UserPart.MachineFoundation") {
                    return false;
                }
                if(entity.EntityType == "Facility.Joint.AirVolumeMeasurementPort") {
                    return true;
                }
                if(entity is PartsEntity part) {
                    type = part.GetPropertyValue("動作タイプ");
                    return (type == "Junction" || type == "Spot");
                }
            }
            return false;
        }

        /// <summary>
        /// 選択形状ラジオボタンが変更されたとき呼び出されます。
        /// </summary>
        /// <returns>無し。</returns>
        /// <param name="sender">使用しない。</param>
        /// <param name="e">使用しない。</param>
        private void OnRadioChanged(object sender, EventArgs e) {
            // Switching mode discards picks, guides and the uncommitted candidate. The
            // equipment-picking stage is kept if active, and pitch and message are refreshed for
            // the new mode.
            selectPoint.Clear();
            selectPoint.SetBasePoint();
            if(SelectItem != selectEntity) {
                SelectItem = selectPoint;
            }
            rubberItem.Clear();
            if(entity != null) {
                CancelUpdateEntities();
                entity = null;
            }
            Invalidate();
            SetAnglePitch();
            SetOperationMessage();
        }

        /// <summary>
        /// リンクボタンチェック状態が変更されたとき呼び出されます。
        /// </summary>
        /// <returns>無し。</returns>
        /// <param name="sender">使用しない。</param>
        /// <param name="e">使用しない。</param>
        private void OnLink_CheckedChange(object sender, EventArgs e) {
            // Toggling the link clears ObjectStart, any pending candidate, all picks and the
            // chosen equipment. A pushed button then asks for equipment; a released one returns to
            // point picking.
            ObjectStart = false;
            CancelUpdateEntities();
            SetRedrawRubber();
            selectPoint.Clear();
            selectPoint.SetBasePoint();
            selectEntity.Clear();
            rubberItem.Clear();
            entity = null;
            if(heightpanel.IsLinkButtonPushed) {
                SelectItem = selectEntity;
            } else {
                SelectItem = selectPoint;
            }
            SetOperationMessage();
        }

        /// <summary>
        /// 選択フロアドロップダウンリストが選択行の変更されたとき呼び出されます。
        /// </summary>
        /// <returns>無し。</returns>
        /// <param name="sender">使用しない。</param>
        /// <param name="e">使用しない。</param>
        private void OnFloorSelectedChenged(object sender, EventArgs e) {
            // Passes the floor change to the height panel, which updates its own height values.
            heightpanel.SetFloorSelectedChanged();
            GC.KeepAlive(this);
        }
    }
}
