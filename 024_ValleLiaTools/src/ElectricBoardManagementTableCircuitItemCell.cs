/*
 * Holds a table cell that names a circuit by ID, in addition to the shared board-type item ID.
 * Read and Write add a "CircuitID" entry after the base entries under the same prefix. Copy and
 * Clone carry both IDs over, and Equals needs both to match. ToString resolves the ID to the
 * circuit's name through the attached management info.
 */
namespace ValleLia.Tools
{
    using System;

    [Serializable]
    public class ElectricBoardManagementTableCircuitItemCell : ElectricBoardManagementTableCell
    {
        /// <summary>
        /// Looked up with TryGetCircuitItem when the cell is shown as text; 0 on a new cell.
        /// </summary>
        public uint CircuitID;

        public override ElectricBoardManagementTableCellType CellType => ElectricBoardManagementTableCellType.CircuitItem;

        public ElectricBoardManagementTableCircuitItemCell(ElectricBoardManagementInfo boardManagementInfo)
            : base(boardManagementInfo)
        {
        }

        public override void Read(DictionaryReader reader, string key)
        {
            base.Read(reader, key);
            // With key "C5" the base reads "C5BoardTypeItemID" first, then this line reads
            // "C5CircuitID".
            string key2 = key + "CircuitID";
            reader.ReadUInt32(key2, ref this.CircuitID);
        }

        public override void Write(DictionaryWriter writer, string key)
        {
            base.Write(writer, key);
            string key2 = key + "CircuitID";
            uint value = this.CircuitID;
            writer.WriteUInt32(key2, value);
        }

        public override void Copy(ElectricBoardManagementTableCell source)
        {
            this.BoardTypeItemID = source.BoardTypeItemID;
            // Copying from a different cell kind changes only BoardTypeItemID and leaves CircuitID
            // as it was.
            if (source is ElectricBoardManagementTableCircuitItemCell electricBoardManagementTableCircuitItemCell)
            {
                this.CircuitID = electricBoardManagementTableCircuitItemCell.CircuitID;
            }
        }

        public override ElectricBoardManagementTableCell Clone(ElectricBoardManagementInfo boardManagementInfo)
        {
            ElectricBoardManagementTableCircuitItemCell electricBoardManagementTableCircuitItemCell = new ElectricBoardManagementTableCircuitItemCell(boardManagementInfo);
            // The clone is bound to the info passed in, not to this cell's, so the copy can belong
            // to a different management info.
            electricBoardManagementTableCircuitItemCell.Copy(this);
            return electricBoardManagementTableCircuitItemCell;
        }

        public override bool Equals(object obj)
        {
            if (!(obj is ElectricBoardManagementTableCircuitItemCell electricBoardManagementTableCircuitItemCell))
            {
                return false;
            }
            if (obj is ElectricBoardManagementTableCell electricBoardManagementTableCell && this.BoardTypeItemID != electricBoardManagementTableCell.BoardTypeItemID)
            {
                return false;
            }
            if (this.CircuitID != electricBoardManagementTableCircuitItemCell.CircuitID)
            {
                return false;
            }
            return true;
        }

        public override string ToString()
        {
            ElectricBoardManagementInfoCircuitItem circuitItem = null;
            // An unknown circuit ID renders as an empty string. A deserialized cell needs
            // SetBoardManagementInfo before this call, because the lookup goes through
            // boardManagementInfo.
            if (!this.boardManagementInfo.TryGetCircuitItem(this.CircuitID, ref circuitItem))
            {
                return "";
            }
            return circuitItem.Name;
        }
    }
}
