/*
 * Builds and maintains a grid that shows the secondary-table rows of the selected board. AddColumn
 * adds one column per item info: the item type and viewer mode decide its editor, its read-only
 * state and whether it joins DragAutoFillDisableColumns, and the item info is stored in the column
 * Tag. AddRow and InsertRow create grid rows, and SetCells reads the same Tag back to attach paint
 * and click handlers to each new row's cells, so a column added after a row exists leaves that
 * row's cells without handlers. ClearCell undoes a cell's content: it calls a type-specific setter
 * with a cleared value, or removes the cell from the row of BoardManagementSecondaryTable at the
 * same index and resets the grid value. SetSelectedRowIndex changes the selection from code while
 * skipEvent is set, and GetBoardTypeInfo resolves the selected classification to its board type.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using ValleLia.Forms.Controls;
using ValleLia.Tools;

namespace ValleLia.Commands.Electric
{
    public partial class BoardManagementSecondaryTablePanel : UserControl
    {
        #region "Methods"

        /// <summary>
        /// Selects every in-range row in full and skips indexes that are out of range. The first
        /// selected cell becomes the current cell.
        /// </summary>
        public void SetSelectedRowIndex(int[] rowIndexs)
        {
            // skipEvent stays set while the selection is changed from code, so the grid's
            // selection handlers can tell this apart from a user click. An exception in this
            // method would leave it set.
            skipEvent = true;
            // The old selection is cleared first so that only the requested rows end up selected.
            // With an empty array the grid is left with nothing selected and the current cell is
            // not moved.
            dataGridView.ClearSelection();
            // Only the first cell visited becomes the current cell. For {5, 2} in a 10-row grid,
            // rows 5 and 2 are both fully selected and the first cell of row 5 becomes current,
            // because row 5 comes first in the array.
            var beenSelectedCurrentCell = false;
            foreach (var rowIndex in rowIndexs)
            {
                // Indexes outside 0 to RowCount - 1 are skipped rather than raising an error. With
                // 3 rows, {-1, 3, 1} selects only row 1, and row 1 also supplies the current cell.
                if (rowIndex >= dataGridView.RowCount || rowIndex < 0)
                {
                    continue;
                }

                // Each cell of the row is marked selected one at a time, and that includes the
                // cell in column 0.
                foreach (DataGridViewCell cell in dataGridView.Rows[rowIndex].Cells)
                {
                    cell.Selected = true;
                    if (beenSelectedCurrentCell)
                    {
                        // Once the current cell has been set, later cells in this row and in later
                        // rows are only marked selected.
                        continue;
                    }

                    // The cell is marked selected before it becomes current, so the current cell
                    // always lies inside the new selection.
                    dataGridView.CurrentCell = cell;
                    beenSelectedCurrentCell = true;
                }
            }

            // The flag is reset only after the loop, so every Selected and CurrentCell change
            // above happens while skipEvent is true.
            skipEvent = false;
        }

        public void AcquireParameters()
        {
            /// 今は何もしない
        }

        public void UpdateParameters()
        {
            /// 今は何もしない
        }

        #endregion

        #region "Event"

        /// <summary>
        /// The add and remove accessors are synchronized so that concurrent subscribers don't lose
        /// each other's combine.
        /// </summary>
        private EventHandler gf;

        /// <summary>
        /// Subscribers are kept in the gf field. Delegate.Combine on a null field returns just the
        /// new handler, and Delegate.Remove returns null once the last handler is removed, which is
        /// the null that raise_SelectBoapelreBexOnDrawingClicked checks for.
        /// </summary>
        public event EventHandler SelectBoapelreBexOnDrawingClicked
        {
            // For an instance member, MethodImplOptions.Synchronized locks on the instance, so add
            // and remove on the same control run one at a time.
            [MethodImpl(MethodImplOptions.Synchronized)]
            add
            {
                gf = (EventHandler) Delegate.Combine(gf, value);
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove
            {
                gf = (EventHandler) Delegate.Remove(gf, value);
            }
        }

        /// <summary>
        /// The sender and arguments are passed through unchanged, so the caller decides which
        /// object handlers see as the sender.
        /// </summary>
        protected void raise_SelectBoapelreBexOnDrawingClicked(object sender, EventArgs e)
        {
            // The handler is copied first, so an unsubscribe between the null check and the call
            // can't cause a null invoke.
            var handler = gf;
            if (handler != null)
            {
                // A multicast delegate calls its handlers in the order they were added, and an
                // exception thrown by one handler stops the handlers after it.
                handler.Invoke(sender, e);
            }
        }

        #endregion

        #region "External Method"

        /// <summary>
        /// Column 0 is the row-number column and has no item info, so it returns null, the same as
        /// an index out of range.
        /// </summary>
        private ElectricBoardTypeSettingSecondaryItemInfo GetBoardItemInfo(int columnIndex)
        {
            // The valid range is 1 to ColumnCount - 1. With 4 columns, indexes 0 and 4 return null
            // and indexes 1 to 3 read the Tag.
            if (columnIndex < 1 || columnIndex >= dataGridView.ColumnCount)
            {
                return null;
            }

            // This is a direct cast. A column whose Tag is not item info, or is null, yields null
            // or throws.
            var secondaryItemInfo = (ElectricBoardTypeSettingSecondaryItemInfo) dataGridView.Columns[columnIndex].Tag;
            return secondaryItemInfo;
        }

        /// <summary>
        /// Resolves the selected classification to its board type through the reference type
        /// settings. Any step that can't be found returns null.
        /// </summary>
        private ElectricBoardTypeSettingTypeInfo GetBoardTypeInfo()
        {
            // The field is read once into a local for the null check and the classification
            // lookup.
            var managementInfo = boardManagementInfo;
            if (managementInfo == null)
            {
                return null;
            }

            ElectricBoardClassificationItem classificationItem = null;
            // The classification is looked up by the boardClassificationID field. A false result
            // means no such classification, and the method returns null instead of using an unset
            // item.
            if (!managementInfo.TryGetBoardClassificationItem(boardClassificationID, ref classificationItem))
            {
                return null;
            }

            ElectricBoardTypeSettingTypeInfo typeInfo = null;
            // BoardTypeID links the classification to an entry in the reference board type
            // settings.
            var boardTypeID = classificationItem.BoardTypeID;
            // The type is looked up in ReferenceBoardTypeSetting, read from the field. A false
            // result returns null.
            if (!boardManagementInfo.ReferenceBoardTypeSetting.TryGetTypeInfo(boardTypeID, ref typeInfo))
            {
                return null;
            }

            return typeInfo;
        }

        /// <summary>
        /// Attaches drawing and editing handlers to each cell according to its column's item type.
        /// The handlers are added with "+=", so calling this twice on one row attaches them twice.
        /// Only AddRow and InsertRow call it, once per new row.
        /// </summary>
        private void SetCells(DataGridViewRow row)
        {
            // The selected board is needed to choose handlers for voltage free-text cells. When it
            // can't be found, the row gets no handlers and no starting values, not even the
            // row-number painter or the None circuit type.
            var boardItem = boardManagementInfo.get_BoardItem(selectedBoardID);
            if (boardItem == null)
            {
                return;
            }

            // Cells that are neither custom text cells nor custom combo box cells are left
            // untouched.
            foreach (DataGridViewCell cellObj in row.Cells)
            {
                if (cellObj is DataGridViewCustomTextCell cell)
                {
                    // This uses "as", unlike the cast in GetBoardItemInfo, so a Tag of any other
                    // type is treated the same as no item info.
                    var itemInfo = dataGridView.Columns[cellObj.ColumnIndex].Tag as ElectricBoardTypeSettingSecondaryItemInfo;
                    // A cell with no item info is the row-number column. It gets the row-number
                    // painter and an empty value.
                    if (itemInfo == null)
                    {
                        // ===> 計略行番号部
                        cell.CellContentPainting += RowNumberCell_CellContentPainting;
                        cell.Value = "";
                        continue;
                    }

                    // Item types with no case here get no handlers. Several cases mirror the
                    // buttons AddColumn gives the same item type, so a change to one switch
                    // usually needs the matching change in the other.
                    switch (itemInfo.ItemType)
                    {
                        // FreeText has no case in AddColumn, so its column falls to the default
                        // branch, whose drop-down button this handler serves. No custom painter is
                        // attached.
                        case ElectricBoardTypeSettingSecondaryItemType.FreeText:
                            cell.DropDownButtonClicked += FreeTextCell_DropDownButtonClicked;
                            break;
                        // AddColumn gives LinkItem columns the HyperLinkEdit image button, hidden
                        // in viewer mode. This click handler serves that button.
                        case ElectricBoardTypeSettingSecondaryItemType.LinkItem:
                            cell.CellContentPainting += LinkItemCell_CellContentPainting;
                            cell.ImageButtonClicked += LinkItemCell_ImageButtonClicked;
                            break;
                        // AddColumn builds CircuitType columns as combo box columns, so their
                        // cells take the combo box branch further down and not this case.
                        case ElectricBoardTypeSettingSecondaryItemType.CircuitType:
                            break;
                        // Uses the LinkItem painter without a click handler, matching the
                        // LinkItemVoid column, which has no button.
                        case ElectricBoardTypeSettingSecondaryItemType.LinkItemVoid:
                            cell.CellContentPainting += LinkItemCell_CellContentPainting;
                            break;
                        // This type also falls to AddColumn's default branch, which gives it the
                        // drop-down button this handler serves.
                        case ElectricBoardTypeSettingSecondaryItemType.CircuitNumberSubscriptKey:
                            cell.DropDownButtonClicked += CircuitNumberSubscriptKeyCell_DropDownButtonClicked;
                            cell.CellContentPainting += CircuitNumberSubscriptKeyCell_CellContentPainting;
                            break;
                        case ElectricBoardTypeSettingSecondaryItemType.FreeTextForVoltage:
                            // How a voltage free-text cell behaves depends on the board: a switch
                            // board gets link editing, and a distribution board gets a load-name
                            // drop-down. Any other board type gets no handlers.
                            if (boardItem.IsSwitchBoardType)
                            {
                                // Matches AddColumn, which gives a switch board's voltage
                                // free-text column the HyperLinkEdit image button.
                                cell.CellContentPainting += LinkItemCell_CellContentPainting;
                                cell.ImageButtonClicked += LinkItemCell_ImageButtonClicked;
                            }

                            else if (boardItem.IsDistributionBoardType)
                            {
                                // AddColumn shows a drop-down button for every board that is not a
                                // switch board, but only a distribution board gets a handler for
                                // it here.
                                cell.CellContentPainting += LoadNameCell_CellContentPainting;
                                cell.DropDownButtonClicked += FreeTextCell_DropDownButtonClicked;
                            }

                            break;
                        // VoltageNumber cells get their own painter and drop-down handler, plus
                        // the per-cell attribute handler shared with the individual free-text
                        // types.
                        case ElectricBoardTypeSettingSecondaryItemType.VoltageNumber:
                            cell.CellContentPainting += VoltageCell_CellContentPainting;
                            cell.CellIndividualAttribute += PropertyCell_CellIndividualAttribute;
                            cell.DropDownButtonClicked += VoltageCell_DropDownButtonClicked;
                            break;
                        // These four types share the gearing-text painter, attribute handler and
                        // drop-down handler. AddColumn puts them in one group with VoltageNumber,
                        // which shows a drop-down button outside viewer mode.
                        case ElectricBoardTypeSettingSecondaryItemType.FreeTextForGearingText:
                        case ElectricBoardTypeSettingSecondaryItemType.IndividualFreeText:
                        case ElectricBoardTypeSettingSecondaryItemType.FreeTextForMotorOutput:
                        case ElectricBoardTypeSettingSecondaryItemType.IndividualFreeNumber:
                            cell.CellContentPainting += GearingTextCell_CellContentPainting;
                            cell.CellIndividualAttribute += PropertyCell_CellIndividualAttribute;
                            cell.DropDownButtonClicked += GearingTextCell_DropDownButtonClicked;
                            break;
                        // The four load-capacity kinds are paint-only, and their column has no
                        // button to click.
                        case ElectricBoardTypeSettingSecondaryItemType.LoadCapacity:
                        case ElectricBoardTypeSettingSecondaryItemType.LoadCapacityOfBoardItemSum:
                        case ElectricBoardTypeSettingSecondaryItemType.LoadCapacityForTypeItem:
                        case ElectricBoardTypeSettingSecondaryItemType.LoadCapacityForTypeItemSum:
                            cell.CellContentPainting += LoadCapacityCell_CellContentPainting;
                            break;
                        // The individual load-capacity kinds use a separate painter from the plain
                        // kinds above, even though AddColumn builds both groups the same way.
                        case ElectricBoardTypeSettingSecondaryItemType.LoadCapacityIndividual:
                        case ElectricBoardTypeSettingSecondaryItemType.LoadCapacityIndividualOfBoardItemSum:
                        case ElectricBoardTypeSettingSecondaryItemType.LoadCapacityForTypeItemIndividual:
                        case ElectricBoardTypeSettingSecondaryItemType.LoadCapacityForTypeItemIndividualSum:
                            cell.CellContentPainting += LoadCapacityIndividualCell_CellContentPainting;
                            break;
                        // PartsCount is paint-only, and AddColumn makes its column read-only in
                        // every mode.
                        case ElectricBoardTypeSettingSecondaryItemType.PartsCount:
                            cell.CellContentPainting += PartsCountCell_CellContentPainting;
                            break;
                        // Parts code and parts item name reuse the free-text drop-down handler,
                        // each with its own painter.
                        case ElectricBoardTypeSettingSecondaryItemType.PartsCode:
                            cell.CellContentPainting += PartsCodeCell_CellContentPainting;
                            cell.DropDownButtonClicked += FreeTextCell_DropDownButtonClicked;
                            break;
                        case ElectricBoardTypeSettingSecondaryItemType.PartsItemName:
                            cell.CellContentPainting += PartsItemNameCell_CellContentPainting;
                            cell.DropDownButtonClicked += FreeTextCell_DropDownButtonClicked;
                            break;

                        // These two types share one painter and one drop-down handler, and
                        // ClearCell clears both through SetOpeRatedOrMaxCurrentIndividual.
                        case ElectricBoardTypeSettingSecondaryItemType.OpeRatedOrMaxCurrent:
                        case ElectricBoardTypeSettingSecondaryItemType.OpeCurrentValue:
                            cell.CellContentPainting += OpeRatedOrMaxCurrentIndividualCell_CellContentPainting;
                            cell.DropDownButtonClicked += OpeRatedOrMaxCurrentIndividualCell_DropDownButtonClicked;
                            break;
                        // These four summed or derived values share one painter and get no click
                        // handler.
                        case ElectricBoardTypeSettingSecondaryItemType.OpeRatedOrMaxCurrentAllSum:
                        case ElectricBoardTypeSettingSecondaryItemType.DetectorAmount:
                        case ElectricBoardTypeSettingSecondaryItemType.MaxOverCurrentWaveSignal:
                        case ElectricBoardTypeSettingSecondaryItemType.MinimumCurrentRelayOperation:
                            cell.CellContentPainting += OpeRatedOrMaxCurrentAllSumCell_CellContentPainting;
                            break;
                        // These three types share the circuit-number list painter, and AddColumn
                        // makes their columns read-only in every mode.
                        case ElectricBoardTypeSettingSecondaryItemType.CircuitNumberSubscriptList:
                        case ElectricBoardTypeSettingSecondaryItemType.DpeDecameter:
                        case ElectricBoardTypeSettingSecondaryItemType.VoltageSignalNumber:
                            cell.CellContentPainting += CircuitNumberSubscriptListCell_CellContentPainting;
                            break;
                        // 自動転換開閉器-2S | 太陽光発電用開閉器-34S | 太陽光発電用開閉器-35S | 太陽光発電用開閉器-34E | 太陽光発電用開閉器-35E
                        case ElectricBoardTypeSettingSecondaryItemType.PhotovoltaicAutomaticTransferSwitch2S:
                        case ElectricBoardTypeSettingSecondaryItemType.PhotovoltaicSwitch34S:
                        case ElectricBoardTypeSettingSecondaryItemType.PhotovoltaicSwitch35SDc:
                        case ElectricBoardTypeSettingSecondaryItemType.PhotovoltaicSwitch34E:
                        case ElectricBoardTypeSettingSecondaryItemType.PhotovoltaicSwitch35E:
                            // All five switch types share the main-line management painter and get
                            // no click handler.
                            cell.CellContentPainting += MainLineManagementCell_CellContentPainting;
                            break;
                        // The SystemDiagramInfo column is read-only but always shows a drop-down
                        // button, even in viewer mode, so this handler is attached to a button the
                        // user can always press.
                        case ElectricBoardTypeSettingSecondaryItemType.SystemDiagramInfo:
                            cell.DropDownButtonClicked += SystemDiagramCell_DropDownButtonClicked;
                            cell.CellContentPainting += SystemDiagramCell_CellContentPainting;
                            break;
                    }
                }
                else if (cellObj is DataGridViewCustomComboBoxCell comboBoxCell)
                {
                    // Only combo box cells of a CircuitType column are wired, and any other combo
                    // box cell is left as it is.
                    var itemInfo =
                        dataGridView.Columns[cellObj.ColumnIndex].Tag as ElectricBoardTypeSettingSecondaryItemInfo;
                    if (itemInfo != null && itemInfo.ItemType == ElectricBoardTypeSettingSecondaryItemType.CircuitType)
                    {
                        // Both combo box handlers are attached with "+=", like the text-cell
                        // handlers above.
                        comboBoxCell.DrawItem += CircuitTypeCell_DrawItem;
                        comboBoxCell.DropDown += CircuitTypeCell_DropDown;
                        // Circuit-type cells start as None, matching the value ClearCell restores.
                        comboBoxCell.Value = ElectricCircuitType.None;
                    }
                }
            }
        }

        /// <summary>
        /// Rows.Add with no arguments appends one empty row and returns its index. That index is
        /// returned so the caller can fill the row after SetCells has wired it.
        /// </summary>
        private int AddRow()
        {
            var index = dataGridView.Rows.Add();
            SetCells(dataGridView.Rows[index]);

            return index;
        }

        /// <summary>
        /// The rows from index on move down by one. ClearCell pairs grid rows with
        /// BoardManagementSecondaryTable.Rows by index, so the secondary table has to get a row at
        /// the same index.
        /// </summary>
        private void InsertRow(int index)
        {
            dataGridView.Rows.Insert(index, 1);
            SetCells(dataGridView.Rows[index]);
        }

        /// <summary>
        /// isSwitchBoardType matters only for FreeTextForVoltage columns. The return value is the
        /// new column's index, the last one, because Columns.Add appends: with three columns
        /// present, the new column gets index 3.
        /// </summary>
        private int AddColumn(ElectricBoardTypeSettingSecondaryItemInfo itemInfo, [MarshalAs(UnmanagedType.U1)] bool isSwitchBoardType)
        {
            // Each item type decides here which cell editor its column gets and whether it is
            // read-only. In viewer mode, editing columns become read-only and their buttons are
            // hidden.
            DataGridViewColumn column;
            // Starts false, so the LinkItem, FreeTextForVoltage, CircuitType, LinkItemVoid and
            // default columns never join DragAutoFillDisableColumns.
            bool dragAutoFillEnable = false;

            switch (itemInfo.ItemType)
            {
                case ElectricBoardTypeSettingSecondaryItemType.LinkItem:
                    // ShowImageButton and ReadOnly are set to opposite values. Outside viewer mode
                    // the column is editable and shows the HyperLinkEdit button, and in viewer
                    // mode it is read-only with the button hidden.
                    var customTextColumn = new DataGridViewCustomTextColumn
                    {
                        ButtonImageKey = "HyperLinkEdit",
                        ShowImageButton = !viewerMode,
                        ReadOnly = viewerMode
                    };
                    column = customTextColumn;
                    break;

                case ElectricBoardTypeSettingSecondaryItemType.FreeTextForVoltage:
                    // ReadOnly follows viewerMode for both board kinds, and only the button
                    // differs: an image button for a switch board, a drop-down button for any
                    // other board.
                    var circuitNumberSubscriptKeyColumn = new DataGridViewCustomTextColumn {ReadOnly = viewerMode};

                    if (isSwitchBoardType)
                    {
                        circuitNumberSubscriptKeyColumn.ButtonImageKey = "HyperLinkEdit";
                        circuitNumberSubscriptKeyColumn.ShowImageButton = !viewerMode;
                    }
                    else
                    {
                        circuitNumberSubscriptKeyColumn.ShowDropDownButton = !viewerMode;
                    }

                    column = circuitNumberSubscriptKeyColumn;
                    break;

                case ElectricBoardTypeSettingSecondaryItemType.CircuitType:
                    // A combo box column gives its rows combo box cells, which is what SetCells
                    // checks before attaching the circuit-type handlers.
                    var circuitTypeColumn = new DataGridViewCustomComboBoxColumn {ReadOnly = viewerMode};

                    column = circuitTypeColumn;
                    break;

                case ElectricBoardTypeSettingSecondaryItemType.LinkItemVoid:
                    // No button is set, so the column offers only typing, and only outside viewer
                    // mode.
                    var linkItemVoidColumn = new DataGridViewCustomTextColumn {ReadOnly = viewerMode};

                    column = linkItemVoidColumn;
                    break;

                case ElectricBoardTypeSettingSecondaryItemType.VoltageNumber:
                case ElectricBoardTypeSettingSecondaryItemType.FreeTextForGearingText:
                case ElectricBoardTypeSettingSecondaryItemType.IndividualFreeText:
                case ElectricBoardTypeSettingSecondaryItemType.FreeTextForMotorOutput:
                case ElectricBoardTypeSettingSecondaryItemType.IndividualFreeNumber:
                    // The drop-down button appears only outside viewer mode, the same rule the
                    // ReadOnly setting follows.
                    var baseTextForComboColumn = new DataGridViewCustomTextColumn {ReadOnly = viewerMode};

                    baseTextForComboColumn.ShowDropDownButton = !viewerMode;
                    dragAutoFillEnable = true;
                    column = baseTextForComboColumn;
                    break;

                case ElectricBoardTypeSettingSecondaryItemType.LoadCapacity:
                case ElectricBoardTypeSettingSecondaryItemType.LoadCapacityOfBoardItemSum:
                case ElectricBoardTypeSettingSecondaryItemType.LoadCapacityForTypeItem:
                case ElectricBoardTypeSettingSecondaryItemType.LoadCapacityForTypeItemSum:
                case ElectricBoardTypeSettingSecondaryItemType.LoadCapacityIndividual:
                case ElectricBoardTypeSettingSecondaryItemType.LoadCapacityIndividualOfBoardItemSum:
                case ElectricBoardTypeSettingSecondaryItemType.LoadCapacityForTypeItemIndividual:
                case ElectricBoardTypeSettingSecondaryItemType.LoadCapacityForTypeItemIndividualSum:
                case ElectricBoardTypeSettingSecondaryItemType.OpeRatedOrMaxCurrent:
                case ElectricBoardTypeSettingSecondaryItemType.OpeRatedOrMaxCurrentAllSum:
                case ElectricBoardTypeSettingSecondaryItemType.DetectorAmount:
                case ElectricBoardTypeSettingSecondaryItemType.OpeCurrentValue:
                case ElectricBoardTypeSettingSecondaryItemType.MaxOverCurrentWaveSignal:
                case ElectricBoardTypeSettingSecondaryItemType.MinimumCurrentRelayOperation:
                    // A plain text column with no button. Outside viewer mode its cells can be
                    // typed into directly.
                    var loadCapacityColumn = new DataGridViewCustomTextColumn {ReadOnly = viewerMode};
                    dragAutoFillEnable = true;
                    column = loadCapacityColumn;
                    break;

                case ElectricBoardTypeSettingSecondaryItemType.PartsCount:
                case ElectricBoardTypeSettingSecondaryItemType.CircuitNumberSubscriptList:
                case ElectricBoardTypeSettingSecondaryItemType.DpeDecameter:
                case ElectricBoardTypeSettingSecondaryItemType.VoltageSignalNumber:
                    // These columns are read-only even outside viewer mode. The cells show derived
                    // values, so the user never types into them.
                    var loadCapacityColumn1 = new DataGridViewCustomTextColumn {ReadOnly = true};
                    // These read-only columns are also added to DragAutoFillDisableColumns.
                    dragAutoFillEnable = true;
                    column = loadCapacityColumn1;
                    break;
                case ElectricBoardTypeSettingSecondaryItemType.PhotovoltaicAutomaticTransferSwitch2S:
                case ElectricBoardTypeSettingSecondaryItemType.PhotovoltaicSwitch34S:
                case ElectricBoardTypeSettingSecondaryItemType.PhotovoltaicSwitch35SDc:
                case ElectricBoardTypeSettingSecondaryItemType.PhotovoltaicSwitch34E:
                case ElectricBoardTypeSettingSecondaryItemType.PhotovoltaicSwitch35E:
                    dragAutoFillEnable = true;
                    // Unlike the other branches, this column keeps the column's default read-only
                    // setting and does not follow viewerMode.
                    column = new DataGridViewCustomTextColumn();
                    break;

                case ElectricBoardTypeSettingSecondaryItemType.SystemDiagramInfo:
                    // Both properties are fixed here and ignore viewerMode. The drop-down button
                    // is the only editing control the column offers, in viewer mode as well.
                    var systemDiagramCell = new DataGridViewCustomTextColumn
                    {
                        ReadOnly = true,
                        ShowDropDownButton = true
                    };
                    dragAutoFillEnable = true;
                    column = systemDiagramCell;
                    break;

                default:
                    // Every item type without its own case, FreeText and CircuitNumberSubscriptKey
                    // among them, gets a column whose drop-down button and writability follow
                    // viewerMode.
                    var linkItemCell = new DataGridViewCustomTextColumn {ReadOnly = viewerMode};

                    linkItemCell.ShowDropDownButton = !viewerMode;
                    column = linkItemCell;
                    break;
            }

            // The name comes from ItemId, so ItemId 12 gives "dataGridViewColumn.12". Two item
            // infos with the same ItemId produce columns with the same name.
            column.Name = "dataGridViewColumn." + itemInfo.ItemId;
            column.HeaderText = itemInfo.ItemTitle;
            // With sorting off, a header click can't reorder the grid rows, which keeps them in
            // step with BoardManagementSecondaryTable.Rows for ClearCell.
            column.SortMode = DataGridViewColumnSortMode.NotSortable;
            // The item info is stored in the column Tag. GetBoardItemInfo, SetCells and ClearCell
            // all read it back from there, so every added column must carry it.
            column.Tag = itemInfo;
            dataGridView.Columns.Add(column);

            // Columns marked here go into DragAutoFillDisableColumns, which means drag auto-fill
            // is switched off for them, whatever the local flag's name suggests.
            if (dragAutoFillEnable)
            {
                dataGridView.DragAutoFillDisableColumns.Add(column);
            }

            // Columns.Add appends, so the new column's index is ColumnCount - 1.
            return dataGridView.ColumnCount - 1;
        }

        /// <summary>
        /// This form works out the switch-board flag from the selected board and passes it to the
        /// two-argument AddColumn.
        /// </summary>
        private int AddColumn(ElectricBoardTypeSettingSecondaryItemInfo itemInfo)
        {
            // When the selected board can't be found, the column is built as if it were not a
            // switch board.
            var boardItem = boardManagementInfo.get_BoardItem(selectedBoardID);
            var isSwitchBoardType = false;
            if (boardItem != null)
            {
                isSwitchBoardType = boardItem.IsSwitchBoardType;
            }

            return AddColumn(itemInfo, isSwitchBoardType);
        }

        /// <summary>
        /// Returns false when nothing was touched: in viewer mode, for an index out of range, for a
        /// read-only cell without a drop-down button, on the new row, without a selected board
        /// item, when the row has no such cell, or when removal is refused. A true result doesn't
        /// prove the value changed, for example when RemoveCell returns false.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        private bool ClearCell(int columnIndex, int rowIndex, [MarshalAs(UnmanagedType.U1)] bool removeItem)
        {
            // Viewer mode is checked before anything else, so no cell can be cleared in viewer
            // mode, whatever its column allows.
            if (viewerMode)
            {
                return false;
            }

            // Out-of-range indexes return false. With 5 rows, rowIndex 5 fails here, and a
            // negative column index fails as well.
            if (rowIndex >= 0 && rowIndex < dataGridView.RowCount && columnIndex >= 0 &&
                columnIndex < dataGridView.ColumnCount)
            {
                var cellObj = dataGridView.Rows[rowIndex].Cells[columnIndex];
                if (cellObj.ReadOnly)
                {
                    // This is a direct cast, not "as". A read-only cell of another type throws
                    // InvalidCastException here instead of reaching the null check.
                    var customTextCell = (DataGridViewCustomTextCell) cellObj;

                    if (customTextCell == null)
                    {
                        return false;
                    }

                    // A read-only cell goes on only when it shows a drop-down button, so read-only
                    // cells without one are never cleared.
                    if (!customTextCell.ShowDropDownButton)
                    {
                        return false;
                    }
                }

                // The grid's placeholder row for new entries has no matching secondary row, so
                // there is nothing to clear.
                if (cellObj.OwningRow.IsNewRow)
                {
                    return false;
                }

                // The board type chooses between the switch-board and distribution-board setters
                // below.
                var boardItem = boardManagementInfo.get_BoardItem(selectedBoardID);
                if (boardItem == null)
                {
                    return false;
                }

                // The grid rows and BoardManagementSecondaryTable.Rows are indexed in step. A row
                // that exists in one and not the other breaks this lookup.
                var secondaryRow = BoardManagementSecondaryTable.Rows[cellObj.RowIndex];
                var itemInfo = (ElectricBoardTypeSettingSecondaryItemInfo) dataGridView.Columns[cellObj.ColumnIndex].Tag;

                // The typed cases clear through a setter and don't touch cellObj.Value here. Only
                // the default branch removes the cell from the secondary row and resets the grid
                // value itself.
                switch (itemInfo.ItemType)
                {
                    case ElectricBoardTypeSettingSecondaryItemType.VoltageNumber:
                        // On a board that is neither a switch board nor a distribution board,
                        // nothing is cleared and the method still returns true.
                        if (boardItem.IsSwitchBoardType)
                        {
                            SetGearingTextForMainLineItem(secondaryRow, itemInfo, null);
                        }
                        else if (boardItem.IsDistributionBoardType)
                        {
                            // Passing -1.0 here, and to the other numeric setters below, means
                            // "cleared" rather than a real value.
                            SetVoltageForCircuitItem(secondaryRow, itemInfo, -1.0);
                        }

                        break;
                    case ElectricBoardTypeSettingSecondaryItemType.FreeTextForGearingText:
                        if (boardItem.IsSwitchBoardType)
                        {
                            SetGearingTextForMainLineItem(secondaryRow, itemInfo, null);
                        }
                        else if (boardItem.IsDistributionBoardType)
                        {
                            SetGearingTextForCircuitItem(secondaryRow, itemInfo, null);
                        }

                        break;

                    // Plain and individual load capacities are cleared through different setters,
                    // matching the separate painters SetCells gives them.
                    case ElectricBoardTypeSettingSecondaryItemType.LoadCapacity:
                    case ElectricBoardTypeSettingSecondaryItemType.LoadCapacityOfBoardItemSum:
                    case ElectricBoardTypeSettingSecondaryItemType.LoadCapacityForTypeItem:
                    case ElectricBoardTypeSettingSecondaryItemType.LoadCapacityForTypeItemSum:
                        SetLoadCapacity(secondaryRow, itemInfo, -1.0);
                        break;
                    case ElectricBoardTypeSettingSecondaryItemType.LoadCapacityIndividual:
                    case ElectricBoardTypeSettingSecondaryItemType.LoadCapacityIndividualOfBoardItemSum:
                    case ElectricBoardTypeSettingSecondaryItemType.LoadCapacityForTypeItemIndividual:
                    case ElectricBoardTypeSettingSecondaryItemType.LoadCapacityForTypeItemIndividualSum:
                        SetLoadCapacityIndividual(secondaryRow, itemInfo, -1.0);
                        break;

                    case ElectricBoardTypeSettingSecondaryItemType.OpeRatedOrMaxCurrent:
                    case ElectricBoardTypeSettingSecondaryItemType.OpeCurrentValue:
                        SetOpeRatedOrMaxCurrentIndividual(secondaryRow, itemInfo, -1.0);
                        break;
                    case ElectricBoardTypeSettingSecondaryItemType.IndividualFreeText:
                    case ElectricBoardTypeSettingSecondaryItemType.FreeTextForMotorOutput:
                        // This is cleared only on a distribution board. On a switch board the
                        // method returns true with nothing cleared.
                        if (boardItem.IsDistributionBoardType)
                        {
                            SetGearingTextForCircuitItem(secondaryRow, itemInfo, null);
                        }

                        break;
                    case ElectricBoardTypeSettingSecondaryItemType.OpeRatedOrMaxCurrentAllSum:
                    case ElectricBoardTypeSettingSecondaryItemType.DetectorAmount:
                    case ElectricBoardTypeSettingSecondaryItemType.MaxOverCurrentWaveSignal:
                    case ElectricBoardTypeSettingSecondaryItemType.MinimumCurrentRelayOperation:
                        SetOpeRatedOrMaxCurrentAllSum(secondaryRow, itemInfo, -1.0);
                        break;
                    case ElectricBoardTypeSettingSecondaryItemType.IndividualFreeNumber:
                        // This is cleared only on a switch board, the reverse of the case above.
                        if (boardItem.IsSwitchBoardType)
                        {
                            SetGearingTextForMainLineItem(secondaryRow, itemInfo, null);
                        }

                        break;
                    default:
                        // The secondary cell is found by ItemId. A row without that cell returns
                        // false and leaves the grid value as it is.
                        var secondaryItem = secondaryRow.get_Cell(itemInfo.ItemId);
                        if (secondaryItem == null)
                        {
                            return false;
                        }

                        if (secondaryItem is ElectricBoardManagementSecondaryTableMainLineItemCell mainLineItem)
                        {
                            var mainLineID = mainLineItem.MainLineID;
                            // A feeder-line cell can be removed only when the row allows it. When
                            // it does, the tree view moves to the line's parent board before the
                            // cell is removed.
                            if (secondaryRow.EnabledRemoveCellMainLine())
                            {
                                var baseItem = boardManagementInfo.get_MainLineItem(mainLineID);
                                if (baseItem != null)
                                {
                                    var parentBoardID = baseItem.ParentBoardID;
                                    // 0x80000000 is used as the "no board" ID. The tree moves to
                                    // the parent board only when one exists.
                                    if (parentBoardID != 0x80000000)
                                    {
                                        boardManagementPanel.TreeViewPanel.SetSelectedBoardID(parentBoardID, false);
                                    }
                                }
                            }
                            else
                            {
                                return false;
                            }
                        }
                        else if (secondaryItem is ElectricBoardManagementSecondaryTableBoardItemCell boardItemCell)
                        {
                            var boardItemID = boardItemCell.BoardID;
                            // The board linked by the cell is looked up so it can be checked with
                            // IsLinkEntity.
                            var item = boardManagementInfo.get_BoardItem(boardItemID);
                            // When no board is selected, a cell that links to a board entity can't
                            // be cleared.
                            if (selectedBoardID == 0x80000000 && item != null && item.IsLinkEntity())
                            {
                                return false;
                            }
                        }
                        else
                        {
                            // Cells that are neither a feeder line nor a board link are raised as
                            // an edit to an empty string before they are removed.
                            OnChangedCell("", cellObj, itemInfo);
                        }

                        // The list stays null unless the cell links a board while no board is
                        // selected. Only then are feeder lines removed after RemoveCell.
                        List<uint> savedMainLineIDs = null;
                        
                        // The feeder line IDs have to be collected before RemoveCell runs. After
                        // the cell is removed, the board link they hang off can no longer be
                        // walked.
                        if (cellObj.Value is ElectricBoardManagementSecondaryTableBoardItemCell && selectedBoardID == 0x80000000)
                        {
                            savedMainLineIDs = new List<uint>();
                            // The cast repeats the type test in the condition, and the helper adds
                            // every feeder-line ID it finds under that board to the list.
                            ClearCell_GetAllMainLineIDs(((ElectricBoardManagementSecondaryTableBoardItemCell) cellObj.Value).BoardID, savedMainLineIDs);
                        }
                        
                        // RemoveCell gets the caller's removeItem flag. When it returns false, the
                        // grid value and the feeder lines are left as they are, but the method
                        // still returns true.
                        if (secondaryRow.RemoveCell(itemInfo.ItemId, removeItem))
                        {
                            // This reads cellObj.Value, which is still the old value at this
                            // point. The value is only reset further down, so this branch has to
                            // run before the reset.
                            if (cellObj.Value is ElectricBoardManagementSecondaryTableMainLineItemCell)
                            {
                                var boardItemID = ((ElectricBoardManagementSecondaryTableMainLineItemCell) cellObj.Value).MainLineID;
                                var itemID = boardItem.ID;
                                // The feeder-line ID from the old value is passed on with the
                                // selected board's ID and the secondary row's own index.
                                ClearCell_PostProcessingByRemoveMainLineCell(secondaryRow.RowIndex, itemID, boardItemID);
                            }
                            else if (cellObj.Value is ElectricBoardManagementSecondaryTableBoardItemCell && savedMainLineIDs != null)
                            {
                                foreach (var mainLineID in savedMainLineIDs)
                                {
                                    // Each saved feeder line is removed one by one, only now that
                                    // RemoveCell has succeeded.
                                    mainLineManagementInfo.RemoveMainLines(mainLineID);
                                }
                            }
                            
                            // A circuit-type cell goes back to ElectricCircuitType.None rather
                            // than null, because its combo box needs a valid value. SetCells uses
                            // the same starting value.
                            if (itemInfo.ItemType == ElectricBoardTypeSettingSecondaryItemType.CircuitType)
                            {
                                cellObj.Value = ElectricCircuitType.None;
                            }
                            else
                            {
                                cellObj.Value = null;
                            }
                        }

                        break;
                }

                // Every case that gets this far returns true, including the typed cases whose
                // board kind matched no branch.
                return true;
            }

            return false;
        }

        [return: MarshalAs(UnmanagedType.U1)]
        private bool ClearCell(int columnIndex, int rowIndex)
        {
            // This is the plain clear, with removeItem false.
            var result = ClearCell(columnIndex, rowIndex, false);
            // The result is passed through as is, so the same false cases apply as in the
            // three-argument form.
            return result;
        }

        #endregion
    }
}
