/*
 * Holds a table cell whose value is an ElectricPhaseType, kept beside the shared board-type item
 * ID. Read and Write add a "PhaseType" entry through the enum helpers after the base entries. Copy
 * and Clone duplicate both values, and Equals compares both.
 */
namespace ValleLia.Tools
{
    public class ElectricBoardManagementTableOldPhaseTypeCell : ElectricBoardManagementTableCell
    {
        /// <summary>
        /// A plain enum value, so no lookup in the management info is involved.
        /// </summary>
        public ElectricPhaseType PhaseType;

        public override ElectricBoardManagementTableCellType CellType => ElectricBoardManagementTableCellType.OldPhaseType;

        public ElectricBoardManagementTableOldPhaseTypeCell(ElectricBoardManagementInfo boardManagementInfo)
            : base(boardManagementInfo)
        {
        }

        public override void Read(DictionaryReader reader, string key)
        {
            base.Read(reader, key);
            // With key "P" the phase is read from "PPhaseType" after the base "PBoardTypeItemID"
            // entry.
            string key2 = key + "PhaseType";
            reader.ReadEnum(key2, ref this.PhaseType);
        }

        public override void Write(DictionaryWriter writer, string key)
        {
            base.Write(writer, key);
            string key2 = key + "PhaseType";
            writer.WriteEnum(key2, this.PhaseType);
        }

        public override void Copy(ElectricBoardManagementTableCell source)
        {
            this.BoardTypeItemID = source.BoardTypeItemID;
            // Copying from another cell kind only changes BoardTypeItemID, and PhaseType keeps its
            // value.
            if (source is ElectricBoardManagementTableOldPhaseTypeCell electricBoardManagementTableOldPhaseTypeCell)
            {
                this.PhaseType = electricBoardManagementTableOldPhaseTypeCell.PhaseType;
            }
        }

        public override ElectricBoardManagementTableCell Clone(ElectricBoardManagementInfo boardManagementInfo)
        {
            ElectricBoardManagementTableOldPhaseTypeCell electricBoardManagementTableOldPhaseTypeCell = new ElectricBoardManagementTableOldPhaseTypeCell(boardManagementInfo);
            electricBoardManagementTableOldPhaseTypeCell.Copy(this);
            return electricBoardManagementTableOldPhaseTypeCell;
        }

        public override bool Equals(object obj)
        {
            // Equal only to the same cell kind with matching BoardTypeItemID and PhaseType.
            if (!(obj is ElectricBoardManagementTableOldPhaseTypeCell electricBoardManagementTableOldPhaseTypeCell))
            {
                return false;
            }
            if (obj is ElectricBoardManagementTableCell electricBoardManagementTableCell && this.BoardTypeItemID != electricBoardManagementTableCell.BoardTypeItemID)
            {
                return false;
            }
            if (this.PhaseType != electricBoardManagementTableOldPhaseTypeCell.PhaseType)
            {
                return false;
            }
            return true;
        }
    }
}
