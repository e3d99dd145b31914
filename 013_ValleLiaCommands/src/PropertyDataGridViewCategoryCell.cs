/*
 * Draws a category header row cell and lets a double-click collapse or expand that category. Paint
 * fills the control background, writes Text in a bold version of the style font, and adds a focus
 * rectangle when the cell is selected. GetPreferredSize reports the width of that bold text.
 * OnDoubleClick flips HideChild on the PropertyDataGridViewIndentCell in column 0 of the same row,
 * and that property hides or shows the rows below.
 */
using ValleLia.Forms;
using System;
using System.Drawing;
using System.Windows.Forms;

namespace ValleLia.Commands
{
  public class PropertyDataGridViewCategoryCell : DataGridViewCell
  {
    /// <summary>
    /// Caption text. When it is null or empty, Paint draws only the background and GetPreferredSize
    /// returns the constraint unchanged.
    /// </summary>
    public string Text;

    public PropertyDataGridViewCategoryCell()
    {

    }

    protected override void Paint(Graphics graphics,
      Rectangle clipBounds, Rectangle cellBounds, int rowIndex,
      DataGridViewElementStates cellState, object value,
      object formattedValue, string errorText,
      DataGridViewCellStyle cellStyle,
      DataGridViewAdvancedBorderStyle advancedBorderStyle,
      DataGridViewPaintParts paintParts)
    {
      graphics.FillRectangle(System.Drawing.SystemBrushes.Control, cellBounds);

      if (!string.IsNullOrEmpty(Text))
      {
        // A bold font is built from the style font so that Paint and GetPreferredSize use the same
        // face, and it is disposed after each use.
        using (Font font = new Font(cellStyle.Font, cellStyle.Font.Style | FontStyle.Bold))
        {
          Color foreColor = cellStyle.ForeColor;

          ValleLia.Forms.ControlPaint.DrawTextItem(graphics, Text, font, cellBounds, foreColor);
        }

        if ((cellState & DataGridViewElementStates.Selected) != 0)
        {
          // Insets the focus rectangle by one pixel on every side; a 100x20 cell at (0,0) gives a
          // rectangle at (1,1) sized 98x18.
          Rectangle r = cellBounds;

          r.X += 1;
          r.Y += 1;
          r.Width -= 2;
          r.Height -= 2;

          System.Windows.Forms.ControlPaint.DrawFocusRectangle(graphics, r);
        }
      }

      GC.KeepAlive(this);
    }

    protected override Size GetPreferredSize(
      Graphics graphics,
      DataGridViewCellStyle cellStyle,
      int rowIndex,
      Size constraintSize)
    {
      if (!string.IsNullOrEmpty(Text))
      {
        using (Font font = new Font(cellStyle.Font, cellStyle.Font.Style | FontStyle.Bold))
        {
          string text = Text;

          // Only the width is replaced, so the height passes through from constraintSize.
          constraintSize.Width = DataGridViewCell.MeasureTextWidth(graphics, text, font,
            constraintSize.Height, TextFormatFlags.EndEllipsis | TextFormatFlags.SingleLine | TextFormatFlags.VerticalCenter);
        }
      }

      GC.KeepAlive(this);

      return constraintSize;
    }

    protected override void OnDoubleClick(DataGridViewCellEventArgs e)
    {
      var dataGridView = this.DataGridView;
      Point mousePos = Control.MousePosition;

      Point point = dataGridView.PointToClient(mousePos);
      var rect = dataGridView.GetCellDisplayRectangle(e.ColumnIndex, e.RowIndex, false);

      // Ignores double-clicks close to the right edge; with Right 200 and the pointer at X 196 the
      // gap is 4, so nothing toggles.
      if (rect.Right - point.X < 6)
      {
        GC.KeepAlive(this);
        return;
      }

      // The as-cast yields null when column 0 holds another cell type, and then nothing is
      // toggled.
      PropertyDataGridViewIndentCell cell = dataGridView.Rows[e.RowIndex].Cells[0]
        as PropertyDataGridViewIndentCell;

      if (cell != null)
      {
        cell.HideChild = !cell.HideChild;
      }

      GC.KeepAlive(this);
    }

    public override object Clone()
    {
      // base.Clone creates the new cell, and Text is copied onto it so the clone keeps its
      // caption.
      object obj = base.Clone();
      PropertyDataGridViewCategoryCell cell = obj as PropertyDataGridViewCategoryCell;

      if(cell != null)
      {
        cell.Text = this.Text;
      }

      return obj;
    }
  }
}
