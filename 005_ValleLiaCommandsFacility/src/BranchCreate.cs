/*
 * Builds branch routes from one horizontal pipe or duct route to fixtures the user picks, previews
 * them, and commits them on Enter. OnInitialize reads the duct flag from the command words and
 * sets up the panels and the tracker button. The first selection stage records the route's
 * straight node in routeID and its purpose name, then switches SelectItem to the fixture stage.
 * CreateBranch turns each fixture into a point list with GetRoute, GetRouteSpiral or GetRouteFlex,
 * thins the list, and inserts it into the route's container through CreateContainer or
 * CreateContainerSpiralFlex. Panel edits and the tracker click rebuild the preview through
 * SettingChanged. OnEnter commits the branch and runs the flow and pressure recalculations.
 */
using System;
using System.Collections.Generic;
using ValleLia.Math;
using ValleLia.Databases;
using ValleLia.Entities;
using ValleLia.Entities.Facility;
using ValleLia.Entities.FacilityItems;
using ValleLia.Drawing;
using ValleLia.Forms;
using ValleLia.Forms.Controls;
using ValleLia.Tools;

namespace ValleLia.Commands.Facility
{
    /// <summary>
    /// The command is a two-stage state machine. SelectItem points at selectPipe while a route is
    /// being picked and at selectGadget while fixtures are being picked. ObjectStart marks a run
    /// that began with a preselected route; such a run ends after one committed branch.
    /// </summary>
    public class BranchCreate : FacilityCommand
    {
        /// <summary>
        /// Route-shape settings. Mode, RouteNo, VerticalPoint, Length, Slope, AutoSlope and the
        /// flex options drive every point-list builder, and ConnectShapeType picks the saddle or
        /// wedge handling.
        /// </summary>
        private BranchCreatePanel panel;
        /// <summary>
        /// Size settings. PartsSubSetID supplies the parts subset in duct mode, and Size1/Size2
        /// give the duct size when no fixture size applies. FlexRouteSize feeds the flex length
        /// calculations, and SizeText turns the size label on.
        /// </summary>
        private BranchCreateSizePanel sizePanel;
        /// <summary>
        /// First-stage selection. OnSelectingEntity accepts at most one route into it, because it
        /// rejects any pick once Count is above zero. OnInitialize may fill it in advance from the
        /// caller's selection.
        /// </summary>
        private SelectEntity selectPipe;
        /// <summary>
        /// Second-stage selection holding the fixtures, or the chambers and boxed diffusers in duct
        /// mode. A preview is built whenever it is not empty.
        /// </summary>
        private SelectEntity selectGadget;
        /// <summary>
        /// True only when the fourth command word is "Duct". It switches the selection filters, the
        /// subset source, the size rules, saddle use and the recalculation calls.
        /// </summary>
        private bool ductMode;
        private bool flexibleMode;
        /// <summary>
        /// Purpose type of the selected route's container. GetChainItem compares connection points
        /// with it, and it is inserted into the prompt and the not-found message.
        /// </summary>
        private string pipePurposeName;
        /// <summary>
        /// ID of the straight node on the selected route that has the same size type as the picked
        /// entity. Zero means none was found, and CreateBranch then returns null. It is reset to
        /// zero after every Enter.
        /// </summary>
        private uint routeID;
        private TrackerButton trackerButton;
        /// <summary>
        /// Value of the overlap-check drawing setting captured in OnStart. OnEnd writes it back
        /// because the command forces that setting off while it runs.
        /// </summary>
        private bool bSetBack;

        #region 初期化

        public BranchCreate()
            : base()
        {
        }

        /// <summary>
        /// Enables the command when at least one selected entity could serve as a branch source.
        /// Such an entity is a route that is not a unit chart or module, has expand-route info, is
        /// not vertical, and is a duct in duct mode or a pipe otherwise. Exists is set to true
        /// unconditionally; Enabled starts false and becomes true at the first qualifying entity.
        /// </summary>
        public static void OnCommandStatus(SelectEntity selectEntity, bool bDuctMode, CommandStatus status)
        {
            status.Exists = true;
            status.Enabled = false;
            if (selectEntity.Count > 0)
            {
                for (int i = 0; i < selectEntity.Count; i++)
                {
                    FacilityEntity entity = selectEntity[i].Entity as FacilityEntity;
                    if (entity == null || entity.IsUnitChart() || entity.IsModule || !entity.IsRoute())
                    {
                        continue;
                    }

                    ExpandRouteInfo info = entity.GetExpandRouteInfo();
                    if (info == null)
                    {
                        continue;
                    }
                    // 垂直
                    if (info.UpperVector.IsParallel(Point.ZVector))
                    {
                        continue;
                    }

                    if (bDuctMode)
                    {
                        if (!entity.IsDuct())
                        {
                            continue;
                        }
                    }
                    else
                    {
                        if (!entity.IsPipe())
                        {
                            continue;
                        }
                    }
                    status.Enabled = true;
                    break;
                }
            }
        }

        /// <summary>
        /// Keeps the caller's selection as the first-stage set and sets ObjectStart when it is not
        /// empty, which makes the command end after one commit. ductMode is turned on only when cmd
        /// has more than three entries and cmd[3] is "Duct".
        /// </summary>
        public override bool OnInitialize(string[] cmd, string[] args, SelectEntity selectEntity)
        {
            selectPipe = selectEntity;
            ObjectStart = (selectEntity.Count > 0);
            ductMode = false;
            routeID = 0;
            if (cmd.Length > 3)
            {
                if (cmd[3] == "Duct")
                {
                    ductMode = true;
                }
            }
            
            panel = new BranchCreatePanel(ductMode, ValleLia.Application.PlanMode);
            panel.SettingChanged += new EventHandler(SettingChanged);
            AddPanel(panel, 20);
            // The two constructor calls differ only in the category text and in the third
            // argument, which evaluates to 1 in duct mode and 0 otherwise.
            if (ductMode)
            {
                sizePanel = new BranchCreateSizePanel(ductMode, false, ductMode ? 1 : 0, "Duct", ValleLia.Application.PlanMode);
            }
            else
            {
                sizePanel = new BranchCreateSizePanel(ductMode, false, ductMode ? 1 : 0, "Pipe", ValleLia.Application.PlanMode);
            }
            // The flow-measure tab of the HVAC measure panel is shown only for pipes, matching the
            // FlowMeasure tab DuctulatorButtonClick opens in pipe mode.
            if (ductMode == false)
            {
                HvacMeasurePanel.IsShowFlowMeasureTab = true;
            }
            else
            {
                HvacMeasurePanel.IsShowFlowMeasureTab = false;
            }

            // The parts-subset order comes from the document settings, and SubSet_SetupClick
            // reloads it after the subset dialog closes.
            PartsSubSetOrder order = new PartsSubSetOrder();
            order.Load(DocumentSettings);
            sizePanel.PartsSubSetOrder = order;
            sizePanel.DuctSizeChanged += new EventHandler(SettingChanged);
            sizePanel.DuctulatorButtonClick += new EventHandler(DuctulatorButtonClick);
            AddPanel(sizePanel, 20);
            // Only duct mode uses the subset combo. SubSet_SelectedIndex runs once here to fill
            // the size lists and pick panel.Mode. Pipe mode instead takes the subset from the
            // selected route inside GetCreateContainerArg.
            if (ductMode)
            {
                SetSubSetPanel();
                SubSet_SelectedIndex(null, null);
            }
            // selectGadget is created only after SubSet_SelectedIndex has run. SettingChanged is
            // reached from there before this assignment, which is why it tests selectGadget for
            // null.
            selectGadget = new SelectEntity();

            // The tracker button sits at its base point; clicking it flips panel.RevTracker
            // through ExpandRouteEvent and rebuilds the preview. SetTrackerButton sets its
            // position and angle.
            trackerButton = new TrackerButton();
            trackerButton.Clicked += new TrackerEventHandler(ExpandRouteEvent);
            trackerButton.ToolTipText = "取り出し方向を変更します";
            trackerButton.SetButton(32, 32, false);
            trackerButton.Alignment = TrackerAlignment.BasePoint;
            string keyArrow = "Direction1";
            trackerButton.Image = ValleLia.Application.LargeImages[keyArrow];
            AddTracker(trackerButton);
            
            return true;
        }

        /// <summary>
        /// When the debug flag is set, rubber entities are drawn in their own colors.
        /// </summary>
        public override void OnStart()
        {
            if (ValleLia.Application.get_Debug("ラバー色表示"))
            {
                RubberColorInRubberEntities = true;
            }
            // The overlap check is saved and switched off for the whole command; OnEnd writes the
            // saved value back. Both keys name the same setting.
            string key = "StaticSettings.Facility.NgOverLap";
            this.bSetBack = DrawingSettings.GetBoolean(key, true);
            string key2 = "StaticSettings.Facility.NgOverLap";
            DrawingSettings.set_Boolean(key2, false);

            OperationMessage = "器具を接続する配管､ダクトを選択します";
            SelectItem = selectPipe;
            // With a preselected route, the command moves straight to the fixture stage without
            // waiting for a click.
            if (selectPipe.Count > 0)
            {
                OnSelectChangedEntity();
            }
        }
        /// <summary>
        /// Restores the overlap setting and throws away the preview and any pending entity updates.
        /// A preselected route is kept, and the fixtures are always cleared. SetTrackerButton then
        /// hides the button because selectGadget is empty.
        /// </summary>
        public override void OnEnd()
        {
            DrawingSettings.set_Boolean("StaticSettings.Facility.NgOverLap", bSetBack);

            ClearDummySelectEntity();
            CancelUpdateEntities();
            if (!ObjectStart)
            {
                selectPipe.Clear();
            }
            selectGadget.Clear();
            SetTrackerButton();
        }

        /// <summary>
        /// Drops the fixture selection and, unless the route was preselected, the route selection
        /// too, so the command returns to its first stage.
        /// </summary>
        public override void OnModeChanged()
        {
            if (!ObjectStart)
            {
                selectPipe.Clear();
            }
            selectGadget.Clear();

            GC.KeepAlive(this);
        }

        /// <summary>
        /// Clears the preview entities and pending updates first, so the commit rebuilds from
        /// committed data. It also empties the message stock, discarding messages that preview
        /// builds already queued.
        /// </summary>
        public override void OnEnter()
        {
            ClearDummySelectEntity();
            CancelUpdateEntities();
            ValleLia.Application.Message.Stock.Clear();
            // Pressing Enter with nothing picked and no preselection ends the command.
            if (!ObjectStart && selectPipe.Count == 0)
            {
                CommandEnd();
            }
            else
            {
                // The branch is built only when a route and at least one fixture are chosen. In
                // duct mode a true result from EmptyPartsSubSetStockErrorMsgOut for the chosen
                // subset stops the build, but the reset below still runs.
                if (selectPipe.Count > 0 && selectGadget.Count > 0)
                {
                    if (!ductMode || !EmptyPartsSubSetStockErrorMsgOut(sizePanel.PartsSubSetID))
                    {
                        CreateBranch();

                        // The route is looked up again by routeID after the build, and only that
                        // one entity is passed to the volume update. Calc_UpdateVolumeData takes
                        // mode 0 for pipes and 1 for ducts.
                        FacilityEntity pipe = FindEntity(routeID) as FacilityEntity;
                        if (pipe != null)
                        {
                            DbEntities pipes = new DbEntities();
                            pipes.Add(pipe);
                            if (!ductMode)
                            {
                                // 冷暖房配管容量計算
                                Calc_UpdateVolumeData(0, pipes);
                            }
                            else
                            {
                                // 空調ダクト風量計算
                                Calc_UpdateVolumeData(1, pipes);
                            }
                        }

                        // Pending updates are flushed between the volume update and the
                        // lifting-head or static-pressure calculation, so that calculation runs
                        // after the commit.
                        FlushUpdateEntities();

                        if (!ductMode)
                        {
                            // 冷暖房配管揚程計算
                            Calc_UpdateLiftingHeight();
                        }
                        else
                        {
                            // 空調ダクト静圧計算
                            Calc_UpdateStaticPressure();
                        }
                    }
                    // Returns to the first stage whether or not a branch was built. Flushing the
                    // message stock here shows the errors and warnings collected by this commit's
                    // CreateBranch.
                    routeID = 0;
                    selectPipe.Clear();
                    selectGadget.Clear();
                    SetTrackerButton();
                    OperationMessage = "器具を接続する配管､ダクトを選択します";
                    SelectItem = selectPipe;
                    ValleLia.Application.Message.Stock.Flush();
                    // A run that began with a preselected route is one-shot and ends after this
                    // commit.
                    if (ObjectStart)
                    {
                        CommandEnd();
                    }
                }
            }
        }

        /// <summary>
        /// Enter is offered in the first stage, where it ends the command, and whenever fixtures
        /// are selected, where it commits.
        /// </summary>
        public override void OnEnterStatus(CommandStatus status)
        {
            status.Enabled = (SelectItem == selectPipe || selectGadget.Count > 0);

            GC.KeepAlive(this);
        }
        /// <summary>
        /// In the fixture stage of a normal run, Back returns to route picking. Otherwise it undoes
        /// the last committed branch while FlushCount is above zero, and once nothing is left to
        /// undo it ends the command and asks for reselection.
        /// </summary>
        public override void OnBack()
        {
            ClearDummySelectEntity();
            CancelUpdateEntities();
            if (!ObjectStart && SelectItem == selectGadget)
            {
                selectPipe.Clear();
                SelectItem = selectPipe;
                SetTrackerButton();
                OperationMessage = "器具を接続する配管､ダクトを選択します";
            }
            else
            {
                if (FlushCount > 0)
                {
                    Undo();
                    SetTrackerButton();
                }
                else
                {
                    ReSelectOnEnd = true;
                    CommandEnd();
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
        }

        /// <summary>
        /// Routes a context-menu click into the same commit path as Enter.
        /// </summary>
        public void ClickContextMenuItem(object sender, EventArgs e)
        {
            OnEnter();
        }

        /// <summary>
        /// Filters clicks by stage. Route stage: only the first pick, a non-module, non-unit-chart
        /// route with expand info that is not vertical and matches the duct or pipe mode. Fixture
        /// stage in duct mode: an entity whose exact type is Chamber, so subclasses fail the test,
        /// or a diffuser with a box. Fixture stage in pipe mode: any non-unit-chart facility entity
        /// that is neither duct nor electric, which lets pipe routes pass too.
        /// </summary>
        public override bool OnSelectingEntity(DbEntity entity)
        {
            // ルートの選択
            if (SelectItem == selectPipe)
            {
                FacilityEntity pipe = entity as FacilityEntity;
                if (pipe != null && !pipe.IsUnitChart() && !pipe.IsModule)
                {
                    if (selectPipe.Count > 0)
                    {
                        GC.KeepAlive(this);
                        return false;
                    }
                    ExpandRouteInfo info = pipe.GetExpandRouteInfo();
                    if (info == null)
                    {
                        GC.KeepAlive(this);
                        return false;
                    }
                    // 垂直
                    if (info.UpperVector.IsParallel(Point.ZVector))
                    {
                        GC.KeepAlive(this);
                        return false;
                    }

                    if (ductMode)
                    {
                        if (!pipe.IsDuct())
                        {
                            GC.KeepAlive(this);
                            return false;
                        }
                    }
                    else
                    {
                        if (!pipe.IsPipe())
                        {
                            GC.KeepAlive(this);
                            return false;
                        }
                    }

                    // IsRoute is tested last; a pipe or duct that passes the earlier checks but is
                    // not a route falls through to the final false.
                    if (pipe.IsRoute())
                    {
                        GC.KeepAlive(this);
                        return true;
                    }
                }
            }
            else if(ductMode)
            {
                // 空調ダクトの場合は、ボックスとチャンバーも選択する
                if (entity.GetType() == typeof(Chamber))
                {
                    GC.KeepAlive(this);
                    return true;
                }
                if (entity is Diffuser diffuser && diffuser.IsEnabledHaveBox())
                {
                    GC.KeepAlive(this);
                    return true;
                }
            }
            else
            {
                // 器具の選択
                FacilityEntity facility = entity as FacilityEntity;
                if (facility != null && !facility.IsUnitChart())
                {
                    if (!facility.IsDuct() && !facility.IsElectric())
                    {
                        return true;
                    }
                }
            }

            GC.KeepAlive(this);
            return false;
        }

        /// <summary>
        /// When a route has just been picked, this records routeID and pipePurposeName, sets the
        /// prompt, and moves SelectItem to the fixture stage. In either stage it then rebuilds the
        /// preview for the current fixtures.
        /// </summary>
        public override void OnSelectChangedEntity()
        {
            // 管の選択
            if (selectPipe.Count > 0)
            {
                if (SelectItem != selectGadget)
                {
                    // ルート配管 
                    FacilityEntity pipe = GetRouteEntity();
                    if (pipe != null)
                    {
                        ContainerNode container = pipe.GetContainerNode();
                        if (container != null)
                        {
                            // Takes the first straight node that is a route, has a nonzero ID and
                            // shares the picked entity's size type. If none qualifies, routeID
                            // keeps its previous value, which is zero for a fresh pick.
                            List<ContainerNode> straight = container.GetStraight();
                            if (straight != null && straight.Count > 0)
                            {
                                foreach (ContainerNode node in straight)
                                {
                                    if (node.Movement.IsRoute() && node.ID != 0)
                                    {
                                        FacilityEntity straightEntity = FindEntity(node.ID) as FacilityEntity;
                                        if (straightEntity != null && straightEntity.GetSizeType() == pipe.GetSizeType())
                                        {
                                            routeID = node.ID;
                                            break;
                                        }
                                    }
                                }
                            }
                            Purpose purpose = FindEntity(container.PurposeID) as Purpose;
                            if (purpose != null)
                            {
                                pipePurposeName = purpose.PurposeType;
                            }
                        }
                    }

                    // Duct mode asks for a box or chamber; pipe mode puts the purpose's display
                    // name into the prompt.
                    if (ductMode)
                    {
                        OperationMessage = "接続するボックス・チャンバーを選択します";
                    }
                    else
                    {
                        string name = ValleLia.Application.PurposeList.GetDisplayNameOfPurposeType(pipePurposeName);
                        OperationMessage = string.Format(
                            "{0}に接続する器具を選択します。選択するとルートが仮表示されますので､よろしければ右クリックの｢確定（Enter）｣を選択します",
                            name
                            );
                    }
                    SelectItem = selectGadget;
                }
            }

            // When EmptyPartsSubSetStockErrorMsgOut reports true for the duct subset, no preview
            // is drawn and the tracker is left as it was.
            if (ductMode && EmptyPartsSubSetStockErrorMsgOut(sizePanel.PartsSubSetID))
            {
                GC.KeepAlive(this);
                return;
            }

            // The tracker is hidden or repositioned and the old preview removed before rebuilding.
            // The tracker is updated again after the rebuild, once fixtures exist.
            SetTrackerButton();
            ClearDummySelectEntity();
            CancelUpdateEntities();
            if (selectGadget.Count > 0)
            {
                DbEntities entities = CreateBranch();
                AddDummySelectEntity(entities);
                // Adds the single-line representations of the preview entities too, so both
                // drawing forms show the temporary branch.
                AddDummySelectEntity(GetSingleEntities(entities));
                SetTrackerButton();
            }
            Invalidate();
        }

        /// <summary>
        /// Applies a size sent by the HVAC measure tools. For example, args {x, "Duct", "300",
        /// "200"} in duct mode sets Size1 300 and Size2 200 and ticks the size box. A "Pipe"
        /// message only sets Size1. Messages for the other mode are ignored, and so is everything
        /// while the ductulator button is disabled.
        /// </summary>
        public override void OnSetHvacSize(string[] args)
        {
            if (sizePanel.IsDuctulatorButtonEnabled() == false)
            {
                GC.KeepAlive(this);
                return;
            }

            if(args.Length > 2)
            {
                if (args[1] == "Pipe")
                {
                    if (!ductMode)
                    {
                        sizePanel.Size1 = StringConvert.ToDouble(args[2]);
                        sizePanel.SizeCheckBoxChecked = true;
                    }
                }
                else if (args[1] == "Duct")
                {
                    if (ductMode)
                    {
                        sizePanel.Size1 = StringConvert.ToDouble(args[2]);
                        if (args.Length > 3)
                        {
                            sizePanel.Size2 = StringConvert.ToDouble(args[3]);
                        }
                        sizePanel.SizeCheckBoxChecked = true;
                    }
                }
            }
            GC.KeepAlive(this);
        }

        public override void OnSetHvacSizeStatus(string[] args, CommandStatus status)
        {
            status.Enabled = true;

            GC.KeepAlive(this);
        }
        /// <summary>
        /// Rebuilds the preview after a panel, size or tracker change. It does nothing while no
        /// fixture is selected, and it stops when EmptyPartsSubSetStockErrorMsgOut reports true in
        /// duct mode.
        /// </summary>
        public void SettingChanged(object sender, EventArgs e)
        {
            if (selectGadget != null)
            {
                if (selectGadget.Count > 0)
                {
                    if (ductMode && EmptyPartsSubSetStockErrorMsgOut(sizePanel.PartsSubSetID))
                    {
                        GC.KeepAlive(this);
                        return;
                    }
                    ClearDummySelectEntity();
                    CancelUpdateEntities();
                    DbEntities entities = CreateBranch();
                    AddDummySelectEntity(entities);
                    AddDummySelectEntity(GetSingleEntities(entities));
                    SetTrackerButton();
                }
            }
        }
        #endregion

        #region 分岐管路の作成
        /// <summary>
        /// Returns null when a selection is empty, routeID no longer resolves, or the route has no
        /// container node. Otherwise it returns the parallel nodes of the route's container after
        /// every fixture has been processed; the commit and the preview both use this result.
        /// </summary>
        private DbEntities CreateBranch()
        {
            ValleLia.Math.Line line;
            Point vector;
            if (selectPipe.Count == 0 || selectGadget.Count == 0)
            {
                GC.KeepAlive(this);
                return null;
            }
            line = new Line();
            vector = new ValleLia.Math.Point();

            FacilityEntity route = FindEntity(routeID) as FacilityEntity;
            if (route != null)
            {
                ContainerNode container = route.GetContainerNode();
                if (container != null)
                {
                    line = container.Movement.GetLowerVectorLine();
                    double slope;
                    // With auto slope, the route's own gradient is reused. For example, a lower
                    // line from (0,0,100) to (1000,0,90) gives -10 / 1000 = -0.01.
                    if (panel.AutoSlope)
                    {
                        Point pipeVector = line.E - line.S;
                        slope = pipeVector.Z / line.LengthXY();
                    }
                    else
                    {
                        slope = panel.Slope;
                    }
                    // pipeLineXYVector is the route's horizontal unit direction. vector starts as
                    // its 90-degree turn about Z, the horizontal direction at right angles to the
                    // route.
                    Point pipeLineXYVector = line.Vector;
                    pipeLineXYVector.Z = 0;
                    pipeLineXYVector = pipeLineXYVector.UnitVector();
                    vector = pipeLineXYVector;
                    vector.RotateZ(90.0);
                    // The route's first size value is passed as the width to the duct builders,
                    // which offset branch points by half of it from the route axis.
                    double sMultSize = route.Size.Value1;
                    uint ptID = route.ContainerID;
                    DbEntities createdEntities = new DbEntities();
                    string gmsg = "";
                    ChainedItem item = null;
                    foreach (SelectedEntity selected in selectGadget.Items)
                    {
                        item = null;
                        PointArray routePoints = null;
                        PointArray flexPoints = null;
                        FacilityEntity gadget = selected.Entity as FacilityEntity;
                        if (gadget != null)
                        {
                            Point gadgetBasePoint = gadget.BasePoint;
                            // The fixture's horizontal offset from its projection on the route
                            // decides the side. vector is flipped when it points away, so for
                            // every fixture it ends up pointing toward that fixture, whatever the
                            // previous iteration left.
                            Point projectXBasePoint = line.Project(gadgetBasePoint);
                           
                            Point pVector = gadget.BasePoint - projectXBasePoint;
                            pVector.Z = 0;

                            if (vector.ComponentsOfVector(pVector) < 0)
                            {
                                vector *= -1;
                            }
                            double flexLength = 0.0;
                            switch (panel.Mode)
                            {
                                // Pipe mode needs a matching connection point. When GetRoute finds
                                // no chained item, the not-found message with the purpose name is
                                // kept for the end, and the fixture is skipped.
                                case BranchCreatePanel.PanelMode.Pipe:
                                    routePoints = GetRoute(line, pipeLineXYVector, vector, slope, selected.Entity, ref item);
                                    if (routePoints == null)
                                    {
                                        if (item == null)
                                        {
                                            gmsg = string.Format("範囲内に{0}用途の接続口が見つかりませんでした。", pipePurposeName);
                                        }
                                        continue;
                                    }
                                    break;

                                case BranchCreatePanel.PanelMode.Spiral:
                                case BranchCreatePanel.PanelMode.PipeDuct:
                                case BranchCreatePanel.PanelMode.RectDuct:
                                case BranchCreatePanel.PanelMode.RectCardboardDuct:
                                    routePoints = GetRouteSpiral(line, pipeLineXYVector, vector, slope, selected.Entity, sMultSize, ref item);
                                    break;

                                // Only the flex builder reports a flex length and a separate flex
                                // point list, which later choose CreateContainerSpiralFlex.
                                case BranchCreatePanel.PanelMode.Flex:
                                    routePoints = GetRouteFlex(line, pipeLineXYVector, vector, slope, selected.Entity, sMultSize, ref flexLength, ref item, ref flexPoints);
                                    break;
                                default:
                                    break;
                            }
                            if (routePoints != null)
                            {
                                // Thins the point list in place. Near-duplicate neighbours are
                                // removed, and a middle point is removed when its two segments are
                                // parallel. Trace A(0,0), B(0,0), C(100,0), D(200,0): B duplicates
                                // A and goes first, then C lies on the straight run from A to D
                                // and goes, leaving A, D.
                                if (routePoints.Count >= 2)
                                {
                                    int index = 0;
                                    int stockIndex = 1;
                                    if (0 < routePoints.Count - 1)
                                    {
                                        while (index >= 0)
                                        {
                                            if (routePoints[index].IsNear(routePoints[stockIndex]))
                                            {
                                                routePoints.RemoveAt(stockIndex);
                                                index--;
                                                stockIndex--;
                                            }
                                            else if (index > 0)
                                            {
                                                Point vector1 = routePoints[index] - routePoints[stockIndex];
                                                Point z1 = routePoints[index - 1] - routePoints[index];
                                                if (z1.IsParallel(vector1))
                                                {
                                                    routePoints.RemoveAt(index);
                                                    index -= 1;
                                                    stockIndex--;
                                                }
                                            }

                                            index++;
                                            stockIndex++;

                                            if (index >= routePoints.Count - 1)
                                            {
                                                break;
                                            }
                                        }
                                    }
                                    if (routePoints.Count >= 2)
                                    {
                                        // Runs only when the fixture belongs to the route's own
                                        // container and has chained items. It skips the fixture
                                        // when a chained item with a negative number sits at the
                                        // first or last route point.
                                        if (ptID == gadget.ContainerID && gadget.ChainedItems != null)
                                        {
                                            // 器具が配管に取出される場合は作らない。
                                            bool connected = false;
                                            foreach (ChainedItem chainedItem in gadget.ChainedItems.Dictionary.Values)
                                            {
                                                if (chainedItem != null && 0 > chainedItem.No)
                                                {
                                                    if (chainedItem.Point.IsNear(routePoints[0]) ||
                                                        chainedItem.Point.IsNear(routePoints[routePoints.Count - 1]))
                                                    {
                                                        connected = true;
                                                        break;
                                                    }
                                                }
                                            }
                                            if (connected)
                                            {
                                                continue;
                                            }
                                        }

                                        // Finds the parallel node whose line contains the
                                        // projection of the branch's first point, with an
                                        // interpolation between 0 and 1. A zero-length node counts
                                        // only if the start point lies on it. Hitting a module
                                        // cancels the branch.
                                        List<ContainerNode> parallels = container.GetParallel();
                                        route = null;
                                        foreach (ContainerNode parallelNode in parallels)
                                        {
                                            if (0 != parallelNode.ID && false != parallelNode.Movement.IsRoute())
                                            {
                                                Line parallelLine = parallelNode.Movement.GetLine();
                                                Point firstRoutePoint = routePoints[0];
                                                double interpolater = parallelLine.GetProjectInterpolater(firstRoutePoint);
                                                // 0点を作るところ
                                                if (parallelLine.S.IsNear(parallelLine.E) && !routePoints[0].IsNear(parallelLine.S))
                                                {
                                                    continue;
                                                }
                                                else if (interpolater >= 0 && interpolater <= 1)
                                                {
                                                    route = FindEntity(parallelNode.ID) as FacilityEntity;
                                                    if (route != null && route.IsModule)
                                                    {
                                                        route = null;
                                                        break;
                                                    }
                                                    Point basePoint = parallelLine.Lerp(interpolater);
                                                    ContainerNode current = null;
                                                    // When the start point lands on a node end, the
                                                    // neighbouring node at that end is checked. If its
                                                    // main node already has a route leaving in the
                                                    // direction of the first branch segment, route is
                                                    // cleared and no branch is made there.
                                                    if (parallelLine.S.IsNear(basePoint))
                                                    {
                                                        current = parallelNode.Parent;
                                                    }
                                                    else if (parallelLine.E.IsNear(basePoint))
                                                    {
                                                        current = parallelNode.get_Branch(0);
                                                    }
                                                    if (current != null)
                                                    {
                                                        Point currentVector = routePoints[1] - routePoints[0];
                                                        Point currentUnit = currentVector.UnitVector();
                                                        current = current.GetMainNode();
                                                        if (current.GetSameDirectionRouteNode(currentUnit) != null)
                                                        {
                                                            route = null;
                                                        }
                                                    }
                                                    break;
                                                }
                                            }
                                        }
                                        if (route != null)
                                        {
                                            if (flexLength != 0.0 && flexPoints != null && flexPoints.Count != 0)
                                            {
                                                CreateContainerSpiralFlex(route, selected.Entity, routePoints, flexPoints, item, flexLength, vector);
                                            }
                                            else
                                            {
                                                CreateContainer(route, selected.Entity, routePoints, item);
                                            }
                                        }

                                        // route and container are restored to the selected
                                        // straight node and its container node. The result set
                                        // then gathers every parallel node, now including the
                                        // inserted ones, without duplicate IDs. The next fixture's
                                        // parallel search also uses this refreshed container node.
                                        route = FindEntity(routeID) as FacilityEntity;
                                        if (route != null)
                                        {
                                            container = route.GetContainerNode();
                                            if (container != null)
                                            {
                                                foreach (ContainerNode parallelNode in container.GetParallel())
                                                {
                                                    if (!createdEntities.Contains(parallelNode.ID))
                                                    {
                                                        DbEntity entity = FindEntity(parallelNode.ID);
                                                        createdEntities.Add(entity);
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                    // The not-found message is reported only when nothing at all was collected for
                    // any fixture.
                    if (createdEntities == null || createdEntities.Count == 0)
                    {
                        if (string.IsNullOrEmpty(gmsg) == false)
                        {
                            ValleLia.Application.Message.Stock.Error(gmsg);
                        }
                    }

                    GC.KeepAlive(this);
                    return createdEntities;
                }
                GC.KeepAlive(this);
            }
            return null;
        }

        /// <summary>
        /// Only non-route entities with chained items qualify. It returns the first connection end
        /// whose purpose equals pipePurposeName, or failing that the first connection end with no
        /// purpose; otherwise null. Ties follow the dictionary's enumeration order.
        /// </summary>
        private ChainedItem GetChainItem(DbEntity ent, Point pipeVectorXY, Point pipeYVectorXY)
        {
            FacilityEntity entity = ent as FacilityEntity;
            if (entity == null)
            {
                return null;
            }

            //建築物または、チャンバーボックスの場合
            if (false == entity.IsRoute() && null != entity.ChainedItems && 0 != entity.ChainedItems.Count)
            {
                foreach (ChainedItem cuhItem in entity.ChainedItems.Dictionary.Values)
                {
                    //ここより用途の接続口を探す
                    if (cuhItem.PurposeName == pipePurposeName && cuhItem.ConnectEnd == true)
                    {
                        GC.KeepAlive(this);
                        return cuhItem;
                    }
                }
                //無ければ、用途を無視して接続口を探す
                foreach (ChainedItem cuhItem in entity.ChainedItems.Dictionary.Values)
                {
                    if (string.IsNullOrEmpty(cuhItem.PurposeName) && cuhItem.ConnectEnd == true)
                    {
                        GC.KeepAlive(this);
                        return cuhItem;
                    }
                }
            }
            GC.KeepAlive(this);
            return null;
        }

        /// <summary>
        /// Accepts only diffusers and chambers. A chained item found by GetChainItem supplies both
        /// the point and the outgoing direction. Otherwise the entity is asked for a connection
        /// point facing the direction chosen below.
        /// </summary>
        private bool GetConnectPoint(DbEntity ent, Point pipeVectorXY, Point pipeYVectorXY, ref Point connectPoint, ref Point vector, ref ChainedItem item)
        {
            Chamber chamber = null;
            Diffuser diffuser = ent as Diffuser;
            if (diffuser == null)
            {
                chamber = ent as Chamber;
                if (chamber == null)
                {
                    return false;
                }
            }

            ChainedItem chainedItem = GetChainItem(ent, pipeVectorXY, pipeYVectorXY);
            item = chainedItem;
            if (chainedItem != null)
            {
                connectPoint = chainedItem.Point;
                vector = item.Vector;
                return true;
            }

            bool slideBranch = false;
            // A slide branch (RouteNo 3 or 5, not electric, nonzero Length) faces against the
            // route direction, and only the sign of Length matters. For example, Length 200 gives
            // -pipeVectorXY and Length -200 gives +pipeVectorXY. Other cases face back toward the
            // route along the negated perpendicular.
            if (panel.RouteNo == 3 || panel.RouteNo == 5)
            {
                if (panel.Mode != BranchCreatePanel.PanelMode.Electric && !Calc.IsNearZero(panel.Length))
                {
                    pipeVectorXY = -pipeVectorXY * panel.Length;
                    pipeVectorXY = pipeVectorXY.UnitVector();
                    slideBranch = true;
                }
            }
            if (!slideBranch)
            {
                pipeVectorXY = -pipeYVectorXY;
            }
            if (diffuser != null)
            {
                Point result = diffuser.GetConnectPoint(pipeVectorXY, ref vector);
                connectPoint = result;
            }
            else if (chamber != null)
            {
                Point result2 = chamber.GetConnectPoint(pipeVectorXY, ref vector);
                connectPoint = result2;
            }
            else
            {
                GC.KeepAlive(this);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Builds the pipe-mode path from the route to the chained item. endPoint is a 50-unit stub
        /// out from the item along its direction, or the item point itself when that direction is
        /// parallel to the route in XY. basePoint is the route point under endPoint after moving it
        /// back along the route by Length.
        /// </summary>
        private PointArray GetRoute(
                Line pipeLine, Point pipeVectorXY, Point pipeYVectorXY, double slope, DbEntity ent, ref ChainedItem item)
        {
            double z;
            PointArray pts = new PointArray();
            Point vect;
            item = GetChainItem(ent, pipeVectorXY, pipeYVectorXY);
            if (item == null)
            {
                return null;
            }

            Point vector = item.Point;
            Point endPoint = vector + item.Vector * 50.0;
            if (item.Vector.IsParallelXY(pipeLine.Vector))
            {
                endPoint = vector;
            }
            Point basePoint = new Point();
            basePoint = pipeLine.Lerp(pipeLine.GetProjectInterpolaterXY(endPoint - pipeVectorXY * panel.Length));
            Point tmp = new Point();
            // RouteNo 2 and 4 turn at tmp, which lies Length before endPoint along the route, so
            // the path runs out at right angles and then along the route. RouteNo 3 aims a
            // 45-degree leg from basePoint, mirrored to -45 when it points away from the fixture
            // side, and turns where that leg crosses the fixture's perpendicular line.
            if (panel.RouteNo == 2 || panel.RouteNo == 4)
            {
                tmp = endPoint - pipeVectorXY * panel.Length;
            }
            else if (panel.RouteNo == 3)
            {
                Point vector2 = pipeLine.Vector;
                vector2 *= Matrix.RotationV(Point.ZVector, 45.0);
                if (vector2.ComponentsOfVector(pipeYVectorXY * panel.Length) < 0.0)
                {
                    vector2 *= Matrix.RotationV(Point.ZVector, -90.0);
                }
                Point a = basePoint + vector2;
                Point ePoint = endPoint + pipeYVectorXY;
                new Line(basePoint, a).GetCrossPointXY(endPoint, ePoint, ref tmp);
                tmp.Z = basePoint.Z;
            }
            z = basePoint.Z;
            pts.Add(basePoint);
            
            // VerticalPoint 1 puts the vertical at the base, at a height from which the slope
            // reaches endPoint exactly. For example, RouteNo 1 with an XY distance of 1000, slope
            // 0.01 and endPoint.Z 500 gives z 490. The extra point is added only when it differs
            // from the route height.
            if (panel.VerticalPoint == 1)
            {
                double zz;
                if (panel.RouteNo == 1)
                {
                    zz = basePoint.DistanceXY(endPoint) * slope;
                    z = endPoint.Z - zz;
                }
                else
                {
                    double rr = (basePoint.DistanceXY(tmp) + tmp.DistanceXY(endPoint)) * slope;
                    z = endPoint.Z - rr;
                }
                basePoint.Z = z;
                if (!Calc.IsNearValue(pts[pts.Count - 1].Z, z))
                {
                    pts.Add(basePoint);
                }
            }

            // The turn point takes its height from the slope over its XY distance to the previous
            // point. With VerticalPoint 2 a second point at the same XY sets the vertical there,
            // at the height that slopes down to endPoint.
            if (panel.RouteNo != 1 && !Calc.IsNearZero(panel.Length))
            {
                z = tmp.DistanceXY(pts[pts.Count - 1]) * slope + z;
                tmp.Z = z;
                pts.Add(tmp);
                if (panel.VerticalPoint == 2)
                {
                    double ddd = tmp.DistanceXY(endPoint) * slope;
                    z = endPoint.Z - ddd;
                    tmp.Z = z;
                    if (!Calc.IsNearValue(pts[pts.Count - 1].Z, z))
                    {
                        pts.Add(tmp);
                    }
                    z = tmp.Z;
                }
            }
            else if (panel.RouteNo == 3 && panel.VerticalPoint == 2)
            {
                double rr = (basePoint.DistanceXY(tmp) + tmp.DistanceXY(endPoint)) * slope;
                z = endPoint.Z - rr;
                basePoint.Z = z;
                if (!Calc.IsNearValue(pts[pts.Count - 1].Z, z))
                {
                    pts.Add(basePoint);
                }
            }

            // VerticalPoint 3 keeps sloping all the way and adds a point above or below endPoint
            // at the reached height, so the vertical is at the fixture end.
            if (panel.VerticalPoint == 3)
            {

                vect = endPoint;

                if (panel.RouteNo != 1 && !Calc.IsNearZero(panel.Length))
                {
                    z = tmp.DistanceXY(endPoint) * slope + z;
                }
                else
                {
                    z = basePoint.DistanceXY(endPoint) * slope + z;
                }

                vect.Z = z;

                if (!Calc.IsNearValue(endPoint.Z, z))
                {
                    pts.Add(vect);
                }
            }
            pts.Add(endPoint);
            if (endPoint.IsNear(vector) == false)
            {
                pts.Add(vector);
            }

            #region repair point
            // When the last three points run straight on in the same direction, the middle one is
            // dropped. A fold-back, where the two directions are reversed, is kept.
            if (pts.Count > 2)
            {
                bool isReverse = false;
                Point point1 = pts[pts.Count - 2];
                Point point2 = pts[pts.Count - 3] - point1;
                Point point3 = pts[pts.Count - 1];
                Point point4 = pts[pts.Count - 2] - point3;
                if (point4.IsParallel(point2, ref isReverse) && !isReverse)
                {
                    pts.RemoveAt(pts.Count - 2);
                }
            }
            #endregion

            GC.KeepAlive(this);
            return pts;
        }

        /// <summary>
        /// Builds the flex-duct path. The connection point is pushed out by the minimum bend length
        /// along its direction, except for slide branches. GetSpiralLength then returns the rigid
        /// length, the flex start point and count, which is -1, 1 or 3.
        /// </summary>
        private PointArray GetRouteFlex(
                Line pipeLine, Point pipeVectorXY, Point pipeYVectorXY, double slope, DbEntity ent, double width, ref double spiralLength, ref ChainedItem item,
                ref PointArray flexPoints)
        {
            int count = 0;
            double minLength = GetMinLength();
            // スライド枝あり
            if (panel.RouteNo == 3 || panel.RouteNo == 5)
            {
                minLength = 0;
            }
            Point vector = new ValleLia.Math.Point();

            Point endPoint = new ValleLia.Math.Point();
            if (!GetConnectPoint(ent, pipeVectorXY, pipeYVectorXY, ref endPoint, ref vector, ref item))
            {
                return null; 
            }
            Point offsetPoint = endPoint + vector * minLength;

            Point basePoint = pipeLine.Lerp(pipeLine.GetProjectInterpolaterXY(offsetPoint - pipeVectorXY * panel.Length));

            Point flexPoint = new ValleLia.Math.Point();
            spiralLength = GetSpiralLength(false, pipeVectorXY, pipeYVectorXY, basePoint, endPoint, width, ref flexPoint, ref count);

            Point tmp = new ValleLia.Math.Point();
            PointArray routePoints;
            routePoints = new PointArray();

            routePoints.Add(basePoint);
            // RouteNo 1 with count 3 turns at the rigid end, and a second point at the fixture's
            // height makes the vertical. RouteNo 2 and 4 jog across at the rigid end, or at the
            // midpoint of the remaining run when count is not 3. RouteNo 3 and 5 cross at right
            // angles first.
            switch (panel.RouteNo)
            {
                case 1:
                    if (count == 3)
                    {
                        tmp = pipeYVectorXY * (width * 0.5 + spiralLength);
                        Point bendPoint = basePoint + tmp;
                        routePoints.Add(bendPoint);
                        bendPoint.Z = endPoint.Z;
                        routePoints.Add(bendPoint);
                    }
                    break;
                case 2:
                case 4:
                    if (count == 3)
                    {
                        double d = width * 0.5;
                        tmp = pipeYVectorXY * (spiralLength + d);
                        routePoints.Add(basePoint + tmp);
                        double combinedLength = (endPoint - basePoint).ComponentsOfVector(pipeYVectorXY) - d;
                        tmp = pipeYVectorXY * (combinedLength - spiralLength);
                        routePoints.Add(endPoint - tmp);
                    }
                    else
                    {
                        double spliceLenth = (endPoint - basePoint).ComponentsOfVector(pipeYVectorXY);
                        double d = width * 0.5;
                        double combinedLength = spliceLenth - d;
                        Point tmpPipeLength = pipeYVectorXY * ((combinedLength - spiralLength) * 0.5);
                        tmp = pipeYVectorXY * (spiralLength + d);
                        routePoints.Add(basePoint + tmpPipeLength + tmp);
                        routePoints.Add(endPoint - tmpPipeLength);
                    }
                    break;
                case 3:
                case 5:
                    tmp = pipeYVectorXY * (endPoint - basePoint).ComponentsOfVector(pipeYVectorXY);
                    routePoints.Add(basePoint + tmp);
                    if (count == 3)
                    {
                        Point verticalPoint = basePoint + tmp;
                        verticalPoint.Z = endPoint.Z;
                        routePoints.Add(verticalPoint);
                    }
                    break;
                default:
                    break;
            }
            routePoints.Add(endPoint);
            // Every point from position count on moves to flexPoints behind flexPoint, and
            // routePoints is closed with flexPoint. For example, RouteNo 1 with count 3 turns
            // [base, bend, bendAtEndZ, end] into routePoints [base, bend, bendAtEndZ, flexPoint]
            // and flexPoints [flexPoint, end]. A count of -1 leaves flexPoints null.
            if (count > 0)
            {
                flexPoints = new PointArray();
                flexPoints.Add(flexPoint);
                while (routePoints.Count > count)
                {
                    Point additionalPoint = routePoints[count];
                    flexPoints.Add(additionalPoint);
                    routePoints.RemoveAt(count);
                }
                routePoints.Add(flexPoint);
            }

            GC.KeepAlive(this);
            return routePoints;
        }

        /// <summary>
        /// Builds the rigid duct path. The connection point is pushed 50 units out along its
        /// direction, or 0 for slide branches, and basePoint is its projection on the route after
        /// shifting by Length.
        /// </summary>
        private PointArray GetRouteSpiral(
                Line pipeLine, Point pipeVectorXY, Point pipeYVectorXY, double slope, DbEntity ent, double width, ref ChainedItem item)
        {
            Point vect;
            double minLength = 50.0;
            // スライド枝あり
            if (panel.RouteNo == 3 || panel.RouteNo == 5)
            {
                minLength = 0;
            }
            Point endPoint = new ValleLia.Math.Point();
            Point vector = new ValleLia.Math.Point();
            
            if (!GetConnectPoint(ent, pipeVectorXY, pipeYVectorXY, ref endPoint, ref vector, ref item))
            {
                return null; 
            }
            Point offsetPoint = endPoint + vector * minLength;
            Point basePoint = pipeLine.Lerp(pipeLine.GetProjectInterpolaterXY(offsetPoint - pipeVectorXY * panel.Length));

            PointArray routePoints = new PointArray();
            routePoints.Add(basePoint);
            
            switch (panel.RouteNo)
            {
                // Slide branches cross at right angles to the fixture's perpendicular distance and
                // reach endPoint.Z by a vertical. VerticalPoint 1 crosses first and then drops,
                // VerticalPoint 2 drops first, and other values cross at route height and drop at
                // the fixture.
                case 3:
                case 5:
                    if (panel.VerticalPoint == 1)
                    {
                        Point intervalPoint = endPoint - basePoint;
                        vect = pipeYVectorXY * intervalPoint.ComponentsOfVector(pipeYVectorXY);
                        routePoints.Add(basePoint + vect);
                        vect = routePoints[routePoints.Count - 1];
                        vect.Z = endPoint.Z;
                        routePoints.Add(vect);
                    }
                    else if (panel.VerticalPoint == 2)
                    {
                        Point z = new Point(basePoint.X, basePoint.Y, endPoint.Z);
                        routePoints.Add(z);
                        Point point = routePoints[routePoints.Count - 1];
                        Point vector3 = endPoint - basePoint;
                        z = pipeYVectorXY * vector3.ComponentsOfVector(pipeYVectorXY);
                        routePoints.Add(point + z);
                    }
                    else
                    {
                        Point intervalPoint = endPoint - basePoint;
                        Point z = pipeYVectorXY * intervalPoint.ComponentsOfVector(pipeYVectorXY);
                        routePoints.Add(basePoint + z);
                        vect = new Point(endPoint.X, endPoint.Y, basePoint.Z);
                        routePoints.Add(vect);
                    }
                    break;

                case 1:
                    // With VerticalPoint 1 the crossing run sits halfway across the gap left by
                    // half the route width. For example, a perpendicular distance of 1000 and
                    // width 200 give 450, so both middle points lie 550 from the route axis.
                    // RouteNo 2 and 4 get just base and end.
                    if (panel.VerticalPoint == 1)
                    {
                        Point vector2 = endPoint - basePoint;
                        double angle = width * 0.5;
                        Point vector3 = pipeYVectorXY * (vector2.ComponentsOfVector(pipeYVectorXY) - angle) * 0.5;
                        Point vector4 = pipeYVectorXY * angle;
                        routePoints.Add(basePoint + vector3 + vector4);
                        routePoints.Add(endPoint - vector3);
                    }
                    else if (panel.VerticalPoint == 2)
                    {
                        Point z = new Point(basePoint.X, basePoint.Y, endPoint.Z);
                        routePoints.Add(z);
                    }
                    else
                    {
                        vect = new Point(endPoint.X, endPoint.Y, basePoint.Z);
                        routePoints.Add(vect);
                    }

                    break;

                default:
                    break;
            }
            
            routePoints.Add(endPoint);
            GC.KeepAlive(this);
            return routePoints;
        }

        /// <summary>
        /// Inserts a rigid branch into the route's container. The route's purpose, layer, pen,
        /// paint, single-line and insulation values are copied into the container's common
        /// attribute first so the new nodes inherit them. In duct mode the subset is the panel's;
        /// in pipe mode it is the route's own. The item number is -1 when there is no chained item.
        /// </summary>
        private DbEntities CreateContainer(FacilityEntity pipe, DbEntity gadget, PointArray points, ChainedItem item)
        {
            bool notSandwich = false; 
            if (!(pipe == null) && points != null && points.Count >= 2)
            {
                ContainerNode container = pipe.GetContainerNode();
                Container createdContainer = FindEntity(pipe.ContainerID) as Container;
                if (createdContainer == null)
                {
                    GC.KeepAlive(this);
                    return null;
                }

                if (createdContainer.CommonAttribute == null)
                {
                    createdContainer.CommonAttribute = new FacilityCommonAttribute();
                }

                createdContainer.CommonAttribute.PurposeID = container.PurposeID;
                if (ductMode)
                {
                    createdContainer.CommonAttribute.PartsSubSetID = sizePanel.PartsSubSetID;
                }
                else
                {
                    createdContainer.CommonAttribute.PartsSubSetID = pipe.GetPartsSubSet().ID;
                }
                createdContainer.CommonAttribute.LayerID = pipe.LayerID;
                createdContainer.CommonAttribute.PenColor = pipe.PenColor;
                createdContainer.CommonAttribute.PenPattern = pipe.PenPattern;
                createdContainer.CommonAttribute.PenWidth = pipe.PenWidth;
                createdContainer.CommonAttribute.Paint = pipe.Paint;
                // 単線
                createdContainer.CommonAttribute.Single = pipe.Single;
                createdContainer.CommonAttribute.BaseFloorName = pipe.BaseFloorName;

                // 保温関連
                createdContainer.CommonAttribute.InsulationThickness = pipe.InsulationThickness;
                createdContainer.CommonAttribute.InsulationBasicNotDisp = pipe.InsulationBasicNotDisp;
                createdContainer.CommonAttribute.IsAutoInsulation = pipe.IsAutoInsulation;
                if (pipe.InsulationDispViewportIDCount() >= 1)
                {
                    createdContainer.CommonAttribute.InsulationDisplayViewIDs = pipe.InsulationDispViewportIDs.ToArray();
                }
                else
                {
                    createdContainer.CommonAttribute.InsulationDisplayViewIDs = null;
                }
                createdContainer.CommandName = "Cmd.Facility.BranchCreate";
                var createContainerArg = GetCreateContainerArg(pipe, gadget, item);
                List<uint> ids = new List<uint>();
                uint id = pipe.ID;
                short stockRouteID = 0;
                short itemNo = -1;
                if (item != null)
                {
                    itemNo = item.No;
                }
                container = null;
                List<uint> remakeEntList = new List<uint>();
                createdContainer.CreateContainer(createContainerArg, points, ref id, ref stockRouteID, gadget.ID, itemNo, ids, ref container, ref notSandwich, remakeEntList);

                // Picks the midpoint of the first segment that is not vertical, rises less than
                // its XY length and is at right angles to the route. The route node whose text
                // line passes through that midpoint in XY becomes the size label's link. If none
                // matches, baseID stays 0 and CreateSizeText makes no label.
                Point pipeVector = pipe.Vector;
                Point midPoint = new ValleLia.Math.Point();
                for (int index = 0; index < points.Count - 1; index++)
                {
                    Point point = points[index];
                    Point vector = points[index + 1] - point;
                    if (!vector.IsParallel(Point.ZVector))
                    {
                        double z = vector.Z;
                        if (z < vector.LengthXY() && pipeVector.IsVertical(vector))
                        {
                            Point point2 = points[index];
                            midPoint = (points[index + 1] + point2) * 0.5;
                            break;
                        }
                    }
                }
                uint baseID = 0;
                foreach (ContainerNode node in createdContainer.Nodes.GetAllNodes())
                {
                    if (node.Movement.IsRoute())
                    {
                        Line line = node.Movement.GetLineForTextPoint();
                        Point projectPoint = Line.ProjectXY(line.S, line.E, midPoint);
                        midPoint.DistanceXY(projectPoint);

                        if (Calc.IsNearZero(midPoint.DistanceXY(projectPoint)))
                        {
                            baseID = node.ID;
                            break;
                        }
                    }
                }

                RouteInfomationText textEntity = null;

                Viewport currentViewport = CurrentViewport;
                Layout currentLayout = CurrentLayout;

                // The label goes on the layout and viewport of the last fixture clicked, when that
                // selection recorded them, and otherwise on the current ones.
                if (selectGadget.Count > 0)
                {
                    if (selectGadget[selectGadget.Count - 1].Layout != null)
                    {
                        currentLayout = selectGadget[selectGadget.Count - 1].Layout;
                    }
                    if (selectGadget[selectGadget.Count - 1].Viewport != null)
                    {
                        currentViewport = selectGadget[selectGadget.Count - 1].Viewport;
                    }
                }

                textEntity = this.CreateSizeText(baseID, currentLayout, currentViewport, ref textEntity);
                if (textEntity != null)
                {
                    textEntity.LayerID = pipe.LayerID;
                }

                // Connect shape 2 in duct mode turns a wedge node into the subset's first joint
                // hopper part with work shape "B". If the node returned by CreateContainer is not
                // a wedge, the last node of each neighbour's main-road walk is tried in turn. The
                // container is backed up before the replacement, and the changed node joins the
                // returned remake list.
                if (panel.ConnectShapeType == 2 && ductMode && container != null)
                {
                    if (false == container.IsWedgeNode())
                    {
                        ContainerNode tContainer = container;
                        container = null;

                        for (int i = 0; i < tContainer.NodeCount; i++)
                        {
                            if (container != null)
                            {
                                break;
                            }
                            
                            var branch = tContainer.get_Node(i).GetNodes_MainRoadNodeWithBranchingNodeOfOtherNodeSide(tContainer);
                            if (branch != null && branch.Count > 0)
                            {
                                if (branch[branch.Count - 1].IsWedgeNode())
                                {
                                    container = branch[branch.Count - 1];
                                }
                            }
                        }
                    }

                    
                    if (null != container)
                    {
                        PartsSubSet pars = FindEntity(sizePanel.PartsSubSetID) as PartsSubSet;
                        if (null != pars)
                        {
                            if (null != pars.Joints && pars.Joints.Count > 0)
                            {
                                var pid = pars.Joints[0].GetDuctBumpHopperFolderPartsID();
                                if (null != pid)
                                {
                                    createdContainer.Backup();
                                    //Nodeの形状の設定
                                    container.SetWorkPath(pid.FolderFullID);
                                    container.SetWorkShapeType("B");
                                    container.SetRemakeFlag_AroundNode(ContainerNode.WorkFlag.RemakeParentAndChildren);
                                    createdContainer.ReplaceContainer(null, ContainerNode.WorkFlag.RemakeParentAndChildren);
                                    if (false == remakeEntList.Contains(container.ID) && 0 != container.ID)
                                    {
                                        remakeEntList.Add(container.ID);
                                    }
                                }
                            }
                        }
                    }
                }
                GC.KeepAlive(this);
                return IDToEntities(remakeEntList);
            }
            GC.KeepAlive(this);
            return null;
        }

        /// <summary>
        /// Inserts a rigid segment and then a flex segment. The first CreateContainer call uses the
        /// spiral subset and gadget ID 0, so that part is not attached to the fixture. The
        /// attributes are then reset to the panel subset, saddles are turned off, and the flex
        /// points are inserted with the fixture ID and item number. The same id, stockRouteID and
        /// ids are passed to both calls.
        /// </summary>
        private DbEntities CreateContainerSpiralFlex(FacilityEntity pipe, DbEntity gadget, PointArray points, PointArray flexPoints, ChainedItem item, double spiralLength, Point vect)
        {
            bool notSondwich = false; 
            if (!(pipe == null) && points != null && points.Count >= 2)
            {
                ContainerNode container = pipe.GetContainerNode();
                Container createdContainer = FindEntity(pipe.ContainerID) as Container;
                if (createdContainer != null && container != null)
                {
                    if (createdContainer.CommonAttribute == null)
                    {
                        createdContainer.CommonAttribute = new FacilityCommonAttribute();
                    }

                    createdContainer.CommonAttribute.PurposeID = container.PurposeID;
                    createdContainer.CommonAttribute.PartsSubSetID = GetSpiralPartsSubsetID();
                    createdContainer.CommonAttribute.LayerID = pipe.LayerID;
                    createdContainer.CommonAttribute.PenColor = pipe.PenColor;
                    createdContainer.CommonAttribute.PenPattern = pipe.PenPattern;
                    createdContainer.CommonAttribute.PenWidth = pipe.PenWidth;
                    createdContainer.CommonAttribute.Paint = pipe.Paint;
                    // 単線
                    createdContainer.CommonAttribute.Single = pipe.Single;
                    createdContainer.CommonAttribute.InsulationThickness = pipe.InsulationThickness;
                    createdContainer.CommonAttribute.BaseFloorName = pipe.BaseFloorName;
                    createdContainer.CommandName = "Cmd.Facility.BranchCreate";
                    var createContainerArg = GetCreateContainerArg(pipe, gadget, item);
                    List<uint> ids = new List<uint>();
                    uint id = pipe.ID;
                    short stockRouteID = 0;
                    short itemNo = -1;

                    if (item != null)
                    {
                        itemNo = item.No;
                    }
                    ContainerNode createdNode = null;
                    List<uint> remakeEntList = new List<uint>();
                    createdContainer.CreateContainer(createContainerArg, points, ref id, ref stockRouteID, 0, 0, ids, ref createdNode, ref notSondwich, remakeEntList);

                    if (createdContainer.CommonAttribute == null)
                    {
                        createdContainer.CommonAttribute = new FacilityCommonAttribute();
                    }

                    createdContainer.CommonAttribute.PurposeID = container.PurposeID;
                    createdContainer.CommonAttribute.PartsSubSetID = sizePanel.PartsSubSetID;
                    createdContainer.CommonAttribute.LayerID = pipe.LayerID;
                    createdContainer.CommonAttribute.PenColor = pipe.PenColor;
                    createdContainer.CommonAttribute.PenPattern = pipe.PenPattern;
                    createdContainer.CommonAttribute.PenWidth = pipe.PenWidth;
                    createdContainer.CommonAttribute.Paint = pipe.Paint;
                    // 単線
                    createdContainer.CommonAttribute.Single = pipe.Single;
                    createdContainer.CommonAttribute.InsulationThickness = pipe.InsulationThickness;
                    createdContainer.CommonAttribute.BaseFloorName = pipe.BaseFloorName;
                    createdContainer.CommandName = "Cmd.Facility.BranchCreate";

                    createContainerArg.UseSaddle = false;
                    createContainerArg.TopUseSaddle = false;
                    createdNode = null;
                    createdContainer.CreateContainer(createContainerArg, flexPoints, ref id, ref stockRouteID, gadget.ID, itemNo, ids, ref createdNode, ref notSondwich, remakeEntList);

                    Point pipeVector = pipe.Vector;
                    Point midPoint = new ValleLia.Math.Point();
                    
                    // Same label anchor search as CreateContainer: the midpoint of the first
                    // segment that rises less than its XY length and is at right angles to the
                    // route.
                    for (int index = 0; index < points.Count - 1; index++)
                    {
                        Point vector = points[index + 1] - points[index];
                        double z = vector.Z;
                        if (z < vector.LengthXY() && pipeVector.IsVertical(vector))
                        {
                            midPoint = (points[index + 1] + points[index]) * 0.5;
                            break;
                        }
                    }
                    uint baseID = 0;
                    foreach (ContainerNode node in createdContainer.Nodes.GetAllNodes())
                    {
                        if (node.Movement.IsRoute())
                        {
                            Line line = node.Movement.GetLineForTextPoint();
                            Point projectPoint = Line.ProjectXY(line.S, line.E, midPoint);
                            midPoint.DistanceXY(projectPoint);
                            if (Calc.IsNearZero(midPoint.DistanceXY(projectPoint)))
                            {
                                baseID = node.ID;
                                break;
                            }
                        }
                    }
                    RouteInfomationText textEntity = null;
                    Viewport currentViewport = CurrentViewport;
                    Layout currentLayout = CurrentLayout;
                    if (selectGadget.Count > 0)
                    {
                        if (selectGadget[selectGadget.Count - 1].Layout != null)
                        {
                            currentLayout = selectGadget[selectGadget.Count - 1].Layout;
                        }
                        if (selectGadget[selectGadget.Count - 1].Viewport != null)
                        {
                            currentViewport = selectGadget[selectGadget.Count - 1].Viewport;
                        }
                    }
                    textEntity = this.CreateSizeText(baseID, currentLayout, currentViewport, ref textEntity);
                    if (textEntity != null)
                    {
                        textEntity.LayerID = pipe.LayerID;
                    }

                    GC.KeepAlive(this);
                    
                    return IDToEntities(remakeEntList);
                }
            }
            GC.KeepAlive(this);
            return null;
        }

        /// <summary>
        /// Turns the remake IDs into entities, skipping IDs that no longer resolve. A null or empty
        /// list gives an empty collection, not null.
        /// </summary>
        private DbEntities IDToEntities(List<uint> remakeEntList)
        {
            DbEntities entities = new DbEntities();
            if (remakeEntList != null && remakeEntList.Count > 0)
            {
                foreach (uint id in remakeEntList)
                {
                    DbEntity dbEntity = FindEntity(id);
                    if (dbEntity != null)
                    {
                        entities.Add(dbEntity);
                    }
                }
            }
            GC.KeepAlive(this);
            return entities;
        }

        /// <summary>
        /// Builds the creation arguments. The size category comes from the subset's first pipe, and
        /// the subset is the panel's in duct mode or the route container's otherwise. When no
        /// subset resolves, the size stays empty and none of the size normalisation below runs.
        /// </summary>
        private CreateContainerArg GetCreateContainerArg(FacilityEntity pipe, DbEntity gadget,
                ChainedItem item)
        {
            string key = null;
            Size workSize = new Size();
            PartsSubSet subSet;
            if (ductMode)
            {
                subSet = FindEntity(sizePanel.PartsSubSetID) as PartsSubSet;
            }
            else
            {
                subSet = FindEntity(pipe.GetContainerNode().PartsSubSetID) as PartsSubSet;
            }
            if (subSet != null)
            {
                key = "";
                if (subSet.Pipes != null && subSet.Pipes.Count > 0)
                {
                    subSet.Pipes[0].GetSizeCategory(ref key);
                    workSize.Category = key;
                }
                // A round duct fixture with a positive item number and size keeps the fixture's
                // size, converted into the subset's category. Otherwise the panel's two sizes are
                // used.
                if (ductMode)
                {
                    if (subSet.Pipes.Count > 0 && false == subSet.Pipes[0].IsRectDuct() &&
                         null != item && 0 < item.No && 0.0 < item.Size.Value1)
                    {
                        workSize.Set(new double[]
                        {
                            Size.ExchangeSizeCategory(Size.GetSizeTable(DocumentSettings), item.Size.Value1, item.Size.Category, key), 
                            Size.ExchangeSizeCategory(Size.GetSizeTable(DocumentSettings), item.Size.Value2, item.Size.Category, key)
                        });
                    }
                    else
                    {
                        workSize.Set(new double[]
                        {
                            sizePanel.Size1, 
                            sizePanel.Size2
                        });
                    }
                }
                else if (item != null)
                {
                    if (item.Size != null)
                    {
                        if (item.Size.IsPipeType())
                        {
                            workSize.Set(new double[1]
                            {
                                Size.ExchangeSizeCategory(Size.GetSizeTable(DocumentSettings), item.Size.Value1, item.Size.Category, key)
                            });
                        }
                        else if (item.Size.IsRefrigerantPipe2Type())
                        {
                            workSize.Set(new double[2]
                            {
                                Size.ExchangeSizeCategory(Size.GetSizeTable(DocumentSettings), item.Size.GasInside, item.Size.Category, key),
                                Size.ExchangeSizeCategory(Size.GetSizeTable(DocumentSettings), item.Size.LiquidInside, item.Size.Category, key)
                            });
                        }
                        else if (item.Size.IsRefrigerantPipe3Type())
                        {
                            workSize.Set(new double[3]
                            {
                                Size.ExchangeSizeCategory(Size.GetSizeTable(DocumentSettings), item.Size.GasInside, item.Size.Category, key),
                                Size.ExchangeSizeCategory(Size.GetSizeTable(DocumentSettings), item.Size.Gas2Inside, item.Size.Category, key),
                                Size.ExchangeSizeCategory(Size.GetSizeTable(DocumentSettings), item.Size.LiquidInside, item.Size.Category, key)
                            });
                        }
                    }
                }

                // Pipe and refrigerant sizes are snapped to the subset's pipe sizes and
                // rectangular duct sizes get their outside dimensions.
                // sizePanel.ErrorSizeToListTopSize is applied last.
                if (workSize.IsPipeType())
                {
                    subSet.FindPipeSize(workSize);
                }

                if (workSize.IsRefrigerantPipeType())
                {
                    subSet.FindPipeSize(workSize);
                }
                // 矩形
                if (workSize.IsRectDuctType())
                {
                    subSet.UpdateRectDuctOutsize(workSize);
                }

                sizePanel.ErrorSizeToListTopSize(workSize);
            }

            CreateContainerArg result = new CreateContainerArg();
            result.Size = workSize;
            // Saddles apply only in duct mode, only on a rectangular route, and not with connect
            // shape 3. The top-saddle flag mirrors the result.
            result.UseSaddle = ductMode;
            if (result.UseSaddle)
            {
                FacilityEntity route = FindEntity(routeID) as FacilityEntity;
                if (route != null)
                {
                    if (route.Size.IsRectDuctType() == false)
                    {
                        result.UseSaddle = false;
                    }
                    else
                    {
                        switch (panel.ConnectShapeType)
                        {
                            case 1: break;              // サドル
                            case 2: break;              // ダンパー
                            case 3:
                                result.UseSaddle = false;
                                break; // 直付け
                            default:
                                break;
                        }
                    }
                }
            }
            result.TopUseSaddle = result.UseSaddle;
            result.AlignmentV = 0;
            result.AlignmentH = 0;
            result.ConnectHeight = false;
            result.Direction = true;

            GC.KeepAlive(this);
            return result;
        }

        /// <summary>
        /// Hooks the subset events, fills the combo, and restores the last subset ID from the
        /// parameters. When none was stored, duct mode takes the first subset whose first pipe
        /// sheet passes PartsID.IsDuctNewhope, and the ID stays 0 if none does.
        /// </summary>
        private void SetSubSetPanel()
        {
            sizePanel.SubSet_SelectedIndex += new EventHandler(SubSet_SelectedIndex);
            sizePanel.SubSet_SetupClick += new EventHandler(SubSet_SetupClick);

            DbEntities subsets = FindEntities(typeof(PartsSubSet));
            if (subsets != null)
            {
                sizePanel.AddPartsSubSetComboBox(subsets);
            }
            string key = "CmdPanel.Facility.BranchCreatePanel.PartsSubSetID";
            uint id = ValleLia.Application.Parameters.GetUInt32(key, 0);

            if (id == 0 && ductMode)
            {
                subsets = FindEntities(typeof(PartsSubSet));
                if (subsets != null)
                {
                    foreach (PartsSubSet subSet in subsets.Values)
                    {
                        if (subSet != null && subSet.Pipes != null && subSet.Pipes.Count > 0 &&
                            subSet.Pipes[0] != null && PartsID.IsDuctNewhope(subSet.Pipes[0].SheetID))
                        {
                            id = subSet.ID;
                            break;
                        }
                    }
                }
                sizePanel.PartsSubSetID = id;
            }
            else
            {
                sizePanel.PartsSubSetID = id;
            }

            GC.KeepAlive(this);
        }
        /// <summary>
        /// Reloads the size lists for the chosen subset. Pipe-type categories list the pipe's own
        /// sizes, other categories list the size table values, and an empty category lists only
        /// "0". When GetSizeCategory fails, SetSizeList receives null lists.
        /// </summary>
        private void SubSet_SelectedIndex(object sender, EventArgs e)
        {
            string pipeSizeCategory = null;

            flexibleMode = false;
            PartsSubSet subSet = FindEntity(sizePanel.PartsSubSetID) as PartsSubSet;

            if (subSet != null && subSet.Pipes != null && subSet.Pipes.Count > 0)
            {
                List<string> sizeList = null;
                bool zeroL2 = false;
                bool zeroL5 = false;
                pipeSizeCategory = null;
                if (subSet.Pipes[0].GetSizeCategory(ref pipeSizeCategory))
                {
                    if (!string.IsNullOrEmpty(pipeSizeCategory))
                    {
                        SizeList listSize = ValleLia.Application.SizeTable.get_SizeLists(pipeSizeCategory);
                        if (listSize != null)
                        {
                            if (string.IsNullOrEmpty(listSize.Label5))
                                zeroL5 = true;
                            if (string.IsNullOrEmpty(listSize.Label2))
                                zeroL2 = true;
                        }

                        if (Size.IsPipeType(Size.GetSizeType(pipeSizeCategory)))
                        {
                            sizeList = subSet.Pipes[0].GetSizeAll();
                        }
                        else
                        {
                            sizeList = new List<string>();

                            double[] size = ValleLia.Application.SizeTable.GetSizeArray(pipeSizeCategory);
                            for (int i = 0; i < size.Length; i++)
                            {
                                sizeList.Add(size[i].ToString());
                            }
                        }
                    }
                    else
                    {
                        sizeList = new List<string>();
                        sizeList.Add("0");
                    }
                }

                // An empty Label5 drops the third list, and an empty Label2 also drops the second.
                // The same flags stop Size2 and Size3 from being raised to the minimum.
                if (zeroL5 == false)
                {
                    sizePanel.SetSizeList(sizeList, sizeList, sizeList, pipeSizeCategory);
                }
                else if (zeroL2 == false)
                {
                    sizePanel.SetSizeList(sizeList, sizeList, null, pipeSizeCategory);
                }
                else
                {
                    sizePanel.SetSizeList(sizeList, null, null, pipeSizeCategory);
                }

                // Sizes below the first listed value are raised to it. For example, a first entry
                // of "100" lifts Size1 from 75 to 100.
                if (sizeList != null && 0 < sizeList.Count)
                {
                    double minSize = StringConvert.ToDouble(sizeList[0]);
                    if (sizePanel.Size1 < minSize)
                    {
                        sizePanel.Size1 = minSize;
                    }

                    if (sizePanel.Size2 < minSize)
                    {
                        if (zeroL2 == false)
                        {
                            sizePanel.Size2 = minSize;
                        }
                    }

                    if (sizePanel.Size3 < minSize)
                    {
                        if (zeroL5 == false)
                        {
                            sizePanel.Size3 = minSize;
                        }
                    }
                }
                // A duct subset sets panel.Mode from the first pipe's shape, checked in this
                // order: flexible, rectangular metal, rectangular cardboard, pipe duct, otherwise
                // spiral. The preview is then rebuilt.
                if (subSet.Pipes[0].IsDuct())
                {
                    if (subSet.Pipes[0].IsShapeFlexible())
                    {
                        flexibleMode = true;
                        panel.Mode = BranchCreatePanel.PanelMode.Flex;
                    }
                    else if (subSet.Pipes[0].IsRectMetalDuct())
                    {
                        panel.Mode = BranchCreatePanel.PanelMode.RectDuct;
                    }
                    else if (subSet.Pipes[0].IsRectCardboardDuct())
                    {
                        panel.Mode = BranchCreatePanel.PanelMode.RectCardboardDuct;
                    }
                    else if (subSet.Pipes[0].IsPipeDuct())
                    {
                        panel.Mode = BranchCreatePanel.PanelMode.PipeDuct;
                    }
                    else
                    {
                        panel.Mode = BranchCreatePanel.PanelMode.Spiral;
                    }
                    SettingChanged(sender, e);
                }

                if (subSet.IsElectric() == false)
                {
                    SpotPartsTreeItem pipeItem = subSet.GetPipeTreeItem();
                    if (pipeItem != null)
                    {
                        if (subSet.IsPipe())
                        {
                            // The HVAC measure panel gets the parent folder path of the subset's
                            // pipe item with the literal word shown removed, stored separately for
                            // pipe and duct subsets.
                            HvacMeasurePanel.PartsSubsetPathPipe = pipeItem.Parent.FullPath.Replace("材料", "");
                        }
                        else if (subSet.IsDuct())
                        {
                            HvacMeasurePanel.PartsSubsetPathDuct = pipeItem.Parent.FullPath.Replace("材料", "");
                        }
                    }
                }
            }
            // The subset ID is stored even when it did not resolve, so SetSubSetPanel restores it
            // next time.
            string key = "CmdPanel.Facility.BranchCreatePanel.PartsSubSetID";
            ValleLia.Application.Parameters.set_UInt32(key, sizePanel.PartsSubSetID);

            GC.KeepAlive(this);
        }
        /// <summary>
        /// Pending updates are cancelled before the dialog. After OK, the dialog's changes are
        /// flushed, the combo is refilled, the returned ID is selected and the order is reloaded;
        /// after Cancel they are discarded.
        /// </summary>
        private void SubSet_SetupClick(object sender, EventArgs e)
        {
            CancelUpdateEntities();
            uint id = sizePanel.PartsSubSetID;
            if (PartsSubSetConfigure(ValleLia.Application.MainForm, ref id))
            {
                FlushUpdateEntities();
                sizePanel.ClearPartsSubSetComboBox();
                DbEntities subsets = FindEntities(typeof(PartsSubSet));
                if (subsets != null)
                {
                    sizePanel.AddPartsSubSetComboBox(subsets);
                }
                sizePanel.PartsSubSetID = id;
                PartsSubSetOrder order = new PartsSubSetOrder();
                order.Load(DocumentSettings);
                sizePanel.PartsSubSetOrder = order;
            }
            else
            {
                CancelUpdateEntities();
            }
        }
        #endregion

        #region 配管ルート情報文字の作成

        /// <summary>
        /// Creates the size label linked to node linkID. It returns null when size text is off,
        /// linkID is 0, or the node already carries an attribute link. A label passed in is deleted
        /// first.
        /// </summary>
        private RouteInfomationText CreateSizeText(uint linkID, Layout layout, Viewport viewport, ref RouteInfomationText textEntity)
        {
            const string ductPanelKeyDuct = "Duct";
            const string ductPanelKeyElDuct = "ElDuct";


            const string PanelKeyPipe = "Pipe";
            const string PanelKeySpiral = "Spiral";
            const string PanelKeyElPipe = "ElPipe";
            const string PanelKeyRefrigerantPipe = "RefrigerantPipe";

            if (sizePanel.SizeText == false || linkID == 0)
            {
                GC.KeepAlive(this);
                return null;
            }

            if (textEntity != null)
            {
                textEntity.Delete();
                textEntity = null;
            }  
                 
            string settingKey = null;
            string format = "{#/Link#}";   
            string txt = "{#Link#}:{#EntityID/#}:FormatedString.FormatedSize:a:";
            txt += "サイズ";
            format = txt + format;
            // 属性情報が有る場合、設定しない。
            DbEntity tent = FindEntity(linkID);
            if (tent != null)
            {
                if (tent.IsLinked())
                {
                    GC.KeepAlive(this);
                    return null;
                }
            }

            string panelkey;

            // Chooses two keys. panelkey picks the text style family (Duct, Electric or Pipe).
            // settingKey picks the format family (Spiral or Duct for duct categories, ElPipe or
            // ElDuct for electric, Pipe or RefrigerantPipe otherwise). Refrigerant pipes switch
            // only when the local-format flag is on, and also replace the default format.
            FacilityEntity facilityEntity = tent as FacilityEntity;
            if (facilityEntity != null && facilityEntity.Size != null && facilityEntity.Size.IsDuctCategory())
            {
                if (facilityEntity.Size.IsPipeType())
                {
                    settingKey = PanelKeySpiral;
                }
                else if (facilityEntity.Size.IsDuctType())
                {
                    settingKey = ductPanelKeyDuct;
                }
                panelkey = ductPanelKeyDuct;
            }
            else if (facilityEntity != null && facilityEntity.Size != null && facilityEntity.Size.IsElCategory())
            {
                panelkey = "Electric";
                if (facilityEntity.Size.IsPipeType())
                {
                    settingKey = PanelKeyElPipe;
                }
                else if (facilityEntity.Size.IsDuctType())
                {
                    settingKey = ductPanelKeyElDuct;
                }
            }
            else
            {
                panelkey = PanelKeyPipe;
                settingKey = PanelKeyPipe;
                // 冷媒配管の場合。
                if (facilityEntity != null && null != facilityEntity.Size && facilityEntity.Size.IsRefrigerantPipeCategory() &&
                    Database.RefrigerantSizeSetting.IsUsedRouteInformationLocalSettingFormat == true)
                {
                    settingKey = PanelKeyRefrigerantPipe;
                    string sZokei = "{#/Link#}";
                    string sys = @"{#Link#}:{#EntityID/#}:FormatedString.RefrigerantSizeNameInCircle::";
                    sys += "冷媒サイズ記号(円)";
                    format = sys + sZokei;
                }
            }

            string keyFormat = "Format";
            string keyBody = "StaticSettings.Facility.CreateRouteInfomation";
            // A format stored under the combined key wins, for example
            // "StaticSettings.Facility.CreateRouteInfomationPipeFormat" for settingKey Pipe.
            // Otherwise the pipe or duct route-information setting is normalised through
            // ToLegitimateFormat, and the default format is kept when that comes back empty.
            if (ValleLia.Application.Settings.ContainsKey(keyBody + settingKey + keyFormat))
            {
                string key = "Format";
                string key2 = "StaticSettings.Facility.CreateRouteInfomation";
                format = ValleLia.Application.Settings.GetString(key2 + settingKey + key,
                    format);
            }
            else
            {
                string tempFormat = null;
                if (settingKey == PanelKeyPipe || settingKey == PanelKeySpiral || settingKey == PanelKeyElPipe || settingKey == PanelKeyRefrigerantPipe)
                {
                    string key = "StaticSettings.Facility.CreatePipeRouteInfomation";
                    tempFormat = ValleLia.Application.Settings.GetString(key, format);
                }
                else if(settingKey == ductPanelKeyDuct || settingKey == ductPanelKeyElDuct)
                {
                    string key = "StaticSettings.Facility.CreatePipeRouteInfomation.Duct";
                    tempFormat = ValleLia.Application.Settings.GetString(key, format);
                }

                tempFormat = ValleLia.Application.RouteInfomationFormats.ToLegitimateFormat(panelkey, tempFormat);
                if (string.IsNullOrEmpty(tempFormat) == false)
                {
                    format = tempFormat;
                }
            }

            uint layerID = facilityEntity.LayerID;
            textEntity = (RouteInfomationText)CreateEntity(typeof(RouteInfomationText));

            textEntity.SetCommonMode(layout, viewport, ModelMode.Tender);

            TextFormatSetting setting = new TextFormatSetting();

            // Text style falls back from the panel-specific key to the shared route-information
            // key, and then to the default style whose index is stored in the settings.
            string textFormatKey = "Cmd.TextCreatePanelFormat.CreateRouteInfomation" + panelkey + ".";
            if (!setting.Load(textFormatKey, ValleLia.Application.Settings))
            {
                string key3 = "Cmd.TextCreatePanelFormat.RouteInfomation.";
                if (!setting.Load(key3, ValleLia.Application.Settings))
                {
                    string key4 = "Default.TextFormatSettings.Index.RouteInfomation";
                    int index = ValleLia.Application.Settings.GetInt32(key4, 0);
                    string key5 = "Default.TextFormatSettings.";
                    string key6 = ".";
                    setting.Load(key5 + index + key6, ValleLia.Application.Settings);
                }
            }

            string key7 = "StaticSettings.Facility.CreateRouteInfomation";
            string key8 = "StandardScale";
            // -1 marks no stored scale. The label then uses the inverse of the viewport scale, or
            // of its drawing surface's scale, or 1. For example, a viewport scale of 0.01 gives
            // 100.
            double standardScale = ValleLia.Application.Settings.GetDouble(key7 + panelkey + key8, -1.0);
            if (standardScale == -1.0)
            {
                if (viewport != null && viewport.TransformScale != 0.0)
                {
                    textEntity.StandardScale = 1.0 / viewport.TransformScale;
                }
                else if (textEntity.OwnerDrawingSurface != null && textEntity.OwnerDrawingSurface.TransformScale != 0.0)
                {
                    textEntity.StandardScale = 1.0 / textEntity.OwnerDrawingSurface.TransformScale;
                }
                else
                {
                    textEntity.StandardScale = 1.0;
                }
            }
            else
            {
                textEntity.StandardScale = standardScale;
            }
            textEntity.FontName = setting.FamilyName;
            textEntity.Bold = setting.Bold;
            textEntity.Italic = setting.Italic;
            textEntity.Size = setting.TextSize;
            textEntity.FontRatio = setting.Magnification;
            textEntity.CharVacancy = setting.Space;
            textEntity.LineVacancy = setting.LineSpace;
            textEntity.HorizontalMargin = setting.LeftRightMargin;
            textEntity.VerticalMargin = setting.TopBottomMargin;
            textEntity.AutoResizeOfOffset = false;
            string key9 = "Transparence";
            string key10 = "StaticSettings.Facility.CreateRouteInfomation";
            if (ValleLia.Application.Settings.ContainsKey(key10 + panelkey + key9))
            {
                string key11 = "Transparence";
                string key12 = "StaticSettings.Facility.CreateRouteInfomation";
                // Background is the inverse of the stored transparency flag, read from the
                // panel-specific key when it exists and from the pipe key otherwise.
                textEntity.Background = ValleLia.Application.Settings.GetBoolean(key12 + panelkey + key11, false) ? false : true;
            }
            else
            {
                string key13 = "StaticSettings.Facility.CreatePipeRouteInfomationTransparence";
                textEntity.Background = ValleLia.Application.Settings.GetBoolean(key13, false) ? false : true;
            }

            textEntity.Lateral = false;
            textEntity.TextType = ValleLia.Primitives.Text.DrawingType.MultiText;
            textEntity.Decoration = ValleLia.Primitives.Text.DecorationType.None;
            textEntity.OriginFormat = format;
            textEntity.HaveLine = false;
            textEntity.LayerID = layerID;
            textEntity.PenColor = 0;
            textEntity.PenWidth = 0;
            textEntity.PenPattern = 0;
            textEntity.Tentative = sizePanel.SizeText;
            
            string key14 = ".StartEdgeMark";
            string key15 = "CmdPanel.Facility.RouteInfomationTextCreatePanel.";
            // Arrow type and sizes come from parameters keyed by panelkey, with defaults of type
            // 10, length 3, width 2 and diameter 1.5. The duct lead is keyed by settingKey and
            // defaults to Center.
            textEntity.ArrowType = (EdgeMark.Type)ValleLia.Application.Parameters.GetInt32(key15 + panelkey + key14, 10);
            string key16 = ".EdgeMarkLength";
            string key17 = "CmdPanel.Facility.RouteInfomationTextCreatePanel.";
            textEntity.ArrowL = (float)ValleLia.Application.Parameters.GetDouble(key17 + panelkey + key16, 3.0);
            string key18 = ".EdgeMarkWidth";
            string key19 = "CmdPanel.Facility.RouteInfomationTextCreatePanel.";
            textEntity.ArrowW = (float)ValleLia.Application.Parameters.GetDouble(key19 + panelkey + key18, 2.0);
            string key20 = ".EdgeMarkDiameter";
            string key21 = "CmdPanel.Facility.RouteInfomationTextCreatePanel.";
            textEntity.ArrowD = (float)ValleLia.Application.Parameters.GetDouble(key21 + panelkey + key20, 1.5);
            string key22 = "Lead";
            string key23 = "CmdPanel.Facility.RouteInfomationTextCreatePanel.";
            textEntity.DuctLead = ValleLia.Application.Parameters.GetEnum<RouteInfomationText.DuctLeadType>(key23 + settingKey + key22,
                    RouteInfomationText.DuctLeadType.Center);

            textEntity.SetRouteLink(0, linkID);
            Point ptn = Point.ZVector;
            textEntity.Normal = ptn;

            // Duct labels are aligned to the top and all others to the left.
            if (settingKey == ductPanelKeyDuct || settingKey == ductPanelKeyElDuct)
            {
                textEntity.Placement = ValleLia.Drawing.Text.Alignment.Top;
                textEntity.BaseAlignment = ValleLia.Drawing.Text.Alignment.Top;
            }
            else
            {
                textEntity.Placement = ValleLia.Drawing.Text.Alignment.Left;
                textEntity.BaseAlignment = ValleLia.Drawing.Text.Alignment.Left;
            }
            GC.KeepAlive(this);
            return textEntity;
        }
        #endregion

        #region フレキ配管処理

        /// <summary>
        /// スパイラル長さを取得します。
        /// </summary>
        private double GetSpiralLength(bool CreateVPipe, Point pipeVectorXY, Point pipeYVectorXY, Point crossPoint, Point connectPoint, double width, 
            ref Point flexPoint, ref int index)
        {
            // Returns the rigid run before the flex, rounded up to 50-unit steps, and sets
            // flexPoint and index. index is -1 when nothing is split, 1 when the flex follows the
            // first point, and 3 when it follows a three-point bend. k is the height difference,
            // and ll is the perpendicular distance minus half the route width.
            index = -1;
            // フレキコイルが有りません。
            if (false == panel.UseFlexLength)
            {
                GC.KeepAlive(this);
                return 0;
            }

            double w, wlen, k;
            double leng3 = GetElbowSize();
            wlen = panel.FlexLength;

            w = 0;
            double length4 = GetMinimumLength();
            k = System.Math.Abs(crossPoint.Z - connectPoint.Z);
            Point temp1 = connectPoint - crossPoint;
            double halfwidth = width * 0.5;
            double ll = temp1.ComponentsOfVector(pipeYVectorXY) - halfwidth;
            temp1 = connectPoint - crossPoint;
            Point temp2 = pipeVectorXY * temp1.ComponentsOfVector(pipeVectorXY);
            // From here pipeVectorXY is the horizontal unit direction along the route toward the
            // connection point, used for the along-route offsets.
            pipeVectorXY = temp2.UnitVector();
            Point temp3;
            switch (panel.RouteNo)
            {
                case 1:
                    {
                        // On a level branch a flex shorter than ll gets a centred rigid part. For
                        // example, ll 1030 and wlen 500 give 530, rounded to 550 and halved to
                        // 275. A longer flex leaves index -1 and returns 0.
                        if (Calc.IsNearZero(k))
                        {
                            // 軸線が並列場合。
                            if (wlen < ll)
                            {
                                index = 1;
                                w = RevicePitch(ll - wlen, 50.0) * 0.5;
                                temp3 = pipeYVectorXY * wlen;
                                flexPoint = connectPoint - temp3;
                            }
                            GC.KeepAlive(this);
                            return w;
                        }

                        // When the flex is longer than twice the minimum plus the drop, a bend
                        // allowance is subtracted and the rest of the drop is taken on a diagonal.
                        // If the remaining flex cannot cover the drop, the calculation is repeated
                        // with CreateVPipe true, which forces the elbow branch below.
                        if (CreateVPipe == false && wlen > length4 * 2.0 + k)
                        {
                            double minpipelen2 = length4 * 2.0;
                            double length5 = wlen - minpipelen2;
                            if (length5 != 0)
                            {
                                double angle2 = System.Math.Atan2(k, length5) * 0.5;
                                double offset2 = System.Math.Tan(angle2);
                                length5 = length5 - sizePanel.FlexRouteSize * offset2 * 2.0 * 2.0;
                            }

                            if (length5 < k)
                            {
                                GC.KeepAlive(this);
                                return GetSpiralLength(true, pipeVectorXY, pipeYVectorXY, crossPoint, connectPoint, width, ref flexPoint, ref index);
                            }
                            w = ll - (wlen - length5) - System.Math.Sqrt(length5 * length5 - k * k);
                            break;
                        }

                        // The elbow case reserves two elbows. If the flex cannot fit inside what
                        // is left, the rigid part shrinks to the elbows and flexPoint moves to
                        // that limit, and an error notes that the flex was drawn shorter than
                        // requested.
                        index = 3;
                        double elbowLength2 = leng3 * 2.0;
                        double llL = ll - elbowLength2;
                        if (wlen < llL)
                        {
                            w = RevicePitch(ll - wlen, 50.0) * 0.5;
                            temp3 = pipeYVectorXY * wlen;
                            flexPoint = connectPoint - temp3;
                        }
                        else
                        {
                            w = RevicePitch(elbowLength2, 50.0) * 0.5;
                            temp3 = pipeYVectorXY * llL;
                            flexPoint = connectPoint - temp3;
                            ValleLia.Application.Message.Stock.Error("フレキの端部を横管上に作成できませんでした。指定されたフレキの長さより短く作図しました。");
                        }

                        GC.KeepAlive(this);
                        return w;
                    }

                // RouteNo 2 compares the flex with the diagonal across the along-route offset and
                // the drop plus two elbows. When the flex is shorter, the elbow case applies, and
                // a positive rigid part below the elbow length is raised to it.
                case 2:
                    {
                        temp1 = connectPoint - crossPoint;
                        double ff = System.Math.Abs(temp1.ComponentsOfVector(pipeVectorXY));
                        double qq = ff * ff + k * k;
                        double elbowLength2 = leng3 * 2.0;
                        if (wlen < System.Math.Sqrt(qq) + elbowLength2)
                        {
                            index = 3;
                            double llL = ll - elbowLength2;
                            if (wlen < llL)
                            {
                                w = RevicePitch(ll - wlen, 50.0) * 0.5;
                                if (w > 0 && w < elbowLength2)
                                {
                                    w = elbowLength2;
                                }
                                temp3 = pipeYVectorXY * wlen;
                                flexPoint = connectPoint - temp3;
                            }
                            else
                            {
                                w = RevicePitch(elbowLength2, 50.0) * 0.5;
                                temp3 = pipeYVectorXY * llL;
                                flexPoint = connectPoint - temp3;
                                ValleLia.Application.Message.Stock.Error("フレキの端部を横管上に作成できませんでした。指定されたフレキの長さより短く作図しました。");
                            }
                            GC.KeepAlive(this);
                            return w;
                        }
                        w = System.Math.Sqrt(qq) + ll - wlen;
                    }
                    break;

                // RouteNo 3 uses one elbow and measures flexPoint back along the route direction.
                // When the flex cannot fit, the rigid part becomes ll and an error is queued.
                case 3:
                    {
                        temp1 = connectPoint - crossPoint;
                        double ff = System.Math.Abs(temp1.ComponentsOfVector(pipeVectorXY));
                        double ss = k * k;
                        double qq = ff * ff + ss;
                        if (wlen < System.Math.Sqrt(qq) + leng3)
                        {
                            double tq = System.Math.Sqrt(qq);
                            index = 3;

                            double ffa = ff - leng3;
                            if (wlen < ffa)
                            {
                                w = RevicePitch(tq + ll - wlen, 50.0);
                                Point adp = pipeVectorXY * wlen;
                                flexPoint = connectPoint - adp;
                            }
                            else
                            {
                                w = ll;
                                Point adp = pipeVectorXY * ffa;
                                flexPoint = connectPoint - adp;
                                ValleLia.Application.Message.Stock.Error("フレキの端部を横管上に作成できませんでした。指定されたフレキの長さより短く作図しました。");
                            }
                            GC.KeepAlive(this);
                            return w;
                        }

                        double f3 = ff - length4;
                        if (f3 != 0)
                        {
                            double angle2 = System.Math.Atan2(k, f3) * 0.5;
                            double offset2 = System.Math.Tan(angle2);
                            f3 = f3 - (sizePanel.FlexRouteSize * offset2);
                        }
                        w = System.Math.Sqrt(f3 * f3 + ss) + ll + (ff - f3) - wlen;
                    }
                    break;

                case 4:
                case 5:
                    temp1 = connectPoint - crossPoint;
                    double along = temp1.ComponentsOfVector(pipeVectorXY);
                    w = System.Math.Sqrt(along * along + k * k) + ll - wlen;
                    break;
                default:
                    break;
            }

            // A negative rigid length means the flex alone covers the route. A warning is queued,
            // index stays -1 and 0 is returned.
            if (w < 0)
            {
                ValleLia.Application.Message.Stock.Warning("フレキの長さ範囲内でルートが作図できるため、フレキのみで作図したルートがあります。");
                GC.KeepAlive(this);
                return 0;
            }

            w = RevicePitch(w, 50.0);

            // The rigid part is capped at ll minus the minimum flex length, minus it twice for
            // RouteNo 2 and 4. For example, a cap of 790 rounds to 800, which is too long, so 750
            // is used and a warning is queued.
            double max = ll - length4;

            if (panel.RouteNo == 2 || panel.RouteNo == 4)
            {
                max -= length4;
            }

            if (w > max)
            {
                w = RevicePitch(max, 50.0);
                if (w > max)
                {
                    w = w - 50.0;
                }

                ValleLia.Application.Message.Stock.Warning("フレキの長さが短すぎるため、指定されたフレキ長さより長くなったルートがあります。");
            }
            if (w > 0.0)
            {
                index = 1;
                temp3 = pipeYVectorXY * (halfwidth + w);
                flexPoint = crossPoint + temp3;
            }
            GC.KeepAlive(this);
            return w;
        }

        /// <summary>
        /// フレキコイルの最少長さ。
        /// </summary>
        private double GetMinimumLength()
        {
            // Starts at 50. In duct mode with a flexible subset it becomes the outside size plus
            // that size times the corner-radius factor, for example 150 plus 150 = 300 with the
            // default factor 1. Newhope pipes add 50 more.
            double result = 50.0;
            Size workSize = new Size();
            PartsSubSet subSet = null;
            if (ductMode)
            {
                subSet = FindEntity(sizePanel.PartsSubSetID) as PartsSubSet;
            }
            if (subSet != null)
            {
                string sizeCategory = "";
                if (subSet.Pipes != null && subSet.Pipes.Count > 0)
                {
                    if (subSet.Pipes[0].IsShapeFlexible())
                    {
                        subSet.Pipes[0].GetSizeCategory(ref sizeCategory);
                        workSize.Category = sizeCategory;
                        workSize.Set(new double[]
                        {
                            sizePanel.FlexRouteSize,
                            sizePanel.Size2
                        });
                        workSize = subSet.GetOutSize(workSize);
                        string key = "StaticSettings.Facility.FlexRCornerRadiusMin";
                        double value = DrawingSettings.GetDouble(key, 1.0);
                        if (workSize != null)
                        {
                            double d2 = workSize.Value1 * value;
                            result = workSize.Value1 + d2;
                        }
                        if (subSet.Pipes[0].IsNewhope())
                        {
                            result = result + 50.0;
                        }
                    }
                }
            }

            GC.KeepAlive(this);
            return result;
        }

        /// <summary>
        /// Same formula as GetMinimumLength but based on the panel's flex route size rather than
        /// the outside size, and applied whether or not the subset is flexible. Without a size
        /// panel it returns 0.
        /// </summary>
        private double GetMinLength()
        {
            double result = 0;
            if (sizePanel != null)
            {
                string key = "StaticSettings.Facility.FlexRCornerRadiusMin";
                double value = DrawingSettings.GetDouble(key, 1.0);
                double d2 = sizePanel.FlexRouteSize * value;
                result = sizePanel.FlexRouteSize + d2;

                PartsSubSet subSet = FindEntity(sizePanel.PartsSubSetID) as PartsSubSet;
                if (subSet != null && subSet.Pipes != null && subSet.Pipes.Count > 0 &&
                    subSet.Pipes[0].IsNewhope())
                {
                    result += 50.0;
                }
            }

            GC.KeepAlive(this);
            return result;
        }
        #region elbow Size
        /// <summary>
        /// Length taken up by bends in the spiral subset: the L-90 joint's length plus insert
        /// length for the flex route size, plus the S joint's insert length and 30 when an S joint
        /// exists. It returns 0 when no spiral subset or pipe list is found.
        /// </summary>
        private double GetElbowSize()
        {
            double result;
            PartsSubSet subSet = FindEntity(GetSpiralPartsSubsetID()) as PartsSubSet;
            if (subSet != null && subSet.Pipes != null)
            {
                result = 0;
                const string l90FittingsName = "L-90";
                PartsID cuhElboFittingsName = subSet.FindSpiralJoint(l90FittingsName, 2,
                        sizePanel.FlexRouteSize);
                if (cuhElboFittingsName != null)
                {
                    PartsItem parts = CachePartsSheets.GetPartsItem(cuhElboFittingsName);
                    if (parts != null && parts[1] != null)
                    {
                        double insertLength = parts[1].InsertLength;
                        result = parts[1].Length + insertLength;
                    }
                }

                const string sFittingsName = "S";
                PartsID cuhInversionFittingsName = subSet.FindSpiralJoint(sFittingsName, 2,
                        sizePanel.FlexRouteSize);
                if (cuhInversionFittingsName != null)
                {
                    PartsItem parts = CachePartsSheets.GetPartsItem(cuhInversionFittingsName);
                    if (parts != null && parts[1] != null)
                    {
                        double insertLength = parts[1].InsertLength;
                        result += insertLength;
                    }
                    // 横曲げか、垂直曲げによって、一応３０を足す。
                    result += 30.0;
                }
                GC.KeepAlive(this);
                return result;
            }
            return 0;
        }
        #endregion

        /// <summary>
        /// スパイラルの部材のID。
        /// </summary>
        private uint GetSpiralPartsSubsetID()
        {
            // Returns the first subset whose first pipe is spiral. Failing that it returns the
            // first round duct subset met on the way, or 0.
            DbEntities subsets = FindEntities(typeof(PartsSubSet));
            if (subsets == null)
            {
                GC.KeepAlive(this);
                return 0;
            }
            uint tid = 0;
            foreach (PartsSubSet subset in subsets.Values)
            {
                if (null != subset && null != subset.Pipes && 0 < subset.Pipes.Count)
                {
                    if (PartsID.IsSpiral(subset.Pipes[0].SheetID, subset.Pipes[0].FolderID))
                    {
                        uint spiralPifeSubsetID = subset.ID;
                        GC.KeepAlive(this);
                        return spiralPifeSubsetID;
                    }

                    // 仮の配管部材。
                    if (0 == tid && subset.Pipes[0].IsDuct() && false == subset.Pipes[0].IsRectDuct())
                    {
                        tid = subset.ID;
                    }
                }
            }
            GC.KeepAlive(this);
            return tid;
        }
        #endregion

        #region 汎用
        /// <summary>
        /// Rounds length up to the next multiple of pitch, leaving exact multiples alone. For
        /// example, 530 with pitch 50 gives 550 and 500 stays 500. The quotient is truncated toward
        /// zero, so -30 comes back as 50. A pitch of zero or less returns length unchanged.
        /// </summary>
        private double RevicePitch(double length, double pitch)
        {
            if (0 >= pitch)
            {
                return length;
            }

            int d = (int)(length / pitch);
            
            var result = length;
            if (length != d * pitch)
            {
                result = (d + 1) * pitch;
            }
            return result;
        }

        /// <summary>
        /// Expands single-line picks into the entities they stand for in the picked viewport,
        /// skipping IDs already collected or not found. Every other pick is added as it is.
        /// </summary>
        private DbEntities GetEntities(SelectEntity selectEntity)
        {
            DbEntities result = new DbEntities();

            foreach (SelectedEntity selected in selectEntity.Items)
            {
                if (selected.Entity.GetType() == typeof(SingleLine))
                {
                    List<uint> ids = ((SingleLine)selected.Entity).GetSingleLineIDs(selected.Viewport.ID);
                    if (ids != null)
                    {
                        foreach (uint id in ids)
                        {
                            if (result.Contains(id) == false)
                            {
                                DbEntity entity = FindEntity(id);
                                if (entity != null)
                                {
                                    result.Add(entity);
                                }
                            }
                        }
                    }
                }
                else
                {
                    result.Add(selected.Entity);
                }
            }

            GC.KeepAlive(this);
            return result;
        }

        /// <summary>
        /// Returns the first route among the expanded first-stage entities, or null.
        /// </summary>
        private FacilityEntity GetRouteEntity()
        {
            if (selectPipe == null || selectPipe.Count == 0)
            {
                GC.KeepAlive(this);
                return null;
            }

            DbEntities entities = GetEntities(selectPipe);
            if (entities == null || entities.Count == 0)
            {
                GC.KeepAlive(this);
                return null;
            }

            foreach (DbEntity entity in entities.Values)
            {
                FacilityEntity facility = entity as FacilityEntity;

                if (facility != null && facility.IsRoute())
                {
                    GC.KeepAlive(this);
                    return facility;
                }
            }

            return null;
        }
        #endregion

        #region トラッカー
        /// <summary>
        /// Hides the button unless a route and a fixture are selected and the panel allows the
        /// tracker. It also stays hidden when the first fixture is not a facility entity, or the
        /// first pick is not a route with expand info.
        /// </summary>
        private void SetTrackerButton()
        {
            trackerButton.Visible = false;
            if (selectPipe.Count == 0 || selectGadget.Count == 0 || panel.UseTracker == false)
            {
                GC.KeepAlive(this);
                return;
            }

            FacilityEntity su = selectGadget[0].Entity as FacilityEntity;
            if (su == null)
            {
                return;
            }

            FacilityEntity pipe = selectPipe[0].Entity as FacilityEntity;
            if (pipe == null || pipe.IsRoute() == false)
            {
                return;
            }

            ExpandRouteInfo info = pipe.GetExpandRouteInfo();
            if (info == null)
            {
                return;
            }

            trackerButton.LayoutID = selectPipe[0].Layout.ID;
            trackerButton.Viewport = selectPipe[0].Viewport;
            Point pVec = selectPipe[0].Viewport.VectorToPaper(info.UpperVector);
            // The button's angle follows the route's upper vector on paper, turned 180 degrees
            // when RevTracker is set, normalised to 0–360 and rounded to whole degrees.
            trackerButton.Angle = pVec.AngleXY();
            if (panel.RevTracker)
            {
                trackerButton.Angle += 180.0;
            }
            trackerButton.Angle = System.Math.Round(Angle.Revise360(trackerButton.Angle));

            Point subasep;
            Point subupp;
            subasep = su.BasePoint;
            subupp = su.BasePoint;

            // The button sits halfway between the fixture's base point and its projection onto the
            // route's upper line.
            Point lowp = info.Point + info.UpperVector;
            Point cp = Line.Project(info.Point, lowp, subupp);
            Point pp = (cp + subasep) / 2;
            trackerButton.Point = pp;
            trackerButton.Visible = true;
        }

        private void ExpandRouteEvent(Tracker tracker, TrackerEventArgs e)
        {
            if (tracker is TrackerButton)
            {
                // Each click flips RevTracker and rebuilds the preview, which also moves and turns
                // the button.
                panel.RevTracker = (panel.RevTracker == false);
                SettingChanged(null, null);
            }
        }
        #endregion

        /// <summary>
        /// Opens the HVAC measure bar on the ductulator in duct mode and on flow measurement
        /// otherwise.
        /// </summary>
        private void DuctulatorButtonClick(object sender, EventArgs e)
        {
            if (ductMode)
            {
                string command = @"Main.HvacMeasureBar|Show|Ductulator";
                ValleLia.Application.MainForm.OnCommand(command);
            }
            else
            {
                string command = @"Main.HvacMeasureBar|Show|FlowMeasure";
                ValleLia.Application.MainForm.OnCommand(command);
            }
            GC.KeepAlive(this);
        }
    }
}
