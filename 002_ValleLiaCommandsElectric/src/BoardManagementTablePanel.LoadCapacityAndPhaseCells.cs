/*
 * Draws and edits the load-capacity, per-machine load-capacity and phase cells of the board
 * management grid, and opens the drop-down pickers for text, free-text and phase cells. Each
 * painting handler asks a matching GetCellDisplayValue method for its text and an auto flag, then
 * draws that text in blue when the flag is set and the cell is not selected. The value methods
 * read the board selected in selectedBoardID and its BoardManagementTable, and they look up board
 * and circuit items in boardManagementInfo. A row on a switchboard points to a child board, and a
 * row on a distribution board points to a circuit. Edits made through the drop-downs are written
 * to both the grid cell and the table row, and then boardManagementPanel.BackupBoardManagementInfo
 * is called.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using ValleLia.Tools;
using ValleLia.Entities;
using ValleLia.Drawing;
using ValleLia.Forms.Controls;
using ValleLia.Forms;
using ValleLia.Math;
using Point = System.Drawing.Point;
using Rectangle = System.Drawing.Rectangle;
using SystemColors = System.Drawing.SystemColors;

namespace ValleLia.Commands.Electric
{
	/// 
	/// BoardManagementTablePanel
	/// 
	public partial class BoardManagementTablePanel : UserControl
	{
		/// <summary>
		/// Limits typed input in numeric text cells to unsigned decimal numbers: only backspace,
		/// the point and the ten digits get through, and any other key is swallowed by setting
		/// Handled.
		/// </summary>
		private void TextBoxCellKeyPressHandler(object sender, KeyPressEventArgs e)
		{
			switch (e.KeyChar)
			{
				case '\x08':
				case '.':
				case '0':
				case '1':
				case '2':
				case '3':
				case '4':
				case '5':
				case '6':
				case '7':
				case '8':
				case '9':
					break;

				default:
					e.Handled = true;
					break;
			}
		}




		//	--------------------------------
		//	
		//	 LoadCapacity
		//	
		//	--------------------------------
		private double GetLoadCapacityByItem(ElectricBoardTypeSettingItemInfo itemInfo, int rowIndex, out bool isAutoValue)
		{
			// Uses the board that is selected in the panel; the overload below takes the board
			// explicitly, which lets it recurse into child boards.
			return this.GetLoadCapacityByItem(this.selectedBoardID, itemInfo, rowIndex, out isAutoValue);
		}

		/// <summary>
		/// Returns a row's load capacity in the unit of the item type (kVA, VA, kW or W), and 0
		/// when the board, table, row or referenced item is missing. isAutoValue is set when the
		/// stored figure is negative, which here means it is computed rather than entered.
		/// </summary>
		private double GetLoadCapacityByItem(
			uint targetBoardID,
			ElectricBoardTypeSettingItemInfo itemInfo,
			int rowIndex,
			out bool isAutoValue)
		{
			double result = 0;
			uint circuitID = 0;
			uint boardID = 0;
			isAutoValue = false;
			ElectricBoardManagementInfoBoardItem targetBoarItem = this.boardManagementInfo.get_BoardItem(targetBoardID);
			if (targetBoarItem == null)
			{
				return result;
			}

			ElectricBoardManagementTable table = targetBoarItem.BoardManagementTable;

			if (table == null)
			{
				return result;
			}
			if (rowIndex >= 0 && rowIndex < table.Rows.Count)
			{
				result = 0;
				// On a switchboard, each row names a child board, and the figure comes from that
				// board item.
				if (targetBoarItem.IsSwitchBoardType)
				{
					if (table.Rows[rowIndex].TryGetBoardID(ref boardID) == false)
					{
						return 0;
					}
					ElectricBoardManagementInfoBoardItem boardItem = this.boardManagementInfo.get_BoardItem(boardID);
					if (boardItem == null)
					{
						return result;
					}
					if (itemInfo.ItemType == ElectricBoardTypeSettingItemInfo.SystemItem.LoadCapacitykVA
						|| itemInfo.ItemType == ElectricBoardTypeSettingItemInfo.SystemItem.LoadCapacityVA)
					{
						// A negative LoadCapacityVA marks the child board as automatic, so its
						// stored sum is skipped and it is rebuilt from its rows below.
						isAutoValue = (boardItem.LoadCapacityVA < 0) ? true : false;
						if (isAutoValue == false)
						{
							if (itemInfo.ItemType == ElectricBoardTypeSettingItemInfo.SystemItem.LoadCapacitykVA)
							{
								result = boardItem.LoadCapacityAllSum_kVA;
							}
							if (itemInfo.ItemType == ElectricBoardTypeSettingItemInfo.SystemItem.LoadCapacityVA)
							{
								result = boardItem.LoadCapacityAllSum_VA;
							}
						}
					}
					// Item types that are not one of the four load-capacity kinds match neither
					// branch, so the result stays 0 and isAutoValue stays false.
					if (itemInfo.ItemType == ElectricBoardTypeSettingItemInfo.SystemItem.LoadCapacitykW
						|| itemInfo.ItemType == ElectricBoardTypeSettingItemInfo.SystemItem.LoadCapacityW)
					{
						isAutoValue = (boardItem.LoadCapacityW < 0) ? true : false;
						if (isAutoValue == false)
						{
							if (itemInfo.ItemType == ElectricBoardTypeSettingItemInfo.SystemItem.LoadCapacitykW)
							{
								result = boardItem.LoadCapacityAllSum_kW;
							}
							if (itemInfo.ItemType == ElectricBoardTypeSettingItemInfo.SystemItem.LoadCapacityW)
							{
								result = boardItem.LoadCapacityAllSum_W;
							}
						}
					}
					// Recurses through every row of the automatic child board with that board's
					// ID, so nested switchboards add up down to their circuits. The per-row auto
					// flags are discarded.
					if (isAutoValue && boardItem.BoardManagementTable != null)
					{
						bool isLoadCapacityDefault = false;
						for (int index = 0; index < boardItem.BoardManagementTable.Rows.Count; index++)
						{
							result += this.GetLoadCapacityByItem(boardItem.ID, itemInfo, index, out isLoadCapacityDefault);
						}
					}
				}
				// On a distribution board, each row names a circuit, and the stored all-sum is
				// used unless the circuit's own capacity is negative.
				if (targetBoarItem.IsDistributionBoardType)
				{
					if (table.Rows[rowIndex].TryGetCircuitID(ref circuitID) == false)
					{
						return 0;
					}
					ElectricBoardManagementInfoCircuitItem circuitItem = this.boardManagementInfo.get_CircuitItem(circuitID);
					if (circuitItem != null)
					{
						if (itemInfo.ItemType == ElectricBoardTypeSettingItemInfo.SystemItem.LoadCapacitykVA
							|| itemInfo.ItemType == ElectricBoardTypeSettingItemInfo.SystemItem.LoadCapacityVA)
						{
							if (itemInfo.ItemType == ElectricBoardTypeSettingItemInfo.SystemItem.LoadCapacitykVA)
							{
								result = circuitItem.LoadCapacityAllSum_kVA;
							}
							else
							{
								result = circuitItem.LoadCapacityAllSum_VA;
							}
							// For an automatic circuit, a pending per-machine value from the panel
							// replaces the stored sum as machine count times value. For example, 4
							// machines at 1500 VA give 6000 VA, or 6 kVA after dividing by 1000
							// and rounding to 3 places. Without a pending value, the stored sum
							// stays, but it is still flagged as automatic.
							if (circuitItem.LoadCapacityVA < 0)
							{
								double loadCapacity;
								if (this.boardManagementPanel.LoadCapacitiesForUpdateVA.TryGetValue(circuitID, out loadCapacity))
								{
									result = circuitItem.MachineEntityList.Count * loadCapacity;
									if (itemInfo.ItemType == ElectricBoardTypeSettingItemInfo.SystemItem.LoadCapacitykVA)
									{
										result = Calc.Round(result / 1000, 3);
									}
								}
								isAutoValue = true;
							}
						}
						if (itemInfo.ItemType == ElectricBoardTypeSettingItemInfo.SystemItem.LoadCapacitykW
							|| itemInfo.ItemType == ElectricBoardTypeSettingItemInfo.SystemItem.LoadCapacityW)
						{
							if (itemInfo.ItemType == ElectricBoardTypeSettingItemInfo.SystemItem.LoadCapacitykW)
							{
								result = circuitItem.LoadCapacityAllSum_kW;
							}
							else
							{
								result = circuitItem.LoadCapacityAllSum_W;
							}
							// Same rule for the W/kW pair, using the panel's W dictionary instead
							// of the VA one.
							if (circuitItem.LoadCapacityW < 0)
							{
								double loadCapacity;
								if (this.boardManagementPanel.LoadCapacitiesForUpdateW.TryGetValue(circuitID, out loadCapacity))
								{
									result = circuitItem.MachineEntityList.Count * loadCapacity;
									if (itemInfo.ItemType == ElectricBoardTypeSettingItemInfo.SystemItem.LoadCapacitykW)
									{
										result = Calc.Round(result / 1000, 3);
									}
								}
								isAutoValue = true;
							}
						}
					}
				}
				return result;
			}
			return 0;
		}

		/// <summary>
		/// Computes the bracketed subtotal shown on an empty switchboard row that sits above a
		/// group of boards on one main line. It returns 0 unless this row has a parent main-line ID
		/// and the next row holds a board.
		/// </summary>
		private double GetLoadCapacityByEmpty(ElectricBoardTypeSettingItemInfo itemInfo, int rowIndex)
		{
			if (this.boardManagementInfo.get_BoardItem(this.selectedBoardID) == null)
			{
				return 0;
			}
			ElectricBoardManagementTable table = this.BoardManagementTable;
			if (table == null)
			{
				return 0;
			}

			if (rowIndex >= 0 && rowIndex < table.Rows.Count)
			{
				uint parentMainLineID = 0;
				if (table.Rows[rowIndex].TryGetParentMainLineID(ref parentMainLineID) == false)
				{
					return 0.0;
				}
				if (rowIndex + 1 >= table.Rows.Count)
				{
					return 0.0;
				}

				uint nextBoardID = 0;

				if (table.Rows[rowIndex + 1].TryGetBoardID(ref nextBoardID) == false)
				{
					return 0.0;
				}
				double result = 0;
				int targetIndex = rowIndex;
				if (rowIndex < table.Rows.Count)
				{
					do
					{
						uint boardID = 0;
						if (table.Rows[targetIndex].TryGetBoardID(ref boardID))
						{
							ElectricBoardManagementInfoBoardItem boardItem = this.boardManagementInfo.get_BoardItem(boardID);
							if (boardItem != null)
							{
								// A board ID with no board item does not stop the walk.
								// GetLoadCapacityByItem then returns 0 for that row.
								if (boardItem.ParentMainLineID != parentMainLineID)
								{
									break;
								}
							}
							result += this.GetLoadCapacityByItem(
								itemInfo, targetIndex, out bool isAuto);
						}
						targetIndex++;
					} while (targetIndex < table.Rows.Count);
				}
				return result;

			}
			return 0;
		}

		/// <summary>
		/// Builds the text of a load-capacity cell. isEmptyCell is set for rows that reference no
		/// board or circuit, and those rows always count as automatic.
		/// </summary>
		private string LoadCapacityCell_GetCellDisplayValue(DataGridViewCell cell, out bool isEmptyCell, out bool isAutoValue)
		{
			isEmptyCell = false;
			isAutoValue = false;

			ElectricBoardManagementInfoBoardItem selectedBoardItem = this.boardManagementInfo.get_BoardItem(selectedBoardID);
			if (selectedBoardItem == null)
			{
				return "";
			}

			ElectricBoardManagementTable table = this.BoardManagementTable;

			if (table == null)
			{
				return "";
			}
			ElectricBoardTypeSettingItemInfo itemInfo = this.GetBoardItemInfo(cell.ColumnIndex);
			if (itemInfo == null)
			{
				return "";
			}

			double value = 0;
			if (selectedBoardItem.IsSwitchBoardType)
			{
				uint boardID = 0;
				if (table.Rows[cell.RowIndex].TryGetBoardID(ref boardID) == true)
				{
					value = this.GetLoadCapacityByItem(itemInfo, cell.RowIndex, out isAutoValue);
				}
				else
				{
					// An empty switchboard row shows the subtotal of the boards that follow it on
					// the same main line.
					value = this.GetLoadCapacityByEmpty(itemInfo, cell.RowIndex);
					isAutoValue = true;
					isEmptyCell = true;
				}
			}
			else if (selectedBoardItem.IsDistributionBoardType)
			{
				uint circuitID = 0;
				if (table.Rows[cell.RowIndex].TryGetCircuitID(ref circuitID) == true)
				{
					value = this.GetLoadCapacityByItem(itemInfo, cell.RowIndex, out isAutoValue);
				}
				else
				{
					// An empty distribution row gets no subtotal. The value stays 0, so the cell
					// shows nothing, although both flags are set.
					isAutoValue = true;
					isEmptyCell = true;
				}
			}
			string text = "";
			// Zero and negative values give an empty string, so a row without capacity looks
			// blank. Subtotals of empty rows are wrapped in parentheses, for example "(15)".
			if (value > 0)
			{
				text = value.ToString();
				if (isEmptyCell)
				{
					text = "(" + text + ")";
				}
			}
			return text;
		}
		/// <summary>
		/// Paints a load-capacity cell itself instead of relying on its stored Value, so the shown
		/// number always reflects the current table and pending panel values. The new-row
		/// placeholder is left unpainted.
		/// </summary>
		private void LoadCapacityCell_CellContentPainting(object sender, DataGridViewCellContentPaintingEventArgs e)
		{
			DataGridViewCell cell = sender as DataGridViewCell;
			if (cell != null && !cell.OwningRow.IsNewRow)
			{
				string text = "";
				bool isEmptyCell = false;
				bool isLoadCapacityDefault = false;
				text = this.LoadCapacityCell_GetCellDisplayValue(cell, out isEmptyCell, out isLoadCapacityDefault);
				bool isSelected = (e.State & DataGridViewElementStates.Selected) != 0;
				Color backColor;
				Color foreColor;
				// A selected cell keeps the selection colours even when its value is automatic, so
				// the blue marking only shows on unselected cells.
				if (isSelected)
				{
					foreColor = e.Style.SelectionForeColor;
					backColor = e.Style.SelectionBackColor;
				}
				else
				{
					// Read-only cells get the control background only in edit mode. In viewer mode
					// they keep the style's normal background.
					if ((this.viewerMode == false && cell.ReadOnly))
					{
						foreColor = e.Style.ForeColor;
						backColor = SystemColors.Control;
					}
					else
					{
						foreColor = e.Style.ForeColor;
						backColor = e.Style.BackColor;
					}
					if (isLoadCapacityDefault)
					{
						foreColor = Color.FromKnownColor(KnownColor.Blue);
					}
				}

				Rectangle bounds = e.Bounds;
				ValleLia.Forms.ControlPaint.DrawTextItem(
					e.Graphics,
					text,
					e.Style.Font,
					bounds,
					foreColor,
					backColor,
					true);
			}
			return;
		}






		//	--------------------------------
		//	
		//	 LoadCapacityIndividual
		//	
		//	--------------------------------
		private IList<double> GetLoadCapacityIndividualsByItem(ElectricBoardTypeSettingItemInfo itemInfo, int rowIndex, out bool isAutoValue)
		{
			List<double> result = new List<double>();
			isAutoValue = false;
			if (rowIndex >= 0 && rowIndex < this.dataGridView.RowCount)
			{
				DataGridViewRow dataGridViewRow = this.dataGridView.Rows[rowIndex];
				ElectricBoardManagementInfoBoardItem selectedBoardItem = this.boardManagementInfo.get_BoardItem(this.selectedBoardID);

				if (selectedBoardItem == null)
				{
					return result;
				}
				if (selectedBoardItem.IsSwitchBoardType)
				{
					return result;
				}
				ElectricBoardManagementTable table = this.BoardManagementTable;

				if (table == null)
				{
					return result;
				}
				uint circuitID = 0;
				if (table.Rows[rowIndex].TryGetCircuitID(ref circuitID) == false)
				{
					return result;
				}
				ElectricBoardManagementInfoCircuitItem circuitItem = this.boardManagementInfo.get_CircuitItem(circuitID);
				if (circuitItem == null)
					return result;

				if (itemInfo.ItemType == ElectricBoardTypeSettingItemInfo.SystemItem.LoadCapacityVAIndividual
					|| itemInfo.ItemType == ElectricBoardTypeSettingItemInfo.SystemItem.LoadCapacitykVAIndividual)
				{
					double loadCapacity;
					// A pending value in the panel's VA dictionary gives a single-item list and
					// counts as entered. Without one, the circuit's own list is returned and
					// flagged as automatic.
					if (this.boardManagementPanel.LoadCapacitiesForUpdateVA.TryGetValue(circuitItem.ID, out loadCapacity))
					{
						result.Add(loadCapacity);
					}
					else
					{
						result = circuitItem.LoadCapacityIndividual_VA;
						isAutoValue = true;
					}
				}
				else if (itemInfo.ItemType == ElectricBoardTypeSettingItemInfo.SystemItem.LoadCapacityWIndividual
					|| itemInfo.ItemType == ElectricBoardTypeSettingItemInfo.SystemItem.LoadCapacitykWIndividual)
				{
					double loadCapacity;
					if (this.boardManagementPanel.LoadCapacitiesForUpdateW.TryGetValue(circuitItem.ID, out loadCapacity))
					{
						result.Add(loadCapacity);
					}
					else
					{
						result = circuitItem.LoadCapacityIndividual_W;
						isAutoValue = true;
					}
				}
				return result;
			}
			return result;
		}
		/// <summary>
		/// Formats the per-machine list as comma-separated text. isKilo is set only for the kVA and
		/// kW individual item types and is passed on to the shared formatter.
		/// </summary>
		private string LoadCapacityIndividualCell_GetCellDisplayValue(DataGridViewCell cell, out bool isAutoValue)
		{
			isAutoValue = false;
			ElectricBoardManagementInfoBoardItem selectedBoardItem = this.boardManagementInfo.get_BoardItem(selectedBoardID);
			if (selectedBoardItem == null)
			{
				return "";
			}
			if (this.BoardManagementTable == null)
			{
				return "";
			}
			ElectricBoardTypeSettingItemInfo itemInfo = this.GetBoardItemInfo(cell.ColumnIndex);
			if (itemInfo == null)
			{
				return "";
			}
			IList<double> displayValues = this.GetLoadCapacityIndividualsByItem(itemInfo, cell.RowIndex, out isAutoValue);
			bool isKilo =
				(itemInfo.ItemType == ElectricBoardTypeSettingItemInfo.SystemItem.LoadCapacitykVAIndividual
				|| itemInfo.ItemType == ElectricBoardTypeSettingItemInfo.SystemItem.LoadCapacitykWIndividual) ? true : false;
			return ElectricBoardManagementInfo.CreateDisplayTextCommaSeparatedForDouble(displayValues, isKilo: isKilo);
		}
		/// <summary>
		/// Paints the same way as the load-capacity cells, except that the text comes from the
		/// per-machine list.
		/// </summary>
		private void LoadCapacityIndividualCell_CellContentPainting(object sender, DataGridViewCellContentPaintingEventArgs e)
		{
			DataGridViewCell cell = sender as DataGridViewCell;
			if (cell != null && !cell.OwningRow.IsNewRow)
			{
				bool isLoadCapacityDefault = false;
				string text = this.LoadCapacityIndividualCell_GetCellDisplayValue(cell, out isLoadCapacityDefault);
				bool isSelected = (e.State & DataGridViewElementStates.Selected) != 0;
				Color backColor;
				Color foreColor;
				if (isSelected)
				{
					foreColor = e.Style.SelectionForeColor;
					backColor = e.Style.SelectionBackColor;
				}
				else
				{
					if ((this.viewerMode == false && cell.ReadOnly))
					{
						foreColor = e.Style.ForeColor;
						backColor = SystemColors.Control;
					}
					else
					{
						foreColor = e.Style.ForeColor;
						backColor = e.Style.BackColor;
					}
					if (isLoadCapacityDefault)
					{
						foreColor = Color.FromKnownColor(KnownColor.Blue);
					}
				}

				Rectangle bounds = e.Bounds;
				ValleLia.Forms.ControlPaint.DrawTextItem(
					e.Graphics,
					text,
					e.Style.Font,
					bounds,
					foreColor,
					backColor,
					true);
			}
			return;
		}







		/// 
		/// テキストセルのドロップダウンボタンクリックイベント
		/// 
		private void TextCell_DropDownButtonClicked(object sender, DataGridViewCellEventArgs e)
		{
			// Ends any edit in progress first, so the value read from the cell below is the
			// committed one.
			this.dataGridView.EndEdit();

			DataGridViewCell cell = sender as DataGridViewCell;
			if (cell != null)
			{
				ElectricBoardTypeSettingItemInfo itemInfo = this.dataGridView.Columns[cell.ColumnIndex].Tag as ElectricBoardTypeSettingItemInfo;
				// Only custom text cells get a drop-down. For the circuit-name column, the list is
				// filled from circuitNumberSubScriptValueList, and for other columns it stays
				// empty.
				if (typeof(DataGridViewCustomTextCell).IsInstanceOfType(cell))
				{
					//	アイテム取得
					ValueList valueList = new ValueList();
					DataGridViewCustomTextCell textCell = cell as DataGridViewCustomTextCell;
					if (itemInfo.ItemType == ElectricBoardTypeSettingItemInfo.SystemItem.CircuitName)
					{
						valueList.AddRange(circuitNumberSubScriptValueList);
					}
					//	表示矩形取得
					Rectangle rect = this.dataGridView.GetCellDisplayRectangle(textCell.ColumnIndex, textCell.RowIndex, true);
					//	クライアント座標からスクリーン座標に変換
					Point pt = this.dataGridView.PointToScreen(new Point(0, 0));
					// GetCellDisplayRectangle is in grid client coordinates. Shifting it by the
					// grid's screen origin lets the drop-down form be placed over the cell on
					// screen.
					rect.Offset(pt);
					//	フォームを開く
					DropDownFormListBox dropDown = new DropDownFormListBox();
					dropDown.SetDropDownItems(valueList);
					if (textCell.Value != null)
					{
						// Preselects the entry that matches the current text. An empty cell starts
						// at the first entry.
						dropDown.SelectedIndex = valueList.get_IndexOfValue(textCell.Value.ToString());
					}
					else
					{
						dropDown.SelectedIndex = 0;
					}
					dropDown.CalcBounds(rect);
					dropDown.Selected += new SelectedIndexEventHandler(this.TextCell_DropDownSelected);
					dropDown.Show(this.dataGridView);
				}
			}
		}
		/// 
		/// テキストセルのドロップダウンが選択されたイベント
		/// 
		private void TextCell_DropDownSelected(object sender, SelectedIndexEventArgs e)
		{
			// The event only carries an index. So the handler uses the grid's current cell and
			// rebuilds the same value list to turn the index back into an item, which means the
			// list must be built in the same order as when it was opened.
			DataGridViewCell cell = this.dataGridView.CurrentCell;
			if (cell != null)
			{
				ElectricBoardTypeSettingItemInfo itemInfo = (ElectricBoardTypeSettingItemInfo)this.dataGridView.Columns[cell.ColumnIndex].Tag;
				if (typeof(DataGridViewCustomTextCell).IsInstanceOfType(cell))
				{
					DataGridViewCustomTextCell textCell = cell as DataGridViewCustomTextCell;
					//	アイテム取得
					ValueList valueList = new ValueList();
					if (itemInfo.ItemType == ElectricBoardTypeSettingItemInfo.SystemItem.CircuitName)
					{
						valueList.AddRange(circuitNumberSubScriptValueList);
					}
					ValueListItem item = valueList[e.Index];
					if (item != null)
					{
						ElectricBoardManagementTable table = this.BoardManagementTable;
						if (table != null)
						{
							if (itemInfo.ItemType == ElectricBoardTypeSettingItemInfo.SystemItem.CircuitName)
							{
								// OnChangedCell is called with the new name before the cell value
								// and the table row are updated.
								this.OnChangedCell(item.Name, cell, itemInfo);
							}
							textCell.Value = item.Name;
							// The table row is the data behind the grid, so the chosen text is
							// also stored there under the column's item ID.
							table.Rows[textCell.RowIndex].SetCellText(itemInfo.ItemId, textCell.Value.ToString());

							if (itemInfo.ItemType == ElectricBoardTypeSettingItemInfo.SystemItem.CircuitName)
							{
								// Changing a circuit name refreshes the total load-capacity label,
								// and the info is backed up only after the table holds the new
								// text.
								this.UpdateLoadCapacityAllSumLabel();
							}

							boardManagementPanel.BackupBoardManagementInfo();
						}
					}
				}
			}
		}

		/// 
		/// フリーテキストセルのドロップダウンボタンクリックイベント
		/// 
		private void FreeTextCell_DropDownButtonClicked(object sender, DataGridViewCellEventArgs e)
		{
			// Commits any edit in progress before opening the history list.
			this.dataGridView.EndEdit();

			DataGridViewCell cell = sender as DataGridViewCell;
			if (cell != null)
			{
				ElectricBoardTypeSettingItemInfo itemInfo = this.dataGridView.Columns[cell.ColumnIndex].Tag as ElectricBoardTypeSettingItemInfo;
				if (typeof(DataGridViewCustomTextCell).IsInstanceOfType(cell))
				{
					ElectricBoardManagementInfoBoardItem selectedBoardItem = this.boardManagementInfo.get_BoardItem(this.selectedBoardID);
					if (selectedBoardItem != null)
					{
						StringCollection textHistory = new StringCollection();

						//	表示矩形取得
						Rectangle rect = this.dataGridView.GetCellDisplayRectangle(cell.ColumnIndex, cell.RowIndex, true);
						//	クライアント座標からスクリーン座標に変換
						Point pt = this.dataGridView.PointToScreen(new Point(0, 0));
						rect.Offset(pt);
						// The history is stored under a key made from the board type name and the
						// column title, so each board type and column keeps its own list of past
						// entries.
						DropDownFormPinList dropDown = new DropDownFormPinList("Cmd.BoardManagement.TextHistory."
							+ selectedBoardItem.BoardTypeSettingTypeInfo.TypeName + "." + itemInfo.ItemTitle,
							textHistory);
						dropDown.SetBounds(rect);
						dropDown.Closed += FreeTextCell_DropDownHistoryClosed;
						dropDown.Show(this);
					}
				}
			}
		}
		/// 
		/// フリーテキストセルの履歴が閉じたイベント
		/// 
		private void FreeTextCell_DropDownHistoryClosed(string text, List<bool> checkes)
		{
			// Writes the chosen history text into the current cell and its table row. Empty or
			// null text leaves the cell unchanged and skips the backup.
			DataGridViewCell cell = this.dataGridView.CurrentCell;
			if (cell != null)
			{
				if (!string.IsNullOrEmpty(text))
				{
					ElectricBoardTypeSettingItemInfo itemInfo = (ElectricBoardTypeSettingItemInfo)this.dataGridView.Columns[cell.ColumnIndex].Tag;
					if (itemInfo != null)
					{
						cell.Value = text;
						ElectricBoardManagementTable table = this.BoardManagementTable;
						if (table != null)
						{
							table.Rows[cell.RowIndex].SetCellText(itemInfo.ItemId, cell.Value.ToString());

							boardManagementPanel.BackupBoardManagementInfo();
						}
					}
				}
			}
		}

		/// <summary>
		/// Returns the phases of a circuit row. A pending phase in the panel gives a one-item
		/// collection. Otherwise the circuit's own phases are returned and flagged as automatic.
		/// Switchboards and rows without a circuit give an empty collection.
		/// </summary>
		private StringCollection GetPhasesByItem(ElectricBoardTypeSettingItemInfo itemInfo, int rowIndex, out bool isAutoValue)
		{
			StringCollection result = new StringCollection();
			string tempValue = null;
			isAutoValue = false;
			if (rowIndex >= 0 && rowIndex < this.dataGridView.RowCount)
			{
				ElectricBoardManagementInfoBoardItem selectedBoardItem = this.boardManagementInfo.get_BoardItem(this.selectedBoardID);

				if (selectedBoardItem == null)
				{
					return result;
				}
				if (selectedBoardItem.IsSwitchBoardType)
				{
					return result;
				}
				ElectricBoardManagementTable table = this.BoardManagementTable;

				if (table == null)
				{
					return result;
				}
				uint circuitID = 0;
				if (table.Rows[rowIndex].TryGetCircuitID(ref circuitID) == false)
				{
					return result;
				}

				ElectricBoardManagementInfoCircuitItem circuitItem = this.boardManagementInfo.get_CircuitItem(circuitID);
				if (circuitItem == null)
					return result;
				// Only the Phase item type is filled, so any other column returns an empty
				// collection with isAutoValue false.
				if (itemInfo.ItemType == ElectricBoardTypeSettingItemInfo.SystemItem.Phase)
				{
					tempValue = "";
					if (this.boardManagementPanel.PhasesForUpdate.TryGetValue(circuitItem.ID, out tempValue))
					{
						result.Add(tempValue);
					}
					else
					{
						result = circuitItem.Phases;
						isAutoValue = true;
					}
				}

				return result;
			}
			return result;
		}

		/// <summary>
		/// Joins the phase collection into comma-separated text for display.
		/// </summary>
		private string PhaseCell_GetCellDisplayValue(DataGridViewCell cell, out bool isAutoValue)
		{
			isAutoValue = false;

			ElectricBoardManagementInfoBoardItem selectedBoardItem = this.boardManagementInfo.get_BoardItem(selectedBoardID);
			if (selectedBoardItem == null)
			{
				return "";
			}

			if (this.BoardManagementTable == null)
			{
				return "";
			}
			ElectricBoardTypeSettingItemInfo itemInfo = this.GetBoardItemInfo(cell.ColumnIndex);
			if (itemInfo == null)
			{
				return "";
			}

			string text = ElectricBoardManagementInfo.CreateDisplayTextCommaSeparated(
				this.GetPhasesByItem(itemInfo, cell.RowIndex, out isAutoValue));
			return text;
		}

		/// <summary>
		/// Paints phase cells like the load-capacity cells, blue when the phases come from the
		/// circuit, but passes false as the last drawing argument.
		/// </summary>
		private void PhaseCell_CellContentPainting(object sender, DataGridViewCellContentPaintingEventArgs e)
		{
			DataGridViewCell cell = sender as DataGridViewCell;
			if (cell != null && !cell.OwningRow.IsNewRow)
			{
				string text = "";
				bool isLoadCapacityDefault = false;
				text = this.PhaseCell_GetCellDisplayValue(cell, out isLoadCapacityDefault);
				bool isSelected = (e.State & DataGridViewElementStates.Selected) != 0;
				Color backColor;
				Color foreColor;
				if (isSelected)
				{
					foreColor = e.Style.SelectionForeColor;
					backColor = e.Style.SelectionBackColor;
				}
				else
				{
					if ((this.viewerMode == false && cell.ReadOnly))
					{
						foreColor = e.Style.ForeColor;
						backColor = SystemColors.Control;
					}
					else
					{
						foreColor = e.Style.ForeColor;
						backColor = e.Style.BackColor;
					}
					if (isLoadCapacityDefault)
					{
						foreColor = Color.FromKnownColor(KnownColor.Blue);
					}
				}

				Rectangle bounds = e.Bounds;
				ValleLia.Forms.ControlPaint.DrawTextItem(
					e.Graphics,
					text,
					e.Style.Font,
					bounds,
					foreColor,
					backColor,
					false);
			}
			return;
		}

		/// <summary>
		/// Opens a pinned history list for a phase cell, under the same key scheme as the free-text
		/// history.
		/// </summary>
		private void PhaseCell_DropDownButtonClicked(object sender, DataGridViewCellEventArgs e)
		{
			this.dataGridView.EndEdit();

			DataGridViewCell cell = sender as DataGridViewCell;
			if (cell != null)
			{
				ElectricBoardTypeSettingItemInfo itemInfo = this.dataGridView.Columns[cell.ColumnIndex].Tag as ElectricBoardTypeSettingItemInfo;
				if (typeof(DataGridViewCustomTextCell).IsInstanceOfType(cell))
				{
					ElectricBoardManagementInfoBoardItem selectedBoardItem = this.boardManagementInfo.get_BoardItem(this.selectedBoardID);
					if (selectedBoardItem != null)
					{
						DataGridViewCustomTextCell textCell = cell as DataGridViewCustomTextCell;
						StringCollection textHistory = new StringCollection();

						//	表示矩形取得
						Rectangle rect = this.dataGridView.GetCellDisplayRectangle(textCell.ColumnIndex, textCell.RowIndex, true);
						//	クライアント座標からスクリーン座標に変換
						Point pt = this.dataGridView.PointToScreen(new Point(0, 0));
						rect.Offset(pt);
						//	フォームを開く
						string settingNameCountDefault = "Cmd.BoardManagement.TextHistory."
							+ selectedBoardItem.BoardTypeSettingTypeInfo.TypeName + "."
							+ itemInfo.ItemTitle + ".Count";
						DropDownFormPinList dropDown = new DropDownFormPinList("Cmd.BoardManagement.TextHistory."
							+ selectedBoardItem.BoardTypeSettingTypeInfo.TypeName + "."
							+ itemInfo.ItemTitle,
							textHistory);

						// The list is seeded with every entry of phaseTypeValueList, and pinned,
						// only while Application.Parameters has no entry under the history key
						// followed by ".Count".
						if (!ValleLia.Application.Parameters.ContainsKey(settingNameCountDefault))
						{
							foreach (ValueListItem valueListItem in this.phaseTypeValueList)
							{
								dropDown.AddItem(valueListItem.Name, true);
							}
						}

						dropDown.SetBounds(rect);
						// The chosen phase is handled by PhaseCell_DropDownHistoryClosed when the
						// list closes.
						dropDown.Closed += PhaseCell_DropDownHistoryClosed;
						dropDown.Show(this);
					}
				}
			}
		}
	}
}
