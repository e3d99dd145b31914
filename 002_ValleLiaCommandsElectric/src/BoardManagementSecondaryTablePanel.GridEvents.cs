/*
 * Handles the grid events of the secondary table panel and computes and paints its load-capacity
 * cells. Grid edits such as added rows and dragged rows are passed on to the board's
 * ElectricBoardManagementSecondaryTable and, for non-root switch boards, to the main-line branch
 * data, followed by a tree refresh and a backup. The shared skipEvent flag is raised when a
 * row-move insert begins and cleared when it completes; while it is set, the width-saving,
 * selection and row-move checks do nothing. Load capacities come from child boards or circuits,
 * summed recursively where a value is automatic, and automatic values are painted in blue.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using ValleLia.Forms.Controls;
using ValleLia.Tools;
using ValleLia.Math;
using static ValleLia.Application;
using ControlPaint = ValleLia.Forms.ControlPaint;
using SystemColors = System.Drawing.SystemColors;

namespace ValleLia.Commands.Electric
{
	public partial class BoardManagementSecondaryTablePanel : UserControl
	{
		#region Event handlers

		/// <summary>
		/// Fits a column to its contents: the width starts at the header text plus 10 device
		/// pixels, and each row's measured content (plus 4, plus button widths) can raise it.
		/// Setting e.Handled keeps the grid's own sizing from overriding the result.
		/// </summary>
		private void DataGridView_ColumnDividerDoubleClick(object sender, DataGridViewColumnDividerDoubleClickEventArgs e) {
			if (0 <= e.ColumnIndex && e.ColumnIndex < dataGridView.ColumnCount) {
				ElectricBoardManagementInfoBoardItem boardItem = boardManagementInfo.get_BoardItem(selectedBoardID);
				if (boardItem == null) {
					return;
				}
				// A null item info marks the row-number column, whose text comes from
				// RowNumberCell_GetCellDisplayValue instead of GetCellText.
				ElectricBoardTypeSettingSecondaryItemInfo itemInfo = GetBoardItemInfo(e.ColumnIndex);
				Size size = ControlPaint.MeasureTextItem(dataGridView.Columns[e.ColumnIndex].HeaderText, dataGridView.Font);
				size.Width += DpiHelper.ToDevice(10);
				foreach (DataGridViewRow row in dataGridView.Rows) {
					if (row.IsNewRow) { continue; }
					DataGridViewCell cell = row.Cells[e.ColumnIndex];
					string cellDisplayValue;
					bool drawImage = false;
					if (itemInfo == null) {
						cellDisplayValue = RowNumberCell_GetCellDisplayValue(cell);
					} else {
						cellDisplayValue = GetCellText(cell, itemInfo);
						// Icon and name cells always carry the board image, the debug column only
						// in debug mode, and the equipment column only on switch boards; the
						// measurement must include that image.
						switch (itemInfo.ItemType) {
							case ElectricBoardTypeSettingSecondaryItemType.Item_BTS2_Icon:
							case ElectricBoardTypeSettingSecondaryItemType.Item_BTS3_Name:
								drawImage = true;
								break;
							case ElectricBoardTypeSettingSecondaryItemType.Item_BTS4_Debug:
								drawImage = boardManagementPanel.Debug;
								break;
							case ElectricBoardTypeSettingSecondaryItemType.Item_BTS6_Equipment:
								drawImage = boardItem.IsSwitchBoardType;
								break;
						}
					}
					Size imageSize = new Size();
					if (drawImage) {
						imageSize = ControlPaint.MeasureImageItem(SmallImages["ElectricBoardManagementInfoBoardItem"], cellDisplayValue, dataGridView.Font);
					} else {
						imageSize = ControlPaint.MeasureTextItem(cellDisplayValue, dataGridView.Font);
					}
					imageSize.Width += DpiHelper.ToDevice(4);
					// The listed item types get no extra width for buttons; every other type adds
					// 18 device pixels for each visible image or drop-down button and the combo
					// column's drop-down width when editable. For example, a header of 60 becomes
					// 70, and a 50-wide cell with one button gives 50+4+18=72, so the column
					// becomes 72.
					if (itemInfo != null) {
						switch (itemInfo.ItemType) {
							case ElectricBoardTypeSettingSecondaryItemType.Item_BTS4_Debug:
							case ElectricBoardTypeSettingSecondaryItemType.Item_BTS9_LoadCapacity_kVA:
							case ElectricBoardTypeSettingSecondaryItemType.Item_BTS10_LoadCapacity_VA:
							case ElectricBoardTypeSettingSecondaryItemType.Item_BTS11_LoadCapacity_kW:
							case ElectricBoardTypeSettingSecondaryItemType.Item_BTS12_LoadCapacity_W:
							case ElectricBoardTypeSettingSecondaryItemType.Item_BTS13_LoadCurrent_A:
							case ElectricBoardTypeSettingSecondaryItemType.Item_BTS14_OutputType:
							case ElectricBoardTypeSettingSecondaryItemType.Item_BTS15_Capacity_kVA:
							case ElectricBoardTypeSettingSecondaryItemType.Item_BTS16_Capacity_VA:
							case ElectricBoardTypeSettingSecondaryItemType.Item_BTS20_Enclosure:
							case ElectricBoardTypeSettingSecondaryItemType.Item_BTS23_WiringTubeSize:
							case ElectricBoardTypeSettingSecondaryItemType.Item_BTS24_WiringBoxDepth:
							case ElectricBoardTypeSettingSecondaryItemType.Item_BTS25_ClassicalFuse_A:
							case ElectricBoardTypeSettingSecondaryItemType.Item_BTS28_SpecificationName:
							case ElectricBoardTypeSettingSecondaryItemType.Item_BTS29_BreakerFrame_AF:
								break;
							default:
								if (cell is DataGridViewCustomTextCell) {
									var cc = (DataGridViewCustomTextCell)cell;
									if (cc.ShowImageButton) {
										imageSize.Width += DpiHelper.ToDevice(18);
									}
									if (cc.ShowDropDownButton) {
										imageSize.Width += DpiHelper.ToDevice(18);
									}
								}
								if (cell.OwningColumn is DataGridViewCustomComboBoxColumn) {
									var cc = (DataGridViewCustomComboBoxColumn)cell.OwningColumn;
									if (!cc.ReadOnly) {
										imageSize.Width += cc.DropDownButtonWidth;
									}
								}
								break;
						}
					}
					if (size.Width < imageSize.Width) {
						size.Width = imageSize.Width;
					}
				}
				dataGridView.Columns[e.ColumnIndex].Width = size.Width;
				e.Handled = true;
			}
			return;
		}

		/// <summary>
		/// Saves a user-resized width per board type and item, for example under the key
		/// "Cmd.BoardManagementSecondaryTablePanel.ColumnWidth.&lt;TypeId&gt;.&lt;ItemId&gt;". A
		/// column without item info in its Tag uses item 0.
		/// </summary>
		private void DataGridView_ColumnWidthChanged(object sender, DataGridViewColumnEventArgs e) {
			if (!skipEvent) {
				ElectricBoardTypeSettingTypeInfo typeInfo = GetBoardTypeInfo();
				if (typeInfo == null) {
					return;
				}
				var info = e.Column.Tag as ElectricBoardTypeSettingSecondaryItemInfo;
				string key = $"Cmd.BoardManagementSecondaryTablePanel.ColumnWidth.{typeInfo.TypeId}.";
				if (info != null) {
					key += $"{info.ItemId}";
				} else {
					key += "0";
				}
				boardManagementPanel.Command.Settings.SetDots(key, e.Column.Width);
			}
		}

		/// <summary>
		/// Updates the button and context-menu states from the selection and, in debug mode, shows
		/// the parent ID of a single selected cell and mirrors the selected rows into the debug
		/// tree panel.
		/// </summary>
		private void DataGridView_SelectionChanged(object sender, EventArgs e) {
			ElectricBoardManagementInfoBoardItem boardItem = null;
			ElectricBoardManagementInfoMainLineItem mainLineItem = null;
			if (skipEvent) {
				return;
			}
			deleteButton.Enabled = dataGridView.SelectedCells.Count != 0;
			sortButton.Enabled = dataGridView.SelectedCells.Count != 0;
			int startCol = dataGridView.SelectedArea.ColumnIndex;
			// The selected area spans its first column plus ColumnCount-1, so a start of 2 with 3
			// columns covers columns 2 to 4.
			int endCol = dataGridView.SelectedArea.ColumnCount + startCol - 1;
			bool autoCompleteMenuIndexInRange = false;
			bool containsMachineName = false;
			for (int i = 0; i < dataGridView.Columns.Count; ++i) {
				ElectricBoardTypeSettingSecondaryItemInfo itemInfo = GetBoardItemInfo(i);
				if (itemInfo == null) {
					continue;
				}
				if (itemInfo.ItemType == ElectricBoardTypeSettingSecondaryItemType.Item_BTS36_MachineName) {
					if (startCol <= i && i <= endCol) {
						autoCompleteMenuIndexInRange = true;
					}
					containsMachineName = true;
				}
			}
			// The first menu item needs a machine-name column inside the selection; the second
			// only needs such a column to exist anywhere in the grid.
			autoCompleteMenuItem.Enabled = autoCompleteMenuIndexInRange;
			autoCompleteMenuItem2.Enabled = containsMachineName;
			// With more than one selected cell the debug label keeps its previous text.
			if (boardManagementPanel.Debug) {
				if (dataGridView.SelectedCells.Count == 1) {
					DataGridViewCell cell = dataGridView.SelectedCells[0];
					if (cell.Value is ElectricBoardManagementSecondaryTableBoardItemCell boardItemCell) {
						boardItem = null;
						if (boardManagementInfo.TryGetBoardItem(boardItemCell.BoardID, ref boardItem)) {
							debugParentLabel.Text = $"Parent main line id = {boardItem.ParentMainLineID}";
						}
					} else if (cell.Value is ElectricBoardManagementSecondaryTableMainLineItemCell mainLineItemCell) {
						mainLineItem = null;
						if (boardManagementInfo.TryGetMainLineItem(mainLineItemCell.MainLineID, ref mainLineItem)) {
							debugParentLabel.Text = $"Parent board id = {mainLineItem.ParentBoardID}";
						}
					} else {
						debugParentLabel.Text = "";
					}
				}
				boardManagementPanel.DebugMainLineTreeViewPanel.SetSelectedRows(this.SelectedTableRows);
			}
		}

		/// <summary>
		/// A row drag may start only from column 0, which CellBeforeSelect turns into full-row
		/// selection, or when there is no current cell.
		/// </summary>
		private void DataGridView_RowsMoveStart(object sender, DataGridViewRowsMoveStartEventArgs e) {
			if (dataGridView.CurrentCell != null && dataGridView.CurrentCell.ColumnIndex != 0) {
				e.Cancel = true;
			}
		}

		/// <summary>
		/// Finishes a row move. skipEvent is cleared first, so the early returns below still leave
		/// event handling enabled.
		/// </summary>
		private void DataGridView_RowsMoveInserted(object sender, DataGridViewRowsMoveInsertEventArgs e) {
			skipEvent = false;
			ElectricBoardManagementInfoBoardItem boardItem = boardManagementInfo.get_BoardItem(selectedBoardID);
			if (boardItem == null) {
				return;
			}

			ElectricBoardManagementSecondaryTable table = this.BoardManagementSecondaryTable;
			if (table == null) {
				return;
			}

			// On a non-root switch board the moved rows own main-line branches, which are removed
			// first, captured in movedBranch and reinserted after the table move.
			if (boardItem.IsSwitchBoardType && !boardItem.IsRootBoard) {
				List<int> tmpList = new List<int>();
				int[] indexes = e.RowIndexes;
				for (int i = 0; i < indexes.Length; ++i) {
					// Inserting at position 0 reverses the order of the moved indexes before the
					// rows are deleted.
					tmpList.Insert(0, indexes[i]);
				}
				List<ElectricMainLineManagementInfoBranchItem> movedBranch = null;
				List<uint> deletedMainLs = MainLineManagement_DeleteRows(selectedBoardID, tmpList, ref movedBranch);

				var addedMainLineIDs = new List<uint>();
				// The child main-line IDs are captured before the move so the branch combination
				// step can compare them with the deleted ones.
				addedMainLineIDs.AddRange(boardItem.GetChildMainLineIDs());
				if (!table.Move(e.RowIndexes, e.TargetRowIndex)) {
					return;
				}
				MainLineManagement_CombineMainLineBranches(selectedBoardID, addedMainLineIDs, deletedMainLs);
				int indexTarget = e.TargetRowIndex;
				int countMinus = 0;
				// Each moved row above the target shifts the insertion point up by one; moving
				// rows 1 and 2 to target 5 gives countMinus -2 and inserts the branches at 3.
				for (int i = tmpList.Count - 1; i >= 0; --i) {
					if (tmpList[i] < indexTarget) {
						countMinus += -1;
					}
				}
				MainLineManagement_InsertBranchiesToBoard(selectedBoardID, countMinus + indexTarget, movedBranch);
			} else {
				if (!table.Move(e.RowIndexes, e.TargetRowIndex)) {
					return;
				}
			}
			// Backup
			boardManagementPanel.UpdateTreeView();
			boardManagementPanel.BackupBoardManagementInfo();
		}

		/// <summary>
		/// Raises skipEvent for the duration of the move so RowsMove, SelectionChanged and
		/// ColumnWidthChanged ignore intermediate grid changes until RowsMoveInserted clears it.
		/// </summary>
		private void DataGridView_RowsMoveInsert(object sender, DataGridViewRowsMoveInsertEventArgs e) {
			skipEvent = true;
		}

		/// <summary>
		/// Vetoes a move by setting e.RowsMove to false when there is no selected board, no table,
		/// or the table rejects the target position.
		/// </summary>
		private void DataGridView_RowsMove(object sender, DataGridViewRowsMoveEventArgs e) {
			if (skipEvent) {
				return;
			}
			ElectricBoardManagementInfoBoardItem boardItem = boardManagementInfo.get_BoardItem(selectedBoardID);
			if (boardItem == null) {
				e.RowsMove = false;
				return;
			}

			ElectricBoardManagementSecondaryTable table = this.BoardManagementSecondaryTable;
			if (table == null) {
				e.RowsMove = false;
				return;
			}

			if (!table.EnabledMoveTarget(e.RowIndexes, e.TargetRowIndex)) {
				e.RowsMove = false;
				return;
			}
		}

		/// <summary>
		/// Adds the numeric key filter to the text-box editor only for the numeric item columns
		/// and, on distribution boards, the board-cable column.
		/// </summary>
		private void DataGridView_EditingControlShowing(object sender, DataGridViewEditingControlShowingEventArgs e) {
			ElectricBoardManagementInfoBoardItem boardItem = boardManagementInfo.get_BoardItem(selectedBoardID);
			if (boardItem == null) {
				return;
			}

			var textBox = e.Control as DataGridViewTextBoxEditingControl;
			if (textBox != null) {
				// A new delegate for the same instance method compares equal to the one added
				// earlier, so removing it first keeps a reused editing control from stacking
				// handlers or keeping the filter in other columns.
				var handler = new KeyPressEventHandler(TextBoxCellKeyPressHandler);
				textBox.KeyPress -= handler;

				ElectricBoardTypeSettingSecondaryItemInfo itemInfo = GetBoardItemInfo(dataGridView.CurrentCell.ColumnIndex);
				if (itemInfo != null) {
					switch (itemInfo.ItemType) {
						case ElectricBoardTypeSettingSecondaryItemType.Item_BTS9_LoadCapacity_kVA:
						case ElectricBoardTypeSettingSecondaryItemType.Item_BTS10_LoadCapacity_VA:
						case ElectricBoardTypeSettingSecondaryItemType.Item_BTS11_LoadCapacity_kW:
						case ElectricBoardTypeSettingSecondaryItemType.Item_BTS12_LoadCapacity_W:
						case ElectricBoardTypeSettingSecondaryItemType.Item_BTS13_LoadCurrent_A:
						case ElectricBoardTypeSettingSecondaryItemType.Item_BTS14_OutputType:
						case ElectricBoardTypeSettingSecondaryItemType.Item_BTS15_Capacity_kVA:
						case ElectricBoardTypeSettingSecondaryItemType.Item_BTS16_Capacity_VA:
						case ElectricBoardTypeSettingSecondaryItemType.Item_BTS28_SpecificationName:
						case ElectricBoardTypeSettingSecondaryItemType.Item_BTS23_WiringTubeSize:
						case ElectricBoardTypeSettingSecondaryItemType.Item_BTS29_BreakerFrame_AF:
						case ElectricBoardTypeSettingSecondaryItemType.Item_BTS24_WiringBoxDepth:
						case ElectricBoardTypeSettingSecondaryItemType.Item_BTS25_ClassicalFuse_A:
						case ElectricBoardTypeSettingSecondaryItemType.Item_BTS20_Enclosure:
							textBox.KeyPress += handler;
							break;

						case ElectricBoardTypeSettingSecondaryItemType.Item_BTS35_Remarks:
							break;

						case ElectricBoardTypeSettingSecondaryItemType.Item_BTS7_BoardCable when boardItem.IsDistributionBoardType:
							// switchBoardType は、セル再利用時に備えて、KeyPress-=handlerしたままイベント登録しない
							textBox.KeyPress += handler;
							break;
					}
				}
			}
		}

		/// <summary>
		/// e.Row is the grid's empty new-row placeholder, so the row just committed is the one
		/// above it.
		/// </summary>
		private void DataGridView_UserAddedRow(object sender, DataGridViewRowEventArgs e) {
			ElectricBoardManagementInfoBoardItem boardItem = boardManagementInfo.get_BoardItem(selectedBoardID);
			if (boardItem == null) { return; }

			ElectricBoardManagementSecondaryTable table = this.BoardManagementSecondaryTable;
			if (table == null) {
				return;
			}

			var row = dataGridView.Rows[e.Row.Index - 1];
			SetCells(row);
			// AddRow returns the index of the last table row, which on a non-root switch board is
			// registered as a branch of its parent main line when the row has one.
			int lastTableIndex = table.AddRow(1);

			if (boardItem.IsSwitchBoardType && !boardItem.IsRootBoard) {
				uint mainLineID = 0;
				if (table.Rows[lastTableIndex].TryGetParentMainLineID(ref mainLineID)) {
					mainLineManagementInfo.AddBranch(selectedBoardID, mainLineID);
				}
			}
			boardManagementPanel.BackupBoardManagementInfo();
		}

		/// <summary>
		/// In viewer mode the selection mode is left as it is.
		/// </summary>
		private void DataGridView_CellBeforeSelect(object sender, DataGridViewBeforeSelectCancelEventArgs e) {
			if (viewerMode) {
				return;
			}

			// Enable automatic row selection only when the column index is 0.
			if (e.ColumnIndex == 0) {
				dataGridView.SelectionMode = DataGridViewSelectionMode.FullRowSelect;
			} else {
				dataGridView.SelectionMode = DataGridViewSelectionMode.CellSelect;
			}
		}

		/// <summary>
		/// Lets through only backspace, the decimal point and the digits 0 to 9; setting Handled on
		/// any other character drops it from the text box.
		/// </summary>
		private void TextBoxCellKeyPressHandler(object sender, KeyPressEventArgs e) {
			switch (e.KeyChar) {
				case '\b':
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

		#endregion Event handlers

		/// <summary>
		/// Uses the board currently shown in the panel.
		/// </summary>
		private double GetLoadCapacityByItem(ElectricBoardTypeSettingSecondaryItemInfo itemInfo, int rowIndex, out bool isAutoValue) {
			return GetLoadCapacityByItem(this.selectedBoardID, itemInfo, rowIndex, out isAutoValue);
		}

		/// <summary>
		/// Returns one row's load capacity for the given item type and target board, or 0 when the
		/// board, table or row is missing or the item is not one of the VA or W types.
		/// </summary>
		private double GetLoadCapacityByItem(uint targetBoardID, ElectricBoardTypeSettingSecondaryItemInfo itemInfo, int rowIndex, out bool isAutoValue) {
			isAutoValue = false;
			double val = 0.0;
			ElectricBoardManagementInfoBoardItem boardItem = boardManagementInfo.get_BoardItem(targetBoardID);
			if (boardItem == null) {
				return 0.0;
			}
			ElectricBoardManagementSecondaryTable table = boardItem.BoardManagementSecondaryTable;
			if (table == null) {
				return 0.0;
			}

			if (rowIndex >= 0 && rowIndex < table.Rows.Count) {
				// On a switch board each row is a child board; a negative stored capacity on the
				// child means automatic, and then the value is the recursive sum over every row of
				// the child's own table.
				if (boardItem.IsSwitchBoardType) {
					uint val2 = 0;
					if (table.Rows[rowIndex].TryGetBoardID(ref val2)) {
						ElectricBoardManagementInfoBoardItem boardItem2 = boardManagementInfo.get_BoardItem(val2);
						if (boardItem2 != null) {
							// The VA and W checks are separate because each item type matches only
							// one of them, so only one check sets isAutoValue.
							if (itemInfo.ItemType == ElectricBoardTypeSettingSecondaryItemType.Item_BTS9_LoadCapacity_kVA ||
								itemInfo.ItemType == ElectricBoardTypeSettingSecondaryItemType.Item_BTS10_LoadCapacity_VA) {
								isAutoValue = boardItem2.LoadCapacityVA < 0 ? true : false;
								if (!isAutoValue) {
									if (itemInfo.ItemType == ElectricBoardTypeSettingSecondaryItemType.Item_BTS9_LoadCapacity_kVA) {
										val = boardItem2.LoadCapacityAllSum_kVA;
									} else {
										val = boardItem2.LoadCapacityAllSum_VA;
									}
								}
							}
							if (itemInfo.ItemType == ElectricBoardTypeSettingSecondaryItemType.Item_BTS11_LoadCapacity_kW ||
								itemInfo.ItemType == ElectricBoardTypeSettingSecondaryItemType.Item_BTS12_LoadCapacity_W) {
								isAutoValue = boardItem2.LoadCapacityW < 0 ? true : false;
								if (!isAutoValue) {
									if (itemInfo.ItemType == ElectricBoardTypeSettingSecondaryItemType.Item_BTS11_LoadCapacity_kW) {
										val = boardItem2.LoadCapacityAllSum_kW;
									} else {
										val = boardItem2.LoadCapacityAllSum_W;
									}
								}
							}
							if (isAutoValue) {
								bool tmpIsAutoValue = false;
								for (int i = 0; i < boardItem2.BoardManagementSecondaryTable.Rows.Count; ++i) {
									val += GetLoadCapacityByItem(boardItem2.ID, itemInfo, i, out tmpIsAutoValue);
								}
							}
						}
					} else {
						return 0.0;
					}
				} else if (boardItem.IsDistributionBoardType) {
					uint circuitID = 0;
					if (table.Rows[rowIndex].TryGetCircuitID(ref circuitID)) {
						ElectricBoardManagementInfoCircuitItem circuitItem = boardManagementInfo.get_CircuitItem(circuitID);
						if (circuitItem != null) {
							if (itemInfo.ItemType == ElectricBoardTypeSettingSecondaryItemType.Item_BTS9_LoadCapacity_kVA ||
								itemInfo.ItemType == ElectricBoardTypeSettingSecondaryItemType.Item_BTS10_LoadCapacity_VA) {
								if (itemInfo.ItemType == ElectricBoardTypeSettingSecondaryItemType.Item_BTS9_LoadCapacity_kVA) {
									val = circuitItem.LoadCapacityAllSum_kVA;
								} else {
									val = circuitItem.LoadCapacityAllSum_VA;
								}
								isAutoValue = circuitItem.LoadCapacityVA < 0 ? true : false;
								if (isAutoValue) {
									if (boardManagementPanel.LoadCapacitiesForUpdateVA.TryGetValue(circuitID, out double loadCapacityVA)) {
										val = circuitItem.MachineEntityList.Count * loadCapacityVA;
										if (itemInfo.ItemType == ElectricBoardTypeSettingSecondaryItemType.Item_BTS9_LoadCapacity_kVA) {
											// For example, 3 machines of 1,500 VA give 4,500 VA,
											// shown as 4.5 kVA after dividing by 1000 and rounding
											// to three decimals.
											val = Calc.Round(val / 1000.0, 3);
										}
									}
								}
							}
							if (itemInfo.ItemType == ElectricBoardTypeSettingSecondaryItemType.Item_BTS11_LoadCapacity_kW ||
								itemInfo.ItemType == ElectricBoardTypeSettingSecondaryItemType.Item_BTS12_LoadCapacity_W) {
								if (itemInfo.ItemType == ElectricBoardTypeSettingSecondaryItemType.Item_BTS11_LoadCapacity_kW) {
									val = circuitItem.LoadCapacityAllSum_kW;
								} else {
									val = circuitItem.LoadCapacityAllSum_W;
								}
								isAutoValue = circuitItem.LoadCapacityW < 0 ? true : false;
								if (isAutoValue) {
									// When the map has no entry, the stored sum read above is kept
									// even though isAutoValue is true.
									if (boardManagementPanel.LoadCapacitiesForUpdateW.TryGetValue(circuitID, out double loadCapacityW)) {
										val = circuitItem.MachineEntityList.Count * loadCapacityW;
										if (itemInfo.ItemType == ElectricBoardTypeSettingSecondaryItemType.Item_BTS11_LoadCapacity_kW) {
											val = Calc.Round(val / 1000.0, 3);
										}
									}
								}
							}
						}
					} else {
						return 0.0;
					}
				}
				return val;
			}
			return 0.0;
		}

		/// <summary>
		/// Gives an empty switch-board row the total of the boards that follow it under the same
		/// parent main line. The row must have a parent main line and must be followed directly by
		/// a board row.
		/// </summary>
		private double GetLoadCapacityByEmpty(ElectricBoardTypeSettingSecondaryItemInfo itemInfo, int rowIndex) {
			if (boardManagementInfo.get_BoardItem(selectedBoardID) == null) {
				return 0.0;
			}

			ElectricBoardManagementSecondaryTable table = this.BoardManagementSecondaryTable;
			if (table == null) {
				return 0.0;
			}

			if (rowIndex >= 0 && rowIndex < table.Rows.Count) {
				uint parentMainLineID = 0;
				if (!table.Rows[rowIndex].TryGetParentMainLineID(ref parentMainLineID)) {
					return 0.0;
				}
				if (rowIndex + 1 >= table.Rows.Count) {
					return 0.0;
				}
				uint _dummy = 0;
				if (!table.Rows[rowIndex + 1].TryGetBoardID(ref _dummy)) {
					return 0.0;
				}
				double val = 0.0;
				bool _dummy2 = false;
				uint boardID = 0;
				for (int i = rowIndex; i < table.Rows.Count; ++i) {
					if (table.Rows[i].TryGetBoardID(ref boardID)) {
						ElectricBoardManagementInfoBoardItem boardItem = boardManagementInfo.get_BoardItem(boardID);
						if (boardItem != null && boardItem.ParentMainLineID != parentMainLineID) {
							break;
						}
						val += GetLoadCapacityByItem(itemInfo, i, out _dummy2);
					}
				}
				return val;
			}
			return 0.0;
		}

		/// <summary>
		/// Builds the text of a load-capacity cell; isEmptyCell marks a row without a board or
		/// circuit, and such rows always count as automatic.
		/// </summary>
		private string LoadCapacityCell_GetCellDisplayValue(DataGridViewCell cell, out bool isEmptyCell, out bool isAutoValue) {
			isEmptyCell = false;
			isAutoValue = false;
			ElectricBoardManagementInfoBoardItem boardItem = boardManagementInfo.get_BoardItem(selectedBoardID);
			if (boardItem == null) {
				return "";
			}

			ElectricBoardManagementSecondaryTable table = this.BoardManagementSecondaryTable;
			if (table == null) {
				return "";
			}

			ElectricBoardTypeSettingSecondaryItemInfo itemInfo = GetBoardItemInfo(cell.ColumnIndex);
			if (itemInfo == null) {
				return "";
			}

			double val = 0;
			if (boardItem.IsSwitchBoardType) {
				uint boardID = 0;
				if (table.Rows[cell.RowIndex].TryGetBoardID(ref boardID)) {
					val = GetLoadCapacityByItem(itemInfo, cell.RowIndex, out isAutoValue);
				} else {
					val = GetLoadCapacityByEmpty(itemInfo, cell.RowIndex);
					isAutoValue = true;
					isEmptyCell = true;
				}

			} else if (boardItem.IsDistributionBoardType) {
				uint circuitID = 0;
				if (table.Rows[cell.RowIndex].TryGetCircuitID(ref circuitID)) {
					val = GetLoadCapacityByItem(itemInfo, cell.RowIndex, out isAutoValue);
				} else {
					isAutoValue = true;
					isEmptyCell = true;
				}
			}
			string result = "";
			// Zero or negative totals are shown as an empty string, and totals on empty rows are
			// wrapped in parentheses so that they look different from stored values.
			if (val > 0) {
				result = StringConvert.ConvertToCommaSeparated(val);
				if (isEmptyCell) {
					result = "(" + result + ")";
				}
			}
			return result;
		}

		/// <summary>
		/// Paints load-capacity cells directly from the computed text instead of the cell value;
		/// the grid's new-row placeholder is left unpainted.
		/// </summary>
		private void LoadCapacityCell_CellContentPainting(object sender, DataGridViewCellContentPaintingEventArgs e) {
			DataGridViewCell cell = sender as DataGridViewCell;
			if (cell == null) {
				return;
			}

			if (cell.OwningRow.IsNewRow) {
				return;
			}

			bool isEmptyCell = false;
			bool isAutoValue = false;
			var str = LoadCapacityCell_GetCellDisplayValue(cell, out isEmptyCell, out isAutoValue);

			var rect = e.Bounds;
			// 0x20 is the Selected flag of DataGridViewElementStates; selected cells use the
			// selection colors and are never painted blue.
			int selectedState = (int)e.State & 0x00000020;
			Color foreColor;
			Color backColor;
			if (selectedState != 0) {
				foreColor = e.Style.SelectionForeColor;
				backColor = e.Style.SelectionBackColor;
			} else {
				// Outside viewer mode, read-only cells get the system control background.
				if (!viewerMode && cell.ReadOnly) {
					foreColor = e.Style.ForeColor;
					backColor = SystemColors.Control;
				} else {
					foreColor = e.Style.ForeColor;
					backColor = e.Style.BackColor;
				}
				// Automatic values are painted in blue text.
				if (isAutoValue) {
					foreColor = Color.FromKnownColor(KnownColor.Blue);
				}
			}
			ControlPaint.DrawTextItem(e.Graphics, str, e.Style.Font, rect, foreColor, backColor, true);
			return;
		}
	}
}
