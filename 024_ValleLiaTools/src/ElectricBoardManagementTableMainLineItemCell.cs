/*
 * Holds a table cell that refers to a main line by ID, besides the shared board-type item ID. Read
 * and Write append a "MainLineID" entry to the base entries under the same key prefix. Copy and
 * Clone carry both IDs over, Equals needs both to match, and ToString gives the main line's name
 * via the attached management info.
 */
namespace ValleLia.Tools
{
    using System;

    [Serializable]
    public class ElectricBoardManagementTableMainLineItemCell : ElectricBoardManagementTableCell
    {
        /// <summary>
        /// ID resolved with TryGetMainLineItem for display; 0 on a new cell.
        /// </summary>
        public uint MainLineID;

        public override ElectricBoardManagementTableCellType CellType => ElectricBoardManagementTableCellType.MainLineItem;

        public ElectricBoardManagementTableMainLineItemCell(ElectricBoardManagementInfo boardManagementInfo)
            : base(boardManagementInfo)
        {
        }

        public override void Read(DictionaryReader reader, string key)
        {
            base.Read(reader, key);
            // With key "M" the base reads "MBoardTypeItemID" first, then this line reads
            // "MMainLineID".
            string key2 = key + "MainLineID";
            reader.ReadUInt32(key2, ref this.MainLineID);
        }

        public override void Write(DictionaryWriter writer, string key)
        {
            base.Write(writer, key);
            string key2 = key + "MainLineID";
            uint value = this.MainLineID;
            writer.WriteUInt32(key2, value);
        }

        public override void Copy(ElectricBoardManagementTableCell source)
        {
            this.BoardTypeItemID = source.BoardTypeItemID;
            // From any other cell kind only BoardTypeItemID is taken, and MainLineID stays
            // unchanged.
            if (source is ElectricBoardManagementTableMainLineItemCell electricBoardManagementTableMainLineItemCell)
            {
                this.MainLineID = electricBoardManagementTableMainLineItemCell.MainLineID;
            }
        }

        public override ElectricBoardManagementTableCell Clone(ElectricBoardManagementInfo boardManagementInfo)
        {
            // The new cell takes the supplied info, so its ToString resolves names there, not in
            // this cell's info.
            ElectricBoardManagementTableMainLineItemCell electricBoardManagementTableMainLineItemCell = new ElectricBoardManagementTableMainLineItemCell(boardManagementInfo);
            electricBoardManagementTableMainLineItemCell.Copy(this);
            return electricBoardManagementTableMainLineItemCell;
        }

        public override bool Equals(object obj)
        {
            if (!(obj is ElectricBoardManagementTableMainLineItemCell electricBoardManagementTableMainLineItemCell))
            {
                return false;
            }
            if (obj is ElectricBoardManagementTableCell electricBoardManagementTableCell && this.BoardTypeItemID != electricBoardManagementTableCell.BoardTypeItemID)
            {
                return false;
            }
            if (this.MainLineID != electricBoardManagementTableMainLineItemCell.MainLineID)
            {
                return false;
            }
            return true;
        }

        public override string ToString()
        {
            ElectricBoardManagementInfoMainLineItem mainLineItem = null;
            // Needs boardManagementInfo to be set, which a deserialized cell lacks until
            // SetBoardManagementInfo. An ID with no matching main line yields an empty string.
            if (!this.boardManagementInfo.TryGetMainLineItem(this.MainLineID, ref mainLineItem))
            {
                return "";
            }
            return mainLineItem.Name;
        }
    }
}
