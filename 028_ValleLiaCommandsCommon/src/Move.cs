/*
 * Runs an interactive move command for the selected drawing entities, plus a second mode, driven
 * by "CGMove" operations, that moves one shading-calculation entity by a given vector.
 * OnInitialize parses the command and argument strings and builds the panels and a base-point
 * tracker. OnStart then makes the selection, vector pick, point pick or numeric panel input the
 * active step. Each preview restores the last change, grows the set through
 * GetExpandedSelectEntities, whose result is cached until a panel state or the move direction
 * changes, and then moves it with MoveEntities. OnSelectVector or OnEnter flushes the change; a
 * normal run that ends unconfirmed undoes its flushed steps.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using ValleLia.Databases;
using ValleLia.Drawing;
using ValleLia.Entities;
using ValleLia.Entities.Architecture;
using ValleLia.Entities.Drawing;
using ValleLia.Entities.Facility;
using ValleLia.Entities.FacilityItems;
using ValleLia.Entities.General;
using ValleLia.Math;
using static ValleLia.Math.View;
using ValleLia.Primitives;
using ValleLia.Tools;
using static ValleLia.Commands.CommandCommon;
using FindSleeveInfo = ValleLia.Commands.CommandCommon.FindSleeveInfo;
using FindSleeveInfos = ValleLia.Commands.CommandCommon.FindSleeveInfos;
using Point = ValleLia.Math.Point;
using Line = ValleLia.Math.Line;
using SingleLine = ValleLia.Entities.Facility.SingleLine;
using BeamPenetrationArea = ValleLia.Entities.Architecture.BeamPenetrationArea;
using Cube = ValleLia.Primitives.Cube;
using ElectricWire = ValleLia.Entities.Facility.ElectricWire;
using Layout = ValleLia.Drawing.Layout;
using Measure = ValleLia.Entities.General.Measure;
using Viewport = ValleLia.Drawing.Viewport;
using PartsConnectPanel = ValleLia.Commands.Parts.PartsConnectPanel;

namespace ValleLia.Commands.Common
{
    public class Move : Reproduce
    {
        private SelectEntity selectEntity;                      // これから移動する要素
        private DbEntities selectEntities;                      // これから移動する要素
        /// <summary>
        /// Subset of selectEntities that passes IsEnableSelectEntityAlignmentMode. It replaces
        /// selectEntities as the moved set whenever IsAlignmentMode is true, and it is rebuilt each
        /// time selectEntities is reassigned, so the two sets never describe different selections.
        /// </summary>
        private DbEntities selectEntitiesAlignmentMode;         // これから移動する要素(揃えモード用)
        /// <summary>
        /// Result of the last expansion in GetExpandedSelectEntities. Null, or a change of the
        /// snapshot flags below, makes the next call rebuild it. Callers always receive a copy,
        /// never this instance, so they may add to their set freely.
        /// </summary>
        private DbEntities cacheExpandEntities = null;          // 展開後の要素のキャッシュ
        /// <summary>
        /// Per-block entity sets collected during expansion when IsAlignmentMode is true, keyed by
        /// a block ID that AddToFacilityMoveDB merges on overlap; null outside alignment mode.
        /// GetExpandedSelectEntities copies it into the caller's dictionary so MoveEntities can
        /// move each block by its own offset.
        /// </summary>
        private Dictionary<uint, DbEntities> cacheFacilityMoveDB = null;            // 移動先の要素のキャッシュ
        private SelectVector selectVector;
        private SelectPoint selectPoint;
        private Viewport viewport;
        /// <summary>
        /// True when the base point came from arguments (TrackerInfo or the divide restart) rather
        /// than from the first picked point. SetSelectVector then starts the vector pick at
        /// basePoint, and OnBack during the pick ends the command instead of asking for a new
        /// point.
        /// </summary>
        private bool basePointMode;                             // 基準点設定モード
        /// <summary>
        /// Start point of the move; also the anchor for RotateMatrixEntities, CreateMoveVectorDB
        /// and the cut-paste copy.
        /// </summary>
        private Point basePoint;                                // 基準点
        /// <summary>
        /// Tracker drawn at basePoint; clicking it calls TrackerClickedEvent. It is null when no
        /// selected item carries a layout, so most uses check it first.
        /// </summary>
        private Tracker basePointTracker;
        private SelectFacilityModePanel facilityModePanel = null;   // 展開の部品または材料の選択用パネル
        /// <summary>
        /// Copy of facilityModePanel shown in the right-click menu, created only in
        /// OnShownContextForm. While it exists, cut-paste changes are written to it instead of to
        /// the ribbon panel.
        /// </summary>
        private SelectFacilityModePanel contextFacilityModePanel = null;
        private MovePanel movePanel = null;                     // 移動の方向/距離用パネル
        private PartsConnectPanel connectPanel = null;          // 部材の接続用パネル
        private PartsConnectPanel contextConnectPanel = null;   // 部品の接続用パネル
        private bool moveText = false;                          // テキストをいっしょに移動するかどうか
        private bool moveTextHaveLine = false;                  // テキストをいっしょに移動する場合、テキストに引き出し線が付属するかどうか
        private bool baseAngleMode = false;                     // 基準点からの角度設定を行う
        /// <summary>
        /// Starts as the X unit vector and is rotated about Z by the angle argument;
        /// SetSelectVector passes it to selectVector as the initial direction when baseAngleMode is
        /// on.
        /// </summary>
        private Point baseVector;                               // 基準点からの初期化角度
        private string baseAnglePitch;                          // 角度入力欄の初期化データ
        private bool baseLengthMode = false;                    // 基準点からの距離初期化データ
        private double baseLengthPitch = 0;                     // 基準点からの距離初期化データ
        /// <summary>
        /// keepAnglePitch and keepRevise hold the normal-mode vector panel values while cut-paste
        /// is active; CatCancelEntities writes them back.
        /// </summary>
        private string keepAnglePitch;                          // 角度の保存用
        private double keepLengthPitch = 0;                     // 距離の保存用
        private bool keepRevise = false;                        // 座標軸調整の保存用
        private bool keepCatPasteIsConnect = false;             // カットペーストの時の連結デフォルト値の保存用
        private bool addPanelFlag = false;                      // パネルが表示されているかどうか
        /// <summary>
        /// Set true at the end of normal initialization so the first expansion always rebuilds the
        /// cache; GetExpandedSelectEntities clears it after the rebuild.
        /// </summary>
        private bool addDummyFlag = false;                      // ダミー要素を確定したかどうか
        /// <summary>
        /// Snapshot of facilityModePanel.ExpandEntity at the last cache rebuild. Code that wants a
        /// rebuild on the next preview stores the inverse of the current panel value here, which
        /// makes the comparison in GetExpandedSelectEntities fail once.
        /// </summary>
        private bool expandCheck = false;                       // 前回の展開/単体のチェック状態
        /// <summary>
        /// isSleeveExpand and isAlignmentMode follow the same snapshot scheme for the sleeve expand
        /// box and for IsAlignmentMode.
        /// </summary>
        private bool isSleeveExpand = false;                    // 前回のインライン展開のチェック状態
        private bool isAlignmentMode = false;                   // 前回の「揃え」チェック状態
        /// <summary>
        /// Null means the next OnMoveVector is the first of a pick, so it takes its base point from
        /// the event.
        /// </summary>
        private SelectedVector lastTempItem;                    // 最後のSelectedVector 展開する前の移動する要素を取り出す時に使用する
        private SpotPartsRotateControl contextControl;          // 座標軸調整のコントロール
        private bool textLock = false;                          // テキストの角度を固定する
        private bool textSearch = false;                        // テキストを基準点に移動させる
        private bool firstSearchSet = false;                    // テキストの基準点を初期化する用
        /// <summary>
        /// Non-zero selects the shading-calculation mode in every handler. It is set only from
        /// args[1] of a command whose fourth part is "CG".
        /// </summary>
        private uint shadingMoveEntityID = 0;                   // 採光計算用の移動IDを保持
        /// <summary>
        /// Set for a normal run and cleared on confirmation; while it is true, OnEnd undoes every
        /// flushed step.
        /// </summary>
        private bool isUndo = false;                            // Undo用
        private bool reStartForDivide = false;                  // ルート分割後の再開始
        /// <summary>
        /// Set by a "DivideRoute" argument; OnStart then ends this command at once and launches the
        /// route divide command built by CreateCommandKeyForDivideToMove.
        /// </summary>
        private bool divideToMove = false;                      // ルート分割後に移動を再開する
        /// <summary>
        /// Trackers created by CreateDivideToMoveTracker, one per divided entity, with the entity
        /// ID in Name; clicking one makes that entity the moved selection.
        /// </summary>
        private List<Tracker> trackerList = null;               // 分割移動で移動する要素を選び直すトラッカー
        /// <summary>
        /// Point passed to the route divide command. It comes from GetMouseSearchPoint, the
        /// TrackerInfo base point, the ReCommand arguments or a clicked divide tracker.
        /// </summary>
        private Point mouseSearchPoint;
        /// <summary>
        /// Sleeve data filled during expansion and set to null when it holds nothing; MoveEntities
        /// applies each container's extra shift to the sleeve entities listed here.
        /// </summary>
        private CommandCommon.FindSleeveInfos findSleeveInfos;

        /// <summary>
        /// Turns on three base-class update switches; all other state is set in OnInitialize.
        /// </summary>
        public Move()
        {
            this.EnabledUpdateAutoEnvelope = true;
            this.EnabledUpdateAutoWiringHiddenLine = true;
            this.EnabledChangeFlag = true;
        }
        /// <summary>
        /// Alignment needs more than one selected entity; with one entity the normal move sets are
        /// used even when the box is checked. It reads movePanel and selectEntities, so it is only
        /// valid after OnInitialize built them.
        /// </summary>
        private bool IsAlignmentMode { get { return (movePanel.Alignment && selectEntities.Count > 1); } }

        /// <summary>
        /// コマンド状態が変更されるときに呼ばれます
        /// </summary>
        /// <param name="selectEntity">選択されているオブジェクトのリスト</param>
        /// <param name="cmd">実行されるコマンド（メインコマンド|サブコマンド...）</param>
        /// <param name="status">コマンドの状態</param>
        public static void OnCommandStatus(SelectEntity selectEntity, string[] cmd, CommandStatus status)
        {
            // 採光計算内の移動
            if (cmd.Length > 3 && cmd[3] == "CG")
            {
                // The shading variant names its entity in the arguments, so it is enabled without
                // any selection.
                status.Enabled = true;
            }
            else
            {
                // 通常の移動
                status.Enabled = false;
                // A normal move needs at least one selected entity.
                if (selectEntity.Count > 0)
                {
                    status.Enabled = true;
                }
            }
        }


        /// <summary>
        /// コマンドが最初に実行されるときに呼ばれます
        /// </summary>
        /// <param name="selectEntity">選択されているオブジェクトのリスト</param>
        /// <param name="cmd">実行されるコマンド（メインコマンド|サブコマンド...）</param>
        /// <param name="args">コマンドへの引数</param>
        /// <returns>コマンドの初期化に成功すればtrue</returns>
        public override bool OnInitialize(string[] cmd, string[] args, SelectEntity selectEntity)
        {
            // Only marker-shaped entities may be moved, the same rule OnSelectingEntity applies,
            // so the others are dropped. IDs are collected first and removed in one call after the
            // loop, which avoids changing Items while indexing it.
            var deleteIDs = new UInt32Collection();
            for (int i = 0; i < selectEntity.Items.Count; i++)
            {
                IMarker marker = selectEntity.Items[i].Entity as IMarker;
                if (marker == null || marker.IsMarkerShape == false)
                {
                    deleteIDs.Add(selectEntity.Items[i].Entity.ID);
                }
            }
            selectEntity.Remove(deleteIDs);

            // Reset before the argument checks so that only a "CG" command with a non-zero ID
            // turns on shading mode.
            this.shadingMoveEntityID = 0;
            this.selectEntity = selectEntity;

            this.isUndo = false;
            this.reStartForDivide = false;

            // 採光計算内の移動
            if (cmd.Length > 3 && cmd[3] == "CG")
            {
                // args[1] carries the shading entity ID; if it is missing, unparsable to a
                // non-zero value, or zero, the command does not start.
                if (args.Length > 1)
                {
                    this.shadingMoveEntityID = StringConvert.ToUInt32(args[1]);
                }
                if (this.shadingMoveEntityID == 0)
                {
                    return false;
                }
                // Shading mode builds its panels but never adds them with AddPanel, so they only
                // hold the state MoveByPanel reads: input mode on, vector type 1, no alignment and
                // no expansion.
                this.movePanel = new MovePanel();
                this.movePanel.Alignment = false;
                this.movePanel.VectorType = 1;                          // 移動を矢印で指定する
                this.movePanel.InputMode = true;                        // 採光計算内の移動
                this.facilityModePanel = new SelectFacilityModePanel(false);
                this.facilityModePanel.ExpandEntity = false;            // 採光計算内の移動
                this.facilityModePanel.ShapeMode = false;
                this.expandCheck = false;
                this.isSleeveExpand = false;
                this.addDummyFlag = false;

                // No viewport and no base-point tracker in this mode; the vector always arrives
                // through OnOperation and the panel.
                this.viewport = null;
                this.selectVector = new SelectVector();
                this.selectPoint = new SelectPoint();
                this.selectEntities = new DbEntities();

                this.cy = Matrix.Identity;

                // addPanelFlag makes CGMoveFlush recalculate lifting height and static pressure
                // after each commit.
                this.addPanelFlag = true;                               // 採光計算内の移動

                this.basePointMode = false;                             // 採光計算内の移動
                this.basePointTracker = null;                           // 採光計算内の移動
                this.baseVector = Point.XVector;                        // 採光計算内の移動

                this.textLock = false;

                // OnEnd clears rubberOutSideItem, so it must exist in this branch as well.
                this.rubberOutSideItem = new RubberOfPrimitive();
            }
            else
            {
                // 要素をパラメータなしで選択可能とする
                this.ObjectStart = selectEntity.Count > 0;
                if (! this.ObjectStart)
                {
                    // Nothing was left after the marker filter, so initialization fails.
                    return false;
                }
                // Normal runs roll back flushed steps on exit unless a confirmation clears this
                // flag.
                this.isUndo = true;

                // Clicking the tracker calls TrackerClickedEvent, which switches to picking a new
                // base point.
                this.basePointTracker = new Tracker();
                this.basePointTracker.ClientColorNo = SystemColorNo.RouteSegment;
                this.basePointTracker.CursorName = "MoveBasePoint";
                this.basePointTracker.ToolTipText = "移動元となる基準点を変更します。";
                this.basePointTracker.Clicked += this.TrackerClickedEvent;
                var useTracker = false;
                var dragged = false;
                // Walks the selection from the last item back and stops at the first item that has
                // a layout; that item supplies the tracker's layout, the viewport and the base
                // point. A wedge facility there sets dragged, which later turns on Revise in the
                // vector panel.
                for (int i = selectEntity.Count - 1; i >= 0; i--)
                {
                    if (selectEntity[i].Layout == null)
                    {
                        continue;
                    }
                    var layout = selectEntity[i].Layout;
                    this.basePointTracker.LayoutID = layout.ID;
                    this.viewport = selectEntity[i].Viewport;
                    this.basePointTracker.Viewport = this.viewport;
                    var entity = selectEntity[i].Entity as Entity;
                    if (entity != null)
                    {
                        basePoint = entity.BasePoint;
                        this.basePointTracker.Point = basePoint;
                        var facility = entity as FacilityEntity;
                        if (facility != null)
                        {
                            if (facility.IsWedge())
                            {
                                dragged = true;
                            }
                        }
                    }
                    useTracker = true;
                    break;
                }
                this.basePointMode = false;
                // No item had a layout, so no tracker is shown; the TrackerInfo branch or the
                // first OnMoveVector may still create one.
                if (! useTracker)
                {
                    this.basePointTracker = null;
                }
                this.baseVector = Point.XVector;
                // GetEntities turns single-line items into their route entities and adds wall
                // fixtures and linked beam penetration areas.
                this.selectEntities = this.GetEntities(selectEntity);

                // 移動先を一時点で指定しているか確認する
                int stopIndex = args.Length;
                for (int i = 0; i < args.Length; i++)
                {
                    if (args[i] == "AddPointToArg")
                    {
                        stopIndex = i;
                        break;
                    }
                }

                // 基準点トラッカーのパラメータを設定する
                if (stopIndex >= 5 && args[1] == "TrackerInfo")
                {
                    this.basePointMode = true;

                    var trackerLayoutID = StringConvert.ToUInt32(args[2]);
                    var trackerViewportID = StringConvert.ToUInt32(args[3]);
                    Viewport trackerViewport = null;
                    this.basePoint = Point.Parse(args[4]);
                    var trackerSelectID = StringConvert.ToUInt32(args[5]);
                    if (stopIndex > 6 && ! string.IsNullOrEmpty(args[6]))
                    {
                        // A non-empty args[6] turns on moving text with the entities; its boolean
                        // value tells whether that text has a leader line.
                        this.moveText = true;
                        this.moveTextHaveLine = StringConvert.ToBoolean(args[6]);
                    }
                    if (stopIndex > 8 && ! string.IsNullOrEmpty(args[7]) && ! string.IsNullOrEmpty(args[8]))
                    {
                        // Angle mode needs both the angle and the pitch. If args[9] contains a
                        // comma it replaces baseVector before the rotation; otherwise it is a
                        // length, and only a non-zero length turns on baseLengthMode. Example:
                        // "500" sets baseLengthPitch to 500 with the mode on, "0" stores 0 and
                        // leaves the mode off.
                        this.baseAngleMode = true;

                        var angle = StringConvert.ToDouble(args[7]);
                        this.baseAnglePitch = args[8];
                        if (stopIndex > 9)
                        {
                            if (args[9].Contains(","))
                            {
                                this.baseVector = Point.Parse(args[9]);
                            }
                            else
                            {
                                var length = StringConvert.ToDouble(args[9]);
                                this.baseLengthPitch = length;
                                if (! Calc.IsNearZero(length))
                                {
                                    this.baseLengthMode = true;
                                }
                            }
                        }

                        // The rotation comes after args[9] is read, so a vector given there is
                        // rotated by args[7] as well.
                        this.baseVector.RotateZ(angle);
                    }
                    if (stopIndex > 10 && ! string.IsNullOrEmpty(args[10]))
                    {
                        // If the entity is found, selectEntities becomes just that entity; if it
                        // is not found, the current selection is kept.
                        var selectEntityID = StringConvert.ToUInt32(args[10]);
                        var baseEntity = this.FindEntity(selectEntityID);
                        if (baseEntity != null)
                        {
                            var entities = this.selectEntities;
                            if (entities == null)
                            {
                                this.selectEntities = new DbEntities();
                            }
                            else
                            {
                                entities.Clear();
                            }
                            this.selectEntities.Add(baseEntity);
                        }
                    }
                    if (stopIndex > 11 && ! string.IsNullOrEmpty(args[11]))
                    {
                        this.basePoint = Point.Parse(args[11]);
                    }

                    // The argument after "AddPointToArg" has the last word on the base point,
                    // after args[4] and args[11].
                    if (stopIndex + 1 < args.Length)
                    {
                        this.basePoint = Point.Parse(args[stopIndex + 1]);
                    }
                    // Viewport ID 0 means the tracker has no viewport; a non-zero ID that matches
                    // no viewport makes initialization fail.
                    if (trackerViewportID != 0)
                    {
                        trackerViewport = this.Viewports[trackerViewportID];
                        if (trackerViewport == null)
                        {
                            return false;
                        }

                        // Only baseVector is converted into model space; basePoint is used as
                        // given.
                        if (trackerViewport.BaseAxis != Axis.Model)
                        {
                            // モデル軸以外の場合、モデルへの配置行列を掛ける
                            baseVector *= trackerViewport.ToModelMatrix;
                        }
                    }
                    else
                    {
                        trackerViewport = null;
                    }

                    // The tracker was dropped above when no item had a layout, so it is rebuilt
                    // here with the same settings before the arguments fill it.
                    if (this.basePointTracker == null)
                    {
                        this.basePointTracker = new Tracker();
                        this.basePointTracker.ClientColorNo = SystemColorNo.RouteSegment;
                        this.basePointTracker.CursorName = "MoveBasePoint";
                        this.basePointTracker.ToolTipText = "移動元となる基準点を変更します。";
                        this.basePointTracker.Clicked += this.TrackerClickedEvent;
                    }
                    this.basePointTracker.LayoutID = trackerLayoutID;
                    this.basePointTracker.Viewport = trackerViewport;
                    this.basePointTracker.Point = this.basePoint;
                }


                // A "ReCommand" restart builds one tracker per divided entity; the returned number
                // is the index of the argument holding the expand state, which is read when the
                // facility panel is set up.
                int divideResultNumber = 0;
                if (args.Length > 5 && args[1] == "ReCommand")
                {
                    divideResultNumber = CreateDivideToMoveTracker(args);
                }
                // Computed after any TrackerInfo or ReCommand change to selectEntities so the two
                // sets agree.
                this.selectEntitiesAlignmentMode = this.GetEntitiesAlignmentMode(this.selectEntities);

                bool isAlignment = false;
                // A fourth command part "Alignment" starts the command with the alignment box
                // checked.
                if (cmd.Length >= 4)
                {
                    if (cmd[3] == "Alignment")
                    {
                        isAlignment = true;
                    }
                }
                // 移動の方向/距離用パネルの初期化
                this.movePanel = new MovePanel();
                this.movePanel.Alignment = isAlignment;
                this.AddPanel(this.movePanel, 20);
                this.movePanel.InputModeChanged += this.InputModeChanged;
                this.movePanel.VectorTypeChanged += this.VectorTypeChanged;
                this.movePanel.VectorChanged += this.VectorChanged;
                this.movePanel.AlignmentChanged += this.AlignmentChanged;
                // The design symbol option is shown only when the selection holds a design symbol
                // that is not an inpre machine.
                this.movePanel.DesignSymbolModeVisible = IsSelectedDesignSymbol(this.selectEntities);
                this.movePanel.ExpandChanged += this.FacilityModePanel_Changed;
                this.movePanel.RouteDivide += this.FacilityModePanel_RouteDivide;
                // 展開の部品または材料の選択用パネルの初期化
                this.facilityModePanel = new SelectFacilityModePanel(false);
                // Cut-paste is not offered together with alignment; AlignmentChanged keeps this in
                // step afterwards.
                this.facilityModePanel.EnabledCatPaste = !this.movePanel.Alignment;
                this.facilityModePanel.ShowCatPaste = true;
                this.facilityModePanel.Panel_CatPasteChanged += this.FacilityModePanel_CatPasteChanged;
                int changedCount = 0;
                var sel = this.selectEntity.GetEntities();
                // IsAddPanel decides whether the facility panel is shown and reports through
                // changedCount which connect panel, if any, is offered.
                this.addPanelFlag = this.IsAddPanel(sel, true, true, ref changedCount);
                if (this.addPanelFlag)
                {
                    this.AddPanel(this.facilityModePanel, 10);
                    // On a ReCommand restart the expand state comes from the argument whose index
                    // CreateDivideToMoveTracker returned. Example: with args[5] = "2" the IDs sit
                    // at 6 and 7, so args[8] holds the expand flag.
                    if (args.Length > 5 && args.Length > divideResultNumber && args[1] == "ReCommand")
                    {
                        this.facilityModePanel.ExpandEntity = StringConvert.ToBoolean(args[divideResultNumber]);
                    }
                    else if (!this.facilityModePanel.ExpandEntity)
                    {
                        // Otherwise an unchecked box gets its start value from IsPanalChecked; an
                        // already checked box stays checked.
                        this.facilityModePanel.ExpandEntity = this.IsPanalChecked(sel);
                    }
                    // The change handler is attached only after the start value is stored, so
                    // setting ExpandEntity above does not start a preview.
                    this.facilityModePanel.SaveExpand();
                    this.facilityModePanel.Panel_Changed += this.FacilityModePanel_Changed;
                }

                this.connectPanel = null;
                // changedCount 2 gets a MoveParts connect panel; 1 gets a Move connect panel, but
                // only when the facility panel is shown; any other count gets none.
                switch (changedCount)
                {
                case 2:
                    this.connectPanel = new PartsConnectPanel(PartsConnectPanel.KindCommand.MoveParts);     // 移動コマンド用
                    break;
                case 1:
                    if (this.addPanelFlag)
                    {
                        this.connectPanel = new PartsConnectPanel(PartsConnectPanel.KindCommand.Move);          // 移動コマンド用
                    }
                    break;
                }
                if (this.connectPanel != null)
                {
                    this.AddPanel(this.connectPanel, 20);
                    this.connectPanel.SetEnable();
                    // Connecting starts disabled while the facility panel is shown; each preview
                    // in OnMoveVector sets it again from the moved set.
                    this.connectPanel.EnabledConnect = ! this.addPanelFlag;
                }
                if (this.basePointTracker != null)
                {
                    this.AddTracker(this.basePointTracker);
                }
                // オブジェクトを選択した時は、座標や挿点のポイント選択を無効にする
                this.selectVector = new SelectVector();
                // A wedge facility found during the base-point search makes the vector panel start
                // with Revise on.
                if (dragged)
                {
                    this.selectVector.Panel.Revise = true;
                }
                this.selectPoint = new SelectPoint();
                this.selectPoint.CursorName = "SelectPointMoveBasePoint";
                // Model drawings pick points; other drawing modes pick surfaces.
                if (this.DrawingMode == DrawingMode.Model)
                {
                    this.selectPoint.SelectMode = SelectPoint.SelectModeFlags.Point;
                }
                else
                {
                    this.selectPoint.SelectMode = SelectPoint.SelectModeFlags.Surface;
                }
                // The check needs both a given base point and a given angle, because only then
                // does SetSelectVector hand selectVector a fixed direction.
                if (this.basePointMode && this.baseAngleMode)
                {
                    // 基準点からの入力角度を入力済みの場合、ポイントを拾うたびに角度を初期化しない
                    this.selectVector.ReviseAngleOnSearchPoint = true;
                }

                // Forces the first expansion to rebuild the cache.
                this.addDummyFlag = true;

                // cy starts at identity; SetSelectVector, the junction expansion and MoveContainer
                // calls treat any other value, compared through ToString, as an adjusted axis.
                this.cy = Matrix.Identity;

                this.textLock = false;

                // Rubber box shown when MoveEntities moves only an outside box; it stays hidden
                // until then.
                this.rubberOutSideItem = new RubberOfPrimitive();
                System.Drawing.Color c = Application.SystemColors.Rubber;
                rubberOutSideItem.SetFixColor(c);
                if (this.DrawingMode == DrawingMode.Model)
                {
                    // In model mode the rubber uses the tracker's layout.
                    rubberOutSideItem.LayoutID = this.basePointTracker.LayoutID;
                }
                this.AddRubberItem(this.rubberOutSideItem);
                this.rubberCube = new Cube();
                this.rubberCube.PenColor = 7;
                this.rubberCube.PenWidth = 1;
                this.rubberCube.PenPattern = 1;
                this.rubberOutSideItem.Add(this.rubberCube);
                this.rubberOutSideItem.Visible = false;
            }

            // A "DivideRoute" argument makes OnStart hand over to the route divide command at
            // once.
            if (args.Length > 1 && args[1] == "DivideRoute")
            {
                this.divideToMove = true;
            }
            // ルートを選択していない場合は分割ボタンを無効にする
            this.movePanel.EnableFlatButtonRouteDivide = false;
            // Enables the divide button if any selected entity is a route; OnMoveVector repeats
            // this test and also looks at the expanded entities.
            foreach (DbEntity entity in this.selectEntity.GetEntities())
            {
                var facility = entity as FacilityEntity;
                if (facility != null)
                {
                    if (facility.IsRoute())
                    {
                        this.movePanel.EnableFlatButtonRouteDivide = true;
                        break;
                    }
                }
            }

            // With five or more arguments only TrackerInfo sets the search point here; after a
            // ReCommand the value set by CreateDivideToMoveTracker is kept. With fewer arguments
            // it comes from GetMouseSearchPoint.
            if (args.Length >= 5)
            {
                if (args[1] == "TrackerInfo")
                {
                    this.mouseSearchPoint = this.basePoint;
                }
            }
            else if(this.selectEntity.Items.Count > 0)
            {
                mouseSearchPoint = GetMouseSearchPoint(selectEntity.Items);
            }
            // Menu panels exist only after a right-click menu builds them; handlers check these
            // fields for null before mirroring state into them.
            this.contextFacilityModePanel = null;
            this.contextConnectPanel = null;
            return true;
        }

        /// <summary>
        /// コマンド状態が Start状態になったときに呼ばれます
        /// </summary>
        public override void OnStart()
        {
            // A debug setting colors rubber entities.
            if (Application.get_Debug("ラバー色表示"))
            {
                this.RubberColorInRubberEntities = true;
            }

            // Sleeve data is rebuilt with the next expansion.
            this.findSleeveInfos = null;
            if (this.shadingMoveEntityID != 0)
            {
                // Shading mode has no pick step. If the main form refuses to start the shading
                // move the command ends; otherwise it is told which IDs move with the entity.
                base.SelectItem = null;
                if (Application.MainForm.StartShadingMoveEntity() == true)
                {
                    Application.MainForm.SetShadingMoveEntityIDs(this.GetCGMoveEntityIDs());
                }
                else
                {
                    this.CommandEnd();
                }
            }
            else
            {
                // ReSelectOnEnd is set before CommandEnd, and CreateCommandKeyForDivideToMove adds
                // the expanded entities to the selection before the divide command is launched
                // with that command line.
                if (this.divideToMove)
                {
                    // ルート分割後の移動の再指定
                    this.ReSelectOnEnd = true;
                    var commandLine = CreateCommandKeyForDivideToMove();
                    this.CommandEnd();
                    Application.MainForm.OnCommand(commandLine);
                    return;
                }
                // それ以外の処理
                base.SelectItem = this.selectEntity;
                this.UpdateOperationMessage();
                // Armed here and cleared by the first SetSelectVector that moves text without a
                // leader line.
                firstSearchSet = true;
                string key = "Cmd.Common.Move.TextSearch";
                this.textSearch = Application.Settings.GetBoolean(key, false);
            }
        }

        /// <summary>
        /// コマンド状態が End状態になったときに呼ばれます
        /// </summary>
        public override void OnEnd()
        {
            // Tells the main form the shading move is over.
            if (this.shadingMoveEntityID != 0)
            {
                Application.MainForm.EndShadingMoveEntity();
            }
            this.ClearDummySelectEntity();
            this.rubberOutSideItem.Clear();
            // A run that was not confirmed undoes its flushed steps; the loop repeats Undo while
            // FlushCount stays above zero.
            if (this.isUndo && this.FlushCount > 0)
            {
                while (this.FlushCount > 0)
                {
                    this.Undo();
                }
            }
        }

        public override void OnOperation(string operation, string value)
        {
            // Each "CGMove" puts the vector from value into the panel, makes the shading entity
            // the only moved entity and previews with a forced cache rebuild, without restoring
            // the earlier preview first.
            if (operation == "CGMove")
            {
                DbEntity entity = FindEntity(this.shadingMoveEntityID);
                if (entity != null)
                {
                    // Vector is assigned while InputMode is off; InputMode is on again before
                    // MoveByPanel, which reads the panel vector only in input mode.
                    this.movePanel.InputMode = false;
                    var vector = Point.Parse(value);
                    this.movePanel.Vector = vector;
                    this.movePanel.InputMode = true;

                    this.selectEntities.Clear();
                    this.selectEntities.Add(entity);
                    // An empty alignment set; alignment is off in this mode, so IsAlignmentMode
                    // stays false.
                    this.selectEntitiesAlignmentMode = new DbEntities();
                    
                    this.MoveByPanel(true, false);
                    
                    //直前の容積計算呼び出しの一部が残っている場合があるため、この位置で呼ぶ
                    Calc_UpdateVolumeData(2, this.selectEntities);
                }
            }
            else if (operation == "CGMoveFlush")
            {
                // 確定
                this.FlushUpdateEntities();
                // After the commit the calculations run, and the main form is sent the current
                // move IDs.
                if (this.addPanelFlag)
                {
                    this.Calc_UpdateLiftingHeight();
                    this.Calc_UpdateStaticPressure();
                }
                Application.MainForm.SetShadingMoveEntityIDs(this.GetCGMoveEntityIDs());
            }
            else if (operation == "CGMoveCancel")
            {
                // 取り消し
                if (this.FlushCount > 0)
                {
                    // Cancel undoes every flushed shading step, then the main form receives the
                    // move IDs again.
                    while (this.FlushCount > 0)
                    {
                        this.Undo();
                    }
                }
                Application.MainForm.SetShadingMoveEntityIDs(this.GetCGMoveEntityIDs());
            }
        }

        public override void OnOperationStatus(string operation, CommandStatus status)
        {
            if (operation == "CGMove")
            {
                status.Enabled = true;
            }
            else if (operation == "CGMoveFlush")
            {
                status.Enabled = true;
            }
            else if (operation == "CGMoveCancel")
            {
                // Cancel is offered only when something was flushed.
                if (this.FlushCount > 0)
                {
                    status.Enabled = true;
                }
                else
                {
                    status.Enabled = false;
                }
            }
        }

        /// <summary>
        /// オペレーション状態で改行が入力されたときに呼ばれます
        /// </summary>
        public override void OnEnter()
        {
            if (this.shadingMoveEntityID != 0)
            {
                // 採光計算内の移動は改行でコマンドを終了する
                this.CommandEnd();
            }
            else
            {
                // Selection step: Enter accepts the selection and moves on to the vector pick.
                if (base.SelectItem == this.selectEntity)
                {
                    if (this.selectEntity.Count > 0)
                    {
                        // When the selection was made inside the command (ObjectStart false), the
                        // moved sets are built from it now.
                        if (! this.ObjectStart)
                        {
                            this.selectEntities = this.GetEntities(this.selectEntity);
                            this.selectEntitiesAlignmentMode = this.GetEntitiesAlignmentMode(this.selectEntities);
                        }

                        // ExpandEntity also records the original outside box and the dummy
                        // selection; if IsOverCount reports too many expanded entities, connecting
                        // is switched off.
                        var expandedEntities = this.ExpandEntity();
                        if (this.connectPanel != null && this.IsOverCount(expandedEntities))
                        {
                            this.connectPanel.IsConnect = false;
                        }

                        // Sets the rooting-mode switch for the expanded set before the vector pick
                        // begins.
                        this.GetSlopeModeAndSetPanelEnable(expandedEntities);
                        this.SetSelectVector();
                    }
                }
                else if (base.SelectItem == null)
                {
                    // Numeric step: Enter commits the panel vector. MoveByPanel(true, true)
                    // restores the preview, rebuilds the cache and wires up electric connections
                    // before the flush.
                    this.MoveByPanel(true, true);

                    //直前の容積計算呼び出しの一部が残っている場合があるため、この位置で呼ぶ
                    Calc_UpdateVolumeData(2, this.selectEntities);
                    
                    // FlushUpdateEntities is given true when something was flushed earlier, as
                    // after a cut-paste, and no argument otherwise.
                    if (this.FlushCount > 0)
                    {
                        this.FlushUpdateEntities(true);
                    }
                    else
                    {
                        this.FlushUpdateEntities();
                    }
    
                    this.selectVector.SelectByEnter = false;
                    if (this.addPanelFlag)
                    {
                        this.Calc_UpdateLiftingHeight();
                        this.Calc_UpdateStaticPressure();
                    }
                    // Confirmation: OnEnd must not undo these changes.
                    this.isUndo = false;

                    // In cut-paste mode the vector panel's Revise and angle pitch are stored so
                    // the next cut-paste starts with them.
                    if (this.facilityModePanel.IsCatPaste)
                    {
                        Application.Parameters.set_Boolean("Cmd.Common.Move.PanelRevise", this.selectVector.Panel.Revise);
                        Application.Parameters.set_String("Cmd.Common.Move.PanelAnglePitch", this.selectVector.Panel.AnglePitch);
                    }

                    this.CommandEnd();

                }
            }
        }

        /// <summary>
        /// コマンドがオペレーション状態の時に呼ばれ、改行可／不可を返します
        /// </summary>
        /// <param name="status">改行可／不可</param>
        public override void OnEnterStatus(CommandStatus status)
        {
            if (this.shadingMoveEntityID != 0)
            {
                // 採光計算内の移動
                status.Enabled = true;
            }
            else
            {
                // Enter is allowed in the selection and numeric steps, but not while a vector or a
                // point is being picked.
                if (base.SelectItem == this.selectEntity)
                {
                    status.Enabled = true;
                }
                else if (base.SelectItem == this.selectVector)
                {
                    status.Enabled = false;
                }
                else if (base.SelectItem == this.selectPoint)
                {
                    status.Enabled = false;
                }
                else if (base.SelectItem == null)
                {
                    status.Enabled = true;
                }
            }
        }

        /// <summary>
        /// オペレーション状態で取消が指示されたときに呼ばれます
        /// </summary>
        public override void OnBack()
        {
            if (this.shadingMoveEntityID != 0)
            {
                // 採光計算内の移動は戻る操作でコマンドを終了する
                this.CommandEnd();
            }
            else
            {
                // Back at the selection step ends the command.
                if (base.SelectItem == this.selectEntity)
                {
                    this.CommandEnd();
                }
                else if (base.SelectItem == this.selectVector)
                {
                    // Without a given base point, Back during the vector pick first undoes the
                    // current pick when a tracker is visible or something was flushed: cy returns
                    // to identity, the pick restarts and the preview is cancelled. Otherwise the
                    // command ends with ReSelectOnEnd set.
                    if (!this.basePointMode)
                    {
                        if (this.basePointTracker != null && this.basePointTracker.Visible
                         || this.FlushCount > 0)
                        {
                            this.cy = Matrix.Identity;

                            // 移動する軸が取り消された場合は、基準点を新たに指定させる
                            this.SetSelectVector();
                            this.CancelUpdateEntities();
                            this.selectVector.SelectByEnter = false;
                            this.rubberOutSideItem.Visible = false;

                            return;
                        }
                    }

                    this.ReSelectOnEnd = true;
                    this.CommandEnd();
                }
                else if (base.SelectItem == this.selectPoint)
                {
                    // Back at the point pick returns to the vector pick with the old base point
                    // and redraws the preview.
                    this.SetSelectVector();
                    this.MoveByPanel();
                    
                    this.selectVector.SetBasePoint(this.DrawingMode, this.basePoint);
                    
                    if (this.basePointTracker != null)
                    {
                        this.basePointTracker.Visible = true;
                    }
                }
                else if (base.SelectItem == null)
                {
                    // Back in the numeric step leaves input mode, so SetSelectVector returns to
                    // the vector pick and the preview is cancelled.
                    this.movePanel.InputMode = false;

                    this.SetSelectVector();
                    this.CancelUpdateEntities();
                    this.selectVector.SelectByEnter = false;
                    this.rubberOutSideItem.Visible = false;
                }
            }
        }
        
        /// <summary>
        /// オペレーション状態で取消ができるか問い合わせられたときに呼ばれます
        /// </summary>
        /// <param name="status">取消の可／不可</param>
        public override void OnBackStatus(CommandStatus status)
        {
            status.Enabled = true;
        }

        /// <summary>
        /// 右クリックメニューを表示する前に呼ばれます
        /// </summary>
        /// <param name="contextForm">右クリックメニューのフォーム</param>
        public override void OnShownContextForm(ContextForm contextForm)
        {
            if (this.shadingMoveEntityID == 0)
            {
                // 採光計算内の移動は右クリックメニューを表示しない
                if (base.SelectItem != this.selectPoint)
                {
                    ContextPanel panel = new ContextPanel();
                    // A new MovePanel mirrors the ribbon panel's values inside the menu; only its
                    // divide button is wired here.
                    MovePanel movePanel = new MovePanel();
                    movePanel.RouteDivide += this.FacilityModePanel_RouteDivide;
                    movePanel.EnableFlatButtonRouteDivide = this.movePanel.EnableFlatButtonRouteDivide;
                    movePanel.InitContextPanel(this.movePanel);
                    panel.AddControl(movePanel);
                    // The axis control's third argument is false when any electric wire is
                    // selected (IsContextAxis).
                    this.contextControl = new SpotPartsRotateControlAxis(false, true, IsContextAxis());
                    if (this.lastTempItem != null && this.lastTempItem.Viewport != null
                        && base.SelectItem == this.selectVector)
                    {
                        // SelectByEnter is true after a preview PopIn succeeded; cy is then
                        // recomputed as popInMatrix times the inverse of defaultMatrix before the
                        // control shows it.
                        if (this.selectVector.SelectByEnter)
                        {
                            var defaultInv = this.defaultMatrix.Inverse();
                            var action = this.popInMatrix * defaultInv;
                            this.cy = action;
                        }
                        // The control's frame comes from the last pick's viewport, else the
                        // command's viewport, else the X and Z axes.
                        this.contextControl.SetMatrix(this.lastTempItem.Viewport.Vector, this.lastTempItem.Viewport.Normal, this.cy);
                    }
                    else if (this.viewport != null)
                    {
                        this.contextControl.SetMatrix(this.viewport.Vector, this.viewport.Normal, this.cy);
                    }
                    else
                    {
                        this.contextControl.SetMatrix(Point.XVector, Point.ZVector, this.cy);
                    }
                    this.contextControl.ButtonClickEvent += this.ContextControlClick;
                    this.contextControl.textLockCheckedChangedEvent += this.ContextCheckBoxChecked;
                    this.contextControl.ButtonRotateByLineClickEvent += this.ContextRotateByLineClick;

                    // Axis adjustment is disabled in alignment mode, as AlignmentChanged does
                    // later.
                    this.contextControl.Enabled = !this.movePanel.Alignment;

                    panel.AddControl(this.contextControl);

                    string s = "基準点の変更";
                    panel.AddButton(s, this.ChangeBasePoint);

                    // Facility and connect panels are mirrored only when their ribbon counterparts
                    // exist.
                    if (this.addPanelFlag)
                    {
                        panel.AddSeparator();
                        this.contextFacilityModePanel = new SelectFacilityModePanel(false);
                        this.contextFacilityModePanel.InitContextPanel(this.facilityModePanel);
                        panel.AddControl(this.contextFacilityModePanel);
                    }

                    if (this.connectPanel != null)
                    {
                        this.contextConnectPanel = new PartsConnectPanel(PartsConnectPanel.KindCommand.Move);          // 移動コマンド用
                        this.contextConnectPanel.SetRibbonPanel(this.connectPanel);
                        panel.AddControl(this.contextConnectPanel);
                    }

                    // 右クリックメニューにControlを設定する
                    contextForm.Panel = panel;
                }
            }
        }

        /// <summary>
        /// ベクトル選択で、ベクトルが変更されたときに呼ばれます
        /// </summary>
        /// <param name="tempItem">ベクトルの情報</param>
        public override void OnMoveVector(SelectedVector tempItem)
        {
            // Debug switch that turns rubber previews off.
            if (Application.Debug && Application.get_Debug("ラバーOFF"))
            {
                GC.KeepAlive(this);
                return;
            }

            if (tempItem == null)
            {
                this.lastTempItem = null;
            }
            else
            {
                // First event of a pick: the event's base point becomes basePoint, and the tracker
                // is created or moved there and shown in the picked layout.
                if (this.lastTempItem == null)
                {
                    //ビューポートを取得する
                    var pLayout = tempItem.SelectedPoint.Layout.ID;

                    var newBasePoint = tempItem.BasePoint;
                    var viewport = tempItem.Viewport;
                    this.viewport = viewport;
                    if (viewport != null)
                    {
                        // In an axis-aligned viewport, when the picked point is not on a moved
                        // entity, both points go into plane coordinates and the new point takes
                        // the old point's plane Z before returning to model space. Without a
                        // viewport the model Z is copied. Example: basePoint (0,0,300) and event
                        // point (100,50,0) without viewport give (100,50,300).
                        var viewportNormal = viewport.Normal;
                        if (viewportNormal.IsAxisVector())
                        {
                            var ent = tempItem.SelectedPoint.Entity;
                            if (ent == null || this.selectEntities == null || this.selectEntities.Contains(ent.ID) == false)
                            {
                                var toPlaneMatrix = viewport.TransformMatrix;
                                this.basePoint *= toPlaneMatrix;

                                toPlaneMatrix = viewport.TransformMatrix;
                                newBasePoint *= toPlaneMatrix;
                                newBasePoint.Z = this.basePoint.Z;                  // 移動元と移動先の高さを合わせる

                                var toModelMatrix = viewport.TransformReverseMatrix;
                                newBasePoint *= toModelMatrix;
                            }
                        }
                    }
                    else
                    {
                        newBasePoint.Z = this.basePoint.Z;
                    }
                    // basePoint is replaced as a whole, so its plane-space value from above is not
                    // kept.
                    this.basePoint = newBasePoint;
                    if (this.basePointTracker == null)
                    {
                        this.basePointTracker = new Tracker();
                        this.basePointTracker.ClientColorNo = SystemColorNo.RouteSegment;
                        this.basePointTracker.CursorName = "MoveBasePoint";
                        this.basePointTracker.ToolTipText = "移動元となる基準点を変更します。";
                        this.basePointTracker.Clicked += this.TrackerClickedEvent;
                    }
                    this.basePointTracker.Point = basePoint;
                    this.basePointTracker.Viewport = this.viewport;
                    this.basePointTracker.LayoutID = pLayout;

                    this.basePointTracker.Visible = true;

                    // With a given angle the pick starts in baseVector's direction; otherwise it
                    // starts with no direction.
                    if (this.baseAngleMode)
                    {
                        this.selectVector.SetBasePoint(this.DrawingMode, basePoint, this.baseVector, false);
                    }
                    else
                    {
                        var emptyVector = Point.Empty;
                        this.selectVector.SetBasePoint(this.DrawingMode, basePoint, emptyVector, false);
                    }
                }
                else if (this.addPanelFlag)
                {
                    //前回の移動量と比較して展開をやり直すかどうか判定する
                    if (!(tempItem.Vector.IsParallel(this.lastTempItem.Vector)
                        && this.lastTempItem.Vector.IsEmpty() == tempItem.Vector.IsEmpty()))
                    {
                        this.expandCheck = ! this.facilityModePanel.ExpandEntity;
                    }
                }

                // The event is copied, with its SelectedPoint copied separately, so later events
                // do not alter lastTempItem.
                this.lastTempItem = new SelectedVector();
                this.lastTempItem.Copy(tempItem);
                if (tempItem.SelectedPoint != null)
                {
                    this.lastTempItem.SelectedPoint = new SelectedPoint();
                    this.lastTempItem.SelectedPoint.Copy(tempItem.SelectedPoint);
                }
            }
            // Undo the last preview before building the new one.
            this.RestoreUpdateEntities();
            this.selectVector.SelectByEnter = false;
            this.rubberOutSideItem.Visible = false;

            // Alignment previews move the alignment subset instead of the full selection.
            var effectEntities = new DbEntities();
            if (this.IsAlignmentMode)
            {
                effectEntities.Add(this.selectEntitiesAlignmentMode);
            }
            else
            {
                effectEntities.Add(this.selectEntities);
            }

            // Per-block moves are used only in alignment mode.
            Dictionary<uint, DbEntities> movefacilityBlockEntitiesDB = null;
            if (this.IsAlignmentMode)
            {
                movefacilityBlockEntitiesDB = new Dictionary<uint, DbEntities>();
            }

            var flush = false;
            // flush comes back true when the cache was rebuilt; the dummy selection is then
            // refreshed with the new set.
            effectEntities = this.GetExpandedSelectEntities(ref flush, effectEntities, tempItem.Viewport, tempItem.Vector, movefacilityBlockEntitiesDB);

            if (flush)
            {
                this.SetDummySelectEntity(effectEntities);
            }

            this.SetVectorToPanel(tempItem);

            if (this.connectPanel != null)
            {
                // Connecting is disabled in alignment mode, or when the set has no pop-in
                // facility, no pipe or duct route to pop into and no wire to connect; otherwise it
                // is enabled.
                if (this.movePanel.Alignment
                    || (this.GetPopInFacilityEntity(effectEntities) == null   // 配管移動時は 接続ポイント再計算しない
                       && this.CanPopInContainerRoute(effectEntities) == false
                       && this.CanConnectElectricWireAndFacilityEntity(effectEntities, true) == false))
                {
                    this.connectPanel.EnabledConnect = false;
                }
                else
                {
                    this.connectPanel.EnabledConnect = true;
                }
            }

            // Without an outside box supplied from outside, PopIn is tried first. Result 1 means
            // the entities were inserted, so the preview is kept, SelectByEnter marks it and the
            // method returns; any other result restores the entities for a normal move.
            if (this.originalOutsideBox.IsEmpty())
            {
                this.SetOutsideBox(null);
                if (this.movePanel.Alignment == false)      //揃える時に部材角度を調整しない
                {
                    this.RotateMatrixEntities(effectEntities, this.basePoint, tempItem.Viewport);
                }
                if (this.connectPanel != null
                 && this.connectPanel.IsConnect
                 && this.connectPanel.EnabledConnect)
                {// 接続モードのチェック付で該当領域内に挿入処理が可能なら 挿入処理を行い、それ以外のは 通常移動を行う
                    // isBlockEntity is the inverse of the match-size option.
                    bool isBlockEntity = !this.connectPanel.IsMatchSize;

                    if (this.PopIn(effectEntities, tempItem, isBlockEntity) == 1)
                    {
                        this.selectVector.SelectByEnter = true;

                        return;
                    }
                }

                this.RestoreUpdateEntities();
            }

            // Alignment previews move the real entities; other previews move an outside box when
            // SetOutsideBox builds one, which MoveEntities then moves alone.
            if (this.IsAlignmentMode)
            {
                this.SetOutsideBox(null);
            }
            else
            {
                this.SetOutsideBox(effectEntities);
            }
            if (this.movePanel.Alignment == false)      //揃える時に部材角度を調整しない
            {
                this.RotateMatrixEntities(effectEntities, this.basePoint, tempItem.Viewport);
            }

            // The overlap setting applies to mouse moves only; keyboard input always turns it off.
            string key = "StaticSettings.Facility.NgOverLap";
            var overLap = this.DrawingSettings.GetBoolean(key, true);
            if (tempItem.InputKey)
            {
                overLap = false;
            }
            this.MoveEntities(effectEntities, tempItem.Vector, overLap, this.viewport, movefacilityBlockEntitiesDB);

            if (this.originalOutsideBox.IsEmpty())            // 外部提供ボックスサイズの挿入は同時に必要ないので通らない
            {
                // Fixtures and beam penetration areas are fitted against the entity under the
                // picked point, if there is one.
                SelectedPoint selectedPoint = tempItem.SelectedPoint;
                DbEntity searchEntity;
                if (selectedPoint != null)
                {
                    searchEntity = selectedPoint.SearchEntity;
                }
                else
                {
                    searchEntity = null;
                }
                this.PopInFixtureAndBeamPenetrationArea(effectEntities, tempItem.Viewport, searchEntity);

                // When popping into pipes or ducts fails, everything is restored and moved again
                // the normal way with the same rotation and fitting.
                if (this.connectPanel != null
                    && this.connectPanel.IsConnect
                    && this.connectPanel.EnabledConnect
                    && this.CanPopInContainerRoute(effectEntities))      // 配管・ダクトのみの場合
                {
                    SelectedPoint searchPoint = tempItem.SelectedPoint;
                    if (!this.PopInContainer(effectEntities, searchPoint, this.basePoint, this.connectPanel.IsMatchSize))
                    {
                        //配管・ダクトと接続できない場合は全ての要素を戻して通常の移動を行う
                        this.RestoreUpdateEntities();
                        if (this.movePanel.Alignment == false)      //揃える時に部材角度を調整しない
                        {
                            this.RotateMatrixEntities(effectEntities, this.basePoint, tempItem.Viewport);
                        }
                        this.MoveEntities(effectEntities, tempItem.Vector, overLap, this.viewport, movefacilityBlockEntitiesDB);

                        var selectedPoint2 = tempItem.SelectedPoint;
                        DbEntity searchEntity2;
                        if (selectedPoint2 != null)
                        {
                            searchEntity2 = selectedPoint2.SearchEntity;
                        }
                        else
                        {
                            searchEntity2 = null;
                        }
                        PopInFixtureAndBeamPenetrationArea(effectEntities, tempItem.Viewport, searchEntity2);
                    }
                }
            }
            // The menu copy of the connect panel follows the ribbon panel.
            if (this.contextConnectPanel != null)
            {
                if (this.connectPanel != null)
                {
                    this.contextConnectPanel.EnabledConnect = this.connectPanel.EnabledConnect;
                }
            }
            this.SetRedrawRubber();
            // ルートを選択していない場合は分割ボタンを無効にする
            this.movePanel.EnableFlatButtonRouteDivide = false;
            foreach (DbEntity entity in this.selectEntity.GetEntities())
            {
                var facility = entity as FacilityEntity;
                if (facility != null)
                {
                    if (facility.IsRoute())
                    {
                        this.movePanel.EnableFlatButtonRouteDivide = true;
                        break;
                    }
                }
            }
            // When the selection holds no route, the divide button is still enabled if the
            // expansion added one.
            if (!this.movePanel.EnableFlatButtonRouteDivide)
            {
                var cacheEntities = this.cacheExpandEntities;
                if (cacheEntities != null && cacheEntities.Count > 0)
                {
                    foreach (DbEntity entity in this.cacheExpandEntities)
                    {
                        var facility = entity as FacilityEntity;
                        if (facility != null)
                        {
                            if (facility.IsRoute())
                            {
                                this.movePanel.EnableFlatButtonRouteDivide = true;
                                break;
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// ベクトル選択でベクトルの選択を中止したときに呼ばれます
        /// </summary>
        public override void OnLeaveVector()
        {
            // Clears the panel vector and undoes the preview.
            this.SetVectorToPanel(null);
            this.RestoreUpdateEntities();

            // Inverting both snapshots forces the next expansion to rebuild the cache.
            this.expandCheck = ! this.facilityModePanel.ExpandEntity ;
            this.isSleeveExpand = ! this.movePanel.IsSleeveExpand;
            this.selectVector.SelectByEnter = false;
            this.rubberOutSideItem.Visible = false;

            // The next OnMoveVector then takes its base point anew.
            this.lastTempItem = null;
        }

        /// <summary>
        /// ベクトル選択でベクトルが確定したときに呼ばれます
        /// </summary>
        /// <param name="item">ベクトルの情報</param>
        public override void OnSelectVector(SelectedVector item)
        {
            // Confirmation cancels the preview instead of restoring it, then repeats the preview
            // steps on the real set, without an outside box.
            this.CancelUpdateEntities();
            this.selectVector.SelectByEnter = false;
            this.rubberOutSideItem.Visible = false;

            var effectEntities = new DbEntities();
            if (this.IsAlignmentMode)
            {
                effectEntities.Add(this.selectEntitiesAlignmentMode);
            }
            else
            {
                effectEntities.Add(this.selectEntities);
            }

            Dictionary<uint, DbEntities> movefacilityBlockEntitiesDB = null;
            if (this.IsAlignmentMode)
            {
                movefacilityBlockEntitiesDB = new Dictionary<uint, DbEntities>();
            }

            var flush = false;
            effectEntities = this.GetExpandedSelectEntities(ref flush, effectEntities, item.Viewport, item.Vector, movefacilityBlockEntitiesDB);

            this.SetOutsideBox(null);
            if (this.movePanel.Alignment == false)      //揃える時に部材角度を調整しない
            {
                this.RotateMatrixEntities(effectEntities, this.basePoint, item.Viewport);
            }
            if (this.connectPanel != null)
            {
                if (this.movePanel.Alignment
                    || (this.GetPopInFacilityEntity(effectEntities) == null   // 配管移動時は 接続ポイント再計算しない
                       && this.CanPopInContainerRoute(effectEntities) == false
                       && this.CanConnectElectricWireAndFacilityEntity(effectEntities, true) == false))
                {
                    this.connectPanel.EnabledConnect = false;
                }
                else
                {
                    this.connectPanel.EnabledConnect = true;
                }
            }
            // PopIn result 1 means inserted and skips the normal move; 2 and 3 reapply the
            // rotation, and 3 also shows an error message.
            var popInResult = 0;
            if (this.connectPanel != null
             && this.connectPanel.IsConnect
             && this.connectPanel.EnabledConnect)
            {// 接続モードのチェック付で該当領域内に挿入処理が可能なら 挿入処理を行い、それ以外のは 通常移動を行う
                bool isBlockEntity = !this.connectPanel.IsMatchSize;

                popInResult = this.PopIn(effectEntities, item, isBlockEntity);
                switch (popInResult)
                {
                case 2:
                    if (this.movePanel.Alignment == false)      //揃える時に部材角度を調整しない
                    {
                        this.RotateMatrixEntities(effectEntities, this.basePoint, item.Viewport);
                    }
                    break;
                case 3:
                    if (this.movePanel.Alignment == false)      //揃える時に部材角度を調整しない
                    {
                        this.RotateMatrixEntities(effectEntities, this.basePoint, item.Viewport);
                    }
                    Application.Message.Error("部材または材料サブセットがないため、接続できません");
                    break;
                }
            }

            // Normal move path, taken for every PopIn result except 1.
            if (popInResult != 1)
            {
                string key = "StaticSettings.Facility.NgOverLap";
                var overLap = this.DrawingSettings.GetBoolean(key, true);
                if (item.InputKey)
                {
                    overLap = false;
                }
                this.MoveEntities(effectEntities, item.Vector, overLap, item.Viewport, movefacilityBlockEntitiesDB);

                SelectedPoint searchPoint = item.SelectedPoint;
                DbEntity searchEntity;
                if (searchPoint != null)
                {
                    searchEntity = searchPoint.SearchEntity;
                }
                else
                {
                    searchEntity = null;
                }
                this.PopInFixtureAndBeamPenetrationArea(effectEntities, item.Viewport, searchEntity);

                // With connecting on, wires are connected to facilities and facilities to the wire
                // under the pick; otherwise wire points are only adjusted.
                if (this.connectPanel != null
                && this.connectPanel.IsConnect
                && this.connectPanel.EnabledConnect)
                {
                    this.ConnectElectricWireToFacilityEntity(effectEntities, item.Viewport);
                    searchPoint = item.SelectedPoint;
                    DbEntity searchEntity2;
                    if (searchPoint != null)
                    {
                        searchEntity2 = searchPoint.SearchEntity;
                    }
                    else
                    {
                        searchEntity2 = null;
                    }
                    this.ConnectFacilityEntityToElectricWire(effectEntities, item.Viewport, searchEntity2);
                }
                else
                {
                    this.AdjustmentPointByElectricWire(effectEntities);
                }
                if (this.connectPanel != null
                    && this.connectPanel.IsConnect
                    && this.connectPanel.EnabledConnect
                    && this.CanPopInContainerRoute(effectEntities))      // 配管・ダクトのみの場合
                {
                    SelectedPoint searchPoint2 = item.SelectedPoint;
                    // If popping into pipes or ducts fails, the change is cancelled and the whole
                    // normal move path runs again, wire handling included.
                    if (!this.PopInContainer(effectEntities, searchPoint2, this.basePoint, this.connectPanel.IsMatchSize))
                    {
                        //配管・ダクトと接続できない場合は全ての要素を戻して通常の移動を行う
                        this.CancelUpdateEntities();
                        if (this.movePanel.Alignment == false)      //揃える時に部材角度を調整しない
                        {
                            this.RotateMatrixEntities(effectEntities, this.basePoint, item.Viewport);
                        }
                        this.MoveEntities(effectEntities, item.Vector, overLap, item.Viewport, movefacilityBlockEntitiesDB);
                        searchPoint = item.SelectedPoint;
                        DbEntity searchEntity3;
                        if (searchPoint != null)
                        {
                            searchEntity3 = searchPoint.SearchEntity;
                        }
                        else
                        {
                            searchEntity3 = null;
                        }
                        this.PopInFixtureAndBeamPenetrationArea(effectEntities, item.Viewport, searchEntity3);
                        if (this.connectPanel != null
                         && this.connectPanel.IsConnect
                         && this.connectPanel.EnabledConnect)
                        {
                            this.ConnectElectricWireToFacilityEntity(effectEntities, item.Viewport);
                            searchPoint = item.SelectedPoint;
                            DbEntity searchEntity4;
                            if (searchPoint != null)
                            {
                                searchEntity4 = searchPoint.SearchEntity;
                            }
                            else
                            {
                                searchEntity4 = null;
                            }
                            this.ConnectFacilityEntityToElectricWire(effectEntities, item.Viewport, searchEntity4);
                        }
                        else
                        {
                            this.AdjustmentPointByElectricWire(effectEntities);
                        }
                    }
                }
                if (this.contextConnectPanel != null)
                {
                    if (this.connectPanel != null)
                    {
                        this.contextConnectPanel.EnabledConnect = this.connectPanel.EnabledConnect;
                    }
                }
            }

            // Volume data is updated for the moved set before the flush.
            this.Calc_UpdateVolumeData(2, effectEntities);

            // A true argument is passed when earlier steps were flushed already.
            if (this.FlushCount > 0)
            {
                this.FlushUpdateEntities(true);
            }
            else
            {
                this.FlushUpdateEntities();
            }

            this.selectVector.SelectByEnter = false;
            if (this.addPanelFlag)
            {
                this.Calc_UpdateLiftingHeight();
                this.Calc_UpdateStaticPressure();
            }
            // Confirmation: OnEnd keeps the result.
            this.isUndo = false;
            // Cut-paste settings are stored so the next cut-paste starts with the same Revise and
            // angle pitch.
            if (this.facilityModePanel.IsCatPaste)
            {
                Application.Parameters.set_Boolean("Cmd.Common.Move.PanelRevise", this.selectVector.Panel.Revise);
                Application.Parameters.set_String("Cmd.Common.Move.PanelAnglePitch", this.selectVector.Panel.AnglePitch);
            }

            this.CommandEnd();
        }

        /// <summary>
        /// ポイント選択で座標が変更されたときに呼ばれます
        /// </summary>
        /// <param name="tempItem">ポイントの情報</param>
        public override void OnMovePoint(SelectedPoint tempItem)
        {
        }

        /// <summary>
        /// ポイント選択でポイント選択を中止したときに呼ばれます
        /// </summary>
        public override void OnLeavePoint()
        {
        }

        /// <summary>
        /// ポイント確定で座標が確定したときに呼ばれます
        /// </summary>
        public override void OnSelectChangedPoint()
        {
            // One picked point becomes the new base point: the tracker moves there, the vector
            // pick restarts and the panel vector is previewed from it. Nothing happens without a
            // tracker.
            if (this.selectPoint.Count == 1)
            {
                var item = this.selectPoint[0];
                if (this.basePointTracker != null)
                {
                    this.basePointTracker.LayoutID = item.Layout.ID;
                    this.basePointTracker.Viewport = item.Viewport;
                    this.basePointTracker.Point = item.Point;
                    this.basePointTracker.Visible = true;

                    this.basePoint = item.Point;
                    this.SetSelectVector();
                    this.MoveByPanel();
                    
                    this.selectVector.SetBasePoint(this.DrawingMode, this.basePoint);
                }
            }
        }

        /// <summary>
        /// 選択ポイントに変更があったか確認します
        /// </summary>
        /// <param name="entity">選択ポイントに加えられるオブジェクト</param>
        /// <returns>選択ポイントに追加するときはtrue</returns>
        public override bool OnSelectingEntity(DbEntity entity)
        {
            // Only marker-shaped entities that the base class also accepts can be added to the
            // selection.
            var item = entity as IMarker;
            if (item != null)
            {
                if (item.IsMarkerShape)
                {
                    if (base.OnSelectingEntity(entity))
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// 選択要素に変更があったときに呼ばれます
        /// </summary>
        public override void OnSelectChangedEntity()
        {
        }

        /// <summary>
        /// 図面の表面が変更されたときに呼ばれます
        /// </summary>
        /// <param name="id">駆動する表面</param>
        public override void OnDrawingPlaneChanged(uint id)
        {
            // In the numeric step the panel vector can depend on the drawing plane, so the preview
            // is rebuilt.
            if (base.SelectItem == null)
            {
                this.MoveByPanel();
            }
        }

        public override void OnChangeFlag()
        {
            SelectFacilityModePanel pan = this.facilityModePanel;
            if (pan != null && this.shadingMoveEntityID == 0)
            {
                // Inverts ExpandEntity through a byte: true gives 0 and so false, false gives 1
                // and so true. Shading mode is left alone.
                byte expand = (byte)(pan.ExpandEntity ? 0 : 1);
                this.facilityModePanel.ExpandEntity = (expand != 0);
            }
        }

        public override void OnSpuitedLine(string key, SelectedLine item)
        {
            var line = item.Line;
            Viewport viewport = item.Viewport;

            // Rotation that turns the tracker's entity onto the picked line; an angle of 0 means
            // there is nothing to do.
            var angle = this.GetRotateAngleWithEntityToLine(this.selectEntity.TrackerParam.Entity, line, viewport);
            if (angle == 0)
            {
                GC.KeepAlive(this);
                return;
            }

            // The rotation is added to the axis control's matrix and applied at once through
            // ContextControlClick.
            var addition = Matrix.RotationZ(angle);
            this.contextControl.MultipleMatrix(addition);

            //接続ポイントも含めて回転しているので、確定扱いにしておく
            ContextControlClick(this, null);
        }

        public override void OnCancelSpuitLine(string key)
        {
        }

        private DbEntities GetExpandedSelectEntities(ref bool flush, DbEntities entities, Viewport viewport, Point moveVector, Dictionary<uint, DbEntities> facilityBlockEntitiesDB, bool buffering)
        {
            // The cache is rebuilt when it is missing, when the caller asks (flush true), on the
            // first call after initialization, or when alignment mode, the expand box or the
            // sleeve box differs from its state at the last rebuild.
            if (this.cacheExpandEntities == null                         // キャッシュがない
             || flush                                            // プレビュー確定後にキャッシュをクリアする
             || addDummyFlag                                     //
             || isAlignmentMode != IsAlignmentMode               // 揃えモードの切り替え
             || expandCheck != this.facilityModePanel.ExpandEntity      // 展開/単体の切り替え
             || isSleeveExpand != movePanel.IsSleeveExpand       // インライン展開の切り替え
             )
            {
                // A debug message with the current time records each rebuild.
                var str = "Flush move entities cache - ";
                str += DateTime.Now;
                Application.Message.Debug("MoveDebug", str);
                this.cacheExpandEntities = new DbEntities();
                cacheExpandEntities.Add(entities);
                if (this.IsAlignmentMode)
                {
                    // Blocks are collected only in alignment mode.
                    this.cacheFacilityMoveDB = new Dictionary<uint, DbEntities>();
                }
                else
                {
                    this.cacheFacilityMoveDB = null;
                }

                // Container buffering spans the whole rebuild unless the caller already buffers.
                if (buffering)
                {// 容積計算用のコンテナ操作スコープ
                    this.BeginBufferingOfContainer();
                }

                //インライン展開の設定が有効時の処理
                if (movePanel.IsSleeveExpand)
                {
                    // With sleeve expand on, routes reached through sleeves join the set first.
                    cacheExpandEntities.Add(this.FindRouteEntitiesBySleeves(cacheExpandEntities));
                }

                // Without expansion, routes pulled along by the move join the set: straight runs
                // when no viewport is known, parallel routes otherwise.
                if (facilityModePanel.ExpandEntity == false)
                {
                    var vp = viewport;
                    if (vp == null)
                    {
                        vp = this.CurrentViewport;
                    }
                    if (vp == null)
                    {
                        this.cacheExpandEntities = this.GetRouteStraight(cacheExpandEntities, moveVector, this.cacheFacilityMoveDB);
                    }
                    else
                    {
                        this.cacheExpandEntities = this.GetRouteParallel(this.cacheExpandEntities, vp, moveVector, this.cacheFacilityMoveDB);
                    }
                }
                else
                {// 展開が有効でかつ角度指定が180°でない場合は、スプリンクラの展開を行う
                    if (facilityModePanel.Angle != 180)
                    {
                        this.cacheExpandEntities = this.GetSpFlexRoute(this.cacheExpandEntities);
                    }
                }
                // Then junction neighbours and module entities are added, in that order, and
                // sleeves come last.
                var entitiesNext = this.GetEntitiesByJunction(this.cacheExpandEntities, moveVector, this.cacheFacilityMoveDB);
                this.cacheExpandEntities = entitiesNext;
                this.cacheExpandEntities = this.FindModuleEntities(entitiesNext);
                this.findSleeveInfos = new CommandCommon.FindSleeveInfos();
                // Sleeve expand collects sleeves along every route; otherwise only the routes of
                // moved IMoveSleeveWithRoute fixtures are searched.
                if (movePanel.IsSleeveExpand)
                {
                    this.cacheExpandEntities.Add(this.FindSleeveEntitiesByRoutes(this.cacheExpandEntities, true, this.findSleeveInfos));
                }
                else
                {
                    // 移動要素のスリーブ機器に接続したルートを取得する
                    var fixtures = new List<DbEntity>();
                    foreach (DbEntity entity in this.cacheExpandEntities)
                    {
                        if (entity is IMoveSleeveWithRoute)
                        {
                            fixtures.Add(entity);
                        }
                    }
                    if (fixtures.Count > 0)
                    {
                        this.cacheExpandEntities.Add(this.FindSleeveEntitiesByRoutes(fixtures, this.cacheExpandEntities, true, this.findSleeveInfos));
                    }
                }

                // An empty sleeve result is stored as null, which MoveEntities treats as no
                // sleeves.
                if (findSleeveInfos.Count == 0) findSleeveInfos = null;

                if (buffering)
                {
                    this.EndBufferingOfContainer();
                }

                // Snapshots now match the panels, and flush tells the caller the set changed.
                this.addDummyFlag = false;
                this.isAlignmentMode = this.IsAlignmentMode;
                this.expandCheck = this.facilityModePanel.ExpandEntity;
                this.isSleeveExpand = this.movePanel.IsSleeveExpand;
                flush = true;
            }

            // The caller's block dictionary gets fresh copies of each cached block, so moves can
            // change them without touching the cache.
            if (facilityBlockEntitiesDB != null)
            {
                facilityBlockEntitiesDB.Clear();
                if (this.cacheFacilityMoveDB != null)
                {
                    foreach (var item in this.cacheFacilityMoveDB.Keys)
                    {
                        facilityBlockEntitiesDB[item] = new DbEntities();
                        facilityBlockEntitiesDB[item].Add(this.cacheFacilityMoveDB[item]);
                    }
                }
            }

            // Callers get a copy of the cache for the same reason.
            var dest = new DbEntities();
            dest.Add(this.cacheExpandEntities);
            // GC.KeepAlive keeps this instance reachable up to this point; it does not change the
            // result.
            GC.KeepAlive(this);
            return dest;
        }

        /// <summary>
        /// Default overload, which buffers containers; ExpandEntity passes false because it buffers
        /// around the call itself.
        /// </summary>
        private DbEntities GetExpandedSelectEntities(ref bool flush, DbEntities entities, Viewport viewport, Point moveVector, Dictionary<uint, DbEntities> facilityBlockEntitiesDB)
        {
            return GetExpandedSelectEntities(ref flush, entities, viewport, moveVector, facilityBlockEntitiesDB, true);
        }

        /// <summary>
        /// Builds the moved set from the selection items, with wall fixtures and linked beam
        /// penetration areas added.
        /// </summary>
        private DbEntities GetEntities(SelectEntity selectEntity)
        {
            var items = new DbEntities();
            foreach (var item in selectEntity.Items)
            {
                // Items whose type is exactly SingleLine stand for the routes they draw in their
                // viewport; each route entity is added once.
                if (item.Entity.GetType() == typeof(SingleLine))
                {
                    var darr = ((SingleLine)item.Entity).GetSingleLineIDs(item.Viewport.ID);
                    if (darr == null)
                    {
                        continue;
                    }

                    foreach (var id in darr)
                    {
                        if (! items.Contains(id))
                        {
                            var entity = FindEntity(id);
                            if (entity != null)
                            {
                                items.Add(entity);
                            }
                        }
                    }
                }
                else
                {
                    items.Add(item.Entity);
                }
            }

            // 壁に取り付けられた要素も移動する
            var itemIds = new List<uint>();
            // Fixtures on moved walls move too; their IDs are gathered first and added after the
            // loop, since items is being enumerated.
            foreach (var entity in items.Values)
            {
                var wall = entity as AWall;
                if (wall == null) continue;

                var fixtures = wall.GetFixtureEntities();
                if (fixtures == null) continue;

                foreach (var o in fixtures.Values)
                {
                    if (! items.Contains(o.ID))
                    {
                        itemIds.Add(o.ID);
                    }
                }
            }


            foreach (var wallID in itemIds)
            {
                items.Add(FindEntity(wallID));
            }

            // Beam penetration areas linked to the set are added last.
            this.AddLinkedEntitiesByType(items, typeof(BeamPenetrationArea));

            GC.KeepAlive(this);
            return items;
        }

        // 配管ルートを選択に巻き込む（関節継手に引っ張られて移動）
        private DbEntities GetEntities_JointToRoute(DbEntities ents, Viewport viewport, Point moveVector, Dictionary<uint, DbEntities> facilityMoveDB)
        {
            // Machine-separate mode pulls no routes. Otherwise every entity is kept, and each
            // non-route, non-cell container facility that is a junction, an inpre machine or a
            // poly-header part, or any such facility in shading mode, pulls in the parent routes
            // from GetPolyHeaderNodes.
            if (this.facilityModePanel.MachineSeparate)
            {
                GC.KeepAlive(this);
                return ents;
            }
            var dest = new DbEntities();                // 最終的に返す
            var containerNodes = new List<ContainerNode>();
            Dictionary<uint, DbEntities> jointPort = null;      // 関節ごとに移動する要素
            Dictionary<ContainerNode, DbEntity> ownerList = null;    // ノードの元の関節
            // In block mode jointPort collects each facility with what it pulls, and ownerList
            // remembers which facility pulled each non-route node.
            if (facilityMoveDB != null)
            {
                jointPort = new Dictionary<uint, DbEntities>();
                ownerList = new Dictionary<ContainerNode, DbEntity>();
            }

            foreach (var entity in ents.Values)
            {
                if (dest.Contains(entity.ID))
                {
                    continue;
                }
                dest.Add(entity);

                var facility = entity as FacilityEntity;
                if (facility == null
                    || facility.IsRoute()
                    || facility.IsPipe_Cell())  //「配管セル材」は配管同様に移動させる
                    continue;

                Container container = null;
                container = facility.GetContainer();
                if (container == null)
                    continue;

                if (facilityMoveDB != null)
                {
                    if (!jointPort.ContainsKey(entity.ID))
                    {
                        jointPort[entity.ID] = new DbEntities();
                    }
                    jointPort[entity.ID].Add(entity);
                }

                var node = container.GetNode(facility.ID);
                if (node == null)
                    continue;

                if (! (node.Movement.IsJunction()
                    || facility.IsInpreMachine()
                    || facility.IsPolyHeaderParts()
                    || shadingMoveEntityID != 0))
                {
                    continue;
                }

                var jointParentRouteNodes = container.GetPolyHeaderNodes(facility.ID, false);   // 関節に接続した親ルート
                if (jointParentRouteNodes != null && jointParentRouteNodes.Count > 0)
                {
                    foreach (ContainerNode n in jointParentRouteNodes)
                    {
                        if (!dest.Contains(n.ID))
                        {
                            var subentity = this.FindEntity(n.ID);
                            if (subentity != null)
                            {
                                dest.Add(subentity);
                                if (facilityMoveDB != null)
                                {
                                    jointPort[entity.ID].Add(subentity);
                                }
                            }
                        }

                        // Non-route nodes in that list are checked below for routes that must be
                        // pulled parallel.
                        if (n.Movement.IsRoute() == false)       // 配管ではない場合は、選択に巻き込む
                        {
                            containerNodes.Add(n);
                            if (facilityMoveDB != null)
                            {
                                ownerList[n] = entity;            // ノードの元ポート保持
                            }
                        }

                    }
                }
            }

            var containerNodesDict = new Dictionary<ContainerNode/*主ノード*/, List<ContainerNode>/*主ノードに接するノード群*/ >();
            if (containerNodes != null && containerNodes.Count > 0)
            {
                var mv = Matrix.Identity;
                if (viewport != null)
                {
                    mv = viewport.TransformMatrix;
                }

                // The move vector is taken into viewport space. Shading mode sets isNear; a cy
                // other than identity, compared through ToString, sets isNear and empties the
                // vector.
                var vector = moveVector * mv;

                var isNear = shadingMoveEntityID != 0; // 採光計算の移動なら　必ずtrue

                if (! isNear)
                {
                    // 座標軸を回転している場合はゼロベクトルで判定する
                    if (cy.ToString() != Matrix.Identity.ToString())
                    {
                        isNear = true;
                        vector = Point.Empty;
                    }
                }


                foreach (var node in containerNodes)
                {
                    // 引っ張られたルートの方向が一致しないなら、平行にする必要がある
                    var nodes = node.GetNotParallelRouteNodes(vector, mv, isNear);
                    // Only nodes that returned routes get an entry.
                    if (nodes != null && nodes.Count > 0)
                    {
                        containerNodesDict[node] = nodes;
                    }
                }
            }

            // Routes found per node are added; in block mode they also go to the block of the
            // facility that pulled the node.
            foreach (var key in containerNodesDict.Keys)
            {
                DbEntities tmpSave = null;
                if (facilityMoveDB != null)
                {
                    tmpSave = new DbEntities();
                }
                foreach (var node in containerNodesDict[key])
                {
                    if (!dest.Contains(node.ID))
                    {
                        var entity = this.FindEntity(node.ID) as FacilityEntity;
                        if (entity != null)
                        {
                            dest.Add(entity);
                            if (facilityMoveDB != null)
                            {
                                tmpSave.Add(entity);
                            }
                        }
                    }
                }
                if (facilityMoveDB != null)
                {
                    var mainItemID = ownerList[key].ID;
                    jointPort[mainItemID].Add(tmpSave);
                }
            }
            if (facilityMoveDB != null)
            {
                // Each facility's group then merges into facilityMoveDB, joining blocks that share
                // entities.
                foreach (var key in jointPort.Keys)
                {
                    AddToFacilityMoveDB(facilityMoveDB, key, jointPort[key]);
                }
            }

            GC.KeepAlive(this);
            return dest;
        }

        // ゲージに接続したルートを選択に巻き込む
        private DbEntities GetEntities_ValveToRoute(DbEntities ents, Viewport viewport, Point moveVector, Dictionary<uint, DbEntities> facilityMoveDB)
        {
            // Returns only route chains attached to gauges, not the input entities; callers add
            // GetEntities_JointToRoute's result, which keeps them. A gauge with one connection and
            // C shape starts a walk; each node reached is added, and the walk goes on while that
            // node has two connections, is not a wedge and CanChangeParts.
            var dest = new DbEntities();                // 最終的に返す

            foreach (var entity in ents.Values)
            {
                var valve = entity as FacilityEntity;
                if (valve == null)
                    continue;

                // カテゴリが「ゲージ」かを判定する
                if (valve.IsPipe_Gauge())
                {
                    var container = valve.GetContainer();
                    if (container != null)
                    {
                        var node = container.GetNode(valve.ID);
                        if (node != null)
                        {
                            if (node.NodeCount == 1 && node.IsShapeC())
                            {
                                List<ContainerNode> nodes = new List<ContainerNode>();
                                ContainerNode wk = node;
                                nodes.Add(node);

                                do
                                {
                                    // まだ検索していない隣のノードへ進む
                                    for (int i = 0; i < wk.NodeCount; i++)
                                    {
                                        if (!(nodes.Contains(wk.get_Node(i))))
                                        {
                                            wk = wk.get_Node(i);
                                            break;
                                        }
                                    }

                                    nodes.Add(wk);
                                } while (wk.NodeCount == 2
                                  && wk.Movement.IsWedge() == false
                                  && wk.Movement.CanChangeParts());

                                DbEntities q = new DbEntities();
                                foreach (var n in nodes)
                                {
                                    var entity2 = this.FindEntity(n.ID);
                                    if (entity2 != null)
                                    {
                                        dest.Add(entity2);
                                        if (facilityMoveDB != null)
                                        {
                                            q.Add(entity2);
                                        }
                                    }
                                }
                                // In block mode the chain becomes a block keyed by the gauge ID,
                                // replacing any block with that key instead of merging.
                                if (facilityMoveDB != null)
                                {
                                    if (q.Count != 0)
                                    {
                                        facilityMoveDB[entity.ID] = q;
                                    }
                                }
                            }
                        }
                    }
                }
            }
            GC.KeepAlive(this);
            return dest;
        }

        // 直線ルートを選択に巻き込む（ビューポートが決まらない場合）
        private DbEntities GetRouteStraight(DbEntities entities, Point moveVector, Dictionary<uint, DbEntities> facilityMoveDB)
        {
            // Null in, null out. Gauge chains and joint-pulled routes are gathered first; then
            // each route whose Movement is exactly MvRoute is replaced by the straight run from
            // GetStraightWithMovableJunction, and other entities are kept as they are.
            if (entities == null)
            {
                return null;
            }
            var posted = new DbEntities();
            posted.Add(this.GetEntities_ValveToRoute(entities, null, moveVector, facilityMoveDB));
            posted.Add(this.GetEntities_JointToRoute(entities, null, moveVector, facilityMoveDB));

            var dest = new DbEntities();
            foreach (var entity in posted.Values)
            {
                DbEntities q = null;
                if (facilityMoveDB != null)
                {
                    q = new DbEntities();
                }
                var f = entity as FacilityEntity;
                ContainerNode node = null;
                if (f != null)
                {
                    node = f.GetContainerNode();
                }
                if (node != null && node.Movement.GetType() == typeof(MvRoute))
                {
                    foreach (var n in f.GetContainer().GetStraightWithMovableJunction(node))
                    {
                        var entity2 = this.FindEntity(n.ID);
                        // Run members are skipped when the route itself is an inpre machine.
                        if (entity2 != null && !f.IsInpreMachine())
                        {
                            dest.Add(entity2);
                            if (facilityMoveDB != null)
                            {
                                q.Add(entity2);
                            }
                        }
                    }
                }
                else
                {
                    dest.Add(entity);
                    if (facilityMoveDB != null)
                    {
                        q.Add(entity);
                    }
                }
                // In block mode each gathered entity's result joins facilityMoveDB under its ID.
                if (facilityMoveDB != null)
                {
                    this.AddToFacilityMoveDB(facilityMoveDB, entity.ID, q);
                }
            }
            GC.KeepAlive(this);
            return dest;
        }

        // 平行ルートを選択に巻き込む（ルートの方向＝移動方法が平行）
        private DbEntities GetRouteParallel(DbEntities entities, Viewport viewport, Point moveVector, Dictionary<uint, DbEntities> facilityMoveDB)
        {
            // Same gathering as GetRouteStraight, but each facility not yet in the result is
            // replaced by the IDs its container's ParallelMove returns for the viewport and
            // vector.
            if (entities == null)
            {
                return null;
            }
            var posted = new DbEntities();
            posted.Add(this.GetEntities_ValveToRoute(entities, viewport, moveVector, facilityMoveDB));
            posted.Add(this.GetEntities_JointToRoute(entities, viewport, moveVector, facilityMoveDB));

            Container container = null;
            var dest = new DbEntities();
            foreach (var entity in posted.Values)
            {
                DbEntities q = null;
                if (facilityMoveDB != null)
                {
                    q = new DbEntities();
                }
                var f = entity as FacilityEntity;
                if (f != null && !dest.Contains(f.ID))
                {
                    var foundSP = false;
                    // With a sprinkler angle other than 180 and a sprinkler flex route, the route
                    // is kept as it is when an end of its bend run leads to a sprinkler in the
                    // set; two or more bends test both ends, one bend tests its parent and first
                    // branch.
                    if (180 != facilityModePanel.Angle && f.IsRoute() && f.PartsID != null && f.PartsID.IsSprinklerFlex())
                    {   // スプリンクラー巻き出し配管は、スプリンクラと一緒に移動するものを含めない
                        var spBends = f.GetContainer().GetBendRouteNodes(f);
                        if (spBends != null)
                        {
                            if (spBends.Count > 1)
                            {
                                if (IsSpFlexRouteExpand(entities, spBends[0].GetNodeToBranchingNodeOfOtherNodeSide(spBends[1])))
                                    foundSP = true;
                                else
                                {
                                    int lastindex = spBends.Count - 1;
                                    int previndex = spBends.Count - 2;
                                    if (IsSpFlexRouteExpand(entities, spBends[lastindex].GetNodeToBranchingNodeOfOtherNodeSide(spBends[previndex])))
                                        foundSP = true;
                                }
                            }
                            else if (spBends.Count == 1)
                            {
                                if (IsSpFlexRouteExpand(entities, spBends[0].Parent)) foundSP = true;
                                else if (IsSpFlexRouteExpand(entities, spBends[0].get_Branch(0))) foundSP = true;
                            }
                        }
                    }

                    // The container is looked up again only when the facility's container differs
                    // from the previous one.
                    if (container == null || container.ID != f.ContainerID)
                    {
                        container = (Container)this.FindEntity(f.ContainerID);
                    }
                    if (container != null && !foundSP)
                    {
                        var ret = container.ParallelMove(entity, viewport, moveVector, true, true, facilityModePanel.MachineSeparate, false, posted);
                        for (var i = 0; i < ret.Count; i++)
                        {
                            if (! dest.Contains(ret[i]))
                            {
                                var entity2 = this.FindEntity(ret[i]);
                                if (entity2 != null)
                                {
                                    dest.Add(entity2);
                                    if (facilityMoveDB != null)
                                    {
                                        q.Add(entity2);
                                    }
                                }
                            }
                        }
                    }
                    else
                    {
                        dest.Add(entity);
                        if (facilityMoveDB != null)
                        {
                            q.Add(entity);
                        }
                    }
                }
                else
                {
                    // Non-facilities and facilities already in the result are added unchanged.
                    dest.Add(entity);
                    if (facilityMoveDB != null)
                    {
                        q.Add(entity);
                    }
                }
                if (facilityMoveDB != null)
                {
                    this.AddToFacilityMoveDB(facilityMoveDB, entity.ID, q);
                }
            }
            GC.KeepAlive(this);
            return dest;
        }


        // 分岐に接続した要素を選択に巻き込む
        private DbEntities GetEntitiesByJunction(DbEntities ents, Point moveVector, Dictionary<uint, DbEntities> facilityMoveDB)
        {
            // Cut-paste skips junction expansion entirely.
            if (this.facilityModePanel.IsCatPaste)
            {
                GC.KeepAlive(this);
                return ents;
            }

            // Machine separate also skips it; in block mode the alignment subset members still get
            // blocks of their own.
            if (this.facilityModePanel.MachineSeparate)
            {
                if (facilityMoveDB != null)
                {
                    foreach (var e in ents.Values)
                    {
                        if (this.selectEntitiesAlignmentMode.Contains(e.ID))
                        {
                            AddToFacilityMoveDB(facilityMoveDB, e.ID, e);
                        }
                    }
                }
                GC.KeepAlive(this);
                return ents;
            }


            var dest = new DbEntities();
            // Block mode expands only alignment subset members, one entity at a time so each gets
            // its own block; other facilities become single blocks.
            if (facilityMoveDB != null)
            {
                foreach (var e in ents.Values)
                {
                    var f = e as FacilityEntity;
                    if (f != null)
                    {
                        var container = f.GetContainer();
                        if (this.selectEntitiesAlignmentMode.Contains(e.ID) && container != null)
                        {
                            DbEntities dummyEntities = new DbEntities();
                            dummyEntities.Add(e);
                            var n = container.GetEntitiesByJunction(dummyEntities, moveVector, false);
                            dest.Add(n);
                            AddToFacilityMoveDB(facilityMoveDB, e.ID, n);
                        }
                        else
                        {
                            dest.Add(e);
                            AddToFacilityMoveDB(facilityMoveDB, e.ID, e);
                        }
                    }
                }
            }
            else
            {
                // Otherwise entities are grouped by container and each container expands its
                // group, with the last argument true when cy is not identity; groups whose
                // container is not found are added as they are.
                var container = Container.GetContainerEntities(ents);
                foreach (var id in container.Keys)
                {
                    var c = this.FindEntity(id) as Container;
                    if (c != null)
                    {
                        var mv = Matrix.Identity;
                        var result = c.GetEntitiesByJunction(container[id], moveVector, cy.ToString() != mv.ToString());
                        dest.Add(result);
                    }
                    else
                    {
                        dest.Add(container[id]);
                    }
                }
            }

            // Non-facility entities are added here because the facility branches above handle only
            // facilities.
            foreach (var entity in ents.Values)
            {
                if (! (entity is FacilityEntity))
                {
                    dest.Add(entity);
                    if (facilityMoveDB != null)
                    {
                        AddToFacilityMoveDB(facilityMoveDB, entity.ID, entity);
                    }
                }
            }

            GC.KeepAlive(this);
            return dest;
        }

        /// <summary>
        /// Filters the selection for alignment. Entities are grouped by container; inside each
        /// buffered container, entities failing IsEnableSelectEntityAlignmentMode are removed from
        /// the working set as the loop goes, so later checks see only the ones kept so far. Groups
        /// without a container object and entities outside any container pass unchanged.
        /// </summary>
        private DbEntities GetEntitiesAlignmentMode(DbEntities entities)
        {
            var dest = new DbEntities();
            DbEntities noContainer = null;
            var facilityIDs = Container.GetContainerEntities(entities, ref noContainer);
            foreach (var id in facilityIDs.Keys)
            {
                var facilityContainer = this.FindEntity(id) as Container;
                if (facilityContainer != null)
                {
                    facilityContainer.BeginBuffering();
                    DbEntities ents = new DbEntities();
                    ents.Add(facilityIDs[id]);
                    foreach (var entity in facilityIDs[id].Values)
                    {
                        if (IsEnableSelectEntityAlignmentMode(entity, facilityContainer, ents))
                            dest.Add(entity);
                        else
                            ents.Remove(entity.ID);
                    }
                    facilityContainer.EndBuffering();
                }
                else
                {
                    dest.Add(facilityIDs[id]);
                }
            }
            if (noContainer != null && noContainer.Count > 0)
            {
                dest.Add(noContainer);
            }
            GC.KeepAlive(this);
            return dest;
        }

        /// <summary>
        /// Decides whether one entity may be aligned, judged against the others still in the set.
        /// </summary>
        private bool IsEnableSelectEntityAlignmentMode(DbEntity entity, Container container, DbEntities entities)
        {
            var facility = entity as FacilityEntity;
            if (facility == null)
            {
                return true;
            }

            // 揃えモードで選択対象にできるのは、外部との接続のみに限る
            if (facility.IsRoute())
            {
                // A route qualifies only as a neck attached to a diffuser that is in the set.
                if (facility.IsNeck())
                {
                    var neckNode = facility.GetContainerNode(ref container);
                    if (neckNode != null)
                    {
                        for (int count = 0; count < neckNode.NodeCount; count++)
                        {
                            var branch = neckNode.get_Node(count);
                            if (branch.ID != 0)
                            {
                                var diffusor = this.FindEntity(branch.ID) as Diffuser;
                                if (diffusor != null && entities.Contains(diffusor.ID))
                                {
                                    GC.KeepAlive(this);
                                    return true;
                                }
                            }
                        }
                    }
                }
                return false;
            }
            // A facility without a container node qualifies.
            var node = facility.GetContainerNode(ref container);
            if (node == null)
            {
                GC.KeepAlive(this);
                return true;
            }
            // Neither notch nor chip: junctions and S or C shaped nodes qualify unless they are
            // modules around a route; anything else is rejected, except a wedge whose branch
            // straight holds a gauge spot.
            if (!node.Movement.IsNotch() && !node.Movement.IsChip())
            {
                if (!node.Movement.IsJunction() && !node.IsShapeS() && !node.IsShapeC())
                {
                    if (node.Movement.IsWedge())
                    {
                        var wedge = node.GetWedgeBranchRouteNode();
                        if (wedge != null)
                        {
                            foreach (var n in wedge.GetStraight())
                            {
                                if (n.Movement.IsSpot())
                                {
                                    var gauge = this.FindEntity(n.ID) as FacilityEntity;
                                    if (gauge != null && gauge.IsPipe_Gauge())
                                    {
                                        GC.KeepAlive(this);
                                        return true;
                                    }
                                }
                            }
                        }
                    }
                    return false;
                }
                if (facility.IsModuleByAroundRoute())
                {
                    GC.KeepAlive(this);
                    return false;
                }
                return true;
            }
            // Notch or chip with a paired flange: qualifies only when the pair is not in the set,
            // and never as a module around a route.
            var wk = node.GetPairFlangeNode();
            if (wk != null)
            {
                if (facility.IsModuleByAroundRoute())
                {
                    GC.KeepAlive(this);
                    return false;
                }
                GC.KeepAlive(this);
                return !entities.Contains(wk.ID);
            }
            // Otherwise its main node decides: no main node rejects; being the main node qualifies
            // unless it is a module around a route; a main node in the set rejects.
            var snode = node.GetMainNode();
            if (snode == null)
            {
                GC.KeepAlive(this);
                return false;
            }
            if (object.ReferenceEquals(snode, node))
            {
                if (facility.IsModuleByAroundRoute())
                {
                    GC.KeepAlive(this);
                    return false;
                }
                return true;
            }
            if (entities.Contains(snode.ID))
            {
                GC.KeepAlive(this);
                return false;
            }
            // A non-junction S or C main node qualifies the entity if some notch surrounds it and
            // no other notch around it is in the set. Example: two selected notches on one S node:
            // the first is removed while the second is still present, then the second passes.
            if (snode.Movement.IsJunction() == false
                && (snode.IsShapeS() || snode.IsShapeC()))
            {
                if (facility.IsModuleByAroundRoute())
                {
                    GC.KeepAlive(this);
                    return false;
                }
                var nodes = snode.GetAroundNotchNodes();
                var hasNotch = false;
                foreach (var n in nodes)
                {
                    if (n.Movement.IsNotch())
                    {
                        if (!object.ReferenceEquals(n, node) && entities.Contains(n.ID))
                        {
                            GC.KeepAlive(this);
                            return false;
                        }
                        hasNotch = true;
                    }
                }
                return hasNotch;
            }
            return false;
        }

        /// <summary>
        /// Returns the first block key whose set contains the entity, or 0 when none does; a block
        /// stored under key 0 is therefore never reported.
        /// </summary>
        private uint FindBlockIDByFacilityMoveDB(Dictionary<uint, DbEntities> facilityMoveDB, DbEntity entity)
        {
            foreach (var key in facilityMoveDB.Keys)
            {
                if (facilityMoveDB[key].Contains(entity.ID))
                {
                    GC.KeepAlive(this);
                    return key;
                }
            }
            return 0;
        }

        /// <summary>
        /// Adds a group as one block; an empty group is ignored. Blocks holding any member are
        /// removed and their contents join the group under the first of their keys; otherwise the
        /// group is stored under blockID. Example: blocks 10 {a,b} and 20 {c}, adding {b,c,d} under
        /// 30, leave one block 10 with {b,c,d} plus the old contents, and no key 30.
        /// </summary>
        private void AddToFacilityMoveDB(Dictionary<uint, DbEntities> facilityMoveDB, uint blockID, DbEntities entities)
        {
            if (entities.Count == 0)
            {
                GC.KeepAlive(this);
                return;
            }

            var blockIDs = new List<uint>();
            foreach (var entity in entities.Values)
            {
                var id = this.FindBlockIDByFacilityMoveDB(facilityMoveDB, entity);
                if (id != 0 && ! blockIDs.Contains(id))
                {
                    blockIDs.Add(id);
                }
            }
            if (blockIDs.Count != 0)
            {
                var addEntities = new DbEntities();
                addEntities.Add(entities);
                foreach (var id in blockIDs)
                {
                    var facilitys = facilityMoveDB[id];
                    addEntities.Add(facilitys);
                    facilityMoveDB.Remove(id);
                }
                facilityMoveDB[blockIDs[0]] = addEntities;
            }
            else
            {
                facilityMoveDB[blockID] = entities;
            }
            GC.KeepAlive(this);
        }

        /// <summary>
        /// Only facilities inside a container are recorded; anything else leaves the dictionary
        /// unchanged. A facility already in a block gets a new set with itself and that block's
        /// contents; otherwise it starts a block under blockID.
        /// </summary>
        private void AddToFacilityMoveDB(Dictionary<uint, DbEntities> facilityMoveDB, uint blockID, DbEntity entity)
        {
            var facility = entity as FacilityEntity;
            if (facility != null && facility.ContainerID != 0)
            {
                uint id = this.FindBlockIDByFacilityMoveDB(facilityMoveDB, entity);
                if (id != 0)
                {
                    var addEntities = new DbEntities();
                    addEntities.Add(entity);
                    var facilitys = facilityMoveDB[id];
                    addEntities.Add(facilitys);
                    facilityMoveDB[id] = addEntities;
                }
                else
                {
                    var galDBlockEntity = new DbEntities();
                    galDBlockEntity.Add(entity);
                    facilityMoveDB[blockID] = galDBlockEntity;
                }
            }
            GC.KeepAlive(this);
        }

        /// <summary>
        /// Computes each entity's own offset for alignment. The target is a line through basePoint
        /// + vector running along yVector; every entity is moved along the vector until its point
        /// reaches that line. Example: vector (100,0,0) from base (0,0,0) gives the line x = 100;
        /// an entity at x = 30 gets ratio 0.7 and offset (70,0,0).
        /// </summary>
        private Dictionary<uint, Point> CreateMoveVectorDB(DbEntities entities, Viewport viewport, Point basePoint, Point vector)
        {
            var moveVectorDB = new Dictionary<uint, Point>();
            var mBasePoint = basePoint + vector;
            var z = Point.ZVector;
            Point yVector = new Point();
            // yVector is the unit cross product of the vector and the plane normal when a viewport
            // exists, and vector.Vertical() otherwise.
            if (viewport != null)
            {
                // PointReviseOnPaper selects the viewport normal, otherwise its base plane normal.
                if (viewport.PointReviseOnPaper)
                {
                    z = viewport.Normal;
                }
                else
                {
                    z = viewport.BasePlaneNormal;
                }
                var cross = Point.Cross(vector, z);
                yVector = cross.UnitVector();
            }
            else
            {
                yVector = vector.Vertical();
            }
            // Group members use the group's box centre, shifted half the depth along its normal,
            // and their offset is also stored under the group ID.
            var groupCenters = new Dictionary<uint, Point>();
            var groupIDs = entities.GetGroupIDs(false);
            for (var i = 0; i < groupIDs.Length; i++)
            {
                var groupID = groupIDs[i];
                var box = entities.GetBoundingBox(groupID);
                var add = box.Normal * box.Depth * 0.5;
                var q = box.Center + add;
                groupCenters[groupID] = q;
            }
            foreach (var entity in entities.Values)
            {
                var facility = entity as FacilityEntity;
                var entity2 = entity as Entity;
                if (entity2 != null)
                {
                    var entityPoint = entity2.BasePoint;
                    uint groupID = 0;

                    if (entity.GetGroupID() != 0)                   // グループに属する要素
                    {
                        var group = this.FindEntity(entity.GetGroupID()) as Group;
                        Point center;
                        if ((group != null) && groupCenters.TryGetValue(entity.GetGroupID(), out center))
                        {
                            groupID = group.ID;
                            entityPoint = center;                       // グループの中心
                        }
                    }

                    // All points go into plane coordinates built from z and yVector so the
                    // crossing can be found in XY.
                    var from = Matrix.ToPlane(z, yVector);
                    var mbpPlane = mBasePoint * from;
                    var yVectorPlane = yVector * from;
                    var entityPointPlane = entityPoint * from;

                    var entityPointPlaneValue = vector * from;
                    var entityPointPlaneValue2 = entityPointPlane + entityPointPlaneValue;
                    var entityPointPlaneValue3 = entityPointPlane + entityPointPlaneValue;
                    var mbpyVectorPlaneAdd = mbpPlane + yVectorPlane;
                    // entityPointPlaneValue2 receives the crossing of the target line with the
                    // entity's ray; the ratio is the crossing's position from the entity point to
                    // the point one vector away.
                    Line.GetCrossPointXY(mbpPlane, mbpyVectorPlaneAdd, entityPointPlane, entityPointPlaneValue3, ref entityPointPlaneValue2);
                    var entityPointPlaneValue5 = entityPointPlane + entityPointPlaneValue;
                    var entityPointPlaneRatio = Line.GetProjectInterpolaterXY(entityPointPlane, entityPointPlaneValue5, entityPointPlaneValue2);


                    var add2 = entityPoint + vector;
                    var add3 = Line.Lerp(entityPoint, add2, entityPointPlaneRatio);
                    var newBasePoint = add3 - entityPoint;

                    if (groupID == 0 && facility != null)
                    {
                        var node = facility.ContainerNode;
                        if (node != null)
                        {
                            // A flange on a notch adds the vector from its farthest chained point
                            // to its base point.
                            if (facility.IsFlange() && node.Movement.IsNotch())
                            {
                                var chainedItems = facility.ChainedItems;
                                if (chainedItems != null)
                                {
                                    var correctionVector = Point.Empty;         // テーパーの補正値
                                    var farLength = 0.0;
                                    foreach (ChainedItem item in chainedItems.Values)
                                    {
                                        var e = facility.BasePoint.Distance(item.Point);   //点までの距離
                                        if (e > farLength)
                                        {
                                            correctionVector = facility.BasePoint - item.Point;
                                            farLength = e;
                                        }
                                    }

                                    newBasePoint += correctionVector;           // テーパーの長さを考慮する
                                }

                            }
                            else if (facility.ChainedItems != null && facility.ChainedItems.Count == 2)
                            {
                                // Hoppers, canvases, S-curves and the listed entity types with two
                                // chained items add a correction along the offset direction,
                                // computed by Point.Valvavan from the gap between base point and
                                // the midpoint of chained items 1 and 2. The loop adds that same
                                // midpoint once per chained item, so CenterPoint is that midpoint.
                                if (((facility.IsHopper()
                                  || facility.IsCircleHopper()
                                  || facility.IsCubeCylinderHopper()
                                  || facility.IsCanvas()
                                  || facility.IsScurve()
                                  || facility.IsScurve2())
                                || (facility.EntityType == "Facility.Damper.Damper"
                                     || facility.EntityType == "Facility.ShortPipe.ShortPipe"
                                     || facility.EntityType == "Facility.t16.t16")))
                                {
                                    var linkCenter = Point.Empty;
                                    var positPoints = new PointArray();
                                    foreach (ChainedItem item in facility.ChainedItems.Values)
                                    {// 接続点間の中点を計算する
                                        var toValue = (facility.get_ChainedItem(1).Point + facility.get_ChainedItem(2).Point) * 0.5;
                                        positPoints.Add(toValue);
                                    }
                                    linkCenter = positPoints.CenterPoint;
                                    Point a = facility.BasePoint - linkCenter;
                                    Point unitVector = newBasePoint.UnitVector();
                                    var valvavan = Point.Valvavan(a, unitVector);
                                    Point b = newBasePoint.UnitVector() * valvavan;
                                    newBasePoint += b;
                                }
                            }
                        }
                    }

                    moveVectorDB[entity.ID] = newBasePoint;
                    if (groupID != 0)
                    {
                        moveVectorDB[groupID] = newBasePoint;
                    }
                }
            }
            GC.KeepAlive(this);
            return moveVectorDB;
        }

        /// <summary>
        /// Builds blocks around diffusers: for each diffuser in a container, neighbours are scanned
        /// until a neck that is in the set, or a neck with a chamber in the set beyond it, is
        /// found. The diffuser's block, or 0, then takes the diffuser with whichever of the two are
        /// in the set.
        /// </summary>
        private void SetDiffuserBlockFacilityMoveDB(DbEntities entities, Dictionary<uint, DbEntities> facilityMoveDB)
        {
            var dfBlockEntity = new DbEntities();
            var boxEntity = new DbEntities();
            var neckEntity = new DbEntities();
            foreach (var entity in entities.Values)
            {
                var node = entity as FacilityEntity;
                if (node != null)
                {
                    if (node.ContainerID != 0)
                    {
                        if (node is Diffuser)
                        {
                            dfBlockEntity.Add(entity);
                        }
                        else if (node is Chamber)
                        {
                            boxEntity.Add(entity);
                        }
                        else if (node.IsNeck())
                        {
                            neckEntity.Add(entity);
                        }
                    }
                }
            }

            foreach (var entity in dfBlockEntity.Values)
            {
                var node = entity as FacilityEntity;
                if (node != null)
                {
                    FacilityEntity boxNode = null;
                    FacilityEntity neckNode = null;
                    var container = node.GetContainerNode();
                    if (container != null)
                    {
                        for (var i = 0; i < container.NodeCount; i++)
                        {
                            var n = container.get_Node(i);
                            if (n.ID != 0)
                            {
                                var boxEnt = this.FindEntity(n.ID) as FacilityEntity;
                                if (boxEnt != null)
                                {
                                    if (boxEnt.IsNeck())
                                    {
                                        if (neckEntity.Contains(boxEnt.ID))
                                        {
                                            neckNode = boxEnt;
                                        }
                                        for (var j = 0; j < n.NodeCount; j++)
                                        {
                                            var neck = n.get_Node(j);
                                            if (neck.ID != 0 && neck.IsBoxNode())
                                            {
                                                var chamberEnt = this.FindEntity(neck.ID) as FacilityEntity;

                                                if (chamberEnt != null && boxEntity.Contains(chamberEnt.ID))
                                                {
                                                    boxNode = chamberEnt;
                                                    break;
                                                }
                                            }
                                        }
                                    }
                                    if (boxNode != null)
                                    {
                                        break;
                                    }
                                    if (neckNode != null)
                                    {
                                        break;
                                    }
                                }
                            }
                        }
                        if (boxNode != null
                            || neckNode != null)
                        {
                            var blockID = FindBlockIDByFacilityMoveDB(facilityMoveDB, node);
                            var dbEntities = new DbEntities();

                            dbEntities.Add(node);

                            if (boxNode != null
                                && entities.Contains(boxNode.ID))
                            {
                                dbEntities.Add(boxNode);
                            }

                            if (neckNode != null
                                && entities.Contains(neckNode.ID))
                            {
                                dbEntities.Add(neckNode);
                            }

                            this.AddToFacilityMoveDB(facilityMoveDB, blockID, dbEntities);

                        }
                    }
                }
            }
        }

        // ツインゲージ追加処理
        private void SetGaugeBlockFacilityMoveDB(DbEntities entities, Dictionary<uint, DbEntities> facilityMoveDB)
        {
            // Builds blocks for wedge branches: for each entity on a wedge node whose branch
            // straight holds a gauge spot, all nodes between it and that gauge join its block.
            var gBlockEntity = new DbEntities();

            // 分岐に接続した要素を取得する
            foreach (var entity in entities.Values)
            {
                var node = entity as FacilityEntity;
                if (node != null && node.ContainerID != 0 && node.GetContainerNode().IsWedgeNode())
                {
                    gBlockEntity.Add(entity);
                }
            }

            foreach (var entity in gBlockEntity.Values)
            {
                var node = entity as FacilityEntity;
                if (node != null)
                {
                    var container = node.GetContainerNode();
                    if (container != null)
                    {
                        FacilityEntity wGlue = null;

                        var wedge = container.GetWedgeBranchRouteNode();
                        if (wedge != null)
                        {
                            var allRouteNodes = wedge.GetStraight();
                            foreach (var n in allRouteNodes)
                            {
                                if (n.Movement.IsSpot() == true)
                                {
                                    var en = this.FindEntity(n.ID) as FacilityEntity;
                                    if (en != null && en.IsPipe_Gauge() == true)
                                    {
                                        wGlue = en;
                                        break;
                                    }
                                }
                            }
                        }
                        if (wGlue != null)
                        {
                            var blockID = this.FindBlockIDByFacilityMoveDB(facilityMoveDB, node);
                            var dbEntities = new DbEntities();

                            var allRouteNodes = node.GetContainerNode().GetBetweenNodes(wGlue.GetContainerNode());
                            foreach (var n in allRouteNodes)
                            {
                                var en = this.FindEntity(n.ID);
                                if (en != null)
                                {
                                    dbEntities.Add(en);
                                }
                            }
                            this.AddToFacilityMoveDB(facilityMoveDB, blockID, dbEntities);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Start value for the expand box. Null or empty gives true and one entity false. With
        /// more, a Junction container facility gives false, at least two facilities from the first
        /// one's container are needed, and then module IDs decide: only 0 gives true, otherwise
        /// more than one distinct ID. Example: modules 5 and 6 give true, 5 and 5 false.
        /// </summary>
        private bool IsPanalChecked(DbEntities ents)
        {
            if (ents != null && ents.Count > 0)
            {
                if (ents.Count > 1)
                {
                    var isModuleSelect = true;
                    uint containerID = 0;
                    var moduleIDs = new List<uint>();

                    foreach (var item in ents.Values)
                    {
                        var facility = item as FacilityEntity;
                        if (facility != null)
                        {
                            if (facility.ContainerID != 0)
                            {
                                if (!moduleIDs.Contains(facility.ModuleID))
                                {
                                    moduleIDs.Add(facility.ModuleID);
                                }
                            }
                        }
                    }
                    foreach (var item in ents.Values)
                    {
                        var facility = item as FacilityEntity;
                        if (facility != null && facility.ContainerID != 0)
                        {
                            if (facility.IsEqualsPartsData("動作タイプ", "Junction"))
                            {
                                GC.KeepAlive(this);
                                return false;
                            }
                            if (containerID != 0)
                            {
                                if (facility.ContainerID == containerID)
                                    isModuleSelect = true;
                            }
                            else
                            {
                                containerID = facility.ContainerID;
                                isModuleSelect = false;
                            }
                        }
                    }
                    if (!isModuleSelect)
                    {
                        GC.KeepAlive(this);
                        return false;
                    }
                    if (!((moduleIDs.Count == 1) && moduleIDs.Contains(0)))
                    {
                        isModuleSelect = moduleIDs.Count > 1;
                    }
                    GC.KeepAlive(this);
                    return isModuleSelect;
                }
                return false;
            }
            return true;
        }

        /// <summary>
        /// Makes the vector pick or the numeric panel the active step. A given base point starts
        /// the pick there, with the given direction and pitches in angle mode; otherwise the pick
        /// starts free with the tracker hidden, though a non-identity cy counts as a given base
        /// point. Input mode drops the pick (SelectItem null) and keeps the tracker shown.
        /// </summary>
        private void SetSelectVector()
        {
            if (!this.movePanel.InputMode)
            {
                if (this.basePointMode)
                {
                    if (this.baseAngleMode)
                    {
                        this.selectVector.SetBasePoint(this.DrawingMode, this.basePoint, this.baseVector);
                        base.SelectItem = this.selectVector;
                        string anglePitch = this.baseAnglePitch;
                        this.selectVector.Panel.AnglePitch = anglePitch;
                        if (this.baseLengthMode)
                        {
                            double lengthPitch = this.baseLengthPitch;
                            this.selectVector.Panel.LengthPitchModel = lengthPitch;
                        }
                        this.lastTempItem = null;
                    }
                    else
                    {
                        this.selectVector.SetBasePoint(this.DrawingMode, this.basePoint);
                        base.SelectItem = this.selectVector;
                        this.lastTempItem = null;
                    }

                    // Clears the first-search flag once, for text moved without a leader line.
                    if (moveText && !moveTextHaveLine && firstSearchSet)
                    {
                        firstSearchSet = false;
                    }

                    if (this.basePointTracker != null)
                    {
                        this.basePointTracker.Visible = true;
                    }
                }
                else
                {
                    this.selectVector.SetBasePoint(this.DrawingMode);
                    base.SelectItem = this.selectVector;
                    this.lastTempItem = null;

                    if (this.basePointTracker != null)
                    {
                        this.basePointTracker.Visible = false;
                    }

                    // 座標軸を回転している場合は基準点を指定済みとする
                    if (cy.ToString() != Matrix.Identity.ToString())
                    {
                        this.selectVector.SetBasePoint(this.DrawingMode, this.basePoint);

                        if (this.basePointTracker != null)
                        {
                            this.basePointTracker.Visible = true;
                        }
                    }
                }
                this.SetVectorToPanel(null);
            }
            else
            {
                if (this.basePointTracker != null)
                {
                    this.basePointTracker.Visible = true;
                }
                base.SelectItem = null;
            }
            this.UpdateOperationMessage();
        }

        /// <summary>
        /// Shows the vector in the panel. For vector type 0 with a viewport, its components become
        /// Point.Valvavan values against the drawing plane's X, Y and normal vectors, each computed
        /// from an unchanged copy; null shows an empty vector.
        /// </summary>
        private void SetVectorToPanel(SelectedVector tempItem)
        {
            if (tempItem != null)
            {
                Point vector = tempItem.Vector;
                if (this.movePanel.VectorType == 0)
                {
                    var viewport = this.viewport;
                    if (viewport != null)
                    {
                        var original = vector;
                        var drawingPlaneVector = viewport.DrawingPlaneVector;
                        vector.X = Point.Valvavan(drawingPlaneVector, original);
                        var drawingPlaneYVector = this.viewport.DrawingPlaneYVector;
                        vector.Y = Point.Valvavan(drawingPlaneYVector, original);
                        var drawingPlaneNormal = this.viewport.DrawingPlaneNormal;
                        vector.Z = Point.Valvavan(drawingPlaneNormal, original);
                    }
                }
                this.movePanel.Vector = vector;
            }
            else
            {
                var vector = Point.Empty;
                this.movePanel.Vector = vector;
            }
            GC.KeepAlive(this);
        }

        /// <summary>
        /// Applies one move to the set. With an outside box only the box and its rubber cube move.
        /// Otherwise wires refresh their points, chambers and duct boxes that stay put get their
        /// ports moved, and entities move per block with offsets from CreateMoveVectorDB
        /// (alignment) or per container through MoveContainer, the rest directly. Wire marks and
        /// measure links are updated last.
        /// </summary>
        private void MoveEntities(DbEntities entities, Point vector, bool overLap, Viewport viewport, Dictionary<uint, DbEntities> facilityMoveDB)
        {
            if (!this.outsideBox.IsEmpty())
            {
                // 外形ボックスのみを移動する
                this.outsideBox.Move(vector);
                this.rubberCube.ShapeOfLower.Normal = this.outsideBox.Normal;
                this.rubberCube.ShapeOfLower.Vector = this.outsideBox.Vector;
                this.rubberCube.ShapeOfLower.Center = this.outsideBox.Center;
                this.rubberCube.ShapeOfLower.Width = this.outsideBox.Width;
                this.rubberCube.ShapeOfLower.Height = this.outsideBox.Height;
                this.rubberCube.Depth = this.outsideBox.Depth;
                this.rubberOutSideItem.Visible = true;
                return;
            }
            // Nothing to move.
            if (entities == null || entities.Count == 0)
            {
                GC.KeepAlive(this);
                return;
            }

            var args = new MoveArg();
            args.MoveVector = vector;

            foreach (var entity in entities.Values)
            {
                // Wires affected by the moving entities get gap-free display points for the
                // viewport and call UpdateDeleteLinkageItem before the move.
                var wire = entity as ElectricWire;
                if (wire != null)
                {
                    if (wire.IsUpdateDisplayPoints(entities))
                    {
                        var points = wire.GetDisplayPointsNoGap(viewport);
                        wire.UpdateDeleteLinkageItem(entities);
                        wire.Points = points;
                    }
                }
            }

            var container = Container.GetContainerEntities(entities);
            // Alignment with machine separate splits each container's moved entities off first;
            // chained item vectors are then freed for the whole set.
            if (this.movePanel.Alignment)
            {
                if (this.facilityModePanel.MachineSeparate)
                {
                    foreach (var id in container.Keys)
                    {
                        var facilityContainer = this.FindEntity(id) as Container;
                        if (facilityContainer != null)
                        {
                            facilityContainer.SeparateContainer(container[id]);
                        }
                    }
                }
                this.SetFreeChainedItemVector(entities);
            }

            // 移動しないチャンバー・ダクトボックスの接続点をルートに合わせる
            if (!this.facilityModePanel.MachineSeparate
                && !this.facilityModePanel.IsCatPaste
                && !this.facilityModePanel.ShapeMode
                && !this.facilityModePanel.AngleEnabled)
            {
                // In plan view, or with no viewport, vertical routes are skipped. For other routes
                // the node at the far end of the branch side and of the parent side is checked; a
                // chamber or duct box there that is not moving gets that port shifted by the
                // vector, facing along the route.
                var isPlanView = viewport == null || viewport.Normal.IsParallel(Point.ZVector);
                foreach (var entity in entities.Values)
                {
                    if (!entity.IsStatusEnable)
                        continue;

                    var route = entity as FacilityEntity;
                    if (route == null || !route.IsRoute() || route.IsNeck())
                        continue;

                    var node = route.GetContainerNode();
                    if (node == null || !node.IsRoute())
                        continue;

                    if (isPlanView && route.Vector.IsParallel(Point.ZVector))
                        continue;

                    if (node.Parent != null)
                    {
                        var nodes = node.GetNodesToMainNodeOfBranchSide();
                        if (nodes.Count >= 2)
                        {
                            var last = nodes[nodes.Count - 1];
                            if (last.ID != 0 && !entities.Contains(last.ID))
                            {
                                var chamber = this.FindEntity(last.ID) as Chamber;
                                if (chamber != null && (chamber.IsDuctBox() || chamber.IsChamber()))
                                {
                                    short portNo = (short)last.GetPortNo(nodes[nodes.Count - 2]);
                                    var connectPoint = chamber.get_ConnectPoint(portNo);
                                    chamber.AdjustConnectPoint(portNo, connectPoint + vector, -route.Vector);
                                }
                            }
                        }
                    }
                    if (node.BranchNodeCount >= 1)
                    {
                        var nodes = node.GetNodesToMainNodeOfParentSide();
                        if (nodes.Count >= 2)
                        {
                            var last = nodes[nodes.Count - 1];
                            if (last.ID != 0 && !entities.Contains(last.ID))
                            {
                                var chamber = this.FindEntity(last.ID) as Chamber;
                                if (chamber != null && (chamber.IsDuctBox() || chamber.IsChamber()))
                                {
                                    short portNo = (short)last.GetPortNo(nodes[nodes.Count - 2]);
                                    var connectPoint = chamber.get_ConnectPoint(portNo);
                                    chamber.AdjustConnectPoint(portNo, connectPoint + vector, route.Vector);
                                }
                            }
                        }
                    }
                }
            }

            var slopeMode = this.GetSlopeModeAndSetPanelEnable(entities);
            args.Entities = entities;
            foreach (var entity in entities.Values)
            {
                // Outside alignment, entities not in a container move directly by the plain
                // vector; containers move below.
                if (entity.IsStatusEnable && !container.ContainsKey(entity.ID) && facilityMoveDB == null)
                {
                    var e = entity as IMove;
                    if (e != null)
                    {
                        e.Move(args);
                    }
                }
            }

            // Alignment: blocks are completed with diffuser and gauge groups, each block whose key
            // has an offset moves its members by it and its container follows through
            // MoveContainer, and entities no block covered move by their own offsets.
            if (facilityMoveDB != null)
            {
                this.SetDiffuserBlockFacilityMoveDB(entities, facilityMoveDB);
                this.SetGaugeBlockFacilityMoveDB(entities, facilityMoveDB);
                var moveVectorDB = this.CreateMoveVectorDB(entities, viewport, this.basePoint, vector);
                var markedEntities = new DbEntities();
                foreach (uint id in facilityMoveDB.Keys)
                {
                    var facility = this.FindEntity(id) as FacilityEntity;
                    if (facility != null && moveVectorDB.ContainsKey(id))
                    {
                        var newBasePoint = moveVectorDB[id];
                        var facilitys = facilityMoveDB[id];
                        foreach (var entity in facilitys.Values)
                        {
                            if (entity.IsStatusEnable)
                            {
                                var e = entity as IMove;
                                if (e != null)
                                {
                                    args.MoveVector = newBasePoint;
                                    e.Move(args);
                                    markedEntities.Add(entity);
                                }
                            }
                        }
                        var facilityContainer = facility.GetContainer();
                        if (facilityContainer != null)
                        {
                            // dif is true when not aligning and cy is not identity, compared
                            // through ToString.
                            var dif = false;
                            if (!movePanel.Alignment)
                            {
                                var cy2 = Matrix.Identity;
                                if (this.cy.ToString() != cy2.ToString())
                                {
                                    dif = true;
                                }
                            }

                            facilityContainer.MoveContainer(facilitys, newBasePoint, viewport,
                                overLap, true, slopeMode, false, this.facilityModePanel.Angle, false, true, dif, true);
                        }
                    }
                }
                foreach (var entity in entities.Values)
                {
                    if (!markedEntities.Contains(entity.ID) && entity.IsStatusEnable && !container.ContainsKey(entity.ID))
                    {
                        var e = entity as IMove;
                        if (e != null)
                        {
                            var newBasePoint = moveVectorDB[entity.ID];
                            args.MoveVector = newBasePoint;
                            e.Move(args);
                            markedEntities.Add(entity);
                        }
                    }
                }
            }
            else
            {
                // Normal move: each container moves its part, and MoveContainer reports in
                // newBasePoint an extra shift that the container's sleeve entities then receive.
                var routeVector = Point.Empty;
                var markedEntities = new DbEntities();
                foreach (var id in container.Keys)
                {
                    var facilityContainer = this.FindEntity(id) as Container;
                    if (facilityContainer != null)
                    {
                        var dif = false;
                        if (!movePanel.Alignment)
                        {
                            var cy2 = Matrix.Identity;
                            if (this.cy.ToString() != cy2.ToString())
                            {
                                dif = true;
                            }
                        }
                        // コンテナに接続したスリーブ機器
                        var items = new DbEntities();
                        var sleeveInfos = this.findSleeveInfos;
                        if (sleeveInfos != null)
                        {
                            foreach (var key in sleeveInfos.Keys)
                            {
                                if (container[id].Contains(key))
                                {
                                    foreach (var value in sleeveInfos[key])
                                    {
                                        if (entities.Contains(value.ID))
                                        {
                                            items.Add(entities[value.ID]);
                                        }
                                    }
                                }
                            }
                        }

                        var newBasePoint = new Point();
                        facilityContainer.MoveContainer(container[id], vector, viewport, overLap, true, slopeMode,
                            false, this.facilityModePanel.Angle, false, true, dif, true, ref newBasePoint);
                        markedEntities.Add(container[id]);
                        markedEntities.Add(items);
                        if (! newBasePoint.IsNear())
                        {
                            args.MoveVector = newBasePoint;

                            foreach (var entity in items.Values)
                            {
                                if (entity.IsStatusEnable)
                                {
                                    var e = entity as IMove;
                                    if (e != null)
                                    {
                                        e.Move(args);
                                    }
                                }
                            }

                            // The shift of the container holding the tracker's route is kept as
                            // routeVector.
                            if (this.IsRouteTrackerEntityBelongToContainer(facilityContainer.ID))
                            {
                                routeVector = newBasePoint;
                            }
                        }
                    }
                }

                // A non-zero routeVector moves every enabled IMove entity not yet marked; route
                // information texts linked to marked entities are marked first, so they are left
                // out.
                if (!routeVector.IsNear())
                {
                    var manualEntity = new DbEntities();
                    foreach (var entity in markedEntities.Values)
                    {
                        var linkedList = entity.GetLinkedList();
                        if (linkedList != null)
                        {
                            foreach (var linkItemID in linkedList)
                            {
                                if (entities.Contains(linkItemID)
                                    && this.IsLinkedRelativePositionEntity(entities[linkItemID]))
                                {
                                    manualEntity.Add(entities[linkItemID]);
                                }
                            }
                        }
                    }
                    markedEntities.Add(manualEntity);
                    args.MoveVector = routeVector;

                    foreach (var entity in entities.Values)
                    {
                        if (!markedEntities.Contains(entity.ID) && entity.IsStatusEnable)
                        {
                            var e = entity as IMove;
                            if (e != null)
                            {
                                e.Move(args);
                            }
                        }
                    }
                }
            }

            // Wires update their hidden-line marks after their neighbours have moved.
            foreach (var entity in entities.Values)
            {
                var facility = entity as ElWire;
                if (facility != null)
                {
                    facility.UpdateHiddenLineMarks();
                }
                var wire = entity as ElectricWire;
                if (wire != null)
                {
                    wire.UpdateHiddenLineMarks();
                }
            }

            // 移動しない要素とのリンクを削除する
            foreach (var entity in entities.Values)
            {
                // A measure drops a drag-point link whose target is not in the moved set and then
                // updates its width and height information.
                var measure = entity as Measure;
                if (measure != null)
                {
                    var linkageItem = measure.GetLinkageItem("DragPoint0");
                    if (linkageItem != null && !entities.Contains(linkageItem.ID))
                    {
                        measure.DeleteLinkageItem("DragPoint0");
                        measure.UpdateWHInformation();
                    }
                    linkageItem = measure.GetLinkageItem("DragPoint1");
                    if (linkageItem != null && !entities.Contains(linkageItem.ID))
                    {
                        measure.DeleteLinkageItem("DragPoint1");
                        measure.UpdateWHInformation();
                    }
                }
            }

            GC.KeepAlive(this);
        }

        /// <summary>
        /// Preview with the panel vector, restoring the old preview first and keeping the cache
        /// unless it is stale.
        /// </summary>
        private void MoveByPanel()
        {
            this.MoveByPanel(false, true);
        }

        /// <summary>
        /// flush forces a cache rebuild and afterwards connects or adjusts electric wires; restore
        /// undoes the last preview first.
        /// </summary>
        private void MoveByPanel(bool flush, bool restore)
        {
            if (restore)
            {
                this.RestoreUpdateEntities();
            }
            this.selectVector.SelectByEnter = false;
            this.rubberOutSideItem.Visible = false;

            var vector = Point.Empty;
            // Only input mode takes the panel vector; otherwise the set is re-previewed with an
            // empty vector, which still applies RotateMatrixEntities.
            if (this.movePanel.InputMode)
            {
                vector = this.movePanel.Vector;
                // Vector type 0 holds drawing plane components: Z is dropped and X and Y scale the
                // plane's axis vectors. Example: (100,50,30) becomes 100 times DrawingPlaneVector
                // plus 50 times DrawingPlaneYVector; without a viewport it stays (100,50,0).
                if (this.movePanel.VectorType == 0)
                {
                    vector.Z = 0;
                    if (this.viewport != null)
                    {
                        var yVector = this.viewport.DrawingPlaneYVector * vector.Y;
                        vector = this.viewport.DrawingPlaneVector * vector.X + yVector;
                    }
                }
            }

            DbEntities items = new DbEntities();
            if (this.IsAlignmentMode)
            {
                items.Add(this.selectEntitiesAlignmentMode);
            }
            else
            {
                items.Add(this.selectEntities);
            }

            Dictionary<uint, DbEntities> movefacilityBlockEntitiesDB = null;
            if (this.IsAlignmentMode)
            {
                movefacilityBlockEntitiesDB = new Dictionary<uint, DbEntities>();
            }

            // A local copy keeps the caller's flush request separate from the rebuilt flag that
            // the expansion returns.
            bool flush2 = flush;
            items = this.GetExpandedSelectEntities(ref flush2, items, this.viewport, vector, movefacilityBlockEntitiesDB);

            if (flush2)
            {
                this.SetDummySelectEntity(items);
            }

            // An outside box is used only for previews that neither flush nor align.
            if (!flush && !this.IsAlignmentMode)
            {
                this.SetOutsideBox(items);
            }
            else
            {
                this.SetOutsideBox(null);
            }
            if (this.movePanel.Alignment == false)      //揃える時に部材角度を調整しない
            {
                this.RotateMatrixEntities(items, this.basePoint, viewport);
            }
            this.MoveEntities(items, vector, false, this.viewport, movefacilityBlockEntitiesDB);
            this.PopInFixtureAndBeamPenetrationArea(items, this.viewport, null);

            // Flush runs also connect wires and facilities when connecting is enabled, or adjust
            // wire points otherwise.
            if (flush)
            {
                if (this.connectPanel != null
                 && this.connectPanel.IsConnect
                 && this.connectPanel.EnabledConnect)
                {
                    this.ConnectElectricWireToFacilityEntity(items, viewport);
                    this.ConnectFacilityEntityToElectricWire(items, viewport, null);
                }
                else
                {
                    this.AdjustmentPointByElectricWire(items);
                }
            }

            this.SetRedrawRubber();

        }

        /// <summary>
        /// Undoes a cut-paste when something was flushed: the preview is cancelled and the copy
        /// step undone, the moved sets are rebuilt from the original selection, the current Revise
        /// and pitch are saved as cut-paste settings, and the values kept by CatEntities return to
        /// the panel.
        /// </summary>
        private void CatCancelEntities()
        {
            if (this.FlushCount > 0)
            {
                this.CancelUpdateEntities();
                this.Undo();

                // 元の要素に戻す
                var deleteEntities = this.GetEntities(this.selectEntity);
                this.selectEntities = deleteEntities;
                this.selectEntitiesAlignmentMode = this.GetEntitiesAlignmentMode(deleteEntities);
                this.ExpandEntity();
                Application.Parameters.set_Boolean("Cmd.Common.Move.PanelRevise", this.selectVector.Panel.Revise);
                Application.Parameters.set_String("Cmd.Common.Move.PanelAnglePitch", this.selectVector.Panel.AnglePitch);
                this.basePointTracker.Visible = false;
                if (this.baseAngleMode)
                {
                    this.selectVector.SetBasePoint(this.DrawingMode, this.basePoint, this.baseVector);
                }

                this.selectVector.Panel.AnglePitch = this.keepAnglePitch;
                this.selectVector.Panel.Revise = this.keepRevise;
            }
        }

        /// <summary>
        /// Performs a cut-paste: copies the expanded set at basePoint, makes the copies the moved
        /// selection, deletes the originals and flushes. It runs only without alignment, only when
        /// nothing was flushed yet, and only in the vector or numeric step; the vector comes from
        /// the last pick, else from the panel.
        /// </summary>
        private void CatEntities()
        {
            if (movePanel.Alignment) return; // 揃える時は連結を行わない
            if (this.FlushCount > 0) return;

            if (base.SelectItem == this.selectVector
             || base.SelectItem == null)
            {
                Point vectorNew = Point.Empty;
                var layout = this.CurrentLayout;
                var viewport = this.CurrentViewport;
                var item = this.lastTempItem;
                if (item != null)
                {
                    vectorNew = item.Vector;
                    viewport = item.Viewport;
                }
                else
                {
                    vectorNew = this.movePanel.Vector;
                }

                this.CancelUpdateEntities();
                this.selectVector.SelectByEnter = false;
                this.rubberOutSideItem.Visible = false;

                DbEntities entities = new DbEntities();
                entities.Add(this.selectEntities);
                // The cache is rebuilt without blocks so the copy covers the full expansion.
                var flush2 = true;

                entities = this.GetExpandedSelectEntities(ref flush2, entities, viewport, vectorNew, null);

                // Nothing is copied unless IsCatPasteContainerRoute accepts the set.
                if (this.IsCatPasteContainerRoute(entities))
                {
                    this.SetOutsideBox(null);

                    this.DoCopy(entities, this.basePoint, layout, viewport);

                    // コピーされた要素を移動先に配置する為
                    this.selectEntities = this.newEntities;

                    // 移動前の要素を削除する
                    this.CatDeleteEntities(entities);
                    this.FlushUpdateEntities();

                    // The cache is dropped because it still holds the deleted originals.
                    this.cacheExpandEntities = null;
                    SetDummySelectEntity(this.selectEntities);

                    this.basePointTracker.Visible = false;

                    // カット状態に変更
                    this.keepAnglePitch = this.selectVector.Panel.AnglePitch;
                    this.keepRevise = this.selectVector.Panel.Revise;

                    if (baseAngleMode)
                    {
                        this.selectVector.SetBasePoint(this.DrawingMode, this.basePoint);
                    }

                    // 座標を初期化する
                    string resultValue;
                    // The panel switches to the saved cut-paste settings, or Revise off and pitch
                    // "90" when none were saved.
                    var revise = Application.Parameters.GetBoolean("Cmd.Common.Move.PanelRevise", false);
                    this.selectVector.Panel.Revise = revise;

                    var newPitch = "90";
                    resultValue = Application.Parameters.GetString("Cmd.Common.Move.PanelAnglePitch", newPitch);
                    this.selectVector.Panel.AnglePitch = resultValue;
                }
            }
        }

        private void CatDeleteEntities(DbEntities entities)
        {
            // Each container chooses which of its entities to delete through
            // GetCatDeleteEntitiesAndSpotToNode; entities of unfound containers and outside any
            // container are deleted as they are.
            var entities2 = new DbEntities();

            // コンテナごとに削除する要素を探す
            DbEntities noContainer = new DbEntities();

            var dictionary = Container.GetContainerEntities(entities, ref noContainer);
            foreach (var iD in dictionary.Keys)
            {
                var container = this.FindEntity(iD) as Container;
                if (container != null)
                {
                    entities2.Add(container.GetCatDeleteEntitiesAndSpotToNode(dictionary[iD]));
                }
                else
                {
                    entities2.Add(dictionary[iD]);
                }
            }
            entities2.Add(noContainer);
            this.DeleteEntities(entities2);
        }

        private void TrackerClickedEvent(Tracker tracker, TrackerEventArgs e)
        {
            // Switches to picking a new base point: the point list is cleared, the tracker hidden,
            // the panel vector emptied and the preview cancelled.
            this.selectPoint.Clear();
            base.SelectItem = this.selectPoint;
            if (this.basePointTracker != null)
            {
                this.basePointTracker.Visible = false;
            }

            this.SetVectorToPanel(null);
            this.CancelUpdateEntities();
            this.selectVector.SelectByEnter = false;
            this.rubberOutSideItem.Visible = false;

            this.UpdateOperationMessage();
        }
        private void TrackerClickedEventForDivideToMove(Tracker tracker, TrackerEventArgs e)
        {
            // The tracker's Name holds the entity ID. That entity becomes the only selection in
            // the tracker's layout and viewport; the clicked tracker hides and the others show;
            // search point and base point move to it; then OnEnter runs at once to expand and
            // start the vector pick.
            this.selectEntity.Clear();
            DbEntities dest = new DbEntities();
            var ent = this.FindEntity(StringConvert.ToUInt32(tracker.Name));
            dest.Add(ent);
            var layoutID = tracker.LayoutID;
            var layout = this.Layouts[layoutID];
            var viewport1 = tracker.Viewport;
            if (dest.Count > 0 && layout != null && viewport1 != null)
            {
                this.selectEntity.Add(dest,layout,viewport1);
                var entities1 = this.GetEntities(this.selectEntity);
                this.selectEntities = entities1;
                this.selectEntitiesAlignmentMode = this.GetEntitiesAlignmentMode(entities1);
                this.SetDummySelectEntity(dest);
            }
            for (int i = 0; i < trackerList.Count; i++)
            {
                if (this.trackerList[i].Name == tracker.Name)
                {
                    this.trackerList[i].Visible = false;
                    this.mouseSearchPoint = tracker.Point;
                    continue;
                }
                this.trackerList[i].Visible = true;
            }

            if(basePointTracker != null)
            {
                var bp = ent.GetBasePoint();
                basePointTracker.Point = bp;
                this.basePoint = this.basePointTracker.Point;
            }
            base.SelectItem = this.selectEntity;
            this.UpdateOperationMessage();
            firstSearchSet = true;
            string key = "Cmd.Common.Move.TextSearch";
            this.textSearch = Application.Settings.GetBoolean(key, false);

            OnEnter();
            base.Invalidate();
        }

        private bool IsRouteTrackerEntityBelongToContainer(uint containerID)
        {
            // True when the tracker's entity is a route in the given container; a single line is
            // first mapped to its double route.
            var selectTrackerEntity = this.selectEntity.TrackerParam.Entity as FacilityEntity;
            if (selectTrackerEntity == null)
            {
                GC.KeepAlive(this);
                return false;
            }

            if (! selectTrackerEntity.IsRoute())
            {
                GC.KeepAlive(this);
                return false;
            }

            var sline = selectTrackerEntity as SingleLine;
            if (sline != null)
            {
                selectTrackerEntity = sline.GetDoubleRoute() as FacilityEntity;
                if (selectTrackerEntity == null)
                {
                    GC.KeepAlive(this);
                    return false;
                }
            }

            var result = selectTrackerEntity.ContainerID == containerID;

            GC.KeepAlive(this);
            return result;
        }

        // ルート情報テキストは相対位置で移動する
        private bool IsLinkedRelativePositionEntity(DbEntity entity)
        {
            // Exact type match, so subclasses of RouteInfomationText do not count.
            if (typeof(RouteInfomationText) == entity.GetType())
            {
                GC.KeepAlive(this);
                return true;
            }
            return false;
        }

        private void UpdateOperationMessage()
        {
            // The prompt follows the active step; during the vector pick, TwoPointMode and
            // IsAlignmentMode choose one of four texts.
            if (base.SelectItem == this.selectEntity)
            {
                this.OperationMessage = "移動する要素を選択します";
            }
            else if (base.SelectItem == this.selectVector)
            {
                if (this.selectVector.TwoPointMode)
                {
                    if (this.IsAlignmentMode)
                    {
                        this.OperationMessage = "揃えの基準位置と移動先を指定します。";
                    }
                    else
                    {
                        this.OperationMessage = "移動元となる基準点と移動先を指定します。数値で指定する場合はリボンの[移動量 Ｘ､Ｙ､Ｚ]または[距離 横､縦]を入力します";
                    }
                }
                else
                {
                    if (this.IsAlignmentMode)
                    {
                        this.OperationMessage = "揃える位置を指定します。";
                    }
                    else
                    {
                        this.OperationMessage = "移動先を指定します。数値で指定する場合はリボンの[移動量 Ｘ､Ｙ､Ｚ]または[距離 横､縦]を入力します";
                    }
                }
            }
            else if (base.SelectItem == this.selectPoint)
            {
                this.OperationMessage = "移動元となる基準点を指定します";
            }
            else if (base.SelectItem == null)
            {
                this.OperationMessage = "リボンの[移動量 Ｘ､Ｙ､Ｚ]または[距離 横､縦]を入力し確定(Enter)します";
            }
        }

        private void ChangeBasePoint(object sender, EventArgs e)
        {
            // Menu button: during the vector pick it starts a base-point pick; during a point pick
            // it returns to the vector pick with a new preview.
            if (base.SelectItem == this.selectVector)
            {
                this.TrackerClickedEvent(null, null);
            }
            else if (base.SelectItem == this.selectPoint)
            {
                this.SetSelectVector();
                this.MoveByPanel();
            }
        }

        private void InputModeChanged(object sender, EventArgs e)
        {
            // Ignored at the selection step. Before any preview in the vector pick, the first
            // picked point becomes basePoint so input mode starts from it.
            if (base.SelectItem == this.selectEntity)
            {
                return;
            }
            if (this.lastTempItem == null)
            {
                if (base.SelectItem == this.selectVector)
                {
                    var point = this.selectVector.FirstSelectedPoint;
                    if (point != null)
                    {
                        this.basePoint = point.Point;
                    }
                    if (this.basePointTracker != null)
                    {
                        this.basePointTracker.Point = basePoint;
                        this.basePointTracker.Visible = true;
                    }
                }
            }
            this.SetSelectVector();
            this.MoveByPanel();
        }

        private void VectorTypeChanged(object sender, EventArgs e)
        {
            // The vector type changes how MoveByPanel reads the panel vector, so the preview is
            // redone.
            this.MoveByPanel();
        }

        private void VectorChanged(object sender, EventArgs e)
        {
            // Same base-point handoff as InputModeChanged, then a new preview.
            if (this.lastTempItem == null)
            {
                if (base.SelectItem == this.selectVector)
                {
                    var point = this.selectVector.FirstSelectedPoint;
                    if (point != null)
                    {
                        this.basePoint = point.Point;
                    }
                    if (this.basePointTracker != null)
                    {
                        this.basePointTracker.Point = basePoint;
                        this.basePointTracker.Visible = true;
                    }
                }
            }

            this.MoveByPanel();
        }

        private void AlignmentChanged(object sender, EventArgs e)
        {
            // Alignment disables the axis control, cut-paste and connecting, in the ribbon and in
            // any menu copies.
            if (this.contextControl != null)
            {
                if (this.movePanel.Alignment == true)
                {
                    this.contextControl.Enabled = false;
                }
                else
                {
                    this.contextControl.Enabled = true;
                }
            }
            this.UpdateOperationMessage();
            this.CancelUpdateEntities();

            if (this.facilityModePanel != null)
            {
                this.facilityModePanel.EnabledCatPaste = !this.movePanel.Alignment;

                if (this.contextFacilityModePanel != null)
                {
                    this.contextFacilityModePanel.EnabledCatPaste = this.facilityModePanel.EnabledCatPaste;
                }
            }
            if (this.connectPanel != null)
            {
                this.connectPanel.EnabledConnect = !this.movePanel.Alignment;

                if (this.contextConnectPanel != null)
                {
                    this.contextConnectPanel.EnabledConnect = this.connectPanel.EnabledConnect;
                }
            }
            // Turning alignment on during cut-paste clears cut-paste, through the menu panel when
            // it exists; otherwise the preview is refreshed through FacilityModePanel_Changed.
            if (this.movePanel.Alignment && this.facilityModePanel.IsCatPaste)
            {
                if (this.contextFacilityModePanel != null)
                {
                    this.contextFacilityModePanel.IsCatPaste = false;
                }
                else
                {
                    this.facilityModePanel.IsCatPaste = false;
                }
            }
            else
            {
                this.FacilityModePanel_Changed(sender, e);
            }
        }

        private void FacilityModePanel_Changed(object sender, EventArgs e)
        {
            // In cut-paste the paste is undone and redone so the copies match the new panel state;
            // then the preview repeats from the last pick or from the panel vector.
            if (base.SelectItem == this.selectVector)
            {
                if (this.facilityModePanel.IsCatPaste)
                {
                    this.CatCancelEntities();
                    this.CatEntities();
                }
                var item = this.lastTempItem;
                if (item != null)
                {
                    this.OnMoveVector(item);
                }
                else
                {
                    this.MoveByPanel();
                }
            }
            else if (base.SelectItem == null)
            {
                if (this.facilityModePanel.IsCatPaste)
                {
                    this.CatCancelEntities();
                    this.CatEntities();
                }
                this.MoveByPanel();
            }
        }

        private void FacilityModePanel_CatPasteChanged(object sender, EventArgs e)
        {
            // Entering cut-paste remembers the connect box and turns it on; leaving restores it
            // and undoes the paste. Either way the preview is rebuilt.
            if (this.facilityModePanel.IsCatPaste)
            {
                if (this.connectPanel != null)
                {
                    this.keepCatPasteIsConnect = this.connectPanel.IsConnect;
                    if (this.contextConnectPanel != null)
                    {
                        this.contextConnectPanel.IsConnect = true;
                    }
                    else
                    {
                        this.connectPanel.IsConnect = true;
                    }
                }
                this.CatEntities();
            }
            else
            {
                if (this.connectPanel != null)
                {
                    if (this.contextConnectPanel != null)
                        this.contextConnectPanel.IsConnect = this.keepCatPasteIsConnect;
                    else
                        this.connectPanel.IsConnect = this.keepCatPasteIsConnect;
                }
                this.CatCancelEntities();
            }
            if (base.SelectItem == this.selectVector)
            {
                var item = this.lastTempItem;
                if (item != null)
                {
                    this.OnMoveVector(item);
                }
                else
                {
                    this.MoveByPanel();
                }
            }
            else if (base.SelectItem == null)
            {
                this.MoveByPanel();
            }

        }
        private void FacilityModePanel_RouteDivide(object sender, EventArgs e)
        {
            // Same handoff to the divide command as OnStart performs for divideToMove.
            this.ReSelectOnEnd = true;
            var commandLine = CreateCommandKeyForDivideToMove();
            this.CommandEnd();
            Application.MainForm.OnCommand(commandLine);
            GC.KeepAlive(this);
        }
        private void ContextControlClick(object sender, EventArgs e)
        {
            // Junction expansion depends on whether cy is identity, so a switch between identity
            // and non-identity forces a cache rebuild.
            if (this.addPanelFlag)
            {
                if ((this.cy.ToString() == Matrix.Identity.ToString()) != (this.contextControl.PlaneMatrix.ToString() == Matrix.Identity.ToString()))
                {
                    this.expandCheck = ! this.facilityModePanel.ExpandEntity;
                }
            }
            // cy and textLock take the control's values; the preview is then redone from the
            // panel, the last pick or the first picked point.
            this.cy = this.contextControl.PlaneMatrix;
            this.textLock = this.contextControl.TextLock;
            if (this.movePanel.InputMode)
            {
                this.MoveByPanel();
            }
            else
            {
                var item = this.lastTempItem;
                if (item == null)
                {
                    if (base.SelectItem == this.selectVector)
                    {
                        var point = this.selectVector.FirstSelectedPoint;
                        if (point != null)
                        {
                            this.basePoint = point.Point;
                        }
                        this.selectVector.SetBasePoint(this.DrawingMode, this.basePoint);
                        if (this.basePointTracker != null)
                        {
                            this.basePointTracker.Point = basePoint;
                            this.basePointTracker.Visible = true;
                        }
                    }
                    this.MoveByPanel();
                }
                else
                {
                    this.OnMoveVector(item);
                }
            }

            // The control is reset to the last pick's viewport, the command's viewport or the X
            // and Z axes, showing the new cy.
            var lastItem = this.lastTempItem;
            if (lastItem != null && lastItem.Viewport != null && base.SelectItem == this.selectVector)
            {
                this.contextControl.SetMatrix(this.lastTempItem.Viewport.Vector, this.lastTempItem.Viewport.Normal, this.cy);
            }
            else if (this.viewport != null)
            {
                this.contextControl.SetMatrix(this.viewport.Vector, this.viewport.Normal, this.cy);
            }
            else
            {
                this.contextControl.SetMatrix(Point.XVector, Point.ZVector, this.cy);
            }
            GC.KeepAlive(this);
        }

        private void ContextCheckBoxChecked(object sender, EventArgs e)
        {
            // A text lock change redoes the preview: from the panel in input mode, from the last
            // pick, or from the first picked point when nothing has moved yet.
            this.textLock = this.contextControl.TextLock;
            if (this.movePanel.InputMode)
            {
                this.MoveByPanel();
            }
            else
            {
                var item = this.lastTempItem;
                if (item == null)
                {
                    if (base.SelectItem == this.selectVector)
                    {
                        var point = this.selectVector.FirstSelectedPoint;
                        if (point != null)
                        {
                            this.basePoint = point.Point;
                        }
                        this.selectVector.SetBasePoint(this.DrawingMode, this.basePoint);
                        if (this.basePointTracker != null)
                        {
                            this.basePointTracker.Point = basePoint;
                            this.basePointTracker.Visible = true;
                        }
                    }
                    this.MoveByPanel();
                }
                else
                {
                    this.OnMoveVector(item);
                }
            }
        }

        private void ContextRotateByLineClick(object sender, EventArgs e)
        {
            // Starts picking a line; OnSpuitedLine receives it.
            this.StartSpuitLine("Command.Move.SpuitLine");
        }

        private bool IsSpFlexRouteExpand(DbEntities entities, ContainerNode flexRoute)
        {
            // True when the route's main node is a spot in the set and that entity is a sprinkler.
            if (flexRoute != null && flexRoute.GetMainNode().Movement.IsSpot() && entities.Contains(flexRoute.GetMainNode().ID))
            {
                var onMainFacility = this.FindEntity(flexRoute.GetMainNode().ID) as FacilityEntity;
                if (onMainFacility != null && onMainFacility.IsPipe_Sprinkler())
                {
                    GC.KeepAlive(this);
                    return true;
                }
            }
            return false;
        }

        private DbEntities GetSpFlexRoute(DbEntities entities)
        {
            // Keeps every entity and adds, for each sprinkler, its first route neighbour when that
            // is a sprinkler flex route not already in the set.
            var dest = new DbEntities();
            foreach (DbEntity entity in entities)
            {
                dest.Add(entity);
                var fe = entity as FacilityEntity;
                if (fe != null && fe.IsPipe_Sprinkler())
                {
                    // スプリンクラに接続した巻き出し配管も移動する
                    var conNode = fe.GetContainerNode();
                    if (conNode != null && conNode.NodeCount != 0)
                    {
                        var conNode2 = conNode.GetRouteNode(0);
                        if (conNode2 != null && !entities.Contains(conNode2.ID))
                        {
                            var conFa = this.FindEntity(conNode2.ID) as FacilityEntity;
                            if (conFa != null && conFa.PartsID.IsSprinklerFlex())
                            {
                                dest.Add(conFa);
                            }
                        }
                    }
                }
            }
            GC.KeepAlive(this);
            return dest;
        }

        private bool GetSlopeModeAndSetPanelEnable(DbEntities entities)
        {
            // Returns false if an enabled entity is a route, true otherwise. Rooting mode is
            // enabled when a sprinkler's flex route stays outside the set, and otherwise only when
            // a route is present. Example: a sprinkler with its flex route outside and no routes
            // returns true with rooting enabled; fixtures only return true with it disabled.
            var enabledSlope = true;
            var enabledAngleRevise = false;
            FacilityEntity ent;
            foreach (DbEntity entity in entities.Values)
            {
                if (entity.IsStatusEnable == false)
                    continue;

                ent = entity as FacilityEntity;
                if (ent == null)
                {
                    continue;
                }

                if (ent.IsRoute())
                {
                    enabledSlope = false;
                    break;
                }
                if (ent.IsPipe_Sprinkler())
                {
                    var cont = ent.GetContainerNode();
                    if (cont != null && cont.NodeCount != 0)
                    {
                        var cont2 = cont.GetRouteNode(0);
                        if (cont2 != null && !entities.Contains(cont2.ID))
                        {
                            var onMainFacility = this.FindEntity(cont2.ID) as FacilityEntity;
                            if (onMainFacility != null)
                            {
                                if (onMainFacility.PartsID.IsSprinklerFlex())
                                {
                                    enabledAngleRevise = true;
                                }
                            }
                        }
                    }
                }
            }
            {
                var value = true;
                if (enabledAngleRevise == false)
                {
                    value = !enabledSlope;
                }
                this.facilityModePanel.EnabledRootingMode = value;

                var item = this.contextFacilityModePanel;
                if (item != null)
                {
                    item.EnabledRootingMode = value;
                }
            }
            GC.KeepAlive(this);
            return enabledSlope;
        }

        private UInt32Collection GetCGMoveEntityIDs()
        {
            // IDs sent to the main form: the shading entity plus its straight runs and junction
            // neighbours, found with an empty vector and no blocks.
            DbEntities ents = new DbEntities();
            DbEntity entity = this.FindEntity(this.shadingMoveEntityID);
            if (entity != null)
            {
                ents.Add(entity);
            }
            var point = Point.Empty;
            this.BeginBufferingOfContainer();
            ents = this.GetRouteStraight(ents, point, null);
            ents = this.GetEntitiesByJunction(ents, point, null);
            this.EndBufferingOfContainer();
            var ids = new UInt32Collection();
            foreach (var entity2 in ents.Values)
            {
                ids.Add(entity2.ID);
            }
            GC.KeepAlive(this);
            return ids;
        }

        private bool IsContextAxis()
        {
            // The axis control gets false when any selected entity is an electric wire.
            if (this.selectEntity != null)
            {
                var entities = this.selectEntity.GetEntities();
                if (entities != null)
                {
                    foreach (var entity in entities.Values)
                    {
                        if (entity is ElectricWire)
                        {
                            GC.KeepAlive(this);
                            return false;
                        }
                    }
                }
            }
            return true;
        }

        private bool IsSelectedDesignSymbol(DbEntities ents)
        {
            // True only for a design symbol that is not an inpre machine.
            if (ents != null)
            {
                foreach (DbEntity entity in ents.Values)
                {
                    var f = entity as FacilityEntity;
                    if (f != null)
                    {
                        if (f.IsDesignSymbol() && !f.IsInpreMachine())
                        {
                            GC.KeepAlive(this);
                            return true;
                        }
                    }
                }
            }
            return false;
        }

        private void SetDummySelectEntity(DbEntities ents)
        {
            // Replaces the dummy selection with the set and the single lines drawn for it.
            this.ClearDummySelectEntity();
            this.AddDummySelectEntity(ents);
            this.AddDummySelectEntity(this.GetSingleEntities(ents));
        }

        private DbEntities ExpandEntity(Viewport viewport, Point vector, bool setOutsideBox)
        {
            // Containers are buffered around the whole call, hence buffering false below;
            // setOutsideBox first records the original outside box of selectEntities.
            this.BeginBufferingOfContainer();
            if (setOutsideBox)
            {
                this.SetOriginalOutsideBox(this.selectEntities, false);
            }
            var items = new DbEntities();

            if (this.IsAlignmentMode)
            {
                items.Add(this.selectEntitiesAlignmentMode);
            }
            else
            {
                items.Add(this.selectEntities);
            }

            Dictionary<uint, DbEntities> movefacilityBlockEntitiesDB = null;
            if (this.IsAlignmentMode)
            {
                movefacilityBlockEntitiesDB = new Dictionary<uint, DbEntities>();
            }

            // Always rebuilds the cache.
            bool flush = true;

            var items2 = this.GetExpandedSelectEntities(ref flush, items, viewport, vector, movefacilityBlockEntitiesDB, false);
            this.EndBufferingOfContainer();

            this.SetDummySelectEntity(items2);
            return items2;
        }

        private DbEntities ExpandEntity()
        {
            // Expansion for the selection step: current viewport, no vector, outside box recorded.
            var vector = Point.Empty;
            var entities = ExpandEntity(this.CurrentViewport, vector, true);

            GC.KeepAlive(this);
            return entities;
        }

        // ルート分割コマンドの呼び出しパラメータを作成する
        private string CreateCommandKeyForDivideToMove()
        {
            // Builds "Cmd.Facility.Divide.Plurality|ReCommand|<ID>|<layout>|<viewport>|<search
            // point>|<count>|<IDs>|<expand>", with layout and viewport from the last item that has
            // both. Example: items 11 and 12 with expansion on end in "|2|11|12|True". Returns an
            // empty string when no item has both.
            var commandName = "Cmd.Facility.Divide.Plurality";
            commandName += "|" + "ReCommand";
            commandName += "|" + this.ID;
            List<Tuple<Layout,Viewport,uint>> entityLayoutsViewportsId = new List<Tuple<Layout, Viewport, uint>>();
            for (int count = 0; count < selectEntity.Items.Count; count++)
            {
                var layout = selectEntity.Items[count].Layout;
                var viewport = selectEntity.Items[count].Viewport;
                var a = selectEntity.Items[count].Entity;
                if (a == null)
                {
                    continue;
                }
                if (layout != null && viewport != null)
                {
                    Tuple<Layout, Viewport, uint> tuple = new Tuple<Layout, Viewport, uint>(layout ,viewport, a.ID);
                    entityLayoutsViewportsId.Add(tuple);
                }
            }
            if (entityLayoutsViewportsId.Count == 0)
            {
                GC.KeepAlive(this);
                return "";
            }
            var laoutID = entityLayoutsViewportsId[entityLayoutsViewportsId.Count - 1].Item1.ID;
            commandName += "|" + laoutID;
            var viewportID = entityLayoutsViewportsId[entityLayoutsViewportsId.Count - 1].Item2.ID;
            commandName += "|" + viewportID;
            commandName += "|" + this.mouseSearchPoint.ToString();
            commandName += "|" + entityLayoutsViewportsId.Count.ToString();
            for (int count = 0; count < entityLayoutsViewportsId.Count; count++)
            {
                commandName += "|" + entityLayoutsViewportsId[count].Item3;
            }
            commandName += "|" + this.facilityModePanel.ExpandEntity;
            // Entities the expansion added are appended to selectEntity in the first item's layout
            // and viewport that has both, skipping IDs already selected or already added.
            if (cacheExpandEntities != null && cacheExpandEntities.Count > 0)
            {
                // 展開した要素を選択に追加する図面を検索する
                Layout layout = null;
                Viewport viewport = null;
                int j = 0;
                if (0 < this.selectEntity.Items.Count)
                {
                    do
                    {
                        layout = this.selectEntity.Items[j].Layout;
                        viewport = this.selectEntity.Items[j].Viewport;
                        if (layout != null && viewport != null)
                            break;
                        j++;
                    } while (j < this.selectEntity.Items.Count);
                }
                if (layout != null && viewport != null)
                {
                    DbEntities addEnts = new DbEntities();
                    var ents = this.GetEntities(this.selectEntity);
                    foreach (DbEntity entity in cacheExpandEntities)
                    {
                        if (!ents.Contains(entity.ID) && !addEnts.Contains(entity.ID))
                        {
                            addEnts.Add(entity);
                        }
                    }

                    this.selectEntity.Add(addEnts, layout, viewport);
                }
            }
            GC.KeepAlive(this);
            return commandName;
        }

        // ルート分割後、移動コマンドの引数から移動要素選択用のトラッカーを作成する
        private int CreateDivideToMoveTracker(string[] args)
        {
            // Reads a ReCommand argument list: args[2] layout, [3] viewport, [4] search point, [5]
            // entity count, then that many IDs from [6]. Returns the index just after them, where
            // the expand flag sits.
            Tracker tracker;
            var layoutId = StringConvert.ToUInt32(args[2]);
            var viewportId = StringConvert.ToUInt32(args[3]);
            var baseViewport = this.Viewports[viewportId];
            if (baseViewport != null)
            {
                string[] baseArgs = null;
                // The first pipe, duct or rack supplies a tracker command whose pieces [2] and [3]
                // set the base angle and pitch.
                foreach (DbEntity item in this.selectEntities)
                {
                    if (item is Pipe)
                    {
                        var  cmd = ((Pipe)item).GetMoveTrackerCommand(baseViewport);
                        baseArgs = cmd.Split(new char[] { '|' });
                        break;
                    }
                    if (item is Duct)
                    {
                        var cmd = ((Duct)item).GetMoveTrackerCommand(baseViewport);
                        baseArgs = cmd.Split(new char[] { '|' });
                        break;
                    }
                    if (item is ElRack)
                    {
                        var cmd = ((ElRack)item).GetMoveTrackerCommand(baseViewport);
                        baseArgs = cmd.Split(new char[] { '|' });
                        break;
                    }
                }
                if (baseArgs != null && baseArgs.Length > 3)
                {
                    this.baseAngleMode = true;
                    
                    var angle = StringConvert.ToDouble(baseArgs[2]);
                    //単位ベクトルを回転
                    this.baseVector.RotateZ(angle);

                    this.baseAnglePitch = baseArgs[3];
                }
            }
            
            var mouseSearchPoint = Point.Parse(args[4]);
            this.mouseSearchPoint = mouseSearchPoint;

            var entityNumber = StringConvert.ToInt32(args[5]);
            var allEntityIdsFirstSelect = new UInt32Collection();
            for (int count = 6; count < entityNumber + 6; count++)
            {
                if (args.Length > count)
                {
                    allEntityIdsFirstSelect.Add((uint)StringConvert.ToInt32(args[count]));
                }
            }
            this.trackerList = new List<Tracker>();
            // One tracker per found facility; a tracker at the base point of the first selected
            // item is hidden. Any tracker turns on basePointMode.
            foreach (var id in allEntityIdsFirstSelect)
            {
                var ent1 = this.FindEntity(id) as FacilityEntity;
                if (ent1 != null)
                {
                    tracker = new Tracker();
                    tracker.ClientColorNo = SystemColorNo.MoveBaseEntity;
                    tracker.CursorName = "MoveForBaseEntity";
                    tracker.Name = ent1.ID.ToString();
                    tracker.ToolTipText = "移動する要素を変更します。";
                    tracker.Clicked += this.TrackerClickedEventForDivideToMove;
                    tracker.LayoutID = layoutId;
                    if (viewportId != 0)
                    {
                        var viewport = this.Viewports[viewportId];
                        if (viewport != null)
                        {
                            tracker.Viewport = viewport;
                        }
                    }
                    var bp = ent1.BasePoint;
                    tracker.Point = bp;
                    var defaultBp = this.selectEntity.Items[0].Entity.GetBasePoint();
                    if (tracker.Point.IsNear(defaultBp))
                    {
                        tracker.Visible = false;
                    }
                    else
                    {
                        tracker.Visible = true;
                    }
                    this.AddTracker(tracker);
                    this.trackerList.Add(tracker);

                    this.basePointMode = true;
                }
            }

            var layout = this.Layouts[layoutId];
            // If the first selected item is a straight route (Movement exactly MvRoute), the
            // selection is reduced to it.
            if (this.selectEntity.Items[0].Entity != null && layout != null && baseViewport != null)
            {
                var ent = this.selectEntity.Items[0].Entity as FacilityEntity;
                if (ent != null)
                {
                    var node = ent.GetContainerNode();
                    if (node != null)
                    {
                        if (node.Movement.GetType() == typeof(MvRoute))
                        {
                            var entities = new DbEntities();
                            entities.Add(ent);
                            this.selectEntity.Clear();
                            this.selectEntity.Add(entities, layout, baseViewport);
                            this.basePointMode = true;
                            SetDummySelectEntity(entities);
                        }
                    }
                }
            }
            return entityNumber + 6;
        }

        /// <summary>
        /// Picks the point nearest the tracker's select point: routes by projecting it onto their
        /// lines (single lines through their underlying routes, whose segments must contain the
        /// projection), other entities by base point. Without tracker data the last item's base
        /// point is used. The result is also stored in mouseSearchPoint.
        /// </summary>
        private Point GetMouseSearchPoint(List<SelectedEntity> selEntityList)
        {
            var routeEntities = new List<FacilityEntity>();
            var otherEntities = new List<DbEntity>();
            var routeViewports = new List<Viewport>();
            for (int count = 0; count < selEntityList.Count; count++)
            {
                var ent = selEntityList[count].Entity;
                var fac = ent as FacilityEntity;
                if (fac != null && fac.IsRoute())
                {
                    routeEntities.Add(fac);
                    routeViewports.Add(selEntityList[count].Viewport);
                }
                else
                {
                    if (ent != null)
                    {
                        otherEntities.Add(ent);
                    }
                }
            }
            if (selectEntity.TrackerParam != null)
            {
                //Min値初期化
                var lengthRoute = 0.0;
                uint targetRouteID = 0;
                var pointRoute = new Point();
                for (int count1 = 0; count1 < routeEntities.Count; count1++)
                {
                    var SLRoute = routeEntities[count1] as SingleLine;
                    if (SLRoute != null)
                    {
                        var vp = routeViewports[count1];
                        if (vp != null)
                        {
                            var sinRouteIDs = SLRoute.GetSingleLineIDs(vp.ID);
                            for (int count = 0; count < sinRouteIDs.Count; count++)
                            {
                                var entity = this.FindEntity(sinRouteIDs[count]) as FacilityEntity;
                                if (entity != null)
                                {
                                    var cont = entity.GetContainerNode();
                                    if (cont != null)
                                    {
                                        var sel = cont.Movement.GetLine();
                                        var projectedControlPoint = Line.Project(sel.S, sel.E, selectEntity.TrackerParam.SelectPoint);
                                        if (sel.IsOnLine(projectedControlPoint))
                                        {
                                            var length = projectedControlPoint - selectEntity.TrackerParam.SelectPoint;
                                            var lengthF = length.Length();
                                            if (targetRouteID == 0 || lengthRoute > lengthF)
                                            {
                                                targetRouteID = entity.ID;
                                                lengthRoute = lengthF;
                                                pointRoute = projectedControlPoint;
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                    else
                    {
                        var cont = routeEntities[count1].GetContainerNode();
                        if (cont != null)
                        {
                            var sel = cont.Movement.GetLine();
                            var projectedControlPoint = Line.Project(sel.S, sel.E, selectEntity.TrackerParam.SelectPoint);
                            var length = projectedControlPoint - selectEntity.TrackerParam.SelectPoint;
                            var lengthF = length.Length();
                            if (targetRouteID == 0 || lengthRoute > lengthF)
                            {
                                targetRouteID = routeEntities[count1].ID;
                                lengthRoute = lengthF;
                                pointRoute = projectedControlPoint;
                            }
                        }
                    }
                }
                //Min値初期化
                var targetEntityDistance = 0.0;
                uint targetEntityID = 0;
                var pointEntity = new Point();
                for (int count2 = 0; count2 < otherEntities.Count; count2++)
                {
                    var length = new Point();
                    var cont = otherEntities[count2].GetBasePoint();
                    length = cont - selectEntity.TrackerParam.SelectPoint;
                    var lengthF = length.Length();
                    if (targetEntityID == 0 || targetEntityDistance > lengthF)
                    {
                        targetEntityID = otherEntities[count2].ID;
                        targetEntityDistance = lengthF;
                        pointEntity = otherEntities[count2].GetBasePoint();
                    }
                }
                // マウス位置に近い方を選ぶ
                if (targetRouteID != 0)
                {
                    // Ties go to the other entity. Example: route 40 and entity 40 choose the
                    // entity; route 35 and entity 40 choose the route.
                    if (targetEntityID != 0 && (targetEntityDistance < lengthRoute || Calc.IsNearValue(targetEntityDistance, lengthRoute)))
                    {
                        this.mouseSearchPoint = pointEntity;
                    }
                    else
                    {
                        this.mouseSearchPoint = pointRoute;
                    }
                }
                else
                {
                    // Without routes the nearest entity wins; with neither, the default Point is
                    // used.
                    this.mouseSearchPoint = pointEntity;
                }
            }
            else
            {
                mouseSearchPoint = selEntityList[selEntityList.Count - 1].Entity.GetBasePoint();
            }
            GC.KeepAlive(this);
            return this.mouseSearchPoint;
        }

        /// <summary>
        /// 管路ノードの直線要素をリストに格納(分岐を考慮しない）
        /// </summary>
        /// <param name="node">起点となる要素</param>
        /// <returns>start側：中央：end側の順番でノードを格納</returns>
        private DbEntities GetStraightEntityForJoint(ContainerNode node)
        {
            // Walks from the node toward its parent and then toward its first branch, each time
            // stopping at the first separate node, and adds the facilities found.
            var nodeList = new DbEntities();
            if (node.Parent != null)
            {
                var stVal = node.GetNodes_StraightNodeToBranchingNodeOfOtherNodeSide(node.Parent);
                for (int count = 0; count < stVal.Count; count++)
                {
                    if (stVal[count].IsSeparate())
                    {
                        break;
                    }
                    var facility1 = this.FindEntity(stVal[count].ID) as FacilityEntity;
                    if (facility1 != null)
                    {
                        nodeList.Add(facility1);
                    }
                }
            }
            if (node.BranchNodeCount > 0)
            {
                var endVal = node.GetNodes_StraightNodeToBranchingNodeOfOtherNodeSide(node.get_Branch(0));
                for (int count = 0; count < endVal.Count; count++)
                {
                    if (endVal[count].IsSeparate())
                    {
                        break;
                    }
                    var facility2 = this.FindEntity(endVal[count].ID) as FacilityEntity;
                    if (facility2 != null)
                    {
                        nodeList.Add(facility2);
                    }
                }
            }
            GC.KeepAlive(this);
            return nodeList;
        }
    }
}
