/*
 * Keeps the ordered rows of one board's secondary table and keeps the parent links in the shared
 * board model in step with that order. A row can carry a main-line ID, a board ID, a circuit ID,
 * or both a main-line and a board ID at once. On switch-board tables, a main-line row opens a
 * segment, and the board rows that follow it belong to that main line until the next main-line
 * row. Distribution-board tables hold circuit rows instead. The private index helpers turn a
 * logical position, such as "the second board of main line M", into a row index for the public add
 * and insert methods. Move, remove and translate first run an Enabled check on a simulated copy of
 * the rows, then change the real list and refresh ParentMainLineID or ParentBoardID on the
 * referenced items.
 */
using System;
using System.Collections.Generic;
using ValleLia.Math;

namespace ValleLia.Tools
{
	/// <summary>
	/// Only the row list is serialized; the two reference fields below are marked NonSerialized and
	/// are set only through the constructor.
	/// </summary>
	[Serializable]
	public class ElectricBoardManagementSecondaryTable
	{
		/// <summary>
		/// Shared model used to look up main-line, board and circuit items by ID; it is also handed
		/// to every new row.
		/// </summary>
		[NonSerialized]
		private ElectricBoardManagementInfo boardManagementInfo;

		/// <summary>
		/// Board that owns this table; its type flags choose between main-line/board behaviour and
		/// circuit behaviour, and its type setting info supplies the item IDs used as cell keys.
		/// </summary>
		[NonSerialized]
		private ElectricBoardManagementInfoBoardItem boardItem;

		/// <summary>
		/// Rows in display order. Kinds are not exclusive: a combined row answers both
		/// TryGetMainLineID and TryGetBoardID.
		/// </summary>
		private List<ElectricBoardManagementSecondaryTableRow> boardTableRows;

		public uint BoardID
		{
			get
			{
				return boardItem.ID;
			}
		}

		public ElectricBoardManagementInfoBoardItem BoardItem
		{
			get
			{
				return boardItem;
			}
		}

		/// <summary>
		/// Returns the live list itself, so changes made through it skip the Enabled checks and the
		/// parent refresh.
		/// </summary>
		public List<ElectricBoardManagementSecondaryTableRow> Rows
		{
			get
			{
				return boardTableRows;
			}
		}

		public ElectricBoardManagementSecondaryTable(ElectricBoardManagementInfo boardManagementInfo, ElectricBoardManagementInfoBoardItem boardItem)
		{
			boardTableRows = new List<ElectricBoardManagementSecondaryTableRow>();
			this.boardManagementInfo = boardManagementInfo;
			this.boardItem = boardItem;
		}

		/// <summary>
		/// Asks for the row just past the end of the main line's segment and reports through
		/// boardCount how many boards the segment holds.
		/// </summary>
		private int GetRowInsertIndexByBoardAddIndex(uint mainLineID, ref int boardCount)
		{
			return GetRowInsertIndexByBoardInsertIndex(mainLineID, -1, ref boardCount);
		}

		/// <summary>
		/// Returns the row index at which a board should go to become board number boardInsertIndex
		/// (0-based) under mainLineID. A negative index, or one past the count, gives the segment
		/// end, which is the next main-line row or Count. A main-line row that also carries a board
		/// counts as that segment's first board. Example: rows [M1, B10, B11, M2], target M1, index
		/// 1: M1 opens the segment, B10 makes the count 1, B11 makes it 2 and 1 &lt; 2, so the
		/// result is 2. With index -1 the scan reaches M2 and returns 3 with boardCount 2. The
		/// result is -1 for non-switch boards or when the main line is absent.
		/// </summary>
		private int GetRowInsertIndexByBoardInsertIndex(uint mainLineID, int boardInsertIndex, ref int boardCount)
		{
			boardCount = 0;
			if (!boardItem.IsSwitchBoardType)
			{
				return -1;
			}
			uint id = 0u;
			uint boardID = 0u;
			int mainLineRow = -1;
			for (int i = 0; i < boardTableRows.Count; i++)
			{
				// A different main-line row met after the target's row closes the segment, so its
				// index is the end-of-segment position.
				if (boardTableRows[i].TryGetMainLineID(ref id))
				{
					if (id == mainLineID)
					{
						mainLineRow = i;
					}
					else if (mainLineRow >= 0)
					{
						return i;
					}
				}
				// Boards are counted only after the target main-line row has been seen. The check
				// runs after the main-line check, so a combined row is counted on the same pass
				// that opens the segment.
				if (boardTableRows[i].TryGetBoardID(ref boardID) && mainLineRow >= 0)
				{
					int boardsSoFar = ++boardCount;
					if (boardInsertIndex >= 0 && boardInsertIndex < boardsSoFar)
					{
						return i;
					}
				}
			}
			// The target was found and its segment runs to the end of the table, so new rows are
			// appended.
			if (mainLineRow != -1)
			{
				return boardTableRows.Count;
			}
			return -1;
		}

		private int GetRowInsertIndexByBoardInsertIndex(uint mainLineID, int boardInsertIndex)
		{
			int boardCount = 0;
			return GetRowInsertIndexByBoardInsertIndex(mainLineID, boardInsertIndex, ref boardCount);
		}

		/// <summary>
		/// Gives Count, the position after every row, together with the total number of main-line
		/// rows.
		/// </summary>
		private int GetRowInsertIndexByMainLineAddIndex(ref int mainLineCount)
		{
			return GetRowInsertIndexByMainLineInsertIndex(-1, ref mainLineCount);
		}

		/// <summary>
		/// Returns the index of the main-line row that is number mainLineInsertIndex (0-based), so
		/// a new main line is inserted just before it. Any other index gives Count. Example: rows
		/// [M1, B, M2, B] with index 1: M1 makes the count 1, M2 makes it 2 and 1 &lt; 2, so the
		/// result is 2. Non-switch boards give -1 with a count of 0.
		/// </summary>
		private int GetRowInsertIndexByMainLineInsertIndex(int mainLineInsertIndex, ref int mainLineCount)
		{
			mainLineCount = 0;
			if (!boardItem.IsSwitchBoardType)
			{
				return -1;
			}
			uint mainLineID = 0u;
			int row = 0;
			while (true)
			{
				if (row < boardTableRows.Count)
				{
					if (boardTableRows[row].TryGetMainLineID(ref mainLineID))
					{
						int mainLinesSoFar = ++mainLineCount;
						if (mainLineInsertIndex >= 0 && mainLineInsertIndex < mainLinesSoFar)
						{
							break;
						}
					}
					row++;
					continue;
				}
				return boardTableRows.Count;
			}
			return row;
		}

		private int GetRowInsertIndexByMainLineInsertIndex(int mainLineInsertIndex)
		{
			int mainLineCount = 0;
			return GetRowInsertIndexByMainLineInsertIndex(mainLineInsertIndex, ref mainLineCount);
		}

		/// <summary>
		/// Gives Count together with the number of circuit rows.
		/// </summary>
		private int GetRowInsertIndexByCircuitAddIndex(ref int circuitCount)
		{
			return GetRowInsertIndexByCircuitInsertIndex(-1, ref circuitCount);
		}

		/// <summary>
		/// Works like the main-line version but counts circuit rows and is limited to distribution
		/// boards. Example: [C1, C2, C3] with index 0 gives 0, and index 5 gives 3.
		/// </summary>
		private int GetRowInsertIndexByCircuitInsertIndex(int circuitInsertIndex, ref int circuitCount)
		{
			circuitCount = 0;
			if (!boardItem.IsDistributionBoardType)
			{
				return -1;
			}
			uint circuitID = 0u;
			int row = 0;
			while (true)
			{
				if (row < boardTableRows.Count)
				{
					if (boardTableRows[row].TryGetCircuitID(ref circuitID))
					{
						int circuitsSoFar = ++circuitCount;
						if (circuitInsertIndex >= 0 && circuitInsertIndex < circuitsSoFar)
						{
							break;
						}
					}
					row++;
					continue;
				}
				return boardTableRows.Count;
			}
			return row;
		}

		private int GetRowInsertIndexByCircuitInsertIndex(int circuitInsertIndex)
		{
			int circuitCount = 0;
			return GetRowInsertIndexByCircuitInsertIndex(circuitInsertIndex, ref circuitCount);
		}

		/// <summary>
		/// Returns false without changing the table when the board type defines no LoadName item.
		/// The row is inserted before its board cell is set under that item's ID.
		/// </summary>
		private bool InsertNewBoardRow(int insertIndex, uint boardID)
		{
			ElectricBoardManagementSecondaryTableRow electricBoardManagementSecondaryTableRow = new ElectricBoardManagementSecondaryTableRow(boardManagementInfo, boardItem);
			ElectricBoardTypeSettingSecondaryItemInfo itemInfo = null;
			if (!boardItem.BoardTypeSettingTypeInfo.TryGetSecondaryItemInfo(ElectricBoardTypeSettingSecondaryItemType.LoadName, ref itemInfo))
			{
				return false;
			}
			boardTableRows.Insert(insertIndex, electricBoardManagementSecondaryTableRow);
			electricBoardManagementSecondaryTableRow.SetCellBoard(itemInfo.ItemId, boardID);
			return true;
		}

		/// <summary>
		/// Builds a main-line row whose cell is keyed by the type's MainLineNumber item. Nothing is
		/// inserted when the type info or that item is missing.
		/// </summary>
		private bool InsertNewMainLineRow(int insertIndex, uint mainLineID)
		{
			ElectricBoardTypeSettingTypeInfo boardTypeSettingTypeInfo = boardItem.BoardTypeSettingTypeInfo;
			if (boardTypeSettingTypeInfo == null)
			{
				return false;
			}
			ElectricBoardManagementSecondaryTableRow electricBoardManagementSecondaryTableRow = new ElectricBoardManagementSecondaryTableRow(boardManagementInfo, boardItem);
			ElectricBoardTypeSettingSecondaryItemInfo itemInfo = null;
			if (!boardTypeSettingTypeInfo.TryGetSecondaryItemInfo(ElectricBoardTypeSettingSecondaryItemType.MainLineNumber, ref itemInfo))
			{
				return false;
			}
			boardTableRows.Insert(insertIndex, electricBoardManagementSecondaryTableRow);
			electricBoardManagementSecondaryTableRow.SetCellMainLine(itemInfo.ItemId, mainLineID);
			return true;
		}

		/// <summary>
		/// Builds a circuit row whose cell is keyed by the CircuitNumber item. Nothing is inserted
		/// when the type info or that item is missing.
		/// </summary>
		private bool InsertNewCircuitRow(int insertIndex, uint circuitID)
		{
			ElectricBoardTypeSettingTypeInfo boardTypeSettingTypeInfo = boardItem.BoardTypeSettingTypeInfo;
			if (boardTypeSettingTypeInfo == null)
			{
				return false;
			}
			ElectricBoardManagementSecondaryTableRow electricBoardManagementSecondaryTableRow = new ElectricBoardManagementSecondaryTableRow(boardManagementInfo, boardItem);
			ElectricBoardTypeSettingSecondaryItemInfo itemInfo = null;
			if (!boardTypeSettingTypeInfo.TryGetSecondaryItemInfo(ElectricBoardTypeSettingSecondaryItemType.CircuitNumber, ref itemInfo))
			{
				return false;
			}
			boardTableRows.Insert(insertIndex, electricBoardManagementSecondaryTableRow);
			electricBoardManagementSecondaryTableRow.SetCellCircuit(itemInfo.ItemId, circuitID);
			return true;
		}

		/// <summary>
		/// Walks the rows in order and rewrites parent links from the row layout. Each main-line
		/// row points its item at this board and becomes the current parent. Board rows take the
		/// current parent, which is ActiveMainLineID until the first main-line row is seen. Circuit
		/// rows point at this board. Because a combined row is handled as a main line first, its
		/// own board gets that same main line as parent. IDs with no item in the model are skipped.
		/// </summary>
		internal void UpdateParentItemID()
		{
			uint parentMainLineID = boardManagementInfo.ActiveMainLineID;
			uint mainLineID = 0u;
			uint boardID = 0u;
			uint circuitID = 0u;
			foreach (ElectricBoardManagementSecondaryTableRow boardTableRow in boardTableRows)
			{
				if (boardTableRow.TryGetMainLineID(ref mainLineID))
				{
					ElectricBoardManagementInfoMainLineItem mainLineItem = boardManagementInfo.get_MainLineItem(mainLineID);
					if (mainLineItem != null)
					{
						mainLineItem.ParentBoardID = boardItem.ID;
					}
					parentMainLineID = mainLineID;
				}
				if (boardTableRow.TryGetBoardID(ref boardID))
				{
					ElectricBoardManagementInfoBoardItem childBoardItem = boardManagementInfo.get_BoardItem(boardID);
					if (childBoardItem != null)
					{
						childBoardItem.ParentMainLineID = parentMainLineID;
					}
				}
				if (boardTableRow.TryGetCircuitID(ref circuitID))
				{
					ElectricBoardManagementInfoCircuitItem circuitItem = boardManagementInfo.get_CircuitItem(circuitID);
					if (circuitItem != null)
					{
						circuitItem.ParentBoardID = boardItem.ID;
					}
				}
			}
		}

		/// <summary>
		/// Compares against the same fixed ID that EnabledRemoveRows uses when no main-line or
		/// board row would remain.
		/// </summary>
		internal bool IsRootBoardTable()
		{
			return boardItem.ID == 2147483648u;
		}

		/// <summary>
		/// Appends count empty rows and returns the index of the first new one, which is the old
		/// Count. Example: with 3 rows and count 2, rows 3 and 4 are added and 3 is returned. A
		/// count of zero or less adds nothing and still returns Count.
		/// </summary>
		public int AddRow(int count)
		{
			int count2 = boardTableRows.Count;
			if (count > 0)
			{
				int remaining = count;
				do
				{
					boardTableRows.Add(new ElectricBoardManagementSecondaryTableRow(boardManagementInfo, boardItem));
				}
				while (--remaining > 0);
			}
			return count2;
		}

		/// <summary>
		/// Each new row is inserted at the same index, so the count rows end up together starting
		/// at index. An index beyond Count makes List.Insert throw.
		/// </summary>
		public void InsertRow(int index, int count)
		{
			if (count > 0)
			{
				int remaining = count;
				do
				{
					boardTableRows.Insert(index, new ElectricBoardManagementSecondaryTableRow(boardManagementInfo, boardItem));
				}
				while (--remaining > 0);
			}
		}

		/// <summary>
		/// Moves rows only when EnabledMoveTarget accepts the result and the target lies in the
		/// table. Rows are removed from the end of a sorted copy of the indexes backwards, so
		/// earlier removals do not shift later ones.
		/// </summary>
		public bool Move(int[] indexes, int insertIndex)
		{
			// Working on a sorted clone leaves the caller's array in its order, and both the check
			// and the removal loop need ascending order. Example: rows r0..r5, indexes {4,1},
			// insertIndex 3. Removing r4 then r1 leaves [r0,r2,r3,r5] with shift -1, so [r1,r4]
			// goes in at 2, giving [r0,r2,r1,r4,r3,r5].
			indexes = (int[])indexes.Clone();
			Array.Sort(indexes);
			if (!EnabledMoveTarget(indexes, insertIndex) || insertIndex < 0 || boardTableRows.Count < insertIndex)
			{
				return false;
			}
			List<ElectricBoardManagementSecondaryTableRow> list = new List<ElectricBoardManagementSecondaryTableRow>();
			for (int i = 0; i < indexes.Length; i++)
			{
				int index = indexes[i];
				if (index >= 0 && index < boardTableRows.Count)
				{
					list.Add(boardTableRows[index]);
				}
			}
			int shift = 0;
			for (int j = indexes.Length - 1; j >= 0; j--)
			{
				boardTableRows.RemoveAt(indexes[j]);
				if (indexes[j] < insertIndex)
				{
					shift--;
				}
			}
			boardTableRows.InsertRange(shift + insertIndex, list);
			// After the move, board parents are recomputed top-down. The running value starts at
			// ActiveMainLineID and keeps whatever each row's TryGetParentMainLineID leaves in it,
			// and that value is assigned to each board row's item.
			uint activeMainLineID = boardManagementInfo.ActiveMainLineID;
			uint boardID = 0u;
			foreach (ElectricBoardManagementSecondaryTableRow boardTableRow in boardTableRows)
			{
				boardTableRow.TryGetParentMainLineID(ref activeMainLineID);
				if (boardTableRow.TryGetBoardID(ref boardID))
				{
					ElectricBoardManagementInfoBoardItem childBoardItem = boardManagementInfo.get_BoardItem(boardID);
					if (childBoardItem != null)
					{
						childBoardItem.ParentMainLineID = activeMainLineID;
					}
				}
			}
			return true;
		}

		/// <summary>
		/// Simulates the move on a copy of the rows and allows it only if, in the result, the first
		/// row that is a main-line or board row is a main-line row. Board rows must not come before
		/// every main line. A combined row counts as a main line. Out-of-range indexes are ignored.
		/// If the shifted insert position falls outside the copy, the moved rows are left out of
		/// the simulation. A table with no main-line or board rows passes. Indexes must be
		/// ascending for the backward removal to hit the intended rows.
		/// </summary>
		public bool EnabledMoveTarget(int[] indexes, int insertIndex)
		{
			List<ElectricBoardManagementSecondaryTableRow> list = new List<ElectricBoardManagementSecondaryTableRow>();
			list.AddRange(boardTableRows);
			List<ElectricBoardManagementSecondaryTableRow> movedRows = new List<ElectricBoardManagementSecondaryTableRow>();
			for (int i = 0; i < indexes.Length; i++)
			{
				int index = indexes[i];
				if (index >= 0 && index < list.Count)
				{
					movedRows.Add(list[index]);
				}
			}
			int shift = 0;
			for (int j = indexes.Length - 1; j >= 0; j--)
			{
				int index = indexes[j];
				if (index >= 0 && index < list.Count)
				{
					list.RemoveAt(index);
					if (index < insertIndex)
					{
						shift--;
					}
				}
			}
			insertIndex += shift;
			if (insertIndex >= 0 && insertIndex <= list.Count)
			{
				list.InsertRange(insertIndex, movedRows);
			}
			uint mainLineID = 0u;
			uint boardID = 0u;
			foreach (ElectricBoardManagementSecondaryTableRow item in list)
			{
				if (!item.TryGetMainLineID(ref mainLineID))
				{
					if (!item.TryGetBoardID(ref boardID))
					{
						continue;
					}
					return false;
				}
				break;
			}
			return true;
		}

		/// <summary>
		/// After the check, rows are removed from the highest index down so earlier removals do not
		/// shift later targets. Within each row, every cell except the main-line cell is removed
		/// first and the main-line cell last, with removeItem passed on to RemoveCell. Keys are
		/// first copied into a list because the Cells collection cannot be changed while it is
		/// enumerated.
		/// </summary>
		public bool RemoveRows(int[] indexes, bool removeItem)
		{
			if (!EnabledRemoveRows(indexes))
			{
				return false;
			}
			List<int> list = new List<int>();
			for (int i = 0; i < indexes.Length; i++)
			{
				list.Add(indexes[i]);
			}
			list.Sort();
			list.Reverse();
			foreach (int item in list)
			{
				ElectricBoardManagementSecondaryTableRow electricBoardManagementSecondaryTableRow = boardTableRows[item];
				List<uint> otherCellKeys = new List<uint>();
				uint key = 0u;
				foreach (uint key2 in electricBoardManagementSecondaryTableRow.Cells.Keys)
				{
					ElectricBoardManagementSecondaryTableCell cell = null;
					if (electricBoardManagementSecondaryTableRow.TryGetCell(key2, ref cell) && cell is ElectricBoardManagementSecondaryTableMainLineItemCell)
					{
						key = key2;
					}
					else
					{
						otherCellKeys.Add(key2);
					}
				}
				foreach (uint item2 in otherCellKeys)
				{
					electricBoardManagementSecondaryTableRow.RemoveCell(item2, removeItem);
				}
				if (key != 0)
				{
					electricBoardManagementSecondaryTableRow.RemoveCell(key, removeItem);
				}
				boardTableRows.RemoveAt(item);
			}
			return true;
		}

		/// <summary>
		/// Simulates the removal on a copy, from the highest index down, and then applies the rule
		/// used by EnabledMoveTarget: the first remaining main-line or board row must be a
		/// main-line row. Example: [M1, B1, B2] after removing index 0 leaves B1 first, so the
		/// result is false. If neither kind remains, the result is false only for the board whose
		/// ID matches IsRootBoardTable. An index outside the table makes RemoveAt throw.
		/// </summary>
		public bool EnabledRemoveRows(int[] indexes)
		{
			List<int> list = new List<int>();
			for (int i = 0; i < indexes.Length; i++)
			{
				list.Add(indexes[i]);
			}
			list.Sort();
			list.Reverse();
			List<ElectricBoardManagementSecondaryTableRow> remainingRows = new List<ElectricBoardManagementSecondaryTableRow>();
			remainingRows.AddRange(boardTableRows);
			foreach (int item in list)
			{
				remainingRows.RemoveAt(item);
			}
			uint mainLineID = 0u;
			uint boardID = 0u;
			foreach (ElectricBoardManagementSecondaryTableRow item2 in remainingRows)
			{
				if (!item2.TryGetMainLineID(ref mainLineID))
				{
					if (!item2.TryGetBoardID(ref boardID))
					{
						continue;
					}
					return false;
				}
				return true;
			}
			if (boardItem.ID == 2147483648u)
			{
				return false;
			}
			return true;
		}

		/// <summary>
		/// Removes every row through RemoveRows, so Clear can return false when the same rules
		/// refuse it. That includes an already empty table on the board IsRootBoardTable matches.
		/// </summary>
		public bool Clear(bool removeItem)
		{
			List<int> list = new List<int>();
			for (int i = 0; i < boardTableRows.Count; i++)
			{
				list.Add(i);
			}
			return RemoveRows(list.ToArray(), removeItem);
		}

		/// <summary>
		/// Moves rows into another board's table. Rows are taken out from the highest index down
		/// and then reversed, so they keep their top-to-bottom order. Each row is cloned for the
		/// target board and appended to the end of its table. A null clone is dropped from both
		/// tables. Both tables then rebuild their parent links.
		/// </summary>
		public bool TranslateRows(int[] indexes, uint boardID, ref string errorMessage)
		{
			if (!EnabledTranslateRows(indexes, boardID, ref errorMessage))
			{
				return false;
			}
			// This local boardItem is the target board and hides the field. UpdateParentItemID
			// below still works on the field, which is this table's own board.
			ElectricBoardManagementInfoBoardItem boardItem = boardManagementInfo.get_BoardItem(boardID);
			if (boardItem == null)
			{
				return false;
			}
			List<int> list = new List<int>();
			for (int i = 0; i < indexes.Length; i++)
			{
				list.Add(indexes[i]);
			}
			list.Sort();
			List<ElectricBoardManagementSecondaryTableRow> movedRows = new List<ElectricBoardManagementSecondaryTableRow>();
			for (int j = list.Count - 1; j >= 0; j--)
			{
				movedRows.Add(boardTableRows[list[j]]);
				boardTableRows.RemoveAt(list[j]);
			}
			movedRows.Reverse();
			foreach (ElectricBoardManagementSecondaryTableRow item in movedRows)
			{
				ElectricBoardManagementSecondaryTableRow electricBoardManagementSecondaryTableRow = item.CloneForOtherBoard(boardID);
				if (electricBoardManagementSecondaryTableRow != null)
				{
					boardItem.BoardManagementSecondaryTable.boardTableRows.Add(electricBoardManagementSecondaryTableRow);
				}
			}
			UpdateParentItemID();
			boardItem.BoardManagementSecondaryTable.UpdateParentItemID();
			return true;
		}

		public bool TranslateRows(int[] indexes, uint boardID)
		{
			string errorMessage = null;
			return TranslateRows(indexes, boardID, ref errorMessage);
		}

		/// <summary>
		/// errorMessage is reset to "" first, so a false result for an unknown target board leaves
		/// it empty. The other two refusals set the messages below.
		/// </summary>
		public bool EnabledTranslateRows(int[] indexes, uint boardID, ref string errorMessage)
		{
			errorMessage = "";
			if (!EnabledRemoveRows(indexes))
			{
				errorMessage = "幹線に盤が繋がる状態が維持できないため、移動できません。";
				return false;
			}
			ElectricBoardManagementInfoBoardItem boardItem = boardManagementInfo.get_BoardItem(boardID);
			if (boardItem == null)
			{
				return false;
			}
			// Rows can move only between two tables whose boards agree on being distribution
			// boards.
			if ((byte)(this.boardItem.IsDistributionBoardType ? 1 : 0) != (boardItem.IsDistributionBoardType ? 1 : 0))
			{
				errorMessage = "幹線番号が設定された盤表と回路番号が設定された盤表の間で行の移動はできません。";
				return false;
			}
			List<int> list = new List<int>();
			for (int i = 0; i < indexes.Length; i++)
			{
				list.Add(indexes[i]);
			}
			list.Sort();
			// Models the target after the move: its current rows followed by the moved rows in
			// ascending order. The move is refused if the first main-line or board row in that
			// sequence is a board row.
			List<ElectricBoardManagementSecondaryTableRow> combinedRows = new List<ElectricBoardManagementSecondaryTableRow>();
			combinedRows.AddRange(boardItem.BoardManagementSecondaryTable.boardTableRows);
			foreach (int item in list)
			{
				combinedRows.Add(boardTableRows[item]);
			}
			uint mainLineID = 0u;
			uint childBoardID = 0u;
			foreach (ElectricBoardManagementSecondaryTableRow item2 in combinedRows)
			{
				if (!item2.TryGetMainLineID(ref mainLineID))
				{
					if (!item2.TryGetBoardID(ref childBoardID))
					{
						continue;
					}
					return false;
				}
				break;
			}
			return true;
		}

		/// <summary>
		/// Returns the board IDs in mainLineID's segment, including a board on the main-line row
		/// itself. Example: [M1+B5, B6, M2, B7] for M1 gives [5, 6]. The list is empty for
		/// non-switch boards or when the main line is missing.
		/// </summary>
		public IList<uint> GetChildBoardIDs(uint mainLineID)
		{
			List<uint> list = new List<uint>();
			if (!boardItem.IsSwitchBoardType)
			{
				return list;
			}
			bool inSegment = false;
			uint mainLineID2 = 0u;
			uint mainLineID3 = 0u;
			uint boardID = 0u;
			foreach (ElectricBoardManagementSecondaryTableRow boardTableRow in boardTableRows)
			{
				if (!inSegment)
				{
					if (!boardTableRow.TryGetMainLineID(ref mainLineID2) || mainLineID2 != mainLineID)
					{
						continue;
					}
					inSegment = true;
				}
				// Collection stops at the first main-line row with a different ID. A row with the
				// same ID keeps collecting.
				if (boardTableRow.TryGetMainLineID(ref mainLineID3) && mainLineID3 != mainLineID)
				{
					break;
				}
				if (boardTableRow.TryGetBoardID(ref boardID))
				{
					list.Add(boardID);
				}
			}
			return list;
		}

		/// <summary>
		/// Appends the rows at the end of mainLineID's segment and returns the number of boards
		/// that segment held before, which is the board position of the first new row. Example:
		/// [M1, B, M2] for M1 inserts at row 2 and returns 1. The result is -1 for non-switch
		/// boards or an unknown main line.
		/// </summary>
		public int AddChildBoard(uint mainLineID, List<ElectricBoardManagementSecondaryTableRow> boardRows)
		{
			int boardCount = 0;
			int rowInsertIndexByBoardInsertIndex = GetRowInsertIndexByBoardInsertIndex(mainLineID, -1, ref boardCount);
			if (rowInsertIndexByBoardInsertIndex == -1)
			{
				return -1;
			}
			boardTableRows.InsertRange(rowInsertIndexByBoardInsertIndex, boardRows);
			return boardCount;
		}

		/// <summary>
		/// Works like the list overload, but builds a single board row through InsertNewBoardRow.
		/// </summary>
		public int AddChildBoard(uint mainLineID, uint boardID)
		{
			int boardCount = 0;
			int rowInsertIndexByBoardInsertIndex = GetRowInsertIndexByBoardInsertIndex(mainLineID, -1, ref boardCount);
			if (rowInsertIndexByBoardInsertIndex == -1)
			{
				return -1;
			}
			InsertNewBoardRow(rowInsertIndexByBoardInsertIndex, boardID);
			return boardCount;
		}

		/// <summary>
		/// insertIndex is a board position within the segment. A position past the last board means
		/// the segment end.
		/// </summary>
		public bool InsertChildBoard(uint mainLineID, int insertIndex, List<ElectricBoardManagementSecondaryTableRow> boardRows)
		{
			int boardCount = 0;
			int rowInsertIndexByBoardInsertIndex = GetRowInsertIndexByBoardInsertIndex(mainLineID, insertIndex, ref boardCount);
			if (rowInsertIndexByBoardInsertIndex == -1)
			{
				return false;
			}
			uint mainLineID2 = 0u;
			uint boardID = 0u;
			// The computed row is the main-line row itself only when that row carries a board that
			// matches the position. New rows then go directly after it, and a board row with the
			// main-line row's own board ID is also inserted at board position 2 through the uint
			// overload.
			if (rowInsertIndexByBoardInsertIndex < boardTableRows.Count && boardTableRows[rowInsertIndexByBoardInsertIndex].TryGetMainLineID(ref mainLineID2) && mainLineID2 == mainLineID)
			{
				boardTableRows.InsertRange(rowInsertIndexByBoardInsertIndex + 1, boardRows);
				if (boardTableRows[rowInsertIndexByBoardInsertIndex].TryGetBoardID(ref boardID))
				{
					InsertChildBoard(mainLineID, 2, boardID);
				}
			}
			else
			{
				boardTableRows.InsertRange(rowInsertIndexByBoardInsertIndex, boardRows);
			}
			return true;
		}

		public bool InsertChildBoard(uint mainLineID, int insertIndex, uint boardID)
		{
			int boardCount = 0;
			int rowInsertIndexByBoardInsertIndex = GetRowInsertIndexByBoardInsertIndex(mainLineID, insertIndex, ref boardCount);
			if (rowInsertIndexByBoardInsertIndex == -1)
			{
				return false;
			}
			uint mainLineID2 = 0u;
			uint boardID2 = 0u;
			if (rowInsertIndexByBoardInsertIndex < boardTableRows.Count && boardTableRows[rowInsertIndexByBoardInsertIndex].TryGetMainLineID(ref mainLineID2) && mainLineID2 == mainLineID)
			{
				InsertNewBoardRow(rowInsertIndexByBoardInsertIndex + 1, boardID);
				if (boardTableRows[rowInsertIndexByBoardInsertIndex].TryGetBoardID(ref boardID2))
				{
					InsertChildBoard(mainLineID, 2, boardID2);
				}
			}
			else
			{
				InsertNewBoardRow(rowInsertIndexByBoardInsertIndex, boardID);
			}
			return true;
		}

		/// <summary>
		/// Finds the first row holding boardID. If notDeleteRow is set or that row is also a
		/// main-line row, only its LoadName cell is moved into a new detached row that is returned,
		/// and the original row stays in place. Otherwise the whole row is removed and returned.
		/// The list is empty when the board is not found or there is no LoadName item or cell to
		/// detach.
		/// </summary>
		public List<ElectricBoardManagementSecondaryTableRow> RemoveChildBoard(uint boardID, bool notDeleteRow)
		{
			List<ElectricBoardManagementSecondaryTableRow> list = new List<ElectricBoardManagementSecondaryTableRow>();
			int rowIndex = IndexOfBoardRow(boardID);
			uint mainLineID = 0u;
			if (rowIndex != -1)
			{
				ElectricBoardManagementSecondaryTableRow electricBoardManagementSecondaryTableRow = boardTableRows[rowIndex];
				if (notDeleteRow || electricBoardManagementSecondaryTableRow.TryGetMainLineID(ref mainLineID))
				{
					ElectricBoardTypeSettingSecondaryItemInfo itemInfo = null;
					if (boardItem.BoardTypeSettingTypeInfo.TryGetSecondaryItemInfo(ElectricBoardTypeSettingSecondaryItemType.LoadName, ref itemInfo))
					{
						ElectricBoardManagementSecondaryTableCell cell = null;
						if (electricBoardManagementSecondaryTableRow.TryGetCell(itemInfo.ItemId, ref cell))
						{
							ElectricBoardManagementSecondaryTableRow electricBoardManagementSecondaryTableRow2 = new ElectricBoardManagementSecondaryTableRow(boardManagementInfo, boardItem);
							electricBoardManagementSecondaryTableRow2.SetCell(itemInfo.ItemId, cell);
							list.Add(electricBoardManagementSecondaryTableRow2);
							electricBoardManagementSecondaryTableRow.Cells.Remove(itemInfo.ItemId);
						}
					}
				}
				else
				{
					list.Add(boardTableRows[rowIndex]);
					boardTableRows.RemoveAt(rowIndex);
				}
			}
			return list;
		}

		public List<ElectricBoardManagementSecondaryTableRow> RemoveChildBoard(uint boardID)
		{
			return RemoveChildBoard(boardID, false);
		}

		/// <summary>
		/// Returns the first row whose board ID matches, or -1.
		/// </summary>
		public int IndexOfBoardRow(uint boardID)
		{
			uint boardID2 = 0u;
			int index = 0;
			while (true)
			{
				if (index < boardTableRows.Count)
				{
					if (!boardTableRows[index].TryGetBoardID(ref boardID2) || boardID2 != boardID)
					{
						index++;
						continue;
					}
					break;
				}
				return -1;
			}
			return index;
		}

		public bool ContainsBoardRow(uint boardID)
		{
			return (uint)((IndexOfBoardRow(boardID) != -1) ? 1 : 0) != 0;
		}

		/// <summary>
		/// Lists every main-line ID in row order, or an empty list for non-switch boards.
		/// </summary>
		public IList<uint> GetChildMainLineIDs()
		{
			List<uint> list = new List<uint>();
			if (!boardItem.IsSwitchBoardType)
			{
				return list;
			}
			uint mainLineID = 0u;
			foreach (ElectricBoardManagementSecondaryTableRow boardTableRow in boardTableRows)
			{
				if (boardTableRow.TryGetMainLineID(ref mainLineID))
				{
					list.Add(mainLineID);
				}
			}
			return list;
		}

		/// <summary>
		/// Matches on the Name of each main line's item in the model and returns the first hit. id
		/// is unchanged when the result is false.
		/// </summary>
		public bool TryGetChildMainLineID(string name, ref uint id)
		{
			if (!boardItem.IsSwitchBoardType)
			{
				return false;
			}
			uint mainLineID = 0u;
			foreach (ElectricBoardManagementSecondaryTableRow boardTableRow in boardTableRows)
			{
				if (boardTableRow.TryGetMainLineID(ref mainLineID))
				{
					ElectricBoardManagementInfoMainLineItem itemInfo = null;
					if (boardManagementInfo.TryGetMainLineItem(mainLineID, ref itemInfo) && itemInfo.Name == name)
					{
						id = mainLineID;
						return true;
					}
				}
			}
			return false;
		}

		/// <summary>
		/// Appends at the end of the table and returns the number of main lines that were there
		/// before, or -1 on non-switch boards.
		/// </summary>
		public int AddChildMainLine(List<ElectricBoardManagementSecondaryTableRow> mainLineRows)
		{
			int mainLineCount = 0;
			int rowInsertIndexByMainLineInsertIndex = GetRowInsertIndexByMainLineInsertIndex(-1, ref mainLineCount);
			if (rowInsertIndexByMainLineInsertIndex == -1)
			{
				return -1;
			}
			boardTableRows.InsertRange(rowInsertIndexByMainLineInsertIndex, mainLineRows);
			return mainLineCount;
		}

		public int AddChildMainLine(uint mainLineID)
		{
			int mainLineCount = 0;
			int rowInsertIndexByMainLineInsertIndex = GetRowInsertIndexByMainLineInsertIndex(-1, ref mainLineCount);
			if (rowInsertIndexByMainLineInsertIndex == -1)
			{
				return -1;
			}
			InsertNewMainLineRow(rowInsertIndexByMainLineInsertIndex, mainLineID);
			return mainLineCount;
		}

		/// <summary>
		/// Inserts before the main-line row at position insertIndex. Out-of-range positions append.
		/// </summary>
		public bool InsertChildMainLine(int insertIndex, List<ElectricBoardManagementSecondaryTableRow> mainLineRows)
		{
			int mainLineCount = 0;
			int rowInsertIndexByMainLineInsertIndex = GetRowInsertIndexByMainLineInsertIndex(insertIndex, ref mainLineCount);
			if (rowInsertIndexByMainLineInsertIndex == -1)
			{
				return false;
			}
			boardTableRows.InsertRange(rowInsertIndexByMainLineInsertIndex, mainLineRows);
			return true;
		}

		public bool InsertChildMainLine(int insertIndex, uint mainLineID)
		{
			int mainLineCount = 0;
			int rowInsertIndexByMainLineInsertIndex = GetRowInsertIndexByMainLineInsertIndex(insertIndex, ref mainLineCount);
			if (rowInsertIndexByMainLineInsertIndex == -1)
			{
				return false;
			}
			InsertNewMainLineRow(rowInsertIndexByMainLineInsertIndex, mainLineID);
			return true;
		}

		/// <summary>
		/// Counts the boards in the main line's segment, including a combined main-line row. The
		/// result is 0 when the main line is missing.
		/// </summary>
		public int GetBoardCount(uint mainLineID)
		{
			int boardCount = 0;
			GetRowInsertIndexByBoardInsertIndex(mainLineID, -1, ref boardCount);
			return boardCount;
		}

		/// <summary>
		/// Tests only whether the main-line row itself carries a board, that is, whether it is
		/// combined. Boards in the rows below it do not count.
		/// </summary>
		public bool HasBoard(uint mainLineID)
		{
			int rowIndex = IndexOfMainLineRow(mainLineID);
			if (rowIndex == -1)
			{
				return false;
			}
			uint boardID = 0u;
			if (boardTableRows[rowIndex].TryGetBoardID(ref boardID))
			{
				return true;
			}
			return false;
		}

		/// <summary>
		/// Merges a board row into a main-line row so that the main-line row also carries the
		/// board. branchIndex is the row offset from the main line to the board. For example, a
		/// main line at row 2 and a board at row 5 give 3, and that number is used as the branch
		/// index in the main-line model. When the board row or its branch has content, the merge
		/// needs an empty main-line row and an empty first branch. If both branches have start
		/// entities that are nonzero and differ, the merge is refused.
		/// </summary>
		public bool CombineBoardRow(uint mainLineID, uint boardID, ElectricMainLineManagementInfo mainLineManagementInfo)
		{
			int mainLineRow = IndexOfMainLineRow(mainLineID);
			if (mainLineRow == -1)
			{
				return false;
			}
			int boardRow = IndexOfBoardRow(boardID);
			if (boardRow == -1)
			{
				return false;
			}
			uint id = boardItem.ID;
			bool firstBranchEmpty = mainLineManagementInfo.IsEmptyBranchForCombineBoardRow(id, mainLineID, 0, isIgnoreStartEntityID: true);
			uint id2 = boardItem.ID;
			int branchIndex = boardRow - mainLineRow;
			bool boardBranchEmpty = mainLineManagementInfo.IsEmptyBranchForCombineBoardRow(id2, mainLineID, branchIndex, isIgnoreStartEntityID: false);
			ElectricBoardManagementSecondaryTableRow electricBoardManagementSecondaryTableRow = boardTableRows[mainLineRow];
			ElectricBoardManagementSecondaryTableRow electricBoardManagementSecondaryTableRow2 = boardTableRows[boardRow];
			ElectricBoardTypeSettingSecondaryItemInfo itemInfo = null;
			if (!boardItem.BoardTypeSettingTypeInfo.TryGetSecondaryItemInfo(ElectricBoardTypeSettingSecondaryItemType.LoadName, ref itemInfo))
			{
				return false;
			}
			if (!electricBoardManagementSecondaryTableRow2.BoardRowIsEmpty() || !boardBranchEmpty)
			{
				if (!electricBoardManagementSecondaryTableRow.MainLineRowIsEmpty() || !firstBranchEmpty)
				{
					return false;
				}
				if (!boardBranchEmpty)
				{
					uint id3 = boardItem.ID;
					ElectricMainLineManagementInfoMainLineItem mainLine = mainLineManagementInfo.GetMainLine(id3, mainLineID);
					if (mainLine != null && mainLine.Branches.Count > 0 && mainLine.Branches.Count > branchIndex)
					{
						uint startEntityID = mainLine.Branches[0].StartEntityID;
						uint startEntityID2 = mainLine.Branches[branchIndex].StartEntityID;
						if (startEntityID != 0 && startEntityID2 != 0 && startEntityID != startEntityID2)
						{
							return false;
						}
					}
				}
			}
			// The board row's values are moved into the main-line row and the board cell is set on
			// it. The board row itself stays in the list.
			electricBoardManagementSecondaryTableRow2.MoveCellValueToMainLineRow(electricBoardManagementSecondaryTableRow);
			electricBoardManagementSecondaryTableRow.SetCellBoard(itemInfo.ItemId, boardID);
			// Only non-root switch boards update the branch model. The board's branch is moved
			// onto the main line when the first branch is empty and the board's branch is not;
			// otherwise the branch at branchIndex is removed.
			if (boardItem.IsSwitchBoardType && !boardItem.IsRootBoard)
			{
				if (firstBranchEmpty && !boardBranchEmpty)
				{
					uint id4 = boardItem.ID;
					mainLineManagementInfo.MoveBranchOnMainLineForCombineBoardManagementSecondaryTableRows(id4, mainLineID, branchIndex, id4, mainLineID);
				}
				else
				{
					mainLineManagementInfo.RemoveBranch(boardItem.ID, mainLineID, branchIndex);
				}
			}
			return true;
		}

		/// <summary>
		/// Splits a combined row: a new board row with the same board ID goes directly below the
		/// main-line row and receives its values. The LoadName check above also guards
		/// InsertNewBoardRow, so rowIndex + 1 is the new row. Non-root switch boards then get a
		/// first branch seeded with the board's EntityKey.
		/// </summary>
		public bool SeparateBoardRow(uint mainLineID, ElectricMainLineManagementInfo mainLineManagementInfo)
		{
			int rowIndex = IndexOfMainLineRow(mainLineID);
			if (rowIndex == -1)
			{
				return false;
			}
			ElectricBoardManagementSecondaryTableRow electricBoardManagementSecondaryTableRow = boardTableRows[rowIndex];
			ElectricBoardTypeSettingSecondaryItemInfo itemInfo = null;
			if (!boardItem.BoardTypeSettingTypeInfo.TryGetSecondaryItemInfo(ElectricBoardTypeSettingSecondaryItemType.LoadName, ref itemInfo))
			{
				return false;
			}
			uint boardID = 0u;
			if (!electricBoardManagementSecondaryTableRow.TryGetBoardID(ref boardID))
			{
				return false;
			}
			InsertNewBoardRow(rowIndex + 1, boardID);
			ElectricBoardManagementSecondaryTableRow electricBoardManagementSecondaryTableRow2 = boardTableRows[rowIndex + 1];
			electricBoardManagementSecondaryTableRow.MoveCellValueToBoardRow(electricBoardManagementSecondaryTableRow2);
			if (boardItem.IsSwitchBoardType && !boardItem.IsRootBoard)
			{
				ElectricBoardManagementInfoBoardItem electricBoardManagementInfoBoardItem = boardItem;
				mainLineManagementInfo.InsertFirstBranchForSeparateBoardRow(electricBoardManagementInfoBoardItem.ID, mainLineID, electricBoardManagementInfoBoardItem.EntityKey);
			}
			return true;
		}

		/// <summary>
		/// Removes the main-line row and every following row up to the next main-line row, and
		/// returns them in order. Example: [M1, B1, B2, M2] at 0 removes M1, B1 and B2.
		/// </summary>
		private List<ElectricBoardManagementSecondaryTableRow> RemoveChildMainLine_WithChildBoards(int rowIndex)
		{
			List<ElectricBoardManagementSecondaryTableRow> list = new List<ElectricBoardManagementSecondaryTableRow>();
			int removedCount = 0;
			uint mainLineID = 0u;
			if (boardTableRows.Count > rowIndex)
			{
				do
				{
					ElectricBoardManagementSecondaryTableRow electricBoardManagementSecondaryTableRow = boardTableRows[rowIndex];
					if (removedCount != 0 && electricBoardManagementSecondaryTableRow.TryGetMainLineID(ref mainLineID))
					{
						break;
					}
					list.Add(electricBoardManagementSecondaryTableRow);
					boardTableRows.RemoveAt(rowIndex);
					removedCount++;
				}
				while (boardTableRows.Count > rowIndex);
			}
			return list;
		}

		/// <summary>
		/// Removes only the main line. A row without a board is deleted whole unless notDeleteRow
		/// is set. Otherwise the MainLineNumber cell is moved into a new returned row and the rest
		/// of the row stays. The boards that belonged to the segment are then handed to the nearest
		/// main line above. If none exists, the parent is ActiveMainLineID and those board rows are
		/// also removed and returned, because board rows may not come before every main line.
		/// </summary>
		private List<ElectricBoardManagementSecondaryTableRow> RemoveChildMainLine_TargetOnly(int rowIndex, bool notDeleteRow)
		{
			uint targetBoardID = 0u;
			uint mainLineID = 0u;
			uint nextMainLineID = 0u;
			uint boardID = 0u;
			List<ElectricBoardManagementSecondaryTableRow> list = new List<ElectricBoardManagementSecondaryTableRow>();
			ElectricBoardManagementSecondaryTableRow electricBoardManagementSecondaryTableRow = boardTableRows[rowIndex];
			if (!notDeleteRow && !electricBoardManagementSecondaryTableRow.TryGetBoardID(ref targetBoardID))
			{
				list.Add(boardTableRows[rowIndex]);
				boardTableRows.RemoveAt(rowIndex);
			}
			else
			{
				ElectricBoardTypeSettingSecondaryItemInfo itemInfo = null;
				if (boardItem.BoardTypeSettingTypeInfo.TryGetSecondaryItemInfo(ElectricBoardTypeSettingSecondaryItemType.MainLineNumber, ref itemInfo))
				{
					ElectricBoardManagementSecondaryTableCell cell = null;
					if (electricBoardManagementSecondaryTableRow.TryGetCell(itemInfo.ItemId, ref cell))
					{
						ElectricBoardManagementSecondaryTableRow electricBoardManagementSecondaryTableRow2 = new ElectricBoardManagementSecondaryTableRow(boardManagementInfo, boardItem);
						electricBoardManagementSecondaryTableRow2.SetCell(itemInfo.ItemId, cell);
						list.Add(electricBoardManagementSecondaryTableRow2);
						electricBoardManagementSecondaryTableRow.Cells.Remove(itemInfo.ItemId);
					}
				}
			}
			uint parentMainLineID = boardManagementInfo.ActiveMainLineID;
			for (int prevIndex = rowIndex - 1; prevIndex >= 0; prevIndex--)
			{
				if (boardTableRows[prevIndex].TryGetMainLineID(ref mainLineID))
				{
					parentMainLineID = mainLineID;
					break;
				}
			}
			// Starts at rowIndex, which now holds either the following row or the former main-line
			// row with its main-line cell gone, and stops at the next main-line row.
			int index = rowIndex;
			if (rowIndex < boardTableRows.Count)
			{
				do
				{
					ElectricBoardManagementSecondaryTableRow electricBoardManagementSecondaryTableRow2 = boardTableRows[index];
					if (electricBoardManagementSecondaryTableRow2.TryGetMainLineID(ref nextMainLineID))
					{
						break;
					}
					if (electricBoardManagementSecondaryTableRow2.TryGetBoardID(ref boardID))
					{
						ElectricBoardManagementInfoBoardItem childBoardItem = boardManagementInfo.get_BoardItem(boardID);
						if (childBoardItem != null)
						{
							childBoardItem.ParentMainLineID = parentMainLineID;
						}
						if (parentMainLineID == boardManagementInfo.ActiveMainLineID)
						{
							list.Add(boardTableRows[index]);
							boardTableRows.RemoveAt(index);
							// Stepping back keeps index on the row that slid into the removed slot.
							index--;
						}
					}
					index++;
				}
				while (index < boardTableRows.Count);
			}
			return list;
		}

		/// <summary>
		/// An unknown main line returns an empty list and leaves the table unchanged.
		/// </summary>
		public List<ElectricBoardManagementSecondaryTableRow> RemoveChildMainLine(uint mainLineID, bool withChildBoards, bool notDeleteRow)
		{
			int rowIndex = IndexOfMainLineRow(mainLineID);
			if (rowIndex != -1)
			{
				if (withChildBoards)
				{
					return RemoveChildMainLine_WithChildBoards(rowIndex);
				}
				return RemoveChildMainLine_TargetOnly(rowIndex, notDeleteRow);
			}
			return new List<ElectricBoardManagementSecondaryTableRow>();
		}

		/// <summary>
		/// Same dispatch as the overload above, with notDeleteRow fixed to false.
		/// </summary>
		public List<ElectricBoardManagementSecondaryTableRow> RemoveChildMainLine(uint mainLineID, bool withChildBoards)
		{
			List<ElectricBoardManagementSecondaryTableRow> list = null;
			int rowIndex = IndexOfMainLineRow(mainLineID);
			if (rowIndex != -1)
			{
				list = (withChildBoards ? RemoveChildMainLine_WithChildBoards(rowIndex) : RemoveChildMainLine_TargetOnly(rowIndex, notDeleteRow: false));
			}
			else
			{
				list = new List<ElectricBoardManagementSecondaryTableRow>();
			}
			return list;
		}

		/// <summary>
		/// Returns the first row whose main-line ID matches, or -1.
		/// </summary>
		public int IndexOfMainLineRow(uint mainLineID)
		{
			uint mainLineID2 = 0u;
			int index = 0;
			while (true)
			{
				if (index < boardTableRows.Count)
				{
					if (!boardTableRows[index].TryGetMainLineID(ref mainLineID2) || mainLineID2 != mainLineID)
					{
						index++;
						continue;
					}
					break;
				}
				return -1;
			}
			return index;
		}

		public bool ContainsMainLineRow(uint mainLineID)
		{
			return (uint)((IndexOfMainLineRow(mainLineID) != -1) ? 1 : 0) != 0;
		}

		/// <summary>
		/// Lists every circuit ID in row order, or an empty list for non-distribution boards.
		/// </summary>
		public IList<uint> GetChildCircuitIDs()
		{
			List<uint> list = new List<uint>();
			if (!boardItem.IsDistributionBoardType)
			{
				return list;
			}
			uint circuitID = 0u;
			foreach (ElectricBoardManagementSecondaryTableRow boardTableRow in boardTableRows)
			{
				if (boardTableRow.TryGetCircuitID(ref circuitID))
				{
					list.Add(circuitID);
				}
			}
			return list;
		}

		/// <summary>
		/// Appends at the end and returns the number of circuits that were there before, or -1 on
		/// non-distribution boards.
		/// </summary>
		public int AddChildCircuit(List<ElectricBoardManagementSecondaryTableRow> circuitRows)
		{
			int circuitCount = 0;
			int rowInsertIndexByCircuitInsertIndex = GetRowInsertIndexByCircuitInsertIndex(-1, ref circuitCount);
			if (rowInsertIndexByCircuitInsertIndex == -1)
			{
				return -1;
			}
			boardTableRows.InsertRange(rowInsertIndexByCircuitInsertIndex, circuitRows);
			return circuitCount;
		}

		public int AddChildCircuit(uint circuitID)
		{
			int circuitCount = 0;
			int rowInsertIndexByCircuitInsertIndex = GetRowInsertIndexByCircuitInsertIndex(-1, ref circuitCount);
			if (rowInsertIndexByCircuitInsertIndex == -1)
			{
				return -1;
			}
			InsertNewCircuitRow(rowInsertIndexByCircuitInsertIndex, circuitID);
			return circuitCount;
		}

		/// <summary>
		/// Inserts before the circuit row at position insertIndex. Out-of-range positions append.
		/// </summary>
		public bool InsertChildCircuit(int insertIndex, List<ElectricBoardManagementSecondaryTableRow> circuitRows)
		{
			int circuitCount = 0;
			int rowInsertIndexByCircuitInsertIndex = GetRowInsertIndexByCircuitInsertIndex(insertIndex, ref circuitCount);
			if (rowInsertIndexByCircuitInsertIndex == -1)
			{
				return false;
			}
			boardTableRows.InsertRange(rowInsertIndexByCircuitInsertIndex, circuitRows);
			return true;
		}

		public bool InsertChildCircuit(int insertIndex, uint circuitID)
		{
			int circuitCount = 0;
			int rowInsertIndexByCircuitInsertIndex = GetRowInsertIndexByCircuitInsertIndex(insertIndex, ref circuitCount);
			if (rowInsertIndexByCircuitInsertIndex == -1)
			{
				return false;
			}
			InsertNewCircuitRow(rowInsertIndexByCircuitInsertIndex, circuitID);
			return true;
		}

		/// <summary>
		/// With notDeleteRow set, only the CircuitNumber cell is moved into a new returned row and
		/// the original row stays. Otherwise the row is removed and returned. The list is empty
		/// when the circuit is not found.
		/// </summary>
		public List<ElectricBoardManagementSecondaryTableRow> RemoveChildCircuit(uint circuitID, bool notDeleteRow)
		{
			List<ElectricBoardManagementSecondaryTableRow> list = new List<ElectricBoardManagementSecondaryTableRow>();
			int rowIndex = IndexOfCircuitRow(circuitID);
			if (rowIndex != -1)
			{
				ElectricBoardManagementSecondaryTableRow electricBoardManagementSecondaryTableRow = boardTableRows[rowIndex];
				if (notDeleteRow)
				{
					ElectricBoardTypeSettingSecondaryItemInfo itemInfo = null;
					if (boardItem.BoardTypeSettingTypeInfo.TryGetSecondaryItemInfo(ElectricBoardTypeSettingSecondaryItemType.CircuitNumber, ref itemInfo))
					{
						ElectricBoardManagementSecondaryTableCell cell = null;
						if (electricBoardManagementSecondaryTableRow.TryGetCell(itemInfo.ItemId, ref cell))
						{
							ElectricBoardManagementSecondaryTableRow electricBoardManagementSecondaryTableRow2 = new ElectricBoardManagementSecondaryTableRow(boardManagementInfo, boardItem);
							electricBoardManagementSecondaryTableRow2.SetCell(itemInfo.ItemId, cell);
							list.Add(electricBoardManagementSecondaryTableRow2);
							electricBoardManagementSecondaryTableRow.Cells.Remove(itemInfo.ItemId);
						}
					}
				}
				else
				{
					list.Add(boardTableRows[rowIndex]);
					boardTableRows.RemoveAt(rowIndex);
				}
			}
			return list;
		}

		public List<ElectricBoardManagementSecondaryTableRow> RemoveChildCircuit(uint circuitID)
		{
			return RemoveChildCircuit(circuitID, notDeleteRow: false);
		}

		public int IndexOfCircuitRow(uint circuitID)
		{
			uint circuitID2 = 0u;
			int index = 0;
			while (true)
			{
				if (index < boardTableRows.Count)
				{
					if (!boardTableRows[index].TryGetCircuitID(ref circuitID2) || circuitID2 != circuitID)
					{
						index++;
						continue;
					}
					break;
				}
				return -1;
			}
			return index;
		}

		public bool ContainsCircuitRow(uint circuitID)
		{
			return (uint)((IndexOfCircuitRow(circuitID) != -1) ? 1 : 0) != 0;
		}

		/// <summary>
		/// Rebuilds every row for a changed board type and keeps the row count, since a row whose
		/// cells all fail to map becomes an empty row. With the same TypeId, cells keep their item
		/// IDs. Typed items map to the new type's item of the same ItemType, and a LoadName going
		/// to a non-switch type becomes plain text. Free items map by title, but only to a Free
		/// item with that title. Cells whose item is unknown to the old type are dropped.
		/// </summary>
		public void ReplaceTableOfNewTypeInfo(ElectricBoardTypeSettingTypeInfo beforeBoardTypeInfo, ElectricBoardTypeSettingTypeInfo afterBoardTypeInfo)
		{
			if (beforeBoardTypeInfo == null || afterBoardTypeInfo == null)
			{
				return;
			}
			bool sameType = (byte)((beforeBoardTypeInfo.TypeId == afterBoardTypeInfo.TypeId) ? 1 : 0) != 0;
			List<ElectricBoardManagementSecondaryTableRow> list = new List<ElectricBoardManagementSecondaryTableRow>();
			// Reads the owning board's table, which may be this same instance, so the source rows
			// are read before boardTableRows is replaced at the end.
			foreach (ElectricBoardManagementSecondaryTableRow boardTableRow in boardItem.BoardManagementSecondaryTable.boardTableRows)
			{
				ElectricBoardManagementSecondaryTableRow electricBoardManagementSecondaryTableRow = new ElectricBoardManagementSecondaryTableRow(boardManagementInfo, boardItem);
				foreach (ElectricBoardManagementSecondaryTableCell value in boardTableRow.Cells.Values)
				{
					ElectricBoardTypeSettingSecondaryItemInfo itemInfo = null;
					if (!beforeBoardTypeInfo.TryGetSecondaryItemInfo(value.BoardTypeItemID, ref itemInfo))
					{
						continue;
					}
					if (sameType)
					{
						electricBoardManagementSecondaryTableRow.SetCell(itemInfo.ItemId, value);
						continue;
					}
					if (itemInfo.ItemType != ElectricBoardTypeSettingSecondaryItemType.Free)
					{
						ElectricBoardTypeSettingSecondaryItemInfo itemInfo2 = null;
						if (!afterBoardTypeInfo.TryGetSecondaryItemInfo(itemInfo.ItemType, ref itemInfo2))
						{
							continue;
						}
						if (!afterBoardTypeInfo.IsSwitchBoardType && itemInfo.ItemType == ElectricBoardTypeSettingSecondaryItemType.LoadName)
						{
							electricBoardManagementSecondaryTableRow.SetCellText(itemInfo2.ItemId, value.ToString());
						}
						else
						{
							electricBoardManagementSecondaryTableRow.SetCell(itemInfo2.ItemId, value);
						}
					}
					else
					{
						string itemName = "";
						if (beforeBoardTypeInfo.TryGetSecondaryItemTitle(value.BoardTypeItemID, ref itemName))
						{
							uint itemID = 0u;
							ElectricBoardTypeSettingSecondaryItemInfo itemInfo3 = null;
							if (afterBoardTypeInfo.TryGetSecondaryItemID(itemName, ref itemID) && afterBoardTypeInfo.TryGetSecondaryItemInfo(itemID, ref itemInfo3) && itemInfo3.ItemType == ElectricBoardTypeSettingSecondaryItemType.Free)
							{
								electricBoardManagementSecondaryTableRow.SetCell(itemID, value);
							}
						}
					}
				}
				list.Add(electricBoardManagementSecondaryTableRow);
			}
			ElectricBoardTypeSettingSecondaryItemInfo itemInfo4 = null;
			// LoadName, main-line and circuit cells are removed from the old rows when the new
			// type cannot hold them. This runs only after the new rows have taken their cells.
			if (beforeBoardTypeInfo.TryGetSecondaryItemInfo(ElectricBoardTypeSettingSecondaryItemType.LoadName, ref itemInfo4) && (!afterBoardTypeInfo.IsSwitchBoardType || !afterBoardTypeInfo.ContainsSecondaryItem(ElectricBoardTypeSettingSecondaryItemType.LoadName)))
			{
				foreach (ElectricBoardManagementSecondaryTableRow boardTableRow2 in boardItem.BoardManagementSecondaryTable.boardTableRows)
				{
					boardTableRow2.RemoveCell(itemInfo4.ItemId);
				}
			}
			if (beforeBoardTypeInfo.TryGetSecondaryItemInfo(ElectricBoardTypeSettingSecondaryItemType.MainLineNumber, ref itemInfo4) && !afterBoardTypeInfo.ContainsSecondaryItem(ElectricBoardTypeSettingSecondaryItemType.MainLineNumber))
			{
				foreach (ElectricBoardManagementSecondaryTableRow boardTableRow3 in boardItem.BoardManagementSecondaryTable.boardTableRows)
				{
					boardTableRow3.RemoveCell(itemInfo4.ItemId);
				}
			}
			if (beforeBoardTypeInfo.TryGetSecondaryItemInfo(ElectricBoardTypeSettingSecondaryItemType.CircuitNumber, ref itemInfo4) && !afterBoardTypeInfo.ContainsSecondaryItem(ElectricBoardTypeSettingSecondaryItemType.CircuitNumber))
			{
				foreach (ElectricBoardManagementSecondaryTableRow boardTableRow4 in boardItem.BoardManagementSecondaryTable.boardTableRows)
				{
					boardTableRow4.RemoveCell(itemInfo4.ItemId);
				}
			}
			boardTableRows.Clear();
			boardTableRows.AddRange(list);
		}

		/// <summary>
		/// Counts empty rows from the end and stops at the first non-empty one. Example: [A, empty,
		/// B, empty, empty] gives 2.
		/// </summary>
		public int CountExtraRows()
		{
			int count = 0;
			for (int index = boardTableRows.Count - 1; index >= 0 && boardTableRows[index].IsEmpty(); index--)
			{
				count++;
			}
			return count;
		}

		/// <summary>
		/// Appends rows without clearing existing ones. Keys follow the layout Write produces, so
		/// with key "T." the count is "T.RowCount" and row 0 reads from "T.Row.0.". No rows are
		/// read if count is left at 0.
		/// </summary>
		public void Read(DictionaryReader reader, string key)
		{
			int count = 0;
			reader.ReadInt32(key + "RowCount", ref count);
			for (int i = 0; i < count; i++)
			{
				ElectricBoardManagementSecondaryTableRow electricBoardManagementSecondaryTableRow = new ElectricBoardManagementSecondaryTableRow(boardManagementInfo, boardItem);
				electricBoardManagementSecondaryTableRow.Read(reader, key + "Row." + i + ".");
				boardTableRows.Add(electricBoardManagementSecondaryTableRow);
			}
		}

		public void Write(DictionaryWriter writer, string key)
		{
			writer.WriteInt32(key + "RowCount", boardTableRows.Count);
			int index = 0;
			foreach (ElectricBoardManagementSecondaryTableRow boardTableRow in boardTableRows)
			{
				boardTableRow.Write(writer, key + "Row." + index + ".");
				index++;
			}
		}

		/// <summary>
		/// Replaces the rows with clones bound to this table's model and board, not the source's.
		/// </summary>
		public void Copy(ElectricBoardManagementSecondaryTable source)
		{
			boardTableRows.Clear();
			foreach (ElectricBoardManagementSecondaryTableRow boardTableRow in source.boardTableRows)
			{
				boardTableRows.Add(boardTableRow.Clone(boardManagementInfo, boardItem));
			}
		}

		/// <summary>
		/// Builds a table bound to the given model and board, then fills it through Copy.
		/// </summary>
		public ElectricBoardManagementSecondaryTable Clone(ElectricBoardManagementInfo boardManagementInfo, ElectricBoardManagementInfoBoardItem boardItem)
		{
			ElectricBoardManagementSecondaryTable electricBoardManagementSecondaryTable = new ElectricBoardManagementSecondaryTable(boardManagementInfo, boardItem);
			electricBoardManagementSecondaryTable.Copy(this);
			return electricBoardManagementSecondaryTable;
		}

		/// <summary>
		/// Compares rows pairwise in order with the row Equals. The owning board and the model are
		/// not compared.
		/// </summary>
		public override bool Equals(object obj)
		{
			if (!(obj is ElectricBoardManagementSecondaryTable electricBoardManagementSecondaryTable))
			{
				return false;
			}
			int count = electricBoardManagementSecondaryTable.boardTableRows.Count;
			if (boardTableRows.Count != count)
			{
				return false;
			}
			for (int i = 0; i < boardTableRows.Count; i++)
			{
				if (!boardTableRows[i].Equals(electricBoardManagementSecondaryTable.boardTableRows[i]))
				{
					return false;
				}
			}
			return true;
		}
	}
}
