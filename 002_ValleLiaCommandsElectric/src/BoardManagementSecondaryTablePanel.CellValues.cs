/*
 * Turns values typed into the secondary board table into pending per-circuit updates or direct
 * item changes, and builds the text the grid shows or edits for each column type. Setters resolve
 * the selected board from selectedBoardID. They then take a circuit or board ID from the table
 * row, and either write into dictionaries keyed by circuit ID on boardManagementPanel or set
 * current values on board and circuit items. CellBeginEdit decides, per column item type, whether
 * a cell may be edited and swaps in computed text first. The load handler selects the row matching
 * circuitNumberInfo in viewer mode, and drag auto-fill refreshes the sum label and backup only
 * after a column actually filled.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Windows.Forms;
using ValleLia.Forms;
using ValleLia.Forms.Controls;
using ValleLia.Math;
using ValleLia.Tools;

namespace ValleLia.Commands.Electric
{
	public partial class BoardManagementSecondaryTablePanel : UserControl
	{
		#region Methods
		/// <summary>
		/// Records a pending text edit for the row's circuit in one of three dictionaries, chosen
		/// by item type: phase, construction section or start method. A null value removes the
		/// circuit's pending entry instead of storing it. Any other item type, WiringType included,
		/// changes nothing. Each early return needs a selected board, a table and a row that yields
		/// a circuit ID.
		/// </summary>
		[SuppressMessage("維持保守性", "CA1502:メソッドを大きくして、把握しづらくしないでください", Justification = "<保留中>")]
		private void SetGearingTextForCircuitItem(ElectricBoardManagementSecondaryTableRow tableRow, ElectricBoardTypeSettingSecondaryItemInfo itemInfo, string value) {
			// The board comes from selectedBoardID, so nothing is recorded until a board is
			// selected.
			var boardItem = boardManagementInfo.get_BoardItem(selectedBoardID);
			if (boardItem == null) {
				GC.KeepAlive(this);
				return;
			}
			var boardTable = BoardManagementSecondaryTable;
			if (boardTable == null) {
				GC.KeepAlive(this);
				return;
			}
			uint circuitID = 0;
			// Rows that carry no circuit ID end the method without recording anything.
			if (!tableRow.TryGetCircuitID(ref circuitID)) {
				GC.KeepAlive(this);
				return;
			}

			var itemType = itemInfo.ItemType;
			if (itemType == ElectricBoardTypeSettingSecondaryItemType.CircuitPhase) {
				if (value == null) {
					// Removing rather than storing null keeps each dictionary holding only real
					// values, e.g. entering and then clearing a phase on circuit 12 leaves no key
					// 12.
					boardManagementPanel.PhasesForUpdate.Remove(circuitID);
				}
				else {
					boardManagementPanel.PhasesForUpdate[circuitID] = value;
				}
			}
			else if (itemType == ElectricBoardTypeSettingSecondaryItemType.ConstructionSection) {
				if (value == null) {
					boardManagementPanel.ConstructionSectionsForUpdate.Remove(circuitID);
				}
				else {
					boardManagementPanel.ConstructionSectionsForUpdate[circuitID] = value;
				}
			}
			else if (itemType == ElectricBoardTypeSettingSecondaryItemType.CircuitStartMethod) {
				if (value == null) {
					boardManagementPanel.StartMethodsForUpdate.Remove(circuitID);
				}
				else {
					boardManagementPanel.StartMethodsForUpdate[circuitID] = value;
				}
			}
			GC.KeepAlive(this);
		}

		/// <summary>
		/// Records a pending voltage for the row's circuit in VoltagesForUpdate. This happens only
		/// for Voltage columns on a distribution-type board whose row has a circuit ID.
		/// </summary>
		private void SetVoltageForCircuitItem(ElectricBoardManagementSecondaryTableRow tableRow, ElectricBoardTypeSettingSecondaryItemInfo itemInfo, double valueDouble) {
			var boardItem = boardManagementInfo.get_BoardItem(selectedBoardID);
			if (boardItem == null) {
				GC.KeepAlive(this);
				return;
			}
			var boardTable = BoardManagementSecondaryTable;
			if (boardTable == null) {
				GC.KeepAlive(this);
				return;
			}
			if (itemInfo.ItemType != ElectricBoardTypeSettingSecondaryItemType.Voltage) {
				GC.KeepAlive(this);
				return;
			}
			// 開・開 では、操作不能とする。
			if (!boardItem.IsDistributionBoardType) {
				GC.KeepAlive(this);
				return;
			}
			uint circuitID = 0;
			if (!tableRow.TryGetCircuitID(ref circuitID)) {
				GC.KeepAlive(this);
				return;
			}
			// Zero and above count as a value, e.g. 200.0 is stored under the circuit ID. Any
			// negative number, e.g. -1.0, removes the pending entry.
			if (valueDouble >= 0.0) {
				boardManagementPanel.VoltagesForUpdate[circuitID] = valueDouble;
			}
			else {
				boardManagementPanel.VoltagesForUpdate.Remove(circuitID);
			}
			GC.KeepAlive(this);
		}

	    /// <summary>
	    /// Writes an operating rated or maximum current straight onto an item instead of into a
	    /// pending dictionary. On a switch-type board each row stands for a child board, found by
	    /// the row's board ID. On a distribution-type board each row stands for a circuit, found by
	    /// the row's circuit ID. Rows or items that cannot be resolved leave everything unchanged.
	    /// </summary>
	    [SuppressMessage("ReSharper", "CommentTypo")]
	    private void SetOpeRatedOrMaxCurrentAllSum(ElectricBoardManagementSecondaryTableRow tableRow, ElectricBoardTypeSettingSecondaryItemInfo itemInfo, double valueDouble) {
			var boardItem = boardManagementInfo.get_BoardItem(selectedBoardID);
			if (boardItem == null) {
				GC.KeepAlive(this);
				return;
			}
			var boardTable = BoardManagementSecondaryTable;
			if (boardTable == null) {
				GC.KeepAlive(this);
				return;
			}
			// The switch-type branch is checked first, so a board reporting both types is treated
			// as a switch board.
			if (boardItem.IsSwitchBoardType) {
				uint boardID = 0;
				if (tableRow.TryGetBoardID(ref boardID)) {
					var boardItemChild = boardManagementInfo.get_BoardItem(boardID);
					if (boardItemChild != null) {
						// 親ブレーカ定格電流（構成）
						if (itemInfo.ItemType == ElectricBoardTypeSettingSecondaryItemType.OpeRatedCurrentAllSum) {
							boardItemChild.OpeRatedCurrent = valueDouble;
						}
						// 親ブレーカ最大電流（構成）
						else if (itemInfo.ItemType == ElectricBoardTypeSettingSecondaryItemType.OpeMaxCurrentAllSum) {
							boardItemChild.OpeMaxCurrent = valueDouble;
						}
						// 親ブレーカ定格電流（配管）
						else if (itemInfo.ItemType == ElectricBoardTypeSettingSecondaryItemType.OpeRatedCurrentAllSumFromPipeLoad) {
							// FromPipeLoad values are scaled by 1000 before storing, e.g. 1.5
							// becomes 1500.0. Negative values pass through unscaled, so -1.0 stays
							// -1.0.
							if (valueDouble >= 0.0) {
								boardItemChild.OpeRatedCurrent = valueDouble * 1000.0;
							}
							else {
								boardItemChild.OpeRatedCurrent = valueDouble;
							}
						}
						// 親ブレーカ最大電流（配管）
						else if (itemInfo.ItemType == ElectricBoardTypeSettingSecondaryItemType.OpeMaxCurrentAllSumFromPipeLoad) {
							if (valueDouble >= 0.0) {
								boardItemChild.OpeMaxCurrent = valueDouble * 1000.0;
							}
							else {
								boardItemChild.OpeMaxCurrent = valueDouble;
							}
						}
					}
				}
			}
			else if (boardItem.IsDistributionBoardType) {
				uint circuitID = 0;
				if (tableRow.TryGetCircuitID(ref circuitID)) {
					var circuitItem = boardManagementInfo.get_CircuitItem(circuitID);
					if (circuitItem != null) {
						// 回路の定格電流
						if (itemInfo.ItemType == ElectricBoardTypeSettingSecondaryItemType.OpeRatedCurrentAllSum) {
							circuitItem.OpeRatedCurrent = valueDouble;
						}
						// 回路の最大電流
						else if (itemInfo.ItemType == ElectricBoardTypeSettingSecondaryItemType.OpeMaxCurrentAllSum) {
							circuitItem.OpeMaxCurrent = valueDouble;
						}
						// 回路の定格電流（配管）
						else if (itemInfo.ItemType == ElectricBoardTypeSettingSecondaryItemType.OpeRatedCurrentAllSumFromPipeLoad) {
							if (valueDouble >= 0.0)	{
								circuitItem.OpeRatedCurrent = valueDouble * 1000.0;
							}
							else {
								circuitItem.OpeRatedCurrent = valueDouble;
							}
						}
						// 回路の最大電流（配管）
						else if (itemInfo.ItemType == ElectricBoardTypeSettingSecondaryItemType.OpeMaxCurrentAllSumFromPipeLoad) {
							if (valueDouble >= 0.0)	{
								circuitItem.OpeMaxCurrent = valueDouble * 1000.0;
							}
							else {
								circuitItem.OpeMaxCurrent = valueDouble;
							}
						}
					}
				}
			}
			GC.KeepAlive(this);
		}

		/// <summary>
		/// Records pending per-circuit device rated or maximum currents in
		/// OpeRatedCurrentsForUpdate or OpeMaxCurrentsForUpdate. Values of zero or more are stored
		/// and negative values clear the circuit's entry. Other item types and rows without a
		/// circuit ID are ignored.
		/// </summary>
		private void SetOpeRatedOrMaxCurrentIndividual(ElectricBoardManagementSecondaryTableRow tableRow, ElectricBoardTypeSettingSecondaryItemInfo itemInfo, double valueDouble) {
			var boardItem = boardManagementInfo.get_BoardItem(selectedBoardID);
			if (boardItem == null) {
				GC.KeepAlive(this);
				return;
			}
			var boardTable = BoardManagementSecondaryTable;
			if (boardTable == null) {
				GC.KeepAlive(this);
				return;
			}

			uint circuitID = 0;
			if (tableRow.TryGetCircuitID(ref circuitID)) {
				var itemType = itemInfo.ItemType;
				// 装置定格電流
				if (itemType == ElectricBoardTypeSettingSecondaryItemType.OpeRatedCurrentIndividual) {
					if (valueDouble >= 0.0) {
						boardManagementPanel.OpeRatedCurrentsForUpdate[circuitID] = valueDouble;
					}
					else {
						boardManagementPanel.OpeRatedCurrentsForUpdate.Remove(circuitID);
					}
				}
				// 装置最大電流
				else if (itemType == ElectricBoardTypeSettingSecondaryItemType.OpeMaxCurrentIndividual) {
					if (valueDouble >= 0.0) {
						boardManagementPanel.OpeMaxCurrentsForUpdate[circuitID] = valueDouble;
					}
					else {
						boardManagementPanel.OpeMaxCurrentsForUpdate.Remove(circuitID);
					}
				}
			}
			GC.KeepAlive(this);
		}

		/// <summary>
		/// Gives the default load-name text for a row. It goes from row index to circuit ID to
		/// circuit item and joins the circuit's LoadNames with CreateDisplayTextCommaSeparated. Any
		/// missing step returns an empty string, including an index outside 0..Rows.Count-1.
		/// </summary>
		private string GetAutoLoadNameByDistributionBoard(int rowIndex) {
			var boardTable = BoardManagementSecondaryTable;
			if (boardTable == null) {
				return "";
			}
			if (rowIndex < 0 || rowIndex >= boardTable.Rows.Count) {
				GC.KeepAlive(this);
				return "";
			}
			uint circuitID = 0;
			if (!boardTable.Rows[rowIndex].TryGetCircuitID(ref circuitID)) {
				GC.KeepAlive(this);
				return "";
			}
			var circuitItem = boardManagementInfo.get_CircuitItem(circuitID);
			if (circuitItem == null) {
				GC.KeepAlive(this);
				return "";
			}
			var loadNames = ElectricBoardManagementInfo.CreateDisplayTextCommaSeparated(circuitItem.LoadNames);
			GC.KeepAlive(this);
			return loadNames;
		}

		/// <summary>
		/// Same lookup chain as the load-name helper, but joins the circuit's PartsCodes. It
		/// returns "" when the table, row index, circuit ID or circuit item is missing.
		/// </summary>
		private string GetAutoPartsCodeByDistributionBoard(int rowIndex) {
			var boardTable = BoardManagementSecondaryTable;
			if (boardTable == null) {
				return "";
			}
			if (rowIndex < 0 || rowIndex >= boardTable.Rows.Count) {
				GC.KeepAlive(this);
				return "";
			}
			uint circuitID = 0;
			if (!boardTable.Rows[rowIndex].TryGetCircuitID(ref circuitID)) {
				GC.KeepAlive(this);
				return "";
			}
			var circuitItem = boardManagementInfo.get_CircuitItem(circuitID);
			if (circuitItem == null) {
				GC.KeepAlive(this);
				return "";
			}
			var partsCodes = ElectricBoardManagementInfo.CreateDisplayTextCommaSeparated(circuitItem.PartsCodes);
			GC.KeepAlive(this);
			return partsCodes;
		}

		/// <summary>
		/// Same lookup chain again, joining the circuit's PartsItemNames, with "" for any missing
		/// step.
		/// </summary>
		private string GetAutoPartsItemNameByDistributionBoard(int rowIndex) {
			var boardTable = BoardManagementSecondaryTable;
			if (boardTable == null) {
				return "";
			}
			if (rowIndex < 0 || rowIndex >= boardTable.Rows.Count) {
				GC.KeepAlive(this);
				return "";
			}
			uint circuitID = 0;
			if (!boardTable.Rows[rowIndex].TryGetCircuitID(ref circuitID)) {
				GC.KeepAlive(this);
				return "";
			}
			var circuitItem = boardManagementInfo.get_CircuitItem(circuitID);
			if (circuitItem == null) {
				GC.KeepAlive(this);
				return "";
			}
			var partsItemNames = ElectricBoardManagementInfo.CreateDisplayTextCommaSeparated(circuitItem.PartsItemNames);
			GC.KeepAlive(this);
			return partsItemNames;
		}

		/// <summary>
		/// Collects the auto-sum equipment keys whose ParentBoardName equals the board's Name, as
		/// an exact string match. Sorting with CircuitNumberComparer makes the result order
		/// independent of the dictionary's key order. A board with no matching keys yields an empty
		/// list.
		/// </summary>
		private List<ElectricCircuitNumberInfo> GetCircuitNumberInfos(ElectricBoardManagementInfoBoardItem boardItem) {
			var circuitNumberInfos = new List<ElectricCircuitNumberInfo>();
			foreach (var info in boardManagementInfo.ElectricBoardManagementAutoSumEquipmentInfos.Keys) {
				if (info.ParentBoardName == boardItem.Name) {
					circuitNumberInfos.Add(info);
				}
			}
			circuitNumberInfos.Sort(new CircuitNumberComparer());
			GC.KeepAlive(this);
			return circuitNumberInfos;
		}

		/// <summary>
		/// Returns the display text of a cell for its column's item type by handing off to the
		/// matching display-value helper. Types with no case fall back to the raw value's ToString.
		/// The flags that some helpers return through ref or out are discarded here.
		/// </summary>
		private string GetCellText(System.Windows.Forms.DataGridViewCell cell, ElectricBoardTypeSettingSecondaryItemInfo itemInfo) {
			switch (itemInfo.ItemType) {
				case ElectricBoardTypeSettingSecondaryItemType.CircuitType: {
					var circuitTypeText = CircuitTypeCell_GetCellDisplayValue(cell.Value);
					GC.KeepAlive(this);
					return circuitTypeText;
				}
				case ElectricBoardTypeSettingSecondaryItemType.LoadName:
					return LoadNameCell_GetCellDisplayValue(cell);
				case ElectricBoardTypeSettingSecondaryItemType.Voltage:
					// The unusedNNN locals exist only to supply the ref arguments these helpers
					// require; their results are not read.
					bool unused344 = false;
					return VoltageCell_GetCellDisplayValue(cell, ref unused344);
				case ElectricBoardTypeSettingSecondaryItemType.CircuitPhase:
				case ElectricBoardTypeSettingSecondaryItemType.ConstructionSection:
				case ElectricBoardTypeSettingSecondaryItemType.CircuitStartMethod:
				case ElectricBoardTypeSettingSecondaryItemType.WiringType:
					bool unused349 = false;
					return GearingTextCell_GetCellDisplayValue(cell, ref unused349);
				case ElectricBoardTypeSettingSecondaryItemType.LoadCapacityAllSum:
				case ElectricBoardTypeSettingSecondaryItemType.LoadCapacityPowerAllSum:
				case ElectricBoardTypeSettingSecondaryItemType.DemandLoadCapacityAllSum:
				case ElectricBoardTypeSettingSecondaryItemType.DemandLoadCapacityPowerAllSum:
					return LoadCapacityCell_GetCellDisplayValue(cell, out _, out _);
				case ElectricBoardTypeSettingSecondaryItemType.LoadCapacityIndividual:
				case ElectricBoardTypeSettingSecondaryItemType.LoadCapacityPowerIndividual:
				case ElectricBoardTypeSettingSecondaryItemType.DemandLoadCapacityIndividual:
				case ElectricBoardTypeSettingSecondaryItemType.DemandLoadCapacityPowerIndividual:
					bool unused359 = false;
					return LoadCapacityIndividualCell_GetCellDisplayValue(cell, ref unused359);
				case ElectricBoardTypeSettingSecondaryItemType.PartsCount:
					return PartsCountCell_GetCellDisplayValue(cell);
				case ElectricBoardTypeSettingSecondaryItemType.PartsCode:
					return PartsCodeCell_GetCellDisplayValue(cell);
				case ElectricBoardTypeSettingSecondaryItemType.PartsItemName:
					return PartsItemNameCell_GetCellDisplayValue(cell);
				case ElectricBoardTypeSettingSecondaryItemType.OpeMaxCurrentIndividual:
				case ElectricBoardTypeSettingSecondaryItemType.OpeRatedCurrentIndividual:
					bool unused368 = false;
					return OpeRatedOrMaxCurrentIndividualCell_GetCellDisplayValue(cell, ref unused368);
				case ElectricBoardTypeSettingSecondaryItemType.OpeRatedCurrentAllSum:
				case ElectricBoardTypeSettingSecondaryItemType.OpeMaxCurrentAllSum:
				case ElectricBoardTypeSettingSecondaryItemType.OpeRatedCurrentAllSumFromPipeLoad:
				case ElectricBoardTypeSettingSecondaryItemType.OpeMaxCurrentAllSumFromPipeLoad:
					bool unused373 = false;
					bool unused3731 = false;
					return OpeRatedOrMaxCurrentAllSumCell_GetCellDisplayValue(cell, ref unused373, ref unused3731);
				case ElectricBoardTypeSettingSecondaryItemType.CircuitNumberSubscriptList:
				case ElectricBoardTypeSettingSecondaryItemType.UpperCircuitNumberSubscriptList:
				case ElectricBoardTypeSettingSecondaryItemType.LowerCircuitNumberSubscriptList:
					return CircuitNumberSubscriptListCell_GetCellDisplayValue(cell);
			}
			// Fallback for item types without a helper: null values and values whose ToString is
			// empty both produce "".
			if (cell.Value != null && !string.IsNullOrEmpty(cell.Value.ToString())) {
				var valueText = cell.Value.ToString();
				GC.KeepAlive(this);
				return valueText;
			}
			return "";
		}

		/// <summary>
		/// Runs only in viewer mode with a circuitNumberInfo that names a parent board. It selects
		/// the first board whose Name equals ParentBoardName, both in the tree view and in
		/// selectedBoardID. It then selects the first grid row whose circuit number name, subscript
		/// and circuit type all match. If no board or row matches, the selection is left unchanged.
		/// </summary>
		private void BoardManagementTablePanel_Load(object sender, EventArgs e) {
			if (!viewerMode || circuitNumberInfo == null) {
				return;
			}
			if (string.IsNullOrEmpty(circuitNumberInfo.ParentBoardName)) {
				GC.KeepAlive(this);
				return;
			}
			ElectricBoardManagementInfoBoardItem parentBoardItem = null;
			foreach (var boardItem in boardManagementInfo.BoardItems) {
				if (boardItem.Name == circuitNumberInfo.ParentBoardName) {
					parentBoardItem = boardItem;
					break;
				}
			}
			if (parentBoardItem == null) {
				GC.KeepAlive(this);
				return;
			}
			// The tree view is told about the board before selectedBoardID changes, and both
			// happen before the table is read, so the rows scanned below belong to the newly
			// selected board.
			boardManagementPanel.TreeViewPanel.SetSelectedBoardID(parentBoardItem.ID, true);
			selectedBoardID = parentBoardItem.ID;
			var boardTable = BoardManagementSecondaryTable;
			if (boardTable == null) {
				return;
			}
			var rowIndex = 0;
			foreach (var tableRow in boardTable.Rows) {
				// Fields stay empty or default when the board type has no matching column or the
				// row has no such cell. Such a row can then match only a target whose fields are
				// equally empty.
				var rowCircuitNumberInfo = new ElectricCircuitNumberInfo(string.Empty, default(ElectricCircuitType), string.Empty, string.Empty);
				ElectricBoardTypeSettingSecondaryItemInfo itemInfo = default;
				ElectricBoardManagementSecondaryTableCell tableCell = default;
				// itemInfo and tableCell are reused across the three lookups. The && ensures a
				// cell is read only when the item lookup for that same field has just succeeded.
				if (parentBoardItem.BoardTypeSettingTypeInfo.TryGetSecondaryItemInfo(ElectricBoardTypeSettingSecondaryItemType.CircuitNumberName, ref itemInfo) && tableRow.TryGetCell(itemInfo.ItemId, ref tableCell)) {
					rowCircuitNumberInfo.CircuitNumberName = tableCell.ToString();
				}
				if (parentBoardItem.BoardTypeSettingTypeInfo.TryGetSecondaryItemInfo(ElectricBoardTypeSettingSecondaryItemType.CircuitNumberSubscript, ref itemInfo) && tableRow.TryGetCell(itemInfo.ItemId, ref tableCell)) {
					rowCircuitNumberInfo.CircuitNumberSubScript = tableCell.ToString();
				}
				if (parentBoardItem.BoardTypeSettingTypeInfo.TryGetSecondaryItemInfo(ElectricBoardTypeSettingSecondaryItemType.CircuitType, ref itemInfo) && tableRow.TryGetCell(itemInfo.ItemId, ref tableCell)) {
					// The CircuitType column's cell must be an
					// ElectricBoardManagementSecondaryTableCircuitTypeCell; any other cell type
					// makes this cast throw InvalidCastException.
					rowCircuitNumberInfo.CircuitType = ((ElectricBoardManagementSecondaryTableCircuitTypeCell)tableCell).CircuitType;
				}
				// rowIndex counts table rows, so the RowCount check keeps the grid access in range
				// when the table has more rows than the grid.
				if (rowCircuitNumberInfo.CircuitNumberName == circuitNumberInfo.CircuitNumberName
					&& rowCircuitNumberInfo.CircuitNumberSubScript == circuitNumberInfo.CircuitNumberSubScript
					&& rowCircuitNumberInfo.CircuitType == circuitNumberInfo.CircuitType
					&& rowIndex < dataGridView.RowCount) {
					dataGridView.CurrentCell = dataGridView.Rows[rowIndex].Cells[0];
					dataGridView.Rows[rowIndex].Selected = true;
					break;
				}
				rowIndex++;
			}
			GC.KeepAlive(this);
		}

		/// <summary>
		/// Drag auto-fill runs AutoFill once per dragged column. A downward drag starts from
		/// e.RowIndex. An upward drag starts from the selection's last row with the reverse flag,
		/// e.g. RowIndex 4 and RowCount 3 start at row 6. Other directions do nothing. The sum
		/// label and the backup are refreshed once, and only if at least one column reported a
		/// fill.
		/// </summary>
		private void DataGridView_DragAutoFill(object sender, DataGridViewDragAutoFillEventArgs e) {
			var filled = false;
			if (e.Direction == DataGridViewDragAutoFillDirection.Down) {
				for (var columnIndex = e.ColumnIndex; columnIndex < e.ColumnIndex + e.ColumnCount; columnIndex++) {
					if (AutoFill(columnIndex, e.RowIndex, e.Count, false)) {
						filled = true;
					}
				}
			}
			else if (e.Direction == DataGridViewDragAutoFillDirection.Up) {
				for (var columnIndex = e.ColumnIndex; columnIndex < e.ColumnIndex + e.ColumnCount; columnIndex++) {
					if (AutoFill(columnIndex, e.RowIndex + e.RowCount - 1, e.Count, true)) {
						filled = true;
					}
				}
			}
			if (filled) {
				UpdateLoadCapacityAllSumLabel();
				boardManagementPanel.BackupBoardManagementInfo();
			}
			GC.KeepAlive(this);
		}

		/// <summary>
		/// Decides before editing begins whether a cell may be edited, and replaces its value with
		/// the text the editor should start from. CircuitType cells are never editable. Computed
		/// columns show derived values when the row is linked to the right item and are cancelled
		/// otherwise. Remaining columns get default text or unwrap a table cell object.
		/// </summary>
		private void DataGridView_CellBeginEdit(object sender, System.Windows.Forms.DataGridViewCellCancelEventArgs e) {
			if (e.ColumnIndex < 0 || e.ColumnIndex >= dataGridView.ColumnCount || e.RowIndex < 0 || e.RowIndex >= dataGridView.RowCount) {
				GC.KeepAlive(this);
				return;
			}
			var boardItem = boardManagementInfo.get_BoardItem(selectedBoardID);
			if (boardItem == null) {
				GC.KeepAlive(this);
				return;
			}
			var boardTable = BoardManagementSecondaryTable;
			if (boardTable == null) {
				return;
			}
			// Each column's Tag holds the secondary item info that identifies which kind of value
			// the column carries.
			var itemInfo = (ElectricBoardTypeSettingSecondaryItemInfo)dataGridView.Columns[e.ColumnIndex].Tag;
			if (itemInfo.ItemType == ElectricBoardTypeSettingSecondaryItemType.CircuitType) {
				e.Cancel = true;
				GC.KeepAlive(this);
				return;
			}
			var cell = dataGridView.Rows[e.RowIndex].Cells[e.ColumnIndex];
			var itemType = itemInfo.ItemType;
			switch (itemType) {
				case ElectricBoardTypeSettingSecondaryItemType.Voltage:
				case ElectricBoardTypeSettingSecondaryItemType.CircuitPhase:
				case ElectricBoardTypeSettingSecondaryItemType.ConstructionSection:
				case ElectricBoardTypeSettingSecondaryItemType.CircuitStartMethod:
				case ElectricBoardTypeSettingSecondaryItemType.WiringType: {
					// For a switch-type board only WiringType, CircuitPhase and Voltage rows with
					// a main-line ID can be edited. Any other switch-board row drops to the cancel
					// below.
					if (!cell.OwningRow.IsNewRow) {
						uint circuitID = 0;
						if (boardItem.IsSwitchBoardType) {
							uint unused519 = 0;
							if ((itemType == ElectricBoardTypeSettingSecondaryItemType.WiringType
								|| itemType == ElectricBoardTypeSettingSecondaryItemType.CircuitPhase
								|| itemType == ElectricBoardTypeSettingSecondaryItemType.Voltage)
								&& boardTable.Rows[e.RowIndex].TryGetMainLineID(ref unused519)) {
								var gearingText = GetGearingTextByMainLineItem(itemInfo, e.RowIndex);
								// Empty gearing text leaves the current cell value in place, but
								// the edit still goes ahead.
								if (!string.IsNullOrEmpty(gearingText)) {
									cell.Value = gearingText;
								}
								GC.KeepAlive(this);
								return;
							}
						}
						else if (boardItem.IsDistributionBoardType
							&& boardTable.Rows[e.RowIndex].TryGetCircuitID(ref circuitID)
							&& boardManagementInfo.get_CircuitItem(circuitID).MachineEntityList.Count != 0) {
							string displayText;
							if (itemType == ElectricBoardTypeSettingSecondaryItemType.Voltage) {
								bool unused538 = false;
								displayText = ElectricBoardManagementInfo.CreateDisplayTextCommaSeparatedForDouble(GetVoltagesByItem(itemInfo, e.RowIndex, ref unused538), false);
							}
							else {
								bool unused541 = false;
								displayText = ElectricBoardManagementInfo.CreateDisplayTextCommaSeparated(GetGearingTextsByItem(itemInfo, e.RowIndex, ref unused541));
							}
							if (!string.IsNullOrEmpty(displayText)) {
								cell.Value = displayText;
							}
							GC.KeepAlive(this);
							return;
						}
					}
					// New rows and rows not linked as described above cannot edit these columns.
					e.Cancel = true;
					GC.KeepAlive(this);
					return;
				}
				case ElectricBoardTypeSettingSecondaryItemType.LoadCapacityAllSum:
				case ElectricBoardTypeSettingSecondaryItemType.LoadCapacityPowerAllSum:
				case ElectricBoardTypeSettingSecondaryItemType.DemandLoadCapacityAllSum:
				case ElectricBoardTypeSettingSecondaryItemType.DemandLoadCapacityPowerAllSum:
				case ElectricBoardTypeSettingSecondaryItemType.OpeRatedCurrentAllSum:
				case ElectricBoardTypeSettingSecondaryItemType.OpeMaxCurrentAllSum:
				case ElectricBoardTypeSettingSecondaryItemType.OpeRatedCurrentAllSumFromPipeLoad:
				case ElectricBoardTypeSettingSecondaryItemType.OpeMaxCurrentAllSumFromPipeLoad: {
					// Sum columns on a new row have no item behind them, so the edit is cancelled.
					if (cell.OwningRow.IsNewRow) {
						e.Cancel = true;
						GC.KeepAlive(this);
						return;
					}
					uint unused568 = 0;
					uint unused5691 = 0;
					// A switch board needs a row with a board ID and a distribution board needs a
					// row with a circuit ID. Any other row is cancelled below.
					if ((boardItem.IsSwitchBoardType && boardTable.Rows[e.RowIndex].TryGetBoardID(ref unused568))
						|| (boardItem.IsDistributionBoardType && boardTable.Rows[e.RowIndex].TryGetCircuitID(ref unused5691))) {
						var isOpeCurrent = itemType == ElectricBoardTypeSettingSecondaryItemType.OpeRatedCurrentAllSumFromPipeLoad
							|| itemType == ElectricBoardTypeSettingSecondaryItemType.OpeRatedCurrentAllSum
							|| itemType == ElectricBoardTypeSettingSecondaryItemType.OpeMaxCurrentAllSumFromPipeLoad
							|| itemType == ElectricBoardTypeSettingSecondaryItemType.OpeMaxCurrentAllSum;
						double value;
						if (isOpeCurrent) {
							bool unused576 = false;
							value = GetOpeRatedOrMaxCurrentAllSumByItem(itemInfo, e.RowIndex, ref unused576);
						}
						else {
							value = GetLoadCapacityByItem(itemInfo, e.RowIndex, out _);
						}
						// The computed double goes into the cell as text via ToString, e.g. 1500.0
						// becomes "1500".
						cell.Value = value.ToString();
						GC.KeepAlive(this);
						return;
					}
					e.Cancel = true;
					GC.KeepAlive(this);
					return;
				}
				case ElectricBoardTypeSettingSecondaryItemType.LoadCapacityIndividual:
				case ElectricBoardTypeSettingSecondaryItemType.LoadCapacityPowerIndividual:
				case ElectricBoardTypeSettingSecondaryItemType.DemandLoadCapacityIndividual:
				case ElectricBoardTypeSettingSecondaryItemType.DemandLoadCapacityPowerIndividual:
				case ElectricBoardTypeSettingSecondaryItemType.OpeMaxCurrentIndividual:
				case ElectricBoardTypeSettingSecondaryItemType.OpeRatedCurrentIndividual: {
					uint circuitID = 0;
					// Individual columns can be edited only on distribution boards, for circuits
					// with at least one machine entity; every other row is cancelled.
					if (!cell.OwningRow.IsNewRow
						&& boardItem.IsDistributionBoardType
						&& boardTable.Rows[e.RowIndex].TryGetCircuitID(ref circuitID)
						&& boardManagementInfo.get_CircuitItem(circuitID).MachineEntityList.Count != 0) {
						var isOpeCurrent = itemType == ElectricBoardTypeSettingSecondaryItemType.OpeRatedCurrentIndividual
							|| itemType == ElectricBoardTypeSettingSecondaryItemType.OpeMaxCurrentIndividual;
						IList<double> values;
						if (isOpeCurrent) {
							bool unused605 = false;
							values = GetOpeRatedOrMaxCurrentIndividualByItem(itemInfo, e.RowIndex, ref unused605);
						}
						else {
							bool unused608 = false;
							values = GetLoadCapacityIndividualsByItem(itemInfo, e.RowIndex, ref unused608);
						}
						// isApparent is true only for LoadCapacityIndividual and
						// DemandLoadCapacityIndividual, and is passed to the formatter along with
						// true.
						var isApparent = itemType == ElectricBoardTypeSettingSecondaryItemType.LoadCapacityIndividual
							|| itemType == ElectricBoardTypeSettingSecondaryItemType.DemandLoadCapacityIndividual;
						var displayText = ElectricBoardManagementInfo.CreateDisplayTextCommaSeparatedForDouble(values, isApparent, true);
						if (!string.IsNullOrEmpty(displayText)) {
							cell.Value = displayText;
						}
						GC.KeepAlive(this);
						return;
					}
					e.Cancel = true;
					GC.KeepAlive(this);
					return;
				}
				default:
					break;
			}
			// An empty cell on a non-new distribution-board row is pre-filled with the circuit's
			// default load name, parts code or parts item name for those three column types. Other
			// empty cells stay null. Either way the edit is not cancelled.
			if (cell.Value == null) {
				if (boardItem.IsDistributionBoardType && !cell.OwningRow.IsNewRow) {
					if (itemType == ElectricBoardTypeSettingSecondaryItemType.LoadName) {
						cell.Value = GetAutoLoadNameByDistributionBoard(cell.RowIndex);
					}
					else if (itemType == ElectricBoardTypeSettingSecondaryItemType.PartsCode) {
						cell.Value = GetAutoPartsCodeByDistributionBoard(cell.RowIndex);
					}
					else if (itemType == ElectricBoardTypeSettingSecondaryItemType.PartsItemName) {
						cell.Value = GetAutoPartsItemNameByDistributionBoard(cell.RowIndex);
					}
				}
				GC.KeepAlive(this);
				return;
			}
			// When the cell holds a table cell object, the object is kept in editingTableCell and
			// the cell shows its text, so the editor works on a plain string.
			if (cell.Value is ElectricBoardManagementSecondaryTableCell tableCell) {
				editingTableCell = tableCell;
				cell.Value = tableCell.ToString();
			}
			GC.KeepAlive(this);
		}
		#endregion
	}
}
