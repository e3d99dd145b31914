/*
 * Represents a secondary-table cell that holds a system diagram shape alongside the base cell's
 * BoardTypeItemID. Read and Write persist the shape as an enum after the base data, and Copy and
 * Clone duplicate it. Equals compares both values, and ToString turns the shape into text through
 * ElectricBoardManagementSystemDiagram's static ToString.
 */
using ValleLia.Tools;
using static ValleLia.Tools.ElectricBoardManagementSystemDiagram;

namespace ValleLia.Tools
{
    public partial class ElectricBoardManagementSecondaryTableSystemDiagramCell : ElectricBoardManagementSecondaryTableCell
    {
        public ElectricBoardManagementSystemDiagramShape Shape;

        public override ElectricBoardManagementSecondaryTableCellType CellType => ElectricBoardManagementSecondaryTableCellType.SystemDiagram;

        public override void Read(DictionaryReader reader, string key)
        {
            base.Read(reader, key);
            // The shape's key is the caller's key plus "Shape". Write stores it under the same key
            // after the base data.
            reader.ReadEnum(key + nameof(this.Shape), ref this.Shape);
        }

        public override void Write(DictionaryWriter writer, string key)
        {
            base.Write(writer, key);
            ElectricBoardManagementSystemDiagramShape value = this.Shape;
            writer.WriteEnum(key + nameof(this.Shape), value);
        }

        public override void Copy(ElectricBoardManagementSecondaryTableCell source)
        {
            this.BoardTypeItemID = source.BoardTypeItemID;
            // When the source is another cell type, only BoardTypeItemID is copied and Shape stays
            // unchanged.
            if (source is ElectricBoardManagementSecondaryTableSystemDiagramCell typedSource)
            {
                this.Shape = typedSource.Shape;
            }
        }

        public override ElectricBoardManagementSecondaryTableCell Clone(ElectricBoardManagementInfo boardManagementInfo)
        {
            // The clone is attached to the given board management info and filled through Copy.
            var result = new ElectricBoardManagementSecondaryTableSystemDiagramCell(boardManagementInfo);
            result.Copy(this);
            return result;
        }

        public override bool Equals(object obj)
        {
            ElectricBoardManagementSecondaryTableSystemDiagramCell objCell = obj as ElectricBoardManagementSecondaryTableSystemDiagramCell;
            if (objCell == null)
            {
                return false;
            }
            ElectricBoardManagementSecondaryTableCell baseObjCell = obj as ElectricBoardManagementSecondaryTableCell;
            if ((baseObjCell == null) || (this.BoardTypeItemID != baseObjCell.BoardTypeItemID))
            {
                return false;
            }
            // Cells match only when BoardTypeItemID and Shape are both equal.
            return (this.Shape == objCell.Shape);
        }

        public override string ToString()
        {
            return ElectricBoardManagementSystemDiagram.ToString(this.Shape);
        }
    }
}
