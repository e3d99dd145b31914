/*
 * Represents a secondary-table cell holding an ElectricCircuitType value on top of the base cell's
 * BoardTypeItemID. Read and Write persist the value as an enum after the base data, and Copy and
 * Clone duplicate it. Equals treats two cells as equal only when the other object casts to this
 * class and both BoardTypeItemID and CircuitType match.
 */
namespace ValleLia.Tools
{
    public partial class ElectricBoardManagementSecondaryTableCircuitTypeCell : ElectricBoardManagementSecondaryTableCell
    {
        public ElectricCircuitType CircuitType;

        public override ElectricBoardManagementSecondaryTableCellType CellType => ElectricBoardManagementSecondaryTableCellType.CircuitType;

        public override void Read(DictionaryReader reader, string key)
        {
            base.Read(reader, key);
            // The enum is stored under the caller's key plus "CircuitType". Write uses the same
            // key after the base data, so the two must stay in step.
            reader.ReadEnum(key + nameof(this.CircuitType), ref this.CircuitType);
        }

        public override void Write(DictionaryWriter writer, string key)
        {
            base.Write(writer, key);
            ElectricCircuitType value = this.CircuitType;
            writer.WriteEnum(key + nameof(this.CircuitType), value);
        }

        public override void Copy(ElectricBoardManagementSecondaryTableCell source)
        {
            this.BoardTypeItemID = source.BoardTypeItemID;
            if (source is ElectricBoardManagementSecondaryTableCircuitTypeCell typedSource)
            {
                this.CircuitType = typedSource.CircuitType;
            }
        }

        public override ElectricBoardManagementSecondaryTableCell Clone(ElectricBoardManagementInfo boardManagementInfo)
        {
            // The clone is bound to the info given here, which may differ from this cell's, and
            // takes its values through Copy.
            var result = new ElectricBoardManagementSecondaryTableCircuitTypeCell(boardManagementInfo);
            result.Copy(this);
            return result;
        }

        public override bool Equals(object obj)
        {
            ElectricBoardManagementSecondaryTableCircuitTypeCell objCell = obj as ElectricBoardManagementSecondaryTableCircuitTypeCell;
            if (objCell == null)
            {
                return false;
            }
            ElectricBoardManagementSecondaryTableCell baseObjCell = obj as ElectricBoardManagementSecondaryTableCell;
            if ((baseObjCell == null) || (this.BoardTypeItemID != baseObjCell.BoardTypeItemID))
            {
                return false;
            }
            return (this.CircuitType == objCell.CircuitType);
        }
    }
}
