/*
 * Adds a branch route to an existing non-vertical pipe or duct. The user picks one route entity,
 * then a point, and the command computes a polyline from the main pipe to that point and inserts
 * it into the pipe's container. OnInitialize builds the three panels and a direction tracker
 * button. OnSelectingEntity and OnSelectChangedEntity accept the pipe and load size lists, while
 * OnSelectChangedPoint and SettingChanged rebuild a preview through CreateBranch whenever the
 * input changes. OnEnter runs CreateBranch again for the real result, flushes the updates and
 * recomputes the dependent data. These steps share the selected pipe and points, routeID of the
 * branched route node, and the duct or pipe mode fixed at initialization.
 */
namespace ValleLia.Commands.Facility
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Windows.Forms;

    using ValleLia.Math;
    using ValleLia.Primitives;
    using ValleLia.Databases;
    using ValleLia.Entities;
    using ValleLia.Entities.Facility;
    using ValleLia.Drawing;
    using ValleLia.Tools;
    using ValleLia.Forms;

    using Matrix = ValleLia.Math.Matrix;
    using Point = ValleLia.Math.Point;
    using Size = ValleLia.Entities.FacilityItems.Size;
    using Line = ValleLia.Math.Line;
    using Movement = ValleLia.Entities.FacilityItems.Movement;

    /// <summary>
    /// Command object whose fields hold the two-step selection state (pipe first, then point) and
    /// the panels that feed every route calculation; one instance serves one run of the command, in
    /// either pipe or duct mode.
    /// </summary>
    public class BranchPointCreate : FacilityCommand
    {
        /// <summary>
        /// 指定したSelectEntity(pipe)に枝を作成する
        /// pipe を指示して、描画するルート（複数）上の1点を指定
        /// </summary>
        private BranchCreatePanel panel = null;
        /// <summary>
        /// Size and parts-subset panel; its Size1 to Size3, PartsSubSetID and FlexRouteSize values
        /// feed GetCreateContainerArg and the flex length helpers further down.
        /// </summary>
        private BranchCreateSizePanel sizePanel = null;
        /// <summary>
        /// Created with kind 1 for ducts and 0 for pipes; its Height, AlignmentV, Pitch and
        /// UseHeight values decide the Z of the branch end inside CreateBranch.
        /// </summary>
        private BranchPointCreateHeightPanel heightPanel = null;        // 高さ、勾配設定パネル
        /// <summary>
        /// Holds at most one pipe, because OnSelectingEntity refuses every further candidate once
        /// Count is above zero.
        /// </summary>
        private SelectEntity selectPipe = null;                         // 対象とするエンティティ
        /// <summary>
        /// Each picked point gets its own branch in the CreateBranch loops; the point at index 0
        /// also places the tracker button.
        /// </summary>
        private SelectPoint selectPoint = null;                         // 親枝を作成する点
        /// <summary>
        /// Set in OnInitialize from the fourth command word and not changed afterwards; it switches
        /// panels, size lists, saddle use and the calculation run after a commit.
        /// </summary>
        private bool ductMode = false;                                  // ダクトモード
        /// <summary>
        /// Set true only when the chosen subset's first pipe is flexible, and reset at the start of
        /// every subset change.
        /// </summary>
        private bool flexibleMode = false;                              // フレキダクトコマンド対応モード
        /// <summary>
        /// ID of the route node on the picked pipe's straight run that CreateBranch branches from;
        /// set in OnSelectChangedEntity and reset to 0 after each commit in OnEnter.
        /// </summary>
        private uint routeID = 0;
        /// <summary>
        /// Hidden by SetTrackerButton unless a pipe and a point are both chosen; a click flips
        /// panel.RevTracker through ExpandRouteEvent.
        /// </summary>
        private TrackerButton trackerButton = null;                     // 親枝を作成するルート方向設定ボタン

        /// <summary>
        /// Value of the NgOverLap drawing setting saved in OnStart and written back in OnEnd,
        /// because the command forces that setting to false while it runs.
        /// </summary>
        bool bSetBack;

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public BranchPointCreate() : base()
        {
        }

        /// <summary>
        /// コマンド状態設定
        /// </summary>
        /// <param name="selectEntity"></param>
        /// <param name="status"></param>
        public static void OnCommandStatus(SelectEntity selectEntity, bool bDuctMode, CommandStatus status)
        {
            // Starts disabled; any selected entity that fails a check returns early and leaves the
            // command disabled, while an empty selection skips the loop and enables the command so
            // the pipe can be picked on the drawing.
            status.Exists = true;
            status.Enabled = false;

            if (selectEntity.Count > 0)
            {
                FacilityEntity facilityEntity;

                for (int i = 0; i < selectEntity.Count; ++i)
                {
                    facilityEntity = selectEntity[i].Entity as FacilityEntity;

                    if (facilityEntity == null ||
                        facilityEntity.IsUnitChart() ||
                        !facilityEntity.IsRoute()
                        )
                        return;

                    // An entity without expanded route information cannot be branched and disables
                    // the command.
                    ExpandRouteInfo pipeRouteInfo = facilityEntity.GetExpandRouteInfo();

                    if (pipeRouteInfo == null)
                        return;

                    // A route whose upper vector is parallel to Z is a vertical run, which this
                    // command does not branch from; OnSelectingEntity repeats the same test for
                    // picks made later.
                    if (pipeRouteInfo.UpperVector.IsParallel(Point.ZVector))
                        return;

                    // Every preselected entity must match the mode: ducts for the duct command,
                    // pipes otherwise.
                    if (bDuctMode)
                    {
                        if (!(facilityEntity.IsDuct()))
                            return;
                    }
                    else
                    {
                        if (!(facilityEntity.IsPipe()))
                            return;
                    }
                }
            }

            status.Enabled = true;
        }

        /// <summary>
        /// コマンド初期化イベント ダクト、配管共通
        /// </summary>
        /// <param name="cmd"></param>
        /// <param name="args"></param>
        /// <param name="selectEntity"></param>
        /// <returns></returns>
        public override bool OnInitialize(string[] cmd, string[] args, SelectEntity selectEntity)
        {
            // The preselection object is kept as the live pipe selection, so OnEnd and
            // OnModeChanged clear it only when the command did not start from it.
            this.selectPipe = selectEntity;

            // ObjectStart marks a run that began with a preselected pipe; such a run ends after
            // one commit in OnEnter or one back step in OnBack.
            this.ObjectStart = selectEntity.Count > 0 ? true : false;

            ductMode = false;
            this.routeID = 0;

            // Duct mode only when the command array has at least four words and the fourth is
            // exactly Duct; a shorter array stays in pipe mode.
            if (cmd.Length > 3 && cmd[3] == "Duct")
                ductMode = true; // ダクトモード

            // panel holds the mode, route shape number, length, slope and flex options read by the
            // route builders; SettingChanged rebuilds the preview whenever it changes.
            panel = new BranchCreatePanel(ductMode, ValleLia.Application.PlanMode);

            panel.SettingChanged += new EventHandler(this.SettingChanged);
            this.AddPanel(panel, 20);

            //   サイズセレクトパネル//

            if (ductMode)
                sizePanel = new BranchCreateSizePanel(ductMode, true, ductMode ? 1 : 0, "Duct", ValleLia.Application.PlanMode);
            else
                sizePanel = new BranchCreateSizePanel(ductMode, true, ductMode ? 1 : 0, "Pipe", ValleLia.Application.PlanMode);

            // The flow-measure tab is offered only for pipes; for ducts DuctulatorButtonClick
            // opens the ductulator tab instead.
            if (!ductMode)
                this.HvacMeasurePanel.IsShowFlowMeasureTab = true;
            else
                this.HvacMeasurePanel.IsShowFlowMeasureTab = false;

            // The document's subset order is loaded so the size panel can order its subset
            // choices; SubSet_SetupClick reloads it after the subsets are edited.
            PartsSubSetOrder partsSubSetOrder = new PartsSubSetOrder();
            partsSubSetOrder.Load(this.DocumentSettings);
            sizePanel.PartsSubSetOrder = partsSubSetOrder;

            // Size edits, the size checkbox and the two helper buttons on the size panel are all
            // routed back to handlers of this command.
            sizePanel.DuctSizeChanged += new EventHandler(this.SettingChanged);
            sizePanel.SizeCheckBoxChanged += new EventHandler(this.SizeCheckBoxChanged);
            sizePanel.RefrigerantPipeSizeConfigureButtonClick += new EventHandler(RefrigerantPipeSizeConfigureButtonClick);
            sizePanel.DuctulatorButtonClick += new EventHandler(DuctulatorButtonClick);

            //  高さ勾配入力パネル
            heightPanel = null;
            if (ductMode)           // ダクトの場合
            {
                // SetSubSetPanel runs before heightPanel exists, and SubSet_SelectedIndex skips
                // its size-list and height part while heightPanel is null, which is why that
                // handler is called again once heightPanel has been created below.
                SetSubSetPanel();

                // The first argument is the pipe kind, 1 for duct and 0 for pipe, the same values
                // SubSet_SelectedIndex later writes to PipeKind.
                heightPanel = new BranchPointCreateHeightPanel
                    (
                    1,
                    this.FloorHeightSetting,
                    this.Settings,
                    ValleLia.Application.PlanMode
                    );
            }
            else
            {                       // パイプの場合
                heightPanel = new BranchPointCreateHeightPanel
                    (
                    0,
                    this.FloorHeightSetting,
                    this.Settings,
                    ValleLia.Application.PlanMode
                    );
            }
            // A height or gradient edit reruns the preview like any other panel change.
            heightPanel.Height_Changed += new EventHandler(SettingChanged);

            this.AddPanel(sizePanel, 20);
            this.AddPanel(heightPanel, 10);

            if (ductMode)			// ダクトの場合
            {
                // Explicit call with a null sender applies the restored subset now that
                // heightPanel exists: it fills the size lists, sets PipeKind and panel.Mode,
                // reruns the preview and saves the subset ID.
                SubSet_SelectedIndex(null, null);
            }

            // タッカー
            this.selectPoint = new SelectPoint();

            // The tracker button is registered once here; SetTrackerButton only changes its
            // visibility, angle and position.
            trackerButton = new TrackerButton();
            trackerButton.Clicked += new TrackerEventHandler(this.ExpandRouteEvent);
            trackerButton.ToolTipText = "取り出し方向を変更します";
            // SetButton gives the tracker a 32 by 32 button; its angle and location are set later
            // in SetTrackerButton.
            trackerButton.SetButton(32, 32, false);
            trackerButton.Alignment = TrackerAlignment.LeftTop;

            string imageKey = "Direction1";
            trackerButton.Image = ValleLia.Application.LargeImages[imageKey];
            this.AddTracker(trackerButton);

            // In pipe mode without a preselected pipe the size fields stay disabled until
            // OnSelectChangedEntity has loaded the sizes of the picked pipe.
            if (!ductMode && !this.ObjectStart)
                sizePanel.SizeEnabled = false;

            GC.KeepAlive(this);

            return true;
        }
        /// <summary>
        /// 開始時の処理
        /// </summary>
        public override void OnStart()
        {
            if (ValleLia.Application.get_Debug("ラバー色表示"))
                this.RubberColorInRubberEntities = true;

            // NgOverLap is saved before being forced to false for the whole command; OnEnd writes
            // the saved value back, so the two steps must stay paired.
            string key = "StaticSettings.Facility.NgOverLap";
            this.bSetBack = this.DrawingSettings.GetBoolean(key, true);
            DrawingSettings.set_Boolean(key, false);

            this.OperationMessage = "枝を追加する配管､ダクトを選択します";

            // With a preselected pipe the pipe step is passed at once by running the same handler
            // that a pick on the drawing would trigger.
            this.SelectItem = this.selectPipe;
            if (this.selectPipe.Count > 0)
                OnSelectChangedEntity();
        }

        /// <summary>
        /// 終了時の処理
        /// </summary>
        public override void OnEnd()
        {
            string key = "StaticSettings.Facility.NgOverLap";

            DrawingSettings.set_Boolean(key, this.bSetBack);

            // Preview entities are dropped and pending entity updates cancelled, so an unfinished
            // branch leaves no change behind.
            this.ClearDummySelectEntity();

            this.CancelUpdateEntities();

            // A preselection handed in by the caller is left intact; a pipe picked during the
            // command is cleared.
            if (!this.ObjectStart)
                this.selectPipe.Clear();

            this.selectPoint.Clear();

            // With the point selection now empty, SetTrackerButton hides the direction button.
            this.SetTrackerButton();
        }

        /// <summary>
        /// モードが変更された場合の処理
        /// </summary>
        public override void OnModeChanged()
        {
            // Clears the point and, unless the run began from a preselection, the pipe as well;
            // SelectItem itself is not changed here.
            if (!this.ObjectStart)
                this.selectPipe.Clear();

            this.selectPoint.Clear();

            GC.KeepAlive(this);
        }

        /// <summary>
        /// 図面上でクリックされた場合の処理
        /// </summary>
        public override void OnEnter()
        {
            // Messages raised while building the branch are collected in the stock and shown
            // together by the Flush near the end of this method.
            ValleLia.Application.Message.Stock.Clear();

            // The preview built by OnSelectChangedPoint or SettingChanged is discarded before the
            // branch is rebuilt for real, so no preview change reaches the drawing.
            this.ClearDummySelectEntity();

            this.CancelUpdateEntities();

            // Enter with nothing picked ends the command; Enter after a pipe but before a point
            // matches neither branch and does nothing.
            if (!this.ObjectStart && this.selectPipe.Count == 0)
            {
                this.CommandEnd();
            }
            else if (this.selectPipe.Count > 0 && this.selectPoint.Count > 0)
            {
                // 系統部材がない場合は枝を作成しない
                if (!ductMode || !EmptyPartsSubSetStockErrorMsgOut(sizePanel.PartsSubSetID))
                {
                    // The same CreateBranch that draws the preview runs for every picked point;
                    // only this path is followed by FlushUpdateEntities.
                    if (this.selectPipe != null && selectPoint != null)
                    {
                        for (int i = 0; i < selectPoint.Count; ++i)
                        {
                            CreateBranch(selectPoint[i]);
                        }
                    }
                    // Volume data is recomputed for the branched route node, passing 0 as the kind
                    // for pipes and 1 for ducts.
                    FacilityEntity ent = FindEntity(routeID) as FacilityEntity;
                    if (ent != null)
                    {
                        DbEntities ents = new DbEntities();
                        ents.Add(ent);
                        if (!ductMode)
                            this.Calc_UpdateVolumeData(0, ents);
                        else
                            this.Calc_UpdateVolumeData(1, ents);
                    }

                    // Stores the height used for this branch in the height panel's history list.
                    heightPanel.AddHistory(heightPanel.Height);

                    // Commits the changes made by CreateBranch; the lifting-height or
                    // static-pressure recalculation comes after it so that it sees the new branch.
                    this.FlushUpdateEntities();

                    if (!ductMode)
                        this.Calc_UpdateLiftingHeight();

                    else
                        this.Calc_UpdateStaticPressure();
                }

                // Whether or not a branch was built, the command returns to the pipe step with
                // empty selections, ready for the next branch.
                this.routeID = 0;

                this.selectPipe.Clear();
                this.selectPoint.Clear();
                if (!ductMode)
                    this.sizePanel.SizeEnabled = false;

                this.SetTrackerButton();

                this.OperationMessage = "枝を追加する配管､ダクトを選択します";
                this.SelectItem = this.selectPipe;

                ValleLia.Application.Message.Stock.Flush();

                // A run started from a preselected pipe creates one branch and then ends.
                if (this.ObjectStart)
                    this.CommandEnd();

            }
        }

        /// <summary>
        /// コンテキストメニュー表示のため処理
        /// </summary>
        /// <param name="status"></param>
        public override void OnEnterStatus(CommandStatus status)
        {
            // Enter is offered once the pipe step is passed or a point exists; at the pipe step
            // with no point it is disabled.
            status.Enabled = (this.SelectItem != this.selectPipe || this.selectPoint.Count > 0) ? true : false;

            GC.KeepAlive(this);
        }
        /// <summary>
        /// 図面上で選択された子枝を作らない場合の処理
        /// </summary>
        public override void OnBack()
        {
            this.ClearDummySelectEntity();
            this.CancelUpdateEntities();

            // At the point step of a run that did not start from a preselection, Back returns to
            // the pipe step instead of undoing anything.
            if (!this.ObjectStart && this.SelectItem == this.selectPoint)
            {
                this.selectPipe.Clear();
                if (!ductMode)
                    this.sizePanel.SizeEnabled = false;

                this.SelectItem = this.selectPipe;

                this.SetTrackerButton();

                this.OperationMessage = "枝を追加する配管､ダクトを選択します";
            }
            else
            {
                // Otherwise Back undoes the last committed branch while any exist (FlushCount
                // above zero) and ends the command only when nothing is left to undo.
                if (this.FlushCount > 0)
                {
                    this.Undo();
                }
                else
                {
                    this.ReSelectOnEnd = true;
                    this.CommandEnd();
                }
            }
        }

        /// <summary>
        /// 図面上で選択された子枝を作らない場合の処理
        /// </summary>
        /// <param name="status"></param>
        public override void OnBackStatus(CommandStatus status)
        {
            // Back is always offered, since OnBack can always step back, undo or end the command.
            status.Enabled = true;

            GC.KeepAlive(this);
        }

        public override void OnShownContextForm(ContextForm contextForm)
        {
        }
        /// <summary>
        /// コンテキストメニュー
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public void ClickContextMenuItem(object sender, EventArgs e)
        {
            // A context-menu pick commits exactly like Enter.
            this.OnEnter();
        }

        /// <summary>
        /// 図面上で配管(ダクト)エンティティが指定されたときの処理 ルート表示されたエンティティを除く
        /// </summary>
        /// <param name="entity"></param>
        /// <returns></returns>
        public override bool OnSelectingEntity(ValleLia.Databases.DbEntity entity)
        {
            // Filters candidates only during the pipe step; at the point step every entity is
            // refused.
            if (this.SelectItem == this.selectPipe)
            {
                FacilityEntity pipe = entity as FacilityEntity;

                if (pipe != null && !pipe.IsUnitChart())
                {
                    // Only one pipe may be picked; once one is held, every further candidate is
                    // refused.
                    if (this.selectPipe.Count > 0)
                        return false;

                    ExpandRouteInfo expandRouteInfo = pipe.GetExpandRouteInfo();

                    if (expandRouteInfo == null)
                        return false;

                    if (expandRouteInfo.UpperVector.IsParallel(Point.ZVector))
                        return false;				// 立ち上がりルートは作成できない

                    if (ductMode)                       // ダクトの場合
                    {
                        if (!(pipe.IsDuct()))
                            return false;
                    }
                    else
                    {                                   // パイプの場合
                        if (!(pipe.IsPipe()))
                            return false;
                    }

                    // Entities that are not routes are refused even when all earlier tests pass.
                    if (pipe.IsRoute())
                        return true;

                    return false;
                }
            }

            return false;
        }

        /// <summary>
        /// 図面上で複数の配管(ダクト)エンティティが選択されたときの処理
        /// 枝コマンドのパネル表示
        /// </summary>
        /// 
        public override void OnSelectChangedEntity()
        {
            List<string> sizeList = null;

            if (this.selectPipe.Count > 0)
            {
                // Runs its body once per pipe pick: afterwards SelectItem is the point step, so
                // later calls only clear the preview.
                if (this.SelectItem != this.selectPoint)
                {
                    if (!ductMode)
                        this.sizePanel.SizeEnabled = true;

                    // purposeKind stays null when the pipe has no purpose entity, and
                    // string.Format then inserts an empty name into the prompt.
                    string purposeKind = null;
                    FacilityEntity pipeEntity = this.GetRouteEntity();
                    if (pipeEntity != null)
                    {
                        ContainerNode pipeContainerNode = pipeEntity.GetContainerNode();
                        if (pipeContainerNode != null)
                        {
                            // routeID is taken from the first node on the straight run that is a
                            // route and has a nonzero ID; CreateBranch and OnEnter work on that
                            // node instead of the picked entity itself.
                            List<ContainerNode> containerNodeList = pipeContainerNode.GetStraight();
                            if (containerNodeList != null && containerNodeList.Count > 0)
                            {
                                foreach (ContainerNode node in containerNodeList)
                                {
                                    if (node.Movement.IsRoute() && node.ID != 0)
                                    {
                                        routeID = node.ID;
                                        break;
                                    }
                                }
                            }

                            Purpose purpose = this.FindEntity(pipeContainerNode.PurposeID)
                                 as Purpose;
                            if (purpose != null)
                            {
                                purposeKind = purpose.Name;
                            }

                            // In pipe mode the size lists come from the subset of the picked pipe;
                            // duct mode gets its lists from SubSet_SelectedIndex instead.
                            if (!ductMode)
                            {
                                PartsSubSet subset = this.FindEntity(pipeContainerNode.PartsSubSetID)
                                    as PartsSubSet;
                                if (subset != null && subset.Pipes != null && subset.Pipes.Count > 0)
                                {
                                    sizeList = null;
                                    bool bRefCategory = false;
                                    bool bElbCategory = false;

                                    string category = null;
                                    if (subset.Pipes[0].GetSizeCategory(ref category))
                                    {
                                        if (!string.IsNullOrEmpty(category))
                                        {
                                            // Size-table labels decide how many size columns
                                            // apply: an empty fifth label sets bElbCategory and an
                                            // empty second label sets bRefCategory. If the lookup
                                            // throws, both stay false and three columns are
                                            // offered.
                                            try
                                            {
                                                var sizeLists = ValleLia.Application.SizeTable.get_SizeLists(category);
                                                if (sizeLists != null)
                                                {
                                                    bElbCategory = string.IsNullOrEmpty(sizeLists.Label5) ? true : bElbCategory;
                                                    bRefCategory = string.IsNullOrEmpty(sizeLists.Label2) ? true : bRefCategory;
                                                }
                                            }
                                            catch (Exception)
                                            {
                                            }

                                            // Pipe-type categories list the subset's own pipe
                                            // sizes; other categories list every value of the size
                                            // table, converted to strings.
                                            if (ValleLia.Entities.FacilityItems.Size.IsPipeType
                                                    (ValleLia.Entities.FacilityItems.Size.GetSizeType(category)))
                                            {
                                                sizeList = subset.Pipes[0].GetSizeAll();
                                            }
                                            else
                                            {
                                                sizeList = new List<string>();
                                                double[] sizeArray = ValleLia.Application.SizeTable.GetSizeArray(category);
                                                for (int i = 0; i < sizeArray.Length; ++i)
                                                    sizeList.Add(sizeArray[i].ToString());
                                            }
                                        }
                                        else
                                        {
                                            // A blank category gives the one-entry list 0 so the
                                            // panel still has a choice; when GetSizeCategory
                                            // fails, sizeList stays null.
                                            sizeList = new List<string>();
                                            sizeList.Add("0");
                                        }
                                    }
                                    // Refrigerant categories also load the refrigerant size list
                                    // from the document's refrigerant setting.
                                    if (ValleLia.Entities.FacilityItems.Size.IsRefrigerantPipeCategory(category))
                                    {
                                        sizePanel.SetRefrigerantPipeSizeList(this.RefrigerantSizeSetting, category);
                                    }

                                    // Three lists when the fifth label exists, two when only the
                                    // second exists, one otherwise; for example, both labels empty
                                    // gives SetSizeList(list, null, null).
                                    if (!bElbCategory)
                                    {
                                        sizePanel.SetSizeList(sizeList, sizeList, sizeList, category);
                                    }
                                    else if (!bRefCategory)
                                    {
                                        sizePanel.SetSizeList(sizeList, sizeList, null, category);
                                    }
                                    else
                                    {
                                        sizePanel.SetSizeList(sizeList, null, null, category);
                                    }

                                    // Each active size column is raised to the first list entry
                                    // when smaller: Size1 10 with a list starting at 15 becomes
                                    // 15. Inactive columns keep their values.
                                    if (sizeList != null && sizeList.Count > 0)
                                    {
                                        double listTopSize = StringConvert.ToDouble(sizeList[0]);
                                        if (sizePanel.Size1 < listTopSize)
                                            sizePanel.Size1 = listTopSize;
                                        if (sizePanel.Size2 < listTopSize && !bRefCategory)
                                            sizePanel.Size2 = listTopSize;
                                        if (sizePanel.Size3 < listTopSize && !bElbCategory)
                                            sizePanel.Size3 = listTopSize;
                                    }
                                }
                            }

                            // When the purpose-based size option is selected, sizes are taken from
                            // the purpose's default plan size from GetPurposePlanSize, which can
                            // be null.
                            if (sizePanel.IsSelectedPurposeSize())
                                sizePanel.AcquireSizeParametersByPlanSize(this.GetPurposePlanSize());
                        }
                    }
                    if (ductMode)
                        this.OperationMessage = "座標を指定します。この位置から枝が作図されます";
                    else
                        this.OperationMessage = string.Format("{0}に追加する枝の先端の位置を指定します", purposeKind);

                    // Switching SelectItem to the point step makes the next drawing pick a point,
                    // which OnSelectChangedPoint handles.
                    this.SelectItem = this.selectPoint;
                }
            }

            this.ClearDummySelectEntity();
            this.CancelUpdateEntities();
        }

        /// <summary>
        /// 図面上で点エンティティが選択されたときの処理
        /// </summary>
        public override void OnSelectChangedPoint()
        {
            // In duct mode no preview is built while no parts subset is chosen;
            // EmptyPartsSubSetStockErrorMsgOut raises the message.
            if (ductMode)
            {
                // 系統部材がない場合はエラーメッセージ表示
                if (EmptyPartsSubSetStockErrorMsgOut(sizePanel.PartsSubSetID))
                    return;
            }

            this.ClearDummySelectEntity();

            this.CancelUpdateEntities();

            // Builds one preview branch per picked point and shows the returned entities, together
            // with their single-line counterparts from GetSingleEntities, as dummy selections.
            if (this.selectPoint.Count > 0)
            {
                DbEntities pipes = new DbEntities();
                for (int i = 0; i < selectPoint.Count; ++i)
                {
                    pipes.Add(CreateBranch(selectPoint[i]));
                }
                this.AddDummySelectEntity(pipes);
                this.AddDummySelectEntity(GetSingleEntities(pipes));
            }

            // The tracker button moves to the new point, and Invalidate redraws the preview.
            this.SetTrackerButton();

            this.Invalidate();
        }

        /// <summary>
        /// マウスコマンドによるサイズ設定
        /// </summary>
        /// <param name="args"></param>
        public override void OnSetHvacSize(string[] args)
        {
            // Size commands sent from the measuring tool apply only while its button is enabled.
            if (!sizePanel.IsDuctulatorButtonEnabled())
                return;                 // ダクチュレーターボタンが使用不可場合何もしない

            // マウスコマンドによるサイズ設定
            if (args.Length > 2)
            {
                // args[1] names the kind and must match the mode, args[2] is Size1 and, for ducts,
                // an optional args[3] is Size2; in duct mode {x, Duct, 400, 250} sets 400 and 250
                // and ticks the size checkbox.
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
                            sizePanel.Size2 = StringConvert.ToDouble(args[3]);
                        sizePanel.SizeCheckBoxChecked = true;
                    }
                }
            }

            GC.KeepAlive(this);
        }
        /// <summary>
        /// 枝追加メニューアイテムの状態設定
        /// </summary>
        /// <param name="args"></param>
        /// <param name="status"></param>
        public override void OnSetHvacSizeStatus(string[] args, CommandStatus status)
        {
            // Always enabled; OnSetHvacSize itself checks the button state and the mode.
            status.Enabled = true;

            GC.KeepAlive(this);
        }

        /// <summary>
        /// コマンドパネルに対する設定が変化した場合の処理
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public void SettingChanged(object sender, EventArgs e)
        {
            // Rebuilds the preview only after a point has been picked; before that, panel changes
            // just stay on the panel. The steps mirror OnSelectChangedPoint without the redraw
            // call.
            if (this.selectPipe != null && this.selectPoint != null && this.selectPoint.Count > 0)
            {
                if (ductMode)
                {
                    // 系統部材がない場合はエラーメッセージ表示
                    if (EmptyPartsSubSetStockErrorMsgOut(sizePanel.PartsSubSetID))
                        return;
                }

                this.ClearDummySelectEntity();

                this.CancelUpdateEntities();

                DbEntities branches = new DbEntities();
                for (int i = 0; i < selectPoint.Count; ++i)
                {
                    branches.Add(CreateBranch(selectPoint[i]));
                }
                this.AddDummySelectEntity(branches);
                this.AddDummySelectEntity(GetSingleEntities(branches));

                this.SetTrackerButton();
            }
        }

        /// <summary>
        /// 指定した配管に枝を作成する
        /// </summary>
        /// <param name="selectedPoint"></param>
        /// <returns></returns>
        private DbEntities CreateBranch(SelectedPoint selectedPoint)
        {
            // Builds the branch for one picked point: main pipe axis, slope and side, a polyline
            // from a route builder, cleanup, a check that the take-off spot can hold a branch,
            // insertion into the container, and the branched run's entities for previewing.
            // Returns null without a container node, with fewer than two points or with an
            // unhandled panel mode.
            PointArray points = null;

            if (selectPipe.Count == 0 || selectPoint == null)
                return null;

            Line pipeLine = new Line();
            Point pipeVectorXY = new Point();
            Point pipeYVectorXY = new Point();

            // The branch is built from routeID's node, not from the picked entity; when that
            // entity is missing the method returns null.
            FacilityEntity pipeEntity = this.FindEntity(routeID) as FacilityEntity;
            if (pipeEntity != null)
            {
                ContainerNode containerNode = pipeEntity.GetContainerNode();
                if (containerNode != null)
                {
                    // pipeLine is the lower vector line of the route node; every projection and
                    // the take-off point use it.
                    pipeLine = containerNode.Movement.GetLowerVectorLine();

                    double slope;
                    // Auto slope copies the main pipe's own gradient, rise over horizontal run:
                    // S.Z 3000 and E.Z 2950 over 5000 give -0.01. Otherwise the panel's slope is
                    // used.
                    if (panel.AutoSlope)
                    {
                        Point slopeVector = pipeLine.E - pipeLine.S;
                        slope = slopeVector.Z / pipeLine.LengthXY();
                    }
                    else
                    {
                        slope = panel.Slope;
                    }

                    // pipeVectorXY is the main pipe's direction flattened to the XY plane and
                    // normalized; pipeYVectorXY is taken from it and turned 90 degrees about Z to
                    // give the horizontal direction across the pipe.
                    pipeVectorXY = pipeLine.Vector;
                    pipeVectorXY.Z = 0;
                    pipeVectorXY = pipeVectorXY.UnitVector();
                    pipeYVectorXY = pipeVectorXY;
                    pipeYVectorXY.RotateZ(90);

                    double pipeSize1 = pipeEntity.Size.Value1;

                    if (heightPanel != null)
                    {
                        // In plan mode, or when a height is given, the picked point's own Z is
                        // overwritten, so the route builders already see the final end height.
                        if (heightPanel.UseHeight || ValleLia.Application.PlanMode)
                        {
                            if (ValleLia.Application.PlanMode)
                            {
                                // Plan mode puts the end at the pipe's base Z plus UpDownFlag
                                // times Pitch: base 2700, flag -1 and pitch 100 give 2600.
                                double pitch = this.heightPanel.Pitch;
                                //＋底上げ移動
                                pitch = heightPanel.UpDownFlag * pitch;
                                selectedPoint.Point.Z = pipeEntity.BasePoint.Z + pitch;

                            }
                            else
                            {
                                // The height names the branch centre, top or bottom edge, and half
                                // of Size2 moves it to the centre: Height 2800, Size2 300,
                                // AlignmentV 1 give 2650. Z is assigned before the offset, so
                                // repeated previews do not add it twice.
                                selectedPoint.Point.Z = heightPanel.Height;

                                if (heightPanel.AlignmentV == 1)         //  0:中心、1：上、 2：下
                                {
                                    double height2 = sizePanel.Size2 * 0.5;
                                    selectedPoint.Point.Z -= height2;
                                }
                                else if (heightPanel.AlignmentV == 2)
                                {
                                    double height2 = sizePanel.Size2 * 0.5;
                                    selectedPoint.Point.Z += height2;
                                }
                            }
                        }
                    }

                    points = null;

                    // If the click lies on the negative side of pipeYVectorXY, that vector is
                    // reversed so the branch leaves towards the clicked side; only the horizontal
                    // part of the offset is tested.
                    Point crossPoint = pipeLine.Project(selectedPoint.Point);
                    Point vect = selectedPoint.Point - crossPoint;
                    vect.Z = 0;
                    if (pipeYVectorXY.ComponentsOfVector(vect) < 0)     // ｙベクトルにクリックされた方向に移動
                        pipeYVectorXY.op_MultiplicationAssignment(-1);

                    double length;
                    length = panel.Length;

                    // In plan mode the panel length is divided by the viewport scale: 10 with
                    // scale 0.01 gives 1000.
                    if (ValleLia.Application.PlanMode)
                        length /= selectedPoint.Viewport.TransformScale;

                    PointArray flexPoints = null;
                    double spiralLength = 0.0;

                    // Pipe mode uses GetRoute; spiral, pipe-duct and both rectangular duct modes
                    // use GetRouteSpiral; Flex uses GetRouteFlex, which also returns the flexible
                    // part in flexPoints and the rigid length in spiralLength. Any other mode
                    // leaves points null and the method returns null.
                    switch (panel.Mode)
                    {
                        case BranchCreatePanel.PanelMode.Pipe:
                            points = GetRoute(pipeLine, pipeVectorXY, pipeYVectorXY,
                                length, slope, selectedPoint.Point);
                            break;
                        case BranchCreatePanel.PanelMode.Spiral:
                        case BranchCreatePanel.PanelMode.PipeDuct:
                        case BranchCreatePanel.PanelMode.RectDuct:
                        case BranchCreatePanel.PanelMode.RectCardboardDuct:
                            points = GetRouteSpiral(pipeLine, pipeVectorXY, pipeYVectorXY,
                                length, slope, selectedPoint.Point, pipeSize1);
                            break;

                        case BranchCreatePanel.PanelMode.Flex:
                            points = GetRouteFlex(pipeLine, pipeVectorXY, pipeYVectorXY,
                                length, slope, selectedPoint.Point, pipeSize1, ref spiralLength, ref flexPoints);
                            break;
                    }

                    int i, j;
                    if (points != null && points.Count >= 2)
                    {
                        // With no fixed height and outside plan mode the route keeps the main
                        // pipe's height: in pipe mode with a slope, vertical segments are
                        // collapsed; otherwise every point is put at the first point's Z.
                        if (heightPanel != null && !heightPanel.UseHeight && !ValleLia.Application.PlanMode)
                        {
                            if (panel.Mode == BranchCreatePanel.PanelMode.Pipe
                            && slope != 0)
                            {
                                for (i = 1; i < points.Count; ++i)
                                {
                                    Point vector = points[i - 1] - points[i];
                                    Point y = Point.ZVector;
                                    Point pt;
                                    // A vertical segment is removed by shifting its end and every
                                    // later point by its reverse: (0,0,100) then (0,0,300) give
                                    // vector (0,0,-200), so the second point lands on the first
                                    // and the rest drop 200; the cleanup below removes the
                                    // duplicate.
                                    if (vector.IsParallel(y))
                                    {
                                        j = i;
                                        for (; j < points.Count; ++j)
                                        {
                                            pt = points[j];
                                            pt += vector;
                                            points[j] = pt;
                                        }
                                    }
                                }
                            }
                            else
                            {
                                for (int k = 1; k < points.Count; ++k)
                                {
                                    Point pt = points[k];
                                    Point z = points[0];
                                    pt.Z = z.Z;
                                    points[k] = pt;
                                }
                            }
                        }

                        // 重複した点と同一直線上の中間点を削除する

                        int index1 = 0, index2;
                        // Walks pairs index1 and index2 = index1 + 1: a point near its predecessor
                        // is removed and the indices step back; otherwise a middle point in line
                        // with its neighbours is removed. For (0,0,0), (100,0,0), (200,0,0) the
                        // middle point goes, leaving two points. The loop stops when index1
                        // reaches the last point.
                        if (points.Count - 1 > 0)
                        {
                            index2 = 1;
                            while (index1 >= 0)
                            {
                                Point pt2 = points[index2], pt1 = points[index1];
                                if (pt1.IsNear(pt2))
                                {
                                    points.RemoveAt(index2);
                                    --index1;
                                    --index2;
                                }
                                else
                                {
                                    if (index1 > 0)
                                    {
                                        Point lineVector = points[index1] - points[index2]; //削除判定用のライン
                                        Point vector = points[index1];

                                        int index = index1 - 1;
                                        Point pt = points[index] - vector;
                                        if (pt.IsParallel(lineVector))
                                        {
                                            points.RemoveAt(index1);
                                            index1 = index;
                                            --index2;
                                        }
                                    }
                                }
                                ++index1;
                                ++index2;

                                if (index1 >= points.Count - 1)
                                    break;
                            }
                        }
                        if (points.Count < 2)        // 点が２点未満の場合は出力なし
                        {
                            GC.KeepAlive(this);
                            return null;
                        }

                        // The parent is the first route node with a nonzero ID on the straight run
                        // whose line holds the branch's first point, judged by a projection
                        // parameter from 0 to 1; a zero-length node counts only when the first
                        // point is near it.
                        List<ContainerNode> contList = containerNode.GetStraight();

                        FacilityEntity node = null;

                        //親が取り出しかを判定

                        foreach (ContainerNode cont in contList)
                        {
                            if (cont.ID == 0 || cont.Movement.IsRoute() == false)
                                continue;

                            var cl = cont.Movement.GetLine();

                            if (cl.S.IsNear(cl.E))
                            {
                                if (cl.S.IsNear(points[0]) == false)
                                    continue;
                            }
                            double pl = cl.GetProjectInterpolater(points[0]);
                            if (pl < 0 || pl > 1)
                                continue;

                            node = FindEntity(cont.ID) as FacilityEntity;

                            // A module node cannot take the branch, so node is cleared and no
                            // container is created.
                            if (node != null && node.IsModule)
                            {
                                node = null;
                                break;
                            }


                            // When the first point falls on a node end, the neighbour there (the
                            // parent at the start, branch 0 at the end) is checked: if its main
                            // node already has a route in the direction of the first branch
                            // segment, no branch is made at that spot.
                            Point c = cl.Lerp(pl);
                            ContainerNode contparent = null;
                            if (cl.S.IsNear(c))             // 始点
                                contparent = cont.Parent;
                            else if (cl.E.IsNear(c))
                                contparent = cont.get_Branch(0);

                            if (contparent != null)
                            {
                                Point vec = points[1] - points[0];
                                Point rectangle = vec.UnitVector();
                                ContainerNode branch = contparent.GetMainNode();
                                //点配置可能範囲外
                                if (branch.GetSameDirectionRouteNode(rectangle) != null)
                                    node = null;

                            }

                            break;
                        }

                        // A flex route with a nonzero rigid length goes through
                        // CreateContainerSpiralFlex, every other route through CreateContainer.
                        if (node != null)
                        {
                            if (spiralLength != 0.0 && flexPoints != null && flexPoints.Count != 0)
                                CreateContainerSpiralFlex(node, points, flexPoints, selectedPoint.Point, spiralLength, pipeYVectorXY);
                            else
                                CreateContainer(node, points, selectedPoint.Point);
                        }

                        // The returned set holds every node parallel to the branched route node,
                        // deduplicated by ID, which the callers show as the preview; it is built
                        // even when node is null and no branch was added.
                        DbEntities branchEntity = new DbEntities();
                        FacilityEntity testPipe = FindEntity(routeID) as FacilityEntity;
                        if (testPipe != null)
                        {
                            ContainerNode testCont = testPipe.GetContainerNode();
                            if (testCont != null)
                            {
                                List<ContainerNode> testcontList = testCont.GetParallel();
                                foreach (ContainerNode testcont in testcontList)
                                {
                                    if (!branchEntity.Contains(testcont.ID))
                                    {
                                        DbEntity testEntity = FindEntity(testcont.ID);
                                        branchEntity.Add(testEntity);
                                    }
                                }
                            }
                        }
                        GC.KeepAlive(this);
                        return branchEntity;
                    }
                    GC.KeepAlive(this);
                    return null;
                }
                GC.KeepAlive(this);
                return null;
            }
            return null;
        }

        /// <summary>
        /// ルートを作成する点のリストを作成
        /// </summary>
        /// <param name="pipeLine"></param>
        /// <param name="pipeVectorXY"></param>
        /// <param name="pipeYVectorXY"></param>
        /// <param name="length"></param>
        /// <param name="slope"></param>
        /// <param name="selPoint"></param>
        /// <returns></returns>
        private PointArray GetRoute(Line pipeLine, Point pipeVectorXY, Point pipeYVectorXY,
            double length, double slope, Point selPoint)
        {
            // Builds the pipe-mode polyline: a start on the main pipe, optional vertical points
            // chosen by VerticalPoint, a corner chosen by RouteNo, and the picked point last.
            // Height along the way grows by horizontal distance times slope.
            double routeZ;
            PointArray points = new PointArray();
            if (this.selectPoint == null)
                return null;

            Point startPoint, intPt1, intPt2;

            // The start is the point on the pipe nearest in XY to the click moved back by length
            // along the pipe: a pipe along +X, a click at (5000, 800) and length 500 give a start
            // at X 4500 on the pipe.
            Point wt = pipeVectorXY * length;
            Point wt1 = selPoint - wt;
            startPoint = pipeLine.Lerp(pipeLine.GetProjectInterpolaterXY(wt1));

            intPt1 = new Point();
            // RouteNo 2 and 4 put the corner at the click moved back by length, so the route runs
            // across the pipe and then along it: (4500, 800) in the example above. RouteNo 1 has
            // no corner.
            if (panel.RouteNo == 2 || panel.RouteNo == 4)
            {
                Point wt2 = pipeVectorXY * length;               // L
                intPt1 = selPoint - wt2;                       // selPoint移動して入る点
            }
            else if (panel.RouteNo == 3)
            {
                // RouteNo 3 heads out from the start at 45 degrees to the pipe, turned by -90 if
                // it pointed away from the clicked side; the corner is where that line meets the
                // line through the click across the pipe, at the start's Z.
                Point vectorXY = pipeLine.Vector;                    // L

                Matrix pipeRotMatrix = Matrix.RotationV(Point.ZVector, 45d);
                vectorXY.op_MultiplicationAssignment(pipeRotMatrix);
                Point i = pipeYVectorXY * length;   // L 
                if (vectorXY.ComponentsOfVector(i) < 0d)
                {
                    Matrix matrix = Matrix.RotationV(Point.ZVector, -90d);
                    vectorXY.op_MultiplicationAssignment(matrix);
                }
                Point wt3 = startPoint + vectorXY;							// L			
                Line vectorLine = new Line(startPoint, wt3);
                Point wt4 = selPoint + pipeYVectorXY;
                vectorLine.GetCrossPointXY(selPoint, wt4, ref intPt1);						// selPoint移動して入る点	
                intPt1.Z = startPoint.Z;
            }

            // routeZ tracks the height of the last added point; each later step adds its
            // horizontal distance times slope to it.
            routeZ = startPoint.Z;

            intPt2 = new Point();
            points.Add(startPoint);
            // A riser at the start: routeZ is chosen so the slope reaches the click's Z at the
            // end. Click Z 2500, horizontal run 800 + 500 and slope 0.01 give 2487, added as a
            // second start point unless already equal.
            if (this.panel.VerticalPoint == 1)
            {                // ながれ点位置 0:指定なし、1:始点、2:終点、3：クリック点

                if (panel.RouteNo == 1)
                {
                    routeZ = selPoint.Z -
                        startPoint.DistanceXY(selPoint) * slope;
                }
                else
                {
                    routeZ = selPoint.Z -
                        (startPoint.DistanceXY(intPt1) + intPt1.DistanceXY(selPoint)) * slope;
                }
                startPoint.Z = routeZ;
                if (!Calc.IsNearValue(points[points.Count - 1].Z, routeZ))
                    points.Add(startPoint);
            }
            // The corner's Z continues the slope from the last point. With VerticalPoint 2 the
            // riser sits at the corner: a second corner point gets the Z that reaches the click's
            // Z by slope.
            if (panel.RouteNo != 1 && !Calc.IsNearZero(length))
            {
                Point wt5 = points[points.Count - 1];
                routeZ = intPt1.DistanceXY(wt5) * slope + routeZ;
                intPt1.Z = routeZ;
                points.Add(intPt1);

                if (panel.VerticalPoint == 2)
                {			// ながれ点位置 0:指定なし、1:始点、2:終点、3：クリック点
                    routeZ = selPoint.Z -
                        intPt1.DistanceXY(selPoint) * slope;
                    intPt1.Z = routeZ;
                    if (!Calc.IsNearValue(points[points.Count - 1].Z, routeZ))
                        points.Add(intPt1);

                    routeZ = intPt1.Z;
                }
            }
            else if (panel.RouteNo == 3 && this.panel.VerticalPoint == 2)
            {
                if (panel.RouteNo == 1)
                {
                    routeZ = selPoint.Z -
                        startPoint.DistanceXY(selPoint) * slope;
                }
                else
                {
                    routeZ = selPoint.Z -
                        (startPoint.DistanceXY(intPt1) + intPt1.DistanceXY(selPoint)) * slope;
                }
                startPoint.Z = routeZ;
                if (!Calc.IsNearValue(points[points.Count - 1].Z, routeZ))
                    points.Add(startPoint);
            }

            // VerticalPoint 3 puts the riser at the click: a point at the click's XY with the
            // sloped Z comes before the click itself, unless the two heights already match.
            if (this.panel.VerticalPoint == 3)
            {			// ながれ点位置 0:指定なし、1:始点、2:終点、3：クリック点
                intPt2 = selPoint;
                if (panel.RouteNo != 1 && !Calc.IsNearZero(length))
                {
                    routeZ = intPt1.DistanceXY(selPoint) * slope + routeZ;
                }
                else
                {
                    routeZ = startPoint.DistanceXY(selPoint) * slope + routeZ;
                }
                intPt2.Z = routeZ;


                if (!Calc.IsNearValue(selPoint.Z, routeZ))
                    points.Add(intPt2);
            }

            // The click is always the last point, so the route ends exactly where the user picked.
            points.Add(selPoint);


            // If the last three points run in the same direction, the middle one adds nothing and
            // is removed; a reversal, reported through opposite, keeps it.
            if (points.Count > 2)
            {
                bool opposite = false;
                Point prevVector = points[points.Count - 3] - points[points.Count - 2];
                Point lastVector = points[points.Count - 2] - points[points.Count - 1];
                if (lastVector.IsParallel(prevVector, ref opposite) && !opposite)
                {
                    points.RemoveAt(points.Count - 2); // 同一方向に並ぶ中間点を削除
                }
            }
            GC.KeepAlive(this);
            return points;
        }
        private PointArray GetRouteFlex(Line pipeLine, Point pipeVectorXY, Point pipeYVectorXY,
            double length, double slope, Point selectedPoint, double width, ref double spiralLength,
            ref PointArray flexPoints)
        {
            // Builds the route for flexible ducts and splits it: points keeps the rigid part
            // ending at the flex start, flexPoints receives the flex start plus the rest.
            // distlength from GetMinLength is the straight run kept before the end.
            var distlength = GetMinLength();
            int flexPointIndex = 0;

            if (selectPoint == null)
            {
                return null;
            }

            PointArray points = new PointArray();

            Point routeStartPoint = selectedPoint;

            Point wt = default(Point) * distlength;
            Point wt1 = selectedPoint + wt;
            Point wt2 = pipeVectorXY * length;
            Point wt3 = wt1 - wt2;
            Point intPoint;
            // intPoint is the take-off on the main pipe, found by projecting in XY onto pipeLine
            // after moving back by length along the pipe.
            intPoint = pipeLine.Lerp(pipeLine.GetProjectInterpolaterXY(wt3));

            // Without a fixed height and outside plan mode the branch end is put at the take-off's
            // Z.
            if (heightPanel != null && !heightPanel.UseHeight && !ValleLia.Application.PlanMode)
            {
                routeStartPoint.Z = intPoint.Z;
            }

            PointArray spiralTempPointList;
            Point spiralStartPoint = new Point();

            // GetSpiralLength sets spiralLength, the flex start in spiralStartPoint and
            // flexPointIndex: 3 for a direct take-off, 1 when a rigid run comes before the flex,
            // -1 when the whole route stays in points.
            spiralLength = GetSpiralLength(false, pipeVectorXY, pipeYVectorXY,
                intPoint, routeStartPoint, width, ref spiralStartPoint, ref flexPointIndex);


            points.Add(intPoint);

            switch (panel.RouteNo)
            {
                case 1: // L
                    {
                        // Direct take-off: the route leaves the pipe side by half the width plus
                        // spiralLength, rises to the end's Z and ends there; otherwise a point
                        // distlength short of the end, across the pipe, is added.
                        if (flexPointIndex == 3)
                        {
                            Point move3 = pipeYVectorXY * (width * 0.5 + spiralLength);
                            Point intPoint1 = intPoint + move3;
                            points.Add(intPoint1);
                            intPoint1.Z = routeStartPoint.Z;
                            points.Add(intPoint1);
                        }
                        else
                        {
                            Point move4 = pipeYVectorXY * (distlength);
                            Point applyPoint = routeStartPoint - move4;
                            points.Add(applyPoint);
                        }
                        break;
                    }

                case 2:		// ヘソ
                case 4:		// 2L
                    {
                        // RouteNo 2 and 4 add two corners across the pipe; in the normal case the
                        // offset left beyond half width and spiralLength is split in half between
                        // the two corners.
                        if (flexPointIndex == 3)
                        {
                            double size1 = width * 0.5;
                            Point wt4 = pipeYVectorXY * (size1 + spiralLength);
                            Point wt5 = intPoint + wt4;
                            points.Add(wt5);

                            Point wt7 = routeStartPoint - intPoint;
                            double l1 = wt7.ComponentsOfVector(pipeYVectorXY) - size1;
                            Point wt8 = pipeYVectorXY * (l1 - spiralLength);
                            Point wt9 = routeStartPoint - wt8;
                            points.Add(wt9);
                        }
                        else
                        {
                            Point wt10 = routeStartPoint - intPoint;
                            double size1 = width * 0.5;
                            double size2 = wt10.ComponentsOfVector(pipeYVectorXY) - size1;
                            Point tempY1 = pipeYVectorXY * (size2 - spiralLength) * 0.5;
                            Point tempY2 = pipeYVectorXY * (size1 + spiralLength);
                            Point wt11 = intPoint + tempY1 + tempY2;
                            points.Add(wt11);

                            Point wt12 = routeStartPoint - tempY1;
                            points.Add(wt12);
                        }

                        break;
                    }
                case 3:		// T
                case 5:		// 2T
                    {
                        // RouteNo 3 and 5 first go straight across from the take-off to the end's
                        // offset, then rise there for a direct take-off or stop distlength short
                        // of the end along the pipe.
                        Point wt13 = routeStartPoint - intPoint;
                        Point moveY = pipeYVectorXY * wt13.ComponentsOfVector(pipeYVectorXY);
                        Point crossPoint = intPoint + moveY;
                        points.Add(crossPoint);

                        if (flexPointIndex == 3)
                        {
                            Point upPoint = intPoint + moveY;
                            upPoint.Z = routeStartPoint.Z;
                            points.Add(upPoint);
                        }
                        else
                        {
                            Point wt14 = pipeVectorXY * length;
                            Point wt15 = wt14.UnitVector() * distlength;
                            Point endPoint = routeStartPoint - wt15;
                            points.Add(endPoint);
                        }
                        break;
                    }
            }

            // The end point is always appended; it moves to flexPoints below when a flex part
            // exists.
            points.Add(routeStartPoint);

            // Every point from flexPointIndex on moves to flexPoints, which starts at
            // spiralStartPoint, and points then ends with spiralStartPoint so both parts meet
            // there. With index 3 and points [a, b, c, end], flexPoints becomes [start, end] and
            // points [a, b, c, start].
            if (flexPointIndex > 0)
            {
                spiralTempPointList = new PointArray();
                flexPoints = spiralTempPointList;
                spiralTempPointList.Add(spiralStartPoint);

                if (points.Count > flexPointIndex)
                {
                    do
                    {
                        PointArray pointArray = flexPoints;
                        Point wt18 = points[flexPointIndex];
                        pointArray.Add(wt18);
                       
                        points.RemoveAt(flexPointIndex);

                    } while (points.Count > flexPointIndex);
                }
                points.Add(spiralStartPoint);

                // Cleans the flex polyline like CreateBranch does: points near their predecessor
                // and middle points in line with their neighbours are removed, while the first and
                // last points are kept.
                int index1 = 1;
                if (1 < flexPoints.Count - 1)
                {
                    int index2 = 0;
                    int index3 = 2;
                    do
                    {
                        Point checkPoint = flexPoints[index1];
                        Point prevPoint = flexPoints[index2];
                        if (prevPoint.IsNear(checkPoint))
                        {
                            flexPoints.RemoveAt(index1);
                            index1--;
                            index3--;
                            index2--;
                        }
                        else if (index3 < flexPoints.Count)
                        {
                            Point nextPoint = flexPoints[index3];
                            Point nextVector = flexPoints[index2] - nextPoint;
                            Point currentPoint = flexPoints[index1];
                            Point currentVector = flexPoints[index2] - currentPoint;
                            if (currentVector.IsParallel(nextVector))
                            {
                                flexPoints.RemoveAt(index1);
                                index1--;
                                index3--;
                                index2--;
                            }
                        }
                        index1++;
                        index3++;
                        index2++;

                    } while (index1 < flexPoints.Count - 1);
                }
            }
            GC.KeepAlive(this);
            return points;
        }

        private PointArray GetRouteSpiral(Line pipeLine, Point pipeVectorXY, Point pipeYVectorXY,
          double length, double slope, Point selPoint, double width)
        {
            // Builds the route for spiral and rigid ducts by RouteNo and VerticalPoint; it starts
            // at the take-off on the pipe and ends at the picked point. RouteNo values not listed
            // here (2 and 4) give just those two points.
            if (selectPoint == null)
                return null;

            PointArray points = new PointArray();

            Point wt = selPoint;
            Point wt1 = default(Point) * 50;
            Point wt2 = selPoint + wt1;
            Point wt3 = pipeVectorXY * length;
            Point wt4 = wt2 - wt3;
            Point intPoint = pipeLine.Lerp(pipeLine.GetProjectInterpolaterXY(wt4));

            points.Add(intPoint);

            switch (panel.RouteNo)
            {
                case 1: // L
                    // RouteNo 1 with the riser at the start: both middle points sit at the offset
                    // halfway between the pipe side and the click, e.g. 550 for offset 1000 and
                    // width 200. With VerticalPoint 2 the riser is at the pipe; otherwise the
                    // route reaches the click's XY at pipe height.
                    if (panel.VerticalPoint == 1)
                    {			// ながれ点位置 0:指定なし、1:始点、2:終点、3：クリック点
                        Point wv = selPoint - intPoint;
                        double i = width * 0.5;
                        Point point1 = pipeYVectorXY * (wv.ComponentsOfVector(pipeYVectorXY) - i) * 0.5;
                        Point y = pipeYVectorXY * i;
                        Point l = intPoint + point1 + y;
                        points.Add(l);
                        Point p = selPoint - point1;
                        points.Add(p);
                    }
                    else if (panel.VerticalPoint == 2)
                    {		// 終点
                        Point point = new Point(intPoint.X, intPoint.Y, wt.Z);
                        points.Add(point);
                    }
                    else
                    {			// クリック点
                        Point r = new Point(wt.X, wt.Y, intPoint.Z);
                        points.Add(r);
                    }
                    break;

                case 3: // T
                case 5: // 2T
                    // RouteNo 3 and 5: with the riser at the start, go across at pipe height and
                    // then rise; at the end, rise at the pipe and then go across; otherwise go
                    // across and along at pipe height and rise at the click.
                    if (panel.VerticalPoint == 1)
                    {	// ながれ点位置 0:指定なし、1:始点、2:終点、3：クリック点
                        Point wt5 = selPoint - intPoint;
                        Point y = pipeYVectorXY * wt5.ComponentsOfVector(pipeYVectorXY);
                        Point xy = intPoint + y;
                        points.Add(xy);
                        Point wt7 = points[points.Count - 1];
                        wt7.Z = wt.Z;
                        points.Add(wt7);
                    }
                    else if (panel.VerticalPoint == 2)
                    {		// 終点
                        Point point = new Point(intPoint.X, intPoint.Y, wt.Z);
                        points.Add(point);
                        Point wt10 = points[points.Count - 1];
                        Point vector = selPoint - intPoint;
                        Point l = pipeYVectorXY * vector.ComponentsOfVector(pipeYVectorXY);
                        Point xy1 = wt10 + l;
                        points.Add(xy1);
                    }
                    else
                    {	// クリック点
                        Point wt13 = selPoint - intPoint;
                        Point pipeYVectorXY1 = pipeYVectorXY * wt13.ComponentsOfVector(pipeYVectorXY);
                        Point xy3 = intPoint + pipeYVectorXY1;
                        points.Add(xy3);
                        Point vectXY = new Point(wt.X, wt.Y, intPoint.Z);
                        points.Add(vectXY);
                    }
                    break;
            }

            points.Add(selPoint);

            GC.KeepAlive(this);
            return points;
        }

        /// <summary>
        /// パイプモードで指定された点にパイプを作成
        /// </summary>
        /// <param name="pipe"></param>
        /// <param name="points"></param>
        /// <param name="selPoint"></param>
        private DbEntities CreateContainer(FacilityEntity pipe, PointArray points, Point selPoint)
        {
            // Inserts the polyline into the pipe's container as a new branch, with attributes
            // copied from the pipe, attaches route-information text and, for ducts with connect
            // shape 2, switches the junction to a hopper part. Returns entities for the IDs
            // collected in remakeEntityIDList, or null when the pipe, points or container are
            // missing.
            if (pipe != null && points != null && points.Count >= 2)
            {
                ContainerNode pipeNode = pipe.GetContainerNode();
                Container testContainer = FindEntity(pipe.ContainerID) as Container;
                if (testContainer == null)
                {
                    GC.KeepAlive(this);
                    return null;
                }

                // The container's common attribute is the template for the new branch, so it is
                // filled on every call from the pipe being branched.
                if (testContainer.CommonAttribute == null)
                    testContainer.CommonAttribute = new FacilityCommonAttribute();
                
                testContainer.CommonAttribute.PurposeID = pipeNode.PurposeID;

                // Ducts take the subset chosen on the panel; pipes keep their own subset.
                if (this.ductMode)
                    testContainer.CommonAttribute.PartsSubSetID = sizePanel.PartsSubSetID;
                else
                    testContainer.CommonAttribute.PartsSubSetID = pipe.GetPartsSubSet().ID;

                testContainer.CommonAttribute.LayerID = pipe.LayerID;
                testContainer.CommonAttribute.PenColor = pipe.PenColor;
                testContainer.CommonAttribute.PenPattern = pipe.PenPattern;
                testContainer.CommonAttribute.PenWidth = pipe.PenWidth;
                testContainer.CommonAttribute.Paint = pipe.Paint;
                testContainer.CommonAttribute.Single = pipe.Single;
                testContainer.CommonAttribute.BaseFloorName = pipe.BaseFloorName;
                // UnfixedSize marks the branch size as not fixed whenever the purpose-based size
                // option is selected.
                testContainer.CommonAttribute.UnfixedSize = sizePanel.IsSelectedPurposeSize();
                testContainer.CommonAttribute.InsulationThickness = pipe.InsulationThickness;

                testContainer.CommonAttribute.InsulationBasicNotDisp = pipe.InsulationBasicNotDisp;
                testContainer.CommonAttribute.IsAutoInsulation = pipe.IsAutoInsulation;
                // Insulation display viewports are copied only when the pipe has at least one;
                // otherwise null is stored.
                testContainer.CommonAttribute.InsulationDisplayViewIDs = pipe.InsulationDispViewportIDCount() >= 1 ? pipe.InsulationDispViewportIDs.ToArray() : null;


                testContainer.CommandName = "Cmd.Facility.BranchPointCreate";

                CreateContainerArg arg = GetCreateContainerArg(pipe);

                List<uint> nullList = new List<uint>();
                uint partsEntityID = pipe.ID;
                short addFlags2 = 0;
                ContainerNode singleJunctionContainerNode = null;
                bool pipeRelocated = false;
                List<uint> remakeEntityIDList = new List<uint>();
                // partsEntityID starts as the pipe's ID; the ref values and remakeEntityIDList are
                // handed to the container, and singleJunctionContainerNode is read again below.
                testContainer.CreateContainer(
                    arg,
                    points,
                    ref partsEntityID,
                    ref addFlags2,
                    0,
                    (short)ContainerNode.ManualInsertFlag.None,
                    nullList,
                    ref singleJunctionContainerNode,
                    ref pipeRelocated,
                    remakeEntityIDList);

                // 経路情報文字を付ける位置を求める
                Point basePoint = pipe.Vector;
                Point point = new Point();

                // The label point is the midpoint of the first segment that rises less than its
                // horizontal length and is perpendicular to the main pipe; with no such segment it
                // stays at the default point.
                for (int i = 0; i < points.Count - 1; ++i)
                {
                    Point basePoint1 = points[i];
                    Point vector1 = points[i + 1] - basePoint1;
                    double n = vector1.Z;
                    if (n < vector1.LengthXY() && basePoint.IsVertical(vector1))
                    {
                        Point basePoint2 = points[i];
                        point = (points[i + 1] + basePoint2) * 0.5;
                        break;
                    }
                }

                uint foundJoinLinkageID = 0;
                // The text is linked to the first route node whose text line passes through the
                // label point in XY; with no match the ID stays 0 and CreateSizeText does nothing.
                foreach (ContainerNode containerNode in testContainer.Nodes.GetAllNodes())
                {
                    if (!containerNode.Movement.IsRoute())
                        continue;

                    Movement movement = containerNode.Movement;

                    Line line = movement.GetLineForTextPoint();
                    Point result = Line.ProjectXY(line.S, line.E, point);

                    point.DistanceXY(result);
                    if (Calc.IsNearZero(point.DistanceXY(result)))
                    {
                        foundJoinLinkageID = containerNode.ID;
                        break;
                    }
                }
                
                RouteInfomationText routeInfomationTextEntity = null;
                Layout layout = this.CurrentLayout;
                Viewport viewport = this.CurrentViewport;
                // Text goes into the layout and viewport of the last picked point when those are
                // set, else into the current ones.
                if (selectPoint.Count > 0)
                {
                    if (selectPoint[selectPoint.Count - 1].Layout != null)
                        layout = selectPoint[selectPoint.Count - 1].Layout;
                    if (selectPoint[selectPoint.Count - 1].Viewport != null)
                        viewport = selectPoint[selectPoint.Count - 1].Viewport;
                }

                this.CreateSizeText(
                    foundJoinLinkageID,
                    layout,
                    viewport,
                    ref routeInfomationTextEntity);
                
                // Connect shape 2 in duct mode needs a wedge junction: if the reported junction is
                // not one, each neighbour's main-road list is searched and its last node taken if
                // that is a wedge.
                if (panel.ConnectShapeType == 2 && this.ductMode && singleJunctionContainerNode != null)
                {
                    if (!singleJunctionContainerNode.IsWedgeNode())
                    {
                        ContainerNode testNode = singleJunctionContainerNode;
                        singleJunctionContainerNode = null;
                        for (int j = 0; j < testNode.NodeCount; ++j)
                        {
                            if (singleJunctionContainerNode != null)
                                break;
                            List<ContainerNode> testcontList = testNode.get_Node(j).GetNodes_MainRoadNodeWithBranchingNodeOfOtherNodeSide(testNode);
                            if (testcontList != null && testcontList.Count > 0 && testcontList[testcontList.Count - 1].IsWedgeNode())
                                singleJunctionContainerNode = testcontList[testcontList.Count - 1];
                        }
                    }
                    if (singleJunctionContainerNode != null)
                    {
                        PartsSubSet subset = this.FindEntity(sizePanel.PartsSubSetID) as PartsSubSet;
                        // The hopper part comes from the first joint of the panel's subset; the
                        // container is backed up, the node's path and shape type are set, the
                        // container is rebuilt, and the node's ID joins the list unless it is 0 or
                        // already there.
                        if (subset != null && subset.Joints != null && subset.Joints.Count > 0)
                        {
                            PartsID ductPartsID = subset.Joints[0].GetDuctBumpHopperFolderPartsID();
                            if (ductPartsID != (PartsID)null)
                            {
                                testContainer.Backup();
                                singleJunctionContainerNode.SetWorkPath(ductPartsID.FolderFullID);
                                singleJunctionContainerNode.SetWorkShapeType("B");
                                singleJunctionContainerNode.SetRemakeFlag_AroundNode(ContainerNode.WorkFlag.ReplaceContainer);
                                testContainer.ReplaceContainer((DbEntities)null, ContainerNode.WorkFlag.ReplaceContainer);

                                if(!remakeEntityIDList.Contains(singleJunctionContainerNode.ID) && singleJunctionContainerNode.ID != 0 )
                                    remakeEntityIDList.Add(singleJunctionContainerNode.ID);
                            }
                        }
                    }
                }
                GC.KeepAlive(this);
                return this.IDToEntities(remakeEntityIDList);
            }
            GC.KeepAlive(this);
            return null;
        }

        /// <summary>
        /// フレキが含まれるダクトコンテナの作成
        /// </summary>
        /// <param name="pipe"></param>
        /// <param name="points"></param>
        /// <param name="selPoint"></param>
        /// <returns></returns>
        private DbEntities CreateContainerSpiralFlex(FacilityEntity pipe, PointArray points, PointArray flexPoints,
            Point selPoint, double spiralLength, Point vect)
        {
            // Builds a flex branch in two passes on the same container: the rigid part in points
            // with the spiral subset, then the flex part in flexPoints with the panel's subset and
            // no saddles. The ref values and remakeEntityIDList are shared, so IDs from both
            // passes are returned.
            if (pipe != null && points != null && points.Count >= 2)
            {
                ContainerNode pipeNode = pipe.GetContainerNode();

                Container testContainer = FindEntity(pipe.ContainerID) as Container;
                if (testContainer != null && pipeNode != null)
                {
                    if (testContainer.CommonAttribute == null)
                        testContainer.CommonAttribute = new FacilityCommonAttribute();
                    testContainer.CommonAttribute.PurposeID = pipeNode.PurposeID;
                    // The first pass uses the spiral subset for the rigid run; the attribute is
                    // refilled below with the panel's subset before the flex pass.
                    testContainer.CommonAttribute.PartsSubSetID = this.GetSpiralPartsSubsetID();
                    testContainer.CommonAttribute.LayerID = pipe.LayerID;
                    testContainer.CommonAttribute.PenColor = pipe.PenColor;
                    testContainer.CommonAttribute.PenPattern = pipe.PenPattern;
                    testContainer.CommonAttribute.PenWidth = pipe.PenWidth;
                    testContainer.CommonAttribute.Paint = pipe.Paint;
                    testContainer.CommonAttribute.Single = pipe.Single;
                    testContainer.CommonAttribute.InsulationThickness = pipe.InsulationThickness;
                    testContainer.CommonAttribute.BaseFloorName = pipe.BaseFloorName;
                    testContainer.CommonAttribute.UnfixedSize = sizePanel.IsSelectedPurposeSize();
                    testContainer.CommandName = "Cmd.Facility.BranchPointCreate";

                    CreateContainerArg arg = GetCreateContainerArg(pipe);

                    List<uint> nullList = new List<uint>();

                    uint partsEntityID = pipe.ID;
                    short addFlags2 = 0;
                    ContainerNode singleJunctionContainerNode = null;
                    bool pipeRelocated = false;
                    List<uint> remakeEntityIDList = new List<uint>();
                    testContainer.CreateContainer(arg, points, ref partsEntityID, ref addFlags2, 0,
                        (short)ContainerNode.ManualInsertFlag.None, nullList, ref singleJunctionContainerNode, ref pipeRelocated,
                        remakeEntityIDList);

                    if (testContainer.CommonAttribute == null)
                        testContainer.CommonAttribute = new FacilityCommonAttribute();

                    testContainer.CommonAttribute.PurposeID = pipeNode.PurposeID;
                    testContainer.CommonAttribute.PartsSubSetID = this.sizePanel.PartsSubSetID;
                    testContainer.CommonAttribute.LayerID = pipe.LayerID;
                    testContainer.CommonAttribute.PenColor = pipe.PenColor;
                    testContainer.CommonAttribute.PenPattern = pipe.PenPattern;
                    testContainer.CommonAttribute.PenWidth = pipe.PenWidth;
                    testContainer.CommonAttribute.Paint = pipe.Paint;
                    testContainer.CommonAttribute.Single = pipe.Single;
                    testContainer.CommonAttribute.InsulationThickness = pipe.InsulationThickness;
                    testContainer.CommonAttribute.BaseFloorName = pipe.BaseFloorName;
                    testContainer.CommonAttribute.UnfixedSize = sizePanel.IsSelectedPurposeSize();

                    testContainer.CommandName = "Cmd.Facility.BranchPointCreate";

                    // Saddles are turned off for the flex pass.
                    arg.UseSaddle = false;
                    arg.TopUseSaddle = false;

                    // For RouteNo 1, when the first segment does not run across the pipe, a point
                    // one minimum length across is inserted after the first point; this happens
                    // after the rigid pass, so it shapes the label search that follows.
                    if (panel.RouteNo == 1 && arg.Size != null)
                    {
                        Point ptt = points[0] - points[1];
                        if (!vect.IsParallel(ptt))
                        {
                            Point routeLine = vect * GetMinimumLength();
                            Point localPoint1 = points[0] + routeLine;
                            points.Insert(1, localPoint1);
                        }
                    }
                    testContainer.CreateContainer(arg, flexPoints, ref partsEntityID, ref addFlags2, 0, (short)ContainerNode.ManualInsertFlag.None,
                        nullList, ref singleJunctionContainerNode, ref pipeRelocated, remakeEntityIDList);

                    // 経路情報文字を付ける位置を求める
                    Point basePoint = pipe.Vector;
                    Point result = new Point();
                    for (int i = 0; i < points.Count - 1; ++i)
                    {
                        Point currentPoint = points[i];
                        Point nextPoint = points[i + 1] - currentPoint;
                        double pz = nextPoint.Z;
                        if (pz < nextPoint.LengthXY() && basePoint.IsVertical(nextPoint))
                        {
                            Point testPoint = points[i];
                            result = (points[i + 1] + testPoint) * 0.5;
                            break;
                        }
                    }
                    uint foundJoinLinkageID = 0;
                    foreach (ContainerNode containerNode in testContainer.Nodes.GetAllNodes())
                    {
                        if (!containerNode.Movement.IsRoute())
                            continue;

                        Movement movement = containerNode.Movement;

                        Line line = movement.GetLineForTextPoint();
                        Point pt1 = Line.ProjectXY(line.S, line.E, result);

                        result.DistanceXY(pt1);
                        if (Calc.IsNearZero(result.DistanceXY(pt1)))
                        {
                            foundJoinLinkageID = containerNode.ID;
                            break;
                        }
                    }

                    RouteInfomationText routeInfomationTextEntity = null;
                    Layout layout = this.CurrentLayout;
                    Viewport viewport = this.CurrentViewport;
                    if (selectPoint.Count > 0)
                    {
                        if (selectPoint[selectPoint.Count - 1].Layout != null)
                            layout = selectPoint[selectPoint.Count - 1].Layout;
                        if (selectPoint[selectPoint.Count - 1].Viewport != null)
                            viewport = selectPoint[selectPoint.Count - 1].Viewport;
                    }

                    CreateSizeText(
                        foundJoinLinkageID,
                        layout,
                        viewport,
                        ref routeInfomationTextEntity);


                    if (routeInfomationTextEntity != null)
                        routeInfomationTextEntity.LayerID = pipe.LayerID;

                    GC.KeepAlive(this);
                    return this.IDToEntities(remakeEntityIDList);
                }
                GC.KeepAlive(this);
                return null;
            }
            GC.KeepAlive(this);
            return null;
        }

        /// <summary>
        /// ＩＤの一覧からエンティティリストを作成する。
        /// </summary>
        /// <param name="remakeEntList"></param>
        /// <returns></returns>
        private ValleLia.Databases.DbEntities IDToEntities(List<uint> remakeEntList)
        {
            DbEntity entity;
            DbEntities entities = new DbEntities();

            // IDs with no entity are skipped; null or empty input gives an empty collection.
            if (remakeEntList != null && remakeEntList.Count > 0)
            {
                foreach (uint id in remakeEntList)
                {
                    entity = this.FindEntity(id);
                    if (entity != null)
                        entities.Add(entity);
                }
            }

            GC.KeepAlive(this);
            return entities;
        }

        /// <summary>
        /// 枝を作成する引数を取得する
        /// </summary>
        /// <param name="pipe"></param>
        /// <returns></returns>
        private CreateContainerArg GetCreateContainerArg(FacilityEntity pipe)
        {
            // Builds the size and connection options for a new branch: the category from the
            // subset's first pipe, the values from Size1 to Size3 matched to catalogue sizes by
            // the subset, and saddle use decided by mode and parent shape.
            Size size = new Size();
            string category = null;

            PartsSubSet partsSubSet;

            // Ducts use the panel's subset and pipes the subset of the pipe's own container node;
            // with no subset found, the size gets neither category nor values.
            if (ductMode)			// ダクトの場合
                partsSubSet = this.FindEntity(sizePanel.PartsSubSetID) as PartsSubSet;
            else                    // 配管の場合
                partsSubSet = this.FindEntity(pipe.GetContainerNode().PartsSubSetID)
                    as PartsSubSet;

            if (partsSubSet != null)
            {
                if (partsSubSet.Pipes != null && partsSubSet.Pipes.Count > 0)
                {
                    category = null;
                    partsSubSet.Pipes[0].GetSizeCategory(ref category);
                    size.Category = category;
                }
                double[] values = new double[3];
                values[0] = sizePanel.Size1;
                values[1] = sizePanel.Size2;
                values[2] = sizePanel.Size3;
                size.Set(values);

                // Pipe and refrigerant types are matched to the subset's pipe sizes, and
                // rectangular ducts get their outer size updated before the size is passed to the
                // panel's ErrorSizeToListTopSize.
                if (size.IsPipeType())
                {
                    partsSubSet.FindPipeSize(size);
                }

                if (size.IsRefrigerantPipeType())
                {
                    partsSubSet.FindPipeSize(size);
                }

                if (size.IsRectDuctType())
                {
                    partsSubSet.UpdateRectDuctOutsize(size);
                }

                sizePanel.ErrorSizeToListTopSize(size);
            }

            CreateContainerArg arg = new CreateContainerArg();
            arg.Size = size;
            // Saddles start on in duct mode and are turned off when the branched route is not a
            // rectangular duct or connect shape 3 is chosen; the top saddle follows the same
            // choice.
            bool ductSaddle = ductMode;
            arg.UseSaddle = ductSaddle;

            if (ductSaddle & selectPipe.Count > 0)
            {
                FacilityEntity pipeEnt = this.FindEntity(routeID) as FacilityEntity;
                if (pipeEnt != null)
                {
                    if (!pipeEnt.Size.IsRectDuctType())                                      // 親が矩形ダクト以外
                        arg.UseSaddle = false;
                    else if (panel.ConnectShapeType == 3)
                        arg.UseSaddle = false;
                }
            }

            arg.TopUseSaddle = arg.UseSaddle;
            arg.AlignmentV = 0;		// 0:中心、1：上、 2：下
            arg.AlignmentH = 0;		// 0:中心、1：左、 2：右
            arg.ConnectHeight = false;  // 0
            arg.Direction = true;

            GC.KeepAlive(this);
            return arg;
        }

        /// <summary>
        /// ダクト用系統部材パネルを設定
        /// </summary>
        private void SetSubSetPanel()
        {
            // Duct-only setup: attaches the subset handlers, fills the combo box with every subset
            // in the document and selects the remembered one.
            sizePanel.SubSet_SelectedIndex +=
                new EventHandler(this.SubSet_SelectedIndex);
            sizePanel.SubSet_SetupClick +=
                new EventHandler(this.SubSet_SetupClick);

            uint subsetID = 0;
            {
                DbEntities subSets = this.FindEntities(typeof(PartsSubSet));
                if (subSets != null)
                {
                    sizePanel.AddPartsSubSetComboBox(subSets);
                }
            }

            // Plan mode keeps its choice under a separate key with the .Plan suffix;
            // SubSet_SelectedIndex writes back under the same key.
            string planType = "";
            if (ValleLia.Application.PlanMode) planType = ".Plan";

            subsetID = ValleLia.Application.Parameters.GetUInt32(
                "CmdPanel.Facility.BranchCreatePanel.PartsSubSetID" + planType, 0);

            // With nothing stored, the first subset whose first pipe's sheet passes IsDuctNewhope
            // is chosen; if none does, the ID stays 0.
            if (subsetID == 0 && ductMode)			// ダクトモードの場合
            {
                DbEntities subSets = this.FindEntities(typeof(PartsSubSet));
                if (subSets != null)
                {
                    foreach (PartsSubSet subSet in subSets.Values)
                    {
                        if (subSet.Pipes != null && subSet.Pipes.Count > 0
                            && subSet.Pipes[0] != null
                            && PartsID.IsDuctNewhope(subSet.Pipes[0].SheetID))
                        {
                            subsetID = subSet.ID;
                            break;
                        }
                    }
                }
                sizePanel.PartsSubSetID = subsetID;
            }
            else
            {
                sizePanel.PartsSubSetID = subsetID;
            }

            if (ValleLia.Application.PlanMode)
                sizePanel.SetPlanSubset();
            GC.KeepAlive(this);
        }

        /// <summary>
        /// 系統部材が選択された場合の処理
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void SubSet_SelectedIndex(object sender, EventArgs e)
        {
            // Applies the chosen subset: fills the size lists, sets the height panel's pipe kind,
            // the measure-bar path and the panel mode, reruns the preview and remembers the
            // choice.
            PartsSubSet partsSubSet;

            List<string> sizeList = null;
            flexibleMode = false;

            partsSubSet = this.FindEntity(sizePanel.PartsSubSetID) as PartsSubSet;

            if (partsSubSet != null)
            {
                if (partsSubSet.Pipes != null && partsSubSet.Pipes.Count > 0)
                {
                    sizeList = null;
                    bool bRefCategory = false;

                    string category = null;
                    if (partsSubSet.Pipes[0].GetSizeCategory(ref category))
                    {
                        if (!string.IsNullOrEmpty(category))
                        {
                            // Here bRefCategory marks a single-size category (pipe type or
                            // circular duct): one size list and PipeKind 2 in duct mode; otherwise
                            // two lists and PipeKind 1.
                            if (ValleLia.Entities.FacilityItems.Size.IsPipeType(ValleLia.Entities.FacilityItems.Size.GetSizeType(category)))
                            {
                                sizeList = partsSubSet.Pipes[0].GetSizeAll();
                                bRefCategory = true;
                            }
                            else
                            {
                                sizeList = new List<string>();
                                double[] sizeArray = ValleLia.Application.SizeTable.GetSizeArray(category);
                                for (int i = 0; i < sizeArray.Length; ++i)
                                    sizeList.Add(sizeArray[i].ToString());

                                if (ValleLia.Entities.FacilityItems.Size.IsCircleDuctType(ValleLia.Entities.FacilityItems.Size.GetSizeType(category)))
                                    bRefCategory = true;
                            }
                        }
                        else
                        {
                            sizeList = new List<string>();
                            sizeList.Add("0");
                        }
                    }

                    if (sizePanel != null && heightPanel != null)
                    {
                        if (!bRefCategory)
                        {
                            sizePanel.SetSizeList(sizeList, sizeList, null, category);
                            if (ductMode)
                                heightPanel.PipeKind = 1;
                            else
                                heightPanel.PipeKind = 0;
                        }
                        else
                        {
                            sizePanel.SetSizeList(sizeList, null, null, category);
                            if (ductMode)
                                heightPanel.PipeKind = 2;
                            else
                                heightPanel.PipeKind = 0;
                        }

                        // Size1 and, for two-size categories, Size2 are raised to the first list
                        // entry when smaller.
                        if (sizeList != null && sizeList.Count > 0)
                        {
                            double listTopSize = StringConvert.ToDouble(sizeList[0]);
                            if (sizePanel.Size1 < listTopSize)
                                sizePanel.Size1 = listTopSize;
                            if (sizePanel.Size2 < listTopSize && !bRefCategory)
                                sizePanel.Size2 = listTopSize;
                        }

                        if (sizePanel.IsSelectedPurposeSize())
                            sizePanel.AcquireSizeParametersByPlanSize(this.GetPurposePlanSize());

                        // For non-electric subsets the measure bar gets the parent tree path of
                        // the subset's pipe item with the fixed material word removed, stored as
                        // the pipe path or the duct path.
                        if (!partsSubSet.IsElectric())
                        {
                            var pipeTreeItem = partsSubSet.GetPipeTreeItem();
                            if (pipeTreeItem != null)
                            {
                                if (partsSubSet.IsPipe())
                                {
                                    string pipe = "";
                                    string material = "材料";
                                    var ti = pipeTreeItem.Parent;
                                    base.HvacMeasurePanel.PartsSubsetPathPipe = ti.FullPath.Replace(material, pipe);
                                }
                                else if (partsSubSet.IsDuct())
                                {
                                    string duct = "";
                                    string material = "材料";
                                    var ti = pipeTreeItem.Parent;
                                    base.HvacMeasurePanel.PartsSubsetPathDuct = ti.FullPath.Replace(material, duct);
                                }
                            }
                        }
                    }

                    // For duct subsets the first pipe's shape picks the route builder: flexible
                    // gives Flex and sets flexibleMode, then rectangular metal, rectangular
                    // cardboard and pipe duct, with Spiral for anything else.
                    if (partsSubSet.Pipes[0].IsDuct() && panel != null)
                    {
                        if (partsSubSet.Pipes[0].IsShapeFlexible())
                        {
                            flexibleMode = true;
                            panel.Mode = BranchCreatePanel.PanelMode.Flex;
                        }
                        else if (partsSubSet.Pipes[0].IsRectMetalDuct())
                        {
                            panel.Mode = BranchCreatePanel.PanelMode.RectDuct;
                        }
                        else if (partsSubSet.Pipes[0].IsRectCardboardDuct())
                        {
                            panel.Mode = BranchCreatePanel.PanelMode.RectCardboardDuct;
                        }
                        else if (partsSubSet.Pipes[0].IsPipeDuct())
                        {
                            panel.Mode = BranchCreatePanel.PanelMode.PipeDuct;
                        }
                        else
                        {
                            panel.Mode = BranchCreatePanel.PanelMode.Spiral;
                        }
                        this.SettingChanged(sender, e);
                    }
                }
            }
            // The subset ID is saved even when no subset entity was found for it.
            string planType = "";
            if (ValleLia.Application.PlanMode) planType = ".Plan";

            var s = sizePanel;
            ValleLia.Application.Parameters.set_UInt32(
                "CmdPanel.Facility.BranchCreatePanel.PartsSubSetID" + planType,
                s.PartsSubSetID);

            GC.KeepAlive(this);
        }

        /// <summary>
        /// 系統部材設定ボタン押下後の処理
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void SubSet_SetupClick(object sender, EventArgs e)
        {
            // Pending preview updates are cancelled before the configuration dialog, so only the
            // dialog's own changes are flushed when it succeeds.
            this.CancelUpdateEntities();

            uint partsSubsetID = sizePanel.PartsSubSetID;

            if (this.PartsSubSetConfigure(
                ValleLia.Application.MainForm,
                ref partsSubsetID))
            {
                this.FlushUpdateEntities();

                // The combo box is rebuilt from the current subsets and the dialog's chosen ID
                // restored, with the subset order reloaded as in OnInitialize.
                sizePanel.ClearPartsSubSetComboBox();
                DbEntities subSets = this.FindEntities(typeof(PartsSubSet));
                if (subSets != null)
                {
                    sizePanel.AddPartsSubSetComboBox(subSets);
                }
                sizePanel.PartsSubSetID = partsSubsetID;

                PartsSubSetOrder partsSubSetOrder = new PartsSubSetOrder();
                partsSubSetOrder.Load(this.DocumentSettings);
                sizePanel.PartsSubSetOrder = partsSubSetOrder;
            }
            else
            {
                this.CancelUpdateEntities();
            }
        }

        /// <summary>
        /// 用途で選択された適用管種から実寸法を取得する
        /// </summary>
        /// <returns></returns>
        private Size GetPurposePlanSize()
        {
            // Returns the default plan size the pipe's purpose gives for a subset: the pipe's own
            // subset, or in duct mode the panel's subset when it exists. Null when the pipe, node,
            // purpose or subset is missing or the subset has no pipes.
            PartsSubSet subset;

            FacilityEntity pipeEntity =
            this.GetRouteEntity();
            if (pipeEntity != null)
            {
                ContainerNode pipeContainerNode = pipeEntity.GetContainerNode();

                if (pipeContainerNode != null)
                {
                    Purpose purpose =
                    this.FindEntity(pipeContainerNode.PurposeID) as Purpose;

                    subset = this.FindEntity(pipeContainerNode.PartsSubSetID)
                                as PartsSubSet;

                    if (ductMode)
                    {
                        PartsSubSet subset2 = this.FindEntity(sizePanel.PartsSubSetID)
                                    as PartsSubSet;
                        if (subset2 != null)
                        {
                            subset = subset2;
                        }
                    }

                    if (purpose != null && subset != null && subset.Pipes != null && subset.Pipes.Count > 0)
                    {
                        Size size = purpose.GetDefaultPlanSize(subset);

                        if (size != null)
                        {
                            GC.KeepAlive(this);
                            return size;
                        }
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// 経路情報文字作成
        /// </summary>
        /// <param name="linkID"></param>
        /// <param name="layout"></param>
        /// <param name="viewport"></param>
        /// <param name="textEntity"></param>
        /// <returns></returns>
        private RouteInfomationText CreateSizeText(
            uint linkID,
            Layout layout, Viewport viewport,
            ref RouteInfomationText textEntity)
        {
            // Creates route-information text linked to node linkID when size text is enabled and
            // linkID is nonzero; returns null otherwise, or when the linked entity already carries
            // a link.
            if (this.sizePanel.SizeText && linkID != 0)
            {
                RouteInfomationText entity;
                string type = null;
                string name;

                // An existing text passed in is deleted first, so at most one text results per
                // call.
                if (textEntity != null)
                {
                    textEntity.Delete();
                    textEntity = null;
                }

                string s;    // 経路情報文字の書式のデフォルト値
                s = "{#/Link#}";
                // s is the default format used when no setting supplies one.
                s = "{#Link#}:{#EntityID/#}:FormatedString.FormatedSize:a:" + "サイズ" + s;

                DbEntity linkEntity = this.FindEntity(linkID);
                if (linkEntity != null && linkEntity.IsLinked())
                {
                    GC.KeepAlive(this);
                    return null;
                }

                FacilityEntity pipeEntity = linkEntity as FacilityEntity;
                // The size category picks name and type, which key the settings lookups below:
                // ducts use name Duct with type Spiral or Duct, electric conduits name Electric
                // with ElPipe or ElDuct, and everything else Pipe.
                if (
                    pipeEntity != null &&
                    pipeEntity.Size != null &&
                    pipeEntity.Size.IsDuctCategory()
                    )
                {
                    if (pipeEntity.Size.IsPipeType())
                        type = "Spiral";
                    else if (pipeEntity.Size.IsDuctType())
                        type = "Duct";

                    name = "Duct";
                }
                else if (
                    pipeEntity != null &&
                    pipeEntity.Size != null &&
                    pipeEntity.Size.IsElCategory()
                    )
                {
                    name = "Electric";

                    if (pipeEntity.Size.IsPipeType())
                        type = "ElPipe";                          // 配管型電線管

                    else if (pipeEntity.Size.IsDuctType())
                        type = "ElDuct";                          // ダクト型電線管
                }
                else
                {
                    type = "Pipe";
                    name = "Pipe";

                    // Refrigerant pipes switch to their own type and default format only when the
                    // document's refrigerant setting asks for the local format.
                    if (
                        pipeEntity != null &&
                        pipeEntity.Size != null &&
                        pipeEntity.Size.IsRefrigerantPipeCategory() &&
                        this.Database.RefrigerantSizeSetting.IsUsedRouteInformationLocalSettingFormat
                        )
                    {
                        //冷媒配管の文書表示形式
                        type = "RefrigerantPipe";

                        s = "{#/Link#}";
                        s = "{#Link#}:{#EntityID/#}:FormatedString.RefrigerantSizeNameInCircle::" + "冷媒サイズ記号(円)" + s;
                    }
                }

                string format;
                // Format lookup order: a type-specific setting if its key exists; else the
                // pipe-family or duct-family setting passed through ToLegitimateFormat; else the
                // default s when that result is empty.
                if (ValleLia.Application.Settings.ContainsKey(
                    "StaticSettings.Facility.CreateRouteInfomation" + type + "Format"))
                {
                    format = ValleLia.Application.Settings.GetString(
                        "StaticSettings.Facility.CreateRouteInfomation" + type + "Format",
                        s);
                }
                else
                {
                    string localFormat = null;
                    switch (type)
                    {
                        case "Pipe":
                        case "Spiral":
                        case "ElPipe":
                        case "RefrigerantPipe":         // 冷媒配管

                            // 配管経路情報の文書表示形式
                            localFormat = ValleLia.Application.Settings.GetString(
                                "StaticSettings.Facility.CreatePipeRouteInfomation",
                                s);

                            break;

                        case "Duct":
                        case "ElDuct":              // ダクト型電線管

                            // ダクト経路情報の文書表示形式
                            localFormat = ValleLia.Application.Settings.GetString(
                                "StaticSettings.Facility.CreatePipeRouteInfomation.Duct",
                                s);
                            break;
                    }

                    localFormat = ValleLia.Application.RouteInfomationFormats.ToLegitimateFormat(
                        name,
                        localFormat);

                    if (!string.IsNullOrEmpty(localFormat))
                    {
                        format = localFormat;
                    }
                    else
                    {
                        format = s;
                    }
                }

                uint layerID = pipeEntity.LayerID;
                entity = this.CreateEntity(typeof(RouteInfomationText)) as RouteInfomationText;
                entity.SetCommonMode(layout, viewport, ModelMode.DefaultInAlongEntity);

                string settingKey = ".";
                settingKey = "Cmd.TextCreatePanelFormat.CreateRouteInfomation"
                    + name + settingKey;

                // Text style comes from the name-specific setting, else the general
                // route-information setting, else the default style at the stored index (0 when
                // unset).
                TextFormatSetting textFormatSetting = new TextFormatSetting();
                if (!textFormatSetting.Load(settingKey, ValleLia.Application.Settings))
                {
                    if (!textFormatSetting.Load("Cmd.TextCreatePanelFormat.RouteInfomation.",
                        ValleLia.Application.Settings))
                    {
                        int index = ValleLia.Application.Settings.GetInt32(
                            "Default.TextFormatSettings.Index.RouteInfomation",
                            0);

                        textFormatSetting.Load("Default.TextFormatSettings." + index + ".",
                            ValleLia.Application.Settings);
                    }
                }

                string prefix2 = "StandardScale";
                double ss;
                ss = ValleLia.Application.Settings.GetDouble(
                                "StaticSettings.Facility.CreateRouteInfomation" + name + prefix2,
                                -1d);

                // A stored standard scale other than -1 is used as is; otherwise it is the inverse
                // of the viewport scale, else of the drawing surface's scale, else 1. Viewport
                // scale 0.01 gives 100.
                if (ss == -1)
                {
                    if (viewport != null && viewport.TransformScale != 0d)
                    {
                        entity.StandardScale = 1.0 / viewport.TransformScale;
                    }
                    else if (entity.OwnerDrawingSurface != null && entity.OwnerDrawingSurface.TransformScale != 0.0)
                    {
                        entity.StandardScale = 1.0 / entity.OwnerDrawingSurface.TransformScale;
                    }
                    else
                    {
                        entity.StandardScale = 1.0;
                    }
                }
                else
                {
                    entity.StandardScale = ss;
                }

                entity.FontName = textFormatSetting.FamilyName;
                entity.Bold = textFormatSetting.Bold;
                entity.Italic = textFormatSetting.Italic;
                entity.Size = textFormatSetting.TextSize; // 文字の大きさ
                entity.FontRatio = textFormatSetting.Magnification;
                entity.CharVacancy = textFormatSetting.Space;
                entity.LineVacancy = textFormatSetting.LineSpace;
                entity.HorizontalMargin = textFormatSetting.LeftRightMargin;
                entity.VerticalMargin = textFormatSetting.TopBottomMargin;

                entity.AutoResizeOfOffset = false;

                string prefix = "Transparence";
                // The background is on unless transparency is set; the name-specific key takes
                // precedence over the common pipe key.
                if (ValleLia.Application.Settings.ContainsKey(
                    "StaticSettings.Facility.CreateRouteInfomation" + name + prefix))
                {
                    entity.Background = !ValleLia.Application.Settings.GetBoolean(
                        "StaticSettings.Facility.CreateRouteInfomation" + name + prefix, false)
                        ? true : false;
                }
                else
                {
                    entity.Background = !ValleLia.Application.Settings.GetBoolean(
                        "StaticSettings.Facility.CreatePipeRouteInfomationTransparence", false)
                        ? true : false;
                }

                entity.Lateral = false;
                entity.TextType = ValleLia.Primitives.Text.DrawingType.Regular;
                entity.Decoration = ValleLia.Primitives.Text.DecorationType.None;
                entity.OriginFormat = format;
                entity.HaveLine = false;
                entity.LayerID = layerID;
                entity.PenColor = 0;       
                entity.PenWidth = 0;
                entity.PenPattern = 0;
                // Tentative follows the size-text checkbox, which is set whenever this block runs.
                entity.Tentative = sizePanel.SizeText;

                string nameCmpPrefix = ".StartEdgeMark";
                // Edge mark shape, length, width and diameter come from per-name parameters with
                // defaults 10, 3.0, 2.0 and 1.5.
                string prefix0 = "CmdPanel.Facility.RouteInfomationTextCreatePanel.";

                // 直線終端指示形状
                entity.ArrowType = (ValleLia.Drawing.EdgeMark.Type)(short)ValleLia.Application.Parameters.GetInt32(
                    prefix0 + name + nameCmpPrefix, 10);

                // 直線終端指示記号の長さ
                nameCmpPrefix = ".EdgeMarkLength";
                prefix0 = "CmdPanel.Facility.RouteInfomationTextCreatePanel.";
                entity.ArrowL = (float)ValleLia.Application.Parameters.GetDouble(
                    prefix0 + name + nameCmpPrefix, 3.0);

                // 直線終端指示記号の先端幅
                nameCmpPrefix = ".EdgeMarkWidth";
                prefix0 = "CmdPanel.Facility.RouteInfomationTextCreatePanel.";
                entity.ArrowW = (float)ValleLia.Application.Parameters.GetDouble(
                    prefix0 + name + nameCmpPrefix, 2.0);

                // 直線終端指示記号の直径
                nameCmpPrefix = ".EdgeMarkDiameter";
                prefix0 = "CmdPanel.Facility.RouteInfomationTextCreatePanel.";
                entity.ArrowD = (float)ValleLia.Application.Parameters.GetDouble(
                    prefix0 + name + nameCmpPrefix, 1.5);

                // リードの付加方法
                nameCmpPrefix = "Lead";
                // The lead setting is keyed by type rather than name and defaults to Both.
                prefix0 = "CmdPanel.Facility.RouteInfomationTextCreatePanel.";
                entity.DuctLead = ValleLia.Application.Parameters.GetEnum<RouteInfomationText.DuctLeadType>(
                    prefix0 + type + nameCmpPrefix,
                    RouteInfomationText.DuctLeadType.Both);

                // Link slot 0 is set to linkID, the route node found by the caller.
                entity.SetRouteLink(0, linkID);
                Point normal = ValleLia.Math.Point.ZVector;
                entity.Normal = normal;

                if (type == "Duct" || type == "ElDuct")    // ダクト型電線管
                {
                    entity.Placement = ValleLia.Drawing.Text.Alignment.Bottom;
                    entity.BaseAlignment = ValleLia.Drawing.Text.Alignment.Bottom;
                }
                else
                {
                    entity.Placement = ValleLia.Drawing.Text.Alignment.Bottom;
                    entity.BaseAlignment = ValleLia.Drawing.Text.Alignment.Bottom;
                }
                GC.KeepAlive(this);
                return entity;
            }
            GC.KeepAlive(this);
            return null;
        }

        /// <summary>
        /// スパイラルダクトのハイカー、フレキダクト、ジョイント等を含む長さを取得
        /// </summary>
        /// <param name="CreateVPipe">true:主管上部から取り出す</param>
        /// <param name="pipeVectorXY"></param>
        /// <param name="pipeYVectorXY"></param>
        /// <param name="crossPoint"></param>
        /// <param name="connectPoint"></param>
        /// <param name="width"></param>
        /// <param name="flexPoint"></param>
        /// <param name="index"></param>
        /// <returns></returns>
        private double GetSpiralLength(
            bool CreateVPipe,           // フレキ側管かどうか
            Point pipeVectorXY,         // 主管(pipeLine)に沿った水平ベクトル
            Point pipeYVectorXY,        // 主管(pipeLine)に直交する水平ベクトル
            Point crossPoint,           // 主管(pipeLine)上でフレキ側管と交差する点
            Point connectPoint,         // フレキ側管の接続点
            double width,               // 主管のサイズ１

            ref Point flexPoint,        // フレキ側管終端点
            ref int index)              // 経路を作図する場合のフレキ始点位置
        {
            // Computes the rigid spiral length that, together with the requested flex length,
            // spans from the main pipe to connectPoint for the panel's route shape, and sets
            // flexPoint and index for GetRouteFlex. index stays -1 when no flex length is used or
            // the result is not positive.
            index = -1;

            if (!panel.UseFlexLength)   // 長さを指定しない場合
            {
                GC.KeepAlive(this);
                return 0.0;
            }

            double length;
            double spiralLength;
            int route;

            double elbowSize = GetElbowSize();

            length = panel.FlexLength;                           // 指定フレキ長さ

            spiralLength = 0;
            
            double minLength = GetMinimumLength();

            // crossHeight is the height difference, l1 the horizontal offset across the pipe
            // beyond its half width, and pipeVectorXY is turned to point along the pipe towards
            // connectPoint.
            double crossHeight = System.Math.Abs(crossPoint.Z - connectPoint.Z);

            Point wt = connectPoint - crossPoint;
            double size1 = width * 0.5;
            double l1 = wt.ComponentsOfVector(pipeYVectorXY) - size1;

            Point wt3 = connectPoint - crossPoint;
            Point wt4 = pipeVectorXY * wt3.ComponentsOfVector(pipeVectorXY);

            pipeVectorXY = wt4.UnitVector();
            
            route = panel.RouteNo;
            switch (route)
            {
                case 1: // L
                    {
                        // RouteNo 1: when the flex is no longer than two minimum lengths plus the
                        // height, or on the recursive call, the flex is taken off directly across
                        // the pipe (index 3).
                        double limit = minLength * 2.0;

                        if (CreateVPipe || length <= limit + crossHeight)
                        {
                            // 取り出し
                            index = 3;

                            // If the flex fits within l1 less two elbows, the spiral is half of l1
                            // - length rounded up to 50 and the flex end lies length back from
                            // connectPoint: l1 1200, length 500 and elbow 150 give 350. Otherwise
                            // the flex is shortened and an error stocked.
                            double well = elbowSize * 2.0;
                            double distance = l1 - well;
                            if (length < distance)
                            {
                                spiralLength = RevicePitch((l1 - length), 50) * 0.5;

                                Point pipeY = pipeYVectorXY * length;
                                Point move1 = connectPoint - pipeY;
                                flexPoint = move1;
                            }
                            else
                            {
                                spiralLength = RevicePitch((well), 50) * 0.5;

                                Point pipeY = pipeYVectorXY * distance;
                                Point flexPoint1 = connectPoint - pipeY;
                                flexPoint = flexPoint1;

                                ValleLia.Application.Message.Stock.Error("フレキの端部を横管上に作成できませんでした。指定されたフレキの長さより短く作図しました。");
                            }
                            GC.KeepAlive(this);
                            return spiralLength;
                        }

                        // Otherwise the flex length beyond the limit is reduced by a bend
                        // allowance of FlexRouteSize times tan of half the climb angle, times
                        // four; if what is left cannot cover the height, the direct take-off is
                        // used through the recursive call.
                        double length1 = length - limit;
                        if (length1 != 0)
                        {
                            double tangentAngle = System.Math.Atan2(crossHeight, length1) * 0.5;
                            double tangentSize1 = System.Math.Tan(tangentAngle);
                            length1 = length1 - sizePanel.FlexRouteSize * tangentSize1 * 2.0 * 2.0;    // 曲率半径×２×２
                        }
                        if (length1 < crossHeight)  // 指定長さが短い場合は主管上部に作図
                        {
                            GC.KeepAlive(this);
                            return GetSpiralLength(
                                true,
                                pipeVectorXY,
                                pipeYVectorXY,
                                crossPoint,
                                connectPoint,
                                width,
                                ref flexPoint,
                                ref index);
                        }

                        // The spiral fills the offset left after the flex's straight and sloped
                        // parts: l1 minus the limit and allowance, minus the horizontal reach
                        // sqrt(length1² - height²).
                        spiralLength = l1 - (length - length1) - System.Math.Sqrt(length1 * length1 - crossHeight * crossHeight);
                        break;
                    }

                case 2: // ヘソ
                    {
                        // RouteNo 2: a flex shorter than the diagonal along-and-up distance plus
                        // two elbows is taken off directly, and a positive spiral below two elbows
                        // is raised to two elbows.
                        Point wt5 = connectPoint - crossPoint;
                        double stack2 = System.Math.Abs(wt5.ComponentsOfVector(pipeVectorXY));
                        double stack3 = stack2 * stack2 + crossHeight * crossHeight;

                        double stack4 = elbowSize * 2.0;
                        if (length < System.Math.Sqrt(stack3) + stack4)
                        {
                            index = 3;
                            double stack6 = l1 - stack4;
                            if (length < stack6)
                            {
                                spiralLength = RevicePitch(l1 - length, 50) * 0.5;
                                if (spiralLength > 0 && spiralLength < stack4)
                                    spiralLength = stack4;

                                Point stack7 = pipeYVectorXY * length;
                                Point stack8 = connectPoint - stack7;
                                flexPoint = stack8;
                            }
                            else
                            {
                                spiralLength = RevicePitch(stack4, 50) * 0.5;

                                Point stack9 = pipeYVectorXY * stack6;
                                Point stack10 = connectPoint - stack9;
                                flexPoint = stack10;

                                ValleLia.Application.Message.Stock.Error("フレキの端部を横管上に作成できませんでした。指定されたフレキの長さより短く作図しました。");
                            }

                            GC.KeepAlive(this);
                            return spiralLength;
                        }

                        // Otherwise the spiral is the diagonal plus l1 minus the flex length.
                        spiralLength = System.Math.Sqrt(stack3) + l1 - length;
                        break;
                    }

                case 3: // T
                    {
                        // RouteNo 3: like RouteNo 2 with one elbow; in the direct case the spiral
                        // is the rounded diagonal plus l1 minus length, or l1 itself with the flex
                        // end placed minLength short and an error stocked.
                        Point wt6 = connectPoint - crossPoint;
                        double center1 = System.Math.Abs(wt6.ComponentsOfVector(pipeVectorXY));
                        double heightSquare = crossHeight * crossHeight;
                        double centerVal1 = center1 * center1 + heightSquare; // 短い方の斜辺の大きさ

                        if (length < System.Math.Sqrt(centerVal1) + elbowSize)
                        {
                            double result = System.Math.Sqrt(centerVal1);
                            index = 3;

                            double toSide = center1 - elbowSize;
                            if (length < toSide)
                            {
                                spiralLength = RevicePitch(result + l1 - length, 50);
                                Point center3 = pipeVectorXY * length;
                                Point center4 = connectPoint - center3;
                                flexPoint = center4;
                            }
                            else
                            {
                                spiralLength = l1;
                                double fromSide = toSide - minLength;
                                Point side = pipeVectorXY * fromSide;
                                Point side1 = connectPoint - side;
                                flexPoint = side1;

                                ValleLia.Application.Message.Stock.Error("フレキの端部を横管上に作成できませんでした。指定されたフレキの長さより短く作図しました。");
                            }

                            GC.KeepAlive(this);
                            return spiralLength;
                        }

                        // Otherwise the along distance less minLength, reduced by the bend
                        // allowance, gives the flex's sloped part, and the spiral is what remains
                        // of the whole path.
                        double length1 = center1 - minLength;
                        if (length1 != 0)
                        {
                            double wid = System.Math.Atan2(crossHeight, length1) * 0.5;
                            double heat = System.Math.Tan(wid);
                            length1 = length1 - sizePanel.FlexRouteSize * heat;
                        }
                        spiralLength = System.Math.Sqrt(length1 * length1 + heightSquare) + l1 + (center1 - length1) - length;
                        break;
                    }

                case 4: // 2L
                case 5: // 2T
                    {
                        // RouteNo 4 and 5: the spiral is the diagonal along-and-up distance plus
                        // l1 minus the flex length; along 600, height 800, l1 1500 and flex 2000
                        // give 1000 + 1500 - 2000 = 500.
                        Point wt7 = connectPoint - crossPoint;
                        double along = wt7.ComponentsOfVector(pipeVectorXY);

                        spiralLength = System.Math.Sqrt(along * along + crossHeight * crossHeight) + l1 - length;
                        break;
                    }
            }

            // A negative spiral means the flex alone can reach the end; a warning is stocked and 0
            // returned with index -1.
            if (spiralLength < 0.0)
            {
                ValleLia.Application.Message.Stock.Warning("フレキの長さ範囲内でルートが作図できるため、フレキのみで作図したルートがあります。");
                GC.KeepAlive(this);
                return 0;
            }

            // The spiral is rounded up to 50 and capped at l1 minus minLength, minus another
            // minLength for RouteNo 2 and 4. A cap of 730 rounds to 750, which exceeds it, so 700
            // is used and a warning stocked.
            spiralLength = RevicePitch(spiralLength, 50);
            double verticleHeight = l1 - minLength;

            if (panel.RouteNo == 2 || panel.RouteNo == 4) 
                verticleHeight -= minLength;
            if (spiralLength > verticleHeight)
            {
                spiralLength = RevicePitch(verticleHeight, 50);
                if (spiralLength > verticleHeight)
                    spiralLength -= 50;
                ValleLia.Application.Message.Stock.Warning("フレキの長さが短すぎるため、指定されたフレキ長さより長くなったルートがあります。");
            }

            // A positive spiral puts the flex start across from the take-off by half width plus
            // the spiral, and index 1 tells GetRouteFlex that the flex starts after the first
            // point.
            if (spiralLength > 0)
            {
                index = 1;

                Point shift = pipeYVectorXY * (size1 + spiralLength);
                Point move = crossPoint + shift;
                flexPoint = move;
            }

            GC.KeepAlive(this);
            return spiralLength;
        }

        /// <summary>
        /// フレキ直管の最小寸法
        /// </summary>
        /// <returns></returns>
        private double GetMinimumLength()
        {
            // Minimum straight length of a flex run: 50 by default; for a flexible duct subset,
            // half the looked-up Value2 plus, when the insulation thickness is positive, that
            // thickness and 50. Value2 200 and thickness 25 give 100 + 25 + 50 = 175.
            double minLength = 50;
            Size size = new Size();

            PartsSubSet subset = null;
            if (ductMode)
                subset = this.FindEntity(sizePanel.PartsSubSetID) as PartsSubSet;

            if (subset != null)
            {
                string category = "";
                if (subset.Pipes != null && subset.Pipes.Count > 0 && subset.Pipes[0].IsShapeFlexible())
                {
                    subset.Pipes[0].GetSizeCategory(ref category);
                    size.Category = category;
                    size.Set(new double[] { sizePanel.FlexRouteSize, sizePanel.Size2 });

                    subset.FindPipeSize(size);
                    minLength = size.Value2 * 0.5;					// フレキダクトの巻き代分の延長
                    double tempValue = subset.Pipes[0].GetNewhopeInsulationThickness(size);          // 保温込み
                    if (tempValue > 0)
                        minLength = tempValue + 50 + minLength;
                }
            }
            GC.KeepAlive(this);
            return minLength;
        }

        private double GetMinLength()
        {
            // FlexRouteSize plus FlexRouteSize times the corner-radius coefficient (default 1.0),
            // plus 50 when IsNewhope holds for the subset's first pipe: 200 with coefficient 1
            // gives 400, or 450. Zero when the size panel is missing.
            double minLength = 0;

            string keyName;
            if (sizePanel != null)
            {
                double otherCoef;
                keyName = "StaticSettings.Facility.FlexRCornerRadiusMin";
                otherCoef = base.DrawingSettings.GetDouble(keyName, 1.0);
                double flexRouteSize = sizePanel.FlexRouteSize * otherCoef;

                minLength = sizePanel.FlexRouteSize + flexRouteSize;
                PartsSubSet subset = this.FindEntity(sizePanel.PartsSubSetID)
                            as PartsSubSet;

                if (subset != null && subset.Pipes != null && subset.Pipes.Count > 0 && subset.Pipes[0].IsNewhope())
                    minLength += 50;
            }

            GC.KeepAlive(this);
            return minLength;
        }

        /// <summary>
        /// フレキ分岐の継ぎ手合計寸法
        /// スパイラル管で作図
        /// </summary>
        /// <returns></returns>
        private double GetElbowSize()
        {
            // Adds Length plus InsertLength of item 1 of the L-90 elbow and of the S joint found
            // in the spiral subset at FlexRouteSize; a joint not found adds nothing, and no subset
            // gives 0.
            PartsSubSet partsSubSet = this.FindEntity(GetSpiralPartsSubsetID()) as PartsSubSet;

            if (partsSubSet != null && partsSubSet.Pipes != null)
            {
                double sizeVal = 0.0;
                double elbowTempVal;
                PartsID elbowPartsID, singlePartsID;
                PartsItem temp;

                string jontName = "L-90";

                elbowPartsID = partsSubSet.FindSpiralJoint(jontName, 2, sizePanel.FlexRouteSize);
                if (elbowPartsID != null)
                {
                    temp = this.CachePartsSheets.GetPartsItem(elbowPartsID);
                    if (temp != null && temp[1] != null)
                    {
                        elbowTempVal = temp[1].InsertLength;
                        sizeVal = temp[1].Length + elbowTempVal;
                    }
                }

                jontName = "S";
                singlePartsID = partsSubSet.FindSpiralJoint(jontName, 2, sizePanel.FlexRouteSize);
                if (singlePartsID != null)
                {
                    temp = this.CachePartsSheets.GetPartsItem(singlePartsID);
                    if (temp != null && temp[1] != null)
                    {
                        double singleSizeVal;
                        singleSizeVal = temp[1].InsertLength;
                        sizeVal = temp[1].Length + singleSizeVal + sizeVal;
                    }
                }

                GC.KeepAlive(this);
                return sizeVal;
            }
            return 0.0;
        }

        private uint GetSpiralPartsSubsetID()
        {
            // Picks the subset for the fixed spiral duct category name by the document's subset
            // order; used for the rigid part of flex branches and for elbow sizes.
            PartsSubSetOrder order = new PartsSubSetOrder();
            order.Load(this.DocumentSettings);

            uint subSetID;
            subSetID = Container.GetSubsetToSizeCategory(
                this.FindEntities(typeof(PartsSubSet)),
                order,
                "スパイラルダクト系",
                1);

            GC.KeepAlive(this);
            return subSetID;
        }

        private double RevicePitch(double length, double pitch)      // ピッチに丸める
        {
            // Rounds length up to the next multiple of pitch: 120 with pitch 50 gives 150, while
            // 100 stays 100; a pitch of zero or less returns length unchanged.
            if (pitch <= 0)
                return length;

            int temp;
            double retLength = length;
            temp = (int)(length / pitch);
            if (length != (temp * pitch))
                retLength = (temp + 1) * pitch;

            return retLength;
        }

        private DbEntities GetEntities(SelectEntity selectEntity)
        {
            // Expands the selection: a SingleLine becomes the entities it stands for in its
            // viewport, skipping IDs already added or not found; any other entity is added as it
            // is.
            DbEntities entities = new ValleLia.Databases.DbEntities();
            DbEntity entityTemp;
            foreach (SelectedEntity selectedEntity in selectEntity.Items)
            {
                if (selectedEntity.Entity.GetType() == typeof(SingleLine))
                {
                    List<uint> entityIDs = (selectedEntity.Entity as SingleLine).GetSingleLineIDs(selectedEntity.Viewport.ID);
                    if (entityIDs != null)
                    {
                        foreach (uint id in entityIDs)
                        {
                            if (entities.Contains(id))
                                continue;

                            entityTemp = FindEntity(id);
                            if (entityTemp != null)
                                entities.Add(entityTemp);
                        }
                    }
                }
                else
                {
                    entities.Add(selectedEntity.Entity);
                }
            }

            GC.KeepAlive(this);
            return entities;
        }

        private FacilityEntity GetRouteEntity()
        {
            // Returns the first route facility entity in the expanded selection, or null.
            if (this.selectPipe != null && this.selectPipe.Count != 0)
            {
                DbEntities ents = this.GetEntities(this.selectPipe);
                if (ents != null && ents.Count != 0)
                {
                    foreach (DbEntity de in ents.Values)
                    {
                        FacilityEntity fe = de as FacilityEntity;
                        if (fe != null && fe.IsRoute())
                        {
                            GC.KeepAlive(this);
                            return fe;
                        }
                    }
                    return null;
                }
                GC.KeepAlive(this);
                return null;
            }
            GC.KeepAlive(this);
            return null;
        }


        /// <summary>
        /// 図面上で選択された配管(ダクト)に枝を作成するため方向回転ボタンの配置
        /// </summary>
        private void SetTrackerButton()
        {
            // Hidden first, so any missing input leaves the button hidden.
            this.trackerButton.Visible = false;

            if (this.selectPipe.Count != 0 && this.selectPoint.Count != 0 && panel.UseTracker)
            {
                FacilityEntity pipe = this.selectPipe[0].Entity as FacilityEntity;

                if (pipe != null && pipe.IsRoute())
                {
                    ExpandRouteInfo pipeRouteInfo = pipe.GetExpandRouteInfo();

                    if (pipeRouteInfo != null)
                    {
                        Point ctrlPoint;
                        Layout layout = this.selectPipe[0].Layout;
                        this.trackerButton.LayoutID = layout.ID;

                        Viewport viewport = this.selectPipe[0].Viewport;
                        this.trackerButton.Viewport = viewport;

                        // The angle is the pipe's upper vector on paper, turned 180 when reversed,
                        // brought into 0 to 360 and rounded: 270 plus 180 gives 450, revised to
                        // 90.
                        Point ctrlVector = this.selectPipe[0].Viewport.VectorToPaper(pipeRouteInfo.UpperVector);
                        this.trackerButton.Angle = ctrlVector.AngleXY();

                        if (panel.RevTracker)
                        {
                            trackerButton.Angle += 180;
                        }
                        this.trackerButton.Angle = System.Math.Round(ValleLia.Math.Angle.Revise360(this.trackerButton.Angle));

                        // The button sits halfway between the first picked point and its
                        // projection onto the line through the route point along the upper vector.
                        Point wt2 = pipeRouteInfo.Point + pipeRouteInfo.UpperVector;
                        Point wt3 = Line.Project(pipeRouteInfo.Point, wt2, selectPoint[0].Point);
                        Point wt4 = (wt3 + selectPoint[0].Point) / 2;
                        ctrlPoint = wt4;

                        this.trackerButton.Point = ctrlPoint;

                        this.trackerButton.Visible = true;
                    }
                }
            }
            else
            {
                GC.KeepAlive(this);
            }
        }

        private void ExpandRouteEvent(Tracker tracker, TrackerEventArgs e)
        {
            // Flipping RevTracker and rerunning SettingChanged rebuilds the preview in the
            // reversed direction and moves the button.
            if (tracker is TrackerButton)
            {
                panel.RevTracker = !panel.RevTracker;
                this.SettingChanged(null, null);
            }
        }

        private void RefrigerantPipeSizeConfigureButtonClick(object sender, EventArgs e)
        {
            PartsSubSet pps;
            ContainerNode pcn;
            FacilityEntity pipeEntity;
            string category = null;

            // Pipe mode only: opens the refrigerant size setting, reloads the refrigerant list for
            // the pipe's category and restores the previous selection index.
            if (!ductMode)
            {
                pipeEntity = GetRouteEntity();
                if (pipeEntity != null)
                {
                    pcn = pipeEntity.GetContainerNode();
                    if (pcn != null)
                    {
                        pps = this.FindEntity(pcn.PartsSubSetID) as PartsSubSet;

                        if (pps != null && pps.Pipes != null && pps.Pipes.Count > 0)
                        {
                            category = null;
                            if (pps.Pipes[0].GetSizeCategory(ref category))
                            {
                                this.CancelUpdateEntities();

                                int selectedIndex = sizePanel.RefrigerantSizeSelectedIndex;
                                RefrigerantSizeSettingConfigure(sizePanel);
                                sizePanel.SetRefrigerantPipeSizeList(this.RefrigerantSizeSetting, category);

                                sizePanel.RefrigerantSizeSelectedIndex = selectedIndex;
                            }
                        }
                    }
                }
                GC.KeepAlive(this);
            }
        }

        private void SizeCheckBoxChanged(object sender, EventArgs e)
        {
            // Reapplies the purpose's default plan size whenever the size checkbox changes.
            sizePanel.AcquireSizeParametersByPlanSize(this.GetPurposePlanSize());
            GC.KeepAlive(this);
        }

        private void DuctulatorButtonClick(object sender, EventArgs e)
        {

            // Opens the measure bar on the ductulator tab for ducts and on the flow-measure tab
            // for pipes.
            if (ductMode)
            {
                string cmd = "Main.HvacMeasureBar|Show|Ductulator";
                ValleLia.Application.MainForm.OnCommand(cmd);
            }
            else
            {
                string cmd = "Main.HvacMeasureBar|Show|FlowMeasure";
                ValleLia.Application.MainForm.OnCommand(cmd);
            }

            GC.KeepAlive(this);

        }
    }
}
