/*
 * Represents a secondary-table cell that points to a circuit item by numeric ID, alongside the
 * base cell's BoardTypeItemID. Read and Write persist the ID under the caller's key after the base
 * data, and Copy and Clone duplicate it. Equals compares both IDs, and ToString looks the ID up in
 * the cell's board management info to show the circuit's name.
 */
using System;

namespace ValleLia.Tools
{
    [Serializable]
    public partial class ElectricBoardManagementSecondaryTableCircuitItemCell : ElectricBoardManagementSecondaryTableCell
    {
        public uint CircuitID;

        public override ElectricBoardManagementSecondaryTableCellType CellType => ElectricBoardManagementSecondaryTableCellType.CircuitItem;

        public override void Read(DictionaryReader reader, string key)
        {
            base.Read(reader, key);
            // Base data is read first, and the field key is the caller's key plus "CircuitID", so
            // "Row2" gives "Row2CircuitID". Write uses the same key and order.
            reader.ReadUInt32(key + nameof(this.CircuitID), ref this.CircuitID);
        }

        public override void Write(DictionaryWriter writer, string key)
        {
            base.Write(writer, key);
            uint value = this.CircuitID;
            writer.WriteUInt32(key + nameof(this.CircuitID), value);
        }

        public override void Copy(ElectricBoardManagementSecondaryTableCell source)
        {
            this.BoardTypeItemID = source.BoardTypeItemID;
            // BoardTypeItemID comes from any cell type, but CircuitID only from another
            // circuit-item cell; otherwise it is left unchanged.
            if (source is ElectricBoardManagementSecondaryTableCircuitItemCell typedSource)
            {
                this.CircuitID = typedSource.CircuitID;
            }
        }

        public override ElectricBoardManagementSecondaryTableCell Clone(ElectricBoardManagementInfo boardManagementInfo)
        {
            var result = new ElectricBoardManagementSecondaryTableCircuitItemCell(boardManagementInfo);
            result.Copy(this);
            return result;
        }

        public override bool Equals(object obj)
        {
            ElectricBoardManagementSecondaryTableCircuitItemCell objCell = obj as ElectricBoardManagementSecondaryTableCircuitItemCell;
            if (objCell == null)
            {
                return false;
            }
            ElectricBoardManagementSecondaryTableCell baseObjCell = obj as ElectricBoardManagementSecondaryTableCell;
            if ((baseObjCell == null) || (this.BoardTypeItemID != baseObjCell.BoardTypeItemID))
            {
                return false;
            }
            return (this.CircuitID == objCell.CircuitID);
        }

        public override string ToString()
        {
            ElectricBoardManagementInfoCircuitItem circuitItem = null;
            // An ID with no matching circuit item shows as an empty string.
            if (!this.boardManagementInfo.TryGetCircuitItem(this.CircuitID, ref circuitItem))
            {
                return string.Empty;
            }
            return circuitItem.Name;
        }
    }
}
