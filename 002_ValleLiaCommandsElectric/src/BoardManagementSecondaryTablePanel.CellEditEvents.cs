/*
 * Handles cell events on the secondary table grid: end of edit, right-click, double-click,
 * tooltips and display formatting. At end of edit, DataGridView_CellEndEdit first checks whether
 * the edit is a rename of an existing main line, board or circuit (picked by the type of
 * editingTableCell). Otherwise it passes non-empty text to DataGridView_CellEndEdit_AddData, which
 * switches on the column's item type to create items or store values in the table row. Both paths
 * then refresh the tree view or the sum label, reselect the classification and board, clear
 * editingTableCell and call BackupBoardManagementInfo.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Windows.Forms;
using static ValleLia.Application;
using ValleLia.Forms.Controls;
using ValleLia.Entities;
using ValleLia.Entities.Drawing;
using ValleLia.Tools;
using ValleLia.Math;

namespace ValleLia.Commands.Electric
{
	public partial class BoardManagementSecondaryTablePanel : UserControl
	{
		private void DataGridView_CellEndEdit(object sender, DataGridViewCellEventArgs e)
		{
			// Each guard returns on header indices (-1) or indices past the grid's current size,
			// so the row and cell lookups below cannot go out of range.
			if (e.ColumnIndex < 0) return;

			int columnCount = this.dataGridView.ColumnCount;
			if (e.ColumnIndex >= columnCount) return;

			if (e.RowIndex < 0) return;

			int rowCount = this.dataGridView.RowCount;
			if (e.RowIndex >= rowCount) return;

			// Edits are dropped when the selected board or the current secondary table cannot be
			// resolved; later steps need both.
			ElectricBoardManagementInfoBoardItem boardItem = this.boardManagementInfo.get_BoardItem(this.selectedBoardID);
			if (boardItem == null) return;

			ElectricBoardManagementSecondaryTable boardManagementSecondaryTable = this.BoardManagementSecondaryTable;
			if (boardManagementSecondaryTable == null) return;

			DataGridViewCell cell = this.dataGridView.Rows[e.RowIndex].Cells[e.ColumnIndex];
			// The column Tag must hold an ElectricBoardTypeSettingSecondaryItemInfo, because this
			// is a hard cast; its ItemType picks the branch in the add path.
			ElectricBoardTypeSettingSecondaryItemInfo itemInfo = (ElectricBoardTypeSettingSecondaryItemInfo)dataGridView.Columns[cell.ColumnIndex].Tag;
			string newCircuitName = null;

			// editingTableCell holds the table cell object this edit concerns, and its runtime
			// type picks the branch. A main line cell, board cell or circuit cell means a rename
			// of an existing item; anything else is a plain value entry.
			if (typeof(ElectricBoardManagementSecondaryTableMainLineItemCell).IsInstanceOfType(this.editingTableCell))
			{
				ElectricBoardManagementInfoMainLineItem mainLineItem = this.boardManagementInfo.get_MainLineItem(((ElectricBoardManagementSecondaryTableMainLineItemCell)this.editingTableCell).MainLineID);
				if (mainLineItem != null)
				{
					// The duplicate check runs only when the text differs from the current name,
					// so confirming "M1" on main line "M1" passes. Renaming to a name another main
					// line already uses shows an error and leaves the item as it was.
					if ((!string.Equals(mainLineItem.Name, cell.Value as string)) && this.boardManagementInfo.ContainsMainLineItem(cell.Value as string))
					{
						ValleLia.Application.MessageBox.ShowError("There is a main line with the same name.", "Board management");
					}
					else
					{
						// Empty text keeps the old name, but the tree node is still refreshed.
						if (!string.IsNullOrEmpty(cell.Value as string)) mainLineItem.Name = cell.Value.ToString();
						uint mainLineID = mainLineItem.ID;
						boardManagementPanel.TreeViewPanel.UpdateMainLineNode(mainLineID);
					}
				}
				// The grid cell gets the table cell object back in place of the typed text,
				// whether or not the rename was accepted.
				cell.Value = this.editingTableCell;
			}
			else if (typeof(ElectricBoardManagementSecondaryTableBoardItemCell).IsInstanceOfType(this.editingTableCell))
			{
				ElectricBoardManagementInfoBoardItem boardItemEditing = this.boardManagementInfo.get_BoardItem(((ElectricBoardManagementSecondaryTableBoardItemCell)this.editingTableCell).BoardID);
				if (boardItemEditing != null)
				{
					if (!string.IsNullOrEmpty(cell.Value as string))
					{
						// The old name is captured before the rename so the child circuits can
						// record it.
						string boardName = boardItemEditing.Name;
						boardItemEditing.Name = cell.Value.ToString();

						// Only distribution boards pass the old name to their circuits. Each child
						// circuit ID returned by GetChildCircuitIDs gets BackupParentBoardName set
						// to the pre-rename name. The enumerator is disposed in finally, as a
						// foreach would do.
						if (boardItemEditing.IsDistributionBoardType)
						{
							IEnumerator<uint> enumerator = boardItemEditing.GetChildCircuitIDs().GetEnumerator();
							try
							{
								while (enumerator.MoveNext())
								{
									uint circuitID = enumerator.Current;
									boardManagementInfo.get_CircuitItem(circuitID).BackupParentBoardName = boardName;
								}
							}
							finally
							{
								if (enumerator != null)
								{
									enumerator.Dispose();
								}
							}
						}
					}
					// The tree node is refreshed even when empty text left the name unchanged.
					uint boardID = boardItemEditing.ID;
					boardManagementPanel.TreeViewPanel.UpdateBoardNode(boardID);
				}
				cell.Value = this.editingTableCell;
			}
			else if (typeof(ElectricBoardManagementSecondaryTableCircuitItemCell).IsInstanceOfType(this.editingTableCell))
			{
				ElectricBoardManagementInfoCircuitItem circuitItem = this.boardManagementInfo.get_CircuitItem(((ElectricBoardManagementSecondaryTableCircuitItemCell)this.editingTableCell).CircuitID);
				if (circuitItem != null)
				{
					// Empty text does not rename the circuit; the grid cell is cleared through
					// ClearCell instead.
					if (!string.IsNullOrEmpty(cell.Value as string))
					{
						newCircuitName = null;
						// BackupName is set only when a default circuit name exists and the
						// circuit has placed machine entities. If the default differs from the
						// typed name, the user is asked whether the placed elements should be
						// renumbered: Yes stores the default name as BackupName and No stores "".
						// If they are equal, BackupName becomes "". In all other cases BackupName
						// keeps its value.
						if (boardManagementPanel.TryGetDefaultCircuitName(circuitItem.ID, out newCircuitName) && circuitItem.MachineEntityList.Count != 0)
						{
							if (!StringConvert.IsEqualString(newCircuitName, cell.Value.ToString()))
							{
								if (ValleLia.Application.MessageBox.ShowInformationYesNo("Do you want to change the circuit number of the element placed in the drawing?", "Board management") == DialogResult.Yes)
								{
									circuitItem.BackupName = newCircuitName;
								}
								else
								{
									circuitItem.BackupName = "";
								}
							}
							else
							{
								circuitItem.BackupName = "";
							}
						}
						// The name is set after BackupName is decided, and then the grid cell is
						// restored to the table cell object.
						circuitItem.Name = cell.Value.ToString();
						cell.Value = this.editingTableCell;
						uint circuitID = circuitItem.ID;
						boardManagementPanel.TreeViewPanel.UpdateCircuitNode(circuitID);
					}
					else
					{
						ClearCell(cell.ColumnIndex, cell.RowIndex);
					}
					// Load totals may depend on circuit contents, so the sum label is refreshed
					// after both rename and clear.
					UpdateLoadCapacityAllSumLabel();
				}
			}
			else
			{
				// OnChangedCell runs for CircuitType on any text, including empty. For
				// BreakingCapacity it runs only when text was entered.
				if (itemInfo.ItemType == ElectricBoardTypeSettingSecondaryItemType.CircuitType
					|| (itemInfo.ItemType == ElectricBoardTypeSettingSecondaryItemType.BreakingCapacity && !string.IsNullOrEmpty(cell.Value as string)))
					OnChangedCell(cell.Value, cell, itemInfo);

				// Non-empty text goes to the add path; empty text clears the cell's stored value.
				if (!string.IsNullOrEmpty(cell.Value as string))
					DataGridView_CellEndEdit_AddData(cell, boardManagementSecondaryTable,
						itemInfo, boardItem, e.RowIndex, e.ColumnIndex);
				else
					ClearCell(e.ColumnIndex, e.RowIndex);
			}

			// The classification and board selections are pushed back to ClassificationPanel from
			// this panel's own fields, so that panel again shows the board being edited after any
			// tree updates above.
			uint afterSelectedBoardClassificationID = this.boardClassificationID;
			this.boardManagementPanel.ClassificationPanel.SetSelectedBoardClassificationID(afterSelectedBoardClassificationID);
			uint afterSelectedBoardID = this.selectedBoardID;
			this.boardManagementPanel.ClassificationPanel.SetSelectedBoardID(afterSelectedBoardID, false);

			// editingTableCell is cleared so the next edit cannot pick a branch from a stale
			// object. BackupBoardManagementInfo then runs for every edit that got past the guards.
			this.editingTableCell = null;
			boardManagementPanel.BackupBoardManagementInfo();
		}

        /// <summary>
        /// Stores a non-empty entry for a plain cell, based on the column's item type. The caller
        /// only calls this with a non-empty string in cell.Value, so cell.Value.ToString() is safe
        /// in each case. Most cases end by setting cell.Value to the row's table cell object or to
        /// null, so the grid does not keep the raw typed text.
        /// </summary>
        private void DataGridView_CellEndEdit_AddData(

            DataGridViewCell cell,

            ElectricBoardManagementSecondaryTable boardManagementSecondaryTable,

            ElectricBoardTypeSettingSecondaryItemInfo itemInfo,

            ElectricBoardManagementInfoBoardItem boardItem,

            int rowIndex, int columnIndex)
		{
			switch (itemInfo.ItemType)
			{
				case ElectricBoardTypeSettingSecondaryItemType.MainLine:
					{
						ElectricBoardTypeSettingSecondaryItemInfo itemInfo2 = itemInfo;
						ElectricBoardManagementSecondaryTableRow row = boardManagementSecondaryTable.Rows[cell.RowIndex];
						
						string mainLineName = cell.Value.ToString();

						// An existing main line name is rejected and the cell emptied before
						// anything is created.
						if (boardManagementInfo.ContainsMainLineItem(mainLineName))
						{
							ValleLia.Application.MessageBox.ShowError("There is a main line with the same name.", "Board management");
							cell.Value = null;
							return;
						}
						var newMainLineID = boardManagementInfo.AddMainLineItem(mainLineName);
						row.SetCellMainLine(itemInfo2.ItemId, newMainLineID);
						// A new main line on a switchboard that is not the root board is also
						// registered in mainLineManagementInfo.
						if (boardItem.IsSwitchBoardType && !boardItem.IsRootBoard)
						{
							// interval counts the new row plus the rows below it until the next
							// row that has a main line. Example: new line at row 2 of 6, rows 3
							// and 4 have none, row 5 has one; i=3 makes 2, i=4 makes 3, i=5
							// breaks, so interval is 3.
							int interval = 1;
							for (int i = cell.RowIndex + 1; i < boardManagementSecondaryTable.Rows.Count; ++i)
							{
								uint existingMainLineID = default;
								if (boardManagementSecondaryTable.Rows[i].TryGetMainLineID(ref existingMainLineID)) break;
								interval++;
							}

							bool branchesMoved = false;
							uint parentMainLineID = 0;
							// If the row above belongs to a parent main line at branch index k,
							// the interval branches from k+1 onward are moved under the new main
							// line. Example: k=4 and interval 3 moves three branches starting at
							// index 5. Without such a parent row, the new main line is added with
							// interval branches.
							if (cell.RowIndex >= 1)
							{
								var prevRow = boardManagementSecondaryTable.Rows[cell.RowIndex - 1];
								int branchIndex = default;
								if (prevRow.TryGetParentMainLineID(ref parentMainLineID, ref branchIndex))
								{
									ElectricMainLineManagementInfo instance = this.mainLineManagementInfo;
									uint parentBoardID = boardItem.ID;
									int nextBranchIndex = branchIndex + 1;
									instance.MoveBranches(parentBoardID, parentMainLineID, nextBranchIndex, interval, parentBoardID, newMainLineID);
									branchesMoved = true;
								}
							}
							if (!branchesMoved)
							{
								ElectricMainLineManagementInfo instance2 = mainLineManagementInfo;
								uint parentBoardID2 = boardItem.ID;
								uint mainLineID = newMainLineID;
								instance2.AddMainLine(parentBoardID2, mainLineID, interval);
							}
						}

						// The grid cell is replaced by the table cell object that SetCellMainLine
						// created, if the row reports one.
						ElectricBoardManagementSecondaryTableCell tempGetCell = null;
						if (row.TryGetCell(itemInfo2.ItemId, ref tempGetCell))
							cell.Value = tempGetCell;

						// The tree is rebuilt before the expand and select calls so the new main
						// line's node exists when they run.
						this.boardManagementPanel.UpdateTreeView();
						this.boardManagementPanel.TreeViewPanel.ExpandMainLine(newMainLineID);
						boardManagementPanel.TreeViewPanel.SetSelectedMainLineID(newMainLineID, false);
						UpdateLoadCapacityAllSumLabel();
					}
					break;
				case ElectricBoardTypeSettingSecondaryItemType.CircuitNumber:
					{
						ElectricBoardTypeSettingSecondaryItemInfo itemInfo2 = itemInfo;
						ElectricBoardManagementSecondaryTableRow row = boardManagementSecondaryTable.Rows[cell.RowIndex];
						var circuitName = cell.Value.ToString();
						// The circuit is added under the typed name with no duplicate check,
						// unlike main lines.
						var newCircuitID = boardManagementInfo.AddCircuitItem(circuitName);
						row.SetCellCircuit(itemInfo2.ItemId, newCircuitID);

						ElectricBoardManagementSecondaryTableCell tempcGetCell = null;
						if (row.TryGetCell(itemInfo2.ItemId, ref tempcGetCell))
							cell.Value = tempcGetCell;

						// As with main lines, the tree is rebuilt first so ExpandCircuit and
						// SetSelectedCircuitID can find the new node.
						this.boardManagementPanel.UpdateTreeView();
						boardManagementPanel.TreeViewPanel.ExpandCircuit(newCircuitID);
						boardManagementPanel.TreeViewPanel.SetSelectedCircuitID(newCircuitID, false);
						UpdateLoadCapacityAllSumLabel();
					}
					break;
				case ElectricBoardTypeSettingSecondaryItemType.BoardName:
					{
						ElectricBoardTypeSettingSecondaryItemInfo itemInfo2 = itemInfo;
						ElectricBoardManagementSecondaryTableRow row = boardManagementSecondaryTable.Rows[cell.RowIndex];

						// On a switchboard the entry creates a new board only when the row allows
						// a board cell; otherwise the text is stored as plain cell text.
						if (boardItem.IsSwitchBoardType)
						{
							if (row.EnabledSetCellBoard())
							{
								// The dialog is prefilled with the typed name and the last used
								// classification, and the user can change both before confirming.
								BoardManagementBoardEditDialog dialog = new BoardManagementBoardEditDialog(this.boardManagementInfo, true, false);
								dialog.BoardName = cell.Value.ToString();
								dialog.BoardClassificationID = boardManagementPanel.LastSelectedAddBoardClassificationID;
								if (ModalDialog.Show(dialog) == DialogResult.OK)
								{
									// The board is created from the dialog's values, not the typed
									// text, so names changed in the dialog take effect.
									var newBoardID = boardManagementInfo.AddBoardItem(dialog.BoardName, dialog.BoardClassificationID);
									row.SetCellBoard(itemInfo2.ItemId, newBoardID);

									ElectricBoardManagementSecondaryTableCell tempcGetCell = null;
									if (row.TryGetCell(itemInfo2.ItemId, ref tempcGetCell))
										cell.Value = tempcGetCell;

									this.boardManagementPanel.UpdateTreeView();
									// After the rebuild, the new board's parent main line and the
									// board itself are expanded in the tree.
									ElectricBoardManagementInfoBoardItem addedBoard = boardManagementInfo.get_BoardItem(newBoardID);
									if (addedBoard != null)
									{
										uint parentMainLineID = addedBoard.ParentMainLineID;
										boardManagementPanel.TreeViewPanel.ExpandMainLine(parentMainLineID);
										uint addedBoardID = addedBoard.ID;
										boardManagementPanel.TreeViewPanel.ExpandBoard(addedBoardID);
									}
								}
								else
								{
									// Cancel empties the cell, and no board is created.
									cell.Value = null;
								}
								// The classification picked in the dialog is remembered even on
								// cancel and becomes the default for the next added board.
								boardManagementPanel.LastSelectedAddBoardClassificationID = dialog.BoardClassificationID;
							}
							else
							{
								row.SetCellText(itemInfo2.ItemId, cell.Value.ToString());
							}
							break;
						}
						else
						{
							string boardName = cell.Value.ToString();
							ElectricBoardManagementSecondaryTableCell tempRowCell = null;

							// On a distribution board, when the row has no stored cell for this
							// item yet and the entry equals the name derived by
							// GetAutoLoadNameByDistributionBoard, nothing is stored. Retyping the
							// automatic value therefore leaves the item unset.
							if (!string.IsNullOrEmpty(boardName)
								&& !boardManagementSecondaryTable.Rows[rowIndex].TryGetCell(itemInfo.ItemId, ref tempRowCell))
							{
								string autoLoadName = GetAutoLoadNameByDistributionBoard(cell.RowIndex);
								if (boardName == autoLoadName)
								{
									cell.Value = null;
									break;
								}
							}
							boardManagementSecondaryTable.Rows[rowIndex].SetCellText(itemInfo.ItemId, boardName);

							// The history key is "Cmd.BoardManagement.TextHistory." + type name +
							// "." + item title. Example: type "TypeA" and title "Name" give
							// "Cmd.BoardManagement.TextHistory.TypeA.Name". cell.Value still holds
							// the typed text here.
							string transString = ".";
							DropDownFormPinList.AddParameter(
								"Cmd.BoardManagement.TextHistory." + boardItem.BoardTypeSettingTypeInfo.TypeName + transString +
								itemInfo.ItemTitle, cell.Value.ToString());

							break;
						}
					}
				case ElectricBoardTypeSettingSecondaryItemType.Manufacturer:
				case ElectricBoardTypeSettingSecondaryItemType.GearItem:
				case ElectricBoardTypeSettingSecondaryItemType.CardPartsItemPartsCode:
				case ElectricBoardTypeSettingSecondaryItemType.CardPartsItemPartsItemName:
					{
						ElectricBoardTypeSettingSecondaryItemInfo itemInfo2 = itemInfo;
						ElectricBoardManagementSecondaryTableRow row = boardManagementSecondaryTable.Rows[cell.RowIndex];

						string cellText = cell.Value.ToString();
						// Switchboard rows store the text on the main line item and distribution
						// board rows on the circuit item. A board of neither type stores nothing,
						// but the cell is still emptied below.
						if (boardItem.IsSwitchBoardType)
						{
							SetGearingTextForMainLineItem(row, itemInfo2, cellText);

							string transString = ".";
							DropDownFormPinList.AddParameter(
								"Cmd.BoardManagement.TextHistory." + boardItem.BoardTypeSettingTypeInfo.TypeName + transString +
								itemInfo.ItemTitle, cellText);
						}
						else if (boardItem.IsDistributionBoardType)
						{
							bool isAutoValue = false;
							// isAutoValue is filled by GetGearingTextsByItem, and the current
							// texts are joined with commas for comparison with the entry.
							var currentTexts = GetGearingTextsByItem(itemInfo2, rowIndex, ref isAutoValue);
							string displayText = ElectricBoardManagementInfo.CreateDisplayTextCommaSeparated(currentTexts);
							// Skip the write only when isAutoValue is set and the comma-joined
							// current texts equal the entry, so entering the displayed value again
							// changes nothing.
							if (!(isAutoValue && displayText == cellText))
							{
								SetGearingTextForCircuitItem(row, itemInfo2, cellText);

								string transString = ".";
								DropDownFormPinList.AddParameter(
									"Cmd.BoardManagement.TextHistory." + boardItem.BoardTypeSettingTypeInfo.TypeName + transString +
									itemInfo.ItemTitle, cellText);
							}
						}

						// The grid cell is emptied; the stored text is held in the row.
						cell.Value = null;
						break;
					}
				case ElectricBoardTypeSettingSecondaryItemType.Voltage:
					{
						ElectricBoardTypeSettingSecondaryItemInfo itemInfo2 = itemInfo;
						ElectricBoardManagementSecondaryTableRow row = boardManagementSecondaryTable.Rows[cell.RowIndex];
						var cellText = cell.Value.ToString();
						if (boardItem.IsSwitchBoardType)
						{
							SetGearingTextForMainLineItem(row, itemInfo2, cellText);

							string transString = ".";
							DropDownFormPinList.AddParameter(
								"Cmd.BoardManagement.TextHistory." + boardItem.BoardTypeSettingTypeInfo.TypeName + transString +
								itemInfo.ItemTitle, cellText);
						}
						else if (boardItem.IsDistributionBoardType)
						{
							// The entry must parse as a non-negative double with double.Parse.
							// Text such as "abc" or "-5" stores nothing, but the cell is still
							// emptied below.
							bool canBeMissed = false;
							double doubleEvaluation = 0;
							try
							{
								doubleEvaluation = double.Parse(cellText);
								if (doubleEvaluation < 0) canBeMissed = true;
							}
							catch (Exception)
							{
								// cannot be evaluated
								canBeMissed = true;
							}
							if (!canBeMissed)
							{
								bool isAutoValue = false;
								var currentVoltages = GetVoltagesByItem(itemInfo2, rowIndex, ref isAutoValue);
								// A write happens unless there is exactly one current voltage
								// equal to the entry. Example: current [200, 400] with entry 200
								// writes, and current [200] with entry 200 does not.
								if (currentVoltages.Count != 1 ||
									(currentVoltages.Count == 1 && currentVoltages[0] != doubleEvaluation))
								{
									SetVoltageForCircuitItem(row, itemInfo2, doubleEvaluation);

									string transString = ".";
									DropDownFormPinList.AddParameter(
										"Cmd.BoardManagement.TextHistory." + boardItem.BoardTypeSettingTypeInfo.TypeName + transString +
										itemInfo.ItemTitle, cellText);
								}
							}
						}
						cell.Value = null;
						break;
					}
				// Total-value columns: the entry must be a non-negative double. A failed parse or
				// a negative value writes nothing, but the cell is still cleared and the sum label
				// refreshed.
				case ElectricBoardTypeSettingSecondaryItemType.LoadCapacityAll:
				case ElectricBoardTypeSettingSecondaryItemType.MachineLoadCapacityAll:
				case ElectricBoardTypeSettingSecondaryItemType.InputCapacityAll:
				case ElectricBoardTypeSettingSecondaryItemType.MachineInputCapacityAll:
				case ElectricBoardTypeSettingSecondaryItemType.OpeRatedOrMaxCurrentAll:
				case ElectricBoardTypeSettingSecondaryItemType.MachineOpeRatedOrMaxCurrentAll:
				case ElectricBoardTypeSettingSecondaryItemType.MaxCurrentAll:
				case ElectricBoardTypeSettingSecondaryItemType.MachineMaxCurrentAll:
					{
						bool minus = false;
						double doubleEvaluation = 0;
						try
						{
							doubleEvaluation = double.Parse(cell.Value.ToString());
							if (doubleEvaluation < 0) minus = true;
						}
						catch (Exception)
						{
							minus = true;
						}
						if (!minus)
						{
							ElectricBoardTypeSettingSecondaryItemInfo itemInfo2 = itemInfo;

							// The entry is rounded with Calc.Round to 3 places before the
							// comparison, so the compare and the stored value use the same number.
							doubleEvaluation = Calc.Round(doubleEvaluation, 3);

							bool enabledOpeRatedOrMaxCurrentAll;
							// Current and max-current total columns read and write through the
							// OpeRatedOrMaxCurrentAll sum methods, and all other total columns
							// through the load capacity methods.
							if (itemInfo.ItemType == ElectricBoardTypeSettingSecondaryItemType.MaxCurrentAll
								|| itemInfo.ItemType == ElectricBoardTypeSettingSecondaryItemType.OpeRatedOrMaxCurrentAll
								|| itemInfo.ItemType == ElectricBoardTypeSettingSecondaryItemType.MachineMaxCurrentAll
								|| itemInfo.ItemType == ElectricBoardTypeSettingSecondaryItemType.MachineOpeRatedOrMaxCurrentAll)
							{
								enabledOpeRatedOrMaxCurrentAll = true;
							}
							else
							{
								enabledOpeRatedOrMaxCurrentAll = false;
							}

							bool isAutoValue = false;
							double doubleValue;
							if (enabledOpeRatedOrMaxCurrentAll)
							{
								doubleValue = GetOpeRatedOrMaxCurrentAllSumByItem(itemInfo2, rowIndex, ref isAutoValue);
							}
							else
							{
								doubleValue = GetLoadCapacityByItem(itemInfo2, rowIndex, out isAutoValue);
							}

							// The value is written only when it differs from the present value, so
							// re-entering the displayed number changes nothing.
							if (doubleValue != doubleEvaluation)
							{
								if (enabledOpeRatedOrMaxCurrentAll)
								{
									SetOpeRatedOrMaxCurrentAllSum(
										boardManagementSecondaryTable.Rows[cell.RowIndex],
										itemInfo2, doubleEvaluation);
								}
								else
								{
									SetLoadCapacity(
										boardManagementSecondaryTable.Rows[cell.RowIndex],
										itemInfo2, doubleEvaluation);
								}
							}
						}
						cell.Value = null;
						UpdateLoadCapacityAllSumLabel();
						break;
					}
				// Per-item columns follow the same parse rule as the totals, but without rounding,
				// and they compare against a list of current values.
				case ElectricBoardTypeSettingSecondaryItemType.LoadCapacityIndividual:
				case ElectricBoardTypeSettingSecondaryItemType.MachineLoadCapacityIndividual:
				case ElectricBoardTypeSettingSecondaryItemType.InputCapacityIndividual:
				case ElectricBoardTypeSettingSecondaryItemType.MachineInputCapacityIndividual:
				case ElectricBoardTypeSettingSecondaryItemType.OpeRatedOrMaxCurrentIndividual:
				case ElectricBoardTypeSettingSecondaryItemType.MachineOpeRatedOrMaxCurrentIndividual:
					{
						bool minus = false;
						double doubleEvaluation = 0;
						try
						{
							doubleEvaluation = double.Parse(cell.Value.ToString());
							if (doubleEvaluation < 0) minus = true;
						}
						catch (Exception)
						{
							minus = true;
						}
						if (!minus)
						{
							ElectricBoardTypeSettingSecondaryItemInfo itemInfo2 = itemInfo;

							bool enabledOpeRatedOrMaxCurrentAll;
							if (itemInfo.ItemType == ElectricBoardTypeSettingSecondaryItemType.MachineOpeRatedOrMaxCurrentIndividual
								|| itemInfo.ItemType == ElectricBoardTypeSettingSecondaryItemType.OpeRatedOrMaxCurrentIndividual)
							{
								enabledOpeRatedOrMaxCurrentAll = true;
							}
							else
							{
								enabledOpeRatedOrMaxCurrentAll = false;
							}

							bool isAutoValue = false;
							IList<double> doubleValues;
							if (enabledOpeRatedOrMaxCurrentAll)
							{
								doubleValues = GetOpeRatedOrMaxCurrentIndividualByItem(itemInfo2, rowIndex, ref isAutoValue);
							}
							else
							{
								doubleValues = GetLoadCapacityIndividualsByItem(itemInfo2, rowIndex, ref isAutoValue);
							}
							// For the two machine capacity columns the current values are divided
							// by 1000 before comparison. Example: stored 2500 becomes 2.5, so an
							// entry of 2.5 counts as unchanged. The entry itself is passed to the
							// setters unscaled.
							if (itemInfo.ItemType == ElectricBoardTypeSettingSecondaryItemType.MachineLoadCapacityIndividual
								|| itemInfo.ItemType == ElectricBoardTypeSettingSecondaryItemType.MachineInputCapacityIndividual)
							{
								for (int i = 0; i < doubleValues.Count; i++)
								{
									doubleValues[i] = doubleValues[i] / 1000;
								}
							}

							// As with voltage, a write happens unless there is exactly one current
							// value equal to the entry. Two or more current values always cause a
							// write.
							if (doubleValues.Count != 1
								|| (doubleValues.Count == 1 && doubleValues[0] != doubleEvaluation))
							{
								if (enabledOpeRatedOrMaxCurrentAll)
								{
									SetOpeRatedOrMaxCurrentIndividual(
										boardManagementSecondaryTable.Rows[cell.RowIndex],
										itemInfo2, doubleEvaluation);
								}
								else
								{
									SetLoadCapacityIndividual(
										boardManagementSecondaryTable.Rows[cell.RowIndex],
										itemInfo2, doubleEvaluation);
								}
							}
						}
						cell.Value = null;
						UpdateLoadCapacityAllSumLabel();
						break;
					}
				case ElectricBoardTypeSettingSecondaryItemType.OpeningManufacturer:
					{
						string gearItemOpeningManufacturer = cell.Value.ToString();

						ElectricBoardManagementSecondaryTableCell tempRowCell = null;

						// Same rule as distribution board names: with no stored cell for the item,
						// an entry equal to the automatic parts code is ignored and the cell
						// emptied.
						if (!string.IsNullOrEmpty(gearItemOpeningManufacturer)
							&& !boardManagementSecondaryTable.Rows[rowIndex].TryGetCell(itemInfo.ItemId, ref tempRowCell))
						{
							string autoLoadCode = GetAutoPartsCodeByDistributionBoard(cell.RowIndex);
							if (gearItemOpeningManufacturer == autoLoadCode)
							{
								cell.Value = null;
								break;
							}
						}
						boardManagementSecondaryTable.Rows[rowIndex].SetCellText(itemInfo.ItemId, gearItemOpeningManufacturer);

						string transString = ".";
						DropDownFormPinList.AddParameter(
							"Cmd.BoardManagement.TextHistory." + boardItem.BoardTypeSettingTypeInfo.TypeName + transString +
							itemInfo.ItemTitle, cell.Value.ToString());

						break;
					}
				case ElectricBoardTypeSettingSecondaryItemType.OpeningItem:
					{
						string gearItemOpeningName = cell.Value.ToString();
						ElectricBoardManagementSecondaryTableCell tempRowCell = null;
						// Same rule for the opening item, compared against the automatic parts
						// item name.
						if (!string.IsNullOrEmpty(gearItemOpeningName)
							&& !boardManagementSecondaryTable.Rows[rowIndex].TryGetCell(itemInfo.ItemId, ref tempRowCell))
						{
							string autoLoadCode = GetAutoPartsItemNameByDistributionBoard(cell.RowIndex);
							if (gearItemOpeningName == autoLoadCode)
							{
								cell.Value = null;
								break;
							}
						}
						boardManagementSecondaryTable.Rows[rowIndex].SetCellText(itemInfo.ItemId, gearItemOpeningName);

						string transString = ".";
						DropDownFormPinList.AddParameter(
							"Cmd.BoardManagement.TextHistory." + boardItem.BoardTypeSettingTypeInfo.TypeName + transString +
							itemInfo.ItemTitle, cell.Value.ToString());

						break;
					}
				default:
					{
						// Other item types store the entry as plain row text. A breaking capacity
						// entry also refreshes the sum label.
						boardManagementSecondaryTable.Rows[rowIndex].SetCellText(itemInfo.ItemId, cell.Value.ToString());

						if (itemInfo.ItemType == ElectricBoardTypeSettingSecondaryItemType.BreakingCapacity)
							UpdateLoadCapacityAllSumLabel();
						break;
					}
			}

			// Text items fall into the default case above and are also recorded in the text
			// history under the same key format.
			if (itemInfo.ItemType == ElectricBoardTypeSettingSecondaryItemType.Text)
			{
				string transString = ".";
				DropDownFormPinList.AddParameter(
					"Cmd.BoardManagement.TextHistory." + boardItem.BoardTypeSettingTypeInfo.TypeName + transString +
					itemInfo.ItemTitle, cell.Value.ToString());
			}
		}

		/// <summary>
		/// On right-click this selects the clicked cell and, outside viewer mode, shows the table
		/// context menu after setting its items' enabled states. Other buttons do nothing.
		/// </summary>
		private void DataGridView_CellMouseDown(object sender, DataGridViewCellMouseEventArgs e)
		{
			if (e.ColumnIndex < 0) return;
			int columnCount = this.dataGridView.ColumnCount;
			if (e.ColumnIndex >= columnCount) return;
			if (e.RowIndex < 0) return;
			int rowCount = this.dataGridView.RowCount;
			if (e.RowIndex >= rowCount) return;

			if (e.Button == MouseButtons.Right)
			{
				var grid = this.dataGridView;

				// Clicking inside an existing selection keeps it, so context actions can apply to
				// several selected cells. Clicking outside it selects only the clicked cell.
				if (!this.dataGridView.Rows[e.RowIndex].Cells[e.ColumnIndex].Selected)
				{
					grid.ClearSelection();
					this.dataGridView.Rows[e.RowIndex].Cells[e.ColumnIndex].Selected = true;
					this.dataGridView.CurrentCell = grid.Rows[e.RowIndex].Cells[e.ColumnIndex];
				}

				if (!this.viewerMode)
				{
					// No context menu is shown while a cell editor is open.
					if (this.dataGridView.EditingControl != null) return;

					bool enabled = false;
					// The item selectBoapelreBexToolStripMenuItem is enabled when any selected
					// cell holds a board cell whose board reports IsLinkEntity; the loop stops at
					// the first such cell.
					var enumerator = (IEnumerator)this.dataGridView.SelectedCells.GetEnumerator();
					try
					{
						while (enumerator.MoveNext())
						{
							var currentSelectedCell = (DataGridViewCell)enumerator.Current;
							ElectricBoardManagementSecondaryTableBoardItemCell boardItemCell = currentSelectedCell.Value as ElectricBoardManagementSecondaryTableBoardItemCell;
							if (boardItemCell != null)
							{
								ElectricBoardManagementInfoBoardItem boardItem = this.boardManagementInfo.get_BoardItem(boardItemCell.BoardID);
								if (boardItem.IsLinkEntity())
								{
									enabled = true;
									break;
								}
							}
						}
					}
					finally
					{
						IDisposable disposableEnumerator = enumerator as IDisposable;
						if (disposableEnumerator != null) disposableEnumerator.Dispose();
					}

					this.selectBoapelreBexToolStripMenuItem.Enabled = enabled;
					this.combineToolStripMenuItem.Enabled = this.EnableCombine();
					this.separateToolStripMenuItem.Enabled = this.EnableSeparate(); 
										
					// e.Location is relative to the cell, so the menu point is e.Location plus the
					// cell's display rectangle origin, mapped to the screen. Example: cell at
					// (100,40) and click at (5,3) give grid point (105,43).
					var rectangle = this.dataGridView.GetCellDisplayRectangle(e.ColumnIndex, e.RowIndex, false);
					var location = e.Location;
					var point = this.dataGridView.PointToScreen(location);
					point.Offset(rectangle.Location);
					this.tableContextMenuStrip.Show(point);
				}
			}
		}

		/// <summary>
		/// In viewer mode, a double-click that includes the left button closes the owning form with
		/// DialogResult.OK, so a double-click confirms the choice.
		/// </summary>
		private void DataGridView_CellMouseDoubleClick(object sender, DataGridViewCellMouseEventArgs e)
		{
			if(this.viewerMode && (e.Button & MouseButtons.Left) > 0)
			{
				Form form = this.FindForm();

				form.DialogResult = DialogResult.OK;
				form.Close();
			}
		}

		/// <summary>
		/// The tooltip shows the full text from GetCellText for the cell and its column's item
		/// info, which also covers text cut off in narrow columns.
		/// </summary>
		private void DataGridView_CellToolTipTextNeeded(object sender, DataGridViewCellToolTipTextNeededEventArgs e)
		{
			if (e.ColumnIndex < 0) return;
			int columnCount = this.dataGridView.ColumnCount;
			if (e.ColumnIndex >= columnCount) return;
			if (e.RowIndex < 0) return;
			int rowCount = this.dataGridView.RowCount;
			if (e.RowIndex >= rowCount) return;

			var cell = this.dataGridView.Rows[e.RowIndex].Cells[e.ColumnIndex];
			ElectricBoardTypeSettingSecondaryItemInfo cellBoardItemInfo = this.GetBoardItemInfo(e.ColumnIndex);
			e.ToolTipText = this.GetCellText(cell, cellBoardItemInfo);
		}

		/// <summary>
		/// Only CircuitType columns get a display value, produced by
		/// CircuitTypeCell_GetCellDisplayValue from the cell's value. Columns without item info,
		/// and all other types, keep default formatting.
		/// </summary>
		private void DataGridView_CellFormatting(object sender, DataGridViewCellFormattingEventArgs e)
		{
			if (e.ColumnIndex < 0) return;
			int columnCount = this.dataGridView.ColumnCount;
			if (e.ColumnIndex >= columnCount) return;
			if (e.RowIndex < 0) return;
			int rowCount = this.dataGridView.RowCount;
			if (e.RowIndex >= rowCount) return;

			var cell = this.dataGridView.Rows[e.RowIndex].Cells[e.ColumnIndex];
			ElectricBoardTypeSettingSecondaryItemInfo boardItemInfo = this.GetBoardItemInfo(e.ColumnIndex);
			if (boardItemInfo == null) return;
			if (boardItemInfo.ItemType == ElectricBoardTypeSettingSecondaryItemType.CircuitType)
			{
				e.Value = this.CircuitTypeCell_GetCellDisplayValue(cell.Value);
			}
		}
	}
}
