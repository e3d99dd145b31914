/*
 * Orders grid rows by the text of one column, for use wherever an IComparer is accepted. Both
 * cells are turned into strings and passed to StringConvert.CompareDivideNumber. When descending
 * is set, the sign of that result is flipped.
 */
using System.Collections;

using System.Windows.Forms;

using ValleLia.Math;

namespace ValleLia.Forms.Controls
{
	public class DataGridViewRowDivideNumberSorter : IComparer
	{
		private int column;

		private bool descending;

		public DataGridViewRowDivideNumberSorter(int column, bool descending)
		{
			this.column = column;
			this.descending = descending;
		}

		public virtual int Compare(object x, object y)
		{
			int comparisonResult = 0;
			DataGridViewRow dataGridViewRow = x as DataGridViewRow;
			DataGridViewRow dataGridViewRow2 = y as DataGridViewRow;
			string text = "";
			string otherText = text;
			text = otherText;
			// If either argument is not a row, or its cell value is null, that side is compared as
			// an empty string.
			if (dataGridViewRow != null)
			{
				int index = column;
				if (dataGridViewRow.Cells[index].Value != null)
				{
					int index2 = column;
					text = dataGridViewRow.Cells[index2].Value.ToString();
				}
			}
			if (dataGridViewRow2 != null)
			{
				int index3 = column;
				if (dataGridViewRow2.Cells[index3].Value != null)
				{
					int index4 = column;
					otherText = dataGridViewRow2.Cells[index4].Value.ToString();
				}
			}
			comparisonResult = StringConvert.CompareDivideNumber(text, otherText);
			if (descending)
			{
				// Flipping the sign reverses the order, so a result of 1 becomes -1.
				comparisonResult = -comparisonResult;
			}
			return comparisonResult;
		}
	}
}
