/*
 * Places machine-number labels (MachineNumberLinked) for selected facility entities, or, when
 * started with the "Relink" sub-command, rebuilds one existing label so it links to a new set of
 * machines. In create mode the selected facilities are grouped by parts ID and parts code through
 * ClassifiedPartsCodeMachineDictionary. Each non-empty group gets one label at the picked point
 * plus a per-group offset, and optional alignment spreads overlapping labels through
 * MachineNumberLinkedAlignmentInfo. SelectItem holds the stage: selectEntity picks facilities or
 * the label, null means base-machine candidate trackers are shown, selectPoint places labels, and
 * selectMachineEntity toggles relink machines. In relink mode each toggle is snapshotted on a
 * stack for Back and regenerates temporary labels, which Enter commits with FlushUpdateEntities.
 */
#region

using System;
using System.Collections;
using System.Collections.Generic;
using System.Windows.Forms;
using static ValleLia.Application;
using ValleLia.Commands;
using ValleLia.Commands.Fabricate;
using ValleLia.Commands.Parts;
using ValleLia.Databases;
using ValleLia.Drawing;
using ValleLia.Entities.Facility;
using ValleLia.Forms;
using ValleLia.Math;
using ValleLia.Tools;
using ValleLia.Entities.General;
using Message = ValleLia.Application.Message;
using Point = ValleLia.Math.Point;
using Rectangle = ValleLia.Math.Rectangle;

#endregion

// ReSharper disable once CheckNamespace

namespace ValleLia.Commands.Facility
{
    /// <summary>
    /// 機器番号作成用のコマンドクラスです
    /// </summary>
    public partial class MachineNumberLinkedCreate : Command
    {
        #region Private Fields (5)

        /// <summary>
        /// 引込線を選択するフィールド
        /// </summary>
        private SelectEntity selectEntity;

        /// <summary>
        /// Point picker for label placement; it is created only in create mode, so in relink mode
        /// it stays null and the code reaches it through null checks or comparisons.
        /// </summary>
        private SelectPoint selectPoint;
        /// <summary>
        /// Relink-only picker for machines. It is cleared after every change because the linked set
        /// itself is kept in selectMachineEntityIDs, so each click acts as a toggle.
        /// </summary>
        private SelectEntity selectMachineEntity;
        /// <summary>
        /// Current set of machine keys (external ID, entity ID) that the relinked label will link
        /// to; each key is also shown as a dummy selection. UndoSelectStatus replaces the whole
        /// set.
        /// </summary>
        private EntityKeys selectMachineEntityIDs;
        /// <summary>
        /// IDs of the temporary labels made by the last relink regeneration, each shown as a dummy
        /// selection; the list is emptied and rebuilt on every regeneration and cleaned up in
        /// OnEnd.
        /// </summary>
        private List<uint> selectMnlEntityIDs;

        /// <summary>
        /// Snapshots of selectMachineEntityIDs taken before each selection change, popped by Back;
        /// an empty stack lets Back end the command.
        /// </summary>
        private Stack<EntityKeys> selectMachineIDsHistory;


        /// <summary>
        /// The three option panels exist only in create mode; a null panelMethod turns off the
        /// pointer preview in OnMovePoint and the margin argument in
        /// ClassifySelectedMachineFacilities.
        /// </summary>
        private MachineNumberLinkedCreatePanel panel;
        private MachineNumberCreatePanelFormat panelFormat;
        private MachineNumberLinkedMethodPanel panelMethod;
        /// <summary>
        /// Stays Unknown until OnInitialize chooses Create or Relink; Unknown matches no case in
        /// OnSelectingEntity, so nothing can be selected in that state.
        /// </summary>
        private CmdMode commandMode = CmdMode.Unknown;
        /// <summary>
        /// The label chosen for relinking in OnEnter; its clones replace it and it is deleted on
        /// each regeneration.
        /// </summary>
        private MachineNumberLinked relinkingEntity;
        /// <summary>
        /// Holds the label being relinked at first, then the clones from the latest regeneration.
        /// </summary>
        private DbEntities tempMmlEntities;

        /// <summary>
        /// 再度入力時にﾊﾟｰﾂｺｰﾄﾞをセットする文字列を格納するフィールド
        /// </summary>
        private string settedPartsCode;

        /// <summary>
        /// Tracker drawn at the current base machine's median point. It is created once and then
        /// reused; its Name holds "(externalID)[ID]", which the click handler parses back.
        /// </summary>
        private Tracker changeBaseEntityTracker;
        /// <summary>
        /// Candidate trackers for the other selected machines, shown after the change tracker is
        /// clicked; while any is visible, Enter is disabled.
        /// </summary>
        private Trackers baseEntityTrackerList;
        /// <summary>
        /// Machine whose median point anchors the placement offsets and reviseBasePoint.
        /// </summary>
        private FacilityEntity baseMachineEntity;
        /// <summary>
        /// Base point given to selectPoint when alignment is off; it is the base machine's median
        /// point in world coordinates.
        /// </summary>
        private Point reviseBasePoint;

        #endregion Private Fields

        #region Constructors (1)

        /// <summary>
        /// MachineNumberLinkedCreate の新しいインスタンスを初期化します
        /// </summary>
        public MachineNumberLinkedCreate() { EnabledSelectExternal = true; }

        #endregion Constructors

        #region Private Properties (1)

        /// <summary>
        /// A preview follows the pointer when exactly one entity is selected, or when the
        /// base-machine change tracker is on screen (the multi-selection case after Enter).
        /// &amp;&amp; binds tighter than ||, so the null check guards only ContainsTracker.
        /// </summary>
        private bool IsShowRubber =>
            this.selectEntity.TotalCount == 1 ||
            this.changeBaseEntityTracker != null && this.ContainsTracker(this.changeBaseEntityTracker);

        #endregion Private Properties

        #region Public Methods (13)

        /// <summary>
        /// コマンド初期化処理
        /// </summary>
        /// <param name="cmd">コマンド実行時の入力値です。
        /// [開始点]、[対象z-座標]、[角度]、[長さ])の配列となります</param>
        /// <param name="args">引数となる文字列の配列です</param>
        /// <param name="selectEntity">指定済の図形に対してコマンドを実行する場合の選択図形 </param>
        /// <returns>初期化に成功した場合はTRUE、失敗した場合はFALSEを返します</returns>
        public override bool OnInitialize(string[] cmd, string[] args, SelectEntity selectEntity)
        {
            // More than three elements means a sub-command in cmd[3]. Only "Relink" is accepted,
            // and any other value makes initialization fail. ObjectStart is forced true so that
            // Back and Enter finish the command instead of returning to a new selection.
            if (cmd.Length > 3)
            {
                ObjectStart = true;
                if (cmd[3] == "Relink")
                {
                    commandMode = CmdMode.Relink;
                    this.selectMachineEntity = new SelectEntity
                    {
                        SelectMode = SelectEntity.SelectModeFlags.MachineNumberLinked,
                        AppendMode = true,
                        CancelMode = false,
                        EnabledSelectExternal = true
                    };
                    // Relink state containers are made here; in create mode they stay null, which
                    // OnEnd, BackupSelectStatus and UndoSelectStatus check for.
                    this.selectMachineEntityIDs = new EntityKeys();
                    this.selectMnlEntityIDs = new List<uint>();
                    this.selectMachineIDsHistory = new Stack<EntityKeys>();
                }
                else
                {
                    return false;
                }
            }
            else
            {
                // Create mode builds the three panels and routes each panel change to
                // OnPanelChanged, which refreshes the base point and repeats the preview.
                commandMode = CmdMode.Create;

                panel = new MachineNumberLinkedCreatePanel(Database.Settings);
                panel.PanelChanged += OnPanelChanged;
                panelFormat = new MachineNumberCreatePanelFormat(this);
                panelFormat.PanelChanged += OnPanelChanged;
                panelFormat.TextSettingSpuitClicked += OnTextSettingSpuitClicked;
                panelMethod = new MachineNumberLinkedMethodPanel();
                panelMethod.PanelChanged += OnPanelChanged;

                const string initialKey = "機器器具\\機器番号\\";
                AddLayerPanel(LayerPanelValueType.MachineNumberLinkedLayer, initialKey);
                AddDesignPanel(
                    DesignPanelValueType.Shift
                    , true, true, true, false, true
                );
                AddPanel(panel, 30);
                AddPanel(panelFormat, 15);
                AddPanel(panelMethod, 30);

                // True when the command was launched with entities already selected; then a
                // finished placement or Back ends the command instead of clearing the selection
                // for another round.
                ObjectStart = selectEntity.TotalCount > 0;
                this.selectPoint = new SelectPoint { SelectMode = SelectPoint.SelectModeFlags.BasePoint };

                const string initialScale = "45";

                const string cmdKey = "Cmd.Facility.MachineNumberLinkedCreate";
                this.selectPoint.Panel.SetParameterKey(cmdKey, true, true, 10, 10, initialScale);
            }

            // In both modes the passed selection becomes the main select item, restricted to the
            // MachineNumberLinked select mode.
            this.selectEntity = selectEntity;
            selectEntity.SelectMode = SelectEntity.SelectModeFlags.MachineNumberLinked;
            return true;
        }

        /// <summary>
        /// コマンド開始時の初期化処理
        /// </summary>
        public override void OnStart()
        {
            // Returns to the facility-selection stage and clears trackers before the layer is set.
            ResetBeginStatus();

            const string initialKey = "機器器具\\機器番号\\";
            SetLayerInitial(initialKey);
        }

        /// <summary>
        /// コマンド終了時の後処理
        /// </summary>
        public override void OnEnd()
        {
            // Null-conditional calls cover the mode-dependent fields. The loops then remove every
            // dummy selection that relink added for linked machines and for temporary labels; in
            // create mode both collections are null and are skipped.
            this.selectPoint?.Clear();
            this.selectEntity?.Clear();
            this.selectMachineEntity?.Clear();


            EntityKeys ids = selectMachineEntityIDs;
            if (ids != null)
            {
                foreach (var key in ids)
                {
                    RemoveDummySelectEntity(key.ExternalID, key.EntityID);
                }
            }

            List<uint> mnlIds = selectMnlEntityIDs;
            if (mnlIds != null)
            {
                foreach (uint id in mnlIds)
                {
                    RemoveDummySelectEntity(id);
                }
            }
        }

        /// <summary>
        /// 操作後退処理のステータスを変更する時のevent
        /// </summary>
        /// <param name="status">後退処理の取得</param>
        public override void OnBackStatus(CommandStatus status)
        {
            // Back is offered in every stage; OnBack decides what it does.
            status.Enabled = true;
            GC.KeepAlive(this);
        }

        /// <summary>
        /// 操作後退処理
        /// </summary>
        public override void OnBack()
        {
            // Any uncommitted preview is discarded first, so each branch below starts with no
            // pending labels.
            CancelUpdateEntities();

            // This check comes before the stage checks, so a command started with a preselection
            // reacts here in every stage except null. Create ends with reselection. Relink first
            // tries to restore the previous machine set and ends only when there is nothing to
            // restore.
            if (ObjectStart && SelectItem != null)
            {
                switch (commandMode)
                {
                    case CmdMode.Create:
                    {
                        ReSelectOnEnd = true;
                        CommandEnd();
                        break;
                    }

                    case CmdMode.Relink:
                    {
                        if (UndoSelectStatus() == false)
                        {
                            ReSelectOnEnd = true;
                            CommandEnd();
                        }

                        break;
                    }
                }
            }
            else if (SelectItem == this.selectPoint)
            {
                // Back from point placement, when not started with a preselection, goes back to
                // choosing facilities.
                ResetBeginStatus();
            }
            else if (SelectItem == null)
            {
                // Null stage means candidate trackers are shown. Back removes them, restores the
                // change tracker, and returns to point placement with the base point reapplied.
                ClearTracker();

                if (changeBaseEntityTracker != null)
                {
                    this.AddTracker(changeBaseEntityTracker);
                }

                SelectItem = this.selectPoint;

                UpdateRevisePointMode();

                SetOperationMessage();
            }
            else if (FlushCount > 0)
            {
                // If placements were already flushed during this command, Back undoes one;
                // otherwise it ends the command.
                Undo();
            }
            else
            {
                CommandEnd();
            }
        }

        /// <summary>
        /// 操作終了処理のステータスを変更する時のevent
        /// </summary>
        /// <param name="status">操作終了処理の取得</param>
        public override void OnEnterStatus(CommandStatus status)
        {
            // Enter is disabled while candidate trackers are shown, so the user must click one or
            // go back.
            status.Enabled = IsShownNextBaseEntityTrackers() == false;
            GC.KeepAlive(this);
        }

        /// <summary>
        /// 操作終了処理
        /// </summary>
        public override void OnEnter()
        {
            // OnEnter moves the command from one stage to the next, with a separate path for each
            // SelectItem stage.
            SelectEntity selectEntity = this.selectEntity;

            if (SelectItem == selectEntity)
            {
                List<SelectedEntity> list = selectEntity.GetTotalSelectedEntityList();

                // An empty selection at Enter ends the command.
                if (this.selectEntity.TotalCount == 0)
                {
                    CommandEnd();
                    return;
                }

                switch (commandMode)
                {
                    case CmdMode.Create:
                    {
                        // May show the parts-code dialog. On cancel the command ends if it started
                        // with a preselection; otherwise it stays in facility selection.
                        if (CheckNoPartsCodeEntities(this.selectEntity) == false)
                        {
                            if (ObjectStart)
                            {
                                CommandEnd();
                            }

                            break;
                        }

                        int entityCount = this.selectEntity.TotalCount;

                        switch (entityCount)
                        {
                            // With several entities, the last one in the selection list becomes
                            // the initial base machine, and a tracker lets the user switch to
                            // another. If that entity is not a facility, no tracker is shown.
                            case > 1:
                            {
                                // 集約する図形一つを選択させる

                                var se = list[entityCount - 1];
                                if (se.Entity is FacilityEntity fent)
                                {
                                    ShowChangeBaseEntityTracker(se.Layout.ID, se.Viewport, fent);
                                }

                                break;
                            }
                            // With one entity, it becomes the base machine; a non-facility gives
                            // null, and UpdateRevisePointMode then returns early. A count of zero
                            // cannot reach this switch because of the earlier return.
                            case 1:
                            {
                                DbEntity entity = list[0].Entity;
                                this.baseMachineEntity = entity as FacilityEntity;

                                // reviseBasePointを作成して、機器番号の基準位置を変更する
                                UpdateRevisePointMode(list[0].Viewport);

                                break;
                            }
                        }

                        // Both branches continue to point placement.
                        SelectItem = this.selectPoint;

                        SetOperationMessage();
                        break;
                    }

                    case CmdMode.Relink:
                    {
                        // Relink uses the first selected entity, which must be a label; otherwise
                        // the command ends.
                        if (list[0].Entity is not MachineNumberLinked mnl)
                        {
                            CommandEnd();
                            break;
                        }
                        relinkingEntity = mnl;

                        // The temporary collection starts with the original label.
                        DbEntities dbEntities = new DbEntities();
                        tempMmlEntities = dbEntities;
                        dbEntities.Add(mnl);

                        SelectItem = this.selectMachineEntity;

                        // Machines the label already links to are grouped by external ID. Each one
                        // is marked as a dummy selection and recorded in the set, so the current
                        // links appear preselected and can be toggled off.
                        var linkDict = mnl.GetLinkageItemsWithExternal();

                        foreach (uint key in linkDict.Keys)
                        {
                            foreach (LinkageItem bundleEntityInfo in linkDict[key])
                            {
                                AddDummySelectEntity(key, bundleEntityInfo.ID);
                                this.selectMachineEntityIDs.Add(key, bundleEntityInfo.ID);
                            }
                        }

                        SetOperationMessage();
                        break;
                    }
                }

                return;
            }

            SelectPoint selectPoint = this.selectPoint;

            // Enter in point placement with no point picked either ends the command or clears the
            // selection for a new round.
            if (SelectItem == selectPoint)
            {
                if (ObjectStart)
                {
                    CommandEnd();
                }
                else
                {
                    this.selectEntity.Clear();

                    ResetBeginStatus();
                }

                return;
            }

            // Null stage: Enter does nothing here; OnEnterStatus also disables it.
            if (SelectItem == null)
            {
                return;
            }

            SelectEntity selectMachineEntity = this.selectMachineEntity;

            if (SelectItem != selectMachineEntity)
            {
                return;
            }

            // Enter in the relink machine stage commits the temporary labels, clears both
            // selections and all dummy selections, and ends.
            FlushUpdateEntities();

            this.selectEntity.Clear();
            this.selectMachineEntity.Clear();

            ClearDummySelectEntityWithExternal();
            CommandEnd();
        }

        /// <summary>
        /// 選択中に実行されるイベント
        /// </summary>
        /// <param name="entity">選択中の図形</param>
        /// <returns>選択できる場合はTRUE できない場合はFALSEを返します</returns>
        public override bool OnSelectingEntity(DbEntity entity)
        {
            // Filters what can be picked. Create mode, and the relink machine stage, accept
            // facilities that pass IsAvailableMachineNumberLinked. The relink label stage accepts
            // only MachineNumberLinked entities. Case guards are tried in order, and anything else
            // returns false.
            switch (commandMode)
            {
                case CmdMode.Create:
                case CmdMode.Relink when SelectItem == selectMachineEntity:
                {
                    bool isAvailableMachineNumberLinked =
                        IsAvailableMachineNumberLinked(entity as FacilityEntity);
                    GC.KeepAlive(this);

                    return isAvailableMachineNumberLinked;
                }

                case CmdMode.Relink when SelectItem == this.selectEntity:
                {
                    return entity is MachineNumberLinked;
                }
            }

            return false;
        }

        /// <summary>
        /// SelectItemがSelectEntityで選択内容が変更された時のイベント
        /// </summary>
        public override void OnSelectChangedEntity()
        {
            // Relink only. The previous set is snapshotted first so Back can restore it. Each
            // picked entity toggles membership: a dummy-selected key is removed, any other key is
            // added. Example: set {A,B}, picks B and C, result {A,C}.
            if (SelectItem == selectMachineEntity)
            {
                BackupSelectStatus();

                EntityKeys machineIDs = this.selectMachineEntityIDs;
                List<SelectedEntity> list = this.selectMachineEntity.GetTotalSelectedEntityList();

                for (int i = 0; i < this.selectMachineEntity.TotalCount; i++)
                {
                    uint externalID = list[i].Entity.ExternalID;
                    uint id = list[i].Entity.ID;
                    if (IsDummySelectEntity(externalID, id))
                    {
                        RemoveDummySelectEntity(externalID, id);
                        machineIDs.Remove(externalID, id);
                    }
                    else
                    {
                        AddDummySelectEntity(externalID, id);
                        machineIDs.Add(externalID, id);
                    }
                }

                // The real selection is cleared so the next click toggles again, then the labels
                // are rebuilt from the new set.
                this.selectMachineEntity.Clear();

                CreateMachineNumberLinkedEntitiesForRelink();
            }
        }

        /// <summary>
        /// 位置指定の変更時のイベント
        /// </summary>
        /// <param name="tempPoint">仮の位置を指定するためのｸﾗｽ</param>
        public override void OnMovePoint(SelectedPoint tempPoint)
        {
            // The preview is rebuilt on every pointer move while IsShowRubber holds; panelMethod
            // is null in relink mode, so relink never previews here.
            if (panelMethod != null)
            {
                if (IsShowRubber)
                {
                    CreateMachineNumberLinkedEntities(tempPoint);
                }
            }
        }

        /// <summary>
        /// 位置が選択されている場合に実行されるイベント
        /// </summary>
        /// <param name="tempItem">仮の位置を指定するためのｸﾗｽ</param>
        /// <returns>配置可能な場合はTRUEを指定します</returns>
        public override bool OnSelectingPoint(SelectedPoint tempItem)
        {
            // Checks the layer and floor before a point is accepted. With a manual layer, a
            // nonzero CheckLayerIDAndFloor result rejects the point.
            uint layerID;

            if (LayerPanel is { ManualChecked: true })
            {
                if (CheckLayerIDAndFloor("") != 0)
                {
                    return false;
                }

                return true;
            }

            // Passing null as the point skips the offset calculation, but any pending parts-code
            // assignment in that method still runs. Only groups whose first machine is external
            // have their derived layer checked here.
            ClassifiedPartsCodeMachineDictionary dict = ClassifySelectedMachineFacilities(selectEntity, null);

            foreach (var item in dict.Values)
            {
                if (item.Count == 0)
                {
                    continue;
                }

                FacilityEntity fent = item[0];

                if (fent.ExternalID != 0u)
                {
                    layerID = GetLayerIDBasedExternalEntityLayer(fent.ExternalID, fent.ID);

                    if (CheckLayerIDAndFloor(layerID, "") != 0)
                    {
                        GC.KeepAlive(this);
                        return false;
                    }
                }
            }

            return true;
        }

        /// <summary>
        /// 位置決定した後の処理
        /// </summary>
        public override void OnLeavePoint()
        {
            // The preview is dropped when point selection is left.
            CancelUpdateEntities();
        }

        /// <summary>
        /// 位置指定に変更が生じた時のevent
        /// </summary>
        public override void OnSelectChangedPoint()
        {
            // Stocked messages are cleared first, so a failed attempt shows only the messages
            // raised during this attempt.
            if (selectPoint.Count > 0)
            {
                Message.Stock.Clear();

                // A negative margin rejects the point and returns while still in point placement,
                // skipping the end-or-reset step below.
                if (panelMethod is { IsMarginValid: false })
                {
                    CancelUpdateEntities();

                    // “0未満の間隔を設定できません”
                    Message.Error("間隔に０未満の数値は指定できません。");
                    selectPoint.Clear();
                    GC.KeepAlive(this);
                    return;
                }

                // Rebuilds the labels at the picked point. Success commits them with
                // FlushUpdateEntities; failure shows the stocked messages instead.
                bool result = CreateMachineNumberLinkedEntities(selectPoint[0]);

                if (result)
                {
                    FlushUpdateEntities();
                }
                else
                {
                    Message.Stock.Flush();
                }

                ClearTracker();
            }
            else
            {
                CancelUpdateEntities();
            }

            // After each attempt the command either ends, when started with a preselection, or
            // clears the selection for another round.
            selectPoint.Clear();

            if (ObjectStart)
            {
                CommandEnd();
            }
            else
            {
                selectEntity.Clear();

                ResetBeginStatus();
            }
        }

        /// <summary>
        /// スポイト時の図形選択時に実行されるイベント
        /// </summary>
        /// <param name="key">スポイトで使用するキーとなる文字列</param>
        /// <param name="entity">スポイトの参照図形</param>
        /// <returns>参照できる場合はTRUEを指定します</returns>
        public override bool OnSpuitingEntity(string key, DbEntity entity)
        {
            // Text, RouteInfomationText and MachineNumberLinked entities can serve as dropper
            // sources for text format.
            if (entity is Text)
            {
                return true;
            }
            if (entity is RouteInfomationText)
            {
                return true;
            }

            return entity is MachineNumberLinked;
        }

        /// <summary>
        /// 図形がスポイトされた時の処理
        /// </summary>
        /// <param name="key"></param>
        /// <param name="entity"></param>
        public override void OnSpuitedEntity(string key, DbEntity entity)
        {
            // For both text kinds, the font attributes are copied into a local format, which is
            // then assigned back to the panel. TopBottomMargin is set to 0 because these sources
            // provide no value for it.
            if (key == "TextSetting")
            {
                if (entity is Text txt)
                {
                    TextFormatSetting format = this.panelFormat.Format;

                    format.FamilyName = txt.FontName;
                    format.TextSize = txt.Size;
                    format.Magnification = txt.FontRatio;
                    format.Bold = txt.Bold;
                    format.Italic = txt.Italic;
                    format.Space = txt.CharVacancy;
                    format.LeftRightMargin = txt.HorizontalMargin;
                    format.TopBottomMargin = 0;
                    this.panelFormat.Format = format;
                    this.panelFormat.Background = txt.Background;
                    this.panelFormat.StandardScale = txt.StandardScale;
                }
                else if (entity is RouteInfomationText routeInfomationText)
                {
                    TextFormatSetting format = this.panelFormat.Format;

                    format.FamilyName = routeInfomationText.FontName;
                    format.TextSize = routeInfomationText.Size;
                    format.Magnification = routeInfomationText.FontRatio;
                    format.Bold = routeInfomationText.Bold;
                    format.Italic = routeInfomationText.Italic;
                    format.Space = routeInfomationText.CharVacancy;
                    format.LeftRightMargin = routeInfomationText.HorizontalMargin;
                    format.TopBottomMargin = 0;
                    panelFormat.Format = format;
                    this.panelFormat.Background = routeInfomationText.Background;
                    this.panelFormat.StandardScale = routeInfomationText.StandardScale;
                }
                else if (entity is MachineNumberLinked mnl)
                {
                    // A label source gives its whole text format plus fit, background, scale and
                    // attach size.
                    this.panelFormat.Format = mnl.GetTextFormat();
                    this.panelFormat.IsTextFit = mnl.IsTextFit;
                    this.panelFormat.Background = mnl.Background;
                    this.panelFormat.StandardScale = mnl.StandardScale;
                    this.panelFormat.AttachSize = mnl.AttachSize;
                }
            }

            // The dropper toggle is unchecked after any pick, whatever the key or source type.
            this.panelFormat.TextSettingSpuitChecked = false;
            GC.KeepAlive(this);
        }

        /// <summary>
        /// スポイトが中止された時のコールバックメソッド
        /// </summary>
        /// <param name="key">参照に使用された文字列</param>
        public override void OnCancelSpuitEntity(string key)
        {
            this.panelFormat.TextSettingSpuitChecked = false;
            GC.KeepAlive(this);
        }

        /// <summary>
        /// 右クリック時にコンテキストフォームが表示された時のイベント
        /// </summary>
        /// <param name="contextForm">コンテキストフォーム</param>
        public override void OnShownContextForm(ContextForm contextForm)
        {
            // The context panel needs panel and panelMethod, which exist only in create mode.
            if (commandMode == CmdMode.Create)
            {
                MachineNumberLinkedCreateContextPanel panels = new MachineNumberLinkedCreateContextPanel(panel, panelMethod);
                contextForm.Panel = panels;
            }
            GC.KeepAlive(this);
        }

        /// <summary>
        /// コマンドステータスの選択時に有効かどうか確認するイベント
        /// </summary>
        /// <param name="cmd">コマンド実行時の入力値</param>
        /// <param name="selectEntity">選択図形</param>
        /// <param name="status">クリックしたコマンド</param>
        public static void OnCommandStatus(
            string cmd
            , SelectEntity selectEntity
            , CommandStatus status
        )
        {
            // Static status check run before the command starts; the entry is always shown.
            status.Exists = true; // 表示しています

            //1. 何も選択されていない場合は有効 
            if (selectEntity.TotalCount == 0)
            {
                status.Enabled = true;
                return;
            }

            // Empty cmd (the create start) is enabled when any selected facility qualifies.
            // "Relink" is enabled when exactly one label is in the selection: a label plus two
            // machines enables it, two labels do not. Any other cmd falls through to disabled.
            List<SelectedEntity> list = selectEntity.GetTotalSelectedEntityList();

            // 選択中の機器をチェックする

            // 2. コマンド未指定はスタートコマンド
            if (string.IsNullOrEmpty(cmd))
            {
                for (int i = 0; i < selectEntity.TotalCount; i++)
                {
                    if (IsAvailableMachineNumberLinked(list[i].Entity as FacilityEntity))
                    {
                        // 有効な場合のチェック後処理
                        status.Enabled = true;
                        return;
                    }
                }
            }
            // 3. リンク再定義は機器番号が1個だけ選択されている場合に有効
            else if (cmd == "Relink")
            {
                int machineNumberLinkedEntityCount = 0;

                for (int i = 0; i < selectEntity.TotalCount; i++)
                {
                    if (list[i].Entity is MachineNumberLinked)
                    {
                        machineNumberLinkedEntityCount++;
                    }
                }
                if (machineNumberLinkedEntityCount == 1)
                {
                    status.Enabled = true;
                    return;
                }
            }

            status.Enabled = false;
        }
        #endregion Public Methods

        #region Private Methods (27)

        /// <summary>
        /// 機器番号を設定できる図形かどうか
        /// </summary>
        /// <param name="fent"></param>
        /// <returns></returns>
        private static bool IsAvailableMachineNumberLinked(FacilityEntity fent)
        {
            // A null argument, for example from an "as" cast of a non-facility, is rejected. The
            // entity must allow parts codes, must not be one of the three MachineFoundation types,
            // and must not carry an electric aggregate group key.
            if (fent == null)
            {
                return false;
            }

            if (fent.EnablePartsCode == false)
            {
                return false;
            }

            return
                fent.EntityType != "Facility.MachineFoundation"
                && fent.EntityType != "Facility.UserPart.MachineFoundation"
                && fent.EntityType != "Facility.Stem.MachineFoundation"
                && ValleLia.Tools.AggregateInfos.IsElectricGroupKey(fent.AggregateGroupKey) == false;
        }

        /// <summary>
        /// 機器番号を作成する 引数にはオフセット値を設定し移動する
        /// </summary>
        /// <param name="tempPoint">仮指定点情報</param>
        /// <returns>引込線が取得できた場合は作成 成功はTrue</returns>
        private bool CreateMachineNumberLinkedEntities(SelectedPoint tempPoint)
        {
            // The previous preview is cancelled first, so repeated pointer moves replace labels
            // instead of stacking them. No qualifying group returns false.
            CancelUpdateEntities();

            // 選択された機器を取得
            ClassifiedPartsCodeMachineDictionary dict = ClassifySelectedMachineFacilities(selectEntity, tempPoint);

            if (dict.Count == 0)
            {
                GC.KeepAlive(this);
                return false; // 中止とする
            }

            // The layer comes from the group's first machine. A manual layer uses the panel's
            // layer; otherwise an internal machine uses its own layer and an external one uses the
            // layer derived from its external entity.
            bool isManualLayer = LayerPanel is { ManualChecked: true };

            string baseFloorName = null;
            double height = 0;

            var um = new MachineNumberLinkedAlignmentInfo();
            um.Viewport = tempPoint.Viewport;
            um.MoveDirPlane = dict.MoveDirPlane;


            foreach (ClassifiedPartsCodeMachineItem items in dict.Values)
            {
                if (items.Count == 0)
                {
                    continue;
                }

                uint layerID;
                FacilityEntity fent = items[0];
                if (isManualLayer)
                {
                    layerID = GetLayerID();
                }
                else
                {
                    if (fent.ExternalID == 0)
                    {
                        layerID = fent.LayerID;
                    }
                    else
                    {
                        layerID = GetLayerIDBasedExternalEntityLayer(fent.ExternalID, fent.ID);
                    }
                }

                Point fentBasePoint = fent.BasePoint;
                Point fentExternalBasePoint = fent.ExternalBasePoint;

                MachineNumberLinked mml = CreateMachineNumberLinkedEntity(
                    tempPoint, 
                    layerID, 
                    items.PartsCode, 
                    items.PartsFullID, 
                    items.GetEntityIDs()
                );

                if (mml == null)
                {
                    GC.KeepAlive(this);
                    return false;
                }

                // Label position is the picked point plus the group offset. When the view normal
                // is parallel to Z, as in a plan view, Z is replaced by the machine's absolute
                // height. Example: external base Z 1000 and base Z 200 give label Z 1200, whatever
                // the pointer's Z.
                Point p = tempPoint.Point + items.Offset;
                Point vector = Point.ZVector;
                if (tempPoint.Normal.IsParallel(vector))
                {
                    p.Z = fentExternalBasePoint.Z + fentBasePoint.Z;
                }
                mml.BasePoint = p;

                // With alignment on, each label is registered with its group's nearest machine
                // median; Relocate then spreads overlapping labels by the panel margin once all
                // labels exist.
                if (panelMethod is { Alignment: true })
                {
                    um.Add(mml, items.NearestMedianPoint);
                }

                // 基準点を取得する
                if (baseFloorName == null)
                {
                    // 最初に見つけた機器のフロアを採用する
                    baseFloorName = fent.BaseFloorName;
                    var point = mml.BasePoint;
                    height = point.Z;
                }
            }

            if (panelMethod is { Alignment: true })
            {
                um.Relocate(panelMethod.Margin);
            }

            if (selectPoint != null && baseFloorName != null)
            {
                selectPoint.ToolTipText = GetToolTipText(baseFloorName, height);
            }

            return true;
        }

        /// <summary>
        /// 機器番号(リンク再定義用)を作成する
        /// </summary>
        private void CreateMachineNumberLinkedEntitiesForRelink()
        {
            // Each guard leaves the temporary labels unchanged when relink state is incomplete.
            if (this.relinkingEntity is null)
            {
                return;
            }
            if (selectMachineEntity is null)
            {
                return;
            }
            if (this.selectMachineEntityIDs is null)
            {
                return;
            }
            if (this.selectMnlEntityIDs is null)
            {
                return;
            }

            // The previous temporary labels are cancelled and their dummy highlights removed
            // before new ones are built.
            CancelUpdateEntities();

            foreach (uint id in selectMnlEntityIDs)
            {
                if (IsDummySelectEntity(id))
                {
                    RemoveDummySelectEntity(id);
                }
            }

            selectMnlEntityIDs.Clear();

            // 選択された機器を取得
            var dict = ClassifySelectedMachineFacilitiesForRelink(selectMachineEntityIDs);

            if (dict.Count == 0)
            {
                relinkingEntity.Delete();
                GC.KeepAlive(this);
                return; // 中止とする
            }

            // Old links are stripped first. Each group then gets a clone of the original, placed
            // by index with MoveBasePoint so the clones don't coincide, and set to the group's
            // code and ID. Example: A and B with code X plus C with code Y give two labels, at
            // index 0 and 1.
            relinkingEntity.DeleteLinkParts();

            int count = 0;
            tempMmlEntities.Clear();

            foreach (ClassifiedPartsCodeMachineItem item in dict.Values)
            {
                if (item.Count == 0)
                {
                    continue;
                }

                var mnl = CreateEntity(this.relinkingEntity) as MachineNumberLinked;
                if (mnl is not null)
                {
                    mnl.MoveBasePoint(this.relinkingEntity.CurrentViewport, count);

                    mnl.PartsCode = item.PartsCode;
                    mnl.PartsFullID = item.PartsFullID;
                    mnl.LinkParts(item.GetEntityIDs());

                    // Only the first clone takes over the original's linked items.
                    if (count == 0)
                    {
                        mnl.TransferLinkedItems(this.relinkingEntity);
                    }

                    AddDummySelectEntity(mnl.ID);
                    tempMmlEntities.Add(mnl);

                    this.selectMnlEntityIDs.Add(mnl.ID);

                    count++;
                }
            }

            // The original is deleted so the clones replace it.
            relinkingEntity.Delete();
            GC.KeepAlive(this);
        }

        /// <summary>
        /// 接続する機器を取得し、設定する
        /// </summary>
        /// <param name="selectEntity"></param>
        /// <param name="tempPoint"></param>
        /// <returns>取得した機器のﾘｽﾄ</returns>
        private ClassifiedPartsCodeMachineDictionary ClassifySelectedMachineFacilities(SelectEntity selectEntity
            , SelectedPoint tempPoint)
        {
            // A parts code entered in the dialog is assigned to each non-external facility whose
            // code is blank. The assignment happens before classified.Add, so these machines are
            // grouped under the new code.
            DbEntities entities = new DbEntities();

            // 設定済のﾊﾟｰﾂｺｰﾄﾞを取得する
            string settingKey = null;
            if (string.IsNullOrEmpty(settedPartsCode) == false)
            {
                settingKey = settedPartsCode.Trim();
            }

            List<SelectedEntity> l = selectEntity.GetTotalSelectedEntityList();

            // 図形を機種ごとに分割する
            ClassifiedPartsCodeMachineDictionary classified = new ClassifiedPartsCodeMachineDictionary();
            foreach (SelectedEntity selectedEntity in l)
            {
                if (selectedEntity.Entity is not FacilityEntity fent)
                {
                    continue;
                }

                if (fent.EnablePartsCode == false)
                {
                    continue;
                }

                // ﾊﾟｰﾂｺｰﾄﾞ該当しない場合は設定
                if (string.IsNullOrEmpty(settingKey) == false
                    && fent.IsExternal == false
                    && (string.IsNullOrEmpty(fent.PartsCode) || string.IsNullOrWhiteSpace(fent.PartsCode))
                   )
                {
                    fent.PartsCode = settingKey;
                    entities.Add(fent);
                }

                classified.Add(fent);
            }

            // ﾊﾟｰﾂｺｰﾄﾞを設定した場合は、機器の再作図を行う
            if (entities.Count > 0)
            {
                if (panelMethod is not null)
                {
                    RecreateMachineNumberLinkeds(entities, settingKey, null, panelMethod.Margin);
                }
                else
                {
                    RecreateMachineNumberLinkeds(entities, settingKey, null);
                }
            }
            
            // Offsets are computed only when a point is given; otherwise each group keeps its
            // default Offset.
            if (tempPoint is not null)
            {
                SetMachinePositionOffsets(classified, tempPoint);
            }

            return classified;
        }

        /// <summary>
        /// 機器番号（ﾘﾝｸ再定義用）作成用に、引数から機器を取得し分類する
        /// </summary>
        /// <param name="entityIDs">選択図形のIDs</param>
        /// <returns>取得した機器のﾘｽﾄ</returns>
        private ClassifiedPartsCodeMachineDictionary
            ClassifySelectedMachineFacilitiesForRelink(EntityKeys entityIDs)
        {
            // 機器を取得する
            ClassifiedPartsCodeMachineDictionary classified = new ClassifiedPartsCodeMachineDictionary();

            // Keys that no longer resolve to a facility are skipped.
            foreach (EntityKey id in entityIDs)
            {
                if (FindEntity(id.ExternalID, id.EntityID) is not FacilityEntity fent)
                {
                    continue;
                }

                classified.Add(fent);
            }
            GC.KeepAlive(this);
            return classified;
        }

        /// <summary>
        /// 機器の位置、オフセットを取得
        /// </summary>
        /// <param name="dict"></param>
        /// <param name="tempPoint"></param>
        private void SetMachinePositionOffsets(ClassifiedPartsCodeMachineDictionary dict, SelectedPoint tempPoint)
        {
            // Offsets need a non-empty dictionary, IsShowRubber, and a base machine; otherwise
            // they stay at their defaults.
            if (dict == null || dict.Count == 0)
            {
                return;
            }
            if (IsShowRubber == false)
            {
                return;
            }

            // 仮指定点用に
            Point tempPointPosition = tempPoint.Point;
            Viewport viewport = tempPoint.Viewport;

            FacilityEntity baseEnt = this.baseMachineEntity;

            if (baseEnt is not null)
            {
                // The median point is computed in the drawing plane, then shifted by the external
                // base point to get world coordinates.
                Point p = baseEnt.ExternalBasePoint;

                Point v = viewport.DrawingPlaneVector;
                Point n = viewport.DrawingPlaneNormal;
                Point baseMedianPoint = baseEnt.GetMedianPoint(viewport, n, v) + p;

                if (viewport != null)
                {
                    // With alignment, offsets put labels relative to the pointer; without it,
                    // offsets reproduce each machine's position relative to the base machine.
                    if (panelMethod != null)
                    {
                        if (panelMethod.Alignment)
                        {
                            dict.SetOffsetByMousePos(viewport, baseMedianPoint, tempPointPosition);
                        }
                        else
                        {
                            dict.SetOffsetByMachinePos(viewport, baseMedianPoint);
                        }

                        GC.KeepAlive(this);
                    }
                }
            }
        }

        /// <summary>
        /// コマンド開始時の設定を実施する SelectPointをセレクトする
        /// </summary>
        private void ResetBeginStatus()
        {
            // Back to facility selection: trackers cleared, view redrawn, and the message updated
            // for the new stage.
            ClearTracker();

            SelectItem = selectEntity;
            Invalidate();

            SetOperationMessage();
        }

        /// <summary>
        /// ツールチップテキストを取得
        /// </summary>
        /// <param name="baseFloorName"></param>
        /// <param name="height"></param>
        /// <returns></returns>
        private string GetToolTipText(string baseFloorName, double height)
        {
            // Height is converted with the floor setting and rounded to one decimal. Zero and
            // positive values get "+", and negative values already print "-". Example: if the
            // conversion returns 250.04 on floor "1F", the result is "1F+250".
            height = Calc.Round(
                FloorHeightSetting.GetReviceHeightFromFloor(height, baseFloorName), 1);

            string strHeight;
            if (height >= 0)
            {
                strHeight = "+";
            }
            else
            {
                strHeight = "";
            }

            var s = baseFloorName + strHeight + height;
            GC.KeepAlive(this);
            return s;
        }

        /// <summary>
        /// 機器番号（ﾘﾝｸ再定義用）作成用に、選択状態前を保存する
        /// </summary>
        private void BackupSelectStatus()
        {
            // Only in the relink machine stage. The current set is pushed onto the stack as a new
            // EntityKeys instance built from GetRange over all its keys.
            if (SelectItem == selectMachineEntity && selectMachineIDsHistory != null)
            {
                EntityKeys keys = selectMachineEntityIDs;
                if (keys is not null)
                {
                    var backupIDs = keys.GetRange(0, keys.Count);

                    selectMachineIDsHistory.Push(new EntityKeys(backupIDs));
                    GC.KeepAlive(this);
                }
            }
        }

        /// <summary>
        /// 機器番号（ﾘﾝｸ再定義用）作成用に、選択状態後を作成する
        /// </summary>
        private bool UndoSelectStatus()
        {
            // Works only in the relink machine stage with relink state present. An empty history
            // returns false, and OnBack then ends the command.
            if (SelectItem == selectMachineEntity && selectMachineIDsHistory is not null
                                                  && this.selectMachineEntityIDs is not null
                                                  && this.relinkingEntity is not null)
            {
                if (selectMachineIDsHistory.Count == 0)
                {
                    GC.KeepAlive(this);
                    return false;
                }

                // Compares the popped snapshot with the current set. Keys in both are left alone,
                // keys only in the current set lose their highlight, and keys only in the snapshot
                // gain one. Example: current {A,C}, snapshot {A,B}, so C is unhighlighted and B
                // highlighted.
                EntityKeys keys = selectMachineIDsHistory.Pop();

                var keys2 = keys.GetRange(0, keys.Count);

                foreach (EntityKey key in selectMachineEntityIDs)
                {
                    if (keys.Contains(key))
                    {
                        keys2.Remove(key);
                    }
                    else
                    {
                        RemoveDummySelectEntity(key.ExternalID, key.EntityID);
                    }
                }

                foreach (EntityKey key in keys2)
                {
                    AddDummySelectEntity(key.ExternalID, key.EntityID);
                }

                // The snapshot becomes the live set and the labels are rebuilt to match.
                selectMachineEntityIDs = keys;

                CreateMachineNumberLinkedEntitiesForRelink();

                return true;
            }

            return false;
        }

        /// <summary>
        /// 選択図形の中にﾊﾟｰﾂｺｰﾄﾞが無い機器がある場合は、ﾊﾟｰﾂｺｰﾄﾞを設定する
        /// </summary>
        /// <param name="selectEntity">選択図形のｸﾗｽ</param>
        /// <returns>ﾊﾟｰﾂｺｰﾄﾞの未設定がない場合はTRUE</returns>
        private bool CheckNoPartsCodeEntities(SelectEntity selectEntity)
        {
            // Count covers the non-external selection. With none, the result is true when only
            // external items are selected and false when nothing is.
            if (selectEntity.Count == 0)
            {
                if (selectEntity.ExternalCount > 0)
                {
                    GC.KeepAlive(this);
                    return true;
                }

                return false;
            }

            for (int i = 0; i < selectEntity.Count; i++)
            {
                if (selectEntity[i].Entity is not FacilityEntity fent)
                {
                    continue;
                }

                if (fent.EnablePartsCode == false)
                {
                    continue;
                }

                // The dialog appears at most once, for the first facility with a blank code. Its
                // code is stored for ClassifySelectedMachineFacilities to apply; cancel returns
                // false.
                if (string.IsNullOrEmpty(fent.PartsCode) || string.IsNullOrWhiteSpace(fent.PartsCode))
                {
                    // 確認ダイアログを表示する
                    var warningDlg = new MachineNumberLinkedWarningDialog();
                    var dialogResult = ModalDialog.Show(warningDlg);

                    if (dialogResult != DialogResult.OK)
                    {
                        GC.KeepAlive(this);
                        return false;
                    }

                    settedPartsCode = warningDlg.PartsCode;

                    GC.KeepAlive(this);
                    return true;
                }
            }

            GC.KeepAlive(this);
            return true;
        }

        /// <summary>
        /// 機器上での機器番号表示基準位置を更新する
        /// </summary>
        /// <param name="viewport">機器が見つかったViewport</param>
        private void UpdateRevisePointMode(Viewport viewport)
        {
            // Null base machine or viewport leaves reviseBasePoint unchanged. Otherwise it becomes
            // the machine's median in world coordinates, and the mode is reapplied.
            FacilityEntity baseEnt = baseMachineEntity;
            if (baseEnt is null)
            {
                return;
            }

            if (viewport is null)
            {
                return;
            }

            Point externalBasePoint = baseEnt.ExternalBasePoint;

            Point v = viewport.DrawingPlaneVector; // 描画面上のX位置
            Point n = viewport.DrawingPlaneNormal; // 描画面上のX位置の垂直線
            Point baseMedianPoint = baseEnt.GetMedianPoint(viewport, n, v) + externalBasePoint;

            reviseBasePoint = baseMedianPoint;

            UpdateRevisePointMode();
        }

        /// <summary>
        /// 機器番号の基準位置を変更する
        /// </summary>
        private void UpdateRevisePointMode()
        {
            // With alignment on, the base point is reset; otherwise reviseBasePoint is used. Panel
            // changes call this, so toggling alignment switches the mode immediately.
            if (panelMethod is not null && selectPoint is not null)
            {
                if (panelMethod.Alignment)
                {
                    selectPoint.SetBasePoint();
                }
                else
                {
                    selectPoint.SetBasePoint(reviseBasePoint);
                }

                GC.KeepAlive(this);
            }
        }

        /// <summary>
        /// 集約する機器(基準位置となる機器)を選択させるトラッカを作成する
        /// </summary>
        /// <param name="layoutID">機器が見つかったレイアウトID</param>
        /// <param name="viewport">機器が見つかったViewport</param>
        /// <param name="fent">機器</param>
        private void ShowChangeBaseEntityTracker(uint layoutID, Viewport viewport, FacilityEntity fent)
        {
            // Facilities without parts codes, and null input, are ignored. The tracker is created
            // once and its click handler subscribed once; later calls only move it.
            if (fent is not null && fent.EnablePartsCode && viewport is not null)
            {
                if (changeBaseEntityTracker == null)
                {
                    changeBaseEntityTracker = new Tracker
                    {
                        Type = TrackerType.RectangleFrame,
                        ClientColorNo = SystemColorNo.CommandComplepent,
                        ToolTipText = "機器番号を集約する機器を変更します",
                        Visible = true
                    };

                    changeBaseEntityTracker.Clicked += EnumBaseEntityTrackerClickedEvent;
                }

                // The name encodes "(externalID)[ID]", which EnumBaseEntityTrackerClickedEvent
                // parses back. Example: external 0, ID 12 gives "ChangeBaseEntity(0)[12]".
                string key = $"ChangeBaseEntity({fent.ExternalID})[{fent.ID}]";
                changeBaseEntityTracker.Name = key;
                changeBaseEntityTracker.LayoutID = layoutID;
                changeBaseEntityTracker.Viewport = viewport;

                Point externalBasePoint = fent.ExternalBasePoint;

                Point v = viewport.DrawingPlaneVector; // 描画面上のX位置
                Point n = viewport.DrawingPlaneNormal; // 描画面上のX位置の垂直線
                Point baseMedianPoint = fent.GetMedianPoint(viewport, n, v) + externalBasePoint;

                changeBaseEntityTracker.Point = baseMedianPoint;

                // Moving the tracker also makes this machine the base and refreshes the revise
                // point.
                baseMachineEntity = fent;

                UpdateRevisePointMode(viewport);

                AddTracker(changeBaseEntityTracker);
            }
            else
            {
                GC.KeepAlive(this);
            }
        }

        /// <summary>
        /// 次の機器を選択するトラッカが表示しているかどうか
        /// </summary>
        /// <returns>表示している場合はTRUE</returns>
        private bool IsShownNextBaseEntityTrackers()
        {
            // True if any candidate tracker is still shown; OnEnterStatus uses it to disable
            // Enter.
            if (baseEntityTrackerList is null)
            {
                return false;
            }

            foreach (Tracker tracker in this.baseEntityTrackerList.List)
            {
                if (ContainsTracker(tracker))
                {
                    GC.KeepAlive(this);
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// 操作状態に応じた操作メッセージを設定します
        /// </summary>
        private void SetOperationMessage()
        {
            // The message follows the SelectItem stage; each of the four stages has its own text.
            if (SelectItem == selectEntity)
            {
                OperationMessage = "機器を選択します。";
            }
            else if (SelectItem == selectPoint)
            {
                OperationMessage = "機器番号を作図する位置を指定します。";
            }
            else if (SelectItem == null)
            {
                OperationMessage = "機器番号を集約する機器を選択してください。";
            }
            else if (SelectItem == selectMachineEntity)
            {
                OperationMessage = "機器番号にリンクする機器を選択します。選択解除するとリンクから外れます。";
            }
        }

        /// <summary>
        /// 書式を参照する文字を選択状態に切り替える
        /// </summary>
        private void OnTextSettingSpuitClicked(object sender, EventArgs e)
        {
            // Clicking again while this key's dropper is active cancels it; otherwise the dropper
            // starts. The panel toggle mirrors the state.
            string spuitKey = "TextSetting";

            if (IsSpuiting() && spuitKey == GetSpuitKey())
            {
                CancelSpuit();
                this.panelFormat.TextSettingSpuitChecked = false;
            }
            else
            {
                StartSpuit(spuitKey, "書式を参照する文字を選択します", "Dropper");
                panelFormat.TextSettingSpuitChecked = true;
            }

            GC.KeepAlive(this);
        }

        /// <summary>
        /// 集約する機器トラッカの機器を探索し、集約基準機器を見つける
        /// </summary>
        /// <param name="tracker"></param>
        /// <param name="e"></param>
        private void EnumBaseEntityTrackerClickedEvent(Tracker tracker, TrackerEventArgs e)
        {
            // 基準位置を初期化する
            selectPoint.SetBasePoint();

            // 一度、クリアする
            SelectItem = null;
            ClearTracker();

            if (baseEntityTrackerList == null)
            {
                baseEntityTrackerList = new Trackers();
            }
            baseEntityTrackerList.Clear();

            // IDs are parsed from the clicked tracker's "(externalID)[ID]" name to exclude the
            // current base.
            uint baseEntityExternalID =
                (uint)StringConvert.GetParameterParenthesisToInt(tracker.Name, 0);
            uint baseEntityID =
                (uint)StringConvert.GetParameterBracketToInt(tracker.Name, 0);

            // 変更対象外の機器を取得しトラッカで示す
            List<SelectedEntity> list = selectEntity.GetTotalSelectedEntityList();

            const string trackerName = "BaseEntity({0})[{1}]";

            // Each qualifying selected facility except the current base gets a candidate tracker
            // at its median point. Example: base ID 12 among 12, 15 and 20 gives trackers for 15
            // and 20.
            for (int i = 0; i < selectEntity.TotalCount; i++)
            {
                SelectedEntity se = list[i];
                if (se.Entity is not FacilityEntity fent)
                {
                    continue;
                }
                if (fent.EnablePartsCode == false)
                {
                    continue;
                }

                if (fent.ExternalID == baseEntityExternalID &&
                    fent.ID == baseEntityID)
                {
                    continue;
                }

                Tracker trk = new Tracker
                {
                    Type = TrackerType.RectangleFrame,
                    ClientColorNo = SystemColorNo.Complepent,
                    Name = string.Format(trackerName, fent.ExternalID, fent.ID),
                    LayoutID = se.Layout.ID,
                };

                Viewport viewport = se.Viewport;
                trk.Viewport = viewport;

                Point p = fent.ExternalBasePoint;

                Point v = viewport.DrawingPlaneVector;

                Point n = viewport.DrawingPlaneNormal; // 描画面上のX位置の垂直線
                Point baseMedianPoint = fent.GetMedianPoint(viewport, n, v) + p;
                trk.Point = baseMedianPoint;

                trk.Visible = true;
                trk.Clicked += SetNewBaseEntityTrackerClickedEvent;

                baseEntityTrackerList.Add(trk);
            }

            this.AddTrackers(baseEntityTrackerList);

            SetOperationMessage();
        }

        /// <summary>
        /// 新しい機器を選択するトラッカの機器を探索し、新・集約基準機器を見つける
        /// </summary>
        /// <param name="tracker"></param>
        /// <param name="e"></param>
        private void SetNewBaseEntityTrackerClickedEvent(Tracker tracker, TrackerEventArgs e)
        {
            // 元のトラッカをクリアする
            ClearTracker();

            // 次のポイント指定状態に戻す
            SelectItem = selectPoint;

            uint baseEntityExternalID =
                (uint)StringConvert.GetParameterParenthesisToInt(tracker.Name, 0);
            uint baseEntityID =
                (uint)StringConvert.GetParameterBracketToInt(tracker.Name, 0);

            DbEntity dbEntity = FindEntity(baseEntityExternalID, baseEntityID);

            FacilityEntity fent = dbEntity as FacilityEntity;

            ShowChangeBaseEntityTracker(tracker.LayoutID, tracker.Viewport, fent);

            SetOperationMessage();
        }

        /// <summary>
        /// Reapplies the base-point mode for the new panel values and repeats the last preview.
        /// </summary>
        public void OnPanelChanged(object sender, EventArgs e)
        {
            UpdateRevisePointMode();
            RepeatTemp();
        }

        #endregion Private Methods

        #region Private Enums (1)

        /// <summary>
        /// コマンドの内容
        /// </summary>
        private enum CmdMode
        {
            // ReSharper disable InconsistentNaming

            /// <summary>
            /// 設定なし
            /// </summary>
            Unknown = 0,

            /// <summary>
            /// 機器番号を作成する
            /// </summary>
            Create = 1,

            /// <summary>
            /// 機器番号とリンクしている図形をリンク再定義する
            /// </summary>
            Relink = 2

            // ReSharper restore InconsistentNaming
        }

        #endregion Private Enums

        /// <summary>
        /// Machines sharing one parts ID and parts code, with the group's placement offset. Code,
        /// ID and head values come from the first machine, with "" or null when the group is empty.
        /// </summary>
        private class ClassifiedPartsCodeMachineItem : List<FacilityEntity>
        {
            /// <summary>
            /// 機器位置とのオフセット
            /// </summary>
            public Point Offset;

            /// <summary>
            /// 機器中心に最も近い位置
            /// </summary>
            public Point NearestMedianPoint;

            public string PartsCode { get => Count == 0 ? "" : HeadEntity.PartsCode; }
            
            public string PartsFullID { get => Count == 0 ? "" : HeadEntity.PartsID.FullID; }
            
            public FacilityEntity HeadEntity { get => Count == 0 ? null : this[0]; }
            
            public FacilityEntity TailEntity { get => Count == 0 ? null : this[Count - 1]; }

            /// <summary>
            /// Builds keys for every machine in the group, for linking.
            /// </summary>
            public EntityKeys GetEntityIDs()
            {
                EntityKeys ids = new EntityKeys();
                foreach (FacilityEntity fent in this)
                {
                    ids.Add(fent.ExternalID, fent.ID);
                }
                return ids;
            }
            
            /// <summary>
            /// 機器の基準位置に最も近い位置を求める
            /// </summary>
            /// <param name="baseViewport"></param>
            /// <param name="medianPoint"></param>
            /// <returns></returns>
            public bool SetNearestMachineMedianPoint(Viewport baseViewport, Point medianPoint)
            {
                // Picks the machine whose median point is closest, in paper-space XY, to the given
                // point. Ties within 1e-3 keep the earlier machine. An empty group returns false
                // and leaves NearestMedianPoint empty.
                Point base2D;
                if (baseViewport is not null)
                {
                    Matrix transformer = baseViewport.ToPaperMatrix;
                    base2D = medianPoint * transformer;
                }
                else
                {
                    base2D = medianPoint;
                }

                bool isFirst = false;
                double nearestDistance = 0;
                NearestMedianPoint = Point.Empty;
                foreach (FacilityEntity fent in this)
                {
                    Point externalBasePoint = fent.ExternalBasePoint;

                    Point v = baseViewport.DrawingPlaneVector;
                    Point n = baseViewport.DrawingPlaneNormal;
                    Point entityMedianPoint = fent.GetMedianPoint(
                        baseViewport
                        , n
                        , v
                    ) + externalBasePoint;

                    Point target2D;
                    if (baseViewport is not null)
                    {
                        Matrix transformer = baseViewport.ToPaperMatrix;
                        target2D = entityMedianPoint * transformer;
                    }
                    else
                    {
                        target2D = entityMedianPoint;
                    }

                    double distance = target2D.DistanceXY(base2D);

                    // isFirst turns true at the first machine and marks that a candidate was
                    // found.
                    if (isFirst == false || distance + 1e-3 < nearestDistance)
                    {
                        isFirst = true;
                        nearestDistance = distance;
                        NearestMedianPoint = entityMedianPoint;
                    }
                }

                return isFirst;
            }
        }

        /// <summary>
        /// Groups facilities under the key full parts ID + backslash + parts code, with a null code
        /// treated as "", so machines with the same ID but different codes get separate labels.
        /// </summary>
        private class ClassifiedPartsCodeMachineDictionary
        {
            private Dictionary<string, ClassifiedPartsCodeMachineItem> dict;

            public int Count
            {
                get
                {
                    var r = dict.Count;
                    GC.KeepAlive(this);
                    return r;
                }
            }

            /// <summary>
            /// Set by SetOffsetByMousePos and copied into the alignment info by
            /// CreateMachineNumberLinkedEntities.
            /// </summary>
            public MachineNumberLinked.Direction MoveDirPlane;

            public ClassifiedPartsCodeMachineDictionary() => this.dict = new Dictionary<string, ClassifiedPartsCodeMachineItem>();

            public Dictionary<string, ClassifiedPartsCodeMachineItem>.ValueCollection Values
            {
                get
                {
                    var r = this.dict.Values;
                    GC.KeepAlive(this);
                    return r;
                }
            }

            /// <summary>
            /// Null entities and entities without parts codes are ignored; the group for a key is
            /// created on first use.
            /// </summary>
            public void Add(FacilityEntity fent)
            {
                if (fent is not null && fent.EnablePartsCode)
                {
                    string partsCode = fent.PartsCode == null ? "" : fent.PartsCode;

                    var key = fent.PartsID.FullID + "\\" + partsCode;
                    if (this.dict.ContainsKey(key) == false)
                    {
                        this.dict.Add(key, new ClassifiedPartsCodeMachineItem());
                    }

                    this.dict[key].Add(fent);
                    GC.KeepAlive(this);
                }
                else
                {
                    GC.KeepAlive(this);
                }
            }
            
            /// <summary>
            /// オフセットを機器位置にあるようにつける
            /// </summary>
            /// <param name="baseViewport"></param>
            /// <param name="baseMedianPoint"></param>
            public void SetOffsetByMachinePos(Viewport baseViewport, Point baseMedianPoint)
            {
                // Each group's offset is its nearest machine median projected onto the drawing
                // plane through the base median, minus that median. Labels then sit relative to
                // the pick point as machines sit relative to the base. The offset is zero when the
                // group is empty or the machine is the base.
                var values = dict.Values;
                GC.KeepAlive(this);
                foreach (var item in values)
                {
                    if (item.SetNearestMachineMedianPoint(baseViewport, baseMedianPoint) == false)
                    {
                        Point zeroVector = Point.Empty;
                        item.Offset = zeroVector;
                        continue;
                    }

                    // 距離を求める
                    if (baseMedianPoint.IsNear(item.NearestMedianPoint))
                    {
                        Point zeroVector = Point.Empty;
                        item.Offset = zeroVector;
                        continue;
                    }

                    Plane pl = new Plane();
                    pl.Point = baseMedianPoint;
                    Point planeNormal = baseViewport.DrawingPlaneNormal;
                    pl.Normal = planeNormal;
                    Point target = pl.Project(item.NearestMedianPoint);

                    Point offsetVector = target - baseMedianPoint;
                    item.Offset = offsetVector;
                }
                GC.KeepAlive(this);
            }
            
            /// <summary>
            /// オフセットをマウス位置にあるようにつける
            /// </summary>
            /// <param name="baseViewport"></param>
            /// <param name="medianPoint"></param>
            /// <param name="mousePoint"></param>
            public void SetOffsetByMousePos(Viewport baseViewport, Point medianPoint, Point mousePoint)
            {
                // The vector from the base median to the mouse is projected onto the drawing
                // plane, and its angle to the drawing X axis is normalised with Angle.ReviseHalf.
                // A value strictly within ±45° (with a 1e-3 tolerance) chooses a horizontal
                // direction; otherwise a vertical one.
                var medianPlane = new Plane();
                medianPlane.Point = medianPoint;
                Point medianNormal = baseViewport.DrawingPlaneNormal;
                medianPlane.Normal = medianNormal;
                Point targetVector = medianPlane.Project(mousePoint) - medianPoint;

                Point xVector = baseViewport.DrawingPlaneVector;

                // 90°多い場合は、描画平面の変更を行う
                double rotateAngle = Plane.GetRotateAngle(
                    baseViewport.DrawingPlaneNormal
                    , targetVector
                    , xVector
                );

                double reviseAngle = Angle.ReviseHalf(rotateAngle);

                bool isCloseUpDown;
                if (reviseAngle > 0)
                {
                    isCloseUpDown = reviseAngle - 1e-3 < 45;
                }
                else
                {
                    isCloseUpDown = reviseAngle - 1e-3 > -45;
                }

                var projectPlane = new Plane();
                projectPlane.Point = mousePoint;

                if (isCloseUpDown)
                {
                    // x or -x方向
                    Point vector = baseViewport.DrawingPlaneVector;
                    // A positive X component, meaning the mouse is toward +X, gives a projection
                    // plane with normal -X and direction Left; the other sign gives Right. The Y
                    // branch gives Up and Down the same way.
                    if (targetVector.ComponentsOfVector(vector) > 0)
                    {
                        Point normal = -(baseViewport.DrawingPlaneVector);
                        projectPlane.Normal = normal;

                        MoveDirPlane = MachineNumberLinked.Direction.Left;
                    }
                    else
                    {
                        Point normal = baseViewport.DrawingPlaneVector;
                        projectPlane.Normal = normal;

                        MoveDirPlane = MachineNumberLinked.Direction.Right;
                    }
                }
                else
                {
                    // y or -y方向
                    Point vector = baseViewport.DrawingPlaneYVector;
                    if (targetVector.ComponentsOfVector(vector) > 0)
                    {
                        Point normal = -(baseViewport.DrawingPlaneYVector);
                        projectPlane.Normal = normal;

                        MoveDirPlane = MachineNumberLinked.Direction.Up;
                    }
                    else
                    {
                        Point normal = baseViewport.DrawingPlaneYVector;
                        projectPlane.Normal = normal;

                        MoveDirPlane = MachineNumberLinked.Direction.Down;
                    }
                }

                var values = dict.Values;
                GC.KeepAlive(this);
                foreach (ClassifiedPartsCodeMachineItem item in values)
                {
                    if (item.SetNearestMachineMedianPoint(baseViewport, medianPoint) == false)
                    {
                        Point zeroVector = Point.Empty;
                        item.Offset = zeroVector;
                        continue;
                    }

                    // The offset is the machine median projected onto the plane through the mouse,
                    // minus the mouse. Example (horizontal, drawing X = world X): mouse (100,50),
                    // machine (20,80) project to (100,80), giving offset (0,30). Labels form a
                    // column at the mouse, each at its machine's height.
                    Point target = projectPlane.Project(item.NearestMedianPoint);
                    Point offsetVector = target - mousePoint;
                    item.Offset = offsetVector;
                }
                GC.KeepAlive(this);
            }
        }
        
        /// <summary>
        /// One label with its paper-space box, used for overlap tests, and its representative
        /// machine point, used for ordering.
        /// </summary>
        private class MachineNumberLinkedInfo
        {
            public Rectangle BoundingBoxXY;

            public Point DelegatedMachinePoint;

            public MachineNumberLinked Entity;
        }

        /// <summary>
        /// Labels whose boxes overlap the first label's box, kept sorted along MoveVector.
        /// </summary>
        private class OverlappedMachineNumberLinkedList
        {
            public Point MoveVector;

            private List<MachineNumberLinkedInfo> list;

            /// <summary>
            /// 先頭の機器番号
            /// </summary>
            public MachineNumberLinkedInfo HeadItem { get => list.Count > 0 ? list[0] : null; }

            public int Count
            {
                get
                {
                    var r = list.Count;
                    GC.KeepAlive(this);
                    return r;
                }
            }

            public OverlappedMachineNumberLinkedList() => this.list = new List<MachineNumberLinkedInfo>();

            /// <summary>
            /// Orders by each machine point's component along MoveVector; nearly equal components
            /// count as equal.
            /// </summary>
            private int Compare_MoveVectorOrder(MachineNumberLinkedInfo info1, MachineNumberLinkedInfo info2)
            {
                Point p1 = info1.DelegatedMachinePoint;
                Point p2 = info2.DelegatedMachinePoint;

                double c1 = p1.ComponentsOfVector(MoveVector);
                double c2 = p2.ComponentsOfVector(MoveVector);

                if (Calc.IsNearValue(c1, c2))
                {
                    GC.KeepAlive(this);
                    return 0;
                }

                return c1 < c2 ? -1 : 1;
            }

            /// <summary>
            /// 機器を追加し、追加した要素を動かす方向に沿って、機器を並び替える
            /// </summary>
            /// <param name="boxInfo"></param>
            public void AddWithSort(MachineNumberLinkedInfo boxInfo)
            {
                // The whole list is re-sorted after each insertion, so the head is always the
                // lowest along MoveVector.
                this.list.Add(boxInfo);

                this.list.Sort(Compare_MoveVectorOrder);
                GC.KeepAlive(this);
            }

            /// <summary>
            /// The first label stays put; label i is moved by MoveBasePoint with the margin, its
            /// index and the direction. Example: three overlapping labels move indices 1 and 2
            /// only.
            /// </summary>
            public void Relocate(Viewport viewport, double margin, MachineNumberLinked.Direction dir)
            {
                if (this.list.Count <= 1)
                {
                    GC.KeepAlive(this);
                    return;
                }

                int count = this.list.Count;
                for (int i = 1; i < count; i++)
                {
                    this.list[i].Entity.MoveBasePoint(viewport, margin, i, dir);
                }

                GC.KeepAlive(this);
            }
        }
        
        private partial class MachineNumberLinkedAlignmentInfo
        {
            /// <summary>
            /// Viewport is used for the paper transform of each box; MoveDirPlane defaults to Left
            /// until set.
            /// </summary>
            public Viewport Viewport;
            public MachineNumberLinked.Direction MoveDirPlane;

            private List<OverlappedMachineNumberLinkedList> overlappedListArray;

            public int Count
            {
                get
                {
                    var r = overlappedListArray.Count;
                    GC.KeepAlive(this);
                    return r;
                }
            }

            public MachineNumberLinkedAlignmentInfo()
            {
                this.overlappedListArray = new List<OverlappedMachineNumberLinkedList>();

                this.MoveDirPlane = MachineNumberLinked.Direction.Left;
            }

            public void Add(MachineNumberLinked entity, Point delegatedMedianPoint)
            {
                MachineNumberLinkedInfo newItems = new MachineNumberLinkedInfo();
                newItems.Entity = entity;
                newItems.DelegatedMachinePoint = delegatedMedianPoint;

                // The box is converted to paper space with Z zeroed, so overlap is tested in 2D.
                Box box = entity.GetBoundingBox();
                var rect = box.GetRectangle(box.Normal);

                // 紙へ変換する
                var vp = this.Viewport;
                if (vp is not null)
                {
                    Matrix transformer = vp.ToPaperMatrix;
                    rect *= transformer;
                }

                rect.Center.Z = 0;
                newItems.BoundingBoxXY = rect;

                // A new label joins the first group whose head box overlaps it; being outside or
                // only touching on a line does not count. Only the head is tested.
                foreach (OverlappedMachineNumberLinkedList items in overlappedListArray)
                {
                    if (items.Count == 0)
                    {
                        continue;
                    }

                    var resType = items.HeadItem.BoundingBoxXY.ContainsPlane(newItems.BoundingBoxXY);
                    if (resType is Rectangle.ContainsRes.OutSide or Rectangle.ContainsRes.OnLine)
                    {
                        continue;
                    }

                    // 重なりが条件内であった
                    items.AddWithSort(newItems);
                    GC.KeepAlive(this);
                    return;
                }

                // 重なったものが見つからなかった
                var overlapItemsNew = new OverlappedMachineNumberLinkedList();

                // With no overlap a new group starts, taking the move vector of this alignment
                // info.
                Point moveVector = MoveVector;
                overlapItemsNew.MoveVector = moveVector;
                overlapItemsNew.AddWithSort(newItems);

                this.overlappedListArray.Add(overlapItemsNew);

                GC.KeepAlive(this);
            }

            /// <summary>
            /// 機器番号を移動させる
            /// </summary>
            public void Relocate(double margin)
            {
                // Each overlap group spreads its labels in the shared direction.
                foreach (OverlappedMachineNumberLinkedList items in this.overlappedListArray)
                {
                    items.Relocate(this.Viewport, margin, MoveDirPlane);
                }

                GC.KeepAlive(this);
            }
        }
    }
}
