/*
 * Shows the circuit table of one board in the board management dialog and can switch into a
 * read-only viewer mode. The constructor builds the choice lists for the dropdown columns. In
 * viewer mode it also hides the editing controls and limits the grid to single full-row selection.
 * The board and its table are looked up through boardManagementInfo by selectedBoardID on every
 * access. SelectedCircuitNumberInfo reads cells of the selected row into one shared
 * circuitNumberInfo object.
 */
using System;
using System.Windows.Forms;
using ValleLia.Forms.Controls;
using ValleLia.Tools;

namespace ValleLia.Commands.Electric
{
    public partial class BoardManagementTablePanel : UserControl
    {
        private BoardManagementPanel boardManagementPanel;
        private ElectricBoardManagementInfo boardManagementInfo;
        private ElectricCircuitTypeSetting circuitTypeSetting;
        /// <summary>
        /// Key passed to get_BoardItem. The board table is looked up again on each access, not
        /// cached.
        /// </summary>
        private uint selectedBoardID;

        private ValueList circuitTypeValueList;
        private ValueList circuitNumberSubScriptValueList;
        private ValueList phaseTypeValueList;
        private ValueList voltageTypeValueList;
        private ValueList constructionSectionTypeValueList;
        private bool viewerMode;
        private bool skipEvent = false;

        private ElectricBoardManagementTableCell editingTableCell = null;
        private bool skipSelection = false;
        private uint boardClassificationID;
        /// <summary>
        /// One instance kept for the panel's lifetime. The CircuitNumberInfo setter copies into it
        /// and SelectedCircuitNumberInfo clears and refills it, so a reference a caller keeps sees
        /// later changes.
        /// </summary>
        private ElectricCircuitNumberInfo circuitNumberInfo;

        public BoardManagementTablePanel(BoardManagementPanel boardManagementPanel, bool viewerMode,
            ElectricBoardManagementInfo boardManagementInfo, ElectricCircuitTypeSetting circuitTypeSetting)
        {
            InitializeComponent();

            this.boardManagementPanel = boardManagementPanel;
            this.boardManagementInfo = boardManagementInfo;
            this.viewerMode = viewerMode;
            this.circuitTypeSetting = circuitTypeSetting;
            this.circuitNumberInfo = new ElectricCircuitNumberInfo();
            this.circuitTypeValueList = new ValueList();
            // Each enum member becomes one entry. Its display text comes from circuitTypeSetting
            // and its value is the member's ToString name.
            foreach (ElectricCircuitType circuitType in Enum.GetValues(typeof(ElectricCircuitType)))
            {
                string str = circuitTypeSetting.get_Name(circuitType);
                this.circuitTypeValueList.Add(str, circuitType.ToString());
            }
            this.circuitNumberSubScriptValueList = new ValueList();
            // A blank entry goes first so a subscript cell can be left empty. The application's
            // entries follow in their own order.
            string str1 = "";
            this.circuitNumberSubScriptValueList.Add(new ValueListItem(str1 , str1));
            foreach (ValueListItem item in ValleLia.Application.ValueLists["CircuitNumberSubScript"])
            {
                this.circuitNumberSubScriptValueList.Add(item.Name, item.Value);
            }
            // These three lists are used as ValueLists returns them, without the blank first entry
            // added to the subscript list.
            this.phaseTypeValueList = ValleLia.Application.ValueLists["ElPhaseType"];
            this.voltageTypeValueList = ValleLia.Application.ValueLists["ElVoltageType"];
            this.constructionSectionTypeValueList = ValleLia.Application.ValueLists["ElConstructionSectionType"];

            if (boardManagementPanel.Debug)
            {
                this.debugParentLabel.Visible = true;
            }

            // In editable mode the designer layout stays as it is. Everything below applies only
            // to viewer mode.
            if (!viewerMode)
            {
                return;
            }

            this.rowInsertButton.Visible = false;
            this.deleteButton.Visible = false;
            this.upButton.Visible = false;
            this.downButton.Visible = false;
            this.sortButton.Visible = false;
            this.dataGridView.EnabledRowsMoveInsertByDragDrop = false;
            this.dataGridView.EnabledDragAutoFillMode = DataGridViewDragAutoFillMode.None;
            // Full-row selection with MultiSelect off leaves at most one selected row, which is
            // the row SelectedCircuitNumberInfo reads through SelectedRows[0].
            this.dataGridView.SelectionMode = DataGridViewSelectionMode.FullRowSelect;
            this.dataGridView.MultiSelect = false;
            this.totalCapacityLabel.Text = "";
            this.totalHelpIcon.Visible = false;
            this.flushUpdateButton.Visible = false;
            this.helpIcon1.Visible = false;
        }

        /// <summary>
        /// Null when no board matches selectedBoardID.
        /// </summary>
        private ElectricBoardManagementTable BoardManagementTable
        {
            get
            {
                var item = this.boardManagementInfo.get_BoardItem(this.selectedBoardID);
                if(item == null)
                {
                    return null;
                }
                return item.BoardManagementTable;
            }
        }

        public ElectricCircuitNumberInfo CircuitNumberInfo
        {
            get
            {
                return this.circuitNumberInfo;
            }
            set
            {
                this.circuitNumberInfo.Copy(value);
            }
        }

        /// <summary>
        /// Reading this property changes state: it first clears the shared object. Any field it
        /// cannot resolve (missing board, no selected row, missing item or cell) keeps its cleared
        /// value.
        /// </summary>
        public ElectricCircuitNumberInfo SelectedCircuitNumberInfo
        {
            get
            {
                this.circuitNumberInfo.Clear();

                var boardItem = this.boardManagementInfo.get_BoardItem(this.selectedBoardID);
                if(boardItem == null)
                {
                    return this.circuitNumberInfo;
                }

                this.circuitNumberInfo.ParentBoardName = boardItem.Name;

                // With the designer's CellSelect mode, SelectedRows is normally empty, so only
                // ParentBoardName gets filled.
                if (this.dataGridView.SelectedRows.Count == 0)
                {
                    return this.circuitNumberInfo ;
                }
                // The grid row index is used directly as the index into the table's Rows, so grid
                // rows and table rows must stay in the same order.
                var row = this.BoardManagementTable.Rows[this.dataGridView.SelectedRows[0].Index];
                if (row == null)
                {
                    return this.circuitNumberInfo;
                }
                ElectricBoardManagementTableCell cell = null;

                ElectricBoardTypeSettingItemInfo itemInfo = null;

                // itemInfo and cell are reused through ref by all three lookups. Each field is set
                // only when both of its Try calls return true.
                if (boardItem.BoardTypeSettingTypeInfo.TryGetItemInfo(ElectricBoardTypeSettingItemInfo.SystemItem.CircuitNumberName, ref itemInfo))
                {
                    if (row.TryGetCell(itemInfo.ItemId, ref cell))
                    {
                        this.circuitNumberInfo.CircuitNumberName = cell.ToString();
                    }
                }

                if (boardItem.BoardTypeSettingTypeInfo.TryGetItemInfo(ElectricBoardTypeSettingItemInfo.SystemItem.CircuitNumberSubScript, ref itemInfo))
                {
                    if (row.TryGetCell(itemInfo.ItemId, ref cell))
                    {
                        this.circuitNumberInfo.CircuitNumberSubScript = cell.ToString();
                    }
                }

                if (boardItem.BoardTypeSettingTypeInfo.TryGetItemInfo(ElectricBoardTypeSettingItemInfo.SystemItem.CircuitType, ref itemInfo))
                {
                    if (row.TryGetCell(itemInfo.ItemId, ref cell))
                    {
                        // The cell under the CircuitType item must be an
                        // ElectricBoardManagementTableCircuitTypeCell, or the cast throws
                        // InvalidCastException.
                        var circuitTypeCell = (ElectricBoardManagementTableCircuitTypeCell)cell;
                        this.circuitNumberInfo.CircuitType  = circuitTypeCell.CircuitType;
                    }
                }
                return this.circuitNumberInfo;
            }
        }

        public void AcquireParameters()
        {
        }

        public void UpdateParameters()
        {
        }
        
        /// <summary>
        /// Reads the item info stored in a column's Tag. Column 0 never maps to an item. With
        /// ColumnCount 5, indices 1 to 4 return their Tag, while 0, negative values and 5 or above
        /// return null.
        /// </summary>
        private ElectricBoardTypeSettingItemInfo GetBoardItemInfo(int columnIndex)
        {
            if(columnIndex < 1 || columnIndex >= this.dataGridView.ColumnCount)
            {
                return null;
            }
            return (ElectricBoardTypeSettingItemInfo)this.dataGridView.Columns[columnIndex].Tag;
        }

        /// <summary>
        /// Resolves in two steps: boardClassificationID gives the classification item, and its
        /// BoardTypeID gives the type info in ReferenceBoardTypeSetting. It returns null if either
        /// step fails, and it does not use selectedBoardID.
        /// </summary>
        private ElectricBoardTypeSettingTypeInfo GetBoardTypeInfo()
        {
            ElectricBoardTypeSettingTypeInfo boardTypeSettingTypeInfo = null;
            ElectricBoardClassificationItem boardClassificationItem = null;
            if (!this.boardManagementInfo.TryGetBoardClassificationItem(this.boardClassificationID, ref boardClassificationItem))
            {
                return null;
            }
            boardTypeSettingTypeInfo = null;
            if (!this.boardManagementInfo.ReferenceBoardTypeSetting.TryGetTypeInfo(boardClassificationItem.BoardTypeID, ref boardTypeSettingTypeInfo))
            {
                return null;
            }
            return boardTypeSettingTypeInfo;
        }

        public event EventHandler SelectBoapelreBexOnDrawingClicked;
    }
}
