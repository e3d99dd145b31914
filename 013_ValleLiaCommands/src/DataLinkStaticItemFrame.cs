using System;
using System.Drawing;
using Color = System.Drawing.Color;

namespace ValleLia.Commands
{
    /// <summary>
    /// A frame over a cell that holds fixed text put out with each entity: the index of the text,
    /// the text the cell held and the text as edited.
    /// </summary>
    public class DataLinkStaticItemFrame : DataLinkFrameData
    {
        public int TextIndex;
        public string BackupText;
        public string ModifiedValue;
        /// <summary>Whether the item lies in the main cell range.</summary>
        public bool InMainRange;

        public DataLinkStaticItemFrame()
        {
        }

        public DataLinkStaticItemFrame(DataLinkSpreadsheetGearView view, string id, int sheetIndex, int row, int column, int width, int height, Color color)
            : base(view, id, sheetIndex, row, column, width, height, color)
        {
        }
    }

    /// <summary>
    /// The frame of the floor names that group the rooms of the area range: each room cell takes
    /// the floor from the cell of this frame beside it.
    /// </summary>
    public class DataLinkGroupForAreaRangeFrame : DataLinkAreaRangeFrame
    {
        /// <summary>
        /// The cell of this frame that the room cell projects onto: the same row when the entities
        /// run top to bottom, the same column when they run left to right; null if it falls outside.
        /// </summary>
        public CellInfo GetProjectFloorCell(int row, int column)
        {
            int count = this.Count;
            for (int index = 0; index < count; index++)
            {
                CellInfo cell = GetCellInfo(index);
                if (cell == null)
                    continue;
                if (!View.IsDirLeftRight ? cell.Row == row : cell.Column == column)
                    return cell;
            }
            return null;
        }
    }
}
