/*
 * Displays and edits four per-circuit columns of the board management grid (voltage, maximum
 * operating current, construction section and start method) and applies phase choices made in a
 * drop-down. For each item, a getter finds the row's circuit and returns either an override from
 * the matching ...ForUpdate dictionary on boardManagementPanel, or the circuit item's own list
 * flagged as automatic. A display-value method joins that result into comma-separated text, and a
 * painting handler draws the text, in blue when it is automatic and the cell is not selected.
 * Drop-down click handlers open a modeless DropDownFormPinList under the cell. When the form
 * closes, a handler reads the grid's current cell, calls the matching Set method only when the
 * choice differs from what is shown, and then backs up the board management info. The code uses
 * the shared state selectedBoardID, boardManagementInfo and BoardManagementTable, and assumes grid
 * rows and table rows share the same index.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using static ValleLia.Application;
using ValleLia.Forms;
using ValleLia.Forms.Controls;
using ValleLia.Tools;
using SystemColors = System.Drawing.SystemColors;

namespace ValleLia.Commands.Electric
{
	public partial class BoardManagementTablePanel : UserControl
	{
		// 相履歴のダイアログが閉じられた
		// OK で閉じられた場合は押されたチェックボックス一覧が返される
		private void PhaseCell_DropDownHistoryClosed(string? text, List<bool> checkes) {
			// The dialog reports only the chosen text, so the target is taken from the grid's
			// current cell. This relies on the current cell still being the one whose drop-down
			// button opened the dialog.
			DataGridViewCell? cell = this.dataGridView.CurrentCell;

			// With no current cell nothing is written and no backup is taken.
			if (cell != null) {
				// A null or empty selection leaves the row untouched and also skips the backup.
				if (
					string.IsNullOrEmpty(text) == false
				) {
					// A column without setting info in its Tag is ignored.
					ElectricBoardTypeSettingItemInfo? settingInfo = this.dataGridView.Columns[cell.ColumnIndex].Tag
						as ElectricBoardTypeSettingItemInfo;

					if (settingInfo != null) {
						// カスタムテキストボックスセル以外では
						// ドロップダウンボタンは表示されない
						if (cell is DataGridViewCustomTextCell) {
							// Without a loaded table there is no row to write to, so neither the
							// set nor the backup happens.
							ElectricBoardManagementTable? table = this.BoardManagementTable;

							if (table != null) {
								// 相の表示文字列を比較する為に取得します
								bool isAutoValue = false;

								// GetPhasesByItem reports through an out parameter, not ref as the
								// getters below do. Its phase list is turned into the same
								// comma-separated text the cell shows, so it can be compared
								// directly with the chosen text.
								string autoText = ElectricBoardManagementInfo.CreateDisplayTextCommaSeparated(
									this.GetPhasesByItem(settingInfo, cell.RowIndex, out isAutoValue));

								// 自動判別値と同じ文字列が選ばれたときは設定しない
								if ((isAutoValue
									&&	autoText == text) == false) {
									// Example: if the automatic phases display exactly as the
									// chosen text, nothing is written and the cell stays
									// automatic. If the current value is an override, the same
									// text is written again. The grid row index is used as the
									// table row index.
									this.SetPhase(table.Rows[cell.RowIndex], settingInfo, text);
								}

								// The backup runs on every non-empty selection, even when the
								// value was left unchanged.
								this.boardManagementPanel.BackupBoardManagementInfo();
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// Returns the voltages shown for one row. A value in VoltagesForUpdate for the row's
		/// circuit wins and is reported as not automatic. Otherwise the circuit item's own list is
		/// returned and isAutoValue is set to true.
		/// </summary>
		private IList<double>? GetVoltagesByItem(
			ElectricBoardTypeSettingItemInfo itemInfo,
			int rowIndex, ref bool isAutoValue) {
			// A fresh empty list is returned from every early exit, so callers get an empty list
			// rather than null for those cases.
			List<double>? voltages = new List<double>();
			// Reset before any exit, so a value passed in by the caller never leaks out as
			// automatic.
			isAutoValue = false;

			// 回路IDの取得
			uint circuitID = 0;
			// The board is looked up again on every call, so the result follows the board selected
			// at that moment.
			ElectricBoardManagementInfoBoardItem? boardItemInfo
				= this.boardManagementInfo.BoardItem(this.selectedBoardID);
			// A missing board, a switchboard type, an out-of-range row, a row without a circuit
			// ID, an unknown circuit, or an item type other than CircuitVoltage all give an empty
			// list with isAutoValue false.
			if (boardItemInfo == null) { return voltages; }
			if (boardItemInfo.IsSwitchBoardType) { return voltages; }

			// 指定された行の回路IDが取得可能
			if (rowIndex >= 0
				&& rowIndex < this.dataGridView.RowCount) {
				// The bounds are checked against the grid's RowCount, but the same index is then
				// used on the table's rows.
				ElectricBoardManagementTable? table = this.BoardManagementTable;
				if (table == null) { return voltages; }

				// TryGetCircuitID fills circuitID through ref. A false result means the row has no
				// circuit to read.
				if (table.Rows[rowIndex].TryGetCircuitID(ref circuitID) == false) {
					return voltages;
				}

				// info 回路明細
				ElectricBoardManagementInfoCircuitItem? circuitItemInfo
					= this.boardManagementInfo.CircuitItem(circuitID);
				if (circuitItemInfo == null) { return voltages; }

				// 項目種類毎に場合分け
				switch (itemInfo.ItemType) {
					// Only a CircuitVoltage column produces values. Any other item type leaves the
					// empty list and isAutoValue false.
					case ElectricBoardTypeSettingItemInfo.SystemItem.CircuitVoltage:

						// 更新用の値があればそれを使う
						double autoValue = 0;
						// The override is keyed by the circuit item's ID. Example: if
						// VoltagesForUpdate maps this circuit to 200, the result is the single
						// value 200 with isAutoValue false, even when the circuit item lists
						// several voltages.
						if (this.boardManagementPanel.VoltagesForUpdate.TryGetValue(circuitItemInfo.ID, out autoValue)) {
							voltages.Add(autoValue);
						}
						// なければ回路明細の値を自動判別値とする
						else {
							// This hands back the circuit item's list itself rather than a new
							// list, so callers should treat the result as read-only.
							voltages = circuitItemInfo.Voltages;
							isAutoValue = true;
						}

						break;
				}
				return voltages;
			}
			return voltages;
		}


		// 表示文字セルの表示文字列
		private string VoltageCell_GetCellDisplayValue(DataGridViewCell cell, ref bool isAutoValue) {
			// Cleared first, so the early "" results never paint as automatic.
			isAutoValue = false;
			// An empty string is shown when no board is selected or no table is loaded. In that
			// case isAutoValue stays false.
			if (this.boardManagementInfo.BoardItem(this.selectedBoardID) == null) {
				return "";
			}
			else if (this.BoardManagementTable == null) {
				return "";
			}

			// The column's item info is found by column index. A column without it shows "".
			ElectricBoardTypeSettingItemInfo? itemInfo = GetBoardItemInfo(cell.ColumnIndex);
			if (itemInfo == null) { return ""; }

			// The second argument is passed as false here. The same call is used for maximum
			// operating current.
			return ElectricBoardManagementInfo.CreateDisplayTextCommaSeparatedForDouble(
					GetVoltagesByItem(itemInfo, cell.RowIndex, ref isAutoValue), false);
		}

		// スタイル設定
		private void VoltageCell_CellContentPainting(object sender, DataGridViewCellContentPaintingEventArgs e) {
			// The handler is raised with the cell as sender. Any other sender is ignored and
			// nothing is drawn.
			DataGridViewCell? cell = sender as DataGridViewCell;

			if (cell != null) {
				// 新しい行は除く
				if (cell.OwningRow.IsNewRow == false) {
					Rectangle rect;
					bool isAutoValue = false;
					// The text and automatic flag are recomputed on every paint, so an entry added
					// to VoltagesForUpdate shows at the next repaint.
					string text = VoltageCell_GetCellDisplayValue(cell, ref isAutoValue);

					// Selected
					bool isSelected = (e.State & DataGridViewElementStates.Selected) != 0;
					Color foreColor;
					Color backColor;

					// Selected cells keep the selection colours and are never drawn blue. Only
					// unselected cells show the automatic marking.
					if (isSelected) {
						foreColor = e.Style.SelectionForeColor;
						backColor = e.Style.SelectionBackColor;
					}
					else {
						// ビューワーモードではない かつ
						// 読み取り専用セル
						if (this.viewerMode == false &&
							cell.ReadOnly) {
							foreColor = e.Style.ForeColor;
							// Outside viewer mode, read-only cells get the system Control colour
							// as background. In viewer mode they keep the style's back colour.
							backColor = SystemColors.Control;
						}
						else {
							foreColor = e.Style.ForeColor;
							backColor = e.Style.BackColor;
						}

						// 自動判別フラグのとき
						if (isAutoValue) {
							// Blue is applied after the background choice, so an automatic
							// read-only cell shows blue text on the Control background.
							foreColor = System.Drawing.Color.FromKnownColor(KnownColor.Blue);
						}
					}

					rect = e.Bounds;

					// The whole cell bounds are passed, so the drawn background fills the cell.
					ValleLia.Forms.ControlPaint.DrawTextItem(e.Graphics, text, e.Style.Font,
						rect, foreColor, backColor,
						false);
				}
			}
		}

		// 値一覧表示セルがドロップダウンボタンを押されたとき
		private void VoltageCell_DropDownButtonClicked(object sender, DataGridViewCellEventArgs e) {
			// The pending cell edit is committed before the list opens, so the value compared
			// later is the one the user last typed.
			this.dataGridView.EndEdit();

			// Only a cell sender is handled. Otherwise the drop-down does not open.
			DataGridViewCell? cell = sender as DataGridViewCell;

			if (cell != null) {
				// The setting info is read before the type check and is later used for the item
				// title in the history path.
				ElectricBoardTypeSettingItemInfo? settingInfo = this.dataGridView.Columns[cell.ColumnIndex].Tag
					as ElectricBoardTypeSettingItemInfo;

				// カスタムテキストボックスセル以外では
				// ドロップダウンボタンは表示されない
				if (cell is DataGridViewCustomTextCell) {
					// Without a selected board no form opens, because the history path needs the
					// board type name.
					ElectricBoardManagementInfoBoardItem? boardItemInfo
						= this.boardManagementInfo.BoardItem(this.selectedBoardID);

					if (boardItemInfo != null) {
						// This cast cannot fail after the is-check above.
						DataGridViewCustomTextCell textCell = cell as DataGridViewCustomTextCell;

						// An empty collection is handed to the form. The form's Closed handler
						// does not read it back.
						StringCollection histories = new StringCollection();

						// 押されたカスタムセルのレイアウトを
						// 得ます。
						Rectangle rect = this.dataGridView.GetCellDisplayRectangle(
							textCell.ColumnIndex, textCell.RowIndex, true);

						Point pTopLeftScreen;
						pTopLeftScreen = new Point(0, 0);
						// The grid's client origin (0,0) is converted to screen coordinates.
						// Example: with that origin at screen (300,200) and a cell rectangle at
						// (50,20), the offset rectangle starts at (350,220).
						pTopLeftScreen = this.dataGridView.PointToScreen(pTopLeftScreen);

						// GetCellDisplayRectangle is relative to the grid's client area. Shifting
						// by the grid's screen origin puts the drop-down under the cell on screen.
						rect.Offset(pTopLeftScreen);

						// 入力履歴のパラメータパス
						string paramPath =
							// 接頭辞
							"Cmd.BoardManagement.TextHistory." +
							// 盤種類名
							boardItemInfo.BoardTypeSettingTypeInfo.TypeName + "." +
							// 項目名
							settingInfo.ItemTitle;

						// The history list is keyed by board type name and item title. Columns
						// with the same title on different board types therefore keep separate
						// histories.
						DropDownFormPinList f = new DropDownFormPinList(paramPath, histories);

						// 何も入力されていなければ
						// デフォルトの一覧を与える。
						if (Parameters.ContainsKey(paramPath + ".Count") == false) {

							// 電圧の既定値一覧
							foreach (ValueListItem item in this.voltageTypeValueList) {
								// デフォルトの値を一覧に
								// 追加します。
								f.AddItem(item.Name, true);
							}
						}

						// ボタンの左下にドロップダウン選択画面
						// を表示する
						f.SetBounds(rect);
						// Each click builds a new form and subscribes this handler to it. The
						// handler finds its target through CurrentCell, not through the cell
						// captured here.
						f.Closed += VoltageCell_DropDownHistoryClosed;

						// The form is shown modeless. The value is applied later in the Closed
						// handler, not when Show returns.
						f.Show(this);
					}
				}
			}
		}

		// 電圧の履歴選択画面が閉じられた。
		private void VoltageCell_DropDownHistoryClosed(string? text, List<bool> checkes) {
			// The target is the current cell at the moment of closing, in the same way as the
			// phase handler.
			DataGridViewCell? cell = this.dataGridView.CurrentCell;
			if (cell != null) {
				if (
					string.IsNullOrEmpty(text) == false
				) {
					ElectricBoardTypeSettingItemInfo? settingInfo = this.dataGridView.Columns[cell.ColumnIndex].Tag
						as ElectricBoardTypeSettingItemInfo;

					if (settingInfo != null) {
						// カスタムテキストボックスセル以外では
						// ドロップダウンボタンは表示されない
						if (cell is DataGridViewCustomTextCell) {
							ElectricBoardManagementTable? table = this.BoardManagementTable;

							if (table != null) {
								// 電圧値にして比較する。
								if (!double.TryParse(text, out double newVoltage)) {
									return;
								}
								bool isAutoValue = false;
								// Columns other than CircuitVoltage, and rows without a circuit,
								// give an empty list. That has a Count of 0, so any parsed value
								// is then written.
								IList<double>? voltages = this.GetVoltagesByItem(settingInfo, cell.RowIndex, ref isAutoValue);

								// 現在の値と異なるときだけ設定する
								if (voltages.Count != 1 ||
										(voltages.Count == 1 && voltages[0] != newVoltage)) {
									// Unlike the phase handler, this compares numbers whether or
									// not the value is automatic. Example: a current list [100]
									// with 100 chosen writes nothing, while [100, 200] with 100
									// chosen writes 100 because the count is not 1.
									this.SetVoltage(table.Rows[cell.RowIndex], settingInfo, newVoltage);
								}

								// The backup runs for every parsed value, whether or not
								// SetVoltage was called.
								this.boardManagementPanel.BackupBoardManagementInfo();
							}
						}
					}
				}
			}
		}


		/// <summary>
		/// Returns the maximum operating currents for one row. A value in OpeMaxCurrentsForUpdate
		/// overrides the circuit item's list. Only the fallback to the circuit item counts as
		/// automatic.
		/// </summary>
		private IList<double>? GetOpeMaxCurrentsByItem(
			ElectricBoardTypeSettingItemInfo itemInfo,
			int rowIndex, ref bool isAutoValue) {
			// Every early exit returns this empty list, and isAutoValue stays false.
			List<double>? opeMaxCurrents = new List<double>();
			isAutoValue = false;

			// 回路IDの取得
			uint circuitID = 0;
			ElectricBoardManagementInfoBoardItem? boardItemInfo
				= this.boardManagementInfo.BoardItem(this.selectedBoardID);
			// Switchboard-type boards never show operating currents in this column.
			if (boardItemInfo == null) { return opeMaxCurrents; }
			if (boardItemInfo.IsSwitchBoardType) { return opeMaxCurrents; }

			// 指定された行の回路IDが取得可能
			if (rowIndex >= 0
				&& rowIndex < this.dataGridView.RowCount) {
				ElectricBoardManagementTable? table = this.BoardManagementTable;
				if (table == null) { return opeMaxCurrents; }

				if (table.Rows[rowIndex].TryGetCircuitID(ref circuitID) == false) {
					return opeMaxCurrents;
				}

				// info 回路明細
				ElectricBoardManagementInfoCircuitItem? circuitItemInfo
					= this.boardManagementInfo.CircuitItem(circuitID);
				if (circuitItemInfo == null) { return opeMaxCurrents; }

				// 項目種類毎に場合分け
				switch (itemInfo.ItemType) {
					// Only a CircuitOpeMaxCurrent column yields values. Other item types return
					// the empty list.
					case ElectricBoardTypeSettingItemInfo.SystemItem.CircuitOpeMaxCurrent:

						// 更新用の値があればそれを使う
						double autoValue = 0;
						// Example: if OpeMaxCurrentsForUpdate maps this circuit's ID to 30, the
						// result is the single value 30 and is not automatic.
						if (this.boardManagementPanel.OpeMaxCurrentsForUpdate.TryGetValue(circuitItemInfo.ID, out autoValue)) {
							opeMaxCurrents.Add(autoValue);
						}
						// なければ回路明細の値を自動判別値とする
						else {
							// The circuit item's own list is returned, not a new list, so callers
							// should only read it.
							opeMaxCurrents = circuitItemInfo.OpeMaxCurrents;
							isAutoValue = true;
						}

						break;
				}
				return opeMaxCurrents;
			}
			return opeMaxCurrents;
		}


		// 表示文字セルの表示文字列
		private string OpeMaxCurrentCell_GetCellDisplayValue(DataGridViewCell cell, ref bool isAutoValue) {
			// Cleared first, so the "" results below paint as not automatic.
			isAutoValue = false;
			if (this.boardManagementInfo.BoardItem(this.selectedBoardID) == null) {
				return "";
			}
			else if (this.BoardManagementTable == null) {
				return "";
			}

			ElectricBoardTypeSettingItemInfo? itemInfo = GetBoardItemInfo(cell.ColumnIndex);
			if (itemInfo == null) { return ""; }

			// The same formatting call and flag as the voltage cells are used, so both columns
			// format numbers alike.
			return ElectricBoardManagementInfo.CreateDisplayTextCommaSeparatedForDouble(
					GetOpeMaxCurrentsByItem(itemInfo, cell.RowIndex, ref isAutoValue), false);
		}

		// スタイル設定
		private void OpeMaxCurrentCell_CellContentPainting(object sender, DataGridViewCellContentPaintingEventArgs e) {
			DataGridViewCell? cell = sender as DataGridViewCell;

			if (cell != null) {
				// 新しい行は除く
				if (cell.OwningRow.IsNewRow == false) {
					Rectangle rect;
					bool isAutoValue = false;
					// The display text is rebuilt at paint time from the override dictionary and
					// the circuit item.
					string text = OpeMaxCurrentCell_GetCellDisplayValue(cell, ref isAutoValue);

					// Selected
					bool isSelected = (e.State & DataGridViewElementStates.Selected) != 0;
					Color foreColor;
					Color backColor;

					if (isSelected) {
						foreColor = e.Style.SelectionForeColor;
						backColor = e.Style.SelectionBackColor;
					}
					else {
						// ビューワーモードではない かつ
						// 読み取り専用セル
						if (this.viewerMode == false &&
							cell.ReadOnly) {
							foreColor = e.Style.ForeColor;
							// Read-only cells outside viewer mode get the Control background, as
							// in the voltage column.
							backColor = SystemColors.Control;
						}
						else {
							foreColor = e.Style.ForeColor;
							backColor = e.Style.BackColor;
						}

						// 自動判別フラグのとき
						if (isAutoValue) {
							// Applied only to unselected cells. Selected cells keep the selection
							// colours.
							foreColor = System.Drawing.Color.FromKnownColor(KnownColor.Blue);
						}
					}

					rect = e.Bounds;

					ValleLia.Forms.ControlPaint.DrawTextItem(e.Graphics, text, e.Style.Font,
						rect, foreColor, backColor,
						false);
				}
			}
		}

		// 値一覧表示セルがドロップダウンボタンを押されたとき
		private void OpeMaxCurrentCell_DropDownButtonClicked(object sender, DataGridViewCellEventArgs e) {
			// The pending edit is committed before the list opens, as for voltages.
			this.dataGridView.EndEdit();

			DataGridViewCell? cell = sender as DataGridViewCell;

			if (cell != null) {
				ElectricBoardTypeSettingItemInfo? settingInfo = this.dataGridView.Columns[cell.ColumnIndex].Tag
					as ElectricBoardTypeSettingItemInfo;

				// カスタムテキストボックスセル以外では
				// ドロップダウンボタンは表示されない
				if (cell is DataGridViewCustomTextCell) {
					ElectricBoardManagementInfoBoardItem? boardItemInfo
						= this.boardManagementInfo.BoardItem(this.selectedBoardID);

					if (boardItemInfo != null) {
						// This cast cannot fail after the is-check above.
						DataGridViewCustomTextCell textCell = cell as DataGridViewCustomTextCell;

						StringCollection histories = new StringCollection();

						// 押されたカスタムセルのレイアウトを
						// 得ます。
						Rectangle rect = this.dataGridView.GetCellDisplayRectangle(
							textCell.ColumnIndex, textCell.RowIndex, true);

						Point pTopLeftScreen;
						pTopLeftScreen = new Point(0, 0);
						// Converts the grid's client origin to screen coordinates, so the offset
						// rectangle lines up with the cell on screen.
						pTopLeftScreen = this.dataGridView.PointToScreen(pTopLeftScreen);

						rect.Offset(pTopLeftScreen);

						// 入力履歴のパラメータパス
						string paramPath =
							// 接頭辞
							"Cmd.BoardManagement.TextHistory." +
							// 盤種類名
							boardItemInfo.BoardTypeSettingTypeInfo.TypeName + "." +
							// 項目名
							settingInfo.ItemTitle;

						// The history path is "Cmd.BoardManagement.TextHistory." followed by the
						// board type name, "." and the item title. Example: type "A" and title "B"
						// give "Cmd.BoardManagement.TextHistory.A.B". No default values are added
						// here, unlike the voltage and construction section drop-downs.
						DropDownFormPinList f = new DropDownFormPinList(paramPath, histories);

						// ボタンの左下にドロップダウン選択画面
						// を表示する
						f.SetBounds(rect);
						// The chosen value is applied when the form closes, through the current
						// cell.
						f.Closed += OpeMaxCurrentCell_DropDownHistoryClosed;

						f.Show(this);
					}
				}
			}
		}

		// 最大動作電流の履歴選択画面が閉じられた。
		private void OpeMaxCurrentCell_DropDownHistoryClosed(string? text, List<bool> checkes) {
			DataGridViewCell? cell = this.dataGridView.CurrentCell;
			if (cell != null) {
				if (
					string.IsNullOrEmpty(text) == false
				) {
					ElectricBoardTypeSettingItemInfo? settingInfo = this.dataGridView.Columns[cell.ColumnIndex].Tag
						as ElectricBoardTypeSettingItemInfo;

					if (settingInfo != null) {
						// カスタムテキストボックスセル以外では
						// ドロップダウンボタンは表示されない
						if (cell is DataGridViewCustomTextCell) {

							ElectricBoardManagementTable? table = this.BoardManagementTable;

							// Without a loaded table there is no row to write, so neither the set
							// nor the backup happens.
							if (table != null) {
								// 電流値にして比較する。
								double newOpeMaxCurrent = double.Parse(text);
								bool isAutoValue = false;
								// The current currents are fetched only to compare them with the
								// chosen value.
								IList<double>? opeMaxCurrents = this.GetOpeMaxCurrentsByItem(settingInfo, cell.RowIndex, ref isAutoValue);

								// 現在の値と異なるときだけ設定する
								if (opeMaxCurrents.Count != 1 ||
										(opeMaxCurrents.Count == 1 && opeMaxCurrents[0] != newOpeMaxCurrent)) {
									// Written when the current list does not hold exactly one
									// value or holds a different one. Example: [30] with 30 chosen
									// writes nothing, and [] with 30 chosen writes 30.
									this.SetOpeMaxCurrent(table.Rows[cell.RowIndex], settingInfo, newOpeMaxCurrent);
								}

								// The backup also runs when nothing was written.
								this.boardManagementPanel.BackupBoardManagementInfo();
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// Same lookup order as for voltages, using ConstructionSectionsForUpdate. It returns an
		/// empty collection for switchboard types and unresolvable rows.
		/// </summary>
		private StringCollection? GetConstructionSectionsByItem(
			ElectricBoardTypeSettingItemInfo itemInfo,
			int rowIndex, ref bool isAutoValue) {
			// The empty collection is the result for every case that cannot be resolved.
			StringCollection constructionSections = new StringCollection();
			isAutoValue = false;

			// 回路IDの取得
			uint circuitID = 0;
			ElectricBoardManagementInfoBoardItem? boardItemInfo
				= this.boardManagementInfo.BoardItem(this.selectedBoardID);
			if (boardItemInfo == null) { return constructionSections; }
			// Switchboard-type boards yield no construction sections.
			if (boardItemInfo.IsSwitchBoardType) { return constructionSections; }

			// 指定された行の回路IDが取得可能
			if (rowIndex >= 0
				&& rowIndex < this.dataGridView.RowCount) {

				ElectricBoardManagementTable? table = this.BoardManagementTable;
				if (table == null) { return constructionSections; }

				if (table.Rows[rowIndex].TryGetCircuitID(ref circuitID) == false) {
					return constructionSections;
				}

				// info 回路明細
				ElectricBoardManagementInfoCircuitItem? circuitItemInfo
					= this.boardManagementInfo.CircuitItem(circuitID);
				if (circuitItemInfo == null) { return constructionSections; }

				// 項目種類毎に場合分け
				switch (itemInfo.ItemType) {
					// Only a CircuitConstructionSection column yields values.
					case ElectricBoardTypeSettingItemInfo.SystemItem.CircuitConstructionSection:

						// 更新用の値があればそれを使う
						string? autoValue = "";
						// An override is a single string, so the result then holds exactly one
						// entry and is not automatic.
						if (this.boardManagementPanel.ConstructionSectionsForUpdate.TryGetValue(circuitItemInfo.ID, out autoValue)) {
							constructionSections.Add(autoValue);
						}
						// なければ回路明細の値を自動判別値とする
						else {
							// The circuit item's collection itself is handed back and flagged as
							// automatic.
							constructionSections = circuitItemInfo.ConstructionSections;
							isAutoValue = true;
						}

						break;
				}

				return constructionSections;
			}
			return constructionSections;
		}

		// 表示文字セルの表示文字列
		private string ConstructionSectionCell_GetCellDisplayValue(DataGridViewCell cell, ref bool isAutoValue) {
			// Reset before the early returns, so a missing board or table never paints blue.
			isAutoValue = false;
			if (this.boardManagementInfo.BoardItem(this.selectedBoardID) == null) {
				return "";
			}
			else if (this.BoardManagementTable == null) {
				return "";
			}

			ElectricBoardTypeSettingItemInfo? itemInfo = GetBoardItemInfo(cell.ColumnIndex);
			if (itemInfo == null) { return ""; }

			// Strings are joined without the extra flag that the numeric columns pass.
			return ElectricBoardManagementInfo.CreateDisplayTextCommaSeparated(
					GetConstructionSectionsByItem(itemInfo, cell.RowIndex, ref isAutoValue));
		}

		// スタイル設定
		private void ConstructionSectionCell_CellContentPainting(object sender, DataGridViewCellContentPaintingEventArgs e) {
			DataGridViewCell? cell = sender as DataGridViewCell;

			if (cell != null) {
				// 新しい行は除く
				if (cell.OwningRow.IsNewRow == false) {
					Rectangle rect;
					bool isAutoValue = false;
					// The text is recomputed on each paint from the override dictionary or the
					// circuit item.
					string text = ConstructionSectionCell_GetCellDisplayValue(cell, ref isAutoValue);

					// Selected
					bool isSelected = (e.State & DataGridViewElementStates.Selected) != 0;
					Color foreColor;
					Color backColor;

					if (isSelected) {
						foreColor = e.Style.SelectionForeColor;
						backColor = e.Style.SelectionBackColor;
					}
					else {
						// ビューワーモードではない かつ
						// 読み取り専用セル
						if (this.viewerMode == false &&
							cell.ReadOnly) {
							foreColor = e.Style.ForeColor;
							// Non-viewer read-only cells get the Control background, as in the
							// other columns.
							backColor = SystemColors.Control;
						}
						else {
							foreColor = e.Style.ForeColor;
							backColor = e.Style.BackColor;
						}

						// 自動判別フラグのとき
						if (isAutoValue) {
							// Automatic sections show in blue only while the cell is not selected.
							foreColor = System.Drawing.Color.FromKnownColor(KnownColor.Blue);
						}
					}

					rect = e.Bounds;

					ValleLia.Forms.ControlPaint.DrawTextItem(e.Graphics, text, e.Style.Font,
						rect, foreColor, backColor,
						false);
				}
			}
		}

		// 値一覧表示セルがドロップダウンボタンを押されたとき
		private void ConstructionSectionCell_DropDownButtonClicked(object sender, DataGridViewCellEventArgs e) {
			// Commits any pending edit before the drop-down opens.
			this.dataGridView.EndEdit();

			DataGridViewCell? cell = sender as DataGridViewCell;

			if (cell != null) {
				ElectricBoardTypeSettingItemInfo? settingInfo = this.dataGridView.Columns[cell.ColumnIndex].Tag
					as ElectricBoardTypeSettingItemInfo;

				// カスタムテキストボックスセル以外では
				// ドロップダウンボタンは表示されない
				if (cell is DataGridViewCustomTextCell) {
					ElectricBoardManagementInfoBoardItem? boardItemInfo
						= this.boardManagementInfo.BoardItem(this.selectedBoardID);

					if (boardItemInfo != null) {
						// This cast cannot fail after the is-check above.
						DataGridViewCustomTextCell textCell = cell as DataGridViewCustomTextCell;
						StringCollection histories = new StringCollection();

						// 押されたカスタムセルのレイアウトを
						// 得ます。
						Rectangle rect = this.dataGridView.GetCellDisplayRectangle(
							textCell.ColumnIndex, textCell.RowIndex, true);

						Point pTopLeftScreen;
						pTopLeftScreen = new Point(0, 0);
						pTopLeftScreen = this.dataGridView.PointToScreen(pTopLeftScreen);

						rect.Offset(pTopLeftScreen);

						// 入力履歴のパラメータパス
						string paramPath =
							// 接頭辞
							"Cmd.BoardManagement.TextHistory." +
							// 盤種類名
							boardItemInfo.BoardTypeSettingTypeInfo.TypeName + "." +
							// 項目名
							settingInfo.ItemTitle;

						// The defaults from constructionSectionTypeValueList are added only when
						// Parameters has no "<path>.Count" entry. Once a count exists for this
						// board type and item, the defaults are no longer added.
						DropDownFormPinList f = new DropDownFormPinList(paramPath, histories);

						// 何も入力されていなければ
						// デフォルトの一覧を与える。
						if (Parameters.ContainsKey(paramPath + ".Count") == false) {

							// 工事区分の既定値一覧
							foreach (ValueListItem item in this.constructionSectionTypeValueList) {
								// デフォルトの値を一覧に
								// 追加します。
								f.AddItem(item.Name, true);
							}
						}

						// ボタンの左下にドロップダウン選択画面
						// を表示する
						f.SetBounds(rect);
						// The Closed handler compares the chosen text with the automatic text
						// before writing.
						f.Closed += ConstructionSectionCell_DropDownHistoryClosed;

						f.Show(this);
					}
				}
			}
		}

		// 工事区分の履歴選択画面が閉じられた。
		private void ConstructionSectionCell_DropDownHistoryClosed(string? text, List<bool> checkes) {
			// The target row and column come from the current cell at the moment of closing.
			DataGridViewCell? cell = this.dataGridView.CurrentCell;
			if (cell != null) {
				if (
					string.IsNullOrEmpty(text) == false
				) {
					ElectricBoardTypeSettingItemInfo? settingInfo = this.dataGridView.Columns[cell.ColumnIndex].Tag
						as ElectricBoardTypeSettingItemInfo;

					if (settingInfo != null) {
						// カスタムテキストボックスセル以外では
						// ドロップダウンボタンは表示されない
						if (cell is DataGridViewCustomTextCell) {
							ElectricBoardManagementTable? table = this.BoardManagementTable;

							if (table != null) {
								// 工事区分の表示文字列を比較する為に取得します
								bool isAutoValue = false;

								// The sections are joined into display text so the comparison
								// matches what the cell shows.
								string autoText = ElectricBoardManagementInfo.CreateDisplayTextCommaSeparated(
									this.GetConstructionSectionsByItem(settingInfo, cell.RowIndex, ref isAutoValue));

								// 自動判別値と同じ文字列が選ばれたときは設定しない
								if ((isAutoValue
									&&	autoText == text) == false) {
									// Skipped only when the value is automatic and the text
									// matches. An override with the same text is still written,
									// and the text is stored as chosen, without being split at
									// commas.
									this.SetConstructionSection(table.Rows[cell.RowIndex], settingInfo, text);
								}

								// The backup runs after every non-empty choice on a loaded table.
								this.boardManagementPanel.BackupBoardManagementInfo();
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// Same lookup order as the other items, using StartMethodsForUpdate.
		/// </summary>
		private StringCollection? GetStartMethodsByItem(
			ElectricBoardTypeSettingItemInfo itemInfo,
			int rowIndex, ref bool isAutoValue) {
			// Every unresolvable case returns this empty collection with isAutoValue false.
			StringCollection startMethods = new StringCollection();
			isAutoValue = false;

			// 回路IDの取得
			uint circuitID = 0;
			ElectricBoardManagementInfoBoardItem? boardItemInfo
				= this.boardManagementInfo.BoardItem(this.selectedBoardID);
			if (boardItemInfo == null) { return startMethods; }
			// Switchboard-type boards yield no start methods.
			if (boardItemInfo.IsSwitchBoardType) { return startMethods; }

			// 指定された行の回路IDが取得可能
			if (rowIndex >= 0
				&& rowIndex < this.dataGridView.RowCount) {

				ElectricBoardManagementTable? table = this.BoardManagementTable;
				if (table == null) { return startMethods; }

				if (table.Rows[rowIndex].TryGetCircuitID(ref circuitID) == false) {
					return startMethods;
				}

				// info 回路明細
				ElectricBoardManagementInfoCircuitItem? circuitItemInfo
					= this.boardManagementInfo.CircuitItem(circuitID);
				if (circuitItemInfo == null) { return startMethods; }

				// 項目種類毎に場合分け
				switch (itemInfo.ItemType) {
					// Only a CircuitStartMethod column yields values. Other item types return the
					// empty collection.
					case ElectricBoardTypeSettingItemInfo.SystemItem.CircuitStartMethod:

						// 更新用の値があればそれを使う
						string? autoValue = "";
						// An override from StartMethodsForUpdate, keyed by circuit ID, yields a
						// single entry that is not automatic.
						if (this.boardManagementPanel.StartMethodsForUpdate.TryGetValue(circuitItemInfo.ID, out autoValue)) {
							startMethods.Add(autoValue);
						}
						// なければ回路明細の値を自動判別値とする
						else {
							// The circuit item's own collection is returned and treated as the
							// automatic value.
							startMethods = circuitItemInfo.StartMethods;
							isAutoValue = true;
						}

						break;
				}
				return startMethods;
			}
			return startMethods;
		}

		// 表示文字セルの表示文字列
		private string StartMethodCell_GetCellDisplayValue(DataGridViewCell cell, ref bool isAutoValue) {
			// Reset first, so the "" results below are never drawn as automatic.
			isAutoValue = false;
			if (this.boardManagementInfo.BoardItem(this.selectedBoardID) == null) {
				return "";
			}
			else if (this.BoardManagementTable == null) {
				return "";
			}

			ElectricBoardTypeSettingItemInfo? itemInfo = GetBoardItemInfo(cell.ColumnIndex);
			if (itemInfo == null) { return ""; }

			// The same string join is used as for construction sections.
			return ElectricBoardManagementInfo.CreateDisplayTextCommaSeparated(
					GetStartMethodsByItem(itemInfo, cell.RowIndex, ref isAutoValue));
		}

		// スタイル設定
		private void StartMethodCell_CellContentPainting(object sender, DataGridViewCellContentPaintingEventArgs e) {
			DataGridViewCell? cell = sender as DataGridViewCell;

			if (cell != null) {
				// 新しい行は除く
				if (cell.OwningRow.IsNewRow == false) {
					Rectangle rect;
					bool isAutoValue = false;
					// The text and flag come from the start method getter on each paint.
					string text = StartMethodCell_GetCellDisplayValue(cell, ref isAutoValue);

					// Selected
					bool isSelected = (e.State & DataGridViewElementStates.Selected) != 0;
					Color foreColor;
					Color backColor;

					if (isSelected) {
						foreColor = e.Style.SelectionForeColor;
						backColor = e.Style.SelectionBackColor;
					}
					else {
						// ビューワーモードではない かつ
						// 読み取り専用セル
						if (this.viewerMode == false &&
							cell.ReadOnly) {
							foreColor = e.Style.ForeColor;
							backColor = SystemColors.Control;
						}
						else {
							foreColor = e.Style.ForeColor;
							backColor = e.Style.BackColor;
						}

						// 自動判別フラグのとき
						if (isAutoValue) {
							// Blue marks an automatic start method only in unselected cells.
							foreColor = System.Drawing.Color.FromKnownColor(KnownColor.Blue);
						}
					}

					rect = e.Bounds;

					ValleLia.Forms.ControlPaint.DrawTextItem(e.Graphics, text, e.Style.Font,
						rect, foreColor, backColor,
						false);
				}
			}
		}

		// 値一覧表示セルがドロップダウンボタンを押されたとき
		private void StartMethodCell_DropDownButtonClicked(object sender, DataGridViewCellEventArgs e) {
			// Commits any pending edit before the list is shown.
			this.dataGridView.EndEdit();

			DataGridViewCell? cell = sender as DataGridViewCell;

			if (cell != null) {
				ElectricBoardTypeSettingItemInfo? settingInfo = this.dataGridView.Columns[cell.ColumnIndex].Tag
					as ElectricBoardTypeSettingItemInfo;

				// カスタムテキストボックスセル以外では
				// ドロップダウンボタンは表示されない
				if (cell is DataGridViewCustomTextCell) {
					ElectricBoardManagementInfoBoardItem? boardItemInfo
						= this.boardManagementInfo.BoardItem(this.selectedBoardID);

					if (boardItemInfo != null) {
						DataGridViewCustomTextCell textCell = cell as DataGridViewCustomTextCell;
						StringCollection histories = new StringCollection();

						// 押されたカスタムセルのレイアウトを
						// 得ます。
						Rectangle rect = this.dataGridView.GetCellDisplayRectangle(
							textCell.ColumnIndex, textCell.RowIndex, true);

						Point pTopLeftScreen;
						pTopLeftScreen = new Point(0, 0);
						pTopLeftScreen = this.dataGridView.PointToScreen(pTopLeftScreen);

						rect.Offset(pTopLeftScreen);

						// 入力履歴のパラメータパス
						string paramPath =
							// 接頭辞
							"Cmd.BoardManagement.TextHistory." +
							// 盤種類名
							boardItemInfo.BoardTypeSettingTypeInfo.TypeName + "." +
							// 項目名
							settingInfo.ItemTitle;

						// The history path follows the same pattern, so each board type keeps its
						// own start method history. No default values are added before showing.
						DropDownFormPinList f = new DropDownFormPinList(paramPath, histories);

						// ボタンの左下にドロップダウン選択画面
						// を表示する
						f.SetBounds(rect);
						// The start method close handler is subscribed on every new form.
						f.Closed += StartMethodCell_DropDownHistoryClosed;

						// Shown modeless with this control as owner. The value is applied only
						// when the form closes.
						f.Show(this);
					}
				}
			}
		}
	}
}
