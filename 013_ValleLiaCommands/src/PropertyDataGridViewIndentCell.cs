/*
 * Holds a row's nesting level and draws the plus/minus box that collapses or expands the rows
 * beneath it. Setting HideChild scans the following rows in the same column while they are indent
 * cells deeper than this one. When collapsing it hides them all. When expanding it shows them,
 * except rows nested under a descendant that is itself still collapsed. The property is toggled by
 * a left click on the box and by double-clicks on category cells.
 */
using ValleLia.Forms;
using System.Drawing;
using System.Windows.Forms;

namespace ValleLia.Commands
{
  public class PropertyDataGridViewIndentCell : DataGridViewCell
  {
    #region 公開フィールド

    private bool hideChild = false;

    /// <summary>
    /// Nesting depth; the rows after this one with a greater Indent count as its children.
    /// </summary>
    public short Indent = 0;

    /// <summary>
    /// Whether the plus/minus box is drawn and whether a left click toggles it.
    /// </summary>
    public bool ShowBox = false;

    #endregion 公開フィールド

    #region 公開プロパティ

    public bool HideChild
    {
      get { return hideChild; }
      set
      {
        // The flag is stored first and the row walk below runs on every set, even when the value
        // is unchanged.
        hideChild = value;

        int columnIndex = this.ColumnIndex;
        int thisRowIndex = this.RowIndex;

        if (hideChild)
        {
          // If this cell is at Indent 0 and the next rows have Indent 1, 2, 0, the first two are
          // hidden and the walk stops at the third.
          for (int i = thisRowIndex + 1; i < this.DataGridView.RowCount; i++)
          {
            if (!(this.DataGridView[columnIndex, i] is PropertyDataGridViewIndentCell cell)
              || (cell.Indent <= this.Indent))
            {
              break;
            }

            this.DataGridView.Rows[i].Visible = false;
          }
        }
        else
        {
          // showRow says whether rows deeper than minIndent are shown. A collapsed descendant
          // turns it off until a row at minIndent depth or shallower appears.
          bool showRow = true;
          short minIndent = this.Indent;

          for (int i = thisRowIndex + 1; i < this.DataGridView.RowCount; i++)
          {
            if (!(this.DataGridView[columnIndex, i] is PropertyDataGridViewIndentCell cell))
            {
              break;
            }

            short rowIndent = cell.Indent;
            short cellIndent = this.Indent;

            if (rowIndent <= cellIndent)
            {
              break;
            }

            // Example with this cell at Indent 0: A(1, collapsed) is shown, and then showRow is
            // false with minIndent 1. B(2) stays hidden. C(1) resets showRow, sets minIndent to 0,
            // and is shown.
            if(rowIndent <= minIndent)
            {
              showRow = true;
              minIndent = cellIndent;
            }
            else
            {
              if (!showRow)
              {
                continue;
              }
            }

            this.DataGridView.Rows[i].Visible = true;

            if (cell.HideChild)
            {
              showRow = false;
              minIndent = cell.Indent;
            }
          }
        }
      }
    }

    #endregion 公開プロパティ

    public PropertyDataGridViewIndentCell()
    {
    }

    protected override void Paint(Graphics graphics,
      Rectangle clipBounds, Rectangle cellBounds, int rowIndex,
      DataGridViewElementStates cellState,
      object value, 
      object formattedValue, 
      string errorText,
      DataGridViewCellStyle cellStyle, 
      DataGridViewAdvancedBorderStyle advancedBorderStyle, 
      DataGridViewPaintParts paintParts)
    {
      graphics.FillRectangle(SystemBrushes.Control, cellBounds);

      if (this.ShowBox)
      {
        const int size = 11;
        // The box is 11 logical pixels, scaled and centered; in a 20x20 cell at 100% scaling it
        // sits 4 pixels in from each side.
        int rect = Application.DpiHelper.ToDevice(size); 
        int x = cellBounds.X + (cellBounds.Width - rect) / 2;
        int y = cellBounds.Y + (cellBounds.Height - rect) / 2;

        // A plus box is drawn when the children are hidden and a minus box when they are shown.
        if (hideChild)
        {
          Color color = cellStyle.BackColor;
          Color color2 = cellStyle.ForeColor;

          ValleLia.Forms.ControlPaint.DrawPlusBoxIcon(graphics, color2, color, x, y);
        }
        else
        {
          Color color = cellStyle.BackColor;
          Color color2 = cellStyle.ForeColor;

          ValleLia.Forms.ControlPaint.DrawMinusBoxIcon(graphics, color2, color, x, y);
        }
      }
    }

    protected override void OnMouseDown(DataGridViewCellMouseEventArgs e)
    {
      // A left click toggles only when ShowBox is set and never reaches the base handler; other
      // buttons go to the base.
      if (e.Button == MouseButtons.Left)
      {
        if (this.ShowBox)
        {
          this.HideChild = !this.HideChild;
        }
      }
      else
      {
        base.OnMouseDown(e);
      }
    }

    public override object Clone()
    {
      object obj = base.Clone();
      var cell = obj as PropertyDataGridViewIndentCell;

      if (cell != null)
      {
        // The backing field is copied rather than the property, because the setter walks the rows
        // of DataGridView and a fresh clone is not in a grid yet.
        cell.hideChild = this.hideChild;
        cell.Indent = this.Indent;
        cell.ShowBox = this.ShowBox;
      }

      return obj;
    }
  }
}
