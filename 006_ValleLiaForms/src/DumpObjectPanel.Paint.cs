using System.Drawing;
using System.Windows.Forms;

namespace ValleLia.Forms
{
    public partial class DumpObjectPanel
    {
        /// <summary>
        /// Colours and font for drawing a data cell: the selection colours when the cell is
        /// selected, the cell style's colours otherwise. Returns null for header cells and when
        /// sender is no cell, so that the grid paints those itself.
        /// </summary>
        private Font GetTextColorAndStyle(object sender, DataGridViewCellPaintingEventArgs e, ref Color foreColor, ref Color backColor)
        {
            if (!(sender is DataGridViewCell) || e.RowIndex < 0 || e.ColumnIndex < 0)
            {
                return null;
            }
            bool selected = (e.State & DataGridViewElementStates.Selected) != 0;
            foreColor = selected ? e.CellStyle.SelectionForeColor : e.CellStyle.ForeColor;
            backColor = selected ? e.CellStyle.SelectionBackColor : e.CellStyle.BackColor;
            return e.CellStyle.Font;
        }
    }
}
