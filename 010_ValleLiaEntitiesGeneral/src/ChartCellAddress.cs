/*
 * Holds a chart cell's row and column index and saves or loads them in a keyed dictionary under
 * two keys built from a caller-supplied prefix. As a struct it is copied on assignment, so setting
 * RowIndex on a copy leaves the original unchanged.
 */
using System;
using ValleLia.Tools;

namespace ValleLia.Entities.General
{
    [Serializable()]
    public struct ChartCellAddress
    {
        private int rowIndex;
        private int columnIndex;

        public ChartCellAddress(int row, int col)
        {
            rowIndex = row;
            columnIndex = col;
        }

        public int RowIndex
        {
            get { return rowIndex; }
            set { rowIndex = value; }
        }

        public int ColumnIndex
        {
            get { return columnIndex; }
            set { columnIndex = value; }
        }

        /// <summary>
        /// Two addresses are equal when both indices match; == and != delegate here, so changing
        /// this rule changes both operators.
        /// </summary>
        public static bool Equals(ChartCellAddress obj1, ChartCellAddress obj2)
        {

            return obj1.rowIndex == obj2.rowIndex
                && obj1.columnIndex == obj2.columnIndex;
        }
        public static bool operator ==(ChartCellAddress obj1, ChartCellAddress obj2)
        {
            return Equals(obj1, obj2);
        }

        public static bool operator !=(ChartCellAddress obj1, ChartCellAddress obj2)
        {
            return !Equals(obj1, obj2);
        }

        /// <summary>
        /// Key names match Write: with key "Start", both use "StartRow" and "StartCol".
        /// </summary>
        public void Read(string key, DictionaryReader reader)
        {
            reader.ReadInt32(key + "Row", ref rowIndex);
            reader.ReadInt32(key + "Col", ref columnIndex);
        }

        public void Write(string key, DictionaryWriter writer)
        {
            int col = columnIndex;
            writer.WriteInt32(key + "Row", rowIndex);
            writer.WriteInt32(key + "Col", col);
        }
    }
}
