/*
 * Carries the column, row, pointer position and mouse data of a cell mouse event, plus a public
 * Cancel flag that starts false.
 */
using System.Windows.Forms;

namespace ValleLia.Forms.Controls
{
	public class DataGridViewBeforeSelectCancelEventArgs : DataGridViewCellMouseEventArgs
	{
		public bool Cancel;

		public DataGridViewBeforeSelectCancelEventArgs(DataGridViewCellMouseEventArgs args)
			: base(args.ColumnIndex, args.RowIndex, args.X, args.Y, (MouseEventArgs)args)
		{
			Cancel = false;
		}
	}
}
