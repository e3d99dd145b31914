/*
 * Describes a merged block of chart cells anchored at its top-left address and spanning rowCount
 * rows and columnCount columns. It decides which edges of that block a given cell should draw, and
 * saves or loads the block either as three prefixed keyed entries (Read/Write) or as one CSV
 * string (ReadCSV/WriteCSV). Each reader must be paired with its own writer, since the two forms
 * use different key layouts.
 */
using System;
using System.Collections.Generic;

using ValleLia.Tools;
using ValleLia.Math;

namespace ValleLia.Entities.General
{
    [Serializable]
    public class ChartCellJoint
    {
        #region Contructor
        
        public ChartCellJoint(ChartCellAddress address, int rowCount, int columnCount)
        {
            this.address = address;
            this.rowCount = rowCount;
            this.columnCount = columnCount;
        }

        #endregion

        #region Properties

        public ChartCellAddress Address
        {
            get
            {
                return address;
            }
            set
            {
                address = value;
            }
        }

        public int RowCount
        {
            get
            {
                return rowCount;
            }
            set
            {
                rowCount = value;
            }
        }

        public int ColumnCount
        {
            get
            {
                return columnCount;
            }
            set
            {
                columnCount = value;
            }
        }

        #endregion

        /// <summary>
        /// Returns true when checkAdderss lies on the requested outer edge of the joint. Only the
        /// matching row or column index is compared, so a cell outside the block that shares that
        /// row or column also passes.
        /// </summary>
        public bool IsDisplayBorder(ChartBorderType btype,ChartCellAddress checkAdderss)
        {
            switch (btype)
            {
                case ChartBorderType.Top:
                    return (checkAdderss.RowIndex == this.address.RowIndex);
                case ChartBorderType.Bottom:
                    // Last row covered by the joint; e.g. anchor row 3 with rowCount 2 gives
                    // bottom row 4.
                    int bottom = this.address.RowIndex - 1 + this.rowCount;
                    return (checkAdderss.RowIndex == bottom);
                case ChartBorderType.Left:
                    return (checkAdderss.ColumnIndex == this.address.ColumnIndex);
                case ChartBorderType.Right:
                    // Last column covered, computed the same way; e.g. anchor column 5 with
                    // columnCount 3 gives right column 7.
                    int right = this.address.ColumnIndex - 1 + this.columnCount;
                    return (checkAdderss.ColumnIndex == right);
                case ChartBorderType.Slash:
                // Diagonals report true only for the anchor cell itself, compared with Equals.
                case ChartBorderType.BackSlash:
                    return (checkAdderss.Equals(this.address));
            }

            // Any other border type is treated as always displayed.
            return true;
        }

        public ChartCellJoint Clone()
        {
            return new ChartCellJoint(this.address, this.rowCount, this.columnCount);
        }

        #region Save/Load

        public void Read(string key, DictionaryReader reader)
        {
            // The address reads its values under key plus "Addr.", so these key names must match
            // the ones Write produces.
            address.Read(key + "Addr.", reader);
            reader.ReadInt32(key + "RowCount", ref this.rowCount);
            reader.ReadInt32(key + "ColumnCount", ref this.columnCount);
        }

        public void Write(string key, DictionaryWriter writer)
        {
            address.Write(key + "Addr.", writer);
            writer.WriteInt32(key + "RowCount", rowCount);
            writer.WriteInt32(key + "ColumnCount", columnCount);
        }

        public void ReadCSV(string key, DictionaryReader reader)
        {
            string strCSV = null;
            reader.ReadString(key, ref strCSV);
            List<string> strlist = StringConvert.SplitCsvString(strCSV);
            // Fields are taken in the order row, column, rowCount, columnCount, as WriteCSV emits
            // them. A null list or one with fewer than four entries leaves every field at its
            // current value.
            if (strlist != null && strlist.Count >= 4)
            {
                address.RowIndex = StringConvert.ToInt32(strlist[0]);
                address.ColumnIndex = StringConvert.ToInt32(strlist[1]);
                rowCount = StringConvert.ToInt32(strlist[2]);
                columnCount = StringConvert.ToInt32( strlist[3] );
            }
        }

        public void WriteCSV(string key, DictionaryWriter writer)
        {
            List<string> strlist = new List<string>();
            strlist.Add(address.RowIndex.ToString());
            strlist.Add(address.ColumnIndex.ToString());
            strlist.Add(rowCount.ToString());
            strlist.Add(columnCount.ToString());

            writer.WriteString(key, StringConvert.GetCsvString( strlist.ToArray() ) );
        }

        #endregion
        

        #region Private Member

        /// <summary>
        /// Top-left cell of the joint; Top and Left edges are measured from it.
        /// </summary>
        private ChartCellAddress address;
        private int rowCount;
        private int columnCount;

        #endregion
    }
}
