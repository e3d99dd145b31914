/*
 * Keeps the ordered list of a chart form's columns and, when the form has a workbook, mirrors
 * width changes onto the matching worksheet column. set_Width converts a display width with the
 * form's X scale and hands it to SetWorksheetEntireColumnWidth; if the sheet refuses the value,
 * set_Width stores the width the sheet ended up with instead. Read and Write use each column's
 * list position as its key number.
 */
using System;
using System.Collections.Generic;
using ValleLia.Math;
using ValleLia.Tools;
using SpreadsheetGear;

namespace ValleLia.Entities.General
{
    [Serializable]
    public class ChartColumns
    {

        private ChartForm parent;
        private List<ChartColumn> columns;
        public ChartColumns(ChartForm parent)
        {
            this.parent = parent;
            columns = new List<ChartColumn>();
        }
        public int Count
        {
            get
            {
                int ret = columns.Count;
                GC.KeepAlive(this);
                return ret;
            }
        }

        public double get_Width(int index)
        {
            double ret = columns[index].Width;
            GC.KeepAlive(this);
            return ret;
        }
        /// <summary>
        /// value is in display units, and dividing by the X scale gives workbook units, so with
        /// scale 2 a width of 30 is sent as 15. A near-zero scale sends the value unchanged.
        /// </summary>
        public void set_Width(int index, double value)
        {
            if (parent != null && parent.WorkBook != null)
            {
                double scaleX = parent.GetDisplayScaleX();
                double widthWB;
                if (!Calc.IsNearZero(scaleX))
                {
                    widthWB = value / scaleX;
                }               
                else
                {
                    widthWB = value;
                }
                var r = SetWorksheetEntireColumnWidth(parent.WorkBookRange[0, index], widthWB);
                if (r != null)
                {
                    // The sheet rejected the width, so the width it now holds is read back,
                    // multiplied by 0.35 and by the scale, and stored instead, which keeps the
                    // list and the sheet in step.
                    if (!(bool)r)
                    {
                        double wWB = parent.WorkBookRange[0, index].EntireColumn.Width * 0.35;
                        value = parent.GetDisplayScaleX() * wWB;
                    }
                } 
                else
                {
                    GC.KeepAlive(this);
                    return;
                }
            }
            // Without a parent or workbook only the in-memory width changes, and the Width setter
            // still raises it to at least 1.
            columns[index].Width = value;
            GC.KeepAlive(this);
        }
        
        /// <summary>
        /// IndexerName gives this indexer the metadata name Hidden; it reads and sets a column's
        /// hidden flag.
        /// </summary>
        [System.Runtime.CompilerServices.IndexerName("Hidden")]
        public bool this[int index]
        {
              get
            {
                bool ret = columns[index].Hidden;
                GC.KeepAlive(this);
                return ret;
            }
            set
            {
                columns[index].Hidden = value;
                GC.KeepAlive(this);
            }
        }

        public void Clear()
        {
            columns.Clear();
            GC.KeepAlive(this);
        }
        public int Add()
        {
            columns.Add(new ChartColumn(parent));
            int ret = columns.Count - 1;
            GC.KeepAlive(this);
            return ret;
        }
        public int Insert(int colIndex)
        {
            // Clamps the index to 0..Count, so Insert(7) on three columns appends at 3 and returns
            // 3.
            if (colIndex < 0)
            {
                colIndex = 0;
            }
            if (colIndex >= columns.Count)
            {
                colIndex = columns.Count;
            }
            if (colIndex >= columns.Count)
            {
                columns.Add(new ChartColumn(parent));
            }
            else
            {
                columns.Insert(colIndex, new ChartColumn(parent));
            }
            // The new column copies its left neighbour, or its right one when inserted at 0, so it
            // keeps the default width only when the list was empty.
            if (colIndex > 0)
            {
                var r = columns;
                columns[colIndex].Copy(r[colIndex - 1]);
            }
            else if (columns.Count > 1)
            {
                var r = columns;
                columns[colIndex].Copy(r[colIndex + 1]);
            }
            GC.KeepAlive(this);
            return colIndex;
        }
        public bool RemoveAt(int colIndex)
        {
            if (colIndex < 0)
            {
                return false;
            }
            if (colIndex >= columns.Count)
            {
                GC.KeepAlive(this);
                return false;
            }
            columns.RemoveAt(colIndex);
            GC.KeepAlive(this);
            return true;
        }
        /// <summary>
        /// Rebuilds the list from the source; the new columns belong to this collection's parent,
        /// not the source's.
        /// </summary>
        public void Copy(ChartColumns source)
        {
            columns.Clear();
            for (int i = 0, loopTo = source.columns.Count - 1; i <= loopTo; i++)
            {
                Add();
                var r = source.columns;
                columns[i].Copy(r[i]);
            }
            GC.KeepAlive(this);
        }

        /// <summary>
        /// Appends ColumnsCount columns without clearing first, and each column reads the keys for
        /// its position in the stored data.
        /// </summary>
        public void Read(DictionaryReader reader)
        {
            {
                var withBlock = reader;
                int n = 0;
                withBlock.ReadInt32("ColumnsCount", ref n);
                for (int i = 0, loopTo = n - 1; i <= loopTo; i++)
                {
                    int k = Add();
                    columns[k].Read(i, reader);
                }
            }
            GC.KeepAlive(this);
        }
        public void Write(DictionaryWriter writer)
        {
            {
                var withBlock = writer;
                withBlock.WriteInt32("ColumnsCount", columns.Count);
                int n = columns.Count;
                for (int i = 0, loopTo = n - 1; i <= loopTo; i++)
                    columns[i].Write(i, writer);
            }
            GC.KeepAlive(this);
        }
        /// <summary>
        /// Goes through set_Width, so each column is also pushed to the worksheet when there is
        /// one.
        /// </summary>
        public void SetWidthAll(double width)
        {
            for (int i = 0, loopTo = columns.Count - 1; i <= loopTo; i++)
              set_Width(i, width);
        }
        /// <summary>
        /// Changes only the in-memory widths. A hidden column reads as 0, so the setter raises the
        /// product to 1 and that becomes its stored width.
        /// </summary>
        public void Scale(double scale)
        {
            for (int i = 0, loopTo = columns.Count - 1; i <= loopTo; i++)
            {
                {
                    var withBlock = columns[i];
                    withBlock.Width = withBlock.Width * scale;
                }
            }
            GC.KeepAlive(this);
        }

        public static bool? SetWorksheetEntireColumnWidth(IRange cell, double value)
        {
            var entireCol = cell.EntireColumn;
            try
            {
                // Measures the column at column widths 1 and 2 to fit a straight line, then solves
                // that line for the target. With widths 10 and 15, deltaWidth is 5 and rest is 5;
                // a value of 7 becomes 7 / 0.35 = 20, and (20 - 5) / 5 gives a column width of 3,
                // while results below 0.001 become 0.
                entireCol.ColumnWidth = 1d;
                double width1 = entireCol.Width;
                entireCol.ColumnWidth = 2d;
                double width2 = entireCol.Width;
                double deltaWidth = width2 - width1;
                double rest = width1 - deltaWidth;

                double newCW = ((value / 0.35) - rest) / deltaWidth;
                if (newCW < 0.001)
                {
                    newCW = 0.0;
                }

                entireCol.ColumnWidth = newCW;
                return true;
            }
            catch (ArgumentOutOfRangeException)
            {
                // An out-of-range width is replaced by 255 for a positive value or by 0 otherwise,
                // and false tells the caller to read back what the sheet holds.
                if (value > 0.0)
                {
                    entireCol.ColumnWidth = 255.0;
                }
                else
                {
                    entireCol.ColumnWidth = 0.0;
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
