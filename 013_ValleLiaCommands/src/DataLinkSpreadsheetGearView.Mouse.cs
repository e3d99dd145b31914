/*
 * Turns mouse presses on the sheet view into three actions. A press on the "+" of the last range
 * adds a part. A press on a frame's border either resizes the frame through a tracker or moves the
 * frame. Any other press falls through to normal cell selection. BeginFrameDrag records the frame,
 * pane, press point and edge flags in the fields and switches actionMode. OnMouseMove feeds the
 * tracker while a resize runs. OnMouseUp calls EndFrameSizeChange or EndFrameMove, which check for
 * overlaps and either commit the change or give it back, and both always finish with EndDrag,
 * which clears the drag state.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using SpreadsheetGear;
using Point = System.Drawing.Point;
using Rectangle = System.Drawing.Rectangle;

namespace ValleLia.Commands
{
    using Math = System.Math;

    /// <summary>
    /// The mouse on the data-link view: the "+" of the last range adds one part to the ranges; an
    /// edge of a range frame (or of the board frame) drags that edge through its tracker; the
    /// border of a movable item frame moves it with the frames that go with it. Elsewhere the
    /// mouse selects cells as the sheet view does.
    /// </summary>
    public partial class DataLinkSpreadsheetGearView
    {
        /// <summary>
        /// Width in pixels, on each side of a frame's edge line, that still counts as that edge.
        /// With Left at 100, an X from 97 to 103 hits the left edge.
        /// </summary>
        private const int EdgeTolerance = 3;

        /// <summary>
        /// These fields hold the drag state. BeginFrameDrag sets them, the mouse handlers use them,
        /// and EndDrag clears them.
        /// </summary>
        private DataLinkTrackerBase tracker;
        private DataLinkFrameData dragFrame;
        private IPane dragPane;
        private Point dragStart;
        private IRange dragStartCell;
        private bool dragLeft, dragRight, dragTop, dragBottom;

        /// <summary>Shows the tool tip of the attribute item frame under the mouse.</summary>
        private void UpdateFrameToolTip(MouseEventArgs e)
        {
            IRange cell = this.LocationToRange(e.Location);
            string text = null;
            if (cell != null)
            {
                foreach (DataLinkAttrItemFrame frame in this.FrameList.AttrItemFrames)
                {
                    // The first attribute item frame on the active sheet that contains the cell
                    // supplies the tip. Only when none does is the rubber color tip asked for.
                    if (frame.SheetIndex == this.GetActiveSheetIndex() && frame.Intersected(cell.Row, cell.Column, 1, 1))
                    {
                        text = frame.ToolTipText;
                        break;
                    }
                }
                if (text == null)
                    text = this.RequestRubberColorToolTip(cell);
                this.ChangeMouseCursor(cell);
            }
            // GetToolTip returns an empty string when no tip is set, hence the ?? "". The tip is
            // set again only when its text changes, not on every move.
            if (this.frameToolTip.GetToolTip(this) != (text ?? ""))
                this.frameToolTip.SetToolTip(this, text);
        }

        protected override void OnMouseDown(MouseEventArgs e)
        {
            // When a drag begins, the base handler is skipped, so the sheet does not also start a
            // cell selection.
            if (e.Button == MouseButtons.Left && this.actionMode.Type == ModeType.MouseFree && this.BeginFrameDrag(e.Location))
                return;
            base.OnMouseDown(e);
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            if (this.actionMode.Type == ModeType.MouseFree)
            {
                base.OnMouseMove(e);
                this.UpdateFrameToolTip(e);
                return;
            }
            bool scrolled = false;
            // The cell is looked up in the pane where the drag began, not in the pane under the
            // mouse.
            IRange cell = this.GetCellRangeWithScroll(e.Location, this.dragPane, ref scrolled);
            if (cell == null)
                return;
            // A move drag only repaints here; the move itself is applied on release. The last two
            // flags tell the tracker whether the mouse is now left of or above the press point.
            if (this.actionMode.Type == ModeType.ChangeFrameSize)
                this.tracker.Drag(cell, this.dragLeft, this.dragRight, this.dragTop, this.dragBottom, e.X < this.dragStart.X, e.Y < this.dragStart.Y);
            this.Invalidate();
        }

        protected override void OnMouseUp(MouseEventArgs e)
        {
            if (this.actionMode.Type == ModeType.ChangeFrameSize)
                this.EndFrameSizeChange();
            else if (this.actionMode.Type == ModeType.FrameMove)
                this.EndFrameMove(e.Location);
            // The base handler runs after every release, including the end of a drag.
            base.OnMouseUp(e);
        }

        /// <summary>Starts what the press on the point begins, if it is on a "+" or a frame's edge.</summary>
        private bool BeginFrameDrag(Point point)
        {
            IPane pane = this.GetPane(point);
            int sheetIndex = this.GetActiveSheetIndex();
            if (pane == null || sheetIndex < 0)
                return false;
            DataLinkCellRangeFrame last = this.GetLastRangeFrame();
            // The "+" is tested before any frame edge, so it wins where the two overlap.
            if (last != null && last.SheetIndex == sheetIndex && last.ContainsAddArea(point))
            {
                this.AddPartOnLastRange();
                return true;
            }
            foreach (DataLinkFrameData frame in this.FrameList.Frames)
            {
                if (frame.SheetIndex != sheetIndex)
                    continue;
                // The frame's cells span from (Row, Column) to (Row + Height - 1, Column + Width -
                // 1). An empty rectangle means the frame does not show in this pane.
                Rectangle rect = this.GetRangeRectangle(this.GetSheetCells(sheetIndex)[frame.Row, frame.Column, frame.Row + frame.Height - 1, frame.Column + frame.Width - 1], pane);
                if (rect.IsEmpty)
                    continue;
                Rectangle outer = Rectangle.Inflate(rect, EdgeTolerance, EdgeTolerance);
                Rectangle inner = Rectangle.Inflate(rect, -EdgeTolerance, -EdgeTolerance);
                // Only the border band counts: inside the outer rectangle but not inside the inner
                // one. A press well inside the frame selects cells.
                if (!outer.Contains(point) || inner.Contains(point))
                    continue;
                this.dragLeft = Math.Abs(point.X - rect.Left) <= EdgeTolerance;
                this.dragRight = Math.Abs(point.X - rect.Right) <= EdgeTolerance;
                this.dragTop = Math.Abs(point.Y - rect.Top) <= EdgeTolerance;
                // Near a corner, two flags are set and both edges are dragged.
                this.dragBottom = Math.Abs(point.Y - rect.Bottom) <= EdgeTolerance;
                DataLinkAttrItemFrame item = frame as DataLinkAttrItemFrame;
                DataLinkCellRangeFrame range = frame as DataLinkCellRangeFrame;
                bool isBoard = item != null && item.PropertyID == "ElBoardLink";
                // Range frames resize from any edge. The board frame (PropertyID "ElBoardLink")
                // resizes only from its right or bottom edge, and its left or top edge falls to
                // the move branch when it can move.
                if (range != null || (isBoard && (this.dragRight || this.dragBottom)))
                {
                    if (range == null)
                        this.tracker = new DataLinkTrackerElBoardLinkRangeFrame(this, pane, frame);
                    else if (range.MainRange)
                        this.tracker = new DataLinkTrackerMainRangeFrame(this, pane, frame);
                    else
                        this.tracker = new DataLinkTrackerSubRangeFrame(this, pane, frame);
                    // initFrames is cleared so that EndFrameSizeChange can give back only what
                    // this drag changed.
                    this.initFrames.Clear();
                    this.actionMode = new ChangeFrameSizeMode(frame.ID, new Rectangle(frame.Column, frame.Row, frame.Width, frame.Height));
                }
                else if (frame.CanMove)
                {
                    this.dragStartCell = this.LocationToRange(point);
                    // A press outside any cell starts no move, and the next frame is tried.
                    if (this.dragStartCell == null)
                        continue;
                    this.actionMode = new FrameMoveMode(frame.ID, new Rectangle(frame.Column, frame.Row, frame.Width, frame.Height));
                }
                else
                {
                    continue;
                }
                this.dragFrame = frame;
                this.dragPane = pane;
                this.dragStart = point;
                // Capturing the mouse makes the release arrive here even when it happens outside
                // the control.
                this.Capture = true;
                return true;
            }
            return false;
        }

        /// <summary>
        /// Adds one part (the main range's size) after the last range: the last sub range grows
        /// by a part, or the first sub range is made right after the main range.
        /// </summary>
        public void AddPartOnLastRange()
        {
            DataLinkCellRangeFrame main = this.FrameList.GetMainCellRangeFrame();
            DataLinkCellRangeFrame last = this.GetLastRangeFrame();
            if (main == null || last == null)
                return;
            IWorkbookSet set = this.ActiveWorkbookSet;
            if (last.MainRange)
            {
                int row = this.IsDirLeftRight ? main.Row : main.Row + main.Height;
                int column = this.IsDirLeftRight ? main.Column + main.Width : main.Column;
                // If the new part would pass the sheet's last row or column, nothing is added. For
                // example, with a main range at row 2, column 1, height 3 and width 4, running top
                // to bottom, the new sub range starts at row 5, column 1, with size 4 by 3.
                if (row + main.Height > set.MaxRows || column + main.Width > set.MaxColumns)
                    return;
                this.AddSubRangeFrame(this.CreateSubRangeFrameID(0), main.SheetIndex, row, column, main.Width, main.Height);
            }
            else if (!this.IsDirLeftRight)
            {
                if (last.Row + last.Height + main.Height > set.MaxRows)
                    return;
                // A sub range at row 5 with height 3 grows to height 6.
                last.Height += main.Height;
            }
            else
            {
                if (last.Column + last.Width + main.Width > set.MaxColumns)
                    return;
                last.Width += main.Width;
            }
            // The "+" is rebuilt because the end of the last range has moved.
            this.CreateAddAreaOnLastRange();
            this.UpdateAttrItems();
            this.UpdateStaticItems();
            this.RaiseEndFrameResizeEvent();
        }

        /// <summary>The frames of the sheet other than those given that share a cell with the block.</summary>
        private List<DataLinkFrameData> GetOverlappingFrames(DataLinkFrameData block, ICollection<string> exceptIDs)
        {
            List<DataLinkFrameData> list = new List<DataLinkFrameData>();
            foreach (DataLinkFrameData other in this.FrameList.GetIntersectedFrameData(block.SheetIndex, block.Row, block.Column, block.Width, block.Height))
            {
                // Frames whose ID is in exceptIDs are left out, so a frame is not counted as
                // overlapping itself or the frames moving with it.
                if (!exceptIDs.Contains(other.ID))
                    list.Add(other);
            }
            return list;
        }

        /// <summary>Ends dragging an edge: a size that overlaps frames it may not is given back.</summary>
        private void EndFrameSizeChange()
        {
            DataLinkFrameData frame = this.dragFrame;
            List<DataLinkFrameData> overlapped = this.GetOverlappingFrames(frame, new string[] { frame.ID });
            overlapped.Add(frame);
            // The frame is passed along with the frames it overlaps, so ResizeValid can judge the
            // pairs.
            if (!frame.ResizeValid(overlapped.ToArray()))
            {
                // Every frame recorded in initFrames is reset, which also undoes other frames that
                // the tracker changed.
                foreach (DataLinkFrameData init in this.initFrames.Values)
                {
                    DataLinkFrameData changed = this.FrameList.GetFrameData(init.ID);
                    if (changed == null)
                        continue;
                    changed.Row = init.Row;
                    changed.Column = init.Column;
                    changed.Width = init.Width;
                    changed.Height = init.Height;
                }
                this.RaiseOverlappedByTrackerEvent();
            }
            else if (this.initFrames.Count > 0)
            {
                this.UpdateAttrItems();
                this.UpdateStaticItems();
                this.CreateAddAreaOnLastRange();
                this.RaiseEndFrameResizeEvent();
            }
            this.EndDrag();
        }

        /// <summary>
        /// Ends moving a frame: it moves, with the frames that go with it, by the cells between
        /// the press and the release, unless the new place overlaps frames it may not.
        /// </summary>
        private void EndFrameMove(Point point)
        {
            DataLinkFrameData frame = this.dragFrame;
            bool scrolled = false;
            IRange cell = this.GetCellRangeWithScroll(point, this.dragPane, ref scrolled);
            // The move is the difference between the cell at release and the cell at press. A
            // release outside any cell means no move. For example, a press at row 10, column 3 and
            // a release at row 12, column 5 give (2, 2), or (0, 2) when the row is fixed.
            int deltaRow = cell == null ? 0 : cell.Row - this.dragStartCell.Row;
            int deltaColumn = cell == null ? 0 : cell.Column - this.dragStartCell.Column;
            if (frame.FixRowOnCanMove)
                deltaRow = 0;
            if (frame.FixColumnOnCanMove)
                deltaColumn = 0;
            if (deltaRow != 0 || deltaColumn != 0)
            {
                List<string> ids = frame.GetFrameIDsMoveWith() ?? new List<string>();
                // The dragged frame goes first, so it is moved before the frames that follow it.
                ids.Insert(0, frame.ID);
                List<DataLinkFrameData> moving = new List<DataLinkFrameData>();
                foreach (string id in ids)
                {
                    DataLinkFrameData with = this.FrameList.GetFrameData(id);
                    // A frame named twice, or an ID with no frame, is skipped.
                    if (with != null && !moving.Contains(with))
                        moving.Add(with);
                }
                // Only the dragged frame is tried at its new place. The followers are left out of
                // the overlap test through ids.
                DataLinkFrameData trial = new DataLinkFrameData(this, frame.ID, frame.SheetIndex, frame.Row + deltaRow, frame.Column + deltaColumn, frame.Width, frame.Height, frame.Color);
                List<DataLinkFrameData> overlapped = this.GetOverlappingFrames(trial, ids);
                overlapped.Add(trial);
                // A move that would put the frame above row 0 or left of column 0 is refused, and
                // the matching overlap event is raised instead.
                if (trial.Row < 0 || trial.Column < 0 || !frame.MoveValid(overlapped.ToArray()))
                {
                    if (frame is DataLinkCellRangeFrame)
                        this.OverlappedByRangeFrameMove?.Invoke(this, EventArgs.Empty);
                    else
                        this.OverlappedByCellFrameMove?.Invoke(this, EventArgs.Empty);
                }
                else
                {
                    List<string> moved = new List<string>();
                    foreach (DataLinkFrameData with in moving)
                    {
                        bool isFollowing = with != frame;
                        with.MoveBegin(isFollowing);
                        // Each frame moves by the same row and column delta. isFollowing tells a
                        // follower from the dragged frame.
                        with.MoveEnd(false, isFollowing, deltaRow, deltaColumn);
                        moved.Add(with.ID);
                    }
                    this.CreateAddAreaOnLastRange();
                    this.FrameMoved?.Invoke(moved.ToArray());
                }
            }
            this.EndDrag();
        }

        private void EndDrag()
        {
            // Back in MouseFree, the next mouse move selects cells and updates the tool tip again.
            this.actionMode = new ActionMode(ModeType.MouseFree);
            this.tracker = null;
            this.dragFrame = null;
            this.dragPane = null;
            this.dragStartCell = null;
            this.initFrames.Clear();
            this.Capture = false;
            this.Invalidate();
        }
    }
}
