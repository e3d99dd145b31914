/*
 * Builds the display text, colours and drop-down editing for three groups of columns in the board
 * management secondary grid: switch rated or maximum currents (a per-row sum and per-circuit
 * values), wiring texts such as phases, construction sections and start methods, and rated
 * voltage. Each display method looks up the selected board item, the secondary table and the
 * column's item info. It then branches on whether the board is a switch board, whose rows are
 * keyed by board or main line ID, or a distribution board, whose rows are keyed by circuit ID. For
 * circuits, a user value held in one of the panel's ...ForUpdate dictionaries, keyed by circuit
 * item ID, wins over the circuit's own values; those are flagged automatic and painted blue. Each
 * drop-down opens a history list under its cell, and the close handler writes the chosen text back
 * through a Set... method, then asks the panel to back up the board info.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using ValleLia.Entities;
using ValleLia.Forms;
using ValleLia.Math;
using ValleLia.Primitives;
using ValleLia.Tools;
using ValleLia.Forms.Controls;
using ValleLia.Drawing;
using static ValleLia.Application;
using Point = System.Drawing.Point;
using Rectangle = System.Drawing.Rectangle;

namespace ValleLia.Commands.Electric
{
    public partial class BoardManagementSecondaryTablePanel : UserControl
    {
        #region 開閉器定格または最大電流（合計）（OpeRatedOrMaxCurrentAllSum）
        /// <summary>
        /// 開閉器定格または最大電流（合計）のセルに表示する文字列を取得する
        /// </summary>
        /// <param name="cell">セル情報</param>
        /// <param name="isEmptyCell">空セルフラグ</param>
        /// <param name="isAutoValue">自動値フラグ</param>
        /// <returns>表示文字列</returns>
        private string OpeRatedOrMaxCurrentAllSumCell_GetCellDisplayValue(DataGridViewCell cell, ref bool isEmptyCell, ref bool isAutoValue)
        {
            // Both flags are reset first because callers pass them by ref and read them afterwards
            // for colouring; every early return below therefore yields empty text with both flags
            // false.
            isEmptyCell = false;
            isAutoValue = false;

            // The board currently selected in the panel decides how rows are keyed; with no board
            // item found the cell shows nothing.
            ElectricBoardManagementInfoBoardItem boardItem = this.boardManagementInfo.get_BoardItem(this.selectedBoardID);
            if (boardItem == null)
            {
                // GC.KeepAlive(this) keeps this control reachable up to this point; the same call
                // precedes most returns in this file.
                GC.KeepAlive(this);
                return string.Empty;
            }

            ElectricBoardManagementSecondaryTable managementTable = this.BoardManagementSecondaryTable;
            if (managementTable == null)
            {
                return string.Empty;
            }

            // GetBoardItemInfo maps the column index to the item info that the sum helpers
            // receive; a column without item info shows nothing.
            ElectricBoardTypeSettingSecondaryItemInfo itemInfo = GetBoardItemInfo(cell.ColumnIndex);
            if (itemInfo == null)
            {
                GC.KeepAlive(this);
                return string.Empty;
            }

            double sumCurrent = 0.0;
            // A board that is neither a switch board nor a distribution board skips both branches,
            // so sumCurrent stays 0 and the text stays empty.
            if (boardItem.IsSwitchBoardType)
            {
                uint boardID = 0;
                // A row with a board ID gets its sum from the item helper, which also reports
                // whether the value is automatic. A row without a board ID is treated as an empty
                // row: its sum comes from the empty-row helper and is always flagged both
                // automatic and empty.
                if (managementTable.Rows[cell.RowIndex].TryGetBoardID(ref boardID))
                {
                    sumCurrent = this.GetOpeRatedOrMaxCurrentAllSumByItem(itemInfo, cell.RowIndex, ref isAutoValue);
                }
                else
                {
                    sumCurrent = this.GetOpeRatedOrMaxCurrentAllSumByEmpty(itemInfo, cell.RowIndex);
                    isAutoValue = true;
                    isEmptyCell = true;
                }
            }
            else if (boardItem.IsDistributionBoardType)
            {
                uint circuitID = 0;
                if (managementTable.Rows[cell.RowIndex].TryGetCircuitID(ref circuitID))
                {
                    sumCurrent = this.GetOpeRatedOrMaxCurrentAllSumByItem(itemInfo, cell.RowIndex, ref isAutoValue);
                }
                else
                {
                    // A distribution row without a circuit keeps sumCurrent at 0, so although both
                    // flags are set, the cell text stays empty.
                    isAutoValue = true;
                    isEmptyCell = true;
                }
            }

            string displayText = string.Empty;
            // Zero or negative sums show nothing. A positive sum on an empty row is wrapped in
            // parentheses, so if the formatted sum were "1,200" the cell would read "(1,200)".
            if (sumCurrent > 0)
            {
                displayText = StringConvert.ConvertToCommaSeparated(sumCurrent);
                if (isEmptyCell)
                {
                    displayText = "(" + displayText + ")";
                }
            }

            GC.KeepAlive(this);
            return displayText;
        }

        /// <summary>
        /// 開閉器定格または最大電流（合計）のセルを描画する
        /// </summary>
        /// <param name="sender">セルを送信したオブジェクト</param>
        /// <param name="e">e</param>
        private void OpeRatedOrMaxCurrentAllSumCell_CellContentPainting(object sender, DataGridViewCellContentPaintingEventArgs e)
        {
            // The handler receives the cell itself as sender; any other sender is ignored and
            // nothing is painted.
            DataGridViewCell cell = sender as DataGridViewCell;
            if (cell == null)
            {
                return;
            }

            // The grid's new-row placeholder is skipped, so no value lookup runs for it.
            if (cell.OwningRow.IsNewRow)
            {
                GC.KeepAlive(this);
                return;
            }

            bool isEmptyCell = false;
            bool isAutoValue = false;
            string displayText = OpeRatedOrMaxCurrentAllSumCell_GetCellDisplayValue(cell, ref isEmptyCell, ref isAutoValue);

            // Selected cells keep the style's selection colours even for automatic values.
            // Unselected automatic values get a blue foreground so they stand apart from values
            // the user entered. Unlike the other two painters, this one has no grey background for
            // read-only cells.
            Color foreGraphics, backGraphics;
            if ((e.State & DataGridViewElementStates.Selected) != DataGridViewElementStates.None)
            {
                foreGraphics = e.Style.SelectionForeColor;
                backGraphics = e.Style.SelectionBackColor;
            }
            else
            {
                foreGraphics = e.Style.ForeColor;
                backGraphics = e.Style.BackColor;
                if (isAutoValue)
                {
                    foreGraphics = Color.FromKnownColor(KnownColor.Blue);
                }
            }

            Rectangle rect = e.Bounds;
            // The last argument is true here and in the individual current painter but false for
            // wiring text; what it changes is defined by DrawTextItem.
            ValleLia.Forms.ControlPaint.DrawTextItem(e.Graphics, displayText, e.Style.Font, rect, foreGraphics, backGraphics, true);
            GC.KeepAlive(this);
        }
        #endregion

        #region 開閉器定格電流（電流）（OpeRatedCurrentIndividual）
        /// <summary>
        /// 開閉器定格電流（電流）または開閉器最大電流（電流）の値一覧を取得する
        /// </summary>
        /// <param name="itemInfo">項目情報</param>
        /// <param name="rowIndex">計画配電版分電二次表行インデックス</param>
        /// <param name="isAutoValue">自動値フラグ</param>
        /// <returns>値一覧</returns>
        private IList<double> GetOpeRatedOrMaxCurrentIndividualByItem(
            ElectricBoardTypeSettingSecondaryItemInfo itemInfo, int rowIndex, ref bool isAutoValue)
        {
            // The result starts as an empty list with isAutoValue false, and each early return
            // hands back exactly that.
            List<double> values = new List<double>();
            isAutoValue = false;
            // Row indices outside 0 to RowCount - 1 of the grid return the empty list without
            // reading the table.
            if (0 <= rowIndex && rowIndex < this.dataGridView.RowCount)
            {
                ElectricBoardManagementInfoBoardItem boardItem = this.boardManagementInfo.get_BoardItem(this.selectedBoardID);
                if (boardItem == null)
                {
                    GC.KeepAlive(this);
                    return values;
                }

                // 開閉器はないのでスキップ
                if (boardItem.IsSwitchBoardType)
                {
                    GC.KeepAlive(this);
                    return values;
                }

                // A missing secondary table returns the empty list as well.
                ElectricBoardManagementSecondaryTable managementTable = this.BoardManagementSecondaryTable;
                if (managementTable == null)
                {
                    return values;
                }

                // Only rows bound to a circuit carry individual currents. A row whose circuit ID
                // cannot be read, or whose ID has no circuit item, yields no values.
                uint circuitID = 0;
                if (!managementTable.Rows[rowIndex].TryGetCircuitID(ref circuitID))
                {
                    GC.KeepAlive(this);
                    return values;
                }

                ElectricBoardManagementInfoCircuitItem circuitItem = this.boardManagementInfo.get_CircuitItem(circuitID);
                if (circuitItem == null)
                {
                    GC.KeepAlive(this);
                    return values;
                }

                // The override dictionary is keyed by circuitItem.ID. A user-set value becomes a
                // one-element list that is not automatic. Otherwise the circuit's own list, which
                // may hold several values, is returned and flagged automatic. For example, an
                // override of 30 gives [30] in normal colour, while no override and circuit values
                // 20 and 30 give both values, painted blue when unselected.
                if (itemInfo.ItemType == ElectricBoardTypeSettingSecondaryItemType.OpeRatedCurrentIndividual)
                {
                    double opeRatedCurrent = 0.0;
                    uint circuitSettingID = circuitItem.ID;
                    if (this.boardManagementPanel.OpeRatedCurrentsForUpdate.TryGetValue(circuitSettingID, out opeRatedCurrent))
                    {
                        values.Add(opeRatedCurrent);
                    }
                    else
                    {
                        values = circuitItem.OpeRatedCurrentIndividual;
                        isAutoValue = true;
                    }
                }
                else if (itemInfo.ItemType == ElectricBoardTypeSettingSecondaryItemType.OpeMaxCurrentForMaxCircuit)
                {
                    double opeMaxCurrent = 0.0;
                    uint circuitSettingID = circuitItem.ID;
                    if (this.boardManagementPanel.OpeMaxCurrentsForUpdate.TryGetValue(circuitSettingID, out opeMaxCurrent))
                    {
                        values.Add(opeMaxCurrent);
                    }
                    else
                    {
                        values = circuitItem.OpeMaxCurrentIndividual;
                        isAutoValue = true;
                    }
                }

                GC.KeepAlive(this);
                return values;
            }

            GC.KeepAlive(this);
            return values;
        }

        /// <summary>
        /// 開閉器定格電流（電流）または開閉器最大電流（電流）のセルに表示する文字列を取得する
        /// </summary>
        /// <param name="cell">セル情報</param>
        /// <param name="isAutoValue">自動値フラグ</param>
        /// <returns>表示文字列</returns>
        private string OpeRatedOrMaxCurrentIndividualCell_GetCellDisplayValue(DataGridViewCell cell, ref bool isAutoValue)
        {
            isAutoValue = false;

            ElectricBoardManagementInfoBoardItem boardItem = boardManagementInfo.get_BoardItem(this.selectedBoardID);
            if (boardItem == null)
            {
                GC.KeepAlive(this);
                return string.Empty;
            }

            ElectricBoardManagementSecondaryTable managementTable = this.BoardManagementSecondaryTable;
            if (managementTable == null)
            {
                return string.Empty;
            }

            ElectricBoardTypeSettingSecondaryItemInfo itemInfo = GetBoardItemInfo(cell.ColumnIndex);
            if (itemInfo == null)
            {
                GC.KeepAlive(this);
                return string.Empty;
            }

            // The value list from the lookup is joined into one comma-separated string, with two
            // flags whose effect is defined by the formatter. isAutoValue passes straight from the
            // lookup to the caller for colouring.
            string displayText =
                ElectricBoardManagementInfo.CreateDisplayTextCommaSeparatedForDouble(
                    GetOpeRatedOrMaxCurrentIndividualByItem(itemInfo, cell.RowIndex, ref isAutoValue), false, true);
            GC.KeepAlive(this);
            return displayText;
        }

        /// <summary>
        /// 開閉器定格電流（電流）または開閉器最大電流（電流）のセルを描画する
        /// </summary>
        /// <param name="sender">セルを送信したオブジェクト</param>
        /// <param name="e">e</param>
        private void OpeRatedOrMaxCurrentIndividualCell_CellContentPainting(object sender, DataGridViewCellContentPaintingEventArgs e)
        {
            DataGridViewCell cell = sender as DataGridViewCell;
            if (cell == null)
            {
                return;
            }

            if (cell.OwningRow.IsNewRow)
            {
                GC.KeepAlive(this);
                return;
            }

            bool isAutoValue = false;
            // The display method reports through isAutoValue whether the values came from the
            // circuit rather than from a user override.
            string displayText = OpeRatedOrMaxCurrentIndividualCell_GetCellDisplayValue(cell, ref isAutoValue);

            Color foreGraphics, backGraphics;
            if ((e.State & DataGridViewElementStates.Selected) != DataGridViewElementStates.None)
            {
                foreGraphics = e.Style.SelectionForeColor;
                backGraphics = e.Style.SelectionBackColor;
            }
            else
            {
                // Outside viewer mode a read-only cell gets the system control colour as its
                // background, setting it apart from editable cells. In viewer mode every
                // unselected cell uses the style background.
                if (!this.viewerMode && cell.ReadOnly)
                {
                    foreGraphics = e.Style.ForeColor;
                    backGraphics = System.Drawing.SystemColors.Control;
                }
                else
                {
                    foreGraphics = e.Style.ForeColor;
                    backGraphics = e.Style.BackColor;
                }
                // The blue automatic colour is applied after the background choice, so a read-only
                // automatic cell gets both the grey background and blue text.
                if (isAutoValue)
                {
                    foreGraphics = Color.FromKnownColor(KnownColor.Blue);
                }
            }

            Rectangle rect = e.Bounds;
            ValleLia.Forms.ControlPaint.DrawTextItem(e.Graphics, displayText, e.Style.Font, rect, foreGraphics, backGraphics, true);
            GC.KeepAlive(this);
        }

        /// <summary>
        /// 開閉器定格または最大電流（電流）の▼をクリックしたときの操作処理を実行する
        /// </summary>
        /// <param name="sender">セルを送信したオブジェクト</param>
        /// <param name="e">e</param>
        private void OpeRatedOrMaxCurrentIndividualCell_DropDownButtonClicked(object sender, DataGridViewCellEventArgs e)
        {
            // Any edit in progress is committed first, so the grid's values are settled before the
            // drop-down opens.
            this.dataGridView.EndEdit();

            DataGridViewCell cell = sender as DataGridViewCell;
            if (cell == null)
            {
                GC.KeepAlive(this);
                return;
            }

            // The column Tag holds the item info; its title and the board type name form the
            // history key below.
            ElectricBoardTypeSettingSecondaryItemInfo itemInfo =
                (ElectricBoardTypeSettingSecondaryItemInfo)this.dataGridView.Columns[cell.ColumnIndex].Tag;
            if (!(cell is DataGridViewCustomTextCell))
            {
                GC.KeepAlive(this);
                return;
            }

            ElectricBoardManagementInfoBoardItem boardItem = this.boardManagementInfo.get_BoardItem(this.selectedBoardID);
            if (boardItem == null)
            {
                GC.KeepAlive(this);
                return;
            }

            DataGridViewCustomTextCell customCell = (DataGridViewCustomTextCell)cell;

            // inputs starts empty and is handed to the drop-down form together with the history
            // key.
            StringCollection inputs = new StringCollection();
            // GetCellDisplayRectangle gives the cell in grid client coordinates, and PointToScreen
            // of (0, 0) gives the grid's screen origin. Offsetting by that origin turns the
            // rectangle into screen coordinates: a cell at (100, 40) in a grid whose client origin
            // is at (500, 300) on screen moves to (600, 340).
            Rectangle rect = this.dataGridView.GetCellDisplayRectangle(customCell.ColumnIndex, customCell.RowIndex, true);
            Point offset = new Point(0, 0);
            Point pos = this.dataGridView.PointToScreen(offset);
            rect.Offset(pos);

            // The key joins a fixed prefix, the board type name and the column title, so each
            // board type and column gets a distinct key.
            DropDownFormPinList form = new DropDownFormPinList(
                "Cmd.BoardManagement.TextHistory." + boardItem.BoardTypeSettingTypeInfo.TypeName + "." +
                itemInfo.ItemTitle, inputs);
            form.SetBounds(rect); // DDLボタンの真下に表示
            // The Closed handler receives only the chosen text and the marks, not the cell, so it
            // works on the grid's current cell instead.
            form.Closed += this.OpeRatedOrMaxCurrentIndividualCell_DropDownHistoryClosed;
            form.Show(this);
        }

        /// <summary>
        /// 開閉器定格または最大電流（電流）のセルを押したときのDDLの終了時
        /// </summary>
        /// <param name="text">入力値</param>
        /// <param name="checkes">印付き文字</param>
        private void OpeRatedOrMaxCurrentIndividualCell_DropDownHistoryClosed(string text, List<bool> checkes)
        {
            // The target cell is the grid's current cell because the Closed event carries no cell.
            // With no current cell, or with empty text, the table is left unchanged.
            DataGridViewCell cell = this.dataGridView.CurrentCell;
            if (cell == null)
            {
                GC.KeepAlive(this);
                return;
            }

            if (String.IsNullOrEmpty(text))
            {
                GC.KeepAlive(this);
                return;
            }

            ElectricBoardTypeSettingSecondaryItemInfo itemInfo =
                (ElectricBoardTypeSettingSecondaryItemInfo)this.dataGridView.Columns[cell.ColumnIndex].Tag;
            if (itemInfo == null)
            {
                GC.KeepAlive(this);
                return;
            }

            if (cell is DataGridViewCustomTextCell)
            {
                ElectricBoardManagementSecondaryTable managementTable = this.BoardManagementSecondaryTable;
                if (managementTable == null)
                {
                    return;
                }

                // Text that does not parse as a double is dropped without a message, so only
                // numeric entries reach the table.
                double value = 0.0;
                if (!Double.TryParse(text, out value))
                {
                    GC.KeepAlive(this);
                    return;
                }

                // The shown values are read back to avoid a needless write. A new value is stored
                // when the cell holds no value, several values, or one value different from it.
                // Typing 30 over [20] or over [20, 30] writes 30, while typing 20 over [20] writes
                // nothing. A single automatic value equal to the typed one therefore stays
                // automatic.
                bool isAutoValue = false;
                IList<double> currentValues = this.GetOpeRatedOrMaxCurrentIndividualByItem(itemInfo, cell.RowIndex, ref isAutoValue);
                if (currentValues.Count != 1 || (currentValues.Count == 1 && currentValues[0] != value)) // 定格電流値（単一値）が変更された
                {
                    this.SetOpeRatedOrMaxCurrentIndividual(managementTable.Rows[cell.RowIndex], itemInfo, value);
                }

                // The backup runs whenever a number was parsed for a custom text cell, even if no
                // value changed.
                this.boardManagementPanel.BackupBoardManagementInfo();
            }

            GC.KeepAlive(this);
        }

        #endregion

        #region 電線条数または始動方法（GearingText）

        /// <summary>
        /// 電線条数または始動方法のセルに表示する文字列を取得する（主開閉器）
        /// </summary>
        /// <param name="itemInfo">項目情報</param>
        /// <param name="rowIndex">計画配電版分電二次表行インデックス</param>
        /// <returns>表示文字列</returns>
        private string GetGearingTextByMainLineItem(ElectricBoardTypeSettingSecondaryItemInfo itemInfo, int rowIndex)
        {
            // On switch boards the wiring text comes from the row's main line item rather than
            // from a circuit. Distribution boards, rows without a main line ID, and IDs without a
            // main line item get empty text.
            if (0 <= rowIndex && rowIndex < this.dataGridView.RowCount)
            {
                ElectricBoardManagementInfoBoardItem boardItem = this.boardManagementInfo.get_BoardItem(this.selectedBoardID);
                if (boardItem == null)
                {
                    GC.KeepAlive(this);
                    return string.Empty;
                }

                // 開閉器で回路がないのでスキップ
                if (boardItem.IsDistributionBoardType)
                {
                    GC.KeepAlive(this);
                    return string.Empty;
                }

                ElectricBoardManagementSecondaryTable managementTable = this.BoardManagementSecondaryTable;
                if (managementTable == null)
                {
                    return string.Empty;
                }

                uint mainLineID = 0;
                if (!managementTable.Rows[rowIndex].TryGetMainLineID(ref mainLineID))
                {
                    GC.KeepAlive(this);
                    return string.Empty;
                }

                ElectricBoardManagementInfoMainLineItem mainLineItem = this.boardManagementInfo.get_MainLineItem(mainLineID);
                if (mainLineItem == null)
                {
                    GC.KeepAlive(this);
                    return string.Empty;
                }

                // Only the main line's voltage, phase and power supply type texts are shown. Other
                // item types, such as construction sections or start methods, show nothing on
                // switch boards.
                switch (itemInfo.ItemType)
                {
                    case ElectricBoardTypeSettingSecondaryItemType.Voltage:
                        return mainLineItem.Voltage;

                    case ElectricBoardTypeSettingSecondaryItemType.Phases:
                        return mainLineItem.Phase;

                    case ElectricBoardTypeSettingSecondaryItemType.BoardVoltage:
                        return mainLineItem.PowerSupplyType;

                    default:
                        return string.Empty;
                }
            }

            GC.KeepAlive(this);
            return string.Empty;
        }

        /// <summary>
        /// 電線条数または始動方法の値一覧を取得する
        /// </summary>
        /// <param name="itemInfo">項目情報</param>
        /// <param name="rowIndex">計画配電版分電二次表行インデックス</param>
        /// <param name="isAutoValue">自動値フラグ</param>
        /// <returns>値一覧</returns>
        private StringCollection GetGearingTextsByItem(ElectricBoardTypeSettingSecondaryItemInfo itemInfo, int rowIndex, ref bool isAutoValue)
        {
            // This lookup follows the same chain as the current lookup but returns strings. The
            // row's circuit ID selects a circuit item, and the per-circuit override dictionary is
            // checked before the circuit's own collection.
            StringCollection values = new StringCollection();
            isAutoValue = false;

            if (0 <= rowIndex && rowIndex < this.dataGridView.RowCount)
            {
                ElectricBoardManagementInfoBoardItem boardItem = this.boardManagementInfo.get_BoardItem(this.selectedBoardID);
                if (boardItem == null)
                {
                    GC.KeepAlive(this);
                    return values;
                }

                // 開閉器はないのでスキップ
                if (boardItem.IsSwitchBoardType)
                {
                    GC.KeepAlive(this);
                    return values;
                }

                ElectricBoardManagementSecondaryTable managementTable = this.BoardManagementSecondaryTable;
                if (managementTable == null)
                {
                    return values;
                }

                uint circuitID = 0;
                if (!managementTable.Rows[rowIndex].TryGetCircuitID(ref circuitID))
                {
                    GC.KeepAlive(this);
                    return values;
                }

                ElectricBoardManagementInfoCircuitItem circuitItem = this.boardManagementInfo.get_CircuitItem(circuitID);
                if (circuitItem == null)
                {
                    GC.KeepAlive(this);
                    return values;
                }

                // value is shared as the out target of whichever dictionary the item type selects.
                string value = string.Empty;
                // Each handled type has its own override dictionary keyed by circuitItem.ID. A hit
                // becomes a one-entry collection that is not automatic; a miss returns the
                // circuit's collection and marks it automatic. Types not listed here, including
                // Voltage and BoardVoltage, give an empty collection.
                switch (itemInfo.ItemType)
                {
                    case ElectricBoardTypeSettingSecondaryItemType.Phases: // 線数
                        {
                            uint circuitSettingID = circuitItem.ID;
                            if (this.boardManagementPanel.PhasesForUpdate.TryGetValue(circuitSettingID, out value))
                            {
                                values.Add(value);
                            }
                            else
                            {
                                values = circuitItem.Phases;
                                isAutoValue = true;
                            }
                        }
                        break;
                    case ElectricBoardTypeSettingSecondaryItemType.ConstructionSections: // 工事区分
                        {
                            uint circuitSettingID = circuitItem.ID;
                            if (this.boardManagementPanel.ConstructionSectionsForUpdate.TryGetValue(circuitSettingID, out value))
                            {
                                values.Add(value);
                            }
                            else
                            {
                                values = circuitItem.ConstructionSections;
                                isAutoValue = true;
                            }
                        }
                        break;
                    case ElectricBoardTypeSettingSecondaryItemType.StartMethods: // 始動方法
                        {
                            uint circuitSettingID = circuitItem.ID;
                            if (this.boardManagementPanel.StartMethodsForUpdate.TryGetValue(circuitSettingID, out value))
                            {
                                values.Add(value);
                            }
                            else
                            {
                                values = circuitItem.StartMethods;
                                isAutoValue = true;
                            }
                        }
                        break;
                }

                GC.KeepAlive(this);
                return values;
            }

            GC.KeepAlive(this);
            return values;
        }

        /// <summary>
        /// 電線条数または始動方法のセルに表示する文字列を取得する
        /// </summary>
        /// <param name="cell">セル情報</param>
        /// <param name="isAutoValue">自動値フラグ</param>
        /// <returns>表示文字列</returns>
        private string GearingTextCell_GetCellDisplayValue(DataGridViewCell cell, ref bool isAutoValue)
        {
            isAutoValue = false;

            ElectricBoardManagementInfoBoardItem boardItem = this.boardManagementInfo.get_BoardItem(this.selectedBoardID);
            if (boardItem == null)
            {
                GC.KeepAlive(this);
                return string.Empty;
            }

            ElectricBoardManagementSecondaryTable managementTable = this.BoardManagementSecondaryTable;
            if (managementTable == null)
            {
                return string.Empty;
            }

            ElectricBoardTypeSettingSecondaryItemInfo itemInfo = GetBoardItemInfo(cell.ColumnIndex);
            if (itemInfo == null)
            {
                GC.KeepAlive(this);
                return string.Empty;
            }

            // Switch boards show main line text and always mark it automatic, so it is painted
            // blue when unselected; distribution boards take the flag from the circuit lookup.
            if (boardItem.IsSwitchBoardType)
            {
                isAutoValue = true;
                string displayText = this.GetGearingTextByMainLineItem(itemInfo, cell.RowIndex);
                GC.KeepAlive(this);
                return displayText;
            }

            // Circuit values are joined by CreateDisplayTextCommaSeparated; the close handler
            // rebuilds this same text to compare it with the chosen entry.
            string displayText2 = ElectricBoardManagementInfo.CreateDisplayTextCommaSeparated(this.GetGearingTextsByItem(itemInfo, cell.RowIndex, ref isAutoValue));
            GC.KeepAlive(this);
            return displayText2;
        }

        /// <summary>
        /// 電線条数または始動方法のセルを描画する
        /// </summary>
        /// <param name="sender">セルを送信したオブジェクト</param>
        /// <param name="e">e</param>
        private void GearingTextCell_CellContentPainting(object sender, DataGridViewCellContentPaintingEventArgs e)
        {
            DataGridViewCell cell = sender as DataGridViewCell;
            if (cell == null)
            {
                return;
            }

            if (cell.OwningRow.IsNewRow)
            {
                GC.KeepAlive(this);
                return;
            }

            bool isAutoValue = false;
            string displayText =
                this.GearingTextCell_GetCellDisplayValue(cell, ref isAutoValue);

            Color foreGraphics, backGraphics;
            if ((e.State & DataGridViewElementStates.Selected) != DataGridViewElementStates.None)
            {
                foreGraphics = e.Style.SelectionForeColor;
                backGraphics = e.Style.SelectionBackColor;
            }
            else
            {
                // Read-only and automatic colouring follow the same rules as the individual
                // current cells.
                if (!this.viewerMode && cell.ReadOnly)
                {
                    foreGraphics = e.Style.ForeColor;
                    backGraphics = System.Drawing.SystemColors.Control;
                }
                else
                {
                    foreGraphics = e.Style.ForeColor;
                    backGraphics = e.Style.BackColor;
                }
                if (isAutoValue)
                {
                    foreGraphics = Color.FromKnownColor(KnownColor.Blue);
                }
            }

            Rectangle rect = e.Bounds;
            // The last argument is false here, unlike the true passed by the two current painters.
            ValleLia.Forms.ControlPaint.DrawTextItem(e.Graphics, displayText, e.Style.Font, rect, foreGraphics, backGraphics, false);
            GC.KeepAlive(this);
        }

        /// <summary>
        /// 電線条数または始動方法の▼をクリックしたときの操作処理を実行する
        /// </summary>
        /// <param name="sender">セルを送信したオブジェクト</param>
        /// <param name="e">e</param>
        private void GearingTextCell_DropDownButtonClicked(object sender, DataGridViewCellEventArgs e)
        {
            // Any edit in progress is committed before the drop-down opens.
            this.dataGridView.EndEdit();

            DataGridViewCell cell = sender as DataGridViewCell;
            if (cell == null)
            {
                GC.KeepAlive(this);
                return;
            }

            ElectricBoardTypeSettingSecondaryItemInfo itemInfo =
                (ElectricBoardTypeSettingSecondaryItemInfo)this.dataGridView.Columns[cell.ColumnIndex].Tag;
            if (!(cell is DataGridViewCustomTextCell))
            {
                GC.KeepAlive(this);
                return;
            }

            ElectricBoardManagementInfoBoardItem boardItem = this.boardManagementInfo.get_BoardItem(this.selectedBoardID);
            if (boardItem == null)
            {
                GC.KeepAlive(this);
                return;
            }

            DataGridViewCustomTextCell customCell = (DataGridViewCustomTextCell)cell;

            StringCollection inputs = new StringCollection();
            // The cell rectangle is shifted from grid client coordinates to screen coordinates by
            // the grid's screen origin, as in the current drop-down.
            Rectangle rect = this.dataGridView.GetCellDisplayRectangle(customCell.ColumnIndex, customCell.RowIndex, true);
            Point offset = new Point(0, 0);
            Point pos = this.dataGridView.PointToScreen(offset);
            rect.Offset(pos);
            string name = "Cmd.BoardManagement.TextHistory." + boardItem.BoardTypeSettingTypeInfo.TypeName + "." + itemInfo.ItemTitle;
            DropDownFormPinList form = new DropDownFormPinList(name, inputs);
            // Default entries are added only when Application.Parameters has no entry under the
            // history key plus ".Count". Once such an entry exists, this handler adds no items.
            if (!ValleLia.Application.Parameters.ContainsKey(name + ".Count"))
            {
                List<string> lists = new List<string>();
                // Phases get four fixed wiring entries, construction sections get the names from
                // constructionSectionTypeValueList, and the board voltage gets two fixed entries.
                // Start methods and any other type add nothing.
                switch (itemInfo.ItemType)
                {
                    case ElectricBoardTypeSettingSecondaryItemType.Phases: // 線数
                        lists.Add("1φ2W");
                        lists.Add("1φ3W");
                        lists.Add("3φ3W");
                        lists.Add("3φ4W");
                        break;
                    case ElectricBoardTypeSettingSecondaryItemType.ConstructionSections: // 工事区分
                        foreach (ValueListItem item in this.constructionSectionTypeValueList)
                        {
                            lists.Add(item.Name);
                        }
                        break;
                    case ElectricBoardTypeSettingSecondaryItemType.BoardVoltage: // 系統
                        lists.Add("AC");
                        lists.Add("GAC");
                        break;
                }

                foreach (string list in lists)
                {
                    form.AddItem(list, true);
                }
            }

            form.SetBounds(rect); // DDLボタンの真下に表示
            form.Closed += this.GearingTextCell_DropDownHistoryClosed;
            form.Show(this);
        }

        /// <summary>
        /// 電線条数または始動方法のセルを押したときのDDLの終了時
        /// </summary>
        /// <param name="text">入力値</param>
        /// <param name="checkes">印付き文字</param>
        private void GearingTextCell_DropDownHistoryClosed(string text, List<bool> checkes)
        {
            // The board item is needed first because switch boards and distribution boards store
            // the chosen text in different places.
            ElectricBoardManagementInfoBoardItem boardItem = this.boardManagementInfo.get_BoardItem(this.selectedBoardID);
            if (boardItem == null)
            {
                GC.KeepAlive(this);
                return;
            }

            DataGridViewCell cell = this.dataGridView.CurrentCell;
            if (cell == null)
            {
                GC.KeepAlive(this);
                return;
            }

            if (String.IsNullOrEmpty(text))
            {
                GC.KeepAlive(this);
                return;
            }

            ElectricBoardTypeSettingSecondaryItemInfo itemInfo =
                (ElectricBoardTypeSettingSecondaryItemInfo)this.dataGridView.Columns[cell.ColumnIndex].Tag;
            if (itemInfo == null)
            {
                GC.KeepAlive(this);
                return;
            }

            if (!(cell is DataGridViewCustomTextCell))
            {
                GC.KeepAlive(this);
                return;
            }

            ElectricBoardManagementSecondaryTable managementTable = this.BoardManagementSecondaryTable;
            if (managementTable != null)
            {
                // On a switch board the text is always written to the row's main line item, even
                // when it matches what is shown.
                if (boardItem.IsSwitchBoardType)
                {
                    this.SetGearingTextForMainLineItem(managementTable.Rows[cell.RowIndex], itemInfo, text);
                }
                else if (boardItem.IsDistributionBoardType)
                {
                    // For distribution boards the shown text is rebuilt exactly as the display
                    // method builds it. The write is skipped only when the shown value is
                    // automatic and equals the chosen text. So choosing the displayed automatic
                    // "3φ3W" keeps it automatic, choosing "1φ2W" writes it, and any choice over an
                    // existing user value is written again.
                    bool isAutoValue = false;
                    string orgDisplayText =
                        ElectricBoardManagementInfo.CreateDisplayTextCommaSeparated(this.GetGearingTextsByItem(itemInfo, cell.RowIndex, ref isAutoValue));
                    if (!isAutoValue || orgDisplayText != text)
                    {
                        this.SetGearingTextForCircuitItem(managementTable.Rows[cell.RowIndex], itemInfo, text);
                    }
                }

                // The backup runs after either branch whenever the table exists, whether or not
                // anything was written.
                this.boardManagementPanel.BackupBoardManagementInfo();
            }

            GC.KeepAlive(this);
        }

        #endregion

        #region 定格電圧（電圧）（Voltage）
        /// <summary>
        /// 定格電圧（電圧）のセルに表示する文字列を取得する（主開閉器）
        /// </summary>
        /// <param name="itemInfo">項目情報</param>
        /// <param name="rowIndex">計画配電版分電二次表行インデックス</param>
        /// <returns>表示文字列</returns>
        private string GetVoltageByMainLineItem(ElectricBoardTypeSettingSecondaryItemInfo itemInfo, int rowIndex)
        {
            // This mirrors the main-line wiring lookup but answers only the Voltage item type;
            // every other type yields empty text.
            if (0 <= rowIndex && rowIndex < this.dataGridView.RowCount)
            {
                ElectricBoardManagementInfoBoardItem boardItem = this.boardManagementInfo.get_BoardItem(this.selectedBoardID);
                if (boardItem == null)
                {
                    GC.KeepAlive(this);
                    return string.Empty;
                }

                // 開閉器で回路がないのでスキップ
                if (boardItem.IsDistributionBoardType)
                {
                    GC.KeepAlive(this);
                    return string.Empty;
                }

                ElectricBoardManagementSecondaryTable managementTable = this.BoardManagementSecondaryTable;
                if (managementTable == null)
                {
                    return string.Empty;
                }

                uint mainLineID = 0;
                if (!managementTable.Rows[rowIndex].TryGetMainLineID(ref mainLineID))
                {
                    GC.KeepAlive(this);
                    return string.Empty;
                }

                ElectricBoardManagementInfoMainLineItem mainLineItem = this.boardManagementInfo.get_MainLineItem(mainLineID);
                if (mainLineItem == null)
                {
                    GC.KeepAlive(this);
                    return string.Empty;
                }

                switch (itemInfo.ItemType)
                {
                    case ElectricBoardTypeSettingSecondaryItemType.Voltage:
                        return mainLineItem.Voltage;

                    default:
                        GC.KeepAlive(this);
                        return string.Empty;
                }
            }

            GC.KeepAlive(this);
            return string.Empty;
        }

        /// <summary>
        /// 定格電圧（電圧）の値一覧を取得する
        /// </summary>
        /// <param name="itemInfo">項目情報</param>
        /// <param name="rowIndex">計画配電版分電二次表行インデックス</param>
        /// <param name="isAutoValue">自動値フラグ</param>
        /// <returns>値一覧</returns>
        private IList<double> GetVoltagesByItem(ElectricBoardTypeSettingSecondaryItemInfo itemInfo, int rowIndex, ref bool isAutoValue)
        {
            // The result starts as an empty list with isAutoValue false, so every early return
            // yields no voltages.
            List<double> values = new List<double>();
            isAutoValue = false;

            if (0 <= rowIndex && rowIndex < this.dataGridView.RowCount)
            {
                ElectricBoardManagementInfoBoardItem boardItem = this.boardManagementInfo.get_BoardItem(this.selectedBoardID);
                if (boardItem == null)
                {
                    GC.KeepAlive(this);
                    return values;
                }

                // 開閉器はないのでスキップ
                if (boardItem.IsSwitchBoardType)
                {
                    GC.KeepAlive(this);
                    return values;
                }

                ElectricBoardManagementSecondaryTable managementTable = this.BoardManagementSecondaryTable;
                if (managementTable == null)
                {
                    return values;
                }

                uint circuitID = 0;
                if (!managementTable.Rows[rowIndex].TryGetCircuitID(ref circuitID))
                {
                    GC.KeepAlive(this);
                    return values;
                }

                ElectricBoardManagementInfoCircuitItem circuitItem = this.boardManagementInfo.get_CircuitItem(circuitID);
                if (circuitItem == null)
                {
                    GC.KeepAlive(this);
                    return values;
                }

                // Only the Voltage item type is read. Its override dictionary holds one double per
                // circuit item ID and wins over the circuit's own voltage list, which is flagged
                // automatic when used.
                if (itemInfo.ItemType == ElectricBoardTypeSettingSecondaryItemType.Voltage)
                {
                    double voltage = 0.0;
                    uint circuitSettingID = circuitItem.ID;
                    if (this.boardManagementPanel.VoltagesForUpdate.TryGetValue(circuitSettingID, out voltage))
                    {
                        values.Add(voltage);
                    }
                    else
                    {
                        values = circuitItem.Voltages;
                        isAutoValue = true;
                    }
                }

                GC.KeepAlive(this);
                return values;
            }

            GC.KeepAlive(this);
            return values;
        }

        /// <summary>
        /// 定格電圧（電圧）のセルに表示する文字列を取得する
        /// </summary>
        /// <param name="cell">セル情報</param>
        /// <param name="isAutoValue">自動値フラグ</param>
        /// <returns>表示文字列</returns>
        private string VoltageCell_GetCellDisplayValue(DataGridViewCell cell, ref bool isAutoValue)
        {
            isAutoValue = false;

            ElectricBoardManagementInfoBoardItem boardItem = this.boardManagementInfo.get_BoardItem(this.selectedBoardID);
            if (boardItem == null)
            {
                GC.KeepAlive(this);
                return string.Empty;
            }

            ElectricBoardManagementSecondaryTable managementTable = this.BoardManagementSecondaryTable;
            if (managementTable == null)
            {
                return string.Empty;
            }

            ElectricBoardTypeSettingSecondaryItemInfo itemInfo = GetBoardItemInfo(cell.ColumnIndex);
            if (itemInfo == null)
            {
                GC.KeepAlive(this);
                return string.Empty;
            }

            // Switch boards show the main line voltage text and always flag it automatic.
            if (boardItem.IsSwitchBoardType)
            {
                isAutoValue = true;
                string displayText = this.GetVoltageByMainLineItem(itemInfo, cell.RowIndex);
                GC.KeepAlive(this);
                return displayText;
            }

            // Distribution boards format the circuit voltages with a single false flag, one
            // argument fewer than the individual current cells pass.
            string displayText2 =
                ElectricBoardManagementInfo.CreateDisplayTextCommaSeparatedForDouble(this.GetVoltagesByItem(itemInfo, cell.RowIndex, ref isAutoValue), false);
            GC.KeepAlive(this);
            return displayText2;
        }
        #endregion
    }
}
