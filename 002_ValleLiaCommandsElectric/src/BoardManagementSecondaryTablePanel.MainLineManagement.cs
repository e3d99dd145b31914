/*
 * Recomputes the system-diagram line shapes of the board management secondary table and keeps the
 * main-line management data in step with deleting, inserting and merging rows of that table.
 * GetChangedShape decides which line segments one cell shows. It reads neighbour data from the
 * auto-complete item list and a per-column record of horizontal fills that the caller passes into
 * every call. The three MainLineManagement_ methods edit mainLineManagementInfo, keyed by board ID
 * and main-line ID, and DeleteRows hands the removed branch items back through a ref list. The
 * other members enable the combine and separate actions from the grid selection, react to circuit
 * subscript and circuit type edits, and total load capacities and currents into a label.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;

using ValleLia.Primitives;
using ValleLia.Math;
using ValleLia.Databases;
using ValleLia.Entities;
using ValleLia.Entities.General;
using ValleLia.Entities.Facility;
using ValleLia.Tools;

using MessageBox = ValleLia.Application.MessageBox;

using ValleLia.Commands.Electric;

namespace ValleLia.Commands.Electric
{
    public partial class BoardManagementSecondaryTablePanel : UserControl
    {
        //-----------------------------------------------------------------
        // 系統図の引いた線が適切かどうか確認し、表示する形状を返します。
        ElectricBoardManagementSystemDiagramShape GetChangedShape(int row, int columns, AutoCompleteSystemDiagramItemList autoCompleteSystemDiagramItemList,
            HashSet<ElectricBoardManagementSystemDiagramShape> correctShape,
            Dictionary<int, SortedSet<int>> fillHorizontalColumn)
        {
            // The around-cell data describes the cell at (row, columns) and its neighbours: the
            // shapes keyed by direction, whether the row is a main-line or board row, and the
            // indices of the nearest main-line and board rows above and below.
            AutoCompleteSystemDiagramAroundCellData aroundCellData = autoCompleteSystemDiagramItemList.GetAroundCellData(row, columns);
            Dictionary<AutoCompleteSystemDiagramAroundCellData.direction, ElectricBoardManagementSystemDiagramShape> cellShapes = aroundCellData.Shapes;

            // Only the MainLineMark and BoardMark bits of the centre cell's current shape are
            // kept. Every line bit is rebuilt from scratch below, so a segment that no longer
            // applies disappears instead of lingering.
            ElectricBoardManagementSystemDiagramShape updateShape = cellShapes[AutoCompleteSystemDiagramAroundCellData.direction.c] &
                (ElectricBoardManagementSystemDiagramShape.MainLineMark | ElectricBoardManagementSystemDiagramShape.BoardMark);

            // delete row
            if (autoCompleteSystemDiagramItemList.IsDeleteRow(row))
            {
                // A row marked for deletion shows no shape at all, not even its marks.
                updateShape = ElectricBoardManagementSystemDiagram.None;
            }
            else
            {
                bool existsVerticalLine = false;
                bool existsDownLine = false;
                bool existsUpLine = false;
                bool existsHorizontalRightLine = false;

                // A down line starts on a main-line row whose left neighbours do not already run
                // downward. It also continues when the cell to the left holds an Up segment.
                if (aroundCellData.IsMainLineRow && aroundCellData.LeftShapesHasDownConnection() == false)
                {
                    existsDownLine = true;
                }
                else if (ElectricBoardManagementSystemDiagram.ContainsShape(cellShapes[AutoCompleteSystemDiagramAroundCellData.direction.l],
                    ElectricBoardManagementSystemDiagramShape.Up))
                {
                    existsDownLine = true;
                }

                // A board row always gets an up segment in the first pass. It can be cleared later
                // if a down-right junction takes its place.
                if (aroundCellData.IsBoardRow)
                {
                    existsUpLine = true;
                }

                // 上の行に親幹線行がある場合
                if (aroundCellData.BeforeMainLineIndex != -1)
                {
                    existsVerticalLine = true;
                    if (existsDownLine)
                    {
                        existsVerticalLine = existsVerticalLine && (!existsUpLine);
                    }
                }

                // 下の行に子母線行がある場合
                if (aroundCellData.AfterBoardIndex != -1)
                {
                    existsHorizontalRightLine = true;

                    // The right line is kept only if the next board row lies above the next
                    // main-line row. For example, AfterBoardIndex 3 with AfterMainLineIndex 5
                    // keeps it, while 6 against 5 drops it.
                    if ((aroundCellData.AfterMainLineIndex != -1))
                    {
                        existsHorizontalRightLine = existsHorizontalRightLine &&
                            (aroundCellData.AfterBoardIndex < aroundCellData.AfterMainLineIndex);
                    }

                    if (existsDownLine)
                    {
                        existsHorizontalRightLine = existsHorizontalRightLine && (!existsUpLine);
                    }

                    // 右の横線を今までの塗りつぶしリストから削除
                    if (fillHorizontalColumn.ContainsKey(columns))
                    {
                        if (fillHorizontalColumn[columns].Contains(row))
                        {
                            fillHorizontalColumn[columns].Remove(row);
                            if (fillHorizontalColumn[columns].Count == 0)
                            {
                                fillHorizontalColumn.Remove(columns);
                            }
                        }
                    }

                    // A down line plus a right line forms a junction. Vertical and up are dropped,
                    // and the row is recorded as a horizontal fill for this column, creating the
                    // column's sorted set on first use.
                    if (existsDownLine && existsHorizontalRightLine)
                    {
                        existsVerticalLine = false;
                        existsUpLine = false;
                        if (!fillHorizontalColumn.ContainsKey(columns))
                        {
                            fillHorizontalColumn[columns] = new SortedSet<int>();
                        }
                        fillHorizontalColumn[columns].Add(row);
                    }


                    // If other columns have fills but this column has none, no right line is drawn
                    // here.
                    if (!fillHorizontalColumn.ContainsKey(columns))
                    {
                        if (fillHorizontalColumn.Count != 0)
                        {
                            existsHorizontalRightLine = false;
                        }
                    }
                    else
                    {
                        // When this column has fills elsewhere, the scan walks upward starting at
                        // this row itself. It stops at the nearest recorded fill row, which keeps
                        // the right line. If it meets a row holding a main-line item first, the
                        // right line is dropped. For example, with fills at row 2, checking row 6
                        // while row 4 holds a main line clears the line.
                        SortedSet<int> rowList = fillHorizontalColumn[columns];
                        if (!rowList.Contains(row))
                        {
                            for (int checkRow = row; 0 <= checkRow; checkRow--)
                            {
                                if (rowList.Contains(checkRow))
                                {
                                    break;
                                }
                                var diagramItem = autoCompleteSystemDiagramItemList[checkRow];
                                if (diagramItem.containsMainLineItem)
                                {
                                    existsHorizontalRightLine = false;
                                    break;
                                }
                            }
                        }
                    }
                }
                // Any result other than a pure down-right junction must not stay in the fill
                // record. The row's entry is withdrawn again, and an empty column set is removed
                // so that the Count and ContainsKey checks in later calls stay accurate.
                if (existsVerticalLine || !existsDownLine || !existsHorizontalRightLine || existsUpLine)
                {
                    // 塗りつぶしに線を追加しているなら取り消す
                    if (fillHorizontalColumn.ContainsKey(columns))
                    {
                        if (fillHorizontalColumn[columns].Contains(row))
                        {
                            fillHorizontalColumn[columns].Remove(row);
                            if (fillHorizontalColumn[columns].Count == 0)
                            {
                                fillHorizontalColumn.Remove(columns);
                            }
                        }
                    }
                    if (existsVerticalLine)
                    {
                        updateShape |= ElectricBoardManagementSystemDiagramShape.Vertical;
                    }
                }
                if (existsDownLine)
                {
                    updateShape |= ElectricBoardManagementSystemDiagramShape.DownLeft;
                }
                if (existsHorizontalRightLine)
                {
                    updateShape |= ElectricBoardManagementSystemDiagramShape.Right;
                }
                if (existsUpLine)
                {
                    updateShape |= ElectricBoardManagementSystemDiagramShape.Up;
                }

                // The assembled shape is accepted only if its pure form, as returned by
                // GetPureShape, is one of the allowed shapes. Otherwise the cell becomes None.
                ElectricBoardManagementSystemDiagramShape shape2 = correctShape.Contains(ElectricBoardManagementSystemDiagram.GetPureShape(updateShape)) ? updateShape
                    : ElectricBoardManagementSystemDiagramShape.None;
                updateShape = shape2;

                // If the full shape with its marks is not itself allowed, only its pure form is
                // stored.
                if (!correctShape.Contains(updateShape))
                {
                    updateShape = ElectricBoardManagementSystemDiagram.GetPureShape(updateShape);
                }

            }

            // The result is written into the row's shape array and pushed back through
            // AddDiagramShapes, so the item list holds the recomputed shape for this cell.
            ElectricBoardManagementSystemDiagramShape[] diagramShapes = autoCompleteSystemDiagramItemList[row].DiagramShapes;
            diagramShapes[columns] = updateShape;
            autoCompleteSystemDiagramItemList.AddDiagramShapes(row, diagramShapes);

            // GC.KeepAlive keeps this panel reachable up to this point of the method. The same
            // call appears before each return in this class.
            GC.KeepAlive(this);

            return updateShape;
        }

        /// <summary>
        /// 幹線管理から指定されたボードの幹線行を削除する
        /// </summary>
        /// <param name="parentBoardID">削除する幹線行を含んだ子回路ボードのID</param>
        /// <param name="indexList">削除する幹線行のIndex</param>
        List<uint> MainLineManagement_DeleteRows(uint parentBoardID, List<int> indexList, ref List<ElectricMainLineManagementInfoBranchItem> removedBranchItems)
        {
            // If the board or its secondary table cannot be found, an empty ID list is returned
            // and removedBranchItems is left untouched.
            ElectricBoardManagementInfoBoardItem parentBoardItem = boardManagementInfo.get_BoardItem(parentBoardID);
            if (parentBoardItem == null)
            {
                GC.KeepAlive(this);
                return new List<uint>();
            }

            ElectricBoardManagementSecondaryTable boardManagementSecondaryTable = parentBoardItem.BoardManagementSecondaryTable;
            if (boardManagementSecondaryTable == null)
            {
                GC.KeepAlive(this);
                return new List<uint>();
            }

            List<uint> parentMainLineIDList = new List<uint>();
            Dictionary<Tuple<uint, uint>, List<int>> parentMainLineIDAndIndex = new Dictionary<Tuple<uint, uint>, List<int>>();
            // A sorted copy is made so the caller's indexList is not reordered. The returned
            // main-line IDs then follow table order.
            List<int> sortIndexList = new List<int>();
            sortIndexList.AddRange(indexList);
            sortIndexList.Sort();
            foreach (int index in sortIndexList)
            {
                uint parentMainLineID = 0;
                int branchIndex = 0;
                // Branch index 0 marks the main-line row itself, so only those rows add their
                // main-line ID to the returned list. Every row linked to a main line is also
                // grouped under (board ID, main-line ID) with its branch index.
                if (boardManagementSecondaryTable.Rows[index].TryGetParentMainLineID(ref parentMainLineID, ref branchIndex))
                {
                    if (branchIndex == 0)
                    {
                        parentMainLineIDList.Add(parentMainLineID);
                    }
                }
                // If TryGetParentMainLineID fails, parentMainLineID keeps its initial 0, and the
                // row is neither grouped nor removed.
                if (parentMainLineID != 0)
                {
                    Tuple<uint, uint> key = new Tuple<uint, uint>(parentBoardItem.ID, parentMainLineID);

                    List<int> list = null;
                    if (!parentMainLineIDAndIndex.TryGetValue(key, out list))
                    {
                        list = new List<int>();
                        parentMainLineIDAndIndex[key] = list;
                    }
                    list.Add(branchIndex);
                }
            }

            // The ref list is always replaced with a fresh list once the board and table are
            // found. It receives the branch items in ascending branch order for each main line,
            // taken before anything is removed.
            removedBranchItems = new List<ElectricMainLineManagementInfoBranchItem>();
            foreach (var key in parentMainLineIDAndIndex.Keys)
            {
                // 更新のために値を削除するときに、ずらすと間違えるのでインデックスをソートして、
                // 後ろから削除していく
                List<int> list = parentMainLineIDAndIndex[key];
                List<int> sortedRemoveBranchIndex = new List<int>();
                sortedRemoveBranchIndex.AddRange(list);
                sortedRemoveBranchIndex.Sort();
                foreach (int branchIndex in sortedRemoveBranchIndex)
                {
                    removedBranchItems.Add(mainLineManagementInfo.FindBranch(key.Item1, key.Item2, branchIndex));
                }

                // Removal runs from the highest branch index down, so earlier indices still point
                // at the same branches. For example, with branches 1 and 3 to remove out of 0–4,
                // removing 1 first would shift the old branch 3 to index 2.
                sortedRemoveBranchIndex.Reverse();
                foreach (int branchIndex in sortedRemoveBranchIndex)
                {
                    mainLineManagementInfo.RemoveBranch(key.Item1, key.Item2, branchIndex);
                }
            }

            GC.KeepAlive(this);
            return parentMainLineIDList;
        }

        /// <summary>
        /// 幹線管理に幹線情報を挿入する
        /// </summary>
        /// <param name="targetBoardID">挿入する子回路ボードID</param>
        /// <param name="targetInsertIndex">挿入のTable上IndexOffset</param>
        /// <param name="insertBranchItems">挿入する幹線情報リスト(敷設条件、分岐条件）</param>
        void MainLineManagement_InsertBranchiesToBoard(uint targetBoardID, int targetInsertIndex, List<ElectricMainLineManagementInfoBranchItem> insertBranchItems)
        {
            // A target board ID of 0x80000000u makes the method return without touching anything.
            if (targetBoardID == 0x80000000u)
            {
                return;
            }

            ElectricBoardManagementInfoBoardItem boardItem = boardManagementInfo.get_BoardItem(targetBoardID);
            if (boardItem == null)
            {
                GC.KeepAlive(this);
                return;
            }

            ElectricBoardManagementSecondaryTable boardManagementSecondaryTable = boardItem.BoardManagementSecondaryTable;
            if (boardManagementSecondaryTable == null)
            {
                GC.KeepAlive(this);
                return;
            }

            //-----------------------------------------------------------------

            uint firstMainLineID = 0;
            // Despite the "first" prefix, firstMainLineID and firstBranchIndex are overwritten by
            // every table row that is read. After the loop they hold the values of the last
            // inserted row that belongs to a main line. The firstParent pair is set at most once,
            // from the first main-line row that has a main-line row above it.
            int firstBranchIndex = -1;
            uint firstParentMainLineID = 0;
            int firstParentMainLineIndex = -1;
            uint previousMainLineID = 0;
            int previousBranchIndex = 0;
            for (int i = 0; i < insertBranchItems.Count; i++)
            {
                // Inserted items map one-to-one onto table rows starting at targetInsertIndex. The
                // table must already contain these rows, since Rows[targetRow] is indexed
                // directly.
                int targetRow = i + targetInsertIndex;
                if (boardManagementSecondaryTable.Rows[targetRow].TryGetParentMainLineID(ref firstMainLineID, ref firstBranchIndex))
                {
                    // 幹線行ならば幹線を挿入
                    if (firstBranchIndex == 0)
                    {
                        // A branch index of 0 means the inserted row starts a new main line, so
                        // the main line is registered before its first branch is inserted.
                        mainLineManagementInfo.AddMainLine(targetBoardID, firstMainLineID);

                        // For the first new main-line row with a row above it, the main line of
                        // the row above becomes the parent. The split point is one past that row's
                        // branch index. For example, a row above at branch 2 gives split index 3.
                        if ((firstParentMainLineIndex == -1) && (targetRow >= 1))
                        {
                            if (boardManagementSecondaryTable.Rows[targetRow - 1].TryGetParentMainLineID(ref previousMainLineID, ref previousBranchIndex))
                            {
                                firstParentMainLineID = previousMainLineID;
                                firstParentMainLineIndex = previousBranchIndex + 1;
                            }
                        }
                    }
                    else if (firstParentMainLineID == 0)
                    {
                        // When an inserted branch row comes before any new main-line row, the
                        // parent is set only if it is the very first inserted row (i == 0). No
                        // split index is recorded in that case, so the split step below is
                        // skipped.
                        firstParentMainLineID = ((i == 0) ? firstMainLineID : firstParentMainLineID);
                    }
                    // Each inserted row gets a branch at its branch index. The branch takes the
                    // supplied laying and branch conditions when the list entry is not null; a
                    // null entry leaves the new branch as InsertBranch created it.
                    var insertBranch = mainLineManagementInfo.InsertBranch(targetBoardID, firstMainLineID, firstBranchIndex);

                    if (insertBranchItems[i] != null)
                    {
                        insertBranch.Copy(insertBranchItems[i]);
                    }
                }
            }

            // 母線に幹線が挿入された場合、もとの母線から以降にある幹線を分割して幹線として追加する
            if ((firstParentMainLineID != 0) && (firstParentMainLineIndex != -1))
            {
                // Branches of the parent main line from the split index onward are cloned and
                // removed, then appended to the newly inserted main line. For example, if the
                // parent has branches 0–4 and the split index is 3, branches 3 and 4 move in their
                // original order.
                var separateBranches = new List<ElectricMainLineManagementInfoBranchItem>();
                var mainLine = mainLineManagementInfo.GetMainLine(targetBoardID, firstParentMainLineID);
                if (firstParentMainLineIndex < mainLine.Branches.Count)
                {
                    // The index is not advanced, because each RemoveBranch call shifts the next
                    // branch down into the same slot. The loop ends when the branch count falls to
                    // the split index.
                    for (; firstParentMainLineIndex < mainLine.Branches.Count;)
                    {
                        separateBranches.Add(mainLine.Branches[firstParentMainLineIndex].Clone());
                        mainLine.RemoveBranch(firstParentMainLineIndex);
                    }
                }

                foreach (var s in separateBranches)
                {
                    mainLineManagementInfo.AddBranch(targetBoardID, firstMainLineID).Copy(s);
                }
            }

            ElectricMainLineManagementInfoMainLineItem mainLineItem = mainLineManagementInfo.GetMainLine(targetBoardID, firstMainLineID);

            // The table is walked down from the new main line's own row for as long as rows belong
            // to it. Whenever a row's branch index equals the current branch count, an empty
            // branch is appended. This gives the management info an entry for every table row of
            // that main line; for example, a count of 3 and a row at branch index 3 adds a fourth
            // branch.
            int loopCount = boardManagementSecondaryTable.IndexOfMainLineRow(firstMainLineID);

            if (loopCount < boardManagementSecondaryTable.Rows.Count)
            {
                for (; loopCount < boardManagementSecondaryTable.Rows.Count; loopCount++)
                {
                    uint parentMainLineID = 0;
                    if (boardManagementSecondaryTable.Rows[loopCount].TryGetParentMainLineID(ref parentMainLineID, ref firstBranchIndex) == false ||
                        parentMainLineID != firstMainLineID)
                    {
                        break;
                    }

                    if (firstBranchIndex == mainLineItem.Branches.Count)
                    {
                        mainLineItem.AddBranch();
                    }
                }

            }
            GC.KeepAlive(this);
        }

        /// <summary>
        /// 幹線を削除して、別の親幹線の間に挟まれた幹線を結合する
        /// </summary>
        /// <param name="parentBoardID">幹線管理情報が入ったボードのID</param>
        /// <param name="backupSourceMainLineIDList">幹線ID（削除操作前の情報）</param>
        /// <param name="removeMainLineIDs">削除する幹線ID（必ずbackupSourceMainLineIDListの要素に含まれているIDであること）</param>
        void MainLineManagement_CombineMainLineBranches(uint parentBoardID, List<uint> backupSourceMainLineIDList, List<uint> removeMainLineIDs)
        {
            // The same 0x80000000u board ID as in the insert method makes this method do nothing.
            if (parentBoardID == 0x80000000u)
            {
                return;
            }

            foreach (var removeMainLineID in removeMainLineIDs)
            {
                var mainLine = mainLineManagementInfo.GetMainLine(parentBoardID, removeMainLineID);
                if (mainLine.Branches.Count != 0)
                {
                    // 削除する幹線の前にある幹線は削除する幹線ではないことを検索
                    var foundIndex = backupSourceMainLineIDList.IndexOf(mainLine.MainLineID);
                    var count = 1;
                    for (int i = foundIndex - 1, j = foundIndex - 1; j >= 0; j--, i--)
                    {
                        var id = backupSourceMainLineIDList[i];
                        if (!removeMainLineIDs.Contains(id))
                        {
                            break;
                        }
                        count++;
                    }

                    // parentIndex is the nearest earlier main line that survives. For example,
                    // with [A, B, C, D] and C and D removed, D's walk passes C and stops at B,
                    // giving parentIndex 1. D's branches are then appended to B. If no earlier
                    // main line survives, parentIndex is negative and the branches are discarded
                    // with their main line.
                    var parentIndex = foundIndex - count;
                    if (parentIndex >= 0)
                    {
                        var parentMainLineID = backupSourceMainLineIDList[parentIndex];
                        ElectricMainLineManagementInfoMainLineItem parenetMainLine = mainLineManagementInfo.GetMainLine(parentBoardID, parentMainLineID);
                        foreach (var branch in mainLine.Branches)
                        {
                            parenetMainLine.AddBranch().Copy(branch);
                        }
                    }
                }
                // The main line is removed whether or not its branches found a new parent.
                // Branches are appended in the order of removeMainLineIDs.
                mainLineManagementInfo.RemoveMainLine(parentBoardID, removeMainLineID);
            }
            GC.KeepAlive(this);
        }

        /// <summary>
        /// 回路番号添字、回路種別のセルの変更時のイベント
        /// </summary>
        /// <param name="value">設定されたセルの値</param>
        /// <param name="cell">変更された対象のセル</param>
        /// <param name="itemInfo">セルの情報</param>
        void OnChangedCell(object value, DataGridViewCell cell, ElectricBoardTypeSettingSecondaryItemInfo itemInfo)
        {
            // A null cell value is treated as an empty subscript.
            if (itemInfo.ItemType == ElectricBoardTypeSettingSecondaryItemType.CircuitNumberSubscript)
            {
                string newValue = "";
                if (value != null)
                {
                    newValue = (string)value;
                }

                uint circuitID = 0;
                if (BoardManagementSecondaryTable.Rows[cell.RowIndex].TryGetCircuitID(ref circuitID))
                {
                    ElectricBoardManagementInfoCircuitItem circuitItem = boardManagementInfo.get_CircuitItem(circuitID);
                    if (circuitItem != null)
                    {
                        string defaultCircuitSubscript = null;
                        // A confirmation is needed only when the circuit has a default subscript
                        // and already has machine entities placed. If the new value differs from
                        // the default, the user decides. Yes backs up the default subscript and
                        // sets the flag; No, or an unchanged value, clears the backup.
                        if (boardManagementPanel.TryGetDefaultCircuitSubscript(circuitItem.ID, ref defaultCircuitSubscript))
                        {
                            if (circuitItem.MachineEntityList.Count != 0)
                            {
                                if (StringConvert.IsEqualString(defaultCircuitSubscript, newValue) == false)
                                {
                                    DialogResult result = MessageBox.ShowInformationYesNo(
                                        "Do you want to change the circuit number subscript of the element placed in the drawing?", "Board management");

                                    if (result == DialogResult.Yes)
                                    {
                                        circuitItem.BackupCircuitSubscript = defaultCircuitSubscript;
                                        circuitItem.IsBackupCircuitSubscript = true;
                                    }
                                    else
                                    {
                                        circuitItem.BackupCircuitSubscript = "";
                                        circuitItem.IsBackupCircuitSubscript = false;
                                    }

                                }
                                else
                                {
                                    circuitItem.BackupCircuitSubscript = "";
                                    circuitItem.IsBackupCircuitSubscript = false;
                                }
                            }
                        }
                    }
                }
            }
            else if (itemInfo.ItemType == ElectricBoardTypeSettingSecondaryItemType.CircuitType)
            {
                ElectricCircuitType newValue = ElectricCircuitType.None;
                // Unboxing a null or differently typed value throws. In that case the new circuit
                // type falls back to None.
                try
                {
                    newValue = (ElectricCircuitType)value;
                }
                catch (Exception)
                {
                    newValue = ElectricCircuitType.None;
                }

                uint circuitID = 0;
                if (BoardManagementSecondaryTable.Rows[cell.RowIndex].TryGetCircuitID(ref circuitID))
                {
                    ElectricBoardManagementInfoCircuitItem circuitItem = boardManagementInfo.get_CircuitItem(circuitID);
                    if (circuitItem != null)
                    {
                        ElectricCircuitType defaultCircuitType = ElectricCircuitType.None;
                        // Circuit type follows the same rule as the subscript. With placed
                        // entities and a value different from the default, Yes stores the default
                        // as the backup and sets the flag, while No or an equal value resets the
                        // backup to None and clears the flag.
                        if (boardManagementPanel.TryGetDefaultCircuitType(circuitItem.ID, ref defaultCircuitType))
                        {
                            if (circuitItem.MachineEntityList.Count != 0)
                            {
                                if (newValue != defaultCircuitType)
                                {
                                    DialogResult result = MessageBox.ShowInformationYesNo(
                                        "Do you want to change the circuit type of the element placed in the drawing?", "Board management");

                                    if (result == DialogResult.Yes)
                                    {
                                        circuitItem.BackupCircuitType = defaultCircuitType;
                                        circuitItem.IsBackupCircuitType = true;
                                    }
                                    else
                                    {
                                        circuitItem.BackupCircuitType = ElectricCircuitType.None;
                                        circuitItem.IsBackupCircuitType = false;
                                    }
                                }
                                else
                                {
                                    circuitItem.BackupCircuitType = ElectricCircuitType.None;
                                    circuitItem.IsBackupCircuitType = false;
                                }
                            }
                        }
                    }
                }
            }
            GC.KeepAlive(this);
        }

        //-----------------------------------------------------------------
        // 幹線管理の結合の有効状態を返します。
        bool EnableCombine()
        {
            // Combining requires exactly two selected rows that are next to each other.
            if (dataGridView.SelectedRows.Count != 2)
            {
                GC.KeepAlive(this);
                return false;
            }

            // Whatever order SelectedRows lists them in, the upper row (lower index) is taken as
            // the main-line row and the lower row as the board row. For example, selected rows
            // listed as [5, 4] fail the first test (3 ≠ 5) and pass the second (4 + 1 = 5), so row
            // 4 becomes the main-line row.
            int tmp = (dataGridView.SelectedRows[1].Index) - 1;
            DataGridViewRow mainLineRow, boardRow;
            if (dataGridView.SelectedRows[0].Index == tmp)
            {
                mainLineRow = dataGridView.SelectedRows[0];
                boardRow = dataGridView.SelectedRows[1];
            }
            else
            {
                tmp = dataGridView.SelectedRows[1].Index + 1;
                if (dataGridView.SelectedRows[0].Index != tmp)
                {
                    GC.KeepAlive(this);
                    return false;
                }
                mainLineRow = dataGridView.SelectedRows[1];
                boardRow = dataGridView.SelectedRows[0];
            }

            bool hasMainLine = false;
            // The upper row must contain a main-line cell and no board cell. The lower row must
            // contain a board cell and no main-line cell. Either kind of cell in the wrong row
            // disables the action immediately.
            foreach (DataGridViewCell cell in mainLineRow.Cells)
            {
                if (cell.Value is ElectricBoardManagementSecondaryTableMainLineItemCell)
                {
                    hasMainLine = true;
                }
                if (cell.Value is ElectricBoardManagementSecondaryTableBoardItemCell)
                {
                    GC.KeepAlive(this);
                    return false;
                }
            }

            bool hasBoard = false;
            foreach (DataGridViewCell cell in boardRow.Cells)
            {
                if (cell.Value is ElectricBoardManagementSecondaryTableBoardItemCell)
                {
                    hasBoard = true;
                }
                if (cell.Value is ElectricBoardManagementSecondaryTableMainLineItemCell)
                {
                    GC.KeepAlive(this);
                    return false;
                }
            }

            GC.KeepAlive(this);
            return hasMainLine && hasBoard;
        }

        //-----------------------------------------------------------------
        // 幹線管理の分離の有効状態を返します。
        bool EnableSeparate()
        {
            // Separating requires exactly one selected row that holds both a main-line cell and a
            // board cell.
            if (dataGridView.SelectedRows.Count != 1)
            {
                GC.KeepAlive(this);
                return false;
            }
            DataGridViewRow row = dataGridView.SelectedRows[0];

            bool hasMainLine = false;
            bool hasBoard = false;
            foreach (DataGridViewCell cell in row.Cells)
            {
                if (cell.Value is ElectricBoardManagementSecondaryTableMainLineItemCell)
                {
                    hasMainLine = true;
                }
                if (cell.Value is ElectricBoardManagementSecondaryTableBoardItemCell)
                {
                    hasBoard = true;
                }
            }

            GC.KeepAlive(this);
            return hasMainLine && hasBoard;
        }

        //-----------------------------------------------------------------
        // 選択中のボードの表を更新します。
        public void UpdateBoardManagementInfo()
        {
            // The table is rebuilt for the board that is currently selected.
            SetTableDataGridView(selectedBoardID);
        }

        //-----------------------------------------------------------------
        // 負荷容量と電流の合計を集計し、ラベルに表示します。
        public void UpdateLoadCapacityAllSumLabel()
        {
            // Nothing is shown or cleared when no table is loaded, or when the selected board is
            // no longer in boardManagementInfo.
            ElectricBoardManagementSecondaryTable table = BoardManagementSecondaryTable;
            if (table == null)
            {
                return;
            }

            ElectricBoardManagementInfoBoardItem boardItem = boardManagementInfo.get_BoardItem(selectedBoardID);
            if (boardItem == null)
            {
                GC.KeepAlive(this);
                return;
            }

            // 皮相電力
            ElectricBoardTypeSettingSecondaryItemInfo apparentPowerInfo = null;
            // Each quantity prefers its kilo-unit column and falls back to the base-unit column
            // only when that is missing. Base-unit values are divided by 1000 and rounded to three
            // decimals row by row before summing. For example, 1500 VA and 250 VA add up to 1.5 +
            // 0.25 = 1.75 kVA.
            bool hasApparentPowerKVA = boardItem.BoardTypeSettingTypeInfo.TryGetSecondaryItemInfo(
                ElectricBoardTypeSettingSecondaryItemType.LoadCapacityKVA, ref apparentPowerInfo);
            bool hasApparentPowerVA = false;
            if (!hasApparentPowerKVA)
            {
                hasApparentPowerVA = boardItem.BoardTypeSettingTypeInfo.TryGetSecondaryItemInfo(
                    ElectricBoardTypeSettingSecondaryItemType.LoadCapacityVA, ref apparentPowerInfo);
            }
            double apparentPowerSum = 0.0;
            bool apparentPowerState = false;
            if (hasApparentPowerKVA || hasApparentPowerVA)
            {
                for (int row = 0; row < table.Rows.Count; row++)
                {
                    // GetLoadCapacityByItem is called for every table row, and the resulting
                    // per-row values are added up.
                    double value = GetLoadCapacityByItem(apparentPowerInfo, row, out apparentPowerState);
                    if (!hasApparentPowerKVA)
                    {
                        value = Calc.Round(value / 1000.0, 3);
                    }
                    apparentPowerSum += value;
                }
            }

            // 有効電力
            ElectricBoardTypeSettingSecondaryItemInfo activePowerInfo = null;
            bool hasActivePowerKW = boardItem.BoardTypeSettingTypeInfo.TryGetSecondaryItemInfo(
                ElectricBoardTypeSettingSecondaryItemType.LoadCapacityKW, ref activePowerInfo);
            bool hasActivePowerW = false;
            if (!hasActivePowerKW)
            {
                hasActivePowerW = boardItem.BoardTypeSettingTypeInfo.TryGetSecondaryItemInfo(
                    ElectricBoardTypeSettingSecondaryItemType.LoadCapacityW, ref activePowerInfo);
            }
            double activePowerSum = 0.0;
            bool activePowerState = false;
            if (hasActivePowerKW || hasActivePowerW)
            {
                for (int row = 0; row < table.Rows.Count; row++)
                {
                    double value = GetLoadCapacityByItem(activePowerInfo, row, out activePowerState);
                    if (!hasActivePowerKW)
                    {
                        value = Calc.Round(value / 1000.0, 3);
                    }
                    activePowerSum += value;
                }
            }

            // 定格電流
            ElectricBoardTypeSettingSecondaryItemInfo ratedCurrentInfo = null;
            bool hasRatedCurrentKA = boardItem.BoardTypeSettingTypeInfo.TryGetSecondaryItemInfo(
                ElectricBoardTypeSettingSecondaryItemType.RatedCurrentKA, ref ratedCurrentInfo);
            bool hasRatedCurrentA = false;
            if (!hasRatedCurrentKA)
            {
                hasRatedCurrentA = boardItem.BoardTypeSettingTypeInfo.TryGetSecondaryItemInfo(
                    ElectricBoardTypeSettingSecondaryItemType.RatedCurrentA, ref ratedCurrentInfo);
            }
            double ratedCurrentSum = 0.0;
            bool ratedCurrentState = false;
            if (hasRatedCurrentKA || hasRatedCurrentA)
            {
                for (int row = 0; row < table.Rows.Count; row++)
                {
                    // Current columns use GetOpeRatedOrMaxCurrentAllSumByItem, with the same
                    // kilo-unit preference and per-row division by 1000 as the power totals.
                    double value = GetOpeRatedOrMaxCurrentAllSumByItem(ratedCurrentInfo, row, ref ratedCurrentState);
                    if (!hasRatedCurrentKA)
                    {
                        value = Calc.Round(value / 1000.0, 3);
                    }
                    ratedCurrentSum += value;
                }
            }

            // 最大電流
            ElectricBoardTypeSettingSecondaryItemInfo maximumCurrentInfo = null;
            bool hasMaximumCurrentKA = boardItem.BoardTypeSettingTypeInfo.TryGetSecondaryItemInfo(
                ElectricBoardTypeSettingSecondaryItemType.MaximumCurrentKA, ref maximumCurrentInfo);
            bool hasMaximumCurrentA = false;
            if (!hasMaximumCurrentKA)
            {
                hasMaximumCurrentA = boardItem.BoardTypeSettingTypeInfo.TryGetSecondaryItemInfo(
                    ElectricBoardTypeSettingSecondaryItemType.MaximumCurrentA, ref maximumCurrentInfo);
            }
            double maximumCurrentSum = 0.0;
            bool maximumCurrentState = false;
            if (hasMaximumCurrentKA || hasMaximumCurrentA)
            {
                for (int row = 0; row < table.Rows.Count; row++)
                {
                    double value = GetOpeRatedOrMaxCurrentAllSumByItem(maximumCurrentInfo, row, ref maximumCurrentState);
                    if (!hasMaximumCurrentKA)
                    {
                        value = Calc.Round(value / 1000.0, 3);
                    }
                    maximumCurrentSum += value;
                }
            }

            bool hasApparentPower = hasApparentPowerKVA || hasApparentPowerVA;
            bool hasActivePower = hasActivePowerKW || hasActivePowerW;
            bool hasRatedCurrent = hasRatedCurrentKA || hasRatedCurrentA;
            bool hasMaximumCurrent = hasMaximumCurrentKA || hasMaximumCurrentA;

            // When the board type shows none of the four quantities, the label is emptied and the
            // help icon is hidden.
            if (!hasApparentPower && !hasActivePower && !hasRatedCurrent && !hasMaximumCurrent)
            {
                totalCapacityLabel.Text = "";
                totalHelpIcon.Visible = false;
            }
            else
            {
                totalCapacityLabel.Text = "";

                // The "Total：" prefix appears only when a power total is present. The parts are
                // joined with commas, for example "Total：1.75kVA, 1.2kW, 0.03kA(Rating),
                // 0.04kA(Maximum)". A board with current columns only starts directly with the
                // rated or maximum value.
                if (hasApparentPower || hasActivePower)
                {
                    totalCapacityLabel.Text += "Total：";
                    if (hasApparentPower)
                    {
                        string sumText = apparentPowerSum.ToString();
                        if (string.IsNullOrEmpty(sumText))
                        {
                            sumText = "0";
                        }
                        totalCapacityLabel.Text += sumText + "kVA";
                    }
                    if (hasActivePower)
                    {
                        if (hasApparentPower)
                        {
                            totalCapacityLabel.Text += ", ";
                        }
                        string sumText = activePowerSum.ToString();
                        if (string.IsNullOrEmpty(sumText))
                        {
                            sumText = "0";
                        }
                        totalCapacityLabel.Text += sumText + "kW";
                    }
                }

                if (hasRatedCurrent)
                {
                    if (hasApparentPower || hasActivePower)
                    {
                        totalCapacityLabel.Text += ", ";
                    }
                    string sumText = ratedCurrentSum.ToString();
                    if (string.IsNullOrEmpty(sumText))
                    {
                        sumText = "0";
                    }
                    totalCapacityLabel.Text += sumText + "kA";
                    totalCapacityLabel.Text += "(Rating)";
                }

                if (hasMaximumCurrent)
                {
                    if (hasApparentPower || hasActivePower || hasRatedCurrent)
                    {
                        totalCapacityLabel.Text += ", ";
                    }
                    string sumText = maximumCurrentSum.ToString();
                    if (string.IsNullOrEmpty(sumText))
                    {
                        sumText = "0";
                    }
                    totalCapacityLabel.Text += sumText + "kA";
                    totalCapacityLabel.Text += "(Maximum)";
                }

                totalHelpIcon.Visible = true;
            }

            // The grid is invalidated so it repaints after the totals change.
            dataGridView.Invalidate();
            GC.KeepAlive(this);
        }

        //-----------------------------------------------------------------
        // 反映ボタンの有効状態を設定します。
        public void SetFlushUpdateButtonEnabled(bool enabled)
        {
            // Sets the enabled state of the flush-update button directly from the argument.
            flushUpdateButton.Enabled = enabled;
            GC.KeepAlive(this);
        }
    }
}
