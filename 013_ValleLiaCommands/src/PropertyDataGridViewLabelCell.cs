/*
 * Draws a property-name cell and starts editing its row's value on a double-click. Paint writes
 * Text in the selected or normal colors and draws separator lines along the bottom and right
 * edges. GetPreferredSize reports the measured text width plus one pixel. OnDoubleClick calls
 * StartEditValue with ButtonIndexOnValue on the PropertyDataGridViewValueCell in column 2 of the
 * same row, unless that cell is read-only.
 */
using System;
using System.Windows.Forms;
using ValleLia.Entities.Architecture;
using ValleLia.Entities.Drawing;
using ValleLia.Forms.Controls;
using ValleLia.Forms;
using ValleLia.Tools;
using ValleLia.Math;
using static ValleLia.Entities.Drawing.DocumentSettings;
using ValleLia.Entities.Facility;

using System.Drawing;
using Rectangle = System.Drawing.Rectangle;
using Point = System.Drawing.Point;

namespace ValleLia.Commands
{
  public class PropertyDataGridViewLabelCell : DataGridViewCell
  {
    #region Public Fields

    /// <summary>
    /// Ordering number; in this file it is only stored and copied by Clone.
    /// </summary>
    public int SortNo;

    public string Text;

    /// <summary>
    /// Description text; in this file it is only stored and copied by Clone.
    /// </summary>
    public string Explanation;

    #endregion Public Fields

    #region Constructors

    public PropertyDataGridViewLabelCell()
	{
    }

    #endregion Constructors

    #region Protected Methods

    protected override void Paint(
      Graphics graphics,
      Rectangle clipBounds, Rectangle cellBounds, int rowIndex,
      DataGridViewElementStates cellState, 
      object value, 
      object formattedValue, 
      string errorText,
	    DataGridViewCellStyle cellStyle, 
      DataGridViewAdvancedBorderStyle advancedBorderStyle,
	    DataGridViewPaintParts paintParts)
    {
      Rectangle rect = cellBounds;

      // Shrinking by one pixel puts the separator lines on the cell's last pixel row and column;
      // for a 100x20 cell they fall at y 19 and x 99.
      rect.Width -= 1;
      rect.Height -= 1;

      // A selected cell uses the selection colors and any other cell uses the normal colors; both
      // pass a background color to DrawTextItem.
      if ((cellState & DataGridViewElementStates.Selected) != 0)
      {
        Color color = cellStyle.SelectionBackColor;
        Color color2 = cellStyle.SelectionForeColor;

        string cellText = this.Text;

        ValleLia.Forms.ControlPaint.DrawTextItem(graphics, cellText, cellStyle.Font, rect, color2, color);
      }
      else
      {
        Color color = cellStyle.BackColor;
        Color color2 = cellStyle.ForeColor;

        string cellText = this.Text;

        ValleLia.Forms.ControlPaint.DrawTextItem(graphics, cellText, cellStyle.Font, rect, color2, color);
      }

      graphics.DrawLine(System.Drawing.SystemPens.Control, rect.Left, rect.Bottom,
        rect.Right, rect.Bottom);

      graphics.DrawLine(System.Drawing.SystemPens.Control, rect.Right, rect.Top,
        rect.Right, rect.Bottom);

      GC.KeepAlive(this);
    }

    protected override Size GetPreferredSize(
      Graphics graphics,
      DataGridViewCellStyle cellStyle,
      int rowIndex,
      Size constraintSize)
    {
      // With null or empty text the constraint is returned unchanged.
      if (!string.IsNullOrEmpty(this.Text))
      {
        string text = this.Text;

        constraintSize.Width = DataGridViewCell.MeasureTextWidth(
          graphics, text, cellStyle.Font,
          constraintSize.Height,
          TextFormatFlags.EndEllipsis | TextFormatFlags.SingleLine | TextFormatFlags.VerticalCenter);

        // Adds the one pixel that Paint takes off the width for the right separator line.
        constraintSize.Width += 1;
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

      // The 6-pixel right-edge exclusion applies only when this cell is in column 1; elsewhere any
      // double-click goes on to editing.
      if (e.ColumnIndex == 1 && rect.Right - point.X < 6)
      {
        GC.KeepAlive(this);
        return;
      }

      // The as-cast yields null when column 2 holds another cell type, and then nothing happens.
      PropertyDataGridViewValueCell cell = dataGridView.Rows[e.RowIndex].Cells[2]
        as PropertyDataGridViewValueCell;

      if (cell != null && cell.ReadOnly == false)
      {
        cell.StartEditValue(cell.ButtonIndexOnValue);
      }

      GC.KeepAlive(this);
    }

    public override object Clone()
    {
      // base.Clone creates the new cell, and the three fields are copied onto it.
      object obj = base.Clone();

      PropertyDataGridViewLabelCell cell = obj as PropertyDataGridViewLabelCell;

      if (cell != null)
      {
        cell.SortNo = this.SortNo;
        cell.Text = this.Text;
        cell.Explanation = this.Explanation;
      }

      return obj;
    }

    #endregion Protected Methods
  }
}
