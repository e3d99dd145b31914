/*
 * Keeps the ordered list of a chart form's rows and, when the form has a workbook, mirrors height
 * changes onto the matching worksheet row. set_Height converts a display height with the form's Y
 * scale and, if the sheet rejects it, stores the height the sheet actually holds. UpdateRowHight
 * grows or fits a row to the tallest cell minimum the form reports, and it skips fixed rows or a
 * form whose row heights are fixed. Insert copies a neighbour's settings, and Read and Write use
 * each row's list position as its key number.
 */
using System;
using System.Collections.Generic;
using ValleLia.Math;
using ValleLia.Tools;
using SpreadsheetGear;

namespace ValleLia.Entities.General
{
    [Serializable]
    public class ChartRows
    {

        private ChartForm parent;
        private List<ChartRow> rows;
        public ChartRows(ChartForm parent)
        {
            this.parent = parent;
            rows = new List<ChartRow>();
        }
        public int Count
        {
            get
            {
                int ret = rows.Count;
                GC.KeepAlive(this);
                return ret;
            }
        }

        public double get_Height(int index)
        {
            double ret = rows[index].Height;
            GC.KeepAlive(this);
            return ret;
        }
        /// <summary>
        /// value is in display units, and dividing by the Y scale gives workbook units, so scale 2
        /// turns 10 into 5; a near-zero scale passes the value unchanged.
        /// </summary>
        public void set_Height(int index, double value)
        {
            if (parent != null && parent.WorkBook != null)
            {
                double scaleY = parent.GetDisplayScaleY();
                double heightWB;
                if (!Calc.IsNearZero(scaleY))
                {
                    heightWB = value / scaleY;
                }
                else
                {
                    heightWB = value;
                }
                var r = SetWorksheetEntireRowHeight(parent.WorkBookRange[index, 0], heightWB);
                if (r != null)
                {
                    // On rejection the row's current RowHeight is read back, multiplied by 0.35
                    // and by the scale, and stored instead, so the list matches the sheet.
                    if (!(bool)r)
                    {
                        double hWB = parent.WorkBookRange[index, 0].EntireRow.RowHeight * 0.35;
                        value = parent.GetDisplayScaleY() * hWB;
                    }
                }
                else
                {
                    GC.KeepAlive(this);
                    return;
                }
            }
            // Without a parent or workbook only the in-memory height changes, and the row's setter
            // raises it to at least 1.
            rows[index].Height = value;
            GC.KeepAlive(this);
        }


        public bool get_Fixed(int index)
        {
            bool ret = rows[index].Fixed;
            GC.KeepAlive(this);
            return ret;
        }
        public void set_Fixed(int index, bool value)
        {
            rows[index].Fixed = value;
            GC.KeepAlive(this);
        }

        [System.Runtime.CompilerServices.IndexerName("Hidden")]
        public bool this[int index]
        {
            get
            {
                bool ret = rows[index].Hidden;
                GC.KeepAlive(this);
                return ret;
            }
            set
            {
                rows[index].Hidden = value;
                GC.KeepAlive(this);
            }
        }

        public void Clear()
        {
            rows.Clear();
            GC.KeepAlive(this);
        }
        public int Add()
        {
            rows.Add(new ChartRow(parent));
            int ret = rows.Count - 1;
            GC.KeepAlive(this);
            return ret;
        }
        public int Insert(int rowIndex)
        {
            // Clamps the index to 0..Count. The new row then copies its left neighbour, or its
            // right one at index 0, including the Fixed and Hidden flags.
            if (rowIndex < 0)
            {
                rowIndex = 0;
            } 
            if (rowIndex >= rows.Count)
            {
                rowIndex = rows.Count;
            }
            if (rowIndex >= rows.Count)
            {
                rows.Add(new ChartRow(parent));
            } 
            else
            {
                rows.Insert(rowIndex, new ChartRow(parent));
            }
            if (rowIndex > 0)
            {
                var r = rows;
                rows[rowIndex].Copy(r[rowIndex - 1]);
            } 
            else if (rows.Count > 1)
            {
                var r = rows;
                rows[rowIndex].Copy(r[rowIndex + 1]);
            }
            GC.KeepAlive(this);
            return rowIndex;
        }
        public bool RemoveAt(int rowIndex)
        {
            if (rowIndex < 0)
            {
                return false;
            } 
            if (rowIndex >= rows.Count)
            {
                GC.KeepAlive(this);
                return false;
            }
            rows.RemoveAt(rowIndex);
            GC.KeepAlive(this);
            return true;
        }
        /// <summary>
        /// Rebuilds the list from the source; the new rows belong to this collection's parent.
        /// </summary>
        public void Copy(ChartRows source)
        {
            rows.Clear();
            for (int i = 0, loopTo = source.rows.Count - 1; i <= loopTo; i++)
            {
                Add();
                var r = source.rows;
                rows[i].Copy(r[i]);
            }
            GC.KeepAlive(this);
        }


        /// <summary>
        /// Appends the stored rows to the current ones without clearing first.
        /// </summary>
        public void Read(DictionaryReader reader)
        {
            {
                var withBlock = reader;
                int n = 0;
                withBlock.ReadInt32("RowsCount", ref n);
                for (int i = 0, loopTo = n - 1; i <= loopTo; i++)
                {
                    int k = Add();
                    rows[k].Read(i, reader);
                }
            }
            GC.KeepAlive(this);
        }
        public void Write(DictionaryWriter writer)
        {
            {
                var withBlock = writer;
                withBlock.WriteInt32("RowsCount", rows.Count);
                int n = rows.Count;
                for (int i = 0, loopTo = n - 1; i <= loopTo; i++)
                    rows[i].Write(i, writer);
            }
            GC.KeepAlive(this);
        }
        /// <summary>
        /// Sets each row directly, so unlike set_Height it does not touch the worksheet.
        /// </summary>
        public void SetHeightAll(double height)
        {
            for (int i = 0, loopTo = rows.Count - 1; i <= loopTo; i++)
                rows[i].Height = height;
            GC.KeepAlive(this);
        }
        public void UpdateRowHight(int rowIndex, bool fit)
        {
            // Works only when the row index exists in parent.Rows, that row is not fixed and
            // parent.RowHeightFixed is false; otherwise nothing changes.
            if (parent != null && (rowIndex < parent.Rows.Count) && !parent.Rows.get_Fixed(rowIndex) && !parent.RowHeightFixed)
            {
                {
                    bool allEmpty = true;
                    double mh, maxMH = 0.0;
                    for (int i = 0, loopTo = parent.Columns.Count - 1; i <= loopTo; i++)
                    {
                        {
                            var withBlock = parent[rowIndex, i];
                            // A cell is looked at further only when its minimum height beats the
                            // tallest one found so far.
                            mh = withBlock.GetMinimumHeight();
                            if (maxMH < mh)
                            {
                                if (parent[rowIndex, i].IsJointMainCell())
                                {
                                    // A joint main cell's minimum covers the whole jointed span,
                                    // so only the shortfall is added to this row: JointedHeight
                                    // 12, minimum 15 and row height 5 give 5 + 3 = 8. If the span
                                    // is already tall enough, the current row height is used.
                                    if (parent[rowIndex, i].JointedHeight < mh)
                                    {
                                        double plusH = mh - parent[rowIndex, i].JointedHeight;
                                        mh = parent.Rows.get_Height(rowIndex) + plusH;
                                    }
                                    else
                                    {
                                        mh = parent.Rows.get_Height(rowIndex);
                                    }
                                }
                                if (maxMH < mh)
                                    maxMH = mh;
                            }
                            if (!string.IsNullOrEmpty(withBlock.Text))
                                allEmpty = false;
                        }
                    }

                    // A row whose cells all have empty text keeps its height. With fit set, the
                    // row is set to the tallest minimum even if that shrinks it; otherwise the row
                    // only grows.
                    if (!allEmpty)
                    {
                        if (fit)
                        {
                            parent.Rows.set_Height(rowIndex, maxMH);
                        }
                        else if (maxMH > parent.Rows.get_Height(rowIndex))
                        {
                            parent.Rows.set_Height(rowIndex, maxMH);
                        }
                    }
                }
                GC.KeepAlive(this);
            }
            else
            {
                GC.KeepAlive(this);
            }
        }
        /// <summary>
        /// A hidden row reads as 0, so the product is raised to 1 and that becomes its stored
        /// height; no worksheet change is made.
        /// </summary>
        public void Scale(double scale)
        {
            for (int i = 0, loopTo = rows.Count - 1; i <= loopTo; i++)
            {
                {
                    var withBlock = rows[i];
                    withBlock.Height = withBlock.Height * scale;
                }
            }
            GC.KeepAlive(this);
        }

        /// <summary>
        /// newOrder[i] names the old index of the row placed at i, so [2, 0] gives two rows, old
        /// row 2 and then old row 0. The list is rebuilt from copies and its length becomes
        /// newOrder.Count. A repeated index duplicates that row, and an index outside the old list
        /// throws.
        /// </summary>
        public void SetRowNewOrder(List<int> newOrder)
        {
            var chRow = new List<ChartRow>();
            ChartRow chr;
            for (int i = 0, loopTo = newOrder.Count - 1; i <= loopTo; i++)
            {
                chr = new ChartRow(parent);
                var r = rows;
                chr.Copy(r[newOrder[i]]);
                chRow.Add(chr);
            }
            rows = chRow;
        }
        public static bool? SetWorksheetEntireRowHeight(IRange cell, double value)
        {
            try
            {
                // Dividing by 0.35 converts to worksheet row height, the inverse of the 0.35
                // factor set_Height uses on read-back, so 7 becomes 20.
                cell.EntireRow.RowHeight = value / 0.35;
                return true;
            }
            catch (ArgumentOutOfRangeException)
            {
                // An out-of-range height is replaced by 409 for a positive value or by 0
                // otherwise, and false tells the caller to read back the sheet's height; any other
                // failure returns false with no further change.
                if (value > 0.0)
                {
                    cell.EntireRow.RowHeight = 409.0;
                }
                else
                {
                    cell.EntireRow.RowHeight = 0.0;
                }
                return false;
            }
            catch
            {
                return false;
            }

        }

    }
}
