/*
 * Event data for moving or inserting list rows. It carries the source row indexes and the target
 * row, both fixed at construction, plus two flags. Manually and DragDrop start as false and change
 * only through their setters.
 */
using System;

namespace ValleLia.Forms.Controls
{
    /// <summary>
    /// コールバックされます。
    /// </summary>
	public class ListBoxRowsMoveInsertEventArgs:System.EventArgs
	{
		/// <summary>
		/// The array is stored as passed, so changes made by the caller or by a handler show
		/// through RowIndexes.
		/// </summary>
		private int[] rowIndexes;
		private int targetRowIndex;
		private bool manually;
		private bool dragDrop;
		public ListBoxRowsMoveInsertEventArgs(int[] rowIndexes, int targetRowIndex)
		{
			this.rowIndexes=rowIndexes;
			this.targetRowIndex=targetRowIndex;
			return;
		}
		public int[] RowIndexes
		{
			get
			{
				return this.rowIndexes;
			}
		}
		public int TargetRowIndex
		{
			get
			{
				return this.targetRowIndex;
			}
		}
		public bool Manually
		{
			[return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
			get
			{
				return this.manually;
			}
			[param: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
			set
			{
				this.manually=value;
				return;
			}
		}
        /// <summary>
        /// ドラッグ&ドロップで行が移動する場合は true が返ります。
        /// </summary>
		public bool DragDrop
		{
			[return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
			get
			{
				return this.dragDrop;
			}
			[param: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
			set
			{
				this.dragDrop=value;
				return;
			}
		}
	}
}
