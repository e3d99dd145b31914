/*
 * Extends the WinForms grid with mouse gestures that share one set of drag fields. Rows can be
 * moved by dragging the row header or with the up and down buttons. A fill handle at the corner of
 * a rectangular selection copies values. Some columns never change the selection when clicked.
 * OnMouseDown chooses the gesture, OnMouseMove starts a drag past half the system drag size, and
 * OnMouseUp finishes a fill. Every row move passes through InsertRows, where RowsMoveInsert may
 * take over.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace ValleLia.Forms.Controls
{
	/// <summary>
	/// 行の並び替え、選択しない列、ドラッグオートフィル、無効時の灰色表示を加えた DataGridView。
	/// </summary>
	[Designer(typeof(DataGridViewDesigner))]
	public class DataGridView : System.Windows.Forms.DataGridView
	{
		/// <summary>
		/// オートフィルのハンドルとして掴める、選択範囲の右下角からの幅。
		/// </summary>
		private const int FillHandleSize = 6;

		private bool displayDisabled = true;
		private bool showMarkOnRowHeader = true;
		private int[] notSelectColumns;
		private FlatButton rowsUpButton;
		private FlatButton rowsDownButton;
		private DataGridViewColumnCollection dragAutoFillDisableColumns;
		/// <summary>
		/// This is where the left button went down on a cell or row header. The drag threshold is
		/// measured from it, and CellDrag reports the cell under it rather than under the pointer.
		/// </summary>
		private Point dragStart = Point.Empty;
		/// <summary>
		/// The three gesture flags are cleared on every press. Only one can be true at a time,
		/// because row header and cell columns differ and a fill returns early.
		/// </summary>
		private bool rowsDragging;
		private bool cellDragging;
		private bool autoFilling;
		/// <summary>
		/// This is the selection captured when the fill handle is grabbed. The fill at release uses
		/// it, since the selection is not extended while filling.
		/// </summary>
		private DataGridViewSelectedArea autoFillArea;
		/// <summary>
		/// This is the row chosen by the last OnDragOver, or -1 when a drop is refused. OnDragDrop
		/// uses it and resets it.
		/// </summary>
		private int dropTarget = -1;
		/// <summary>
		/// Goes with dropTarget: it says whether the drop lands after that row instead of before
		/// it.
		/// </summary>
		private bool dropToLower;

		public DataGridView()
		{
			// With Off, IsOnFillHandle always returns false, so no fill starts until a mode is
			// set.
			EnabledDragAutoFillMode = DataGridViewDragAutoFillMode.Off;
		}

		#region イベント
		/// <summary>
		/// セルがマウスで選択される前に発生します。Cancel で選択を止めます。
		/// </summary>
		public event DataGridViewBeforeSelectEventHandler CellBeforeSelect;

		/// <summary>
		/// EnabledCellDrag の時、セルからドラッグが始まると発生します。
		/// </summary>
		public event DataGridViewCellEventHandler CellDrag;

		/// <summary>
		/// マウスボタンを離した処理がすべて終わった後に発生します。
		/// </summary>
		public event DataGridViewCellMouseEventHandler CellMouseUpped;

		/// <summary>
		/// NotSelectColumns の列のセルがクリックされた時に発生します。
		/// </summary>
		public event DataGridViewCellMouseEventHandler NotSelectColumnCellClick;

		/// <summary>
		/// ドラッグオートフィルの操作が終わった時に発生します。
		/// </summary>
		public event DataGridViewDragAutoFillEventHandler DragAutoFill;

		/// <summary>
		/// 行のドラッグを始める前に発生します。
		/// </summary>
		public event DataGridViewRowsMoveStartEventHandler RowsMoveStart;

		/// <summary>
		/// 行をドラッグしてドロップ先の上にある間に発生します。RowsMove を false にするとドロップできません。
		/// </summary>
		public event DataGridViewRowsMoveEventHandler RowsMove;

		/// <summary>
		/// 行を挿入する前に発生します。Manually を true にすると行は動かしません。
		/// </summary>
		public event DataGridViewRowsMoveInsertEventHandler RowsMoveInsert;

		/// <summary>
		/// 行を挿入した後に発生します。
		/// </summary>
		public event DataGridViewRowsMoveInsertEventHandler RowsMoveInserted;
		#endregion

		#region プロパティ
		/// <summary>
		/// コントロールが無効の時に灰色で表示するかどうか。
		/// </summary>
		[DefaultValue(true)]
		public bool DisplayDisabled
		{
			get { return displayDisabled; }
			// Invalidate repaints the grid so the grey display follows the new value at once.
			set { displayDisabled = value; Invalidate(); }
		}

		/// <summary>
		/// 行ヘッダーに現在行のマークを表示するかどうか。
		/// </summary>
		[DefaultValue(true)]
		public bool ShowMarkOnRowHeader
		{
			get { return showMarkOnRowHeader; }
			set { showMarkOnRowHeader = value; Invalidate(); }
		}

		/// <summary>
		/// クリックしても選択を変えない列のインデックス。
		/// </summary>
		[DefaultValue(null)]
		public int[] NotSelectColumns
		{
			get { return notSelectColumns; }
			// The array is stored as given and consulted on each click by IsNotSelectColumn.
			set { notSelectColumns = value; }
		}

		/// <summary>
		/// NotSelectColumns のチェックボックスのセルをクリックした時に、チェックを切り替えるかどうか。
		/// </summary>
		[DefaultValue(false)]
		public bool ChangeCheckOnNotSelectColumnCellClick { get; set; }

		/// <summary>
		/// Enter キーで最後の行から移動する時に選択を残すかどうか。
		/// </summary>
		[DefaultValue(false)]
		public bool NotClearLastSelectByEnter { get; set; }

		/// <summary>
		/// セルからのドラッグで CellDrag を発生させるかどうか。
		/// </summary>
		[DefaultValue(false)]
		public bool EnabledCellDrag { get; set; }

		/// <summary>
		/// 行ヘッダーのドラッグ・ドロップで行を移動できるかどうか。
		/// </summary>
		[DefaultValue(false)]
		public bool EnabledRowsMoveInsertByDragDrop { get; set; }

		/// <summary>
		/// ドラッグオートフィルを使える方向。
		/// </summary>
		[DefaultValue(DataGridViewDragAutoFillMode.Off)]
		public DataGridViewDragAutoFillMode EnabledDragAutoFillMode { get; set; }

		/// <summary>
		/// ドラッグオートフィルで値を書き込まない列。
		/// </summary>
		[Browsable(false)]
		public DataGridViewColumnCollection DragAutoFillDisableColumns
		{
			get
			{
				// The collection is created on first use and bound to this grid. FillArea checks
				// destination columns against it by column object.
				if (dragAutoFillDisableColumns == null) dragAutoFillDisableColumns = new DataGridViewColumnCollection(this);
				return dragAutoFillDisableColumns;
			}
		}

		/// <summary>
		/// 選択行を一つ上に移動させるボタン。
		/// </summary>
		[DefaultValue(null)]
		public FlatButton RowsUpButton
		{
			get { return rowsUpButton; }
			set
			{
				// The old button is unhooked first, so replacing it or assigning the same button
				// again never leaves two handlers moving rows.
				if (rowsUpButton != null) rowsUpButton.ButtonClick -= OnButtonClickRowsUp;
				rowsUpButton = value;
				if (value != null) value.ButtonClick += OnButtonClickRowsUp;
			}
		}

		/// <summary>
		/// 選択行を一つ下に移動させるボタン。
		/// </summary>
		[DefaultValue(null)]
		public FlatButton RowsDownButton
		{
			get { return rowsDownButton; }
			set
			{
				if (rowsDownButton != null) rowsDownButton.ButtonClick -= OnButtonClickRowsDown;
				rowsDownButton = value;
				if (value != null) value.ButtonClick += OnButtonClickRowsDown;
			}
		}

		/// <summary>
		/// 行の高さの既定値。
		/// </summary>
		[Browsable(false)]
		public int RowHeightTemplate
		{
			get { return RowTemplate.Height; }
			set { RowTemplate.Height = value; }
		}

		/// <summary>
		/// 選択されている最初の行、なければ現在のセルの行。どちらもなければ -1。
		/// 設定すると、その行だけを選択して現在の行にします。範囲外なら選択を解除します。
		/// </summary>
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public int SelectedRowIndex
		{
			get
			{
				// Takes the lowest index, whatever order SelectedRows lists the rows in.
				if (SelectedRows.Count > 0) return SelectedRows.Cast<DataGridViewRow>().Min(row => row.Index);
				return CurrentCell != null ? CurrentCell.RowIndex : -1;
			}
			set
			{
				// For example, -1 clears the selection but leaves CurrentCell where it was.
				if (value < 0 || value >= Rows.Count)
				{
					ClearSelection();
					return;
				}
				// Uses the row's first visible cell as the current cell. If every cell is hidden,
				// the current cell is left unchanged. The selection is cleared only after
				// CurrentCell is set, because moving the current cell can select it, and the clear
				// leaves just the row selected.
				DataGridViewCell cell = Rows[value].Cells.Cast<DataGridViewCell>().FirstOrDefault(c => c.Visible);
				if (cell != null) CurrentCell = cell;
				ClearSelection();
				Rows[value].Selected = true;
			}
		}

		/// <summary>
		/// 選択されたセルが長方形に並んでいればその範囲、そうでなければ空の範囲。
		/// </summary>
		[Browsable(false)]
		public DataGridViewSelectedArea SelectedArea
		{
			get { return GetArea(SelectedCells.Cast<DataGridViewCell>()); }
		}
		#endregion

		#region メソッド
		/// <summary>
		/// 選択されたセルを行、列の順に並べて返します。
		/// </summary>
		public DataGridViewCell[] GetSelectedCells()
		{
			// SelectedCells has no guaranteed order, so it is sorted by row and then by column.
			return SelectedCells.Cast<DataGridViewCell>().OrderBy(c => c.RowIndex).ThenBy(c => c.ColumnIndex).ToArray();
		}

		/// <summary>
		/// 指定したセルだけを選択して現在のセルにします。
		/// </summary>
		public void SelectCell(int columnIndex, int rowIndex)
		{
			// Out-of-range indexes are ignored without an error.
			if (columnIndex < 0 || columnIndex >= ColumnCount || rowIndex < 0 || rowIndex >= RowCount) return;
			ClearSelection();
			CurrentCell = this[columnIndex, rowIndex];
			this[columnIndex, rowIndex].Selected = true;
		}

		/// <summary>
		/// すべてのセルを行、列の順に返します。
		/// </summary>
		public DataGridViewCell[] GetAllCells()
		{
			// The new-row placeholder's cells are included when it exists.
			return Rows.Cast<DataGridViewRow>().SelectMany(row => row.Cells.Cast<DataGridViewCell>()).ToArray();
		}

		/// <summary>
		/// 指定したセルを現在のセルにします。範囲外なら何もしません。
		/// </summary>
		public void SetCurrentCell(int columnIndex, int rowIndex)
		{
			if (columnIndex < 0 || columnIndex >= ColumnCount || rowIndex < 0 || rowIndex >= RowCount) return;
			CurrentCell = this[columnIndex, rowIndex];
		}

		/// <summary>
		/// 指定した行を一番上に表示します。範囲外や非表示の行なら何もしません。
		/// </summary>
		public void SetFirstDisplayedScrollingRowIndex(int rowIndex)
		{
			if (rowIndex < 0 || rowIndex >= RowCount || !Rows[rowIndex].Visible) return;
			FirstDisplayedScrollingRowIndex = rowIndex;
		}

		/// <summary>
		/// 指定した行が見えていなければ、見えるようにスクロールします。
		/// </summary>
		public void SetDisplayedScrollingRowIndex(int rowIndex)
		{
			// For example, with row 10 first and 5 rows displayed, row 20 scrolls so that 16 is
			// first and 20 is the last shown, while row 3 goes to the top. The count is at least
			// 1, so the new first row never passes rowIndex.
			if (rowIndex < 0 || rowIndex >= RowCount || Rows[rowIndex].Displayed) return;
			int first = FirstDisplayedScrollingRowIndex;
			int count = System.Math.Max(1, DisplayedRowCount(false));
			SetFirstDisplayedScrollingRowIndex(rowIndex < first ? rowIndex : System.Math.Max(0, rowIndex - count + 1));
		}

		/// <summary>
		/// 列ヘッダーの文字を折り返すかどうか。
		/// </summary>
		[Browsable(false)]
		public DataGridViewTriState ColumnHeadersWrapMode
		{
			get { return ColumnHeadersDefaultCellStyle.WrapMode; }
			set { ColumnHeadersDefaultCellStyle.WrapMode = value; }
		}

		/// <summary>
		/// Exposes the grid's explicit ISupportInitialize so callers can bracket bulk setup; pair
		/// it with EndInit.
		/// </summary>
		public void BeginInit()
		{
			((ISupportInitialize)this).BeginInit();
		}

		public void EndInit()
		{
			((ISupportInitialize)this).EndInit();
		}

		/// <summary>
		/// セルの集まりを囲む範囲を返します。長方形を埋めていなければ空の範囲を返します。
		/// </summary>
		internal static DataGridViewSelectedArea GetArea(IEnumerable<DataGridViewCell> cells)
		{
			// For example, cells in rows 2–3 and columns 1–2 give 4 cells and the area (2, 2, 1,
			// 2). With only 3 of them, 2 × 2 ≠ 3 and the area is empty. This relies on each cell
			// appearing once.
			List<DataGridViewCell> list = cells.ToList();
			if (list.Count == 0) return new DataGridViewSelectedArea(-1, -1, -1, -1);
			int row = list.Min(c => c.RowIndex), col = list.Min(c => c.ColumnIndex);
			int rowCount = list.Max(c => c.RowIndex) - row + 1, colCount = list.Max(c => c.ColumnIndex) - col + 1;
			if (rowCount * colCount != list.Count) return new DataGridViewSelectedArea(-1, -1, -1, -1);
			return new DataGridViewSelectedArea(row, rowCount, col, colCount);
		}

		/// <summary>
		/// rowIndexes の行を targetIndex の前に移します。targetIndex は移す前の行番号で数えます。
		/// 新しい行の入力欄は動かしません。
		/// </summary>
		public void MoveRows(int[] rowIndexes, int targetIndex)
		{
			// Out-of-range, duplicate and new-row indexes are dropped. The rest are sorted, so the
			// moved rows keep their order.
			List<DataGridViewRow> rows = rowIndexes.Where(i => i >= 0 && i < Rows.Count && !Rows[i].IsNewRow)
				.Distinct().OrderBy(i => i).Select(i => Rows[i]).ToList();
			if (rows.Count == 0) return;
			// Converts targetIndex to numbering after removal. For example, moving rows 1 and 2
			// before 5 removes two rows above 5, so they are inserted at 3 and 4, right before the
			// old row 5.
			int target = targetIndex - rows.Count(r => r.Index < targetIndex);
			foreach (DataGridViewRow row in rows) Rows.Remove(row);
			// The clamp keeps moved rows above the new-row placeholder; NewRowIndex is -1 when
			// there is none.
			int limit = AllowUserToAddRows && NewRowIndex >= 0 ? NewRowIndex : Rows.Count;
			target = System.Math.Max(0, System.Math.Min(target, limit));
			ClearSelection();
			for (int i = 0; i < rows.Count; i++)
			{
				Rows.Insert(target + i, rows[i]);
				// The moved rows end up as the only selected rows.
				rows[i].Selected = true;
			}
		}

		/// <summary>
		/// area の値を direction の方向へ count 行(列)繰り返して書き込みます。
		/// DragAutoFillDisableColumns の列と読み取り専用のセルには書き込みません。
		/// </summary>
		public void FillArea(DataGridViewSelectedArea area, DataGridViewDragAutoFillDirection direction, int count)
		{
			// Nothing is written for an empty area or a count of 0.
			if (area.IsEmpty) return;
			bool vertical = direction == DataGridViewDragAutoFillDirection.Up || direction == DataGridViewDragAutoFillDirection.Down;
			int size = vertical ? area.RowCount : area.ColumnCount;
			for (int i = 0; i < count; i++)
			{
				// The source pattern repeats. For example, a 2-row area filled Down 5 times copies
				// source offsets 0, 1, 0, 1, 0.
				int offset = i % size;
				for (int j = 0; j < (vertical ? area.ColumnCount : area.RowCount); j++)
				{
					int srcRow, srcCol, dstRow, dstCol;
					switch (direction)
					{
						case DataGridViewDragAutoFillDirection.Down:
							srcRow = area.RowIndex + offset; dstRow = area.RowIndex + area.RowCount + i; srcCol = dstCol = area.ColumnIndex + j; break;
						case DataGridViewDragAutoFillDirection.Up:
							// Up and Left walk away from the area, starting from its near edge.
							// For example, an area of rows 5–6 filled Up 3 times writes rows 4, 3,
							// 2 from rows 6, 5, 6.
							srcRow = area.RowIndex + area.RowCount - 1 - offset; dstRow = area.RowIndex - 1 - i; srcCol = dstCol = area.ColumnIndex + j; break;
						case DataGridViewDragAutoFillDirection.Right:
							srcCol = area.ColumnIndex + offset; dstCol = area.ColumnIndex + area.ColumnCount + i; srcRow = dstRow = area.RowIndex + j; break;
						default:
							srcCol = area.ColumnIndex + area.ColumnCount - 1 - offset; dstCol = area.ColumnIndex - 1 - i; srcRow = dstRow = area.RowIndex + j; break;
					}
					// Destinations off the grid or on the new row are skipped, so a count that
					// runs past the edge writes only what fits.
					if (dstRow < 0 || dstRow >= Rows.Count || Rows[dstRow].IsNewRow || dstCol < 0 || dstCol >= ColumnCount) continue;
					if (DragAutoFillDisableColumns.Contains(Columns[dstCol]) || this[dstCol, dstRow].ReadOnly) continue;
					this[dstCol, dstRow].Value = this[srcCol, srcRow].Value;
				}
			}
		}
		#endregion

		#region 行の並び替え
		private int[] GetSelectedRowIndexes()
		{
			// When no whole rows are selected, it falls back to the rows of the selected cells, so
			// the move buttons also work in cell selection.
			IEnumerable<int> indexes = SelectedRows.Count > 0
				? SelectedRows.Cast<DataGridViewRow>().Select(r => r.Index)
				: SelectedCells.Cast<DataGridViewCell>().Select(c => c.RowIndex);
			// Distinct is needed because several selected cells can share a row, and the new row
			// is never moved.
			return indexes.Where(i => !Rows[i].IsNewRow).Distinct().OrderBy(i => i).ToArray();
		}

		private void InsertRows(int[] rowIndexes, int targetIndex, bool dropToLower)
		{
			// Handlers may replace RowIndexes or TargetRowIndex, because MoveRows reads them back
			// from the args. Setting Manually skips both the move and RowsMoveInserted.
			DataGridViewRowsMoveInsertEventArgs e = new DataGridViewRowsMoveInsertEventArgs(rowIndexes, targetIndex, dropToLower);
			RowsMoveInsert?.Invoke(this, e);
			if (e.Manually) return;
			MoveRows(e.RowIndexes, e.TargetRowIndex);
			RowsMoveInserted?.Invoke(this, e);
		}

		private void OnButtonClickRowsUp(object sender, EventArgs e)
		{
			int[] rowIndexes = GetSelectedRowIndexes();
			if (rowIndexes.Length == 0) return;
			// For example, rows 3–4 are inserted before row 2 and become rows 2–3. With row 0
			// selected, the target is 0 and nothing moves.
			InsertRows(rowIndexes, System.Math.Max(0, rowIndexes[0] - 1), false);
		}

		private void OnButtonClickRowsDown(object sender, EventArgs e)
		{
			int[] rowIndexes = GetSelectedRowIndexes();
			if (rowIndexes.Length == 0) return;
			// 移す前の番号で数えるので、最後の選択行の二つ下の前に入れると一つ下がります。
			int last = rowIndexes[rowIndexes.Length - 1];
			int limit = AllowUserToAddRows && NewRowIndex >= 0 ? NewRowIndex : Rows.Count;
			// For example, rows 3–4 get target 6, which becomes 4 after removal, so they move down
			// to 4–5. The limit stops the rows at the new-row placeholder.
			InsertRows(rowIndexes, System.Math.Min(last + 2, limit), true);
		}

		/// <summary>
		/// ドロップ位置の行と、その行の下半分かどうかを返します。行の外では最後の行の下になります。
		/// </summary>
		private int GetDropTarget(Point client, out bool dropToLower)
		{
			HitTestInfo hit = HitTest(client.X, client.Y);
			dropToLower = false;
			// This is the last real row, or -1 in an empty grid.
			int last = (AllowUserToAddRows && NewRowIndex >= 0 ? NewRowIndex : Rows.Count) - 1;
			// Headers, blank space and the new row all count as dropping after the last row.
			if (hit.RowIndex < 0 || hit.RowIndex > last)
			{
				dropToLower = true;
				return last;
			}
			Rectangle bounds = GetRowDisplayRectangle(hit.RowIndex, false);
			// A drop on the upper half goes before the row; a drop on the lower half goes after
			// it.
			dropToLower = client.Y >= bounds.Top + bounds.Height / 2;
			return hit.RowIndex;
		}

		protected override void OnDragOver(DragEventArgs drgevent)
		{
			// Only drags carrying an int[] row list are handled here; anything else goes to the
			// base class.
			int[] rowIndexes = drgevent.Data.GetData(typeof(int[])) as int[];
			if (!EnabledRowsMoveInsertByDragDrop || rowIndexes == null)
			{
				base.OnDragOver(drgevent);
				return;
			}
			// Drag coordinates are in screen space, so they are converted before hit testing.
			Point client = PointToClient(new Point(drgevent.X, drgevent.Y));
			bool lower;
			int target = GetDropTarget(client, out lower);
			DataGridViewRowsMoveEventArgs e = new DataGridViewRowsMoveEventArgs(rowIndexes, target, client);
			e.DropToLower = lower;
			RowsMove?.Invoke(this, e);
			// ドロップでは最後にここで決まった位置を使います。
			dropTarget = e.RowsMove ? e.TargetRowIndex : -1;
			dropToLower = e.DropToLower;
			// The Move effect is shown only when a target survived RowsMove.
			drgevent.Effect = dropTarget >= 0 ? DragDropEffects.Move : DragDropEffects.None;
		}

		protected override void OnDragDrop(DragEventArgs drgevent)
		{
			int[] rowIndexes = drgevent.Data.GetData(typeof(int[])) as int[];
			if (!EnabledRowsMoveInsertByDragDrop || rowIndexes == null)
			{
				base.OnDragDrop(drgevent);
				return;
			}
			int target = dropTarget;
			// The target is used up here, so a stale value cannot apply to a later drop.
			dropTarget = -1;
			if (target < 0) return;
			// For example, target 4 with dropToLower inserts before row 5, which is after row 4.
			InsertRows(rowIndexes, target + (dropToLower ? 1 : 0), dropToLower);
		}
		#endregion

		#region マウス
		private bool IsNotSelectColumn(int columnIndex)
		{
			// A null array means no column is exempt from selection.
			return notSelectColumns != null && columnIndex >= 0 && Array.IndexOf(notSelectColumns, columnIndex) >= 0;
		}

		/// <summary>
		/// 選択範囲の右下角のオートフィルのハンドル上かどうか。
		/// </summary>
		private bool IsOnFillHandle(Point client, out DataGridViewSelectedArea area)
		{
			area = new DataGridViewSelectedArea(-1, -1, -1, -1);
			if (EnabledDragAutoFillMode == DataGridViewDragAutoFillMode.Off) return false;
			area = SelectedArea;
			if (area.IsEmpty) return false;
			// The rectangle is empty when the corner cell is scrolled out of view, and the handle
			// cannot be grabbed then.
			Rectangle cell = GetCellDisplayRectangle(area.ColumnIndex + area.ColumnCount - 1, area.RowIndex + area.RowCount - 1, false);
			if (cell.IsEmpty) return false;
			// The handle is a FillHandleSize square inside the bottom-right corner of that cell.
			Rectangle handle = new Rectangle(cell.Right - FillHandleSize, cell.Bottom - FillHandleSize, FillHandleSize, FillHandleSize);
			return handle.Contains(client);
		}

		protected override void OnMouseDown(MouseEventArgs e)
		{
			rowsDragging = cellDragging = autoFilling = false;
			if (e.Button == MouseButtons.Left)
			{
				if (IsOnFillHandle(e.Location, out autoFillArea))
				{
					autoFilling = true;
					// Skipping the base class keeps the selection unchanged while the fill is
					// dragged.
					return;
				}
				HitTestInfo hit = HitTest(e.X, e.Y);
				// Column -1 is the row header, which is accepted so row drags can start there.
				if (hit.RowIndex >= 0 && hit.ColumnIndex >= -1)
				{
					Rectangle bounds = GetCellDisplayRectangle(hit.ColumnIndex, hit.RowIndex, false);
					DataGridViewCellMouseEventArgs args = new DataGridViewCellMouseEventArgs(hit.ColumnIndex, hit.RowIndex, e.X - bounds.X, e.Y - bounds.Y, e);
					DataGridViewBeforeSelectCancelEventArgs before = new DataGridViewBeforeSelectCancelEventArgs(args);
					CellBeforeSelect?.Invoke(this, before);
					// A cancelled press skips the base class, so it neither selects anything nor
					// starts a drag.
					if (before.Cancel) return;
					if (IsNotSelectColumn(hit.ColumnIndex))
					{
						// Focus is called by hand because the base class, which would focus the
						// grid, is skipped.
						Focus();
						DataGridViewCheckBoxCell check = this[hit.ColumnIndex, hit.RowIndex] as DataGridViewCheckBoxCell;
						if (ChangeCheckOnNotSelectColumnCellClick && check != null && !check.ReadOnly)
						{
							// A value that is not a bool, such as null, counts as false, so the
							// click sets it to true.
							check.Value = !(check.Value is bool && (bool)check.Value);
						}
						NotSelectColumnCellClick?.Invoke(this, args);
						return;
					}
					dragStart = e.Location;
					// A row drag can start only from the row header; a cell drag only from a data
					// column.
					rowsDragging = EnabledRowsMoveInsertByDragDrop && hit.ColumnIndex == -1;
					cellDragging = EnabledCellDrag && hit.ColumnIndex >= 0;
				}
			}
			base.OnMouseDown(e);
		}

		protected override void OnMouseMove(MouseEventArgs e)
		{
			if (autoFilling)
			{
				// The base class is skipped, so the selection does not stretch while the fill
				// handle is dragged.
				Cursor = Cursors.Cross;
				return;
			}
			if ((rowsDragging || cellDragging) && e.Button == MouseButtons.Left)
			{
				Size drag = SystemInformation.DragSize;
				// The drag starts once the pointer moves more than half the system drag size; for
				// example, with a 4 × 4 size that means more than 2 pixels.
				if (System.Math.Abs(e.X - dragStart.X) > drag.Width / 2 || System.Math.Abs(e.Y - dragStart.Y) > drag.Height / 2)
				{
					if (rowsDragging)
					{
						rowsDragging = false;
						int[] rowIndexes = GetSelectedRowIndexes();
						if (rowIndexes.Length > 0)
						{
							DataGridViewRowsMoveStartEventArgs start = new DataGridViewRowsMoveStartEventArgs(rowIndexes);
							RowsMoveStart?.Invoke(this, start);
							if (!start.Cancel)
							{
								// AllowDrop is turned on here so the grid accepts its own row
								// drag; it is left on afterwards.
								AllowDrop = true;
								// The int[] payload is what OnDragOver and OnDragDrop look for.
								DoDragDrop(rowIndexes, DragDropEffects.Move);
							}
						}
						return;
					}
					cellDragging = false;
					// CellDrag reports the cell where the press began, not the one under the
					// pointer now.
					HitTestInfo hit = HitTest(dragStart.X, dragStart.Y);
					CellDrag?.Invoke(this, new DataGridViewCellEventArgs(hit.ColumnIndex, hit.RowIndex));
					return;
				}
			}
			base.OnMouseMove(e);
		}

		protected override void OnMouseUp(MouseEventArgs e)
		{
			rowsDragging = cellDragging = false;
			if (autoFilling)
			{
				autoFilling = false;
				Cursor = Cursors.Default;
				HitTestInfo target = HitTest(e.X, e.Y);
				DataGridViewDragAutoFillDirection direction;
				int count;
				// A release outside the data cells, inside the area or diagonal to it produces no
				// fill.
				if (target.RowIndex >= 0 && target.ColumnIndex >= 0 && GetAutoFill(autoFillArea, target.ColumnIndex, target.RowIndex, EnabledDragAutoFillMode, out direction, out count))
				{
					DataGridViewDragAutoFillEventArgs args = new DataGridViewDragAutoFillEventArgs(autoFillArea.RowIndex, autoFillArea.RowCount, autoFillArea.ColumnIndex, autoFillArea.ColumnCount, direction, count);
					DragAutoFill?.Invoke(this, args);
					// A handler that sets Handled does the fill itself, and the default copy is
					// skipped.
					if (!args.Handled) FillArea(autoFillArea, direction, count);
				}
				return;
			}
			base.OnMouseUp(e);
			HitTestInfo hit = HitTest(e.X, e.Y);
			// This fires for cells and headers but not for the top-left corner (-1, -1).
			if (hit.RowIndex >= -1 && hit.ColumnIndex >= -1 && (hit.RowIndex >= 0 || hit.ColumnIndex >= 0))
			{
				Rectangle bounds = GetCellDisplayRectangle(hit.ColumnIndex, hit.RowIndex, false);
				CellMouseUpped?.Invoke(this, new DataGridViewCellMouseEventArgs(hit.ColumnIndex, hit.RowIndex, e.X - bounds.X, e.Y - bounds.Y, e));
			}
		}

		/// <summary>
		/// 範囲 area からセル(column, row)までドラッグした時の、オートフィルの方向と数を求めます。
		/// 範囲の内側、斜め、mode で許されない方向なら false を返します。
		/// </summary>
		public static bool GetAutoFill(DataGridViewSelectedArea area, int column, int row, DataGridViewDragAutoFillMode mode, out DataGridViewDragAutoFillDirection direction, out int count)
		{
			direction = DataGridViewDragAutoFillDirection.Down;
			count = 0;
			// These are the distances past each edge of the area. For example, with area rows 2–4
			// and a release on row 7, below is 3, which becomes the count.
			int below = row - (area.RowIndex + area.RowCount - 1), above = area.RowIndex - row;
			int right = column - (area.ColumnIndex + area.ColumnCount - 1), left = area.ColumnIndex - column;
			bool rowsOut = below > 0 || above > 0, columnsOut = right > 0 || left > 0;
			// Rejects both the diagonal case, where rows and columns are both out, and a release
			// inside the area.
			if (rowsOut == columnsOut) return false;
			if (rowsOut)
			{
				if (mode != DataGridViewDragAutoFillMode.Row && mode != DataGridViewDragAutoFillMode.Both) return false;
				direction = below > 0 ? DataGridViewDragAutoFillDirection.Down : DataGridViewDragAutoFillDirection.Up;
				count = below > 0 ? below : above;
			}
			else
			{
				if (mode != DataGridViewDragAutoFillMode.Column && mode != DataGridViewDragAutoFillMode.Both) return false;
				direction = right > 0 ? DataGridViewDragAutoFillDirection.Right : DataGridViewDragAutoFillDirection.Left;
				count = right > 0 ? right : left;
			}
			return true;
		}
		#endregion

		#region 描画
		protected override void OnEnabledChanged(EventArgs e)
		{
			base.OnEnabledChanged(e);
			// Repaints so the grey style is applied or removed immediately.
			Invalidate();
		}

		protected override void OnCellPainting(DataGridViewCellPaintingEventArgs e)
		{
			if (!Enabled && displayDisabled)
			{
				e.CellStyle.ForeColor = SystemColors.GrayText;
				e.CellStyle.BackColor = SystemColors.Control;
			}
			base.OnCellPainting(e);
			// Applies only to row header cells of data rows, and only when no CellPainting handler
			// has already painted them.
			if (!e.Handled && !showMarkOnRowHeader && e.ColumnIndex == -1 && e.RowIndex >= 0)
			{
				// 現在行の三角のマークは ContentBackground で描かれるので、それを除いて描きます。
				e.Paint(e.ClipBounds, DataGridViewPaintParts.All & ~DataGridViewPaintParts.ContentBackground);
				// Marking the cell handled stops the default painting from drawing the current-row
				// mark back in.
				e.Handled = true;
			}
		}
		#endregion
	}
}
