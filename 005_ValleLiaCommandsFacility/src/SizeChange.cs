using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Text;
using System.Windows.Forms;
using ValleLia.Databases;
using ValleLia.Math;
using ValleLia.Tools;
using ValleLia.Entities;
using ValleLia.Entities.FacilityItems;
using ValleLia.Entities.Facility;
using ValleLia.Drawing;
using ValleLia.Commands.Facility;

namespace ValleLia.Commands.Facility
{
    /// <summary>
    /// 要素のサイズ変更。
    /// </summary>
    public partial class SizeChange : FacilityCommand
    {
        /// <summary>
        /// Set by OnSetHvacSize when its second argument is "Pipe"; OnEnter then clears each target
        /// pipe's own flow input and pushes the measure panel's flow volume onto the branch
        /// entities.
        /// </summary>
        bool isSetFlowVolume;    /* 流量を設定する場合ture */
        SelectEntity selectEntity;
        SizeChangePanel panel;
        SelectFacilityModePanel facilityModePanel;
        /// <summary>
        /// Rebuilt by GetEntities on every selection, facility-mode, panel or tracker change; it
        /// holds the expanded targets (bend nodes, and connected same-size route when the expand
        /// check is off) with the tracker's element moved to the front, and every size-writing
        /// method iterates it.
        /// </summary>
        DbEntities entities;    /* サイズ変更する要素 */
        /// <summary>
        /// Merged current size of all targets, built in SetBaseSize: any dimension on which the
        /// targets disagree is set to 0, and null means no target has a size or their size types
        /// differ. Panel values are converted from this size's category to each target's own
        /// category.
        /// </summary>
        Size baseSize;  /* 基準のサイズ */
        /// <summary>
        /// Distinct non-zero parts-subset IDs of the targets, collected in SetBaseSize and read by
        /// SetPanelSize to build the size lists; it is set to null together with baseSize when the
        /// targets mix size types.
        /// </summary>
        List<uint> subsetList;  /* 配線材セットのリスト */
        /// <summary>
        /// True only while one of the Panel_Changed handlers is running; SetBaseSize (when a base
        /// size exists) and SetPanelSize return early while it is set, so the lists the user is
        /// choosing from are not rebuilt in the middle of a change.
        /// </summary>
        bool panelChanged;  /* サイズが変更されたかどうか */
        /// <summary>
        /// Rectangular duct route elements whose width and height are exchanged, as reported by
        /// each container's GetSizeSwapRouteEntity in GetEntities. SizeChangeEntity swaps the
        /// Duct_W and Duct_H parameter names for these, and SetBaseSize swaps their W and H2 so
        /// every target is compared in the same orientation.
        /// </summary>
        DbEntities sizeSwapRouteEntities;   /* サイズ変更で矩形ダクトのW，Hが入れ替わる経路要素のリスト */
        /// <summary>
        /// True only while FacilityModeChanged runs; the three Panel_Changed handlers return at
        /// once while it is set, so a size-panel event raised during that rebuild does not start a
        /// second, nested size change.
        /// </summary>
        bool isFacilityModeChanged; /* 設備モードが変更されたかどうか */

        /// <summary>
        /// Labels currently shown for the resized route; DeleteRubber removes each one from the
        /// view and empties the list before SetRubber adds new ones, so labels never pile up across
        /// changes.
        /// </summary>
        List<RubberOfRouteText> rubber;     /* 経路表示ラバー */
        /// <summary>
        /// Trackers placed by CreateDivideToMoveTracker, one per listed element and named with its
        /// ID; TrackerClickedEventForDivideToMove hides the clicked one and shows the rest. It
        /// stays null when the command was not started with ReCommand arguments.
        /// </summary>
        List<Tracker> trackerList;          /* 分割・移動トラッカのリスト */
        /// <summary>
        /// Point handed on to the divide/move command inside the command string; set from the
        /// selection in OnInitialize, from args[4] in CreateDivideToMoveTracker, and from the
        /// clicked divide tracker's point.
        /// </summary>
        Point mouseSearchPoint;             /* 調整用トラッカの初期値 */
        /// <summary>
        /// Set by RouteDivideClick so that OnEnd leaves the selection in place for the divide/move
        /// command that is started next.
        /// </summary>
        bool runDivide;                     /* 分割・移動を起動したかどうか */

        TrackerInfo trackerInfo;                /* トラッカの情報 */
        /// <summary>
        /// Data parsed from "TrackerInfo" command arguments. Only its presence is read in this
        /// code: a non-null trackerInfo makes SetBaseSize take the first target's size without
        /// merging, and switches the mode flag passed to SetRefrigerantSizeList.
        /// </summary>
        class TrackerInfo
        {
            public uint ViewportID;
            public Point Point;
            public double Angle;
            public string SizeType;
            /// <summary>
            /// True only when a seventh argument exists and equals "Up".
            /// </summary>
            public bool Up;
        }

        /* 設備区分 */
        private enum Mode
        {
            Pipe,
            Duct,
            Electric
        }
        /// <summary>
        /// Chosen in OnInitialize from cmd[3]; when that matches none of the three strings the enum
        /// default Pipe remains. Duct mode initializes the size panel for ducts, and only Pipe mode
        /// shows the flow measure tab.
        /// </summary>
        Mode mode;

        /// <summary>
        /// True only when every target that has a size is flagged UnfixedSize: the first such
        /// target sets it and any later target without the flag clears it. It is passed on to
        /// SetRefrigerantSizeList.
        /// </summary>
        bool isUnfixedSize;     /* フリーサイズが設定されているかどうか */
        /// <summary>
        /// Set by OnSetHvacSize for "Duct"; OnEnter then clears each target's air input and pushes
        /// the measure panel's air volume onto the branch entities.
        /// </summary>
        bool isSetAirVolume;    /* 風量を設定する場合ture */

        /// <summary>
        /// Raised by SetEnabledBaseComboBox with a Tuple of the height-base and width-base combo
        /// enabled states in the sender slot and null event args, so listeners can mirror those two
        /// states.
        /// </summary>
        public event EventHandler ContextFacilityModeChanged;

        public SizeChange()
        {
            // Both volume flags start false; only OnSetHvacSize turns them on.
            this.EnabledChangeFlag = true;
            isSetFlowVolume = false;
            isSetAirVolume = false;
        }

        /// <summary>
        /// ContextFacilityModeChanged イベントを発生させる
        /// </summary>
        protected void RaiseContextFacilityModeChanged(object sender, EventArgs e)
        {
            // Copying the delegate to a local first means a handler removed between the null test
            // and the call cannot cause a null invocation.
            EventHandler handler = this.ContextFacilityModeChanged;
            if (handler != null)
            {
                handler(sender, e);
            }
        }

        /// <summary>
        /// 選択状態の処理
        /// </summary>
        public static void OnCommandStatus(SelectEntity selectEntity, CommandStatus status)
        {
            // Exists is always set; Enabled starts false and turns true as soon as one selected
            // entity passes IsSelectableEntity, or when nothing is selected so the command can
            // start and wait for a selection. Example: a unit chart plus a pipe enables it through
            // the pipe, while two unit charts alone leave it disabled.
            status.Exists = true;
            status.Enabled = false;

            // 選択要素があるか
            if (selectEntity.Count > 0)
            {
                for (int i = 0; i < selectEntity.Count; i++)
                {
                    // サイズ変更可能な要素か
                    if (SizeChange.IsSelectableEntity(selectEntity[i].Entity) == true)
                    {
                        status.Enabled = true;
                        break;
                    }
                }
            }
            else
            {
                // 対象要素がない場合、有効にする
                status.Enabled = true;
            }
        }

        /// <summary>
        /// コマンド開始時の処理
        /// </summary>
        public override bool OnInitialize(string[] cmd, string[] args, SelectEntity selectEntity)
        {
            // ObjectStart means the command began with elements already selected; it decides
            // whether OnEnter resets for another selection or ends the command, and whether OnBack
            // asks for reselection on end.
            ObjectStart = selectEntity.Count != 0;
            EnterByObjectStart = false;

            this.selectEntity = selectEntity;

            // cmd[3] picks the facility mode; the comparisons are exact and case-sensitive.
            if (cmd[3] == "Pipe")
            {
                // 配管
                mode = Mode.Pipe;
            }
            else if (cmd[3] == "Duct")
            {
                // ダクト
                mode = Mode.Duct;
            }
            else if (cmd[3] == "Elecrtic")
            {
                // 電気
                mode = Mode.Electric;
            }

            // トラッカ情報
            if (args.Length >= 6)
            {
                // TrackerInfo layout: args[2] viewport ID, args[3] point, args[4] angle, args[5]
                // size type and an optional args[6]; at least six arguments are required before
                // any of them is read.
                if (args[1] == "TrackerInfo")
                {
                    this.trackerInfo = new TrackerInfo();
                    this.trackerInfo.ViewportID = StringConvert.ToUInt32(args[2]);
                    Point point = Point.Parse(args[3]);
                    this.trackerInfo.Point = point;
                    this.trackerInfo.Angle = StringConvert.ToDouble(args[4]);
                    this.trackerInfo.SizeType = args[5];
                    this.trackerInfo.Up = args.Length > 6 && args[6] == "Up";
                }
            }

            // ラバー
            this.rubber = new List<RubberOfRouteText>();

            // 分割・移動トラッカを作成
            int divideTrackerCount = 0;
            // With "ReCommand", CreateDivideToMoveTracker reads args[2] layout ID, args[3]
            // viewport ID, args[4] point, args[5] element count and that many IDs from args[6],
            // and returns the index just after them, where the expand flag is read below. Example:
            // a count of 2 uses args[6] and args[7] and returns 8.
            if (args.Length > 5)
            {
                if (args[1] == "ReCommand")
                {
                    divideTrackerCount = this.CreateDivideToMoveTracker(args);
                }
            }

            // 配管／換気用測定パネルの初期化
            if (this.mode == Mode.Pipe)
            {
                // ［配管・換気用の測定］パネル表示
                this.HvacMeasurePanel.IsShowFlowMeasureTab = true;
            }
            else
            {
                // 換気用の測定パネル消灯
                this.HvacMeasurePanel.IsShowFlowMeasureTab = false;
            }

            // リボンへのフォーカス
            if (this.ObjectStart == true)
            {
                this.FocusToRibbon = true;
            }

            /* サイズ変更コントロール */
            SizeChangePanel panel = new SizeChangePanel();
            // A new size panel is made for each run of the command; its change events drive
            // resizing through the Panel_Changed handlers, and its divide and refrigerant-setting
            // buttons go to the handlers further down.
            this.panel = panel;
            panel.InitializeControl(this.mode == Mode.Duct);
            panel.Size_Changed += this.Panel_Changed;   // 寸法設定パネルの値が変更された時の処理をセットする
            panel.Size_ChangedForRefrigerantPipeSize += this.Panel_ChangedForRefrigerantPipeSize;   // 寸法設定パネルの値が変更された時の処理をセットする
            panel.Size_ChangedForBusductSize += this.Panel_ChangedForBusductSize;   // 寸法設定パネルの値が変更された時の処理をセットする                                                                                
            panel.RouteDivide += this.RouteDivideClick; // 分割・移動以下の経路分割のボタンが押された時の処理をセットする
            panel.RefrigerantPipeSizeflatButtonClick += this.RefrigerantPipeSizeConfigureButtonClick;   // 冷媒管サイズ設定ボタンが押された時の処理をセットする                                                                                
            this.AddPanel(panel as Control, 10);

            /* 設備タイプ選択コントロール */
            SelectFacilityModePanel facilityModePanel = new SelectFacilityModePanel(true);
            this.facilityModePanel = facilityModePanel;
            // The keep-size check configured here is later shown only for rectangular duct base
            // sizes, and enabled only when both base dimensions are known, by SetPanelSize.
            facilityModePanel.UseKeepSize();
            facilityModePanel.ShowMachineSeparate = false;
            this.AddPanel(facilityModePanel as Control, 10);
            panel.FacilityModePanel = facilityModePanel;
            int argsCount = args.Length;
            // On a ReCommand run the expand check is restored from the argument after the element
            // IDs; the bound test keeps that index inside args. Otherwise, when the check is off
            // and the command began with a selection, IsPanalChecked decides it. Both assignments
            // happen before FacilityModeChanged is attached below, so neither triggers a resize.
            if (argsCount > 5 && argsCount > divideTrackerCount && args[1] == "ReCommand")
            {
                facilityModePanel.ExpandEntity = StringConvert.ToBoolean(args[divideTrackerCount]);
            }
            else if (facilityModePanel.ExpandEntity == false && ObjectStart == true)
            {
                facilityModePanel.ExpandEntity = this.IsPanalChecked(selectEntity.GetEntities());
            }
            facilityModePanel.SaveExpand();

            // The shared state is reset so the first SetBaseSize starts from scratch; the empty
            // DbEntities below let SizeChangeEntity and SetRubber read Count before any selection
            // has been processed.
            this.baseSize = null;
            this.subsetList = null;
            this.panelChanged = false;
            this.isFacilityModeChanged = false;
            facilityModePanel.Panel_Changed += this.FacilityModeChanged;    // 設備モード表示パネルの値が変更された時の処理をセットする

            this.entities = new DbEntities();
            this.sizeSwapRouteEntities = new DbEntities();

            // The divide button is enabled only when at least one selected entity is a facility
            // route; the same test runs again in OnSelectChangedEntity.
            panel.EnabledRouteDivideButton = false;
            foreach (DbEntity ent in this.selectEntity.GetEntities())
            {
                FacilityEntity facEntity = ent as FacilityEntity;
                if (facEntity != null && facEntity.IsRoute() == true)
                {
                    panel.EnabledRouteDivideButton = true;

                    break;
                }
            }

            // GetMouseSearchPoint also stores its result in mouseSearchPoint itself; with nothing
            // selected the field keeps its default point.
            if (this.selectEntity.Items.Count > 0)
            {
                // 選択要素からサイズ調整用トラッカの初期値を求める
                Point searchPoint = GetMouseSearchPoint(this.selectEntity.Items);

                // サイズ調整用トラッカの初期値を登録
                this.mouseSearchPoint = searchPoint;
            }

            // GC.KeepAlive(this) only keeps this command object reachable up to the call and does
            // not change any result; the same call ends most methods in this class.
            GC.KeepAlive(this);
            return true;
        }

        /// <summary>
        /// コマンド終了時の処理
        /// </summary>
        public override void OnEnd()
        {
            // Clears the command size shown on the measure panel, drops the selection unless it
            // must survive, and hides the pre-change copies that GetEntities shows as dummy
            // selection.
            base.HvacMeasurePanel.ClearCommandSize();

            // オブジェクトスタート以外では終了時に要素をクリアする
            if (this.ObjectStart == false && this.runDivide == false)
            {
                // The selection is kept when the command began with one, or when the divide/move
                // command is about to take it over.
                this.selectEntity.Clear();
            }

            // サイズ変更前の要素を非表示にする
            ClearDummySelectEntity();
        }

        /// <summary>
        /// Enter キー　及び　左クリック時の処理
        /// </summary>
        public override void OnEnter()
        {
            // 流量を設定する場合
            if (this.isSetFlowVolume == true)
            {
                // 寸法を変更する管の流量を変更
                DbEntities selEntities = GetEntities(this.selectEntity);
                // Each non-refrigerant pipe target has its own flow input cleared to 0, then the
                // branch entities found from those pipe IDs receive the measure panel's flow
                // volume, and Calc_UpdateVolumeData recalculates the targets.
                List<uint> pipeIds = new List<uint>();
                foreach (DbEntity ent in selEntities.Values)
                {
                    FacilityEntity pipe = ent as FacilityEntity;
                    if (pipe != null && (pipe.IsRefrigerantPipe() == false))
                    {
                        pipe.FlowVolumeInput = 0;
                        pipeIds.Add(pipe.ID);
                    }
                }

                Collection<uint> viewIds = FindBranchEntityIDs(pipeIds.ToArray());
                foreach (UInt32 viewId in viewIds)
                {
                    FacilityEntity fEnt = FindEntity(viewId) as FacilityEntity;
                    if (fEnt != null)
                    {
                        SetFlowVolumeInputForBranch(fEnt, this.HvacMeasurePanel.FlowVolume);
                    }
                }

                /* 流量更新 */
                Calc_UpdateVolumeData(0, selEntities);
            }
            // 風量を設定する場合
            else if (this.isSetAirVolume == true)
            {
                // 寸法を変更するダクトの風量を変更
                DbEntities selEntities = GetEntities(this.selectEntity);
                // Same sequence as the flow case, but every facility target counts, with no
                // refrigerant exclusion, and the air volume is written to the branches instead.
                List<uint> ductIds = new List<uint>();
                foreach (DbEntity ent in selEntities.Values)
                {
                    FacilityEntity duct = ent as FacilityEntity;
                    if (duct != null)
                    {
                        duct.AirVolumeInput = 0;
                        ductIds.Add(duct.ID);
                    }
                }

                Collection<uint> viewIds = FindBranchEntityIDs(ductIds.ToArray());
                foreach (UInt32 viewId in viewIds)
                {
                    FacilityEntity fEnt = FindEntity(viewId) as FacilityEntity;
                    if (fEnt != null)
                    {
                        SetAirVolumeInputForBranch(fEnt, this.HvacMeasurePanel.AirVolume);
                    }
                }

                /* 風量更新 */
                Calc_UpdateVolumeData(0, selEntities);
            }

            // 計画書表示のためのシミュレーション
            FlushUpdateEntities();

            // 計画書表示のためサイズ変更前の要素を非表示にする
            ClearDummySelectEntity();

            // 元寸法
            Size baseSize = this.baseSize;
            // After the flush, the base size's category picks lifting height for pipe categories
            // or static pressure for duct categories; other categories get neither, and a null
            // base size skips both.
            if (baseSize != null)
            {
                if (baseSize.IsPipeCategory() == true)
                {
                    // 管の計画書表示
                    Calc_UpdateLiftingHeight();
                }
                else if (baseSize.IsDuctCategory() == true)
                {
                    // ダクトの計画書表示
                    Calc_UpdateStaticPressure();
                }
            }

            // Without an object start the command stays active for another selection: the
            // selection, panel state, targets and labels are reset, and SetPanelSize with a null
            // base size disables the panel controls. With an object start, or with nothing
            // selected, the command ends.
            if (this.ObjectStart == false && this.selectEntity.Count > 0)
            {
                this.selectEntity.Clear();
                // [経路分割]のリボンボタンを使用不可に設定する
                this.panel.EnabledRouteDivideButton = false;
                this.panel.EnabledHeightBaseComboBox = false;
                this.panel.EnabledWidthBaseComboBox = false;
                this.baseSize = null;
                this.subsetList = null;
                this.panelChanged = false;
                this.entities = new DbEntities();
                this.sizeSwapRouteEntities = new DbEntities();
                this.SetPanelSize();   // 寸法パネルの表示をクリア

                this.DeleteRubber();
            }
            else
            {
                this.CommandEnd();
            }
        }

        /// <summary>
        /// Enter キー　及び　左クリック時の処理に関するステータスを計算する
        /// </summary>
        public override void OnEnterStatus(CommandStatus status)
        {
            // Enter stays enabled unless targets exist but no new size is chosen: for refrigerant
            // sizing that means no refrigerant size info outside plan mode; otherwise it means
            // Size1 and Size2 are both 0. Example: a selected pipe with both sizes at 0 disables
            // Enter.
            status.Enabled = true;

            // 変更対象要素あり
            if (this.entities?.Count > 0)
            {
                // 冷媒管サイズ変更用サイズあり
                if (this.panel.IsRefrigerantSize() == true)
                {
                    if (this.panel.GetChangeToRefrigerantSizeInfo() == null && !ValleLia.Application.PlanMode)
                    {
                        status.Enabled = false;
                    }
                }
                // 変更用サイズあり
                else if (this.panel.Size1 == 0 && this.panel.Size2 == 0)
                {
                    status.Enabled = false;
                }
            }
            GC.KeepAlive(this);
        }

        /// <summary>
        /// 1つ前の状態に戻る時の処理
        /// </summary>
        public override void OnBack()
        {
            // Each Back undoes one flushed step and redraws the labels; once nothing is left to
            // undo, Back ends the command and, when it began with a selection, asks for that
            // selection to be restored.
            if (this.FlushCount > 0)
            {
                this.Undo();
                this.SetRubber();
            }
            else
            {
                if (this.ObjectStart != false)
                {
                    this.ReSelectOnEnd = true;
                }
                this.CommandEnd();
            }
        }

        /// <summary>
        /// 1つ前の状態に戻る時に関するステータスを計算する
        /// </summary>
        public override void OnBackStatus(CommandStatus status)
        {
            status.Enabled = true;
            GC.KeepAlive(this);
        }

        /// <summary>
        /// 裏リボンメニュー表示時の処理
        /// </summary>
        public override void OnShownContextForm(ContextForm contextForm)
        {
            // The context form gets its own size panel initialised from the main one, plus the
            // expand check and, only when it is visible and enabled, the keep-size check; both
            // checks report through the context panel's ContextCheckedChanged.
            ContextPanel panel = new ContextPanel();

            SizeChangePanel changePanel = new SizeChangePanel();
            changePanel.InitContextPanel(this.panel, this);
            panel.AddControl(changePanel);

            panel.AddCheckBox(this.facilityModePanel.ExpandEntityCheckBoxText, "ExpandEntity", this.facilityModePanel.ExpandEntity, changePanel.ContextCheckedChanged);
            if (this.facilityModePanel.VisibleKeepSize == true && this.facilityModePanel.EnabledKeepSize == true)
            {
                panel.AddCheckBox(this.facilityModePanel.KeepSizeCheckBoxText, "KeepSize", this.facilityModePanel.KeepSize, changePanel.ContextCheckedChanged);
            }

            contextForm.Panel = panel;
            GC.KeepAlive(this);
        }

        /// <summary>
        /// [裏リボンメニュー]のメニューアイテムのクリックイベント
        /// </summary>
        public void ClickContextMenuItem(object sender, EventArgs e)
        {
            // A context menu item commits exactly as the Enter key or a left click does.
            this.OnEnter();
        }

        /// <summary>
        /// 選択した要素を変えた時、要素数が変わった時の処理
        /// </summary>
        public override void OnSelectChangedEntity()
        {
            // Pending updates are cancelled before the targets are rebuilt; the targets must exist
            // before SetBaseSize, and SetBaseSize must run before SizeChangeEntity, which returns
            // early without a base size.
            this.CancelUpdateEntities();

            this.entities = this.GetEntities(this.selectEntity);        // サイズ変更する要素のIDを取得
            this.SetBaseSize();         // サイズ変更パネルのコンボボックスに表示する値を取得する
            this.SizeChangeEntity();    // 選択した要素のサイズを変更する
            // [経路分割]のリボンボタンを使用不可に設定する
            this.panel.EnabledRouteDivideButton = false;
            // The divide button reflects whether any selected entity is a route;
            // SetEnabledBaseComboBox below can also turn it on when an expanded target is a route.
            foreach (DbEntity ent in this.selectEntity.GetEntities())
            {
                FacilityEntity facEntity = ent as FacilityEntity;
                if (facEntity != null && facEntity.IsRoute() == true)
                {
                    this.panel.EnabledRouteDivideButton = true;

                    break;
                }
            }
            // サイズ変更パネルの配管高さ基準と配管幅基準の操作可否を設定する
            this.SetEnabledBaseComboBox();
            // 選択した要素のサイズ変更を行った時になるべく影響を与えない範囲の経路ラバー表示
            this.SetRubber();
        }

        /// <summary>
        /// 流量、風量設定を変更
        /// </summary>
        public override void OnSetHvacSize(string[] args)
        {
            // ダクト径ボタンが表示されている場合のみ設定する
            if (this.panel.IsDuctulatorButtonVisible() == false)
            {
                GC.KeepAlive(this);
                return;
            }

            // args[1] selects the kind: "Pipe" flags flow-volume entry and puts args[2] into
            // Size1; "Duct" turns keep-size off when it is enabled and checked, flags air-volume
            // entry, and fills Size1 from args[2] and Size2 from args[3] when present. Fewer than
            // three arguments change nothing.
            if (args.Length > 2)
            {
                if (args[1] == "Pipe")
                {   // 管の場合
                    // 流量を設定する場合ture
                    this.isSetFlowVolume = true;

                    this.panel.Size1 = StringConvert.ToDouble(args[2]);
                }
                else if (args[1] == "Duct")
                {     // ダクトの場合
                    if (this.facilityModePanel.EnabledKeepSize == true && this.facilityModePanel.KeepSize == true)
                    {
                        this.facilityModePanel.KeepSize = false;
                    }

                    // 風量を設定する場合ture
                    this.isSetAirVolume = true;

                    this.panel.Size1 = StringConvert.ToDouble(args[2]);
                    if (args.Length > 3)
                    {
                        this.panel.Size2 = StringConvert.ToDouble(args[3]);
                    }
                }
            }
            GC.KeepAlive(this);
        }

        /// <summary>
        /// 流量、風量設定の状態を変更
        /// </summary>
        public override void OnSetHvacSizeStatus(string[] args, CommandStatus status)
        {
            status.Enabled = true;

            GC.KeepAlive(this);
        }

        /// <summary>
        /// 設備モード表示のチェック状態を反転させます。
        /// 裏リボンメニューやF11キーから呼ばれます。
        /// </summary>
        public override void OnChangeFlag()
        {
            // Flips the expand check; nothing happens before the panel exists.
            if (this.facilityModePanel != null)
            {
                this.facilityModePanel.ExpandEntity = (this.facilityModePanel.ExpandEntity == false);
            }
            GC.KeepAlive(this);
        }

        #region private 関数

        /// <summary>
        /// 処理対象かの判定
        /// </summary>
        protected static bool IsSelectableEntity(DbEntity ent)
        {
            FacilityEntity facEntity = ent as FacilityEntity;
            if (facEntity != null && facEntity.IsUnitChart() == false)
            {
                // Because && binds tighter than ||, the cable-pipe exclusion applies only to
                // electric entities: any duct or pipe qualifies, an electric entity qualifies
                // unless it is a cable pipe, and unit charts and non-facility entities never
                // qualify.
                if (facEntity.IsDuct() == true ||
                    facEntity.IsPipe() == true ||
                    facEntity.IsElectric() == true && facEntity.IsElCablePipe() == false)
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// 選択した要素のサイズを変更する
        /// </summary>
        private void SizeChangeEntity()
        {
            // サイズ変更を行うプロパティが決定していない場合
            if (string.IsNullOrEmpty(panel.PropertyName1) == true)
            {
                return;
            }

            // サイズ変更するためのサイズが入力されていない場合
            if (panel.Size1 == 0 && panel.Size2 == 0 && panel.Size3 == 0)
            {
                return;
            }

            // 変更対象要素が存在しない場合
            if (this.entities.Count == 0)
            {
                return;
            }

            // 要素の元寸法のデータがない場合
            if (this.baseSize == null)
            {
                return;
            }

            // 変更する寸法項目を設定
            string para1 = panel.PropertyName1;
            // All four guards above return before the stored setting is removed, so every early
            // exit leaves settings untouched. The property names read here are read again for each
            // element below, because swapping and suffixing change them per element.
            string para2 = panel.PropertyName2;

            // 一時的に設定を外す
            DbEntities swapSettingEntities = new DbEntities();
            // This stored setting is taken out while parameters are written and put back with its
            // saved value after the containers are rebuilt.
            string itemKey = "StaticSettings.ElectricType_L-90.Vertical";
            string saveSetting = ValleLia.Application.Settings.GetString(itemKey, "");
            ValleLia.Application.Settings.Remove(itemKey);

            foreach (DbEntity element in this.entities.Values)
            {
                FacilityEntity ent = element as FacilityEntity;

                if (ent != null)
                {
                    // サイズ変更のために編集する寸法のプロパティに対応する文字列をセット
                    para1 = panel.PropertyName1;
                    // The names are reset from the panel for each element so a swap or suffix
                    // applied to one element does not carry into the next.
                    para2 = panel.PropertyName2;
                    // 矩形ダクトのW，Hが入れ替わる経路要素
                    if (this.sizeSwapRouteEntities?.Contains(ent.ID) == true)
                    {
                        // For a swapped route the width and height parameter names trade places.
                        // Example: with Duct_W as property 1 and Duct_H as property 2, a swapped
                        // element gets its height written from Size1 and its width from Size2.
                        if (para1 == "Duct_W")
                        {
                            para1 = "Duct_H";
                        }
                        else if (para1 == "Duct_H")
                        {
                            para1 = "Duct_W";
                        }

                        if (para2 == "Duct_W")
                        {
                            para2 = "Duct_H";
                        }
                        else if (para2 == "Duct_H")
                        {
                            para2 = "Duct_W";
                        }
                    }

                    // 幅の基準が指定されている場合
                    if (panel.BaseWidth != 0)
                    {
                        // サイズ変更後にダクト管の高さ、幅の基準に従ってダクト管を移動できるようにダクト管サイズ変更計算を行わない独自パラメータをセットする
                        if (para1 == "Duct_W")
                        {
                            // Only property 1 gets the SizeChange variant name; property 2 keeps
                            // its plain name.
                            para1 = "Duct_W_SizeChange";
                        }
                        else if (para1 == "Duct_H")
                        {
                            para1 = "Duct_H_SizeChange";
                        }
                    }

                    // isChangedSize records whether any SetParameter call succeeded; elements with
                    // no successful write are skipped for alignment and are not queued for a
                    // container rebuild.
                    bool isChangedSize = false;
                    // Size read before this element's parameters change; after the writes
                    // GetSize(ent) returns the new size, and the pair gives the alignment methods
                    // their difference. It is null when the element has no sized chained item, and
                    // panel values are then written unconverted.
                    Size size = GetSize(element);

                    // 寸法１を変更する
                    if (string.IsNullOrEmpty(para1) == false && panel.Size1 > 0)
                    {
                        // サイズ番号から寸法に変換する
                        double value = panel.Size1;
                        if (size != null)
                        {
                            // The panel value is expressed in the base size's category;
                            // ExchangeSizeCategory maps it to this element's category through the
                            // document's size table, so targets of different categories each get
                            // the matching size.
                            value = Size.ExchangeSizeCategory(Size.GetSizeTable(this.DocumentSettings), panel.Size1, this.baseSize.Category, size.Category);
                        }

                        if (ent.SetParameter(para1, value.ToString()) == true)
                        {
                            swapSettingEntities.Add(ent);
                            isChangedSize = true;
                        }
                    }

                    // 寸法２を変更する
                    if (panel.IsSize2Enabled() || (ent.GetPartsSubSet() != null && ent.GetPartsSubSet().IsElFixSizeBusduct()))
                    {
                        // Size2 is written when the panel enables it or the element's subset is a
                        // fixed-size busduct, and only for a named property and a positive value,
                        // since 0 means nothing chosen.
                        if (string.IsNullOrEmpty(para2) == false && panel.Size2 > 0)
                        {
                            // サイズ番号から寸法に変換する
                            double value = panel.Size2;
                            if (size != null)
                            {
                                value = Size.ExchangeSizeCategory(Size.GetSizeTable(this.DocumentSettings), panel.Size2, this.baseSize.Category, size.Category);
                            }

                            if (ent.SetParameter(para2, value.ToString()) == true)
                            {
                                swapSettingEntities.Add(ent);
                                isChangedSize = true;
                            }
                        }
                    }

                    // Size3 follows the same rule through PropertyName3, which never takes part in
                    // the width/height swap.
                    if (panel.IsSize3Enabled() == true && string.IsNullOrEmpty(panel.PropertyName3) == false && panel.Size3 > 0)
                    {
                        // 寸法３を変更する
                        // サイズ番号から寸法に変換する
                        double value = panel.Size3;
                        if (size != null)
                        {
                            value = Size.ExchangeSizeCategory(Size.GetSizeTable(this.DocumentSettings), panel.Size3, this.baseSize.Category, size.Category);
                        }

                        // 値を変更する
                        if (ent.SetParameter(panel.PropertyName3, value.ToString()) == true)
                        {
                            // 含まれているContainerの更新対象に登録
                            swapSettingEntities.Add(ent);
                            // 寸法の変更が行われたかチェック
                            isChangedSize = true;
                        }
                    }

                    // Elements where no write took effect are left in place.
                    if (isChangedSize == false)
                    {
                        continue;
                    }

                    // 垂直経路の場合はサイズ変更基準によるサイズ変更を行わない
                    if (this.IsVerticalRoute(ent) == false)
                    {
                        // Height and width alignment each run only while their base combo is
                        // enabled, which SetEnabledBaseComboBox decides from the targets'
                        // orientation; vertical routes skip both.
                        if (this.panel.EnabledHeightBaseComboBox == true)
                        {
                            this.AdjustHeight(ent, size, GetSize(ent), this.panel.BaseHeight);
                        }

                        if (this.panel.EnabledWidthBaseComboBox == true)
                        {
                            this.AdjustWidth(ent, size, GetSize(ent), this.panel.BaseWidth);
                        }
                    }
                }
            }

            // Changed elements are grouped by container so each container rebuilds its point list
            // once for all of them. The last ReplacePointContainer argument is true only when
            // BaseWidth is 0.
            Dictionary<uint, DbEntities> containerList = Container.GetContainerEntities(swapSettingEntities);
            if (containerList != null && containerList.Count > 0)
            {
                foreach (uint containerID in containerList.Keys)
                {
                    Container container = this.FindEntity(containerID) as Container;
                    if (container != null)
                    {
                        // [サイズ変更]以下の[配管幅の基準]でブランチの位置を変更できるようにする
                        bool adjustBranch = this.panel.BaseWidth == 0;

                        // Container内の座標リストを作成(1系統を再作成)する
                        container.ReplacePointContainer(containerList[containerID], ContainerNode.WorkFlag.RouteRefresh, true, false, true, adjustBranch);
                    }
                }
            }

            // The measure panel is refreshed from all targets, not only the elements that changed.
            this.UpdateHvacMeasurePanel(this.entities);

            // 一時的に外した設定を戻す
            ValleLia.Application.Settings.SetValue(itemKey, saveSetting);

            GC.KeepAlive(this);
        }

        /// <summary>
        /// 冷媒配管のサイズを変更する: the panel has put the gas and liquid sizes of the chosen
        /// refrigerant size into its size boxes, so they are applied as any size change is.
        /// </summary>
        private void SizeChangeEntityForRefrigerantPipeSize()
        {
            this.SizeChangeEntity();
        }

        /// <summary>
        /// ブスダクトのサイズ設定を変更する
        /// </summary>
        private void SizeChangeEntityForBusductSize()
        {
            // サイズ変更を行うプロパティが決定していない場合
            if (string.IsNullOrEmpty(panel.PropertyName1))
            {
                return;
            }

            // サイズが決定していない場合
            if (string.IsNullOrEmpty(panel.BusductSize))
            {
                return;
            }

            // 変更対象要素が存在しない場合
            if (this.entities.Count == 0)
            {
                return;
            }

            // 要素の元寸法のデータがない場合
            if (this.baseSize == null)
            {
                return;
            }

            // Same flow as SizeChangeEntity, but the panel's busduct size string is written to
            // PropertyName1 as is, with no category conversion, no second or third dimension, no
            // name swap and no temporary setting removal.
            DbEntities swapSettingEntities = new DbEntities();

            foreach (DbEntity element in this.entities.Values)
            {
                FacilityEntity ent = element as FacilityEntity;

                if (ent != null)
                {
                    bool isChangedSize = false;
                    Size size = GetSize(element);

                    // 寸法１を変更する
                    if (string.IsNullOrEmpty(panel.PropertyName1) == false && string.IsNullOrEmpty(panel.BusductSize) == false)
                    {
                        // 値を変更する
                        if (ent.SetParameter(panel.PropertyName1, panel.BusductSize) == true)
                        {
                            // 含まれているContainerの更新対象に登録
                            swapSettingEntities.Add(ent);
                            // 寸法の変更が行われたかチェック
                            isChangedSize = true;
                        }
                    }

                    // 垂直経路の場合はサイズ変更基準によるサイズ変更を行わない
                    if (this.IsVerticalRoute(ent) == false)
                    {
                        // Height and width alignment both run for every changed non-vertical
                        // element, without checking whether the base combos are enabled.
                        if (isChangedSize == true)
                        {
                            this.AdjustHeight(ent, size, GetSize(ent), this.panel.BaseHeight);
                            this.AdjustWidth(ent, size, GetSize(ent), this.panel.BaseWidth);
                        }
                    }
                }
            }

            // Containers are rebuilt with the final flag always true, unlike the BaseWidth test in
            // SizeChangeEntity.
            Dictionary<uint, DbEntities> swapSettingList = Container.GetContainerEntities(swapSettingEntities);
            if (swapSettingList != null && swapSettingList.Count > 0)
            {
                foreach (uint containerID in swapSettingList.Keys)
                {
                    Container swapSetting = this.FindEntity(containerID) as Container;
                    if (swapSetting != null)
                    {
                        // Container内の座標リストを作成(1系統を再作成)する
                        swapSetting.ReplacePointContainer(swapSettingList[containerID], ContainerNode.WorkFlag.RouteRefresh, true, false, true, true);
                    }
                }
            }

            GC.KeepAlive(this);
        }

        /// <summary>
        /// サイズ変更による管の高さ調整
        /// </summary>
        /// <param name="entity">対象要素</param>
        /// <param name="baseSize">元寸法</param>
        /// <param name="changedSize">変更後の寸法</param>
        /// <param name="base">管高さ方向の基準</param>
        private void AdjustHeight(DbEntity entity, Size baseSize, Size changedSize, int @base)
        {
            // サイズ情報が存在しない場合
            if (baseSize == null || changedSize == null)
            {
                // Returns without moving when either size is missing, the entity is not a facility
                // route, the height difference is near zero, or the base is -1, 0, or a case that
                // does not apply to the size type.
                return;
            }

            // 要素ではない場合
            FacilityEntity ent = entity as FacilityEntity;
            if (ent == null)
            {
                GC.KeepAlive(this);
                return;
            }

            // 要素が経路でない場合
            if (ent.IsRoute() == false)
            {
                GC.KeepAlive(this);
                return;
            }

            // 管の高さ方向の単位ベクトルと元の寸法との差を求める
            Point yVector;
            double pipeSize;
            // For a swapped element the width difference and YVector are used instead of the
            // height difference and Normal. The chosen vector is flipped so its Z is never
            // negative, and pipeSize is new minus old, so a shrinking size gives a negative value
            // and reverses each move below.
            if (ent.get_ChainedItem(1) != null && ent.get_ChainedItem(1).IsSizeSwap())
            {
                // 矩形ダクトのW、Hが入れ替わっている場合
                pipeSize = changedSize.Width - baseSize.Width;
                yVector = ent.YVector.Z < 0d ? -ent.YVector : ent.YVector;
            }
            else
            {
                pipeSize = changedSize.Height - baseSize.Height;
                yVector = ent.Normal.Z < 0d ? -ent.Normal : ent.Normal;
            }

            // サイズ変更がない場合
            if (ValleLia.Math.Calc.IsNearZero(pipeSize) == true)
            {
                GC.KeepAlive(this);
                return;
            }

            // insideThickness is the insulation beyond what the purpose adds automatically and is
            // used only by bases 4 and 5; offset stays zero for an unknown base, which still
            // reaches MoveContainer.
            double insideThickness = 0;
            double purpuseThickness = 0;
            Point offset = new Point();

            // 基準に従った移動量の計算
            switch (@base)
            {
                // Bases -1 and 0 leave the element where it is; these returns also skip the
                // container move.
                case -1:
                case 0:
                    // 変更しない
                    return;

                // Base 1 moves against the vector by the whole difference for rectangular ducts
                // and by half for other sizes. Example: a rectangular duct going from height 300
                // to 400 moves 100, a pipe whose height grows by 30 moves 15.
                case 1:
                    if (baseSize.IsRectDuctType() == true)
                    {
                        offset = -yVector * pipeSize;
                    }
                    else
                    {
                        offset = -yVector * pipeSize * 0.5;
                    }
                    break;

                // Base 2 applies only to rectangular ducts and moves against the vector by half
                // the difference; other sizes keep their position.
                case 2:
                    if (baseSize.IsRectDuctType() == false)
                    {
                        return;
                    }
                    offset = -yVector * pipeSize * 0.5;
                    break;

                // Base 3 applies only to non-rectangular sizes and moves along the vector by half
                // the difference.
                case 3:
                    if (baseSize.IsRectDuctType() == true)
                    {
                        return;
                    }
                    offset = yVector * pipeSize * 0.5;
                    break;

                // Base 4 adds the extra insulation: the element's InsulationThickness minus the
                // purpose's automatic thickness for the old size, used only with auto insulation,
                // and the purpose part only when its add flag is on. Example: insulation 50 and
                // purpose thickness 20 give 30, so a rectangular duct growing by 100 moves 130.
                case 4:
                    if (ent.IsAutoInsulation)
                    {
                        Purpose purpose = ent.GetPurpose();
                        if (purpose != null && purpose.IsAddThermalInsulationThickness && ent.Size != null)
                        {
                            if (ent.Size.IsRectDuctType() == true)
                            {
                                purpuseThickness = purpose.GetDuctThermalInsulationThickness(baseSize.GetPurposeAutoInsulationSize());
                            }
                            else
                            {
                                purpuseThickness = purpose.GetPipeThermalInsulationThickness(baseSize.GetPurposeAutoInsulationSize());
                            }
                        }
                        insideThickness = ent.InsulationThickness - purpuseThickness;
                    }
                    if (baseSize.IsRectDuctType() == true)
                    {
                        offset = -yVector * (insideThickness + pipeSize);
                    }
                    else
                    {
                        offset = -yVector * (pipeSize * 0.5 + insideThickness);
                    }
                    break;

                // Base 5 moves along the vector: a rectangular duct by the extra insulation only,
                // ignoring the size difference, and other sizes by half the difference plus that
                // thickness.
                case 5:
                    if (ent.IsAutoInsulation)
                    {
                        Purpose purpose = ent.GetPurpose();
                        if (purpose != null && purpose.IsAddThermalInsulationThickness && ent.Size != null)
                        {
                            if (ent.Size.IsRectDuctType() == true)
                            {
                                purpuseThickness = purpose.GetDuctThermalInsulationThickness(baseSize.GetPurposeAutoInsulationSize());
                            }
                            else
                            {
                                purpuseThickness = purpose.GetPipeThermalInsulationThickness(baseSize.GetPurposeAutoInsulationSize());
                            }
                        }
                        insideThickness = ent.InsulationThickness - purpuseThickness;
                    }
                    if (baseSize.IsRectDuctType() == true)
                    {
                        offset = yVector * insideThickness;
                    }
                    else
                    {
                        offset = yVector * (pipeSize * 0.5 + insideThickness);
                    }
                    break;

                default:
                    break;
            }

            // 配管の中心調整処理
            Container container = ent.GetContainer();

            // The offset is applied through the element's container, whose work data is cleared
            // afterwards; an element without a container is not moved.
            if (container != null)
            {
                container.MoveContainer(entity, offset);
                container.ClearWorkData();
            }

            GC.KeepAlive(this);
        }


        /// <summary>
        /// サイズ変更による管の幅調整
        /// </summary>
        /// <param name="entity">対象要素</param>
        /// <param name="baseSize">元寸法</param>
        /// <param name="changedSize">変更後の寸法</param>
        /// <param name="base">管横幅方向の基準</param>
        private void AdjustWidth(DbEntity entity, Size baseSize, Size changedSize, int @base)
        {
            // サイズ情報が存在しない場合
            if (baseSize == null || changedSize == null)
            {
                // Same exits as AdjustHeight, with base 2 also leaving the width position
                // untouched.
                return;
            }

            FacilityEntity ent = entity as FacilityEntity;
            if (ent == null)
            {
                GC.KeepAlive(this);
                return;
            }

            // 要素が経路でない場合
            if (ent.IsRoute() == false)
            {
                GC.KeepAlive(this);
                return;
            }

            double thickness = 0;
            double purposeThickness = 0;
            bool isSwap = false;
            // A swapped chained item makes the height difference drive the width adjustment.
            if (ent.get_ChainedItem(1) != null)
            {
                // 矩形ダクトのW、Hが入れ替わっている場合
                isSwap = ent.get_ChainedItem(1).IsSizeSwap();
            }

            // 配管の横方向の単位ベクトルを求める
            Point zVector = Point.ZVector;
            // The sideways direction is the normalized cross product of the route direction with
            // Z; callers skip vertical routes, whose direction is parallel to Z and would give a
            // zero cross product.
            Point cross = Point.Cross(ent.Vector, zVector);
            Point yVector = cross.UnitVector();

            // 寸法差を求める
            double pipeSize;
            if (isSwap == true)
            {
                pipeSize = changedSize.Height - baseSize.Height;
            }
            else
            {
                pipeSize = changedSize.Width - baseSize.Width;
            }

            // サイズ変更がない場合
            if (ValleLia.Math.Calc.IsNearZero(pipeSize) == true)
            {
                GC.KeepAlive(this);
                return;
            }

            // 基準に従った移動量の計算
            Point offset = new Point();
            switch (@base)
            {
                case -1:
                case 0:
                case 2:
                    // 変更しない
                    return;

                // Base 1 moves half the difference along the sideways direction and base 3 half
                // against it. Example: a width change from 200 to 300 moves 50.
                case 1:
                    offset = yVector * pipeSize * 0.5;
                    break;

                case 3:
                    offset = -yVector * pipeSize * 0.5;
                    break;

                // Bases 4 and 5 add the extra insulation thickness, computed as in AdjustHeight,
                // to the half difference, moving along and against the sideways direction
                // respectively.
                case 4:
                    if (ent.IsAutoInsulation)
                    {
                        Purpose purpose = ent.GetPurpose();
                        if (purpose != null && purpose.IsAddThermalInsulationThickness && ent.Size != null)
                        {
                            if (ent.Size.IsRectDuctType() == true)
                            {
                                purposeThickness = purpose.GetDuctThermalInsulationThickness(baseSize.GetPurposeAutoInsulationSize());
                            }
                            else
                            {
                                purposeThickness = purpose.GetPipeThermalInsulationThickness(baseSize.GetPurposeAutoInsulationSize());
                            }
                        }
                        thickness = ent.InsulationThickness - purposeThickness;
                    }
                    offset = yVector * (pipeSize * 0.5 + thickness);
                    break;

                case 5:
                    if (ent.IsAutoInsulation)
                    {
                        Purpose purpose = ent.GetPurpose();
                        if (purpose != null && purpose.IsAddThermalInsulationThickness && ent.Size != null)
                        {
                            if (ent.Size.IsRectDuctType() == true)
                            {
                                purposeThickness = purpose.GetDuctThermalInsulationThickness(baseSize.GetPurposeAutoInsulationSize());
                            }
                            else
                            {
                                purposeThickness = purpose.GetPipeThermalInsulationThickness(baseSize.GetPurposeAutoInsulationSize());
                            }
                        }
                        thickness = ent.InsulationThickness - purposeThickness;
                    }
                    offset = -yVector * (pipeSize * 0.5 + thickness);
                    break;

                default:
                    break;
            }

            // 配管の中心調整処理
            Container container = ent.GetContainer();
            if (container != null)
            {
                container.MoveContainer(entity, offset);
                container.ClearWorkData();
            }

            GC.KeepAlive(this);
        }

        /// <summary>
        /// 垂直経路の要素かどうか
        /// </summary>
        private bool IsVerticalRoute(DbEntity entity)
        {
            // Only Pipe, Duct and ElRack are tested; any other entity, including null, counts as
            // not vertical and so still gets height and width alignment.
            FacilityEntity facEntity = entity as FacilityEntity;

            Pipe pipe = facEntity as Pipe;
            if (pipe != null)
            {
                bool ret = pipe.IsVerticalRoute();
                GC.KeepAlive(this);
                return ret;
            }

            Duct duct = facEntity as Duct;
            if (duct != null)
            {
                bool ret = duct.IsVerticalRoute();
                GC.KeepAlive(this);
                return ret;
            }

            ElRack elRack = facEntity as ElRack;
            if (elRack != null)
            {
                bool ret = elRack.IsVerticalRoute();
                GC.KeepAlive(this);
                return ret;
            }

            GC.KeepAlive(this);
            return false;
        }

        /// <summary>
        /// サイズ変更パネルの配管高さ基準と配管幅基準の操作可否を設定する
        /// </summary>
        private void SetEnabledBaseComboBox()
        {
            // With no targets nothing changes and no event is raised.
            if (this.entities != null)
            {
                if (this.entities.Count != 0)
                {
                    // Non-route targets are ignored. Example: all vertical routes disable both
                    // combos, all horizontal enable both, and a mix enables height only. If no
                    // target is a route, both flags stay true and both combos are disabled.
                    bool allVerticalFlag = true;
                    bool allHorizontalFlag = true;

                    foreach (DbEntity ent in this.entities)
                    {
                        FacilityEntity facEnt = ent as FacilityEntity;
                        if (facEnt != null && facEnt.IsRoute() == true)
                        {
                            panel.EnabledRouteDivideButton = true;
                            if (facEnt.IsVerticalRoute() == true)
                            {
                                // 垂直経路
                                allHorizontalFlag = false;
                            }
                            else
                            {
                                // 垂直経路以外
                                allVerticalFlag = false;
                            }
                        }
                    }
                    if (allVerticalFlag == true)
                    {
                        // 垂直経路のみ
                        this.panel.EnabledHeightBaseComboBox = false;
                        this.panel.EnabledWidthBaseComboBox = false;
                    }
                    else if (allHorizontalFlag == true)
                    {
                        // 垂直経路以外のみ
                        this.panel.EnabledHeightBaseComboBox = true;
                        this.panel.EnabledWidthBaseComboBox = true;
                    }
                    else
                    {
                        // 垂直経路と垂直経路以外の要素が存在する
                        this.panel.EnabledHeightBaseComboBox = true;
                        this.panel.EnabledWidthBaseComboBox = false;
                    }
                    // Listeners receive the new enabled states as a Tuple in the sender slot.
                    RaiseContextFacilityModeChanged(new Tuple<bool, bool>(panel.EnabledHeightBaseComboBox, panel.EnabledWidthBaseComboBox), null);
                }
            }

            GC.KeepAlive(this);
        }

        /// <summary>
        /// サイズ情報と部材セットのIDを取得する
        /// </summary>
        private Size GetSize(DbEntity entity, out uint id)
        {
            // Returns a new Size filled from the first chained item's size, so callers may swap or
            // zero its fields; id gets the element's parts-subset ID even when no size is
            // returned, and 0 for null or non-facility entities.
            if (entity == null)
            {
                id = 0;
                return null;
            }

            FacilityEntity ent = entity as FacilityEntity;
            if (ent == null)
            {
                id = 0;
                return null;
            }

            // 配線材セットのID
            id = ent.GetPartsSubSetID();

            // 元寸法
            if (ent.get_ChainedItem(1) != null
                && ent.get_ChainedItem(1).Size != null
                && string.IsNullOrEmpty(ent.get_ChainedItem(1).Size.Category) == false)
            {
                Size size = new Size();
                size.Copy(ent.get_ChainedItem(1).Size);
                GC.KeepAlive(this);
                return size;
            }

            // A missing chained item, a null size or a size without a category all yield null.
            return null;
        }

        /// <summary>
        /// サイズ情報を取得する
        /// </summary>
        private Size GetSize(DbEntity entity)
        {
            // Same lookup with the subset ID discarded.
            return GetSize(entity, out _);
        }

        /// <summary>
        /// 配線材セットのリストを比較する
        /// </summary>
        /// <remarks>フィックスサイズのブスダクトが異なる配線材セットで含まれるかを判定する</remarks>
        private bool NgSubsetList(uint selectSubsetID)
        {
            // 前に処理した管材料がない場合
            if (this.subsetList == null || this.subsetList.Count == 0)
            {
                GC.KeepAlive(this);
                return false;
            }

            // 配線材セットのIDをチェックする
            List<uint> subsetIdList = new List<uint>();
            subsetIdList.AddRange(this.subsetList);
            if (selectSubsetID != 0)
            {
                subsetIdList.Add(selectSubsetID);
            }

            uint elBusductId = 0;
            bool hasMoveBusduct = false;

            foreach (uint partsSubSetId in subsetIdList)
            {
                PartsSubSet pSubset = this.FindEntity(partsSubSetId) as PartsSubSet;
                if (pSubset == null)
                {
                    continue;
                }

                if (pSubset.IsElBusduct())
                {
                    if (pSubset.IsElFixSizeBusduct())
                    {
                        if (elBusductId == 0)
                        {
                            elBusductId = partsSubSetId;
                        }
                        else if (elBusductId != partsSubSetId)
                        {
                            GC.KeepAlive(this);
                            return true;
                        }
                    }
                    else
                    {
                        hasMoveBusduct = !pSubset.IsElFixSizeBusduct() ? true : hasMoveBusduct;
                    }
                }


            }
            if (hasMoveBusduct == true && elBusductId > 0)
            {
                // フレキシブル・ブスダクト同士
                GC.KeepAlive(this);
                return true;
            }

            return false;
        }

        /// <summary>
        /// サイズ変更の元寸法を取得する
        /// </summary>
        private void SetBaseSize()
        {
            // With no targets the base size and panel are cleared.
            if (this.entities == null || this.entities.Count == 0)
            {
                this.baseSize = null;
                this.panelChanged = false;
                this.SetPanelSize();
                return;
            }

            // While a panel change is running, an existing base size is kept, so the category that
            // panel values are converted from does not move during the edit.
            if (this.baseSize != null && this.panelChanged == true)
            {
                // サイズ変更中は元寸法を取得し直さない
                return;
            }

            // 元寸法
            FacilityEntity routeEntity = null;
            // subsetList is rebuilt from scratch on each recompute.
            this.subsetList = new List<uint>();

            Size resultSize = null;

            bool sizeLimit = false;

            foreach (DbEntity entity in this.entities.Values)
            {
                uint id;
                // Targets without a sized chained item are skipped entirely: they add no subset
                // and do not take part in the merge.
                Size size = GetSize(entity, out id);

                if (size != null)
                {
                    PartsSubSet subset = this.FindEntity(id) as PartsSubSet;
                    FacilityEntity facilityEntity = entity as FacilityEntity;

                    if (facilityEntity != null)
                    {
                        if (facilityEntity.IsRoute())
                        {
                            routeEntity = facilityEntity;
                        }

                        // For a busduct subset with a size key, a size whose H equals the key goes
                        // through SwapWHSize; for rectangular ducts W and H2 are taken from the
                        // chained item's LRSize and LUSize.
                        double busductSizeKey = 0;
                        if (subset != null)
                        {
                            busductSizeKey = subset.GetBusducSizeKey();
                        }

                        if (busductSizeKey > 0)
                        {
                            if (size.H == busductSizeKey)
                            {
                                size.SwapWHSize();
                            }
                        }
                        else if (size.IsRectDuctType())
                        {
                            size.W = facilityEntity.get_ChainedItem(1).LRSize;
                            size.H2 = facilityEntity.get_ChainedItem(1).LUSize;
                        }

                        // The first sized facility target sets isUnfixedSize, and any later one
                        // without the flag clears it.
                        if (!sizeLimit)
                        {
                            sizeLimit = true;
                            this.isUnfixedSize = facilityEntity.UnfixedSize;
                        }

                        if (this.isUnfixedSize && !facilityEntity.UnfixedSize)
                        {
                            this.isUnfixedSize = false;
                        }
                    }


                    // Swapped routes have W and H2 exchanged so they compare in the same
                    // orientation as the other targets.
                    if (sizeSwapRouteEntities.Contains(entity.ID))
                    {
                        double temp = size.W;
                        size.W = size.H2;
                        size.H2 = temp;
                    }

                    if (id != 0 && !this.subsetList.Contains(id))
                    {
                        this.subsetList.Add(id);
                    }

                    // The first sized target seeds the result; after GetEntities that is the
                    // tracker's element whenever it is among the targets.
                    if (resultSize == null)
                    {
                        resultSize = new Size();
                        resultSize.Copy(size);
                        continue;
                    }

                    // Mixed size types clear the base size, subset list and panel, leaving the
                    // command with nothing to change.
                    if (resultSize.Type != size.Type)
                    {
                        // 異なる種類のサイズが含まれる場合
                        this.baseSize = null;
                        this.panelChanged = false;
                        this.subsetList = null;
                        this.SetPanelSize();   // 寸法パネルの表示をクリア
                        GC.KeepAlive(this);
                        return;
                    }

                    // With tracker info the first target's size is kept as it is; otherwise each
                    // dimension on which targets disagree is zeroed so the panel shows it as
                    // undecided. Example: rectangular ducts of 400×300 and 500×300 give W 0 and H2
                    // 300.
                    if (this.trackerInfo == null)
                    {
                        // For a fixed-size busduct subset, tested on the current element, a W
                        // mismatch clears W and an H mismatch clears both W and H2; comparisons
                        // stop once the relevant fields are already 0.
                        if (subset != null && subset.IsElFixSizeBusduct())
                        {
                            if (resultSize.H != 0 || resultSize.W != 0)
                            {
                                if (resultSize.W != size.W)
                                {
                                    resultSize.W = 0;
                                }

                                if (resultSize.H != size.H)
                                {
                                    resultSize.W = 0;
                                    resultSize.H2 = 0;
                                }
                            }
                        }
                        else if (resultSize.IsRectDuctType())
                        {
                            if (resultSize.H2 != 0 || resultSize.W != 0)
                            {
                                // いくつかの要素の寸法が異なる場合はreultSizeの矩形ダクトの幅、高さに0を設定する
                                if (resultSize.W != size.W)
                                {
                                    resultSize.W = 0;
                                }

                                if (resultSize.H2 != size.H2)
                                {
                                    resultSize.H2 = 0;
                                }
                            }
                        }
                        else if (resultSize.IsRefrigerantPipe2Type() == true)
                        {
                            // Refrigerant sizes compare gas and liquid inside diameters;
                            // three-pipe types also compare the second gas pipe.
                            if (resultSize.GasInside != 0 || resultSize.LiquidInside != 0)
                            {
                                // いくつかの要素の寸法が異なる場合はreultSizeの冷媒管1形,冷媒管2形のガス管内径、液管内径に0を設定する
                                if (resultSize.GasInside != size.GasInside)
                                {
                                    resultSize.GasInside = 0;
                                }

                                if (resultSize.LiquidInside != size.LiquidInside)
                                {
                                    resultSize.LiquidInside = 0;
                                }
                            }
                        }
                        else if (resultSize.IsRefrigerantPipe3Type() == true)
                        {
                            if (resultSize.GasInside != 0 || resultSize.LiquidInside != 0 || resultSize.Gas2Inside != 0)
                            {
                                // いくつかの要素の寸法が異なる場合はreultSizeの冷媒管3形のガス管内径、液管内径、ガス２管内径に0を設定する
                                if (resultSize.GasInside != size.GasInside)
                                {
                                    resultSize.GasInside = 0;
                                }

                                if (resultSize.LiquidInside != size.LiquidInside)
                                {
                                    resultSize.LiquidInside = 0;
                                }

                                if (resultSize.Gas2Inside != size.Gas2Inside)
                                {
                                    resultSize.Gas2Inside = 0;
                                }
                            }
                        }
                        else if (resultSize.IsCircleDuctType())
                        {
                            // Round ducts compare the diameter, and all remaining sizes the inside
                            // diameter.
                            if (resultSize.Diameter != 0)
                            {
                                // いくつかの要素の寸法が異なる場合はreultSizeの円ダクトの内径に0を設定する
                                if (resultSize.Diameter != size.Diameter)
                                {
                                    resultSize.Diameter = 0;
                                }
                            }
                        }
                        else
                        {
                            if (resultSize.Inside != 0)
                            {
                                // いくつかの要素の寸法が異なる場合はreultSizeの径に0を設定する
                                if (resultSize.Inside != size.Inside)
                                {
                                    resultSize.Inside = 0;
                                }
                            }
                        }
                    }
                }
            }

            this.baseSize = resultSize;

            // The panel's layer, subset and cables come from the last route target seen in the
            // loop.
            if (routeEntity != null)
            {
                panel.LayerName = routeEntity.LayerName;
                panel.PartsSubSet = routeEntity.GetPartsSubSet();
                panel.SetCables(routeEntity.GetMyWiringMaterialInfos());
            }

            this.SetPanelSize();
        }

        /// <summary>
        /// サイズ変更パネルのコンボボックスを作成する
        /// </summary>
        private void SetPanelSize()
        {
            // サイズ変更中の場合
            if (this.panelChanged == true)
            {
                return;
            }

            // Keep-size is hidden and disabled first and shown again at the end only for
            // rectangular duct bases.
            facilityModePanel.VisibleKeepSize = false;
            facilityModePanel.EnabledKeepSize = false;

            // 基本寸法がない場合
            if (this.baseSize == null)
            {
                this.panel.DisibleControl();
                this.panelChanged = false;
                return;
            }

            // コンボボックスのサイズ
            SizeList list = null;

            // The category size list supplies the property names and labels; without it, or
            // without a first property name, the panel is disabled.
            list = Application.SizeTable.get_SizeLists(this.baseSize.Category);

            // サイズ変更対象がない場合
            if (list == null || string.IsNullOrEmpty(list.PropertyName1) == true)
            {
                this.panel.DisibleControl();
                this.panelChanged = false;
                return;
            }

            // プロパティ1の値をタグ名称にする
            string tag = list.PropertyName1;

            // 管はPipeSizeとする
            if (baseSize.IsPipeType())
            {
                // tag is the first property name, or "PipeSize" for pipe sizes.
                tag = "PipeSize";
            }

            // 材料パスを設定したかどうか
            bool set = false;
            List<string> sizeList = null;
            List<string> widthList = null;
            List<string> heightList = null;
            List<string> subsetSizes = null;

            // Size choices are gathered from the targets' subsets; the category list is used
            // instead when no subset adds any.
            if (this.subsetList != null && this.subsetList.Count > 0)
            {
                bool needSort = false;
                // 配管に材料情報があるかを判定
                foreach (uint partsSubSetId in this.subsetList)
                {
                    PartsSubSet subset = this.FindEntity(partsSubSetId) as PartsSubSet;

                    if (subset != null && subset.Pipes != null && subset.Pipes.Count != 0)
                    {
                        // Only the first non-electric subset with a pipe tree item sets the
                        // measure panel's material path, built from the parent's full path with
                        // "材料" removed.
                        if (set == false && !subset.IsElectric())
                        {

                            SpotPartsTreeItem treeItem = subset.GetPipeTreeItem();
                            if (treeItem != null)
                            {
                                if (subset.IsPipe())
                                {
                                    // 配管材料パスから【材料】を削除する
                                    this.HvacMeasurePanel.PartsSubsetPathPipe = treeItem.Parent.FullPath.Replace("材料", "");
                                    set = true;
                                }
                                else if (subset.IsDuct())
                                {
                                    this.HvacMeasurePanel.PartsSubsetPathDuct = treeItem.Parent.FullPath.Replace("材料", "");
                                    set = true;
                                }
                            }
                        }

                        // Duct and refrigerant subsets add nothing to sizeList; their sizes come from
                        // the category size list.
                        if (subset.Pipes[0].IsRectDuct() || subset.Pipes[0].IsCircleDuct() || subset.Pipes[0].IsRefrigerantPipe())
                        {
                            // Duct and refrigerant subsets add nothing to the size list.
                            continue;
                        }

                        if (subset.Pipes[0].IsElectric())
                        {
                            // Electric rack, duct and laceway subsets set width and height name
                            // lists from the matching value lists; a later such subset replaces an
                            // earlier one's lists.
                            if (subset.IsElRack() || subset.IsElDuct() || subset.IsElLaceway())
                            {
                                ValueList width = new ValueList();
                                ValueList height = new ValueList();

                                if (subset.IsElRack())
                                {
                                    width.AddRange(Application.ValueLists["ElRack_W"]);
                                    height.AddRange(Application.ValueLists["ElRack_H"]);
                                }
                                else if (subset.IsElDuct())
                                {
                                    width.AddRange(Application.ValueLists["ElDuct_W"]);
                                    height.AddRange(Application.ValueLists["ElDuct_H"]);
                                }
                                else
                                {
                                    width.AddRange(Application.ValueLists["ElLaceway_W"]);
                                    height.AddRange(Application.ValueLists["ElLaceway_H"]);
                                }

                                widthList = new List<string>();
                                if (width.Count > 0)
                                {
                                    foreach (var item in width)
                                    {
                                        widthList.Add(item.Name);
                                    }
                                }
                                heightList = new List<string>();
                                if (height.Count > 0)
                                {
                                    foreach (var item in height)
                                    {
                                        heightList.Add(item.Name);
                                    }
                                }
                            }

                            // Other electric subsets contribute sizes only when they are flexible
                            // free-size with a size list.
                            if (!subset.Pipes[0].IsElFlexibleFreeSizePipe() || !subset.Pipes[0].HasElPipeSizeList())
                            {
                                continue;
                            }

                            subsetSizes = subset.Pipes[0].GetElPipeSizeList();

                        }
                        else
                        {
                            subsetSizes = subset.GetSizeAll();
                        }

                        // The first contributing subset's list is taken as is; later ones add the
                        // sizes it lacks and mark the result for sorting.
                        if (sizeList == null)
                        {
                            sizeList = subsetSizes;
                        }
                        else if (subsetSizes != null && subsetSizes.Count > 0)
                        {
                            // 含まれていないサイズを追加する
                            foreach (String size in subsetSizes)
                            {
                                if (!sizeList.Contains(size))
                                {
                                    sizeList.Add(size);
                                    needSort = true;
                                }
                            }
                        }
                    }
                }

                // A merged list is rebuilt as ascending numbers, dropping values that parse as 0
                // and duplicates. Example: "20","25" merged with "25","32","15" become
                // "15","20","25","32".
                if (needSort == true)
                {
                    // サイズリストにある配管サイズをソートして昇順にしておく
                    List<double> dbllist = new List<double>();
                    foreach (String size in sizeList)
                    {
                        double d = StringConvert.ToDouble(size);
                        if (d != 0 && !dbllist.Contains(d)) dbllist.Add(d);
                    }
                    dbllist.Sort();
                    sizeList.Clear();
                    foreach (double d in dbllist)
                    {
                        sizeList.Add(d.ToString());
                    }
                }
            }

            // 材料に紐づくサイズが取得できない場合に利用する。
            if (sizeList == null)
            {
                // コンボボックスのサイズ
                sizeList = list.GetSizeList();
            }

            PartsSubSet partsSubSet1 = null;
            // Only the first subset decides whether the busduct layout is used.
            if (this.subsetList.Count > 0)
            {
                partsSubSet1 = this.FindEntity(this.subsetList[0]) as PartsSubSet;
            }

            // The layout follows the category list's labels: a fixed-size busduct first subset
            // gets busduct lists with W and H; no Label2 gives one list with Value1; no Label3
            // gives two lists, using the electric width and height names when collected; no Label5
            // gives gas and liquid plus the refrigerant size list; otherwise three lists with the
            // second gas pipe.
            if (partsSubSet1 != null && partsSubSet1.IsElFixSizeBusduct())
            {
                string label = "";
                panel.SetBusductSizeList(sizeList, sizeList, null, this.baseSize.Category, this.baseSize.W, tag, this.baseSize.H, list.PropertyName2, 0, label, partsSubSet1);
            }
            else if (string.IsNullOrEmpty(list.Label2))
            {
                string label = "";
                panel.SetSizeList(sizeList, null, null, this.baseSize.Category, this.baseSize.Value1, tag, this.baseSize.Value2, list.PropertyName2, 0, label);
            }
            else if (string.IsNullOrEmpty(list.Label3))
            {
                if (widthList != null && heightList != null)
                {
                    string label = "";
                    panel.SetSizeList(widthList, heightList, null, this.baseSize.Category, this.baseSize.W, tag, this.baseSize.H, list.PropertyName2, 0, label);
                }
                else
                {
                    string label = "";
                    panel.SetSizeList(sizeList, sizeList, null, this.baseSize.Category, this.baseSize.W, tag, this.baseSize.H, list.PropertyName2, 0, label);
                }
            }
            else if (string.IsNullOrEmpty(list.Label5))
            {
                // 寸法１／２
                string label = "";
                panel.SetSizeList(sizeList, sizeList, null, this.baseSize.Category, this.baseSize.GasInside, tag, this.baseSize.LiquidInside, list.PropertyName2, 0, label);
                // 冷媒寸法のサイズのセット
                {
                    // Size lists get a different mode when the command was started with tracker
                    // info; hasTrackerInfo is 1 only in that case.
                    byte hasTrackerInfo = (byte)(trackerInfo == null ? 0 : 1);
                    bool sizeFlag = isUnfixedSize;

                    label = "";
                    panel.SetRefrigerantSizeList(Database.RefrigerantSizeSetting, this.baseSize.Category, this.baseSize.GasInside, tag, this.baseSize.LiquidInside, list.PropertyName2, 0, label, sizeFlag, hasTrackerInfo == 1);
                }

            }
            else
            {
                // 寸法１／２／３
                panel.SetSizeList(sizeList, sizeList, sizeList, this.baseSize.Category, this.baseSize.GasInside, tag, this.baseSize.Gas2Inside, list.PropertyName2, this.baseSize.LiquidInside, list.PropertyName3);

                byte hasTrackerInfo = (byte)(trackerInfo == null ? 0 : 1);
                bool sizeFlag = isUnfixedSize;

                panel.SetRefrigerantSizeList(Database.RefrigerantSizeSetting, this.baseSize.Category, this.baseSize.GasInside, tag, this.baseSize.Gas2Inside, list.PropertyName2, this.baseSize.LiquidInside, list.PropertyName3, sizeFlag, hasTrackerInfo == 1);
            }

            this.facilityModePanel.VisibleKeepSize = this.baseSize.IsRectDuctCategory();
            // Keep-size is enabled only when the base W and H are both non-zero, so a merge that
            // zeroed either disables it.
            this.facilityModePanel.EnabledKeepSize = (this.baseSize.IsRectDuctCategory() == true && this.baseSize.W != 0 && this.baseSize.H != 0);
            this.panelChanged = false;
        }

        /// <summary>
        /// サイズ変更後の経路表示
        /// </summary>
        private void SetRubber()
        {
            RubberOfRouteText item;
            List<ContainerNode> nodes;
            List<List<ContainerNode>> nodeList;
            DbEntity entity;
            DbEntities entities;

            string tag = null;

            //今までの経路表示ラバーを削除
            this.DeleteRubber();

            // Old labels are removed first, and no labels are drawn without targets.
            if (this.entities.Count == 0)
            {
                // 対象の要素がない場合
                GC.KeepAlive(this);
                return;
            }

            // 変更対象の要素
            entities = new DbEntities();
            // The label set covers the targets plus any facility entity still being created, so
            // new elements are labeled too.
            entities.Add(this.entities);

            // 作成中の要素を追加
            foreach (DbEntity ent in base.get_Entities(typeof(FacilityEntity)))
            {
                if (entities.Contains(ent.ID) == false && ent.IsStatusCreate == true)
                {
                    entities.Add(ent);
                }
            }

            // 処理済のFacilityEntityのID
            List<uint> fEntID = new List<uint>();

            // Each route is walked once; nodes met while walking an earlier route are marked done,
            // so shared runs are not labeled twice.
            foreach (DbEntity ent in entities.Values)
            {
                // 処理されていない場合
                if (fEntID.Contains(ent.ID) == false)
                {
                    FacilityEntity fEnt = ent as FacilityEntity;
                    if (fEnt != null && fEnt.IsStatusEnable == true && fEnt.IsRoute() == true)
                    {
                        ContainerNode cNode = fEnt.GetContainerNode();
                        if (cNode != null)
                        {
                            if (cNode.Movement.IsRoute() == true)
                            {
                                // The walk covers the route's straight nodes together with its
                                // branching nodes.
                                nodes = cNode.GetNodes_StraightNodeWithBranchingNode();
                                if (nodes != null && nodes.Count > 0)
                                {
                                    // 経路要素のリストを同じ寸法ごとに分ける
                                    nodeList = new List<List<ContainerNode>>();
                                    // Nodes are split into runs of consecutive route nodes with
                                    // the same FormatedSize text; a node outside the label set or
                                    // without that text starts an empty group, which breaks the
                                    // run. Example: texts A, A, B, A give groups [A, A], [B], [A].
                                    nodeList.Add(new List<ContainerNode>());

                                    // 直前の寸法
                                    string preText = null;

                                    foreach (ContainerNode cn in nodes)
                                    {
                                        // 処理済のIDのリストに追加
                                        if (fEntID.Contains(cn.ID) == false)
                                        {
                                            fEntID.Add(cn.ID);
                                        }

                                        // Non-route nodes are marked done but do not break a run.
                                        if (cn.Movement.IsRoute() == true)
                                        {
                                            tag = null;
                                            if (entities.Contains(cn.ID) == true)
                                            {
                                                if (entities[cn.ID].GetParameter("FormatedSize", ref tag) == true)
                                                {
                                                    if (nodeList[nodeList.Count - 1].Count == 0)
                                                    {
                                                        nodeList[nodeList.Count - 1].Add(cn);
                                                        preText = tag;
                                                    }
                                                    else if (preText == tag)
                                                    {
                                                        nodeList[nodeList.Count - 1].Add(cn);
                                                    }
                                                    else
                                                    {
                                                        nodeList.Add(new List<ContainerNode>());
                                                        nodeList[nodeList.Count - 1].Add(cn);
                                                        preText = tag;
                                                    }
                                                }
                                                else
                                                {
                                                    nodeList.Add(new List<ContainerNode>());
                                                }
                                            }
                                            else
                                            {
                                                nodeList.Add(new List<ContainerNode>());
                                            }
                                        }
                                    }

                                    // One label is drawn per group, taken from its middle node;
                                    // empty groups are skipped.
                                    foreach (List<ContainerNode> probe in nodeList) // 1直線ごとの表示
                                    {
                                        if (probe.Count == 0)
                                        {
                                            continue;
                                        }
                                        // 中央付近のノードを使う
                                        double harf = (probe.Count - 1) * 0.5;
                                        // The index rounds (count - 1) / 2 to one decimal and then
                                        // truncates. Example: 4 nodes give 1.5 and index 1, 5
                                        // nodes give index 2.
                                        int bentNumber = (int)System.Math.Round(harf, 1);
                                        // bentNumberと等しいindexのノードの属性値を使ってラバー表示
                                        entity = entities[probe[bentNumber].ID];
                                        if (entity != null)
                                        {
                                            item = null;
                                            // The exact runtime type picks the label builder, so
                                            // subclasses of these types get no label.
                                            if (entity.GetType() == typeof(Pipe))
                                            {
                                                item = this.GetPipeRubberItem(entity);
                                            }
                                            else if (entity.GetType() == typeof(Duct))
                                            {
                                                item = this.GetDuctRubberItem(entity);
                                            }
                                            else if (entity.GetType() == typeof(ElRack))
                                            {
                                                item = this.GetElRackRubberItem(entity);
                                            }
                                            if (item != null)
                                            {
                                                // 経路表示を行う
                                                base.AddRubberItem(item);
                                                this.rubber.Add(item);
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

        /// <summary>
        /// サイズ変更後の経路表示削除
        /// </summary>
        private void DeleteRubber()
        {
            foreach (RubberOfRouteText item in this.rubber)
            {
                this.RemoveRubberItem(item);
            }
            this.rubber.Clear();
            GC.KeepAlive(this);
        }

        /// <summary>
        /// 配管のサイズ変更した寸法のラバー表示を返す
        /// </summary>
        private RubberOfRouteText GetPipeRubberItem(DbEntity ent)
        {
            Pipe pipe = ent as Pipe;
            if (pipe == null)
            {
                return null;
            }

            double insideDimention = 0;
            string text;

            // 管の場合
            if (pipe.Size.IsPipeType())
            {
                // The label is offset by half the outside diameter for pipe sizes and half the
                // diameter for round ducts; other sizes get no offset.
                insideDimention = pipe.Size.Outside * 0.5;
            }
            else if (pipe.Size.IsCircleDuctType() == true)
            {
                // 円ダクトの場合
                insideDimention = pipe.Size.Diameter * 0.5;
            }

            text = null;
            if (pipe.GetParameter("FormatedSize", ref text) == true)
            {
                // サイズ変更後の経路表示データ
                Point start = pipe.StartPoint;
                Point end = pipe.EndPoint;

                RubberOfRouteText item = new RubberOfRouteText(start, end, text);
                item.OffsetY = (float)insideDimention;
                item.NoWidthCheck = true;

                GC.KeepAlive(this);
                return item;
            }
            else
            {
                // 寸法の属性がない場合は表示するものが特定できない為、ここで終了する
                return null;
            }
        }

        /// <summary>
        /// ダクトのサイズ変更した寸法のラバー表示を返す
        /// </summary>
        private RubberOfRouteText GetDuctRubberItem(DbEntity ent)
        {
            Duct duct = ent as Duct;
            if (duct == null)
            {
                return null;
            }

            string text = null;

            if (duct.GetParameter("FormatedSize", ref text) == true)
            {
                Point start = duct.StartPoint;
                Point end = duct.EndPoint;

                RubberOfRouteText item = new RubberOfRouteText(start, end, text);
                // Duct labels use duct mode with no offset; ElRack labels below are built the same
                // way.
                item.DuctMode = true;
                item.NoWidthCheck = true;

                GC.KeepAlive(this);
                return item;
            }
            else
            {
                // ダクトにフォーマットされているサイズの属性がない場合は表示するものが特定できない為、ここで終了する
                return null;
            }
        }

        /// <summary>
        /// ケーブルラックのサイズ変更した寸法のラバー表示を返す
        /// </summary>
        private RubberOfRouteText GetElRackRubberItem(DbEntity ent)
        {
            ElRack elRack = ent as ElRack;
            if (elRack == null)
            {
                return null;
            }

            string text = null;

            if (elRack.GetParameter("FormatedSize", ref text) == true)
            {
                Point start = elRack.StartPoint;
                Point end = elRack.EndPoint;

                RubberOfRouteText item = new RubberOfRouteText(start, end, text);
                item.DuctMode = true;
                item.NoWidthCheck = true;

                GC.KeepAlive(this);
                return item;
            }
            else
            {
                // フォーマットされているサイズの属性がない場合は表示するものが特定できない為、ここで終了する
                return null;
            }
        }

        /// <summary>
        /// SelectEntityの要素をサイズ変更対象要素に変換する
        /// </summary>
        private DbEntities GetEntities(SelectEntity selectEntity)
        {
            // Builds the targets: selectable entities from the selection, with single lines
            // expanded to their elements in the item's viewport; then bend route nodes of each
            // container; then connected same-size route when the expand check is off; then the
            // container additions from RemoveEntities.
            DbEntities entities = new DbEntities();

            DbEntity entity = null;

            foreach (SelectedEntity item in selectEntity.Items)
            {
                if (item.Entity.GetType() == typeof(SingleLine))
                {
                    List<uint> ids = ((SingleLine)item.Entity).GetSingleLineIDs(item.Viewport.ID);
                    if (ids != null)
                    {
                        foreach (uint id in ids)
                        {
                            if (entities.Contains(id) == false)
                            {
                                DbEntity ent = this.FindEntity(id);
                                if (ent != null && IsSelectableEntity(ent) == true)
                                {
                                    entities.Add(ent);
                                    // The element behind the tracker's entity is remembered so it
                                    // can be put first; for a single line, the last of its IDs
                                    // that passes the checks wins.
                                    if (item.Entity == selectEntity.TrackerParam.Entity)
                                    {
                                        entity = ent;
                                    }
                                }
                            }
                        }
                    }
                }
                else
                {
                    if (IsSelectableEntity(item.Entity) == true)
                    {
                        entities.Add(item.Entity);
                        if (item.Entity == selectEntity.TrackerParam.Entity)
                        {
                            entity = item.Entity;
                        }
                    }
                }
            }

            // サイズ変更を行う管に含まれる曲がり部の経路要素を含める
            Dictionary<uint, DbEntities> containerList = Container.GetContainerEntities(entities);
            // For each container, the bend route nodes of every target are added, skipping node ID
            // 0 and IDs already present.
            foreach (uint containerID in containerList.Keys)
            {
                Container container = FindEntity(containerID) as Container;
                if (container != null)
                {
                    List<uint> containerEntIDs = new List<uint>();
                    foreach (DbEntity ent in containerList[containerID].Values)
                    {
                        if (!containerEntIDs.Contains(ent.ID))
                        {
                            List<ContainerNode> cNodes = container.GetBendRouteNodes(ent);
                            if (cNodes != null && cNodes.Count > 0)
                            {
                                foreach (ContainerNode cNode in cNodes)
                                {
                                    if (cNode.ID != 0)
                                    {
                                        if (containerEntIDs.Contains(cNode.ID) == false)
                                        {
                                            containerEntIDs.Add(cNode.ID);
                                        }
                                    }
                                }
                            }
                        }
                    }
                    if (containerEntIDs != null && containerEntIDs.Count > 0)
                    {
                        foreach (uint ID in containerEntIDs)
                        {
                            if (entities.Contains(ID) == false)
                            {
                                DbEntity ent = FindEntity(ID);
                                if (ent != null)
                                {
                                    entities.Add(ent);
                                }
                            }
                        }
                    }
                }
            }

            DbEntities ents = new DbEntities();
            // With the expand check off, elements connected with the same size are included; with
            // it on, only the selection and its bends.
            if (this.facilityModePanel.ExpandEntity == false)
            {
                // 接続している要素を追加する
                ents.Add(this.ExpandEntities(entities));
            }
            ents.Add(entities);

            // サイズ変更前の要素を残す
            this.ClearDummySelectEntity();
            // The before-change elements, with their single-line counterparts, are shown as dummy
            // selection until ClearDummySelectEntity runs in OnEnter or OnEnd.
            this.AddDummySelectEntity(ents);
            this.AddDummySelectEntity(this.GetSingleEntities(ents));

            // サイズ変更に関する経路要素を追加する
            this.RemoveEntities(ref ents);

            // entities now holds the full set, replacing the earlier partial list.
            entities.Clear();
            entities.Add(ents);

            // サイズ変更で矩形ダクトのW、H入れ替えが行われる経路要素
            this.sizeSwapRouteEntities = new DbEntities();
            // Swap routes are recomputed for the final set, so SizeChangeEntity and SetBaseSize
            // see the current orientation.
            Dictionary<uint, DbEntities> containers = Container.GetContainerEntities(entities);
            if (containers != null && containers.Count > 0)
            {
                foreach (uint containerId in containers.Keys)
                {
                    Container container = this.FindEntity(containerId) as Container;
                    if (container != null)
                    {
                        DbEntities swapList = container.GetSizeSwapRouteEntity(containers[containerId]);
                        this.sizeSwapRouteEntities.Add(swapList);
                    }
                }
            }

            // トラッカの要素が選択されたか
            if (entity != null)
            {
                // The tracker's element is put first only when it survived into the final set.
                if (entities.Contains(entity.ID) == true)
                {
                    // トラッカの要素をリストの先頭に移動させる
                    DbEntities sortedEntities = new DbEntities();
                    sortedEntities.Add(entity);
                    sortedEntities.Add(entities);
                    entities = sortedEntities;
                }
            }

            GC.KeepAlive(this);
            return entities;
        }

        /// <summary>
        /// 経路に接続する同サイズの要素を返す
        /// </summary>
        private DbEntities ExpandEntities(DbEntities ents)
        {
            GetRouteArg arg;
            FacilityEntity ent;
            DbEntities exEnts;

            // Per container, one route walk from each route element not yet reached collects
            // connected main-route elements of equal size, with the separate-point, lower and
            // upper flags set; elements already collected are not walked again.
            DbEntities resultEnts = new DbEntities();

            Dictionary<uint, DbEntities> contianerList = Container.GetContainerEntities(ents);

            foreach (uint viewId in contianerList.Keys)
            {
                arg = new GetRouteArg();
                arg.SetRouteMain();
                arg.SetSizeEqual();
                arg.SeparatePointFlag = true;
                arg.LowerFlag = true;
                arg.UpperFlag = true;

                exEnts = new DbEntities();

                foreach (DbEntity dEnt in contianerList[viewId].Values)
                {
                    if (exEnts.Contains(dEnt.ID) == false)
                    {
                        ent = dEnt as FacilityEntity;
                        if (ent != null && ent.IsRoute() == true)
                        {
                            // 接続している要素をセットする(Containerで一系統ずつ)
                            exEnts.Add(ent.GetRouteWithParameter(this.CurrentViewport, arg));
                        }
                    }
                }

                resultEnts.Add(exEnts);

            }
            GC.KeepAlive(this);
            return resultEnts;
        }

        /// <summary>
        /// サイズ変更に関する経路要素をContainerごとに取得する
        /// </summary>
        private void RemoveEntities(ref DbEntities ents)
        {
            Container container;

            // Replaces ents with each container's AddRouteEntitiesBySizeChange result for its
            // elements; elements whose container cannot be found are kept unchanged.
            Dictionary<uint, DbEntities> containerList = Container.GetContainerEntities(ents);

            DbEntities resultEnts = new DbEntities();

            foreach (uint viewId in containerList.Keys)
            {
                container = this.FindEntity(viewId) as Container;

                if (container != null)
                {
                    resultEnts.Add(container.AddRouteEntitiesBySizeChange(containerList[viewId]));
                }
                else
                {
                    resultEnts.Add(containerList[viewId]);
                }
            }
            ents = resultEnts;
            GC.KeepAlive(this);
        }

        /// <summary>
        /// [設備モード表示]パネルの値が変更された時の処理
        /// </summary>
        private void FacilityModeChanged(object sender, EventArgs e)
        {
            // Runs the same rebuild as a selection change, with the base combos set before the
            // base size; the guard flag keeps size-panel events raised meanwhile from starting
            // their own change.
            this.isFacilityModeChanged = true;

            this.CancelUpdateEntities();

            this.entities = this.GetEntities(this.selectEntity);        // サイズ変更する要素のIDを取得
            this.SetEnabledBaseComboBox();  // サイズ変更パネルの配管高さ基準と配管幅基準の操作可否を設定する
            this.SetBaseSize();         // サイズ変更パネルのコンボボックスに表示する値を取得する
            this.SizeChangeEntity();    // 選択した要素のサイズを変更する

            this.SetRubber();

            this.isFacilityModeChanged = false;
        }

        /// <summary>
        /// サイズ変更パネルの値が変更された時の処理
        /// </summary>
        private void Panel_Changed(object sender, EventArgs e)
        {
            if (this.isFacilityModeChanged == true)
            {
                return;
            }

            // 管径が変わった
            this.panelChanged = true;

            // panelChanged stays true while targets are rebuilt and resized, so SetBaseSize and
            // SetPanelSize cannot replace the base size or lists being chosen from; the base size
            // is not recomputed here, so conversions keep the one from the last selection.
            this.CancelUpdateEntities();

            this.entities = this.GetEntities(this.selectEntity);        // サイズ変更する要素のIDを取得
            this.SizeChangeEntity();    // 選択した要素のサイズを変更する
            this.panelChanged = false;

            // 選択した要素のサイズ変更を行った時になるべく影響を与えない範囲の経路ラバー表示
            this.SetRubber();
        }

        /// <summary>
        /// (冷媒配管の詳細設定)サイズ変更パネルの値が変更された時の処理
        /// </summary>
        private void Panel_ChangedForRefrigerantPipeSize(object sender, EventArgs e)
        {
            if (this.isFacilityModeChanged == true)
            {
                return;
            }

            // 管径が変わった
            this.panelChanged = true;

            this.CancelUpdateEntities();

            this.entities = this.GetEntities(this.selectEntity);        // サイズ変更する要素のIDを取得
            // Same sequence as Panel_Changed; the refrigerant path applies the sizes the panel has
            // placed in its size boxes.
            this.SizeChangeEntityForRefrigerantPipeSize();    // 選択した要素のサイズを変更する
            this.panelChanged = false;

            // 選択した要素のサイズ変更を行った時になるべく影響を与えない範囲の経路ラバー表示
            this.SetRubber();
        }

        /// <summary>
        /// (ブスダクト)サイズ変更パネルの値が変更された時の処理
        /// </summary>
        private void Panel_ChangedForBusductSize(object sender, EventArgs e)
        {
            if (this.isFacilityModeChanged == true)
            {
                return;
            }

            // 管径が変わった
            this.panelChanged = true;

            this.CancelUpdateEntities();

            this.entities = this.GetEntities(this.selectEntity);        // サイズ変更する要素のIDを取得
            // Same sequence as Panel_Changed, writing through the busduct variant.
            this.SizeChangeEntityForBusductSize();    // 選択した要素のサイズを変更する
            this.panelChanged = false;

            // 選択した要素のサイズ変更を行った時になるべく影響を与えない範囲の経路ラバー表示
            this.SetRubber();
        }

        /// <summary>
        /// 設備モード表示のチェックの初期状態を判定する
        /// </summary>
        private bool IsPanalChecked(DbEntities ents)
        {
            // Decides the initial expand check for a start with a selection: false for no element
            // or exactly one.
            if (ents != null && ents.Count > 0)
            {
                if (ents.Count == 1)
                {
                    // 要素が１つなので
                    return false;
                }

                // Collects the distinct ModuleID of every facility element that has a container.
                List<uint> viewIds = new List<uint>();
                foreach (DbEntity dEnt in ents.Values)
                {
                    FacilityEntity ent = dEnt as FacilityEntity;
                    if (ent != null)
                    {
                        if (ent.ContainerID != 0)
                        {
                            if (viewIds.Contains(ent.ModuleID) == false)
                            {
                                viewIds.Add(ent.ModuleID);
                            }
                        }
                    }
                }

                // Counts leading elements that have a container, stopping at the first that has
                // none.
                int cNodeCount = 0;
                foreach (DbEntity dEnt in ents.Values)
                {
                    FacilityEntity  ent = dEnt as FacilityEntity;
                    if (ent == null || ent.ContainerID == 0)
                    {
                        break;
                    }
                    cNodeCount += 1;
                }
                
                // True needs more than one such leading element and either more than one distinct
                // ModuleID or only ModuleID 0. Example: three pipes in containers with ModuleIDs
                // 5, 5, 5 give false; 5 and 7 give true; all 0 give true.
                bool retVal = (cNodeCount > 1) ? true : false;
                if (retVal == true)
                {
                    if ((viewIds.Count == 1) && (viewIds.Contains(0)))
                    {
                    }
                    else
                    {
                        retVal = viewIds.Count > 1;
                    }
                }

                GC.KeepAlive(this);
                return retVal;
            }
            return false;
        }

        /// <summary>
        /// [分割・移動]が選択されたときに呼ばれる処理です。
        /// </summary>
        private void RouteDivideClick(object sender, EventArgs e)
        {
            this.runDivide = true;
            this.ReSelectOnEnd = true;
            // The command string is built before CommandEnd because it reads the current selection
            // and targets; runDivide and ReSelectOnEnd keep the selection for the command started
            // next.
            string command = this.CreateCommandKeyForDivideToMove();
            this.CommandEnd();

            // 分割・移動を起動させる
            ValleLia.Application.MainForm.OnCommand(command);

            GC.KeepAlive(this);
        }

        /// <summary>
        /// 冷媒主管／冷媒枝管のサイズ設定ボタンを押した
        /// </summary>
        private void RefrigerantPipeSizeConfigureButtonClick(object sender, EventArgs e)
        {
            this.CancelUpdateEntities();

            this.RefrigerantSizeSettingConfigure(panel);

            // After the refrigerant size settings are edited the panel lists are rebuilt so the
            // new settings appear; panelChanged is cleared first because SetPanelSize would
            // otherwise return at once.
            this.panelChanged = false;
            this.SetPanelSize();
        }

        /// <summary>
        /// サイズの増減トラッカがクリックされた時の処理
        /// </summary>
        /// <param name="tracker">クリックされたトラッカ</param>
        /// <param name="e">イベント引数</param>
        private void TrackerClickedEvent(Tracker tracker, TrackerEventArgs e)
        {
            if (tracker.Name == "UpButton" || tracker.Name == "WUpButton")
            {
                this.panel.UpButtonClick(1);
            }
            else if (tracker.Name == "DownButton" || tracker.Name == "WDownButton")
            {
                this.panel.DownButtonClick(1);
            }
            else if (tracker.Name == "HUpButton")
            {
                this.panel.UpButtonClick(2);
            }
            else if (tracker.Name == "HDownButton")
            {
                this.panel.DownButtonClick(2);
            }
            GC.KeepAlive(this);
        }

        /// <summary>
        /// [分割・移動]を起動するコマンド文字列の作成。
        /// 分割に必要な情報をコマンドキーへ付加する。
        /// </summary>
        private string CreateCommandKeyForDivideToMove()
        {
            // Builds "Cmd.Facility.Divide.Plurality|ReCommand|<this
            // ID>|<layout>|<viewport>|<point>|<count>|<IDs>|<expand>". Example: ID 12, layout 3,
            // viewport 4, IDs 100 and 101, expand off give
            // "...|ReCommand|12|3|4|<point>|2|100|101|False".
            string content = "Cmd.Facility.Divide.Plurality";
            content += "|" + "ReCommand";
            content += "|" + this.ID;

            // 選択した要素リストの要素とビューポートをバックアップ
            List<Tuple<Layout, Viewport, uint>> elementsAndLayouts = new List<Tuple<Layout, Viewport, uint>>();
            // Only selected items with an entity, a layout and a viewport are recorded.
            for (int i = 0; i < selectEntity.Items.Count; i++)
            {
                var ent = selectEntity.Items[i];
                DbEntity dbEnt = ent.Entity;
                if (dbEnt != null)
                {
                    Layout layout = ent.Layout;
                    Viewport view = ent.Viewport;
                    if (layout != null && view != null)
                    {
                        Tuple<Layout, Viewport, uint> data = new Tuple<Layout, Viewport, uint>(layout, view, dbEnt.ID);
                        elementsAndLayouts.Add(data);
                    }
                }
            }

            // 要素がない場合
            if (elementsAndLayouts.Count == 0)
            {
                // Without any such item the string built so far is dropped and "" is returned.
                GC.KeepAlive(this);
                return "";
            }
            // 分割移動トラッカを作成するレイアウト
            uint currentLayoutID = elementsAndLayouts[elementsAndLayouts.Count - 1].Item1.ID;
            // The layout and viewport come from the last recorded item.
            content += "|" + currentLayoutID;

            // 分割移動トラッカを作成するビューポート
            uint currentViewID = elementsAndLayouts[elementsAndLayouts.Count - 1].Item2.ID;
            content += "|" + currentViewID;

            // 調整用トラッカの初期値
            content += "|" + this.mouseSearchPoint;

            // 要素の個数
            content += "|" + elementsAndLayouts.Count;

            // 要素のID
            for (int i = 0; i < elementsAndLayouts.Count; ++i)
            {
                content += "|" + elementsAndLayouts[i].Item3;
            }

            // 設備モード表示チェック
            content += "|" + this.facilityModePanel.ExpandEntity;

            // サイズ変更対象の要素を選択要素に登録する
            if (this.entities != null && this.entities.Count > 0)
            {
                Layout backLayou = null;
                Viewport backView = null;
                int index = 0;
                // Targets missing from a fresh GetEntities result are added to the selection with
                // the first item that has both layout and viewport; GetEntities runs again here,
                // so the dummy selection and swap routes are reset too.
                foreach (var ent in selectEntity.Items)
                {
                    backLayou = ent.Layout;
                    backView = ent.Viewport;
                    if (backLayou != null && backView != null)
                    {
                        break;
                    }
                    index++;
                }
                if (backLayou != null && backView != null)
                {
                    // 選択要素に含まれない要素だけでリストを作る
                    DbEntities newEntities = new DbEntities();

                    DbEntities ents = this.GetEntities(this.selectEntity);
                    foreach (DbEntity ent in this.entities)
                    {
                        if (ents.Contains(ent.ID) == false)
                        {
                            if (newEntities.Contains(ent.ID) == false)
                            {
                                newEntities.Add(ent);
                            }
                        }
                    }

                    this.selectEntity.Add(newEntities, backLayou, backView);
                }
            }

            GC.KeepAlive(this);

            return content;
        }


        /// <summary>
        /// コマンドキーの情報から分割・移動トラッカを作成する
        /// </summary>
        private int CreateDivideToMoveTracker(string[] args)
        {
            Tracker tracker;

            FacilityEntity facEntity;

            int index;
            uint layoutID = StringConvert.ToUInt32(args[2]);
            uint dummyEntityView = StringConvert.ToUInt32(args[3]);
            Point searchPoint = Point.Parse(args[4]);
            mouseSearchPoint = searchPoint;

            // [5]は要素の個数
            int count = StringConvert.ToInt32(args[5]);

            // IDs beyond the end of args are skipped, so a short list yields fewer trackers.
            UInt32Collection viewIds = new UInt32Collection();

            // 6から要素数分情報を戻す
            for (index = 6; index < (count + 6); index++)
            {
                if (args.Length > index)
                {
                    viewIds.Add((uint)StringConvert.ToInt32(args[index]));
                }
            }

            this.trackerList = new List<Tracker>();

            foreach (uint entityId in viewIds)
            {
                facEntity = this.FindEntity(entityId) as FacilityEntity;
                if (facEntity != null)
                {
                    // 長さ０経路にはトラッカを作らない
                    if (facEntity.IsRoute() == true)
                    {
                        // Zero-length routes get no tracker; non-route elements with a container
                        // node get one only when they are machines or junctions, and elements
                        // without a node always get one.
                        if (facEntity.IsRouteZeroLength() == true)
                        {
                            continue;
                        }
                    }
                    else
                    {
                        ContainerNode cn = facEntity.GetContainerNode();
                        if (cn != null && facEntity.IsMachine() == false && cn.Movement.IsJunction() == false)
                        {
                            continue;
                        }
                    }

                    // The tracker's name holds the element ID, which
                    // TrackerClickedEventForDivideToMove parses back.
                    tracker = new Tracker();
                    tracker.ClientColorNo = SystemColorNo.NoEntity;
                    tracker.CursorName = "MoveForBaseEntity";
                    tracker.Name = facEntity.ID.ToString();
                    tracker.ToolTipText = "サイズを変更する要素を変更します。";
                    tracker.Clicked += this.TrackerClickedEventForDivideToMove;
                    tracker.LayoutID = layoutID;
                    // A viewport ID of 0 leaves the tracker's viewport unset.
                    if (dummyEntityView != 0)
                    {
                        Viewport view = this.Viewports[dummyEntityView];
                        if (view != null)
                        {
                            tracker.Viewport = view;
                        }
                    }

                    // トラッカの点を要素の基準点に設定する
                    Point baseEntityBasePoint = facEntity.BasePoint;

                    tracker.Point = baseEntityBasePoint;
                    Point selectBasePoint = this.selectEntity.Items[0].Entity.GetBasePoint();
                    // The tracker at the currently selected element's base point is hidden, since
                    // that element is already the target.
                    if (tracker.Point.IsNear(selectBasePoint) == true)
                    {
                        // 現状選択している要素のトラッカは不可視にする
                        tracker.Visible = false;
                    }
                    else
                    {
                        tracker.Visible = true;
                    }

                    this.AddTracker(tracker);

                    this.trackerList.Add(tracker);
                }
            }

            // レイアウトの取得
            Layout layout = this.Layouts[layoutID];
            // ビューポートの取得
            Viewport curViewport = this.Viewports[dummyEntityView];
            // If the first selected element's node movement is exactly MvRoute and the layout and
            // viewport exist, the selection is narrowed to that element alone and shown as the
            // dummy. The method returns count + 6, the index of the next unread argument.
            if (selectEntity.Items[0].Entity != null && layout != null && curViewport != null)
            {
                facEntity = selectEntity.Items[0].Entity as FacilityEntity;
                if (facEntity != null)
                {
                    var node = facEntity.GetContainerNode();
                    if (node != null && node.Movement.GetType() == typeof(MvRoute))
                    {
                        DbEntities divTarget = new DbEntities();
                        divTarget.Add(facEntity);
                        selectEntity.Clear();
                        selectEntity.Add(divTarget, layout, curViewport);

                        this.ClearDummySelectEntity();
                        this.AddDummySelectEntity(divTarget);
                        this.AddDummySelectEntity(this.GetSingleEntities(divTarget));
                    }
                }
            }

            // 使用した引数の個数
            return count + 6;
        }

        /// <summary>
        /// 分割・移動トラッカがクリックされた時の処理
        /// </summary>
        private void TrackerClickedEventForDivideToMove(Tracker tracker, TrackerEventArgs e)
        {
            // Clicking switches the target to the tracker's element: the selection is replaced,
            // the dummy display follows, and the current panel size is applied to the new target.
            this.selectEntity.Clear();

            // 新しく選択する要素
            DbEntities divTarget = new DbEntities();
            DbEntity ent = this.FindEntity(StringConvert.ToUInt32(tracker.Name));
            divTarget.Add(ent);

            // 選択要素を作る為のレイアウトとビューポートの取得
            uint layoutID = tracker.LayoutID;
            Layout layout = this.Layouts[layoutID];
            Viewport curViewport = tracker.Viewport;
            // If the element, layout or viewport is missing, the selection stays empty.
            if(divTarget.Count > 0 && layout != null && curViewport != null)
            {
                this.selectEntity.Add(divTarget, layout, curViewport);

                this.ClearDummySelectEntity();
                this.AddDummySelectEntity(divTarget);
                this.AddDummySelectEntity(this.GetSingleEntities(divTarget));
            }
            // クリックされたトラッカのみを不可視にする
            for (int i = 0; i < trackerList.Count; i++)
            {
                var trName = tracker.Name;
                // Only the clicked tracker is hidden and all others are shown again; its point
                // becomes the next mouse search point.
                if (this.trackerList[i].Name == trName)
                {
                    this.trackerList[i].Visible = false;
                    // クリックされたトラッカの点が調整用トラッカの初期値になる
                    this.mouseSearchPoint = tracker.Point;
                }
                else
                {
                    this.trackerList[i].Visible = true;
                }
            }

            this.CancelUpdateEntities();
            base.SelectItem = null;

            // The base size is not recomputed here, so panel values still convert from the
            // previous base size.
            this.entities = this.GetEntities(this.selectEntity);
            this.SizeChangeEntity();

            // [経路分割]のリボンボタンを使用不可に設定する
            this.panel.EnabledRouteDivideButton = false;
            // Same orientation rules as SetEnabledBaseComboBox, applied to the selected entities
            // rather than the expanded targets and without raising the context event.
            DbEntities entities = this.selectEntity.GetEntities();
            bool verticalFlag = true;
            bool horizontalFlag = true;
            foreach (DbEntity entity in entities)
            {
                FacilityEntity facEntity = entity as FacilityEntity;
                if (facEntity != null && facEntity.IsRoute() == true)
                {
                    this.panel.EnabledRouteDivideButton = true;
                    if (facEntity.IsVerticalRoute() == true)
                    {
                        // 垂直経路
                        horizontalFlag = false;
                    }
                    else
                    {
                        // 垂直経路以外
                        verticalFlag = false;
                    }
                }
            }
            if (verticalFlag == true)
            {
                // 垂直経路のみ
                this.panel.EnabledHeightBaseComboBox = false;
                this.panel.EnabledWidthBaseComboBox = false;
            }
            else if (horizontalFlag == true)
            {
                // 垂直経路以外のみ
                this.panel.EnabledHeightBaseComboBox = true;
                this.panel.EnabledWidthBaseComboBox = true;
            }
            else
            {
                // 垂直経路と垂直経路以外の要素が存在する
                this.panel.EnabledHeightBaseComboBox = true;
                this.panel.EnabledWidthBaseComboBox = false;
            }
            // Redraws the view so tracker visibility and the new target show at once.
            base.Invalidate();
        }

        /// <summary>
        /// 寸法変更に使用する調整用トラッカの初期値を探す
        /// </summary>
        private Point GetMouseSearchPoint(List<SelectedEntity> selEntityList)
        {
            // Splits the selection into route elements, each paired with its item's viewport, and
            // other entities.
            List<FacilityEntity> routeEntList = new List<FacilityEntity>();
            List<DbEntity> otherEntList = new List<DbEntity>();
            List<Viewport> viewList = new List<Viewport>();

            foreach (SelectedEntity selEnt in selEntityList)
            {
                DbEntity tmpEnt = selEnt.Entity;
                FacilityEntity fEnt = tmpEnt as FacilityEntity;
                if (fEnt != null && fEnt.IsRoute())
                {
                    routeEntList.Add(fEnt);
                    viewList.Add(selEnt.Viewport);
                }
                else if (tmpEnt != null)
                {
                    otherEntList.Add(tmpEnt);
                }
            }

            // With a tracker select point, the result is the nearest projection onto a route or
            // the nearest base point of another entity.
            if (selectEntity.TrackerParam != null)
            {
                // 経路要素のうち選択点に最も近い点
                uint routeID = 0;
                double routeLength = 0;
                Point routePoint = new Point();

                for (int sE = 0; sE < routeEntList.Count; sE++)
                {
                    // A single line is expanded to its elements in its viewport, and a projection
                    // counts only when it lies on that element's segment.
                    var fRouteEnt = routeEntList[sE] as SingleLine;
                    if (fRouteEnt != null)
                    {
                        Viewport view = viewList[sE];
                        if (view != null)
                        {
                            List<uint> ids = fRouteEnt.GetSingleLineIDs(view.ID);
                            for (int i = 0; i < ids.Count; i++)
                            {
                                FacilityEntity subfRouteEnt = this.FindEntity(ids[i]) as FacilityEntity;
                                if (subfRouteEnt != null)
                                {
                                    ContainerNode cn = subfRouteEnt.GetContainerNode();
                                    if (cn != null)
                                    {
                                        Line line = cn.Movement.GetLine();
                                        Point projectPoint = Line.Project(line.S, line.E, selectEntity.TrackerParam.SelectPoint);

                                        if (line.IsOnLine(projectPoint) == true)
                                        {
                                            double length = (projectPoint - selectEntity.TrackerParam.SelectPoint).Length();
                                            if (routeID == 0 || routeLength > length)
                                            {
                                                routeID = subfRouteEnt.ID;
                                                routeLength = length;
                                                routePoint = projectPoint;
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                    else
                    {
                        // A plain route keeps its projection even when it falls beyond the segment
                        // ends.
                        ContainerNode cn = routeEntList[sE].GetContainerNode();
                        if (cn != null)
                        {
                            Line line = cn.Movement.GetLine();
                            Point projectPoint = Line.Project(line.S, line.E, selectEntity.TrackerParam.SelectPoint);
                            double length = (projectPoint - selectEntity.TrackerParam.SelectPoint).Length();

                            if (routeID == 0 || routeLength > length)
                            {
                                routeID = routeEntList[sE].ID;
                                routeLength = length;
                                routePoint = projectPoint;
                            }
                        }
                    }
                }

                // 経路以外の要素のうち選択点に最も近い基準点
                uint otherID = 0;
                double otherLength = 0;
                Point otherPoint = new Point();
                for (int oE = 0; oE < otherEntList.Count; oE++)
                {
                    double length = (otherEntList[oE].GetBasePoint() - selectEntity.TrackerParam.SelectPoint).Length();

                    if (otherID == 0 || otherLength > length)
                    {
                        otherID = otherEntList[oE].ID;
                        otherLength = length;
                        otherPoint = otherEntList[oE].GetBasePoint();
                    }
                }

                // A non-route base point wins when it is closer or about as close. Example: a
                // route projection 12 away and a fitting's base point 8 away give the fitting's
                // base point.
                if (routeID != 0)
                {
                    if (otherID != 0 && (otherLength < routeLength || ValleLia.Math.Calc.IsNearValue(otherLength, routeLength) == true))
                    {
                        this.mouseSearchPoint = otherPoint;
                    }
                    else
                    {
                        this.mouseSearchPoint = routePoint;
                    }
                }
                else
                {
                    // With no route candidate the nearest other base point is used, or the default
                    // point when there is none.
                    this.mouseSearchPoint = otherPoint;
                }
            }
            else
            {
                // Without tracker parameters the last selected item's base point is used.
                this.mouseSearchPoint = selEntityList[selEntityList.Count - 1].Entity.GetBasePoint();
            }

            GC.KeepAlive(this);
            return this.mouseSearchPoint;
        }

        #endregion
    }
}
