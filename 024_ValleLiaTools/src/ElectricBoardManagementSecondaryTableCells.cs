/*
 * Gives each kind of secondary-table cell (text, double, board item, main line item, circuit item,
 * circuit type, old phase type and system diagram) a constructor that takes one
 * ElectricBoardManagementInfo and passes it straight to the base constructor. Every kind follows
 * the same pattern, so a new cell kind added here should take the same single argument.
 */
namespace ValleLia.Tools
{
    // 二次表のセルのコンストラクタ（CreateInstance が所有者を渡して生成する）

    public partial class ElectricBoardManagementSecondaryTableTextCell
    {
        /// <summary>
        /// The constructor does nothing beyond passing boardManagementInfo to the base constructor.
        /// Whatever the base keeps or checks about it applies to every cell kind below alike.
        /// </summary>
        public ElectricBoardManagementSecondaryTableTextCell(ElectricBoardManagementInfo boardManagementInfo)
            : base(boardManagementInfo)
        {
        }
    }

    public partial class ElectricBoardManagementSecondaryTableDoubleCell
    {
        public ElectricBoardManagementSecondaryTableDoubleCell(ElectricBoardManagementInfo boardManagementInfo)
            : base(boardManagementInfo)
        {
        }
    }

    public partial class ElectricBoardManagementSecondaryTableBoardItemCell
    {
        public ElectricBoardManagementSecondaryTableBoardItemCell(ElectricBoardManagementInfo boardManagementInfo)
            : base(boardManagementInfo)
        {
        }
    }

    public partial class ElectricBoardManagementSecondaryTableMainLineItemCell
    {
        public ElectricBoardManagementSecondaryTableMainLineItemCell(ElectricBoardManagementInfo boardManagementInfo)
            : base(boardManagementInfo)
        {
        }
    }

    public partial class ElectricBoardManagementSecondaryTableCircuitItemCell
    {
        public ElectricBoardManagementSecondaryTableCircuitItemCell(ElectricBoardManagementInfo boardManagementInfo)
            : base(boardManagementInfo)
        {
        }
    }

    public partial class ElectricBoardManagementSecondaryTableCircuitTypeCell
    {
        public ElectricBoardManagementSecondaryTableCircuitTypeCell(ElectricBoardManagementInfo boardManagementInfo)
            : base(boardManagementInfo)
        {
        }
    }

    public partial class ElectricBoardManagementSecondaryTableOldPhaseTypeCell
    {
        public ElectricBoardManagementSecondaryTableOldPhaseTypeCell(ElectricBoardManagementInfo boardManagementInfo)
            : base(boardManagementInfo)
        {
        }
    }

    public partial class ElectricBoardManagementSecondaryTableSystemDiagramCell
    {
        /// <summary>
        /// The system diagram cell is built the same way as the others. Any setup that only it
        /// needs must live in another part of this partial class.
        /// </summary>
        public ElectricBoardManagementSecondaryTableSystemDiagramCell(ElectricBoardManagementInfo boardManagementInfo)
            : base(boardManagementInfo)
        {
        }
    }
}
