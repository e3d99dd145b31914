/*
 * Handles edge drags on three kinds of rectangular cell-range frames on a spreadsheet view,
 * turning each drag into new Row, Column, Width or Height values. Each handler works out a delta
 * or a new size from mouseRange and the frame, and gives up if the frame would vanish or cross a
 * bound. Otherwise it passes each frame it is about to change to control.BackupInitFrame, writes
 * the new geometry and calls view.Invalidate. The main-range tracker also resizes the sub cell
 * range frames in two passes: a check pass and an apply pass. It rolls the main frame back if any
 * sub frame would leave the chart used range. The sub-range tracker snaps a sub frame's edges to
 * whole multiples of PartsWidth or PartsHeight, and the third tracker keeps its frame inside the
 * frame named CellRange.Main; view.IsDirLeftRight selects whether sub frames run along columns or
 * rows.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using static ValleLia.Application;
using ValleLia.Databases;
using ValleLia.Drawing;
using ValleLia.Entities.Architecture;
using ValleLia.Entities.Drawing;
using ValleLia.Entities.Facility;
using ValleLia.Entities.General;
using ValleLia.Forms.Controls;
using ValleLia.Math;
using ValleLia.Primitives;
using ValleLia.Tools;
using ValleLia.Web;
using SpreadsheetGear;
using Rectangle = System.Drawing.Rectangle;

namespace ValleLia.Commands
{
    /// <summary>
    /// After a drag, each collected sub frame's part size along the layout direction equals the
    /// main frame's new size, and its length is that part size times its previous part count;
    /// across the layout it takes the main frame's size.
    /// </summary>
    public class DataLinkTrackerMainRangeFrame : DataLinkTrackerBase
    {
        public DataLinkTrackerMainRangeFrame(DataLinkSpreadsheetGearView view, IPane pane, DataLinkFrameData frame)
            : base(view, pane, frame)
        {
        }

        /// <summary>
        /// Moves the main frame's left edge to the mouse while its right edge stays fixed, then
        /// shifts or rescales the sub frames to match.
        /// </summary>
        protected override void OnDragLeft(bool moveToLeft)
        {
            int dx;
            DataLinkFrameData data;

            if (moveToLeft)
            {
                // dx is how many columns the frame grows leftwards: Column 5 with the mouse on
                // column 3 gives dx = 2, so Column becomes 3 and Width grows by 2.
                dx = frame.Column - mouseRange.Column;
            }
            else
            {
                // Dragging right puts the new left edge one column past the mouse cell: Column 5
                // with the mouse on column 7 gives dx = 5 - 1 - 7 = -3, so the frame starts at 8
                // and loses three columns.
                dx = (frame.Column) + (-1 - mouseRange.Column);
            }

            // No movement, or a width that would reach zero or less, leaves every frame untouched.
            if (dx == 0 || frame.Width + dx <= 0) return;

            Rectangle chartUsedRange = view.GetChartUsedRange(pane, false);
            // Rejects the drag before anything is backed up if the new left edge would fall left
            // of the chart used range.
            if (frame.Column - dx < chartUsedRange.X) return;

            control.BackupInitFrame(frame);

            // The pre-drag width and column serve both to roll the main frame back and to test sub
            // frame attachment against the old geometry; assigning through data writes into frame
            // itself, so the main frame is already resized while the sub frames are checked.
            data = frame; int org_w = data.Width; int org_x = data.Column;

            (data = frame).Width += dx;
            (data = frame).Column -= dx;

            // First pass: a trial DataLinkFrameData copy of each sub frame is moved and
            // bound-checked without touching the real sub frame, and list collects the frames that
            // pass.
            DataLinkCellRangeFrame[] subCellRangeFrames = view.FrameList.GetSubCellRangeFrames();
            List<DataLinkCellRangeFrame> list = new List<DataLinkCellRangeFrame>();
            for (int i = 0; i < subCellRangeFrames.Length; i++)
            {
                DataLinkCellRangeFrame sub_frame = subCellRangeFrames[i];
                
                data = new DataLinkFrameData(view, sub_frame.ID, sub_frame.SheetIndex, sub_frame.Row,
                                              sub_frame.Column, sub_frame.Width, sub_frame.Height, sub_frame.Color);
                // Vertical layout: sub frames span the main frame's width, so the trial copy takes
                // that width and moves with the left edge.
                if ((view.IsDirLeftRight == false) && (sub_frame.PartsHeight != 0))
                {
                    data.Width = frame.Width;
                    data.Column -= dx;
                }
                else
                {
                    if (view.IsDirLeftRight == true)
                    {
                        // Width / PartsWidth is the sub frame's part count, so the trial width is
                        // that count times the new main width: Width 6, PartsWidth 3 and a new
                        // main width of 5 give 10.
                        data.Width = (int)(frame.Width * (double)sub_frame.Width / (double)sub_frame.PartsWidth);
                        // Sub frames that IsAttachingToMainRange reports against the pre-drag main
                        // geometry keep their column; the rest shift by the same dx as the main
                        // frame's left edge.
                        if (sub_frame.IsAttachingToMainRange(frame.Row, org_x, org_w, frame.Height) == false)
                            data.Column -= dx;

                        if (data.Width + data.Column > chartUsedRange.Right)
                        {
                            // 閾値を越えてしまう場合はそのままの幅に戻して移動を中止する
                            frame.Width = org_w;
                            // Adding dx back undoes the earlier Column -= dx; sub frames from
                            // earlier iterations were only backed up, never written, so they need
                            // no rollback.
                            frame.Column = frame.Column + dx;
                            return;
                        }
                    }
                }

                // In vertical layout with PartsHeight 0 the trial copy is unchanged, so this test
                // sees the sub frame's current column.
                if (data.Column < chartUsedRange.X)
                {
                    // 閾値を越えてしまう場合はそのままの幅に戻して移動を中止する
                    frame.Width = org_w;
                    frame.Column = frame.Column + dx;
                    return;
                }

                // Only sub frames that passed every check are collected and backed up.
                list.Add(sub_frame);
                control.BackupInitFrame(sub_frame);
            }

            // 移動が確定したので、それぞれの枠の Width の PartsWidth を更新する必要がある
            foreach (DataLinkCellRangeFrame sub_frame in list)
            {
                // This branch applies to every collected sub frame in vertical layout, including
                // those with PartsHeight 0 whose trial copy was left unchanged.
                if (view.IsDirLeftRight == false)
                {
                    sub_frame.Width = frame.Width;
                    sub_frame.Column -= dx;
                }
                else
                {
                    // The part count must be read before PartsWidth is overwritten on the next
                    // lines; PartsWidth is used as a divisor here, so it has to be nonzero.
                    int n = (int)(sub_frame.Width / sub_frame.PartsWidth);
                    int v = frame.Width;
                    sub_frame.PartsWidth = v;
                    sub_frame.Width = v * n;

                    // Attachment is tested against the pre-drag main column and width, as in the
                    // first pass, so both passes move the same frames.
                    if (sub_frame.IsAttachingToMainRange(frame.Row, org_x, org_w, frame.Height) == false)
                        sub_frame.Column -= dx;
                }
            }

            view.Invalidate();

            // GC.KeepAlive keeps this tracker reachable up to this point; it changes no frame
            // state.
            GC.KeepAlive(this);
            return;
        }

        /// <summary>
        /// Moves the main frame's right edge while Column stays fixed; dx here is the new width,
        /// not a change.
        /// </summary>
        protected override void OnDragRight(bool moveToLeft)
        {
            int dx;
            DataLinkFrameData data;

            if (moveToLeft)
            {
                // Dragging left stops the right edge before the mouse cell: Column 5 with the
                // mouse on 7 gives width 2, covering columns 5 and 6.
                dx = mouseRange.Column - frame.Column;
            }
            else
            {
                // Dragging right includes the mouse cell: Column 5 with the mouse on 9 gives width
                // 9 + 1 - 5 = 5.
                dx = (mouseRange.Column) + (1 - frame.Column);
            }

            // Acts only when the width changes and stays positive; otherwise control falls through
            // to the final return with nothing backed up or redrawn.
            if ((frame.Width != dx) && (dx > 0))
            {
                Rectangle chartUsedRange = view.GetChartUsedRange(pane, false);
                // Rejected before any backup if the new right edge would pass the chart used
                // range.
                if (frame.Column + dx > chartUsedRange.Right) return;

                control.BackupInitFrame(frame);

                // Only org_w is kept since the column does not move; the assignment through data
                // resizes frame itself.
                data = frame; int org_w = data.Width;

                (data = frame).Width = dx;

                DataLinkCellRangeFrame[] subCellRangeFrames = null;
                List<DataLinkCellRangeFrame> list = null;

                {
                    // Trial pass, as in OnDragLeft: copies are checked, and only the frames that
                    // pass are collected and backed up.
                    subCellRangeFrames = view.FrameList.GetSubCellRangeFrames();
                    list = new List<DataLinkCellRangeFrame>();
                    for (int i = 0; i < subCellRangeFrames.Length; i++)
                    {
                        DataLinkCellRangeFrame sub_frame = subCellRangeFrames[i];
                        data = new DataLinkFrameData(view, sub_frame.ID, sub_frame.SheetIndex, sub_frame.Row,
                                                      sub_frame.Column, sub_frame.Width, sub_frame.Height, sub_frame.Color);

                        // 縦方向のとき(感覚的には行を流用する)
                        if (view.IsDirLeftRight == false)
                        {
                            // Vertical layout: the trial width follows the main width, and the
                            // column stays because the left edge is fixed.
                            data.Width = frame.Width;
                        }
                        else
                        {
                            // 右移動
                            if (sub_frame.Index == 0)
                            {
                                DataLinkFrameData mframe = frame;
                                DataLinkCellRangeFrame sframe = sub_frame;
                                // The sub frame with Index 0 moves only if it shares the main
                                // frame's row and starts exactly at the old right edge, so it
                                // stays butted against it: Column 2, old width 4, sub at 6 and new
                                // width 7 put it at 9.
                                if ((mframe.Row == sframe.Row) && (mframe.Column + org_w == sframe.Column))
                                {
                                    data.Column = (mframe).Width + (mframe).Column;
                                }
                            }

                            // Part count times the new main width, as in OnDragLeft.
                            data.Width = (int)(frame.Width * (double)sub_frame.Width / (double)sub_frame.PartsWidth);
                        }

                        // This right-edge check covers both layouts; on failure only Width needs
                        // restoring because Column was not changed.
                        if (data.Width + data.Column > chartUsedRange.Right)
                        {
                            // 閾値を越えてしまう場合はそのままの幅に戻して移動を中止する
                            frame.Width = org_w;
                            return;
                        }

                        list.Add(sub_frame);
                        control.BackupInitFrame(sub_frame);
                    }
                }

                // 移動が確定したので、それぞれの枠の Width の PartsWidth を更新する必要がある
                foreach (DataLinkCellRangeFrame sub_frame in list)
                {
                    if (view.IsDirLeftRight == false)
                    {
                        // Vertical layout sets widths and leaves columns alone.
                        sub_frame.Width = frame.Width;
                    }
                    else
                    {
                        // 右移動
                        if ((sub_frame.Index == 0) && (view.IsDirLeftRight == true))
                        {
                            // The adjacency test reads subCellRangeFrames[0], the first array
                            // element, against the old right edge, and on a match places sub_frame
                            // at the new right edge.
                            DataLinkCellRangeFrame sframe0 = subCellRangeFrames[0];
                            {
                                DataLinkFrameData mframe = frame;
                                if ((mframe.Row == sframe0.Row) && (mframe.Column + org_w == sframe0.Column))
                                {
                                    DataLinkFrameData pframe = mframe;
                                    sub_frame.Column = pframe.Width + pframe.Column;
                                }
                            }
                        }

                        // Part count from the old PartsWidth, read before it is replaced by the
                        // new main width.
                        int n = (int)(sub_frame.Width / sub_frame.PartsWidth);
                        int v = frame.Width;
                        sub_frame.PartsWidth = v;
                        sub_frame.Width = v * n;
                    }
                }

                view.Invalidate();

                GC.KeepAlive(this);
                return;
            }

            GC.KeepAlive(this);
            return;
        }

        /// <summary>
        /// Row version of OnDragLeft: moves the top edge while the bottom stays fixed, with the two
        /// layouts' scaled and pass-through roles swapped.
        /// </summary>
        protected override void OnDragTop(bool moveToTop)
        {
            int dy;
            DataLinkFrameData data;

            if (moveToTop)
            {
                // dy is the rows of growth upward: Row 8 with the mouse on row 5 gives dy = 3.
                dy = frame.Row - mouseRange.Row;
            }
            else
            {
                // Dragging down puts the top edge one row below the mouse cell, so dy is negative.
                dy = (frame.Row) + (-1 - mouseRange.Row);
            }

            if (dy == 0 || frame.Height + dy <= 0) return;

            Rectangle chartUsedRange = view.GetChartUsedRange(pane, false);
            // Rejected before any backup if the new top would be above the chart used range.
            if (frame.Row - dy < chartUsedRange.Y) return;

            control.BackupInitFrame(frame);

            // Pre-drag height and row are kept for rollback and for the attachment test.
            data = frame; int org_h = data.Height; int org_y = data.Row;

            (data = frame).Height += dy;
            (data = frame).Row -= dy;

            DataLinkCellRangeFrame[] subCellRangeFrames = view.FrameList.GetSubCellRangeFrames();
            List<DataLinkCellRangeFrame> list = new List<DataLinkCellRangeFrame>();
            for (int i = 0; i < subCellRangeFrames.Length; i++)
            {
                DataLinkCellRangeFrame sub_frame = subCellRangeFrames[i];
                data = new DataLinkFrameData(view, sub_frame.ID, sub_frame.SheetIndex, sub_frame.Row,
                                              sub_frame.Column, sub_frame.Width, sub_frame.Height, sub_frame.Color);
                if ((view.IsDirLeftRight == false) && (sub_frame.PartsHeight != 0))
                {
                    // Part count times the new main height: Height 4, PartsHeight 2 and a new main
                    // height of 3 give 6.
                    data.Height = (int)(frame.Height * (double)sub_frame.Height / (double)sub_frame.PartsHeight);
                    // Unattached sub frames shift up by dy with the main top edge; attachment is
                    // judged on the pre-drag row and height.
                    if (sub_frame.IsAttachingToMainRange(org_y, frame.Column, frame.Width, org_h) == false)
                    {
                        data.Row -= dy;
                    }
                    if (data.Height + data.Row > chartUsedRange.Bottom)
                    {
                        // 閾値を越えてしまう場合はそのままの幅に戻して移動を中止する
                        frame.Height = org_h;
                        frame.Row = frame.Row + dy;
                        return;
                    }
                }
                else if (view.IsDirLeftRight == true)
                {
                    // Horizontal layout: sub frames span the main frame's rows, so they take its
                    // new top and height.
                    data.Row -= dy;
                    data.Height = frame.Height;
                }
                else
                {
                    // Vertical sub frames with PartsHeight 0 are skipped, not checked, backed up
                    // or collected, so the second pass never divides by their PartsHeight.
                    continue;
                }

                // This lower bound is row 0, not the chart used range's Y used for the main frame.
                if (data.Row < 0)
                {
                    // 閾値を越えてしまう場合はそのままの幅に戻して移動を中止する
                    frame.Height = org_h;
                    frame.Row = frame.Row + dy;
                    return;
                }

                list.Add(sub_frame);
                control.BackupInitFrame(sub_frame);
            }

            // 移動が確定したので、それぞれの枠の Width の PartsWidth を更新する必要がある
            foreach (DataLinkCellRangeFrame sub_frame in list)
            {
                if (view.IsDirLeftRight == false)
                {
                    // Part count from the old PartsHeight, read before it is overwritten.
                    int v_div_pv = (int)(sub_frame.Height / sub_frame.PartsHeight);
                    int v = frame.Height;
                    sub_frame.PartsHeight = v;
                    sub_frame.Height = v * v_div_pv;

                    // Same attachment test as the trial pass, on the pre-drag geometry.
                    if (sub_frame.IsAttachingToMainRange(org_y, frame.Column, frame.Width, org_h) == false)
                    {
                        sub_frame.Row -= dy;
                    }
                }
                else
                {
                    // Horizontal layout: match the main frame's new top and height.
                    sub_frame.Row -= dy;
                    sub_frame.Height = frame.Height;
                }
            }

            view.Invalidate();

            GC.KeepAlive(this);
            return;
        }

        /// <summary>
        /// Moves the main frame's bottom edge while Row stays fixed; dy is the new height.
        /// </summary>
        protected override void OnDragBottom(bool moveToTop)
        {
            int dy;
            DataLinkFrameData data;

            if (moveToTop)
            {
                // Dragging up stops above the mouse cell: Row 4 with the mouse on row 7 gives
                // height 3.
                dy = mouseRange.Row - frame.Row;
            }
            else
            {
                // Dragging down includes the mouse cell: Row 4 with the mouse on row 9 gives
                // height 6.
                dy = (mouseRange.Row) + (1 - frame.Row);
            }

            // Acts only when the height changes and stays positive.
            if ((frame.Height != dy) && (dy > 0))
            {
                Rectangle chartUsedRange = view.GetChartUsedRange(pane, false);
                // Rejected before any backup if the new bottom would pass the chart used range.
                if (frame.Row + dy > chartUsedRange.Bottom) return;

                control.BackupInitFrame(frame);

                // Row does not move, so only the old height is kept.
                data = frame; int org_h = data.Height;

                (data = frame).Height = dy;

                DataLinkCellRangeFrame[] subCellRangeFrames = null;
                List<DataLinkCellRangeFrame> list = null;
                {
                    subCellRangeFrames = view.FrameList.GetSubCellRangeFrames();
                    list = new List<DataLinkCellRangeFrame>();
                    for (int i = 0; i < subCellRangeFrames.Length; i++)
                    {
                        DataLinkCellRangeFrame sub_frame = subCellRangeFrames[i];
                        data = new DataLinkFrameData(view, sub_frame.ID, sub_frame.SheetIndex, sub_frame.Row,
                                                      sub_frame.Column, sub_frame.Width, sub_frame.Height, sub_frame.Color);
                        if ((view.IsDirLeftRight == false) && (sub_frame.PartsHeight != 0))
                        {
                            // 下移動
                            if (sub_frame.Index == 0)
                            {
                                // The sub frame with Index 0 follows the bottom edge only if it
                                // shares the main frame's column and starts exactly at the old
                                // bottom: Row 4, old height 3, sub at row 7 and new height 5 move
                                // it to 9.
                                if ((view.IsDirLeftRight == false) && (frame.Column == sub_frame.Column) && (frame.Row + org_h == sub_frame.Row))
                                {
                                    data.Row = (frame).Height + (frame).Row;
                                }
                            }

                            // Part count times the new main height; the bound check below uses the
                            // possibly moved row.
                            data.Height = (int)(frame.Height * (double)sub_frame.Height / (double)sub_frame.PartsHeight);
                            if (data.Row + data.Height > chartUsedRange.Bottom)
                            {
                                // 閾値を越えてしまう場合はそのままの幅に戻して移動を中止する
                                frame.Height = org_h;
                                return;
                            }
                        }
                        else if (view.IsDirLeftRight == true)
                        {
                            // Horizontal layout: sub frames take the main frame's height and keep
                            // their row, since the top edge is fixed.
                            data.Height = frame.Height;
                            if (data.Row + data.Height > chartUsedRange.Bottom)
                            {
                                // 閾値を越えてしまう場合はそのままの幅に戻して移動を中止する
                                frame.Height = org_h;
                                return;
                            }
                        }
                        else
                        {
                            // Vertical sub frames with PartsHeight 0 are skipped here and so also
                            // in the second pass.
                            continue;
                        }

                        list.Add(sub_frame);
                        control.BackupInitFrame(sub_frame);
                    }
                }

                // 移動が確定したので、それぞれの枠の Width の PartsWidth を更新する必要がある
                foreach (DataLinkCellRangeFrame sub_frame in list)
                {
                    if (view.IsDirLeftRight == false)
                    {
                        // 下移動
                        if (sub_frame.Index == 0)
                        {
                            // Repeats the adjacency test on the sub frame's still unchanged row,
                            // so the same frame moves as in the trial pass.
                            if ((view.IsDirLeftRight == false) && (frame.Column == sub_frame.Column) && (frame.Row + org_h == sub_frame.Row))
                            {
                                DataLinkFrameData pframe = frame;
                                sub_frame.Row = pframe.Height + pframe.Row;
                            }
                        }

                        // Part count from the old PartsHeight, read before it is overwritten.
                        int v_div_pv = (int)(sub_frame.Height / sub_frame.PartsHeight);
                        int v = frame.Height;
                        sub_frame.PartsHeight = v;
                        sub_frame.Height = v * v_div_pv;
                    }
                    else
                    {
                        sub_frame.Height = frame.Height;
                    }
                }

                view.Invalidate();

                GC.KeepAlive(this);
                return;
            }

            GC.KeepAlive(this);
            return;
        }
    }

    /// <summary>
    /// Resizes a single sub cell range frame in whole parts: PartsWidth along columns in horizontal
    /// layout, PartsHeight along rows in vertical layout. Drags across the layout direction are
    /// ignored. Each handler snaps the mouse position to an allowed edge and applies the change
    /// only if the frame keeps a positive size.
    /// </summary>
    public class DataLinkTrackerSubRangeFrame : DataLinkTrackerBase
    {
        public DataLinkTrackerSubRangeFrame(DataLinkSpreadsheetGearView view, IPane pane, DataLinkFrameData frame)
            : base(view, pane, frame)
        {
        }

        /// <summary>
        /// Acts only in horizontal layout and only when frame is a DataLinkCellRangeFrame.
        /// </summary>
        protected override void OnDragLeft(bool moveToLeft)
        {
            if (view.IsDirLeftRight == false) return;

            int mouseX;
            DataLinkCellRangeFrame subFrame = frame as DataLinkCellRangeFrame;
            if (subFrame != null)
            {
                if (moveToLeft)
                {
                    mouseX = mouseRange.Column;

                    int partsWidth = subFrame.PartsWidth;
                    // C#'s % keeps the sign of the left operand, so distances left and right of
                    // Column are snapped by separate branches.
                    int mod = (subFrame.Column - mouseX) % partsWidth;
                    if (mod > 0)
                    {
                        // Mouse left of the frame: the edge goes further left to a whole part, so
                        // Column 10, PartsWidth 3 and mouse 8 give mod 2 and an edge at 7.
                        mouseX += (mod - partsWidth);

                        Rectangle chartUsedRange = view.GetChartUsedRange(pane, false);
                        // A snapped edge left of the chart used range cancels the drag before any
                        // backup.
                        if (mouseX < chartUsedRange.X)
                        {
                            GC.KeepAlive(this);
                            return;
                        }
                    }
                    else if (mod < 0)
                    {
                        // Mouse inside the frame: the edge moves back left to a whole part, so
                        // Column 10, PartsWidth 3 and mouse 14 give mod -1 and an edge at 13,
                        // removing one part.
                        mouseX += mod;
                    }
                }
                else
                {
                    // Dragging right, the candidate edge is the column after the mouse cell.
                    mouseX = mouseRange.Column + 1;
                    int fx = subFrame.Column;
                    int partsWidth = subFrame.PartsWidth;
                    // mouseX2 is the right edge minus one part, the furthest right the left edge
                    // may go while one part remains.
                    int mouseX2 = subFrame.Width + (fx - partsWidth);

                    // Already exactly at that limit, so nothing changes.
                    if (mouseX == mouseX2)
                    {
                        GC.KeepAlive(this);
                        return;
                    }

                    mouseX = (mouseX <= mouseX2 ? mouseX : mouseX2);

                    int mod = (mouseX - fx) % partsWidth;
                    if (mod > 0)
                    {
                        // Rounds rightwards to a whole part from the current column: Column 10,
                        // PartsWidth 3, Width 9 and mouse on 13 give 14, mod 1 and an edge at 16,
                        // leaving one part.
                        mouseX += (partsWidth - mod);
                    }
                    else if (mod < 0)
                    {
                        // A negative mod means the edge is left of Column; this moves it right to
                        // a whole-part boundary.
                        mouseX -= mod;
                    }
                }

                // dX is the width change: positive grows leftwards, negative shrinks.
                int dX = subFrame.Column - mouseX;
                // The frame is backed up before the sign test, so a zero dX still backs up and
                // redraws without changing anything.
                if ((subFrame.Width + dX) > 0)
                {
                    control.BackupInitFrame(subFrame);

                    if (dX < 0)
                    {
                        subFrame.Column = mouseX;
                        subFrame.Width += dX;
                    }
                    else if (dX > 0)
                    {
                        Rectangle chartUsedRange = view.GetChartUsedRange(pane, false);
                        // Growing is refused when one part left of the current column would be
                        // outside the chart used range.
                        if ((subFrame.Column - subFrame.PartsWidth) < chartUsedRange.X)
                        {
                            GC.KeepAlive(this);
                            return;
                        }

                        subFrame.Column = mouseX;
                        subFrame.Width += dX;
                    }
                    view.Invalidate();
                    GC.KeepAlive(this);
                }
            }
        }

        /// <summary>
        /// Moves the right edge in whole parts; acts only in horizontal layout.
        /// </summary>
        protected override void OnDragRight(bool moveToLeft)
        {
            if (view.IsDirLeftRight == false) return;

            int mouseX;
            DataLinkCellRangeFrame subFrame = frame as DataLinkCellRangeFrame;
            if (subFrame != null)
            {
                if (moveToLeft)
                {
                    mouseX = mouseRange.Column;

                    int partsWidth = subFrame.PartsWidth;
                    int fx = subFrame.Column;
                    // fx2 is the right edge of a one-part frame, the smallest the frame can
                    // become.
                    int fx2 = fx + partsWidth;

                    if (mouseX == fx2)
                    {
                        GC.KeepAlive(this);
                        return;
                    }

                    // Clamps so that at least one part remains.
                    mouseX = (mouseX >= fx2 ? mouseX : fx2);

                    // Snaps by the distance from the current right edge: Column 10, Width 9,
                    // PartsWidth 3 and mouse 17 give (19 - 17) % 3 = 2, then 17 + 2 - 3 = 16, one
                    // part shorter.
                    int mod = (subFrame.Width + (fx - mouseX)) % partsWidth;

                    if (mod > 0)
                    {
                        mouseX += (mod - partsWidth);
                    }
                    else if (mod < 0)
                    {
                        // A mouse past the right edge gives a negative mod, which pulls the edge
                        // back left to a whole part.
                        mouseX += mod;
                    }
                }
                else
                {
                    // Dragging right, the candidate edge is just past the mouse cell.
                    mouseX = mouseRange.Column + 1;
                    int partsWidth = subFrame.PartsWidth;
                    int mod = (mouseX - subFrame.Column - subFrame.Width) % partsWidth;

                    if (mod > 0)
                    {
                        // Rounds out to the next whole part past the mouse: right edge 19,
                        // PartsWidth 3 and mouse 20 give 21, mod 2 and an edge at 22, one part
                        // wider.
                        mouseX += (partsWidth - mod);

                        Rectangle chartUsedRange = view.GetChartUsedRange(pane, false);
                        if (mouseX > chartUsedRange.Right)
                        {
                            GC.KeepAlive(this);
                            return;
                        }
                    }
                    else if (mod < 0)
                    {
                        // A candidate edge inside the frame moves right to a whole-part boundary.
                        mouseX -= mod;
                    }
                }

                int subW = subFrame.Width;
                // dX is the new right edge minus the old one.
                int dX = mouseX - subW - subFrame.Column;
                if ((subW + dX) > 0)
                {
                    control.BackupInitFrame(subFrame);
                    if (dX < 0)
                    {
                        subFrame.Width += dX;
                    }
                    else if (dX > 0)
                    {
                        Rectangle chartUsedRange = view.GetChartUsedRange(pane, false);
                        // A grow is refused when the new right edge would pass the chart used
                        // range.
                        if ((subFrame.Width + subFrame.Column + dX) > chartUsedRange.Right)
                        {
                            GC.KeepAlive(this);
                            return;
                        }

                        subFrame.Width += dX;
                    }
                    view.Invalidate();
                    GC.KeepAlive(this);
                }
            }
        }

        /// <summary>
        /// Row version of OnDragLeft that snaps to PartsHeight and acts only in vertical layout.
        /// </summary>
        protected override void OnDragTop(bool moveToTop)
        {
            if (view.IsDirLeftRight == true) return;

            int mouseY;
            DataLinkCellRangeFrame subFrame = frame as DataLinkCellRangeFrame;
            if (subFrame != null)
            {
                if (moveToTop)
                {
                    mouseY = mouseRange.Row;

                    int partsHeight = subFrame.PartsHeight;
                    // Row 10, PartsHeight 2 and mouse on row 7 give mod 1 and a top at 7 + 1 - 2 =
                    // 6, two parts taller.
                    int mod = (subFrame.Row - mouseY) % partsHeight;
                    if (mod > 0)
                    {
                        mouseY += (mod - partsHeight);

                        Rectangle chartUsedRange = view.GetChartUsedRange(pane, false);
                        if (mouseY < chartUsedRange.Y)
                        {
                            GC.KeepAlive(this);
                            return;
                        }
                    }
                    else if (mod < 0)
                    {
                        mouseY += mod;
                    }
                }
                else
                {
                    mouseY = mouseRange.Row + 1;
                    int fy = subFrame.Row;
                    int partsHeight = subFrame.PartsHeight;
                    // mouseY2 is the bottom edge minus one part, the lowest the top may go.
                    int mouseY2 = subFrame.Height + (fy - partsHeight);

                    if (mouseY == mouseY2)
                    {
                        GC.KeepAlive(this);
                        return;
                    }

                    mouseY = (mouseY <= mouseY2 ? mouseY : mouseY2);

                    int mod = (mouseY - fy) % partsHeight;
                    if (mod > 0)
                    {
                        mouseY += (partsHeight - mod);
                    }
                    else if (mod < 0)
                    {
                        mouseY -= mod;
                    }
                }

                // dY above zero grows upward; below zero shrinks from the top.
                int dY = subFrame.Row - mouseY;
                if ((subFrame.Height + dY) > 0)
                {
                    control.BackupInitFrame(subFrame);
                    if (dY < 0)
                    {
                        subFrame.Row = mouseY;
                        subFrame.Height += dY;
                    }
                    else if (dY > 0)
                    {
                        Rectangle chartUsedRange = view.GetChartUsedRange(pane, false);
                        // Growing is refused if one part above the current row would be outside
                        // the chart used range.
                        if ((subFrame.Row - subFrame.PartsHeight) < chartUsedRange.Y)
                        {
                            GC.KeepAlive(this);
                            return;
                        }

                        subFrame.Row = mouseY;
                        subFrame.Height += dY;
                    }
                    view.Invalidate();
                    GC.KeepAlive(this);
                }
            }
        }

        /// <summary>
        /// Row version of OnDragRight that snaps to PartsHeight and acts only in vertical layout.
        /// </summary>
        protected override void OnDragBottom(bool moveToTop)
        {
            if (view.IsDirLeftRight == true) return;

            int mouseY;
            DataLinkCellRangeFrame subFrame = frame as DataLinkCellRangeFrame;
            if (subFrame != null)
            {
                if (moveToTop)
                {
                    mouseY = mouseRange.Row;

                    int partsHeight = subFrame.PartsHeight;
                    int fy = subFrame.Row;
                    // fy2 is the bottom of a one-part frame.
                    int fy2 = fy + partsHeight;

                    if (mouseY == fy2)
                    {
                        GC.KeepAlive(this);
                        return;
                    }

                    mouseY = (mouseY >= fy2 ? mouseY : fy2);

                    int mod = (subFrame.Height + (fy - mouseY)) % partsHeight;

                    if (mod > 0)
                    {
                        mouseY += (mod - partsHeight);
                    }
                    else if (mod < 0)
                    {
                        mouseY += mod;
                    }
                }
                else
                {
                    mouseY = mouseRange.Row + 1;
                    int partsHeight = subFrame.PartsHeight;
                    // Distance past the current bottom, snapped outward to a whole part.
                    int mod = (mouseY - subFrame.Row - subFrame.Height) % partsHeight;

                    if (mod > 0)
                    {
                        mouseY += (partsHeight - mod);

                        Rectangle chartUsedRange = view.GetChartUsedRange(pane, false);
                        if (mouseY > chartUsedRange.Bottom)
                        {
                            GC.KeepAlive(this);
                            return;
                        }
                    }
                    else if (mod < 0)
                    {
                        mouseY -= mod;
                    }
                }

                int subH = subFrame.Height;
                // dY is the new bottom edge minus the old one.
                int dY = mouseY - subH - subFrame.Row;
                if ((subH + dY) > 0)
                {
                    control.BackupInitFrame(subFrame);
                    if (dY < 0)
                    {
                        subFrame.Height += dY;
                    }
                    else if (dY > 0)
                    {
                        Rectangle chartUsedRange = view.GetChartUsedRange(pane, false);
                        // A grow is refused when the new bottom would pass the chart used range.
                        if ((subFrame.Height + subFrame.Row + dY) > chartUsedRange.Bottom)
                        {
                            GC.KeepAlive(this);
                            return;
                        }

                        subFrame.Height += dY;
                    }
                    view.Invalidate();
                    GC.KeepAlive(this);
                }
            }
        }
    }

    /// <summary>
    /// Resizes a single frame by whole cells with no part snapping and touches no sub frames. It
    /// keeps the frame inside the frame named CellRange.Main when that frame is found; otherwise no
    /// bound applies.
    /// </summary>
    public class DataLinkTrackerElBoardLinkRangeFrame : DataLinkTrackerBase
    {
        public DataLinkTrackerElBoardLinkRangeFrame(DataLinkSpreadsheetGearView view, IPane pane, DataLinkFrameData frame)
            : base(view, pane, frame)
        {
        }

        protected override void OnDragLeft(bool moveToLeft)
        {
            int dx;
            DataLinkFrameData data;
            DataLinkCellRangeFrame frameMain;

            if (moveToLeft)
            {
                // Same dx as the main-range tracker: positive grows leftwards, and dragging right
                // puts the edge one column past the mouse cell.
                dx = frame.Column - mouseRange.Column;
            }
            else
            {
                dx = (frame.Column) + (-1 - mouseRange.Column);
            }

            if (dx == 0 || frame.Width + dx <= 0) return;

            frameMain = view.FrameList.GetCellRangeFrame("CellRange.Main");
            // The new left edge may not pass left of the main frame's column.
            if (frameMain != null && frame.Column - dx < frameMain.Column) return;

            control.BackupInitFrame(frame);

            (data = frame).Width += dx;
            (data = frame).Column -= dx;

            view.Invalidate();

            GC.KeepAlive(this);
        }

        protected override void OnDragRight(bool moveToLeft)
        {
            int dx;
            DataLinkFrameData data;
            DataLinkCellRangeFrame frameMain;

            if (moveToLeft)
            {
                dx = mouseRange.Column - frame.Column;
            }
            else
            {
                dx = (mouseRange.Column) + (1 - frame.Column);
            }

            // dx is the new width; acts only when it changes and stays positive.
            if ((frame.Width != dx) && (dx > 0))
            {
                frameMain = view.FrameList.GetCellRangeFrame("CellRange.Main");
                // The right edge may not pass the main frame's right edge, its Column plus Width.
                if (frameMain != null && frame.Column + dx > frameMain.Width + frameMain.Column) return;

                control.BackupInitFrame(frame);

                (data = frame).Width = dx;

                view.Invalidate();

                GC.KeepAlive(this);
            }
        }

        protected override void OnDragTop(bool moveToTop)
        {
            int dy;
            DataLinkFrameData data;
            DataLinkCellRangeFrame frameMain;

            if (moveToTop)
            {
                dy = frame.Row - mouseRange.Row;
            }
            else
            {
                dy = (frame.Row) + (-1 - mouseRange.Row);
            }

            if (dy == 0 || frame.Height + dy <= 0) return;

            frameMain = view.FrameList.GetCellRangeFrame("CellRange.Main");
            // The new top may not be above the main frame's row.
            if (frameMain != null && frame.Row - dy < frameMain.Row) return;

            control.BackupInitFrame(frame);

            (data = frame).Height += dy;
            (data = frame).Row -= dy;

            view.Invalidate();

            GC.KeepAlive(this);
        }

        protected override void OnDragBottom(bool moveToTop)
        {
            int dy;
            DataLinkFrameData data;
            DataLinkCellRangeFrame frameMain;

            if (moveToTop)
            {
                dy = mouseRange.Row - frame.Row;
            }
            else
            {
                dy = (mouseRange.Row) + (1 - frame.Row);
            }

            // dy is the new height; acts only when it changes and stays positive.
            if ((frame.Height != dy) && (dy > 0))
            {
                frameMain = view.FrameList.GetCellRangeFrame("CellRange.Main");
                // The bottom may not pass the main frame's bottom, its Row plus Height.
                if (frameMain != null && frame.Row + dy > frameMain.Height + frameMain.Row) return;

                control.BackupInitFrame(frame);

                (data = frame).Height = dy;

                view.Invalidate();

                GC.KeepAlive(this);
            }
        }
    }
}
