/*
 * Models one row of a board management table as a map from item type ID to typed cells: text,
 * circuit type, or links to a board, main line or circuit held in the shared management info.
 * Display getters resolve each item's text from those linked board and circuit records. The
 * SetCell methods store values and keep the other boards' tables in step: they move boards, main
 * lines and circuits between tables and refresh parent IDs. Much of the logic depends on row
 * position, because a main line cell governs the rows below it until the next one. Read, Write,
 * Copy and Clone persist or duplicate only the cell map.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using SpreadsheetGear;
using ValleLia.Math;

namespace ValleLia.Tools
{
    /// <summary>分電盤管理表の行が保持する情報のクラス</summary>
    [Serializable]
    public class ElectricBoardManagementTableRow
    {
        /// <summary>分電盤管理情報</summary>
        [NonSerialized()]
        private ElectricBoardManagementInfo boardManagementInfo = null;

        /// <summary>分電盤情報</summary>
        [NonSerialized()]
        private ElectricBoardManagementInfoBoardItem boardItem = null;

        /// <summary>分電盤セルマップ(項目種別IDをキー、分電盤管理表のセル情報を値とするマップ)</summary>
        private Dictionary<uint, ElectricBoardManagementTableCell> boardTableCells = null;


        #region コンストラクタ

        /// <summary>コンストラクタ</summary>
        /// <param name="boardManagementInfo">分電盤管理情報</param>
        /// <param name="boardItem">分電盤情報</param>
        public ElectricBoardManagementTableRow(ElectricBoardManagementInfo boardManagementInfo, ElectricBoardManagementInfoBoardItem boardItem)
        {
            // The constructor only stores the two references and does not add the row to any
            // table. RowIndex and the position-based checks give -1 or default answers until the
            // board's table Rows holds this same instance.
            this.boardTableCells = new Dictionary<uint, ElectricBoardManagementTableCell>();

            this.boardManagementInfo = boardManagementInfo;
            this.boardItem = boardItem;
        }

        #endregion


        #region プロパティ

        /// <summary>親分電盤管理表を取得する</summary>
        public ElectricBoardManagementTable ParentTable
        {
            // Reached through the board item, so the result is the owning board's table even if
            // this row has not been added to its Rows yet.
            get { return this.boardItem.BoardManagementTable; }
        }

        /// <summary>分電盤管理表のセル情報を取得する</summary>
        public Dictionary<uint, ElectricBoardManagementTableCell> Cells
        {
            // Returns the live dictionary. Edits made through it skip the unlinking and parent
            // updates that SetCellBoard, SetCellMainLine and SetCellCircuit perform.
            get { return this.boardTableCells; }
        }

        /// <summary>分電盤管理表のセル情報を取得する</summary>
        /// <param name="itemTypeID">項目種別ID</param>
        /// <returns>分電盤管理表のセル情報</returns>
        public ElectricBoardManagementTableCell get_Cell(uint itemTypeID)
        {
            ElectricBoardManagementTableCell _boardTableCellIfExsits = null;
            // Unlike indexing Cells directly, a missing ID yields null instead of an exception.
            if (!this.boardTableCells.TryGetValue(itemTypeID, out _boardTableCellIfExsits))
            {
                return null;
            }
            return _boardTableCellIfExsits;
        }

        /// <summary>行Indexを取得する</summary>
        public int RowIndex
        {
            get
            {
                // Returns -1 when the board has no table or when this instance is not in its Rows.
                // The scan compares references, because the class overrides Equals but declares no
                // == operator, so a different row with equal cells does not match. Each call walks
                // the list, which costs O(rows).
                ElectricBoardManagementTable boardManagementTable = this.boardItem.BoardManagementTable;
                if ( boardManagementTable == null )
                {
                    return -1;
                }

                for (int idx = 0; idx < boardManagementTable.Rows.Count; ++idx)
                {
                    if (boardManagementTable.Rows[idx] == this)
                    {
                        return idx;
                    }
                }

                return -1;
            }
        }

        /// <summary>分電盤項目情報を取得する</summary>
        /// <param name="itemTypeID">項目種別ID</param>
        /// <returns>分電盤項目情報</returns>
        [System.Runtime.CompilerServices.IndexerName("ItemInfo")]
        public ElectricBoardTypeSettingItemInfo this[uint itemTypeID]
        {
            get
            {
                ElectricBoardTypeSettingItemInfo boardTypeSettingItemInfo = null;

                ElectricBoardTypeSettingTypeInfo boardTypeSettingTypeInfo = null;
                boardTypeSettingItemInfo = null;
                // Resolves the setting in three steps: the board classification gives a board type
                // ID, the type ID gives the type info, and the item ID gives the item info. Any
                // missing step returns null. The caller receives Clone() of the stored item info,
                // not the instance held by the setting.
                uint boardTypeID = this.boardManagementInfo[this.boardItem.BoardClassificationID].BoardTypeID;
                boardTypeSettingTypeInfo = null;
                if (!this.boardManagementInfo.ReferenceBoardTypeSetting.TryGetTypeInfo(boardTypeID, ref boardTypeSettingTypeInfo))
                {
                    return null;
                }
                boardTypeSettingItemInfo = null;
                if (!boardTypeSettingTypeInfo.TryGetItemInfo(itemTypeID, ref boardTypeSettingItemInfo))
                {
                    return null;
                }
                return boardTypeSettingItemInfo.Clone();
            }
        }

        #endregion


        #region public メソッド

        /// <summary>分電盤管理表の指定した項目IDのセル情報を保持しているかどうかを取得する</summary>
        /// <param name="typeItemID">項目種別ID</param>
        /// <returns>分電盤管理表の指定した項目IDのセル情報を保持しているかどうか</returns>
        public bool Contains( uint typeItemID )
        {
            // Only tests whether the key is present. A key whose cell has empty text still counts
            // as contained.
            return this.boardTableCells.ContainsKey( typeItemID );
        }

        /// <summary>分電盤管理表の指定した項目IDのセル情報を取得を試行する</summary>
        /// <param name="typeItemID">項目種別ID</param>
        /// <param name="cell">分電盤管理表のセル情報</param>
        /// <returns>取得した場合はtrue、取得できなかった場合はfalse</returns>
        public bool TryGetCell(uint typeItemID, ref ElectricBoardManagementTableCell cell)
        {
            // On a miss, TryGetValue assigns null to cell, so the caller's variable is overwritten
            // even when the result is false.
            return this.boardTableCells.TryGetValue(typeItemID, out cell);
        }

        /// <summary>分電盤管理表の分電盤IDを取得を試行する</summary>
        /// <param name="boardID">分電盤ID</param>
        /// <returns>取得した場合はtrue、取得できなかった場合はfalse</returns>
        public bool TryGetBoardID(ref uint boardID)
        {
            // Returns the ID from the first cell whose runtime type is the board item cell, in
            // dictionary enumeration order. When no such cell exists, boardID keeps the caller's
            // value. Board rows, main line rows and circuit rows are told apart by this kind of
            // type test rather than by item ID.
            Dictionary<uint,ElectricBoardManagementTableCell>.ValueCollection.Enumerator itEnd = this.boardTableCells.Values.GetEnumerator();
            while(itEnd.MoveNext() == true)
            {
                ElectricBoardManagementTableBoardItemCell tableBoardItemCell = itEnd.Current as ElectricBoardManagementTableBoardItemCell;
                if (tableBoardItemCell == null)
                {
                    continue;
                }

                boardID = tableBoardItemCell.BoardID;
                return true;
            }

            return false;
        }

        /// <summary>分電盤管理表の幹線IDを取得を試行する</summary>
        /// <param name="mainLineID">幹線ID</param>
        /// <returns>取得した場合はtrue、取得できなかった場合はfalse</returns>
        public bool TryGetMainLineID(ref uint mainLineID)
        {
            // Same scan as TryGetBoardID, but for the main line cell type. A row that holds one
            // marks the start of a main line section for the rows below it.
            Dictionary<uint,ElectricBoardManagementTableCell>.ValueCollection.Enumerator itEnd = this.boardTableCells.Values.GetEnumerator();
            while(itEnd.MoveNext() == true)
            {
                ElectricBoardManagementTableMainLineItemCell tableBoardItemCell = itEnd.Current as ElectricBoardManagementTableMainLineItemCell;
                if (tableBoardItemCell == null)
                {
                    continue;
                }

                mainLineID = tableBoardItemCell.MainLineID;
                return true;
            }

            return false;
        }

        /// <summary>分電盤管理表の回路IDを取得を試行する</summary>
        /// <param name="circuitID">回路ID</param>
        /// <returns>取得した場合はtrue、取得できなかった場合はfalse</returns>
        public bool TryGetCircuitID(ref uint circuitID)
        {
            // Same scan for the circuit cell type, which links the row to a circuit item of a
            // distribution board.
            Dictionary<uint,ElectricBoardManagementTableCell>.ValueCollection.Enumerator itEnd = this.boardTableCells.Values.GetEnumerator();
            while(itEnd.MoveNext() == true)
            {
                ElectricBoardManagementTableCircuitItemCell tableBoardItemCell = itEnd.Current as ElectricBoardManagementTableCircuitItemCell;
                if (tableBoardItemCell == null)
                {
                    continue;
                }

                circuitID = tableBoardItemCell.CircuitID;
                return true;
            }

            return false;
        }


        /// <summary>分電盤管理表の親分電盤の幹線ID（起点から近しい経路を優先）を取得を試行する</summary>
        /// <param name="mainLineID">幹線ID</param>
        /// <returns>取得した場合はtrue、取得できなかった場合はfalse</returns>
        public bool TryGetParentMainLineID(ref uint mainLineID)
        {
            // Without a table it returns false and leaves mainLineID untouched. Every other path
            // returns true.
            if (this.boardItem.BoardManagementTable == null)
            {
                return false;
            }

            ElectricBoardManagementTable boardTable = this.boardItem.BoardManagementTable;
            uint parentMainLineID = this.boardManagementInfo.ActiveMainLineID;
            for (int idx = 0; idx < boardTable.Rows.Count; ++idx)
            {
                uint tmpMainLineID = 0;
                parentMainLineID = ((boardTable.Rows[idx].TryGetMainLineID(ref tmpMainLineID) == false) ? parentMainLineID : tmpMainLineID);
                if (boardTable.Rows[idx] == this)
                {
                    break;
                }
            }

            mainLineID = parentMainLineID;
            return true;
        }

        /// <summary>分電盤管理表の分電盤セル情報を設定可能な状態かを取得する</summary>
        public bool EnabledSetCellBoard()
        {
            // A board link needs a main line in this row or in any row above it, so the board has
            // a section to belong to. A row that is not found (RowIndex -1) skips the loop and
            // returns false. A board with no table places no restriction and returns true.
            if (this.boardItem.BoardManagementTable != null)
            {
                ElectricBoardManagementTable boardTable = this.boardItem.BoardManagementTable;
                int rowIndex = this.RowIndex;
                uint mainLineID = 0;
                for (int idx = 0; idx <= rowIndex; ++idx)
                {
                    if (boardTable.Rows[idx].TryGetMainLineID(ref mainLineID) == true)
                    {
                        return true;
                    }
                }

                return false;
            }

            return true;
        }

        /// <summary>分電盤管理表の幹線情報を削除可能な状態かを取得する</summary>
        public bool EnabledRemoveCellMainLine()
        {
            // Removal is allowed at once when a main line exists in a row above this one.
            if (this.boardItem.BoardManagementTable != null)
            {
                ElectricBoardManagementTable boardTable = this.boardItem.BoardManagementTable;
                int rowIndex = this.RowIndex;
                uint tmpMainLineID = 0;
                for (int idx = 0; idx < rowIndex; ++idx)
                {
                    if (boardTable.Rows[idx].TryGetMainLineID(ref tmpMainLineID) == true)
                    {
                        return true;
                    }
                }

                // Otherwise it scans from this row down to the next row that starts its own main
                // line. If any row in that span, this one included, links a board, the boards
                // would lose their governing main line, so removal is refused.
                int loopIndex;
                uint tmpBoardID = 0;
                for (loopIndex = rowIndex; loopIndex < boardTable.Rows.Count; ++loopIndex)
                {
                    if (loopIndex != rowIndex && boardTable.Rows[loopIndex].TryGetMainLineID(ref tmpMainLineID) == true)
                    {
                        break;
                    }

                    if (boardTable.Rows[loopIndex].TryGetBoardID(ref tmpBoardID) == true)
                    {
                        return false;
                    }
                }

                // A root table whose child main line list has exactly one entry also refuses
                // removal.
                if (boardTable.IsRootBoardTable() && boardTable.GetChildMainLineIDs().Count == 1 )
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>分電盤管理表の行が空かどうかを取得する</summary>
        public bool IsEmpty()
        {
            // Each cell is judged by its item type in this board's type setting, and cells whose
            // ID is not in that setting are skipped. Computed items are judged by their display
            // text, which comes from the linked board or circuit records. A row can therefore be
            // non-empty even when its own cells hold only IDs.
            ElectricBoardTypeSettingItemInfo boardTypeSettingItemInfo = null;

            Dictionary<uint,ElectricBoardManagementTableCell>.KeyCollection.Enumerator itEnd = this.boardTableCells.Keys.GetEnumerator();
            while (itEnd.MoveNext() == true)
            {
                uint itemID = itEnd.Current;

                boardTypeSettingItemInfo = null;
                if (this.boardItem.BoardTypeSettingTypeInfo.TryGetItemInfo(itemID, ref boardTypeSettingItemInfo) == false)
                {
                    continue;
                }

                if (boardTypeSettingItemInfo.ItemType == ElectricBoardTypeSettingItemInfo.SystemItem.LoadCapacityAllSum_kVA)
                {
                    // The sum getters render a zero value as "", so a zero capacity counts as
                    // empty.
                    if (string.IsNullOrEmpty(this.GetDisplayTextOfLoadCapacityAllSum_VA(true)) == false)
                    {
                        return false;
                    }
                }
                else if (boardTypeSettingItemInfo.ItemType == ElectricBoardTypeSettingItemInfo.SystemItem.LoadCapacityAllSum_VA)
                {
                    if (string.IsNullOrEmpty(this.GetDisplayTextOfLoadCapacityAllSum_VA(false)) == false)
                    {
                        return false;
                    }
                }
                else if (boardTypeSettingItemInfo.ItemType == ElectricBoardTypeSettingItemInfo.SystemItem.LoadCapacityAllSum_kW)
                {
                    if (string.IsNullOrEmpty(this.GetDisplayTextOfLoadCapacityAllSum_W(true)) == false)
                    {
                        return false;
                    }
                }
                else if (boardTypeSettingItemInfo.ItemType == ElectricBoardTypeSettingItemInfo.SystemItem.LoadCapacityAllSum_W)
                {
                    if (string.IsNullOrEmpty(this.GetDisplayTextOfLoadCapacityAllSum_W(false)) == false)
                    {
                        return false;
                    }
                }
                else if (boardTypeSettingItemInfo.ItemType == ElectricBoardTypeSettingItemInfo.SystemItem.LoadCapacityIndividual_kVA)
                {
                    // For the individual capacities the first flag selects VA (true) or W (false)
                    // values, and the second selects kilo formatting.
                    if (string.IsNullOrEmpty(ElectricBoardManagementInfo.CreateDisplayTextCommaSeparatedForDouble(this.GetLoadCapacityIndividual(true), true)) == false)
                    {
                        return false;
                    }
                }
                else if (boardTypeSettingItemInfo.ItemType == ElectricBoardTypeSettingItemInfo.SystemItem.LoadCapacityIndividual_VA)
                {
                    if (string.IsNullOrEmpty(ElectricBoardManagementInfo.CreateDisplayTextCommaSeparatedForDouble(this.GetLoadCapacityIndividual(true), false)) == false)
                    {
                        return false;
                    }
                }
                else if (boardTypeSettingItemInfo.ItemType == ElectricBoardTypeSettingItemInfo.SystemItem.LoadCapacityIndividual_kW)
                {
                    if (string.IsNullOrEmpty(ElectricBoardManagementInfo.CreateDisplayTextCommaSeparatedForDouble(this.GetLoadCapacityIndividual(false), true)) == false)
                    {
                        return false;
                    }
                }
                else if (boardTypeSettingItemInfo.ItemType == ElectricBoardTypeSettingItemInfo.SystemItem.LoadCapacityIndividual_W)
                {
                    if (string.IsNullOrEmpty(ElectricBoardManagementInfo.CreateDisplayTextCommaSeparatedForDouble(this.GetLoadCapacityIndividual(false), false)) == false)
                    {
                        return false;
                    }
                }
                else if (boardTypeSettingItemInfo.ItemType == ElectricBoardTypeSettingItemInfo.SystemItem.Phase)
                {
                    if (string.IsNullOrEmpty(this.GetDisplayTextOfPhase()) == false)
                    {
                        return false;
                    }
                }
                else if (boardTypeSettingItemInfo.ItemType == ElectricBoardTypeSettingItemInfo.SystemItem.Voltage)
                {
                    if (string.IsNullOrEmpty(this.GetDisplayTextOfVoltage()) == false)
                    {
                        return false;
                    }
                }
                else if (boardTypeSettingItemInfo.ItemType == ElectricBoardTypeSettingItemInfo.SystemItem.OpeMaxCurrent)
                {
                    if (string.IsNullOrEmpty(this.GetDisplayTextOfOpeMaxCurrent()) == false)
                    {
                        return false;
                    }
                }
                else if (boardTypeSettingItemInfo.ItemType == ElectricBoardTypeSettingItemInfo.SystemItem.ConstructionSection)
                {
                    if (string.IsNullOrEmpty(this.GetDisplayTextOfConstructionSection()) == false)
                    {
                        return false;
                    }
                }
                else if (boardTypeSettingItemInfo.ItemType == ElectricBoardTypeSettingItemInfo.SystemItem.StartMethod)
                {
                    if (string.IsNullOrEmpty(this.GetDisplayTextOfStartMethod()) == false)
                    {
                        return false;
                    }
                }
                else if (boardTypeSettingItemInfo.ItemType == ElectricBoardTypeSettingItemInfo.SystemItem.LoadName)
                {
                    if (string.IsNullOrEmpty(this.GetDisplayTextOfLoadName()) == false)
                    {
                        return false;
                    }
                }
                else if (boardTypeSettingItemInfo.ItemType == ElectricBoardTypeSettingItemInfo.SystemItem.PartsCode)
                {
                    if (string.IsNullOrEmpty(this.GetDisplayTextOfPartsCode()) == false)
                    {
                        return false;
                    }
                }
                else if (boardTypeSettingItemInfo.ItemType == ElectricBoardTypeSettingItemInfo.SystemItem.PartsItemName)
                {
                    if (string.IsNullOrEmpty(this.GetDisplayTextOfPartsItemName()) == false)
                    {
                        return false;
                    }
                }
                else if (boardTypeSettingItemInfo.ItemType == ElectricBoardTypeSettingItemInfo.SystemItem.CircuitType)
                {
                    // A circuit type cell counts as filled when it holds anything other than
                    // ElectricCircuitType.Empty.
                    if (((ElectricBoardManagementTableCircuitTypeCell)this.boardTableCells[itemID]).CircuitType != ElectricCircuitType.Empty)
                    {
                        return false;
                    }
                }
                else
                {
                    // Other items fall back to the cell's own ToString text. A null cell is
                    // treated as empty.
                    ElectricBoardManagementTableCell cell = this.boardTableCells[itemID];
                    if (cell != null && !string.IsNullOrEmpty(cell.ToString()))
                    {
                        return false;
                    }
                }
            }

            return true;
        }

        /// <summary>分電盤管理表のセル情報を設定する</summary>
        /// <param name="typeItemID">項目種別ID</param>
        /// <param name="cell">分電盤管理表のセル情報</param>
        public void SetCell(uint typeItemID, ElectricBoardManagementTableCell cell)
        {
            // The clone is bound to this row's management info and re-keyed to typeItemID, so the
            // source cell is never shared between rows. None of the board, main line or circuit
            // linking side effects run here.
            ElectricBoardManagementTableCell tableCell = cell.Clone(this.boardManagementInfo);
            tableCell.BoardTypeItemID = typeItemID;
            this.boardTableCells[typeItemID] = tableCell;
        }

        /// <summary>
        /// Turns edited text into a cell according to the item's system type in this board's type
        /// setting. It returns false when the board type or the item is unknown, and for item types
        /// it does not handle.
        /// </summary>
        public bool SetCell(uint typeItemID, string value, ElectricCircuitTypeSetting circuitTypeSetting, uint mainLineID)
        {
            ElectricBoardTypeSettingItemInfo boardTypeSettingItemInfo = null;

            ElectricBoardTypeSettingTypeInfo boardTypeSettingTypeInfo = null;
            boardTypeSettingItemInfo = null;
            uint boardTypeID = this.boardManagementInfo[this.boardItem.BoardClassificationID].BoardTypeID;
            boardTypeSettingTypeInfo = null;
            if (!this.boardManagementInfo.ReferenceBoardTypeSetting.TryGetTypeInfo(boardTypeID, ref boardTypeSettingTypeInfo))
            {
                return false;
            }

            boardTypeSettingItemInfo = null;
            if (!boardTypeSettingTypeInfo.TryGetItemInfo(typeItemID, ref boardTypeSettingItemInfo))
            {
                return false;
            }

            if (boardTypeSettingItemInfo.ItemType == ElectricBoardTypeSettingItemInfo.SystemItem.None)
            {
                // ユーザ提供項目
                this.SetCellText(typeItemID, value);
                return true;
            }
            else if (boardTypeSettingItemInfo.ItemType == ElectricBoardTypeSettingItemInfo.SystemItem.MainLineNumber)
            {
                // 幹線No.
                if (string.IsNullOrEmpty(value))
                {
                    // An empty name or a name that already exists is rejected. Otherwise a new
                    // main line item is created first, and this row then becomes its header
                    // through SetCellMainLine.
                    return false;
                }
                if ( this.boardManagementInfo.ContainsMainLineItem(value) )
                {
                    return false;
                }
                uint mainLineItemID = this.boardManagementInfo.AddMainLineItem(value);
                this.SetCellMainLine(typeItemID, mainLineItemID);
                return true;
            }
            else if (boardTypeSettingItemInfo.ItemType == ElectricBoardTypeSettingItemInfo.SystemItem.CircuitType)
            {
                // 回路種別
                value = value.Trim();
                ElectricCircuitType circuitType;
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
            }
            else if (boardTypeSettingItemInfo.ItemType == ElectricBoardTypeSettingItemInfo.SystemItem.CircuitNumber)
            {
                // 回路No.
                uint circuitItemID = this.boardManagementInfo.AddCircuitItem(value);
                this.SetCellCircuit(typeItemID, circuitItemID);
                return true;
            }
            else if (boardTypeSettingItemInfo.ItemType == ElectricBoardTypeSettingItemInfo.SystemItem.CircuitNumberSubscript )
            {
                // 回路No.（編集記号）
                this.SetCellText(typeItemID, value);
                return true;
            }
            else if (boardTypeSettingItemInfo.ItemType == ElectricBoardTypeSettingItemInfo.SystemItem.LoadName)
            {
                // 負荷名称
                if( this.GetDisplayTextOfLoadName() == value )
                {
                    return true;
                }
                // On a switchboard row under a main line, the name identifies a child board. The
                // main line used is the one passed in; if that is zero, the one governing this
                // row; if that ID is not a known main line, the active one. The board is looked up
                // by name under that line and created with AddBoardItem when absent, then linked.
                // Other rows store the name as plain text.
                if ( this.boardItem.IsSwitchBoardType && this.EnabledSetCellBoard())
                {
                    if (mainLineID == 0)
                    {
                        this.TryGetParentMainLineID(ref mainLineID);
                    }
                    if (!this.boardManagementInfo.ContainsMainLineItem(mainLineID))
                    {
                        mainLineID = this.boardManagementInfo.ActiveMainLineID;
                    }
                    uint childBoardID = this.boardManagementInfo.GetBoardItem(mainLineID, value);
                    if (childBoardID == 0)
                    {
                        childBoardID = this.boardManagementInfo.get_MainLineItem(mainLineID).AddBoardItem(value, 0x80000001u);
                    }
                    this.SetCellBoard(typeItemID, childBoardID);
                    return true;
                }
                else
                {
                    this.SetCellText(typeItemID, value);
                    return true;
                }
            }
            else if (boardTypeSettingItemInfo.ItemType == ElectricBoardTypeSettingItemInfo.SystemItem.PartsCode)
            {
                // 部品コード
                if (this.GetDisplayTextOfPartsCode() == value)
                {
                    // Parts code and parts item name are stored as text cells. The display getters
                    // prefer a non-empty cell text over the circuit values, so the text acts as an
                    // override.
                    return true;
                }
                this.SetCellText(typeItemID, value);
                return true;
            }
            else if (boardTypeSettingItemInfo.ItemType == ElectricBoardTypeSettingItemInfo.SystemItem.PartsItemName)
            {
                // 部品名称
                if (this.GetDisplayTextOfPartsItemName() == value)
                {
                    return true;
                }
                this.SetCellText(typeItemID, value);
                return true;
            }
            else if (boardTypeSettingItemInfo.ItemType == ElectricBoardTypeSettingItemInfo.SystemItem.LoadCapacityAllSum_kVA ||
                    boardTypeSettingItemInfo.ItemType == ElectricBoardTypeSettingItemInfo.SystemItem.LoadCapacityAllSum_VA ||
                    boardTypeSettingItemInfo.ItemType == ElectricBoardTypeSettingItemInfo.SystemItem.LoadCapacityAllSum_kW ||
                    boardTypeSettingItemInfo.ItemType == ElectricBoardTypeSettingItemInfo.SystemItem.LoadCapacityAllSum_W )
            {
                // 負荷容量・積算（VA）/（kVA）/（W）/（kW）
                double targetVA = 0;
                // Text that does not parse is rejected, and so is a negative number.
                if (double.TryParse(value,out targetVA))
                {
                    if( targetVA < 0  )
                    {
                        return false;
                    }
                    targetVA = Calc.Round(targetVA, 3);

                    // The unit flags map as follows: kVA gives (isVA true, isKilo true), VA gives
                    // (true, false), kW gives (false, true) and W gives (false, false). The same
                    // pair is used to read the current computed total for comparison.
                    bool isVA = ((boardTypeSettingItemInfo.ItemType == ElectricBoardTypeSettingItemInfo.SystemItem.LoadCapacityAllSum_kVA ||
                                                boardTypeSettingItemInfo.ItemType == ElectricBoardTypeSettingItemInfo.SystemItem.LoadCapacityAllSum_VA )? true : false );
                    bool isKilo = ((boardTypeSettingItemInfo.ItemType == ElectricBoardTypeSettingItemInfo.SystemItem.LoadCapacityAllSum_kVA ||
                                                boardTypeSettingItemInfo.ItemType == ElectricBoardTypeSettingItemInfo.SystemItem.LoadCapacityAllSum_kW) ? true : false);
                    double loadCapacityAllSumValue = 0;
                    if (this.boardItem.IsSwitchBoardType)
                    {
                        bool isTotal = false;
                        if (!this.TryGetSwitchBoardTypeLoadCapacityAllSum(isVA, isKilo, ref loadCapacityAllSumValue, ref isTotal))
                        {
                            return false;
                        }
                        // A switchboard total row, which sums the boards beneath it, is compared
                        // against 0 instead of that sum.
                        if (isTotal == true)
                        {
                            // 積算出力
                            loadCapacityAllSumValue = 0;
                        }
                    }
                    else if (this.boardItem.IsDistributionBoardType)
                    {
                        if(!this.TryGetDistributionBoardTypeLoadCapacityAllSum(isVA, isKilo, ref loadCapacityAllSumValue))
                        {
                            return false;
                        }
                    }
                    else
                    {
                        // Rows of a board that is neither a switchboard type nor a distribution
                        // type cannot take a capacity.
                        return false;
                    }

                    // The value is written only when it differs from the computed total, so
                    // re-entering the shown figure stores nothing. Example: the display shows 12.5
                    // kVA and the user enters "12.5", so nothing is written. Entering "13" passes
                    // 13 on, and SetCellLoadCapacity stores 13000 VA.
                    if (!Calc.IsNearValue(loadCapacityAllSumValue, targetVA))
                    {
                        this.SetCellLoadCapacity(typeItemID, boardTypeSettingItemInfo.ItemType, targetVA);
                    }
                    return true;
                }
                return false;
            }

            return false;
        }

        /// <summary>分電盤管理表にテキストセル情報を設定する</summary>
        /// <param name="typeItemID">項目種別ID</param>
        /// <param name="text">テキスト</param>
        public void SetCellText(uint typeItemID, string text)
        {
            // Replaces any existing cell for the ID without the unlinking that SetCellBoard,
            // SetCellMainLine and SetCellCircuit perform.
            ElectricBoardManagementTableTextCell textCell = new ElectricBoardManagementTableTextCell(this.boardManagementInfo);
            textCell.BoardTypeItemID = typeItemID;
            textCell.Text = text;
            this.boardTableCells[typeItemID] = textCell;
        }

        /// <summary>分電盤管理表に分電盤ID情報を設定する</summary>
        /// <param name="typeItemID">項目種別ID</param>
        /// <param name="boardID">分電盤ID</param>
        /// <param name="notDeleteRow">親分電盤の削除をしないかどうか</param>
        public void SetCellBoard(uint typeItemID, uint boardID, bool notDeleteRow)
        {
            // A zero boardID clears the link. A non-zero ID is ignored when no main line is at or
            // above this row.
            if (boardID != 0 && this.EnabledSetCellBoard() == false)
            {
                return;
            }

            // 元の情報から削除する
            uint tmpBoardID = 0;
            // If the row already links a board, the cell at typeItemID is removed and that board
            // is handed back to the root table under the active main line. This only happens when
            // the board item still exists.
            if( this.TryGetBoardID(ref tmpBoardID) )
            {
                this.boardTableCells.Remove(typeItemID);

                ElectricBoardManagementInfoBoardItem boardItem = this.boardManagementInfo.get_BoardItem(tmpBoardID);
                if( boardItem != null )
                {
                    this.boardManagementInfo.RootBoardItem.BoardManagementTable.AddChildBoard(this.boardManagementInfo.ActiveMainLineID, tmpBoardID);
                }
            }

            // 子基板から削除する
            foreach (ElectricBoardManagementInfoBoardItem boardItem in this.boardManagementInfo.BoardItems)
            {
                if (boardItem.BoardManagementTable.IndexOfBoardRow(boardID)!=-1)
                {
                    boardItem.BoardManagementTable.RemoveChildBoard(boardID, notDeleteRow);
                    break;
                }
            }


            // The new link is stored only for a non-zero ID, and the owning table then refreshes
            // its parent IDs.
            if (boardID != 0)
            {
                ElectricBoardManagementTableBoardItemCell boardItemCell = new ElectricBoardManagementTableBoardItemCell(this.boardManagementInfo);
                boardItemCell.BoardTypeItemID = typeItemID;
                boardItemCell.BoardID = boardID;
                this.boardTableCells[typeItemID] = boardItemCell;

                ElectricBoardManagementTable parentBoardTable = this.boardItem.BoardManagementTable;
                if (parentBoardTable != null)
                {
                    parentBoardTable.UpdateParentItemID();
                }
            }
        }

        /// <summary>分電盤管理表に分電盤ID情報を設定する</summary>
        /// <param name="typeItemID">項目種別ID</param>
        /// <param name="boardID">分電盤ID</param>
        public void SetCellBoard( uint typeItemID, uint boardID )
        {
            this.SetCellBoard(typeItemID, boardID, false);
        }

        /// <summary>分電盤管理表に幹線ID情報を設定する</summary>
        /// <param name="typeItemID">項目種別ID</param>
        /// <param name="mainLineID">幹線ID</param>
        /// <param name="notDeleteRow">親分電盤の削除をしないかどうか</param>
        public void SetCellMainLine(uint typeItemID, uint mainLineID, bool notDeleteRow)
        {
            // A main line that already has children cannot be placed on this row.
            if ( mainLineID != 0)
            {
                ElectricBoardManagementInfoMainLineItem tmpMainLineItem = this.boardManagementInfo.get_MainLineItem(mainLineID);
                if (tmpMainLineItem != null && (tmpMainLineItem.IsChildEmpty() == false))
                {
                    return;
                }
            }

            bool isRootMainLine = false;
            // 元の情報から削除する
            uint tmpMainLineID = 0;
            // When the row already heads a main line, its cell is detached only while the old line
            // is added back to the root table, then restored. It is removed for good after the
            // loop over other tables, through the isRootMainLine flag.
            if (this.TryGetMainLineID(ref tmpMainLineID))
            {
                ElectricBoardManagementTableCell tableCell = this.boardTableCells[typeItemID];

                this.boardTableCells.Remove(typeItemID);
                isRootMainLine = true;

                ElectricBoardManagementInfoMainLineItem mainLineItem = this.boardManagementInfo.get_MainLineItem(tmpMainLineID);
                if (mainLineItem != null)
                {
                    this.boardManagementInfo.RootBoardItem.BoardManagementTable.AddChildMainLine(tmpMainLineID);
                }

                this.boardTableCells[typeItemID] = tableCell;
            }

            // 子基板から削除する
            foreach (ElectricBoardManagementInfoBoardItem boardItem in this.boardManagementInfo.BoardItems)
            {
                // The new main line is taken out of the first table that holds a row for it,
                // before this row claims it.
                if (boardItem.BoardManagementTable.IndexOfMainLineRow(mainLineID) != -1)
                {
                    boardItem.BoardManagementTable.RemoveChildMainLine(mainLineID, false, notDeleteRow);
                    break;
                }
            }

            if (isRootMainLine)
            {
                this.boardTableCells.Remove(typeItemID);
            }

            // 自分セルの情報更新
            ElectricBoardManagementTable parentBoardTable = this.boardItem.BoardManagementTable;

            // Stores the main line cell and records this row's board as the main line's parent
            // board.
            if (mainLineID != 0)
            {
                ElectricBoardManagementTableMainLineItemCell mainLineItemCell = new ElectricBoardManagementTableMainLineItemCell(this.boardManagementInfo);
                mainLineItemCell.BoardTypeItemID = typeItemID;
                mainLineItemCell.MainLineID = mainLineID;
                this.boardTableCells[typeItemID] = mainLineItemCell;

                ElectricBoardManagementInfoMainLineItem mainLineItem = this.boardManagementInfo.get_MainLineItem(mainLineID);
                if( mainLineItem != null )
                {
                    mainLineItem.ParentBoardID = this.boardItem.ID;
                }
            }
            else
            {
                int rowIndex = this.RowIndex;
                if (rowIndex != -1)
                {
                    for (int idx = 0; idx < rowIndex; ++idx)
                    {
                        parentBoardTable.Rows[idx].TryGetMainLineID(ref tmpMainLineID);
                    }
                }
            }

            // Runs after both setting and clearing, so the owning table always refreshes its
            // parent IDs.
            if (parentBoardTable != null)
            {
                parentBoardTable.UpdateParentItemID();
            }
        }

        /// <summary>分電盤管理表に幹線ID情報を設定する</summary>
        /// <param name="typeItemID">項目種別ID</param>
        /// <param name="mainLineID">幹線ID</param>
        public void SetCellMainLine(uint typeItemID, uint mainLineID)
        {
            this.SetCellMainLine(typeItemID, mainLineID, false);
        }

        /// <summary>分電盤管理表に回路ID情報を設定する</summary>
        /// <param name="typeItemID">項目種別ID</param>
        /// <param name="circuitID">回路ID</param>
        /// <param name="notDeleteRow">親分電盤の削除をしないかどうか</param>
        public void SetCellCircuit(uint typeItemID, uint circuitID, bool notDeleteRow)
        {
            // 元の情報から削除する
            uint tmpCircuitID = 0;
            // Unlike a board or main line, a circuit this row replaces is deleted from the
            // management info rather than returned to the root table.
            if (this.TryGetCircuitID(ref tmpCircuitID))
            {
                this.boardTableCells.Remove(typeItemID);

                this.boardManagementInfo.RemoveCircuitItem(tmpCircuitID);
            }

            // 子基板から削除する
            foreach (ElectricBoardManagementInfoBoardItem boardItem in this.boardManagementInfo.BoardItems)
            {
                // The new circuit is removed from the first table that lists it before this row
                // takes it. A zero circuitID only clears the link.
                if (boardItem.BoardManagementTable.IndexOfCircuitRow(circuitID) != -1)
                {
                    boardItem.BoardManagementTable.RemoveChildCircuit(circuitID, notDeleteRow);
                    break;
                }
            }

            // 自分セルの情報更新
            ElectricBoardManagementTable parentBoardTable = this.boardItem.BoardManagementTable;

            if (circuitID != 0)
            {
                ElectricBoardManagementTableCircuitItemCell circuitItemCell = new ElectricBoardManagementTableCircuitItemCell(this.boardManagementInfo);
                circuitItemCell.BoardTypeItemID = typeItemID;
                circuitItemCell.CircuitID = circuitID;
                this.boardTableCells[typeItemID] = circuitItemCell;

                ElectricBoardManagementTable parentTable = this.boardItem.BoardManagementTable;
                if (parentTable != null)
                {
                    parentTable.UpdateParentItemID();
                }
            }
        }

        /// <summary>分電盤管理表に回路ID情報を設定する</summary>
        /// <param name="typeItemID">項目種別ID</param>
        /// <param name="circuitID">回路ID</param>
        public void SetCellCircuit(uint typeItemID, uint circuitID)
        {
            this.SetCellCircuit(typeItemID, circuitID, false);
        }

        /// <summary>分電盤管理表に回路種別情報を設定する</summary>
        /// <param name="typeItemID">項目種別ID</param>
        /// <param name="circuitType">回路種別</param>
        public void SetCellCircuitType(uint typeItemID, ElectricCircuitType circuitType)
        {
            // Overwrites any existing cell for the ID. Circuit types are plain values with no
            // links to maintain.
            ElectricBoardManagementTableCircuitTypeCell cell = new ElectricBoardManagementTableCircuitTypeCell(this.boardManagementInfo);
            cell.BoardTypeItemID = typeItemID;
            cell.CircuitType = circuitType;
            this.boardTableCells[typeItemID] = cell;
        }

        /// <summary>分電盤管理表に負荷容量情報を設定する</summary>
        /// <param name="typeItemID">項目種別ID</param>
        /// <param name="itemType">分電盤項目情報(システム定義)</param>
        /// <param name="value">負荷容量</param>
        public void SetCellLoadCapacity(uint typeItemID, ElectricBoardTypeSettingItemInfo.SystemItem itemType, double value)
        {

            // The capacity is stored on the linked record, not in a cell. Switchboard rows write
            // to the linked board item and distribution rows to the linked circuit item. When the
            // link or the record is missing, nothing happens.
            ElectricBoardManagementInfoBoardItem boardItem;
            ElectricBoardManagementInfoCircuitItem circuitItem;
            if (this.boardItem.IsSwitchBoardType)
            {
                uint boardId = 0;
                if (this.TryGetBoardID(ref boardId))
                {
                    boardItem = this.boardManagementInfo.get_BoardItem(boardId);
                    if (boardItem != null)
                    {
                        switch (itemType)
                        {
                            case ElectricBoardTypeSettingItemInfo.SystemItem.LoadCapacityAllSum_kVA:
                                // Kilo values are scaled by 1000 only when they are non-negative,
                                // and negative values are stored unchanged. Example: 2.5 in kVA
                                // becomes LoadCapacityVA 2500, while -1 stays -1. Item types other
                                // than the four sums are ignored.
                                if (value >= 0)
                                {
                                    boardItem.LoadCapacityVA = value * 1000;
                                }
                                else
                                {
                                    boardItem.LoadCapacityVA = value;
                                }
                                break;
                            case ElectricBoardTypeSettingItemInfo.SystemItem.LoadCapacityAllSum_VA:
                                boardItem.LoadCapacityVA = value;
                                break;
                            case ElectricBoardTypeSettingItemInfo.SystemItem.LoadCapacityAllSum_kW:
                                if (value >= 0)
                                {
                                    boardItem.LoadCapacityW = value * 1000;
                                }
                                else
                                {
                                    boardItem.LoadCapacityW = value;
                                }
                                break;
                            case ElectricBoardTypeSettingItemInfo.SystemItem.LoadCapacityAllSum_W:
                                boardItem.LoadCapacityW = value;
                                break;
                        }
                    }
                }
            }
            else if (this.boardItem.IsDistributionBoardType)
            {
                uint circuitId = 0;
                if (this.TryGetCircuitID(ref circuitId))
                {
                    circuitItem = this.boardManagementInfo.get_CircuitItem(circuitId);
                    if (circuitItem != null)
                    {
                        switch (itemType)
                        {
                            case ElectricBoardTypeSettingItemInfo.SystemItem.LoadCapacityAllSum_kVA:
                                if (value >= 0)
                                {
                                    circuitItem.LoadCapacityVA = value * 1000;
                                }
                                else
                                {
                                    circuitItem.LoadCapacityVA = value;
                                }
                                break;
                            case ElectricBoardTypeSettingItemInfo.SystemItem.LoadCapacityAllSum_VA:
                                circuitItem.LoadCapacityVA = value;
                                break;
                            case ElectricBoardTypeSettingItemInfo.SystemItem.LoadCapacityAllSum_kW:
                                if (value >= 0)
                                {
                                    circuitItem.LoadCapacityW = value * 1000;
                                }
                                else
                                {
                                    circuitItem.LoadCapacityW = value;
                                }
                                break;
                            case ElectricBoardTypeSettingItemInfo.SystemItem.LoadCapacityAllSum_W:
                                circuitItem.LoadCapacityW = value;
                                break;
                        }
                    }
                }
            }
        }

        /// <summary>分電盤管理表のセル情報を削除を試行する</summary>
        /// <param name="systemItem">分電盤項目情報(システム定義)</param>
        /// <param name="removeItem">項目情報も削除するかどうか</param>
        /// <returns>削除した場合はtrue、削除できなかった場合はfalse</returns>
        public bool RemoveCell(ElectricBoardTypeSettingItemInfo.SystemItem systemItem, bool removeItem )
        {
            ElectricBoardTypeSettingItemInfo boardTypeSettingItemInfo = null;
            // Translates the system item into this board type's item ID. It returns false when the
            // type has no such item.
            if (this.boardItem.BoardTypeSettingTypeInfo.TryGetItemInfo(systemItem,ref boardTypeSettingItemInfo) == true)
            {
                uint typeItemID = boardTypeSettingItemInfo.ItemId;
                return this.RemoveCell(typeItemID,removeItem);
            }
            return false;
        }

        /// <summary>分電盤管理表のセル情報を削除を試行する</summary>
        /// <param name="systemItem">分電盤項目情報(システム定義)</param>
        /// <returns>削除した場合はtrue、削除できなかった場合はfalse</returns>
        public bool RemoveCell(ElectricBoardTypeSettingItemInfo.SystemItem systemItem)
        {
            return this.RemoveCell(systemItem,false);
        }

        /// <summary>分電盤管理表のセル情報を削除を試行する</summary>
        /// <param name="typeItemID">項目種別ID</param>
        /// <param name="removeItem">項目情報も削除するかどうか</param>
        /// <returns>削除した場合はtrue、削除できなかった場合はfalse</returns>
        public bool RemoveCell(uint typeItemID, bool removeItem)
        {


            // A missing cell counts as already removed, so the method returns true.
            ElectricBoardManagementTableCell cell = null;
            if (!this.boardTableCells.TryGetValue(typeItemID, out cell))
            {
                return true;
            }

            bool result = true;

            ElectricBoardManagementInfoMainLineItem mainLineItem = null;
            // Board cells are cleared through SetCellBoard with ID 0, which hands the board back
            // to the root table. removeItem also deletes the board record.
            if ( typeof(ElectricBoardManagementTableBoardItemCell).IsInstanceOfType(cell) == true)
            {
                uint tmpBoardID = ((ElectricBoardManagementTableBoardItemCell)cell).BoardID;
                this.SetCellBoard( typeItemID, 0, false );
                if (removeItem)
                {
                    this.boardManagementInfo.RemoveBoardItem(tmpBoardID);
                }
            }
            else if(typeof(ElectricBoardManagementTableMainLineItemCell).IsInstanceOfType(cell) == true)
            {
                uint tmpMainLineID = ((ElectricBoardManagementTableMainLineItemCell)cell).MainLineID;
                // When this main line is the board's first child main line and still has child
                // boards, removal is refused and the row stays unchanged.
                if( (this.boardItem.IndexOfChildMainLine(tmpMainLineID) == 0) )
                {
                    mainLineItem = null;
                    if (this.boardManagementInfo.TryGetMainLineItem(tmpMainLineID,ref mainLineItem) && (mainLineItem.GetChildBoardIDs().Count >= 1 ))
                    {
                        // 子基板が存在した場合、削除しない
                        result = false;
                        return result;
                    }
                }

                // Clearing goes through SetCellMainLine with ID 0, so the line is handed back to
                // the root table and the parent IDs are refreshed.
                this.SetCellMainLine(typeItemID, 0, false);
                if (removeItem)
                {
                    this.boardManagementInfo.RemoveMainLineItem(tmpMainLineID);
                }
            }
            else if (typeof(ElectricBoardManagementTableCircuitItemCell).IsInstanceOfType(cell) == true)
            {
                uint tmpCircuitID = ((ElectricBoardManagementTableCircuitItemCell)cell).CircuitID;
                // Clearing a circuit link goes through SetCellCircuit with ID 0, which already
                // removes the old circuit item from the management info.
                this.SetCellCircuit(typeItemID, 0, false);
                if (removeItem)
                {
                    this.boardManagementInfo.RemoveCircuitItem(tmpCircuitID);
                }
            }
            else
            {
                // Plain cells have no links, so they are simply dropped from the map.
                this.boardTableCells.Remove(typeItemID);
            }

            return result;
        }

        /// <summary>分電盤管理表のセル情報を削除を試行する</summary>
        /// <param name="typeItemID">項目種別ID</param>
        /// <returns>削除した場合はtrue、削除できなかった場合はfalse</returns>
        public bool RemoveCell(uint typeItemID)
        {
            return this.RemoveCell(typeItemID,false);
        }

        /// <summary>指定した分電盤用の行情報を作成する</summary>
        /// <param name="otherBoardID">指定した分電盤のID</param>
        /// <returns>クローンした分電盤管理表の行情報</returns>
        public ElectricBoardManagementTableRow CloneForOtherBoard(uint otherBoardID)
        {
            ElectricBoardTypeSettingItemInfo boardTypeSettingItemInfo = null;
            ElectricBoardTypeSettingItemInfo otherBoardTypeSettingItemInfo = null;

            string key = null;
            // Returns null when either board lacks a type setting or when the target board is
            // unknown. The copy is not added to the target board's table.
            ElectricBoardTypeSettingTypeInfo boardTypeSettingTypeInfo = this.boardItem.BoardTypeSettingTypeInfo;
            if (boardTypeSettingTypeInfo == null)
            {
                return null;
            }

            ElectricBoardManagementInfoBoardItem otherBoardManagementInfoBoardItem = null;
            if (!this.boardManagementInfo.TryGetBoardItem(otherBoardID, ref otherBoardManagementInfoBoardItem))
            {
                return null;
            }

            ElectricBoardTypeSettingTypeInfo otherBoardTypeSettingTypeInfo = otherBoardManagementInfoBoardItem.BoardTypeSettingTypeInfo;
            if (otherBoardTypeSettingTypeInfo == null)
            {
                return null;
            }

            // When both boards share a type, cells keep their item IDs. Otherwise each cell has to
            // be matched to an item in the target type.
            bool sameTypeFlag = (boardTypeSettingTypeInfo.TypeId == otherBoardTypeSettingTypeInfo.TypeId ? true : false);

            ElectricBoardManagementTableRow copy = new ElectricBoardManagementTableRow(this.boardManagementInfo, otherBoardManagementInfoBoardItem);

            Dictionary<uint, ElectricBoardManagementTableCell>.ValueCollection.Enumerator itEnd = this.boardTableCells.Values.GetEnumerator();
            while (itEnd.MoveNext() == true)
            {
                ElectricBoardManagementTableCell cell = itEnd.Current;

                boardTypeSettingItemInfo = null;
                // Cells whose ID is not an item of this board's type are dropped from the copy.
                if (boardTypeSettingTypeInfo.TryGetItemInfo(cell.BoardTypeItemID, ref boardTypeSettingItemInfo) == false)
                {
                    continue;
                }

                if (sameTypeFlag)
                {
                    copy.SetCell(boardTypeSettingItemInfo.ItemId, cell);
                }
                else
                {
                    // identify by type
                    if (boardTypeSettingItemInfo.ItemType != ElectricBoardTypeSettingItemInfo.SystemItem.None)
                    {
                        otherBoardTypeSettingItemInfo = null;
                        if (otherBoardTypeSettingTypeInfo.TryGetItemInfo(boardTypeSettingItemInfo.ItemType, ref otherBoardTypeSettingItemInfo) == true)
                        {
                            if (!otherBoardTypeSettingTypeInfo.IsSwitchBoardType && 
                                boardTypeSettingItemInfo.ItemType == ElectricBoardTypeSettingItemInfo.SystemItem.LoadName)
                            {
                                // 配電盤用値は読み捨てる
                                copy.SetCellText(otherBoardTypeSettingItemInfo.ItemId, cell.ToString());
                            }
                            else
                            {
                                copy.SetCell(otherBoardTypeSettingItemInfo.ItemId, cell);
                            }
                        }
                    }
                    else
                    {
                        // identify by title
                        key = "";
                        if (boardTypeSettingTypeInfo.TryGetItemTitle(cell.BoardTypeItemID, ref key))
                        {
                            uint otherBoardItemId = 0;
                            if (otherBoardTypeSettingTypeInfo.TryGetItemID(key, ref otherBoardItemId))
                            {
                                copy.SetCell(otherBoardItemId, cell);
                            }
                        }
                    }
                }
            }

            return copy;
        }

        /// <summary>指定した単位の負荷容量（積算）（VA）用の表示文字列を取得する</summary>
        /// <param name="isKilo">指定した単位（kVA・VA）</param>
        public string GetDisplayTextOfLoadCapacityAllSum_VA(bool isKilo)
        {
            // Switchboard rows read their board's sums, or sum the boards below them on a total
            // row. Distribution rows read the circuit's sums, and other board types show "".
            string result;
            bool isTotal = false;
            double value = 0;
            if (this.boardItem.IsSwitchBoardType)
            {
                if (!this.TryGetSwitchBoardTypeLoadCapacityAllSum(true, isKilo, ref value,ref isTotal))
                {
                    return "";
                }
            }
            else if (this.boardItem.IsDistributionBoardType)
            {
                if (!this.TryGetDistributionBoardTypeLoadCapacityAllSum(true, isKilo, ref value))
                {
                    return "";
                }
            }
            else
            {
                return "";
            }

            result = value.ToString();
            // Zero is shown as blank, so an unset capacity leaves the cell empty.
            if (result == "0")
            {
                result = "";
            }

            // Totals are wrapped in parentheses to mark them as computed sums. Example: boards
            // below summing to 1500 display "(1500)".
            if (isTotal == true && !string.IsNullOrEmpty(result))
            {
                return string.Format("({0})", result);
            }

            return result;
        }

        /// <summary>指定した単位の負荷容量（積算）（W）用の表示文字列を取得する</summary>
        /// <param name="isKilo">指定した単位（kW・W）</param>
        public string GetDisplayTextOfLoadCapacityAllSum_W(bool isKilo)
        {
            // Same rules as the VA variant, applied to the W or kW sums.
            string result;
            bool isTotal = false;
            double value = 0;
            if (this.boardItem.IsSwitchBoardType)
            {
                if (!this.TryGetSwitchBoardTypeLoadCapacityAllSum(false, isKilo, ref value, ref isTotal))
                {
                    return "";
                }
            }
            else if (this.boardItem.IsDistributionBoardType)
            {
                if (!this.TryGetDistributionBoardTypeLoadCapacityAllSum(false, isKilo, ref value))
                {
                    return "";
                }
            }
            else
            {
                return "";
            }

            result = value.ToString();
            if (result == "0")
            {
                result = "";
            }

            if (isTotal == true && !string.IsNullOrEmpty(result))
            {
                return string.Format("({0})", result);
            }

            return result;
        }

        /// <summary>
        /// Two modes. A row linking a board reports that board's sum for the requested unit, with
        /// isTotal false, and fails when the board record is missing. A row without a board link is
        /// treated as a total row, as long as the next row links a board.
        /// </summary>
        public bool TryGetSwitchBoardTypeLoadCapacityAllSum(bool isVA, bool isKilo, ref double value, ref bool isTotal)
        {
            value = 0;
            isTotal = false;

            uint boardId = 0;
            if (this.TryGetBoardID(ref boardId))
            {
                ElectricBoardManagementInfoBoardItem boardItem = this.boardManagementInfo.get_BoardItem(boardId);
                if (boardItem != null)
                {
                    if (isVA == true)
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

                return false;
            }

            // The last row has no next row, so it cannot be a total row.
            if (this.RowIndex + 1 >= this.boardItem.BoardManagementTable.Rows.Count)
            {
                return false;
            }

            uint tmpBoardId = 0;
            if (!this.boardItem.BoardManagementTable.Rows[this.RowIndex + 1].TryGetBoardID(ref tmpBoardId))
            {
                return false;
            }

            uint mainLineId = 0;
            // This fails only when the board has no table. The main line found here defines which
            // boards below belong to the total.
            if (!this.TryGetParentMainLineID(ref mainLineId))
            {
                return false;
            }

            int rowMax = this.boardItem.BoardManagementTable.Rows.Count;
            for (int i = this.RowIndex; i < rowMax; ++i)
            {
                ElectricBoardManagementTableRow row = this.boardItem.BoardManagementTable.Rows[i];
                uint tmpRowBoardId = 0;
                // Rows without a board link, and links whose board record is missing, are skipped
                // without ending the scan.
                if (row.TryGetBoardID(ref tmpRowBoardId) == true)
                {
                    ElectricBoardManagementInfoBoardItem boardItem = this.boardManagementInfo.get_BoardItem(tmpRowBoardId);
                    if (boardItem == null)
                    {
                        continue;
                    }
                    // The first board belonging to another main line ends the section.
                    if (boardItem.ParentMainLineID != mainLineId)
                    {
                        break;
                    }

                    double val = 0;
                    bool bTotalSame = false;
                    if ( row.TryGetSwitchBoardTypeLoadCapacityAllSum(isVA,isKilo,ref val,ref bTotalSame) == true && bTotalSame == false)
                    {
                        // 下位階層が積算出力しない場合のみ加算する
                        value += val;
                    }
                }
            }

            isTotal = true;
            return true;
        }

        public bool TryGetDistributionBoardTypeLoadCapacityAllSum(bool isVA, bool isKilo, ref double value)
        {
            // Reads the sum in the requested unit from the linked circuit item. It fails with
            // value 0 when there is no circuit link or no circuit record.
            value = 0;

            ElectricBoardManagementInfoCircuitItem circuitItem;
            uint circuitId = 0;
            if (this.TryGetCircuitID(ref circuitId))
            {
                circuitItem = this.boardManagementInfo.get_CircuitItem(circuitId);
                if (circuitItem != null)
                {
                    if (isVA == true)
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

        /// <summary>指定した単位の負荷容量（個別）（VA）用の表示文字列を取得する</summary>
        /// <param name="isKilo">指定した単位（kVA・VA）</param>
        public string GetDisplayTextOfLoadCapacityIndividual_VA(bool isKilo)
        {
            // The VA values of the linked circuit are passed to the shared comma-separated
            // formatter, and isKilo chooses the unit formatting.
            return ElectricBoardManagementInfo.CreateDisplayTextCommaSeparatedForDouble( this.GetLoadCapacityIndividual(true) , isKilo );
        }

        /// <summary>指定した単位の負荷容量（個別）（W）用の表示文字列を取得する</summary>
        /// <param name="isKilo">指定した単位（kW・W）</param>
        public string GetDisplayTextOfLoadCapacityIndividual_W(bool isKilo)
        {
            return ElectricBoardManagementInfo.CreateDisplayTextCommaSeparatedForDouble(this.GetLoadCapacityIndividual(false), isKilo);
        }

        /// <summary>
        /// Only distribution rows with a linked circuit record have individual values. Every other
        /// case returns a new empty list, which formats as empty text.
        /// </summary>
        public List<double> GetLoadCapacityIndividual(bool isVA)
        {
            if (this.boardItem.IsSwitchBoardType)
            {
                return new List<double>();
            }
            else if (this.boardItem.IsDistributionBoardType)
            {
                ElectricBoardManagementInfoCircuitItem circuitItem;
                uint circuitId = 0;
                if (this.TryGetCircuitID(ref circuitId))
                {
                    circuitItem = this.boardManagementInfo.get_CircuitItem(circuitId);
                    if (circuitItem != null)
                    {
                        if (isVA == true)
                        {
                            return circuitItem.LoadCapacityIndividual_VA;
                        }
                        else
                        {
                            return circuitItem.LoadCapacityIndividual_W;
                        }
                    }
                }
            }

            return new List<double>();
        }

        /// <summary>Phase用の表示文字列を取得する</summary>
        public string GetDisplayTextOfPhase()
        {
            // Phases, voltages, maximum operating currents, construction sections and start
            // methods come only from the circuit of a distribution row. In all other cases an
            // empty collection is formatted.
            ElectricBoardManagementInfoCircuitItem circuitItem;
            StringCollection boardLetters = new StringCollection();
            if (this.boardItem.IsDistributionBoardType)
            {
                uint circuitId = 0;
                if (this.TryGetCircuitID(ref circuitId))
                {
                    circuitItem = this.boardManagementInfo.get_CircuitItem(circuitId);
                    if (circuitItem != null)
                    {
                        boardLetters = circuitItem.Phases;
                    }
                }
            }
            return ElectricBoardManagementInfo.CreateDisplayTextCommaSeparated(boardLetters);
        }

        /// <summary>電圧用の表示文字列を取得する</summary>
        public string GetDisplayTextOfVoltage()
        {
            ElectricBoardManagementInfoCircuitItem circuitItem;
            List<double> voltages = new List<double>();
            if (this.boardItem.IsDistributionBoardType)
            {
                uint circuitId = 0;
                if (this.TryGetCircuitID(ref circuitId))
                {
                    circuitItem = this.boardManagementInfo.get_CircuitItem(circuitId);
                    if (circuitItem != null)
                    {
                        voltages = circuitItem.Voltages;
                    }
                }
            }
            // Voltages are always formatted with isKilo false, which keeps them in their stored
            // unit.
            return ElectricBoardManagementInfo.CreateDisplayTextCommaSeparatedForDouble(voltages,false);
        }

        /// <summary>最大動作電流用の表示文字列を取得する</summary>
        public string GetDisplayTextOfOpeMaxCurrent()
        {
            ElectricBoardManagementInfoCircuitItem circuitItem;
            List<double> opeMaxCurrents = new List<double>();
            if (this.boardItem.IsDistributionBoardType)
            {
                uint circuitId = 0;
                if (this.TryGetCircuitID(ref circuitId))
                {
                    circuitItem = this.boardManagementInfo.get_CircuitItem(circuitId);
                    if (circuitItem != null)
                    {
                        opeMaxCurrents = circuitItem.OpeMaxCurrentIndividual;
                    }
                }
            }
            // Like voltage, the maximum operating currents are formatted without kilo scaling.
            return ElectricBoardManagementInfo.CreateDisplayTextCommaSeparatedForDouble(opeMaxCurrents, false);
        }

        /// <summary>施工区分用の表示文字列を取得する</summary>
        public string GetDisplayTextOfConstructionSection()
        {
            ElectricBoardManagementInfoCircuitItem circuitItem;
            StringCollection constructionSections = new StringCollection();
            if (this.boardItem.IsDistributionBoardType)
            {
                uint circuitId = 0;
                if (this.TryGetCircuitID(ref circuitId))
                {
                    circuitItem = this.boardManagementInfo.get_CircuitItem(circuitId);
                    if (circuitItem != null)
                    {
                        constructionSections = circuitItem.ConstructionSections;
                    }
                }
            }
            return ElectricBoardManagementInfo.CreateDisplayTextCommaSeparated(constructionSections);
        }

        /// <summary>起動方式の表示文字列を取得する</summary>
        public string GetDisplayTextOfStartMethod()
        {
            ElectricBoardManagementInfoCircuitItem circuitItem;
            StringCollection startMethods = new StringCollection();
            if (this.boardItem.IsDistributionBoardType)
            {
                uint circuitId = 0;
                if (this.TryGetCircuitID(ref circuitId))
                {
                    circuitItem = this.boardManagementInfo.get_CircuitItem(circuitId);
                    if (circuitItem != null)
                    {
                        startMethods = circuitItem.StartMethods;
                    }
                }
            }
            return ElectricBoardManagementInfo.CreateDisplayTextCommaSeparated(startMethods);
        }

        /// <summary>負荷名称の表示文字列を取得する</summary>
        public string GetDisplayTextOfLoadName()
        {
            // On switchboard rows, only the linked board's name counts, and a text cell under the
            // load-name item is not consulted.
            if (this.boardItem.IsSwitchBoardType)
            {
                uint boardId = 0;
                if (this.TryGetBoardID(ref boardId))
                {
                    ElectricBoardManagementInfoBoardItem boardItem = this.boardManagementInfo.get_BoardItem(boardId);
                    if (boardItem != null)
                    {
                        return boardItem.Name;
                    }
                }
            }
            else if (this.boardItem.IsDistributionBoardType)
            {
                // On distribution rows, non-empty text in the load-name cell overrides the
                // circuit's joined load names.
                ElectricBoardTypeSettingItemInfo boardTypeSettingItemInfo = null;
                if (this.boardItem.BoardTypeSettingTypeInfo.TryGetItemInfo(ElectricBoardTypeSettingItemInfo.SystemItem.LoadName, ref boardTypeSettingItemInfo))
                {
                    ElectricBoardManagementTableCell cell = null;
                    uint loadNameItemTypeID = boardTypeSettingItemInfo.ItemId;
                    if (this.boardTableCells.TryGetValue(loadNameItemTypeID, out cell) == true)
                    {
                        string value = cell.ToString();
                        if (!string.IsNullOrEmpty(value))
                        {
                            return value;
                        }
                    }
                }

                uint circuitId = 0; 
                if (this.TryGetCircuitID(ref circuitId))
                {
                    ElectricBoardManagementInfoCircuitItem circuitItem = this.boardManagementInfo.get_CircuitItem(circuitId);
                    if (circuitItem != null)
                    {
                        return ElectricBoardManagementInfo.CreateDisplayTextCommaSeparated(circuitItem.LoadNames);
                    }
                }
            }

            return "";
        }

        /// <summary>部品コードの表示文字列を取得する</summary>
        public string GetDisplayTextOfPartsCode()
        {
            // Unlike load name, this applies to any board type. A non-empty parts code cell wins,
            // and otherwise the linked circuit's parts codes are joined.
            ElectricBoardTypeSettingItemInfo boardTypeSettingItemInfo = null;
            if (this.boardItem.BoardTypeSettingTypeInfo.TryGetItemInfo(ElectricBoardTypeSettingItemInfo.SystemItem.PartsCode, ref boardTypeSettingItemInfo))
            {
                ElectricBoardManagementTableCell cell = null;
                uint itemID = boardTypeSettingItemInfo.ItemId;
                if (this.boardTableCells.TryGetValue(itemID, out cell) == true)
                {
                    string value = cell.ToString();
                    if (!string.IsNullOrEmpty(value))
                    {
                        return value;
                    }
                }
            }

            uint circuitId = 0;
            if(this.TryGetCircuitID(ref circuitId) == true)
            {
                ElectricBoardManagementInfoCircuitItem circuitItem = this.boardManagementInfo.get_CircuitItem(circuitId);
                if (circuitItem != null)
                {
                    return ElectricBoardManagementInfo.CreateDisplayTextCommaSeparated(circuitItem.PartsCodes);
                }
            }
            return "";
        }

        /// <summary>部品名称の表示文字列を取得する</summary>
        public string GetDisplayTextOfPartsItemName()
        {
            // Same precedence as parts code: the cell text first, then the circuit's parts item
            // names.
            ElectricBoardTypeSettingItemInfo boardTypeSettingItemInfo = null;
            if (this.boardItem.BoardTypeSettingTypeInfo.TryGetItemInfo(ElectricBoardTypeSettingItemInfo.SystemItem.PartsItemName, ref boardTypeSettingItemInfo))
            {
                ElectricBoardManagementTableCell cell = null;
                uint itemID = boardTypeSettingItemInfo.ItemId;
                if (this.boardTableCells.TryGetValue(itemID, out cell) == true)
                {
                    string value = cell.ToString();
                    if (!string.IsNullOrEmpty(value))
                    {
                        return value;
                    }
                }
            }

            uint circuitId = 0;
            if (this.TryGetCircuitID(ref circuitId) == true)
            {
                ElectricBoardManagementInfoCircuitItem circuitItem = this.boardManagementInfo.get_CircuitItem(circuitId);
                if (circuitItem != null)
                {
                    return ElectricBoardManagementInfo.CreateDisplayTextCommaSeparated(circuitItem.PartsItemNames);
                }
            }
            return "";
        }

        /// <summary>
        /// A circuit link takes precedence over a board link. The method fails when the linked
        /// record is missing, or when the row has neither link.
        /// </summary>
        public bool TryGetPartCount(ref int count)
        {
            count = 0;

            uint circuitId = 0;
            if (this.TryGetCircuitID(ref circuitId) == true)
            {
                ElectricBoardManagementInfoCircuitItem circuitItem = this.boardManagementInfo.get_CircuitItem(circuitId);
                if (circuitItem == null)
                {
                    return false;
                }
                count = circuitItem.MachineEntityList.Count;
                return true;
            }

            uint boardId = 0;
            if (this.TryGetBoardID(ref boardId) == true)
            {
                ElectricBoardManagementInfoBoardItem boardItem = this.boardManagementInfo.get_BoardItem(boardId);
                if (boardItem == null)
                {
                    return false;
                }
                count = boardItem.MachineEntityList.Count;
                return true;
            }

            return false;
        }

        /// <summary>機器情報の表示文字列を取得する</summary>
        public string GetDisplayTextOfPartCount()
        {
            int count = 0;
            if( this.TryGetPartCount(ref count))
            {
                // A count of zero is shown as blank.
                return((count == 0 ? "" :  count.ToString()));
            }

            return "";
        }

        /// <summary>機器(受変電)のエンティティキーを取得する</summary>
        public List<EntityKey> GetPartEntityIDs()
        {
            // The circuit's machine list comes first, then the board's. The list the record's
            // property returns is handed to the caller, which is not a new list.
            uint circuitId = 0;
            if (this.TryGetCircuitID(ref circuitId) == true)
            {
                ElectricBoardManagementInfoCircuitItem circuitItem = this.boardManagementInfo.get_CircuitItem(circuitId);
                return circuitItem.MachineEntityList;
            }

            uint boardId = 0;
            if (this.TryGetBoardID(ref boardId) == true)
            {
                ElectricBoardManagementInfoBoardItem boardItem = this.boardManagementInfo.get_BoardItem(boardId);
                return boardItem.MachineEntityList;
            }

            return new List<EntityKey>();
        }

        /// <summary>配線のエンティティキーコレクションを取得する</summary>
        public List<EntityKey> GetWireEntityIDs()
        {
            // Only circuit rows have wire and fixture keys. Board rows and other rows get an empty
            // list.
            uint circuitId = 0;
            if (this.TryGetCircuitID(ref circuitId) == true)
            {
                ElectricBoardManagementInfoCircuitItem circuitItem = this.boardManagementInfo.get_CircuitItem(circuitId);
                return circuitItem.WireAndFixtureEntityList;
            }

            return new List<EntityKey>();
        }

        /// <summary>エンティティキーコレクションを取得する</summary>
        public List<EntityKey> GetEntityIDs()
        {
            // Part keys come first, then the wire keys that are not already present, compared with
            // EntityKey's equality. Duplicates within the part list are kept, and each Contains
            // check scans the list.
            List<EntityKey> keys = new List<EntityKey>();
            keys.AddRange(this.GetPartEntityIDs());

            EntityKey key;
            List<EntityKey>.Enumerator itEnd = GetWireEntityIDs().GetEnumerator();
            while (itEnd.MoveNext() == true)
            {
                key = itEnd.Current;
                if( keys.Contains(key) == false)
                {
                    keys.Add(key);
                }
            }

            return keys;
        }

        #endregion


        #region Serialize

        /// <summary>辞書リーダーから読み込む</summary>
        /// <param name="reader">辞書リーダー</param>
        /// <param name="key">キー</param>
        public void Read(DictionaryReader reader, string key)
        {
            // The key scheme nests under the given prefix. Example: key "Row.3." reads
            // "Row.3.CellCount", then "Row.3.Cell.0.CellType" and the other entries under
            // "Row.3.Cell.0.". Existing cells are not cleared first.
            int cellCount = 0;
            reader.ReadInt32(key + "CellCount", ref cellCount);
            for ( int cellIdx = 0; cellIdx<cellCount;++cellIdx)
            {
                string cellKey = key + "Cell." + cellIdx + ".";
                byte tmpCellType = 0;
                reader.ReadByte(cellKey + "CellType", ref tmpCellType);
                // The stored type byte selects the cell subclass. A type that CreateInstance
                // returns null for is skipped, and the cell index still advances.
                ElectricBoardManagementTableCell cell = ElectricBoardManagementTableCell.CreateInstance((ElectricBoardManagementTableCellType)tmpCellType, this.boardManagementInfo);
                if (cell != null)
                {
                    cell.Read(reader, cellKey);
                    // Cells are keyed by the item ID they read back, so two stored cells with the
                    // same ID leave only the later one.
                    this.boardTableCells[cell.BoardTypeItemID] = cell; 
                }
            }
        }

        /// <summary>辞書ライターに書き込む</summary>
        /// <param name="writer">辞書ライタ</param>
        /// <param name="key">キー</param>
        public void Write(DictionaryWriter writer, string key)
        {
            // Writes the count, then each cell under consecutive indices in dictionary enumeration
            // order, matching the prefixes Read expects. Nothing in this method writes the
            // CellType entry that Read looks up under each prefix, so each cell's Write has to
            // supply it for a round trip.
            writer.WriteInt32(key + "CellCount", this.boardTableCells.Count);
            int cellIdx = 0;
            string cellKey;
            Dictionary<uint, ElectricBoardManagementTableCell>.ValueCollection.Enumerator itEnd = this.boardTableCells.Values.GetEnumerator();
            while( itEnd.MoveNext() == true)
            {
                ElectricBoardManagementTableCell cell = itEnd.Current;
                cellKey = key + "Cell." + cellIdx + ".";
                cell.Write(writer, cellKey);
                ++cellIdx;
            }
        }

        #endregion


        #region コピー

        /// <summary>コピーする</summary>
        /// <param name="source">コピー元</param>
        public void Copy(ElectricBoardManagementTableRow source)
        {
            // The clear runs first, so passing this row as its own source leaves it empty.
            this.boardTableCells.Clear();

            Dictionary<uint, ElectricBoardManagementTableCell>.ValueCollection.Enumerator itEnd = source.boardTableCells.Values.GetEnumerator();
            while (itEnd.MoveNext() == true)
            {
                ElectricBoardManagementTableCell cell = itEnd.Current;
                // Each clone is bound to this row's management info and keyed by the cell's own
                // item ID. No linking side effects run, unlike the SetCell methods.
                this.boardTableCells[cell.BoardTypeItemID] = cell.Clone(this.boardManagementInfo);
            }
        }

        /// <summary>クローンを作成する</summary>
        /// <param name="boardManagementInfo">分電盤管理情報</param>
        /// <param name="boardItem">分電盤情報</param>
        /// <returns>クローンした分電盤管理表の行情報</returns>
        public ElectricBoardManagementTableRow Clone(ElectricBoardManagementInfo boardManagementInfo, ElectricBoardManagementInfoBoardItem boardItem)
        {
            // The clone can belong to a different management info and board than this row. Only
            // the cells are carried over.
            ElectricBoardManagementTableRow row = new ElectricBoardManagementTableRow(boardManagementInfo, boardItem);
            row.Copy(this);
            return row;
        }

        #endregion


        #region public オーバーライド メソッド

        /// <summary>比較する</summary>
        /// <param name="obj">比較対象</param>
        /// <returns>同じ場合はtrue、異なる場合はfalse</returns>
        public override bool Equals(object obj)
        {
            ElectricBoardManagementTableRow row = obj as ElectricBoardManagementTableRow;
            if (row == null)
            {
                return false;
            }

            // Rows are equal when they have the same key set and each pair of cells is equal under
            // the cell's Equals. The count check rejects most differing rows before any cell is
            // compared.
            if (this.boardTableCells.Count != row.boardTableCells.Count)
            {
                return false;
            }

            ElectricBoardManagementTableCell targetCell = null;
            Dictionary<uint, ElectricBoardManagementTableCell>.KeyCollection.Enumerator itKeyEnd = this.boardTableCells.Keys.GetEnumerator();
            while (itKeyEnd.MoveNext() == true)
            {
                uint key = itKeyEnd.Current;
                if( !row.boardTableCells.ContainsKey(key) )
                {
                    return false;
                }

                targetCell = null;
                ElectricBoardManagementTableCell compareCell = (!row.boardTableCells.TryGetValue(key, out targetCell) ? null : targetCell);
                if (!this.boardTableCells[key].Equals(compareCell))
                {
                    return false;
                }
            }

            return true;
        }

        #endregion
    }
}
