/*
 * Three field-only data holders with no behavior. MainLineRow links a board-management board, main
 * line, child board, secondary-table row and that row's index to a main-line-management main line,
 * a branch, a sequence number and a draft layer. WireRow pairs wire management info with a layer.
 * PreviewVirtualWire pairs a virtual wire with a right-angle flag.
 */
namespace ValleLia.Commands.Electric
{
    using ValleLia.Drawing;
    using ValleLia.Tools;

    public class MainLineRow
    {
        public ElectricBoardManagementInfoBoardItem BoardManagementInfoBoardItem;
        public ElectricBoardManagementInfoMainLineItem BoardManagementInfoMainLineItem;
        public ElectricBoardManagementInfoBoardItem BoardManagementInfoChildBoardItem;
        public ElectricBoardManagementSecondaryTableRow BoardManagementSecondaryTableRow;
        public int BoardManagementSecondaryTableRowIndex;

        public ElectricMainLineManagementInfoMainLineItem MainLineManagementInfoMainLineItem;
        public ElectricMainLineManagementInfoBranchItem MainLineManagementInfoBranchItem;

        public int SequenceNumber;
        public Layer DraftLayer;
    }

    public class WireRow
    {
        public ElectricWireManagementInfo WireManagementInfo;
        public Layer DraftLayer;
    }

    public class PreviewVirtualWire
    {
        public IVirtualElectricWire Wire;
        public bool RightAngle;
    }
}
