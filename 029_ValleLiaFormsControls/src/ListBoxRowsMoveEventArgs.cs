using System;

namespace ValleLia.Forms.Controls
{
    /// <summary>
    /// ドラッグ＆ドロップで行の移動が行われた時にコールバックされます。
    /// </summary>
	public class ListBoxRowsMoveEventArgs:System.EventArgs
	{
		private int targetRowIndex;
		private System.Drawing.Point targetPoint;
		private bool rowsMove;
		private bool dropToUpper;
		/// <summary>
		/// RowsMove starts as true, so the move goes ahead unless a handler clears it.
		/// </summary>
		public ListBoxRowsMoveEventArgs(System.Drawing.Point targetPoint, int targetRowIndex, [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)] bool dropToUpper)
		{
			this.targetPoint=targetPoint;
			this.targetRowIndex=targetRowIndex;
			this.rowsMove=true;
			this.dropToUpper=dropToUpper;
		}
        /// <summary>
        /// 移動先の行インデックスを取得したり設定したりします。
        /// </summary>
		public int TargetRowIndex
		{
			get
			{
				return this.targetRowIndex;
			}
			set
			{
				this.targetRowIndex=value;
				return;
			}
		}
        /// <summary>
        /// 移動先の画面描画座標を取得します。
        /// </summary>
		public System.Drawing.Point TargetPoint
		{
			get
			{
				return this.targetPoint;
			}
		}
        /// <summary>
        /// 行の移動の可否を取得したり設定したりします。
        /// </summary>
		public bool RowsMove
		{
			[return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
			get
			{
				return this.rowsMove;
			}
			[param: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
			set
			{
				this.rowsMove=value;
				return;
			}
		}
        /// <summary>
        /// Yes is the Y coordinate of drawing and move destination position is target point above target row. No is target row of under.
        /// </summary>
		public bool DropToUpper
		{
			[return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
			get
			{
				return this.dropToUpper;
			}
			[param: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
			set
			{
				this.dropToUpper=value;
				return;
			}
		}
	}
}
