/*
 * Holds a table cell with free text next to the shared board-type item ID. Read and Write add a
 * "Text" entry after the base entries under the same key prefix. Copy and Clone duplicate both
 * fields, Equals compares both, and ToString returns the text itself.
 */
namespace ValleLia.Tools
{
    using System;

    [Serializable]
    public class ElectricBoardManagementTableTextCell : ElectricBoardManagementTableCell
    {
        /// <summary>
        /// Null on a new cell until Read or Copy sets it.
        /// </summary>
        public string Text;

        public override ElectricBoardManagementTableCellType CellType => ElectricBoardManagementTableCellType.Text;

        public ElectricBoardManagementTableTextCell(ElectricBoardManagementInfo boardManagementInfo)
            : base(boardManagementInfo)
        {
        }

        public override void Read(DictionaryReader reader, string key)
        {
            base.Read(reader, key);
            string key2 = key + "Text";
            // With key "T" the text is read from "TText" after the base "TBoardTypeItemID" entry.
            reader.ReadString(key2, ref this.Text);
        }

        public override void Write(DictionaryWriter writer, string key)
        {
            base.Write(writer, key);
            string key2 = key + "Text";
            string value = this.Text;
            writer.WriteString(key2, value);
        }

        public override void Copy(ElectricBoardManagementTableCell source)
        {
            this.BoardTypeItemID = source.BoardTypeItemID;
            // A source of another cell kind passes on only BoardTypeItemID, and Text keeps its
            // value, null on a fresh cell.
            if (source is ElectricBoardManagementTableTextCell electricBoardManagementTableTextCell)
            {
                this.Text = electricBoardManagementTableTextCell.Text;
            }
        }

        public override ElectricBoardManagementTableCell Clone(ElectricBoardManagementInfo boardManagementInfo)
        {
            ElectricBoardManagementTableTextCell electricBoardManagementTableTextCell = new ElectricBoardManagementTableTextCell(boardManagementInfo);
            electricBoardManagementTableTextCell.Copy(this);
            return electricBoardManagementTableTextCell;
        }

        public override bool Equals(object obj)
        {
            if (!(obj is ElectricBoardManagementTableTextCell electricBoardManagementTableTextCell))
            {
                return false;
            }
            if (obj is ElectricBoardManagementTableCell electricBoardManagementTableCell && this.BoardTypeItemID != electricBoardManagementTableCell.BoardTypeItemID)
            {
                return false;
            }
            // String comparison is by content and ordinal, and two null texts count as equal.
            if (this.Text != electricBoardManagementTableTextCell.Text)
            {
                return false;
            }
            return true;
        }

        public override string ToString()
        {
            // Returns Text as is, so a cell never given text yields null, not an empty string.
            return this.Text;
        }
    }
}
