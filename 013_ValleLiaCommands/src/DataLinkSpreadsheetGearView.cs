/*
 * Extends the SpreadsheetGear workbook view with helpers that read and navigate the active
 * workbook. They list and select sheets, read cell values and test merged-cell shapes, and convert
 * a span counted in merged blocks to or from one counted in real cells. They also map mouse points
 * to panes and cells, and scroll a pane within limits. GetChartUsedRange sets the per-pane row and
 * column limits that ScrollVertical, ScrollHorizontal and GetRangeRectangle use.
 * GetCellRangeWithScroll chains GetPane, LocationToRange, the scroll methods and GetRangeRectangle
 * to pick a cell near a point, scrolling the pane when the point lies outside it. Most methods
 * take the workbook set lock and release it in a finally block, and several call one another while
 * it is held.
 */
using SpreadsheetGear;
using SpreadsheetGear.Controls;
using SpreadsheetGear.Windows.Forms;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using ValleLia.Entities.Drawing;

namespace ValleLia.Commands
{
    using Math = System.Math;

    /// <summary>
    /// シート描画クラスより
    /// コパしました。
    /// </summary>
    public partial class DataLinkSpreadsheetGearView : WorkbookView
    {
        #region シートと領域
        /// <summary>
        /// シート名の一覧を取得する。
        /// </summary>
        /// <param name="sheetsDic">シートインデックスとシート名の格納先</param>
        /// <param name="isFull">全シート取得するか否か</param>
        /// <returns>ブックまたはシートが取得できなければfalse</returns>
        public bool TryGetSheetNameList(Dictionary<int, string> sheetsDic, bool isFull )
        {
            // The workbook set lock is held across every workbook read and released in finally, so
            // it is freed on each return path and when an exception is thrown.
            IWorkbookSet set = this.ActiveWorkbookSet;
            bool result;
            set.GetLock();
            try
            {

                IWorkbook workbook = this.ActiveWorkbook;
                if (workbook == null)
                {
                    result = false;
                }
                else
                {
                    ISheets sheets = workbook.Sheets;
                    if (sheets == null)
                    {
                        result = false;
                    }
                    else
                    {
                        // The caller's dictionary is cleared only once sheets are available, so on
                        // a false return it keeps whatever it held before.
                        sheetsDic.Clear();
                        for (int i = 0; i < sheets.Count; ++i)
                        {
                            // With isFull every sheet is taken, hidden ones included; otherwise
                            // the position i is passed to IsVisibleSheet. Keys are the sheet's
                            // Index, so a repeated Index overwrites the earlier name.
                            if (isFull || this.IsVisibleSheet(i))
                            {
                                int index = sheets[i].Index;
                                sheetsDic[index] = sheets[i].Name;
                            }
                        }
                        result = true;
                    }
                }

            }
            finally
            {
                set.ReleaseLock();
            }
            return result;
        }

        /// <summary>
        /// 指定した名前のシートを選択する
        /// </summary>
        public bool SelectSheet(string sheetName)
        {
            int index = this.GetSheetIndex(sheetName);
            // A negative index from GetSheetIndex short-circuits to false without taking the lock
            // in this overload.
            return index >= 0 && this.SelectSheet(index);
        }

        /// <summary>
        /// 指定したインデックスの表示中のシートを選択する
        /// </summary>
        public bool SelectSheet(int index)
        {
            IWorkbookSet set = this.ActiveWorkbookSet;
            set.GetLock();
            try
            {
                IWorkbook workbook = this.ActiveWorkbook;
                if (workbook == null)
                {
                    return false;
                }
                else
                {
                    ISheets sheets = workbook.Sheets;
                    if (sheets == null)
                    {
                        return false;
                    }
                    else
                    {
                        // The match is on the sheet's Index, not its position, and only on sheets
                        // whose Visibility is Visible. An index that belongs to a hidden sheet
                        // returns false. Returning from inside the try still runs the finally
                        // block.
                        for (int i = 0; i < sheets.Count; ++i)
                        {
                            if (sheets[i].Visible == SheetVisibility.Visible && sheets[i].Index == index)
                            {
                                sheets[i].Select();
                                return true;
                            }
                        }

                    }

                }

            }
            finally
            {
                set.ReleaseLock();
            }
            return false;
        }

        /// <summary>
        /// 指定のセルを選択する
        /// </summary>
        /// <param name="range"></param>
        public bool SelectCell(SpreadsheetGear.IRange range)
        {
            // A null range returns false without locking. Any other range returns true once Select
            // has run. An exception from Select propagates after the lock is released.
            if (range == null)
            {
                return false;
            }
            IWorkbookSet set = this.ActiveWorkbookSet;
            bool result;
            set.GetLock();
            try
            {

                range.Select();
                result = true;
            }
            finally
            {
                set.ReleaseLock();
            }
            return result;
        }

        /// <summary>
        /// Returns the single area of the current selection, or null when the selection has several
        /// areas or its area is empty. The returned area can span more than one cell.
        /// </summary>
        public SpreadsheetGear.IRange GetSelectedCell()
        {
            SpreadsheetGear.IRange rangeSelection;
            IWorkbookSet set = this.ActiveWorkbookSet;
            set.GetLock();
            try
            {

                rangeSelection = this.RangeSelection;
                if (rangeSelection.AreaCount != 1)
                {
                    return null;
                }
                rangeSelection = rangeSelection.GetArea(0);
                if (rangeSelection.Count == 0)
                {
                    return null;
                }
            }
            finally
            {
                set.ReleaseLock();
            }
            return rangeSelection;
        }

        /// <summary>
        /// 指定したセル情報より「値」を取得する
        /// </summary>
        public string GetCellValue(SpreadsheetGear.IRange range)
        {
            if (range == null)
            {
                // A null range reads as an empty string rather than null.
                return "";
            }
            IWorkbookSet set = this.ActiveWorkbookSet;
            string result;
            set.GetLock();
            try
            {
                string text = "";
                // Values are joined row by row, left to right, with no separator, and cells whose
                // Value is null add nothing. For example, A1 holding "ab" and B1 holding 3 give
                // "ab3". Value is used rather than the displayed text, so number formats are not
                // applied.
                for (int i = 0; i < range.RowCount; i++)
                {
                    for (int j = 0; j < range.ColumnCount; j++)
                    {
                        object value = range[i, j].Value;
                        if (value != null)
                        {
                            text += value.ToString();
                        }
                    }
                }
                result = text;
            }
            finally
            {
                set.ReleaseLock();
            }
            return result;
        }

        /// <summary>
        /// 指定した範囲が単体セル範囲かどうかを返す。
        /// </summary>
        public bool IsSingleCell(SpreadsheetGear.IRange range)
        {
            IWorkbookSet set = this.ActiveWorkbookSet;
            bool result;
            set.GetLock();
            try
            {

                // 結合中の場合は結合されている単体セル範囲を返す。
                if (range.MergeCells)
                {
                    SpreadsheetGear.IRange mergeArea = range.MergeArea;
                    // A merged range counts as one cell only when it matches its merge area
                    // exactly and the merge state is defined for the whole range. For example, B2
                    // alone inside a merge of B2:C3 has a MergeArea RowCount of 2 against 1, so
                    // the result is false. The range B2:C3 itself gives true.
                    result = range.MergeCellsDefined && mergeArea.Row == range.Row && mergeArea.Column == range.Column && mergeArea.RowCount == range.RowCount && mergeArea.ColumnCount == range.ColumnCount;
                }
                else
                {
                    // An unmerged range is a single cell when it holds exactly one cell.
                    result = ((long)range.CellCount == 1L);
                }
            }
            finally
            {
                set.ReleaseLock();
            }
            return result;
        }

        /// <summary>
        /// Returns true when the range is tiled by blocks that all have the same shape as its first
        /// cell. The blocks are either all unmerged single cells or all merged areas of one size
        /// laid edge to edge. A range with no rows or columns returns false.
        /// </summary>
        public bool IsSameCells(SpreadsheetGear.IRange range)
        {
            IWorkbookSet set = this.ActiveWorkbookSet;
            bool result;
            set.GetLock();
            try
            {

                int columnCount = range.ColumnCount;
                int rowCount = range.RowCount;
                if (columnCount == 0 || rowCount == 0)
                {
                    result = false;
                }
                else
                {
                    SpreadsheetGear.IRange firstCell = range[0, 0];
                    int firstColumn;
                    int firstRow;
                    int columnStep;
                    int rowStep;
                    bool isMerged;
                    // The first cell fixes the shape every later block must have. For a merged
                    // first cell, the origin and step come from its merge area. For an unmerged
                    // one the step is 1 in each direction, so every cell is visited.
                    if (firstCell.MergeCells)
                    {
                        SpreadsheetGear.IRange mergeArea = firstCell.MergeArea;
                        firstColumn = mergeArea.Column;
                        firstRow = mergeArea.Row;
                        columnStep = mergeArea.ColumnCount;
                        rowStep = mergeArea.RowCount;
                        isMerged = true;
                    }
                    else
                    {
                        firstColumn = firstCell.Column;
                        firstRow = firstCell.Row;
                        columnStep = firstCell.ColumnCount;
                        rowStep = firstCell.RowCount;
                        isMerged = false;
                    }
                    for (int i = 0; i < columnCount; i++)
                    {
                        for (int j = 0; j < rowCount; j++)
                        {
                            // The indexer takes row then column, so j is the row offset and i is
                            // the column offset. A mix of merged and unmerged blocks ends the walk
                            // with false.
                            SpreadsheetGear.IRange cell = range[j, i];
                            if (cell.MergeCells)
                            {
                                if (!isMerged)
                                {
                                    result = false;
                                    return result;
                                }
                                SpreadsheetGear.IRange cellMergeArea = cell.MergeArea;
                                // Each merged block must start at the expected offset from the
                                // first merge origin and have the first block's size. For example,
                                // in A1:D2 merged as A1:B2 and C1:D2, the steps are 2 and 2. The
                                // cells visited are A1 and C1, whose merge areas start at columns
                                // 0 and 2 with size 2×2, so the result is true.
                                if (cellMergeArea.Row != j + firstRow || cellMergeArea.Column != i + firstColumn || cellMergeArea.ColumnCount != columnStep || cellMergeArea.RowCount != rowStep)
                                {
                                    result = false;
                                    return result;
                                }
                            }
                            else if (isMerged)
                            {
                                result = false;
                                return result;
                            }
                            // Adding step minus one here, plus the loop's own increment, moves the
                            // offset forward by one whole block. Cells inside a block are not
                            // visited again.
                            j += rowStep - 1;
                        }
                        i += columnStep - 1;
                    }
                    result = true;
                }
            }
            finally
            {
                set.ReleaseLock();
            }
            return result;
        }

        /// <summary>
        /// 指定のセルのサイズを取得する。
        /// </summary>
        /// <param name="sheetindex">シートインデックス</param>
        /// <param name="row">行番号</param>
        /// <param name="column">列番号</param>
        /// <returns>指定のセルのサイズ</returns>
        public Size GetCellSize(int sheetindex, int row, int column)
        {
            // Returns (columns, rows) of the merge area that holds the cell: 1×1 for an unmerged
            // cell, and the full merge size even when the cell is not its top-left. It returns 0×0
            // when the sheet cannot be found or the position falls outside the sheet's cell range.
            IWorkbookSet set = this.ActiveWorkbookSet;
            Size result;
            set.GetLock();
            try
            {
                SpreadsheetGear.IRange sheetCells = this.GetSheetCells(sheetindex);
                if (sheetCells == null)
                {
                    result = new Size(0, 0);
                }
                else if (!new Rectangle(sheetCells.Column, sheetCells.Row, sheetCells.ColumnCount, sheetCells.RowCount).Contains(new Point(column, row)))
                {
                    result = new Size(0, 0);
                }
                else
                {
                    SpreadsheetGear.IRange range = sheetCells[row, column];
                    if (range == null)
                    {
                        result = new Size(0, 0);
                    }
                    else
                    {
                        range = range.MergeArea;
                        result = new Size(range.ColumnCount, range.RowCount);
                    }
                }
            }
            finally
            {
                set.ReleaseLock();
            }
            return result;
        }

        /// <summary>
        /// セル範囲を新しく取得する(Sizeが二次View上の連結された分のサイズになるため)
        /// </summary> 
        public Size GetMultiCellSize(int sheetindex, SpreadsheetGear.IRange range)
        {
            // Counts the merged blocks along the range's top row for Width and along its left
            // column for Height. For example, A1:E1 merged as A1:B1, C1 and D1:E1 moves the column
            // offset 2, 3, 5, which gives Width 3 and Height 1. A null range gives Size.Empty. No
            // lock is taken here; each GetCellSize call takes its own.
            if (range == null)
            {
                return Size.Empty;
            }
            Size size = new Size(0, 0);
            int columnOffset = 0;
            while (columnOffset < range.ColumnCount)
            {
                int column = range.Column + columnOffset;
                Size cellSize = this.GetCellSize(sheetindex, range.Row, column);
                columnOffset += cellSize.Width;
                int width = size.Width + 1;
                size.Width = width;
            }
            int rowOffset = 0;
            while (rowOffset < range.RowCount)
            {
                int row = range.Row + rowOffset;
                Size cellSize = this.GetCellSize(sheetindex, row, range.Column);
                rowOffset += cellSize.Height;
                int height = size.Height + 1;
                size.Height = height;
            }
            return size;
        }

        /// <summary>
        /// 指定のセルを取得する。
        /// </summary>
        /// <param name="sheetindex">シートインデックス</param>
        /// <param name="row">行番号</param>
        /// <param name="column">列番号</param>
        /// <returns>指定のセル。セルがない場合はnull</returns>
        public SpreadsheetGear.IRange GetCell(int sheetindex, int row, int column, bool isMergeCell)
        {
            // With isMergeCell, the whole merge area containing the cell is returned. For an
            // unmerged cell that area is the cell itself. Returns null when the sheet or cell
            // cannot be obtained.
            IWorkbookSet set = this.ActiveWorkbookSet;
            SpreadsheetGear.IRange result;
            set.GetLock();
            try
            {

                SpreadsheetGear.IRange sheetCells = this.GetSheetCells(sheetindex);
                if (sheetCells == null)
                {
                    result = null;
                }
                else
                {
                    SpreadsheetGear.IRange range = sheetCells[row, column];
                    if (range == null)
                    {
                        result = null;
                    }
                    else
                    {
                        SpreadsheetGear.IRange cell;
                        if (isMergeCell)
                        {
                            cell = range.MergeArea;
                        }
                        else
                        {
                            cell = range;
                        }
                        result = cell;
                    }

                }
            }
            finally
            {
                set.ReleaseLock();
            }
            return result;
        }

        /// <summary>
        /// 指定の範囲からセルの連結状態を実状に戻す。
        /// </summary>
        /// <returns>実状のセル範囲が取得できたらtrue</returns>
        public bool TryChangeRealizeCellRange(int sheetindex, ref int row, ref int column, ref int width, ref int height)
        {
            IWorkbookSet set = this.ActiveWorkbookSet;
            bool result;
            set.GetLock();
            try
            {
                SpreadsheetGear.IRange sheetCells = this.GetSheetCells(sheetindex);
                if (sheetCells == null)
                {
                    result = false;
                }
                else
                {
                    SpreadsheetGear.IRange range = sheetCells[row, column];
                    if (range == null)
                    {
                        result = false;
                    }
                    else
                    {
                        // bottomRow is reset to mergedRow before the row walk, so when the start
                        // cell sits below the top of a merge the row walk is measured from the
                        // merge's top row.
                        int baseRow = row;
                        int topRow = baseRow;
                        int leftColumn = column;
                        int bottomRow = baseRow;
                        int rightColumn = leftColumn;
                        SpreadsheetGear.IRange columnCell = range;
                        // Each step jumps to the column just after the current block's merge area,
                        // along topRow. After width − 1 steps, rightColumn is the first column of
                        // the width-th block. A width of 1 or less leaves it at the start column.
                        for (int i = 0; i < width - 1; i++)
                        {
                            int columnCount = columnCell.MergeArea.ColumnCount;
                            rightColumn = columnCell.MergeArea.Column + columnCount;
                            columnCell = sheetCells[topRow, rightColumn];
                            if (columnCell == null)
                            {
                                result = false;
                                return result;
                            }
                        }

                        SpreadsheetGear.IRange rowCell = sheetCells[topRow, leftColumn, topRow, rightColumn];
                        if (rowCell == null)
                        {
                            result = false;
                            return result;
                        }
                        // Widening the top-row strip to its entire merge area finds the top-left
                        // of every merge it touches. The row walk then starts from that corner.
                        rowCell = rowCell.EntireMergeArea;
                        int mergedRow = rowCell.Row;
                        int mergedColumn = rowCell.Column;
                        rowCell = sheetCells[mergedRow, mergedColumn];
                        bottomRow = mergedRow;
                        // Each step moves down by the current block's row count along
                        // mergedColumn. After height − 1 steps, bottomRow is the top row of the
                        // height-th block.
                        for (int j = 0; j < height - 1; j++)
                        {
                            SpreadsheetGear.IRange mergeArea = rowCell.MergeArea;
                            bottomRow += mergeArea.RowCount;
                            rowCell = sheetCells[bottomRow, mergedColumn];
                            if (rowCell == null)
                            {
                                result = false;
                                return result;
                            }
                        }

                        SpreadsheetGear.IRange area = sheetCells[mergedRow, mergedColumn, bottomRow, rightColumn];
                        if (area == null)
                        {
                            result = false;
                            return result;
                        }
                        // Expanding to the entire merge area pulls in the rest of the last blocks.
                        // For example, starting at A1 with width 2 and height 1, where A1:B1 and
                        // C1:D1 are merged, rightColumn becomes 2. A1:C1 then expands to A1:D1, so
                        // the results are row 0, column 0, width 4, height 1.
                        area = area.EntireMergeArea;
                        row = area.Row;
                        column = area.Column;
                        width = area.ColumnCount;
                        height = area.RowCount;
                        result = true;
                    }

                }
            }
            finally
            {
                set.ReleaseLock();
            }
            return result;
        }

        /// <summary>
        /// Works in the reverse direction to TryChangeRealizeCellRange. Given width and height in
        /// real cells from (row, column), it replaces them with the number of merged blocks needed
        /// to cover that many cells along the top row and the left column. The values of row and
        /// column are not changed.
        /// </summary>
        public bool TryChangeCellRange(int sheetindex, int row, int column, ref int width, ref int height)
        {
            IWorkbookSet set = this.ActiveWorkbookSet;
            bool result;
            set.GetLock();
            try
            {
                SpreadsheetGear.IRange sheetCells = this.GetSheetCells(sheetindex);
                if (sheetCells == null)
                {
                    result = false;
                }
                else
                {
                    SpreadsheetGear.IRange range = sheetCells[row, column];
                    if (range == null)
                    {
                        result = false;
                    }
                    else
                    {
                        int columnCellCount = 0;
                        int columnOffset = 0;
                        SpreadsheetGear.IRange columnCell = range;
                        // A block that is only partly inside the span still counts. For example,
                        // width 3 over A1:B1 and C1:D1 gives offsets 2 then 4, so the count is 2.
                        // A width of 0 or less gives 0. The cell after the last block is read too,
                        // and a null there returns false.
                        while (columnOffset < width)
                        {
                            SpreadsheetGear.IRange mergeArea = columnCell.MergeArea;
                            columnOffset += mergeArea.ColumnCount;
                            columnCellCount++;
                            columnCell = sheetCells[row, columnOffset + column];
                            if (columnCell == null)
                            {
                                result = false;
                                return result;
                            }
                        }
                        int rowCellCount = 0;
                        int rowOffset = 0;
                        SpreadsheetGear.IRange rowCell = range;
                        while (rowOffset < height)
                        {
                            SpreadsheetGear.IRange mergeArea2 = rowCell.MergeArea;
                            rowOffset += mergeArea2.RowCount;
                            rowCellCount++;
                            rowCell = sheetCells[rowOffset + row, column];
                            if (rowCell == null)
                            {
                                result = false;
                                return result;
                            }
                        }

                        width = columnCellCount;
                        height = rowCellCount;
                        result = true;
                    }

                }
            }
            finally
            {
                set.ReleaseLock();
            }
            return result;
        }

        /// <summary>
        /// Returns the limits in row and column units that the pane may scroll and draw within. X
        /// and Y are the first column and row allowed, and Width and Height are upper limits
        /// compared against absolute positions, not counts from X and Y. With no pane, unfrozen
        /// panes without ignoreFreeze, or a pane count other than 2 or 4, the whole sheet up to
        /// MaxColumns − 1 and MaxRows − 1 is used.
        /// </summary>
        public Rectangle GetChartUsedRange(IPane pane, bool ignoreFreeze)
        {
            IWorkbookSet set = this.ActiveWorkbookSet;
            Rectangle result;
            set.GetLock();
            try
            {
                Rectangle rectangle = default(Rectangle);
                rectangle.X = 0;
                rectangle.Y = 0;
                rectangle.Width = set.MaxColumns - 1;
                rectangle.Height = set.MaxRows - 1;
                if (pane == null)
                {
                    result = rectangle;
                }
                else
                {
                    IWorksheetWindowInfo activeWorksheetWindowInfo = this.ActiveWorksheetWindowInfo;
                    if (activeWorksheetWindowInfo != null)
                    {
                        if (ignoreFreeze || activeWorksheetWindowInfo.FreezePanes)
                        {
                            int count = activeWorksheetWindowInfo.Panes.Count;
                            // With four panes, 0 and 2 form the left side and 1 and 3 the right
                            // side, while 0 and 1 form the top and 2 and 3 the bottom. For
                            // example, with SplitRows 3, SplitColumns 2 and pane 0 scrolled to (0,
                            // 0), the result is X 0, Y 0, Width 2, Height 3. Pane 3 gets X 2 and Y
                            // 3 and keeps the sheet limits.
                            if (count == 4)
                            {
                                if (pane.Index == 0 || pane.Index == 2)
                                {
                                    rectangle.Width = activeWorksheetWindowInfo.SplitColumns + pane.ScrollColumn;
                                }
                                if (pane.Index == 0 || pane.Index == 1)
                                {
                                    rectangle.Height = activeWorksheetWindowInfo.SplitRows + pane.ScrollRow;
                                }
                                if (pane.Index == 1 || pane.Index == 3)
                                {
                                    rectangle.X = activeWorksheetWindowInfo.SplitColumns;
                                }
                                if (pane.Index == 2 || pane.Index == 3)
                                {
                                    rectangle.Y = activeWorksheetWindowInfo.SplitRows;
                                }
                            }
                            else if (count == 2)
                            {
                                // With two panes, SplitColumns of 0 means the split is between
                                // rows, so only the row limits change. Otherwise pane 0 is the
                                // left pane and pane 1 the right pane.
                                if (activeWorksheetWindowInfo.SplitColumns == 0)
                                {
                                    if (pane.Index == 0)
                                    {
                                        rectangle.Height = activeWorksheetWindowInfo.SplitRows + pane.ScrollRow;
                                    }
                                    else
                                    {
                                        rectangle.Y = activeWorksheetWindowInfo.SplitRows;
                                    }
                                }
                                else if (pane.Index == 0)
                                {
                                    rectangle.Width = activeWorksheetWindowInfo.SplitColumns + pane.ScrollColumn;
                                }
                                else
                                {
                                    rectangle.X = activeWorksheetWindowInfo.SplitColumns;
                                }
                            }
                        }
                    }
                    result = rectangle;
                }
            }
            finally
            {
                set.ReleaseLock();
            }
            return result;
        }

        /// <summary>
        /// Excelの属性項目削除箇所のチェック処理(呼出し先フォームが既にnewされているとExcelの操作ができないアクセスエラーとなるので、ファクトリークラスで委任する)
        /// </summary>
        /// <param name="propertyIDList"></param>
        /// <param name="staticTextList"></param>
        /// <returns></returns>
        public bool RaiseBeforeAttrItemRemoving(string[] propertyIDList, string[] staticTextList)
        {
            // Forwards to raise_BeforeAttrItemRemoving and returns its result unchanged.
            return raise_BeforeAttrItemRemoving(propertyIDList, staticTextList);
        }

        /// <summary>
        /// Excelのグラフ枠を移動先のセルに合わせる
        /// </summary>
        public void RaiseOverlappedByTrackerEvent()
        {
            // Raises with this view as sender and a null event argument.
            raise_OverlappedByTracker(this, null);
        }

        /// <summary>
        /// Excelのグラフ枠をリサイズ後のセルに合わせる
        /// </summary>
        public void RaiseEndFrameResizeEvent()
        {
            // Raises with this view as sender and a null event argument.
            raise_EndFrameResize(this, null);
        }
        #endregion

        #region 処理イベント
        /// <summary>
        /// 指定のポイントからスクロール移動しない指定先の{行,列}のセル範囲を取得する
        /// </summary>
        /// <param name="point"></param>
        /// <param name="pane"></param>
        /// <param name="scrolled"></param>
        /// <returns></returns>
        public SpreadsheetGear.IRange GetCellRangeWithScroll(Point point, IPane pane, ref bool scrolled)
        {
            // Finds the cell to use for a point that may lie outside the given pane, scrolling the
            // pane toward it first. pane must not be null, because its Index is read. scrolled is
            // reset at the start and reports whether a scroll moved the pane.
            IWorkbookSet set = this.ActiveWorkbookSet;
            IRange result;
            set.GetLock();
            try
            {

                scrolled = false;
                IPane pointPane = this.GetPane(point);
                // When the point is inside this same pane and over a cell, that cell is returned
                // at once and no scrolling happens.
                if (pointPane != null && pointPane.Index == pane.Index)
                {
                    IRange range = this.LocationToRange(point);
                    if (range != null)
                    {
                        result = range;
                        return result;
                    }
                }
                IWorksheet activeWorksheet = this.ActiveWorksheet;
                if (activeWorksheet == null)
                {
                    result = null;
                    return result;
                }
                int index = activeWorksheet.Index;
                SpreadsheetGear.IRange baseRange = this.GetRange(point, index, pane);
                if (baseRange == null)
                {
                    result = null;
                    return result;
                }
                int rowDirection = 0;
                int columnDirection = 0;
                // GetRangeDirection fills in the row and column directions for baseRange. A zero
                // direction means no scroll on that axis.
                this.GetRangeDirection(baseRange, pane, ref rowDirection, ref columnDirection);
                if (rowDirection != 0)
                {
                    scrolled = this.ScrollVertical(rowDirection, pane);
                    if (!scrolled)
                    {
                        rowDirection = 0;
                    }
                }
                if (columnDirection != 0)
                {
                    // When both axes scroll, scrolled ends up holding the horizontal result. A
                    // direction whose scroll did not move the pane is reset to 0, so the target
                    // falls back to baseRange on that axis.
                    scrolled = this.ScrollHorizontal(columnDirection, pane);
                    if (!scrolled)
                    {
                        columnDirection = 0;
                    }
                }
                SpreadsheetGear.Controls.RangeLocationFlags paneRangeLocationFlags = this.PaneFlags[pane.Index];
                int targetRow;
                // Scrolling back (negative direction) targets the pane's new first row. Scrolling
                // forward searches rows from baseRange.Row up to the pane's first row. The first
                // row whose drawn cell rectangle passes ContainsPane for this pane is taken, and
                // ScrollRow is used when none passes.
                if (rowDirection < 0)
                {
                    targetRow = pane.ScrollRow;
                }
                else if (rowDirection > 0)
                {
                    targetRow = pane.ScrollRow;
                    for (int i = baseRange.Row; i >= pane.ScrollRow; i--)
                    {
                        double x;
                        double y;
                        // RangeToLocation with the pane's flags gives the point where that cell is
                        // drawn. LocationToRange maps that point back to the cell actually drawn
                        // there.
                        this.RangeToLocation((double)i, (double)baseRange.Column, out x, out y, paneRangeLocationFlags);
                        Point rowPoint = new Point((int)x, (int)y);
                        IRange rowCell = this.LocationToRange(rowPoint);
                        if (rowCell != null)
                        {
                            Rectangle rangeRectangle = this.GetRangeRectangle(rowCell, pane);
                            if (this.ContainsPane(pane.Index, rangeRectangle))
                            {
                                targetRow = i;
                                break;
                            }
                        }
                    }
                }
                else
                {
                    targetRow = baseRange.Row;
                }
                int targetColumn;
                // Columns follow the same three cases as rows: the first visible column, a search
                // from baseRange.Column down to ScrollColumn, or baseRange.Column unchanged.
                if (columnDirection < 0)
                {
                    targetColumn = pane.ScrollColumn;
                }
                else if (columnDirection > 0)
                {
                    targetColumn = pane.ScrollColumn;
                    for (int j = baseRange.Column; j >= pane.ScrollColumn; j--)
                    {
                        double x;
                        double y;
                        this.RangeToLocation((double)baseRange.Row, (double)j, out x, out y, paneRangeLocationFlags);
                        Point columnPoint = new Point((int)x, (int)y);
                        IRange columnCell = this.LocationToRange(columnPoint);
                        if (columnCell != null)
                        {
                            Rectangle rangeRectangle2 = this.GetRangeRectangle(columnCell, pane);
                            if (this.ContainsPane(pane.Index, rangeRectangle2))
                            {
                                targetColumn = j;
                                break;
                            }
                        }
                    }
                }
                else
                {
                    targetColumn = baseRange.Column;
                }
                SpreadsheetGear.IRange sheetCells = this.GetSheetCells(index);
                if (sheetCells == null)
                {
                    result = null;
                    return result;
                }
                result = sheetCells[targetRow, targetColumn];
            }
            finally
            {
                set.ReleaseLock();
            }
            return result;
        }

        /// <summary>
        /// スクロール移動しない指定の範囲にある連結中の範囲をそのまま取得する
        /// </summary>
        /// <param name="point"></param>
        /// <returns></returns>
        public SpreadsheetGear.IRange GetCellRange(Point point)
        {
            IWorkbookSet set = this.ActiveWorkbookSet;
            SpreadsheetGear.IRange result;
            set.GetLock();
            try
            {
                // The point is shifted by PaneToExcelScreen before hit-testing. A hit returns the
                // whole merged block containing the cell, and a miss returns null.
                Point screenPoint = this.PaneToExcelScreen(point);
                SpreadsheetGear.IRange range = this.LocationToRange(screenPoint);
                if (range != null)
                {
                    result = range.MergeArea;
                }
                else
                {
                    result = null;
                }
            }
            finally
            {
                set.ReleaseLock();
            }
            return result;
        }

        /// <summary>
        /// Scrolls the pane by a step that grows with the size of rowAmount, clamped to the limits
        /// from GetChartUsedRange. Returns true only when ScrollRow actually changed.
        /// </summary>
        public bool ScrollVertical(int rowAmount, IPane pane)
        {
            if (pane == null)
            {
                return false;
            }
            IWorkbookSet set = this.ActiveWorkbookSet;
            bool result;
            set.GetLock();
            try
            {
                int scrollRow = pane.ScrollRow;
                int frameHeight = 0;
                int amount = Math.Abs(rowAmount);
                // While a frame is being moved or resized, its MaxRect height keeps the frame's
                // rows inside the limit. In any other mode the frame height is 0.
                if (this.actionMode.Type == ModeType.FrameMove)
                {
                    frameHeight = ((DataLinkSpreadsheetGearView.FrameMoveMode)this.actionMode).MaxRect.Height;
                }
                else if (this.actionMode.Type == ModeType.ChangeFrameSize)
                {
                    frameHeight = ((DataLinkSpreadsheetGearView.ChangeFrameSizeMode)this.actionMode).MaxRect.Height;
                }
                // The step is 5 raised to |rowAmount| / 10, truncated. For example, 0 gives 1, 5
                // gives 2, 10 gives 5 and 20 gives 25. A rowAmount of 0 or more scrolls down, so 0
                // still moves one row.
                int step = (int)Math.Pow(5.0, (double)amount / 10.0);
                int direction = -1;
                if (rowAmount >= 0)
                {
                    direction = -direction;
                }
                int sign = direction;
                scrollRow += sign * step;
                // The limits are taken for the pane before ScrollRow is changed.
                Rectangle chartUsedRange = this.GetChartUsedRange(pane, false);
                if (scrollRow < chartUsedRange.Y)
                {
                    scrollRow = chartUsedRange.Y;
                }
                else if (frameHeight + scrollRow > chartUsedRange.Y + chartUsedRange.Height)
                {
                    int offset = chartUsedRange.Y - frameHeight;
                    scrollRow = chartUsedRange.Height + offset;
                }
                if (pane.ScrollRow == scrollRow)
                {
                    result = false;
                }
                else
                {
                    pane.ScrollRow = scrollRow;
                    result = true;
                }
            }
            finally
            {
                set.ReleaseLock();
            }
            return result;
        }

        /// <summary>
        /// Works the same way as ScrollVertical on columns: the step is 5 raised to |columnAmount|
        /// / 10, truncated, and the frame width is kept inside X plus Width.
        /// </summary>
        public bool ScrollHorizontal(int columnAmount, IPane pane)
        {
            if (pane == null)
            {
                return false;
            }
            IWorkbookSet set = this.ActiveWorkbookSet;
            bool result;
            set.GetLock();
            try
            {
                int scrollColumn = pane.ScrollColumn;
                int frameWidth = 0;
                int amount = Math.Abs(columnAmount);
                if (this.actionMode.Type == ModeType.FrameMove)
                {
                    frameWidth = ((DataLinkSpreadsheetGearView.FrameMoveMode)this.actionMode).MaxRect.Width;
                }
                else if (this.actionMode.Type == ModeType.ChangeFrameSize)
                {
                    frameWidth = ((DataLinkSpreadsheetGearView.ChangeFrameSizeMode)this.actionMode).MaxRect.Width;
                }
                int step = (int)Math.Pow(5.0, (double)amount / 10.0);
                int direction = -1;
                if (columnAmount >= 0)
                {
                    direction = -direction;
                }
                int sign = direction;
                scrollColumn += sign * step;
                Rectangle chartUsedRange = this.GetChartUsedRange(pane, false);
                if (scrollColumn < chartUsedRange.X)
                {
                    scrollColumn = chartUsedRange.X;
                }
                else if (frameWidth + scrollColumn > chartUsedRange.X + chartUsedRange.Width)
                {
                    int offset = chartUsedRange.X - frameWidth;
                    scrollColumn = chartUsedRange.Width + offset;
                }
                if (pane.ScrollColumn == scrollColumn)
                {
                    result = false;
                }
                else
                {
                    pane.ScrollColumn = scrollColumn;
                    result = true;
                }
            }
            finally
            {
                set.ReleaseLock();
            }
            return result;
        }

        #region ペインに関する処理
        /// <summary>
        /// シートのマウス位置のペインを取得する
        /// </summary>
        /// <param name="point"></param>
        /// <returns></returns>
        public IPane GetPane(Point point)
        {
            IWorkbookSet set = this.ActiveWorkbookSet;
            IPane result;
            set.GetLock();
            try
            {
                // Area i from GetPaneAreas is matched to Panes[i] of the active window, and the
                // first area containing the point wins. Returns null when no area contains it.
                Rectangle[] paneAreas = this.GetPaneAreas();
                int paneCount = paneAreas.Length;
                for (int i = 0; i < paneCount; i++)
                {
                    if (paneAreas[i].Contains(point))
                    {
                        IPane pane = this.ActiveWorksheetWindowInfo.Panes[i];
                        result = pane;
                        return result;
                    }
                }
                result = null;
            }
            finally
            {
                set.ReleaseLock();
            }
            return result;
        }

        /// <summary>
        /// 二次ViewのPointを一次ExcelのPointに変換する
        /// </summary>
        /// <param name="point"></param>
        /// <returns></returns>
        public Point PaneToExcelScreen(Point point)
        {
            // Returns the point unchanged when it is over no cell or over no pane. Otherwise the
            // point is moved by the difference between where the pane's top-left scroll cell is
            // drawn with and without the pane's location flags.
            IWorkbookSet set = this.ActiveWorkbookSet;
            Point result;
            set.GetLock();
            try
            {
                if (this.LocationToRange(point) == null)
                {
                    result = point;
                }
                else
                {
                    IPane pane = this.GetPane(point);
                    if (pane == null)
                    {
                        result = point;
                    }
                    else
                    {
                        SpreadsheetGear.Controls.RangeLocationFlags paneRangeLocationFlags = this.PaneFlags[pane.Index];
                        double paneY;
                        double paneX;
                        // RangeToLocation writes x before y, so paneX and paneY receive them in
                        // that order despite the declaration order.
                        this.RangeToLocation((double)pane.ScrollRow, (double)pane.ScrollColumn, out paneX, out paneY, paneRangeLocationFlags);
                        double screenX;
                        double screenY;
                        this.RangeToLocation((double)pane.ScrollRow, (double)pane.ScrollColumn, out screenX, out screenY);
                        // For example, if the scroll cell lies at x 200 with the pane flags and at
                        // x 50 without them, the point moves 150 to the left. Each offset is
                        // rounded to 0 digits before use.
                        int offsetY = (int)ValleLia.Math.Calc.Round(screenY - paneY, 0);
                        point.Offset((int)ValleLia.Math.Calc.Round(screenX - paneX, 0), offsetY);
                        result = point;
                    }
                }
            }
            finally
            {
                set.ReleaseLock();
            }
            return result;
        }

        /// <summary>
        /// Returns the pixel rectangle of a range drawn in the pane. It is empty when range or pane
        /// is null.
        /// </summary>
        public Rectangle GetRangeRectangle(SpreadsheetGear.IRange range, IPane pane)
        {
            IWorkbookSet set = this.ActiveWorkbookSet;
            Rectangle result;
            set.GetLock();
            try
            {
                Rectangle rectangle = new Rectangle(0, 0, 0, 0);
                if (range != null && pane != null)
                {
                    SpreadsheetGear.Controls.RangeLocationFlags paneRangeLocationFlags = this.PaneFlags[pane.Index];
                    Rectangle chartUsedRange = this.GetChartUsedRange(pane, false);
                    int bottomRow = range.Row + range.RowCount;
                    // A range whose end row reaches the pane's Height limit, or whose end column
                    // reaches its Width limit, also gives an empty rectangle. For example, with
                    // Height 3, a range at row 2 with one row ends at 3 and is rejected.
                    if (chartUsedRange.Height <= bottomRow)
                    {
                        result = rectangle;
                        return result;
                    }
                    int rightColumn = range.Column + range.ColumnCount;
                    if (chartUsedRange.Width <= rightColumn)
                    {
                        result = rectangle;
                        return result;
                    }
                    double left;
                    double top;
                    this.RangeToLocation((double)range.Row, (double)range.Column, out left, out top, paneRangeLocationFlags);
                    double right;
                    double bottom;
                    // The far corner is the location of the cell one past the range's bottom-right
                    // corner. FromLTRB therefore covers the whole range, with coordinates
                    // truncated to int.
                    this.RangeToLocation((double)(range.Row + range.RowCount), (double)(range.Column + range.ColumnCount), out right, out bottom, paneRangeLocationFlags);
                    rectangle = Rectangle.FromLTRB((int)left, (int)top, (int)right, (int)bottom);
                    result = rectangle;
                }
                else
                {
                    result = rectangle;
                }
            }
            finally
            {
                set.ReleaseLock();
            }
            return result;
        }
        #endregion

        #region 非表示セル有無確認
        /// <summary>
        /// 非表示の行または列があるかどうかを返す
        /// </summary>
        /// <returns></returns>
        public bool HaveHiddenCells()
        {
            // True when any list in either dictionary has an entry. This is tested only when both
            // dictionaries exist and both are non-empty. For example, one hidden row with an empty
            // column dictionary still returns false.
            if (this.hiddenRowLists != null && this.hiddenColLists != null)
            {
                if (this.hiddenRowLists.Count != 0 && this.hiddenColLists.Count != 0)
                {
                    foreach (List<int> hiddenRows in this.hiddenRowLists.Values)
                    {
                        if (hiddenRows.Count > 0)
                        {
                            return true;
                        }
                    }
                    foreach (List<int> hiddenCols in this.hiddenColLists.Values)
                    {
                        if (hiddenCols.Count > 0)
                        {
                            return true;
                        }
                    }
                    return false;
                }
                return false;
            }
            return false;
        }
        #endregion
        #endregion
    }
}
