/*
 * Implements an interactive command that edits the viewports selected on the current layout. It
 * can resize their frame or margins, move them, rotate them in quarter turns, drag or scroll them,
 * restack, align, copy and delete them, and change their print settings. OnInitialize builds the
 * select operations, panels, trackers and rubber, and the host then routes point, angle, viewport,
 * mouse and button events to the handlers below. The current step is held in base.SelectItem and
 * is compared by reference against the six select operation fields, while clickTracker records
 * which handle started a point operation. Previews change the viewport entities live and start
 * again from the backup that BackupViewportParameter takes when an operation begins. Results are
 * committed with FlushUpdateEntities or dropped with CancelUpdateEntities.
 */
using System;
using System.Collections.Generic;

using System.Collections.Specialized;
using System.Data;
using System.Drawing;

using System.Windows.Forms;

using static ValleLia.Application;
using ValleLia.Databases;
using ValleLia.Drawing;
using ValleLia.Entities;
using ValleLia.Entities.Drawing;
using ValleLia.Entities.Facility;
using ValleLia.Math;
using ValleLia.Shading;
using ValleLia.Tools;
using ValleLia.Web;

using Point = ValleLia.Math.Point;
using PointF = System.Drawing.PointF;
using Viewport = ValleLia.Entities.Drawing.Viewport;
using StringCollection = System.Collections.Specialized.StringCollection;
using Layout = ValleLia.Drawing.Layout;

namespace ValleLia.Commands.Drawing
{
    /// <summary>
    /// ビューポートの変形コマンドを定義するクラスです。
    /// </summary>
    public class ViewportResize : ViewportCommand
    {

    #region フィールド

        /// <summary>
        /// The six panels are created in InitPanel and registered with AddPanel. All but panelPrint
        /// are also handed to the context panel in OnShownContextForm. Their flags (MarginMode,
        /// ReScaleByViewSize, ResizeCenter, ResizeMarginFix, ScrollMode, ScrollMarginFix,
        /// ViewportSelectMode, FrameAlignment) decide which branch most handlers below take, so
        /// reading a flag here always reflects the live panel state.
        /// </summary>
        private ViewportResizeDragOperationPanel panelDragOperation;
        private ViewportResizeHandlePanel panelHandle;
        private ViewportResizeEditFramePanel panelEditFrame;
        private ViewportResizeEditPanel panelEdit;
        private ViewportResizeSelectPanel panelSelect;
        private ViewportPrintPanel panelPrint;

        /// <summary>
        /// Select operations. The active one is stored in base.SelectItem, and every handler
        /// compares it by reference to learn the current step. selectPoint picks the destination of
        /// a resize, move or copy. The two base-point operations relocate basePointTracker and
        /// rotateBasePointTracker. selectAngle picks the rotation. selectViewport adds views to or
        /// removes them from the selection, and selectTargetViewport picks the reference view for
        /// alignment.
        /// </summary>
        private SelectPoint selectPoint;
        private SelectPoint selectPointBasePoint;
        private SelectPoint selectPointRotateBasePoint;
        private SelectAngle selectAngle;
        private SelectViewport selectViewport;
        private SelectViewport selectTargetViewport;

        /// <summary>
        /// Eight resize handles sit on the corners and edge midpoints of the base view's Range, or
        /// of its MarginRange in margin mode. Which one was clicked decides which edges
        /// CreateResizeViewportRectangle or ResizeViewportMargin moves, and a corner handle moves
        /// both one side edge and one top/bottom edge.
        /// </summary>
        private Tracker resizeLeftTracker;
        private Tracker resizeTopTracker;
        private Tracker resizeRightTracker;
        private Tracker resizeBottomTracker;
        private Tracker resizeLeftTopTracker;
        private Tracker resizeLeftBottomTracker;
        private Tracker resizeRightTopTracker;
        private Tracker resizeRightBottomTracker;

        /// <summary>
        /// Move handles. moveTracker sits at the frame centre and the other eight share the
        /// positions of the resize handles; a click on any of them leads to MoveViewport.
        /// SetTrackerDisplay keeps them hidden while the handle panel is in margin mode.
        /// </summary>
        private Tracker moveTracker;
        private Tracker moveLeftTracker;
        private Tracker moveTopTracker;
        private Tracker moveRightTracker;
        private Tracker moveBottomTracker;
        private Tracker moveLeftTopTracker;
        private Tracker moveLeftBottomTracker;
        private Tracker moveRightTopTracker;
        private Tracker moveRightBottomTracker;

        /// <summary>
        /// basePointTracker marks the point from which every point vector is measured, and
        /// rotateBasePointTracker marks the rotation pivot. clickTracker is the handle that started
        /// the current operation. backupClickTracker is the one active before it, which OnBack and
        /// the base-point pick restore so the interrupted resize or move can continue.
        /// </summary>
        private Tracker basePointTracker;
        private Tracker rotateTracker;
        private Tracker rotateBasePointTracker;
        private Tracker clickTracker;
        private Tracker backupClickTracker;

        /// <summary>
        /// Previous mouse position in paper coordinates. Each OnMouseDrag moves the views by the
        /// difference from this point and then overwrites it, so drag steps never accumulate twice.
        /// </summary>
        private PointF lastPoint;
        /// <summary>
        /// Preview rectangles shown while resizing the frame with rescale-by-size on. The object is
        /// created once in OnInitialize and then cleared and refilled by
        /// DisplayRubberForResizeViewport on every move.
        /// </summary>
        private RubberOfPrimitive rubberResize;
        private List<RubberOfPrimitive> rubberAlignmentList;
        /// <summary>
        /// Cursor chosen by UpdateCursorWhileDragging and handed to the drawing panel in
        /// OnSetCursor.
        /// </summary>
        private System.Windows.Forms.Cursor cursor;
        /// <summary>
        /// True only while OnInitialize runs. The panel handlers that test it ignore change events
        /// fired while the panels are still being created.
        /// </summary>
        private bool isInit;
        /// <summary>
        /// Set by CreateRubber once a copy is armed. While it is true, a point picked through
        /// selectPoint places copies instead of resizing or moving. It is cleared when the copies
        /// are created or when CancelOperation rolls the pick back.
        /// </summary>
        private bool isClickViewCopyButton;
        /// <summary>
        /// Set when basePointTracker is clicked while a copy is armed. CancelOperation clears the
        /// copy flag on that click, so this flag lets OnSelectChangedPoint re-arm the copy with
        /// CreateRubber around the new base point.
        /// </summary>
        private bool isBasePointTrackerDuringViewCopyOperation;
        /// <summary>
        /// One rectangle per selected viewport, added in selection order by CreateRubber.
        /// OnMovePoint fills rectangle i from selectedViewportEntities[i], so the two lists must
        /// keep the same length and order while a copy is armed.
        /// </summary>
        private RubberOfPrimitive rubberForViewCopy;
        /// <summary>
        /// Guard set only for the duration of SetPanelButtonEnabled. The print panel handlers
        /// return at once while it is true, so check box states written by the refresh are not
        /// applied back to the selected viewports as if the user had changed them.
        /// </summary>
        private bool isSetPanelButtonEnabled;

    #endregion

    #region コンストラクタ

        /// <summary>
        /// <see cref="ViewportResize"/> クラスのインスタンスを初期化します。
        /// </summary>
        public ViewportResize()
            : base()
        {
        }

    #endregion


    #region メソッド


    #region 初期化

        /// <summary>
        /// コマンドの初期化イベントをサポートするメソッドです。
        /// </summary>
        /// <param name="cmd">コマンド名</param>
        /// <param name="args">コマンドの引数</param>
        /// <param name="selectEntity">起動時に指定された <see cref="SelectEntity"/></param>
        public override Boolean OnInitialize(string[] cmd, string[] args, SelectEntity selectEntity)
        {
            // Raised before anything else because InitPanel subscribes handlers that test isInit.
            // Panel events fired while the panels are being built therefore do nothing.
            this.isInit = true;

            base.OnInitialize(cmd, args, selectEntity);

            // SetStartupViewport works from the command arguments. When it fails the command
            // reports failure and none of the panels, trackers or rubber below are created.
            if (!SetStartupViewport(args))
            {
                return false;
            }

            // Order matters here. The select operations and panels must exist before the trackers,
            // because SetTrackerPosition reads panelHandle.MarginMode, and the tracker creators
            // read this.viewport for their layout ID.
            InitSelectItem();

            InitPanel();

            CreateTrackers();

            SetTrackerPosition();


            // Kept true for the whole run of the command; OnEnd sets it back to false.
            this.DisabledViewportButton = true;

            // The resize preview rubber is created and registered once. Later code only shows,
            // hides, clears and refills it, so it must not be replaced after this point.
            this.rubberResize = new RubberOfPrimitive();

            Color color = ValleLia.Application.SystemColors.Rubber;
            this.rubberResize.SetFixColor(color);

            base.AddRubberItem(this.rubberResize);

            this.rubberAlignmentList = new List<RubberOfPrimitive>();

            // Initialisation is finished, so panel change events are handled normally from here
            // on.
            this.isInit = false;

            this.isClickViewCopyButton = false;

            return true;
        }

        /// <summary>
        /// コマンドの開始イベントをサポートするメソッドです。
        /// </summary>
        public override void OnStart()
        {
            // 全スクロールロック解除
            foreach (Viewport viewportEntity in this.selectedViewportEntities)
            {
                // Each viewport already selected at start gets StartViewportScrollMode, the same
                // call AddSelectedViewportEntity makes for later additions. OnEnd and
                // RemoveSelectedViewportEntity make the matching EndViewportScrollMode calls, so
                // every selected view is paired exactly once.
                base.StartViewportScrollMode(viewportEntity.ID);
            }

            // The command starts idle, with no operation active. SetSelectButtonEnabled therefore
            // enables the select panel and SetOperationMessage shows the idle prompt.
            base.SelectItem = null;
            SetSelectButtonEnabled();
            SetOperationMessage();

            // Hides the origin buttons of the selected viewports while they are being edited;
            // OnEnd shows them again.
            ChangeDisplayViewportButton(false);
            SetRedrawRubber();

            this.SetPanelButtonEnabled();
        }

        /// <summary>
        /// コマンドの終了イベントをサポートするメソッドです。
        /// </summary>
        public override void OnEnd()
        {
            // 全スクロールロック
            foreach (Viewport viewportEntity in this.selectedViewportEntities)
            {
                // The mirror of OnStart: every view still selected gets EndViewportScrollMode
                // before the command closes.
                base.EndViewportScrollMode(viewportEntity.ID);
            }

            // Shows the origin buttons again and releases the viewport button lock set in
            // OnInitialize.
            ChangeDisplayViewportButton(true);
            this.DisabledViewportButton = false;

            SelectPoint selectPoint = this.selectPoint;
            // If the command ends halfway through a point pick, the live preview is undone, so the
            // viewports are left as they were before the handle was clicked.
            if (base.SelectItem == selectPoint)
            {
                ReturnViewportParameterToBackup();
            }
        }

        /// <summary>
        /// ユーザーの[Enter]操作でコマンドの終了/オペレーション決定イベントをサポートするメソッドです。
        /// </summary>
        public override void OnEnter()
        {
            SelectViewport selectViewport = this.selectViewport;
            SelectPoint selectPoint = this.selectPoint;

            // Enter while adding or removing views only leaves that mode. SelectItem is cleared
            // and the panel switches back to Select, while the command keeps running.
            if (base.SelectItem == selectViewport)
            {
                // ビュー選択の場合
                base.SelectItem = null;
                this.panelSelect.ViewportSelectMode = ViewportResizeSelectPanel.ViewportSelectModeType.Select;
            }
            else if (base.SelectItem != selectPoint)
            {
                
                // Reached when idle or during base point, pivot, angle or alignment picking. Enter
                // while selectPoint is active matches neither branch and is ignored, so a resize,
                // move or copy in progress is not cut short.
                CommandEnd();
            }
        }

        /// <summary>
        /// <see cref="CommandStatus"/> の状態をバインドする直前に呼ばれるメソッドです。
        /// </summary>
        /// <param name="status">状態を表すオブジェクト。</param>
        public override void OnEnterStatus(CommandStatus status)
        {
            SelectViewport selectViewport = this.selectViewport;

            // Enter is offered in view-select mode, disabled during any other operation, and left
            // as the caller set it when no operation is active.
            if (base.SelectItem == selectViewport)
            {
                // ビュー選択の場合
                status.Enabled = true;
            }
            else if (base.SelectItem != null)
            {
                // その他の場合
                status.Enabled = false;
            }

            // GC.KeepAlive(this) only keeps this instance reachable up to this call and changes no
            // state; the same call recurs at many exits below.
            GC.KeepAlive(this);
        }


        /// <summary>
        /// コマンドの[Back]操作でコマンドの取消/オペレーションの取消しイベントをサポートするメソッドです。
        /// </summary>
        public override void OnBack()
        {
            SelectPoint selectPoint = this.selectPoint;

            // Back unwinds one level at a time; the states are tested in order and each branch
            // returns. During a point pick, the pending undo information is dropped and
            // CancelOperation restores the backup and returns to idle.
            if (base.SelectItem == selectPoint)
            {
                // 始線指定している場合
                base.CancelUpdateEntities();        // アンドゥ情報をキャンセル
                CancelOperation(false); // オペレーションをキャンセル
                return;
            }

            SelectPoint selectPointBasePoint = this.selectPointBasePoint;

            // From base-point picking, Back returns to the point pick that was in progress. It
            // restores the handle that started it and shows the base point again, so the resize or
            // move continues from the old base point.
            if (base.SelectItem == selectPointBasePoint)
            {
                // モード遷移
                base.SelectItem = this.selectPoint;
                this.clickTracker = this.backupClickTracker;

                // 基準点トラッカー表示
                this.basePointTracker.Visible = true;

                SetOperationMessage();
                return;
            }

            SelectPoint selectPointRotateBasePoint = this.selectPointRotateBasePoint;

            // The same for the rotation pivot: Back returns to angle picking around the existing
            // pivot and restores the handle that was active before.
            if (base.SelectItem == selectPointRotateBasePoint)
            {
                // モード遷移
                base.SelectItem = this.selectAngle;
                this.clickTracker = this.backupClickTracker;

                // 回転基準点トラッカー表示
                this.rotateBasePointTracker.Visible = true;

                SetOperationMessage();
                return;
            }

            SelectAngle selectAngle = this.selectAngle;

            // Leaving angle picking discards the rotated preview and pending undo information, as
            // for a point pick.
            if (base.SelectItem == selectAngle)
            {
                // 角度指定している場合
                base.CancelUpdateEntities();        // アンドゥ情報をキャンセル
                CancelOperation(false); // オペレーションをキャンセル
                return;
            }

            SelectViewport selectViewport = this.selectViewport;

            // In view-select mode Back removes the base view rather than the last view picked, so
            // a single view is never removed this way. With only one view selected it just cancels
            // the mode.
            if (base.SelectItem == selectViewport)
            {
                // ビュー選択の場合

                // ビューを２つ以上選択している場合
                if (this.selectedViewportEntities.Count >= 2)
                {
                    //１つ戻す
                    RemoveSelectedViewportEntity(this.viewport);
                    // The last view left in the list becomes the new base view; e.g. a selection
                    // of [A, B, C] with base B becomes [A, C] with base C.
                    int lastIndex = this.selectedViewportEntities.Count - 1;
                    this.viewport = this.selectedViewportEntities[lastIndex];

                    // The handles, origin buttons, panel buttons and message are refreshed for the
                    // new base view and selection.
                    SetTrackerPosition();
                    ChangeDisplayViewportButton(false);
                    SetPanelButtonEnabled();
                    SetOperationMessage();
                }
                else
                {
                    // １つ以下しか選択していない場合
                    CancelOperation(false); // オペレーションをキャンセル
                }

                return;
            }

            SelectViewport selectTargetViewport = this.selectTargetViewport;

            // Back during target picking ends alignment mode without aligning anything and
            // unchecks the alignment button on the edit panel.
            if (base.SelectItem == selectTargetViewport)
            {
                // 位置揃えの場合
                CancelOperation(false);

                ClearAlignmentRubber();

                base.SelectItem = null;
                this.panelEdit.CheckViewAlignment = false;

                return;
            }
            else if (base.FlushCount > 0)
            {
                // フラッシュをアンドゥ
                base.Undo();
                // When idle with at least one flushed edit (FlushCount > 0), Back undoes the last
                // committed step. It then repositions the handles and refreshes the panel buttons,
                // because the restored viewports may differ in size, position and stacking.
                base.CancelUpdateEntities();        // アンドゥ情報をキャンセル
                CancelOperation(false); // オペレーションをキャンセル

                // トラッカーの位置を再設定
                SetTrackerPosition();
                // パネルのボタン活性設定を再設定
                SetPanelButtonEnabled();

                return;
            }
            else
            {
                // フラッシュ出来ない場合はコマンドのバックを実施
                CancelOperation(false); // オペレーションをキャンセル
                // With nothing left to undo, Back ends the command.
                base.CommandEnd();
                return;
            }
        }

        /// <summary>
        /// <see cref="CommandStatus"/> の状態をバインドする直前に呼ばれるメソッドです。
        /// </summary>
        /// <param name="status">状態を表すオブジェクト。</param>
        public override void OnBackStatus(CommandStatus status)
        {
            // Back is always offered, because in every state it either unwinds a step, undoes a
            // flush or ends the command.
            status.Enabled = true;
            GC.KeepAlive(this);
        }

    #endregion


    #region 移動＆スクロール

        /// <summary>
        /// 始点、終点、基準点の移動時イベントをサポートするメソッドです。
        /// </summary>
        /// <param name="tempItem">選択した点 <see cref="SelectedPoint"/></param>
        public override void OnMovePoint(SelectedPoint tempItem)
        {
            SelectPoint selectPoint = this.selectPoint;

            // Moving the cursor during a point pick is a live preview. Each call first restores
            // the backed-up parameters, so every preview is computed from the state at the time of
            // the click and does not build on the previous move event.
            if (base.SelectItem == selectPoint)
            {
                // 原点を選択している場合

                // ビューポートのスケール値をバックアップから戻す
                ReturnViewportParameterToBackup();

                // While a copy is armed only the copy rubber is updated; no viewport is changed
                // until the point is picked.
                if (this.isClickViewCopyButton)
                {
                    // ビューコピーボタンをクリックしている場合
                    this.rubberForViewCopy.Visible = true;
                    this.rubberForViewCopy.LayoutID = tempItem.Layout.ID;

                    // 原点からのベクトルを算出する
                    Point vector = tempItem.Point - this.basePointTracker.Point;

                    // 選択しているビューポートを走査
                    for (int i = 0; i < this.selectedViewportEntities.Count; i++)
                    {
                        // Each preview rectangle is the source view's range moved by the cursor
                        // offset from the base point. A range centred at (50, 40) with the cursor
                        // 10 right and 5 down from the base point gives a preview centred at (60,
                        // 35), with the source width and height.
                        Viewport viewport = base.FindEntity(this.selectedViewportEntities[i].ID) as Viewport;
                        // Rubber entries were added in selection order, so index i matches
                        // selectedViewportEntities[i]. An entity that cannot be found, or an entry
                        // that is not a rectangle, is skipped.
                        ValleLia.Primitives.Rectangle primitive = this.rubberForViewCopy[i] as ValleLia.Primitives.Rectangle;

                        if (viewport != null && primitive != null)
                        {
                            ValleLia.Math.PointF relativePoint = viewport.RangeCenter;
                            Point rectCenter = vector + relativePoint;

                            primitive.Shape.Center = rectCenter;
                            primitive.Shape.Width = viewport.RangeWidth;
                            primitive.Shape.Height = viewport.RangeHeight;
                        }
                    }

                    // The copy rubber was changed, so a rubber redraw is requested.
                    SetRedrawRubber();
                }
                else if (IsClickedResizeTracker())
                {
                    // With frame resizing and rescale-by-size both on, only the rubber follows the
                    // cursor. The real resize and rescale run once, when the point is picked in
                    // OnSelectChangedPoint. In every other case the viewports themselves are
                    // resized live, without an error list.
                    if (this.panelHandle.MarginMode == false && this.panelHandle.ReScaleByViewSize)
                    {
                        DisplayRubberForResizeViewport(tempItem);

                        SetRedrawRubber();
                    }
                    else
                    {
                        // リサイズのトラッカーをクリックしている場合
                        ChangeViewportByHandle(tempItem.Point, null);
                    }
                }
                else if (IsClickedMoveTracker())
                {
                    // 移動のトラッカーをクリックしている場合
                    ChangeViewportByHandle(tempItem.Point, null);
                }
            }
        }

        /// <summary>
        /// 始点、終点、基準点の移動終了時イベントをサポートするメソッドです。
        /// </summary>
        public override void OnLeavePoint()
        {
            SelectPoint selectPoint = this.selectPoint;

            // When the cursor leaves during a point pick, the preview is undone so no uncommitted
            // change stays on screen.
            if (base.SelectItem == selectPoint)
            {
                // 原点を選択している場合
                ReturnViewportParameterToBackup();

                RubberOfPrimitive rubber = this.rubberResize;

                // The rubber is hidden only if shown, so a redraw is requested only when something
                // actually disappears.
                if (rubber.Visible)
                {
                    rubber.Visible = false;

                    // ラバーの再描画を設定
                    SetRedrawRubber();
                }
            }
        }

        /// <summary>
        /// オペレーションで始点/終点指定時にポイントを取得した場合に呼ばれるメソッドをサポートするためのメソッドです。
        /// </summary>
        public override void OnSelectChangedPoint()
        {
            SelectPoint selectPoint = this.selectPoint;

            // Commit step for whichever point operation is active. Each branch moves the command
            // to its next state, and all of them reach the select button and message refresh at
            // the end, except the early returns for an empty pick.
            if (base.SelectItem == selectPoint)
            {
                // 原点を選択している場合

                ReturnViewportParameterToBackup();

                // An empty result clears the operation but leaves SelectItem on selectPoint, so
                // the command keeps waiting for a point.
                SelectedPoint points = selectPoint[0];

                // 取得したポイントがない場合
                if (points == null)
                {
                    //選択状態を取消し
                    this.selectPoint.Clear();

                    GC.KeepAlive(this);
                    return;
                }

                // Copy branch: one copy of each selected view is created, the copies replace the
                // selection, and everything is committed in one flush.
                if (this.isClickViewCopyButton)
                {
                    // ビューコピーボタンをクリックしている場合

                    List<uint> viewportID = new List<uint>();

                    // ビューポートをコピー作成
                    for (int index = 0; index < this.selectedViewportEntities.Count; index++)
                    {
                        // Every copy gets the same vector, so the copies keep the relative layout
                        // of the originals. With the base point at (0, 100) and the picked point
                        // at (200, 100), each copy lands 200 units to the right of its source.
                        Point vector = points.Point - this.basePointTracker.Point;
                        // CreateViewport returns null when the source viewport or its layout is
                        // not found, and that copy is then left out of the new selection.
                        Viewport createdViewport = CreateViewport(vector, this.selectedViewportEntities[index].ID);

                        if (createdViewport != null)
                        {
                            // 基点のビューポートをコピーした場合
                            if (this.viewport == this.selectedViewportEntities[index])
                            {
                                // If the base view was copied, its copy becomes the new base view,
                                // so the handles follow the new views rather than the originals.
                                this.viewport = createdViewport;
                            }
                            viewportID.Add(createdViewport.ID);
                        }
                    }

                    // 作成したビューポートを選択状態にする
                    SelectOnlySpecifiedView(viewportID);

                    // ビューコピー作成用のラバー削除
                    RubberOfPrimitive rubber = this.rubberForViewCopy;

                    // The copy rubber is hidden before the flush so the preview does not linger on
                    // top of the real copies.
                    if (rubber != null && rubber.Visible)
                    {
                        rubber.Visible = false;
                        SetRedrawRubber();
                    }

                    // 全アップデート
                    base.FlushUpdateEntities();

                    // The copy is a single step. After the flush the pick is cleared, the copy
                    // flag drops and the command returns to idle with the handles on the new base
                    // view.
                    this.selectPoint.Clear();
                    base.SelectItem = null;

                    this.isClickViewCopyButton = false;


                    // トラッカーの位置を再設定
                    SetTrackerPosition();
                    SetTrackerDisplay(true);
                }
                else if (IsClickedResizeTracker())
                {
                    // リサイズのトラッカーをクリックしている場合

                    StringCollection errmsgList = new StringCollection();
                    // ResizeViewport collects hollow-edge problems into errmsgList. Any message
                    // turns the step into a rollback: the errors are shown and the backup restored
                    // instead of flushing.
                    this.ChangeViewportByHandle(points.Point, errmsgList);

                    int errmsgCount = errmsgList.Count;
                    if (errmsgCount == 0)
                    {
                        base.FlushUpdateEntities();
                    }
                    else
                    {
                        // All collected messages are shown together; each distinct message appears
                        // once even when several views report it.
                        ValleLia.Application.Message.Error(errmsgList);
                        this.ReturnViewportParameterToBackup();
                    }

                    //選択状態を取消し
                    this.selectPoint.Clear();
                    base.SelectItem = null;

                    //修正したのでトラッカーの位置を再設定
                    SetTrackerPosition();
                    SetTrackerDisplay(true);

                    RubberOfPrimitive rubber = this.rubberResize;

                    if (rubber.Visible)
                    {
                        rubber.Visible = false;

                        // ラバーの再描画を設定
                        SetRedrawRubber();
                    }

                    // clickTracker is unchanged in this branch, so this condition holds. Each
                    // selected view with AutoHiddenLine set gets its hidden lines recomputed once
                    // the resize is finished.
                    if (IsClickedResizeTracker())
                    {
                        // アンクリック時に自動隠線処理を行う
                        foreach (Viewport viewportEntity in this.selectedViewportEntities)
                        {
                            // 自動隠線
                            if (viewportEntity.AutoHiddenLine)
                            {
                                base.UpdateAutoHiddenLinesByScrolling(viewportEntity.ID);
                            }
                        }
                    }
                }
                else if (IsClickedMoveTracker())
                {
                    // 移動のトラッカーをクリックしている場合
                    this.ChangeViewportByHandle(points.Point, null);
                    // Moves produce no error messages, so they are applied and committed at once.
                    base.FlushUpdateEntities();

                    //選択状態を取消し
                    this.selectPoint.Clear();
                    base.SelectItem = null;

                    //修正したのでトラッカーの位置を再設定
                    SetTrackerPosition();
                    SetTrackerDisplay(true);
                }
            }
            else
            {
                SelectPoint selectPointBasePoint = this.selectPointBasePoint;

                // Base point picked: the tracker moves to the picked point and the interrupted
                // resize or move continues, now measuring its vectors from this point.
                if (base.SelectItem == selectPointBasePoint)
                {
                    // 基準点指定している場合

                    SelectedPoint points = selectPointBasePoint[0];

                    // 取得したポイントがない場合
                    if (points == null)
                    {
                        //選択状態を取消し
                        this.selectPointBasePoint.Clear();

                        GC.KeepAlive(this);
                        return;
                    }

                    // 基準点トラッカー移動
                    this.basePointTracker.Point = points.Point;

                    // 基準点トラッカー表示
                    this.basePointTracker.Visible = true;
                    // TrackerClickedEvent had set clickTracker to basePointTracker; putting the
                    // saved handle back lets the continued point pick resize or move as before.
                    this.clickTracker = this.backupClickTracker;

                    // 基点の設定
                    this.selectPoint.SetBasePoint(this.basePointTracker.Point);

                    // モード遷移
                    base.SelectItem = this.selectPoint;

                    // If the base point was moved while a copy was armed, CreateRubber rebuilds
                    // the copy preview around the new point and arms the copy again.
                    if (this.isBasePointTrackerDuringViewCopyOperation)
                    {
                        // ビューコピー操作中の場合
                        this.CreateRubber(points.Point);
                        this.isBasePointTrackerDuringViewCopyOperation = false;
                    }
                }
                else
                {
                    // For a picked pivot, rotateBasePointTracker moves to the point and
                    // selectAngle is set up around it with the same arguments TrackerClickedEvent
                    // uses, then angle picking resumes. An empty pick clears the operation and
                    // keeps waiting.
                    SelectPoint selectPointRotateBasePoint = this.selectPointRotateBasePoint;

                    if (base.SelectItem == selectPointRotateBasePoint)
                    {
                        // 回転基準点指定している場合

                        SelectedPoint points = selectPointRotateBasePoint[0];

                        // 取得したポイントがない場合
                        if (points == null)
                        {
                            //選択状態を取消し
                            this.selectPointRotateBasePoint.Clear();

                            GC.KeepAlive(this);
                            return;
                        }

                        // 回転基準点トラッカー移動
                        this.rotateBasePointTracker.Point = points.Point;

                        // 回転基準点トラッカー表示
                        this.rotateBasePointTracker.Visible = true;

                        // 角度オペレーションの設定
                        this.selectAngle.SetViewport(null
                                                    , this.rotateBasePointTracker.Point
                                                    , 90
                                                    , SelectAngle.AngleRangeMode.None
                                                    );

                        // モード遷移
                        base.SelectItem = this.selectAngle;
                    }
                }
            }

            // Every path that did not return early refreshes the select buttons and message for
            // the new state.
            SetSelectButtonEnabled();
            SetOperationMessage();
        }

    #endregion


    #region 角度

        /// <summary>
        /// 角度の移動時イベントをサポートするメソッドです。
        /// </summary>
        /// <param name="tempItem">選択した角度を表わす <see cref="SelectedAngle"/></param>
        public override void OnMoveAngle(SelectedAngle tempItem)
        {
            SelectAngle selectAngle = this.selectAngle;

            // RotateViewport restores the backup itself, so each move event rotates from the
            // original state to the snapped angle rather than adding to the previous preview.
            if (base.SelectItem == selectAngle)
            {
                // 角度を選択している場合
                RotateViewport(tempItem.Angle, tempItem.BasePoint);
                SetRedrawLayout();
            }
        }

        /// <summary>
        /// 角度の移動終了時イベントをサポートするメソッドです。
        /// </summary>
        public override void OnLeaveAngle()
        {
            SelectAngle selectAngle = this.selectAngle;

            // Leaving the angle preview restores the backup, so the rotation disappears until the
            // cursor comes back.
            if (base.SelectItem == selectAngle)
            {
                // 角度を選択している場合
                ReturnViewportParameterToBackup();
            }
        }

        /// <summary>
        /// オペレーションで角度指定時に値を取得した場合に呼ばれるメソッドをサポートするためのメソッドです。
        /// </summary>
        /// <param name="item">選択した角度を表わす <see cref="SelectedAngle"/></param>
        public override void OnSelectAngle(SelectedAngle item)
        {
            SelectAngle selectAngle = this.selectAngle;

            // The rotation was applied by the last OnMoveAngle preview; picking the angle commits
            // that state by flushing and returns to idle with the handles on the rotated frame.
            if (base.SelectItem == selectAngle)
            {
                base.SelectItem = null;

                //修正したのでトラッカーの位置を再設定
                SetTrackerPosition();
                SetTrackerDisplay(true);
                base.FlushUpdateEntities();

                //選択状態を取消し
                SetSelectButtonEnabled();
                SetOperationMessage();

            }
        }

    #endregion


    #region ビュー

        /// <summary>
        /// ビューの移動時イベントをサポートするメソッドです。
        /// </summary>
        /// <param name="tempItem">選択したビューを表わす <see cref="SelectedViewport"/></param>
        public override void OnMoveViewport(SelectedViewport tempItem)
        {
            SelectViewport selectTargetViewport = this.selectTargetViewport;

            // While choosing the alignment target, a preview appears only over viewports that
            // CheckAlignmentTargetViewport accepts; over any other viewport the preview is hidden.
            if (base.SelectItem == selectTargetViewport)
            {
                if (this.CheckAlignmentTargetViewport(tempItem.Viewport))
                {
                    CreateAlignmentRubber(tempItem);
                }
                else
                {
                    SetVisibleAlignmentRubber(false);
                }
            }
        }

        /// <summary>
        /// ビューの移動終了時イベントをサポートするメソッドです。
        /// </summary>
        public override void OnLeaveViewport()
        {
            SelectViewport selectTargetViewport = this.selectTargetViewport;

            if (base.SelectItem == selectTargetViewport)
            {
                SetVisibleAlignmentRubber(false);
            }
        }

        /// <summary>
        /// オペレーションでビュー指定時に値を取得した場合に呼ばれるメソッドをサポートするためのメソッドです。
        /// </summary>
        /// <param name="item">選択したビューを表わす <see cref="SelectedViewport"/></param>
        public override void OnSelectViewport(SelectedViewport item)
        {
            string msg = null;

            // A pick with no viewport or no entity is ignored, and no refresh is done.
            if (item != null && item.Entity != null)
            {
                SelectViewport selectViewport = this.selectViewport;

                if (base.SelectItem == selectViewport)
                {
                    // ビュー選択の場合
                    ChangeDisplayViewportButton(true);

                    // A locked view cannot be selected or added; a warning is shown and nothing
                    // changes. Removing a view from the selection is allowed even when it is
                    // locked.
                    if (this.panelSelect.ViewportSelectMode == ViewportResizeSelectPanel.ViewportSelectModeType.Select 
                        || this.panelSelect.ViewportSelectMode == ViewportResizeSelectPanel.ViewportSelectModeType.Append)
                    {
                        // 選択、追加の場合

                        // ロックしてある場合
                        if(item.Entity.Lock)
                        {
                            ValleLia.Application.MessageBox.ShowWarning("ビューが固定されているため編集できません。", this.Name);
                            GC.KeepAlive(this);
                            return;
                        }
                    }

                    // Select mode replaces the whole selection with the picked view, which also
                    // becomes the base view.
                    if (this.panelSelect.ViewportSelectMode == ViewportResizeSelectPanel.ViewportSelectModeType.Select)
                    {
                        // 選択だった場合
                        // 選択数をクリア
                        ClearSelectedViewportEntity();

                        this.viewport = item.Entity;
                        AddSelectedViewportEntity(item.Entity);
                    }
                    else if (this.panelSelect.ViewportSelectMode == ViewportResizeSelectPanel.ViewportSelectModeType.Append)
                    {
                        // 追加だった場合
                        if (!this.selectedViewportEntities.Contains(item.Entity))
                        {
                            // リストに含まれていない場合
                            AddSelectedViewportEntity(item.Entity);
                        }
                        // In append mode the picked view becomes the base view even if it was
                        // already selected, so clicking a selected view makes it the reference for
                        // handles and alignment.
                        this.viewport = item.Entity;
                    }
                    else if (this.panelSelect.ViewportSelectMode == ViewportResizeSelectPanel.ViewportSelectModeType.Cancel)
                    {
                        // 除外だった場合
                        // リストに含まれている場合
                        if (this.selectedViewportEntities.Count > 1 && this.selectedViewportEntities.Contains(item.Entity))
                        {
                            // The last remaining view can never be removed (Count > 1), so at
                            // least one view always stays selected. If the base view is removed,
                            // the last view in the list takes over.
                            RemoveSelectedViewportEntity(item.Entity);

                            if (this.viewport == item.Entity)
                            {
                                int lastIndex = this.selectedViewportEntities.Count - 1;
                                this.viewport = this.selectedViewportEntities[lastIndex];
                            }
                        }
                    }

                    // Origin buttons were shown on the old selection before the change and are
                    // hidden here on the new one, so a view that left the selection keeps its
                    // buttons visible.
                    ChangeDisplayViewportButton(false);
                    this.SetPanelButtonEnabled();

                    // トラッカーの位置を再設定
                    SetTrackerPosition();
                }
                else
                {
                    SelectViewport selectTargetViewport = this.selectTargetViewport;

                    if (base.SelectItem == selectTargetViewport)
                    {
                        // 位置揃えの場合
                        ValleLia.Drawing.Viewport viewport = item.Viewport;
                        if (viewport != null)
                        {
                            msg = null;
                            // On success the target view is aligned, committed, and alignment mode
                            // ends. On failure the reason from CheckAlignmentTargetViewport is
                            // shown and the pick stays active for another attempt.
                            if (this.CheckAlignmentTargetViewport(viewport, ref msg))
                            {
                                // ビューの位置揃え
                                AlignmentViewport(item.Viewport);
                                base.FlushUpdateEntities();
                                SetVisibleAlignmentRubber(false);
                                base.SelectItem = null;
                                this.panelEdit.CheckViewAlignment = false;
                            }
                            else
                            {
                                // The fixed text reports that the views cannot be aligned to this
                                // view, and the checker's reason is appended to it.
                                ValleLia.Application.Message.Error("このビューに対しては、位置を揃えることができません。" + msg);
                                base.SelectItem = this.selectTargetViewport;
                            }
                        }
                    }
                }
                // Runs for both branches, so the select buttons and message follow whatever state
                // the pick left.
                SetSelectButtonEnabled();
                SetOperationMessage();
            }
        }

    #endregion


    #region マウス

        /// <summary>
        /// マウス押下処理に伴うイベントをサポートするメソッドです。
        /// </summary>
        /// <param name="drawingPanel"><see cref="DrawingPanel"/></param>
        /// <param name="point">処理したデバイス位置</param>
        public override void OnMouseDown(DrawingPanel drawingPanel, System.Drawing.Point point)
        {
            // The press position is stored in paper coordinates as the start of the drag, and the
            // cursor changes to the grabbing hand, or to the scroll cursor in scroll mode.
            if (this.panelDragOperation != null)
            {
                // ドラッグ操作パネルがある場合

                // 開始位置を保存
                System.Drawing.PointF devicePoint = drawingPanel.PointToPaper(point);
                this.lastPoint = devicePoint;
                UpdateCursorWhileDragging(false);
            }
        }

        /// <summary>
        /// マウスドラッグ処理に伴うイベントをサポートするメソッドです。
        /// </summary>
        /// <param name="drawingPanel"><see cref="DrawingPanel"/></param>
        /// <param name="point">処理したデバイス位置</param>
        public override void OnMouseDrag(DrawingPanel drawingPanel, System.Drawing.Point point)
        {
            if (this.panelDragOperation != null)
            {
                // ドラッグ操作パネルがある場合

                // 指定中のビューポート、レイアウトを含まない場合
                if (this.viewport.LayoutID != drawingPanel.LayoutID)
                {
                    // A drag on a panel whose layout differs from the base view's layout changes
                    // nothing and leaves lastPoint as it was.
                    GC.KeepAlive(this);
                    return; 
                }

                PointF devicePoint = drawingPanel.PointToPaper(point);

                double y = devicePoint.Y;
                // The delta is measured from the previous event, not from the press point, because
                // lastPoint is overwritten at the end of every call. Moving from (100, 50) to
                // (103, 48) gives a vector of (3, -2).
                double deltaY = y - this.lastPoint.Y;
                double x = devicePoint.X;
                Point vector = new Point(x - this.lastPoint.X, deltaY, 0);

                // レイアウトから選択したビューポート
                foreach (Viewport viewport in this.selectedViewportEntities)
                {
                    // スクロールさせない範囲保存
                    RectangleF marginRange = viewport.MarginFixRange;

                    // ビューポートを移動
                    Point offset = viewport.Offset + vector;
                    viewport.Offset = offset;

                    // Offset always moves by the delta. Outside scroll mode the frame corner
                    // (RangeX, RangeY) and the hollow edges move with it. In scroll mode only
                    // Offset changes, and unless ScrollMarginFix is on, MarginFixRange is put back
                    // to the value read before Offset changed.
                    if (!this.panelDragOperation.ScrollMode)
                    {
                        // ビューポートのスクロール値を更新
                        double rangeX = viewport.RangeX;
                        viewport.RangeX = (float)(viewport.RangeX + vector.X);

                        double rangeY = viewport.RangeY;
                        viewport.RangeY = (float)(viewport.RangeY + vector.Y);

                        // Hollow edges get the same float delta as the range, so they keep their
                        // position relative to the frame.
                        viewport.OffsetViewportHollowEdges((float)vector.X, (float)vector.Y);

                        SetTrackerPosition();

                        // 開始オフセット保存
                        viewport.SaveOffsetByCurrentScrollPosition();
                    }
                    else
                    {
                        // 余白を固定しない場合
                        if (!this.panelDragOperation.ScrollMarginFix)
                        {
                            // スクロールさせない範囲修正を戻す
                            viewport.MarginFixRange = marginRange;
                        }
                    }
                }

                // トラッカー移動
                SetTrackerPosition();

                // Becomes the start point of the next drag step.
                this.lastPoint = devicePoint;

                // 再描画を設定
                SetRedrawLayout();
                UpdateCursorWhileDragging(false);
            }
        }

        /// <summary>
        /// マウスボタンが上がった時から始まって、ドラッグ操作に伴うイベントをサポートするメソッドです。
        /// </summary>
        /// <param name="drawingPanel"><see cref="DrawingPanel"/></param>
        /// <param name="point">処理したデバイス位置</param>
        public override void OnMouseUp(DrawingPanel drawingPanel, System.Drawing.Point point)
        {
            // Releasing the button commits the whole drag as one flush. After a scroll, each
            // selected view with AutoHiddenLine set has its hidden lines recomputed.
            if (this.panelDragOperation != null)
            {
                // ドラッグ操作パネルがある場合
                UpdateCursorWhileDragging(true);

                // 全アップデート
                base.FlushUpdateEntities();

                // Hidden lines are recomputed only after a scroll-mode drag, not after a drag that
                // moved the frames.
                if (this.panelDragOperation.ScrollMode)
                {
                    // スクロールがあった場合
                    foreach (Viewport viewportEntity in this.selectedViewportEntities)
                    {
                        // アンクリック時に自動隠線処理を行う
                        // 自動隠線
                        if (viewportEntity.AutoHiddenLine)
                        {
                            base.UpdateAutoHiddenLinesByScrolling(viewportEntity.ID);
                        }
                    }
                }
                GC.KeepAlive(this);
            }
        }

        /// <summary>
        /// マウスがコントロール内を移動したときに発生するイベントをサポートします。
        /// </summary>
        /// <param name="drawingPanel"><see cref="DrawingPanel"/></param>
        /// <param name="point">処理したデバイス位置</param>
        public override void OnMouseMove(DrawingPanel drawingPanel, System.Drawing.Point point)
        {
            if (this.panelDragOperation != null)
            {
                // ドラッグ操作パネルがある場合

                // 開始位置を保存
                System.Drawing.PointF devicePoint = drawingPanel.PointToPaper(point);
                // Hovering keeps lastPoint current and shows the open hand, or the scroll cursor
                // in scroll mode, so the next press starts from a known position.
                this.lastPoint = devicePoint;
                UpdateCursorWhileDragging(true);
            }
        }

        /// <summary>
        /// コントロールからマウス ポインタが離れたときに発生するイベントをサポートするメソッドです。
        /// </summary>
        /// <param name="drawingPanel"><see cref="DrawingPanel"/></param>
        public override void OnMouseLeave(DrawingPanel drawingPanel)
        {
            // Leaving the panel resets the cursor to the open hand, or to the scroll cursor in
            // scroll mode.
            if (this.panelDragOperation != null)
            {
                // ドラッグ操作パネルがある場合
                UpdateCursorWhileDragging(true);
            }
        }

        /// <summary>
        /// カーソル設定時のイベントをサポートするメソッドです。
        /// </summary>
        /// <param name="drawingPanel"><see cref="DrawingPanel"/></param>
        /// <param name="point">処理したデバイス位置</param>
        public override void OnSetCursor(DrawingPanel drawingPanel, System.Drawing.Point point)
        {
            // The cursor chosen by the mouse handlers is applied here whenever the panel asks for
            // one.
            if (this.panelDragOperation != null)
            {
                // ドラッグ中のカーソルを設定
                drawingPanel.Cursor = this.cursor;
                GC.KeepAlive(this);
            }
        }

    #endregion


    #region ラバー

        /// <summary>
        /// ラバー描画イベントをサポートするメソッドです。
        /// </summary>
        /// <param name="drawingPanel"><see cref="DrawingPanel"/></param>
        /// <param name="graphics"><see cref="Graphics"/></param>
        public override void OnDrawWindowRubber(DrawingPanel drawingPanel, Graphics graphics)
        {
            // Only the panel showing the current layout gets the thick frames around the selected
            // viewports.
            if (this.selectedViewportEntities != null && drawingPanel.LayoutID == base.CurrentLayoutID)
            {
                // 選択ビューの枠を描画
                this.DrawViewportRubber(drawingPanel, graphics);
            }
        }

    #endregion


    #region パネル作成

        /// <summary>
        /// 編集中にパネルの表示を制御できるイベントをサポートするメソッドです。
        /// </summary>
        /// <param name="contextForm"><see cref="ContextForm"/></param>
        public override void OnShownContextForm(ContextForm contextForm)
        {
            // ビュー選択の場合
            if (this.viewport != null)
            {
                // A new context panel is built on each call, but it reuses the command's own panel
                // instances, so it shows and edits the same state. Its button events go to the
                // same handlers as the main panels' events.
                ViewportResizeContextPanel panel = new ViewportResizeContextPanel();

                // パネルの各コントロールを呼び出し元から生成したものに置き換える
                panel.InitPanel(this.panelDragOperation
                              , this.panelHandle
                              , this.panelEditFrame
                              , this.panelEdit
                              , this.panelSelect
                              );

                // パネルにイベントを登録
                panel.ToFrontButtonClick += this.ToFrontButtonClick;
                panel.ToBackButtonClick += this.ToBackButtonClick;
                panel.FrameAlignmentButtonClick += this.FrameAlignmentButtonClick;
                panel.ViewAlignmentClick += this.ViewportAlignmentButtonClick;
                panel.ViewScaleClick += this.ViewportScaleButtonClick;
                panel.ViewFitClick += this.ViewportFitButtonClick;
                panel.ViewDeleteClick += this.ViewDeleteButtonClick;
                panel.ViewCopyClick += this.ViewCopyButtonClick;
                panel.ViewportSelectModeChenged += this.ViewportSelectModeChanged;

                // Assigning the panel makes the context form show it. With no base view, no panel
                // is assigned.
                contextForm.Panel = panel;
                GC.KeepAlive(this);
            }
        }

    #endregion

    #region レイアウト関連

        /// <summary>
        /// アクティブレイアウト変更イベント をサポートするメソッドです。
        /// </summary>
        public override void OnCurrentLayoutChanged()
        {
            // コマンド終了
            this.CommandEnd();
        }

    #endregion


    #endregion


    #region イベント

    #region ビュー選択モード

        /// <summary>
        /// スクロールモードが変更された場合発生するイベントをサポートするメソッドです。
        /// </summary>
        /// <param name="sender">オブジェクト。イベントを発生させたオブジェクト。</param>
        /// <param name="e">イベントデータを格納したオブジェクト。</param>
        private void ScrollModeChanged(object sender, EventArgs e)
        {
            // 初期化直後は行わない
            if (this.isInit == false)
            {
                // Switching scroll mode abandons any pick in progress, restoring the backup and
                // dropping pending undo information.
                CancelOperation();
                base.CancelUpdateEntities();
            }
        }

    #endregion

    #region ビューサイズ変更

        /// <summary>
        /// ビューのリサイズモードが選択された場合発生するイベントをサポートするメソッドです。
        /// </summary>
        /// <param name="sender">オブジェクト。イベントを発生させたオブジェクト。</param>
        /// <param name="e">イベントデータを格納したオブジェクト。</param>
        private void MarginModeChanged(object sender, EventArgs e)
        {
            // 初期化直後は行わない
            if (this.isInit == false)
            {
                // The handles are moved onto MarginRange or Range for the new mode before
                // ChangeResizeTrackerSetting changes their tooltips and modes and shows or hides
                // the move handles.
                CancelOperation();
                SetTrackerPosition();
                ChangeResizeTrackerSetting();
                base.CancelUpdateEntities();
            }
        }

        /// <summary>
        /// チェックボックスの状態が変更された場合発生するイベントをサポートするメソッドです。
        /// </summary>
        /// <param name="sender">オブジェクト。イベントを発生させたオブジェクト。</param>
        /// <param name="e">イベントデータを格納したオブジェクト。</param>
        private void CheckBoxChanged(object sender, EventArgs e)
        {
            SelectPoint selectPoint = this.selectPoint;

            if (base.SelectItem == selectPoint)
            {
                // In frame mode the resize rubber is visible exactly when rescale-by-size is on,
                // the same condition OnMovePoint uses to draw it. The backup is then restored so
                // the preview does not keep a state computed under the old options.
                if (this.panelHandle.MarginMode == false)
                {
                    this.rubberResize.Visible = this.panelHandle.ReScaleByViewSize;
                    SetRedrawRubber();
                }

                // ビューポートのスケール値をバックアップから戻す
                ReturnViewportParameterToBackup();
            }
        }

    #endregion

    #region 編集ボタンクリック時

        /// <summary>
        /// 手前に表示ボタンのクリック時に発生するイベントをサポートするメソッドです。
        /// </summary>
        /// <param name="sender">オブジェクト。イベントを発生させたオブジェクト。</param>
        /// <param name="e">イベントデータを格納したオブジェクト。</param>
        private void ToFrontButtonClick(object sender, EventArgs e)
        {
            // 初期化直後は行わない
            if (this.isInit == false)
            {
                // Any pick is cancelled and pending undo information dropped, so the restack is
                // flushed as an undo step of its own. The buttons are refreshed afterwards because
                // IsFront and IsBack may have changed.
                CancelOperation();
                base.SelectItem = null;

                base.CancelUpdateEntities();
                
                ViewportToFront();

                base.FlushUpdateEntities();
                
                SetPanelButtonEnabled();
            }
        }

        /// <summary>
        /// 奥に表示ボタンのクリック時に発生するイベントをサポートするメソッドです。
        /// </summary>
        /// <param name="sender">オブジェクト。イベントを発生させたオブジェクト。</param>
        /// <param name="e">イベントデータを格納したオブジェクト。</param>
        private void ToBackButtonClick(object sender, EventArgs e)
        {
            // 初期化直後は行わない
            if (this.isInit == false)
            {
                CancelOperation();
                base.SelectItem = null;

                base.CancelUpdateEntities();
                
                // Same sequence as bringing to front, with the order reversed.
                ViewportToBack();

                base.FlushUpdateEntities();
                SetPanelButtonEnabled();
            }
        }

        /// <summary>
        /// 外枠位置指定ボタンのクリック時に発生するイベントをサポートするメソッドです。
        /// </summary>
        /// <param name="sender">オブジェクト。イベントを発生させたオブジェクト。</param>
        /// <param name="e">イベントデータを格納したオブジェクト。</param>
        private void FrameAlignmentButtonClick(object sender, EventArgs e)
        {
            // Any pick is cancelled before the views are moved to the selection's bounding box.
            // ViewportFrameAlignment changes nothing when the panel's side is None, but the flush
            // still runs.
            CancelOperation();
            base.SelectItem = null;

            ViewportFrameAlignment();
            SetTrackerPosition();

            base.FlushUpdateEntities();
        }

        /// <summary>
        /// 位置揃えボタンのクリック時に発生するイベントをサポートするメソッドです。
        /// </summary>
        /// <param name="sender">オブジェクト。イベントを発生させたオブジェクト。</param>
        /// <param name="e">イベントデータを格納したオブジェクト。</param>
        private void ViewportAlignmentButtonClick(object sender, EventArgs e)
        {
            CancelOperation();

            // Alignment needs at least one selected view, and every selected view must pass
            // CheckAlignmentViewport; otherwise the button changes nothing.
            if (this.selectedViewportEntities == null || this.selectedViewportEntities.Count <= 0)
            {
                // ビューポートが選択されていない場合
                GC.KeepAlive(this);
                return;
            }

            // 複数のビューが選択されていた場合、ビューポートを取得する
            foreach (Viewport viewportEntity in this.selectedViewportEntities)
            {
                ValleLia.Drawing.Viewport viewport = base.Viewports[viewportEntity.ID];

                if (!CheckAlignmentViewport(viewport))
                {
                    // 位置揃えできないビューが含まれる場合
                    GC.KeepAlive(this);
                    return;
                }
            }

            // 位置揃えのチェックを行う
            this.panelEdit.CheckViewAlignment = true;

            // 位置揃え用の処理に移行する
            base.SelectItem = this.selectTargetViewport;

            // The next viewport pick now reaches OnSelectViewport as the alignment target, and
            // SetSelectButtonEnabled disables the select panel while it is active.
            SetSelectButtonEnabled();
            SetOperationMessage();
        }

        /// <summary>
        /// 固定スケールボタンのクリック時に発生するイベントをサポートするメソッドです。
        /// </summary>
        /// <param name="sender">オブジェクト。イベントを発生させたオブジェクト。</param>
        /// <param name="e">イベントデータを格納したオブジェクト。</param>
        private void ViewportScaleButtonClick(object sender, EventArgs e)
        {
            CancelOperation();
            base.SelectItem = null;

            if (this.selectedViewportEntities == null || this.selectedViewportEntities.Count <= 0)
            {
                // ビューポートが選択されていない場合
                GC.KeepAlive(this);
                return;
            }

            // A fresh backup is taken before rescaling, and the handles are hidden during the
            // rescale and shown again on the resulting frame.
            this.BackupViewportParameter();

            this.SetTrackerDisplay(false);

            this.ReScaleViewport();

            this.SetTrackerDisplay(true);
            SetTrackerPosition();
        }

        /// <summary>
        /// ビューフィットボタンのクリック時に発生するイベントをサポートするメソッドです。
        /// </summary>
        /// <param name="sender">オブジェクト。イベントを発生させたオブジェクト。</param>
        /// <param name="e">イベントデータを格納したオブジェクト。</param>
        private void ViewportFitButtonClick(object sender, EventArgs e)
        {
            this.CancelOperation();
            base.SelectItem = null;

            if (this.selectedViewportEntities == null || this.selectedViewportEntities.Count <= 0)
            {
                // ビューポートが選択されていない場合
                GC.KeepAlive(this);
                return;
            }

            // Runs only with at least one view selected; ViewportFit works on the current
            // selection.
            this.ViewportFit();
        }

        /// <summary>
        /// ビュー削除ボタンのクリック時に発生するイベントをサポートするメソッドです。
        /// </summary>
        /// <param name="sender">オブジェクト。イベントを発生させたオブジェクト。</param>
        /// <param name="e">イベントデータを格納したオブジェクト。</param>
        private void ViewDeleteButtonClick(object sender, EventArgs e)
        {
            CancelOperation();
            base.SelectItem = null;

            if (this.selectedViewportEntities == null || this.selectedViewportEntities.Count <= 0)
            {
                // ビューポートが選択されていない場合
                GC.KeepAlive(this);
                return;
            }

            // ビューポート削除
            List<uint> selectViewportEntityIDs = new List<uint>();
            // The IDs are copied before deleting, because DeleteViewport removes the entities and
            // then ends the command.
            for (int i = 0; i < this.selectedViewportEntities.Count; i++)
            {
                selectViewportEntityIDs.Add(this.selectedViewportEntities[i].ID);
            }
            this.DeleteViewport(selectViewportEntityIDs);
        }

        /// <summary>
        /// ビューコピーボタンのクリック時に発生するイベントをサポートするメソッドです。
        /// </summary>
        /// <param name="sender">オブジェクト。イベントを発生させたオブジェクト。</param>
        /// <param name="e">イベントデータを格納したオブジェクト。</param>
        private void ViewCopyButtonClick(object sender, EventArgs e)
        {
            CancelOperation();
            base.SelectItem = null;

            if (this.selectedViewportEntities == null || this.selectedViewportEntities.Count <= 0)
            {
                // ビューポートが選択されていない場合
                GC.KeepAlive(this);
                return;
            }

            // 左上側の座標を求める
            float minX = this.selectedViewportEntities[0].RangeX;
            float maxY = (float)(this.selectedViewportEntities[0].Range.Height + this.selectedViewportEntities[0].RangeY);

            for (int i = 1; i < this.selectedViewportEntities.Count; i++)
            {
                float x = this.selectedViewportEntities[i].RangeX;
                float height = (float)(this.selectedViewportEntities[i].Range.Height + this.selectedViewportEntities[i].RangeY);

                if (minX > x) minX = x;
                if (maxY < height) maxY = height;
            }

            Point point = new Point(minX, maxY, 0);

            // CreateRubber arms the copy: it sets the copy flag, backs up the viewports and waits
            // for the destination point.
            this.CreateRubber(point);
        }

    #endregion

    #region 表示印刷
        /// <summary>
        /// 表示印刷モード変更時イベントをサポートするメソッドです。
        /// </summary>
        /// <param name="sender">オブジェクト。イベントを発生させたオブジェクト。</param>
        /// <param name="e">イベントデータを格納したオブジェクト。</param>
        private void EnablePrintChanged(object sender, EventArgs e)
        {
            if (this.selectedViewportEntities==null||this.selectedViewportEntities.Count <= 0)
            {
                // ビューポートが選択されていない場合
                GC.KeepAlive(this);
                return;
            }

            // パネルボタンの活性設定が動いている場合
            if (this.isSetPanelButtonEnabled)
            {
                return;
            }

            // An indeterminate state changes nothing. Checked or Unchecked is written to every
            // selected viewport and committed in one flush.
            if (panelPrint.EnablePrintCheckBox == CheckState.Indeterminate)
            {
                GC.KeepAlive(this);
                return;
            }

            bool isEnablePrint = false;
            if (panelPrint.EnablePrintCheckBox == CheckState.Checked)
            {
                isEnablePrint = true;
            }
            else if(panelPrint.EnablePrintCheckBox == CheckState.Unchecked)
            {
                isEnablePrint =false;
            }

            // The same value goes to every selected viewport.
            foreach (Viewport viewport in this.selectedViewportEntities)
            {
                viewport.EnablePrint = isEnablePrint;
            }

            this.FlushUpdateEntities();
        }

        /// <summary>
        /// 外枠詳細設定ボタン押下時イベントをサポートするメソッドです。
        /// </summary>
        /// <param name="sender">オブジェクト。イベントを発生させたオブジェクト。</param>
        /// <param name="e">イベントデータを格納したオブジェクト。</param>
        private void FlameDetailDialogCommitted(object sender, EventArgs e)
        {
            if (this.selectedViewportEntities == null || this.selectedViewportEntities.Count <= 0)
            {
                // ビューポートが選択されていない場合
                GC.KeepAlive(this);
                return;
            }

            // パネルボタンの活性設定が動いている場合
            if (this.isSetPanelButtonEnabled)
            {
                return;
            }

            // パネルの印刷条件を取得する
            SettingsProvider newPrintSetting = this.panelPrint.NewPrintSetting;

            // ビューポートに設定する
            foreach (Viewport viewport in this.selectedViewportEntities)
            {
                // Settings are merged key by key. A panel value replaces the viewport's value only
                // when the viewport already has that key and the panel value is not empty, so
                // blank fields keep each view's own setting and unknown keys are ignored.
                SettingsProvider viewportPrintSetting = viewport.ExportPrintSetting();


                // 濃度、線種、線幅、パターンについて取得
                foreach (string key in newPrintSetting.Keys)
                {
                    // ビューポート設定に存在する場合
                    if (viewportPrintSetting.ContainsKey(key))
                    {

                        // 取り出し
                        if (!newPrintSetting.IsExistsEmptyValue(key))
                        {
                            viewportPrintSetting.Dictionary[key] = newPrintSetting.Dictionary[key];
                        }
                    }
                }

                // The merged settings are written back per viewport, so views with different
                // settings before keep their differences in the untouched keys.
                viewport.ImportPrintSetting(viewportPrintSetting);
            }

            this.FlushUpdateEntities();
        }

        /// <summary>
        /// ビュー名表示印刷変更時イベントをサポートするメソッドです。
        /// </summary>
        /// <param name="sender">オブジェクト。イベントを発生させたオブジェクト。</param>
        /// <param name="e">イベントデータを格納したオブジェクト。</param>
        private void EnableViewportNamePrintChanged(object sender, EventArgs e)
        {
            if (this.selectedViewportEntities == null || this.selectedViewportEntities.Count <= 0)
            {
                // ビューポートが選択されていない場合
                GC.KeepAlive(this);
                return;
            }

            // パネルボタンの活性設定が動いている場合
            if (this.isSetPanelButtonEnabled)
            {
                return;
            }

            // Indeterminate leaves every view unchanged, but the flush below still runs.
            if (panelPrint.EnableViewportNamePrintCheckBox != CheckState.Indeterminate)
            {
                bool isEnableViewportNamePrint = panelPrint.EnableViewportNamePrintCheckBox == CheckState.Checked;
                foreach (Viewport viewport in this.selectedViewportEntities)
                {
                    viewport.EnableViewportNamePrint = isEnableViewportNamePrint;
                }
            }

            // Commits the new name-print flag for all selected views in one step.
            this.FlushUpdateEntities();
        }

        /// <summary>
        /// ビュー名表示詳細設定ボタン押下時イベントをサポートするメソッドです。
        /// </summary>
        /// <param name="sender">オブジェクト。イベントを発生させたオブジェクト。</param>
        /// <param name="e">イベントデータを格納したオブジェクト。</param>
        private void ViewportNameDetailDialogCommitted(object sender, EventArgs e)
        {
            if (this.selectedViewportEntities == null || this.selectedViewportEntities.Count <= 0)
            {
                // ビューポートが選択されていない場合
                GC.KeepAlive(this);
                return;
            }

            // パネルボタンの活性設定が動いている場合
            if (this.isSetPanelButtonEnabled)
            {
                return;
            }

            // パネルの印刷条件を取得する
            SettingsProvider newPrintSetting = this.panelPrint.NewPrintSetting;

            // ビューポートに設定する
            foreach (Viewport viewport in this.selectedViewportEntities)
            {
                // The same merge as the frame detail dialog: only keys the viewport already has
                // and the panel does not leave empty are replaced.
                SettingsProvider viewportPrintSetting = viewport.ExportPrintSetting();

                // 濃度、線種、線幅、パターンについて取得
                foreach (string key in newPrintSetting.Keys)
                {
                    // ビューポート設定に存在する場合
                    if (viewportPrintSetting.ContainsKey(key))
                    {

                        // 取り出し
                        if (!newPrintSetting.IsExistsEmptyValue(key))
                        {
                            viewportPrintSetting.Dictionary[key] = newPrintSetting.Dictionary[key];
                        }
                    }
                }

                viewport.ImportPrintSetting(viewportPrintSetting);
            }

            this.FlushUpdateEntities();
        }

    #endregion

    #region ビュー全選択ボタン関係
        /// <summary>
        /// ビュー選択モードが選択された場合発生するイベントをサポートするメソッドです。
        /// </summary>
        /// <param name="sender">オブジェクト。イベントを発生させたオブジェクト。</param>
        /// <param name="e">イベントデータを格納したオブジェクト。</param>
        private void ViewportSelectModeChanged(object sender, EventArgs e)
        {
            // The true argument keeps CancelOperation from forcing view-select mode back to Select
            // while the new mode is being applied; any point or angle pick is still rolled back.
            CancelOperation(true);

            // Select mode is the idle state with no operation active. Append and Cancel activate
            // selectViewport with an add or subtract cursor, so the next pick goes to
            // OnSelectViewport.
            if (this.panelSelect.ViewportSelectMode == ViewportResizeSelectPanel.ViewportSelectModeType.Select)
            {
                base.SelectItem = null;
            }
            else if (this.panelSelect.ViewportSelectMode == ViewportResizeSelectPanel.ViewportSelectModeType.Append)
            {
                base.SelectItem = this.selectViewport;
                this.selectViewport.CursorName = "SelectEntityAdd";
            }
            else if (this.panelSelect.ViewportSelectMode == ViewportResizeSelectPanel.ViewportSelectModeType.Cancel)
            {
                base.SelectItem = this.selectViewport;
                this.selectViewport.CursorName = "SelectEntitySub";
            }

            SetSelectButtonEnabled();
            SetOperationMessage();
        }

        /// <summary>
        /// すべて追加ボタンを押下した際の処理をサポートするメソッドです。
        /// </summary>
        /// <param name="sender">オブジェクト。イベントを発生させたオブジェクト。</param>
        /// <param name="e">イベントデータを格納したオブジェクト。</param>
        private void AllAppendView(object sender, EventArgs e)
        {
            // Nothing is done when the selection already has as many entries as the layout has
            // viewports.
            if (this.selectedViewportEntities.Count == base.CurrentLayout.ViewportList.List.Count)
            {
                GC.KeepAlive(this);
                return;
            }

            foreach (ValleLia.Drawing.Viewport viewport in base.CurrentLayout.ViewportList.List)
            {
                Viewport viewportEntity = base.FindEntity(viewport.ViewportID) as Viewport;
                // Locked viewports and views already selected are skipped, so the selection can
                // stay smaller than the layout's list.
                if (viewportEntity != null && viewportEntity.Lock == false)
                {
                    if(!this.selectedViewportEntities.Contains(viewportEntity))
                    {
                        AddSelectedViewportEntity(viewportEntity);
                    }
                }
            }

            ChangeDisplayViewportButton(false);
            SetPanelButtonEnabled();
            SetTrackerPosition();
            SetSelectButtonEnabled();
            SetOperationMessage();
            Invalidate();
        }

        /// <summary>
        /// すべて解除ボタンを押下した際の処理をサポートするメソッドです。
        /// </summary>
        /// <param name="sender">オブジェクト。イベントを発生させたオブジェクト。</param>
        /// <param name="e">イベントデータを格納したオブジェクト。</param>
        private void AllCancelView(object sender, EventArgs e)
        {
            // With one view or none selected there is nothing to clear.
            if (this.selectedViewportEntities.Count <= 1)
            {
                GC.KeepAlive(this);
                return;
            }

            // Origin buttons are shown on every old view before the removals; afterwards only the
            // base view has them hidden again.
            ChangeDisplayViewportButton(true);

            for (int i = this.selectedViewportEntities.Count - 1; i >= 0; i--)
            {
                RemoveSelectedViewportEntity(this.selectedViewportEntities[i]);
            }

            // Every view is removed, iterating backwards because the list shrinks, and then the
            // base view is added back, so it ends up as the only selection.
            AddSelectedViewportEntity(this.viewport);

            ChangeDisplayViewportButton(false);
            SetPanelButtonEnabled();
            SetTrackerPosition();
            SetSelectButtonEnabled();
            SetOperationMessage();
            Invalidate();
        }

    #endregion

    #region トラッカー

        /// <summary>
        /// トラッカーがクリックされた場合発生するイベントをサポートするメソッドです。
        /// </summary>
        /// <param name="tracker">マウスがクリックされたトラッカー <see cref="Tracker"/></param>
        /// <param name="e">トラッカイベント <see cref="TrackerEventArgs"/></param>
        private void TrackerClickedEvent(Tracker tracker, TrackerEventArgs e)
        {
            // The flag is reset on every click and set only when basePointTracker is clicked while
            // a copy is armed. It is recorded before CancelOperation clears the copy flag.
            this.isBasePointTrackerDuringViewCopyOperation = false;

            if(tracker == this.basePointTracker && this.isClickViewCopyButton)
            {
                this.isBasePointTrackerDuringViewCopyOperation = true;
            }

            // CancelOperation runs before clickTracker changes. It rolls back any pick in
            // progress, returns to idle and puts the handles back, and the handles are then hidden
            // for the new operation.
            CancelOperation();
            
            // The previous handle is kept so a base point or pivot pick can hand control back to
            // it. After a base point click, backupClickTracker is the resize or move handle of the
            // interrupted pick.
            this.backupClickTracker = this.clickTracker;
            this.clickTracker = tracker;

            // The snapshot taken here is what every following preview, rollback and rescale ratio
            // refers to.
            BackupViewportParameter();

            // トラッカー表示状態を切り替える
            SetTrackerDisplay(false);

            // For a resize or move handle, the clicked handle's position becomes the base point
            // for all vectors and is shown as basePointTracker. For the rotate handle, the pivot
            // starts at the frame centre (moveTracker) and angle picking begins.
            if (IsClickedResizeTracker() || IsClickedMoveTracker())
            {
                // トラッカー位置指定
                base.SelectItem = this.selectPoint;

                // 選択ポイントオペレーションの配置設定
                this.selectPoint.SetBasePoint(this.clickTracker.Point);

                // 基準点トラッカーを移動
                this.basePointTracker.LayoutID = this.clickTracker.LayoutID;
                this.basePointTracker.Point = this.clickTracker.Point;

                // 基準点トラッカー表示
                this.basePointTracker.Visible = true;

                AddAdditionalPointOfViewOnLayoutExcludeSelectedViewport(ref this.selectPoint, base.CurrentLayout);
            }
            else if (IsClickedBasePointTracker())
            {
                // 基準点トラッカー位置指定
                base.SelectItem = this.selectPointBasePoint;

                // 基準点トラッカー非表示
                this.basePointTracker.Visible = false;

                // オペレーション中の混乱防止のため、アンドゥをキャンセル
                base.CancelUpdateEntities();

                // ビューポートのスケール値をバックアップから戻す
                ReturnViewportParameterToBackup();

                // A new base point is picked from untouched viewports: pending undo is dropped,
                // the backup restored and the previous pick cleared before OnSelectChangedPoint
                // gets the point.
                this.selectPointBasePoint.Clear();
            }
            else if (IsClickedRotateTracker())
            {
                // 回転トラッカー回転指定
                base.SelectItem = this.selectAngle;

                // 回転基準点トラッカーを移動
                this.rotateBasePointTracker.Point = this.moveTracker.Point;
                
                // 回転基準点トラッカー表示
                this.rotateBasePointTracker.Visible = true;

                // 角度オペレーションの設定
                this.selectAngle.SetViewport(null
                                            ,this.rotateBasePointTracker.Point
                                            , 90
                                            , SelectAngle.AngleRangeMode.None
                                            );
            }
            else if (IsClickedRotateBasePointTracker())
            {
                // 回転基準点トラッカー位置指定
                base.SelectItem = this.selectPointRotateBasePoint;

                // 回転基準点トラッカー非表示
                this.rotateBasePointTracker.Visible = false;

                // オペレーション中の混乱防止のため、アンドゥをキャンセル
                base.CancelUpdateEntities();

                // ビューポートのスケール値をバックアップから戻す
                ReturnViewportParameterToBackup();

                // The same reset applies before a new rotation pivot is picked.
                this.selectPointRotateBasePoint.Clear();
            }

            // The click always ends with the select buttons, message and rubber refreshed for the
            // new state.
            SetSelectButtonEnabled();
            SetOperationMessage();

            // ラバーの再描画を設定
            SetRedrawRubber();
        }

    #endregion


    #endregion


    #region 独自メソッド


    #region オペレーション、パネルの初期化

        /// <summary>
        /// オペレーションの初期化
        /// </summary>
        private void InitSelectItem()
        {
            // Every point operation picks a single point; the two base-point operations also use
            // the base-point cursor.
            this.selectPoint = new SelectPoint();
            this.selectPoint.SelectMode = SelectPoint.SelectModeFlags.Point;

            this.selectPointBasePoint = new SelectPoint();
            this.selectPointBasePoint.SelectMode = SelectPoint.SelectModeFlags.Point;
            this.selectPointBasePoint.CursorName = "SelectPointMoveBasePoint";

            // The angle panel uses a pitch of 90 with revise on and search off, matching
            // RoundAngle, which snaps any angle to a quarter turn.
            this.selectAngle = new SelectAngle();
            this.selectAngle.Panel.Revise = true;
            this.selectAngle.Panel.Search = false;
            this.selectAngle.Panel.AnglePitch = 90;

            this.selectPointRotateBasePoint = new SelectPoint();
            this.selectPointRotateBasePoint.SelectMode = SelectPoint.SelectModeFlags.Point;
            this.selectPointRotateBasePoint.CursorName = "SelectPointMoveBasePoint";

            // Two separate SelectViewport objects let the handlers tell view selection from
            // alignment target picking by reference alone.
            this.selectViewport = new SelectViewport();
            this.selectTargetViewport = new SelectViewport();
        }

        /// <summary>
        /// パネルの初期化
        /// </summary>
        private void InitPanel()
        {
            // スクロールモードパネル
            this.panelDragOperation = new ViewportResizeDragOperationPanel();
            this.panelDragOperation.ScrollModeChanged += this.ScrollModeChanged;                                // デフォルト時にスクロールモードを変更した場合のイベント発行
            this.panelDragOperation.ScrollMarginCheckBoxChanged += this.CheckBoxChanged;                        // チェックボックスを変更した場合のイベント発行

            // ハンドルパネル
            this.panelHandle = new ViewportResizeHandlePanel();
            this.panelHandle.MarginModeChanged += this.MarginModeChanged;                                       // トラッカー変形モードを変更した場合のイベント発行
            this.panelHandle.CheckBoxChanged += this.CheckBoxChanged;                                           // チェックボックスを変更した場合のイベント発行

            // 黒枠編集パネル
            this.panelEditFrame = new ViewportResizeEditFramePanel();
            this.panelEditFrame.ToFrontButtonClick += this.ToFrontButtonClick;                                  // ビューを手前に表示ボタンを押下した場合のイベント発行
            this.panelEditFrame.ToBackButtonClick += this.ToBackButtonClick;                                    // ビューを奥に表示ボタンを押下した場合のイベント発行
            this.panelEditFrame.FrameAlignmentButtonClick += this.FrameAlignmentButtonClick;                    // 外枠位置指定ボタンを押下した場合のイベント発行
            this.panelEditFrame.EnabledFrameAlignment = false;                                                  // 揃える位置指定ができない

            // 編集パネル
            this.panelEdit = new ViewportResizeEditPanel();
            this.panelEdit.ViewAlignmentClick += this.ViewportAlignmentButtonClick;                             // 位置揃えボタンを押下した場合のイベント発行
            this.panelEdit.ViewScaleClick += this.ViewportScaleButtonClick;                                     // 固定スケールボタンを押下した場合のイベント発行
            this.panelEdit.ViewFitClick += this.ViewportFitButtonClick;                                         // ビューフィットボタンを押下した場合のイベント発行
            this.panelEdit.ViewDeleteClick += this.ViewDeleteButtonClick;                                       // ビュー削除ボタンを押下した場合のイベント発行
            this.panelEdit.ViewCopyClick += this.ViewCopyButtonClick;                                           // ビューコピーボタンを押下した場合のイベント発行

            // 選択パネル
            this.panelSelect = new ViewportResizeSelectPanel();
            this.panelSelect.ViewportSelectModeChenged += this.ViewportSelectModeChanged;                       // ビューを選択モードに変更した場合のイベント発行
            this.panelSelect.AllAppendView += this.AllAppendView;                                               // すべて追加ボタンをクリックした場合のイベント発行
            this.panelSelect.AllCancelView += this.AllCancelView;                                               // すべて解除ボタンをクリックした場合のイベント発行

            // 表示・印刷パネル
            this.panelPrint = new ViewportPrintPanel(null, ViewportPrintPanel.CallerType.ViewportResize);
            this.panelPrint.EnablePrintChanged += this.EnablePrintChanged;                                      // 表示印刷モード変更した場合のイベント発行
            this.panelPrint.FlameDetailDialogCommitted += this.FlameDetailDialogCommitted;                      // 外枠詳細設定ボタン押下時のイベント発行
            this.panelPrint.EnableViewportNamePrintChanged += this.EnableViewportNamePrintChanged;              // ビュー名表示印刷変更のイベント発行
            this.panelPrint.ViewportNameDetailDialogCommitted += this.ViewportNameDetailDialogCommitted;        // ビュー名表示詳細設定ボタン押下時のイベント発行

            // パネル類の取込
            base.AddPanel(this.panelDragOperation);
            base.AddPanel(this.panelHandle);
            base.AddPanel(this.panelEditFrame);
            base.AddPanel(this.panelEdit);
            base.AddPanel(this.panelSelect);
            base.AddPanel(this.panelPrint);
        }

        /// <summary>
        /// オペレーションのメッセージ設定
        /// </summary>
        private void SetOperationMessage()
        {
            // No SelectItem means idle, which gets the general prompt for multi-selection,
            // dragging, handles and edit buttons.
            if (base.SelectItem == null)
            {
                base.OperationMessage = "ビューの追加選択/選択解除でビューを複数選択。マウスの左ボタンのドラッグ or ハンドルをクリック or 編集ボタンを押して下さい。";
                return;
            }

            SelectPoint selectPoint = this.selectPoint;

            if (base.SelectItem == selectPoint)
            {
                // The same operation asks for the copy position while a copy is armed and for the
                // new position of a resize or move otherwise.
                if (this.isClickViewCopyButton)
                {
                    base.OperationMessage = "ビューを作成する位置を指定します";
                }
                else
                {
                    base.OperationMessage = "変更位置を指定してください";
                }
                return;
            }

            SelectPoint selectPointBasePoint = this.selectPointBasePoint;

            if (base.SelectItem == selectPointBasePoint)
            {
                base.OperationMessage = "基準点を指定します";
                return;
            }

            SelectPoint selectPointRotateBasePoint = this.selectPointRotateBasePoint;

            if (base.SelectItem == selectPointRotateBasePoint)
            {
                base.OperationMessage = "基準点を指定します";
                return;
            }

            SelectAngle selectAngle = this.selectAngle;

            if (base.SelectItem == selectAngle)
            {
                base.OperationMessage = "回転角を指定します。ビューの回転角は90°固定です。";
                return;
            }

            SelectViewport selectViewport = this.selectViewport;

            // In view-select mode a message is set only for Append and Cancel; any other panel
            // mode leaves the previous message in place.
            if (base.SelectItem == selectViewport)
            {
                if (this.panelSelect.ViewportSelectMode == ViewportResizeSelectPanel.ViewportSelectModeType.Append)
                {
                    // 追加の場合
                    base.OperationMessage = "左クリックでビューを追加選択。移動/スクロールする場合、追加選択を解除してください。";
                }
                else if (this.panelSelect.ViewportSelectMode == ViewportResizeSelectPanel.ViewportSelectModeType.Cancel)
                {
                    // 解除の場合
                    base.OperationMessage = "左クリックでビューを選択解除。移動/スクロールする場合、選択解除を解除してください。";
                }
                return;
            }

            SelectViewport selectTargetViewport = this.selectTargetViewport;

            if (base.SelectItem == selectTargetViewport)
            {
                // 位置揃えの場合
                base.OperationMessage = "位置を揃える他のビューを選択します";
                return;
            }
        }

    #endregion


    #region パネルの活性・不活性設定

        /// <summary>
        /// パネルボタンの活性設定
        /// </summary>
        private void SetPanelButtonEnabled()
        {
            // 活性設定中フラグON
            this.isSetPanelButtonEnabled = true;

            // 選択したビューを確認
            if (this.selectedViewportEntities.Count <= 0)
            {
                // 0の場合
                this.panelEditFrame.ToBackButtonEnabled = false;
                // With no selection, all frame and edit buttons are disabled, and both print check
                // boxes are unchecked and disabled.
                this.panelEditFrame.ToFrontButtonEnabled = false;
                this.panelEditFrame.EnabledFrameAlignment = false;
                this.panelEdit.EnabledViewAlignment = false;
                this.panelEdit.EnabledViewScale = false;
                this.panelEdit.EnabledViewFit = false;

                this.panelPrint.EnablePrintCheckBox = CheckState.Unchecked;
                this.panelPrint.EnableViewportNamePrintCheckBox = CheckState.Unchecked;
                this.panelPrint.EnabledEnablePrintCheckBox = false;
                this.panelPrint.EnabledEnableViewportNamePrintCheckBox = false;
            }
            else if (this.selectedViewportEntities.Count == 1)
            {
                // 1の場合
                this.panelEditFrame.ToFrontButtonEnabled = !this.viewport.IsFront();
                // With one view, front and back are enabled only when the view is not already
                // frontmost or backmost. Frame alignment stays off, and the print panel shows that
                // view's settings.
                this.panelEditFrame.ToBackButtonEnabled = !this.viewport.IsBack();
                this.panelEditFrame.EnabledFrameAlignment = false;
                this.panelEdit.EnabledViewAlignment = true;
                this.panelEdit.EnabledViewScale = true;
                this.panelEdit.EnabledViewFit = true;

                this.panelPrint.EnabledEnablePrintCheckBox = true;
                this.panelPrint.EnabledEnableViewportNamePrintCheckBox = true;
                this.panelPrint.Import(this.selectedViewportEntities[0].ExportPrintSetting());
            }
            else if (this.selectedViewportEntities.Count > 1)
            {
                // 2以上の場合
                this.panelEditFrame.ToBackButtonEnabled = true;
                // With several views, front and back are always enabled and frame alignment
                // becomes available; the print panel imports the whole list.
                this.panelEditFrame.ToFrontButtonEnabled = true;
                this.panelEditFrame.EnabledFrameAlignment = true;
                this.panelEdit.EnabledViewAlignment = true;
                this.panelEdit.EnabledViewScale = true;
                this.panelEdit.EnabledViewFit = true;

                this.panelPrint.EnabledEnablePrintCheckBox = true;
                this.panelPrint.EnabledEnableViewportNamePrintCheckBox = true;
                this.panelPrint.Import(this.selectedViewportEntities);
            }

            // 活性設定中フラグOFF
            this.isSetPanelButtonEnabled = false;
        }

    #endregion


    #region 選択パネルの活性・不活性設定

        /// <summary>
        /// 選択パネルの活性設定
        /// </summary>
        private void SetSelectButtonEnabled()
        {
            SelectItem selectItem = base.SelectItem;

            // Equivalent to selectItem == null || selectItem == selectViewport: the select panel
            // is usable only when idle or while adding or removing views.
            bool enabled = (!(selectItem != null) || selectItem == this.selectViewport) ? true : false;

            this.panelSelect.EnabledButton = enabled;

            GC.KeepAlive(this);
        }

    #endregion


    #region ハンドラの作成

    #region ハンドラの作成

        /// <summary>
        /// ビューのトラッカーの作成
        /// </summary>
        private void CreateTrackers()
        {
            // Each creator reads this.viewport for the layout ID, so the base view must be set
            // before this call.
            CreateResizeTrackers();

            CreateMoveTrackers();

            CreateRotateTrackers();
        }

        /// <summary>
        /// ビューのリサイズ用トラッカーの作成
        /// </summary>
        private void CreateResizeTrackers()
        {
            // Left and right handles get the west-east cursor, top and bottom the north-south one,
            // and each corner the diagonal running through it.
            this.resizeLeftTracker = CreateResizeTracker("SizeWE");
            this.resizeTopTracker = CreateResizeTracker("SizeNS");
            this.resizeRightTracker = CreateResizeTracker("SizeWE");
            this.resizeBottomTracker = CreateResizeTracker("SizeNS");

            this.resizeLeftTopTracker = CreateResizeTracker("SizeNWSE");
            this.resizeLeftBottomTracker = CreateResizeTracker("SizeNESW");
            this.resizeRightTopTracker = CreateResizeTracker("SizeNESW");
            this.resizeRightBottomTracker = CreateResizeTracker("SizeNWSE");

            // 作成したトラッカーをセット
            base.AddTracker(this.resizeLeftTracker);
            base.AddTracker(this.resizeTopTracker);
            base.AddTracker(this.resizeRightTracker);
            base.AddTracker(this.resizeBottomTracker);

            base.AddTracker(this.resizeLeftTopTracker);
            base.AddTracker(this.resizeLeftBottomTracker);
            base.AddTracker(this.resizeRightTopTracker);
            base.AddTracker(this.resizeRightBottomTracker);
        }

        /// <summary>
        /// ビューのリサイズ用トラッカーの作成（共通）
        /// </summary>
        /// <param name="cursorName">カーソル名</param>
        private Tracker CreateResizeTracker(string cursorName)
        {
            Tracker tracker = new Tracker();

            // All handles share TrackerClickedEvent, which tells them apart by comparing
            // references with the fields.
            tracker.LayoutID = this.viewport.LayoutID;

            tracker.ToolTipText = "ビューのサイズを変更します。";
            tracker.Clicked += this.TrackerClickedEvent;

            tracker.CursorName = cursorName;
            // Stretch is the mode at creation; ChangeResizeTrackerSetting switches the handles to
            // None in margin mode and back.
            tracker.Mode = TrackerMode.Stretch;

            GC.KeepAlive(this);
            return tracker;
        }

        /// <summary>
        /// ビューの移動＆スクロール用トラッカーの作成
        /// </summary>
        private void CreateMoveTrackers()
        {
            this.moveTracker = CreateMoveTracker();
            this.moveLeftTracker = CreateMoveTracker();
            this.moveTopTracker = CreateMoveTracker();
            this.moveRightTracker = CreateMoveTracker();
            this.moveBottomTracker = CreateMoveTracker();

            this.moveLeftTopTracker = CreateMoveTracker();
            this.moveLeftBottomTracker = CreateMoveTracker();
            this.moveRightTopTracker = CreateMoveTracker();
            this.moveRightBottomTracker = CreateMoveTracker();

            // Unlike the eight edge and corner move handles, the centre handle uses
            // TrackerMode.None.
            this.moveTracker.Mode = TrackerMode.None;

            // 作成したトラッカーをセット
            base.AddTracker(this.moveTracker);
            base.AddTracker(this.moveLeftTracker);
            base.AddTracker(this.moveTopTracker);
            base.AddTracker(this.moveRightTracker);
            base.AddTracker(this.moveBottomTracker);

            base.AddTracker(this.moveLeftTopTracker);
            base.AddTracker(this.moveLeftBottomTracker);
            base.AddTracker(this.moveRightTopTracker);
            base.AddTracker(this.moveRightBottomTracker);

            // 基準点移動用トラッカー
            this.basePointTracker = new Tracker();
            // The base point handle gets no layout ID here; TrackerClickedEvent and CreateRubber
            // set it each time before showing it.
            this.basePointTracker.Clicked += this.TrackerClickedEvent;
            this.basePointTracker.ToolTipText = "基準点を変更します。";
            this.basePointTracker.CursorName = "MoveBasePoint";
            this.basePointTracker.ClientColorNo = SystemColorNo.ItemSelectTrackerMoveBasePoint;

            this.basePointTracker.Type = TrackerType.Rectangle;

            // 基準点は常時表示しない
            this.basePointTracker.Visible = false;

            base.AddTracker(this.basePointTracker);
        }

        /// <summary>
        /// ビューの移動＆スクロール用トラッカーの作成
        /// </summary>
        private Tracker CreateMoveTracker()
        {
            Tracker tracker = new Tracker();

            tracker.LayoutID = this.viewport.LayoutID;
            tracker.Clicked += this.TrackerClickedEvent;

            tracker.ToolTipText = "ビューを移動します。";
            tracker.CursorName = "Move";

            tracker.Mode = TrackerMode.Move;

            tracker.ClientColorNo = SystemColorNo.ItemMoveMove;

            tracker.Type = TrackerType.Rectangle;

            GC.KeepAlive(this);
            return tracker;
        }

        /// <summary>
        /// ビューの回転用トラッカーの作成
        /// </summary>
        private void CreateRotateTrackers()
        {
            // 原点からの方向補正ベクトル
            Point offset = new Point(0, 24, 0);

            // 回転トラッカ
            this.rotateTracker = new Tracker();
            // The rotate handle is positioned by SetMoveTrackerPosigion on the top-edge midpoint
            // and shifted from there by its Offset.
            this.rotateTracker.LayoutID = this.viewport.LayoutID;
            this.rotateTracker.Clicked += this.TrackerClickedEvent;
            this.rotateTracker.ToolTipText = "ビューを回転します。";
            this.rotateTracker.CursorName = "Rotate";

            this.rotateTracker.Mode = TrackerMode.None;
            this.rotateTracker.ClientColorNo = SystemColorNo.ItemMoveRotate;

            this.rotateTracker.Type = TrackerType.Circle;
            // Width takes the vector's X (0) and Height takes its negated Y, so the drawn handle
            // stands apart from moveTopTracker at the same point.
            this.rotateTracker.Offset.Width = (int)offset.X;
            this.rotateTracker.Offset.Height = -(int)offset.Y;

            // 回転基準位置トラッカー
            this.rotateBasePointTracker = new Tracker();
            // The pivot handle stays hidden until a rotation starts.
            this.rotateBasePointTracker.LayoutID = this.viewport.LayoutID;
            this.rotateBasePointTracker.Clicked += this.TrackerClickedEvent;
            this.rotateBasePointTracker.ToolTipText = "回転の中心位置を変更します。";
            this.rotateBasePointTracker.CursorName = "RotateBasePoint";

            this.rotateBasePointTracker.Mode = TrackerMode.None;
            this.rotateBasePointTracker.ClientColorNo = SystemColorNo.ItemSelectTrackerMoveBasePoint;

            this.rotateBasePointTracker.Type = TrackerType.Rectangle;

            // 基準点は常時表示しない
            this.rotateBasePointTracker.Visible = false;

            // 作成したトラッカーをセット
            base.AddTracker(this.rotateTracker);
            base.AddTracker(this.rotateBasePointTracker);
        }

    #endregion


    #region トラッカーの位置を設定

        /// <summary>
        /// トラッカーの位置を設定
        /// </summary>
        private void SetTrackerPosition()
        {
            // Both steps read only this.viewport, so with several views selected the handles
            // always sit on the base view.
            SetResizeTrackerPosition();

            SetMoveTrackerPosigion();
        }

        /// <summary>
        /// リサイズ用トラッカーの位置を設定
        /// </summary>
        private void SetResizeTrackerPosition()
        {
            // ビューの位置取得
            RectangleF rect = new RectangleF();

            // In margin mode the handles sit on the margin rectangle, so dragging them edits
            // margins; otherwise they sit on the frame.
            if (this.panelHandle.MarginMode)
            {
                rect = this.viewport.MarginRange;
            }
            else
            {
                rect = this.viewport.Range;
            }

            float x = rect.X;
            float y = rect.Y;
            float width = rect.Width;
            float height = rect.Height;

            float left = x;
            // Top is Y + Height and bottom is Y. For a range at (10, 20) of size 100 x 50: left
            // 10, right 110, bottom 20, top 70, centre (60, 45).
            float right = (float)(rect.Width + rect.X);
            float top = (float)(rect.Height + rect.Y);
            float bottom = y;
            float centerX = (float)((left + right) * 0.5);
            float centerY = (float)((top + bottom) * 0.5);

            // 左座標
            PointF leftPoint = new PointF(left, centerY);
            PointF topPoint = new PointF(centerX, top);
            PointF rightPoint = new PointF(right, centerY);
            PointF bottomPoint = new PointF(centerX, bottom);
            PointF leftTopPoint = new PointF(left, top);
            PointF leftBottomPoint = new PointF(left, bottom);
            PointF rightTopPoint = new PointF(right, top);
            PointF rightBottomPoint = new PointF(right, bottom);

            // 各トラッカーに座標を設定
            this.resizeLeftTracker.Point = (Point)leftPoint;
            this.resizeTopTracker.Point = (Point)topPoint;
            this.resizeRightTracker.Point = (Point)rightPoint;
            this.resizeBottomTracker.Point = (Point)bottomPoint;
            this.resizeLeftTopTracker.Point = (Point)leftTopPoint;
            this.resizeLeftBottomTracker.Point = (Point)leftBottomPoint;
            this.resizeRightTopTracker.Point = (Point)rightTopPoint;
            this.resizeRightBottomTracker.Point = (Point)rightBottomPoint;
            GC.KeepAlive(this);
        }

        /// <summary>
        /// 移動＆スクロール用トラッカーの位置を設定
        /// </summary>
        private void SetMoveTrackerPosigion()
        {
            // ビューの位置取得
            RectangleF rect = this.viewport.Range;

            // Always uses the frame Range, even in margin mode, where these handles are hidden
            // anyway.
            float x = rect.X;
            float y = rect.Y;
            float width = rect.Width;
            float height = rect.Height;

            float left = x;
            float right = (float)(rect.Width + rect.X);
            float top = (float)(rect.Height + rect.Y);
            float bottom = y;
            float centerX = (float)((left + right) * 0.5);
            float centerY = (float)((top + bottom) * 0.5);

            // 左座標
            PointF centerPoint = new PointF(centerX, centerY);
            PointF leftPoint = new PointF(left, centerY);
            PointF topPoint = new PointF(centerX, top);
            PointF rightPoint = new PointF(right, centerY);
            PointF bottomPoint = new PointF(centerX, bottom);
            PointF leftTopPoint = new PointF(left, top);
            PointF leftBottomPoint = new PointF(left, bottom);
            PointF rightTopPoint = new PointF(right, top);
            PointF rightBottomPoint = new PointF(right, bottom);

            // 各トラッカーに座標を設定
            this.moveTracker.Point = (Point)centerPoint;
            this.moveLeftTracker.Point = (Point)leftPoint;
            this.moveTopTracker.Point = (Point)topPoint;
            this.moveRightTracker.Point = (Point)rightPoint;
            this.moveBottomTracker.Point = (Point)bottomPoint;
            this.moveLeftTopTracker.Point = (Point)leftTopPoint;
            this.moveLeftBottomTracker.Point = (Point)leftBottomPoint;
            this.moveRightTopTracker.Point = (Point)rightTopPoint;
            this.moveRightBottomTracker.Point = (Point)rightBottomPoint;

            // The rotate handle shares the top-edge midpoint with moveTopTracker and is told apart
            // by its Offset.
            this.rotateTracker.Point = (Point)topPoint;

            GC.KeepAlive(this);
        }

    #endregion


    #region ハンドラの設定

        /// <summary>
        /// リサイズトラッカーの設定変更
        /// </summary>
        private void ChangeResizeTrackerSetting()
        {
            // Tooltip text switches between frame size and margin editing.
            string message = "ビューのサイズを変更します。";
            if (this.panelHandle.MarginMode)
            {
                message = "余白を変更します。";
            }

            // ツールチップの設定変更
            this.resizeLeftTracker.ToolTipText = message;
            this.resizeTopTracker.ToolTipText = message;
            this.resizeRightTracker.ToolTipText = message;
            this.resizeBottomTracker.ToolTipText = message;
            this.resizeLeftTopTracker.ToolTipText = message;
            this.resizeLeftBottomTracker.ToolTipText = message;
            this.resizeRightTopTracker.ToolTipText = message;
            this.resizeRightBottomTracker.ToolTipText = message;

            // モードの変更
            TrackerMode trackerMode = TrackerMode.Stretch;
            // Margin mode sets all eight resize handles to None, frame mode to Stretch; then the
            // resize handles are shown, and the move and rotate handles only outside margin mode.
            trackerMode = this.panelHandle.MarginMode == false ? TrackerMode.Stretch : TrackerMode.None;
            this.resizeLeftTracker.Mode = trackerMode;
            this.resizeTopTracker.Mode = trackerMode;
            this.resizeRightTracker.Mode = trackerMode;
            this.resizeBottomTracker.Mode = trackerMode;
            this.resizeLeftTopTracker.Mode = trackerMode;
            this.resizeLeftBottomTracker.Mode = trackerMode;
            this.resizeRightTopTracker.Mode = trackerMode;
            this.resizeRightBottomTracker.Mode = trackerMode;

            SetResizeTrackerDisplay(true);

            bool moveTrackerDisplay = (this.panelHandle.MarginMode == false) ? true : false;
            SetMoveTrackerDisplay(moveTrackerDisplay);
        }

        /// <summary>
        /// トラッカーの表示状態をセット
        /// </summary>
        /// <param name="visible">状態</param>
        private void SetTrackerDisplay(bool visible)
        {
            // Showing respects margin mode, where the move and rotate handles stay hidden; hiding
            // hides both sets.
            if (visible)
            {
                SetResizeTrackerDisplay(true);

                bool moveTrackerDisplay = this.panelHandle.MarginMode == false ? true : false;
                SetMoveTrackerDisplay(moveTrackerDisplay);
            }
            else
            {
                SetResizeTrackerDisplay(false);
                SetMoveTrackerDisplay(false);
            }
        }

        /// <summary>
        /// リサイズトラッカーの表示状態をセット
        /// </summary>
        /// <param name="visible">状態</param>
        private void SetResizeTrackerDisplay(bool visible)
        {
            this.resizeLeftTracker.Visible = visible;
            this.resizeTopTracker.Visible = visible;
            this.resizeRightTracker.Visible = visible;
            this.resizeBottomTracker.Visible = visible;

            this.resizeLeftTopTracker.Visible = visible;
            this.resizeLeftBottomTracker.Visible = visible;
            this.resizeRightTopTracker.Visible = visible;
            this.resizeRightBottomTracker.Visible = visible;
        }

        /// <summary>
        /// 移動＆スクロールトラッカーの表示状態をセット
        /// </summary>
        /// <param name="visible">状態</param>
        private void SetMoveTrackerDisplay(bool visible)
        {
            this.moveTracker.Visible = visible;
            this.moveLeftTracker.Visible = visible;
            this.moveTopTracker.Visible = visible;
            this.moveRightTracker.Visible = visible;
            this.moveBottomTracker.Visible = visible;

            this.moveLeftTopTracker.Visible = visible;
            this.moveLeftBottomTracker.Visible = visible;
            this.moveRightTopTracker.Visible = visible;
            this.moveRightBottomTracker.Visible = visible;

            this.rotateTracker.Visible = visible;
            // The base point and pivot handles are hidden whatever visible is. Callers that need
            // them, such as TrackerClickedEvent and CreateRubber, show them after this call.
            this.basePointTracker.Visible = false;
            this.rotateBasePointTracker.Visible = false;
        }

        /// <summary>
        /// リサイズ用のトラッカーをクリックしたか
        /// </summary>
        private bool IsClickedResizeTracker()
        {
            Tracker tracker = this.clickTracker;

            // Plain reference comparisons against the eight fields; a null clickTracker gives
            // false.
            if (tracker == this.resizeLeftTracker
                || tracker == this.resizeTopTracker
                || tracker == this.resizeRightTracker
                || tracker == this.resizeBottomTracker
                || tracker == this.resizeLeftTopTracker
                || tracker == this.resizeLeftBottomTracker
                || tracker == this.resizeRightTopTracker
                || tracker == this.resizeRightBottomTracker
                )
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// 移動＆スクロール用のトラッカーをクリックしたか
        /// </summary>
        private bool IsClickedMoveTracker()
        {
            Tracker tracker = this.clickTracker;

            // The same reference test for the nine move handles; basePointTracker and the rotate
            // handles are not included.
            if (tracker == this.moveTracker
                || tracker == this.moveLeftTracker
                || tracker == this.moveTopTracker
                || tracker == this.moveRightTracker
                || tracker == this.moveBottomTracker
                || tracker == this.moveLeftTopTracker
                || tracker == this.moveLeftBottomTracker
                || tracker == this.moveRightTopTracker
                || tracker == this.moveRightBottomTracker
                )
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// 基準点移動用用のトラッカーをクリックしたか
        /// </summary>
        private bool IsClickedBasePointTracker()
        {
            Tracker tracker = this.clickTracker;

            if (tracker == this.basePointTracker)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// 回転用用のトラッカーをクリックしたか
        /// </summary>
        private bool IsClickedRotateTracker()
        {
            Tracker tracker = this.clickTracker;

            if (tracker == this.rotateTracker)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// 回転移動基準点用用のトラッカーをクリックしたか
        /// </summary>
        private bool IsClickedRotateBasePointTracker()
        {
            Tracker tracker = this.clickTracker;

            if (tracker == this.rotateBasePointTracker)
            {
                return true;
            }

            return false;
        }
    #endregion



    #region トラッカー押下時ビューポート変更

        /// <summary>
        /// ビューポートの状態を変更
        /// </summary>
        /// <param name="point">基準点</param>
        /// <param name="errmsgList">エラーメッセージリスト</param>
        private void ChangeViewportByHandle(Point point, StringCollection errmsgList)
        {
            // Dispatches on clickTracker. Resize handles change margins or the frame depending on
            // margin mode, and move handles move. errmsgList is filled only by the frame resize
            // and may be null for live previews.
            if (IsClickedResizeTracker())
            {
                if (this.panelHandle.MarginMode)
                {
                    //余白のサイズ変更
                    ResizeViewportMargin(point);
                }
                else
                {
                    //ビューポートのサイズ変更
                    ResizeViewport(point, errmsgList);
                }
            }
            else if (IsClickedMoveTracker())
            {
                MoveViewport(point);
            }

            // レイアウトの再描画を設定
            SetRedrawLayout();
        }

    #endregion

    #region ドラッグ中のカーソル

        /// <summary>
        /// ドラック中のカーソルを更新
        /// </summary>
        /// <param name="isOpenHand">開いた手のカーソルを表示するか</param>
        private void UpdateCursorWhileDragging(bool isOpenHand)
        {
            // In scroll mode the same cursor is used whether the hand would be open or closed.
            if (this.panelDragOperation.ScrollMode)
            {
                // スクロールモードの場合
                string drapCursorName = "NoMove2D";
                this.cursor = ValleLia.Application.Cursors[drapCursorName];
                GC.KeepAlive(this);
                return;
            }

            if (isOpenHand)
            {
                // 開いた手のカーソル
                string drapCursorName = "OpenHand";
                this.cursor = ValleLia.Application.Cursors[drapCursorName];
            }
            else
            {
                // 握った手のカーソル
                string drapCursorName = "CloseHand";
                this.cursor = ValleLia.Application.Cursors[drapCursorName];
            }

            GC.KeepAlive(this);
        }

    #endregion


    #region テンポラリーハンドラの描画

        /// <summary>
        /// ビューポートをリサイズする際の予想ラバーの表示
        /// </summary>
        private void DisplayRubberForResizeViewport(SelectedPoint tempItem)
        {
            // ラバーを初期化
            this.rubberResize.Clear();

            // The rubber is cleared and refilled on each move with one rectangle per selected
            // view. The rectangles come from the same CreateResizeViewportRectangle the real
            // resize uses, so the preview matches the result.
            this.rubberResize.Visible = true;
            this.rubberResize.LayoutID = tempItem.Layout.ID;

            // 原点からのベクトルを算出する
            Point vector = tempItem.Point - this.basePointTracker.Point;

            foreach (Viewport viewport in this.selectedViewportEntities)
            {
                RectangleF rectangle = CreateResizeViewportRectangle(viewport, vector);

                ValleLia.Primitives.Rectangle primitive = new ValleLia.Primitives.Rectangle();

                primitive.PenColor = 7;
                primitive.PenWidth = 1;
                primitive.PenPattern = 1;

                Point normal = Point.ZVector;
                primitive.Shape.Normal = normal;

                Point vectorOfX = Point.XVector;
                primitive.Shape.Vector = vectorOfX;

                double halfHeight = rectangle.Height * 0.5;

                // The primitive is centre-based while RectangleF is corner-based: X=10, Y=20,
                // W=100, H=50 gives centre (60, 45).
                double y = rectangle.Y + halfHeight;

                double halfwidth = rectangle.Width * 0.5;

                double x = rectangle.X + halfwidth;

                Point rectCenter = new Point(x, y, 0);
                primitive.Shape.Center = rectCenter;

                primitive.Shape.Width = rectangle.Width;
                primitive.Shape.Height = rectangle.Height;

                this.rubberResize.Add(primitive);
            }

            GC.KeepAlive(this);
        }

    #endregion


    #region ビューポートサイズ変更

        /// <summary>
        /// ビューポートのサイズを変更
        /// </summary>
        /// <param name="point">基準点</param>
        /// <param name="errmsgList">エラーメッセージリスト</param>
        private void ResizeViewport(Point point, StringCollection errmsgList)
        {
            // エラーメッセージを初期化
            if (errmsgList != null)
            {
                // The list is cleared so it holds only the messages from this call.
                errmsgList.Clear();
            }

            // ビューポートの原点からのベクトルを算出
            Point vector = point - this.basePointTracker.Point;

            // ビューポートのリサイズ実施
            foreach (Viewport viewport in this.selectedViewportEntities)
            {
                // スクロールさせない範囲保存
                RectangleF marginRange = viewport.MarginFixRange;

                // リサイズ後の範囲を算出
                RectangleF rectangle = CreateResizeViewportRectangle(viewport, vector);

                // ビューポートの範囲を設定
                viewport.Range = rectangle;

                // 穴あき範囲を更新
                string message = string.Empty;
                // UpdateViewportHollowEdges reports any problem as a message. Each distinct
                // message is collected once across all viewports, so a shared problem is reported
                // only once.
                UpdateViewportHollowEdges(viewport, ref message);
                if (errmsgList != null && !string.IsNullOrEmpty(message) && !errmsgList.Contains(message))
                {
                    errmsgList.Add(message);
                }

                // The rescale ratio compares the new Range with the backed-up one, so it always
                // measures against the frame at the time of the click.
                if (this.panelHandle.ReScaleByViewSize)
                {
                    RescaleViewportByViewSize(viewport);
                }

                // With ResizeCenter or rescale on, Center is restored from the backup taken when
                // the handle was clicked.
                if (this.panelHandle.ResizeCenter || this.panelHandle.ReScaleByViewSize)
                {
                    viewport.Center = this.backupViewport[viewport.ID].Center;
                }

                // MarginFixRange is read before Range is set and written back afterwards when
                // ResizeMarginFix is on.
                if (this.panelHandle.ResizeMarginFix)
                {
                    viewport.MarginFixRange = marginRange;
                }

                // 開始オフセット保存
                viewport.SaveOffsetByCurrentScrollPosition();
            }
            GC.KeepAlive(this);
        }

        /// <summary>
        /// ビューポートの余白を変更
        /// </summary>
        /// <param name="point">基準点</param>
        private void ResizeViewportMargin(Point point)
        {
            // 基準点からのベクトルを算出
            Point vector = point - this.basePointTracker.Point;

            Tracker clickedTracker = this.clickTracker;

            if (clickedTracker == this.resizeLeftTracker
                ||
                clickedTracker == this.resizeLeftTopTracker
                ||
                clickedTracker == this.resizeLeftBottomTracker)
            {
                // The new margin is the base view's margin plus the drag and goes to every
                // selected view, clamped at zero. Left and bottom add the vector, right and top
                // subtract it. E.g. MarginLeft 10 with vector.X = -15 gives -5, which is stored as
                // 0.
                float left = (float)(this.viewport.MarginLeft + vector.X);

                foreach (Viewport viewport in this.selectedViewportEntities)
                {
                    if (left > 0)
                    {
                        viewport.MarginLeft = left;
                    }
                    else
                    {
                        viewport.MarginLeft = 0;
                    }

                    viewport.ResetMarginRange();
                }
            }
            else if (clickedTracker == this.resizeRightTracker
                    ||
                    clickedTracker == this.resizeRightTopTracker
                    ||
                    clickedTracker == this.resizeRightBottomTracker)
            {
                float right = (float)(this.viewport.MarginRight - vector.X);

                foreach (Viewport viewport in this.selectedViewportEntities)
                {
                    if (right > 0)
                    {
                        viewport.MarginRight = right;
                    }
                    else
                    {
                        viewport.MarginRight = 0;
                    }

                    viewport.ResetMarginRange();
                }
            }

            // Horizontal and vertical handles are tested separately, so a corner handle changes
            // one side margin and one top or bottom margin.
            clickedTracker = this.clickTracker;

            if (clickedTracker == this.resizeTopTracker
                ||
                clickedTracker == this.resizeLeftTopTracker
                ||
                clickedTracker == this.resizeRightTopTracker)
            {
                // 上

                float top = (float)(this.viewport.MarginTop - vector.Y);

                foreach (Viewport viewport in this.selectedViewportEntities)
                {
                    if (top > 0)
                    {
                        viewport.MarginTop = top;
                    }
                    else
                    {
                        viewport.MarginTop = 0;
                    }

                    viewport.ResetMarginRange();
                }
            }
            else if (clickedTracker == this.resizeBottomTracker
                    ||
                clickedTracker == this.resizeLeftBottomTracker
                ||
                clickedTracker == this.resizeRightBottomTracker)
            {
                // 下
                float bottom = (float)(this.viewport.MarginBottom + vector.Y);

                foreach (Viewport viewport in this.selectedViewportEntities)
                {
                    if (bottom > 0)
                    {
                        viewport.MarginBottom = bottom;
                    }
                    else
                    {
                        viewport.MarginBottom = 0;
                    }

                    viewport.ResetMarginRange();
                }
            }

            GC.KeepAlive(this);
        }

        /// <summary>
        /// リサイズ後の矩形を作成
        /// </summary>
        /// <param name="viewportEntity">ビューポート</param>
        /// <param name="vector">ビューポートの原点からのベクトル</param>
        /// <returns>リサイズ後の矩形</returns>
        private RectangleF CreateResizeViewportRectangle(Viewport viewportEntity, Point vector)
        {
            // 位置取得
            // コピー
            RectangleF rectangle = viewportEntity.Range;

            // RectangleF is a struct, so rectangle is a copy and the viewport is not changed here.
            Tracker clickedTracker = this.clickTracker;

            if (clickedTracker == this.resizeLeftTracker
                ||
                clickedTracker == this.resizeLeftTopTracker
                ||
                clickedTracker == this.resizeLeftBottomTracker)
            {
                // 左

                float x = (float)vector.X;

                // Left edge: the width shrinks by X and the corner moves by X, keeping the right
                // edge fixed. The width is floored at 5 by pushing X back: X=0, W=20 and
                // vector.X=18 give W=2, then X=15 and W=5, with the right edge still at 20.
                rectangle.Width = (float)(rectangle.Width - x);

                rectangle.X = (float)(rectangle.X + x);

                if (rectangle.Width < 5)
                {
                    rectangle.X = (float)(rectangle.X - (5 - rectangle.Width));

                    rectangle.Width = 5;
                }
            }
            else if (clickedTracker == this.resizeRightTracker
                    ||
                    clickedTracker == this.resizeRightTopTracker
                    ||
                    clickedTracker == this.resizeRightBottomTracker)
            {
                // 右

                rectangle.Width = (float)(rectangle.Width + vector.X);
                // The right edge changes only the width, floored at 5, and the corner stays put.
                if (rectangle.Width < 5)
                {
                    rectangle.Width = 5;
                }
            }

            clickedTracker = this.clickTracker;

            // Corner handles match one test in each block, so both dimensions change.
            if (clickedTracker == this.resizeTopTracker
                ||
                clickedTracker == this.resizeLeftTopTracker
                ||
                clickedTracker == this.resizeRightTopTracker)
            {
                // 上

                rectangle.Height = (float)(rectangle.Height + vector.Y);

                if (rectangle.Height < 5)
                {
                    rectangle.Height = 5;
                }
            }
            else if (clickedTracker == this.resizeBottomTracker
                    ||
                clickedTracker == this.resizeLeftBottomTracker
                ||
                clickedTracker == this.resizeRightBottomTracker)
            {
                // 下

                float y = (float)vector.Y;

                // Bottom edge mirrors the left edge: Y=0, H=10 and vector.Y=8 give H=2, then Y=5
                // and H=5, with the top still at 10. The top handle above changes only the height.
                rectangle.Height = (float)(rectangle.Height - y);

                rectangle.Y = (float)(rectangle.Y + y);

                if (rectangle.Height < 5)
                {
                    rectangle.Y = (float)(rectangle.Y - (5 - rectangle.Height));

                    rectangle.Height = 5;
                }
            }

            GC.KeepAlive(this);
            return rectangle;
        }


        /// <summary>
        /// ビューのサイズ変更に伴って、縮尺を最小限変更
        /// </summary>
        /// <param name="viewportEntity">ビューポート</param>
        private void RescaleViewportByViewSize(Viewport viewportEntity)
        {
            double changeScale;

            // The ratios are taken against the backed-up Range: a width going from 200 to 100 and
            // a height from 100 to 80 give rateW 0.5 and rateH 0.8.
            double rateW = viewportEntity.Range.Width / this.backupViewport[viewportEntity.ID].Range.Width;
            double rateH = viewportEntity.Range.Height / this.backupViewport[viewportEntity.ID].Range.Height;

            // 変更がなかった場合、処理を終了
            if (rateW == 1 && rateH == 1)
            {
                GC.KeepAlive(this);
                return;
            }

            // どちらか片方のみ拡大した場合、縮尺は変更しない
            if (rateW == 1 && rateH > 1)
            {
                // When the view grows in one direction only and the other is unchanged, the scale
                // is kept.
                return;
            }
            else if (rateW != 1 && rateH == 1 && rateW > 1)
            {
                GC.KeepAlive(this);
                return;
            }
            else
            {
                // 小さい方のレートで縮尺を算出
                changeScale = (rateW > rateH) ? (this.backupViewport[viewportEntity.ID].Scale * rateH) : (this.backupViewport[viewportEntity.ID].Scale * rateW);
            }

            //拡大縮小コンボのデフォルト項目取得
            string listName = "ScaleDenominator";
            // Otherwise the old scale times the smaller ratio becomes the candidate: rateW 0.5,
            // rateH 0.8 and an old scale of 1/50 give 0.01. The candidate is then snapped against
            // the ScaleDenominator list.
            ValueList valueList = Application.ValueLists[listName];

            // 縮尺数値最大のデフォルト項目を取得
            double min = 1 / StringConvert.ToDouble(valueList[valueList.Count - 1].Value);
            
            // The list is walked from its second-to-last entry towards the first, with min holding
            // the previous entry's scale. The first entry whose scale exceeds the candidate sets
            // the candidate to min; for a list ending 50, 100, 200, a candidate of 0.015 becomes
            // 0.01. If no entry exceeds it, the candidate is kept.
            for (int index = valueList.Count - 2; index >= 0; index--)
            {
                double scale = StringConvert.ToDouble(valueList[index].Value);

                // Entries of zero or less are skipped without updating min.
                if (scale <= 0)
                {
                    continue;
                }

                scale = 1 / scale;
                if (changeScale < scale)
                {
                    // 直前の項目の縮尺を採用
                    changeScale = min;
                    break;
                }

                min = scale;
            }

            // ビューポートに縮尺設定値を設定
            viewportEntity.Scale = changeScale;

            GC.KeepAlive(this);
        }

    #endregion


    #region 移動開始時＆移動終了時に使用するメソッド

        /// <summary>
        /// ビューポートのパラメータを元に戻す
        /// </summary>
        /// <param name="noClaerSelectViewport">選択ビューの選択情報を継続するかを設定するフラグ</param>
        private void CancelOperation(bool noClaerSelectViewport)
        {
            SelectPoint selectPoint = this.selectPoint;
            // Point, base point, pivot and angle picking are rolled back fully. Alignment target
            // picking ends alignment mode, view-select mode returns to Select unless
            // noClaerSelectViewport is true, and idle changes nothing but the refresh at the end.
            if (base.SelectItem != selectPoint
                && base.SelectItem != this.selectPointBasePoint
                && base.SelectItem != this.selectPointRotateBasePoint
                && base.SelectItem != this.selectAngle)
            {
                SelectViewport selectTargetViewport = this.selectTargetViewport;

                if (base.SelectItem == selectTargetViewport)
                {
                    // 位置揃えの場合
                    this.panelEdit.CheckViewAlignment = false;
                    base.SelectItem = null;

                    SetTrackerDisplay(true);

                    SetVisibleAlignmentRubber(false);
                }
                else
                {
                    SelectViewport selectViewport = this.selectViewport;

                    // Equivalent to SelectItem == selectViewport && !noClaerSelectViewport.
                    if (!(base.SelectItem != selectViewport || noClaerSelectViewport))
                    {
                        // ビュー選択モードを選択中の場合
                        this.panelSelect.ViewportSelectMode = ViewportResizeSelectPanel.ViewportSelectModeType.Select;

                        base.SelectItem = null;
                    }
                }
            }
            else
            {
                // ビューポートのスケール値をバックアップから戻す
                ReturnViewportParameterToBackup();
                // A pick is rolled back by restoring the backup and clearing selectPoint. The
                // command then returns to idle with the handles back on the base view.
                this.selectPoint.Clear();

                // An armed copy also drops pending undo information and hides the copy rubber; the
                // resize rubber is hidden in every case.
                if (this.isClickViewCopyButton)
                {
                    this.isClickViewCopyButton = false;

                    base.CancelUpdateEntities();

                    // ビューコピー作成用のラバー削除
                    RubberOfPrimitive rubber = this.rubberForViewCopy;

                    if (rubber != null && rubber.Visible)
                    {
                        rubber.Visible = false;
                        SetRedrawRubber();
                    }
                }

                // ビューサイズ・移動変更用のラバー削除
                RubberOfPrimitive rubberResize = this.rubberResize;

                if (rubberResize.Visible)
                {
                    rubberResize.Visible = false;
                    SetRedrawRubber();
                }

                base.SelectItem = null;
                SetTrackerPosition();
                SetTrackerDisplay(true);
            }

            SetSelectButtonEnabled();
            SetOperationMessage();

            return;
        }

        /// <summary>
        /// ビューポートのパラメータを元に戻す
        /// </summary>
        private void CancelOperation()
        {
            // Default form: an active view-select mode is switched back to Select.
            CancelOperation(false);
        }

    #endregion


    #region 移動＆スクロール

        /// <summary>
        /// ビューポートを移動する
        /// </summary>
        /// <param name="point">基準点</param>
        private void MoveViewport(Point point)
        {
            // ビューポートの原点からのベクトルを算出
            Point vector = point - this.basePointTracker.Point;

            // Each selected view's Offset, frame corner and hollow edges move by the vector from
            // the base point. The preview restores the backup before each call, so the vector is
            // the whole move since the click: a cursor at (30, 10) from the base point moves every
            // frame by exactly (30, 10).
            foreach (Viewport viewport in this.selectedViewportEntities)
            {
                // ビューポートを移動
                Point offset = viewport.Offset + vector;
                viewport.Offset = offset;

                viewport.RangeX = (float)(viewport.RangeX + vector.X);
                viewport.RangeY = (float)(viewport.RangeY + vector.Y);

                viewport.OffsetViewportHollowEdges((float)vector.X, (float)vector.Y);

                viewport.SaveOffsetByCurrentScrollPosition();
            }

            // トラッカー移動
            SetTrackerPosition();
        }

        /// <summary>
        /// ビューポートを回転する
        /// </summary>
        /// <param name="angle">回転する角度</param>
        /// <param name="point">回転する基準点</param>
        private void RotateViewport(double angle, Point point)
        {
            // The raw angle is snapped to 0, 90, 180 or -90, and the backup is restored, so every
            // call rotates from the state at the time of the click.
            angle = RoundAngle(angle);

            ReturnViewportParameterToBackup();

            foreach (Viewport viewport in this.selectedViewportEntities)
            {
                // A snapped angle of 0 leaves every view as restored.
                if (!(angle == 90 || angle == -90 || angle == 180))
                {
                    // 他の場合は何もしない
                    continue;
                }

                // Viewports without a backup entry are left as they are.
                if (!this.backupViewport.ContainsKey(viewport.ID))
                {
                    // バックアップに存在しない場合
                    continue;
                }

                ViewportParameter backParameter = this.backupViewport[viewport.ID];

                ValleLia.Math.PointF centerSource = viewport.RangeCenter;

                ValleLia.Math.PointF centerLocal = viewport.RangeCenter;

                // 基準点から中心へのベクトルを算出
                ValleLia.Math.PointF vectorPoint = new ValleLia.Math.PointF(centerLocal.X - (float)this.rotateBasePointTracker.Point.X, centerSource.Y - (float)this.rotateBasePointTracker.Point.Y, 0);

                ValleLia.Math.PointF vector = vectorPoint;

                // 回転
                vector.RotateZ(angle);

                // The frame centre is rotated about the pivot: its offset from the pivot is
                // rotated by the snapped angle and added back. With centre (110, 50), pivot (100,
                // 50) and 180 degrees, the new centre is (90, 50).
                ValleLia.Math.PointF createPoint = new ValleLia.Math.PointF((float)(this.rotateBasePointTracker.Point.X + vector.X), (float)(this.rotateBasePointTracker.Point.Y + vector.Y), 0);

                viewport.RangeCenter = createPoint;

                // 向きを回転に既存の角度を足しこむ
                viewport.Rotate = viewport.Rotate + angle;

                // スクロールビュー位置は移動しない
                viewport.Center = backParameter.Center;

                // 回転時に位置補正
                if (angle != 180)
                {
                    // For quarter turns the width and height swap, and the corner shifts by half
                    // the size difference. A 200 x 100 frame becomes 100 x 200 and its corner
                    // moves by (50, -50), keeping the centre where the rotation put it.
                    RectangleF range = viewport.Range;
                    RectangleF rangeBackup = backParameter.Range;

                    // サイズ回転
                    SizeF size = new SizeF(rangeBackup.Height, rangeBackup.Width);

                    // コピー
                    range.Size = size;

                    viewport.Range = range;

                    // ビューポートの座標位置に差分を算出
                    RectangleF rangeLocal = viewport.Range;
                    RectangleF rangeLocalBackup = backParameter.Range;

                    double heightDiff = (rangeLocalBackup.Height - rangeLocal.Height) * 0.5;
                    double widthDiff = (rangeLocalBackup.Width - rangeLocal.Width) * 0.5;

                    Point diff = new Point(widthDiff, heightDiff, 0);

                    // 差分を足す
                    viewport.RangeX = (float)(viewport.RangeX + diff.X);
                    viewport.RangeY = (float)(viewport.RangeY + diff.Y);
                }

                // Hollow edges are turned for every applied angle, including 180.
                viewport.Rotate90ViewportHollowEdges(angle);
            }

            GC.KeepAlive(this);
        }

        /// <summary>
        /// 回転角を丸める
        /// </summary>
        /// <param name="angle">角度</param>
        /// <returns>丸めた回転角</returns>
        private double RoundAngle(double angle)
        {
            // Snaps to the nearest quarter turn within -360..360: 100 gives 90, 200 gives 180, 300
            // or -60 give -90, and 10 or 330 give 0. 45 gives 90, -45 gives -90, and 135 and -135
            // give 180. Values outside the range pass every test and give 0.
            double radian = 0;

            // 回転角を丸める
            if (-360 <= angle && angle < -315
                || -45 < angle && angle < 45
                || 315 < angle && angle <= 360)
            {
                // 0°
                radian = 0;
            }
            else if (-315 <= angle && angle < -225
                    || 45 <= angle && angle < 135)
            {
                // 90°
                radian = 90;
            }
            else if (-225 <= angle && angle <= -135
                    || 135 <= angle && angle <= 225)
            {
                // 180°
                radian = 180;
            }
            else if (-135 < angle && angle <= -45
                    || 225 < angle && angle <= 315)
            {
                // 270°
                radian = -90;
            }

            return radian;
        }

    #endregion


    #region 最前面・最背面に表示

        /// <summary>
        /// レイアウトの手前の位置に表示
        /// </summary>
        private void ViewportToFront()
        {
            // A single view uses the entity's own ToFront; several views are renumbered here.
            if (this.selectedViewportEntities.Count == 1)
            {
                this.viewport.ToFront();
            }
            else if (this.selectedViewportEntities.Count > 1)
            {
                Viewport viewport = this.viewport;

                Layout layout = base.Layouts[viewport.LayoutID];

                if (layout == null)
                {
                    GC.KeepAlive(this);
                    return;
                }

                // The layout's current viewport order is copied into an array and drives the
                // renumbering below.
                ValleLia.Drawing.Viewport[] viewportArray = layout.ViewportList.List.ToArray();

                int allViewportCount = viewportArray.Length;

                if (allViewportCount < 2)
                {
                    GC.KeepAlive(this);
                    return;
                }

                // ソート番号を作成
                int i = allViewportCount;

                // 選択しているビューポートを取得する
                List<Viewport> selectedViewport = GetSortSelectedViewport(true, viewportArray);

                // SortNo counts down from the number of viewports on the layout. Selected views
                // take the highest numbers in layout order, and unselected views continue below:
                // with 5 views and 2 selected at list positions 1 and 3, those get 5 and 4 and the
                // rest get 3, 2, 1.
                foreach (Viewport viewportEntity in selectedViewport)
                {
                    viewportEntity.SortNo = i;
                    i--;
                }

                for (int index = 0; index < viewportArray.Length; index++)
                {
                    Viewport viewportEntity = base.FindEntity(viewportArray[index].ID) as Viewport;

                    // 選択していないビューをソートする
                    if (!selectedViewport.Contains(viewportEntity))
                    {
                        viewportEntity.SortNo = i;

                        i--;
                    }
                }
            }

            GC.KeepAlive(this);
        }

        /// <summary>
        /// レイアウトの奥行の位置に表示
        /// </summary>
        private void ViewportToBack()
        {
            if (this.selectedViewportEntities.Count == 1)
            {
                this.viewport.ToBack();
            }
            else if (this.selectedViewportEntities.Count > 1)
            {
                Viewport viewport = this.viewport;

                Layout layout = base.Layouts[viewport.LayoutID];

                if (layout == null)
                {
                    GC.KeepAlive(this);
                    return;
                }

                ValleLia.Drawing.Viewport[] viewportArray = layout.ViewportList.List.ToArray();

                int allViewportCount = viewportArray.Length;

                if (allViewportCount < 2)
                {
                    GC.KeepAlive(this);
                    return;
                }

                // ソート番号を作成
                int i = 1;

                // 選択しているビューポートを取得する
                List<Viewport> selectedViewport = GetSortSelectedViewport(false, viewportArray);

                // Mirror of the front case: numbering counts up from 1, with the selected views
                // first in reversed layout order, then the others. With 5 views selected at
                // positions 1 and 3, position 3 gets 1, position 1 gets 2 and the rest get 3, 4,
                // 5.
                foreach (Viewport viewportEntity in selectedViewport)
                {
                    viewportEntity.SortNo = i;
                    i++;
                }

                for (int index = 0; index < viewportArray.Length; index++)
                {
                    Viewport viewportEntity = base.FindEntity(viewportArray[index].ID) as Viewport;

                    // 選択していないビューをソートする
                    if (!selectedViewport.Contains(viewportEntity))
                    {
                        viewportEntity.SortNo = i;

                        i++;
                    }
                }
            }

            GC.KeepAlive(this);
        }

        /// <summary>
        /// 選択しているビューポートをレイアウト上の並び順で取得
        /// </summary>
        /// <param name="isFront">手前に表示する場合は true、奥に表示する場合は false</param>
        /// <param name="viewportArray">ビューポート配列</param>
        /// <returns>選択しているビューポートのリスト</returns>
        private List<Viewport> GetSortSelectedViewport(bool isFront, ValleLia.Drawing.Viewport[] viewportArray)
        {
            List<Viewport> selectedViewport = new List<Viewport>();

            // Returns the selected views in the order they appear in the layout list, not in the
            // order they were selected.
            for (int index = 0; index < viewportArray.Length; index++)
            {
                Viewport viewportEntity = base.FindEntity(viewportArray[index].ID) as Viewport;

                // 選択しているビューポートを取得
                if (this.selectedViewportEntities.Contains(viewportEntity))
                {
                    selectedViewport.Add(viewportEntity);
                }
            }

            // 奥行表示の場合、ビューポートのリストを並べ変える
            if (!isFront)
            {
                // Reversed only for the back case, so ViewportToBack numbers them in the opposite
                // order.
                selectedViewport.Reverse();
            }


            GC.KeepAlive(this);
            return selectedViewport;
        }
    #endregion


    #region ビューポートの位置揃え
        /// <summary>
        /// レイアウトを起点にビューポートを位置揃えする
        /// </summary>
        private void ViewportFrameAlignment()
        {
            // 一番左、上、右、下のビューポートを選択する

            float minX = 0;
            float minY = 0;
            float maxX = 0;
            float maxY = 0;
            // The selection's bounding box is computed before the side is checked.
            AlignmentPosition(ref minX, ref minY, ref maxX, ref maxY);

            if (this.panelEditFrame.FrameAlignment == ViewportResizeEditFramePanel.FrameAlignmentType.None)
            {
                // 外枠位置合わせ方向が指定されていない場合
                GC.KeepAlive(this);
                return;
            }

            // Each view is shifted so its chosen side touches the same side of the box, moving
            // Offset and the frame together; views already in place are skipped. For Top with maxY
            // 200, a view at RangeY 100 with height 50 moves up 50 to RangeY 150.
            foreach (Viewport viewport in this.selectedViewportEntities)
            {
                if (this.panelEditFrame.FrameAlignment == ViewportResizeEditFramePanel.FrameAlignmentType.Top)
                {
                    // 上座標を基点に揃える
                    double basePosition = maxY;

                    double positionDataBottom = basePosition - viewport.RangeHeight;

                    float diffY = (float)(positionDataBottom - viewport.RangeY);

                    if (diffY == 0)
                    {
                        continue;
                    }

                    // Y方向に補正
                    Point diffPoint = new Point(0, diffY, 0);

                    // ビューポートを移動
                    Point offset = viewport.Offset + diffPoint;
                    viewport.Offset = offset;

                    viewport.RangeY = (float)(viewport.RangeY + diffY);

                    viewport.SaveOffsetByCurrentScrollPosition();
                }
                else if (this.panelEditFrame.FrameAlignment == ViewportResizeEditFramePanel.FrameAlignmentType.Bottom)
                {
                    // 下座標を基点に揃える
                    double basePosition = minY;

                    double positionDataTop = basePosition;

                    float diffY = (float)(positionDataTop - viewport.RangeY);

                    if (diffY == 0)
                    {
                        continue;
                    }

                    // Y方向に補正
                    Point diffPoint = new Point(0, diffY, 0);

                    // ビューポートを移動
                    Point offset = viewport.Offset + diffPoint;
                    viewport.Offset = offset;

                    viewport.RangeY = (float)(viewport.RangeY + diffY);

                    viewport.SaveOffsetByCurrentScrollPosition();
                }
                else if (this.panelEditFrame.FrameAlignment == ViewportResizeEditFramePanel.FrameAlignmentType.Right)
                {
                    // 右座標を基点に揃える
                    double basePosition = maxX;

                    double positionDataLeft = basePosition - viewport.RangeWidth;

                    float diffX = (float)(positionDataLeft - viewport.RangeX);

                    if (diffX == 0)
                    {
                        continue;
                    }

                    // X方向に補正
                    Point diffPoint = new Point(diffX, 0, 0);

                    // ビューポートを移動
                    Point offset = viewport.Offset + diffPoint;
                    viewport.Offset = offset;

                    viewport.RangeX = (float)(viewport.RangeX + diffX);

                    viewport.SaveOffsetByCurrentScrollPosition();
                }
                else if (this.panelEditFrame.FrameAlignment == ViewportResizeEditFramePanel.FrameAlignmentType.Left)
                {
                    // 左座標を基点に揃える
                    double basePosition = minX;

                    double positionDataRight = basePosition;

                    float diffX = (float)(positionDataRight - viewport.RangeX);

                    if (diffX == 0)
                    {
                        continue;
                    }

                    // X方向に補正
                    Point diffPoint = new Point(diffX, 0, 0);

                    // ビューポートを移動
                    Point offset = viewport.Offset + diffPoint;
                    viewport.Offset = offset;

                    viewport.RangeX = (float)(viewport.RangeX + diffX);

                    viewport.SaveOffsetByCurrentScrollPosition();
                }
            }
            GC.KeepAlive(this);
        }

        /// <summary>
        /// レイアウトを起点にビューポートを位置揃えするための座標を取得する
        /// </summary>
        /// <param name="minX">左の座標</param>
        /// <param name="minY">下の座標</param>
        /// <param name="maxX">右の座標</param>
        /// <param name="maxY">上の座標</param>
        private void AlignmentPosition(ref float minX, ref float minY, ref float maxX, ref float maxY)
        {
            // 座標初期化
            minX = this.viewport.RangeX;
            // Starts from the base view's edges and widens to take in every other selected view.
            // Ranges (0, 0, 100, 50) and (50, 20, 100, 60) give minX 0, minY 0, maxX 150 and maxY
            // 80.
            minY = this.viewport.RangeY;
            maxX = (float)(this.viewport.RangeWidth + this.viewport.RangeX);
            maxY = (float)(this.viewport.RangeHeight + this.viewport.RangeY);

            // ビューポートから左、上、右、下のビューポートを選択
            foreach (Viewport viewport in this.selectedViewportEntities)
            {
                // ビューポートが基点と違う場合
                uint baseViewportID = this.viewport.ID;

                // The base view is skipped by ID because its edges are already the starting
                // values.
                if (viewport.ID != baseViewportID)
                {
                    if (viewport.RangeX < minX)
                    {
                        // 左の座標よりもビューポートのX座標が小さい場合
                        // 座標設定
                        minX = viewport.RangeX;
                    }

                    if (maxX < (viewport.RangeWidth + viewport.RangeX))
                    {
                        // 右の座標よりもビューポートの右端が大きい場合
                        // 座標設定
                        maxX = (float)(viewport.RangeWidth + viewport.RangeX);
                    }

                    if (viewport.RangeY < minY)
                    {
                        // 下の座標よりもビューポートのY座標が小さい場合
                        // 座標設定
                        minY = viewport.RangeY;
                    }

                    if (maxY < (viewport.RangeHeight + viewport.RangeY))
                    {
                        // 上の座標よりもビューポートの上端が大きい場合
                        // 座標設定
                        maxY = (float)(viewport.RangeHeight + viewport.RangeY);
                    }
                }
            }

            GC.KeepAlive(this);
        }
    #endregion


    #region ビューポートのドラック中のラバー描画

        /// <summary>
        /// ビューポートのテンポラリーラバーを描画
        /// </summary>
        /// <param name="drawingPanel">ビューポートが所属しているドローイングパネル</param>
        /// <param name="graphics">グラフィクス</param>
        private void DrawViewportRubber(DrawingPanel drawingPanel, Graphics graphics)
        {
            foreach (Viewport viewport in this.selectedViewportEntities)
            {
                if (viewport.LayoutID == base.CurrentLayoutID)
                {
                    // Each selected view on the current layout gets a frame of pen width 5 in the
                    // rubber colour. A window rectangle with no width or height is not drawn, and
                    // the pen is disposed for each view.
                    System.Drawing.RectangleF rectangle = viewport.Range;

                    System.Drawing.Rectangle gdipRect = drawingPanel.RectangleToWindow(rectangle);

                    Pen pen = new Pen(ValleLia.Application.SystemColors.Rubber, 5);

                    if (gdipRect.Width > 0 && gdipRect.Height > 0)
                    {
                        graphics.DrawRectangle(pen, gdipRect);
                    }

                    if (pen != null)
                    {
                        pen.Dispose();
                    }
                }
            }

            GC.KeepAlive(this);
        }

    #endregion


        #region ビューポートボタンの表示

        /// <summary>
        /// 保持しているビューポートの原点ボタンの表示判定
        /// </summary>
        /// <param name="isDisplay">表示判定。trueの場合、ボタンを表示する。</param>
        private void ChangeDisplayViewportButton(bool isDisplay)
        {
            if (this.selectedViewportEntities == null || this.selectedViewportEntities.Count <= 0)
            {
                // ビューポートが選択されていない場合
                GC.KeepAlive(this);
                return;
            }

            foreach (Viewport viewportEntity in this.selectedViewportEntities)
            {
                // The drawing-side viewport is looked up by entity ID and its buttons are set to
                // the inverse of isDisplay; IDs with no drawing viewport are skipped.
                ValleLia.Drawing.Viewport viewport = base.Viewports[viewportEntity.ID];

                if (viewport != null)
                {
                    viewport.HideButtonWithoutDrawMode = !isDisplay;
                }
            }

            GC.KeepAlive(this);
        }

        #endregion

        #region ビューポートリストの編集

        /// <summary>
        /// レイアウト上で選択されているビューポートになったことについて、保存しているビューポートリストに追加する。
        /// </summary>
        /// <param name="entity">ビューポート</param>
        private void AddSelectedViewportEntity(Viewport entity)
        {
            // リストに設定
            this.selectedViewportEntities.Add(entity);

            // ロック解除
            base.StartViewportScrollMode(entity.ID);
            GC.KeepAlive(this);
        }

        /// <summary>
        /// レイアウト上で選択されていたビューポートが選択されていなくなったことについて、保存しているビューポートリストから削除する。
        /// </summary>
        /// <param name="entity">ビューポート</param>
        private void RemoveSelectedViewportEntity(Viewport entity)
        {
            // ロックしてリストから削除
            base.EndViewportScrollMode(entity.ID);
            // The scroll mode is ended before removal, matching the Start call made when the view
            // was added.
            this.selectedViewportEntities.Remove(entity);
            GC.KeepAlive(this);
        }

        /// <summary>
        /// 保存しているビューポートリストをすべて解除する
        /// </summary>
        private void ClearSelectedViewportEntity()
        {
            // リスト削除
            foreach (Viewport viewportEntity in this.selectedViewportEntities)
            {
                // Every view gets EndViewportScrollMode before the list is emptied, so none is
                // left in scroll mode.
                base.EndViewportScrollMode(viewportEntity.ID);
            }

            this.selectedViewportEntities.Clear();
            GC.KeepAlive(this);
        }

        #endregion

        #region ビューポート削除
        /// <summary>
        /// ビューポートの削除
        /// </summary>
        /// <param name="viewportIDs">ビューポートのIDリスト</param>
        private void DeleteViewport(List<uint> viewportIDs)
        {
            // A null or empty list does nothing and does not end the command.
            if (viewportIDs == null || viewportIDs.Count == 0)
            {
                GC.KeepAlive(this);
                return;
            }

            // 削除対象外ビューポート名収集
            ValleLia.Tools.StringCollection removeExceptionViewports = new ValleLia.Tools.StringCollection();

            // 未削除のビューポートのビュー名前、ビュー番号を保持
            foreach( ValleLia.Drawing.Viewport viewport in base.Viewports.Values)
            {
                // First pass: collect every name and viewport name used by the viewports that are
                // not being deleted.
                if ( viewportIDs.Contains(viewport.ID))
                {
                    // 削除対象のビューポートは対象外とする
                    continue;
                }

                // 名前を保持
                if ( !string.IsNullOrEmpty(viewport.Name) 
                     && !removeExceptionViewports.Contains(viewport.Name))
                {
                    // ビュー名前が存在し、まだ保持していない場合
                    removeExceptionViewports.Add(viewport.Name);
                }

                string[] names = viewport.ViewportNames;
                if ( names != null ) 
                {
                    foreach (string name in names)
                    {
                        if (!removeExceptionViewports.Contains(name))
                        {
                            removeExceptionViewports.Add(name);
                        }
                    }
                }
            }

            // 削除対象のビューポートのビュー名前、番号で
            // 削除対象外の物と被るものを削除
            ValleLia.Tools.StringCollection viewports = new ValleLia.Tools.StringCollection();

            for ( int i =0; i < viewportIDs.Count; i ++ )
            {
                // Second pass: keep the names of deleted viewports that no surviving viewport
                // still uses, without duplicates. A name shared with a survivor is left out, so
                // entities found by that name are not offered for deletion.
                ValleLia.Drawing.Viewport _viewport = base.Viewports[viewportIDs[i]];

                if ( _viewport != null )
                {
                    if ( !string.IsNullOrEmpty(_viewport.Name) 
                        && !removeExceptionViewports.Contains(_viewport.Name)
                        && !viewports.Contains(_viewport.Name)
                    )
                    {
                        // ビュー名前が存在し、かつ削除対象外と被らない場合
                        viewports.Add(_viewport.Name);
                    }

                    string[] names = _viewport.ViewportNames;
                    if (names != null)
                    {
                        foreach (string name in names)
                        {
                            if (!removeExceptionViewports.Contains(name)
                             && !viewports.Contains(name)
                             )
                            {
                                viewports.Add(name);
                            }
                        }
                    }
                }
            }

            // 紐づいているビューポートを取得する
            if ( viewports.Count > 0)
            {
                // ビューポート名を持つ物
                DbEntities attachedViewports = base.FindEntities(new FindEntitiesByPrivateViewport(viewports,true));

                // If entities are found by those names, the user confirms in the dialog. Anything
                // but OK aborts the whole delete, and the found entities are deleted only when
                // IsDelete is set.
                if (attachedViewports.Count > 0)
                {
                    ViewportDeleteDialog dialog = new ViewportDeleteDialog();
                    dialog.Text = base.Name;
                    dialog.SetMessage(false, attachedViewports.Count);

                    DialogResult result = Application.ModalDialog.Show(dialog);

                    if (result != DialogResult.OK)
                    {
                        // OKではない場合
                        GC.KeepAlive(this);
                        return;
                    }

                    if (dialog.IsDelete)
                    {
                        base.DeleteEntities(attachedViewports);
                    }
                }
            }

            // ビューポート削除
            for (int i = 0; i < viewportIDs.Count; i++)
            {
                // Each viewport is deleted together with the existing entities listed in its
                // SectionViewMarkIDs; IDs that no longer resolve are skipped.
                uint viewportID = viewportIDs[i];

                DbEntity viewport = base.FindEntity(viewportID);

                if (viewport != null)
                {
                    Viewport viewportEntity = viewport as Viewport;
                    if (viewportEntity != null)
                    {
                        // ビューポートを配置されている断面図の削除
                        foreach( uint sectionID in viewportEntity.SectionViewMarkIDs)
                        {
                            DbEntity entity = base.FindEntity(sectionID);
                            if (entity == null)
                            {
                                continue;
                            }

                            entity.Delete();
                        }
                    }

                    viewport.Delete();
                }
            }

            // One flush commits every deletion, and then the command ends.
            base.FlushUpdateEntities();
            base.CommandEnd();
        }

        #endregion

        #region ビューコピー
        /// <summary>
        /// ビューコピー予想図の描画
        /// </summary>
        /// <param name="basePoint">描画を行う際の基点</param>
        private void CreateRubber(Point basePoint)
        {
            RubberOfPrimitive rubber = this.rubberForViewCopy;

            // Any older copy preview is hidden and replaced with one blank rectangle per selected
            // view; OnMovePoint fills in their centres and sizes later.
            if (rubber != null && rubber.Visible)
            {
                rubber.Visible = false;
                SetRedrawRubber();
            }

            this.rubberForViewCopy = new RubberOfPrimitive();

            Color color = ValleLia.Application.SystemColors.Rubber;
            this.rubberForViewCopy.SetFixColor(color);

            for (int i = 0; i < this.selectedViewportEntities.Count; i++)
            {
                ValleLia.Primitives.Rectangle primitive = new ValleLia.Primitives.Rectangle();

                primitive.PenColor = 7;
                primitive.PenWidth = 1;
                primitive.PenPattern = 1;

                Point normal = Point.ZVector;
                primitive.Shape.Normal = normal;

                Point vectorOfX = Point.XVector;
                primitive.Shape.Vector = vectorOfX;

                this.rubberForViewCopy.Add(primitive);
            }


            // The new rubber is registered with the base each time a copy is armed.
            base.AddRubberItem(this.rubberForViewCopy);

            // トラッカー表示状態を切り替える
            SetTrackerDisplay(false);


            // 選択ポイントオペレーションの配置設定
            this.selectPoint.SetBasePoint(basePoint);

            // 基準点トラッカーを移動
            this.basePointTracker.LayoutID = this.selectedViewportEntities[0].LayoutID;
            // The base point tracker takes the first selected view's layout before being placed at
            // the copy base point.
            this.basePointTracker.Point = basePoint;

            // 基準点トラッカー表示
            this.basePointTracker.Visible = true;

            // トラッカー位置指定
            base.SelectItem = this.selectPoint;

            // The copy flag is set and a fresh backup taken after SelectItem changes, so later
            // previews and cancels restore from this point.
            this.isClickViewCopyButton = true;

            BackupViewportParameter();

            SetSelectButtonEnabled();
            SetOperationMessage();
        }

        /// <summary>
        /// ビューポートの作成
        /// </summary>
        /// <param name="vector">コピー元からの移動ベクトル</param>
        /// <param name="id">コピー元ビューポートのID</param>
        /// <returns>作成したビューポート</returns>
        private Viewport CreateViewport(Point vector, uint id)
        {
            // 選択したビューポートを取得
            Viewport viewportEntity = base.FindEntity(id) as Viewport;

            Layout layout = base.Layouts[viewportEntity.LayoutID];

            if (viewportEntity != null && layout != null)
            {
                RectangleF range = viewportEntity.Range;

                range.X = (float)(range.X + vector.X);
                range.Y = (float)(range.Y + vector.Y);

                // The new entity copies its basic data from the source; its range, centre, sort
                // number and hollow ranges are then set explicitly.
                Viewport createdEntity = (Viewport)base.CreateEntity(typeof(Viewport));
                createdEntity.LayoutID = layout.ID;
                createdEntity.CopyBasicData(viewportEntity);

                createdEntity.Range = range;


                //中心位置をコピー
                Point center = viewportEntity.Center;
                createdEntity.Center = center;

                // ソート番号は一番大きなもの
                createdEntity.SortNo = layout.ViewportList.GetMaximumSortNo() + 1;

                // 穴あき円の相対情報を再計算
                RectangleF rectOfSource = viewportEntity.Range;

                ValleLia.Math.Rectangle srcRectangle = new ValleLia.Math.Rectangle(rectOfSource);
                // Both rectangles have the same size, so the difference of their centres equals
                // the copy vector, and each hollow range is moved by it.
                ValleLia.Math.Rectangle tgtRectangle = new ValleLia.Math.Rectangle(range);

                Point diff = tgtRectangle.Center - srcRectangle.Center;   // ビューポートを作成する場合、関係が分からなくなるので、作成した物として考えず、移動したものとして考える。

                // 穴あき円計算
                List<RectangleF> hollowRanges = viewportEntity.HollowRangeList;
                int hollowCount = hollowRanges.Count;

                RectangleF determinedHollowRange;
                ValleLia.Math.Rectangle primitiveHollowRange;
                for (int i = 0; i < hollowCount; i++)
                {
                    // 相対位置修正
                    determinedHollowRange = hollowRanges[i];

                    primitiveHollowRange = new ValleLia.Math.Rectangle(determinedHollowRange);

                    primitiveHollowRange.Move(diff);

                    determinedHollowRange = primitiveHollowRange.GetRangeOnXY();

                    hollowRanges[i] = determinedHollowRange;
                }

                createdEntity.HollowRangeList = hollowRanges;


                // 開始オフセット保存
                createdEntity.SaveOffsetByCurrentScrollPosition();


                // ビューポートリストの並び替え
                layout.ViewportList.Sort();

                GC.KeepAlive(this);
                return createdEntity;
            }

            GC.KeepAlive(this);
            return null;
        }

        /// <summary>
        /// 指定したビューのみを選択状態にする
        /// </summary>
        /// <param name="viewportIDs">選択するビューポートのIDリスト</param>
        private void SelectOnlySpecifiedView(List<uint> viewportIDs)
        {
            // A null list leaves the selection unchanged.
            if(viewportIDs == null)
            {
                GC.KeepAlive(this);
                return;
            }

            // 一旦、選択ビューを解除
            ChangeDisplayViewportButton(true);

            // 全て解除を行う
            for (int i = this.selectedViewportEntities.Count - 1; i >= 0; i--)
            {
                // Every selected view is removed, iterating backwards because the list shrinks.
                // Then each listed ID that exists, is unlocked and is not already selected is
                // added.
                RemoveSelectedViewportEntity(this.selectedViewportEntities[i]);
            }

            // ビュー選択を行う
            for (int i = 0; i < viewportIDs.Count; i++)
            {
                Viewport viewport = base.FindEntity(viewportIDs[i]) as Viewport;

                if (viewport != null && viewport.Lock == false)
                {
                    if (!this.selectedViewportEntities.Contains(viewport))
                    {
                        AddSelectedViewportEntity(viewport);
                    }
                }
            }

            // 矩形表示・最前面の表記を再設定を行う
            ChangeDisplayViewportButton(false);
            // If none of the IDs qualifies, the selection stays empty and SetPanelButtonEnabled
            // takes its zero-selection branch.
            SetPanelButtonEnabled();
            SetTrackerPosition();
            SetSelectButtonEnabled();
            SetOperationMessage();
        }
        #endregion 
        #endregion

    #endregion

    }
}
