/*
 * Treats a rectangular block of the view's sheet as a run of cells laid out along one axis,
 * counting them and fetching them by position, and controls how the block behaves while frames are
 * dragged. Count and the indexer both start at the block's top-left cell and step by each cell's
 * size from View.GetCellSize. GetCellInfo reads through the indexer while holding the workbook set
 * lock. MoveBegin and MoveEnd set and then restore the row and column fix flags around a drag,
 * with the axis picked by View.IsDirLeftRight, while GetMoveableArea and Draw consult the view's
 * frame list and current mode.
 */
using System;
using System.Drawing;
using SpreadsheetGear;
using SpreadsheetGear.Advanced.Cells;
using SpreadsheetGear.Controls;
using ValleLia.Tools;

namespace ValleLia.Commands
{
    public class DataLinkAreaRangeFrame : DataLinkFrameData
    {
        #region property

        /// <summary>
        /// The block's shape sets the axis: if the first cell is as wide as the block, cells are
        /// counted down the rows, if it is as tall, across the columns, and otherwise the count is
        /// 0.
        /// </summary>
        public int Count
        {
            get
            {
                Size size = View.GetCellSize(SheetIndex, Row, Column);
                if (size.IsEmpty)
                {
                    return 0;
                }

                int ret = 0;
                // Each pass reads the size at the current row and then advances by that cell's
                // height. For example, Row 5, Height 6 and cells 2 rows tall visit rows 5, 7 and
                // 9, giving 3.
                if (size.Width == Width)
                {
                    int row = Row;
                    int da;
                    for (da = row; da < Height + row; da += size.Height)
                    {
                        size = View.GetCellSize(SheetIndex, da, Column);
                        ret ++;
                    }
                }
                else if (size.Height == Height)
                {
                    int column = Column;
                    for (int ax = column; ax < Width + column; ax += size.Width)
                    {
                        size = View.GetCellSize(SheetIndex, Row, ax);
                        ret++;
                    }
                }

                return ret;
            }
        }

        /// <summary>
        /// Returns the cell reached after index steps from the top-left, or null when the steps run
        /// past the block. Index 0 gives the top-left cell. Unlike Count, the axis here comes from
        /// View.IsDirLeftRight, not from the block's shape.
        /// </summary>
        public IRange this[int index]
        {
            get
            {
                Size size = View.GetCellSize(SheetIndex, Row, Column);
                if (size.IsEmpty)
                {
                    return null;
                }

                if (!View.IsDirLeftRight)
                {
                    int column = Column;
                    int columnSteps = 0;
                    // Each step moves right by the width of the cell it is on. Running out of
                    // columns before index steps are done gives null.
                    while (columnSteps != index)
                    {
                        if (column >= Width + Column)
                        {
                            return null;
                        }

                        size = View.GetCellSize(SheetIndex, Row, column);
                        column = column + size.Width;
                        columnSteps ++;
                    }

                    // A last step that lands at or beyond the block's end gives null.
                    if (column >= Width + Column)
                    {
                        return null;
                    }

                    return View.GetCell(SheetIndex, Row, column, true);
                }

                // With IsDirLeftRight set, the walk goes down the rows instead, moving by each
                // cell's height.
                int row = Row;
                int rowSteps = 0;
                while (rowSteps != index)
                {
                    if (row >= Height + Row)
                    {
                        return null;
                    }

                    size = View.GetCellSize(SheetIndex, row, Column);
                    row = row + size.Height;
                    rowSteps ++;
                }

                if (row >= Height + Row)
                {
                    return null;
                }

                return View.GetCell(SheetIndex, row, Column, true);
            }
        }

        #endregion

        /// <summary>
        /// Returns null when the indexer finds no cell, otherwise a snapshot of that cell's
        /// displayed value and position.
        /// </summary>
        public CellInfo GetCellInfo(int index)
        {
            CellInfo result;
            IWorkbookSet activeWorkbookSet = View.ActiveWorkbookSet;
            // The lock is held for the whole lookup and value read; the finally block releases it
            // even if a read throws.
            activeWorkbookSet.GetLock();

            try
            {
                IRange range = this[index];
                if (range == null)
                {
                    result = null;
                }
                else
                {
                    CellInfo cellInfo = new CellInfo();
                    cellInfo.Value = View.GetCellValue(range);
                    cellInfo.Row = range.Row;
                    cellInfo.Column = range.Column;
                    result = cellInfo;
                }
            }
            finally
            {
                activeWorkbookSet.ReleaseLock();
            }

            return result;
        }

        /// <summary>
        /// Fixes one axis for the drag: in the non-left-right layout, follow mode fixes the column
        /// and other moves fix the row; the left-right layout reverses this.
        /// </summary>
        public override void MoveBegin(bool isFollowing)
        {
            if (!View.IsDirLeftRight)
            {
                this.FixColumnOnCanMove = isFollowing;
                this.FixRowOnCanMove = !isFollowing;
            }
            else
            {
                this.FixColumnOnCanMove = !isFollowing;
                this.FixRowOnCanMove = isFollowing;
            }
        }

        /// <summary>
        /// A null array is rejected, and any frame with a different ID rejects the move. An empty
        /// array passes, since the loop never runs.
        /// </summary>
        public override bool MoveValid(DataLinkFrameData[] overrideFrames)
        {
            bool result;
            if (overrideFrames == null)
            {
                result = false;
            }
            else
            {
                int frameIndex = 0;
                while (frameIndex < overrideFrames.Length)
                {
                    if (overrideFrames[frameIndex].ID != this.ID)
                    {
                        result = false;
                        return result;
                    }

                    frameIndex++;
                }

                result = true;
            }

            return result;
        }

        public override void MoveEnd(bool isCancel, bool isFollowing, int deltaRow, int deltaColumn)
        {
            // Zeroes the delta on the axis that MoveBegin fixed, so the base move shifts the block
            // only along the free axis.
            if (!View.IsDirLeftRight)
            {
                if (isFollowing)
                {
                    deltaColumn = 0;
                }
                else
                {
                    deltaRow = 0;
                }
            }
            else if (isFollowing)
            {
                deltaRow = 0;
            }
            else
            {
                deltaColumn = 0;
            }

            base.MoveEnd(isCancel, isFollowing, deltaRow, deltaColumn);
            // After the move, the flags go back to the follow-mode setting for the current layout,
            // whatever mode the drag used.
            if (View.IsDirLeftRight)
            {
                FixColumnOnCanMove = false;
                FixRowOnCanMove = true;
            }
            else
            {
                FixColumnOnCanMove = true;
                FixRowOnCanMove = false;
            }
        }

        /// <summary>
        /// Narrows the base area only when a main cell range frame and a "DataLink.Count" item
        /// frame inside the main range both exist; otherwise the base area is returned as is.
        /// </summary>
        public override Rectangle GetMoveableArea(IPane pane, bool isFollowMode, StringCollection frameIDs, int offsetRow, int offsetColumn)
        {
            Rectangle moveableArea = base.GetMoveableArea(pane, isFollowMode, frameIDs, offsetRow, offsetColumn);

            var cellRangeFrame = View.FrameList.GetCellRangeFrame("CellRange.Main");
            if (cellRangeFrame == null)
            {
                return moveableArea;
            }

            DataLinkAttrItemFrame frame;
            DataLinkAttrItemFrame frame2;
            if ((frame2 = View.FrameList.GetAttrItemFrame("DataLink.Count")) != null && frame2.InMainRange)
            {
                frame = frame2;
            }
            else
            {
                frame = null;
            }

            if (frame != null)
            {
                int appliedOffsetRow;
                // Offsets apply only when the count frame is among the frames being moved;
                // otherwise both are zeroed, including the offsetColumn argument.
                if (frameIDs != null && frameIDs.Contains(frame.ID))
                {
                    appliedOffsetRow = offsetRow;
                }
                else
                {
                    appliedOffsetRow = 0;
                    offsetColumn = 0;
                }

                // The area is pinned to the count frame's column (or row) plus the offset. For
                // example, column 3 with offset 2 gives X = 5. Follow mode turns it into a
                // one-cell strip at this block's row or column, spanning the main range.
                if (!View.IsDirLeftRight)
                {
                    moveableArea.X = frame.Column + offsetColumn;
                    if (isFollowMode)
                    {
                        moveableArea.Y = Row;
                        moveableArea.Width = cellRangeFrame.Width;
                        moveableArea.Height = 1;
                    }
                    else
                    {
                        moveableArea.Width = frame.Width;
                    }
                }
                else
                {
                    moveableArea.Y = frame.Row + appliedOffsetRow;
                    if (isFollowMode)
                    {
                        moveableArea.X = Column;
                        moveableArea.Width = 1;
                        moveableArea.Height = cellRangeFrame.Height;
                    }
                    else
                    {
                        moveableArea.Height = frame.Height;
                    }
                }
            }

            return moveableArea;
        }

        public override void Draw(Graphics graphics, RangeLocationFlags paneFlag)
        {
            // Nothing is drawn while a frame is being resized.
            if (View.Mode.Type == DataLinkSpreadsheetGearView.ModeType.ChangeFrameSize)
            {
                return;
            }

            // While a frame is being moved, drawing is skipped only if the moving frame's ID names
            // a cell range frame.
            if (View.Mode.Type == DataLinkSpreadsheetGearView.ModeType.FrameMove)
            {
                var frameMoveMode = (DataLinkSpreadsheetGearView.FrameMoveMode)View.Mode;
                string movingFrameID = frameMoveMode.MovingFrameID;
                if (View.FrameList.GetCellRangeFrame(movingFrameID) != null)
                {
                    return;
                }
            }

            base.Draw(graphics, paneFlag);
        }

        /// <summary>
        /// Snapshot of one cell's row, column and value as returned by GetCellInfo.
        /// </summary>
        public class CellInfo
        {
            public int Row;
            public int Column;
            public string Value;
        }
    }
}
