using ValleLia.Tools;

namespace ValleLia.Commands
{
    public partial class DataLinkDefineExcelDialog
    {
        /// <summary>
        /// A block of sub ranges that lie end to end along the fill direction, shown as one sub
        /// range frame: left to right, ranges on the same rows that touch at a column edge;
        /// top to bottom, ranges on the same columns that touch at a row edge.
        /// </summary>
        private class SubCellRanges
        {
            public int Row;
            public int Column;
            public int RowCount;
            public int ColCount;
            private bool empty = true;

            /// <summary>
            /// Takes the range into the block when it continues it (an empty block takes any
            /// range); returns whether it was taken.
            /// </summary>
            public bool TryUnionSubCellRange(DataLinkCellRange range, bool isDirLeftRight)
            {
                if (this.empty)
                {
                    this.Row = range.Row;
                    this.Column = range.Column;
                    this.RowCount = range.RowCount;
                    this.ColCount = range.ColumnCount;
                    this.empty = false;
                    return true;
                }
                if (isDirLeftRight)
                {
                    if (range.Row != this.Row || range.RowCount != this.RowCount)
                        return false;
                    if (range.Column == this.Column + this.ColCount)
                    {
                        this.ColCount += range.ColumnCount;
                        return true;
                    }
                    if (range.Column + range.ColumnCount == this.Column)
                    {
                        this.Column = range.Column;
                        this.ColCount += range.ColumnCount;
                        return true;
                    }
                    return false;
                }
                if (range.Column != this.Column || range.ColumnCount != this.ColCount)
                    return false;
                if (range.Row == this.Row + this.RowCount)
                {
                    this.RowCount += range.RowCount;
                    return true;
                }
                if (range.Row + range.RowCount == this.Row)
                {
                    this.Row = range.Row;
                    this.RowCount += range.RowCount;
                    return true;
                }
                return false;
            }
        }
    }
}
