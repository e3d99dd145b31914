/*
 * Lets the user pick a snap point on a drawing entity. On each mouse move or Next/Prev operation,
 * the base class recomputes the search point, `SetTempItem` copies it into `tempItem`, and
 * `IsChangedTempItem` compares it with the `lastTempItem` snapshot taken just before. A change
 * raises `OnMoveSearchPoint` or `OnLeaveSearchPoint` on `Command`. Releasing the mouse passes a
 * copy of the current item to `OnSelectSearchPoint`. Each step must run in the order snapshot,
 * search, fill, compare, or the change test compares the wrong states. `Start` and `End` turn
 * `Database.HideViewButtonOnlyCurrentViewport` on and off around the command.
 */
using System.Drawing;
using System.Windows.Forms;
using ValleLia.Databases;
using ValleLia.Drawing;
using ValleLia.Entities;
using ValleLia.Tools;

namespace ValleLia.Commands {
    public class SelectSearchPoint : SelectSearchPointItem {
        // テンポラリーアイテム
        private bool enableTempItem;
        /// <summary>
        /// Reused for every mouse event: `SetTempItem` resets and refills it in place. Move
        /// notifications pass this same object, while `Select` hands `Command` a separate object
        /// filled by `Copy`.
        /// </summary>
        private SelectedSearchPoint tempItem;

        // 前回のテンポラリーアイテム
        private bool enableLastTempItem;

        /// <summary>
        /// Snapshot of `tempItem` taken by `SetLastTempItem` before each search, so
        /// `IsChangedTempItem` can tell whether the snapped point differs from the previous one.
        /// </summary>
        private SelectedSearchPoint lastTempItem;

        // 選択モード
        private DrawingMode drawingMode;
        /// <summary>
        /// Cursor resource name used by `SetCursor`; a null or empty value falls back to
        /// "SelectPoint".
        /// </summary>
        public string CursorName;
        /// <summary>
        /// Extra tooltip line placed after the search point name and before the next-search
        /// message.
        /// </summary>
        public string ToolTipText;

        public SelectSearchPoint() {
            tempItem = new SelectedSearchPoint();
            lastTempItem = new SelectedSearchPoint();
        }

        protected override bool SnapMode => true;

        /// <summary>
        /// Must run before the search point is recomputed; otherwise the snapshot equals the new
        /// state and no move or leave event is raised.
        /// </summary>
        private void SetLastTempItem() {
            enableLastTempItem = enableTempItem;
            lastTempItem.Copy(tempItem);
        }

        /// <summary>
        /// An enabled-state flip counts as a change, two disabled states never do, and two enabled
        /// states differ only when `IsEqual` says so. For example, enabled last time and disabled
        /// now returns true, and the caller raises `OnLeaveSearchPoint`.
        /// </summary>
        private bool IsChangedTempItem() {
            bool newEnableTempItem = enableTempItem;

            if (enableLastTempItem != newEnableTempItem) {
                return true;
            }

            if (newEnableTempItem == false) {
                return false;
            }

            bool changedTempItem = !(lastTempItem.IsEqual(tempItem));

            return changedTempItem;
        }

        private bool IsEnabledTempItem() {
            return enableTempItem;
        }

        /// <summary>
        /// Clears the item, then fills it only when both a search point and a draw entity exist.
        /// For end, center and midpoint snaps, the property name is derived from the entity's
        /// geometry at the point; otherwise it is taken from the search point itself.
        /// </summary>
        private void SetTempItem() {
            tempItem.Reset();

            enableTempItem = false;

            if (SearchSearchPoint != null && SearchDrawEntity != null) {
                tempItem.Layout = SearchLayout;
                tempItem.Viewport = SearchViewport;
                tempItem.Entity = (DbEntity) SearchDrawEntity.Entity;
                tempItem.Point = SearchSearchPoint.Point;

                if (SearchSearchPoint.OSnapType == OSnapType.SearchEnd ||
                    SearchSearchPoint.OSnapType == OSnapType.SearchCenter ||
                    SearchSearchPoint.OSnapType == OSnapType.SearchMidPoint) {
                    if (SearchDrawEntity.Entity != null) {
                        tempItem.PropertyName =
                            SearchDrawEntity.Entity.PrimitivePointToParameterName(SearchSearchPoint.Point);
                    } else {
                        tempItem.PropertyName = string.Empty;
                    }
                } else {
                    tempItem.PropertyName = SearchSearchPoint.PropertyName;
                }

                // Enabling only after all fields are set keeps a half-filled item from being
                // reported as valid.
                enableTempItem = true;
            }
        }

        /// <summary>
        /// Both flags are cleared even when nothing was selected. On the next move, the snapshot is
        /// then disabled, so a still-valid point shows as changed and `OnMoveSearchPoint` fires
        /// again.
        /// </summary>
        private void Select() {
            if (enableTempItem) {
                SelectedSearchPoint selectedSearchPoint = new SelectedSearchPoint();
                selectedSearchPoint.Copy(tempItem);

                if (ActiveDrawingPanel != null) {
                    ActiveDrawingPanel.HideToolTip();
                }

                Command.OnSelectSearchPoint(selectedSearchPoint);
            }

            enableTempItem = false;
            enableLastTempItem = false;
        }

        /// <summary>
        /// Full refresh after the mouse point changes: snapshot, re-search, refill, notify on
        /// change, then refresh the status bar, tooltip and rubber band.
        /// </summary>
        private void ChangedActiveMousePoint() {
            SetLastTempItem();

            SetSearchPoint();

            SetTempItem();

            if (IsChangedTempItem()) {
                if (enableTempItem) {
                    SelectedSearchPoint item = tempItem;
                    Command.OnMoveSearchPoint(item);
                } else {
                    Command.OnLeaveSearchPoint();
                }
            }

            UpdateStatusBarPoint();
            UpdateToolTip();

            if (ActiveDrawingPanel != null) {
                ActiveDrawingPanel.SetRedrawRubber();
            }
        }

        /// <summary>
        /// Same sequence as a mouse move, but it steps to the next candidate at the same spot. It
        /// returns early when no search point exists, so no snapshot is taken.
        /// </summary>
        private void NextOperation() {
            if (SearchSearchPoint == null) {
                return;
            }

            SetLastTempItem();

            NextSearchPoint();

            SetTempItem();

            if (IsChangedTempItem()) {
                if (enableTempItem) {
                    SelectedSearchPoint item = tempItem;
                    Command.OnMoveSearchPoint(item);
                } else {
                    Command.OnLeaveSearchPoint();
                }
            }

            UpdateStatusBarPoint();
            UpdateToolTip();

            if (ActiveDrawingPanel != null) {
                ActiveDrawingPanel.SetRedrawRubber();
            }
        }

        /// <summary>
        /// Mirror of `NextOperation` that steps to the previous candidate.
        /// </summary>
        private void PrevOperation() {
            if (SearchSearchPoint == null) {
                return;
            }

            SetLastTempItem();

            PrevSearchPoint();

            SetTempItem();

            if (IsChangedTempItem()) {
                if (enableTempItem) {
                    SelectedSearchPoint item = tempItem;
                    Command.OnMoveSearchPoint(item);
                } else {
                    Command.OnLeaveSearchPoint();
                }
            }

            UpdateStatusBarPoint();
            UpdateToolTip();

            if (ActiveDrawingPanel != null) {
                ActiveDrawingPanel.SetRedrawRubber();
            }
        }

        /// <summary>
        /// While a point is snapped, shows the snapped coordinates. Otherwise it shows the cursor's
        /// paper point, converted to model coordinates in model mode when a viewport is active, and
        /// clears the text when there is no panel, no layout, or no viewport in model mode.
        /// </summary>
        private void UpdateStatusBarPoint() {
            if (enableTempItem && SearchSearchPoint != null) {
                SetStatusBarPointText(GetSelectDrawingMode(), ActiveViewport, SearchSearchPoint.Point);
            } else if (ActiveDrawingPanel != null) {
                if (ActiveLayout != null) {
                    ValleLia.Math.Point point = ActivePaperPoint;

                    if (GetSelectDrawingMode() == DrawingMode.Model) {
                        Viewport viewport = ActiveViewport;

                        if (viewport != null) {
                            point = viewport.PointToModel(point);
                            SetStatusBarPointText(DrawingMode.Model, viewport, point);
                        } else {
                            SetStatusBarPointText();
                        }
                    } else {
                        SetStatusBarPointText(DrawingMode.PaperSpace, null, point);
                    }
                } else {
                    SetStatusBarPointText();
                }
            } else {
                SetStatusBarPointText();
            }
        }

        /// <summary>
        /// Builds the tooltip from up to three parts joined by newlines: the search point name,
        /// `ToolTipText` and the next-search message. For example, "End", "Pick base" and a message
        /// give three lines. A blank part is skipped, but the message line is always preceded by a
        /// newline.
        /// </summary>
        private void UpdateToolTip() {
            if (ActiveDrawingPanel != null) {
                if (enableTempItem) {
                    string toolTipByGuid = GetSearchPointName();

                    if (!string.IsNullOrEmpty(ToolTipText)) {
                        if (!string.IsNullOrEmpty(toolTipByGuid)) {
                            toolTipByGuid += "\n";
                        }

                        toolTipByGuid += ToolTipText;
                    }

                    string operationByGuid = GetNextSearchMessage();

                    if (!string.IsNullOrEmpty(operationByGuid)) {
                        toolTipByGuid += "\n";
                        toolTipByGuid += operationByGuid;
                    }

                    ActiveDrawingPanel.ShowToolTip(toolTipByGuid);
                } else {
                    ActiveDrawingPanel.HideToolTip();
                }
            }
        }

        /// <summary>
        /// Clearing both flags makes the next mouse move count as a change, so listeners hear about
        /// the point again under the new mode.
        /// </summary>
        public void SetDrawingMode(DrawingMode drawingMode) {
            this.drawingMode = drawingMode;
            enableTempItem = false;
            enableLastTempItem = false;
        }

        // 編集モード変更の可否
        internal override bool IsEnableDrawingModeChange() {
            return false;
        }

        // 選択モード（PaperSpace or ModelSpace）
        internal override DrawingMode GetSelectDrawingMode() {
            return drawingMode;
        }

        // 操作メッセージ
        internal override string GetOperationMessage() {
            return null;
        }

        /// <summary>
        /// 開始時のイベント
        /// </summary>
        internal override void Start() {
            // Flags start cleared so the first move always reports its point.
            Database.HideViewButtonOnlyCurrentViewport = true;
            enableTempItem = false;
            enableLastTempItem = false;
        }

        /// <summary>
        /// 終了時のイベント
        /// </summary>
        internal override void End() {
            // Tooltip, rubber band and status text are cleared only when a panel is active.
            Database.HideViewButtonOnlyCurrentViewport = false;
            enableTempItem = false;

            if (ActiveDrawingPanel != null) {
                ActiveDrawingPanel.SetRedrawRubber();
                ActiveDrawingPanel.HideToolTip();
                SetStatusBarPointText();
            }
        }

        /// <summary>
        /// 編集モードの画面がフォーカスされた場合に呼び出される
        /// </summary>
        internal override void Activated() {
        }

        // 編集モードの全選択状態が変更された場合に呼び出される
        internal override void ModeChanged() {
        }

        // 左ボタンクリック
        internal override void MouseDown(DrawingPanel drawingPanel, Point point) {
            // Only records the pressed position; the choice is made on `MouseUp` from the item
            // found by the last move.
            SetActiveMousePoint(drawingPanel, point);
        }

        // 左ボタンクリック中のマウス移動
        internal override void MouseDrag(DrawingPanel drawingPanel, Point point) {
        }

        // 左ボタンを離す
        internal override void MouseUp(DrawingPanel drawingPanel, Point point) {
            Select();
        }

        // マウスが移動した
        internal override void MouseMove(DrawingPanel drawingPanel, Point point) {
            // When the cursor enters a different panel, the old panel's rubber band is redrawn and
            // the search is reset before the new point is recorded.
            if (ActiveDrawingPanel != drawingPanel) {
                if (ActiveDrawingPanel != null) {
                    ActiveDrawingPanel.SetRedrawRubber();
                }

                ResetSearchPoint();
            }

            SetActiveMousePoint(drawingPanel, point);
            ChangedActiveMousePoint();
        }

        // マウスがパネルから離れた
        internal override void MouseLeave(DrawingPanel drawingPanel) {
            if (ActiveDrawingPanel != null) {
                ActiveDrawingPanel.SetRedrawRubber();
                ActiveDrawingPanel.HideToolTip();
                SetStatusBarPointText();
            }

            // Runs the normal update path with no panel and an empty point, so
            // `OnLeaveSearchPoint` fires if `SetTempItem` no longer finds a point.
            SetActiveMousePoint(null, Point.Empty);
            ChangedActiveMousePoint();
        }

        // マウス右ドラッグ開始
        internal override void MouseDragingRightDown(DrawingPanel drawingPanel, Point point) {
        }

        // キー押された
        internal override void KeyDown(DrawingPanel drawingPanel, KeyEventArgs e) {
        }

        // マウスカーソルを変更
        internal override void SetCursor(DrawingPanel drawingPanel, Point point) {
            // Shows "No" when there is no layout, or in model mode when there is no active
            // viewport. Otherwise it shows `CursorName`, or "SelectPoint" when that is empty.
            if (ActiveLayout != null) {
                if (GetSelectDrawingMode() == DrawingMode.Model) {
                    if (ActiveViewport != null) {
                        if (string.IsNullOrEmpty(CursorName)) {
                            drawingPanel.Cursor = Application.Cursors["SelectPoint"];
                        } else {
                            drawingPanel.Cursor = Application.Cursors[CursorName];
                        }
                    } else {
                        drawingPanel.Cursor = Application.Cursors["No"];
                    }
                } else {
                    if (string.IsNullOrEmpty(CursorName)) {
                        drawingPanel.Cursor = Application.Cursors["SelectPoint"];
                    } else {
                        drawingPanel.Cursor = Application.Cursors[CursorName];
                    }
                }
            } else {
                drawingPanel.Cursor = Application.Cursors["No"];
            }
        }

        // キー押された
        internal override void Operation(string operation, string value) {
            // Only "Next" and "Prev" are handled; other operation names are ignored.
            if (operation == "Next") {
                NextOperation();
            } else if (operation == "Prev") {
                PrevOperation();
            }
        }

        // キー押された
        internal override void OperationStatus(string operation, CommandStatus status) {
            // Both cycling operations are enabled only while a search point exists.
            if (operation == "Next") {
                status.Enabled = (SearchSearchPoint != null);
            } else if (operation == "Prev") {
                status.Enabled = (SearchSearchPoint != null);
            }
        }

        // Enterキー押された
        internal override bool Enter() {
            // Enter and Back are not handled and report false.
            return false;
        }

        // Enterキー押された
        internal override bool EnterStatus(CommandStatus status) {
            return false;
        }

        // Backキー押された
        internal override bool Back(bool ctrl) {
            return false;
        }

        // Backキー押された
        internal override bool BackStatus(bool ctrl, CommandStatus status) {
            return false;
        }

        // レイアウトのメインループラバー処理
        internal override void DrawLayoutRubber(DrawingPanel drawingPanel, DrawingResource drawingResource) {
            // Rubber drawing is left to the base class's search highlighting.
            DrawSearchEntity(drawingPanel, drawingResource);
        }

        // 指定した描画部の描画処理
        internal override void DrawWindowRubber(DrawingPanel drawingPanel, Graphics graphics) {
            DrawSearchPoint(drawingPanel, graphics);
        }
    }
}
