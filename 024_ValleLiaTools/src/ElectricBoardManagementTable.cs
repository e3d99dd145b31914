/*
 * Keeps the ordered rows of one board's management table and keeps them consistent with the board,
 * main-line and circuit items held in a shared ElectricBoardManagementInfo. Here a "main-line row"
 * is a row for which TryGetMainLineID succeeds, and a "board row" or "circuit row" is one for
 * which TryGetBoardID or TryGetCircuitID succeeds. In a switch-board table, a main-line row opens
 * a group, and the board rows that follow it, up to the next main-line row, belong to that main
 * line; a distribution-board table holds circuit rows instead. Private helpers turn a position
 * within a main line, the main-line list or the circuit list into a row index, and the public Add
 * and Insert methods use that index. Each Enabled method runs a move, removal or transfer on a
 * copy of the row list and checks the result before Move, RemoveRows or TranslateRows change the
 * real list. After rows change, parent IDs on the shared items are rewritten from the new row
 * order.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace ValleLia.Tools
{
	/// <summary>分電盤編集表</summary>
	[Serializable]
	public class ElectricBoardManagementTable
	{
		#region メンバ変数

		/// <summary>設備共通情報参照</summary>
		[NonSerialized]
		private ElectricBoardManagementInfo boardManagementInfo = null;

		/// <summary>このテーブルを持つ配電板情報参照</summary>
		[NonSerialized]
		private ElectricBoardManagementInfoBoardItem boardItem = null;

		/// <summary>行リスト</summary>
		private List<ElectricBoardManagementTableRow> boardTableRows = null;

		#endregion

		#region 構築･破棄

		/// <summary>
		/// The board info and board item are kept only in [NonSerialized] fields, so serializing
		/// the table stores its rows but not these two references. Every row this class creates
		/// later is bound to the same pair.
		/// </summary>
		public ElectricBoardManagementTable(ElectricBoardManagementInfo boardManagementInfo, ElectricBoardManagementInfoBoardItem boardItem)
		{
			boardTableRows = new List<ElectricBoardManagementTableRow>();

			this.boardManagementInfo = boardManagementInfo;
			this.boardItem = boardItem;
		}

		#endregion

		#region プロパティ

		/// <summary>このテーブルを持つ配電板の設備ID</summary>
		public uint BoardID
		{
			// Reads straight through boardItem, so the table must have been built with a non-null
			// board item.
			get { return boardItem.ID; }
		}

		/// <summary>行リスト</summary>
		public List<ElectricBoardManagementTableRow> Rows
		{
			// Returns the live list rather than a copy. Rows added or removed through it bypass
			// the checks and parent-ID updates that this class's own methods perform.
			get { return boardTableRows; }
		}

		/// <summary>このテーブルを持つ配電板情報</summary>
		public ElectricBoardManagementInfoBoardItem BoardItem
		{
			get { return boardItem; }
		}

		#endregion 

		#region 内部メソッド（挿入場所検索系）

		/// <summary>指定した設備IDの配電板挿入箇所の行番号を計算する。
		/// この結果、mainLineIDの主回路の最後尾に挿入すると指定しても正しくならない。
		/// 何故なら最後が主回路なら子配電板を設置できないのでこういう結果はありえない。
		/// </summary>
		/// <param name="mainLineID">挿入先変電器の設備ID</param>
		/// <param name="boardCount">mainLineID回路に属している配電板の数（挿入箇所番号を兼ねる）</param>
		/// <returns>挿入しようとしている場所の行番号</returns>
		private int GetRowInsertIndexByBoardAddIndex(uint mainLineID, ref int boardCount)
		{
			// Passing -1 as the position selects the slot after the last board of the main line.
			return GetRowInsertIndexByBoardInsertIndex(mainLineID, -1, ref boardCount);
		}

		/// <summary>指定した設備IDの配電板挿入箇所の行番号を計算する。
		/// この結果、mainLineIDの主回路の最後尾に挿入すると指定しても正しくならない。
		/// 何故なら最後が主回路なら子配電板を設置できないのでこういう結果はありえない。
		/// </summary>
		/// <param name="mainLineID">挿入先変電器の設備ID</param>
		/// <param name="boardInsertIndex">回路中の挿入箇所番号（負数指定で回路最後尾に挿入）</param>
		/// <param name="boardCount">mainLineID回路に属している配電板の数（挿入箇所番号を兼ねる）</param>
		/// <returns>挿入しようとしている場所の行番号</returns>
		private int GetRowInsertIndexByBoardInsertIndex(uint mainLineID, int boardInsertIndex, ref int boardCount)
		{
			// Reset on every call, so on return it holds the number of board rows counted inside
			// the main line's group up to where the scan stopped.
			boardCount = 0;

			// A table that is not a switch board has no main lines, and it returns the same -1
			// that means "main line not found"; every caller treats -1 as failure.
			if (!boardItem.IsSwitchBoardType)
			{
				return -1;
			}

			int rowIndex = 0;
			int insertIndex = -1;

			// Stays -1 until the matching main-line row is met. Board rows are counted only after
			// that point, so boards belonging to earlier main lines are ignored.
			int mainLineRowIndex = -1;
			uint matchMainLineID = 0, matchBoardID = 0;
			// An empty table skips the scan and returns -1, even for a switch board, because no
			// main line can match.
			if (0 < boardTableRows.Count)
			{
				while (rowIndex < boardTableRows.Count)
				{
					// A matching main-line row records where the group starts. The first main-line
					// row with a different ID after that ends the group, and the loop stops on
					// that row, which becomes the insertion point.
					if (boardTableRows[rowIndex].TryGetMainLineID(ref matchMainLineID))
					{
						if (matchMainLineID == mainLineID)
						{
							mainLineRowIndex = rowIndex;
						}
						else if (0 <= mainLineRowIndex)
						{
							break;
						}
					}

					// This test runs on the same row that may just have set mainLineRowIndex, so a
					// board held on the main-line row itself counts as board position 0 of that
					// group.
					if (boardTableRows[rowIndex].TryGetBoardID(ref matchBoardID) && 0 <= mainLineRowIndex)
					{
						++boardCount;
						// Stops on the row holding board number boardInsertIndex (0-based), so the
						// new row goes in front of it. With rows [M1, B10, B11, M2] and
						// boardInsertIndex 1: B10 makes boardCount 1, then B11 makes it 2, and 1 <
						// 2 stops at row 2.
						if (0 <= boardInsertIndex && boardInsertIndex < boardCount)
						{
							break;
						}
					}

					++rowIndex;
				}

				// With rows [M1, B10, B11, M2] and -1, the loop stops on M2 at row 3, so the
				// result is 3 and boardCount is 2. If the scan reaches the end, this gives -1 for
				// now.
				insertIndex = ((rowIndex < boardTableRows.Count) ? rowIndex : -1);

				// Reaching the end after the main line was found means the group runs to the last
				// row, so the insertion point becomes Count (append). If the main line was never
				// found, the result stays -1.
				if (rowIndex == boardTableRows.Count && 0 <= mainLineRowIndex)
				{
					insertIndex = boardTableRows.Count;
				}
			}

			return insertIndex;
		}

		/// <summary>指定した設備IDの配電板挿入箇所の行番号を計算する。
		/// この結果、mainLineIDの主回路の最後尾に挿入すると指定しても正しくならない。
		/// 何故なら最後が主回路なら子配電板を設置できないのでこういう結果はありえない。
		/// </summary>
		/// <param name="mainLineID">挿入先変電器の設備ID</param>
		/// <param name="boardInsertIndex">回路中の挿入箇所番号（負数指定で回路最後尾に挿入）</param>
		/// <returns>挿入しようとしている場所の行番号</returns>
		private int GetRowInsertIndexByBoardInsertIndex(uint mainLineID, int boardInsertIndex)
		{
			int boardCount = 0;
			return GetRowInsertIndexByBoardInsertIndex(mainLineID, boardInsertIndex, ref boardCount);
		}

		/// <summary>配電板が持つ主回路の末尾に挿入する際の挿入箇所番号を計算する。</summary>
		/// <param name="mainLineCount">配電板が持つ主回路の数（挿入箇所番号を兼ねる）</param>
		/// <returns>挿入しようとしている場所の行番号</returns>
		private int GetRowInsertIndexByMainLineAddIndex(ref int mainLineCount)
		{
			return GetRowInsertIndexByMainLineInsertIndex(-1, ref mainLineCount);
		}

		/// <summary>配電板が持つ主回路の指定した箇所に挿入する際の挿入箇所番号を計算する。</summary>
		/// <param name="mainLineCount">配電板が持つ主回路の数（挿入箇所番号を兼ねる）</param>
		/// <param name="mainLineInsertIndex">挿入したい主回路の配電板挿入箇所番号</param>
		/// <returns>挿入しようとしている場所の行番号</returns>
		private int GetRowInsertIndexByMainLineInsertIndex(int mainLineInsertIndex, ref int mainLineCount)
		{
			// Counts the main-line rows seen before the stop, so with -1 it ends up as the total
			// number of main lines in the table.
			mainLineCount = 0;

			// Only switch-board tables hold main lines; any other type returns -1, which callers
			// treat as failure.
			if (!boardItem.IsSwitchBoardType)
			{
				return -1;
			}

			int rowIndex = 0;
			uint matchMainLineID = 0;
			if (0 < boardTableRows.Count)
			{
				while (rowIndex < boardTableRows.Count)
				{
                    if (boardTableRows[rowIndex].TryGetMainLineID(ref matchMainLineID))
					{
						mainLineCount++;
                        // Stops on main-line row number mainLineInsertIndex (0-based). With rows
                        // [M1, B10, M2, B20] and index 1, M1 makes the count 1 (no stop) and M2
                        // makes it 2, so the result is row 2. Index -1 never stops and yields
                        // Count.
                        if (0 <= mainLineInsertIndex && mainLineInsertIndex < mainLineCount)
						{
							break;
						}
					}
					rowIndex++;
				}

				// An index at or beyond the number of main lines also runs off the end and appends
				// at Count.
				return ((rowIndex < boardTableRows.Count) ? rowIndex : boardTableRows.Count);
			}

			// An empty switch-board table gives 0, so the first main line goes at the top.
			return boardTableRows.Count;
		}

		/// <summary>配電板が持つ主回路の指定した箇所に挿入する際の挿入箇所番号を計算する。</summary>
		/// <param name="mainLineInsertIndex">挿入したい主回路の配電板挿入箇所番号</param>
		/// <returns>挿入しようとしている場所の行番号</returns>
		private int GetRowInsertIndexByMainLineInsertIndex(int mainLineInsertIndex)
		{
			int mainLineCount = 0;
			return GetRowInsertIndexByMainLineInsertIndex(mainLineInsertIndex, ref mainLineCount);
		}

		/// <summary>配電板が持つ回路の末尾に挿入する際の挿入箇所番号を計算する。</summary>
		/// <param name="circuitCount">mainLineID回路に属している配電板の数（挿入箇所番号を兼ねる）</param>
		/// <returns>挿入しようとしている場所の行番号</returns>
		private int GetRowInsertIndexByCircuitAddIndex(ref int circuitCount)
		{
			return GetRowInsertIndexByCircuitInsertIndex(-1, ref circuitCount);
		}

		/// <summary>配電板が持つ回路の指定した箇所に挿入する際の挿入箇所番号を計算する。</summary>
		/// <param name="circuitCount">mainLineID回路に属している配電板の数（挿入箇所番号を兼ねる）</param>
		/// <param name="circuitInsertIndex">挿入したい主回路の配電板挿入箇所番号</param>
		/// <returns>挿入しようとしている場所の行番号</returns>
		private int GetRowInsertIndexByCircuitInsertIndex(int circuitInsertIndex, ref int circuitCount)
		{
			// Holds the number of circuit rows before the stop; with -1 this is the total circuit
			// count.
			circuitCount = 0;

			// Only distribution-board tables take circuit rows; any other type returns -1.
			if (!boardItem.IsDistributionBoardType)
			{
				return -1;
			}

			int rowIndex = 0;
            uint matchCircuitID = 0;
			if (0 < boardTableRows.Count)
			{
				while (rowIndex < boardTableRows.Count)
				{
                    if (boardTableRows[rowIndex].TryGetCircuitID(ref matchCircuitID))
					{
						circuitCount++;
                        // Works like the main-line version: it stops on circuit row number
                        // circuitInsertIndex (0-based), and otherwise the index falls through to
                        // Count.
                        if (0 <= circuitInsertIndex && circuitInsertIndex < circuitCount)
						{
							break;
						}
					}
					rowIndex++;
				}

				return ((rowIndex < boardTableRows.Count) ? rowIndex : boardTableRows.Count);
			}

			return boardTableRows.Count;
		}

		/// <summary>配電板が持つ回路の指定した箇所に挿入する際の挿入箇所番号を計算する。</summary>
		/// <param name="circuitInsertIndex">挿入したい主回路の配電板挿入箇所番号</param>
		/// <returns>挿入しようとしている場所の行番号</returns>
		private int GetRowInsertIndexByCircuitInsertIndex(int circuitInsertIndex)
		{
			int circuitCount = 0;
			return GetRowInsertIndexByCircuitInsertIndex(circuitInsertIndex, ref circuitCount);
		}

		#endregion

		#region 内部メソッド（単語セルの挿入以外の処理）

		/// <summary>新規配電盤行を挿入する</summary>
		/// <param name="insertIndex">挿入箇所</param>
		/// <param name="boardID">挿入したい配電盤の設備ID</param>
		/// <returns>成否</returns>
		private bool InsertNewBoardRow(int insertIndex, uint boardID)
		{
			// The row is created before the type check but inserted only after the LoadName item
			// is found, so a failed lookup leaves the table unchanged.
			ElectricBoardManagementTableRow tableRow = new ElectricBoardManagementTableRow(boardManagementInfo, boardItem);

			ElectricBoardTypeSettingItemInfo typeItem = null;
			// The board cell is keyed by the ItemId of the board type's LoadName item. Without
			// that item there is no column to put the board into, and the method returns false.
			if (!boardItem.BoardTypeSettingTypeInfo.TryGetItemInfo(ElectricBoardTypeSettingItemInfo.SystemItem.LoadName, ref typeItem))
			{
				return false;
			}

			this.boardTableRows.Insert(insertIndex, tableRow);

			uint boardTypeID = typeItem.ItemId;
			// The cell is set after the row is already in the list, so the row is in place before
			// SetCellBoard runs.
			tableRow.SetCellBoard(boardTypeID, boardID, false);
			return true;
		}

		/// <summary>新規主回路行を挿入する</summary>
		/// <param name="insertIndex">挿入箇所</param>
		/// <param name="mainLineID">挿入したい配電盤の主回路の設備ID</param>
		/// <returns>成否</returns>
		private bool InsertNewMainLineRow(int insertIndex, uint mainLineID)
		{
			ElectricBoardManagementTableRow tableRow = new ElectricBoardManagementTableRow(boardManagementInfo, boardItem);

			// Unlike InsertNewBoardRow, this method checks the board-type info for null before
			// asking it for the MainLineNumber item.
			ElectricBoardTypeSettingTypeInfo ownerBoardInfo = boardItem.BoardTypeSettingTypeInfo;

			if (ownerBoardInfo == null)
			{
				return false;
			}

            ElectricBoardTypeSettingItemInfo typeItem = null;
			if (!ownerBoardInfo.TryGetItemInfo(ElectricBoardTypeSettingItemInfo.SystemItem.MainLineNumber, ref typeItem))
			{
				return false;
			}

			this.boardTableRows.Insert(insertIndex, tableRow);

			uint boardTypeID = typeItem.ItemId;
			// The main-line cell is keyed by the MainLineNumber item's ItemId. Other code finds
			// main-line rows through that cell.
			tableRow.SetCellMainLine(boardTypeID, mainLineID, false);
			return true;
		}

		/// <summary>新規回路行を挿入する</summary>
		/// <param name="insertIndex">挿入箇所</param>
		/// <param name="circuitID">挿入したい配電盤の回路の設備ID</param>
		/// <returns>成否</returns>
		private bool InsertNewCircuitRow(int insertIndex, uint circuitID)
		{
			ElectricBoardManagementTableRow tableRow = new ElectricBoardManagementTableRow(boardManagementInfo, boardItem);

			ElectricBoardTypeSettingTypeInfo ownerBoardInfo = boardItem.BoardTypeSettingTypeInfo;

			if (ownerBoardInfo == null)
			{
				return false;
			}

            ElectricBoardTypeSettingItemInfo typeItem = null;
			// Circuit cells are keyed by the CircuitNumber item's ItemId; without that item no row
			// is inserted.
			if (!ownerBoardInfo.TryGetItemInfo(ElectricBoardTypeSettingItemInfo.SystemItem.CircuitNumber, ref typeItem))
			{
				return false;
			}

			this.boardTableRows.Insert(insertIndex, tableRow);

			uint boardTypeID = typeItem.ItemId;
			tableRow.SetCellCircuit(boardTypeID, circuitID, false);
			return true;
		}

		#endregion

		#region 内部メソッド（子配電盤情報の設定）

		/// <summary>このテーブルに含まれている設備IDの親IDの整合性を取る。</summary>
		internal void UpdateParentItemID()
		{
			// The local boardItem hides the field, so the code writes this.boardItem wherever it
			// means the board that owns this table.
			ElectricBoardManagementTableRow currentRow;
			ElectricBoardManagementInfoCircuitItem circuitItem;
			ElectricBoardManagementInfoBoardItem boardItem;
			ElectricBoardManagementInfoMainLineItem mainLineItem;
			uint mainLineID = 0;
			// Board rows that come before any main-line row are given ActiveMainLineID as their
			// parent.
			uint currentMainLineItemID = boardManagementInfo.ActiveMainLineID;
			uint currentCircuitID = 0, currentBoardID = 0;
			foreach (ElectricBoardManagementTableRow rowItem in boardTableRows)
			{
				currentRow = rowItem;

				// Every main-line item in the table gets this board as its parent board, and it
				// becomes the current main line for the board rows that follow.
				if (currentRow.TryGetMainLineID(ref mainLineID))
				{
					mainLineItem = boardManagementInfo.get_MainLineItem(mainLineID);
					if (mainLineItem != null)
					{
						mainLineItem.ParentBoardID = this.boardItem.ID;
					}
					currentMainLineItemID = mainLineID;
				}
				// A board row takes as its parent the main line most recently seen above it. With
				// rows [B5, M1, B10], B5 gets ActiveMainLineID and B10 gets M1.
				if (currentRow.TryGetBoardID(ref currentBoardID))
				{
					boardItem = boardManagementInfo.get_BoardItem(currentBoardID);
					if (boardItem != null)
					{
						boardItem.ParentMainLineID = currentMainLineItemID;
					}
				}
				// Circuit items are parented directly to this board, since no main line sits
				// between them.
				if (currentRow.TryGetCircuitID(ref currentCircuitID))
				{
					circuitItem = boardManagementInfo.get_CircuitItem(currentCircuitID);
					if (circuitItem != null)
					{
						circuitItem.ParentBoardID = this.boardItem.ID;
					}
				}
			}
		}

		#endregion

		#region Public メソッド（行全体操作系）

		/// <summary>このテーブルがラフルートの配電板テーブルか判別する。</summary>
		/// <returns>ラフルートの配電板テーブルの場合true、それ以外false</returns>
		internal bool IsRootBoardTable()
		{
			// The root table is recognized only by the fixed ID 0x80000000; EnabledRemoveRows uses
			// the same constant.
			return (boardItem.ID == 0x80000000);
		}

		/// <summary>指定した行数を末尾に追加する</summary>
		/// <param name="count">行数</param>
		/// <returns>追加した先頭行のインデックス</returns>
		public int AddRow(int count)
		{
			// The old Count is the index of the first appended row, and it is returned even when
			// count is zero or negative and nothing is added.
			int start = boardTableRows.Count;
			if (0 < count)
			{
				for (int i = count; 0 < i; i--)
				{
					boardTableRows.Add(new ElectricBoardManagementTableRow(boardManagementInfo, boardItem));
				}
			}
			return start;
		}

		/// <summary>指定した行数を指定した箇所に挿入する</summary>
		/// <param name="index">挿入箇所</param>
		/// <param name="count">行数</param>
		public void InsertRow(int index, int count)
		{
			if (0 < count)
			{
				for (int i = count; 0 < i; i--)
				{
					// Each pass inserts at the same index, so the blank rows end up in one block
					// starting at index. The index must lie between 0 and Count, or List.Insert
					// throws.
					boardTableRows.Insert(index, new ElectricBoardManagementTableRow(boardManagementInfo, boardItem));
				}
			}
		}

		/// <summary>レイアウトテーブル上で指定した複数の行を移動する。（ただし行の入れ替えのみを行う）</summary>
		/// <param name="indexes">移動したい行の行番号群</param>
		/// <param name="insertIndex">挿入したい行番号</param>
		/// <returns>成否</returns>
		public bool Move(int[] indexes, int insertIndex)
		{
			// The caller's array is cloned before sorting, so its order is left unchanged. The
			// sorted copy lets removal run from the highest index down.
			int[] sortedIndexes = (int[])indexes.Clone();
			Array.Sort(sortedIndexes);

			// The move is rejected before any change if the simulated result would leave a board
			// row ahead of every main-line row, or if insertIndex lies outside 0..Count.
			if (EnabledMoveTarget(sortedIndexes, insertIndex) == false || insertIndex < 0 || boardTableRows.Count < insertIndex)
			{
				return false;
			}

			// The rows are collected in ascending row order before removal, so they are reinserted
			// in their original relative order.
			List<ElectricBoardManagementTableRow> moveTableRows = new List<ElectricBoardManagementTableRow>();

			int index;
			for (index = 0; index < sortedIndexes.Length; ++index)
			{
				int boardRowIndex = sortedIndexes[index];
				if (0 <= boardRowIndex && boardRowIndex < boardTableRows.Count)
				{
					moveTableRows.Add(boardTableRows[boardRowIndex]);
				}
			}

			int count = 0;

			// Removing from the last index down, on a sorted copy of the indexes, keeps earlier
			// indexes valid.
			for (index = sortedIndexes.Length - 1; 0 <= index; --index)
			{
				boardTableRows.RemoveAt(sortedIndexes[index]);
				if (sortedIndexes[index] < insertIndex)
				{
					// Each removed row that lay above insertIndex moves the target up by one. With
					// 5 rows, indexes {1, 3} and insertIndex 5, count becomes -2, so the two rows
					// are inserted at 3, the end of the 3 remaining rows.
					--count;
				}
			}

			boardTableRows.InsertRange((count + insertIndex), moveTableRows);

			// The parent of each board row is rebuilt from the new order. parentMainLineID starts
			// at ActiveMainLineID and is passed by ref to TryGetParentMainLineID for every row, so
			// each board row gets the value as it stands after that call on its own row.
			uint parentMainLineID = boardManagementInfo.ActiveMainLineID;
			uint boardID = 0;
			foreach (ElectricBoardManagementTableRow rowItem in boardTableRows)
			{
				rowItem.TryGetParentMainLineID(ref parentMainLineID);

				if (rowItem.TryGetBoardID(ref boardID))
				{
					ElectricBoardManagementInfoBoardItem boardItem = boardManagementInfo.get_BoardItem(boardID);
					if (boardItem != null)
					{
						boardItem.ParentMainLineID = parentMainLineID;
					}
				}
			}

			return true;
		}

		/// <summary>レイアウトテーブル上で指定した複数の行を移動することが許されるか判別する。</summary>
		/// <param name="indexes">移動したい行の行番号群</param>
		/// <param name="insertIndex">挿入したい行番号</param>
		/// <returns>成否</returns>
		public bool EnabledMoveTarget(int[] indexes, int insertIndex)
		{
            // All work happens on a copy of the row list, so checking a move never changes the
            // table.
            uint childBoardID = 0, parentMainLineID = 0;
			List<ElectricBoardManagementTableRow> tableRowList = new List<ElectricBoardManagementTableRow>();
			tableRowList.AddRange(boardTableRows);

            int index;
            List<ElectricBoardManagementTableRow> moveTableRows = new List<ElectricBoardManagementTableRow>();
			// Indexes outside the list are skipped here and again during removal, so they neither
			// throw nor count.
			for (index = 0; index < indexes.Length; ++index)
			{
				int boardRowIndex = indexes[index];
				if (0 <= boardRowIndex && boardRowIndex < tableRowList.Count)
				{
                    moveTableRows.Add(tableRowList[boardRowIndex]);
				}
			}

			int count = 0;
			int localIndex;
			// Removal runs from the last array entry to the first. This keeps later indexes valid
			// only when the array is sorted in ascending order, as Move passes it.
			for (localIndex = indexes.Length - 1; 0 <= localIndex; --localIndex)
			{
				index = indexes[localIndex];
				if (0 <= index && index < tableRowList.Count)
				{
					tableRowList.RemoveAt(index);
					if (index < insertIndex)
					{
						--count;
					}
				}
			}

			// The same shift as in Move: each removed row above the target moves the target up by
			// one.
			insertIndex += count;

			// If the shifted target falls outside the list, the moved rows are simply left out of
			// the simulation, and the check runs on what remains.
			if (0 <= insertIndex && insertIndex <= tableRowList.Count)
			{
                tableRowList.InsertRange(insertIndex, moveTableRows);
			}

			// Only the rows before the first main-line row matter: a board row there would have no
			// main line to belong to, so the move is refused. A list with no board or main-line
			// rows passes.
			foreach (ElectricBoardManagementTableRow rowItem in tableRowList)
			{
				if (rowItem.TryGetMainLineID(ref parentMainLineID))
				{
					break;
				}

				if (rowItem.TryGetBoardID(ref childBoardID))
				{
					return false;
				}
			}

			return true;
		}

		/// <summary>レイアウトテーブル上で指定した複数の行を削除する。</summary>
		/// <param name="indexes">移動したい行の行番号群</param>
		/// <param name="removeItem">trueで表に関連する設備も削除する、falseなら参照情報のみ削除</param>
		/// <returns>成否</returns>
		public bool RemoveRows(int[] indexes, bool removeItem)
		{
			// Nothing is removed unless the simulated removal keeps every board row under some
			// main line.
			if (EnabledRemoveRows(indexes) == false)
			{
				return false;
			}

			List<int> indexList = new List<int>();

			int index;
			for (index = 0; index < indexes.Length; ++index)
			{
				indexList.Add(indexes[index]);
			}

			// Sorting and then reversing gives descending order, so each RemoveAt leaves the lower
			// indexes that are still to be processed where they were.
			indexList.Sort();
			indexList.Reverse();

            uint cellID, mainLineCellID;
            List<uint> cellIDs;
			foreach (int rowIndex in indexList)
			{
				ElectricBoardManagementTableRow tableRow = boardTableRows[rowIndex];
				cellIDs = new List<uint>();
				mainLineCellID = 0;

                ElectricBoardManagementTableCell tableCell = null;
				// The cell IDs are collected first, so that RemoveCell does not change Cells while
				// its Keys are being enumerated.
				foreach (uint currCellID in tableRow.Cells.Keys)
				{
					cellID = currCellID;

					tableCell = null;
					// The main-line cell is held back and removed only after all the other cells
					// of the row.
					if (tableRow.TryGetCell(cellID, ref tableCell) && tableCell is ElectricBoardManagementTableMainLineItemCell)
					{
						mainLineCellID = cellID;
						continue;
					}

					cellIDs.Add(cellID);
				}

				foreach (uint currCellID in cellIDs)
				{
					cellID = currCellID;
					tableRow.RemoveCell(cellID, removeItem);
				}

				// A cell key of 0 is treated as "no main-line cell found", so the second removal
				// is skipped.
				if (0 < mainLineCellID)
				{
					tableRow.RemoveCell(mainLineCellID, removeItem);
				}

				// The row leaves the list only after its cells have been removed with the caller's
				// removeItem choice.
				this.boardTableRows.RemoveAt(rowIndex);
			}
			return true;
		}

		/// <summary>レイアウトテーブル上で指定した複数の行を削除することが許されるか判別する。</summary>
		/// <param name="indexes">移動したい行の行番号群</param>
		/// <returns>成否</returns>
		public bool EnabledRemoveRows(int[] indexes)
		{
            uint boardID = 0, parentMainLineID = 0;
			int index;
			List<int> indexList = new List<int>();
			for (index = 0; index < indexes.Length; ++index)
			{
				indexList.Add(indexes[index]);
			}

			// Removal is simulated in descending order, as in RemoveRows. Every index must lie
			// within the list, or RemoveAt throws.
			indexList.Sort();
			indexList.Reverse();

            List<ElectricBoardManagementTableRow> tableRowList = new List<ElectricBoardManagementTableRow>();
			tableRowList.AddRange(boardTableRows);

            foreach (int rowIndex in indexList)
			{
				tableRowList.RemoveAt(rowIndex);
			}

			// The first decisive row settles the answer: a main-line row allows the removal, and a
			// board row before any main line forbids it.
			foreach (ElectricBoardManagementTableRow rowItem in tableRowList)
			{
				if (rowItem.TryGetMainLineID(ref parentMainLineID))
				{
					return true;
				}
				if (rowItem.TryGetBoardID(ref boardID))
				{
					return false;
				}
			}

			// If the remaining rows hold no main-line or board row at all, removal is allowed,
			// except in the root table (ID 0x80000000).
			if (boardItem.ID == 0x80000000)
			{
				return false;
			}

			return true;
		}

		/// <summary>レイアウトテーブル上の行をすべて削除する。</summary>
		/// <param name="removeItem">trueで表に関連する設備も削除する、falseなら参照情報のみ削除</param>
		/// <returns>成否</returns>
		public bool Clear(bool removeItem)
		{
			int index = 0;
			List<ElectricBoardManagementTableRow> tableRowList = boardTableRows;
			List<int> indexList = new List<int>();
			for (; index < tableRowList.Count; ++index)
			{
				indexList.Add(index);
			}
			// Because this goes through RemoveRows, Clear is refused for the root table: once
			// every row is removed, nothing decisive is left and EnabledRemoveRows returns false.
			// In that case nothing is removed.
			return RemoveRows(indexList.ToArray(), removeItem);
		}

		/// <summary>指定した配電板の指定した位置に指定した行を挿入する。</summary>
		/// <param name="indexes">移動したい行の行番号群</param>
		/// <param name="boardID">挿入したい配電盤の設備ID</param>
		/// <param name="errorMessage">警告文</param>
		/// <returns>成否</returns>
		public bool TranslateRows(int[] indexes, uint boardID, ref string errorMessage)
		{
			// Both the removal check on this table and the ordering check on the target table run
			// before any row leaves.
			if (EnabledTranslateRows(indexes, boardID, ref errorMessage) == false)
			{
				return false;
			}

			int index;
			// The target is looked up again here even though EnabledTranslateRows already looked
			// it up.
			ElectricBoardManagementInfoBoardItem targetBoardItem = boardManagementInfo.get_BoardItem(boardID);
			if (targetBoardItem == null)
			{
				return false;
			}

			List<int> indexList = new List<int>();
			for (index = 0; index < indexes.Length; ++index)
			{
				indexList.Add(indexes[index]);
			}

			// Sorted ascending, then walked from the end, so each RemoveAt leaves the lower
			// indexes valid.
			indexList.Sort();

			List<ElectricBoardManagementTableRow> cloneTableRows = new List<ElectricBoardManagementTableRow>();
			// Rows are gathered in descending order as they are removed, so Reverse below restores
			// their original top-to-bottom order.
			for (index = indexList.Count - 1; 0 <= index; --index)
			{
				cloneTableRows.Add(boardTableRows[indexList[index]]);
				this.boardTableRows.RemoveAt(indexList[index]);
			}

            cloneTableRows.Reverse();
            foreach (ElectricBoardManagementTableRow rowItem in cloneTableRows)
			{
				// Each row is cloned for the target board, and the clone, not the original, goes
				// into the target table; a null clone is dropped without error.
				ElectricBoardManagementTableRow newRow = rowItem.CloneForOtherBoard(boardID);
				if (newRow != null)
				{
					// Moved rows always go to the end of the target table. This writes the
					// target's private list directly, which is possible because both objects are
					// of this class.
					targetBoardItem.BoardManagementTable.boardTableRows.Add(newRow);
				}
			}

			// Both tables are rescanned, so main lines, boards and circuits in each table point to
			// the board that now holds them.
			this.UpdateParentItemID();
			targetBoardItem.BoardManagementTable.UpdateParentItemID();

			return true;
		}

		/// <summary>指定した配電板の指定した位置に指定した行を挿入する。</summary>
		/// <param name="indexes">移動したい行の行番号群</param>
		/// <param name="boardID">挿入したい配電盤の設備ID</param>
		/// <returns>成否</returns>
		public bool TranslateRows(int[] indexes, uint boardID)
		{
			string errorMessage = null;
			return this.TranslateRows(indexes, boardID, ref errorMessage);
		}

		/// <summary>指定した配電板の指定した位置に指定した行を挿入することが許されるか判別する。</summary>
		/// <param name="indexes">移動したい行の行番号群</param>
		/// <param name="boardID">挿入したい配電盤の設備ID</param>
		/// <param name="errorMessage">警告文</param>
		/// <returns>成否</returns>
		public bool EnabledTranslateRows(int[] indexes, uint boardID, ref string errorMessage)
		{
			// Cleared first, so a false result with an empty message means the target board was
			// not found.
			errorMessage = "";

			// The message is a fixed text telling the user the main-line-to-board connections
			// could not be kept.
			if (!EnabledRemoveRows(indexes))
			{
				errorMessage = "干线与配电盘连接的状态无法维持，因此无法移动。";
				return false;
			}

            ElectricBoardManagementInfoBoardItem targetBoardItem = boardManagementInfo.get_BoardItem(boardID);
			if (targetBoardItem == null)
			{
				return false;
			}

			// A distribution-board table and a switch-board table hold different kinds of rows, so
			// a transfer between the two kinds is refused with a fixed message.
			if (this.boardItem.IsDistributionBoardType != targetBoardItem.IsDistributionBoardType)
			{
				errorMessage = "行号不能在主干线号单板和线路号单板之间移动。";
				return false;
			}

			List<int> indexList = new List<int>();
			int index;
			for (index = 0; index < indexes.Length; ++index)
			{
				indexList.Add(indexes[index]);
			}

			indexList.Sort();

			// The target's rows followed by the moving rows, in ascending index order, mirror what
			// TranslateRows appends.
			List<ElectricBoardManagementTableRow> tableRowList = new List<ElectricBoardManagementTableRow>();
			ElectricBoardManagementTable childBoardLayoutTable = targetBoardItem.BoardManagementTable;
            tableRowList.AddRange(childBoardLayoutTable.boardTableRows);
            foreach (int i in indexList)
            {
                tableRowList.Add(boardTableRows[i]);
            }

            // Same ordering rule as the other checks: if a board row comes before the first
            // main-line row of the combined list, the transfer is refused.
            foreach (ElectricBoardManagementTableRow rowItem in tableRowList)
			{
				uint parentMainLineID = 0, parentBoardID = 0;
				if (rowItem.TryGetMainLineID(ref parentMainLineID))
				{
					break;
				}

				else if (rowItem.TryGetBoardID(ref parentBoardID))
				{
					return false;
				}
			}

			return true;
		}

		/// <summary>指定した設備IDの主回路内にある子配電盤設備IDリストを得る。</summary>
		/// <param name="mainLineID">主回路の設備ID</param>
		/// <returns>子配電盤設備IDリスト</returns>
		public IList<uint> GetChildBoardIDs(uint mainLineID)
		{
			List<uint> idList = new List<uint>();

			// A non-switch board has no main lines, so it gets an empty list rather than null.
			if (!boardItem.IsSwitchBoardType)
			{
				return idList;
			}

			uint childMainLineID = 0, boardID = 0;
            bool isStartMainLine = false;
			foreach (ElectricBoardManagementTableRow rowItem in boardTableRows)
			{
				// Rows are skipped until the main-line row with the requested ID is found; the
				// list stays empty if that ID is absent.
				if (isStartMainLine == false)
				{
					if (!rowItem.TryGetMainLineID(ref childMainLineID) || childMainLineID != mainLineID)
					{
						continue;
					}
					isStartMainLine = true;
				}
                
                // The first main-line row with another ID ends the group. The starting row itself
                // passes this test, so a board held on it is included.
                if (rowItem.TryGetMainLineID(ref childMainLineID) && childMainLineID != mainLineID)
				{
					break;
				}

				// With rows [M1+B5, B10, M2, B20] and M1, the result is [5, 10].
				if (rowItem.TryGetBoardID(ref boardID))
				{
					idList.Add(boardID);
				}
			}

			return idList;
		}

		/// <summary>指定した主回路に配電板行を挿入する</summary>
		/// <param name="mainLineID">挿入先回路の設備ID</param>
		/// <param name="boardRows">挿入する配電板表の行リスト</param>
		/// <returns>挿入された場所のインデックス</returns>
		public int AddChildBoard(uint mainLineID, List<ElectricBoardManagementTableRow> boardRows)
		{
            int boardCount = 0;
			// The insertion point is just after the last board of the main line; -1 means this is
			// not a switch board or the main line is absent.
			int insertIndex = GetRowInsertIndexByBoardInsertIndex(mainLineID, -1, ref boardCount);
			if (insertIndex == -1)
			{
				return -1;
			}

			boardTableRows.InsertRange(insertIndex, boardRows);
			// Returns the number of boards the main line had before the insertion, which is also
			// the 0-based position of the first inserted row. With rows [M1, B10, B11, M2], the
			// result is 2.
			return boardCount;
		}

		/// <summary>指定した主回路に配電板行を挿入する</summary>
		/// <param name="mainLineID">挿入先回路の設備ID</param>
		/// <param name="boardID">挿入する配電板の設備ID</param>
		/// <returns>挿入された場所のインデックス</returns>
		public int AddChildBoard(uint mainLineID, uint boardID)
		{
            int boardCount = 0;
			int insertIndex = GetRowInsertIndexByBoardInsertIndex(mainLineID, -1, ref boardCount);
			if (insertIndex == -1)
			{
				return -1;
			}

			// The bool from InsertNewBoardRow is not checked, so boardCount is returned even if no
			// LoadName item existed and no row was added.
			this.InsertNewBoardRow(insertIndex, boardID);
			return boardCount;
		}

		/// <summary>指定した主回路の指定位置に配電板行を挿入する</summary>
		/// <param name="mainLineID">挿入先回路の設備ID</param>
		/// <param name="insertIndex">挿入する配電板位置</param>
		/// <param name="boardRows">挿入する配電板表の行リスト</param>
		/// <returns>成否</returns>
		public bool InsertChildBoard(uint mainLineID, int insertIndex, List<ElectricBoardManagementTableRow> boardRows)
		{
			int rowInsertIndex;
            uint matchMainLineID = 0, matchBoardID = 0;
            int boardCount = 0;
			// insertIndex is a 0-based board position within the main line; a value past the last
			// board appends to the group.
			rowInsertIndex = GetRowInsertIndexByBoardInsertIndex(mainLineID, insertIndex, ref boardCount);
			if (rowInsertIndex == -1)
			{
				return false;
			}

			// This branch is taken when position insertIndex is the board held on the main-line
			// row itself, so the new rows go just below that row.
			if (rowInsertIndex < boardTableRows.Count && boardTableRows[rowInsertIndex].TryGetMainLineID(ref matchMainLineID) && matchMainLineID == mainLineID)
			{
				boardTableRows.InsertRange((rowInsertIndex + 1), boardRows);
				// When the main-line row also carries a board, that board is moved to position 2
				// of the same main line, using the uint overload.
				if (boardTableRows[rowInsertIndex].TryGetBoardID(ref matchBoardID))
				{
					this.InsertChildBoard(mainLineID, 2, matchBoardID);
					// With notDeleteRow true, this detaches the LoadName cell from the first row
					// holding matchBoardID and keeps the row, so the main-line row no longer
					// carries the board and only its own row does. The returned list is discarded.
					this.RemoveChildBoard(matchBoardID, true);
				}
			}
			else
			{
				// Otherwise the rows go in front of the board row at that position, or at the end
				// of the group.
				boardTableRows.InsertRange(rowInsertIndex, boardRows);
			}
			return true;
		}

		/// <summary>指定した主回路の指定位置に配電板行を挿入する</summary>
		/// <param name="mainLineID">挿入先回路の設備ID</param>
		/// <param name="insertIndex">挿入する配電板位置</param>
		/// <param name="boardID">挿入する配電板の設備ID</param>
		/// <returns>成否</returns>
		public bool InsertChildBoard(uint mainLineID, int insertIndex, uint boardID)
		{
			int rowInsertIndex;
            uint matchMainLineID = 0, matchBoardID = 0;
            int boardCount = 0;
			rowInsertIndex = GetRowInsertIndexByBoardInsertIndex(mainLineID, insertIndex, ref boardCount);
			if (rowInsertIndex == -1)
			{
				return false;
			}

			if (rowInsertIndex < boardTableRows.Count && boardTableRows[rowInsertIndex].TryGetMainLineID(ref matchMainLineID) && matchMainLineID == mainLineID)
			{
				// The same split as in the list overload: the new board goes just below the
				// main-line row, and a board the main-line row itself held is moved into its own
				// row at position 2.
				InsertNewBoardRow(rowInsertIndex + 1, boardID);
                if (boardTableRows[rowInsertIndex].TryGetBoardID(ref matchBoardID))
				{
					this.InsertChildBoard(mainLineID, 2, matchBoardID);
					this.RemoveChildBoard(matchBoardID, true);
				}
			}
			else
			{
				// The result of InsertNewBoardRow is not checked, so true is returned even when no
				// row was added.
				InsertNewBoardRow(rowInsertIndex, boardID);
			}
			return true;
		}

		/// <summary>指定した設備IDの配電盤行を削除する</summary>
		/// <param name="boardID">削除したい配電盤の設備ID</param>
		/// <param name="notDeleteRow">trueで設備削除でも行は削除しない、falseなら普通の振る舞い</param>
		/// <returns>削除した行群</returns>
		public List<ElectricBoardManagementTableRow> RemoveChildBoard(uint boardID, bool notDeleteRow)
		{
            int rowIndex;
            List<ElectricBoardManagementTableRow> removedRows = new List<ElectricBoardManagementTableRow>();

            // Only the first row holding this board ID is affected.
            rowIndex = IndexOfBoardRow(boardID);
            if (rowIndex != -1)
			{
				ElectricBoardManagementTableRow boardRow = boardTableRows[rowIndex];
                uint parentMainLineID = 0;
				// A row that also holds a main line is never removed, even when notDeleteRow is
				// false, because removing it would drop the main line with the board.
				if (!notDeleteRow && !boardRow.TryGetMainLineID(ref parentMainLineID))
				{
					removedRows.Add(boardTableRows[rowIndex]);
					boardTableRows.RemoveAt(rowIndex);
				}
				else
				{
                    ElectricBoardTypeSettingItemInfo typeItem = null;
					// When the row stays, only its LoadName cell is moved into a new detached row,
					// and that row is what the caller gets back.
					if (boardItem.BoardTypeSettingTypeInfo.TryGetItemInfo(ElectricBoardTypeSettingItemInfo.SystemItem.LoadName, ref typeItem))
					{
						ElectricBoardManagementTableCell boardCell = null;
						if (boardRow.TryGetCell(typeItem.ItemId, ref boardCell))
						{
							ElectricBoardManagementTableRow newTableRow = new ElectricBoardManagementTableRow(boardManagementInfo, boardItem);
							newTableRow.SetCell(typeItem.ItemId, boardCell);

							removedRows.Add(newTableRow);

							// Cells.Remove drops the entry without RemoveCell, so the cell object
							// lives on in the returned row.
							boardRow.Cells.Remove(typeItem.ItemId);
						}
					}
				}
			}

			// An empty list means the board was not found, or the LoadName item or its cell was
			// missing and nothing changed.
			return removedRows;
		}

		/// <summary>指定した設備IDの配電盤行を削除する</summary>
		/// <param name="boardID">削除したい配電盤の設備ID</param>
		/// <returns>削除した行群</returns>
		public List<ElectricBoardManagementTableRow> RemoveChildBoard(uint boardID)
		{
			return RemoveChildBoard(boardID, false);
		}

		/// <summary>指定した設備IDの配電盤が配置されている行の場所を得る。</summary>
		/// <param name="boardID">配電盤の設備ID</param>
		/// <returns>見つかった場合、その行の番号、見つからない場合-1</returns>
		public int IndexOfBoardRow(uint boardID)
		{
			uint matchBoardID = 0;
			// Linear scan from the top; the first match wins if an ID appears in more than one
			// row.
			for (int rowIndex = 0; rowIndex < boardTableRows.Count; ++rowIndex)
			{
				if (boardTableRows[rowIndex].TryGetBoardID(ref matchBoardID) && matchBoardID == boardID)
				{
					return rowIndex;
				}
			}
			return -1;
		}

		/// <summary>指定した設備IDの配管盤行を含んでいるか得る。</summary>
		/// <param name="boardID">配電盤の設備ID</param>
		/// <returns>含んでいる場合true、含んでいない場合false</returns>
		public bool ContainsBoardRow(uint boardID)
		{
			return (IndexOfBoardRow(boardID) != -1);
		}

		/// <summary>配電盤から線路へ伸びている主回路の設備IDリストを取得する。</summary>
		/// <returns>主回路の設備IDリスト</returns>
		public IList<uint> GetChildMainLineIDs()
		{
			List<uint> mainLineIDList = new List<uint>();

			if (!boardItem.IsSwitchBoardType)
			{
				return mainLineIDList;
			}

			uint mainLineID = 0;
			// IDs come back in row order, which is also the order of the main-line positions used
			// by InsertChildMainLine.
			foreach (ElectricBoardManagementTableRow boardRow in boardTableRows)
			{
				if (boardRow.TryGetMainLineID(ref mainLineID))
				{
					mainLineIDList.Add(mainLineID);
				}
			}

			return mainLineIDList;
		}

		/// <summary>指定した名称を持つ配電盤から線路へ伸びている主回路の設備IDを得る。</summary>
		/// <param name="name">名称</param>
		/// <param name="id">見つかった場合主回路の設備ID</param>
		/// <returns>成否</returns>
		public bool TryGetChildMainLineID(string name, ref uint id)
		{
			uint mainLineIDTmp = 0;
			ElectricBoardManagementInfoMainLineItem mainLineItem = null;

			if (!boardItem.IsSwitchBoardType)
			{
				return false;
			}

			foreach (ElectricBoardManagementTableRow boardRow in boardTableRows)
			{
				if (boardRow.TryGetMainLineID(ref mainLineIDTmp))
				{
					mainLineItem = null;
					// Main-line items unknown to the shared info are skipped. The first main line
					// whose item Name equals name wins.
					if (boardManagementInfo.TryGetMainLineItem(mainLineIDTmp, ref mainLineItem) && mainLineItem.Name == name)
					{						
						id = mainLineIDTmp;
						return true;
					}
				}
			}

			// On failure id is left as the caller passed it.
			return false;
		}

		/// <summary>配電盤へ行を申請する</summary>
		/// <param name="mainLineRows">挿入したい配電盤の主回路の行</param>
		/// <returns>挿入された場所のインデックス</returns>
		public int AddChildMainLine(List<ElectricBoardManagementTableRow> mainLineRows)
		{
			int boardCount = 0;
			// With -1 the helper returns Count, so a new main line is always appended at the end
			// of the table. Its count argument receives the number of existing main lines.
			int insertIndex = GetRowInsertIndexByMainLineInsertIndex(-1, ref boardCount);
			if (insertIndex == -1)
			{
				return -1;
			}

			this.boardTableRows.InsertRange(insertIndex, mainLineRows);
			// The return value is the number of main lines before the insertion, which is also the
			// new main line's 0-based position.
			return boardCount;
		}

		/// <summary>配電盤への主回路の増減用の挿入行番号を申請する</summary>
		/// <param name="mainLineID">挿入したい配電盤の主回路の設備ID</param>
		/// <returns>挿入された場所のインデックス</returns>
		public int AddChildMainLine(uint mainLineID)
		{
			int boardCount = 0;
			int insertIndex = GetRowInsertIndexByMainLineInsertIndex(-1, ref boardCount);
			if (insertIndex == -1)
			{
				return -1;
			}

			// The success of InsertNewMainLineRow is not checked, so the count is returned even if
			// the MainLineNumber item was missing.
			this.InsertNewMainLineRow(insertIndex, mainLineID);
			return boardCount;
		}

		/// <summary>指定した配電板の指定した位置に指定した行を挿入する</summary>
		/// <param name="insertIndex">挿入したい配電盤の主回路の配電盤挿入箇所番号</param>
		/// <param name="mainLineRows">挿入したい配電盤の主回路の行</param>
		/// <returns>成否</returns>
		public bool InsertChildMainLine(int insertIndex, List<ElectricBoardManagementTableRow> mainLineRows)
		{
            int boardCount, rowInsertIndex;

            boardCount = 0;
			// The rows go in front of main-line row number insertIndex (0-based), or at the end if
			// insertIndex is past the last main line.
			rowInsertIndex = GetRowInsertIndexByMainLineInsertIndex(insertIndex, ref boardCount);
			if (rowInsertIndex == -1)
			{
				return false;
			}

			boardTableRows.InsertRange(rowInsertIndex, mainLineRows);
			return true;
		}

		/// <summary>指定した配電板の指定した位置に指定した行を挿入する</summary>
		/// <param name="insertIndex">挿入したい配電盤の主回路の配電盤挿入箇所番号</param>
		/// <param name="mainLineID">挿入したい配電盤の主回路の設備ID</param>
		/// <returns>成否</returns>
		public bool InsertChildMainLine(int insertIndex, uint mainLineID)
		{
			int boardCount, rowInsertIndex;

			boardCount = 0;
			rowInsertIndex = GetRowInsertIndexByMainLineInsertIndex(insertIndex, ref boardCount);
			if (rowInsertIndex == -1)
			{
				return false;
			}

			this.InsertNewMainLineRow(rowInsertIndex, mainLineID);
			return true;
		}

		/// <summary>指定した行以下を、「配電盤子回路」を削除対象とした場合を想定して削除する。</summary>
		/// <param name="rowIndex">消したい行のインデックス</param>
		/// <returns>削除した行群</returns>
		private List<ElectricBoardManagementTableRow> RemoveChildMainLine_WithChildBoards(int rowIndex)
		{
			int foundCount;
            List<ElectricBoardManagementTableRow> removeRows;
            removeRows = new List<ElectricBoardManagementTableRow>();

			foundCount = 0;			
			uint locationMainLineID = 0;

			// Rows are always removed at rowIndex, so the following row slides into that index on
			// the next pass.
			while (boardTableRows.Count > rowIndex)
			{
				ElectricBoardManagementTableRow boardRow = boardTableRows[rowIndex];
				// The first row is the main-line row itself and must not stop the loop. foundCount
				// is 0 only for that row, and after it the next main-line row ends the group. With
				// rows [M1, B10, B11, M2] and rowIndex 0, three rows are removed.
				if (foundCount != 0 && boardRow.TryGetMainLineID(ref locationMainLineID))
				{
					break;
				}

				removeRows.Add(boardRow);
				boardTableRows.RemoveAt(rowIndex);
				++foundCount;
			}
			return removeRows;
		}

		/// <summary>指定した行以下を、配電盤本体を削除対象とした場合を想定して削除する。</summary>
		/// <param name="rowIndex">消したい行のインデックス</param>
		/// <param name="notDeleteRow">trueで設備削除でも行は削除しない、falseなら普通の振る舞い</param>
		/// <returns>削除した行群</returns>
		private List<ElectricBoardManagementTableRow> RemoveChildMainLine_TargetOnly(int rowIndex, bool notDeleteRow)
		{
            uint childBoardID = 0;
            uint targetMainLineID;
			uint currentMainLineID = 0;
			uint currentBoardID = 0;
			List<ElectricBoardManagementTableRow> removeRowList;
			removeRowList = new List<ElectricBoardManagementTableRow>();

			ElectricBoardManagementTableRow targeBoardRow = boardTableRows[rowIndex];
			// A plain main-line row is removed whole. If the row also holds a board, or
			// notDeleteRow is true, only its MainLineNumber cell is taken off and returned in a
			// new detached row.
			if (!notDeleteRow && !targeBoardRow.TryGetBoardID(ref childBoardID))
			{
				removeRowList.Add(boardTableRows[rowIndex]);
				boardTableRows.RemoveAt(rowIndex);
			}
			else
			{
				ElectricBoardTypeSettingItemInfo typeItem = null;
				if (boardItem.BoardTypeSettingTypeInfo.TryGetItemInfo(ElectricBoardTypeSettingItemInfo.SystemItem.MainLineNumber, ref typeItem))
				{
					ElectricBoardManagementTableCell boardCell = null;
					if (targeBoardRow.TryGetCell(typeItem.ItemId, ref boardCell))
					{
						ElectricBoardManagementTableRow newTableRow = new ElectricBoardManagementTableRow(this.boardManagementInfo, this.boardItem);
						newTableRow.SetCell(typeItem.ItemId, boardCell);

						removeRowList.Add(newTableRow);

						// The remaining row still holds its board, and it becomes the first row of
						// the loop below.
						targeBoardRow.Cells.Remove(typeItem.ItemId);
					}
				}
			}

			// The boards of the removed main line move to the nearest main line above it; if there
			// is none, ActiveMainLineID is used.
			targetMainLineID = this.boardManagementInfo.ActiveMainLineID;
			for (int i = rowIndex - 1; 0 <= i; i--)
			{
                if (boardTableRows[i].TryGetMainLineID(ref currentMainLineID))
				{
					targetMainLineID = currentMainLineID;
					break;
				}
			}

			
			int index = rowIndex;
			if (rowIndex < boardTableRows.Count)
			{
				do
				{
					ElectricBoardManagementTableRow boardRow = boardTableRows[index];
					// The walk stops at the next main-line row, so only the boards of the removed
					// group are touched.
					if (boardRow.TryGetMainLineID(ref currentMainLineID))
					{
						break;
					}
					
                    if (boardRow.TryGetBoardID(ref currentBoardID))
					{
						ElectricBoardManagementInfoBoardItem boardItemTmp = boardManagementInfo.get_BoardItem(currentBoardID);
						if (boardItemTmp != null)
						{
							boardItemTmp.ParentMainLineID = targetMainLineID;
						}

						// Orphaned boards are removed when no main line lies above them. With rows
						// [M1, B10, M2, B20], removing M2 reparents B20 to M1 and keeps it;
						// removing M1 removes B10 and stops at M2.
						if (targetMainLineID == boardManagementInfo.ActiveMainLineID)
						{
							removeRowList.Add(boardTableRows[index]);
							boardTableRows.RemoveAt(index);							
							// Stepping back after RemoveAt cancels the increment below, so the row
							// that slid into index is examined next.
							index--;
						}
					}
					index++;
				}
				while (index < boardTableRows.Count);
			}

			return removeRowList;
		}

		/// <summary>指定した線路情報へ伸びる主回路行を削除する。</summary>
		/// <param name="mainLineID">線路へ繋がっていない主回路の設備ID</param>
		/// <param name="withChildBoards">trueの場合、主回路に属する子配電盤も削除する。falseなら本体のみ削除</param>
		/// <param name="notDeleteRow">trueで設備削除でも行は削除しない、falseで普通の挙動。</param>
		/// <returns>削除した回路行</returns>
		public List<ElectricBoardManagementTableRow> RemoveChildMainLine(uint mainLineID, bool withChildBoards, bool notDeleteRow)
		{
			// Only the first main-line row with this ID is affected; an unknown ID returns an
			// empty list.
			int rowIndex = this.IndexOfMainLineRow(mainLineID);
			if (rowIndex != -1)
			{
				if (withChildBoards)
				{
					return this.RemoveChildMainLine_WithChildBoards(rowIndex);
				}
                
                return this.RemoveChildMainLine_TargetOnly(rowIndex, notDeleteRow);
			}
			
            return new List<ElectricBoardManagementTableRow>();
		}

		/// <summary>指定した線路情報へ伸びる主回路行を削除する。</summary>
		/// <param name="mainLineID">線路へ繋がっていない主回路の設備ID</param>
		/// <param name="withChildBoards">trueの場合、主回路に属する子配電盤も削除する。falseなら本体のみ削除</param>
		/// <returns>削除した回路行</returns>
		public List<ElectricBoardManagementTableRow> RemoveChildMainLine(uint mainLineID, bool withChildBoards)
		{
			// Behaves the same as the three-argument overload with notDeleteRow false.
			List<ElectricBoardManagementTableRow> removedTableRows;
			int rowIndex = this.IndexOfMainLineRow(mainLineID);
			if (rowIndex != -1)
			{
				if (withChildBoards)
				{
					removedTableRows = this.RemoveChildMainLine_WithChildBoards(rowIndex);
				}
				else
				{
					removedTableRows = this.RemoveChildMainLine_TargetOnly(rowIndex, false);
				}
			}
			else
			{
				removedTableRows = new List<ElectricBoardManagementTableRow>();
			}
			
			return removedTableRows;
		}

		/// <summary>指定した設備IDの配電盤が使っている幹線配管の設備IDの場所を得る。</summary>
		/// <param name="mainLineID">幹線配管の設備ID</param>
		/// <returns>見つかった場合、その行の番号、見つからない場合-1</returns>
		public int IndexOfMainLineRow(uint mainLineID)
		{
			uint matchMainLineID = 0;
			// First match wins, as in IndexOfBoardRow.
			for (int index = 0; index < boardTableRows.Count; ++index)
			{
				if (boardTableRows[index].TryGetMainLineID(ref matchMainLineID) && matchMainLineID == mainLineID)
				{
					return index;
				}
			}
			return -1;
		}

		/// <summary>指定した幹線配管の設備IDの行を含んでいるか得る。</summary>
		/// <param name="mainLineID">配電盤の設備ID</param>
		/// <returns>含んでいる場合：true、含んでいない場合：false</returns>
		public bool ContainsMainLineRow(uint mainLineID)
		{
			return (IndexOfMainLineRow(mainLineID) != -1);
		}

		/// <summary>配電盤から負荷へ伸びている回路の設備IDリストを取得する。</summary>
		/// <returns>回路の設備IDリスト</returns>
		public IList<uint> GetChildCircuitIDs()
		{
			List<uint> circuitIDList = new List<uint>();

			// Only distribution boards carry circuit rows; other types get an empty list.
			if (!boardItem.IsDistributionBoardType)
			{
				return circuitIDList;
			}

            uint circuitID = 0;
			foreach (ElectricBoardManagementTableRow boardRow in boardTableRows)
			{
				if (boardRow.TryGetCircuitID(ref circuitID))
				{
					circuitIDList.Add(circuitID);
				}
			}

			return circuitIDList;
		}

		/// <summary>配電盤への負荷回路の増減を申請する</summary>
		/// <param name="circuitRows">挿入したい配電盤の回路の行</param>
		/// <returns>挿入された場所のインデックス</returns>
		public int AddChildCircuit(List<ElectricBoardManagementTableRow> circuitRows)
		{
			int boardCount = 0;
			// With -1 the helper returns Count, so new circuits are appended at the end. The count
			// argument receives the number of existing circuits, and that number is returned as
			// the new circuit's position.
			int insertIndex = GetRowInsertIndexByCircuitInsertIndex(-1, ref boardCount);
			if (insertIndex == -1)
			{
				return -1;
			}

			boardTableRows.InsertRange(insertIndex, circuitRows);
			return boardCount;
		}

		/// <summary>配電盤への負荷回路の増減を申請する</summary>
		/// <param name="circuitID">挿入したい配電盤の回路の設備ID</param>
		/// <returns>挿入された場所のインデックス</returns>
		public int AddChildCircuit(uint circuitID)
		{
			int boardCount = 0;
			int insertIndex = GetRowInsertIndexByCircuitInsertIndex(-1, ref boardCount);
			if (insertIndex == -1)
			{
				return -1;
			}

			// The bool from InsertNewCircuitRow is not checked, so the count is returned even if
			// the CircuitNumber item was missing.
			InsertNewCircuitRow(insertIndex, circuitID);
			return boardCount;
		}

		/// <summary>指定した配電板の指定した位置に指定した行を挿入する</summary>
		/// <param name="insertIndex">挿入したい配電盤の回路の配電盤挿入箇所番号</param>
		/// <param name="circuitRows">挿入したい配電盤の回路の行</param>
		/// <returns>成否</returns>
		public bool InsertChildCircuit(int insertIndex, List<ElectricBoardManagementTableRow> circuitRows)
		{
			int rowInsertIndex;
            int boardCount;
            boardCount = 0;
			// The rows go in front of circuit row number insertIndex (0-based), or at the end if
			// insertIndex is past the last circuit.
			rowInsertIndex = GetRowInsertIndexByCircuitInsertIndex(insertIndex, ref boardCount);
			if (rowInsertIndex == -1)
			{
				return false;
			}

			boardTableRows.InsertRange(rowInsertIndex, circuitRows);
			return true;
		}

		/// <summary>指定した配電板の指定した位置に指定した行を挿入する</summary>
		/// <param name="insertIndex">挿入したい配電盤の回路の配電盤挿入箇所番号</param>
		/// <param name="circuitID">挿入したい配電盤の回路の設備ID</param>
		/// <returns>成否</returns>
		public bool InsertChildCircuit(int insertIndex, uint circuitID)
		{
			int rowInsertIndex;
            int boardCount;
            boardCount = 0;
			rowInsertIndex = GetRowInsertIndexByCircuitInsertIndex(insertIndex, ref boardCount);
			if (rowInsertIndex == -1)
			{
				return false;
			}

			InsertNewCircuitRow(rowInsertIndex, circuitID);
			return true;
		}

		/// <summary>指定した設備IDの回路行を削除する</summary>
		/// <param name="circuitID">削除したい配電盤の回路の設備ID</param>
		/// <param name="notDeleteRow">trueで設備削除でも行は削除しない、falseで普通の挙動。</param>
		/// <returns>削除した行群</returns>
		public List<ElectricBoardManagementTableRow> RemoveChildCircuit(uint circuitID, bool notDeleteRow)
		{
			int rowIndex;

			List<ElectricBoardManagementTableRow> removedRows = new List<ElectricBoardManagementTableRow>();

			rowIndex = IndexOfCircuitRow(circuitID);
			if (rowIndex != -1)
			{
				ElectricBoardManagementTableRow boardRow = boardTableRows[rowIndex];

				// With notDeleteRow true, the row stays and only its CircuitNumber cell is moved
				// into a detached row. Unlike RemoveChildBoard, the other cells of the row are not
				// checked.
				if (notDeleteRow)
				{
					ElectricBoardTypeSettingItemInfo typeItem = null;
					if (boardItem.BoardTypeSettingTypeInfo.TryGetItemInfo(ElectricBoardTypeSettingItemInfo.SystemItem.CircuitNumber, ref typeItem))
					{
						ElectricBoardManagementTableCell boardCell = null;
						if (boardRow.TryGetCell(typeItem.ItemId, ref boardCell))
						{
							ElectricBoardManagementTableRow newTableRow = new ElectricBoardManagementTableRow(boardManagementInfo, boardItem);
							newTableRow.SetCell(typeItem.ItemId, boardCell);

							removedRows.Add(newTableRow);

							// Cells.Remove drops the entry without calling RemoveCell, so the cell
							// object lives on in the returned row.
							boardRow.Cells.Remove(typeItem.ItemId);
						}
					}
				}
				else
				{
					// Otherwise the whole row is removed and returned as is.
					removedRows.Add(boardTableRows[rowIndex]);
					boardTableRows.RemoveAt(rowIndex);
				}
			}

			return removedRows;
		}

		/// <summary>指定した設備IDの配電盤行を削除する</summary>
		/// <param name="circuitID">挿入したい配電盤の回路の設備ID</param>
		/// <returns>削除した行群</returns>
		public List<ElectricBoardManagementTableRow> RemoveChildCircuit(uint circuitID)
		{
			return RemoveChildCircuit(circuitID, false);
		}

		/// <summary>指定した設備IDの負荷回路が使っている幹線配管の設備IDの場所を得る。</summary>
		/// <param name="circuitID">負荷回路の設備ID</param>
		/// <returns>見つかった場合、その行の番号、見つからない場合-1</returns>
		public int IndexOfCircuitRow(uint circuitID)
		{
			uint matchCircuitID = 0;
			for (int rowIndex = 0; rowIndex < boardTableRows.Count; ++rowIndex)
			{
				if (boardTableRows[rowIndex].TryGetCircuitID(ref matchCircuitID) && matchCircuitID == circuitID)
				{
					return rowIndex;
				}
			}
			return -1;
		}

		/// <summary>指定した負荷回路の設備IDの行を含んでいるか得る。</summary>
		/// <param name="circuitID">負荷回路の設備ID</param>
		/// <returns>含んでいる場合true、含んでいない場合false</returns>
		public bool ContainsCircuitRow(uint circuitID)
		{
			return (IndexOfCircuitRow(circuitID) != -1);
		}

		#endregion

		#region Public メソッド（行の単語情報の更新系）

		/// <summary>所有している単語表と配電盤情報の対応行と対応セルを正しい内容に差し替える。</summary>
		/// <param name="beforeBoardTypeInfo">元の配電盤情報</param>
		/// <param name="afterBoardTypeInfo">設定したい配電盤情報</param>
		public void ReplaceTableOfNewTypeInfo(ElectricBoardTypeSettingTypeInfo beforeBoardTypeInfo, ElectricBoardTypeSettingTypeInfo afterBoardTypeInfo)
		{
			// If either type info is null the table is left untouched.
			if (beforeBoardTypeInfo != null && afterBoardTypeInfo != null)
			{
				// With the same TypeId, every cell known to the old type keeps its item ID; only
				// cells whose item is missing from the old type are dropped.
				bool isSameType = (beforeBoardTypeInfo.TypeId == afterBoardTypeInfo.TypeId);
				List<ElectricBoardManagementTableRow> swapTableRowList = new List<ElectricBoardManagementTableRow>();

                ElectricBoardManagementTableCell cell;
                ElectricBoardTypeSettingItemInfo targetItem = null;
                string itemTitle;

                uint deleteTypeID;

				// Rows are read through this.boardItem.BoardManagementTable but written back into
				// this table's list at the end. Each source row gets a new row in the same
				// position, even if no cell carries over.
				foreach (ElectricBoardManagementTableRow currentRow in this.boardItem.BoardManagementTable.boardTableRows)
				{
					ElectricBoardManagementTableRow tableRow = new ElectricBoardManagementTableRow(boardManagementInfo, this.boardItem);

					foreach (ElectricBoardManagementTableCell currentCell in currentRow.Cells.Values)
					{
						cell = currentCell;

						targetItem = null;
						if (beforeBoardTypeInfo.TryGetItemInfo(cell.BoardTypeItemID, ref targetItem))
						{
							// A cell whose item ID is unknown to the old type skips all branches
							// and is dropped.
							if (isSameType)
							{
								tableRow.SetCell(targetItem.ItemId, cell);
							}
							else if (targetItem.ItemType != ElectricBoardTypeSettingItemInfo.SystemItem.Normal)
							{
								ElectricBoardTypeSettingItemInfo typeItem = null;
								if (afterBoardTypeInfo.TryGetItemInfo(targetItem.ItemType, ref typeItem))
								{
									// System items are matched by ItemType rather than ID. If the
									// new type is not a switch board, a LoadName cell becomes
									// plain text from cell.ToString(), because such a table has no
									// board rows; the other system cells are re-keyed to the new
									// type's item.
									if (!afterBoardTypeInfo.IsSwitchBoardType && targetItem.ItemType == ElectricBoardTypeSettingItemInfo.SystemItem.LoadName)
									{
										tableRow.SetCellText(typeItem.ItemId, cell.ToString());
									}
									else
									{
										tableRow.SetCell(typeItem.ItemId, cell);
									}
								}
							}
							else
							{
								// Normal items are matched by title. A cell whose title is missing
								// from the new type is dropped.
								itemTitle = "";
								if (beforeBoardTypeInfo.TryGetItemTitle(cell.BoardTypeItemID, ref itemTitle))
								{
									uint boardTypeID = 0;
									if (afterBoardTypeInfo.TryGetItemID(itemTitle, ref boardTypeID))
									{
										tableRow.SetCell(boardTypeID, cell);
									}
								}
							}
						}
					}

					swapTableRowList.Add(tableRow);
				}

				#region 不要になったセルを削除する

				if (swapTableRowList != null)
				{
					targetItem = null;

					if (beforeBoardTypeInfo.TryGetItemInfo(ElectricBoardTypeSettingItemInfo.SystemItem.LoadName, ref targetItem))
					{
						// The old LoadName cells are removed from the old rows when the new type
						// is not a switch board or has no LoadName item; removeItem false is
						// passed.
						if (!afterBoardTypeInfo.IsSwitchBoardType || !afterBoardTypeInfo.ContainsItem(ElectricBoardTypeSettingItemInfo.SystemItem.LoadName))
						{
							foreach (ElectricBoardManagementTableRow rowItem in boardItem.BoardManagementTable.boardTableRows)
							{
								deleteTypeID = targetItem.ItemId;
								rowItem.RemoveCell(deleteTypeID, false);
							}
						}
					}

					// The same removal applies to old MainLineNumber and CircuitNumber cells when
					// the new type lacks that item; targetItem is reused from the lookup above.
					if (beforeBoardTypeInfo.TryGetItemInfo(ElectricBoardTypeSettingItemInfo.SystemItem.MainLineNumber, ref targetItem) && !afterBoardTypeInfo.ContainsItem(ElectricBoardTypeSettingItemInfo.SystemItem.MainLineNumber))
					{
						foreach (ElectricBoardManagementTableRow rowItem in boardItem.BoardManagementTable.boardTableRows)
						{
							deleteTypeID = targetItem.ItemId;
							rowItem.RemoveCell(deleteTypeID, false);
						}
					}
					if (beforeBoardTypeInfo.TryGetItemInfo(ElectricBoardTypeSettingItemInfo.SystemItem.CircuitNumber, ref targetItem) && !afterBoardTypeInfo.ContainsItem(ElectricBoardTypeSettingItemInfo.SystemItem.CircuitNumber))
					{
						foreach (ElectricBoardManagementTableRow rowItem in boardItem.BoardManagementTable.boardTableRows)
						{
							deleteTypeID = targetItem.ItemId;
							rowItem.RemoveCell(deleteTypeID, false);
						}
					}

					// Only after the cleanup does this table's list switch to the rebuilt rows.
					boardTableRows.Clear();
					boardTableRows.AddRange(swapTableRowList);
				}

				#endregion
			}
		}

		#endregion

        #region Public メソッド（必要のない行を数える系）

		/// <summary>テーブル内容の最後部にどれだけ無駄な空行があるかカウントする。</summary>
        /// <returns>冗長な空行の数</returns>
		public int CountExtraRows()
		{
			int extraRowsCount = 0;
			// Counts from the bottom up and stops at the first non-empty row. Rows [A, empty,
			// empty] give 2, and an all-empty table gives Count.
			for (int index = boardTableRows.Count - 1; 0 <= index ; index--)
			{
                ElectricBoardManagementTableRow currentRow = boardTableRows[index];
                if (!currentRow.IsEmpty())
                {
                    break;
                }

                ++extraRowsCount;
			}
			return extraRowsCount;
		}

        #endregion		

		#region Public メソッド（ローディング系）

		/// <summary>指定したアクセスキー情報から表情報を読み出す。</summary>
		/// <param name="reader">アクセスキー情報</param>
		/// <param name="key">アクセスキーの頭文字</param>
		public void Read(DictionaryReader reader, string key)
		{
			int count = 0;
			// count starts at 0 and is passed by ref, so the loop runs only as many times as the
			// value left there. The rows read are appended to any rows already in the list.
			reader.ReadInt32(key + "RowCount", ref count);
			for (int index = 0; index < count; ++index)
			{
				ElectricBoardManagementTableRow newRow = new ElectricBoardManagementTableRow(boardManagementInfo, boardItem);
				// Each row reads under its own prefix key + "Row." + index + "."; Write must use
				// the same layout for a round trip.
				newRow.Read(reader, key + "Row." + index + ".");
				boardTableRows.Add(newRow);
			}
		}

		/// <summary>指定したアクセスキー情報へ表情報を書き込む。</summary>
		/// <param name="writer">アクセスキー情報</param>
		/// <param name="key">アクセスキーの頭文字</param>
		public void Write(DictionaryWriter writer, string key)
		{
			// The row count is written first, under the key Read looks up before reading any row.
			writer.WriteInt32(key + "RowCount", boardTableRows.Count);
			int index = 0;
            foreach (ElectricBoardManagementTableRow rowItem in boardTableRows)
			{
				rowItem.Write(writer, key + "Row." + index + ".");
				++index;
			}
		}

		#endregion

		#region Public メソッド（クローン）

		/// <summary>指定した分電盤帳票が持つ表情報をクローンする。</summary>
		/// <param name="source">これから分電盤帳票表をコピーしたい表</param>
		public void Copy(ElectricBoardManagementTable source)
		{
            // Existing rows are discarded first, so the result mirrors source exactly.
            boardTableRows.Clear();

            ElectricBoardManagementTableRow newBoardRow;
            ElectricBoardManagementInfoBoardItem currentBoardItem;
            foreach (ElectricBoardManagementTableRow tableRow in source.boardTableRows)
			{
                currentBoardItem = this.boardItem;
				// New rows are bound to this table's info and board item, not the source's, and
				// take their content through the row's Copy.
				newBoardRow = new ElectricBoardManagementTableRow(boardManagementInfo, currentBoardItem);
				newBoardRow.Copy(tableRow);
				boardTableRows.Add(newBoardRow);
			}
		}

		/// <summary>指定した分電盤帳票が持つ表情報のクローンを作る。</summary>
		/// <returns>クローン表</returns>
		public ElectricBoardManagementTable Clone(ElectricBoardManagementInfo boardManagementInfo, ElectricBoardManagementInfoBoardItem boardItem)
		{
			// The clone belongs to the given info and board item, and then takes this table's rows
			// through Copy.
			ElectricBoardManagementTable boardRecord = new ElectricBoardManagementTable(boardManagementInfo, boardItem);
			boardRecord.Copy(this);
			return boardRecord;
		}

		#endregion

		#region System.Object のオーバーライド

		/// <summary>指定したオブジェクトと等しいか判別する。</summary>
		/// <param name="obj">指定するオブジェクト</param>
		/// <returns>指定したオブジェクトが等しい場合true、などでない場合false</returns>
		public override bool Equals(object obj)
		{
			ElectricBoardManagementTable anotherBoardRecord = obj as ElectricBoardManagementTable;
			if (anotherBoardRecord == null)
			{
				return false;
			}

			// Tables are equal only when they have the same number of rows and each row equals the
			// row at the same index; the owning board is not compared.
			if (boardTableRows.Count != anotherBoardRecord.boardTableRows.Count)
			{
				return false;
			}

			for (int i = 0; i < boardTableRows.Count; ++i)
			{
				if (!boardTableRows[i].Equals(anotherBoardRecord.boardTableRows[i]))
				{
					return false;
				}
			}

			return true;
		}
		#endregion
	}
}
