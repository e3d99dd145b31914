/*
 * Holds a table cell that points to a board by ID, alongside the board-type item ID kept by the
 * base cell. Read and Write add a "BoardID" entry after the base entries under the same key
 * prefix. Copy and Clone carry both IDs over, Equals compares both, and ToString turns the board
 * ID into the board's name through the attached management info.
 */
namespace ValleLia.Tools
{
    using System;

    [Serializable]
    public class ElectricBoardManagementTableBoardItemCell : ElectricBoardManagementTableCell
    {
        /// <summary>
        /// ID that ToString looks up with TryGetBoardItem; 0 on a new cell.
        /// </summary>
        public uint BoardID;

        public override ElectricBoardManagementTableCellType CellType => ElectricBoardManagementTableCellType.BoardItem;

        public ElectricBoardManagementTableBoardItemCell(ElectricBoardManagementInfo boardManagementInfo)
            : base(boardManagementInfo)
        {
        }

        public override void Read(DictionaryReader reader, string key)
        {
            base.Read(reader, key);
            // base.Read runs first, so with key "R1C2" the entries read are "R1C2BoardTypeItemID"
            // and then "R1C2BoardID".
            string key2 = key + "BoardID";
            reader.ReadUInt32(key2, ref this.BoardID);
        }

        public override void Write(DictionaryWriter writer, string key)
        {
            base.Write(writer, key);
            string key2 = key + "BoardID";
            uint value = this.BoardID;
            writer.WriteUInt32(key2, value);
        }

        public override void Copy(ElectricBoardManagementTableCell source)
        {
            this.BoardTypeItemID = source.BoardTypeItemID;
            // A source of another cell kind only passes on BoardTypeItemID, and BoardID keeps its
            // current value.
            if (source is ElectricBoardManagementTableBoardItemCell electricBoardManagementTableBoardItemCell)
            {
                this.BoardID = electricBoardManagementTableBoardItemCell.BoardID;
            }
        }

        public override ElectricBoardManagementTableCell Clone(ElectricBoardManagementInfo boardManagementInfo)
        {
            ElectricBoardManagementTableBoardItemCell electricBoardManagementTableBoardItemCell = new ElectricBoardManagementTableBoardItemCell(boardManagementInfo);
            electricBoardManagementTableBoardItemCell.Copy(this);
            return electricBoardManagementTableBoardItemCell;
        }

        public override bool Equals(object obj)
        {
            // Only a board item cell, or a subclass of it, can be equal, and both BoardTypeItemID
            // and BoardID must match.
            if (!(obj is ElectricBoardManagementTableBoardItemCell electricBoardManagementTableBoardItemCell))
            {
                return false;
            }
            if (obj is ElectricBoardManagementTableCell electricBoardManagementTableCell && this.BoardTypeItemID != electricBoardManagementTableCell.BoardTypeItemID)
            {
                return false;
            }
            if (this.BoardID != electricBoardManagementTableBoardItemCell.BoardID)
            {
                return false;
            }
            return true;
        }

        public override string ToString()
        {
            ElectricBoardManagementInfoBoardItem boardItem = null;
            // The lookup needs boardManagementInfo to be set. An ID that isn't found there renders
            // as an empty string instead of failing.
            if (!this.boardManagementInfo.TryGetBoardItem(this.BoardID, ref boardItem))
            {
                return "";
            }
            return boardItem.Name;
        }
    }
}
