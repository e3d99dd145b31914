/*
 * Represents a secondary-table cell that stores an ElectricPhaseType alongside the base cell's
 * BoardTypeItemID. It persists the phase type through the reader and writer under a key derived
 * from the caller's, and duplicates it through Copy and Clone. Equals compares cells on both
 * values.
 */
namespace ValleLia.Tools
{
    public partial class ElectricBoardManagementSecondaryTableOldPhaseTypeCell : ElectricBoardManagementSecondaryTableCell
    {
        public ElectricPhaseType PhaseType;

        public override ElectricBoardManagementSecondaryTableCellType CellType => ElectricBoardManagementSecondaryTableCellType.OldPhaseType;

        public override void Read(DictionaryReader reader, string key)
        {
            base.Read(reader, key);
            // The key is the caller's key plus "PhaseType", for example "Cell5PhaseType". Base
            // data is read before it, mirroring Write.
            reader.ReadEnum(key + nameof(this.PhaseType), ref this.PhaseType);
        }

        public override void Write(DictionaryWriter writer, string key)
        {
            base.Write(writer, key);
            ElectricPhaseType value = this.PhaseType;
            writer.WriteEnum(key + nameof(this.PhaseType), value);
        }

        public override void Copy(ElectricBoardManagementSecondaryTableCell source)
        {
            // Copying from a different cell type transfers only BoardTypeItemID and leaves
            // PhaseType as it was.
            this.BoardTypeItemID = source.BoardTypeItemID;
            if (source is ElectricBoardManagementSecondaryTableOldPhaseTypeCell typedSource)
            {
                this.PhaseType = typedSource.PhaseType;
            }
        }

        public override ElectricBoardManagementSecondaryTableCell Clone(ElectricBoardManagementInfo boardManagementInfo)
        {
            var result = new ElectricBoardManagementSecondaryTableOldPhaseTypeCell(boardManagementInfo);
            result.Copy(this);
            return result;
        }

        public override bool Equals(object obj)
        {
            ElectricBoardManagementSecondaryTableOldPhaseTypeCell objCell = obj as ElectricBoardManagementSecondaryTableOldPhaseTypeCell;
            if (objCell == null)
            {
                return false;
            }
            ElectricBoardManagementSecondaryTableCell baseObjCell = obj as ElectricBoardManagementSecondaryTableCell;
            // Equal cells need the same BoardTypeItemID and PhaseType; any object not castable to
            // this class is unequal.
            if ((baseObjCell == null) || (this.BoardTypeItemID != baseObjCell.BoardTypeItemID))
            {
                return false;
            }
            return (this.PhaseType == objCell.PhaseType);
        }
    }
}
