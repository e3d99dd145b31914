/*
 * Handles editing, painting and link selection for the cells of the board management grid, using
 * the rows of BoardManagementTable as the data behind each grid row at the same index. Paint
 * handlers choose colours from the cell's selection and read-only state, work out the display
 * text, and draw it through the ControlPaint helpers; several columns show a value derived from
 * the row when the cell holds null, painted in blue. The edit handlers (start-method history
 * dropdown, circuit-type dropdown and link image button) write the chosen value into the table
 * row, then call boardManagementPanel.BackupBoardManagementInfo and refresh the views that depend
 * on it. The row-move command checks the selected rows, moves them to another board in the table,
 * removes them from the grid from the bottom up, and selects the rows at the end of the grid.
 */
using ValleLia.Forms.Controls;
using ValleLia.Math;
using ValleLia.Tools;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using ControlPaint = ValleLia.Forms.ControlPaint;
using Point = System.Drawing.Point;
using SystemColors = System.Drawing.SystemColors;

namespace ValleLia.Commands.Electric
{
    public partial class BoardManagementTablePanel : System.Windows.Forms.UserControl
    {
        /// <summary>
        /// Commits the text chosen in a start-method history dropdown to the current cell's row. An
        /// empty text, a missing current cell, an untagged column or a cell that is not a custom
        /// text cell all end the method without any change or backup.
        /// </summary>
        private void StartMethodCell_DropDownHistoryClosed(string text, List<bool> checkes)
        {
            var cell = dataGridView.CurrentCell;
            if (cell != null)
            {
                if (!string.IsNullOrEmpty(text))
                {
                    // The column Tag must hold an ElectricBoardTypeSettingItemInfo; the explicit
                    // cast throws InvalidCastException if it holds another type.
                    var column = (ElectricBoardTypeSettingItemInfo)dataGridView.Columns[cell.ColumnIndex].Tag;
                    if (column != null)
                    {
                        if (typeof(DataGridViewCustomTextCell).IsInstanceOfType(cell))
                        {
                            var table = BoardManagementTable;
                            if (table != null)
                            {
                                bool beforeValid = false;
                                // The current start methods are turned into the same
                                // comma-separated form as the dropdown text so the two strings can
                                // be compared directly. GetStartMethodsByItem reports through
                                // beforeValid whether the stored value could be read at all.
                                var beforeText = ElectricBoardManagementInfo.CreateDisplayTextCommaSeparated(GetStartMethodsByItem(column, cell.RowIndex, ref beforeValid));
                                // The row is written only when the stored value is unreadable or
                                // differs from the new text. For example, a stored value that
                                // renders as "A,B" with the text "A,B" skips the write, but the
                                // same text over an unreadable value is still written.
                                if (!beforeValid || beforeText != text)
                                {
                                    SetStartMethod(table.Rows[cell.RowIndex], column, text);
                                }
                                // The backup runs even when the write was skipped because the text
                                // was unchanged.
                                boardManagementPanel.BackupBoardManagementInfo();
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Resolves a circuit-type cell value to its display name. A null value gives an empty
        /// string. A wrapper cell object gives its CircuitType. Any other value goes through a
        /// cast, and a failed cast falls back to ElectricCircuitType.Empty, so the name lookup
        /// always receives a valid enum value.
        /// </summary>
        private string CircuitTypeCell_GetCellDisplayValue(object value)
        {
            var startMethod = ElectricCircuitType.Empty;

            if (value == null)
            {
                return "";
            }
            else if (typeof(ElectricBoardManagementTableCircuitTypeCell).IsInstanceOfType(value))
            {
                startMethod = ((ElectricBoardManagementTableCircuitTypeCell)value).CircuitType;
            }
            else
            {
                try
                {
                    // This is an unboxing cast. A value boxed as a string or as an unrelated type
                    // throws here and is caught below.
                    startMethod = (ElectricCircuitType)value;
                }
                catch (Exception)
                {
                    startMethod = ElectricCircuitType.Empty;
                }
            }
            return circuitTypeSetting.get_Name(startMethod);
        }

        /// <summary>
        /// Paints a circuit-type cell as an icon plus the circuit type's name, or as text alone
        /// when no icon is found. The grid's new row is left unpainted, and e.Handled is not set
        /// here.
        /// </summary>
        private void CircuitTypeCell_DrawItem(object sender, DataGridViewCellPaintingEventArgs e)
        {
            var cell = sender as DataGridViewCell;
            if (cell != null && !cell.OwningRow.IsNewRow)
            {
                Color textColor;
                Color backColor;

                // Selected cells use the style's selection colours. All other cells use the normal
                // style colours, with no separate read-only shading as in the other paint
                // handlers.
                var selected = (e.State & DataGridViewElementStates.Selected) != 0;

                if (selected)
                {
                    textColor = e.CellStyle.SelectionForeColor;
                    backColor = e.CellStyle.SelectionBackColor;
                }
                else
                {
                    textColor = e.CellStyle.ForeColor;
                    backColor = e.CellStyle.BackColor;
                }

                var text = CircuitTypeCell_GetCellDisplayValue(cell.Value);

                Image image = null;
                if (Application.OtherImages != null)
                {
                    // This repeats the value resolution from CircuitTypeCell_GetCellDisplayValue,
                    // because that method returns only the name, while the icon key needs the enum
                    // value itself.
                    var startMethod = ElectricCircuitType.Empty;
                    if (cell.Value == null)
                    {
                        startMethod = ElectricCircuitType.Empty;
                    }
                    else if (typeof(ElectricBoardManagementTableCircuitTypeCell).IsInstanceOfType(cell.Value))
                    {
                        startMethod = ((ElectricBoardManagementTableCircuitTypeCell)cell.Value).CircuitType;
                    }
                    else
                    {
                        try
                        {
                            startMethod = (ElectricCircuitType)cell.Value;
                        }
                        catch (Exception)
                        {
                            startMethod = ElectricCircuitType.Empty;
                        }
                    }

                    var name = startMethod.ToString();
                    // The Empty value is looked up under "None", so Empty resolves to the key
                    // "Text.ExtendedDecoration.None". Every other value uses its own enum name
                    // after the common prefix.
                    if (name == "Empty") name = "None";

                    image = Application.OtherImages[
                        $"Text.ExtendedDecoration.{name}"];
                }

                // A null image means OtherImages is absent or has no entry for the key. In that
                // case only the text is drawn across the full cell bounds.
                if (image != null)
                {
                    var bar = e.CellBounds;
                    ControlPaint.DrawImageItem(e.Graphics, image, text, e.CellStyle.Font, bar, textColor, backColor);
                }
                else
                {
                    var bounds = e.CellBounds;
                    ControlPaint.DrawTextItem(e.Graphics, text, e.CellStyle.Font, bounds, textColor, backColor);
                }
            }
        }

        /// <summary>
        /// Opens a list dropdown positioned over a circuit-type combo box cell. The pending edit is
        /// committed first so that the cell value read below is up to date.
        /// </summary>
        private void CircuitTypeCell_DropDown(object sender, EventArgs e)
        {
            dataGridView.EndEdit();

            if (sender is DataGridViewCell cell && typeof(DataGridViewCustomComboBoxCell).IsInstanceOfType(cell))
            {
                var comboBoxCell = (DataGridViewCustomComboBoxCell)cell;
                // GetCellDisplayRectangle returns coordinates relative to the grid's client area.
                // Offsetting them by the screen position of the client origin converts them to
                // screen coordinates: a cell at (100, 40) in a grid whose client origin is at
                // screen (500, 300) ends up at (600, 340).
                var bounds = dataGridView.GetCellDisplayRectangle(comboBoxCell.ColumnIndex, comboBoxCell.RowIndex, true);
                var locaiton = dataGridView.PointToScreen(new Point(0, 0));
                bounds.Offset(locaiton);

                var dropDown = new DropDownFormListBox();
                // The item prefix matches the image key prefix used in CircuitTypeCell_DrawItem,
                // so the dropdown and the painted cell show the same icons.
                dropDown.SetDropDownItems("Text.ExtendedDecoration", circuitTypeValueList);
                if (comboBoxCell.Value != null)
                {
                    // The index is matched on the value's string form, which for an enum value is
                    // its name. A null cell value selects the first list entry instead.
                    dropDown.SelectedIndex = circuitTypeValueList.get_IndexOfValue(comboBoxCell.Value.ToString());
                }
                else
                {
                    dropDown.SelectedIndex = 0;
                }

                dropDown.CalcBounds(bounds);
                // A new dropdown and a new subscription are created on each open. The handler acts
                // on dataGridView.CurrentCell, not on the cell that opened the dropdown.
                dropDown.Selected += CircuitTypeCell_DropDownSelected;
                dropDown.Show(dataGridView);
            }
        }

        /// <summary>
        /// Applies the item picked in the circuit-type dropdown. The event index is used directly
        /// as a position in circuitTypeValueList, so the dropdown must list its items in the same
        /// order as that list.
        /// </summary>
        private void CircuitTypeCell_DropDownSelected(object sender, SelectedIndexEventArgs e)
        {
            var cell = dataGridView.CurrentCell;
            if (cell != null && typeof(DataGridViewCustomComboBoxCell).IsInstanceOfType(cell))
            {
                var item = ((List<ValueListItem>)circuitTypeValueList)[e.Index];
                if (item != null)
                {
                    var comboBoxCell = (DataGridViewCustomComboBoxCell)cell;
                    // Item values are strings and are parsed back into the enum, which mirrors the
                    // ToString used when the selected index was found.
                    var newValue = StringConvert.ToEnum<ElectricCircuitType>(item.Value);
                    // The grid cell is updated even when no table is loaded. The table write, the
                    // backup and the total-label refresh below happen only when a table exists.
                    comboBoxCell.Value = newValue;

                    var table = BoardManagementTable;
                    if (table != null)
                    {
                        var column = (ElectricBoardTypeSettingItemInfo)dataGridView.Columns[cell.ColumnIndex].Tag;
                        // OnChangedCell runs before the table row is written, and the
                        // load-capacity total is recalculated only after the backup.
                        OnChangedCell(newValue, cell, (ElectricBoardTypeSettingItemInfo)column);
                        table.Rows[comboBoxCell.RowIndex].SetCellCircuitType(column.ItemId, newValue);
                        boardManagementPanel.BackupBoardManagementInfo();
                        UpdateLoadCapacityAllSumLabel();
                    }
                }
            }
        }

        /// <summary>
        /// Draws the text and optional small icon for a link-type cell. Selected cells use
        /// selection colours. Read-only cells outside viewer mode get the system control background
        /// so they look disabled. All other cells use the style's own colours.
        /// </summary>
        private void LinkItemCell_CellContentPainting_DrawText(DataGridViewCell cell, string text, string imageKey, DataGridViewCellContentPaintingEventArgs e)
        {
            Color textColor;
            Color backColor;

            var selected = (e.State & DataGridViewElementStates.Selected) != 0;

            if (selected)
            {
                textColor = e.Style.SelectionForeColor;
                backColor = e.Style.SelectionBackColor;
            }
            else if (!viewerMode && cell.ReadOnly)
            {
                textColor = e.Style.ForeColor;
                backColor = SystemColors.Control;
            }
            else
            {
                textColor = e.Style.ForeColor;
                backColor = e.Style.BackColor;
            }

            Image image = null;
            // A null or empty key leaves the image null, and the text is drawn without an icon.
            if (!string.IsNullOrEmpty(imageKey))
            {
                image = Application.SmallImages[imageKey];
            }

            var bounds = e.Bounds;
            ControlPaint.DrawImageItem(e.Graphics, image, text, e.Style.Font, bounds, textColor, backColor);
        }

        /// <summary>
        /// Paints link cells according to the runtime type of their value: board, main line or
        /// circuit items each get their own icon, and any other non-null value is drawn as plain
        /// text. Each branch sets e.Handled so the grid does not paint its default content on top.
        /// A null value is left to the grid's default painting.
        /// </summary>
        private void LinkItemCell_CellContentPainting(object sender, DataGridViewCellContentPaintingEventArgs e)
        {
            if (sender is DataGridViewCell cell && !cell.OwningRow.IsNewRow)
            {
                if (typeof(ElectricBoardManagementTableBoardItemCell).IsInstanceOfType(cell.Value))
                {
                    var value = (ElectricBoardManagementTableBoardItemCell)cell.Value;
                    var text = value.ToString();
                    var image = "ElectricBoardManagementInfoBoardItem";
                    var item = boardManagementInfo.get_BoardItem(value.BoardID);
                    // A board item that carries a non-zero entity ID gets the linked-board icon. A
                    // missing board item, or an ID of zero, keeps the plain board icon.
                    if (item != null && item.EntityKey.EntityID != 0)
                    {
                        image = "ElectricBoardManagementInfoBoardItemWithEntityLink";
                    }

                    LinkItemCell_CellContentPainting_DrawText(cell, text, image, e);
                    e.Handled = true;
                }
                else if (typeof(ElectricBoardManagementTableMainLineItemCell).IsInstanceOfType(cell.Value))
                {
                    var value = (ElectricBoardManagementTableMainLineItemCell)cell.Value;
                    var text = value.ToString();
                    var image = "ElectricBoardManagementInfoMainLineItem";

                    LinkItemCell_CellContentPainting_DrawText(cell, text, image, e);
                    e.Handled = true;
                }
                else if (typeof(ElectricBoardManagementTableCircuitItemCell).IsInstanceOfType(cell.Value))
                {
                    var value = (ElectricBoardManagementTableCircuitItemCell)cell.Value;
                    var text = value.ToString();
                    var image = "ElectricBoardManagementInfoCircuit";

                    LinkItemCell_CellContentPainting_DrawText(cell, text, image, e);
                    e.Handled = true;
                }
                else if (cell.Value != null)
                {
                    LinkItemCell_CellContentPainting_DrawText(cell, cell.Value.ToString(), null, e);
                    e.Handled = true;
                }
            }
        }

        /// <summary>
        /// Opens the selection dialog that matches the column's item type (board or main line) and
        /// writes the chosen ID into the row. Columns of any other type do nothing.
        /// </summary>
        private void LinkItemCell_ImageButtonClicked(object sender, DataGridViewCellEventArgs e)
        {
            if (dataGridView.IsCurrentCellInEditMode)
            {
                // 文字列セルの入力ドロップダウンなどから呼ばれた場合
                dataGridView.EndEdit();
            }
            else if (sender is DataGridViewCell cell)
            {
                var locaiton = dataGridView.PointToScreen(new Point(0, 0));

                var scr = dataGridView.GetCellDisplayRectangle(cell.ColumnIndex, cell.RowIndex, true);
                scr.Offset(locaiton);

                var table = BoardManagementTable;
                if (table != null)
                {
                    var item = GetBoardItemInfo(cell.ColumnIndex);
                    if (item != null)
                    {
                        // Board links are allowed only on rows that accept a board, as reported by
                        // EnabledSetCellBoard. Other rows get an error message and no change is
                        // made.
                        if (item.ItemType == ElectricBoardTypeSettingItemInfo.SystemItem.Board)
                        {
                            // 配電盤リンク要素用
                            if (table.Rows[cell.RowIndex].EnabledSetCellBoard())
                            {
                                var dialog = new BoardManagementSelectTreeDialog(boardManagementInfo, BoardManagementSelectTreeDialog.DialogMode.SelectBoard);
                                dialog.StartSelectedID = selectedBoardID;
                                // The preselected board is read from the first selected cell in
                                // the grid, not from the clicked cell. It stays unset when that
                                // cell does not hold a board item.
                                var itemCell = dataGridView.SelectedCells[0].Value as ElectricBoardManagementTableBoardItemCell;
                                if (itemCell != null)
                                {
                                    dialog.SelectedBoardID = itemCell.BoardID;
                                }

                                // On OK, the order of steps is: write the row, expand and refresh
                                // the tree, select the board in this panel, sync the
                                // classification panel, and finally back up. If the dialog is
                                // cancelled, nothing changes.
                                if (Application.ModalDialog.Show(dialog) == DialogResult.OK)
                                {
                                    table.Rows[cell.RowIndex].SetCellBoard(item.ItemId, dialog.SelectedBoardID);
                                    boardManagementPanel.TreeViewPanel.ExpandBoard(dialog.SelectedBoardID);
                                    boardManagementPanel.UpdateTreeView(true);
                                    SetSelectedBoardID(dialog.SelectedBoardID);
                                    boardManagementPanel.ClassificationPanel.SetSelectedBoardClassificationID(boardClassificationID);
                                    boardManagementPanel.ClassificationPanel.SetSelectedBoardID(selectedBoardID, false);

                                    boardManagementPanel.BackupBoardManagementInfo();
                                }
                            }
                            else
                            {
                                Application.MessageBox.ShowError("无法确定是否为主干线的行不能指定配电盘。", "配电盘管理");
                            }
                        }
                        else if (item.ItemType == ElectricBoardTypeSettingItemInfo.SystemItem.MainLine)
                        {
                            // 幹線リンク要素用
                            var dialog = new BoardManagementSelectTreeDialog(boardManagementInfo, BoardManagementSelectTreeDialog.DialogMode.SelectMainLine);
                            dialog.DisabledNotChildEmptyMainLine = true;
                            // Unlike the board branch, the preselection here comes from the
                            // clicked cell itself, and there is no check of whether the row can
                            // accept the link.
                            var itemCell = cell.Value as ElectricBoardManagementTableMainLineItemCell;
                            if (itemCell != null)
                            {
                                dialog.SelectedMainLineID = itemCell.MainLineID;
                            }
                            if (Application.ModalDialog.Show(dialog) == DialogResult.OK)
                            {
                                // The post-OK sequence mirrors the board branch, except that the
                                // main line is expanded and selected instead of a board.
                                table.Rows[cell.RowIndex].SetCellMainLine(item.ItemId, dialog.SelectedMainLineID);
                                boardManagementPanel.TreeViewPanel.ExpandMainLine(dialog.SelectedMainLineID);
                                boardManagementPanel.UpdateTreeView(true);
                                SetSelectedMainLineID(dialog.SelectedMainLineID);
                                boardManagementPanel.ClassificationPanel.SetSelectedBoardClassificationID(boardClassificationID);
                                boardManagementPanel.ClassificationPanel.SetSelectedBoardID(selectedBoardID, false);

                                boardManagementPanel.BackupBoardManagementInfo();
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Returns the stored load name. When the cell holds null, it returns a name derived from
        /// the row's distribution board instead.
        /// </summary>
        private string LoadNameCell_GetCellDisplayValue(DataGridViewCell cell)
        {
            if (cell.Value == null)
            {
                return GetAutoLoadNameByDistributionBoard(cell.RowIndex);
            }

            return cell.Value.ToString();
        }
        /// <summary>
        /// Paints the load name cell with the same three-way colour rule as the link cells. The
        /// display text comes from LoadNameCell_GetCellDisplayValue, and e.Handled is not set here.
        /// </summary>
        private void LoadNameCell_CellContentPainting(object sender, DataGridViewCellContentPaintingEventArgs e)
        {
            if (sender is DataGridViewCell cell && !cell.OwningRow.IsNewRow)
            {
                Color textColor;
                Color backColor;

                var selected = (e.State & DataGridViewElementStates.Selected) != 0;

                if (selected)
                {
                    textColor = e.Style.SelectionForeColor;
                    backColor = e.Style.SelectionBackColor;
                }
                else if (!viewerMode && cell.ReadOnly)
                {
                    textColor = e.Style.ForeColor;
                    backColor = SystemColors.Control;
                }
                else
                {
                    textColor = e.Style.ForeColor;
                    backColor = e.Style.BackColor;
                }

                // Blue text marks a derived value rather than a stored one. Selected cells keep
                // their selection colour so the text stays readable against the highlight.
                if (cell.Value == null && !selected)
                {
                    textColor = Color.FromKnownColor(KnownColor.Blue);
                }

                var bounds = e.Bounds;
                ControlPaint.DrawTextItem(e.Graphics, LoadNameCell_GetCellDisplayValue(cell), e.Style.Font, bounds, textColor, backColor);
            }
        }

        /// <summary>
        /// Same scheme as the load name: stored text when present, otherwise a parts code derived
        /// from the row's distribution board.
        /// </summary>
        private string PartsCodeCell_GetCellDisplayValue(DataGridViewCell cell)
        {
            if (cell.Value == null)
            {
                return GetAutoPartsCodeByDistributionBoard(cell.RowIndex);
            }

            return cell.Value.ToString();
        }
        private void PartsCodeCell_CellContentPainting(object sender, DataGridViewCellContentPaintingEventArgs e)
        {
            if (sender is DataGridViewCell cell && !cell.OwningRow.IsNewRow)
            {
                Color textColor;
                Color backColor;

                var selected = (e.State & DataGridViewElementStates.Selected) != 0;

                if (selected)
                {
                    textColor = e.Style.SelectionForeColor;
                    backColor = e.Style.SelectionBackColor;
                }
                else if (!viewerMode && cell.ReadOnly)
                {
                    textColor = e.Style.ForeColor;
                    backColor = SystemColors.Control;
                }
                else
                {
                    textColor = e.Style.ForeColor;
                    backColor = e.Style.BackColor;
                }

                // As with the load name, a derived parts code is shown in blue unless the cell is
                // selected.
                if (cell.Value == null && !selected)
                {
                    textColor = Color.FromKnownColor(KnownColor.Blue);
                }

                var bounds = e.Bounds;
                ControlPaint.DrawTextItem(e.Graphics, PartsCodeCell_GetCellDisplayValue(cell), e.Style.Font, bounds, textColor, backColor);
            }
        }

        /// <summary>
        /// Same scheme again, for the parts item name: stored text first, otherwise the name
        /// derived from the distribution board.
        /// </summary>
        private string PartsItemNameCell_GetCellDisplayValue(DataGridViewCell cell)
        {
            if (cell.Value == null)
            {
                return GetAutoPartsItemNameByDistributionBoard(cell.RowIndex);
            }

            return cell.Value.ToString();
        }
        private void PartsItemNameCell_CellContentPainting(object sender, DataGridViewCellContentPaintingEventArgs e)
        {
            if (sender is DataGridViewCell cell && !cell.OwningRow.IsNewRow)
            {
                Color textColor;
                Color backColor;

                var selected = (e.State & DataGridViewElementStates.Selected) != 0;

                if (selected)
                {
                    textColor = e.Style.SelectionForeColor;
                    backColor = e.Style.SelectionBackColor;
                }
                else if (!viewerMode && cell.ReadOnly)
                {
                    textColor = e.Style.ForeColor;
                    backColor = SystemColors.Control;
                }
                else
                {
                    textColor = e.Style.ForeColor;
                    backColor = e.Style.BackColor;
                }

                // A derived item name is shown in blue unless the cell is selected.
                if (cell.Value == null && !selected)
                {
                    textColor = Color.FromKnownColor(KnownColor.Blue);
                }

                var bounds = e.Bounds;
                ControlPaint.DrawTextItem(e.Graphics, PartsItemNameCell_GetCellDisplayValue(cell), e.Style.Font, bounds, textColor, backColor);
            }
        }

        /// <summary>
        /// Computes the parts count from the row's circuit, or from its board when the row has no
        /// circuit. The circuit takes precedence when the row has both. A count of zero, an
        /// out-of-range row, or a missing table all give an empty string; a circuit with 3 machine
        /// entities gives "3".
        /// </summary>
        private string PartsCountCell_GetCellDisplayValue(DataGridViewCell cell)
        {
            var table = BoardManagementTable;
            if (table == null)
            {
                return "";
            }
            else
            {
                if (cell.RowIndex >= 0 && cell.RowIndex < table.Rows.Count)
                {
                    string text = "";
                    uint boardID = 0;
                    uint circuitID = 0;
                    // TryGetCircuitID fills circuitID through ref. The returned circuit item is
                    // used without a null check.
                    if (table.Rows[cell.RowIndex].TryGetCircuitID(ref circuitID))
                    {
                        var circuitItem = boardManagementInfo.get_CircuitItem(circuitID);
                        var count = circuitItem.MachineEntityList.Count;
                        if (count > 0)
                        {
                            text = count.ToString();
                        }
                    }
                    else if (table.Rows[cell.RowIndex].TryGetBoardID(ref boardID))
                    {
                        var boardItem = boardManagementInfo.get_BoardItem(boardID);
                        var count = boardItem.MachineEntityList.Count;
                        if (count > 0)
                        {
                            text = count.ToString();
                        }
                    }
                    return text;
                }
                return "";
            }
        }
        /// <summary>
        /// Paints the parts count cell. The count is never taken from the cell value, so unselected
        /// cells are always drawn in blue.
        /// </summary>
        private void PartsCountCell_CellContentPainting(object sender, DataGridViewCellContentPaintingEventArgs e)
        {
            if (sender is DataGridViewCell cell && !cell.OwningRow.IsNewRow)
            {
                Color textColor;
                Color backColor;

                var selected = (e.State & DataGridViewElementStates.Selected) != 0;

                if (selected)
                {
                    textColor = e.Style.SelectionForeColor;
                    backColor = e.Style.SelectionBackColor;
                }
                else
                {
                    textColor = Color.FromKnownColor(KnownColor.Blue);
                    backColor = e.Style.BackColor;
                }

                var text = PartsCountCell_GetCellDisplayValue(cell);

                var bounds = e.Bounds;
                ControlPaint.DrawTextItem(e.Graphics, text, e.Style.Font, bounds, textColor, backColor, true);
            }
        }

        /// <summary>
        /// Row numbers are 1-based and come from the grid row's position, so row index 0 shows "1".
        /// The number follows the row's current position after inserts and removals.
        /// </summary>
        private string RowNumberCell_GetCellDisplayValue(DataGridViewCell cell)
        {
            if (cell.OwningRow == null)
            {
                return "";
            }
            else
            {
                return (cell.OwningRow.Index + 1).ToString();
            }
        }
        /// <summary>
        /// Paints the row number using the plain selection or style colours, with no read-only
        /// shading.
        /// </summary>
        private void RowNumberCell_CellContentPainting(object sender, DataGridViewCellContentPaintingEventArgs e)
        {
            if (sender is DataGridViewCell cell && !cell.OwningRow.IsNewRow)
            {
                Color textColor;
                Color backColor;

                var selected = (e.State & DataGridViewElementStates.Selected) != 0;

                if (selected)
                {
                    textColor = e.Style.SelectionForeColor;
                    backColor = e.Style.SelectionBackColor;
                }
                else
                {
                    textColor = e.Style.ForeColor;
                    backColor = e.Style.BackColor;
                }

                var text = RowNumberCell_GetCellDisplayValue(cell);

                var bounds = e.Bounds;
                ControlPaint.DrawTextItem(e.Graphics, text, e.Style.Font, bounds, textColor, backColor, true);
            }
        }

        /// <summary>
        /// A plain click on the main part of the button inserts rows through InsertRows(true).
        /// </summary>
        private void RowInsertButton_ButtonClick(object sender, EventArgs e)
        {
            InsertRows(true);
        }

        /// <summary>
        /// Before showing the insert menu, enables the circuit-number menu item only when at least
        /// one column from index 1 onward has the CircuitNumber item type. Column 0 is not checked.
        /// </summary>
        private void RowInsertButton_DropDownButtonClick(object sender, EventArgs e)
        {
            var lastCircuitNumberColumn = -1;
            for (int i = 1; i < dataGridView.Columns.Count; i++)
            {
                var itemInfo = GetBoardItemInfo(i);
                if (itemInfo.ItemType == ElectricBoardTypeSettingItemInfo.SystemItem.CircuitNumber)
                {
                    lastCircuitNumberColumn = i;
                }
            }
            getCircuitNumberToolStripMenuItem.Enabled = lastCircuitNumberColumn != -1;
            // The menu is anchored to the button's bottom-left corner, at button coordinates (0,
            // Height).
            rowInsertContextMenuStrip.Show(rowInsertButton, 0, rowInsertButton.Height);
        }

        /// <summary>
        /// Moves the selected rows to another board. This needs a non-empty selection and a
        /// currently selected board that exists. The target board is picked in a dialog, and an ID
        /// of 0 cancels the move.
        /// </summary>
        private void MoveRowsToOtherBoardToolStripMenuItem_Click(object sender, EventArgs e)
        {
            if (dataGridView.SelectedCells.Count > 0)
            {
                if (boardManagementInfo.get_BoardItem(selectedBoardID) != null)
                {
                    var dialog = new BoardManagementSelectTreeDialog(boardManagementInfo, BoardManagementSelectTreeDialog.DialogMode.SelectBoard);
                    dialog.MessageText = "请选择要移动的配电盘。";
                    if (Application.ModalDialog.Show(dialog) == DialogResult.OK)
                    {
                        var sourceBoardID = dialog.SelectedBoardID;
                        if (sourceBoardID != 0)
                        {
                            // Each row is counted once even if several of its cells are selected.
                            // The list is then sorted in descending order so that removing rows
                            // from the grid by index never shifts a row still waiting to be
                            // removed: with rows 2 and 5, row 5 goes first, whereas removing row 2
                            // first would move row 5 to index 4.
                            var rowIndexList = new List<int>();
                            foreach (DataGridViewCell cell in dataGridView.SelectedCells)
                            {
                                if (!rowIndexList.Contains(cell.RowIndex))
                                {
                                    rowIndexList.Add(cell.RowIndex);
                                }
                            }
                            rowIndexList.Sort();
                            rowIndexList.Reverse();

                            // The grid's new row is always the last row, so after the descending
                            // sort it can only be at position 0, and only that position is
                            // checked.
                            if (rowIndexList.Count > 0 && dataGridView.Rows[rowIndexList[0]].IsNewRow)
                            {
                                // 新規行は除く
                                rowIndexList.RemoveAt(0);
                            }

                            if (rowIndexList.Count > 0)
                            {
                                foreach (var rowIndex in rowIndexList)
                                {
                                    // Rows past the end of the table have no board entry and are
                                    // skipped by this check.
                                    if (rowIndex < BoardManagementTable.Rows.Count)
                                    {
                                        uint boardID = 0;
                                        if (BoardManagementTable.Rows[rowIndex].TryGetBoardID(ref boardID))
                                        {
                                            var boardItem = boardManagementInfo.get_BoardItem(boardID);
                                            // A row whose board is the target board, or contains
                                            // it among its child boards (searched recursively),
                                            // would be moved into itself or one of its own
                                            // descendants. One such row aborts the whole move
                                            // before anything changes.
                                            if (boardItem != null && (boardItem.ContainsChildBoard(sourceBoardID, true) || boardID == sourceBoardID))
                                            {
                                                Application.MessageBox.ShowError("子分电盘的行无法移动。", "配电盘管理");
                                                return;
                                            }
                                        }
                                    }
                                }

                                string errorMessage = null;
                                // The table validates the move as a whole. On refusal, its error
                                // message is shown and nothing is changed.
                                if (BoardManagementTable.EnabledTranslateRows(rowIndexList.ToArray(), sourceBoardID, ref errorMessage))
                                {
                                    uint circuitID = 0;
                                    string parentBoardName = null;
                                    // For each circuit row, the default parent board name is saved
                                    // to the circuit item before the move, while the row still
                                    // belongs to its current board.
                                    foreach (var rowIndex in rowIndexList)
                                    {
                                        if (BoardManagementTable.Rows[rowIndex].TryGetCircuitID(ref circuitID))
                                        {
                                            parentBoardName = null;
                                            if (boardManagementPanel.TryGetDefaultParentBoardName(circuitID, out parentBoardName))
                                            {
                                                boardManagementInfo.get_CircuitItem(circuitID).BackupParentBoardName = parentBoardName;
                                            }
                                        }
                                    }

                                    // The grid rows are removed only when the table move succeeds.
                                    // If it fails, the grid is left as it was and no message is
                                    // shown.
                                    if (BoardManagementTable.TranslateRows(rowIndexList.ToArray(), sourceBoardID))
                                    {
                                        foreach (var rowIndex in rowIndexList)
                                        {
                                            dataGridView.Rows.RemoveAt(rowIndex);
                                        }
                                        boardManagementPanel.UpdateTreeView();
                                        boardManagementPanel.BackupBoardManagementInfo();
                                        boardManagementPanel.ClassificationPanel.SetSelectedBoardID(sourceBoardID, true);
                                        dataGridView.ClearSelection();

                                        UpdateBoardManagementInfo();

                                        // Selects the last N data rows, where N is the number of
                                        // rows moved, counting up from the row just above the
                                        // grid's new row. For example, with RowCount 10 (9 data
                                        // rows plus the new row) and 3 rows moved, rows 8, 7 and 6
                                        // are selected. The range check skips any index that would
                                        // be negative.
                                        for (int i = 0; i < rowIndexList.Count; i++)
                                        {
                                            var rowIndex = dataGridView.RowCount - 2 - i;
                                            if (rowIndex >= 0 && rowIndex < dataGridView.RowCount - 1)
                                            {
                                                foreach (DataGridViewCell cell in dataGridView.Rows[rowIndex].Cells)
                                                {
                                                    cell.Selected = true;
                                                }
                                            }
                                        }

                                    }
                                }
                                else
                                {
                                    Application.MessageBox.ShowError(errorMessage, "配电盘管理");
                                }
                            }
                        }
                    }
                }
            }
        }
    }
}
