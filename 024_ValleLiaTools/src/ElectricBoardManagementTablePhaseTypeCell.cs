/*
 * A board management table cell holding an electric phase type, which it reads, writes, copies,
 * clones and compares together with the board type item ID.
 */
namespace ValleLia.Tools
{
    public partial class ElectricBoardManagementTablePhaseTypeCell : ElectricBoardManagementTableCell
    {
        //--------------------------------------------------
        public ElectricPhaseType PhaseType;

        public override ElectricBoardManagementTableCellType CellType => ElectricBoardManagementTableCellType.PhaseType;

        //--------------------------------------------------
        public override void Read(DictionaryReader reader, string key)
        {
            base.Read(reader, key);

            // The entry name is the key plus "PhaseType", so key "Row3" reads "Row3PhaseType",
            // matching the name Write uses.
            reader.ReadEnum<ElectricPhaseType>(key + nameof(PhaseType), ref PhaseType);
        }

        public override void Write(DictionaryWriter writer, string key)
        {
            base.Write(writer, key);

            writer.WriteEnum<ElectricPhaseType>(key + nameof(PhaseType), PhaseType);
        }

        public override void Copy(ElectricBoardManagementTableCell source)
        {
            // Any cell type supplies the board type item ID, but only a phase type cell supplies
            // the phase type; otherwise the current one stays.
            BoardTypeItemID = source.BoardTypeItemID;

            var electricBoardManagementTableBreakerTypeCell = source as ElectricBoardManagementTablePhaseTypeCell;

            if (electricBoardManagementTableBreakerTypeCell != null)
            {
                this.PhaseType = electricBoardManagementTableBreakerTypeCell.PhaseType;
            }
        }

        public override ElectricBoardManagementTableCell Clone(ElectricBoardManagementInfo boardManagementInfo)
        {
            // The clone belongs to the given board management info, not this cell's, then takes
            // this cell's values via Copy.
            var result = new ElectricBoardManagementTablePhaseTypeCell(boardManagementInfo);

            result.Copy(this);

            return result;
        }

        public override bool Equals(object obj)
        {
            var other = obj as ElectricBoardManagementTablePhaseTypeCell;

            if (other == null)
            {
                return false;
            }

            var baseCell = obj as ElectricBoardManagementTableCell;

            // Equality requires a phase type cell with matching board type item ID and phase type.
            if (baseCell == null || this.BoardTypeItemID != baseCell.BoardTypeItemID)
            {
                return false;
            }

            return (this.PhaseType == other.PhaseType);
        }
        //--------------------------------------------------
    }
}
