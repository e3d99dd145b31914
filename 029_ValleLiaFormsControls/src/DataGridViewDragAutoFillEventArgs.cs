/*
 * Describes a drag-to-fill action as a block of cells (start row and column, row and column
 * counts), a direction and a count. Every value is fixed when the object is built, and only
 * Handled can change afterwards.
 */
using System;


namespace ValleLia.Forms.Controls
{
	public class DataGridViewDragAutoFillEventArgs : EventArgs
	{
		
		
		private int rowIndex;

		
		private int rowCount;

		
		private int columnIndex;

		
		private int columnCount;

		
		private DataGridViewDragAutoFillDirection direction;

		
		private int count;

		
		private bool handled;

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

		public DataGridViewDragAutoFillDirection Direction
		{
			
			get
			{
				return this.direction;
			}
		}

		public int Count
		{
			
			get
			{
				return this.count;
			}
		}

		/// <summary>
		/// Starts false. A handler sets it to true to report that it dealt with the fill itself.
		/// </summary>
		public bool Handled
		{
			
			get
			{
				return this.handled;
			}
			
			set
			{
				this.handled = value;
			}
		}

		/// <summary>
		/// Stores the values as given, with no range checks. A rowIndex of -1 or a negative count
		/// passes straight through.
		/// </summary>
		public DataGridViewDragAutoFillEventArgs(int rowIndex, int rowCount, int columnIndex, int columnCount, DataGridViewDragAutoFillDirection direction, int count)
		{
			this.rowIndex = rowIndex;
			this.rowCount = rowCount;
			this.columnIndex = columnIndex;
			this.columnCount = columnCount;
			this.direction = direction;
			this.count = count;
		}
	}
}
