/*
 * Holds a table cell whose value is an ElectricCircuitType, stored beside the shared board-type
 * item ID. Read and Write add a "CircuitType" entry through the enum helpers after the base
 * entries. Copy and Clone duplicate both values, and Equals compares both.
 */
namespace ValleLia.Tools
{
    public class ElectricBoardManagementTableCircuitTypeCell : ElectricBoardManagementTableCell
    {
        /// <summary>
        /// A plain enum value. Unlike the item cells, it needs no lookup in the management info.
        /// </summary>
        public ElectricCircuitType CircuitType;

        public override ElectricBoardManagementTableCellType CellType => ElectricBoardManagementTableCellType.CircuitType;

        public ElectricBoardManagementTableCircuitTypeCell(ElectricBoardManagementInfo boardManagementInfo)
            : base(boardManagementInfo)
        {
        }

        public override void Read(DictionaryReader reader, string key)
        {
            base.Read(reader, key);
            // With key "K" the enum is read from "KCircuitType" after the base has read
            // "KBoardTypeItemID".
            string key2 = key + "CircuitType";
            reader.ReadEnum(key2, ref this.CircuitType);
        }

        public override void Write(DictionaryWriter writer, string key)
        {
            base.Write(writer, key);
            string key2 = key + "CircuitType";
            writer.WriteEnum(key2, this.CircuitType);
        }

        public override void Copy(ElectricBoardManagementTableCell source)
        {
            this.BoardTypeItemID = source.BoardTypeItemID;
            // Other cell kinds only pass on BoardTypeItemID, and CircuitType is left as it was.
            if (source is ElectricBoardManagementTableCircuitTypeCell electricBoardManagementTableCircuitTypeCell)
            {
                this.CircuitType = electricBoardManagementTableCircuitTypeCell.CircuitType;
            }
        }

        public override ElectricBoardManagementTableCell Clone(ElectricBoardManagementInfo boardManagementInfo)
        {
            ElectricBoardManagementTableCircuitTypeCell electricBoardManagementTableCircuitTypeCell = new ElectricBoardManagementTableCircuitTypeCell(boardManagementInfo);
            electricBoardManagementTableCircuitTypeCell.Copy(this);
            return electricBoardManagementTableCircuitTypeCell;
        }

        public override bool Equals(object obj)
        {
            // Equality requires the same cell kind, an equal BoardTypeItemID and an equal
            // CircuitType.
            if (!(obj is ElectricBoardManagementTableCircuitTypeCell electricBoardManagementTableCircuitTypeCell))
            {
                return false;
            }
            if (obj is ElectricBoardManagementTableCell electricBoardManagementTableCell && this.BoardTypeItemID != electricBoardManagementTableCell.BoardTypeItemID)
            {
                return false;
            }
            if (this.CircuitType != electricBoardManagementTableCircuitTypeCell.CircuitType)
            {
                return false;
            }
            return true;
        }
    }
}
