/*
 * Paints and edits the voltage, circuit type, link item (board or main line), load name and parts
 * code cells of the secondary table grid. Painting handlers choose colours from the selection
 * state, from whether the cell is read-only outside viewer mode, and from whether the value is a
 * fallback, then draw text or an image through ControlPaint. Drop-down handlers end any edit,
 * place a popup under the cell in screen coordinates, and apply the choice when it closes. Those
 * close handlers work on dataGridView.CurrentCell and read the column's item info from the column
 * Tag. Handlers that apply a value end with BackupBoardManagementInfo on the owning panel.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Drawing;
using System.Windows.Forms;
using ValleLia.Commands;
using ValleLia.Commands.Electric;
using ValleLia.Databases;
using ValleLia.Entities.Architecture;
using ValleLia.Entities.Facility;
using ValleLia.Entities.General;
using ValleLia.Forms.Controls;
using ValleLia.Math;
using ValleLia.Tools;
using ControlPaint = ValleLia.Forms.ControlPaint;
using Image = System.Drawing.Image;
using Point = System.Drawing.Point;
using Rectangle = System.Drawing.Rectangle;
using SystemColors = System.Drawing.SystemColors;

namespace ValleLia.Commands.Electric
{
	/// <summary>テーブルコントロール</summary>
	public partial class BoardManagementSecondaryTablePanel : UserControl
	{
		/// <summary>
		/// 電圧セル描画
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void VoltageCell_CellContentPainting(object sender, DataGridViewCellContentPaintingEventArgs e)
		{
			// sender：描画された(Cell)である
			if (!(sender is DataGridViewCell cell)) return;
			
			// 新規行は除く
			if (cell.OwningRow.IsNewRow) return;

			Color foreColor;
			Color backColor;
			bool dimmed = false;
			// VoltageCell_GetCellDisplayValue returns the text and sets dimmed through the ref
			// argument. Dimmed text is painted blue only when the cell is not selected.
			string displayValue = VoltageCell_GetCellDisplayValue(cell, ref dimmed);
			// Masking State with Selected leaves either zero or Selected, so the >= comparison is
			// a plain flag test.
			bool isSelected = (e.State & DataGridViewElementStates.Selected) >= DataGridViewElementStates.Selected;

			foreColor = Color.Empty;
			backColor = Color.Empty;
			if (isSelected)
			{
				foreColor = e.Style.SelectionForeColor;
				backColor = e.Style.SelectionBackColor;
			}
			else
			{
				// Outside viewer mode, read-only cells are painted on SystemColors.Control. In
				// viewer mode they keep the style's back colour, like editable cells.
				if (!viewerMode && cell.ReadOnly)
				{
					foreColor = e.Style.ForeColor;
					backColor = SystemColors.Control;
				}
				else
				{
					foreColor = e.Style.ForeColor;
					backColor = e.Style.BackColor;
				}
				// The blue for dimmed values is applied only in the unselected branch, so
				// selection colours always win.
				if (dimmed)
				{
					foreColor = Color.FromKnownColor(KnownColor.Blue);
				}
			}
			Rectangle bounds = e.Bounds;

			ControlPaint.DrawTextItem(e.Graphics, displayValue, e.Style.Font, bounds, foreColor, backColor, false);
		}

		/// <summary>
		/// 電圧入力ボタン押下
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void VoltageCell_DropDownButtonClicked(object sender, DataGridViewCellEventArgs e)
		{
			// Commits any edit in progress before the history popup is built and shown.
			dataGridView.EndEdit();

			DropDownFormPinList pinHistory;

			if (!(sender is DataGridViewCell cell))
			{
				return;
			}

			ElectricBoardTypeSettingSecondaryItemInfo itemInfo = (ElectricBoardTypeSettingSecondaryItemInfo)dataGridView.Columns[cell.ColumnIndex].Tag;

			if (!(cell is DataGridViewCustomTextCell))
			{
				return;
			}

			// Without a board item for selectedBoardID, no popup opens.
			ElectricBoardManagementInfoBoardItem boardItem = boardManagementInfo.get_BoardItem(this.selectedBoardID);
			if (boardItem == null)
			{
				return;
			}

			// 電圧ドロップダウンボタン
			DataGridViewCustomTextCell customTextCell = (DataGridViewCustomTextCell)cell;

			// An empty collection is handed to the popup together with the history key.
			ValleLia.Tools.StringCollection history = new ValleLia.Tools.StringCollection();

			// セルのスクリーン座標を(Left = 100, Top = 200, Right = 300, Bottom = 400)とし
			// ドロップダウンリストのサイズを100x100とした場合、ドロップダウンリストの
			// 位置は(Left = 100, Top = 400, Right = 200, Bottom = 500)となる
			Rectangle cellBounds = dataGridView.GetCellDisplayRectangle(customTextCell.ColumnIndex, customTextCell.RowIndex, true/*クリップしない*/);
			// GetCellDisplayRectangle is in grid client coordinates. Offsetting it by the grid's
			// origin in screen coordinates gives the screen rectangle the popup is placed against.
			Point loc = new Point(0, 0);
			Point screenLoc = dataGridView.PointToScreen(loc);
			cellBounds.Offset(screenLoc);

			// 電圧履歴のキー
			string keyHead = "Cmd.BoardManagement.TextHistory" + "." + boardItem.BoardTypeSettingTypeInfo.TypeName + ".";
			// For a board type named "A" and an item titled "V", the key is
			// "Cmd.BoardManagement.TextHistory.A.V", and the count key checked below is that key
			// plus ".Count".
			string keyItemTitle = itemInfo.ItemTitle;
			string key = keyHead + keyItemTitle;

			// 履歴を作成
			pinHistory = new DropDownFormPinList(key, history);

			// アプリケーションに履歴が保存されていない
			string keyCount = key + ".Count";
			// The names in voltageTypeValueList are seeded into the list, each passed with true,
			// only while no ".Count" parameter exists for this key. Once one exists, nothing is
			// added here.
			if (!Application.Parameters.ContainsKey(keyCount))
			{
				// 入力リストをドロップダウンリストに追加
				foreach (var item in this.voltageTypeValueList)
				{
					pinHistory.AddItem(item.Name, true);
				}
			}

			pinHistory.SetBounds(cellBounds);
			// The close handler receives only the text and check flags, so it looks up the target
			// cell again through CurrentCell.
			pinHistory.Closed += new DropDownFormPinList.TextHistoryCloseEventHandler(VoltageCell_DropDownHistoryClosed);
			pinHistory.Show(this);
		}

		/// <summary>
		/// 電圧ドロップダウンを閉じた
		/// </summary>
		/// <param name="text"></param>
		/// <param name="checkes"></param>
		private void VoltageCell_DropDownHistoryClosed(string text, System.Collections.Generic.List<bool> checkes)
		{
			// Board, cell, column info and table are all looked up again at close time. If any is
			// missing, nothing is written and no backup is taken.
			ElectricBoardManagementInfoBoardItem boardItem = boardManagementInfo.get_BoardItem(selectedBoardID);
			if (boardItem == null)
			{
				return;
			}

			// カレントセル取得
			DataGridViewCell cell = dataGridView.CurrentCell;
			if (cell == null)
			{
				return;
			}

			// 文字列が設定されていない
			if (string.IsNullOrEmpty(text))
			{
				return;
			}

			ElectricBoardTypeSettingSecondaryItemInfo itemInfo = (ElectricBoardTypeSettingSecondaryItemInfo)dataGridView.Columns[cell.ColumnIndex].Tag;
			if (itemInfo == null)
			{
				return;
			}

			if (!(cell is DataGridViewCustomTextCell))
			{
				return;
			}

			ElectricBoardManagementSecondaryTable table = BoardManagementSecondaryTable;
			if (table == null)
			{
				return;
			}

			// メインラインの場合
			if (boardItem.IsSwitchBoardType)
			{
				// テキスト設定
				SetGearingTextForMainLineItem(table.Rows[cell.RowIndex], itemInfo, text);
			}
			// 分電盤の場合
			else if (boardItem.IsDistributionBoardType)
			{
				// Switchboard rows take the raw text through SetGearingTextForMainLineItem.
				// Distribution board rows need text that double.TryParse accepts under the current
				// culture.
				bool hasMultipleValues = false;
				if (!double.TryParse(text, out double voltage))
				{
					return;
				}
				// For example, if the row's items give {200} and the text is "200", nothing is
				// written. The values {100, 200}, an empty list, or {100} with text "200" all
				// cause a write.
				IList<double> voltages = GetVoltagesByItem(itemInfo, cell.RowIndex, ref hasMultipleValues);
				// The voltage is only written when the row's items do not already share exactly
				// this value, so choosing the current voltage again makes no change. Text that
				// is not a number is ignored.
				if (voltages.Count != 1 || voltages.Count == 1 && voltages[0] != voltage)
				{
					// テキスト設定
					SetVoltageForCircuitItem(table.Rows[cell.RowIndex], itemInfo, voltage);
				}
			}

			// The backup also runs when the board is neither a switchboard nor a distribution
			// board, or when the voltage was left unchanged.
			boardManagementPanel.BackupBoardManagementInfo();
		}

		/// <summary>
		/// 表示形式取得
		/// </summary>
		/// <param name="value">値</param>
		/// <returns>表示する形式</returns>
		private string CircuitTypeCell_GetCellDisplayValue(object value)
		{
			// The type is resolved in this order: null gives "", a wrapper cell gives its
			// CircuitType, and any other value is unboxed. A value that cannot be unboxed, such as
			// a string, throws and falls back to Empty before the name is looked up in
			// circuitTypeSetting.
			ElectricCircuitType circuitType = ElectricCircuitType.Empty;

			if (value == null)
			{
				return "";
			}

			if (value is ElectricBoardManagementSecondaryTableCircuitTypeCell circuitTypeCell)
			{
				circuitType = circuitTypeCell.CircuitType;
			}
			else
			{
				try
				{
					circuitType = (ElectricCircuitType)value;
				}
				catch (System.Exception)
				{
					circuitType = ElectricCircuitType.Empty;
				}
			}

			string retval = circuitTypeSetting.get_Name(circuitType);
			return retval;
		}

		/// <summary>
		/// 回路区分描画
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void CircuitTypeCell_DrawItem(object sender, DataGridViewCellPaintingEventArgs e)
		{
			// sender：描画された(Cell)である
			if (!(sender is DataGridViewCell cell)) return;

			// 新規行は除く
			if (cell.OwningRow.IsNewRow) return;

			ElectricCircuitType circuitType;
			Color foreColor;
			Color backColor;
			// The flag test is the same as in the voltage cell. Unlike the other cells here,
			// read-only does not change the background.
			bool isSelected = (e.State & DataGridViewElementStates.Selected) >= DataGridViewElementStates.Selected;

			foreColor = Color.Empty;
			backColor = Color.Empty;
			if (isSelected)
			{
				foreColor = e.CellStyle.SelectionForeColor;
				backColor = e.CellStyle.SelectionBackColor;
			}
			else
			{
				// Unselected circuit type text is always dark green on the style's back colour.
				foreColor = Color.FromKnownColor(KnownColor.DarkGreen);
				backColor = e.CellStyle.BackColor;
			}
			string displayValue = CircuitTypeCell_GetCellDisplayValue(cell.Value);

			Image image = null;
			// The image is looked up only when Application.OtherImages exists. The type is
			// resolved the same way as in CircuitTypeCell_GetCellDisplayValue.
			if (Application.OtherImages != null)
			{
				circuitType = ElectricCircuitType.Empty;
				if (cell.Value == null)
				{
					circuitType = ElectricCircuitType.Empty;
				}
				else if (cell.Value is ElectricBoardManagementSecondaryTableCircuitTypeCell)
				{
					circuitType = ((ElectricBoardManagementSecondaryTableCircuitTypeCell)cell.Value).CircuitType;
				}
				else
				{
					try
					{
						circuitType = (ElectricCircuitType)cell.Value;
					}
					catch (System.Exception)
					{
						circuitType = ElectricCircuitType.Empty;
					}
				}
				string csvKey = circuitType.ToString();
				// The enum member name forms the key suffix, with Empty renamed to "None". A
				// member X gives "Text.ExtendedDecoration.X", and Empty gives
				// "Text.ExtendedDecoration.None".
				if (csvKey == "Empty") csvKey = "None";
				string imageKey = "Text.ExtendedDecoration." + csvKey;
				image = Application.OtherImages[imageKey];
			}
			// A null image falls back to drawing the text alone in the same colours.
			if (image != null)
			{
				Rectangle bounds = e.CellBounds;
				ControlPaint.DrawImageItem(e.Graphics, image, displayValue, e.CellStyle.Font, bounds, foreColor, backColor);
			}
			else
			{
				Rectangle bounds = e.CellBounds;
				ControlPaint.DrawTextItem(e.Graphics, displayValue, e.CellStyle.Font, bounds, foreColor, backColor);
			}
		}

		/// <summary>
		/// ドロップダウンボタン押下
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void CircuitTypeCell_DropDown(object sender, EventArgs e)
		{
			// Commits any pending edit before the list takes focus.
			dataGridView.EndEdit();

			// sender：描画された(Cell)である
			if (!(sender is DataGridViewCell cell))
			{
				return;
			}

			// 回路区分ドロップダウンボタン
			if (cell is DataGridViewCustomComboBoxCell customComboBoxCell)
			{
				DropDownFormListBox dropDownList;

				// セルのスクリーン座標を(Left = 100, Top = 200, Right = 300, Bottom = 400)とし
				// ドロップダウンリストのサイズを100x100とした場合、ドロップダウンリストの
				// 位置は(Left = 100, Top = 400, Right = 200, Bottom = 500)となる
				Rectangle cellBounds = dataGridView.GetCellDisplayRectangle(customComboBoxCell.ColumnIndex, customComboBoxCell.RowIndex, true/*クリップしない*/);
				Point loc = new Point(0, 0);
				loc = dataGridView.PointToScreen(loc);
				cellBounds.Offset(loc);

				dropDownList = new DropDownFormListBox();
				// The list is filled from circuitTypeValueList under the same
				// "Text.ExtendedDecoration" prefix used for the painted images.
				dropDownList.SetDropDownItems("Text.ExtendedDecoration", this.circuitTypeValueList);
				if (customComboBoxCell.Value != null)
				{
					// The current value's string form, the enum member name, is looked up among
					// the list values to preselect a row. A null value preselects index 0.
					dropDownList.SelectedIndex = circuitTypeValueList.get_IndexOfValue(customComboBoxCell.Value.ToString());
				}
				else
				{
					dropDownList.SelectedIndex = 0;
				}
				// CalcBounds places the list under the cell, as in the example above.
				dropDownList.CalcBounds(cellBounds);

				// The selection is applied by CircuitTypeCell_DropDownSelected, which works on the
				// grid's current cell rather than on this cell.
				dropDownList.Selected += CircuitTypeCell_DropDownSelected;
				dropDownList.Show(dataGridView);
			}
		}

		/// <summary>
		/// 回路区分ドロップダウンを選択
		/// </summary>
		private void CircuitTypeCell_DropDownSelected(object sender, SelectedIndexEventArgs e)
		{
			// カレントセル取得
			DataGridViewCell cell = dataGridView.CurrentCell;
			if (cell == null)
			{
				return;
			}
			// 回路区分ドロップダウンボタン
			if (cell is DataGridViewCustomComboBoxCell customComboBoxCell)
			{
				// e.Index indexes circuitTypeValueList directly. A null entry leaves everything
				// unchanged.
				ValueListItem item = this.circuitTypeValueList[e.Index];
				if (item == null)
				{
					return;
				}

				// 選択された値をセルに設定
				ElectricCircuitType type = StringConvert.ToEnum<ElectricCircuitType>(item.Value);
				customComboBoxCell.Value = type;

				ElectricBoardManagementSecondaryTable table = BoardManagementSecondaryTable;
				if (table == null)
				{
					return;
				}

				// アイテム情報を取得
				ElectricBoardTypeSettingSecondaryItemInfo itemInfo = (ElectricBoardTypeSettingSecondaryItemInfo)dataGridView.Columns[cell.ColumnIndex].Tag;

				// OnChangedCell runs before the table row receives the new type through
				// SetCellCircuitType.
				OnChangedCell(type, cell, itemInfo);

				// テーブルを設定
				table.Rows[customComboBoxCell.RowIndex].SetCellCircuitType(itemInfo.ItemId, type);

				// The all-sum label is refreshed only after the table row holds the new type.
				UpdateLoadCapacityAllSumLabel();

				boardManagementPanel.BackupBoardManagementInfo();
			}
		}

		/// <summary>
		/// リンクアイテムセル描画
		/// </summary>
		/// <param name="cell"></param>
		/// <param name="text"></param>
		/// <param name="imageKey"></param>
		/// <param name="isKeyColor"></param>
		private void LinkItemCell_CellContentPainting_DrawText(DataGridViewCell cell, string text, string imageKey, bool isKeyColor, DataGridViewCellContentPaintingEventArgs e)
		{
			// Colour priority: selection colours first, then read-only outside viewer mode on
			// SystemColors.Control, then dark green when isKeyColor is set, and otherwise the
			// style colours.
			bool isSelected = (e.State & DataGridViewElementStates.Selected) >= DataGridViewElementStates.Selected;

			Color foreColor = Color.Empty;
			Color backColor = Color.Empty;
			if (isSelected)
			{
				foreColor = e.Style.SelectionForeColor;
				backColor = e.Style.SelectionBackColor;
			}
			else if (!viewerMode && cell.ReadOnly)
			{
				foreColor = e.Style.ForeColor;
				backColor = SystemColors.Control;
			}
			else
			{
				if (isKeyColor)
				{
					foreColor = Color.FromKnownColor(KnownColor.DarkGreen);
				}
				else
				{
					foreColor = e.Style.ForeColor;
				}
				backColor = e.Style.BackColor;
			}
			Image image = null;
			// A null or empty imageKey skips the SmallImages lookup, and a missing image draws the
			// text alone.
			if (!string.IsNullOrEmpty(imageKey))
			{
				image = Application.SmallImages[imageKey];
			}
			if (image != null)
			{
				Rectangle bounds = e.Bounds;
				ControlPaint.DrawImageItem(e.Graphics, image, text, e.Style.Font, bounds, foreColor, backColor);
			}
			else
			{
				Rectangle bounds = e.Bounds;
				ControlPaint.DrawTextItem(e.Graphics, text, e.Style.Font, bounds, foreColor, backColor);
			}
		}

		/// <summary>
		/// リンクアイテムレイヤ セル
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void LinkItemCell_CellContentPainting(object sender, DataGridViewCellContentPaintingEventArgs e)
		{
			// sender：描画された(Cell)である
			if (!(sender is DataGridViewCell cell)) return;

			// 新規行は除く
			if (cell.OwningRow.IsNewRow) return;

			// リンクアイテム
			bool isKeyColor = (cell.Value is ElectricBoardManagementSecondaryTableCircuitItemCell
				|| cell.Value is ElectricBoardManagementSecondaryTableMainLineItemCell);

			// 盤
			if (cell.Value is ElectricBoardManagementSecondaryTableBoardItemCell boardItemCell)
			{
				// Board cells get no key colour, since isKeyColor covers only circuit and main
				// line cells. The image key switches to the entity-link variant when the board's
				// EntityKey.EntityID is non-zero, and a missing board keeps the plain key.
				string keyHead = "ElectricBoardManagementInfoBoardItem";

				// アプリケーションから情報を取得
				ElectricBoardManagementInfoBoardItem boardItem = boardManagementInfo.get_BoardItem(boardItemCell.BoardID);
				if (boardItem != null)
				{
					if (boardItem.EntityKey.EntityID != 0)
					{
						// キーを変える
						keyHead = "ElectricBoardManagementInfoBoardItemWithEntityLink";
					}
				}

				//展開表示する文字列を作成
				LinkItemCell_CellContentPainting_DrawText(cell, boardItemCell.ToString(), keyHead, isKeyColor, e);
				// Setting Handled stops the grid's default content painting for this cell.
				e.Handled = true;
			}
			// メインライン
			else if (cell.Value is ElectricBoardManagementSecondaryTableMainLineItemCell mainLineItemCell)
			{
				string keyHead = "ElectricBoardManagementInfoMainLineItem";
				LinkItemCell_CellContentPainting_DrawText(cell, mainLineItemCell.ToString(), keyHead, isKeyColor, e);
				e.Handled = true;
			}
			// デバッグ用
			else if (cell.Value is ElectricBoardManagementSecondaryTableCircuitItemCell circuitItemCell && boardManagementPanel.Debug)
			{
				// Circuit item cells get an image only in debug mode. Otherwise they fall through
				// to the branch below and are drawn as ToString text without an image, in dark
				// green.
				string keyHead = "ElectricBoardManagementInfoCircuit";
				LinkItemCell_CellContentPainting_DrawText(cell, circuitItemCell.ToString(), keyHead, isKeyColor, e);
				e.Handled = true;
			}
			// データ
			else
			{
				// A null value leaves Handled false, so the grid paints the cell itself.
				if (cell.Value != null)
				{
					// 値を文字列として描画
					LinkItemCell_CellContentPainting_DrawText(cell, cell.Value.ToString(), null, isKeyColor, e);
					e.Handled = true;
				}
			}
		}

		/// <summary>
		/// リンクアイテムレイヤの盤またはメインラインリンクボタン押下
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void LinkItemCell_ImageButtonClicked(object sender, DataGridViewCellEventArgs e)
		{
			// While a cell is being edited, a click only commits the edit and returns, so a second
			// click is needed to open a dialog.
			if (dataGridView.IsCurrentCellInEditMode)
			{
				dataGridView.EndEdit();
				return;
			}
			// sender：描画された(Cell)である
			if (!(sender is DataGridViewCell cell)) return;

			//セルの位置を取得
			Rectangle cellBounds = dataGridView.GetCellDisplayRectangle(cell.ColumnIndex, cell.RowIndex, true/*クリップしない*/);
			Point loc = new Point(0, 0);
			loc = dataGridView.PointToScreen(loc);
			cellBounds.Offset(loc);

			ElectricBoardManagementSecondaryTable table = BoardManagementSecondaryTable;
			if (table != null)
			{
				// The column's item info decides which dialog opens. Null info, or an item type
				// that is neither child board nor main line, does nothing.
				ElectricBoardTypeSettingSecondaryItemInfo itemInfo = GetBoardItemInfo(cell.ColumnIndex);
				if (itemInfo == null)
				{
					return;
				}

				// 子盤
				if (itemInfo.ItemType == ElectricBoardTypeSettingSecondaryItemType.ChildBoard)
				{
					// A board can be set only when the row allows it through EnabledSetCellBoard.
					// Otherwise an error is shown and nothing changes.
					if (table.Rows[cell.RowIndex].EnabledSetCellBoard())
					{
						BoardManagementSelectTreeDialog dialog = new BoardManagementSelectTreeDialog(boardManagementInfo, BoardManagementSelectTreeDialog.DialogMode.SelectBoard);
						// The dialog starts at the current board. It preselects the board held by
						// the first selected cell when that cell holds a board item, not
						// necessarily the clicked cell.
						dialog.StartSelectedID = this.selectedBoardID;

						ElectricBoardManagementSecondaryTableBoardItemCell boardItemCell = dataGridView.SelectedCells[0].Value as ElectricBoardManagementSecondaryTableBoardItemCell;
						if (boardItemCell != null)
						{
							dialog.SelectedBoardID = boardItemCell.BoardID;
						}
						if (Application.ModalDialog.Show(dialog) == DialogResult.OK)
						{
							ElectricBoardManagementInfoBoardItem boardItem = boardManagementInfo.get_BoardItem(dialog.SelectedBoardID);
							// If the chosen board already sits under a non-root parent, its branch
							// at the found position in the parent main line is removed first. This
							// happens only when the row reports a parent main line and the
							// position is non-zero.
							if (!boardItem.ParentBoardItem.IsRootBoard)
							{
								uint boardID = boardItem.ID;
								int rowIndex = boardItem.ParentBoardItem.BoardManagementSecondaryTable.IndexOfBoardRow(boardID);
								int pos = 0;
								uint parentMainLineID = 0;

								bool exec = boardItem.ParentBoardItem.BoardManagementSecondaryTable.Rows[rowIndex].TryGetParentMainLineID(ref parentMainLineID, ref pos);
								if (exec)
								{
									if (pos != 0)
									{
										uint newParentBoardID = boardItem.ParentBoardItem.ID;
										uint newParentMainLineID = boardItem.ParentMainLineID;

										mainLineManagementInfo.RemoveBranch(newParentBoardID, newParentMainLineID, pos);
									}
								}
							}

							// 現在のテーブルを更新し、ボードIDの設定を変更する
							table.Rows[cell.RowIndex].SetCellBoard(itemInfo.ItemId, dialog.SelectedBoardID);

							// ボードのツリーを開く
							boardManagementPanel.TreeViewPanel.ExpandBoard(dialog.SelectedBoardID);

							// ツリーの表示を更新
							boardManagementPanel.UpdateTreeView(true);

							// ボードを選択する
							SetSelectedBoardID(dialog.SelectedBoardID);

							// 盤分類を再設定
							boardManagementPanel.ClassificationPanel.SetSelectedBoardClassificationID(boardClassificationID);
							// selectedBoardID is read here after SetSelectedBoardID has run with
							// the chosen board.
							boardManagementPanel.ClassificationPanel.SetSelectedBoardID(selectedBoardID, false);

							// バックアップを取る
							boardManagementPanel.BackupBoardManagementInfo();
						}
					}
					else
					{
						// This is reached when EnabledSetCellBoard refuses the row.
						Application.MessageBox.ShowError("You can not specify a board for a line where the parent's main line can not be identified.", "Board management");
					}
				}
				// メインライン
				else if (itemInfo.ItemType == ElectricBoardTypeSettingSecondaryItemType.MainLine)
				{
					// DisabledNotChildEmptyMainLine is set before the dialog is shown.
					BoardManagementSelectTreeDialog dialog = new BoardManagementSelectTreeDialog(boardManagementInfo, BoardManagementSelectTreeDialog.DialogMode.SelectMainLine);
					dialog.DisabledNotChildEmptyMainLine = true;

					ElectricBoardManagementSecondaryTableMainLineItemCell mainLineItemCell = cell.Value as ElectricBoardManagementSecondaryTableMainLineItemCell;
					if (mainLineItemCell != null)
					{
						dialog.SelectedMainLineID = mainLineItemCell.MainLineID;
					}
					if (Application.ModalDialog.Show(dialog) == DialogResult.OK)
					{
						List<ElectricMainLineManagementInfoBranchItem> oldBranches = null;
						// When selectedBoardID is not 0x80000000u and the cell already held a main
						// line, that line's branches are cloned before it is removed. The clones
						// are copied onto the new main line further down.
						if (selectedBoardID != 0x80000000u)
						{
							if (mainLineItemCell != null)
							{
								oldBranches = new List<ElectricMainLineManagementInfoBranchItem>();
								foreach (ElectricMainLineManagementInfoBranchItem branch in mainLineManagementInfo.GetMainLine(selectedBoardID, mainLineItemCell.MainLineID).Branches)
								{
									oldBranches.Add(branch.Clone());
								}
								mainLineManagementInfo.RemoveMainLine(selectedBoardID, mainLineItemCell.MainLineID);
							}
						}

						int newCurrentRowIndex = cell.RowIndex;

						// If the chosen main line is already referenced from a non-root board,
						// that reference row is deleted. The board's remaining child main lines,
						// excluding the one this cell held, are then combined with the removed
						// ones.
						ElectricBoardManagementInfoMainLineItem oldMainLineItem = boardManagementInfo.get_MainLineItem(dialog.SelectedMainLineID);
						// ルートボード以外の場合
						if (!oldMainLineItem.ParentBoardItem.IsRootBoard)
						{
							// 参照を解除する
							List<int> changedRowIndexes = new List<int>();
							uint changedMainLineID = oldMainLineItem.ID;
							changedRowIndexes.Add(oldMainLineItem.ParentBoardItem.BoardManagementSecondaryTable.IndexOfMainLineRow(changedMainLineID));
							List<ElectricMainLineManagementInfoBranchItem> branches = null;
							List<uint> removedMainLineIDs = MainLineManagement_DeleteRows(oldMainLineItem.ParentBoardID, changedRowIndexes, ref branches);

							// 子のメインラインのIDを取得する
							List<uint> childMainLineIDs = new List<uint>();
							childMainLineIDs.AddRange(oldMainLineItem.ParentBoardItem.GetChildMainLineIDs());

							// 自分自身を子のメインラインIDから除く
							if (mainLineItemCell != null)
							{
								int pos = childMainLineIDs.IndexOf(mainLineItemCell.MainLineID);
								if (pos >= 0)
								{
									childMainLineIDs.RemoveAt(pos);
								}
							}

							// 1段下がるか
							if (oldMainLineItem.ParentBoardItem.ID == selectedBoardID)
							{
								// When the deleted row was in this same table above the clicked
								// row, the clicked row moves up one. For example, deleting row 2
								// turns clicked row 5 into row 4.
								if (changedRowIndexes[0] < newCurrentRowIndex)
								{
									newCurrentRowIndex--;
								}
							}

							// メインラインを設定
							uint boardID = oldMainLineItem.ParentBoardID;
							// The main line is written at the adjusted row index, not at
							// cell.RowIndex.
							table.Rows[newCurrentRowIndex].SetCellMainLine(itemInfo.ItemId, dialog.SelectedMainLineID);

							MainLineManagement_CombineMainLineBranches(boardID, childMainLineIDs, removedMainLineIDs);
						}
						else
						{
							// メインラインを設定
							table.Rows[cell.RowIndex].SetCellMainLine(itemInfo.ItemId, dialog.SelectedMainLineID);
						}

						if (selectedBoardID != 0x80000000u)
						{
							// 自分の次の行が末端
							int branchCount = 1;
							// branchCount counts this row plus every following row for which
							// TryGetMainLineID fails, stopping at the table end. For example, with
							// current row 3, rows 4 and 5 without a main line and row 6 with one,
							// the count goes 1, 2, 3 and stops at 3.
							int nextRowIndex = newCurrentRowIndex + 1;
							if (nextRowIndex < BoardManagementSecondaryTable.Rows.Count)
							{
								uint parentMainLineID = 0;
								while (!BoardManagementSecondaryTable.Rows[nextRowIndex].TryGetMainLineID(ref parentMainLineID))
								{
									branchCount++;
									nextRowIndex++;
									if (nextRowIndex >= BoardManagementSecondaryTable.Rows.Count)
									{
										break;
									}
								}
							}
							if (mainLineItemCell != null)
							{
								ElectricMainLineManagementInfoMainLineItem newMainLine = mainLineManagementInfo.AddMainLine(selectedBoardID, dialog.SelectedMainLineID, branchCount);

								// コピー
								for (int i = 0; i < branchCount; i++)
								{
									// Only as many branches are copied as were saved. Three new
									// branches with two saved ones copy the first two.
									if (i >= oldBranches.Count)
									{
										break;
									}
									newMainLine.Branches[i].Copy(oldBranches[i]);
								}
							}
							else
							{
								// もとはメインラインを持たなかった

								// １つ上の行がメインラインを持っているか
								uint parentMainLineID = 0;
								int parentPos = 0;
								// When the row previously held no main line and the row above
								// reports a parent main line, branchCount branches starting after
								// that parent's position are moved to the new main line. Otherwise
								// a fresh main line with branchCount branches is added.
								if (newCurrentRowIndex >= 1 && BoardManagementSecondaryTable.Rows[newCurrentRowIndex - 1].TryGetParentMainLineID(ref parentMainLineID, ref parentPos))
								{
									// 下に参照を作る
									uint boardID = selectedBoardID;
									int pos = parentPos + 1;
									mainLineManagementInfo.MoveBranches(
										boardID,
										parentMainLineID, pos, branchCount,
										boardID, dialog.SelectedMainLineID);
								}
								else
								{
									uint boardID = selectedBoardID;
									mainLineManagementInfo.AddMainLine(boardID, dialog.SelectedMainLineID, branchCount);
								}
							}
						}

						// メインラインを表示に
						boardManagementPanel.TreeViewPanel.ExpandMainLine(dialog.SelectedMainLineID);

						// ツリーを更新
						boardManagementPanel.UpdateTreeView(true);

						// ツリーの選択状態を更新
						SetSelectedMainLineID(dialog.SelectedMainLineID);

						// 盤分類を再設定
						boardManagementPanel.ClassificationPanel.SetSelectedBoardClassificationID(boardClassificationID);
						// The classification panel is reset after the tree selection so it
						// reflects selectedBoardID as it stands now.
						boardManagementPanel.ClassificationPanel.SetSelectedBoardID(selectedBoardID, false);

						// バックアップを取る
						boardManagementPanel.BackupBoardManagementInfo();
					}
				}
			}
		}

		/// <summary>
		/// 負荷名表示用文字取得
		/// </summary>
		/// <param name="cell">セル</param>
		/// <returns>表示する形式</returns>
		private string LoadNameCell_GetCellDisplayValue(DataGridViewCell cell)
		{
			// A cell with no stored load name shows the automatic name derived from the
			// distribution board for this row. It is painted blue when not selected.
			if (cell.Value == null)
			{
				return this.GetAutoLoadNameByDistributionBoard(cell.RowIndex);
			}
			return cell.Value.ToString();
		}

		/// <summary>
		/// 負荷名セル描画
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void LoadNameCell_CellContentPainting(object sender, DataGridViewCellContentPaintingEventArgs e)
		{
			// sender：描画された(Cell)である
			if (!(sender is DataGridViewCell cell)) return;

			// 新規行は除く
			if (cell.OwningRow.IsNewRow) return;

			bool isSelected = (e.State & DataGridViewElementStates.Selected) >= DataGridViewElementStates.Selected;

			Color foreColor = Color.Empty;
			Color backColor = Color.Empty;
			if (isSelected)
			{
				foreColor = e.Style.SelectionForeColor;
				backColor = e.Style.SelectionBackColor;
			}
			else if (!viewerMode && cell.ReadOnly)
			{
				foreColor = e.Style.ForeColor;
				backColor = SystemColors.Control;
			}
			else
			{
				foreColor = e.Style.ForeColor;
				backColor = e.Style.BackColor;
			}
			// Only an empty stored value turns the automatic text blue, and selection colours
			// still win.
			if (cell.Value == null && !isSelected)
			{
				foreColor = Color.FromKnownColor(KnownColor.Blue);
			}
			Rectangle bounds = e.Bounds;
			ControlPaint.DrawTextItem(e.Graphics, LoadNameCell_GetCellDisplayValue(cell), e.Style.Font, bounds, foreColor, backColor);
		}

		/// <summary>
		/// パーツコード表示用文字取得
		/// </summary>
		/// <param name="cell">セル</param>
		/// <returns>表示する形式</returns>
		private string PartsCodeCell_GetCellDisplayValue(DataGridViewCell cell)
		{
			// Same fallback as the load name: a null value shows the automatic parts code for this
			// row, and a stored value is shown through ToString.
			if (cell.Value == null)
			{
				return this.GetAutoPartsCodeByDistributionBoard(cell.RowIndex);
			}
			return cell.Value.ToString();
		}
	}
}
