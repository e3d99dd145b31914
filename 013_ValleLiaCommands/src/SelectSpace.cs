/*
 * Hit-tests zone entities under the cursor and lets the user pick one. A search first finds the
 * viewport under the cursor, then gathers matching zones, first from each external entity list and
 * then from the viewport's own entities. `SelectType` filters them, and `Command.OnSelectingSpace`
 * can reject each one. The first candidate becomes `tempItem`, and Next/Prev operations cycle
 * through `searchItems`. While cycling, `nextMode` keeps the chosen candidate until the cursor
 * leaves the old search range. Changes reach `Command` through `OnMoveSpace` or `OnLeaveSpace`,
 * releasing the mouse commits through `OnSelectSpace`, and `DrawLayoutRubber` highlights the
 * current candidate.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using ValleLia.Databases;
using ValleLia.Drawing;
using ValleLia.Entities.General;
using ValleLia.Tools;
using Zone = ValleLia.Entities.General.Zone;
using Point = System.Drawing.Point;

namespace ValleLia.Commands {

    public class SelectSpace : SelectItem {
        // 編集選択するパネル
        private DrawingPanel activeDrawingPanel;

        // 編集選択する座標
        private Point activeMousePoint;

        // 検索領域
        private RectangleF searchRange;

        // 検索候補リスト
        private List<SelectedSpace> searchItems;
        /// <summary>
        /// Index of `tempItem` within `searchItems`: -1 when there are no candidates, otherwise 0
        /// to Count-1, wrapping at both ends in `NextSearch` and `PrevSearch`.
        /// </summary>
        private int searchItemPosition;

        // 選択EntityDrawの自動取得
        private SelectedSpace tempItem;

        // 選択EntityDrawを次候補へ
        private bool nextMode;
        /// <summary>
        /// Cursor resource name used by `SetCursor`; a null or empty value falls back to "Arrow".
        /// </summary>
        public string CursorName;

        /// <summary>
        /// Filters candidates. `Both` accepts every zone, `Zone` rejects rooms and board
        /// territories, and `Room` keeps only rooms.
        /// </summary>
        public SelectSpaceType SelectType;

        /// <summary>
        /// Reads the Alt key on each call and passes its state to `IsSearchEntity` as the
        /// layer-related flag.
        /// </summary>
        private bool IsNotUseLayerBySearch() {
            bool isNotUseLayerBySearch = Application.ModifierKeys.Alt;
            return isNotUseLayerBySearch;
        }

        /// <summary>
        /// Rebuilds the candidate list for a panel point, or clears it when the panel is null. It
        /// raises `OnMoveSpace` or `OnLeaveSpace` only when the current entity actually changes.
        /// </summary>
        private void Search(DrawingPanel drawingPanel, Point point) {
            if (activeDrawingPanel != null && activeDrawingPanel != drawingPanel) {
                activeDrawingPanel.HideToolTip();
            }

            // 画面内を検索
            if (nextMode && drawingPanel != null && drawingPanel == activeDrawingPanel && tempItem != null) {
                // While cycling, a rectangle the size of the new range is centred on the old
                // search range. If it still overlaps the new range, the cursor counts as near and
                // the cycled candidate is kept. Example: with 10-wide ranges and the old centre at
                // x=100, the test box spans 95–105. A cursor centred at 108 (103–113) overlaps and
                // keeps the candidate, while one at 112 (107–117) triggers a new search.
                RectangleF newRange = GetSearchRange(drawingPanel, point, tempItem.Viewport);
                RectangleF lastRange = newRange;
                lastRange.X = (float) (searchRange.X + searchRange.Width * 0.5 - lastRange.Width * 0.5);
                lastRange.Y = (float) (searchRange.Y + searchRange.Height * 0.5 - lastRange.Height * 0.5);

                // 前回検索範囲内か？
                if (lastRange.IntersectsWith(newRange)) {
                    activeMousePoint = point;
                    UpdateStatusBarPoint();
                    UpdateToolTip();
                    return;
                }
            }

            //選択アイテムを更新
            SelectedSpace lastTempItem = tempItem;
            activeDrawingPanel = drawingPanel;
            activeMousePoint = point;
            tempItem = null;
            // Every new search starts from an empty list and leaves cycling mode.
            searchItems.Clear();
            searchItemPosition = -1;
            nextMode = false;

            if (activeDrawingPanel != null) {
                Layout layout = Database.Layouts[activeDrawingPanel.LayoutID];

                // Searches only when a viewport lies under the cursor; otherwise the list stays
                // empty and the method returns early, raising OnLeaveSpace if a candidate was current.
                if (layout != null && (layout.IsViewportBar == false)) {
                    ValleLia.Math.Point dPoint = (ValleLia.Math.Point) activeDrawingPanel.PointToPaper(activeMousePoint);
                    PointF paperPoint = (PointF) dPoint;
                    Viewport viewport = layout.FindViewport(paperPoint);

                    if (viewport == null) {
                        if (lastTempItem != null) {
                            Command.OnLeaveSpace();
                        }

                        UpdateStatusBarPoint();
                        UpdateToolTip();

                        if (lastTempItem != null) {
                            Database.SetRedrawRubber();
                        }

                        return;
                    }

                    // Stored so later moves in cycling mode can be compared with this range.
                    searchRange = GetSearchRange(activeDrawingPanel, activeMousePoint, viewport);

                    // 外部参照の選択
                    for (int externalIndex = 0; externalIndex < viewport.ExternalDrawEntitiesList.Count; externalIndex++) {
                        // Each external entity list's base point is mapped to paper coordinates by
                        // the viewport's paper matrix and scale. The search range and cursor point
                        // are then shifted back by it, so the list's entities are tested in their
                        // own offset frame.
                        ValleLia.Math.Matrix extarnalToPaperMatrix = viewport.ToPaperMatrix;

                        ValleLia.Math.Point baseModelPoint = viewport.ExternalDrawEntitiesList[externalIndex].SettingItem.BasePoint * extarnalToPaperMatrix * viewport.Scale;
                        PointF baseWindowPoint = (PointF) baseModelPoint;

                        RectangleF externalSearchRange = searchRange;
                        externalSearchRange.Offset(-baseWindowPoint.X, -baseWindowPoint.Y);

                        ValleLia.Math.Point externalPoint = dPoint;
                        externalPoint -= (ValleLia.Math.Point) baseWindowPoint;

                        foreach (DrawEntity drawEntity in viewport.ExternalDrawEntitiesList[externalIndex].DrawEntities.Values) {
                            // Only zone entities are candidates; other entity types are skipped.
                            if (drawEntity.Entity is Zone == false) {
                                continue;
                            }

                            if (drawEntity.IsSearchEntity(externalSearchRange, activeDrawingPanel.Scale, IsNotUseLayerBySearch()) == false) {
                                continue;
                            }

                            switch (SelectType) {
                                case SelectSpaceType.Zone:
                                    if (((Zone)drawEntity.Entity).IsRoom || ((Zone)drawEntity.Entity).IsBoardTerritory) {
                                        continue;
                                    }

                                    break;
                                case SelectSpaceType.Room:
                                    if (((Zone)drawEntity.Entity).IsRoom == false) {
                                        continue;
                                    }

                                    break;
                            }

                            if (((Zone)drawEntity.Entity).IsInSidePoint(externalPoint, viewport) == false) {
                                continue;
                            }

                            SelectedSpace temp = new SelectedSpace();
                            temp.Viewport = viewport;
                            temp.Layout = layout;
                            temp.Entity = (Zone)drawEntity.Entity;

                            // `Command` can reject a candidate by returning false; rejected zones
                            // never enter the list.
                            if (Command.OnSelectingSpace(temp)) {
                                searchItems.Add(temp);
                            }
                        }
                    }

                    // 通常図形
                    foreach (DrawEntity drawEntity in viewport.DrawEntities.Values) {
                        if (drawEntity.Entity is Zone == false) {
                            continue;
                        }

                        if (drawEntity.IsSearchEntity(searchRange, activeDrawingPanel.Scale, IsNotUseLayerBySearch()) == false) {
                            continue;
                        }

                        switch (SelectType) {
                            case SelectSpaceType.Zone:
                                if (((Zone)drawEntity.Entity).IsRoom || ((Zone)drawEntity.Entity).IsBoardTerritory) {
                                    continue;
                                }

                                break;
                            case SelectSpaceType.Room:
                                if (((Zone)drawEntity.Entity).IsRoom == false) {
                                    continue;
                                }

                                break;
                        }

                        if (((Zone)drawEntity.Entity).IsInSidePoint(dPoint, viewport) == false) {
                            continue;
                        }

                        SelectedSpace space = new SelectedSpace();
                        space.Viewport = viewport;
                        space.Layout = layout;
                        space.Entity = (Zone)drawEntity.Entity;

                        if (Command.OnSelectingSpace(space)) {
                            searchItems.Add(space);
                        }
                    }
                }
            }

            // The first candidate found becomes current, so an accepted external zone takes
            // precedence over the viewport's own zones.
            if (searchItems.Count > 0) {
                tempItem = searchItems[0];
                searchItemPosition = 0;
            }

            // With no candidate before or now, nothing is notified or redrawn.
            if (tempItem == null && lastTempItem == null) {
                UpdateStatusBarPoint();
                UpdateToolTip();
            } else {
                if (tempItem != null) {
                    DbEntity item = tempItem.Entity;

                    if (item != null) {
                        if (lastTempItem != null && lastTempItem.Entity != null) {
                            // The same entity, matched by both external ID and ID, counts as
                            // unchanged, so the move notification and redraw are skipped.
                            if (item.ExternalID == lastTempItem.Entity.ExternalID && tempItem.Entity.ID == lastTempItem.Entity.ID) {
                                UpdateStatusBarPoint();
                                UpdateToolTip();

                                return;
                            }
                        }
                    }
                }

                // Reached when the entity changed, appeared or disappeared; a null `tempItem` here
                // means a candidate was lost, so `OnLeaveSpace` is raised.
                if (tempItem != null) {
                    SelectedSpace space = tempItem;
                    Command.OnMoveSpace(space);
                } else {
                    Command.OnLeaveSpace();
                }

                UpdateStatusBarPoint();
                UpdateToolTip();
                Database.SetRedrawRubber();
            }
        }

        /// <summary>
        /// Needs at least two candidates. It sets `nextMode` so small mouse moves keep the chosen
        /// one. With 3 items, position 2 advances to 3 and wraps to 0.
        /// </summary>
        private void NextSearch() {
            if (searchItems.Count < 2) {
                return;
            }

            nextMode = true;
            searchItemPosition++;

            if (searchItemPosition >= searchItems.Count) {
                searchItemPosition = 0;
            }

            SelectedSpace temp = searchItems[searchItemPosition];
            tempItem = temp;

            Command.OnMoveSpace(temp);

            UpdateStatusBarPoint();
            UpdateToolTip();
            Database.SetRedrawRubber();
        }

        /// <summary>
        /// Steps backward with the same rules; with 3 items, position 0 becomes -1 and wraps to 2.
        /// </summary>
        private void PrevSearch() {
            if (searchItems.Count < 2) {
                return;
            }

            nextMode = true;

            if (--searchItemPosition < 0) {
                searchItemPosition = searchItems.Count - 1;
            }

            SelectedSpace temp = searchItems[searchItemPosition];
            tempItem = temp;

            Command.OnMoveSpace(temp);

            UpdateStatusBarPoint();
            UpdateToolTip();
            Database.SetRedrawRubber();
        }

        /// <summary>
        /// The chosen item is kept in a local before the candidate state is cleared, so the status
        /// bar, tooltip and rubber band are reset before `OnSelectSpace` receives it.
        /// </summary>
        private void Select() {
            SelectedSpace selectedSpace = tempItem;

            if (selectedSpace != null) {
                SelectedSpace selectedSpaceByGuid = selectedSpace;

                tempItem = null;
                searchItems.Clear();
                searchItemPosition = -1;
                nextMode = false;

                UpdateStatusBarPoint();
                UpdateToolTip();
                Database.SetRedrawRubber();
                Command.OnSelectSpace(selectedSpaceByGuid);
            }
        }

        /// <summary>
        /// Shows model coordinates when the cursor is inside a viewport of the panel's layout;
        /// otherwise it clears the text.
        /// </summary>
        private void UpdateStatusBarPoint() {
            if (activeDrawingPanel != null) {
                Layout layout = Database.Layouts[activeDrawingPanel.LayoutID];

                if (layout != null) {
                    PointF point = activeDrawingPanel.PointToPaper(activeMousePoint);

                    Viewport viewport = layout.FindViewport(point);

                    if (viewport != null) {
                        ValleLia.Math.Point modelPoint = (ValleLia.Math.Point) point;
                        modelPoint = viewport.PointToModel(modelPoint);
                        SetStatusBarPointText(DrawingMode.Model, viewport, modelPoint);
                    } else {
                        SetStatusBarPointText();
                    }
                } else {
                    SetStatusBarPointText();
                }
            } else {
                SetStatusBarPointText();
            }
        }

        /// <summary>
        /// Shows the entity's appellation and a 1-based position, so index 0 of 3 candidates reads
        /// "1/3". It hides the tooltip when there is no current entity.
        /// </summary>
        private void UpdateToolTip() {
            if (activeDrawingPanel != null) {
                if (tempItem != null) {
                    DbEntity item = tempItem.Entity;

                    if (item != null) {
                        string toolTipByGuid = item.Appellation;

                        toolTipByGuid += $"\n{searchItemPosition + 1}/{searchItems.Count} (Space=次候補, Ctrl+Space=前候補)";

                        // ツールチップを表示
                        activeDrawingPanel.ShowToolTip(toolTipByGuid);

                        return;
                    }
                }

                // ツールチップを非表示
                activeDrawingPanel.HideToolTip();
            }
        }

        // 編集モード変更の可否
        internal override bool IsEnableDrawingModeChange() {
            return false;
        }

        // 選択モード（PaperSpace or ModelSpace）
        internal override DrawingMode GetSelectDrawingMode() {
            // Follows the mode held by `Command` instead of keeping its own.
            DrawingMode drawingMode = Command.DrawingMode;
            return drawingMode;
        }

        // 開始時のイベント
        internal override void Start() {
        }

        // 終了時のイベント
        internal override void End() {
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
        }

        // 左ボタンクリック中のマウス移動
        internal override void MouseDrag(DrawingPanel drawingPanel, Point point) {
            // Dragging searches like a plain move, so the candidate keeps tracking the cursor
            // while the button is held.
            Search(drawingPanel, point);
        }

        // 左ボタンを離す
        internal override void MouseUp(DrawingPanel drawingPanel, Point point) {
            Select();
        }

        // マウスが移動した
        internal override void MouseMove(DrawingPanel drawingPanel, Point point) {
            Search(drawingPanel, point);
        }

        // マウスがパネルから離れた
        internal override void MouseLeave(DrawingPanel drawingPanel) {
            // A null panel clears the candidates. If one was current, `OnLeaveSpace` fires and the
            // rubber band is redrawn.
            Search(null, Point.Empty);
        }

        // マウス右ドラッグ開始
        internal override void MouseDragingRightDown(DrawingPanel drawingPanel, Point point) {
        }

        // キー押された
        internal override void KeyDown(DrawingPanel drawingPanel, KeyEventArgs e) {
        }

        // マウスカーソルを変更
        internal override void SetCursor(DrawingPanel drawingPanel, Point point) {
            if (string.IsNullOrEmpty(CursorName)) {
                drawingPanel.Cursor = Application.Cursors["Arrow"];
            } else {
                drawingPanel.Cursor = Application.Cursors[CursorName];
            }
        }

        // キー押された
        internal override void Operation(string operation, string value) {
            // "RepeatTemp" re-sends the current candidate to `OnMoveSpace` without searching
            // again.
            if (operation == "Next") {
                NextSearch();
            } else if (operation == "Prev") {
                PrevSearch();
            } else if (operation == "RepeatTemp") {
                SelectedSpace selectedSpace = tempItem;
                if (selectedSpace != null) {
                    Command.OnMoveSpace(selectedSpace);
                }
            }
        }

        // キー押された
        internal override void OperationStatus(string operation, CommandStatus status) {
            if (operation == "Next") {
                // Cycling is offered only when there are at least two candidates to switch
                // between.
                status.Enabled = (searchItems.Count > 1);
            } else if (operation == "Prev") {
                status.Enabled = (searchItems.Count > 1);
            } else if (operation == "RepeatTemp") {
                status.Enabled = (tempItem != null);
            }
        }

        // Enterキー押された
        internal override bool Enter() {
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
            // Highlights the current zone only on panels that show its viewport's layout. The pen
            // width is fixed at 5 screen units for this draw and reset to 0 afterwards. An entity
            // with a positive external ID goes into the dictionary keyed by that ID; otherwise it
            // goes into the plain ID list.
            if (tempItem != null && tempItem.Entity != null) {
                if (drawingPanel.LayoutID == tempItem.Viewport.LayoutID) {
                    drawingResource.FixRubberPenWidthOfScreen = 5;

                    // 検索アイテム
                    UInt32Collection entityIds = new UInt32Collection();
                    UInt32CollectionDictionary externalSearchEntityDictionary = new UInt32CollectionDictionary();

                    if (tempItem.Entity.ExternalID > 0) {
                        UInt32Collection ids = new UInt32Collection();
                        ids.Add(tempItem.Entity.ID);
                        externalSearchEntityDictionary[tempItem.Entity.ExternalID] = ids;
                    } else {
                        entityIds.Add(tempItem.Entity.ID);
                    }

                    tempItem.Layout.DrawSearchModel(drawingResource, entityIds, externalSearchEntityDictionary);

                    drawingResource.FixRubberPenWidthOfScreen = 0;
                }
            }
        }

        // 指定した描画部の描画処理
        internal override void DrawWindowRubber(DrawingPanel drawingPanel, Graphics graphics) {
        }

        /// <summary>
        /// Controls which zones `Search` accepts; see `SelectType`.
        /// </summary>
        public enum SelectSpaceType {
            Both,
            Zone,
            Room,
        }
    }
}
