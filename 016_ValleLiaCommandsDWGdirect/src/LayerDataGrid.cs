using System;
using System.Windows.Forms;
using System.Drawing;

using Rectangle = System.Drawing.Rectangle;

namespace ValleLia.Commands.DWGdirect
{
  /// <summary>
  /// The layer grid of the export settings: one row a layer, its cells LayerDataGridViewValueCell
  /// kinds that draw their own values and buttons. A text value is edited in a text box laid over
  /// the cell; Enter or leaving the box keeps the text, Escape drops it.
  /// </summary>
  public class LayerDataGrid : DataGridView
  {
    private TextBox textBox;
    private LayerDataGridViewValueCell textBoxCell;

    public LayerDataGrid()
    {
      this.AllowUserToAddRows = false;
      this.AllowUserToDeleteRows = false;
      this.AllowUserToResizeRows = false;
      this.RowHeadersVisible = false;
      this.SelectionMode = DataGridViewSelectionMode.FullRowSelect;
      this.MultiSelect = true;
      this.EditMode = DataGridViewEditMode.EditProgrammatically;
    }

    public DataGridViewColumn AddColumn(string headerText, LayerDataGridViewValueCell template, int width)
    {
      DataGridViewColumn column = new DataGridViewColumn(template);
      column.HeaderText = headerText;
      column.Width = width;
      column.SortMode = DataGridViewColumnSortMode.NotSortable;
      this.Columns.Add(column);
      return column;
    }

    /// <summary>
    /// Scrolls the first selected row into view.
    /// </summary>
    public void DisplaySelectedRow()
    {
      if (this.SelectedRows.Count == 0)
        return;

      int rowIndex = this.SelectedRows[this.SelectedRows.Count - 1].Index;
      foreach (DataGridViewRow row in this.SelectedRows)
      {
        if (row.Index < rowIndex)
          rowIndex = row.Index;
      }

      if (!this.Rows[rowIndex].Displayed)
      {
        this.FirstDisplayedScrollingRowIndex = rowIndex;
      }
    }

    public void ShowTextBox(LayerDataGridViewValueCell cell)
    {
      this.HideTextBox(false);

      if (this.textBox == null)
      {
        this.textBox = new TextBox();
        this.textBox.BorderStyle = BorderStyle.None;
        this.textBox.KeyDown += new KeyEventHandler(TextBox_KeyDown);
        this.textBox.Leave += new EventHandler(TextBox_Leave);
        this.Controls.Add(this.textBox);
      }

      this.textBoxCell = cell;

      Rectangle bounds = cell.GetTextBoxBounds();
      this.textBox.Font = this.Font;
      this.textBox.Bounds = bounds;
      this.textBox.Text = cell.Value ?? string.Empty;
      this.textBox.Visible = true;
      this.textBox.Focus();
      this.textBox.SelectAll();
    }

    /// <summary>
    /// Closes the text box; with commit, its text becomes the cell's value.
    /// </summary>
    public void HideTextBox(bool commit)
    {
      LayerDataGridViewValueCell cell = this.textBoxCell;
      if (cell == null || this.textBox == null)
        return;

      this.textBoxCell = null;
      this.textBox.Visible = false;

      if (commit)
      {
        cell.ChangeValue(this.textBox.Text);
        this.InvalidateCell(cell);
      }
    }

    private void TextBox_KeyDown(object sender, KeyEventArgs e)
    {
      if (e.KeyCode == Keys.Return)
      {
        this.HideTextBox(true);
        this.Focus();
        e.Handled = true;
      }
      else if (e.KeyCode == Keys.Escape)
      {
        this.HideTextBox(false);
        this.Focus();
        e.Handled = true;
      }
    }

    private void TextBox_Leave(object sender, EventArgs e)
    {
      this.HideTextBox(true);
    }

    protected override void OnScroll(ScrollEventArgs e)
    {
      this.HideTextBox(true);
      base.OnScroll(e);
    }
  }
}
