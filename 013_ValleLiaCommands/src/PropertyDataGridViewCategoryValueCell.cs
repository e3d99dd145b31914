/*
 * Base class for the value side of a category row. It paints only the control-colored background
 * and exposes an Explanation text that subclasses replace. A double-click toggles HideChild on the
 * indent cell in column 0, unless the pointer is within 6 pixels of the cell's left edge.
 */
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
using DataGridView = System.Windows.Forms.DataGridView;

namespace ValleLia.Commands
{
  public class PropertyDataGridViewCategoryValueCell : DataGridViewCell
  {
    #region Constructors

    public PropertyDataGridViewCategoryValueCell()
    {

    }

    #endregion Constructors

    /// <summary>
    /// Description for the row; the base returns an empty string and subclasses override it.
    /// </summary>
    public virtual string Explanation
    {
      get { return string.Empty; }
    }

    #region Methods

    protected override void Paint(
      Graphics graphics,
      Rectangle clipBounds, Rectangle cellBounds, int rowIndex,
      DataGridViewElementStates cellState,
      object value,
      object formattedValue, string errorText,
      DataGridViewCellStyle cellStyle,
      DataGridViewAdvancedBorderStyle advancedBorderStyle,
      DataGridViewPaintParts paintParts)
    {
      graphics.FillRectangle(System.Drawing.SystemBrushes.Control, cellBounds);
    }

    protected override void OnDoubleClick(DataGridViewCellEventArgs e)
    {
      DataGridView dataGridView = this.DataGridView;

      Point mousePos = Control.MousePosition;

      Point point = dataGridView.PointToClient(mousePos);
      var rect = dataGridView.GetCellDisplayRectangle(e.ColumnIndex, e.RowIndex, false);

      // Measured from the left edge; with Left 100 and the pointer at X 103 the gap is 3, so the
      // double-click is ignored.
      if (point.X - rect.Left < 6)
      {
        return;
      }

      PropertyDataGridViewIndentCell cell = dataGridView.Rows[e.RowIndex].Cells[0]
        as PropertyDataGridViewIndentCell;

      if (cell != null)
      {
        cell.HideChild = !cell.HideChild;
      }
    }

    /// <summary>
    /// No fields are added here, so the base clone is enough.
    /// </summary>
    public override object Clone()
    {
      return base.Clone();
    }
    #endregion Methods
  }
}
