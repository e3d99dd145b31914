/*
 * Handles context-menu actions on the secondary table grid: merging an adjacent main-line row with
 * a board row, splitting a merged row, and starting system-diagram auto-completion. It also
 * defines helper types for sorting rows and for reading the diagram grid. Combine and separate
 * each find the first cell that holds a main-line or board cell item and pass the change to the
 * info objects. After a change they refresh the tree view, back up the board info and reselect
 * rows by saved index. AutoCompleteSystemDiagramItemList models a board's table row by row,
 * keeping sorted sets of main-line and board row indexes so that neighbour shapes and the nearest
 * rows above and below can be looked up.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ValleLia.Math;
using ValleLia.Primitives;
using ValleLia.Entities;

using ValleLia.Forms;
using System.Reflection;
using System.Windows.Forms;
using ValleLia.Tools;
using ValleLia.Forms.Controls;
using static ValleLia.Application;
using DialogResult = System.Windows.Forms.DialogResult;
using MessageBox = ValleLia.Application.MessageBox;

namespace ValleLia.Commands.Electric
{
	public partial class BoardManagementSecondaryTablePanel : UserControl
	{
		private void CombineToolStripMenuItem_Click(object sender, EventArgs e)
		{
			if (this.dataGridView.SelectedRows.Count != 2)
				return;
			DataGridViewRow mainlineRow;
			DataGridViewRow boardRow;
			// SelectedRows order does not follow row index, so both orderings are tested and any
			// non-adjacent pair is ignored.
			if (this.dataGridView.SelectedRows[0].Index == this.dataGridView.SelectedRows[1].Index - 1)
			{
				mainlineRow = this.dataGridView.SelectedRows[0];
				boardRow = this.dataGridView.SelectedRows[1];
			}
			else if (this.dataGridView.SelectedRows[0].Index == this.dataGridView.SelectedRows[1].Index + 1)
			{
				mainlineRow = this.dataGridView.SelectedRows[1];
				boardRow = this.dataGridView.SelectedRows[0];
			}
			else
			{
				return;
			}

			// The index is captured before the merge so the selection can be restored by position
			// afterwards rather than through the row object.
			int mainlineRowIndex = mainlineRow.Index;
			uint selectedMainLineID = 0;
			uint selectedBoardID = 0;
			ElectricBoardManagementInfoMainLineItem mainLineItem = null;
			// Only the first cell holding a main-line cell item counts; its ID is resolved to a
			// main-line item whose ParentBoardID becomes the selected board.
			foreach (DataGridViewCell cell in mainlineRow.Cells)
			{
				if (cell.Value is ElectricBoardManagementSecondaryTableMainLineItemCell item)
				{
					selectedMainLineID = item.MainLineID;
					if (this.boardManagementInfo.TryGetMainLineItem(selectedMainLineID, ref mainLineItem))
					{
						selectedBoardID = mainLineItem.ParentBoardID;
					}
					break;
				}
			}

			// Both IDs start at zero, so zero here means no main-line cell was found or its item
			// could not be resolved, and nothing is changed.
			if (selectedMainLineID == 0 || selectedBoardID == 0)
				return;

			// The board row is deselected before the merge and reselected on failure, so the
			// user's original two-row selection comes back when the merge is refused.
			boardRow.Selected = false;
			foreach (DataGridViewCell cell in boardRow.Cells)
			{
				if (cell.Value is ElectricBoardManagementSecondaryTableBoardItemCell item)
				{
					// The board item of the board row performs the merge with the chosen main
					// line; a false return means the rows were not combined and an error is shown.
					if (this.boardManagementInfo.get_BoardItem(item.BoardID).CombineBoardRow(selectedMainLineID, this.mainLineManagementInfo))
					{
						this.boardManagementPanel.UpdateTreeView(true);
						this.boardManagementPanel.BackupBoardManagementInfo();

						this.dataGridView.ClearSelection();
						// On success only the main-line row, found by its saved index, stays
						// selected.
						this.dataGridView.Rows[mainlineRowIndex].Selected = true;
					}
					else
					{
						boardRow.Selected = true;
						MessageBox.ShowError("The rows could not be merged because there are values \u200B\u200B" +
							"in both the main line row and the panel row.", this.combineToolStripMenuItem.Text);
					}
					break;
				}
			}
		}

		/// <summary>
		/// Needs exactly one selected row containing a main-line cell item. If the item lookup or
		/// SeparateBoardRow fails, the loop breaks silently. On success the saved index and the
		/// index after it are both selected.
		/// </summary>
		private void SeparateToolStripMenuItem_Click(object sender, EventArgs e)
		{
			if (this.dataGridView.SelectedRows.Count != 1)
				return;
			DataGridViewRow row = dataGridView.SelectedRows[0];
			int rowIndex = row.Index;
			foreach (DataGridViewCell cell in row.Cells)
			{
				if (cell.Value is ElectricBoardManagementSecondaryTableMainLineItemCell item)
				{
					uint mainLineID = item.MainLineID;
					ElectricBoardManagementInfoMainLineItem mainLineItem = null;
					if (!this.boardManagementInfo.TryGetMainLineItem(mainLineID, ref mainLineItem))
						break;
					if (!mainLineItem.SeparateBoardRow(this.mainLineManagementInfo))
						break;

					this.boardManagementPanel.UpdateTreeView(true);
					this.boardManagementPanel.BackupBoardManagementInfo();

					this.dataGridView.ClearSelection();
					this.dataGridView.Rows[rowIndex].Selected = true;
					this.dataGridView.Rows[rowIndex + 1].Selected = true;
					break;
				}
			}
		}



		/// <summary>
		/// Orders circuit number infos by CircuitNumberName through
		/// StringConvert.CompareDivideNumber.
		/// </summary>
		private class CircuitNumberComparer : IComparer<ElectricCircuitNumberInfo>
		{
			public virtual int Compare(ElectricCircuitNumberInfo item1, ElectricCircuitNumberInfo item2)
			{
				int result = StringConvert.CompareDivideNumber(item1.CircuitNumberName, item2.CircuitNumberName);
				return result;
			}
		}

		/// <summary>
		/// Pairs a row's original index with its string values keyed by uint ID, so rows can be
		/// sorted by SortRowItemComparer while keeping track of where they came from.
		/// </summary>
		private class SortRowItem
		{
			public int RowIndex;
			private Dictionary<uint, string> values;
			public SortRowItem(int index)
			{
				RowIndex = index;
				values = new Dictionary<uint, string>();
			}

			public Dictionary<uint, string> Values
			{
				get
				{
					return values;
				}
			}
		}

		/// <summary>
		/// Applies the sort keys in list order and returns the first non-zero result. Each key is
		/// compared with CompareDivideNumber, with the arguments swapped for Descending. Example:
		/// keys [(1, Ascending), (2, Descending)] order rows by key 1, and rows with equal key-1
		/// values by key 2 in reverse.
		/// </summary>
		private class SortRowItemComparer : IComparer<SortRowItem>
		{
			private List<Tuple<uint, SortOrder>> sortInfos;
			public SortRowItemComparer(List<Tuple<uint, SortOrder>> sortInfos) => this.sortInfos = sortInfos;

			public virtual int Compare(SortRowItem x, SortRowItem y)
			{
				int result;
				foreach (var item in this.sortInfos)
				{
					var id = item.Item1;
					var sortOrder = item.Item2;
					// Both rows' Values must contain every key ID, since the dictionary indexer
					// throws KeyNotFoundException on a missing key.
					string xStr = x.Values[id];
					string yStr = y.Values[id];
					switch (sortOrder)
					{
						case SortOrder.Ascending:
							result = StringConvert.CompareDivideNumber(xStr, yStr);
							break;
						case SortOrder.Descending:
							result = StringConvert.CompareDivideNumber(yStr, xStr);
							break;
						// Keys whose order is neither Ascending nor Descending (SortOrder.None)
						// are skipped rather than treated as equal-and-stop.
						default:
							continue;
					}

					if (result != 0)
						return result;
				}

				return 0;
			}


		}


		/// <summary>
		/// One row of the diagram model: whether the row holds a main-line item and a board item,
		/// plus one shape per column.
		/// </summary>
		private class AutoCompleteSystemDiagramItem
		{
			public bool containsMainLineItem = false;
			public ElectricBoardManagementSystemDiagramShape[] DiagramShapes;
			public bool containsBoardItem = false;
		}

		/// <summary>
		/// Snapshot around one cell: the nine shapes keyed by direction, every shape to the cell's
		/// left in the same row, and the nearest main-line and board rows above and below (-1 when
		/// there is none).
		/// </summary>
		private class AutoCompleteSystemDiagramAroundCellData
		{
			public Dictionary<direction, ElectricBoardManagementSystemDiagramShape> Shapes;
			public List<ElectricBoardManagementSystemDiagramShape> leftShapes;
			public bool IsMainLineRow;
			public int BeforeMainLineIndex;
			public int AfterMainLineIndex;
			public bool IsBoardRow;
			public int BeforeBoardIndex;
			public int AfterBoardIndex;

			/// <summary>
			/// True when any shape left of the cell includes the Down component according to
			/// ElectricBoardManagementSystemDiagram.ContainsShape; false for an empty list.
			/// </summary>
			public bool LeftShapesHasDownConnection()
			{
				foreach (var item in this.leftShapes)
				{
					if (ElectricBoardManagementSystemDiagram.ContainsShape(item, ElectricBoardManagementSystemDiagramShape.Down))
					{
						return true;
					}
				}
				return false;
			}

			/// <summary>
			/// GetAroundCellData fills c from the cell itself, u and d from the rows above and
			/// below, l and r from the neighbouring columns, and the two-letter values from the
			/// diagonals, e.g. dr from row + 1, column + 1.
			/// </summary>
			public enum direction
			{
				c,
				u,
				ul,
				l,
				dl,
				d,
				dr,
				r,
				ur,
			}
		}


		/// <summary>
		/// A list indexed by table row. Setters pad the list with blank items as needed, so rows
		/// can be written in any order. The two sorted sets mirror the per-row flags so that range
		/// lookups are cheap.
		/// </summary>
		[DefaultMember("Item")]
		private class AutoCompleteSystemDiagramItemList : List<AutoCompleteSystemDiagramItem>
		{
			public AutoCompleteSystemDiagramItemList()
				: base()
			{
				this.mainLineRowIndexes = new SortedSet<int>();
				this.boardRowIndexes = new SortedSet<int>();
			}

			/// <summary>
			/// Throws ArgumentNullException for a null board item. The id variable is only scratch;
			/// just the bool returned by TryGetMainLineID and TryGetBoardID is stored.
			/// </summary>
			public static AutoCompleteSystemDiagramItemList CreateListFromBoardItem(ElectricBoardManagementInfoBoardItem boardItem)
			{
				if (boardItem == null)
					throw new ArgumentNullException();
				var result = new AutoCompleteSystemDiagramItemList();
				uint id = 0;
				for (int rowIndex = 0; rowIndex < boardItem.BoardManagementSecondaryTable.Rows.Count; rowIndex++)
				{
					var row = boardItem.BoardManagementSecondaryTable.Rows[rowIndex];
					result.SetContainsMainLineItem(rowIndex, row.TryGetMainLineID(ref id));
					result.SetContainsBoardItem(rowIndex, row.TryGetBoardID(ref id));
					result.AddDiagramShapes(rowIndex, row.GetSystemDiagramShapes());
				}

				return result;
			}

			/// <summary>
			/// Returns null for an empty list or out-of-range coordinates. The column count comes
			/// from row 0, so every row's shapes array is expected to be at least that long.
			/// </summary>
			public AutoCompleteSystemDiagramAroundCellData GetAroundCellData(int rowIndex, int columnIndex)
			{
				if (base.Count == 0)
					return null;
				if (rowIndex < 0 || rowIndex >= base.Count)
					return null;
				int columnCount = this[0].DiagramShapes.Length;
				if (columnIndex < 0 || columnIndex >= columnCount)
					return null;

				AutoCompleteSystemDiagramAroundCellData data = new AutoCompleteSystemDiagramAroundCellData();

				data.Shapes = new Dictionary<AutoCompleteSystemDiagramAroundCellData.direction, ElectricBoardManagementSystemDiagramShape>(9);
				data.leftShapes = new List<ElectricBoardManagementSystemDiagramShape>();
				for (int index = 0; index < columnIndex; index++)
				{
					data.leftShapes.Add(this[rowIndex].DiagramShapes[index]);
				}

				// All nine directions are preset to None, so cells on an edge still have an entry
				// for each missing neighbour and lookups by direction never fail.
				foreach (AutoCompleteSystemDiagramAroundCellData.direction dir in Enum.GetValues(typeof(AutoCompleteSystemDiagramAroundCellData.direction)))
				{
					data.Shapes[dir] = ElectricBoardManagementSystemDiagramShape.None;
				}

				//中央
				data.Shapes[AutoCompleteSystemDiagramAroundCellData.direction.c] = this[rowIndex].DiagramShapes[columnIndex];
				// Each neighbour is read only when it exists, e.g. for row 0, column 0 at most c,
				// r, d and dr get real shapes.
				if (rowIndex != 0)
				{
					//上
					data.Shapes[AutoCompleteSystemDiagramAroundCellData.direction.u] = this[rowIndex - 1].DiagramShapes[columnIndex];
					if (columnIndex != 0)
					{
						//左上
						data.Shapes[AutoCompleteSystemDiagramAroundCellData.direction.ul] = this[rowIndex - 1].DiagramShapes[columnIndex - 1];
					}
				}
				if (columnIndex != 0)
				{
					//左
					data.Shapes[AutoCompleteSystemDiagramAroundCellData.direction.l] = this[rowIndex].DiagramShapes[columnIndex - 1];
				}
				if (rowIndex != base.Count - 1)
				{
					if (columnIndex != 0)
					{
						//左下
						data.Shapes[AutoCompleteSystemDiagramAroundCellData.direction.dl] = this[rowIndex + 1].DiagramShapes[columnIndex - 1];

					}
					//下
					data.Shapes[AutoCompleteSystemDiagramAroundCellData.direction.d] = this[rowIndex + 1].DiagramShapes[columnIndex];
					if (columnIndex != columnCount - 1)
					{
						//右下
						data.Shapes[AutoCompleteSystemDiagramAroundCellData.direction.dr] = this[rowIndex + 1].DiagramShapes[columnIndex + 1];
					}
				}
				if (columnIndex != columnCount - 1)
				{
					//右
					data.Shapes[AutoCompleteSystemDiagramAroundCellData.direction.r] = this[rowIndex].DiagramShapes[columnIndex + 1];
					if (rowIndex != 0)
					{
						//右上
						data.Shapes[AutoCompleteSystemDiagramAroundCellData.direction.ur] = this[rowIndex - 1].DiagramShapes[columnIndex + 1];
					}
				}

				data.IsMainLineRow = this.ContainsMainLineRowIndex(rowIndex);
				// The return values are ignored; when no such row exists the Try methods write -1
				// into the field.
				this.TryGetBeforeMainLineIndex(rowIndex, ref data.BeforeMainLineIndex);
				this.TryGetAfterMainLineIndex(rowIndex, ref data.AfterMainLineIndex);

				data.IsBoardRow = this.ContainsBoardRowIndex(rowIndex);
				this.TryGetBeforeBoardIndex(rowIndex, ref data.BeforeBoardIndex);
				this.TryGetAfterBoardIndex(rowIndex, ref data.AfterBoardIndex);

				return data;

			}

			/// <summary>
			/// Keeps the row flag and mainLineRowIndexes in step, so the Before and After lookups
			/// see the same rows the flags report.
			/// </summary>
			public void SetContainsMainLineItem(int rowIndex, bool contains)
			{
				this.FillThisToRowIndex(rowIndex);
				this[rowIndex].containsMainLineItem = contains;
				if (contains)
				{
					this.mainLineRowIndexes.Add(rowIndex);
				}
				else
				{
					if (this.mainLineRowIndexes.Contains(rowIndex))
						this.mainLineRowIndexes.Remove(rowIndex);
				}
			}

			public void SetContainsBoardItem(int rowIndex, bool contains)
			{
				this.FillThisToRowIndex(rowIndex);
				this[rowIndex].containsBoardItem = contains;
				if (contains)
				{
					this.boardRowIndexes.Add(rowIndex);
				}
				else
				{
					if (this.boardRowIndexes.Contains(rowIndex))
						this.boardRowIndexes.Remove(rowIndex);
				}
			}

			public void AddDiagramShapes(int rowIndex, ElectricBoardManagementSystemDiagramShape[] values)
			{
				this.FillThisToRowIndex(rowIndex);
				this[rowIndex].DiagramShapes = values;
			}

			/// <summary>
			/// A negative index is clamped to 0, then blank items are appended until the index
			/// exists, e.g. Count 2 and rowIndex 4 add three items to reach Count 5.
			/// </summary>
			private void FillThisToRowIndex(int rowIndex)
			{
				if (rowIndex < 0)//err
					rowIndex = 0;
				if (base.Count <= rowIndex)
				{
					do
					{
						base.Add(new AutoCompleteSystemDiagramItem());
					} while (base.Count <= rowIndex);
				}
			}

			public bool ContainsMainLineRowIndex(int rowIndex) => this.mainLineRowIndexes.Contains(rowIndex);
			public bool ContainsBoardRowIndex(int rowIndex) => this.boardRowIndexes.Contains(rowIndex);


			public bool TryGetBeforeMainLineIndex(int rowIndex, ref int beforeRowIndex)
			{
				return this.TryGetBeforeIndex(rowIndex, ref beforeRowIndex, this.mainLineRowIndexes);
			}
			public bool TryGetAfterMainLineIndex(int rowIndex, ref int afterRowIndex)
			{
				return this.TryGetAfterIndex(rowIndex, ref afterRowIndex, this.mainLineRowIndexes);
			}
			public bool TryGetBeforeBoardIndex(int rowIndex, ref int beforeRowIndex)
			{
				return this.TryGetBeforeIndex(rowIndex, ref beforeRowIndex, this.boardRowIndexes);
			}
			public bool TryGetAfterBoardIndex(int rowIndex, ref int afterRowIndex)
			{
				return this.TryGetAfterIndex(rowIndex, ref afterRowIndex, this.boardRowIndexes);
			}

			public bool IsDeleteRow(int rowIndex)
			{
				bool isMainLineRow = this.ContainsMainLineRowIndex(rowIndex);
				bool isBoardRow = this.ContainsBoardRowIndex(rowIndex);
				int beforeMainLineIndex = 0;
				int beforeBoardIndex = 0;
				int afterMainLineIndex = 0;
				int afterBoardIndex = 0;
				bool hasBeforeMainLineIndex = this.TryGetBeforeMainLineIndex(rowIndex, ref beforeMainLineIndex);
				this.TryGetBeforeBoardIndex(rowIndex, ref beforeBoardIndex);
				bool hasAfterMainLineIndex = this.TryGetAfterMainLineIndex(rowIndex, ref afterMainLineIndex);
				bool hasAfterBoardIndex = this.TryGetAfterBoardIndex(rowIndex, ref afterBoardIndex);

				if (isMainLineRow && isBoardRow)
					return false;

				if (!hasBeforeMainLineIndex && !isMainLineRow)
					return true;
				if (!hasAfterBoardIndex && !isBoardRow)
					return true;

				if (hasAfterMainLineIndex && hasAfterBoardIndex)
				{
					if (afterMainLineIndex <= afterBoardIndex)
					{
						if (!isBoardRow)//Line行のみの
							return true;
					}
				}

				return false;
			}

			/// <summary>
			/// Maps each column to the sorted rows whose shape, reduced by GetPureShape, equals
			/// Corner1. Columns with no such shape have no key, and an empty list gives an empty
			/// map.
			/// </summary>
			public Dictionary<int, SortedSet<int>> GetContainsCorner1Columns()
			{
				Dictionary<int, SortedSet<int>> result = new Dictionary<int, SortedSet<int>>();
				if (base.Count == 0)
					return result;
				int columnCount = this[0].DiagramShapes.Length;

				var corner1Shape = ElectricBoardManagementSystemDiagram.Corner1;

				for (int column = 0; column < columnCount; column++)
				{
					for (int row = 0; row < base.Count; row++)
					{
						if (ElectricBoardManagementSystemDiagram.GetPureShape(this[row].DiagramShapes[column]) == corner1Shape)
						{
							if (!result.ContainsKey(column))
								result[column] = new SortedSet<int>();
							result[column].Add(row);
						}
					}
				}

				return result;
			}

			private SortedSet<int> mainLineRowIndexes;
			private SortedSet<int> boardRowIndexes;

			/// <summary>
			/// The lower bound is fixed at -1, so rowIndex must be 0 or more. For rowIndex 0 the
			/// view is empty, which gives -1 and false; otherwise the largest index below rowIndex
			/// is returned, e.g. set {1, 4, 7} and rowIndex 5 give 4.
			/// </summary>
			private bool TryGetBeforeIndex(int rowIndex, ref int beforeRowIndex, SortedSet<int> rowIndexes)
			{
				var rowIndexes1 = rowIndexes.GetViewBetween(-1, rowIndex - 1);
				if (rowIndexes1.Count == 0)
				{
					beforeRowIndex = -1;
					return false;
				}
				beforeRowIndex = rowIndexes1.Max;
				return true;
			}

			/// <summary>
			/// Returns the smallest index above rowIndex, e.g. set {1, 4, 7} and rowIndex 4 give 7.
			/// With nothing above, it gives -1 and false.
			/// </summary>
			private bool TryGetAfterIndex(int rowIndex, ref int afterRowIndex, SortedSet<int> rowIndexes)
			{
				var rowIndexes1 = rowIndexes.GetViewBetween(rowIndex + 1, int.MaxValue);
				if (rowIndexes1.Count == 0)
				{
					afterRowIndex = -1;
					return false;
				}
				afterRowIndex = rowIndexes1.Min;
				return true;
			}


		}

		/// <summary>
		/// Outcome of an auto-complete run. A failure without a message stores an empty string,
		/// which the click handler treats as having no detail to show.
		/// </summary>
		private class AutoCompleteResult
		{
			public bool success = false;
			public string ErrorMessage = null;

			public static AutoCompleteResult CreateSuccessResult()
			{
				var result = new AutoCompleteResult();
				result.success = true;
				return result;
			}

			public static AutoCompleteResult CreateFailureResult(string errorMessage)
			{
				var result = new AutoCompleteResult();
				result.success = false;
				result.ErrorMessage = errorMessage;
				return result;
			}

			public static AutoCompleteResult CreateFailureResult()
			{
				return AutoCompleteResult.CreateFailureResult("");
			}


		}

		/// <summary>
		/// Only autoCompleteMenuItem runs the full mode; any other sender runs the simple mode. On
		/// failure the generic message is shown, with the detail appended on a new line when one is
		/// present.
		/// </summary>
		private void AutoCompleteMenuItem_Click(object sender, EventArgs e)
		{
			bool Simple;
			if (sender == this.autoCompleteMenuItem)
			{
				Simple = false;
			}
			else
			{
				Simple = true;
			}

			var result = this.AutoCompleteSystemDiagram(Simple);
			if (!result.success)
			{
				if (String.IsNullOrEmpty(result.ErrorMessage))
				{
					MessageBox.ShowError("Failed to autoComplete system diagram.", "Board management");
				}
				else
				{
					MessageBox.ShowError(String.Format("{0}\r\n{1}", "Failed to autoComplete system diagram.", result.ErrorMessage), "Board management");
				}
			}
		}





	}



}
