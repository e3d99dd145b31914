/*
 * Holds a table cell that carries a numeric value next to the shared board-type item ID. Read and
 * Write add a "Value" entry after the base entries under the same prefix. Copy and Clone duplicate
 * both fields, Equals compares both, and ToString shows the number.
 */
namespace ValleLia.Tools
{
    using System;

    [Serializable]
    public class ElectricBoardManagementTableDoubleCell : ElectricBoardManagementTableCell
    {
        /// <summary>
        /// 0 on a new cell. No range is enforced, so any double, including NaN, is stored and
        /// written as given.
        /// </summary>
        public double Value;

        public override ElectricBoardManagementTableCellType CellType => ElectricBoardManagementTableCellType.Double;

        public ElectricBoardManagementTableDoubleCell(ElectricBoardManagementInfo boardManagementInfo)
            : base(boardManagementInfo)
        {
        }

        public override void Read(DictionaryReader reader, string key)
        {
            base.Read(reader, key);
            string key2 = key + "Value";
            // With key "V" the number is read from "VValue" after the base "VBoardTypeItemID"
            // entry.
            reader.ReadDouble(key2, ref this.Value);
        }

        public override void Write(DictionaryWriter writer, string key)
        {
            base.Write(writer, key);
            string key2 = key + "Value";
            double value = this.Value;
            writer.WriteDouble(key2, value);
        }

        public override void Copy(ElectricBoardManagementTableCell source)
        {
            this.BoardTypeItemID = source.BoardTypeItemID;
            // A source of another cell kind only passes on BoardTypeItemID, and Value is kept.
            if (source is ElectricBoardManagementTableDoubleCell electricBoardManagementTableDoubleCell)
            {
                this.Value = electricBoardManagementTableDoubleCell.Value;
            }
        }

        public override ElectricBoardManagementTableCell Clone(ElectricBoardManagementInfo boardManagementInfo)
        {
            ElectricBoardManagementTableDoubleCell electricBoardManagementTableDoubleCell = new ElectricBoardManagementTableDoubleCell(boardManagementInfo);
            electricBoardManagementTableDoubleCell.Copy(this);
            return electricBoardManagementTableDoubleCell;
        }

        public override bool Equals(object obj)
        {
            if (!(obj is ElectricBoardManagementTableDoubleCell electricBoardManagementTableDoubleCell))
            {
                return false;
            }
            if (obj is ElectricBoardManagementTableCell electricBoardManagementTableCell && this.BoardTypeItemID != electricBoardManagementTableCell.BoardTypeItemID)
            {
                return false;
            }
            // Uses exact floating-point comparison. NaN compares unequal to everything, so a NaN
            // cell is never equal to another cell, not even to itself.
            if (this.Value != electricBoardManagementTableDoubleCell.Value)
            {
                return false;
            }
            return true;
        }

        public override string ToString()
        {
            // Uses the current culture's default number format, so the decimal separator follows
            // the machine's settings.
            return this.Value.ToString();
        }
    }
}
