/*
 * Three event argument classes for reordering grid rows. The first carries the selected row
 * indexes and a Cancel flag that a handler can set. The second carries the rows, the target row,
 * the drop point and two result flags. The third carries the rows and an insertion index. Each
 * array is stored by reference as passed, so a handler that changes an element changes the
 * caller's array too.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace ValleLia.Forms.Controls
{
	/// <summary>
	/// 並び替え操作前イベント
	/// </summary>
	public class DataGridViewRowsMoveStartEventArgs : EventArgs
	{
		/// <summary>
		/// 選択行のインデックスの配列を取得します
		/// </summary>
		public int[] RowIndexes
		{
			get
			{
				return rowIndexes;
			}
		}

		/// <summary>
		/// 操作のキャンセル状態を取得または設定します
		/// </summary>
		public bool Cancel
		{
			get
			{
				return cancel;
			}
			set
			{
				cancel = value;
			}
		}

		public DataGridViewRowsMoveStartEventArgs(int[] rowIndexes)
		{
			this.rowIndexes = rowIndexes;
		}

		private int[] rowIndexes;
		/// <summary>
		/// Starts false, so nothing is cancelled unless a handler sets Cancel.
		/// </summary>
		private bool cancel;
	}

	/// <summary>
	/// 並び替え操作完了イベント
	/// </summary>
	public class DataGridViewRowsMoveEventArgs : EventArgs
	{
		/// <summary>
		/// 選択行のインデックスの配列を取得します
		/// </summary>
		public int[] RowIndexes
		{
			get
			{
				return rowIndexes;
			}
		}

		/// <summary>
		/// 対象行の配列のインデックスを取得または設定します
		/// </summary>
		public int TargetRowIndex
		{
			get
			{
				return targetRowIndex;
			}
			set
			{
				targetRowIndex = value;
			}
		}

		/// <summary>
		/// ドロップ位置を取得します
		/// </summary>
		public Point TargetPoint
		{
			get
			{
				return targetPoint;
			}
		}

		/// <summary>
		/// 行が移動したかどうか取得または設定します
		/// </summary>
		public bool RowsMove
		{
			get
			{
				return rowsMove;
			}
			set
			{
				rowsMove = value;
			}
		}

		/// <summary>
		/// ドロップ位置がターゲットのより下かどうかを取得または設定します
		/// </summary>
		public bool DropToLower
		{
			get
			{
				return dropToLower;
			}
			set
			{
				dropToLower = value;
			}
		}

		/// <summary>
		/// TargetPoint can only be set here, while TargetRowIndex, RowsMove and DropToLower stay
		/// writable after construction.
		/// </summary>
		public DataGridViewRowsMoveEventArgs(int[] rowIndexes, int targetRowIndex, Point targetPoint)
		{
			this.rowIndexes = rowIndexes;
			this.targetRowIndex = targetRowIndex;
			this.targetPoint = targetPoint;
			// RowsMove starts true, so a handler must set it false to report that no rows moved;
			// DropToLower starts false.
			this.rowsMove = true;
		}

		private int[] rowIndexes;
		private int targetRowIndex;
		private Point targetPoint;
		private bool rowsMove;
		private bool dropToLower;
	}

	/// <summary>
	/// 挿入するイベント
	/// </summary>
	public class DataGridViewRowsMoveInsertEventArgs : EventArgs
	{
		/// <summary>
		/// 行のインデックスの配列を取得または設定します
		/// </summary>
		public int[] RowIndexes
		{
			get
			{
				return rowIndexes;
			}
			set
			{
				rowIndexes = value;
			}
		}

		/// <summary>
		/// 挿入先のインデックスを取得または設定します
		/// </summary>
		public int TargetRowIndex
		{
			get
			{
				return targetRowIndex;
			}
			set
			{
				targetRowIndex = value;
			}
		}

		/// <summary>
		/// プログラムによる操作かどうかを取得または設定します
		/// </summary>
		public bool Manually
		{
			get
			{
				return manually;
			}
			set
			{
				manually = value;
			}
		}

		/// <summary>
		/// ドロップ位置がターゲットのより下かどうかを取得します
		/// </summary>
		public bool DropToLower
		{
			get
			{
				return dropToLower;
			}
		}

		/// <summary>
		/// Here DropToLower is fixed by the constructor and read-only, while the row array and
		/// target index can be replaced; Manually stays false until set.
		/// </summary>
		public DataGridViewRowsMoveInsertEventArgs(int[] rowIndexes, int targetRowIndex, bool dropToLower)
		{
			this.rowIndexes = rowIndexes;
			this.targetRowIndex = targetRowIndex;
			this.dropToLower = dropToLower;
		}

		private int[] rowIndexes;
		private int targetRowIndex;
		private bool manually;
		private bool dropToLower;
	}
}
