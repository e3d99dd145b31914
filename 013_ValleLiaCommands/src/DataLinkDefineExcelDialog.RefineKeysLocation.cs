namespace ValleLia.Commands
{
    public partial class DataLinkDefineExcelDialog
    {
        /// <summary>
        /// Where the refine keys of one count cell stand on a sheet: the cell, and the row (or
        /// column, left to right) of its room name and, when valid, of its floor name.
        /// </summary>
        private class RefineKeysLocation
        {
            public int SheetIndex;
            public int Row;
            public int Column;
            public int RoomPos;
            public int FloorPos;
            public bool ValidFloorPos;
        }
    }
}
