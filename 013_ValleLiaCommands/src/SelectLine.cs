/*
 * Lets a command pick lines under the mouse pointer one at a time and collect them in a selection
 * list. Each mouse move maps the pointer to paper space, searches the layout directly in paper
 * mode or the viewport under the pointer in model mode, and gathers candidate lines ranked into
 * five levels, trimmed to 100. The Next and Prev operations cycle the current candidate, which
 * DrawWindowRubber draws highlighted on the panel. A mouse-up appends the current candidate to
 * Items and discards the candidates, while Back removes the last selected line or all of them. The
 * panel, pointer, layout, viewport, range, candidate list and position are shared by these steps,
 * and ResetSearchItems drops the candidate part when the pointer leaves, moves to another panel,
 * Back runs or the command ends.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

using ValleLia.Drawing;
using ValleLia.Databases;
using ValleLia.Math;
using ValleLia.Tools;

using Point = System.Drawing.Point;
using PointF = ValleLia.Math.PointF;

namespace ValleLia.Commands
{
    /// <summary>
    /// コマンドで線の選択を行うクラスです。
    /// </summary>
    public class SelectLine : SelectItem
    {
        // public members
        public enum SelectModeFlags
        {
            /// <summary>
            /// Auto (0) takes the drawing mode from the owning command, and it is the only value
            /// for which IsEnableDrawingModeChange returns true.
            /// </summary>
            Auto,
            /// <summary>
            /// Paper (1) makes GetSelectDrawingMode return PaperMode, so the search runs over the
            /// layout's own entities in paper coordinates.
            /// </summary>
            Paper,
            /// <summary>
            /// Model (2) makes the search go through the viewport under the pointer, limited to
            /// CommonTopPlane viewports when CommonTopPlaneOnly is set.
            /// </summary>
            Model,
            // An option other commands set along with the mode.
            HideMouseCursor = 1 << 3,
            MoveFloor = 1 << 4
        }

        // properties
        public List<SelectedLine> Items
        {
            // Returns the field itself, so callers see later additions and removals, and any
            // change they make is the selection this class works on.
            get { return items; }
        }

        /// <summary>
        /// Number of lines committed by mouse-up or left after Back, not the number of candidates
        /// currently under the pointer.
        /// </summary>
        public int Count
        {
            get
            {
                int count = items.Count;

                // KeepAlive keeps this instance reachable until the count has been read; it does
                // not change the result.
                GC.KeepAlive(this);
                return (count);
            }
        }

        // public fields
        public SelectModeFlags SelectMode;
        /// <summary>
        /// Name looked up in Application.Cursors by SetCursor; null or empty falls back to the
        /// SelectEntity cursor.
        /// </summary>
        public string CursorName;
        /// <summary>
        /// Passed to every search as DrawLineIncludeBezier, so it decides whether curved lines can
        /// become candidates.
        /// </summary>
        public bool SelectBezier;
        /// <summary>
        /// In model mode a viewport without CommonTopPlane is treated as if no viewport were under
        /// the pointer, consistently in the search, the status bar and the cursor.
        /// </summary>
        public bool CommonTopPlaneOnly;

        // fields
        private List<SelectedLine> items;
        /// <summary>
        /// Mode resolved at the start of the last SearchItems call.
        /// </summary>
        private DrawingMode searchDrawingMode;
        /// <summary>
        /// Panel the pointer was last over; null after MouseLeave or Back, which makes SearchItem
        /// reset instead of searching and turns UpdateToolTip into a no-op.
        /// </summary>
        private DrawingPanel activeDrawingPanel;
        /// <summary>
        /// Pointer position in window pixels from the last mouse event; converted to paper each
        /// time a search or status update needs it.
        /// </summary>
        private Point activeMousePoint;
        /// <summary>
        /// Pointer in paper coordinates at the last search; the viewport search converts it to
        /// model coordinates for each candidate's SelectPoint.
        /// </summary>
        private PointF searchPoint;
        /// <summary>
        /// Paper-space rectangle around the pointer from GetSearchRange; in model mode it is
        /// computed with the viewport under the pointer.
        /// </summary>
        private RectangleF searchRange;
        /// <summary>
        /// Layout of the last search; DrawSearchItem compares its ID with the panel being painted.
        /// </summary>
        private Layout searchLayout;
        /// <summary>
        /// Null when the last search was in paper space; DrawSearchItem uses it to decide whether
        /// candidate points must be taken through a viewport to paper.
        /// </summary>
        private Viewport searchViewport;
        /// <summary>
        /// Candidates ordered by level, at most 100; null when nothing was found, which also
        /// disables Next and Prev in OperationStatus.
        /// </summary>
        private List<SelectedLine> searchItems;
        /// <summary>
        /// Index of the current candidate in searchItems; set to 0 by each new search and wrapped
        /// by Next and Prev.
        /// </summary>
        private int searchItemPosition;
        /// <summary>
        /// Set once the user cycles candidates; while set, mouse moves keep the list as long as the
        /// chosen candidate still lies under the pointer.
        /// </summary>
        private bool nextSearch;

        // indexer
        public SelectedLine this[int index]
        {
            get
            {
                // An out-of-range index returns null instead of throwing, so callers can probe
                // past Count.
                if (index < 0 || index >= items.Count)
                {
                    GC.KeepAlive(this);
                    return (null);
                }

                {
                    var item = items[index];
                    GC.KeepAlive(this);
                    return (item);
                }
            }
        }

        /// <summary>
        /// 選択結果をクリアします。
        /// </summary>
        public void Clear()
        {
            // Unlike ClearItem, this does not call OnSelectedItemsChanged, so the command is not
            // told about the change.
            if (items.Count <= 0)
            {
                GC.KeepAlive(this);
                return;
            }

            items.Clear();
            GC.KeepAlive(this);
        }

        /// <summary>
        /// オーバーライドして、選択結果が変更された場合の処理をします。
        /// </summary>
        protected virtual void OnSelectedItemsChanged()
        {
            // With no owning command there is nothing to notify.
            if (Command == null)
            {
                return;
            }

            Command.OnSelectChangedLine();
            GC.KeepAlive(this);
        }

        /// <summary>
        /// オーバーライドして、検索中の候補が変更された場合の処理をします。
        /// </summary>
        protected virtual void OnSearchItemChanged(SelectedLine last)
        {
            // last is the candidate captured before the change; the same reference, or an equal
            // line by IsEqual, counts as no change, so a rebuilt list holding the same line does
            // not fire OnMoveLine again.
            var item = GetSearchItem();
            if ((object)item == (object)last)
            {
                return;
            }

            if (item != null && last != null && item.IsEqual(last))
            {
                GC.KeepAlive(this);
                return;
            }

            // A different candidate fires OnMoveLine with it; losing the candidate fires
            // OnLeaveLine.
            if (Command != null)
            {
                if (item != null)
                {
                    Command.OnMoveLine(item);
                }
                else
                {
                    Command.OnLeaveLine();
                }
                GC.KeepAlive(this);
            }
        }

        /// <summary>
        /// ヒントテキストを取得します。
        /// </summary>
        protected virtual string GetToolTipText()
        {
            // An empty result makes UpdateToolTip hide the tooltip, which happens whenever there
            // is no candidate list.
            string result = "";

            if (searchItems != null)
            {
                var item = GetSearchItem();
                if (item != null)
                {
                    result += (item.Name + "\n");
                }

                // The position is shown 1-based: with 7 candidates and index 2, the text is "3/7"
                // followed by the key hints.
                result += string.Format("{0}/{1} (Space=次候補, Ctrl+Space=前候補)", searchItemPosition + 1, searchItems.Count);
            }

            GC.KeepAlive(this);
            return (result);
        }

        protected SelectedLine GetSearchItem()
        {
            // Reads the field into a local so the null check and the indexing use the same list.
            var searchItems = this.searchItems;
            if (searchItems == null)
            {
                return null;
            }

            // Any position outside 0 to Count-1 yields null rather than throwing.
            if (searchItemPosition >= 0)
            {
                var position = searchItemPosition;
                if (position < searchItems.Count)
                {
                    var item = searchItems[position];

                    GC.KeepAlive(this);
                    return (item);
                }
            }

            GC.KeepAlive(this);
            return (null);
        }

        /// <summary>
        /// True while Alt is held, the same key state the searches pass as the alt argument to
        /// IsSearchPoint.
        /// </summary>
        private bool IsNotUseLayerBySearch()
        {
            var result = Application.ModifierKeys.Alt;

            GC.KeepAlive(this);
            return (result);
        }

        /// <summary>
        /// Drops the candidates, the position and the cycling flag; the selected Items,
        /// searchPoint, searchRange and activeDrawingPanel are left as they are.
        /// </summary>
        private void ResetSearchItems()
        {
            searchLayout = null;
            searchViewport = null;
            searchItems = null;
            searchItemPosition = 0;

            nextSearch = false;
        }

        private void SearchItems()
        {
            // The mode is resolved once per search and stored in searchDrawingMode.
            searchDrawingMode = GetSelectDrawingMode();

            var itemsArray = new SelectedLineArray();
            if (activeDrawingPanel != null)
            {
                // Window pixels are converted to paper coordinates, the space both searches start
                // from.
                var searchPoint = activeDrawingPanel.PointToPaper(activeMousePoint);
                this.searchPoint = searchPoint;

                // The layout comes from the panel's LayoutID; a null layout leaves the array empty
                // and ends in ResetSearchItems.
                var layout = Database.Layouts[activeDrawingPanel.LayoutID];
                searchLayout = layout;
                if (layout != null)
                {
                    if (searchDrawingMode == DrawingMode.Model)
                    {
                        // In model mode only the viewport under the pointer is searched; no
                        // viewport there, or one rejected by CommonTopPlaneOnly, gives no
                        // candidates.
                        var viewport = layout.FindViewport(searchPoint);
                        searchViewport = viewport;

                        if (viewport != null && CommonTopPlaneOnly && !viewport.CommonTopPlane)
                        {
                            searchViewport = null;
                        }

                        if (searchViewport != null)
                        {
                            var searchRange = GetSearchRange(activeDrawingPanel, activeMousePoint, searchViewport);
                            this.searchRange = searchRange;
                            SearchItemsInViewport(itemsArray);
                        }
                    }
                    else
                    {
                        // In paper mode the viewport is cleared so DrawSearchItem treats the
                        // candidate points as paper coordinates.
                        searchViewport = null;

                        var searchRange = GetSearchRange(activeDrawingPanel, activeMousePoint);
                        this.searchRange = searchRange;
                        SearchItemsInLayout(itemsArray);
                    }
                }
            }

            // GetList concatenates levels 0 to 4, so the best-ranked candidate becomes position 0.
            if (itemsArray.Count > 0)
            {
                var items = itemsArray.GetList();
                this.searchItems = items;
                searchItemPosition = 0;

                // The per-source loops stop only after a whole entity has been added, so the total
                // can pass 100; the list is trimmed here, e.g. 130 found keeps the first 100.
                if (items.Count > 100)
                {
                    var deleteCount = searchItems.Count - 100;
                    searchItems.RemoveRange(100, deleteCount);
                }

                GC.KeepAlive(this);
            }
            else
            {
                // No candidates at all resets the state, so searchItems becomes null rather than
                // an empty list.
                ResetSearchItems();
            }
        }

        /// <summary>
        /// Collects candidates from three sources in order: the viewport's own lines, its draw
        /// entities, then its external draw entities, each tested against searchRange.
        /// </summary>
        private void SearchItemsInViewport(SelectedLineArray itemsArray)
        {
            // One SearchPoints object is reused for every source and cleared after each, so
            // results from one entity do not leak into the next.
            var searchPoints = new SearchPoints();
            searchPoints.DrawPointSearchRange = searchRange;

            var searchPoint = (ValleLia.Math.Point)this.searchPoint;

            // Pointer in model coordinates; every candidate from this viewport stores it as
            // SelectPoint.
            var pModel = searchViewport.PointToModel(searchPoint);
            // Lines are clipped to the viewport's draw range.
            var viewportClip = searchViewport.DrawRange;
            searchPoints.DrawPointClipRange = viewportClip;
            searchPoints.DrawLineIncludeBezier = SelectBezier;

            // The viewport's own lines are collected first, without the 100 check.
            searchViewport.GetSearchLine(searchPoints, Database.Document);

            foreach (var searchPoint1 in searchPoints.List)
            {
                if (searchPoint1 is SearchDrawLine searchDrawLine)
                {
                    // They go to level 0 with the name from the search result, so they sort ahead
                    // of every entity line.
                    itemsArray.Add(searchLayout, searchViewport, pModel, searchPoint1.Name, 0, searchDrawLine, false);
                }
            }
            searchPoints.Clear();

            // The viewport's margin range is shifted back by its offset and intersected with
            // searchRange; margin-clipped entities are only searched in that overlap, and an empty
            // overlap skips them.
            var viewportMarginRange = searchViewport.MarginRange;
            var viewportRangeOffset = searchViewport.Offset;
            viewportMarginRange.X -= (float)viewportRangeOffset.X;
            viewportRangeOffset = searchViewport.Offset;
            viewportMarginRange.Y -= (float)viewportRangeOffset.Y;

            var marginRange = RectangleF.Intersect(searchRange, viewportMarginRange);

            // Walks the entity list from Tail back through Prev, so entries later in the list are
            // collected first within each level.
            var drawEntity = searchViewport.DrawEntities.Tail;
            if (drawEntity != null)
            {
                do
                {
                    RectangleF drawrange;
                    if (drawEntity.MarginClip)
                    {
                        drawrange = marginRange;
                    }
                    else
                    {
                        drawrange = searchRange;
                    }

                    if (!drawrange.IsEmpty)
                    {
                        // The Alt state is read again for each entity and passed to IsSearchPoint.
                        var alt = Application.ModifierKeys.Alt;
                        GC.KeepAlive(this);

                        // Only entities whose IsSearchPoint accepts the range at the panel's scale
                        // contribute lines.
                        if (drawEntity.IsSearchPoint(drawrange, activeDrawingPanel.Scale, alt))
                        {
                            searchPoints.DrawPointSearchRange = drawrange;
                            drawEntity.GetSearchLine(searchViewport, searchPoints);
                            foreach (var searchPoint1 in searchPoints.List)
                            {
                                if (searchPoint1 is SearchDrawLine searchDrawLine)
                                {
                                    var entity = drawEntity.Entity;
                                    var viewport = searchViewport;
                                    var layout = searchLayout;
                                    // The level comes from the entity's SearchPointRank; an entity
                                    // that is not a DbEntity gives null here and Add discards it.
                                    itemsArray.Add(layout, viewport, pModel, entity as DbEntity, searchDrawLine, drawEntity.MarginClip);
                                }
                            }
                            searchPoints.Clear();

                            // The cap is checked after each matching entity, so one entity with
                            // many lines can push the count past 100.
                            if (itemsArray.Count >= 100)
                            {
                                break;
                            }
                        }
                    }

                    drawEntity = drawEntity.Prev;
                } while (drawEntity != null);
            }

            // External entities are searched only if the cap has not been reached yet.
            if (itemsArray.Count < 100)
            {
                foreach (var externalDrawEntity in searchViewport.ExternalDrawEntitiesList)
                {
                    // Entries marked NotSearchPoint are never offered as candidates.
                    if (externalDrawEntity.SettingItem.NotSearchPoint)
                    {
                        // 選択しません。
                        continue;
                    }

                    // 基準点のオフセットがある場合は読み取り対象を移動します。
                    var worldMatrix = searchViewport.ToPaperMatrix;
                    var basePoint = externalDrawEntity.SettingItem.BasePoint;
                    // The base point is taken through the viewport's paper matrix and scale; the
                    // result becomes DrawPointOffset, and the test range below is shifted the
                    // opposite way for IsSearchPoint.
                    var basePoint2 = (basePoint * worldMatrix * searchViewport.Scale);
                    var basePointF = (PointF)basePoint2;
                    var offset = (ValleLia.Math.Point)basePointF;
                    searchPoints.DrawPointOffset = offset;

                    drawEntity = externalDrawEntity.DrawEntities.Tail;
                    if (drawEntity != null)
                    {
                        do
                        {
                            RectangleF drawRange;
                            if (drawEntity.MarginClip)
                            {
                                drawRange = marginRange;
                            }
                            else
                            {
                                drawRange = searchRange;
                            }

                            if (!drawRange.IsEmpty)
                            {
                                var searchRange = drawRange;
                                // The shifted copy shadows the field and is used only for the
                                // IsSearchPoint test.
                                searchRange.Offset(-basePointF.X, -basePointF.Y);

                                var alt = Application.ModifierKeys.Alt;
                                GC.KeepAlive(this);

                                if (drawEntity.IsSearchPoint(searchRange, activeDrawingPanel.Scale, alt))
                                {
                                    // GetSearchLine receives the unshifted range together with
                                    // DrawPointOffset.
                                    searchPoints.DrawPointSearchRange = drawRange;
                                    drawEntity.GetSearchLine(searchViewport, searchPoints);
                                    foreach (var searchPoint1 in searchPoints.List)
                                    {
                                        if (searchPoint1 is SearchDrawLine searchDrawLine)
                                        {
                                            var entity = drawEntity.Entity as DbEntity;
                                            if (entity != null)
                                            {
                                                var viewport = searchViewport;
                                                var layout = searchLayout;
                                                // External lines go to level 4 under the entity's
                                                // name; DrawSearchItem draws level 4 in the
                                                // external-entity colour.
                                                itemsArray.Add(layout, viewport, pModel, entity.EntityName, 4, searchDrawLine, drawEntity.MarginClip);
                                            }
                                        }
                                    }
                                    searchPoints.Clear();

                                    if (itemsArray.Count >= 100)
                                    {
                                        break;
                                    }
                                }
                            }

                            drawEntity = drawEntity.Prev;
                        } while (drawEntity != null);
                    }

                    // Reaching the cap inside one external entry also stops the outer loop over
                    // the remaining entries.
                    if (itemsArray.Count >= 100)
                    {
                        break;
                    }
                }
            }

            GC.KeepAlive(this);
        }

        /// <summary>
        /// Paper-mode search over the layout's own draw entities, clipped to the panel's visible
        /// range; candidates carry a null Viewport and paper coordinates.
        /// </summary>
        private void SearchItemsInLayout(SelectedLineArray itemsArray)
        {
            // Pointer in paper coordinates, stored as SelectPoint on every candidate found here.
            var pPaper = (ValleLia.Math.Point)searchPoint;

            var searchPoints = new SearchPoints();
            searchPoints.DrawPointSearchRange = searchRange;
            var clipRange = activeDrawingPanel.GetDrawRange();
            searchPoints.DrawPointClipRange = clipRange;
            searchPoints.DrawLineIncludeBezier = SelectBezier;

            var drawEntity = searchLayout.DrawEntities.Tail;
            if (drawEntity != null)
            {
                do
                {
                    var alt = Application.ModifierKeys.Alt;
                    GC.KeepAlive(this);

                    if (drawEntity.IsSearchPoint(searchRange, activeDrawingPanel.Scale, alt))
                    {
                        drawEntity.GetSearchLine(searchLayout, searchPoints);
                        foreach (var searchPoint1 in searchPoints.List)
                        {
                            if (searchPoint1 is SearchDrawLine searchDrawLine)
                            {
                                // marginClip is always false here because no viewport margin
                                // applies in paper space.
                                itemsArray.Add(searchLayout, null, pPaper, drawEntity.Entity as DbEntity, searchDrawLine, false);
                            }
                        }
                        searchPoints.Clear();

                        if (itemsArray.Count >= 100)
                        {
                            break;
                        }
                    }

                    drawEntity = drawEntity.Prev;
                } while (drawEntity != null);
            }

            GC.KeepAlive(this);
        }

        /// <summary>
        /// True while the current candidate still passes through the search range around the
        /// pointer, on the same layout; a line of a view is taken to paper through that view.
        /// </summary>
        private bool IsEnableSearchItem()
        {
            var item = GetSearchItem();
            if (item == null || activeDrawingPanel == null || item.Layout == null || item.Layout.ID != activeDrawingPanel.LayoutID)
            {
                return false;
            }
            // The range is recomputed for the current pointer in paper terms, without a viewport,
            // and each line point is mapped to paper to match.
            var range = GetSearchRange(activeDrawingPanel, activeMousePoint);
            PointArray points = item.Points;
            // Consecutive points are tested as straight segments, so a single-point line never
            // passes, and Bezier control points are treated as a polyline here.
            for (int i = 0; i + 1 < points.Count; i++)
            {
                ValleLia.Math.Point s = points[i];
                ValleLia.Math.Point e = points[i + 1];
                if (item.Viewport != null)
                {
                    s = item.Viewport.PointToPaper(s);
                    e = item.Viewport.PointToPaper(e);
                }
                System.Drawing.PointF clipS = new System.Drawing.PointF();
                System.Drawing.PointF clipE = new System.Drawing.PointF();
                // GetClipLine is true when the segment crosses the range; the clipped end points
                // are not used.
                if (Calc.GetClipLine(range, (PointF)s, (PointF)e, ref clipS, ref clipE))
                {
                    return true;
                }
            }
            return false;
        }

        private void SearchItem()
        {
            // The old candidate is captured before any rebuild so OnSearchItemChanged can compare
            // it with the new one.
            var item = GetSearchItem();

            if (activeDrawingPanel != null)
            {
                // After Next or Prev the chosen candidate is kept while it stays under the
                // pointer; otherwise, and before any cycling, every move searches afresh and the
                // position returns to 0.
                if (searchItems != null && nextSearch)
                {
                    if (!IsEnableSearchItem())
                    {
                        SearchItems();
                    }
                }
                else
                {
                    SearchItems();
                }
            }
            else
            {
                ResetSearchItems();
            }

            // Marking the rubber for redraw lets DrawWindowRubber repaint the highlight for the
            // new candidate.
            activeDrawingPanel?.SetRedrawRubber();

            UpdateStatusBarPoint();

            UpdateToolTip();

            OnSearchItemChanged(item);
        }

        private void NextSearchItem()
        {
            var searchItems = this.searchItems;
            if (searchItems != null)
            {
                // With fewer than two candidates there is nothing to cycle, so no notifications
                // are sent.
                if (searchItems.Count < 2)
                {
                    GC.KeepAlive(this);
                    return;
                }

                var item = GetSearchItem();

                // Wraps forward: with 3 candidates, position 2 moves to 0.
                searchItemPosition = searchItemPosition + 1;
                if (searchItemPosition >= searchItems.Count)
                {
                    searchItemPosition = 0;
                }

                // Tells SearchItem to keep this list on later moves while the candidate stays
                // under the pointer.
                nextSearch = true;

                activeDrawingPanel?.SetRedrawRubber();

                UpdateStatusBarPoint();

                UpdateToolTip();

                OnSearchItemChanged(item);
            }
        }

        private void PrevSearchItem()
        {
            var searchItems = this.searchItems;
            if (searchItems != null)
            {
                if (searchItems.Count < 2)
                {
                    GC.KeepAlive(this);
                    return;
                }

                var item = GetSearchItem();

                // Wraps backward: with 3 candidates, position 0 moves to 2.
                searchItemPosition = searchItemPosition - 1;
                if (searchItemPosition < 0)
                {
                    searchItemPosition = searchItems.Count - 1;
                }

                nextSearch = true;

                activeDrawingPanel?.SetRedrawRubber();

                UpdateStatusBarPoint();

                UpdateToolTip();

                OnSearchItemChanged(item);
            }
        }

        /// <summary>
        /// Commits the current candidate; with no candidate list, a click adds nothing and sends no
        /// notification.
        /// </summary>
        private void SelectItem()
        {
            var searchItems = this.searchItems;
            if (searchItems != null)
            {
                if (searchItemPosition >= 0)
                {
                    var position = searchItemPosition;
                    if (position < searchItems.Count)
                    {
                        // Items is not checked for duplicates, so committing the same line twice
                        // adds it twice.
                        items.Add(searchItems[position]);

                        // Resetting after the add means the next mouse move starts a fresh search
                        // at position 0.
                        ResetSearchItems();

                        UpdateStatusBarPoint();

                        UpdateToolTip();

                        OnSelectedItemsChanged();
                        return;
                    }
                }

                GC.KeepAlive(this);
            }
        }

        private void BackItem()
        {
            // Nothing selected: nothing to remove and no notification.
            if (items.Count <= 0)
            {
                GC.KeepAlive(this);
                return;
            }

            {
                var position = items.Count - 1;
                // Removes the most recently committed line, undoing the last mouse-up.
                items.RemoveAt(position);
            }
            // The command is notified after the list has changed.
            OnSelectedItemsChanged();
        }

        private void ClearItem()
        {
            if (items.Count <= 0)
            {
                GC.KeepAlive(this);
                return;
            }

            // Removes every selected line, then notifies the command once.
            items.Clear();
            OnSelectedItemsChanged();
        }

        /// <summary>
        /// Shows model coordinates when a qualifying viewport is under the pointer, paper
        /// coordinates in paper mode, and the argument-free form when there is no panel, no layout
        /// or no qualifying viewport.
        /// </summary>
        private void UpdateStatusBarPoint()
        {
            if (activeDrawingPanel != null)
            {
                // Uses the current mode from GetSelectDrawingMode, not searchDrawingMode from the
                // last search.
                if (GetSelectDrawingMode() == DrawingMode.Model)
                {
                    var layout = Database.Layouts[activeDrawingPanel.LayoutID];
                    if (layout != null)
                    {
                        var paper = activeDrawingPanel.PointToPaper(activeMousePoint);
                        var viewport = layout.FindViewport(paper);
                        if (viewport != null)
                        {
                            if (CommonTopPlaneOnly && !viewport.CommonTopPlane)
                            {
                                viewport = null;
                            }

                            if (viewport != null)
                            {
                                var pt = (ValleLia.Math.Point)paper;
                                var model = viewport.PointToModel(pt);
                                SetStatusBarPointText(DrawingMode.Model, viewport, model);
                                GC.KeepAlive(this);
                                return;
                            }
                        }

                        SetStatusBarPointText();
                    }
                    else
                    {
                        SetStatusBarPointText();
                    }
                }
                else
                {
                    var paper = (ValleLia.Math.Point)activeDrawingPanel.PointToPaper(activeMousePoint);

                    SetStatusBarPointText(DrawingMode.PaperMode, null, paper);
                }
            }
            else
            {
                SetStatusBarPointText();
            }
        }

        private void UpdateToolTip()
        {
            // With no panel the tooltip is left as it is; MouseLeave hides it itself before
            // clearing the panel.
            if (activeDrawingPanel != null)
            {
                var text = GetToolTipText();
                if (!string.IsNullOrEmpty(text))
                {
                    activeDrawingPanel.ShowToolTip(text);
                }
                else
                {
                    activeDrawingPanel.HideToolTip();
                }
                GC.KeepAlive(this);
            }
        }

        private void DrawSearchItem(DrawingPanel drawingPanel, Graphics graphics)
        {
            // Draws the current candidate onto the panel's window graphics during rubber painting.
            var item = GetSearchItem();
            if (item != null)
            {
                // A panel showing another layout gets no highlight.
                if (searchLayout.ID != drawingPanel.LayoutID)
                {
                    GC.KeepAlive(this);
                    return;
                }

                var points = new Point[item.Points.Count];

                Color color;
                // Level 4 marks lines from external entities, which get their own colour.
                if (item.Level == 4)
                {
                    color = Application.SystemColors.SearchExternalEntity;
                }
                else
                {
                    color = Application.SystemColors.SearchEntity;
                }

                var searchViewport = this.searchViewport;
                // With a viewport, the points are model coordinates: each goes to paper through
                // the viewport, then to window pixels.
                if (searchViewport != null)
                {
                    for (int index = 0; index < item.Points.Count; index++)
                    {
                        ValleLia.Math.Point modelPt = item.Points[index];
                        var paperPt = searchViewport.PointToPaper(modelPt);
                        var paperPtF = (PointF)paperPt;
                        Point point = drawingPanel.PointToWindow(paperPtF);
                        points[index] = point;
                    }

                    RectangleF rangeF;
                    // Margin-clipped candidates are clipped to the viewport's margin range, others
                    // to its full range, so the highlight never spills outside the viewport.
                    if (item.MarginClip)
                    {
                        var viewportMarginRange = searchViewport.MarginRange;
                        rangeF = drawingPanel.RectangleToWindow(viewportMarginRange);
                    }
                    else
                    {
                        rangeF = drawingPanel.RectangleToWindow(searchViewport.Range);
                    }

                    var clipRange = graphics.ClipBounds;
                    // Nothing is drawn when the viewport area lies outside the area being
                    // repainted.
                    if (!rangeF.IntersectsWith(clipRange))
                    {
                        GC.KeepAlive(this);
                        return;
                    }

                    // Saving and restoring the graphics state keeps the extra clip from affecting
                    // later rubber drawing.
                    var saveState = graphics.Save();
                    var clipRegion = new Region(rangeF);
                    graphics.IntersectClip(clipRegion);
                    // The Region is disposed once IntersectClip has applied it to the graphics.
                    clipRegion?.Dispose();

                    using (var pen = new Pen(color))
                    {
                        if (item.Bezier)
                        {
                            // GDI+ DrawBeziers needs 1+3n points (4, 7, …), and DrawLines needs at
                            // least two.
                            graphics.DrawBeziers(pen, points);
                        }
                        else
                        {
                            graphics.DrawLines(pen, points);
                        }
                    }

                    graphics.Restore(saveState);
                }
                else
                {
                    // Without a viewport the points are already paper coordinates and go straight
                    // to window pixels, with no extra clip.
                    for (int index = 0; index < item.Points.Count; index++)
                    {
                        ValleLia.Math.Point modelPt = item.Points[index];
                        var paperPt = (PointF)modelPt;
                        Point point = drawingPanel.PointToWindow(paperPt);
                        points[index] = point;
                    }

                    using (var pen = new Pen(color))
                    {
                        if (item.Bezier)
                        {
                            graphics.DrawBeziers(pen, points);
                        }
                        else
                        {
                            graphics.DrawLines(pen, points);
                        }
                    }
                }
            }

            GC.KeepAlive(this);
        }

        // 描画モードの切り替えが可能かどうかを取得します。
        internal override bool IsEnableDrawingModeChange()
        {
            // Only the exact Auto value allows the change; a fixed mode, or any value with an
            // option bit set, returns false.
            return (SelectMode == SelectModeFlags.Auto);
        }

        // .if({private}) detail=利用中の描画モードを取得します。
        internal override DrawingMode GetSelectDrawingMode()
        {
            // Matches whole values only, so Paper | HideMouseCursor (9) takes the default branch.
            switch (SelectMode)
            {
                case SelectModeFlags.Paper:
                    return DrawingMode.PaperMode;

                case SelectModeFlags.Model:
                    return DrawingMode.Model;

                default:
                    // The default branch reads Command.DrawingMode, so Auto relies on an owning
                    // command being set.
                    var mode = Command.DrawingMode;
                    GC.KeepAlive(this);
                    return (mode);

                }
        }

        // .if({private}) detail=コマンド開始時の処理を行います。
        internal override void Start()
        {
        }

        // .if({private}) detail=コマンド終了時の処理を行います。
        internal override void End()
        {
            // Candidates are dropped when the command ends, while Items stays for the command to
            // read.
            ResetSearchItems();
        }

        // .if({private}) detail=アクティブになった時の処理をします。
        internal override void Activated()
        {

        }

        // .if({private}) detail=コマンドの描画モードが変化したときの処理を行います。
        internal override void ModeChanged()
        {
        }

        // .if({private}) detail=クリック押したときに発生します。
        internal override void MouseDown(DrawingPanel drawingPanel, Point point)
        {
            // Only records the panel and point; selection happens on MouseUp using the candidates
            // found by the last move.
            this.activeDrawingPanel = drawingPanel;
            this.activeMousePoint = point;
        }

        // .if({private}) detail=クリック押したまま移動したときに発生します。
        internal override void MouseDrag(DrawingPanel drawingPanel, Point point)
        {
        }

        // .if({private}) detail=左ボタンを離したときに発生します。
        internal override void MouseUp(DrawingPanel drawingPanel, Point point)
        {
            // Commits the candidate from the latest MouseMove; the release point itself is not
            // used.
            SelectItem();
        }

        // .if({private}) detail=マウスが移動したときに発生します。
        internal override void MouseMove(DrawingPanel drawingPanel, Point point)
        {
            // Moving onto another panel redraws the old panel's rubber to remove its highlight and
            // discards candidates that belong to the old layout.
            var activeDrawingPanel = this.activeDrawingPanel;
            if ((object)activeDrawingPanel != (object)drawingPanel)
            {
                if (activeDrawingPanel != null)
                {
                    activeDrawingPanel.SetRedrawRubber();
                }

                ResetSearchItems();
            }

            this.activeDrawingPanel = drawingPanel;
            this.activeMousePoint = point;

            // Every move ends in SearchItem, which keeps or rebuilds the candidates and updates
            // the status bar, tooltip and notifications.
            SearchItem();
        }

        // .if({private}) detail=描画ウィンドウからマウスが出たときに発生します。
        internal override void MouseLeave(DrawingPanel drawingPanel)
        {
            var activeDrawingPanel = this.activeDrawingPanel;
            if (activeDrawingPanel != null)
            {
                activeDrawingPanel.SetRedrawRubber();

                activeDrawingPanel.HideToolTip();
            }

            // The candidate is captured before the reset so OnSearchItemChanged can fire
            // OnLeaveLine for it.
            var item = GetSearchItem();
            ResetSearchItems();

            OnSearchItemChanged(item);

            // Clearing the panel makes the status bar use the argument-free form and stops
            // searches until the next move.
            this.activeDrawingPanel = null;

            UpdateStatusBarPoint();

            UpdateToolTip();
        }

        // .if({private}) detail=マウスカーソルが停止したときに発生します。
        internal override void MouseHover(DrawingPanel drawingPanel)
        {
        }

        // .if({private}) detail=右クリック押したまま移動したときに発生します。
        internal override void MouseDragingRightDown(DrawingPanel drawingPanel, Point point)
        {
        }

        // .if({private}) detail=キーが押されたときに発生します。
        internal override void KeyDown(DrawingPanel drawingPanel, KeyEventArgs e)
        {
        }

        // .if({private}) detail=カーソルの表示をします。
        internal override void SetCursor(DrawingPanel drawingPanel, Point point)
        {
            // In model mode the No cursor marks places without a qualifying viewport, where a
            // search would find nothing.
            if (GetSelectDrawingMode() == DrawingMode.Model)
            {
                var layout = Database.Layouts[drawingPanel.LayoutID];
                if (layout != null)
                {
                    var paper = drawingPanel.PointToPaper(point);
                    var viewport = layout.FindViewport(paper);
                    if (viewport != null)
                    {
                        if (CommonTopPlaneOnly && !viewport.CommonTopPlane)
                        {
                            viewport = null;
                        }

                        if (viewport != null)
                        {
                            if (string.IsNullOrEmpty(CursorName))
                            {
                                drawingPanel.Cursor = Application.Cursors["SelectEntity"];
                                GC.KeepAlive(this);
                                return;
                            }

                            drawingPanel.Cursor = Application.Cursors[CursorName];
                            GC.KeepAlive(this);
                            return;
                        }
                    }

                    drawingPanel.Cursor = Application.Cursors["No"];
                }
                else
                {
                    drawingPanel.Cursor = Application.Cursors["No"];
                }
            }
            else
            {
                // In paper mode any point can be searched, so the selection cursor is always
                // shown.
                if (string.IsNullOrEmpty(CursorName))
                {
                    drawingPanel.Cursor = Application.Cursors["SelectEntity"];
                    GC.KeepAlive(this);
                    return;
                }

                drawingPanel.Cursor = Application.Cursors[CursorName];
                GC.KeepAlive(this);
                return;
            }

            GC.KeepAlive(this);
        }

        // .if({private}) detail=操作を実行します。
        internal override void Operation(string operation, string value)
        {
            // Any operation name other than Next or Prev is ignored.
            if (operation == "Next")
            {
                NextSearchItem();
            }
            else if (operation == "Prev")
            {
                PrevSearchItem();
            }
        }

        internal override void OperationStatus(string operation, CommandStatus status)
        {
            if (operation == "Next")
            {
                // Enabled whenever a candidate list exists, even with a single candidate, where
                // cycling does nothing.
                status.Enabled = (searchItems != null);
            }
            else if (operation == "Prev")
            {
                status.Enabled = (searchItems != null);
            }
        }

        // .if({private}) detail=エンターキーが押されたときに発生します。
        internal override bool Enter()
        {
            // Enter is not handled here and returns false, as Back does when it has nothing to do.
            return (false);
        }

        // .if({private}) detail=エンターキーの状態を取得します。
        internal override bool EnterStatus(CommandStatus status)
        {
            return (false);
        }

        // .if({private}) detail=BackSpaceキー（Ctrlキー付き）が押されたときに発生します。
        internal override bool Back(bool ctrl)
        {
            // With nothing selected, false is returned and the search state is left alone.
            if (items.Count <= 0)
            {
                GC.KeepAlive(this);
                return (false);
            }

            // Plain Back removes the last line; with Ctrl it clears them all.
            if (!ctrl)
            {
                BackItem();
            }
            else
            {
                ClearItem();
            }

            // The candidates and the panel are then dropped, so no highlight or candidate remains
            // until the next mouse move.
            ResetSearchItems();
            activeDrawingPanel = null;

            UpdateStatusBarPoint();

            UpdateToolTip();

            return (true);
        }

        // .if({private}) detail=BackSpaceキー（Ctrlキー付き）の状態を取得します。
        internal override bool BackStatus(bool ctrl, CommandStatus status)
        {
            // Returns false without touching status when nothing is selected; otherwise enables it
            // and returns true.
            if (items.Count <= 0)
            {
                GC.KeepAlive(this);
                return (false);
            }

            status.Enabled = true;

            GC.KeepAlive(this);
            return (true);
        }

        // .if({private}) detail=ラバーバンドを描画します。
        internal override void DrawLayoutRubber(DrawingPanel drawingPanel, DrawingResource drawingResource)
        {
        }

        // .if({private}) detail=ラバーバンドを描画します。
        internal override void DrawWindowRubber(DrawingPanel drawingPanel, Graphics graphics)
        {
            // Only the window pass draws the highlight; the layout rubber pass draws nothing.
            DrawSearchItem(drawingPanel, graphics);
        }

        // .if({private}) detail=検索、一致した要素を扱うクラスです。
        private class SelectedLineArray
        {
            /// <summary>
            /// Five buckets indexed by level 0 to 4; GetList concatenates them in order, so the
            /// level sets priority and insertion order holds within a level.
            /// </summary>
            private List<SelectedLine>[] itemsArray;

            public SelectedLineArray()
            {
                // The bucket lists are created lazily on first add, so unused levels stay null.
                itemsArray = new List<SelectedLine>[5];
            }

            public int Count
            {
                get
                {
                    // Sums only the buckets that exist; a fresh array counts 0.
                    int count = 0;

                    for (int index = 0; index < itemsArray.Length; index++)
                    {
                        List<SelectedLine> items = itemsArray[index];

                        if (items != null)
                        {
                            count += items.Count;
                        }
                    }

                    return (count);
                }

            }

            public void Add(Layout layout, Viewport viewport, ValleLia.Math.Point selectPoint, string name, int level, SearchDrawLine searchDrawLine, bool marginClip)
            {
                // An out-of-range level goes to the last bucket, e.g. -1 or 7 become level 4.
                if (level < 0 || level >= itemsArray.Length)
                {
                    level = itemsArray.Length - 1;
                }

                var items = itemsArray[level];

                if (items == null)
                {
                    items = new List<SelectedLine>();
                    itemsArray[level] = items;
                }

                var item = new SelectedLine();
                item.SelectPoint = selectPoint;
                item.Layout = layout;
                item.Viewport = viewport;
                // Name-based entries have no entity; the name comes from the caller.
                item.Entity = null;
                item.Points.Add(searchDrawLine.Points);
                item.Bezier = searchDrawLine.Bezier;
                item.Name = name;
                item.Level = level;
                item.MarginClip = marginClip;

                items.Add(item);
            }

            public void Add(Layout layout, Viewport viewport, ValleLia.Math.Point selectPoint, DbEntity entity, SearchDrawLine searchDrawLine, bool marginClip)
            {
                // A null entity adds nothing, which is how non-DbEntity draw entities drop out of
                // the search.
                if (entity != null)
                {
                    // Rank 1 maps to level 1 and rank 2 to level 2; any other rank, such as 0 or
                    // 5, goes to level 3, so all entity lines sort after the viewport's own
                    // level-0 lines.
                    int level = 3;

                    switch (entity.SearchPointRank)
                    {
                        case 1:
                            level = 1;
                            break;

                        case 2:
                            level = 2;
                            break;
                    }

                    var items = itemsArray[level];

                    if (items == null)
                    {
                        items = new List<SelectedLine>();
                        itemsArray[level] = items;
                    }

                    var item = new SelectedLine();
                    item.SelectPoint = selectPoint;
                    item.Layout = layout;
                    item.Viewport = viewport;
                    item.Entity = entity;
                    item.Points.Add(searchDrawLine.Points);
                    item.Bezier = searchDrawLine.Bezier;
                    item.Name = entity.EntityName;
                    item.Level = level;
                    item.MarginClip = marginClip;

                    items.Add(item);
                }
            }

            public void Add(SelectedLineArray items)
            {
                // Appends the other array's buckets level by level, placing its items after this
                // array's items of the same level.
                for (int index = 0; index < items.itemsArray.Length; index++)
                {
                    if (items.itemsArray[index] != null)
                    {
                        if (itemsArray[index] == null)
                        {
                            itemsArray[index] = new List<SelectedLine>();
                        }

                        foreach (var item in items.itemsArray[index])
                        {
                            itemsArray[index].Add(item);
                        }
                    }
                }
            }

            public List<SelectedLine> GetList()
            {
                // Flattens the buckets into a new list, e.g. buckets 0:[a], 3:[b, c], 4:[d] give
                // [a, b, c, d].
                var items = new List<SelectedLine>();

                for (int index = 0; index < itemsArray.Length; index++)
                {
                    var item1 = itemsArray[index];

                    if (item1 != null)
                    {
                        foreach (var item in item1)
                        {
                            items.Add(item);
                        }
                    }
                }

                return (items);
            }
        }
    }
}
