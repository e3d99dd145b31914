/*
 * Describes a rectangular block of grid cells as a start row and column plus row and column
 * counts. A value of -1 in any of these marks the area as empty.
 */
namespace ValleLia.Forms.Controls
{
	public struct DataGridViewSelectedArea
	{
		private int rowIndex;

		private int rowCount;

		private int columnIndex;

		private int columnCount;

		public int RowIndex
		{
			
			get
			{
				return this.rowIndex;
			}
		}

		public int RowCount
		{
			
			get
			{
				return this.rowCount;
			}
		}

		public int ColumnIndex
		{
			
			get
			{
				return this.columnIndex;
			}
		}

		public int ColumnCount
		{
			
			get
			{
				return this.columnCount;
			}
		}

		public bool IsEmpty
		{
			
			get
			{
				int empty;
				// Any single -1 is enough, so (0, 3, -1, 2) is empty. A default struct, which is
				// all zeros, is not empty.
				if (this.rowIndex != -1 && this.rowCount != -1 && this.columnIndex != -1 && this.columnCount != -1)
				{
					empty = 0;
				}
				else
				{
					empty = 1;
				}
				return (byte)empty != 0;
			}
		}

		public DataGridViewSelectedArea(int rowIndex, int rowCount, int columnIndex, int columnCount)
		{
			this.rowIndex = rowIndex;
			this.rowCount = rowCount;
			this.columnIndex = columnIndex;
			this.columnCount = columnCount;
		}
	}
}
