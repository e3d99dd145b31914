namespace ValleLia.Commands {
    using ValleLia.Tools;
    using System;
    using System.Diagnostics;
    using System.Windows.Forms;

    /// <summary>
    /// The grid of the property panel: one row a property, its value in a value cell. Value cells
    /// call back into the grid to edit their value in a text box, open a link, or report a value
    /// picked from a drop-down list.
    /// </summary>
    public class PropertyDataGrid : ValleLia.Forms.Controls.DataGridView {
        /// <summary>The parameters (unit texts, colour numbers) that the value cells read by name.</summary>
        public SettingsProvider SubParameter { get; set; }

        /// <summary>Scrolls the grid so that the current row can be seen.</summary>
        public void DisplaySelectedRow() {
            DataGridViewCell cell = this.CurrentCell;
            if (cell == null || cell.RowIndex < 0) {
                return;
            }
            int first = this.FirstDisplayedScrollingRowIndex;
            int shown = this.DisplayedRowCount(false);
            if (cell.RowIndex < first || (shown > 0 && cell.RowIndex >= first + shown)) {
                this.FirstDisplayedScrollingRowIndex = cell.RowIndex;
            }
        }

        /// <summary>Starts editing the cell's value in the grid's text box.</summary>
        public void ShowTextBox(PropertyDataGridViewValueCell cell, PropertyCellType cellType) {
            if (cell == null || cell.DataGridView != this || cell.ReadOnly) {
                return;
            }
            this.CurrentCell = cell;
            this.BeginEdit(true);
        }

        /// <summary>Opens the link that the cell shows.</summary>
        public void OpenHyperLink(PropertyDataGridViewValueCell cell) {
            string link = cell == null ? null : Convert.ToString(cell.FormattedValue);
            if (string.IsNullOrEmpty(link)) {
                return;
            }
            Process.Start(link);
        }

        /// <summary>A value was picked from a cell's drop-down list: the edit ends and the row is drawn again.</summary>
        public void DropDownListBox_Selected_FromCell() {
            if (this.IsCurrentCellInEditMode) {
                this.EndEdit();
            }
            if (this.CurrentCell != null && this.CurrentCell.RowIndex >= 0) {
                this.InvalidateRow(this.CurrentCell.RowIndex);
            }
        }
    }
}
