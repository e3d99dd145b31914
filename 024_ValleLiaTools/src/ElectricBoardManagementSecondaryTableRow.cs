/*
 * Keeps one row of a board's secondary parts table as a dictionary of cells keyed by the board
 * type's secondary item ID, and ties those cells to the shared board management info. Board, main
 * line and circuit cells hold only IDs. Display getters resolve those IDs through the info object,
 * and the setters for those cells move rows between tables and call UpdateParentItemID on the
 * owning table. A row's place in its table is found by scanning the table its board item owns, and
 * several rules read the rows above or below it. One example is that a board link is only allowed
 * under a main line row. Total values for switch boards are summed from the board rows that follow
 * a main line row. Read and Write store only the cells under a caller-given key prefix.
 */
#pragma warning disable 1591

using System;
using System.Collections.Generic;
using System.Linq;
using ValleLia.Math;
using System.Runtime.InteropServices;

namespace ValleLia.Tools
{
    #region 電気制御盤作成_二次部品表のレコードクラス
    /// <summary>
    /// 電気制御盤作成_二次部品表のレコードクラス
    /// </summary>
    [Serializable]
    public class ElectricBoardManagementSecondaryTableRow
    {
        #region フィールド

        /// <summary>
        /// 機能構成情報情報
        /// </summary>
        [NonSerialized]
        private ElectricBoardManagementInfo boardManagementInfo;

        /// <summary>
        /// 制御盤アイテム
        /// </summary>
        [NonSerialized]
        private ElectricBoardManagementInfoBoardItem boardItem;

        /// <summary>
        /// 盤情報テーブルのセル辞書
        /// </summary>
        private Dictionary<uint, ElectricBoardManagementSecondaryTableCell> boardTableCells;

        #endregion

        /// <summary>
        /// 新規作成の場合に使用
        /// </summary>
        public ElectricBoardManagementSecondaryTableRow(ElectricBoardManagementInfo boardManagementInfo, ElectricBoardManagementInfoBoardItem boardItem)
        {
            // The dictionary holds at most one cell per item ID, so setting an item a second time
            // replaces its cell instead of adding another one.
            this.boardTableCells = new Dictionary<uint, ElectricBoardManagementSecondaryTableCell>();

            // Both references are stored without checks, and nearly every member dereferences
            // them, so a null here makes later calls throw. Both fields are NonSerialized, so a
            // row restored by the binary formatter keeps only its cell dictionary and has these
            // two as null.
            this.boardManagementInfo = boardManagementInfo;
            this.boardItem = boardItem;
        }

        #region プロパティ

        /// <summary>
        /// 親の二次部品表を取得
        /// </summary>
        public ElectricBoardManagementSecondaryTable ParentTable
        {
            get
            {
                try
                {
                    // Returns the table owned by the board item given at construction. Nothing
                    // here checks that this row is actually among that table's rows; RowIndex is
                    // the member that checks this.
                    return boardItem.BoardManagementSecondaryTable;
                }
                finally
                {
                    // GC.KeepAlive only keeps this row reachable up to this point. It has no
                    // effect on the value returned, here or in the many other members that call
                    // it.
                    GC.KeepAlive(this);
                }
            }
        }

        /// <summary>
        /// 制御盤情報テーブルセルの辞書配列
        /// </summary>
        public Dictionary<uint, ElectricBoardManagementSecondaryTableCell> Cells
        {
            // Hands out the live dictionary, not a copy. Entries added or removed through it
            // change this row directly and skip the row moves and parent updates that
            // SetCellBoard, SetCellMainLine and SetCellCircuit make.
            get { return this.boardTableCells; }
        }

        /// <summary>
        /// 制御盤情報テーブルセル インデックス
        /// </summary>
        /// <param name="itemTypeID">テーブルセルタイプID</param>
        public ElectricBoardManagementSecondaryTableCell get_Cell(uint itemTypeID)
        {
            ElectricBoardManagementSecondaryTableCell cell = null;
            // A missing key gives null instead of the KeyNotFoundException that the dictionary
            // indexer would throw. GetSystemDiagramShape and Equals rely on this null.
            if (!this.boardTableCells.TryGetValue(itemTypeID, out cell))
            {
                GC.KeepAlive(this);
                return null;
            }
            return cell;
        }

        /// <summary>
        /// 行インデックス
        /// </summary>
        public int RowIndex
        {
            get
            {
                ElectricBoardManagementSecondaryTable table = null;

                try
                {
                    // The position is found by a linear scan on every call, so members that read
                    // RowIndex several times walk the table each time.
                    table = this.boardItem.BoardManagementSecondaryTable;
                    if (table == null)
                    {
                        // A board item without a table yields -1. Callers such as
                        // TryGetParentMainLineID then skip their loops.
                        return -1;
                    }

                    int index;

                    for (index = 0; index < table.Rows.Count; index++)
                    {
                        // The == here compares references, because the class overrides Equals but
                        // not the == operator. Say two rows have identical cells at indexes 0 and
                        // 3: the second row still reports 3, not 0.
                        if (table.Rows[index] == this)
                        {
                            return index;
                        }
                    }
                }
                finally
                {
                    GC.KeepAlive(this);
                }

                // -1 also covers a row that is not in its board's table, such as the new row
                // returned by CloneForOtherBoard.
                return -1;
            }
        }

        /// <summary>
        /// 図記号情報
        /// </summary>
        [System.Runtime.CompilerServices.IndexerName("ItemInfo")]
        public ElectricBoardTypeSettingSecondaryItemInfo this[uint itemTypeID]
        {
            get
            {
                ElectricBoardTypeSettingSecondaryItemInfo itemInfo;
                ElectricBoardTypeSettingTypeInfo typeInfo = null;
                itemInfo = null;

                try
                {
                    // The board type is reached through the info's classification entry for the
                    // board item, not through boardItem.BoardTypeSettingTypeInfo, which IsEmpty
                    // and the Move methods use.
                    UInt32 boardTypeID = this.boardManagementInfo[this.boardItem.BoardClassificationID].BoardTypeID;
                    typeInfo = null;
                    if (!this.boardManagementInfo.ReferenceBoardTypeSetting.TryGetTypeInfo(boardTypeID, ref typeInfo))
                    {
                        // Null means the board type is unknown to the referenced type setting, or
                        // that type has no secondary item with this ID.
                        return null;
                    }

                    itemInfo = null;
                    if (!typeInfo.TryGetSecondaryItemInfo(itemTypeID, ref itemInfo))
                    {
                        return null;
                    }

                    // Returns the result of Clone on the item info rather than the instance held
                    // by the type setting.
                    return itemInfo.Clone();
                }
                finally
                {
                    GC.KeepAlive(this);
                }
            }
        }

        #endregion
        #region メソッド

        /// <summary>
        /// 指定した部品表テーブルアイテムの設定があるか?
        /// </summary>
        /// <param name="itemTypeId">部品表テーブルアイテムID</param>
        [return: MarshalAs(UnmanagedType.U1)]
        public Boolean Contains(UInt32 typeItemID)
        {
            try
            {
                // Only the key is tested, so a cell whose text is empty still counts as present.
                return this.boardTableCells.ContainsKey(typeItemID);
            }
            finally
            {
                GC.KeepAlive(this);
            }
        }

        /// <summary>
        /// 指定した部品表テーブルアイテムの設定値を取得を試行
        /// </summary>
        /// <param name="itemTypeId">部品表テーブルアイテムID</param>
        /// <param name="cell">制御盤情報テーブルのセル</param>
        [return: MarshalAs(UnmanagedType.U1)]
        public Boolean TryGetCell(UInt32 typeItemID, ref ElectricBoardManagementSecondaryTableCell cell)
        {
            try
            {
                // On a miss TryGetValue writes null into the caller's ref variable, so whatever
                // value it held before is lost.
                return this.boardTableCells.TryGetValue(typeItemID, out cell);
            }
            finally
            {
                GC.KeepAlive(this);
            }
        }

        /// <summary>
        /// 分岐行の制御盤IDを取得を試行
        /// </summary>
        /// <param name="boardID">制御盤ID</param>
        [return: MarshalAs(UnmanagedType.U1)]
        public Boolean TryGetBoardID(ref UInt32 boardID)
        {
            try
            {
                // Returns the BoardID of the first board cell found in the dictionary's
                // enumeration order. Dictionary order is not specified, so the result is only
                // predictable while the row holds at most one board cell. boardID is left
                // untouched when false is returned.
                foreach (ElectricBoardManagementSecondaryTableCell cell in this.boardTableCells.Values)
                {
                    ElectricBoardManagementSecondaryTableBoardItemCell boardItemCell = cell as ElectricBoardManagementSecondaryTableBoardItemCell;
                    if (boardItemCell == null)
                    {
                        continue;
                    }

                    boardID = boardItemCell.BoardID;
                    return true;
                }
                return false;
            }
            finally
            {
                GC.KeepAlive(this);
            }
        }

        /// <summary>
        /// 幹線行の幹線名IDを取得を試行
        /// </summary>
        /// <param name="mainLineID">幹線名ID</param>
        [return: MarshalAs(UnmanagedType.U1)]
        public Boolean TryGetMainLineID(ref UInt32 mainLineID)
        {
            try
            {
                // Same scan as TryGetBoardID, for main line cells. Every "is this a main line row"
                // test in this class goes through here.
                foreach (ElectricBoardManagementSecondaryTableCell cell in this.boardTableCells.Values)
                {
                    ElectricBoardManagementSecondaryTableMainLineItemCell boardItemCell = cell as ElectricBoardManagementSecondaryTableMainLineItemCell;
                    if (boardItemCell == null)
                    {
                        continue;
                    }

                    mainLineID = boardItemCell.MainLineID;
                    return true;
                }
                return false;
            }
            finally
            {
                GC.KeepAlive(this);
            }
        }

        /// <summary>
        /// 回路行の配線系統IDを取得を試行
        /// </summary>
        /// <param name="mainLineID">配線系統ID</param>
        [return: MarshalAs(UnmanagedType.U1)]
        public Boolean TryGetCircuitID(ref UInt32 circuitID)
        {
            try
            {
                // Same scan for circuit cells. The distribution board getters reach their circuit
                // item only through this method.
                foreach (ElectricBoardManagementSecondaryTableCell cell in this.boardTableCells.Values)
                {
                    ElectricBoardManagementSecondaryTableCircuitItemCell circuitItemCell = cell as ElectricBoardManagementSecondaryTableCircuitItemCell;
                    if (circuitItemCell == null)
                    {
                        continue;
                    }

                    circuitID = circuitItemCell.CircuitID;
                    return true;
                }
                return false;
            }
            finally
            {
                GC.KeepAlive(this);
            }
        }

        /// <summary>
        /// 親の幹線名IDを取得を試行
        /// </summary>
        /// <param name="mainLineID">幹線名ID</param>
        [return: MarshalAs(UnmanagedType.U1)]
        public Boolean TryGetParentMainLineID(ref UInt32 mainLineID, ref Int32 index)
        {
            ElectricBoardManagementSecondaryTable boardtable = null;
            try
            {
                boardtable = this.boardItem.BoardManagementSecondaryTable;
                if (boardtable == null)
                {
                    return false;
                }

                Int32 count = 0;

                // Walks upward from this row, itself included, and counts how many rows it passed
                // before a main line row is found. Example: this row is at index 5 and the nearest
                // main line row is at index 3. Rows 5 and 4 fail the test, so index comes back as
                // 2. If this row is itself a main line row, index is 0.
                for (int i = this.RowIndex; i >= 0; i--)
                {
                    ElectricBoardManagementSecondaryTableRow row = boardtable.Rows[i];
                    if (row.TryGetMainLineID(ref mainLineID))
                    {
                        index = count;
                        return true;
                    }
                    count++;
                }

                // False when the table is missing, when RowIndex is -1 (the loop never runs), or
                // when no row at or above this one holds a main line cell.
                return false;
            }
            finally
            {
                GC.KeepAlive(this);
            }
        }

        /// <summary>
        /// 親の幹線名IDを取得を試行
        /// </summary>
        /// <param name="mainLineID">幹線名ID</param>
        [return: MarshalAs(UnmanagedType.U1)]
        public Boolean TryGetParentMainLineID(ref UInt32 mainLineID)
        {
            // The distance found by the full overload is thrown away here.
            Int32 index = 0;
            return this.TryGetParentMainLineID(ref mainLineID, ref index);
        }

        /// <summary>
        /// 部品表内設置盤セルを設定可能か?
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        public Boolean EnabledSetCellBoard()
        {
            ElectricBoardManagementSecondaryTable boardTable = null;
            try
            {
                boardTable = this.boardItem.BoardManagementSecondaryTable;
                if (boardTable != null)
                {
                    UInt32 mainLineID = 0;
                    Int32 lastRowIndex = this.RowIndex;
                    // A board cell may be set only when some row from the top down to this one,
                    // itself included, holds a main line. A RowIndex of -1 skips the loop and
                    // gives false. Example: rows are 0 empty, 1 main line, 2 this row; row 1
                    // matches, so the result is true.
                    for (Int32 i = 0; i <= lastRowIndex; i++)
                    {
                        ElectricBoardManagementSecondaryTableRow row = boardTable.Rows[i];
                        if (row.TryGetMainLineID(ref mainLineID))
                        {
                            return true;
                        }
                    }
                    return false;
                }
                return true;
            }
            finally
            {
                GC.KeepAlive(this);
            }
        }

        /// <summary>
        /// 幹線セルを削除可能か?
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        public Boolean EnabledRemoveCellMainLine()
        {
            // The table is fetched before the try block, unlike the other members here.
            ElectricBoardManagementSecondaryTable boardTable = this.boardItem.BoardManagementSecondaryTable;
            try
            {
                if (boardTable != null)
                {
                    Int32 rowIndex = this.RowIndex;
                    // Any main line row strictly above this one allows the removal at once, so the
                    // checks below only run for the topmost main line row.
                    for (Int32 i = 0; i < rowIndex; i++)
                    {
                        UInt32 mainLineID = 0;
                        if (boardTable.Rows[i].TryGetMainLineID(ref mainLineID))
                        {
                            return true;
                        }
                    }

                    // Scans from this row down to the next main line row. Any board row in that
                    // span, including this row, forbids the removal. Example: 0 is this main line
                    // row, 1 is board A, 2 is main line N. Row 1 holds a board, so the result is
                    // false.
                    for (Int32 j = rowIndex; j < boardTable.Rows.Count; j++)
                    {
                        UInt32 boardID = 0;
                        UInt32 mainLineID = 0;
                        // This row is skipped by the j != rowIndex test, so its own main line cell
                        // does not end the scan.
                        if (j != rowIndex && boardTable.Rows[j].TryGetMainLineID(ref mainLineID))
                        {
                            break;
                        }
                        if (boardTable.Rows[j].TryGetBoardID(ref boardID))
                        {
                            return false;
                        }
                    }

                    // A root table whose only child main line is this one also refuses the
                    // removal. This applies even when no boards are below.
                    if (boardTable.IsRootBoardTable() && boardTable.GetChildMainLineIDs().Count == 1)
                    {
                        return false;
                    }
                }
                return true;
            }
            finally
            {
                GC.KeepAlive(this);
            }
        }

        /// <summary>
        /// 空か?
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        public Boolean IsEmpty()
        {
            ElectricBoardTypeSettingSecondaryItemInfo itemInfo = null;
            foreach (UInt32 itemID in this.boardTableCells.Keys)
            {
                itemInfo = null;
                // Cells whose item ID is unknown to the board item's type info are skipped, so
                // they never make a row count as non-empty.
                if (!this.boardItem.BoardTypeSettingTypeInfo.TryGetSecondaryItemInfo(itemID, ref itemInfo))
                {
                    continue;
                }

                switch (itemInfo.ItemType)
                {
                    // The load capacity items are tested through their derived display text, not
                    // the cell's own content. A linked board or circuit with a nonzero value makes
                    // the row non-empty. A zero value shows as "" and counts as empty.
                    case ElectricBoardTypeSettingSecondaryItemType.LoadCapacityAllSum_kVA:
                        if (!String.IsNullOrEmpty(this.GetDisplayTextOfLoadCapacityAllSum_VA(true)))
                        {
                            return false;
                        }
                        break;

                    case ElectricBoardTypeSettingSecondaryItemType.LoadCapacityAllSum_VA:
                        if (!String.IsNullOrEmpty(this.GetDisplayTextOfLoadCapacityAllSum_VA(false)))
                        {
                            return false;
                        }
                        break;

                    case ElectricBoardTypeSettingSecondaryItemType.LoadCapacityAllSum_kW:
                        if (!String.IsNullOrEmpty(this.GetDisplayTextOfLoadCapacityAllSum_W(true)))
                        {
                            return false;
                        }
                        break;

                    case ElectricBoardTypeSettingSecondaryItemType.LoadCapacityAllSum_W:
                        if (!String.IsNullOrEmpty(this.GetDisplayTextOfLoadCapacityAllSum_W(false)))
                        {
                            return false;
                        }
                        break;

                    // The individual capacities come from the linked circuit item's lists,
                    // formatted by CreateDisplayTextCommaSeparatedForDouble. On switch board rows
                    // the list is empty.
                    case ElectricBoardTypeSettingSecondaryItemType.LoadCapacityIndividual_kVA:
                        if (!String.IsNullOrEmpty(ElectricBoardManagementInfo.CreateDisplayTextCommaSeparatedForDouble(this.GetLoadCapacityIndividual(true), true, true)))
                        {
                            return false;
                        }
                        break;

                    case ElectricBoardTypeSettingSecondaryItemType.LoadCapacityIndividual_VA:
                        if (!String.IsNullOrEmpty(ElectricBoardManagementInfo.CreateDisplayTextCommaSeparatedForDouble(this.GetLoadCapacityIndividual(true), false, true)))
                        {
                            return false;
                        }
                        break;

                    case ElectricBoardTypeSettingSecondaryItemType.LoadCapacityIndividual_kW:
                        if (!String.IsNullOrEmpty(ElectricBoardManagementInfo.CreateDisplayTextCommaSeparatedForDouble(this.GetLoadCapacityIndividual(false), true, true)))
                        {
                            return false;
                        }
                        break;

                    case ElectricBoardTypeSettingSecondaryItemType.LoadCapacityIndividual_W:
                        if (!String.IsNullOrEmpty(ElectricBoardManagementInfo.CreateDisplayTextCommaSeparatedForDouble(this.GetLoadCapacityIndividual(false), false, true)))
                        {
                            return false;
                        }
                        break;

                    // Power supply, phase and voltage come from the linked main line item or
                    // circuit item, so these cells are judged by data that other rows may share.
                    case ElectricBoardTypeSettingSecondaryItemType.PowerSupplyType:
                        if (!String.IsNullOrEmpty(this.GetDisplayTextOfPowerSupplyType()))
                        {
                            return false;
                        }
                        break;

                    case ElectricBoardTypeSettingSecondaryItemType.Phase:
                        if (!String.IsNullOrEmpty(this.GetDisplayTextOfPhase()))
                        {
                            return false;
                        }
                        break;

                    case ElectricBoardTypeSettingSecondaryItemType.Voltage:
                        if (!String.IsNullOrEmpty(this.GetDisplayTextOfVoltage()))
                        {
                            return false;
                        }
                        break;

                    case ElectricBoardTypeSettingSecondaryItemType.OpeRatedCurrentAllSum_kA:
                        if (!String.IsNullOrEmpty(this.GetDisplayTextOfOpeRatedCurrentAllSum(true)))
                        {
                            return false;
                        }
                        break;

                    case ElectricBoardTypeSettingSecondaryItemType.OpeRatedCurrentAllSum_A:
                        if (!String.IsNullOrEmpty(this.GetDisplayTextOfOpeRatedCurrentAllSum(false)))
                        {
                            return false;
                        }
                        break;

                    case ElectricBoardTypeSettingSecondaryItemType.OpeMaxCurrentAllSum_kA:
                        if (!String.IsNullOrEmpty(this.GetDisplayTextOfOpeMaxCurrentAllSum(true)))
                        {
                            return false;
                        }
                        break;

                    case ElectricBoardTypeSettingSecondaryItemType.OpeMaxCurrentAllSum_A:
                        if (!String.IsNullOrEmpty(this.GetDisplayTextOfOpeMaxCurrentAllSum(false)))
                        {
                            return false;
                        }
                        break;

                    case ElectricBoardTypeSettingSecondaryItemType.OpeRatedCurrentIndividual:
                        if (!String.IsNullOrEmpty(this.GetDisplayTextOfOpeRatedCurrentIndividual()))
                        {
                            return false;
                        }
                        break;

                    case ElectricBoardTypeSettingSecondaryItemType.OpeMaxCurrentIndividual:
                        if (!String.IsNullOrEmpty(this.GetDisplayTextOfOpeMaxCurrentIndividual()))
                        {
                            return false;
                        }
                        break;

                    // Construction section, start method and the subscript lists are read only
                    // from a distribution board's circuit item. Other board types always yield ""
                    // for them.
                    case ElectricBoardTypeSettingSecondaryItemType.ConstructionSection:
                        if (!String.IsNullOrEmpty(this.GetDisplayTextOfConstructionSection()))
                        {
                            return false;
                        }
                        break;

                    case ElectricBoardTypeSettingSecondaryItemType.StartMethod:
                        if (!String.IsNullOrEmpty(this.GetDisplayTextOfStartMethod()))
                        {
                            return false;
                        }
                        break;

                    // Load name, parts code and parts item name first use the row's own text cell
                    // and then fall back to the linked circuit or board, as the getters further
                    // down describe.
                    case ElectricBoardTypeSettingSecondaryItemType.LoadName:
                        if (!String.IsNullOrEmpty(this.GetDisplayTextOfLoadName()))
                        {
                            return false;
                        }
                        break;

                    case ElectricBoardTypeSettingSecondaryItemType.PartsCode:
                        if (!String.IsNullOrEmpty(this.GetDisplayTextOfPartsCode()))
                        {
                            return false;
                        }
                        break;

                    case ElectricBoardTypeSettingSecondaryItemType.PartsItemName:
                        if (!String.IsNullOrEmpty(this.GetDisplayTextOfPartsItemName()))
                        {
                            return false;
                        }
                        break;

                    case ElectricBoardTypeSettingSecondaryItemType.CircuitNumberSubscriptList:
                        if (!String.IsNullOrEmpty(this.GetDisplayTextOfCircuitNumberSubscriptList()))
                        {
                            return false;
                        }
                        break;

                    case ElectricBoardTypeSettingSecondaryItemType.CircuitNumberSubscript2List:
                        if (!String.IsNullOrEmpty(this.GetDisplayTextOfCircuitNumberSubscript2List()))
                        {
                            return false;
                        }
                        break;

                    case ElectricBoardTypeSettingSecondaryItemType.CircuitNumberSubscript3List:
                        if (!String.IsNullOrEmpty(this.GetDisplayTextOfCircuitNumberSubscript3List()))
                        {
                            return false;
                        }
                        break;

                    case ElectricBoardTypeSettingSecondaryItemType.CircuitType:
                        // This cast requires the cell under a CircuitType item to be a circuit
                        // type cell; any other cell type throws InvalidCastException. A cell set
                        // to ElectricCircuitType.Empty counts as blank.
                        if (((ElectricBoardManagementSecondaryTableCircuitTypeCell)this.boardTableCells[itemID]).CircuitType != ElectricCircuitType.Empty)
                        {
                            return false;
                        }
                        break;

                    default:
                        // All other item kinds count as filled when the cell's ToString gives
                        // non-empty text.
                        ElectricBoardManagementSecondaryTableCell cell = this.boardTableCells[itemID];
                        if (cell != null && !String.IsNullOrEmpty(cell.ToString()))
                        {
                            return false;
                        }
                        break;
                }
            }
            // True also for a row with no cells, or with only cells whose item IDs the type info
            // does not know.
            return true;
        }

        #region 値の設定

        /// <summary>
        /// 指定したキーのテーブルレコードセルを設定
        /// </summary>
        /// <param name="itemType">図記号アイテム</param>
        /// <param name="cell">テーブルレコードセル</param>
        public void SetCell(UInt32 typeItemID, ElectricBoardManagementSecondaryTableCell cell)
        {
            // Stores what Clone returns, built against this row's info, rather than the argument.
            // The key is forced onto the stored cell, so a cell taken from another board's layout
            // ends up filed under the new ID. No table moves or parent updates happen, even for
            // board, main line or circuit cells.
            ElectricBoardManagementSecondaryTableCell targetCell = cell.Clone(this.boardManagementInfo);
            targetCell.BoardTypeItemID = typeItemID;

            this.boardTableCells[typeItemID] = targetCell;
        }

        /// <summary>
        /// 指定したキーのテーブルレコードセルをテキストから設定を試行
        /// </summary>
        /// <param name="itemTypeId">制御盤種別の図記号アイテムID</param>
        /// <param name="targetCell">入力テキスト</param>
        /// <param name="circuitTypeSetting">回路選定表の回路種別の設定クラス</param>
        /// <param name="parentMainLineID">設定対象行の親幹線ID(0が指定された場合はrow.ParentMainLineIDが適用)</param>
        /// <param name="settedItemID">情報で設定されたアイテムのID</param>
        [return: MarshalAs(UnmanagedType.U1)]
        public Boolean SetCell(UInt32 typeItemID, String value, ElectricCircuitTypeSetting circuitTypeSetting, UInt32 parentMainLineID, ref UInt32 settedItemID)
        {
            Int32 parentIndex = 0;
            ElectricBoardTypeSettingSecondaryItemInfo itemInfo = null;
            ElectricCircuitType circuitType;
            UInt32 mainLineID = 0;
            UInt32 circuitID;

            // settedItemID stays 0 unless the input creates or finds an item. Only MainLineNumber,
            // CircuitNumber and the board branch of LoadName set it.
            settedItemID = 0;
            try
            {
                Double d;
                // The board type is resolved the same way as in the ItemInfo indexer. An unknown
                // type or item ID fails before any change is made.
                UInt32 boardTypeID = this.boardManagementInfo[this.boardItem.BoardClassificationID].BoardTypeID;
                ElectricBoardTypeSettingTypeInfo typeInfo = null;
                typeInfo = null;
                if (!this.boardManagementInfo.ReferenceBoardTypeSetting.TryGetTypeInfo(boardTypeID, ref typeInfo))
                {
                    return false;
                }

                itemInfo = null;
                if (!typeInfo.TryGetSecondaryItemInfo(typeItemID, ref itemInfo))
                {
                    return false;
                }

                switch (itemInfo.ItemType)
                {
                    case ElectricBoardTypeSettingSecondaryItemType.Free:
                        // Free items keep the text exactly as given, including null or whitespace.
                        this.SetCellText(typeItemID, value);
                        return true;

                    case ElectricBoardTypeSettingSecondaryItemType.MainLineNumber:
                        // An empty name, or a name the info already has as a main line, is refused
                        // with no change. Example: if "L-1" already exists, entering "L-1" returns
                        // false.
                        if (String.IsNullOrEmpty(value))
                        {
                            return false;
                        }

                        if (this.boardManagementInfo.ContainsMainLineItem(value))
                        {
                            return false;
                        }

                        // The new main line item is created first and then linked through
                        // SetCellMainLine with notDeleteRow false. SetCellMainLine may move rows
                        // in other tables.
                        mainLineID = this.boardManagementInfo.AddMainLineItem(value);
                        this.SetCellMainLine(typeItemID, mainLineID, false);
                        settedItemID = mainLineID;
                        return true;

                    case ElectricBoardTypeSettingSecondaryItemType.CircuitType:
                        // Circuit type text is trimmed before it is looked up in
                        // circuitTypeSetting. With no setting, ElectricCircuitType.Empty is
                        // stored, which IsEmpty treats as blank.
                        value = value.Trim();
                        if (circuitTypeSetting != null)
                        {
                            circuitType = circuitTypeSetting[value];
                        }
                        else
                        {
                            circuitType = ElectricCircuitType.Empty;
                        }
                        this.SetCellCircuitType(typeItemID, circuitType);
                        return true;

                    case ElectricBoardTypeSettingSecondaryItemType.CircuitNumber:
                        // This branch has no empty or duplicate check of its own. Whatever
                        // AddCircuitItem returns is linked, and any previous circuit on this row
                        // is dropped by SetCellCircuit.
                        circuitID = this.boardManagementInfo.AddCircuitItem(value);
                        this.SetCellCircuit(typeItemID, circuitID, false);
                        settedItemID = circuitID;
                        return true;

                    case ElectricBoardTypeSettingSecondaryItemType.CircuitNumberSubscriptKey:
                        this.SetCellText(typeItemID, value);
                        return true;

                    case ElectricBoardTypeSettingSecondaryItemType.LoadName:
                        // Text equal to the current display name returns true at once, so
                        // confirming the same name creates and relinks nothing.
                        if (this.GetDisplayTextOfLoadName() == value)
                        {
                            return true;
                        }

                        // On a switch board row that may take a board link, the name becomes a
                        // board item. Otherwise it is stored as plain text, as on distribution
                        // boards.
                        if (this.boardItem.IsSwitchBoardType && this.EnabledSetCellBoard())
                        {
                            UInt32 boardID;
                            // A zero parentMainLineID is replaced by the nearest main line at or
                            // above this row. If that lookup fails, or the ID is unknown to the
                            // info, the active main line is used instead.
                            if (parentMainLineID == 0)
                            {
                                this.TryGetParentMainLineID(ref parentMainLineID, ref parentIndex);
                            }
                            if (!this.boardManagementInfo.ContainsMainLineItem(parentMainLineID))
                            {
                                parentMainLineID = this.boardManagementInfo.ActiveMainLineID;
                            }

                            // A board with this name under the chosen main line is reused. A zero
                            // result means no such board exists, so a new one is added under that
                            // main line.
                            boardID = this.boardManagementInfo.GetBoardItem(parentMainLineID, value);
                            if (boardID == 0)
                            {
                                boardID = this.boardManagementInfo.get_MainLineItem(parentMainLineID).AddBoardItem(value, 0x80000001u);
                            }
                            // notDeleteRow false lets SetCellBoard remove the reused board's row
                            // from whatever table held it.
                            this.SetCellBoard(typeItemID, boardID, false);
                            settedItemID = boardID;
                            return true;
                        }
                        else
                        {
                            this.SetCellText(typeItemID, value);
                            return true;
                        }

                    case ElectricBoardTypeSettingSecondaryItemType.PartsCode:
                        // Like LoadName, unchanged text is a no-op. New text always becomes a text
                        // cell, on any board type.
                        if (this.GetDisplayTextOfPartsCode() == value)
                        {
                            return true;
                        }
                        this.SetCellText(typeItemID, value);
                        return true;

                    case ElectricBoardTypeSettingSecondaryItemType.PartsItemName:
                        if (this.GetDisplayTextOfPartsItemName() == value)
                        {
                            return true;
                        }
                        this.SetCellText(typeItemID, value);
                        return true;
                    case ElectricBoardTypeSettingSecondaryItemType.PowerSupplyType:
                    case ElectricBoardTypeSettingSecondaryItemType.Phase:
                    case ElectricBoardTypeSettingSecondaryItemType.Voltage:
                        // These three values are written to the main line item rather than to a
                        // cell, so every row that shows that main line sees the change. This
                        // happens only on switch board rows that hold a main line cell. Any other
                        // row falls to the break and returns false without storing anything.
                        if (this.boardItem.IsSwitchBoardType)
                        {
                            ElectricBoardManagementInfoMainLineItem mainLineItem;
                            if (this.TryGetMainLineID(ref mainLineID))
                            {
                                mainLineItem = this.boardManagementInfo.get_MainLineItem(mainLineID);

                                if (itemInfo.ItemType == ElectricBoardTypeSettingSecondaryItemType.PowerSupplyType)
                                {
                                    mainLineItem.PowerSupplyType = value;
                                    return true;
                                }
                                else if (itemInfo.ItemType == ElectricBoardTypeSettingSecondaryItemType.Phase)
                                {
                                    mainLineItem.Phase = value;
                                    return true;
                                }
                                else if (itemInfo.ItemType == ElectricBoardTypeSettingSecondaryItemType.Voltage)
                                {
                                    mainLineItem.Voltage = value;
                                    return true;
                                }
                            }
                        }
                        break;

                    case ElectricBoardTypeSettingSecondaryItemType.LoadCapacityAllSum_kVA:
                    case ElectricBoardTypeSettingSecondaryItemType.LoadCapacityAllSum_VA:
                    case ElectricBoardTypeSettingSecondaryItemType.LoadCapacityAllSum_kW:
                    case ElectricBoardTypeSettingSecondaryItemType.LoadCapacityAllSum_W:
                        // Unparsable text and negative numbers fall to the break and return false.
                        // Double.TryParse here reads the number in the current culture.
                        d = 0;
                        if (Double.TryParse(value, out d) && d >= 0)
                        {
                            Boolean isVA;
                            Boolean isKilo;
                            Double lastValue;

                            // 四捨五入
                            d = Calc.Round(d, 3);

                            // The item type gives the unit. For example, LoadCapacityAllSum_kW
                            // gives isVA false and isKilo true.
                            isVA = itemInfo.ItemType == ElectricBoardTypeSettingSecondaryItemType.LoadCapacityAllSum_kVA || itemInfo.ItemType == ElectricBoardTypeSettingSecondaryItemType.LoadCapacityAllSum_VA;
                            isKilo = itemInfo.ItemType == ElectricBoardTypeSettingSecondaryItemType.LoadCapacityAllSum_kVA || itemInfo.ItemType == ElectricBoardTypeSettingSecondaryItemType.LoadCapacityAllSum_kW;

                            lastValue = 0;
                            if (this.boardItem.IsSwitchBoardType)
                            {
                                // 制御盤
                                Boolean isTotal = false;
                                if (!this.TryGetSwitchBoardTypeLoadCapacityAllSum(isVA, isKilo, ref lastValue, ref isTotal))
                                {
                                    break;
                                }

                                // On a switch board total row the shown sum is compared against 0,
                                // so any nonzero input goes on to SetCellLoadCapacity. On such a
                                // row SetCellLoadCapacity stores nothing, because the row has no
                                // board cell, and true is still returned.
                                if (isTotal)
                                {
                                    lastValue = 0;
                                }
                            }
                            else if (this.boardItem.IsDistributionBoardType)
                            {
                                if (!this.TryGetDistributionBoardTypeLoadCapacityAllSum(isVA, isKilo, ref lastValue))
                                {
                                    break;
                                }
                            }
                            else
                            {
                                // Rows on boards that are neither switch nor distribution boards
                                // reject load capacity input.
                                break;
                            }

                            // Unchanged values are not written back but still report success.
                            // Example: the current value is 1.5 kVA and the input is "1.5", so
                            // nothing is stored and true is returned.
                            if (!Calc.IsNearValue(lastValue, d))
                            {
                                this.SetCellLoadCapacity(typeItemID, itemInfo.ItemType, d);
                            }

                            return true;
                        }
                        break;

                    case ElectricBoardTypeSettingSecondaryItemType.MainLineBranchNumber:
                    case ElectricBoardTypeSettingSecondaryItemType.MainLineMaterial:
                    case ElectricBoardTypeSettingSecondaryItemType.MainLineSize:
                    case ElectricBoardTypeSettingSecondaryItemType.MainLinePipe:
                        // On switch boards these main line detail cells can only be overwritten,
                        // never created. When the row has no cell for the item the break returns
                        // false. Other board types accept the text as given.
                        if (typeInfo.IsSwitchBoardType)
                        {
                            if (!this.boardTableCells.ContainsKey(typeItemID))
                            {
                                break;
                            }
                        }
                        this.SetCellText(typeItemID, value);
                        return true;
                }

                // Reached by every break above and by item kinds the switch does not list, such as
                // SystemDiagram or the current items. Text input for those is refused.
                return false;
            }
            finally
            {
                GC.KeepAlive(this);
            }
        }

        /// <summary>
        /// 指定したキーのテーブルレコードセルをテキストから設定を試行
        /// </summary>
        /// <param name="itemTypeId">制御盤種別の図記号アイテムID</param>
        /// <param name="targetCell">入力テキスト</param>
        /// <param name="circuitTypeSetting">回路選定表の回路種別の設定クラス</param>
        /// <param name="parentMainLineID">設定対象行の親幹線ID(0が指定された場合はrow.ParentMainLineIDが適用)</param>
        [return: MarshalAs(UnmanagedType.U1)]
        public Boolean SetCell(UInt32 typeItemID, String value, ElectricCircuitTypeSetting circuitTypeSetting, UInt32 parentMainLineID)
        {
            // The item ID reported by the full overload is thrown away.
            UInt32 dummyItemID = 0;
            return this.SetCell(typeItemID, value, circuitTypeSetting, parentMainLineID, ref dummyItemID);
        }

        /// <summary>
        /// 指定したキーのテーブルレコードセルをテキストから設定
        /// </summary>
        /// <param name="itemTypeId">制御盤種別の図記号アイテムID</param>
        /// <param name="text">テキスト</param>
        public void SetCellText(UInt32 typeItemID, String text)
        {
            // Any cell under the key is replaced by a text cell. A board, main line or circuit
            // link replaced this way is dropped without the row moves and parent updates that the
            // matching SetCell method makes.
            ElectricBoardManagementSecondaryTableTextCell cell = new ElectricBoardManagementSecondaryTableTextCell(this.boardManagementInfo);
            cell.BoardTypeItemID = typeItemID;
            cell.Text = text;
            this.boardTableCells[typeItemID] = cell;
        }

        /// <summary>
        /// 指定したキーのテーブルレコードセルを児童盤に設定
        /// </summary>
        /// <param name="itemTypeId">制御盤種別の図記号アイテムID</param>
        /// <param name="boardID">制御盤ID</param>
        public void SetCellBoard(UInt32 typeItemID, UInt32 boardID, [MarshalAs(UnmanagedType.U1)] Boolean notDeleteRow)
        {
            // Linking a board needs a main line at or above this row, as EnabledSetCellBoard
            // checks. A zero boardID skips this test, because it only clears.
            if (boardID != 0 && !this.EnabledSetCellBoard())
            {
                return;
            }

            UInt32 workBoardID = 0;
            // A board this row already holds is unlinked and, if it still exists, added back to
            // the root table under the active main line, so it stays listed somewhere. The key
            // removed is typeItemID, not the key the old board cell was found under.
            if (this.TryGetBoardID(ref workBoardID))
            {
                this.boardTableCells.Remove(typeItemID);
                if (this.boardManagementInfo.get_BoardItem(workBoardID) != null)
                {
                    ElectricBoardManagementInfo info = this.boardManagementInfo;
                    this.boardManagementInfo.RootBoardItem.BoardManagementSecondaryTable.AddChildBoard(info.ActiveMainLineID, workBoardID);
                }
            }

            // The new board's row is removed from the first table found to contain it. With
            // notDeleteRow set, RemoveChildBoard gets true for it; what that flag changes is
            // decided inside RemoveChildBoard.
            foreach (ElectricBoardManagementInfoBoardItem item in this.boardManagementInfo.BoardItems)
            {
                if (item.BoardManagementSecondaryTable.ContainsBoardRow(boardID))
                {
                    item.BoardManagementSecondaryTable.RemoveChildBoard(boardID, notDeleteRow);
                    break;
                }
            }

            // A zero boardID leaves the row without a board cell under this key. That is how
            // RemoveCell clears board links.
            if (boardID != 0)
            {
                ElectricBoardManagementSecondaryTableBoardItemCell cell = new ElectricBoardManagementSecondaryTableBoardItemCell(this.boardManagementInfo);
                cell.BoardTypeItemID = typeItemID;
                cell.BoardID = boardID;
                this.boardTableCells[typeItemID] = cell;

                ElectricBoardManagementSecondaryTable boardTable = this.boardItem.BoardManagementSecondaryTable;
                if (boardTable != null)
                {
                    // The parent IDs of this board's table are refreshed only when a board was
                    // actually linked.
                    boardTable.UpdateParentItemID();
                }
            }
        }

        /// <summary>
        /// 指定したキーのテーブルレコードセルを児童盤に設定
        /// </summary>
        /// <param name="itemTypeId">制御盤種別の図記号アイテムID</param>
        /// <param name="boardID">制御盤ID</param>
        public void SetCellBoard(UInt32 typeItemID, UInt32 boardID)
        {
            this.SetCellBoard(typeItemID, boardID, false);
        }

        /// <summary>
        /// 指定したキーのテーブルレコードセルを幹線名に設定
        /// </summary>
        /// <param name="itemTypeId">制御盤種別の図記号アイテムID</param>
        /// <param name="mainLineID">幹線名ID</param>
        public void SetCellMainLine(UInt32 typeItemID, UInt32 mainLineID, [MarshalAs(UnmanagedType.U1)] Boolean notDeleteRow)
        {
            // A main line that already has children cannot be moved onto this row. The call
            // returns without any change.
            if (mainLineID != 0)
            {
                ElectricBoardManagementInfoMainLineItem mainLineItem = this.boardManagementInfo.get_MainLineItem(mainLineID);
                if (mainLineItem != null && !mainLineItem.IsChildEmpty())
                {
                    GC.KeepAlive(this);
                    return;
                }
            }

            Boolean moveNewRowFlag = false;

            UInt32 workMainLineID = 0;
            // When this row already holds a main line, that main line is handed back to the root
            // table through AddChildMainLine. Meanwhile the cell under typeItemID is removed
            // during that call and put back afterwards. The code assumes a cell exists under
            // typeItemID whenever TryGetMainLineID succeeds; if it does not, the dictionary
            // indexer throws.
            if (this.TryGetMainLineID(ref workMainLineID))
            {
                ElectricBoardManagementSecondaryTableCell topLevelCell = this.boardTableCells[typeItemID];
                this.boardTableCells.Remove(typeItemID);
                moveNewRowFlag = true;
                if (this.boardManagementInfo.get_MainLineItem(workMainLineID) != null)
                {
                    this.boardManagementInfo.RootBoardItem.BoardManagementSecondaryTable.AddChildMainLine(workMainLineID);
                }
                this.boardTableCells[typeItemID] = topLevelCell;
            }

            foreach (ElectricBoardManagementInfoBoardItem item in this.boardManagementInfo.BoardItems)
            {
                // The new main line's row is removed from the first table found to hold it.
                // notDeleteRow is forwarded, and the second argument is always false here.
                if (item.BoardManagementSecondaryTable.ContainsMainLineRow(mainLineID))
                {
                    item.BoardManagementSecondaryTable.RemoveChildMainLine(mainLineID, false, notDeleteRow);
                    break;
                }
            }

            // The old main line cell, restored above, is now removed for good before the new cell
            // is written.
            if (moveNewRowFlag)
            {
                this.boardTableCells.Remove(typeItemID);
            }

            ElectricBoardManagementSecondaryTable boardTable = this.boardItem.BoardManagementSecondaryTable;
            if (mainLineID != 0)
            {
                // A nonzero ID becomes this row's main line cell, and the main line item records
                // this row's board as its parent board.
                ElectricBoardManagementSecondaryTableMainLineItemCell cell = new ElectricBoardManagementSecondaryTableMainLineItemCell(this.boardManagementInfo);
                cell.BoardTypeItemID = typeItemID;
                cell.MainLineID = mainLineID;
                this.boardTableCells[typeItemID] = cell;

                ElectricBoardManagementInfoMainLineItem mainLineItem = this.boardManagementInfo.get_MainLineItem(mainLineID);
                if (mainLineItem != null)
                {
                    mainLineItem.ParentBoardID = this.boardItem.ID;
                }
            }
            else
            {
                Int32 rowIndex = this.RowIndex;
                if (rowIndex != -1)
                {
                    for (Int32 i = 0; i < rowIndex; i++)
                    {
                        UInt32 tmpID = 0;
                        boardTable.Rows[i].TryGetMainLineID(ref tmpID);
                    }
                }
            }

            if (boardTable != null)
            {
                // Runs for both linking and clearing, so parent IDs in this board's table are
                // refreshed either way.
                boardTable.UpdateParentItemID();
            }

            GC.KeepAlive(this);
        }

        /// <summary>
        /// 指定したキーのテーブルレコードセルを幹線名に設定
        /// </summary>
        /// <param name="itemTypeId">制御盤種別の図記号アイテムID</param>
        /// <param name="mainLineID">幹線名ID</param>
        public void SetCellMainLine(UInt32 typeItemID, UInt32 mainLineID)
        {
            this.SetCellMainLine(typeItemID, mainLineID, false);
        }

        /// <summary>
        /// 指定したキーのテーブルレコードセルを配線系統に設定
        /// </summary>
        /// <param name="itemTypeId">制御盤種別の図記号アイテムID</param>
        /// <param name="circuitID">配線系統ID</param>
        public void SetCellCircuit(UInt32 typeItemID, UInt32 circuitID, [MarshalAs(UnmanagedType.U1)] Boolean notDeleteRow)
        {
            UInt32 workCircuitID = 0;
            // A circuit this row already holds is deleted from the info outright, unlike old
            // boards and main lines, which go back to the root table.
            if (this.TryGetCircuitID(ref workCircuitID))
            {
                this.boardTableCells.Remove(typeItemID);
                this.boardManagementInfo.RemoveCircuitItem(workCircuitID);
            }

            foreach (ElectricBoardManagementInfoBoardItem item in this.boardManagementInfo.BoardItems)
            {
                // The new circuit's row is removed from the first table found to hold it,
                // forwarding notDeleteRow.
                if (item.BoardManagementSecondaryTable.ContainsCircuitRow(circuitID))
                {
                    item.BoardManagementSecondaryTable.RemoveChildCircuit(circuitID, notDeleteRow);
                    break;
                }
            }

            ElectricBoardManagementSecondaryTable boardTable = this.boardItem.BoardManagementSecondaryTable;
            // A zero circuitID only clears. Parent IDs are refreshed only when a circuit is
            // actually linked.
            if (circuitID != 0)
            {
                ElectricBoardManagementSecondaryTableCircuitItemCell cell = new ElectricBoardManagementSecondaryTableCircuitItemCell(this.boardManagementInfo);
                cell.BoardTypeItemID = typeItemID;
                cell.CircuitID = circuitID;
                this.boardTableCells[typeItemID] = cell;

                ElectricBoardManagementSecondaryTable boardTable2 = this.boardItem.BoardManagementSecondaryTable;
                if (boardTable2 != null)
                {
                    boardTable2.UpdateParentItemID();
                }
            }
        }

        /// <summary>
        /// 指定したキーのテーブルレコードセルを配線系統に設定
        /// </summary>
        /// <param name="itemTypeId">制御盤種別の図記号アイテムID</param>
        /// <param name="circuitID">配線系統ID</param>
        public void SetCellCircuit(UInt32 typeItemID, UInt32 circuitID)
        {
            this.SetCellCircuit(typeItemID, circuitID, false);
        }

        /// <summary>
        /// 指定したキーのテーブルレコードセルを回路種別に設定
        /// </summary>
        /// <param name="itemTypeId">制御盤種別の図記号アイテムID</param>
        /// <param name="circuitType">回路種別</param>
        public void SetCellCircuitType(UInt32 typeItemID, ElectricCircuitType circuitType)
        {
            ElectricBoardManagementSecondaryTableCircuitTypeCell cell = new ElectricBoardManagementSecondaryTableCircuitTypeCell(this.boardManagementInfo);
            cell.BoardTypeItemID = typeItemID;
            cell.CircuitType = circuitType;
            // Overwrites whatever cell held the key, with no other side effects.
            this.boardTableCells[typeItemID] = cell;
        }

        /// <summary>
        /// 負荷容量のセルを設定
        /// </summary>
        /// <param name="typeItemID">図記号種別アイテムID</param>
        /// <param name="itemType">図記号アイテムの種別</param>
        /// <param name="value">値(kW・kVA)</param>
        public void SetCellLoadCapacity(UInt32 typeItemID, ElectricBoardTypeSettingSecondaryItemType itemType, Double value)
        {
            // Switch board rows write to the board item they link, and distribution board rows
            // write to the linked circuit item. Rows without such a link, or whose linked item is
            // missing, store nothing.
            if (this.boardItem.IsSwitchBoardType)
            {
                // 制御盤情報(内部に配線系統情報、製品情報を持つ)
                UInt32 boardID = 0;
                if (this.TryGetBoardID(ref boardID))
                {
                    ElectricBoardManagementInfoBoardItem boardItem = this.boardManagementInfo.get_BoardItem(boardID);
                    if (boardItem == null)
                    {
                        GC.KeepAlive(this);
                        return;
                    }

                    // 値を設定
                    switch (itemType)
                    {
                        case ElectricBoardTypeSettingSecondaryItemType.LoadCapacityAllSum_kVA:
                            // Kilo inputs are scaled to base units before they are stored, while
                            // negative values are stored unscaled. Example: 1.5 kVA is stored as
                            // LoadCapacityVA 1500, and -1 kVA is stored as -1.
                            if (value >= 0)
                            {
                                boardItem.LoadCapacityVA = value * 1000;
                            }
                            else
                            {
                                boardItem.LoadCapacityVA = value;
                            }
                            break;

                        // Base unit inputs are stored as given. Item types other than the four
                        // totals fall through every case and change nothing.
                        case ElectricBoardTypeSettingSecondaryItemType.LoadCapacityAllSum_VA:
                            boardItem.LoadCapacityVA = value;
                            break;

                        case ElectricBoardTypeSettingSecondaryItemType.LoadCapacityAllSum_kW:
                            if (value >= 0)
                            {
                                boardItem.LoadCapacityW = value * 1000;
                            }
                            else
                            {
                                boardItem.LoadCapacityW = value;
                            }
                            break;

                        case ElectricBoardTypeSettingSecondaryItemType.LoadCapacityAllSum_W:
                            boardItem.LoadCapacityW = value;
                            break;
                    }
                }
            }
            else if (this.boardItem.IsDistributionBoardType)
            {
                // 配線系統情報
                UInt32 circuitID = 0;
                if (this.TryGetCircuitID(ref circuitID))
                {
                    ElectricBoardManagementInfoCircuitItem circuitItem = this.boardManagementInfo.get_CircuitItem(circuitID);
                    if (circuitItem == null)
                    {
                        GC.KeepAlive(this);
                        return;
                    }

                    // 値を設定
                    switch (itemType)
                    {
                        // Same unit rules as the switch board branch, applied to the circuit
                        // item's fields instead.
                        case ElectricBoardTypeSettingSecondaryItemType.LoadCapacityAllSum_kVA:
                            if (value >= 0)
                            {
                                circuitItem.LoadCapacityVA = value * 1000;
                            }
                            else
                            {
                                circuitItem.LoadCapacityVA = value;
                            }
                            break;

                        case ElectricBoardTypeSettingSecondaryItemType.LoadCapacityAllSum_VA:
                            circuitItem.LoadCapacityVA = value;
                            break;

                        case ElectricBoardTypeSettingSecondaryItemType.LoadCapacityAllSum_kW:
                            if (value >= 0)
                            {
                                circuitItem.LoadCapacityW = value * 1000;
                            }
                            else
                            {
                                circuitItem.LoadCapacityW = value;
                            }
                            break;

                        case ElectricBoardTypeSettingSecondaryItemType.LoadCapacityAllSum_W:
                            circuitItem.LoadCapacityW = value;
                            break;
                    }
                }
            }
        }

        /// <summary>
        /// 指定したキーのテーブルレコードセルを単線結線図の形状に設定
        /// </summary>
        /// <param name="itemTypeId">制御盤種別の図記号アイテムID</param>
        /// <param name="switchBoardType">単線結線図の形状</param>
        public void SetCellSystemDiagram(UInt32 typeItemID, ElectricBoardManagementSystemDiagramShape diagramShape)
        {
            ElectricBoardManagementSecondaryTableSystemDiagramCell cell = new ElectricBoardManagementSecondaryTableSystemDiagramCell(this.boardManagementInfo);
            cell.BoardTypeItemID = typeItemID;
            cell.Shape = diagramShape;
            // Replaces the cell under the key. GetSystemDiagramShape and GetSystemDiagramShapes
            // read this cell back by item ID.
            this.boardTableCells[typeItemID] = cell;
        }

        #endregion

        #region 値の削除

        /// <summary>
        /// 指定したキーのテーブルレコードセルを削除
        /// </summary>
        /// <param name="systemItem">図記号アイテム</param>
        [return: MarshalAs(UnmanagedType.U1)]
        public Boolean RemoveCell(ElectricBoardTypeSettingSecondaryItemType systemItem, [MarshalAs(UnmanagedType.U1)] Boolean removeItem)
        {
            ElectricBoardTypeSettingSecondaryItemInfo itemInfo = null;
            // The item kind is turned into an item ID through the board item's type info. A kind
            // that layout does not define returns false and nothing changes.
            if (this.boardItem.BoardTypeSettingTypeInfo.TryGetSecondaryItemInfo(systemItem, ref itemInfo))
            {
                UInt32 itemTypeID = itemInfo.ItemId;
                try
                {
                    return this.RemoveCell(itemTypeID, removeItem);
                }
                finally
                {
                    GC.KeepAlive(this);
                }
            }
            return false;
        }

        /// <summary>
        /// 指定したキーのテーブルレコードセルを削除
        /// </summary>
        /// <param name="systemItem">図記号アイテム</param>
        [return: MarshalAs(UnmanagedType.U1)]
        public Boolean RemoveCell(ElectricBoardTypeSettingSecondaryItemType systemItem)
        {
            return this.RemoveCell(systemItem, false);
        }

        /// <summary>
        /// 指定したキーのテーブルレコードセルを削除
        /// </summary>
        /// <param name="tableItemID">図記号アイテムID</param>
        [return: MarshalAs(UnmanagedType.U1)]
        public Boolean RemoveCell(UInt32 typeItemID, [MarshalAs(UnmanagedType.U1)] Boolean removeItem)
        {
            ElectricBoardManagementSecondaryTableCell cell = null;
            cell = null;
            Boolean retFlag = true;
            // An absent key removes nothing and keeps retFlag true, so the method reports success.
            if (this.boardTableCells.TryGetValue(typeItemID, out cell))
            {
                // IsInstanceOfType also matches subclasses of each cell type.
                if (typeof(ElectricBoardManagementSecondaryTableBoardItemCell).IsInstanceOfType(cell))
                {
                    UInt32 boardID = ((ElectricBoardManagementSecondaryTableBoardItemCell)cell).BoardID;

                    // Clearing goes through SetCellBoard with ID 0. Because this row still holds
                    // the board, that method hands the board back to the root table. removeItem
                    // then deletes the board item itself from the info.
                    this.SetCellBoard(typeItemID, 0, false);

                    if (removeItem)
                    {
                        this.boardManagementInfo.RemoveBoardItem(boardID);
                    }
                }
                else if (typeof(ElectricBoardManagementSecondaryTableMainLineItemCell).IsInstanceOfType(cell))
                {
                    UInt32 mainLineID = ((ElectricBoardManagementSecondaryTableMainLineItemCell)cell).MainLineID;
                    // If this main line is the board's first child main line and still has at
                    // least one child board, the removal is refused. In that case the cell stays
                    // and false is returned.
                    if (this.boardItem.IndexOfChildMainLine(mainLineID) == 0)
                    {
                        ElectricBoardManagementInfoMainLineItem mainLineItem = null;
                        if (this.boardManagementInfo.TryGetMainLineItem(mainLineID, ref mainLineItem))
                        {
                            if (mainLineItem.GetChildBoardIDs().Count >= 1)
                            {
                                retFlag = false;
                            }
                        }
                    }

                    if (retFlag)
                    {
                        // Clearing through SetCellMainLine hands the old main line to the root
                        // table and refreshes parent IDs. removeItem also deletes the main line
                        // item.
                        this.SetCellMainLine(typeItemID, 0, false);

                        if (removeItem)
                        {
                            this.boardManagementInfo.RemoveMainLineItem(mainLineID);
                        }
                    }
                }
                else if (typeof(ElectricBoardManagementSecondaryTableCircuitItemCell).IsInstanceOfType(cell))
                {
                    UInt32 circuitID = ((ElectricBoardManagementSecondaryTableCircuitItemCell)cell).CircuitID;

                    // Clearing through SetCellCircuit already deletes the old circuit item from
                    // the info as part of unlinking.
                    this.SetCellCircuit(typeItemID, 0, false);

                    if (removeItem)
                    {
                        this.boardManagementInfo.RemoveCircuitItem(circuitID);
                    }
                }
                else
                {
                    // Text, circuit type, diagram and other plain cells are simply dropped.
                    this.boardTableCells.Remove(typeItemID);
                }
            }

            try
            {
                return retFlag;
            }
            finally
            {
                GC.KeepAlive(this);
            }
        }

        /// <summary>
        /// 指定したキーのテーブルレコードセルを削除
        /// </summary>
        /// <param name="itemTypeId">図記号アイテムID</param>
        [return: MarshalAs(UnmanagedType.U1)]
        public Boolean RemoveCell(UInt32 typeItemID)
        {
            return this.RemoveCell(typeItemID, false);
        }

        #endregion

        /// <summary>
        /// 別の制御盤周りに設定する行アイテムを作成
        /// </summary>
        /// <param name="otherBoardID">作成対象の制御盤ID</param>
        public ElectricBoardManagementSecondaryTableRow CloneForOtherBoard(UInt32 otherBoardID)
        {
            ElectricBoardManagementSecondaryTableRow addBoardRow;
            ElectricBoardTypeSettingTypeInfo ownerTypeInfo;
            ElectricBoardTypeSettingSecondaryItemInfo tmpSrcSysItem = null;
            ElectricBoardTypeSettingSecondaryItemInfo tmpDestSysItem = null;

            ElectricBoardManagementInfoBoardItem otherBoardItem = null;

            tmpSrcSysItem = null;
            tmpDestSysItem = null;
            String tmpItemTitle = null;

            // Returns null when either board's type info or the target board is missing. The row
            // built here is not inserted into any table.
            ownerTypeInfo = this.boardItem.BoardTypeSettingTypeInfo;
            if (ownerTypeInfo == null)
            {
                return null;
            }

            otherBoardItem = null;
            if (!this.boardManagementInfo.TryGetBoardItem(otherBoardID, ref otherBoardItem))
            {
                return null;
            }

            ElectricBoardTypeSettingTypeInfo otherTypeInfo = otherBoardItem.BoardTypeSettingTypeInfo;
            if (otherTypeInfo == null)
            {
                return null;
            }

            bool isIdentity;
            // The same board type on both sides means identical item IDs, so cells are copied
            // under their own IDs without mapping.
            isIdentity = ownerTypeInfo.TypeId == otherTypeInfo.TypeId;

            addBoardRow = new ElectricBoardManagementSecondaryTableRow(this.boardManagementInfo, otherBoardItem);
            foreach (ElectricBoardManagementSecondaryTableCell cell in this.boardTableCells.Values)
            {
                tmpSrcSysItem = null;
                // Cells whose ID this board's type does not define are dropped from the copy.
                if (!ownerTypeInfo.TryGetSecondaryItemInfo(cell.BoardTypeItemID, ref tmpSrcSysItem))
                {
                    continue;
                }

                if (isIdentity)
                {
                    addBoardRow.SetCell(tmpSrcSysItem.ItemId, cell);
                }
                else
                {
                    if (tmpSrcSysItem.ItemType != ElectricBoardTypeSettingSecondaryItemType.Free)
                    {
                        tmpDestSysItem = null;
                        // Typed items are matched by item kind. A kind the target layout lacks is
                        // dropped.
                        if (!otherTypeInfo.TryGetSecondaryItemInfo(tmpSrcSysItem.ItemType, ref tmpDestSysItem))
                        {
                            continue;
                        }
                        else
                        {
                            // A load name moved onto a non-switch board becomes plain text of the
                            // cell's ToString. Any board link in it is not carried over.
                            if (!otherTypeInfo.IsSwitchBoardType && tmpSrcSysItem.ItemType == ElectricBoardTypeSettingSecondaryItemType.LoadName)
                            {
                                addBoardRow.SetCellText(tmpDestSysItem.ItemId, cell.ToString());
                                continue;
                            }
                        }
                        // Copies go through SetCell(id, cell), so board, main line and circuit
                        // cells are cloned with their IDs but no rows are moved.
                        addBoardRow.SetCell(tmpDestSysItem.ItemId, cell);
                    }
                    else
                    {
                        // Free items have no kind to match, so they are paired by their title in
                        // the source layout. A title missing on either side drops the cell.
                        tmpItemTitle = "";
                        if (ownerTypeInfo.TryGetSecondaryItemTitle(cell.BoardTypeItemID, ref tmpItemTitle))
                        {
                            UInt32 otherItemID = 0;
                            if (otherTypeInfo.TryGetSecondaryItemID(tmpItemTitle, ref otherItemID))
                            {
                                addBoardRow.SetCell(otherItemID, cell);
                            }
                        }
                    }
                }
            }
            return addBoardRow;
        }

        /// <summary>
        /// テーブル行の値を制御盤テーブル行に移動
        /// </summary>
        public void MoveCellValueToBoardRow(ElectricBoardManagementSecondaryTableRow boardRow)
        {
            ElectricBoardTypeSettingSecondaryItemInfo sysItem = null;
            ElectricBoardManagementSecondaryTableCell cell;
            List<UInt32> removeItems;

            ElectricBoardTypeSettingTypeInfo typeInfo = this.boardItem.BoardTypeSettingTypeInfo;
            if (typeInfo == null)
            {
                GC.KeepAlive(this);
                return;
            }

            // IDs are gathered first and removed afterwards, because removing entries from a
            // Dictionary while enumerating it throws InvalidOperationException.
            removeItems = new List<UInt32>();
            foreach (ElectricBoardManagementSecondaryTableCell cell0 in this.boardTableCells.Values)
            {
                cell = cell0;

                sysItem = null;
                if (typeInfo.TryGetSecondaryItemInfo(cell.BoardTypeItemID, ref sysItem))
                {
                    // Every cell except the main line number is copied to the board row. The main
                    // line cell stays on this row.
                    if (sysItem.ItemType != ElectricBoardTypeSettingSecondaryItemType.MainLineNumber)
                    {
                        boardRow.SetCell(sysItem.ItemId, cell);
                        removeItems.Add(sysItem.ItemId);
                    }
                }
            }

            foreach (UInt32 removeItem in removeItems)
            {
                // RemoveCell with removeItem false runs the same unlinking path for board, main
                // line and circuit cells as a direct removal does. It does not just drop the
                // entry.
                this.RemoveCell(removeItem, false);
            }
        }

        /// <summary>
        /// テーブル行の値を幹線テーブル行に移動
        /// </summary>
        public void MoveCellValueToMainLineRow(ElectricBoardManagementSecondaryTableRow mainLineRow)
        {
            ElectricBoardTypeSettingSecondaryItemInfo sysItem = null;
            ElectricBoardManagementSecondaryTableCell cell;
            List<UInt32> removeItems;

            ElectricBoardTypeSettingTypeInfo typeInfo = this.boardItem.BoardTypeSettingTypeInfo;
            if (typeInfo == null)
            {
                GC.KeepAlive(this);
                return;
            }

            removeItems = new List<UInt32>();
            foreach (ElectricBoardManagementSecondaryTableCell cell0 in this.boardTableCells.Values)
            {
                cell = cell0;

                sysItem = null;
                if (typeInfo.TryGetSecondaryItemInfo(cell.BoardTypeItemID, ref sysItem))
                {
                    // Here the load name stays too. Only the remaining cells go to the main line
                    // row.
                    if (sysItem.ItemType != ElectricBoardTypeSettingSecondaryItemType.MainLineNumber && sysItem.ItemType != ElectricBoardTypeSettingSecondaryItemType.LoadName)
                    {
                        mainLineRow.SetCell(sysItem.ItemId, cell);
                        removeItems.Add(sysItem.ItemId);
                    }
                }
            }

            foreach (UInt32 removeItem in removeItems)
            {
                this.RemoveCell(removeItem, false);
            }
        }

        /// <summary>
        /// 幹線の行が空なら
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        public Boolean MainLineRowIsEmpty()
        {
            ElectricBoardTypeSettingSecondaryItemInfo sysItem = null;
            ElectricBoardTypeSettingTypeInfo typeInfo = this.boardItem.BoardTypeSettingTypeInfo;
            if (typeInfo == null)
            {
                GC.KeepAlive(this);
                // Without type info the row is reported as not empty.
                return false;
            }

            foreach (ElectricBoardManagementSecondaryTableCell cell in this.boardTableCells.Values)
            {
                sysItem = null;
                if (typeInfo.TryGetSecondaryItemInfo(cell.BoardTypeItemID, ref sysItem))
                {
                    // The row counts as empty when every cell the type info knows is a main line
                    // number cell. A row with no cells also counts as empty.
                    if (sysItem.ItemType != ElectricBoardTypeSettingSecondaryItemType.MainLineNumber)
                    {
                        GC.KeepAlive(this); return false;
                    }
                }
            }
            return true;
        }


        /// <summary>
        /// 設置盤の行が空なら
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        public Boolean BoardRowIsEmpty()
        {
            ElectricBoardTypeSettingSecondaryItemInfo sysItem = null;
            ElectricBoardTypeSettingTypeInfo typeInfo = this.boardItem.BoardTypeSettingTypeInfo;
            if (typeInfo == null)
            {
                GC.KeepAlive(this);
                return false;
            }

            foreach (ElectricBoardManagementSecondaryTableCell cell in this.boardTableCells.Values)
            {
                sysItem = null;
                if (typeInfo.TryGetSecondaryItemInfo(cell.BoardTypeItemID, ref sysItem))
                {
                    // Same test as MainLineRowIsEmpty, but only load name cells are allowed.
                    if (sysItem.ItemType != ElectricBoardTypeSettingSecondaryItemType.LoadName)
                    {
                        GC.KeepAlive(this); return false;
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// 負荷容量VAを取得
        /// </summary>
        public String GetDisplayTextOfLoadCapacityAllSum_VA([MarshalAs(UnmanagedType.U1)] Boolean isKilo, [MarshalAs(UnmanagedType.U1)] Boolean useCommaFormatting, [MarshalAs(UnmanagedType.U1)] Boolean suppressTotal)
        {
            String txt;
            Boolean isTotal;
            Double loadCapacity = 0;

            isTotal = false;
            // Switch board rows take their value from the linked board or the main line total.
            // Distribution board rows take it from the linked circuit. Any other case, or a failed
            // lookup, shows "".
            if (this.boardItem.IsSwitchBoardType)
            {
                // 制御盤
                if (!this.TryGetSwitchBoardTypeLoadCapacityAllSum(true, isKilo, ref loadCapacity, ref isTotal))
                {
                    return "";
                }
            }
            else if (this.boardItem.IsDistributionBoardType)
            {
                // 分電盤(分岐回路)
                if (!this.TryGetDistributionBoardTypeLoadCapacityAllSum(true, isKilo, ref loadCapacity))
                {
                    return "";
                }
            }
            else
            {
                return "";
            }

            // With suppressTotal set, summed main line values are hidden while individual board
            // values still show.
            if (isTotal && suppressTotal)
            {
                return "";
            }

            // Comma formatting is left to StringConvert.ConvertToCommaSeparated. Otherwise
            // Double.ToString uses the current culture.
            if (useCommaFormatting)
            {
                txt = StringConvert.ConvertToCommaSeparated(loadCapacity);
            }
            else
            {
                txt = loadCapacity.ToString();
            }
            // Only the exact text "0" is blanked, so an unset or zero capacity shows as an empty
            // cell.
            if (txt == "0")
            {
                txt = "";
            }
            // Summed values are put in parentheses to tell them apart from individual values.
            // Example: a total of 350 shows as "(350)".
            if (isTotal && !String.IsNullOrEmpty(txt))
            {
                try
                {
                    return String.Format("({0})", txt);
                }
                finally
                {
                    GC.KeepAlive(this);
                }
            }
            GC.KeepAlive(this);
            return txt;
        }

        /// <summary>
        /// 負荷容量VAを取得
        /// </summary>
        public String GetDisplayTextOfLoadCapacityAllSum_VA([MarshalAs(UnmanagedType.U1)] Boolean isKilo, [MarshalAs(UnmanagedType.U1)] Boolean useCommaFormatting)
        {
            return this.GetDisplayTextOfLoadCapacityAllSum_VA(isKilo, useCommaFormatting, false);
        }

        /// <summary>
        /// 負荷容量VAを取得
        /// </summary>
        public String GetDisplayTextOfLoadCapacityAllSum_VA([MarshalAs(UnmanagedType.U1)] Boolean isKilo)
        {
            // Neither comma formatting nor total suppression is applied.
            return this.GetDisplayTextOfLoadCapacityAllSum_VA(isKilo, false, false);
        }

        /// <summary>
        /// 負荷容量Wを取得
        /// </summary>
        public String GetDisplayTextOfLoadCapacityAllSum_W([MarshalAs(UnmanagedType.U1)] Boolean isKilo, [MarshalAs(UnmanagedType.U1)] Boolean useCommaFormatting, [MarshalAs(UnmanagedType.U1)] Boolean suppressTotal)
        {
            String txt;
            Boolean isTotal;
            Double loadCapacity = 0;

            isTotal = false;
            // Same steps as the VA version, asking for watts instead. Zero is blanked and totals
            // are put in parentheses.
            if (this.boardItem.IsSwitchBoardType)
            {
                // 制御盤
                if (!this.TryGetSwitchBoardTypeLoadCapacityAllSum(false, isKilo, ref loadCapacity, ref isTotal))
                {
                    return "";
                }
            }
            else if (this.boardItem.IsDistributionBoardType)
            {
                // 分電盤(分岐回路)
                if (!this.TryGetDistributionBoardTypeLoadCapacityAllSum(false, isKilo, ref loadCapacity))
                {
                    return "";
                }
            }
            else
            {
                return "";
            }

            if (isTotal && suppressTotal)
            {
                return "";
            }

            if (useCommaFormatting)
            {
                txt = StringConvert.ConvertToCommaSeparated(loadCapacity);
            }
            else
            {
                txt = loadCapacity.ToString();
            }
            if (txt == "0")
            {
                txt = "";
            }
            if (isTotal && !String.IsNullOrEmpty(txt))
            {
                try
                {
                    return String.Format("({0})", txt);
                }
                finally
                {
                    GC.KeepAlive(this);
                }
            }
            GC.KeepAlive(this);
            return txt;
        }

        /// <summary>
        /// 負荷容量Wを取得
        /// </summary>
        public String GetDisplayTextOfLoadCapacityAllSum_W([MarshalAs(UnmanagedType.U1)] Boolean isKilo, [MarshalAs(UnmanagedType.U1)] Boolean useCommaFormatting)
        {
            return this.GetDisplayTextOfLoadCapacityAllSum_W(isKilo, useCommaFormatting, false);
        }

        /// <summary>
        /// 負荷容量Wを取得
        /// </summary>
        public String GetDisplayTextOfLoadCapacityAllSum_W([MarshalAs(UnmanagedType.U1)] Boolean isKilo)
        {
            return this.GetDisplayTextOfLoadCapacityAllSum_W(isKilo, false, false);
        }

        /// <summary>
        /// 負荷容量VAを取得を試行
        /// </summary>
        /// <param name="isVa">真: VA 偽: W</param>
        /// <param name="isKilo">真: k 偽: none</param>
        /// <param name="value">値</param>
        /// <param name="isTotal">真: 合計値(幹線) 偽: 個別値</param>
        [return: MarshalAs(UnmanagedType.U1)]
        public Boolean TryGetSwitchBoardTypeLoadCapacityAllSum([MarshalAs(UnmanagedType.U1)] Boolean isVA, [MarshalAs(UnmanagedType.U1)] Boolean isKilo, ref Double value, ref Boolean isTotal)
        {
            // Both outputs are reset first, so callers always get 0 and non-total on failure.
            value = 0;
            isTotal = false;

            UInt32 boardID = 0;
            // A row linked to a board reports that board's own sum in the requested unit, as a
            // non-total value. A board ID unknown to the info fails.
            if (this.TryGetBoardID(ref boardID))
            {
                ElectricBoardManagementInfoBoardItem boardItem = this.boardManagementInfo.get_BoardItem(boardID);
                if (boardItem != null)
                {
                    if (isVA)
                    {
                        if (isKilo)
                        {
                            value = boardItem.LoadCapacityAllSum_kVA;
                        }
                        else
                        {
                            value = boardItem.LoadCapacityAllSum_VA;
                        }
                    }
                    else
                    {
                        if (isKilo)
                        {
                            value = boardItem.LoadCapacityAllSum_kW;
                        }
                        else
                        {
                            value = boardItem.LoadCapacityAllSum_W;
                        }
                    }
                    return true;
                }
                else
                {
                    return false;
                }
            }

            //----- 低電圧母線(=遮断器)

            ElectricBoardManagementInfoBoardItem parentBoardItem = this.boardItem;

            // A row without a board must be followed by a board row to act as a total row. The
            // last row of the table cannot be a total row.
            if (this.RowIndex + 1 >= parentBoardItem.BoardManagementSecondaryTable.Rows.Count)
            {
                return false;
            }

            Int32 topRowIndex = 0;

            UInt32 lowVoltageBusID = 0;
            if (!(this.boardItem.BoardManagementSecondaryTable.Rows[this.RowIndex + 1].TryGetBoardID(ref lowVoltageBusID)))
            {
                return false;
            }
            UInt32 parentMainLineID = 0;
            // The main line that the sum belongs to is the nearest one at or above this row,
            // usually this row itself.
            if (!this.TryGetParentMainLineID(ref parentMainLineID, ref topRowIndex))
            {
                return false;
            }

            ElectricBoardManagementSecondaryTable parentTable = this.boardItem.BoardManagementSecondaryTable;

            Int32 lastRowIndex = parentTable.Rows.Count;
            // Sums the board rows that follow, stopping at the first board whose parent main line
            // differs. Rows without a board, or with an unknown board, are skipped and do not stop
            // the sum. Example: row 2 holds main line M, rows 3 and 4 hold boards under M with 100
            // and 250, and row 5 holds a board under N. The sum is 350, flagged as a total.
            for (Int32 k = this.RowIndex; k < lastRowIndex; k++)
            {
                ElectricBoardManagementSecondaryTable parentLowVoltageBusTable = this.boardItem.BoardManagementSecondaryTable;
                ElectricBoardManagementSecondaryTableRow parentRow = parentLowVoltageBusTable.Rows[k];
                UInt32 parentRowBoardID = 0;
                if (!parentRow.TryGetBoardID(ref parentRowBoardID))
                {
                    continue;
                }
                ElectricBoardManagementInfoBoardItem parentRowBoardItem = this.boardManagementInfo.get_BoardItem(parentRowBoardID);
                if (parentRowBoardItem == null)
                {
                    continue;
                }
                if (parentRowBoardItem.ParentMainLineID != parentMainLineID)
                {
                    break;
                }
                Double rowTotalValue = 0;
                Boolean isRowTotal = false;
                if (parentRow.TryGetSwitchBoardTypeLoadCapacityAllSum(isVA, isKilo, ref rowTotalValue, ref isRowTotal))
                {
                    // Rows reaching this call hold a board cell, so they answer through the board
                    // branch above with a non-total value.
                    if (!isRowTotal)
                    {
                        value += rowTotalValue;
                    }
                }
            }
            isTotal = true;
            return true;
        }

        /// <summary>
        /// 負荷容量VAを取得
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        public Boolean TryGetDistributionBoardTypeLoadCapacityAllSum([MarshalAs(UnmanagedType.U1)] Boolean isVA, [MarshalAs(UnmanagedType.U1)] Boolean isKilo, ref Double value)
        {
            value = 0;

            UInt32 circuitID = 0;
            // Distribution board values always come from the linked circuit item and are never
            // flagged as totals. No circuit, or an unknown circuit, gives false and 0.
            if (this.TryGetCircuitID(ref circuitID))
            {
                ElectricBoardManagementInfoCircuitItem circuitItem = this.boardManagementInfo.get_CircuitItem(circuitID);
                if (circuitItem != null)
                {
                    if (isVA)
                    {
                        if (isKilo)
                        {
                            value = circuitItem.LoadCapacityAllSum_kVA;
                        }
                        else
                        {
                            value = circuitItem.LoadCapacityAllSum_VA;
                        }
                    }
                    else
                    {
                        if (isKilo)
                        {
                            value = circuitItem.LoadCapacityAllSum_kW;
                        }
                        else
                        {
                            value = circuitItem.LoadCapacityAllSum_W;
                        }
                    }
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// 機器VAを取得
        /// </summary>
        public String GetDisplayTextOfLoadCapacityIndividual_VA([MarshalAs(UnmanagedType.U1)] Boolean isKilo)
        {
            try
            {
                // The raw VA list is formatted with isKilo deciding the unit. A switch board row
                // yields an empty list.
                return ElectricBoardManagementInfo.CreateDisplayTextCommaSeparatedForDouble(this.GetLoadCapacityIndividual(true), isKilo, true);
            }
            finally
            {
                GC.KeepAlive(this);
            }
        }

        /// <summary>
        /// 機器Wを取得
        /// </summary>
        public String GetDisplayTextOfLoadCapacityIndividual_W([MarshalAs(UnmanagedType.U1)] Boolean isKilo)
        {
            try
            {
                return ElectricBoardManagementInfo.CreateDisplayTextCommaSeparatedForDouble(this.GetLoadCapacityIndividual(false), isKilo, true);
            }
            finally
            {
                GC.KeepAlive(this);
            }
        }

        /// <summary>
        /// 機器容量のリスト(W/VA)
        /// </summary>
        /// <param name="isVA">真: VA 偽: W</param>
        public List<Double> GetLoadCapacityIndividual([MarshalAs(UnmanagedType.U1)] Boolean isVA)
        {
            // Only distribution board rows have individual capacities. Every other case returns a
            // new empty list.
            if (this.boardItem.IsSwitchBoardType)
            {
                // 制御盤
                return new List<Double>();
            }
            else if (this.boardItem.IsDistributionBoardType)
            {
                // 配線系統
                UInt32 circuitID = 0;
                if (this.TryGetCircuitID(ref circuitID))
                {
                    ElectricBoardManagementInfoCircuitItem circuitItem = this.boardManagementInfo.get_CircuitItem(circuitID);
                    if (circuitItem != null)
                    {
                        try
                        {
                            if (isVA)
                            {
                                // Returns the circuit item's own property value, not a list built
                                // here.
                                return circuitItem.LoadCapacityIndividual_VA;
                            }
                            else
                            {
                                return circuitItem.LoadCapacityIndividual_W;
                            }
                        }
                        finally
                        {
                            GC.KeepAlive(this);
                        }
                    }
                }
            }
            return new List<Double>();
        }

        /// <summary>
        /// 供給種別を取得
        /// </summary>
        public String GetDisplayTextOfPowerSupplyType()
        {
            // Only switch board rows holding a main line show a power supply type. Distribution
            // board rows always show "".
            if (this.boardItem.IsSwitchBoardType)
            {
                // 制御盤
                UInt32 mainLineID = 0;
                if (this.TryGetMainLineID(ref mainLineID))
                {
                    ElectricBoardManagementInfoMainLineItem mainLineItem;
                    mainLineItem = this.boardManagementInfo.get_MainLineItem(mainLineID);
                    if (mainLineItem != null)
                    {
                        try
                        {
                            return mainLineItem.PowerSupplyType;
                        }
                        finally
                        {
                            GC.KeepAlive(this);
                        }
                    }
                }
            }
            return "";
        }

        /// <summary>
        /// 相を取得
        /// </summary>
        public String GetDisplayTextOfPhase()
        {
            // Distribution board rows join the linked circuit's phases with
            // CreateDisplayTextCommaSeparated. With no circuit an empty collection is joined.
            if (this.boardItem.IsDistributionBoardType)
            {
                // 分電盤(分岐回路)
                ElectricBoardManagementInfoCircuitItem circuitItem;
                StringCollection phaseCollection = new StringCollection();
                UInt32 circuitID = 0;
                if (this.TryGetCircuitID(ref circuitID))
                {
                    circuitItem = this.boardManagementInfo.get_CircuitItem(circuitID);
                    if (circuitItem != null)
                    {
                        phaseCollection = circuitItem.Phases;
                    }
                }
                try
                {
                    return ElectricBoardManagementInfo.CreateDisplayTextCommaSeparated(phaseCollection);
                }
                finally
                {
                    GC.KeepAlive(this);
                }
            }
            else if (this.boardItem.IsSwitchBoardType)
            {
                // 制御盤
                UInt32 mainLineID = 0;
                // Switch board rows show the phase text stored on the linked main line item.
                if (this.TryGetMainLineID(ref mainLineID))
                {
                    ElectricBoardManagementInfoMainLineItem mainLineItem;
                    mainLineItem = this.boardManagementInfo.get_MainLineItem(mainLineID);
                    if (mainLineItem != null)
                    {
                        try
                        {
                            return mainLineItem.Phase;
                        }
                        finally
                        {
                            GC.KeepAlive(this);
                        }
                    }
                }
            }
            return "";
        }

        /// <summary>
        /// 電圧を取得
        /// </summary>
        public String GetDisplayTextOfVoltage()
        {
            // Distribution rows format the circuit's voltage list. Switch rows show the main
            // line's voltage text.
            if (this.boardItem.IsDistributionBoardType)
            {
                // 分電盤(分岐回路)
                ElectricBoardManagementInfoCircuitItem circuitItem;
                List<Double> phaseList = new List<Double>();

                UInt32 circuitID = 0;
                if (this.TryGetCircuitID(ref circuitID))
                {
                    circuitItem = this.boardManagementInfo.get_CircuitItem(circuitID);
                    if (circuitItem != null)
                    {
                        phaseList = circuitItem.Voltages;
                    }
                }

                try
                {
                    return ElectricBoardManagementInfo.CreateDisplayTextCommaSeparatedForDouble(phaseList, false, false);
                }
                finally
                {
                    GC.KeepAlive(this);
                }
            }
            else if (this.boardItem.IsSwitchBoardType)
            {
                // 制御盤
                UInt32 mainLineID = 0;
                if (this.TryGetMainLineID(ref mainLineID))
                {
                    ElectricBoardManagementInfoMainLineItem mainLineItem;
                    mainLineItem = this.boardManagementInfo.get_MainLineItem(mainLineID);
                    if (mainLineItem != null)
                    {
                        try
                        {
                            return mainLineItem.Voltage;
                        }
                        finally
                        {
                            GC.KeepAlive(this);
                        }
                    }
                }
            }
            return "";
        }

        /// <summary>
        /// 定格電流の総計を表す文字列を取得
        /// </summary>
        public String GetDisplayTextOfOpeRatedCurrentAllSum([MarshalAs(UnmanagedType.U1)] Boolean isKilo, [MarshalAs(UnmanagedType.U1)] Boolean suppressTotal)
        {
            String txt;
            Boolean isTotal;
            Double value = 0;
            isTotal = false;
            // Same layout as the load capacity text: linked board or summed main line on switch
            // boards, circuit on distribution boards. Comma formatting is always used here.
            if (this.boardItem.IsSwitchBoardType)
            {
                // 制御盤
                if (!this.TryGetSwitchBoardTypeOpeRatedCurrentAllSum(isKilo, ref value, ref isTotal))
                {
                    return "";
                }
            }
            else if (this.boardItem.IsDistributionBoardType)
            {
                // 分電盤(分岐回路)
                if (!this.TryGetDistributionBoardTypeOpeRatedCurrentAllSum(isKilo, ref value))
                {
                    return "";
                }
            }
            else
            {
                return "";
            }

            if (isTotal && suppressTotal)
            {
                return "";
            }

            txt = StringConvert.ConvertToCommaSeparated(value);
            // Only the exact text "0" is blanked, and totals are put in parentheses, as for load
            // capacity.
            if (txt == "0")
            {
                txt = "";
            }

            if (isTotal && !String.IsNullOrEmpty(txt))
            {
                try
                {
                    return String.Format("({0})", txt);
                }
                finally
                {
                    GC.KeepAlive(this);
                }
            }

            try
            {
                return txt;
            }
            finally
            {
                GC.KeepAlive(this);
            }
        }

        /// <summary>
        /// 定格電流の総計を表す文字列を取得
        /// </summary>
        public String GetDisplayTextOfOpeRatedCurrentAllSum([MarshalAs(UnmanagedType.U1)] Boolean isKilo)
        {
            return this.GetDisplayTextOfOpeRatedCurrentAllSum(isKilo, false);
        }

        /// <summary>
        /// 定格電流総合計値を取得(制御盤)
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        public Boolean TryGetSwitchBoardTypeOpeRatedCurrentAllSum([MarshalAs(UnmanagedType.U1)]Boolean isKilo, ref Double value, ref Boolean isTotal)
        {
            value = 0;
            isTotal = false;

            UInt32 boardID = 0;
            // Same walk as TryGetSwitchBoardTypeLoadCapacityAllSum, reading rated current instead.
            // A linked board gives its own value, and a main line row followed by a board row sums
            // its boards.
            if (this.TryGetBoardID(ref boardID))
            {
                ElectricBoardManagementInfoBoardItem boardItem = this.boardManagementInfo.get_BoardItem(boardID);
                if (boardItem != null)
                {
                    if (isKilo)
                    {
                        value = boardItem.OpeRatedCurrentAllSum_kA;
                    }
                    else
                    {
                        value = boardItem.OpeRatedCurrentAllSum_A;
                    }
                    GC.KeepAlive(this);
                    return true;
                }
                else
                {
                    return false;
                }
            }

            //----- 低電圧母線(=遮断器)

            ElectricBoardManagementInfoBoardItem parentBoardItem = this.boardItem;

            if (this.RowIndex + 1 >= parentBoardItem.BoardManagementSecondaryTable.Rows.Count)
            {
                return false;
            }

            Int32 topRowIndex = 0;

            UInt32 lowVoltageBusID = 0;
            if (!(this.boardItem.BoardManagementSecondaryTable.Rows[this.RowIndex + 1].TryGetBoardID(ref lowVoltageBusID)))
            {
                return false;
            }
            UInt32 parentMainLineID = 0;
            if (!this.TryGetParentMainLineID(ref parentMainLineID, ref topRowIndex))
            {
                return false;
            }

            ElectricBoardManagementSecondaryTable parentTable = this.boardItem.BoardManagementSecondaryTable;

            Int32 lastRowIndex = parentTable.Rows.Count;
            // Sums rated current of the following board rows under the same parent main line and
            // stops at the first board with another parent.
            for (Int32 k = this.RowIndex; k < lastRowIndex; k++)
            {
                ElectricBoardManagementSecondaryTable parentLowVoltageBusTable = this.boardItem.BoardManagementSecondaryTable;
                ElectricBoardManagementSecondaryTableRow parentRow = parentLowVoltageBusTable.Rows[k];
                UInt32 parentRowBoardID = 0;
                if (!parentRow.TryGetBoardID(ref parentRowBoardID))
                {
                    continue;
                }
                ElectricBoardManagementInfoBoardItem parentRowBoardItem = this.boardManagementInfo.get_BoardItem(parentRowBoardID);
                if (parentRowBoardItem == null)
                {
                    continue;
                }
                if (parentRowBoardItem.ParentMainLineID != parentMainLineID)
                {
                    break;
                }
                Double rowTotalValue = 0;
                Boolean isRowTotal = false;
                if (parentRow.TryGetSwitchBoardTypeOpeRatedCurrentAllSum(isKilo, ref rowTotalValue, ref isRowTotal))
                {
                    if (!isRowTotal)
                    {
                        value += rowTotalValue;
                    }
                }
            }
            isTotal = true;
            return true;
        }

        /// <summary>
        /// 定格電流総合計値を取得(分電盤)
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        public Boolean TryGetDistributionBoardTypeOpeRatedCurrentAllSum([MarshalAs(UnmanagedType.U1)] Boolean isKilo, ref Double value)
        {
            value = 0;

            UInt32 circuitID = 0;
            // Distribution rows read the circuit's rated current sum and never flag it as a total.
            if (this.TryGetCircuitID(ref circuitID))
            {
                ElectricBoardManagementInfoCircuitItem circuitItem = this.boardManagementInfo.get_CircuitItem(circuitID);
                if (circuitItem != null)
                {
                    if (isKilo)
                    {
                        value = circuitItem.OpeRatedCurrentAllSum_kA;
                    }
                    else
                    {
                        value = circuitItem.OpeRatedCurrentAllSum_A;
                    }
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// 最大電流の総計を表す文字列を取得
        /// </summary>
        public String GetDisplayTextOfOpeMaxCurrentAllSum([MarshalAs(UnmanagedType.U1)] Boolean isKilo, [MarshalAs(UnmanagedType.U1)] Boolean suppressTotal)
        {
            String txt;
            Boolean isTotal;
            Double value = 0;

            isTotal = false;
            // Same as the rated current text, reading maximum current instead.
            if (this.boardItem.IsSwitchBoardType)
            {
                // 制御盤
                if (!this.TryGetSwitchBoardTypeOpeMaxCurrentAllSum(isKilo, ref value, ref isTotal))
                {
                    return "";
                }
            }
            else if (this.boardItem.IsDistributionBoardType)
            {
                // 分電盤(分岐回路)
                if (!this.TryGetDistributionBoardTypeOpeMaxCurrentAllSum(isKilo, ref value))
                {
                    return "";
                }
            }
            else
            {
                return "";
            }

            if (isTotal && suppressTotal)
            {
                return "";
            }

            txt = StringConvert.ConvertToCommaSeparated(value);
            if (txt == "0")
            {
                txt = "";
            }

            if (isTotal && !String.IsNullOrEmpty(txt))
            {
                try
                {
                    return String.Format("({0})", txt);
                }
                finally
                {
                    GC.KeepAlive(this);
                }
            }

            try
            {
                return txt;
            }
            finally
            {
                GC.KeepAlive(this);
            }
        }
        /// <summary>
        /// 最大電流の総計を表す文字列を取得
        /// </summary>
        public String GetDisplayTextOfOpeMaxCurrentAllSum([MarshalAs(UnmanagedType.U1)] Boolean isKilo)
        {
            return this.GetDisplayTextOfOpeMaxCurrentAllSum(isKilo, false);
        }

        /// <summary>
        /// 最大電流総合計値を取得(制御盤)
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        public Boolean TryGetSwitchBoardTypeOpeMaxCurrentAllSum([MarshalAs(UnmanagedType.U1)]Boolean isKilo, ref Double value, ref Boolean isTotal)
        {
            value = 0;
            isTotal = false;

            UInt32 boardID = 0;
            // Same walk as the rated current version, reading maximum current.
            if (this.TryGetBoardID(ref boardID))
            {
                ElectricBoardManagementInfoBoardItem boardItem = this.boardManagementInfo.get_BoardItem(boardID);
                if (boardItem != null)
                {
                    if (isKilo)
                    {
                        value = boardItem.OpeMaxCurrentAllSum_kA;
                    }
                    else
                    {
                        value = boardItem.OpeMaxCurrentAllSum_A;
                    }
                    GC.KeepAlive(this);
                    return true;
                }
                else
                {
                    return false;
                }
            }

            //----- 低電圧母線(=遮断器)

            ElectricBoardManagementInfoBoardItem parentBoardItem = this.boardItem;

            if (this.RowIndex + 1 >= parentBoardItem.BoardManagementSecondaryTable.Rows.Count)
            {
                return false;
            }

            Int32 topRowIndex = 0;

            UInt32 lowVoltageBusID = 0;
            if (!(this.boardItem.BoardManagementSecondaryTable.Rows[this.RowIndex + 1].TryGetBoardID(ref lowVoltageBusID)))
            {
                return false;
            }
            UInt32 parentMainLineID = 0;
            if (!this.TryGetParentMainLineID(ref parentMainLineID, ref topRowIndex))
            {
                return false;
            }

            ElectricBoardManagementSecondaryTable parentTable = this.boardItem.BoardManagementSecondaryTable;

            Int32 lastRowIndex = parentTable.Rows.Count;
            // Sums maximum current of the following board rows under the same parent main line.
            for (Int32 k = this.RowIndex; k < lastRowIndex; k++)
            {
                ElectricBoardManagementSecondaryTable parentLowVoltageBusTable = this.boardItem.BoardManagementSecondaryTable;
                ElectricBoardManagementSecondaryTableRow parentRow = parentLowVoltageBusTable.Rows[k];
                UInt32 parentRowBoardID = 0;
                if (!parentRow.TryGetBoardID(ref parentRowBoardID))
                {
                    continue;
                }
                ElectricBoardManagementInfoBoardItem parentRowBoardItem = this.boardManagementInfo.get_BoardItem(parentRowBoardID);
                if (parentRowBoardItem == null)
                {
                    continue;
                }
                if (parentRowBoardItem.ParentMainLineID != parentMainLineID)
                {
                    break;
                }
                Double rowTotalValue = 0;
                Boolean isRowTotal = false;
                if (parentRow.TryGetSwitchBoardTypeOpeMaxCurrentAllSum(isKilo, ref rowTotalValue, ref isRowTotal))
                {
                    if (!isRowTotal)
                    {
                        value += rowTotalValue;
                    }
                }
            }
            isTotal = true;
            return true;
        }

        /// <summary>
        /// 最大電流総合計値を取得(分電盤)
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        public Boolean TryGetDistributionBoardTypeOpeMaxCurrentAllSum([MarshalAs(UnmanagedType.U1)] Boolean isKilo, ref Double value)
        {
            value = 0;

            UInt32 circuitID = 0;
            // Distribution rows read the circuit's maximum current sum.
            if (this.TryGetCircuitID(ref circuitID))
            {
                ElectricBoardManagementInfoCircuitItem circuitItem = this.boardManagementInfo.get_CircuitItem(circuitID);
                if (circuitItem != null)
                {
                    if (isKilo)
                    {
                        value = circuitItem.OpeMaxCurrentAllSum_kA;
                    }
                    else
                    {
                        value = circuitItem.OpeMaxCurrentAllSum_A;
                    }
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// 定格電流個別を表す文字列を取得
        /// </summary>
        public String GetDisplayTextOfOpeRatedCurrentIndividual()
        {
            ElectricBoardManagementInfoCircuitItem circuitItem;
            List<Double> values = new List<Double>();
            // Only distribution board rows have individual current values. Others format an empty
            // list.
            if (this.boardItem.IsDistributionBoardType)
            {
                // 分電盤
                UInt32 circuitID = 0;
                if (this.TryGetCircuitID(ref circuitID))
                {
                    circuitItem = this.boardManagementInfo.get_CircuitItem(circuitID);
                    if (circuitItem != null)
                    {
                        values = circuitItem.OpeRatedCurrentIndividual;
                    }
                }
            }

            try
            {
                return ElectricBoardManagementInfo.CreateDisplayTextCommaSeparatedForDouble(values, false, true);
            }
            finally
            {
                GC.KeepAlive(this);
            }
        }

        /// <summary>
        /// 最大電流個別を表す文字列を取得
        /// </summary>
        public String GetDisplayTextOfOpeMaxCurrentIndividual()
        {
            ElectricBoardManagementInfoCircuitItem circuitItem;
            List<Double> values = new List<Double>();
            // Same as the rated current text, reading maximum current values.
            if (this.boardItem.IsDistributionBoardType)
            {
                // 分電盤
                UInt32 circuitID = 0;
                if (this.TryGetCircuitID(ref circuitID))
                {
                    circuitItem = this.boardManagementInfo.get_CircuitItem(circuitID);
                    if (circuitItem != null)
                    {
                        values = circuitItem.OpeMaxCurrentIndividual;
                    }
                }
            }

            try
            {
                return ElectricBoardManagementInfo.CreateDisplayTextCommaSeparatedForDouble(values, false, true);
            }
            finally
            {
                GC.KeepAlive(this);
            }
        }
        #region 施工場所

        /// <summary>
        /// 施工場所を表す文字列を取得
        /// </summary>
        public String GetDisplayTextOfConstructionSection()
        {
            ElectricBoardManagementInfoCircuitItem circuitItem;
            StringCollection tags = new StringCollection();
            // Construction sections come only from a distribution board's circuit item. Otherwise
            // an empty collection is joined.
            if (this.boardItem.IsDistributionBoardType)
            {
                // 分電盤(分岐回路)
                UInt32 circuitID = 0;
                if (this.TryGetCircuitID(ref circuitID))
                {
                    circuitItem = this.boardManagementInfo.get_CircuitItem(circuitID);
                    if (circuitItem != null)
                    {
                        tags = circuitItem.ConstructionSections;
                    }
                }
            }

            try
            {
                return ElectricBoardManagementInfo.CreateDisplayTextCommaSeparated(tags);
            }
            finally
            {
                GC.KeepAlive(this);
            }
        }

        /// <summary>
        /// 始動方式を表す文字列を取得
        /// </summary>
        public String GetDisplayTextOfStartMethod()
        {
            ElectricBoardManagementInfoCircuitItem circuitItem;
            StringCollection tags = new StringCollection();
            // Start methods follow the same rule as construction sections.
            if (this.boardItem.IsDistributionBoardType)
            {
                // 分電盤(分岐回路)
                UInt32 circuitID = 0;
                if (this.TryGetCircuitID(ref circuitID))
                {
                    circuitItem = this.boardManagementInfo.get_CircuitItem(circuitID);
                    if (circuitItem != null)
                    {
                        tags = circuitItem.StartMethods;
                    }
                }
            }

            try
            {
                return ElectricBoardManagementInfo.CreateDisplayTextCommaSeparated(tags);
            }
            finally
            {
                GC.KeepAlive(this);
            }
        }

        /// <summary>
        /// 負荷名称を表す文字列を取得
        /// </summary>
        public String GetDisplayTextOfLoadName()
        {
            // Switch board rows show the linked board item's name and nothing else.
            if (this.boardItem.IsSwitchBoardType)
            {
                // 制御盤
                UInt32 boardID = 0;
                if (this.TryGetBoardID(ref boardID))
                {
                    ElectricBoardManagementInfoBoardItem boardItem = this.boardManagementInfo.get_BoardItem(boardID);
                    if (boardItem != null)
                    {
                        try
                        {
                            return boardItem.Name;
                        }
                        finally
                        {
                            GC.KeepAlive(this);
                        }
                    }
                }
            }
            else if (this.boardItem.IsDistributionBoardType)
            {
                // 分電盤(分岐回路)
                ElectricBoardManagementInfoCircuitItem circuitItem;

                ElectricBoardTypeSettingSecondaryItemInfo sysItem = null;
                ElectricBoardManagementSecondaryTableCell cell = null;
                sysItem = null;
                cell = null;
                // Distribution board rows prefer their own load name cell text. A missing or empty
                // cell falls back to the circuit item's load names joined.
                if (this.boardItem.BoardTypeSettingTypeInfo.TryGetSecondaryItemInfo(ElectricBoardTypeSettingSecondaryItemType.LoadName, ref sysItem))
                {
                    cell = null;
                    UInt32 sysItemTypeID = sysItem.ItemId;
                    Boolean retVal = this.boardTableCells.TryGetValue(sysItemTypeID, out cell);
                    GC.KeepAlive(this);
                    if (retVal)
                    {
                        String name = cell.ToString();
                        if (!String.IsNullOrEmpty(name))
                        {
                            return name;
                        }
                    }
                }

                UInt32 circuitID = 0;
                if (this.TryGetCircuitID(ref circuitID))
                {
                    circuitItem = this.boardManagementInfo.get_CircuitItem(circuitID);
                    if (circuitItem != null)
                    {
                        try
                        {
                            return ElectricBoardManagementInfo.CreateDisplayTextCommaSeparated(circuitItem.LoadNames);
                        }
                        finally
                        {
                            GC.KeepAlive(this);
                        }
                    }
                }
            }
            GC.KeepAlive(this);
            return "";
        }

        /// <summary>
        /// 部品表コードを表す文字列を取得
        /// </summary>
        public String GetDisplayTextOfPartsCode()
        {
            ElectricBoardManagementInfoCircuitItem circuitItem;

            ElectricBoardManagementSecondaryTableCell cell = null;

            ElectricBoardTypeSettingSecondaryItemInfo sysItem = null;
            // Unlike load name, this applies to every board type. The own parts code cell wins,
            // and the linked circuit's codes are the fallback.
            if (this.boardItem.BoardTypeSettingTypeInfo.TryGetSecondaryItemInfo(ElectricBoardTypeSettingSecondaryItemType.PartsCode, ref sysItem))
            {
                cell = null;
                UInt32 sysItemTypeID = sysItem.ItemId;
                Boolean retVal = this.boardTableCells.TryGetValue(sysItemTypeID, out cell);
                GC.KeepAlive(this);
                if (retVal)
                {
                    String code = cell.ToString();
                    if (!String.IsNullOrEmpty(code))
                    {
                        return code;
                    }
                }
            }

            UInt32 circuitID = 0;
            if (this.TryGetCircuitID(ref circuitID))
            {
                circuitItem = this.boardManagementInfo.get_CircuitItem(circuitID);
                if (circuitItem != null)
                {
                    try
                    {
                        return ElectricBoardManagementInfo.CreateDisplayTextCommaSeparated(circuitItem.PartsCodes);
                    }
                    finally
                    {
                        GC.KeepAlive(this);
                    }
                }
            }
            GC.KeepAlive(this);
            return "";
        }

        /// <summary>
        /// 部品表品名を表す文字列を取得
        /// </summary>
        public String GetDisplayTextOfPartsItemName()
        {
            ElectricBoardManagementInfoCircuitItem circuitItem;

            ElectricBoardManagementSecondaryTableCell cell = null;

            ElectricBoardTypeSettingSecondaryItemInfo sysItem = null;
            // Same fallback order as the parts code, for parts item names.
            if (this.boardItem.BoardTypeSettingTypeInfo.TryGetSecondaryItemInfo(ElectricBoardTypeSettingSecondaryItemType.PartsItemName, ref sysItem))
            {
                cell = null;
                UInt32 sysItemTypeID = sysItem.ItemId;
                Boolean retVal = this.boardTableCells.TryGetValue(sysItemTypeID, out cell);
                GC.KeepAlive(this);
                if (retVal)
                {
                    String name = cell.ToString();
                    if (!String.IsNullOrEmpty(name))
                    {
                        return name;
                    }
                }
            }

            UInt32 circuitID = 0;
            if (this.TryGetCircuitID(ref circuitID))
            {
                circuitItem = this.boardManagementInfo.get_CircuitItem(circuitID);
                if (circuitItem != null)
                {
                    try
                    {
                        return ElectricBoardManagementInfo.CreateDisplayTextCommaSeparated(circuitItem.PartsItemNames);
                    }
                    finally
                    {
                        GC.KeepAlive(this);
                    }
                }
            }
            GC.KeepAlive(this);
            return "";
        }

        /// <summary>
        /// 回路符号添字リストを表す文字列を取得
        /// </summary>
        public String GetDisplayTextOfCircuitNumberSubscriptList()
        {
            ElectricBoardManagementInfoCircuitItem circuitItem;
            StringCollection tags = new StringCollection();
            // Subscript lists come from a distribution board's circuit item and are formatted by
            // CreateDisplayTextCircuitNumberSubscript.
            if (this.boardItem.IsDistributionBoardType)
            {
                // 分電盤(分岐回路)
                UInt32 circuitID = 0;
                if (this.TryGetCircuitID(ref circuitID))
                {
                    circuitItem = this.boardManagementInfo.get_CircuitItem(circuitID);
                    if (circuitItem != null)
                    {
                        tags = circuitItem.CircuitNumberSubscriptList;
                    }
                }
            }

            try
            {
                return ElectricBoardManagementInfo.CreateDisplayTextCircuitNumberSubscript(tags);
            }
            finally
            {
                GC.KeepAlive(this);
            }
        }

        /// <summary>
        /// 回路符号添字2リストを表す文字列を取得
        /// </summary>
        public String GetDisplayTextOfCircuitNumberSubscript2List()
        {
            ElectricBoardManagementInfoCircuitItem circuitItem;
            StringCollection tags = new StringCollection();
            // Same as the first subscript list, reading the second list.
            if (this.boardItem.IsDistributionBoardType)
            {
                // 分電盤(分岐回路)
                UInt32 circuitID = 0;
                if (this.TryGetCircuitID(ref circuitID))
                {
                    circuitItem = this.boardManagementInfo.get_CircuitItem(circuitID);
                    if (circuitItem != null)
                    {
                        tags = circuitItem.CircuitNumberSubscript2List;
                    }
                }
            }

            try
            {
                return ElectricBoardManagementInfo.CreateDisplayTextCircuitNumberSubscript(tags);
            }
            finally
            {
                GC.KeepAlive(this);
            }
        }
        /// <summary>
        /// 回路符号添字3リストを表す文字列を取得
        /// </summary>
        public String GetDisplayTextOfCircuitNumberSubscript3List()
        {
            ElectricBoardManagementInfoCircuitItem circuitItem;
            StringCollection tags = new StringCollection();
            // Same as the first subscript list, reading the third list.
            if (this.boardItem.IsDistributionBoardType)
            {
                // 分電盤(分岐回路)
                UInt32 circuitID = 0;
                if (this.TryGetCircuitID(ref circuitID))
                {
                    circuitItem = this.boardManagementInfo.get_CircuitItem(circuitID);
                    if (circuitItem != null)
                    {
                        tags = circuitItem.CircuitNumberSubscript3List;
                    }
                }
            }

            try
            {
                return ElectricBoardManagementInfo.CreateDisplayTextCircuitNumberSubscript(tags);
            }
            finally
            {
                GC.KeepAlive(this);
            }
        }

        #endregion

        /// <summary>
        /// 部品点数を表す文字列を取得を試行
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        public Boolean TryGetPartCount(ref Int32 count)
        {
            count = 0;
            ElectricBoardManagementInfoBoardItem boardItem;
            ElectricBoardManagementInfoCircuitItem circuitItem;

            UInt32 circuitID = 0;
            UInt32 boardID = 0;

            // A circuit link is checked before a board link, so a row holding both reports the
            // circuit's machine count.
            if (this.TryGetCircuitID(ref circuitID))
            {
                circuitItem = this.boardManagementInfo.get_CircuitItem(circuitID);
                if (circuitItem == null)
                {
                    return false;
                }
                count = circuitItem.MachineEntityList.Count;
                GC.KeepAlive(this);
                return true;
            }
            else if (this.TryGetBoardID(ref boardID))
            {
                boardItem = this.boardManagementInfo.get_BoardItem(boardID);
                if (boardItem == null)
                {
                    return false;
                }
                count = boardItem.MachineEntityList.Count;
                GC.KeepAlive(this);
                return true;
            }
            return false;
        }

        /// <summary>
        /// 部品点数を表す文字列を取得
        /// </summary>
        public String GetDisplayTextOfPartCount()
        {
            Int32 count = 0;
            if (this.TryGetPartCount(ref count))
            {
                String result;
                // A count of zero shows as an empty cell, like other zero values in this row.
                if (count == 0)
                {
                    result = "";
                }
                else
                {
                    result = StringConvert.ConvertToCommaSeparated(count);
                }
                GC.KeepAlive(this);
                return result;
            }
            GC.KeepAlive(this);
            return "";
        }

        /// <summary>
        /// 指定した単線結線図形状のインデックスを取得
        /// </summary>
        public ElectricBoardManagementSystemDiagramShape GetSystemDiagramShape(Int32 index)
        {
            Int32 count;
            ElectricBoardTypeSettingTypeInfo typeInfo = null;

            ElectricBoardTypeSettingSecondaryItemInfo sysItem = null;

            // The board type is resolved through the classification entry, and a missing
            // classification or type gives None.
            ElectricBoardClassificationItem classificationItem = this.boardManagementInfo[this.boardItem.BoardClassificationID];
            if (classificationItem == null)
            {
                GC.KeepAlive(this);
                return ElectricBoardManagementSystemDiagramShape.None;
            }
            typeInfo = null;
            UInt32 classificationBoardTypeID = classificationItem.BoardTypeID;
            if (!this.boardManagementInfo.ReferenceBoardTypeSetting.TryGetTypeInfo(classificationBoardTypeID, ref typeInfo))
            {
                GC.KeepAlive(this);
                return ElectricBoardManagementSystemDiagramShape.None;
            }
            // A negative index is tested only after the type lookups succeed. It gives None either
            // way.
            if (index < 0)
            {
                return ElectricBoardManagementSystemDiagramShape.None;
            }
            count = 0;
            foreach (ElectricBoardTypeSettingSecondaryItemInfo sysItem0 in typeInfo.SecondaryItemList)
            {
                sysItem = sysItem0;

                if (sysItem.ItemType == ElectricBoardTypeSettingSecondaryItemType.SystemDiagram)
                {
                    count++;
                    // index is zero-based among SystemDiagram items in the type layout's order.
                    // Example: index 1 stops at the second SystemDiagram item, because count
                    // reaches 2 there. A matching item whose cell is missing or of another type
                    // gives None.
                    if (count > index)
                    {
                        ElectricBoardManagementSecondaryTableSystemDiagramCell cell = this.get_Cell(sysItem.ItemId) as ElectricBoardManagementSecondaryTableSystemDiagramCell;
                        if (cell != null)
                        {
                            GC.KeepAlive(this);
                            return cell.Shape;
                        }
                        GC.KeepAlive(this);
                        return ElectricBoardManagementSystemDiagramShape.None;
                    }
                }
            }
            // An index past the number of SystemDiagram items also gives None.
            return ElectricBoardManagementSystemDiagramShape.None;
        }

        /// <summary>
        /// 単線結線図形状のリストを取得
        /// </summary>
        public ElectricBoardManagementSystemDiagramShape[] GetSystemDiagramShapes()
        {
            List<ElectricBoardManagementSystemDiagramShape> shapes = new List<ElectricBoardManagementSystemDiagramShape>();
            ElectricBoardTypeSettingTypeInfo typeInfo = null;
            ElectricBoardTypeSettingSecondaryItemInfo sysItem = null;
            ElectricBoardClassificationItem classificationItem = this.boardManagementInfo[this.boardItem.BoardClassificationID];
            if (classificationItem == null)
            {
                GC.KeepAlive(this);
                return shapes.ToArray();
            }
            typeInfo = null;
            UInt32 classificationBoardTypeID = classificationItem.BoardTypeID;
            if (!this.boardManagementInfo.ReferenceBoardTypeSetting.TryGetTypeInfo(classificationBoardTypeID, ref typeInfo))
            {
                GC.KeepAlive(this);
                return shapes.ToArray();
            }
            // Adds one entry per SystemDiagram item in layout order, using None where the row has
            // no diagram cell. Index i of the array matches GetSystemDiagramShape(i).
            foreach (ElectricBoardTypeSettingSecondaryItemInfo sysItem0 in typeInfo.SecondaryItemList)
            {
                sysItem = sysItem0;

                if (sysItem.ItemType == ElectricBoardTypeSettingSecondaryItemType.SystemDiagram)
                {
                    ElectricBoardManagementSecondaryTableSystemDiagramCell cell2 = this.get_Cell(sysItem.ItemId) as ElectricBoardManagementSecondaryTableSystemDiagramCell;
                    if (cell2 != null)
                    {
                        shapes.Add(cell2.Shape);
                    }
                    else
                    {
                        shapes.Add(ElectricBoardManagementSystemDiagramShape.None);
                    }
                }
            }
            GC.KeepAlive(this);
            return shapes.ToArray();
        }

        /// <summary>
        /// 器具のID列を取得
        /// </summary>
        public List<EntityKey> GetPartEntityIDs()
        {
            UInt32 circuitID = 0;
            // The circuit link is tried first, and a row with a board link reports that board's
            // machines. The circuit and board lookups are not checked for null here.
            if (this.TryGetCircuitID(ref circuitID))
            {
                try
                {
                    return this.boardManagementInfo.get_CircuitItem(circuitID).MachineEntityList;
                }
                finally
                {
                    GC.KeepAlive(this);
                }
            }
            UInt32 boardID = 0;
            if (this.TryGetBoardID(ref boardID))
            {
                return this.boardManagementInfo.get_BoardItem(boardID).MachineEntityList;
            }
            GC.KeepAlive(this);
            return new List<EntityKey>();
        }

        /// <summary>
        /// 電線・固定車のID列を取得
        /// </summary>
        public List<EntityKey> GetWireEntityIDs()
        {
            UInt32 circuitID = 0;
            // Wires and fixtures come only from a linked circuit. Any other row gives an empty
            // list.
            if (this.TryGetCircuitID(ref circuitID))
            {
                try
                {
                    return this.boardManagementInfo.get_CircuitItem(circuitID).WireAndFixtureEntityList;
                }
                finally
                {
                    GC.KeepAlive(this);
                }
            }
            return new List<EntityKey>();
        }

        /// <summary>
        /// 器具等のID列を取得
        /// </summary>
        public List<EntityKey> GetEntityIDs()
        {
            List<EntityKey> entityIDs = new List<EntityKey>();
            // Part IDs are taken as they are, duplicates included. A wire ID is added only when it
            // is not already in the list, which costs a linear Contains per wire.
            entityIDs.AddRange(this.GetPartEntityIDs());
            foreach (EntityKey id in this.GetWireEntityIDs())
            {
                if (!entityIDs.Contains(id))
                {
                    entityIDs.Add(id);
                }
            }
            GC.KeepAlive(this);
            return entityIDs;
        }

        #endregion

        #region Serialize

        /// <summary>
        /// ディクショナリから復元
        /// </summary>
        public void Read(DictionaryReader reader, String key)
        {
            int count = 0;
            // Keys are built from the caller's prefix. Example: key "Row.3." reads
            // "Row.3.CellCount", and then each cell from "Row.3.Cell.0.", "Row.3.Cell.1." and so
            // on. Existing cells are not cleared first.
            reader.ReadInt32(key + "CellCount", ref count);
            for (int i = 0; i < count; i++)
            {
                string workKey = key + "Cell." + i + ".";
                byte v1 = 0;
                reader.ReadByte(workKey + "CellType", ref v1);
                // The stored byte is cast to the cell type enum, and CreateInstance picks the cell
                // class from it.
                ElectricBoardManagementSecondaryTableCellType cType = (ElectricBoardManagementSecondaryTableCellType)v1;
                ElectricBoardManagementSecondaryTableCell cell = ElectricBoardManagementSecondaryTableCell.CreateInstance(cType, this.boardManagementInfo);
                // A cell type CreateInstance cannot build is skipped, and the index still
                // advances.
                if (cell != null)
                {
                    cell.Read(reader, workKey);
                    // Cells are filed under the item ID read back from their own data. A later
                    // cell with the same ID replaces an earlier one.
                    this.boardTableCells[cell.BoardTypeItemID] = cell;
                }
            }
        }

        /// <summary>
        /// ディクショナリに保存
        /// </summary>
        public void Write(DictionaryWriter writer, String key)
        {
            // The count written equals the number of cells, and the indexes run 0 to count-1,
            // matching the loop in Read. The cell type byte that Read expects is left to each
            // cell's own Write under the same prefix.
            writer.WriteInt32(key + "CellCount", this.boardTableCells.Count);
            int i = 0;
            foreach (ElectricBoardManagementSecondaryTableCell cell in this.boardTableCells.Values)
            {
                string workKey = key + "Cell." + i + ".";
                cell.Write(writer, workKey);
                i++;
            }
        }

        # endregion

        /// <summary>
        /// 機器セットのコピー
        /// </summary>
        public void Copy(ElectricBoardManagementSecondaryTableRow source)
        {
            // The source's cells replace all of this row's cells. Each copy is made by Clone
            // against this row's info, and the source's item IDs are kept. No table moves or
            // parent updates happen.
            this.boardTableCells.Clear();
            foreach (ElectricBoardManagementSecondaryTableCell cell in source.boardTableCells.Values)
            {
                UInt32 boardTypeItemID = cell.BoardTypeItemID;
                this.boardTableCells[boardTypeItemID] = cell.Clone(this.boardManagementInfo);
            }
        }

        /// <summary>
        /// Builds a row bound to the given info and board item and fills it with copies of this
        /// row's cells. The new row is not placed in any table.
        /// </summary>
        public ElectricBoardManagementSecondaryTableRow Clone(ElectricBoardManagementInfo boardManagementInfo, ElectricBoardManagementInfoBoardItem boardItem)
        {
            ElectricBoardManagementSecondaryTableRow row = new ElectricBoardManagementSecondaryTableRow(boardManagementInfo, boardItem);
            row.Copy(this);
            return row;
        }

        #region 同値比較

        /// <summary>
        /// Objectを比較して、２つのObjectが同じの場合はtrueを返す
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        public override Boolean Equals(object obj)
        {
            // Rows are equal when they hold the same item IDs and each pair of cells is equal by
            // the cell's own Equals. The board and info references are not compared.
            ElectricBoardManagementSecondaryTableRow srcRow = obj as ElectricBoardManagementSecondaryTableRow;
            if (srcRow == null)
            {
                return false;
            }

            // A different cell count rules out equality before any cell is compared.
            Int32 lastCount = srcRow.boardTableCells.Count;
            if (this.boardTableCells.Count != lastCount)
            {
                GC.KeepAlive(this);
                return false;
            }

            foreach (UInt32 typeItemID in this.boardTableCells.Keys)
            {
                // Every key of this row must exist in the other row. Together with the equal
                // count, the two rows then have the same key set.
                Boolean retVal = srcRow.boardTableCells.ContainsKey(typeItemID);
                GC.KeepAlive(srcRow);
                if (!retVal)
                {
                    GC.KeepAlive(this);
                    return false;
                }

                // Each cell's Equals decides; get_Cell cannot return null here because the key was
                // just found.
                if (!this.boardTableCells[typeItemID].Equals(srcRow.get_Cell(typeItemID)))
                {
                    GC.KeepAlive(this);
                    return false;
                }
            }

            // Reached only when all cells matched, including when both rows are empty.
            return true;
        }
        #endregion
    }
    #endregion
}
#pragma warning restore 1591
