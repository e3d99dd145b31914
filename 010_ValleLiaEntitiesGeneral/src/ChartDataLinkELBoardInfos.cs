/*
 * Records which block of rows within a numbered cell range belongs to a parent main line, and
 * offers a copy method and keyed read and write. Two plain holder classes for a cell range scope
 * and a single board row sit alongside it.
 */
using System;
using ValleLia.Math;
using ValleLia.Tools;
using SpreadsheetGear;

namespace ValleLia.Entities.General
{
    [Serializable]
    public class ChartDataLinkElBoardsInfo
    {
        public uint ParentMainLineID;
        public int CellRangeIndex;
        public int StartRow;
        public int Rows;
        public bool Continue;

        public bool InRange(int cellRangeIndex, int rowIndex)
        {
            if (CellRangeIndex != cellRangeIndex)
                return false;
            // The row span is half-open: StartRow 3 with Rows 2 covers rows 3 and 4, and row 5
            // returns false.
            return StartRow <= rowIndex && rowIndex < Rows + StartRow;
        }

        /// <summary>
        /// All five fields are value types, so the clone shares no state with this object.
        /// </summary>
        public ChartDataLinkElBoardsInfo Clone()
        {
            var result = new ChartDataLinkElBoardsInfo();
            result.ParentMainLineID = ParentMainLineID;
            result.CellRangeIndex = CellRangeIndex;
            result.StartRow = StartRow;
            result.Rows = Rows;
            result.Continue = Continue;
            return result;
        }

        /// <summary>
        /// key is put in front of each field name with no separator, so key "Info0." gives
        /// "Info0.StartRow". Each field is reset first, so if the reader leaves an argument
        /// untouched that field ends at 0 or false rather than keeping an earlier value.
        /// </summary>
        public void Read(string key, DictionaryReader reader)
        {
            {
                var withBlock = reader;
                ParentMainLineID = 0U;
                withBlock.ReadUInt32(key + nameof(ParentMainLineID), ref ParentMainLineID);
                CellRangeIndex = 0;
                withBlock.ReadInt32(key + nameof(CellRangeIndex), ref CellRangeIndex) ;
                StartRow = 0;               
                withBlock.ReadInt32(key + nameof(StartRow), ref StartRow);
                Rows = 0;
                withBlock.ReadInt32(key + nameof(Rows), ref Rows);
                Continue = false;
                withBlock.ReadBoolean(key + nameof(Continue), ref Continue);
            }
        }
        /// <summary>
        /// Uses the same key names as Read, so writing and then reading with the same key restores
        /// all five fields.
        /// </summary>
        public void Write(string key, DictionaryWriter writer)
        {
            {
                var withBlock = writer;
                uint tempV = ParentMainLineID;
                withBlock.WriteUInt32(key + nameof(ParentMainLineID), tempV);
                int tempV2 = CellRangeIndex;
                withBlock.WriteInt32(key + nameof(CellRangeIndex), tempV2);
                int tempV3 = StartRow;
                withBlock.WriteInt32(key + nameof(StartRow), tempV3);
                int tempV4 = Rows;
                withBlock.WriteInt32(key + nameof(Rows), tempV4);
                bool tempV5 = Continue;
                withBlock.WriteBoolean(key + nameof(Continue), tempV5);
            }
        }
    }
    public class ChartDataLinkCellRangeScope
    {
        public int StartIndex;
        public int Count;
    }

    public class ChartDataLinkBoardData
    {
        public int RowIndex;
        public int ParentMainLineID;
        public bool StartRow;
    }
}
